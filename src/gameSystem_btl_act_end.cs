/*
 * Settles the pending entries of req_dam_tbl once an action ends and decides what follows from
 * them. btl_act_end walks the whole table, adds each signed amount to HP or SP, and clamps the
 * result. It leaves some characters at 1 HP and hands the rest to btl_death_set, then passes at
 * most one tuigeki target to btl_tuigeki_chk, refreshes idle animation and tint, and clears
 * per-action flags. skl_stan_chk_sub scans the same table from stan_chk_dam_idx + 1 and rolls
 * skl_stan_chk for each entry that qualifies; btl_act_end empties the table and resets that index,
 * so the scan finds nothing once btl_act_end has run. get_kibako_item_set rolls two item slots and
 * an empty flag for each emy-side slot, and get_takara_set reads them back later.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Flat (item, weight) pairs for each table, indexed by btl_emy_no - 157; the weights in a row
	/// are summed in order and compared against a roll in 0..999.
	/// </summary>
	private short[][] takara_tbl;
	/// <summary>
	/// The same pair layout as takara_tbl, indexed by btl_emy_no - 169 and rolled against 0..499.
	/// </summary>
	private short[][] iwa_tbl;
	/// <summary>
	/// Percent chance that takara_kara_flg is set, indexed by the takara or the iwa table index,
	/// since both branches share this array.
	/// </summary>
	private short[] kara_percent;
	/// <summary>
	/// Indexed by the drawn weapon index; the item code is 100 + this value + 20 * k, where k is
	/// drawn from 0..2 when the value is below 3 and from 0..3 otherwise.
	/// </summary>
	private byte[] wep_atk_upper_idx;
	/// <summary>
	/// Exclusive upper bound of the weapon index drawn for each takara table; the second slot's
	/// index is clamped to this bound minus 1.
	/// </summary>
	private byte[] wep_takara_max;

	/// <summary>
	/// Returns 0 unless btl_chr_area[idx] &lt; 3; otherwise later checks overwrite earlier ones.
	/// Mode 0 checks only effect 5 (1), mode 2 checks only effect 6 (3), and mode 1 checks effect 4
	/// or both 5 and 6 (2). Mode -1 runs all three, so with effects 5 and 6 together the result
	/// goes 1, then 3, then 2.
	/// </summary>
	private int atk_hani_chg_soubi_chk(gameSystem.GameLib app, int idx, int mode)
	{
		int ret = 0;
		if (app.btl_chr_area[idx] < 3)
		{
			if ((mode == -1 || mode == 0) && this.soubi_kouka_chk(app, idx, 5) != 0)
			{
				ret = 1;
			}
			if ((mode == -1 || mode == 2) && this.soubi_kouka_chk(app, idx, 6) != 0)
			{
				ret = 3;
			}
			if (mode == -1 || mode == 1)
			{
				if (this.soubi_kouka_chk(app, idx, 4) != 0)
				{
					ret = 2;
				}
				else if (this.soubi_kouka_chk(app, idx, 5) != 0 && this.soubi_kouka_chk(app, idx, 6) != 0)
				{
					ret = 2;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Drains req_dam_tbl, resolves deaths and tuigeki, and then resets per-action state. The
	/// cleanup at the end runs only when mode != 1 and btl_pha is still 5 after the calls made in
	/// between.
	/// </summary>
	private void btl_act_end(gameSystem.GameLib app, int mode)
	{
		int tuigeki_tag = -1;
		int tuigeki_set = 0;
		app.btl_pha = 5;
		// The table is applied only after a combo finishes (bcombo_num_idx has reached
		// bcombo_num_max) or outside combo play; part-way through a combo the entries stay and
		// keep accumulating.
		if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg)
		{
			if (!app.bcombo_ply_flg2)
			{
				// Scans all 3000 slots rather than only up to dam_req_idx_max, and unused slots
				// are marked by target -1. Column 0 is the target, column 1 the source and column
				// 2 a kind code, and req_dam_tbl_num holds the signed amount.
				for (int i = 0; i < 3000; i++)
				{
					if (app.req_dam_tbl[i][0] != -1)
					{
						// Kept for the survive-at-1 check on equipment effect 116 further down,
						// which needs the HP from before this entry.
						int hp_before = app.btl_chr_hp[app.req_dam_tbl[i][0]];
						// Targets already at 0 HP or carrying flg bit 131072 are skipped. Kinds
						// 20, 28 and 31 never reach the HP and SP code; kind 20 is applied to SP
						// in the else-if further down.
						if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 131072) == 0 && app.req_dam_tbl[i][2] != 20 && app.req_dam_tbl[i][2] != 28 && app.req_dam_tbl[i][2] != 31)
						{
							// Kinds 1, 27, 29, 30 and 32 leave HP alone; of these only 1 and 29
							// reach the SP branch.
							if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 27 && app.req_dam_tbl[i][2] != 30 && app.req_dam_tbl[i][2] != 29 && app.req_dam_tbl[i][2] != 32)
							{
								// The sum is formed in long and then clamped to 0..hp_max; for
								// example HP 50 plus -80 gives -30, which is stored as 0. Ply-side
								// targets are not changed at all while scr_hensu[478] is 178.
								if (app.req_dam_tbl[i][0] >= app.btl_ply_max || app.scr_hensu[478] != 178)
								{
									long total = (long)app.btl_chr_hp[app.req_dam_tbl[i][0]];
									total += app.req_dam_tbl_num[i];
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = (int)total;
								}
								if (app.btl_chr_hp[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]])
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
								}
								if (app.btl_chr_hp[app.req_dam_tbl[i][0]] < 0)
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = 0;
								}
								// Emy-side targets are put back to full HP after each entry when
								// scr_hensu[478] is 179 or the btl_emy_no is 999.
								if (app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.scr_hensu[478] == 179 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 || app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999))
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
								}
								// Negative amounts reset a nonzero btl_chr_vector and reapply the
								// stored scale. Ply-side characters use the object number in
								// scr_hensu[1211 + area], plus the second object at +3 when area <
								// 3 and it is not -1; emy-side characters use object 8 + their
								// slot.
								if (app.req_dam_tbl_num[i] < 0L)
								{
									if ((app.other_flg & 64) == 0 && (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 32768) == 0 && app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg3[app.req_dam_tbl[i][0]] & 512) == 0 && app.btl_chr_vector[app.req_dam_tbl[i][0]] != 0)
									{
										app.btl_chr_vector[app.req_dam_tbl[i][0]] = 0;
										if (app.req_dam_tbl[i][0] < app.btl_ply_max)
										{
											this.M_postScale((int)app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]], app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
											if (app.btl_chr_area[app.req_dam_tbl[i][0]] < 3 && app.scr_hensu[1211 + (int)app.btl_chr_area[app.req_dam_tbl[i][0]] + 3] != -1)
											{
												this.M_postScale((int)app.scr_hensu[1211 + (int)app.btl_chr_area[app.req_dam_tbl[i][0]] + 3], app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
											}
										}
										else
										{
											this.M_postScale(8 + app.req_dam_tbl[i][0] - app.btl_ply_max, app.btl_chr_scale[app.req_dam_tbl[i][0], 0], app.btl_chr_scale[app.req_dam_tbl[i][0], 1], app.btl_chr_scale[app.req_dam_tbl[i][0], 2]);
										}
									}
									// Kind 8 skips both the flg2 bit 512 cleanup and the
									// hako_break_chk call.
									if (app.req_dam_tbl[i][2] != 8)
									{
										if ((app.btl_chr_flg2[app.req_dam_tbl[i][0]] & 512) != 0)
										{
											// Clears flg2 bit 512 together with flg bit 4; for a
											// ply-side character it also destroys that object's
											// effect and sets res_unload_req_flg.
											app.btl_chr_flg2[app.req_dam_tbl[i][0]] &= -513;
											app.btl_chr_flg[app.req_dam_tbl[i][0]] &= -5;
											if (app.req_dam_tbl[i][0] < app.btl_ply_max && (UnityEngine.Object)app.btl_efe_obj_id[(int)app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]]] != null)
											{
												UnityEngine.Object.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]]]);
												app.btl_efe_obj_id[(int)app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]]] = null;
												GSYS.res_unload_req_flg = 1;
											}
										}
										if (app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.monster_dat_tbl[app.req_dam_tbl[i][0] - app.btl_ply_max][21] & 256) != 0 && !app.kibako_open_chr_flg[app.req_dam_tbl[i][0] - app.btl_ply_max])
										{
											this.hako_break_chk(app, (int)app.req_dam_tbl[i][0]);
										}
									}
								}
								// hp_write mirrors HP after every HP entry, including entries
								// where the add was skipped by the scr_hensu[478] check.
								app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp[app.req_dam_tbl[i][0]];
							}
							else if (app.req_dam_tbl[i][2] != 27 && app.req_dam_tbl[i][2] != 30 && app.req_dam_tbl[i][2] != 32)
							{
								// Same long-sum-then-clamp as HP, bounded by 0..sp_max, and
								// mirrored into sp_write.
								long total = (long)app.btl_chr_sp[app.req_dam_tbl[i][0]];
								total += app.req_dam_tbl_num[i];
								app.btl_chr_sp[app.req_dam_tbl[i][0]] = (int)total;
								if (app.btl_chr_sp[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]])
								{
									app.btl_chr_sp[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
								}
								if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0)
								{
									app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
								}
								app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp[app.req_dam_tbl[i][0]];
							}
							// Kind 8, non_death_chk, or effect 116 with hp_before > 1 leave the
							// target at 1 HP. With effect 116, a target hit from 40 HP survives at
							// 1, but one hit from 1 HP goes to btl_death_set.
							if (app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0)
							{
								if (app.req_dam_tbl[i][2] == 8)
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
									app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
								}
								else if (this.non_death_chk(app, (int)app.req_dam_tbl[i][0]) != 0 || (hp_before > 1 && this.soubi_kouka_chk_sub(app, (int)app.req_dam_tbl[i][0], 116, 1) != 0))
								{
									app.btl_chr_hp[app.req_dam_tbl[i][0]] = 1;
									app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
								}
								else
								{
									this.btl_death_set(app, (int)app.req_dam_tbl[i][0], 0);
								}
							}
							if (app.req_dam_tbl[i][0] < app.btl_ply_max)
							{
								// Ply-side SP is copied as a short into scr_hensu[571 + object
								// number].
								app.scr_hensu[571 + (int)app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
							}
						}
						else if (app.req_dam_tbl[i][2] == 20)
						{
							// Kind 20 changes SP with only a lower clamp of 0; it has no sp_max
							// clamp and does not update sp_write.
							long total = (long)app.btl_chr_sp[app.req_dam_tbl[i][0]];
							total += app.req_dam_tbl_num[i];
							app.btl_chr_sp[app.req_dam_tbl[i][0]] = (int)total;
							if (app.btl_chr_sp[app.req_dam_tbl[i][0]] < 0)
							{
								app.btl_chr_sp[app.req_dam_tbl[i][0]] = 0;
							}
							if (app.req_dam_tbl[i][0] < app.btl_ply_max)
							{
								app.scr_hensu[571 + (int)app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]]] = (short)app.btl_chr_sp[app.req_dam_tbl[i][0]];
							}
						}
						// Tuigeki selection needs btl_com_dat == 1 and an actor
						// (btl_act_que_tbl[0]) and target on opposite sides of btl_ply_max, unless
						// atk_tuigeki_flg is already set. tuigeki_set keeps only the first target
						// chosen in this call.
						if (app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[i][2] == 6)
						{
							if (app.btl_com_dat == 1)
							{
								if (((int)app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) || ((int)app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max) || app.atk_tuigeki_flg)
								{
									// When the actor passes atk_hani_chg_soubi_chk in any mode, a
									// pending atk_tuigeki_flg is consumed through
									// keep_tuigeki_idx. Otherwise only dead or flg-131072 targets
									// become candidates, and these are also remembered for the
									// next call through keep_tuigeki_idx, tuigeki_tag_keep and
									// atk_tuigeki_flg.
									if (this.atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], -1) != 0)
									{
										if (tuigeki_set == 0 && app.atk_tuigeki_flg)
										{
											tuigeki_tag = (int)app.keep_tuigeki_idx;
											app.other_flg &= -33;
											tuigeki_set = 1;
											app.atk_tuigeki_flg = false;
										}
										else if ((int)app.btl_chr_hp[app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[app.req_dam_tbl[i][0]] & 131072) != 0)
										{
											if (tuigeki_set == 0)
											{
												tuigeki_tag = app.req_dam_tbl[i][0];
												app.other_flg &= -33;
												tuigeki_set = 1;
											}
											app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
											int j;
											// Linear duplicate check, so each target is appended
											// to tuigeki_tag_keep at most once.
											for (j = 0; j < (int)app.tuigeki_tag_keep_idx; j++)
											{
												if ((int)app.tuigeki_tag_keep[j] == app.req_dam_tbl[i][0])
												{
													break;
												}
											}
											if (j == (int)app.tuigeki_tag_keep_idx)
											{
												app.tuigeki_tag_keep[(int)app.tuigeki_tag_keep_idx] = app.req_dam_tbl[i][0];
												app.tuigeki_tag_keep_idx = (sbyte)((int)app.tuigeki_tag_keep_idx + 1);
											}
											app.atk_tuigeki_flg = true;
										}
									}
									else if (tuigeki_set == 0)
									{
										tuigeki_tag = app.req_dam_tbl[i][0];
										app.other_flg &= -33;
										tuigeki_set = 1;
									}
								}
							}
							// Cleared at the first entry that enters this block, so
							// nor_atk_heel_flg counts for only one entry per call.
							app.nor_atk_heel_flg = false;
						}
						// Emptying the slot here is what lets the next call skip it.
						app.req_dam_tbl[i][0] = -1;
						app.req_dam_tbl[i][1] = 0;
						app.req_dam_tbl_num[i] = 0L;
						app.req_dam_tbl[i][2] = 0;
					}
				}
				// Reset so the next action fills the table from 0 and the stun scan starts again
				// at index 0 (-1 + 1).
				app.dam_req_idx_max = 0;
				app.stan_chk_dam_idx = -1;
				app.tuigeki_set_flg = false;
				// Runs after the whole table is drained, so btl_tuigeki_chk sees the final HP
				// values.
				if (tuigeki_tag != -1)
				{
					this.btl_tuigeki_chk(app, tuigeki_tag);
				}
				// For living ply-side characters in area < 3 without flg bit 16777216, animation 4
				// is requested when stat bits 48896 are set or HP is below a fifth of max, and
				// ended otherwise. With max 500, HP 99 plays it and HP 100 ends it.
				for (int i = 0; i < app.btl_chr_max; i++)
				{
					if (app.btl_chr_hp_write[i] > 0 && i < app.btl_ply_max)
					{
						if ((app.btl_chr_flg[i] & 16777216) == 0 && app.btl_chr_area[i] < 3)
						{
							if ((app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
							{
								this.btl_animation_req((int)app.scr_hensu[1211 + app.btl_chr_area[i]], 4, 0f, 0);
								if (app.scr_hensu[1211 + app.btl_chr_area[i] + 3] != -1)
								{
									this.btl_animation_req((int)app.scr_hensu[1211 + app.btl_chr_area[i] + 3], 4, 0f, 0);
								}
							}
							if ((app.btl_chr_stat[i] & 48896) == 0 && app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5)
							{
								this.obj_ani_end_set(app, (int)app.scr_hensu[1211 + app.btl_chr_area[i]], this.anime_name_tbl[4]);
								if (app.scr_hensu[1211 + app.btl_chr_area[i] + 3] != -1)
								{
									this.obj_ani_end_set(app, (int)app.scr_hensu[1211 + app.btl_chr_area[i] + 3], this.anime_name_tbl[4]);
								}
							}
						}
					}
				}
				// Emy-side numbers 2 and 10 are tinted with red kept at 1 and green and blue set
				// to 1 - lost/max. For max 200 and HP 50 that gives 1 - 150/200 = 0.25.
				for (int i = app.btl_ply_max; i < app.btl_chr_max; i++)
				{
					if (app.btl_emy_no[i - app.btl_ply_max] == 2 || app.btl_emy_no[i - app.btl_ply_max] == 10)
					{
						app.btl_chr_col[i, 0] = 1f;
						app.btl_chr_col[i, 1] = 1f - 1f * (float)(app.btl_chr_hp_max[i] - app.btl_chr_hp[i]) / (float)app.btl_chr_hp_max[i];
						app.btl_chr_col[i, 2] = 1f - 1f * (float)(app.btl_chr_hp_max[i] - app.btl_chr_hp[i]) / (float)app.btl_chr_hp_max[i];
						this.g3d_col_set_chr(app, (int)app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1f, 0);
					}
				}
			}
		}
		if (mode != 1 && app.btl_pha == 5)
		{
			if ((app.other_flg & 16) == 0)
			{
				// Unless other_flg bit 16 is set, the actor loses flg bit 4 and flg2 bit 512,
				// matching the cleanup done above for damaged targets.
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -5;
				app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] &= -513;
			}
			for (int i = 0; i < app.btl_chr_max; i++)
			{
				// The masks clear flg bits 2 and 268435456 and flg2 bit 524288 on every character.
				app.btl_chr_flg[i] &= -268435459;
				app.btl_chr_flg2[i] &= -524289;
			}
			app.other_flg &= -257;
			this.nor_atk_flg_reset(app);
			// Repeats the combo condition from the top, so the entry count survives part-way
			// through a combo.
			if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg)
			{
				app.dam_req_idx_max = 0;
			}
		}
		// Set on every path, including when no entries were applied.
		app.ply_stat_draw_flg = 1;
	}
	/// <summary>
	/// Returns 1 and stops at the first successful stun roll, leaving stan_chk_dam_idx on that
	/// entry so the next call resumes after it. A finished scan leaves it at dam_req_idx_max. When
	/// the skill and actor checks fail, the index is not advanced.
	/// </summary>
	private int skl_stan_chk_sub(gameSystem.GameLib app)
	{
		int ret = 0;
		// Indexed by source, while app.stan_chk_flg is indexed by target; both are cleared on
		// every call, so a target is rolled at most once per call.
		int[] stan_flg = new int[12];
		if (!app.bcombo_ply_flg2)
		{
			int i;
			for (i = 0; i < 12; i++)
			{
				app.stan_chk_flg[i] = 0;
				stan_flg[i] = 0;
			}
			if (this.skill_data_tbl[(int)app.skillIdxSta][9] != 70 && this.skill_data_tbl[(int)app.skillIdxSta][10] != 137 && !app.ev_atk_flg && (app.btl_chr_stat[(int)app.btl_act_que_tbl[0]] & 3072) == 0 && this.berserker_chk(app, (int)app.btl_act_que_tbl[0]) == 0 && !app.skl_death_set_flg)
			{
				for (i = (int)(app.stan_chk_dam_idx + 1); i < (int)app.dam_req_idx_max; i++)
				{
					if (app.req_dam_tbl_num[i] < 0L && app.stan_chk_flg[app.req_dam_tbl[i][0]] == 0 && stan_flg[(int)app.req_dam_tbl[i][1]] == 0)
					{
						// Emy-side sources always qualify; ply-side sources qualify only when
						// their main_koudou_data column 1 is 3.
						if (app.req_dam_tbl[i][1] >= app.btl_ply_max || app.main_koudou_data[this.btl_coudou_data_idx_get(app, (int)app.req_dam_tbl[i][1]), 1] == 3)
						{
							// Liveness is read through btl_chr_hp_get for ply-side sources and
							// btl_chr_hpw_get for emy-side ones; a dead target is only marked as
							// checked.
							if ((app.req_dam_tbl[i][1] < app.btl_ply_max && this.btl_chr_hp_get(app, (int)app.req_dam_tbl[i][0]) > 0) || (app.req_dam_tbl[i][1] >= app.btl_ply_max && this.btl_chr_hpw_get(app, (int)app.req_dam_tbl[i][0]) > 0))
							{
								if (app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10 && app.req_dam_tbl[i][2] != 29 && app.req_dam_tbl[i][2] != 25)
								{
									app.stan_chk_flg[app.req_dam_tbl[i][0]] = 1;
									// The damage is negated, so skl_stan_chk receives a positive
									// amount.
									stan_flg[app.req_dam_tbl[i][1]] = this.skl_stan_chk(app, (int)app.req_dam_tbl[i][1], (int)app.req_dam_tbl[i][0], app.req_dam_tbl_num[i] * -1L);
									if (stan_flg[app.req_dam_tbl[i][1]] != 0)
									{
										ret = 1;
										this.efe_pos_set(app, (int)app.req_dam_tbl[i][0], 0);
										app.battle_efe_idx = (short)this.effect_request(262, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)(app.req_dam_tbl[i][0] + 1), 0, this.btl_efe_size_get(app, (int)app.req_dam_tbl[i][0]), this.tag_pos_vec_get(app, (int)app.req_dam_tbl[i][0]), this.tag_pos_vec_get(app, (int)app.req_dam_tbl[i][0]), 0);
										app.stan_target = (sbyte)app.req_dam_tbl[i][0];
										break;
									}
								}
							}
							else
							{
								app.stan_chk_flg[app.req_dam_tbl[i][0]] = 1;
							}
						}
					}
				}
				app.stan_chk_dam_idx = (short)i;
			}
		}
		return ret;
	}
	/// <summary>
	/// Returns 1 when the roll succeeds; it needs skill_use_chk, an actor and target on opposite
	/// sides, and a skill whose column 3 is neither 10 nor 11.
	/// </summary>
	private int skl_stan_chk(gameSystem.GameLib app, int act_idx, int tag_idx, long dam)
	{
		int ret = 0;
		bool force_flg = false;
		if (this.skill_use_chk(app) != 0 && this.chr_grp_chk(app, act_idx, tag_idx) == 0 && this.skill_data_tbl[(int)app.skillIdxSta][3] != 11 && this.skill_data_tbl[(int)app.skillIdxSta][3] != 10)
		{
			long percent;
			if (app.dam_draw_num <= 1)
			{
				// Integer math truncates at each step. For dam 3000 against hpmax 10000: 3000 / 15
				// = 200, 200 * 100 = 20000, and 20000 / 10000 = 2 percent. Any damage under 15
				// gives 0. The base is capped at 15 before the bonuses are added.
				percent = dam / 15L * 100L / (long)this.btl_chr_hpmax_get(app, tag_idx);
				if (percent > 15L)
				{
					percent = 15L;
				}
			}
			else
			{
				percent = dam / 20L * 100L / (long)this.btl_chr_hpmax_get(app, tag_idx);
				if (percent > 15L)
				{
					percent = 15L;
				}
			}
			if (this.skill_data_tbl[(int)app.skillIdxSta][9] == 211)
			{
				percent += (long)((int)this.skill_data_tbl[(int)app.skillIdxSta][12]);
			}
			if (act_idx < app.btl_ply_max)
			{
				percent += (long)(int)(app.renzoku_koudou_cnt * 8);
				percent += (long)this.get_wep_param_chk(app, (int)app.scr_hensu[1855 + app.scr_hensu[1211 + app.btl_chr_area[act_idx]]], 20);
				if (this.btl_support_skl_chk(app) == 30)
				{
					percent += 15L;
				}
			}
			else
			{
				// Indexed by scr_flg[140], which must lie in 0..3; for example, value 2 with
				// renzoku_koudou_cnt 3 adds 18.
				int[] rate_tbl = new int[]
				{
					0,
					4,
					6,
					8
				};
				percent += (long)(app.renzoku_koudou_cnt * (int)rate_tbl[(int)app.scr_flg[140]]);
				if (app.leader_kouka == 9)
				{
					percent += 30L;
				}
			}
			if ((app.btl_chr_stat[tag_idx] & 4096) != 0)
			{
				percent += 25L;
			}
			// The total is halved for ply-side targets unless scr_flg[140] is 3, and for emy-side
			// targets unless btl_esc_flg is set.
			if (tag_idx < app.btl_ply_max)
			{
				if ((int)app.scr_flg[140] != 3)
				{
					percent >>= 1;
				}
			}
			else if (!app.btl_esc_flg && tag_idx >= app.btl_ply_max)
			{
				percent >>= 1;
			}
			// Three cases override the chance to 100 and set force_flg; the first also clears flg3
			// bit 65536 and logs a message.
			if ((app.btl_chr_flg3[tag_idx] & 65536) != 0 && (int)app.btl_tame_hp_write[tag_idx - app.btl_ply_max] == 0)
			{
				percent = 100L;
				app.btl_chr_flg3[tag_idx] &= -65537;
				this.btl_msg_log_set(app, "チャージゲージを０にさせた事で収束を停止させ、", string.Empty, 45);
				force_flg = true;
			}
			else if (tag_idx < app.btl_ply_max && (int)app.scr_flg[142] != 0 && (int)(app.scr_hensu[269] * 3 + app.scr_hensu[270]) == 2)
			{
				percent = 100L;
				force_flg = true;
			}
			else if ((app.btl_chr_flg3[act_idx] & 67108864) != 0 || (app.btl_chr_flg3[tag_idx] & 67108864) != 0)
			{
				percent = 100L;
				force_flg = true;
			}
			// The floor of 1 comes before the ply-side zeroing, so that zeroing still wins.
			if (percent == 0L)
			{
				percent = 1L;
			}
			// Ply-side targets cannot be stunned with fewer than 3 players, with equipment effect
			// 234, or when scr_flg[140] is 0 and no forcing case applied.
			if (tag_idx < app.btl_ply_max)
			{
				if ((int)this.player_num_get(app) < 3 || ((int)app.scr_flg[140] == 0 && !force_flg))
				{
					percent = 0L;
				}
				if (this.soubi_kouka_chk_sub(app, tag_idx, 234, 1) != 0)
				{
					percent = 0L;
				}
			}
			if (this.srnd(app) % 100 < percent)
			{
				ret = 1;
			}
		}
		return ret;
	}
	/// <summary>
	/// Ply-side actors count as using a skill when row 0 or row 1 of main_koudou_data has 3 in
	/// column 1; emy-side actors count when btl_com_dat is 9 or 2.
	/// </summary>
	private int skill_use_chk(gameSystem.GameLib app)
	{
		int ret = 0;
		if (app.btl_act_que_tbl[0] < app.btl_ply_max)
		{
			if (app.main_koudou_data[0, 1] == 3 || app.main_koudou_data[1, 1] == 3)
			{
				ret = 1;
			}
		}
		else if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
		{
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// Returns 1 when both indices fall on the same side of btl_ply_max.
	/// </summary>
	private int chr_grp_chk(gameSystem.GameLib app, int idx, int idx2)
	{
		int ret = 0;
		if ((idx < app.btl_ply_max && idx2 < app.btl_ply_max) || (idx >= app.btl_ply_max && idx2 >= app.btl_ply_max))
		{
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// idx is an emy-side slot, so character flags are read at idx + btl_ply_max. Numbers 157..162
	/// use takara_tbl and numbers 169 and up use iwa_tbl. Any other number keeps both slots at -1
	/// and the empty flag false.
	/// </summary>
	private void get_kibako_item_set(gameSystem.GameLib app, int idx)
	{
		int total = 0;
		int kara_add = 0;
		int keep_idx = 0;
		if (app.mayose_btl_flg)
		{
			keep_idx = app.mayose_btl_chk;
		}
		kara_add = this.soubi_kouka_chk(app, -1, 175);
		app.takara_item_idx[idx, 0] = -1;
		app.takara_item_idx[idx, 1] = -1;
		app.takara_kara_flg[idx] = false;
		if (app.btl_emy_no[idx] >= 157 && app.btl_emy_no[idx] < 163)
		{
			int tbl_idx = (int)app.btl_emy_no[idx] - 157;
			// The roll is doubled when flg2 bit 4194304 is set, raised by effect 151 and support
			// 26, and capped at 999.
			int rnd = this.srnd(app) % 1000;
			if ((app.btl_chr_flg2[idx + app.btl_ply_max] & 4194304) != 0)
			{
				rnd *= 2;
			}
			rnd += this.soubi_kouka_chk(app, -1, 151);
			if (this.btl_support_skl_chk(app) == 26)
			{
				rnd += 200;
			}
			if (rnd >= 1000)
			{
				rnd = 999;
			}
			// A 10% branch, taken only while held weapons are below the maximum. A draw n > 0 is
			// kept only when a second roll is divisible by n, so larger indices come up less
			// often.
			if (this.srnd(app) % 100 < 10 && this.get_have_wep_num(app) < (int)this.get_now_wep_have_max(app))
			{
				int wep_idx;
				while (true)
				{
					wep_idx = this.srnd(app) % this.wep_takara_max[tbl_idx];
					if (wep_idx == 0 || this.srnd(app) % wep_idx == 0)
					{
						break;
					}
				}
				if (this.wep_atk_upper_idx[wep_idx] < 3)
				{
					app.takara_item_idx[idx, 0] = (short)(100 + this.wep_atk_upper_idx[wep_idx] + 20 * (this.srnd(app) % 3));
				}
				else
				{
					app.takara_item_idx[idx, 0] = (short)(100 + this.wep_atk_upper_idx[wep_idx] + 20 * (this.srnd(app) % 4));
				}
				wep_idx++;
				if (wep_idx >= (int)this.wep_takara_max[tbl_idx])
				{
					wep_idx = (int)(this.wep_takara_max[tbl_idx] - 1);
				}
				if (this.wep_atk_upper_idx[wep_idx] < 3)
				{
					app.takara_item_idx[idx, 1] = (short)(100 + this.wep_atk_upper_idx[wep_idx] + 20 * (this.srnd(app) % 3));
				}
				else
				{
					app.takara_item_idx[idx, 1] = (short)(100 + this.wep_atk_upper_idx[wep_idx] + 20 * (this.srnd(app) % 4));
				}
			}
			else
			{
				// The weights are accumulated until the roll falls below the running total. With
				// weights 600, 300 and 100 and a roll of 750, pair 1 is chosen and slot 1 takes
				// pair 2. If the roll reaches the weight sum, both slots stay -1.
				int cnt = this.takara_tbl[tbl_idx].Length / 2;
				int i;
				for (i = 0; i < cnt; i++)
				{
					total += (int)this.takara_tbl[tbl_idx][i * 2 + 1];
					if (rnd < total)
					{
						app.takara_item_idx[idx, 0] = this.takara_tbl[tbl_idx][i * 2];
						// Slot 1 takes the next pair's item, or the same last pair when the pick
						// is already the last one.
						i++;
						if (i >= cnt)
						{
							i = cnt - 1;
						}
						app.takara_item_idx[idx, 1] = this.takara_tbl[tbl_idx][i * 2];
						break;
					}
				}
			}
			if (this.srnd(app) % 100 < this.kara_percent[tbl_idx] + kara_add)
			{
				app.takara_kara_flg[idx] = true;
			}
		}
		else if (app.btl_emy_no[idx] >= 169)
		{
			int iwa_idx = (int)app.btl_emy_no[idx] - 169;
			// 25% of the time both slots become 346; otherwise the roll uses 0..499 with half of
			// effect 151 and support 27 added.
			if (this.srnd(app) % 100 < 25)
			{
				app.takara_item_idx[idx, 0] = 346;
				app.takara_item_idx[idx, 1] = 346;
			}
			else
			{
				int rnd = this.srnd(app) % 500;
				if ((app.btl_chr_flg2[idx + app.btl_ply_max] & 4194304) != 0)
				{
					rnd *= 2;
				}
				rnd += this.soubi_kouka_chk(app, -1, 151) / 2;
				if (this.btl_support_skl_chk(app) == 27)
				{
					rnd += 100;
				}
				if (rnd >= 500)
				{
					rnd = 499;
				}
				int cnt = this.iwa_tbl[iwa_idx].Length / 2;
				int i;
				for (i = 0; i < cnt; i++)
				{
					total += (int)this.iwa_tbl[iwa_idx][i * 2 + 1];
					if (rnd < total)
					{
						app.takara_item_idx[idx, 0] = this.iwa_tbl[iwa_idx][i * 2];
						i++;
						if (i >= cnt)
						{
							i = cnt - 1;
						}
						app.takara_item_idx[idx, 1] = this.iwa_tbl[iwa_idx][i * 2];
						break;
					}
				}
			}
			if (this.srnd(app) % 100 < this.kara_percent[iwa_idx] + kara_add)
			{
				app.takara_kara_flg[idx] = true;
			}
		}
		// The first run stores the results in column keep_idx (mayose_btl_chk in mayose battles, 0
		// otherwise). Retries overwrite the fresh rolls with the stored ones, so a retried battle
		// yields the same contents.
		if (app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk))
		{
			app.takara_item_idx_kp[idx, keep_idx] = app.takara_item_idx[idx, 0];
			app.takara_item_idx_kp2[idx, keep_idx] = app.takara_item_idx[idx, 1];
			app.takara_kara_flg_kp[idx, keep_idx] = app.takara_kara_flg[idx];
		}
		else
		{
			app.takara_item_idx[idx, 0] = app.takara_item_idx_kp[idx, keep_idx];
			app.takara_item_idx[idx, 1] = app.takara_item_idx_kp2[idx, keep_idx];
			app.takara_kara_flg[idx] = app.takara_kara_flg_kp[idx, keep_idx];
		}
	}
	/// <summary>
	/// idx is a character index here, so the table reads subtract btl_ply_max. With
	/// takara_rare_lv_up_flg set, mode != 0 and a 40% roll, slot 1 is used instead of slot 0.
	/// </summary>
	private void get_takara_set(gameSystem.GameLib app, int idx, int mode)
	{
		int rare_idx = 0;
		if (app.takara_rare_lv_up_flg && this.srnd(app) % 100 < 40 && mode != 0)
		{
			rare_idx = 1;
		}
		// Mode 0 only sets flg bit 131072 and returns, on both branches.
		if (app.takara_kara_flg[idx - app.btl_ply_max] || app.turuhasi_flg)
		{
			if (mode == 0)
			{
				app.btl_chr_flg[idx] |= 131072;
				return;
			}
			if (app.btl_emy_no[idx - app.btl_ply_max] == 29)
			{
				// Grants from row scr_flg[218] of lv_toppa_bonus_taru_tbl, whose three entries per
				// row hold the item at +1 and the count at +2. Units are added one at a time while
				// fewer than 99 are held, and then the row advances.
				this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)this.lv_toppa_bonus_taru_tbl[(int)(app.scr_flg[218] * 3) + 1]] + "を", string.Concat(this.lv_toppa_bonus_taru_tbl[(int)(app.scr_flg[218] * 3) + 2], "個手に入れた！"), 80);
				for (int i = 0; i < (int)this.lv_toppa_bonus_taru_tbl[(int)(app.scr_flg[218] * 3) + 2]; i++)
				{
					if (this.get_have_item_num(app, (int)this.lv_toppa_bonus_taru_tbl[(int)(app.scr_flg[218] * 3) + 1], 0) < 99)
					{
						this.item_chk(app, (int)this.lv_toppa_bonus_taru_tbl[(int)(app.scr_flg[218] * 3) + 1], 1);
					}
				}
				app.scr_flg[218] += 1;
			}
			else if (app.takara_item_idx[idx - app.btl_ply_max, rare_idx] == 346)
			{
				int add_num = 1;
				int rnd = this.srnd(app) % (app.btl_emy_no[idx - app.btl_ply_max] - 169 + 1);
				this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx]], "を発見した！", 80);
				// Item 346 adds 1 to btl_shouhi_agp_num, which is capped so that it plus
				// kakin_dat_get stays within 99999. At 99990 and 10 the sum would be 100000, so
				// the value becomes 9.
				app.btl_shouhi_agp_num += (int)add_num;
				if (this.kakin_dat_get(app) + app.btl_shouhi_agp_num > 99999L)
				{
					app.btl_shouhi_agp_num = 99999 - this.kakin_dat_get(app);
				}
			}
			else if (app.takara_item_idx[idx - app.btl_ply_max, rare_idx] >= 100 && (int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx] < 180)
			{
				// Codes 100..179 are weapon codes from the weapon branch and are handed to
				// btl_wep_get.
				int no = this.btl_wep_get(app, (int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx], (int)app.scr_hensu[899], 1, 0);
				this.btl_msg_log_set(app, this.get_have_wep_name_code(app, no, 2), "を発見した！", 80);
			}
			else
			{
				if (app.btl_emy_no[idx - app.btl_ply_max] >= 169)
				{
					this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx]], "を発見した！", 80);
				}
				else
				{
					this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx]], "を手に入れた！", 80);
				}
				if (app.takara_item_idx[idx - app.btl_ply_max, rare_idx] != -1 && this.get_have_item_num(app, (int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx], 0) < 99)
				{
					this.item_chk(app, (int)app.takara_item_idx[idx - app.btl_ply_max, rare_idx], 1);
				}
			}
			// Item results show for moji_time 80, while the empty messages below use 50.
			app.moji_time = (sbyte)80;
			app.kaiwa_flg = true;
			return;
		}
		else
		{
			if (mode == 0)
			{
				app.btl_chr_flg[idx] |= 131072;
				return;
			}
			if (app.btl_emy_no[idx - app.btl_ply_max] >= 169)
			{
				this.btl_msg_log_set2(app, "何も発見できなかった・・・", 80);
			}
			else
			{
				this.btl_msg_log_set2(app, "からっぽだった・・・", 80);
			}
			app.moji_time = 50;
			app.kaiwa_flg = true;
			return;
		}
	}
}
