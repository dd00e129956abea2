/*
 * Runs scripted movement, random encounters, the area-name banner and owned-item lists, all by
 * reading and writing state on the GameLib passed to each method. Scripted moves use 16 slots,
 * where MoveChr[i] == -1 marks a free slot. view_scrl_ctrl drives the camera through the
 * pseudo-characters 201 and 200 and frees their slot with move_chr_kill. encounter_init must fill
 * the step counters scr_hensu[1253] and scr_hensu[1268] before encounter_chk counts them down, and
 * encounter_chk calls it again when the cycle ends. map_name_chk arms a banner phase,
 * map_name_ctrl advances it each frame, and map_name_draw renders it.
 */
using UnityEngine;

public partial class gameSystem
{
	
	// [scr_hensu[421] - 1] = { ワールドマップ上の x, y (升) }
	short[][] map_pos_tbl = { new short[]{ 0, 0 }, new short[]{ 10, 8 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 12, 8 } };	// 2 草原, 9 はじまりの町
	/// <summary>
	/// Indexed by scr_hensu[460]. A row whose first value is -1 skips the area lookup in
	/// map_savplace2_chk; any other row is read as pairs of (block number, area-name index).
	/// </summary>
	short[][] map_area_name_tbl = { new short[]{ -1 }, null, new short[]{ -1 }, null, null, null, null, null, null, new short[]{ -1 } };
	
	/// <summary>
	/// Read by encounter_init only when scr_hensu[460] &gt; 0, so row 0 is never used; the values
	/// are scaled there by cel_move_cnt and then by 8.
	/// </summary>
	sbyte[][] encount_hosuu_tbl = { new sbyte[]{ 24, 12 }, new sbyte[]{ 24, 12 }, new sbyte[]{ 24, 12 }, new sbyte[]{ 24, 12 } };	// [マップ] = { 周期の最小歩数, 出現する最小歩数 }
	
	
	/// <summary>
	/// True only while scr_msg_wait is 3 or mov_next_flg is set, and then either no scripted move
	/// is active or num is the player and the player holds a move slot.
	/// </summary>
	bool move_play_chk(GameLib app, int num) {
		if ((app.scr_msg_wait == 3) || (app.mov_next_flg)) {
			if ((app.move_act_flg == 0) || (((move_chr_chk(app, app.plyIdx) >= 0)) && (num == app.plyIdx))) {
				return (true);
			}
		}
		return (false);
	}

	/// <summary>
	/// Same gate as move_play_chk, but true when any scripted move is active or num itself holds a
	/// slot.
	/// </summary>
	bool move_char_chk(GameLib app, int num) {
		if ((app.scr_msg_wait == 3) || (app.mov_next_flg)) {
			if ((app.move_act_flg != 0) || (((move_chr_chk(app, num) >= 0)))) {
				return (true);
			}
		}
		return (false);
	}

	/// <summary>
	/// Frees all 16 slots and clears their per-slot progress, and drops any pending after-move
	/// event and NPC event request.
	/// </summary>
	void move_chr_init(GameLib app) {
		for (int i=0; i<16; i++) {
			app.MoveChr[i] = -1;
			app.move_pos_idx[i] = 0;
			app.move_pos_cnt[i] = 0;
			app.move_lop_flg[i] = 0;
			app.move_wait_time[i] = 0;
			app.move_alpha_spd[i] = 0;
		}
		app.move_act_flg = app.move_chr_cnt = 0;
		
		app.move_lop_chr = -1;
		app.move_aft_eve = -1;
		app.npc_eve_req = -1;
	}

	/// <summary>
	/// Returns -1 when num already holds a slot, when an id below 190 lacks bit 0 of gchr_flg, or
	/// when all 16 slots are taken. Ids 190 and up, such as the camera ids 200 and 201, skip the
	/// flag check.
	/// </summary>
	int move_chr_make_idx_get(GameLib app, int num) {
		int i = move_chr_chk(app, num);
		if (i == -1) {
			if (num < 190) {
				if ((app.gchr_flg[num] & 1) == 0) {
					return (-1);
				}
			}
			for (i=0; i<16; i++) {
				if (app.MoveChr[i] == -1) {
					app.MoveChr[i] = num; app.move_chr_cnt++;
					return (i);
				}
			}		
		}	
		return (-1);
	}

	/// <summary>
	/// Linear search that returns the first slot holding num, or -1.
	/// </summary>
	int move_chr_chk(GameLib app, int num) {
		for (int i=0; i<16; i++) {
			if (app.MoveChr[i] == num) {
				return (i);
			}
		}
		return (-1);
	}

	/// <summary>
	/// Frees every slot holding num and recounts move_chr_cnt from the slots still in use. For ids
	/// below 190 it restores the speed saved in move_chr_spd_mem and copies gchr_muki into
	/// gchr_move_muki. It ends warp walking for the player and turns a pending move_aft_eve for num
	/// into npc_eve_req.
	/// </summary>
	void move_chr_kill(GameLib app, int num) {
		// Zeroed here because the loop rebuilds the count from the occupied slots that remain.
		app.move_chr_cnt = 0;
		for (int i=0; i<16; i++) {
			if (app.MoveChr[i] == num) {
				if (num < 190) {
					if ((num == app.plyIdx) && (app.worpWalk != 0)) {
						app.worpWalk = 0;
					}
					if (app.move_aft_eve == num) {
						app.npc_eve_req = app.move_aft_eve;
						app.move_aft_eve = -1;
					}
					app.gchr_spd[num] = app.move_chr_spd_mem[i];
					app.gchr_move_muki[num] = app.gchr_muki[num];
				}
				app.MoveChr[i] = -1;
				app.move_pos_idx[i] = app.move_pos_cnt[i] = 0;	
				app.move_alpha_spd[i] = 0;
			} else if (app.MoveChr[i] != -1) {
				app.move_chr_cnt++;
			}
		}
		// When no slot is left in use, the global move state is cleared as well.
		if (app.move_chr_cnt == 0) {
			app.move_act_flg = 0;
			app.move_lop_chr = -1;
		}
	}

