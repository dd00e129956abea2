/*
 * Loads a map's walk-attribute data and tile images, then scrolls and draws the 60-pixel tiled map
 * and a minimap. gctrl_map_png_set reads the cached attribute file and renumbers its attribute
 * codes so each attribute gets a contiguous run of walk indices, with range bounds in atrWlk and
 * counts in atrWlkCnt. It then loads the part images into slots 50 and 51 and the optional minimap
 * image into slot 56. gctrl_scroll_map sets the target scroll position scr_now_x/y, either by
 * clamping or by wrapping the player across a looping map. gctrl_scr_map_write eases the drawn
 * position scr_x/y toward that target, adds screen shake and hands off to gctrl_map_write, which
 * draws cell by cell. mini_map_write saves the scroll state, reruns both steps at minimap size
 * with put_mode 999, and then restores the saved state.
 */
using UnityEngine;

public partial class gameSystem {



	/// <summary>
	/// Indexed by the part-image group from gctrl_map_png_idx_get: in the base layer, a cell equal
	/// to entry [0] is drawn as entry [1] while scr_hensu[1257] &gt; 0.
	/// </summary>
	private short[][] kakusi_yuka_tbl;

	// アニメするパーツ [画像グループ][レイヤー][行][..] 先頭 -1 は無し
	private short[][][][] map_ani_ofs_tbl = { null, null, null, null, null,
		new short[][][]{ new short[][]{ new short[]{ -1 } }, new short[][]{ new short[]{ -1 } }, new short[][]{ new short[]{ -1 } } } };

	/// <summary>
	/// Rows of {x, y} pixel offsets, read cyclically by (efe_draw_st_time - efe_draw_time) % 6
	/// while efe_draw_flg is 7.
	/// </summary>
	private sbyte[][] shake_pos_tbl;

	/// <summary>
	/// Indexed by scr_hensu[460]; each row holds flat {stop area, part} pairs scanned two at a
	/// time, and the matched part fills out-of-bounds cells in put_mode 0. An empty row leaves the
	/// default of 65535, which reads as -1 when cast to short.
	/// </summary>
	private short[][] map_over_ptn_tbl = { null, null, new short[]{ }, null, null, null, null, null, null, new short[]{ } };

	// マップ番号ごとの { 属性ファイル, パーツ画像 (50), 上のパーツ画像 (51), ミニマップ画像 (56, 1 升 2 ドット) }
	private string[][] map_atr_file_table = {
		new string[]{ "map_atr_000", "map_000", "map_000_up" },	// 0 ワールドマップ (ミニマップ無し)
		null,
		new string[]{ "map_atr_000", "map_000", "map_000_up", "map_002_mini" },	// 2 草原
		null, null, null, null, null, null,
		new string[]{ "map_atr_000", "map_000", "map_000_up", "map_009_mini" },	// 9 はじまりの町
	};

	/// <summary>
	/// Indexed by null_parts_map_num; gives the part drawn in put_mode 0 where a cell holds -1.
	/// </summary>
	private short[] map_null_parts_idx_tbl = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

	/// <summary>
	/// Multiplied by 17 to give the part number that splits put_mode 1 (parts at or above it) from
	/// put_mode 2 (parts below it).
	/// </summary>
	private sbyte[] map_kabuse_start_tbl;

