public partial class gameSystem {
	/// <summary>
	/// Two-entry table that scr_msg_clr indexes with scr_hensu[258] and copies into app.msgFlg.
	/// That index must be 0 or 1, as it must for the two position tables in scr_msg_clr; both
	/// entries hold the same value, so the choice changes nothing here.
	/// </summary>
	private short[] msgDrw = { 0x608, 0x608 };

	/// <summary>
	/// Runs only if menu bit 32 is clear, scr_hensu[460] is positive and a map index is found. It
	/// reads the tile under the character's centre and, if that tile matches KyukaTbl[num2][0],
	/// works out a slide offset of up to one 60-unit cell along gchr_move_muki. It keeps that
	/// offset in mov_yuka_x/y[midx] and then adds the stored offset to gchr_object_x/y each call
	/// until the slide is cleared.
	/// </summary>
	private void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
	{
		if ((app.mnuFlg & 32) != 0)
		{
			return;
		}
		// Cell size. Half of it (30) is used to sample the tile at the cell centre and to round
		// the position to the nearest cell.
		int num = 60;
		if (app.scr_hensu[460] <= 0)
		{
			return;
		}
		int num2 = gctrl_map_png_idx_get(app);
		if (num2 == -1)
		{
			return;
		}
		int num3 = map_ptn_no_get(app, app.gchr_x[cidx] + num / 2, app.gchr_y[cidx] + num / 2, (int)KyukaTbl[num2][1]);
		// These three stay 0, so the second to fourth comparisons below hold only when
		// KyukaTbl[num2][0] is itself 0.
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		// The block is entered when the table gives a tile to match, or when a slide offset from
		// an earlier call is still stored.
		if (KyukaTbl[num2][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
		{
			if (num3 == (int)KyukaTbl[num2][0] || num4 == (int)KyukaTbl[num2][0] || num5 == (int)KyukaTbl[num2][0] || num6 == (int)KyukaTbl[num2][0])
			{
				int num7 = 0;
				int num8 = 0;
				GSYS.route_ctrl_init(1);
				ply_next_pos_init(app);
				// Maps direction to a full-cell offset: 0 gives +x, 1 gives -y, 2 gives -x, 3
				// gives +y, and 4 to 7 give the four diagonals. Any other value leaves the offset
				// at 0,0.
				if (app.gchr_move_muki[cidx] == 0)
				{
					num7 = 60;
					num8 = 0;
				}
				else if (app.gchr_move_muki[cidx] == 1)
				{
					num7 = 0;
					num8 = -60;
				}
				else if (app.gchr_move_muki[cidx] == 2)
				{
					num7 = -60;
					num8 = 0;
				}
				else if (app.gchr_move_muki[cidx] == 3)
				{
					num7 = 0;
					num8 = 60;
				}
				else if (app.gchr_move_muki[cidx] == 4)
				{
					num7 = 60;
					num8 = -60;
				}
				else if (app.gchr_move_muki[cidx] == 7)
				{
					num7 = 60;
					num8 = 60;
				}
				else if (app.gchr_move_muki[cidx] == 5)
				{
					num7 = -60;
					num8 = -60;
				}
				else if (app.gchr_move_muki[cidx] == 6)
				{
					num7 = -60;
					num8 = 60;
				}
				int num9 = 0;
				// Tries the offset up to cel_move_cnt times and stops at the first position that
				// mov_hit_chk reports as passable. After each blocked try, every nonzero component
				// moves toward zero by 60/cel_move_cnt. With cel_move_cnt = 4 the tries are 60,
				// 45, 30 and 15; if all are blocked, num9 ends as 1.
				for (int num10 = 0; num10 < cel_move_cnt; num10++)
				{
					num9 = mov_hit_chk(app, cidx, (short)((int)app.gchr_x[cidx] + num7), (short)((int)app.gchr_y[cidx] + num8), app.gchr_move_muki[cidx], 0);
					// A hit result counts as blocked when it is at least atrWlk[1] or has bit 8192
					// set. The same test is used in every hit check in this method.
					if (num9 >= (int)app.atrWlk[1] || (num9 & 8192) != 0)
					{
						num9 = 1;
					}
					else
					{
						num9 = 0;
						break;
					}
					if (num9 != 0)
					{
						if (num7 != 0)
						{
							if (num7 > 0)
							{
								num7 -= 60 / (int)cel_move_cnt;
							}
							else
							{
								num7 += 60 / (int)cel_move_cnt;
							}
						}
						if (num8 != 0)
						{
							if (num8 > 0)
							{
								num8 -= 60 / (int)cel_move_cnt;
							}
							else
							{
								num8 += 60 / (int)cel_move_cnt;
							}
						}
					}
				}
				// A diagonal that was blocked at every distance is retried on one axis. The x step
				// is tested first; if it is free, the direction becomes num14 (0 or 2) and the y
				// offset is dropped. Only if the x step is blocked is the y step tested; if that
				// is free, the direction becomes num13 (1 or 3) and the x offset is dropped. The
				// shrinking loop then runs again from a full cell on the axis that remains.
				if (num9 != 0 && app.gchr_move_muki[cidx] >= 4 && app.gchr_move_muki[cidx] <= 7)
				{
					num9 = 0;
					int num11;
					int num12;
					int num13;
					int num14;
					if (app.gchr_move_muki[cidx] == 4)
					{
						num7 = 60;
						num8 = -60;
						num11 = 60 / (int)cel_move_cnt;
						num12 = -(60 / (int)cel_move_cnt);
						num13 = 1;
						num14 = 0;
					}
					else if (app.gchr_move_muki[cidx] == 7)
					{
						num7 = 60;
						num8 = 60;
						num11 = 60 / (int)cel_move_cnt;
						num12 = 60 / (int)cel_move_cnt;
						num13 = 3;
						num14 = 0;
					}
					else if (app.gchr_move_muki[cidx] == 5)
					{
						num7 = -60;
						num8 = -60;
						num11 = -(60 / (int)cel_move_cnt);
						num12 = -(60 / (int)cel_move_cnt);
						num13 = 1;
						num14 = 2;
					}
					else
					{
						num7 = -60;
						num8 = 60;
						num11 = -(60 / (int)cel_move_cnt);
						num12 = 60 / (int)cel_move_cnt;
						num13 = 3;
						num14 = 2;
					}
					num9 = mov_hit_chk(app, cidx, (short)((int)app.gchr_x[cidx] + num11), app.gchr_y[cidx], app.gchr_move_muki[cidx], 0);
					if (num9 >= (int)app.atrWlk[1] || (num9 & 8192) != 0)
					{
						num9 = mov_hit_chk(app, cidx, app.gchr_x[cidx], (short)((int)app.gchr_y[cidx] + num12), app.gchr_move_muki[cidx], 0);
						if (num9 >= (int)app.atrWlk[1] || (num9 & 8192) != 0)
						{
							num9 = 1;
						}
						else
						{
							num9 = 0;
							app.gchr_move_muki[cidx] = (sbyte)num13;
							num7 = 0;
						}
					}
					else
					{
						num9 = 0;
						app.gchr_move_muki[cidx] = (sbyte)num14;
						num8 = 0;
					}
					if (num9 == 0)
					{
						for (int num15 = 0; num15 < cel_move_cnt; num15++)
						{
							num9 = mov_hit_chk(app, cidx, (short)((int)app.gchr_x[cidx] + num7), (short)((int)app.gchr_y[cidx] + num8), app.gchr_move_muki[cidx], 0);
							if (num9 >= (int)app.atrWlk[1] || (num9 & 8192) != 0)
							{
								num9 = 1;
							}
							else
							{
								num9 = 0;
								break;
							}
							if (num9 != 0)
							{
								if (num7 != 0)
								{
									if (num7 > 0)
									{
										num7 -= 60 / (int)cel_move_cnt;
									}
									else
									{
										num7 += 60 / (int)cel_move_cnt;
									}
								}
								if (num8 != 0)
								{
									if (num8 > 0)
									{
										num8 -= 60 / (int)cel_move_cnt;
									}
									else
									{
										num8 += 60 / (int)cel_move_cnt;
									}
								}
							}
						}
					}
				}
				// A direction still diagonal at this point is turned horizontal. The y offset is
				// dropped, and the direction becomes 0 for 4 and 7, or 2 for 5 and 6.
				if (app.gchr_move_muki[cidx] == 4)
				{
					num8 = 0;
					app.gchr_move_muki[cidx] = (sbyte)0;
				}
				else if (app.gchr_move_muki[cidx] == 7)
				{
					num8 = 0;
					app.gchr_move_muki[cidx] = (sbyte)0;
				}
				else if (app.gchr_move_muki[cidx] == 5)
				{
					num8 = 0;
					app.gchr_move_muki[cidx] = (sbyte)2;
				}
				else if (app.gchr_move_muki[cidx] == 6)
				{
					num8 = 0;
					app.gchr_move_muki[cidx] = (sbyte)2;
				}
				// A passable offset is stored for this and later calls. Otherwise the slide ends:
				// the offset is zeroed, route_key_wait is reset, and bits 2048 and 64 (2112) are
				// cleared.
				if (num9 == 0)
				{
					app.mov_yuka_x[midx] = (short)num7;
					app.mov_yuka_y[midx] = (short)num8;
				}
				else
				{
					GSYS.route_key_wait = 0;
					app.mov_yuka_x[midx] = (short)0;
					app.mov_yuka_y[midx] = (short)0;
					app.gchr_flg[cidx] &= ~2112;
				}
			}
			else if ((app.gchr_flg[cidx] & 2048) != 0)
			{
				app.mov_yuka_x[midx] = (short)0;
				app.mov_yuka_y[midx] = (short)0;
				app.gchr_flg[cidx] &= ~2112;
				app.ply_old_x = app.gchr_object_x[cidx];
				app.ply_old_y = app.gchr_object_y[cidx];
			}
		}
		// Bit 1024 stops the stored offset from being applied, but leaves it in place.
		if ((app.gchr_flg[cidx] & 1024) != 0)
		{
			return;
		}
		if (app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0)
		{
			return;
		}
		app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
		app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
		if (app.gchr_move_muki[cidx] == 0 || app.gchr_move_muki[cidx] == 2)
		{
			// Rounds the coordinate on the movement axis to the nearest multiple of 60; for
			// example, 95 becomes (95+30)/60*60 = 120. Integer division truncates toward zero, so
			// negative coordinates do not round the same way.
			app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + num / 2) / num * num);
		}
		else if (app.gchr_move_muki[cidx] == 1 || app.gchr_move_muki[cidx] == 3)
		{
			app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + num / 2) / num * num);
		}
		// Marks the slide as active with bits 2048 and 64. The branches above test bit 2048 and
		// clear both bits when the slide ends.
		app.gchr_flg[cidx] |= 2112;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// With sp == -1, returns the character's current stored points: the battle SP, or BP for
	/// skills 72 to 119, or the scr_hensu value outside battle. Any other sp is a cost, which is
	/// adjusted by equipment effect percentages and capped at 999. Each percentage step truncates;
	/// for example, cost 20 with a 25% reduction gives 20 - 5 = 15.
	/// </summary>
	private int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx)
	{
		if (sp == -1)
		{
			if (app.battle_flg)
			{
				sp = app.btl_chr_sp_write[idx];
				if (skl_idx >= 72 && skl_idx < 120)
				{
					sp = app.btl_chr_bp_write[idx];
				}
			}
			else
			{
				sp = app.scr_hensu[571 + app.scr_hensu[1211 + btl_tidx_get2(app, idx)]];
			}
			return sp;
		}
		if (app.otomon_zukan_flg)
		{
			return sp;
		}
		// Skills 72 to 119, or skills 120 and up whose btl_com_dat_get value is 9, get one
		// reduction. The result is clamped at 0 only in battle, so outside battle it can go
		// negative.
		if ((skl_idx >= 72 && skl_idx < 120) || (skl_idx >= 120 && btl_com_dat_get(app, skl_idx) == 9))
		{
			sp -= sp * soubi_kouka_chk(app, idx, 1) / 100;
			if (app.battle_flg && sp < 0)
			{
				sp = 0;
			}
		}
		else if (skl_idx < 72 || (skl_idx >= 120 && btl_com_dat_get(app, skl_idx) == 2))
		{
			sp += sp * soubi_kouka_chk(app, idx, 99) / 100;
			sp -= sp * soubi_kouka_chk(app, idx, 135) / 100;
			sp -= sp * soubi_kouka_chk(app, idx, 63) / 100;
			if (skill_data_tbl[skl_idx][2] == 1)
			{
				if (soubi_kouka_chk(app, idx, 154) != 0)
				{
					sp = 0;
				}
			}
			else if (skill_data_tbl[skl_idx][2] == 2 && soubi_kouka_chk(app, idx, 155) != 0)
			{
				sp = 0;
			}
			if (sp < 0)
			{
				sp = 0;
			}
		}
		if (sp > 999)
		{
			sp = 999;
		}
		return sp;
	}

	/// <summary>
	/// Returns chr unchanged; app and mode are not read.
	/// </summary>
	private int get_wep_type(GameLib app, int chr, int mode)
	{
		return chr;
	}

	/// <summary>
	/// In mode 0 a window is drawn and x moves to its right part. After that, x is the right
	/// anchor: seconds at x, a colon at x-38, minutes at x-57, a colon at x-95 and hours at x-114,
	/// with digits 19 apart. When hour is -1, every field is drawn as dashes, and minute and second
	/// are not used.
	/// </summary>
	private void time_draw(GameLib app, int x, int y, int mode, int hour, int minute, int second)
	{
		if (mode == 0)
		{
			window_draw(app, x, y, 212, 54, 8192, 0, 100);
			x += 170;
		}
		__setColor(app, 16777215);
		if (hour == -1)
		{
			for (int i = 0; i < 3; i++)
			{
				drawString_sub(app, "－", x - 114 - i * 19, y + 14, 8);
			}
		}
		else
		{
			draw_kazu_str_sub(app, hour, 1, x - 114, y + 14, 1, 8, 19);
		}
		drawString_sub(app, "：", x - 95, y + 14, 8);
		if (hour == -1)
		{
			for (int j = 0; j < 2; j++)
			{
				drawString_sub(app, "－", x - 57 - j * 19, y + 14, 8);
			}
		}
		else
		{
			draw_kazu_str_sub(app, minute, 2, x - 57, y + 14, 1, 8, 19);
		}
		drawString_sub(app, "：", x - 38, y + 14, 8);
		if (hour == -1)
		{
			for (int k = 0; k < 2; k++)
			{
				drawString_sub(app, "－", x - k * 19, y + 14, 8);
			}
		}
		else
		{
			draw_kazu_str_sub(app, second, 2, x, y + 14, 1, 8, 19);
		}
	}

	/// <summary>
	/// For each of the five slots, an equipped id (negative means empty and is skipped) is checked
	/// against the id range for its kind. An out-of-range id is replaced by the snapshot that
	/// chr_soubi_keep took, or by -1 if the snapshot is also out of range. Ranges: weapons 100 to
	/// 179, armour 180 to 227. Entries at 691, 627 and 755 accept 58 to 99 or 228 to 304, but the
	/// 691 restore accepts only a snapshot in 228 to 304.
	/// </summary>
	private void ijyou_soubi_chk(GameLib app)
	{
		for (int i = 0; i < 5; i++)
		{
			if (app.scr_hensu[675 + i] >= 0 && (app.scr_hensu[675 + i] < 100 || app.scr_hensu[675 + i] >= 180))
			{
				if (app.keep_wep_tbl[i] < 100 || app.keep_wep_tbl[i] >= 180)
				{
					app.scr_hensu[675 + i] = -1;
				}
				else
				{
					app.scr_hensu[675 + i] = app.keep_wep_tbl[i];
				}
			}
			if (app.scr_hensu[683 + i] >= 0 && (app.scr_hensu[683 + i] < 180 || app.scr_hensu[683 + i] >= 228))
			{
				if (app.keep_amr_tbl[i] < 180 || app.keep_amr_tbl[i] >= 228)
				{
					app.scr_hensu[683 + i] = -1;
				}
				else
				{
					app.scr_hensu[683 + i] = app.keep_amr_tbl[i];
				}
			}
			if (app.scr_hensu[691 + i] >= 0 && (app.scr_hensu[691 + i] < 58 || (app.scr_hensu[691 + i] >= 100 && app.scr_hensu[691 + i] < 228) || app.scr_hensu[691 + i] >= 305))
			{
				if (app.keep_ace_tbl[i] < 228 || app.keep_ace_tbl[i] >= 305)
				{
					app.scr_hensu[691 + i] = -1;
				}
				else
				{
					app.scr_hensu[691 + i] = app.keep_ace_tbl[i];
				}
			}
			if (app.scr_hensu[627 + i] >= 0 && (app.scr_hensu[627 + i] < 58 || (app.scr_hensu[627 + i] >= 100 && app.scr_hensu[627 + i] < 228) || app.scr_hensu[627 + i] >= 305))
			{
				if (app.keep_ace2_tbl[i] < 58 || (app.keep_ace2_tbl[i] >= 100 && app.keep_ace2_tbl[i] < 228) || app.keep_ace2_tbl[i] >= 305)
				{
					app.scr_hensu[627 + i] = -1;
				}
				else
				{
					app.scr_hensu[627 + i] = app.keep_ace2_tbl[i];
				}
			}
			if (app.scr_hensu[755 + i] >= 0 && (app.scr_hensu[755 + i] < 58 || (app.scr_hensu[755 + i] >= 100 && app.scr_hensu[755 + i] < 228) || app.scr_hensu[755 + i] >= 305))
			{
				if (app.keep_ace3_tbl[i] < 58 || (app.keep_ace3_tbl[i] >= 100 && app.keep_ace3_tbl[i] < 228) || app.keep_ace3_tbl[i] >= 305)
				{
					app.scr_hensu[755 + i] = -1;
				}
				else
				{
					app.scr_hensu[755 + i] = app.keep_ace3_tbl[i];
				}
			}
		}
	}

	/// <summary>
	/// Takes the snapshot of the five equipment blocks that ijyou_soubi_chk restores from. It has
	/// to run before the ids change for the restore to have a valid value.
	/// </summary>
	private void chr_soubi_keep(GameLib app)
	{
		for (int i = 0; i < 5; i++)
		{
			app.keep_wep_tbl[i] = app.scr_hensu[675 + i];
			app.keep_amr_tbl[i] = app.scr_hensu[683 + i];
			app.keep_ace_tbl[i] = app.scr_hensu[691 + i];
			app.keep_ace2_tbl[i] = app.scr_hensu[627 + i];
			app.keep_ace3_tbl[i] = app.scr_hensu[755 + i];
		}
	}

	/// <summary>
	/// Each mode adds the three scr_hensu blocks for that stat at offset chr. Modes 0 and 1 also
	/// add the equipped weapon attack or armour defence (armour table index is id - 180); modes 2
	/// and 3 are the same sums without equipment. Modes 6 and 8 cap at 99999 and every other mode
	/// at 9999. An unknown mode returns 0.
	/// </summary>
	private int chr_para_get(GameLib app, int chr, int mode)
	{
		int result = 0;
		if (mode == 6)
		{
			result = sint_get2(app, app.scr_hensu, 555 + chr, 1276 + chr);
		}
		else if (mode == 8)
		{
			result = sint_get2(app, app.scr_hensu, 563 + chr, 1284 + chr) + sint_get2(app, app.scr_hensu, 707 + chr, 1292 + chr) + sint_get2(app, app.scr_hensu, 883 + chr, 1300 + chr);
		}
		else if (mode == 7)
		{
			result = app.scr_hensu[571 + chr];
		}
		else if (mode == 9)
		{
			result = app.scr_hensu[579 + chr] + app.scr_hensu[715 + chr] + app.scr_hensu[891 + chr];
		}
		else if (mode == 0 || mode == 2)
		{
			result = app.scr_hensu[635 + chr] + app.scr_hensu[723 + chr] + app.scr_hensu[1097 + chr];
			if (mode == 0 && app.scr_hensu[675 + chr] >= 100)
			{
				result += get_equ_wep_atk(app, chr, 3);
			}
		}
		else if (mode == 1 || mode == 3)
		{
			result = app.scr_hensu[651 + chr] + app.scr_hensu[731 + chr] + app.scr_hensu[1105 + chr];
			if (mode == 1 && app.scr_hensu[683 + chr] >= 180)
			{
				result += (int)amr_def_tbl[app.scr_hensu[683 + chr] - 180];
			}
		}
		else if (mode == 4)
		{
			result = app.scr_hensu[659 + chr] + app.scr_hensu[747 + chr] + app.scr_hensu[1121 + chr];
		}
		else if (mode == 5)
		{
			result = app.scr_hensu[667 + chr] + app.scr_hensu[739 + chr] + app.scr_hensu[1113 + chr];
		}
		if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
		{
			if (result > 9999)
			{
				result = 9999;
			}
		}
		else if (mode == 6 || mode == 8)
		{
			if (result > 99999)
			{
				result = 99999;
			}
		}
		else if (result > 9999)
		{
			result = 9999;
		}
		return result;
	}

	/// <summary>
	/// Records one more item for a place, using four slots of [place, count]. The first slot that
	/// is empty (key 0) or already holds tbox_pla_no is used. With -1 the place comes from
	/// scr_hensu[421], and slot 0 is always the one taken, overwriting its key. If all four slots
	/// hold other places, nothing is recorded.
	/// </summary>
	private void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
	{
		for (int i = 0; i < 4; i++)
		{
			if ((int)app.map_item_max_keep_tbl[i][0] == 0 || (int)app.map_item_max_keep_tbl[i][0] == tbox_pla_no || tbox_pla_no == -1)
			{
				if (tbox_pla_no == -1)
				{
					tbox_pla_no = (int)app.scr_hensu[421];
				}
				app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][1]++;
				break;
			}
		}
	}

	/// <summary>
	/// Returns the count stored for sav_pla_no, or 0 if no slot holds it.
	/// </summary>
	private int map_item_max_get(GameLib app, int sav_pla_no)
	{
		int result = 0;
		for (int i = 0; i < 4; i++)
		{
			if ((int)app.map_item_max_keep_tbl[i][0] == sav_pla_no)
			{
				result = (int)app.map_item_max_keep_tbl[i][1];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Updates the money total at 469, capping it at 99999999. A negative amount is also added as a
	/// positive value to the spent total at 1166, which is capped too. If the spend is more than
	/// the money held, only the amount held is counted: hold 300 and pass -500, and the total
	/// becomes 0 while 1166 grows by 300.
	/// </summary>
	private void hen_gold_add(GameLib app, int gold)
	{
		int num = sint_get(app, app.scr_hensu, 469);
		num += gold;
		if (num >= 99999999)
		{
			num = 99999999;
		}
		if (gold < 0)
		{
			if (num <= 0)
			{
				num = 0;
				gold = sint_get(app, app.scr_hensu, 469) * -1;
			}
			sint_add(app, app.scr_hensu, 1166, gold * -1);
			if (sint_get(app, app.scr_hensu, 1166) > 99999999)
			{
				sint_set(app, app.scr_hensu, 1166, 99999999);
			}
			trophy_data_chk(app, 1166);
		}
		sint_set(app, app.scr_hensu, 469, num);
	}

	/// <summary>
	/// Same logic as hen_gold_add, but the sum is done in long so a large gold cannot overflow
	/// before the cap. The values cast back to int are no larger than the cap or the money held.
	/// </summary>
	private void hen_gold_addL(GameLib app, long gold)
	{
		long num = (long)sint_get(app, app.scr_hensu, 469);
		num += gold;
		if (num >= 99999999L)
		{
			num = 99999999L;
		}
		if (gold < 0L)
		{
			if (num <= 0L)
			{
				num = 0L;
				gold = (long)(sint_get(app, app.scr_hensu, 469) * -1);
			}
			sint_add(app, app.scr_hensu, 1166, (int)(gold * -1L));
			if (sint_get(app, app.scr_hensu, 1166) > 99999999)
			{
				sint_set(app, app.scr_hensu, 1166, 99999999);
			}
			trophy_data_chk(app, 1166);
		}
		sint_set(app, app.scr_hensu, 469, (int)num);
	}

	/// <summary>
	/// flg is not read; the bit is always set to 1.
	/// </summary>
	private void mon_zukan_set(GameLib app, int mon_num, int flg)
	{
		byte_bit_set(app, app.scr_flg, 1441, 90, mon_num * 2, 1);
	}

	/// <summary>
	/// Copies the first 7000 flags and 6000 variables into the q buffers. Position and direction
	/// are then written into the copy only, so the live scr_hensu keeps its values.
	/// </summary>
	private void q_save(GameLib app, int x, int y, int muki)
	{
		for (int i = 0; i < 7000; i++)
		{
			app.mem_flg_q[i] = app.scr_flg[i];
		}
		for (int j = 0; j < 6000; j++)
		{
			app.mem_hensu_q[j] = app.scr_hensu[j];
		}
		app.mem_hensu_q[455] = (short)x;
		app.mem_hensu_q[456] = (short)y;
		app.mem_hensu_q[1271] = (short)muki;
	}

	/// <summary>
	/// Counts the leading non-negative ids in scr_hensu[430..435], stopping at the first negative
	/// one. For each id counted, the value at 699+id is lowered to 2 if it is higher; for example,
	/// 5 becomes 2 and 1 stays 1.
	/// </summary>
	private void narabi_chk(GameLib app)
	{
		int num = 0;
		while (num < 6 && (int)app.scr_hensu[430 + num] >= 0)
		{
			num++;
		}
		for (int i = 0; i < num; i++)
		{
			if ((int)app.scr_hensu[699 + (int)app.scr_hensu[430 + i]] >= 2)
			{
				app.scr_hensu[699 + (int)app.scr_hensu[430 + i]] = 2;
			}
		}
	}

	/// <summary>
	/// scr_msg_clr runs first, so it reads the old scr_hensu[258] before that value is reset to 0
	/// further down.
	/// </summary>
	private void scr_init(GameLib app, int datIdx, int scr_size)
	{
		scr_msg_clr(app);
		app.scr_msg_wait_time = 0;
		app.uin_cnt_copy = 0;
		app.uin_sindo = (app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0)));
		app.scr_idx = -1;
		app.scr_msg_idx_mem = -1;
		app.scr_msg_idx = -1;
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = (app.old_scr_msg_wait = 0);
		app.scr_msg_wait_mode = 0;
		app.scr_msg_spd = 0;
		app.mes_fuki_bit = 0;
		app.mes_fuki_cnt = 0;
		app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0))))));
		app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = (app.tefe_set_flg = 0))))));
		app.mes_medal_flg = 0;
		app.mes_vib_flg = (app.mes_gold_flg = 0);
		app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		app.scr_voice_req_flg_bk = 0;
		app.scr_snd_req_flg = (app.scr_bgm_req_flg = (app.scr_voice_req_flg = 0));
		for (int i = 0; i < 200; i++)
		{
			app.tefe_lock_tbl[i] = -1;
		}
		app.tefe_lock_cnt = 0;
		for (int j = 0; j < 30; j++)
		{
			app.top_msg_tbl[j][0] = 9999;
			app.top_msg[j] = string.Empty;
		}
		app.top_msg_tbl_cnt = 0;
		app.top_msg_flg = 0;
		app.top_msg_id = 0;
		app.mes_worp_flg = 0;
		app.msg_null_flg = 1;
		app.mini_map_wait = 0;
		txt_spd_chg(app);
		int num3 = scr_size;
		// Only the first 200 label entries are reset, so labels that the scan below does not find
		// read as offset 0.
		for (int i = 0; i < 200; i++)
		{
			app.scr_label[i] = 0;
		}
		for (int i = 0; i < 4; i++)
		{
			app.now_scr_msg[i] = string.Empty;
			app.save_now_scr_msg[i] = string.Empty;
			app.scr_keep_msg_line[i] = 0;
		}
		app.scr_keep_msg_idx2 = 0;
		// Scans the script for the two-byte marker 255,252 followed by a label byte. Because 252 &
		// 3 is 0, the label number is just the third byte (0 to 255), and it maps to the offset
		// just after the marker. The bound num3-3 keeps i+2 inside the data, and i += 2 skips the
		// marker bytes. The first label found also sets the start position, scr_idx and scr_idxw.
		for (int i = 0; i < num3 - 3; i++)
		{
			if ((app.scr_data[i] & 255) == 255 && (app.scr_data[i + 1] & 255) == 252)
			{
				int num5 = (int)((app.scr_data[i + 1] & 3) * 256 + (app.scr_data[i + 2] & 255));
				app.scr_label[num5] = i + 3;
				if (app.scr_idx == -1)
				{
					app.scr_idxw = (app.scr_idx = i + 3);
				}
				i += 2;
			}
		}
		app.chrMakChk = false;
		app.mov_next_chk = false;
		app.mov_next_flg = false;
		app.bup_not_clr = false;
		app.ret_cnt = 0;
		app.scr_flg[17] = 0;
		app.scr_flg[36] = (app.scr_flg[0] = (app.scr_flg[13] = (app.scr_flg[16] = 0)));
		for (int i = 6; i <= 9; i++)
		{
			app.scr_flg[i] = 0;
		}
		app.scr_hensu[251] = 0;
		app.scr_hensu[257] = 0;
		app.scr_hensu[258] = 0;
		app.scr_hensu[439] = 9999;
		app.makParCnt = 0;
		app.set_par_flg = 0;
		app.name_win_cod = 999;
		app.yad_plate_flg = 0;
		app.scr_tbox_msg_flg = 0;
		app.scr_msg_disp_up_flg = 0;
		app.scr_msg_win_put_flg = 0;
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_jmp_x = (app.msg_jmp_y = (app.msg_jmp_muki = -1));
		app.ply_atr_now_eve_set_flg = true;
		app.scr_msg_fuki_cancel_flg = 0;
		app.scr_msg_fuki_pos_x = 0;
		app.scr_hensu[250] = 0;
		app.scr_unprotect_flg = 0;
		app.scr_work32 = 0;
		app.scr_hensu[479] = 0;
		app.data_FlgHalfDrawAlphaWait = 0;
		app.rireki_disp_flg = 0;
		// These two calls run after every field above has been reset.
		initScrSub(app);
		delete_eve_field_map_tbl(app);
	}

	/// <summary>
	/// Stores num as two little-endian bytes; for example, 0x1234 is written as 0x34 then 0x12.
	/// </summary>
	private void set_scr_work(GameLib app, int idx, int num)
	{
		app.scr_data[idx] = (sbyte)(num & 255);
		app.scr_data[idx + 1] = (sbyte)(num >> 8 & 255);
	}

	/// <summary>
	/// Reads a two-byte code and leaves it in app.get_w. A first byte of 252 to 254 is a label
	/// reference with index (b0 &amp; 3) * 256 + b1, so bytes FD 05 refer to label 261. Mode 0
	/// returns 255 for any first byte of 255, and otherwise returns the first byte (taken from the
	/// label's offset for a reference). Mode 2 returns the label offset, or -1 if the code is not a
	/// reference. Modes 1 and 3 return the 16-bit value, such as 10 02 giving 528; mode 1 reads it
	/// from the label's offset for a reference, while mode 3 never follows a reference.
	/// </summary>
	private int get_scr_code(GameLib app, int idx, int mode)
	{
		app.get_w = (int)(app.scr_data[idx] & 255);
		app.get_w2 = (int)(app.scr_data[idx + 1] & 255);
		if (mode == 0)
		{
			if (app.get_w == 255 && app.get_w2 == 252)
			{
				return 255;
			}
			if (app.get_w != 255 && app.get_w >= 252)
			{
				app.get_lidx = (app.get_w & 3) * 256 + app.get_w2;
				app.get_w = (int)(app.scr_data[(int)app.scr_label[app.get_lidx]] & 255);
			}
		}
		else if (app.get_w != 255 && app.get_w >= 252 && mode != 3)
		{
			app.get_lidx = (app.get_w & 3) * 256 + app.get_w2;
			if (mode == 2)
			{
				return (int)app.scr_label[app.get_lidx];
			}
			app.get_w = (int)(app.scr_data[(int)app.scr_label[app.get_lidx]] & 255);
			app.get_w += (int)(app.scr_data[(int)app.scr_label[app.get_lidx] + 1] & 255) << 8;
			app.get_w &= 65535;
		}
		else
		{
			if (mode == 2)
			{
				return -1;
			}
			app.get_w += app.get_w2 << 8;
			app.get_w &= 65535;
		}
		return app.get_w;
	}

	/// <summary>
	/// Returns the byte as unsigned, 0 to 255; the -1 is always overwritten.
	/// </summary>
	private int get_byte_code(GameLib app, int idx)
	{
		int result = -1;
		result = (int)(app.scr_data[idx] & 255);
		return result;
	}

	private void scr_msg_clr(GameLib app)
	{
		// Message start positions, indexed by scr_hensu[258], which has to be 0 or 1. Index 0 uses
		// USER_KEY_BUTTON_MAX as its x value.
		int[] array = new int[]
		{
			USER_KEY_BUTTON_MAX,
			76
		};
		int[] array2 = new int[]
		{
			186,
			191
		};
		app.bk_scr_msg_up_flg = 0;
		app.bk_scr_msg_user_x = (app.bk_scr_msg_user_y = -1);
		msg_skip_wait = 5;
		msg_show_flg = 0;
		app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = (app.scr_msg_record = (app.scr_msg_draw_chk = (app.scr_msg_draw_flg_cnt = (app.scr_msg_draw_flg_cnt_max = 0)))));
		for (int i = 0; i < 4; i++)
		{
			app.scr_keep_msg_code_flg[i] = 0;
			app.now_scr_msg[i] = string.Empty;
			app.save_now_scr_msg[i] = string.Empty;
			app.scr_keep_msg_line[i] = 0;
			app.scr_msg_draw_flg[i] = 0;
		}
		for (int i = 0; i < 3; i++)
		{
			app.bk_scr_msg[i] = string.Empty;
			app.bk_a_msg[i] = string.Empty;
			// Any non-null line is copied to the bk_ fields before clearing. A line left as
			// string.Empty by an earlier clear is still non-null, so the backup and its position
			// fields are overwritten with empties.
			if (app.scr_msg[i] != null)
			{
				app.bk_scr_msg[i] = app.scr_msg[i];
				// This backup has to happen before the a_msg lengths are set to 0 below, or the
				// text would be lost.
				app.bk_a_msg[i] = app.a_msg[i].ToString();
				app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x = app.scr_msg_user_x;
				app.bk_scr_msg_user_y = app.scr_msg_user_y;
			}
			app.scr_msg[i] = string.Empty;
			app.scr_msg_cnt[i] = 0;
		}
		fukidasi_ctrl(app, 254);
		app.scr_msg_put_cnt = (app.scr_msg_cnt_max = 0);
		app.rnd_line_sta = 10;
		app.rnd_line_end = 0;
		app.rnd_idx = (app.can_idx = -1);
		app.mes_quest_data_draw = 0;
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = 0;
		app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0));
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = 0;
		app.scr_msg_wait_mode = 0;
		app.scr_msg_line = 0;
		app.scr_msg_x = array[(int)app.scr_hensu[258]];
		app.scr_msg_y = array2[(int)app.scr_hensu[258]];
		app.uin_posi[0][2] = 0;
		app.msgFlg = (short)this.msgDrw[(int)app.scr_hensu[258]];
		app.cur_ofs_x = 0;
		app.cur_msg_len = 0;
		app.msg_null_flg = 1;
		app.scr_msg_up_flg = 0;
		app.tbox_scr_msg_up_flg = 0;
		app.a_msg[0].Length = 0;
		app.a_msg[1].Length = 0;
		app.a_msg[2].Length = 0;
		app.sync_time = 90;
		app.scr_yad_flg = 0;
		app.scr_tp_add_flg = 0;
		app.scr_font_size = -1;
		app.scr_msg_user_x = -1;
		app.scr_work32 = 0;
		app.scr_msg_sel_wait = 0;
		// Zeros the whole tbox_wep_param array, whatever its length.
		for (int i = 0; i < app.tbox_wep_param.Length; i++)
		{
			app.tbox_wep_param[i] = 0;
		}
		app.bup_all_clr_flg = 0;
	}
}