	/// <summary>
	/// Each frame, id 201 is tried first and then 200. In that order the camera steps toward the
	/// current target, counts down a wait, loads the next waypoint, restarts a looping path, or
	/// frees the slot.
	/// </summary>
	void view_scrl_ctrl(GameLib app) {
		if ((app.scr_msg_wait != 3) && (!app.mov_next_flg)) {
			return;
		}
		int view_x_spd;
		int view_y_spd;
		int view_x_spd_mem;
		int view_y_spd_mem;
		int move_no = 201;
		int chr_num = move_chr_chk(app, move_no);
		if (chr_num == -1) {
			chr_num = move_chr_chk(app, move_no = 200);
		}
		if (chr_num != -1) {
			if ((app.view_x != app.view_object_x) || (app.view_y != app.view_object_y)) {
				// Signed distance, then clamped to view_spd and given back its sign. Example:
				// view_x 100, target 130, view_spd 8 gives steps of 8, 8, 8, 6, reaching 130 on
				// the fourth frame.
				view_x_spd = view_x_spd_mem = (short)(app.view_object_x - app.view_x);
				view_y_spd = view_y_spd_mem = (short)(app.view_object_y - app.view_y);
				if (view_x_spd < 0) {
					view_x_spd *= -1;	
				}
				if (view_y_spd < 0) {
					view_y_spd *= -1;	
				}
				if (view_x_spd > app.view_spd) {
					view_x_spd = app.view_spd;
				}
				if (view_y_spd > app.view_spd) {
					view_y_spd = app.view_spd;
				}
				if (view_x_spd_mem < 0) {
					view_x_spd *= -1;	
				}
				if (view_y_spd_mem < 0) {
					view_y_spd *= -1;	
				}
				app.view_x += view_x_spd; app.view_y += view_y_spd;
			} else if (app.move_wait_time[chr_num] > 0) {
				app.move_wait_time[chr_num]--;
				// When scr_flg[136] is 2, any waypoint wait ends on the frame it is checked.
				if (app.scr_flg[136] == 2) {
					app.move_wait_time[chr_num] = 0;
				}
			} else if (app.move_pos_idx[chr_num] < app.move_pos_cnt[chr_num]) {
				int tmp_x = app.move_pos_x[chr_num][app.move_pos_idx[chr_num]];
				int tmp_y = app.move_pos_y[chr_num][app.move_pos_idx[chr_num]];
				// Only id 201 waypoints pass through gctrl_scroll_base_x_get and
				// gctrl_scroll_base_y_get with 60; id 200 waypoints are used as given.
				if (move_no == 201) {
					tmp_x = gctrl_scroll_base_x_get(app, tmp_x, 60);
					tmp_y = gctrl_scroll_base_y_get(app, tmp_y, 60);
				}
				app.view_object_x = tmp_x;
				app.view_object_y = tmp_y;
				// A nonzero jump entry puts the view on the target at once instead of scrolling.
				if (app.move_jmp[chr_num][app.move_pos_idx[chr_num]] != 0) {
					app.view_x = tmp_x; app.view_y = tmp_y;
				}
				app.view_spd = app.move_spd[chr_num][app.move_pos_idx[chr_num]];
				app.move_wait_time[chr_num] = app.move_wait[chr_num][app.move_pos_idx[chr_num]];
				app.move_pos_idx[chr_num]++;
				// Frees the slot on the same frame when the last waypoint needs no wait, no loop
				// and no further scrolling. Otherwise the final else branch frees it on a later
				// frame.
				if ((app.move_lop_flg[chr_num] == 0) && (app.move_wait_time[chr_num] == 0) && (app.move_pos_idx[chr_num] >= app.move_pos_cnt[chr_num]) && (app.view_x == app.view_object_x) && (app.view_y == app.view_object_y)) {
					move_chr_kill(app, move_no);
				}
			} else if (app.move_lop_flg[chr_num] != 0) {
				app.move_pos_idx[chr_num] = 0;
			} else {
				move_chr_kill(app, move_no);
			}
		}
	}

	/// <summary>
	/// worp_num is 1-based into map_pos_tbl, and the cell values are multiplied by 60. Example:
	/// worp_num 2 reads {10, 8} and stores 600 and 480. A value of zero or less leaves the position
	/// unchanged.
	/// </summary>
	void set_map_pos(GameLib app, int worp_num) {
		if (worp_num <= 0) {
			return;
		}
		app.scr_hensu[412] = (short)(map_pos_tbl[worp_num - 1][0] * 60);
		app.scr_hensu[413] = (short)(map_pos_tbl[worp_num - 1][1] * 60);
	}

