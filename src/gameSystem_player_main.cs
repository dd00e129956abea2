/*
 * Runs one frame of the controlled party member on the field map. The frame first drains the
 * queued item or skill name messages, ticks the per-frame counters, and handles the airship glide
 * and the hop animation; each of these can end the frame early. When gctrl_gchr_think returns 0
 * and the member has HP left, the frame goes on to falling and grid snapping, the talk and event
 * checks made when a step ends, button remapping, the menus, party split and switch, and direction
 * from keys or touch. It then moves the member, probing the cell ahead for blocking attributes.
 * Last, it checks damage floors. State is shared through app and through class fields such as
 * game_synch_timer, mag_trg_cnt, cntPlayMoveStop, gchr_rinsetu_idx and pinch_flg.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Returns 10 only from the character-switch branch, where ply_main_chg is called. Every other
	/// exit, including the early returns, yields 0, because result is still 0 there.
	/// </summary>
	private int gctrl_player_main(GameLib app)
	{
		// Pops one queued entry per frame, last in first out. With eat_keep_max 2, row 1 is read
		// this frame and row 0 the next. Column 0 picks the item table when it is 0 and the skill
		// table otherwise. A negative id in column 1 blanks both name strings and flags
		// scr_hensu[1256]. The frame then ends, so nothing else in the player logic runs while
		// entries remain.
		if (app.eat_keep_max != 0)
		{
			app.scr_hensu[1256] = 0;
			if (app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0)
			{
				if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0)
				{
					app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
				}
				else
				{
					app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
				}
			}
			else
			{
				app.code_put_work_str[0] = string.Empty;
				app.code_put_work_str[1] = string.Empty;
				app.scr_hensu[1256] = 1;
			}
			app.eve_chr_num = 0;
			// The same pair of writes appears throughout this method: a code goes into
			// scr_hensu[254] and 1 goes into scr_hensu[251].
			app.scr_hensu[254] = 38;
			app.scr_hensu[251] = 1;
			app.eat_keep_max--;
			return 0;
		}
		// Clamps ply_next_pos_set_wait to the range 0..8 and counts it down once per frame. For
		// example, 12 becomes 8 and then 7, and a negative value becomes 0.
		if (app.ply_next_pos_set_wait > 8)
		{
			app.ply_next_pos_set_wait = 8;
		}
		if (app.ply_next_pos_set_wait > 0)
		{
			app.ply_next_pos_set_wait--;
		}
		if (app.ply_next_pos_set_wait < 0)
		{
			app.ply_next_pos_set_wait = 0;
		}
		// talkIdx -1 means no talk target. A value of -2 means the fall action was started when
		// the step ended. Either way, the main input branch below sees a value other than -1 and
		// is skipped.
		bool eventStarted = false;
		int slideMoved = 0;
		int result = 0;
		int talkIdx = -1;
		sbyte onFloor = 0;
		sbyte eventActFlag = 0;
		sbyte pushFlag = 0;
		sbyte slipFlag = 0;
		// Advanced on every frame that gets past the message queue. The input path below can add
		// one extra step when it sees a gap.
		game_synch_timer++;
		app.map_top_obj_wind = 0;
		app.dmg_yuka_chk = 0;
		if (old_select_out_flg > 0)
		{
			old_select_out_flg = 0;
		}
		// A select press sets mag_trg_flg. On the first frame with select neither held nor
		// triggered, that press turns into one count in mag_trg_cnt, which stops at 2.
		if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L)
		{
			if (mag_trg_flg != 0)
			{
				mag_trg_flg = 0;
				mag_trg_cnt++;
				if (mag_trg_cnt > 1)
				{
					mag_trg_cnt = 2;
				}
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
		{
			mag_trg_flg = 1;
		}
		// chg_key_flgw counts down from the 5 or 7 set by the switch and split handlers. Only at
		// 0, and only once chg_not_cnt and last_sepa_cnt are also 0, is chg_key_flg cleared. A
		// negative value clears both at once.
		if (app.chg_key_flgw == 0L)
		{
			if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0)
			{
				app.chg_key_flg = 0L;
			}
		}
		else if (app.chg_key_flgw > 0L)
		{
			app.chg_key_flgw--;
		}
		else
		{
			app.chg_key_flgw = 0L;
			app.chg_key_flg = 0L;
		}
		// now_mov_flg counts down and is kept from going below 0. It later picks the short wait
		// limit when a blocking cell is hit.
		if (app.now_mov_flg > 0)
		{
			app.now_mov_flg--;
		}
		else
		{
			app.now_mov_flg = 0;
		}
		if (app.first_suberi_flg > 0)
		{
			app.first_suberi_flg--;
		}
		// Per-frame resets. move_masu_flg becomes 2 when bits 2 and 128 of scr_hensu[4084] are
		// both set, which is the same test that later moves ply_sub_num together with the player.
		app.chr_ind_spd = 0;
		app.move_masu_flg = 0;
		if ((app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
		{
			app.move_masu_flg = 2;
		}
		if ((app.joy & _KEY_DIR_SELECT) == 0L)
		{
			app.select_cnt = 0;
		}
		// Forced to 1 on every frame this method runs past the queue.
		app.map_rewrite_flg = 1;
		if (app.last_sepa_cnt > 0)
		{
			app.last_sepa_cnt--;
		}
		if (app.ply_next_pos_wait > 0)
		{
			app.ply_next_pos_wait--;
		}
		// step is the distance moved per frame inside a 60-unit cell. With cel_move_cnt 4 it is
		// 15, so a cell takes four frames.
		app.plyIdx = (sbyte)app.scr_hensu[4085];
		int step = 60 / cel_move_cnt;
		// inTown is also forced to 1 by chk_ply_spc modes 0 or 4. It is read only when the member
		// cannot act, where it blocks magTrg.
		int inTown = app.town_in_flg;
		if (chk_ply_spc(app, app.plyIdx, 0) != 0 || chk_ply_spc(app, app.plyIdx, 4) != 0)
		{
			inTown = 1;
		}
		// Both exits return before the airship and hop handling. The second one waits while a
		// post-move event is pending with exactly one character moving and scr_msg_wait at 3 or 9.
		if (move_play_chk(app, app.plyIdx))
		{
			return result;
		}
		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && (app.scr_msg_wait == 3 || app.scr_msg_wait == 9))
		{
			return result;
		}
		if (app.scr_flg[59] != 0)
		{
			app.scr_flg[59] = 0;
		}
		// One-shot step. It records the character at the player's position in search mode 4. If
		// that character is the warp character, it stores worp_hit_idx and searches again through
		// gctrl_chr_idx_search_sub. A non-negative hit goes into now_hit_chr_num, which the
		// step-end check compares against so that it does not fire on the character the player is
		// already standing on.
		if (app.ply_atr_now_eve_set_flg)
		{
			int hitIdx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			if (hitIdx == app.worp_chr_idx)
			{
				app.now_hit_worp_idx = (short)app.worp_hit_idx;
				hitIdx = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
			}
			if (hitIdx >= 0)
			{
				app.now_hit_chr_num = (short)hitIdx;
				app.makParCnt = 0;
			}
			app.ply_atr_now_eve_set_flg = false;
		}
		// While any of the three airship values is nonzero, soft keys are turned off and the frame
		// ends after this block, so no input is read. A target coordinate of 0 means that axis has
		// no target.
		if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0)
		{
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if (app.air_ship_obj_x != 0)
			{
				// Moves x toward the target by step per frame and faces 2 when moving left and 0
				// when moving right. It snaps once the distance is at most step. With step 15, x
				// 100 and target 130: 100 becomes 115, then the distance is 15, so x snaps to 130
				// and the target clears.
				int distX = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
				int newX;
				int stepX = 60 / cel_move_cnt;
				if (distX < 0)
				{
					distX *= -1;
					stepX *= -1;
					app.gchr_muki[app.plyIdx] = 2;
				}
				else if (distX > 0)
				{
					app.gchr_muki[app.plyIdx] = 0;
				}
				if (distX <= 60 / cel_move_cnt)
				{
					newX = app.air_ship_obj_x;
					app.air_ship_obj_x = 0;
				}
				else
				{
					newX = app.gchr_x[app.plyIdx] + stepX;
				}
				// The position is mirrored into gchr_object_x and into ply_fmov_x, which holds x
				// scaled by 65536 as 16.16 fixed point.
				app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)newX;
				app.ply_fmov_x[app.plyIdx] = newX * 65536;
			}
			if (app.air_ship_obj_y != 0)
			{
				// Same approach for y: facing 1 when moving up, 3 when moving down, with the same
				// snap-and-clear at the end.
				int distY = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
				int newY;
				int stepY = 60 / cel_move_cnt;
				if (distY < 0)
				{
					distY *= -1;
					stepY *= -1;
					app.gchr_muki[app.plyIdx] = 1;
				}
				else if (distY > 0)
				{
					app.gchr_muki[app.plyIdx] = 3;
				}
				if (distY <= 60 / cel_move_cnt)
				{
					newY = app.air_ship_obj_y;
					app.air_ship_obj_y = 0;
				}
				else
				{
					newY = app.gchr_y[app.plyIdx] + stepY;
				}
				app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)newY;
				app.ply_fmov_y[app.plyIdx] = newY * 65536;
			}
			// Only after both targets are reached does the height change. Reaching 0 asks
			// airship_oriru_chk. A refusal sets addy to 4, which climbs back up. Height is capped
			// at 18.
			if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
			{
				app.air_ship_ofy += app.air_ship_addy;
				if (app.air_ship_ofy <= 0)
				{
					app.air_ship_ofy = 0;
					int landOk = airship_oriru_chk(app, 0);
					if (landOk == 0)
					{
						app.air_ship_addy = 4;
					}
					else
					{
						app.air_ship_addy = 0;
						// When scr_flg[37] is 5 the member just gets code 40. Otherwise code 29
						// runs, and the landing position is copied into scr_hensu[405],
						// scr_hensu[406] and gchr slot 2 and stored with world_ride_pos_set group
						// 1. Both cases then reinitialise encounters.
						if (app.scr_flg[37] == 5)
						{
							app.scr_hensu[254] = 40;
							app.scr_hensu[251] = 1;
						}
						else
						{
							app.scr_hensu[254] = 29;
							app.scr_hensu[251] = 1;
							app.scr_hensu[405] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
							app.scr_hensu[406] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
							world_ride_pos_set(app, 1, 0, app.scr_hensu[405]);
							world_ride_pos_set(app, 1, 1, app.scr_hensu[406]);
							map_bgm_req_set(app);
						}
						encounter_init(app);
					}
				}
				else if (app.air_ship_ofy >= 18)
				{
					app.air_ship_ofy = 18;
					app.air_ship_addy = 0;
				}
			}
			return result;
		}
		// Hop animation, counted in frames. On frames up to 3 and from 12 on, the z
		// speed drops by pyon_spd_tbl[5][1] and z follows it. Frames 4 to 11 turn the facing one
		// step each, making two full turns.
		if (app.top_chg_flg != 0)
		{
			app.top_chg_flg++;
			if (app.top_chg_flg <= 3 || app.top_chg_flg >= 12)
			{
				app.gchr_object_z[app.plyIdx] -= pyon_spd_tbl[5][1];
				app.gchr_z[app.plyIdx] += app.gchr_object_z[app.plyIdx];
				if (app.gchr_z[app.plyIdx] <= 0)
				{
					app.gchr_z[app.plyIdx] = 0;
				}
			}
			if (app.top_chg_flg >= 4 && app.top_chg_flg <= 11)
			{
				app.gchr_muki[app.plyIdx]--;
				if (app.gchr_muki[app.plyIdx] < 0)
				{
					app.gchr_muki[app.plyIdx] = 3;
				}
			}
			// On frame 7 the leader rotates to the next member in scr_hensu[430..] order and wraps
			// at player_num_get. With 3 members and the current one at order 2, the order becomes
			// 3, wraps to 0, and scr_hensu[430] becomes the leader. image_ptn[1] is then
			// refreshed.
			if (app.top_chg_flg == 7)
			{
				int order = btl_narabi_idx_get(app, app.scr_hensu[1219]);
				order++;
				if (order >= player_num_get(app))
				{
					order = 0;
				}
				app.scr_hensu[1219] = app.scr_hensu[430 + order];
				app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);
			}
			// The hop ends on the first frame that z is 0, and the z speed is cleared. Since z
			// only changes on frames up to 3 and from 12 on, it stays fixed while the facing
			// turns.
			if (app.gchr_z[app.plyIdx] == 0)
			{
				app.top_chg_flg = 0;
				app.gchr_object_z[app.plyIdx] = 0;
			}
			return result;
		}
		// The soft key layout is set only when gchr_flg bits 1024 and 2048 are clear and neither
		// the auto-heal nor the riremito phase is active. The scr_hensu[1] >= 77 threshold also
		// gates the riremito button below. scr_flg[219] turns the first soft key set off.
		if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0 && app.riremito_pha == 0)
		{
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_hensu[1] >= 77)
			{
				app.sftKeyChg2 = 5;
			}
			if (app.scr_flg[219] != 0)
			{
				app.sftKeyChg = 0;
			}
		}
		// -202 masks out only bits 1, 8, 64 and 128, the four direction bits decoded below. Any
		// other key, when route_ctrl_init(3) is nonzero, is stored in next_key_trg and the touch
		// target is reset.
		if (((app.joy | app.joyTrg) & -202L) != 0L && GSYS.route_ctrl_init(3) != 0)
		{
			app.next_key_trg = app.joyTrg;
			ply_next_pos_init(app);
		}
		// The whole input and movement path runs only when think returns 0 and HP is positive.
		// Otherwise the short branch at the end handles the frame.
		if (gctrl_gchr_think(app, app.plyIdx, 1) == 0 && app.gchr_hp[app.plyIdx] > 0)
		{
			// Replays the key stored above into both joy and joyTrg, then clears it so that it is
			// used once.
			if (app.next_key_trg != -1L)
			{
				app.joy = (app.joyTrg = app.next_key_trg);
			}
			app.next_key_trg = -1L;
			if (app.scr_hensu[460] <= 0)
			{
				app.scr_hensu[412] = app.gchr_x[app.plyIdx];
				app.scr_hensu[413] = app.gchr_y[app.plyIdx];
			}
			if (app.ply_efe_cnt < 0)
			{
				// -193 clears bits 64 and 128, the pair that the slide code and the sub-member
				// code set.
				app.gchr_flg[app.plyIdx] &= -193;
			}
			app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
			app.ply_fal_flg = 0;
			// One-shot opening message. A value of 1 gives code 4, and any other nonzero value
			// gives code 22 plus eve_msg_go_chk. The frame then ends.
			if (app.iniMesFlg != 0)
			{
				if (app.iniMesFlg == 1)
				{
					app.scr_hensu[254] = 4;
				}
				else
				{
					app.scr_hensu[254] = 22;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[251] = 1;
				app.iniMesFlg = 0;
				return result;
			}
			// onFloor is set when mov_flo_dis_chk reports a positive distance. It later blocks the
			// act-9 split action.
			if (app.flo_idx_max > 0 && ply_status_chk(app, 2))
			{
				int floorDis = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
				if (floorDis > 0)
				{
					onFloor = 1;
					app.sftKeyChg2 = 0;
				}
			}
			// ply_fal_flg was zeroed just above, so a nonzero value here comes from this frame's
			// checks. It is raised to 2, and SYS_KEY_BUTTON_ON is ORed into scr_hensu[4084] unless
			// bit 2 is set.
			if (map_fal_chk(app, app.plyIdx) != 0)
			{
				if (app.ply_fal_flg != 0)
				{
					app.ply_fal_flg = 2;
					if ((app.scr_hensu[4084] & 2) == 0)
					{
						app.scr_hensu[4084] |= SYS_KEY_BUTTON_ON;
					}
				}
				else
				{
					mov_flo_dis_chk(app, app.plyIdx, 0, 0);
				}
			}
			else if (app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[17] != 0))
			{
				// Snaps the member back onto the step grid by subtracting the remainder from the
				// object position. With step 15 and x and object x both 127, the remainder is 7
				// and both become 120.
				int remX = app.gchr_x[app.plyIdx] % (60 / cel_move_cnt);
				int remY = app.gchr_y[app.plyIdx] % (60 / cel_move_cnt);
				if (remX != 0)
				{
					app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)(app.gchr_object_x[app.plyIdx] - (short)remX);
				}
				if (remY != 0)
				{
					app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)(app.gchr_object_y[app.plyIdx] - (short)remY);
				}
			}
			if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[17] != 0)
			{
				app.scr_flg[2] = 0;
			}
			app.worpWalkOld = app.worpWalk;
			// The step-end block runs once per arrival, because it clears player_walk_end_flg, and
			// only when no push character is active.
			if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
			{
				if (app.worpWalk != 0)
				{
					// worpWalk counts the remaining forced steps. On a touch-move cell it is first
					// capped at 2, so 5 becomes 2 and then 1 after this step.
					if (touch_mov_cel_chk(app, app.plyIdx, 0) != 0 && app.worpWalk > 2)
					{
						app.worpWalk = 2;
					}
					app.worpWalk--;
				}
				app.player_walk_end_flg = 0;
				if (app.gchr_hp[app.plyIdx] <= 0)
				{
					return result;
				}
				app.worp_on_flg = 0;
				// ms_lock_cnt suppresses the talk check. Otherwise talk_chk mode 0 looks along the
				// movement direction. For hits above 0, type-11 characters are kept only when
				// scr_flg[37] is 2 or 5, other types only when it is not, and move type 17 is
				// always dropped.
				if (app.ms_lock_cnt > 0)
				{
					talkIdx = -1;
				}
				else
				{
					talkIdx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
					if (talkIdx > 0)
					{
						if (app.scr_flg[37] != 2 && app.scr_flg[37] != 5 && app.gchr_char_type[talkIdx] == 11)
						{
							talkIdx = -1;
						}
						else if ((app.scr_flg[37] == 2 || app.scr_flg[37] == 5) && app.gchr_char_type[talkIdx] != 11)
						{
							talkIdx = -1;
						}
						else if (app.gchr_move_type[talkIdx] == 17)
						{
							talkIdx = -1;
						}
					}
				}
				// The warp character counts as already hit only while now_hit_worp_idx still
				// equals worp_hit_idx. Stepping onto anything else clears the warp memory and
				// now_hit_chr_num, so the same character can fire again after the player leaves
				// it.
				int foundIdx = talkIdx;
				if (talkIdx == app.worp_chr_idx)
				{
					if (app.now_hit_worp_idx == app.worp_hit_idx)
					{
						talkIdx = -1;
					}
				}
				else if (foundIdx < 0 || foundIdx != app.now_hit_chr_num)
				{
					app.now_hit_worp_idx = -1;
				}
				if (talkIdx == app.now_hit_chr_num)
				{
					talkIdx = -1;
				}
				else if (foundIdx < 0 || foundIdx != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx)
				{
					app.now_hit_chr_num = -1;
				}
				// bk_talk_id holds the last character fired on. A hit equal to it, or one that
				// swt_on_off_chr_chk rejects, is dropped, and only an empty step clears
				// bk_talk_id.
				if (talkIdx < 0)
				{
					app.bk_talk_id = talkIdx;
					app.makParCnt = 0;
				}
				else
				{
					app.scr_move_flg = 4;
					if (talkIdx == app.bk_talk_id || swt_on_off_chr_chk(app, talkIdx, app.bk_talk_id) != 0)
					{
						talkIdx = -1;
					}
				}
				if (talkIdx != -1 && talkIdx != app.bk_talk_id)
				{
					app.bk_talk_id = talkIdx;
					// Move type 5 with image other than 8 is not an event. A positive speed sets
					// flo_ply_sub_flg to 2, and the hit is discarded along with the floor check in
					// mode 2.
					if (app.gchr_move_type[talkIdx] == 5 && app.gchr_image_num[talkIdx] != 8)
					{
						if (app.gchr_spd[talkIdx] > 0)
						{
							app.flo_ply_sub_flg = 2;
						}
						talkIdx = (app.bk_talk_id = -1);
					}
					else if (map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0)
					{
						talkIdx = (app.bk_talk_id = -1);
					}
					else
					{
						app.scr_hensu[262] = (short)app.plyIdx;
						// Move type 16 starts code 58 with the character in scr_hensu[261]. Other
						// types go through Scr_event_go_chk, and on success the pull-in move is
						// requested for every character except the warp character.
						if (app.gchr_move_type[talkIdx] == 16)
						{
							app.scr_hensu[261] = (short)talkIdx;
							app.scr_hensu[254] = 58;
							app.scr_hensu[251] = 1;
						}
						else if (Scr_event_go_chk(app, (short)talkIdx))
						{
							app.msg_next_lock = 1;
							app.ply_plt_cnt = 0;
							app.map_name_pha = 0;
							app.jidou_muki = -1;
							if (talkIdx != app.worp_chr_idx)
							{
								scr_eve_move_suikomi_req(app, talkIdx, app.plyIdx);
							}
						}
						else
						{
							talkIdx = (app.bk_talk_id = -1);
						}
					}
				}
				else if (app.ply_fal_flg == 2)
				{
					// When falling with state 2, either bits 4 or 8 of scr_hensu[4084] (with bit 1
					// clear) start action 9. talkIdx -2 then keeps the talk branch below from
					// running this frame.
					if ((app.scr_hensu[4084] & 5) == 4 || (app.scr_hensu[4084] & 8) != 0)
					{
						ply_act_init(app, app.plyIdx, 9);
						talkIdx = -2;
					}
				}
				else
				{
					// With no hit, the facing direction is checked in mode 3, bit 32768 of
					// gchr_flg is cleared, and encounters are rolled only while ply_act_flg is -1.
					talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
					app.gchr_flg[app.plyIdx] &= -32769;
					if (app.ply_act_flg == -1)
					{
						encounter_chk(app);
					}
				}
				// Every fifth step end resets the counter and calls spc_key_set with mode 2. The
				// count runs 1, 2, 3, 4, 5, then resets.
				app.not_srip_cnt++;
				if (app.not_srip_cnt > 4)
				{
					app.not_srip_cnt = 0;
					spc_key_set(app, 0L, 0, 2);
				}
				boots_ctrl(app);
			}
			// Bits 16 or 32 of scr_hensu[4084], or a sub jump, skip all input and movement for
			// this frame. ply_buf_chk is cleared unless bit 32 is set.
			if ((app.scr_hensu[4084] & 48) != 0 || app.ply_sub_jmp_flg != 0)
			{
				if ((app.scr_hensu[4084] & 32) == 0)
				{
					app.ply_buf_chk = 0;
				}
			}
			else if (eventActFlag != 0)
			{
				app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
				app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
				ply_act_init(app, app.plyIdx, 11);
			}
			else if (talkIdx == -1 && app.map_effect_mode == 0)
			{
				// Clears the talk pose left on the previous partner before looking for a new one.
				if (app.gchr_talk_id != -1)
				{
					app.gchr_talk_flg[app.gchr_talk_id] = -1;
					app.gchr_talk_id = -1;
				}
				// A candidate from gchr_rinsetu_idx wins over talk_chk mode 1 along the movement
				// direction. If there is still none and ply_srp_cnt is 0, the facing direction is
				// tried. ship_btn_ctrl always gets either the candidate or a SYS_KEY_BUTTON_ON
				// probe.
				if (gchr_rinsetu_idx == -1)
				{
					talkIdx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
				}
				else
				{
					talkIdx = gchr_rinsetu_idx;
				}
				if (app.ply_srp_cnt == 0 && talkIdx == -1)
				{
					talkIdx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
				}
				if (talkIdx == -1)
				{
					ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
				}
				else
				{
					ship_btn_ctrl(app, talkIdx);
				}
				// Input is read only when think has nothing queued, or when tnk_act_chk allows it
				// and no push character is active.
				if (app.gchr_think_cnt[app.plyIdx] == 0 || (tnk_act_chk(app, app.plyIdx) && app.pshChr == -1))
				{
					// While a loop move waits on message state 3 or 9, select on the looping
					// character ends the loop.
					if (app.move_lop_chr >= 0 && (app.scr_msg_wait == 3 || app.scr_msg_wait == 9) && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						talkIdx = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
						if (talkIdx == app.move_lop_chr)
						{
							move_lop_end_set(app, app.move_lop_chr);
						}
						app.genFlg = 0;
					}
					else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && slipFlag == 0 && app.ply_efe_cnt < 0 && pushFlag == 0)
					{
						shared_data.sys_window_flg |= 16;
						// If the timer moved more than one tick since the last input frame, it is
						// advanced once more. With old 10 and now 12, the gap is 2, so the timer
						// becomes 13 and old is set to 13.
						int timerGap = (int)(game_synch_timer - game_synch_timer_old);
						if (timerGap > 1)
						{
							game_synch_timer++;
						}
						game_synch_timer_old = game_synch_timer;
						app.genFlg = 0;
						// Member 1 turns a 2^26 or 2^27 press into _KEY_DIR_17 unless
						// move_add_lock is set.
						if (app.plyIdx == 1 && (app.joyTrg & 201326592L) != 0L && app.move_add_lock == 0)
						{
							app.ply_nor_skill_button = 0;
							app.joyTrg |= _KEY_DIR_17;
						}
						if (app.sys_save[13] == 0)
						{
							// In this mode, holding 2^26 counts frames with bits 2^26 and 2^27
							// stripped. After 20 frames it becomes a 2^24 press, but only
							// while scr_flg[37] is 0. Releasing earlier sends a 2^26 tap
							// for player 0 only.
							if ((app.joy & 67108864L) != 0L || (app.joyTrg & 67108864L) != 0L || (app.joyAddTrg & 67108864L) != 0L || (app.joyAdd & 67108864L) != 0L)
							{
								app.joy &= -201326593L;
								app.joyTrg &= -201326593L;
								app.joyAddTrg &= -201326593L;
								app.joyAdd &= -201326593L;
								if (app.ply_up_cnt < 20)
								{
									app.ply_up_cnt++;
									if (app.ply_up_cnt == 20 && app.scr_flg[37] == 0)
									{
										app.joy |= 16777216L;
										app.joyTrg |= 16777216L;
										app.joyAddTrg |= 16777216L;
										app.joyAdd |= 16777216L;
									}
								}
							}
							else if (app.ply_up_cnt > 0)
							{
								app.ply_up_cnt = 0;
								if (app.plyIdx == 0)
								{
									app.joyTrg |= 67108864L;
									app.joy |= 67108864L;
								}
							}
						}
						else
						{
							// In the other mode, 2^26 is stripped from all four key words. A 2^27
							// press is re-sent as 2^26, and otherwise a _KEY_DIR_14 press becomes
							// 2^24.
							app.joy &= -67108865L;
							app.joyTrg &= -67108865L;
							app.joyAddTrg &= -67108865L;
							app.joyAdd &= -67108865L;
							if ((app.joyTrg & 134217728L) != 0L)
							{
								app.joy |= 67108864L;
								app.joyTrg |= 67108864L;
								app.joyAddTrg |= 67108864L;
								app.joyAdd |= 67108864L;
							}
							else if ((app.joyTrg & _KEY_DIR_14) != 0L)
							{
								app.joy |= 16777216L;
								app.joyTrg |= 16777216L;
								app.joyAddTrg |= 16777216L;
								app.joyAdd |= 16777216L;
							}
						}
						// Member 0 pressing select while bits 4 or 8 of scr_hensu[4084] are set
						// has bit 1024 removed from joyTrg and 2^26 pressed instead.
						if (app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && (app.scr_hensu[4084] & 12) != 0)
						{
							app.joyTrg &= -1025L;
							app.joyTrg |= 67108864L;
						}
						// Strips the switch and split key set, the same mask the switch branch
						// below tests, and holds chg_not_cnt at 5. Counting this frame, the keys
						// stay blocked for 5 frames: the count runs 5, 4, 3, 2, 1, 0.
						if ((app.scr_hensu[4084] & 76) != 0 || app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1652] != 0)
						{
							app.joyTrg &= -566231041L;
							app.joyAddTrg &= -566231041L;
							app.joyAdd &= -566231041L;
							app.chg_not_cnt = 5;
						}
						if (app.chg_not_cnt > 0)
						{
							app.joyTrg &= -566231041L;
							app.joyAddTrg &= -566231041L;
							app.joyAdd &= -566231041L;
						}
						if (app.chg_not_cnt > 0)
						{
							app.chg_not_cnt--;
						}
						// With no movement, no forced walk and no direction held, menuKeyChk is
						// set to _KEY_DIR_SOFT1.
						if (app.movKey == 0 && app.worpWalk == 0 && (app.joy & DEF_KEY_MOVE) == 0L)
						{
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
						// While zoomed, any press in 230144 starts effect 21, clears pinch_flg and
						// consumes those bits.
						if (layer_zoom[1] != 1f && (app.joyTrg & 230144L) != 0L)
						{
							efe_set(app, 21, 3, 100, 0, 0);
							pinch_flg = 0;
							app.joyTrg &= -230145L;
						}
						// Riremito dialog. Bits 64 or 128 in joyCnt toggle selAsk between 0 and 1.
						// A confirm or cancel press in 263424 closes the dialog. Only a non-SOFT1
						// press in phase 1 with _KEY_DIR_4 or selAsk 0 starts code 33.
						if (app.riremito_pha != 0)
						{
							if ((app.joyCnt & 192L) != 0L)
							{
								snd_req_sub(app, 23, 1);
								app.selAsk = (app.selAsk + 1 & 1);
							}
							else if ((app.joyTrg & 263424L) != 0L)
							{
								shared_data.key_spr_not_draw = 0;
								if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.riremito_pha == 1)
								{
									snd_req_sub(app, 24, 1);
									app.riremito_pha = 0;
									if ((app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0)
									{
										app.scr_hensu[254] = 33;
										app.scr_hensu[251] = 1;
										app.scr_hensu[258] = 0;
										app.map_rewrite_flg = 1;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										// If the map's escape table entry is negative and
										// scr_hensu[425] is 0, 425 becomes 2. Only when it stays 0
										// are the current attribute event and bk_talk_id cleared.
										if (map_escape_tbl[app.scr_hensu[421]][0] < 0 && app.scr_hensu[425] == 0)
										{
											app.scr_hensu[425] = 2;
										}
										if (app.scr_hensu[425] == 0)
										{
											app.ply_atr_now_eve = -1;
											app.bk_talk_id = -1;
										}
									}
								}
								else
								{
									snd_req_sub(app, 24, 1);
									app.riremito_pha = 0;
								}
							}
							else if (app.riremito_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L)
							{
								snd_req_sub(app, 24, 1);
								app.riremito_pha = 0;
								shared_data.key_spr_not_draw = 0;
							}
							// Closing restores the soft keys and waits 5 frames before touch
							// targets are taken again.
							if (app.riremito_pha == 0)
							{
								app.sftKeyChg = 2;
								if (app.scr_hensu[1] >= 77)
								{
									app.sftKeyChg2 = 5;
								}
								app.ply_next_pos_wait = 5;
							}
						}
						else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_SOFT1) != 0L || (app.joyTrg & _KEY_DIR_SOFT1) != 0L) && app.scr_flg[219] == 0)
						{
							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
							{
								snd_req_sub(app, 24, 1);
								app.mnuFlg = 32;
								app.sftKeyChg2 = 0;
								app.sftKeyChg = 0;
								app.scr_hensu[258] = 1;
								app.selMnu = 0;
								draw_2d_req_init(app);
								syuukaku_time_err_chk(app);
								sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
								app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
								app.cur_col = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.show_skill_flg = 0;
								app.show_chr_sel = 0;
								app.sub_menu_flg = 0;
								app.item_chg_flg = 0;
								app.player_max = (sbyte)player_num_get(app);
								app.map_name_pha = 0;
								app.show_item_sel = 0;
								app.show_quest_sel = 0;
								app.jidou_muki = -1;
								app.genCnt = 0;
								// Staggered menu timers: slots 0..4 get -12, -9, -6, -4, 0, and
								// slots 9 down to 5 get the same values, so slot 9 is -12 and slot
								// 5 is 0. menu_act_time starts one earlier at -13.
								int[] menuMoveTimes = new int[]
								{
									-12,
									-9,
									-6,
									-4,
									0
								};
								app.menu_act_time = -13;
								for (int slot = 0; slot <= 4; slot++)
								{
									app.menu_move_time[slot] = menuMoveTimes[slot];
								}
								int backSlot = 9;
								int src = 0;
								while (backSlot >= 5)
								{
									app.menu_move_time[backSlot] = menuMoveTimes[src++];
									backSlot--;
								}
								app.sub_cock_draw_cancel_flg = 0;
								shared_data.key_spr_not_draw = 1;
								cock_half_wait_init(app);
								ply_next_pos_init(app);
								sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);
								wep_work_err_chk(app);
								app.top_change_menu_flg = 0;
								app.trophy_menu_flg = 0;
								image_ptn_set_name_png(app, "set", 37, sys10_ptn, 650, 13, 120);
							}
						}
						else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_2) != 0L && app.sys_save[55] != 0)
						{
							if ((app.joyTrg & _KEY_DIR_2) != 0L && app.scr_flg[15] == 0 && app.scr_hensu[422] == 0 && app.btl_jump == 0)
							{
								snd_req_sub(app, 24, 1);
								app.mnuFlg = 48;
								app.sftKeyChg2 = 0;
								app.scr_hensu[258] = 1;
								app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
								app.selMnu = 10;
								app.selSys = 0;
								app.player_max = (sbyte)player_num_get(app);
								app.map_name_pha = 0;
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.selGrp = 0;
								app.selCurPos = -1;
								app.selCurSubPos = -1;
								app.item_use_mode = 0;
								app.use_item_num = -1;
								app.use_item_chr = -1;
								app.selEqu = 0;
								app.selUse = 0;
								app.selSubMnu = 0;
								app.jidou_muki = -1;
								app.menu_act_time = -1;
								app.sub_cock_draw_cancel_flg = 0;
								app.scut_save_flg = 1;
								shared_data.key_spr_not_draw = 1;
								cock_half_wait_init(app);
								draw_2d_req_init(app);
								ply_next_pos_init(app);
								menu_save_init(app);
								app.sftKeyChg = 0;
							}
						}
						else if (app.movKey != 0 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 || ((app.joy & _KEY_DIR_3) == 0L && !hp_history_btn_chk(1)))
						{
							if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_24) != 0L)
							{
								if ((app.joyTrg & _KEY_DIR_24) != 0L)
								{
									ply_next_pos_init(app);
								}
							}
							else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_1) != 0L || hp_history_btn_chk(2)))
							{
								if (app.sys_save[70] != 0 && !ad_disable_chk())
								{
									if ((app.joyTrg & _KEY_DIR_1) != 0L || hp_history_btn_chk(2))
									{
										snd_req_sub(app, 24, 1);
										app.mnuFlg = 48;
										app.sftKeyChg2 = 0;
										app.scr_hensu[258] = 1;
										app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
										app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
										app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
										app.selMnu = 9;
										app.player_max = (sbyte)player_num_get(app);
										app.map_name_pha = 0;
										app.itemIdxSta = 0;
										app.itemIdx = 0;
										app.show_stat_sel = 0;
										app.show_chr = 0;
										app.selGrp = 0;
										app.selSys = 0;
										app.selCurPos = -1;
										app.selCurSubPos = -1;
										app.item_use_mode = 0;
										app.use_item_num = -1;
										app.use_item_chr = -1;
										app.selEqu = 0;
										app.selUse = 0;
										app.selSubMnu = 0;
										app.jidou_muki = -1;
										app.menu_act_time = -1;
										app.sub_cock_draw_cancel_flg = 0;
										app.scut_kakin_flg = 1;
										shared_data.key_spr_not_draw = 1;
										cock_half_wait_init(app);
										ply_next_pos_init(app);
										menu_koukoku_clear_init(app);
										app.cptDrw &= -67108865;
										app.sftKeyChg = 0;
									}
								}
							}
							else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_20) != 0L)
							{
								// Toggles sys_save[65]: 1 becomes 2, and any other value becomes
								// 1. It then saves the settings, but only on a loaded map with
								// all_img[56] present.
								if (app.map_size_x != 0 && shared_data.all_img[56] != -1 && (app.joyTrg & _KEY_DIR_20) != 0L)
								{
									snd_req_sub(app, 24, 1);
									if (app.sys_save[65] == 1)
									{
										app.sys_save[65] = 2;
									}
									else
									{
										app.sys_save[65] = 1;
									}
									data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								}
							}
							else if (app.movKey == 0 && (app.scr_hensu[4084] & 1) == 0 && app.scr_hensu[430] >= 0 && app.scr_hensu[430] < 2 && app.scr_hensu[431] >= 0 && app.scr_hensu[431] < 2 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 && ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L)
							{
								// When already split, bit 2 is cleared only if the partner is
								// closer than 60. A farther partner changes nothing except the key
								// hold timers below. When not split, action 8 starts and the
								// partner faces 3.
								if ((app.scr_hensu[4084] & 2) != 0 && chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60)
								{
									app.scr_hensu[4084] &= -3;
									app.ply_sub_mov_flg = 0;
									app.last_sepa_cnt = 7;
									snd_req_sub(app, 24, 1);
								}
								else if ((app.scr_hensu[4084] & 2) == 0)
								{
									ply_act_init(app, app.plyIdx, 8);
									app.gchr_muki[app.ply_sub_num] = 3;
									app.last_sepa_cnt = 7;
									snd_req_sub(app, 24, 1);
								}
								app.chg_key_flg = 0L;
								app.chg_key_flgw = 7L;
							}
							else if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L)
							{
								snd_req_sub(app, 23, 1);
								app.magSelFlg = 1;
								ply_efe_draw_clr(app);
								app.map_name_pha = 0;
								app.sftKeyChg = 3;
								app.sftKeyChg2 = 0;
								shared_data._selNum = -1;
								shared_data.syswindow_key_on_wait = 1;
								shared_data.sys_window_flg &= -17;
							}
							else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & 512L) != 0L || IsButtonDownSoftKey(true, 100)) && app.scr_hensu[1] >= 77)
							{
								if (app.riremito_pha == 0)
								{
									snd_req_sub(app, 24, 1);
									app.riremito_pha = 1;
									app.selAsk = 0;
									ply_next_pos_init(app);
									app.sftKeyChg = 3;
									app.sftKeyChg2 = 0;
									app.map_name_pha = 0;
									shared_data.key_spr_not_draw = 1;
								}
							}
							else if (app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 && ((app.joyAddTrg & 566231040L) == _KEY_DIR_8 || (app.joyAddTrg & 566231040L) == _KEY_DIR_9 || (app.joyAddTrg & 566231040L) == _KEY_DIR_15))
							{
								app.chg_key_flg = 0L;
								app.chg_key_flgw = 5L;
								if ((app.scr_hensu[4084] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[430] >= 0 && app.scr_hensu[430] < 2 && app.scr_hensu[431] >= 0 && app.scr_hensu[431] < 2 && app.scr_flg[1652] == 0)
								{
									// 2^24 with bits 4 or 8 of scr_hensu[4084] set starts action
									// 9, unless the member stands on a moving floor.
									if ((app.joyTrg & 16777216L) != 0L && ((app.scr_hensu[4084] & 5) == 4 || (app.scr_hensu[4084] & 8) != 0))
									{
										if (onFloor == 0)
										{
											app.last_sepa_cnt = 6;
											ply_act_init(app, app.plyIdx, 9);
											snd_req_sub(app, 24, 1);
											app.joyTrg = (app.joy = (app.joyAdd = (app.joyAddTrg = 0L)));
										}
									}
									else if ((app.scr_hensu[4084] & 1) == 0 && ((app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L) || (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L) || (app.joyAddTrg & _KEY_DIR_15) != 0L))
									{
										app.last_sepa_cnt = 6;
										ply_main_chg(app);
										if (app.continue_flg != 2)
										{
											sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);
										}
										else
										{
											app.last_sepa_cnt = 20;
										}
										app.joyTrg = (app.joy = (app.joyAdd = (app.joyAddTrg = 0L)));
										snd_req_sub(app, 24, 1);
										result = 10;
									}
								}
							}
							else if (app.movKey == 0 && ((app.joyTrg & 2348810240L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkIdx && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0) || app.magTrg != 0 || app.mag_atk_cnt != 0))
							{
								if (layer_zoom[1] != 1f)
								{
									efe_set(app, 21, 3, 100, 0, 0);
									pinch_flg = 0;
									if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
									{
										ply_next_pos_init(app);
									}
								}
								else
								{
									// Not zoomed: genFlg 1 lets walking continue in the same frame
									// as the action.
									app.genFlg = 1;
									app.chg_key_flg = 0L;
									app.chg_key_flgw = 5L;
									// Talk and ride actions need a fresh select (joyNowTrg) or the
									// queued touch target, with no 2^26 press.
									if ((app.joyTrg & 67108864L) == 0L && ((app.joyNowTrg & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkIdx)))
									{
										app.jidou_muki = -1;
										if (talkIdx != -1 && app.scr_flg[37] == 0)
										{
											if (talkIdx != -1 && gchr_rinsetu_idx != -1)
											{
												// A neighbour with special type 2 first turns the
												// player toward it. gchr_rinsetu_idx is used up
												// either way.
												if (app.gchr_spc_type[gchr_rinsetu_idx] == 2)
												{
													app.gchr_muki[app.plyIdx] = (sbyte)talk_dir_chk(app, app.plyIdx, talkIdx);
												}
												gchr_rinsetu_idx = -1;
											}
											app.scr_hensu[262] = (short)app.plyIdx;
											eventStarted = Scr_event_go_chk(app, (short)talkIdx);
											if (eventStarted)
											{
												app.genFlg = 0;
												app.gchr_talk_id = talkIdx;
												app.gchr_talk_flg[talkIdx] = (sbyte)talk_dir_chk(app, talkIdx, app.plyIdx);
												if (app.gchr_talk_flg[talkIdx] != -1)
												{
													// The player turns to face opposite the partner's
													// talk direction: with direction 1 the player faces
													// 3, since (1 + 2) & 3 is 3. If that direction is -1
													// and the player's facing differs from the movement
													// direction, both are set toward the partner
													// instead.
													app.gchr_muki[app.plyIdx] = (sbyte)(app.gchr_talk_flg[talkIdx] + 2 & 3);
												}
												else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx])
												{
													sbyte faceMuki = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[talkIdx], app.gchr_y[talkIdx]);
													app.gchr_move_muki[app.plyIdx] = (app.gchr_muki[app.plyIdx] = faceMuki);
												}
												app.map_name_pha = 0;
											}
										}
										else if (app.scr_hensu[460] <= 0)
										{
											if (app.scr_flg[37] == 0)
											{
												// On foot, a SYS_KEY_BUTTON_ON probe returning 2 or
												// 3 boards the matching ride when
												// world_flg_ride_map_get allows it. ofy starts at 0
												// with addy 4, so the airship block climbs from the
												// next frame on.
												talkIdx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
												if (talkIdx == 2 && world_flg_ride_map_get(app, 2) != 0)
												{
													app.scr_hensu[254] = 28;
													app.scr_hensu[251] = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = 4;
													app.jidou_muki = -1;
												}
												else if (talkIdx == 3 && world_flg_ride_map_get(app, 3) != 0)
												{
													app.scr_hensu[254] = 39;
													app.scr_hensu[251] = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = 4;
													app.jidou_muki = -1;
												}
											}
											else if (app.scr_flg[37] == 1)
											{
												// From the ship (mode 1), the landing position is
												// written to scr_hensu[414], scr_hensu[415] and gchr
												// slot 1 and stored with world_ride_pos_set group 0.
												if (ship_oriru_chk(app) != 0)
												{
													app.scr_hensu[254] = 27;
													app.scr_hensu[251] = 1;
													app.scr_hensu[414] = (app.gchr_x[1] = app.gchr_x[app.plyIdx]);
													app.scr_hensu[415] = (app.gchr_y[1] = app.gchr_y[app.plyIdx]);
													world_ride_pos_set(app, 0, 0, app.scr_hensu[414]);
													world_ride_pos_set(app, 0, 1, app.scr_hensu[415]);
													app.jidou_muki = -1;
												}
											}
											else if (app.scr_flg[37] == 2)
											{
												// Modes 2 and 5 correct the position and set addy to
												// -4. The airship block then descends and calls
												// airship_oriru_chk(0) on reaching height 0.
												if (airship_oriru_chk(app, 2) != 0)
												{
													airship_ori_pos_hosei(app);
													app.air_ship_addy = -4;
													app.jidou_muki = -1;
												}
											}
											else if (app.scr_flg[37] == 5 && rikka_oriru_chk(app, 2) != 0)
											{
												airship_ori_pos_hosei(app);
												app.air_ship_addy = -4;
												app.jidou_muki = -1;
											}
										}
									}
									// spCnt is reset unless an event started or the member is
									// falling in state 2.
									if (!eventStarted && app.ply_fal_flg != 2)
									{
										app.spCnt = 0;
									}
								}
							}
							else if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0)
							{
								app.genFlg = 1;
								if (app.q_save_flg)
								{
									q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
									app.q_save_flg = false;
								}
							}
						}
					}
					else
					{
						// Frames that cannot take input still allow movement. The quick save waits
						// until nothing locks or moves the member.
						app.genFlg = 1;
						if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0 && (slipFlag == 0 || app.ply_srp_cnt == 0) && pushFlag == 0 && app.movKey == 0 && app.q_save_flg)
						{
							q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
							app.q_save_flg = false;
						}
					}
					// Directions: -1 is none, 0..3 are the cardinal directions from bits 64, 1,
					// 128, 8, and 4..7 are diagonals.
					if (app.genFlg == 1)
					{
						app.gchr_think_cnt[app.plyIdx] = 0;
						int moveDir = -1;
						int moveSpeed = chr_mov_spd_get(app);
						if (slipFlag == 0)
						{
							app.ply_srp_cnt = 0;
						}
						if (app.worpWalk != 0)
						{
							// A forced walk keeps the current facing and holds joy_wait at 3 or
							// more.
							moveDir = app.gchr_muki[app.plyIdx];
							if (app.joy_wait < 3L)
							{
								app.joy_wait = 3L;
							}
						}
						else if (app.play_lock_cnt == 0 && (slipFlag == 0 || app.ply_srp_cnt == 0) && pushFlag == 0 && app.movKey == 0 && pinch_flg == 0 && (app.joy & 50176L) == 0L)
						{
							app.itemIdx = (app.itemIdxSta = 0);
							app.player_walk_end_flg_bk = 0;
							chk_ply_spc_ctrl(app);
							shared_data.sys_window_flg |= 16;
							int touchX;
							int touchY;
							// A hop armed on the current cell reads the last touch, so a second
							// tap can be detected. Otherwise the first touch is read.
							if (app.top_chg_x != app.gchr_x[app.plyIdx] || app.top_chg_y != app.gchr_y[app.plyIdx])
							{
								touchX = first_touch_pos_x[0];
								touchY = first_touch_pos_y[0];
							}
							else
							{
								touchX = last_touch_pos_x[0];
								touchY = last_touch_pos_y[0];
							}
							int newKeys;
							if (app.sys_save[28] > 1)
							{
								// newKeys holds only the direction bits that went down this frame.
								// With 64 held before and 64 | 1 now, it is 1. Both branches
								// compute it the same way; at sys_save[28] of 1 or less,
								// touch_pos_chg_key may then add keys from the touch.
								newKeys = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
							}
							else
							{
								newKeys = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
								touch_pos_chg_key(app, ref newKeys, moveSpeed);
								if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
								{
									app.jidou_muki = -1;
								}
							}
							if (newKeys != 0 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
							{
								app.top_chg_x = -1;
								app.top_chg_y = -1;
							}
							else
							{
								app.top_chg_flg = 0;
								if (app.top_chg_x != app.gchr_x[app.plyIdx] || app.top_chg_y != app.gchr_y[app.plyIdx])
								{
									// A tap within 30 of the sprite while idle arms a hop,
									// but only with more than one party member. A second tap there
									// starts it with z speed pyon_spd_tbl[5][0].
									if (touchX != -1 && player_num_get(app) > 1 && get_distance(app.gchr_x[app.plyIdx] + 30, app.gchr_y[app.plyIdx] + 30, touchX + app.scr_x, touchY + app.scr_y) < 30)
									{
										app.top_chg_x = app.gchr_x[app.plyIdx];
										app.top_chg_y = app.gchr_y[app.plyIdx];
									}
								}
								else if (touchX != -1)
								{
									if (get_distance(app.gchr_x[app.plyIdx] + 30, app.gchr_y[app.plyIdx] + 30, touchX + app.scr_x, touchY + app.scr_y) < 30)
									{
										app.top_chg_flg = 1;
										app.gchr_object_z[app.plyIdx] = pyon_spd_tbl[5][0];
									}
									app.top_chg_x = -1;
									app.top_chg_y = -1;
								}
							}
							// Input while zoomed is dropped for this frame: joy is cleared, effect
							// 21 starts and any touch target is reset.
							if ((newKeys != 0 || (app.sys_save[28] <= 1 && touch_pos_x[0] != -1)) && layer_zoom[1] != 1f)
							{
								newKeys = 0;
								app.joy = 0L;
								efe_set(app, 21, 3, 100, 0, 0);
								pinch_flg = 0;
								if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
								{
									ply_next_pos_init(app);
								}
							}
							else if ((newKeys & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE))
							{
								moveDir = app.mov_vec;
							}
							else
							{
								// Combines directions held on both frames with new ones. Holding
								// 64 and then pressing 1 gives 65, which is diagonal 4. Pairs 128
								// | 1, 128 | 8 and 64 | 8 give 5, 6 and 7, and ice may change the
								// result. A single cardinal is taken only from a newly pressed
								// key.
								int joy = (int)((app.mov_joy_old & app.joy | newKeys) & DEF_KEY_MOVE);
								bool onIce = false;
								if (ice_yuka_chk(app) != 0)
								{
									onIce = true;
								}
								if ((joy & 128L) != 0L && (joy & 1L) != 0L)
								{
									moveDir = 5;
									if (onIce)
									{
										moveDir = ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((joy & 128L) != 0L && (joy & 8L) != 0L)
								{
									moveDir = 6;
									if (onIce)
									{
										moveDir = ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((joy & 64L) != 0L && (joy & 1L) != 0L)
								{
									moveDir = 4;
									if (onIce)
									{
										moveDir = ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((joy & 64L) != 0L && (joy & 8L) != 0L)
								{
									moveDir = 7;
									if (onIce)
									{
										moveDir = ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((newKeys & 128L) != 0L)
								{
									moveDir = 2;
								}
								else if ((newKeys & 64L) != 0L)
								{
									moveDir = 0;
								}
								else if ((newKeys & 1L) != 0L)
								{
									moveDir = 1;
								}
								else if ((newKeys & 8L) != 0L)
								{
									moveDir = 3;
								}
								// Counts moving frames and arms a one-frame wait. The first idle
								// frame clears the wait, and the second one saves once in mode 3
								// unless scr_hensu[422] is set.
								if (moveDir == -1)
								{
									if (game_q_save_wait > 0L)
									{
										game_q_save_wait--;
									}
									else if (game_q_save_flg > 0L && app.scr_hensu[422] == 0)
									{
										game_q_save_flg = 0L;
										game_save(app, now_get_game_time(app), 3);
									}
								}
								else
								{
									game_q_save_flg++;
									game_q_save_wait = 1L;
								}
							}
							if (moveDir == -1)
							{
								// Falls back to key_vect_get on the raw keys. The keys and vector
								// are stored so the next frame can detect new presses.
								moveDir = key_vect_get(app.joy);
							}
							app.mov_joy_old = (int)app.joy;
							app.mov_vec = moveDir;
						}
						if (moveDir == -1 && app.sys_save[51] != 0)
						{
							// Auto-walk keeps going in jidou_muki when no key gives a direction.
							moveDir = app.jidou_muki;
						}
						if (moveDir >= 0)
						{
							if (app.scr_flg[16] != 0)
							{
								app.movKey = 1;
							}
							app.ply_srp_flg = 0;
							if (app.ply_fal_flg == 2)
							{
								// While falling in state 2, diagonals fold to 0..3 by subtracting
								// 4, so 6 becomes 2. Code 46 or an entry flag cancels the step in
								// both cases.
								if (moveDir > 3)
								{
									moveDir -= 4;
								}
								if (app.scr_hensu[254] == 46 || app.ply_ent_flg != 0)
								{
									moveDir = -1;
								}
							}
							else if (app.scr_hensu[254] == 46 || app.ply_ent_flg != 0)
							{
								moveDir = -1;
							}
							else if (app.gchr_move_muki[app.plyIdx] != moveDir)
							{
								// A change of direction sets the facing: diagonals 4 and 7 face 0,
								// and 5 and 6 face 2. With player_old_mov 0 this frame only turns,
								// cancelling the step and movKey.
								int faceDir = moveDir;
								if (moveDir > 3)
								{
									switch (moveDir)
									{
									case 4:
									case 7:
										faceDir = 0;
										break;
									case 5:
									case 6:
										faceDir = 2;
										break;
									}
								}
								app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)moveDir;
								app.gchr_muki[app.plyIdx] = (sbyte)faceDir;
								if (player_old_mov == 0)
								{
									moveDir = -1;
									app.movKey = 0;
								}
							}
							if (app.sys_save[51] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
							{
								// Stores the direction for auto-walk when there is no touch
								// target. After a turn-only frame this is -1.
								app.jidou_muki = (sbyte)moveDir;
							}
						}
						else
						{
							if (app.movKey == 1 || (slipFlag != 0 && app.ply_srp_cnt > 0) || pushFlag != 0)
							{
								// A scripted move keeps stepping along the facing at one step per
								// frame. mov_srp_chk's return replaces both step and moveSpeed,
								// and bits 64 and 128 are set.
								app.gchr_flg[app.plyIdx] |= 192;
								slideMoved = 1;
								if (slipFlag != 0)
								{
									moveSpeed = 60 / cel_move_cnt;
									moveDir = app.gchr_move_muki[app.plyIdx];
									moveSpeed *= 2;
									if (app.gchr_move_muki[app.plyIdx] <= 3)
									{
										int faceDir = (sbyte)(app.gchr_move_muki[app.plyIdx] + 2 & 3);
										if (app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] && app.gchr_muki[app.plyIdx] != faceDir)
										{
											app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
										}
									}
								}
								else
								{
									moveDir = app.gchr_muki[app.plyIdx];
									moveSpeed = 60 / cel_move_cnt;
								}
								step = mov_srp_chk(app, app.plyIdx, moveSpeed, (slipFlag != 0) ? 0 : 1);
								moveSpeed = step;
							}
							app.gchr_stp_cnt[app.plyIdx] = 0;
							app.ply_jmp_cnt = 0;
						}
						// scr_hensu[404] mirrors the facing every frame that movement is handled.
						app.scr_hensu[404] = app.gchr_muki[app.plyIdx];
						if (moveDir >= 0)
						{
							app.player_walk_end_flg = 1;
							if (app.ply_fal_flg == 0 && slipFlag == 0)
							{
								// Position correction runs before the move only when not falling.
								ply_pos_correct(app, app.plyIdx, moveSpeed);
							}
							int startX = app.gchr_x[app.plyIdx];
							int startY = app.gchr_y[app.plyIdx];
							app.move_add_muki = (sbyte)moveDir;
							int moveRet = gctrl_gchr_move(app, app.plyIdx, (sbyte)moveDir, (short)step, 0, moveSpeed, 1);
							if (moveRet == 0)
							{
								// A zero return without any change in position calls spc_key_set
								// mode 4 and counts stalled frames. The fourth one calls
								// chr_height_set once, and any real movement resets the count.
								if (app.gchr_x[app.plyIdx] == startX && app.gchr_y[app.plyIdx] == startY)
								{
									spc_key_set(app, 0L, 0, 4);
									if (cntPlayMoveStop < 4)
									{
										cntPlayMoveStop++;
										if (cntPlayMoveStop == 4)
										{
											chr_height_set(app, app.plyIdx);
										}
									}
								}
								else
								{
									cntPlayMoveStop = 0;
								}
								if (app.gchr_x[app.plyIdx] != startX)
								{
									// Horizontal movement records the direction plus 1 in
									// map_top_obj_wind_flg.
									app.map_top_obj_wind_flg = (sbyte)(moveDir + 1);
								}
								// In touch mode 1, more than 5 consecutive stalled frames (that
								// is, the sixth) drop the touch target.
								if (app.sys_save[28] == 1 && app.gchr_x[app.plyIdx] == startX && app.gchr_y[app.plyIdx] == startY)
								{
									app.ply_next_move_not_cnt++;
									if (app.ply_next_move_not_cnt > 5)
									{
										ply_next_pos_init(app);
										app.ply_next_move_not_cnt = 0;
									}
								}
								else
								{
									app.ply_next_move_not_cnt = 0;
								}
								if (app.scr_move_flg == 0)
								{
									if (app.ply_fal_flg != 2 || app.ply_act_flg == 11)
									{
										// Probe of the cell ahead. The member is placed at its
										// object position and given 2 steps of speed, or 3 for
										// directions 6 and 7, and talk_chk mode 99 returns the
										// attribute there. With step 15 that is 30 or 45. The
										// speed is restored afterwards.
										int savedSpd = app.gchr_spd[app.plyIdx];
										int movedX = app.gchr_x[app.plyIdx];
										app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
										int movedY = app.gchr_y[app.plyIdx];
										app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
										int probeSpd;
										int probeDir = moveDir;
										switch (app.move_add_muki)
										{
										case 6:
										case 7:
											probeSpd = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 3);
											break;
										default:
											probeSpd = app.gchr_spd[app.plyIdx] = (short)(60 / cel_move_cnt * 2);
											break;
										}
										int hitAtr = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)probeDir, 99);
										app.gchr_spd[app.plyIdx] = (short)savedSpd;
										if (hitAtr >= 0)
										{
											// A blocking attribute pushes the member back to where
											// it started this frame. The number of pushes before a
											// forced step is set next.
											if (app.atrWlk[3] > 0 && hitAtr <= app.atrWlk[3])
											{
												// Limit: 1 while now_mov_flg is set, otherwise 6 or
												// 7, plus 10 with an active special key, then
												// doubled. Not moving, with the japan flag and no
												// key, gives 12: the counter reaches 12 over twelve
												// blocked frames, and the thirteenth forces the
												// step.
												int waitLimit;
												if (app.now_mov_flg > 0)
												{
													if (japan)
													{
														waitLimit = 1;
													}
													else
													{
														waitLimit = 1;
													}
												}
												else if (japan)
												{
													waitLimit = 6;
												}
												else
												{
													waitLimit = 7;
												}
												if (spc_key_info(app) != 0)
												{
													waitLimit += 10;
												}
												app.gchr_x[app.plyIdx] = (short)startX;
												app.gchr_y[app.plyIdx] = (short)startY;
												app.ply_fmov_x[app.plyIdx] = startX * 65536;
												app.ply_fmov_y[app.plyIdx] = startY * 65536;
												waitLimit *= 2;
												if (app.ply_hit_mv_cnt < waitLimit)
												{
													app.ply_hit_mv_cnt++;
													// After 12 blocked frames, a 1-in-16 roll of srnd
													// ticks the special key, and otherwise one does
													// after 6. Either way, if the key has ended, the
													// counter drops by 10, down to no less than 0.
													if (app.ply_hit_mv_cnt > 12 && (srnd(app) & 15) == 0)
													{
														if (spc_key_info(app) != 0)
														{
															spc_key_set(app, 0L, 0, 4);
															if (spc_key_info(app) == 0)
															{
																app.ply_hit_mv_cnt -= 10;
															}
															if (app.ply_hit_mv_cnt < 0)
															{
																app.ply_hit_mv_cnt = 0;
															}
														}
													}
													else if (app.ply_hit_mv_cnt > 6 && spc_key_info(app) != 0)
													{
														spc_key_chk(app);
														if (spc_key_info(app) == 0)
														{
															app.ply_hit_mv_cnt -= 10;
														}
														if (app.ply_hit_mv_cnt < 0)
														{
															app.ply_hit_mv_cnt = 0;
														}
													}
													app.gchr_object_x[app.plyIdx] = (short)startX;
													app.gchr_object_y[app.plyIdx] = (short)startY;
												}
												else
												{
													app.gchr_object_x[app.plyIdx] = (short)startX;
													app.gchr_object_y[app.plyIdx] = (short)startY;
													// The forced step runs with move_masu_flg
													// temporarily 1, at twice the probe speed and
													// step-sized frames, then restores the flag and
													// resets the counter.
													int move_masu_flg = app.move_masu_flg;
													app.move_masu_flg = 1;
													moveRet = gctrl_gchr_move(app, app.plyIdx, (sbyte)probeDir, (short)(probeSpd * 2), 0, 60 / cel_move_cnt, 1);
													app.move_masu_flg = move_masu_flg;
													app.ply_hit_mv_cnt = 0;
												}
											}
											else if (app.atrWlk[5] > 0 && hitAtr <= app.atrWlk[5])
											{
												// At or below atrWlk[5], a special key is started
												// for the held directions, lasting 120
												// / step frames. This is skipped when one is already
												// on or spike_chk reports true.
												if (app.spc_key_on == 0 && !spike_chk(app))
												{
													spc_key_set(app, app.joy & DEF_KEY_MOVE, 120 / (60 / cel_move_cnt), 1);
												}
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)movedX;
												app.gchr_y[app.plyIdx] = (short)movedY;
											}
											else
											{
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)movedX;
												app.gchr_y[app.plyIdx] = (short)movedY;
											}
										}
										else
										{
											// Nothing blocking ahead: the moved position is kept
											// and mini_map_wait is set to 16.
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[app.plyIdx] = (short)movedX;
											app.gchr_y[app.plyIdx] = (short)movedY;
											app.mini_map_wait = 16;
										}
									}
									else
									{
										app.ply_hit_mv_cnt = 0;
									}
								}
								else
								{
									app.ply_hit_mv_cnt = 0;
									// During a script move, only actual movement sets
									// mini_map_wait.
									if (app.gchr_x[app.plyIdx] != startX || app.gchr_y[app.plyIdx] != startY)
									{
										app.mini_map_wait = 16;
									}
								}
							}
							else
							{
								app.ply_hit_mv_cnt = 0;
							}
							// When bits 2 and 128 are set, the sub member takes the same step as
							// the player.
							if ((app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
							{
								gctrl_gchr_move(app, app.ply_sub_num, (sbyte)moveDir, (short)step, 0, moveSpeed, 1);
							}
						}
						else
						{
							cntPlayMoveStop = 0;
						}
						// Member 0 counts the skill button down only while ply_nor_skill is 0.
						// Other members count down whenever it is nonzero.
						if ((app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0) || (app.ply_nor_skill_button != 0 && app.plyIdx != 0))
						{
							if (app.ply_nor_skill_button > 0)
							{
								app.ply_nor_skill_button--;
							}
						}
					}
				}
			}
			app.magTrg = 0;
			// The damage floor check is armed only when no script or message is running and the
			// member stands exactly on its object position.
			if (app.scr_hensu[465] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
			{
				app.dmg_yuka_chk = 2;
			}
			// When not split (bits 2 and 4 clear), the sub member's bits 64 and 128 are cleared.
			// They are set again if the other of slots 0 and 1 has bit 8 set, copying its facing,
			// or while sliding or pushing. With ply_sub_num 1, the other slot is 0.
			if ((app.scr_hensu[4084] & 6) == 0)
			{
				app.gchr_flg[app.ply_sub_num] &= -193;
				int subIdx = app.ply_sub_num & 1;
				int otherIdx = subIdx + 1 & 1;
				if ((app.gchr_flg[otherIdx] & 8L) != 0L)
				{
					app.gchr_flg[subIdx] |= 192;
					app.gchr_muki[subIdx] = app.gchr_muki[otherIdx];
				}
				if (app.ply_srp_cnt > 0 || pushFlag != 0)
				{
					app.gchr_flg[app.ply_sub_num] |= 192;
				}
			}
		}
		else
		{
			// This branch runs when think is busy or HP is 0. Outside town, select after a
			// finished step queues magTrg.
			if (inTown == 0 && app.player_walk_end_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				app.magTrg = 1;
			}
			// chr_ind_spd was zeroed at the start of the frame, so only calls made this frame can
			// request this sub-member move.
			if (app.chr_ind_spd != 0)
			{
				gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
			}
			if (app.scr_flg[37] != 0)
			{
				ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
			}
		}
		// Slide frames are consumed only when a slide step actually ran.
		if (slideMoved != 0 && app.ply_srp_cnt > 0)
		{
			app.ply_srp_cnt--;
		}
		// Damage floors are sampled at four points around the sprite: x offsets 0 and 29,
		// and y offsets 0 and 20 from the base point. The first matching point wins, and
		// its 60-unit cell is remembered.
		if (app.dmg_yuka_chk != 0)
		{
			int onDamage = 0;
			int cellX = 0;
			int cellY = 0;
			int pngIdx = gctrl_map_png_idx_get(app);
			int ptnNo = -1;
			// Each map image row gives the low and high damage pattern numbers in columns 0 and 1
			// and the layer in column 2. A -1 in column 0 means no damage tiles. Example: at x
			// 120, y 60 the points are (135, 95), (164, 95), (135, 115), (164, 115), and all four
			// lie in cell (2, 1).
			if (map_dmg_ptn_tbl[pngIdx, 0] != -1)
			{
				for (int corner = 0; corner < 4; corner++)
				{
					ptnNo = map_ptn_no_get(app, app.gchr_x[app.plyIdx] + 30 - 15 + corner % 2 * 29, app.gchr_y[app.plyIdx] + 50 - 15 + corner / 2 * 20, map_dmg_ptn_tbl[pngIdx, 2]);
					if (ptnNo >= map_dmg_ptn_tbl[pngIdx, 0] && ptnNo <= map_dmg_ptn_tbl[pngIdx, 1])
					{
						onDamage = 1;
						cellX = (app.gchr_x[app.plyIdx] + 30 - 15 + corner % 2 * 29) / 60;
						cellY = (app.gchr_y[app.plyIdx] + 50 - 15 + corner / 2 * 20) / 60;
						break;
					}
				}
			}
			if (onDamage != 0)
			{
				// The first contact damages the party by 15 and remembers the pattern and cell
				// only if party_dmg reports a hit. While any sample point stays in that cell there
				// is no more damage. Reaching a different damage cell clears the memory, so damage
				// applies once per cell entered.
				if (app.yuka_dam_ptn == -1)
				{
					if (party_dmg(app, -1, 15) != 0)
					{
						snd_req_sub(app, 15, 1);
						efe_set(app, 1, 1, 1, 2, 0);
						app.yuka_dam_ptn = (short)ptnNo;
						app.yuka_dam_posx = (short)cellX;
						app.yuka_dam_posy = (short)cellY;
					}
				}
				else
				{
					onDamage = 0;
					for (int corner = 0; corner < 4; corner++)
					{
						if (app.yuka_dam_posx == (app.gchr_x[app.plyIdx] + 30 - 15 + corner % 2 * 29) / 60 && app.yuka_dam_posy == (app.gchr_y[app.plyIdx] + 50 - 15 + corner / 2 * 20) / 60)
						{
							onDamage = 1;
							break;
						}
					}
					if (onDamage == 0)
					{
						app.yuka_dam_posx = -1;
						app.yuka_dam_posy = -1;
						app.yuka_dam_ptn = -1;
					}
				}
			}
			else
			{
				// Leaving damage tiles entirely clears the memory.
				app.yuka_dam_ptn = -1;
				app.yuka_dam_posx = -1;
				app.yuka_dam_posy = -1;
			}
			// Cleared after the check, so the check must be armed again on a later frame.
			app.dmg_yuka_chk = 0;
		}
		return result;
	}
}
