using UnityEngine;

public partial class gameSystem
{
	//-----------------------------------------------
	// 闘技場の勝利: pha_btl_end が scr_flg[142] の立っている間 (最終戦まで勝ち抜いた) に呼ぶ
	//-----------------------------------------------
	// idx = カップ*3+ランク (scr_hensu[269], [270]). tougijyou_draw と同じく 352 の所持数+1 倍 (最大 4) で
	// 獲得コインを, 入場時に早期特典の条件を満たしていれば (scr_flg[200]) 一度だけ (scr_flg[206+idx] 取得済)
	// 早期特典のコインも scr_hensu[416] (コイン, 99999 まで) に足す. scr_flg[120+idx] は tougijyou_ctrl の鍵:
	// ランク 0, 1 なら次のランク, ランク 2 なら次のカップを開く.
	void tougijyou_win_set(GameLib app)
	{
		int idx = app.scr_hensu[269] * 3 + app.scr_hensu[270];
		int coinMul = get_have_item_num(app, 352, 1) + 1;
		if (coinMul > 4) {
			coinMul = 4;
		}
		int coin = tougijyou_syouhin_coin_num[idx] * coinMul;
		if (app.scr_flg[200] != 0 && app.scr_flg[206 + idx] == 0) {
			coin += tougijyou_souki_coin_num[idx] * coinMul;
			app.scr_flg[206 + idx] = 1;
		}
		sint_add(app, app.scr_hensu, 416, coin);
		if (sint_get(app, app.scr_hensu, 416) > 99999) {
			sint_set(app, app.scr_hensu, 416, 99999);
		}
		app.scr_flg[120 + idx] = 1;
	}
}
