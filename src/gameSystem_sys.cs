using UnityEngine;

public partial class gameSystem
{
	// 入力とモードのワーク (key_proc・game_exec が使う)
	GameWork gameWork = new GameWork();

	// 起動するコルーチンの要求 (0 なし, 1 マップ読み込み, 3 データダウンロード, 4 ハッシュチェック, 5 ver.txt)
	int coroutine_make_flg;
	// 次に起動するコルーチンの予約 (-1 なし)
	int coroutine_make_flg_req = -1;
	// コルーチンの進行 (0 停止, 1 実行中, 2 終了)
	int coroutine_pha;

	// タッチイベントの経過フレーム
	long old_ev_time;
	// 選択外タッチのフラグ (マップ移動の先頭で落とす)
	int old_select_out_flg;

	// iOS 用のショートカットフラグ
	int ios_flg;
	int ios_save_scut_flg;
	int ios_btag_scut_flg;

	// 端末名 (Binding.model_name_get)
	string model_name;

	// 復帰時のポーズ待ち (0 ならポーズなし)
	public int next_pause_on;
	public int next_pause_wait;

	// ゲームパッド以外の入力があった後、アナログ入力を無視する時間
	int not_game_pad_time;

	// draw_win_cur_area / window_draw のモードビット 14 (0x4000)
	public const int SYS_FS_BIT14 = 1 << 14;

	// Update_Counter に渡すカウンタ番号 (scr_hensu の番号)
	public enum Def
	{
		INFO_ITEM = 1267,			// 探索アイテム入手数 (宝箱を開けたときも 1267 を数える)
		INFO_SYUUKAKUKAI = 0,		// 収穫回数: Update_Counter にも trophy_data_chk にも対応する番号がなく、0 はどちらの case にも当たらない
	}

	// \R の並び替え表: 2 行なら 0, 1 行目、それ以外は 0-7 行目を使う
	int[][] rnd_sel_tbl;

	//-------------------------------------------------------------------------
	// 乱数の種を設定する
	// 状態は srnd_x/y/z/w の 4 語 (各 32 ビット)。idx の組に種を置き、srnd・srnd_i・get_seed が使う組 0 にも写す。
	// セーブには組 1 が書かれる (sys_save 110-125)。
	//-------------------------------------------------------------------------
	private void set_seed(gameSystem.GameLib app, int idx, long seed)
	{
		// 1 語だけのときは xorshift の既定値に種を w として入れる
		set_seed(app, idx, 123456789L, 362436069L, 521288629L, seed);
	}

	private void set_seed(gameSystem.GameLib app, int idx, long x, long y, long z, long w)
	{
		app.srnd_x[idx] = x & 0xffffffffL;
		app.srnd_y[idx] = y & 0xffffffffL;
		app.srnd_z[idx] = z & 0xffffffffL;
		app.srnd_w[idx] = w & 0xffffffffL;

		app.srnd_x[0] = app.srnd_x[idx];
		app.srnd_y[0] = app.srnd_y[idx];
		app.srnd_z[0] = app.srnd_z[idx];
		app.srnd_w[0] = app.srnd_w[idx];
	}

	//-------------------------------------------------------------------------
	// フレームレート設定
	//-------------------------------------------------------------------------
	public void set_fps(int fps)
	{
		Application.targetFrameRate = fps;
	}

	//-------------------------------------------------------------------------
	// ゲーム終了チェック
	//-------------------------------------------------------------------------
	// 中断から戻った時にタイトルへ戻る要求 (ret_title 2) があればタイトル (phase 5) へ, 別マップへのワープ要求があればマップの読み直しへ
	private void game_end_chk(gameSystem.GameLib app)
	{
		if (app.ret_title == 2) {
			app.ret_title = 0;
			if (app.mnuFlg != 0) {
				menu_work_init();
			}
			app.gamPha = 5;
		}
		worp_map_chg_chk(app);
	}

	//-------------------------------------------------------------------------
	// ランダムフラグ・変数設定 (mode 0 フラグ, -1 変数)
	//-------------------------------------------------------------------------
	private void flg_hen_rnd_set(gameSystem.GameLib app, int mode, int idx, int min, int max)
	{
		// min..max (両端含む) の乱数
		int val = min;
		if (max > min) {
			val = min + srnd(app) % (max - min + 1);
		}
		if (mode == 0) {
			app.scr_flg[idx] = (sbyte)val;
		} else {
			app.scr_hensu[idx] = (short)val;
		}
	}
}
