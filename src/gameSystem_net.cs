using UnityEngine;
using System;
using System.Collections.Generic;

public partial class gameSystem {

	//----------------------------------
	// データダウンロード
	//----------------------------------
	private int data_download_idx;							// ダウンロード中のファイル (data_download_tbl の位置)
	private int data_download_max;							// ダウンロードするファイル数
	private int data_download_end_flg;						// 0:処理中 1:完了 2:通信エラー 3:書き込みエラー
	private int data_download_retry_cnt;					// リトライ回数
	private int data_download_progress;						// 完了したファイル分の進捗 (1ファイル100)
	private int data_download_progress_add;					// ダウンロード中のファイルの進捗 (0-100)
	private float data_download_progress_keep;				// 前回の www.progress
	private int data_download_progress_time_out;			// 進捗が止まっているフレーム数
	private int data_download_hash_chk_flg;					// 1:ハッシュチェックを省略
	private DateTime photon_www_time_out;					// 通信タイムアウト時刻
	private int www_load_size;								// 前回の受信バイト数
	private string dl_fname;								// サーバー上のファイル名の頭
	private int dl_all_size;								// ダウンロードの総容量 (MB)
	public int res_unload_req_flg;							// リソース解放要求

	private string ver_str;									// "Ver:" + バージョン
	private string ver_str2;								// バージョン

	// Choices of the download prompts (phase 61). res_down_str: with 2 choices the list starts
	// at [1], so [0] is the SD card; the last item cancels. res_del_str: [0] keeps the SD copy,
	// [1] keeps the internal copy, [2] cancels. res_redown_str: [1] cancels.
	private string[] res_down_str = {
		"SDカードにダウンロードする",
		"本体にダウンロードする",
		"キャンセル",
	};
	private string[] res_del_str = {
		"本体のデータを削除する",
		"SDカードのデータを削除する",
		"キャンセル",
	};
	private string[] res_redown_str = {
		"再ダウンロードする",
		"キャンセル",
	};

	// Resource loading steps, row get_res_mode-1 (paint_sub); 4 ends a row. Row 0 (boot) chains
	// steps 1, 2, 3, 7, 9 in one frame; row 1 (map load) is step 11 then the wait step 8 that
	// holds while coroutine_pha is 1.
	private int[][] get_res_mode_tbl = {
		new int[] { 1, 2, 3, 7, 9, 4 },
		new int[] { 11, 8, 4 },
	};

	// Shift-JIS code -> character, filled by sjis_tbl_set.
	private Dictionary<int, char> uni = new Dictionary<int, char>();

	//----------------------------------
	// ネットワーク
	//----------------------------------
	private bool network_act;								// 最後に確認した通信状態
	private int news_flg;									// お知らせ表示中
	private int otoiawase_wait;								// お問い合わせボタンの待ち

	// web view
	private int web_view_ctrl_pha;							// 0:無し 1:表示要求 2:表示中 3:通信不可
	private string web_view_url;
	private int web_view_window_x;
	private int web_view_window_y;
	private int web_view_window_w;
	private int web_view_window_h;
	private int web_view_ml;								// 端末の各辺からの余白
	private int web_view_mt;
	private int web_view_mr;
	private int web_view_md;

	//----------------------------------
	// アナリティクス
	//----------------------------------
	// Event rows {category, action, label}; the label is also a format string with {0}. Rows are
	// sized as analytics_send_idx indexes them (116); they are only passed to the analytics plugin.
	private string[][] analytics_send_str = analytics_send_str_make();
	private int analytics_item_cnt;
	private int[] analytics_item_req_idx = new int[116];
	private int[] analytics_item_req_val = new int[116];
	// {item number, send flag} per kakin_item_para row, ended by a row with -1.
	private int[][] analytics_item_send_idx_tbl = {
		new int[] { -1, 0 },
	};
	// One {value, value} pair per opt_chg_chk_tbl row; rows are made by
	// analytics_option_change_chk_init. 64 is taken as the row limit.
	private sbyte[][] analytics_option_mem = new sbyte[64][];
	private int code_analytics_value;
	private string analytics_privacy_url = "http://www.publisher.example/privacy/";
	// 利用状況の送信の質問 (phase 111): 本文 (5行まで)、選択肢 [0]:送信しない [1]:送信する
	private string[] analytics_qes_msg_str = {
		"より良いゲーム作りのため、",
		"ゲームの利用状況を送信してもよろしいですか？",
		"個人を特定する情報は送信しません。",
		"設定はオプションでいつでも変えられます。",
	};
	private string[] analytics_qes_str = { "送信しない", "送信する" };

