using UnityEngine;
using System;

public partial class gameSystem {

	//----------------------------------
	// インタースティシャル広告
	//----------------------------------
	private int admob_show_interstitial_flg;				// 1:表示要求 2:表示中 3:動画要求 4:動画中 9999:広告無し画面
	private int admob_show_interstitial_scene;
	private int cb_show_interstitial_flg;					// 1:表示要求 2:表示中 9999:広告無し画面
	private int show_interstitial_end_flg;					// 広告無し画面の終了要求
	private int interstitial_request_flg;
	private int interstitial_request_cancel_flg;
	private int interstitial_request_end_flg;
	private int interstitial_request_wait;					// 表示までの待ちフレーム
	private int game_load_admob_cancel_flg;					// ロード直後のバナー要求を止める
	private int admob_cancel_item_buy_chk;					// 広告解除アイテム購入中
	public bool isKoukokuClear;								// 広告解除の購入完了

	//----------------------------------
	// バナー広告
	//----------------------------------
	private int ad_banner_request_flg;						// 要求位置+1 (0:要求無し)
	private int ad_banner_request_dat;						// 最後に要求した位置
	private int ad_banner_request_size;
	private int ad_banner_request_scene;
	private int ad_banner_request_cancel;
	private int map_ad_banner_show_flg;						// 1:要求 2:表示待ち 9999:広告無し画面
	private int map_ad_banner_show_end_flg;
	private int btl_ad_banner_show_flg;
	private int btl_ad_show_type;							// 戦闘中の広告の種類 (1:バナー)
	private float movie_loop_cnt;							// 動画開始時刻

	//----------------------------------
	// リワード広告
	//----------------------------------
	private int reward_req_stat;							// リワード処理の状態 (3:結果待ち)
	private bool reward_daily_bonus_err;					// デイリーボーナスの取得エラー
	private int adreward_err_flg;							// 動画再生エラー
	// Paid points per rewarded view, by the view counter sys_save[194] (0-5).
	private int[] reward_add_kakin_point;

	// Rewarded video (maio). The ad stand-in never has an ad: nothing is available, no view
	// completes, and no request is left waiting.
	public bool maio_stat_chk() {
		return false;
	}

	public bool maio_update() {
		return false;
	}

	public int ad_req_wait_flg_chk() {
		return 0;
	}

	public int get_adreward_err_chk() {
		return adreward_err_flg;
	}

	public void get_adreward_err_clr() {
		adreward_err_flg = 0;
	}

	private void reward_ctrl(GameLib app) {
		// TODO(issue 9)
	}

	private void reward_draw(GameLib app) {
		// TODO(issue 9)
	}

	private void reward_daily_bonus_chk(GameLib app) {
		// TODO(issue 9)
	}
}
