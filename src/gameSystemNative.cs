/*
 * Handles several unrelated pieces of one game screen. It decides whether every sellable shop
 * entry has a weapon with a given parameter still bought, and reads cursor, swap and select input
 * for a save/load style menu. It fills the inner arrays of the game's many jagged state tables and
 * applies volume settings to the sound driver. It draws patterns with the scale flags temporarily
 * cleared, and draws the on-screen button and status overlay whose alpha fades with
 * cock_half_wait. It also formats numbers into strings of num_str_large glyphs and computes digit
 * counts, tap shrink factors and zoom offsets.
 */
using Slb;

public partial class gameSystem
{

	//-----------------------------------------------------------------------------
	int all_wep_sell_chk( gameSystem.GameLib app )
	{
		// ws_cnt starts at 1 and drops to 0 at the first matching entry. An empty list (mnuMax 0)
		// or no match returns 1.
		int a, ws_cnt = 1;

		for( a = 0; a < app.mnuMax; a++ )
		{
			// Only entries with a non-negative price are checked.
			if( app.shop_price_list[a] >= 0 )
			{
				int wep_idx;

				// Ids of 180 and above read scr_hensu directly from 1855, so id 182 reads
				// scr_hensu[1857]. Lower ids take bits 8 to 15 of scr_hensu[1860+id], so a value
				// of 0x0305 gives weapon index 3.
				if( app.have_item_list[a] >= 180 )
				{
					wep_idx = (int)app.scr_hensu[1855+(app.have_item_list[a]-180)];
				}
				else
				{
					wep_idx = (int)((app.scr_hensu[1860+app.have_item_list[a]]>>8)&0xff);
				}

				// An entry matches when weapon parameter 14 is 0 and its buy count is 0. The break
				// ends the scan at the first such entry.
				if( get_wep_param( app, wep_idx, 14 ) == 0 )
				{
					if( app.shop_buy_num_list[a] == 0 )
					{
						ws_cnt = 0;
						break;
					}
				}
			}
		}
		return( ws_cnt );
	}

