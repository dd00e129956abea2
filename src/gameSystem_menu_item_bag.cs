/*
 * Runs the item menu's per-frame input, its drawing and its back action, and sets up and registers
 * the custom menu. menu_item_ctrl reads key and touch state from the GameLib instance and updates
 * shared fields on it (selGrp, selSys, itemIdx, itemIdxSta, item_dust_flg, mnuFlg bits,
 * shop_price_list). menu_item_draw reads those same fields to render the tabs, the list, the
 * description text and the discard confirm window. Group 1 holds weapons whose rows can be marked
 * for discard, with shop_price_list as a per-row 0/1 mark and mnuFlg bit 0x08000000 as the confirm
 * state. While any bit of 0x10000080 is set outside battle, input goes to menu_item_use_ctrl
 * instead.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Maps selGrp (0 to 4) to the group passed to item_list_make; each entry equals its index, and
	/// the five entries match the five tab icons in menu_item_draw.
	/// </summary>
	int[] item_grp_tbl = { 0, 1, 2, 3, 4 };
	/// <summary>
	/// Takes one of three branches by mnuFlg: the discard confirm, the list with its tabs (no use
	/// bits set and item_chg_flg 0), or item use outside battle.
	/// </summary>
	void	menu_item_ctrl( GameLib app )
	{
		int			idx, kIdx;
		int			ansFlg, listFlg, pageMax;
		int			csrMax;

		ansFlg = 0;
		listFlg = 0;
		// Items per page: 8, or 6 for group 1, matching pageMax in menu_item_draw. The list has
		// two columns, so adding or subtracting 2 moves the cursor one row.
		csrMax = 8;
		if ( app.selGrp == 1 )
		{
			csrMax = 6;
		}

		if ( ( app.mnuFlg & 0x08000000 )!=0 )
		{
			// genCnt 0 shows the question and genCnt 1 shows the result message.
			if ( app.genCnt == 0 )
			{
				// A touch release on an answer button moves the selection if it differs (with
				// sound when touch_mode is 0, answering at once otherwise); releasing on the
				// selected answer answers it.
				if ( ( app.joyCnt & 0x4C9 ) == 0 &&
				( app.joyOldOffTrg & 0xC000 ) != 0 )
				{
					kIdx = get_sc_key_idx( app.joyOldOffTrg & 0xC000 );
					if ( app.selAsk != kIdx )
					{
						app.selAsk = kIdx;
						if ( touch_mode==0 )
						{	snd_req_sub( app, 23, 1 );	}
						else
						{	ansFlg = 1;	}
					}
					else
					{	ansFlg = 1;	}
				}

				if ( ( app.joyTrg & gameSystem._KEY_DIR_SELECT )!=0 || ansFlg != 0 )
				{
					snd_req_sub( app, 24, 1 );	// 決定音再生

					// selAsk 1 performs the discard; any other answer closes the confirm as back
					// does and keeps the marks.
					if ( app.selAsk==1 )
					{
						app.genCnt = 1;
						// Each marked row is passed to del_have_wep_item_list by its
						// shop_item_list id, followed by one final call with -1 and 1.
						for ( idx=0;idx<app.have_item_list_max;idx++ )
						{
							if ( app.shop_price_list[idx] != 0 )
							{
						del_have_wep_item_list( app, app.shop_item_list[idx], 0 );	}	}
						del_have_wep_item_list( app, -1, 1 );
						app.have_item_list_max = 0;
						// Rebuilds the list from slots scr_hensu[1860..2009]: each slot other than
						// -1 records its index, the indexes are sorted, and each row gets the
						// slot's low byte plus 100 with its mark cleared. Example: slot 1865
						// holding 0x0203 records 5 and gives row value 103.
						for ( idx=0;idx<150;idx++ )
						{
							if ( app.scr_hensu[1860+idx] != -1 )
							{	app.shop_item_list[app.have_item_list_max++] = (short)idx;	}	}
						wep_sort_list( app, app.shop_item_list, 0, app.have_item_list_max );
						for ( idx=0;idx<app.have_item_list_max;idx++ )
						{	app.have_item_list[idx] = (short)((app.scr_hensu[1860 + app.shop_item_list[idx]] & 0xff) + 100);	app.shop_price_list[idx] = 0;	}
						// Keeps the page start valid after the list shrinks. Example: 12 items
						// with itemIdxSta 12 gives 12/6*6 = 12, equal to the count, so the start
						// drops to 6 and itemIdx moves back one; with 13 items the start stays at
						// 12.
						if ( app.have_item_list_max <= 6 )
						{	app.itemIdxSta = 0;	}
						else
						if ( (app.itemIdxSta + 6 ) > app.have_item_list_max )
						{
							app.itemIdxSta = app.have_item_list_max/6*6;
							if ( app.itemIdxSta == app.have_item_list_max )
							{	app.itemIdxSta-=6;	app.itemIdx--;	}
						}
						while ( app.have_item_list_max>0 && app.itemIdx >= app.have_item_list_max )
						{	app.itemIdx--;	}
					}
					else
					{	app.mnuFlg &= (~0x08000000);	app.use_item_num = -1;	}
				}
				else
				if ( ( app.joyTrg & 0xC0 )!=0 )
				{				// 上下
					snd_req_sub( app, 23, 1 );	// 選択音再生
					app.selAsk = (( app.selAsk + 1) & 1);
				}
			}
			else
			{
				// The result message closes on key bits 0x4400. If nothing is left in the list,
				// focus returns to the tabs.
				if ( ( app.joyTrg & 0x4400 )!=0 )
				{
					snd_req_sub( app, 24, 1 );	// 決定音再生
					app.mnuFlg &= (~0x08000000);	app.use_item_num = -1;
					app.genCnt = 0;
					if ( app.have_item_list_max <= 0 )
					{
						app.selSys = 0;
						sel_ctrl_init( app, 1, app.selGrp, 5 );
					}
				}
			}
		}
		else
		if ( ( app.mnuFlg & 0x10000080 )==0 && app.item_chg_flg == 0 )
		{
			// Touch is accepted only while no joyCnt bit of 0x4C9 is held and the menu is not
			// sliding sideways.
			if ( ( app.joyCnt & 0x4C9 )==0 && app.menu_pos_add_x == 0 )
			{
				if ( ( app.joyTrg & 0x7C000 )!=0 )
				{			// 水平──ボタン
					// A tab other than the current one resets cursor and page and rebuilds the
					// list, and focus goes to the list only if it has items. item_dust_flg becomes
					// 1 only for group 1. Tapping the current tab just moves focus into a
					// non-empty list.
					idx = get_sc_key_idx( app.joyTrg & 0x7C000 );
					if ( app.selGrp != idx )
					{
						snd_req_sub( app, 23, 1 );	// 選択音再生
						app.selGrp = idx;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make( app, item_grp_tbl[app.selGrp] );
						sel_ctrl_init( app, 1, app.selGrp, 5 );
						app.selSys = 0;
						if ( app.have_item_list_max > 0 )
						{	app.selSys = 1;	}
						app.item_dust_flg = 0;
						if ( app.selGrp == 1 )
						{	app.item_dust_flg = 1;	}
					}
					else
					if ( app.selSys == 0 && app.have_item_list_max > 0 )
					{
						snd_req_sub( app, 24, 1 );	// 決定音再生
						app.selSys = 1;
					}
					// Skips the key and flick handling below for this frame.
					listFlg = 1;
				}
				else
				if ( ( app.joyOldOffTrg & 0x7F80000 )!=0 )
				{		// 上下ボタン
					// Converts a row key index into a list index as key - 5 + itemIdxSta, so key
					// index 5 lands on itemIdxSta. Example: key 7 with itemIdxSta 8 gives 10.
					idx = get_sc_key_idx( app.joyOldOffTrg & 0x7F80000 ) - ( 5 - app.itemIdxSta );
					// A second tap on the row already under the cursor sets ansFlg 1, which acts
					// as select further down.
					if ( app.itemIdx != idx )
					{	snd_req_sub( app, 23, 1 );	
						app.itemIdx = idx;	}
					else
					{	ansFlg = 1;	}
					app.selSys = 1;
				}
				else
				if ( (app.joyOldOffTrg & 0x8000000)!=0 )
				{
					// ansFlg 2 requests the discard confirm at the group 1 check further down.
					ansFlg = 2;
				}
			}

			if ( listFlg == 0 )
			{
				if ( app.selSys == 0 && app.menu_pos_add_x == 0 )
				{
					// With focus on the tabs, sel_ctrl moves between them and a changed result
					// rebuilds the list as a tab tap does.
					idx = sel_ctrl( app );
					if ( idx != app.selGrp )
					{
						app.selGrp = idx;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make( app, item_grp_tbl[app.selGrp] );
						app.item_dust_flg = 0;
						if ( app.selGrp == 1 )
						{	app.item_dust_flg = 1;	}
					}
					else	// リスト位置を変えずに再び押された
					if ( app.have_item_list_max > 0 )
					{
						// Key bit 1 enters the list at the left cell of the page's bottom row,
						// stepping up a row while past the end; bit 8 enters at the page's first
						// item.
						if ( ( app.joyTrg & 1 ) != 0 )
						{
								snd_req_sub( app, 23, 1 );	// 選択音再生
								app.selSys = 1;	// リスト移動のみ
								app.itemIdx = app.itemIdxSta + csrMax - 2;
								while ( app.itemIdx >= app.have_item_list_max )
								{	app.itemIdx -= 2;	}
						}
						else if ( ( app.joyTrg & 8 ) != 0 )
						{
								snd_req_sub( app, 23, 1 );	// 選択音再生
								app.selSys = 1;	// リスト移動のみ
								app.itemIdx = app.itemIdxSta;
						}
					}
				}
				else
				{
					// Start index of the last page. Example: 17 items and csrMax 8 give 16; 16
					// items give 16, equal to the count, so it becomes 8.
					pageMax = ( ( app.have_item_list_max / csrMax) * csrMax );
					if ( pageMax == app.have_item_list_max )	{	pageMax -= csrMax;	}
					// Only results 0, 2 and 3 are handled: 2 flicks to the first page and 3 to the
					// last.
					kIdx = menu_flick_chk( app, app.itemIdxSta, pageMax );
					if ( kIdx == 0 )
					{
						if ( app.battle_flg )
						{
							// Takes the page count rounded up and the current page. A positive
							// result is the tapped page plus 1, and tapping the current page only
							// resets touch. The y of 194 in battle is 28 below 166, the same shift
							// as pgOfsY in menu_item_draw.
							kIdx = page_window_touch_ctrl( app, 480, 194, 28, 36, ( app.have_item_list_max + csrMax - 1 ) / csrMax, app.itemIdxSta / csrMax );
						}
						else
						{
							kIdx = page_window_touch_ctrl( app, 480, 166, 28, 36, ( app.have_item_list_max + csrMax - 1 ) / csrMax, app.itemIdxSta / csrMax );
						}
						if ( kIdx > 0 )
						{
							if ( ( kIdx - 1 ) != ( app.itemIdxSta / csrMax ) )
							{
								snd_req_sub( app, 24, 1 );	// 決定音再生
								menu_flick_set( app, ( kIdx - 1 ), app.itemIdxSta, csrMax, 0 );
							}
							else
							{	page_window_touch_init( app );	}
						}
					}
					else if ( kIdx == 2 )
					{
						menu_flick_set( app, 0, app.itemIdxSta, csrMax, 1 );
					}
					else if ( kIdx == 3 )
					{
						menu_flick_set( app, ( pageMax / csrMax ), app.itemIdxSta, csrMax, 1 );
					}

					if ( kIdx == 0 )
					{
						// item_dust_flg 2 is the state in which menu_item_draw highlights discard
						// icon 420; select on a row brings it back to 1.
						if ( app.item_dust_flg != 2 && ( app.joyTrg & gameSystem._KEY_DIR_SELECT )!=0 || ( ansFlg == 1 ) )
						{
							if ( app.item_dust_flg >= 2 )	{	app.item_dust_flg = 1;	}
							if ( app.have_item_list_max > 0 )
							{
								if( app.selGrp == 0 )
								{
									// Group 0 uses the item. In battle this opens a target phase;
									// outside battle it opens a use selection.
									app.joy_wait	=	3;
									app.team_use_mode = 0;

									if ( app.battle_flg )
									{
										// Items of effect type 27 are refused only when
										// the living count plus the excluded count equals
										// btl_ply_max.
										if ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 27 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 || living_chr_get( app, 0 ) + jyogai_chk( app, 0 ) != app.btl_ply_max )
										{
											// The item goes ahead only if exp_up_item_use_chk
											// returns nonzero; otherwise nothing changes.
											if ( exp_up_item_use_chk( app, app.have_item_list[app.itemIdx] ) != 0 )
											{
												idx = app.btl_pha;	// 現在のフェイズ
												app.btl_pha = 6;
												app.btl_com_dat = 3;
												app.tag_set_flg = false;
												app.not_flip_cnt	=	1;
												
												// Saves cursor and page so that they can be restored
												// after the battle phase returns.
												app.itemIdxKeep = app.itemIdx;
												app.itemIdxStaKeep = app.itemIdxSta;
												
												// 29 items go to phase 7 with the skill
												// taken from column 4 of the effect table. All
												// others go to phase 6.
												if ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 29 )
												{
													app.area_check=0;
													app.btl_pha = 7;
													app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];	// スキルの指定
													fast_tag_set_sub( app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
												}
												else
												{
													fast_tag_set_sub( app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
													btl_alpha_pos_reset( app );
												}
																		
												if ( ( app.joyTrg & gameSystem._KEY_DIR_SELECT )!=0 )
												{	app.tap_key_select = true;	}
												
												snd_req_sub( app, 24, 1	);
												// Pushes the phase seen before this frame onto
												// ret_btl_pha, advancing its index.
												app.ret_btl_pha[app.ret_btl_pha_idx++] = idx;
											}
										}
									}
									else
									{
										// 消費アイテムか？
										pageMax = 720;	idx = app.have_item_list[app.itemIdx];
										// Each item's usable flag sits at scr_flg[720+id] for ids
										// below 305 and at scr_flg[600+id-305] from 305 on
										// (pageMax and idx are reused as temporaries). Example: id
										// 310 reads scr_flg[605]. Column 0 of item_dat_tbl must
										// also have bit 16 set.
										if ( app.have_item_list[app.itemIdx] >= 305 )
										{	pageMax = 600; idx -=  305;	}
										if ( app.scr_flg[pageMax + idx] != 0 && ( item_dat_tbl[app.have_item_list[app.itemIdx]][0] & 16 )!=0 )
										{
											kIdx = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
											snd_req_sub( app, 24, 1	);
											app.sftKeyChg2 = 0;
											app.max_use_flg = 0;
											// These kinds, and items whose column 0 equals 20, use
											// item_use_mode 2 with a two-choice select; all other
											// kinds use mode 1 with a character select.
											if ( kIdx == 38 || kIdx == 40 || kIdx == 41 || kIdx == 62 || kIdx == 77 ||
													( kIdx >= 6 && kIdx <=8 ) || ( kIdx >= 18 && kIdx <= 19 ) || item_dat_tbl[app.have_item_list[app.itemIdx]][0] == 20 )
											{
												// A refused case shows a dialog and leaves the menu
												// state as it was.
												if ( ( kIdx == 40 && ( map_escape_tbl[app.scr_hensu[421]][0] < 0 || app.scr_hensu[425] != 0 ) ) ||
														( kIdx == 41 && app.scr_hensu[1250] != 0 ) ||
														( kIdx == 38 && app.scr_flg[183] != 0 ) )
												{
													app.sftKeyChg	=	0;
													app.dialogFlg	=	2;
													dialog( app, "使用できませんでした。" );
												}
												else if ( kIdx == 77 && app.scr_hensu[3789 + ( app.have_item_list[app.itemIdx] - 58 ) ] >= 99 && app.scr_hensu[4282 + ( app.have_item_list[app.itemIdx] - 58 ) ] >= 100 )
												{
													app.sftKeyChg	=	0;
													app.dialogFlg	=	2;
													dialog( app, "この使い魔はこれ以上強化できません。" );
												}
												else
												{
													app.item_use_mode = 2;
													app.selUse = 0;
													sel_ctrl_init( app, 1, app.selUse, 2 );
													// Bit 0x80 hands input to menu_item_use_ctrl on the
													// next frames.
													app.mnuFlg |= 0x00000080;
													if ( kIdx <= 19 && item_dat_tbl[app.have_item_list[app.itemIdx]][0] != 20 && kIdx != 77 )
													{	app.max_use_flg		=	1;	}
												}
											}
											else
											{
												app.item_use_mode = 1;
												app.selUse = 0;
												// These kinds choose among player_max characters;
												// the others choose among leader_num_get and set
												// team_use_mode 1.
												if ( ( kIdx >= 31 && kIdx < 38 ) ||
														( kIdx == 74 || kIdx == 75 || kIdx == 37 || kIdx == 71 || kIdx == 70 ) )
												{	sel_ctrl_init( app, 1, app.selUse, app.player_max );	}
												else
												{	sel_ctrl_init( app, 1, app.selUse, leader_num_get( app ) );	app.team_use_mode = 1;	}
												// Kind 70 sets bit 0x10000000 instead of 0x80. Both
												// bits are in the 0x10000080 mask that routes to
												// menu_item_use_ctrl.
												if ( kIdx == 70 )
												{	app.mnuFlg |= 0x10000000;	}
												else
												{	app.mnuFlg |= 0x00000080;	}
												if ( kIdx <= 19 || ( kIdx >= 31 && kIdx <= 36 ) ||
														( kIdx >= 66 && kIdx <= 69 ) || kIdx == 37 || kIdx == 71 || kIdx == 74 || kIdx == 75 )
												{	app.max_use_flg		=	1;	}
											}
											// menu_item_draw shows this item's description while
											// bit 128 is set.
											app.use_item_num	=	app.have_item_list[app.itemIdx];
											app.use_item_wait_cnt = 0;
											app.last_cur_col = app.cur_col;
											app.max_use_mode	=	0;
										}
									}
								}
								else if( app.selGrp == 1 )
								{
									snd_req_sub( app, 24, 1 );
									// Rows whose item data column 0 shares a bit with
									// USER_KEY_BUTTON_MAX cannot be marked and show a dialog;
									// other rows toggle their mark between 0 and 1.
									if ( ( item_dat_tbl[app.have_item_list[app.itemIdx]][0] & gameSystem.USER_KEY_BUTTON_MAX ) != 0 )
									{
										app.sftKeyChg = 0;
										app.dialogFlg = 2;
										dialog( app, "このアイテムは捨てられません。" );
									}
									else
									{
										app.shop_price_list[app.itemIdx] = ( ( app.shop_price_list[app.itemIdx] + 1 ) & 1 );
									}
								}
							}
						}
						else
						{
							// The discard request (select on the highlighted discard icon, or
							// ansFlg 2) opens the confirm only when at least one row is marked.
							if ( app.selGrp == 1 && app.selSys == 1 && app.have_item_list_max > 0 &&
									( app.item_dust_flg == 2 && ( app.joyTrg & gameSystem._KEY_DIR_SELECT )!=0 || ( ansFlg == 2 ) ) )
							{
								for ( idx=0;idx<app.have_item_list_max;idx++ )
								{
									if ( app.shop_price_list[idx] != 0 )
									{	break;	}
								}
								if ( idx < app.have_item_list_max )
								{
									snd_req_sub( app, 24, 1 );
									app.mnuFlg |= 0x08000000;
									app.use_item_num = app.have_item_list[app.itemIdx];
									app.selAsk = 0;
								}
							}
							else
							{
								// item_csr_ctrl3 moves the cursor unless the discard icon is
								// highlighted. If the cursor did not move, the keys below handle
								// the list edges.
								idx = app.itemIdx;
								if ( app.item_dust_flg != 2 )
								{	item_csr_ctrl3( app, csrMax/2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );	}
								if ( idx == app.itemIdx )
								{
									if ( app.battle_flg == false )
									{
										// Outside battle, key bits 1 and 8 cycle focus among the
										// list, the discard icon (group 1 only) and the tabs.
										if( ( app.joyCnt & 1 ) != 0 )
										{
											snd_req_sub( app, 23, 1 );	// 選択音再生
											if ( app.item_dust_flg == 2 )
											{
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta + csrMax - 2;
												while ( app.itemIdx >= app.have_item_list_max )
												{	app.itemIdx -= 2;	}
											}
											else if ( app.item_dust_flg == 1 )
											{	app.item_dust_flg = 2;	}
											else
											{	app.selSys = 0;	}
										}
										else if( ( app.joyCnt & 8 ) != 0 )
										{
											snd_req_sub( app, 23, 1 );	// 選択音再生
											if ( app.item_dust_flg == 1 )
											{	app.item_dust_flg = 2;	}
											else if ( app.item_dust_flg == 2 )
											{	
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta;
											}
											else
											{	app.selSys = 0;	}
										}
										else if ( app.item_dust_flg == 2 && ( app.joyCnt & 0xC0 ) != 0 )
										{
											snd_req_sub( app, 23, 1 );	// 選択音再生
											app.item_dust_flg = 1;
											app.selSys = 0;
										}
									}
									else
									{
										// In battle there are no tabs. Bit 1 jumps down csrMax-2
										// and steps back a row while past the end; bit 8 goes to
										// the page's top row in the same column. Example: itemIdx
										// 13 with itemIdxSta 8 gives 9.
										if( ( app.joyCnt & 1 ) != 0 )
										{
											snd_req_sub( app, 23, 1 );	// 選択音再生
											app.itemIdx = app.itemIdx + csrMax - 2;
											while ( app.itemIdx >= app.have_item_list_max )
											{	app.itemIdx -= 2;	}
										}
										else if( ( app.joyCnt & 8 ) != 0 )
										{
											snd_req_sub( app, 23, 1 );	// 選択音再生
											app.itemIdx = app.itemIdxSta + ( app.itemIdx & 1 );
										}
									}
								}
							}
						}
					}
					
					idx = app.itemIdxSta;
					// When a page flick ends, a pending jump (menu_flick_jump_idx, -1 when none)
					// sets page and cursor; otherwise the cursor shifts as far as the page start
					// did. The result is then clamped. Example: page start 0 to 8 with itemIdx 3
					// gives 11, or 9 if there are 10 items.
					if ( ( kIdx = menu_flick_ctrl( app, ref app.itemIdxSta, csrMax ) ) != 0 )
					{
						if ( app.menu_flick_jump_idx >= 0 )
						{
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if ( app.menu_flick_jump_csr >= 0 )
							{	app.itemIdx = app.menu_flick_jump_csr;	}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else
						{	app.itemIdx += ( app.itemIdxSta - idx );	}
						if ( app.itemIdx >= app.have_item_list_max )
						{	app.itemIdx = app.have_item_list_max-1;	}
					}
				}
			}
		}
		else
		if ( ( app.mnuFlg & 0x10000080 )!=0 && app.battle_flg == false )
		{	menu_item_use_ctrl( app );	}		// 誰に使いますか？
	}
	/// <summary>
	/// Draws everything from the state that menu_item_ctrl leaves on app.
	/// </summary>
	void	menu_item_draw( GameLib app )
	{
		int			i, px, py, col, sSz, zoom, ew, eh, icon_no;
		int		iconTbl;
		int pageMax = 8;
		int icon_col = 0;


		int [] icon_ptn = new int [ 5 ] {                 61, 54, 59, 60, 62                 };
		// メニューウェワー
		window_draw( app, 0, 0, 960, 78, 1, 0, 100 );
		window_draw( app, 44, 10, 0x368, 54, 16, 0, 100 );	
		// メニューアイコン描画
		px=71;	py=156;
		ew = 400;	eh = 72;
		sSz = 403;
		iconTbl = 75;
		int pgOfsY = 0;

		// In battle, the list, its frame and the page indicator move down by 28.
		if ( app.battle_flg )
		{	pgOfsY = 28;	}
		// Group 1 shows 6 items per page with taller entries and another icon table, the same
		// count as csrMax in menu_item_ctrl.
		if ( app.selGrp == 1 )
		{
			pageMax = 6;
			icon_col = 9;
			eh = 104;
			iconTbl = 107;
		}
		window_draw( app, px, py+pgOfsY, 0x332, 364, 32, 0, 100 );

		// In battle only the first tab icon is drawn and no tab touch keys are registered.
		if ( app.battle_flg )
		{
			window_draw( app, 420, 102+pgOfsY, 120, 54, SYS_KEY_BUTTON_ON|0x4000, 0, 100 );
			draw_ptn_sub2( app,icon_ptn[0], 420+36, 108+pgOfsY, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0,0 );
		}
		else
		{
			int icon_cnt = icon_ptn.Length;
			for ( i=0;i<icon_cnt;i++ )
			{
				col = 100;
				icon_no = SYS_KEY_BUTTON_ON;
				// Bit 0x4000 highlights the selected tab, which flashes while sys_save[31] is
				// nonzero and focus is on the tabs.
				if ( i == app.selGrp )
				{
					if ( app.sys_save[31] != 0 && app.selSys == 0 )
					{
						if ( app.dialogFlg == 0 )
						{	col = icade_col_par_get( );	}
						else
						{	col = icade_col_par_get_sub( 1, app.diaTim );	}
					}
					icon_no |= 0x4000;
				}
				window_draw( app, 140+i*140,  102, 120, 54, icon_no, 0, col );
				draw_ptn_sub2( app,icon_ptn[i], 140+i*140+36,  108, 70, 70, 0, 100, col, 0, 0, 0, 0, 0,0 );
				// Tab touch keys 14+i are registered only when no mnuFlg bit of 0x18102080 is set,
				// no dialog is shown and the menu is not sliding.
				if ( ( app.mnuFlg & 0x18102080 )==0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0 )
				{
					sys_key_req( 14+i, 140+i*140,  102, 120, 54, 1, 2 );
				}
			}

			// With no row marked, or while the confirm is open, the discard icon gets no touch
			// key; with no row marked it is also drawn at 50 percent.
			if ( app.selGrp == 1 && app.item_dust_flg != 0 )
			{
				icon_no = 0; col = zoom = 100;
				if ( ( app.mnuFlg & 0x08000000 )==0 )
				{	icon_no=gameSystem.KEY_DIR_13;	}
				for ( i=0;i<app.have_item_list_max;i++ )
				{
					if ( app.shop_price_list[i] != 0 )
					{	break;	}
				}
				if ( i >= app.have_item_list_max )
				{	icon_no=0;	col = 50;	}

				app.zoom_ofs[0] = app.zoom_ofs[1] = 0;

				if ( icon_no != 0 )
				{
					sys_key_req( icon_no, 24, 20+536, get_ptn_width( app, 420 ), get_ptn_height( app, 420 ), 1, 2 );
					zoom = get_tap_icon_scale( app, 100, icon_no );
					set_ptn_zoom_ofs( app, 420, 100, zoom );
				}
				if ( app.item_dust_flg == 2 )
				{
					draw_ptn_sub2( app,420, 24 + app.zoom_ofs[0], 20+536 + app.zoom_ofs[1], zoom, zoom, 0, 100, icade_col_par_get() * col / 100, 0, 0, 0, 0, 0,0 );
				}
				else
				{
					draw_ptn_sub2( app,420, 24 + app.zoom_ofs[0], 20+536 + app.zoom_ofs[1], zoom, zoom, 0, 100, col, 0, 0, 0, 0, 0,0 );				
				}

				window_draw( app, 842, 78, 92, 34, 8192, 0, 100 );
				__setColor( app, 0x00FFFFFF );
				// Shows the current weapon count over get_now_wep_have_max, placed right to left
				// around the slash.
				draw_kazu_str_sub( app, get_now_wep_have_max( app ), 1, 910, 82, 0, 8, 10 );
				drawString_sub( app, "/", 880, 82, 8 );
				draw_kazu_str_sub( app, get_have_wep_num( app ), 1, 865, 82, 0, 8, 10 );
			}
		}
		// While a flick jump is pending, the indicator shows the target page.
		if ( app.menu_flick_jump_idx >= 0 )
		{	page_window_draw( app, 480, 166+pgOfsY, 28, 36, ( app.have_item_list_max + pageMax - 1 ) / pageMax,app.menu_flick_jump_idx/pageMax, 0, 0x3C0 );	}
		else
		{	page_window_draw( app, 480, 166+pgOfsY, 28, 36, ( app.have_item_list_max + pageMax - 1 ) / pageMax, app.itemIdxSta/pageMax, app.menu_pos_add_x, 0x3C0 );	}
		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );
		
		// i holds the item whose description is shown, or -1 for none.
		i = -1;
		if ( ( app.mnuFlg & 0x08000000 ) == 0 )
		{
			if ( app.have_item_list_max > 0 )
			{
				// Uses the same scr_flg layout as menu_item_ctrl for groups other than 1. Group 1
				// shows descriptions only for ids 100 to 179.
				if ( ( app.selGrp != 1 && ( ( app.have_item_list[app.itemIdx] < 305 && app.scr_flg[720+app.have_item_list[app.itemIdx]] != 0 ) ||
					( app.have_item_list[app.itemIdx] >= 305 && app.scr_flg[600+app.have_item_list[app.itemIdx]-305] != 0 ) ) ) ||
						( app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 100 && app.have_item_list[app.itemIdx] < 180 ) )
				{
					if ( ( app.mnuFlg & 128 ) == 0 )
					{	i = app.have_item_list[app.itemIdx];	}
					else
					{	i=app.use_item_num;	}
				}
			}
			else	if ( app.use_item_num > 0 )
			{	i = app.use_item_num;	}
		}
		else
		if ( app.have_item_list_max > 0 )
		{	i = app.have_item_list[app.itemIdx];	}
		// item_setumei_tbl keeps two lines per item at (i<<1) and (i<<1)+1; the check stops i at
		// 361.
		if ( i >= 0 && i < 362 && app.selSys != 0 && app.menu_pos_spd_x == 0 )
		{
			__setColor( app, 0x00ffffff );
			setShadowColor( app, 0 );
			if ( app.item_dust_flg == 2 )
			{
				drawString_sub( app, "選択した武器を捨てます。", 480, 15, 9 );
			}
			else
			{
				for ( col=0;col<2;col++ )
				{
					drawString_sub( app, get_quest_setumei_chg( app, item_setumei_tbl[(i<<1)+col] ), 480, 15+(col*26), 9 );
				}
			}
		}

		// Style code for item_list_draw2: 2 while use or confirm bits are set, 1 while focus is on
		// the tabs or the discard icon, otherwise 0.
		col = 0;
		if ( (app.mnuFlg & 128) != 0 || (app.mnuFlg & 0x00100000) != 0 || ( ( app.mnuFlg & 0x08000000 ) != 0 && app.sys_save[31] == 0 ) )
		{	col = 2;	}
		else if ( app.selSys == 0 || app.item_dust_flg == 2 )
		{	col = 1;	}
		item_list_draw2( app, px+6, py+40+pgOfsY,ew,eh,sSz,iconTbl,app.have_item_list,item_nam_tbl,app.itemIdxSta,pageMax, app.have_item_list_max, 2, app.itemIdx, col, icon_col, 0, 19 );
		// Arrows appear only when there is more than one page and the list holds the focus.
		if ( app.have_item_list_max > pageMax && ( app.mnuFlg & 0x18000080 )==0 && app.item_chg_flg == 0 && app.selSys != 0 && app.item_dust_flg != 2 )
		{	menu_allow_draw( app, 10, 892, 288+pgOfsY );	}

		if ( ( app.mnuFlg & 0x08000000 ) != 0 )
		{
			// Dims the whole screen under the confirm window or the result message.
			fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1 );
			if ( app.genCnt == 0 )
			{
				sel_window_draw( app, 5, 220, menu_sel_str_tbl[24], menu_sel_ans_str_tbl[24],  2, app.selAsk, 14, 0 );
			}
			else
			{
				dialog_style_msg_draw( app, "武器を捨てました。",14 );
			}
		}
	}
	/// <summary>
	/// Back closes the menu, except while the discard confirm is open, where it only cancels the
	/// confirm, the same as answering no, and while an item is being used, where it ends the use.
	/// </summary>
	void menu_item_ret( GameLib app )
	{
		if ( ( app.mnuFlg & 0x10000080 ) != 0 )
		{	menu_item_use_end( app );	}
		else
		if ( ( app.mnuFlg & 0x08000000 ) == 0 )
		{
			app.selSys = 0;
			sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
			app.sftKeyChg2 = 0;
			app.item_dust_flg = 0;
			GSYS.res_unload_req_flg = 1;
			kill_menu( );
		}
		else
		{	app.mnuFlg &= (~0x08000000);	app.use_item_num = -1;	}
	}
	/// <summary>
	/// Resets the selection fields, initialises the character select, flick and page touch, then
	/// registers the custom menu's ctrl, draw and back handlers.
	/// </summary>
	void menu_custom_init( GameLib app )
	{
		app.sftKeyChg = 3 ;
		app.sftKeyChg2 =0;
		app.show_chr_sel = 1;	app.show_chr = 0;
		app.selEqu = 0;
		app.selGrp = 0;
		app.selOdr = 0;
		app.selOptSta = 1;
		sel_ctrl_init( app,1,app.show_chr,app.player_max );
		menu_flick_init( app );
		page_window_touch_init( app );
		app.sub_cock_draw_cancel_flg = 1;
		add_menu( menu_custom_ctrl,menu_custom_draw,menu_custom_ret );
	}
}
