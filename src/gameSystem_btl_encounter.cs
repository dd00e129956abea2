public partial class gameSystem
{
	private void pha_btl_ini2(GameLib app)
	{
		int i;
		int num;
		int btlNo;
		int lv;
		int no;
		int groupNum;
		int emy;
		int power;
		long hp;
		int emyAgi;
		int atk;
		int mag;
		int defBase;
		int agi;
		int def;
		int bonus;
		int magBase;
		int atkBase;
		int per;
		int chrHp;
		int chrMp;
		int baseStat;
		int keepIdx;
		int tryCnt;
		int odds;
		int roll;
		int kouka;
		bool bigSet = false;
		bool leaderSet = false;
		narabi_chk(app);
		// This whole player pass runs only when the battle is not a mayose continuation. Slot i of
		// scr_hensu[1211..1216] holds a member number or -1. Slots 0 to 2 are the front row and
		// slots 3 to 5 the back row; slot i+3 is the partner of front slot i. Member numbers below
		// 5 take the human branch, and 5 or more index the otomon list at 409 + (no - 5).
		if (app.btl_mayose_next_btl_flg == 0)
		{
			app.nor_atk_num = (sbyte)1;
			for (i = 0; i < 6; i++)
			{
				no = app.scr_hensu[1211 + i];
				if (no == -1)
				{
					continue;
				}
				num = btl_tidx_get(app, no);
				if (no < 5)
				{
					// Each human stat is the sum of several scr_hensu blocks indexed by member.
					// The display values (atk, def, mag) are clamped to 9999 below, while atkBase
					// and defBase keep the raw sum; magBase is clamped together with mag.
					atkBase = app.scr_hensu[635 + no] + app.scr_hensu[723 + no] + app.scr_hensu[1097 + no] + app.scr_hensu[1129 + no];
					atk = atkBase;
					mag = magBase = app.scr_hensu[659 + no] + app.scr_hensu[747 + no] + app.scr_hensu[1121 + no];
					defBase = def = app.scr_hensu[651 + no] + app.scr_hensu[731 + no] + app.scr_hensu[1105 + no] + app.scr_hensu[1137 + no];
					agi = app.scr_hensu[667 + no] + app.scr_hensu[739 + no] + app.scr_hensu[1113 + no];
					if (def > 9999)
					{
						def = 9999;
					}
					if (atk > 9999)
					{
						atk = 9999;
					}
					if (mag > 9999)
					{
						mag = (magBase = 9999);
					}
					per = 0;
					app.btl_chr_area[num] = (short)i;
					// The row decides which effect is read for the percentage boost. A front
					// member takes effect 167 from its back partner, and only when that partner
					// slot is filled. A back member takes effect 218 from the front slot i - 3.
					if (i < 3)
					{
						if (app.scr_hensu[1211 + i + 3] != -1)
						{
							per = soubi_kouka_chk_sub(app, i + 3, 167, 3);
						}
					}
					else
					{
						per = soubi_kouka_chk_sub(app, i - 3, 218, 3);
					}
					// btl_support_skl_chk returns one active support skill id. Only one of these
					// branches applies: 1 adds 5 to per but only for member 2, 11 adds 5% agility
					// and 23 adds 10%.
					if (btl_support_skl_chk(app) == 1 && no == 2)
					{
						per += 5;
					}
					else if (btl_support_skl_chk(app) == 11)
					{
						agi += agi * 5 / 100;
					}
					else if (btl_support_skl_chk(app) == 23)
					{
						agi += agi * 10 / 100;
					}
					// The percentage is applied to the base values, and the displayed atk and def
					// are re-derived from them. For example, atkBase 1000 with per 10 gives 1100
					// for both.
					if (per != 0)
					{
						atkBase += atkBase * per / 100;
						atk = atkBase;
						defBase += defBase * per / 100;
						def = defBase;
						mag += mag * per / 100;
						agi += agi * per / 100;
					}
					// Effect 74 moves half of the defence into attack. For example, defBase 800
					// becomes 400 for def, and 400 is added to atk.
					if (soubi_kouka_chk_sub(app, num, 74, 3) != 0)
					{
						def = (defBase = defBase / 2);
						atk += defBase;
					}
					// A weapon code of 100 or more adds its attack once, and once more when effect
					// 236 is present. An armour code of 180 or more indexes amr_def_tbl from 0.
					if (app.scr_hensu[675 + no] >= 100)
					{
						atk += get_equ_wep_atk(app, no, 3);
						if (soubi_kouka_chk_sub(app, num, 236, 3) != 0)
						{
							atk += get_equ_wep_atk(app, no, 3);
						}
					}
					if (app.scr_hensu[683 + no] >= 180)
					{
						def += amr_def_tbl[app.scr_hensu[683 + no] - 180];
					}
				}
				else
				{
					// Otomon stats come from otomon_para_get, keyed by the otomon id and by the
					// member in slot i - 3; parameter 3 is attack, 5 magic, 4 defence and 6
					// agility in this call pattern.
					atkBase = otomon_para_get(app, app.scr_hensu[409 + (no - 5)], 3, app.scr_hensu[1211 + i - 3]);
					atk = atkBase;
					mag = (magBase = otomon_para_get(app, app.scr_hensu[409 + (no - 5)], 5, app.scr_hensu[1211 + i - 3]));
					def = (defBase = otomon_para_get(app, app.scr_hensu[409 + (no - 5)], 4, app.scr_hensu[1211 + i - 3]));
					agi = otomon_para_get(app, app.scr_hensu[409 + (no - 5)], 6, app.scr_hensu[1211 + i - 3]);
					if (def > 9999)
					{
						def = 9999;
					}
					if (atk > 9999)
					{
						atk = 9999;
					}
					if (mag > 9999)
					{
						mag = (magBase = 9999);
					}
					// Effect 139 is read with -1 and boosts only attack and magic. Effect 158
					// comes from the member in the area returned for i - 3 and boosts all four
					// stats. Back-row otomon also take effect 218.
					per = soubi_kouka_chk_sub(app, -1, 139, 3);
					if (per != 0)
					{
						atkBase += atkBase * per / 100;
						atk = atkBase;
						magBase += magBase * per / 100;
						mag = magBase;
					}
					per = soubi_kouka_chk_sub(app, btl_area_chr_get(app, i - 3), 158, 3);
					if (per != 0)
					{
						atkBase += atkBase * per / 100;
						atk = atkBase;
						defBase += defBase * per / 100;
						def = defBase;
						mag += mag * per / 100;
						agi += agi * per / 100;
					}
					if (i >= 3)
					{
						per = soubi_kouka_chk_sub(app, btl_area_chr_get(app, i - 3), 218, 3);
						if (per != 0)
						{
							atkBase += atkBase * per / 100;
							atk = atkBase;
							defBase += defBase * per / 100;
							def = defBase;
							mag += mag * per / 100;
							agi += agi * per / 100;
						}
					}
				}
				chrHp = chr_para_get(app, no, 8);
				chrMp = chr_para_get(app, no, 6);
				// A front member's HP and MP include its back partner's HP and MP, so a filled
				// back slot enlarges the front character's pools.
				if (i < 3 && app.scr_hensu[1211 + i + 3] != -1)
				{
					chrHp += chr_para_get(app, app.scr_hensu[1211 + i + 3], 8);
					chrMp += chr_para_get(app, app.scr_hensu[1211 + i + 3], 6);
				}
				bonus = app.scr_hensu[579 + no] + app.scr_hensu[715 + no] + app.scr_hensu[891 + no];
				baseStat = app.scr_hensu[571 + no];
				// The player is registered with kind 0, and the negative value -(1 + no)
				// identifies the member: member 0 becomes -1 and member 4 becomes -5.
				btl_chr_make(app, 0, chrHp, chrMp, bonus, baseStat, atk, atkBase, def, defBase, mag, magBase, agi, -(1 + no), 0, app.scr_hensu[1201 + no], 1, i, app.scr_hensu[899 + no], 0);
				// Support skill 35 gives each front-row member a 50% all-stat boost with a wait of
				// 20.
				if (i < 3)
				{
					per = 0;
					if (btl_support_skl_chk(app) == 35)
					{
						per = 50;
					}
					if (per != 0)
					{
						para_all_up_set(app, num, per, 20);
					}
				}
				// The scale shrinks toward the left column and toward the front row. For i = 0 it
				// is 1.2 - 0.0575*2 - 0.02 = 1.065, for i = 2 it is 1.18, for i = 3 it is 1.085
				// and for i = 5 it is 1.2. The kp copies keep the value for later restoration.
				app.btl_chr_scale_kp[num, 0] = (app.btl_chr_scale[num, 0] = 1.2f - 0.0575f * (float)(3 - (i % 3 + 1)) - 0.02f * (float)(1 - i / 3));
				app.btl_chr_scale_kp[num, 1] = (app.btl_chr_scale[num, 1] = 1.2f - 0.0575f * (float)(3 - (i % 3 + 1)) - 0.02f * (float)(1 - i / 3));
				app.btl_chr_scale_kp[num, 2] = (app.btl_chr_scale[num, 2] = 1f);
				// Otomon flagged by hanten_otomo_chk are mirrored by negating the x scale, and the
				// kp copy follows. Attribute masks are built as 1 << attribute, from the otomon
				// data or from ini_ply_data.
				if (no >= 5)
				{
					if (hanten_otomo_chk(app.scr_hensu[409 + (no - 5)]) != 0)
					{
						app.btl_chr_scale[num, 0] *= -1f;
						app.btl_chr_scale_kp[num, 0] = app.btl_chr_scale[num, 0];
					}
					app.btl_ply_zoku[num] = (sbyte)(1 << otomon_para_get(app, app.scr_hensu[409 + (no - 5)], 0));
				}
				else
				{
					app.btl_ply_zoku[num] = (sbyte)(1 << ini_ply_data[no][1]);
				}
			}
			btl_brain_set(app);
			num = 0;
		}
		else
		{
			// In a mayose continuation the party is not rebuilt; the character and death counts
			// are reset to the player counts, so enemy slots start right after the players again.
			app.btl_chr_max = app.btl_ply_max;
			app.btl_chr_death = app.btl_ply_death;
		}
		btlNo = app.scr_hensu[478];
		no = 0;
		// Monster groups are chosen in one of three ways. A mayose retry whose saved index reaches
		// the current one replays the saved groups. A fresh battle rolls new ones through
		// now_monster_set. A normal retry keeps now_monster_group_tbl as it was.
		if (app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk)
		{
			for (i = 0; i < 4; i++)
			{
				app.now_monster_group_tbl[i] = app.now_monster_group_keep_tbl[i, app.mayose_btl_chk];
			}
		}
		else if (app.btl_retry_flg == 0)
		{
			now_monster_set(app, btlNo);
		}
		monster_set(app, btlNo);
		btl_mon_name_get(app, btlNo);
		area_data_del(app);
		num = 0;
		groupNum = 0;
		app.wlong_emy_num = (sbyte)0;
		// groupNum counts the non-empty group entries; lv serves as a temporary counter here and
		// is reset to 0 to track the highest enemy level.
		for (lv = 0; lv < 4; lv++)
		{
			if (app.now_monster_group_tbl[lv] != -1)
			{
				groupNum++;
			}
		}
		lv = 0;
		app.leader_kouka = -1;
		app.middle_emy_flg = false;
		// Variant and treasure flags are cleared before any enemy is placed, so the checks below
		// decide each of them anew.
		app.big_emy_flg = (app.leader_emy_flg = (app.emy_taru_iwa_flg = (app.emy_heni_flg = (app.big_emy_flg = false))));
		for (i = 0; i < 4; i++)
		{
			// During mayose battles every group entry, including empty ones, is copied to the keep
			// column before the skip test, so a later retry can restore the full table.
			if (app.mayose_btl_flg)
			{
				app.now_monster_group_keep_tbl[i, app.mayose_btl_chk] = app.now_monster_group_tbl[i];
			}
			if (app.now_monster_group_tbl[i] < 0)
			{
				continue;
			}
			// Enemy data index emy follows num, which grows only for placed enemies. Each continue
			// below therefore drops the group and reuses the same emy for the next one.
			keepIdx = 0;
			if (app.mayose_btl_flg)
			{
				keepIdx = app.mayose_btl_chk;
			}
			emy = num;
			// This condition, repeated throughout, means "fresh roll": no normal retry, and no
			// mayose retry that reaches the saved index. Otherwise the kp_ tables replay the
			// earlier outcome.
			if (app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk))
			{
				app.kp_mon_set_area_tbl[emy, keepIdx] = -1;
				app.kp_leader_emy_flg[emy, keepIdx] = false;
				app.kp_big_emy_flg[emy, keepIdx] = false;
				app.kp_kachin_emy_flg[emy, keepIdx] = false;
				app.kp_bom_emy_flg[emy, keepIdx] = false;
			}
			// Battle numbers below 150 pick random areas, and 150 or more use fixed ones. Areas 6
			// to 14 appear to form a 3-column grid, where column is (no - 6) % 3 and row is (no -
			// 6) / 3.
			if (app.scr_hensu[478] < 150)
			{
				if (app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk))
				{
					tryCnt = 0;
					if (area_free_chk(app, app.monster_dat_tbl[emy][1], groupNum, emy) == 0)
					{
						continue;
					}
					if (app.monster_dat_tbl[emy][1] == 4)
					{
						// For size class 4, draws of 6 to 11 are retried until one passes. The
						// loop rejects column 2 and every row but 0, so only 6 or 7 can pass, and
						// both that area and the one 3 further must be free. After 200 tries the
						// enemy is dropped.
						do
						{
							no = 6 + srnd(app) % 6;
							tryCnt++;
							if (tryCnt >= 200)
							{
								break;
							}
						}
						while (((no - 6) % 3 == 2 || (no - 6) / 3 != 0 || area_chr_chk(app, no, 1) != 0 || area_chr_chk(app, no + 3, 1) != 0));
					}
					else if (app.monster_dat_tbl[emy][1] == 3)
					{
						// Size class 3 always asks for area 10 with area 9 free. It cannot change
						// between tries, so if either area is taken, the loop runs until the
						// 200-try cap drops the enemy.
						do
						{
							no = 10;
							tryCnt++;
							if (tryCnt >= 200)
							{
								break;
							}
						}
						while (area_chr_chk(app, no, 1) != 0 || area_chr_chk(app, no - 1, 1) != 0);
					}
					else if (num == 0)
					{
						// The first placed enemy of normal size takes area 6 or 7 without an
						// occupancy check. Later ones draw 6 to 14 and must avoid column 2 and row
						// 2, leaving 6, 7, 9 or 10.
						no = 6 + srnd(app) % 2;
					}
					else
					{
						do
						{
							no = 6 + srnd(app) % 9;
							tryCnt++;
							if (tryCnt >= 200)
							{
								break;
							}
						}
						while ((no - 6) % 3 == 2 || (no - 6) / 3 == 2 || area_chr_chk(app, no, 1) != 0);
					}
					// With at most one group, the first group is forced to area 10 after the draw.
					// The 200-try test still runs afterwards, so an exhausted search drops the
					// enemy anyway.
					if (groupNum <= 1 && i == 0)
					{
						no = 10;
					}
					if (tryCnt >= 200)
					{
						continue;
					}
				}
				else
				{
					// On a replay the saved area is reused, and an enemy that was not placed
					// before (-1) stays unplaced.
					if (app.mayose_btl_flg)
					{
						app.mon_set_area_tbl[emy] = app.kp_mon_set_area_tbl[emy, keepIdx];
					}
					if (app.mon_set_area_tbl[emy] >= 0)
					{
						no = app.mon_set_area_tbl[emy];
					}
					else
					{
						continue;
					}
				}
			}
			else
			{
				int[] ei_pos_tbl = new int[6] { 0, 1, 3, 4, 6, 7 };
				no = 6 + ei_pos_tbl[i];
			}
			app.big_emy_flg2 = (app.big_emy_flg = false);
			app.mon_set_area_tbl[emy] = (short)no;
			// Enemy scale is size column 2 times the default size, divided by 100. For example,
			// 120 * 100 / 100 gives 120.
			app.btl_chr_scale[emy + app.btl_ply_max, 0] = (float)app.monster_dat_tbl[emy][2] * (float)btl_mon_def_size_get(app, emy, 0) / 100f;
			app.btl_chr_scale[emy + app.btl_ply_max, 1] = (float)app.monster_dat_tbl[emy][2] * (float)btl_mon_def_size_get(app, emy, 1) / 100f;
			app.btl_chr_scale[emy + app.btl_ply_max, 2] = 1f;
			area_emy_idx_set(app, no, emy + app.btl_ply_max, app.monster_dat_tbl[emy][1]);
			if (app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk))
			{
				app.kp_mon_set_area_tbl[emy, keepIdx] = app.mon_set_area_tbl[emy];
			}
			// Variant rolls happen only when btl_esc_flg is set, scr_hensu[1] is at least 120 and
			// the group is not 29. Each roll passes on a remainder of 0 or below.
			if (app.btl_esc_flg && app.scr_hensu[1] >= 120 && app.now_monster_group_tbl[i] != 29)
			{
				if (!bigSet)
				{
					int bigChance = 0;
					bool forceBig = false;
					if (bigChance != -1)
					{
						// Effect 85 can force the big variant with its percentage chance. Without
						// it, odds 25 gives about 1 in 25, or 1 in 20 once scr_flg[140] reaches 3.
						// On replays the kept kp_big_emy_flg decides instead.
						if (app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk) && srnd(app) % 100 < soubi_kouka_chk(app, -1, 85))
						{
							forceBig = true;
						}
						odds = 25;
						if (app.scr_flg[140] >= 3)
						{
							odds -= 5;
						}
						// Only one big enemy is allowed per battle (bigSet). It lowers
						// btl_short_cut_num by 5, sets flag bit 4194304 and a colour tint, and
						// enlarges size class 0 and classes above 4 by 1.2; the other classes are
						// enlarged by 1.1.
						if ((srnd(app) % odds <= bigChance && app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)) || ((app.btl_retry_flg != 0 || (app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk)) && app.kp_big_emy_flg[emy, keepIdx]) || forceBig)
						{
							bigSet = true;
							app.btl_short_cut_num -= 5;
							app.btl_chr_flg2[emy + app.btl_ply_max] |= 4194304;
							app.btl_chr_col[emy + app.btl_ply_max, 0] = 1f;
							app.btl_chr_col[emy + app.btl_ply_max, 1] = 0.1f;
							app.btl_chr_col[emy + app.btl_ply_max, 2] = 0.1f;
							if (app.monster_dat_tbl[emy][1] == 1)
							{
								app.btl_chr_scale[emy + app.btl_ply_max, 0] *= 1.1f;
								app.btl_chr_scale[emy + app.btl_ply_max, 1] *= 1.1f;
							}
							else if ((app.monster_dat_tbl[emy][1] == 4) || (app.monster_dat_tbl[emy][1] == 3))
							{
								app.btl_chr_scale[emy + app.btl_ply_max, 0] *= 1.1f;
								app.btl_chr_scale[emy + app.btl_ply_max, 1] *= 1.1f;
							}
							else if (app.monster_dat_tbl[emy][1] == 2)
							{
								app.btl_chr_scale[emy + app.btl_ply_max, 0] *= 1.1f;
								app.btl_chr_scale[emy + app.btl_ply_max, 1] *= 1.1f;
							}
							else
							{
								app.btl_chr_scale[emy + app.btl_ply_max, 0] *= 1.2f;
								app.btl_chr_scale[emy + app.btl_ply_max, 1] *= 1.2f;
							}
							app.big_emy_flg = true;
							app.emy_heni_flg = true;
							app.kp_big_emy_flg[emy, keepIdx] = true;
						}
					}
				}
				// Only one leader is allowed per battle. Fresh rolls use odds 35, or 30 at
				// scr_flg[140] of 3 or more; normal retries replay kp_leader_emy_flg. A leader
				// sets bit 67108864, lowers the short-cut count by 3, grows by 1.1 and draws
				// leader_kouka from 0 to 9.
				if (!app.leader_emy_flg)
				{
					bool forceLeader = false;
					odds = 35;
					if (app.scr_flg[140] >= 3)
					{
						odds -= 5;
					}
					if ((srnd(app) % odds <= 0 || forceLeader) && app.btl_retry_flg == 0)
					{
						leaderSet = true;
						app.btl_short_cut_num -= 3;
						app.btl_chr_flg2[emy + app.btl_ply_max] |= 67108864;
						app.btl_chr_col[emy + app.btl_ply_max, 0] = 1f;
						// The tint's second channel drops to 0.5 when the enemy is also big, so
						// the two variants can be told apart.
						if ((app.btl_chr_flg2[emy + app.btl_ply_max] & 4194304) != 0)
						{
							app.btl_chr_col[emy + app.btl_ply_max, 1] = 0.5f;
						}
						else
						{
							app.btl_chr_col[emy + app.btl_ply_max, 1] = 1f;
						}
						app.btl_chr_col[emy + app.btl_ply_max, 2] = 0f;
						app.btl_chr_scale[emy + app.btl_ply_max, 0] *= 1.1f;
						app.btl_chr_scale[emy + app.btl_ply_max, 1] *= 1.1f;
						app.leader_emy_flg = true;
						app.kp_leader_emy_flg[emy, keepIdx] = true;
						app.leader_kouka = (sbyte)(srnd(app) % 10);
						app.emy_heni_flg = true;
					}
					else if (app.btl_retry_flg != 0 && app.kp_leader_emy_flg[emy, keepIdx])
					{
						leaderSet = true;
						app.btl_short_cut_num -= 3;
						app.btl_chr_flg2[emy + app.btl_ply_max] |= 67108864;
						app.btl_chr_col[emy + app.btl_ply_max, 0] = 1f;
						if ((app.btl_chr_flg2[emy + app.btl_ply_max] & 4194304) != 0)
						{
							app.btl_chr_col[emy + app.btl_ply_max, 1] = 0.5f;
						}
						else
						{
							app.btl_chr_col[emy + app.btl_ply_max, 1] = 1f;
						}
						app.btl_chr_col[emy + app.btl_ply_max, 2] = 0f;
						app.btl_chr_scale[emy + app.btl_ply_max, 0] *= 1.1f;
						app.btl_chr_scale[emy + app.btl_ply_max, 1] *= 1.1f;
						app.leader_emy_flg = true;
						app.kp_leader_emy_flg[emy, keepIdx] = true;
						app.leader_kouka = (sbyte)(srnd(app) % 10);
						app.emy_heni_flg = true;
					}
				}
				// bom and kachin variants need column 9 to be set and a kind in the low byte of
				// column 0 below 19, excluding 5, 6, 7 and 11 and treasure-flagged monsters. bom
				// (bit int.MinValue) rolls 1 in 20, or 15, and effect 208 can force it.
				if (app.monster_dat_tbl[emy][9] != -1)
				{
					int emyKind = app.monster_dat_tbl[emy][0] < 0 ? -1 : app.monster_dat_tbl[emy][0] & 255;
					if (emyKind < 19 && emyKind != 5 && emyKind != 6 && emyKind != 7 && emyKind != 11 && (app.monster_dat_tbl[emy][21] & SYS_KEY_BUTTON_ON) == 0)
					{
						bool forceBom = false;
						if (srnd(app) % 100 < soubi_kouka_chk(app, -1, 208))
						{
							forceBom = true;
						}
						odds = 20;
						if (app.scr_flg[140] >= 3)
						{
							odds -= 5;
						}
						if (((srnd(app) % odds <= 0 || forceBom) && app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)) || ((app.btl_retry_flg != 0 || (app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk)) && app.kp_bom_emy_flg[emy, keepIdx]))
						{
							app.btl_short_cut_num -= 10;
							app.btl_chr_flg2[emy + app.btl_ply_max] |= int.MinValue;
							app.kp_bom_emy_flg[emy, keepIdx] = true;
							app.emy_heni_flg = true;
						}
					}
					// kachin is rolled only when the enemy is not bom: 1 in 50, or 45, with effect
					// 87 able to force it. Each of these variants lowers the short-cut count by
					// 10.
					if (!app.kp_bom_emy_flg[emy, keepIdx])
					{
						bool forceKachin = false;
						if (srnd(app) % 100 < soubi_kouka_chk(app, -1, 87))
						{
							forceKachin = true;
						}
						odds = 50;
						if (app.scr_flg[140] >= 3)
						{
							odds -= 5;
						}
						if (((srnd(app) % odds <= 0 || forceKachin) && app.btl_retry_flg == 0 && (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)) || ((app.btl_retry_flg != 0 || (app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk)) && app.kp_kachin_emy_flg[emy, keepIdx]))
						{
							app.btl_short_cut_num -= 10;
							app.btl_chr_flg2[emy + app.btl_ply_max] |= 134217728;
							app.kp_kachin_emy_flg[emy, keepIdx] = true;
							app.emy_heni_flg = true;
						}
					}
				}
			}
			// The scale snapshot is taken after every variant enlargement, so the kp copy holds
			// the final size.
			app.btl_chr_scale_kp[emy + app.btl_ply_max, 0] = app.btl_chr_scale[emy + app.btl_ply_max, 0];
			app.btl_chr_scale_kp[emy + app.btl_ply_max, 1] = app.btl_chr_scale[emy + app.btl_ply_max, 1];
			app.btl_chr_scale_kp[emy + app.btl_ply_max, 2] = app.btl_chr_scale[emy + app.btl_ply_max, 2];
			// lv ends as the highest btl_emy_lv over the placed enemies and feeds btl_emy_max_lv
			// below.
			if (lv < app.btl_emy_lv[num])
			{
				lv = app.btl_emy_lv[num];
			}
			num++;
		}
		app.takara_num = 0;
		// Each player slot beyond the number of placed enemies raises btl_short_cut_num by one.
		// The variant penalties above have already been subtracted.
		app.btl_short_cut_num = (short)(app.btl_short_cut_num + (short)(app.btl_ply_max - num));
		num = 0;
		// The party level sum adds level + 1 for each human member (number below 5) in any slot.
		// Dividing by player_num_get gives btl_chr_lv_ave.
		for (i = 0; i < 6; i++)
		{
			if (app.scr_hensu[1211 + i] != -1 && app.scr_hensu[1211 + i] < 5)
			{
				num += app.scr_hensu[899 + app.scr_hensu[1211 + i]] + 1;
			}
		}
		app.btl_chr_lv_ave = (short)(num / player_num_get(app));
		app.btl_emy_max_lv = (short)(lv * slv_late[app.scr_flg[140]] / 100);
		// The level gap is added only in escapable, non-mayose battles with bit 0 of sys_save[45]
		// set; otherwise the count is zeroed. For example, an average of 30 against a scaled
		// maximum of 10 adds 20, which reaches the threshold of 16 used below.
		if (app.btl_esc_flg && (app.sys_save[45] & 1) != 0 && !app.mayose_btl_flg)
		{
			app.btl_short_cut_num = (short)(app.btl_short_cut_num + (short)(app.btl_chr_lv_ave - app.btl_emy_max_lv));
		}
		else
		{
			app.btl_short_cut_num = 0;
		}
		app.fast_emy_num = (sbyte)0;
		for (i = 0; i < 4; i++)
		{
			// emy is btl_chr_max - btl_ply_max. The code uses btl_chr_max - 1 as the character
			// just made, so each btl_chr_make call advances emy to the next monster data row.
			if (app.now_monster_group_tbl[i] < 0 || app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] < 0)
			{
				continue;
			}
			emy = app.btl_chr_max - app.btl_ply_max;
			hp = app.monster_dat_tbl[emy][6];
			power = app.monster_dat_tbl[emy][7];
			emyAgi = app.monster_dat_tbl[emy][12];
			// Support skill 2 slows enemies by 1/20 of their agility and skill 14 by 1/10. For
			// example, agility 200 becomes 190 or 180.
			if (btl_support_skl_chk(app) == 2)
			{
				emyAgi -= emyAgi / 20;
			}
			else if (btl_support_skl_chk(app) == 14)
			{
				emyAgi -= emyAgi / 10;
			}
			no = app.mon_set_area_tbl[emy];
			lv = app.monster_dat_tbl[emy][1];
			if (groupNum <= 1 && i == 0 && lv != 8)
			{
				no = 10;
			}
			// Bit 1 of column 21 multiplies HP and power by 10; hp is a long, so the product does
			// not overflow an int.
			if ((app.monster_dat_tbl[emy][21] & 1) != 0)
			{
				hp *= 10L;
				power *= 10;
			}
			int baseRate = 100;
			int defRate;
			int hpRate;
			int mpRate;
			int agiRate;
			// Every rate starts at 100 percent and is scaled by btl_nanido_param_get for the
			// monster's column 3 and the uwanose result.
			int atkRate = (agiRate = (mpRate = (hpRate = (defRate = baseRate))));
			int uwanose = btl_mon_stat_uwanose_chk(app, app.monster_dat_tbl[emy][1], app.now_monster_group_tbl[i]);
			atkRate = atkRate * btl_nanido_param_get(app, app.monster_dat_tbl[emy][3], 0, uwanose) / 100;
			agiRate = agiRate * btl_nanido_param_get(app, app.monster_dat_tbl[emy][3], 1, uwanose) / 100;
			hpRate = hpRate * btl_nanido_param_get(app, app.monster_dat_tbl[emy][3], 0, uwanose) / 100;
			mpRate = mpRate * btl_nanido_param_get(app, app.monster_dat_tbl[emy][3], 2, uwanose) / 100;
			defRate = defRate * btl_nanido_param_get(app, app.monster_dat_tbl[emy][3], 2, uwanose) / 100;
			defRate = defRate * 100 / 100;
			mpRate = mpRate * 100 / 100;
			// The big bit overrides the rates outright and lifts level 0 to 1. The other bit in
			// mask 0x1400000 is never set in this method and gives only MP 75 and agility 200.
			if ((app.btl_chr_flg2[emy + app.btl_ply_max] & 0x1400000) != 0)
			{
				if ((app.btl_chr_flg2[emy + app.btl_ply_max] & 4194304) != 0)
				{
					atkRate = 200;
					agiRate = 75;
					hpRate = 300;
					mpRate = 200;
					defRate = 200;
					if (lv == 0)
					{
						lv = 1;
					}
				}
				else
				{
					mpRate = 75;
					agiRate = 200;
				}
			}
			// bom adds 100 to hpRate. A leader then multiplies: HP triples and the others rise by
			// 75%. A big leader therefore has hpRate 300 * 3 = 900, so base HP 500 becomes 4500.
			if ((app.btl_chr_flg2[emy + app.btl_ply_max] & int.MinValue) != 0)
			{
				hpRate += 100;
			}
			if ((app.btl_chr_flg2[emy + app.btl_ply_max] & 67108864) != 0)
			{
				atkRate = atkRate * 175 / 100;
				agiRate = agiRate * 175 / 100;
				hpRate = hpRate * 300 / 100;
				mpRate = mpRate * 175 / 100;
				defRate = defRate * 175 / 100;
			}
			// When scr_flg[142] is set, all rates are replaced by 100 + 8 * scr_hensu[270]; for
			// example, 3 gives 124.
			if (app.scr_flg[142] != 0)
			{
				defRate = (mpRate = (hpRate = (agiRate = (atkRate = 100))));
				atkRate += app.scr_hensu[270] * 8;
				agiRate += app.scr_hensu[270] * 8;
				hpRate += app.scr_hensu[270] * 8;
				mpRate += app.scr_hensu[270] * 8;
				defRate += app.scr_hensu[270] * 8;
			}
			// kachin clears column 9, and any HP of 5 or more drops to 20 percent. Once column 9
			// is -1, mpRate is forced to 100 below, so the MP argument becomes -1.
			if ((app.btl_chr_flg2[emy + app.btl_ply_max] & 134217728) != 0)
			{
				app.monster_dat_tbl[emy][9] = -1;
				if (hp >= 5L)
				{
					hpRate = 20;
				}
			}
			if (app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999)
			{
				mpRate = (hpRate = (agiRate = (atkRate = 100)));
				hpRate = 100;
				if (hp == 0L)
				{
					hp = 9999999L;
				}
			}
			// With scr_flg[29] set, battle 150 uses fixed, very large multipliers.
			if (app.scr_flg[29] != 0 && app.scr_hensu[478] == 150)
			{
				atkRate = 1000000;
				agiRate = 1000000;
				hpRate = 2000000;
				mpRate = 10000;
				defRate = 100000;
			}
			if (app.monster_dat_tbl[emy][9] == -1)
			{
				mpRate = 100;
			}
			mon_zukan_set(app, app.now_monster_group_tbl[i], 1);
			if (hanten_emy_chk(app.monster_dat_tbl[emy][0] < 0 ? -1 : app.monster_dat_tbl[emy][0] & 255) != 0)
			{
				app.btl_chr_scale[emy + app.btl_ply_max, 0] *= -1f;
			}
			app.btl_chr_scale_kp[emy + app.btl_ply_max, 0] = app.btl_chr_scale[emy + app.btl_ply_max, 0];
			app.btl_chr_scale_kp[emy + app.btl_ply_max, 1] = app.btl_chr_scale[emy + app.btl_ply_max, 1];
			app.btl_chr_scale_kp[emy + app.btl_ply_max, 2] = app.btl_chr_scale[emy + app.btl_ply_max, 2];
			// Every stat is scaled as value * rate / 100 with integer division, so the fractions
			// are dropped. HP is computed in long and cast back to int.
			btl_chr_make(app, 1, (int)(hp * hpRate / 100), (int)(hp * hpRate / 100), power * atkRate / 100, power * atkRate / 100, app.monster_dat_tbl[emy][8] * defRate / 100, app.monster_dat_tbl[emy][8] * defRate / 100, app.monster_dat_tbl[emy][9] * mpRate / 100, 0, app.monster_dat_tbl[emy][10] * atkRate / 100, app.monster_dat_tbl[emy][11] * atkRate / 100 * 100 / 100, emyAgi * agiRate / 100, app.monster_dat_tbl[emy][0], 0, 0, lv, no, 0, app.monster_dat_tbl[emy][21]);
			// Enemies without the bom bit get entry 3 of their steal_end_chk row set.
			if ((app.btl_chr_flg2[app.btl_chr_max - 1] & int.MinValue) == 0)
			{
				app.steal_end_chk[app.btl_chr_max - 1 - app.btl_ply_max][3] = true;
			}
			area_emy_idx_set(app, no, app.btl_chr_max - 1, app.monster_dat_tbl[emy][1]);
			app.btl_emy_no[emy] = app.now_monster_group_tbl[i];
			lv = app.monster_dat_tbl[emy][20] - 1;
			if (app.monster_dat_tbl[emy][20] != 0)
			{
				monster_skill_tbl_set(app, emy, lv, 5);
			}
			// Treasure-flagged monsters numbered outside 163 to 168 get an item, except number 29,
			// which is marked through takara_kara_flg instead. Their agility is moved into
			// takara_spd and zeroed on the character.
			if ((app.monster_dat_tbl[emy][21] & SYS_KEY_BUTTON_ON) != 0)
			{
				if (app.btl_emy_no[emy] < 163 || app.btl_emy_no[emy] >= 169)
				{
					if (app.btl_emy_no[emy] != 29)
					{
						get_kibako_item_set(app, emy);
					}
					else
					{
						app.takara_kara_flg[emy] = true;
					}
				}
				btl_emy_animation_req(app.btl_chr_max - 1 - app.btl_ply_max, 7, 0f);
				app.takara_spd[emy] = app.btl_chr_agl[app.btl_chr_max - 1];
				app.btl_chr_agl[app.btl_chr_max - 1] = 0;
				app.takara_num++;
				app.emy_taru_iwa_flg = true;
			}
			app.btl_mst_thk[emy] = (short)app.monster_dat_tbl[emy][19];
			// The tag table row is read in pairs of (chance, value). Each pair rolls against its
			// chance and the first success picks the value. With row {30, a, 100, b}, a wins 30%
			// of the time. Otherwise b wins, since a chance of 100 always passes.
			lv = 0;
			while (true)
			{
				roll = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[emy]][0]][lv];
				if (srnd(app) % 100 < roll)
				{
					break;
				}
				lv += 2;
			}
			app.btl_mst_tag_thk[emy] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[emy]][0]][lv + 1];
			app.btl_mst_zoku[emy] = (sbyte)app.monster_dat_tbl[emy][13];
			jskill_chk(app, emy + app.btl_ply_max, 1);
			app.btl_mst_max++;
			app.fast_emy_num = (sbyte)(app.fast_emy_num + 1);
		}
		efe_pos_hosei_data_init(app);
		// Effect 50 lowers all stats of every enemy and sets a wait of 48 frames for the later
		// status effects.
		kouka = soubi_kouka_chk(app, -1, 50);
		int waitTime = 0;
		if (kouka != 0)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				para_all_down_set(app, i, kouka, 100, 0, 0, 0);
				waitTime = 48;
			}
		}
		// Effect 213 applies one of four random stat changes to each enemy. The roll argument is
		// -50 in escapable battles and -25 otherwise, and the wait becomes 12.
		kouka = soubi_kouka_chk(app, -1, 213);
		if (kouka != 0)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				roll = -50;
				if (!app.btl_esc_flg)
				{
					roll = -25;
				}
				num = srnd(app) % 4;
				if (num == 0)
				{
					para_chg_dat_set(app, i, kouka * -1, 0, 4, 5, 5, 15, roll, 1);
				}
				else if (num == 1)
				{
					para_chg_dat_set(app, i, kouka * -1, 0, 5, 5, 5, 16, roll, 1);
				}
				else if (num == 2)
				{
					para_chg_dat_set(app, i, kouka * -1, 0, 7, 5, 5, 18, roll, 1);
				}
				else if (num == 3)
				{
					para_chg_dat_set(app, i, kouka * -1, 0, 6, 5, 5, 17, roll, 1);
				}
				waitTime = 12;
			}
		}
		// srnd is drawn for every enemy even when kouka is 0, so the generator advances by the
		// same amount whatever the support skill.
		kouka = 0;
		if (btl_support_skl_chk(app) == 4)
		{
			kouka = 33;
		}
		else if (btl_support_skl_chk(app) == 16)
		{
			kouka = 50;
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (srnd(app) % 100 < kouka)
			{
				kyoutuu_stat_set(app, i, 9, 0, 200, waitTime);
			}
		}
		kouka = 0;
		if (btl_support_skl_chk(app) == 31)
		{
			kouka = 50;
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (srnd(app) % 100 < kouka)
			{
				kyoutuu_stat_set(app, i, 12, 0, 200, waitTime);
			}
		}
		kouka = 0;
		if (btl_support_skl_chk(app) == 32)
		{
			kouka = 50;
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (srnd(app) % 100 < kouka)
			{
				kyoutuu_stat_set(app, i, 11, 0, 200, waitTime);
			}
		}
		// Support skill 37 targets enemies with attribute 2 that are neither bom nor carry bit
		// 0x4000000 in btl_chr_flg.
		if (app.btl_esc_flg && btl_support_skl_chk(app) == 37)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				if (app.btl_mst_zoku[i - app.btl_ply_max] == 2 && (app.btl_chr_flg2[i] & int.MinValue) == 0 && (app.btl_chr_flg[i] & 0x4000000) == 0)
				{
					dcount_dat_set(app, i, 1, 0, 1);
				}
			}
		}
		if (app.scr_flg[142] != 0 && (app.scr_hensu[269] * 3 + app.scr_hensu[270]) == 1)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				para_all_up_set(app, i, 50, waitTime);
			}
		}
		int[] bossTbl;
		// In battle 171 the enemies after the first are parented to object 8, using names built
		// from bossTbl in order 5, 4, 3.
		if (app.scr_hensu[478] == 171 && GSYS.cobj_data_obj[8] != null)
		{
			bossTbl = new int[3] { 5, 4, 3 };
			for (i = app.btl_ply_max + 1; i < app.btl_chr_max; i++)
			{
				if (GSYS.cobj_data_obj[8 + (i - app.btl_ply_max)] != null)
				{
					GSYS.obj_parent_set(8, 8 + (i - app.btl_ply_max), "boss0" + bossTbl[i - (app.btl_ply_max + 1)].ToString());
				}
			}
		}
		btl_chr_pos_set(app);
		obj_size_set(app);
		btl_cam_alpha_tra_reset(app, 0);
		que_tbl_fset(app, 0, 0, app.btl_chr_max);
		// The start time is the mean agility of the first and last characters in the queue. For
		// example, 40 and 20 give 30, so every counter starts at 1200.
		app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]] + app.btl_chr_agl[app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
		for (i = 0; i < app.btl_chr_max; i++)
		{
			app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * 40;
			srnd(app);
		}
		bool noAmbush;
		noAmbush = false;
		// With threshold 10, a roll below 10 gives the first-strike result. Effect 2 can force it
		// by setting the threshold to roll + 1. Rolls of 10 or 11 give the second result, but only
		// when no big enemy is present, at least three players are in the party, scr_flg[140] is
		// non-zero and effect 223 is absent.
		i = srnd(app) % 100;
		int threshold;
		if (app.btl_esc_flg && app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0 && app.btl_short_cut_num < 16)
		{
			threshold = 10;
			if (srnd(app) % 100 < soubi_kouka_chk(app, -1, 2))
			{
				threshold = i + 1;
			}
			if (soubi_kouka_chk(app, -1, 223) != 0)
			{
				noAmbush = true;
			}
		}
		else
		{
			// A threshold of -200 blocks both results for any non-negative roll.
			threshold = -200;
		}
		// On a retry, the roll is moved just below or just above the threshold, so the previous
		// opening repeats. For example, threshold 10 with fuiuchi_flg gives i = 11.
		if (app.btl_retry_flg != 0)
		{
			if (app.sensei_flg)
			{
				i = threshold - 1;
			}
			else if (app.fuiuchi_flg)
			{
				i = threshold + 1;
			}
		}
		if (i < threshold)
		{
			btl_que_tbl_set(app, 1);
			btl_msg_log_set(app, string.Empty, "先制攻撃！", 40);
			app.sensei_flg = true;
			app.sensei_msg_wait = 40;
		}
		else if (i < threshold + 2 && !app.big_emy_flg && player_num_get(app) >= 3 && app.scr_flg[140] != 0 && !noAmbush)
		{
			btl_que_tbl_set(app, 2);
			btl_msg_log_set(app, string.Empty, "不意をつかれた！", 40);
			app.fuiuchi_flg = true;
			app.sensei_msg_wait = 40;
		}
		else
		{
			btl_que_tbl_set(app, 0);
		}
		int upWait;
		int upPer;
		for (i = 0; i < 3; i++)
		{
			if (app.scr_hensu[1211 + i] == -1)
			{
				continue;
			}
			// In fresh battles each front member checks its skills, and effect 82 sets bit
			// 33554432. Effect 83 zeroes its queue counter. With sensei_flg set, effect 185 grants
			// a 50% boost; otherwise effect 19 supplies the percentage.
			if (app.btl_mayose_next_btl_flg == 0)
			{
				upWait = 5;
				jskill_chk(app, i, 1);
				num = soubi_kouka_chk_sub(app, i, 82, 1);
				if (num != 0)
				{
					app.btl_chr_flg[i] |= 33554432;
				}
				if (soubi_kouka_chk_sub(app, i, 83, 1) != 0)
				{
					app.btl_act_que_time_cnt[i] = 0;
				}
				if (app.sensei_flg && soubi_kouka_chk_sub(app, i, 185, 1) != 0)
				{
					para_all_up_set(app, i, 50, upWait);
					upWait += 40;
				}
				else
				{
					upPer = soubi_kouka_chk(app, i, 19);
					if (upPer != 0)
					{
						para_all_up_set(app, i, upPer, upWait);
						upWait += 40;
					}
				}
			}
			// Members with a status in mask 48896, or with HP above 0 but under a fifth of the
			// maximum, play animation 4. For example, 150 of 1000 qualifies and 0 does not. A
			// filled back partner plays it too.
			if ((app.btl_chr_stat[i] & 48896) != 0 || (app.btl_chr_hp[i] != 0 && app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5))
			{
				btl_animation_req(app.scr_hensu[1211 + i], 4, 0f);
				if (i < 3 && app.scr_hensu[1211 + i + 3] != -1)
				{
					btl_animation_req(app.scr_hensu[1211 + i + 3], 4, 0f);
				}
			}
		}
		// Column 21 bit 0x1000 gives an enemy a zeroed queue counter, and enemy number 14 starts
		// with skl_count 3.
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if ((app.monster_dat_tbl[i - app.btl_ply_max][21] & 0x1000) != 0)
			{
				app.btl_act_que_time_cnt[i] = 0;
			}
			if (app.btl_emy_no[i - app.btl_ply_max] == 14)
			{
				app.skl_count[i] = (sbyte)3;
			}
		}
		app.result_start_flg = false;
		app.btl_menu_move_time = (app.btl_menu_move_time2 = 0);
		app.btl_pha = 0;
		// A count of 16 or more skips the fight. Back-row members are removed from the queue and
		// counted dead, every enemy is set dead, the phase jumps to 5 and the log and treasure
		// state are cleared. The experience and gold rates are reset to 1.
		if (app.btl_short_cut_num >= 16)
		{
			for (i = 3; i < 6; i++)
			{
				if (app.scr_hensu[1211 + i] != -1)
				{
					btl_que_chr_del(app, btl_area_chr_get(app, i));
					app.btl_ply_death++;
					app.btl_chr_death++;
				}
			}
			btl_data_ini(app);
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				btl_death_set(app, i, 1);
				app.btl_chr_flg[i] &= -33;
				app.btl_chr_flg3[i] &= -33;
			}
			app.btldeathTime = 0;
			shared_data.btl_scr_ofs_x = 0;
			shared_data.btl_scr_ofs_spd = 0;
			app.btl_pha = 5;
			btl_msg_log_clear(app);
			app.kibako_set_flg = false;
			app.kibako_open_flg = false;
			app.takara_num = 0;
			app.sftKeyChg2 = 0;
			app.get_exp_late = (app.get_gold_late = (app.get_exp_late2 = (app.get_gold_late2 = 1)));
		}
		// Shared setup then ends. The method requests a resource unload, moves gamPha to 77 and
		// fills the 960 by 640 screen before drawing the loading display.
		app.sync_time = 80;
		app.command_ini_wait_time = 8;
		GSYS.res_unload_req_flg = 1;
		app.gamPha = 77;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, b_icade_col_par_get());
	}
}
