using UnityEngine;
using System.Collections.Generic;

public partial class gameSystem
{
	//----------------------------------------------------------
	//	文字・フォント
	//----------------------------------------------------------
	// 日本語表示 (false なら e_ で始まる英語の表を使う)
	bool japan = true;
	// 現在のフォントサイズ (22 が基準: set_font_type で設定)
	int font_size;
	// setFont で切り替える前のフォントサイズ
	int old_font_size;
	// 動的フォント文字列の描画リクエスト (req_cnt -> 位置)
	private Dictionary<int, FontStrReqPos> font_str_req_dict;

	//----------------------------------------------------------
	//	メニュー
	//----------------------------------------------------------
	// menu_func_tbl の積まれている段数
	int delegate_idx;
	// menu_exec で実行中の関数 (0 ctrl, 1 draw, 2 ret)
	int menu_func_exec_idx;
	// メニューから戻るときの要求・キャンセル
	int menu_ret_cancel_flg;
	int menu_ret_req_flg;
	// 決定・戻るの連続入力を防ぐ待ち
	int menu_ok_wait;
	// 戻るキーを有効にする
	int back_enable_flg;
	// メニュー項目の名前パターンと名前枠の種類 (2 つで 1 項目)
	int[] menu_koumoku_name_tbl;

	// ウィンドウの枠 (window_draw のモード)
	public const int SYS_WINDOW_FRAME1 = 32;		// ついたて (0x20): gameSystem.21.cs の同じ一覧枠 (71,156,818,364) が KEY_DIR_18
	public const int SYS_WINDOW_FRAME2W = 1024;		// システムボタン3 (0x400): 名前枠 (col 2) と同じ
	public const int SYS_WINDOW_FRAME4 = 48;		// 小ボタン (0x10 が先に効く) 上部の枠。画像番号としては KEY_DIR_SHARP (農園で読む set 画像)

	//----------------------------------------------------------
	//	システムメニューのカーソル (ゲームパッド・iCade)
	//----------------------------------------------------------
	int sys_menu_csr_add_x;
	int sys_menu_csr_add_y;
	int sys_menu_csr_add_x_old;
	int sys_menu_csr_add_y_old;
	// 0 なし, 1 決定押し, 2 押し処理済み, -1 離し
	int sys_menu_csr_select;
	int sys_menu_csr_select_idx;
	// 戻る・メニューのボタンが押された
	bool code_escape_on;
	bool code_menu_on;
	bool l_code_escape_on;
	// トラックボールの入力
	int trb_button_ret;
	int map_trb_button_ret;

	//----------------------------------------------------------
	//	ダイアログ
	//----------------------------------------------------------
	// 0 ならダイアログはフレームの最初、それ以外はフレームの最後に描く
	int dialog_draw_out;
	// ダイアログが見るこのフレームのトリガー
	long dialog_trg;
	// sys_dialog_req で積まれたダイアログ
	string sys_dialog_titile = string.Empty;
	string sys_dialog_msg = string.Empty;
	// はい・いいえ
	static string[] ask_str;
	static string[] ask_str2;
	// 戦闘から離脱の選択肢
	static string[] esc_ask_str;

	// お礼ダイアログ
	string codeThanksDialog = string.Empty;
	float timerThanksDialog;
	int phaThanksDialog;

	//----------------------------------------------------------
	//	メッセージ
	//----------------------------------------------------------
	// メッセージ送りの待ち
	int msg_skip_wait;
	// メッセージ表示中 (毎フレーム減る)
	int msg_show_flg;

	//----------------------------------------------------------
	//	通知バナー
	//----------------------------------------------------------
	int notify_pha;
	int notify_req_idx;
	int notify_req_cnt;
	int notify_draw_idx;
	string notify_draw_tit;
	string notify_draw_mes;
	bool notify_pause;
	int notify_x;
	int notify_y;
	int notify_w;
	int notify_h;
	int notify_th;
	int notify_mh;
	int notify_dy;
	int notify_spd;
	int notify_wait;

