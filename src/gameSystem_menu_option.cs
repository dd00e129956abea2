/*
 * Runs and draws the options menu and its control-position sub screen, sharing all state through
 * GameLib fields. Each frame menu_option_ctrl reads input, moves the cursor or pages of four rows,
 * changes entries of app.sys_save and saves them with data_idx_save, while menu_option_draw
 * renders the current page, or two pages while a slide is under way. selOpt is the cursor row,
 * selOptSta the first row of the shown page, and selSubMnu picks the list (0), a yes/no window (1)
 * or a plain confirm state (2). menu_option_ret saves, reports analytics and closes the menu, or
 * only leaves a sub state. menu_setting_init copies the key offset into selEqu and genCnt, which
 * menu_setting_ctrl moves, clamps and saves. When title_jump is set, both screens run through
 * sub_menu_flg and title_menu_end_flg instead of add_menu and kill_menu.
 */
using UnityEngine;

/*
** ソフトウェア基板
**
*/
public partial class gameSystem : MonoBehaviour
{
	/*====================================================================
	** メニュー【オプション】
	**
	** int	app
	**
	** 戻り値：なし
	======================================================================*/
	private void menu_option_ctrl(GameLib app)
	{
		int	i, j;
        int genFlg = 0;
		int dat;
		int fe;	/* 最大項目番号 */
		int fe2;
		int h;	/* 表示最大行数 */
        int watch;
		// ofs serves as the row count for the page indicator: (21 + 4 - 1) / 4 gives 6 pages.
		int ofs = 21;
		// Entry i is paired with the volume bar on row 5 + i.
		long[] joy_mask = new long[]{_KEY_DIR_ANA_ALL2,_KEY_DIR_ANA_ALL3,_KEY_DIR_ANA_ALL4};

		ctrlButtonEula(app);

		// h is the row count on the current page and fe the first row of the last page. With 22
		// rows, fe = 20 and the last page has h = 2. With 20 rows, fe = 16 and every page is full.
		h = 4;
		dat = opt_dat_idx.Length;
		fe = dat / 4 * 4;
		if(fe == dat)
			fe -= 4;
		else if(app.selOptSta >= fe)
			h = dat % 4;

		// The page starting at row 4 shows three rows, matching the draw code's fe = 3 for stIdx
		// 4.
		if(app.selOptSta == 4)
			h = 3;

		if(app.menu_act_time==0 && app.title_menu_end_flg==0)
		{
			if(app.selGrp!=0 || app.title_jump!=0)
			{
				// While vib_time_cnt is nonzero, input is ignored and only the sysTim and curTim
				// counters in the else branch move.
				if(app.vib_time_cnt==0)
				{
					/* カーソル位置移動 */
					watch = 0;
					// If a selected bar row has its bar held, the loop breaks early with i < 2,
					// and swipe and page-dot handling are skipped so a drag cannot also page.
					for(i=0; i<2; i++)
					{
						if(app.selOpt == 5+i && (app.joy & joy_mask[i]) != 0)
							break;	/* バー操作中はカーソル移動と排他制御 */
					}
					int bar_touch = 0;
					if(i >= 2)
					{
						// A result of 2 flicks to page 0 and 3 to the last page (fe / 4). A result
						// of 0 falls through to the page-dot touch check.
						bar_touch = menu_flick_chk(app, app.selOptSta, fe);
						if(bar_touch == 0)
						{
							// A positive result is the touched page number plus one. Another page
							// plays a sound and slides there; the current page only re-initialises
							// the touch state.
							bar_touch = page_window_touch_ctrl(app, 480, 127, 28,36, (ofs + 4 - 1)/4, app.selOptSta / 4);
							if(bar_touch > 0)
							{
								if(bar_touch - 1 != app.selOptSta / 4)
								{
									snd_req_sub(app, 24,1);
									menu_flick_set(app, bar_touch - 1, app.selOptSta, 4, 0);
								}
								else
									page_window_touch_init(app);
							}
						}
						else if(bar_touch == 2)
							menu_flick_set(app, 0, app.selOptSta, 4, 1);
						 else if(bar_touch == 3)
							menu_flick_set(app, fe / 4, app.selOptSta, 4, 1);
					}

					// Input below runs only on frames where no swipe or page touch was handled.
					if(bar_touch == 0)
					{
						if((app.joyCnt & 1225) == 0)
						{
							if(app.selSubMnu==0)
							{
								// Touching a bar selects row 5 or 6. genFlg marks the frame so the
								// bar drag further down does not also change the value on that
								// first touch.
								j = app.selOpt;
								for(i=0; i<2; i++)
								{
									if((app.joyTrg & joy_mask[i]) != 0)
									{
										if(app.selOpt != 5+i)
										{
											genFlg = 1;
											app.selOpt = 5+i;

											snd_req_sub(app, 23,1);
										}
										break;
									}
								}
								if(i >= 2){
									var key_work = (app.joyOldOffTrg & 8323072);
									if(key_work != 0){
										// The released key index maps to a row on the page: with
										// selOptSta 8 and index 3, j = 9. Releasing on the row
										// already selected sets watch, which later acts like
										// SELECT.
										j = app.selOptSta + get_sc_key_idx(key_work) - 2;
										if(app.selOpt == j)
											watch = 1;
										else
										{
											app.selOpt = j;

											snd_req_sub(app, 23,1);
										}
									}
								}
							}
							else if(app.selSubMnu==1)
							{
								if((app.joyOldOffTrg & 49152) != 0)
								{
									// Releasing on a yes/no button picks that answer and confirms
									// it in the same frame.
									app.selAsk = get_sc_key_idx( app.joyOldOffTrg & 49152 );
									watch = 1;
								}
							}
							else
							{
								if((app.joyOldOffTrg & _KEY_DIR_6) != 0)
								{
									watch = 1;
								}
							}
						}

						/* 制御 */
						if(app.selSubMnu==0)
						{
							// selEqu toggles between 0 and 1, and menu_option_draw uses it to
							// choose the text shown at the bottom left.
							if((app.joyTrg & 33554432) != 0)
							{
								snd_req_sub(app, 24,1);
								app.selEqu = (app.selEqu + 1) & 1;
							}
							else if((app.joyCnt & 9) != 0)
							{
								opt_csr_ctrl(app, 4, h );
								app.genCnt = 0;
							}
							else if(app.selOpt>=5 && app.selOpt<=6 && (app.joyCnt & 192) != 0)
							{
								// Key bit 128 lowers the volume and the other bit raises it.
								// Lowering from 0 wraps to 100 and raising from 100 wraps to 0;
								// otherwise the result is clamped. Example: 95 raised with genCnt
								// 8 gives 103, stored as 100.
								i = opt_dat_idx[app.selOpt];
								// genCnt counts held frames and is the step size, so holding
								// speeds the change up until it is capped at 20.
								app.genCnt++;
								if(app.genCnt >= 20)
									app.genCnt = 20;
								if((app.joyCnt & 128) != 0)
								{
									if(app.sys_save[ sys_sav_tbl[i] ] == 0)
										app.sys_save[ sys_sav_tbl[i] ] = 100;
									else
									{
										app.sys_save[ sys_sav_tbl[i] ] -= (sbyte)app.genCnt;
										if(app.sys_save[ sys_sav_tbl[i] ] < 0)
											app.sys_save[ sys_sav_tbl[i] ] = 0;
									}
								}
								else
								{
									if(app.sys_save[ sys_sav_tbl[i] ] == 100)
										app.sys_save[ sys_sav_tbl[i] ] = 0;
									else
									{
										app.sys_save[ sys_sav_tbl[i] ] += (sbyte)app.genCnt;
										if(app.sys_save[ sys_sav_tbl[i] ] > 100)
											app.sys_save[ sys_sav_tbl[i] ] = (sbyte)100;
									}
								}
								snd_vol_chg_idx(i, app.sys_save[ sys_sav_tbl[i] ]);
							}
							else if( (app.joyCnt & 128) != 0 || watch == 2 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
							{
								if(app.selOptSta > 0)
								{
									snd_req_sub(app, 23,1);
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}
								else
								{
									snd_req_sub(app, 23,1);
									menu_flick_set(app, fe/4, app.selOptSta, 4, 1);
								}
							}
							else if( (app.joyCnt & 64) != 0 || watch == 3 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
							{
								if( app.selOptSta < fe )
								{
									snd_req_sub(app, 23,1);
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}
								else
								{
									snd_req_sub(app, 23,1);
									menu_flick_set(app, 0, app.selOptSta, 4, 1);
								}
							}
							else
							{
								// Letting go of the volume keys resets the hold step so the next
								// press starts slow again.
								if(app.selOpt>=5 && app.selOpt<=6 && (app.joy & 192) == 0)
									app.genCnt = 0;
								for(i=0; i<2; i++)
								{
									if(genFlg==0 && app.selOpt == 5+i)
									{
										if((app.joy & joy_mask[i]) != 0)
										{
											// The bar spans 504 pixels from x = 359 and is scaled
											// to 0..100. Example: j = 252 gives 252 * 65535 / 504
											// = 32767, then 3276700 / 65535 = 49.
											j = get_analog_item_bar_cur_pos(app, 359, 504, 1, i+1);
											dat = (int)(j * 65535 / 504 * 100 / 65535);
											j = app.sys_save[ sys_sav_tbl[opt_dat_idx[5+i]] ];
											app.sys_save[ sys_sav_tbl[opt_dat_idx[5+i]] ] = (sbyte)dat;
											// The volume is applied only when the value changed.
											// opt_sound_chg_flg remembers this so that releasing
											// the second bar plays one preview sound.
											if(j != app.sys_save[ sys_sav_tbl[opt_dat_idx[5+i]] ])
											{
												snd_vol_chg_idx(i, dat);
												app.opt_sound_chg_flg[i] = 1;
											}
											genFlg = 1;
										}
										else if(app.opt_sound_chg_flg[i]!=0)
										{
											if(i==1)
												snd_req_sub(app, 23, 1);
											app.opt_sound_chg_flg[i] = 0;
										}
									}
								}
								if(app.selOpt<5 || app.selOpt>6)
								{
									if((app.joyTrg & _KEY_DIR_SELECT) != 0 || watch != 0)
									{
										// old keeps entry 22 so the background effect can be
										// swapped after the new value is stored.
										int old = app.sys_save[22]; 
										
										// Row 3 is locked during btl_jump or title_jump. It gets
										// no sound and no value change, and the draw code greys it
										// out.
										if(app.selOpt != 3 || (app.btl_jump == 0 && app.title_jump == 0))
										{
											snd_req_sub(app, 24,1);
										}

										// Row 9 opens the control-position screen. Row 4 opens the
										// yes/no window with the first answer preselected.
										if(app.selOpt == 9)
											menu_setting_init(app);
										else if(app.selOpt == 4 || app.selOpt == 99)
										{
											app.selSubMnu = 1;
											app.selAsk = 0;	/* initial */
										}
										else if(app.selOpt != 3 || (app.btl_jump == 0 && app.title_jump == 0))
										{
											dat = opt_dat_idx[app.selOpt];

											if(app.selOpt == 99 && app.sys_save[20] != 0)
                                            {
												app.sys_save[20] = 0;
												app.sys_save[sys_sav_tbl[dat]] = 0;
												app.sys_save[1] = 1;
												shared_data._soundFlg = 1;
											}

											// Moves to the next value and wraps to 0 after
											// opt_idx_cnt[dat]-1. Only option 20 is written
											// early, together with a vibration call (3 on advance,
											// 99 on wrap).
											i = app.sys_save[ sys_sav_tbl[dat] ];
											if(i < opt_idx_cnt[dat]-1)
											{
												i++;
												if(app.selOpt == 20)
												{
													app.sys_save[ sys_sav_tbl[dat] ] = (sbyte)i;
													vib_time_set(app, 3);
												}
											}
											else
											{
												i = 0;
												if(app.selOpt == 20)
												{
													app.sys_save[ sys_sav_tbl[dat] ] = (sbyte)i;
													vib_time_set(app, 99);
												}
											}
											
											// Choosing value 3 on row 8 enlarges the key image to
											// 120% and pulls its offset back inside the limits.
											// Example: the x limit 426 - key_w equals 470 - 44 -
											// key_w, so the right edge lands at 470. 270 is 610 -
											// 340 for y. Each call passes 9999 for the axis it
											// does not move.
											if(app.selOpt == 8)
											{/* 操作位置変更 */
												ply_next_pos_init(app);
												if(i == 3)
												{/* ★ */
													int key_w = get_sys_image_size(2,0) * 120 / 100;
													int key_h = get_sys_image_size(2,1) * 120 / 100;
													if(44 + shared_data.key_disp_ofs[0].ofsX + key_w > 470){
														key_pos_chg(426-key_w, 9999);
                                                    }

													if(340 + shared_data.key_disp_ofs[0].ofsY + key_h > 610){
														key_pos_chg(9999, 270-key_h);
                                                    }
													key_pos_save(app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
												}

												// Values above 1 go to 42 shifted down by 2,
												// so i = 3 stores 1. menu_setting_ctrl checks
												// 42 == 1 to use the scaled controller size.
												if(i > 1)
													app.sys_save[ 42 ] = (sbyte)(i-2);
												else
													app.sys_save[ 62 ] = (sbyte)i;
											}
											else if(app.selOpt == 99)
											{
												app.selSubMnu = 2;
											}
											
											// This is the only write of the new value for rows
											// other than 20. The whole save array is then stored.
											app.sys_save[ sys_sav_tbl[dat] ] = (sbyte)i;
											data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

											// The background effect is rebuilt only when entry 22
											// changes to or from 1. It keeps its position and uses
											// menu_bk for 1 and menu_bk2 for other values.
											if(old != app.sys_save[22])
											{
												if(old == 1 || app.sys_save[22] == 1)
												{
													ParticleScript2 p = GameObject.Find("Particle2").GetComponent<ParticleScript2>();
													Vector3 pos = app.menu_bk_efe_obj.transform.position;
													Destroy(app.menu_bk_efe_obj);
													app.menu_bk_efe_obj = null;
													if(app.sys_save[22] != 1)
														app.menu_bk_efe_obj = p.particle_obj_req("efe/menu_bk2");
													else
														app.menu_bk_efe_obj = p.particle_obj_req("efe/menu_bk");
													app.menu_bk_efe_obj.transform.position = pos;

													if(app.title_jump != 0){
														menu_bk_efe_stop(app);
													}
												}
											}
										}
									}
								}
							}
						}
						else if(app.selSubMnu==1)
						{
							// Answer 0 resets the two volumes (entries 2 and 26, which the gauges
							// draw) and entry 27, then applies them. Other answers close the
							// window unchanged. With selOpt 99 a wider set is reset too, including
							// entries 200 to 243 and the key position.
							if( (app.joyTrg & _KEY_DIR_SELECT) !=0 || watch != 0)
							{
								snd_req_sub(app, 24,1);
								
								app.selSubMnu = 0;
								
								if(app.selAsk == 0)
								{
									app.sys_save[2] = (sbyte)40;
									app.sys_save[ 26 ] = 60;
									app.sys_save[ 27 ] = 0;
									for(i=0; i<2; i++)
										snd_vol_chg_idx(i, app.sys_save[ sys_sav_tbl[opt_dat_idx[5+i]] ]);
									if(app.selOpt == 99)
									{
										app.sys_save[ 3 ] = 1;
										app.sys_save[ 18 ] = 0;
										app.sys_save[ 28 ] = 0;
										app.sys_save[ 30 ] = 0;
										app.sys_save[ 45 ] = 0;
										app.sys_save[ 22 ] = 1;
										app.sys_save[ 44 ] = 100;
										app.sys_save[ 141 ] = 100;
										app.sys_save[ 46 ] = 1;
										app.sys_save[ 42 ] = 0;
										app.sys_save[ 29 ] = 0;
										app.sys_save[ 51 ] = 0;
										app.sys_save[ 53 ] = 0;
										app.sys_save[ 54 ] = 2;
										app.sys_save[55] = 1;
										app.sys_save[56] = 1;
										app.sys_save[62] = 0;
										app.sys_save[63] = 0;
										app.sys_save[USER_KEY_BUTTON_MAX] = 1;
										app.sys_save[65] = 1;
										app.sys_save[67] = 0;
										app.sys_save[6] = 1;
										for(i=200; i<244; i++)
											app.sys_save[i] = 0;
										key_pos_chg(0, 0);
									}
									data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								}
							}
							else if( (app.joyCnt & 192) != 0 )
							{
								snd_req_sub(app, 23,1);
								// Left or right flips the answer between 0 and 1. The draw side
								// shows it as (selAsk + 1) & 1.
								app.selAsk = (app.selAsk + 1) & 1;
							}
						}
						else
						{
							if((app.joyTrg & _KEY_DIR_SELECT) != 0 || watch != 0)
							{
								snd_req_sub(app, 24,1);
								app.selSubMnu = 0;
							}
						}
					}

					// A nonzero result means a slide has finished. The cursor moves to the jump
					// target, or to the first row of the new page, and the hold step is reset.
					fe2 = menu_flick_ctrl(app, ref app.selOptSta, 4);
					if(fe2 != 0){
						if(app.menu_flick_jump_idx >= 0){
							app.selOpt = app.selOptSta = app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}
						else
							app.selOpt = app.selOptSta;
						app.genCnt = 0;
					}
				}
				else
				{
					app.sysTim --;
					// curTim follows sysTim modulo 3 while input is paused.
					app.curTim = (int)(app.sysTim % 3);
				}
			}
		}

		// In title mode, SOFT1 on the list sets title_menu_end_flg. On a later frame the first
		// branch restores the saved phase and BGM, saves, reports analytics, and clears title_jump
		// and the flag. SOFT1 in a sub state only returns to the list.
		if(app.title_jump != 0 && app.menu_act_time==0)
		{
			if(app.title_menu_end_flg != 0)
			{
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);

				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if(app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 7, 1, 1);

				vib_time_set(app, 99);
				txt_spd_chg(app);
				// scr_flg[140] snapshots entry 25 so menu_option_ret can detect a later change.
				app.scr_flg[140] = app.sys_save[25];

				app.title_jump = 0;
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

				analytics_setting(app);
				analytics_option_change_chk_exec(app);
				
				app.title_menu_end_flg = 0;
			}
			else if(app.selSubMnu==0 && (app.joyTrg & _KEY_DIR_SOFT1)!=0)
			{
				snd_req_sub(app, 24,1);

				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
				if(app.title_jump != 0)
				{
					menu_bk_efe_stop(app);
					app.menu_bk_efe_wait = 2;
				}
			}
			else if(app.selSubMnu != 0 && (app.joyTrg & _KEY_DIR_SOFT1)!=0)
			{
				snd_req_sub(app, 24,1);

				app.selSubMnu = 0;
			}
		}
	}

	/*====================================================================
	** メニュー【オプション】
	**
	** int	app
	**
	** 戻り値：なし
	======================================================================*/
	private void menu_option_draw(GameLib app)
	{
		int i, j, k, dat, t, scl_idx, fe, fe2, key_dt, px, py;
        string tim_str;
		int k_cnt = 1, old_flg = 0;
		int ofs = 21;
		int stIdx = app.selOptSta;
        int ii = 0;
		int base_y = 0;

		window_draw(app, 6, 8, 948, 104, 8192, 0, 100);
		window_draw(app, 72, 117, 816, 436, 32, 0, 100);


		// During a jump the page dots show the target page; otherwise they show the current page
		// with the slide offset.
		if(app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 127, 28,36, (ofs + 4 - 1)/4, app.menu_flick_jump_idx / 4, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 127, 28,36, (ofs + 4 - 1)/4, app.selOptSta / 4, app.menu_pos_add_x, 960);
		}
	
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		// Help text is drawn only while no slide is running, as three lines per option from
		// opt_setumei_tbl at opt_dat_idx * 3.
		if(app.menu_pos_add_x == 0)
		{
			if(app.selOpt == 3 && app.title_jump != 0)
			{
				drawString_sub(app, "タイトルでは変更できません。", 480, 16, 9);
			}
			else
			{
				for(i=0; i<3; i++)
					drawString_sub(app, opt_setumei_tbl[opt_dat_idx[app.selOpt]*3+i], 480, 16+i*30, 9);
			}
		}


		bgm_req(app, app.bk_bgm);

		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		// During a slide, two passes are drawn, the current page and its neighbour, after flushing
		// and resetting the zoom layer.
		if(app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], 0, -screen_ofy, 960, 640, 480 ,320);
			base_y = -screen_ofy;
			k_cnt = 2;
		}

