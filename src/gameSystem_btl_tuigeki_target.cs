using UnityEngine;

public partial class gameSystem {

	/* Variables */

	/* Methods */
	/*--------------------------------------------------------------------------
	 * Resets the status effects of a battle character.
	 * Parameters:
	 *   app - The game state.
	 *   idx - Battle character index.
	 *   flg - Bitmask of status effects to reset.
	 *--------------------------------------------------------------------------*/
	private void btl_statu_reset(GameLib app, int idx, int flg) {
		// Mode 1 clears the flg bits from the status word. Each branch below zeroes the counter
		// slot that belongs to one bit.
		btl_stat_flg_set(app, idx, flg, 1);

		if ((flg & SYS_KEY_BUTTON_OFF) != 0) {
			stat_counter_set(app, idx, 1, 0, 0);
		}

		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0) {
			stat_counter_set(app, idx, 2, 0, 0);
		}

		if ((flg & 1<<12) != 0) {
			stat_counter_set(app, idx, 6, 0, 0);
		}

		if ((flg & 1<<13) != 0) {
			/* Restore the player's animation speed */
			if (idx < app.btl_ply_max) {
				// Both player slots, at area and area + 3, get their speed back as 1.5 *
				// ply_speed.
				Animator p_anim0 = GSYS.cobj_data_obj[
					app.scr_hensu[1211 + app.btl_chr_area[idx]]
				].GetComponent<Animator>();
				p_anim0.speed = 1.5f * ply_speed;
				
				Animator p_anim1 = GSYS.cobj_data_obj[
					app.scr_hensu[1211 + app.btl_chr_area[idx] + 3]
				].GetComponent<Animator>();
				p_anim1.speed = 1.5f * ply_speed;
			}
			
			stat_counter_set(app, idx, 32, 0, 0);
		}

		if ((flg & 1<<11) != 0) {
			stat_counter_set(app, idx, 4, 0, 0);
		}

		if ((flg & 1<<15) != 0) {
			stat_counter_set(app, idx, 5, 0, 0);
		}

		/* Agility bonus */
		if ((flg & 17) != 0) {
			app.btl_chr_add_agl[idx] = 0;
		}

		/* Power bonus */
		if ((flg & 34) != 0) {
			app.btl_chr_add_str[idx] = 0;
		}

		/* Defense bonus */
		if ((flg & ((1<<2) | (1<<6))) != 0) {
			app.btl_chr_add_def[idx] = 0;
		}

