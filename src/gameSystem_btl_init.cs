/*
 * Resets the shared GameLib battle state and then builds the combatant list for a new battle.
 * btl_init clears the per-character, per-enemy, damage-request and animation-request tables, but
 * keeps player slots, level-up data and reward totals when btl_mayose_next_btl_flg is set. It also
 * keeps some fields when a retry flag is set. btl_chr_make is then called once per combatant and
 * appends it at slot btl_chr_max. It clamps its stats, sizes enemies from the monster tables and
 * has btl_emy_model_set pick a texture variant and load the model. btl_chr_pos_set runs after all
 * combatants exist and derives each one's row from its area, so btl_init must run first because it
 * zeroes the counters that btl_chr_make advances.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Size category for each monster image number (93 entries, indexed by btl_chr_img_no);
	/// btl_chr_make maps categories 1, 2/4/6, 3 and 8 to different area offsets, and the other
	/// values leave area as is.
	/// </summary>
	sbyte [] btl_mon_model_size = new sbyte[93] {
				0, 7, 7, 7, 6, 6, 6, 4, 4, 7,
				7, 6, 4, 7, 7, 7, 7, 7, 7, 7,
				6, 4, 4, 4, 6, 5, 7, 0, 0, 7,
				7, 7, 7, 7, 7, 7, 7, 2, 6, 6,
				6, 6, 6, 7, 1, 6, 6, 8, 6, 6,
				6, 8, 6, 6, 6, 6, 6, 6, 6, 6,
				6, 6, 6, 6, 6, 6, 6, 6, 6, 7,
				7, 7, 6, 6, 8, 4, 4, 7, 7, 7,
				7, 7, 7, 7, 7, 6, 4, 4, 7, 7,
				7, 7, 7,
			};
	/// <summary>
	/// Width and height pairs for each monster image number, with the same 93-entry indexing as
	/// btl_mon_model_size; enemies copy them into btl_chr_width and btl_chr_height.
	/// </summary>
	short [][] btl_mon_size_tbl = new short[][]{
		new short[]{144, 255}, new short[]{123, 196}, new short[]{141, 195}, new short[]{141, 195}, new short[]{152, 200}, new short[]{152, 255}, new short[]{145, 135}, new short[]{131, 139}, new short[]{124, 176}, new short[]{140, 187},
		new short[]{132, 213}, new short[]{182, 254}, new short[]{244, 113}, new short[]{172, 169}, new short[]{172, 185}, new short[]{164, 200}, new short[]{182, 218}, new short[]{121, 167}, new short[]{216, 236}, new short[]{133, 210},
		new short[]{138, 210}, new short[]{128, 114}, new short[]{120, 112}, new short[]{66, 183}, new short[]{133, 255}, new short[]{143, 200}, new short[]{140, 255}, new short[]{28, 19}, new short[]{74, 97}, new short[]{142, 255},
		new short[]{172, 235}, new short[]{146, 187}, new short[]{135, 185}, new short[]{172, 233}, new short[]{172, 255}, new short[]{144, 255}, new short[]{139, 255}, new short[]{134, 200}, new short[]{147, 114}, new short[]{133, 117},
		new short[]{202, 255}, new short[]{255, 252}, new short[]{128, 220}, new short[]{125, 220}, new short[]{132, 220}, new short[]{133, 255}, new short[]{144, 108}, new short[]{129, 215}, new short[]{158, 106}, new short[]{143, 218},
		new short[]{153, 205}, new short[]{139, 255}, new short[]{182, 145}, new short[]{140, 255}, new short[]{158, 211}, new short[]{172, 255}, new short[]{158, 255}, new short[]{158, 255}, new short[]{135, 255}, new short[]{145, 255},
		new short[]{118, 255}, new short[]{140, 255}, new short[]{142, 255}, new short[]{158, 255}, new short[]{112, 255}, new short[]{140, 255}, new short[]{95, 255}, new short[]{123, 255}, new short[]{164, 255}, new short[]{49, 255},
		new short[]{125, 167}, new short[]{133, 118}, new short[]{160, 145}, new short[]{101, 82}, new short[]{128, 183}, new short[]{72, 214}, new short[]{128, 207}, new short[]{93, 235}, new short[]{200, 235}, new short[]{172, 235},
		new short[]{215, 235}, new short[]{213, 255}, new short[]{206, 255}, new short[]{135, 167}, new short[]{161, 106}, new short[]{135, 159}, new short[]{102, 82}, new short[]{151, 255}, new short[]{151, 255}, new short[]{182, 255},
		new short[]{166, 255}, new short[]{162, 255}, new short[]{160, 255},
	};
	
		/// <summary>
		/// Packed monster keys, image number in the low byte and colour in bits 8 to 15, as
		/// btl_chr_make packs img; a match makes btl_boss_tex_chg_emy_chk return 1.
		/// </summary>
		short []boss_tex_chg_monster = new short[5] {
		  32331,
		  32332,
		  32333,
		  32334,
		  32335,
	};
	
	/// <summary>
	/// Pairs of packed monster key and texture variant number; a variant must be non-zero because
	/// btl_kachin_tex_chg_emy_chk uses 0 to mean no match.
	/// </summary>
	int []kachin_tex_chg_monster = new int[28] {
		  23141, 1,
		  24141, 2,
		  32721, 3,
		  33121, 4,
		  33281, 5,
		  24741, 6,
		  32922, 7,
		  28621, 11,
		  28942, 12,
		  31701, 13,
		  31123, 9,
		  25741, 14,
		  10741, 15,
		  22151, 16,
	};
	
	/// <summary>
	/// Same key and variant pair layout as kachin_tex_chg_monster, read by
	/// btl_taichou_tex_chg_emy_chk.
	/// </summary>
	int []taichou_tex_chg_monster = new int[12] {
		  2385, 1,
		  3135, 2,
		  26121, 3,
		  26401, 4,
		  33381, 5,
		  34161, 6,
	};
	
	/// <summary>
	/// Must run before any btl_chr_make call, since it zeroes btl_chr_max, btl_emy_max and, for a
	/// fresh battle, btl_ply_max.
	/// </summary>
	private void btl_init(GameLib app)
	{
		int cnt;
		
		for (cnt = 0; cnt < 12; cnt++) {
			// On a follow-on battle the first btl_ply_max slots hold the surviving party, so their
			// stats carry over; btl_ply_max itself is only zeroed further down when the flag is 0,
			// which keeps this bound valid.
			if(app.btl_mayose_next_btl_flg != 0 && cnt < app.btl_ply_max) continue;
			app.btl_chr_hp_max[cnt] = 0;
			app.btl_chr_hp[cnt] = 0;
			app.btl_chr_hp_write[cnt] = 0;
			app.btl_chr_sp[cnt] = 0;
			app.btl_chr_sp_write[cnt] = 0;
			app.btl_chr_sp_max[cnt] = 0;
			app.btl_chr_str[cnt] = 0;
			app.btl_chr_str2[cnt] = 0;
			app.btl_chr_atk2[cnt] = 0;
			app.btl_chr_def[cnt] = 0;
			app.btl_chr_def2[cnt] = 0;
			app.btl_chr_agl[cnt] = 0;
			app.btl_chr_agl2[cnt] = 0;
			app.btl_chr_mnd[cnt] = 0;
			app.btl_chr_mnd2[cnt] = 0;
			app.btl_chr_mdef[cnt] = 0;
			app.btl_chr_mdef2[cnt] = 0;
			app.btl_chr_str_keep[cnt] = 0;
			app.btl_chr_def_keep[cnt] = 0;
			app.btl_chr_mnd_keep[cnt] = 0;
			app.btl_chr_mdef_keep[cnt] = 0;
			app.btl_chr_agl_keep[cnt] = 0;
			app.btl_chr_stat[cnt] = 0;    
			app.btl_chr_size[cnt] = 0;
			app.btl_chr_area[cnt] = 0;
			app.btl_chr_pos[cnt] = 0;
			app.btl_act_que_time_cnt[cnt] = 0;
			app.btl_act_que_tbl[cnt] = 0;
			app.btl_chr_turn[cnt] = 0;
			app.btl_ref_draw_time[cnt] = 0;
			app.btl_chr_vector[cnt] = 0;
			app.over_kill_num[cnt] = 0;
			app.renkei_atk_chr_idx[cnt] = 0;
			app.btl_chr_lv[cnt] = 0;
			app.skl_count[cnt] = 0;
			btl_chr_clear(app, cnt);
			app.btl_chr_flg2[cnt] = 0;
			app.btl_chr_flg3[cnt] = 0;
			app.nor_atk_hit_flg[cnt] = false;
			app.nor_atk_cri_flg[cnt] = false;
			app.renkei_atk_hit_flg[cnt] = false;
			app.renkei_atk_clr_flg[cnt] = false;
			app.action_two_flg[cnt] = false;
			app.btl_chr_drain_damage[cnt] = 0;
			// Colour multipliers start at neutral 1.0; btl_emy_model_set passes them to
			// g3d_col_set_chr, so 0 here would draw the model black.
			app.btl_chr_col[cnt, 0] = 1.0f;
			app.btl_chr_col[cnt, 1] = 1.0f;
			app.btl_chr_col[cnt, 2] = 1.0f;
			app.btl_up_damage[cnt] = 0;
			app.madmaddo_idx[cnt] = 0;
			app.btl_kaihi_flg[cnt] = false;
			app.btl_efe_obj_id_ijou[cnt] = null;
		}	
		for (cnt = 0; cnt < 8; cnt++) {
			app.btl_efe_obj_id[cnt] = null;
		}	
		// Level-up counters, formation copies, cooldowns and elemental data survive a follow-on
		// battle and are only reset for a fresh one.
		if(app.btl_mayose_next_btl_flg == 0) {
			for (cnt = 0; cnt < 6; cnt++) {
				app.lvup_cnt[0][cnt] = 0;
				app.lvup_cnt[1][cnt] = 0;
				app.lvup_cnt[2][cnt] = 0;
				app.lvup_cnt[3][cnt] = 0;
				app.lvup_ani[0][cnt] = 0;
				app.lvup_ani[1][cnt] = 0;
				app.lvup_ani[2][cnt] = 0;
				app.lvup_ani[3][cnt] = 0;
				// Snapshots scr_hensu[430..435] and scr_hensu[1211..1216] per party slot; the
				// second is narrowed to sbyte.
				app.keep_chr_narabi[cnt] = app.scr_hensu[430 + cnt];
				app.keep_chr_tairetu[cnt] = (sbyte)app.scr_hensu[1211 + cnt];
                app.death_dam_req_flg[cnt] = false;
                app.brain_action_time[cnt] = 0;
				app.auto_brain_hosei_chk[cnt] = 0;
				app.btl_ply_zoku[cnt] = 0;
				// The cooldown table's second dimension is walked by skill_name_tbl.Length, so
				// both must match in size.
				for(int i = 0; i < skill_name_tbl.Length; i++) {
					app.skill_cool_time[cnt, i] = 0;
				}
			}
		}
		for (cnt = 0; cnt < 4; cnt++) {
			// All five skill slots of each of the four enemies start at -120 rather than 0.
			app.btl_emy_skill[cnt][0] = -120;
			app.btl_emy_skill[cnt][1] = -120;
			app.btl_emy_skill[cnt][2] = -120;
			app.btl_emy_skill[cnt][3] = -120;
			app.btl_emy_skill[cnt][4] = -120;
			app.btl_mst_skl_tbl_no[cnt] = 0;
			app.btl_chr_death_turn[cnt] = 0;
			app.skill_fore_use_flg[cnt] = 0;
			app.btl_tame_hp_max[cnt] = 0;
			app.btl_tame_hp_write[cnt] = 0;
			app.btl_tame_skill[cnt] = 0;
			app.tag_lock_idx[cnt] = -1;
			app.btl_emy_atk_tag[cnt] = 0;
			app.takara_spd[cnt] = 0;
			app.takara_item_idx[cnt, 0] = -1;
			app.takara_item_idx[cnt, 1] = -1;
			app.takara_kara_flg[cnt] = false;
			app.dam_bar_write_flg[cnt] = false;
			app.steal_end_chk[cnt][0] = false;
			app.steal_end_chk[cnt][1] = false;
			app.steal_end_chk[cnt][2] = false;
			app.steal_end_chk[cnt][3] = false;
			app.kibako_open_chr_flg[cnt] = false;//宝箱開けたキャラ
			app.btl_mon_name[cnt] = "";//モンスター名
			app.keep_death_hp[cnt] = 0;
			app.stat_icon_draw_time[cnt] = 0;
			app.btl_efe_obj_id_emy[cnt] = null;
			// Three treasure keep entries per enemy. With no retry and either no mayose retry or
			// mayose_btl_chk_keep below mayose_btl_chk, they are cleared (only for a fresh battle)
			// and skipped. In the other cases they are kept, except that entries equal to 346
			// become 0 in both keep tables.
			for(int j = 0; j < 3; j++) {
				if (app.btl_retry_flg == 0) {
					if(!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk) {
						if(app.btl_mayose_next_btl_flg == 0) {
							app.takara_item_idx_kp[cnt, j] = -1;
							app.takara_item_idx_kp2[cnt, j] = -1;
							app.takara_kara_flg_kp[cnt, j] = false;
						}
						continue;
					}
				}
				if( app.takara_item_idx_kp[cnt, j] == 346 )  {
					app.takara_item_idx_kp[cnt, j] = 0;
					app.takara_item_idx_kp2[cnt, j] = 0;
				}
			}
		}
		for(cnt = 0; cnt < 9; cnt++) {
			app.area_emy_idx_tbl[cnt] = -1;
		}
		for (cnt = 0; cnt < 30; cnt++) {
			app.btbg_act_koma[cnt] = 0;
		}
		// The lboss_gokou_id effect and the tag effect ids persist across a retry and are only
		// dropped for a first attempt.
		if (app.btl_retry_flg == 0) {
			app.lboss_gokou_id = null;
			for (cnt = 0; cnt < 10; cnt++) {
				app.btl_efe_obj_id_tag[cnt] = null;
			}
		}
		for (cnt = 0; cnt < 20; cnt++) {
			for (int i = 0; i < 4; i++) {
				app.btl_mon_ev_cnt[i][cnt] = 0;
				app.btl_mon_ev_chk[i][cnt] = false;
			}
		}
		// Clears the skill table through a helper before the per-enemy monster data rows are
		// zeroed.
		get_skill_tbl_clear(app);
		for (int s = 0; s < 22; s++) {
			for (int i = 0; i < 4; i++) {
				app.monster_dat_tbl[i][s] = 0;
			}
		}
		// Each of the 3000 damage requests gets -1 in columns 0, 3 and 6 and 0 in columns 2, 4, 5
		// and 7; column 1 is not written here.
		for (cnt = 0; cnt < 3000; cnt++) {
			app.req_dam_tbl[cnt][0] = -1;
			app.req_dam_tbl_num[cnt] = 0;
			app.req_dam_tbl[cnt][2] = 0;
			app.req_dam_tbl[cnt][3] = -1;
			app.req_dam_tbl[cnt][6] = -1;
			app.req_dam_tbl[cnt][4] = 0;
			app.req_dam_tbl[cnt][5] = 0;
			app.req_dam_tbl[cnt][7] = 0;
			app.btl_tag_set_tbl[cnt] = -1;
			
			// Nine damage-digit entries per request, positions set to -1 and the value to 0.
			for (int i = 0; i < 9; i++) {
				app.btl_dam_moji[cnt][i][0] = -1;
				app.btl_dam_moji[cnt][i][1] = -1;
				app.btl_dam_moji[cnt][i][2] = 0;
			}
		}
		// A fresh ObjAniReq replaces each of the 48 slots, with obj_idx -1 and an empty animation
		// name; the matching end-request entries start at -1 as well.
		for (cnt = 0; cnt < 48; cnt++) {
			app.btl_obj_ani_req[cnt] = null;
			app.btl_obj_ani_req[cnt] = new ObjAniReq();
			app.btl_obj_ani_req[cnt].obj_idx = -1;
			app.btl_obj_ani_req[cnt].mode = 0;
			app.btl_obj_ani_req[cnt].wait = 0;
			app.btl_obj_ani_req[cnt].fade_time = 0;
			app.btl_obj_ani_req[cnt].ani_name = "";
			app.obj_ani_end_req_dat[cnt, 0] = -1;
			app.obj_ani_end_req_dat[cnt, 1] = 0;
			app.obj_ani_end_req_name[cnt] = "";
			app.chr_ani_end_req[cnt, 0] = -1;
			app.chr_ani_end_req[cnt, 1] = 0;
			app.chr_ani_end_req[cnt, 2] = 0;
		}
		// The alpha, colour and scale request tables use -1 for an empty entry across their 30
		// rows, and the vector scale table starts at zero.
		for (cnt = 0; cnt < 30; cnt++) {
			for (int i = 0; i < 5; i++) {
				app.btl_chr_alpha_req[cnt, i] = -1;
			}
		}
		for (cnt = 0; cnt < 30; cnt++) {
			for (int i = 0; i < 7; i++) {
				app.btl_chr_color_req[cnt, i] = -1;
			}
		}
		for (cnt = 0; cnt < 30; cnt++) {
			for (int i = 0; i < 6; i++) {
				app.btl_chr_scale_req[cnt, i] = -1;
			}
		}
		for (cnt = 0; cnt < 30; cnt++) {
			for (int i = 0; i < 4; i++) {
				app.btl_chr_scale_req2[cnt, i] = -1;
			}
		}
		for (cnt = 0; cnt < 30; cnt++) {
			for (int i = 0; i < 2; i++) {
				app.btl_chr_scale_req2f[cnt, i] = Vector3.zero;
			}
		}
		// Helper resets for 2D draw requests, move and rotate requests, the message log and all
		// effects.
		draw_2d_req_init(app);
		mov_rol_req_reset(app);
		btl_msg_log_clear(app);
		efe_all_reset(0, 0);
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		app.btl_ply_death = 0;
		// Party size and accumulated rewards carry across a follow-on battle and are only cleared
		// for a fresh one.
		if(app.btl_mayose_next_btl_flg == 0) {
			app.btl_ply_max = 0;
			app.btl_get_exp = 0;
			app.btl_get_gold = 0;
			app.btl_get_skill_point = 0;
			app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
			app.btl_high_total_dam2 = 0;
			app.skl_combo_draw_num_max = 0;
			app.get_item_cnt = 0;
			app.btl_shouhi_agp_num = 0;
		}
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btlemyTime = 0;
		app.btlaniTime = 0;
		app.btldeathTime = 0;
		app.btl_moji_flg = 0;
		// Starts at 1 rather than 0, as do atk_dam_late below and draw_req_alpha at 100.
		app.btl_act_stn_time = 1;
		app.btl_damage_point = 0;
		app.forward_cnt = 0;
		app.back_cnt = 0;
		app.other_flg = 0;
		app.Attack_Target = 0;
		app.efe_draw_flg = 0;
		app.battle_efe_idx = -1;
		app.moji_time = 0;
		app.dam_ani_time = 0;
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.skl_combo_num = 0;
		// Assigns 0 to cnt as a side effect, then uses it for both combo draw counters.
		app.skl_combo_draw_num = app.skl_combo_draw_num_sub = (short)(cnt = 0);
		app.double_atk_death_time = -1;
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.btl_all_trun = 0;
		app.use_zoku_max = 0;
		shared_data.btl_scr_ofs_x = 0;
		shared_data.btl_scr_ofs_spd = 0;
		shared_data.btl_scr_ofs_x_sub = 0;
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;
		app.get_bskill_num = -1;
		app.tag_set_idx_max = app.dam_req_idx_max = (short)(cnt = 0);
		app.draw_req_alpha = 100;
		app.result_phase = 0;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.ncall_flg = false;
		shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		app.battle_flg = true;
		// Auto-battle stays on while mayose_btl_num is non-zero and is only turned off when it is
		// 0.
		if(app.mayose_btl_num == 0) {
			app.btl_auto_flg = app.btl_auto_flg_keep = false;
		}
		app.battle_end_flg = false;
		shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// fuiuchi_flg and sensei_flg keep their values on a retry.
		if (app.btl_retry_flg == 0) {
			app.fuiuchi_flg = app.sensei_flg = false;
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.bcombo_ply_flg2 = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;
		app.repeat_end_flg = false;
		app.zenmetu_flg = false;
		app.skill_eisyou_flg = false;
		app.dam_ref_cnt = 0;
		app.auto_lock_flg = false;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.btl_turn_cnt = 0;
		app.command_ini_wait_time = 0;
		app.btl_act_chr_idx = -1;
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_exp_up_flg = app.btl_exp_up_flg2 = false;
		app.btl_gold_up_flg = app.btl_gold_up_flg2 = false;
		app.btl_sp_up_flg = app.btl_sp_up_flg2 = false;
		app.btl_emy_efe_idx = -1;
		app.emy_draw_add_cnt = 0;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		app.bcombo_num_idx = 0;
		app.b_menu_act_time = app.b_menu_act_time_now = (sbyte)(cnt = 0);
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;
		app.btl_total_dam = 0;
		app.btl_toppa_klv = 0;
		app.btl_get_kp = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;
		app.btl_total_dam2 = 0;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.auto_chg_wait = 0;
		app.rupi_dam_goukei = 0;
		app.all_hit_count = 0;
		app.moshasu_chr_idx = -1;
		app.com_set_selUse = app.com_set_area_check = -1;
		app.scale_pow = 0;
		app.renzoku_koudou_cnt = -1;
		app.sensei_msg_wait = 0;
		// Draws a tier from srnd modulo 100: 0 to 49 gives 0, 50 to 84 gives 1 and 85 to 99 gives
		// 2.
		int wrand = srnd(app) % 100;
		if(wrand < 50) { wrand = 0;}
		else if(wrand < 85) { wrand = 1; }
		else { wrand = 2; }
		// One 0 to 15 offset is shared by both values, so rand_mag_dat[0] is tier*5 plus that
		// offset, in the range 0 to 25; for example tier 1 and offset 3 give 8.
		int wrand2 = srnd(app) % 16;
		app.rand_mag_dat[0] = (short)(wrand*5+wrand2);
		wrand = srnd(app) % 100;
		if(wrand < 50) { wrand = 0;}
		else if(wrand < 85) { wrand = 1; }
		else { wrand = 2; }
		// Because the offset is shared, the two values are equal only when both tiers match; they
		// then differ by one, with 0 becoming 1 and, for example, a second 8 becoming 7.
		app.rand_mag_dat[1] = (short)(wrand*5+wrand2);
		if(app.rand_mag_dat[0] == app.rand_mag_dat[1]) { 
			if(app.rand_mag_dat[1] == 0) { app.rand_mag_dat[1]++; }
			else { app.rand_mag_dat[1]--; }
		}
		app.limit_burst_efe[0] = null;
		app.limit_burst_efe[1] = null;
		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.non_tex_load_flg = false;
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;
		app.non_escape_flg = false;
		app.stat_msg_set = false;
		app.kiri_msg_draw_flg = false;
		app.llboss_death_flg = false;
		app.btl_tw_flg_set = false;
		app.btl_shokai_chart_flg = false;
		app.exp_up_item_use = app.exp_up_item_use2 = false;
		app.sp_up_item_use = app.sp_up_item_use2 = false;
		app.gold_up_item_use = app.gold_up_item_use2 = false;
		app.gold_up_item_use2 = false;
		app.btl_damage_flg = false;
		app.btl_fever_sel_flg = false; //スキル選択の時true
		app.btl_fever_mode_flg = false;
		app.kuishibari_on_flg = app.kuishibari_chk = false;
		app.miryou_kaisetu_flg = false;
		app.fast_pos_set_flg = false;
		app.btl_admob_flg = 0;
		// Resets the main character command state as the last step.
		btl_main_char_cmd_reset(app);
	}
	
	/// <summary>
	/// Appends one combatant at slot btl_chr_max and increments the player or enemy count by
	/// chr_flg (0 means player). The enemy model slot idx - btl_ply_max is only an enemy offset if
	/// all players were added before any enemy.
	/// </summary>
	private void btl_chr_make(GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int cnt = app.btl_chr_max;
		
		if (chr_flg == 0) {
			app.btl_ply_max++;
		} else {
			app.btl_emy_max++;
		}
		// Stats are raised to at least 1; def is only raised when it is exactly 0.
		if (agl <= 0) {
			agl = 1;
		}
		if (str <= 0) {
			str = 1;
		}
		if (def == 0) {
			def = 1;
		}
		if (vit <= 0) {
			vit = 1;
		}
		if (mnd <= 0) {
			mnd = 1;
		}
		if (mdef <= 0) {
			mdef = 1;
		}
		// Caps at 32000 so the short casts below cannot wrap, since short holds at most 32767.
		if (agl >= 32000) {
			agl = 32000;
		}
		if (str >= 32000) {
			str = 32000;
		}
		if (def >= 32000) {
			def = 32000;
		}
		if (vit >= 32000) {
			vit = 32000;
		}
		if (mnd >= 32000) {
			mnd = 32000;
		}
		if (mdef >= 32000) {
			mdef = 32000;
		}
		// HP stays in int and is capped at 99999999 instead of 32000.
		if (hpmax >= 99999999) {//最大値変更対応
			hpmax = 99999999;
		}
		if (hp >= 99999999) {//最大値変更対応
			hp = 99999999;
		}
		if (spmax >= 32000) {
			spmax = 32000;
		}
		if (sp >= 32000) {
			sp = 32000;
		}
		
		app.btl_chr_hp_max[cnt] = hpmax;
		app.btl_chr_hp[cnt] = hp;
		app.btl_chr_hp_write[cnt] = hp;
		app.btl_chr_sp_max[cnt] = spmax;
		app.btl_chr_sp[cnt] = sp;
		app.btl_chr_sp_write[cnt] = sp;
		app.btl_chr_str[cnt] = (short)str;
		app.btl_chr_str2[cnt] = (short)str2;
		app.btl_chr_def[cnt] = (short)def;
		app.btl_chr_vit[cnt] = (short)vit;
		app.btl_chr_mnd[cnt] = (short)mnd;
		app.btl_chr_mdef[cnt] = (short)mdef;
		app.btl_chr_agl[cnt] = (short)agl;
		// The keep arrays hold the clamped starting values of str, def, mnd, mdef and agl.
		app.btl_chr_str_keep[cnt] = app.btl_chr_str[cnt];
		app.btl_chr_def_keep[cnt] = app.btl_chr_def[cnt];
		app.btl_chr_mnd_keep[cnt] = app.btl_chr_mnd[cnt];
		app.btl_chr_mdef_keep[cnt] = app.btl_chr_mdef[cnt];
		app.btl_chr_agl_keep[cnt] = app.btl_chr_agl[cnt];
		app.btl_chr_size[cnt] = (short)size;
		app.btl_chr_area[cnt] = (short)area;
		app.btl_chr_lv[cnt] = (sbyte)lv;
		btl_chr_clear(app, cnt);
		app.btl_chr_stat[cnt] = (short)stat;
		// img packs the image number in the low byte and the colour in bits 8 to 15; 0x0105 gives
		// image 5 and colour 1, while a negative img gives image -1 and, through the
		// sign-extending shift, colour 255.
		app.btl_chr_img_no[cnt] = (short)((img < 0)? -1 :(img & 0xFF));
		app.btl_chr_col_no[cnt] = (short)((img >> 8) & 0xFF);
		// The model is only loaded for a non-negative image and while btl_short_cut_num is below
		// 16.
		if (img >= 0 && app.btl_short_cut_num < 16) {
			btl_emy_model_set(app, cnt, area, flg);
		}
		if (chr_flg != 0) {
			// Enemies index the 93-entry size tables by image number, so an enemy needs an image
			// number from 0 to 92.
			app.btl_chr_width[cnt] = btl_mon_size_tbl[app.btl_chr_img_no[cnt]][0];
			app.btl_chr_height[cnt] = btl_mon_size_tbl[app.btl_chr_img_no[cnt]][1];
			app.btl_chr_pos_ofsz[cnt] = 0.0f;
			if (btl_mon_model_size[app.btl_chr_img_no[cnt]] == 1) {
				// Category 1 adds 9 to area, 2, 4 and 6 add 18, 3 adds 27 and 8 adds 45; area here
				// is the parameter, and btl_chr_area was already stored above.
				area += -6 + 15;
			} else if ((btl_mon_model_size[app.btl_chr_img_no[cnt]] == 4) || (btl_mon_model_size[app.btl_chr_img_no[cnt]] == 6) || (btl_mon_model_size[app.btl_chr_img_no[cnt]] == 2)) {
				area += -6 + 24;
			} else if (btl_mon_model_size[app.btl_chr_img_no[cnt]] == 3) {
				area += -6 + 33;
			} else if (btl_mon_model_size[app.btl_chr_img_no[cnt]] == 8) {
				area += -6 + 51;
			}
		} else {
			app.btl_chr_width[cnt] = 70;
			app.btl_chr_height[cnt] = 114;
			app.btl_chr_pos_ofsz[cnt] = 0.0f;
			// For a player, area indexes btl_chr_area; the result selects a scr_hensu[1211 + n]
			// entry, which in turn offsets into scr_hensu from 961.
			app.btl_chr_bp_write[cnt] = app.scr_hensu[961 + app.scr_hensu[1211 + app.btl_chr_area[area]]];
			
		}
		// Incremented last, so every write above targets the slot being created.
		app.btl_chr_max++;
	}
	
	/// <summary>
	/// Returns 1 when the image and colour pair matches a boss_tex_chg_monster entry after
	/// unpacking it like img, else 0.
	/// </summary>
	private int btl_boss_tex_chg_emy_chk(GameLib app, int img_no, int col_no)
	{
		int cnt, max, buf1, col1;
		int ret = 0;
		
		//テクスチャ差し替えるモンスターの番号をチェック
		for (max = boss_tex_chg_monster.Length, cnt = 0; cnt < max; cnt++) {
			buf1 = (boss_tex_chg_monster[cnt] < 0)? -1 : boss_tex_chg_monster[cnt] & 0xFF;
			col1 = (boss_tex_chg_monster[cnt] >> 8) & 0xFF;
			if(buf1 == img_no && col1 == col_no) {
				ret = 1;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Walks kachin_tex_chg_monster in pairs and returns the variant stored beside the first
	/// matching key, or 0 when none match.
	/// </summary>
	private int btl_kachin_tex_chg_emy_chk(GameLib app, int img_no, int col_no) {
		int cnt, max, buf1, col1;
		int ret = 0;
		
		//テクスチャ差し替えるモンスターの番号をチェック
		for (max = kachin_tex_chg_monster.Length / 2, cnt = 0; cnt < max; cnt++) {
			buf1 = (kachin_tex_chg_monster[cnt * 2] < 0)? -1 : kachin_tex_chg_monster[cnt * 2] & 0xFF;
			col1 = (kachin_tex_chg_monster[cnt * 2] >> 8) & 0xFF;
			if(buf1 == img_no && col1 == col_no) {
				ret = kachin_tex_chg_monster[cnt * 2 + 1];
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Same pairwise lookup over taichou_tex_chg_monster, returning the matching variant or 0.
	/// </summary>
	private int btl_taichou_tex_chg_emy_chk(GameLib app, int img_no, int col_no) {
		int cnt, max, buf1, col1;
		int ret = 0;
		
		//テクスチャ差し替えるモンスターの番号をチェック
		for (max = taichou_tex_chg_monster.Length / 2, cnt = 0; cnt < max; cnt++) {
			buf1 = (taichou_tex_chg_monster[cnt * 2] < 0)? -1 : taichou_tex_chg_monster[cnt * 2] & 0xFF;
			col1 = (taichou_tex_chg_monster[cnt * 2] >> 8) & 0xFF;
			if(buf1 == img_no && col1 == col_no) {
				ret = taichou_tex_chg_monster[cnt * 2 + 1];
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Eleven animation names indexed by enemy action; btl_emy_model_set uses entry 0.
	/// </summary>
	string[] emy_anime_name_tbl = new string[11] {
		"Al02_living01",
		"Al02_death01",
		"Al02_avoid01",
		"Al02_damage01",
		"Al02_damage01",
		"Al02_damage01",
		"Al02_damage01",
		"Al02_reflect01",
		"Al02_reflect01",
		"Al02_reflect01",
		"Al02_reflect01"
	};

	
	/// <summary>
	/// Chooses the value passed as the third argument to btl_mon_fbx_road, the colour or a texture
	/// variant, by testing btl_chr_flg2 bits in order: 27, 31, 22 with a boss table match, 26, then
	/// the plain colour. The model is loaded for enemy slot idx - btl_ply_max at area - 6.
	/// </summary>
	private void btl_emy_model_set(GameLib app, int idx, int area, int flg)
	{
		int cnt;
		cnt = 0;
		
		// Bit 27 uses the kachin variant when one matches and falls back to 27.
		if ((app.btl_chr_flg2[idx] & (1 << 27)) != 0) {
			cnt = btl_kachin_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]);
			if(cnt != 0) {
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], cnt, idx - app.btl_ply_max, area - 6);
			} else {
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 27, idx - app.btl_ply_max, area - 6);
			}
		} else if ((app.btl_chr_flg2[idx] & (1 << 31)) != 0) {//５階壁テクスチャ差し替え
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 31, idx - app.btl_ply_max, area - 6);
		} else if ((app.btl_chr_flg2[idx] & (1 << 22)) != 0 && btl_boss_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]) != 0) {
			app.btl_chr_col[idx, 0] = 1.0f;
			app.btl_chr_col[idx, 1] = 1.0f;
			app.btl_chr_col[idx, 2] = 1.0f;
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 28, idx - app.btl_ply_max, area - 6);
		} else if ((app.btl_chr_flg2[idx] & (1 << 26)) != 0) {
			cnt = btl_taichou_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]);
			if(cnt != 0) {
				app.btl_chr_col[idx, 0] = 1.0f;
				app.btl_chr_col[idx, 1] = 1.0f;
				app.btl_chr_col[idx, 2] = 1.0f;
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], cnt, idx - app.btl_ply_max, area - 6);
			} else {
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], idx - app.btl_ply_max, area - 6);
			}
		} else {
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], idx - app.btl_ply_max, area - 6);
		}
		// Unless scr_hensu[478] is 169 or 171 or shadow_use_flg is set, loads "cha/S" into fbx
		// slot 126 plus the enemy offset and attaches it as "shadow" under object 8 plus that
		// offset.
		if (app.scr_hensu[478] != 169 && app.scr_hensu[478] != 171 && !app.shadow_use_flg) {
			GSYS.fbx_data_read(126 + (idx - app.btl_ply_max), "cha/S");
			GSYS.obj_parent_set(8 + (idx - app.btl_ply_max), 126 + (idx - app.btl_ply_max), "shadow");
		}
		// Applies the colour multipliers, reset above for some variants, with alpha 1.0.
		g3d_col_set_chr(app, app.btl_chr_area[idx], app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], 1.0f, 0);
		// When scr_hensu[478] is 184, places the particle effect "efe_wait444" at efe_pos divided
		// by 100 and records its object in lboss_gokou_id, which btl_init only clears when there
		// is no retry. The now_act_ply fields always point at object 8, whatever idx is.
		if (app.scr_hensu[478] == 184) {
			int game_obj_idx = (int)444;
			String efename = "efe_wait" + game_obj_idx;
			efe_pos_set(app, idx, 1);
			now_act_ply_obj_idx = (byte)(8);
			now_act_ply_obj = GSYS.cobj_data_obj[8];
			now_ply_motion_name = emy_anime_name_tbl[0];
			now_act_ply_pos = new Vector3((float)(app.efe_pos[0] / 100.0f), 0.4f, (float)(app.efe_pos[2] / 100.0f));
			now_act_ply_scale = new Vector3(app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
			efe_particle_set( game_obj_idx, (float)(app.efe_pos[0] / 100.0f), (float)(app.efe_pos[1] / 100.0f), (float)(app.efe_pos[2] / 100.0f), 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), efename );
			app.lboss_gokou_id = GameObject.Find( efename );
		}
		// Starts the animator at (srnd % 60)/60 seconds, between 0 and 59/60, so several enemies
		// do not animate in step.
		if(GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)] != null){
			Animator animator = GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].GetComponent<Animator>();
			animator.SetTime (srnd(app) % 60 / 60f);
		}
	}
	
	/// <summary>
	/// Needs btl_ply_max and btl_emy_max from completed btl_chr_make calls. A player's row is 0
	/// when the scr_hensu entry from 699 selected through scr_hensu[1211 + area] is 0, and 1
	/// otherwise.
	/// </summary>
	private void btl_chr_pos_set(GameLib app) {
		int cnt;
		for (cnt = 0; cnt < app.btl_ply_max; cnt++) {
			if (app.scr_hensu[699 + app.scr_hensu[1211 + app.btl_chr_area[cnt]]] == 0) {
				app.btl_chr_pos[cnt] = 0;
			} else {
				app.btl_chr_pos[cnt] = 1;
			}
		}
		for (cnt = 0; cnt < app.btl_emy_max; cnt++) {
			// Enemy rows come from area: up to 8 gives 0, 9 to 11 gives 1 and anything higher
			// gives 2, so area 10 gives row 1.
			if (app.btl_chr_area[cnt + app.btl_ply_max] <= 8) {
				app.btl_chr_pos[cnt + app.btl_ply_max] = 0;
			} else if (app.btl_chr_area[cnt + app.btl_ply_max] <= 11) {
				app.btl_chr_pos[cnt + app.btl_ply_max] = 1;
			} else {
				app.btl_chr_pos[cnt + app.btl_ply_max] = 2;
			}
		}
	}
}