		setClipPush();
		setClip(72, 117, 816, 436);
		for(ii=0; ii<k_cnt; ii++)
		{
			// When menu_pos_add_x > 0 the second pass draws the previous page one screen to the
			// left. Example: selOptSta 8 and offset 300 draws rows 4..7 at 300 - 960 = -660.
			// Otherwise it draws the next page one screen to the right.
			px = app.menu_pos_add_x;
			if(ii != 0 && app.menu_pos_add_x > 0)
				old_flg = -1;
			else
				old_flg = 1;

			if(app.menu_flick_jump_idx >= 0 && ii > 0)
				stIdx = app.menu_flick_jump_idx;
			else
				stIdx += 4 * ii * old_flg;
			px += 960 * (ii * old_flg);
			py = base_y;

			// Same rows-per-page rule as menu_option_ctrl, so touch keys and drawn rows stay in
			// step.
			fe = 4;
			if(stIdx == 4)
				fe = 3;
			dat = opt_dat_idx.Length;
			fe2 = dat / 4 * 4;
			if(fe2 == dat)
				fe2 -= 4;
			else if(stIdx >= fe2)
				fe = dat % 4;

			for(i=0; i<fe; i++)
			{
				j = stIdx+i;
				dat = opt_dat_idx[j];
				k = 3;
				if(app.selOpt == j)
				{
					if(app.selGrp!=0 || app.title_jump!=0)
						k = 0;
				}

				int move_y = 0;
				// Rows 4 to 7 are shifted down by 51 pixels. The touch areas and
				// gauges use the same shift.
				if(j >= 4 && j <= 7)
					move_y = 51;

				t = 128;
				key_dt = 1;
				scl_idx = 0;
				// Touch keys are set only when not sliding and no window is open. The bar rows get
				// a narrower area from x = 309 when selected and the full width otherwise. Other
				// rows get KEY_DIR_2 + i by their position on the page.
				if (app.menu_pos_add_x == 0 && app.selSubMnu == 0){
					if (j == 5) {
						scl_idx = KEY_DIR_ANA_ALL2;
						if (app.selOpt == j) {
							sys_key_req(scl_idx, 309, 299 + move_y, 604, 42, 1, 2);
						} else {
							sys_key_req(scl_idx, 0, 299 + move_y, 960, 42, 1, 2);
						}
					}
					else if (j == 6) {
						scl_idx = KEY_DIR_ANA_ALL3;
						if (app.selOpt == j) {
							sys_key_req(scl_idx, 309, 401 + move_y, 604, 42, 1, 2);
						} else {
							sys_key_req(scl_idx, 0, 401 + move_y, 960, 42, 1, 2);
						}
					}
					else
						scl_idx = KEY_DIR_2 + i;
				}

				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				k = 100;
				if(j == 3)
				{
					if(app.btl_jump != 0 || app.title_jump != 0)
					{
						__setColor(app, 0x949494);
						k = 50;
					}
				}

				if(j >= 5 && j <= 6)
					drawString_sub(app, opt_idx_str[dat], px+105, py+197+102*i+move_y, 8);
				else
					drawString_sub(app, opt_idx_str[dat], px+105, py+197+102*i+move_y, 8);

				k = 1;
				setHutiColor(app, 0);
				// With the menu focused, the selected row turns yellow and gets extra flags in t
				// and k for the cursor frame. Unselected rows use a dark brown.
				if(app.selOpt == j)
				{
					if(app.selGrp!=0 || app.title_jump!=0)
                    {
						__setColor(app, 0xffff00);
						k |= 4;
						t |= 16384;
					}
				}
				else
					__setColor(app, 0x493324);

				// The locked row 3 also loses its touch key.
				if(j == 3)
				{
					if(app.btl_jump != 0 || app.title_jump != 0)
					{
						__setColor(app, 0x989898);
						scl_idx = 0;
					}
				}

				if(j < 5 || j > 6)
				{
					int draw_x;
					int draw_y;
					draw_x = 693;
					draw_y = 194 + 102 * i + move_y;
					int sav = 0;
					// Options whose sys_sav_tbl entry is negative have no saved value and show
					// their first string.
					if(sys_sav_tbl[dat] >= 0)
					sav = app.sys_save[sys_sav_tbl[dat]];
					draw_win_cur_area(app, px+533, py+171+i*102+move_y + 5, 2*160, 57, t, 1, 100, scl_idx);
					if(j == 3 && (app.btl_jump != 0 || app.title_jump != 0))
					{
						drawString_sub(app, "－－－", px+draw_x, py+draw_y, k);
					}
					else{
						drawString_sub_key(app, opt_dat_str[dat][sav],px+draw_x, py+draw_y,k,scl_idx);
						}
				}

				// The gauges read entries 2 and 26 directly, the same entries the volume reset
				// writes.
				if(j == 5)
					vol_gage_draw(app,app.sys_save[2], 100, px + 359, py+299+move_y,504);
				else if(j == 6)
					vol_gage_draw(app,app.sys_save[26], 100, px + 359, py+299+102+move_y,504);
			}
		}

