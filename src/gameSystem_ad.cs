/*
 * Drives rewarded video ads through the Maio library and keeps the daily view counter. maio_show
 * starts playback. The Maio callbacks set maio_reward_flg on a finished, unskipped view, or
 * adreward_err_flg on a skip, an early close or a failure, and they clear maio_req_wait_flg once
 * the ad is gone. Callers poll ad_req_wait_flg_chk, maio_update and get_adreward_err_chk.
 * reward_ctrl steps the request state while reward_draw shows a loading overlay, and
 * reward_daily_bonus_chk resets the count when the day changes.
 */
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
	private int[] reward_add_kakin_point = { 1, 1, 1, 1, 1, 1 };
	// 視聴回数を数えている日 (sys_save[240]:年-2000 [241]:月 [242]:日)
	private const int SYS_SAVE_REWARD_DAY = 240;

	// maio
	private const string MAIO_MEDIA_ID = "";
	private bool maio_init_flg;
	private int maio_req_wait_flg;							// 1:動画の再生中 (閉じられるまで)
	private int maio_reward_flg;							// 1:最後まで再生した (報酬待ち)

	private void maio_init() {
		// The guard means the three handlers are subscribed, and Start is called, only once;
		// subscribing twice would deliver every event twice.
		if(maio_init_flg) {
			return;
		}
		maio_init_flg = true;
		Maio.OnFinishedAd += maio_finished;
		Maio.OnClosedAd += maio_closed;
		Maio.OnFailed += maio_failed;
		Maio.Start(MAIO_MEDIA_ID);
	}

	private void maio_finished(string zone, int playtime, bool skipped) {
		if(skipped) {
			adreward_err_flg = 1;
		} else {
			maio_reward_flg = 1;
		}
	}

	private void maio_closed(string zone) {
		// 最後まで見ずに閉じた
		if(maio_reward_flg == 0) {
			adreward_err_flg = 1;
		}
		maio_req_wait_flg = 0;
	}

	private void maio_failed(string zone, int reason) {
		adreward_err_flg = 1;
		maio_req_wait_flg = 0;
	}

	private void maio_show() {
		maio_init();
		// Both result flags are cleared before Show, so a previous view's outcome cannot be read
		// as this one's.
		maio_reward_flg = 0;
		adreward_err_flg = 0;
		maio_req_wait_flg = 1;
		Maio.Show();
	}

	// 動画が再生できるか
	public bool maio_stat_chk() {
		maio_init();
		return Maio.CanShow();
	}

	// 最後まで再生した動画の報酬を受け取る (1回だけ true)
	public bool maio_update() {
		// Reading the flag consumes the reward, so one finished view pays out once even when this
		// is polled every frame.
		if(maio_reward_flg != 0) {
			maio_reward_flg = 0;
			return true;
		}
		return false;
	}

	// 動画の再生中なら 1
	public int ad_req_wait_flg_chk() {
		return maio_req_wait_flg;
	}

	public int get_adreward_err_chk() {
		return adreward_err_flg;
	}

	public void get_adreward_err_clr() {
		adreward_err_flg = 0;
	}

	// リワード動画の要求 (reward_req_stat 1:要求 2:再生要求 3:結果待ち)。結果は paint_sub の
	// 先頭で受け取る。
	private void reward_ctrl(GameLib app) {
		switch(reward_req_stat) {
			case 1:
				// State 1 holds while a dialog is open.
				if(app.dialogFlg != 0) {
					break;
				}
				reward_req_stat = 2;
				break;
			case 2:
				// 読み込み中の表示を1フレーム出してから再生する
				maio_show();
				reward_req_stat = 3;
				break;
		}
	}

	private void reward_draw(GameLib app) {
		if(app.dialogFlg != 0 || reward_req_stat < 2) {
			return;
		}
		// Covers the whole 960x640 screen in half-transparent black (alpha 0x7f in the top byte)
		// behind the loading text.
		fillRectRGB(0, 0, 960, 640, 0x7f << 24, 0, 1);
		__setColor(app, 0xffffff);
		setHutiColor(app, 0);
		drawString_sub(app, "動画広告を読み込んでいます…", 480, 300, 5);
	}

	// 日付が変わっていれば視聴回数を戻す。端末の日付が記録より前なら視聴させない。
	private void reward_daily_bonus_chk(GameLib app) {
		DateTime t = DateTime.Now;
		// Packs the date as (year-2000)*10000 + month*100 + day, so a plain integer comparison
		// orders days. sav_day is built the same way from the three saved bytes.
		int now_day = (t.Year - 2000) * 10000 + t.Month * 100 + t.Day;
		int sav_day = app.sys_save[SYS_SAVE_REWARD_DAY] * 10000 + app.sys_save[SYS_SAVE_REWARD_DAY + 1] * 100 + app.sys_save[SYS_SAVE_REWARD_DAY + 2];

		reward_daily_bonus_err = false;
		if(now_day < sav_day) {
			// A device clock set earlier than the saved day blocks viewing until that day comes
			// round again.
			reward_daily_bonus_err = true;
		} else if(now_day > sav_day) {
			// On a new day the counter goes back to 0 and the date is written and saved at once.
			// The parts are stored as sbyte, so each must stay at or below 127.
			app.sys_save[194] = 0;
			app.sys_save[SYS_SAVE_REWARD_DAY] = (sbyte)(t.Year - 2000);
			app.sys_save[SYS_SAVE_REWARD_DAY + 1] = (sbyte)t.Month;
			app.sys_save[SYS_SAVE_REWARD_DAY + 2] = (sbyte)t.Day;
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
	}
}
