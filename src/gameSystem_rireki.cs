/*
 * Keeps a rolling log of up to 150 shown message lines and draws it as a scrollable history
 * screen, along with a few small helpers. msg_rireki_set moves the four pending screen messages
 * into the log. rireki_init starts the view on the last 17 lines. rireki_draw is then run each
 * frame: it fades the backdrop in over ten frames, then draws the visible lines and scrolls them
 * by drag, inertia, bar or keys. Scroll position is in pixels as itemIdxSta plus itemIdx, at 32
 * pixels per line and a 544-pixel (17-line) view.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Only element 0 is read here: while it is not -1, any running inertia scroll is cancelled.
	/// </summary>
	private int[] drag_start_y = new int[3];

	private void msg_rireki_set(gameSystem.GameLib app)
	{
		for (int i = 0; i < 4; i++)
		{
			// Slots holding an empty string or a single space are skipped, but are still cleared
			// below.
			if (app.save_now_scr_msg[i] != string.Empty && app.save_now_scr_msg[i] != " ")
			{
				// When the log is full, entries 1..149 shift down one, dropping the oldest, and
				// the index steps back so the new line goes into slot 149.
				if (app.scr_keep_msg_idx == 150)
				{
					for (int j = 1; j < 150; j++)
					{
						app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
						app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
					}
					app.scr_keep_msg_idx--;
				}
				app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
				app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
				// Slot 0 is the speaker line: it is flagged 1 so rireki_draw colours it yellow,
				// and the last name and its window code are kept.
				if (i == 0)
				{
					app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[i];
					app.keep_scr_name_idx = app.name_win_cod;
				}
				app.save_now_scr_msg[i] = string.Empty;
				app.scr_keep_msg_idx++;
			}
			app.now_scr_msg[i] = string.Empty;
			app.key_zero_cnt_time = 0;
		}
	}

	private void rireki_init(gameSystem.GameLib app)
	{
		app.itemIdx = 0;
		app.itemIdxSta = ((int)app.scr_keep_msg_idx - 17) * 32;
		if (app.itemIdxSta < 0)
		{
			app.itemIdxSta = 0;
		}
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.genCnt = 0;
		// Starts the ten-frame fade-in counted down in rireki_draw.
		app.genFlg = 10;
	}

	private void rireki_draw(gameSystem.GameLib app)
	{
		int dragMoveX;
		int dragMoveY;
		int dragParam1;
		int dragParam2;
		int dragParam3;
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = 0);
		this.shared_data.sys_window_flg &= -2;
		this.shared_data.sys_window_flg |= 32;
		if (app.genFlg > 0)
		{
			app.genFlg--;
			// The gradation value (10-genFlg)*8 rises 8, 16 … 80, ending on the 80 used once the
			// fade is done.
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, (10 - app.genFlg) * 8, (10 - app.genFlg) * 8, 0);
			if (app.genFlg == 0)
			{
				this.double_touch_init(false);
			}
		}
		else
		{
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 80, 80, 0);
			int topLine = ((int)app.itemIdxSta + (int)app.itemIdx) / 32;
			int lineOffset = ((int)app.itemIdxSta + (int)app.itemIdx) % 32;
			int lineCount = 17;
			if (lineOffset != 0)
			{
				lineCount++;
			}
			this.setClipPush();
			this.setClip(120, 28, 800, 552);
			for (int i = 0; i < lineCount; i++)
			{
				if (i >= (int)app.scr_keep_msg_idx)
				{
					break;
				}
				this.__setColor(app, 16777215);
				// Lines flagged by msg_rireki_set are drawn in 0xFFFF00 instead of white 0xFFFFFF.
				if (app.scr_keep_name_idx[i + topLine] != -1)
				{
					this.__setColor(app, 16776960);
				}
				this._drawString(app.scr_keep_msg[i + topLine], 124, 28 + i * 32 - lineOffset);
			}
			this.setClipPop();
			// The scrollbar and drag area exist only when the log holds at least 17 lines.
			if (app.scr_keep_msg_idx >= 17)
			{
				this.draw_item_bar_analog(app, 892, 92, 382, (int)app.scr_keep_msg_idx * 32, 544, app.itemIdxSta + app.itemIdx);
				this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, 860 + this.screen_ofx, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			app.sftKeyChg = 3;
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				app.rireki_disp_flg = 0;
				if (this.Scr_lock_chk(app))
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 41;
				}
				// Restores a saved genFlg when a kept item index is pending and no memo jump is
				// set.
				if (app.itemIdxKeepFlag && !app.menu_memo_jump)
				{
					app.genFlg = app.genFlgKeep;
					app.itemIdxKeepFlag = false;
				}
			}
			else
			{
				int dragState = this.drag_ctrl(0, out dragMoveX, out dragMoveY, out dragParam1, out dragParam2, out dragParam3, true, 7, 6);
				if (dragMoveY != 0 || app.genCnt != 0)
				{
					if (app.genCnt != 0)
					{
						if (this.drag_start_y[0] != -1)
						{
							app.genCnt = 0;
						}
						else
						{
							// genCnt is a velocity scaled by 65535. Starting from -20*65535, each
							// frame moves 20, then 17, then 14 pixels, decaying to 85% per frame,
							// and stops once under 6 pixels.
							app.itemIdxSta += app.genCnt * -1 / 65535;
							app.genCnt = app.genCnt * 85 / 100;
							if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
							{
								app.genCnt = 0;
							}
						}
						// Either end of the range stops inertia and resets the drag start, so the
						// view cannot overshoot.
						if ((int)(app.itemIdxSta + app.itemIdx) < 0)
						{
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
						else if ((int)(app.itemIdxSta + app.itemIdx + 544) > (int)app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = (short)((int)app.scr_keep_msg_idx * 32 - 544);
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
					}
					else
					{
						dragMoveY *= -1;
						// During a drag the delta is held apart in itemIdx; state 0 commits it to
						// itemIdxSta and clamps it.
						app.itemIdx = (short)dragMoveY;
						if (dragState == 0)
						{
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
							else if ((int)(app.itemIdxSta + 544) > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (short)((int)app.scr_keep_msg_idx * 32 - 544);
							}
						}
						else if (dragState == 1)
						{
							if ((int)(app.itemIdxSta + app.itemIdx) < 0)
							{
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if ((int)(app.itemIdxSta + app.itemIdx + 544) > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (short)((int)app.scr_keep_msg_idx * 32 - 544);
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
						else if (dragState >= 6 && dragState <= 9)
						{
							// States 6–9 and 14–17 start inertia at 20, 30, 40 or 50 pixels per
							// frame, in opposite directions.
							app.genCnt = -(20 + (dragState - 6) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
						else if (dragState >= 14 && dragState <= 17)
						{
							app.genCnt = (20 + (dragState - 14) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
					}
				}
				else if ((app.joy & 4503599627370496L) != 0L)
				{
					int barPos = this.get_analog_item_bar_cur_pos(app, 124, 317, 0, 2);
					// Maps the bar cursor onto the scroll range: with 27 lines, position 317 gives
					// 320 (bottom) and 158 gives 159.
					int barRatio = barPos * 65535 / 317;
					app.itemIdxSta = (short)((int)(app.scr_keep_msg_idx - 17) * 32 * barRatio / 65535);
					if (app.itemIdxSta < 0)
					{
						app.itemIdxSta = 0;
					}
				}
				else if ((int)app.scr_keep_msg_idx > 17)
				{
					// These keys step one line; at the top, up wraps to the bottom, and at the
					// exact bottom, down wraps to 0.
					if ((app.joyCnt & 1L) != 0L)
					{
						if ((int)app.itemIdxSta > 0)
						{
							app.itemIdxSta -= 32;
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						else
						{
							app.itemIdxSta = (short)(((int)app.scr_keep_msg_idx - 17) * 32);
							if (app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						app.itemIdx = 0;
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						if ((int)(app.itemIdxSta + 544) == (int)app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = 0;
						}
						else
						{
							app.itemIdxSta += 32;
							if ((int)(app.itemIdxSta + 544) > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (short)((int)app.scr_keep_msg_idx * 32 - 544);
							}
						}
						app.itemIdx = 0;
					}
				}
			}
		}
		this.cock_waku_draw(app, 0);
	}

	/// <summary>
	/// Returns 10 when kakin_gatya_flg is 1, otherwise 11.
	/// </summary>
	private int gacha_renzoku_max_get(gameSystem.GameLib app)
	{
		int max = 11;
		if (app.kakin_gatya_flg == 1)
		{
			max = 10;
		}
		return max;
	}

	private void kakin_sel_ctrl_init(gameSystem.GameLib app, int sel)
	{
		int selCount = 4;
		// Sets up selection control 0 with four choices, starting at sel.
		this.sel_ctrl_init(app, 0, sel, selCount);
	}

	public void DrawInit2D(gameSystem.GameLib app)
	{
		this.draw_2d_req_init(app);
	}

	/// <summary>
	/// Forwards to draw_2d_req; wait defaults to 0.
	/// </summary>
	public void Draw2D(gameSystem.GameLib app, int efe_no, int x, int y, int wait = 0)
	{
		this.draw_2d_req(app, efe_no, x, y, wait);
	}
}
