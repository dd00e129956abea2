/*
 * Handles one frame of input for a weapon customization menu and keeps the menu's state in fields
 * of the GameLib object. app.selEqu picks the stage: 0 chooses a tab (selGrp) and a character, and
 * 1 chooses an owned item. From there, selGrp 0 leads to a list where other items are marked to
 * feed experience and slot levels into the chosen one. selGrp 1 leads to a list where one item
 * passes slot parameters into it, and selGrp 2 instead toggles weapon parameter 14, which the
 * lists treat as a lock. Within each list, app.selSys steps through browsing (0), a yes/no prompt
 * driven by selAsk, and result screens that end in custom_end. custom_all_active_chk reports
 * whether every unlocked item is already marked.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	/// <summary>
	/// wep_para_use_tbl lists the filter values cycled by the filter button. wep_atk_upper_idx2 is
	/// searched with Array.FindIndex when experience is scaled.
	/// </summary>
	private int[]	wep_para_use_tbl;
	private byte[]	wep_atk_upper_idx2;

	private void 	menu_custom_ctrl( GameLib app ){
		int			i, j, k, l, m, n, o, p, q, r;
		int			scroll_set_flag = 0;

		// The base is picked by scr_hensu[430 + show_chr] and subtracted from m and n before the
		// lookup in wep_atk_upper_idx2; for example, with base 120 and m = 125, the lookup
		// searches for 5.
		int[]	wep_atk_upper_idx = new int[]	{ 100, 120, 140, 160 };		

		if( app.selEqu == 0){		//武器、防具選択
			// Touch releases are read only when app.joyCnt has none of the bits in 1225 set, so
			// held input takes priority over touches.
			if( ( app.joyCnt & 1225L ) == 0 ){
				if( ( app.joyTrg & 114688L ) > 0 ){	//ページカーソル操作
					
					i = get_sc_key_idx( app.joyTrg & 114688L );
					if( i != app.selGrp ){
						snd_req_sub( app, 23, 1 );
						app.selGrp = i;
					}

					// Tab 2 always uses six entries for the character selector, while the other
					// tabs use player_max.
					if( app.selGrp != 2 ){
						sel_ctrl_init( app, 1, app.show_chr, app.player_max );	
					} else {
						sel_ctrl_init( app, 1, app.show_chr, 6 );	
					}

				} else if( ( app.joyOldOffTrg & 4063232L ) > 0 ){	//ドット移動
					
					app.show_chr = (sbyte)(get_sc_key_idx( app.joyOldOffTrg & 4063232L ) - 3);
					app.selOptSta = 1;
					scroll_set_flag = 1;

				}
			}

			// selOptSta 0 means the tab row has focus, and 1 means the character row has focus.
			if( app.selOptSta == 0 ){

				// From the tab row these bits move focus down to the character row; they do not
				// leave the menu.
				if( (app.joyCnt & 9L ) > 0 ){		//戻る
					snd_req_sub( app, 23, 1 );
					app.selOptSta = 1;
				} else if( ( app.joyCnt & 128L ) > 0 ){			//左タブ
					snd_req_sub( app, 23, 1 );
					app.selGrp--;
					// Tabs wrap across the three groups: 0 minus one gives 2, and 2 plus one gives
					// 0.
					if( app.selGrp < 0 ){
						app.selGrp = 2;
					}

					if( app.selGrp != 2 ){
						sel_ctrl_init( app, 1, app.show_chr, app.player_max );	
					} else {
						sel_ctrl_init( app, 1, app.show_chr, 6 );	
					}
					
				} else if( ( app.joyCnt & 64L ) > 0 ){			//右タブ
					snd_req_sub( app, 23, 1 );
					app.selGrp++;
					if( app.selGrp >= 3 ){
						app.selGrp = 0;
					}

					if( app.selGrp != 2 ){
						sel_ctrl_init( app, 1, app.show_chr, app.player_max );	
					} else {
						sel_ctrl_init( app, 1, app.show_chr, 6 );	
					}
				}	

			} else {
				if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0 ){				//キャラ選択時はオプションジャンプ
					snd_req_sub( app, 24, 1 );
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.selEqu = 1;
					app.selSys = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.lock_ani_wep_idx = -1;
					app.lock_ani_time = 0;

					if( app.selGrp != 2 ){
						wep_list_set( app, app.scr_hensu[ 430 + (int)app.show_chr ] );	
					} else {
						wep_list_set( app, (int)app.show_chr );
					}

				} else {
					// The back bits return focus to the tabs only when sel_ctrl left the character
					// unchanged, so a press that moved the cursor is not also read as back.
					scroll_set_flag = app.show_chr;
					app.show_chr = (sbyte)sel_ctrl( app );
					if( scroll_set_flag == app.show_chr  ){
						if( ( app.joyCnt & 9L ) > 0 ){		//戻る
							snd_req_sub( app, 23, 1 );
							app.selOptSta = 0;
						}
					}
				}
			}

		} else if( app.selEqu == 1){		//アイテム選択

			// i becomes the first index of the last six-item page: 14 items give 12, and 12 items
			// give 12, reduced to 6 because that page would be empty. With 0 items it becomes -6.
			i = (int)(app.have_item_list_max / 6) * 6;
			if( i == app.have_item_list_max ){
				i -= 6;
			}

			// j is 0 when no flick is active. 2 and 3 request a jump to the first or last page,
			// and any other value blocks list input this frame.
			j = menu_flick_chk( app, app.itemIdxSta, i );
			if( j == 0 ){
				// Page tabs: with 14 items, (14+6-1)/6 gives 3 pages. A positive result is the
				// touched page plus one.
				j = page_window_touch_ctrl( app, 480, 174,
					28, 36, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6 );

				if( j > 0 ){
				
					if( j - 1 != app.itemIdxSta / 6 ){
						snd_req_sub( app, 24, 1 );
						menu_flick_set( app, j - 1, app.itemIdxSta, 6, 0 );
					} else {
						// Touching the page already shown only resets the touch state; no flick
						// starts.
						page_window_touch_init( app );
					}

				}

			} else if(  j == 2 ){
				
				menu_flick_set( app, 0, app.itemIdxSta, 6, 1 );
			
			} else if( j == 3 ){
				
				menu_flick_set( app, (i / 6), app.itemIdxSta, 6, 1 );
			
			}

				
			if( j == 0){

				if( app.have_item_list_max > 0 ){

					if( ( app.joyCnt & 1225L ) == 0 ){
						if( ( app.joyOldOffTrg & 1032192L ) > 0 ){		
							
							// A touch on a cell selects it, and a second touch on the already
							// selected cell confirms it through scroll_set_flag.
							i = get_sc_key_idx( app.joyOldOffTrg & 1032192L ) + app.itemIdxSta;

							if( app.itemIdx != i ){
								snd_req_sub( app, 23, 1 );
								app.itemIdx = i;
							} else {
								scroll_set_flag = 1;
							}

						}
						
					}
				
					if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0 ){
						snd_req_sub( app, 24, 1 );
						if( app.selGrp != 2 ){
							app.menu_csr = 0;
							app.menu_idx_start = 0;
							app.selEqu = 2;
							app.selOpt = 0;
							app.selUse = 0;
							// Selection totals start at zero. The later toggle code adds and
							// subtracts against these values, so they must be cleared on every
							// entry.
							app.shop_all_price = 0;
							app.custom_add_exp = 0;
							app.custom_sub_exp = 0;
							app.custom_base_exp = 0;
							app.custom_base_lv = (short)0;
							for( i = 0 ; i < 4 ; i++ ){
								app.slot_param_lv[i] = 0;
							}

							if( app.selGrp == 0 ){

							
								app.menu_csr = 0;
								app.menu_idx_start = 0;
								wep_list_set2( app, app.scr_hensu[ 430 + (int)app.show_chr], app.have_item_list[ app.itemIdx ], -1 );

								// Item ids of 180 and up read their weapon index from the 1855
								// table. Lower ids keep it in the high byte of their 1860 entry,
								// so an entry of 0x0A14 gives index 10.
								if( app.have_item_list[ app.itemIdx ] >= 180 ){
									q = (int)app.scr_hensu[ 1855 +  ( app.have_item_list[ app.itemIdx ] - 180 )];
								} else {
									q = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.have_item_list[ app.itemIdx ]) ] >> 8 & 0x00ff);
								}
								app.custom_base_exp = get_wep_param( app, q, 0 );
								app.custom_base_lv = (short)get_wep_param( app, q, 1 );

								// Element 0 is cleared here as well, so it is zero even when
								// mnuMax is 0 and the loop does not run.
								app.shop_price_list[0] = 0;
								app.shop_buy_num_list[0] = 0;
								app.custom_exp_list[0] = 0;
								app.custom_add_lv = 0;
								for( i = 0 ; i < app.mnuMax ; i++ ){
									app.shop_price_list[i] = 0;
									app.shop_buy_num_list[i] = 0;
									app.custom_exp_list[i] = 0;
								
									if( app.shop_item_list[ i ] >= 180 ){
										k = (int)app.scr_hensu[ 1855 +  ( app.shop_item_list[ i ] - 180 )];
										m = (int)app.scr_hensu[ 675 +  ( app.shop_item_list[ i ] - 180 )];
									} else {
										// For low ids, m is the low byte plus 100, so the 0x0A14
										// entry gives 0x14 + 100 = 120. High ids read m from the
										// 675 table instead.
										k = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ i ]) ] >> 8 & 0x00ff);
										m = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ i ]) ] & 0x00ff) + 100;

									}

									// j is the material's parameter 1, the same parameter read as
									// custom_base_lv. A negative value skips the experience entry,
									// which then stays 0.
									j = get_wep_param( app, k, 1 );
									if( j >= 0 ){
										if( app.have_item_list[ app.itemIdx ] >= 180 ){
											n = (int)app.scr_hensu[ 675 +  ( app.have_item_list[ app.itemIdx ] - 180 )];
										} else {
											n = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.have_item_list[ app.itemIdx ]) ] & 0x00ff) + 100;
										}
										// Array.FindIndex gives -1 when the value is absent, and
										// that -1 still feeds the difference. wep_atk_upper_idx
										// has four entries, so scr_hensu[430 + show_chr] must be
										// 0..3 here.
										p = Array.FindIndex( wep_atk_upper_idx2, b => b == m - wep_atk_upper_idx[ app.scr_hensu[ 430 + (int)app.show_chr] ] );
										r = Array.FindIndex( wep_atk_upper_idx2, b => b == n - wep_atk_upper_idx[ app.scr_hensu[ 430 + (int)app.show_chr]] );
									
										// l is the distance between the material's and the
										// target's positions in wep_atk_upper_idx2. Either sign
										// costs 3 percent per step; for example, 700 base
										// experience with l = 2 or l = -2 gives 700*94/100 = 658.
										l = r - p;
										if( l > 0 ){
											app.custom_exp_list[i] = ((j + 1) * get_have_wep_next_exp( app, (int)(app.shop_item_list[ i ]) ) * 70 / 100) * (100 - (l * 3) ) / 100;
										} else if( l < 0 ){
											app.custom_exp_list[i] = ((j + 1) * get_have_wep_next_exp( app, (int)(app.shop_item_list[ i ]) ) * 70 / 100) * (100 + (l * 3 )) / 100;
										} else {
											app.custom_exp_list[i] = (j + 1) * get_have_wep_next_exp( app, (int)(app.shop_item_list[ i ])) * 70 / 100;
										
										}
										// A large distance can drive the product to zero or below,
										// so every material is worth at least 1 experience.
										if( app.custom_exp_list[i] <= 0 ){
											app.custom_exp_list[ i ] = 1;
										}
									}

									// For each of the target's four slot values, the material's
									// matching parameter, if it is 5 or more, adds o/5 in byte j
									// of l. For example, o = 17 in slot 1 adds 3 << 8.
									l = 0;
									for( j = 0 ; j < 4 ; j++ ){
										m = get_wep_param( app, q, 10 + j );
										n = chk_have_wep_slot_pos( app, app.shop_item_list[ i ], m );
										if( n >= 0 ){
											o = get_wep_param( app, k, 2 + n );
											if( o >= 5 ){
												l |= (((o / 5) & 0x00ff) << (8 * j) );
											}
										}

									}


									if( l != 0 ){
										// shop_price_list is reused here to hold the packed
										// per-slot levels that a marked material adds to
										// slot_param_lv.
										app.shop_price_list[ i ] = l;
									}	
								}

							} else {
				
								app.menu_csr = 0;
								app.menu_idx_start = 0;
								wep_list_set2( app, app.scr_hensu[ 430 + (int)app.show_chr], app.have_item_list[ app.itemIdx ], 0 );
							}

						} else {

							if( app.have_item_list[ app.itemIdx ] >= 180 ){
								i = (int)app.scr_hensu[ 1855 +  ( app.have_item_list[ app.itemIdx ] - 180 )];
							} else {
								i = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.have_item_list[ app.itemIdx ]) ] >> 8 & 0x00ff);

							}

							// (x + 1) & 1 flips parameter 14 between 0 and 1.
							set_wep_param( app, i, 14, ( get_wep_param( app, i, 14) + 1 ) & 1 );
							app.lock_ani_wep_idx = (short)i;
							app.lock_ani_time = 4;
						}

					} else {

						i = app.itemIdx;
						item_csr_ctrl3( app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );

						if( i == app.itemIdx ){
							if( ( app.joyCnt & 1L ) > 0 ){
								snd_req_sub( app, 23, 1 );
								// When the cursor did not move, these bits jump six places ahead
								// minus one row, stepping back by two to stay in the same column.
								// For example, index 7 with 9 items gives 11, then 9, then 7.
								app.itemIdx = app.itemIdx + 6 - 2;
								while( app.itemIdx >= app.have_item_list_max ){
									app.itemIdx -= 2;
								}
							} else if( ( app.joyCnt & 8L ) > 0 ){
								snd_req_sub( app, 23, 1 );
								// These bits return to the page's top row and keep the column from
								// the low bit.
								app.itemIdx = app.itemIdxSta + (app.itemIdx & 1);


							}
						}

					}

				}
			}

			i = app.itemIdxSta;
			// The page flick advances every frame. The cursor either follows a pending jump target
			// or shifts by the same amount as the page start, and is then clamped to the last
			// item.
			j = menu_flick_ctrl( app, ref app.itemIdxSta, 6 );
			if( j != 0 ){
				if( app.menu_flick_jump_idx >= 0 ){
					// A jump target of -1 means none is pending. Resetting both values after use
					// stops the jump from repeating on the next frame.
					app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
					if( app.menu_flick_jump_csr >= 0 ){
						app.itemIdx = app.menu_flick_jump_csr;
					}

					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
				} else {
					app.itemIdx += app.itemIdxSta - i;
				}

				if( app.itemIdx >= app.have_item_list_max ){
					app.itemIdx = app.have_item_list_max - 1;
				}
			}	
				

		} else if( app.selGrp == 0 ){	//カスタム
			
			if( app.selSys == 0 ){
				i = (int)(app.mnuMax / 6) * 6;
				if( i == app.mnuMax ){
					i -= 6;
				}

				j = menu_flick_chk( app, app.menu_idx_start, i );
				if( j == 0 ){
					j = page_window_touch_ctrl( app, 480, 174,
						28, 36, (app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6 );

					if( j > 0 ){
					
						if( j - 1 != app.menu_idx_start / 6 ){
							snd_req_sub( app, 24, 1 );
							menu_flick_set( app, j - 1, app.menu_idx_start, 6, 0 );
						} else {
							page_window_touch_init( app );
						}

					}

				} else if(  j == 2 ){
				
					menu_flick_set( app, 0, app.menu_idx_start, 6, 1 );
				
				} else if( j == 3 ){
				
					menu_flick_set( app, (i / 6), app.menu_idx_start, 6, 1 );
				
				}

				
				if( j == 0){

					if( app.mnuMax > 0 ){

						if( ( app.joyCnt & 1225L ) == 0 ){
							if( ( app.joyOldOffTrg & 1032192L ) > 0 ){		
								
								i = get_sc_key_idx( app.joyOldOffTrg & 1032192L ) + app.menu_idx_start;

								if( app.menu_csr != i ){
									snd_req_sub( app, 23, 1 );
									app.menu_csr = i;
								} else {
									scroll_set_flag = 1;
								}
								app.selOpt = 0;

							} else if( ( app.joyOldOffTrg & 7340032L ) > 0 ){		
								
								app.selOpt = 1;
								// The three buttons below the list map to selOdr 0–2 by
								// subtracting 6 from the touch index. Touching a button confirms
								// it at once.
								app.selOdr = get_sc_key_idx(  app.joyOldOffTrg & 7340032L ) - 6;
								scroll_set_flag = 1;
			
							}
						
						}
					
						if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0 ){						

							// selOpt 0 toggles the item under the cursor. Otherwise selOdr picks a
							// button: 0 confirms when at least one item is marked, 1 marks all
							// unlocked items, and 2 clears every mark.
							if( app.selOpt == 0 ){
								if( app.shop_item_list[ app.menu_csr ] >= 180 ){
									j = (int)app.scr_hensu[ 1855 +  ( app.shop_item_list[ app.menu_csr ] - 180 )];
								} else {
									j = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ app.menu_csr ]) ] >> 8 & 0x00ff);
								}

								// Locked materials cannot be marked.
								if( get_wep_param( app, j,  14 ) == 0 ){	//ロック判定
										
									snd_req_sub( app, 24, 1 );
									// shop_buy_num_list holds 0 or 1 as a mark, and shop_all_price
									// counts the marks. Each toggle adds or removes the item's
									// packed slot bytes and its experience.
									app.shop_buy_num_list[ app.menu_csr ] = (short)((app.shop_buy_num_list[ app.menu_csr ] + 1) & 1);
									if( app.shop_buy_num_list[ app.menu_csr ] == 0 ){
										app.shop_all_price--;
										for( i = 0 ; i < 4 ; i++ ){
											j = ((app.shop_price_list[ app.menu_csr ] >> (8 * i)) & 0x00ff);
											if( j > 0 ){
												app.slot_param_lv[i] -= (short)( j );

											}
										}
										app.custom_add_exp -= app.custom_exp_list[ app.menu_csr ];
									} else {
										app.shop_all_price++;
										for( i = 0 ; i < 4 ; i++ ){
											j = ((app.shop_price_list[ app.menu_csr ] >> (8 * i)) & 0x00ff);
											if( j > 0 ){
												app.slot_param_lv[i] += (short)( j );

											}
										}
										app.custom_add_exp += app.custom_exp_list[ app.menu_csr ];
										
									}

									// This recomputes levels from scratch. While the total
									// experience covers the next requirement and the level stays
									// under 999, the requirement is consumed and one level is
									// added. For example, 50 base plus 300 added, against
									// requirements of 100 and then 150, gives two levels with 350
									// consumed.
									app.custom_add_lv = 0;
									app.custom_sub_exp = 0;
									if( app.custom_add_exp > 0 ){
										o = get_have_wep_next_exp( app, (int)(app.have_item_list[ app.itemIdx ]) );
										for( ; ; ){
											if( app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= o
										  	 && app.custom_base_lv + app.custom_add_lv < 999 ){
												app.custom_sub_exp += o;
												app.custom_add_lv++;
												o = get_have_wep_next_exp( app, (int)(app.have_item_list[ app.itemIdx ]), app.custom_add_lv );
											} else {
												break;
											}
										}
									}

								}

							}  else if( app.selOdr == 0 && app.shop_all_price > 0 ){
								snd_req_sub( app, 24, 1 );
								app.selSys = 1;
								app.selAsk = 1;

							} else if( app.selOdr == 1 
								&& custom_all_active_chk( app ) == 0 ){
								
								snd_req_sub( app, 24, 1 );
								app.shop_all_price = 0;
								app.custom_add_exp = 0;
								for( i = 0 ; i < 4 ; i++ ){
									app.slot_param_lv[i] = 0;
								}


								// Only unlocked items are marked, so their count ends equal to
								// shop_all_price, which makes custom_all_active_chk return 1
								// afterwards.
								for( i = 0 ; i < app.mnuMax ; i++ ){
									if( app.shop_item_list[ i ] >= 180 ){
										j = (int)app.scr_hensu[ 1855 +  ( app.shop_item_list[ i ] - 180 )];
									} else {
										j = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ i ]) ] >> 8 & 0x00ff);
									}

									if( get_wep_param( app, j,  14 ) == 0 ){	//ロック判定
										app.shop_all_price++;
										app.shop_buy_num_list[ i ] = 1;
										for( j = 0 ; j < 4 ; j++ ){
											k = ((app.shop_price_list[ i ] >> (8 * j)) & 0x00ff);
											if( k > 0 ){
												app.slot_param_lv[j] += (short)( k );

											}
										}
										app.custom_add_exp += app.custom_exp_list[ i ];
									}


								}

								app.custom_add_lv = 0;
								app.custom_sub_exp = 0;
								if( app.custom_add_exp > 0 ){
									o = get_have_wep_next_exp( app, (int)(app.have_item_list[ app.itemIdx ]) );
									for( ; ; ){
										if( app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= o
									  	 && app.custom_base_lv + app.custom_add_lv < 999 ){
											app.custom_sub_exp += o;
											app.custom_add_lv++;
											o = get_have_wep_next_exp( app, (int)(app.have_item_list[ app.itemIdx ]), app.custom_add_lv );
										} else {
											break;
										}
									}
								}
							} else if( app.selOdr == 2 && app.shop_all_price > 0 ){
								snd_req_sub( app, 24, 1 );
								// Clearing reverses each marked item's contribution one at a time
								// instead of zeroing the totals, so custom_base values stay
								// intact.
								for( k = 0 ; k < app.mnuMax ; k++ ){
									if( app.shop_buy_num_list[ k ] != 0 ){	
										app.shop_all_price--;
										app.shop_buy_num_list[ k ] = 0;
										for( i = 0 ; i < 4 ; i++ ){
											j = ((app.shop_price_list[ k ] >> (8 * i)) & 0x00ff);
											if( j > 0 ){
												app.slot_param_lv[i] -= (short)( j );

											}
										}
										app.custom_add_exp -= app.custom_exp_list[ k ];
									}
								}

								app.custom_add_lv = 0;
								app.custom_sub_exp = 0;
								if( app.custom_add_exp > 0 ){
									o = get_have_wep_next_exp( app, (int)(app.have_item_list[ app.itemIdx ]) );
									for( ; ; ){
										if( app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= o
									  	 && app.custom_base_lv + app.custom_add_lv < 999 ){
											app.custom_sub_exp += o;
											app.custom_add_lv++;
											o = get_have_wep_next_exp( app, (int)(app.have_item_list[ app.itemIdx ]), app.custom_add_lv );
										} else {
											break;
										}
									}
								}

							}

						
							// After a touch on a button, focus returns to the list.
							if( ( app.joyOldOffTrg & 7340032L ) > 0 ){		
								
								app.selOpt = 0;
							}

						} else {


							if( app.selOpt == 0 ){

								i = app.menu_csr;
								item_csr_ctrl3( app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start );
			
			
								// The back bits, when the cursor did not move, switch focus from
								// the list to the button row.
								if( ( app.joyCnt & 9L ) > 0 && i == app.menu_csr ){
									snd_req_sub( app, 23, 1 );
									app.selOpt = 1;
								}

							} else {


								if( ( app.joyCnt & 1L ) > 0 ){
									snd_req_sub( app, 23, 1 );
									// This moves to the bottom row of the page in the same column,
									// stepping up by two past the end. For example, a start of 6,
									// cursor 7 and 10 items give 11, then 9.
									app.menu_csr = app.menu_idx_start + 6 - 2 + (app.menu_csr % 2);
									while( app.menu_csr >= app.mnuMax ){
										app.menu_csr -= 2;
									}

									app.selOpt = 0;
							
								} else if( ( app.joyCnt & 8L ) > 0 ){
									snd_req_sub( app, 23, 1 );
									app.menu_csr = app.menu_idx_start + (app.menu_csr % 2);

									app.selOpt = 0;
								
								}  else if( ( app.joyCnt & 128L ) > 0 ){
									snd_req_sub( app, 23, 1 );
									// selOdr wraps across the three buttons.
									app.selOdr--;
									if( app.selOdr < 0 ){
										app.selOdr = 2;
									}

								} else if( ( app.joyCnt & 64L ) > 0 ){
									snd_req_sub( app, 23, 1 );
									app.selOdr++;
									if( app.selOdr > 2 ){
										app.selOdr = 0;

									}
								
								}
							}
						}
					}

				}

					
				i = app.menu_idx_start;
				j = menu_flick_ctrl( app, ref app.menu_idx_start, 6 );
				if( j != 0 ){
					if( app.menu_flick_jump_idx >= 0 ){
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						if( app.menu_flick_jump_csr >= 0 ){
							app.menu_csr = app.menu_flick_jump_csr;
						}

						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					} else {
						app.menu_csr += app.menu_idx_start - i;
					}

					if( app.menu_csr >= app.mnuMax ){
						app.menu_csr = app.mnuMax - 1;
					}
				}	


			} else if( app.selSys < 3 ){

				if( ( app.joyCnt & 1225L ) == 0 ){
					if( ( app.joyOldOffTrg & 50331648L ) > 0 ){
				
						// The two prompt buttons give selAsk 0 or 1 after subtracting 10. A touch
						// confirms at once.
						app.selAsk = get_sc_key_idx( app.joyOldOffTrg & 50331648L ) - 10;
						scroll_set_flag = 1;
					}					
				}
					
				if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0 ){

					snd_req_sub( app, 24, 1 );
					app.selSys = 0;
					// Only selAsk 1 goes on to the result stage, selSys 3. Any other answer
					// returns to the list.
					if( app.selAsk == 1 ){
						app.selSys = 3;
					} 

				} else if( ( app.joyCnt & 192L ) > 0 ){
				
					// Left or right toggles selAsk between 0 and 1.
					app.selAsk = (app.selAsk + 1) & 1;
					snd_req_sub( app, 23, 1 );
				
				}
			
			} else if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || ( app.joyOldOffTrg & 67108864L ) > 0 ){
				app.selSys = 0;
				snd_req_sub( app, 24, 1 );
				// selSys 3 waits for select or a touch before calling custom_end, then returns to
				// the list state.
				custom_end( app, 0 );
			}

		} else {
			// Handles the tab-1 list, where one item passes slot parameters to the target.
			if( app.selSys == 0 ){

				i = (int)(app.mnuMax / 6) * 6;
				if( i == app.mnuMax ){
					i -= 6;
				}

				j = menu_flick_chk( app, app.menu_idx_start, i );
				if( j == 0 ){
					j = page_window_touch_ctrl( app, 480, 174,
						28, 36, (app.mnuMax + 6 - 1) / 6, app.menu_idx_start / 6 );

					if( j > 0 ){
					
						if( j - 1 != app.menu_idx_start / 6 ){
							snd_req_sub( app, 24, 1 );
							menu_flick_set( app, j - 1, app.menu_idx_start, 6, 0 );
						} else {
							page_window_touch_init( app );
						}

					}

				} else if(  j == 2 ){
				
					menu_flick_set( app, 0, app.menu_idx_start, 6, 1 );
				
				} else if( j == 3 ){
				
					menu_flick_set( app, (i / 6), app.menu_idx_start, 6, 1 );
				
				}

				
				if( j == 0 ){

					if( ( app.joyCnt & 1225L ) == 0 ){
						if( ( app.joyOldOffTrg & 1032192L ) > 0 ){		
							
							i = get_sc_key_idx( app.joyOldOffTrg & 1032192L ) + app.menu_idx_start;

							if( app.menu_csr != i ){
								snd_req_sub( app, 23, 1 );
								app.menu_csr = i;
							} else {
								scroll_set_flag = 1;
							}
							app.selOpt = 0;

						} else if( app.selUse > 0 || app.mnuMax > 0 ){

							if( ( app.joyOldOffTrg & _KEY_DIR_6 ) > 0 ){		
								
								app.selOpt = 1;
								scroll_set_flag = 1;
			
							}

						}
					
					}
					
					if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0 ){

						if( app.selOpt == 0 ){

							if( app.mnuMax > 0 ){
								// Entry 9999 has no weapon index, so it skips the lookup and the
								// lock check.
								if( app.shop_item_list[ app.menu_csr ] != 9999 ){
									if( app.shop_item_list[ app.menu_csr ] >= 180 ){
										j = (int)app.scr_hensu[ 1855 +  ( app.shop_item_list[ app.menu_csr ] - 180 )];
									} else {
										j = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ app.menu_csr ]) ] >> 8 & 0x00ff);
									}
								} else {
									j = 0;
								}
							
								if( app.shop_item_list[ app.menu_csr ] == 9999 || get_wep_param( app, j,  14 ) == 0 ){
									snd_req_sub( app, 24, 1 );

									app.selSys = 2;
									app.selAsk = 1;

									// slot_param_lv is reused as a list of candidate slot indices,
									// with -1 marking unused entries.
									for( i = 0 ; i < 4 ; i++ ){
										app.slot_param_lv[i] = (short)-1;
									}

									if( app.have_item_list[ app.itemIdx ] >= 180 ){
										j = (int)app.scr_hensu[ 1855 +  ( app.have_item_list[ app.itemIdx ] - 180 )];
									} else {
										j = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.have_item_list[ app.itemIdx ]) ] >> 8 & 0x00ff);
									}
									// For entry 9999, a target with no slots goes to selSys 5.
									// More than one slot opens the chooser, selSys 6, with selPos
									// choices. Exactly one slot stays on the prompt, selSys 2,
									// with selItm 0.
									if( app.shop_item_list[ app.menu_csr ] == 9999 ){
										if( get_wep_slot_num( app, j ) == 0 ){
											app.selSys = 5;
										} else {
											i = get_wep_slot_num( app, j );
											if( i > 1 ){
												app.selSys = 6;
												app.selPos = (short)i;
											}
											app.selItm = 0;
											app.slot_param_lv[0] = (short)app.selItm;
											app.shop_all_price = app.selItm;
											
										}

									} else {	

										// A target with four slots goes to selSys 4 and skips the
										// candidate scan.
										if( get_wep_slot_num( app, j ) == 4 ){
											app.selSys = 4;

										} else {
											if( app.shop_item_list[ app.menu_csr ] >= 180 ){
												i = (int)app.scr_hensu[ 1855 +  ( app.shop_item_list[ app.menu_csr ] - 180 )];
											} else {
												i = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ app.menu_csr ]) ] >> 8 & 0x00ff);

											}
											l = 0;
											app.shop_all_price = -1;
											// k is the target's empty slot count. It limits how
											// many candidate slots are collected.
											k = get_wep_slot_num_empty( app, j );

											for( m = 0 ; m < 4 ; m++ ){
												j = get_wep_param( app, i, 10 + m );
												if( j > 0 && j != 22 ){		//空でない
											
													if( k > 0 && get_wep_param( app, i, 2 + m ) >= 30 && chk_have_wep_slot( app, app.have_item_list[ app.itemIdx ], j ) == false ){
														//獲得可能なら追加
														app.slot_param_lv[l++] = (short)m;
														k--;

													}
												}
											}

											app.shop_all_price = chk_have_wep_slot_pos( app, app.have_item_list[ app.itemIdx ], 0 );


											
										}

									}
								}

							}

						} else {
							snd_req_sub( app, 24, 1 );
							// selUse 0 means no filter, and 1..Length select
							// wep_para_use_tbl[selUse-1]. Entries 11 and 20 are stepped over, and
							// so is a 21 right after them. For example, from 1, if entry 1 is 11
							// and entry 2 is 21, selUse ends at 4.
							app.selUse++;
							if( app.selUse >= wep_para_use_tbl.Length + 1 ){
								app.selUse = 0;
							} else if( wep_para_use_tbl[ app.selUse - 1 ] == 11 || wep_para_use_tbl[ app.selUse - 1 ] == 20 ){
								app.selUse++;
								if( wep_para_use_tbl[ app.selUse - 1 ] == 21 ){
									app.selUse++;
								}
								if( app.selUse >= wep_para_use_tbl.Length + 1 ){
									app.selUse = 0;
								}
							}

							if( app.selUse == 0 ){
								i = 0;
							} else {
								i = wep_para_use_tbl[ app.selUse - 1 ];
							}
							// Changing the filter rebuilds the list and puts the cursor at the
							// top.
							app.menu_csr = 0;
							app.menu_idx_start = 0;
							wep_list_set2( app, app.scr_hensu[ 430 + (int)app.show_chr], app.have_item_list[ app.itemIdx ], i );

						}
					} else {
						if( app.selOpt == 0 ){

							i = app.menu_csr;
							item_csr_ctrl3( app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start );

							// With an empty list, the back bits do not move focus to the filter
							// button.
							if( app.mnuMax > 0 && ( app.joyCnt & 9L ) > 0 && i == app.menu_csr ){
								snd_req_sub( app, 23, 1 );
								app.selOpt = 1;
							}

						} else if( app.mnuMax > 0 ) {

							if( ( app.joyCnt & 1L ) > 0 ){
								snd_req_sub( app, 23, 1 );
								app.menu_csr = app.menu_idx_start + 6 - 2 + (app.menu_csr % 2);
								while( app.menu_csr >= app.mnuMax ){
									app.menu_csr -= 2;
								}
								app.selOpt = 0;									
							} else if( ( app.joyCnt & 8L ) > 0 ){
								snd_req_sub( app, 23, 1 );
								app.menu_csr = app.menu_idx_start + (app.menu_csr % 2);

								app.selOpt = 0;
							}

						}
					}
				}
				
				

				i = app.menu_idx_start;
				j = menu_flick_ctrl( app, ref app.menu_idx_start, 6 );
				if( j != 0 ){
					if( app.menu_flick_jump_idx >= 0 ){
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						if( app.menu_flick_jump_csr >= 0 ){
							app.menu_csr = app.menu_flick_jump_csr;
						}

						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					} else {
						app.menu_csr += app.menu_idx_start - i;
					}

					if( app.menu_csr >= app.mnuMax ){
						app.menu_csr = app.mnuMax - 1;
					}
				}	


			} else if( app.selSys < 3 || app.selSys == 7 ){

				if( ( app.joyCnt & 1225L ) == 0 ){
					if( ( app.joyOldOffTrg & 50331648L ) > 0 ){
				
						app.selAsk = get_sc_key_idx( app.joyOldOffTrg & 50331648L ) - 10;
						scroll_set_flag = 1;
					}					
				}

					
				if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0 ){

					snd_req_sub( app, 24, 1 );
					// Cancelling the prompt from selSys 7 returns to the slot chooser (6). The
					// other prompts return to the list.
					if( app.selSys == 7 ){
						app.selSys = 6;
					}  else {
						app.selSys = 0;
					}
					if( app.selAsk == 1 ){
						app.selSys = 3;
					}

				} else if( ( app.joyCnt & 192L ) > 0 ){
				
					app.selAsk = (app.selAsk + 1) & 1;
					snd_req_sub( app, 23, 1 );
				
				}
			

			} else if( app.selSys == 6 ){

				// j keeps the previous choice. A touch on the already chosen cell confirms it, and
				// a touch on another cell only selects it.
				j = app.selItm;
				if( ( app.joyCnt & 1225L ) == 0 ){
					if( ( app.joyOldOffTrg & 251658240L ) > 0 ){
				
						app.selItm = get_sc_key_idx( app.joyOldOffTrg & 251658240L ) - 10;
						if( j == app.selItm ){
							scroll_set_flag = 1;
						} else {
							snd_req_sub( app, 23, 1 );
						}
					}					
				}
				
				if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || scroll_set_flag != 0  ){

					snd_req_sub( app, 24, 1 );

					app.selSys = 7;
					app.selAsk = 1;
				

				} else if( ( app.joyCnt & 128L ) > 0 ){					
					app.selItm--;
					if( app.selItm < 0 ){
						// The chooser wraps: with selPos 3, selItm 0 minus one gives 2.
						app.selItm += app.selPos;
					} 
					snd_req_sub( app, 23, 1 );
				} else if( ( app.joyCnt & 64L ) > 0 ){
					app.selItm++;
					if( app.selItm >= app.selPos ){
						app.selItm = 0;
					}
					snd_req_sub( app, 23, 1 );
				}
				if( j != app.selItm ){
					app.slot_param_lv[0] = (short)app.selItm;
					app.shop_all_price = app.selItm;
				}

			} else if( ( app.joyTrg & _KEY_DIR_SELECT ) > 0 || ( app.joyOldOffTrg & 67108864L ) > 0 ){
				snd_req_sub( app, 24, 1 );
				// Only the result stage (3) finishes with custom_end and goes back to item
				// selection. The other stages only return to the list.
				if( app.selSys == 3 ){
					app.selEqu = 1;
					app.selOpt = 0;
					custom_end( app, 1 );
				}
				app.selSys = 0;

			}

		}
	}

	
	/// <summary>
	/// Counts the unlocked items (parameter 14 equal to 0) in the list. Returns 1 when that count
	/// equals shop_all_price, the number of marks, and 0 otherwise; with an empty list and no marks
	/// it returns 1.
	/// </summary>
	private int custom_all_active_chk( gameSystem.GameLib app ){
		int		i, j, k;
		int		f = 0;

		j = 0;
		for( i = 0 ; i < app.mnuMax ; i++ ){
			if( app.shop_item_list[ i ] >= 180 ){
				k = (int)app.scr_hensu[ 1855 +  ( app.shop_item_list[ i ] - 180 )];
			} else {
				k = (ushort)(app.scr_hensu[ 1860 + (ushort)(app.shop_item_list[ i ]) ] >> 8 & 0x00ff);
			}

			if( get_wep_param( app, k,  14 ) == 0 ){	//ロック判定
						
				j++;
			}


		}
		
		if( j == app.shop_all_price ){
			f = 1;
		}

		return f;

	}

}
