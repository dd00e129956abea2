/*
 * Runs one pass of the paid shop screen as a state machine kept on the GameLib instance: selSys
 * chooses between the top-level group list (0) and a group's own screen (1), selGrp names the
 * group, and selItm, genCnt, selAsk, selEqu and selPos track the step inside it. Input comes in as
 * bitmasks in joyTrg, joyCnt and joyOldOffTrg, and each branch reads them, plays a cursor or
 * decide sound and rewrites the selection fields that the next call reads. Group 0 hands off to
 * the item shop, and group 1 runs the gatya flow from option list through confirmation, result
 * display and capacity warnings. Groups 2 and 3 confirm and start the point request, group 4
 * drives a web view, and group 5 is a save or leave prompt. The input lock is taken at the start
 * from the point-request and thanks-dialog state, and returnLockJoy releases it on both exit
 * paths.
 */
using UnityEngine;
using System;


public partial class gameSystem
{
	/// <summary>
	/// Handles one call's worth of input for the shop. The locals i, j, k, m and n are scratch
	/// values reused with different meanings in each branch, so read each use against the
	/// assignment just above it.
	/// </summary>
	private void kakin_chk_ctrl(GameLib app){
		int i, j, k, m, n;
		
		// Counts the entries written for one row while a draw-content list is rebuilt.
		int r = 0;
		// Confirm flag: 1 means a touch landed on the entry that already had focus, or on a
		// button, and must act like a confirm key. In group 0 step 1 it is set to 2 to mean
		// cancel.
		int iy = 0;
		
		
		// These two checks run before checkLockJoy because the lock condition on the next line
		// reads the state they update.
		checkRequestThanksDialog(app);
		checkWaitGoKakinPointThread(app);
		
		// Input stays locked while a point request is waiting or the thanks dialog is drawn. Every
		// path out of this method calls returnLockJoy to pair with this.
		checkLockJoy(app, this.isWaitGoKakinPointThread() || this.isDrawThanksDialog());
		
		
		// Sets a cptDrw bit for as long as the shop runs. The event-gatya exit at 629 clears the
		// same bit.
		app.cptDrw |= 0x4000000;
		
		// Outside shop mode, an open menu takes the whole call through menu_ctrl unless title_jump
		// is set. The lock is released here because the one at the end is never reached.
		if(app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0){
			menu_ctrl(app);
			returnLockJoy(app);
			return;
		}
		
		// Top-level group list.
		if(app.selSys == 0){
			
			// Back key. Outside shop mode it writes the 437/438 script-variable pair, the same
			// pair the event exit and group 5 write. In shop mode kakin_shop_flg is set to 99
			// instead.
			if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
				snd_req_sub(app, SE_DEC, 1);
				
				if(app.kakin_shop_flg == 0) {
					app.scr_hensu[437] = 1;
					app.scr_hensu[438] = 0;
				} else {
					app.kakin_shop_flg = 99;
				}
				app.not_flip_cnt = 1;
			}else if(app.sys_save[SYS_SAVE_LANGUAGE] == 0){
				if((app.joyTrg & 0x4400) != 0){
					snd_req_sub(app, SE_DEC, 1);
					app.sys_save[SYS_SAVE_LANGUAGE] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SAVE_SYS);
					
					menu_kakin_save_init(app);
				}
			}else{
				
				// Touch release on a group tile, accepted only while no 0x4C9 bit is held. The
				// first tap on a tile moves focus and re-initialises that group's view. A tap on
				// the tile that already has focus sets iy and confirms it.
				if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0x7C000) != 0)) {
					j = get_sc_key_idx( app.joyOldOffTrg & 0x7C000 );
					if(app.selGrp != j){
						
						app.selGrp = (sbyte)j;
						kakin_sel_ctrl_init(app, app.selGrp);
						snd_req_sub(app, SE_CUR, 1);
					}else{
						iy = 1;
					}
				}
				
				if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
					// Group 2 opens only while kakin_dat_get is under 15000. At 15000 or more the
					// confirm does nothing, with no sound. At 14999 it goes through.
					if(app.selGrp != 2 || kakin_dat_get(app) < 15000){
						snd_req_sub(app, SE_DEC, 1);
						app.sftKeyChg = 3;
						// Entering any group moves to selSys 1 at step 0. selAsk defaults to 1,
						// except that groups 2 and 3 get 0, so confirming there without moving
						// takes the branch that does not start the request.
						app.selSys = 1;
						
						app.selItm = 0;
						
						app.selAsk = 1;
						
						if(app.selGrp == 2 || app.selGrp == 3){
							app.selAsk = 0;
						}
						
						app.not_flip_cnt = 1;

						// Group 0 builds the shop menu with id 9. tap_key_select is true only when
						// a button or screen-touch key confirmed this entry, not a tile tap alone.
						// Step 2-4 later uses it to pick the button drawing mode.
						if(app.selGrp == 0){
							app.selCurSubPos = 0;
							shop_menu_make(app, 9, 0);
							
							app.tap_key_select = false;
							if((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0) {
								app.tap_key_select = true;
							}
							changePhaseItemShop(app);
						}else if(app.selGrp == 1){
							// Group 1 puts selSys back to 0 straight away and copies that 0 into
							// selOpt. selUse keeps the group number (1). Moving to the draw screen
							// is left to changePhaseKakinShop.
							app.selItm = 0;
							
							app.kakin_gatya_flg = 1;
							app.selSys = 0;
							app.selOpt = app.selSys;
							app.selUse = app.selGrp;
							
							app.selCurSubPos = 0;
							app.selBtl = 0;
							app.itemIdxSta = 0;
							
							// The draw level is 2 when scr_hensu[2] is at least 85, else 1 when
							// scr_hensu[1] is at least 175, else 0. For example, values 90 and 0
							// give 2, and values 10 and 200 give 1.
							app.kakin_gatya_level = 0;
							if (app.scr_hensu[2] >= 85){
								app.kakin_gatya_level = 2;
							}else if (app.scr_hensu[1] >= 175){
								app.kakin_gatya_level = 1;
							}
							
							changePhaseKakinShop(app, 1);
							
						}else if(app.selGrp == 2 || app.selGrp == 3){
							// Groups 2 and 3 start the point request at once only if their bit
							// from getBitSysKakinPointIn is set in sys_save[109]. Otherwise they
							// stay on the yes/no screen handled further down.
							int sysBit = getBitSysKakinPointIn(app.selGrp);
							if((app.sys_save[109] & sysBit) != 0){
								requestGoKakinPointThread(app, app.selGrp, -1);
							}
						}else if(app.selGrp == 4){
							// Opens a 900 by 500 view centred horizontally at the top edge. For
							// example, a screen_width of 1280 gives X = (1280 - 900) / 2 = 190.
							int X,Y,W,H;
							W = 900;
							H = 500;
							X = (screen_width - W) / 2;
							Y = SCREEN_TOP;
							web_view_req("http://www.publisher.example/asct/asct.html", X, Y, W, H);
						}
					}
				}else{
					// With no confirm, sel_ctrl moves the cursor and returns the newly focused
					// group.
					app.selGrp = (sbyte)sel_ctrl(app);
				}
			}
			
			
		}else if(app.selSys == 1){
			
			if(app.selGrp == 0){
				
				// Step 0 of group 0. Back returns to the group list. The 0x4400 mask enters item
				// selection (step 2) after saving the current points in keep_kakin_point and
				// copying 7000 scr_flg entries into mem_flg_btl. Step 1 compares against that
				// saved point value.
				if(app.selItm == 0){
					if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
						snd_req_sub(app, SE_DEC, 1);
						app.selSys = 0;
						
					}else if ((app.joyTrg & 0x4400) != 0) {
						snd_req_sub(app, SE_DEC, 1);
						app.selItm = 2;
						
						app.selAsk = 0;
						
						app.keep_kakin_point = kakin_dat_get(app);
						for(i = 0; i < 7000; i ++){
							app.mem_flg_btl[i] = app.scr_flg[i];
						}
					}
					
					
				}else if(app.selItm == 1){
					
					// Back at the leave prompt forces the answer to 1 further down, whatever
					// selAsk holds.
					if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
						iy = 2;
					}

					// Touch on the yes/no buttons works like the group tiles: the first tap moves
					// focus and a second tap on the same button confirms.
					if((app.joyCnt & (0x4C9)) == 0 && iy == 0 && ((app.joyTrg & 0xC000) != 0)) {
						j = get_sc_key_idx( app.joyTrg & 0xC000 );
						if(app.selAsk != j){
							
							app.selAsk = (short)j;
							snd_req_sub(app, SE_CUR, 1);
						}else{
							iy = 1;
						}
					}
					
					if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
						if(iy == 2){
							app.selAsk = 1;
							snd_req_sub(app, SE_DEC, 1);
						}else{
							snd_req_sub(app, SE_DEC, 1);
						}
						
						// Answer 0 returns to item selection. Answer 1 leaves, but if the point
						// total differs from the value saved on entry, it goes to step 5 with
						// selAsk 1 instead of back to the group list.
						if(app.selAsk == 0){
							app.selItm = 2;
							
							app.sftKeyChg = 3;
						}else{
							if(app.keep_kakin_point != kakin_dat_get(app)){
								
								app.selItm = 5;
								app.selAsk = 1;
								app.sftKeyChg = 3;
							}else{
								app.sftKeyChg = 4;
								app.selSys = 0;
								kakin_sel_ctrl_init(app, app.selGrp);
							}
						}
						
					}else if((app.joyTrg & (KEY_2 | KEY_8)) != 0) {
						snd_req_sub(app, SE_CUR, 1);
						// Adding 1 and masking with 1 toggles the answer between 0 and 1.
						app.selAsk = (short)((app.selAsk + 1) & 1);
					}
				}else if(app.selItm >= 2 && app.selItm <= 4){
					// Steps 2 to 4 belong to select_shop_item. While shop_sel_flg is 0, the button
					// bar is requested in mode 0 after a tap or key entry and in mode 1 otherwise.
					select_shop_item(app, 9);
					
					if(app.shop_sel_flg == 0){
						if(app.tap_key_select){
							requestDrawButtonKakinPointShop(app, 0);
						}else{
							requestDrawButtonKakinPointShop(app, 1);
						}
					}
					
				}
			}else if(app.selGrp == 1){
				
				
				// Step 8 picks kakin_gatya_mode, 0 or 1. A tap on the focused mode confirms it,
				// back returns to the group list, and confirm goes to step 0.
				if(app.selItm == 8){
					
					if((app.joyCnt & (0x4C9)) == 0 && ((app.joyTrg & 0xC000) != 0)) {
						j = get_sc_key_idx( app.joyTrg & 0xC000 );
						if(app.kakin_gatya_mode != j){
							
							app.kakin_gatya_mode = (byte)j;
							snd_req_sub(app, SE_CUR, 1);
						}else{
							iy = 1;
						}
					}
					
					if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
						snd_req_sub(app, SE_DEC, 1);
						app.selSys = 0;
						app.sftKeyChg = 4;
						kakin_sel_ctrl_init(app, app.selGrp);
						
					}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
						snd_req_sub(app, SE_DEC, 1);
						app.selItm = 0;
						app.selAsk = 0;
					}else if((app.joyCnt & (KEY_2 | KEY_8)) != 0) {
						snd_req_sub(app, SE_CUR, 1);
						// Post-increment toggles the mode: 0 becomes 1, and 1 becomes 2, which the
						// check resets to 0. This reads joyCnt, so it repeats while the key is
						// held.
						if(app.kakin_gatya_mode++ == 1)
							app.kakin_gatya_mode = 0;
					}
					
				}else if(app.selItm == 1 || app.selItm == 7){
					
					// Step 7 is an entry form of step 1. In mode 0 with kakin_gatya_flg 2 it first
					// loads selOpt with the draw level, then carries on as step 1.
					if(app.selItm == 7){
						
						if(app.kakin_gatya_mode == 0 && app.kakin_gatya_flg == 2){
							app.selOpt = app.kakin_gatya_level;
						}
						app.selItm = 1;
					}
					
					// The option list only takes input while genFlg is nonzero.
					if(app.genFlg == 0){
					}else{
						if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0x700000) != 0)) {
							// Touch release on the option buttons. The index from get_sc_key_idx
							// minus 6 becomes selEqu, and iy confirms in the same call.
							app.selEqu = (short)( get_sc_key_idx( app.joyOldOffTrg & 0x700000 ) - 6 );
							iy = 1;
						}
						
						
						if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
							snd_req_sub(app, SE_DEC, 1);
							app.genFlg = 0;
							app.selEqu = 0;
							app.selItm = 0;
						}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
							// Removes FIRE1 from the shared joyTrg once this confirm has used it.
							app.joyTrg &= ~KEY_FIRE1;
							snd_req_sub(app, SE_DEC, 1);
							
							app.genFlg = 0;
							// Option 0 cancels back to step 0. Any higher option draws at once for
							// ticket draws (flag 1) or event draws, storing the rarity in
							// gatya_rare and the result slot in selUse. Paid draws go to the step
							// 9 confirmation instead; option 2 marks a series draw there, and
							// focus resets to 1.
							if(app.selEqu == 0){
								
								app.selEqu = 0;
								app.selItm = 0;
							}else if(app.selEqu >= 1){
								
								j = 0;
								if(j == 0){
									if(app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0){
										app.selItm = 5;
										
										app.genCnt = 0;
										app.selEqu = 0;
										
										app.gatya_rare = gatya_play(app, (byte)(app.kakin_gatya_flg), out app.selUse, false );
										
									}else{
										
										app.selItm = 9;
										if(app.selEqu == 2){
											app.gatya_renzoku_flg = 1;
										}
										app.selEqu = 1;
									}
								}
							}
							
						}else if((app.joyCnt & KEY_DOWN) != 0) {
							// The highest option is 1 for ticket or event draws and 2 otherwise.
							// Down wraps from 0 to that maximum and Up wraps past it to 0. For
							// example, with flag 2, Up from 2 gives 3, which exceeds 2, so it
							// becomes 0.
							snd_req_sub(app, SE_CUR, 1);
							
							app.selEqu --;
							if(app.selEqu < 0){
								if(app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0){
									app.selEqu = 1;
								}else{
									app.selEqu = 2;
								}
							}
							
						}else if((app.joyCnt & KEY_UP) != 0) {
							snd_req_sub(app, SE_CUR, 1);
							
							app.selEqu ++;
							if(app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0){
								j = 1;
							}else{
								j = 2;
							}
							if(app.selEqu > j){
								app.selEqu = 0;
							}
							
						}
						
					}
					
				}else if(app.selItm == 9){
					
					
					// Step 9 confirms a paid draw. A touch release on its two buttons maps through
					// the same minus-6 offset.
					if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0x300000) != 0)) {
						app.selEqu = (short)( get_sc_key_idx( app.joyOldOffTrg & 0x300000 ) - 6 );
						iy = 1;
					}
					
					
					j = 0;
					
					
					if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
						snd_req_sub(app, SE_DEC, 1);
						j = 1;
						
					}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
						app.joyTrg &= ~KEY_FIRE1;
						snd_req_sub(app, SE_DEC, 1);
						// Only option 1 draws. Back or option 0 sets j, and the reset at 365 then
						// clears the series flag and returns to step 0.
						if(app.selEqu == 1){
							
							app.selItm = 5;
							
							app.genCnt = 0;
							app.selEqu = 0;
							
							app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false );
							
						}else{
							j = 1;
						}
						
						
					}else if((app.joyCnt & (KEY_DOWN | KEY_UP)) != 0) {
						snd_req_sub(app, SE_CUR, 1);
						app.selEqu = (short)( ( app.selEqu + 1 ) & 1 );
						
					}
					
					
					if(j != 0){
						
						app.gatya_renzoku_flg = 0;
						
						app.genFlg = 0;
						app.selEqu = 0;
						app.selItm = 0;
					}
				}else if(app.selItm == 6){
					
					// Step 6 is the capacity warning. genCnt, set to 5 on entry, counts down once
					// per call and blocks input until it reaches 0. A confirm after that returns
					// to step 0 with a ticket draw selected.
					if(app.genCnt > 0){
						app.genCnt -= 1;
					}else if ((app.joyTrg & 0x500) != 0 || (app.joyOldOffTrg & _KEY_DIR_0) != 0) {
						snd_req_sub(app, SE_DEC, 1);
						app.selItm = 0;
						app.kakin_gatya_flg = 1;
						
						app.genFlg = 0;
						app.selEqu = 0;
					}
					
				}else if(app.selItm == 4){
					// Step 4 is the paged list of draw contents. m picks row 1 of
					// gatya_category_tbl, and j is the page count in mnuMax.
					m = 1;
					j = app.mnuMax;
					
					// menu_flick_chk returns 0 for normal input. A result of 2 sends the list to
					// page 0 and 3 sends it to page j-1. Only on 0 are tapped page numbers from
					// page_window_touch_ctrl, which are 1-based, turned into a flick to that page.
					k = menu_flick_chk(app, app.itemIdxSta, (short)(j - 1));
					if(k == 0){
						k = page_window_touch_ctrl(app, 480, 33, 34, 42, j, app.itemIdxSta);
						
						if(k > 0){
							if(k - 1 != app.itemIdxSta){
								snd_req_sub(app, SE_DEC, 1);
								menu_flick_set(app, (short)(k - 1), app.itemIdxSta, 1, 0);
							}else{
								page_window_touch_init(app);
							}
						}
					}else if(k == 2){
						
						
						menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
					}else if(k == 3){
						menu_flick_set(app, (short)(j - 1), app.itemIdxSta, 1, 1);
					}
					
					if(k == 0){
						// Keeps the previous tab index so a change made by the touch below can be
						// detected at 447.
						i = app.selOdr;
						
						
						if((app.joyCnt & (0x4C9)) == 0 && ((app.joyTrg & 0x7C000) != 0)) {
							app.selOdr = (short)( get_sc_key_idx(app.joyTrg & 0x7C000) );
						}
						
						// Back restores selAsk from selSubMnu and the page index from selEqu.
						// selEqu was loaded with the page index when this list opened at 995.
						if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
							snd_req_sub(app, SE_DEC, 1);
							app.selItm = 0;
							app.kakin_gatya_flg = 1;
							app.selAsk = app.selSubMnu;
							app.itemIdxSta = app.selEqu;
							
						}else if(j > 1){
							
							// Down scrolls one page back by setting a scroll speed of +1, or wraps
							// to the last page from page 0. Up scrolls forward with -1, or wraps
							// from the last page to page 0.
							if((app.joyCnt & KEY_DOWN) != 0 || (app.joyTrg & _KEY_DIR_9) != 0) {
								snd_req_sub(app, SE_CUR, 1);
								
								if(app.itemIdxSta > 0){
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}else{
									menu_flick_set(app, (short)(j - 1), app.itemIdxSta, 1, 1);
								}
							}else if((app.joyCnt & KEY_UP) != 0 || (app.joyTrg & _KEY_DIR_21) != 0) {
								snd_req_sub(app, SE_CUR, 1);
								
								if(app.itemIdxSta < j - 1){
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}else{
									menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
								}
							}
						}
						// Changing tabs rebuilds the list. selOpt is the draw level plus 1 for
						// category 0, 1 for category 1, and 0 for any other category. All 200
						// per-row counts are cleared first.
						if(i != app.selOdr){
							snd_req_sub(app, SE_CUR, 1);
							
							if(gatya_category_tbl[m,app.selEqu] == 0){
								app.selOpt = (short)(app.kakin_gatya_level + 1);
							}else if(gatya_category_tbl[m,app.selEqu] == 1){
								app.selOpt = 1;
							}else{
								app.selOpt = 0;
							}
							k = app.selOdr;
							app.have_item_list_max = 0;
							app.mnuMax = 0;
							
							
							for(i = 0; i < 200; i ++){
								app.shop_price_list[i] = 0;
							}
							
							// Item rows from gatya_item_tbl are written at a stride of 6, because
							// have_item_list_max is set to (i+1)*6 after each row.
							// shop_price_list[i] gets the length of row i, and mnuMax counts the
							// rows whose gatya_rare_tbl[0] entry is positive.
							if(gatya_category_tbl[m,app.selEqu] == 0 ||
								gatya_category_tbl[m,app.selEqu] == 2){
								
								for (i = 0; i < gatya_item_tbl[app.selOpt][k].Length; i ++ ){
									r = 0;
									for (j = 0; j < gatya_item_tbl[app.selOpt][k][i].Length; j ++ ){
										app.have_item_list[app.have_item_list_max+r] = gatya_item_tbl[app.selOpt][k][i][j];
										
										app.shop_price_list[i] += 1;
										r ++;
									}
									app.have_item_list_max = (short)(((i + 1) * 6));
									
									if(gatya_rare_tbl[0][app.selOpt][i] > 0){
										app.mnuMax ++;										
									}
								}
								
								
								// Pages hold 2 rows, so the page count is rounded up. For example,
								// 5 rows give (5+1)/2 = 3 pages, and mnuMax grows by 2.
								gatya_item_draw_cnt = 2;
								gatya_item_page = (short)((i + (gatya_item_draw_cnt - 1)) / gatya_item_draw_cnt);
								
								app.mnuMax += (short)(gatya_item_page-1);
							}else{
								// Seed entries take 7 slots each, starting at k (first the tab
								// index), with unused slots set to -1. An entry of 3 values
								// therefore fills three slots and four -1s. A group counts toward
								// mnuMax, and records its entry count, only when its
								// gatya_rare_tbl[3] entry is positive.
								for (i = 0; i < gatya_seed_item_tbl[app.selOpt].Length; i ++ ){
									r = 0;
									for (j = 0; j < gatya_seed_item_tbl[app.selOpt][i].Length; j ++ ){
										for (m = 0; m < gatya_seed_item_tbl[app.selOpt][i][j].Length; m ++ ){
											app.have_item_list[k + m] = gatya_seed_item_tbl[app.selOpt][i][j][m];
										}
										for (     ; m < 7; m ++ ){
											app.have_item_list[k + m] = -1;
										}
										app.have_item_list_max++;
										k = app.have_item_list_max * 7;
										r ++;
									}
									
									if(gatya_rare_tbl[3][app.selOpt][i] > 0){
										app.shop_price_list[i] = r;
										app.mnuMax ++;
									}
								}
							}
							// Flick and touch paging state are reset so the rebuilt list starts
							// unscrolled.
							menu_flick_init(app);
							page_window_touch_init(app);
						}
					}
					
					// menu_flick_ctrl moves the page index. A pending jump index of 0 or more
					// overrides it and is then set back to -1.
					k = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					if(k != 0){
						
						if(app.menu_flick_jump_idx >= 0){
							app.itemIdxSta = app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
					}
				}else if(app.selItm == 3){
					
					
					// Step 3 only waits for back, which returns to step 0 with a ticket draw
					// selected.
					if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
						snd_req_sub(app, SE_DEC, 1);
						app.selItm = 0;
						app.kakin_gatya_flg = 1;
					}
				}else if(app.selItm == 5){
					if (app.genCnt == 0){
						
						// Step 5 shows the result. While an effect is running (req_efe_idx
						// nonzero), a confirm skips it. The spawned effect clones are destroyed,
						// effect and camera-shake state is cleared, and the animation is ended.
						if (req_efe_idx != 0) {
							
							if ((app.joyTrg & 0x500) != 0 || (app.joyOldOffTrg & KEY_DIR_4) != 0) {
								snd_req_sub(app, SE_DEC, 1);
								
								draw_2d_req_init(app);
								
								
								string[][][] gachaEffectNameTbl = new string[][][]{
									new string[][]{new string[]{"ef411","ef412"},new string[]{"ef413","ef417"},new string[]{"ef414","ef422"},new string[]{"ef415","ef427"},new string[]{"ef416","ef432"}},
									new string[][]{new string[]{"ef406","ef412"},new string[]{"ef407","ef417"},new string[]{"ef408","ef422"},new string[]{"ef409","ef427"},new string[]{"ef410","ef432"}}
								};
								// The effect pair is chosen by mode and by gatya_rare plus a phase
								// offset of 1 for any draw other than flag 1. For example, rarity
								// 2 with flag 2 uses entry 3 of the mode's table.
								int kagachaPhase = 0;
								
								if(app.kakin_gatya_flg != 1){
									kagachaPhase = 1;
								}
								for (i = 0; i < gachaEffectNameTbl[app.kakin_gatya_mode][app.gatya_rare + kagachaPhase].Length; i++) {
									GameObject runObj = GameObject.Find(gachaEffectNameTbl[app.kakin_gatya_mode][app.gatya_rare + kagachaPhase][i] + "(Clone)");
									if (runObj != null) {
										UnityEngine.Object.Destroy(runObj);
									}
								}
								
								req_efe_idx = 0;
								
								
								req_efe_idx2 = 0;
								
								
								
								req_star3_efe_delete = false;
								
								cam_shake_set_id = -1;
								cam_shake_flg = false;
								cam_shake_time = 0;
								
								
								app.genCnt = 1;
								if(GatyaObject != null){
									
									GatyaObject.EndAnimation();
								}
							}
						}else{
							// With no effect pending, the result text is prepared once the draw
							// object is gone.
							if(GatyaObject == null){
								app.genCnt = 1;
							}
						}
						// Runs on the call that sets genCnt to 1, filling code_put_work_str with
						// the obtained-item text.
						if (app.genCnt == 1){
							
							if(app.kakin_gatya_mode == 0){
								// An index of 180 or more is armour, and its defence comes from
								// amr_def_tbl at index minus 180. Otherwise the weapon is read
								// from scr_hensu[1860+selUse]: the low byte plus 100 is the
								// weapon, and the next byte is its parameter. For example, 0x0305
								// gives weapon 105 and parameter 3.
								if(app.renzoku_wep_idx_save[0] >= 180){
									
									app.code_put_work_str[0] = string.Format("{0}を手に入れました！防御値{1}", item_nam_tbl[app.renzoku_wep_idx_save[0]], get_str_large_num(app, amr_def_tbl[app.renzoku_wep_idx_save[0] - 180], 1));
								}else{
									i = (short)(app.scr_hensu[1860+app.selUse] & 0xFF) + 100;
									j = (short)((app.scr_hensu[1860+app.selUse] >> 8) & 0xFF);
									
									app.code_put_work_str[0] = string.Format("{0}を手に入れました！攻撃値{1}", get_wep_name_code(app, i, get_wep_param(app, j, 1), get_wep_slot_num(app, j), 0), get_str_large_num(app, get_wep_atk(app, i, j, 3, 0), 1));
								}
							}else{
								
								// In mode 1, generate_data[0] holds the count, and the pairs of
								// item and number sit at 2+2j and 3+2j. A series draw fills them
								// from the renzoku save arrays for slot selUse.
								m = 0;
								if(app.gatya_renzoku_flg != 0){
									
									app.generate_data[0] = (short)app.renzoku_wep_idx_save[app.selUse];
									
									for(j = 0; j < app.generate_data[0]; j ++){
										app.code_put_work_str[j] = item_nam_tbl[app.renzoku_item_no_save[app.selUse,j]];
										app.generate_data[3+j*2] = app.renzoku_item_num_save[app.selUse,j];
									}
								}else{
									for(j = 0; j < app.generate_data[0]; j ++){
										app.code_put_work_str[j] = item_nam_tbl[app.generate_data[2+j*2]];
									}
								}
							}
						}
						
					}else if(app.genCnt == 1){
						// A confirm on the result ends an event draw completely. It clears the
						// shop and draw flags, writes the 437/438 pair, clears the bit set at 21
						// and frees both battle sprite images.
						if ((app.joyTrg & 0x500) != 0 || (app.joyOldOffTrg & _KEY_DIR_0) != 0) {
							snd_req_sub(app, SE_DEC, 1);
							
							
							j = 0;
							if(j == 0){
								if(app.gatya_event_flg != 0){
									app.selSys = 0;
									app.kakin_gatya_flg = 0;
									app.kakin_shop_flg = 0;
									app.gatya_event_flg = 0;
									app.genFlg = 0;
									app.scr_hensu[437] = 1;
									app.scr_hensu[438] = 0;
									app.cptDrw &= ~0x4000000;
									image_delete(app, IMAGE_NO_SPR_BATTLE);
									image_delete(app, IMAGE_NO_SPR_BATTLE2);
									app.not_flip_cnt = 1;
								}else{
									// Otherwise the inventory is checked. If it is full, step 6
									// shows the warning with a 5-call delay. If not, genCnt 2
									// opens the retry prompt with option 1 preselected.
									if(app.kakin_gatya_mode == 0){
										if(get_have_wep_num(app) >= get_now_wep_have_max(app)){
											
											app.selItm = 6;
											app.genFlg = 1;
											app.genCnt = 5;
											
											app.sftKeyChg = 3;
										}else{
											app.genCnt = 2;
											app.selPos = 1;
										}
										
									}else{
										m = get_have_seed_max(app, app.kakin_gatya_flg - 1, 1);
										if(m != 0){
											
											app.selItm = 6;
											app.genFlg = 1;
											app.genCnt = 5;
											
											app.sftKeyChg = 3;
										}else{
											
											app.genCnt = 2;
											app.selPos = 1;
										}
									}
									
									// Rarity 2 or higher calls twitter_req with rarity minus 1, so
									// 2 gives 1 and 3 gives 2.
									if(app.gatya_rare >= 2){
									
										twitter_req(app, (short)(1+ app.gatya_rare - 2));
									}
								}
							}
							
						}
					}else{
						// The retry prompt takes touch on its two buttons through the minus-6
						// offset and confirms in the same call.
						if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0xC00000000L) != 0)) {
							app.selPos = (short)( get_sc_key_idx( app.joyOldOffTrg & 0xC00000000L ) - 6 );
							iy = 1;
						}
						
						if((app.joyTrg & 0x500) != 0 || iy != 0){
							app.joyTrg &= ~KEY_FIRE1;
							snd_req_sub(app, SE_DEC, 1);
							
							// Drawing again needs option 1 and no back key in joyTrg. Otherwise
							// the prompt leaves to step 0 and clears the series flag.
							if((app.joyTrg & (KEY_FIRE2 | KEY_RET)) == 0 && app.selPos == 1){
								if(app.gatya_renzoku_flg != 0){
									if(app.kakin_gatya_mode == 0){
										// A series redraw checks, in order, that ticket item 344
										// covers gatya_10_price_tbl[0] (ticket draws), that
										// weapons plus gacha_renzoku_max_get fit the limit, and
										// that points cover gatya_10_price_tbl[1] (paid draws).
										// Each failure opens a dialog instead of drawing.
										if(app.kakin_gatya_flg == 1 && get_have_item_num(app, 344, 0) - gatya_10_price_tbl[0] < 0){
											app.dialogFlg = 4;
											dialog(app, "缶チケットが足りません！");
											app.not_flip_cnt = 1;
										}else if(get_have_wep_num(app) + gacha_renzoku_max_get(app) > get_now_wep_have_max(app)){
											app.dialogFlg = 4;
											dialog(app, "武器が持ちきれません！");
											app.not_flip_cnt = 1;
										}else if(app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_10_price_tbl[1]){
											app.dialogFlg = 4;
											app.diaSubStr = string.Format("【武具練成】{0}回で魔精石{1}個必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
											dialog(app, "魔精石が足りません！");
											app.not_flip_cnt = 1;
										}else{
											app.selItm = 5;
											app.genFlg = 0;
											
											app.genCnt = 0;
											app.selEqu = 0;
											
											app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false );
											
										}
									}else{
										// In mode 1, a nonzero result from get_have_seed_max means
										// something would overflow. m & 0xFFFF names the item, and
										// (m >> 2) & 0xFFFF above 1 picks the message with 等
										// appended.
										m = get_have_seed_max(app, app.kakin_gatya_flg - 1, 11);
										if(m != 0){
											app.dialogFlg = 4;
											app.diaSubStr = "可能性があります！";
											if(((m >> 2) & 0xFFFF) > 1){
												dialog(app, item_nam_tbl[m & 0xFFFF] + "等が持ちきれなくなる");
											}else{
												dialog(app, item_nam_tbl[m & 0xFFFF] + "が持ちきれなくなる");
											}
											app.not_flip_cnt = 1;
										}else if(app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_10_price_tbl[2]){
											app.dialogFlg = 4;
											app.diaSubStr = string.Format("【使い魔・カード練成】{0}回で魔精石{1}個必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
											dialog(app, "魔精石が足りません！");
											app.not_flip_cnt = 1;
										}else{
											
											app.selItm = 5;
											app.genFlg = 0;
											
											app.genCnt = 0;
											app.selEqu = 0;
											
											app.gatya_rare = gatya_play(app, (byte)(app.kakin_gatya_flg), out app.selUse, false );
											
										}
									}
								}else if(app.kakin_gatya_mode == 0){
									// A single redraw needs at least one ticket 344 for a ticket
									// draw. A paid draw fails only when points are below
									// gatya_price_tbl[selOpt] and GetTicket is also 0 or less, so
									// a ticket stands in for the points.
									if(app.kakin_gatya_flg == 1 && get_have_item_num(app, 344, 0) <= 0){
										app.dialogFlg = 4;
										dialog(app, "缶チケットが足りません！");
										app.not_flip_cnt = 1;
									}else if(app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_price_tbl[app.selOpt] && GetTicket(app) <= 0){
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【武具練成】１回で魔精石{0}個必要です。", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
										dialog(app, "魔精石が足りません！");
										app.not_flip_cnt = 1;
									}else{
										app.selItm = 5;
										app.genFlg = 0;
										
										app.genCnt = 0;
										app.selEqu = 0;
										
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false );
										
									}
								}else{
									// A single mode-1 redraw uses price entry 3, with the same
									// ticket fallback.
									if(app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_price_tbl[3] && GetTicket(app) <= 0){
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【使い魔・カード練成】１回で魔精石{0}個必要です。", get_str_large_num(app, gatya_price_tbl[3], 1));
										dialog(app, "魔精石が足りません！");
										app.not_flip_cnt = 1;
									}else{
										app.selItm = 5;
										app.genFlg = 0;
										
										app.genCnt = 0;
										app.selEqu = 0;
										
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false );
										
									}
								}
							}else{
								
								app.sftKeyChg = 3;
								app.gatya_renzoku_flg = 0;
								
								app.genFlg = 0;
								app.selEqu = 0;
								app.selItm = 0;
							}
							
						}else if((app.joyCnt & (KEY_DOWN | KEY_UP)) != 0) {
							snd_req_sub(app, SE_CUR, 1);
							app.selPos = (short)((app.selPos + 1) & 1);
						}
					}
				}else {
					
					// Main draw list of 3 pages (n). m selects row 1 of gatya_category_tbl. During
					// an event draw the page flick is skipped.
					m = 1;
					n = 3;
					
					if(app.gatya_event_flg == 0){
						k = menu_flick_chk(app, app.itemIdxSta, (short)(n - 1));
						if(k == 0){
						}else if(k == 2){
							
							
							menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
						}else if(k == 3){
							menu_flick_set(app, (short)(n - 1), app.itemIdxSta, 1, 1);
						}
					}else{
						k = 0;
					}
					
					if(k == 0){
						
						i = app.selCurSubPos;
						
						// Touch release maps indices 0, 1 and 4 straight to selCurSubPos. Indices
						// 2 and 3 both select position 3, with selBtl 0 or 1, and iy confirms at
						// once.
						if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0x7C000) != 0)) {
							j = (short)(get_sc_key_idx( app.joyOldOffTrg & 0x7C000 ));
							if(j < 2 || j == 4){
								app.selCurSubPos = (short)j;
							}else{
								app.selCurSubPos = (byte)3;
								app.selBtl = (short)( j - 2 );
							}
							iy = 1;
							
						}
						// Back is ignored during an event draw. Otherwise it clears the draw flag
						// and returns to the group list.
						if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
							if(app.gatya_event_flg == 0){
								snd_req_sub(app, SE_DEC, 1);
								app.selSys = 0;
								
								
								app.kakin_gatya_flg = 0;
								app.sftKeyChg = 4;
								kakin_sel_ctrl_init(app, app.selGrp);
							}
							
						}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
							app.joyTrg &= ~KEY_FIRE1;
							
							// Position 2 plays no decide sound here.
							if(app.selCurSubPos != 2){
								snd_req_sub(app, SE_DEC, 1);
							}
							
							
							j = 0;
							
							
							// Single draw by category. Category 0 checks weapon room and points
							// (or ticket) and becomes a paid draw (flag 2). Category 1 checks seed
							// room and price entry 3 and also becomes flag 2. Any other category
							// checks weapon room and ticket 344 and becomes flag 1. An event draw
							// skips the checks in categories 0 and 1 only.
							if(app.selCurSubPos == 0){
								if(gatya_category_tbl[m,app.itemIdxSta] == 0){
									if(app.gatya_event_flg == 0 && get_have_wep_num(app) >= get_now_wep_have_max(app)){
										app.dialogFlg = 4;
										dialog(app, "武器が持ちきれません！");
									}else if(app.gatya_event_flg == 0 && kakin_dat_get(app) < gatya_price_tbl[0] && GetTicket(app) <= 0){
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【武具練成】１回で魔精石{0}個必要です。", get_str_large_num(app, gatya_price_tbl[0], 1));
										dialog(app, "魔精石が足りません！");
									}else{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										j = 1;
									}
								}else 
								if(gatya_category_tbl[m,app.itemIdxSta] == 1){
									i = get_have_seed_max(app, 1, 1);
									if(app.gatya_event_flg == 0 && i != 0){
										app.dialogFlg = 4;
										app.diaSubStr = "可能性があります！";
										if(((i >> 2) & 0xFFFF) > 1){
											dialog(app, item_nam_tbl[i & 0xFFFF] + "等が持ちきれなくなる");
										}else{
											dialog(app, item_nam_tbl[i & 0xFFFF] + "が持ちきれなくなる");
										}
									}else if(app.gatya_event_flg == 0 && kakin_dat_get(app) < gatya_price_tbl[3] && GetTicket(app) <= 0){
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【使い魔・カード練成】１回で魔精石{0}個必要です。", get_str_large_num(app, gatya_price_tbl[3], 1));
										dialog(app, "魔精石が足りません！");
									}else{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										j = 1;
									}
								}else{
									if(get_have_wep_num(app) >= get_now_wep_have_max(app)){
										app.dialogFlg = 4;
										dialog(app, "武器が持ちきれません！");
									}else if(get_have_item_num(app, 344, 0) <= 0){
										app.dialogFlg = 4;
										dialog(app, "缶チケットが足りません！");
									}else{
										app.kakin_gatya_flg = 1;
										app.genFlg = 1;
										app.selEqu = 1;
										j = 1;
									}
								}
								// On success, step 1 opens with option 1 focused, or the step 9
								// confirmation for paid draws. Category 0 loads the draw level
								// into selOpt, and category 1 switches to mode 1.
								if(j != 0){
									app.selOpt = 0;
									
									app.selOdr = 0;
									app.selItm = 1;
									app.gatya_renzoku_flg = 0;
									app.kakin_gatya_mode = 0;
									if(app.kakin_gatya_flg == 2){
										app.selItm = 9;
										app.genFlg = 0;
									}
									if(gatya_category_tbl[m,app.itemIdxSta] == 0){
										app.selOpt = app.kakin_gatya_level;
									}else if(gatya_category_tbl[m,app.itemIdxSta] == 1){
										app.kakin_gatya_mode = 1;
									}
								}
							}
							else if(app.selCurSubPos == 1){
								if(gatya_category_tbl[m,app.itemIdxSta] == 0){
									if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app)){
										app.dialogFlg = 4;
										k = 1;
										dialog(app, "武器が持ちきれません！");
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}else if(kakin_dat_get(app) < gatya_10_price_tbl[1]){
										app.dialogFlg = 4;
										k = 1;
										app.diaSubStr = string.Format("【武具練成】{0}回で魔精石{1}個必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
										dialog(app, "魔精石が足りません！");
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}else{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										j = 1;
									}
								}else if(gatya_category_tbl[m,app.itemIdxSta] == 1){
									i = get_have_seed_max(app, 1, 11);
									if(i != 0){
										app.dialogFlg = 4;
										app.diaSubStr = "可能性があります！";
										if(((i >> 2) & 0xFFFF) > 1){
											dialog(app, item_nam_tbl[i & 0xFFFF] + "等が持ちきれなくなる");
										}else{
											dialog(app, item_nam_tbl[i & 0xFFFF] + "が持ちきれなくなる");
										}
									}else if(kakin_dat_get(app) < gatya_10_price_tbl[2]){
										app.dialogFlg = 4;
										app.diaSubStr = string.Format("【使い魔・カード練成】{0}回で魔精石{1}個必要です。", get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
										dialog(app, "魔精石が足りません！");
									}else{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;
										j = 1;
									}
								}else{
									if(get_have_wep_num(app) + 10 > get_now_wep_have_max(app)){
										app.dialogFlg = 4;
										dialog(app, "武器が持ちきれません！");
									}else if(get_have_item_num(app, 344, 0) - gatya_10_price_tbl[0] < 0){
										app.dialogFlg = 4;
										dialog(app, "缶チケットが足りません！");
									}else{
										app.kakin_gatya_flg = 1;
										app.genFlg = 1;
										app.selEqu = 1;
										j = 1;
									}
								}
								if(j != 0){
									app.selOpt = 0;
									
									app.selOdr = 0;
									app.selItm = 1;
									app.gatya_renzoku_flg = 1;
									app.kakin_gatya_mode = 0;
									if(app.kakin_gatya_flg == 2){
										app.selItm = 9;
										app.genFlg = 0;
									}
									if(gatya_category_tbl[m,app.itemIdxSta] == 0){
										app.selOpt = app.kakin_gatya_level;
									}else if(gatya_category_tbl[m,app.itemIdxSta] == 1){
										app.kakin_gatya_mode = 1;
									}
								}
							}else if(app.selCurSubPos == 2){
								// Position 2 only adds the 0x100000000000 bit to joyTrg.
								app.joyTrg |= 0x100000000000L;
							}else if(app.selBtl == 0){
								
								app.selItm = 3;
								
							}else{
								app.selItm = 4;
								
								app.selAsk = 0;
								app.selOpt = 0;
								app.selOdr = 0;
								app.selEqu = app.itemIdxSta;										
								menu_flick_init(app);
								page_window_touch_init(app);
								app.itemIdx = 0;
								
								app.itemIdxSta = 0;
								
								
								app.have_item_list_max = 0;
								
								
								app.mnuMax = 1;
								if(gatya_category_tbl[m,app.selEqu] == 0){
									app.selOpt = (short)(app.kakin_gatya_level + 1);
								}else if(gatya_category_tbl[m,app.selEqu] == 1){
									app.selOpt = 1;
								}else{
									app.selOpt = 0;
								}
								k = app.selOdr;
								for(i = 0; i < 200; i ++){
									app.shop_price_list[i] = 0;
								}
								// Builds the first tab (selOdr 0) the same way as at 466, except
								// that mnuMax starts at 3 before the extra pages are added. The
								// seed branch leaves mnuMax at 1.
								if(gatya_category_tbl[m,app.selEqu] != 1){
									for (i = 0; i < gatya_item_tbl[app.selOpt][app.selOdr].Length; i ++ ){
										r = 0;
										for (j = 0; j < gatya_item_tbl[app.selOpt][app.selOdr][i].Length; j ++ ){
											app.have_item_list[app.have_item_list_max+r] = gatya_item_tbl[app.selOpt][app.selOdr][i][j];
											app.shop_price_list[i] += 1;
											r ++;
										}
										app.have_item_list_max = (short)(((i + 1) * 6));
									}
									app.mnuMax = 3;
									
									gatya_item_draw_cnt = 2;
									gatya_item_page = (short)((i + (gatya_item_draw_cnt - 1)) / gatya_item_draw_cnt);
									
									app.mnuMax += (short)(gatya_item_page-1);
								}else{
									for (i = 0; i < gatya_seed_item_tbl[app.selOpt].Length; i ++ ){
										r = 0;
										for (j = 0; j < gatya_seed_item_tbl[app.selOpt][i].Length; j ++ ){
											for (m = 0; m < gatya_seed_item_tbl[app.selOpt][i][j].Length; m ++ ){
												app.have_item_list[k + m] = gatya_seed_item_tbl[app.selOpt][i][j][m];
											}
											
											for (     ; m < 7; m ++ ){
												app.have_item_list[k + m] = -1;
											}
											app.have_item_list_max++;
											k = app.have_item_list_max * 7;
											r ++;
										}
										if(gatya_rare_tbl[3][app.selOpt][i] > 0){
											app.shop_price_list[i] = r;
										}
									}
								}
							}
						}else if((app.joyCnt & KEY_DOWN) != 0 || (app.joyTrg & _KEY_DIR_9) != 0) {
							
							// During an event draw, Down does nothing and plays no sound. A held
							// Down on position 3 toggles selBtl. Any other Down, including a
							// direction-9 trigger on position 3, resets to position 0 and scrolls
							// or wraps the page.
							j = 0;
							if(app.gatya_event_flg == 0){
								if( (app.joyCnt & KEY_DOWN) != 0 && app.selCurSubPos == 3 ){
									app.selBtl = (short)( ( app.selBtl + 1 ) & 1 );
									j = 1;
								}else{
									app.selCurSubPos = 0;
									
									
									if(app.itemIdxSta > 0){
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = 1;
									}else{
										menu_flick_set(app, (short)(n - 1), app.itemIdxSta, 1, 1);
									}
									j = 1;
								}
							}
							if(j != 0){
								snd_req_sub(app, SE_CUR, 1);
							}
							
						}else if((app.joyCnt & KEY_UP) != 0 || (app.joyTrg & _KEY_DIR_21) != 0) {
							
							j = 0;
							if(app.gatya_event_flg == 0){
								if((app.joyCnt & KEY_UP) != 0 && app.selCurSubPos == 3){
									app.selBtl = (short)( ( app.selBtl + 1 ) & 1 );
									j = 1;
								}else{
									app.selCurSubPos = 0;
									
									if(app.itemIdxSta < n - 1){
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = -1;
									}else{
										menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
									}
									j = 1;
								}
							}
							if(j != 0){
								snd_req_sub(app, SE_CUR, 1);
							}
							
						}else{
							// KEY_2 and KEY_8 step through positions 0 to 3 with wrap-around. An
							// event draw skips 1 and 2. For example, KEY_8 from 0 goes straight to
							// 3, and KEY_2 from 0 goes to -1 and wraps to 3.
							if((app.joyCnt & KEY_2) != 0){
								app.selCurSubPos --;
								if(app.gatya_event_flg != 0 && app.selCurSubPos == 2){
									app.selCurSubPos --;
								}
								if(app.gatya_event_flg != 0 && app.selCurSubPos == 1){
									app.selCurSubPos --;
								}
								if(app.selCurSubPos < 0){
									app.selCurSubPos = 3;
								}
							}else if((app.joyCnt & KEY_8) != 0){
								app.selCurSubPos ++;
								if(app.gatya_event_flg != 0 && app.selCurSubPos == 1){
									app.selCurSubPos ++;
								}
								if(app.gatya_event_flg != 0 && app.selCurSubPos == 2){
									app.selCurSubPos ++;
								}
								if(app.selCurSubPos >= 4){
									app.selCurSubPos = 0;
								}
								
							}
							if(i != app.selCurSubPos){
								// Moving onto position 3 from anywhere but 2 resets selBtl to its
								// first button.
								if(i != 2 && app.selCurSubPos == 3){
									app.selBtl = 0;
								}
								snd_req_sub(app, SE_CUR, 1);
							}
						}
					}
					
					k = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					if(k != 0){
						if(app.menu_flick_jump_idx >= 0){
							app.itemIdxSta = app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
					}
					
					// The button bar is requested only outside an event draw.
					if(app.gatya_event_flg == 0){
						requestDrawButtonKakinPointShop(app, 0);
						
					}
				}
				
			}else if(app.selGrp == 2){
				
				
				// In group 2, a touch release on either answer always sets iy, so one tap chooses
				// and confirms.
				if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0xC000) != 0)) {
					j = get_sc_key_idx( app.joyOldOffTrg & 0xC000 );
					if(app.selAsk != j){
						
						app.selAsk = (short)j;
					}
					iy = 1;
				}
				
				if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
					snd_req_sub(app, SE_DEC, 1);
					
					returnPhasePointShop(app);
					
				}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
					snd_req_sub(app, SE_DEC, 1);
					
					// A nonzero answer starts the point request and passes memoPhaseKakinShop. An
					// answer of 0, like back, calls returnPhasePointShop.
					if(app.selAsk != 0){
						requestGoKakinPointThread(app, app.selGrp, memoPhaseKakinShop);
					}else{
						returnPhasePointShop(app);
					}
				}else if((app.joyOldOffTrg & (KEY_DOWN | KEY_UP)) != 0) {
					snd_req_sub(app, SE_CUR, 1);
					
					app.selAsk = (short)((app.selAsk + 1) & 1);
				}
				
			}else if(app.selGrp == 3){
				
				
				// Group 3 follows group 2, but back and an answer of 0 return to the group list
				// directly, and the request passes -1.
				if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0xC000) != 0)) {
					j = get_sc_key_idx( app.joyOldOffTrg & 0xC000 );
					if(app.selAsk != j){
						
						app.selAsk = (short)j;
					}
					iy = 1;
				}
				
				if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
					snd_req_sub(app, SE_DEC, 1);
					
					
					app.selSys = 0;
					app.sftKeyChg = 4;
					
				}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
					snd_req_sub(app, SE_DEC, 1);
					
					if(app.selAsk != 0){
						requestGoKakinPointThread(app, app.selGrp, -1);
					}else{
						
						
						app.selSys = 0;
						app.sftKeyChg = 4;
					}
				}else if((app.joyTrg & (KEY_DOWN | KEY_UP)) != 0) {
					snd_req_sub(app, SE_CUR, 1);
					
					app.selAsk = (short)((app.selAsk + 1) & 1);
				}
				
			}else if(app.selGrp == 4){
				
				
				// A nonzero return from web_view_ctrl means the view has closed, so control goes
				// back to the group list.
				j = web_view_ctrl(app);
				if(j != 0){
					snd_req_sub(app, SE_DEC, 1);
					
					app.selSys = 0;
					app.sftKeyChg = 4;
				}
				
			}else if(app.selGrp == 5){
				
				
				// Group 5 is a two-answer prompt, answered by tap or by KEY_2/KEY_8.
				if((app.joyCnt & (0x4C9)) == 0 && ((app.joyOldOffTrg & 0xC000) != 0)) {
					j = get_sc_key_idx( app.joyOldOffTrg & 0xC000 );
					if(app.selAsk != j){
						
						app.selAsk = (short)j;
						snd_req_sub(app, SE_CUR, 1);
					}else{
						iy = 1;
					}
				}
				
				if ((app.joyTrg & (KEY_FIRE2 | KEY_RET)) != 0) {
					snd_req_sub(app, SE_DEC, 1);
					
					
					// With no title jump, back either writes the 437/438 pair when scr_hensu[438]
					// is 9, or returns to the group list. After a title jump, the saved game phase
					// and bgm are restored, the soft keys are cleared and the menu background
					// effect is stopped, with a 2-call wait.
					if(app.title_jump == 0){
						
						
						if(app.scr_hensu[438] == 9) {
							
							app.scr_hensu[437] = 1;
							app.scr_hensu[438] = 0;						
							
						} else {
							
							app.selSys = 0;
							app.sftKeyChg = 4;
						}					
					}else{
						app.title_jump = 0;
						
						app.gamPha = app.bk_gamPha;
						
						bgm_req(app, app.bk_bgm);
						
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
						
						
						menu_bk_efe_stop(app);
						app.menu_bk_efe_wait = 2;
						app.not_flip_cnt = 2;
					}
					
				}else if ((app.joyTrg & (KEY_FIRE1 | KEY_SC_TCH)) != 0 || iy != 0) {
					snd_req_sub(app, SE_DEC, 1);
					
					// Answer 0 starts the save via kakin_menu_save_init, or after a title jump
					// calls review_jump_set and restores phase and bgm. Answer 1 matches back but
					// leaves the background effect running.
					if(app.selAsk == 0){
						if(app.title_jump == 0){
							kakin_menu_save_init(app, 0);
						}else{
							
							
							review_jump_set(app);
							
							app.title_jump = 0;
							
							app.gamPha = app.bk_gamPha;
							
							bgm_req(app, app.bk_bgm);
							
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}else{
						if(app.title_jump == 0){
							
							
							if(app.scr_hensu[438] == 9) {
								
								app.scr_hensu[437] = 1;
								app.scr_hensu[438] = 0;						
								
							} else {
								
								app.selSys = 0;
								app.sftKeyChg = 4;
							}
						}else{
							app.title_jump = 0;
							
							app.gamPha = app.bk_gamPha;
							
							bgm_req(app, app.bk_bgm);
							
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}
				}else if((app.joyTrg & (KEY_2 | KEY_8)) != 0) {
					snd_req_sub(app, SE_CUR, 1);
					app.selAsk = (short)((app.selAsk + 1) & 1);
				}
			}
		}
		
		// Releases the lock taken by checkLockJoy at the start.
		returnLockJoy(app);
		
		
	}
	
}
