/*
 * Adjusts a pending hit or heal for one battle character and queues it for display. Negative
 * amounts are hits: they pass through counter limits, reflect, nullify and floor rules that depend
 * on the command, status overrides and reversal into healing. Positive amounts are heals and get
 * the attacker's equipment bonus. The result goes into the first free req_dam_tbl row and is also
 * returned.
 */
using UnityEngine;


public partial class gameSystem{





	/// <summary>
	/// Indices at or above btl_ply_max are enemies, whose monster tables are read at idx -
	/// btl_ply_max. A zero amount skips both branches and is queued unchanged.
	/// </summary>
	private long dam_draw_req(gameSystem.GameLib app, int idx, long damage, int flg, int time, int wait = 0){
		int i, k;
		int atk_chr;
	 
		// The attacker is the head of the action queue unless bit 8 of other_flg substitutes
		// Attack_Target.
		atk_chr = app.btl_act_que_tbl [0];

		if ((app.other_flg & 8) != 0) {
			atk_chr = app.Attack_Target;
		}

		if (damage < 0) {	// 攻撃ダメージ

			if (flg != 26 && flg != 8) {
				// The hit is passed as a positive amount and negated back, so it must be rechecked
				// because the result may no longer be negative.
				damage = damage_counter_stop(app, damage*-1, 0) * -1;
				if (damage < 0) {
					if (flg != 25 && flg != 29 && flg != 32) {

						if ((app.btl_chr_flg [idx] & 1) != 0 && idx >= app.btl_ply_max) {
							damage = -1;
						}

						if (app.btl_com_dat == 1 || app.btl_com_dat == 9) {
							// Flags 7 and 24 are excluded so a reflected hit, itself
							// queued with 24, cannot be reflected again.
							if ((app.btl_chr_flg2 [idx] & 65536) != 0 && flg != 24 && flg != 7) {
								dam_draw_req_sub (app, btl_main_chr_get (app, atk_chr), damage, wait, 24);
								damage = 0;
							} else if ((app.btl_chr_flg [idx] & 536870912) != 0 && flg != 24 && flg != 7) {
								dam_draw_req_sub (app, btl_main_chr_get (app, atk_chr), damage, wait, 24);
								// Clearing both bits uses up this reflection after one trigger;
								// the magic branch clears the same pair.
								app.btl_chr_flg [idx] &= ~(int)(536870912 | 8192);
								damage = 0;
							} else if (btl_flg_chk (app, idx, 8388608, 3) != 0 || (idx >= app.btl_ply_max && (app.monster_dat_tbl [idx - app.btl_ply_max] [21] & 8192) != 0)) {
								damage = 0;
							} else if ((app.btl_chr_flg2 [idx] & 128) != 0) {
								damage = -1;
							} else if (app.btl_com_dat == 9) {
								if ((app.btl_chr_flg3 [idx] & 134217728) != 0 && btl_emy_skill_zoku_get (app, atk_chr, app.skillIdxSta) == 4) {
									damage = -1;
								}

								else if (soubi_kouka_chk_sub (app, idx, 181, 1) != 0 && skill_data_tbl [app.skillIdxSta] [10] == 137) {
									damage = -1;
								}
							} else if (app.btl_com_dat == 1) {
								if ((app.btl_chr_flg3 [idx] & 32768) != 0 && flg != 24 && flg != 7) {
									dam_draw_req_sub (app, btl_main_chr_get (app, atk_chr), damage, wait, 24);
									damage = 0;
								} else if (idx < app.btl_ply_max && soubi_kouka_chk_sub (app, idx, 143, 1) != 0 && flg != 24 && flg != 7) {
									dam_draw_req_sub (app, btl_main_chr_get (app, atk_chr), damage, wait, 24);
									if (soubi_kouka_chk_sub (app, idx, 143, 1) != 0) {
										damage = 0;
									}
								}
							}
							// The attacker takes a tenth and the target keeps the rest. For
							// example, -57 sends -5 and leaves -52; hits from -1 to -9 truncate to
							// zero and stay whole.
							if (damage != 0 && soubi_kouka_chk_sub (app, idx, 235, 1) != 0 && flg != 24 && flg != 7) {
								dam_draw_req_sub (app, atk_chr, damage / 10, wait, 24);
								damage -= damage / 10;
							}

						} else if (app.btl_com_dat == 2) {
							if ((app.btl_chr_flg [idx] & 8192) != 0 && flg != 24 && flg != 7) {
								dam_draw_req_sub (app, btl_main_chr_get (app, atk_chr), damage, wait, 24);
								app.btl_chr_flg [idx] &= ~(int)(536870912 | 8192);
								damage = 0;
							} else if ((app.btl_chr_flg2 [idx] & 16384) != 0 && flg != 24 && flg != 7) {
								dam_draw_req_sub (app, btl_main_chr_get (app, atk_chr), damage, wait, 24);
								damage = 0;
							} else if (btl_flg_chk (app, idx, 4194304, 3) != 0) {
								damage = 0;
							} else if (soubi_kouka_chk_sub (app, idx, 135, 1) != 0 && btl_chr_hpw_get (app, idx) < btl_chr_hpmax_get (app, idx) / 5) {
								damage = 0;
							} else if ((app.btl_chr_flg2 [idx] & 32768) != 0) {
								damage = -1;
							} else if ((app.btl_chr_flg3 [idx] & 134217728) != 0 && btl_emy_skill_zoku_get (app, atk_chr, app.skillIdxSta) == 4) {
								damage = -1;
							} else if (soubi_kouka_chk_sub (app, idx, 181, 1) != 0 && skill_data_tbl [app.skillIdxSta] [10] == 137) {
								damage = -1;
							}

						}

						// Checked after every command branch, so these bits zero the hit whatever
						// was decided above.
						if ((app.btl_chr_flg [idx] & (1073741824 | 4194304)) != 0) {
							damage = 0;
						}

						switch (flg) {
						case 25:
						case 27:
							break;
						default:
							if (flg != 28 && flg != 29 && flg != 32 && flg != 20 && flg != 1 && flg != 30 && flg != 31 && damage != 0) {
								// Enemy number 999 under kuishibari_chk takes one point per combo
								// hit, at least one.
								if (idx >= app.btl_ply_max && app.btl_emy_no [idx - app.btl_ply_max] == 999 && app.kuishibari_chk) {
									damage = app.skl_combo_num * -1;
									if (damage == 0) {
										damage = -1;
									}
								}
								if ((app.btl_chr_stat [idx] & 8192) != 0 && (app.btl_chr_flg [idx] & 134217728) == 0) {
									damage = app.btl_chr_hp_max [idx] * -1;
								}

							}
							break;
						}
						
					}
				}

				switch (flg) {
				case 25:
				case 27:
					break;
				default:
					if (flg != 28 && flg != 29 && flg != 32 && flg != 20 && flg != 1 && flg != 30 && flg != 31) {
						// Flipping the sign and clearing flg turns the hit into healing; a flg of
						// 2 also raises nor_atk_heel_flg. This runs even when earlier steps left
						// the amount non-negative.
						if ((app.btl_chr_flg2 [idx] & 1048576) != 0) {
							if (flg == 2) {
								app.nor_atk_heel_flg = true;
							}
							damage *= -1;
							flg = 0;
						} else if (app.btl_com_dat == 1 || app.btl_com_dat == 9) {
							// The zoku of the action queue head, not atk_chr, picks target
							// equipment effect 196, 197 or 198 for values 1, 2 or 3.
							if (app.btl_act_que_tbl [0] >= app.btl_ply_max) {
								k = 0;
								if (app.btl_mst_zoku [app.btl_act_que_tbl [0] - app.btl_ply_max] == 1) {
									i = soubi_kouka_chk_sub (app, idx, 196, 1);
									if (i != 0) {
										k = 1;
									}
								} else if (app.btl_mst_zoku [app.btl_act_que_tbl [0] - app.btl_ply_max] == 2) {
									i = soubi_kouka_chk_sub (app, idx, 197, 1);
									if (i != 0) {
										k = 1;
									}
								} else if (app.btl_mst_zoku [app.btl_act_que_tbl [0] - app.btl_ply_max] == 3) {
									i = soubi_kouka_chk_sub (app, idx, 198, 1);
									if (i != 0) {
										k = 1;
									}
								}
								if (k != 0) {
									if (flg == 2) {
										app.nor_atk_heel_flg = true;
									}
									damage *= -1;
									flg = 0;
								}
							}
						}
					}
					break;
				}		

				

				damage = damage_counter_stop2 (app, damage, 1);
			}

			if (app.scr_hensu [478] == 179 && damage <0 && idx>=app.btl_ply_max) {
				app.btl_damage_flg = true;
			}

		} else if (damage > 0) {	// 回復・蘇生ダメージ

			// Effect 128 returns a percentage bonus; for example, 200 with 30 becomes 260.
			i = soubi_kouka_chk_sub (app, atk_chr, 128, 1);
			if (i != 0) {
				damage += damage * i / 100;
			}



			
			damage = damage_counter_stop (app, damage, 1);

			switch (flg) {
			case 8:
			case 25:
			case 27:
				break;
			default:
				// The flg2 bit that turns hits into healing turns healing into damage here; flag 8
				// is also exempt.
				if (flg != 28 && flg != 29 && flg != 32 && flg != 20 && flg != 1 && flg != 30 && flg != 31 && (app.btl_chr_flg2 [idx] & 1048576) != 0) {
					damage *= -1;
				}
				break;
			}
		}

		

		// If none of the 3000 rows has -1 in column 0, nothing is queued but the amount is still
		// returned.
		for (i = 0; i < 3000; i++) {
			if (app.req_dam_tbl [i] [0] == -1) {
				app.req_dam_tbl [i] [0] = (short)idx;
				app.req_dam_tbl_num [i] = damage;
				app.req_dam_tbl [i] [2] = (short)flg;
				app.req_dam_tbl [i] [3] = (short)time;
				app.req_dam_tbl [i] [6] = app.req_dam_tbl [i] [3];
				app.req_dam_tbl [i] [4] = (short)(wait + app.btl_req_wait_time [idx]);
				app.req_dam_tbl [i] [5] = app.dam_draw_position;

				app.req_dam_tbl [i] [1] = (short)atk_chr;
				app.req_dam_tbl [i] [7] = 0;
				// Auto battle sets a non-negative wait to zero and halves the magnitude of a
				// negative one, so -9 becomes 4; otherwise a negative wait is made positive.
				if (app.btl_auto_flg) {
					if (app.req_dam_tbl [i] [4] >= 0) {
						app.req_dam_tbl [i] [4] = 0;
					} else {
						app.req_dam_tbl [i] [4] = (short)(app.req_dam_tbl [i] [4] * -1 / 2);
					}
				} else {
					if (app.req_dam_tbl [i] [4] < 0) {
						app.req_dam_tbl [i] [4] = (short)(app.req_dam_tbl [i] [4] * -1);
					}
					// When k is 4 or more, the duration in column 3 grows by k-2 (6 adds 4) and
					// its copy in column 6 is refreshed.
					k = damage_bunkai_set (app, i, damage);
					if (k >= 4) {
						app.req_dam_tbl [i] [3] += (short)(k - 2);
						app.req_dam_tbl [i] [6] = app.req_dam_tbl [i] [3];
					}
				}
				// Keeps one past the highest filled row, so row 4 makes it 5.
				if (app.dam_req_idx_max < i + 1) {
					app.dam_req_idx_max = (short)(i + 1);
				}
				break;
			}
		}



		return damage;
	}

}
