/*
 * Keeps a fixed table of 200 effect request slots, split between shared_data arrays and this
 * class's arrays, where efe_no -1 marks a slot free. The effect_request entry points queue an
 * effect: numbers of 5100 and up expand through anime_link_tbl into several efe_req calls, and
 * smaller ones fill one slot. Each frame draw_req_effect counts a slot's wait down, then spawns
 * the particle through efe_particle_set_sub with the acting-player context captured at request
 * time, and marks the slot spawned. The slot stays occupied until efe_control frees it, which
 * depends on the req_efe_idx and req_efe_idx2 counters that the request paths raise and lower. The
 * rest wraps 2D drawing, which doubles coordinates when draw_pos_bai_flg is set and adds the
 * sys_2d_ofs offset, and adds sound gated by sys_save flags, file reading and an xorshift-style
 * random generator with per-slot state.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Returns one slot to its free state. It leaves mk_wait, flg, the two target vectors and the
	/// kp_ snapshots untouched, and efe_req overwrites all of those when it fills the slot.
	/// </summary>
	private void efe_init(int buff_no)
	{
		shared_data.efe_buff_data_efe_no[buff_no] = -1;
		shared_data.efe_buff_data_x[buff_no] = 0;
		shared_data.efe_buff_data_y[buff_no] = 0;
		shared_data.efe_buff_data_z[buff_no] = 0;
		this.efe_buff_data_mode[buff_no] = 0;
		this.efe_buff_data_act_mode[buff_no] = 0;
		this.efe_buff_data_efe_file_no[buff_no] = -1;
		this.efe_buff_data_size[buff_no] = 1f;
	}

	/// <summary>
	/// Frees every slot and zeroes the request count and scan start. It does not touch req_efe_idx,
	/// req_efe_idx2 or the one_draw table.
	/// </summary>
	private void efe_all_reset(int bmp_st, int cut_st)
	{
		for (int i = 0; i < 200; i++)
		{
			this.efe_init(i);
		}
		shared_data.effect_req_cnt = 0;
		shared_data.efe_req_idx_start = 0;
	}

	private void effect_req_cnt_reset()
	{
		shared_data.effect_req_cnt = 0;
	}

	/// <summary>
	/// Fills the first free slot found from efe_req_idx_start upward and returns its index, or -1
	/// when no free slot lies in that range. Coordinates are integers in hundredths of a unit,
	/// since draw_req_effect divides them by 100. The casts to short and sbyte wrap values that do
	/// not fit.
	/// </summary>
	private int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2)
	{
		int num = shared_data.efe_req_idx_start;
		// The start hint is zeroed at once, so a nonzero start applies to this call only.
		// ani_link_req puts it back before each of its own calls.
		shared_data.efe_req_idx_start = 0;
		// Slots below the start index are never examined. With a start of 150 and slots 150 to 199
		// all taken, the call returns -1 even if lower slots are free.
		for (int i = num; i < 200; i++)
		{
			if (shared_data.efe_buff_data_efe_no[i] == -1)
			{
				this.efe_init(i);
				shared_data.efe_buff_data_efe_no[i] = (short)efe_no;
				shared_data.efe_buff_data_x[i] = (short)x;
				shared_data.efe_buff_data_y[i] = (short)y;
				shared_data.efe_buff_data_z[i] = (short)z;
				this.efe_buff_data_mode[i] = (sbyte)mode;
				this.efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				this.efe_buff_data_mk_wait[i] = (short)wait;
				this.efe_buff_hatudou_pos[i] = tag;
				this.efe_buff_target_pos[i] = tag2;
				this.efe_buff_data_size[i] = size;
				this.efe_buff_data_act_mode[i] = (sbyte)pal;
				shared_data.efe_buff_data_flg[i] = 0;
				shared_data.effect_req_cnt++;
				// Snapshots the current acting-player context into the slot. draw_req_effect swaps
				// it back in when a delayed effect finally spawns, because the live fields may
				// describe another actor by then.
				this.kp_now_act_ply_obj_idx[i] = this.now_act_ply_obj_idx;
				this.kp_now_act_ply_obj[i] = this.now_act_ply_obj;
				this.kp_now_ply_motion_name[i] = this.now_ply_motion_name;
				this.kp_now_act_ply_pos[i] = this.now_act_ply_pos;
				this.kp_now_act_ply_scale[i] = this.now_act_ply_scale;
				// Only numbers below 5000 raise req_efe_idx, which efe_control and draw_req_effect
				// read to decide whether effects are still running.
				if (efe_no < 5000)
				{
					this.req_efe_idx++;
				}
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A buff_no of -1, as returned by a failed efe_req, is ignored. The request count stops at 0
	/// and never goes negative.
	/// </summary>
	private void efe_kill(int buff_no)
	{
		if (buff_no != -1)
		{
			this.efe_init(buff_no);
			if (shared_data.effect_req_cnt > 0)
			{
				shared_data.effect_req_cnt--;
			}
		}
	}

	/// <summary>
	/// When req_efe_idx is still positive, occupied slots only raise now_effect_draw_flg. Otherwise
	/// the outcome is uniform across the pass. If req_efe_idx2 is positive, every occupied slot is
	/// kept and battle_efe_idx is set to -1. If not, every occupied slot is killed, because neither
	/// counter changes in a way that switches branch partway through the loop.
	/// </summary>
	private void efe_control()
	{
		shared_data.now_effect_draw_flg = 0;
		shared_data.efe_chr_draw_flg = 0;
		for (int i = 0; i < 200; i++)
		{
			if (shared_data.efe_buff_data_efe_no[i] != -1)
			{
				if (this.req_efe_idx <= 0)
				{
					if (this.req_efe_idx2 > 0)
					{
						Glb.Wk.game_system.gameLibWork.battle_efe_idx = -1;
					}
					else
					{
						this.efe_kill(i);
						this.req_efe_idx2 = 0;
					}
					this.req_efe_idx = 0;
				}
				else
				{
					shared_data.now_effect_draw_flg = 1;
				}
			}
		}
	}

	/// <summary>
	/// Makes a request that efe_control keeps alive. Example: for efe_no 100, efe_req raises
	/// req_efe_idx to 1, this lowers it back to 0, and req_efe_idx2 becomes 1. efe_control then
	/// takes the branch that keeps the slot instead of killing it.
	/// </summary>
	private int effect_request2(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
	{
		int result = this.effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2, 0);
		this.req_efe_idx--;
		this.req_efe_idx2++;
		return result;
	}

	private int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2, int a_tag = 0)
	{
		return this.effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2, a_tag);
	}

	/// <summary>
	/// Shared path for both request variants. It may replace the position, resets the effect camera
	/// fields and effect_data_num, then routes by number. Its return value is a slot index or -1.
	/// </summary>
	private int effect_request_sub(int efe_no, int x, int y, int z, int mode, int wait, float size, int act_mode, Vector3 tag, Vector3 tag2, int a_tag)
	{
		// When efe_pos_hosei_chk returns nonzero for target mode-1, the caller's x, y and z are
		// discarded in favour of gameLibWork.efe_pos.
		if (Glb.Wk.game_system.efe_pos_hosei_chk(this.gameLibWork, mode - 1, efe_no) != 0)
		{
			x = this.gameLibWork.efe_pos[0];
			y = this.gameLibWork.efe_pos[1];
			z = this.gameLibWork.efe_pos[2];
		}
		this.gameLibWork.efe_cam_idx = -1;
		this.gameLibWork.efe_cam_time = 2;
		this.efe_cam_idx_off_flg = false;
		shared_data.effect_data_num = 0;
		// Numbers from 5100 up are linked animations that can queue several slots. Lower numbers
		// queue exactly one slot with file number 0 and pal 0.
		if (efe_no >= 5100)
		{
			return this.ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2, a_tag);
		}
		shared_data.effect_data_num++;
		return this.efe_req(0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2);
	}

	/// <summary>
	/// The live acting-player fields are saved here because spawning overwrites them with each
	/// slot's snapshot.
	/// </summary>
	private void draw_req_effect(int mode, int z_mode)
	{
		byte b = this.now_act_ply_obj_idx;
		GameObject obj = this.now_act_ply_obj;
		string text = this.now_ply_motion_name;
		Vector3 b2 = this.now_act_ply_pos;
		// Occlusion culling on the game camera stays off while either request counter is nonzero.
		if (this.req_efe_idx != 0 || this.req_efe_idx2 != 0)
		{
			this.gcam.GetComponent<Camera>().useOcclusionCulling = false;
		}
		else
		{
			this.gcam.GetComponent<Camera>().useOcclusionCulling = true;
		}
		this.gameLibWork.efe_req_wait_chk = false;
		for (int i = 0; i < 200; i++)
		{
			// A slot whose file number is already -1 has been spawned and is skipped, although it
			// stays occupied until efe_kill frees it.
			if (shared_data.efe_buff_data_efe_no[i] != -1 && this.efe_buff_data_efe_file_no[i] != -1)
			{
				// A slot spawns once its wait is at most 0. A negative wait, as stored by
				// ani_link_req, spawns at once and is passed on as a particle delay in seconds, so
				// -130 becomes 1.3.
				if (this.efe_buff_data_mk_wait[i] <= 0)
				{
					this.now_act_ply_obj_idx = this.kp_now_act_ply_obj_idx[i];
					this.now_act_ply_obj = this.kp_now_act_ply_obj[i];
					this.now_ply_motion_name = this.kp_now_ply_motion_name[i];
					this.now_act_ply_pos = this.kp_now_act_ply_pos[i];
					this.now_act_ply_scale = this.kp_now_act_ply_scale[i];
					// A nonzero act_mode, the pal argument of efe_req, takes the alternate *2
					// player context instead of the snapshot. Scale has no alternate and keeps the
					// snapshot value.
					if (this.efe_buff_data_act_mode[i] != 0)
					{
						this.now_act_ply_obj_idx = this.now_act_ply_obj_idx2;
						this.now_act_ply_obj = this.now_act_ply_obj2;
						this.now_ply_motion_name = this.now_ply_motion_name2;
						this.now_act_ply_pos = this.now_act_ply_pos2;
					}
					bool flag = true;
					// mo_flg goes false while the targeted battler, mode-1, still has a nonzero
					// btl_req_wait_time.
					if (this.efe_buff_data_mode[i] > 0 && this.gameLibWork.btl_req_wait_time[(int)this.efe_buff_data_mode[i] - 1] != 0)
					{
						flag = false;
					}
					// For a nonzero mode whose target index is below btl_ply_max, the effect is
					// mirrored (rotation 0, x_vec -1), unless efe_non_hanten_chk lists its number.
					// All other cases use rotation 180 and x_vec 1.
					if ((int)this.efe_buff_data_mode[i] - 1 < this.gameLibWork.btl_ply_max && this.efe_buff_data_mode[i] != 0 && this.efe_non_hanten_chk((int)shared_data.efe_buff_data_efe_no[i]) == 0)
					{
						this.efe_particle_set_sub((int)shared_data.efe_buff_data_efe_no[i], (float)((int)shared_data.efe_buff_data_x[i]) / 100f, (float)((int)shared_data.efe_buff_data_y[i]) / 100f, (float)((int)shared_data.efe_buff_data_z[i]) / 100f, 0f, -1f, this.efe_buff_data_size[i], (float)((int)this.efe_buff_data_mk_wait[i]) / -100f, this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], string.Empty, (int)this.efe_buff_data_mode[i], flag);
					}
					else
					{
						this.efe_particle_set_sub((int)shared_data.efe_buff_data_efe_no[i], (float)((int)shared_data.efe_buff_data_x[i]) / 100f, (float)((int)shared_data.efe_buff_data_y[i]) / 100f, (float)((int)shared_data.efe_buff_data_z[i]) / 100f, 180f, 1f, this.efe_buff_data_size[i], (float)((int)this.efe_buff_data_mk_wait[i]) / -100f, this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], string.Empty, (int)this.efe_buff_data_mode[i], flag);
					}
					if (this.efe_buff_data_act_mode[i] != 0)
					{
						this.now_act_ply_obj_idx = b;
						this.now_act_ply_obj = obj;
						this.now_ply_motion_name = text;
						this.now_act_ply_pos = b2;
					}
					// Setting the file number to -1 marks the slot spawned, so later frames do not
					// spawn it again.
					this.efe_buff_data_efe_file_no[i] = -1;
				}
				else
				{
					// The countdown is scaled by ply_speed and truncated to short. With a wait of
					// 10 and ply_speed 2 it becomes 8. efe_req_wait_chk reports that at least one
					// slot is still waiting.
					this.efe_buff_data_mk_wait[i] -= (short)(1f * this.ply_speed);
					if (this.efe_buff_data_mk_wait[i] <= 0)
					{
						this.efe_buff_data_mk_wait[i] = 0;
					}
					this.gameLibWork.efe_req_wait_chk = true;
				}
			}
		}
		shared_data.draw_counter = 0;
	}

	/// <summary>
	/// Returns 1 when efe_no is in the fixed four-entry list and 0 otherwise. A listed effect
	/// always takes the unmirrored branch in draw_req_effect.
	/// </summary>
	private int efe_non_hanten_chk(int efe_no)
	{
		int[] array = new int[]
		{
			442,
			85,
			86,
			703
		};
		int result = 0;
		int i = 0;
		int num = array.Length;
		while (i < num)
		{
			if (array[i] == efe_no)
			{
				result = 1;
				break;
			}
			i++;
		}
		return result;
	}

	private void effect_work_init()
	{
		this.efe_all_reset(0, 0);
	}

	/// <summary>
	/// Stores the (effect, wait) pair in the first free pair of entries. When all 17 pairs
	/// are taken, the request is dropped.
	/// </summary>
	private void one_draw_efe_no_set(int no, int wait)
	{
		for (int i = 0; i < 17; i++)
		{
			if (shared_data.one_draw_efe_idx[i * 2] == -1)
			{
				shared_data.one_draw_efe_idx[i * 2] = (short)no;
				shared_data.one_draw_efe_idx[i * 2 + 1] = (short)wait;
				break;
			}
		}
	}

	/// <summary>
	/// Returns 1 only when the exact (effect, wait) pair is already stored. The same effect with a
	/// different wait does not match.
	/// </summary>
	private int one_draw_efe_chk(int no, int wait)
	{
		int result = 0;
		for (int i = 0; i < 17; i++)
		{
			if ((int)shared_data.one_draw_efe_idx[i * 2] == no && (int)shared_data.one_draw_efe_idx[i * 2 + 1] == wait)
			{
				result = 1;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// tag is a 1-based battler index, and 0 leaves epos unchanged. The first mov_efe_tbl row whose
	/// column 0 equals efe_idx picks a rule from column 1. A rule value other than 0 to 4, or no
	/// matching row, leaves epos as the caller set it. Results are in hundredths, like efe_req
	/// coordinates.
	/// </summary>
	private void pos_mov_efe_chk(int efe_idx, int tag, int[] epos)
	{
		if (tag > 0)
		{
			tag--;
			int num = this.mov_efe_tbl.Length;
			for (int i = 0; i < num; i++)
			{
				if (this.mov_efe_tbl[i][0] == efe_idx)
				{
					if (this.mov_efe_tbl[i][1] == 0)
					{
						if (tag >= this.gameLibWork.btl_ply_max)
						{
							// Rule 0 snaps a non-player target to the first row of its group of
							// three. With an area of 10, (10-6)/3 is 1, so row 3 is used. For a
							// player target only y and z are zeroed and x is kept.
							int num2 = (int)((this.gameLibWork.btl_chr_area[tag] - 6) / 3);
							num2 *= 3;
							epos[0] = (int)(this.btl_mon_pos_dat[num2, 0] * 100f);
							epos[1] = (int)(this.btl_mon_pos_dat[num2, 1] * 100f);
							epos[2] = (int)(this.btl_mon_pos_dat[num2, 2] * 100f);
						}
						else
						{
							epos[1] = 0;
							epos[2] = 0;
						}
					}
					else
					{
						if (this.mov_efe_tbl[i][1] == 1)
						{
							if (tag >= this.gameLibWork.btl_ply_max)
							{
								// Rule 1 takes the position within the group. With an area of 10,
								// (10-6)%3 gives row 1. Player targets use their own
								// btl_chr_pos_dat row.
								int num3 = (int)((this.gameLibWork.btl_chr_area[tag] - 6) % 3);
								epos[0] = (int)(this.btl_mon_pos_dat[num3, 0] * 100f);
								epos[1] = (int)(this.btl_mon_pos_dat[num3, 1] * 100f);
								epos[2] = (int)(this.btl_mon_pos_dat[num3, 2] * 100f);
							}
							else
							{
								epos[0] = (int)(this.gameLibWork.btl_chr_pos_dat[tag, 0] * 100f);
								epos[1] = (int)(this.gameLibWork.btl_chr_pos_dat[tag, 1] * 100f);
								epos[2] = (int)(this.gameLibWork.btl_chr_pos_dat[tag, 2] * 100f);
							}
						}
						else
						{
							if (this.mov_efe_tbl[i][1] == 2)
							{
								epos[0] = -530;
								epos[1] = 0;
								epos[2] = 0;
							}
							else
							{
								// Rules 3 and 4 are mirror images: each picks one of two fixed x
								// values by side, with the sides swapped.
								if (this.mov_efe_tbl[i][1] == 3)
								{
									if (tag < this.gameLibWork.btl_ply_max)
									{
										epos[0] = -770;
										epos[1] = 0;
										epos[2] = 0;
									}
									else
									{
										epos[0] = -350;
										epos[1] = 0;
										epos[2] = 0;
									}
								}
								else
								{
									if (this.mov_efe_tbl[i][1] == 4)
									{
										if (tag >= this.gameLibWork.btl_ply_max)
										{
											epos[0] = -770;
											epos[1] = 0;
											epos[2] = 0;
										}
										else
										{
											epos[0] = -350;
											epos[1] = 0;
											epos[2] = 0;
										}
									}
								}
							}
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// anime_link_tbl row ani_no-5100 holds (effect, wait) pairs that end where the effect entry is
	/// -1. A negative effect entry is played once: it is recorded in the one_draw table, and later
	/// identical pairs are skipped. Returns the result of the last efe_req made, or -1 if none was
	/// made.
	/// </summary>
	private int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2, int a_tag)
	{
		int num = -1;
		int num2 = mode;
		int[] epos = new int[3];
		ani_no -= 5100;
		// The caller's start hint is captured once and restored after every entry, because each
		// efe_req call zeroes it.
		int num3 = shared_data.efe_req_idx_start;
		for (int i = 0; this.anime_link_tbl[ani_no][i * 2] != -1; i++)
		{
			int num4 = (int)this.anime_link_tbl[ani_no][i * 2];
			if (num4 < 0)
			{
				num4 *= -1;
			}
			if (this.one_draw_efe_chk(num4, (int)this.anime_link_tbl[ani_no][i * 2 + 1]) == 0)
			{
				if (this.anime_link_tbl[ani_no][i * 2] < 0)
				{
					this.one_draw_efe_no_set(num4, (int)this.anime_link_tbl[ani_no][i * 2 + 1]);
					this.gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}
				// Each entry begins again from the caller's mode and position, so one entry's
				// adjustment does not carry into the next.
				mode = num2;
				epos[0] = x;
				epos[1] = y;
				epos[2] = z;
				// A nonzero a_tag overrides mode as the battler used for position adjustment. The
				// request itself still uses mode.
				if (a_tag == 0)
				{
					this.pos_mov_efe_chk(num4, mode, epos);
				}
				else
				{
					this.pos_mov_efe_chk(num4, a_tag, epos);
				}
				// Entries of 8192 and up carry a flag: 8192 is subtracted, and the effect is
				// skipped when mode-1 is the battler at the head of btl_act_que_tbl. Negative
				// entries never reach this branch.
				if ((int)this.anime_link_tbl[ani_no][i * 2] >= 8192)
				{
					num4 = (int)this.anime_link_tbl[ani_no][i * 2] - 8192;
					if (mode - 1 != (int)this.gameLibWork.btl_act_que_tbl[0])
					{
						num = this.efe_req(0, num4, epos[0], epos[1], epos[2], mode, ((int)this.anime_link_tbl[ani_no][1 + i * 2] + wait * 100 / 60) * -1, 0, size, tag, tag2);
					}
				}
				else
				{
					// A negative table wait becomes a positive frame countdown plus the caller's
					// wait: -20 and wait 5 give 25. A nonnegative wait is converted and stored
					// negative, so the effect spawns at once with a delay. With 30 and wait 60,
					// 60*100/60 is 50 in integer division, so -80 is stored.
					if (this.anime_link_tbl[ani_no][1 + i * 2] < 0)
					{
						num = this.efe_req(0, num4, epos[0], epos[1], epos[2], mode, (int)this.anime_link_tbl[ani_no][1 + i * 2] * -1 + wait, 0, size, tag, tag2);
					}
					else
					{
						num = this.efe_req(0, num4, epos[0], epos[1], epos[2], mode, ((int)this.anime_link_tbl[ani_no][1 + i * 2] + wait * 100 / 60) * -1, 0, size, tag, tag2);
					}
				}
			}
			shared_data.efe_req_idx_start = (short)num3;
			// Counted for every table entry, including ones skipped by the one_draw check.
			shared_data.effect_data_num++;
		}
		shared_data.efe_req_idx_start = 0;
		return num;
	}

	private void efe_particle_set(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name)
	{
		this.efe_particle_set_sub(no, x, y, z, rot_y, x_vec, size, wait, tag, tag2, par_name, 0, true);
	}

	/// <summary>
	/// Positions are in world units, already divided by 100. For mode above 0 it sets the target
	/// position and object for battler mode-1. For a player, the object index comes through
	/// scr_hensu. A non-player uses index 8 plus its offset past btl_ply_max, so with btl_ply_max 4
	/// and mode 6 it is 9, and the base position becomes x, y, z instead of tag2.
	/// </summary>
	private void efe_particle_set_sub(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg)
	{
		Vector3 base_pos = tag2;
		this.req_efe_delay = wait;
		this.req_efe_size = 1f * size;
		if (mode > 0)
		{
			Glb.Wk.game_system.efe_pos_set(this.gameLibWork, mode - 1, 0);
			this.now_tag_pos = new Vector3((float)this.gameLibWork.efe_pos[0] / 100f, (float)this.gameLibWork.efe_pos[1] / 100f, (float)this.gameLibWork.efe_pos[2] / 100f);
			if (mode - 1 < this.gameLibWork.btl_ply_max)
			{
				this.now_tag_obj = GSYS.cobj_data_obj[(int)this.gameLibWork.scr_hensu[1211 + (int)this.gameLibWork.btl_chr_area[mode - 1]]];
			}
			else
			{
				this.now_tag_obj = GSYS.cobj_data_obj[8 + (mode - 1) - this.gameLibWork.btl_ply_max];
				base_pos.Set(x, y, z);
			}
		}
		// The Particle2 object and its script are looked up by name on every call.
		ParticleScript2 particleScript = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");
		tag.x = tag.x;
		tag.y = tag.y;
		tag.z = tag.z;
		tag2.x = tag2.x;
		tag2.y = tag2.y;
		tag2.z = tag2.z;
		// The resource name pads the number to at least three digits: 7 gives efe/ef007 and 1234
		// gives efe/ef1234.
		particleScript.make_particle2("efe/ef" + string.Format("{0:D3}", no), x, y, z, 1f * size, 1f * size, 1f * size, rot_y, x_vec, tag, tag2, base_pos, this.gameLibWork.sys_save[26] / 100f, par_name, mode, mo_flg);
	}

	private void _setColor(int col)
	{
		this.setColor(col);
	}

	private void _setColor(int col, int a)
	{
		this.setColor(col, a);
	}

	/// <summary>
	/// Draws the whole texture stored at all_img[idx], and draws nothing when that entry is -1. It
	/// uses white vertex colours and the shared sprite_hanten_flg.
	/// </summary>
	private void java__drawImageNum(int idx, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (shared_data.all_img[idx] != -1)
		{
			Color col_tl = new Color(1f, 1f, 1f, 1f);
			this.drawImage(shared_data.all_img[idx], x, y, 0f, 0f, this.tex_getWidth(shared_data.all_img[idx]), this.tex_getHeight(shared_data.all_img[idx]), 1f, 1f, 0f, 0, 0, col_tl, col_tl, col_tl, col_tl, 0, (int)shared_data.sprite_hanten_flg);
		}
	}

	private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
	}

	/// <summary>
	/// Passes the rectangle straight through, with none of the doubling or sys_2d_ofs offset that
	/// _fillRect applies.
	/// </summary>
	private void fillRect(int x1, int y1, int sx, int dankai_sz)
	{
		this.__fillRect(x1, y1, sx, dankai_sz);
	}

	/// <summary>
	/// Uses cos(a) = sin(90 - a), wrapping once into range. Example: 120 becomes -30, then 330, and
	/// sin_get returns -sin90_tbl[30].
	/// </summary>
	private int cos_get(int ang)
	{
		ang = 90 - ang;
		if (ang < 0)
		{
			ang += 360;
		}
		return this.sin_get(ang);
	}

	/// <summary>
	/// The single wrap handles inputs from -360 to 719. Angles above 180 are folded back by 180
	/// with the sign flipped. The quarter table is mirrored for angles 91 to 180 through 180 - ang.
	/// </summary>
	private int sin_get(int ang)
	{
		int num = 1;
		if (ang < 0)
		{
			ang += 360;
		}
		else
		{
			if (ang >= 360)
			{
				ang -= 360;
			}
		}
		if (ang > 180)
		{
			ang -= 180;
			num = -1;
		}
		if (ang <= 90)
		{
			num *= this.sin90_tbl[ang];
		}
		else
		{
			if (ang <= 180)
			{
				num *= this.sin90_tbl[180 - ang];
			}
		}
		return num;
	}

	private void _fillRect(int x, int y, int sx, int sy)
	{
		// A rectangle of exactly (0, 0, 960, 640) is widened to screen_width and screen_height on
		// each axis with a nonzero screen offset, starting at the negated offset. fillRectRGB does
		// the same.
		if (x == 0 && y == 0 && sx == 960 && sy == 640)
		{
			if ((int)this.screen_ofx != 0)
			{
				x = (int)(-(int)this.screen_ofx);
				sx = (int)this.screen_width;
			}
			if ((int)this.screen_ofy != 0)
			{
				y = (int)(-(int)this.screen_ofy);
				sy = (int)this.screen_height;
			}
		}
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this.__fillRect(x, y, sx, sy);
	}

	private void _drawLine(int sx, int sy, int ex, int ey)
	{
		this.drawLine(sx, sy, ex, ey);
	}

	/// <summary>
	/// Reads the whole file, then copies at most data_size bytes into data from sta_idx on. Returns
	/// the number of bytes copied, or -1 when the read reports a length of 0.
	/// </summary>
	private int file_read(string fname, sbyte[] data, int sta_idx, int data_size)
	{
		int num = 0;
		byte[] array = this.sysFile.fread_buff(fname, out num, this.japan);
		if (num == 0)
		{
			return -1;
		}
		if (data_size > num)
		{
			data_size = num;
		}
		Buffer.BlockCopy(array, 0, data, sta_idx, data_size);
		array = null;
		return data_size;
	}

	private int _drawStringWidthCenter(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this._drawStringCenter(str, x, y);
		return 0;
	}

	private void _drawStringWidth(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}

	/// <summary>
	/// draw_pos_bai_flg doubles the destination, and draw_cut_bai_flg separately doubles the source
	/// rectangle. The 2D offset and offwidth/offheight are added only when mode is nonzero.
	/// </summary>
	private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + (int)shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + (int)shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			Color col_tl = new Color(1f, 1f, 1f, 1f);
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, col_tl, col_tl, col_tl, col_tl, 0, 0);
		}
	}

	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + (int)shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + (int)shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			float scale_x = 1f;
			float scale_y = 1f;
			// The scale is computed after the source size may have been doubled, but the target
			// size is not doubled. With szx 32 and dsx 64 the scale is 2, and with
			// draw_cut_bai_flg set it is 1.
			if (szx != dsx || szy != dsy)
			{
				scale_x = (float)dsx / (float)szx;
				scale_y = (float)dsy / (float)szy;
			}
			Color col_tl = new Color(1f, 1f, 1f, 1f);
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, scale_x, scale_y, 0f, 0, 0, col_tl, col_tl, col_tl, col_tl, 0, 0);
		}
	}

	/// <summary>
	/// Rebuilds the RGB from the low 24 bits of color. flg 1 gives an alpha byte of 128 through the
	/// top bit. flg 2 gives alpha 255 with additive blend, by setting alpha_mode for that one call.
	/// Any other flg draws nothing.
	/// </summary>
	private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
	{
		if (flg == 1)
		{
			this.fillRectRGB(x, y, wh, ht, ((color & 255 & 255) | ((color >> 8 & 255 & 255) << 8 | (color >> 16 & 255 & 255) << 16)) | int.MinValue, 0, 1);
			return;
		}
		if (flg == 2)
		{
			shared_data.alpha_mode = 1;
			this.fillRectRGB(x, y, wh, ht, ((color & 255 & 255) | ((color >> 8 & 255 & 255) << 8 | (color >> 16 & 255 & 255) << 16)) | -16777216, 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

	/// <summary>
	/// Uses only col[0], with the same flag meanings as fillRectPolyAng.
	/// </summary>
	private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
	{
		if (blend_mode == 1)
		{
			this.fillRectRGB(x, y, szx, szy, ((col[0] & 255 & 255) | ((col[0] >> 8 & 255 & 255) << 8 | (col[0] >> 16 & 255 & 255) << 16)) | int.MinValue, 0, 1);
			return;
		}
		if (blend_mode == 2)
		{
			shared_data.alpha_mode = 1;
			this.fillRectRGB(x, y, szx, szy, ((col[0] & 255 & 255) | ((col[0] >> 8 & 255 & 255) << 8 | (col[0] >> 16 & 255 & 255) << 16)) | -16777216, 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

	/// <summary>
	/// The doubling changes the caller's point array in place, so a caller that reuses the array
	/// sees it doubled. Only the first six entries are drawn. blend_mode 1 gives half alpha, and 2
	/// gives additive blend at full alpha.
	/// </summary>
	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
	{
		int num = 100;
		int blend_mode2 = Glb.Def.SPR_BLEND_NORMAL;
		if (this.draw_pos_bai_flg != 0)
		{
			for (int i = 0; i < point_cnt; i++)
			{
				point[i] *= 2;
			}
		}
		if (blend_mode == 1)
		{
			num = 50;
		}
		else
		{
			if (blend_mode == 2)
			{
				blend_mode2 = Glb.Def.SPR_BLEND_ADD;
			}
		}
		Color col2 = new Color((float)(col[0] >> 16 & 255) / 255f, (float)(col[0] >> 8 & 255) / 255f, (float)(col[0] & 255) / 255f, (float)num / 100f);
		this.fillTriangle((float)point[0], (float)point[1], (float)point[2], (float)point[3], (float)point[4], (float)point[5], blend_mode2, col2, col2, col2);
	}

	/// <summary>
	/// Packs the low byte of each of r, g and b into 0xRRGGBB.
	/// </summary>
	private void setColor(int r, int g, int b, int a)
	{
		this.setColor((r & 255) << 16 | (g & 255) << 8 | (b & 255));
	}

	/// <summary>
	/// Counts time since startup, not wall-clock time, and has only the precision of a float.
	/// </summary>
	public long currentTimeMillis()
	{
		return (long)(Time.realtimeSinceStartup * 1000f);
	}

	/// <summary>
	/// A size of 999 keeps the previous size, and a negative size is taken relative to it: a
	/// previous size of 24 with -4 gives 20. Returns the size in effect before the call.
	/// </summary>
	private int setFont(int fno, int size)
	{
		if (size == 999)
		{
			size = this.old_font_size;
		}
		else if (size < 0)
		{
			size = this.old_font_size + size;
		}
		int result = this.old_font_size;
		this.old_font_size = size;
		this.set_font_type2(size);
		return result;
	}

	/// <summary>
	/// Mode 0 sets the first soft label and any other mode sets the second. The label text is
	/// looked up in the 42-entry key table for the current language. When nothing matches,
	/// c_menu_return keeps its old value.
	/// </summary>
	private void _setSoftLabel(gameSystem.GameLib app, int mode, string msg)
	{
		if (mode == 0)
		{
			app.soft_label[0] = msg;
			if (this.japan)
			{
				for (int i = 0; i < 42; i++)
				{
					if (msg == this.sftKeyTbl[i])
					{
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < 42; i++)
				{
					if (msg == this.e_sftKeyTbl[i])
					{
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
		}
		else
		{
			app.soft_label[1] = msg;
			if (this.japan)
			{
				for (int i = 0; i < 42; i++)
				{
					if (msg == this.sftKeyTbl[i])
					{
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < 42; i++)
				{
					if (msg == this.e_sftKeyTbl[i])
					{
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
		}
	}

	private void snd_req_sub(gameSystem.GameLib app, int no, int ch)
	{
		// BGM is gated by sys_save[2] and every other channel by sys_save[26]. A nonzero
		// sys_save[20] mutes both.
		int index = 2;
		if (ch != Slb.AudioTable.CH_BGM)
		{
			index = 26;
		}
		if (app.sys_save[index] != 0 && app.sys_save[20] == 0)
		{
			Slb.SndDrv.se_req(no, ch);
		}
	}

	/// <summary>
	/// col holds alpha in the top byte and RGB below. alpha_mode 1 switches to additive blend.
	/// </summary>
	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
	{
		if (sx == 0 && sy == 0 && szx == 960 && szy == 640)
		{
			if ((int)this.screen_ofx != 0)
			{
				sx = (int)(-(int)this.screen_ofx);
				szx = (int)this.screen_width;
			}
			if ((int)this.screen_ofy != 0)
			{
				sy = (int)(-(int)this.screen_ofy);
				szy = (int)this.screen_height;
			}
		}
		if (this.draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
		if (shared_data.alpha_mode == 1)
		{
			this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> 24 & 255, Glb.Def.SPR_BLEND_ADD);
			return;
		}
		this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> 24 & 255, Glb.Def.SPR_BLEND_NORMAL);
	}

	/// <summary>
	/// Unlike fillRectRGB, this has no widening for the fixed rectangle. alpha_mode 3 selects
	/// SPR_BLEND_YOKO.
	/// </summary>
	private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;
		if (shared_data.alpha_mode == 1)
		{
			this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
			return;
		}
		if (shared_data.alpha_mode == 3)
		{
			this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_YOKO, vec);
			return;
		}
		this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
	}

	private void java_string_field_get(string field_name, int static_flg, string data)
	{
	}

	private void snd_stop(gameSystem.GameLib app, int ch)
	{
		Slb.SndDrv.se_stop(ch);
	}

	private void bgm_req(gameSystem.GameLib app, int no)
	{
		if (app.sys_save[2] != 0 && app.sys_save[20] == 0)
		{
			Slb.SndDrv.bgm_req(no);
		}
		// The BGM number is recorded even when playback is muted.
		shared_data.bgm_no = no;
	}

	/// <summary>
	/// Gated by the same sys_save flags as non-BGM channels in snd_req_sub.
	/// </summary>
	private void jingle_play_chk()
	{
		if (this.gameLibWork.sys_save[26] != 0 && this.gameLibWork.sys_save[20] == 0)
		{
			Slb.SndDrv.jingle_play_chk();
		}
	}

	private void voi_stop(gameSystem.GameLib app)
	{
	}

	private void voice_req_trans(string name, int no)
	{
	}

	private int boss_voi_tbl_idx_get(int boss_idx)
	{
		return -1;
	}

	private void voice_req(int no)
	{
	}

	private void btl_voi_all_release()
	{
	}

	private void btl_voi_data_set(gameSystem.GameLib app, int btl_no)
	{
	}

	private void _drawString(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}

	private void drawStringCenter(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this._drawStringCenter(str, x, y);
	}

	private void _drawStringRight(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this.drawStringRight(str, x, y);
	}

	/// <summary>
	/// Type bit 8 draws a shadow one pixel down and right in shadow_col, then the text in now_col.
	/// Both are shifted down by fonty. The offsets are applied before doubling, so the shadow sits
	/// two pixels away when draw_pos_bai_flg is set.
	/// </summary>
	private void drawStringRight_sub(gameSystem.GameLib app, string str, int x, int y, int type)
	{
		if ((type & 8) != 0)
		{
			this._setColor(app.shadow_col);
			this._drawStringRight(str, x + 1, y + 1 + app.fonty);
			this.__setColor(app, shared_data.now_col);
			this._drawStringRight(str, x, y + app.fonty);
		}
		else
		{
			this._drawStringRight(str, x, y);
		}
	}

	/// <summary>
	/// One xorshift-style step on seed slot 0. The masks after each right shift keep the state
	/// within 32 unsigned bits held in longs. The result is the new w with its top bit cleared, so
	/// it is never negative.
	/// </summary>
	private int srnd(gameSystem.GameLib app)
	{
		long num = app.srnd_x[0] ^ app.srnd_x[0] << 11 & 4294967295L;
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = (app.srnd_w[0] ^ app.srnd_w[0] >> 19 & 8191L ^ (num ^ num >> 8 & 16777215L));
		return (int)(app.srnd_w[0] & 2147483647L);
	}

	private int srnd_i(gameSystem.GameLib app, long max)
	{
		return srnd_i(app, 0, max);
	}

	/// <summary>
	/// srnd_i on seed slot idx (slot 1 is the saved one that set_seed fills).
	/// </summary>
	private int srnd_i(gameSystem.GameLib app, int idx, long max)
	{
		long num = app.srnd_x[idx] ^ app.srnd_x[idx] << 11 & 4294967295L;
		app.srnd_x[idx] = app.srnd_y[idx];
		app.srnd_y[idx] = app.srnd_z[idx];
		app.srnd_z[idx] = app.srnd_w[idx];
		app.srnd_w[idx] = (app.srnd_w[idx] ^ app.srnd_w[idx] >> 19 & 8191L ^ (num ^ num >> 8 & 16777215L));
		// The result is w modulo max, and a max of 0 throws DivideByZeroException.
		return (int)(app.srnd_w[idx] % max);
	}

	/// <summary>
	/// Copies only seed slot 0. ret needs at least four entries.
	/// </summary>
	private void get_seed(gameSystem.GameLib app, long[] ret)
	{
		ret[0] = app.srnd_x[0];
		ret[1] = app.srnd_y[0];
		ret[2] = app.srnd_z[0];
		ret[3] = app.srnd_w[0];
	}
}