	//----------------------------------------------------------
	//	利用規約 (EULA)
	//----------------------------------------------------------
	int eula_wait;
	int keyButtonEula;
	// タイトルで選ばれた項目 (規約の後で続ける)
	int selNumMemEula;
	// 規約の同意の質問 (phase 113): 本文、選択肢 [0]:同意しない [1]:同意する
	string[] eula_qes_msg_str = {
		"利用規約・プライバシーポリシーが",
		"更新されました。",
		"内容をご確認のうえ、",
		"同意していただける場合は",
		"「同意する」を選んでください。",
	};
	string[] e_eula_qes_msg_str = {
		"The Terms of Use and Privacy Policy",
		"have been updated.",
		"Please read them and choose",
		"\"Agree\" to continue.",
	};
	string[] eula_qes_str = { "同意しない", "同意する" };
	string[] e_eula_qes_str = { "Disagree", "Agree" };

	//----------------------------------------------------------
	//	オプション
	//----------------------------------------------------------
	// 表示順の項目 -> 項目番号
	int[] opt_dat_idx;
	// 項目ごとの値の数
	int[] opt_idx_cnt;
	// 項目名
	string[] opt_idx_str;
	// 項目ごとの値の名前
	string[][] opt_dat_str;
	// 説明 (1 項目 3 行)
	string[] opt_setumei_tbl;
	// 変更を数えるオプション {sys_save 番号, sys_save 番号, 規則, ...} 最後は -1
	int[][] opt_chg_chk_tbl = { new int[] { -1, -1, -1, -1 } };

	//----------------------------------------------------------
	//	表・文字列
	//----------------------------------------------------------
	// 仲間の初期名
	string[] chr_name_tbl = { "アルト", "リナ", "ガルド", "ミオ" };
	// プロローグ {行の種類, 文字列}
	string[][] prologue2_str;
	// 紹介文
	string[] shokai_msg_str;
	// タイトルの new 表示の画像パターン
	short[] title_new_ptn = ptn_grid(1, 32, 32);
	// アイコン番号 {アイコン, 開始アイテム番号, 終了アイテム番号}
	int[,] item_icon_idx_tbl;
	// 図鑑の解放条件 {種類 (0 変数, 1 フラグ), 番号, 値} 
	int[] mon_zukan_kaihou_tbl;

	// 宝箱の画像切り替え
	int[] itemNumTbxTbl = new int[KEY_DIR_18];	// 画面内の宝箱のアイテム番号
	int itemNumTbxTblMax;
	private ItemTbxPicChangeTbl[] itemTbxPicChangeTbl;

	//-------------------------------------------------------------------------
	// 文字列の幅 (現在のフォント)
	//-------------------------------------------------------------------------
	int get_str_width(string str)
	{
		return str_getWidth(str);
	}

	//-------------------------------------------------------------------------
	// 文字列 str の idx から数値を 1 つ読む
	// end_str のどれかの文字で止まり、その文字を app.str_end_cod に、次の位置を app.str_num_idx に入れる。
	// 数字の前の '(' などは読み飛ばす。小数部は app.str_num_dec / app.str_num_car (3.5 なら 5 / 10)。
	// 数字が 1 つもなければ def を返す。
	//-------------------------------------------------------------------------
	int str_num_get(GameLib app, string str, int idx, string end_str, int def = 0)
	{
		int num = 0;
		int keta = 0;
		int sign = 1;
		bool dec_flg = false;
		char c;

		app.str_num_dec = 0;
		app.str_num_car = 1;
		app.str_end_cod = '\0';
		for (; idx < str.Length; idx++) {
			c = str[idx];
			if (end_str.IndexOf(c) >= 0) {
				app.str_end_cod = c;
				idx++;
				break;
			}
			if (c >= '0' && c <= '9') {
				if (dec_flg) {
					app.str_num_dec = app.str_num_dec * 10 + (c - '0');
					app.str_num_car *= 10;
				} else {
					num = num * 10 + (c - '0');
					keta++;
				}
			} else if (c == '-' && keta == 0) {
				sign = -1;
			} else if (c == '.' && keta > 0) {
				dec_flg = true;
			}
		}
		app.str_num_idx = idx;
		if (keta == 0) {
			return def;
		}
		return num * sign;
	}

	//-------------------------------------------------------------------------
	// 選択カーソル
	//-------------------------------------------------------------------------
	// mode 0: 上下, 1: 左右, 2: line 個ずつの格子 (loop 0 で端止まり)
	void sel_ctrl_init(GameLib app, int mode, int pos, int max)
	{
		sel_ctrl_sub_init(app, mode, pos, max, max, 1);
	}

	void sel_ctrl_sub_init(GameLib app, int mode, int pos, int max, int line, int loop)
	{
		app.selVec = mode;
		app.selNum = pos;
		app.selMax = max;
		app.selXlen = line;
		app.selLoopMode = loop;
	}

