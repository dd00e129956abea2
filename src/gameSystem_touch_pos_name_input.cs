/*
 * Turns a touch on the map into the same direction bits a pad would give, so the player walks to
 * the touched spot; it also runs the character rename screens and sets up one small three-item
 * menu. sys_save[28] chooses between two movement paths: when it is 1, each of the four route
 * functions forwards to its "2" twin, which walks straight toward the touched 60-unit cell.
 * Otherwise touch_pos_chg_key asks GSYS for a route and feeds waypoints through ply_next_pos_set,
 * and ply_next_pos_key_get turns the current waypoint into direction bits. Both paths share the
 * ply_next_pos_* fields on app and the touch arrays here, where -1 means unset. The rename screen
 * is a three-mode machine on TextInput.Mode (0 pick a character, 1 edit, 2 confirm), started by
 * name_input_init and then driven each frame by name_input_ctrl and name_input_draw.
 */
using UnityEngine;
using System;
using System.Linq;

public partial class gameSystem
{
	public const int KEY_DIR_SC_UP = 12;
	public const int KEY_DIR_6 = 20;
	public const int KEY_DIR_9 = 23;
	public const int KEY_DIR_10 = 24;
	public const int KEY_DIR_14 = 28;
	public const int KEY_DIR_16 = 30;
	public const int KEY_DIR_17 = 31;
	public const int KEY_DIR_22 = 36;
	public const int KEY_DIR_23 = 37;
	public const int KEY_DIR_ALL = 55;
	/// <summary>
	/// These long values are the same bits that are tested as literals below: 1024 for decide, 256
	/// for back, and 16384 and 32768 for the two shortcut buttons of the rename screens.
	/// </summary>
	public const long _KEY_DIR_SELECT = 1024;
	public const long _KEY_DIR_SOFT1 = 256;
	public const long _KEY_DIR_0 = 16384;
	public const long _KEY_DIR_1 = 32768;
	public const int USER_KEY_BUTTON_MAX = 64;
	public const int KEY_ALL_WORK_IDX = 120;
	/// <summary>
	/// When nonzero, touch_pos_chg_key reuses the last touch point once a flick has ended and slot
	/// 0 holds no touch.
	/// </summary>
	private short flick_end_flg;
	/// <summary>
	/// World target, already rounded to 60, kept from a touch made while layer_zoom[1] was not 1.
	/// It is used once the zoom is back to 1. -1 means none, and 0 is treated as none too.
	/// </summary>
	private int zoom_tx;
	private int zoom_ty;
	/// <summary>
	/// Frame countdown for the bust load in menu_stat_img_load. 0 means loaded, and a negative
	/// value is a direct request that carries a character in its low five bits.
	/// </summary>
	private sbyte menu_stat_img_set_flg;

	private string[] checkName = { "%", "\\" };		// 名前に使えない文字 (メッセージの制御コード)



	/// <summary>
	/// -1 per touch slot means no flick is under way. A tap only sets a walk target while slot 0
	/// holds -1 here.
	/// </summary>
	private int[] flick_start_x = { -1, -1, -1, -1, -1 };


	private int[] touch_pos_y = new int[5];

	/// <summary>
	/// Last touch point per slot, replayed as a fresh touch after a flick ends. -1 in slot 0 means
	/// there is nothing to replay.
	/// </summary>
	private int[] last_touch_pos_x = new int[5];

	private int[] last_touch_pos_y = new int[5];

	/// <summary>
	/// When nonzero, picking a different character with a shortcut key on the rename screen also
	/// confirms it at once, instead of only playing the cursor sound.
	/// </summary>
	private byte touch_mode;


	/// <summary>
	/// Pattern tables passed to image_ptn_set_name_png when each character's bust is loaded.
	/// bup08_ptn is the alternate bust for character 1.
	/// </summary>
	private short[] bup01_ptn;

	private short[] bup02_ptn;

	private short[] bup03_ptn;

	private short[] bup08_ptn;

	private short[] map_mayose_dat_tbl = { 0, 0, -1, 0, -1, 0, -1, 0 };	// 出現グループごとの (魔寄せ番号,値) -1:なし (グループ 0 草原: 魔寄せ 0)


