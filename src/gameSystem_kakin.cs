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
	public const long _KEY_DIR_21 = 1L << KEY_DIR_21;		// ガチャのページ送り

	private short[,] kakin_item_para = {
		{  30, 0, 2, 1, 99 },		// せいすい
		{ 100, 0, 3, 5, 99 },		// まんげつそう ×5
	};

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
	private string[] kakinShopMessageTable = {				// 課金ショップの説明文
		"魔精石ショップへようこそ。",
		"魔精石でアイテムの交換や練成ができます。",
		"魔精石の購入は有料コンテンツです。",
	};

	//----------------------------------
	// ガチャ
	//----------------------------------
	private int[,] gatya_category_tbl = {					// [レア度, 項目] 0,2:装備 1:その他
		{ 0, 1, 2 },
		{ 0, 1, 2 },										// 武具練成, 使い魔・カード練成, 缶チケット練成
	};
	private string[] gatya_rare_str_tbl = {					// レア度の名前
		"ノーマル", "レア", "スーパーレア", "ウルトラレア", "レジェンド", "レジェンド",
	};
	private string[] gatya_help = {							// ガチャの説明
		"魔精石か缶チケットで武具を練成します。",
		"１回で魔精石２０００個、１１回連続で２００個です。",
		"プレミアムチケットがあれば魔精石より先に使います。",
		"練成した武具は武器の所持数に数えます。",
		"",
		"",
		"",
		"",
	};
	private string[] gatya_ace_help = {						// エースガチャの説明
		"魔精石か缶チケットで使い魔・カードを練成します。",
		"１回で魔精石１００００個、１１回連続で２００００個です。",
		"プレミアムチケットがあれば魔精石より先に使います。",
		"",
		"",
		"",
		"",
	};
	private int gatya_item_draw_cnt;						// 1ページの表示数
	private short gatya_item_page;							// 項目のページ数
	private bool ticket_zero;								// チケットを使い切った

	//-----------------------------------------------
	// 課金メニュー上部の描画
	//-----------------------------------------------
	// flg: 0 ads active, 1 ads off (ボタンの並びは同じ).
	// 上の説明 (title[selGrp]) の下に 4 つのボタン (selGrp 0..3, キー 14..17: kakin_chk_ctrl の 0x7C000)
	private string[] kakin_menu_top_str = {
		"アイテム交換", "練成", "魔精石購入", "魔精石の確認",
	};
	private void drawLayoutKakinMenuTop(GameLib app, int flg) {
		int i, x, y, t, c;

		for (i = 0; i < kakin_menu_top_str.Length; i++) {
			x = 150 + (i & 1) * 335;
			y = 320 + (i >> 1) * 80;
			t = 128;
			c = 1;
			__setColor(app, 4797220);
			if (app.selGrp == i) {
				t |= 0x4000;
				c |= 4;
				__setColor(app, 16776960);
				setHutiColor(app, 0);
			}
			draw_win_cur_area(app, x, y, 325, 70, t, 1, 100, 14 + i);
			drawString_sub_key(app, kakin_menu_top_str[i], x + 162, y + 24, c, 14 + i);
		}
	}

	//-----------------------------------------------
	// メッセージ中のゲーム (\G(G=n,P=p)\: msg_game_set)
	//-----------------------------------------------
	// scr_hensu[437]: 2 開始待ち, 3 動作中, 1 終了 (メッセージが次へ進む). [438]: 種類, [478]: P
	// 0, 2 戦闘 (P: モンスターグループ scr_hensu[478]. 逃げられず, 終われば pha_btl_end が 437 を 1 にする.
	//   2 はあきらめても全滅のまま戦闘を終える, 0 はタイトルへ: pha_btl_ini_map2, q_select の 437/438),
	// 9 レビューのお願い (kakin_chk_ctrl selGrp 5), 10 闘技場, 11 名前入力 (P: キャラ, -1 で選ぶ), 12 マヨーゴ
	void msg_game_exec(GameLib app)
	{
		if (app.scr_hensu[437] == 2) {
			switch (app.scr_hensu[438]) {
			case 0:
			case 2:		// 戦闘へ (エンカウントと同じ音)
				snd_req_sub(app, 30, 1);
				app.gamPha = 32;
				break;
			case 9:		// レビューのお願い (タイトルの phase 80 と同じ)
				app.selGrp = 5;
				app.selSys = 1;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				break;
			case 10:
				app.selGrp = 0;
				app.selEqu = 0;
				app.sftKeyChg = 3;
				sel_ctrl_init(app, 0, 0, app.scr_flg[128] == 0 ? 3 : 4);
				break;
			case 11:
				name_input_init(app, app.scr_hensu[478]);
				break;
			case 12:
				mayose_init(app);
				break;
			default:
				return;
			}
			app.scr_hensu[437] = 3;
		}
		if (app.scr_hensu[437] == 3) {
			switch (app.scr_hensu[438]) {
			case 9:		kakin_chk_ctrl(app);			break;
			case 10:	tougijyou_ctrl(app);			break;
			case 11:	name_input_ctrl(app, 0);		break;
			case 12:	mayose_ctrl(app);				break;
			}
		}
	}
}