	// 方向キー (joyCnt: 1 上, 8 下, 64 右, 128 左) でカーソルを動かし, 位置を返す
	int sel_ctrl(GameLib app)
	{
		int add = 0;
		if (app.selVec != 1 && (app.joyCnt & 1) != 0) add = (app.selVec == 2) ? -app.selXlen : -1;
		if (app.selVec != 1 && (app.joyCnt & 8) != 0) add = (app.selVec == 2) ? app.selXlen : 1;
		if (app.selVec != 0 && (app.joyCnt & 128) != 0) add = -1;
		if (app.selVec != 0 && (app.joyCnt & 64) != 0) add = 1;
		if (add != 0 && app.selMax > 0) {
			int pos = app.selNum + add;
			if (pos < 0) pos = (app.selLoopMode != 0) ? pos + app.selMax : app.selNum;
			if (pos >= app.selMax) pos = (app.selLoopMode != 0) ? pos - app.selMax : app.selNum;
			app.selNum = pos;
		}
		return app.selNum;
	}

	//-------------------------------------------------------------------------
	// メッセージの文字描画
	//-------------------------------------------------------------------------
	void code_string_draw(GameLib app, string str, int x, int y, int col, int center, int type)
	{
		// TODO(issue 4)
	}

	// 数値を文字列に (%W)
	string NumKeta(GameLib app, int num, int speed_flg)
	{
		// TODO(issue 4)
		return num.ToString();
	}

	// 文字列変数 (%w)
	string StrKeta(GameLib app, string str, int speed_flg)
	{
		// TODO(issue 4)
		return str;
	}

	//-------------------------------------------------------------------------
	// メッセージ・イベント
	//-------------------------------------------------------------------------
	// キャラ配置テーブル (scr_action_chk の makFlg 1 が makFlgIdx[キャラ番号] に行位置を入れたもの) から
	// キャラを出し入れする。行 (tbl_make_base[0] = 17 バイト): 0xff, x, y (60 ドットの升), 画像, 向き,
	// char_type, move_type, hp, 幅, 高さ, x 補正, y 補正, think, dam, alpha, eve, ang; 続いて条件; 0xfe で終わり。
	// 条件の合わない行 (0) のキャラは消え, 合う行でまだいないキャラは gchr_Chara で作る。行 0 が主人公。
	void char_make_ctrl(GameLib app)
	{
		int i, idx;
		for (i = 0; i < app.makFlgCnt; i++) {
			idx = app.makFlgIdx[i];
			if (idx == 0) {
				if (app.gchr_flg[i] != 0 && i != app.plyIdx) {
					app.gchr_flg[i] = 0;
					app.map_rewrite_flg = 1;
				}
				continue;
			}
			if (app.gchr_flg[i] != 0) {
				continue;
			}
			gchr_Chara(app, i, (short)get_byte_code(app, idx + 1), (short)get_byte_code(app, idx + 2),
				(sbyte)get_byte_code(app, idx + 3), (sbyte)get_byte_code(app, idx + 4),
				(sbyte)get_byte_code(app, idx + 5), (sbyte)get_byte_code(app, idx + 6),
				(short)get_byte_code(app, idx + 7), (short)get_byte_code(app, idx + 8),
				(short)get_byte_code(app, idx + 9), (short)get_byte_code(app, idx + 10),
				(short)get_byte_code(app, idx + 11), (sbyte)get_byte_code(app, idx + 12),
				(sbyte)get_byte_code(app, idx + 13), (sbyte)get_byte_code(app, idx + 14),
				(short)get_byte_code(app, idx + 15), (sbyte)get_byte_code(app, idx + 16));
		}
		if (app.eveChrCnt < app.makFlgCnt) {
			app.eveChrCnt = app.makFlgCnt;
		}
		app.map_rewrite_flg = 1;
	}

