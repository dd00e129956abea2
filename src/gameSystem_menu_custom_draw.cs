/*
 * Draws the weapon workshop menu and handles its back input, and it also opens the status menu.
 * menu_custom_draw runs every frame and works only from state held on app. selEqu is the depth: 0
 * for the three top cards, then the base list, then the material list. selGrp is the chosen card,
 * selSys is the dialog state, and selOpt, menu_csr and itemIdx are the cursors. The draw code also
 * registers the touch areas for the frame through sys_key_req. menu_custom_ret reacts to back or
 * close: it steps selEqu back, closes dialogs, and for card 0 calls custom_end when the fusion
 * result dialog is dismissed. custom_end writes the weapon parameters, removes the used material
 * weapons, re-equips the weapon and then clamps the list cursor, which the next draw relies on.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public partial class gameSystem {
	
	//===========================================================================
	//	キー入力用定数
	//===========================================================================
	public const int KEY_DIR_1 = 15;
	public const int KEY_DIR_2 = 16;
	public const int KEY_DIR_3 = 17;
	public const int KEY_DIR_5 = 19;
	public const int KEY_DIR_7 = 21;
	public const int KEY_DIR_8 = 22;
	public const int KEY_DIR_11 = 25;
	public const int KEY_DIR_12 = 26;
	public const int KEY_DIR_18 = 32;
	public const int KEY_DIR_19 = 33;
	public const int KEY_DIR_20 = 34;
	public const int KEY_DIR_21 = 35;
	public const int KEY_DIR_26 = 40;
	public const int KEY_DIR_30 = 44;
	public const int KEY_DIR_MENU = 46;		// メニューキー
	public const int KEY_DIR_MOVE = 49;
	public const int KEY_DIR_ANA_ALL = 50;
	public const int KEY_SENSOR_INIT = 54;
	public const int KEY_DIR_MAX = 56;
	//===========================================================================
	//	sys_key_req func_type 用定数
	//===========================================================================
	public const int SYS_KEY_BUTTON_ON = 256;			// キー使用状態フラグ
	public const int SYS_KEY_BUTTON_OFF = 512;			// ボタンキー使用中描画フラグ
	public const int SYS_KEY_BUTTON_MOVE_END = 1024;	// マトリックスキー用移動終了フラグ
	//===========================================================================
	//	ローカル変数
	//===========================================================================
	//----------------------------------
	//	スクリーンの大きさ
	//----------------------------------
	int screen_width;							//スクリーンの幅
	int screen_height;							//スクリーンの高さ
	int screen_ofx;							//横オフセット
	int screen_ofy;							//縦オフセット
	//----------------------------------
	int[] para_icon_tbl = { 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300 };	// 付加効果 1..85 のアイコン (プレースホルダの道具アイコン)
	/// <summary>
	/// Read one-based: a wep_para_use_tbl value v shows add_para_name[v - 1].
	/// </summary>
	string[] add_para_name;
	//----------------------------------
	string[][] menu_sel_str_tbl = {
		new string[] { "誰の装備を変更しますか？" },	// 0
		new string[] { "よろしいですか？" },	// 1
		new string[] { "このアイテムを捨てますか？", "" },	// 2
		new string[] { "よろしいですか？" },	// 3
		new string[] { "タイトルに戻りますか？", "セーブしていない内容は失われます。" },	// 4
		new string[] { "よろしいですか？" },	// 5
		new string[] { "よろしいですか？" },	// 6
		new string[] { "ロードしますか？" },	// 7
		new string[] { "音量を初期設定に戻しますか？" },	// 8
		new string[] { "すべての設定を初期状態に戻しますか？" },	// 9
		new string[] { "誰に使いますか？" },	// 10
		new string[] { "このアイテムを使いますか？" },	// 11
		new string[] { "このアイテムを使いますか？" },	// 12
		new string[] { "このアイテムを使いますか？" },	// 13
		new string[] { "装備をはずしますか？" },	// 14
		new string[] { "ダンジョンから脱出しますか？" },	// 15
		new string[] { "よろしいですか？" },	// 16
		new string[] { "よろしいですか？" },	// 17
		new string[] { "購入しますか？" },	// 18
		new string[] { "売却しますか？" },	// 19
		new string[] { "" },	// 20 ガチャ: 問いは呼ぶ側が書く (続けて、挑戦しますか？)
		new string[] { "" },	// 21 ガチャ: 問いは呼ぶ側が書く
		new string[] { "よろしいですか？" },	// 22
		new string[] { "", "" },	// 23 ガチャ: 問いは呼ぶ側が書く (チケットを消費して１回挑戦します。など); 使い魔小屋の配置解除も読む (2 行目)
		new string[] { "このアイテムを捨てますか？" },	// 24
		new string[] { "挑戦しますか？" },	// 25
		new string[] { "挑戦しますか？" },	// 26
		new string[] { "挑戦しますか？" },	// 27
		new string[] { "よろしいですか？" },	// 28
		new string[] { "よろしいですか？" },	// 29
		new string[] { "誰の名前を変更しますか？" },	// 30
		new string[] { "よろしいですか？" },	// 31
		new string[] { "よろしいですか？" },	// 32
		new string[] { "誰を選びますか？" },	// 33
		new string[] { "誰のステータスを見ますか？" },	// 34
		new string[] { "強化しますか？" },	// 35
		new string[] { "よろしいですか？" },	// 36
		new string[] { "{0}日後に収穫できます。", "植えますか？" },	// 37
		new string[] { "誰に渡しますか？" },	// 38
		new string[] { "よろしいですか？" },	// 39
		new string[] { "よろしいですか？" },	// 40
		new string[] { "{0}を設置しますか？", "ここへ移動しますか？" },	// 41
		new string[] { "", "ここへ移動しますか？" },	// 42
		new string[] { "", "ここへ移動しますか？" },	// 43
		new string[] { "よろしいですか？" },	// 44
		new string[] { "配置しますか？" },	// 45 使い魔小屋
		new string[] { "削除する効果を選んでください。" },	// 46
		new string[] { "よろしいですか？" },	// 47
		new string[] { "よろしいですか？" },	// 48
		new string[] { "誰を選びますか？" },	// 49
		new string[] { "よろしいですか？" },	// 50
		new string[] { "よろしいですか？" },	// 51
		new string[] { "よろしいですか？" },	// 52
		new string[] { "よろしいですか？" },	// 53
		new string[] { "装備を変更しますか？" },	// 54
		new string[] { "誰と入れ替えますか？" },	// 55
		new string[] { "よろしいですか？" },	// 56
		new string[] { "{0}を撤去しますか？", "" },	// 57
		new string[] { "派遣しますか？" },	// 58 内職小屋への派遣
		new string[] { "{0}日後に成長します。", "植えますか？" },	// 59
		new string[] { "よろしいですか？" },	// 60
		new string[] { "この使い魔はまだ仲間にしていません。" },	// 61
		new string[] { "", "" },	// 62
		new string[] { "購入しますか？" },	// 63
	};
	//----------------------------------

	static string[] item_nam_tbl = {	// 100～104 武器 (ガチャのレア度 0～4), 339 プレミアムチケット (GetTicket の枚数を写す), 346 魔精石 (3 戦ごとに 1 個: btl_pha_result_ini_set), 180 防具 (武器と防具の店), 356 全快復活の宝玉 (ゲームオーバーの復活)
		"やくそう", "どくけしそう", "せいすい", "まんげつそう", "こはく", "さんご", "めのう", "すいしょう", "しんじゅ", "ひすい",	// 0-9
		"ガーネット", "アメジスト", "アクアマリン", "トパーズ", "オパール", "ペリドット", "サファイア", "エメラルド", "ルビー", "ダイヤモンド",	// 10-19
		"ぎんかい", "きんかい", "ほしのかけら", "", "", "", "", "", "", "",	// 20-29
		"", "", "", "", "", "", "", "", "", "",	// 30-39
		"", "", "", "", "", "", "", "", "", "",	// 40-49
		"", "", "", "", "", "", "", "", "", "",	// 50-59
		"", "", "", "", "", "", "", "", "", "",	// 60-69
		"", "", "", "", "", "", "", "", "", "",	// 70-79
		"", "", "", "", "", "", "", "", "", "",	// 80-89
		"", "", "", "", "", "", "", "", "", "",	// 90-99
		"どうのつるぎ", "てつのつるぎ", "はがねのつるぎ", "ぎんのつるぎ", "ひかりのつるぎ", "", "", "", "", "",	// 100-109
		"", "", "", "", "", "", "", "", "", "",	// 110-119
		"", "", "", "", "", "", "", "", "", "",	// 120-129
		"", "", "", "", "", "", "", "", "", "",	// 130-139
		"", "", "", "", "", "", "", "", "", "",	// 140-149
		"", "", "", "", "", "", "", "", "", "",	// 150-159
		"", "", "", "", "", "", "", "", "", "",	// 160-169
		"", "", "", "", "", "", "", "", "", "",	// 170-179
		"かわのよろい", "", "", "", "", "", "", "", "", "",	// 180-189
		"", "", "", "", "", "", "", "", "", "",	// 190-199
		"", "", "", "", "", "", "", "", "", "",	// 200-209
		"", "", "", "", "", "", "", "", "", "",	// 210-219
		"", "", "", "", "", "", "", "", "", "",	// 220-229
		"", "", "", "", "", "", "", "", "", "",	// 230-239
		"", "", "", "", "", "", "", "", "", "",	// 240-249
		"", "", "", "", "", "", "", "", "", "",	// 250-259
		"", "", "", "", "", "", "", "", "", "",	// 260-269
		"", "", "", "", "", "", "", "", "", "",	// 270-279
		"", "", "", "", "", "", "", "", "", "",	// 280-289
		"", "", "", "", "", "", "", "", "", "",	// 290-299
		"", "", "", "", "", "", "", "", "", "",	// 300-309
		"", "", "", "", "", "", "", "", "", "",	// 310-319
		"", "", "", "", "", "", "", "", "", "",	// 320-329
		"", "", "", "", "", "", "", "", "", "プレミアムチケット",	// 330-339
		"", "", "", "", "", "", "魔精石", "", "", "",	// 340-349
		"", "", "", "", "", "", "全快復活の宝玉", "", "スライムゼリー", "", "ぷるぷるゼリー",	// 350-360 (358, 360: スラち, スラすけが使い魔小屋で回収する物 otomon_radar_item_tbl)
	};
	/// <summary>
	/// The text for item id n sits at indexes 2n and 2n+1. Example: id 100 reads entries 200
	/// ("銅でできた剣。") and 201 (empty).
	/// </summary>
	static string[] item_setumei_tbl = {	// 2 行ずつ
		"ＨＰを少し回復する。", "", "毒を治す。", "", "ＭＰを少し回復する。", "", "倒れた仲間を生き返らせる。", "", "売れば　お金になる。", "",	// 0-4
		"売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "",	// 5-9
		"売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "",	// 10-14
		"売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "",	// 15-19
		"売れば　お金になる。", "", "売れば　お金になる。", "", "売れば　お金になる。", "", "", "", "", "",	// 20-24
		"", "", "", "", "", "", "", "", "", "",	// 25-29
		"", "", "", "", "", "", "", "", "", "",	// 30-34
		"", "", "", "", "", "", "", "", "", "",	// 35-39
		"", "", "", "", "", "", "", "", "", "",	// 40-44
		"", "", "", "", "", "", "", "", "", "",	// 45-49
		"", "", "", "", "", "", "", "", "", "",	// 50-54
		"", "", "", "", "", "", "", "", "", "",	// 55-59
		"", "", "", "", "", "", "", "", "", "",	// 60-64
		"", "", "", "", "", "", "", "", "", "",	// 65-69
		"", "", "", "", "", "", "", "", "", "",	// 70-74
		"", "", "", "", "", "", "", "", "", "",	// 75-79
		"", "", "", "", "", "", "", "", "", "",	// 80-84
		"", "", "", "", "", "", "", "", "", "",	// 85-89
		"", "", "", "", "", "", "", "", "", "",	// 90-94
		"", "", "", "", "", "", "", "", "", "",	// 95-99
		"銅でできた剣。", "", "鉄でできた剣。", "", "鋼でできた剣。", "", "銀でできた剣。", "", "光を放つ剣。", "",	// 100-104
		"", "", "", "", "", "", "", "", "", "",	// 105-109
		"", "", "", "", "", "", "", "", "", "",	// 110-114
		"", "", "", "", "", "", "", "", "", "",	// 115-119
		"", "", "", "", "", "", "", "", "", "",	// 120-124
		"", "", "", "", "", "", "", "", "", "",	// 125-129
		"", "", "", "", "", "", "", "", "", "",	// 130-134
		"", "", "", "", "", "", "", "", "", "",	// 135-139
		"", "", "", "", "", "", "", "", "", "",	// 140-144
		"", "", "", "", "", "", "", "", "", "",	// 145-149
		"", "", "", "", "", "", "", "", "", "",	// 150-154
		"", "", "", "", "", "", "", "", "", "",	// 155-159
		"", "", "", "", "", "", "", "", "", "",	// 160-164
		"", "", "", "", "", "", "", "", "", "",	// 165-169
		"", "", "", "", "", "", "", "", "", "",	// 170-174
		"", "", "", "", "", "", "", "", "", "",	// 175-179
		"革でできた鎧。", "", "", "", "", "", "", "", "", "",	// 180-184
		"", "", "", "", "", "", "", "", "", "",	// 185-189
		"", "", "", "", "", "", "", "", "", "",	// 190-194
		"", "", "", "", "", "", "", "", "", "",	// 195-199
		"", "", "", "", "", "", "", "", "", "",	// 200-204
		"", "", "", "", "", "", "", "", "", "",	// 205-209
		"", "", "", "", "", "", "", "", "", "",	// 210-214
		"", "", "", "", "", "", "", "", "", "",	// 215-219
		"", "", "", "", "", "", "", "", "", "",	// 220-224
		"", "", "", "", "", "", "", "", "", "",	// 225-229
		"", "", "", "", "", "", "", "", "", "",	// 230-234
		"", "", "", "", "", "", "", "", "", "",	// 235-239
		"", "", "", "", "", "", "", "", "", "",	// 240-244
		"", "", "", "", "", "", "", "", "", "",	// 245-249
		"", "", "", "", "", "", "", "", "", "",	// 250-254
		"", "", "", "", "", "", "", "", "", "",	// 255-259
		"", "", "", "", "", "", "", "", "", "",	// 260-264
		"", "", "", "", "", "", "", "", "", "",	// 265-269
		"", "", "", "", "", "", "", "", "", "",	// 270-274
		"", "", "", "", "", "", "", "", "", "",	// 275-279
		"", "", "", "", "", "", "", "", "", "",	// 280-284
		"", "", "", "", "", "", "", "", "", "",	// 285-289
		"", "", "", "", "", "", "", "", "", "",	// 290-294
		"", "", "", "", "", "", "", "", "", "",	// 295-299
		"", "", "", "", "", "", "", "", "", "",	// 300-304
		"", "", "", "", "", "", "", "", "", "",	// 305-309
		"", "", "", "", "", "", "", "", "", "",	// 310-314
		"", "", "", "", "", "", "", "", "", "",	// 315-319
		"", "", "", "", "", "", "", "", "", "",	// 320-324
		"", "", "", "", "", "", "", "", "", "",	// 325-329
		"", "", "", "", "", "", "", "", "", "",	// 330-334
		"", "", "", "", "", "", "", "", "", "",	// 335-339
		"", "", "", "", "", "", "", "", "", "",	// 340-344
		"", "", "", "", "", "", "", "", "", "",	// 345-349
		"", "", "", "", "", "", "", "", "", "",	// 350-354
		"", "", "全滅した時に　全回復して", "戦闘を　続けられる。",	// 355-356
	};

	/// <summary>
	/// Draws one frame of the workshop. With selEqu 0 it draws the three top cards and a prompt.
	/// Otherwise it draws the list screen. Cards 0 and 2 share one path, where selEqu 2 is the
	/// material list and other values the base list. Card 1, the transplant card, has its own path.
	/// A nonzero selSys adds a dimmed overlay with a confirmation or message. The method changes no
	/// game state; it only reads app and registers touch areas.
	/// </summary>
	private void menu_custom_draw(GameLib app)
	{
		int i, j, w, h, option;
		int i_work;
		// The card index selects a menu_sel_str_tbl row: card 0 uses row 33, card 1 row 34 and
		// card 2 row 49.
		int[] ket_list = new int[]{33, 34, 49};
		string[] dr = new string[]{"武器の強化", "付与効果の移植", "お気に入り設定"};
		// Two values per card: the first is the pattern drawn on the card, and the second is
		// passed twice to draw_ptn_sub as its size arguments. Example: card 2 draws pattern 213 at
		// 90.
		int[] fram = new int[]{109, 100, 103, 100, 213, 90};

		if(app.selEqu == 0)
		{
			for(i = 0; i < 3; i++)
			{
				// Cards are laid out 260 apart from x 100, so they start at 100, 360 and 620.
				w = 100 + i * 260;
				h = 166;
				__setColor(app, 0xffffff);
				option = SYS_KEY_BUTTON_ON;
				j = 100;
				// Only the selected card gets the highlight flag 0x4000. Its colour value replaces
				// 100 only when sys_save[31] is set and selOptSta is 0.
				if(i == app.selGrp)
				{
					option |= 0x4000;
					__setColor(app, 0xffff00);
					if(app.sys_save[31] != 0 && app.selOptSta == 0){
						j = icade_col_par_get();
					}
				}

				window_draw(app, w, h, 240, 54, option, 1, j);

				drawString_sub(app, dr[i], w + 140, h + 22, 9);

				draw_ptn_sub(app, fram[i * 2], ((w + 19)), h + 14, fram[i * 2 + 1], fram[i * 2 + 1], 0);

				// The touch rectangle is 274 by 70, larger than the 240 by 54 window drawn. It is
				// registered with ids 14, 15 and 16.
				sys_key_req(14 + i, w, h, 274, 70, 1, 2);
			}

			// The current choice passed to the prompt is show_chr only while selOptSta is nonzero;
			// otherwise it is -1. Cards 0 and 1 pass player_max as the choice count, and card 2
			// uses the sub variant with a null list and 4.
			if(app.selGrp != 2)
			{
				sel_window_draw(app, 5, 220, menu_sel_str_tbl[ket_list[app.selGrp]], menu_sel_ans_str_tbl[ket_list[app.selGrp]],
					app.player_max, ((app.selOptSta != 0)?app.show_chr:(-1)), KEY_DIR_3, 0);
			}
			else
			{
				sel_window_draw_sub(app, 5, 220, menu_sel_str_tbl[ket_list[app.selGrp]], menu_sel_ans_str_tbl[ket_list[app.selGrp]],
					null, 4, ((app.selOptSta != 0)?app.show_chr:(-1)), KEY_DIR_3, 0, 0, 1, 0, 0);
			}
	
		}
		else
		{
			// List screen frame: background patterns, then a header bar, the main list window, the
			// prompt bar and the bottom bar, in that order.
			draw_ptn_sub2(app, 510, 255, 9, 100, 100, 0, 100, 0, 0, 0, 0, 0, 0, 0);
			draw_ptn(app, 510, 252, 6);

			window_draw(app, 0, 56, 960, 82, 0x100001, 0, 100);
			window_draw(app, 72, 140, 816, 400, 32, 0, 100);

			window_draw(app, 224, 507, 508, 23,SYS_KEY_BUTTON_MOVE_END, 0, 100);
			window_draw(app, 0, 543, 960, 110, 4, 2, 100);

			__setColor(app, 0x493324);
			// Card 2 draws a centred heading. The other cards draw a "ベース武器：" label next to the
			// base weapon's name.
			if(app.selGrp == 2)
			{
				drawString_sub(app, "お気に入り武器", 480, 21, 1);
			}
			else
			{
				drawString("ベース武器：", 278, 19);
			}

			// The drag area covers the whole screen, shifted by the screen offset.
			drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0 , 0, 0, 0, 0, 0, 0, 0);

			// Cards 0 and 2 take this branch; card 1 goes to the else branch further down.
			if(app.selGrp == 0 || app.selGrp == 2)
			{
				__setColor(app, 0xffffff);
				if(app.selEqu == 2)
				{
					// One caption pattern for each of the three bottom buttons. Buttons sit 110
					// apart from x 72.
					int[] frame = new int[]{488, 487, 517};
					drawString_sub(app, "素材となる武器を選択してください。（複数可）", 480, 509, 9);
					for(i = 0; i < 3; i++)
					{
						// Here option is the button's pattern id: 511 normally, or 512 (the same
						// value as SYS_KEY_BUTTON_OFF) while the button is held (selOpt set with
						// selOdr on it) or while its tap scale h is not 100.
						option = 511;
						// h is the button's tap scale in percent, 100 when untouched. It sizes
						// both the button and its caption.
						h = get_tap_icon_scale(app, 100, KEY_DIR_6 + i);
						w = 100;
						if(app.selOpt != 0 && app.selOdr == i)
						{
							option = SYS_KEY_BUTTON_OFF;
						}
						else if(h != 100)
						{
							option = SYS_KEY_BUTTON_OFF;
						}
						// w is passed to draw_ptn_sub2 and halved from 100 to 50 for a disabled
						// button. Button 1 is disabled when custom_all_active_chk is nonzero, and
						// the others when shop_all_price is 0 or less. The touch check below is
						// the exact opposite test, so only enabled buttons get a touch area.
						if((i == 1 && custom_all_active_chk(app) != 0) || (i != 1 && app.shop_all_price <= 0)){
							w /= 2;
						}
					
						set_ptn_zoom_ofs(app, option , 100, h);
						// app.zoom_ofs is filled by the set_ptn_zoom_ofs call just before, so each
						// set call must come right before its own draw.
						draw_ptn_sub2(app, option, 72 + i * 110 + app.zoom_ofs[0] , 566 + app.zoom_ofs[1], h, h, 0, 100, w, 0, 0, 0, 0, 0, 0);
						set_ptn_zoom_ofs(app, frame[i], 100, h);
						// The caption is centred on x 117 + i * 110 by subtracting half its
						// pattern width.
						draw_ptn_sub2(app, frame[i], 117 - get_ptn_width(app, frame[i]) / 2 + i * 110 + app.zoom_ofs[0] , 579 + app.zoom_ofs[1], h, h, 0, 100, w, 0, 0, 0, 0, 0, 0);

						if((i == 1 && custom_all_active_chk(app) == 0) || (i != 1 && app.shop_all_price > 0))
						{
							sys_key_req(KEY_DIR_6 + i, 72 + i * 110 , 566, 95, 50, 1, 2);
						}
					}
				}
				else
				{
					// Base list screen: a description window at the top and a legend for the lock
					// and unlock icons.
					window_draw(app, 44, 69, 872, 56, 16, 0, 100);
					window_draw(app, 320, 570, 320, 44, 16, 0, 100);

					__setColor(app, 0xffffff);
					draw_ptn(app, 141, 331, 578);
					draw_ptn(app, 142, 461, 572);

					drawString_sub(app, "：ロック", 360, 581, 8);
					drawString_sub(app, "：ロック解除", 502, 581, 8);

					if(app.selGrp == 2)
					{
						drawString_sub(app, "お気に入り登録する武器を選択してください。", 480, 509, 9);
					}
					else
					{
						drawString_sub(app, "ベースとなる武器を選択してください。", 480, 509, 9);
					}

					// have_item_list[itemIdx] is read only when the list is not empty.
					if(app.have_item_list_max > 0)
					{
						// Ids of 180 and up index the per-slot tables at id - 180. Smaller ids
						// pack an item number in the low byte (shown offset by 100) and a
						// parameter index in bits 8-15 of entry 1860 + id.
						if(app.have_item_list[app.itemIdx] >= 180)
						{
							// option holds an item number here. The description is then read at
							// option * 2 and option * 2 + 1.
							option = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
						}
						else
						{
							option = (app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] & 0xff) + 100;
						}
						
						for(i = 0; i < 2; i++)
						{
							// Each item owns two description lines: entry 120 reads table rows 240
							// and 241.
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(option << 1) + i]), 480, 74 + i * 28,    9);
						}
					}

				}
			
				if(app.selEqu == 2)
				{
					// The material list also shows a summary of the base weapon: name, icon,
					// level, experience and slots.
					window_draw(app, 74, 62, 150, 40, 32,  2, 100);
					window_draw(app, 74, 104, 150, 28, SYS_KEY_BUTTON_OFF,  2, 100);

					wep_name_draw(app, app.have_item_list[app.itemIdx], 398, 19, 0, 0);

					// option becomes the icon of the base item, and i the base weapon's
					// parameter-table index that custom_end also writes to.
					if(app.have_item_list[app.itemIdx] >= 180)
					{
						option = get_item_icon(app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)]);
						i = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];

					
					}
					else
					{
						option = get_item_icon((app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] & 0xff) + 100);
						i = (app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8) & 0xff;
					}
					
					draw_ptn_sub2(app, option, 88, 65, 50, 50, 0,100, 100, 0, 0, 0, 0, 0, 0);

					draw_ptn(app, 275, 85, 113);

					if(app.have_item_list[app.itemIdx] >= 180)
					{
						// option is the attack value and j is the experience needed at
						// custom_add_lv levels above the current one. Both come from the
						// equipped-weapon or held-weapon getters, chosen by the same id split.
						option = get_equ_wep_atk(app, app.have_item_list[app.itemIdx] - 180, 2);

						j = get_equ_wep_next_exp(app, app.have_item_list[app.itemIdx] - 180, app.custom_add_lv);
					}
					else
					{
						option = get_have_wep_atk(app, app.have_item_list[app.itemIdx] , 2);

						j = get_have_wep_next_exp(app, app.have_item_list[app.itemIdx], app.custom_add_lv);
					}
					drawString_sub(app, "+", 130, 72, 8);
					draw_kazu_str_sub(app, option, 1, 160, 72, 0, 8, 10);

					// Parameter 1 holds the level, as custom_end writes it.
					w = get_wep_param(app, i, 1);

					// Levels gained so far are drawn in cyan after the current value.
					if(app.custom_add_lv > 0)
					{
						if(option != 0){
							option = 5;
						}
						__setColor(app, 0x00ffff);
						drawString_sub(app, "+", 173, 72, 8);
						draw_kazu_str_sub(app, app.custom_add_lv, 1, 203, 72, 0, 8, 10);
					}
					__setColor(app, 0xffffff);
					// When the level sum reaches 999, both experience numbers are shown as dashes.
					if( (w + app.custom_add_lv) >= 999 )
					{
						minus_draw_str(app, 163, 108, 3, 0,8,10);


						drawString_sub(app, "/", 173, 108, 8);

						minus_draw_str(app, 203, 108, 3, 0,8,10);
					}
					else
					{
						// Experience shown is base plus gained minus spent. Example: 120 + 50 - 30
						// draws 140, then the amount needed, j, after the slash.
						option = app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp;
						draw_kazu_str_sub(app, option, 1, 163, 108, 0,  8, 10);


						drawString_sub(app, "/", 173, 108, 8);

						draw_kazu_str_sub(app, j, 1, 203, 108, 0, 8, 10);
					}
				

					// Shows the base weapon's slots. The mode here is 1; the transplant screen
					// passes 2.
					wep_option_draw(app, 244, 66, i, 1, 100);

					// While a flick jump is pending, its index sets the current page with no x
					// shift. Otherwise the list start sets it, shifted by menu_pos_add_x. Example:
					// index 14 gives page 2.
					if(app.menu_flick_jump_idx >= 0){
						// Page count is a ceiling division: 13 entries give 3 pages, 12 give 2, 0
						// give 0.
						page_window_draw(app, 480, 150, 28, 36,(app.mnuMax + 6 - 1) / 6, app.menu_flick_jump_idx / 6,0, 960);
					}else{
						page_window_draw(app, 480, 150, 28, 36,(app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6, app.menu_pos_add_x, 960);
					}
					// Material list: six rows per page from menu_idx_start, with menu_csr as the
					// cursor, read from shop_item_list.
					item_list_draw2(app, 77, 180, 400, 104, 403, 107, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 16, 0, 14);

					// Scroll arrows appear only when there is more than one page.
					if(app.mnuMax > 6){
						menu_allow_draw(app,10, 892, 310);
					}
				}
				else
				{

					// The base list pages over have_item_list_max with itemIdxSta and itemIdx, not
					// over mnuMax.
					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app, 480, 150, 28, 36,(app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6,0, 960);
					}else{
						page_window_draw(app, 480, 150, 28, 36,(app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960);
					}
					// The two calls differ only in the argument 15 used for card 2 instead of 14.
					if(app.selGrp == 2)
					{
						item_list_draw2(app, 77, 180, 400, 104, 403, 107, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 15, 0, 14);
					}
					else
					{
						item_list_draw2(app, 77, 180, 400, 104, 403, 107, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
					}
					if(app.have_item_list_max > 6){
						menu_allow_draw(app,10, 892, 310);
					}
				}
				// Any dialog state first dims the whole 960 by 640 screen with half-transparent
				// black.
				if(app.selSys != 0)
				{
					fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

					// States 1 and 2 ask to confirm the fusion. States 3 and up show the
					// completion message, and dismissing state 3 is what makes menu_custom_ret
					// commit the fusion.
					if(app.selSys < 3)
					{
						sel_window_draw(app, 5, 220, menu_sel_str_tbl[35], menu_sel_ans_str_tbl[35], 2, app.selAsk, KEY_DIR_10, 0);

						__setColor(app, 0xff0000);

						drawString_sub(app, "（素材武器は合成してしまうと消えてしまいます。）", 480, 274, 9);
					}
					else
					{
						dialog_style_msg_draw(app, "合成しました。", KEY_DIR_12);
					}
				}
				
			}
			else
			{
				// Card 1 (transplant) path.
				if(app.selEqu == 2)
				{
					wep_name_draw(app, app.have_item_list[app.itemIdx], 398, 19, 0, 0);

					if(app.have_item_list[app.itemIdx] >= 180)
					{
						i = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];

					
					}
					else
					{
						i = (app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8) & 0xff;
					}

					// Mode 2 of wep_option_draw is used on the transplant screens.
					wep_option_draw(app, 244, 66, i, 2, 100);

					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app, 480, 150, 28, 36,(app.mnuMax + 6 - 1) / 6, app.menu_flick_jump_idx / 6,0, 960);
					}else{
						page_window_draw(app, 480, 150, 28, 36,(app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6, app.menu_pos_add_x, 960);
					}
					// Same list as the fusion material list, except for the argument 17.
					item_list_draw2(app, 77, 180, 400, 104, 403, 107, app.shop_item_list, item_nam_tbl, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, 17, 0, 14);

					if(app.mnuMax > 6){
						menu_allow_draw(app,10, 892, 310);
					}
				}
				else
				{
					window_draw(app, 44, 69, 872, 56, 16, 0, 100);
					window_draw(app, 320, 570, 320, 44, 16, 0, 100);

					__setColor(app, 0xffffff);
					draw_ptn(app, 141, 331, 578);
					draw_ptn(app, 142, 461, 572);

					drawString_sub(app, "：ロック", 360, 581, 8);
					drawString_sub(app, "：ロック解除", 502, 581, 8);

					if(app.menu_flick_jump_idx >= 0){
						page_window_draw(app, 480, 150, 28, 36,(app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6,0, 960);
					}else{
						page_window_draw(app, 480, 150, 28, 36,(app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960);
					}
					item_list_draw2(app, 77, 180, 400, 104, 403, 107, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 14, 0, 14);
					if(app.have_item_list_max > 6){
						menu_allow_draw(app,10, 892, 310);
					}
				}

				__setColor(app, 0xffffff);
				if(app.selEqu == 2)
				{
					drawString_sub(app, "素材となる武器を選択してください。", 480, 509, 9);

					// Flags for the filter button: 128, plus 0x4000 and the cycling colour only
					// when selOpt is set and sys_save[31] is nonzero.
					option = 128;
					i = 100;
					__setColor(app, 0x493324);
					if(app.selOpt != 0 && app.sys_save[31] != 0)
					{
						option |= 0x4000;
						i = icade_col_par_get();

						__setColor(app, 0xffff00);
						setHutiColor(app, 0);
						// The highlight flag is dropped while a confirmation or message is open.
						if(app.selSys != 0)
						{
							option &= ~0x4000;
						}
					}

					// Key id 0 is passed while a dialog is open, so the filter button takes no
					// input under the overlay.
					draw_win_cur_area(app, 72, 61, 148, 72,option, 3,i, ((app.selSys != 0)?0:KEY_DIR_6));

					// The two-line label names the current filter.
					if(app.selUse == 0)
					{
						drawString_sub_key(app, "移植可能な", 146, 73,    1, KEY_DIR_6);
						drawString_sub_key(app, "全ての武器", 146, 99,    1, KEY_DIR_6);
					}
					else
					{
						// selUse 0 means no filter. Otherwise the table value selects a name from
						// add_para_name, one-based, except 19, which has its own
						// label.
						if(wep_para_use_tbl[app.selUse - 1] == 19)
						{
							drawString_sub_key(app, "通常攻撃ｶｳﾝﾀｰ", 146, 73,    1, KEY_DIR_6);
						}
						else
						{
							drawString_sub_key(app, this.add_para_name[wep_para_use_tbl[app.selUse - 1] - 1], 146, 73,    1, KEY_DIR_6);
						}
						drawString_sub_key(app, "含む武器", 146, 99,    1, KEY_DIR_6);
					}
				}
				else
				{
					drawString_sub(app, "ベースとなる武器を選択してください。", 480, 509,    1);

					// Same guard and description lookup as on the fusion base list.
					if(app.have_item_list_max > 0)
					{
						__setColor(app, 0xffffff);

						if(app.have_item_list[app.itemIdx] >= 180)
						{
							option = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
						}
						else
						{
							option = (app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] & 0xff) + 100;
						}
						
						for(i = 0; i < 2; i++)
						{
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(option << 1) + i]), 480, 74 + i * 28,    9);
						}
					}
				}
				// Resets the outline colour that may have been set above for the highlighted
				// filter button.
				setHutiColor(app, 0);
				if(app.selSys != 0)
				{
					fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
					// States below 3 and from 6 on ask for confirmation; states 3, 4 and 5 show a
					// message dialog.
					if((app.selSys < 3) || (app.selSys >= 6))
					{
						window_draw(app, 0, 56, 960, 82, 0x100001, 0, 100);
						window_draw(app, 0, 476, 960, 82, 0x100001, 0, 100);

						// i_work starts as the base weapon's table, which wep_option_draw shows at
						// the top. The transplant branch below switches it to the material's
						// table.
						if(app.have_item_list[app.itemIdx] >= 180)
						{
							i_work = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
						
						}
						else
						{
							i_work = (app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8) & 0xff;
						}
						wep_option_draw(app, 159, 65, i_work, 2, 100);

						draw_ptn(app, 510, 252, 434);

						// The list entry 9999 stands for deleting a slot instead of transplanting
						// from a material weapon.
						if(app.shop_item_list[app.menu_csr] == 9999)
						{
							// State 6 lists the slots to pick for deletion. Other confirmation
							// states show a yes/no prompt from row 37.
							if(app.selSys == 6){
								sel_window_draw_sub(app, 5, 220, menu_sel_str_tbl[46], menu_sel_ans_str_tbl[46], null, app.selPos, app.selItm,
									KEY_DIR_10, 0, 1, 0, 0, 0);

							}else{
								sel_window_draw(app, 5, 220, menu_sel_str_tbl[37], menu_sel_ans_str_tbl[37], 2, app.selAsk, KEY_DIR_10, 0);
							}


							__setColor(app, 0xffff00);

							drawString_sub(app, "（効果の削除を行うと、やり直す事はできません。）", 480, 274, 5);

							__setColor(app, 0x493324);

							drawString_sub(app, "今回削除される効果", 480, 447, 1);
						}
						else
						{
							sel_window_draw(app, 5, 220, menu_sel_str_tbl[36], menu_sel_ans_str_tbl[36], 2, app.selAsk, KEY_DIR_10, 0);

							__setColor(app, 0xffff00);

							drawString_sub(app, "（素材武器は移植してしまうと消えてしまいます。）", 480, 274, 5);

							__setColor(app, 0x493324);

							drawString_sub(app, "今回追加される効果", 480, 447, 1);

							if(app.shop_item_list[app.menu_csr] >= 180)
							{
								i_work = app.scr_hensu[1855 + (app.shop_item_list[app.menu_csr] - 180)];
							}
							else
							{
								i_work = (app.scr_hensu[1860 + app.shop_item_list[app.menu_csr]] >> 8) & 0xff;
							}
						}

						// Counts the selected slots (entries of 0 or more); the boxes below use
						// this count.
						j = 0;
						for(i = 0; i < 4; i++)
						{
							if(app.slot_param_lv[i] >= 0)
							{
								j++;
							}
						}
						for(i = 0; i < j; i++)
						{
							// Centres j boxes 166 apart around x 408. One box sits at 408; three
							// sit at 242, 408 and 574.
							w = (408 - (j - 1) * 83) + i * 166;
							h = 485;

							draw_ptn( app, 347, w, h );
							draw_ptn( app, 353, w + 8, h + 30 );

							__setColor(app, 0x28434c);
							// Slot labels are one-based from shop_all_price. Example:
							// shop_all_price 2 labels the first box "スロット3".
							drawString_sub(app, string.Format( "スロット{0}", get_str_large_num(app, app.shop_all_price + i + 1, 1) ), w + 72, h + 6, 1);

							__setColor(app, 0xffffff);

							// For slot n, parameter 10 + n holds the effect type and 2 + n its
							// value. The type indexes para_icon_tbl one-based.
							option = get_wep_param(app, i_work, 10 + app.slot_param_lv[i]);
							draw_ptn_sub(app, this.para_icon_tbl[option - 1], w + 15, h + 33, 70, 70, 0);

							option = get_wep_param(app, i_work, 2 + app.slot_param_lv[i]);
							// The value is drawn with a "%" after it.
							draw_kazu_str_sub(app, option, 1, w + 67, h + 36, 0, 8, 10);

							drawString_sub(app, "%", w + 77, h + 36, 8);
						}
					}
					else
					{
						// Message states: 4 means there is no free slot, 5 means there is nothing
						// to delete, and any other state reports deletion or transplant depending
						// on whether the list entry is 9999.
						string str = String.Empty;

						if(app.selSys == 4)
						{
							str = "空きスロットがありません。";
						}
						else if(app.selSys == 5)
						{
							str = "削除するスロットがありません。";
						}
						else if(app.shop_item_list[app.menu_csr] == 9999)
						{
							str = "削除しました。";
						}
						else
						{
							str = "移植しました。";
						}

						dialog_style_msg_draw(app, str, KEY_DIR_12);
					}
				}
			}
		}
	}

	/// <summary>
	/// Back or close handler. With no dialog open it leaves the menu from the top cards, or steps
	/// selEqu back one level. With a dialog open it closes it, except that state 7 goes back to 6.
	/// Closing state 3 for card 0 commits the fusion through custom_end.
	/// </summary>
	private void menu_custom_ret(GameLib app){

		if(app.selSys == 0)
		{
			// Back from the top cards leaves the workshop. Deeper levels step selEqu back one
			// level and clear selOpt.
			if(app.selEqu == 0)
			{
				// Clears the counters and the draw-cancel flag that menu_stat_init sets to 1,
				// reinitialises the selection control with selMnu, and then closes this menu with
				// kill_menu.
				app.sftKeyChg2 = 0;
				app.genCnt = 0;
				app.show_chr_sel = 0;
				sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.sub_cock_draw_cancel_flg = 0;
				kill_menu();
			}
			else
			{
				if(app.selGrp == 0)
				{
					if(app.selEqu != 0)
					{
						app.selEqu--;
						app.selOpt = 0;
					}
				}
				else
				{
					if(app.selEqu != 0)
					{
						app.selEqu--;
						app.selOpt = 0;
					}
				}
			}
		}
		else
		{
			if(app.selSys == 3)
			{
				// For group 0, fusion results are written only when the completion dialog (selSys
				// 3) is dismissed; the other groups return to the base list.
				if(app.selGrp == 0)
				{
					custom_end(app, 0);
				}
				else
				{
					// Other cards go back to the base list with the cursor option cleared.
					app.selEqu = 1;
					app.selOpt = 0;
				}
			}
			else if(app.selSys == 7){
				// return skips the reset to 0 below, so the slot choice reopens.
				app.selSys = 6;
				return;
			
			}
			// Every other state, including 3 after its handling, closes the dialog.
			app.selSys = 0;
		}

	}

	/// <summary>
	/// Writes workshop results for the weapon at itemIdx. mode 0 applies fusion (level, experience,
	/// slot raises, material removal); any other mode deletes the slot named by slot_param_lv[0] or
	/// transplants the selected slots of the material at menu_csr. Both paths then clamp the
	/// character values and the list cursor.
	/// </summary>
	void custom_end(GameLib app, int mode)
	{
		int i, j, k, w, h, op;
		int ec;
		int sw_wk = 0;
		int st_wk = 0;
		// h is the base weapon's parameter-table index, decoded the same way as in
		// menu_custom_draw. Every set_wep_param call for the base goes to h.
		if((app.have_item_list[app.itemIdx]) >= 180)
		{
			h = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];


		}
		else
		{
			h = (app.scr_hensu[1860 + app.have_item_list[app.itemIdx]] >> 8) & 0xff;
		}

		if(mode == 0)
		{

			// st_wk and sw_wk are read before the item_soubi_sub call with 9999, and only these
			// copies are used to build the argument for the later call.
			if((app.have_item_list[app.itemIdx]) >= 180)
			{

				st_wk = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
				sw_wk = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
				// For ids of 180 and up this call with 9999 runs before any parameter changes. A
				// matching call later in the block passes the packed value back for the character
				// at scr_hensu[430 + show_chr].
				item_soubi_sub(app, 0, 9999, (app.have_item_list[app.itemIdx] - 180), -1, 1, 1);
			}
			

			// At level 999 or more, all experience terms are zeroed, so the stored experience is
			// 0. The draw side shows dashes instead of the experience numbers.
			if((app.custom_base_lv + app.custom_add_lv) >= 999)
			{
				app.custom_base_exp = 0;
				app.custom_add_exp = 0;
				app.custom_sub_exp = 0;
			}
			// Parameter 1 takes the new level and parameter 0 the experience, in the same terms
			// the draw side shows.
			set_wep_param(app, h, 1, (app.custom_base_lv + app.custom_add_lv));
			set_wep_param(app, h, 0, (app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp));

			// Index 1239 keeps the highest weapon level ever reached; the trophy check runs only
			// when it rises.
			if(app.scr_hensu[1239] < (app.custom_base_lv + app.custom_add_lv))
			{
				app.scr_hensu[1239] = (short)(app.custom_base_lv + app.custom_add_lv);
				trophy_data_chk(app, 1239);
			}

			for(i = 0; i < 4; i++)
			{
				// j is slot i's current value and op its effect type, which picks the cap below.
				j = get_wep_param(app, h, 2 + i);

				op = get_wep_param(app, h, 10 + i);
				// The cap is 100, or 25 for slot types 11, 20 and 21.
				ec = 100;
				switch(op)
				{
				case 11:
				case 20:
				case 21:
					ec = 25;
					break;
				}

				// Only slots below their cap are raised, and the raise is cut so the value stops
				// at ec. Example: j 20, raise 10, ec 25 gives k 5, so the slot becomes 25. A slot
				// already at or over ec is left unchanged.
				if(app.slot_param_lv[i] > 0 && j < ec){
					if(j + app.slot_param_lv[i] > ec)
					{
						k = ec - j;
					}
					
					else
					{
						k = app.slot_param_lv[i];
					}
					set_wep_param(app, h, 2 + i, j + k);
				}
			}
			if((app.have_item_list[app.itemIdx]) >= 180)
			{
				// Rebuilds the value passed back to item_soubi_sub: bits 16-23 hold the slot-table
				// entry, bits 0-15 the item entry. Example: sw_wk 5, st_wk 120 gives (5 << 16) |
				// 120 = 327800.
				st_wk = ((sw_wk & 0xff) << 16) | (st_wk  & 0xffff);

				item_soubi_sub(app, 0, st_wk, app.scr_hensu[430 + app.show_chr], -1, 1, 1);
			}

			j = 0;
			st_wk = 0;
			// Ids below 180 are removed one by one. An id of 180 or more is held in st_wk and
			// passed to item_soubi_sub after the loop. The cleanup call with -1 runs once after
			// all removals.
			for(i = 0; i < app.mnuMax; i++)
			{
				// A nonzero shop_buy_num_list entry marks a material chosen for fusion.
				if(app.shop_buy_num_list[i] != 0)
				{

					if(app.shop_item_list[i] < 180)
					{
						del_have_wep_item_list(app, app.shop_item_list[i], 0);
					}
					else
					{
						st_wk = app.shop_item_list[i];
					}

					j++;
				}
			}

			if(st_wk >= 180)
			{
				item_soubi_sub(app, 0, 9999, (st_wk - 180), -1, 0, 2);
			}
			
			// The call with -1 runs once after all removals.
			del_have_wep_item_list(app, -1, 1);

			// Returns to the base list, and the list is rebuilt for the current character.
			app.selEqu = 1;
			app.selOpt = 0;

			wep_list_set(app, app.scr_hensu[430 + app.show_chr]);
		}
		else
		{
			// Deletion path: the list entry 9999 stands for removing the slot at slot_param_lv[0].
			if(app.shop_item_list[app.menu_csr] == 9999)
			{
				if((app.have_item_list[app.itemIdx]) >= 180)
				{

					st_wk = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
					sw_wk = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
					item_soubi_sub(app, 0, 9999, (app.have_item_list[app.itemIdx] - 180), -1, 1, 1);
				}

				// Shifts every slot after slot_param_lv[0] down by one, then clears the last slot.
				// Example: slot_param_lv[0] = 1 moves slots 2 and 3 to 1 and 2 and empties slot 3.
				// At 3 the loop is skipped and i = 3 clears only slot 3.
				for(i = app.slot_param_lv[0]; i < 3; i++)
				{
					j = get_wep_param(app, h, 10 + i + 1);
					set_wep_param(app, h, 10 + i, j);

					j = get_wep_param(app, h, 2 + i + 1);
					set_wep_param(app, h, 2 + i, j);
				}
				set_wep_param(app, h, 10 + i, 0);
				set_wep_param(app, h, 2 + i, 0);

				if((app.have_item_list[app.itemIdx]) >= 180)
				{
					st_wk = ((sw_wk & 0xff) << 16) | (st_wk  & 0xffff);

					item_soubi_sub(app, 0, st_wk, app.scr_hensu[430 + app.show_chr], -1, 1, 1);
				}
				// Runs only after a deletion; the transplant path does not make this call.
				item_chk(app, 345, 0);
			}
			else
			{
				if((app.have_item_list[app.itemIdx]) >= 180)
				{


					st_wk = app.scr_hensu[675 + (app.have_item_list[app.itemIdx] - 180)];
					sw_wk = app.scr_hensu[1855 + (app.have_item_list[app.itemIdx] - 180)];
					item_soubi_sub(app, 0, 9999, (app.have_item_list[app.itemIdx] - 180), -1, 1, 1);
				}

				if((app.shop_item_list[app.menu_csr]) >= 180)
				{
					// w is the material weapon's parameter-table index, read the same way as h.
					w = app.scr_hensu[1855 + (app.shop_item_list[app.menu_csr] - 180)];
				
				}
				else
				{
					w = (app.scr_hensu[1860 + app.shop_item_list[app.menu_csr]] >> 8) & 0xff;
				}

				j = 0;
				// Selected material slots (entries of 0 or more) are packed in order into the base
				// starting at slot shop_all_price, skipping unselected entries. This matches the
				// "スロット" labels drawn from shop_all_price + i + 1.
				for(i = 0; i < 4; i++)
				{
					if(app.slot_param_lv[i] >= 0)
					{
						// Example: shop_all_price 1 with slot_param_lv {0, -1, 2, -1} copies
						// material slot 0 to base slot 1 and material slot 2 to base slot 2.
						op = get_wep_param(app, w, 10 + app.slot_param_lv[i]);
						set_wep_param(app, h, 10 + app.shop_all_price + j, op);

						op = get_wep_param(app, w, 2 + app.slot_param_lv[i]);
						set_wep_param(app, h, 2 + app.shop_all_price + j, op);
						j++;
					}
				}


				if((app.have_item_list[app.itemIdx]) >= 180)
				{
					st_wk = ((sw_wk & 0xff) << 16) | (st_wk  & 0xffff);

					item_soubi_sub(app, 0, st_wk, app.scr_hensu[430 + app.show_chr], -1, 1, 1);
				}

				j = 0;

				if((app.shop_item_list[app.menu_csr]) < 180)
				{
					// A material below 180 is removed directly. One of 180 or more goes through
					// item_soubi_sub, followed by the same cleanup call with -1.
					del_have_wep_item_list(app, app.shop_item_list[app.menu_csr], 0);
				}
				else
				{
					j = app.shop_item_list[app.menu_csr];
				}

				if(j >= 180)
				{
					item_soubi_sub(app, 0, 9999, (j - 180), -1, 0, 2);
				}

				del_have_wep_item_list(app, -1, 1);

				wep_list_set(app, app.scr_hensu[430 + app.show_chr]);
			}
		}

		// From here h is reused as the current character's id, not a weapon table index.
		h = app.scr_hensu[430 + app.show_chr];

		// When chr_para_get index 8 is below index 6, sint_set2 stores index 8 across entries 555
		// + h and 1276 + h.
		if(chr_para_get(app, h, 8) < chr_para_get(app, h, 6))
		{
			sint_set2(app, app.scr_hensu, 555 + h , 1276 + h, chr_para_get(app, h, 8));
		}

		// The value at 571+h is lowered to the sum of the 579, 715 and 891 entries when it exceeds
		// that sum; the sum is stored truncated to short.
		if((app.scr_hensu[579 + h] + app.scr_hensu[715 + h] + app.scr_hensu[891 + h]) < app.scr_hensu[571 + h])
		{
			app.scr_hensu[571 + h] = (short)((app.scr_hensu[579 + h] + app.scr_hensu[715 + h] + app.scr_hensu[891 + h]));
		}

		if(app.have_item_list_max <= 6)
		{
			app.itemIdxSta = 0;
		}
		else
		{
			// Pulls the page start back when the list shrank past it. Example: max 14, start 12
			// keeps start 12. Max 12, start 12 gives 12, equal to max, so start becomes 6 and the
			// cursor steps back.
			if((app.itemIdxSta + 6) > app.have_item_list_max)
			{
				// Rounds the start down to a page boundary, a multiple of 6.
				app.itemIdxSta = (app.have_item_list_max / 6) * 6;
				if(app.itemIdxSta == app.have_item_list_max)
				{
					app.itemIdxSta -= 6;
					
					app.itemIdx--;
				}
			}
		}

		// Keeps itemIdx inside the list. On an empty list it is left as is.
		while(app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
		{
			app.itemIdx--;
		}
	}



	/// <summary>
	/// Prepares and opens the status menu. It selects the first party member, resets the selection
	/// state, seeds genCnt, loads images for that character, and registers menu_stat_ctrl,
	/// menu_stat_draw and menu_stat_ret with add_menu.
	/// </summary>
	private void menu_stat_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;

		app.show_chr = 0;
		// h is the character id of party slot 0. It is used only to load that character's images.
		int h = app.scr_hensu[430 + app.show_chr];
		
		app.selGrp = 0;
		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;

		// genCnt starts as a digit from 0 to 9 derived from the clock second. Example: second 30
		// gives -1, which wraps to 9.
		app.genCnt = (System.DateTime.Now.Second % 10) - 1;
		if(app.genCnt < 0)
		{
			app.genCnt += 10;
		}
		app.genFlg = 0;
		// sel_ctrl_init receives selSys after it was just set to 0.
		sel_ctrl_init(app, 0, app.selSys, 1);
		
		// menu_custom_ret sets this flag back to 0 when it leaves the workshop.
		app.sub_cock_draw_cancel_flg = 1;

		// Images are set and the flick and page touch states reset before the status menu handlers
		// are registered.
		menu_stat_img_set(app, h);
		menu_flick_init(app);
		page_window_touch_init(app);
		add_menu(new Delegate(menu_stat_ctrl), new Delegate(menu_stat_draw), new Delegate(menu_stat_ret));
	}
}