	//-----------------------------------------------------------------------------
	int menu_proc(gameSystem.GameLib app
		, string[] tbl
		, int dsp_max, int max
		, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg )
	{
		// touch_idx stays -1 and is returned unless a selection returns menu_csr. not_touch_idx is
		// set when the touched slot is already the cursor, so a second touch on the same slot
		// confirms it.
		int not_touch_idx = 0, touch_idx = -1;

		// A bcol of -1 skips the background fill.
		if( bcol != -1 )
		{
			__setColor( app, bcol );
			_fillRect(x,y,sizex,sizey);
		}

		// No input is read while a dialog is open, the menu is empty, or a slide is running. While
		// menu_pos_spd_x is non-zero, every branch below is skipped.
		if( app.dialogFlg == 0
		&&   max > 0
		&&   app.menu_pos_spd_x == 0 )
		{
			// This branch runs only when none of the bits of mask 1225 are held in joyCnt.
			if( ( app.joyCnt & 1225L ) == 0 )
			{
				if( ( app.joyOldOffTrg & 3932160L ) != 0 )
				{
					int csr_backup;

					// The released key's index, minus 4, is offset by menu_idx_start. For example,
					// start 2 and key index 5 give cursor 3.
					csr_backup = app.menu_idx_start + get_sc_key_idx( app.joyOldOffTrg & 3932160L ) - 4;

					if( app.menu_csr != csr_backup )
					{
						app.menu_csr = csr_backup;
						snd_req_sub( app, 23, 1 );	///// SE request /////
					}
					else
					{
						not_touch_idx = 1;
					}
				}
				else
				{
					// In these phase and submenu pairs, trigger bit 16777216 closes the current
					// menu and opens the other one. Submenu 21 goes to save init and anything else
					// goes to load init.
					if( ( ( ( app.gamPha == 21
					     ||   app.gamPha == 13
					     ||   app.gamPha == 34 )
					&&        app.sys_menu_pha == 21 )
					||      ( ( app.gamPha == 25
					||        app.gamPha == 13 )
					&&        app.sys_menu_pha == 25 )
					||        app.gamPha == 16  ) )	// continue
					{
						if( app.genCnt == 0 )
						{
							if( !isKakinShop( app ) )
							{
								if( ( app.joyTrg & 16777216L ) != 0 )
								{
									snd_req_sub( app, 24, 1 );	///// SE request /////

									if( app.sys_menu_pha == 21 )
									{
										menu_load_ret( app );
										menu_save_init( app );
									}
									else
									{
										menu_save_ret( app );
										menu_load_init( app );
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// This is the held-key variant of the same swap. It needs genCnt2 non-zero and
				// trigger bits 192.
				if( ( ( ( app.gamPha == 21 || app.gamPha == 13 || app.gamPha == 34 )	// セーブ対象外も上下可にする為ここに条件を追加
				&&      app.sys_menu_pha == 21 )	// 装備では不可とする
				||      ( ( app.gamPha == 25 || app.gamPha == 13 ) && app.sys_menu_pha == 25 )
				|| app.gamPha == 16  ) )	// continue
				{
					if( app.genCnt == 0 )
					{
						if( !isKakinShop( app ) )
						{
							if( app.genCnt2 != 0 && ( app.joyTrg & 192L ) != 0 )
							{
								snd_req_sub( app, 23, 1 );	///// SE request /////

								{
									int csr_backup;

									// The cursor is copied before the swap and written back
									// afterwards, and menu_idx_start is aligned to it. The cursor
									// therefore stays on the same row across save and load.
									csr_backup = app.menu_csr;
									if( app.sys_menu_pha == 21 )
									{
										menu_load_ret( app );
										menu_save_init( app );
									}
									else
									{
										menu_save_ret( app );
										menu_load_init( app );
									}
									app.genCnt2 = 1;
									app.menu_csr = csr_backup;
									app.menu_idx_start = app.menu_csr;
									app.not_flip_cnt = 1;
								}
							}
						}	//	if( !isKakinShop( app ) )
					}	//	if( app.genCnt == 0 )
				}
			}

			// && binds tighter than ||, so selection happens on the select trigger with genCnt2 at
			// 0, or on a repeated touch. This is the only path that returns the cursor.
			if( ( app.joyTrg & gameSystem._KEY_DIR_SELECT ) != 0
			&&    app.genCnt2 == 0
			|| not_touch_idx != 0 )
			{
				snd_req_sub( app, 24, 1 );	///// SE request /////
				return( app.menu_csr );
			}
			else if( ( app.genCnt2 == 0 && ( app.joyCnt & 128L ) != 0 )
			     ||    ( app.joyTrg & gameSystem._KEY_DIR_SC_UP ) != 0 )
			{
				snd_req_sub( app, 23, 1 );	///// SE request /////
				// At cursor 0, up wraps to row 4 through menu_flick_set. Otherwise it starts a
				// slide with speed 1, which blocks input until the speed returns to 0.
				if( app.menu_csr == 0 )
				{
					menu_flick_set( app, 4, app.menu_csr, 1, 1 );
				}
				else
				{
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				}
			}
			else if( ( app.genCnt2 == 0 && ( app.joyCnt & 64L ) != 0 )
			     ||    ( app.joyTrg & gameSystem._KEY_DIR_SC_DN ) != 0 )
			{
				snd_req_sub( app, 23, 1 );	///// SE request /////
				// Down mirrors up: at row 4 it flicks to row 0, otherwise it slides with speed -1.
				if( app.menu_csr == 4 )
				{
					menu_flick_set( app, 0, app.menu_csr, 1, 1 );
				}
				else
				{
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
				}
			}
			else if( app.title_jump == 0
			&&       !isKakinShop( app )
			&&       app.clr_save_flg == 0
			&&     ( app.joyTrg & 9L ) != 0 )
			{
				snd_req_sub( app, 23, 1 );	///// SE request /////
				// This toggles genCnt2 between 0 and 1. While it is 1, the select trigger and the
				// held up/down keys are ignored, leaving only the SC direction triggers.
				app.genCnt2 = (app.genCnt2+1)&1;
			}
		}	//	if( app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0 )

		return( touch_idx );
	}

	//-------------------------------------------------------------------------
	void app_mem_init( gameSystem.GameLib app )
	{
		int a;

		// ポインター配列
		for( a=0; a<256; a++ )
		{
			// Only inner arrays are created here, so each outer array must already exist with at
			// least the lengths these loops use. Calling this again replaces every inner array
			// with a zeroed one.
			app.map_emy_data[a] = new sbyte[256];
			app.map_ex_data[a] = new short[256];
			app.map_ex2_data[a] = new short[256];
			app.map_ex_data_hit[a] = new short[256];
		}
		for( a=0; a<50; a++ ){ app.scr_stop[a] = new short[4]; }
		for( a=0; a<102; a++ ){ app.map_worp[a] = new sbyte[11]; }
		for( a=0; a<5; a++ )
		{
			app.sav_tmp_dat[a] = new short[127];
			app.sav_tmp_dat_name[a] = new string[8];
		}
		for( a=0; a<4; a++ )
		{
			app.map_item_max_keep_tbl[a] = new sbyte[2];
			app.lvup_cnt[a] = new sbyte[6];
			app.lvup_ani[a] = new sbyte[6];
		}
		for( a=0; a<4; a++ )
		{
			app.monster_dat_tbl[a] = new int[22];
			app.btl_mon_ev_cnt[a] = new sbyte[20];
			app.steal_end_chk[a] = new bool[4];
			app.btl_mon_ev_chk[a] = new bool[20];
			app.btl_emy_skill[a] = new short[5];
		}
		for( a=0; a<300; a++ ){ app._tex_size[a] = new short[2]; }
		for( a=0; a<6; a++ ){ app.btl_get_skill[a] = new short[30]; }
		for( a=0; a<100; a++ ){ app.draw_2d_req_efe_tbl[a] = new int[4]; }
		for( a=0; a<3000; a++ )
		{
			app.req_dam_tbl[a] = new short[9];
			// btl_dam_moji ends up as 3000 by 9 by 3 sbytes.
			app.btl_dam_moji[a] = new sbyte[9][];
			for( int b=0; b<9; b++ )
			{
				app.btl_dam_moji[a][b] = new sbyte[3];
			}
		}
		for( a=0; a<12; a++ )
		{
			app.btl_chr_stat_counter[a] = new sbyte[38];
			app.btl_stat_chk_start_cnt[a] = new sbyte[38];
			app.btl_stat_chk_max_cnt[a] = new sbyte[38];
		}
		for( a=0; a<16; a++ )
		{
			app.move_pos_x[a] = new short[ 20 ];
			app.move_pos_y[a] = new short[ 20 ];
			app.move_spd[a] = new short[ 20 ];
			app.move_wait[a] = new short[ 20 ];
			app.move_muki[a] = new sbyte[ 20 ];
			app.move_jmp[a] = new sbyte[ 20 ];
			app.move_pyon_cnt[a] = new sbyte[ 20 ];
			app.move_flg_set[a] = new int[ 20 ];
			app.move_flg_clr[a] = new int[ 20 ];
			app.move_pyon_rot[a] = new sbyte[ 20 ];

			app.move_pru_cnt[a] = new sbyte[ 20 ];
			app.move_ptn_num[a] = new short[ 20 ];
			app.move_ang[a] = new sbyte[ 20 ];
			app.move_ang_cnt[a] = new sbyte[ 20 ];
			app.move_alpha[a] = new sbyte[ 20 ];
			app.move_alpha_time[a] = new sbyte[ 20 ];
			app.move_efe_para[a] = new sbyte[ 20 ][];
			app.move_snd_para[a] = new sbyte[ 20 ][];
			for( int b=0; b<20; b++ )
			{
				app.move_efe_para[a][b] = new sbyte[7];
				app.move_snd_para[a][b] = new sbyte[2];
			}
			// These three tables are 16 by 20 by 1 by 2: the third level always holds a single
			// 2-short array.
			app.move_fset_para[a] = new short[ 20 ][][];
			app.move_hset_para[a] = new short[ 20 ][][];
			app.move_cmd_para[a] = new short[ 20 ][][];
			for( int b=0; b<20; b++ )
			{
				app.move_fset_para[a][b] = new short[1][];
				app.move_hset_para[a][b] = new short[1][];
				app.move_cmd_para[a][b] = new short[1][];
				for( int c=0; c<1; c++ )
				{
					app.move_fset_para[a][b][c] = new short[2];
					app.move_hset_para[a][b][c] = new short[2];
					app.move_cmd_para[a][b][c] = new short[2];
				}
			}
			app.move_pyon_rot_frame[a] = new sbyte[ 20 ];
			app.move_draw_ofx[a] = new sbyte[ 20 ];
			app.move_draw_ofy[a] = new sbyte[ 20 ];
			app.move_blend_add[a] = new sbyte[ 20 ];
			app.move_blend_add_cnt[a] = new sbyte[ 20 ];
			app.move_blend_add_time[a] = new sbyte[ 20 ];

			app.move_pos_z[a] = new int[ 20 ];
			app.move_zspd[a] = new int[ 20 ];
		}

		//---------------------- 秘伝の間接的ポインター配列 --------------------------
		for( a = 0; a < 20; a++ ) {
			// The wk_ tables have the same per-step shapes as one of the 16 move slots above,
			// covering 20 steps.
			app.wk_move_efe_para[a] = new sbyte[7];
			app.wk_move_snd_para[a] = new sbyte[2];
			app.wk_move_fset_para[a] = new short[1][];
			app.wk_move_hset_para[a] = new short[1][];
			app.wk_move_cmd_para[a] = new short[1][];
			for(int b = 0; b < 1; b++) {
				app.wk_move_fset_para[a][b] = new short[2];
				app.wk_move_hset_para[a][b] = new short[2];
				app.wk_move_cmd_para[a][b] = new short[2];
			}
		}

		for( a=0; a<120; a++ )
		{
			app.worp_para[a] = new int[4];
		}
		for( a=0; a<4; a++ )
		{
			app.uin_posi[a] = new short[4];
		}
		for( a=0; a<30; a++ ){ app.top_msg_tbl[a] = new short[9]; }

		for( a=0; a<11; a++ )
		{
			// key_disp_ofs lives in shared_data, so all 11 KeyOfs objects are replaced for every
			// user of that shared state.
			shared_data.key_disp_ofs[a] = new KeyOfs();
		}
		// effect_work_init runs only after every table above is allocated.
		effect_work_init();
	}

	//-------------------------------------------------------------------------
	void snd_vol_chg( GameLib app )
	{
		// Settings are stored as percentages, so sys_save[2] of 80 becomes 0.8. That value is also
		// kept in shared_data.sound_main_vol, and slots 26 and 27 are converted the same way.
		shared_data.sound_main_vol = (float)app.sys_save[ 2 ] / 100.0f;
		Slb.SndDrv.vol_set(shared_data.sound_main_vol, (float)app.sys_save[ 26 ] / 100.0f, (float)app.sys_save[ 27 ] / 100.0f);
	}

	//-------------------------------------------------------------------------
	void snd_vol_chg_idx( int idx, float vol )
	{
		// Only the slot at idx receives a real volume; the other two are passed as -1.0. idx must
		// be 0 to 2, or the assignment throws.
		float[] fvol = { -1.0f, -1.0f, -1.0f };

		fvol[ idx ] = vol / 100.0f;
		Slb.SndDrv.vol_set(fvol[0],fvol[1],fvol[2]);

		// Only an exact 0 stops sound effect 0, and only for slot 0.
		if( vol == 0.0f )
		{
			if( idx == 0 )	SndDrv.se_stop(0);
		}
	}

	//-----------------------------------------------------------------------------
	void draw_ptn2( GameLib app // Touch Draw 2D
		, int ptn, int x, int y )
	{
	  // Both scale flags are saved, cleared for the single draw_ptn call, then restored. The
	  // caller sees them unchanged afterwards.
	  int drawCutBaiFlg = draw_cut_bai_flg;
	  int drawPosBaiFlg = draw_pos_bai_flg;

	  draw_cut_bai_flg = 0; draw_pos_bai_flg = 0;
	  draw_ptn( app, ptn, x, y );
	  draw_cut_bai_flg = drawCutBaiFlg; draw_pos_bai_flg = drawPosBaiFlg;
	}

	//-------------------------------------------------------------------------
	void draw_ptn_center2( GameLib app, int ptn, int x, int y )
	{
	  // all_ptn holds four ints per pattern. The low 16 bits of the third one, halved, shift x
	  // left, so a value of 64 moves x by 32.
	  int idx = ptn << 2;

	  x -= ( app.all_ptn[ idx + 2 ] & 0xffff ) >> 1;
	  draw_ptn2( app, ptn, x, y );
	}

	//-------------------------------------------------------------------------
	void draw_ptn_center3( GameLib app, int ptn, int x, int y, int col )
	{
	  int idx, drawCutBaiFlg = draw_cut_bai_flg, drawPosBaiFlg = draw_pos_bai_flg;

	  idx = ptn << 2;
	  // Both axes are centred here, using the third and fourth entries. The pattern is then drawn
	  // at scale 100 with col through draw_ptn_sub2 while the scale flags are cleared.
	  x -= ( app.all_ptn[ idx + 2 ] & 0xffff ) >> 1;
	  y -= ( app.all_ptn[ idx + 3 ] & 0xffff ) >> 1;
	  draw_cut_bai_flg = 0; draw_pos_bai_flg = 0;
	  draw_ptn_sub2( app, ptn, x, y, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0 );
	  draw_cut_bai_flg = drawCutBaiFlg; draw_pos_bai_flg = drawPosBaiFlg;
	}

	//-------------------------------------------------------------------------
	void window_draw3(GameLib app
		, int x, int y, int wh, int ht, int mode )
	{
		// This wrapper always passes 2 and 100 as window_draw's last two arguments.
		window_draw(app, x, y, wh, ht, mode, 2, 100);
	}

	//-----------------------------------------------------------------------------
	void cock_waku_draw(GameLib app, int mode )
	{
		int tap_ptn, tap_x, tap_y;
		int drawall = 1, key_ico_dsp_flg = 1;
		int cock_draw_alpha = 100;
		int notScale = 0, iori = 0;
		int tex_h, key_dsp_scale, tmp_dat, cnt2;

		tap_x = 0; tap_y = 0;

		// While an effect wait runs, or efe_draw_flg's low seven bits are 11 or 12, drawall is
		// cleared. In phase 13, the move-end bit on the player also hides the key icons.
		if( app.efe_wait_pha != 0
		||  ( app.efe_draw_flg != 0 && ( ( app.efe_draw_flg & 127 ) == 11 || ( app.efe_draw_flg & 127 ) == 12 ) ) )
		{
			drawall = 0;
		}
		else if( app.gamPha == 13
		     &&  ( ( app.gchr_flg[app.plyIdx] & gameSystem.SYS_KEY_BUTTON_MOVE_END ) != 0 ) )
		{
			drawall = 0; key_ico_dsp_flg = 0;
		}

		// The overlay is drawn outside phase 13, or in phase 13 when the script is unlocked, no
		// message waits and no air ship offset is set. Script variable 254 at 14 or 15, or an
		// effect wait, also allows it.
		if( app.gamPha != 13
		||  ( !Scr_lock_chk( app ) && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0 )
		||  app.scr_hensu[254] == 14 || app.scr_hensu[254] == 15
		||  app.efe_wait_pha != 0 )
		{
			if( key_ico_dsp_flg != 0 && ( app.heal_auto_pha == 0 && app.riremito_pha == 0 && app.map_portal_pha == 0 ) )
			{
				if( shared_data.key_spr_not_draw == 0 )
				{
					if( shared_data.syswindow_key_on_wait > 0
					  || ( ( shared_data.sys_window_flg & 257 ) == 0
					    && ( ( ( shared_data.sys_window_flg & 32 ) == 0
					        && ( shared_data.sys_window_flg & 16 ) != 0 )
					      || ( shared_data.sys_window_flg & 47 ) == 0 ) ) )
					{
						// Alpha falls by 10 per call, floored at 40, while cock_half_wait
						// is below 40. Otherwise it climbs back by 10 toward 100.
						if( app.cock_half_wait < 40 )
						{
							if( app.cock_draw_alpha > 40 )
							{
								app.cock_draw_alpha -= 10;
							}
							else
							{
								app.cock_draw_alpha = 40;
							}

							// The local alpha changes only when a fade step ran. With the wait at
							// 40 or more and the stored alpha at 100, it stays 100.
							cock_draw_alpha = app.cock_draw_alpha;
						}
						else if( app.cock_draw_alpha != 100 )
						{
							if( app.cock_draw_alpha < 100 )	app.cock_draw_alpha += 10;
							else							app.cock_draw_alpha = 100;

							cock_draw_alpha = app.cock_draw_alpha;
						}
						// The user setting in sys_save[44] is a percentage. Alpha 60 with
						// a setting of 50 draws at 30.
						cock_draw_alpha = ( cock_draw_alpha * app.sys_save[ 44 ] ) / 100;

						// The select button is drawn only when select_btn_typ_get returns
						// non-zero.
						tap_ptn = select_btn_typ_get( app );
						if( tap_ptn != 0 )
						{
							tap_x = 746 + disp_size_ofs;
							tap_y = 468 + screen_ofy;
							select_btn_draw(app, tap_ptn, tap_x, tap_y, cock_draw_alpha );
						}

						if( app.sys_save[ 28] > 1 && app.sys_save[ 31 ] == 0 )	// 言付けON かつ ダウンロード版でない場合
						{
							// The hint sprite position follows key_disp_ofs[0]. A sys_save[28]
							// setting of 3 draws it at 120 percent instead of 100.
							int hint_x = 44 + shared_data.key_disp_ofs[ 0 ].ofsX - disp_size_ofs;
							int hint_y = 340 + shared_data.key_disp_ofs[ 0 ].ofsY + screen_ofy;
							key_dsp_scale = 100;
							if( app.sys_save[ 28]  == 3 )
							{
								key_dsp_scale = 120;
							}
							notScale = 0;

							// The direction sprite is used only when key_deg is set and no ad flag
							// is raised. Otherwise notScale stays 0 and the default sprite 2 is
							// drawn.
							if( shared_data.key_deg != ( -1 ) && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0 && map_ad_banner_show_flg == 0 ) {
								int spr;
								// 0～7の各方向キーを押下した際のスプライトの表示用値
								long[] dirs = { 64L, 65L, 1L
										, 129L, 128L, 136L
										, 8L, 72L };
								int[] monokakikae = { 3, 7, 4, 8, 5, 9, 6, 10 };
								for( tmp_dat = 0; tmp_dat < 8; tmp_dat++ ) {
									// The first match picks the sprite at the same position in
									// monokakikae. For example, 129L at index 3 draws
									// sys_tex_font[8].
									if( shared_data.analog_key_dir_flg == dirs[tmp_dat] ) {
										// モノクロ矢印の方に切り替えるための変数
										spr = monokakikae[tmp_dat];

										SprReqSub(shared_data.sys_tex_font[spr], hint_x, hint_y, -1, -1, -1, -1, 0, 0, key_dsp_scale, key_dsp_scale, 0, -1, 0, cock_draw_alpha, 100);
										notScale = 1;
										break;
									}
								}
							}
							if( notScale == 0 ) {
								SprReqSub(shared_data.sys_tex_font[2], hint_x, hint_y, -1, -1, -1, -1, 0, 0,
									key_dsp_scale, key_dsp_scale, 0, -1, 0, cock_draw_alpha, 100);
							}
						}

						// With a neighbour index set, button 1 is drawn and touch key 10 is
						// registered. Its area is the system image size plus 40, scaled by tap_ptn
						// 100.
						if( gchr_rinsetu_idx != -1 )
						{
							tap_x = 746 + disp_size_ofs;
							tap_y = 468 + screen_ofy;
							select_btn_draw(app, 1, tap_x, tap_y, cock_draw_alpha );

							tap_ptn = 100;
							tap_x = 726 + disp_size_ofs;
							tap_y = 448 + screen_ofy;
							sys_key_req( 10, tap_x, tap_y, ( get_sys_image_size( 0, 0 ) + 40 ) * tap_ptn / 100,
								( get_sys_image_size( 0, 1 ) + 40 ) * tap_ptn / 100, 1, 2 );
						}

						if( app.sys_save[70] != 0 && !ad_disable_chk() )
						{
							tap_x = 705+screen_ofx;
							tap_y = 15;
							// Touch key 15 is registered only when crack_flg is 0, but icon 646 is
							// drawn either way.
							if( shared_data.crack_flg == 0 ) {
								sys_key_req(15, tap_x - 20, tap_y, 165, 90, 1, 2);
								icase_joy_act_req(108,0);
							}
							// While key 15 is held, the icon shrinks to 80 percent. iori and tex_h
							// keep it centred: a width of 100 at scale 80 gives (100 - 80) / 2 =
							// 10.
							tap_ptn = get_tap_icon_scale(app, 100, 15);
							if( tap_ptn != 100 ) {
								// ズーム補正
								tmp_dat  = get_ptn_width( app, 646 );
								tex_h = ( get_ptn_height( app, 646 ) - ( get_ptn_height( app, 646 ) * tap_ptn / 100 ) ) / 2;
								tmp_dat  = ( tmp_dat - ( tmp_dat * tap_ptn / 100 ) ) / 2;
								iori = tmp_dat;
							}
							else {
								iori = 0; tex_h = 0;
							}
							draw_ptn_sub2(app, 646, tap_x+ 10 + iori, tap_y + 10 + tex_h, tap_ptn, tap_ptn, 0, cock_draw_alpha
								,100, 0, 0, 0, 0, 0, 0 );
						}

						if( drawall != 0 )
						{
							// The checkpoint item and pad change graphics need drawall, so they
							// are hidden during the effect and move-end cases above.
							if( app.scr_flg[15] == 0 && app.scr_hensu[ 422 ] == 0 && app.btl_jump == 0 && app.sys_save[ 55 ] != 0 )
							{
								menu_ckpt_item_draw(app, 2, 875 + screen_ofx + 0, 15 - screen_ofy, 3, 0, 16 );
								icase_joy_act_req(106,0);
							}
							pad_chg_draw(app, cock_draw_alpha );
						}		//	if( drawall != 0 )
					}
				}	//	if( shared_data.key_spr_not_draw == 0 )
			}	//	if( key_ico_dsp_flg != 0 && ( app.heal_auto_pha == 0 && app.riremito_pha == 0 && app.map_portal_pha == 0 ) )

			if( app.riremito_pha != 0 )
			{
				__setColor(app, 0xFFFFFF);

				if( app.riremito_pha == 1 )
				{
					// (selAsk + 1) & 1 flips 0 and 1 before it is passed to the selection window.
					sel_window_draw(app, 5
						, 220, menu_sel_str_tbl[15]
						, menu_sel_ans_str_tbl[15], 2, ( app.selAsk + 1 ) & 1, 19, 1);
				}
			}
		}

		if( drawall != 0 )
		{
			if( app.air_ship_addy == 0
			&&  app.air_ship_obj_x == 0
			&&  app.air_ship_obj_y == 0
			&& ( ( !Scr_lock_chk( app ) && app.scr_msg_wait == 0 ) || ( app.scr_hensu[ 254 ] != 26 && app.scr_hensu[ 254 ] != 27 ) ) )
			{
				// Mode 1 draws only the menu icon, value 3, at the fixed corner.
				if( mode != 1 )
				{
					if( app.c_menu_return[ 0 ] != 0 )	// ステータス
					{
						// Outside phase 34, or with a menu open, the status icons go to the corner
						// positions. Phase 34 with no menu uses the top-left positions.
						if( app.gamPha != 34 || app.mnuFlg != 0 )
						{
							if( app.c_menu_return[ 0 ] ==3 ) { // メニューアイコン
								menu_ckpt_item_draw(app, 0, 872, 546, 2, 0, 8);
							}
							else if( app.c_menu_return[ 0 ] == 2 && 0 == twitter_req_stat && 0 == reward_req_stat ) {
								menu_ckpt_item_draw(app, 1, 875 + screen_ofx + 0, 315 - screen_ofy, 2, 0, 8);
							}
							else if( app.c_menu_return[ 0 ] == 4 ) {			// エントリーリクエスト送信中アニメ
								menu_ckpt_item_draw(app, 0, 872, 546, 0, 0, 8);
							}
							else if( app.c_menu_return[ 0 ] == 9 ) {			// すれ違い通信中アニメ
								menu_ckpt_item_draw(app, 3, 872, 546, 2, 0, 8);
							}
							else if( app.c_menu_return[ 0 ] == 17 ) {			// ダブルタップでスキップ
								// double_touch_init runs once, when the flag is still false.
								if( double_touch_chk_flg == false ) {
									double_touch_init( true );
								}

								__setColor(app, 0xFFFFFF);
								_drawString("ダブルタップでスキップ", 670, 6);
							}
						}
						else
						{
							if( app.c_menu_return[ 0 ] ==3 ) { // メニューアイコン
								menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6-screen_ofy, 0, 0, 8);
							}
							else if( app.c_menu_return[ 0 ] == 2 ) {
								menu_ckpt_item_draw(app, 1, 10-screen_ofx, 4-screen_ofy, 0, 0, 8);
							}
							else if( app.c_menu_return[ 0 ] == 4 ) {			// エントリーリクエスト送信中アニメ
								menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6-screen_ofy, 0, 0, 8);
							}
						}

					}	// if( app.c_menu_return[ 0 ] != 0 )	// ステータス

					if( app.c_menu_return[ 1 ] != 0 )
					{
						if( app.c_menu_return[ 1 ] == 5 ) {
							if( app.scr_hensu[ 1 ] >= 77 && app.map_portal_pha == 0 ) {
								// The player's pixel position divided by map_cel_size gives the
								// cell used to look up a monster group.
								tmp_dat = monster_group_get(app
									, (int)app.gchr_x[ app.plyIdx ] / app.map_cel_size, (int)app.gchr_y[ app.plyIdx ] / app.map_cel_size, 1 );

								// A found group with a map_mayose_dat_tbl entry other than -1
								// draws the item with a final argument of 9. Otherwise pattern 95
								// is overlaid at 60 percent.
								if( tmp_dat >= 0 && map_mayose_dat_tbl[tmp_dat*2] != -1 ) {
									menu_ckpt_item_draw(app, 35
										, 875 + screen_ofx + 0, 115 - screen_ofy, 3, 0, 9 );		// 完了済み
								}
								else {
									cnt2 = 100;
									menu_ckpt_item_draw(app, 35, 875 + screen_ofx + 0, 115 - screen_ofy, 3, 0, 0 );
									// This reads app.cock_draw_alpha without stepping it, then
									// scales by sys_save[141]. For example, 60 at 50 percent gives
									// 30.
									if( app.cock_half_wait < 40 ) {
										cnt2 = app.cock_draw_alpha;
									}
									else if( app.cock_draw_alpha != 100 ) {
										cnt2 = app.cock_draw_alpha;
									}
									cnt2 = ( cnt2 * app.sys_save[ 141 ] ) / 100;
									draw_ptn_sub2(app, 95, 875 + screen_ofx + 24, 115 - screen_ofy + 23, 60, 60, 0, cnt2
										, 50, 0, 0, 0, 0, 0, 0 );
								}
							}
						}
						else if( app.c_menu_return[ 1 ] == 41 ) {			// くるま呼ぶボタン
							menu_ckpt_item_draw(app, 5, 15 - screen_ofx, 15 - screen_ofy, 3, 0, 9 );
						}
						else if( app.c_menu_return[ 1 ] == 6 ) {			// 現在地
							menu_ckpt_item_draw(app, 7, 685, 18, 3, 0, 9 );
						}
						else if( app.c_menu_return[ 1 ] == 16 ) {			// 現在地詳細
							menu_ckpt_item_draw(app, 0, 685, 18, 3, 0, 9 );
						}
					}	//	if( app.c_menu_return[ 1 ] != 0 )
				}
				else
				{
					if( app.c_menu_return[ 0 ] != 0 )	// ステータス
					{
						if( app.c_menu_return[ 0 ] == 3 ) {	// メニューアイコン
							menu_ckpt_item_draw(app, 0, 872, 546, 2, 0, 8 );
						}
					}	// if( app.c_menu_return[ 0 ] != 0 )	// ステータス
				}

			}

		}		//	if( drawall != 0 )

	}

	//-----------------------------------------------------------------------------
	string get_str_large_num(GameLib app, int data, int zketa = 1 )
	{
		int k;
		sbyte flg = 0;
		var str = new System.Text.StringBuilder();

		// Negatives set flg and are made positive, and "－" is prepended at the end. int.MinValue
		// stays negative after *= -1, so its remainder is negative and the index throws.
		if( data < 0 )
		{
			flg = 1;
			data *= -1;
		}

		do
		{
			k = data % 10;
			data /= 10;
			// Digits are prepended from the lowest up. zketa is a minimum digit count padded with
			// num_str_large[0], so 7 with zketa 3 gives three glyphs, 0, 0 and 7.
			str.Insert( 0, num_str_large[ k ] );

			if( zketa != 0 ) zketa --;
		}
		while( data != 0 || zketa != 0 );

		if( flg == 1 )	str.Insert( 0, "－" );

		return str.ToString();
	}

	//-----------------------------------------------------------------------------
	string get_str_large_numL(GameLib app, long data, int zketa )
	{
		long k;
		var str = new System.Text.StringBuilder();

		// There is no sign handling here, so data must be non-negative; a negative remainder would
		// index num_str_large below 0.
		do
		{
			k = data % 10L;
			data /= 10L;
			str.Insert( 0, num_str_large[ (int)k ] );

			if( zketa != 0 ) zketa --;
		}
		while( data != 0 || zketa != 0 );

		return str.ToString();
	}

	//-----------------------------------------------------------------------------
	int get_num_keta(GameLib app, int data )	// データ数桁数取得
	{
		int[] max_tbl = new int[]{ 9, 99, 999, 9999, 99999, 999999 };
		int i;
		// The loop stops at the first threshold at or above data and checks only the first five.
		// For example, 1234 stops at i = 3 and returns 4. Any value above 99999 returns 6, and
		// negatives return 1.
		for( i = 0; i < max_tbl.Length - 1; i++ )
		{
			if( data <= max_tbl[i] )	break;
		}
		return( i + 1 );
	}

	//-----------------------------------------------------------------------------
	int get_tap_icon_scale( GameLib app, int scale, int key_req )	// スクリーンタップで縮小
	{
		// The icon shrinks only while bit key_req is held but was not newly triggered this frame,
		// so 100 becomes 80. A key_req of 0 never shrinks.
		if( key_req != 0
		&&  ( app.joyTrg & ( 1L << key_req ) ) == 0
		&&  ( app.joy & ( 1L << key_req ) ) != 0
		)
		{
			scale = ( scale * 80 ) / 100;
		}
		return( scale );
	}

	//-----------------------------------------------------------------------------
	void set_ptn_zoom_ofs( GameLib app	// 拡大縮小補正値取得
		, int ptn, int def_scale, int after_scale )
	{
		// Both offsets are reset first, so equal scales leave 0. For example, width 64 from 100 to
		// 80 gives (64 - 51) / 2 = 6 with integer division.
		app.zoom_ofs[0] = 0;
		app.zoom_ofs[1] = 0;
		if( def_scale != after_scale )
		{
			int wk1 = get_ptn_width( app, ptn );
			int wk2 = get_ptn_height( app, ptn );

			app.zoom_ofs[0] = ( ( wk1 * def_scale / 100 ) - ( wk1 * after_scale / 100 ) ) / 2;
			app.zoom_ofs[1] = ( ( wk2 * def_scale / 100 ) - ( wk2 * after_scale / 100 ) ) / 2;
		}
	}

}
