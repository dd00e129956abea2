/*
 * Runs two party menus: a tactics screen where a first set-all row or each member row gets one of
 * five tactics, and an equipment screen that shows and edits one member's slots at a time. Each
 * menu has a ctrl method that reads key and touch triggers from app and updates shared selection
 * fields such as selSys, selGrp, itemIdx, selEqu, selOptSta and mnuFlg, and a draw method that
 * renders from those same fields. Party order comes from scr_hensu[430..], per-member tactics from
 * scr_hensu[1174 + id], and the equipment screen's members from scr_hensu[1211..]. menu_soubi_init
 * must run before the equipment screen, because it registers that screen's ctrl, draw and return
 * handlers through add_menu.
 */
using UnityEngine;
using System;

public partial class gameSystem {

	// -------------------------------------------------------


	void	menu_tactics_ctrl(GameLib app) {
		int	i;
		int	oldSelSys = 0;
		// selSys_f records what a released touch on the row column did this frame: 0 nothing, 1
		// touched the row already selected (later treated as confirm), 2 moved the selection to
		// another row.
		int	selSys_f;

		selSys_f = 0;
		// Touches are read only once no select or direction key is held. The six key bits from
		// KEY_DIR_6 cover row 0 and up to five member rows, and subtracting 6 turns the released
		// key back into a row number.
		if( ( app.joyCnt & ( _KEY_DIR_SELECT | 128 | 64 | 8 | 1 ) ) == 0
				&& ( app.joyOldOffTrg & ( 0x3fL << KEY_DIR_6 ) ) != 0 ) {  
			oldSelSys = get_sc_key_idx( app.joyOldOffTrg & ( 0x3fL << KEY_DIR_6 ) ) - 6;
			if( app.selSys != oldSelSys ) {
				app.selSys = oldSelSys;
				// Re-seeds the row selector with player_max + 1 entries (set-all row plus one per
				// member) so later key moves start from the touched row.
				sel_ctrl_sub_init( app, 0, app.selSys, app.player_max + 1, 1, 1 );
				snd_req_sub( app, 23, 1 );
				selSys_f = 2;
			}
			else {
				selSys_f = 1;
			}
		}

		if( selSys_f == 2 ) {
			tactics_cur_init( app );
		}

		if( app.selGrp == 0 ) {
			// Row focus: confirming by key or by re-touching the selected row moves focus to the
			// tactic list. A touch that changed rows this frame never confirms.
			if( selSys_f != 2 && ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || selSys_f == 1 ) ) {
				snd_req_sub( app, 24, 1 );
				app.selGrp = 1;
				tactics_cur_init( app );
			}
			else if( selSys_f == 0 ) {
				i = app.selSys;
				app.selSys = sel_ctrl( app );
				if( i != app.selSys ) {
					// sel_ctrl wraps, so a move from row 0 to the last row with up (bit 1), or
					// from the last row to row 0 with down (bit 8), is caught here. It clears
					// selOptSta and sets selOpt instead of reloading the list cursor.
					if( i == 0 && app.selSys == app.player_max && ( app.joyTrg &   1 ) != 0
						|| i == app.player_max && app.selSys == 0 && ( app.joyTrg & 8 ) != 0 ) {

						app.selOptSta = 0;
						app.selOpt = 1;
					}
					else {
						tactics_cur_init( app );
					}
				}
			}
		}
		else {
			if( selSys_f == 0 ) {
				// List focus: five rows are visible; itemIdx is the highlighted tactic and
				// itemIdxSta the first visible one.
				app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 5, 0 );

				if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) {
					snd_req_sub( app, 24, 1 );
					// Row 0 writes the chosen tactic to every member in party order, and any other
					// row writes only its member. The store is indexed by member id from
					// scr_hensu[430 + row - 1], not by row, so a tactic follows the member if the
					// order changes.
					if( app.selSys == 0 ) {
						for( i = 0; i < app.player_max; i++ ) {
							int tairetu_idx = app.scr_hensu[ 430 + i ];
							app.scr_hensu[1174 + tairetu_idx] = (short)app.itemIdx;
						}
					}
					else {
						int tairetu_idx = app.scr_hensu[ 430 + app.selSys - 1 ];
						app.scr_hensu[1174 + tairetu_idx] = (short)app.itemIdx;
					}

					app.selGrp = 0;
				}
				else {
					// Without confirm, keys and drag scroll the list, and the drag button is
					// resynced to the current top row.
					item_csr_ctrl( app, 5, app.have_item_list_max, 1 );
					drag_button_idx_chk( 0, app.itemIdxSta );
				}
			}
		}
	}

	/// <summary>
	/// Draws the row column and tactic list from the state menu_tactics_ctrl leaves. The list is
	/// dimmed while the row column has focus.
	/// </summary>
	void	menu_tactics_draw(GameLib app) {
		int	i;
		int	idx;
		int	win_col;

		// Five tactics with three strings each: name, description, action-rate line. Tactic k
		// starts at index k * 3, and rows show only the name, so tactic 2 uses index 6.
		string	[]tactics_tbl = {
			"全力で戦え！",
			"スキルを多用し戦う。",
			"通常攻撃：○　スキル：◎　アイテム：×",

			"バランス重視で！",
			"攻守バランス良く戦う。",
			"通常攻撃：○　スキル：○　アイテム：○",

			"殴りに専念しろ！",
			"通常攻撃のみで戦う。",
			"通常攻撃：◎　スキル：×　アイテム：×",

			"体力に気をつけろ！",
			"ＨＰを良くみて、戦う。",
			"通常攻撃：△　スキル：○　アイテム：○",

			"防御に徹せよ！",
			"攻撃せず、防御・回復に徹する。",
			"通常攻撃：×　スキル：○　アイテム：○"
		};

		window_draw( app, 0, 530, 960, 110, 4, 2, 100 );
		party_stat_draw( app, -1, -1, 1, 0, 0, 1 );

		window_draw( app, 0, 00, 960, 78, 1, 0, 100 );
		window_draw( app, 20, 128, 916, 392, 32, 0, 100 );
		window_draw( app, 40, 11, 878, 56, 16, 0, 100 );
		window_draw( app, 26, 140, 266, 370, 8, 0, 100 );
		window_draw( app, 316, 140, 614, 370, 8, 0, 100 );

		int	cr_col = 100;

		// i = 0 is the set-all button. i ≥ 1 is a member row at y = 200 + (i - 1) * 78, so i = 3
		// sits at y = 356. Touch key KEY_DIR_6 + i matches the mask menu_tactics_ctrl reads.
		for( i = 0; i <= app.player_max; i++ ) {
			win_col = 0x200000 | 128;
			cr_col = 100;
			__setColor( app, 0xffffff );
			setShadowColor( app, 0 );

			// Highlight needs the row selected and selOptSta nonzero. Row 0 also takes its frame
			// value from icade_col_par_get when sys_save[31] is set.
			if( i == app.selSys && app.selOptSta != 0 ) {
				win_col |= 0x4000;
				if( app.selSys == 0 && app.sys_save[ 31 ] != 0 ) {
					cr_col = icade_col_par_get();
				}
				__setColor( app, 0xffff00 );
			}

			if( i == 0 ) {
				menu_button_draw( app, 62, 144, 0, 0, ( i != app.selSys || app.selOptSta == 0 ) ? 0 : 1, cr_col, KEY_DIR_6 + i, 0, "一括設定", 0, 0xffffff );
			}
			else {
				draw_win_cur_area( app, 30, 200 + ( i - 1 ) * 78, 258, 74, win_col, 0, cr_col, KEY_DIR_6 + i );
			}

			if (i == 0) {
				continue;
			}
			idx = app.scr_hensu[ 430 + ( i - 1 ) ];
			drawString_sub_key( app, get_chr_name( app, idx ), 44, 208 + ( i - 1 ) * 78, 8, KEY_DIR_6 + i );

			if( ( i == app.selSys && app.selOptSta != 0 ) == false ) {
				__setColor( app, 0x493324 );
			}
			// Tactic values must lie in 0–4 for this lookup to stay inside the table.
			drawString_sub_key( app, tactics_tbl[ app.scr_hensu[ 1174 + idx ] * 3 ], 44, 237 + ( i - 1 ) * 78,
				( i == app.selSys && app.selOptSta != 0 ) ? ( 4 ) : 0,
				KEY_DIR_6 + i
			);
		}

		__setColor( app, 0xffffff );
		setHutiColor( app, 0 );
		drawString_sub( app, "作戦を変更するキャラを選んでください。", 480, 16, 9 );
		drawString_sub( app, "行動率　◎：高い　〇：普通　△：低い　×：しない", 480, 40, 9 );

		// Rows are (4 * 16) + 4 = 68 pixels high with five visible. item_list_draw gets the same
		// sizes, so drag areas line up with drawn rows.
		drag_area_set( 0, 320, 148, 600, 440, 0, 0, 5, 1, 600, ( 4 * 16 ) + 4, 0, 72 );
		// While the row column has focus, the list gets -2 in place of -1 and is covered by a fill
		// whose alpha byte is 0x7f.
		int	item_idx = -1;

		if( app.selGrp == 0 ) {
			item_idx = -2;
		}

		item_list_draw( app, 320, 148 - 2, 600, ( 4 * 16 ) + 4, 0, 72, app.have_item_list, tactics_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, item_idx, 0, -1 );

		if( app.selGrp == 0 ) {
			fillRectRGB( 320, 148 - 2, 600, 360, 0x7f << 24, 0, 1 );
		}
	}

	/// <summary>
	/// Back action: from the list it returns focus to the row column. From the row column it
	/// leaves, setting selMnu to 6 and re-seeding a three-entry selector at row 1 before kill_menu.
	/// </summary>
	void	menu_tactics_ret(GameLib app) {
		if( app.selGrp != 0 ) {
			app.selGrp = 0;
			sel_ctrl_sub_init( app, 0, app.selSys, app.player_max + 1, 1, 1 );
		}
		else {
			app.selSys = 1;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 6;

			sel_ctrl_sub_init( app, 1, app.selSys, 3, 1, 1 );

			kill_menu( );
			
		}
	}
	
	/// <summary>
	/// Loads itemIdx with the selected row's tactic (0 for set-all) and scrolls the five-row window
	/// to show it. For example, itemIdx 7 with itemIdxSta 0 gives 7 - 5 + 1 = 3, and itemIdx 1 with
	/// itemIdxSta 3 gives 1. The drag button is then re-seeded from that top row.
	/// </summary>
	void	tactics_cur_init( GameLib app ) {
		int	idx;

		if( app.selSys == 0 ) {
			app.itemIdx = 0;
		}
		else {
			idx = app.scr_hensu[ 430 + app.selSys - 1 ];
			app.itemIdx = app.scr_hensu[ 1174 + idx ];
		}

		if( app.itemIdx >= app.itemIdxSta + 5 ) {
			app.itemIdxSta = app.itemIdx - 5 + 1;
		}
		else if( app.itemIdx < app.itemIdxSta ) {
			app.itemIdxSta = app.itemIdx;
		}

		drag_button_init( 0, 1, 524, 100, app.have_item_list_max, 5, 1, app.itemIdxSta );
	}

	/// <summary>
	/// Resets the equipment screen to the first shown member, with the weapon slot selected and
	/// focus in the slot grid, and loads that member's image and item list.
	/// </summary>
	void	menu_soubi_init(GameLib app) {
		int	i;
		int	add_cnt = 0;

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.show_equ_sel = 0;
		app.selEqu = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.selOptSta = 1;
		app.sub_cock_draw_cancel_flg = 1;
		menu_stat_img_set( app, app.scr_hensu[ 1211 + app.show_chr ] );
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		soubi_list_set( app, app.scr_hensu[ 1211 + app.show_chr ], app.selEqu );

		// The order is copied to keep_chr_narabi first. Each empty (-1) position gets the next id
		// from 5 up that btl_tairetu_idx_get2 accepts. A rejected id does not advance add_cnt, so
		// the next empty position retries it.
		for( i = 0; i < 6; i++ ) {
			app.keep_chr_narabi[i] = app.scr_hensu[ 430 + i ];
			if( app.scr_hensu[ 430 + i ] == -1 && btl_tairetu_idx_get2( app, 5 + add_cnt ) != -1 ) {
				app.scr_hensu[ 430 + i ] = (short)( 5 + add_cnt );
				add_cnt++;
			}
		}
		// Recounted because the fill may have added members.
		app.player_max = (sbyte)player_num_get( app );

		add_menu( new Delegate( menu_soubi_ctrl ), new Delegate( menu_soubi_draw ), new Delegate( menu_soubi_ret ) );
	}

	void	menu_soubi_ctrl(GameLib app) {
		int	touch_f;
		int	key_idx;
		int	chr_idx;
		int	key_f = 0;
		int	old_show_chr;
		// Grid moves: the row is selEqu (0 weapon, 1 armor, 2–4 cards, 5 and 6 the one-member and
		// all-members best-equip buttons), and the column is the direction (0 up, 1 down, 2 left,
		// 3 right). The value 7 leaves the grid. From armor (1), down gives 5.
		int	[,]cur_move_tbl = {
			{ 7, 1, 2, 2 },
			{ 0, 5, 3, 3 },
			{ 7, 3, 0, 0 },
			{ 2, 4, 1, 1 },
			{ 3, 7, 6, 5 },
			{ 1, 7, 4, 6 },
			{ 1, 7, 5, 4 }
		};

		old_show_chr = app.show_chr;
		// With neither 0x20000 (card-slot unlock prompt) nor 0x80000 (best-equip prompt) set, this
		// handles the grid and member switching; otherwise it drives the prompt. A set dialogFlg
		// blocks normal input.
		if( ( app.mnuFlg & ( 0x20000 | 0x80000 ) ) == 0 ) {
			if( app.dialogFlg == 0 ) {
				touch_f = 0;
				if( ( app.joyCnt & ( _KEY_DIR_SELECT | 128 | 64 | 8 | 1 ) ) == 0 ) {
					// A released touch on index 5 or more opens the best-equip prompt at once with
					// answer 0 preselected. A different slot only moves the cursor. The already
					// selected slot clears key_f and sets touch_f to 1, so it falls through as a
					// confirm.
					if( ( app.joyOldOffTrg & 0x1fc000 ) != 0 ) {
						key_idx = get_sc_key_idx( app.joyOldOffTrg & 0x1fc000 );
						key_f = 1;
						if( key_idx >= 5 ) {
							snd_req_sub( app, 24, 1 );
							app.selAsk = 1;
							app.selOdr = 0;
							app.selEqu = key_idx;
							app.mnuFlg |= 0x80000;
						}
						else if( app.selEqu != key_idx ) {
							app.selEqu = key_idx;
							snd_req_sub( app, 23, 1 );
						}
						else {
							touch_f = 1;
							key_f = 0;
						}
					}
					else if( ( app.joyTrg & 0x3f000000 ) != 0 ) {
						// Member tab touch: narabi_idx_get maps the tab back to a show_chr
						// position. Ids 5 and above have only the card slot, selEqu 2, so
						// selection is forced there. touch_f 2 lets the member-change handling
						// below run.
						key_idx = get_sc_key_idx( app.joyTrg & 0x3f000000 ) - 10;
						if( tairetu_narabi_idx_tbl[ app.show_chr ] != key_idx ) {
							app.show_chr = (sbyte)narabi_idx_get( app, key_idx );
							if( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] >= 5 ) {
								app.selEqu = 2;
							}
							touch_f = 2;
							app.selOptSta = 1;
						}
					}
				}

				if( key_f == 0 ) {
					// Member selection: left and right cycle show_chr over six positions with
					// wrap, skipping empty ids. From 0, left gives 5, or 4 if 5 is empty. Up
					// enters the grid at button 5 and down at the weapon slot, or at slot 2 for
					// ids 5 and above.
					if( app.selOptSta == 0 || touch_f == 2 ) {
						if( ( app.joyTrg & 128 ) != 0 ) {
							do {
								app.show_chr--;
								if( app.show_chr < 0 ) {
									app.show_chr += 6;
								}
							} while( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] == -1 );
						}
						else if( ( app.joyTrg & 64 ) != 0 ) {
							do {
								app.show_chr++;
								if( app.show_chr >= 6 ) {
									app.show_chr = 0;
								}
							} while( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] == -1 );
						}
						else if( ( app.joyTrg & 1 ) != 0 ) {
							snd_req_sub( app, 23, 1 );
							app.selOptSta = 1;
							app.selEqu = 5;
							if( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] >= 5 ) {
								app.selEqu = 2;
							}
						}
						else if( ( app.joyTrg & 8 ) != 0 ) {
							snd_req_sub( app, 23, 1 );
							app.selOptSta = 1;
							app.selEqu = 0;
							if( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] >= 5 ) {
								app.selEqu = 2;
							}
						}

						if( old_show_chr != app.show_chr ) {
							snd_req_sub( app, 23, 1 );
							if( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] >= 5 ) {
								app.selEqu = 2;
							}
						}
					}
					else if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || touch_f == 1 ) {
						// Slot 4 needs its unlock flag sys_save[135 + id]. Buttons open the
						// best-equip prompt and unlocked slots call menu_soubi_sub_init. A locked
						// slot opens the unlock prompt only if kakin_dat_get reports at least 200,
						// the amount deducted on acceptance; otherwise a dialog opens with
						// dialogFlg 2.
						if( app.selEqu != 4 || app.sys_save[ 135 + app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] ] != 0 ) {
							if( app.selEqu >= 5 ) {
								snd_req_sub( app, 24, 1 );
								app.selAsk = 1;
								app.selOdr = 0;
								app.mnuFlg |= 0x80000;
							}
							else {
								snd_req_sub( app, 24, 1 );
								menu_soubi_sub_init( app );
							}
						}
						else {
							snd_req_sub( app, 24, 1 );
							if( kakin_dat_get( app ) >= 200 ) {
								app.selAsk = 1;
								app.selOdr = 0;
								app.mnuFlg |= 0x20000;
							}
							else {
								app.dialogFlg = 2;
								dialog( app, "所持している魔精石が足りません！" );
							}
						}
					}
					else if( app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] < 5 ) {
						// Held keys in joyCnt are mapped to a cur_move_tbl column, and a result of
						// 7 hands focus back to member selection.
						key_idx = -1;
						if( ( app.joyCnt & 1 ) != 0 ) {
							key_idx = 0;
						}
						else if( ( app.joyCnt & 8 ) != 0 ) {
							key_idx = 1;
						}
						else if( ( app.joyCnt & 128 ) != 0 ) {
							key_idx = 2;
						}
						else if( ( app.joyCnt & 64 ) != 0 ) {
							key_idx = 3;
						}

						if( key_idx >= 0 ) {
							key_idx = cur_move_tbl[ app.selEqu, key_idx ];
							if( key_idx == 7 ) {
								snd_req_sub( app, 23, 1 );
								app.selOptSta = 0;
							}
							else if( key_idx != -1 ) {
								app.selEqu = key_idx;
								snd_req_sub( app, 23, 1 );
							}
						}
					}
					else if( ( app.joyCnt & ( 8 | 1 ) ) != 0 ) {
						snd_req_sub( app, 23, 1 );
						app.selOptSta = 0;
					}
				}
			}
		}
		else {
			// Prompt mode: selAsk 1 is the yes/no question and 2 the result message. With
			// touch_mode 0, touching the other answer only moves the choice; otherwise, or when
			// touching the current answer, it also confirms.
			touch_f = 0;
			if( ( app.joyCnt & ( _KEY_DIR_SELECT | 128 | 64 | 8 | 1 ) ) == 0 ) {
				if( app.selAsk == 1 ) {
					if( ( app.joyOldOffTrg & 0x600000 ) != 0 ) {
						key_idx = get_sc_key_idx( app.joyOldOffTrg & 0x600000 ) - 7;
						if( app.selOdr != key_idx ) {
							app.selOdr = key_idx;
							if( touch_mode == 0 ) {
								snd_req_sub( app, 23, 1 );
							}
							else {
								touch_f = 1;
							}
						}
						else {
							touch_f = 1;
						}
					}
				}
				else if( ( app.joyTrg & _KEY_DIR_9 ) != 0 ) {
					touch_f = 1;
				}
			}

			if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || ( app.joyOldOffTrg & _KEY_DIR_SOFT1 ) != 0 || touch_f != 0 ) {
				if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || touch_f != 0 ) {
					snd_req_sub( app, 24, 1 );
					if( app.selAsk == 1 ) {
						// selOdr 0 closes the prompt without acting. 1 performs the action and
						// switches to the result message.
						if( app.selOdr == 0 ) {
							app.mnuFlg &= ~( 0x20000 | 0x80000 );
						}
						else {
							if( ( app.mnuFlg & 0x20000 ) != 0 ) {
								// The flag is written before data_idx_save so the saved data
								// includes it, then 200 is deducted.
								app.sys_save[ 135 + app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ] ] = 1;
								data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
								kakin_dat_add( app, -200, 1 );
								analytics_send_idx( app, 73, 1L );
							}
							else if( app.selEqu == 5 ) {
								chr_idx = app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ];
								saikyou_soubi_set( app, chr_idx, 0 );
							}
							else {
								// selEqu 6 applies best equipment to every shown member with an id
								// below 5, skipping empty positions.
								for( key_idx = 0; key_idx < 6; key_idx++ ) {
									chr_idx = app.scr_hensu[ 1211 + key_idx ];
									if( chr_idx != -1 && chr_idx < 5 ) {
										saikyou_soubi_set( app, chr_idx, 0 );
									}
								}
							}
							app.selAsk = 2;
						}
					}
					else if( app.selAsk == 2 ) {
						app.mnuFlg &= ~( 0x20000 | 0x80000 );
						app.selAsk = 0;
						app.selOdr = 0;
					}
				}
				else if( ( app.joyOldOffTrg & _KEY_DIR_SOFT1 ) != 0 ) {
					// A released SOFT1 key closes either prompt at any stage without acting.
					snd_req_sub( app, 24, 1 );
					app.mnuFlg &= ~( 0x20000 | 0x80000 );
				}
				app.cptDrw |= 2;
			}
			else if( ( app.joyCnt & ( 128 | 64 ) ) != 0 && app.selAsk == 1 ) {
				snd_req_sub( app, 23, 1 );
				// (selOdr + 1) & 1 toggles between the two answers: 0 gives 1 and 1 gives 0.
				app.selOdr = ( app.selOdr + 1 ) & 1;
			}
		}
	}

	/// <summary>
	/// For ids below 5, draws five slot windows, two best-equip buttons and help text for the
	/// selected slot. For ids 5 and above, draws one card window. Prompts appear over a dimmed
	/// screen.
	/// </summary>
	void	menu_soubi_draw(GameLib app) {
		int	item_idx;
		int	win_flg;
		int	key_no;
		int	ofs = 0;
		int	i;
		int	alpha;
		int	str_flg;
		// chr indexes equipment through scr_hensu[soubi_idx_tbl[i] + chr] and unlock flags through
		// sys_save[135 + chr].
		int	chr = app.scr_hensu[ 1211 + tairetu_narabi_idx_tbl[ app.show_chr ] ];
		int	add_atk;
		int	x, y, w, hgt;
		string	msg, title;

		window_draw( app, 0, 0, 960, 78, 1, 0, 100 );
		window_draw( app, 44, 10, 872, 54, 16, 0, 100 );
		window_draw( app, 40, 100, 880, 420, 32, 0, 100 );
		if( chr < 5 ) {
			window_draw( app, 52, 182, 410, 330, 8, 0, 100 );
			window_draw( app, 496, 182, 410, 330, 8, 0, 100 );
		}
		window_draw( app, 40, 100, 880, 80, 2048, 0, 100 );
		window_draw( app, 0, 530, 960, 110, 4, 2, 100 );

		if( app.selEqu != 4 || app.sys_save[ 135 + chr ] != 0 ) {
			party_stat_draw( app, tairetu_narabi_idx_tbl[ app.show_chr ], tairetu_narabi_idx_tbl[ app.show_chr ], 2, KEY_DIR_10, 0, 1 );
		}
		else {
			menu_time_gold_draw( app, 126, 539, 0 );
			party_stat_draw( app, tairetu_narabi_idx_tbl[ app.show_chr ], tairetu_narabi_idx_tbl[ app.show_chr ], 0, KEY_DIR_10, 0, 1 );
		}

		if( chr < 5 ) {
			// Weapon sits at (57,188), armor at (57,342), and cards 1–3 at x 501 with y = 188 + (i
			// - 2) * 114, so card 3 is at y 416. i matches selEqu.
			for( i = 0; i < 5; i++ ) {
				win_flg = 128;
				if( i == 0 ) {
					x = 57;
					y = 188;
					w = 400;
					hgt = 146;
					win_flg |= 0x100000;
					title = "武　器";
				}
				else if( i == 1 ) {
					x = 57;
					y = 342;
					w = 400;
					hgt = 92;
					win_flg |= 0x200000;
					title = "防　具";
				}
				else {
					x = 501;
					y = 188 + ( i - 2 ) * 114;
					w = 400;
					hgt = 92;
					win_flg |= 0x400000;
					title = string.Format( "カード{0}", get_str_large_num( app, i - 2 + 1, 1 ) );
				}

				alpha = 100;
				str_flg = 0;
				__setColor( app, 0x493324 );
				setShadowColor( app, 0 );
				if( i == app.selEqu && app.selOptSta != 0 ) {
					str_flg = 4;
					win_flg |= 0x4000;
					__setColor( app, 0xffff00 );
					setHutiColor( app, 0 );
				}
				if( i == 4 && app.sys_save[ 135 + chr ] == 0 ) {
					alpha /= 2;
				}

				// Touch keys 14 + i are attached only while no prompt or dialog is open. The
				// returned offset shifts slot contents with the frame.
				if( ( app.mnuFlg & ( 0x20000 | 0x80000 ) ) == 0 && app.dialogFlg == 0 ) {
					ofs = draw_win_cur_area( app, x, y, w, hgt, win_flg, 0, alpha, 14 + i );
				}
				else {
					ofs = draw_win_cur_area( app, x, y, w, hgt, win_flg, 0, alpha, -1 );
				}
				x += ofs;
				y += ofs;

				item_idx = app.scr_hensu[ soubi_idx_tbl[i] + chr ];
				if( item_idx >= 0 ) {
					if( i == 0 ) {
						window_draw( app, x + 12, y + 38, 50, 50, USER_KEY_BUTTON_MAX, 0, alpha );
						draw_ptn_sub2( app, get_item_icon( item_idx ), x + 13, y + 40, 70, 70, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
					}
					else {
						window_draw( app, x + 12, y + 31, 50, 50, USER_KEY_BUTTON_MAX, 0, alpha );
						draw_ptn_sub2( app, get_item_icon( item_idx ), x + 13, y + 33, 70, 70, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
					}

					// Ids 100–179 show ATK from wep_str_tbl[id - 100], plus a wider box when
					// get_equ_wep_atk returns a positive bonus. Ids 180–227 show DEF from
					// amr_def_tbl[id - 180], so id 185 reads index 5. Any other id shows only its
					// name.
					if( item_idx >= 100 && item_idx < 180 ) {
						add_atk = get_equ_wep_atk( app, chr, 2 );
						if( add_atk > 0 ) {
							window_draw( app, x + 249, y + 76, 142, 21, USER_KEY_BUTTON_MAX, 0, alpha );
						}
						else {
							window_draw( app, x + 249, y + 76, 82, 21, USER_KEY_BUTTON_MAX, 0, alpha );
						}

						if( ( str_flg & 4 ) != 0 ) {
							wep_name_draw( app, 180 + chr, x + 76, y + 52, 1, str_flg );
						}
						else {
							wep_name_draw( app, 180 + chr, x + 76, y + 52, 0, 0 );
						}
						wep_option_draw( app, x + 58, y + 104, app.scr_hensu[ 1855 + chr ], 0, alpha );

						// Stat labels fall back to the normal text colour if the selection colour
						// is still active.
						if( shared_data.now_col == 0xffff00 ) {
							__setColor( app, 0x493324 );
						}
						drawString_sub( app, "ATK", x + 249 + 8, y + 76 + 1, 0 );
						draw_kazu_str_sub( app, wep_str_tbl[ item_idx - 100 ], 1, x + 249 + 8 + 60, y + 76 + 1, 0, 0, 10 );
						if( add_atk > 0 ) {
							drawString_sub( app, "+", x + 249 + 8 + 80, y + 76 + 1, 0 );
							draw_kazu_str_sub( app, add_atk, 1, x + 249 + 8 + 120, y + 76 + 1, 0, 0, 10 );
						}
					}
					else if( item_idx >= 180 && item_idx < 228 ) {
						window_draw( app, x + 306, y + 38, 82, 21, USER_KEY_BUTTON_MAX, 0, alpha );
						drawString_sub( app, item_nam_tbl[ item_idx ], x + 76, y + 48, str_flg );

						if( shared_data.now_col == 0xffff00 ) {
							__setColor( app, 0x493324 );
						}
						drawString_sub( app, "DEF", x + 306 + 8, y + 38 + 1, 0 );
						draw_kazu_str_sub( app, amr_def_tbl[ item_idx - 180 ], 1, x + 306 + 68, y + 38 + 1, 0, 0, 10 );
					}
					else {
						drawString_sub( app, item_nam_tbl[ item_idx ], x + 76, y + 48, str_flg );
					}
				}
				else if( i == 0 ) {
					window_draw( app, x + 12, y + 38, 50, 50, USER_KEY_BUTTON_MAX, 0, alpha );
					draw_ptn_sub2( app, 54, x + 13, y + 40, 70, 70, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
					drawString_sub( app, "未装備", x + 76, y + 52, str_flg );
				}
				else if( i == 1 ) {
					window_draw( app, x + 12, y + 31, 50, 50, USER_KEY_BUTTON_MAX, 0, alpha );
					draw_ptn_sub2( app, 59, x + 13, y + 33, 70, 70, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
					drawString_sub( app, "未装備", x + 76, y + 48, str_flg );
				}
				else {
					window_draw( app, x + 12, y + 31, 50, 50, USER_KEY_BUTTON_MAX, 0, alpha );
					if( i != 4 || app.sys_save[ 135 + chr ] != 0 ) {
						draw_ptn_sub2( app, 60, x + 13, y + 33, 70, 70, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
						drawString_sub( app, "未装備", x + 76, y + 48, str_flg );
					}
					else {
						draw_ptn_sub2( app, 60, x + 13, y + 33, 70, 70, 0, 100, 50, 0, 0, 0, 0, 0, 0 );
					}
				}

				__setColor( app, 0x493324 );
				setShadowColor( app, 0 );
				if( i == 4 && app.sys_save[ 135 + chr ] == 0 ) {
					__setColor( app, 0x989898 );
					str_flg = 0;
				}
				else if( ( str_flg & 4 ) != 0 ) {
					__setColor( app, 0xffff00 );
					setHutiColor( app, 0 );
				}
				drawString_sub( app, title, x + 16, y + 9, str_flg );

				// Lock icon and a price box showing the same 200 that the unlock deducts.
				if( i == 4 && app.sys_save[ 135 + chr ] == 0 ) {
					draw_ptn_sub2( app, 422, x + 83, y + 10, 100, 100, 0, 100, 50, 0, 0, 0, 0, 0, 0 );
					window_draw( app, 552 + ofs, 456 + ofs, 300, 30, 8, 0, 100 );
					draw_ptn( app, 293, 594 + ofs, 455 + ofs );
					__setColor( app, 0xffffff );
					if( i == app.selEqu && app.selOptSta != 0 ) {
						__setColor( app, 0xffff00 );
					}
					drawString_sub( app, 200 + " でカード枠解放", 628 + ofs, 459 + ofs, 8 );
				}
			}

			// Best-equip buttons for selEqu 5 and 6 at x 57 and 269. key_no stays 0 while a prompt
			// or dialog is open.
			for( i = 0; i < 2; i++ ) {
				win_flg = 128;
				__setColor( app, 0x493324 );
				alpha = 100;
				str_flg = 1;
				key_no = 0;
				if( i + 5 == app.selEqu && app.selOptSta != 0 ) {
					str_flg |= 4;
					win_flg |= 0x4000;
					__setColor( app, 0xffff00 );
					setHutiColor( app, 0 );
				}
				if( ( app.mnuFlg & ( 0x20000 | 0x80000 ) ) == 0 && app.dialogFlg == 0 ) {
					key_no = KEY_DIR_5 + i;
				}
				draw_win_cur_area( app, 57 + i * 212, 444, 188, USER_KEY_BUTTON_MAX, win_flg, 0, alpha, key_no );
				if( i == 0 ) {
					drawString_sub_key( app, get_chr_name( app, chr ), 151, 453, str_flg, key_no );
				}
				else {
					drawString_sub_key( app, "全員", 363, 453, str_flg, key_no );
				}
				drawString_sub_key( app, "最強装備", 151 + i * 212, 479, str_flg, key_no );
			}

			// For ids 0–361, help comes from item_setumei_tbl[id * 2] and [id * 2 + 1], so id 120
			// uses 240 and 241. Otherwise it shows an unlock notice or a not-equipped line.
			if( app.selEqu < 5 && app.selOptSta != 0 ) {
				item_idx = app.scr_hensu[ soubi_idx_tbl[ app.selEqu ] + chr ];
				__setColor( app, 0xffffff );
				setShadowColor( app, 0 );
				if( item_idx >= 0 && item_idx < 362 ) {
					for( i = 0; i < 2; i++ ) {
						drawString_sub( app, get_quest_setumei_chg( app, item_setumei_tbl[ ( item_idx << 1 ) + i ] ), 480, 15 + i * 26, 9 );
					}
				}
				else if( app.selEqu < 5 ) {
					if( app.selEqu == 4 && app.sys_save[ 135 + chr ] == 0 ) {
						drawString_sub( app, app.ply_name_tbl[ chr ] + "の３つ目のカード枠を解放できます。", 480, 15, 9 );
						drawString_sub( app, "※１度解放すると他のセーブデータでも解放状態となります。", 480, 41, 9 );
					}
					else {
						drawString_sub( app, "何も装備されていません。", 480, 15, 9 );
					}
				}
			}

			soubi_param_draw( app, 40, 100, chr );

			// The question uses table entry 54 for unlock, 13 for one member and 14 for all. The
			// result message uses KEY_DIR_9, the key menu_soubi_ctrl waits on, and the clrDrw bit
			// matching the open prompt is set.
			if( ( app.mnuFlg & ( 0x20000 | 0x80000 ) ) != 0 ) {
				fillRectRGB( 0, 0, 960, 640, 0x7f << 24, 0, 1 );
				if( app.selAsk == 1 ) {
					if( ( app.mnuFlg & 0x20000 ) != 0 ) {
						sel_window_draw( app, 5, 220, menu_sel_str_tbl[ 54 ], menu_sel_ans_str_tbl[ 54 ], 2, app.selOdr, KEY_DIR_7, 0 );
					}
					else if( app.selEqu == 5 ) {
						sel_window_draw( app, 5, 220, menu_sel_str_tbl[ 13 ], menu_sel_ans_str_tbl[ 13 ], 2, app.selOdr, KEY_DIR_7, 0 );
					}
					else {
						sel_window_draw( app, 5, 220, menu_sel_str_tbl[ 14 ], menu_sel_ans_str_tbl[ 14 ], 2, app.selOdr, KEY_DIR_7, 0 );
					}
				}
				else if( app.selAsk == 2 ) {
					if( ( app.mnuFlg & 0x20000 ) != 0 ) {
						msg = "カード枠を解放しました。";
					}
					else if( app.selEqu == 5 ) {
						msg = "装備を最強にしました。";
					}
					else {
						msg = "全員の装備を最強にしました。";
					}
					dialog_style_msg_draw( app, msg, KEY_DIR_9 );
				}

				if( ( app.mnuFlg & 0x20000 ) != 0 ) {
					app.clrDrw |= 0x20000;
				}
				else {
					app.clrDrw |= 0x80000;
				}
			}
		}
		else {
			// Ids 5 and above: one card window at (280,302) holding scr_hensu[691 + chr],
			// highlighted when selEqu is 2, the value menu_soubi_ctrl forces for them.
			x = 280;
			y = 302;
			w = 400;
			hgt = 92;
			str_flg = 0;
			alpha = 100;
			win_flg = 0x400000 | 128;
			title = "カード";
			item_idx = app.scr_hensu[ 691 + chr ];
			__setColor( app, 0x493324 );
			if( app.selEqu == 2 && app.selOptSta != 0 ) {
				str_flg = 4;
				win_flg |= 0x4000;
				__setColor( app, 0xffff00 );
				setHutiColor( app, 0 );
			}

			if( ( app.mnuFlg & ( 0x20000 | 0x80000 ) ) == 0 && app.dialogFlg == 0 ) {
				ofs = draw_win_cur_area( app, x, y, w, hgt, win_flg, 0, alpha, KEY_DIR_2 );
			}
			else {
				ofs = draw_win_cur_area( app, x, y, w, hgt, win_flg, 0, alpha, -1 );
			}
			window_draw( app, x + 12 + ofs, y + 31 + ofs, 50, 50, USER_KEY_BUTTON_MAX, 0, alpha );
			draw_ptn_sub2( app, 60, x + 13 + ofs, y + 33 + ofs, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0 );

			if( item_idx >= 0 ) {
				drawString_sub_key( app, item_nam_tbl[ item_idx ], x + 76, y + 48, str_flg, KEY_DIR_2 );
			}
			else {
				drawString_sub_key( app, "未装備", x + 76, y + 48, str_flg, KEY_DIR_2 );
			}
			drawString_sub_key( app, title, x + 16, y + 9, str_flg, KEY_DIR_2 );

			if( app.selOptSta != 0 ) {
				__setColor( app, 0xffffff );
				setShadowColor( app, 0 );
				if( item_idx >= 0 ) {
					for( i = 0; i < 2; i++ ) {
						drawString_sub( app, item_setumei_tbl[ ( item_idx << 1 ) + i ], 480, 15 + i * 26, 9 );
					}
				}
				else {
					drawString_sub( app, "何も装備されていません。", 480, 15, 9 );
					drawString_sub( app, "使い魔は『使い魔専用のカード』のみ装備できます。", 480, 41, 9 );
				}
			}

			soubi_param_draw( app, 40, 100, chr );
		}
	}

}
