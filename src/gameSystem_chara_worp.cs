/*
 * Handles character movement and warping: it works out per-frame step sizes, snaps positions to
 * that step, and reports which way one character lies from another or from a point. It uses
 * rectangle tables to send a character that falls into a matching area to a destination, or else
 * back to a saved return point with a small HP penalty. gctrl_chara_worp then places the
 * character, updates saved return points, scroll and focus state, and clears the fall effect. An
 * eight-slot ring buffer in spc_key_buff queues timed special key input: spc_key_set fills it,
 * spc_key_chk drains it one frame at a time, and each entry also accumulates a movement vector
 * from vect_spd_tbl. Other methods tick per-character effect timers and draw a cut from a pattern
 * table.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Read by chr_touch_chk: when the player is the one checking, reaching this index in the scan
	/// returns it at once, before any distance test.
	/// </summary>
	private int gchr_rinsetu_idx = 0;
	/// <summary>
	/// Indexed by character; gchr_ptn_ctrl_tbl_set picks an animation row from the entry's tbl and
	/// stores the index and frame count back into the entry.
	/// </summary>
	private GCHR_PTN_CTRL[] gchr_ptn_ctrl_work;
	/// <summary>
	/// Ring buffer of eight entries. Each row is read as [0] key, [1] remaining frames, [2] repeat
	/// count of a changed direction, [3] last direction key, [4] and [5] the accumulated vector.
	/// spc_key_st is the head and spc_key_ed is one past the tail; equal values mean empty.
	/// </summary>
	private long[][] spc_key_buff = new long[8][];
	/// <summary>
	/// One row per direction code 0–7 from key_vect_get, with two columns that spc_key_vect_get
	/// multiplies by the frame count.
	/// </summary>
	private int[][] vect_spd_tbl;


	// 落下エリアとワープ先のテーブル
	private int[][] fall_area_tbl;
	/// <summary>
	/// fall_area_tbl rows hold an inclusive tile rectangle in columns 0–3, a map number in column 4
	/// and a column 5 that must be 0 to match; a -1 in column 0 ends the list. fall_worp_tbl is
	/// read at the same row index, with the parameter count in column 0.
	/// </summary>
	private int[][] fall_worp_tbl;

	/// <summary>
	/// キャラの移動スピードを取得する
	/// </summary>
	/// <returns>The chr mov spd get.</returns>
	/// <param name="app">App.</param>
	private int chr_mov_spd_get(GameLib app)
	{
		int ret;

		// The base step per frame is 60 / cel_move_cnt; with cel_move_cnt 15 this is 4, and
		// doubling gives 8.
		ret = (60 / cel_move_cnt);

		// 2145+1939 is 4084, the same flags word that the rest of this class indexes directly.
		// Doubling is possible unless bits 2 and 128 are both set.
		if ((app.scr_hensu[2145+1939] & 2) == 0 || (app.scr_hensu[2145+1939] & 128)== 0)
		{
			if (app.worpWalk == 0 && Scr_lock_chk(app) == false && app.pshChr == -1)
			{
				if (speed_max_chk(app) != 0)
				{
					ret *= 2;
				}
			}
		}

		// A nonzero scr_flg[37] overrides everything above: the step is double the base, unless
		// the low byte is exactly 1, which gives the base step.
		if (app.scr_flg[37] != 0)
		{
			ret = (60 / cel_move_cnt * 2);
			if ((app.sys_save[24] & 15) != 0)
			{
				ret = (60 / cel_move_cnt * 2);
			}
			if ((app.scr_flg[37] & 0x00FF) == 1)
			{
				ret = (60 / cel_move_cnt);
			}
		}

		return ret;
	}

	/// <summary>
	/// スピードアップ可能状態かチェックする
	/// </summary>
	/// <returns>The max chk.</returns>
	/// <param name="app">App.</param>
	private int speed_max_chk(GameLib app)
	{
		int ret = 0;

		// Returns 1 when sys_save[9] is nonzero or boots_chk reports true, and 0 otherwise.
		if (app.sys_save[9] != 0 || true == boots_chk(app))
		{
			ret = 1;
		}

		return ret;
	}
	/// <summary>
	/// 装備の状態の様子を見る
	/// </summary>
	/// <param name="app">App.</param>
	private void boots_ctrl(GameLib app)
	{
		// 何もしない

	}

	/// <summary>
	/// 状態で早く移動可能かチェックする
	/// </summary>
	/// <returns><c>true</c>, if chk was booted, <c>false</c> otherwise.</returns>
	/// <param name="app">App.</param>
	private bool boots_chk(GameLib app)
	{
		return false;
	}

	/// <summary>
	/// 子守りの石碑を持つかチェックする
	/// </summary>
	/// <returns><c>true</c>, if chk was spiked, <c>false</c> otherwise.</returns>
	/// <param name="app">App.</param>
	private bool spike_chk(GameLib app)
	{
		return false;
	}

	/// <summary>
	/// 滑りのカウントをリセットする
	/// </summary>
	/// <param name="app">App.</param>
	private void srip_spc_key_set(GameLib app)
	{
		app.not_srip_cnt = 0;
	}

	/// <summary>
	/// 主人公の座標補正を行う
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	/// <param name="spd">Spd.</param>
	private void ply_pos_correct(GameLib app, int num, int spd)
	{
		// 1歩の移動量よりも多かったら丸める
		if (spd > (60 / cel_move_cnt))
		{
			spd = (60 / cel_move_cnt);
		}

		// Positions are snapped down to a multiple of spd, with spd capped at one base step. For
		// example, x 125 with spd 4 leaves remainder 1, so the remainder is subtracted from
		// gchr_object_x and the result is written to both coordinates.
		int mod_X = app.gchr_x[num] % spd;
		int mod_Y = app.gchr_y[num] % spd;

		if (mod_X != 0)
		{
			app.gchr_x[num] = app.gchr_object_x[num] = (short)(app.gchr_object_x[num] - (short)mod_X);
			// ply_fmov keeps the position as 16.16 fixed point, so it must be rebuilt after the
			// snap or the next move would restore the old remainder.
			app.ply_fmov_x[num] = (app.gchr_x[num] * 65536);
		}

		if (mod_Y != 0)
		{
			app.gchr_y[num] = app.gchr_object_y[num] = (short)(app.gchr_object_y[num] - (short)mod_Y);
			app.ply_fmov_y[num] = (app.gchr_y[num] * 65536);
		}
	}

	/// <summary>
	/// キャラクター相手の判定方向を取得する
	/// </summary>
	/// <returns>The hit chk.</returns>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	/// <param name="chkNum">Chk number.</param>
	private sbyte line_hit_chk(GameLib app, int num, int chkNum)
	{
		// cx1/cy1 are num's extent minus one; cx2/cy2 are the centre of chkNum. The result is the
		// direction from num toward chkNum in the same 0–3 coding as move_muki_get: 0 larger x, 1
		// smaller y, 2 smaller x, 3 larger y.
		int cx1 = app.gchr_atr_size_x[num] - 1;
		int cy1 = app.gchr_atr_size_y[num] - 1;
		int cx2 = app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] / 2;
		int cy2 = app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] / 2;

		// The vertical sides are tested only when chkNum's centre x falls inside num's width; the
		// horizontal sides are tested only when its centre y falls inside num's height.
		if (app.gchr_x[num] <= cx2 && app.gchr_x[num] + cx1 >= cx2)
		{
			if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1))
			{
				return 1;
			}
			else if (app.gchr_y[num] + cy1 <= app.gchr_object_y[chkNum])
			{
				return 3;
			}
		}
		else if (app.gchr_y[num] <= cy2 && app.gchr_y[num] + cy1 >= cy2)
		{
			if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1))
			{
				return 2;
			}
			else if (app.gchr_x[num] + cx1 <= app.gchr_object_x[chkNum])
			{
				return 0;
			}
		}

		// Overlapping boxes, or boxes that are diagonal with neither centre inside the other's
		// band, give -1.
		return (-1);
	}

	/// <summary>
	/// 座標から方向を割り出す
	/// </summary>
	/// <returns>The mov direction.</returns>
	/// <param name="app">App.</param>
	/// <param name="srcX">Src x.</param>
	/// <param name="srcY">Src y.</param>
	/// <param name="dstX">Dst x.</param>
	/// <param name="dstY">Dst y.</param>
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		// Differences are truncated to short before taking absolute values.
		short disX = (short)(dstX - srcX);
		short disY = (short)(dstY - srcY);

		// 絶対値変換
		if (disX < 0)
		{
			disX *= -1;
		}

		if (disY < 0)
		{
			disY *= -1;
		}

		sbyte ret;

		// Ties go to the horizontal branch; for example, src (0,0) to dst (10,-10) gives disX =
		// disY = 10, so the result is 0.
		if (disX < disY)
		{
			if (dstY > srcY)
			{
				ret = 3;
			}
			else
			{
				ret = 1;
			}
		}
		else
		{
			if (dstX < srcX)
			{
				ret = 2;
			}
			else
			{
				ret = 0;
			}
		}

		return ret;
	}

	/// <summary>
	/// ワープ座標をセットする
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	private void worp_pos_para_set(GameLib app, int num)
	{
		int ix;
		int jx;
		int x, y, mapx;
		int worpFlg = 0;
		int chrDmg, chrAtkNum;
		int idx = 0;						// 穴

		// A party slot below 2 whose scr_hensu[430 + num] entry is negative is not warped at all.
		if (num < 2 && app.scr_hensu[430 + num] < 0)
		{
			return;
		}

		if (num == app.old_ply_act_num)
		{
			app.old_ply_act_num = -1;
		}

		// Tile coordinates come from 60-unit cells, so x 250 is tile 4.
		x = (app.gchr_x[num] / 60);
		y = (app.gchr_y[num] / 60);
		// Combines two map words: for example, 460 = 3 and 461 = 1 gives (3 << 2) | 1 = 13.
		mapx = (app.scr_hensu[460] & 0x3F) << 2 | app.scr_hensu[461];

		// テーブルの件数を数える
		for (; fall_area_tbl[idx][0] != -1; idx++)
		{
		}

		// First match wins. If nothing matches, ix ends equal to the row count, which is the
		// terminator row, and fall_worp_tbl is read at that index.
		for (ix = 0; ix < idx; ix++)
		{
			if (mapx == (fall_area_tbl[ix][4]) &&
				x >= fall_area_tbl[ix][0] &&
				y >= fall_area_tbl[ix][1] &&
				x <= fall_area_tbl[ix][2] &&
				y <= fall_area_tbl[ix][3] &&
				fall_area_tbl[ix][5] == 0)
			{
				break;
			}
		}

		// A positive count means a destination warp; zero or less takes the return-to-saved-point
		// branch below.
		app.makParCnt = fall_worp_tbl[ix][0];

		// Reading scr_hensu[4087] also clears it, so the worpFlg that later sets mst_lok_fall
		// applies to one warp only.
		if (app.scr_hensu[4087] != 0)
		{
			app.scr_hensu[4087] = 0;
			if ((app.scr_hensu[4084] & USER_KEY_BUTTON_MAX) == 0)
			{
				app.scr_hensu[4084] &= ~2;
			}

			worpFlg = 1;	// ワープフラグがが1だよ
		}

		if (app.makParCnt > 0)
		{
			// Columns 1–3 are copied as they are, leaving jx at 3 for the packed column that
			// follows.
			for (jx = 0; jx < 3; jx++)
			{
				app.makParDat[jx] = fall_worp_tbl[ix][jx + 1];
			}

			if (app.makParCnt > 3)
			{
				// Column 4 is packed: bits 2–7 and bits 0–1 become two parameters. For example, 29
				// gives 7 and 1, stored at makParDat[3] and [4], and the count becomes 5.
				int ws = fall_worp_tbl[ix][jx + 1];

				int ws0;
				int ws1;

				ws0 = (ws >> 2) & 0x003F;
				ws1 = (ws) & 0x0003;

				app.makParDat[jx] = ws0;
				app.makParDat[jx + 1] = ws1;
				app.makParCnt = jx + 2;
			}


			// Type 0 characters have the warp requested through scr_hensu slots 262, 254 and 251;
			// other types only get bit 16 set in their flags.
			if (app.gchr_char_type[num] == 0)
			{
				if((app.scr_hensu[4084] & 8) != 0 )
				{
					app.gchr_flg[app.ply_act_num] |= 16;
					app.old_ply_act_num = -1;
				}

				app.scr_hensu[262] = (short)num;
				app.scr_hensu[254] = 46;

				app.scr_hensu[251] = 1;

				if (worpFlg != 0)
				{
					app.mst_lok_fall = 1;
				}
			}
			else
			{
				app.gchr_flg[num] |= 16;
			}
		}
		else
		{
			// No destination, so the character goes back to its make position or, for type 0, to
			// its saved return point.
			app.ply_ent_flg = 0;
			x = app.gchr_make_x[num];
			y = app.gchr_make_y[num];

			if (app.gchr_char_type[num] == 0)
			{
				app.ply_ent_flg = 3;

				// ply_ent_flg 3 makes gctrl_chara_worp save this point again as the return point,
				// since it saves when the flag is 2 or more.
				x = app.scr_hensu[3892 + num];
				y = app.scr_hensu[3894 + num];
				chrDmg = 0;

				// 選択パーティが有効であれば。5%のダメージ
				chrAtkNum = app.scr_hensu[430 + num];
				if (chrAtkNum >= 0 && chrAtkNum < 2)
				{
					// Damage is 5% of the value at 3880 + party slot, truncated; for example, 250
					// gives 12.
					chrDmg = app.scr_hensu[3880 + chrAtkNum] * 5 / 100;	// 5%分だそうな
				}

				app.gchr_hp[num] -= (short)chrDmg; // ダメージ計算
				// HP is floored at 1, so this penalty cannot reduce a character to zero.
				if (app.gchr_hp[num] <= 0)
				{
					app.gchr_hp[num] = 1;
				}

				if ((app.scr_hensu[4084] & 128) != 0)
				{
					// When bit 128 of scr_hensu[4084] is set, the other of the two slots, (num +
					// 1) & 1, takes the same 5% penalty.
					ix = ((num + 1) & 1);
					chrAtkNum = app.scr_hensu[430 + ix];
					if (chrAtkNum >= 0 && chrAtkNum < 2)
					{
						chrDmg = app.scr_hensu[3880 + chrAtkNum] * 5 / 100;

						app.gchr_hp[ix] -= (short)chrDmg;
						if (app.gchr_hp[ix] <= 0)
						{
							app.gchr_hp[ix] = 1;
						}
					}
				}

				app.cptDrw |= 2;

				// ワープ構造体に格納
				if (num == app.plyIdx)
				{
					// For the controlled character the warp is only stored in the worp fields and
					// signalled through scr_hensu[257]; every other character is placed
					// immediately.
					app.worpPosX = x;
					app.worpPosY = y;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = app.scr_hensu[3890 + app.plyIdx];
					app.scr_hensu[257] = 6;
					app.local_map_jmp = -1;
				}
				else
				{
					gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
				}
			}
			else
			{
				gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
			}

			// Runs after both kinds of return-to-point warp, but not after a destination warp.
			sp_chr_hensu_set(app, num);
		}
	}

	// キャラをワープさせる
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
	{
		int ix;

		// The speech-bubble reset and the lock-count clear apply only to the controlled character.
		if (num == app.plyIdx)
		{
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app, -1);
		}

		if (num < 2)
		{
			app.ply_dam[num] = 0;
			app.old_speed = -1;
			if (num == app.plyIdx)
			{
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}

		// Scrolling is reset on every warp so that the view is rebuilt at the new position.
		app.scr_hensu[4084] &= ~32;
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		if (!app.map_loop_worp_flg)
		{
			app.map_jamp_flg = true;
		}
		app.add_scr_x = app.add_scr_y = 0;
		muki &= 0xFF;

		if (num == app.plyIdx)
		{
			spc_key_init(app);
		}

		// Both the current and the object coordinates are set so that no in-progress move
		// continues from the old spot.
		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;

		if (num < 2)
		{
			// Only the two party slots keep 16.16 fixed-point positions, so only they are rebuilt
			// here.
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

			// With bit 2048 clear, the new position may become the saved return point. With it
			// set, the saved point overrides the position instead, in the else branch.
			if ((app.scr_hensu[4084] & 2048) == 0)
			{
				if (app.ply_ent_flg >= 2)
				{
					// 復帰位置と向きを保存
					app.scr_hensu[3892 + num] = chipx;
					app.scr_hensu[3894 + num] = chipy;
					// scr_hensu[4033] packs both facings: the low byte for slot 0, the high byte
					// for slot 1. For example, 0x0302 with muki 1 for slot 0 becomes 0x0301.
					if (num == 0)
					{
						app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0xFF00 | muki & 0xFF);
					}
					else
					{
						app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0x00FF | (muki & 0xFF) << 8);
					}

					// The partner's return point is saved too: the one-shot worpMukiSub and
					// worpPosXSub overrides are used if set and then reset to -1.
					if (app.plyIdx == num && (app.scr_hensu[4084] & 2) == 0)
					{
						// 相方の復帰位置も保存
						short subMuki = muki;
						short subX = chipx;
						short subY = chipy;

						if (app.worpMukiSub != -1)
						{
							subMuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}

						if (app.worpPosXSub != -1)
						{
							subX = (short)app.worpPosXSub;
							subY = (short)app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}

						// num is switched to the partner for these writes and switched back
						// afterwards, since every later step uses num.
						num = (num + 1) & 1;
						app.scr_hensu[3892 + num] = subX;
						app.scr_hensu[3894 + num] = subY;
						if (num == 0)
						{
							app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0xFF00 | subMuki & 0xFF);
						}
						else
						{
							app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0x00FF | (subMuki & 0xFF) << 8);
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)subMuki;
						num = (num + 1) & 1;
					}
				}
			}
			else if (num != app.ply_sub_num || (app.scr_hensu[4084] & 2) == 0)
			{
				// 保存してある復帰位置に戻す
				chipx = app.scr_hensu[3892 + num];
				// Restores the saved point and facing; the sub character is skipped when bit 2 of
				// scr_hensu[4084] is set.
				app.gchr_x[num] = app.gchr_object_x[num] = chipx;
				chipy = app.scr_hensu[3894 + num];
				app.gchr_y[num] = app.gchr_object_y[num] = chipy;

				if (num == 0)
				{
					muki = (short)(app.scr_hensu[4033] & 0xFF);
				}
				else
				{
					muki = (short)((app.scr_hensu[4033] >> 8) & 0xFF);
				}
			}
		}

		// ply_ent_flg is consumed here and reset to 0, so it affects only this one warp.
		if (app.ply_ent_flg > 0)
		{
			if (num == app.plyIdx && app.ply_ent_flg <= 2 && (app.scr_hensu[4084] & 2176) == 0)
			{
				// worpWalk 4 is also the value that blocks the doubling in chr_mov_spd_get.
				app.worpWalkOld = app.worpWalk = 4;
			}

			if (app.ply_ent_flg < 2 && num == app.plyIdx && (app.scr_hensu[4084] & 2048) == 0)
			{
				app.scr_hensu[3892 + num] = chipx;
				app.scr_hensu[3894 + num] = chipy;
				if (num == 0)
				{
					app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0xFF00 | muki & 0xFF);
				}
				else
				{
					app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0x00FF | (muki & 0xFF) << 8);
				}

				if ((app.scr_hensu[4084] & 2) == 0)
				{
					short subMuki = muki;
					short subX = chipx;
					short subY = chipy;

					if (app.worpMukiSub != -1)
					{
						subMuki = app.worpMukiSub;
						app.worpMukiSub = -1;
					}

					if (app.worpPosXSub != -1)
					{
						subX = (short)app.worpPosXSub;
						subY = (short)app.worpPosYSub;
						app.worpPosXSub = app.worpPosYSub = -1;
					}

					num = (num + 1) & 1;
					app.scr_hensu[3892 + num] = subX;
					app.scr_hensu[3894 + num] = subY;
					if (num == 0)
					{
						app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0xFF00 | subMuki & 0xFF);
					}
					else
					{
						app.scr_hensu[4033] = (short)(app.scr_hensu[4033] & 0x00FF | (subMuki & 0xFF) << 8);
					}
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)subMuki;
					num = (num + 1) & 1;
				}
			}

			app.ply_ent_flg = 0;
		}

		// The final facing, whether passed in or restored, is applied to both the facing and the
		// move facing before height is recomputed.
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
		chr_height_set(app, num);

		// 画面の注目キャラならスクロール位置を合わせる
		if (num == app.scr_hensu[4085])
		{
			// When scr_hensu[451] is nonzero, the view is first set on the partner and then moved
			// to num, so num ends up as the viewed character.
			if (app.scr_hensu[451] != 0)
			{
				app.scr_now_x = app.gchr_x[(num + 1) & 1];
				app.scr_now_y = app.gchr_y[(num + 1) & 1];
				gctrl_char_view_change(app, (num + 1) & 1);
			}

			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app, num);
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = -1;
			app.scr_flg[13] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;

			if (app.mag_atk_cnt > 0)
			{
				app.mag_atk_cnt = 0;
			}

			app.cptDrw |= 2;

			if (app.ply_efe_num == 5)
			{
				app.worpWalkOld = app.worpWalk = 0;
			}

			if (app.scr_flg[17] != 0)
			{
				app.scr_flg[17] = 0;
			}

			// Type 1 event characters with flag bit 1 are sent back to their make positions unless
			// scr_flg[15] is set.
			for (ix = app.eveChrCnt - 1; ix >= 0; ix--)
			{
				if (app.gchr_char_type[ix] == 1 && app.scr_flg[15] == 0 && (app.gchr_flg[ix] & 1) != 0)
				{
					app.gchr_x[ix] = app.gchr_object_x[ix] = app.gchr_make_x[ix];
					app.gchr_y[ix] = app.gchr_object_y[ix] = app.gchr_make_y[ix];
					chr_height_set(app, ix);
				}
			}
		}

		if (num == 0)
		{
			if (app.scr_hensu[4085] == 0)
			{
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~0x80000;
			}

			// A held actor index saved in old_ply_act_num is restored, with bit 8 set to mark it
			// as carried.
			if (app.old_ply_act_num != -1)
			{
				app.scr_hensu[4084] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}

			if ((app.scr_hensu[4084] & 12) != 0)
			{
				if (app.ply_act_num > 0)
				{
					// The carried actor is placed at chipx, with its bottom set relative to slot
					// 0: y 300 with height 60 gives 300 + 8 - 59 = 249.
					chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;

					if (app.ply_act_num != 1)
					{
						muki = 3;
					}

					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;

					if (app.ply_act_num < 2)
					{
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
					}
				}
				else if (app.old_ply_act_num == -1)
				{
					app.scr_hensu[4084] &= ~0x040C;
				}
				else
				{
					app.scr_hensu[4084] |= 8;
					app.ply_act_num = app.old_ply_act_num;
					app.old_ply_act_num = -1;
				}
			}
		}

		// 落下演出の解除
		if (app.draw_fall_line != 0)
		{
			// Any fall effect is cancelled, and zoom returns to 100 for the scene and for the
			// party slot.
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;

			if (num < 2)
			{
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}

		// Marks that a warp happened on this frame.
		app.now_chr_worp_flg = 1;

		if (num == app.plyIdx)
		{
			map_top_obj_chk(app);
		}
	}

	/// <summary>
	/// 指定座標に接触しているキャラを探す
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private int chr_touch_chk(GameLib app, int num, short x, short y)
	{
		// Scans from the highest event index down to 0. It returns -1 when the loop runs out
		// without a hit.
		int ix = (app.eveChrCnt - 1);
		for (; ix >= 0; ix--)
		{
			// 隣接しているキャラ
			if (num == app.plyIdx && gchr_rinsetu_idx == ix)
			{
				// This check runs before the self and type 14 skips, so the stored neighbour index
				// is returned even if it equals num.
				return ix;
			}

			// 文字で足場は、ここでは弾く
			if (ix == num || app.gchr_char_type[ix] == 14)
			{
				continue;
			}

			// Only on-screen, living characters without flag bit 32 are candidates.
			if (chk_scr_area(app, ix, (int) app.gchr_x[ix], (int) app.gchr_y[ix], 0, 0) == true &&
			    gchr_chk_life(app, ix) == true &&
			    (app.gchr_flg[ix] & 32) == 0)
			{
				// A hit needs the value from sub_dis_get_light to be under num's width minus 16; a
				// width of 60 gives a threshold of 44.
				int realCheckSize = sub_dis_get_light(app, x, y, app.gchr_x[ix], app.gchr_y[ix]);

				// 自分の大きさの幅に座標がかぶったら
				if (realCheckSize < app.gchr_atr_size_x[num] - 16)
				{
					break;
				}
			}
		}

		return ix;
	}

	/// <summary>
	/// 移動中の移動終了の様子
	/// </summary>
	private void move_lop_end_set(GameLib app, int num)
	{
		int mnum = move_chr_chk(app, num);	// とりあえず移動中のキャラインデックス番号を
		if (mnum >= 0)
		{
			// Setting the index to the count ends the path, and the object position is pinned to
			// the current one so no further move is pending.
			app.move_pos_idx[mnum] = app.move_pos_cnt[mnum];

			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[mnum] = 0;
			app.move_lop_chr = -1;

			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				app.ply_fmov_y[num] = app.gchr_y[num]*65536;
			}
		}
	}

	/// <summary>
	/// 吸い込み移動の情報を初期化する
	/// </summary>
	/// <param name="app">App.</param>
	private void scr_eve_move_suikomi_init(GameLib app)
	{
		// -1 in both fields means there is no pending pull request.
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}

	/// <summary>
	/// 吸い込み移動を要求する
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="eve">Eve.</param>
	/// <param name="idx">Index.</param>
	private void scr_eve_move_suikomi_req(GameLib app, int eve, int idx)
	{
		app.scr_eve_move_suikomi_eve = (short)eve;
		app.scr_eve_move_suikomi_chr = (short)idx;
	}

	/// <summary>
	/// 指定キャラの吸い込み移動を解除する
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="idx">Index.</param>
	private void scr_eve_move_suikomi_clr(GameLib app, int idx)
	{
		// Only the character named in the request can cancel it.
		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx)
		{
			scr_eve_move_suikomi_init(app);
		}
	}

	/// <summary>
	/// 吸い込み先の座標に移動先を合わせる
	/// </summary>
	/// <returns>The suikomi chk.</returns>
	/// <param name="app">App.</param>
	/// <param name="idx">Index.</param>
	/// <param name="pcnt">Pcnt.</param>
	/// <param name="vec">Vec.</param>
	private int scr_eve_move_suikomi_chk(GameLib app, int idx, int pcnt, int vec)
	{
		int ret = 0;

		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx)
		{
			int eve = app.scr_eve_move_suikomi_eve;

			// The pull target must be exactly 60 wide (or 60 tall, for y) to snap that axis. Each
			// snap clears the request, and the y test still uses the local eve.
			if (app.gchr_atr_size_x[eve] == 60 && app.wk_move_pos_x[pcnt] != app.gchr_x[eve])
			{
				app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
				scr_eve_move_suikomi_init(app);
			}

			if (app.gchr_atr_size_y[eve] == 60 && app.wk_move_pos_y[pcnt] != app.gchr_y[eve])
			{
				app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
				scr_eve_move_suikomi_init(app);
			}
		}

		// ret is never changed, so 0 is returned in every case.
		return ret;
	}

	/// <summary>
	/// 装備の特殊効果の値を取得する
	/// </summary>
	/// <returns>The status chk.</returns>
	/// <param name="app">App.</param>
	/// <param name="pidx">Pidx.</param>
	/// <param name="status">Status.</param>
	private int soubi_status_chk(GameLib app, int pidx, int status)
	{
		int ret = 0;
		return ret;
	}

	/// <summary>
	/// 属性による特殊効果をチェックする
	/// </summary>
	/// <returns>The ply spc.</returns>
	/// <param name="app">App.</param>
	/// <param name="pidx">Pidx.</param>
	/// <param name="zokusei">Zokusei.</param>
	private int chk_ply_spc(GameLib app, int pidx, int zokusei)
	{
		return 0;
	}

	/// <summary>
	/// 装備による自然回復と、9つの便利効果の残り時間を処理する
	/// </summary>
	/// <param name="app">App.</param>
	private void chk_ply_spc_ctrl(GameLib app)
	{
		int adr, spc, c;
		// pno is the party entry of the controlled slot and indexes the per-entry stat slots
		// 3878–3884.
		int pno = app.scr_hensu[430 + app.plyIdx];
		int chrNo;

		// 立ち止まっている間の回復
		if (app.sysTim % 10 == 0 && (app.joy & (DEF_KEY_MOVE | 0x400L)) == 0 && app.movKey == 0 && app.worpWalk == 0)
		{
			// Regeneration ticks every 10 sysTim while no move key, no movKey and no warp walk are
			// active.
			int per = soubi_status_chk(app, app.plyIdx, 0x8000);
			if (per > 0)
			{
				int hpMax = app.scr_hensu[3880 + pno];
				// Rounds up: a max of 250 at 3% gives (750 + 99) / 100 = 8.
				int add = (hpMax * per + 99) / 100;		// 切り上げ

				app.gchr_hp[app.plyIdx] += (short)add;
				if (app.gchr_hp[app.plyIdx] > hpMax)
				{
					app.gchr_hp[app.plyIdx] = (short)hpMax;
				}

				// The current HP is also copied into scr_hensu[3878 + pno], the same slot the
				// timer loop below tests.
				app.scr_hensu[3878 + pno] = app.gchr_hp[app.plyIdx];
			}

			per = soubi_status_chk(app, app.plyIdx, 0xA000);
			if (per > 0)
			{
				int mpMax = app.scr_hensu[3884 + pno];
				int add = (mpMax * per + 99) / 100;

				app.scr_hensu[3882 + pno] += (short)add;
				if (app.scr_hensu[3882 + pno] > mpMax)
				{
					app.scr_hensu[3882 + pno] = (short)mpMax;
				}
			}
		}

		// 便利効果の残り時間を減らす
		for (spc = 0; spc < 9; spc++)
		{
			// The nine timers take two words each from 4034, one per party slot c; for example,
			// timer 2 for slot 1 is 4039.
			adr = 4034 + spc * 2;
			for (c = 0; c < 2; c++)
			{
				chrNo = app.scr_hensu[430 + c];

				if (chrNo < 0)
				{
					continue;
				}

				// A timer counts down only while that entry's 3878 value is positive; otherwise it
				// is zeroed at once.
				if (app.scr_hensu[3878 + chrNo] > 0)
				{
					if (app.scr_hensu[adr + c] > 0)
					{
						app.scr_hensu[adr + c]--;
					}
				}
				else
				{
					app.scr_hensu[adr + c] = 0;
				}
			}
		}
	}

	/// <summary>
	/// ゲーム中のキーウためのリセット
	/// </summary>
	/// <param name="app">App.</param>
	private void spc_key_init(GameLib app)
	{
		// Empties the ring buffer and clears speed, pattern lock and slide keys for both party
		// slots.
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
		app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
		app.suberi_key[0] = app.suberi_key[1] = 0;
	}

	/// <summary>
	/// 特殊キーバッファから次のキーを取り出す
	/// </summary>
	/// <returns>The key chk.</returns>
	/// <param name="app">App.</param>
	private long spc_key_chk(GameLib app)
	{
		int st, ed;
		long ret = -1;

		st = spc_key_st;
		ed = spc_key_ed;

		// Returns -1 when the buffer is empty or the head has no frames. Otherwise it returns the
		// head key and uses up one frame.
		if (st != ed && spc_key_buff[st][1] > 0)
		{
			ret = spc_key_buff[st][0];
			spc_key_buff[st][1]--;
			if (spc_key_buff[st][1] <= 0)
			{
				spc_key_buff[st][1] = 0;
				// When the head runs out it advances, wrapping from 8 to 0. If that empties the
				// buffer, -2 is returned for this last frame instead of the key.
				st++;
				if (st >= 8)
				{
					st = 0;
				}
				if (st == ed)
				{
					ret = -2;
				}
			}
		}

		spc_key_st = st;

		return ret;
	}

	/// <summary>
	/// 特殊キー設定があることくらいしか
	/// </summary>
	/// <returns>The key info.</returns>
	/// <param name="app">App.</param>
	private int spc_key_info(GameLib app)
	{
		int st, ed;

		st = spc_key_st;
		ed = spc_key_ed;

		// Reports 1 under the same non-empty test spc_key_chk uses, without using up a frame.
		if (st != ed && spc_key_buff[st][1] > 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// 特殊キー設定があることくらいしか
	/// </summary>
	/// <param name="app">App.</param>
	private void spc_key_set(GameLib app, long key, int cnt, int mode)
	{
		int st, ed;
		int flg = 0;
		long preKey;
		short chrSpd;

		st = spc_key_st;
		ed = spc_key_ed;

		// 特殊設定は移動停止か移動中はめる
		if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx))
		{
			// Mode 2, or the player being moved by chr_mov, clears all key state and drops the
			// request.
			app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			app.suberi_key[0] = app.suberi_key[1] = 0;
			spc_key_st = spc_key_ed = 0;
			return;
		}

		// Mode 4 only adjusts an existing entry, so it does nothing on an empty buffer.
		if (mode == 4 && st == ed)
		{
			return;
		}

		// Mode 0 or an empty buffer always replaces the buffer with a single new entry.
		if (mode == 0)
		{
			flg = 1;
		}
		else if (st == ed)
		{
			flg = 1;
		}
		else
		{
			if (mode == 4)
			{
				// Mode 4 cuts the remaining frames to at most 2, takes one away, and keeps at
				// least 1.
				if (spc_key_buff[st][1] > 2)
				{
					spc_key_buff[st][1] = 2;
				}

				spc_key_buff[st][1]--;

				if (spc_key_buff[st][1] <= 0)
				{
					spc_key_buff[st][1] = 1;
				}
			}

			// The speed starts from the base step, is doubled when scr_hensu[4031] > 0, and is
			// halved once the remaining frames fall below 360 / step - 2; with step 4 that
			// threshold is 88.
			chrSpd = (short)(60 / cel_move_cnt);
			if (app.scr_hensu[4031] > 0)
			{
				chrSpd *= 2;		// 移動スピードアップ
			}

			if (spc_key_buff[st][1] < 360 / (60 / cel_move_cnt) - 2)
			{
				chrSpd /= 2;
			}

			app.ply_spd_chg[app.plyIdx] = chrSpd;

			if ((app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
			{
				app.ply_spd_chg[app.ply_sub_num] = chrSpd;
			}

			if ((key & DEF_KEY_MOVE) != 0)	// 移動する入力キーを押していて
			{
				preKey = spc_key_buff[st][0] & DEF_KEY_MOVE;
				key &= DEF_KEY_MOVE;

				if (key != preKey)	// 新旧キーが異なる。つまり方向キーを入れ替えている
				{
					// A new direction locks the pattern and drops the speed to half a step.
					app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
					app.ply_spd_chg[app.plyIdx] = (short)(60 / cel_move_cnt / 2);
					app.chr_ptn_lock[app.plyIdx] = key;

					if ((app.scr_hensu[4084] & 4) != 0)
					{
						app.suberi_key[app.ply_sub_num] = key;
					}

					if ((app.scr_hensu[4084] & 2) != 0 && (app.scr_hensu[4084] & 128) != 0)
					{
						// 補助キャラも移動を入らせる処理( 下記のためのフレーム事処理)
						// 今のキーは、次のフレームで1キーと運ぶためにここで処理を入れている
						app.ply_spd_chg[app.ply_sub_num] = (short)(60 / cel_move_cnt / 2);
						app.gchr_spd[app.ply_sub_num] = (short)(60 / cel_move_cnt / 2);
						app.chr_ptn_lock[0] = key;
						app.chr_ptn_lock[1] = key;

						// Takes half of 60 / step frames off the entry, with integer division
						// (step 4 gives 15 / 2 = 7), keeping at least 1.
						spc_key_buff[st][1] -= 60 / (60 / cel_move_cnt) / 2;
						if (spc_key_buff[st][1] <= 0)
						{
							spc_key_buff[st][1] = 1;
						}
					}

					// Counts repeats of the same changed direction. More than 9 forces a fresh
					// entry with cnt halved.
					if (key == spc_key_buff[st][3])	// 前回と同じキーだったら
					{
						spc_key_buff[st][2]++;
					}
					else
					{
						spc_key_buff[st][2] = 0;
						spc_key_buff[st][3] = key;
					}

					if (spc_key_buff[st][2] > 9)
					{
						flg = 1;
						cnt /= 2;
					}
				}
				else
				{
					app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
					// 速度を調整する
					spc_key_buff[st][1] += 60 / (60 / cel_move_cnt);
					// The same direction adds 60 / step frames (15 at step 4) up to a cap of 360 /
					// step (90). The first time the cap is hit, sound 24 plays, and
					// first_suberi_flg stops it from repeating.
					if (spc_key_buff[st][1] > 360 / (60 / cel_move_cnt))
					{
						if (app.first_suberi_flg == 0)
						{
							snd_req_sub(app, 24, 1);
						}

						app.first_suberi_flg = 4;
						spc_key_buff[st][1] = 360 / (60 / cel_move_cnt);
					}

					spc_key_buff[st][2] = 0;
					spc_key_buff[st][3] = key;
					app.suberi_key[app.plyIdx] = key;
					if ((app.scr_hensu[4084] & 2) == 0)
					{
						app.suberi_key[app.ply_sub_num] = key;
					}
				}

				// A head that has run out of frames is replaced by a new entry.
				if (spc_key_buff[st][1] <= 0)
				{
					flg = 1;
				}
			}
		}

		if (flg != 0)
		{
			// A new entry always resets the buffer to slot 0 alone, so spc_key_ed becomes 1.
			app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			spc_key_st = spc_key_ed = 0;
			st = 0;
		
			// 送られてきた値を、自身の配列に格納。paramもだ
			spc_key_buff[st][3] = spc_key_buff[st][0] = key;
			spc_key_buff[st][1] = cnt;
			spc_key_buff[st][2] = 0;

			// The vector carries on from slot 0's previous values, so it accumulates across resets
			// rather than starting from zero.
			long[] vector = new long[2];
			vector[0] = spc_key_buff[st][4];
			vector[1] = spc_key_buff[st][5];

			spc_key_vect_get(app, key, cnt, vector);

			spc_key_buff[st][4] = vector[0];
			spc_key_buff[st][5] = vector[1];

			st++;
			if(st >= 8)
			{
				st = 0;
			}

			spc_key_ed = st;
		}
	}

	/// <summary>
	/// フレーム数のキービュフォに入れる計算式を取得する
	/// </summary>
	/// <returns>The vect get.</returns>
	/// <param name="key">Key.</param>
	private int key_vect_get(long key)
	{
		int vect = (-1);

		// Two-bit combinations are tested before single bits: 128 with 1 gives 5, 128 with 8 gives
		// 6, 64 with 1 gives 4, 64 with 8 gives 7, and the single bits 128, 64, 1 and 8 give 2, 0,
		// 1 and 3.
		if ((key & 128) != 0 && (key & 1) != 0)
		{
			vect = 5;
		}
		else if ((key & 128) != 0 && (key & 8) != 0)
		{
			vect = 6;
		}
		else if ((key & 64) != 0 && (key & 1) != 0)
		{
			vect = 4;
		}
		else if ((key & 64) != 0 && (key & 8) != 0)
		{
			vect = 7;
		}
		else if ((key & 128) != 0)
		{
			vect = 2;
		}
		else if ((key & 64) != 0)
		{
			vect = 0;
		}
		else if ((key & 1) != 0)
		{
			vect = 1;
		}
		else if ((key & 8) != 0)
		{
			vect = 3;
		}

		// 方向なし
		if (vect == (-1) && gameLibWork.jidou_muki != (-1))
		{
			// With no direction bits, the direction comes from gameLibWork.jidou_muki unless that
			// is also -1.
			vect = gameLibWork.jidou_muki;
		}

		return vect;
	}

	/// <summary>
	/// 簡単なxとyのセットをしていているだけ
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="key">Key.</param>
	/// <param name="cnt">Count.</param>
	/// <param name="_p_vect">P vect.</param>
	private void spc_key_vect_get(GameLib app, long key, int cnt, long[] _p_vect)
	{
		int i;
		int vect = key_vect_get(key);

		if (vect != (-1))
		{
			// Adds cnt times the direction row to each axis; for example, cnt 10 with row {3, 0}
			// and vector {5, 0} gives {35, 0}. A key with no direction leaves the vector
			// unchanged.
			for (i = 0; i < 2; i++)
			{
				long work;
				work = cnt;
				work *= vect_spd_tbl[vect][i];
				work += _p_vect[i];
				_p_vect[i] = work;
			}
		}
	}

	/// <summary>
	/// キャラのパターン制御テーブルをセットする
	/// </summary>
	/// <returns>The ptn ctrl tbl set.</returns>
	/// <param name="app">App.</param>
	/// <param name="idx">Index.</param>
	/// <param name="ptn_idx">Ptn index.</param>
	int gchr_ptn_ctrl_tbl_set(GameLib app, int idx, int ptn_idx)
	{
		// キャラのcpt構造はここに入っている
		GCHR_PTN_CTRL ptnCtrlWork = gchr_ptn_ctrl_work[idx];

		// ptn_idx must be a valid row of this character's tbl.
		PTN_DRAW gptnInfo = ptnCtrlWork.tbl[ptn_idx];
		int ret = 0;

		// A negative frame count in the row marks the end: num is set to -1 and -1 is returned.
		// Otherwise the row index and its count become current.
		if (gptnInfo.cnt >= 0)
		{
			// 番号
			ptnCtrlWork.ptn_idx = (short)ptn_idx;
			ptnCtrlWork.ptn_cnt = gptnInfo.cnt;
		}
		else
		{
			// 停止させるよ
			ptnCtrlWork.num = -1;
			ret = -1;
		}

		return ret;
	}

	/// <summary>
	/// _p_cut stores six shorts per pattern, so pattern 2 uses elements 12 to 17; these are passed
	/// with the position, priority, alpha and zoom to draw_chr_cut.
	/// </summary>
	private void gchr_ptn_draw(GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom)
	{
		short[] cut = new short[6];

		// 切り取った画像のアップ
		cut[0] = _p_cut[ptn * 6];
		cut[1] = _p_cut[ptn * 6 + 1];
		cut[2] = _p_cut[ptn * 6 + 2];
		cut[3] = _p_cut[ptn * 6 + 3];
		cut[4] = _p_cut[ptn * 6 + 4];
		cut[5] = _p_cut[ptn * 6 + 5];

		draw_chr_cut(app, img, x, y, cut[0], cut[1], cut[2], cut[3], cut[4], cut[5], pri, alpha, zoom);
	}

}
