/*
 * Per-frame input handling and the frame driver for gameSystem. onTouchEvent turns up to three
 * Unity touches, or the left mouse button, into begin, move and end events on three pointer slots,
 * and onTouchEventSub writes them as canvas coordinates into the touch ring buffer selected by
 * sys_touch_swap. old_mv_x/old_mv_y are the shared slot state: -1 means the slot is up, any other
 * value is the last raw position of a held slot. game_exec runs the frame in a fixed order: input,
 * controllers, the in-app point purchase flow driven by kakin_req_flg, painting, a short startup
 * sequence through gameWork.gameMode, and registering on-screen key regions. Helpers size the
 * screen, reset state and map keyboard or gamepad buttons.
 */
using Binding = Glb.Binding;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Called from game_exec only when not_render_flg is 0. Touch positions are cleared first so
	/// that touch_pos, first_touch_pos and last_touch_pos describe only this call's input.
	/// </summary>
	public void onTouchEvent()
	{
		int pos_x;
		int pos_y;
		int i;
		int cur_no;
		int idx;
		int touch_num;
		int pad_w;
		int pad_h;
		int ofp_type = 0;
		touch_pos_clr();
		flick_end_flg = 0;
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			onKeyEventBack(0);
		}
		else if (Input.GetKeyDown(KeyCode.Menu))
		{
			onKeyEventMenu();
		}
		else
		{
			icade_key_event_chk();
		}
		pos_x = (pos_y = 0);
		if (ofp_type == 0)
		{
			touch_num = Input.touchCount;
			// Slot tables are walked with a limit of 3, so extra touches are ignored.
			if (touch_num > 3)
			{
				touch_num = 3;
			}
			for (i = 0; i < Input.touchCount; i++)
			{
				if (i >= 3)
				{
					break;
				}
				Touch touch = Input.GetTouch(i);
				pos_x = (int)touch.position.x;
				pos_y = (int)touch.position.y;
				// Unity reports y from the bottom edge; this flips it to a top-left origin, and a
				// nonzero screen_rotate mirrors both axes.
				pos_y = camera.pixelHeight - pos_y;
				if (screen_rotate != 0)
				{
					pos_x = camera.pixelWidth - pos_x;
					pos_y = camera.pixelHeight - pos_y;
				}
				// Screen pixels become view coordinates, e.g. pos_x 500 with view_x 20 and
				// view_scale 2 gives 240.
				key_newx[i] = (int)((float)(pos_x - view_x) / view_scale);
				key_newy[i] = (int)((float)(pos_y - view_y) / view_scale);
				// Box used by getPointerId: moving touches use width 0 and height 80, other phases
				// use 26 on both axes.
				pad_w = 0;
				pad_h = 80;
				if (touch.phase != TouchPhase.Moved)
				{
					pad_w = 26;
					pad_h = 26;
				}
				// With sys_save[18] at 0 the finger id is the slot. Ids of 3 or more are looked up
				// by position, first with the base box and then with it doubled (e.g. 26x26, then
				// 52x52). If that still fails, the touch falls back to slot 2.
				if (gameLibWork.sys_save[18] == 0)
				{
					key_newidx[i] = touch.fingerId;
					if (key_newidx[i] >= 3)
					{
						int mul = 1;
						key_newidx[i] = -1;
						for (; key_newidx[i] == -1 && mul < 3; mul++)
						{
							key_newidx[i] = getPointerId(key_newx[i], key_newy[i], pad_w * mul, pad_h * mul);
						}
					}
					if (key_newidx[i] == -1)
					{
						key_newidx[i] = 2;
					}
				}
				else
				{
					// Here the slot comes from position alone and may stay -1, which later loops
					// skip.
					key_newidx[i] = getPointerId(key_newx[i], key_newy[i], pad_w, pad_h);
				}
			}
			for (i = 0; i < touch_num; i++)
			{
				cur_no = i;
				Touch touch = Input.GetTouch(i);
				switch (touch.phase)
				{
				case TouchPhase.Began:
				case TouchPhase.Stationary:
				{
					for (int k = 0; k < 3; k++)
					{
						key_flgp[k] = 0;
					}
					for (int k = 0; k < touch_num; k++)
					{
						pos_x = key_newx[k];
						pos_y = key_newy[k];
						idx = key_newidx[k];
						if (idx != -1)
						{
							key_flgp[k] = 1;
						}
					}
					// key_old_posi_work_init leaves the held-slot count at -1; it is raised to 0
					// before counting begins.
					if (sys_key_old_cnt < 0)
					{
						sys_key_old_cnt = 0L;
					}
					// Each flagged touch whose slot is still up gets a begin event, and the
					// held-slot count grows by one per begin.
					for (int k = 0; k < 3; k++)
					{
						if (key_flgp[k] != 0 && old_mv_x[key_newidx[k]] == -1)
						{
							onTouchEventSub(key_newidx[k], key_newx[k], key_newy[k], 0);
							sys_key_old_cnt++;
						}
					}
					// Only the first two touches refresh the stored positions and spawn a
					// particle. Particles also need sys_save[46] set and no interstitial showing.
					if (i < 2)
					{
						if (gameLibWork.sys_save[46] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
						{
							Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
						}
						set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						if (touch.phase == TouchPhase.Began)
						{
							set_first_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
						}
					}
					break;
				}
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
				{
					// If at least as many slots are held as there are touches, every held slot no
					// longer under a current touch is released, plus the ending touch's own slot.
					// Each release lowers touch_num, and the result becomes the new held count.
					// Example: slots 0 and 1 held, touch 1 ends, so slot 1 is released and the
					// count goes from 2 to 1. touch_num is then restored for the move pass.
					int save_num = touch_num;
					if (sys_key_old_cnt >= touch_num)
					{
						for (int k = 0; k < 3; k++)
						{
							key_flgp[k] = 1;
						}
						for (int k = 0; k < touch_num; k++)
						{
							pos_x = key_newx[k];
							pos_y = key_newy[k];
							idx = key_newidx[k];
							if (idx != -1)
							{
								key_flgp[idx] = 0;
							}
						}
						if (key_newidx[cur_no] != -1)
						{
							key_flgp[key_newidx[cur_no]] = 1;
						}
						for (int k = 0; k < 3; k++)
						{
							if (key_flgp[k] != 0 && old_mv_x[k] != -1)
							{
								onTouchEventSub(k, old_mv_x[k], old_mv_y[k], 1);
								touch_num--;
							}
						}
					}
					else
					{
						// Otherwise only the ending touch's slot is released, and only if it is
						// held.
						idx = key_newidx[cur_no];
						if (idx != -1 && old_mv_x[idx] != -1)
						{
							onTouchEventSub(idx, old_mv_x[idx], old_mv_y[idx], 1);
						}
					}
					set_last_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
					sys_key_old_cnt = touch_num;
					touch_num = save_num;
					break;
				}
				}
				// For Moved, no touch is excluded from the move pass; otherwise the touch just
				// handled above is skipped.
				if (touch.phase == TouchPhase.Moved)
				{
					cur_no = -1;
				}
				for (int k = 0; k < touch_num; k++)
				{
					if (key_newidx[k] == -1)
					{
						continue;
					}
					pos_x = key_newx[k];
					pos_y = key_newy[k];
					idx = key_newidx[k];
					if (k == cur_no || old_mv_x[idx] == -1)
					{
						continue;
					}
					// A move event is sent when the position changed or the phase is Moved;
					// onTouchEventSub still drops steps under 3 pixels.
					if (old_mv_x[idx] != pos_x || old_mv_y[idx] != pos_y || touch.phase == TouchPhase.Moved)
					{
						onTouchEventSub(idx, pos_x, pos_y, 2);
						if (k < 2)
						{
							if (gameLibWork.sys_save[46] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
							{
								Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
							}
							set_touch_pos(key_newidx[k], key_newx[k], key_newy[k]);
						}
					}
				}
			}
			// pinch_old_dist of 9999 means no baseline yet. While pinch_flg is 0 the baseline
			// stays fixed until the distance drifts more than 50 pixels, e.g. from 200 to 260.
			// After that it follows every frame: 3 when the distance grew by more than 3, 2 when
			// it shrank by more than 3, else 1.
			if (Input.touchCount >= 2)
			{
				Touch first_touch = Input.GetTouch(0);
				Touch second_touch = Input.GetTouch(1);
				pinch_dist = Vector2.Distance(first_touch.position, second_touch.position);
				if (pinch_old_dist != 9999f)
				{
					float diff = pinch_dist - pinch_old_dist;
					if (pinch_flg == 0)
					{
						if (diff < 0f)
						{
							diff *= -1f;
						}
						if (diff > 50f)
						{
							pinch_flg = 1;
							// Starting a pinch clears touch positions.
							touch_pos_clr();
						}
					}
					else if (diff > 3f)
					{
						pinch_flg = 3;
					}
					else if (diff < -3f)
					{
						pinch_flg = 2;
					}
					else
					{
						pinch_flg = 1;
					}
				}
				if (pinch_flg != 0 || pinch_old_dist == 9999f)
				{
					pinch_old_dist = pinch_dist;
				}
			}
			else
			{
				// With fewer than two touches the pinch state resets, and stored positions are
				// cleared if a pinch had been active.
				if (pinch_flg != 0)
				{
					touch_pos_clr();
				}
				pinch_flg = 0;
				pinch_old_dist = 9999f;
			}
			return;
		}
		// Mouse input is handled only while the left button is pressed, held or released this
		// frame, and it always uses entry 0.
		if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0) && !Input.GetMouseButton(0))
		{
			return;
		}
		i = (cur_no = 0);
		touch_num = 1;
		pad_w = 0;
		pad_h = 80;
		if (!Input.GetMouseButton(0))
		{
			pad_w = 26;
			pad_h = 26;
		}
		Vector3 mousePosition = Input.mousePosition;
		pos_x = (int)mousePosition.x;
		pos_y = (int)Input.mousePosition.y;
		pos_y = camera.pixelHeight - pos_y;
		if (screen_rotate != 0)
		{
			pos_x = camera.pixelWidth - pos_x;
			pos_y = camera.pixelHeight - pos_y;
		}
		key_newx[cur_no] = (int)((float)(pos_x - view_x) / view_scale);
		key_newy[cur_no] = (int)((float)(pos_y - view_y) / view_scale);
		if (gameLibWork.sys_save[18] == 0)
		{
			key_newidx[0] = 0;
			if (key_newidx[0] >= 3)
			{
				key_newidx[0] = getPointerId(key_newx[cur_no], key_newy[cur_no], pad_w, pad_h);
			}
		}
		else
		{
			key_newidx[0] = getPointerId(key_newx[cur_no], key_newy[cur_no], pad_w, pad_h);
		}
		// Press or hold mirrors the touch Began path. Here key_flgp is indexed by slot rather than
		// by touch entry.
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
		{
			for (i = 0; i < 3; i++)
			{
				key_flgp[i] = 0;
			}
			for (i = 0; i < touch_num; i++)
			{
				pos_x = key_newx[i];
				pos_y = key_newy[i];
				idx = key_newidx[i];
				if (idx != -1)
				{
					key_flgp[idx] = 1;
				}
			}
			if (sys_key_old_cnt < 0)
			{
				sys_key_old_cnt = 0L;
			}
			for (i = 0; i < 3; i++)
			{
				if (key_flgp[i] != 0 && old_mv_x[i] == -1)
				{
					onTouchEventSub(i, key_newx[i], key_newy[i], 0);
					sys_key_old_cnt++;
				}
			}
			if (gameLibWork.sys_save[46] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
			{
				Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
			}
			set_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
			if (Input.GetMouseButtonDown(0))
			{
				set_first_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			int save_num = touch_num;
			if (sys_key_old_cnt >= touch_num)
			{
				for (i = 0; i < 3; i++)
				{
					key_flgp[i] = 1;
				}
				for (i = 0; i < touch_num; i++)
				{
					pos_x = key_newx[i];
					pos_y = key_newy[i];
					idx = key_newidx[i];
					if (idx != -1)
					{
						key_flgp[idx] = 0;
					}
				}
				if (key_newidx[cur_no] != -1)
				{
					key_flgp[key_newidx[cur_no]] = 1;
				}
				for (i = 0; i < 3; i++)
				{
					if (key_flgp[i] != 0 && old_mv_x[i] != -1)
					{
						onTouchEventSub(i, old_mv_x[i], old_mv_y[i], 1);
						touch_num--;
					}
				}
			}
			else
			{
				idx = key_newidx[cur_no];
				if (idx != -1 && old_mv_x[idx] != -1)
				{
					onTouchEventSub(idx, old_mv_x[idx], old_mv_y[idx], 1);
				}
			}
			set_last_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
			sys_key_old_cnt = touch_num;
			touch_num = save_num;
		}
		if (Input.GetMouseButton(0))
		{
			cur_no = -1;
		}
		// Unlike the touch pass, a move needs a real position change, and entry 0 refreshes its
		// stored position and particle even without movement.
		for (i = 0; i < touch_num; i++)
		{
			if (key_newidx[i] == -1)
			{
				continue;
			}
			pos_x = key_newx[i];
			pos_y = key_newy[i];
			idx = key_newidx[i];
			if (i != cur_no && old_mv_x[idx] != -1)
			{
				if (old_mv_x[idx] != pos_x || old_mv_y[idx] != pos_y)
				{
					onTouchEventSub(idx, pos_x, pos_y, 2);
				}
			}
			if (i == 0)
			{
				if (gameLibWork.sys_save[46] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
				{
					Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
				}
				set_touch_pos(key_newidx[i], key_newx[i], key_newy[i]);
			}
		}
	}

	/// <summary>
	/// ev 0 is begin, 1 is end and 2 is move; the buffer stores them as types 0, 2 and 1.
	/// </summary>
	public void onTouchEventSub(int idx, int x, int y, int ev)
	{
		// Small moves are dropped without updating the stored position, so drift adds up. From
		// 100, a move to 102 is ignored, but a later 104 (dx 4) is accepted.
		if (ev == 2)
		{
			int dx = old_mv_x[idx] - x;
			int dy = old_mv_y[idx] - y;
			if (dx < 0)
			{
				dx *= -1;
			}
			if (dy < 0)
			{
				dy *= -1;
			}
			if (dx < 3 && dy < 3)
			{
				return;
			}
		}
		// The raw view position is kept before conversion, so later calls compare against
		// key_newx/key_newy values.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;
		// With the canvas turned 180 degrees, the far-corner offset is computed once (the -9999
		// sentinel), then coordinates are mirrored inside the touch screen area.
		if (canvas_rotate == 180f)
		{
			if (calac_key_x == -9999)
			{
				calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
				calac_key_y = sys_height - (touch_offheight + touch_screen_height);
			}
			x -= calac_key_x;
			y -= calac_key_y;
			x = touch_screen_width - x;
			y = touch_screen_height - y;
		}
		else
		{
			x -= touch_offwidth;
			y -= touch_offheight;
		}
		// old_mv_x2/old_mv_y2 keep the converted canvas position for the slot.
		x = (int)((float)x / canvas_scale);
		y = (int)((float)y / canvas_scale);
		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;
		// The write index is taken before incrementing and wraps modulo SYS_TOUCH_MAX, so older
		// entries are overwritten in ring order. Each entry holds type, x and y.
		int no = sys_touch_on_cnt[sys_touch_swap]++;
		sys_touch_on_cnt[sys_touch_swap] %= SYS_TOUCH_MAX;
		switch (ev)
		{
		case 0:
			shared_data.touch_sensor_flg = 1;
			sys_touch_on_buff[sys_touch_swap, no, 0] = 0;
			sys_touch_on_buff[sys_touch_swap, no, 1] = x;
			sys_touch_on_buff[sys_touch_swap, no, 2] = y;
			break;
		case 1:
			sys_touch_on_buff[sys_touch_swap, no, 0] = 2;
			sys_touch_on_buff[sys_touch_swap, no, 1] = x;
			sys_touch_on_buff[sys_touch_swap, no, 2] = y;
			// Ending marks the slot up again, which lets the next begin on this slot fire.
			old_mv_x[idx] = -1;
			old_mv_y[idx] = -1;
			old_mv_x2[idx] = -1;
			old_mv_y2[idx] = -1;
			break;
		case 2:
			sys_touch_on_buff[sys_touch_swap, no, 0] = 1;
			sys_touch_on_buff[sys_touch_swap, no, 1] = x;
			sys_touch_on_buff[sys_touch_swap, no, 2] = y;
			break;
		}
	}

	/// <summary>
	/// Clamps to 0..disp_width and 0..disp_height; -1 from touch_pos_clr means no position this
	/// frame.
	/// </summary>
	public void set_touch_pos(int idx, int x, int y)
	{
		touch_pos_x[idx] = x;
		touch_pos_y[idx] = y;
		if (touch_pos_x[idx] < 0)
		{
			touch_pos_x[idx] = 0;
		}
		else if (touch_pos_x[idx] > disp_width)
		{
			touch_pos_x[idx] = disp_width;
		}
		if (touch_pos_y[idx] < 0)
		{
			touch_pos_y[idx] = 0;
		}
		else if (touch_pos_y[idx] > disp_height)
		{
			touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Same clamping as set_touch_pos, for the position where a touch ended.
	/// </summary>
	public void set_last_touch_pos(int idx, int x, int y)
	{
		last_touch_pos_x[idx] = x;
		last_touch_pos_y[idx] = y;
		if (last_touch_pos_x[idx] < 0)
		{
			last_touch_pos_x[idx] = 0;
		}
		else if (last_touch_pos_x[idx] > disp_width)
		{
			last_touch_pos_x[idx] = disp_width;
		}
		if (last_touch_pos_y[idx] < 0)
		{
			last_touch_pos_y[idx] = 0;
		}
		else if (last_touch_pos_y[idx] > disp_height)
		{
			last_touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Same clamping, for the position where a touch began.
	/// </summary>
	public void set_first_touch_pos(int idx, int x, int y)
	{
		first_touch_pos_x[idx] = x;
		first_touch_pos_y[idx] = y;
		if (first_touch_pos_x[idx] < 0)
		{
			first_touch_pos_x[idx] = 0;
		}
		else if (first_touch_pos_x[idx] > disp_width)
		{
			first_touch_pos_x[idx] = disp_width;
		}
		if (first_touch_pos_y[idx] < 0)
		{
			first_touch_pos_y[idx] = 0;
		}
		else if (first_touch_pos_y[idx] > disp_height)
		{
			first_touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Clears all three slots of current, first and last positions to -1.
	/// </summary>
	public void touch_pos_clr()
	{
		for (int i = 0; i < 3; i++)
		{
			touch_pos_x[i] = -1;
			touch_pos_y[i] = -1;
			last_touch_pos_x[i] = -1;
			last_touch_pos_y[i] = -1;
			first_touch_pos_x[i] = -1;
			first_touch_pos_y[i] = -1;
		}
	}

	/// <summary>
	/// Called once from gameMode 0 to pass the point maximum to Binding.
	/// </summary>
	public void priritec_kakin_init()
	{
		Binding.priritec_point_max_set(14999);
	}

	/// <summary>
	/// Touch input is skipped on frames that not_flip_cnt_ctrl marks as not rendered. The
	/// controller and key steps still run every frame.
	/// </summary>
	public void game_exec()
	{
		int key_move_flg = 0;
		if (not_render_flg == 0)
		{
			onTouchEvent();
			double_touch_ctrl();
		}
		Slb.SndDrv.snd_drv_ctrl();
		sys_touch_ctrl();
		key_ctrl();
		icade_key_ctrl();
		sys_key_req(-2, -1, -1, -1, -1, 0, 0);
		drag_area_reset();
		// Code 8 means a purchase plugin session is open. Until both pause flags are clear, the
		// frame only fills the screen and returns.
		if (kakin_req_flg == 8)
		{
			if (GSYS.next_pause_wait == 0 && GSYS.next_pause_on == 0)
			{
				// The dialog is polled every frame; any result other than -1 ends the frame here.
				if (Binding.priritec_point_dialog() != -1)
				{
					return;
				}
				int add_point = Binding.user_priritec_point_add_get();
				kakin_point_set(gameLibWork, add_point);
				// Analytics are sent only for buys started with ads still enabled that have since
				// turned ads off.
				if (admob_cancel_item_buy_chk == 1)
				{
					if (ad_disable_chk())
					{
						if (gameLibWork.scr_flg[229] == 0)
						{
							analytics_send_idx(gameLibWork, 93, 1L);
						}
						else
						{
							analytics_send_idx(gameLibWork, 94, 1L);
						}
					}
					admob_cancel_item_buy_chk = 0;
				}
				if (ad_disable_chk())
				{
					ad_banner_hide(gameLibWork);
				}
				first_exec_flg = 2;
				Binding.priritec_plugin_end();
				kakin_req_flg = 0;
			}
			else
			{
				fillRectRGB(0, 0, screen_width, screen_height, 255 << 24, -1, 1);
				return;
			}
		}
		// Painting happens only when no request is pending or an answer or cancel flag is set.
		// Request frames do not paint.
		if (kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0)
		{
			paint(gameLibWork);
		}
		else if (kakin_req_flg == 6)
		{
			kakin_req_flg = 8;
			admob_cancel_item_buy_chk = 1;
			if (ad_disable_chk())
			{
				admob_cancel_item_buy_chk = 0;
			}
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		}
		else if (kakin_req_flg == 7)
		{
			kakin_req_flg = 8;
			admob_cancel_item_buy_chk = 0;
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		}
		else if (kakin_req_flg != 0)
		{
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		}
		vib_ctrl();
		jingle_play_chk();
		// Startup runs 0 (one-time init), then 1 or 2, then 3, then 4 and beyond, one step per
		// frame. Mode 3's not_flip_cnt of 2 becomes three unrendered frames in not_flip_cnt_ctrl.
		switch (gameWork.gameMode)
		{
		case 0:
			shared_data.sys_window_flg = 32;
			shared_data.syswindow_key_on_wait = 0;
			shared_data.crack_flg = crack_chk();
			model_name = Binding.model_name_get();
			xplay_ctrl_init();
			notify_ctrl_init();
			priritec_kakin_init();
			gameWork.gameMode = 1;
			break;
		case 1:
		case 2:
			gameWork.gameMode = 3;
			break;
		case 3:
			gameLibWork.not_flip_cnt = 2;
			gameWork.gameMode = 4;
			break;
		default:
		{
			xplay_ctrl();
			if (shared_data.key_spr_not_draw == 0)
			{
				// Window bits in 0x221 cancel the key-on wait.
				if ((shared_data.sys_window_flg & 0x221) != 0)
				{
					shared_data.syswindow_key_on_wait = 0;
				}
				if (gameLibWork.heal_auto_pha == 0 && (shared_data.syswindow_key_on_wait > 0 || ((shared_data.sys_window_flg & 0x101) == 0 && (((shared_data.sys_window_flg & 32) == 0 && (shared_data.sys_window_flg & 16) != 0) || (shared_data.sys_window_flg & 47) == 0))))
				{
					if (select_btn_typ_get(gameLibWork) != 0)
					{
						int scale = 100;
						int btn_x = 726 + disp_size_ofs;
						int btn_y = 448 + screen_ofy;
						// The select button region is the image size plus 40 on each axis; scale
						// 100 leaves it unchanged.
						sys_key_req(10, btn_x, btn_y, (get_sys_image_size(0, 0) + 40) * scale / 100, (get_sys_image_size(0, 1) + 40) * scale / 100, 1, 2);
					}
					// The direction pad is registered only when sys_save[28] exceeds 1 and
					// sys_save[31] is 0; xplay_ctrl sets sys_save[31] when a controller key is
					// seen.
					if (gameLibWork.sys_save[28] > 1 && gameLibWork.sys_save[31] == 0)
					{
						if ((shared_data.sys_window_flg & 16) != 0 && shared_data.syswindow_key_on_wait < 13)
						{
							shared_data.syswindow_key_on_wait = 13;
						}
						if ((gameLibWork.joy & DEF_KEY_MOVE) == 0L)
						{
							shared_data.key_deg = -1;
						}
						int key_x = 44 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
						int key_y = 340 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
						int key_margin = 60;
						int key_w = get_sys_image_size(2, 0);
						int key_h = get_sys_image_size(2, 1);
						if (gameLibWork.sys_save[28] == 3)
						{
							// At sys_save[28] 3 the pad is enlarged to 120%. A 60-pixel margin is
							// then split around it, so a 200-wide image becomes a 300-wide region
							// starting 30 left of key_x.
							key_w = key_w * 120 / 100;
							key_h = key_h * 120 / 100;
						}
						key_move_flg = 1;
						sys_key_req_num_tag(0, 6);
						sys_key_req(KEY_DIR_MOVE, key_x - key_margin / 2, key_y - key_margin / 2, key_w + key_margin, key_h + key_margin, 1, 3);
						if (gameLibWork.menu_return[0] == 0)
						{
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
					}
				}
				else if ((shared_data.sys_window_flg & 1) != 0)
				{
					sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 2, 2);
				}
				if (gameLibWork.menu_return[0] == 1)
				{
					shared_data.menuKeyChk = _KEY_DIR_SOFT1;
				}
			}
			else
			{
				shared_data.menuKeyChk = _KEY_DIR_SOFT1;
			}
			// -914 is the complement of 0x391, so bits 0x001, 0x010, 0x080, 0x100 and 0x200 are
			// cleared each frame, while 0x020 survives.
			shared_data.sys_window_flg &= -914;
			if (shared_data.syswindow_key_on_wait > 0)
			{
				shared_data.syswindow_key_on_wait--;
			}
			break;
		}
		}
		notify_ctrl();
		// key_deg is reset on any frame where the direction pad was not registered.
		if (key_move_flg == 0)
		{
			shared_data.key_deg = -1;
		}
		// The -3 key request is withheld until key_off_stop_cnt has counted down to zero.
		if (shared_data.key_off_stop_cnt > 0)
		{
			shared_data.key_off_stop_cnt--;
		}
		else
		{
			sys_key_req(-3, -1, -1, -1, -1, 0, 0);
		}
		sys_key_ctrl_end();
		drag_area_clr();
	}

	/// <summary>
	/// A pending not_flip_cnt of n becomes n + 1 unrendered frames, decremented once per call.
	/// </summary>
	public void not_flip_cnt_ctrl()
	{
		not_render_flg = 0;
		if (gameLibWork.not_flip_cnt > 0)
		{
			gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
			gameLibWork.not_flip_cnt = 0;
		}
		if (gameLibWork.not_flip_cnt_w > 0)
		{
			gameLibWork.not_flip_cnt_w--;
			not_render_flg = 1;
		}
	}

	/// <summary>
	/// Puts all three slots in the up state; the held count of -1 is clamped to 0 on the next
	/// begin.
	/// </summary>
	private void key_old_posi_work_init()
	{
		for (int i = 0; i < 3; i++)
		{
			old_mv_x[i] = (old_mv_y[i] = -1);
		}
		old_ev_time = 0L;
		sys_key_old_cnt = -1L;
		last_mv_y = (last_mv_x = -1);
		last_mv_timer = 0;
	}

	/// <summary>
	/// Clears 35 object and 200 texture deletion flags and the battle texture flags.
	/// </summary>
	private void obj_del_flg_ini()
	{
		for (int i = 0; i < 35; i++)
		{
			cobj_data_del_flg[i] = false;
		}
		for (int i = 0; i < 200; i++)
		{
			cobj_tex_del_flg[i] = false;
		}
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;
	}

	/// <summary>
	/// Resets back and menu keys, camera effects, touch slots, key requests and pinch state, then
	/// rebuilds tables, canvas and menu.
	/// </summary>
	public void game_sys_init()
	{
		backKeyTrg = (backKeyChk = 0L);
		backKeyPadFlg = 0;
		backKeyOnFlg = 0;
		touch_time = 0L;
		req_efe_idx = 0;
		req_efe_idx2 = 0;
		req_star3_efe_delete = false;
		cam_shake_time = 0;
		cam_shake_time2 = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg[0] = false;
		cam_flush_flg[1] = false;
		cam_flush_flg[2] = false;
		menuKeyTrg = 0L;
		shared_data.menuKeyChk = 0L;
		key_old_posi_work_init();
		sys_key_init(640, 960);
		sys_key_req_init();
		obj_del_flg_ini();
		gameLibWork.vib_cnt = 0;
		sjis_tbl_set();
		appCanvas(gameLibWork);
		menu_init();
		pinch_flg = 0;
	}

	/// <summary>
	/// Vibrates once per frame while vib_cnt is positive, so a count of n gives n consecutive
	/// calls.
	/// </summary>
	public void vib_ctrl()
	{
		if (gameLibWork.vib_cnt > 0)
		{
			UnityEngine.Handheld.Vibrate();
			gameLibWork.vib_cnt--;
		}
	}

	/// <summary>
	/// Fits the 960x640 layout to the camera's aspect ratio. A narrower ratio keeps width 960 and
	/// centers vertically: 4:3 gives height 720 and screen_ofy 40. A wider one keeps height 640 and
	/// centers horizontally: 16:9 gives width 1137 and screen_ofx 88.
	/// </summary>
	private void set_screen_size()
	{
		screen_width = 960;
		screen_height = 640;
		screen_ofx = (screen_ofy = 0);
		screen_rotate = 0;
		disp_size_ofs = 0;
		set_draw_ofs(0f, 0f);
		float aspect = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.main_camear.pixelHeight;
		float width = 640f * aspect;
		if (width < 960f)
		{
			float height = 960f / aspect;
			screen_width = 960;
			screen_height = (int)height;
			screen_ofy = (screen_height - 640) / 2;
			set_draw_ofs(0f, screen_ofy);
		}
		else
		{
			screen_width = (int)width;
			screen_height = 640;
			screen_ofx = (screen_width - 960) / 2;
			disp_size_ofs = screen_ofx;
			set_draw_ofs(screen_ofx, 0f);
		}
	}

	/// <summary>
	/// Returns element 66 of the loaded buffer when data_idx_load reports more than 0, else 0.
	/// </summary>
	public int auto_sign_in_chk()
	{
		int result = 0;
		if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON) > 0)
		{
			result = gameLibWork.any_buff[66];
		}
		return result;
	}

	/// <summary>
	/// xplay_chk is evaluated once. The counter starts at 0, so the first xplay_ctrl call polls at
	/// once.
	/// </summary>
	private void xplay_ctrl_init()
	{
		xplay_flg = xplay_chk();
		xplay_chk_cnt = 0;
	}

	private void xplay_ctrl()
	{
		// The key check is polled once every 30 + 1 frames. sys_save[31] is
		// written only when its value changes.
		if (xplay_flg != 0)
		{
			if (xplay_chk_cnt == 0)
			{
				if (xplay_key_chk() != 0)
				{
					if (gameLibWork.sys_save[31] == 0)
					{
						gameLibWork.sys_save[31] = 1;
					}
					icade_btn_on_cnt = 99999;
				}
				else
				{
					if (gameLibWork.sys_save[31] != 0)
					{
						gameLibWork.sys_save[31] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = 30;
			}
			else
			{
				xplay_chk_cnt--;
			}
		}
		else if (icade_btn_on_cnt > 0)
		{
			if (gameLibWork.sys_save[31] == 0)
			{
				gameLibWork.sys_save[31] = 1;
			}
		}
		else if (gameLibWork.sys_save[31] != 0)
		{
			gameLibWork.sys_save[31] = 0;
		}
	}

	private bool xplay_key_down_chk(KeyCode keycode)
	{
		return Input.GetKeyDown(keycode);
	}

	/// <summary>
	/// Always returns -1.
	/// </summary>
	private int iphone_game_controller_ctrl()
	{
		int result = -1;
		return result;
	}

	/// <summary>
	/// Android gets the "Android" prefix. Editor, Windows and other platforms get null; the last
	/// group also records the platform name once in ama_key_str_back.
	/// </summary>
	private string GetPlatformPrefix()
	{
		switch (UnityEngine.Application.platform)
		{
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.WindowsEditor:
			return null;
		default:
			if (ama_key_str_back == null)
			{
				ama_key_str_back = string.Empty + UnityEngine.Application.platform;
			}
			return null;
		}
	}

	private bool Input_GetButton(int no)
	{
		// A null prefix is not cached, so GetPlatformPrefix runs on every call in that case.
		if (ama_key_str == null)
		{
			ama_key_str = GetPlatformPrefix();
		}
		// With no prefix, buttons map to the keyboard: 0 to 3 are up, down, right and left arrows;
		// 4 to 9 are A, B, X, Y, R and L; 10 is P, 11 is M and 12 is H.
		if (ama_key_str == null)
		{
			switch (no)
			{
			case 0:
				if (Input.GetKey(KeyCode.UpArrow))
				{
					return true;
				}
				break;
			case 1:
				if (Input.GetKey(KeyCode.DownArrow))
				{
					return true;
				}
				break;
			case 2:
				if (Input.GetKey(KeyCode.RightArrow))
				{
					return true;
				}
				break;
			case 3:
				if (Input.GetKey(KeyCode.LeftArrow))
				{
					return true;
				}
				break;
			case 4:
				if (Input.GetKey(KeyCode.A))
				{
					return true;
				}
				break;
			case 5:
				if (Input.GetKey(KeyCode.B))
				{
					return true;
				}
				break;
			case 6:
				if (Input.GetKey(KeyCode.X))
				{
					return true;
				}
				break;
			case 7:
				if (Input.GetKey(KeyCode.Y))
				{
					return true;
				}
				break;
			case 8:
				if (Input.GetKey(KeyCode.R))
				{
					return true;
				}
				break;
			case 9:
				if (Input.GetKey(KeyCode.L))
				{
					return true;
				}
				break;
			case 11:
				if (Input.GetKey(KeyCode.M))
				{
					return true;
				}
				break;
			case 10:
				if (Input.GetKey(KeyCode.P))
				{
					return true;
				}
				break;
			case 12:
				if (Input.GetKey(KeyCode.H))
				{
					return true;
				}
				break;
			}
			return false;
		}
		// With a prefix, a positive sys_key_clr_time suppresses every button.
		if (sys_key_clr_time > 0)
		{
			return false;
		}
		if (no >= 4)
		{
			// Button 10 reads an axis whose magnitude must reach 0.2, e.g. -0.25 gives 25, which
			// passes. Button 11 always reports false in this path.
			if (no != 11 && no != 10)
			{
				if (Input.GetButton(ama_key_str + ama_key[no]))
				{
					return true;
				}
			}
			else if (no == 10)
			{
				float axis = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if (axis < 0f)
				{
					axis *= -1f;
				}
				axis *= 100f;
				if (axis >= 20f)
				{
					return true;
				}
			}
			return false;
		}
		// Directions 0 to 3 come from the sign of the DpadX and DpadY axes.
		float dpad_x = (float)Input.GetAxisRaw(ama_key_str + "DpadX");
		float dpad_y = (float)Input.GetAxisRaw(ama_key_str + "DpadY");
		switch (no)
		{
		case 0:
			if (dpad_y > 0f)
			{
				return true;
			}
			break;
		case 1:
			if (dpad_y < 0f)
			{
				return true;
			}
			break;
		case 2:
			if (dpad_x > 0f)
			{
				return true;
			}
			break;
		case 3:
			if (dpad_x < 0f)
			{
				return true;
			}
			break;
		}
		return false;
	}
}
