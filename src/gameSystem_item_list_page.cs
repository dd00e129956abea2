/*
 * Draws one page of a grid menu, such as items, skills, equipment, shop goods or owned and shop
 * weapons, with the layout chosen by draw_type. Each slot takes its entry from list, starting at
 * draw_idx_sta and counting up by slot position. A slot past list_max is drawn as an empty frame.
 * For the other slots, type-specific checks decide the greying (o_col), the focus highlight and
 * zoom, and the icon, name and number layout. While menu_pos_add_x is nonzero, the page and its
 * neighbour are drawn together inside a zoom draw request. Slot touch areas are then skipped so
 * that input cannot land during the slide.
 */
using UnityEngine;
using System;

public partial class gameSystem {
		/// <summary>
		/// Draws one page of slots for the list selected by draw_type. o_col 100 means a normal
		/// slot, and 50 means a greyed one. msk_flg decides whether each slot's touch
		/// area is registered at the end. The clip pushed here is popped before returning.
		/// </summary>
		void item_list_draw2 (GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st)
		{
				// Despite their names, draw_idx and draw_idy hold the pixel position where a slot
				// is drawn. draw_idx2 holds the list index of that slot.
				int i, x, y, draw_idx, draw_idy, draw_idx2, draw_x, draw_y, item_no, item_cnt, tmpId, itemId2;
				// A nonzero value stops the per-slot sys_key_req at the end of the slot loop.
				// Several branches below assign it for each slot, and nothing resets it between
				// slots, so a value set for one slot also applies to the slots after it.
				int msk_flg = 0;
				int soubi_num, have_num;
				int name_col = 100;
				int sel_ofs = -1;
				int sel_chr = -1;
				int Hp = 0;
				// bg is used only as the icon size in the shop branch, where it is set to 70 or
				// 120 for each slot.
				int bg = 60;
				// draw_loop is the number of page segments drawn: 1 normally, and 2 during a
				// horizontal slide so the neighbouring page shows as well. loop_idx gives the
				// direction of that neighbour, +1 or -1.
				int draw_loop = 1;
				int loop_idx = 1;
				int wepId = 0;
				// The clip rectangle starts at sx plus clip_ofs and has size pag_w by pag_h.
				// Equipment lists (type 5) move it 32 pixels to the left and make it larger.
				int clip_ofs = -1;
				int pag_w = 809;
				int pag_h = 364;
				if (draw_type == 0 || draw_type == 9) { //通常アイテム
						// While any of the mnuFlg bits in this mask are set, slot touch areas are
						// not registered.
						if ((app.mnuFlg & 403710080) != 0) msk_flg = 1;//アイテム使用キャンセル
				} else
				if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == 11) { //技使用
						if ((app.mnuFlg & 8320) != 0) msk_flg = 1;//技使用キャンセル
						if (option == 1) {
								// With option 1, the user slot is taken through btl_chr_area, the
								// battle mapping of show_chr. Other option values index scr_hensu
								// by show_chr directly.
								sel_ofs = app.scr_hensu [1211 + app.btl_chr_area [(int)app.show_chr]];//技使用者
						} else {
								sel_ofs = app.scr_hensu [1211 + app.show_chr];//技使用者
						}
						sel_chr = app.show_chr; //使用者
				} else
				if (draw_type == 6) { //ショップ
						if (app.shop_sel_flg != 0) msk_flg = 1;//アイテム選択キャンセル
				} else
				if (draw_type == 16 || draw_type == 17) {
						if (app.selSys != 0) msk_flg = 1;
				} else
				if (draw_type == 5) { //装備
						clip_ofs = -32;
						pag_w = 870;
						pag_h = 435;
				}
				// An open dialog always blocks slot touch areas, whatever the list type.
				if (app.dialogFlg != 0) msk_flg = 1;
				int i_sx = sx;
				int i_sy = sy;
				if (app.menu_pos_add_x != 0) {
						// Pending draw requests are flushed before the zoom request starts, so
						// earlier draws are not caught inside it.
						req_flush (1);
						// The zoom request is 960 pixels wide and as tall as the page rows, with
						// its centre at the middle. For example, draw_dip_max 8, x_line 2 and yht
						// 100 give 4 rows, so the request is 400 pixels high and centred at (480,
						// 200).
						g2d_req_init (layer_zoom [cam_layer], 0, i_sy - screen_ofy, 480 * 2, yht * (draw_dip_max / x_line), 480 * 2 / 2, yht * (draw_dip_max / x_line) / 2);
						// Because i_sy equals sy here, this leaves i_sy at -screen_ofy. Slots are
						// then placed relative to the origin of the zoom request rather than the
						// screen.
						i_sy -= sy + screen_ofy;
						draw_loop = 2;
						msk_flg = 1;
				}
				// The caller's clip is pushed here so that the setClipPop at the end can restore
				// it.
				setClipPush ();
				setClip (i_sx + clip_ofs, i_sy, pag_w, pag_h);
				int r_i_sy = i_sy;
				int draw_idx2_1 = draw_idx_sta;
				// Segment 0 is the current page, shifted by menu_pos_add_x. Segment 1 exists only
				// during a slide and draws the adjacent page one screen width (960) away.
				for (int seg_idx = 0; seg_idx < draw_loop; seg_idx++) {
						int r_sx = i_sx + app.menu_pos_add_x;
						// When the slide offset is positive, the second segment shows the previous
						// page to the left instead of the next page to the right.
						if (seg_idx != 0 && app.menu_pos_add_x > 0) loop_idx = -1;
						// A pending flick jump makes the second segment start at
						// menu_flick_jump_idx instead of the neighbouring page index.
						if (app.menu_flick_jump_idx >= 0 && seg_idx > 0) {
								draw_idx2_1 = app.menu_flick_jump_idx;
						} else {
								// Example: draw_idx_sta 8, draw_dip_max 8 and menu_pos_add_x 100
								// give loop_idx -1. The second segment then starts at index 0 and
								// is drawn at i_sx + 100 - 960.
								draw_idx2_1 += draw_dip_max * seg_idx * loop_idx;
						}
						r_sx += 480 * 2 * (seg_idx * loop_idx);
						draw_idx2 = draw_idx2_1;
						if (draw_type == 11) name_col = 150;
						for (i = 0; i < draw_dip_max; i++, draw_idx2++) {
								// Slots fill row by row. For example, with x_line 2, slot i = 3
								// lands in column 1, row 1, at (xwh, yht).
								x = i % x_line * xwh;
								y = i / x_line * yht;
								// draw_x and draw_y ignore the slide offset and use sx and sy.
								// Only the touch area registered at the end uses them.
								draw_x = sx + x; //通常比較用
								draw_y = sy + y;
								// draw_idx and draw_idy include the slide and the zoom-request
								// offsets. All drawing in this slot uses them.
								draw_idx = r_sx + x;
								draw_idy = r_i_sy + y;
								if (draw_idx2 >= list_max) { //リストの最大数を超えていたら空枠
										window_draw (app, draw_idx, draw_idy, wh, ht, 128, 0, 50);
								} else {
										int o_col = 100;
										item_no = list [draw_idx2];
										// table_idx1 and table_idx2 are the frame options passed
										// to window_draw. Bit 4 of table_idx3 is the zoom flag
										// that the text calls receive.
										int table_idx1 = 128;
										int table_idx2 = 1;
										int table_idx3 = 0;
										__setColor (app, 4797220);
										setShadowColor (app, 0);
										// The focused slot is changed only when stop_sel is 0 or 2
										// and no slide is in progress. stop_sel 0 also sets bit
										// 16384 in the frame options, and stop_sel 2 only zooms.
										if (draw_idx2 == now_sel) { //フォーカス点
												if (stop_sel == 0 || stop_sel == 2) {
														if (app.menu_pos_add_x == 0) {
																if (stop_sel == 0) table_idx1 |= 16384;
																table_idx3 |= 4; //フォーカス時にズームさせる
																__setColor (app, 16776960);
																setHutiColor (app, 0);
														}
												}
										}
										if (draw_type == 0) { //アイテム
												// Outside battle and with selGrp 0, an item whose
												// bit 16 of entry 0 is clear is greyed.
												if ((item_dat_tbl [item_no] [0] & 16) == 0 && app.selGrp == 0 && !app.battle_flg) o_col = 50;
												// In battle, items of kind 39 skip every check below
												// and stay selectable.
												if (app.battle_flg && item_dat_tbl [item_no] [2] != 39) { //戦闘中
														// Kinds 27/28 are greyed when living
														// members plus jyogai_chk already equal btl_ply_max.
														if ((item_dat_tbl [item_no] [2] == 27 || item_dat_tbl [item_no] [2] == 28) &&
																living_chr_get (app, 0) + jyogai_chk (app, 0) == app.btl_ply_max) {
																o_col = 50;
														} else
														if (exp_up_item_use_chk (app, item_no) == 0) {
																o_col = 50;
														} else if ((item_effect_no_tbl [item_no] [2] & 65536) != 0) {
																if (app.scr_hensu [478] == 999 ||
																		app.scr_hensu [478] == 171 ||
																		app.scr_hensu [478] == 169) {
																		o_col = 50;
																}
														}
												}
										} else
										if (draw_type == 2 || draw_type == 1) { //技
												int waza_idx;
												// waza_idx stays 0 outside battle lists, so a skill
												// list with an option other than 1 is never greyed
												// by the cost check.
												waza_idx = 0;
												// Battle list: the cost is checked against the
												// acting character's SP, but skills from 72 up to
												// 120 use BP.
												if (option == 1) {
														int SkillBP;
														// btl_act_que_tbl[0] is the character at the head of
														// the action queue, and its SP is what gets checked.
														SkillBP = app.btl_chr_sp_write [(int)app.btl_act_que_tbl [0]];
														if (item_no >= 72 && item_no < 120) SkillBP = app.btl_chr_bp_write [(int)app.btl_act_que_tbl [0]];
														waza_idx = 1;
														// The slot ends up greyed only when bcombo_ply_flg
														// is false and skill_use_chk returns a nonzero
														// value.
														if (app.bcombo_ply_flg || skill_use_chk (app, sel_ofs, item_no, SkillBP, 1) == 0) waza_idx = 0;
												}
												if (waza_idx != 0) o_col = 50;
												// The same party-count test as for items applies to
												// skills whose entry 9 is 22.
												if (app.battle_flg && skill_data_tbl [item_no] [9] == 22 &&
												    living_chr_get (app, 0) + jyogai_chk (app, 0) == app.btl_ply_max) {
														o_col = 50;
												}
										} else
										if (draw_type == 6) { //ショップ
												// Each mode measures the cost as shop_all_price plus
												// this slot's price. For example, with 300 already
												// chosen and a price of 200, the funds are compared
												// against 500. Mode 0 uses scr_hensu[469], mode 4
												// uses scr_hensu[416] and mode 8 uses kakin_dat_get.
												// Count limits also apply: 99 for non-equipment (bit
												// 1 clear), get_now_wep_have_max for equipment, and
												// kakin_item_para[idx,4] in mode 8.
												if (app.shop_price_list [draw_idx2] < 0 || //入手不可なら選択出来ない
														(app.shop_mode == 0 && (sint_cmp (app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list [draw_idx2]) < 0 || //出金出来ないなら選択不能
														(item_dat_tbl [(int)list [draw_idx2]] [0] & 1) == 0 &&
														get_have_item_num (app, list [draw_idx2], 0) + app.shop_buy_num_list [draw_idx2] >= 99 || //99個以上持ってたら
														(item_dat_tbl [(int)list [draw_idx2]] [0] & 1) != 0 &&
														get_have_wep_num (app) + app.shop_buy_num_list [draw_idx2] >= get_now_wep_have_max (app)) || //装備の持ち数以上持っていたら
														(app.shop_mode == 4 && (sint_get (app, app.scr_hensu, 416) - (app.shop_all_price + app.shop_price_list [draw_idx2]) < 0 || //コインが足りなかったら
														get_have_item_num (app, item_no, 0) + app.shop_buy_num_list [draw_idx2] >= 99) ||
														(app.shop_mode == 8 && (kakin_dat_get (app) - (app.shop_all_price + app.shop_price_list [draw_idx2]) < 0 || //課金アイテム枚数不足なら
														get_have_item_num (app, item_no, 0) + app.shop_buy_num_list [draw_idx2] >= kakin_item_para [draw_idx2, 4]) ||
														app.shop_mode == 8 && app.scr_hensu [371] == 0 && draw_idx2 >= kakin_item_para.GetLength (0))))) {
														// A slot that already has a queued quantity is never
														// greyed, so that quantity can still be lowered.
														if (app.shop_buy_num_list [draw_idx2] == 0) o_col = 50;
												}
												// Sell list with selOdr and sys_save[31]
												// set: the focus glow and zoom are dropped.
												if (app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0 && app.sys_save [31] != 0) {
														table_idx1 &= ~16384; //光を消す
														table_idx3 &= ~4; //フォーカス時にズームさせない
														__setColor (app, 4797220);
												}
												if (app.shop_mode == 1 && app.shop_sell_type == 0) { //売却
														// Example: a save word of 773 gives wepId (773 >> 8)
														// & 255 = 3. The low byte, 5, is used elsewhere as
														// item id 105.
														wepId = (short)((app.scr_hensu [1860 + app.have_item_list [draw_idx2]] >> 8) & 0xFF);
														// A weapon whose parameter 14 is nonzero is greyed
														// in the sell list.
														if (get_wep_param (app, wepId, 14) != 0) o_col = 50; //売却不能
												} else
												if (app.shop_mode == 0 && app.have_item_list [draw_idx2] >= 150 &&
														(app.scr_hensu [4320 + (app.have_item_list [draw_idx2] - 150) / 3] & (1 << ((app.have_item_list [draw_idx2] - 150) % 3))) != 0) o_col = 50; //売り切れ
												// Mode 8 applies the same glow and zoom removal as
												// the sell list above.
												if (app.shop_mode == 8 && app.selOdr != 0 && app.sys_save [31] != 0) {
														table_idx1 &= ~16384; //光を消す
														table_idx3 &= ~4; //フォーカス時にズームさせない
														__setColor (app, 4797220);
												}
										} else
										if (draw_type == 5) { //装備
												// Id 9999 is the entry for removing equipment, so it
												// is never greyed here.
												if (item_no != 9999 &&
														app.selEqu >= 2 &&
														item_dat_tbl [item_no] [2] == 0 && //装備品で
														chr_soubi_chk (app, app.show_chr, item_no) != 0 && //装備出来ない装備品
														app.scr_hensu [soubi_idx_tbl [app.selEqu] + app.scr_hensu [430 + app.show_chr]] != item_no) { //他の箇所に装備済みでないもの
														// The item is greyed when selEqu is 2 or more, the
														// item is of kind 0, chr_soubi_chk returns nonzero,
														// and the item is not already in the character's
														// slot for the current selEqu.
														o_col = 50; //装備不可
												}
										} else
										if (draw_type == 16 || draw_type == 17) {
												if (app.selOpt != 0 && app.sys_save [31] != 0) {
														table_idx1 &= ~16384; //光を消す
														// Options view (selOpt with sys_save[31]): the glow
														// bit is cleared and the second frame option is set
														// to 0.
														table_idx2 = 0;
														__setColor (app, 16777215);
												}
										}
										// The shadow is drawn before the press offset below, so a
										// pressed slot moves over its shadow.
										draw_win_kage (app, draw_idx, draw_idy, wh, ht);
										// A slot is drawn 3 pixels down and to the right while its
										// key is held but was not just triggered this frame. Its
										// key bit is sys_key_st + i.
										if (sys_key_st != 0 && (app.joyTrg & (1L << (sys_key_st + i))) == 0 && (app.joy & (1L << (sys_key_st + i))) != 0) {
												draw_idx += 3;
												draw_idy += 3;
										}
										window_draw (app, draw_idx, draw_idy, wh, ht, table_idx1, table_idx2, o_col);
										// A greyed slot gets the greyed text colour, and its zoom
										// is cancelled even when it has focus.
										if (o_col != 100) {
												__setColor (app, 10000536);
												table_idx3 &= ~4; //フォーカス時にズームさせない
										}
										if (draw_type == 0 || draw_type == 5 || draw_type == 9) { //アイテム
												if (item_no != 9999) {
														// With selEqu 0, list holds weapon slot ids. The low
														// byte of the save word plus 100 gives the item id
														// used for the icon.
														if (draw_type == 5 && app.selEqu == 0) {
																item_no = (short)((app.scr_hensu [1860 + list [draw_idx2]] & 0xFF) + 100);
														}
														tmpId = get_item_icon (item_no);
														if (tmpId >= 0) {
																// Type 9 rows draw the icon 14 pixels lower to make
																// room for the weapon info line.
																if (draw_type == 9) {
																		window_draw (app, draw_idx + 8, draw_idy + 26, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
																		draw_ptn_sub2 (app, tmpId, draw_idx + 9, draw_idy + 28, 70, 70, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																} else {
																		window_draw (app, draw_idx + 8, draw_idy + 12, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
																		draw_ptn_sub2 (app, tmpId, draw_idx + 9, draw_idy + 14, 70, 70, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																}
														}
												}
												if (draw_type == 9) {
														// Here Hp holds the bonus attack from
														// get_have_wep_atk. A positive value widens the ATK
														// box from 82 to 142 pixels so the "+" value fits.
														Hp = get_have_wep_atk (app, (int)app.shop_item_list [draw_idx2], 2);
														if (Hp > 0) {
																window_draw (app, draw_idx + 184, draw_idy + 72, 142, 21, USER_KEY_BUTTON_MAX, 0, 100);
														} else {
																window_draw (app, draw_idx + 184, draw_idy + 72, 82, 21, USER_KEY_BUTTON_MAX, 0, 100);
														}
														window_draw (app, draw_idx + 84, draw_idy + 72, 82, 21, USER_KEY_BUTTON_MAX, 0, o_col);
														// The two lines one pixel apart form a 2-pixel
														// separator under the weapon name.
														drawLinePoly (draw_idx + 66, draw_idy + 32, draw_idx + 66 + 296, draw_idy + 32, 0, 13812368, 0);
														drawLinePoly (draw_idx + 66, draw_idy + 32 + 1, draw_idx + 66 + 296, draw_idy + 32 + 1, 0, 13812368, 0);
														if ((table_idx3 & 4) != 0) {
																wep_name_draw (app, app.shop_item_list [draw_idx2], draw_idx + 74, draw_idy + 10, 1, table_idx3);
														} else {
																wep_name_draw (app, app.shop_item_list [draw_idx2], draw_idx + 74, draw_idy + 10, 0, 0);
														}
														wep_option_draw (app, draw_idx + 62, draw_idy + 38, (short)((app.scr_hensu [1860 + app.shop_item_list [draw_idx2]] >> 8) & 0xFF), 0, 100); //オプション
														// After the name is drawn, the focus colour is reset
														// so that the numbers below use the normal colour.
														if (shared_data.now_col == 16776960) __setColor (app, 4797220);
														drawString_sub (app, "EXP", draw_idx + 84 + 7, draw_idy + 72 + 1, 0);
														drawString_sub (app, "ATK", draw_idx + 184 + 8, draw_idy + 72 + 1, 0);
														draw_kazu_str_sub (app, get_wep_param (app, (short)((app.scr_hensu [1860 + app.shop_item_list [draw_idx2]] >> 8) & 0xFF), 0), 1, draw_idx + 84 + 67, draw_idy + 72 + 1, 0, 0, 10); //EXPとATK
														// wep_str_tbl is indexed from id 100, so item 105
														// reads entry 5.
														draw_kazu_str_sub (app, wep_str_tbl [item_no - 100], 1, draw_idx + 184 + 8 + 60, draw_idy + 72 + 1, 0, 0, 10);
														if (Hp > 0) {
																drawString_sub (app, "+", draw_idx + 184 + 8 + 80, draw_idy + 72 + 1, 0);
																draw_kazu_str_sub (app, Hp, 1, draw_idx + 184 + 8 + 120, draw_idy + 72 + 1, 0, 0, 10);
														}
														// A weapon whose parameter 14 is nonzero shows
														// pattern 141 and turns msk_flg on. Any other weapon
														// shows 195, and also 198 when its price is nonzero,
														// and turns msk_flg off. Because msk_flg carries
														// across slots, this affects the later slots too.
														if (get_wep_param (app, (short)((app.scr_hensu [1860 + app.shop_item_list [draw_idx2]] >> 8) & 0xFF), 14) != 0) {
																msk_flg = 1;
																draw_ptn (app, 141, draw_idx + 364 + 3, draw_idy + 40);
														} else {
																msk_flg = 0;
																draw_ptn (app, 195, draw_idx + 364, draw_idy + 40);
																if (app.shop_price_list [draw_idx2] != 0) draw_ptn (app, 198, draw_idx + 364, draw_idy + 40);
														}
												} else
												if (draw_type == 0 || item_no != 9999) { //アイテム
														// Counts for ids below 305 are read from scr_flg[720
														// + id], and higher ids from scr_flg[600 + (id -
														// 305)]. For example, id 310 reads scr_flg[605].
														if (item_no < 305) item_cnt = app.scr_flg [720 + item_no];
														else item_cnt = app.scr_flg [600 + item_no - 305];
														// Ids 180 to 227 show a DEF box, read from
														// amr_def_tbl at list value minus 180. They also
														// show the count on the top line instead of beside
														// the name.
														if (item_no >= 180 && item_no < 228) {
																window_draw (app, draw_idx + 306, draw_idy + 38, 82, 21, USER_KEY_BUTTON_MAX, 0, 100);
																drawString_sub (app, draw_str_tbl [item_no], draw_idx + 76, draw_idy + 27, table_idx3);
																if (shared_data.now_col == 16776960) __setColor (app, 4797220);
																draw_kazu_str_sub (app, item_cnt, 1, draw_idx + 374, draw_idy + 10, 0, 0, 10);
																draw_kazu_str_sub (app, amr_def_tbl [list [draw_idx2] - 180], 1, draw_idx + 306 + 68, draw_idy + 38 + 1, 0, 0, 10);
																drawString_sub (app, "x", draw_idx + 374 - 23, draw_idy + 10, 0);
																drawString_sub (app, "DEF", draw_idx + 306 + 8, draw_idy + 38 + 1, 0);
														} else
														if (item_no >= 100 && item_no < 180) { //武器・装束
																if ((table_idx3 & 4) != 0) {
																		wep_name_draw (app, list [draw_idx2], draw_idx + 60, draw_idy + 10, 1, table_idx3);
																} else {
																		wep_name_draw (app, list [draw_idx2], draw_idx + 60, draw_idy + 10, 0, 0);
																}
																wep_option_draw (app, draw_idx + 62, draw_idy + 38, (short)((app.scr_hensu [1860 + list [draw_idx2]] >> 8) & 0xFF), 0, 100); //オプション
														} else {
																drawString_sub (app, draw_str_tbl [item_no], draw_idx + 76, draw_idy + 27, table_idx3);
																if (shared_data.now_col == 16776960) __setColor (app, 4797220);
																draw_kazu_str_sub (app, item_cnt, 1, draw_idx + 374, draw_idy + 27, 0, 0, 10);
																drawString_sub (app, "x", draw_idx + 374 - 23, draw_idy + 27, 0);
														}
												} else {
														// Only the 9999 entry reaches this branch, because
														// every other id takes the branch above.
														drawString_sub (app, "装備を外す", draw_idx + 76, draw_idy + 27, table_idx3);
												}
										} else
										if (draw_type == 21) {
												window_draw (app, draw_idx + 13 - 5, draw_idy + 17 - 5, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
												// Ids of 999 and up stand for skill id + 999. For
												// example, 1004 is skill 5, drawn with the locked
												// pattern 422 and a hidden name.
												if (item_no >= 999) { //未習得の技
														draw_ptn_sub2 (app, 422, draw_idx + 73, draw_idy, 100, 100, 0, 50, 100, 0, 0, 0, 0, 0, 0);
														drawString_sub (app, "？？？？？？？？？", draw_idx + 76, draw_idy + 25, table_idx3);
														draw_ptn_sub2 (app, get_skill_icon (app, item_no - 999), draw_idx + 13, draw_idy + 17, 60, 60, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
												} else {
														drawString_sub (app, skill_name_tbl [item_no], draw_idx + 76, draw_idy + 25, table_idx3);
														draw_ptn_sub2 (app, get_skill_icon (app, item_no), draw_idx + 13, draw_idy + 17, 60, 60, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
												}
										} else
										if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == 20) { //技名表示部分
												if (item_no >= 999) { //未習得の技
														draw_ptn_sub2 (app, 422, draw_idx + 73, draw_idy, 100, 100, 0, 50, 100, 0, 0, 0, 0, 0, 0);
														// For hidden skills from 72 up, the unlock text
														// comes from skill_data entry 7, and a value of 125
														// is shown as "???". sel_ofs 3 uses the two-line
														// party-average text.
														if (item_no - 999 >= 72) {
																if (sel_ofs == 3) {
																		drawString_sub (app, "パーティキャラクタ全員の", draw_idx + 76, draw_idy + 25 - 16, table_idx3);
																		if (skill_data_tbl [item_no - 999] [7] == 125) drawString_sub (app, "平均ＬＶ？？？で習得", draw_idx + 76, draw_idy + 25 + 16, table_idx3);
																		else drawString_sub (app, "平均ＬＶ" + get_str_large_num (app, skill_data_tbl [item_no - 999] [7], 1) + "で習得", draw_idx + 76, draw_idy + 25 + 16, table_idx3);
																} else
																if (skill_data_tbl [item_no - 999] [7] == 125) drawString_sub (app, "ＬＶ？？？で習得", draw_idx + 76, draw_idy + 25, table_idx3);
																else drawString_sub (app, "ＬＶ" + get_str_large_num (app, skill_data_tbl [item_no - 999] [7], 1) + "で習得", draw_idx + 76, draw_idy + 25, table_idx3);
														} else
														if (item_no - 999 < 48) {
																if (sel_ofs == 3) {
																		drawString_sub (app, "パーティキャラクタの", draw_idx + 76, draw_idy + 25 - 16, table_idx3);
																		drawString_sub (app, "誰かが習得したら解放", draw_idx + 76, draw_idy + 25 + 16, table_idx3);
																} else
																if (sel_ofs >= 5) drawString_sub (app, app.ply_name_tbl [(int)app.scr_hensu [1211 + btl_tairetu_idx_get (app, sel_ofs) - 3]] + "がＬＶ" + get_str_large_num (app, (item_no - 999 - 1) * 20, 1) + "で解放", draw_idx + 76, draw_idy + 25, table_idx3);
																else drawString_sub (app, zoku_name_tbl [math_log (skill_data_tbl [item_no - 999] [2])] + "ＬＶ" + get_str_large_num (app, skill_data_tbl [item_no - 999] [7], 1) + "で習得", draw_idx + 76, draw_idy + 25, table_idx3);
														}
														window_draw (app, draw_idx + 13 - 5, draw_idy + 17 - 5, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
														// For sel_ofs 5 and above, the icon comes from
														// otomon_para_get on scr_hensu[409 + sel_ofs - 5]
														// with entry 8 + skill.
														if (sel_ofs >= 5) draw_ptn_sub2 (app, get_skill_icon (app, otomon_para_get (app, app.scr_hensu [409 + (sel_ofs - 5)], 8 + item_no - 999, -1)), draw_idx + 13, draw_idy + 17, 60, 60, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
														else draw_ptn_sub2 (app, get_skill_icon (app, item_no - 999), draw_idx + 13, draw_idy + 17, 60, 60, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
												} else {
														// Learned skills are drawn entirely by
														// skill_data_draw, with the greying and zoom flags
														// worked out above.
														skill_data_draw (app, draw_idx, draw_idy, app.show_chr, item_no, o_col, option, table_idx3);
												}
										} else
										if (draw_type == 14 || draw_type == 16 || draw_type == 17 || draw_type == 15) {
												// item_no1 keeps the original list value, because
												// item_no is replaced below by the id used for the
												// icon. Types 14 and 15 read the owned list, and 16
												// and 17 read the shop list.
												int item_no1 = item_no;
												if (draw_type == 14 || draw_type == 15) {
														itemId2 = app.have_item_list [draw_idx2];//所持リスト
												} else {
														itemId2 = app.shop_item_list [draw_idx2];//ショップリスト
												}
												window_draw (app, draw_idx + 8, draw_idy + 26, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
												// 9999 takes the fixed icon of id 345. Ids of 180
												// and up map through scr_hensu[675 + ...] and take
												// wepId from scr_hensu[1855 + ...]. Lower ids split
												// the save word into the item id (low byte + 100)
												// and wepId (high byte).
												if (item_no == 9999) item_no = 345;
												else
												if (item_no >= 180) {
														item_no = app.scr_hensu [675 + (item_no - 180)];
														wepId = app.scr_hensu [1855 + (itemId2 - 180)];
												} else {
														item_no = (short)((app.scr_hensu [1860 + itemId2] & 0xFF) + 100);
														wepId = (short)((app.scr_hensu [1860 + itemId2] >> 8) & 0xFF);
												}
												tmpId = get_item_icon (item_no);//武器・防具・アイテムのアイコン
												if (tmpId >= 0) {
														draw_ptn_sub2 (app, tmpId, draw_idx + 13, draw_idy + 31, 60, 60, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
												}
												if (itemId2 != 9999) {
														Hp = get_have_wep_atk (app, itemId2, 2);
														if (Hp > 0) {
																window_draw (app, draw_idx + 184, draw_idy + 72, 142, 21, USER_KEY_BUTTON_MAX, 0, 100);
														} else {
																window_draw (app, draw_idx + 184, draw_idy + 72, 82, 21, USER_KEY_BUTTON_MAX, 0, 100);
														}
														window_draw (app, draw_idx + 84, draw_idy + 72, 82, 21, USER_KEY_BUTTON_MAX, 0, o_col);
														drawLinePoly (draw_idx + 66, draw_idy + 32, draw_idx + 66 + 296, draw_idy + 32, 0, 13812368, 0);
														drawLinePoly (draw_idx + 66, draw_idy + 32 + 1, draw_idx + 66 + 296, draw_idy + 32 + 1, 0, 13812368, 0);
														if ((table_idx3 & 4) != 0) {
																wep_name_draw (app, itemId2, draw_idx + 74, draw_idy + 10, 1, table_idx3);
														} else {
																wep_name_draw (app, itemId2, draw_idx + 74, draw_idy + 10, 0, 0);
														}
														wep_option_draw (app, draw_idx + 62, draw_idy + 38, wepId, 0, 100); //オプション
														if (shared_data.now_col == 16776960) __setColor (app, 4797220);
														drawString_sub (app, "EXP", draw_idx + 84 + 7, draw_idy + 72 + 1, 0);
														drawString_sub (app, "ATK", draw_idx + 184 + 8, draw_idy + 72 + 1, 0);
														draw_kazu_str_sub (app, wep_str_tbl [item_no - 100], 1, draw_idx + 184 + 8 + 60, draw_idy + 72 + 1, 0, 0, 10);
														draw_kazu_str_sub (app, get_wep_param (app, wepId, 0), 1, draw_idx + 84 + 67, draw_idy + 72 + 1, 0, 0, 10);
														if (Hp > 0) {
																drawString_sub (app, "+", draw_idx + 184 + 8 + 80, draw_idy + 72 + 1, 0);
																draw_kazu_str_sub (app, Hp, 1, draw_idx + 184 + 8 + 120, draw_idy + 72 + 1, 0, 0, 10);
														}
														// A list value of 180 or above marks an equipped
														// item, which gets a "Ｅ" badge on its icon.
														if (item_no1 >= 180) { //装備中
																__setColor (app, 16776960);
																setHutiColor (app, 0);
																drawString_sub (app, "Ｅ", draw_idx + 8 + 28, draw_idy + 26 + 28, 4);
														}
														// The lock pattern is 141 whenever weapon parameter
														// 14 is nonzero. Type 16 otherwise draws the 195
														// pattern, plus 198 when a quantity is queued. Types
														// 14 and 17 otherwise draw 142.
														if (draw_type == 16) {
																if (get_wep_param (app, wepId, 14) != 0) {
																		draw_ptn (app, 141, draw_idx + 364 - 1, draw_idy + 40);
																} else {
																		draw_ptn (app, 195, draw_idx + 364, draw_idy + 40);
																		if (app.shop_buy_num_list [draw_idx2] != 0) draw_ptn (app, 198, draw_idx + 364, draw_idy + 40);
																}
														} else
														if (draw_type == 17 || draw_type == 142 || draw_type == 14) {
																if (get_wep_param (app, wepId, 14) != 0) {
																		draw_ptn (app, 141, draw_idx + 364 - 1, draw_idy + 40);
																} else {
																		draw_ptn (app, 142, draw_idx + 364 - 6, draw_idy + 40 - 2);
																}
														} else
														if (draw_type == 15) {
																if (get_wep_param (app, wepId, 14) == 0) draw_ptn (app, 142, draw_idx + 364 - 6, draw_idy + 40 - 2);
																else {
																		// Only the weapon named by lock_ani_wep_idx shakes.
																		// Each time it is drawn, lock_ani_time drops by one
																		// and picks the next ±1 pixel offset, until it
																		// reaches 0.
																		if (app.lock_ani_time != 0 && app.lock_ani_wep_idx == wepId) { //ロック中の揺れ演出
																				int [] lock_ani_tbl = new int [] {-1, 1, -1, 1};
																				draw_ptn (app, 141, draw_idx + 364 - 6 + lock_ani_tbl [app.lock_ani_time - 1], draw_idy + 40 + 2);
																				app.lock_ani_time--;
																		} else {
																				draw_ptn (app, 141, draw_idx + 364 - 6, draw_idy + 40 + 2);
																		}
																}
														}
												} else {
														// With no weapon entry, the row falls back to a
														// plain item line whose count is read from
														// scr_flg[600 + item_no - 305].
														drawString_sub (app, draw_str_tbl [item_no], draw_idx + 76, draw_idy + 27, table_idx3);
														if (shared_data.now_col == 16776960) __setColor (app, 4797220);
														draw_kazu_str_sub (app, app.scr_flg [600 + item_no - 305], 1, draw_idx + 374, draw_idy + 27, 0, 0, 10);
														drawString_sub (app, "x", draw_idx + 374 - 23, draw_idy + 27, 0);
												}
										} else
										if (draw_type == 6) { //ショップの商品表示
												int item_no2 = Math.Abs (item_no);
												int buy_ng;
												int pay_chk = 0;
												// Ids 226 and 227 use fixed patterns 320 and 319
												// instead of get_item_icon.
												if (item_no2 == 227) {
														tmpId = 319;
												} else
												if (item_no2 == 226) {
														tmpId = 320;
												} else {
														tmpId = get_item_icon (item_no2);//武器・防具・アイテムのアイコン
												}
												// Ids 226 and 227 use fixed icons drawn at size
												// 120 instead of 70.
												if (item_no2 == 227 || item_no2 == 226) {
														bg = 120;
												} else {
														bg = 70;
												}
												// The sell list with sell type 0, and mode 0 with
												// scr_hensu[464] equal to 1, use the weapon-style
												// row. That row has its icon 14 pixels lower and its
												// count and price on the line below.
												if ((app.shop_mode == 1 && app.shop_sell_type == 0) || (app.shop_mode == 0 && app.scr_hensu [464] == 1)) {
														if (tmpId >= 0) {//アイコン
																window_draw (app, draw_idx + 8, draw_idy + 26, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
																draw_ptn_sub2 (app, tmpId, draw_idx + 12, draw_idy + 30, bg, bg, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
														}
														Hp = 0;
														// Here Hp is only a greyed flag, 1 when o_col is not
														// 100, passed to wep_name_draw.
														if (o_col != 100) Hp = 1;
														if (app.shop_mode == 0 && app.have_item_list [draw_idx2] < 150) {
																// In mode 0, ids below 150 take their name from
																// draw_str_tbl by list index, not by item id.
																drawString_sub (app, draw_str_tbl [draw_idx2], draw_idx + 74, draw_idy + 10, table_idx3);//アイテム名
														} else {
																wep_name_draw (app, app.have_item_list [draw_idx2], draw_idx + 74, draw_idy + 10, Hp, 8); //武器・防具名
														}
												} else {
														string name_add = string.Empty;
														if (tmpId >= 0) {//アイコン
																window_draw (app, draw_idx + 8, draw_idy + 12, 50, 50, USER_KEY_BUTTON_MAX, 0, o_col);
																draw_ptn_sub2 (app, tmpId, draw_idx + 12, draw_idy + 15, bg, bg, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
														}
														// In mode 8, a pack size above 1 adds a count suffix
														// to the name; a size of 3 shows "ｘ" followed by 3.
														if (app.shop_mode == 8 && kakin_item_para [draw_idx2, 3] > 1) {
																name_add = "ｘ" + get_str_large_num (app, kakin_item_para [draw_idx2, 3], 1);
														}
														drawString_sub (app, draw_str_tbl [draw_idx2] + name_add, draw_idx + 74, draw_idy + 10, table_idx3);
												}
												if (shared_data.now_col == 16776960) __setColor (app, 4797220);
												// Bits 1 and 2 of entry 0 select weapon, garment and
												// armour goods, which use the count-and-arrow
												// layouts below.
												if ((item_dat_tbl [item_no] [0] & 3) != 0) { //武器・装束・防具のみ
														if ((app.shop_mode == 1 && app.shop_sell_type == 0) || (app.shop_mode == 0 && app.scr_hensu [464] == 1)) {
																// buy_ng starts at 1 and becomes 0 only when the
																// quantity checks pass. msk_flg is reset so that
																// other rows register touch areas again.
																buy_ng = 1;
																msk_flg = 0;
																if (app.shop_mode != 0 || app.have_item_list [draw_idx2] >= 150) {
																		// The option row is drawn at 50 instead of 100 when
																		// the current colour is the greyed one.
																		wep_option_draw (app, draw_idx + 62, draw_idy + 38, (short)((app.scr_hensu [1860 + app.have_item_list [draw_idx2]] >> 8) & 0xFF), 0, (shared_data.now_col != 10000536 ? 100 : 50)); //オプション
																}
																window_draw (app, draw_idx + 156, draw_idy + 39 + 31, 90, 21, USER_KEY_BUTTON_MAX, 0, o_col);
																// The separator uses a darker colour when the slot
																// is greyed.
																if (shared_data.now_col == 10000536) {
																		drawLinePoly (draw_idx + 66, draw_idy + 32, draw_idx + 66 + 296, draw_idy + 32, 0, 6906184, 0);
																		drawLinePoly (draw_idx + 66, draw_idy + 32 + 1, draw_idx + 66 + 296, draw_idy + 32 + 1, 0, 6906184, 0);
																} else {
																		drawLinePoly (draw_idx + 66, draw_idy + 32, draw_idx + 66 + 296, draw_idy + 32, 0, 13812368, 0);
																		drawLinePoly (draw_idx + 66, draw_idy + 32 + 1, draw_idx + 66 + 296, draw_idy + 32 + 1, 0, 13812368, 0);
																}
																if (app.shop_mode == 0) { //所持数表示
																		window_draw (app, draw_idx + USER_KEY_BUTTON_MAX, draw_idy + 39 + 31, 82, 21, USER_KEY_BUTTON_MAX, 0, o_col);
																		if ((item_dat_tbl [item_no] [0] & 1) != 0) {
																				have_num = get_have_wep_num (app, item_no, 0);
																				soubi_num = get_have_wep_num (app, item_no, 1);
																				// have_num is lowered by one when the item equals
																				// entry 2 of its kind's soubi_wep_chk_tbl row and
																				// scr_hensu at that row's entry 0 is below entry 1.
																				if (soubi_wep_chk_tbl [item_dat_tbl [item_no] [1]] [2] == item_no &&
																						app.scr_hensu [soubi_wep_chk_tbl [item_dat_tbl [item_no] [1]] [0]] < soubi_wep_chk_tbl [item_dat_tbl [item_no] [1]] [1]) {
																						have_num--;
																				}
																		} else {
																				have_num = get_have_item_num (app, item_no, 0);
																				soubi_num = get_have_item_num (app, item_no, 1);
																		}
																		if (shared_data.now_col == 4797220) {
																				__setColor (app, 16777215);
																		}
																		// The small icon is scaled to 56 percent of bg, so
																		// it is 39 pixels for a normal icon (70) and 67 for
																		// the fixed ones (120).
																		draw_ptn_sub2 (app, tmpId, draw_idx + USER_KEY_BUTTON_MAX + 6, draw_idy + 39 + 31 - 4, bg * 56 / 100, bg * 56 / 100, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																		drawString_sub (app, "x", draw_idx + USER_KEY_BUTTON_MAX + 68 - 30, draw_idy + 39 + 31, 8);
																		draw_kazu_str_sub (app, have_num, 1, draw_idx + USER_KEY_BUTTON_MAX + 68, draw_idy + 39 + 31, 0, 8, 10);
																}
																if (app.shop_mode == 0 && app.have_item_list [draw_idx2] >= 150 &&
																		(app.scr_hensu [4320 + (app.have_item_list [draw_idx2] - 150) / 3] & (1 << ((app.have_item_list [draw_idx2] - 150) % 3))) != 0) {
																		// A sold-out row shows the sold-out text instead of
																		// the price and sets buy_ng to 2. The later check
																		// only clears a buy_ng of 1, so the arrows stay
																		// hidden.
																		__setColor (app, 16711680);
																		drawString_sub (app, "売り切れ", draw_idx + 160, draw_idy + 39 + 31, 8);
																		buy_ng = 2;
																} else {
																		if (shared_data.now_col == 4797220) {
																				__setColor (app, 16777215);
																		}
																		if (app.shop_price_list [draw_idx2] >= 0) {
																				draw_kazu_str_sub (app, app.shop_price_list [draw_idx2], 1, draw_idx + 234, draw_idy + 39 + 31, 0, 8, 10); //売価
																		} else {
																				// A negative price is drawn through minus_draw_str
																				// instead of as a number.
																				minus_draw_str (app, draw_idx + 234, draw_idy + 39 + 31, 5, 0, 8, 10);
																		}
																		draw_ptn_sub2 (app, 292, draw_idx + 158, draw_idy + 36 + 31, 78, 78, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																}
																if (app.shop_mode == 1) { //売却のみ
																		wepId = (short)((app.scr_hensu [1860 + app.have_item_list [draw_idx2]] >> 8) & 0xFF);
																		if (get_wep_param (app, wepId, 14) != 0) {
																				draw_ptn (app, 141, draw_idx + 364 + 3, draw_idy + 40);
																		} else {
																				draw_ptn (app, 195, draw_idx + 364, draw_idy + 40);
																				if (app.shop_buy_num_list [draw_idx2] != 0) draw_ptn (app, 198, draw_idx + 364, draw_idy + 40);
																		}
																}
																// The quantity box and arrows are drawn only when
																// tap_key_select is false.
																if (!app.tap_key_select && app.shop_mode == 0 && app.scr_hensu [464] == 1) {
																		window_draw (app, draw_idx + 290, draw_idy + 36 + 31, 54, 27, SYS_KEY_BUTTON_OFF, 0, o_col);
																		pay_chk = sint_cmp (app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list [draw_idx2]);
																		if (buy_ng == 1) {
																				// The arrows are enabled when the funds cover the
																				// total and the count limit is not yet reached. They
																				// are also enabled when some quantity is already
																				// queued, so it can still be lowered.
																				if ((pay_chk >= 0 &&
																						((item_dat_tbl [item_no] [0] & 1) == 0 && get_have_item_num (app, item_no, 0) + app.shop_buy_num_list [draw_idx2] < 99 || //99個以下で
																						(item_dat_tbl [item_no] [0] & 1) != 0 && get_have_wep_num (app) + app.shop_buy_num_list [draw_idx2] < get_now_wep_have_max (app))) || //装備の持ち数以下で
																						app.shop_buy_num_list [draw_idx2] > 0) {
																						buy_ng = 0;
																				}
																		}
																		if (shared_data.now_col == 4797220) {
																				__setColor (app, 16777215);
																		}
																		// The quantity is moved 5 pixels right for each
																		// count kazu_keta_get returns above 1. For example,
																		// 12 gives 1 extra, so it moves 5 pixels.
																		draw_kazu_str_sub (app, app.shop_buy_num_list [draw_idx2], 1, draw_idx + 316 - 5 + (kazu_keta_get (app, app.shop_buy_num_list [draw_idx2]) - 1) * 5, draw_idy + 39 + 31, 0, 8, 10);
																		if (draw_idx2 == now_sel) {
																				// On the focused row the whole-slot touch area is
																				// dropped. The left and right arrows animate with
																				// curTim2 and register their own KEY_DIR_8 and
																				// KEY_DIR_9 touch areas instead.
																				msk_flg = 1;
																				if (app.shop_sel_flg == 0 && buy_ng == 0) {
																						draw_ptn_sub (app, 143, draw_idx + 252 + app.curTim2 * 2, draw_idy + 33 + 31, 100, 80, 0);
																						draw_ptn_sub (app, 144, draw_idx + 290 + 58 - app.curTim2 * 2, draw_idy + 33 + 31, 100, 80, 0);
																						sys_key_req (KEY_DIR_8, draw_idx + 329 - USER_KEY_BUTTON_MAX - 14, draw_idy + 33 - 5 + 31, USER_KEY_BUTTON_MAX, 36, 1, 2);
																						sys_key_req (KEY_DIR_9, draw_idx + 329 - 14, draw_idy + 33 - 5 + 31, USER_KEY_BUTTON_MAX, 36, 1, 2);
																				}
																		}
																}
														} else {
																// The default limit is 99. Mode 8 replaces it with
																// the per-item limit from kakin_item_para[idx,4].
																int maxNum = 99;
																if ((item_dat_tbl [item_no] [0] & 1) != 0) { //武器・防具のみ : 個数表示
																		have_num = get_have_wep_num (app, item_no, 0);
																		soubi_num = get_have_wep_num (app, item_no, 1);
																		if (soubi_wep_chk_tbl [item_dat_tbl [item_no] [1]] [2] == item_no &&
																				app.scr_hensu [soubi_wep_chk_tbl [item_dat_tbl [item_no] [1]] [0]] < soubi_wep_chk_tbl [item_dat_tbl [item_no] [1]] [1]) {
																				have_num--;
																		}
																} else {
																		have_num = get_have_item_num (app, item_no, 0);
																		soubi_num = get_have_item_num (app, item_no, 1);
																}
																window_draw (app, draw_idx + USER_KEY_BUTTON_MAX, draw_idy + 39, 82, 21, USER_KEY_BUTTON_MAX, 0, o_col);
																window_draw (app, draw_idx + 156, draw_idy + 39, 90, 21, USER_KEY_BUTTON_MAX, 0, o_col);
																if (shared_data.now_col == 4797220) {
																		__setColor (app, 16777215);
																}
																draw_ptn_sub2 (app, tmpId, draw_idx + USER_KEY_BUTTON_MAX + 10, draw_idy + 39 - 4, bg * 56 / 100, bg * 56 / 100, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																drawString_sub (app, "x", draw_idx + USER_KEY_BUTTON_MAX + 62 - 20, draw_idy + 39, 8);
																draw_kazu_str_sub (app, have_num, 1, draw_idx + USER_KEY_BUTTON_MAX + 62, draw_idy + 39, 0, 8, 10);
																buy_ng = 1;
																msk_flg = 0;
																if (!app.tap_key_select) {
																		window_draw (app, draw_idx + 290, draw_idy + 36, 54, 27, SYS_KEY_BUTTON_OFF, 0, o_col);
																		if (app.shop_mode != 1) { //売却以外
																				if (app.shop_mode == 4) { //コイン
																						// The funds checked depend on the mode:
																						// scr_hensu[416] for mode 4, kakin_dat_cmp for mode
																						// 8, and scr_hensu[469] for the rest.
																						pay_chk = sint_cmp (app, app.scr_hensu, 416, app.shop_all_price + app.shop_price_list [draw_idx2]);
																				} else if (app.shop_mode == 8) {
																						maxNum = kakin_item_para [draw_idx2, 4];
																						pay_chk = kakin_dat_cmp (app, app.shop_all_price + app.shop_price_list [draw_idx2]);
																				} else {
																						pay_chk = sint_cmp (app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list [draw_idx2]);
																				}
																				if ((pay_chk >= 0 &&
																						((item_dat_tbl [item_no] [0] & 1) == 0 && get_have_item_num (app, item_no, 0) + app.shop_buy_num_list [draw_idx2] < maxNum || //上限未満で
																						(item_dat_tbl [item_no] [0] & 1) != 0 && get_have_wep_num (app) + app.shop_buy_num_list [draw_idx2] < get_now_wep_have_max (app))) || //装備の持ち数以下で
																						app.shop_buy_num_list [draw_idx2] > 0) {
																						buy_ng = 0;
																				}
																		} else {
																				// When selling, the arrows are enabled only when the
																				// sell price is above 0.
																				if (app.shop_price_list [draw_idx2] > 0) buy_ng = 0;
																		}
																		draw_kazu_str_sub (app, app.shop_buy_num_list [draw_idx2], 1, draw_idx + 316 - 5 + (kazu_keta_get (app, app.shop_buy_num_list [draw_idx2]) - 1) * 5, draw_idy + 39, 0, 8, 10);
																		if (draw_idx2 == now_sel) {
																				msk_flg = 1;
																				if (app.shop_sel_flg == 0 && buy_ng == 0) {
																						draw_ptn_sub (app, 143, draw_idx + 252 + app.curTim2 * 2, draw_idy + 33, 100, 80, 0);
																						draw_ptn_sub (app, 144, draw_idx + 290 + 58 - app.curTim2 * 2, draw_idy + 33, 100, 80, 0);
																						sys_key_req (KEY_DIR_8, draw_idx + 329 - USER_KEY_BUTTON_MAX - 14, draw_idy + 33 - 5, USER_KEY_BUTTON_MAX, 36, 1, 2);
																						sys_key_req (KEY_DIR_9, draw_idx + 329 - 14, draw_idy + 33 - 5, USER_KEY_BUTTON_MAX, 36, 1, 2);
																				}
																		}
																}
														}
												} else {
														// Non-equipment goods use the same layout, but
														// without the equipped-count adjustment, reading
														// their count directly from get_have_item_num.
														int maxNum = 99;
														window_draw (app, draw_idx + USER_KEY_BUTTON_MAX, draw_idy + 39, 82, 21, USER_KEY_BUTTON_MAX, 0, o_col);
														window_draw (app, draw_idx + 156, draw_idy + 39, 90, 21, USER_KEY_BUTTON_MAX, 0, o_col);
														if (shared_data.now_col == 4797220) {
																__setColor (app, 16777215);
														}
														draw_ptn_sub2 (app, tmpId, draw_idx + USER_KEY_BUTTON_MAX + 10, draw_idy + 39 - 4, bg * 56 / 100, bg * 56 / 100, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
														drawString_sub (app, "x", draw_idx + USER_KEY_BUTTON_MAX + 62 - 20, draw_idy + 39, 8);
														draw_kazu_str_sub (app, get_have_item_num (app, item_no, 0), 1, draw_idx + USER_KEY_BUTTON_MAX + 62, draw_idy + 39, 0, 8, 10);
														buy_ng = 1;
														msk_flg = 0;
														if (!app.tap_key_select) {
																window_draw (app, draw_idx + 290, draw_idy + 36, 54, 27, SYS_KEY_BUTTON_OFF, 0, o_col);
																if (app.shop_mode != 1) { //売却以外
																		if (app.shop_mode == 4) { //コイン
																				pay_chk = sint_cmp (app, app.scr_hensu, 416, app.shop_all_price + app.shop_price_list [draw_idx2]);
																		} else if (app.shop_mode == 8) {
																				maxNum = kakin_item_para [draw_idx2, 4];
																				pay_chk = kakin_dat_cmp (app, app.shop_all_price + app.shop_price_list [draw_idx2]);
																		} else {
																				pay_chk = sint_cmp (app, app.scr_hensu, 469, app.shop_all_price + app.shop_price_list [draw_idx2]);
																		}
																		if ((pay_chk >= 0 &&
																				((item_dat_tbl [item_no] [0] & 1) == 0 && get_have_item_num (app, item_no, 0) + app.shop_buy_num_list [draw_idx2] < maxNum || //上限未満で
																				(item_dat_tbl [item_no] [0] & 1) != 0 && get_have_wep_num (app) + app.shop_buy_num_list [draw_idx2] < get_now_wep_have_max (app))) || //装備の持ち数以下で
																				app.shop_buy_num_list [draw_idx2] > 0) {
																				buy_ng = 0;
																		}
																} else {
																		if (app.shop_price_list [draw_idx2] > 0) buy_ng = 0;
																}
																draw_kazu_str_sub (app, app.shop_buy_num_list [draw_idx2], 1, draw_idx + 316 - 5 + (kazu_keta_get (app, app.shop_buy_num_list [draw_idx2]) - 1) * 5, draw_idy + 39, 0, 8, 10);
																if (draw_idx2 == now_sel) {
																		msk_flg = 1;
																		if (app.shop_sel_flg == 0 && buy_ng == 0) {
																				draw_ptn_sub (app, 143, draw_idx + 252 + app.curTim2 * 2, draw_idy + 33, 100, 80, 0);
																				draw_ptn_sub (app, 144, draw_idx + 290 + 58 - app.curTim2 * 2, draw_idy + 33, 100, 80, 0);
																				sys_key_req (KEY_DIR_8, draw_idx + 329 - USER_KEY_BUTTON_MAX - 14, draw_idy + 33 - 5, USER_KEY_BUTTON_MAX, 36, 1, 2);
																				sys_key_req (KEY_DIR_9, draw_idx + 329 - 14, draw_idy + 33 - 5, USER_KEY_BUTTON_MAX, 36, 1, 2);
																		}
																}
														}
												}
												// Rows that were not drawn in the weapon-style
												// layout show their price here. The currency pattern
												// is 293 in mode 8, 332 in mode 4 and 292 otherwise.
												if (app.shop_mode != 1 || app.shop_sell_type != 0) {
														if (app.shop_mode != 0 || app.scr_hensu [464] != 1) {
																if (app.shop_price_list [draw_idx2] >= 0) {
																		draw_kazu_str_sub (app, app.shop_price_list [draw_idx2], 1, draw_idx + 234, draw_idy + 39, 0, 8, 10); //売価
																} else {
																		minus_draw_str (app, draw_idx + 234, draw_idy + 39, 5, 0, 8, 10);
																}
																if (app.shop_mode == 8) {
																		draw_ptn_sub2 (app, 293, draw_idx + 158, draw_idy + 36, 78, 78, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																} else if (app.shop_mode == 4) {
																		draw_ptn_sub2 (app, 332, draw_idx + 158, draw_idy + 36, 78, 78, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																} else {
																		draw_ptn_sub2 (app, 292, draw_idx + 158, draw_idy + 36, 78, 78, 0, 100, o_col, 0, 0, 0, 0, 0, 0);
																}
														}
												}
										}
										// The touch id is sys_key_st + i, so ids run in order
										// across the page and the same id is reused on every page.
										// A negative sys_key_st registers no touch areas.
										if (sys_key_st >= 0 && msk_flg == 0) {
												sys_key_req (sys_key_st + i, draw_x, draw_y, wh, ht, 1, 2);
										}
								}
						}
				}
				if (app.menu_pos_add_x != 0) {
						// The slid segments are flushed into the zoom request, and the request is
						// then reset with only the layer, which ends the zoomed drawing.
						req_flush (1);
						g2d_req_init (layer_zoom [cam_layer]);
				}
				// Restores the clip pushed before the loop. Each path out of the loops reaches
				// this line.
				setClipPop ();
		}
}