		// Restores the normal layer after the two-pass slide drawing.
		if(app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
		}
		setClipPop();

		menu_allow_draw(app, 10, 892, 288);


		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
        tim_str = "";
        if (shared_data.crack_flg != 0)
		{
			tim_str += "a";
		}
		
		string str;
		int ver_str_x = 40;
		int ver_str_y = 605;
		int clickArea = 10;

		// The selEqu toggle from menu_option_ctrl picks between ver_str with tim_str appended and
		// a fixed string. The text doubles as touch key KEY_DIR_11 with a 10-pixel margin.
		if(app.selEqu==0){
			str = ver_str + tim_str;
		}else{
			str = "Build:2017/06/08 19:14";
		}
		
		drawString_sub(app, str, ver_str_x, ver_str_y, 8);
		sys_key_req(KEY_DIR_11, ver_str_x - clickArea, ver_str_y - clickArea, get_str_width(str) + clickArea*2, font_size + clickArea*2, 1, 2);

		if(app.selSubMnu != 0)
		{
			if(app.selSubMnu == 1)
			{
				// The yes/no window dims the screen and asks question 8 for row 4 and question 9
				// otherwise.
				fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
				if(app.selOpt == 4)
				{
					sel_window_draw(app, 5, 220, menu_sel_str_tbl[8], menu_sel_ans_str_tbl[8],2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
				}
				else
				{
					sel_window_draw(app, 5, 220, menu_sel_str_tbl[9], menu_sel_ans_str_tbl[9], 2, (app.selAsk + 1) & 1, KEY_DIR_1, 1);
				}
			}
		}

		drawButtonEula(app);
	}

