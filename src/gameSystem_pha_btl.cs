/*
 * Runs the battle phases: pha_btl_ini3 sets up a battle once, pha_btl runs and draws one battle
 * frame, pha_btl_end_ini and pha_btl_end shut the battle down and return to the map, and
 * pha_btl_game_over runs the defeat screen and its confirm dialog. Each method sets app.gamPha or
 * reads it, so calls follow the phase order. The cam_flush arrays are filled elsewhere and played
 * back by pha_btl. The now_act_* fields are set just before each aura effect is created, so that
 * effect uses the right character.
 */
using System;
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Three screen-flash slots; cam_flush_num, cam_flush_tim and cam_flush_col share the same
	/// index, and pha_btl plays a slot only while its flag here is true.
	/// </summary>
	public bool[] cam_flush_flg = new bool[3];

	public byte[] cam_flush_num;

	public byte[] cam_flush_tim;

	public Color[] cam_flush_col;


	/// <summary>
	/// Rows of (match value, BGM number); pha_btl_ini3 takes the first row whose column 0 equals
	/// scr_hensu[478] and falls back to BGM 1 when no row matches.
	/// </summary>
	private short[,] btl_bgm_bos_tbl = new short[0, 2];



	private void pha_btl_ini3(GameLib app)
	{
		app.gamPha = 34;
		// A btl_short_cut_num of 16 or more skips the entry slide, the skill cool-time reset and
		// the removal of areas 3 to 5.
		if (app.btl_short_cut_num < 16)
		{
			app.btl_start_mov_wait = 16;
			for (int idx = 0; idx < app.btl_chr_max; idx++)
			{
				if (idx < app.btl_ply_max && GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[idx]]] != null)
				{
					// The position is read before the shift, so the move requested below takes the
					// character from 5 units left back to its starting spot over
					// btl_start_mov_wait frames.
					Vector3 vector = GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[idx]]].transform.position;
					GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[idx]]].transform.position = new Vector3(vector.x - 5f, vector.y, vector.z);
					btl_chr_trans_req_set(app, idx, vector, 20f, app.btl_start_mov_wait, 0);
				}
			}
			if (app.btl_mayose_next_btl_flg == 0)
			{
				for (int j = 0; j < app.btl_ply_max; j++)
				{
					for (int k = 0; k < skill_name_tbl.Length; k++)
					{
						// Each player starts with the cool time from column 12 for every skill
						// whose column 9 is 277; when btl_mayose_next_btl_flg is set, the cool
						// times from before are kept.
						if (skill_data_tbl[k][9] == 277)
						{
							app.skill_cool_time[j, k] = (sbyte)skill_data_tbl[k][12];
						}
					}
				}
			}
		}
		else
		{
			app.btl_start_mov_wait = 0;
		}
		if (app.btl_retry_flg == 0)
		{
			btl_voi_data_set(app, app.scr_hensu[478]);
		}
		app.btl_in_voi_req_flg = false;
		// The entry voice request is set only for a fuiuchi battle.
		if (app.fuiuchi_flg)
		{
			app.btl_in_voi_req_flg = true;
		}
		app.btl_gcam_type = -1;
		app._up = new Vector3(0f, 1f, 0f);
		set_3d_camera(app, 0, 0, 0, 0);
		app.btl_start_mov = true;
		app.gcam_angle = 6f;
		app.gcam_angle_add = -0.01f;
		app.chr_move_flg = false;
		app.kp_ye_cam = new Vector3(0f, 0f, 0f);
		player_move_flg = 0;
		GSYS.btl_release_tex_flg2 = false;
		btl_chr_icade_reset(app);
		semi_auto_com_chk(app);
		int i;
		for (i = 0; i < app.btl_chr_max; i++)
		{
			// The first matching case wins: ace_soubi_chk 253 gives effect 259, a player whose
			// object index is 5 or more and whose scr_hensu[409 + index - 5] is 33 gives 261, and
			// an enemy with bit 31 of btl_chr_flg2 gives 250.
			if (ace_soubi_chk(app, i, 253) != 0 && app.btl_mayose_next_btl_flg == 0)
			{
				now_act_ply_obj_idx = (byte)app.scr_hensu[1211 + app.btl_chr_area[i]];
				now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[i]]];
				now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[1211 + app.btl_chr_area[i]]];
				// Player X is shifted by btl_chr_pos times -0.6, so slot 2 sits 1.2 units left of
				// its btl_chr_pos_dat base.
				now_act_ply_pos = new Vector3(app.btl_chr_pos_dat[i, 0] + (float)app.btl_chr_pos[i] * -0.6f, app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
				now_act_ply_scale = new Vector3(app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				// The effect is named aura{i} so that GameObject.Find can fetch it again right
				// after it is created.
				string aura_name_str = string.Format("aura{0}", i);
				efe_pos_set(app, i, 1);
				efe_particle_set(259, (float)((float)app.efe_pos[0] / 100f), 0f, (float)((float)app.efe_pos[2] / 100f), 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), aura_name_str);
				app.btl_efe_obj_id_ijou[i] = GameObject.Find(aura_name_str);
			}
			else if (i < app.btl_ply_max && app.scr_hensu[1211 + app.btl_chr_area[i]] >= 5 && app.scr_hensu[409 + (app.scr_hensu[1211 + app.btl_chr_area[i]] - 5)] == 33)
			{
				now_act_ply_obj_idx = (byte)app.scr_hensu[1211 + app.btl_chr_area[i]];
				now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[i]]];
				now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[1211 + app.btl_chr_area[i]]];
				now_act_ply_pos = new Vector3(app.btl_chr_pos_dat[i, 0] + (float)app.btl_chr_pos[i] * -0.6f, app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
				now_act_ply_scale = new Vector3(app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				string aura_name_str = string.Format("aura{0}", i);
				efe_pos_set(app, i, 1);
				efe_particle_set(261, (float)((float)app.efe_pos[0] / 100f), 0f, (float)((float)app.efe_pos[2] / 100f), 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), aura_name_str);
				app.btl_efe_obj_id_ijou[i] = GameObject.Find(aura_name_str);
			}
			else if ((app.btl_chr_flg2[i] & 0x80000000u) != 0)
			{
				// Enemy objects start at index 8; with btl_ply_max 3, character 4 uses object 9.
				now_act_ply_obj_idx = (byte)(8 + i - app.btl_ply_max);
				now_act_ply_obj = GSYS.cobj_data_obj[8 + i - app.btl_ply_max];
				now_ply_motion_name = emy_anime_name_tbl[0];
				now_act_ply_pos = new Vector3(emy_pos_get(app, i, 0, 0), emy_pos_get(app, i, 0, 1), emy_pos_get(app, i, 0, 2));
				now_act_ply_scale = new Vector3(app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				string aura_name_str = string.Format("aura{0}", i);
				efe_pos_set(app, i, 1);
				efe_particle_set(250, (float)((float)app.efe_pos[0] / 100f), 0f, (float)((float)app.efe_pos[2] / 100f), 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), aura_name_str);
				app.btl_efe_obj_id_ijou[i] = GameObject.Find(aura_name_str);
			}
		}
		// The second Collect also reclaims objects whose finalizers ran during
		// WaitForPendingFinalizers.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		draw_now_loading(app, app.sysTim, b_icade_col_par_get());
		GSYS.res_unload_req_flg = 1;
		// The BGM that was playing is kept before the battle BGM replaces it.
		app.bk_bgm2 = shared_data.bgm_no;
		int length = btl_bgm_bos_tbl.GetLength(0);
		// A linear search; i ends at length when no row matches, and that picks the default
		// branch.
		for (i = 0; i < length && btl_bgm_bos_tbl[i, 0] != app.scr_hensu[478]; i++)
		{
		}
		if (i < length)
		{
			bgm_req(app, btl_bgm_bos_tbl[i, 1]);
			app.keep_bgm_no = (sbyte)btl_bgm_bos_tbl[i, 1];
		}
		else
		{
			bgm_req(app, 1);
			app.keep_bgm_no = 1;
		}
		if (app.btl_short_cut_num < 16)
		{
			// Areas 3 to 5 are removed from the turn queue, and each one counts as a death in both
			// counters.
			for (i = 3; i < 6; i++)
			{
				if (app.scr_hensu[1211 + i] == -1)
				{
					continue;
				}
				btl_que_chr_del(app, btl_area_chr_get(app, i));
				app.btl_ply_death = (byte)(app.btl_ply_death + 1);
				app.btl_chr_death = (byte)(app.btl_chr_death + 1);
			}
		}
		for (i = 0; i < app.btl_ply_max; i++)
		{
			// Players who enter in a front area (below 3) with 0 HP are put into the death state
			// at once.
			if (app.btl_chr_area[i] < 3 && app.btl_chr_hp[i] == 0)
			{
				btl_death_set(app, i, 3);
			}
		}
		app.now_loading_type = 0;
		// Stretches the layer vertically to cover the screen's extra height; a screen_ofy of 40
		// gives 1 + 80/640 = 1.125.
		gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f + (float)screen_ofy * 2f / 640f, 1f);
	}

	private void pha_btl(GameLib app)
	{
		app.cptDrw |= 2;
		// Battle logic pauses while bits 0xC of btl_moji_flg are set, unless a retry is running.
		if ((app.btl_moji_flg & 0xC) == 0 || app.btl_retry_flg != 0 || app.mayose_btl_retry_flg)
		{
			srnd(app);
			btl_main(app);
		}
		// On the frame a game is loaded, the flag is cleared and the frame ends before any
		// drawing.
		if (app.game_load_flg != 0)
		{
			app.game_load_flg = 0;
			return;
		}
		if (app.gamPha != 47)
		{
			int renderTextue_bright = 100;
			ran_critical_flash_chk(app);
			// For a single frame, a half-transparent white layer covers the whole screen in place
			// of the map; the 0x200 bit is cleared here and req_col2 is put back afterwards.
			if ((app.other_flg & 0x200) != 0 && app.atk_btl_wait == 0)
			{
				Color color = req_col2;
				req_flush(1);
				g2d_req_init(1f);
				setColor(16777215);
				fillRect_half(-screen_ofx, -screen_ofy, screen_width, 640 + screen_ofy * 2, 70);
				req_col2 = color;
				app.other_flg &= -513;
				draw3d_start(0, 0, 960, 640);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			}
			else
			{
				req_flush(1);
				g2d_req_init(1f);
				app.chr_move_flg = false;
				if (app.skl_effect_on)
				{
					// While a skill effect runs, brightness drops from 100 at timer 20 to 30 at
					// timer 0 (1 - 20 * 0.035 = 0.3).
					float num2 = 1f - (float)(20 - app.ambient_light_chg_tim) * 0.035f;
					renderTextue_bright = (int)(num2 * 100f);
					if (app.ambient_light_chg_tim != 0)
					{
						app.ambient_light_chg_tim--;
					}
				}
				else if (app.ambient_light_chg_tim != 0)
				{
					// Once the skill ends, it climbs back from 30; timer 1 gives 0.3 + 19 * 0.035
					// = 96, and after the timer reaches 0 it stays at the default 100.
					float num3 = 0.3f + (float)(20 - app.ambient_light_chg_tim) * 0.035f;
					app.ambient_light_chg_tim--;
					renderTextue_bright = (int)(num3 * 100f);
				}
				btl_map_draw(app, 0, renderTextue_bright, 0);
				draw3d_start(0, 0, 960, 640);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			}
			app.chr_move_flg = false;
			// Queued color, alpha, move, rotate and scale requests are applied before
			// btl_char_disp draws the characters.
			btl_chr_color_req_chk(app);
			btl_chr_alpha_req_chk(app);
			btl_chr_trans_req_chk(app);
			btl_chr_rotate_req_chk(app);
			btl_chr_scale_req_chk(app);
			btl_chr_scale_req_chk2(app);
			obj_ani_end_set_chk(app);
			btl_obj_animation_chk(app);
			btl_char_disp(app);
			btl_map_draw(app, 0, renderTextue_bright, 1);
			if (app.skl_combo_draw_num >= 1)
			{
				string s = get_str_large_num(app, app.skl_combo_draw_num, 1) + "ＨＩＴ";
				set_font_type2(24);
				// The panel width is the text width plus 100, scaled by 100/184; text 84 wide
				// gives 100.
				int val = (str_getWidth(s) + 100) * 100 / 184;
				draw_ptn_sub(app, 11, 577, -screen_ofy, val, 114, 0);
				__setColor(app, 16777215);
				_drawString(s, 581, 4 - screen_ofy);
				setFont(0, 20);
			}
			if (app.btl_total_dam2 > 1)
			{
				string s2 = "総ダメージ：";
				string s3 = get_str_large_numL(app, app.btl_total_dam2, 1);
				set_font_type2(24);
				int val2 = (str_getWidth(s2) + str_getWidth(s3) / 2 + 100) * 100 / 184;
				int num4 = 0;
				// The damage panel moves down 32 pixels when the combo panel is shown above it.
				if (app.skl_combo_draw_num >= 1)
				{
					num4 = 32;
				}
				draw_ptn_sub(app, 11, 577, -screen_ofy + num4, val2, 114, 0);
				__setColor(app, 16777215);
				_drawString(s2, 581, 4 - screen_ofy + num4);
				// The number's X grows by 18 per digit; 3 digits gives 725 + 2 * 18 = 761.
				draw_kazu_str_sub(app, app.btl_total_dam2, 1, 725 + (kazu_keta_get(app, app.btl_total_dam2) - 1) * 18, 4 - screen_ofy + num4, 1, 0, 18);
				setFont(0, 20);
			}
			draw_2d_req_draw_sub(app, 3, 0);
			int num5;
			for (num5 = 0; num5 < 3; num5++)
			{
				if (cam_flush_flg[num5])
				{
					// A flash fires every fourth tick and uses up one count; with num 2 and tim 0
					// it fires at tim 0 and tim 4, then the slot turns off.
					if (cam_flush_tim[num5] % 4 == 0)
					{
						__setColor(app, ((int)(cam_flush_col[num5].r * 255f) << 16) | ((int)(cam_flush_col[num5].g * 255f) << 8) | (int)(cam_flush_col[num5].b * 255f));
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
						cam_flush_num[num5]--;
					}
					if (cam_flush_num[num5] != 0)
					{
						cam_flush_tim[num5]++;
					}
					else
					{
						cam_flush_flg[num5] = false;
					}
				}
			}
			efe_control();
			dam_draw(app);
			// The combo counter shown catches up with skl_combo_draw_num_sub by at most 2 per
			// frame.
			if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
			{
				app.skl_combo_draw_num++;
				if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
				{
					app.skl_combo_draw_num++;
				}
			}
			if (!app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < 16)
			{
				que_tbl_move_draw(app);
			}
			app.dram_draw_flg = false;
			if (app.btl_jump != 1)
			{
				btl_cock_draw(app);
			}
		}
		// Phase 28 draws the battle text before the cockpit, and other phases draw it after; only
		// its place in the draw order changes.
		if (app.btl_pha == 28 && app.btl_retry_flg == 0)
		{
			btl_moji_disp(app);
		}
		cock_disp(app);
		cock_waku_draw(app, 1);
		if (app.btl_pha == 38)
		{
			btl_chart_draw(app);
		}
		obj_ani_end_chk(app);
		if (app.btl_pha != 28 && app.btl_retry_flg == 0)
		{
			btl_moji_disp(app);
		}
		if (app.gamPha != 47)
		{
			snd_req_chk(app);
		}
		else if (app.gamPha == 47)
		{
			// Phase 47 replaces the frame with black and resets the battle event work.
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			btl_eve_work_init(app);
		}
		game_end_chk(app);
		// The pause flag is cleared every frame, so it has to be set again each frame it is
		// needed.
		app.btl_pause_flg = 0;
	}

	private void pha_btl_end_ini(GameLib app)
	{
		app.gamPha = 37;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		GSYS.game_btl_flg = false;
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	private void pha_btl_end(GameLib app)
	{
		app.sync_time = 55;
		snd_stop(app, 1);
		app.result_start_flg = false;
		// With scr_hensu[437] at 0, control and map BGM are restored; otherwise 437 is set to 1
		// and music stops.
		if (app.scr_hensu[437] == 0)
		{
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_hensu[1] >= 77)
			{
				app.sftKeyChg2 = 5;
			}
			map_bgm_req_set(app);
			app.joy_wait = 12L;
		}
		else
		{
			app.scr_hensu[437] = 1;
			bgm_stop(app);
		}
		// Enemy effect arrays are indexed from 0, so enemy i uses slot i - btl_ply_max.
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
			}
		}
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			// The value in slots 555/1276 is capped at parameter 8, scr_hensu[571] is capped at
			// the sum of 579, 715 and 891 for the same character, and the value is kept at 1 or
			// more.
			if (chr_para_get(app, app.scr_hensu[1211 + app.btl_chr_area[i]], 6) > chr_para_get(app, app.scr_hensu[1211 + app.btl_chr_area[i]], 8))
			{
				sint_set2(app, app.scr_hensu, 555 + app.scr_hensu[1211 + app.btl_chr_area[i]], 1276 + app.scr_hensu[1211 + app.btl_chr_area[i]], chr_para_get(app, app.scr_hensu[1211 + app.btl_chr_area[i]], 8));
			}
			if (app.scr_hensu[571 + app.scr_hensu[1211 + app.btl_chr_area[i]]] > app.scr_hensu[579 + app.scr_hensu[1211 + app.btl_chr_area[i]]] + app.scr_hensu[715 + app.scr_hensu[1211 + app.btl_chr_area[i]]] + app.scr_hensu[891 + app.scr_hensu[1211 + app.btl_chr_area[i]]])
			{
				app.scr_hensu[571 + app.scr_hensu[1211 + app.btl_chr_area[i]]] = (short)(app.scr_hensu[579 + app.scr_hensu[1211 + app.btl_chr_area[i]]] + app.scr_hensu[715 + app.scr_hensu[1211 + app.btl_chr_area[i]]] + app.scr_hensu[891 + app.scr_hensu[1211 + app.btl_chr_area[i]]]);
			}
			if (sint_get2(app, app.scr_hensu, 555 + app.scr_hensu[1211 + app.btl_chr_area[i]], 1276 + app.scr_hensu[1211 + app.btl_chr_area[i]]) <= 0)
			{
				sint_set2(app, app.scr_hensu, 555 + app.scr_hensu[1211 + app.btl_chr_area[i]], 1276 + app.scr_hensu[1211 + app.btl_chr_area[i]], 1);
			}
			// num is a percentage: at 100, both values end at their full amounts, so a parameter 8
			// of 250 stores 250.
			int num = 100;
			if (num != 0)
			{
				sint_set2(app, app.scr_hensu, 555 + app.scr_hensu[1211 + app.btl_chr_area[i]], 1276 + app.scr_hensu[1211 + app.btl_chr_area[i]], chr_para_get(app, app.scr_hensu[1211 + app.btl_chr_area[i]], 8) * num / 100);
				app.scr_hensu[571 + app.scr_hensu[1211 + app.btl_chr_area[i]]] = (short)((app.scr_hensu[579 + app.scr_hensu[1211 + app.btl_chr_area[i]]] + app.scr_hensu[715 + app.scr_hensu[1211 + app.btl_chr_area[i]]] + app.scr_hensu[891 + app.scr_hensu[1211 + app.btl_chr_area[i]]]) * num / 100);
			}
		}
		// The six formation slots saved before the battle are written back.
		for (int i = 0; i < 6; i++)
		{
			app.scr_hensu[430 + i] = app.keep_chr_narabi[i];
			app.scr_hensu[1211 + i] = app.keep_chr_tairetu[i];
		}
		GSYS.res_unload_req_flg = 1;
		btl_chr_img_init(app);
		btl_voi_all_release();
		app.gamPha = 71;
		app.genCnt = 5;
		app.player_max = (sbyte)player_num_get(app);
		app.battle_end_flg = false;
		if (app.scr_flg[142] != 0)
		{
			tougijyou_win_set(app);
		}
		if (app.scr_flg[142] != 0 || app.scr_flg[198] != 0)
		{
			game_q_save_flg = 1L;
			app.scr_flg[198] = 0;
		}
		if (app.map_portal_pha != 0)
		{
			app.map_portal_pha = 0;
		}
		// In a mayose battle with scr_hensu[1238] at 220 or more, kakin_dat_add is called with
		// -10.
		if (app.mayose_btl_flg && app.scr_hensu[1238] >= 220)
		{
			kakin_dat_add(app, -10, 1);
		}
		// The speed is saved shifted down by 1, so a speed of 2.0 is stored as 1.
		app.sys_save[144] = (sbyte)(ply_speed - 1f);
		// Undoes the vertical stretch that pha_btl_ini3 applied.
		gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}

	private void pha_btl_game_over(GameLib app)
	{
		shared_data.sys_window_flg = 16;
		app.genCnt++;
		// The question opens only once genCnt has passed 5 frames, with option 1 selected first.
		if (app.q_active == 0 && app.genCnt > 5)
		{
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		req_flush(1);
		g2d_req_init(1f);
		__setColor(app, 16777215);
		setFont(0, 30);
		if (app.q_active2 == 0)
		{
			_drawStringWidthCenter("ゲームオーバー", 480, 204 + app.fonty);
		}
		// Shows the count of item 356 when any is held, and otherwise kakin_dat_get plus
		// btl_shouhi_agp_num.
		if (get_have_item_num(app, 356, 1) > 0)
		{
			_drawStringWidthCenter("「全快復活の宝玉」の所持数：" + get_str_large_num(app, get_have_item_num(app, 356, 1), 1), 480, 489 + app.fonty);
		}
		else
		{
			_drawStringWidthCenter("現在の所持魔精石：" + (kakin_dat_get(app) + app.btl_shouhi_agp_num), 480, 489 + app.fonty);
		}
		if (app.scr_flg[73] != 0)
		{
			_drawStringWidthCenter("Ｑ．どうして途中から復活できないんですか？", 480, 530 + app.fonty);
			_drawStringWidthCenter("Ａ．画面の前のアナタなら、まだカツドン３杯はいけますよ～。", 480, 562 + app.fonty);
		}
		setFont(0, 20);
		if (app.q_active == 1)
		{
			if (app.q_active2 == 0 || app.efe_draw_flg != 0)
			{
				q_select(app);
			}
			// q_active2 is the option being confirmed (1 to 3); each one shows its own text over a
			// shared two-button dialog.
			if (app.q_active2 != 0)
			{
				int num = 0;
				setFont(0, 30);
				if (app.q_active2 == 1)
				{
					if (get_have_item_num(app, 356, 1) > 0)
					{
						_drawStringWidthCenter("「全快復活の宝玉」で全回復し、途中から戦闘を再開します。", 480, 126 + app.fonty);
					}
					else
					{
						_drawStringWidthCenter("魔精石１２０個で全回復し、途中から戦闘を再開します。", 480, 126 + app.fonty);
					}
				}
				else if (app.q_active2 == 2)
				{
					_drawStringWidthCenter("この戦闘の始めから再挑戦します。", 480, 126 + app.fonty);
					__setColor(app, 16711680);
					_drawStringWidthCenter("※この戦闘で得た経験値やアイテムは全て失われます。", 480, 250 + app.fonty);
					__setColor(app, 16777215);
				}
				else if (app.q_active2 == 3)
				{
					// Option 3 shows a different message and warning when btl_esc_flg is set, or
					// when scr_hensu[437] is nonzero and scr_hensu[438] is not 2.
					if (app.btl_esc_flg || (app.scr_hensu[437] != 0 && app.scr_hensu[438] != 2))
					{
						_drawStringWidthCenter("タイトルへ戻ります。", 480, 126 + app.fonty);
						__setColor(app, 16711680);
						_drawStringWidthCenter("※この戦闘で得た経験値やアイテム全ては失われます。", 480, 250 + app.fonty);
					}
					else
					{
						_drawStringWidthCenter("このまま戦闘を終了します。", 480, 126 + app.fonty);
					}
					__setColor(app, 16777215);
				}
				_drawStringWidthCenter("よろしいですか？", 480, 188 + app.fonty);
				for (int num2 = 0; num2 < 2; num2++)
				{
					int col_tbl = 128;
					int col_bak = 0;
					int col_waku = 1;
					__setColor(app, 4797220);
					// The selected button gets flag 0x4000, background 3, frame bit 4 and yellow
					// text.
					if (num2 == app.q_selAsk)
					{
						col_tbl |= 0x4000;
						__setColor(app, 16776960);
						col_bak = 3;
						col_waku |= 4;
						setHutiColor(app, 0);
					}
					// The correction flag is off while the button area is drawn and on while its
					// label is drawn.
					app.sys_key_req_hosei_flg = 0;
					draw_win_cur_area(app, 80, 312 + num2 * 82 - 7, 800, 66, col_tbl, col_bak, 100, 14 + num2);
					app.sys_key_req_hosei_flg = 1;
					drawString_sub_key(app, ask_str2[num2], 480, 322 + num2 * 82, col_waku, 14 + num2);
				}
				setFont(0, 20);
				if (app.efe_draw_flg == 0)
				{
					// A release in bits 0xC000 with no 0x4C9 bits held picks a button: releasing
					// on the current one confirms (num 1), and on another one only moves the
					// cursor (num 2), which blocks confirming in the same frame.
					if ((app.joyCnt & 0x4C9) == 0L && (app.joyOldOffTrg & 0xC000) != 0L)
					{
						int num3 = app.q_selAsk;
						app.q_selAsk = (sbyte)get_sc_key_idx(app.joyOldOffTrg & 0xC000);
						if (num3 == app.q_selAsk)
						{
							num = 1;
						}
						else
						{
							snd_req_sub(app, 23, 1);
							num = 2;
						}
					}
					if (num != 2)
					{
						if ((app.joyTrg & 0x400L) != 0L || num != 0)
						{
							snd_req_sub(app, 24, 1);
							// Choosing button 0 starts effect 14; the other button closes the
							// confirmation and goes back to the question.
							if (app.q_selAsk == 0)
							{
								efe_set(app, 14, 5, 0, 0, 0);
							}
							else
							{
								app.q_active2 = 0;
							}
						}
						else if ((app.joyCnt & 9) != 0)
						{
							snd_req_sub(app, 23, 1);
							// Bits 9 of joyCnt flip the selection between 0 and 1.
							app.q_selAsk = (sbyte)(app.q_selAsk + 1 & 1);
						}
					}
				}
			}
		}
		cock_waku_draw(app, 1);
		if (app.efe_draw_flg != 0)
		{
			disp_efe_ctrl(app);
			// Bit 0x80 of efe_draw_flg draws black in place of the effect.
			if ((app.efe_draw_flg & 0x80) != 0)
			{
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
			}
			else
			{
				efe_draw(app);
			}
		}
		else if (app.gamPha != 39)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			app.scr_flg[59] = 0;
		}
	}

	private void btl_skill_item_menu(GameLib app)
	{
		// item_show_mode 1 draws the item list, and any other value draws the skill and status
		// menu.
		if (app.item_show_mode == 1)
		{
			menu_item_draw(app);
		}
		else
		{
			menu_stat_skill_draw(app);
		}
	}
}
