/*
 * Runs the save-slot menu: menu_save_ctrl reads input each frame, menu_save_draw renders the
 * matching screen, menu_save_ret handles leaving, and menu_load_init sets up the related load
 * menu. The phase lives in app.sys_menu_pha. In 25 the player browses slot pages, in 26 a save is
 * confirmed, 27 shows success and 28 shows failure. An interstitial ad may be scheduled by a
 * successful save through app.save_admob_req_wait, and while that countdown runs the ctrl and ret
 * methods do nothing else. The slot's three preview images are cached in
 * app.menu_save_otomo_img_keep and reloaded into image slots 52 to 54 only when their ids change.
 */
using System;
using System.Xml.Serialization;

public partial class gameSystem
{
	/// <summary>
	/// Per-frame input handler. The ad countdown is checked first and returns early. Phase input is
	/// only read while menu_act_time and title_menu_end_flg are both 0, and the back-to-title check
	/// at the end runs last.
	/// </summary>
	private void menu_save_ctrl(gameSystem.GameLib app)
	{
		int ret;
		int touch_kettei_flg = 0;
		long touch_game_time;
		long now_game_time;
		// Set to 1 by any branch that handled a key or changed phase this frame, so the back-key
		// check at the bottom cannot fire in the same frame.
		long save_result = 0;
		// The same test and the same cptDrw bit are repeated at the top of menu_save_ret.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0) {
			app.cptDrw |= 0x4000000;
		}
		// Counts down from the 15 set after a successful save. When it reaches 0 the interstitial
		// is loaded and requested. Every frame of the wait returns here, so no menu input is read
		// until it ends.
		if (app.save_admob_req_wait > 0) {
			app.save_admob_req_wait--;
			if (app.save_admob_req_wait == 0) {
				interstitial_load_request (app, 1, 0);
				interstitial_request_flg = 1;
				interstitial_req (app, -1, 0);
				menu_ret_snd_cancel_flg = 1;
			}
			return;
		}
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			int flick_ret;
			if (app.sys_menu_pha == 25) {
				// menu_flick_chk returns 0 when no flick edge applies, 2 to jump to the first page
				// and 3 to jump to the last page (selEqu - 1).
				flick_ret = menu_flick_chk (app, app.menu_csr, app.selEqu - 1);
				if (flick_ret == 0) {
					// The page indicator returns a 1-based page number, or 0 when untouched.
					// Touching the current page only resets the touch state. Any other page starts
					// an animated jump to it.
					flick_ret = page_window_touch_ctrl (app, 480, 186, 28, 36, app.selEqu, app.menu_csr);
					if (flick_ret > 0) {
						if (flick_ret - 1 != app.menu_idx_start) {
							snd_req_sub (app, 24, 1);
							menu_flick_set (app, flick_ret - 1, app.menu_idx_start, 1, 0);
						} else {
							page_window_touch_init (app);
						}
					}
				} else {
					if (flick_ret == 2) {
						menu_flick_set (app, 0, app.menu_idx_start, 1, 1);
					} else {
						if (flick_ret == 3) {
							menu_flick_set (app, app.selEqu - 1, app.menu_idx_start, 1, 1);
						}
					}
				}
				// Slots can only be picked when no return-to-title dialog is open (genCnt 0) and
				// selGrp or title_jump is set. Otherwise menu_sel is -1 and nothing opens.
				if (app.genCnt == 0) {
					if (app.selGrp != 0 || app.title_jump != 0) {
						app.menu_sel = menu_proc (app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
					} else {
						app.menu_sel = -1;
					}
				} else {
					app.menu_sel = -1;
				}
				// A nonzero result means a page change has finished. A pending jump target wins
				// over the cursor and is then cleared back to -1.
				flick_ret = menu_flick_ctrl (app, ref app.menu_csr, 1);
				if (flick_ret != 0) {
					if (app.menu_flick_jump_idx >= 0) {
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					} else {
						app.menu_idx_start = app.menu_csr;
					}
					// Element 0 nonzero marks a slot holding data, and elements 122 to 124 hold
					// its three image ids. All changed slots are freed before any new image is
					// set. The keep array is updated so unchanged images are not reloaded.
					if (app.sav_tmp_dat [app.menu_csr] [0] != 0) {
						if (app.menu_save_otomo_img_keep [0] != app.sav_tmp_dat [app.menu_csr] [122]) {
							Iimage_free (52);
						}
						if (app.menu_save_otomo_img_keep [1] != app.sav_tmp_dat [app.menu_csr] [123]) {
							Iimage_free (53);
						}
						if (app.menu_save_otomo_img_keep [2] != app.sav_tmp_dat [app.menu_csr] [124]) {
							Iimage_free (54);
						}
						if (app.menu_save_otomo_img_keep [0] != app.sav_tmp_dat [app.menu_csr] [122]) {
							menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [122], 0);
							app.menu_save_otomo_img_keep [0] = app.sav_tmp_dat [app.menu_csr] [122];
						}
						if (app.menu_save_otomo_img_keep [1] != app.sav_tmp_dat [app.menu_csr] [123]) {
							menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [123], 1);
							app.menu_save_otomo_img_keep [1] = app.sav_tmp_dat [app.menu_csr] [123];
						}
						if (app.menu_save_otomo_img_keep [2] != app.sav_tmp_dat [app.menu_csr] [124]) {
							menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [124], 2);
							app.menu_save_otomo_img_keep [2] = app.sav_tmp_dat [app.menu_csr] [124];
						}
					}
				}
				if (app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0) {
					// A slot was chosen with none of the 0x300 trigger bits down, so the confirm
					// dialog opens (phase 26) with answer 0 preselected.
					if (app.menu_sel != -1 && (app.joyTrg & 0x300L) == 0L && app.genCnt == 0) {
						app.selAsk = 0;
						sel_ctrl_init (app, 1, app.selAsk, 2);
						app.sys_menu_pha = 26;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3L;
					} else {
						// genCnt nonzero means the return-to-title dialog is open; the draw code
						// shows it when genCnt is 1. genFlg holds the highlighted answer.
						if (app.genCnt != 0) {
							if ((app.joyCnt & 1225L) == 0L) {
								if ((app.joyOldOffTrg & 0x600000L) != 0L) {
									// Subtracting 7 from the key index gives the touched button.
									// Tapping a new button moves the highlight, and in touch mode
									// also confirms it. Tapping the highlighted one confirms.
									ret = get_sc_key_idx (app.joyOldOffTrg & 0x600000L) - 7;
									if (app.genFlg != ret) {
										app.genFlg = (sbyte)ret;
										if (touch_mode == 0) {
											snd_req_sub (app, 23, 1);
										} else {
											touch_kettei_flg = 1;
										}
									} else {
										touch_kettei_flg = 1;
									}
								}
							}
							// A 0x400 trigger or a touch confirm takes the confirm path. A 0x100
							// trigger alone backs out by decrementing genCnt, which is clamped at
							// 0.
							if ((app.joyTrg & 0x500L) != 0L || touch_kettei_flg != 0) {
								if ((app.joyTrg & 0x400L) != 0L || touch_kettei_flg != 0) {
									snd_req_sub (app, 24, 1);
									// Confirming answer 0 at depth 1 stops the background effect
									// and moves the game to phase 122.
									if (app.genCnt == 1 && app.genFlg == 0) {
										menu_bk_efe_stop (app);
										app.menu_bk_efe_wait = 2;
										app.gamPha = 122;
									} else {
										if (app.clr_save_flg == 0) {
											app.sftKeyChg = 3;
										} else {
											app.sftKeyChg = 9;
											app.sftKeyChg2 = 0;
										}
										if (app.taiken_save_flg != 0) {
											app.sftKeyChg = 9;
											app.sftKeyChg2 = 0;
										}
										app.genCnt--;
										if (app.genCnt < 0) {
											app.genCnt = 0;
										}
									}
								} else {
									snd_req_sub (app, 24, 1);
									if (app.clr_save_flg == 0) {
										app.sftKeyChg = 3;
									} else {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0) {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt--;
									if (app.genCnt < 0) {
										app.genCnt = 0;
									}
								}
							} else {
								if ((app.joyCnt & 192L) != 0L && app.genCnt <= 2) {
									// + binds tighter than &, so this toggles between 0 and 1: 0
									// becomes 1 and 1 becomes 0.
									app.genFlg = (sbyte)(app.genFlg + 1 & 1);
									snd_req_sub (app, 23, 1);
								}
							}
							// Unless exactly one dialog level is open, return here and skip the
							// back-key check at the end.
							if (app.genCnt != 1) {
								return;
							}
						}
					}
				}
			} else {
				if (app.sys_menu_pha == 26) {
					// The time is read once so that both game_save calls below store the same
					// value.
					touch_game_time = now_game_time = now_get_game_time (app);
					if ((app.joyOldOffTrg & 0x600000L) != 0L) {
						ret = get_sc_key_idx (app.joyOldOffTrg & 0x600000L) - 7;
						if (app.selAsk != ret) {
							app.selAsk = ret;
							sel_ctrl_init (app, 1, app.selAsk, 2);
							if (touch_mode == 0) {
								snd_req_sub (app, 23, 1);
							} else {
								touch_kettei_flg = 1;
							}
						} else {
							touch_kettei_flg = 1;
						}
					} else {
						app.selAsk = sel_ctrl (app);
					}
					// 0x100 cancels back to the slot list without saving.
					if ((app.joyTrg & 0x100L) != 0L) {
						snd_req_sub (app, 24, 1);
						app.sys_menu_pha = 25;
						save_result = 1;
						if (app.clr_save_flg != 0) {
							app.sftKeyChg = 9;
						}
						app.sftKeyChg2 = 0;
					} else {
						if ((app.joyTrg & 0x400L) != 0L || touch_kettei_flg != 0) {
							app.sys_menu_pha = 25;
							save_result = 1;
							app.joy_wait = 3L;
							snd_req_sub (app, 24, 1);
							if (app.clr_save_flg != 0 || app.taiken_save_flg != 0) {
								app.sftKeyChg = 9;
							}
							// Only answer 0 saves. Any other confirmed answer just returns to
							// phase 25.
							if (app.selAsk == 0) {
								// These script values are set before the save and restored from
								// keep_msg_game afterwards, so the written data carries these
								// temporary values.
								if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
									if (app.kakin_shop_flg == 0) {
										app.scr_hensu[258] = 1;
										app.scr_hensu[437] = 0;
										app.scr_hensu[438] = 0;
									}
								}
								if (isKakinShop (app)) {
									// Slot index 3 is skipped by the list. menu_sel 0 to 2 map to
									// themselves and menu_sel 3 maps to 4, for example.
									if (app.menu_sel < 3) {
										this.indexAutoSaveKakinShop = app.menu_sel;
									} else {
										this.indexAutoSaveKakinShop = app.menu_sel + 1;
									}
									app.sys_menu_pha = 27;
								}
								app.startGameTime = currentTimeMillis ();
								if (app.menu_sel < 3) {
									save_result = game_save (app, now_game_time, app.menu_sel);
								} else {
									save_result = game_save (app, now_game_time, app.menu_sel + 1);
								}
								// Slot 3 is written on every save in addition to the chosen slot.
								// Its result is ignored.
								game_save (app, now_game_time, 3);
								// Rebuilds sav_tmp_dat from the new save, which is why the image
								// cache is compared again below.
								save_item_make (app);
								// A positive result shows the success screen (27); zero or less
								// shows the failure screen (28).
								if (save_result > 0L) {
									app.sys_menu_pha = 27;
									analytics_item_send (app);
									// Both shop branches give the same result. The cancel flag is
									// set for shop state 2, or for gacha with review_flg clear.
									if (app.kakin_shop_flg == 2 && this.menu_func_exec_idx == 2) {
										interstitial_request_cancel_flg = 1;
									} else {
										if (app.kakin_shop_flg == 2) {
											interstitial_request_cancel_flg = 1;
										} else {
											if (app.review_flg == 0 && app.kakin_gatya_flg > 0) {
												interstitial_request_cancel_flg = 1;
											}
										}
									}
									// With no cancel the interstitial waits for the
									// 15-frame countdown at the top of the ctrl method.
									// With cancel set it is requested at once.
									if (app.save_admob_req_flg != 0) {
										if (interstitial_request_cancel_flg == 0) {
											app.save_admob_req_wait = 15;
										} else {
											interstitial_request_flg = 1;
											interstitial_req (app, -1, 0);
											menu_ret_snd_cancel_flg = 1;
										}
									}
									app.save_admob_req_flg = 0;
									if (app.sav_tmp_dat [app.menu_csr] [0] != 0) {
										if (app.menu_save_otomo_img_keep [0] != app.sav_tmp_dat [app.menu_csr] [122]) {
											Iimage_free (52);
										}
										if (app.menu_save_otomo_img_keep [1] != app.sav_tmp_dat [app.menu_csr] [123]) {
											Iimage_free (53);
										}
										if (app.menu_save_otomo_img_keep [2] != app.sav_tmp_dat [app.menu_csr] [124]) {
											Iimage_free (54);
										}
										if (app.menu_save_otomo_img_keep [0] != app.sav_tmp_dat [app.menu_csr] [122]) {
											menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [122], 0);
											app.menu_save_otomo_img_keep [0] = app.sav_tmp_dat [app.menu_csr] [122];
										}
										if (app.menu_save_otomo_img_keep [1] != app.sav_tmp_dat [app.menu_csr] [123]) {
											menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [123], 1);
											app.menu_save_otomo_img_keep [1] = app.sav_tmp_dat [app.menu_csr] [123];
										}
										if (app.menu_save_otomo_img_keep [2] != app.sav_tmp_dat [app.menu_csr] [124]) {
											menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [124], 2);
											app.menu_save_otomo_img_keep [2] = app.sav_tmp_dat [app.menu_csr] [124];
										}
									}
								} else {
									app.sys_menu_pha = 28;
								}
								// Restoration of the script values happens whether the save
								// succeeded or not. In the shop case the shop flag becomes 3
								// instead.
								menu_ret_cancel_flg = 1;
								if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
									if (app.kakin_shop_flg == 0) {
										app.scr_hensu[437] = app.keep_msg_game[0];
										app.scr_hensu[438] = app.keep_msg_game[1];
										app.scr_hensu[258] = app.keep_msg_game[2];
									} else {
										app.kakin_shop_flg = 3;
									}
								}
							}
						}
					}
				} else {
					if (app.sys_menu_pha == 28) {
						// Any of the 0x4500 bits dismisses the failure screen. Both branches play
						// the same sound.
						if ((app.joyTrg & 0x4500L) != 0L) {
							if ((app.joyTrg & 0x100L) != 0L) {
								snd_req_sub (app, 24, 1);
							} else {
								snd_req_sub (app, 24, 1);
							}
							if (app.clr_save_flg == 0) {
								app.sftKeyChg = 3;
							} else {
								app.sftKeyChg = 9;
							}
							if (app.taiken_save_flg != 0) {
								app.sftKeyChg = 9;
							}
							app.genCnt = 0;
							app.sftKeyChg2 = 0;
							app.sys_menu_pha = 25;
							app.joy_wait = 3L;
							menu_ret_cancel_flg = 0;
							save_result = 1;
							if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
								if (app.kakin_shop_flg != 0) {
									// In a shop or review jump, a nonzero shop flag is moved to
									// state 2 before returning to the slot list.
									app.kakin_shop_flg = 2;
								}
							}
						}
					} else {
						// Success screen: dismissed by a 0x500 trigger or a 0x4000 release.
						if ((app.joyTrg & 0x500L) != 0L || (app.joyOldOffTrg & 0x4000L) != 0L) {
							if ((app.joyTrg & 0x100L) != 0L) {
								snd_req_sub (app, 24, 1);
							} else {
								snd_req_sub (app, 24, 1);
							}
							if (app.clr_save_flg == 0) {
								app.sftKeyChg = 3;
							} else {
								app.sftKeyChg = 9;
							}
							if (app.taiken_save_flg != 0) {
								app.sftKeyChg = 9;
							}
							app.genCnt = 0;
							app.sftKeyChg2 = 0;
							app.sys_menu_pha = 25;
							app.joy_wait = 3L;
							menu_ret_cancel_flg = 0;
							save_result = 1;
							if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
								if (app.review_flg == 0) {
									interstitial_request_cancel_flg = 1;
								}
								// sys_menu_pha is already 25 here, so menu_save_ret runs its full
								// exit branch, as long as no ad countdown is pending.
								menu_save_ret (app);
								app.selSys = 0;
								app.selGrp = 0;
								app.kakin_jump_flg = 0;
								if (app.kakin_shop_flg == 0) {
									app.mnuFlg = 0;
									app.cptDrw &= ~0x20;
									app.scr_hensu[258] = 0;
								} else {
									app.kakin_shop_flg = 1;
								}
								app.sftKeyChg = 3;
								app.sftKeyChg2 = 0;
								if (app.review_flg != 0) {
									review_jump_set (app);
								} else {
									// isKoukokuClear is one-shot. It is cleared before the shop
									// phase change.
									if (this.isKoukokuClear) {
										this.isKoukokuClear = false;
										changePhaseKakinShop (app, 2);
									}
								}
								kakin_sel_ctrl_init (app, app.selGrp);
							} else {
								if (app.kakin_gatya_flg > 0) {
									// menu_save_ret copies selOpt into selSys and clears
									// kakin_gatya_flg only when selSys is 0. Setting selOpt to 1
									// around the call keeps the gacha flag.
									app.selOpt = 1;
									interstitial_request_cancel_flg = 1;
									menu_save_ret (app);
									app.selOpt = 0;
									app.sftKeyChg = 3;
									app.sftKeyChg2 = 0;
								}
							}
						}
					}
				}
			}
		}
		// Back key on the title-jump slot list, only when nothing else happened this frame and no
		// dialog is open.
		if (app.title_jump != 0 && app.menu_act_time == 0 && save_result == 0 && app.sys_menu_pha == 25 && app.genCnt == 0 && (app.joyTrg & 0x100L) != 0L) {
			snd_req_sub (app, 24, 1);
			// Outside clear and trial saves, the selection state saved in the bk_ fields, the game
			// phase and the BGM are restored. Otherwise the return-to-title dialog opens at depth
			// 1 with answer 1 highlighted.
			if (app.clr_save_flg == 0 && app.taiken_save_flg == 0) {
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req (app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 20;
					app.sync_time = 55;
					app.mnuFlg &= ~0x30;
					app.map_rewrite_flg = 1;
					app.scr_hensu[258] = 0;
				}
				sel_ctrl_sub_init (app, 2, app.selSys, 7, 4, 1);
				app.title_jump = 0;
			} else {
				app.genCnt = 1;
				app.genFlg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}
	/// <summary>
	/// Draws the save screen for the current sys_menu_pha, layering dialog overlays over the slot
	/// list.
	/// </summary>
	private void menu_save_draw(gameSystem.GameLib app)
	{
		string[] buf =  new string[2];
		string[] mode_str_tbl =  new string[]{"データセーブ", "データロード"};
		int[] win_pt_tbl =  new int[]{16640, 256, 147712, 256};
		int[] col_tbl =  new int[]{16776960, 16777215};
		int[] icon_tbl =  new int[]{436, 437};
		int i;
		int idx;
		int ofx = 0;
		int ofy = 0;
		int add_x;
		int add_y;
		int start_x = 1;
		int add_x_n = 1;
		gameSystem.RectInt s_rect =  new gameSystem.RectInt (6, 66, 948, 456);
		idx = app.menu_csr;
		this.setFont (0, 24);
		if (!isKakinShop (app) && app.clr_save_flg == 0) {
			for (i = 0; i < 2; i++) {
				// Tables hold two window patterns per tab. Indexes 2 and 3 are used when
				// sys_save[31] and genCnt2 are both nonzero.
				if (app.sys_save [31] != 0 && app.genCnt2 != 0) {
					this.window_draw (app, 230 + i * 260, 56, 240, 54, win_pt_tbl [i + 2], 0, 100);
				} else {
					this.window_draw (app, 230 + i * 260, 56, 240, 54, win_pt_tbl [i], 0, 100);
				}
				this.draw_ptn_sub (app, icon_tbl [i], 242 + i * 260, 62, 50, 50, 0);
				this.__setColor (app, col_tbl [i]);
				this.drawString_sub (app, mode_str_tbl [i], 242 + 50 + i * 260, 78, 8);
			}
		}
		// && binds tighter than ||, so gamPha == 16 alone shows the key.
		if ((app.gamPha == 25 || app.gamPha == 13) && app.sys_menu_pha == 25 || app.gamPha == 16) {
			if (app.genCnt == 0 && !isKakinShop (app)) {
				sys_key_req (KEY_DIR_10, 480 + 10, 56, 240, 54, 1, 2);
			}
		}
		this.setFont (0, 20);
		this.window_draw (app, 72, 110, 816, 62, 32, 0, 100);
		this.window_draw (app, 72, 176, 816, 296, 32, 0, 100);
		this.window_draw (app, 170, 216, 620, 224, 2048, 0, 100);
		this.window_draw (app, 72, 478, 816, 48, 32, 0, 100);
		// Bottom bar, 110 px tall at y 530 on the 960x640 screen.
		this.window_draw (app, 0, 640 - 110, 960, 110, 4, 2, 100);
		this.draw_ptn (app, 480 + 30, 240 + 12, 117);
		// While a page jump animates, the indicator already shows the target page.
		if (app.menu_flick_jump_idx >= 0) {
			page_window_draw (app, 480, 186, 28, 36, app.selEqu, app.menu_flick_jump_idx, 0, 960);
		} else {
			page_window_draw (app, 480, 186, 28, 36, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
		}
		drag_area_set (0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		if (app.menu_pos_add_x != 0) {
			req_flush (1);
			g2d_req_init (layer_zoom [cam_layer], (float)ofx, (float)(ofy - (screen_ofy * 2)), 960, 640, 480, 320);
			clip_enable_flg = false;
			ofx = 0;
			ofy = 0;
			start_x = 2;
		}
		drawLinePoly (176 + 12, 216 + 49, 662 + 112, 216 + 49, 0, 13812368, 0);
		drawLinePoly (176 + 12, 216 + 50, 662 + 112, 216 + 50, 0, 13812368, 0);
		// Example: menu_csr 2 with menu_pos_add_x 100 gives add_x_n -1, so the second pass draws
		// page 1 at 72+98+100-960 = -690. With -100 it draws page 3 at 70+960 = 1030.
		for (i = 0; i < start_x; i++) {
			add_x = ofx + 72 + 98 + app.menu_pos_add_x;
			if (i != 0) {
				if (app.menu_pos_add_x > 0) {
					add_x_n = -1;
				}
			}
			if (app.menu_flick_jump_idx >= 0 && i > 0) {
				idx = app.menu_flick_jump_idx;
			} else {
				idx += i * add_x_n;
			}
			add_x += 960 * (i * add_x_n);
			add_y = ofy + 176 + 40;
			this.save_item_draw (app, idx, add_x, add_y, idx, 0);
		}
		// idx was changed by the loop above and is reset so the clipped second pass starts at the
		// cursor again.
		idx = app.menu_csr;
		setClipPush ();
		setClip (176 + 3, 216, 662 - 60, 224);
		// Second pass with mode 1, drawn inside the clip rectangle set above and 15 px higher than
		// the first.
		for (i = 0; i < start_x; i++) {
			add_x = ofx + 72 + 98 + app.menu_pos_add_x;
			if (i != 0) {
				if (app.menu_pos_add_x > 0) {
					add_x_n = -1;
				}
			}
			if (app.menu_flick_jump_idx >= 0 && i > 0) {
				idx = app.menu_flick_jump_idx;
			} else {
				idx += i * add_x_n;
			}
			add_x += 960 * (i * add_x_n);
			add_y = ofy + 176 + 25;
			this.save_item_draw (app, idx, add_x, add_y, idx, 1);
		}
		// Restores the default zoom and re-enables clipping after the slide pass.
		if (app.menu_pos_add_x != 0) {
			req_flush (1);
			g2d_req_init (layer_zoom [cam_layer]);
			clip_enable_flg = true;
		}
		setClipPop ();
		this.menu_allow_draw (app, 48 + 97, 757, 176 + 122);
		if (isKakinShop (app)) {
			drawSaveChar (app, 0, 0, s_rect, 0, KEY_DIR_11);
		}
		if (app.sys_menu_pha == 25) {
			// Return-to-title dialog. (genFlg + 1) & 1 flips the stored answer into the window's
			// highlight index.
			if (app.genCnt != 0 && app.genCnt == 1) {
				buf [0] = "タイトルに戻りますか？";
				buf [1] = string.Empty;
				fillRectRGB (0, 0, 960, 640, 0x7f000000, 0, 1);
				this.sel_window_draw (app, 5, 220, buf, ask_str, 2, app.genFlg + 1 & 1, KEY_DIR_8, 1);
			}
		} else {
			if (app.sys_menu_pha == 26) {
				// In the shop the question asks whether to make the slot the save location.
				// Otherwise it asks to overwrite when the slot holds data, or to save to an empty
				// one. The shown number is menu_sel + 1.
				int win_idx = 6;
				if (isKakinShop (app)) {
					win_idx = USER_KEY_BUTTON_MAX;
					buf [0] = string.Format ("データ．{0}をセーブ場所にしますか？", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
				} else {
					if (app.sav_tmp_dat [app.menu_sel] [0] != 0) {
						buf [0] = string.Format ("データ．{0}を上書きしてセーブしますか？", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
					} else {
						buf [0] = string.Format ("データ．{0}にセーブしますか？", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
					}
				}
				buf [1] = string.Empty;
				fillRectRGB (0, 0, 960, 640, 0x7f000000, 0, 1);
				this.sel_window_draw (app, 5, 220, buf, this.menu_sel_ans_str_tbl [win_idx], 2, app.selAsk + 1 & 1, KEY_DIR_8, 1);
				// In gacha mode a note says this data is saved to automatically on every attempt.
				if (app.kakin_gatya_flg != 0) {
					this.__setColor (app, 16776960);
					drawString_sub (app, "（挑戦１回ごとに、このデータに自動でセーブされます）", 480, (266), 9);
				}
			} else {
				if (app.sys_menu_pha == 28) {
					this.fillRectRGB (0, 0, 960, 640, 0x7f000000, 0, 1);
					this.draw_ptn (app, 486, 5, 220);
					this.__setColor (app, 4797220);
					// Failure text: could not save to the numbered data, and the player should
					// check free space and settings.
					buf [0] = string.Format ("データ．{0}にセーブできませんでした。", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
					drawString_sub (app, buf [0], 480, 240 + 65, 1);
					drawString_sub (app, "空き容量や設定等をご確認ください。", 480, 240 + 95, 1);
					// The prompt animation steps through 5 frames, one every 4 ticks. For example,
					// sysTim 22 gives 22 / 4 = 5, 5 % 5 = 0, so pattern 350.
					draw_ptn (app, 43 + 182, 902, 350 + app.sysTim / 4 % 5);
					sys_key_req (14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
				} else {
					// Success screen, phase 27. In gacha mode extra lines warn that each
					// refinement attempt saves and the power must not be cut during it.
					fillRectRGB (0, 0, 960, 640, 0x7f000000, 0, 1);
					this.draw_ptn (app, 486, 5, 220);
					this.__setColor (app, 4797220);
					if (isKakinShop (app)) {
						buf [0] = string.Format ("データ．{0}をセーブ場所にしました。", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
						drawString_sub (app, buf [0], 480, 320, 1);
					} else {
						if (app.kakin_gatya_flg == 0) {
							buf [0] = string.Format ("データ．{0}にセーブしました。", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
							drawString_sub (app, buf [0], 480, 320, 1);
						} else {
							buf [0] = string.Format ("データ．{0}にセーブしました。", (object)this.get_str_large_num (app, app.menu_sel + 1, 1));
							drawString_sub (app, buf [0], 480, 290, 1);
							this.__setColor (app, 16742006);
							drawString_sub (app, "（練成に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 480, 320, 9);
							drawString_sub (app, "練成中は電源を切ったりしないようお願いします）", 480, (350), 9);
						}
					}
					// The continue prompt is hidden until the ad countdown has finished.
					if (app.save_admob_req_wait == 0) {
						draw_ptn (app, 43 + 182, 902, 350 + app.sysTim / 4 % 5);
						sys_key_req (14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
					}
				}
			}
		}
	}
	/// <summary>
	/// Back handler. It does nothing while the ad countdown runs. From the slot list it closes the
	/// menu, and from the confirm dialog it returns to the list.
	/// </summary>
	private void menu_save_ret(gameSystem.GameLib app)
	{
		this.kakin_point_henkou = false;
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0) {
			app.cptDrw |= 0x4000000;
		}
		if (app.save_admob_req_wait == 0) {
			if (app.sys_menu_pha == 25) {
				// Restores the selection state stored by menu_load_init.
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				sel_ctrl_sub_init (app, 2, app.selSys, 7, 4, 1);
				app.sub_cock_draw_cancel_flg = 0;
				// First match wins: shop 2 with exec index 2 returns to the shop menu. Other shop
				// 2 cases restore the shop cursor from selOpt, selUse and selSubMnu. Gacha without
				// review restores its cursor. The plain case picks menu 7, or 9 when the shop flag
				// is 3.
				if (app.kakin_shop_flg == 2 && this.menu_func_exec_idx == 2) {
					menu_kakin_ret (app);
					app.review_flg = 0;
					app.kakin_jump_flg = 0;
					interstitial_request_cancel_flg = 1;
				} else {
					if (app.kakin_shop_flg == 2) {
						app.kakin_shop_flg = 1;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.review_flg = 0;
						app.kakin_jump_flg = 0;
						app.map_rewrite_flg = 1;
						app.selSys = app.selOpt;
						app.selGrp = app.selUse;
						app.selAsk = app.selSubMnu;
						kakin_sel_ctrl_init (app, app.selGrp);
						interstitial_request_cancel_flg = 1;
					} else {
						if (app.review_flg == 0) {
							if (app.kakin_gatya_flg > 0) {
								app.selSys = app.selOpt;
								app.selGrp = app.selUse;
								if (app.selSys == 0) {
									app.kakin_gatya_flg = 0;
								}
								kakin_sel_ctrl_init (app, app.selGrp);
								interstitial_request_cancel_flg = 1;
							} else {
								app.selMnu = 7;
								if (app.kakin_shop_flg == 3) {
									app.selMnu = 9;
								}
								app.not_flip_cnt = 4;
							}
						}
					}
				}
				app.save_admob_req_flg = 0;
				interstitial_request_cancel_flg = 0;
				kill_menu ();
				// Image slots 52 to 54 go back to the ids in scr_hensu 409 to 411. Only those that
				// differ from the cached slot images are freed and reloaded.
				if (app.menu_save_otomo_img_keep [0] != app.scr_hensu [409]) {
					Iimage_free (52);
				}
				if (app.menu_save_otomo_img_keep [1] != app.scr_hensu [410]) {
					Iimage_free (53);
				}
				if (app.menu_save_otomo_img_keep [2] != app.scr_hensu [411]) {
					Iimage_free (54);
				}
				if (app.menu_save_otomo_img_keep [0] != app.scr_hensu [409]) {
					menu_mbup_img_set (app, app.scr_hensu [409], 0);
				}
				if (app.menu_save_otomo_img_keep [1] != app.scr_hensu [410]) {
					menu_mbup_img_set (app, app.scr_hensu [410], 1);
				}
				if (app.menu_save_otomo_img_keep [2] != app.scr_hensu [411]) {
					menu_mbup_img_set (app, app.scr_hensu [411], 2);
				}
				// -1 marks the cache as holding no slot image.
				app.menu_save_otomo_img_keep [0] = -1;
				app.menu_save_otomo_img_keep [1] = -1;
				app.menu_save_otomo_img_keep [2] = -1;
			} else {
				if (app.sys_menu_pha == 26) {
					app.sys_menu_pha = 25;
					if (app.clr_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
			}
		}
	}
	/// <summary>
	/// Sets up the load menu. It stores the current selection in the bk_ fields, places the cursor
	/// on the slot from sys_save[4], rebuilds the slot data and loads that slot's three images.
	/// </summary>
	private void menu_load_init(gameSystem.GameLib app)
	{
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.menu_csr = app.sys_save [4];
		app.selSys = 1;
		app.menu_idx_start = app.menu_csr;
		save_item_make (app);
		push_btn_mode_init (app);
		// Frees and sets all three images unconditionally, so the cache always starts matching
		// this slot.
		Iimage_free (52);
		Iimage_free (53);
		Iimage_free (54);
		menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [122], 0);
		menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [123], 1);
		menu_mbup_img_set (app, app.sav_tmp_dat [app.menu_csr] [124], 2);
		app.menu_save_otomo_img_keep [0] = app.sav_tmp_dat [app.menu_csr] [122];
		app.menu_save_otomo_img_keep [1] = app.sav_tmp_dat [app.menu_csr] [123];
		app.menu_save_otomo_img_keep [2] = app.sav_tmp_dat [app.menu_csr] [124];
		app.sftKeyChg = 3;
		app.genFlg = 0;
		app.selGrp = 1;
		app.loadAsk = 0;
		app.genCnt2 = 0;
		// Normally the load menu is pushed as a ctrl/draw/ret delegate set. From a title jump the
		// game phase is set to 21 instead.
		if (app.title_jump == 0) {
			gameSystem.Delegate ctrl_func = new gameSystem.Delegate (this.menu_load_ctrl);
			gameSystem.Delegate draw_func = new gameSystem.Delegate (this.menu_load_draw);
			gameSystem.Delegate ret_func = new gameSystem.Delegate (this.menu_load_ret);
			add_menu (ctrl_func, draw_func, ret_func);
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg2 = 0;
			app.gamPha = 21;
		}
		// Five pages; a stored cursor of 5 or more falls back to page 0.
		app.selEqu = 5;
		if (app.menu_csr >= app.selEqu) {
			app.menu_csr = 0;
		}
		menu_flick_init (app);
		page_window_touch_init (app);
		app.sys_menu_pha = 21;
	}
}
