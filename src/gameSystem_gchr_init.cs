public partial class gameSystem
{




	// キャラの歩きパターン [行][向き*4 + コマ] = chr_ptn のパターン番号 (画像番号 15 以下は行+2 が立ち)
	// 0/2 村人, 3/5 店主, 6/7 宝箱 (閉/開), 8/10 9/11 宝箱 (閉/開 立ち), 45/47 主人公
	private short[][] chr_ptn_tbl = {
		new short[]{ 8, 9, 8, 9, 10, 11, 10, 11, 12, 13, 12, 13, 14, 15, 14, 15 },	// 0
		null,	// 1
		new short[]{ 8, 8, 8, 8, 10, 10, 10, 10, 12, 12, 12, 12, 14, 14, 14, 14 },	// 2
		new short[]{ 16, 17, 16, 17, 18, 19, 18, 19, 20, 21, 20, 21, 22, 23, 22, 23 },	// 3
		null,	// 4
		new short[]{ 16, 16, 16, 16, 18, 18, 18, 18, 20, 20, 20, 20, 22, 22, 22, 22 },	// 5
		new short[]{ 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24 },	// 6
		new short[]{ 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25 },	// 7
		new short[]{ 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24 },	// 8
		new short[]{ 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25 },	// 9
		new short[]{ 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24, 24 },	// 10
		new short[]{ 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25 },	// 11
		null, null, null, null, null, null, null, null, null, null, null,	// 12-22
		null, null, null, null, null, null, null, null, null, null, null,	// 23-33
		null, null, null, null, null, null, null, null, null, null, null,	// 34-44
		new short[]{ 0, 1, 0, 1, 2, 3, 2, 3, 4, 5, 4, 5, 6, 7, 6, 7 },	// 45
		new short[]{ 0, 1, 0, 1, 2, 3, 2, 3, 4, 5, 4, 5, 6, 7, 6, 7 },	// 46
		new short[]{ 0, 0, 0, 0, 2, 2, 2, 2, 4, 4, 4, 4, 6, 6, 6, 6 },	// 47
	};



	/// <summary>
	/// Resets the per-map character state before any characters are built: item and treasure-box
	/// bookkeeping, input and menu selections, the two flag words for all 190 character slots, warp
	/// flags, and the state kept by helper routines. gchr_Chara depends on some of these starting
	/// values, so this must run before it.
	/// </summary>
	private void gchr_init(gameSystem.GameLib app)
	{
		this.itemNumTbxTblMax = 0;
		gameSystem.gchr_tbox_flg = 0;
		this.gchr_rinsetu_idx = -1;
		app.mag_atk_cnt = 0;
		app.ply_atr_now_eve = -1;
		app.quick_save_flg = 0;
		app.movKey = (app.magTrg = 0);
		app.scr_flg[15] = 0;
		app.iniMesFlg = 0;
		app.selSys = (app.selMnu = (app.selItm = 0));
		app.cptDrw = 0;
		app.mnuFlg = 0;
		// Clearing gchr_flg clears bit 1, so every slot counts as unused (gchr_chk_life needs that
		// bit) until gchr_Chara fills it again.
		for (int i = 0; i < 190; i++)
		{
			app.gchr_flg[i] = 0;
			app.gchr_flg2[i] = 0;
		}
		for (int i = 0; i < 4; i++)
		{
			app.map_item_max_keep_tbl[i][0] = 0;
			app.map_item_max_keep_tbl[i][1] = 0;
		}
		for (int i = 0; i < 32; i++)
		{
			app.tbox_map_idx_tbl[i] = 0;
		}
		app.pshChr = -1;
		app.player_walk_end_flg = 0;
		app.eveChrCnt = 0;
		// A tboxIdx of -1 lets the first treasure box built by gchr_Chara claim its slot as the
		// base for box numbering.
		app.tboxIdx = (app.map_tbox_idx = -1);
		app.mov_vec = (app.mov_joy_old = 0);
		this.move_chr_init(app);
		for (int i = 0; i < 120; i++)
		{
			app.worp_flg[i] = 0;
		}
		app.worp_chr_idx = -1;
		app.worp_snd_flg = 0;
		// 190 is one past the last slot. gchr_Chara lowers these to the smallest slot holding the
		// matching kind of character; if there is none, they stay at 190.
		app.mst_chr_idx = (app.obj_chr_idx = 190);
		this.fukidasi_ctrl(app, -1);
		this.kakoi_init(app);
		this.kotei_flo_init(app);
		this.ship_btn_ctrl_init(app);
		app.jidou_muki = -1;
		app.heal_auto_pha = 0;
		app.riremito_pha = 0;
		this.eat_data_init(app);
		app.tbox_wep_param[0] = 0;
		app.ply_next_move_not_cnt = 0;
		app.map_full_flg = 0;
		app.efe_end_next_pha = 0;
		app.tbox_wep_idx = 0;
	}

	/// <summary>
	/// Builds the character in slot num from one map entry. x and y arrive in tiles and are scaled
	/// by 60. char_def2 and char_spd act as either a pixel nudge or a draw offset, and char_str by
	/// char_def1 gives the hit size in tiles. char_hp becomes gchr_spc_type, except for image 65,
	/// which uses it as gchr_para1. After the common setup, one branch picked by slot, image and
	/// type does the kind-specific work, and gchr_hig_get always runs last on the final position.
	/// </summary>
	private void gchr_Chara(gameSystem.GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{
		int map_name_reset_flg = 0;
		// Rows are indexed by char_think - 1. Column 0 is ORed into gchr_flg and column 1 into
		// gchr_flg2. For example, char_think 4 adds 128 and 8. A char_think of 0 adds nothing, so
		// the usable range is 0 to 8.
		int[][] think_flg_tbl = new int[][]
		{
			new int[]
			{
				64,
				0
			},
			new int[]
			{
				256,
				0
			},
			new int[]
			{
				128,
				0
			},
			new int[]
			{
				128,
				8
			},
			new int[]
			{
				192,
				8
			},
			new int[]
			{
				2097152,
				0
			},
			new int[]
			{
				4194304,
				0
			},
			new int[]
			{
				8388608,
				0
			}
		};
		// Slot numbers of 190 or more are ignored without touching any state.
		if (num >= 190)
		{
			return;
		}
		// Tile to pixel: tile (3, 5) becomes (180, 300).
		x = (short)((int)x * 60);
		y = (short)((int)y * 60);
		// When the player is placed during a warp, the map's own position and facing are saved in
		// scr_hensu 1272, 1273 and 477. They are then replaced by the warp target if worpPosX is
		// non-negative. worpFlg is cleared, so only this one placement uses the warp.
		if (num == app.plyIdx && app.worpFlg != 0)
		{
			app.scr_hensu[1272] = x;
			app.scr_hensu[1273] = y;
			app.scr_hensu[477] = muki;
			if (app.worpPosX >= 0)
			{
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = app.worpMuki;
			}
			if (app.worpFlg == 2 || app.worpFlg == 4)
			{
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			else if (map_name_reset_flg == 1)
			{
				map_name_reset_flg = 1;
			}
			app.worpFlg = 0;
		}
		// gchr_spc stays -1 unless char_type is 5, which stores move_type there. Move types 5 and
		// 6 are then turned into char_type 4 with move_type 1, so they take the sp_chr_req branch
		// below.
		app.gchr_spc[num] = -1;
		if (char_type == 5)
		{
			app.gchr_spc[num] = move_type;
			if (move_type == 5 || move_type == 6)
			{
				char_type = 4;
				move_type = 1;
			}
		}
		app.gchr_eve[num] = (sbyte)char_eve;
		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;
		app.gchr_ofs_x[num] = 0;
		app.gchr_ofs_y[num] = 0;
		// For other images, a char_def2 above 100 becomes a draw offset and leaves x alone. For
		// example, 130 gives gchr_ofs_x 30, while 20 moves x 20 pixels right. char_spd works the
		// same way for y.
		if ((int)image_num == 65)
		{
			app.gchr_para1[num] = char_hp;
		}
		else
		{
			if ((int)char_def2 > 100)
			{
				app.gchr_ofs_x[num] = (sbyte)((int)char_def2 - 100);
			}
			else
			{
				x = (short)((int)x + (int)char_def2);
			}
			if ((int)char_spd > 100)
			{
				app.gchr_ofs_y[num] = (sbyte)((int)char_spd - 100);
			}
			else
			{
				y = (short)((int)y + (int)char_spd);
			}
		}
		// The make_* values record the spawn point that gchr_Reset returns to. For the player they
		// may be replaced below from saved values.
		short make_x;
		app.gchr_make_x[num] = (make_x = x);
		short make_y;
		app.gchr_make_y[num] = (make_y = y);
		app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
		app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = 0;
		app.gchr_think_cnt[num] = 0;
		app.gchr_muki_chg[num] = (app.gchr_act_cnt[num] = (app.gchr_stp_cnt[num] = 0));
		// Current, old and object positions all start at the same spawn point.
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
		app.gchr_char_type[num] = char_type;
		app.gchr_atr_type[num] = 1;
		// The hit size is in pixels. Image 65 is always one tile; for example, char_str 2 and
		// char_def1 1 give 120 by 60.
		if ((int)image_num == 65)
		{
			app.gchr_atr_size_x[num] = 60;
			app.gchr_atr_size_y[num] = 60;
		}
		else
		{
			app.gchr_atr_size_x[num] = (int)char_str * 60;
			app.gchr_atr_size_y[num] = (int)char_def1 * 60;
		}
		if (char_think != 0)
		{
			app.gchr_flg[num] |= think_flg_tbl[(int)char_think - 1][0];
			app.gchr_flg2[num] |= think_flg_tbl[(int)char_think - 1][1];
		}
		// char_alp is read as an unsigned byte. Above 100, it drops by 100 and sets bit 30 of
		// gchr_flg. For example, a stored -106 reads as 150, giving alpha 50 plus the flag.
		if (char_alp != 0)
		{
			int alp = (int)char_alp & 255;
			if (alp > 100)
			{
				char_alp = (sbyte)(alp - 100);
				app.gchr_flg[num] |= 1073741824;
			}
		}
		// After that, zero, negative and over-100 values become 100, a value of 1 becomes 0, and 2
		// to 100 are kept as they are.
		if (char_alp <= 0 || (int)char_alp > 100)
		{
			char_alp = 100;
		}
		else if ((int)char_alp == 1)
		{
			char_alp = 0;
		}
		app.gchr_alpha[num] = char_alp;
		if ((int)image_num == 65)
		{
			app.gchr_spc_type[num] = 0;
			app.gchr_hp[num] = (app.gchr_hp_max[num] = 1);
		}
		else
		{
			app.gchr_spc_type[num] = (sbyte)char_hp;
			app.gchr_hp[num] = (app.gchr_hp_max[num] = 0);
		}
		// These are the default speeds. Move types 10 to 13 later lower both to 6 and set hp to 1.
		app.gchr_spd[num] = 12;
		app.gchr_bas_spd[num] = 8;
		app.gchr_make_z[num] = (app.gchr_old_z[num] = (app.gchr_object_z[num] = (app.gchr_z[num] = (app.gchr_bef_z[num] = 0))));
		app.gchr_add_pru[num] = 0;
		app.gchr_add_pru_cnt[num] = (app.gchr_rot_add[num] = (app.gchr_rot_add_frame[num] = 0));
		app.gchr_talk_flg[num] = -1;
		app.gchr_ang_idx[num] = 0;
		app.gchr_blend_add_cnt[num] = 0;
		// Player only. When continuing, the position, spawn point and facing all come from the
		// values saved in scr_hensu 455 to 458 and 1271, and the continue flags are cleared.
		if (num == app.plyIdx)
		{
			app.con_mst_flg = 0;
			if (app.continue_flg != 0)
			{
				app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = (x = (short)app.scr_hensu[455])));
				app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = (y = (short)app.scr_hensu[456])));
				make_x = (short)app.scr_hensu[457];
				make_y = (short)app.scr_hensu[458];
				app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = (muki = (sbyte)app.scr_hensu[1271])));
				app.gchr_make_ang[num] = (app.gchr_ang[num] = (char_ang = 0));
				app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
			}
			else if (app.worpWalk != 0)
			{
				if ((((int)muki & 1) == 0))
				{
					x += (short)((int)(muki - 1) * (app.worpWalk / 4 * 60));
					app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
				}
				else
				{
					y += (short)((int)(2 - muki) * (app.worpWalk / 4 * 60));
					app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
				}
			}
			// scr_hensu[460] is the map number that the treasure-box checks below also use. When
			// it is 0 or less, the player position is also copied to 412 and 413.
			if (app.scr_hensu[460] <= 0)
			{
				app.scr_hensu[412] = app.gchr_x[app.plyIdx];
				app.scr_hensu[413] = app.gchr_y[app.plyIdx];
			}
			app.gchr_hp[num] = (app.gchr_hp_max[num] = 1);
			// The final position, spawn point and facing are written back to the continue slots,
			// so a later continue restores this exact placement. chara_worp is given the object
			// coordinates only after all adjustments above.
			app.scr_hensu[455] = x;
			app.scr_hensu[456] = y;
			app.scr_hensu[457] = (app.gchr_make_x[app.plyIdx] = make_x);
			app.scr_hensu[458] = (app.gchr_make_y[app.plyIdx] = make_y);
			app.scr_hensu[1271] = muki;
			this.chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
			app.gchr_flg[num] |= 24576;
			app.gchr_atr_type[num] = 1;
			app.scr_hensu[404] = app.gchr_muki[app.plyIdx];
			this.gctrl_play_make(app, num);
		}
		else if (num == 1 && (int)image_num == 113)
		{
			// Slot 1 with image 113 ignores the map coordinates and offsets. It takes position and
			// facing from world_ride_pos_get fields 0, 1 and 2, and its angle is set to 0.
			app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = (x = this.world_ride_pos_get(app, 0, 0)))));
			app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = (y = this.world_ride_pos_get(app, 0, 1)))));
			app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = (muki = (sbyte)this.world_ride_pos_get(app, 0, 2))));
			app.gchr_make_ang[num] = (app.gchr_ang[num] = (char_ang = 0));
		}
		else if ((int)image_num == 65 || (int)image_num == 67)
		{
			// Boxes are numbered by their slot's distance from the first box slot. For example, if
			// the first box is in slot 20, slot 23 is box 3, and that number selects the saved
			// open bit.
			if (app.tboxIdx == -1)
			{
				app.tboxIdx = num;
			}
			int tbox_no = num - app.tboxIdx;
			int item_cnt = this.get_map_item_cnt(app, app.scr_hensu[460], app.scr_hensu[461]);
			// An opened box gets its open picture and mini-map mark -1. Any other box keeps or
			// swaps to its closed picture and gets mark 3. Box numbers of 32 or more, or at or
			// past the map's item count, always count as closed.
			if (tbox_no < 32 && tbox_no < item_cnt && this.tbox_open_chk(app, app.scr_hensu[460], tbox_no) != 0)
			{
				this.tbx_open_set(app, num);
				this.mini_map_point_set(app, (int)x, (int)y, (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], -1);
			}
			else
			{
				gameSystem.ItemTbxPicChangeTbl classItemTbxPicChangeTbl = this.getClassItemTbxPicChangeTbl(app, num, 0);
				if (classItemTbxPicChangeTbl != null)
				{
					app.gchr_image_num[num] = (sbyte)classItemTbxPicChangeTbl.picCl;
				}
				this.mini_map_point_set(app, (int)x, (int)y, (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], 3);
			}
			// Runs for opened and closed boxes alike, with char_dam - 1 as the first argument.
			this.map_item_max_add(app, (int)(char_dam - 1), tbox_no);
		}
		else if ((int)char_type == 12)
		{
			this.mini_map_point_set(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], 2);
		}
		else if ((int)char_type == 13)
		{
			// gchr_flg2 is overwritten, which drops any think bits set above. Move types 0 to 2
			// become char_type 2 with move_type 1 and flag 16. Type 0 records its slot as
			// worp_chr_idx, so the last one built wins, while types 1 and 2 keep the smallest
			// slot.
			app.gchr_flg2[num] = 2;
			if (move_type == 0)
			{
				app.worp_chr_idx = num;
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
			}
			else if (move_type == 1)
			{
				if (app.mst_chr_idx > num)
				{
					app.mst_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
			}
			else if (move_type == 2)
			{
				if (app.obj_chr_idx > num)
				{
					app.obj_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
			}
		}
		else if ((int)char_type == 4)
		{
			// This also catches char_type 5 entries that were turned into type 4 above.
			this.sp_chr_req(app, num);
		}
		else if ((int)move_type == 5)
		{
			this.mov_flor_init(app, num);
		}
		else if ((int)move_type >= 10 && (int)move_type <= 13)
		{
			app.gchr_hp[num] = 1;
			app.gchr_spd[num] = (app.gchr_bas_spd[num] = 6);
		}
		this.gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
		if (map_name_reset_flg != 0)
		{
			this.map_name_idx2_reset(app);
		}
	}

	/// <summary>
	/// Switches a box to its open picture. An entry in the custom picture table wins; otherwise the
	/// built-in table maps 65 to 66 and 67 to 68, searched until the -1 sentinel. An image found in
	/// neither gets picture 0. Bit 29 of gchr_flg is set in every case.
	/// </summary>
	private void tbx_open_set(gameSystem.GameLib app, int num)
	{
		sbyte[][] open_pic_tbl = new sbyte[][]
		{
			new sbyte[]
			{
				65,
				66
			},
			new sbyte[]
			{
				67,
				68
			},
			new sbyte[]
			{
				-1,
				0
			}
		};
		int idx = 0;
		sbyte pic = 0;
		gameSystem.ItemTbxPicChangeTbl classItemTbxPicChangeTbl = this.getClassItemTbxPicChangeTbl(app, num, 0);
		if (classItemTbxPicChangeTbl != null)
		{
			pic = (sbyte)classItemTbxPicChangeTbl.picOp;
		}
		else
		{
			while ((int)open_pic_tbl[idx][0] != -1)
			{
				if ((int)app.gchr_image_num[num] == (int)open_pic_tbl[idx][0])
				{
					pic = open_pic_tbl[idx][1];
					break;
				}
				idx++;
			}
		}
		app.gchr_image_num[num] = pic;
		app.gchr_flg[num] |= 536870912;
	}

	/// <summary>
	/// Open states are packed 16 to a word, starting at scr_hensu[481]. The bit index is the map's
	/// starting offset plus cnt. For example, offset 37 and cnt 2 give bit 39, which is word 2
	/// (scr_hensu[483]), bit 7. Unlike tbox_open_chk, this does not call get_map_item_init first.
	/// </summary>
	private void tbox_open(gameSystem.GameLib app, int map_num, int cnt)
	{
		if (this.map_item_max_sum[map_num] == -1)
		{
			return;
		}
		if (this.map_item_max_tbl[map_num] <= cnt)
		{
			return;
		}
		int base_idx = 481;
		int bit_idx = cnt + this.map_item_max_sum[map_num];
		int bit_no = bit_idx % 16;
		int word_no = bit_idx / 16;
		// The word is masked to 16 bits and stored back through ushort, so setting bit 15 makes
		// the short negative.
		app.scr_hensu[base_idx + word_no] = (short)((ushort)(app.scr_hensu[base_idx + word_no] & 65535 | 1 << bit_no));
	}

	/// <summary>
	/// Clears the open bit of every box on maps 0 to 99, using the item counts loaded by
	/// get_map_item_init.
	/// </summary>
	private void tbox_all_close(gameSystem.GameLib app)
	{
		this.get_map_item_init(app);
		for (int i = 0; i < 100; i++)
		{
			for (int j = 0; j < this.map_item_max_tbl[i]; j++)
			{
				this.tbox_close(app, i, j);
			}
		}
	}

	private void tbox_close(gameSystem.GameLib app, int map_num, int cnt)
	{
		if (this.map_item_max_sum[map_num] == -1)
		{
			return;
		}
		if (this.map_item_max_tbl[map_num] <= cnt)
		{
			return;
		}
		int base_idx = 481;
		int bit_idx = cnt + this.map_item_max_sum[map_num];
		int bit_no = bit_idx % 16;
		int word_no = bit_idx / 16;
		// Clears only the chosen bit and keeps the other 15 bits of the word.
		app.scr_hensu[base_idx + word_no] = (short)((int)(app.scr_hensu[base_idx + word_no] & 65535 & ~(1 << bit_no) & 65535));
	}

	/// <summary>
	/// Returns 1 if the box's open bit is set, else 0. A non-zero scr_hensu[480] is a pending reset
	/// request: it closes all boxes and is cleared here. The reset happens before the range check,
	/// so even an out-of-range query uses it up.
	/// </summary>
	private int tbox_open_chk(gameSystem.GameLib app, int map_num, int cnt)
	{
		this.get_map_item_init(app);
		if (this.map_item_max_sum[map_num] == -1)
		{
			return 0;
		}
		if (app.scr_hensu[480] != 0)
		{
			this.tbox_all_close(app);
			app.scr_hensu[480] = 0;
		}
		if (this.map_item_max_tbl[map_num] <= cnt)
		{
			return 0;
		}
		int base_idx = 481;
		int bit_idx = cnt + this.map_item_max_sum[map_num];
		int bit_no = bit_idx % 16;
		int word_no = bit_idx / 16;
		if (app.scr_hensu[480] != 0)
		{
			this.tbox_all_close(app);
		}
		if ((app.scr_hensu[base_idx + word_no] & 65535 & 1 << bit_no) != 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Counts the opened boxes on one map by calling tbox_open_chk for each index below the map's
	/// item count, so a pending reset is applied first.
	/// </summary>
	private int tbx_open_num_get(gameSystem.GameLib app, int map_num)
	{
		int open_num = 0;
		this.get_map_item_init(app);
		for (int i = 0; i < this.map_item_max_tbl[map_num]; i++)
		{
			if (this.tbox_open_chk(app, map_num, i) != 0)
			{
				open_num++;
			}
		}
		return open_num;
	}

	private bool gchr_chk_life(gameSystem.GameLib app, int num)
	{
		// True only when bit 1 is set and bit 16 is clear. For example, flags 1 give true, while
		// 17 and 16 give false. Warp, master and object characters built with flag 16 therefore
		// never count here.
		return (app.gchr_flg[num] & 17) == 1;
	}

	private void gchr_Reset(gameSystem.GameLib app, int num)
	{
		// The hit attribute is cleared at the old object rectangle before the character moves
		// back; this method sets none at the spawn point.
		this.set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = app.gchr_make_x[num]));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = app.gchr_make_y[num]));
		app.gchr_muki[num] = (app.gchr_move_muki[num] = app.gchr_make_muki[num]);
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}

	private void top_draw_chr_init(gameSystem.GameLib app)
	{
		app.top_draw_cnt = 0;
	}

	/// <summary>
	/// The queue holds at most two entries, and later requests are dropped until top_draw_chr_init
	/// sets the count back to 0. Each entry keeps the trans_mode current at request time.
	/// </summary>
	private void top_draw_chr_req(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
	{
		if (app.top_draw_cnt < 2)
		{
			int top_draw_cnt = app.top_draw_cnt;
			app.top_draw_idx[top_draw_cnt] = idx;
			app.top_draw_x[top_draw_cnt] = x;
			app.top_draw_y[top_draw_cnt] = y;
			app.top_draw_pat[top_draw_cnt] = pat;
			app.top_draw_alpha[top_draw_cnt] = alpha;
			app.top_draw_rgb_alpha[top_draw_cnt] = rgb_alpha;
			app.top_draw_kage[top_draw_cnt] = kage;
			app.top_draw_mode[top_draw_cnt] = app.trans_mode;
			app.top_draw_img_mode[top_draw_cnt] = (short)img_mode;
			app.top_draw_cnt++;
		}
	}

	/// <summary>
	/// Replays the queue with each entry's own trans_mode. Image modes 0 and 2 draw through the
	/// pattern table, mode 0 at half scale. Other modes pass the pattern number straight to
	/// draw_ptn_sub2. Entries at 100 alpha and 100 rgb_alpha take draw_chr; the rest take the alpha
	/// path. trans_mode is left at 0 afterwards.
	/// </summary>
	private void top_draw_chr_disp(gameSystem.GameLib app)
	{
		for (int i = 0; i < (int)app.top_draw_cnt; i++)
		{
			app.trans_mode = app.top_draw_mode[i];
			if ((int)app.top_draw_alpha[i] == 100 && (int)app.top_draw_rgb_alpha[i] == 100)
			{
				if ((int)app.top_draw_img_mode[i] == 0 || (int)app.top_draw_img_mode[i] == 2)
				{
					if ((int)app.top_draw_img_mode[i] == 0)
					{
						this.chr_draw_scale_half_flg = 1;
					}
					this.draw_chr(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], (int)app.top_draw_kage[i], 0);
					this.chr_draw_scale_half_flg = 0;
				}
				else
				{
					this.draw_ptn_sub2(app, (int)app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, (int)app.top_draw_alpha[i], (int)app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
				}
			}
			else if ((int)app.top_draw_img_mode[i] == 0 || (int)app.top_draw_img_mode[i] == 2)
			{
				if ((int)app.top_draw_img_mode[i] == 0)
				{
					this.chr_draw_scale_half_flg = 1;
				}
				this.draw_chr_alpha(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], (int)app.top_draw_alpha[i], (int)app.top_draw_rgb_alpha[i], (int)app.top_draw_kage[i], 0);
				this.chr_draw_scale_half_flg = 0;
			}
			else
			{
				this.draw_ptn_sub2(app, (int)app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, (int)app.top_draw_alpha[i], (int)app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
			}
		}
		app.trans_mode = 0;
	}

	private void draw_chr_alpha(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		int scale = 100;
		// Each pattern takes 6 shorts in chr_ptn: source x, source y, width, height, offset x and
		// offset y.
		pat *= 6;
		int ptn_h = (int)this.chr_ptn[(int)pat + 3];
		int ptn_ofx = (int)this.chr_ptn[(int)pat + 4];
		int ptn_ofy = (int)this.chr_ptn[(int)pat + 5];
		int ptn_w = (int)this.chr_ptn[(int)pat + 2];
		int left_lim = -this.screen_ofx;
		int right_lim = app.scr_put_dot_size_x;
		// When zoomed, the culling limits widen by half a screen on each side, so sprites just off
		// the visible area are not culled.
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			left_lim = -this.screen_ofx - this.screen_width / 2;
			right_lim = app.scr_put_dot_size_x + this.screen_width / 2;
		}
		if (x - ptn_ofx + ptn_w > right_lim)
		{
			ptn_w = right_lim - (x - ptn_ofx);
			if (ptn_w <= 0)
			{
				return;
			}
		}
		else if (x - ptn_ofx + ptn_w <= left_lim)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0)
		{
			// The shadow (pattern 289) is drawn at 70 percent of the sprite alpha. For example,
			// alpha 50 gives a shadow alpha of 35.
			int kage_alpha = 70 * alpha / 100;
			this.draw_ptn_sub2(app, 289, x + 11 - ptn_ofx, y + 36 + kage_ofy, 100, 100, 0, kage_alpha, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		int rot_cx = 0;
		int rot_cy = 0;
		// The low two bits of trans_mode give the rotation in 90-degree steps around the pattern's
		// center. For example, mode 3 gives 270.
		int rot = app.trans_mode & 3;
		if (rot != 0)
		{
			ptn_w = (int)this.chr_ptn[(int)pat + 2];
			rot *= 90;
			rot_cx = ptn_w / 2;
			rot_cy = ptn_h / 2;
		}
		int blend = 0;
		if (this.shared_data.alpha_mode == 1)
		{
			blend = 4096;
		}
		// A chr_draw_scale_half_flg of 1 draws at 50 percent scale and 2 draws at 30 percent.
		if (this.chr_draw_scale_half_flg != 0)
		{
			scale = 50;
			if (this.chr_draw_scale_half_flg == 2)
			{
				scale = 30;
			}
		}
		SprReqSub(this.shared_data.all_img[idx], x - ptn_ofx, y - ptn_ofy, (int)this.chr_ptn[(int)pat], (int)this.chr_ptn[(int)pat + 1], (int)this.chr_ptn[(int)pat + 2], ptn_h, rot_cx, rot_cy, scale, scale, rot, -1, blend, alpha, rgb_alpha);
		this.shared_data.sprite_hanten_flg = 0;
	}

	/// <summary>
	/// Draws a pattern at full opacity. It uses the same table layout and horizontal culling as
	/// draw_chr_alpha, with a fixed shadow of alpha 70. Type-1 images are drawn through
	/// IdrawImageNumCut.
	/// </summary>
	private void draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy)
	{
		int[] array = new int[4];
		pat *= 6;
		int ptn_h = (int)this.chr_ptn[(int)pat + 3];
		int ptn_ofx = (int)this.chr_ptn[(int)pat + 4];
		int ptn_ofy = (int)this.chr_ptn[(int)pat + 5];
		int ptn_w = (int)this.chr_ptn[(int)pat + 2];
		int left_lim = -this.screen_ofx;
		int right_lim = app.scr_put_dot_size_x;
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			left_lim = -this.screen_ofx - this.screen_width / 2;
			right_lim = app.scr_put_dot_size_x + this.screen_width / 2;
		}
		if (x - ptn_ofx + ptn_w > right_lim)
		{
			ptn_w = right_lim - (x - ptn_ofx);
			if (ptn_w <= 0)
			{
				return;
			}
		}
		else if (x - ptn_ofx + ptn_w <= left_lim)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if (kage != 0)
		{
			this.draw_ptn_sub2(app, 289, x + 9 - ptn_ofx, y + 36 - 2 + kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		if ((int)app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - ptn_ofx, y - ptn_ofy, (int)this.chr_ptn[(int)pat], (int)this.chr_ptn[(int)pat + 1], (int)this.chr_ptn[(int)pat + 2], ptn_h);
		}
		else if ((int)app.img_type_tbl[idx] == 2)
		{
			int dx = x - ptn_ofx;
			int dy = y - ptn_ofy;
			array[0] = (int)this.chr_ptn[(int)pat];
			array[1] = (int)this.chr_ptn[(int)pat + 1];
			int draw_w = ptn_w;
			int draw_h = ptn_h;
			if (dx < 0)
			{
				draw_w += dx;
				dx = 0;
			}
			if (dy < 0)
			{
				draw_h += dy;
				dy = 0;
			}
			if (draw_w > 0 && draw_h > 0)
			{
				array[2] = (int)this.chr_ptn[(int)pat + 2];
				array[3] = (int)this.chr_ptn[(int)pat + 3];
			}
		}
		this.shared_data.sprite_hanten_flg = 0;
	}

	/// <summary>
	/// Takes its 6-value layout straight from tbl instead of chr_ptn. A flg of 8 sets the mirror
	/// flag.
	/// </summary>
	private void draw_chr_trans(gameSystem.GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha)
	{
		int[] array = new int[4];
		int ptn_h = (int)tbl[3];
		int ptn_ofx = (int)tbl[4];
		int ptn_ofy = (int)tbl[5];
		if (flg == 8)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		if ((int)app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - ptn_ofx, y - ptn_ofy, (int)tbl[0], (int)tbl[1], (int)tbl[2], ptn_h);
		}
		else if ((int)app.img_type_tbl[idx] == 2)
		{
			// Only single flag bits map to trans_mode 1 to 7. For example, 4 gives 3, and combined
			// bits or 0 give 0.
			switch (flg)
			{
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			int dx = x - ptn_ofx;
			int dy = y - ptn_ofy;
			array[0] = (int)tbl[0];
			array[1] = (int)tbl[1];
			array[2] = (int)tbl[2];
			array[3] = (int)tbl[3];
			int draw_w = array[2];
			int draw_h = array[3];
			if (dx < 0)
			{
				draw_w += dx;
				dx = 0;
			}
			if (dy < 0)
			{
				draw_h += dy;
				dy = 0;
			}
			// Modes with low bits 1 or 3 are quarter or three-quarter turns, so width and height
			// trade places.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				array[2] = draw_w;
				draw_w = draw_h;
				draw_h = array[2];
			}
			if (draw_w > 0 && draw_h > 0)
			{
				app.trans_mode = 0;
			}
		}
		this.shared_data.sprite_hanten_flg = 0;
	}

	/// <summary>
	/// Same lookup as draw_chr_trans with no flip or rotation handling. tbl uses the chr_ptn
	/// six-value layout.
	/// </summary>
	private void draw_chr_tbl(gameSystem.GameLib app, int idx, int x, int y, short[] tbl)
	{
		int[] array = new int[4];
		int ptn_h = (int)tbl[3];
		int ptn_ofx = (int)tbl[4];
		int ptn_ofy = (int)tbl[5];
		if ((int)app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - ptn_ofx, y - ptn_ofy, (int)tbl[0], (int)tbl[1], (int)tbl[2], ptn_h);
		}
		else if ((int)app.img_type_tbl[idx] == 2)
		{
			int dx = x - ptn_ofx;
			int dy = y - ptn_ofy;
			array[0] = (int)tbl[0];
			array[1] = (int)tbl[1];
			int draw_w = array[2] = (int)tbl[2];
			int draw_h = array[3] = (int)tbl[3];
			if (dx < 0)
			{
				draw_w += dx;
				dx = 0;
			}
			if (dy < 0)
			{
				draw_h += dy;
				dy = 0;
			}
		}
	}

	private int chr_pat_get(gameSystem.GameLib app, int chr, int muki, int cnt)
	{
		// image_ptn holds either a row of chr_ptn_tbl or a fixed pattern with bit 15 set, which
		// chr_pat_get_sub decides between.
		int pat = (int)app.image_ptn[chr];
		return this.chr_pat_get_sub(app, pat, muki, cnt);
	}

	private int chr_pat_get_sub(gameSystem.GameLib app, int pat, int muki, int cnt)
	{
		if ((pat & 32768) == 0)
		{
			// cnt / 2 / 3 is cnt / 6, so cnt 0 to 23 steps through the four frames of direction
			// muki. For example, row 0 with muki 2 and cnt 14 reads column 10, which is pattern
			// 12. A null row, such as 1 or 12 to 44, cannot be used here.
			pat = (int)this.chr_ptn_tbl[pat][muki * 4 + cnt / 2 / 3];
		}
		else
		{
			// With bit 15 set, the low 15 bits are the pattern itself. For example, 0x8000 | 25
			// returns 25, whatever the facing or count.
			pat &= 32767;
		}
		return pat;
	}

	private void gchr_draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		// The plain path is used only when both alphas are 100 and alpha_mode is not 1, because
		// draw_chr applies no alpha or blend.
		if ((alpha == 100 && rgb_alpha == 100 && this.shared_data.alpha_mode != 1))
		{
			this.draw_chr(app, idx, x, y, pat, kage, kage_ofy);
		}
		else
		{
			this.draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
		}
	}
}
