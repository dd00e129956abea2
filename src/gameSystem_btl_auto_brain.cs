/*
 * Picks the automatic battle action for one character and records it as a battle command.
 * auto_brain_set rolls a weighted action from the character's job row in job_brain_tbl, then tries
 * to carry it out. Skill and heal choices filter have_item_list into bh_item_list through
 * have_skill_list_data_get, rank attack skills by skl_pw_data_get in bh_item_list_sort, and vet
 * them with koudou_ply_chk, while ally targets come from hp_down_chr_get and
 * stat_abnormal_chr_get. Those helpers write Attack_Target and itemIdx on app as side effects, so
 * callers read those fields right after each call. The per-character counters brain_action_time
 * and auto_brain_hosei_chk carry over between turns and steer later choices.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Random = UnityEngine.Random;

public partial class gameSystem {
	/// <summary>
	/// Loops until koudou holds an action that its switch case accepted. Cases 0, 6 and 7 always
	/// accept, and so does any value without a case, such as 4. Cases 1, 2, 3 and 5 accept only
	/// once a skill or item and a target are settled; otherwise they reset koudou to -1 and the
	/// fallback roll runs.
	/// </summary>
	private void auto_brain_set(GameLib app, int chr_idx){
		int		koudou;
		int		area_idx;
		int		job;
		int		zoku;
		int		i;
		int		num;
		int		k;
		int		rand;
		int		skill_idx;
		short	atk_emy;
		int		sk_job;

		// Job of the slot the character stands in. It selects the row of job_brain_tbl and the
		// tactic value scr_hensu[1174 + job] read below.
		job = app.scr_hensu[1211 + app.btl_chr_area[chr_idx]];

		app.skillIdxSta = 0;
		app.k_skl_idx = 0;
		koudou = -1;
		btl_target_reset(app);
		area_idx = 6;
		atk_emy = -1;
		zoku = 0;
		use_zoku_set(app, job, 0);
		// zoku is a bitmask of the attributes the job may use: a use_zoku_tbl of {0, 2} gives 1 |
		// 4 = 5.
		for( i=0; i<app.use_zoku_max; i++ ){
			zoku |= (1 << app.use_zoku_tbl[i]);
		}

		// Searches areas from 6 upward for an enemy index other than -1. Once area_idx passes 10
		// the search stops and btl_ply_max becomes the target.
		do{
			atk_emy = (short)area_emy_idx_get(app, area_idx);
			area_idx+=1;
			if( area_idx > 10 )	{
				area_idx = 6;
				atk_emy = app.btl_ply_max;
				break;
			}
		}while(atk_emy == -1);

		// target_reset may replace the found index. The result is both the default Attack_Target
		// and the value restored whenever an action falls through.
		atk_emy = app.Attack_Target = target_reset(app, atk_emy, 0);
		// Limits the bcombo_ply_flg2 override below to the first pass of the loop.
		bool combo2_set = false;

		while(true){
			bool hosei_flg = false;
			if(!app.bcombo_ply_flg){
				// Tactics 0 and 6 force the action of the job row's first entry once when an
				// earlier turn chose something else, as counted in auto_brain_hosei_chk at the end
				// of this method.
				if((app.scr_hensu[1174 + job] == 0 || app.scr_hensu[1174 + job] == 6)){
					if(app.auto_brain_hosei_chk[chr_idx] > 0){
						koudou = app.job_brain_tbl[job, 1];
						app.auto_brain_hosei_chk[chr_idx] = 0;
						hosei_flg = true;
					}
				}
			}

			// Walks the seven chance/action pairs of the job row. An entry wins when a roll of 1
			// to 100 falls below its scaled chance, so a chance of 60 with a multiplier of 1 wins
			// on 59 of 100 rolls. If no entry wins, the whole walk repeats.
			while(!hosei_flg && koudou == -1){
				for( i=0; i<7; i++ ){
					sk_job = app.job_brain_tbl[job, i*2];
					skill_idx = app.job_brain_tbl[job, i*2+1];
					sk_job *= sakusen_num_chg_get(app, skill_idx, 4, chr_idx);

					rand = srnd(app) % 100 + 1;
					if( rand < sk_job )	{
						koudou = skill_idx;
						// Status 0x800 blocks actions 1, 2 and 3. Areas 3 and above turn attack or
						// guard into action 7, and areas below 3 cannot take 4 or 5. Action 7
						// keeps the walk going, so a later winning entry can still replace it.
						if( koudou == 3 && btl_stat_chk(app, chr_idx, 0x800) != 0 )	{
							koudou = -1;
						}	else if((koudou == 1 || koudou == 2) && btl_stat_chk(app, chr_idx, 0x800) != 0) {
							koudou = -1;
							continue;
						} else if((koudou == 4 || koudou == 5) && app.btl_chr_area[chr_idx] < 3) {
							koudou = -1;
							continue;
						} else if((koudou == 0 || koudou == 6) && app.btl_chr_area[chr_idx] >= 3) {
							koudou = 7;
							continue;
						}	else	{
							break;
						}
					}
				}
			}

			// Tactics 4 and 10 swap a plain attack for guard, or for action 7 in areas 3 and
			// above.
			if(app.scr_hensu[1174 + job] == 4 || app.scr_hensu[1174 + job] == 10) {
				if(koudou == 0) {
					koudou = 6;
					if(app.btl_chr_area[chr_idx] >= 3) {
						koudou = 7;
					}
				}
			}
			// Under bcombo_ply_flg2 the first pass's choice is replaced: 3 at 50
			// percent, 1 otherwise, always aimed at stan_target.
			if(app.bcombo_ply_flg2 && !combo2_set){
				combo2_set = true;
				rand = srnd(app) % 100;
				if(rand < 50){
					koudou = 3;
				}else{
					koudou = 1;
				}
				app.Attack_Target = app.stan_target;
			}
			if(koudou != -1){
				// Clears the item indices so each pass through the switch starts fresh.
				app.itemIdx = app.itemIdxSta = app.have_item_list_max = 0;
				bool over_flg = false;
				switch(koudou){
				case 0:			/*通常攻撃*/
					app.btl_com_dat = 1;
					app.area_check = 0;
					fast_tag_set(app, 1);
					// selUse holds enemy targets relative to btl_ply_max, so it is turned back
					// into an absolute index for the command.
					btl_main_char_cmd_keep(app, chr_idx, 4, 0, app.selUse + app.btl_ply_max);
					break;
				case 7:			/*攻撃回数*/
					// main_koudou_data[0, 1] decides the follow-up. A value of 4 records command
					// 7, starts a one-step combo and retargets with the normal-attack rule. A
					// value of 1 runs def_action_set and moves to phase 32. Any other value
					// records command 7, starts a one-step combo and moves to phase 5.
					if( app.main_koudou_data[0, 1] == 4 )	{
						app.btl_com_dat = 1;
						app.area_check = 0;
						btl_main_char_cmd_keep(app, chr_idx, 7, 0, app.selUse + app.btl_ply_max);
						app.bcombo_ply_flg = true;
						app.bcombo_num_idx = 0;
						app.bcombo_num_max = 1;
						btl_attack_dat_set(app);

						btl_target_reset(app);
						app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
						app.Attack_Target = (short)nor_atk_tag_set(app, chr_idx, app.Attack_Target);
					}	else if(app.main_koudou_data[0, 1] == 1) {
						def_action_set(app);
						app.btl_pha = 32;
						// With equipment effect 166, a draw request is also issued using the
						// character's maximum HP.
						if(soubi_kouka_chk_sub(app, chr_idx, 166, 1) != 0){
							app.btl_pha = 32;
							dam_draw_req(app, app.main_koudou_data[0, 0], btl_chr_hpmax_get(app, chr_idx), 0, 28, 0);
						}
					}	else	{
						btl_main_char_cmd_keep(app, chr_idx, 7, 0, app.selUse + app.btl_ply_max);
						app.btl_pha = 5;
						app.bcombo_ply_flg = true;
						app.bcombo_num_idx  = 0;
						app.bcombo_num_max  = 1;
					}
					break;
				case 6:			/*防御*/
					btl_main_char_cmd_keep(app, chr_idx, 1, 0, app.selUse + app.btl_ply_max);
					break;
				case 2:			/*回復*/
				{
					int skill_no_get;
					app.have_item_list_max = 0;
					// Lists heal-capable skills for the job's attributes, then keeps only those of
					// types 10 and 11 in bh_item_list.
					use_skill_list_set(app, zoku, job, 1);
					if(app.have_item_list_max != 0){
						have_skill_list_data_get(app, 10, 11);
						if(app.bh_item_list_max != 0){
							// -1 marks that no skill is chosen yet. Each priority step below runs
							// only while skill_no_get is still -1.
							app.skillIdxSta = app.k_skl_idx = -1;
							skill_no_get = -1;

							// With dat -1, hp_down_chr_get returns the living ally with the lowest
							// HP percentage at or under 30 percent of max, or -1.
							k = hp_down_chr_get(app, 30, -1);
							if(k != -1){
								num = sakusen_num_chg_get(app, 0, 3, chr_idx);
								skill_no_get = -1;
								skill_no_get = best_heel_skill_get(app, k, 0, chr_idx);
								if(skill_no_get != -1){
									atk_emy = app.Attack_Target = (short)k;
								}
							}

							// Heal priority: first the weakest ally under 30 percent.
							// Next, an ally at 0 HP, using skill 103 when two or more are down and
							// skill 9 otherwise. Then ailments, then the tactic threshold, then an
							// all-up effect.
							if(skill_no_get == -1){
								k = hp_down_chr_get(app, 0, -1);
								if(k != -1)	{
									// With dat 0 it returns a count, so more than 1 means two or
									// more allies at 0 HP.
									if(hp_down_chr_get(app, 0, 0) > 1) {
										skill_no_get = have_item_list_idx_get(app, 103);
										if(skill_no_get != -1){
											atk_emy = app.Attack_Target = (short)k;
										}
									}
									if(skill_no_get == -1){
										skill_no_get = have_item_list_idx_get(app, 9);
										if(skill_no_get != -1){
											atk_emy = app.Attack_Target = (short)k;
										}
									}
								}
							}

							if(skill_no_get == -1){
								// stat_abnormal_chr_get sets Attack_Target, and when it returns
								// other than -1 it also sets itemIdx, here the have_item_list
								// index of a curing skill.
								if(stat_abnormal_chr_get(app, 1) != -1){
									skill_no_get = app.itemIdx;
								}else {
									k = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
									if(k != -1){
										skill_no_get = best_heel_skill_get(app, k, 0, chr_idx);
										if(skill_no_get != -1){
											atk_emy = app.Attack_Target = (short)k;
										}
									}
									if(skill_no_get == -1){
										// After this call, the skill's list index is read from
										// itemIdx.
										k = skill_all_up_kouka_tag_chk(app, 0);
										if(k != -1){
											atk_emy = app.Attack_Target = (short)k;
											skill_no_get = app.itemIdx;
										}
									}
								}
							}

							if(skill_no_get != -1){
								// skill_no_get is a have_item_list index. The skill number itself
								// is what koudou_ply_chk and the command store use.
								app.k_skl_idx = app.skillIdxSta = app.have_item_list[skill_no_get];
								if(koudou_ply_chk(app, koudou, app.Attack_Target, chr_idx) != 0){
									// A nonzero koudou_nyuuryoku_idx records the command and use
									// data now. Otherwise bit 0x4 of btl_chr_flg marks a pending
									// skill, whose number and target are kept per character.
									if(app.koudou_nyuuryoku_idx != 0){
										btl_main_char_cmd_keep(app, chr_idx, 3, 0, app.Attack_Target);

										app.selUse = app.Attack_Target;
										btl_target_set(app, app.Attack_Target);
										btl_skill_use_dat_set(app, skill_no_get, app.Attack_Target);

									}else{
										app.btl_chr_flg[chr_idx] |= 0x4;
										app.btl_chr_skill[chr_idx] = (short)app.skillIdxSta;
										app.selUse = app.Attack_Target;
										app.btl_chr_skill_tag[chr_idx] = (sbyte)app.selUse;
										btl_main_char_cmd_keep(app, chr_idx, 3, app.btl_chr_skill[chr_idx], app.btl_chr_skill_tag[chr_idx]);
									}
									// Leaves the switch with koudou still 2, which ends the outer
									// loop.
									break;
								}
							}
						}
					}

					app.k_skl_idx = app.skillIdxSta = 0;
					koudou = -1;
					break;
				}
				case 1:
				case 3:			/*魔法*/
				{
					app.have_item_list_max = 0;
					// Action 1 lists skills filtered by the job's attributes in mode 1; action 3
					// lists them with no attribute filter in mode 5.
					if(koudou == 1)
						use_skill_list_set(app, zoku, job, 1);
					else
						use_skill_list_set(app, 0, job, 5);

					if(app.have_item_list_max != 0){
						const int ENE_ATK = 6;
						bool enemy_flg = false;
						if(!app.bcombo_ply_flg){
							// Outside combo play, after six counted turns or on turn 1, a 60
							// percent roll chooses a type-11 support skill aimed at the character
							// itself and resets brain_action_time. The roll is skipped while
							// escaping or under bcombo_ply_flg2. Every other path takes the type 0
							// to 8 list, sorted by power.
							if(app.brain_action_time[chr_idx] >= ENE_ATK || app.btl_chr_turn[chr_idx] == 1)	{
								if(!app.btl_esc_flg && !app.bcombo_ply_flg2 && (srnd(app) % 100) < 60)
								{
									have_skill_list_data_get_sub(app, koudou, 0, chr_idx);
									app.brain_action_time[chr_idx] = 0;
									enemy_flg = true;
								}else{
									have_skill_list_data_get_sub(app, koudou, 1, chr_idx);
								}
							}else{
								have_skill_list_data_get_sub(app, koudou, 1, chr_idx);
							}
						}else{
							have_skill_list_data_get_sub(app, koudou, 1, chr_idx);
						}

						if(app.bh_item_list_max != 0){
							app.skillIdxSta = app.k_skl_idx = -1;
							// sk_job is how many ranks the tactic tries. Rank i wins when a 0 to
							// 99 roll falls under its chance, and the last list entry wins
							// outright. With two entries and a first chance of 70, the strongest
							// skill is picked on 70 of 100 rolls and the second otherwise.
							sk_job = sakusen_num_chg_get(app, 0, 2, chr_idx);
							for( i=0; i<sk_job; i++ ){
								rand = sakusen_num_chg_get(app, i, 0, chr_idx);
								if((srnd(app) % 100) < rand || i == (app.bh_item_list_max - 1))
								{
									app.k_skl_idx = app.have_item_list[app.bh_item_list[i]];
									app.skillIdxSta = app.have_item_list[app.bh_item_list[i]];
									// A winner still needs a target, approval from koudou_ply_chk
									// and an effect other than 22. A rejected winner resets the
									// indices to -1 and the walk moves on to the next rank.
									if((app.Attack_Target != -1) &&	koudou_ply_chk(app, koudou, app.Attack_Target, chr_idx) != 0 && skill_data_tbl[app.skillIdxSta][9] != 22)
									{
										// In combo play only the skill indices are set; no command
										// is recorded here.
										if(!app.bcombo_ply_flg){
											if(!enemy_flg)
												app.selUse = (short)(app.Attack_Target - app.btl_ply_max);
											else
												app.selUse = app.Attack_Target = (short)chr_idx;
											
											if(app.koudou_nyuuryoku_idx != 0){
												btl_main_char_cmd_keep(app, chr_idx, 3, app.skillIdxSta, app.Attack_Target);
												
												btl_skill_use_dat_set(app, app.bh_item_list[i], app.Attack_Target);
												app.btl_pha = 5;
											}else{
												app.btl_chr_flg[chr_idx] |= 0x4;
												app.btl_chr_skill[chr_idx] = (short)app.skillIdxSta;
												app.btl_chr_skill_tag[chr_idx] = (sbyte)app.Attack_Target;
												btl_main_char_cmd_keep(app, chr_idx, 3, app.btl_chr_skill[chr_idx], app.btl_chr_skill_tag[chr_idx]);
											}
										}
										break;
									}else{
										app.k_skl_idx = app.skillIdxSta = -1;
									}
								}
							}

							// A kept skill leaves the switch with koudou unchanged and ends the
							// outer loop.
							if(app.skillIdxSta != -1)
								break;
						}else{
							// With nothing to cast, tactics other than 3 and 9 set over_flg, which
							// makes the fallback choose attack without a roll.
							if(app.scr_hensu[1174+job] != 3 && app.scr_hensu[1174+job] != 9){
								over_flg = true;
							}
						}
					}else{
						if(app.scr_hensu[1174 + job] != 3 && app.scr_hensu[1174 + job] != 9){
							over_flg = true;
						}
					}
					app.k_skl_idx = app.skillIdxSta = 0;
					koudou = -1;
					break;
				}
				case 5:		/*アイテム*/
					app.have_item_list_max = 0;
					btl_item_list_set(app, 100, 1, 27);

					// -1 marks that no item is chosen yet.
					app.itemIdx = -1;
					if(app.have_item_list_max != 0){			/*所持してる場合*/
						// Runs at most once, since every path ends in a break. The order of its
						// steps sets the item priority.
						while(true){
							/* 広域回復アイテム*/
							k = hp_down_chr_get(app, 30, -1);
							if(k != -1){
									app.itemIdx = best_heel_item_get(app, k, 0);
									if(app.itemIdx != -1)
									{
										atk_emy = app.Attack_Target = (short)k;
										break;
									}
							}

							/*ステータス異常回復アイテム*/
							if(stat_abnormal_chr_get(app, 0) != -1){
								break;
							}
								// Next comes the weakest living ally at or under the tactic's HP
								// threshold.
								k = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
								if(k != -1){
									app.itemIdx = best_heel_item_get(app, k, 0);
									if(app.itemIdx != -1)
									{
										atk_emy = app.Attack_Target = (short)k;
										break;
									}
								}

							/*回復アイテム*/
							k = hp_down_chr_get(app, 0, -1);
							if(k != -1){
								// An ally at 0 HP gets item 13, else 14, else 15, whichever is
								// held first.
								app.itemIdx = have_item_list_idx_get(app, 13);
								if(app.itemIdx == -1) {
									app.itemIdx = have_item_list_idx_get(app, 14);
								}
								if(app.itemIdx == -1){
									app.itemIdx = have_item_list_idx_get(app, 15);
								}
								if(app.itemIdx != -1){
									atk_emy = app.Attack_Target = (short)k;
									break;
								}
							}

							// Support items need brain_action_time of at least 2, or 4 while
							// btl_esc_flg is set. The target is taken from Attack_Target as
							// support_item_tag_set leaves it.
							num = 4;
							if(!app.btl_esc_flg) {
								num = 2;
							}
							if(app.brain_action_time[chr_idx] >= num){
								app.itemIdx = support_item_tag_set(app);
								if(app.itemIdx != -1){
									atk_emy = app.Attack_Target;
									break;
								}
							}
							if(app.itemIdx == -1)
								break;
						}
						if(app.itemIdx != -1){
							// The item's have_item_list entry, not its list index, is passed to
							// semi_auto_dat_set.
							semi_auto_dat_set(app, chr_idx, 2, app.have_item_list[app.itemIdx]);
							if(app.koudou_nyuuryoku_idx != 0){
								app.selUse = app.Attack_Target;
								btl_target_set(app, app.Attack_Target);
								btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);
								if(app.koudou_nyuuryoku_idx != 0){
									// A main_koudou_data[0, 1] of 3 or 4 after the item use starts
									// a one-step combo, as case 7 does.
									if(app.main_koudou_data[0, 1] == 3 || app.main_koudou_data[0, 1] == 4){
										app.bcombo_ply_flg = true;
										app.bcombo_num_idx  = 0;
										app.bcombo_num_max  = 1;
									}
								}
								app.itemIdxKeep = app.itemIdx;

							}
							break;
						}
					}
					koudou = -1;
					break;
				}
				// An accepted action ends the loop and keeps its target as atk_emy.
				if(koudou != -1) {
					atk_emy = app.Attack_Target;
					break;
				} else {
					// Restores the enemy target, since a failed branch may have pointed
					// Attack_Target at an ally or cleared it to -1.
					app.Attack_Target = atk_emy;
					if(!app.bcombo_ply_flg){
						// Fallback is 90% attack. Otherwise there is a 5% times 50%
						// chance to guard. If neither fires, koudou stays -1 and the loop retries.
						if( ((srnd(app) % 100) < 90) || over_flg == true ) {
							koudou = 0;
							if(app.btl_chr_area[chr_idx] >= 3){
								koudou = 7;
							}
						} else if( ((srnd(app) % 100) < 5) && ((srnd(app) % 100) < 50) ) {
							koudou = 6;
							if(app.btl_chr_area[chr_idx] >= 3){
								koudou = 7;
							}
						}
						
						// When sakusen_num_chg_get(6, 4) is 2, a further roll against the tactic's
						// chance can override the result with guard, or with action 7 in areas 3
						// and above.
						if(sakusen_num_chg_get(app, 6, 4, chr_idx) == 2) {
							num = sakusen_num_chg_get(app, 0, 5, chr_idx);
							if((srnd(app) % 100) < num )
							{
								koudou = 6;
								if(app.btl_chr_area[chr_idx] >= 3){
									koudou = 7;
								}
							}
						}
					}
				}
			}
		}
		// brain_action_time counts turns whose action is not 0, 6 or 7. A chosen support skill
		// resets it to 0.
		if(!app.bcombo_ply_flg && koudou != 0 && koudou != 6 && koudou != 7){
			app.brain_action_time[chr_idx]++;
		}

		// Under tactics 0 and 6, a turn that did not pick the job row's first action sets up the
		// forced choice at the start of the next call.
		if(!app.bcombo_ply_flg){
			if((app.scr_hensu[1174 + job] == 0 || app.scr_hensu[1174 + job] == 6)){
				if(koudou != app.job_brain_tbl[job, 1])
					app.auto_brain_hosei_chk[chr_idx]++;
			}
		}
	}
	/// <summary>
	/// Estimates a skill's power for the character as column 8 times the hit count, then adjusts it
	/// by the effect in column 9 or 10. Mode 2 enables the extra terms of effects 112 and 143.
	/// </summary>
	private int skl_pw_data_get(GameLib app, int skl_no, int chr_idx, int mode){
		int		atk_num;
		int		bp_write;
		int		pa;
		int		area_no;
		int		param;
		int		wk;
		int		sp_pt;
		int		sp_max;

		atk_num = 1;
		area_no = app.scr_hensu[1211 + app.btl_chr_area[chr_idx]];

		// Outside battle the inputs come from scr_hensu by slot. In battle, bp_write holds current
		// HP and param holds maximum HP.
		if(!app.battle_flg){
			bp_write = sint_get2(app, app.scr_hensu, 555 + area_no, 1276 + area_no);
			param = sint_get2(app, app.scr_hensu, 563 + area_no, 1284 + area_no)
				+ sint_get2(app, app.scr_hensu, 707 + area_no, 1292 + area_no)
					+ sint_get2(app, app.scr_hensu, 883 + area_no, 1300 + area_no);
			sp_pt = app.scr_hensu[571 + area_no];
			sp_max = app.scr_hensu[579 + area_no];
			wk = app.scr_hensu[961 + area_no];
		}else{
			bp_write = btl_chr_hpw_get(app, chr_idx);
			param = btl_chr_hpmax_get(app, chr_idx);
			sp_pt = app.btl_chr_sp_write[chr_idx];
			sp_max = app.btl_chr_sp_max[chr_idx];
			wk = app.btl_chr_bp_write[chr_idx];
		}

		// Only skills of type 1 or 2, or with column 4 equal to 6, 8, 11 or 13, ask
		// skl_atk_num_get for a hit count; all others count one hit.
		if(skill_data_tbl[skl_no][3] == 2 || skill_data_tbl[skl_no][4] == 13 || skill_data_tbl[skl_no][4] == 11 || skill_data_tbl[skl_no][4] == 8 || skill_data_tbl[skl_no][4] == 6 || skill_data_tbl[skl_no][3] == 1)
		{
			atk_num = skl_atk_num_get(app, skl_no, bp_write, sp_pt, mode, chr_idx);
		}

		pa = 0;
		pa = skill_data_tbl[skl_no][8] * atk_num;

		if(skill_data_tbl[skl_no][9] == 112){
			if(mode == 2){
				pa += skill_data_tbl[skl_no][14];
			}
		}else if(skill_data_tbl[skl_no][9] == 143){
			if(mode == 2){
				pa = pa * skill_data_tbl[skl_no][14] / 100;
			}
		}else if(skill_data_tbl[skl_no][9] == 40){
			// Effect 40 scales power by bp_write over param in 64-bit math: pa 200, bp_write 150
			// and param 300 give 100.
			long work;
			work = pa;
			work *= bp_write;
			work /= param;
			pa = (int)work;
		}else if(skill_data_tbl[skl_no][9] == 169){
			pa = skill_data_tbl[skl_no][14];
		}else if(skill_data_tbl[skl_no][9] == 233){
			// Effect 233 scales by the missing share instead: pa 200, param 300 and bp_write 30
			// give 200 * 270 / 300 = 180.
			long work;
			work = pa;
			work *= (param - bp_write);
			work /= param;
			pa = (int)work;
		}else if(skill_data_tbl[skl_no][9] == 168){
			// Effect 168 uses three times wk. Effect 247 doubles the power when bp_write is even.
			pa = 3 * wk;
		}else if(skill_data_tbl[skl_no][9] == 247 && bp_write % 2 == 0){
			pa *= 2;
		}else if(skill_data_tbl[skl_no][9] == 301){
			// For players, effect 301 adds column 12 per unit of scr_hensu[899 + column 14] plus
			// one.
			if(chr_idx < app.btl_ply_max){
				wk = app.scr_hensu[899 + skill_data_tbl[skl_no][14]] + 1;
				pa += wk * skill_data_tbl[skl_no][12];
			}
		}else if(skill_data_tbl[skl_no][9] == 121 || skill_data_tbl[skl_no][10] == 121
			|| skill_data_tbl[skl_no][9] == 265 || skill_data_tbl[skl_no][10] == 265){
			// For players, effects 121 and 265 add column 13 per unit of the slot's scr_hensu[899
			// + ...] value plus one, capped at column 14 times 100.
			if(chr_idx < app.btl_ply_max){
				if(app.scr_hensu[1211 + app.btl_chr_area[chr_idx]] < 5){
					wk = app.scr_hensu[899 + area_no] + 1;
				}	else	{
					wk = app.scr_hensu[899 + app.scr_hensu[1211 + app.btl_chr_area[chr_idx] - 3]] + 1;
				}
				if(skill_data_tbl[skl_no][9] == 265 || skill_data_tbl[skl_no][10] == 265){
					// Effect 265 also blends in the paired slot three areas away, averaging the
					// two when that slot's value is below 5.
					if(app.btl_chr_area[chr_idx] < 3 && app.scr_hensu[1211 + app.btl_chr_area[chr_idx] + 3] != -1){
						if(app.scr_hensu[1211 + app.btl_chr_area[chr_idx] + 3] < 5){
							wk += app.scr_hensu[899 + app.scr_hensu[1211 + app.btl_chr_area[chr_idx] + 3]] + 1;
							wk /= 2;
						}	
						else{
							// For a paired value of 5 or more, half of a lookup through
							// scr_hensu[409 + ...] and scr_hensu[3789 + ...] is added instead of
							// averaging.
							wk += (app.scr_hensu[3789 + app.scr_hensu[409 + (app.scr_hensu[1211 + app.btl_chr_area[chr_idx] + 3] - 5)]] + 1) / 2;
						}
					}
					else if(app.btl_chr_area[chr_idx] >= 3 && app.scr_hensu[1211 + app.btl_chr_area[chr_idx] - 3] != -1){
						wk += app.scr_hensu[899 + app.scr_hensu[1211 + app.btl_chr_area[chr_idx] - 3]] + 1;
						wk /= 2;
					}
				}
				pa += wk * skill_data_tbl[skl_no][13];
				if(pa > skill_data_tbl[skl_no][14] * 100){
					pa = skill_data_tbl[skl_no][14] * 100;
				}
			}
		}
		// Effect 122 switches to the fixed value in column 14 only when bp_write and sp_pt both
		// equal their maxima.
		if(skill_data_tbl[skl_no][10] == 122) {
			if(bp_write == param && sp_pt == sp_max) {
				pa = skill_data_tbl[skl_no][14];
			}
		}
		// Effect 266 scales by the percentage in scr_hensu[19 + column 12]: pa 100 at 150 gives
		// 150, and at 80 gives 80. The result is capped at column 14 times 100.
		if(skill_data_tbl[skl_no][10] == 266) {
			pa += pa * (app.scr_hensu[19 + skill_data_tbl[skl_no][12]] - 100) / 100;
			if(pa > skill_data_tbl[skl_no][14] * 100)
			{
				pa = skill_data_tbl[skl_no][14] * 100;
			}
		}

		return pa;
	}
	/// <summary>
	/// Orders bh_item_list by skill power, strongest first. Each position i swaps with any later
	/// entry that beats the current best, so an entry of equal power does not displace it. Power is
	/// recomputed for every comparison.
	/// </summary>
	private void bh_item_list_sort(GameLib app, int chr_idx){
		int		i;
		int		k;
		int		atk;
		int		pw;
		int		tmp;

		for( i=0; i<app.bh_item_list_max - 1; i++ ){
			atk = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[i]], chr_idx, 0);
			for( k=i+1; k<app.bh_item_list_max; k++ ){
				pw = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[k]], chr_idx, 0);
				if(atk < pw){
					tmp = app.bh_item_list[i];
					app.bh_item_list[i] = app.bh_item_list[k];
					app.bh_item_list[k] = (short)tmp;
					atk = pw;
				}
			}
		}
	}
	/// <summary>
	/// Mode 0 keeps type-11 support skills. Mode 1 keeps types 0 to 8 and sorts them by power.
	/// Other modes leave bh_item_list as it was.
	/// </summary>
	private void have_skill_list_data_get_sub(GameLib app, int koudou, int mode, int chr_idx){
		const int	NORMAL		= 0;
		if(mode == 0){
			have_skill_list_data_get(app, 11, 11);
		}else if(mode == 1){
			have_skill_list_data_get(app, NORMAL, 8);
			bh_item_list_sort(app, chr_idx);
		}
	}
	/// <summary>
	/// Rebuilds bh_item_list as indices into have_item_list whose skill type in column 3 lies
	/// between type_min and type_max. The walk starts from the end, so matches are stored in
	/// reverse list order.
	/// </summary>
	private void have_skill_list_data_get(GameLib app, int type_min, int type_max){
		int i;
		app.bh_item_list_max = 0;
		for( i=app.have_item_list_max - 1; i>=0; i-- ){
			if(skill_data_tbl[app.have_item_list[i]][3] >= type_min && skill_data_tbl[app.have_item_list[i]][3] <= type_max)
			{
				// Skills on cooldown for the character at the head of btl_act_que_tbl are skipped,
				// except under bcombo_ply_flg2. Type 11 is also required to appear in
				// sup_skill_tbl.
				if(app.skill_cool_time[app.btl_act_que_tbl[0], app.have_item_list[i]] == 0 || app.bcombo_ply_flg2) {
					if(skill_data_tbl[app.have_item_list[i]][3] != 11){
						app.bh_item_list[app.bh_item_list_max++] = (short)i;
					}else{
						int j;
						int max = sup_skill_tbl.Length;
						for(j=0;j<max;j++){
							if(sup_skill_tbl[j] == app.have_item_list[i]){
								app.bh_item_list[app.bh_item_list_max++] = (short)i;
								break;
							}
						}
					}
				}
			}
		}
	}
	private int btl_skl_sp_get(GameLib app, int skl_no){
		return skill_data_tbl[skl_no][0];
	}

	/// <summary>
	/// Returns 1 when the action may be used and 0 when not. -1 always fails, and actions other
	/// than 1, 2 and 3 always pass. Cost checks read k_skl_idx and use the character at the head of
	/// btl_act_que_tbl, not chr_idx.
	/// </summary>
	private int koudou_ply_chk(GameLib app, int koudou, int tag, int chr_idx){
		int		koudou_ok;
		koudou_ok = 1;
		if(koudou == -1)
			return 0;
		if(koudou == 1 || koudou == 2 || koudou == 3) {
			int i;
			int max;
			const int MATH = 1;

			if(koudou == 1 || koudou == 2) {
				if(skill_use_chk(app, app.scr_hensu[1211 + app.btl_chr_area[app.btl_act_que_tbl[0]]], app.k_skl_idx, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], MATH) != 0)
				{
					koudou_ok = 0;
				}
			} else {
				int	sp_pt;
				sp_pt = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
				// Action 3 for a job below 5 is paid from btl_chr_bp_write instead of SP.
				if(koudou == 3 && app.scr_hensu[1211 + app.btl_chr_area[app.btl_act_que_tbl[0]]] < 5){
					sp_pt = app.btl_chr_bp_write[app.btl_act_que_tbl[0]];
				}
				if(skill_use_chk(app, app.scr_hensu[1211 + app.btl_chr_area[app.btl_act_que_tbl[0]]], app.k_skl_idx, sp_pt, MATH) != 0)
				{
					koudou_ok = 0;
				}
			}
			
			// The skill is also ruled out by a nonzero skill_kouka_tag_chk for this target, by
			// column 4 of 14 or 15, or by an effect listed in jidou_non_use_skill_kouka_list.
			if(skill_kouka_tag_chk(app, app.skillIdxSta, tag, chr_idx) != 0) {
				koudou_ok = 0;
			}
			
			if(skill_data_tbl[app.skillIdxSta][4] == 14
				|| skill_data_tbl[app.skillIdxSta][4] == 15) {
				koudou_ok = 0;
			}

			max = jidou_non_use_skill_kouka_list.Length;
			for(i=0;i<max;i++){
				if(skill_data_tbl[app.skillIdxSta][9] == jidou_non_use_skill_kouka_list[i] ||
				   skill_data_tbl[app.skillIdxSta][10] == jidou_non_use_skill_kouka_list[i]){
					koudou_ok = 0;
					break;
				}
			}
		}
		return	koudou_ok;
	}
	/// <summary>
	/// Counts players sharing idx's btl_chr_pos whose HP is at or under percent of their max, idx
	/// included when it qualifies. A player at 0 HP counts only when percent is 0.
	/// </summary>
	private int hp_down_chr_tate_get(GameLib app, int percent, int idx){
		int		num;
		int		hp;

		num = 0;
		
		for(int i = 0; i < app.btl_ply_max; i++){
			if(app.btl_chr_pos[idx] == app.btl_chr_pos[i]){
				hp = app.btl_chr_hp_max[i] * percent / 100;
				if(hp >= app.btl_chr_hp_write[i]){
					if(app.btl_chr_hp_write[i] != 0 || percent == 0)
						num +=1;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// dat chooses the mode: 0 counts qualifying players, -1 returns the qualifying player with the
	/// lowest HP percentage, and a positive dat tests only player dat - 1. A player qualifies when
	/// at or under percent of max HP. With percent above 0 that excludes 0 HP; with percent 0, only
	/// 0 HP qualifies.
	/// </summary>
	private int hp_down_chr_get(GameLib app, int percent, int dat){
		int		num;
		int		hp;
		int		idx;
		int		wk;
		int		hp_per;

		hp_per = 100;
		wk = 0;
		idx = -1;

		if(dat == 0){
			// Counting starts at 0, so this mode returns 0 rather than -1 when nobody qualifies.
			idx = 0;
			for( num=0; num<app.btl_ply_max; num++ ){
				hp = app.btl_chr_hp_max[num] * percent / 100;
				if(hp >= app.btl_chr_hp_write[num])	{
					if(app.btl_chr_hp_write[num] != 0 || percent == 0)
						idx+=1;
				}
			}
		}else if(dat == -1){
			for( num=0; num<app.btl_ply_max; num++ ){
				hp = app.btl_chr_hp_max[num] * percent / 100;
				// wk is HP in whole percent: 50 of 200 gives 25. The strict test keeps the first
				// of equal players and never picks one at 100 percent.
				wk = app.btl_chr_hp_write[num] * 100 / app.btl_chr_hp_max[num];
				if(hp >= app.btl_chr_hp_write[num] && wk < hp_per){
					if(app.btl_chr_hp_write[num] != 0 || percent == 0){
						idx = num;
						hp_per = wk;
					}
				}
			}
		}else{
			hp = app.btl_chr_hp_max[dat - 1] * percent / 100;
			if(hp >= app.btl_chr_hp_write[dat - 1]){
				if(app.btl_chr_hp_write[dat - 1] != 0 || percent == 0)
					idx = dat - 1;
			}
		}
		return idx;
	}
	/// <summary>
	/// Same three modes as hp_down_chr_get, but for SP and without the special handling of 0.
	/// </summary>
	private int sp_down_chr_get(GameLib app, int percent, int dat){
		int		num;
		int		hp;
		int		idx;
		int		wk;
		int		hp_per;

		hp_per = 100;
		wk = 0;
		idx = -1;

		if(dat == 0){
			idx = 0;
			for( num=0; num<app.btl_ply_max; num++ ){
				hp = app.btl_chr_sp_max[num] * percent / 100;
				if(hp >= app.btl_chr_sp_write[num])
					idx+=1;
			}
		}else if(dat == -1){
			for( num=0; num<app.btl_ply_max; num++ ){
				hp = app.btl_chr_sp_max[num] * percent / 100;
				wk = app.btl_chr_sp_write[num] * 100 / app.btl_chr_sp_max[num];
				if(hp >= app.btl_chr_sp_write[num] && wk < hp_per){
					idx = num;
					hp_per = wk;
				}
			}
		}else{
			hp = app.btl_chr_sp_max[dat - 1] * percent / 100;
			if(hp >= app.btl_chr_sp_write[dat - 1])
				idx = dat - 1;
		}

		return idx;
	}
	/// <summary>
	/// Finds an ally with an ailment the party can cure, using items in mode 0 and skills in mode
	/// 1. Attack_Target is cleared to -1 and then set to the ally found. Returns 1 only when the
	/// table walk matches, leaving the cure's have_item_list index in itemIdx; otherwise returns
	/// -1.
	/// </summary>
	private int stat_abnormal_chr_get(GameLib app, int mode){
		int		i;
		int		num;
		int		num2;
		int		idx;
		int		tbl_max;

		idx = -1;
		num = -1;
		tbl_max = ijyou_tbl.Length;
		app.Attack_Target = -1;

		// Checked before the table: item 18 for flag 0x42000000 in mode 0, and skill 36 for flag
		// 0x4000000 with a zero btl_count_down_non_clear_chk in mode 1. A target found here skips
		// the table walk, so the result stays -1 with Attack_Target set.
		if(mode == 0){/*毒*/
			num = have_item_list_idx_get(app, 18);
			if(num != -1){
				for( i=0; i<app.btl_ply_max; i++ ){
					if(btl_flg_chk(app, i, 0x42000000, 2) != 0){
						app.Attack_Target = (short)i;
						break;
					}
				}
			}
		}else{/*戦闘不能*/
			num = have_item_list_idx_get(app, 36);
			if(num != -1){
				for( i=0; i<app.btl_ply_max; i++ ){
					if(btl_flg_chk(app, i, 0x4000000, 1) != 0 && btl_count_down_non_clear_chk(app, i) == 0){
						app.Attack_Target = (short)i;
						break;
					}
				}
			}
		}

		if(app.Attack_Target == -1){
			// Earlier ijyou_tbl entries take priority. For each entry whose cure is held, the
			// first ally carrying those status bits is chosen.
			for( num2=0; num2<tbl_max; num2++ ){
				if(mode == 0){
					num = have_item_list_idx_get(app, heel_item_tbl[num2]);
					if(num != -1){
						for( i=0; i<app.btl_ply_max; i++ ){
							if((app.btl_chr_stat[i] & ijyou_tbl[num2]) != 0){
								app.Attack_Target = (short)i;
								break;
							}
						}
					}
				}else{
					num = have_item_list_idx_get(app, heel_skill_tbl[num2]);
					if(num != -1){
						for( i=0; i<app.btl_ply_max; i++ ){
							if((app.btl_chr_stat[i] & ijyou_tbl[num2]) != 0){
								app.Attack_Target = (short)i;
								break;
							}
						}
					}
				}

				if(app.Attack_Target != -1){
					idx = 1;
					app.itemIdx = num;
					// In mode 0, when item 8 is held and the target also has a later ailment in
					// the table, item 9's list index replaces the cure, provided item 9 is held.
					if(mode == 0){
						num = have_item_list_idx_get(app, 8);
						if(num != -1){
							num = have_item_list_idx_get(app, 9);
						}
					}
					if(num != -1){
						for( i=num2+1; i<tbl_max; i++ ){
							if((app.btl_chr_stat[app.Attack_Target] & ijyou_tbl[i]) != 0){
								app.itemIdx = num;
								break;
							}
						}
					}
					break;
				}
			}
		}
		return idx;
	}

	/// <summary>
	/// Ailment bit masks tested against btl_chr_stat, in priority order.
	/// </summary>
	private int[] ijyou_tbl;
	/// <summary>
	/// Entry n is the item that cures ijyou_tbl[n]. It shares ijyou_tbl's index, so it needs at
	/// least as many entries.
	/// </summary>
	private short[] heel_item_tbl;
	/// <summary>
	/// Entry n is the skill that cures ijyou_tbl[n], indexed the same way as heel_item_tbl.
	/// </summary>
	private int[] heel_skill_tbl;
	/// <summary>
	/// Type-11 skills admitted into bh_item_list.
	/// </summary>
	private short[] sup_skill_tbl;
	/// <summary>
	/// Effect numbers, matched against columns 9 and 10, that make koudou_ply_chk reject a skill.
	/// </summary>
	private short[] jidou_non_use_skill_kouka_list;

}