	/// <summary>
	/// Sets scr_hensu[1253], the cycle length, and scr_hensu[1268], the steps before an encounter
	/// can fire, using one of three parameter sets: land (scr_flg[37] != 1), scr_flg[37] == 1, or a
	/// table row when scr_hensu[460] &gt; 0. A positive monster_lv_chk_sub result makes enc_rate
	/// negative, which lengthens all three values by 10% per level, up to 100%.
	/// </summary>
	void encounter_init(GameLib app) {
		int enc_min, enc_mix, enc_div, enc_rnd;
		int item_rate = 0, enc_rate = 0, enc_chr;
		app.encounter_init_flg = 0;
		if (app.enco_chk_flg == 1) {
			app.enco_chk_flg = 0;
		}

		if (app.scr_hensu[460] <= 0) {
			if (app.scr_flg[37] != 1) {
				enc_min = 25 + ((25 * item_rate) / 100);
				enc_mix = 19 + ((19 * item_rate) / 100);
				enc_div = 15;
				enc_chr = monster_lv_chk_sub(app, monster_group_get(app, (short)(app.gchr_x[app.plyIdx] / app.map_cel_size), (short)(app.gchr_y[app.plyIdx] / app.map_cel_size), 0));
				if (enc_chr > 0) {
					if (enc_chr > 10) {
						enc_chr = 10;
					}
					enc_rate = -(enc_chr * 10);
				}
				if (enc_rate > 100) {
					enc_rate = 100;
				}
				if (enc_rate != 9999) {
					if (enc_rate > 0) {
						enc_min = (enc_min * (100 - enc_rate)) / 100;
						enc_mix = (enc_mix * (100 - enc_rate)) / 100;
						enc_div = (enc_div * (100 - enc_rate)) / 100;
					} else if (enc_rate < 0) {
						enc_rate *= -1;
						enc_min = (enc_min * (100 + enc_rate)) / 100;
						enc_mix = (enc_mix * (100 + enc_rate)) / 100;
						enc_div = (enc_div * (100 + enc_rate)) / 100;
					}
					if (enc_div == 0) {
						enc_div = 1;
					}
				}
				// Example with level result 3: enc_rate becomes 30, so enc_min is 32, enc_mix is
				// 24 and enc_div is 19. The cycle is then 32 to 50 and the first encounter point
				// is drawn from 24 up to one below the cycle.
				app.scr_hensu[1253] = (short)(enc_min + (srnd(app)%enc_div));
				enc_rnd = ((srnd(app)%(app.scr_hensu[1253]-enc_mix)) + enc_mix);
				app.scr_hensu[1268] = (short)(enc_rnd * cel_move_cnt);
				// Scaled only after the draw above, because that draw needs the unscaled cycle
				// length.
				app.scr_hensu[1253] *= cel_move_cnt;
			} else {
				// The scr_flg[37] == 1 set, which encounter_chk treats as sea, uses a longer base
				// and guards the cycle against zero.
				enc_min = 50 + ((50 * item_rate) / 100);
				enc_mix = 20 + ((20 * item_rate) / 100);
				enc_div = 21;
				enc_chr = monster_lv_chk_sub(app, monster_group_get(app, (short)(app.gchr_x[app.plyIdx] / app.map_cel_size), (short)(app.gchr_y[app.plyIdx] / app.map_cel_size), 0));
				if (enc_chr > 0) {
					if (enc_chr > 10) {
						enc_chr = 10;
					}
					enc_rate = -(enc_chr * 10);
				}
				if (enc_rate > 100) {
					enc_rate = 100;
				}
				if (enc_rate != 9999) {
					if (enc_rate > 0) {
						enc_min = (enc_min * (100 - enc_rate)) / 100;
						enc_mix = (enc_mix * (100 - enc_rate)) / 100;
						enc_div = (enc_div * (100 - enc_rate)) / 100;
					} else if (enc_rate < 0) {
						enc_rate *= -1;
						enc_min = (enc_min * (100 + enc_rate)) / 100;
						enc_mix = (enc_mix * (100 + enc_rate)) / 100;
						enc_div = (enc_div * (100 + enc_rate)) / 100;
					}
					if (enc_div == 0) {
						enc_div = 1;
					}
				}
				app.scr_hensu[1253] = (short)(enc_min + (srnd(app)%enc_div));
				if (app.scr_hensu[1253] == 0) {
					app.scr_hensu[1253] = 1;
				}
				enc_rnd = ((srnd(app)%(app.scr_hensu[1253]-enc_mix)) + enc_mix);
				app.scr_hensu[1268] = (short)(enc_rnd * cel_move_cnt);
				app.scr_hensu[1253] *= cel_move_cnt;	
			}
		} else {
			// The row is chosen directly by scr_hensu[460], with a fixed spread of 19.
			enc_min = encount_hosuu_tbl[app.scr_hensu[460]][0] + ((encount_hosuu_tbl[app.scr_hensu[460]][0] * item_rate) / 100);
			enc_mix = encount_hosuu_tbl[app.scr_hensu[460]][1] + ((encount_hosuu_tbl[app.scr_hensu[460]][1] * item_rate) / 100);
			enc_div = 19;
			enc_chr = monster_lv_chk_sub(app, monster_group_get(app, (short)(app.gchr_x[app.plyIdx] / app.map_cel_size), (short)(app.gchr_y[app.plyIdx] / app.map_cel_size), 0));
			if (enc_chr > 0) {
				if (enc_chr > 10) {
					enc_chr = 10;
				}
				enc_rate = -(enc_chr * 10);
			}
			if (enc_rate > 100) {
				enc_rate = 100;
			}
			if (enc_rate != 9999) {
				if (enc_rate > 0) {
					enc_min = (enc_min * (100 - enc_rate)) / 100;
					enc_mix = (enc_mix * (100 - enc_rate)) / 100;
					enc_div = (enc_div * (100 - enc_rate)) / 100;
				} else if (enc_rate < 0) {
					enc_rate *= -1;
					enc_min = (enc_min * (100 + enc_rate)) / 100;
					enc_mix = (enc_mix * (100 + enc_rate)) / 100;
					enc_div = (enc_div * (100 + enc_rate)) / 100;
				}
				if (enc_div == 0) {
					enc_div = 1;
				}
			}
			app.scr_hensu[1253] = (short)(enc_min + (srnd(app)%enc_div));
			if (app.scr_hensu[1253] == 0) {
				app.scr_hensu[1253] = 1;
			}
			enc_rnd = ((srnd(app)%(app.scr_hensu[1253]-enc_mix)) + enc_mix);
			app.scr_hensu[1268] = (short)(enc_rnd * cel_move_cnt);
			app.scr_hensu[1253] *= cel_move_cnt;
		}
		// The extra factor of 8 matches the default ENCO_MAX that encounter_chk subtracts per
		// counted step. At the default rate, each step therefore uses one unit of the value before
		// scaling.
		app.scr_hensu[1268] *= 8;
		app.scr_hensu[1253] *= 8;
		// scr_hensu[471] is a grace count that encounter_chk uses up before it counts toward an
		// encounter again.
		app.scr_hensu[471] = 0;
	}