	// 通知設定 (phase 115): 本文、選択肢 [0]:受け取る [1]:受け取らない、今の設定 [sys_save[81]]
	private string[] gcm_qes_msg_str = {
		"お知らせの通知を受け取りますか？",
		"設定はあとで変えられます。",
	};
	private string[] gcm_qes_str = { "受け取る", "受け取らない" };
	private string[] gcm_setting_str = { "現在の設定：受け取らない", "現在の設定：受け取る" };
	private string[] e_gcm_qes_msg_str = {
		"Receive notifications?",
		"You can change this later.",
	};
	private string[] e_gcm_qes_str = { "Yes", "No" };
	private string[] e_gcm_setting_str = { "Now: Off", "Now: On" };

	//----------------------------------
	// GameCenter / Google Play Games
	//----------------------------------
	private int game_center_access;							// 送信処理の状態
	private int game_center_access_mode;
	private int game_center_chk_timer;
	private int gc_authenticateLocalPlayer_result;			// -1:失敗 0:無し 1:成功
	private int gc_signin_chk_flg;
	private sbyte[] game_center_save_back = new sbyte[8];			// game_center_save の作業用コピー
	private sbyte[] game_center_save_back_trans = new sbyte[8];	// game_center_save_trans の作業用コピー
	private int loop_trophy;
	private int idx_trophy;
	private int code_trophy_num;
	private int all_trophy_cnt;
	private int gms_sign_in_btn_ctrl_wait;
	private int gms_sign_in_btn_ctrl_draw;
	private int gms_sign_in_btn_ctrl_mode;

	// トロフィー解析
	private int trppy_data_ana_ach_hidx;
	private int trppy_data_ana_ach_fidx;
	private int trppy_data_ana_ach_fmem;
	private int[] trophy_housyuu_get_hen_tbl = { 4600, 4601, 4602, 4603, 4604, 4605, 4606, 4607, 4608 };	// トロフィー 1～9 の報酬 -> 受け取り済みの変数番号
	private int[] trophy_housyuu_gold_tbl = { 100, 100, 100, 100, 100, 100, 100, 100, 100 };	// トロフィー 1～9 の報酬 (ゴールド)

	//----------------------------------
	// シェア
	//----------------------------------
	private int twitter_req_stat;							// シェア処理の状態 (0:無し)
	private int twitter_button_flg;

	//----------------------------------
	// その他
	//----------------------------------
	private long game_synch_timer;							// 移動処理のフレームカウンタ
	private long game_synch_timer_old;
	// プレミアムチケット配布の説明文 (GatyaTicketPhase): 1行目 ([1]) の「練成イベント」は 22文字目から
	// 黄色で重ねて描かれる
	private string[] ptk_text = {
		"プレミアムチケットは、開催中のイベントで使えます。",
		"１枚につき１回、メインメニューの練成画面から練成イベントに参加",
		"できます。",
	};
	private string[] retry_str = { "魔精石120個で復活", "リトライ", "タイトルに戻る", "復活の薬で復活" };	// 全滅時の選択肢 (逃走戦闘など)
	private string[] retry_str2 = { "魔精石120個で復活", "リトライ", "あきらめる", "復活の薬で復活" };	// 全滅時の選択肢
	private string[][] pre_response_tbl;					// キャラ別の返答

