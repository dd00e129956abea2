using Binding = Glb.Binding;
using UnityEngine;
using System;
#if UNITY_IPHONE
#endif
#if UNITY_5_0 || UNITY_5_1 || UNITY_5_2 || UNITY_5_3
#endif

public partial class gameSystem {

	sbyte [] img_load_type = new sbyte[256];
	
	void draw_ptn_key_sub (GameLib app, string str , int x, int y ,int w, int h ,int key,int idx,int csr, int sel, int win_mode) {
		int flags;
		int csr_focus = 0;
		int icade_col = 100;
		if (win_mode == 0) {
			__setColor (app, 0x00ffffff);
		} else {
			__setColor (app, 0x00493324);
		}
		setShadowColor (app, 0);
		setHutiColor (app,0);
		if (icade_active) {
			if (csr == idx && app.sys_save[31] != 0) {
				icade_col = icade_col_par_get ();
			}
		}
		int title_pos = 1;
		if (win_mode == 0) {
			flags = 8192;
		} else {
			flags = 128;
		}
		


		if (csr == idx && app.sys_save[31] != 0) {
			flags |= 16384;
			__setColor (app, 0x00ffff00);
			if (win_mode != 0) {
				title_pos |= 4;
			}
		}
		if (sel != 0) {
			flags |= 32768;
			__setColor (app, 0x00b4b4b4);
		} else if (key != 0) {
			if ((app.joyTrg & (1L << key)) == 0 &&
			    (app.joy & (1L << key)) != 0) {
				csr_focus = 3;
			}
		}

		if (win_mode == 0) {
			draw_ptn_sub2 (app, 380, x + 3, y + h - 4, 100, 100, 0, 70, 100);
			draw_ptn_sub2 (app, 378, x + w - 5, y + 3, 100, 100, 0, 70, 100);
		} else {
			draw_win_kage (app, x, y, w, h);
		}

		window_draw (app, x + csr_focus, y + csr_focus, w, h, flags, 1, 100);
		setFont (0, 24);
		if (win_mode == 0) {
			drawString_sub (app, str, x + w / 2 + csr_focus, y + h / 2 - 12 + csr_focus, title_pos | 8, 19);
		} else {
			drawString_sub (app, str, x + w / 2 + csr_focus, y + h / 2 - 12 + csr_focus, title_pos, 19);
		}
		setFont (0, 20);
		sys_key_req_num_tag (idx, 1);
		sys_key_req (key, x, y, w, h, 1, 2);
	}
            
    public void appCanvas (GameLib app) {
		app.init_flg = 0;
		app_mem_init (app);
		gctrl_mem_init (app);
		app.offWidth = app._offwidth;
		app.offHeight = app._offheight;
		app.sftKeyChg = -1;
		app.sftKeyNum = 0;
		_setSoftLabel (app, 0, "");
		app.sftKeyChg2 = -1;
		app.sftKeyNum2 = 0;
		_setSoftLabel (app, 1, "");

		app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0;
		app.key_stat = 0;

		app.srnd_x [0] = 123456789;
		app.srnd_y [0] = 362436069;
		app.srnd_z [0] = 521288629;
		app.srnd_w [0] = 88675123;
		set_seed (app, 1, System.DateTime.Now.Millisecond + 1);

		app.sysTim = 0;
		app.gamPha = 0;
		app.gamMod = 0;
		app.errNum = 0;
		app.datIni = 0;
		app.fonty = 0;
		app.fontHeight = 15;
		app.get_res_mode = 0;
		app.get_res_mode_idx = 0;
		setHutiColor (app, 0);
		setFont (0, 20);
		app.scrn_width = app.width;
		app.scrn_height = app.height;
		app.trans_mode = 0;
		app.nearest_mode = 0;
		app.color_kye_mode = 1;
		app.sync_time = 90;
		for (int i = 0; i < 61; i++) {
			app.img_type_tbl [i] = 0;
		}
		app.intFlg = app._intEve = false;

		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++) {
			app.sys_save [i] = 0;
		}
		app.sys_save [2] = 40;
		app.sys_save [26] = 60;
		app.sys_save [27] = 0;
		app.sys_save [4] = 0;
		app.sys_save [3] = 1;
		app.sys_save [6] = 2;
		app.sys_save [28] = 2;
#if UNITY_IPHONE
		app.sys_save [19] = 2;
		app.sys_save [20] = 1;
#else
		app.sys_save [19] = 0;
		app.sys_save [20] = 0;
#endif
		app.sys_save [21] = 1;
		app.sys_save [22] = 1;
		app.sys_save [23] = 0;
		app.sys_save [24] = 0;
		app.sys_save [25] = 1;
		app.sys_save [29] = 0;
		app.sys_save [44] = 100;
		app.sys_save [141] = 100;
		app.sys_save [143] = 0;
		app.sys_save [46] = 1;
		app.sys_save [37] = 1;
		app.sys_save [53] = 0;
		app.sys_save [54] = 2;
		app.sys_save [55] = 1;
		app.sys_save [56] = 0;
		app.sys_save [65] = 1;
		app.sys_save [USER_KEY_BUTTON_MAX] = 1;
		app.sys_save [88] = 0;
		app.sys_save [61] = 0;

