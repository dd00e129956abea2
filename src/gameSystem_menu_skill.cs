/*
 * Runs the skill menu for one frame: menu_skill_ctrl reads touch and key input, switches between
 * the category tabs, the skill list and the party member selector, and either opens the use flow
 * or commits a battle action. The three stages are tracked in app.selSys (0 tabs, 1 list, 2 member
 * selector), and list contents come from use_skill_list_set or are built here into
 * app.have_item_list. menu_skill_draw renders the menu, menu_skill_ret restores the parent menu's
 * selector before kill_menu, and menu_narabi_init resets state for the formation screen.
 */
using UnityEngine;
using System;   // Math関数利用のため

public partial class gameSystem {
	/// <summary>
	/// Per-frame input handler. Touch input is checked first and may set touch_flg or
	/// goRetZokuMenu. These flags then steer the key-driven stage logic further down, so the touch
	/// handling must run before it.
	/// </summary>
	private void  menu_skill_ctrl(gameSystem.GameLib app)
	{
		int type_cnt;
		int scr_para;
		int pos;
		int idx;
		// Set when a category tab is touched this frame, so that sel_ctrl is not run over the
		// freshly chosen group.
		int touch_flg = 0;
		// 1 means the already highlighted list entry was tapped again, which the confirm check
		// treats like a select key press. 2 means a party tab switched the shown character, which
		// forces entry into the member-selector branch.
		int goRetZokuMenu = 0;
		
		// The character id comes from scr_hensu at 1211 plus a slot. Outside battle the slot is
		// show_chr itself; in battle it is first mapped through btl_chr_area.
		if ( !app.battle_flg ) {
			scr_para = app.scr_hensu[1211+app.show_chr];
		}
		else {
			scr_para = app.scr_hensu[1211 + app.btl_chr_area[app.show_chr]];
		}
		int work;
		// Snapshot compared after the member selector runs; any difference triggers a full reload
		// for the new character.
		int saveShow_chr = app.show_chr;
		if ( app.dialogFlg == 0 ) {
			// Touch is ignored while any of these held bits is set or while the menu is sliding
			// (menu_pos_add_x nonzero).
			if ( ( app.joyCnt & ( 1024 | 128 | 64 | 8 | 1 ) ) == 0 && app.menu_pos_add_x == 0 ) {
				if ( ( app.joyTrg & ( 16384 | 32768 | 65536 | 131072 | 262144 | 524288 | 1048576 ) ) != 0 ) {    // タグ部分タッチ？
					// The seven tab bits give group indices that are compared directly with
					// selGrp.
					idx = get_sc_key_idx( app.joyTrg & ( 16384 | 32768 | 65536 | 131072 | 262144 | 524288 | 1048576 ) );    // どこのキーが押されたかをindexで返す
					if ( app.selGrp != idx ) {
						snd_req_sub( app , 23 , 1 );
						app.selGrp = idx;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						if ( ! app.battle_flg ) {							
							// Group indices below use_zoku_max are attribute tabs; the mask passed
							// is one bit per attribute from use_zoku_tbl. The group right after
							// them lists with mode 14 and mask 0.
							if ( app.selGrp < app.use_zoku_max ) {
								use_skill_list_set(app , 1<<app.use_zoku_tbl[app.selGrp] , scr_para , 0 );
							}
							else if ( app.selGrp < app.use_zoku_max+1 ) {
								use_skill_list_set(app , 0 , scr_para , 14 );
							}
							// With selMnu 99 an extra group is appended when scr_hensu[1] is at
							// least 145, so sel_ctrl_init gets use_zoku_max plus that count.
							if ( app.selMnu == 99 ) {
								type_cnt = 0;
								if ( app.scr_hensu[1] >= 145 ) {
									app.use_skl_type_tbl[type_cnt] = 1;   // アイテム
									type_cnt ++;
								}
								sel_ctrl_init( app , 1 , app.selGrp , ( app.use_zoku_max + type_cnt ) );
							}
							else {
								sel_ctrl_init( app , 1 , app.selGrp , app.use_zoku_max );
								
							}
							app.selSys = 0;
							// The cursor moves into the list only when the list is not empty.
							if ( app.have_item_list_max > 0 )  app.selSys = 1;
						}
						else {
							
							if ( app.selGrp < app.use_zoku_max ) {
								use_skill_list_set(app , 1<<app.use_zoku_tbl[app.selGrp] , scr_para , 1 );
								app.item_show_mode = 2;
							}
							else if ( app.selGrp < app.use_zoku_max+1 ) {
								use_skill_list_set(app , 0 , scr_para , 5 );
								app.item_show_mode = 3;
							}
							else if ( app.selGrp >= app.use_zoku_max+1 ) {
								// Builds a one-entry list at 120 plus a value. For scr_para below
								// 5 the value is scr_para itself (scr_para 2 gives 122); otherwise
								// it is read from scr_hensu at 409 + scr_para - 5.
								if ( app.use_skl_type_tbl[app.selGrp-(app.use_zoku_max+1)] == 0  ) {   // 防御系 
									app.have_item_list_max = 0;
									if ( scr_para < 5 ){
										app.have_item_list[ app.have_item_list_max++ ] = ( short )(120 + scr_para );
									}
									else {
										app.have_item_list[ app.have_item_list_max++ ] = (short)( 120 + app.scr_hensu[409 + (scr_para - 5)] );
									}
									app.item_show_mode = 6;
								}
								else if ( app.use_skl_type_tbl[app.selGrp-(app.use_zoku_max+1)] == 1 ) {   // アイテムのみ
									app.have_item_list_max = 0;
									// Lists entries 104 up to 120-1 whose bit idx+1
									// is set in the bit array at 763.
									for ( idx = 104; idx < 120; idx ++ ) {
										if ( sint_bit_get( app , app.scr_hensu , 763 , 15 , (idx+1) ) != 0 ) {
											app.have_item_list[app.have_item_list_max++] = (short)idx;
										}
									}
									app.item_show_mode = 2;
								}
								else if ( app.use_skl_type_tbl[app.selGrp-(app.use_zoku_max+1)] == 2 ) {    // 所持している魔法スキル
									app.have_item_list_max = 0;
									app.item_show_mode = 2;
								}
							}
							// In battle the group count always includes one extra slot, plus
							// another when scr_hensu[1] >= 145; with use_zoku_max 4 that is 5 or 6
							// groups. use_skl_type_tbl[0] is overwritten with 1 in the second
							// case.
							type_cnt = 1;
							if ( app.scr_hensu[1] >= 145 ) {
								app.use_skl_type_tbl[type_cnt-1] = 1;
								type_cnt ++;
							}
							sel_ctrl_init( app , 1 , app.selGrp , ( app.use_zoku_max + type_cnt ) );
						}
					}
					else if ( app.selSys == 0 ) {
						if ( app.have_item_list_max > 0 )  app.selSys = 1;
						
					}
					touch_flg = 1;
				}
				else if ( ( app.joyOldOffTrg & ( 2097152 | 4194304 | 8388608 | 16777216 | 33554432 | 67108864 | 134217728 | 268435456 ) ) != 0 ) {    // キータッチ
					// The key index is offset by 7 and shifted by the first visible entry. A key
					// index of 9 with itemIdxSta 16 selects entry 18.
					idx = get_sc_key_idx( 
					app.joyOldOffTrg & ( 2097152 | 4194304 | 8388608 | 16777216 | 33554432 | 67108864 | 134217728 | 268435456 ) ) - 7 + app.itemIdxSta;
					if ( app.itemIdx != idx) {
						snd_req_sub( app , 23 , 1 );
						app.itemIdx = idx;
					}
					else {
						goRetZokuMenu = 1;
					}
					app.selSys = 1;
				}
				else if ( ! app.battle_flg && ( app.joyTrg & ( 536870912L | 1073741824L | 2147483648L | 4294967296L | 8589934592L | 17179869184L ) ) != 0 ) {    // パーティタグ部分タッチ
					// Party tabs are offset by 15 to give show_chr directly. Only a different
					// character sets goRetZokuMenu to 2.
					idx = get_sc_key_idx( app.joyTrg & ( 536870912L | 1073741824L | 2147483648L | 4294967296L | 8589934592L | 17179869184L ) ) - 15;    // どこのキーが押されたかをindexで返す
					if ( app.show_chr != idx ) {
						snd_req_sub( app , 23 , 1 );
						app.show_chr = (sbyte)idx;
						goRetZokuMenu = 2;
						app.selSys = 1;
					}
				}
			}
			
			// Also skipped while the combined-magic list is shown; that list is handled in the
			// last branch of this method.
			if ( touch_flg == 0 && ! app.gattai_list_flg ) {  // 他からのタッチキーで属性タグが変わっていないか 。ファイル呼び出し直後などはこの中に入らない。
				if ( app.selSys == 0 && app.menu_pos_add_x == 0 ) {
					// sel_ctrl returns the highlighted group. A change rebuilds the list the same
					// way as a tab touch, except that in battle no defensive-type case exists here
					// and the item-only case uses show mode 3.
					pos = sel_ctrl( app );
					if ( pos != app.selGrp ) {
						app.selGrp = pos;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						if ( ! app.battle_flg ) {
							if ( app.selGrp < app.use_zoku_max ) {
								use_skill_list_set(app , 1<<app.use_zoku_tbl[app.selGrp] , scr_para , 0 );
							}
							else if ( app.selGrp < app.use_zoku_max+1 ) {
								use_skill_list_set(app , 0 , scr_para , 14 );
							}
						}
						else {
							if ( app.selGrp < app.use_zoku_max ) {
								use_skill_list_set(app , 1<<app.use_zoku_tbl[app.selGrp] , scr_para , 1 );
								app.item_show_mode = 2;
							}
							else if ( app.selGrp < app.use_zoku_max+1 ) {
								use_skill_list_set(app , 0 , scr_para , 5 );
								app.item_show_mode = 3;
							}
							else if ( app.selGrp >= app.use_zoku_max+1 ) {
								if ( app.use_skl_type_tbl[app.selGrp-(app.use_zoku_max+1)] == 1 ) {   // アイテムのみ
									app.have_item_list_max = 0;
									for ( idx = 104; idx < 120; idx ++ ) {
										if ( sint_bit_get( app , app.scr_hensu , 763 , 15 , (idx+1) ) != 0 ) {
											app.have_item_list[app.have_item_list_max++] = (short)idx;
										}
									}
									app.item_show_mode = 3;
								}
								else if ( app.use_skl_type_tbl[app.selGrp-(app.use_zoku_max+1)] == 2 ) {    // 所持している魔法スキル
									app.have_item_list_max = 0;
									app.item_show_mode = 2;
								}
							}
						}
					}
					else {
						if ( app.have_item_list_max > 0 ) {
							if ( ! app.battle_flg ) {
								if ( ( app.joyTrg & 1 ) != 0 ) {  // ＯＫキー押された
									snd_req_sub( app , 23 , 1 );
									app.selSys = 2;
								}
								else if ( ( app.joyTrg & 8 ) != 0 ) {
									snd_req_sub( app , 23 , 1 );
									app.selSys = 1;
									app.itemIdx = app.itemIdxSta;
								}
							}
							else if ( app.have_item_list_max > 0 ) {
								if ( ( app.joyTrg & 1 ) != 0 ) {  // ＯＫキー押された
									snd_req_sub( app , 23 , 1 );
									app.selSys = 1;
									// The cursor lands on the last row of the current eight-entry
									// page. Mode 6 lists take the last entry instead. With
									// itemIdxSta 8 and 11 entries, 14 steps down to 12, then 10,
									// keeping the same parity.
									if ( app.item_show_mode == 6 ) {
										app.itemIdx = app.have_item_list_max - 1;
									}
									else {
										app.itemIdx = app.itemIdxSta + 8 - 2;
										while ( app.itemIdx >= app.have_item_list_max ) {
											app.itemIdx-=2;
										}
									}
								}
								else if ( ( app.joyTrg & 8 ) != 0 ) {
									snd_req_sub( app , 23 , 1 );
									app.selSys = 1;
									app.itemIdx = app.itemIdxSta;
								}

							}
						}
						else {
							if ( ! app.battle_flg ) {
								if ( ( app.joyTrg & ( 8 | 1 ) ) != 0 ) {
									snd_req_sub( app , 23 , 1 );
									app.selSys = 2;
								}
							}
						}
					}
				}
				else if ( ( app.selSys == 2 || goRetZokuMenu == 2 ) && app.menu_pos_add_x == 0 ) {  // ２段階目・メンバー選択ルーチンに入っている
					// Left and right keys wrap show_chr inside its block of leader_menu_num slots.
					// With 3 leaders, show_chr 3 becomes 5 on the left key, and show_chr 5 becomes
					// 3 on the right key.
					int leader_menu_num = leader_num_get(app);
					if ( ( app.joyTrg & 128 ) != 0 ) {
						snd_req_sub(app, 23, 1);
						idx = app.show_chr / leader_menu_num;
						app.show_chr -= (sbyte)(idx*leader_menu_num);
						app.show_chr--;
						if (app.show_chr < 0) {
							app.show_chr += (sbyte)leader_menu_num;
						}
						app.show_chr += (sbyte)(idx * leader_menu_num);
					}
					else if ( ( app.joyTrg & 64 ) != 0 ) {
						snd_req_sub(app, 23, 1);
						idx = app.show_chr / leader_menu_num;
						app.show_chr -= (sbyte)(idx * leader_menu_num);
						app.show_chr++;
						if (app.show_chr >= leader_menu_num) {
							app.show_chr = 0;
						}
						app.show_chr += (sbyte)(idx * leader_menu_num);
					}
					else if ( ( app.joyTrg & 1 ) != 0 ) {
						snd_req_sub(app, 23, 1);
						// Slots 3 and above step back to the first row before the selector is
						// left.
						if (app.show_chr >= 3) {
							app.show_chr -= 3;
						}
						else if (app.have_item_list_max > 0) {  //下タグアイテム選択に戻る
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta + 8 - 2;
							while (app.itemIdx >= app.have_item_list_max) {
								app.itemIdx -= 2;
							}
						}
						else {
							app.selSys = 0;
						}
					}
					else if ( ( app.joyTrg & 8 ) != 0 ) {
						snd_req_sub(app, 23, 1);
						// Moving to the second row needs a valid id in scr_hensu at 1211 +
						// show_chr + 3; otherwise control returns to the tabs.
						if (app.show_chr < 3 && app.scr_hensu[1211 + app.show_chr + 3] != -1) {   // 次へ行けるなら
							app.show_chr += 3;
						}
						else {   //  上タグ(属性選択)へ
							app.selSys = 0;
						}
					}
					// A changed character invalidates every index, so tabs, list, flick scroll and
					// page touch are all rebuilt from the first attribute group.
					if (saveShow_chr != app.show_chr) {  // 2017.10.3 カーソルが動いたら
						scr_para = app.scr_hensu[1211 + app.show_chr];
						app.selPos = 0;
						app.selGrp = 0;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						app.selSubMnu = 0;
						app.sftKeyChg2 = 0;
						use_zoku_set(app, scr_para, 2);
						use_skill_list_set(app, 1 << app.use_zoku_tbl[0], scr_para, 0);
						menu_flick_init(app);
						page_window_touch_init(app);
						sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
						if (goRetZokuMenu == 2) {
							app.selSys = 0;  // 2017.10.3
							if (app.have_item_list_max > 0)  app.selSys = 1;   // 2017.10.3
						}
					}
				}
				else {
					// pos is the first index of the last page. With 20 entries it is 16; with
					// exactly 16 it becomes 8, because a full page would otherwise leave an empty
					// last page.
					pos = ( app.have_item_list_max / 8 ) * 8;
					if ( pos == app.have_item_list_max) {
						pos -= 8;
					}
					work = menu_flick_chk(app, app.itemIdxSta, pos);          // スクロールバーによる戻り値
					if (work == 0) {
						// Page count rounds up, so 20 entries give 3 pages. A positive return is
						// the touched page plus one, and selecting the current page only resets
						// the page touch state.
						work = page_window_touch_ctrl(app, 480, 184, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
						if (work > 0) {
							if (work - 1 != app.itemIdxSta / 8) {
								snd_req_sub(app, 24, 1);
								menu_flick_set(app, work - 1, app.itemIdxSta, 8, 0);
							}
							else {
								page_window_touch_init(app);
							}
						}
					}
					else if (work == 2) {   // 一番上へスクロール
						menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
					}
					else if (work == 3) {   // 一番下へスクロール
						menu_flick_set(app, pos / 8, app.itemIdxSta, 8, 1);
					}
					
					if ( work == 0 ) {   // スクロールバーを操作していなければ以下動作
						// Confirmation also happens through a repeated tap (goRetZokuMenu 1) or a
						// party switch (goRetZokuMenu 2), but only when the list has entries.
						if ( ( ( app.joyTrg & gameSystem._KEY_DIR_SELECT ) != 0 || goRetZokuMenu != 0 ) && app.have_item_list_max > 0 ) {   // ＯＫキー押された
							app.team_use_mode = 0;
							if ( ! app.battle_flg ) {
								// Outside battle the character must pass chr_para_get field 6 and
								// not have the SYS_KEY_BUTTON_MOVE_END bit set; otherwise a dialog
								// opens. A failed skill_use_chk does nothing.
								if ( chr_para_get(app,app.scr_hensu[1211+app.show_chr],6) > 0 &&
									( app.scr_hensu[1201+app.scr_hensu[1211+app.show_chr]] & gameSystem.SYS_KEY_BUTTON_MOVE_END ) == 0 ) {
									
									if (skill_use_chk(app, (int)app.scr_hensu[1211 + app.show_chr], (int)app.have_item_list[app.itemIdx], (int)app.scr_hensu[571 + app.scr_hensu[1211 + app.show_chr]], 0) == 0) {
										snd_req_sub(app, 24, 1);
										app.joy_wait = 3;
										// Skills matching these fields go to a target selector
										// sized by leader_num_get when field 4 is 0. All others go
										// to a two-option confirm (item_use_mode 6).
										if (skill_data_tbl[(int)app.have_item_list[app.itemIdx]][3] == 10 || skill_data_tbl[(int)app.have_item_list[app.itemIdx]][9] == 133 || skill_data_tbl[(int)app.have_item_list[app.itemIdx]][10] == 133 ) { // スキルが味方対象で単体だったら測定値カーソル移行
											if (skill_data_tbl[(int)app.have_item_list[app.itemIdx]][4] == 0 ) {   // 単体
												app.item_use_mode = 5;
												app.selUse = 0;
												sel_ctrl_sub_init( app , 1 , app.selUse , leader_num_get(app) , 1 , 1 );
												app.team_use_mode = 1;
											}
											else {   // まるごと単体指定時
												app.item_use_mode = 6;  // 通常項目選択へ移行
												app.selUse = 0;
												sel_ctrl_init( app , 1 , app.selUse , 2 );
											}
										}
										else { // 通常項目選択へ移行
											app.item_use_mode = 6;
											app.selUse = 0;
											sel_ctrl_init( app , 1 , app.selUse , 2 );
										}
										// These values and mnuFlg bit 8192 carry the chosen skill
										// and user into the use flow that item_use_mode selects.
										app.use_item_num = app.have_item_list[app.itemIdx];
										app.use_item_chr = app.scr_hensu[1211+app.show_chr];
										app.mnuFlg |= 8192;
										app.sftKeyChg2 = 0;
										app.show_chr_sel = 0;
										app.not_flip_cnt = 1;
										app.use_item_wait_cnt = 0;
										app.sub_cock_draw_cancel_flg = 1;
									}
								}
								else {          // 使用条件を満たしていないスキルで決定を押した
									app.dialogFlg = 2;
									dialog(app, "使用できる状態ではありません！");                        // そのときはダイアログで表示する
								}
							}
							else {
								int skikm;
								// 戦闘中はここで該当するボタンを押したスキル使用を決定する
								skikm = app.have_item_list[app.itemIdx];
								// An entry of -1 is ignored. The two checks on field 9 can block
								// the skill silently before any phase change.
								if (skikm != -1) {
									if ( skill_data_tbl[skikm][9] != 22 || living_chr_get(app,0)+jyogai_chk(app,0) != app.btl_ply_max ) {
										if ( skill_data_tbl[skikm][9] != 117 || app.btl_esc_flg ) {
											scr_para = app.scr_hensu[1211 + app.btl_chr_area[app.btl_act_que_tbl[0]]];
											app.skillIdxSta = skikm;
											// The current phase is pushed before the check, so a
											// rejected skill pops it back further down and leaves
											// the battle phase unchanged.
											app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
											app.selUse = 0;
											app.btl_com_dat = 2;
											work = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
											// Skills 72 through 119 are checked against the
											// bp_write value instead of sp_write.
											if( app.skillIdxSta >= 72 && app.skillIdxSta < 120 ) work = app.btl_chr_bp_write[app.btl_act_que_tbl[0]];
											if( ( app.bcombo_ply_flg || ( skill_use_chk(app, scr_para, app.skillIdxSta, work , 1) == 0 ) ) &&   // コンボ魔法時は強制的に使用できるようにする
												( app.scr_hensu[478] != 999 ||                    // 例外スキルの場合は他スキル禁止でも使かえる
												                                      // ２ターン目バンザイがひるみ発動した場合は強制的に通常攻撃となる
												( app.btl_all_trun == 2 && app.skillIdxSta == 93 ) ||
												// 全体５ターン攻撃がひるみ発動した場合は強制的に通常攻撃になる
												( app.btl_all_trun == 5 && app.skillIdxSta == 30 ) ||
												// 全体魔法は強制発動
												( app.skillIdxSta >= 120 && app.skillIdxSta < 120 )
												) ) {
												snd_req_sub( app , 24 , 1 );
											
												app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
												// The chosen skill is stored for the acting
												// character before the combined-magic check may
												// replace skillIdxSta. The stored value is therefore
												// the one picked in the list.
												app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
												if (app.koudou_nyuuryoku_idx != 0 && app.main_koudou_data[0, 1] == 3) {
													app.skillIdxSta = gattai_magic_chk(app, app.skillIdxSta, app.main_koudou_data[0, 3]);
												}
												app.not_flip_cnt = 1;
												app.sftKeyChg2 = 0;
												app.tag_set_flg = false;
												app.itemIdxKeep = app.itemIdx;
												app.itemIdxStaKeep = app.itemIdxSta;
												// Skill types 10 and 11 go to phase 6 unless field 4
												// is 14; every other case goes to phase 7.
												// fast_tag_set receives 0 or 1 to match.
												if (skill_data_tbl[app.skillIdxSta][3] == 10 || skill_data_tbl[app.skillIdxSta][3] == 11 ) {     // 魔法スキルで
													if ( skill_data_tbl[app.skillIdxSta][4] != 14) {   // 味方全体魔法でなければ
														app.btl_pha = 6;   // 魔法準備へ
														fast_tag_set( app , 0 );
														btl_alpha_pos_reset( app );
													}
													else {
														app.btl_pha = 7;  // 魔法は詠唱のみの場合もある
														fast_tag_set( app , 1 );
													}
												}
												else {
													app.btl_pha = 7;
													fast_tag_set( app , 1 );
												}
												// This is set only for an actual select key, not for
												// confirmation through goRetZokuMenu.
												if ( ( app.joyTrg & gameSystem._KEY_DIR_SELECT ) != 0 ) {  // OKボタンとかで入ってくる 直に攻撃をタップした　もしくは すきるのちぎり絵からの　直攻撃
													app.tap_key_select = true;
												}
											}
											else {
												app.ret_btl_pha_idx --;
												app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
											}
										}
									}
								}
							}
						}
						else {
							idx = app.itemIdx;
							// In mode 6 the cursor is not moved while bit 8 is held on the last
							// entry or bit 1 on the first. The unchanged index then lets the code
							// below leave the list.
							if ( app.item_show_mode == 6 ) {   // 対象人間選択
								if ( ( app.joyCnt & 8 ) == 0 || app.itemIdx != app.have_item_list_max-1 ) {
									if ( ( app.joyCnt & 1 ) == 0 || app.itemIdx != 0 ) {
										item_csr_ctrl3( app , 3 , app.have_item_list_max , 1 , ref app.itemIdx, ref app.itemIdxSta  );
									}
								}
							}
							else {
								item_csr_ctrl3( app , 4 , app.have_item_list_max , 2 , ref app.itemIdx, ref app.itemIdxSta );
							}
							if ( idx == app.itemIdx ) {
								if ( ! app.battle_flg ) {
									if ( ( app.joyCnt & 1 ) != 0 ) {
										snd_req_sub( app , 23 , 1 );
										app.selSys = 0;  
									}
									else if ( ( app.joyCnt & 8 ) != 0 ) {
										snd_req_sub( app , 23 , 1 );
										if ( app.have_item_list_max > 0 ) {
											app.selSys = 2;
										}
										else {
											app.selSys = 0;
										}
									}
								}
								else if ( ( app.joyCnt & ( 1 | 8 ) ) != 0 ) {
									snd_req_sub( app , 23 , 1 );
									app.selSys = 0;
								}
							}
						}
					}
					// After a scrollbar move the cursor keeps its offset and is then clamped.
					// Scrolling from 0 to 8 with itemIdx 3 gives 11, or 9 if only 10 entries
					// exist. A pending jump index overrides this offset.
					idx = app.itemIdxSta;
					work = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
					if ( work != 0  ) {    // スクロールバーを操作したらカーソル位置合わせを行う
						if ( app.menu_flick_jump_idx >= 0 ) {
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if ( app.menu_flick_jump_csr >= 0 ) {
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else {
							app.itemIdx += ( app.itemIdxSta - idx );
						}
						if ( app.itemIdx >= app.have_item_list_max ) {
							app.itemIdx = app.have_item_list_max - 1;
						}
					}
				}
			}
			else if ( app.gattai_list_flg ) {
				pos = ( app.have_item_list_max / 8 ) * 8;
				if ( pos == app.have_item_list_max) {
					pos -= 8;
				}
				work = menu_flick_chk(app, app.itemIdxSta, pos);          // スクロールバーによる戻り値
				if (work == 0) {
					work = page_window_touch_ctrl(app, 480, 184, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
					if (work > 0) {
						if (work - 1 != app.itemIdxSta / 8) {
							snd_req_sub(app, 24, 1);
							menu_flick_set(app, work - 1, app.itemIdxSta, 8, 0);
						}
						else {
							page_window_touch_init(app);
						}
					}
				} 
				else if (work == 2) {   // 一番上へスクロール
					menu_flick_set(app, 0, app.itemIdxSta, 8,1);
				}
				else if (work == 3) {   // 一番下へスクロール
					menu_flick_set(app, pos/8, app.itemIdxSta, 8,1);
				}
				if ( work == 0 )   {
					item_csr_ctrl3( app , 4 , app.have_item_list_max , 2 , ref app.itemIdx, ref app.itemIdxSta );
				}
				idx = app.itemIdxSta;
				work = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
				if ( work != 0  ) {    // スクロールバーを操作したらカーソル位置合わせを行う
					if ( app.menu_flick_jump_idx >= 0 ) {
						app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
						if ( app.menu_flick_jump_csr >= 0 ) {
							app.itemIdx = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else {
						app.itemIdx += ( app.itemIdxSta - idx );
					}
					if ( app.itemIdx >= app.have_item_list_max ) {
						app.itemIdx = app.have_item_list_max - 1;
					}
				}
			}
		}
	}
	private void   menu_skill_draw(gameSystem.GameLib app)
	{
		// Draw mode 17 is used for the combined-magic list, mode 0 for the normal skill menu.
		if ( app.gattai_list_flg ) {
			chr_skill_draw( app , 17 );
		}
		else {
			chr_skill_draw( app , 0 );
		}
	}
	
	//=============================================================================
	//		メニュー終了(スキルの使う人決め編成)
	//=============================================================================
	private void menu_skill_ret( gameSystem.GameLib app )
	{
		app.selSys = 0;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 0;
		
		// The normal case restores the parent selector on selMnu. The combined-magic case clears
		// its flag and returns to menu entry 7 before kill_menu runs.
		if ( ! app.gattai_list_flg ) {
			sel_ctrl_sub_init( app ,  2 , app.selMnu , 10 , 5 , 1 );
		}
		else {
			app.item_csr_mode = 0;
			app.gattai_list_flg = false;
			app.selMnu = 7;
			sel_ctrl_sub_init( app ,  2 , app.selSys , 7 , 4 , 1 );
		}
		kill_menu();
	}
	
	/// <summary>
	/// 隊列を設定する
	/// </summary>
	/// <param name="app"></param>
	void menu_narabi_init( gameSystem.GameLib app )
	{
		app.sftKeyChg = 3;
		app.selCurPos = -1;
		app.selPosIdxX = app.selPosIdxY = app.selPos = 0;
		app.selOdr = 0;
		app.selAsk = 0;
		app.selOtomo = 0;
		
		// narabi_chk runs before tairetu_num_get, so character_max reflects its result. selSubPos
		// is then read using slot 0, since selPos was reset just above.
		narabi_chk( app );
		app.character_max = (sbyte)tairetu_num_get(app);      // 人数設定
		sel_ctrl_sub_init( app , 2 , 0 , app.character_max , 1 , 0 );
		app.selSubPos = app.scr_hensu[699+app.scr_hensu[1211+app.selPos]];  // 前面に出したいキャラ
	}
}