	/*====================================================================
	** メニュー【オプション】
	**
	** int	app
	**
	** 戻り値：なし
	======================================================================*/
	private void menu_option_ret(GameLib app)
	{
		// From the list, this saves, applies vibration and text speed, reports a difficulty change
		// if entry 25 differs from the scr_flg[140] snapshot, returns to menu 7 and closes. From a
		// sub state it only returns to the list.
		if(app.selSubMnu == 0)
		{
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

			analytics_setting(app);
			analytics_option_change_chk_exec(app);

			vib_time_set(app, 99);
			txt_spd_chg(app);

			if(app.scr_flg[140] != app.sys_save[25]){
				int storyNum = get_story_quest_num(app);
				// & 255 turns the signed stored byte into 0..255.
				analytics_gameLV_change(app, app.sys_save[25] & 255, storyNum, 1);
			}
			app.scr_flg[140] = app.sys_save[25];

			app.chrMakChk = true;
			app.selMnu = 7;
			sel_ctrl_sub_init(app,2, app.selSys, 7, 4, 1);
			app.sub_cock_draw_cancel_flg = 0;
			app.selGrp = 0;
			app.selOpt = 0;
			app.genCnt = 0;
			app.selEqu = 0;
			kill_menu(); 	/* 自分を終了させる */
		}
		else
		{
			app.selSubMnu = 0;
		}
	}