	private static string[][] analytics_send_str_make() {
		string[][] tbl = new string[116][];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = new string[] { "event", string.Format("{0}", i), "{0}" };
		}
		return tbl;
	}

	//-----------------------------------------------
	// web view (native)
	//-----------------------------------------------
	// The page is shown by the native web view over the game screen, ml/mt/mr/md pixels in from
	// each edge of the device screen; the game draws the frame around it (web_view_ctrl_draw).
	public void webViewReq(string url, int ml, int mt, int mr, int md) {
		WebView.Open(url, ml, mt, mr, md);
	}

	public void webViewExit() {
		WebView.Close();
	}

	public void webViewPageUp() {
		WebView.Scroll(-1);
	}

	public void webViewPageDown() {
		WebView.Scroll(1);
	}

	//-----------------------------------------------
	// Google Play Games
	//-----------------------------------------------
	// サインイン中か
	public bool gpg_stat_chk() {
		return PlayGames.IsAuthenticated();
	}

	// The result comes back through gc_authenticateLocalPlayer_result (1:成功 -1:失敗), which
	// game_center_ctrl waits on.
	public void gpg_sign_in() {
		gc_authenticateLocalPlayer_result = 0;
		PlayGames.Authenticate((bool success) => {
			gc_authenticateLocalPlayer_result = success ? 1 : -1;
		});
	}

	public void gpg_sign_out() {
		PlayGames.SignOut();
	}

	public void gpg_achievement_set(string identifier, float percent) {
		PlayGames.ReportProgress(identifier, percent, (bool success) => {
			gc_authenticateLocalPlayer_result = success ? 1 : -1;
		});
	}

	public void gpg_achievement_show() {
		PlayGames.ShowAchievementsUI();
	}

	//-----------------------------------------------
	// シェア
	//-----------------------------------------------
	// 投稿文 (twitter_req の type 0:メニュー 1-3:ガチャのレア度 4-7:1回の戦闘の総ダメージ)
	private string[] twitter_str = {
		"冒険を楽しんでいます！",
		"ガチャでレアアイテムを手に入れました！",
		"ガチャで超レアアイテムを手に入れました！",
		"ガチャで最高レアアイテムを手に入れました！",
		"1回の戦闘で50万ダメージを達成しました！",
		"1回の戦闘で100万ダメージを達成しました！",
		"1回の戦闘で1000万ダメージを達成しました！",
		"1回の戦闘で1億ダメージを達成しました！",
	};
	private int twitter_req_type;

	// シェアの要求 (twitter_req_stat 1:要求 2:投稿)
	private void twitter_req(GameLib app, int type) {
		twitter_req_type = type;
		twitter_req_stat = 1;
	}

	private void twitter_ctrl(GameLib app) {
		// 戻るキー (SOFT1) でやめる
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			twitter_req_stat = 0;
			return;
		}
		switch(twitter_req_stat) {
			case 1:
				// 表示を1フレーム出してから投稿する
				twitter_req_stat = 2;
				break;
			case 2:
				Share.Post(twitter_str[twitter_req_type]);
				// ダメージ達成は1回だけ (sys_save[77]-[80])
				if(twitter_req_type >= 4) {
					app.sys_save[73 + twitter_req_type] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
				twitter_req_stat = 0;
				break;
		}
	}

	private void twitter_draw(GameLib app) {
		fillRectRGB(0, 0, 960, 640, 0x7f << 24, 0, 1);
		__setColor(app, 0xffffff);
		setHutiColor(app, 0);
		drawString_sub(app, "シェアの準備をしています…", 480, 300, 5);
	}

	//-----------------------------------------------
	// トロフィー
	//-----------------------------------------------
	// 獲得条件を満たして報酬を受け取っていない最初のトロフィー (1 から: 5 つで 1 グループ), なければ 0
	// 報酬 hidx のトロフィーは番号 hidx + 1 (game_center_save のビット), 受け取り済みは変数 trophy_housyuu_hen_get(hidx) が 0 以外
	private int trophy_jyouken_clear_chk(GameLib app) {
		int hidx;
		for (hidx = 0; hidx < trophy_housyuu_get_hen_tbl.Length; hidx++) {
			if (rireki_trophy_stat(app, hidx + 1) == 1) {
				return hidx + 1;
			}
		}
		return 0;
	}

	// クリアリスト・トロフィー情報の蓄積開始 (ニューゲーム・ロードの後): トロフィー解析の状態を空にする
	private void rireki_trophy_housyuu_init(GameLib app) {
		trppy_data_ana_ach_hidx = -1;
		trppy_data_ana_ach_fidx = 0;
		trppy_data_ana_ach_fmem = 0;
	}

	//-----------------------------------------------
	// データバンドル
	//-----------------------------------------------
	// Path of the asset bundle holding name, or null to load it from Resources.
	// アセットバンドルは使わない: 画像は Resources から読む
	private string get_data_bundle_name(string name) {
		return null;
	}
}
