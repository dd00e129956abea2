/*
 * Turns touch, software-button and tilt-sensor input into per-frame key bit masks for the scene
 * manager, and keeps the related state: tilt calibration, analog-stick direction, back and menu
 * button triggers and drag areas. key_ctrl runs each frame: it resets menu flags from the soft-key
 * labels, runs sys_katamui_sensor_ctrl, takes the analog direction flags from shared_data, merges
 * in sys_key_ctrl's result, then calls _key_set followed by _key_make to derive edge triggers.
 * Back and menu button events only store bits in backKeyTrg and menuKeyTrg; _key_make consumes and
 * clears them on its next run. Tilt angles are whole degrees in 0..359; analog-stick angles are
 * wrapped into 0..4095. Drag areas occupy three slots, indexed by drag_id, whose arrays are reset,
 * marked and set through the drag_area_* methods.
 */
using System;
using UnityEngine;

/// <summary>
/// シーン管理プログラム
/// </summary>
public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// 傾きキー初期化
	/// </summary>
	/// 
	/// <param name="asobix">縦方向遊び</param>
	/// <param name="asobiy">横方向遊び</param>
	public void sys_katamuki_init(int asobix, int asobiy)
	{
		// Starts a fresh tilt calibration and clears all tilt key work; asobix and asobiy become
		// the dead zones that sys_katamui_sensor_ctrl compares the x-axis and z-axis offsets
		// against.
		int i;
		// Setting x to 9999 together with init_wait 10 makes sys_katamui_sensor_ctrl re-capture
		// its base reading on each call that has sensor data, until the wait has counted down.
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10;

		for (i = 0; _sys_katamuki.x == 9999 && i < 5000; i++)
		{
		}
		_katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
		_katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
		_katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;

		_katamuki_key_work._katamuki_key = 0;
		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		// 9999 serves as the "no position yet" value for the key positions, as it does for
		// _sys_katamuki.x.
		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999;
		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999;
		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0.0f;
		_katamuki_key_work._katamuki_power_right_left = 0;
		_katamuki_key_work._katamuki_power_up_down = 0;
		// This first pass clears _katamuki_key; if sensor_data_in is nonzero it also captures a
		// base reading and uses up one calibration frame.
		sys_katamui_sensor_ctrl();
	}

	/// <summary>
	/// 線とラジアン取得
	/// </summary>
	/// 
	/// <param name="sx">始点x</param>
	/// <param name="sy">始点y</param>
	/// <param name="ex">終点x</param>
	/// <param name="ey">終点y</param>
	/// 
	/// <return>ラジアン値</return>
	public float line_rad_get(int sx, int sy, int ex, int ey)
	{
		// Returns Mathf.Atan2(dx, ey) in radians, from -PI to PI; every caller in this class
		// passes a start point of (0,0), so dx equals ex.
		int dx;
		int dy;
		float kyori;  //なす角

		dx = ex - sx; dy = ey - sy;
		kyori = Mathf.Atan2(dx, ey);
		return kyori;
	}

	/// <summary>
	/// 端末傾き角度計算
	/// </summary>
	/// 
	/// <param name="katamuki">傾きベクトル</param>
	/// <param name="degxyz">ﾃﾞﾊﾞｲｽ傾き角度</param>
	public void sys_katamuki_deg_calc(KATAMUKI katamuki, short[] degxyz)
	{
		// Converts a tilt vector into three whole-degree angles, each in 0..359, written into
		// degxyz[0..2], which must hold at least three elements.
		Int32 katamuki_x, katamuki_y, katamuki_z;
		Int32 sin_plu_x, sin_plu_y, sin_plu_z;

		// Components are scaled by 1000 and truncated to integers before use, so 0.7071f becomes
		// 707 and -0.0004f becomes 0.
		katamuki_x = (Int32)(katamuki.x * 1000);
		katamuki_y = (Int32)(katamuki.y * 1000);
		katamuki_z = (Int32)(katamuki.z * 1000);

		/* ｘ方向符号 */
		if (katamuki_x >= 0) sin_plu_x = 1;
		else sin_plu_x = -1;

		/* ｙ方向符号 */
		if (katamuki_y >= 0) sin_plu_y = 1;
		else sin_plu_y = -1;

		/* ｚ方向符号 */
		if (katamuki_z >= 0) sin_plu_z = 1;
		else sin_plu_z = -1;
		// The first angle pairs x with the length of the (x, z) projection, carrying y's sign; a
		// negative y therefore flips the second Atan2 argument.
		degxyz[0] = (short)((this).line_rad_get(0, 0, katamuki_x, (Int32)(sin_plu_y * Mathf.Sqrt(katamuki_x * katamuki_x + katamuki_z * katamuki_z))) * 180 / PI);
		// Atan2 gives -180..180 degrees, so adding 180 shifts the range to 0..360 and the modulo
		// folds 360 back to 0; for example, -90 becomes 90 and 180 becomes 0.
		degxyz[0] += 180;
		while (degxyz[0] < 0) degxyz[0] += 360;
		degxyz[0] %= 360;

		degxyz[1] = (short)((this).line_rad_get(0, 0, katamuki_x, katamuki_z) * 180 / PI);
		degxyz[1] += 180;
		while (degxyz[1] < 0) degxyz[1] += 360;
		degxyz[1] %= 360;

		degxyz[2] = (short)((this).line_rad_get(0, 0, katamuki_z, katamuki_y) * 180 / PI);
		degxyz[2] += 180;
		while (degxyz[2] < 0) degxyz[2] += 360;
		degxyz[2] %= 360;
	}

	/// <summary>
	/// 端末傾き角度計算
	/// </summary>
	/// 
	/// <param name="katamuki">傾きベクトル</param>
	/// <param name="degxyz">ﾃﾞﾊﾞｲｽ傾き角度</param>
	public void sys_katamuki_deg_calc2(KATAMUKI katamuki, short[] degxyz)
	{
		// Same scaling and wrapping as sys_katamuki_deg_calc, but the first angle is taken
		// straight from the (x, y) pair with no projection; sys_katamui_sensor_ctrl uses it to
		// fill the nor_deg fields.
		Int32 katamuki_x, katamuki_y, katamuki_z;
		Int32 sin_plu_x, sin_plu_y, sin_plu_z;

		katamuki_x = (Int32)(katamuki.x * 1000);
		katamuki_y = (Int32)(katamuki.y * 1000);
		katamuki_z = (Int32)(katamuki.z * 1000);

		/* ｘ方向符号 */
		if (katamuki_x >= 0) sin_plu_x = 1;
		else sin_plu_x = -1;

		/* ｙ方向符号 */
		if (katamuki_y >= 0) sin_plu_y = 1;
		else sin_plu_y = -1;

		/* ｚ方向符号 */
		if (katamuki_z >= 0) sin_plu_z = 1;
		else sin_plu_z = -1;

		degxyz[0] = (short)((this).line_rad_get(0, 0, katamuki_x, katamuki_y) * 180 / PI);
		degxyz[0] += 180;
		while (degxyz[0] < 0) degxyz[0] += 360;
		degxyz[0] %= 360;

		degxyz[1] = (short)((this).line_rad_get(0, 0, katamuki_x, katamuki_z) * 180 / PI);
		degxyz[1] += 180;
		while (degxyz[1] < 0) degxyz[1] = 360;
		degxyz[1] %= 360;

		degxyz[2] = (short)((this).line_rad_get(0, 0, katamuki_z, katamuki_y) * 180 / PI);
		degxyz[2] += 180;
		while (degxyz[2] < 0) degxyz[2] += 360;
		degxyz[2] %= 360;
	}

	/// <summary>
	/// 端末傾き角度計算
	/// </summary>
	/// 
	/// <param name="katamuki">傾きベクトル</param>
	/// <param name="degxyz">ﾃﾞﾊﾞｲｽ傾き角度</param>
	public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki, short[] degxyz)
	{
		// Computes the same three angles as sys_katamuki_deg_calc2, from (x, y), (x, z) and (z,
		// y), using the same 0..359 wrapping.
		Int32 katamuki_x, katamuki_y, katamuki_z;
		Int32 sin_plu_x, sin_plu_y, sin_plu_z;

		katamuki_x = (Int32)(katamuki.x * 1000);
		katamuki_y = (Int32)(katamuki.y * 1000);
		katamuki_z = (Int32)(katamuki.z * 1000);

		/* ｘ方向符号 */
		if (katamuki_x >= 0) sin_plu_x = 1;
		else sin_plu_x = -1;

		/* ｙ方向符号 */
		if (katamuki_y >= 0) sin_plu_y = 1;
		else sin_plu_y = -1;

		/* ｚ方向符号 */
		if (katamuki_z >= 0) sin_plu_z = 1;
		else sin_plu_z = -1;

		degxyz[0] = (short)((this).line_rad_get(0, 0, katamuki_x, katamuki_y) * 180 / PI);
		degxyz[0] += 180;
		while (degxyz[0] < 0) degxyz[0] += 360;
		degxyz[0] %= 360;

		degxyz[1] = (short)((this).line_rad_get(0, 0, katamuki_x, katamuki_z) * 180 / PI);
		degxyz[1] += 180;
		while (degxyz[1] < 0) degxyz[1] += 360;
		degxyz[1] %= 360;

		degxyz[2] = (short)((this).line_rad_get(0, 0, katamuki_z, katamuki_y) * 180 / PI);
		degxyz[2] += 180;
		while (degxyz[2] < 0) degxyz[2] += 360;
		degxyz[2] %= 360;
	}

	/// <summary>
	/// 角度演算
	/// </summary>
	/// 
	/// <param name="sdeg">元の値</param>
	/// <param name="ddeg">先の値</param>
	/// 
	/// <return length=360></return>
	public int deg_ofs_calc(int sdeg, int ddeg)
	{
		// Returns the shortest signed step from sdeg to ddeg on a 360 circle, inputs assumed to be
		// in 0..359; for example (350, 10) gives 20 and (10, 350) gives -20. Equal inputs give 0,
		// and an exact 180 gap returns +180.
		int ans;
		int ans2;
		if (sdeg > ddeg)
		{
			ans = sdeg - ddeg;
			ans2 = 360 - sdeg + ddeg;
			if (ans < ans2) return -ans;
			return ans2;
		}
		else
		{
			ans = sdeg + 360 - ddeg;
			ans2 = ddeg - sdeg;
			if (ans < ans2) return -ans;
			return ans2;
		}
	}

	/// <summary>
	/// 角度演算
	/// </summary>
	/// 
	/// <param name="sdeg">元の値</param>
	/// <param name="ddeg">先の値</param>
	/// 
	/// <return length=360></return>
	public int abs_deg_ofs_calc(int sdeg, int ddeg)
	{
		// Returns the size of the shortest angular gap, 0..180; for example (350, 10) and (10,
		// 350) both give 20.
		int ans;
		int ans2;
		if (sdeg > ddeg)
		{
			ans = sdeg - ddeg;
			ans2 = 360 - sdeg + ddeg;
			if (ans < ans2) return ans < 0 ? -ans : ans;
			return ans2 < 0 ? -ans2 : ans2;
		}
		else
		{
			ans = sdeg + 360 - ddeg;
			ans2 = ddeg - sdeg;
			if (ans < ans2) return ans < 0 ? -ans : ans;
			return ans2 < 0 ? -ans2 : ans2;
		}
	}

	/// <summary>
	/// 傾きセンサ初期化
	/// </summary>
	public void sys_katamuki_deg_init()
	{
		// Clearing sensor_data_in makes sys_katamui_sensor_ctrl return at once, with no key, until
		// it becomes nonzero; x 9999 and init_wait 10 then force a fresh calibration.
		sensor_data_in = 0;
		_sys_katamuki.x = 9999;
		_sys_katamuki.init_wait = 10;
	}

	/// <summary>
	///　傾きセンサ初期化チェック
	/// </summary> 
	/// 
	/// <return>0:初期化完了,1:初期化中</return>  
	public int sys_katamui_sensor_init_chk()
	{
		// Keeps reporting 1 until sys_katamui_sensor_ctrl has counted init_wait down to zero,
		// which takes ten calls that have sensor data after an init.
		if (_sys_katamuki.init_wait > 0) return 1;
		return 0;
	}

	/// <summary>
	/// 傾きセンサ判定
	/// </summary> 
	/// 
	/// <param name="degx">x角度</param>
	/// <param name="degy">y角度</param>
	/// <param name="degz">z角度</param>
	/// 
	/// <return>0:NG,1:OK</return> 
	public int chk_sensor_deg(int degx, int degy, int degz)
	{
		// Each axis must lie inside its window: x outside (90, 270) exclusive, y outside
		// (45, 295), and z within [30, 70].
		if (degx > 90 && degx < 270) return 0;
		// Boundary values pass: degx of exactly 90 or 270 and degy of exactly 45 or 295 are
		// accepted; for example (0, 300, 50) returns 1.
		if (degy > 45 && degy < 295) return 0;
		if (degz < 30 || degz > 70) return 0;
		return 1;
	}

	/// <summary>
	/// 傾きセンサ入力調整
	/// </summary>
	public void sys_katamui_sensor_ctrl()
	{
		// Updates _katamuki_key once per frame from the current tilt compared with the calibrated
		// base; bits 1 and 8 carry the z-axis direction and bits 64 and 128 the x-axis direction.
		short[] dir = new short[3];
		int now_dir_x;
		int now_dir_y;
		int now_dir_z;
		int result_x;
		int result_y;
		int result_z;
		int asobix_offset;

		_katamuki_key_work._katamuki_key = 0;
		// The key is cleared before this early return, so no tilt bits survive a frame without
		// sensor data.
		if (sensor_data_in == 0) return;

		// While calibrating, the current reading becomes the base, and the now, mv and nor angles
		// are all refreshed from the same reading.
		if (_sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0)
		{
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc(_sys_katamuki, dir);
			_katamuki_key_work.base_degx = dir[0];
			_katamuki_key_work.base_degy = dir[1];
			_katamuki_key_work.base_degz = dir[2];

			sys_katamuki_deg_calc(_sys_now_katamuki, dir);
			_katamuki_key_work.now_degx = dir[0];
			_katamuki_key_work.now_degy = dir[1];
			_katamuki_key_work.now_degz = dir[2];

			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;

			sys_katamuki_deg_calc2(_sys_now_katamuki, dir);
			_katamuki_key_work.nor_degx = dir[0];
			_katamuki_key_work.nor_degy = dir[1];
			_katamuki_key_work.nor_degz = dir[2];

			chk_sensor_deg(_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz);
		}
		// The frame that counts init_wait down still returns with no key, so the base in use
		// afterwards is the reading taken on the last wait frame. If the reading's x is itself
		// 9999, calibration simply repeats.
		if (_sys_katamuki.init_wait > 0) { _sys_katamuki.init_wait--; return; }
		if (_sys_katamuki.x == 9999) {
			_katamuki_key_work._katamuki_key = 0;
			return;
		}

		sys_katamuki_deg_calc(_sys_now_katamuki, dir);
		_katamuki_key_work.now_degx = dir[0];
		_katamuki_key_work.now_degy = dir[1];
		_katamuki_key_work.now_degz = dir[2];
		// Offsets come from deg_ofs_calc(now, base), so a negative value means the current angle
		// is ahead of the base; for example now 20 and base 10 give -10. result_* holds the size
		// of the offset.
		result_x = now_dir_x = this.deg_ofs_calc(_katamuki_key_work.now_degx, _katamuki_key_work.base_degx); if (result_x < 0) result_x *= -1;
		result_y = now_dir_y = this.deg_ofs_calc(_katamuki_key_work.now_degy, _katamuki_key_work.base_degy); if (result_y < 0) result_y *= -1;
		result_z = now_dir_z = this.deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz); if (result_z < 0) result_z *= -1;

		_katamuki_key_work._katamuki_key = 0;
		// The z offset is tested against _key_asobiy: a negative offset sets bit 1 and a positive
		// one sets bit 8.
		if (result_z >= _katamuki_key_work._key_asobiy)
		{
			if (now_dir_z < 0) _katamuki_key_work._katamuki_key |= 1;
			else _katamuki_key_work._katamuki_key |= 8;
			if (now_dir_z < 0) _katamuki_key_work._katamuki_key |= 1;
			else _katamuki_key_work._katamuki_key |= 8;
			_katamuki_key_work._katamuki_power_up_down = (short)result_z;
		}

		asobix_offset = _katamuki_key_work._key_asobix;
		// While an up/down bit is set, the left/right dead zone is scaled by 120 as a
		// percentage, with integer division. Example: 20 * 50 / 100 = 10.
		if ((_katamuki_key_work._katamuki_key & 9) != 0)
		{
			asobix_offset = asobix_offset * 120 / 100;
		}
		// With asobix 20 and a z bit set, the dead zone becomes 20 * 120 / 100 = 24, so an x
		// offset of 22 is ignored while z is tilted.
		if (result_x >= asobix_offset)
		{
			if (now_dir_x < 0) _katamuki_key_work._katamuki_key |= 128;
			else _katamuki_key_work._katamuki_key |= 64;
			// The power fields are written only when their threshold is met; otherwise they keep
			// the value from the last frame that set them.
			_katamuki_key_work._katamuki_power_right_left = (short)result_x;
		}
	}

	/// <summary>
	/// キー入力項目
	/// </summary> 
	/// 
	/// <param name="key_idx">キー基本idx</param>
	/// 
	/// <param name="key_mode">キー操作モード</param>
	public void key_on_proc(int key_idx, int key_mode)
	{
		// Clears gameWork.msg on every call. In modes 256 and 768, a key_idx within the analog
		// range loads that gauge node's x and y from move slot 2 of the key; every other mode
		// changes nothing more.
		int node_idx;
		int ana_flg;

		node_idx = 0;
		gameWork.msg = string.Empty;
		ana_flg = 0;

		switch (key_mode)
		{
			case 256:
				if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4)
				{
					ana_flg = 1;
					// node_idx is the offset from KEY_DIR_ANA_ALL, so the first analog key writes
					// gauge index 0.
					node_idx = key_idx - KEY_DIR_ANA_ALL;
				}
				break;

			case 512:
			case 1024:
				break;
			case 768:
				if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4)
				{
					ana_flg = 1;
					node_idx = key_idx - KEY_DIR_ANA_ALL;
				}
				break;
		}
		if (ana_flg != 0)
		{
			shared_data.analog_gage_x_w[node_idx] = sys_button_set_move[key_idx,2,0];
			shared_data.analog_gage_y_w[node_idx] = sys_button_set_move[key_idx,2,1];
		}
	}

	/// <summary>
	/// キー入力項目
	/// </summary> 
	/// 
	/// <param name="key_idx">キー基本idx</param>
	/// 
	/// <param name="key_mode">キー操作モード</param>
	public void key_on_proc_menu(int key_idx, int key_mode)
	{
	}

	/// <summary>
	/// Maps a touch on an analog pad to direction bits in shared_data: mode _KEY_DIR_SOFT1 reads
	/// move slot 0, mode 768 reads slot 2, and modes 512 and _KEY_DIR_SELECT clear the stored
	/// direction instead.
	/// </summary>
	public void key_on_proc_ana(int key_idx, int key_mode)
	{
		int node_idx;
		int ana_flg;
		node_idx = 0;
		ana_flg = 0;

		if (key_mode == _KEY_DIR_SOFT1)
		{
			ana_flg = 1;
			node_idx = 0;
		}
		else if (key_mode == 768)
		{
			ana_flg = 2;
			node_idx = 2;
		}
		else if (key_mode == 512 || key_mode == _KEY_DIR_SELECT)
		{
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
		}
		if (ana_flg != 0)
		{
			int tmp;
			int ofx;
			int len;
			int len_x;
			int len_y;
			sbyte all_dir_max;
			int anadir_result;

			Int64 key_bak = 0;
			int key_tmp;
			int deg_divnum;

			// Pad centre from the key table: column 4 minus column 8, plus half of column 6 plus
			// column 8; for example 100 - 0 + (200 + 0) / 2 = 200.
			tmp = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + (sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2);
			ofx = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + (sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2);

			len_x = sys_button_set_move[key_idx,node_idx,0] - tmp;
			if (len_x < 0) len_x *= -1;
			len_y = sys_button_set_move[key_idx,node_idx,1] - ofx;
			if (len_y < 0) len_y *= -1;
			len = (int)(Mathf.Sqrt(len_x * len_x + len_y * len_y));
			// Column 6, the width used for the move rectangle in sys_touch_ctrl, acts here as the
			// radius; touches beyond it take the release path below.
			if (len >= 0 && len <= sys_button_key[key_idx, 6])
			{
				int all_dir;
				all_dir_max = 8;
				all_dir = this.get_distance(tmp, ofx,
					sys_button_set_move[key_idx,node_idx,0], sys_button_set_move[key_idx,node_idx,1]);
				// Inside the central dead zone (below 20 when japan is set, otherwise below 22),
				// the previous direction in old_key is republished once and old_key is cleared, so
				// a second frame inside it publishes 0.
				if (japan)
				{
					if (all_dir < 20)
					{
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key = 0;
						return;
					};
				}
				else
				{
					if (all_dir < 22)
					{
						shared_data.analog_key_dir_flg = old_key;
						shared_data.analog_key_dir_flg_old = old_key;
						old_key = 0;
						return;
					};
				}
				// The raw angle is stored in key_deg before any sector offset is added or any
				// wrapping is done.
				all_dir = this.search_deg4096(tmp, ofx,
					sys_button_set_move[key_idx,node_idx,0], sys_button_set_move[key_idx,node_idx,1]);
				shared_data.key_deg = all_dir;
				gameWork.key_dis = 1000;
				if ((all_dir_max == 4))
				{
					all_dir = all_dir + 4096 / all_dir_max / 2; while (all_dir < 0) all_dir += 4096; while (all_dir >= 4096) all_dir -= 4096; key_tmp = all_dir % (4096 / all_dir_max); all_dir = all_dir / (4096 / all_dir_max);
					if ((all_dir_max == 4)) { all_dir = all_dir * 2; }
					switch (all_dir)
					{
						case 0: key_bak |= 64; break;
						case 1: key_bak |= 72; break;
						case 2: key_bak |= 8; break;
						case 3: key_bak |= 136; break;
						case 4: key_bak |= 128; break;
						case 5: key_bak |= 129; break;
						case 6: key_bak |= 1; break;
						case 7: key_bak |= 65; break;
					}
				}
				else
				{
					// The circle is split into eight sectors whose widths alternate between
					// E_DIR_4DIR and E_DIR_8DIR, going round as 64, 72, 8, 136, 128, 129, 1, 65;
					// each diagonal value is the OR of its two neighbours.
					anadir_result = E_DIR_8DIR;
					deg_divnum = E_DIR_4DIR;

					// Adding half of the first sector width before wrapping into 0..4095 centres
					// the 64 sector on angle 0.
					all_dir = all_dir + deg_divnum / 2; while (all_dir < 0) all_dir += 4096; while (all_dir >= 4096) all_dir -= 4096;
					if ((all_dir < deg_divnum)) { key_bak |= 64; }
					else if ((all_dir < deg_divnum + anadir_result)) { key_bak |= 72; }
					else if ((all_dir < deg_divnum + anadir_result + deg_divnum)) { key_bak |= 8; }
					else if ((all_dir < deg_divnum + anadir_result + deg_divnum + anadir_result)) { key_bak |= 136; }
					else if ((all_dir < deg_divnum + anadir_result + deg_divnum + anadir_result + deg_divnum)) { key_bak |= 128; }
					else if ((all_dir < deg_divnum + anadir_result + deg_divnum + anadir_result + deg_divnum + anadir_result)) { key_bak |= 129; }
					else if ((all_dir < deg_divnum + anadir_result + deg_divnum + anadir_result + deg_divnum + anadir_result + deg_divnum)) { key_bak |= 1; }
					else { key_bak |= 65; }
				}
				// analog_key_dir_idx_old keeps the wrapped angle, not the sector number.
				old_key = key_bak;
				shared_data.analog_key_dir_flg = key_bak;
				shared_data.analog_key_dir_flg_old = key_bak;
				shared_data.analog_key_dir_idx_old = all_dir;
			}
			else
			{
				// Released or outside the radius: all direction state is zeroed and idx_old is set
				// to -1, which marks that no direction is held.
				if (shared_data.analog_key_dir_idx_old != -1) shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
			}
		}
	}

	/// <summary>
	/// 前回操作チェック
	/// </summary> 
	/// 
	/// <param name="sx">判定開始x</param>
	/// <param name="sy">判定開始y</param>
	/// <param name="ex">判定終了x</param>
	/// <param name="ey">判定終了y</param>
	/// 
	/// <retrun>判定結果</retrun>
	private int last_move_chk(int sx, int sy, int ex, int ey)
	{
		// Returns 1 when any tracked touch slot (old_mv_x not -1) has its old_mv_x2/old_mv_y2
		// point inside the half-open box [sx, ex) x [sy, ey), and 0 otherwise.
		int i;
		int ret;
		ret = 0;
		for (i = 0; i < 3; i++)
		{
			if (old_mv_x[i] != -1 && (sx <= old_mv_x2[i] && old_mv_x2[i] < ex) && (sy <= old_mv_y2[i] && old_mv_y2[i] < ey))
			{
				ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// 判定座標からタッチ入力idを取得
	/// </summary> 
	/// 
	/// <param name="x">判定のタッチ入力idを取得するx座標</param>
	/// <param name="y">判定のタッチ入力idを取得するy座標</param>
	/// <param name="ofs">判定ｘ、ｙ座標区別なしの判定を出力するための値</param>
	/// 
	/// <retrun>-1:データがない</retrun>
	private int getPointerId(int x, int y, int ofs, int ofs_add)
	{
		// Matches a screen point to one of three tracked touch slots, where an old_mv_x of -1
		// marks a free slot, and returns a slot index or -1.
		int i;
		int j;
		int ret;
		int ofs_dist;
		int ofs_dist_x;
		int ofs_dist_y;
		int free_idx;
		int use_ofs;

		// (0,0) is treated as "no touch" and never matched.
		if (x == 0 && y == 0) return -1;

		ret = -1;
		free_idx = -1;
		ofs_dist = 9999;
		use_ofs = ofs + ofs_add;

		for (i = 0; i < 3; i++)
		{
			if (old_mv_x[i] == -1)
			{
				if (free_idx == -1) free_idx = i;
				continue;
			}
			ofs_dist_x = old_mv_x[i] - x; if (ofs_dist_x < 0) ofs_dist_x *= -1;
			ofs_dist_y = old_mv_y[i] - y; if (ofs_dist_y < 0) ofs_dist_y *= -1;
			// A slot within ofs + ofs_add on both axes wins at once; for example slot (100,100),
			// point (105,98) and use_ofs 5 give dx 5 and dy 2, so the slot is returned.
			if (ofs_dist_x <= use_ofs && ofs_dist_y <= use_ofs)
			{
				return i;
			}
			// Otherwise the nearest slot by |dx| + |dy| is remembered; on equal distances the
			// lower index is kept.
			j = ofs_dist_x + ofs_dist_y;
			if (ofs_dist > j)
			{
				ret = i;
				ofs_dist = j;
			}
		}
		// When ofs is 0, the nearest occupied slot is returned, or -1 if all slots are free. With
		// a nonzero ofs, a free slot is preferred over the nearest occupied one.
		if (ofs == 0) return ret;
		if (free_idx == -1) return ret;

		return free_idx;
	}

	/// <summary>
	/// タッチ入力処理
	/// </summary> 
	private void sys_touch_ctrl()
	{
		// Replays the touch events buffered for this frame, then drops the analog direction when
		// no tracked touch remains over the move key.
		old_ev_time++;
		key_up_down_flg = 0;
		key_ctrl_move_flg = 1;

		/* タッチ入力結果反映 */
		sys_touch_now_idx = sys_touch_swap;
		// The two event buffers alternate each frame: the buffer just filled is replayed while the
		// other one is emptied to take new events.
		sys_touch_swap++;
		sys_touch_swap &= 1;

		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		in_key_work = out_key_work = 0;

		key_reset_buff_idx = 0;
		int i;
		// Event type 0 is replayed as button on, 1 as move and 2 as off, with entries 1 and 2 of
		// each event as coordinates; events of any other type are skipped.
		for (i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i++)
		{
			if (sys_touch_on_buff[sys_touch_now_idx,i,0] == 0)
				this.sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx,i,1], sys_touch_on_buff[sys_touch_now_idx,i,2], 1);
			else if (sys_touch_on_buff[sys_touch_now_idx,i,0] == 1)
				this.sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx,i,1], sys_touch_on_buff[sys_touch_now_idx,i,2], 1);
			else if (sys_touch_on_buff[sys_touch_now_idx,i,0] == 2)
				this.sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx,i,1], sys_touch_on_buff[sys_touch_now_idx,i,2], 1);
		}

		// A column 4 value of -1 means the move key has no area, so the check is skipped.
		if (sys_button_key[KEY_DIR_MOVE, 4] != -1)
		{
			int ana_x;
			int ana_y;
			int ana_x2;
			int ana_y2;
			int tmp;

			ana_x = (int)(sys_button_key[KEY_DIR_MOVE, 4]);
			ana_y = (int)(sys_button_key[KEY_DIR_MOVE, 5]);
			ana_x2 = ana_x + (int)(sys_button_key[KEY_DIR_MOVE, 6]);
			ana_y2 = ana_y + (int)(sys_button_key[KEY_DIR_MOVE, 7]);
			tmp = this.last_move_chk(ana_x, ana_y, ana_x2, ana_y2);
			int j;
			// If no tracked touch lies in the move key rectangle while a direction is still set,
			// the analog state and both sys_on_key_buff entries are cleared.
			if ((tmp == -1) || ((tmp == 0) && (shared_data.analog_key_dir_flg != 0)))
			{
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				for (j = 0; j < 2; j++) sys_on_key_buff[j] = 0;
			}
		}
		key_ctrl_move_flg = 0;
	}

	/// <summary>
	/// ソフトウェアの十字キー入力
	/// </summary>    
	private void key_ctrl()
	{
		// Per-frame input step; its order matters, because _key_make must see the final
		// gameWork.key and up_key, and the sensor key is refreshed before the analog flags are
		// read.
		long key;
		int core_dir;

		/* ゲージ位置反映 */
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		/* メニュー入力(ソフトウェアボタン) */
		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
		gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
		// Soft label 0 counts "戻る", "やめる" and "BACK" as return and "終了" and "EXIT" as end; label 1
		// makes the same checks except "やめる".
		if (gameLibWork.soft_label[0] != null)
		{
			if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる") gameLibWork.menu_return[0] = 1;
			if (gameLibWork.soft_label[0] == "終了") gameLibWork.menu_end[0] = 1;
			if (gameLibWork.soft_label[0] == "BACK") gameLibWork.menu_return[0] = 1;
			if (gameLibWork.soft_label[0] == "EXIT") gameLibWork.menu_end[0] = 1;
		}
		if (gameLibWork.soft_label[1] != null)
		{
			if (gameLibWork.soft_label[1] == "戻る") gameLibWork.menu_return[1] = 1;
			if (gameLibWork.soft_label[1] == "終了") gameLibWork.menu_end[1] = 1;
			if (gameLibWork.soft_label[1] == "BACK") gameLibWork.menu_return[1] = 1;
			if (gameLibWork.soft_label[1] == "EXIT") gameLibWork.menu_end[1] = 1;
		}

		/* タッチ入力状態検出(共用配列のidxを保存) */
		core_dir = this.sys_key_buff_idx_chg();
		// Unless chk_key_req_ana reports a request, the analog direction is dropped before it is
		// copied into gameWork.key.
		if (this.chk_key_req_ana() == 0) shared_data.analog_key_dir_flg = 0;

		/* 傾きセンサ判定 */
		this.sys_katamui_sensor_ctrl();

		key = shared_data.analog_key_dir_flg;

		gameWork.key = key;
		gameLibWork.joyOldOffTrg = gameLibWork.joyTrg;
		long back_up_key;
		long up_key;
		// A return value of -1 from sys_key_ctrl wipes this frame's key, triggers and up_key.
		if ((back_up_key = this.sys_key_ctrl(core_dir, out up_key)) == -1)
		{
			gameWork.key = shared_data.analog_key_dir_flg = 0;
			gameWork.key_trg = 0;
			gameLibWork.joyTrg = 0;
			gameLibWork.joyNowTrg = 0;
			up_key = 0;
			back_up_key = 0;
		}
		gameWork.key |= back_up_key;
		gameWork.up_key = up_key;
		this._key_set(gameLibWork, gameWork.key, gameWork.up_key);
		this._key_make(gameLibWork);
		gameWork.key_trg = gameLibWork.joyTrg;

		/* アナログキーを使っていない時にデバイス使用判定を変更する処理 */
		if (shared_data.not_sel_cnt > 0) shared_data.not_sel_cnt--;

		/* ゲーム停止 */
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)
		{
			// Any DEF_KEY_MOVE bit held in joy forgets the last analog direction.
			old_key = 0;
		}
	}

	/// <summary>
	/// キー状態設定
	/// </summary> 
	/// 
	/// <param name="app">入力ワーク</param>
	/// <param name="now_key">キー押下状態</param>
	/// <param name="up_key">キー離し状態</param>
	public void _key_set(GameLib app, long now_key, long up_key)
	{
		// joyKeyOld has to be saved before joy is overwritten.
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}

	/// <summary>
	/// キー状態取得
	/// </summary> 
	/// 
	/// <param name="app">入力ワーク</param>
	public void _key_make(GameLib app)
	{
		long work;

		// Derives edge states from joy: joyTrg first holds the newly pressed bits, for example old
		// 0b0001 and now 0b0011 give 0b0010, and joyAdd is the union of the current and previous
		// frames.
		work = app.joy;
		app.joyTrg = (work ^ app.joyOld) & work;
		app.joyAdd = work | app.joyOld;
		app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;
		backKeyOnFlg = 0;
		// backKeyOnFlg is set only when a back trigger is pending and onKeyEventBack has run since
		// the last call; the pad flag is then cleared.
		if (backKeyTrg != 0 && backKeyPadFlg != 0) backKeyOnFlg = 1;
		backKeyPadFlg = 0;
		app.joyNowTrg = app.joyTrg;
		// joyNowTrg keeps the press edge, while the final joyTrg becomes joyOffTrg masked by joy,
		// plus the back and menu triggers, which are consumed here.
		app.joyTrg = (app.joyOffTrg & app.joy);
		app.joyTrg |= backKeyTrg;
		backKeyTrg = 0;
		app.joyTrg |= menuKeyTrg;
		menuKeyTrg = 0;
		app.joyJustTrg = app.joyTrg;
		// While either flip counter is nonzero, all input is zeroed and joy_wait is set to 2;
		// after that, one more frame is zeroed as joy_wait counts from 2 down to 1.
		if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0)
		{
			app.joyTrg = app.joy = 0;
			app.joy_wait = 2;
			app.joyAdd = app.joyAddTrg = app.joyNowTrg = 0;
		}
		else if (app.joy_wait > 0)
		{
			app.joy_wait--;
			if (app.joy_wait > 0)
			{
				app.joyTrg = app.joy = 0;
				app.joyAdd = app.joyAddTrg = app.joyNowTrg = 0;
			}
		}
		// joyOld stores the unmasked value, so a key held through the suppression gives no press
		// edge once input resumes.
		app.joyAddOld = app.joyAdd;
		app.joyOld = work;
	}

	/// <summary>
	/// 端末戻りボタン入力受け取り
	/// </summary>
	/// <param name="mode">0:終了確認処理を行う</param>
	public void onKeyEventBack(int mode)
	{
		// Handles the device back button by queueing trigger bits in backKeyTrg. Checks run in
		// priority order: soft label 0 return, label 1 return, an open dialog or ret_sel_flg, a
		// pending backKeyChk, and finally, only when mode is 0, the game-end steps.
		int result;
		result = 0;
		if (gameLibWork.menu_return[0] == 1)
		{
			backKeyTrg |= _KEY_DIR_SOFT1;
			result = 1;
		}
		else if (gameLibWork.menu_return[1] == 1)
		{
			backKeyTrg |= 512;
			result = 1;
		}
		else if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0)
		{
			backKeyTrg |= _KEY_DIR_SELECT;
			result = 1;
		}
		else if (backKeyChk != 0)
		{
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			result = 1;
		}
		else if (mode == 0)
		{
			// While a twitter request or an admob or cb interstitial flag is active, back acts as
			// soft key 1 and the game-end state is left untouched.
			int cbflg = 0;
			if (twitter_req_stat != 0)
			{
				backKeyTrg |= _KEY_DIR_SOFT1;
				cbflg = 1;
			}

			if (admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0)
			{
				backKeyTrg |= _KEY_DIR_SOFT1;
				cbflg = 1;
			}

			if (cbflg == 0)
			{
				// game_end_flg goes from 0 to 1, with three frames of input wait, only if
				// back_enable_flg is set; values above 2 other than 5 become 4.
				if (gameLibWork.game_end_flg == 0 && back_enable_flg != 0)
				{
					gameLibWork.game_end_flg = 1;
					gameLibWork.joy_wait = 3;
				}
				else if (gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5)
				{
					gameLibWork.game_end_flg = 4;
					if (gameLibWork.gamPha == 7)
					{
						/* デモ終了ならセレクト位置復旧 */
						this.sys_key_work_init();
						this.check_dem_key_csr_pos_set(gameLibWork.selNum, -1);
					}
				}
			}
		}
		// Set on every call, so the next _key_make can raise backKeyOnFlg.
		backKeyPadFlg = 1;
	}

	/// <summary>
	/// 端末メニューボタン入力受け取り
	/// </summary>
	public void onKeyEventMenu()
	{
		// Passes a pending menu button value into menuKeyTrg; _key_make ORs it into joyTrg and
		// clears it.
		if (shared_data.menuKeyChk != 0)
		{
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}
	}

	/// <summary>
	/// ドラッグ判定範囲デフォルト設定
	/// </summary>
	public void drag_area_init()
	{
		// Puts all three drag slots back to defaults: no area, every position -1, mode 0 and a
		// wait of 5.
		for (int i = 0; i < 3; i++)
		{
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;
			drag_wait[i] = 5;
			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
		}
	}

	/// <summary>
	/// ドラッグ判定範囲リセット初期化
	/// </summary>
	public void drag_area_reset()
	{
		// Only marks the slots; drag_area_clr does the clearing.
		for (int i = 0; i < 3; i++)
		{
			drag_reset_flg[i] = 1;
		}
	}

	/// <summary>
	/// ドラッグ判定不要である項目の初期化
	/// </summary>
	public void drag_area_clr()
	{
		// Clears only slots that are both set and marked. drag_area_set_sub clears the mark, so an
		// area set again between drag_area_reset and this call survives.
		for (int i = 0; i < 3; i++)
		{
			if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1)
			{
				drag_set_flg[i] = 0;
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				drag_wait[i] = 5;
				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
			}
		}
	}

	/// <summary>
	/// ドラッグ判定停止時間調整(何もしなければ、5回)
	/// </summary> 
	/// 
	/// <param name="drag_id">ドラッグ判定便宜id</param>
	/// <param name="wait">待ち時間(０の場合は、停止判定がなしドラッグのみ)</param>
	public void drag_ctrl_wait_set(int drag_id, int wait)
	{
		// drag_id is used directly as an array index, with no range check.
		drag_wait[drag_id] = wait;
	}

	/// <summary>
	/// ドラッグ開始地点
	/// </summary>
	/// 
	/// <param name="drag_id">ドラッグ判定便宜id</param>
	/// <param name="ofx">開始基準になる値との元値の差をなくす値(x方向)</param>
	/// <param name="ofy">開始基準になる値との元値の差をなくす値(y方向)</param>
	public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy)
	{
		// Does nothing unless the slot already has a start x. The two drag_idx tests together
		// require drag_idx to equal the touch index, and the touch must be new this frame and
		// strictly inside the slot's area.
		if (drag_start_x[drag_id] != -1)
		{
			int i;
			int tmp;
			int tmp2;
			int tmp3;
			int tmp4;
			tmp = drag_area_x[drag_id];
			tmp2 = drag_area_y[drag_id];
			tmp3 = drag_area_wh[drag_id];
			tmp4 = drag_area_ht[drag_id];
			for (i = 0; i < 3; i++)
			{
				if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 && (drag_idx[drag_id] == -1 || drag_idx[drag_id] == i) &&
					drag_idx[drag_id] != -1 && touch_pos_x[i] > tmp && touch_pos_x[i] < tmp + tmp3 && touch_pos_y[i] > tmp2 && touch_pos_y[i] < tmp2 + tmp4)
					break;
			}
			if (i < 3)
			{
				// The start point is the touch shifted by (ofx, ofy); for example a touch at x 100
				// with ofx -8 gives 92.
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;

				drag_sub_dist_x[drag_id] = 0;
				drag_sub_dist_y[drag_id] = 0;
				// With a nonzero offset whose get_distance is at least 5, the slot switches to
				// drag_mode 1 and stores the absolute offsets, 8 in the example above.
				if (ofx != 0 || ofy != 0)
				{
					if (this.get_distance(drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i]) >= 5)
					{
						drag_mode[drag_id] = 1;
						drag_sub_dist_x[drag_id] = ofx;
						if (drag_sub_dist_x[drag_id] < 0) drag_sub_dist_x[drag_id] *= -1;
						drag_sub_dist_y[drag_id] = ofy;
						if (drag_sub_dist_y[drag_id] < 0) drag_sub_dist_y[drag_id] *= -1;
					}
				}
			}
		}
	}

	/// <summary>
	/// ドラッグ判定および検出する範囲設定
	/// </summary>
	/// 
	/// <param name="drag_id">ドラッグ判定便宜id</param>
	/// <param name="x">開始判定範囲（左上x値)</param>
	/// <param name="y">開始判定範囲（左上y値)</param>
	/// <param name="wh">開始判定範囲（x方向の長さ)</param>
	/// <param name="ht">開始判定範囲（y方向の長さ)</param>
	/// <param name="key_area_ofx">深い戻りを指定する判定開始位置の調整値(x)</param>
	/// <param name="key_area_ofy">深い戻りを指定する判定開始位置の調整値(y)</param>
	/// <param name="key_area_max">深い戻り位置と押しじ戻し位置への反映</param>
	/// <param name="key_area_xlen">深い戻り位置の長さ</param>
	/// <param name="key_area_width">深い戻り位置の幅</param>
	/// <param name="key_area_height">深い戻り位置の高さ</param>
	/// <param name="key_area_addx">深い戻りの幅調整値(x)</param>
	/// <param name="key_area_addy">深い戻りの幅調整値(y)</param>
	public void drag_area_set(int drag_id, int x, int y, int wh, int ht,
		int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy)
	{
		// Uses the same rectangle for both the primary and the secondary area.
		drag_area_set_sub(drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy);
	}

	/// <summary>
	/// ドラッグ判定および検出する範囲設定
	/// </summary>
	/// 
	/// <param name="drag_id">ドラッグ判定便宜id</param>
	/// <param name="x">開始判定範囲（左上x値)</param>
	/// <param name="y">開始判定範囲（左上y値)</param>
	/// <param name="wh">開始判定範囲（x方向の長さ)</param>
	/// <param name="ht">開始判定範囲（y方向の長さ)</param>
	/// <param name="x2">開始判定範囲（左上x値)</param>
	/// <param name="y2">開始判定範囲（左上y値)</param>
	/// <param name="wh2">開始判定範囲（x方向の長さ)</param>
	/// <param name="ht2">開始判定範囲（y方向の長さ)</param>
	/// <param name="key_area_ofx">深い戻りを指定する判定開始位置の調整値(x)</param>
	/// <param name="key_area_ofy">深い戻りを指定する判定開始位置の調整値(y)</param>
	/// <param name="key_area_max">深い戻り位置と押しじ戻し位置への反映</param>
	/// <param name="key_area_xlen">深い戻り位置の長さ</param>
	/// <param name="key_area_width">深い戻り位置の幅</param>
	/// <param name="key_area_height">深い戻り位置の高さ</param>
	/// <param name="key_area_addx">深い戻りの幅調整値(x)</param>
	/// <param name="key_area_addy">深い戻りの幅調整値(y)</param>
	public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2,
		int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy)
	{
		// Marks the slot as set and clears any pending reset, so drag_area_clr leaves it alone.
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		// Screen offsets are added to the x and y positions of both rectangles, but never to their
		// widths or heights.
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;
		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;
		drag_area_ht2[drag_id] = ht2;
		drag_key_area_max[drag_id] = key_area_max;
		drag_key_area_xlen[drag_id] = key_area_xlen;
		drag_key_area_addx[drag_id] = key_area_addx;
		drag_key_area_addy[drag_id] = key_area_addy;
		drag_key_area_width[drag_id] = key_area_width;
		drag_key_area_height[drag_id] = key_area_height;
		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
	}
}
