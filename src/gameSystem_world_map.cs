/*
 * Runs the world-map screen. player_world_main reads input each frame to page between world pages,
 * pick a point, confirm a destination and fill the warp fields. world_point_draw renders the same
 * page, points, party sprite, labels and destination dialog from the same tables. Both methods
 * pick the shown page the same way and share selUse, selAsk, map_ask_flg and draw_world_anim_x, so
 * input and drawing stay in step. world_obj_init seeds per-object timers that world_obj_draw
 * advances on each draw, and v2_ctrl_draw draws each split scroll view and then the mini map.
 */
using UnityEngine;

#pragma warning disable 0219,0168
public partial class gameSystem
{
	// [ページ][地点] = { x, y, 向き表示 (0 表示), 行き先 (マップ<<2|場所), 出現フラグ (-1 いつも), 行き先一覧 (-1 無し), 0, 0, world_map_data_tbl の行 }
	private int[][][] world_point_tbl2 = { new int[][] {
		new int[] { 300, 320, 0, 9 << 2, -1, -1, 0, 0, 0 },	// はじまりの町
		new int[] { 640, 320, 0, 2 << 2, -1, -1, 0, 0, 1 },	// 草原
	} };
	/// <summary>
	/// Choice list for points whose world_point_tbl2 column 0 is -1: entry number is that point's
	/// column 1 plus the choice index (selAsk), and column 8 of the entry is the world_map_data_tbl
	/// row used for the warp.
	/// </summary>
	private int[][] world_point_tbl_sub = { };
	// { マップ, x, y (升), 向き, 地点 }
	private short[,] world_map_data_tbl = {
		{ 9, 18, 7, 2, 0 },	// はじまりの町 東の出口の前
		{ 2, 1, 14, 1, 1 },	// 草原 南の出口の前
	};
	/// <summary>
	/// One flat short array per world page, read as records of 10 values (record count is Length /
	/// 10). If value 0 is -1, value 1 is a base world_obj_parts_tbl record and value 2 is how many
	/// records the object cycles through. Otherwise value 0 is the pattern, 1 to 4 the start and
	/// end x, y, 5 the travel period, 6 the animation frame count, 7 the frames per animation step,
	/// 8 a y step per animation frame, and 9 nonzero selects trans_mode 4.
	/// </summary>
	private short[][] world_obj_data_tbl = { new short[] { } };
	/// <summary>
	/// Part records in the same 10-value layout: 0 pattern, 1 to 4 start and end x, y, 5 travel
	/// period, 6 animation frame count, 7 frames per animation step, 9 nonzero for trans_mode 4.
	/// </summary>
	private short[] world_obj_parts_tbl = { };

	/// <summary>
	/// Handles one frame of world-map input. While the map is active (scr_flg[133] is 99 or a zukan
	/// jump is set) and nothing is locked, it drives the destination dialog, paging and point
	/// selection. Otherwise it counts down the party's walk between points.
	/// </summary>
	void player_world_main(GameLib app)
	{
		int i;
		// Set when a tap release stands in for the select key; later reused to mean the page moved
		// by a flick.
		int push_flg = 0;

		if (move_play_chk(app, app.plyIdx))
		{
			return;
		}
		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3)
		{
			return;
		}

		// Page shown: zukan_jump_flg minus 1 first, then the kept page, then the current genFlg;
		// world_point_draw picks the page with the same order.
		int genFlg;
		if (app.zukan_jump_flg != 0)
		{
			genFlg = app.zukan_jump_flg-1;
		}
		else if (app.itemIdxKeepFlag)
		{
			genFlg = app.genFlgKeep;
		}
		else
		{
			genFlg = app.genFlg;
		}

		// Soft key labels are cleared when no auto-heal, dialog or riremito phase runs; an open
		// dialog sets label set 3.
		if (app.heal_auto_pha == 0 && app.map_ask_flg == 0 && app.riremito_pha == 0)
		{
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
		}
		else if (app.map_ask_flg > 0)
		{
			app.sftKeyChg = 3;
		}

