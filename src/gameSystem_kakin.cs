using UnityEngine;
using System;

public partial class gameSystem {

	//----------------------------------
	// 課金
	//----------------------------------
	// kakin_req_flg: 0 none, 6 buy points, 7 check points, 8 waiting for the billing dialog.
	private int kakin_req_flg;
	private int kakin_ans_flg;								// 課金の応答あり
	private int kakin_cancel_flg;							// 課金のキャンセル
	private bool kakin_point_henkou;						// 課金ポイントが変わった (サーバー更新待ち)
	private int daily_bonus_flg;							// デイリーボーナス表示中
	private int xplay_flg;									// Xperia Play
	private int xplay_chk_cnt;

	// Paid item rows: {0 price, 1, 2 item number, 3 count per buy, 4 most held}.
	private short[,] kakin_item_para;

	//----------------------------------
	// 課金ショップ
	//----------------------------------
	private int memoPhaseKakinShop;							// 戻り先のフェイズ
	private int indexAutoSaveKakinShop;						// 購入前の自動セーブ先
	private bool isCheckKakinPoint;							// ポイント増加の確認中
	private int memoKakinPoint;								// 確認開始時のポイント
	private bool isDrawButtonKakinPointShop;				// ポイント購入ボタン表示
	private bool actWaitGoKakinPointThread;					// ポイント購入画面への移動待ち
	private int retPhaGoKakinPointThread;					// ポイント購入画面からの戻り先
	private string[] kakinShopMessageTable;					// 課金ショップの説明文

	//----------------------------------
	// ガチャ
	//----------------------------------
	private int[,] gatya_category_tbl;						// [レア度, 項目] 0,2:装備 1:その他
	private string[] gatya_rare_str_tbl;					// レア度の名前
	private string[] gatya_help;							// ガチャの説明
	private string[] gatya_ace_help;						// エースガチャの説明
	private int gatya_item_draw_cnt;						// 1ページの表示数
	private short gatya_item_page;							// 項目のページ数
	private bool ticket_zero;								// チケットを使い切った

	//-----------------------------------------------
	// 課金メニュー上部の描画
	//-----------------------------------------------
	// flg: 0 ads active, 1 ads off.
	private void drawLayoutKakinMenuTop(GameLib app, int flg) {
		// TODO(issue 8)
	}
}