		bdat_set (app, app.sys_save, 110, (int)app.srnd_x [1], 4);
		bdat_set (app, app.sys_save, 114, (int)app.srnd_y [1], 4);
		bdat_set (app, app.sys_save, 118, (int)app.srnd_z [1], 4);
		bdat_set (app, app.sys_save, 122, (int)app.srnd_w [1], 4);
		app.sys_save [129] = 0;
		app.sys_save [130] = 0;
		app.sys_save [131] = 1;
		app.sys_save [132] = 1;
		app.sys_save [133] = 1;
		app.sys_save [134] = 1;
		app.sys_save [72] = 1;
		icade_btn_data_init ();
		app._init_flg = 1;
		app.item_chk_cnt = 1;
		app.map_reload_flg = 0;
		app.draw_tex_scale = 100;
		app.enco_chk_flg = 0;
		app.keep_data_chk_start = 0;
		app.gage_disp_flg = 0;
		app.map_op_del_flg = false;
		app.gamPhaMem = 0;
		app.draw_req_alpha = 100;
		kakin_point_henkou = false;
		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++) {
			shared_data.all_img [i] = -1;
			img_load_type [i] = 0;
		}

		font_init ();
		app.shadow_use_flg = false;
		app.menu_bk_efe_wait = 0;

		app.sys_img_read = false;
		app.map_loop_worp_flg = false;

		if (hard_shadow_chk (0) == 0) {
			app.shadow_use_flg = false;
		}
		app.efe_end_next_pha = 0;
		
		for (int i = 0; i < 4; i++) {
			app.ply_name_tbl [i] = chr_name_tbl [i];
		}

		movie_loop_cnt = 0;
		back_draw_cnt = 0;
		menu_stat_img_set_flg = 0;
		app.btl_admob_cnt = 0;
		Binding.exe_plugin_init ();
		sdcard_path = null;
		mem_path = Binding.mem_path;
		pack_name = Binding.package_name;
		Binding.exe_plugin_end();
		
		g2d_init (screen_width, screen_height);


		ios_flg = 0;
		otoiawase_wait = 0;
		news_window_init ();
		game_center_ctrl_init (app);
		analytics_init ();

		ChartboostMain.GetInstance ().cb_cache_interstitial ();
		ChartboostMain.GetInstance ().RequestBanner (0, 0, 0);
		ChartboostMain.GetInstance ().HideBanner ();
		init_eve_field_map_tbl (app);
		
		initKakinShop (app, 0);
		initNotifySaveNow (app);
		initThanksDialog (app);
		initImgCtrl ();
		initLockJoy ();
		version_data_init ();
	}
        
	public void paint (GameLib app) {
		if (app.startGameTime != 0 && app.suspendTime != 0) {
			long nextTime = currentTimeMillis ();
			nextTime -= app.suspendTime;
			if (nextTime < 0) {
				nextTime = 0;
			}
			nextTime += app.startGameTime;
			if (nextTime < 0) {
				nextTime = app.startGameTime;
				if (nextTime < 0) {
					nextTime = currentTimeMillis ();
				}
			}
			app.startGameTime = nextTime;
			app.suspendTime = 0;
			key_buf_clear ();
			app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = app.joyOldOffTrg = 0;
		}
	
                
        if (app.game_end_flg > 1) {
			__setColor (app, 0);
			_fillRect (0, 0, 960, 640);
			req_flush (1);
			g2d_req_init (layer_zoom [cam_layer]);
			draw_end_dialog (app);
			return;
		}

		if (shared_data.err_code == 0 && app.Pause_flg != 0) {
			app.map_rewrite_flg = 1;
			app.joy_wait = 5;
			app.Pause_flg = 0;
			if (app.gamPha == 10) {
				app.pause_bgm_flg = 1;
			}
			vib_time_set (app, 99);
			if (app.ret_title != 0 || app.draw_gage_flg != 0 || app.dialogFlg != 0) {
				if (app.ret_title != 0) {
					app.ret_title = 2;
				}
				return;
			}
			__setColor (app, 0);
			_fillRect (0, 0, 960, 640);
			return;
		}

		if (shared_data.err_code == 0 && app._init_flg == 0) {
			return;
		}

		if (shared_data.err_code == 0) {
			if (app.dialogFlg == 0 && app.draw_gage_flg != 0) {
				draw_gage (app, app.draw_gage_len);
			} else {
				if (app.paint_sub_flg == 0) {
					app.paint_sub_flg = 1;
					paint_sub (app);
					app.paint_sub_flg = 0;
				}
			}
		} else {
			app.not_flip_cnt = 0;
		}

		if (app.game_end_flg == 1) {
			fillRectRGB (0, 0, 960, 640, -2147483648, 0, 1);
			app.game_end_flg = 2;
		}

		clip_enable_flg = false;
		__setColor (app, 0);
		_fillRect (-screen_ofx - 10, -screen_ofy - 10, screen_width + 20, 10);
		_fillRect (-screen_ofx - 10, 640 + screen_ofy, screen_width + 20, 10);
		_fillRect (-screen_ofx - 10, -screen_ofy, 11, screen_height);
		_fillRect (960 + screen_ofx, -screen_ofy, 10, screen_height);
		clip_enable_flg = true;

		if (admob_show_interstitial_flg != 0) {
			if (interstitial_request_wait > 0) {
				interstitial_request_wait--;
			} else {
				if (admob_show_interstitial_flg == 3) {
					if (!network_act_chk (0)) {
						admob_show_interstitial_flg = 9999;
						ChartboostMain.GetInstance ().reset_timeout ();
					} else {
						admob_show_interstitial_flg = 4;
                        if (ChartboostMain.GetInstance () != null) {
                            ChartboostMain.GetInstance ().RequestRewardBasedVideo ();
                        }
					}
				} else if (admob_show_interstitial_flg == 1) {
					if (!network_act_chk (0)) {
						admob_show_interstitial_flg = 9999;
						ChartboostMain.GetInstance ().reset_timeout ();
					} else {
						ChartboostMain.GetInstance ().ShowReqInterstitial ();
						admob_show_interstitial_flg = 2;
					}
				}
                
                if (admob_show_interstitial_flg == 2) {
					if (ChartboostMain.GetInstance ().get_ad_interstitial_stat () != 1) {
						admob_show_interstitial_flg = 0;
						ChartboostMain.GetInstance ().reset_timeout ();
					} else {
						ChartboostMain.GetInstance ().ShowInterstitial (admob_show_interstitial_scene);
					}
				} else if (admob_show_interstitial_flg == 9999) {
					SprReqSubF (shared_data.all_img [38], -88, -64, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
					sys_key_req (KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					if (show_interstitial_end_flg != 0) {
						admob_show_interstitial_flg = 0;
						show_interstitial_end_flg = 0;
					}
				}
			}
		}
		if (cb_show_interstitial_flg != 0) {
			if (interstitial_request_wait > 0) {
				interstitial_request_wait--;
			} else {
				if (cb_show_interstitial_flg == 1) {
					//Chartboost Load!
					if (!network_act_chk (0)) {
						cb_show_interstitial_flg = 9999;
						ChartboostMain.GetInstance ().reset_timeout ();
					} else {
						ChartboostMain.GetInstance ().cb_show_interstitial ();
						cb_show_interstitial_flg = 2;
					}
				}
				if (cb_show_interstitial_flg == 9999) {
					SprReqSubF (shared_data.all_img [38], -88, -64, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
					sys_key_req (KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					if (show_interstitial_end_flg != 0) {
						cb_show_interstitial_flg = 0;
						show_interstitial_end_flg = 0;
					}
				} else if (ChartboostMain.GetInstance ().get_cb_interstitial_stat () != 1) {
					cb_show_interstitial_flg = 0;
					ChartboostMain.GetInstance ().reset_timeout ();
				} else if (ChartboostMain.GetInstance ().chk_timeout ()) {
					cb_show_interstitial_flg = 0;
					ChartboostMain.GetInstance ().reset_timeout ();
				}
			}
		}
		if (map_ad_banner_show_flg != 0) {
			if (map_ad_banner_show_flg == 1) {
				if (!network_act_chk (0)) {
					map_ad_banner_show_flg = 9999;
				} else {
					map_ad_banner_show_flg = 2;
					app.time_f = Time.time;
				}
			} else if (map_ad_banner_show_flg == 2) {
				if ((Time.time - app.time_f) >= 7) {
					map_ad_banner_show_flg = 0;
				} else if (ChartboostMain.GetInstance ().get_ad_banner_event () >= 1) {
					ChartboostMain.GetInstance ().clr_ad_banner_event ();
					map_ad_banner_show_flg = 0;
				}
			} else if (map_ad_banner_show_flg == 9999) {
				SprReqSubF (shared_data.all_img [38], -88, -64, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
				sys_key_req (KEY_DIR_31, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				if (map_ad_banner_show_end_flg != 0) {
					map_ad_banner_show_flg = 0;
					map_ad_banner_show_end_flg = 0;
				}
			}
			if (map_ad_banner_show_flg == 0) {
				app.time_f = 0;
				ad_banner_request (app, 0, 0, 0);
			}
		}
		if (btl_ad_banner_show_flg == 9999) {
			SprReqSubF (shared_data.all_img [38], -88, -64, -1, -1, -1, -1, 0, 0, 1.109375f, 1.5f, 0, -1, 0, 100, 100);
		}

		ad_banner_show (app);
		
	}
}