	// %j・%c のコマンド名 (app.msg_cmd_str) と数値 (app.msg_num, app.msg_num_cnt) を読む
	// 形: 名前 (英数字と _) の後に数値を並べる。数値の間は end_str 以外の何でもよい (例 "FEQ 10 1", "FRND=5.0.3")。
	// end_str の文字で終わり, str_end_cod にその文字, str_num_idx にその次を入れる。文字列の終わりは ')' 扱い。
	void msg_cmd_get(GameLib app, string str, int idx, string end_str)
	{
		int st, num, sign, keta;
		char c;
		for (num = 0; num < app.msg_num.Length; num++) {
			app.msg_num[num] = 0;
		}
		app.msg_num_cnt = 0;
		app.str_end_cod = ')';
		while (idx < str.Length && str[idx] == ' ') {
			idx++;
		}
		st = idx;
		while (idx < str.Length && (char.IsLetterOrDigit(str[idx]) || str[idx] == '_') && end_str.IndexOf(str[idx]) < 0) {
			idx++;
		}
		app.msg_cmd_str = str.Substring(st, idx - st);
		sign = 1;
		keta = 0;
		num = 0;
		for (; idx < str.Length; idx++) {
			c = str[idx];
			if (c >= '0' && c <= '9') {
				num = num * 10 + (c - '0');
				keta++;
				continue;
			}
			if (keta > 0 && app.msg_num_cnt < app.msg_num.Length) {
				app.msg_num[app.msg_num_cnt++] = num * sign;
			}
			num = keta = 0;
			sign = 1;
			if (end_str.IndexOf(c) >= 0) {
				app.str_end_cod = c;
				idx++;
				break;
			}
			if (c == '-') {
				sign = -1;
			}
		}
		if (idx >= str.Length && keta > 0 && app.msg_num_cnt < app.msg_num.Length) {
			app.msg_num[app.msg_num_cnt++] = num * sign;
		}
		app.str_num_idx = idx;
	}

	// メッセージウインドウの表示処理 (ゲーム中用): 表示中なら 0 以外
	int msg_game_ctrl(GameLib app)
	{
		// メッセージ表示中・待ち中, またはメッセージウインドウ (cptDrw bit 3) が出ている
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0 || (app.cptDrw & 8) != 0) {
			return 1;
		}
		return 0;
	}

	// Shift-JIS の変換表
	// データの文字列 (Shift_JIS) の文字コード -> 文字 (uni) を作る
	void sjis_tbl_set()
	{
		System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		System.Text.Encoding sjis = System.Text.Encoding.GetEncoding(932);
		char[] c = new char[2];
		uni.Clear();
		for (int cd1 = 0; cd1 < 0x100; cd1++) {
			if (cd1 >= 0x80 && (cd1 < 0xa0 || cd1 >= 0xe0)) {
				for (int cd2 = 0x40; cd2 <= 0xfc; cd2++) {
					if (sjis.GetChars(new byte[] { (byte)cd1, (byte)cd2 }, 0, 2, c, 0) == 1 && c[0] != '\uFFFD' && c[0] != '?') {
						uni[(cd1 << 8) + cd2] = c[0];
					}
				}
			} else if (sjis.GetChars(new byte[] { (byte)cd1 }, 0, 1, c, 0) == 1) {
				uni[cd1] = c[0];
			}
		}
	}

	//-------------------------------------------------------------------------
	// 利用規約
	//-------------------------------------------------------------------------
	// 規約の現在の版と同意した版 (sys_save[243])、規約のページ. The version, the byte and the
	// address are not in the sources: 243 is an unused byte of the 256-byte system save.
	public const int EULA_VER = 1;
	public const int SYS_SAVE_EULA_VER = 243;
	const string EULA_URL = "http://www.publisher.example/eula/eula.html";

	// 規約の同意を聞く必要があるか (同意した版が現在の版より古い)
	bool eulaCheck()
	{
		return gameLibWork.sys_save[SYS_SAVE_EULA_VER] < EULA_VER;
	}

	// 同意を記録する (セーブは呼び出し元)
	void eulaCheckOK()
	{
		gameLibWork.sys_save[SYS_SAVE_EULA_VER] = (sbyte)EULA_VER;
	}

	// 規約を開く
	void eulaView()
	{
		Application.OpenURL(EULA_URL);
	}

	// 規約の版
	string eulaVer()
	{
		return EULA_VER.ToString();
	}

	//-------------------------------------------------------------------------
	// メニュー
	//-------------------------------------------------------------------------
	void menu_ctrl(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_skill_init(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_help_init(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_help_ctrl(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_help_draw(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_setting_draw(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_setting_ret(GameLib app)
	{
		// TODO(issue 7)
	}

	void menu_rireki_ctrl(GameLib app)
	{
		gpg_key_ctrl(app);
		// TODO(issue 7)
	}

	void menu_rireki_draw(GameLib app)
	{
		gpg_key_draw(app);
		// TODO(issue 7)
	}

	void menu_rireki_ret(GameLib app)
	{
		// TODO(issue 7)
	}
}