		/* Spirit bonus */
		if ((flg & ((1<<3) | (1<<7))) != 0) {
			app.btl_chr_add_mnd[idx] = 0;
		}
	}

	/*--------------------------------------------------------------------------
	 * Checks for (and acts on) a battle counter-attack.
	 * Parameters:
	 *   app - The game state.
	 *   idx - Attacker character index.
	 *--------------------------------------------------------------------------*/
	private void btl_tuigeki_chk(GameLib app, int idx) {
		int i;
		int counter_atk_chance;
		
		/* Attack back if conditions are met */
		if (app.btl_chr_hp[idx] > 0 && (app.other_flg & 16) == 0 &&
			/* Counterattack passive (or equipment that has it) */
			((app.btl_chr_flg[idx] & 1<<11) != 0 || soubi_kouka_chk_sub(app, idx, 77, 1) != 0 ||
			/* Weapon based chance for players */
			(idx < app.btl_ply_max && srnd(app) % 100 < get_wep_param_chk(app,
				app.scr_hensu[1855 + app.scr_hensu[1211 + app.btl_chr_area[idx]]], 19) +
				get_wep_param_chk(app, app.scr_hensu[1855 + app.scr_hensu[1211 + app.btl_chr_area[idx] + 3]],
					19)) ||
			((app.btl_chr_stat[idx] & (1<<16)) != 0 || (app.btl_chr_flg[idx] & 1<<20) != 0))) {
			// other_flg bit 3 (value 8) is set once a counter starts and is cleared again at the
			// retaliation step below. Until then a second counter cannot begin.
			if ((app.other_flg & 8) == 0 && btl_vector_flg_chk(app, idx) == 0 &&
				btl_stat_chk(app, idx, (1<<13) | (1<<10) | (1<<8)) == 0) {
				
				/* Initialize combo counter */
				app.skl_combo_num =
				app.skl_combo_draw_num =
				app.skl_combo_draw_num_sub = 0;
				
				/* Reset sustained damage */
				app.btl_total_dam2 = 0;
				
				/* Move to damage calculation and display phase */
				app.btl_pha = 4;
				
				/* Set that Counter has already been played */
				app.other_flg |= 1<<3;
				
				// keep_Target is read back by the retaliation step, which then makes it -1, so the
				// saved target is used at most once.
				app.keep_Target = app.Attack_Target;
				
				app.btl_act_chr_idx = app.Attack_Target;
				
				app.btl_com_dat = 1;
				app.moji_time = 12;

				if (atk_hani_chg_soubi_chk(app, idx, 1) != 0) {
					/* Damage for all enemies */
					for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
						// Every enemy flag is cleared first, so enemies outside the range stay
						// false. The effect loop below reads these flags.
						app.nor_atk_hit_flg[i] = false;
						
						if (zen_tag_chk(app, i) != 0) {
							atk_hit_chk(app, idx, i, 1);
							app.nor_atk_hit_flg[i] = app.attack_hit_flg;
						}
					}
				} else if (atk_hani_chg_soubi_chk(app, idx, 0) != 0) {
					/* Damage for enemy row */
					for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
						app.nor_atk_hit_flg[i] = false;
						
						if ((app.btl_chr_area[app.btl_act_que_tbl[0]] - 6) % 3 ==
							(app.btl_chr_area[i] - 6) % 3 && zen_tag_chk(app, i) != 0) {
							atk_hit_chk(app, idx, i, 1);
							app.nor_atk_hit_flg[i] = app.attack_hit_flg;
						}
					}
				} else if (atk_hani_chg_soubi_chk(app,idx, 2) != 0) {
					/* Damage for enemy column */
					for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
						app.nor_atk_hit_flg[i] = false;
						
						/* Check for same column */
						if (app.btl_chr_pos[i] == app.btl_chr_pos[app.btl_act_que_tbl[0]] &&
							zen_tag_chk(app,i) != 0) {
							atk_hit_chk(app, idx, i, 1);
							app.nor_atk_hit_flg[i] = app.attack_hit_flg;
						}
					}
				} else {
					/* Normal attack damage */
					atk_hit_chk(app, idx, app.btl_act_que_tbl[0], 1);
					app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
				}

				/* Set the attack animation timer so that
				 * the animation is displayed */
				app.btlaniTime = app.startbtlaniTime = 30;
				app.atk_btl_wait = 10;

				// Auto battle shortens the animation to 6 and removes the wait.
				if (app.btl_auto_flg) {
					app.btlaniTime = 6;
					app.atk_btl_wait = 0;
				}

				/* Player counter */
				if (idx < app.btl_ply_max) {
					app.btl_chr_flg[idx] |= 1<<1;
					
					/* Counter effect ID */
					app.btl_effect = 13;

					if (atk_hani_chg_soubi_chk(app, idx, -1) != 0) {
						/* Effects for all enemies */
						i = 0;
						for (int j = app.btl_ply_max; j < app.btl_chr_max; j++) {
							if (app.nor_atk_hit_flg[j]) {
								app.battle_efe_idx = (short)
								btl_nor_atk_efe_set(
									app, idx, j + 1, 0, Vector3.zero, i);
								
								i++;
							}
						}
					} else {
						/* Effect on main enemy */
						app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx,
							app.btl_act_que_tbl[0] + 1, 0, Vector3.zero, 0);
					}

					renkei_set(app, btl_area_chr_get(app,
						app.btl_chr_area[idx] + 3),
							app.btl_act_que_tbl[0], 1, idx);
					
					// This is written again after renkei_set, so the queue head's flag holds
					// attack_hit_flg as it stands after that call.
					app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
					
					app.btl_keep_sp = app.btl_chr_sp_write[idx];
					
					string msg = string.Format("{0}たちの",
						get_chr_name(app, app.scr_hensu[1211 + app.btl_chr_area[idx]]));
					btl_msg_log_set(app, msg, "カウンター！", 40);
					
					app.act_chr_idx = (short)idx;
					app.non_pos_reset_flg = false;

					i = cobj_ani_type[
						app.scr_hensu[1211 + app.btl_chr_area[idx]]];
					
					btl_animation_req2(app,
						app.scr_hensu[1211 + app.btl_chr_area[idx]],
							5, 0.0f, 0, 0);
				} else { /* Enemy counter */
					app.btl_effect = 20;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~(1 << 1);
					
					app.btlemyTime = 4;
					if (app.btl_auto_flg) {
						app.btlemyTime = 2;
					}
					
					app.battle_efe_idx =
						(short)btl_nor_atk_efe_set(app, idx,
							app.btl_act_que_tbl[0] + 1, 0, Vector3.zero, 0);

					string msg = string.Format("{0}の",
						emy_name_get(app, idx));
					
					btl_msg_log_set(app, msg, "カウンター！", 40);
					
					app.act_chr_idx = (short)idx;
				}

				app.btl_counter_use_idx = (short)idx;
				// Returning here means a counter and a retaliation never both start in one call.
				return;
			}
		}

		/* Check for retaliation */
		if ((app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 1<<17) != 0) &&
			(app.other_flg & 48) == 0 &&
			/* Random chance for the retaliation */
			srnd(app) % 100 < datk_rand_get(app,
				app.btl_act_que_tbl[0])) {
			
			/* Get the number of living enemy characters */
			counter_atk_chance = living_chr_get(app, 1);
			
			// The count starts as the number of living enemies. Each enemy with
			// kibako_open_chr_flg set removes one. Enemies with btl_emy_no 163 to 168 remove one
			// only when their agility is 0.
			if (app.kibako_open_flg) {
				for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
					if (app.kibako_open_chr_flg[i - app.btl_ply_max]) {
						if (app.btl_emy_no[i - app.btl_ply_max] >= 163
							&& app.btl_emy_no[i - app.btl_ply_max] < 169) {
							if (app.btl_chr_agl[i] == 0) {
								counter_atk_chance--;
							}
						} else {
							counter_atk_chance--;
						}
					}
				}
			}
			
			// With nothing left in the count, the retaliation does not start and no state changes.
			if (counter_atk_chance != 0) {
				if (app.tuigeki_tag_keep_idx != 0) {
					// The kept targets are faded and their Y scale doubled. With none kept, only
					// idx is treated, and the count is then reset to 0 for the next use.
					for (i = 0; i < app.tuigeki_tag_keep_idx; i++) {
						btl_chr_alpha_req_set(app, app.tuigeki_tag_keep[i],
							0, 42, 0);
						btl_chr_scale_req_set2(app, app.tuigeki_tag_keep[i], 0.0f,
							app.btl_chr_scale[app.tuigeki_tag_keep[i], 1] * 2.0f,
							app.btl_chr_scale[app.tuigeki_tag_keep[i], 2], 42,
								0);
					}
				} else {
					btl_chr_alpha_req_set(app, idx, 0, 42, 0);
					btl_chr_scale_req_set2(app, idx, 0.0f,
						app.btl_chr_scale[idx, 1] * 2.0f,
						app.btl_chr_scale[idx, 2], 42, 0);
				}

				app.tuigeki_tag_keep_idx = 0;
				app.btl_chr_flg3[idx] |= 32;

				// Per-character damage, overkill and link data start from zero for the
				// retaliation.
				for (i = 0; i < app.btl_chr_max; i++) {
					app.dam_keep_tbl[i] = 0;
					app.over_kill_num[i] = 0;
					app.renkei_atk_chr_idx[i] = 0;
					
					app.btl_chr_flg2[i] &= ~(1<<19);
				}

				app.other_flg |= 32;
				app.other_flg &= ~(1<<3);
				
				app.atk_tuigeki_flg = false;

				/* Reset attack target */
				if (app.keep_Target != -1) {
					// idx becomes the target saved by the counter branch, so the checks below test
					// that character.
					idx = app.keep_Target;
				}

				app.atk_btl_wait = app.damage_wait = 0;
				app.keep_Target = -1;

				i = idx;
				if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 1<<17) != 0) {
					item_kouka_msg_set(app, app.kouka_hatudou_soubi, 0);
					/* Player chosen target */
					if (idx < app.btl_ply_max) {
						fast_tag_set(app, 0);
						app.Attack_Target = (short)app.selUse;
						btl_attack_dat_set(app);
						app.Attack_Target =
							(short)nor_atk_tag_set(app, app.btl_act_que_tbl[0],
								app.Attack_Target);
					} else { /* Enemy choose target */
						fast_tag_set(app, 1);
						// Enemy selUse is relative to the enemy block, so btl_ply_max is added to
						// get a battle index.
						app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
						app.koudou_nyuuryoku_idx = 0;
						app.selBtl = 4;
						
						btl_main_char_cmd_keep(app, app.btl_act_que_tbl[0], app.selBtl,
							0, app.selUse + app.btl_ply_max);
						
						app.selBtl = 7;
						
						btl_main_char_cmd_keep(app, app.btl_act_que_tbl[0], app.selBtl,
							0, app.selUse + app.btl_ply_max);
						
						if (app.selBtl == 7) {
							app.bcombo_ply_flg = true;
							app.bcombo_num_idx = 0;
							app.bcombo_num_max = 1;
							app.tuigeki_set_flg = true;
						}

						btl_attack_dat_set(app);
						app.Attack_Target =
							(short)nor_atk_tag_set(app, app.btl_act_que_tbl[0],
								app.Attack_Target);
					}
				}
			}
		}
	}

	/*--------------------------------------------------------------------------
	 * Create a damage target based on one target.
	 * Parameters:
	 *  app - The game state.
	 *  idx - Target character.
	 * Returns:
	 *  The index of the target selected.
	 *--------------------------------------------------------------------------*/
	private short btl_target_set(GameLib app, int idx) {
		return btl_target_set_sub(app, idx, 0);
	}
	
	/*--------------------------------------------------------------------------
	 * Create a damage target based on one target.
	 * Parameters:
	 *  app  - The game state.
	 *  idx  - Target character.
	 *  mode - Nonzero to show the reflection effect.
	 * Returns:
	 *  The index of the target selected.
	 *--------------------------------------------------------------------------*/
	private short btl_target_set_sub(GameLib app, int idx, int mode) {
		int i, prev_idx;
		bool reflection = false;

		// emy_attack_flg is set when a player aims at an enemy. btl_target_reset clears it except
		// in phase 5.
		if (idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			app.emy_attack_flg = true;
		}

		// Uses the first free (-1) slot of the 3000-entry table and then stops. If every slot is
		// taken, nothing is recorded and idx is returned unchanged.
		for (i = 0; i < 3000; i++) {
			/* Free slot found */
			if (app.btl_tag_set_tbl[i] == -1) {
				/* Reflection */
				if (app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != 22) {
					if (idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0] &&
						(app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1) &&
						(app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] < 10)) {
						prev_idx = idx;
					}

					// The acting character never reflects its own hit, and phases 6, 7 and
					// 22 skip reflection entirely. After a reflection the stored and
					// returned target is the attacker.
					if (idx != app.btl_act_que_tbl[0] &&
						reflect_chk(app, idx) != 0) {
						/* Show reflection effect */
						if (mode != 0) {
							efe_pos_set(app, idx, 0);
						
							if (idx < app.btl_ply_max) {
								effect_request(438, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0,
									btl_efe_size_get(app, idx),
									tag_pos_vec_get(app, idx),
									tag_pos_vec_get(app, idx), 0);
							} else {
								effect_request(439, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0,
									btl_efe_size_get(app, idx),
									tag_pos_vec_get(app, idx),
									tag_pos_vec_get(app, idx), 0);
							}
						}
					
						/* Indicate that the target reflected */
						app.btl_ref_draw_time[idx] = 6;
						
						/* The attacker becomes the target */
						idx = app.btl_act_que_tbl[0];
						// This grows by 10 per reflection and is cleared by btl_target_reset.
						app.reflect_cnt += 10;
						reflection = true;
					}
				}

				app.btl_tag_set_tbl[i] = (short)idx;
				
				// tag_set_idx_max stays one past the highest slot used, so filling slot 4 makes it
				// 5. btl_target_reset sets it back to 0.
				if (app.tag_set_idx_max < i + 1) {
					app.tag_set_idx_max = (short)(i + 1);
				}

				/* Set new top target */
				if (app.top_tag_idx == -1 ||
					(app.btl_chr_area[idx] - 6) % 3 < (app.btl_chr_area[app.top_tag_idx] - 6) % 3) {
					app.top_tag_idx = (sbyte)idx;
				}
				
				/* Also target the character in the area behind */
				if (!reflection && btl_target_mode(app, idx, app.skillIdxSta) == 1 &&
					app.btl_chr_area[idx] < 3 && app.scr_hensu[1211 + app.btl_chr_area[idx] + 3] != -1) {
					btl_target_set_sub(app, btl_area_chr_get(app, app.btl_chr_area[idx] + 3), mode);
				}

				break;
			}
		}

		return (short)idx;
	}

	/*--------------------------------------------------------------------------
	 * Reset the targeting cache.
	 * Parameters:
	 *  app - The game state.
	 *--------------------------------------------------------------------------*/
	private void btl_target_reset(GameLib app) {
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;

		if (app.btl_pha != 5) {
			app.emy_attack_flg = false;
		}

		for (int i = 0; i < 3000; i++) {
			app.btl_tag_set_tbl[i] = -1;
		}

		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}

	/*--------------------------------------------------------------------------
	 * Select skill targets.
	 * Parameters:
	 *  app - The game state.
	 *  idx - Character index.
	 *  tag - Skill target code.
	 * Note: Calls skl_target_set_sub with mode parameter set to 0.
	 *--------------------------------------------------------------------------*/
	private void skl_target_set(GameLib app, int idx, int tag) {
		skl_target_set_sub(app, idx, tag, 0);
	}
	
	/*--------------------------------------------------------------------------
	 * Select skill targets.
	 * Parameters:
	 *  app  - The game state.
	 *  idx  - Character index.
	 *  tag  - Skill target code.
	 *  mode - Nonzero to show the reflection effect.
	 *--------------------------------------------------------------------------*/
	private void skl_target_set_sub(GameLib app, int idx, int tag, int mode) {
		int i, column;
		int start_offset;
		int max_offset;

		/* Check side to determine offset:
		 * enemy (btl_ply_max to btl_chr_max) or
		 * player (0 to leader_num_get) */
		if (idx >= app.btl_ply_max) {
			start_offset = app.btl_ply_max;
			max_offset = app.btl_chr_max;
		} else {
			start_offset = 0;
			max_offset = leader_num_get(app);
		}

		/* Counterattack */
		if (app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			tag = 0;
			
			/* Set targeting to match attack area(s) */
			if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0) {
				tag = 12;	/* Whole side */
			} else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0) {
				tag = 7;				/* Row */
			} else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0) {
				tag = 10;				/* Column */
			}
		} else if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 1<<21) != 0) {
			if (app.btl_pha == 7) {
				tag = 0;
			} else if (app.btl_pha == 6) {
				tag = 0;
			}
		}

		// C# ignores the order of case labels, so the default branch placed mid-switch still runs
		// only when no listed case matches. Unlisted codes below 12 select nothing.
		switch (tag) {
		/* Single target */
		case 0:
		case 2:
		case 5:
		case 1:
			btl_target_set_sub(app, idx, mode);
			break;
		/* All characters */
		case 14:
		case 15:
			for (i = 0; i < app.btl_chr_max; i++) {
				// Every enemy is included, but a player only when its index is below
				// leader_num_get.
				if (i >= app.btl_ply_max || i < leader_num_get(app)) {
					if (zen_tag_chk(app, i) != 0) {
						btl_target_set_sub(app, i, mode);
					}
				}
			}
			break;
		/* Whole side */
		default:
			if (tag >= 12) {
				if (skill_data_tbl[app.skillIdxSta][3] >= 10) {
					if (idx < app.btl_ply_max) {
						start_offset = 0;
						max_offset = leader_num_get(app);
					} else {
						start_offset = app.btl_ply_max;
						max_offset = app.btl_chr_max;
					}
				}

				column = 0;
				for (i = start_offset; i < max_offset; i++) {
					if (zen_tag_chk(app, i) != 0) {
						btl_target_set_sub(app, i, mode);
					}
				}
			}
			break;
		/* Skill for selected column */
		case 10:
		case 11:
			for (i = start_offset; i < max_offset; i++) {
				// A character is in the column when it shares btl_chr_pos, or has size 2, or has
				// size 4 with (area + 3 - 6) / 3 matching. A size-4 character at area 6 gives 3 /
				// 3 = 1 and matches idx at area 9, since 3 / 3 = 1.
				if (app.btl_chr_pos[idx] == app.btl_chr_pos[i]
					|| app.btl_chr_size[i] == 2 ||
					(app.btl_chr_size[i] == 4 &&
						(app.btl_chr_area[i] + 3 - 6) / 3
						== (app.btl_chr_area[idx] - 6) / 3)) {
					if (zen_tag_chk(app, i) != 0) {
						btl_target_set_sub(app, i, mode);
					}
				}
			}
			break;
		/* Skill for selected row */
		case 7:
		case 8:
			// A row skill aimed at a player hits only that one character.
			if (idx < app.btl_ply_max) {
				btl_target_set_sub(app, idx, mode);
			} else if (tag == 7 || tag == 8) {
				for (i = start_offset; i < max_offset; i++) {
					// The row is (area - 6) % 3, so area 7 gives row 1. On row 0, size-3
					// characters in row 1 are also hit.
					column = (app.btl_chr_area[idx] - 6) % 3;
					if (column == (app.btl_chr_area[i] - 6) % 3 ||
						(column == 0 && column + 1 == (app.btl_chr_area[i] - 6) % 3 &&
							app.btl_chr_size[i] == 3)) {
						if (zen_tag_chk(app, i) != 0) {
							btl_target_set_sub(app, i, mode);
						}
					}
				}
			}
			break;
		/* Characters in the front position */
		case 4:
		case 6:
			for (i = start_offset; i < max_offset; i++) {
				// Skips characters that are down, have flag bit 19 or 24 set (0x01080000), or are
				// kibako_idx while kibako_open_flg is set.
				if (app.btl_chr_pos[i] == 0 || app.btl_chr_size[i] == 2) {
					if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x01080000) == 0) {
						if (!app.kibako_open_flg || app.kibako_idx != i) {
							btl_target_set_sub(app, i, mode);
						}
					}
				}
			}
			break;
		}
	}

	/*--------------------------------------------------------------------------
	 * Sets a battle character stat flag.
	 * Parameters:
	 *  app  - The game state.
	 *  idx  - Battle character index.
	 *  flg  - The status flag(s) to set.
	 *  mode - 0 to set, otherwise to clear.
	 *--------------------------------------------------------------------------*/
	private void btl_stat_flg_set(GameLib app, int idx, int flg, int mode) {
		if (mode == 0) {
			app.btl_chr_stat[idx] |= flg;

			// Only enemies get the 80-frame icon timer, and only when bits are set, never when
			// cleared.
			if (idx >= app.btl_ply_max) {
				app.stat_icon_draw_time[idx - app.btl_ply_max] = 80;
			}
		} else {
			app.btl_chr_stat[idx] &= ~flg;
		}
	}

	/*--------------------------------------------------------------------------
	 * Returns how many skills the character has acquired.
	 * Parameters:
	 *  app - The game state.
	 *  idx - Battle character index.
	 *--------------------------------------------------------------------------*/
	private int now_get_skill_max(GameLib app, int idx) {
		int i = 0;
		
		// Counts until the first zero entry, so learned skills must be packed from index 0. The
		// result is at most 30.
		for (; i < 30; i++) {
			if (app.btl_get_skill[idx][i] == 0) {
				break;
			}
		}
		
		return i;
	}

	/*--------------------------------------------------------------------------
	 * Returns the number of living characters.
	 * Parameters:
	 *  app  - The game state.
	 *  mode - 1 to check enemy characters, 0 to check player characters.
	 *--------------------------------------------------------------------------*/
	private int living_chr_get(GameLib app, int mode) {
		int start_offset = 0;
		int max_offset = app.btl_ply_max;
		int living_count = 0;
		
		if (1 == mode) {
			start_offset = app.btl_ply_max;
			max_offset = app.btl_chr_max;
		}
		
		for (; start_offset < max_offset; start_offset++) {
			if (app.btl_chr_hp[start_offset] > 0) { /* Is alive */
				/* Check player only in front row or enemy character */
				if (0 == mode && start_offset < 3 || 1 == mode) {
					living_count++;
				}
			}
		}
		
		return living_count;
	}
	
	/*--------------------------------------------------------------------------
	 * Returns the number of excluded characters.
	 * Parameters:
	 *  app  - The game state.
	 *  mode - 1 to check enemy characters, 0 to check player characters.
	 *--------------------------------------------------------------------------*/
	private int jyogai_chk(GameLib app, int mode) {
		int start_offset = 0;
		int max_offset = app.btl_ply_max;
		int jyogai_chk = 0;
		
		if (1 == mode) {
			start_offset = app.btl_ply_max;
			max_offset = app.btl_chr_max;
		}
		
		for (; start_offset < max_offset; start_offset++) {
			if ((app.btl_chr_flg[start_offset] & 1<<19) != 0) {
				// Bit 19 is the same bit that skl_target_set_sub skips when choosing front
				// targets.
				if (0 == mode && start_offset < 3 || 1 == mode) {
					jyogai_chk++;
				}
			}
		}
		
		return jyogai_chk;
	}

	/*--------------------------------------------------------------------------
	 * Set a bitfield value for the character's flag.
	 *  (See also: btl_chr_flg_set2, btl_chr_flg_set3)
	 * Parameters:
	 *  app - The game state.
	 *  idx - Character index.
	 *  flg - Bitfield to set.
	 *--------------------------------------------------------------------------*/
	private void btl_chr_flg_set(GameLib app, int idx, int flg) {
		app.btl_chr_flg[idx] |= flg;
		app.attack_hit_flg = true;
		
		// With no damage queued (first entry -1), the animation is cut. Phase 5 starts unless a
		// level-up effect is pending.
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			if (!app.blvup_efe_req_flg) {
				app.btl_pha = 5;
			}
		}
	}

	/*--------------------------------------------------------------------------
	 * Set a bitfield value for the character's second flag.
	 *  (See also: btl_chr_flg_set, btl_chr_flg_set3)
	 * Parameters:
	 *  app - The game state.
	 *  idx - Character index.
	 *  flg - Bitfield to set.
	 *--------------------------------------------------------------------------*/
	private void btl_chr_flg_set2(GameLib app, int idx, int flg) {
		app.btl_chr_flg2[idx] |= flg;
		app.attack_hit_flg = true;
		
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			if (!app.blvup_efe_req_flg) {
				app.btl_pha = 5;
			}
		}
	}
	
	/*--------------------------------------------------------------------------
	 * Set a bitfield value for the character's third flag.
	 *  (See also: btl_chr_flg_set, btl_chr_flg_set2)
	 * Parameters:
	 *  app - The game state.
	 *  idx - Character index.
	 *  flg - Bitfield to set.
	 *--------------------------------------------------------------------------*/
	private void btl_chr_flg_set3(GameLib app, int idx, int flg) {
		app.btl_chr_flg3[idx] |= flg;
		app.attack_hit_flg = true;
		
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			if (!app.blvup_efe_req_flg) {
				app.btl_pha = 5;
			}
		}
	}
	
	/*--------------------------------------------------------------------------
	 * Does nothing.
	 *--------------------------------------------------------------------------*/
	private void btl_emy_pos_chg_chk(GameLib app) {
		
	}
	
	/*--------------------------------------------------------------------------
	 * Gets the next selectable target position in battle.
	 * Parameters:
	 *  app  - The game state.
	 *  mode - 0 for enemy rows, 1 for enemy columns, else player positions.
	 *  add  - Direction of the selection (1 forward, else backward).
	 *--------------------------------------------------------------------------*/
	private int emy_pos_sel_get(GameLib app, int mode, int add) {
		int tag_area = 0;
		int i, j;
		
		// If no living candidate is found, area_check - 1 is returned.
		int ret = app.area_check - 1;
		
		if (mode == 0) {
			if (add != 1) {
				tag_area = 1;
				
				// Stepping backward from area_check % 3 goes 0 to 2, 1 to 0 and 2 to 1. Stepping
				// forward goes 0 to 1, 1 to 2 and 2 to 0. If no living enemy is found, up to three
				// rows are tried in that cycle.
				if (0 == app.area_check % 3) {
					tag_area = 2;
				} else if (1 == app.area_check % 3) {
					tag_area = 0;
				}
			} else if (0 == app.area_check % 3) {
				tag_area = 1;
			} else if (1 == app.area_check % 3) {
				tag_area = 2;
			}
			for (i = 0; i < 3; i++) {
				for (j = app.btl_ply_max; j < app.btl_chr_max; j++) {
					if ((app.btl_chr_area[j] - 6) % 3 == tag_area &&
						app.btl_chr_hp[j] > 0) {
						// Returns area - 6 + add, so area 7 stepping forward gives 2.
						ret = app.btl_chr_area[j] - 6 + add;
						break;
					}
				}
				
				/* Character found */
				if (j != app.btl_chr_max) {
					break;
				}
				
				if (add != 1) {
					if (tag_area % 3 == 0) {
						tag_area = 2;
					} else if (tag_area % 3 == 1) {
						tag_area = 0;
					} else {
						tag_area = 1;
					}
				} else {
					if (0 == tag_area % 3) {
						tag_area = 1;
					} else if (1 == tag_area % 3) {
						tag_area = 2;
					} else {
						tag_area = 0;
					}
				}
			}
		} else if (mode == 1) {
			tag_area = 0;
			
			// This looks in the half given by area_check / 3 == 0 mapping to 1 and anything else
			// mapping to 0, and tries the other half once.
			if (0 == app.area_check / 3) {
				tag_area = 1;
			}

			for (i = 0; i < 2; i++) {
				for (j = app.btl_ply_max; j < app.btl_chr_max; j++) {
					if ((app.btl_chr_area[j] - 6) / 3 == tag_area &&
						app.btl_chr_hp[j] > 0) {
						ret = app.btl_chr_area[j] - 6 - 1;
						break;
					}
				}
				
				if (j != app.btl_chr_max) {
					break;
				}
				
				if (0 == tag_area) {
					tag_area = 1;
				} else if (1 == tag_area) {
					tag_area = 0;
				}
			}
		} else if (mode == 2) {
			if (add != 1) {
				tag_area = 1;
				
				if (0 == app.btl_chr_pos[app.selUse]) {
					tag_area = 2;
				} else if (1 == app.btl_chr_pos[app.selUse]) {
					tag_area = 0;
				}
			} else {
				tag_area = 0;
				if (0 == app.btl_chr_pos[app.selUse]) {
					tag_area = 1;
				} else if (1 == app.btl_chr_pos[app.selUse]) {
					tag_area = 2;
				}
			}
			for (i = 0; i < 3; i++) {
				for (j = 0; j < app.btl_ply_max; j++) {
					// These modes return a player index, not an area.
					if (app.btl_chr_pos[j] % 3 == tag_area && app.btl_chr_hp[j] > 0) {
						ret = j;
						break;
					}
				}
				
				if (j != app.btl_ply_max) {
					break;
				}
				
				if (add != 1) {
					if (tag_area % 3 == 0) {
						tag_area = 2;
					} else if (tag_area % 3 == 1) {
						tag_area = 0;
					} else {
						tag_area = 1;
					}
				} else {
					if (tag_area % 3 == 0) {
						tag_area = 1;
					} else if (tag_area % 3 == 1) {
						tag_area = 2;
					} else {
						tag_area = 0;
					}
				}
			}
		} else {
			if (add != 1) {
				tag_area = 1;
				
				if (0 == app.btl_chr_pos[app.selUse]) {
					tag_area = 2;
				} else if (1 == app.btl_chr_pos[app.selUse]) {
					tag_area = 0;
				}
			} else {
				tag_area = 0;
				
				if (0 == app.btl_chr_pos[app.selUse]) {
					tag_area = 1;
				} else if (1 == app.btl_chr_pos[app.selUse]) {
					tag_area = 2;
				}
			}

			for (i = 0; i < 3; i++) {
				for (j = 0; j < app.btl_ply_max; j++) {
					if (app.btl_chr_pos[j] % 3 == tag_area && app.btl_chr_hp[j] > 0) {
						ret = j;
						break;
					}
				}
				
				if (j != app.btl_ply_max) {
					break;
				}
				
				if (add != 1) {
					if (tag_area % 3 == 0) {
						tag_area = 2;
					} else if (tag_area % 3 == 1) {
						tag_area = 0;
					} else {
						tag_area = 1;
					}
				} else {
					if (tag_area % 3 == 0) {
						tag_area = 1;
					} else if (tag_area % 3 == 1) {
						tag_area = 2;
					} else {
						tag_area = 0;
					}
				}
			}
		}

		return ret;
	}

	/*--------------------------------------------------------------------------
	 * Request a sound effect to be played.
	 * Parameters:
	 *  app  - The game state.
	 *  no   - Sound index.
	 *  wait - Frame count until the sound is played.
	 *--------------------------------------------------------------------------*/
	private void snd_req_set(GameLib app, int no, int wait) {
		// Integer division, so a wait of 7 becomes 1 in auto battle.
		if (app.btl_auto_flg) {
			wait /= 4;
		}

		// Only one sound can be pending, so a new request replaces an unplayed one. Both values
		// are stored as sbyte and must fit -128 to 127. No -1 means nothing is pending.
		app.req_sound[0] = (sbyte)no;
		app.req_sound[1] = (sbyte)wait;
	}

	/*--------------------------------------------------------------------------
	 * Check if a sound (effect or BGM) should play.
	 *--------------------------------------------------------------------------*/
	private void snd_req_chk(GameLib app) {
		/* Check sound effect timer */
		if (app.req_sound[0] != -1) {
			// With wait 2, two checks count down and the third check plays the sound.
			if (app.req_sound[1] <= 0) {
				app.req_sound[1] = 0;
				snd_req_sub(app, app.req_sound[0], 1);
				app.req_sound[0] = -1;
			} else {
				app.req_sound[1]--;
			}
		}

		/* Check music timer */
		if (0 != app.keep_bgm_wait) {
			// A wait of 1 plays the music on the next check. A wait of 0 means no music is
			// pending.
			app.keep_bgm_wait--;
			if (0 == app.keep_bgm_wait) {
				bgm_req(app, app.keep_bgm_no);
			}
		}
	}

	/*--------------------------------------------------------------------------
	 * Calculate the damage as a positive number.
	 *  Caps at 999999999 and ensures that minimum damage to non-recovery
	 *  attacks is 1.
	 * Parameters:
	 *  app    - The game state.
	 *  damage - The damage.
	 *  mode   - 1 allows values below 1.
	 * Returns:
	 *  The damage value.
	 *--------------------------------------------------------------------------*/
	private long damage_counter_stop(GameLib app, long damage, int mode = 0) {
		/* Place cap if number is too big to show */
		if (damage > 999999999) {
			damage = 999999999;
		}

		/* Non-recovery attacks are at least 1 damage */
		if (mode != 1 && damage <= 0) {
			damage = 1;
		}

		return damage;
	}
	
	/*--------------------------------------------------------------------------
	 * Calculate the damage as a negative number.
	 *  Caps at 999999999 and ensures that minimum damage to non-recovery
	 *  attacks is 1.
	 * Parameters:
	 *  app    - The game state.
	 *  damage - The damage.
	 *  mode   - 1 allows values below 1.
	 * Returns:
	 *  The damage value.
	 *--------------------------------------------------------------------------*/
	private long damage_counter_stop2(GameLib app, long damage, int mode) {
		// Negating lets the same cap and minimum act on the magnitude. -1500000000 becomes
		// -999999999, and in modes other than 1 an input of 5 becomes -1.
		damage *= -1;
		
		/* Place cap if number is too big to show */
		if (damage > 999999999) {
			damage = 999999999;
		}
		
		/* Non-recovery attacks are at least 1 damage */
		if (mode != 1 && damage <= 0) {
			damage = 1;
		}
		
		damage *= -1;
		
		return damage;
	}

	/*--------------------------------------------------------------------------
	 * Draw the target of the skill in the battle.
	 * Parameters:
	 *  app    - The game state.
	 *  target - Skill target code.
	 *--------------------------------------------------------------------------*/
	private void skill_target_name_draw(GameLib app, int target) {
		int x = -screen_ofx;
		int y = USER_KEY_BUTTON_MAX - screen_ofy + 4;
		int x_off = 0;
		int y_off = 0;
		int log_y_off = 0;
		string name;
		string skill_target = string.Empty;
		int font_height = 1;

		// While either message-log timer runs, the window and text move down by 28.
		if (app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0) {
			log_y_off += 28;
		}

		y += y_off;

		// req_col2 is put back after the window, so later drawing uses the color that was in
		// effect before setColor(0).
		Color last_col = req_col2;

		/* Select window */
		setColor(0);
		draw_ptn_sub2(app, 53, 305, 64 - screen_ofy + log_y_off,
			180, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		
		req_col2 = last_col;

		x = 480;

		__setColor(app, 0x00FFFFFF);

		name = "味方";

		if (app.btl_pha == 7) {
			name = "敵";
		}

		/* Counterattack uses the area of the attacker's equipment */
		if (app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			target = 0;
			if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 1) != 0) {
				target = 12;
			} else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 0) != 0) {
				target = 7;
			} else if (atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], 2) != 0) {
				target = 10;
			}
		}

		// In phase 2 with a command target set and flag bit 2 clear, the chosen enemy's name is
		// shown instead of a range.
		if (app.btl_pha == 2 && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 1<<2) == 0 &&
			app.com_set_selUse != -1) {
			name = skill_target;
			name += emy_name_get(app, app.com_set_selUse + app.btl_ply_max);
			
			drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
		} else {
			switch (target) {
				/* Single target */
				case 0:
				case 5:
				case 1:
					/* Use target name for skill (separated by mode) */
					if (app.btl_pha == 6) {
						name = string.Format("{0}{1}", skill_target,
							get_chr_name(app, app.scr_hensu[1211 + app.btl_chr_area[app.selUse]]));
						drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					} else {
						name = skill_target;
						name += emy_name_get(app, app.selUse + app.btl_ply_max);
						drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					}
					break;
				/* Whole side */
				case 12:
				case 13:
					// name already holds the side word (the enemy word in phase 7), and these
					// cases append the range word.
					name += "全体";
					drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					break;
				/* Attacking all */
				case 14:
				case 15:
					name = string.Format("{0}敵味方全体", skill_target);
					drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					break;
				/* Attacking front */
				case 4:
				case 6:
					name += "前列";
					drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					break;
				/* Attacking column */
				case 10:
				case 11:
					name += "縦列";
					drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					break;
				/* Attacking row */
				case 7:
				case 8:
					name += "横列";
					drawString_sub(app, name, x + x_off, y + log_y_off, font_height);
					break;
			}
		}
	}

	/*--------------------------------------------------------------------------
	 * Store the digits of a number in an array, last digit first.
	 * Parameters:
	 *  app - The game state.
	 *  idx - Character index.
	 *  dam - The damage.
	 * Returns:
	 *  The number of digits in the number.
	 *--------------------------------------------------------------------------*/
	private int damage_bunkai_set(GameLib app, int idx, long dam) {
		int j;
		int m = 0;

		if (dam < 0) {
			dam *= -1;
		}

		// A damage of 0 stores nothing and returns 0. 305 gives entries (5,1,0), (0,0,0), (3,0,1)
		// and returns 3.
		while (dam != 0) {
			j = (int)(dam % 10);
			dam /= 10;

			/* Digits from the last to the first */
			app.btl_dam_moji[idx][m][0] = (sbyte)j;
			app.btl_dam_moji[idx][m][1] = 0;
			app.btl_dam_moji[idx][m][2] = (sbyte)(m - 1);

			// Only the ones digit gets marker 1 and offset 0. Every other digit gets offset m - 1.
			if (m == 0) { /* Last digit */
				app.btl_dam_moji[idx][m][1] = 1;
				app.btl_dam_moji[idx][m][2] = 0;
			}

			m++;
		}
		
		return m;
	}
}
