/*
 * Runs one frame of the game: it polls a pending rewarded-video result, passes a few gates that
 * can end the frame early, reads input and may draw a dialog, and lets a table-driven loading
 * sequence take over the whole frame while one is armed. It then dispatches on app.gamPha to the
 * boot, consent, data check and download, logo, title, new-game, prologue, menu, map and battle
 * phases. Most phases advance one step per frame through fields on app (gamPha, gamMod, genFlg,
 * genCnt, fade_cnt, selAsk, selNum) and on gameSystem (reward_req_stat, coroutine_make_flg, the
 * data_download_* tables). Setup phases usually set gamPha and jump with goto case, so setup and
 * the first drawn frame happen in the same call. After the switch, queued soft-key label changes
 * are applied and a dialog deferred by dialog_draw_out is drawn last, over the phase output.
 */
using Binding = Glb.Binding;
using UnityEngine;
using System;
using System.IO;


public partial class gameSystem {
/// <summary>
/// Called once per frame. The early gates can return before the phase switch, and goto chains can
/// run several phases in one call. A screen such as a consent prompt or a download moves forward
/// one step per call, so its state has to live on app or on gameSystem fields rather than in
/// locals.
/// </summary>
private void paint_sub(gameSystem.GameLib app) {
	// These are scratch locals whose meaning changes from phase to phase. For example, j is a loop
	// index on most screens, a bit set of found locations in the data scan and a scroll start in
	// the title setup. None of them carries a value from one phase or frame to the next.
	int			i,
				j,
				k,
				n,
				f,
				g,
				x,
				y,
				w,
				h,
				z,
				u,
				cy,
				ex,
				ey,
				ez,
				sub1,
				sub2,
				sub3,
				type,
				sz,
				sy,
				bai_flg_bak;
	string		s1,
				s2,
				s3,
				ta;
	string[]	str,
				message;
	
	/* リワードはコルーチンを使用しない、コルーチンがugui等触ってクラッシュする */
	if(app.dialogFlg == 0 && reward_req_stat == 3) {
		// When ad_req_wait_flg_chk reports 0, the request state drops to 0, but the result below
		// is still checked in this same frame.
		if(GSYS.ad_req_wait_flg_chk() == 0) {
			reward_req_stat = 0;
		}
		
		if(GSYS.maio_update()) {
			app.dialogFlg = 2;
			app.dia_str_col_num = 1;
			
			// sys_save[194] counts the rewards already granted and indexes reward_add_kakin_point
			// before it is incremented. The messages read index [194]-1, which is the same
			// element. Example: with sys_save[194] at 5, element 5 is granted, the counter becomes
			// 6, and the daily-stamp branch runs.
			kakin_point_add(app, reward_add_kakin_point[app.sys_save[194]]);
			
			app.sys_save[194]++;
			if(app.sys_save[194] >= 6) {
				app.diaSubStr = "※デイリースタンプ報酬はメニュー右下のトロフィーで貰えます";
				dialog(gameLibWork, "魔精石" + get_str_large_num(app, reward_add_kakin_point[app.sys_save[194]-1], 1) + "個とデイリースタンプを入手しました！");
				daily_stamp_add(app);
				analytics_send_idx_label_num(app, 96, 1, app.sys_save[193]);
			} else {
				dialog(gameLibWork, "魔精石" + get_str_large_num(app, reward_add_kakin_point[app.sys_save[194]-1], 1) + "個を入手しました！");
			}
			// The incremented counter is saved straight away so the granted count persists.
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			freeSaveChar(app);
			
			// Clearing the error flag after a success keeps an older failure from producing the
			// error dialog on a later poll.
			GSYS.get_adreward_err_clr();
		} else {
			// A failure is reported only when the error flag is set; without it the poll just
			// repeats next frame. Unlike the success path, this path also returns reward_req_stat
			// to 0.
			if(GSYS.get_adreward_err_chk() != 0) {
				app.dialogFlg = 2;
				app.dia_str_col_num = 1;
				app.diaSubStr = "通信状況をご確認下さい。";
				dialog(gameLibWork, "動画広告を最後まで再生できませんでした。");
				freeSaveChar(app);
				
				GSYS.get_adreward_err_clr();
				reward_req_stat = 0;
			}
		}
	}
	
	// msg_show_flg counts down once per frame. Only after it reaches 0 is msg_skip_wait forced
	// back to 5, and that happens on every such frame.
	if(msg_show_flg > 0) {
		msg_show_flg--;
	} else {
		msg_skip_wait = 5;
	}
	
	// The very first call only draws the start screen. Setting init_flg first lets the next frame
	// get past this gate.
	if(app.init_flg == 0) {
		app.init_flg = 1;
		init_start_draw(1);
		return;
	}
	// While back_draw_cnt is positive, the whole frame is a black screen and no phase logic runs.
	// Each such frame uses up one count.
	if(back_draw_cnt > 0) {
		__setColor(app, 0);
		_fillRect(0,0,960,640);
		back_draw_cnt--;
		return;
	}
	
	// A non-zero game_center_ctrl ends the frame before input is read, so the phases see no input
	// while it is busy.
	if(game_center_ctrl(app) != 0) {
		return;
	}
	
	setFont(0, 20);
	

	// Input is gathered here, before the dialog and phase code that read joyTrg, joyOldOffTrg and
	// the other joy fields.
	key_proc(app);
	
	if(app.keep_data_chk_start != 0) {
		chr_soubi_keep(app);
	}
	
	// These per-frame request flags are cleared every frame, and phases below set them again when
	// they need them.
	zoom_normal_flg = 0;
	ad_banner_request_cancel = 0;
	interstitial_request_end_flg = 0;

	// With dialog_draw_out at 0, the dialog is drawn now, and a non-zero drawDialog result gives
	// it the whole frame. Otherwise the dialog is drawn after the switch, and every joy field is
	// zeroed here so phases ignore input while it is up. dialog_trg keeps the trigger bits for the
	// dialog.
	if(dialog_draw_out == 0) {
		dialog_trg = app.joyTrg;
		if(drawDialog(app) != 0) {
			return;
		}
	} else {
		if(app.dialogFlg != 0) {
			dialog_trg = app.joyTrg;
			app.joy = app.joyPad = app.joyTrg = 
			app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = 
			app.joy_wait = app.joy_mem = 0;
		}
	}
	
	// get_res_mode runs a table-driven loading sequence that replaces the phase switch until it
	// ends. Row get_res_mode-1 of get_res_mode_tbl lists step codes, and get_res_mode_idx walks
	// that row. Boot arms mode 1 and the map-load phase 11 arms mode 2.
	if(app.get_res_mode != 0) {
		// 32 is the 0x20 bit that is cleared again when the sequence ends.
		shared_data.sys_window_flg = 32;
			
			// Codes 1, 2, 3, 7 and 9 chain through goto, and each raises the gauge by 90 up to
			// 360. A row entry of 1 therefore runs all five steps in one frame and advances the
			// index four times, plus once more after the switch.
			switch(get_res_mode_tbl[app.get_res_mode-1][app.get_res_mode_idx]) {
				case 1 :
					
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					app.get_res_mode_idx++;
					
					goto case 2;
				case 2 :
					
					app.draw_gage_len = 90;
					app.get_res_mode_idx++;
					
					goto case 3;
				case 3 :
					
					char_font_set(app,1);
					app.datIni = 1;
					app.draw_gage_len = 180;
					app.get_res_mode_idx++;
					
					goto case 7;
				case 7 :
					
					app.draw_gage_len = 270;
					app.get_res_mode_idx++;
					
					goto case 9;
				case 9 :
					
					app.draw_gage_len = 360;
					
					break;
				
				// Code 11 restarts the timer and the gauge, then falls into the coroutine wait of
				// code 8.
				case 11 :
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					app.get_res_mode_idx++;
					
					goto case 8;
				case 8 :
					// While coroutine_pha is 1 the index steps back, and the increment after the
					// switch puts it back on the same entry, unless the entry before it holds 4.
					// The sequence therefore holds here until the coroutine leaves phase 1.
					if(coroutine_pha == 1) {
						app.get_res_mode_idx--;
					}
					break;
				case 10:
					break;
				default :
					break;
			}
			// Every step except code 4 advances the index. Code 4 marks the end, and the index
			// stays on it.
			if(get_res_mode_tbl[app.get_res_mode-1][app.get_res_mode_idx] != 4) {
				app.get_res_mode_idx++;
			}
			
			// Mode 1 shows the start screen. Other modes clear to white when scr_flg[101] is 2 and
			// to black otherwise, and they show the now-loading animation only when scr_flg[101]
			// is 0.
			if(app.get_res_mode == 1) {
				init_start_draw(1);
			} else {
				if(app.scr_flg[101] == 2) {
					__setColor(app,0xffffff);
				} else {
					__setColor(app, 0);
				}
				_fillRect(0, 0, 960, 640);
				if(app.scr_flg[101] == 0) {
					draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
				}
			}
			
			// The sequence ends on code 4 only when sysTim and curTim agree modulo 8. Copying
			// curTim into sysTim therefore leaves the 8-frame animation cycles where they were.
			// Example: sysTim 21 and curTim 13 both give 5.
			if(get_res_mode_tbl[app.get_res_mode-1][app.get_res_mode_idx] == 4 &&
				app.sysTim%8 == app.curTim%8
			) {
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				shared_data.sys_window_flg &= ~0x20;
				app.sysTim = app.curTim;
			}
			
			// curTim counts the frames of the loading sequence, and returning here skips the phase
			// switch entirely.
			app.curTim++;
			return;
	}

	// sysTim counts frames. curTim cycles 0, 1, 2 and changes every 2 frames, while curTim2
	// changes every 8. Example: sysTim 17 gives curTim 8 % 3 = 2 and curTim2 2 % 3 = 2.
	app.sysTim++;
	app.curTim = (app.sysTim/2)%3;
	app.curTim2 = (app.sysTim/8)%3;
	app.key_pad_chg_draw = 0;
	// For pad_chg_wait frames after an input-device change, the touch positions and the route
	// target are cleared on each frame.
	if(app.pad_chg_wait != 0) {
		touch_pos_clr();
		ply_next_pos_init(app);
		app.pad_chg_wait--;
	}
	
	// A new share request is considered only while neither a share request nor a reward request is
	// active. scr_flg[227] is a one-shot trigger: it is cleared after the check even when no
	// request fires. Only the first pending type among 4 to 7 is sent, and each type is guarded by
	// its own sys_save and scr_flg entries.
	if(twitter_req_stat == 0 && reward_req_stat == 0) {
		if(!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_flg[227] == 1) {
			if(app.sys_save[77] == 0 && app.scr_flg[223] == 1) {
				twitter_req(app, 4);
			} else if(app.sys_save[78] == 0 && app.scr_flg[224] == 1) {
				twitter_req(app, 5);
			} else if(app.sys_save[79] == 0 && app.scr_flg[225] == 1) {
				twitter_req(app, 6);
			} else if(app.sys_save[80] == 0 && app.scr_flg[226] == 1) {
				twitter_req(app, 7);
			}
			app.scr_flg[227] = 0;
		}
	} else
	if(twitter_req_stat != 0) {
		twitter_ctrl(app);
	}
	
	if(reward_req_stat != 0) {
		reward_ctrl(app);
	}
	
	
	// Many cases set gamPha and jump to the next case, so a setup phase and its first drawn frame
	// happen in the same call.
	switch(app.gamPha) {
		case 0 :
			
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			_setSoftLabel(app, 1, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			init_start_draw(1);
			
			__setColor(app, 0xffffff);
			
			// From gamMod 0, sub-states 20, 3, 1 and 2 chain by goto, so a normal boot finishes in
			// one call unless _initRecordStore reports an error.
			switch(app.gamMod) {
				case 0 :
					
					shared_data.sys_window_flg = 2;
					app.gamMod = 20;
					
					goto case 20;
				case 20 :
					
					_initRecordStore(app);
					// While err_code is non-zero the call returns with gamMod still at 20, so the
					// store is opened again next frame.
					if(shared_data.err_code != 0) {
						return;
					}
					
					app.gamMod = 3;
					goto case 3;
				case 3 :
					
					// The save is first read into any_buff only to look at byte 0. A zero there,
					// or gamIniFlg, takes the fresh-install path, which never loads sys_save from
					// the store.
					data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
					app.gage_disp_flg = 1;
					if(app.gamIniFlg || app.any_buff[0] == 0) {
						
						app.gamIniFlg = false;
						
						// The fresh path clears all 7000 script flags, the 6000 script variables
						// and the 5 × 127 temporary variables before the purchase and ticket data
						// are set up.
						for(i = 0;i < 7000;i++) {
							app.scr_flg[i] = 0;
						}
						for(i = 0;i < 6000;i++) {
							app.scr_hensu[i] = 0;
						}
						for(i = 0;i < 5;i++) {
							for(j = 0;j < 127;j++) {
								app.tmp_hensu[ i * 127 + j ] = 0;
							}
						}
						
						kakin_dat_init(app);
						InitTicket(app);
						kakin_dat_read(app);
						// kakin_hensu[2] is raised from 0 to 1 only once, and kakin_dat_set writes
						// it back.
						if(app.kakin_hensu[2] == 0) {
							app.kakin_hensu[2] = 1;
							kakin_dat_set(app,0,1);
						}
						
						snd_vol_chg(app);
						app.gamMod = 1;
					} else {
						data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
						snd_vol_chg(app);
						// Two 16-bit key positions are rebuilt from byte pairs, with the higher
						// index as the high byte. Example: sys_save[200] = 0x20 and sys_save[201]
						// = 0x01 give 0x0120 = 288.
						key_pos_chg(((app.sys_save[201]&0xff)<<8) |  (app.sys_save[200]&0xff), ((app.sys_save[203]&0xff)<<8) | (app.sys_save[202]&0xff));

						// Four 32-bit words at byte offsets 110, 114, 118 and 122 hold the random
						// generator state. Masking with 0xffffffff keeps each one as an unsigned
						// value in a long.
						long		seed0 = bdat_get(app, app.sys_save, 110, 4) & 0xffffffffL;
						long		seed1  = bdat_get(app, app.sys_save, 114, 4) & 0xffffffffL;
						long		seed2 = bdat_get(app, app.sys_save, 118, 4) & 0xffffffffL;
						long		seed3 = bdat_get(app, app.sys_save, 122, 4) & 0xffffffffL;
						
		
						// When all four words are zero, a new state is seeded from the current
						// millisecond plus 1 (1 to 1000). It is written back to the same offsets
						// and saved, so later boots restore it instead.
						if( seed0 == 0 && seed1 == 0 && seed2 == 0 && seed3 == 0) {
							set_seed(app, 1, DateTime.Now.Millisecond + 1 );
							bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffffL),4);
							bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xffffffffL),4);
							bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xffffffffL),4);
							bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xffffffffL),4);
							
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						} else {
							set_seed(app, 1, seed0, seed1, seed2, seed3);
						}
						// A sys_save[0] of 0 goes through sub-state 1, which sets it to 1 and
						// saves. Any other value skips straight to sub-state 2.
						if(app.sys_save[0] == 0) {
							app.gamMod = 1;
						} else {
							app.gamMod = 2;
							goto case 2;
						}
					}
					
					goto case 1;
				case 1 :
					
					if(app.sys_save[0] != 1) {
						app.sys_save[0] = 1;
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					}
				
					app.gamMod = 2;
				
				goto case 2;
				case 2 :
					
					// Arming get_res_mode 1 makes the next frames run the loading sequence instead
					// of the phase switch. Phase 60 is what runs after that sequence ends.
					app.get_res_mode = 1;
					app.get_res_mode_idx = 0;
					app.draw_gage_len = 0;
					
					{
						// A scene object named Particle2 with a ParticleScript2 component must
						// exist here. sys_save[22] selects which menu background effect is
						// requested.
						ParticleScript2		ps2 = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");
						
						if(app.sys_save[22] != 1) {
							app.menu_bk_efe_obj = ps2.particle_obj_req("efe/menu_bk2");
						} else {
							app.menu_bk_efe_obj = ps2.particle_obj_req("efe/menu_bk");
						}
					}
					
					// The effect object is kept in menu_bk_efe_obj but is stopped at once. The
					// title phases 5 and 7 stop it again.
					menu_bk_efe_stop(app);
					
					app.gamPha = 60;
					app.gage_disp_flg = 0;
					app.fade_cnt = -1;
					app.fade_read_flg = false;
					// メニューインタフェースの初期化時に残りスプライトデータが描画されるのを止める
					shared_data.key_spr_not_draw = 1;
					analytics_setting(app);
					// Pad button data is initialised only when icade_btn_data_init_chk asks for
					// it. sys_save[101] decides whether pad control starts active.
					if(icade_btn_data_init_chk()) {
						icade_btn_data_init();
					}
					icade_joy_data_work_set();
					if(app.sys_save[101] != 0) {
						icade_active = true;
					} else {
						icade_active = false;
					}
					icade_key_csr_init();

					break;
				
				default :
					
					break;
			}
			
			break;

		case 78 :
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			// time_f records when the intro text appeared, so input is ignored for the first 3
			// seconds of real time.
			app.time_f = (float)Time.time;
			app.gamPha = 79;
			app.genCnt = 0;
			app.gamIniFlg2 = false;
			
			goto case 79;
			
		case 79 :
			
			x = 50;
			y = 160;
			clip_enable_flg = false;
			// The background sprite is drawn with clipping off, scaled to cover 1136 × 768 from
			// offset (-88, -64), which is wider than the 960 × 640 layout.
			SprReqSubF(shared_data.sys_tex_font[15],
				-88, -64, -1, -1, -1, -1, 
				0, 0, 
				(float)(1136.0f / Iget_image_width(shared_data.sys_tex_font[15])), 
				(float)(768.0f / Iget_image_height(shared_data.sys_tex_font[15])), 
				0, -1, 0, 100, 100);
			clip_enable_flg = true;
			// Two mirrored gradients, from 0x220000 to black and back, fill the panel behind the
			// text.
			fillRectGradationRGB(x + 6, y + 5, 848, 155, 0x220000, 0, 50,50,0);
			fillRectGradationRGB(x + 6, y + 160, 848, 155, 0, 0x220000, 50,50,0);
			window_draw(app, x, y, 860, 320, 0x1,11,100);
			__setColor(app, 0xffff00);
			setShadowColor(app, 0);
			drawString_sub(app, shokai_msg_str[0],480,186,9);
			
			// Lines from index 1 are drawn 36 pixels apart, starting at y 190. Index 10 and later
			// are yellow.
			for(j = 1; j < shokai_msg_str.Length; j++) {
				__setColor(app, 0xffffff);
				if(j >= 10) {
					__setColor(app, 0xffff00);
				}
				drawString_sub(app, shokai_msg_str[j],480,154 + j*36,9);
			}
			if((float)Time.time - app.time_f >= 3f) {
				if(app.genCnt == 0) {
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					
					// The prompt pattern cycles through 400 to 404, one step every 4 frames.
					draw_ptn(app, 225, 850, 400 + app.sysTim/4%5);

										
					// Any trigger in mask 17408 starts a 5-frame fade out. The fade frames accept
					// no further input because genCnt is no longer 0.
					if((app.joyTrg & 17408) != 0) {
						app.genCnt = 5;
					}
				} else {
										
					// Alpha rises as genCnt falls: 255 × (5 − genCnt) / 5 gives 0, 51, 102, 153
					// and 204 for genCnt 5 down to 1, and the result is shifted into the top byte.
					// At genCnt 0 the phase becomes 110.
					fillRectRGB(0,0,960,640, 0 | (255 * (5-app.genCnt)/5 & 0xff) << 24, 0, 1);

					app.genCnt--;
					if(app.genCnt == 0) {
						app.gamPha = 110;
					}
				}
			}
			
			break;
		case 110:
			
			
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			// The consent screens at 111, 113 and 115 share a genFlg state machine. 1 fades in
			// over 5 frames. 2 waits for the first input. 0 is normal cursor control. A value of 3
			// or more flashes the confirmed item until it reaches 16 and drops to 0.
			// Because genCnt is then 5 again, the next frames take the fade-out branch and leave
			// the phase.
			app.gamPha = 111;
			
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);

			goto case 111;
		case 111:
			
			
			sub2 = 0;
			sub3 = 0;
			x = -screen_ofx;
			y = 0;
			w = screen_width;
			h = 640;
			

			clip_enable_flg = false;
			SprReqSubF(shared_data.sys_tex_font[15],
				-88, -64, -1, -1, -1, -1, 
				0, 0, 
				(float)(1136.0f / Iget_image_width(shared_data.sys_tex_font[15])), 
				(float)(768.0f / Iget_image_height(shared_data.sys_tex_font[15])), 
				0, -1, 0, 100, 100);
			clip_enable_flg = true;
			
			
			fillRectGradationRGB(x + 6, y + 5, w - 12, h/2 - 5, 0x220000, 0, 50,50,0);
			fillRectGradationRGB(x + 6, y + h/2, w - 12, h/2 - 5, 0, 0x220000, 50,50,0);
			
			window_draw(app, x, y, w, h, 0x1,11,100);
			
			cy = 50;
			n = 36;
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			str = analytics_qes_msg_str;
			
			// Message lines are 36 pixels apart from y 50. The link sits five line steps below the
			// start, whatever the number of lines.
			for(j = 0; j < str.Length; j++) {
				drawString_sub(app, str[j],480,cy+j*n,9);
			}
			
			cy = cy +5*n;
			
			// The link key is the text width plus 10 pixels on each side, centred, and starts 4
			// pixels above the text. Example: a 300-pixel link gives w 320 and x 320.
			u = 10;
			k = 4;
			ex = get_str_width(analytics_privacy_url);
			w = ex + u*2;
			h = n;
			
			x = (960 - w)/2;
			y = cy - k;
	
			sys_key_req(KEY_DIR_10, x, y, w, h, 1, 2);
			__setColor(app, 0xffff);
			drawString_sub(app, analytics_privacy_url,480,cy, 9);
			
			
			// The underline is only as wide as the text and sits 4 pixels below the text height.
			w = ex;
			h = 2;
			k = 4;
			
			x = (960 - w)/2;
			y = cy + str_getHeight() + k;
			
			_fillRect(x, y, w, h);
			
			
			
			
			// The options are 684 × 60 and 80 pixels apart from y 460. The highlight shows only in
			// genFlg 0 or during the flash, and the 0x080000 flag is added only during the flash.
			for(j = 0; j < app.selMax; j++) {
				
				type = 16;
				sz = 0;
				__setColor(app, 0xffffff);
				
				
				if(j == app.selAsk) {
					
					if(app.genFlg == 0 || app.genFlg >= 3) {
						
						type = 16400;
	
						if(app.genFlg >= 3) {
							type |= 0x080000;
						}
						
						__setColor(app, 0xffff00);
						sz = 3;
					}
					
				}
				
				// Key ids 14 + j are registered only when no fade is running, so a tap during a
				// fade hits nothing.
				if(app.genCnt == 0) {
					sub3 = 14 + j;
				}
				
				w = 684;
				h = 60;
				x = (960 - w)/2;
				y = 460 + (h + 20) * j;
				
				draw_win_cur_area(app, x, y, w, h, type, sz, 100, sub3);
				
				drawString_sub(app, analytics_qes_str[j], x + w/2, y + h/2 - 10, 9);
				
			}
			
			if(app.genCnt == 0) {
				
				// A tap counts only when no joyCnt bit in 1225 is set and one of the option keys
				// (mask 49152) triggered. Tapping the option already under the cursor confirms it.
				// Tapping the other option moves the cursor with sound 23, and while genFlg is 2
				// (the first input) that tap confirms at once.
				if((app.joyCnt & 1225) == 0 &&
					(app.joyTrg  & 49152) != 0)
				{
					i = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 49152);
					if(i == app.selAsk) {
						sub2 = 1;
					} else {
						snd_req_sub(app,23,1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if(app.genFlg == 2) {
							sub2 = 1;
						}
					}
				}
				
				// The select key confirms only in normal cursor control (genFlg 0). It cannot
				// confirm during the flash or before the first input.
				if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					if(app.genFlg == 0) {
						sub2 = 1;
					}
				}
				
				if(sub2 != 0) {
					snd_req_sub(app, 24,1);
					
					// Item 0 stores 0 and any other item stores 1. sys_save[49] records
					// that the question was answered. The choice is saved before analytics_setting
					// applies it.
					if(app.selAsk == 0) {
						app.sys_save[48] = (sbyte)0;
					} else {
						app.sys_save[48] = (sbyte)1;
					}
					app.sys_save[49] = (sbyte)1;

					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					
					app.genCnt = 5;
					
					analytics_setting(app);
					
					app.genFlg = 3;
				} else {
				
					
					// The link trigger is checked before the first-input handling, so opening the
					// page neither places nor moves the cursor.
					if((app.joyTrg & 16777216) != 0) {
						Application.OpenURL(analytics_privacy_url);
					} else
					if(app.genFlg == 2) {
						// On the first input, trigger bit 1 puts the cursor on option 0 and bit 8
						// puts it on option 1, without confirming. Any other input leaves genFlg
						// at 2.
						if((app.joyTrg & 1) != 0) {
							app.selAsk = 0;
							app.genFlg = 0;
						} else if((app.joyTrg & 8) != 0) {
							app.selAsk = 1;
							app.genFlg = 0;
						}
						if(app.genFlg == 0) {
							snd_req_sub(app,23,1);
							sel_ctrl_init(app, 0, app.selAsk, 2);
						}
						
					} else if(app.genFlg == 0) {
						app.selAsk = sel_ctrl(app);
					}
				}
				
				
			} else if(app.genFlg == 1) {
				// Fade in: alpha 255 × genCnt / 5 gives 255, 204, 153, 102 and 51 for genCnt 5
				// down to 1, and then genFlg becomes 2.
				fillRectRGB(0,0,960,640, 0 | (255 * app.genCnt/5 & 0xff) << 24, 0, 1);
				
				app.genCnt--;
				if(app.genCnt == 0) {
					app.genFlg = 2;
				}
			
			} else if(app.genFlg >= 3) {
				// Counting up from 3, the flash lasts 13 frames before genFlg reaches 16 and drops
				// to 0.
				app.genFlg++;
				if(app.genFlg >= 16) {
					app.genFlg = 0;
				}
			} else {
				fillRectRGB(0,0,960,640, 0 | (255 * (5-app.genCnt)/5 & 0xff) << 24, 0, 1);
				
				app.genCnt--;
				if(app.genCnt == 0) {
					// This consent screen returns to phase 60, the data check.
					app.gamPha = 60;
				}
			}
			
			break;
		case 116:
			
			GatyaTicketPhase(app);
			break;
		case 112:
			
			
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			// This sets up the licence screen 113 the same way phase 110 sets up 111.
			app.gamPha = 113;
			
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);

			goto case 113;
		case 113:
			
			
			sub2 = 0;
			sub3 = 0;
			x = -screen_ofx;
			y = 0;
			w = screen_width;
			h = 640;
			
			// Two mirrored gradients, from ex to ey and back, fill the screen behind the panel.
			ex = 0x40c0ff;
			ey = 0x000000;
			fillRectGradationRGB(x, y, w, h/2, ex, ey, 100,100,0);
			fillRectGradationRGB(x, y + h/2, w, h/2, ey, ex, 100,100,0);
			
			window_draw(app, 74, 15, 812, 610, 0x2000,0, 100);
			
			cy = 30;
			n = 32;
			__setColor(app, 0xffffff);
			
			
			// japan chooses between the Japanese string tables and the e_ tables for every text on
			// this screen.
			str = eula_qes_msg_str;
			if(!japan) {
				str = e_eula_qes_msg_str;
			}
			
			for(j = 0; j < str.Length; j++) {
				drawStringCenter(str[j],480,cy+j*n);
			}
			

			
			// The option layout matches 111, but here draw_win_cur_area registers keys without a
			// size, and drawString_sub_key draws the text.
			for(j = 0; j < app.selMax; j++) {
				
				type = 128;
				sz = 1;
				__setColor(app, 0x493324);
				setHutiColor(app, 0x0);
				
				
				if(j == app.selAsk) {
					
					if(app.genFlg == 0 || app.genFlg >= 3) {
	
						sz |= 4;
						type |= 16384;
						if(app.genFlg >= 3) {
							type |= 0x080000;
						}
						
						__setColor(app, 0xffff00);
					}
					
				}
				
				if(app.genCnt == 0) {
					sub3 = 14 + j;
				}
				
				w = 684;
				h = 60;
				x = (960 - w)/2;
				y = 460 + (h + 20) * j;
				
				draw_win_cur_area(app, x, y, w, h, type, sub3);
				
				
				if(japan) {
					drawString_sub_key(app, eula_qes_str[j],x + w/2, y + h/2 - 10 ,sz,sub3);
				} else {
					drawString_sub_key(app, e_eula_qes_str[j],x + w/2, y + h/2 - 10 ,sz,sub3);
				}
				
			}
			
			
			// The middle panel opens the licence text. Its key KEY_DIR_2 is registered only after
			// the fade in.
			sub3 = 0;
			if(app.genCnt == 0) {
				sub3 = KEY_DIR_2;
			}
			
			ez = 4;
			w = 500;
			h = 80;
			x = (960 - w)/2;
			y = 290;
			type = 128;
			sz = 1;

			__setColor(app, 0x493324);
			draw_win_cur_area(app, x, y, w, h, type, sub3);
			
			ta = GSYS.eulaVer();

			if(japan) {
				// Two lines are centred around the panel middle: the first font_size + 4 above it,
				// the second 4 below. Example: y 290, h 80 and font_size 20 put them at 306 and
				// 334. The second line formats in the version from GSYS.eulaVer().
				drawString_sub_key(app, eula_pp_str[0],x + w/2, y+h/2-(font_size+ez) ,sz, sub3);
				drawString_sub_key(app, string.Format(eula_pp_str[1], ta),x + w/2, y+h/2+ez ,sz, sub3);
			} else {
				drawString_sub_key(app, e_eula_pp_str[0],  x + w/2, y+h/2-(font_size+ez) ,sz, sub3);
				drawString_sub_key(app, string.Format(e_eula_pp_str[1], ta), x + w/2, y+h/2+ez ,sz, sub3);
			}
			
			if(app.genCnt == 0) {
				
				// Unlike 111, this screen reacts to release triggers (joyOldOffTrg). Changing
				// option during the first input confirms without the move sound.
				if((app.joyCnt & 1225) == 0 &&
					(app.joyOldOffTrg & 49152) != 0)
				{
					i = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 49152);
					if(i == app.selAsk) {
						sub2 = 1;
					} else {
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						
						if(app.genFlg == 2) {
							sub2 = 1;
						} else {
							snd_req_sub(app,23,1);
						}
					}
				}
				
				// The licence text opens only on a release of KEY_DIR_2 in a frame with no select
				// trigger.
				if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					if(app.genFlg == 0) {
						sub2 = 1;
					}
				} else {
					if((app.joyOldOffTrg & _KEY_DIR_2) != 0) {
						GSYS.eulaView();
					}
				}
				
				if(sub2 != 0) {
					snd_req_sub(app, 24,1);
					
					// Item 0 declines and stores 0. Any other item calls eulaCheckOK and stores 1.
					// The same value is copied into sys_save[48] so analytics follows
					// the answer.
					if(app.selAsk == 0) {
						app.sys_save[199] = (sbyte)0;
					} else {
						GSYS.eulaCheckOK();
						app.sys_save[199] = (sbyte)1;
					}
					app.sys_save[48] = app.sys_save[199];

					analytics_setting(app);
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					
					app.genCnt = 5;
					
					app.genFlg = 3;
				} else {

					if(app.genFlg == 2) {
						if((app.joyTrg & 1) != 0) {
							app.selAsk = 0;
							app.genFlg = 0;
						} else if((app.joyTrg & 8) != 0) {
							app.selAsk = 1;
							app.genFlg = 0;
						}
						if(app.genFlg == 0) {
							snd_req_sub(app,23,1);
							sel_ctrl_init(app, 0, app.selAsk, 2);
						}
						
					} else if(app.genFlg == 0) {
						app.selAsk = sel_ctrl(app);
					}
				}
				
				
			} else if(app.genFlg == 1) {
				fillRectRGB(0,0,960,640, 0 | (255 * app.genCnt/5 & 0xff) << 24, 0, 1);
				
				app.genCnt--;
				if(app.genCnt == 0) {
					app.genFlg = 2;
				}
			
			} else if(app.genFlg >= 3) {
				app.genFlg++;
				if(app.genFlg >= 16) {
					app.genFlg = 0;
				}
			} else {
				
				fillRectRGB(0,0,960,640, 0 | (255 * (5-app.genCnt)/5 & 0xff) << 24, 0, 1);
				
				app.genCnt--;
				if(app.genCnt == 0) {
						
						// After the fade out, acceptance (non-zero sys_save[199]) goes to the
						// ticket phase 116 with its image set. It also sends analytics event 75
						// with ver_str, adding "a" when crack_flg is set. Declining goes to the
						// title menu setup at 6.
						if(app.sys_save[199] != 0) {
							
							CheckGatyaTicket(app);
							
							app.gamPha = 116;
							app.rainbow_loop = 0;
							
							image_ptn_set_name_png(app, "set", 37, sys10_ptn, 650, 13, 120);
							string		crack_str = string.Empty;
							
							if(shared_data.crack_flg != 0) {
								crack_str += "a";
							}
							
							analytics_send_idx(app, 75, ver_str + crack_str, 1);
							
						} else {
							
							app.gamPha = 6;
						}
				}
			}
			break;
			
		case 114:
			
			
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			app.gamPha = 115;
			
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			// sys_save[81] is seeded from the current notification state each time the screen
			// opens, so the state line below starts out matching it.
			app.sys_save[81] = (sbyte)(Binding.gcm_stat_get() ? 1 : 0);
			goto case 115;
		case 115:
			
			
			sub2 = 0;
			sub3 = 0;
			x = -screen_ofx;
			y = 0;
			w = screen_width;
			h = 640;
			
			window_draw(app, x, y, w, h, 0x2000,0, 100);
			
			cy = 80;
			n = 36;
			__setColor(app, 0xffffff);
			
			
			str = gcm_qes_msg_str;
			if(!japan) {
				str = e_gcm_qes_msg_str;
			}
			
			for(j = 0; j < str.Length; j++) {
				drawStringCenter(str[j],480,cy+j*n);
			}
			
			message = e_gcm_setting_str;
			if(japan) {
				message = gcm_setting_str;
			}

			sz = app.sys_save[81] & 0xff;
			
			// The state line sits one blank line below the questions, at 80 + (lines + 1) × 36.
			// Five lines give 296.
			cy = cy + (str.Length + 1)*n;
			

			__setColor(app, 0xffff);
			drawString_sub(app, message[sz],480,cy, 9);
			
			for(j = 0; j < app.selMax; j++) {
				
				type = 128;
				sz = 1;
				sy = 1;
				__setColor(app, 0x493324);
				setHutiColor(app, 0x0);
				
				if(j == app.selAsk) {
					if(app.genFlg == 0 || app.genFlg >= 3) {
						
						type = 128 | 16384;
						sy |= 4;
						if(app.genFlg >= 3) {
							type |= 0x080000;
						}
						__setColor(app, 0xffff00);
					}
				}
				if(app.genCnt == 0) {
					sub3 = 14 + j;
				}
				
				// The options are 684 × 42 and 50 pixels apart from y 440.
				w = 684;
				h = 42;
				x = (960 - w)/2;
				y = 440 + (h + 8) * j;
				
				draw_win_cur_area(app, x, y, w, h, type, sz, 100, sub3);
				
				drawString_sub_key(app, japan ? gcm_qes_str[j] : e_gcm_qes_str[j] , x + w/2, y + h/2 - 10 - 4, sy, sub3);
				
			}
			
			if(app.genCnt == 0) {
				
				if((app.joyCnt & 1225) == 0 &&
					(app.joyOldOffTrg  & 49152) != 0)
				{
					i = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 49152);
					if(i == app.selAsk) {
						sub2 = 1;
					} else {
						snd_req_sub(app,23,1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if(app.genFlg == 2) {
							sub2 = 1;
						}
					}
				}
				
				if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					if(app.genFlg == 0) {
						sub2 = 1;
					}
				}
				
				if(sub2 != 0) {
					snd_req_sub(app, 24,1);
					
					// The mapping here is the reverse of the other consent screens: option 0
					// stores 1 and option 1 stores 0. sys_save[89] marks the question as answered,
					// and gcm_setting applies the value after the save.
					if(app.selAsk == 0) {
						app.sys_save[81] = (sbyte)1;
					} else {
						app.sys_save[81] = (sbyte)0;
					}
					app.sys_save[89] = (sbyte)1;

					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					
					app.genCnt = 5;
					
					gcm_setting(app);

					
					app.genFlg = 3;
				} else {
					

					if(app.genFlg == 2) {
						if((app.joyTrg & 1) != 0) {
							app.selAsk = 0;
							app.genFlg = 0;
						} else if((app.joyTrg & 8) != 0) {
							app.selAsk = 1;
							app.genFlg = 0;
						}
						if(app.genFlg == 0) {
							snd_req_sub(app,23,1);
							sel_ctrl_init(app, 0, app.selAsk, 2);
						}
						
					} else if(app.genFlg == 0) {
						app.selAsk = sel_ctrl(app);
					}
				}
				
			} else if(app.genFlg == 1) {
				fillRectRGB(0,0,960,640, 0 | (255 * app.genCnt/5 & 0xff) << 24, 0, 1);
				
				app.genCnt--;
				if(app.genCnt == 0) {
					app.genFlg = 2;
				}
			
			} else if(app.genFlg >= 3) {
				app.genFlg++;
				if(app.genFlg >= 16) {
					app.genFlg = 0;
				}
			} else {
				fillRectRGB(0,0,960,640, 0 | (255 * (5-app.genCnt)/5 & 0xff) << 24, 0, 1);
				
				app.genCnt--;
				if(app.genCnt == 0) {
					// After the fade out this screen goes to the title setup at 6.
					app.gamPha = 6;
				}
			}
			break;
		case 60 :
			
			// gamMod drives a sub-state machine inside phase 61, starting at 22. The plugin
			// started here is ended on each way out: phase 9, or a quit from 29, 30 or 31.
			app.gamMod = 22;
			app.gamPha = 61;
			
			Binding.exe_plugin_init();
			
			dl_fname = "data";
			// dl_all_size is shown in the download prompt as the approximate size in megabytes.
			dl_all_size = 94;
			app.fade_cnt = 0;
			
			// -1 means no coroutine is queued to start after a fade.
			coroutine_make_flg_req = -1;
			goto case 61;
		case 61 :
			
			
			// sub1 records a confirming tap. sub2 asks for the start screen and fade overlay at
			// the end of the phase.
			sub1 = 0;
			sub2 = 0;
			
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			
			switch(app.gamMod) {
				
				case 33 :
					
					sub2 = 1;
					
					// Fade state. After 5 frames it goes to gamModNext, and 34 as the
					// target leaves to phase 2. A queued coroutine request starts only now, so its
					// work begins after the fade.
					app.fade_cnt++;
					if(app.fade_cnt >= 5) {
						if(app.gamModNext == 34) {
							app.gamPha = 2;
						} else {
							app.gamMod = app.gamModNext;
						
							if(coroutine_make_flg_req >= 0) {
								coroutine_make_flg = coroutine_make_flg_req;
								coroutine_make_flg_req = -1;
							}
						}
						sub2 = 0;
					}
					
					
					break;
				
				case 22 :
					
					sub2 = 1;
					
					// The counters and the queue are reset once here, and the scan runs on the
					// next frame.
					data_download_idx = 0;
					data_download_max = 0;
					data_download_retry_cnt = 0;
					
					data_download_progress = 0;
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0;
					data_download_hash_chk_flg = 0;
					
					for(i = 0; i < sub_download_file_tbl.Length; i++) {
						data_download_tbl[i] = 0;
					}
					final_gage_len = 0;
					
					app.gamMod = 23;
					
					break;
				
				case 23:
					
					sub2 = 1;
					
					// j collects where data files were found: bit 1 for sdcard_path and bit 2 for
					// mem_path. The scan stops as soon as both bits are set.
					j = 0;
					
					for(i = 0; i < sub_download_file_tbl.Length; i++) {
						
						// Names are "data" plus a two-digit index, so index 3 gives data03 with
						// its table extension and a hash file data03_hs.bin.
						s1 = string.Format("{0}{1, 2:d2}.{2}", "data", i, download_file_ext_tbl[i]);
						s2 = string.Format("{0}{1, 2:d2}_hs.bin", "data", i);

						// A null sdcard_path skips the card checks, so only bit 2 can be set.
						if(sdcard_path != null) {
							if(File.Exists(sdcard_path + s1) || File.Exists(sdcard_path + s2)) {
								j |= 1;
							}
						}
						if(File.Exists(mem_path + s1) || File.Exists(mem_path + s2)) {
							j |= 2;
						}
						
						// Entries split into more than one piece are also looked for as pieces,
						// named X, then a two-digit piece number, then data and a two-digit index.
						// Example: X01data03.bin.
						if(sub_download_file_tbl[i] > 1 && j != 3) {
							for(f = 0; f < sub_download_file_tbl[i]; f++) {
								s1 = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", f, "data", i);
								s2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", f, "data", i);
								if(sdcard_path != null) {
									if(File.Exists(sdcard_path + s1) || File.Exists(sdcard_path + s2)) {
										j |= 1;
									}
								}
								if(File.Exists(mem_path + s1) || File.Exists(mem_path + s2)) {
									j |= 2;
								}
							}
						}
						if(j == 3) {
							break;
						}
					}
					
					// If nothing was found, the first-download prompt opens with three options, or
					// two when the card cannot be read or has no path. Data in both places opens
					// the duplicate prompt 24.
					if(j != 3) {
						
						if(j == 0) {
							app.gamModNext = 26;
							app.gamMod = 33;
							
							app.selAsk = 0;
							k = 0x03;
							if(Binding.sdcard_read_chk() == false) {
								k = 0x02;
							} else {
								if(sdcard_path == null) {
									k = 0x02;
								}
							}
							sel_ctrl_init(app, 0, app.selAsk, k);
						} else {
							// Data in one place only sets storage_mode from where it was found. A
							// stored version marker that differs from 12 starts the
							// version check (coroutine 4) after a fade. A matching marker goes
							// straight to the hash check.
							if((j & 1) != 0) {
								storage_mode = 1;
							} else {
								storage_mode = 0;
							}
							if(bdat_get(app, app.sys_save, 33, 4) != 12) {
								app.gamModNext = 32;
								app.gamMod = 33;
								coroutine_make_flg_req = 4;
							} else {
								app.gamMod = 25;
							}
						}
					} else {
						app.gamModNext = 24;
						app.gamMod = 33;
						
						app.selAsk = 0;
						sel_ctrl_init(app, 0, app.selAsk, 0x03);
					}
					
					break;
				
				
				case 24 :
					
					__setColor(app, 0xffffff);
					
					drawStringCenter("外部データが本体と外部ストレージの両方に存在します。", 480, 100);
					drawStringCenter("容量削減のために、片方を削除することをおすすめします。", 480, 128);
					drawStringCenter("データが削除されるまで、時間がかかる場合があります。",480, 156);
					drawStringCenter("キャンセル時は本体のデータを使用します。",480, 184);
					
					
					for(j = 0; j < app.selMax; j++) {
						
						type = 128;
						sz = 1;
						__setColor(app, 0x493324);

						
						if(j == app.selAsk) {
							type |= 16384;
							__setColor(app, 0xffff00);
							setHutiColor(app, 0x0);
							sz |= 4;
						}
						
						draw_win_cur_area(app, 138, 238 + j * 120, 684, 80, type, 14 + j);
					
						drawString_sub_key(app, res_del_str[j],480,266 + j * 120,sz, 14 + j);
					}
						
					
					// The release mask here has three bits (0x1C000) for the three options, where
					// the two-option screens use 0xC000.
					if((app.joyCnt & 1225) == 0 &&
						(app.joyOldOffTrg & 114688)!= 0)
					{
						i = app.selAsk;
						app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 114688);
						if(i == app.selAsk) {
							sub1 = 1;
						} else {
							snd_req_sub(app,23,1);
							sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						}
					}
					
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || sub1 != 0) {
						snd_req_sub(app, 24,1);
						
						// The last option keeps both copies and uses internal storage. Option 0
						// keeps the card copy and deletes from mem_path, and option 1 keeps the
						// internal copy and deletes from sdcard_path. Delete errors are ignored,
						// so a missing file does not stop the loop.
						if(app.selAsk == app.selMax-1) {
							storage_mode = 0;
						} else {
							if(app.selAsk == 0) {
								storage_mode = 1;
								s1 = mem_path;
							} else {
								storage_mode = 0;
								s1 = sdcard_path;
							}
							
							for(i = 0; i < sub_download_file_tbl.Length; i++) {
								
								s2 = string.Format("{0}{1, 2:d2}.{2}", "data", i, download_file_ext_tbl[i]);
								s3 = string.Format("{0}{1, 2:d2}_hs.bin", "data", i);
								try { File.Delete(s1 + s2); } catch(Exception) {}
								try { File.Delete(s1 + s3); } catch(Exception) {}
								if(sub_download_file_tbl[i] > 1) {
									for(j = 0; j < sub_download_file_tbl[i]; j++) {
										
										s2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", j, "data", i);
										s3 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", j, "data", i);
										
										try { File.Delete(s1 + s2); } catch(Exception) {}
										try { File.Delete(s1 + s3); } catch(Exception) {}
										
									}
								}
							}
						}
						// As in the scan, a stored version marker other than 12 starts the version
						// check, but here without a fade.
						if(bdat_get(app, app.sys_save, 33, 4) != 12) {
							app.gamMod = 32;
							coroutine_make_flg = 4;
						} else {
							app.gamMod = 25;
						}
					} else {
						app.selAsk = sel_ctrl(app);
					}
					break;
				
				
				case 32 :
					
					__setColor(app, 0xffffff);
					
					s1 = string.Format("外部データのバージョンをチェックしています。({0}/{1})", data_download_idx+1, sub_download_file_tbl.Length);
					
					drawStringCenter(s1,480, 240);
					
					// 65536 means a full bar. Each finished file adds 100 to
					// data_download_progress, plus the in-flight part. Example: 4 files, 200 done
					// and 50 in flight give 250 × 65536 / 400 = 40960, which fills 40960 × 560 /
					// 65536 = 350 of the 560 pixels.
					i = (data_download_progress + data_download_progress_add) * 65536 / (sub_download_file_tbl.Length * 100);
					// final_gage_len keeps the bar from moving back when the in-flight part
					// resets.
					if(i < final_gage_len) {
						i = final_gage_len;
					}
					final_gage_len = i;
					
					fillRectGradationRGB(200,300,560,50, 0xff5500, 0xffff00, 100,100,1);
					j = i * 560 / 65536;
					if(j < 560) {
						__setColor(app, 0);
						_fillRect(200 + j, 300, 560 - j, 50);
					}
					window_draw(app, 195,295,570,60,0x2000,11,100);
					
					if(data_download_end_flg != 0) {
						
						data_download_progress_add = 0;
						data_download_progress_time_out = 0;
						data_download_progress_keep = 0;
						
						// An end flag of 1 means the coroutine finished this file. Any other
						// non-zero value counts as a failure.
						if(data_download_end_flg == 1) {
							data_download_progress += 100;
							
							data_download_idx++;
							
							data_download_retry_cnt = 0;
							
							app.not_flip_cnt = 2;
							
							// After the last file, marker 12 is stored at offset 33 and saved, so
							// later boots go straight to the hash check.
							if(data_download_idx >= sub_download_file_tbl.Length) {
								app.gamMod = 25;
								
								bdat_set(app, app.sys_save, 33, 12,4);
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							} else {
								coroutine_make_flg = 4;
							}
							data_download_end_flg = 0;
						} else {
							
							// A failure waits 3 seconds on this thread and retries. Retries 1 to 3
							// restart coroutine 4, and a fourth failure goes to error screen 30,
							// keeping gamMod in gamModBack.
							System.Threading.Thread.Sleep(3000);
							data_download_retry_cnt++;
							
							if(data_download_retry_cnt > 3) {
								app.gamModBack = app.gamMod;
								app.gamMod = 30;
							} else {
								coroutine_make_flg = 4;
								data_download_end_flg = 0;
							}
							
						}
					}
					
					break;
					
				case 25 :
					
					
					// This hash-checks all data in the chosen storage. Failing entries are queued
					// in data_download_tbl, counted by data_download_max. For split entries, the
					// failing pieces go to data_download_sub_tbl, counted by
					// data_download_sub_max.
					if(storage_mode == 1) {
						s1 = sdcard_path;
					} else {
						s1 = mem_path;
					}
					
					data_download_idx = 0;
					data_download_max = 0;
					data_download_retry_cnt = 0;
					
					data_download_progress = 0;
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0;
					
					for(i = 0; i < sub_download_file_tbl.Length; i++) {
						
						data_download_tbl[i] = 0x00;
						data_download_sub_idx[i] = 0x00;
						
						s2 = string.Format("{0}{1}{2, 2:d2}.{3}", s1,"data",i,download_file_ext_tbl[i]);
						s3 = string.Format("{0}{1}{2, 2:d2}_hs.bin", s1,"data",i);
						
						if(chk_md5(s2, s3) == false) {
							data_download_tbl[data_download_max] = (short)i;
							data_download_sub_max[i] = 0x00;
							if(sub_download_file_tbl[i] > 1) {
								for(j = 0; j < sub_download_file_tbl[i]; j++) {
									
									data_download_sub_tbl[i, j] = 0x00;
									s2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", s1,j,"data",i);
									s3 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", s1,j,"data",i);
									if(chk_md5(s2, s3) == false) {
										data_download_sub_tbl[i, data_download_sub_max[i]++] = (short)j;
									}
								}
								
								// When the whole file fails but every piece passes, there are two
								// cases. If the file exists, piece 0 is queued so the entry is
								// fetched again. If it does not exist, sub_download_file_make
								// builds it from the pieces.
								if(data_download_sub_max[i] == 0) {
									s2 = string.Format("{0}{1}{2, 2:d2}.{3}", s1,"data",i,download_file_ext_tbl[i]);
									if(File.Exists(s2) == true) {
										data_download_sub_tbl[i, data_download_sub_max[i]++] = 0;
									} else {
										if(sub_download_file_make(s1, data_download_tbl[data_download_max]) != 0) {
											app.gamModBack = app.gamMod;
											app.gamMod = 30;
											data_download_end_flg = 3;
											
											return;
										}
										
										// After a build, both counters step back so the same index
										// is checked again on the next pass. The increment below
										// cancels the decrement of data_download_max.
										data_download_max--;
										i--;

									}
								}
							}
							data_download_max++;
						} else {
							// A whole file that passes no longer needs its pieces, which are
							// deleted where present.
							if(sub_download_file_tbl[i] > 1) {
								for(j = 0; j < sub_download_file_tbl[i]; j++) {
									
									s2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", s1,j,"data",i);
									s3 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", s1,j,"data",i);
									
									if(File.Exists(s2)) {
										try {
											File.Delete(s2);
										} catch(Exception) {}
										
									}
									if(File.Exists(s3)) {
										try {
											File.Delete(s3);
										} catch(Exception) {}
										
									}
									
								}
							}
						}
					}
					
					// With nothing to fetch, the flow goes on to phase 9 and ends the plugin.
					// Otherwise the redownload prompt 27 opens, directly if the fade has already
					// finished, else through the fade state.
					if(data_download_max == 0) {
						if(app.fade_cnt >= 5) {
							app.gamPha = 9;
							app.fade_cnt = 0;
							sub2 = 1;
						} else {
							app.gamPha = 9;
							sub2 = 1;
						}
						Binding.exe_plugin_end();
					} else {
						if(app.fade_cnt >= 5) {
							app.gamMod = 27;
						} else {
							app.gamModNext = 27;
							app.gamMod = 33;
							sub2 = 1;
						}
						app.selAsk = 0;
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
					
					break;
				
				case 26 :
					
					__setColor(app, 0xffffff);
					
					// k is 1 for two options (no card choice) and 0 for three. Three options move
					// the text up 60 pixels and read res_down_str from entry 0, while two options
					// start at entry 1. Example: k 0 puts the first line at y 40.
					k = 0;
					if(app.selMax == 2) {
						k = 1;
					}
					drawStringCenter("アプリに必要なデータをダウンロードします。", 480, 100 - 60 * (1-k));
					
					s1 = string.Format("約{0}MBのデータがダウンロードされますので、",dl_all_size);
					drawStringCenter(s1, 480, 128 - 60 * (1-k));
					drawStringCenter("容量を充分に確保し、通信状況のよい環境で実行するようお願いします。", 480, 156 - 60 * (1-k));
					drawStringCenter("また、Wi-Fi環境でのご利用を推奨します。 ",480, 184 - 60 * (1-k));
					
					z = 0;
					
					for(j = 0; j < app.selMax; j++) {
						
						type = 128;
						sz = 1;
						__setColor(app, 0x493324);
	
						
						if(j == app.selAsk) {
							type |= 16384;
							__setColor(app, 0xffff00);
							setHutiColor(app, 0x0);
							sz |= 4;
						}
						
						draw_win_cur_area(app, 138, 238 + k * 60 + j * 120 + z, 684, 80, type, 14 + j);
					
						drawString_sub_key(app, res_down_str[k + j],480,238 + k * 60 + 28 + j * 120 + z,sz, 14 + j);
					}
						
					
					if((app.joyCnt & 1225) == 0 &&
						(app.joyOldOffTrg & 114688)  != 0)
					{
						i = app.selAsk;
						app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 114688);
						if(i == app.selAsk) {
							sub1 = 1;
						} else {
							snd_req_sub(app,23,1);
							sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						}
					}
					
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || sub1 != 0) {
						snd_req_sub(app, 24,1);
						
						// Confirming queues every entry and every piece, since no data exists yet.
						app.gamMod = 28;
						
						for(i = 0; i < sub_download_file_tbl.Length; i++) {
							
							data_download_tbl[data_download_max] = (short)i;
							data_download_sub_max[i] = 0x00;
							if(sub_download_file_tbl[i] > 1) {
								for(j = 0; j < sub_download_file_tbl[i]; j++) {
									data_download_sub_tbl[i, data_download_sub_max[i]++] = (short)j;
								}
							}
							
							data_download_max++;
						}
						
						
						
						// The last option cancels and quits. With three options, option 0 stores
						// to the card (storage_mode 1); every other choice stores internally.
						// Coroutine 3 then downloads the queue.
						if(app.selAsk == app.selMax-1) {
							
							app.gamMod = 29;
							
							
						} else {
							
							if(app.selAsk == 0) {
								if(app.selMax == 2) {
									storage_mode = 0;
								} else {
									storage_mode = 1;
								}
							} else {
								storage_mode = 0;
							}
							
							
							coroutine_make_flg = 3;
							data_download_end_flg = 0;
							data_download_progress_add = 0;
							data_download_progress_time_out = 0;
							data_download_progress_keep = 0;
							
						}
						
						
					} else {
						app.selAsk = sel_ctrl(app);
					}
					break;
					
				
				case 27 :
					
					__setColor(app, 0xffffff);
					
					drawStringCenter("データが破損しているか、見つからない。", 480, 128);
					drawStringCenter("または古いデータが存在します。", 480, 156);
					drawStringCenter("データの再ダウンロードを行う必要があります。",480, 184);
					
					z = 0;
					
					for(j = 0; j < 2; j++) {
						
						type = 128;
						sz = 1;
						__setColor(app, 0x493324);
	
						
						if(j == app.selAsk) {
							type |= 16384;
							__setColor(app, 0xffff00);
							setHutiColor(app, 0x0);
							sz |= 4;
						}
						
						draw_win_cur_area(app, 138, 270 + j * 120 + z, 684, 80, type, 14 + j);
					
						drawString_sub_key(app, res_redown_str[j],480, 298 + j * 120 + z ,sz, 14 + j);
					}
						
					
					if((app.joyCnt & 1225) == 0 &&
						(app.joyOldOffTrg & 49152) != 0)
					{
						i = app.selAsk;
						app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 49152);
						if(i == app.selAsk) {
							sub1 = 1;
						} else {
							snd_req_sub(app,23,1);
							sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						}
					}
					
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || sub1 != 0) {
						snd_req_sub(app, 24,1);
						
						// Option 1 cancels and quits. Option 0 downloads the queue built by the
						// hash check.
						if(app.selAsk == 1) {
							app.gamMod = 29;
						} else {
							app.gamMod = 28;
							coroutine_make_flg = 3;
							data_download_end_flg = 0;
							data_download_progress_add = 0;
							data_download_progress_time_out = 0;
							data_download_progress_keep = 0;
							final_gage_len = 0;
						}
					} else {
						app.selAsk = sel_ctrl(app);
					}
					break;
				
				
				case 28:
					
					__setColor(app, 0xffffff);
					
					// k is the total number of downloads and j the 1-based current one for the
					// label. The bar uses the same 65536 scale as the version check, with k in
					// place of the file count.
					k = get_all_data_download_max();
					j = get_all_data_download_idx(1) + 1;
					
					s1 = string.Format("ファイルをダウンロードしています。({0}/{1})",j,k);
					
					drawStringCenter(s1,480, 240);
					
					i = (data_download_progress + data_download_progress_add) * 65536 / (k * 100);
					if(i < final_gage_len) {
						i = final_gage_len;
					}
					final_gage_len = i;
					
					fillRectGradationRGB(200,300,560,50, 0xff5500, 0xffff00, 100,100,1);
					j = i * 560 / 65536;
					if(j < 560) {
						__setColor(app, 0);
						_fillRect(200 + j, 300, 560 - j, 50);
					}
					window_draw(app, 195,295,570,60,0x2000,11,100);
					
					if(data_download_end_flg != 0) {
						
						data_download_progress_add = 0;
						data_download_progress_time_out = 0;
						data_download_progress_keep = 0;
						

						app.not_flip_cnt = 2;
						
						if(storage_mode == 1) {
							s1 = sdcard_path;
						} else {
							s1 = mem_path;
						}
						
						// The item just fetched is a piece while its entry is split and the piece
						// index is below the piece count. Otherwise it is the whole file.
						if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 &&
							data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]]
						) {
							s2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", s1, 
								data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]],
								"data", data_download_tbl[data_download_idx]);
							s3 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", s1, 
								data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]],
								"data", data_download_tbl[data_download_idx]);

						} else {
							s2 = string.Format("{0}{1}{2, 2:d2}.{3}", s1,"data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
							s3 = string.Format("{0}{1}{2, 2:d2}_hs.bin", s1, "data", data_download_tbl[data_download_idx]);
						}
						
						// Success needs both a finished coroutine and a matching hash.
						if(data_download_end_flg == 1 && chk_md5(s2, s3) == true) {
							
							
							data_download_retry_cnt = 0;
							if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 &&
								data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]]
							) {
								// A finished piece adds 100. After the last piece, the whole file
								// is built and the block leaves without clearing
								// data_download_end_flg. The next frame therefore runs this block
								// again, now on the built file. A build failure goes to error 30.
								data_download_progress += 100;
								data_download_sub_idx[data_download_tbl[data_download_idx]]++;
								
								if(data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]]) {
									if(sub_download_file_make(s1, data_download_tbl[data_download_idx]) != 0) {
										app.gamModBack = app.gamMod;
										app.gamMod = 30;
										data_download_end_flg = 3;
									}
									
									break;

								}
								
								j = get_all_data_download_idx(0);
							} else {
								// An entry whose piece index is non-zero has its pieces deleted
								// once the built file has passed. An entry without pieces adds its
								// 100 here instead.
								if(data_download_sub_idx[data_download_tbl[data_download_idx]] != 0) {
									for(j = 0; j < sub_download_file_tbl[data_download_tbl[data_download_idx]]; j++) {
										
										s2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", s1,j,"data", data_download_tbl[data_download_idx]);
										s3 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", s1,j,"data",data_download_tbl[data_download_idx]);
										
										if(File.Exists(s2)) {
											try {
												File.Delete(s2);
											} catch(Exception) {}
											
										}
										if(File.Exists(s3)) {
											try {
												File.Delete(s3);
											} catch(Exception) {}
											
										}
										
									}
									data_download_sub_idx[data_download_tbl[data_download_idx]]--;
								} else {
									data_download_progress += 100;
								}
								
								data_download_idx++;
								
								j = get_all_data_download_idx(0);
								// The next entry's piece index restarts at 0. This is checked only
								// while j shows that entries remain.
								if(j < k && sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) {
									data_download_sub_idx[data_download_tbl[data_download_idx]] = 0;
								}
								
							}
							
							// When every download is done, version marker 12 is stored and the
							// finished screen 31 opens.
							if(j >= k) {
								
								app.gamMod = 31;
								bdat_set(app, app.sys_save, 33, 12,4);
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							} else {
								coroutine_make_flg = 3;
							}
							data_download_end_flg = 0;
							
						} else {
							
							
							// A built whole file that fails its hash gets retry count 3, so the
							// increment below sends it straight to error 30 without another fetch.
							if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 &&
								data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]]
							) {
								data_download_retry_cnt = 3;
							}
							
							// Like the version check, a failure waits 3 seconds and allows up to
							// three retries through coroutine 3.
							System.Threading.Thread.Sleep(3000);
							data_download_retry_cnt++;
							
							if(data_download_retry_cnt > 3) {
								app.gamModBack = app.gamMod;
								app.gamMod = 30;
							} else {
								coroutine_make_flg = 3;
								data_download_end_flg = 0;
							}
						}
					}
					
					break;
				
				case 29 :
				case 30 :
					
					__setColor(app, 0xffffff);
					
					if(app.gamMod == 30) {
						drawStringCenter("エラーが発生しました。", 480, 100);
						drawStringCenter("本体に充分な空き容量があるか、", 480, 128);
						drawStringCenter("また、通信状態が良好であるかご確認ください。",480, 156);
					} else {
						drawStringCenter("キャンセルしました。アプリを終了します。",480, 240);
					}
					
					__setColor(app, 0xffff00);
					setHutiColor(app, 0x0);
					draw_win_cur_area(app, 138, 380, 684, 80, 0x4080, 14);
				
					drawString_sub_key(app, "終了",480, 408,5, 14);
						
					
					// Select, or a release of KEY_DIR_0, ends the plugin and quits the
					// application.
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 ||
						(app.joyOldOffTrg & _KEY_DIR_0) != 0)
					{
						snd_req_sub(app, 24,1);
						
						Binding.exe_plugin_end();
						UnityEngine.Application.Quit();
					}
					
					break;
				
				case 31 :
					
					__setColor(app, 0xffffff);
					
					drawStringCenter("データのダウンロードが終了しました。", 480, 240);
					
					__setColor(app, 0xffff00);
					setHutiColor(app, 0x0);
					draw_win_cur_area(app, 138, 380, 684, 80, 0x4080, 14);
				
					drawString_sub_key(app, "ゲームを始める",480, 408,5, 14);
						
					
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 ||
						(app.joyOldOffTrg & _KEY_DIR_0) != 0)
					{
						snd_req_sub(app, 24,1);
						
						// fade_cnt at -1 gives phase 9 six fade steps instead of five.
						app.gamPha = 9;
						app.fade_cnt = -1;
						app.fade_read_flg = false;
						Binding.exe_plugin_end();
					}
					
					break;
				
				default :
					break;
			}
			
			// Screens that set sub2 show the start screen under a fade overlay with alpha 255 ×
			// fade_cnt / 5, drawn only while fade_cnt is positive.
			if(sub2 != 0) {
				init_start_draw(1);
				
				if(app.fade_cnt > 0) {
					fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt/5 & 0xff) << 24, 0, 1);
				}
			}
			break;
					
		case 9 :
			
			
			
			// i stays 1 while this phase keeps drawing and is cleared when the phase hands over to
			// 2.
			i = 1;
			
			if(app.fade_read_flg == false) {
				char_font_set(app, SYS_KEY_BUTTON_ON);
				char_font_set(app, 2);
				char_font_set(app, 0x80);
				
				app.fade_read_flg = true;
				app.logoTime = Time.realtimeSinceStartup;
				
				file_down_init(app);
				
				// The version text is fetched only when sys_save[143] is 0 and the network is up.
				// Otherwise the version data is just cleared.
				if(app.sys_save[143] == 0) {
					if(network_act_chk(0)) {
						file_down_set(app, "ver.txt");
						
						version_data_clear();
					}
				} else {
					version_data_clear();
				}
			} else {
				
				
				// State 1 (fetch running) keeps resetting logoTime, so the 1-second delay and the
				// fade start only after the fetch ends. State 2 with text runs ver_text_chk, and
				// any other non-zero state just resets the downloader.
				j = file_down_get_state(app);
				if(j == 1) {
					app.logoTime = Time.realtimeSinceStartup;
					init_start_draw(0);
					
					break;
				} else if(j != 0) {
					
					if(j == 2) {
						if(app.download_text != null) {
							ver_text_chk(app.download_text);
						}
					}
					file_down_init(app);
				}
			}
			
			// After the delay, fade_cnt counts up once per frame: from 0 it reaches 5 in five
			// frames, from -1 in six.
			if((Time.realtimeSinceStartup - app.logoTime) >= 1f) {
				
				app.fade_cnt++;
			}
			
			if(app.fade_cnt >= 5 && (Time.realtimeSinceStartup - app.logoTime) >= 1f) {
				
				
				app.gamPha = 2;
				i = 0;
				app.gamIniFlg3 = false;
			}
			
			if(i != 0) {
			
				if(app.fade_read_flg == false) {
					init_start_draw(1);
				} else {
					init_start_draw(0);
				}
				
				if(app.fade_cnt > 0) {
					fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt/5 & 0xff) << 24, 0, 1);
				}
			}
			
			break;
			
		case 2 :
			
			game_q_save_data = -1;
			
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			app.logo_idx = 0;
			app.fade_cnt = 0;
			
			ver_str = "Ver:" + Binding.ver_str_get();
			ver_str2 = Binding.ver_str_get();
			
			init_start_end();
			goto case 3;
		case 3 :
			
			app.gamPha = 5;
			
			// sys_save[37] counts down when it is 2 or less and wraps 0 back to 2, giving
			// 0, 2, 1, 0, 2 and so on. Values above 2 are left as they are. Each change is saved.
			if(app.sys_save[37] <= 2) {
				if(app.sys_save[37] == 0) {
					app.sys_save[37] = 2;
				} else {
					app.sys_save[37]--;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			
			app.genCnt = 0;
			goto case 5;
			
		case 4 :
			
			
			__setColor(app, 0xffffff);
			_fillRect(0,0,960,640);
			clip_enable_flg = false;
			SprReqSubF(shared_data.all_img[1],
				-88, 0, -1, -1, -1, -1, 
				0, 0, 
				(float)(1136.0f / Iget_image_width(1)), 
				(float)(640.0f / Iget_image_height(1)), 
				0, -1, 0, 100, 100);
			clip_enable_flg = true;
			
			fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt/5 & 0xff) << 24, 0, 1);
			
			// When logo_cnt reaches 0, logo_pha_chg[logo_idx] picks the phase that follows the
			// current logo.
			if(app.logo_cnt == 0) {
				app.gamPha = logo_pha_chg[app.logo_idx];
				app.logo_idx++;
				
				// Going to the title repeats the sys_save[37] step from phase 3.
				if(app.gamPha == 5) {
				
					if(app.sys_save[37] <= 2) {
						if(app.sys_save[37] == 0) {
							app.sys_save[37] = 2;
						} else {
							app.sys_save[37]--;
						}
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					}
					__setColor(app, 0);
					
					_fillRect(0,0,960,640);
					app.gamPha = 5;
					
					app.genCnt = 0;
				}
				
			} else {
				
				// At the frame listed in logo_cnt_tim, sys_save[43] character models are loaded as
				// cha/cha0 plus their index. Each gets a shadow model in slot 118 + index when
				// shadow_use_flg is false and the model loaded.
				if(app.logo_cnt == logo_cnt_tim[app.logo_idx]) {
					btl_chr_material_load();
					
					app.def_chr_obj_num = app.sys_save[43]; 
					for(i = 0; i < app.sys_save[43]; i++) {
						
						GSYS.fbx_data_read(i, "cha/cha0"+i);
						
						if(app.shadow_use_flg == false &&
							GSYS.cobj_data_obj[i] != null
						) {
							
							GSYS.fbx_data_read(118 + i, "cha/S");
							GSYS.obj_parent_set(i, 118 + i, "shadow");
						}
					}
				}
				
				
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				
				// A tap while fully faded in sets logo_cnt to 5, so the decrement below drops it
				// under 5 and the fade out begins.
				if(app.fade_cnt == 0 && (app.joyTrg & 17408) != 0) {
					app.logo_cnt = 5;
				}

				app.logo_cnt--;
				// fade_cnt rises during the last 5 counts and otherwise falls back toward 0, which
				// fades the logo in.
				if(app.logo_cnt < 5) {
					app.fade_cnt++;
				} else {
					if(app.fade_cnt != 0) {
						app.fade_cnt--;
					}
				}
			}
			break;
			
		case 100 :
			
			
			// The news window is released before the external page opens in 102.
			news_window_release();
			
			app.gamPha = 102;
			goto case 102;
		case 101:
			
			
			clip_enable_flg = false;
			SprReqSubF(shared_data.all_img[2],
				-88, -64,
				-1, -1, -1, -1, 
				0, 0, 
				(float)(1136.0f / Iget_image_width(2)), 
				(float)(768.0f / Iget_image_height(2)), 
				0, -1, 0, 100, 100);
			clip_enable_flg = true;
			
			w = 700;
			h = 250;
			x = (960 - w)/2;
			y = 640 - h - 16;
			
			fillRectRGB(x,y,w,h, unchecked((int)0x80046fbc), 0, 1);
			__setColor(app, 0x252525);
			_drawRect(x, y, w, h);
			__setColor(app, 0xcfcddd);
			_drawRect(x+ 1, y + 1, w - 2, h - 2);
			__setColor(app, 0x777491);
			_drawRect(x+ 2, y + 2, w - 4, h - 4);
			
			sub2 = y + 16;
			n = 30;
			
			__setColor(app, 0xffffff);
			setHutiColor(app, 0);
			drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, sub2, 5);
			drawString_sub(app, "最新情報やセール情報をゲット！", 480, sub2 + n, 5);
			
			w = 660;
			type = 80;
			x = (960 - w)/2;
			y = y+76;
			sy = 90;
			
			
			// Two buttons, 90 pixels apart. The selected one gets style 0x4010 and yellow text.
			for(j = 0; j < 2; j++) {
				
				sub1 = 1;
				if(app.selNum == j) {
					sub1 = 0x4010;
				}
				
				draw_win_cur_area(app, x, y+j*sy, w, type, sub1, 14+j);
					
				__setColor(app, 0xffffff);
				sz = 1;
				
				if(app.selNum == j) {
					
					__setColor(app, 0xffff00);
					setHutiColor(app, 0);
					sz|= 4;
				}
				
				if(j == 0) {
					drawString_sub(app, "KEMCOのFacebookページへ", 480, y+j*sy + (type-20)/2, sz);
				} else {
					drawString_sub(app, "戻る", 480, y+j*sy + (type-20)/2, sz);
				}
			}
			
			shared_data.key_spr_not_draw = 1;
			cock_waku_draw(app, 0);
			
			sub1 = 0;
			
			// Tapping the button already selected confirms it, and selNum becomes 2 for the page
			// or 3 for back. Tapping the other button only moves the cursor. Soft key 1 always
			// means back.
			if((app.joyTrg & tap_key_get(14, 2)) != 0) {
				i = get_tap_key_idx(app.joyTrg, 14, 2);
				if(i == app.selNum) {
					sub1 = 1;
					if(app.selNum == 0) {
						app.selNum = 2;
					} else {
						app.selNum = 3;
					}
				} else {
					app.selNum = i;
					snd_req_sub(app,23,1);
				}
			} else if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				sub1 = 1;
				app.selNum = 3;
			} else if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
				sub1 = 1;
				if(app.selNum == 0) {
					app.selNum = 2;
				} else {
					app.selNum = 3;
				}
			} else {
				sel_ctrl(app);
			}
			
			if(sub1 != 0) {
				snd_req_sub(app, 24,1);
			
				// 2 opens the page in 102, and any other choice rebuilds the title in 5.
				if(app.selNum == 2) {
					app.gamPha = 102;
				} else {
					app.gamPha = 5;
				}
			}
			
			break;
			
		case 102 :
			
			
			// The page opens once, using an app address with a web fallback chosen by japan, and
			// then the title is rebuilt in 5.
			app.gamPha = 5;
			
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			
			
			if(japan) {
				s1 = "fb://profile/000000000000001";
				s2 = "http://www.facebook.com/priritec.japan";
				jump_web_page2(s1, s2);
			} else {
				s1 = "fb://profile/000000000000002";
				s2 = "http://www.facebook.com/priritec.global";
				jump_web_page2(s1, s2);
			}
			break;
			
		case 106 :
			
			
			news_window_release();
			
			app.gamPha = 107;
			goto case 107;
		case 107 :
			
			
			app.gamPha = 7;
			// For 8 frames the title skips the contact button and clears joyTrg, so no title
			// trigger is seen during those frames.
			otoiawase_wait = 8;
			otoiawase_req();
			goto case 7;
			
		
		case 122 :
			// Shows 16 black frames before returning to the title setup.
			app.genCnt = 16;
			app.gamPha = 123;
			goto case 123;
		
		case 123 :
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			if(app.genCnt == 0) {
				app.gamPha = 5;
			} else {
				app.genCnt--;
			}
			break;
		
		
		case 5 :
			
			
			// This resets speed, resources and many flags to their title state, loads the title
			// images and then falls into the title setup 6.
			GSYS.set_fps(Glb.Def.FPS);
			reward_daily_bonus_chk(app);
			
			// A set map_op_del_flg means the game is coming back from play. A pending
			// btl_shouhi_agp_num refund is added and saved, common images are reloaded, and the
			// two limit-burst effect objects are destroyed if fever mode was on.
			if(app.map_op_del_flg) {
				if(btl_ad_show_type == 1) {
					ad_banner_request(app, 0, 0, 0);
				}
				if(app.btl_shouhi_agp_num != 0) {
					kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
				image_ptn_set_name_png(app, "set", 45, sys02_ptn, 590, 18, 120);
				image_ptn_set_name_png(app, "set", 8, null, -1, 12, 120);
				app_image_load();
				
				app.map_op_del_flg = false;
				
				if(app.btl_fever_mode_flg) {
					app.btl_fever_mode_flg = false;
					
					if(app.limit_burst_efe[0] != null) {
						GameObject.Destroy(app.limit_burst_efe[0]);
						app.limit_burst_efe[0] = null;
					}
					if(app.limit_burst_efe[1] != null) {
						GameObject.Destroy(app.limit_burst_efe[1]);
						app.limit_burst_efe[1] = null;
					}
				}
				
			}
			
			ply_speed = 1f;
			
			if(app.kakin_img_read) {
				image_delete(app, 57);
				image_delete(app, 58);
			}
			
			app.kakin_img_read = false;
			
			game_q_save_data = -1;
			
			app.world_jump_flg = 0;
			
			app.zoom_ofs[0] =
			app.zoom_ofs[1] = 0;
			
			push_btn_mode_init(app);
			
			kakin_dat_read(app);
			SetTicket(app);
			
			menu_bk_efe_stop(app);
			
			gobj2d_tbl[1].transform.localScale = new Vector3(1, 1, 1);
			gobj2d_tbl[3].transform.localScale = new Vector3(1, 1, 1);
			
			shared_data.sys_window_flg = 4;
			
			app.joy_wait = 6;
			app.joyTrg = 0;
			app.selOpt = 0;
			app.selOptSta = 0;
			
			snd_stop(app,0);
			snd_stop(app,1);
			
			delete_eve_field_map_tbl(app);
			
			ctl_img_free(app);
			btl_chr_img_init(app);
			map_chr_img_free(app);
			btl_voi_all_release();
			
			ResetVortex();
			ImageEffect.ResetImageEfeList();
			
			GSYS.game_btl_flg = false;
			
			app.suspendTime = app.startGameTime = 0;
			app.fldNum = -1;
			app.plaNum = -1;
			app.battle_end_flg = false;
			app.cur_col = 0;
			app.clr_save_flg = 0;
			
			if(icade_btn_data_init_chk()) {
				icade_btn_data_init();
			}
			icade_joy_data_work_set();
			
			app.keep_data_chk_start = 0;
			
			image_ptn_set_name_png(app, "set", 1, title_new_ptn, 675, 0, 120);
			image_ptn_set_name_png(app, "set", 2, null, -1, 3, 120);
			image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 680, 7, 120);
			image_ptn_set_name_png(app, "set", 3, null, -1, 10, 120);
			image_ptn_set_name_png(app, "set", 10, null, -1, 8, 120);
			
			app.title_bg_cnt = 0;
			app.title_bg_cnt2 = 0;
			app.title_bg_add = 0x7fff;
			app.title_bg_add_hugo = 1;
			
			draw_title_init(app);
			
			
			app.logo_cnt = 0;
			// fade_cnt 5 makes phase 7 fade the title in over 5 frames.
			app.fade_cnt = 5;
			
			for(j = 1; j < 8; j++) {
				layer_zoom[j] = 1;
			}
			app.bk_layer_zoom = 0;
			
			app.game_load_flg = 0;
			
			app.kakin_shop_flg = 0;
			app.review_flg = 0;
			app.kakin_jump_flg = 0;
			menu_ret_cancel_flg = 0;
			
			chr_draw_scale_half_flg = 0;
			
			app.mayose_btl_num = 0;
			back_enable_flg = 1;
			
			cock_half_wait_init(app);
			
			// Garbage is collected, with a wait for finalizers, after the releases above.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			
			app.now_loading_type = 0;
			
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 0;
			app.soft_key_ret_hide = 0;
			
			app.zukan_jump_flg = 0;
			
			app.kakin_gatya_flg = 0;
			
			app.otomon_zukan_flg = false;
			app.otomon_haken_flg = false;
			app.otomon_otachidai_flg = false;
			app.otomon_otachidai_set_flg = false;
			app.menu_save_otomo_img_keep[0] = -1;
			app.menu_save_otomo_img_keep[1] = -1;
			app.menu_save_otomo_img_keep[2] = -1;
			menu_work_init();
			
			btl_ad_banner_show_flg = 0;
			map_ad_banner_show_flg = 0;
			btl_ad_show_type = 0;
			
			game_load_admob_cancel_flg = 0;
			app.map_warp_fade_in_req = 0;
			
			gcm_start();
			
			app.mini_map_draw_wait = 0;
			goto case 6;
		case 6 :
			
			
			game_q_save_flg = 1;
			game_q_save_data = -1;
			
			j = g = 0;
			
			app.ttlDsp = 0;
			app.worpWalk = 0;
			app.mini_map_wait = 0;
			app.mini_map_pos = 0xff;
			i = 0;
			
			// save_item_make fills sav_tmp_dat for the 5 slots. Any slot with a non-zero first
			// byte enables LOAD GAME (ttlDsp) and puts the cursor on it.
			save_item_make(app);
			for(f = 0; f < 5; f++) {
				if(app.sav_tmp_dat[f][0] != 0) {
					i = 1;
					break;
				}
			}
			
			if(i != 0) {
				app.ttlDsp = 1;
				g = 2;
				j = 2;
			}
		
			sel_ctrl_init(app, 0, g, 5);
			
			// A quick save moves the cursor to CONTINUE instead.
			if(quick_save_chk(app) != 0) {
				app.selNum = 1;
				j = 1;
			}
			
			if(app.sys_save[101] != 0) {
				icade_active = true;
			} else {
				icade_active = false;
			}
			icade_key_csr_init();

			app.genFlg = 0;
			app.genCnt = 0;
			
			
			app.sftKeyChg = 
			app.sftKeyChg2 = 0;
			
			app.taiken_save_flg = 0;
			
			app.efe_wait_pha = 0;
			app.efe_wait_worp_x = -1;
			
			app.debComIdx = 0;
			
			app.bk_bgm = 5;
			app.bk_gamPha = 6;
			app.gamPha = 7;
			app.keep_data_chk_start = 0;

			shared_data.sys_window_flg = 16;
			shared_data.key_spr_not_draw = 1;
			
			app.menu_act_time = 0;
			
			gctrl_game_init(app);
			app.review_flg = 0;
			movie_loop_cnt = Time.realtimeSinceStartup;
			app.mnuFlg = 0;
			
			app.efe_end_next_pha = 0;
			// The list holds items 0 to 5 when a quick save exists and leaves out item 1
			// otherwise, and crack_flg drops the last entry. j ends as 0 or 1 and is passed as j −
			// 2; it is 1 whenever any save or quick save exists.
			if(quick_save_chk(app) != 0) {
				for(f = 0; f < 6; f++) {
					app.have_item_list[f] = (short)f;
				}
				app.have_item_list_max = 6;
				if(shared_data.crack_flg != 0) {
					app.have_item_list_max--;
				}
			} else {
				
				app.have_item_list[0] = 0;
				app.have_item_list[1] = 2;
				app.have_item_list[2] = 3;
				app.have_item_list[3] = 4;
				app.have_item_list[4] = 5;
				app.have_item_list_max = 5;
				if(j != 0) {
					j = 1;
				}
				if(shared_data.crack_flg != 0) {
					app.have_item_list_max--;
				}
				
			}
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			dram_roll_init(
				0,1,300,262, 
				app.have_item_list,null,null,
				300,60,
				app.have_item_list_max,5,
				j - 2,2);
			
			daily_bonus_flg = 0;
			
			goto case 7;
		case 7 :
			
			menu_bk_efe_stop(app);
			
			// game_q_save_data is worked out once after each reset to -1 and then reused on every
			// frame.
			if(game_q_save_data == -1) {
				game_q_save_data = 0;
				if(quick_save_chk(app) != 0) {
					game_q_save_data = 1;
				}
			}
			
			shared_data.enable_vol = 1;
			app.btl_jump = app.title_jump = 0;
			
			app.kakin_jump_flg = 0;
			
			app.sync_time = 90;
			bgm_req(app, 5);

			
			app.selNum = icade_key_csr_get(app.selNum);
			
			draw_title(app);
			
			x = 5;
			y = 137;
			__setColor(app, 0xffff00);
			setHutiColor(app, 0x0);
			
			k = 0;
			
			// A logo_cnt of −1 means the menu is open. Any other value shows the press-to-start
			// screen, where select sets −1 and k blocks menu input for that frame.
			if(app.logo_cnt == -1) {
				
				// With a ticket present and the licence not yet accepted, the title goes to the
				// ticket phase first and remembers 6 in selNumMemEula.
				if(CheckGatyaTicket(app) && GSYS.eulaCheck() == false) {
					selNumMemEula = 6;
					app.gamPha = 116;
					
					image_ptn_set_name_png(app, "set", 37, sys10_ptn, 650, 13, 120);
					app.rainbow_loop = 0;
					break;
				}
				
				
				// Without crack_flg there are three lower buttons. With it there are only two,
				// moved inward.
				if(shared_data.crack_flg == 0) {
					draw_ptn_key(app, "ＨＥＬＰ", 79, 514, KEY_DIR_1, 4, app.selNum, 0);
					draw_ptn_key(app, "ＯＰＴＩＯＮ", 359, 514, KEY_DIR_3, 3, app.selNum, 0);
					draw_ptn_key(app, "ＲＥＶＩＥＷ", 639, 514, KEY_DIR_5, 5, app.selNum, 0);
				} else {
					
					draw_ptn_key(app, "ＨＥＬＰ", 247, 515, KEY_DIR_1, 4, app.selNum, 0);
					draw_ptn_key(app, "ＯＰＴＩＯＮ", 527, 515, KEY_DIR_3, 3, app.selNum, 0);
				}
				
				// The last argument greys out CONTINUE when there is no quick save and LOAD GAME
				// when there is no save.
				draw_ptn_key2(app, "ＣＯＮＴＩＮＵＥ", 79, 415, KEY_DIR_12, 1, app.selNum, game_q_save_data != 0 ? 0 : 1);
				
				draw_ptn_key(app, "ＮＥＷ　ＧＡＭＥ", 359, 415, 0x0e, 0, app.selNum, 0);
				
				draw_ptn_key2(app, "ＬＯＡＤ　ＧＡＭＥ", 639, 415, KEY_DIR_2, 2, app.selNum, app.ttlDsp != 0 ? 0 : 1);

				
				if(app.fade_cnt == 0) {
					news_window_ctrl();
				}
				
				// The contact button sits at the top right. It is drawn 3 pixels lower and to the
				// right while its bit is held but not newly triggered.
				if(otoiawase_wait == 0) {
					sub2 = 0;
					
					w = 186;
					h = 40;
					x = screen_ofx + (960 - (w + 4 + 15));
					y = 3 - screen_ofy;
					sz = 0x2000;
					sy = 0;
					__setColor(app, 0xffffff);
					setShadowColor(app, 0);
					// It is highlighted only when a pad cursor is in use (sys_save[31] non-zero)
					// and selNum is 6. Buttons 7 and 9 below follow the same rule.
					if(app.selNum == 6 && app.sys_save[31] != 0) {
						sz = 0x2000 | 0x4000;
						sy = 3;
						__setColor(app, 0xffff00);
					}
					
					sys_key_req_num_tag(6, 1);
					
					draw_ptn_sub2(app, 380, x + 3, y + h - 4, 
						100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
					draw_ptn_sub2(app, 379, x + w - 5, y + 3, 
						100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
					
					draw_win_cur_area(app, x, y, w, h, sz, sy, 100, KEY_DIR_10);
					
					setFont(0, 18);
					if((app.joyTrg & 16777216) == 0 && (app.joy & 16777216) != 0) {
						sub2 = 3;
					}
					drawString_sub(app, "攻略／お問い合わせ",x + w/2 + sub2,y+(h-font_size)/2 + sub2, 9);
					
					setFont(0, 20);
				} else {
					otoiawase_wait--;
					
					app.joyTrg = 0;
				}
				
				w = 180;
				h = 40;
				x = 19 - screen_ofx;
				y = 2 - screen_ofy;
				type = 16;
				
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				sz = 100;
				if(app.selNum == 7 && app.sys_save[31] != 0) {
					type = 0x4010;
					sz = icade_col_par_get();
					__setColor(app, 0xffff00);
				}
				
				sys_key_req_num_tag(7, 1);
				SprReqSub(shared_data.all_img[10],
					x, y, -1, -1, -1, -1, 
					0, 0, 100, 100, 
					0, -1, 0, 100, sz);
				
				sys_key_req(KEY_DIR_11, x, y, 150, 50, 1, 2);
										
				sub2 = 0;
				
				w = 186;
				h = 40;
				x = screen_ofx + (960 - (w + 4 + 15));
				y = 53 - screen_ofy;
				sz = 0x2000;
				sy = 0;
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				
				if(app.selNum == 9 && app.sys_save[31] != 0) {
					sz = 0x2000 | 0x4000;
					sy = 3;
					__setColor(app, 0xffff00);
				}
				
				sys_key_req_num_tag(9, 1);
				
				draw_ptn_sub2(app, 380, x + 3, y + h - 4, 
					100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 379, x + w - 5, y + 3, 
					100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				
				draw_win_cur_area(app, x, y, w, h, sz, sy, 100, KEY_DIR_13);
				
				setFont(0, 18);
				if((app.joyTrg & 134217728) == 0 && (app.joy & 134217728) != 0) {
					sub2 = 3;
				}
				drawString_sub(app, "通知設定",x + w/2 + sub2,y+(h-font_size)/2 + sub2, 9);
				
				setFont(0, 20);
			} else {
				
				k = 1;
				
				sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				
				if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					app.logo_cnt = -1;
				}
			}
				
			// A release of one of the main buttons acts only when no menu animation runs, the fade
			// is done, press-to-start did not just close and no daily bonus is showing.
			if(app.menu_act_time == 0 && 
				(app.joyOldOffTrg & 68141056) != 0 &&
			 	app.fade_cnt == 0 && k == 0 &&
			 	daily_bonus_flg == 0
			) {
				
				// i is 0 to act, 1 when the release only moved the cursor and 2 when the item is
				// disabled: no save for LOAD GAME, or no quick save for CONTINUE.
				i = 0;
				
				if((app.joyOldOffTrg & _KEY_DIR_0) != 0) {
					if(app.selNum != 0) {
						app.selNum = 0;
						shared_data._selNum = 0;
						i = 1;
					}
				} else if((app.joyOldOffTrg & _KEY_DIR_1) != 0) {
					if(app.selNum != 4) {
						app.selNum = 4;
						shared_data._selNum = 4;
						i = 1;
					}
				} else if((app.joyOldOffTrg & _KEY_DIR_2) != 0) {
					if(app.selNum != 2) {
						app.selNum = 2;
						shared_data._selNum = 2;
						i = 1;
					}
					if(app.ttlDsp == 0) {
						i = 2;
					}
				} else if((app.joyOldOffTrg & _KEY_DIR_3) != 0) {
					if(app.selNum != 3) {
						app.selNum = 3;
						shared_data._selNum = 3;
						i = 1;
					}
				} else if((app.joyOldOffTrg & _KEY_DIR_5) != 0) {
					if(app.selNum != 5) {
						app.selNum = 5;
						shared_data._selNum = 5;
						i = 1;
					}
				} else if((app.joyOldOffTrg & 67108864) != 0) {
					if(app.selNum != 1) {
						app.selNum = 1;
						shared_data._selNum = 1;
						i = 1;
					}
					if(game_q_save_data == 0) {
						i = 2;
					}
				} 
					
				// In touch mode a single release both selects and acts. With a pad, the first
				// release on a new item only moves the cursor.
				if(touch_mode != 0 && i == 1) {
					i = 0;
				}
				
				
				if(i == 0) {
				
					news_window_release();
					
					_setSoftLabel(app, 1, string.Empty);
					app.sftKeyChg2 = -1;
					app.sftKeyNum2 = 0;
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					
					app.joy_wait = 2;
					
					app.continue_flg = 0;
					app.con_mst_flg = 0;
					app.worpFlg = 0;
					app.efe_draw_flg = 0;
					// When isChangeEulaQuestion asks for it, the licence screen 112 runs first and
					// selNumMemEula remembers the choice.
					if(isChangeEulaQuestion(app, app.selNum)) {
						selNumMemEula = app.selNum;
						app.gamPha = 112;
						snd_req_sub(app, 24,1);
					} else {
						bool		act = true;
						// The confirm sound is skipped for CONTINUE when interstitial_req_chk
						// reports an interstitial.
						if(app.selNum == 1) {
							if(interstitial_req_chk(app)) {
								act = false;
							}
						}
						if(act) {
							snd_req_sub(app, 24,1);
						}
						changeNextPhasePhaTit(app, app.selNum, true);
					}
				} else if(i == 1) {
					snd_req_sub(app, 23,1);
				}
				
			} else {
				if(app.fade_cnt == 0) {
				if(app.gamPha == 7) {
					// The other title buttons work as follows: contact opens 106, button 7 opens
					// 100 and the notification button opens 114. Choosing 6 or 7 by pad works only
					// without a daily bonus.
					if((app.joyOldOffTrg & 16777216) != 0 || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0 && daily_bonus_flg == 0)) {
						snd_req_sub(app, 24,1);
						
						app.gamPha = 106;
					} else if((app.joyTrg & 33554432) != 0 || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0 && daily_bonus_flg == 0)) {
						snd_req_sub(app, 24,1);
						
						app.gamPha = 100;
					} else if((app.joyOldOffTrg & 134217728) != 0) {
						snd_req_sub(app, 24,1);
						app.gamPha = 114;
					}
				}
				}
				
				// A positive fade_cnt fades in from 5. A negative one fades out toward 0 with
				// alpha 255 × (5 + fade_cnt) / 5, so −1 gives 204.
				if(app.fade_cnt != 0) {
					if(app.fade_cnt > 0) {
						fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt/5 & 0xff) << 24, 0, 1);
						app.fade_cnt--;
					} else {
						fillRectRGB(0, 0, 960, 640, 0 | (255 * (5+app.fade_cnt)/5 & 0xff) << 24, 0, 1);
						app.fade_cnt++;
						
						if(app.fade_cnt == 0) {
							app.fade_cnt = 9999;
						}
					}
				}
				
			}
			
			if(app.menu_act_time != 0) {
				title_menu_back(app);
			}
			break;
		
		case 57 :
			
			bgm_req(app, 5);
			app.selNum = icade_key_csr_get(app.selNum);
			draw_title(app);
			
			window_draw(app, 0, 375 + screen_ofy, 960, 265, 0x2000, 0, 100);
			fillRectRGB(4, 460 + screen_ofy + 5, 952, 150, unchecked((int)0xcc000000), -1, 1);
			
			// The release bits of the four buttons, 16777216, 33554432, 67108864 and 134217728,
			// make up the mask 251658240.
			draw_ptn_key_sub(app, "ＥＡＳＹ", 59, 393, 186, 58, KEY_DIR_10, 0, app.selNum, 0, 1);
			draw_ptn_key_sub(app, "ＮＯＲＭＡＬ", 284, 393, 186, 58, KEY_DIR_11, 1, app.selNum, 0, 1);
			draw_ptn_key_sub(app, "ＨＡＲＤ", 509, 393, 186, 58, KEY_DIR_12, 2, app.selNum, 0, 1);
			draw_ptn_key_sub(app, "ＫＩＬＬ", 734, 393, 186, 58, KEY_DIR_13, 3, app.selNum, 0, 1);
			
			__setColor(app, 0xfff726);
			drawString_sub(app, "難易度を選択してください。", 480, 470 + screen_ofy, 9);
			__setColor(app, 0xffffff);
			drawString_sub(app, "ＥＡＳＹ: 敵が弱く、不意打ちなどの危険が発生しないゆったりモード。", 480, 500 + screen_ofy, 9);
			drawString_sub(app, "ＮＯＲＭＡＬ: 標準的な設定で楽しみたい方はこちらをどうぞ。", 480, 530 + screen_ofy, 9);
			__setColor(app, 0xff99aa);
			drawString_sub(app, "ＨＡＲＤ: 敵が強く、経験値やお金、レアドロップなどが少し増える。", 480, 560 + screen_ofy, 9);
			__setColor(app, 0xff5566);
			drawString_sub(app, "ＫＩＬＬ: 敵が無慈悲になり、経験値やお金、激レアドロップなどが増える。", 480, 590 + screen_ofy, 9);
			
			if((app.joyOldOffTrg & 251658240) != 0) {
				
				i = 0;
				
				if((app.joyOldOffTrg & 16777216) != 0) {
					if(app.selNum != 0) {
						app.selNum = 0;
						shared_data._selNum = 0;
						i = 1;
					}
				} else if((app.joyOldOffTrg & 33554432) != 0) {
					if(app.selNum != 1) {
						app.selNum = 1;
						shared_data._selNum = 1;
						i = 1;
					}
				} else if((app.joyOldOffTrg & 67108864) != 0) {
					if(app.selNum != 2) {
						app.selNum = 2;
						shared_data._selNum = 2;
						i = 1;
					}
				} else if((app.joyOldOffTrg & 134217728) != 0) {
					if(app.selNum != 3) {
						app.selNum = 3;
						shared_data._selNum = 3;
						i = 1;
					}
				}
				
				if(touch_mode != 0 && i == 1) {
					i = 0;
				}
				
				// Acting starts a new game. Title images are released, game_data_init resets the
				// data, the difficulty is kept in scr_flg[140] and saved in sys_save[25], and
				// phase 11 loads the first map.
				if(i == 0) {
					snd_req_sub(app, 24, 1);
					snd_stop(app, 0);
					
					image_delete(app, 1);
					app.sync_time = 55;
					image_delete(app, 2);
					image_delete(app, 9);
					image_delete(app, 3);
					image_delete(app, 10);
					
					__setColor(app, 0);
					_fillRect(0,0,960,640);
					
					game_data_init(app);
					
					app.scr_flg[140] = (sbyte)app.selNum;
					app.sys_save[25] = app.scr_flg[140];
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					analytics_gameLV_change(app, app.selNum, 0, 0);
					
					app.map_name_idx = app.scr_hensu[421];
					app.map_name_idx2 = app.scr_hensu[407];
					app.map_name_cancel = 0;
					app.map_name_pha = 0;
					
					app.battle_flg = false;
					app.jskl_set_flg = false;
					
					app.sftKeyChg = 0;
					app.gamPha = 11;
					app.genCnt = 0;
					app.genFlg = 0;
					
					app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);
					
					app.startGameTime = currentTimeMillis();
					app.suspendTime = 0;
					
					msg_rireki_init(app);
				} else if(i == 1) {
					snd_req_sub(app, 23, 1);
				}
			} else if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, 24, 1);
				app.gamPha = 6;
				app.sftKeyChg = 0;
			}
			
			cock_waku_draw(app, 0);
			break;
		
		case 44 :
			
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			
			msg_window_draw2(app, -screen_ofx, -screen_ofy, 0, screen_height);
			
			setFont(0, 20);
			__setColor(app, 0x493324);
			
			// Credit page 0, then page 1. Advancing from page 1 creates the clear save and marks
			// sys_save[19].
			if(app.credit_idx == 0) {
				drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 160);
				drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 480, 190);
				drawStringCenter("ラストボスイベント直前の状態から始まります。", 480, 220);
				drawStringCenter(get_pname_chg(app, "ラストボス戦闘後に出る選択肢で【%P0がとどめを刺す】を選択すると"), 480, 250);
				drawStringCenter("新しいストーリーが始まります。", 480, 280);
				__setColor(app, 0x006bd8);
				drawStringCenter("■■■新しいストーリーでの追加要素■■■", 480, 340);
				__setColor(app, 0x493324);
				drawStringCenter("闘技場の交換所に新たな交換アイテムの追加", 480, 400);
				drawStringCenter("新たなダンジョンを解放するキャラが出現！", 480, 430);
				drawStringCenter("新たなサブクエストの発生", 480, 460);
				drawStringCenter("\u3000", 480, 430);
				drawStringCenter(" ", 480, 460);
				drawStringCenter(" ", 480, 490);
				drawStringCenter(" ", 480, 520);
			} else {
				__setColor(app, 0x006bd8);
				drawStringCenter("■■クリアデータをセーブする際の注意事項■■", 480, 100);
				__setColor(app, 0x493324);
				drawStringCenter("新しいストーリーを進めていくと", 480, 160);
				drawStringCenter("ノーマルエンディングを見る機会がなくなってしまいます。", 480, 190);
				drawStringCenter("再度ノーマルエンディングを見たい場合は", 480, 220);
				drawStringCenter("クリア前のセーブデータを別スロットに残しつつ ", 480, 250);
				drawStringCenter("クリアデータをセーブすることをお勧めします。", 480, 280);
				drawStringCenter(" ", 480, 310);
				drawStringCenter("それではクリアデータをセーブする画面へ移行します。", 480, 400);
				drawStringCenter(" ", 480, 580);
			}
			
			draw_ptn(app, 225, 929 + screen_ofx, 494 + screen_ofy + 94 - 12 + app.sysTim/4%5);
			
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			
			// genCnt blocks input for its remaining frames; phase 50 sets it to 30.
			if(app.genCnt > 0) {
				app.genCnt--;
			} else if((app.joyTrg & _KEY_DIR_SELECT) != 0) {
				snd_req_sub(app, 24, 1);
				
				app.credit_idx++;
				if(app.credit_idx == 2) {
					app.gamPha = 24;
					
					app.clr_save_flg = 1;
					app.title_jump = 1;
					
					clear_save_make(app);
					
					app.sys_save[19] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					
					app.sftKeyChg = 9;
				}
			}
			break;
		
		case 42 :
			
			
			app.gamPha = 43;
			
			app.proPha = 0;
			goto case 43;
		
		case 43:
			
			
			// draw_pos_bai_flg is forced to 0 for this phase and restored at its end.
			bai_flg_bak = draw_pos_bai_flg;
			
			draw_pos_bai_flg = 0;
			
			__setColor(app, 0x0c063a);
			_fillRect(0,0,960,640);
			
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			
			// Holding select makes the text scroll 8 times faster.
			if((app.joy  & _KEY_DIR_SELECT) != 0 || (app.joyPad  & _KEY_DIR_SELECT) != 0) {
				app.genCnt+=8;
			} else {
				app.genCnt++;
			}
			
			switch(app.proPha) {
			case 0:
				
				bgm_req(app, 8);
				app.proPha = 5;
				app.pro_fill_ht = 40;
				efe_set(app, 13, 10, 0, 0, 0);
				goto case 5;
			case 5:
				
				SprReqSubF(shared_data.all_img[1],
					-88, -64, -1, -1, -1, -1, 
					0, 0, 
					(float)(1136.0f / Iget_image_width(1)), 
					(float)(768.0f / Iget_image_height(1)), 
					0, -1, 0, 100, 100);
				
				disp_efe_ctrl(app);
				// Bit 128 of efe_draw_flg marks the effect as finished.
				if((app.efe_draw_flg & 128) != 0) {
					app.genCnt = 0;
					app.pro_str_idx = -9;
					app.proPha = 6;
				} else {
					efe_draw(app);
				}
				
				break;
			case 6:
				
				SprReqSubF(shared_data.all_img[1],
					-88, -64, -1, -1, -1, -1, 
					0, 0, 
					(float)(1136.0f / Iget_image_width(1)), 
					(float)(768.0f / Iget_image_height(1)), 
					0, -1, 0, 100, 100);
				
				setClipPush();
				setClip(0,115,960,429);
				
				
				// pro_str_idx starts at -9, so the first line comes in from the bottom. It moves
				// up one line every 26 frames. The y term takes genCnt modulo 26
				// and doubles it for a smooth scroll.
				if(app.genCnt >= (app.pro_str_idx + 10)*26) {
					app.pro_str_idx++;
				}
				
				
				for(j = 0; j < 9; j++) {
					if(j + app.pro_str_idx >= 0 && j + app.pro_str_idx < prologue2_str.Length) {
						f = int.Parse(prologue2_str[j + app.pro_str_idx][0]);
						__setColor(app, col_tbl[f]);
						drawString_sub(app, prologue2_str[j + app.pro_str_idx][1],480,(USER_KEY_BUTTON_MAX + j * 26 - app.genCnt % 26) * 2, 1);
					}
				}
				
				setClipPop();
				// The text ends once all lines plus 8 more slots have scrolled past, with
				// 30 extra frames.
				if(app.genCnt > (prologue2_str.Length+8)*26+30) {
					// Example: with 20 lines this happens once genCnt passes 28 × 26 + 30 = 758.
					app.proPha = 7;
				
					efe_set(app, 14, 10, 0, 0, 0);
				}
				break;
			case 7:
				SprReqSubF(shared_data.all_img[1],
					-88, -64, -1, -1, -1, -1, 
					0, 0, 
					(float)(1136.0f / Iget_image_width(1)), 
					(float)(768.0f / Iget_image_height(1)), 
					0, -1, 0, 100, 100);
				
				disp_efe_ctrl(app);
				if((app.efe_draw_flg & 128) != 0) {
					__setColor(app, 0x0);
					_fillRect(0,0,960,640);
						
					image_delete(app, 1);
					
					// A scr_hensu[371] of 0 shows the credit pages in 44. Otherwise the clear-save
					// screen opens directly.
					if(app.scr_hensu[371] == 0) {
						app.gamPha = 44;
						
						app.credit_idx = 0;
						
						app.sftKeyChg = 18;
						app.sftKeyChg2 = 0;
						
						
						
					} else {
						app.gamPha = 24;
						
						app.clr_save_flg = 1;
						app.title_jump = 1;
						
						clear_save_make(app);
						
						app.sys_save[19] = 1;
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						
						app.sftKeyChg = 9;
					}
					
					
					app.efe_draw_flg = 0;
					snd_stop(app,0);
					app.sftKeyChg = 0;
					
				} else {
					efe_draw(app);
				}
				break;
			case 8:
				__setColor(app, 0x0);
				_fillRect(0,0,960,640);
					
				image_delete(app, 1);
				
				app.gamPha = 11;
				
				app.efe_draw_flg = 0;
				snd_stop(app,0);
				app.sftKeyChg = 0;
				break;
			default:
				break;
			}
			
			draw_pos_bai_flg = bai_flg_bak;
	
			break;
		
		case 20 :
			
			
			menu_load_init(app);
			
			goto case 21;
		case 21 :
			
			
			draw_title(app);
			
			menu_load_ctrl(app);
			
			// Drawing runs only while the phase is unchanged after menu_load_ctrl, and only while
			// the menu is animating or has not ended.
			if(app.gamPha == 21) {
				
				title_menu_back(app);
				
				if(app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
					menu_load_draw(app);
				}
				
				if(app.title_jump != 0) {
					cock_waku_draw(app, 0);
				}
			}
			
			break;
			
			
		case 24 :
			
			
			menu_save_init(app);
			goto case 25;
		case 25 :
			
			
			
			menu_save_ctrl(app);
			
			if(app.gamPha == 25) {
				
				title_menu_back(app);
				
				if(app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
					menu_save_draw(app);
				}
				
				// The frame is drawn for title, clear-save and taiken saves.
				if(app.title_jump != 0 || app.clr_save_flg != 0 ||
					app.taiken_save_flg != 0
				) {
					cock_waku_draw(app, 0);
				}
			}
			
			break;
		
		case 11 :
			
			// This frees battle and map images, arms loading mode 2 so the next frames show the
			// loading sequence, and queues coroutine 1 for the map.
			ctl_img_free(app);
			btl_chr_img_init(app);
			btl_voi_all_release();
			map_chr_img_free(app);
			
			image_delete(app, 50);
			image_delete(app, 51);
			image_delete(app, 56);
			image_delete(app, 11);
			image_delete(app, 49);
			
			if(app.continue_flg != 0 && app.scr_flg[60] == 0) {
				app.worpWalk = 0;
				app.efe_wait_pha = 2;
			}
			
			app.get_res_mode = 2;
			app.get_res_mode_idx = 0;
			app.draw_gage_len = 0;
			
			app.gamPha = 12;
			app.sftKeyChg = 0;
			app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
			
			app.niku_reset_cancel_flg = 0;
			shared_data.key_spr_not_draw = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.game_load_flg = 0;
			
			layer_zoom[1] = 1f;
			
			GSYS.res_unload_req_flg = 1;
			// The GC runs twice, around the wait for finalizers, after the unload request.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			
			key_buf_clear();
			// All input is cleared so that no key carries over into the map.
			app.joy = app.joyTrg = app.joyOld = app.joyCnt = 
			app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = 
			app.joyNowTrg = app.joyPad = app.joyOldOffTrg = 0;
			
			if(app.scr_flg[101] == 2) {
				__setColor(app, 0xffffff);
			} else {
				__setColor(app, 0);
			}
			_fillRect(0,0,960,640);
			
			coroutine_make_flg = 1;
			
			// A banner is requested unless scr_flg[178] is set or a game load asked to skip it
			// once. The skip flag is always cleared.
			if(app.scr_flg[178] == 0 && game_load_admob_cancel_flg == 0 && ad_banner_request(app, 0, 1, 1) != 0) {
				map_ad_banner_show_flg = 1;
			}
			game_load_admob_cancel_flg = 0;
			break;
		
		case 12 :
			
			layer_zoom[1] = 1f;
			
			if(app.scr_flg[101] == 2) {
				__setColor(app, 0xffffff);
			} else {
				__setColor(app, 0);
			}
			_fillRect(0,0,960,640);
			
			if(app.scr_flg[101] == 0) {
				draw_now_loading(app, app.sysTim, icade_col_par_get());
			}
			
			// The map is ready once no coroutine is running and none is queued. Then the map state
			// is set and play starts in 13.
			if(coroutine_pha == 0 && coroutine_make_flg == 0) {
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				
				app.gamPha = 13;
				app.scr_flg[28] = (sbyte)16;
				app.scr_flg[63] = 0;
				app.now_loading_type = 0;
				
				cel_move_cnt = 4;
				nuru_chk_tbl = nuru_chk_tbl_base;
				
				map_bgm_req_set(app);
				wep_work_err_chk(app);
				
				ad_banner_request_cancel = 1;
				
				// world_data_init runs when scr_hensu[460] is 0 or less.
				if(app.scr_hensu[460] <= 0) {
					world_data_init(app);
				}
				
				if(app.map_warp_fade_in_req != 0) {
					app.map_warp_fade_in_req = 0;
					efe_set(app, 13, 10, 0, 0, 0);
				}
				
				key_buf_clear();
				app.joy = app.joyTrg = app.joyOld = app.joyCnt = 
				app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = 
				app.joyNowTrg = app.joyPad = app.joyOldOffTrg = 0;
			}
			
			shared_data.sys_window_flg = 16;
			break;
		
		case 32 :
			
			btl_ad_show_type = 0;
			// btl_admob_cnt 0 selects ad type 2 and 2 selects type 1. Other counts select 0.
			if(app.btl_admob_cnt == 0) {
				btl_ad_show_type = 2;
			} else if(app.btl_admob_cnt == 2) {
				btl_ad_show_type = 1;
			}
			
			btl_ad_banner_show_flg = 9997;
			
			app.btl_mayose_next_btl_flg = 0;
			app.mayose_btl_flg = false;
			app.mayose_btl_chk_keep = 0;
			app.mayose_btl_retry_flg = false;
			
			pha_btl_ini(app);
			
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
			break;
		
		case 49 :
			pha_btl_retry_ini(app);
			break;
		
		case 33 :
			pha_btl_ini_map(app);
			break;
		
		case 52 :
			pha_btl_ini_map2(app);
			break;
		
		case 75 :
			
			GSYS.game_btl_flg = true;
			char_font_set(app, 16);
			
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			draw_now_loading(app, app.sysTim, icade_col_par_get());
			
			// The index advances to the next of the six slots whose scr_hensu[1211 + index] is not
			// −1. Example: from 0, with slots 1 and 2 at −1 and slot 3 set, it becomes 3. Reaching
			// 6 goes to 76.
			do {
				app.ply_fbx_load_idx++;
			} while(app.scr_hensu[1211 + app.ply_fbx_load_idx] == -1 && app.ply_fbx_load_idx < 6);
			
			if(app.ply_fbx_load_idx >= 6) {
				app.gamPha = 76;
				app.ply_fbx_load_idx = 0;
				
				if(app.mayose_btl_num != 0) {
					btl_auto_motion_chg(app);
				}
			}
			break;
		
		case 76 :
			pha_btl_ini2(app);
			break;
		
		case 77 :
			pha_btl_ini3(app);
			break;
		
		case 34 :
			GSYS.set_fps(Glb.Def.BFPS);
			pha_btl(app);
			break;
		
		case 13 :
			
			player_move_flg = 0;
			shared_data.sys_window_flg |= 16;
			app.sync_time = 55;
			
			// With the message history open, only the draw bits are adjusted. Otherwise the route,
			// the scripts and sync_time are updated before paint_scr.
			if(app.rireki_disp_flg != 0) {
				
				if(app.menu_memo_jump) {
					app.cptDrw |= msgDrw[1];
				} else {
					app.cptDrw |= app.msgFlg;
				}
				
				// During effects 1 to 3, or while new effects are waiting outside 56, the
				// 0x208 draw bits are cleared unless mov_next_flg is set.
				if((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 ||
					(shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != 56)
				) {
					if(!app.mov_next_flg) {
						app.cptDrw &= ~0x208;
					}
				}
				
				// When scr_msg_wait is 2, a positive uin_cnt is copied to uin_cnt_copy and then
				// cleared.
				if(app.scr_msg_wait == 2) {
					if(app.uin_cnt > 0) {
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				
				if(app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || app.scr_msg_wait == 4 || app.scr_msg_wait == 8) {
					cptDraw_clr(app, app.bup_not_clr);
				}
			} else {
				
				// The route toward a touched target advances only with no script lock, message
				// wait, running effect or menu; otherwise it is cancelled. A non-zero
				// heal_auto_pha or riremito_pha also cancels it after it runs.
				if(!Scr_lock_chk(app) && app.scr_msg_wait == 0 &&
					(app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) &&
					app.mnuFlg == 0
				) {
					GSYS.route_ctrl_exec();
					
					if(app.sys_save[31] == 0) {
						app.key_pad_chg_draw = 1;
					}
					
					if(app.heal_auto_pha != 0 || app.riremito_pha != 0) {
						GSYS.route_ctrl_init(1);
						ply_next_pos_init(app);
						zoom_tx = zoom_ty = -1;
					}
				} else {
					GSYS.route_ctrl_init(1);
					ply_next_pos_init(app);
				}
				
				run_scr(app);
				
				// A load started by the script ends the frame before drawing.
				if(app.game_load_flg != 0) {
					app.game_load_flg = 0;
					break;
				}
				
				// sync_time is 90 with a menu or one of the 0x1408 draw bits, and 60 during a
				// script lock or message wait. Otherwise it keeps the 55 set above.
				if(app.mnuFlg != 0 || (app.cptDrw & 0x1408) != 0) {
					app.sync_time = 90;
				} else if(Scr_lock_chk(app) || app.scr_msg_wait != 0) {
					app.sync_time = 60;
				}
			}
			
			paint_scr(app);
			game_end_chk(app);
			
			// cock_half_wait counts idle frames up to 40. It resets on any movement key or
			// pending route target.
			if(player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on()) {
				if(app.cock_half_wait < 40) {
					app.cock_half_wait++;
				}
			} else if(shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0) {
				app.cock_half_wait = 0;
			}
			break;
		
		case 47 :
			GSYS.set_fps(Glb.Def.FPS);
			pha_btl_end_ini(app);
			break;
		
		case 37 :
			pha_btl_end(app);
			break;
		
		case 71 :
			
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			
			// When coming back from battle, genCnt frames show the loading animation first.
			if(app.genCnt > 0) {
				app.genCnt--;
				draw_now_loading(app, app.sysTim, icade_col_par_get());
				break;
			}
			
			if(btl_ad_show_type == 1) {
				ad_banner_request(app, 0, 0, 0);
			}
			btl_ad_show_type = 0;
			
			map_chr_img_set(app, app.scr_hensu[460]);
			
			if(app.map_op_del_flg) {
				if(app.scr_hensu[460] <= 0) {
					char_font_set(app, 32);
				} else {
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				ply_speed = 1f;
				app.map_op_del_flg = false;
			}
			
			if(app.scr_hensu[422] == 2) {
				app.scr_hensu[422] = 0;
				efe_set(app, 13, 5, 0, 0, 0);
			}
			
			app.mnuFlg = 0;
			app.selMnu = 0;
			app.map_rewrite_flg = 1;
			app.gamPha = 13;
			app.bk_gamPha = 13;
			
			shared_data.sys_window_flg &= ~0x20;
			shared_data.key_spr_not_draw = 0;
			
			if(app.bk_layer_zoom != 0f) {
				layer_zoom[1] = app.bk_layer_zoom;
				app.bk_layer_zoom = 0f;
			}
			
			key_buf_clear();
			
			if(app.btl_shouhi_agp_num != 0) {
				kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
				kakin_point_update(app);
				app.btl_shouhi_agp_num = 0;
			}
			
			// A set scr_flg[198] deducts 10 points and sets not_flip_cnt to 5.
			if(app.scr_flg[198] != 0) {
				kakin_dat_add(app, -10, 1);
				kakin_point_update(app);
				app.not_flip_cnt = 5;
			}
			break;
			
		case 38 :
			
			
			app.gamPha = 39;
			app.genCnt = 0;
			
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.q_active = 0;
			app.q_active2 = 0;
			
			GSYS.set_fps(Glb.Def.FPS);
			goto case 39;
		case 39 :
			
			
			
			pha_btl_game_over(app);
			
			break;
		
		case 82 :
			
			mayose_init(app);
			app.gamPha = 83;
			shared_data.key_spr_not_draw = 1;
			break;
		
		case 83 :
			
			paint_scr(app);
			mayose_draw(app);
			cock_waku_draw(app, 0);
			
			if(app.efe_draw_flg == 0) {
				mayose_ctrl(app);
			} else {
				disp_efe_ctrl(app);
				if((app.efe_draw_flg & 128) != 0) {
					// When the effect ends with map_effect_mode 1, the battle starts in 32. A
					// finished effect 13 also clears efe_draw_flg.
					if(app.map_effect_mode == 1) {
						app.gamPha = 32;
					}
					app.map_effect_mode = 0;
					if((app.efe_draw_flg & 127) == 13) {
						app.efe_draw_flg = 0;
					}
				} else {
					efe_draw(app);
				}
			}
			break;
			
		case 58 :
			
			
			icade_config_init(app);
			
			app.gamPha = 59;
			goto case 59;
		case 59 :
			
			
			bai_flg_bak = draw_pos_bai_flg;
			
			draw_pos_bai_flg = 0;
			
			icade_config_ctrl(app);
			
			draw_pos_bai_flg = bai_flg_bak;
			
			break;
		
		case 14 :
			
			
			menu_help_init(app);
			
			goto case 18;
		case 18 :
			
			
			draw_title(app);
			
			
			
			
			menu_help_ctrl(app);
			
			if(app.gamPha == 18) {
				
				title_menu_back(app);
				
				if(app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
					menu_help_draw(app);
				}
				
				if(app.title_jump != 0) {
					cock_waku_draw(app, 0);
				}
			}
			
			break;
			
		case 17 :
			
			
			menu_option_init(app);
			
			goto case 19;
		case 19 :
			
			
			draw_title(app);
			
			
			
			// sub_menu_flg 0 runs the option menu and 1 the setting menu, for both control and
			// drawing.
			if(app.sub_menu_flg == 0) {
				menu_option_ctrl(app);
			} else if(app.sub_menu_flg == 1) {
				menu_setting_ctrl(app);
			}
			
			if(app.gamPha == 19) {
			
				title_menu_back(app);
			
				if(app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
					if(app.sub_menu_flg == 0) {
						menu_option_draw(app);
					} else if(app.sub_menu_flg == 1) {
						menu_setting_draw(app);
					}
				}
				
				if(app.title_jump != 0) {
					cock_waku_draw(app, 0);
				}
			}
			
			break;
			
		case 80 :
			
			app.selGrp = 5;
			app.selSys = 1;
			app.sftKeyChg = 4;
			app.sftKeyChg2 = 0;
			
			
			app.gamPha = 81;
			goto case 81;
		case 81 :
			
			draw_title(app);
			
			
			
			kakin_chk_ctrl(app);
			if(app.gamPha == 81) {
				
				kakin_menu_draw(app, 0);
				cock_waku_draw(app, 0);
			}
			
			break;
		case 50 :
			
			
			app.gamPha = 44;
			app.sftKeyChg = 18;
			app.sftKeyChg2 = 0;
			
			// genCnt 30 keeps input off for the first 30 frames of page 0 in 44.
			app.credit_timer = -6;
			app.credit_img_idx =
			app.credit_img_idx2 =
			(sbyte)(app.credit_idx = 0);
			
			__setColor(app, 0);
			_fillRect(0,0,960,640);
			
			bgm_stop(app);
			
			app.genCnt = 30;
			break;
		default :
			break;
		}
		
	// This runs on every frame that gets through the switch, after whichever phase ran.
	ctrlNotifySaveNow(app);
	ctrlThanksDialog(app);

	pad_chg_chk(app);
		
	if(back_draw_cnt > 0) {
		__setColor(app, 0);
		_fillRect(0,0,960,640);
	}
	
	// A value of −1 in efe_end_next_pha lasts one frame and is reset here.
	if(app.efe_end_next_pha == -1) { 
		app.efe_end_next_pha = 0;
	}
	
	// soft_all_chg_chk asks both labels to show sftKeyTbl[0].
	if(soft_all_chg_chk(app) != 0) {
		_setSoftLabel(app, 1, sftKeyTbl[0]);
		_setSoftLabel(app, 0, sftKeyTbl[0]);
	}
	
	//前のソフトキー操作でソフトキー操作した後に
	//戦闘メッセージが出るまで画面を暗くする都合で、
	//前のソフトキー操作でラベルの変更が間に合っていない時にラベルを変更をする
	//それ対応のため
	if(app.sftKeyChg != -1) {
		// For a queued label change, −1 means none. The label is set only when it differs from the
		// one shown, and the request is always consumed.
		if(app.sftKeyNum != app.sftKeyChg) {
			_setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
			app.sftKeyNum = app.sftKeyChg;
		}
		app.sftKeyChg = -1;
	}
	
	
	if(app.sftKeyChg2 != -1) {
		
		if(app.btl_tut_flg != 0 && app.sftKeyChg2 == 6) {
			// LOADのソフトキー操作で
			// F1にするとバグるので対応
			app.sftKeyChg2 = 0;
			
		}
		
		if(app.sftKeyNum2 != app.sftKeyChg2) {
			_setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
			app.sftKeyNum2 = app.sftKeyChg2;
		}
		app.sftKeyChg2 = -1;
	}
	
	if(app.keep_data_chk_start != 0) {
		ijyou_soubi_chk(app);
	}
	
	execImgCtrl();
	
	// A dialog deferred by dialog_draw_out is drawn last, above the phase output, with all input
	// cleared first.
	if(dialog_draw_out != 0 && app.dialogFlg != 0) {
		app.joy = app.joyPad = app.joyTrg = 
		app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = 
		app.joy_wait = app.joy_mem = 0;
		
		drawDialog(app);
	}
	
	// dialog_draw_out resets once no dialog is open, so the next dialog is drawn early again
	// unless something sets it.
	if(app.dialogFlg == 0) {
		dialog_draw_out = 0;
	}
}

}
