/*
 * Moves game characters one frame at a time, with every piece of state kept in per-character
 * arrays on `GameLib` indexed by `num`. `gchr_think` runs each frame for a character. If the
 * character is still busy, it steps it toward its target through `gchr_move_add`, advances spin,
 * shake, bounce, height and fade effects, and runs `move_char_exec` for alpha and blend fades.
 * Once the character is idle, it reads the next waypoint from its scripted move list (the `move_*`
 * arrays selected by `moveIdx` and `move_pos_idx`). `gchr_move` picks a new target from a
 * direction code after collision checks, and for the player it may start pushing another character
 * through `pshChr`, which `gchr_think` later completes.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Returns 0 when the character was idle, otherwise the value from `gchr_move_add` (2 on
	/// arrival, 255 while still moving or waiting). It also returns 2 when finishing a push starts
	/// an event.
	/// </summary>
	private int gchr_think(GameLib app, int num, int flg)
	{
		int work;
		int skip;
		int step;
		int result;
		short deg;
		int moveIdx;
		int ready = 1;
		// A value of -1 means no scripted move list is attached, and every list step below is
		// guarded by that check.
		moveIdx = move_chr_chk(app, num);
		// Saves the position from before this frame's movement.
		app.gchr_bef_x[num] = ((short)app.gchr_x[num]);
		app.gchr_bef_y[num] = ((short)app.gchr_y[num]);
		result = 0;
		sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		// The character counts as busy if any of these holds: it is away from its target,
		// bouncing, shaking, spinning, running an angle animation, fading, or has a height change
		// pending. `ready` is cleared for the busy case and set again only when the character is
		// found idle.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || move_char_exec_chk(app, moveIdx, num) != 0 || app.gchr_add_z[num] != 0)
		{
			ready = 0;
			result = gchr_move_add(app, num);
			app.gchr_stp_cnt[num] = 0;
			// For the player, when this frame's step returned a nonzero value and there is no
			// script lock or message wait, two `sys_save` entries meet their thresholds and input
			// bit 1024 was triggered, `jidou_muki` is reset to -1.
			if (num == app.plyIdx && result != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[51] != 0 && app.sys_save[28] > 1 && (app.joyTrg & 1024L) != 0L)
			{
				app.jidou_muki = -1;
			}
			// A pushed character that has reached its cell gets its settings applied (special
			// kinds 5 and 6 first go through `sai_change_set`). Setting `ready` lets the
			// push-completion block below run in this same frame.
			if (app.pshChr == num && (app.gchr_x[num] == app.gchr_object_x[num]) & (app.gchr_y[num] == app.gchr_object_y[num]))
			{
				if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
				{
					sai_change_set(app, num);
				}
				sp_chr_hensu_set(app, num);
				ready = 1;
			}
			// While the shake count is nonzero and flag bit 4096 is clear, `gchr_add_pru`
			// alternates between 3 and 0, and the count drops each time it was 0. Trace with count
			// 2 and value 3: the value goes 0, then 3 with count 1, then 0, then 0 with count 0,
			// so the shake ends after 4 frames.
			if ((app.gchr_add_pru_cnt[num] != 0 ? 1 : 0) != 0 && (app.gchr_flg[num] & 4096) == 0)
			{
				if (app.gchr_add_pru[num] == 0)
				{
					app.gchr_add_pru_cnt[num]--;
					if (app.gchr_add_pru_cnt[num] == 0)
					{
						app.gchr_add_pru[num] = 0;
					}
					else
					{
						app.gchr_add_pru[num] = 3;
					}
				}
				else
				{
					app.gchr_add_pru[num] = 0;
				}
			}
			// Spin codes 1 and 3 turn the character in the negative direction, and other nonzero
			// codes turn it positively. Facing wraps within 0..3.
			if (app.gchr_rot_add[num] != 0)
			{
				step = 1;
				if ((app.gchr_rot_add[num] == 1 ? 1 : 0) != 0)
				{
					step = -1;
				}
				else
				{
					if ((app.gchr_rot_add[num] == 3 ? 1 : 0) != 0)
					{
						step = -1;
					}
				}

				skip = 0;
				// With a nonzero frame interval the character turns only once every
				// `rot_add_frame` frames. When a spin starts, the counter is preset to the
				// interval (the step at 371), so the first turn happens at once.
				if (app.gchr_rot_add_frame[num] != 0)
				{
					skip = 1;
					app.gchr_rot_add_frame_add[num]++;
					if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
					{
						skip = 0;
						app.gchr_rot_add_frame_add[num] = 0;
					}
				}
				if (skip == 0)
				{
					app.gchr_muki[num] += (sbyte)step;
				}
				app.gchr_muki[num] &= 3;
				// `gchr_talk_flg` mirrors the facing unless it is -1.
				if (app.gchr_talk_flg[num] != -1)
				{
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}
				// Codes 1 and 2 stop when the facing returns to `gchr_rot_muki`, which was set to
				// the starting facing, so they make one full turn. Codes 3 and above keep spinning
				// until a waypoint changes them.
				if ((app.gchr_muki[num] == app.gchr_rot_muki[num] ? 1 : 0) != 0 && app.gchr_rot_add[num] < 3)
				{
					app.gchr_rot_add[num] = 0;
					app.gchr_rot_add_frame[num] = 0;
				}
			}
			// Index 1 steps the angle up and any other nonzero index steps it down. Each wrap to 0
			// uses up one count. Example: count 2 with index 1 gives 0→1→2→3→0→1→2→3→0, so it
			// stops after 8 frames.
			if (app.gchr_ang_idx[num] != 0)
			{
				step = 1;
				if ((app.gchr_ang_idx[num] != 1 ? 1 : 0) != 0)
				{
					step = -1;
				}
				app.gchr_ang[num] += (sbyte)step;
				app.gchr_ang[num] &= 3;
				if ((app.gchr_ang[num] == 0 ? 1 : 0) != 0)
				{
					app.gchr_ang_cnt[num]--;
					if (app.gchr_ang_cnt[num] <= 0)
					{
						app.gchr_ang_idx[num] = 0;
					}
				}
			}
			// Runs one step of the alpha or blend fade for the move list.
			move_char_exec(app, moveIdx, num);
			// Bounce state is packed as type*10+count. Flag bit 31 suspends it. Example: 23 means
			// three hops using row 2 of `pyon_spd_tbl`.
			if ((app.gchr_old_z[num] != 0 ? 1 : 0) != 0 && (app.gchr_flg[num] & -2147483648) == 0)
			{
				int pyonType = app.gchr_old_z[num] / 10;
				int pyonCnt = app.gchr_old_z[num] % 10;
				skip = 0;
				// Physics runs only on frames where the shared counter was 0 before this
				// increment, which is once every `rot_add_frame` frames. With the default interval
				// of 1 that is every frame.
				if (app.gchr_rot_add_frame_add[num] == 0)
				{
					skip = 1;
				}
				app.gchr_rot_add_frame_add[num]++;
				if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
				{
					app.gchr_rot_add_frame_add[num] = 0;
				}
				if (skip != 0)
				{
					// While bouncing, `gchr_bef_z` holds a turn direction: 1 turns negative, and
					// any other nonzero value turns positive.
					if (app.gchr_bef_z[num] != 0)
					{
						step = 1;
						if ((app.gchr_bef_z[num] == 1 ? 1 : 0) != 0)
						{
							step = -1;
						}
						app.gchr_muki[num] += (sbyte)step;
						app.gchr_muki[num] &= 3;
					}
					// Vertical speed drops by the table's per-step amount and is added to height.
					// On landing, height is clamped to 0 and the hop count drops. Another hop
					// relaunches with the saved speed `gchr_make_z`; after the last hop the packed
					// state becomes 0.
					app.gchr_object_z[num] -= pyon_spd_tbl[pyonType][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					if (app.gchr_z[num] <= 0)
					{
						app.gchr_z[num] = 0;
						pyonCnt--;
						if (pyonCnt > 0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
						else
						{
							pyonCnt = (pyonType = 0);
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = pyonType * 10 + pyonCnt;
					}
				}
			}
			else
			{
				// Moves height by `gchr_add_zspd` per frame until the remaining amount would cross
				// zero; then only the remainder is applied. Example: with remaining 10 and speed
				// 4, the steps are 4, then 4, then the last 2.
				if ((app.gchr_add_z[num] != 0 ? 1 : 0) != 0)
				{
					step = app.gchr_add_z[num] - app.gchr_add_zspd[num];
					skip = app.gchr_add_zspd[num];
					if (skip > 0 && step < 0)
					{
						skip = app.gchr_add_z[num];
						step = 0;
					}
					else
					{
						if (skip < 0 && step > 0)
						{
							skip = app.gchr_add_z[num];
							step = 0;
						}
					}
					app.gchr_z[num] += skip;
					app.gchr_add_z[num] = step;
				}
				else
				{
					// Idle test: the character is at its target with no shake, its spin is off or
					// continuous (3 and above), and no angle animation is running. It is then
					// ready for the next waypoint unless a fade is still active.
					if ((moveIdx != -1 ? 1 : 0) != 0 && (app.gchr_x[num] == app.gchr_object_x[num] ? 1 : 0) != 0 && (app.gchr_y[num] == app.gchr_object_y[num] ? 1 : 0) != 0 && app.gchr_add_pru_cnt[num] == 0)
					{
						if ((app.gchr_rot_add[num] == 0 ? 1 : 0) != 0 || app.gchr_rot_add[num] >= 3)
						{
							if ((app.gchr_ang_idx[num] == 0 ? 1 : 0) != 0)
							{
								int yukaIdx = mov_yuka_ctrl_idx_get(app, num);
								// On a moving floor that has nonzero motion, the current waypoint
								// entry is overwritten with the character's target.
								if ((yukaIdx != -1 ? 1 : 0) != 0 && ((app.mov_yuka_x[yukaIdx] != 0 ? 1 : 0) != 0 || (app.mov_yuka_y[yukaIdx] != 0 ? 1 : 0) != 0))
								{
									app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_x[num];
									app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_y[num];
								}
								if ((move_char_exec_chk(app, moveIdx, num) != 0 ? 1 : 0) == 0)
								{
									ready = 1;
								}
							}
						}
					}
				}
			}
			// The encounter check runs only for the player, only at the target, and not while on a
			// moving floor.
			if (num == app.plyIdx && (app.gchr_x[num] == app.gchr_object_x[num] ? 1 : 0) != 0 && (app.gchr_y[num] == app.gchr_object_y[num] ? 1 : 0) != 0 && mov_yuka_chk(app, app.plyIdx) == 0)
			{
				encounter_chk(app);
			}
		}
		// Waypoint handling runs only when the character is ready and flag bit 2 is clear. Move
		// types 10 to 13 first re-issue a move in the last movement direction.
		if ((ready != 0 && (app.gchr_flg[num] & 2) == 0 ? 1 : 0) != 0)
		{
			if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
			{
				gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, app.gchr_spd[num], 60);
			}
			// Finishing a push: `pshChr` is cleared and facing 1 is reset to 0. A character found
			// at the destination triggers an event check. For special kinds 5 and 6,
			// `scr_hensu[264]` is 5 plus the image number minus 88 (image 90 gives 7); otherwise
			// it is 3.
			if ((app.pshChr == num ? 1 : 0) != 0)
			{
				if (app.gchr_muki[num] == 1)
				{
					app.gchr_muki[num] = 0;
				}
				app.pshChr = -1;
				int eventChr = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
				if (eventChr != -1)
				{
					app.scr_flg[10] = 2;
					if ((app.gchr_spc[num] == 5 ? 1 : 0) != 0 || (app.gchr_spc[num] == 6 ? 1 : 0) != 0)
					{
						int imageOfs = app.gchr_image_num[num] - 88;
						app.scr_hensu[264] = (short)(5 + imageOfs);
					}
					else
					{
						app.scr_hensu[264] = 3;
					}
					app.scr_hensu[262] = (short)num;
					if (Scr_event_go_chk(app, (short)eventChr))
					{
						return 2;
					}
				}
			}
			// Clears flag bit 512.
			app.gchr_flg[num] &= -513;
			if ((moveIdx != -1 ? 1 : 0) != 0 && mov_yuka_chk(app, num) == 0)
			{
				// The wait loaded from the previous waypoint counts down one ready frame at a time
				// before the next entry is read.
				if (app.move_wait_time[moveIdx] > 0)
				{
					app.move_wait_time[moveIdx]--;
				}
				else
				{
					if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
					{
						int changed = 0;
						// The waypoint becomes the new target, and `gchr_move_add` walks toward it
						// on later frames.
						app.gchr_object_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_object_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
						if (num == app.plyIdx)
						{
							app.ply_old_x = app.gchr_object_x[num];
							app.ply_old_y = app.gchr_object_y[num];
						}
						// A jump entry teleports the character to the waypoint and updates the
						// view, its scroll bounds and, for the player, the map name.
						if ((app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] != 0 ? 1 : 0) != 0)
						{
							app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
							gctrl_play_pos_set(app, num);
							if (num == app.plyIdx && (app.scr_hensu[422] == 0 ? 1 : 0) != 0)
							{
								app.q_save_flg = true;
							}
							work = v2_chr_view_chk(app, num);
							if (work != -1)
							{
								// If the new position lies outside the view's scroll bounds,
								// `scr_flg[13]` is cleared.
								if (app.v2_scr_min_x[work] > app.gchr_x[num] || app.v2_scr_max_x[work] < app.gchr_x[num] || app.v2_scr_min_y[work] > app.gchr_y[num] || app.v2_scr_max_y[work] < app.gchr_y[num])
								{
									app.scr_flg[13] = 0;
								}
								char_view_change(app, num);
								changed = 1;
							}
							if (num == app.plyIdx)
							{
								map_name_idx2_reset(app);
							}
						}
						app.gchr_spd[num] = (short)app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_ang[num] = (sbyte)app.move_ang[moveIdx][app.move_pos_idx[moveIdx]];
						// Facing is changed unless flag 128 is set while flag2 bit 8 is clear.
						if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
						{
							// The value 127 means face toward the target, rounding the angle to
							// the nearest of the 4 directions. Examples: 100° gives (145/90)&3 =
							// 1, and 350° gives (395/90)&3 = 0. After a jump the position already
							// equals the waypoint, so facing stays unchanged.
							if (app.move_muki[moveIdx][app.move_pos_idx[moveIdx]] == 127)
							{
								if ((app.gchr_x[num] != app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] ? 1 : 0) != 0 || (app.gchr_y[num] != app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] ? 1 : 0) != 0)
								{
									deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
									app.gchr_muki[num] = (sbyte)((deg + 45) / 90 & 3);
									if (app.gchr_talk_flg[num] != -1)
									{
										app.gchr_talk_flg[num] = app.gchr_muki[num];
									}
									gctrl_play_muki_set(app, num);
									changed = 1;
								}
							}
							else
							{
								app.gchr_muki[num] = (sbyte)app.move_muki[moveIdx][app.move_pos_idx[moveIdx]];
								if (app.gchr_talk_flg[num] != -1)
								{
									app.gchr_talk_flg[num] = app.gchr_muki[num];
								}
								gctrl_play_muki_set(app, num);
								changed = 1;
							}
						}
						// `changed` records whether this entry started anything; if not, the list
						// can be ended early at 496.
						app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
						if (app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_flg[num] |= app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]];
							// Flag bit 32 also clears the hit attribute at the old position.
							if ((app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] & 32) != 0)
							{
								set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
								changed = 1;
							}
						}
						if (app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]];
							changed = 1;
						}
						// Starts a bounce. The launch speed from the table row goes into both the
						// current speed and `gchr_make_z` so that every hop relaunches the same
						// way. The physics interval defaults to 1 frame.
						if (app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]];
							int spdType = app.gchr_old_z[num] / 10;
							app.gchr_object_z[num] = (app.gchr_make_z[num] = pyon_spd_tbl[spdType][0]);
							app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_rot_add_frame[num] = 1;
							app.gchr_rot_add_frame_add[num] = 0;
							if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0)
							{
								app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
							}
							changed = 1;
						}
						else
						{
							// A spin is started only when there is no bounce. Code 5 resets the
							// spin to 0 but still resets the facing and the frame fields.
							if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 0)
							{
								if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 5)
								{
									app.gchr_rot_add[num] = (sbyte)app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
								}
								else
								{
									app.gchr_rot_add[num] = 0;
								}
								if (app.gchr_talk_flg[num] != -1)
								{
									app.gchr_rot_muki[num] = (sbyte)app.gchr_talk_flg[num];
									app.gchr_muki[num] = app.gchr_talk_flg[num];
								}
								else
								{
									app.gchr_rot_muki[num] = app.gchr_muki[num];
								}
								app.gchr_rot_add_frame[num] = 0;
								if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0)
								{
									app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
									app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
								}
								changed = 1;
							}
						}
						// Draw offsets add up across waypoints; they are not replaced.
						if (app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_ofs_x[num] += app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]];
							changed = 1;
						}
						if (app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_ofs_y[num] += app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]];
							changed = 1;
						}
						// An angle animation starts at angle 0. Angle value 3 selects index 2,
						// which steps the angle downward.
						if (app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_ang_cnt[num] = (sbyte)app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_ang_idx[num] = 1;
							if (app.move_ang[moveIdx][app.move_pos_idx[moveIdx]] == 3)
							{
								app.gchr_ang_idx[num] = 2;
							}
							app.gchr_ang[num] = 0;
							changed = 1;
						}
						if (app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_add_pru_cnt[num] = (sbyte)app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_add_pru[num] = 3;
							changed = 1;
						}
						// Alpha -1 means leave alpha unchanged. A time of 0 or less sets the value
						// at once. Otherwise the fade works in 12-bit fixed point: going from 0 to
						// 16 over 4 frames gives a target of 65536 and a speed of 16384 per frame.
						if (app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]] != -1)
						{
							int alpha = app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]];
							int alphaTime = app.move_alpha_time[moveIdx][app.move_pos_idx[moveIdx]];
							app.move_alpha_spd[moveIdx] = 0;
							if (alphaTime <= 0)
							{
								app.gchr_alpha[num] = (sbyte)alpha;
							}
							else
							{
								if ((app.gchr_alpha[num] != alpha ? 1 : 0) != 0)
								{
									app.move_alpha_obj[moveIdx] = alpha << 12;
									app.move_alpha_now[moveIdx] = app.gchr_alpha[num] << 12;
									app.move_alpha_spd[moveIdx] = (app.move_alpha_obj[moveIdx] - app.move_alpha_now[moveIdx]) / alphaTime;
									changed = 1;
								}
							}
						}
						// Blend works the same way with -1 meaning no change, but it also stores
						// the blend number, which `move_char_exec` applies during the fade.
						if (app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]] != -1)
						{
							app.move_blend_add_base[moveIdx] = (sbyte)app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
							work = app.move_blend_add_time[moveIdx][app.move_pos_idx[moveIdx]];
							app.move_blend_add_cnt_max[moveIdx] = app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]] << 12;
							app.move_blend_add_cnt_now[moveIdx] = 0;
							app.move_blend_add_spd[moveIdx] = 0;
							if (work <= 0)
							{
								app.gchr_blend_add_cnt[num] = (sbyte)app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]];
								app.gchr_blend_add_num[num] = (sbyte)app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
							}
							else
							{
								app.move_blend_add_cnt_now[moveIdx] = app.gchr_blend_add_cnt[num] << 12;
								app.move_blend_add_spd[moveIdx] = (app.move_blend_add_cnt_max[moveIdx] - (app.gchr_blend_add_cnt[num] << 12)) / work;
								changed = 1;
							}
						}
						// Loads a height change that the `gchr_add_z` branch above applies
						// gradually.
						if (app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_add_z[num] = app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_add_zspd[num] = app.move_zspd[moveIdx][app.move_pos_idx[moveIdx]];
							changed = 1;
						}
						// No effect is started when `scr_flg[136]` is 2. Type 17 packs bytes 6, 5
						// and 3 into one 24-bit value. Types 11 and 12 pack 16-bit pairs from
						// bytes 3/6 and 2/5. Other types use single bytes.
						if (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 0 && app.scr_flg[136] != 2)
						{
							int efeParam;
							if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == 17)
							{
								work = ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << 16 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255));
								efeParam = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255);
							}
							else
							{
								if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) != 12 && (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) != 11)
								{
									work = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255);
									efeParam = (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255);
								}
								else
								{
									work = ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255) | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << 8);
									efeParam = ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255) | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8);
								}
							}
							efe_set(app, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255, efeParam, work, app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][4] & 255);
						}
						// Sound id 99 means no sound.
						if (app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 99)
						{
							scr_snd_req(app, app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255, app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255);
						}
						// Only slot 0 of the flag and variable settings is processed.
						for (work = 0; work < 1; work++)
						{
							if (app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0] != -1)
							{
								scr_flg_set(app, app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0], (sbyte)app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][work][1]);
							}
							if (app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0] != -1)
							{
								scr_hensu_set(app, app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][work][0], (short)app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][work][1]);
							}
						}
						// Only command 86 is acted on; it sets the vibration time.
						for (work = 0; work < 1; work++)
						{
							short cmd = app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][work][0];
							if (cmd != 86)
							{
								continue;
							}
							vib_time_set(app, app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][work][1]);
						}
						// The list is ended at once when this entry started nothing, the list does
						// not loop, no wait is pending, the list is used up and the character is
						// already at its target. Otherwise the next ready frame reaches the branch
						// below, which loops or ends it.
						app.move_pos_idx[moveIdx]++;
						if (changed == 0 && app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
						{
							move_chr_kill(app, num);
						}
					}
					else
					{
						if ((app.move_lop_flg[moveIdx] != 0 ? 1 : 0) != 0)
						{
							app.move_pos_idx[moveIdx] = 0;
						}
						else
						{
							move_chr_kill(app, num);
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 while the list's alpha or blend fade is still running, which keeps `gchr_think`
	/// treating the character as busy.
	/// </summary>
	private int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
	{
		int result = 0;
		if ((moveChrIdx != -1 ? 1 : 0) != 0)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				result = 1;
			}
			else
			{
				if (app.move_blend_add_spd[moveChrIdx] != 0)
				{
					result = 1;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Alpha takes priority: blend advances only on frames with no alpha fade. Each fade stops
	/// exactly at its target, and the fixed-point value is divided by 4096 for display (65536 gives
	/// 16).
	/// </summary>
	private void move_char_exec(GameLib app, int moveChrIdx, int num)
	{
		if ((moveChrIdx != -1 ? 1 : 0) != 0)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
				if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx] ? 1 : 0) != 0 || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx] ? 1 : 0) != 0)
				{
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
					app.move_alpha_spd[moveChrIdx] = 0;
				}
				app.gchr_alpha[num] = (sbyte)(app.move_alpha_now[moveChrIdx] / 4096f);
			}
			else
			{
				if (app.move_blend_add_spd[moveChrIdx] != 0)
				{
					app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
					if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx] ? 1 : 0) != 0 || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx] ? 1 : 0) != 0)
					{
						app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
						app.move_blend_add_spd[moveChrIdx] = 0;
					}
					app.gchr_blend_add_cnt[num] = (sbyte)(app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
					app.gchr_blend_add_num[num] = (sbyte)app.move_blend_add_base[moveChrIdx];
				}
			}
		}
	}

	/// <summary>
	/// Sets a new target `movesize` away in direction `code` and starts the first step. A negative
	/// code repeats `gchr_old_move`, and -2 does so with zero size and speed. A code with bit 16
	/// set leaves the position unchanged and only updates direction and facing.
	/// </summary>
	private void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int atr = 0;
		int mukiAtr = 0;
		int atr2;
		int hitChr;
		short posX;
		short posY;
		short distX;
		short distY;
		if (code < 0)
		{
			if (code == -2)
			{
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
		}
		app.gchr_spd[num] = (short)speed;
		posX = app.gchr_x[num];
		posY = app.gchr_y[num];
		if ((code & 16) == 0)
		{
			switch (code & 15)
			{
			case 0:
			{
				posX += movesize;
				break;
			}
			case 1:
			{
				posY -= movesize;
				break;
			}
			case 2:
			{
				posX -= movesize;
				break;
			}
			case 3:
			{
				posY += movesize;
				break;
			}
			// Diagonal codes move on both axes but are recorded as horizontal direction 0 or 2.
			case 4:
			{
				posX += movesize;
				posY -= movesize;
				code = 0;
				break;
			}
			case 5:
			{
				posX -= movesize;
				posY -= movesize;
				code = 2;
				break;
			}
			case 6:
			{
				posX -= movesize;
				posY += movesize;
				code = 2;
				break;
			}
			case 7:
			{
				posX += movesize;
				posY += movesize;
				code = 0;
				break;
			}
			}
		}
		app.gchr_move_muki[num] = (sbyte)(code & 15);
		// Flag 128 keeps the current facing while moving.
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & 15);
		}
		if ((code & 16) == 0 && speed != 0)
		{
			code &= 15;
			// Map and character collision are checked only when `chrSiz` is at most 1; otherwise
			// both attributes stay 0 and the move is accepted.
			if (chrSiz <= 1)
			{
				atr = hit_chk(app, posX, posY, 0, 0);
				mukiAtr = get_muki_atr(app, atr, app.gchr_move_muki[num]);
				// For the player, `scr_flg[37]` overrides collision. Mode 1 allows the move only
				// when no character, or a type 2, 11 or 12 character, is at the cell and the
				// second map attribute is in 47..136. Any other mode allows only attribute 60. In
				// every blocked case, attribute 85 is forced.
				if (num == app.plyIdx && app.scr_flg[37] != 0)
				{
					if (app.scr_flg[37] == 1)
					{
						int footChr = chr_idx_search(app, app.plyIdx, posX, posY, 0);
						if (footChr == -1 || app.gchr_char_type[footChr] == 2 || app.gchr_char_type[footChr] == 11 || app.gchr_char_type[footChr] == 12)
						{
							atr2 = hit_chk2(app, posX, posY, 0, 0);
							if (atr2 >= 47 && atr2 <= 136)
							{
								atr = (mukiAtr = 0);
							}
							else
							{
								atr = 85;
							}
						}
						else
						{
							atr = 85;
						}
					}
					else
					{
						atr = hit_chk2(app, posX, posY, 0, 0);
						if (atr != 60)
						{
							atr = 85;
						}
						else
						{
							atr = (mukiAtr = 0);
						}
					}
				}
				// A type 1 character adds bits 170 when the cell holds a type 2 or 12 character,
				// or when the search returns 256.
				if (app.gchr_char_type[num] == 1 && (atr & 170) == 0)
				{
					hitChr = chr_idx_search(app, num, posX, posY, 0);
					if (hitChr == 256 || (hitChr != -1 ? 1 : 0) != 0 && (app.gchr_char_type[hitChr] == 2 || app.gchr_char_type[hitChr] == 12))
					{
						atr |= 170;
					}
				}
			}
			// Direction bits 10 take the push branch unless `flg` is 2 or the mover's type is 2,
			// 9, 11 or 12. Otherwise, attribute bits 85 block the move unless flag 262144 is set.
			// A blocked attempt increments the step counter (capped at 80) and, for the player,
			// clears `movKey`.
			if ((mukiAtr & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				if ((atr & 85) != 0 && (app.gchr_flg[num] & 262144) == 0)
				{
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num]++;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
					}
				}
				else
				{
					// An accepted move stores the target, reserves the hit attribute (except for
					// types 2, 11 and 12) and takes the first step at once.
					if (atr != 256)
					{
						if (num == app.plyIdx)
						{
							app.player_walk_end_flg |= 2;
						}
						app.gchr_old_move[num] = code;
						app.gchr_object_x[num] = posX;
						app.gchr_object_y[num] = posY;
						if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != 12)
						{
							set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
						}
						gchr_move_add(app, num);
						if (num == app.plyIdx && (app.gchr_x[num] == app.gchr_object_x[num] ? 1 : 0) != 0 && (app.gchr_y[num] == app.gchr_object_y[num] ? 1 : 0) != 0 && mov_yuka_chk(app, app.plyIdx) == 0)
						{
							encounter_chk(app);
						}
					}
				}
			}
			else
			{
				// Push attempt, player only: a live type 1 character in front ends the call. A
				// type 4 character facing a nonzero direction within Manhattan distance 60 is
				// pushed if the cell beyond it is free.
				if (app.gchr_hp[num] > 0)
				{
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num]++;
					}
					if ((num == app.plyIdx ? 1 : 0) != 0)
					{
						app.movKey = 0;
						int talkChr = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
						if ((talkChr != -1 ? 1 : 0) != 0 && (app.gchr_flg[app.plyIdx] & 192) == 0)
						{
							if (app.gchr_char_type[talkChr] == 1 && app.gchr_hp[talkChr] > 0)
							{
								return;
							}
							if (app.gchr_char_type[talkChr] == 4 && app.gchr_muki[talkChr] != 0)
							{
								distX = (short)(app.gchr_x[talkChr] - app.gchr_x[app.plyIdx]);
								if (distX < 0)
								{
									distX *= -1;
								}
								distY = (short)(app.gchr_y[talkChr] - app.gchr_y[app.plyIdx]);
								if (distY < 0)
								{
									distY *= -1;
								}
								distX += distY;
								if (distX <= 60)
								{
									short plyX = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
									short plyY = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
									posX = muki_pos_get(app, 0, app.gchr_x[talkChr], code, 60);
									posY = muki_pos_get(app, 1, app.gchr_y[talkChr], code, 60);
									atr = hit_chk(app, posX, posY, 0, 0);
									if (atr == 0)
									{
										app.player_walk_end_flg |= 2;
										app.gchr_old_move[num] = code;
										app.gchr_object_x[num] = plyX;
										app.gchr_object_y[num] = plyY;
										set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
										// `gchr_think_cnt` of 1 makes `gchr_move_add` hold both
										// characters for one call. The pushed character's speed is
										// 60 divided by `cel_move_cnt`.
										app.gchr_think_cnt[num] = 1;
										app.pshChr = (short)talkChr;
										app.gchr_think_cnt[app.pshChr] = 1;
										app.gchr_spd[app.pshChr] = (short)(60 / cel_move_cnt);
										app.gchr_ang[app.pshChr] = 0;
										app.gchr_old_move[app.pshChr] = code;
										app.gchr_object_x[app.pshChr] = posX;
										app.gchr_object_y[app.pshChr] = posY;
										set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves each axis toward the target by at most `gchr_spd`, clamped on each axis separately.
	/// Returns 2 on arrival and 255 otherwise. Example: from (0,0) to (60,-60) at speed 15, it
	/// arrives on the fourth call. A speed of 0 returns 255 until the position already matches the
	/// target.
	/// </summary>
	private int gchr_move_add(GameLib app, int num)
	{
		int result = 2;
		// A pushed character holds in place while its wait count lasts.
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		short diffX;
		short diffY;
		short addX = (short)(diffX = (short)(app.gchr_object_x[num] - app.gchr_x[num]));
		short addY = (short)(diffY = (short)(app.gchr_object_y[num] - app.gchr_y[num]));
		if (addX < 0)
		{
			addX *= -1;
		}
		if (addY < 0)
		{
			addY *= -1;
		}
		if (addX > app.gchr_spd[num])
		{
			addX = app.gchr_spd[num];
		}
		if (addY > app.gchr_spd[num])
		{
			addY = app.gchr_spd[num];
		}
		if (diffX < 0)
		{
			addX *= -1;
		}
		if (diffY < 0)
		{
			addY *= -1;
		}
		app.gchr_x[num] += addX;
		app.gchr_y[num] += addY;
		gctrl_play_pos_set(app, num);
		if ((app.gchr_x[num] != app.gchr_object_x[num] ? 1 : 0) != 0 || (app.gchr_y[num] != app.gchr_object_y[num] ? 1 : 0) != 0)
		{
			result = 255;
		}
		if (result == 2)
		{
			if ((num == app.plyIdx ? 1 : 0) != 0)
			{
				app.player_walk_end_flg |= 4;
			}
		}
		return result;
	}
}