	/*====================================================================
	** メニュー【操作位置設定】
	**
	** int	app
	**
	** 戻り値：なし
	======================================================================*/
	private void menu_setting_init(GameLib app)
	{
		// selEqu and genCnt are reused as the x and y key offset, selAsk picks one of four
		// buttons, selItm = 1 means move mode and selUse is the key-repeat speed-up.
		app.selAsk = 0;
		app.genFlg = 0;
		app.selEqu = shared_data.key_disp_ofs[0].ofsX;
		app.genCnt = shared_data.key_disp_ofs[0].ofsY;
		app.selItm = 0;
		app.selUse = 0;
		if(app.title_jump != 0)
		{
			app.sub_menu_flg = 1;
		}
		else
		{
			add_menu(menu_setting_ctrl, menu_setting_draw, menu_setting_ret);
		}
	}

	/*====================================================================
	** メニュー【操作位置設定】
	**
	** int	app
	**
	** 戻り値：なし
	======================================================================*/
	private void menu_setting_ctrl(GameLib app)
	{
		int i, w, h;
        int genFlg = 0;
		int ofsx = 44;
		int ofsy = 340;

		if(app.menu_act_time==0 && app.title_menu_end_flg==0)
		{
			if(app.selGrp!=0 || app.title_jump!=0)
			{
				// Releasing on a new button selects it, with a sound in key mode or an immediate
				// confirm in touch mode. Releasing on the current button confirms it.
				if((app.joyCnt & 1225) == 0 && ((app.joyOldOffTrg & 245760) != 0))
				{
					i = get_sc_key_idx( app.joyOldOffTrg & 245760 );
					if(i!=app.selAsk)
					{
						app.selAsk = i;
						if(touch_mode==0)
						{
							snd_req_sub(app, 23,1);
						}
						else
						{
							genFlg = 1;
						}
					}
					else
					{
						genFlg = 1;
					}
				}

				if((app.joy & (_KEY_DIR_ANA_ALL2)) != 0 || (app.selItm != 0 && (app.joy & DEF_KEY_MOVE) != 0))
				{
					w = get_sys_image_size(2,0);
					h = get_sys_image_size(2,1);
					// The 120% size must match the one used when the offset was clamped in
					// menu_option_ctrl.
					if(app.sys_save[ 28 ]==3 || app.sys_save[ 42 ]==1)
					{
						w = w * 120/100;
						h = h * 120/100;
					}

					if((app.joy & (_KEY_DIR_ANA_ALL2)) != 0)
					{
						// A drag centres the image on the touch point, relative to the 44/340 base
						// position.
						app.selEqu = shared_data.analog_gage_x_w[1] - w / 2 - ofsx;
						app.genCnt = shared_data.analog_gage_y_w[1] - h / 2 - ofsy - screen_ofy * 2;
					}
					else
					{
						if((app.joy & 1) != 0)
						{
							// Each held frame steps 10 + selUse, with selUse capped at 10: 10, 11
							// and so on up to 20.
							app.genCnt -= 10+app.selUse;
							app.selUse ++;
							if(app.selUse > 10)
								app.selUse = 10;
						}
						if((app.joy & 8) != 0)
						{
							app.genCnt += 10+app.selUse;
							app.selUse ++;
							if(app.selUse > 10)
								app.selUse = 10;
						}
						if((app.joy & 128) != 0)
						{
							app.selEqu -= 10+app.selUse;
							app.selUse ++;
							if(app.selUse > 10)
								app.selUse = 10;
						}
						if((app.joy & 64) != 0)
						{
							app.selEqu += 10+app.selUse;
							app.selUse ++;
							if(app.selUse > 10)
								app.selUse = 10;
						}
					}

					// Keeps ofsx + x within [30, 470 - w] and ofsy + y within [170, 610 -
					// h]. If the size exceeds the range, the left and top limits win.
					if(ofsx + app.selEqu < 30)
					{
						app.selEqu = 30 - ofsx;
					}
					else if(ofsx + app.selEqu + w > 470)
					{
						app.selEqu = 470 - ofsx - w;
					}

					if(ofsy + app.genCnt < 160+10)
					{
						app.genCnt = 160+10 - ofsy;
					}
					else if(ofsy + app.genCnt + h > 610)
					{
						app.genCnt = 610 - ofsy - h;
					}
				}
				else if(app.selItm == 0 || genFlg==1)
				{
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || genFlg==1)
					{
						snd_req_sub(app, 24,1);

						// Answer 0 applies and saves the offset in title mode, or leaves through
						// menu_setting_ret. Answer 1 resets the offset and both scales to 100, or
						// places the enlarged image so its bottom is at 610. Answers 2 and 3 step
						// entry 44 or 141 by 10 and wrap 100 to 10.
						if(app.selAsk == 0)
						{
							app.genFlg = 1;
							if(app.title_jump != 0)
							{
								app.genFlg = 0;
								app.sub_menu_flg = 0;
								app.selItm = 0;
								app.selUse = 0;
								key_pos_chg(app.selEqu,app.genCnt);
								key_pos_save(app, app.selEqu, app.genCnt);
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							}
							else
							{
								app.selItm = 0;
								app.selUse = 0;
								menu_setting_ret(app);
							}
						}
						else if(app.selAsk == 1)
						{
							app.selEqu = 0;
							app.genCnt = 0;
							app.sys_save[ 44 ] = 100;
							app.sys_save[ 141 ] = 100;
							if(app.sys_save[ 28 ]==3 || app.sys_save[ 42 ]==1)
							{
								app.genCnt = 610 - (340 + get_sys_image_size(2,1) * 120/100);
							}
						}
						else if(app.selAsk == 2)
						{
							app.sys_save[ 44 ] += 10;
							if(app.sys_save[ 44 ] > 100)
								app.sys_save[ 44 ] = 10;
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
						else
						{
							app.sys_save[ 141 ] += 10;
							if(app.sys_save[ 141 ] > 100)
								app.sys_save[ 141 ] = 10;
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
					}
					else if((app.joyCnt & 128) != 0)
					{
						snd_req_sub(app, 23,1);
						app.selItm = 1;
					}
					else if((app.joyCnt & 9) != 0)
					{
						snd_req_sub(app, 23,1);
						if((app.joyCnt & 8) != 0)
						{
							app.selAsk ++;
							if(app.selAsk > 3)
								app.selAsk = 0;
						}
						else
						{
							app.selAsk --;
							if(app.selAsk < 0)
								app.selAsk = 3;
						}
					}
				}
				else
				{
					// Releasing the direction keys resets the speed-up.
					if((app.joy & DEF_KEY_MOVE) == 0)
						app.selUse = 0;
				}
			}
		}

		if(app.title_jump != 0 && app.menu_act_time==0)
		{
			if(app.title_menu_end_flg != 0)
			{
				app.sub_menu_flg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				// Once the title menu is ending, the frame is handed to menu_option_ctrl so it can
				// finish leaving.
				menu_option_ctrl(app);
			}
			else if((app.joyTrg & _KEY_DIR_SOFT1)!=0)
			{
				snd_req_sub(app, 24,1);
				// SOFT1 first leaves move mode, then closes the screen without saving and clears
				// the offset fields.
				if(app.selItm != 0)
				{
					app.selItm = 0;
				}
				else
				{
					app.genFlg = 0;
					app.genCnt = 0;
					app.selEqu = 0;
					app.sub_menu_flg = 0;
				}
			}
		}
	}
}