		// Key sprites are hidden for the whole time the map takes input.
		if ((!Scr_lock_chk(app) && app.scr_msg_wait == 0) && (app.scr_flg[133] == 99 || app.zukan_jump_flg != 0))
		{
			shared_data.key_spr_not_draw = 1;
			// Input is read only when no page slide runs; during a slide the counter steps toward
			// zero instead.
			if (app.draw_world_anim_x == 0)
			{
				if (app.map_ask_flg > 0 && (app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0)
				{
					app.map_ask_flg = 0;
					app.sftKeyChg = 0;

					snd_req_sub(app, 24, 1);
				}
				else if (app.map_ask_flg == 1)
				{
					// With none of the listed direction bits held, releasing one of the three
					// choice tap keys sets selAsk from that key's index and counts as a confirm.
					if ((app.joyCnt & (1 + 8 + 64 + 128 + 1024)) == 0 && (app.joyOldOffTrg & 0x0000000000010000L + 0x0000000000004000L + 0x0000000000008000L) != 0)
					{
						app.selAsk = (sbyte)(get_sc_key_idx(app.joyOldOffTrg & 0x0000000000010000L + 0x0000000000004000L + 0x0000000000008000L));
						push_flg = 1;
					}

					if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || push_flg == 1)
					{
						// Column 0 not -1 means a single destination taken from column 8;
						// otherwise the destination comes from the choice list through selAsk.
						if (world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][0] != -1)
						{
							snd_req_sub(app, 24, 1);

							efe_wait_set(app, 1);

							// i is a world_map_data_tbl row. Setting scr_hensu[4089 + i] marks it,
							// and the dialog draws its marker only while that flag is still 0.
							i = world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][8];
							app.scr_hensu[4089 + i] = 1;

							// Map goes in shifted left by 2 and cell coordinates are scaled by 60.
							// Example, row 0 { 9, 18, 7, 2, 0 }: worpMap 36, worpPosX 1080,
							// worpPosY 420, worpMuki 2.
							app.scr_hensu[421] = world_map_data_tbl[i,0];
							app.worpMap = (short)(world_map_data_tbl[i,0] << 2);
							app.worpPosX = (short)(world_map_data_tbl[i,1] * 60);
							app.worpPosY = (short)(world_map_data_tbl[i,2] * 60);

							// For row 26 while scr_hensu[3] is 40 the position is replaced by
							// fixed coordinates.
							if (i == 26 && app.scr_hensu[3] == 40)
							{
								app.worpPosX = 3720;
								app.worpPosY = 4740;
							}

							app.worpMuki = (sbyte)world_map_data_tbl[i,3];
							// worpFlg 2 asks for the warp and the dialog closes; scr_hensu[429]
							// stores row plus 1, so 0 stays free for no row.
							app.worpFlg = 2;
							app.map_ask_flg = 0;

							app.scr_hensu[257] = 6;
							app.scr_hensu[429] = (short)(i + 1);
						}
						else
						{
							// A choice is taken only when world_point_draw_chk reports it
							// available; the dialog shows unavailable choices as question marks.
							if (world_point_draw_chk(app, genFlg, app.shop_item_list[app.selUse], app.selAsk) != 0)
							{
								snd_req_sub(app, 24, 1);

								efe_wait_set(app, 1);

								// Choice entry = the point's column 1 plus selAsk; its column 8
								// gives the row.
								i = world_point_tbl_sub[world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][1] + app.selAsk][8];

								app.scr_hensu[4089 + i] = 1;

								app.scr_hensu[421] = world_map_data_tbl[i,0];
								app.worpMap = (short)(world_map_data_tbl[i,0] << 2);
								app.worpPosX = (short)(world_map_data_tbl[i,1] * 60);
								app.worpPosY = (short)(world_map_data_tbl[i,2] * 60);

								if (i == 26 && app.scr_hensu[3] == 40)
								{
									app.worpPosX = 3720;
									app.worpPosY = 4740;
								}

								app.worpMuki = (sbyte)world_map_data_tbl[i,3];
								app.worpFlg = 2;
								app.map_ask_flg = 0;

								app.scr_hensu[257] = 6;
								app.scr_hensu[429] = (short)(i + 1);
							}
						}
					}
					else
					{
						// Only a multi-choice dialog moves selAsk. There are 2 choices when column
						// 2 is 2 and 3 otherwise, and the index wraps. Example with 3 choices:
						// selAsk 0 and bit 128 gives -1, which becomes 2.
						if (world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][0] == -1)
						{
							if ((app.joyCnt & 128) != 0)
							{
								snd_req_sub(app, 23, 1);

								app.selAsk--;
								if (app.selAsk < 0)
								{
									if (world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][2] == 2)
									{
										app.selAsk = 2 - 1;
									}
									else
									{
										app.selAsk = 3 - 1;
									}
								}
							}
							else if ((app.joyCnt & 64) != 0)
							{
								snd_req_sub(app, 23, 1);

								app.selAsk++;
								if (world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][2] == 2)
								{
									if (app.selAsk > 2 - 1)
									{
										app.selAsk = 0;
									}
								}
								else
								{
									if (app.selAsk > 3 - 1)
									{
										app.selAsk = 0;
									}
								}
							}
						}
					}
				}
				else
				{
					// Button 9 has the same effect as tapping the KEY_DIR_25 icon and opens the
					// menu.
					if (Input_GetButtonDown(9))
					{
						push_flg = 1;
					}
					if ((app.joyOldOffTrg & gameSystem._KEY_DIR_25) != 0 || push_flg == 1)
					{
						snd_req_sub(app, 24, 1);
						// Menu flag 16 also stops the map from registering its point tap keys.
						// world_jump_flg 1 hides the menu icon and page arrows in
						// world_point_draw.
						app.mnuFlg = 16;
						app.selMnu = 2;
						app.player_max = (sbyte)player_num_get(app);
						shared_data.key_spr_not_draw = 1;
						app.world_jump_flg = 1;

						menu_memo_init(app);
					}
					else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) == 0 && (app.joyOldOffTrg & 0x0000007FFFFFC000L) == 0)
					{
						// Paging and selection branch, taken when neither select nor a point tap
						// key fired. fld_chg_flg makes the slide run the same way as stepping back
						// a page.
						int fld_chg_flg = 0;
						int FLD_FLIP_CHK2_tbl_idx = app.genFlg;
						// Flick result: 0 none, 2 and 3 hand the first or last page to
						// menu_flick_set, and 3 or a positive flick speed mark the backward slide
						// direction.
						int FLD_FLIP_CHK2_flg = menu_flick_chk(app, app.genFlg, app.draw_world_max-1);
						if (FLD_FLIP_CHK2_flg == 0)
						{
						}
						else if (FLD_FLIP_CHK2_flg == 2)
						{
							menu_flick_set(app, 0, app.genFlg, 1, 1);
						}
						else if (FLD_FLIP_CHK2_flg == 3)
						{
							menu_flick_set(app, app.draw_world_max-1, app.genFlg, 1, 1);

							fld_chg_flg = 1;
						}
						else if (app.menu_pos_spd_x > 0)
						{
							fld_chg_flg = 1;
						}

						// Keys act only without a flick. Bits 1 and 8 step selUse within the point
						// list and wrap. Bit 128 or SC_UP steps to the previous page, and bit 64
						// or SC_DN to the next, both wrapping over draw_world_max pages.
						if (FLD_FLIP_CHK2_flg == 0)
						{
							if ((app.joyCnt & 1) != 0)
							{
								snd_req_sub(app, 23, 1);

								app.selUse--;
								if (app.selUse < 0)
								{
									// Wraps back to the last point: with 5 points, -1 becomes 4.
									app.selUse += (sbyte)app.have_item_list_max2;
								}
							}
							else if ((app.joyCnt & 8) != 0)
							{
								snd_req_sub(app, 23, 1);

								app.selUse++;
								if (app.selUse >= app.have_item_list_max2)
								{
									app.selUse = 0;
								}
							}
							else if ((app.joyTrg & 128) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0)
							{
								app.genFlg--;
								if (app.genFlg < 0)
								{
									app.genFlg = (sbyte)(app.draw_world_max-1);
								}
							}
							else if ((app.joyTrg & 64) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0)
							{
								app.genFlg++;
								if (app.genFlg >= app.draw_world_max)
								{
									app.genFlg = 0;
								}
							}
						}
						push_flg = 0;
						// A pending flick speed moves the page, then a pending flick jump index
						// overrides it; both are consumed so they act once.
						if (app.menu_pos_spd_x != 0)
						{
							app.genFlg -= (sbyte)app.menu_pos_spd_x;
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 0;
							push_flg = 1;
						}
						if (push_flg != 0 && app.menu_flick_jump_idx >= 0)
						{
							app.genFlg = (sbyte)app.menu_flick_jump_idx;
							app.menu_flick_jump_idx = -1;
						}

						// On a page change the current page image is copied to slot 2 before slot
						// 1 is reloaded with picture 26 + genFlg, so the old page stays available
						// for the 10-frame slide. The point list, selection and object timers are
						// then rebuilt for the new page.
						if (FLD_FLIP_CHK2_tbl_idx != app.genFlg)
						{
							image_copy(app, 2, 1);
							image_ptn_set_name_png(app, "set", 1, null, -1, 26 + app.genFlg, 120);

							if ((app.joyTrg & 128) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0 || fld_chg_flg == 1)
							{
								app.draw_world_anim_x = -10;
							}
							else
							{
								app.draw_world_anim_x = 10;
							}

							world_point_list_set(app);
							app.selUse = 0;

							world_obj_init(app, app.genFlg);
						}
					}
					else
					{
						// Opens the dialog on the chosen point: a tap sets selUse from the tap key
						// index, and selAsk restarts at the first choice.
						if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) == 0 || (app.joyOldOffTrg & 0x0000007FFFFFC000L) != 0)
						{
							app.selUse = (sbyte)(get_sc_key_idx(app.joyOldOffTrg & 0x0000007FFFFFC000L));
						}
						app.map_ask_flg = 1;
						app.sftKeyChg = 3;
						app.selAsk = 0;
					}
				}
			}
			else if (app.draw_world_anim_x > 0)
			{
				// Slide counters run 10 frames toward zero; at zero the old page image in slot 2
				// is deleted.
				app.draw_world_anim_x--;
				if (app.draw_world_anim_x == 0)
				{
					image_delete(app, 2);
				}
			}
			else if (app.draw_world_anim_x < 0)
			{
				app.draw_world_anim_x++;
				if (app.draw_world_anim_x == 0)
				{
					image_delete(app, 2);
				}
			}
		}
		else
		{
			// While the party walks between points, world_mov_time counts down with key sprites
			// hidden. At zero, scr_hensu[1248] takes scr_flg[133] plus 1, input is re-enabled with
			// 99, and the facing becomes 3.
			shared_data.key_spr_not_draw = 0;
			if (app.world_mov_time > 0)
			{
				app.world_mov_time--;
				if (app.world_mov_time == 0)
				{
					app.scr_hensu[1248] = (short)(app.scr_flg[133] + 1);
					app.scr_flg[133] = 99;
					app.world_mov_muki = 3;

					i = 0;
					for (; i < app.have_item_list_max2; i++)
					{
						// selUse moves to the point whose row map equals scr_hensu[1248]; with no
						// break, the last match wins.
						if (app.scr_hensu[1248] == world_map_data_tbl[world_point_tbl2[genFlg][(int)app.shop_item_list[i]][8], 0])
						{
							app.selUse = (sbyte)i;
						}
					}
				}
				shared_data.key_spr_not_draw = 1;
			}
		}
	}

	/// <summary>
	/// Resets the four per-object counters for every record of a page, then gives each a random
	/// start below its limit with srnd, so each object begins somewhere inside its cycle. A zero
	/// limit leaves the counter at 0. Part-based objects take their timing limits from the base
	/// part record, not from the randomly chosen one.
	/// </summary>
	private void world_obj_init(GameLib app, int world)
	{
		int i;
		int parts_no;
		int max = world_obj_data_tbl[world].Length / 10;

		for (i = 0; i < max; i++)
		{
			app.world_obj_idx[i] = 0;
			app.world_obj_time[i] = 0;
			app.world_obj_ani_idx[i] = 0;
			app.world_obj_ani_time[i] = 0;

			if (world_obj_data_tbl[world][i * 10] == -1)
			{
				parts_no = (int)world_obj_data_tbl[world][1 + i * 10];

				if (world_obj_data_tbl[world][2 + i * 10] != 0)
				{
					app.world_obj_idx[i] = (byte)(srnd(app) % world_obj_data_tbl[world][2 + i * 10]);
				}
				if (world_obj_parts_tbl[5 + parts_no * 10] != 0)
				{
					app.world_obj_time[i] = (short)(srnd(app) % world_obj_parts_tbl[5 + parts_no * 10]);
				}
				if (world_obj_parts_tbl[6 + parts_no * 10] != 0)
				{
					app.world_obj_ani_idx[i] = (byte)(srnd(app) % world_obj_parts_tbl[6 + parts_no * 10]);
				}
				if (world_obj_parts_tbl[7 + parts_no * 10] != 0)
				{
					app.world_obj_ani_time[i] = (byte)(srnd(app) % world_obj_parts_tbl[7 + parts_no * 10]);
				}
			}
			else
			{
				if (world_obj_data_tbl[world][5 + i * 10] != 0)
				{
					app.world_obj_time[i] = (short)(srnd(app) % world_obj_data_tbl[world][5 + i * 10]);
				}
				if (world_obj_data_tbl[world][6 + i * 10] != 0)
				{
					app.world_obj_ani_idx[i] = (byte)(srnd(app) % world_obj_data_tbl[world][6 + i * 10]);
				}
				if (world_obj_data_tbl[world][7 + i * 10] != 0)
				{
					app.world_obj_ani_time[i] = (byte)(srnd(app) % world_obj_data_tbl[world][7 + i * 10]);
				}
			}
		}
	}

	/// <summary>
	/// Draws each object of a page and advances its counters, so each call is one frame of motion.
	/// Position is linear between start and end: start 100, end 300, period 50, time 10 gives 100 +
	/// 200 * 10 / 50 = 140.
	/// </summary>
	private void world_obj_draw(GameLib app, int world)
	{
		int i;
		int parts_no;
		int work_x;
		int work_y;
		int max = world_obj_data_tbl[world].Length / 10;
		for (i = 0; i < max; i++)
		{
			if (world_obj_data_tbl[world][i * 10] == -1)
			{
				// The part drawn is the base record plus world_obj_idx, so finished paths step
				// through a run of part records.
				parts_no = (int)world_obj_data_tbl[world][1 + i * 10] + app.world_obj_idx[i];

				work_x = (int)world_obj_parts_tbl[1 + parts_no * 10] + ((int)world_obj_parts_tbl[3 + parts_no * 10] - (int)world_obj_parts_tbl[1 + parts_no * 10]) * app.world_obj_time[i] / (int)world_obj_parts_tbl[5 + parts_no * 10];
				work_y = (int)world_obj_parts_tbl[2 + parts_no * 10] + ((int)world_obj_parts_tbl[4 + parts_no * 10] - (int)world_obj_parts_tbl[2 + parts_no * 10]) * app.world_obj_time[i] / (int)world_obj_parts_tbl[5 + parts_no * 10];

				app.trans_mode = 0;
				if (world_obj_parts_tbl[9 + parts_no * 10] != 0)
				{
					app.trans_mode = 0 + (4);
				}
				draw_ptn(app, (int)world_obj_parts_tbl[parts_no * 10] + app.world_obj_ani_idx[i], work_x, work_y);

				app.world_obj_ani_time[i]++;
				if (app.world_obj_ani_time[i] >= world_obj_parts_tbl[7 + parts_no * 10])
				{
					app.world_obj_ani_time[i] = 0;
					app.world_obj_ani_idx[i]++;
					if (app.world_obj_ani_idx[i] >= world_obj_parts_tbl[6 + parts_no * 10])
					{
						app.world_obj_ani_idx[i] = 0;
					}
				}

				// When a part's path ends, time restarts and the next part follows, wrapping after
				// the record's value-2 count.
				app.world_obj_time[i]++;
				if (app.world_obj_time[i] >= world_obj_parts_tbl[5 + parts_no * 10])
				{
					app.world_obj_time[i] = 0;
					app.world_obj_idx[i]++;
					if (app.world_obj_idx[i] >= world_obj_data_tbl[world][2 + i * 10])
					{
						app.world_obj_idx[i] = 0;
					}
				}
			}
			else
			{
				work_x = (int)world_obj_data_tbl[world][1 + i * 10] + ((int)world_obj_data_tbl[world][3 + i * 10] - (int)world_obj_data_tbl[world][1 + i * 10]) * app.world_obj_time[i] / (int)world_obj_data_tbl[world][5 + i * 10];
				work_y = (int)world_obj_data_tbl[world][2 + i * 10] + ((int)world_obj_data_tbl[world][4 + i * 10] - (int)world_obj_data_tbl[world][2 + i * 10]) * app.world_obj_time[i] / (int)world_obj_data_tbl[world][5 + i * 10];

				// Each animation frame also shifts the object down by value 8, so frames stack
				// vertically.
				work_y += (int)world_obj_data_tbl[world][8 + i * 10] * app.world_obj_ani_idx[i];

				app.trans_mode = 0;
				if (world_obj_data_tbl[world][9 + i * 10] != 0)
				{
					app.trans_mode = 0 + (4);
				}
				draw_ptn(app, (int)world_obj_data_tbl[world][i * 10] + app.world_obj_ani_idx[i], work_x, work_y);

				app.world_obj_ani_time[i]++;
				if (app.world_obj_ani_time[i] >= world_obj_data_tbl[world][7 + i * 10])
				{
					app.world_obj_ani_time[i] = 0;
					app.world_obj_ani_idx[i]++;
					if (app.world_obj_ani_idx[i] >= world_obj_data_tbl[world][6 + i * 10])
					{
						app.world_obj_ani_idx[i] = 0;
					}
				}

				app.world_obj_time[i]++;
				// Here the reset uses >, so time reaches the period itself and the object is drawn
				// once exactly at its end point; the part branch resets at >= and moves on.
				if (app.world_obj_time[i] > world_obj_data_tbl[world][5 + i * 10])
				{
					app.world_obj_time[i] = 0;
				}
			}
		}

		// trans_mode is put back to 0 so draws after this one are not affected.
		app.trans_mode = 0;
	}

	/// <summary>
	/// Draws the world page for the page chosen the same way as in player_world_main. When idle it
	/// draws the static page with objects, point icons, party sprite, markers and labels; during a
	/// slide it draws the two moving images. It then draws the bottom UI and the destination
	/// dialog.
	/// </summary>
	private void world_point_draw(GameLib app)
	{
		int i;
		int x;
		int y;

		int max;

		int color = 0xFFFFFF;

		int key_draw_flg = 0;

		int chr_num;

		// Locked script or a message wait hides the highlight, markers, bottom UI and dialog.
		if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
		{
			key_draw_flg = 1;
		}

		int genFlg;
		if (app.zukan_jump_flg != 0)
		{
			genFlg = app.zukan_jump_flg-1;
		}
		else if (app.itemIdxKeepFlag)
		{
			genFlg = app.genFlgKeep;
		}
		else
		{
			genFlg = app.genFlg;
		}

		if (app.draw_world_anim_x == 0)
		{
			SprReqSub(shared_data.all_img[1], -88 + 0, -38 + 0, -1, -1, -1, -1, 0, 0, 111, 111, 0, -1, 0, 100, 100);

			// On page 0 once scr_hensu[2] reaches 145 an extra pattern is drawn.
			if (genFlg == 0 && app.scr_hensu[2] >= 145)
			{
				draw_ptn(app, 180 + 494, 270, 144);
			}

			world_obj_draw(app, genFlg);

			// First pass: point icons, with a tap key 14 + i over each, registered only when no
			// dialog, menu flag 16, lock or message wait is active.
			for (i = 0; i < app.have_item_list_max2; i++)
			{
				x = world_point_get(app, genFlg, app.shop_item_list[i], 0);
				y = world_point_get(app, genFlg, app.shop_item_list[i], 1);

				color = 100;
				// The pulsing highlight colour goes only to the selected point, and only when
				// sys_save[31] is set and the map is active with nothing blocking.
				if (app.selUse == i && app.sys_save[31] != 0 && key_draw_flg == 0 && app.zukan_jump_flg == 0 && app.scr_flg[133] == 99 && app.scr_flg[190] == 0)
				{
					color = icade_col_par_get();
				}

				if (world_point_tbl2[genFlg][(int)app.shop_item_list[i]][2] >= 0)
				{
					int muki_tbl_flg = world_point_tbl2[genFlg][(int)app.shop_item_list[i]][2];
					if (muki_tbl_flg >= 0)
					{
						draw_ptn_sub2(app, 1 + 300, x - get_ptn_width(app, 1 + 300) / 2, y - get_ptn_height(app, 1 + 300) / 2, 100, 100, 0, 100, color, 0, 0, 0, 0, 0, 0);

						if (app.map_ask_flg == 0 && (app.mnuFlg & 16) == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
						{
							sys_key_req(14 + i, x - get_ptn_width(app, 1 + 300) / 2, y - get_ptn_height(app, 1 + 300) / 2, get_ptn_width(app, 1 + 300), get_ptn_height(app, 1 + 300), 1, 1);
						}
					}
				}
			}

			// Second pass, drawn over all icons: the party sprite on the point whose row map
			// equals scr_hensu[1248], plus the marker for points with a nonzero shop_price_list
			// entry.
			for (i = 0; i < app.have_item_list_max2; i++)
			{
				x = world_point_get(app, genFlg, app.shop_item_list[i], 0);
				y = world_point_get(app, genFlg, app.shop_item_list[i], 1);

				color = 100;
				if (app.selUse == i && app.sys_save[31] != 0 && key_draw_flg == 0 && app.zukan_jump_flg == 0 && app.scr_flg[133] == 99 && app.scr_flg[190] == 0)
				{
					color = icade_col_par_get();
				}

				if (world_point_tbl2[genFlg][(int)app.shop_item_list[i]][2] >= 0 && app.scr_flg[190] == 0)
				{
					int bosi_alpha = 0;
					int bosi_flg = 0;

					int muki_tbl_flg = world_point_tbl2[genFlg][(int)app.shop_item_list[i]][2];
					if (muki_tbl_flg >= 0)
					{
						if (app.scr_hensu[1248] == world_map_data_tbl[world_point_tbl2[genFlg][(int)app.shop_item_list[i]][8], 0])
						{
							chr_draw_scale_half_flg = 2;
							app.trans_mode = 0;
							if (app.world_mov_muki == 0)
							{
								app.trans_mode = 0 + (4);
							}

							// During a walk the sprite offset grows from 0 to the full difference
							// over 120 frames: an x difference of 120 with world_mov_time 90 gives
							// 120 * 30 / 120 = 30.
							if (app.world_mov_time != 0)
							{
								bosi_alpha = ((int)app.world_mov_x2 - (int)app.world_mov_x) * (120 - app.world_mov_time) / 120;
								bosi_flg = ((int)app.world_mov_y2 - (int)app.world_mov_y) * (120 - app.world_mov_time) / 120;
							}

							// Character number is scr_hensu[1219] plus 2, replaced by 10 or 13 by
							// the equipment checks unless it is 9, or by 13 when it is 3 and
							// scr_hensu[2] reaches 85.
							chr_num = 2 + (int)app.scr_hensu[1219];
							if (all_chr_soubi_chk(app, 224, 0) != 0)
							{
								if (chr_num != 9)
								{
									chr_num = 10;
								}
							}
							else if (all_chr_soubi_chk(app, 225, 0) != 0)
							{
								if (chr_num != 9)
								{
									chr_num = 13;
								}
							}
							else if (chr_num == 3 && app.scr_hensu[2] >= 85)
							{
								chr_num = 13;
							}

							// Walk frames cycle on sysTim % 24.
							gchr_draw_chr(app, 0, x - get_ptn_width(app, 1 + 300) / 2 + 16 + bosi_alpha, y - get_ptn_height(app, 1 + 300) / 2 + 25 + bosi_flg, (short)chr_pat_get(app, chr_num, (int)app.world_mov_muki, app.sysTim % 24), 100, color, 0, 0);

							chr_draw_scale_half_flg = 0;
							app.trans_mode = 0;
						}

						if (app.shop_price_list[i] != 0 && key_draw_flg == 0 && app.zukan_jump_flg == 0)
						{
							draw_ptn(app, 180 + 102, x - 21, y + 12);
						}
					}
				}
			}

			// scr_hensu[420], when not -1, is a world_map_data_tbl row. Its marker is drawn at
			// that row's point (column 4) only on the page holding its map and only when the point
			// is available.
			if (app.scr_hensu[420] != -1)
			{
				if (genFlg == get_now_world_sub(app, world_map_data_tbl[(int)app.scr_hensu[420],0]) && key_draw_flg == 0 && app.scr_flg[190] == 0)
				{
					x = world_point_get(app, genFlg, world_map_data_tbl[(int)app.scr_hensu[420],4], 0);
					y = world_point_get(app, genFlg, world_map_data_tbl[(int)app.scr_hensu[420],4], 1);

					if (world_point_draw_chk(app, genFlg, world_map_data_tbl[(int)app.scr_hensu[420],4], -1) != 0)
					{
						draw_ptn(app, 180 + 104, x - 72, y + 52);
					}
				}
			}

			// Third pass draws the labels last so they sit above icons and sprites, yellow for the
			// selected point.
			setFont(0, 18);
			setHutiColor(app, 0);

			for (i = 0; i < app.have_item_list_max2; i++)
			{
				x = world_point_get(app, genFlg, app.shop_item_list[i], 0);
				y = world_point_get(app, genFlg, app.shop_item_list[i], 1);
				__setColor(app, 0xFFFFFF);
				if (app.selUse == i && key_draw_flg == 0 && app.zukan_jump_flg == 0 && app.scr_flg[133] == 99 && app.scr_flg[190] == 0)
				{
					__setColor(app, 0xFFFF00);
				}
				drawString_sub(app, mini_map_str[world_point_tbl2[genFlg][(int)app.shop_item_list[i]][8]], x, y + 30, 5);
			}

		}
		else if (app.draw_world_anim_x > 0)
		{
			// Forward slide: the new page (image 1) comes in from the right while the old one
			// (image 2) leaves left. At 10, image 1 is at -80 + 1136 = 1056 and image 2 at -80. At
			// 1, image 1 is at 39 and image 2 at -1097.
			SprReqSub(shared_data.all_img[1], -80 + (1136 - 113 * (10 - app.draw_world_anim_x)), -38 + 0, -1, -1, -1, -1, 0, 0, 111, 111, 0, -1, 0, 100, 100);
			SprReqSub(shared_data.all_img[2], -80 + (0 - 113 * (10 - app.draw_world_anim_x)), -38 + 0, -1, -1, -1, -1, 0, 0, 111, 111, 0, -1, 0, 100, 100);
		}
		else if (app.draw_world_anim_x < 0)
		{
			// Backward slide mirrors it. At -10, image 1 is at -80 - 1136 = -1216 and image 2 at
			// -80. At -1, image 1 is at -199 and image 2 at 937.
			SprReqSub(shared_data.all_img[1], -80 + (0 - (1136 - 113 * ((app.draw_world_anim_x + 10)))), -38 + 0, -1, -1, -1, -1, 0, 0, 111, 111, 0, -1, 0, 100, 100);
			SprReqSub(shared_data.all_img[2], -80 + (0 + 113 * ((app.draw_world_anim_x + 10))), -38 + 0, -1, -1, -1, -1, 0, 0, 111, 111, 0, -1, 0, 100, 100);
		}

		setFont(0, 20);
		if (key_draw_flg == 0)
		{
			x = app.mini_scr_x;
			y = 0;

			// Menu icon, its tap key and the page arrows appear only with no dialog, menu jump,
			// zukan jump or walk; the tap key also waits for the slide to end.
			if (app.map_ask_flg == 0 && app.world_jump_flg == 0 && app.zukan_jump_flg == 0 && app.world_mov_time == 0)
			{
				drag_area_set(0, 0 - screen_ofx, 0 - screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
				max = get_tap_icon_scale(app, 75, gameSystem.KEY_DIR_25);
				set_ptn_zoom_ofs(app, 427, 75, max);
				draw_ptn_sub2(app, 427, 857 + screen_ofx + app.zoom_ofs[0], 0 - screen_ofy + app.zoom_ofs[1], max, max, 0, 100, 100, 0, 0, 0, 0, 0, 0);

				if (app.draw_world_anim_x == 0 && (app.mnuFlg & 16) == 0)
				{
					sys_key_req(gameSystem.KEY_DIR_25, 857 + screen_ofx, -screen_ofy, get_ptn_width(app, 427) * 75 / 100, get_ptn_height(app, 427) * 75 / 100, 1, 1);
				}

				if (app.draw_world_max > 1 && (app.mnuFlg & 16) == 0)
				{
					menu_allow_draw(app, 10 - screen_ofx, 892 + screen_ofx, 288);
				}
			}

			// Bottom window with the page name.
			window_draw(app, 280, 589, 400, 51, 0x2000, 0, 100);

			__setColor(app, 0xFFFFFF);
			drawString_sub(app, world_map_name[genFlg], 480, 602, 9);

			setFont(0, 20);

			// Dialog over a dimmed screen. A single-destination point shows a yes or no choice.
			// Otherwise 2 or 3 choices follow column 2, each shown as question marks unless
			// world_point_draw_chk allows it, with a marker under choices still unmarked in
			// scr_hensu while the point has a nonzero price entry.
			if (app.map_ask_flg == 1)
			{
				string[] sel_title = new string[2];

				fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);

				sel_title[0] = mini_map_str[world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][8]];
				if (world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][0] != -1)
				{
					sel_title[1] = menu_sel_str_tbl[41][1];
					// While dialogFlg is set, -1 is passed instead of key 14.
					sel_window_draw(app, 5, 220, sel_title, menu_sel_ans_str_tbl[41], 1, app.selAsk, app.dialogFlg != 0 ? -1 : 14, 0);
				}
				else
				{
					if (world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][2] == 2)
					{
						string[] mini_map_str2_sub = { "？？？？", "？？？？" };
						int[] draw_sel_flg = new int[2];

						sel_title[1] = menu_sel_str_tbl[42][1];

						for (i = 0; i < 2; i++)
						{
							if (world_point_draw_chk(app, genFlg, app.shop_item_list[app.selUse], i) != 0)
							{
								mini_map_str2_sub[i] = mini_map_str2[world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][1] + i];

								if (app.shop_price_list[app.selUse] != 0 && key_draw_flg == 0)
								{
									if (app.scr_hensu[4089 + world_point_tbl_sub[world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][1] + i][8]] == 0)
									{
										draw_sel_flg[i] = 1;
									}
								}
							}
						}

						sel_window_draw(app, 5, 220, sel_title, mini_map_str2_sub, 2, app.selAsk, app.dialogFlg != 0 ? -1 : 14, 0);

						for (i = 0; i < 2; i++)
						{
							if (draw_sel_flg[i] != 0)
							{
								// Markers sit under the two choices at x 330 and 588.
								draw_ptn(app, 180 + 102, 330 + 258 * i, 75 + 310);
							}
						}
					}
					else
					{
						string[] mini_map_str2_sub = { "？？？？", "？？？？", "？？？？" };
						int[] draw_sel_flg = new int[3];

						sel_title[1] = menu_sel_str_tbl[43][1];

						for (i = 0; i < 3; i++)
						{
							if (world_point_draw_chk(app, genFlg, app.shop_item_list[app.selUse], i) != 0)
							{
								mini_map_str2_sub[i] = mini_map_str2[world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][1] + i];

								if (app.shop_price_list[app.selUse] != 0 && key_draw_flg == 0)
								{
									if (app.scr_hensu[4089 + world_point_tbl_sub[world_point_tbl2[genFlg][(int)app.shop_item_list[app.selUse]][1] + i][8]] == 0)
									{
										draw_sel_flg[i] = 1;
									}
								}
							}
						}

						sel_window_draw(app, 5, 220, sel_title, mini_map_str2_sub, 3, app.selAsk, app.dialogFlg != 0 ? -1 : 14, 0);

						for (i = 0; i < 3; i++)
						{
							if (draw_sel_flg[i] != 0)
							{
								// Three-choice markers sit at x 187, 467 and 747.
								draw_ptn(app, 180 + 102, 98 + 280 * i + 110 - 21, 75 + 310);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws every split scroll view from scr_hensu[451] down to 0. Each pass pushes that view's
	/// state, scrolls and writes map layer 0, characters, layer 1 and balloons, then pops it, so
	/// restores must finish before the pop. The mini map and the view divider follow.
	/// </summary>
	void v2_ctrl_draw(GameLib app)
	{
		int i = app.scr_hensu[451];

		for (; i >= 0; i--)
		{
			//スクロールマップ情報をセット(オーバーヘッド)
			app.v2_scr_idx = i;
			app.v2_scr_chr =(int)app.scr_hensu[452 + i];
			gctrl_v2_scr_push(app, (int)i);

			int ps_x;
			int tbl_sx;

			// Put size is swapped to the stop size while map_stop_err_flg is set and restored
			// before the pop.
			ps_x = app.map_put_size_x;
			if (app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = ((int)app.map_stop_err_sizex * app.map_cel_size);
			}

			tbl_sx = app.scr_x;

			// When a rewrite is pending the view scrolls to its character only if scr_tobi_flg is
			// 0; a value of 2 is cleared to 0 for this frame with no scroll.
			if (app.map_rewrite_flg != 0)
			{
				if (app.scr_tobi_flg == 0)
				{
					gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
				}
				else if (app.scr_tobi_flg == 2)
				{
					app.scr_tobi_flg = 0;
				}
			}

			gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);

			char_disp(app);

			gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);

			fukidasi_draw(app);

			// At the scroll limits the area beyond the map edge is filled black, from the right
			// edge to 960 or from 0 up to the left edge.
			if (app.scr_hensu[460] > 0 && app.scr_stop_cnt > 0)
			{
				__setColor(app, 0);

				int g1;
				int g2;

				if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x)
				{
					g1 = ((int)app.scr_ofs_x - ((int)app.scr_x % (int)app.map_cel_size) + (int)app.map_write_ofx + (int)app.map_stop_err_ofx + (int)app.scr_put_dot_size_x);
					g2 = ((int)app.scr_ofs_y - ((int)app.scr_y % (int)app.map_cel_size) + (int)app.map_write_ofy);

					_fillRect(g1, g2, 960 - g1, 640);
				}
				if (app.scr_x <= app.scr_min_x)
				{
					g1 = ((int)app.scr_ofs_x - ((int)app.scr_x % (int)app.map_cel_size) + (int)app.map_write_ofx + (int)app.map_stop_err_ofx);
					g2 = ((int)app.scr_ofs_y - ((int)app.scr_y % (int)app.map_cel_size) + (int)app.map_write_ofy);

					if (g1 > 0)
					{
						_fillRect(0, g2, (int)g1, (int)240);
					}
				}
			}

			if (app.map_stop_err_flg == 1)
			{
				__setColor(app, 0);
			}
			else if (app.map_stop_err_flg == 2)
			{
				__setColor(app, 0);
			}

			if (app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = (short)ps_x;
				app.scr_put_size_x = ps_x;
				app.scr_put_dot_size_x = ((int)ps_x * app.map_cel_size);
			}

			gctrl_v2_scr_pop(app, (int)i);
		}

		// With more than one view the mini map is drawn only inside the view that follows plyIdx;
		// with one view it is drawn once. A lock or message wait blocks it unless scr_hensu[254]
		// is 39, 40, 26 or 27.
		if (app.scr_flg[56] == 0 || app.gamPha != 13)
		{
			if (((!Scr_lock_chk(app) && app.scr_msg_wait == 0) || (app.scr_hensu[254] == 39 || app.scr_hensu[254] == 40 || app.scr_hensu[254] == 26 || app.scr_hensu[254] == 27)) && app.scr_hensu[451] > 0)
			{
				i = app.scr_hensu[451];
				for (; i >= 0; i--)
				{
					app.v2_scr_idx = i;
					app.v2_scr_chr = (int)app.scr_hensu[452 + i];
					v2_scr_push(app, (int)i);

					if (app.v2_scr_chr == app.plyIdx)
					{
						mini_map_draw(app);
					}

					v2_scr_pop(app, (int)i);
				}
			}
			else if (((!Scr_lock_chk(app) && app.scr_msg_wait == 0) || (app.scr_hensu[254] == 39 || app.scr_hensu[254] == 40 || app.scr_hensu[254] == 26 || app.scr_hensu[254] == 27)) && app.scr_hensu[451] <= 0)
			{
				mini_map_draw(app);
			}
		}

		// With two views a 2-pixel white line marks the left edge of view 1.
		if (app.scr_hensu[451] != 0)
		{
			__setColor(app, 0xFFFFFF);
			_fillRect((int)app.v2_scr_ofs_x[1] - 1, (int)app.v2_scr_ofs_y[1], 2, (int)app.v2_scr_put_dot_size_y[1]);
		}
	}

	/// <summary>
	/// Keeps only the lowest bit, so scr_hensu[451] is 0 or 1 and the draw loops run one or two
	/// views: cnt 2 stores 0, cnt 3 stores 1.
	/// </summary>
	void v2_scr_cnt_set(GameLib app, int cnt)
	{
		app.scr_hensu[451] = (short)(cnt & 0x00000001);
	}
}