	/// <summary>
	/// Answer labels per selection menu, indexed by menu number. Entry 30 is the one that
	/// name_input_draw0 passes to sel_window_draw with player_max items.
	/// </summary>
	private string[][] menu_sel_ans_str_tbl = {
		new string[] { "%P" },	// 0
		new string[] { "いいえ", "はい" },	// 1
		new string[] { "いいえ", "はい" },	// 2
		new string[] { "いいえ", "はい" },	// 3
		new string[] { "いいえ", "はい" },	// 4
		new string[] { "いいえ", "はい" },	// 5
		new string[] { "いいえ", "はい" },	// 6
		new string[] { "いいえ", "はい" },	// 7
		new string[] { "いいえ", "はい" },	// 8
		new string[] { "いいえ", "はい" },	// 9
		new string[] { "%P" },	// 10
		new string[] { "いいえ", "はい" },	// 11
		new string[] { "いいえ", "はい" },	// 12
		new string[] { "いいえ", "はい" },	// 13
		new string[] { "いいえ", "はい" },	// 14
		new string[] { "いいえ", "はい" },	// 15
		new string[] { "いいえ", "はい" },	// 16
		new string[] { "いいえ", "はい" },	// 17
		new string[] { "いいえ", "はい" },	// 18
		new string[] { "いいえ", "はい" },	// 19
		new string[] { "いいえ", "はい" },	// 20
		new string[] { "隊列", "作戦", "図鑑" },	// 21
		new string[] { "いいえ", "はい" },	// 22
		new string[] { "いいえ", "はい" },	// 23
		new string[] { "いいえ", "はい" },	// 24
		new string[] { "いいえ", "はい" },	// 25
		new string[] { "いいえ", "はい" },	// 26
		new string[] { "いいえ", "はい" },	// 27
		new string[] { "いいえ", "はい" },	// 28
		new string[] { "いいえ", "はい" },	// 29
		new string[] { "%P" },	// 30
		new string[] { "いいえ", "はい" },	// 31
		new string[] { "いいえ", "はい" },	// 32
		new string[] { "%P" },	// 33
		new string[] { "%P" },	// 34
		new string[] { "いいえ", "はい" },	// 35
		new string[] { "始める", "止める", "やめる" },	// 36
		new string[] { "いいえ", "はい" },	// 37
		new string[] { "%P" },	// 38
		new string[] { "いいえ", "はい" },	// 39
		new string[] { "いいえ", "はい" },	// 40
		new string[] { "いいえ", "はい" },	// 41
		new string[] { "いいえ", "はい" },	// 42
		new string[] { "いいえ", "はい" },	// 43
		new string[] { "いいえ", "はい" },	// 44
		new string[] { "いいえ", "はい" },	// 45
		new string[] { "効果１", "効果２", "効果３", "効果４", "効果５", "効果６" },	// 46
		new string[] { "いいえ", "はい" },	// 47
		new string[] { "いいえ", "はい" },	// 48
		new string[] { "%P" },	// 49
		new string[] { "いいえ", "はい" },	// 50
		new string[] { "いいえ", "はい" },	// 51
		new string[] { "いいえ", "はい" },	// 52
		new string[] { "いいえ", "はい" },	// 53
		new string[] { "いいえ", "はい" },	// 54
		new string[] { "%P" },	// 55
		new string[] { "いいえ", "はい" },	// 56
		new string[] { "いいえ", "はい" },	// 57
		new string[] { "いいえ", "はい" },	// 58
		new string[] { "いいえ", "はい" },	// 59
		new string[] { "いいえ", "はい" },	// 60
		new string[] { "ＯＫ" },	// 61
		new string[] { "いいえ", "はい" },	// 62
		new string[] { "いいえ", "はい" },	// 63
	};
	/// <summary>
	/// Sets the next point the player walks to. talk_id -3 clears the whole route state. -2 moves
	/// the target without touching the marker (disp) or the talk id. Any other value also sets the
	/// marker and the id to act on at arrival.
	/// </summary>
	private void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		if (app.sys_save[28] == 1)
		{
			this.ply_next_pos_set2(app, x, y, talk_id);
			return;
		}
		if (talk_id == -3)
		{
			app.ply_next_pos_x = -1;
			app.ply_next_pos_y = -1;
			app.ply_next_pos_start_x = -1;
			app.ply_next_pos_start_y = -1;
			app.ply_next_pos_old_x = -1;
			app.ply_next_pos_old_y = -1;
			app.ply_next_key_dir = -1;
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_hosei_x = -1;
			app.ply_next_hosei_y = -1;
			// The chained assignment sets both slot-0 values to -1, so no old touch is replayed.
			this.last_touch_pos_x[0] = (this.last_touch_pos_y[0] = -1);
			gameSystem.GSYS.route_ctrl_init(0);
			return;
		}
		// A new trip starts here. The position is snapped to the nearest 30-unit point, and the
		// axis with the larger distance is walked first; on a tie y is chosen. Example: gchr (47,
		// 100) gives hosei (60, 90). A target of (180, 120) then gives start offsets (120, 30), so
		// ply_next_key_dir becomes 0 and x is walked first.
		if (app.ply_next_pos_x == -1)
		{
			app.ply_next_hosei_x = (short)((int)(app.gchr_x[app.plyIdx] + 15) / 30 * 30);
			app.ply_next_hosei_y = (short)((int)(app.gchr_y[app.plyIdx] + 15) / 30 * 30);
			app.ply_next_pos_start_x = (short)(x - (int)(app.gchr_x[app.plyIdx] + 15) / 30 * 30);
			app.ply_next_pos_start_y = (short)(y - (int)(app.gchr_y[app.plyIdx] + 15) / 30 * 30);
			int dist_x = (int)app.ply_next_pos_start_x;
			int dist_y = (int)app.ply_next_pos_start_y;
			if (dist_x < 0)
			{
				dist_x = dist_x * -1;
			}
			if (dist_y < 0)
			{
				dist_y = dist_y * -1;
			}
			if (dist_x > dist_y)
			{
				app.ply_next_key_dir = 0;
			}
			else
			{
				app.ply_next_key_dir = 1;
			}
			app.ply_next_key_dir_cnt = 0;
		}
		// Asking again for the point that is already set counts as a continue. If a marker is
		// shown, the route controller may supply the following waypoint, and talk_id becomes -2 so
		// the marker and talk id set earlier stay.
		if (app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y)
		{
			if (app.ply_next_pos_disp_x != -1)
			{
				Pnt.Point2D next_pos = new Pnt.Point2D(0, 0);
				next_pos = gameSystem.GSYS.next_map_posi_ctrl((int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx]);
				if (next_pos.x != -1)
				{
					x = next_pos.x;
					y = next_pos.y;
				}
			}
			talk_id = -2;
		}
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		if (talk_id != -2)
		{
			app.ply_next_pos_disp_x = (short)x;
			app.ply_next_pos_disp_y = (short)y;
			app.ply_next_talk_id = (short)talk_id;
		}
	}
	/// <summary>
	/// Clears the route target, the marker, the talk id and the key handed to the move code, and
	/// resets the GSYS route controller with 0. In sys_save[28] == 1 mode it forwards to
	/// ply_next_pos_init2.
	/// </summary>
	private void ply_next_pos_init(gameSystem.GameLib app)
	{
		if (app.sys_save[28] == 1)
		{
			this.ply_next_pos_init2(app);
			return;
		}
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_start_x = -1;
		app.ply_next_pos_start_y = -1;
		app.ply_next_key_dir = -1;
		app.ply_next_pos_old_x = -1;
		app.ply_next_pos_old_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0L;
		app.ply_next_hosei_x = -1;
		app.ply_next_hosei_y = -1;
		gameSystem.GSYS.route_ctrl_init(0);
	}
	/// <summary>
	/// Turns the stored target into one move key per call: 128 and 64 step x down or up, and 1 and
	/// 8 step y down or up. It first walks to the snapped point in ply_next_hosei_*, x before y,
	/// and then toward ply_next_pos_*. It returns 0 when there is nothing to do or when the route
	/// was dropped.
	/// </summary>
	private int ply_next_pos_key_get(gameSystem.GameLib app)
	{
		if (app.sys_save[28] == 1)
		{
			return this.ply_next_pos_key_get2(app);
		}
		int result = 0;
		int step_x = 0;
		int step_y = 0;
		int abs_y = 0;
		int abs_x = 0;
		int spd = 0;
		result = 0;
		spd = (int)app.gchr_spd[(int)app.plyIdx];
		// This is the snap phase. An offset smaller than the speed sets no bit: at speed 6, an
		// offset of 4 yields 0 here and the code falls through to the route phase. Only an exact
		// match on both axes clears the snap point.
		if (app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1)
		{
			int hosei_dx = (int)app.ply_next_hosei_x - (int)app.gchr_x[(int)app.plyIdx];
			int hosei_dy = (int)app.ply_next_hosei_y - (int)app.gchr_y[(int)app.plyIdx];
			abs_x = hosei_dx;
			if (abs_x < 0)
			{
				abs_x *= -1;
			}
			abs_y = hosei_dy;
			if (abs_y < 0)
			{
				abs_y *= -1;
			}
			if (abs_x != 0)
			{
				if (hosei_dx <= -spd)
				{
					step_x = -1;
					result |= 128;
				}
				else if (hosei_dx >= spd)
				{
					step_x = 1;
					result |= 64;
				}
			}
			else if (abs_y != 0)
			{
				if (hosei_dy <= -spd)
				{
					step_y = -1;
					result |= 1;
				}
				else if (hosei_dy >= spd)
				{
					step_y = 1;
					result |= 8;
				}
			}
			else
			{
				app.ply_next_hosei_x = -1;
				app.ply_next_hosei_y = -1;
			}
		}
		if (result != 0)
		{
			return result;
		}
		step_x = (step_y = 0);
		if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
		{
			spd = (int)app.gchr_spd[(int)app.plyIdx];
			int dx = (int)app.ply_next_pos_x - (int)app.gchr_x[(int)app.plyIdx];
			int dy = (int)app.ply_next_pos_y - (int)app.gchr_y[(int)app.plyIdx];
			// Stuck check: the target is not reached, but the player is still where the previous
			// call left him. The preferred axis then flips (0 and 1 alternate) and a counter
			// rises. On the fifth stuck call in a row the route is dropped and 0 is returned. Any
			// movement resets the counter.
			if ((dx != 0 || dy != 0) && (int)app.ply_next_pos_old_x == (int)app.gchr_x[(int)app.plyIdx] && (int)app.ply_next_pos_old_y == (int)app.gchr_y[(int)app.plyIdx])
			{
				app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
				app.ply_next_key_dir_cnt += 1;
				if (app.ply_next_key_dir_cnt >= 5)
				{
					result = 0;
					this.ply_next_pos_init(app);
					return result;
				}
			}
			else
			{
				app.ply_next_key_dir_cnt = 0;
			}
			// Stores this position for the stuck check on the next call.
			app.ply_next_pos_old_x = app.gchr_x[(int)app.plyIdx];
			app.ply_next_pos_old_y = app.gchr_y[(int)app.plyIdx];
			abs_x = dx;
			if (abs_x < 0)
			{
				abs_x *= -1;
			}
			abs_y = dy;
			if (abs_y < 0)
			{
				abs_y *= -1;
			}
			int key_x = 0;
			int key_y = 0;
			// A negative target coordinate sets no key on that axis.
			if (abs_x != 0 && (int)app.ply_next_pos_x >= 0)
			{
				if (dx <= -spd)
				{
					key_x |= 128;
					step_x = -1;
				}
				else if (dx >= spd)
				{
					step_x = 1;
					key_x |= 64;
				}
			}
			if (abs_y != 0 && (int)app.ply_next_pos_y >= 0)
			{
				if (dy <= -spd)
				{
					step_y = -1;
					key_y |= 1;
				}
				else if (dy >= spd)
				{
					step_y = 1;
					key_y |= 8;
				}
			}
			// The next step is checked only when the player stands exactly on a 30-unit point. If
			// easy_map_chk returns 0 for that step, the key for that axis is removed.
			if (key_x != 0 && app.gchr_x[(int)app.plyIdx] % 30 == 0 && app.gchr_y[(int)app.plyIdx] % 30 == 0 && gameSystem.GSYS.easy_map_chk((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], step_x, 0) == 0)
			{
				key_x = 0;
			}
			if (key_y != 0 && app.gchr_x[(int)app.plyIdx] % 30 == 0 && app.gchr_y[(int)app.plyIdx] % 30 == 0 && gameSystem.GSYS.easy_map_chk((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], 0, step_y) == 0)
			{
				key_y = 0;
			}
			// With no key on either axis, the target counts as reached or blocked and the route
			// state is cleared. result is still 0 here, so 0 is returned.
			if (key_x == 0 && key_y == 0)
			{
				this.ply_next_pos_init(app);
			}
			// The preferred axis wins when it has a key; otherwise the other axis is used. So this
			// phase never returns a diagonal.
			if (app.ply_next_key_dir == 0 && key_x != 0)
			{
				return key_x;
			}
			if (app.ply_next_key_dir == 1 && key_y != 0)
			{
				return key_y;
			}
			if (key_x != 0)
			{
				return key_x;
			}
			if (key_y != 0)
			{
				return key_y;
			}
		}
		return result;
	}
	/// <summary>
	/// Per-frame hook between touch and movement. A touch becomes a world target and a talk id,
	/// GSYS plans a route, and the next waypoint is stored through ply_next_pos_set. When the pad
	/// gave no key (mjoy == 0), the key from ply_next_pos_key_get is written into mjoy. A pad key
	/// or a pending ply_next_pos_wait instead cancels the route. spd is used only on the
	/// sys_save[28] == 1 path.
	/// </summary>
	private void touch_pos_chg_key(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int target_x = -1;
		int target_y = -1;
		int talk_id = -1;
		if (app.sys_save[28] == 1)
		{
			this.touch_pos_chg_key2(app, ref mjoy, spd);
			return;
		}
		Pnt.Point2D next_pos = new Pnt.Point2D(0, 0);
		// On a 30-unit point, GSYS is told the current cell in 30-unit steps.
		if (app.gchr_x[(int)app.plyIdx] % 30 == 0 && app.gchr_y[(int)app.plyIdx] % 30 == 0)
		{
			gameSystem.GSYS.next_map_posi_set_old((int)app.gchr_x[(int)app.plyIdx] / 30, (int)app.gchr_y[(int)app.plyIdx] / 30);
		}
		app.ply_next_pos_key = 0L;
		// After a flick ends with no touch in slot 0, the last touch point is replayed as if it
		// were a new tap.
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		// This block runs for a fresh tap (slot 0 set and no flick), or for a target saved during
		// zoom once layer_zoom[1] is back to 1.
		if ((this.layer_zoom[1] == 1f && this.zoom_tx != -1) || (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1))
		{
			// A fresh tap replaces any saved zoom target.
			if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
			{
				this.zoom_tx = (this.zoom_ty = -1);
			}
			// A saved zoom target is used only at zoom 1. Both wait counters are cleared so the
			// route is requested at once.
			if (this.zoom_tx != -1 && this.zoom_tx != 0)
			{
				if (this.layer_zoom[1] == 1f)
				{
					target_x = this.zoom_tx;
					target_y = this.zoom_ty;
					this.zoom_tx = -1;
					this.zoom_ty = -1;
					app.ply_next_pos_set_wait = 0;
					gameSystem.GSYS.route_key_wait = 0;
				}
			}
			else
			{
				// Screen to world: the zoom is undone around the screen centre (480, 320), the
				// scroll is added, and the result is rounded down to 60. Example: touch x 600 at
				// zoom 2 gives (600 - 480) / 2 + 480 = 540; with scr_x 100 that is 640, so
				// target_x is 600.
				float zoom_x = (float)this.touch_pos_x[0] - 480f;
				float zoom_y = (float)this.touch_pos_y[0] - 320f;
				zoom_x = zoom_x / this.layer_zoom[1] + 480f;
				zoom_y = zoom_y / this.layer_zoom[1] + 320f;
				target_x = ((int)zoom_x + app.scr_x) / 60 * 60;
				target_y = ((int)zoom_y + app.scr_y) / 60 * 60;
				// While zoomed, the target is also kept so it can be replayed after the zoom ends.
				if (this.layer_zoom[1] != 1f)
				{
					this.zoom_tx = target_x;
					this.zoom_ty = target_y;
				}
			}
			int hit_attr = this.map_hit_get(app, (int)app.plyIdx, target_x / 60, target_y / 60, 0);
			// The talk id is chosen in order: a boxed character, then any character, then, on
			// walkable ground, a warp (1000 plus its index); blocked ground gives -1. When
			// scr_flg[37] is set, only blocked ground sets an id, and that id is 9999.
			if (app.scr_flg[37] == 0)
			{
				talk_id = this.chr_box_hit_chk(app, (int)app.plyIdx, (short)(target_x / 60 * 60), (short)(target_y / 60 * 60));
				if (talk_id == -1)
				{
					talk_id = this.chr_hit_chk(app, (int)app.plyIdx, (short)(target_x / 60 * 60), (short)(target_y / 60 * 60), 0);
					if (talk_id < 0)
					{
						if (hit_attr >= (int)app.atrWlk[1])
						{
							talk_id = -1;
						}
						else
						{
							int worp_idx = this.gctrl_worp_idx_search(app, (int)app.plyIdx, (short)(target_x / 60 * 60), (short)(target_y / 60 * 60));
							if (worp_idx >= 0)
							{
								talk_id = 1000 + worp_idx;
							}
						}
					}
					else if ((int)app.scr_hensu[460] <= 0 && talk_id == 1)
					{
						// Character id 1 is not kept as a talk target while scr_hensu[460] is 0 or
						// less; both branches give -1.
						if (hit_attr >= (int)app.atrWlk[1])
						{
							talk_id = -1;
						}
						else
						{
							talk_id = -1;
						}
					}
				}
			}
			else if (hit_attr >= (int)app.atrWlk[1])
			{
				talk_id = 9999;
			}
			gameSystem.GSYS.next_map_old_set((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
			// The route query is skipped while ply_next_pos_set_wait is above 0.
			if ((int)app.ply_next_pos_set_wait <= 0)
			{
				Pnt.Point2D route_pos = new Pnt.Point2D(0, 0);
				route_pos = gameSystem.GSYS.next_map_posi_get((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], target_x, target_y, talk_id);
				if (route_pos.x != -1 && route_pos.y != -1 && app.ply_next_pos_wait == 0)
				{
					// A negative route point is stored negated. Its absolute value becomes the
					// target, and the marker is hidden.
					if (route_pos.x < 0)
					{
						route_pos.x *= -1;
						route_pos.y *= -1;
						this.ply_next_pos_set(app, route_pos.x, route_pos.y, talk_id);
						app.ply_next_pos_disp_x = -1;
						app.ply_next_pos_disp_y = -1;
					}
					else
					{
						this.ply_next_pos_set(app, route_pos.x, route_pos.y, talk_id);
					}
					target_x = route_pos.x;
					target_y = route_pos.y;
					// The route controller may already offer the next waypoint. It replaces the
					// target without changing the marker or the talk id.
					next_pos = gameSystem.GSYS.next_map_posi_ctrl((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
					if (next_pos.x != -1)
					{
						this.ply_next_pos_set(app, next_pos.x, next_pos.y, -2);
					}
					app.ply_next_pos_wait = 0;
					// The counter is set to 8, so the route query above is skipped while it stays
					// above 0.
					app.ply_next_pos_set_wait = 8;
				}
				else
				{
					// No usable route: the tap is forgotten so it is not retried or replayed.
					this.touch_pos_x[0] = (this.touch_pos_y[0] = (this.last_touch_pos_x[0] = (this.last_touch_pos_y[0] = -1)));
				}
			}
			// A pending ply_next_pos_wait cancels the route plan and the tap.
			if (app.ply_next_pos_wait != 0)
			{
				gameSystem.GSYS.route_ctrl_init(0);
				this.touch_pos_x[0] = -1;
				this.touch_pos_y[0] = -1;
			}
		}
		// The route advances when the player is idle on a 30-unit point or reaches the current
		// target. A new waypoint other than the current cell is taken with -2, while -1 from the
		// controller ends the route through -3.
		if (((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && app.gchr_x[(int)app.plyIdx] % 30 == 0 && app.gchr_y[(int)app.plyIdx] % 30 == 0) || ((int)app.ply_next_pos_x == (int)app.gchr_x[(int)app.plyIdx] && (int)app.ply_next_pos_y == (int)app.gchr_y[(int)app.plyIdx]))
		{
			next_pos = gameSystem.GSYS.next_map_posi_ctrl((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
			if (next_pos.x != -1)
			{
				if (next_pos.x != (int)app.gchr_x[(int)app.plyIdx] / 30 * 30 || next_pos.y != (int)app.gchr_y[(int)app.plyIdx] / 30 * 30)
				{
					this.ply_next_pos_set(app, next_pos.x, next_pos.y, -2);
				}
			}
			else
			{
				this.ply_next_pos_set(app, next_pos.x, next_pos.y, -3);
			}
		}
		// With no pad key and no wait, the route supplies the key. Otherwise an active route is
		// cancelled, and route_ctrl_init gets 1 here instead of the 0 that ply_next_pos_init
		// already passed.
		if (mjoy == 0 && app.ply_next_pos_wait == 0)
		{
			mjoy = this.ply_next_pos_key_get(app);
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			this.ply_next_pos_init(app);
			gameSystem.GSYS.route_ctrl_init(1);
		}
		// Without a target, the marker and talk id are cleared. With one, the key used this frame
		// is recorded in ply_next_pos_key.
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}
	/// <summary>
	/// Direct mode: the target, the marker and the talk id are all set to the given values, with no
	/// snapping and no route.
	/// </summary>
	private void ply_next_pos_set2(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;
		app.ply_next_talk_id = (short)talk_id;
	}
	/// <summary>
	/// Shifts the target and the marker by the same offset. For example, (ofx, ofy) = (60, 0) moves
	/// both one 60-unit cell along x.
	/// </summary>
	private void ply_next_pos_add(gameSystem.GameLib app, int ofx, int ofy)
	{
		app.ply_next_pos_x += (short)ofx;
		app.ply_next_pos_y += (short)ofy;
		app.ply_next_pos_disp_x += (short)ofx;
		app.ply_next_pos_disp_y += (short)ofy;
	}
	/// <summary>
	/// Also zeroes ply_next_move_not_cnt, which the route-mode init leaves alone, and does not
	/// reset the GSYS route controller.
	/// </summary>
	private void ply_next_pos_init2(gameSystem.GameLib app)
	{
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0L;
		app.ply_next_move_not_cnt = 0;
	}
	/// <summary>
	/// Uses the same bits as ply_next_pos_key_get, but goes straight toward the target on both axes
	/// at once, so a diagonal such as 64 | 8 can be returned. Within less than spd on an axis, that
	/// axis gets no bit.
	/// </summary>
	private int ply_next_pos_key_get2(gameSystem.GameLib app)
	{
		int key = 0;
		int spd = (int)app.gchr_spd[(int)app.plyIdx];
		if (app.ply_next_pos_x >= 0)
		{
			int dx = (int)app.ply_next_pos_x - (int)app.gchr_x[(int)app.plyIdx];
			if (dx <= -spd)
			{
				key |= 128;
			}
			else if (dx >= spd)
			{
				key |= 64;
			}
		}
		if (app.ply_next_pos_y >= 0)
		{
			int dy = (int)app.ply_next_pos_y - (int)app.gchr_y[(int)app.plyIdx];
			if (dy <= -spd)
			{
				key |= 1;
			}
			else if (dy >= spd)
			{
				key |= 8;
			}
		}
		return key;
	}
	/// <summary>
	/// Direct-mode hook. The tapped cell (screen plus scroll, rounded down to 60, with no zoom)
	/// becomes the target, and mjoy steps toward it on both axes.
	/// </summary>
	private void touch_pos_chg_key2(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int talk_id = -1;
		app.ply_next_pos_key = 0L;
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
		{
			// Example: touch x 130 with scr_x 200 gives 330, so target_x is 300.
			int target_x = (this.touch_pos_x[0] + app.scr_x) / 60 * 60;
			int target_y = (this.touch_pos_y[0] + app.scr_y) / 60 * 60;
			int hit_attr = this.map_hit_get(app, (int)app.plyIdx, target_x / 60, target_y / 60, 0);
			// Same talk-id order as route mode, without the boxed-character check. Here blocked
			// ground gives 9999, and so does character 1 on blocked ground while scr_hensu[460] is
			// 0 or less.
			if (app.scr_flg[37] == 0)
			{
				talk_id = this.chr_hit_chk(app, (int)app.plyIdx, (short)target_x, (short)target_y, 0);
				if (talk_id < 0)
				{
					if (hit_attr >= (int)app.atrWlk[1])
					{
						talk_id = 9999;
					}
					else
					{
						int worp_idx = this.gctrl_worp_idx_search(app, (int)app.plyIdx, (short)target_x, (short)target_y);
						if (worp_idx >= 0)
						{
							talk_id = 1000 + worp_idx;
						}
					}
				}
				else if ((int)app.scr_hensu[460] <= 0 && talk_id == 1)
				{
					if (hit_attr >= (int)app.atrWlk[1])
					{
						talk_id = 9999;
					}
					else
					{
						talk_id = -1;
					}
				}
			}
			else if (hit_attr >= (int)app.atrWlk[1])
			{
				talk_id = 9999;
			}
			// With sys_save[28] at 1, as on the shown call path, ply_next_pos_set forwards to
			// ply_next_pos_set2, so the marker and the talk id are set too.
			if (app.ply_next_pos_wait == 0)
			{
				this.ply_next_pos_set(app, target_x, target_y, talk_id);
			}
			else
			{
				this.touch_pos_x[0] = -1;
				this.touch_pos_y[0] = -1;
			}
		}
		// Each axis whose distance drops below spd is marked done (-1). Once both are -1, the
		// block at the end clears the marker and the talk id. Example: with spd 4, dx 3 sets
		// ply_next_pos_x to -1.
		if (mjoy == 0)
		{
			if (app.ply_next_pos_x >= 0)
			{
				int dx = (int)app.ply_next_pos_x - (int)app.gchr_x[(int)app.plyIdx];
				if (dx <= -spd)
				{
					mjoy |= 128;
				}
				else if (dx >= spd)
				{
					mjoy |= 64;
				}
				else
				{
					app.ply_next_pos_x = -1;
				}
			}
			if (app.ply_next_pos_y >= 0)
			{
				int dy = (int)app.ply_next_pos_y - (int)app.gchr_y[(int)app.plyIdx];
				if (dy <= -spd)
				{
					mjoy |= 1;
				}
				else if (dy >= spd)
				{
					mjoy |= 8;
				}
				else
				{
					app.ply_next_pos_y = -1;
				}
			}
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			// A pad key overrides the tap target and drops it.
			this.ply_next_pos_init2(app);
		}
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}
	/// <summary>
	/// A name passes only if TextInput.CheckString accepts it and it contains no entry of
	/// checkName. It gates the decide button and chooses the warning text.
	/// </summary>
	public bool CheckString(string str)
	{
		if (!TextInput.CheckString(str))
		{
			return false;
		}
		string[] names = this.checkName;
		for (int i = 0; i < names.Length; i++)
		{
			string name = names[i];
			if (str.Contains(name))
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// chr -1 opens mode 0 to pick a character first, with a selection over player_max entries. Any
	/// other chr goes straight to editing (mode 1) with that character's current name. show_chr is
	/// the slot from btl_narabi_idx_get, and a count of 20 starts the bust load.
	/// </summary>
	private void name_input_init(gameSystem.GameLib app, int chr)
	{
		app.sftKeyChg = 3;
		app.show_chr = (sbyte)this.btl_narabi_idx_get(app, chr);
		TextInput.Init(this.get_chr_name(app, (int)app.show_chr));
		app.name_input_end_chk = 0;
		app.selPos = 0;
		app.selGrp = chr;
		app.selEqu = 0;
		app.selUse = 0;
		app.player_max = (sbyte)this.player_num_get(app);
		if (app.selGrp == -1)
		{
			this.sel_ctrl_init(app, 1, (int)app.selEqu, (int)app.player_max);
		}
		TextInput.Mode = ((app.selGrp == -1) ? 0 : 1);
		this.menu_stat_img_set_flg = 20;
	}
	/// <summary>
	/// input_mode 0 sets bit 65536 of cptDrw. Leaving from mode 0 clears that bit, and finishing in
	/// mode 2 flips it.
	/// </summary>
	private void name_input_ctrl(gameSystem.GameLib app, int input_mode)
	{
		if (input_mode == 0)
		{
			app.cptDrw |= 65536;
		}
		switch (TextInput.Mode)
		{
		case 0:
			this.name_input_ctrl0(app, input_mode);
			return;
		case 1:
			this.name_input_ctrl1(app);
			return;
		case 2:
			this.name_input_ctrl2(app);
			return;
		default:
			return;
		}
	}
	private void name_input_draw(gameSystem.GameLib app, int input_mode)
	{
		switch (TextInput.Mode)
		{
		case 0:
			this.name_input_draw0(app, input_mode);
			return;
		case 1:
			this.name_input_draw1(app);
			return;
		case 2:
			this.name_input_draw2(app);
			return;
		default:
			return;
		}
	}
	private void name_input_ctrl0(gameSystem.GameLib app, int input_mode)
	{
		int decide_flg = 0;
		// 1225 is the decide bit 1024 plus the direction bits 128, 64, 8 and 1, so a shortcut
		// release counts only while none of them is held. 507904 covers the five bits from 16384
		// to 262144.
		if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 507904L) != 0L)
		{
			int sc_key_idx = this.get_sc_key_idx(app.joyOldOffTrg & 507904L);
			// scr_hensu[430 + index] maps a shortcut to a character. Choosing the character
			// already shown decides it.
			if ((int)app.scr_hensu[430 + sc_key_idx] != (int)app.show_chr)
			{
				app.show_chr = (sbyte)app.scr_hensu[430 + sc_key_idx];
				if (this.touch_mode == 0)
				{
					this.snd_req_sub(app, 23, 1);
				}
				else
				{
					decide_flg = 1;
				}
			}
			else
			{
				decide_flg = 1;
			}
		}
		// Back (256) leaves the screen without renaming. It clears the cptDrw bit set by
		// name_input_ctrl and releases TextInput.
		if ((app.joyTrg & 256L) != 0L)
		{
			this.snd_req_sub(app, 24, 1);
			app.scr_hensu[437] = 1;
			app.scr_hensu[438] = 0;
			app.not_flip_cnt = 1;
			this.shared_data.key_spr_not_draw = 0;
			this.menu_bk_efe_stop(app);
			app.cptDrw &= -65537;
			TextInput.Delete();
			return;
		}
		// Decide moves to editing with the cursor on the decide button, and restarts the bust load
		// for the chosen character.
		if ((app.joyTrg & 1024L) != 0L || decide_flg == 1)
		{
			this.snd_req_sub(app, 24, 1);
			app.selPos = 1;
			TextInput.Mode = 1;
			TextInput.DefaultText = this.get_chr_name(app, (int)app.show_chr);
			app.name_input_end_chk = 1;
			this.menu_stat_img_set_flg = 20;
			return;
		}
		// With more than one member, the selection cursor picks show_chr through the same
		// scr_hensu[430 + index] map.
		if ((int)app.player_max > 1)
		{
			app.show_chr = (sbyte)app.scr_hensu[430 + this.sel_ctrl(app)];
		}
	}
	private void name_input_draw0(gameSystem.GameLib app, int input_mode)
	{
		this.draw_menu_back(app);
		this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
		this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[30], this.menu_sel_ans_str_tbl[30], (int)app.player_max, (int)app.selNum, 14, 0);
	}
	/// <summary>
	/// Edit mode. selPos 0 is the text field and 1 is the decide button. selUse 1 means the
	/// invalid-character popup is up; while it is, back or the first shortcut only dismisses it.
	/// </summary>
	private void name_input_ctrl1(gameSystem.GameLib app)
	{
		bool sc_key_flg = false;
		int sel_idx = (int)app.selPos;
		// 49152 is 16384 | 32768, the two shortcut buttons of this screen.
		if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
		{
			sel_idx = this.get_sc_key_idx(app.joyOldOffTrg & 49152L);
			sc_key_flg = true;
		}
		if ((app.joyTrg & 256L) != 0L)
		{
			this.snd_req_sub(app, 24, 1);
			if ((int)app.selUse == 1)
			{
				app.selUse = 0;
				TextInput.Active = true;
				return;
			}
			// A valid name goes on to confirmation (mode 2), or back to mode 0 when the character
			// was picked there. An invalid name opens the popup and turns text entry off.
			if (this.CheckString(TextInput.InputText))
			{
				TextInput.Mode = ((app.selGrp == -1) ? 0 : 2);
			}
			else
			{
				app.selUse = 1;
				TextInput.Active = false;
			}
			return;
		}
		else
		{
			if (sc_key_flg)
			{
				if ((app.joyOldOffTrg & 16384L) != 0L)
				{
					this.snd_req_sub(app, 24, 1);
					if ((int)app.selUse == 1)
					{
						app.selUse = 0;
						TextInput.Active = true;
						return;
					}
					TextInput.OnInputField();
					return;
				}
				else
				{
					// The second shortcut goes straight to mode 2.
					if ((app.joyOldOffTrg & 32768L) != 0L)
					{
						this.snd_req_sub(app, 24, 1);
						TextInput.Mode = 2;
						return;
					}
				}
			}
			else if ((app.joyTrg & 1024L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				short sel_pos = app.selPos;
				// The decide button advances only for a valid name; otherwise nothing happens and
				// the draw code shows the warning.
				if (sel_pos != 0)
				{
					if (sel_pos == 1)
					{
						if (this.CheckString(TextInput.InputText))
						{
							TextInput.Mode = 2;
						}
					}
				}
				else
				{
					TextInput.OnInputField();
				}
			}
			else if ((app.joyTrg & 1L) != 0L || (app.joyTrg & 8L) != 0L)
			{
				// Toggles between 0 and 1: 0 + 1 <= 1 gives 1, while 1 + 1 gives 0.
				app.selPos = (short)((app.selPos + 1 <= 1) ? 1 : 0);
				this.snd_req_sub(app, 23, 1);
				TextInput.OffInputField();
			}
			return;
		}
	}
	// The bust loader of the rename and status screens: menu_stat_img_set_flg counts the frames of
	// loading text and the bust (image 4) is loaded on the frame it reaches 0. The rename screen asks
	// with a count (20) for the bust of show_chr; the status screen asks with chr | 0xA0
	// (menu_stat_img_set), a negative value that names the character in its low bits and is
	// served on the next frame.
	private void menu_stat_img_load(gameSystem.GameLib app)
	{
		int chr = (int)app.show_chr;
		// For a direct request, the character comes from the low five bits and the count is set to
		// 1, so the decrement below loads it in this same call.
		if (this.menu_stat_img_set_flg < 0)
		{
			chr = this.menu_stat_img_set_flg & 0x1f;
			this.menu_stat_img_set_flg = 1;
		}
		// Counting down from 20, the load happens on the 20th call.
		this.menu_stat_img_set_flg -= 1;
		if (this.menu_stat_img_set_flg == 0)
		{
			// Characters 0 to 3 each load their own bust into image 4. Character 1 uses the
			// alternate bust 1309 while scr_hensu[2] is 85 or more and scr_hensu[460] is neither 1
			// nor 31. Other values load nothing.
			if (chr != 0)
			{
				if (chr != 1)
				{
					if (chr != 2)
					{
						if (chr == 3)
						{
							this.image_ptn_set_name_png(app, "set1", 4, this.bup03_ptn, 1043, 3, 120);
						}
					}
					else
					{
						this.image_ptn_set_name_png(app, "set1", 4, this.bup02_ptn, 989, 2, 120);
					}
				}
				else if ((int)app.scr_hensu[2] >= 85 && (int)app.scr_hensu[460] != 1 && (int)app.scr_hensu[460] != 31)
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup08_ptn, 1309, 8, 120);
				}
				else
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup01_ptn, 935, 1, 120);
				}
			}
			else
			{
				this.image_ptn_set_name_png(app, "set1", 4, this.bup00_ptn, 881, 0, 120);
			}
		}
	}
	/// <summary>
	/// Draws the edit screen, which is also the base layer of the confirmation screen. The parts
	/// after window_draw are drawn only in mode 1.
	/// </summary>
	private void name_input_draw1(gameSystem.GameLib app)
	{
		this.draw_menu_back(app);
		// Bust pattern per character, and x offsets added after the bust is right-aligned at x
		// 960. The bottom of the bust sits at y 626.
		int[] bup_ptn_tbl = new int[]
		{
			881,
			935,
			989,
			1043,
			1097
		};
		int[] bup_ofs_tbl = new int[]
		{
			55,
			98,
			136,
			-128
		};
		// menu_stat_img_set_flg != 0: the bust is loading (menu_stat_img_load).
		if (this.menu_stat_img_set_flg != 0)
		{
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			this.drawString_sub(app, "Now Loading...", 720, 302, 9);
			this.menu_stat_img_load(app);
		}
		else if ((int)app.show_chr == 1 && (int)app.scr_hensu[2] >= 85 && (int)app.scr_hensu[460] != 1 && (int)app.scr_hensu[460] != 31)
		{
			// The alternate bust uses pattern 1309, under the same condition as in
			// menu_stat_img_load, and is drawn 85 further right.
			this.menu_bup_draw(app, 960 - this.get_ptn_width(app, 1309) + (int)bup_ofs_tbl[(int)app.show_chr] + 85, 626 - this.get_ptn_height(app, 1309), (int)app.show_chr, 0, 0, 100);
		}
		else
		{
			this.menu_bup_draw(app, 960 - this.get_ptn_width(app, bup_ptn_tbl[(int)app.show_chr]) + (int)bup_ofs_tbl[(int)app.show_chr], 626 - this.get_ptn_height(app, bup_ptn_tbl[(int)app.show_chr]), (int)app.show_chr, 0, 0, 100);
		}
		this.window_draw(app, 0, 180, 560, 280, 2048, 2, 100);
		if (TextInput.Mode != 1)
		{
			return;
		}
		this.setFont(0, 30);
		this.__setColor(app, 4797220);
		int button_alpha = 100;
		int button_ptn = 459;
		// Valid text shows the prompt and a live decide button, highlighted only when the cursor
		// is on it and sys_save[31] is set. Invalid text shows a warning and a half-transparent
		// button (alpha 50), drawn as a plain pattern.
		if (this.CheckString(TextInput.InputText))
		{
			this.drawString_sub(app, "名前を入力してください", 280, 206, 1);
			this.drawString_sub(app, "※最大５文字まで", 280, 246, 1);
			this.__setColor(app, 16777215);
			if (app.selPos == 1 && app.sys_save[31] != 0)
			{
				button_ptn = 460;
				button_alpha = this.icade_col_par_get();
				this.__setColor(app, 16776960);
			}
			this.setFont(0, 24);
			this.menu_button_draw(app, 188, 366, 0, 0, (int)((app.selPos != 1) ? 0 : 1), button_alpha, 15, 0, "決　定", 0, 16777215);
		}
		else
		{
			this.__setColor(app, 16776960);
			this.drawString_sub(app, "対応していない文字が含まれています", 280, 226, 5);
			button_alpha /= 2;
			this.__setColor(app, 16777215);
			this.setFont(0, 24);
			this.draw_ptn_sub2(app, button_ptn, 188, 366, 100, 100, 0, 100, button_alpha, 0, 0, 0, 0, 0, 0);
			this.drawString_sub(app, "決　定", 274, 380, 9);
		}
		// Popup for invalid characters: a full-screen 960 by 640 shade, the message, an icon
		// cycling through patterns 355 to 359 every 4 ticks of sysTim, and a full-screen touch
		// area for key 14.
		if (app.selUse == 1)
		{
			this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			this.draw_ptn(app, 486, 8, 205);
			this.__setColor(app, 16776960);
			this.drawString_sub(app, "対応していない文字が含まれています", 480, 307, 5);
			this.draw_ptn(app, 225, 860, 355 + (int)(app.sysTim / 4) % 5);
			this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
		}
	}
	/// <summary>
	/// Confirm mode. selPos 0 is cancel and 1 is decide, toggled with 128 and 64. Cancel or back
	/// returns to editing.
	/// </summary>
	private void name_input_ctrl2(gameSystem.GameLib app)
	{
		bool sc_key_flg = false;
		int sel_idx = (int)app.selPos;
		bool decide_flg = false;
		if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
		{
			sel_idx = this.get_sc_key_idx(app.joyOldOffTrg & 49152L);
			sc_key_flg = true;
		}
		if (sc_key_flg)
		{
			if ((app.joyOldOffTrg & 16384L) != 0L)
			{
				// The first shortcut returns to editing with the cursor on decide.
				this.snd_req_sub(app, 24, 1);
				TextInput.Mode = 1;
				app.selPos = 1;
				return;
			}
			if ((app.joyOldOffTrg & 32768L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				decide_flg = true;
			}
		}
		else if ((app.joyTrg & 256L) != 0L)
		{
			this.snd_req_sub(app, 24, 1);
			TextInput.Mode = 1;
		}
		else if ((app.joyTrg & 1024L) != 0L)
		{
			this.snd_req_sub(app, 24, 1);
			short sel_pos = app.selPos;
			if (sel_pos == 1)
			{
				decide_flg = true;
			}
			else if (sel_pos == 0)
			{
				TextInput.Mode = 1;
			}
		}
		else if ((app.joyTrg & 128L) != 0L || (app.joyTrg & 64L) != 0L)
		{
			app.selPos = (short)((app.selPos + 1 <= 1) ? 1 : 0);
			this.snd_req_sub(app, 23, 1);
		}
		if (!decide_flg)
		{
			return;
		}
		// A fixed character (selGrp not -1) finishes the screen. The name is stored and applied,
		// TextInput is released, and the same exit flags are set as when leaving from mode 0.
		// cptDrw ^= 65536 flips the bit that name_input_ctrl set.
		if (app.selGrp != -1)
		{
			app.name_input_end_chk = 1;
			this.name_data_set(app, TextInput.InputText, (int)app.show_chr);
			this.name_str_set(app, (int)app.show_chr);
			TextInput.Delete();
			app.scr_hensu[437] = 1;
			app.scr_hensu[438] = 0;
			app.not_flip_cnt = 1;
			this.shared_data.key_spr_not_draw = 0;
			this.menu_bk_efe_stop(app);
			app.sftKeyChg = 0;
			app.cptDrw ^= 65536;
			return;
		}
		// When the character was picked in mode 0, the name is stored and the screen returns to
		// mode 0, so another member can be renamed.
		this.name_data_set(app, TextInput.InputText, (int)app.show_chr);
		this.name_str_set(app, (int)app.show_chr);
		TextInput.Mode = 0;
	}
	/// <summary>
	/// Draws the edit screen beneath (its mode-1 part is skipped), then the question and the two
	/// buttons at x 36 and 336 with keys 14 and 15.
	/// </summary>
	private void name_input_draw2(gameSystem.GameLib app)
	{
		this.name_input_draw1(app);
		this.setFont(0, 30);
		this.__setColor(app, 4797220);
		this.drawString_sub(app, "この名前に決定しますか？", 280, 226, 1);
		int button_ptn = 459;
		string[] button_str = new string[]
		{
			"キャンセル",
			"決　定"
		};
		for (int i = 0; i < 2; i++)
		{
			button_ptn = 459;
			int button_alpha = 100;
			this.__setColor(app, 16777215);
			if (i == (int)app.selPos && app.sys_save[31] != 0)
			{
				button_ptn = 460;
				button_alpha = this.icade_col_par_get();
				this.__setColor(app, 16776960);
			}
			this.setFont(0, 24);
			this.menu_button_draw(app, 36 + i * 300, 366, 0, 0, (int)((app.selPos != i) ? 0 : 1), button_alpha, 14 + i, 0, button_str[i], 0, 16777215);
		}
	}
	/// <summary>
	/// Prepares a three-item menu. When scr_hensu[460] is above 0, the monster group of the
	/// player's cell selects an entry of map_mayose_dat_tbl, and only its even entries are read
	/// here. Group 0 gives 0, and groups 1 to 3 give -1 and leave selGrp at 0.
	/// </summary>
	private void mayose_init(gameSystem.GameLib app)
	{
		app.selGrp = 0;
		app.selMnu = 1;
		app.selEqu = 1;
		app.selAsk = 0;
		app.selSubMnu = 0;
		short mayose_idx = -1;
		if ((int)app.scr_hensu[460] > 0)
		{
			// The position is given in cells: gchr divided by map_cel_size.
			int group = this.monster_group_get(app, (int)(app.gchr_x[(int)app.plyIdx] / app.map_cel_size), (int)(app.gchr_y[(int)app.plyIdx] / app.map_cel_size), 1);
			if (group >= 0)
			{
				mayose_idx = this.map_mayose_dat_tbl[group * 2];
			}
			// With scr_hensu[438] at 12, the entry's scr_hensu[1436 + index] is set to 100 once,
			// and selSubMnu 1 marks that this call did it.
			if ((int)app.scr_hensu[438] == 12 && mayose_idx >= 0 && (int)app.scr_hensu[1436 + (int)mayose_idx] != 100)
			{
				app.scr_hensu[1436 + (int)mayose_idx] = 100;
				app.selSubMnu = 1;
			}
		}
		if (mayose_idx >= 0)
		{
			// The starting selection is the value stored at scr_hensu[1396 + index].
			app.selGrp = app.scr_hensu[1396 + (int)mayose_idx];
		}
		this.sel_ctrl_init(app, 1, (int)app.selEqu, 3);
		app.sftKeyChg = 3;
		this.shared_data.key_spr_not_draw = 1;
		app.scr_flg[177] = 3;
	}
}