	/// <summary>
	/// Returns at once while scr_hensu[254] is nonzero. It works out a per-step drain ENCO_MAX and
	/// decides whether counting is blocked. It then counts steps into scr_flg[28] in areas without
	/// monsters, or against the encounter counters elsewhere, and picks a monster into
	/// scr_hensu[478] when the counter runs out. Finally it advances the timed counters by
	/// ok_dai_flg steps.
	/// </summary>
	void encounter_chk(GameLib app) {
		int mason_chk_x;
		int mason_chk_y;
		int rsw_map;
		int dungeon_enco_flg = 0;
		int mynhouse = 0;
		int fft;
		int enco_idx;
		int zen_kanker = 0;
		int zen_flg = app.scr_flg[37] == 1 ? 1 : 0;
		int ok_dai_flg = 1;
		int step_ok_flg = 0;
		int enco_hit_flg = 0;
		int x_mem, y_mem;
		int enco_mien = 0;
		int ENCO_MAX = 8;
		if (app.scr_hensu[254] != 0) {
			return;
		}

		if (app.scr_hensu[460] <= 0) {
			mason_chk_x = app.gchr_x[app.plyIdx] / 60;
			mason_chk_y = app.gchr_y[app.plyIdx] / 60;
			rsw_map = app.map_data_put[mason_chk_x][mason_chk_y] & 0xffff;
		}
		enco_idx = 0;

		// sys_save[54] == 1 halves the drain to 4 and == 3 doubles it to 16. Any other value keeps
		// 8.
		if (app.sys_save[54] == 1) {
			ENCO_MAX /= 2;
			if (ENCO_MAX == 0) {
				ENCO_MAX = 1;
			}
		} else if (app.sys_save[54] == 3) {
			ENCO_MAX *= 2;
		}

		// エンカウントマヨーゴ
		int mayose_group = monster_group_get(app, (short)(app.gchr_x[app.plyIdx] / app.map_cel_size), (short)(app.gchr_y[app.plyIdx] / app.map_cel_size), 0);
		// map_mayose_dat_tbl[group*2] gives an offset from scr_hensu[1396]. State 0 blocks
		// counting, 1 cancels every other encounter, 3 or 4 doubles the drain, and 2 has no
		// effect.
		if ((mayose_group != -1) && (map_mayose_dat_tbl[mayose_group*2] != -1)) {
			if (app.scr_hensu[1396 + map_mayose_dat_tbl[mayose_group*2]] != 2) {
				if (app.scr_hensu[1396 + map_mayose_dat_tbl[mayose_group*2]] == 0) {
					mynhouse = 1;
				} else if (app.scr_hensu[1396 + map_mayose_dat_tbl[mayose_group*2]] == 1) {
					zen_kanker = 1;
				} else if (app.scr_hensu[1396 + map_mayose_dat_tbl[mayose_group*2]] == 3) {
					ENCO_MAX *= 2;
				} else if (app.scr_hensu[1396 + map_mayose_dat_tbl[mayose_group*2]] == 4) {
					ENCO_MAX *= 2;
				}
			}
		}
		// Either condition also blocks counting, the same as state 0.
		if (app.scr_flg[93] != 0 || all_chr_soubi_chk(app, 224, 0) != 0) {
			mynhouse = 1;
		}
		if (enco_mien == 9999) {
			enco_mien = 1;
		} else {
			enco_mien = 0;
		}
		if ((mynhouse == 0) && (app.scr_msg_wait == 0) && (app.chr_mov_flg == 0) && (app.map_emy_flg != 0) && (app.scr_flg[37] != 2) && (app.scr_flg[37] != 5) && (enco_mien == 0)) {
			// Both coordinates changed, so the move counts as several steps below.
			if ((app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])) { // 斜めの遷移の場合
				step_ok_flg = 1;
			}
			app.enco_chk_flg = 1;
			// A match at the player's position sets dungeon_enco_flg to 1, which skips all
			// counting on this call; ok_dai_flg stays 1.
			enco_idx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			if (enco_idx >= 0) { // 仲間がいる
				dungeon_enco_flg = 1;
			}
			if (dungeon_enco_flg == 0) {
				mason_chk_x = app.gchr_x[app.plyIdx] / app.map_cel_size;
				mason_chk_y = app.gchr_y[app.plyIdx] / app.map_cel_size;
				// In an area without monsters on land, steps only add to scr_flg[28]. It is raised
				// while it is below 16, so it can pass 16 by up to fft - 1.
				if ((monster_group_get(app, mason_chk_x, mason_chk_y, 0) < 0) && (zen_flg == 0)) { // 出現しないエリア
					dungeon_enco_flg = 2;
					fft = 1; // 遷移数を含める
					if (step_ok_flg != 0) {
						// Example with cel_move_cnt 4: one step is 15 units. A move of +15 x and
						// -15 y gives 1 + 1 = 2 steps. A part-step delta that rounds to 0 still
						// counts as 1.
						x_mem = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt);
						if (x_mem < 0) {
							x_mem *= -1;
						} else if (x_mem == 0) {
							x_mem = 1;
						}
						y_mem = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
						if (y_mem < 0) {
							y_mem *= -1;
						} else if (y_mem == 0) {
							y_mem = 1;
						}
						fft = x_mem + y_mem;
					}
					if (app.scr_flg[28] < 16) {
						ok_dai_flg = 0; // 大遷移不可
						for (mason_chk_x = 0 ; mason_chk_x < fft; mason_chk_x++) {
							app.scr_flg[28]++;
							ok_dai_flg++; // 大遷移可
						}
					} else {
						ok_dai_flg = fft; // 大遷移可
					}
				}
				if (dungeon_enco_flg == 0) {
					// Entering a monster area clears the no-monster step tally.
					app.scr_flg[28] = 0;
					// Zeroing all three counters makes this same step fire: the loop sees 1268 ==
					// 0, flags an encounter, and the spent cycle calls encounter_init.
					if (soubi_kouka_chk(app, -1, 76) != 0) {
						app.scr_hensu[471] = 0; app.scr_hensu[1268] = 0; app.scr_hensu[1253] = 0;
					}
					// The grace count drops by one per step, or by two on a diagonal, and no
					// encounter counting happens while it is positive.
					if (app.scr_hensu[471] > 0) {
						app.scr_hensu[471]--;
						if (step_ok_flg != 0 && app.scr_hensu[471] > 0) {
							app.scr_hensu[471]--;
						}
					} else if (app.debBtlFlg == 0) { // 敵
						mason_chk_x = 0; mason_chk_y = 0;
						fft = 1; // 遷移数を含める
						if (step_ok_flg != 0) {
							x_mem = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt);
							if (x_mem < 0) {
								x_mem *= -1;
							} else if (x_mem == 0) {
								x_mem = 1;
							}
							y_mem = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
							if (y_mem < 0) {
								y_mem *= -1;
							} else if (y_mem == 0) {
								y_mem = 1;
							}
							fft = x_mem + y_mem;
						}

						ok_dai_flg = 0; // 大遷移不可
						// An encounter is flagged only when 1268 is already 0 at the start of a
						// step, and it is then set to -1 so the flag cannot repeat within the
						// cycle. Example: 1268 = 8 and drain 8 gives 0 after one step, then the
						// flag on the next step.
						for (mason_chk_x = 0 ; mason_chk_x < fft; mason_chk_x++) {
							ok_dai_flg++; // 大遷移可
							if (app.scr_hensu[1268] == 0) {
								mason_chk_y = 1;
							}
							if (app.scr_hensu[1268] >= 0) {
								if (app.scr_hensu[1268] == 0) {
									app.scr_hensu[1268] = -1;
								} else {
									app.scr_hensu[1268] -= (short)ENCO_MAX;
									if (app.scr_hensu[1268] < 0) {
										app.scr_hensu[1268] = 0;
									}
								}
							}
							app.scr_hensu[1253] -= (short)ENCO_MAX;
							// An exhausted cycle draws fresh counters and stops counting the rest
							// of this move.
							if (app.scr_hensu[1253] <= 0) {
								encounter_init(app);
								break;
							}
						}
						if (mason_chk_y != 0) {
							mason_chk_x = app.gchr_x[app.plyIdx] / app.map_cel_size;
							mason_chk_y = app.gchr_y[app.plyIdx] / app.map_cel_size;

							// -1 means no monster; a non-negative value is an entry picked at
							// random from the group's row in map_monster_group_tbl.
							app.scr_hensu[478] = -1;
							if (app.scr_flg[37] == 1) { // 海
								fft = sea_monster_group_get(app, mason_chk_x, mason_chk_y);
								enco_idx = srnd(app) % map_monster_group_tbl[fft].Length;
								app.scr_hensu[478] = map_monster_group_tbl[fft][enco_idx];
							} else if (monster_group_get(app, mason_chk_x, mason_chk_y, 0) >= 0) {
								fft = monster_group_get(app, mason_chk_x, mason_chk_y, 0);
								if (fft != -1) {
									enco_idx = srnd(app) % map_monster_group_tbl[fft].Length;
									app.scr_hensu[478] = map_monster_group_tbl[fft][enco_idx];
								}
							}
							// While scr_hensu[1255] is active, the encounter is cancelled when
							// monster_lv_chk returns 0 for the map's enemy data at this cell.
							if ((app.scr_hensu[1255] != 0 && monster_lv_chk(app, app.map_emy_data[mason_chk_x][mason_chk_y]) == 0) || all_chr_soubi_chk(app, 224, 0) != 0) {
								app.scr_hensu[478] = -1;
							}
							// scr_hensu[1269] toggles on each would-be encounter, so under state 1
							// only every second one goes ahead.
							if (zen_kanker != 0) {
								if (app.scr_hensu[1269] == 0) {
									app.scr_hensu[1269] = 1;
									app.scr_hensu[478] = -1;
								} else {
									app.scr_hensu[1269] = 0;
								}
							}
							// Starts the encounter effect and sound and resets the player's next
							// position. enco_hit_flg keeps the timers below from counting this
							// step.
							if (app.scr_hensu[478] >= 0) {
								efe_set(app, 22, 12, 0, 0, 0);
								app.map_effect_mode = 1;
								snd_req_sub(app, 30, 1);
								enco_hit_flg = 1;
								ply_next_pos_init(app);
							}
						}
					}
				}
			}
		}
		// ok_dai_flg is 1 unless the step counting above changed it, so blocked steps still
		// advance these counters by one.
		if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0) {
			Update_Counter(app, 1258, ok_dai_flg);
			if (app.scr_hensu[1255] > 0 && enco_hit_flg == 0) {
				app.scr_hensu[1255] -= (short)ok_dai_flg;
				// When the timer in scr_hensu[1255] expires, set_eat_data is called with (0, 24)
				// or (1, 999) depending on encount_off_mode, the mode is reset, and the encounter
				// counters are redrawn.
				if (app.scr_hensu[1255] <= 0) {
					if (app.encount_off_mode == 0) {
						set_eat_data(app, 0, 24);
					} else {
						set_eat_data(app, 1, 999);
					}
					app.scr_hensu[1255] = 0;
					app.encount_off_mode = 0;
					encounter_init(app);
				}
			}
			if (app.scr_hensu[1257] > 0 && enco_hit_flg == 0) {
				app.scr_hensu[1257] -= (short)ok_dai_flg;
				if (app.scr_hensu[1257] <= 0) {
					set_eat_data(app, 0, 41);
					app.scr_hensu[1257] = 0;
				}
			}
		}
	}



	/// <summary>
	/// Recomputes the area index. With scr_flg[71] at zero it only stores the index; otherwise it
	/// goes through map_name_chk, which may start the banner.
	/// </summary>
	void map_name_idx2_reset(GameLib app) {
		int area_num = app.scr_hensu[407];
		map_savplace2_chk(app);
		if (app.scr_flg[71] == 0) {
			app.map_name_idx2 = app.scr_hensu[407];
		} else {
			map_name_chk(app, app.scr_hensu[421], app.scr_hensu[407]);
		}
	}

	/// <summary>
	/// Resets scr_hensu[407] to 0, then looks up the block from map_stop_area_chk2 in the row's
	/// pairs. Example: the row {5, 3, 7, 4} and block 7 give area index 4.
	/// </summary>
	void map_savplace2_chk(GameLib app) {
		int block_num, temp_num;
		app.scr_hensu[407] = 0;
		if (map_area_name_tbl[app.scr_hensu[460]][0] != -1) {
			int mason_x, mason_y;

			mason_x = app.gchr_x[app.plyIdx];
			mason_y = app.gchr_y[app.plyIdx];
			block_num = map_stop_area_chk2(app,mason_x, mason_y);
			if (block_num != -1) {
				temp_num = map_area_name_tbl[app.scr_hensu[460]].Length / 2;
				for (mason_x = 0; mason_x < temp_num; mason_x++) {
					if (map_area_name_tbl[app.scr_hensu[460]][mason_x * 2] == block_num) {
						app.scr_hensu[407] = map_area_name_tbl[app.scr_hensu[460]][mason_x * 2 + 1];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A banner starts only when the map or area changed, neither map_name_cancel nor scr_flg[169]
	/// is set, idx &gt; 0 and idx2 &gt;= 0. In every other case the banner is stopped and both
	/// one-shot cancel flags are cleared.
	/// </summary>
	void map_name_chk(GameLib app, int idx, int idx2) {
		if ((app.map_name_idx != idx || app.map_name_idx2 != idx2) && app.map_name_cancel == 0 && app.scr_flg[169] == 0) {
			app.map_name_idx = idx; app.map_name_idx2 = idx2;
			if (idx > 0 && idx2 >= 0) {
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				app.map_name_x = 79;
				app.map_name_y = 150 + 56 + 20;
				app.map_name_pha = 1;
				app.map_name_cnt = 48;
				app.map_name_alpha = 0;
			} else {
				app.map_name_pha = 0;
			}
		} else {
			app.map_name_pha = 0;
			app.map_name_idx = idx; app.map_name_idx2 = idx2;
			app.map_name_cancel = 0;
			app.scr_flg[169] = 0;
		}
	}

	/// <summary>
	/// Phases are 1 appear, 2 hold and 3 remove. From a count of 48, the appear phase runs 15
	/// frames: width grows by 30 from 79 and is capped at 480 on the 14th frame, alpha rises by 10
	/// per frame to 100, and grey brightens by 18 per step. The hold phase lasts until the count
	/// drops below 14, and the remove phase until it goes below 0.
	/// </summary>
	void map_name_ctrl(GameLib app) {
		if (app.map_name_pha != 0 && app.eveChrCnt > 0) { // 地名描画
			// A positive scr_flg[71] delays the banner by that many frames.
			if (app.scr_flg[71] > 0) {
				app.scr_flg[71]--; return;
			}
			int col_r, col_g, col_b;
			if (app.map_name_pha == 1) { // 出現
				if (app.map_name_cnt < 34) {
					app.map_name_x = app.map_name_pos_x;
					app.map_name_pha = 2;
					app.map_disp_col = 0xffffff;
					app.map_disp_col_time = 14;
					app.map_name_alpha = 100;
				} else {
					app.map_name_x += 30;
					if (app.map_name_x > app.map_name_pos_x) {
						app.map_name_x = app.map_name_pos_x;
					}
					app.map_name_cnt--;
					int col = 18 * app.map_disp_col_time;
					col_b = col_g = col_r = col;
					app.map_disp_col = (col_r << 16) | (col_g << 8) | col_b;
					app.map_disp_col_time++;
					app.map_name_alpha += 10;
					if (app.map_name_alpha > 100) {
						app.map_name_alpha = 100;
					}
				}
			} else if (app.map_name_pha == 2) { // 停止
				if (app.map_name_cnt < 14) {
					app.map_name_pha = 3;
				} else {
					app.map_name_cnt--;
				}
			} else if (app.map_name_pha == 3) { // 消去
				if (app.map_name_cnt < 0) {
					app.map_name_pha = 0;
					app.map_disp_col = 0;
				} else {
					app.map_name_x -= 30;
					app.map_name_cnt--;
					int col = 18 * app.map_disp_col_time;
					col_b = col_g = col_r = col;
					app.map_disp_col = (col_r << 16) | (col_g << 8) | col_b;
					app.map_disp_col_time--;
					if (app.map_name_cnt < 10) {
						app.map_name_alpha -= 10;
						if (app.map_name_alpha < 0) {
							app.map_name_alpha = 0;
						}
					}
				}
			}
			if (app.map_name_pha != 0) {
				map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y, app.map_name_idx2);
				app.map_rewrite_flg = 1;
			}
		} else {
			// While no banner is showing, the area is rechecked each frame so that entering a new
			// area starts one.
			if (!Scr_lock_chk(app)) {
				if (app.worpFlg == 0 || app.worpFlg >= 3) {
					int area_num = app.scr_hensu[407];
					map_savplace2_chk(app);
					if ((app.map_name_idx != app.scr_hensu[421]) || (area_num != app.scr_hensu[407])) {
						map_name_chk(app, app.scr_hensu[421], app.scr_hensu[407]);
					}
				}
			}
		}
	}
// 地名描画
	void map_name_draw(GameLib app, int idx, int x, int x2, int y, int idx2) {
		// Screenshot timers suppress drawing entirely.
		if (screen_shot_timer > 0 || screen_shot_timer2 > 0) return;
		__setColor(app, 0xffffff); // 白
		// x is the full line width, so each half extends x/2 left or right of the centre at 480.
		// Alpha 0 to 100 is mapped to 0 to 255 in the top byte.
		fillRectRGB(480 - (x >> 1), y, x >> 1, 2, 0xffffff | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		fillRectRGB(480            , y, x >> 1, 2, 0xffffff | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		fillRectRGB(480 - (x >> 1), y + 32 + 4, x >> 1, 2, 0xffffff | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		fillRectRGB(480            , y + 32 + 4, x >> 1, 2, 0xffffff | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		__setColor(app, 0); // 黒
		fillRectRGB(480 - (x >> 1), y + 2        , x >> 1, 2, 0x000000 | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		fillRectRGB(480            , y + 2        , x >> 1, 2, 0x000000 | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		fillRectRGB(480 - (x >> 1), y + 32 + 2 + 4, x >> 1, 2, 0x000000 | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		fillRectRGB(480            , y + 32 + 2 + 4, x >> 1, 2, 0x000000 | ((((255 * app.map_name_alpha/100)&0xff) << 24)), 0, 1);
		if (app.map_name_cnt >= 1) {
			__setColor(app, app.map_disp_col);
			setHutiColor(app, 0);
			int len, i;
			string c;
			string str = map_str[idx] + " " + map_str_sub[idx][idx2];
			// Until the colour timer reaches 14, characters are drawn in pairs from both ends and
			// spread out from 480 by time/14. Example: a 4-character name at time 7 puts the first
			// character 18 pixels left of centre, and 36 pixels at full spread.
			if (app.map_disp_col_time < 14) {
				len = str.Length;
				for (i=0; i<len>>1; i++) {
					c = str.Substring(i, 1);
					drawString_sub(app, c, 480 + (i*24 - (len-1)*12) * app.map_disp_col_time / 14, 150 + 56 + 20 + 8, 5);
					c = str.Substring(len - i-1, 1);
					drawString_sub(app, c, 480 + ((len-i-1)*24 - (len-1)*12) * app.map_disp_col_time / 14, 150 + 56 + 20 + 8, 5);
				}
				if ((len & 1) != 0) {
					c = str.Substring(len>>1, 1);
					drawString_sub(app, c, 480, 150 + 56 + 20 + 8, 5);
				}
			} else {
				drawString_sub(app, str, 480, 150 + 56 + 20 + 8, 5);
			}
		}
	}
	/// <summary>
	/// Frees slot 0 and slots 12 through 16, which include both slots that map_chr_img_set loads.
	/// </summary>
	void map_chr_img_free(GameLib app) {
		image_delete(app, 0);
		image_delete(app, 12);
		image_delete(app, 13);
		image_delete(app, 14);
		image_delete(app, 15);
		image_delete(app, 16);
	}

	void map_chr_img_set(GameLib app, int map_num) {
		image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);
		image_ptn_set_name_png(app, "set1", 12, null, -1, 20, 120);
	}




	/// <summary>
	/// Builds the list at scr_hensu[1499] onward, with its count in scr_hensu[1498]. Owned items 0
	/// to 304 are added only if item_dat_tbl has bit 4, 5 or 7 set, followed by the 57 flags at
	/// scr_flg[600] as ids 305 to 361.
	/// </summary>
	void have_item_list_init(GameLib app) {
		app.scr_hensu[1498] = 0;
		int item_idx = 0;
		int i;
		for (i=0; i<305; i++) {
			if (app.scr_flg[720 + i] != 0 && (item_dat_tbl[i][0] & ((1 << 4) | (1 << 5) | (1 << 7))) != 0) {
				app.scr_hensu[1499 + item_idx] = (short)i;
				app.scr_hensu[1498]++;
				item_idx++;
			}
		}
		for (i=0; i<57; i++) {
			if (app.scr_flg[600 + i] != 0) {
				app.scr_hensu[1499 + item_idx] = (short)(i + 305);
				app.scr_hensu[1498]++;
				item_idx++;
			}
		}
	}

	/// <summary>
	/// Linear membership test over the current count; returns 1 if found, else 0.
	/// </summary>
	int have_item_list_chk(GameLib app, int item_no) {
		int i;
		int ret = 0;
		for (i=0; i<app.scr_hensu[1498]; i++) {
			if (app.scr_hensu[1499 + i] == item_no) {
				ret = 1;
				break;
			}
		}
		return (ret);
	}

	/// <summary>
	/// Appends without checking for an existing entry; nothing is added once 450 entries are
	/// stored.
	/// </summary>
	void have_item_list_add(GameLib app, int item_no) {
		if (app.scr_hensu[1498] < 450) {
			int now_max = app.scr_hensu[1498];
			app.scr_hensu[1499 + now_max] = (short)item_no;
			app.scr_hensu[1498]++;
		}
	}

	/// <summary>
	/// Compacts the list in order, keeping only ids whose ownership flag is still positive. Ids
	/// below 305 read scr_flg[720 + id] and the rest read scr_flg[600 + id - 305].
	/// </summary>
	void have_item_list_reset(GameLib app) {
		short[] no_get_tmp = new short[450];
		int item_idx, idx = 0;
		int chk_flg;
		for (item_idx=0;item_idx<app.scr_hensu[1498];item_idx++){
			if (app.scr_hensu[1499 + item_idx] < 305) {
				chk_flg = app.scr_flg[720 + app.scr_hensu[1499 + item_idx]];
			} else {
				chk_flg = app.scr_flg[600 + (app.scr_hensu[1499 + item_idx] - 305)];
			}
			if (chk_flg > 0) {
				no_get_tmp[idx] = app.scr_hensu[1499 + item_idx];
				idx++;
			}
		}
		for (item_idx = 0; item_idx < idx; item_idx++) {
			app.scr_hensu[1499 + item_idx] = no_get_tmp[item_idx];
		}
		app.scr_hensu[1498] = (short)idx;
	}

	/// <summary>
	/// Fills have_item_list for one group. Group 0 covers ids 0 to 99, group 3 ids 228 to 304, and
	/// group 4 ids 305 to 361. Group 1 lists weapon slots, and any other group uses the id range
	/// from item_base_tbl[grp] up to item_base_tbl[grp + 1].
	/// </summary>
	void item_list_make(GameLib app, int item_grp) {
		app.have_item_list_max = 0;
		int i;
		int item_first, item_last;
		if (item_grp == 0) {
			for (i=0; i<100; i++) {
				if (app.scr_flg[720 + i] > 0) {
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		} else if (item_grp == 4) {
			for (i=0; i<57; i++) {
				if (app.scr_flg[600 + i] != 0) {
					app.have_item_list[app.have_item_list_max++] = (short)(i + 305);
				}
			}
		} else if (item_grp == 3) {
			for (i=228; i<305; i++) {
				if (app.scr_flg[720 + i] > 0) {
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		} else if (item_grp == 1) {
			// Non-empty weapon slot numbers are gathered in shop_item_list and sorted there. Each
			// slot's low byte plus 100 becomes the listed id, and its price is set to 0.
			for (i=0; i<get_now_wep_have_max(app); i++) {
				if (app.scr_hensu[1860 + i] != -1) {
					app.shop_item_list[app.have_item_list_max++] = (short)i;
				}
			}
			wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
			for (i=0; i<app.have_item_list_max; i++) {
				app.have_item_list[i] = (short)((app.scr_hensu[1860 + app.shop_item_list[i]] & 0xff) + 100);
				app.shop_price_list[i] = 0;
			}
		} else {
			item_first = item_base_tbl[item_grp];
			item_last = item_base_tbl[item_grp + 1];
			for (i=item_first; i<item_last; i++) {
				if (app.scr_flg[720 + i] != 0) {
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
			}
		}
	}

}