	private void gctrl_map_png_set(gameSystem.GameLib app, int map_no, int pla_no)
	{
		GSYS.route_ctrl_init(1);
		this.game_q_save_wait = 3L;
		app.scr_loop_flg = 0;
		// Map numbers of 0 or less turn on looping, which makes gctrl_scroll_map wrap the player
		// instead of clamping the screen.
		if (map_no <= 0)
		{
			app.scr_loop_flg = 1;
		}
		// sys_flag_3gs is held at 0 while loading and restored at the end; sys_spc_col_flg stays 2
		// until the end, where it is set to 0.
		int savedFlag3gs = this.shared_data.sys_flag_3gs;
		this.shared_data.sys_flag_3gs = 0;
		this.shared_data.sys_spc_col_flg = 2;
		app.mini_map_wait = (sbyte)(this.kumo_stop = 0);
		int tableIdx = this.map_file_tbl_idx_get(app, map_no, pla_no);
		int fileOffset = 0;
		app.map_png_num = (sbyte)tableIdx;
		// Slot 50 is freed before the new part image is loaded into it below.
		this.Iimage_free(50);
		int cashIdx = this.file_cash_set(this.map_atr_file_table[tableIdx][0]);
		int cashSize = 0;
		sbyte[] cashBuff = null;
		if (cashIdx != -1)
		{
			cashSize = this.file_cash_size_get(cashIdx);
			cashBuff = this.file_cash_buff_get(cashIdx);
		}
		app.chgWlkCnt = 0;
		// Clears all 1500 slots. When the attribute file is cached, each byte from offset 123
		// onward is copied as an unsigned value. chgWlkCnt rises in step with i, so chgWlk[i]
		// equals byte i+123. For example, a 200-byte file fills 77 entries and leaves the rest at
		// -1.
		for (int i = 0; i < 1500; i++)
		{
			app.atrWlk[i] = 0;
			app.atrWlkCnt[i] = 0;
			app.chgWlk[i] = -1;
			if (cashIdx != -1)
			{
				if (i < cashSize - 123)
				{
					app.chgWlk[(int)app.chgWlkCnt] = (short)(cashBuff[i + 123] & 255);
					app.chgWlkCnt += 1;
				}
			}
		}
		int walkIdx = 0;
		int orderIdx = 0;
		// Attributes are renumbered in this order, and -1 ends the list. Walk indices are handed
		// out consecutively, so each attribute's parts form one contiguous range whose position
		// depends on its place here.
		int[] atrOrder = new int[]
		{
			23,
			0,
			2,
			21,
			3,
			4,
			5,
			6,
			7,
			1,
			20,
			22,
			8,
			9,
			10,
			11,
			12,
			13,
			14,
			15,
			16,
			17,
			18,
			19,
			-1
		};
		while (atrOrder[orderIdx] != -1)
		{
			int atr = atrOrder[orderIdx];
			// Code atr+34 is treated as the same attribute, but the renumbered entry keeps bit 14
			// as a marker.
			int atrAlt = atr + 34;
			int hitCnt = 0;
			int firstIdx = -1;
			app.atrWlk[atr] = 0;
			app.atrWlkCnt[atr] = 0;
			for (int i = 0; i < 1500; i++)
			{
				if (app.chgWlk[i] == atr || app.chgWlk[i] == atrAlt)
				{
					// Attribute 1 is processed before 20, so this only fills atrWlk[1] when
					// attribute 1 gave no nonzero bound.
					if (atr == 20 && app.atrWlk[1] == 0 && walkIdx > 0)
					{
						app.atrWlk[1] = (short)walkIdx;
					}
					if (firstIdx == -1)
					{
						firstIdx = walkIdx;
					}
					// Bit 15 makes the stored short negative, so a renumbered entry can never
					// match a later attribute code. It is stripped again after all attributes are
					// done.
					if (app.chgWlk[i] == atrAlt)
					{
						app.chgWlk[i] = (short)(walkIdx | 32768 | 16384);
					}
					else
					{
						app.chgWlk[i] = (short)(walkIdx | 32768);
					}
					walkIdx++;
					hitCnt++;
				}
			}
			// atrWlk holds the last index of the range, except for attribute 23, where it holds
			// one past the end and atrWlkStiStart holds the start. Example: 23 with 3 hits takes
			// 0..2 (start 0, atrWlk 3), then attribute 0 with 2 hits takes 3..4 (atrWlk 4, count
			// 2).
			if (hitCnt > 0)
			{
				if (atr == 23)
				{
					app.atrWlkStiStart = (short)firstIdx;
					app.atrWlk[atr] = (short)walkIdx;
				}
				else
				{
					app.atrWlk[atr] = (short)(walkIdx - 1);
				}
				app.atrWlkCnt[atr] = (short)hitCnt;
			}
			else if (atr == 22)
			{
				// With no hits, firstIdx is still -1, so attribute 22 gets walkIdx, the next
				// unused index.
				if (firstIdx != -1)
				{
					app.atrWlk[atr] = (short)firstIdx;
				}
				else
				{
					app.atrWlk[atr] = (short)walkIdx;
				}
			}
			orderIdx++;
		}
		// Unset bounds get fallbacks in a chain: 21 from 3 minus one, then 7, then 1499 (the last
		// slot). Attribute 20 falls back to 7 or 21, and attribute 1 to 20, or to 0 when 20 is
		// 1499.
		if (app.atrWlk[21] == 0)
		{
			app.atrWlk[21] = (short)(app.atrWlk[3] - 1);
			if (app.atrWlk[21] <= 0)
			{
				app.atrWlk[21] = app.atrWlk[7];
				if (app.atrWlk[21] == 0)
				{
					app.atrWlk[21] = 1499;
				}
			}
		}
		if (app.atrWlk[20] == 0)
		{
			app.atrWlk[20] = app.atrWlk[7];
			if (app.atrWlk[20] == 0)
			{
				app.atrWlk[20] = app.atrWlk[21];
			}
		}
		if (app.atrWlk[1] == 0)
		{
			app.atrWlk[1] = app.atrWlk[20];
			if (app.atrWlk[1] == 1499)
			{
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		// When attribute 3 has parts but attribute 1 has none, bounds that ended up past attribute
		// 3's range or past 0 are pulled back to attribute 0's bound.
		if (app.atrWlkCnt[3] > 0 && app.atrWlkCnt[1] == 0)
		{
			if (app.atrWlk[1] > app.atrWlk[3])
			{
				app.atrWlk[1] = app.atrWlk[0];
			}
			if (app.atrWlkCnt[21] == 0 && app.atrWlk[21] > app.atrWlk[0])
			{
				app.atrWlk[21] = app.atrWlk[0];
			}
		}
		if (app.atrWlk[2] == 0)
		{
			app.atrWlk[2] = app.atrWlk[1];
		}
		// Clears the renumber marker, leaving the walk index and any bit-14 marker.
		for (int i = 0; i < 1500; i++)
		{
			if (app.chgWlk[i] != -1)
			{
				if ((app.chgWlk[i] & 32768) != 0)
				{
					app.chgWlk[i] &= 32767;
				}
			}
		}
		// atrWlk[12] can only exceed atrWlk[15] when 15 gave no bound. In that case every empty
		// bound among 12..15 takes the largest of the four.
		if (app.atrWlk[12] > app.atrWlk[15])
		{
			short maxWlk = -1;
			for (short atrNo = 12; atrNo <= 15; atrNo += 1)
			{
				if (maxWlk < app.atrWlk[(int)atrNo])
				{
					maxWlk = app.atrWlk[(int)atrNo];
				}
			}
			for (short atrNo = 12; atrNo <= 15; atrNo += 1)
			{
				if (app.atrWlk[(int)atrNo] == 0)
				{
					app.atrWlk[(int)atrNo] = maxWlk;
				}
			}
		}
		// Each empty bound among 8..19 inherits the previous non-zero one, starting from
		// atrWlk[22] + 1.
		short prevWlk = (short)(app.atrWlk[22] + 1);
		for (short atrNo = 8; atrNo <= 19; atrNo += 1)
		{
			if (app.atrWlk[(int)atrNo] == 0)
			{
				app.atrWlk[(int)atrNo] = prevWlk;
			}
			else
			{
				prevWlk = app.atrWlk[(int)atrNo];
			}
		}
		app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
		app.atrCnt_L_hit = app.atrWlkCnt[12] + app.atrWlkCnt[13] + app.atrWlkCnt[14] + app.atrWlkCnt[15];
		app.atrCnt_blk_hit = app.atrWlkCnt[16] + app.atrWlkCnt[17] + app.atrWlkCnt[18] + app.atrWlkCnt[19];
		// The upper part image goes to slot 51, the parts to 50 and the minimap to 56. Slot 56 is
		// always deleted first, so a table row with only three names leaves no minimap image.
		this.Iimage_free(51);
		this.image_set_png(app, this.map_atr_file_table[tableIdx][2 + fileOffset], 51);
		this.image_set_png(app, this.map_atr_file_table[tableIdx][1 + fileOffset], 50);
		this.image_delete(app, 56);
		if (this.map_atr_file_table[tableIdx].Length > 3)
		{
			this.image_set_png(app, this.map_atr_file_table[tableIdx][3 + fileOffset], 56);
		}
		app.map_haba = 17;
		this.shared_data.sys_flag_3gs = savedFlag3gs;
		this.shared_data.sys_spc_col_flg = 0;
	}

	private void gctrl_scroll_map(gameSystem.GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
	{
		// prevScrX is captured in both branches and used later to detect horizontal movement for
		// the wind objects.
		int prevScrX;
		// Follow mode: the target jumps straight to view_x/view_y. Unless scr_flg[63] is set, the
		// side it moved toward is clamped to the scroll bounds.
		if (mode == 0 && app.scr_flg[13] != 0)
		{
			prevScrX = app.scr_now_x;
			int diff = (int)app.view_x - app.scr_now_x;
			if (diff > 0)
			{
				app.scr_now_x = (int)app.view_x;
				if (app.scr_flg[63] == 0 && app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
				{
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
				}
			}
			else if (diff < 0)
			{
				app.scr_now_x = (int)app.view_x;
				if (app.scr_flg[63] == 0 && app.scr_now_x < app.scr_min_x)
				{
					app.scr_now_x = app.scr_min_x;
				}
			}
			diff = (int)app.view_y - app.scr_now_y;
			if (diff > 0)
			{
				app.scr_now_y = (int)app.view_y;
				if (app.scr_flg[63] == 0 && app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
				{
					app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
			else if (diff < 0)
			{
				app.scr_now_y = (int)app.view_y;
				if (app.scr_flg[63] == 0 && app.scr_now_y < app.scr_min_y)
				{
					app.scr_now_y = app.scr_min_y;
				}
			}
		}
		else
		{
			prevScrX = app.scr_now_x;
			// Centers the screen on the middle of the cell at xpos. For example, a 600-pixel view
			// with xpos 1200 gives 1200 - 300 + 30 = 930.
			app.scr_now_x = xpos - app.scr_put_dot_size_x / 2 + 30;
			app.scr_now_y = ypos - app.scr_put_dot_size_y / 2 + 30;
			int loopFlg = 0;
			int loopMargin = 600;
			int plyX = app.gchr_x[app.plyIdx];
			int plyY = app.gchr_y[app.plyIdx];
			if (app.scr_loop_flg != 0)
			{
				// On a looping map, a player within 600 pixels of an edge is moved to the mirror
				// point inside the opposite margin. Example with bounds 0..6000 and plyX 500: over
				// is 100, so plyX becomes 5300. Bits 1 and 4 mark x wraps, bits 2 and 8 mark y
				// wraps.
				if (plyX < app.scr_min_x + loopMargin)
				{
					int over = app.scr_min_x + loopMargin - plyX;
					plyX = app.scr_max_x - loopMargin - over;
					loopFlg |= 1;
				}
				else if (plyX > app.scr_max_x - loopMargin)
				{
					int over = plyX - (app.scr_max_x - loopMargin);
					plyX = app.scr_min_x + loopMargin + over;
					loopFlg |= 4;
				}
			}
			else if (app.scr_flg[63] == 0)
			{
				if (app.scr_now_x < app.scr_min_x)
				{
					app.scr_now_x = app.scr_min_x;
				}
				else if (app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x)
				{
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
				}
			}
			if (app.scr_loop_flg != 0)
			{
				if (plyY < app.scr_min_y + loopMargin)
				{
					int over = app.scr_min_y + loopMargin - plyY;
					plyY = app.scr_max_y - loopMargin - over;
					loopFlg |= 2;
				}
				else if (plyY > app.scr_max_y - loopMargin)
				{
					int over = plyY - (app.scr_max_y - loopMargin);
					plyY = app.scr_min_y + loopMargin + over;
					loopFlg |= 8;
				}
			}
			else if (app.scr_flg[63] == 0)
			{
				if (app.scr_now_y < app.scr_min_y)
				{
					app.scr_now_y = app.scr_min_y;
				}
				else if (app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y)
				{
					app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
			// Every wrap shifts the top objects, and the queued next position when sys_save[28] is
			// 1, by the same offset as the player before the warp. The route search is adjusted
			// only when sys_save[28] is 0.
			if (loopFlg != 0)
			{
				app.map_loop_worp_flg = true;
				int ofsX = 0;
				int ofsY = 0;
				if ((loopFlg & 5) != 0)
				{
					ofsX = plyX - app.gchr_x[app.plyIdx];
				}
				if ((loopFlg & 10) != 0)
				{
					ofsY = plyY - app.gchr_y[app.plyIdx];
				}
				this.map_top_obj_ofs_add(app, ofsX, ofsY);
				if (app.sys_save[28] == 1 && (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1))
				{
					this.ply_next_pos_add(app, ofsX, ofsY);
				}
				this.gctrl_chara_worp(app, app.plyIdx, (short)plyX, (short)plyY, (short)app.gchr_muki[app.plyIdx]);
				if (app.sys_save[28] == 0)
				{
					this.route_search_loop(app, loopFlg, loopMargin);
				}
			}
		}
		// A map smaller than the view is centered. Example: map width 480 with ssizex 600 gives
		// restX -120, halved to -60, so scr_now_x is scr_min_x - 60.
		int restX = app.scr_max_x - app.scr_min_x - ssizex;
		int restY = app.scr_max_y - app.scr_min_y - ssizey;
		if (restX <= 0)
		{
			restX /= 2;
			app.scr_now_x = app.scr_min_x + restX;
		}
		if (restY <= 0)
		{
			restY /= 2;
			app.scr_now_y = app.scr_min_y + restY;
		}
		if (app.map_top_obj_wind_flg != 0 && prevScrX != app.scr_now_x)
		{
			this.map_top_obj_wind_set(app, (int)(app.map_top_obj_wind_flg - 1));
		}
		app.add_scr_x_work = 0;
		app.add_scr_y_work = 0;
		// A pending scroll init discards the extra scroll offsets so the next draw snaps to the
		// new position.
		if (app.next_sroll_init > 0)
		{
			app.add_scr_x = (app.add_scr_y = 0);
		}
		this.mini_map_posi = -1;
		// Any mode other than 0 also drops all extra scroll offsets and work values.
		if (mode != 0)
		{
			app.add_scr_x_work = 0;
			app.add_scr_y_work = 0;
			app.add_scr_x = 0;
			app.add_scr_y = 0;
		}
		// Makes the next gctrl_scr_map_write redraw even when cptDrw bit 0 is clear.
		app.map_rewrite_flg = 1;
	}

	/// <summary>
	/// Keeps the point inside a dead zone of half a cell around the screen center and moves the
	/// screen only by the excess. Example: with 60-pixel cells, an offset of 50 moves scr_now_x by
	/// 20. The result is clamped to the scroll bounds.
	/// </summary>
	private void gctrl_scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos)
	{
		int offset = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
		if (offset > app.map_cel_size / 2)
		{
			app.scr_now_x += offset - app.map_cel_size / 2;
			if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
			{
				app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		if (offset < -app.map_cel_size / 2)
		{
			app.scr_now_x += offset - (-app.map_cel_size / 2);
			if (app.scr_now_x < app.scr_min_x)
			{
				app.scr_now_x = app.scr_min_x;
			}
		}
		offset = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);
		if (offset > app.map_cel_size / 2)
		{
			app.scr_now_y += offset - app.map_cel_size / 2;
			if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		if (offset < -app.map_cel_size / 2)
		{
			app.scr_now_y += offset - (-app.map_cel_size / 2);
			if (app.scr_now_y < app.scr_min_y)
			{
				app.scr_now_y = app.scr_min_y;
			}
		}
	}

	/// <summary>
	/// Returns the left edge that centers a span of siz pixels starting at xpos. Example: a
	/// 600-pixel view, siz 60 and xpos 1000 give 730. The upper clamp is tested first, so on a map
	/// narrower than the view scr_min_x wins.
	/// </summary>
	private int gctrl_scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz)
	{
		int baseX = xpos - (app.scr_put_dot_size_x - siz) / 2;
		if (baseX > app.scr_max_x - app.scr_put_dot_size_x)
		{
			baseX = app.scr_max_x - app.scr_put_dot_size_x;
		}
		else if (baseX < app.scr_min_x)
		{
			baseX = app.scr_min_x;
		}
		return baseX;
	}

	/// <summary>
	/// Same centering and clamping as the x version, applied to the vertical axis.
	/// </summary>
	private int gctrl_scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz)
	{
		int baseY = ypos - (app.scr_put_dot_size_y - siz) / 2;
		if (baseY > app.scr_max_y - app.scr_put_dot_size_y)
		{
			baseY = app.scr_max_y - app.scr_put_dot_size_y;
		}
		else if (baseY < app.scr_min_y)
		{
			baseY = app.scr_min_y;
		}
		return baseY;
	}

	private void gctrl_scr_map_write(gameSystem.GameLib app, int xpos, int ypos, int put_mode)
	{
		if (app.map_size_x == 0)
		{
			return;
		}
		// Draws only when forced by the minimap mode 999, when a rewrite is pending, or when bit 0
		// of cptDrw is set.
		if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0)
		{
			if (put_mode == 0 || put_mode == 999)
			{
				int diffX = app.scr_now_x + app.add_scr_x - app.scr_x;
				int diffY = app.scr_now_y + app.add_scr_y - app.scr_y;
				int distX = diffX;
				int distY = diffY;
				if (distX < 0)
				{
					distX *= -1;
				}
				if (distY < 0)
				{
					distY *= -1;
				}
				// The drawn position snaps to the target when an init is pending, when scr_x holds
				// the -9999 marker, or when the gap is over 300 pixels. Otherwise it moves toward
				// the target by at most one step per call.
				if (app.next_sroll_init != 0 || app.scr_x == -9999 || distX > 300 || distY > 300)
				{
					app.scr_x = app.scr_now_x + app.add_scr_x;
					app.scr_y = app.scr_now_y + app.add_scr_y;
					if (app.next_sroll_init > 0)
					{
						app.next_sroll_init--;
					}
				}
				else
				{
					int step;
					if (put_mode == 0 && app.scr_flg[13] != 0)
					{
						step = 600;
					}
					else
					{
						// The normal step is one cell divided by cel_move_cnt, and it is doubled
						// at max speed or with the given flags. For example, cel_move_cnt 6 gives
						// 10, or 20 when doubled.
						step = 60 / cel_move_cnt;
						if (app.worpWalk == 0 && !this.Scr_lock_chk(app))
						{
							if (app.pshChr == -1)
							{
								if (this.speed_max_chk(app) != 0 || app.scr_flg[37] != 0 || (app.gchr_flg[app.plyIdx] & 1024) != 0)
								{
									step = 60 / cel_move_cnt * 2;
								}
							}
						}
					}
					// The work value counts toward the step limit. Example: with step 10, a
					// distance of 25 and work 0, scr_x moves 10 toward the target. A distance of 8
					// reaches the target directly.
					if (distX + app.add_scr_x_work <= step)
					{
						app.scr_x = app.scr_now_x + app.add_scr_x;
					}
					else
					{
						if (distX + app.add_scr_x_work > step)
						{
							distX = step - app.add_scr_x_work;
						}
						if (diffX < 0)
						{
							distX *= -1;
						}
						app.scr_x += distX + app.add_scr_x_work;
					}
					if (distY + app.add_scr_y_work <= step)
					{
						app.scr_y = app.scr_now_y + app.add_scr_y;
					}
					else
					{
						if (distY + app.add_scr_y_work > step)
						{
							distY = step - app.add_scr_y_work;
						}
						if (diffY < 0)
						{
							distY *= -1;
						}
						app.scr_y += distY + app.add_scr_y_work;
					}
				}
			}
			int shakeX = 0;
			int shakeY = 0;
			if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3)
			{
				// While the shake effect runs, every layer is offset by the same row of
				// shake_pos_tbl. The base layer first fills the whole screen with color 0 so that
				// the area uncovered by the offset is filled.
				if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
				{
					int shakeIdx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
					shakeX = this.shake_pos_tbl[shakeIdx][0];
					shakeY = this.shake_pos_tbl[shakeIdx][1];
					if (put_mode == 0)
					{
						this.__setColor(app, 0);
						this.shared_data.fill_tex_no = -1;
						this._fillRect(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height);
					}
				}
			}
			this.gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x + shakeX, app.scr_y + shakeY, app.scr_put_size_x, app.scr_put_size_y, put_mode);
		}
	}

	private void gctrl_map_write(gameSystem.GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
	{
		int aniTblIdx = 9999;
		int cellsX = sizex;
		int cellsY = sizey;
		int overParts = 65535;
		int aniMode = put_mode;
		int pngIdx = 0;
		if (app.map_size_x == 0)
		{
			return;
		}
		// From here on, sizex and sizey are the right and bottom pixel edges of the drawn area,
		// not cell counts.
		wx -= this.screen_ofx;
		wy -= this.screen_ofy;
		sizex = wx + 60 * sizex;
		sizey = wy + 60 * sizey;
		int putW = 60;
		int putH = 60;
		int offsX;
		// Takes a modulo that stays positive for negative scroll positions. Example: sx -70 gives
		// 50, and together with the cell index (-70 - 59) / 60 = -2 this places it 50 pixels into
		// cell -2. The first column is only 60 - offsX wide.
		if (sx < 0)
		{
			offsX = 60 - -sx % 60;
			offsX %= 60;
		}
		else
		{
			offsX = sx % 60;
		}
		if (offsX != 0)
		{
			putW = 60 - offsX;
		}
		int offsY;
		if (sy < 0)
		{
			offsY = 60 - -sy % 60;
			offsY %= 60;
		}
		else
		{
			offsY = sy % 60;
		}
		if (offsY != 0)
		{
			putH = 60 - offsY;
		}
		int firstH = putH;
		if (sx < 0)
		{
			sx = (sx - 59) / 60;
		}
		else
		{
			sx /= 60;
		}
		if (sy < 0)
		{
			sy = (sy - 59) / 60;
		}
		else
		{
			sy /= 60;
		}
		int startWy = wy;
		int startSy = sy;
		int firstOffsY = offsY;
		// The map bounds in cells; cells outside them take the out-of-bounds part.
		int minCx = app.scr_min_x / 60;
		int maxCx = app.scr_max_x / 60;
		int minCy = app.scr_min_y / 60;
		int maxCy = app.scr_max_y / 60;
		this.__setColor(app, 0);
		// The minimap keeps the caller's sys_flag_3gs as 0 or 1, while the other modes draw with
		// it cleared. The edges are scaled by mini_map_zoom because cells advance by 60 / zoom.
		if (put_mode == 999)
		{
			sizex /= (int)app.mini_map_zoom;
			sizey /= (int)app.mini_map_zoom;
		}
		int savedFlag3gs = this.shared_data.sys_flag_3gs;
		if (put_mode == 999)
		{
			if (savedFlag3gs != 0)
			{
				this.shared_data.sys_flag_3gs = 1;
			}
			else
			{
				this.shared_data.sys_flag_3gs = 0;
			}
		}
		else
		{
			this.shared_data.sys_flag_3gs = 0;
			// Layers 2 and 3 share the third animation layer.
			if (aniMode >= 2)
			{
				aniMode = 2;
			}
			pngIdx = this.gctrl_map_png_idx_get(app);
			if (app.scr_flg[139] == 0 && pngIdx >= 0 && pngIdx < this.map_ani_ofs_tbl.Length && this.map_ani_ofs_tbl[pngIdx][aniMode][0][0] != -1)
			{
				aniTblIdx = pngIdx;
			}
		}
		// With layer zoom or zoom_normal_flg, the area grows by half the cell count on the left
		// and top and by the same amount on the right and bottom. For example, 10 columns add 5
		// cells, or 300 pixels, on each side.
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			int extra = (cellsX + 1) / 2;
			wx -= extra * 60;
			sx -= extra;
			sizex += extra * 60;
			extra = (cellsY + 1) / 2;
			wy -= extra * 60;
			sy -= extra;
			sizey += extra * 60;
			startWy = wy;
			startSy = sy;
		}
		// The base layer chooses its out-of-bounds part from the stop area at the player's
		// position. With no match, 65535 stays, which reads as -1 and so becomes the null part.
		if (put_mode == 0)
		{
			int stopArea = this.map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			int ptnIdx = 0;
			while (ptnIdx < this.map_over_ptn_tbl[(int)app.scr_hensu[460]].Length)
			{
				if ((int)this.map_over_ptn_tbl[(int)app.scr_hensu[460]][ptnIdx] == stopArea)
				{
					overParts = (int)this.map_over_ptn_tbl[(int)app.scr_hensu[460]][ptnIdx + 1];
					break;
				}
				ptnIdx += 2;
			}
		}
		this.set_pofs(0.5f);
		int posX = wx;
		// Draws column by column; each column restarts the row position, cell index and first-row
		// clipping.
		while (posX < sizex)
		{
			wy = startWy;
			sy = startSy;
			offsY = firstOffsY;
			putH = firstH;
			int posY = wy;
			while (posY < sizey)
			{
				int parts;
				if (sy < minCy || sy >= maxCy || sx < minCx || sx >= maxCx)
				{
					// Overlay layers draw nothing outside the map, while the base layer and
					// minimap use overParts.
					if (put_mode == 1 || put_mode == 2 || put_mode == 3)
					{
						parts = -1;
					}
					else
					{
						parts = overParts;
					}
				}
				else if (put_mode == 1 || put_mode == 2)
				{
					parts = (int)app.map_ex_data[sx][sy];
					// A -1 cell is left as is, and any other value keeps only its low 16 bits.
					if ((short)parts != -1)
					{
						parts &= 65535;
					}
				}
				else if (put_mode == 3)
				{
					parts = (int)app.map_ex2_data[sx][sy];
					if ((short)parts != -1)
					{
						parts &= 65535;
					}
				}
				else
				{
					parts = ((int)app.map_data_put[sx][sy] & 65535);
					if (app.scr_hensu[1257] > 0 && parts == (int)this.kakusi_yuka_tbl[pngIdx][0])
					{
						parts = (int)this.kakusi_yuka_tbl[pngIdx][1];
					}
				}
				// An empty base cell is drawn with the map's null part.
				if ((short)parts == -1 && put_mode == 0)
				{
					parts = (int)(this.map_null_parts_idx_tbl[(int)app.null_parts_map_num] & 65535);
				}
				if ((short)parts == -1)
				{
					if (put_mode == 0)
					{
						this.drawImageMap(app, -1, posX, posY, offsX, offsY, putW, putH);
					}
					else if (put_mode == 999)
					{
						this.drawImageMapSml(app, -1, posX, posY, offsX, offsY, putW, putH);
					}
				}
				else
				{
					if (put_mode != 999 && aniTblIdx != 9999)
					{
						// Each animation entry is {part, wait, frame parts...}, and frameCnt is
						// its length minus one. Frame 0 keeps the original part. Example: {100, 8,
						// 101, 102} at sysTim 20 gives 20 / 8 % 3 = 2, so part 102 is drawn.
						for (int aniNo = 0; aniNo < this.map_ani_ofs_tbl[aniTblIdx][aniMode].Length; aniNo++)
						{
							int frameCnt = this.map_ani_ofs_tbl[aniTblIdx][aniMode][aniNo].Length - 2 + 1;
							int aniParts = (int)this.map_ani_ofs_tbl[aniTblIdx][aniMode][aniNo][0];
							int aniWait = (int)this.map_ani_ofs_tbl[aniTblIdx][aniMode][aniNo][1];
							if (aniParts == parts)
							{
								int frame = app.sysTim / aniWait % frameCnt;
								if (frame != 0)
								{
									parts = (int)this.map_ani_ofs_tbl[aniTblIdx][aniMode][aniNo][2 + frame - 1];
									break;
								}
							}
						}
					}
					if (put_mode == 0)
					{
						this.drawImageMap(app, parts, posX, posY, offsX, offsY, putW, putH);
					}
					else if (put_mode == 999)
					{
						this.drawImageMapSml(app, parts, posX, posY, offsX, offsY, putW, putH);
					}
					else if (sx >= 0 && sy >= 0 && parts != -1)
					{
						// Overlay layers draw only at non-negative cell coordinates. Mode 1 draws
						// parts at or above the split, mode 2 draws parts below it, and mode 3
						// draws all parts.
						if (put_mode == 1 && parts >= (int)this.map_kabuse_start_tbl[(int)app.null_parts_map_num] * 17)
						{
							this.drawImageMapUP(app, parts, posX, posY, offsX, offsY, putW, putH);
						}
						else if (put_mode == 2 && parts < (int)this.map_kabuse_start_tbl[(int)app.null_parts_map_num] * 17)
						{
							this.drawImageMapUP(app, parts, posX, posY, offsX, offsY, putW, putH);
						}
						else if (put_mode == 3)
						{
							this.drawImageMapUP(app, parts, posX, posY, offsX, offsY, putW, putH);
						}
					}
				}
				// Only the first row is offset inside its cell; the following rows start at a cell
				// edge.
				offsY = 0;
				// The minimap advances by a scaled height, and its last row is clipped in source
				// pixels. Example: with zoom 2, an overshoot of 10 screen pixels trims 20 from
				// putH.
				if (put_mode == 999)
				{
					posY += putH / (int)app.mini_map_zoom;
					putH = 60;
					if (posY + 60 / (int)app.mini_map_zoom > sizey)
					{
						int over = posY + 60 / (int)app.mini_map_zoom - sizey;
						over *= (int)app.mini_map_zoom;
						putH -= over;
					}
				}
				else
				{
					posY += putH;
					putH = 60;
					if (posY + 60 > sizey)
					{
						// put_mode 99 stops the column at the edge instead of clipping the last
						// cell.
						if (put_mode != 99)
						{
							int over = posY + 60 - sizey;
							putH -= over;
						}
						else
						{
							posY = sizey;
						}
					}
				}
				sy++;
			}
			offsX = 0;
			if (put_mode == 999)
			{
				posX += putW / (int)app.mini_map_zoom;
				putW = 60;
				if (posX + 60 / (int)app.mini_map_zoom > sizex)
				{
					int over = posX + 60 / (int)app.mini_map_zoom - sizex;
					over *= (int)app.mini_map_zoom;
					putW -= over;
				}
			}
			else
			{
				posX += putW;
				putW = 60;
				if (posX + 60 > sizex)
				{
					if (put_mode != 99)
					{
						int over = posX + 60 - sizex;
						putW -= over;
					}
					else
					{
						posX = sizex;
					}
				}
			}
			sx++;
		}
		this.set_pofs(0f);
		// Only the base layer sorts and sends its queued sprite requests here.
		if (put_mode == 0)
		{
			this.SprReqSort(0, (int)this.shared_data.spr_req_cnt);
			this.SprReqTrans(0, (int)this.shared_data.spr_req_cnt, 0);
		}
		this.shared_data.sys_flag_3gs = savedFlag3gs;
	}

	private void mini_map_write(gameSystem.GameLib app, int x, int y, int szx, int szy)
	{
		// The minimap is skipped while scr_hensu[451] is non-zero.
		if (app.scr_hensu[451] != 0)
		{
			return;
		}
		int savedPutSizeX = app.scr_put_size_x;
		int savedPutSizeY = app.scr_put_size_y;
		int savedOfsX0 = app.v2_scr_ofs_x[0];
		int savedOfsY0 = app.v2_scr_ofs_y[0];
		int savedOfsX1 = app.v2_scr_ofs_x[1];
		int savedOfsY1 = app.v2_scr_ofs_y[1];
		int savedSrollInit = app.next_sroll_init;
		int savedViewX = (int)app.view_x;
		int savedViewY = (int)app.view_y;
		int savedNowX = app.scr_now_x;
		int savedNowY = app.scr_now_y;
		int savedDotSizeX = app.scr_put_dot_size_x;
		int savedDotSizeY = app.scr_put_dot_size_y;
		int savedMaxX = app.scr_max_x;
		int savedMaxY = app.scr_max_y;
		int savedMinX = app.scr_min_x;
		int savedMinY = app.scr_min_y;
		int savedAddX = app.add_scr_x;
		int savedAddY = app.add_scr_y;
		int savedAddWorkX = app.add_scr_x_work;
		int savedAddWorkY = app.add_scr_y_work;
		int savedScrX = app.scr_x;
		int savedScrY = app.scr_y;
		// The viewport is temporarily resized to szx by szy cells and centered on v2_scr_chr.
		// Every field saved above is restored at the end so the main view continues unchanged.
		app.scr_put_size_x = szx;
		app.scr_put_size_y = szy;
		app.scr_put_dot_size_x = szx * 60;
		app.scr_put_dot_size_y = szy * 60;
		app.add_scr_x = (app.add_scr_y = 0);
		app.add_scr_x_work = (app.add_scr_y_work = 0);
		app.scr_now_x = app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x / 2;
		app.scr_now_y = app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		this.gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
		// A pending init makes gctrl_scr_map_write snap to the position instead of easing, and the
		// snap decrements it back to 0.
		app.next_sroll_init = 1;
		this.gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		// The minimap is drawn one pixel up and left of (x, y) through the 2D offset, which is
		// reset right after.
		this.shared_data.sys_2d_ofs_x = x - 1;
		this.shared_data.sys_2d_ofs_y = y - 1;
		this.gctrl_scr_map_write(app, 0, 0, 999);
		this.shared_data.sys_2d_ofs_x = 0;
		this.shared_data.sys_2d_ofs_y = 0;
		this.SprReqSort(0, (int)this.shared_data.spr_req_cnt);
		this.SprReqTrans(0, (int)this.shared_data.spr_req_cnt, 1);
		int fill_tex_no = this.shared_data.fill_tex_no;
		int markX = x + (app.gchr_x[app.v2_scr_chr] - app.scr_x + 30) / (int)app.mini_map_zoom;
		int markY = y + (app.gchr_y[app.v2_scr_chr] - app.scr_y + 30) / (int)app.mini_map_zoom;
		// The character marker alternates between the two colors every 4 ticks. It is one scaled
		// cell centered on the character's middle, 30 pixels into its cell.
		if ((app.sysTim >> 2 & 1) != 0)
		{
			this.shared_data.fill_tex_no = -1;
			this.__setColor(app, 16718311);
		}
		else
		{
			this.__setColor(app, 0);
			this.shared_data.fill_tex_no = -1;
		}
		this._fillRect(markX - 60 / (int)app.mini_map_zoom / 2, markY - 60 / (int)app.mini_map_zoom / 2, 60 / (int)app.mini_map_zoom, 60 / (int)app.mini_map_zoom);
		this.__setColor(app, 0);
		this.shared_data.fill_tex_no = fill_tex_no;
		// The object marker is drawn only on the map given by scr_hensu[3868], at the cell in
		// scr_hensu[3869] and [3870], and only when it overlaps the view.
		if (app.mapNum == app.scr_hensu[3868])
		{
			int objX = app.scr_hensu[3869] * 60;
			int objY = app.scr_hensu[3870] * 60;
			int objOfsX = objX - app.scr_x;
			int objOfsY = objY - app.scr_y;
			if (objOfsX + 60 / (int)app.mini_map_zoom > 0 && objOfsX < app.scr_put_dot_size_x && objOfsY + 60 / (int)app.mini_map_zoom > 0 && objOfsY < app.scr_put_dot_size_y)
			{
				markX = x + objOfsX / (int)app.mini_map_zoom;
				markY = y + objOfsY / (int)app.mini_map_zoom;
				this.mini_map_obj_pos_draw(app, markX, markY, 60 / (int)app.mini_map_zoom);
			}
		}
		app.next_sroll_init = savedSrollInit;
		app.view_x = (int)savedViewX;
		app.view_y = (int)savedViewY;
		app.scr_now_x = savedNowX;
		app.scr_now_y = savedNowY;
		app.scr_put_dot_size_x = savedDotSizeX;
		app.scr_put_dot_size_y = savedDotSizeY;
		app.scr_max_x = savedMaxX;
		app.scr_max_y = savedMaxY;
		app.scr_min_x = savedMinX;
		app.scr_min_y = savedMinY;
		app.add_scr_x = savedAddX;
		app.add_scr_y = savedAddY;
		app.add_scr_x_work = savedAddWorkX;
		app.add_scr_y_work = savedAddWorkY;
		app.scr_x = savedScrX;
		app.scr_y = savedScrY;
		app.v2_scr_ofs_x[0] = savedOfsX0;
		app.v2_scr_ofs_y[0] = savedOfsY0;
		app.v2_scr_ofs_x[1] = savedOfsX1;
		app.v2_scr_ofs_y[1] = savedOfsY1;
		app.scr_put_size_x = savedPutSizeX;
		app.scr_put_size_y = savedPutSizeY;
	}
}
