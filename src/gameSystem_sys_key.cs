/*
 * Turns touches and gamepad or keyboard input into key bit masks, and drives drag-scrolled lists
 * and wrap-around drum rolls. Each frame, UI code registers touch rectangles through sys_key_req
 * between the -2 and -3 calls. Touch on/move/off events record, per touch slot, the key bits the
 * touch started on, and write them into a two-face on/off buffer. sys_key_ctrl then turns one face
 * into pressed and released masks, and key_proc derives repeat triggers. drag_ctrl tracks one
 * touch per drag_id and is called once per frame by drag_button_ctrl or dram_button_ctrl. Those
 * share the drag_btn_* arrays, whose pixel position drag_btn_pos the draw_ctrl functions read back
 * for drawing.
 */
using UnityEngine;

public partial class gameSystem
{
	//==================================================
	// タッチキー登録
	//==================================================

	/// <summary>
	/// タッチキー初期化
	/// </summary>
	/// <param name="height">タッチ領域の高さ(-1:変更なし)</param>
	/// <param name="width">タッチ領域の幅(-1:変更なし)</param>
	private void sys_key_init(int height, int width)
	{
		int i;
		// Passing -1 for either size keeps the current value.
		if (height != -1)
		{
			touch_screen_height = height;
		}
		if (width != -1)
		{
			touch_screen_width = width;
		}
		calac_key_x = calac_key_y = -9999;

		// タッチイベントとキー状態をすべて捨てる
		for (i = 0; i < 2; i++)
		{
			sys_touch_on_cnt[i] = 0;
			sys_touch_off_cnt[i] = 0;
		}
		// This also forgets the keys each live touch started on, so lifting a finger that is down
		// now fires nothing.
		key_buf_clear();
		backKeyTrg = 0;
		menuKeyTrg = 0;
		drag_area_init();
	}

	/// <summary>
	/// タッチキー登録テーブル初期化
	/// </summary>
	private void sys_key_req_init()
	{
		int i, j;
		for (i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			for (j = 0; j < SYS_BUTTON_KEY_COL; j++)
			{
				// -1 in every column marks the row as free. The KEY_DIR_SC_UP column being -1 is
				// the free-row test used everywhere below.
				sys_button_key[i, j] = -1;
			}
			for (j = 0; j < 3; j++)
			{
				// Clears the stored pad positions for the press, release and move nodes.
				sys_button_set_move[i, j, 0] = sys_button_set_move[i, j, 1] = -1;
			}
		}
		// -1 means no button number is waiting to be attached to the next registration.
		sys_key_req_num = -1;
		sys_key_req_tag = 0;
		sys_key_req_cnt = 0;
		for (i = 0; i < SYS_KEY_TCH_MAX; i++)
		{
			sys_key_tch_bit[i] = 0;
		}
	}

	/// <summary>
	/// キーワーク初期化 (登録キーとキーカーソル)
	/// </summary>
	private void sys_key_work_init()
	{
		sys_key_req_init();
		key_buf_clear();
		// The key cursor state is reset along with the registrations.
		dim_key_reset();
	}

	/// <summary>
	/// タッチキー登録
	/// </summary>
	/// <param name="no">キー番号 (joy の bit) / -2:登録開始 -3:登録終了</param>
	/// <param name="x">左上x (レイアウト座標)</param>
	/// <param name="y">左上y (レイアウト座標)</param>
	/// <param name="w">幅</param>
	/// <param name="h">高さ</param>
	/// <param name="type">種類 (1:ボタン 2:画面全体)</param>
	/// <param name="mode">3:アナログパッド それ以外:ボタン</param>
	public void sys_key_req(int no, int x, int y, int w, int h, int type, int mode)
	{
		int row;
		int i;

		if (no == -2)
		{
			// 登録開始
			sys_key_req_frame++;
			// Bumping the frame counter makes every row registered in earlier frames stale, so
			// those rows can be reused.
			sys_key_req_num = -1;
			sys_key_req_tag = 0;
			return;
		}
		if (no == -3)
		{
			// 登録終了 : 今回登録されなかったキーは寿命で消える
			sys_key_time_chk();
			return;
		}
		// Only numbers 0 to 63 fit as a bit in the long key masks.
		if (no < 0 || no >= 64)
		{
			return;
		}

		// キー番号の行が今回まだ使われていなければその行、使われていれば 64 以降の空き行
		row = no;
		// A key normally uses the row matching its number. If that key was already registered this
		// frame, the first free or stale row from 64 on is used instead. When none is left, the
		// registration and its pending number and tag are dropped.
		if (sys_button_key[row, KEY_DIR_SC_UP] != -1 && sys_button_req_frame[row] == sys_key_req_frame)
		{
			row = -1;
			for (i = 64; i < KEY_ALL_WORK_IDX; i++)
			{
				if (sys_button_key[i, KEY_DIR_SC_UP] == -1 || sys_button_req_frame[i] != sys_key_req_frame)
				{
					row = i;
					break;
				}
			}
			if (row == -1)
			{
				sys_key_req_num = -1;
				sys_key_req_tag = 0;
				return;
			}
		}

		// screen_ofx/ofy turn layout coordinates into screen coordinates. Columns 4 to 7 hold the
		// rectangle, 0 to 3 a copy of it, and 8 and 9 the left and up extension that
		// sys_key_in_chk subtracts.
		sys_button_key[row, 4] = x + screen_ofx;
		sys_button_key[row, 5] = y + screen_ofy;
		sys_button_key[row, 6] = w;
		sys_button_key[row, 7] = h;
		sys_button_key[row, 0] = sys_button_key[row, 4];
		sys_button_key[row, 1] = sys_button_key[row, 5];
		sys_button_key[row, 2] = sys_button_key[row, 6];
		sys_button_key[row, 3] = sys_button_key[row, 7];
		sys_button_key[row, 8] = 0;
		sys_button_key[row, 9] = 0;
		sys_button_key[row, 10] = type;
		sys_button_key[row, 11] = no;
		// A pending button number from sys_key_req_num_tag wins over the key number.
		sys_button_key[row, KEY_DIR_SC_UP] = (sys_key_req_num != -1) ? sys_key_req_num : no;
		sys_button_key[row, KEY_DIR_SC_DN] = sys_key_req_tag;
		sys_button_key[row, 14] = 2;
		sys_button_key[row, 15] = mode;
		// Counts registrations in order, so later rows carry larger values.
		sys_button_key[row, 16] = ++sys_key_req_cnt;
		sys_button_req_frame[row] = sys_key_req_frame;

		// 番号・タグは次の1つだけに付く
		sys_key_req_num = -1;
		sys_key_req_tag = 0;
	}

	/// <summary>
	/// キー処理終了 (フレームの最後)
	/// </summary>
	private void sys_key_ctrl_end()
	{
		// Dropping the pending number and tag at frame end stops them attaching to the first key
		// of the next frame.
		sys_key_req_num = -1;
		sys_key_req_tag = 0;
	}

	/// <summary>
	/// アナログパッドが登録されているか
	/// </summary>
	/// <returns>0:なし 1:あり</returns>
	private int chk_key_req_ana()
	{
		int i;
		for (i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (sys_button_key[i, KEY_DIR_SC_UP] != -1 && sys_button_key[i, 15] == 3)
			{
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// 座標が登録矩形に入っているか
	/// </summary>
	private bool sys_key_in_chk(int row, int x, int y)
	{
		// The rectangle is half-open and extended left and up by columns 8 and 9. x 100 with width
		// 50 covers 100 to 149.
		long sx = sys_button_key[row, 4] - sys_button_key[row, 8];
		long sy = sys_button_key[row, 5] - sys_button_key[row, 9];
		long ex = sys_button_key[row, 4] + sys_button_key[row, 6];
		long ey = sys_button_key[row, 5] + sys_button_key[row, 7];
		return (x >= sx && x < ex && y >= sy && y < ey);
	}

	/// <summary>
	/// 座標に重なっているキーをすべて取得 (sys_key_chk と同じく重なったキーは全部入力)
	/// </summary>
	/// <param name="mode">-1:すべて 3:アナログパッドだけ</param>
	private long sys_key_hit_get(int x, int y, int mode)
	{
		int i;
		long ret = 0;
		for (i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			// Every registered row under the point contributes its key bit, so overlapping keys
			// are all hit together.
			if (sys_button_key[i, KEY_DIR_SC_UP] == -1)
			{
				continue;
			}
			if (mode != -1 && sys_button_key[i, 15] != mode)
			{
				continue;
			}
			if (sys_key_in_chk(i, x, y))
			{
				ret |= 1L << (int)sys_button_key[i, 11];
			}
		}
		return ret;
	}

	/// <summary>
	/// アナログパッドの入力 (on / move / off)
	/// </summary>
	/// <param name="key">押した時に当たったキー</param>
	/// <param name="node">0:on 1:off 2:move</param>
	private void sys_key_ana_set(long key, int x, int y, int node, int key_mode)
	{
		int i;
		for (i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			// Only pad rows (mode 3) whose key bit is in key are updated.
			if (sys_button_key[i, KEY_DIR_SC_UP] == -1 || sys_button_key[i, 15] != 3)
			{
				continue;
			}
			if ((key & (1L << (int)sys_button_key[i, 11])) == 0)
			{
				continue;
			}
			sys_button_set_move[i, node, 0] = x;
			sys_button_set_move[i, node, 1] = y;
			if (node == 0)
			{
				// On press, the move slot is seeded with the press point, so the first move is
				// measured from where the finger landed.
				sys_button_set_move[i, 2, 0] = x;
				sys_button_set_move[i, 2, 1] = y;
			}
			key_on_proc_ana(i, key_mode);
			key_on_proc(i, key_mode);
		}
	}

	/// <summary>
	/// 一番近いタッチのスロットを取得
	/// </summary>
	private int sys_key_tch_near_get(int x, int y)
	{
		int i;
		int ret = -1;
		// Move and release events carry no touch id, so they are matched to the nearest active
		// slot by Manhattan distance. Slots at (100,100) and (300,100) with an event at (120,110)
		// pick slot 0, at distance 30 against 190.
		int dist = int.MaxValue;
		for (i = 0; i < SYS_KEY_TCH_MAX; i++)
		{
			if (!sys_key_tch_on[i])
			{
				continue;
			}
			int dx = sys_key_tch_x[i] - x;
			int dy = sys_key_tch_y[i] - y;
			if (dx < 0) dx *= -1;
			if (dy < 0) dy *= -1;
			if (dx + dy < dist)
			{
				dist = dx + dy;
				ret = i;
			}
		}
		return ret;
	}

	/// <summary>
	/// タッチ押下
	/// </summary>
	private void sys_key_button_on(int x, int y, int cnt)
	{
		int i;
		int t = -1;
		for (i = 0; i < SYS_KEY_TCH_MAX; i++)
		{
			if (!sys_key_tch_on[i])
			{
				t = i;
				break;
			}
		}
		// When all SYS_KEY_TCH_MAX slots are busy, the press is ignored.
		if (t == -1)
		{
			return;
		}
		sys_key_tch_on[t] = true;
		// Saves the keys this touch started on; later only these keys can be held or fire for it.
		sys_key_tch_bit[t] = sys_key_hit_get(x, y, -1);
		sys_key_tch_x[t] = x;
		sys_key_tch_y[t] = y;
		in_key_work++;
		// Press bits go into the face currently being written.
		sys_on_key_buff[sys_key_buff_idx] |= sys_key_tch_bit[t];
		sys_key_ana_set(sys_key_tch_bit[t], x, y, 0, SYS_KEY_BUTTON_ON);
	}

	/// <summary>
	/// タッチ移動
	/// </summary>
	private void sys_key_button_move(int x, int y, int cnt)
	{
		int t = sys_key_tch_near_get(x, y);
		if (t == -1)
		{
			return;
		}
		sys_key_tch_x[t] = x;
		sys_key_tch_y[t] = y;
		sys_key_ana_set(sys_key_tch_bit[t], x, y, 2, SYS_KEY_BUTTON_ON | SYS_KEY_BUTTON_OFF);
	}

	/// <summary>
	/// タッチ離し
	/// </summary>
	private void sys_key_button_off(int x, int y, int cnt)
	{
		int t = sys_key_tch_near_get(x, y);
		if (t == -1)
		{
			return;
		}
		sys_key_tch_on[t] = false;
		out_key_work++;
		sys_key_ana_set(sys_key_tch_bit[t], x, y, 1, SYS_KEY_BUTTON_OFF);
		// 押したキーの上で離した時だけ入力 (パッドは入力にならない)
		sys_off_key_buff[sys_key_buff_idx] |= sys_key_tch_bit[t] & sys_key_hit_get(x, y, -1) & ~sys_key_hit_get(x, y, 3);
		// The slot's bits are cleared so later frames no longer count the released key as held.
		sys_key_tch_bit[t] = 0;
	}

	/// <summary>
	/// キー状態バッファの面を切り替える
	/// </summary>
	/// <returns>今回の入力を集めた面</returns>
	private int sys_key_buff_idx_chg()
	{
		int idx = sys_key_buff_idx;
		// The two faces alternate. The caller reads the returned face with sys_key_ctrl while new
		// events fill the other, freshly cleared face.
		sys_key_buff_idx = (sys_key_buff_idx + 1) & 1;
		sys_on_key_buff[sys_key_buff_idx] = 0;
		sys_off_key_buff[sys_key_buff_idx] = 0;
		return idx;
	}

	/// <summary>
	/// タッチキー状態取得
	/// </summary>
	/// <param name="idx">sys_key_buff_idx_chg の面</param>
	/// <param name="up_key">離されたキー</param>
	/// <returns>押されているキー (離されたキーを含む) / -1:全キー無効 (ピンチ中)</returns>
	private long sys_key_ctrl(int idx, out long up_key)
	{
		int i;
		long key = 0;
		up_key = 0;

		// During a pinch all input for that face is discarded and -1 comes back. Callers must not
		// treat -1 as all bits pressed.
		if (pinch_flg != 0)
		{
			sys_on_key_buff[idx] = sys_off_key_buff[idx] = 0;
			return -1;
		}
		// 押したキーの上にいる間は押されている
		for (i = 0; i < SYS_KEY_TCH_MAX; i++)
		{
			if (sys_key_tch_on[i] && sys_key_tch_bit[i] != 0)
			{
				// A key stays held only while its finger is still over a rectangle of a key it
				// started on; sliding off releases it without firing.
				key |= sys_key_tch_bit[i] & sys_key_hit_get(sys_key_tch_x[i], sys_key_tch_y[i], -1);
			}
		}
		up_key = sys_off_key_buff[idx];
		// Released keys are merged in, so a tap that is pressed and released inside one frame
		// still shows as pressed.
		key |= up_key;
		// The on face is overwritten with the final mask for this frame.
		sys_on_key_buff[idx] = key;
		sys_off_key_buff[idx] = 0;
		return key;
	}

	/// <summary>
	/// キーバッファクリア (今のタッチはキーを離しても入力にならない)
	/// </summary>
	private void key_buf_clear()
	{
		int i;
		for (i = 0; i < SYS_KEY_TCH_MAX; i++)
		{
			sys_key_tch_bit[i] = 0;
		}
		for (i = 0; i < 2; i++)
		{
			sys_on_key_buff[i] = 0;
			sys_off_key_buff[i] = 0;
		}
		// Analog direction flags and the gameWork key masks are cleared too.
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;
		old_key = 0;
		gameWork.key = gameWork.key_trg = gameWork.up_key = 0;
		gameLibWork.joyCnt_cnt = 0;
	}

	//==================================================
	// キーリピート
	//==================================================
	public const int KEY_REPEAT_WAIT = 10;		// リピート開始までのフレーム
	public const int KEY_REPEAT_SPD = 3;		// リピート間隔

	/// <summary>
	/// キーリピート (joyCnt : 押した瞬間と押し続けた時の一定間隔)
	/// </summary>
	private void key_proc(GameLib app)
	{
		// A new press fires at once. A held key first repeats after KEY_REPEAT_WAIT +
		// KEY_REPEAT_SPD = 13 frames, then the counter drops to 10 and the key fires every 3
		// frames after that.
		app.joyCnt = 0;
		if (app.joy == 0L)
		{
			app.joyCnt_cnt = 0;
		}
		else if ((app.joy & ~app.joy_mem) != 0L)
		{
			// 新しく押されたキー
			app.joyCnt = app.joy & ~app.joy_mem;
			app.joyCnt_cnt = 0;
		}
		else
		{
			if (app.joyCnt_cnt < KEY_REPEAT_WAIT + KEY_REPEAT_SPD)
			{
				app.joyCnt_cnt++;
			}
			if (app.joyCnt_cnt >= KEY_REPEAT_WAIT + KEY_REPEAT_SPD)
			{
				app.joyCnt = app.joy;
				app.joyCnt_cnt = KEY_REPEAT_WAIT;
			}
		}
		// Pad counts are merged in every frame, outside the repeat timing.
		app.joyCnt |= app.joyCntPad;
		app.joy_mem = app.joy;
	}

	//==================================================
	// キーカーソル (ゲームパッド)
	//==================================================

	/// <summary>
	/// キーカーソルを番号のボタンに合わせる要求
	/// </summary>
	/// <param name="num">ボタン番号 (sys_key_req_num_tag の num)</param>
	/// <param name="wait">待ちフレーム (-1:ボタンが並ぶまで待つ)</param>
	private void check_dem_key_csr_pos_set(int num, int wait)
	{
		// The request is only stored here; wait -1 means waiting until the buttons are laid out.
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}

	/// <summary>
	/// キーカーソル初期化
	/// </summary>
	private void dim_key_reset()
	{
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
		sys_key_flg = 0;
		sys_key_wait = 0;
		sys_move_key_timer = 0;
		dim_key_flg = 0;
		icade_btn_num_trg = -1;
		icade_opt_chg_btn = -1;
	}

	/// <summary>
	/// ゲームパッドのボタンが押された瞬間
	/// </summary>
	private bool Input_GetButtonDown(int no)
	{
		return Input_GetButtonEdge(no, true);
	}

	/// <summary>
	/// ゲームパッドのボタンが離された瞬間
	/// </summary>
	private bool Input_GetButtonUp(int no)
	{
		return Input_GetButtonEdge(no, false);
	}

	// down: 押された瞬間, false: 離された瞬間
	private bool Input_GetButtonEdge(int no, bool down)
	{
		// The platform prefix is looked up lazily. A null result means the keyboard mapping is
		// used instead.
		if (ama_key_str == null)
		{
			ama_key_str = GetPlatformPrefix();
		}
		if (ama_key_str == null)
		{
			KeyCode code = Input_key_code_get(no);
			if (code == KeyCode.None)
			{
				return false;
			}
			return down ? Input.GetKeyDown(code) : Input.GetKeyUp(code);
		}
		// While sys_key_clr_time is positive, no pad edges are reported.
		if (sys_key_clr_time > 0)
		{
			return false;
		}
		// 方向(0..3)と軸のボタン(10)は押されている間だけ取れる
		if (no >= 4 && no != 10 && no != 11)
		{
			return down ? Input.GetButtonDown(ama_key_str + ama_key[no]) : Input.GetButtonUp(ama_key_str + ama_key[no]);
		}
		return false;
	}

	/// <summary>
	/// キーボードのキー (Input_GetButton と同じ割り当て)
	/// </summary>
	private KeyCode Input_key_code_get(int no)
	{
		// Indices 0 to 12 map to keys; anything else is None, so the edge test returns false.
		switch (no)
		{
			case 0: return KeyCode.UpArrow;
			case 1: return KeyCode.DownArrow;
			case 2: return KeyCode.RightArrow;
			case 3: return KeyCode.LeftArrow;
			case 4: return KeyCode.A;
			case 5: return KeyCode.B;
			case 6: return KeyCode.X;
			case 7: return KeyCode.Y;
			case 8: return KeyCode.R;
			case 9: return KeyCode.L;
			case 10: return KeyCode.P;
			case 11: return KeyCode.M;
			case 12: return KeyCode.H;
		}
		return KeyCode.None;
	}

	/// <summary>
	/// アナログスティック x (-1..1)
	/// </summary>
	private float get_ana_key_x()
	{
		// キーボードにはスティックがない
		if (ama_key_str == null)
		{
			// Without a pad prefix the stick reads as centred.
			return 0f;
		}
		// 左スティックの軸 (方向パッドの DpadX と同じ名前の付け方。右が +)
		return Input.GetAxisRaw(ama_key_str + "StickX");
	}

	/// <summary>
	/// アナログスティック y (-1..1)
	/// </summary>
	private float get_ana_key_y()
	{
		if (ama_key_str == null)
		{
			return 0f;
		}
		// 上が + (DpadY と同じ。dim_key_move_ctrl の向きの表もこの向き)
		return Input.GetAxisRaw(ama_key_str + "StickY");
	}

	//==================================================
	// ダブルタップ
	//==================================================
	public const int DOUBLE_TOUCH_WAIT = 15;	// 2回目のタップまでのフレーム

	/// <summary>
	/// ダブルタップ判定初期化
	/// </summary>
	/// <param name="flg">true:判定開始 false:判定終了</param>
	private void double_touch_init(bool flg)
	{
		double_touch_chk_flg = flg;
		double_touch_cnt = 0;
		double_touch_timer = 0;
		double_touch_on = false;
		double_touch_idx = -1;
		double_touch_old = false;
	}

	/// <summary>
	/// ダブルタップ判定 (毎フレーム)
	/// </summary>
	private void double_touch_ctrl()
	{
		int i;
		int idx = -1;
		if (!double_touch_chk_flg)
		{
			return;
		}
		// The first of the three touch slots with a position decides the tap.
		for (i = 0; i < 3; i++)
		{
			if (touch_pos_x[i] != -1)
			{
				idx = i;
				break;
			}
		}
		if (double_touch_timer > 0)
		{
			// When the timer runs out, the count resets, so taps more than DOUBLE_TOUCH_WAIT (15)
			// frames apart never pair.
			double_touch_timer--;
			if (double_touch_timer == 0)
			{
				double_touch_cnt = 0;
			}
		}
		// 押した瞬間を数える
		if (idx != -1 && !double_touch_old)
		{
			// Only the frame a touch begins counts, because double_touch_old holds last frame's
			// state. A second start within the window sets the flag and restarts counting.
			double_touch_cnt++;
			double_touch_timer = DOUBLE_TOUCH_WAIT;
			if (double_touch_cnt >= 2)
			{
				double_touch_on = true;
				double_touch_idx = idx;
				double_touch_cnt = 0;
				double_touch_timer = 0;
			}
		}
		double_touch_old = (idx != -1);
	}

	/// <summary>
	/// ダブルタップされたか
	/// </summary>
	/// <param name="idx">タッチのスロット (-1:どれでも)</param>
	private bool double_touch_chk(int idx)
	{
		if (!double_touch_on)
		{
			return false;
		}
		// Asking for a different slot leaves the flag set; a match consumes it, so it reports true
		// once.
		if (idx != -1 && idx != double_touch_idx)
		{
			return false;
		}
		double_touch_on = false;
		return true;
	}

	//==================================================
	// ドラッグボタン・ドラムロール
	//==================================================

	/// <summary>
	/// 座標がドラッグの開始判定範囲 (範囲 1 か 2) に入っているか
	/// </summary>
	private bool drag_area_in_chk(int drag_id, int x, int y)
	{
		// Two half-open rectangles; a hit in either one starts a drag.
		if (x >= drag_area_x[drag_id] && x < drag_area_x[drag_id] + drag_area_wh[drag_id] &&
			y >= drag_area_y[drag_id] && y < drag_area_y[drag_id] + drag_area_ht[drag_id])
		{
			return true;
		}
		return (x >= drag_area_x2[drag_id] && x < drag_area_x2[drag_id] + drag_area_wh2[drag_id] &&
			y >= drag_area_y2[drag_id] && y < drag_area_y2[drag_id] + drag_area_ht2[drag_id]);
	}

	/// <summary>
	/// ドラッグの追跡をやめる (次のタッチを待つ)
	/// </summary>
	private void drag_end_set(int drag_id)
	{
		// start_x -1 marks the drag as idle, so the next drag_ctrl call looks for a new touch.
		drag_start_x[drag_id] = -1;
		drag_start_y[drag_id] = -1;
		drag_idx[drag_id] = -1;
		drag_mode[drag_id] = 0;
		drag_time[drag_id] = 0;
		drag_sub_dist_x[drag_id] = 0;
		drag_sub_dist_y[drag_id] = 0;
		drag_hist_cnt[drag_id] = 0;
		drag_still[drag_id] = 0;
	}

	/// <summary>
	/// 移動量から遊び (drag_sub_dist) を引く
	/// </summary>
	private static int drag_sub_dist_get(int d, int sub)
	{
		// Dead zone: d 30 with sub 10 gives 20, and d -5 with sub 10 gives 0.
		if (d > sub)
		{
			return d - sub;
		}
		if (d < -sub)
		{
			return d + sub;
		}
		return 0;
	}

	/// <summary>
	/// ドラッグ判定 (drag_area_set の範囲で押したタッチを追う。1 フレーム 1 回)
	/// </summary>
	/// <param name="x1">開始位置からの移動量 x (ドラッグ中のみ)</param>
	/// <param name="y1">開始位置からの移動量 y (ドラッグ中のみ)</param>
	/// <param name="x2">今の位置 x (離したフレームは離した位置 / 追っていなければ -1)</param>
	/// <param name="y2">今の位置 y</param>
	/// <param name="ec">離したフレームだけ 1:タップ (ドラッグせずに離した) 2:ドラッグして離した</param>
	/// <param name="flg">false:判定しない</param>
	/// <param name="wait">はじきの速さを測るフレーム数</param>
	/// <param name="spd">はじきになる速さ (1 フレームのドット数)</param>
	/// <returns>0:なし・はじかずに離した 1:ドラッグ中 19:押しているがまだ動いていない
	///  離したフレームのはじき 2..5:右 6..9:上 10..13:左 14..17:下 (速さ 4 段階)</returns>
	private int drag_ctrl(int drag_id, out int x1, out int y1, out int x2, out int y2, out int ec, bool flg, int wait, int spd)
	{
		int i, t, cx, cy, dx, dy, n, ret;
		x1 = y1 = 0;
		x2 = y2 = -1;
		ec = 0;

		// When disabled or with no area set, tracking is dropped every frame.
		if (!flg || drag_set_flg[drag_id] == 0)
		{
			drag_end_set(drag_id);
			return 0;
		}
		if (drag_start_x[drag_id] == -1 || drag_idx[drag_id] == -1)
		{
			// 範囲の中で押した瞬間のタッチを追い始める
			for (i = 0; i < 3; i++)
			{
				// A touch only starts a drag if both touch_pos_x and first_touch_pos_x are set and
				// it lies in the area.
				if (touch_pos_x[i] != -1 && first_touch_pos_x[i] != -1 && drag_area_in_chk(drag_id, touch_pos_x[i], touch_pos_y[i]))
				{
					break;
				}
			}
			if (i >= 3)
			{
				return 0;
			}
			drag_end_set(drag_id);
			drag_idx[drag_id] = i;
			drag_start_x[drag_id] = drag_end_x[drag_id] = touch_pos_x[i];
			drag_start_y[drag_id] = drag_end_y[drag_id] = touch_pos_y[i];
			drag_hist_x[drag_id, 0] = touch_pos_x[i];
			drag_hist_y[drag_id, 0] = touch_pos_y[i];
			drag_hist_cnt[drag_id] = 1;
			x2 = touch_pos_x[i];
			y2 = touch_pos_y[i];
			// The first frame only records the start and reports 19 with the current position.
			return 19;
		}

		t = drag_idx[drag_id];
		// Uses the current position, else the last known one, else the position from the previous
		// frame.
		if (touch_pos_x[t] != -1)
		{
			cx = touch_pos_x[t];
			cy = touch_pos_y[t];
		}
		else if (last_touch_pos_x[t] != -1)
		{
			cx = last_touch_pos_x[t];
			cy = last_touch_pos_y[t];
		}
		else
		{
			cx = drag_end_x[drag_id];
			cy = drag_end_y[drag_id];
		}
		dx = cx - drag_start_x[drag_id];
		dy = cy - drag_start_y[drag_id];
		if (drag_mode[drag_id] == 0 && get_distance(drag_start_x[drag_id], drag_start_y[drag_id], cx, cy) >= DRAG_START_DIST)
		{
			// 動き始めた分は遊びとして引く (動きだしで飛ばない)
			drag_mode[drag_id] = 1;
			// The distance already moved becomes per-axis slack, so output starts from 0. If the
			// threshold is crossed at dx 12, later dx 40 gives x1 28.
			drag_sub_dist_x[drag_id] = (dx < 0) ? -dx : dx;
			drag_sub_dist_y[drag_id] = (dy < 0) ? -dy : dy;
		}
		if (drag_mode[drag_id] != 0)
		{
			x1 = drag_sub_dist_get(dx, drag_sub_dist_x[drag_id]);
			y1 = drag_sub_dist_get(dy, drag_sub_dist_y[drag_id]);
		}
		x2 = cx;
		y2 = cy;

		// 止まっているフレームを数え、drag_wait だけ止まったら速さを測り直す
		n = cx - drag_end_x[drag_id];
		i = cy - drag_end_y[drag_id];
		if (n < 0) n *= -1;
		if (i < 0) i *= -1;
		// Moving less than 2 px counts as still. After drag_wait still frames the history is
		// emptied, so a flick is measured only from movement after a pause.
		if (n + i < 2)
		{
			drag_still[drag_id]++;
			if (drag_wait[drag_id] != 0 && drag_still[drag_id] >= drag_wait[drag_id])
			{
				drag_hist_cnt[drag_id] = 0;
			}
		}
		else
		{
			drag_still[drag_id] = 0;
		}
		// History shifts each frame with index 0 newest; the count is capped at DRAG_HIST_MAX.
		for (i = DRAG_HIST_MAX - 1; i > 0; i--)
		{
			drag_hist_x[drag_id, i] = drag_hist_x[drag_id, i - 1];
			drag_hist_y[drag_id, i] = drag_hist_y[drag_id, i - 1];
		}
		drag_hist_x[drag_id, 0] = cx;
		drag_hist_y[drag_id, 0] = cy;
		if (drag_hist_cnt[drag_id] < DRAG_HIST_MAX)
		{
			drag_hist_cnt[drag_id]++;
		}
		drag_end_x[drag_id] = cx;
		drag_end_y[drag_id] = cy;
		drag_time[drag_id]++;

		// Still touching: 1 once moving, otherwise 19.
		if (touch_pos_x[t] != -1)
		{
			return (drag_mode[drag_id] != 0) ? 1 : 19;
		}

		// 離した
		ret = 0;
		ec = (drag_mode[drag_id] != 0) ? 2 : 1;
		// A flick needs a real drag that did not end in a pause.
		if (drag_mode[drag_id] != 0 && drag_wait[drag_id] != 0 && drag_still[drag_id] < drag_wait[drag_id])
		{
			// 最近 wait フレームの 1 フレームあたりの移動量
			n = drag_hist_cnt[drag_id] - 1;
			if (n > wait) n = wait;
			if (n > 0 && spd > 0)
			{
				dx = (cx - drag_hist_x[drag_id, n]) / n;
				dy = (cy - drag_hist_y[drag_id, n]) / n;
				int adx = (dx < 0) ? -dx : dx;
				int ady = (dy < 0) ? -dy : dy;
				int sp = (adx > ady) ? adx : ady;
				if (sp >= spd)
				{
					int lv = (sp - spd) / spd;
					if (lv > 3) lv = 3;
					if (adx >= ady)
					{
						ret = ((dx > 0) ? 2 : 10) + lv;
					}
					else
					{
						ret = ((dy < 0) ? 6 : 14) + lv;
					}
				}
			}
		}
		// Tracking always ends on release, flick or not.
		drag_end_set(drag_id);
		return ret;
	}

	/// <summary>
	/// ドラッグボタン初期化 (drag_id の一覧をドラッグでスクロールする)
	/// </summary>
	/// <param name="x_line">1 行の項目数</param>
	/// <param name="y">一覧の y (覚えておくだけ)</param>
	/// <param name="ht">1 行分のドラッグ量 (ドット)</param>
	/// <param name="list_max">項目数</param>
	/// <param name="gyo">表示する項目数</param>
	/// <param name="mode">種類 (覚えておくだけ)</param>
	/// <param name="idx_sta">表示の先頭</param>
	private void drag_button_init(int drag_id, int x_line, int y, int ht, int list_max, int gyo, int mode, int idx_sta)
	{
		if (x_line < 1)
		{
			// Keeping x_line at least 1 avoids dividing by zero below.
			x_line = 1;
		}
		drag_btn_x_line[drag_id] = x_line;
		drag_btn_y[drag_id] = y;
		drag_btn_height[drag_id] = ht;
		drag_btn_list_all_num[drag_id] = list_max;
		drag_btn_gyo[drag_id] = gyo;
		drag_btn_mode[drag_id] = mode;
		drag_btn_select_idx[drag_id] = 0;
		drag_button_idx_chk(drag_id, idx_sta);
	}

	/// <summary>
	/// ドラッグボタンの表示位置を選択に合わせる (キーで先頭を動かした時。慣性は止まる)
	/// </summary>
	private void drag_button_idx_chk(int drag_id, int idx_sta)
	{
		int x_line = (drag_btn_x_line[drag_id] < 1) ? 1 : drag_btn_x_line[drag_id];
		// The pixel position is the row of idx_sta times the row height. idx_sta 7, x_line 2 and
		// ht 40 give row 3, which is 120. Setting the state to 0 stops any inertia.
		drag_btn_pos[drag_id] = drag_btn_target[drag_id] = drag_btn_base[drag_id] = idx_sta / x_line * drag_btn_height[drag_id];
		drag_btn_stat[drag_id] = 0;
	}

	/// <summary>
	/// ドラッグボタンの状態
	/// </summary>
	/// <returns>0:遊び (操作なし) 1:ドラッグ中 2:慣性・吸着中</returns>
	private int drag_button_stat_chk(int drag_id)
	{
		return drag_btn_stat[drag_id];
	}

	/// <summary>
	/// ドラッグボタンのスクロール位置の上限
	/// </summary>
	private int drag_btn_pos_max(int drag_id)
	{
		int x_line = (drag_btn_x_line[drag_id] < 1) ? 1 : drag_btn_x_line[drag_id];
		// Rows round up. 11 items at x_line 2 make 6 rows; with gyo 8 there are 4 visible rows, so
		// the limit is 2 × ht.
		int rows = (drag_btn_list_all_num[drag_id] + x_line - 1) / x_line;
		int vis = drag_btn_gyo[drag_id] / x_line;
		if (vis < 1) vis = 1;
		if (rows <= vis)
		{
			return 0;
		}
		return (rows - vis) * drag_btn_height[drag_id];
	}

	/// <summary>
	/// drag_area_set の行の矩形 (key_area) で当たった行
	/// </summary>
	/// <returns>行 (-1:なし)</returns>
	private int drag_button_hit_get(int drag_id, int x, int y)
	{
		int i, sx, sy;
		int xlen = (drag_key_area_xlen[drag_id] < 1) ? 1 : drag_key_area_xlen[drag_id];
		for (i = 0; i < drag_key_area_max[drag_id]; i++)
		{
			// Key area i sits at column i % xlen and row i / xlen of the grid.
			sx = drag_area_x[drag_id] + drag_key_area_ofx[drag_id] + (i % xlen) * drag_key_area_addx[drag_id];
			sy = drag_area_y[drag_id] + drag_key_area_ofy[drag_id] + (i / xlen) * drag_key_area_addy[drag_id];
			if (x >= sx && x < sx + drag_key_area_width[drag_id] && y >= sy && y < sy + drag_key_area_height[drag_id])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// 慣性・吸着 (止まる位置へ 1/3 ずつ寄せる)
	/// </summary>
	private void drag_btn_settle(int drag_id)
	{
		int d = drag_btn_target[drag_id] - drag_btn_pos[drag_id];
		// Moves a third of the remaining gap each frame, at least 1 px. A gap of 10 moves 3, then
		// 2, then 1 per frame until the gap closes, and the state returns to 0.
		int add = d / 3;
		if (add == 0)
		{
			add = (d > 0) ? 1 : ((d < 0) ? -1 : 0);
		}
		drag_btn_pos[drag_id] += add;
		if (drag_btn_pos[drag_id] == drag_btn_target[drag_id])
		{
			drag_btn_stat[drag_id] = 0;
		}
	}

	/// <summary>
	/// ドラッグボタン入力 (ドラッグでスクロール、はじくと慣性、タップで行)
	/// </summary>
	/// <param name="idx_sta">表示の先頭 (スクロールで変わる)</param>
	/// <param name="idx">選択 (スクロールで表示範囲の外に出たら範囲内へ)</param>
	/// <param name="flg">false:ドラッグ・タップを受け付けない</param>
	/// <param name="key">呼び出し元のキー番号 (使わない)</param>
	/// <returns>タップされた行 (表示の先頭から / -1:なし)</returns>
	private int drag_button_ctrl(int drag_id, ref int idx_sta, ref int idx, bool flg, int key)
	{
		int x1, y1, x2, y2, ec, ret, max;
		int b = -1;
		int ht = drag_btn_height[drag_id];
		int x_line = (drag_btn_x_line[drag_id] < 1) ? 1 : drag_btn_x_line[drag_id];
		bool move;

		// Tracking runs before the height check so touch state keeps advancing. Flicks are
		// measured over 15 frames with a threshold of 6 px per frame.
		ret = drag_ctrl(drag_id, out x1, out y1, out x2, out y2, out ec, flg, 15, 6);
		if (ht <= 0)
		{
			return -1;
		}
		max = drag_btn_pos_max(drag_id);
		// Dragging only scrolls a list that overflows. Moving the finger up makes y1 negative and
		// raises the position.
		if (ret == 1 && max > 0)
		{
			// ドラッグ中 : 指を上へ動かすと先の行へ
			if (drag_btn_stat[drag_id] != 1)
			{
				// The base position is captured once, when the drag starts.
				drag_btn_base[drag_id] = drag_btn_pos[drag_id];
				drag_btn_stat[drag_id] = 1;
			}
			drag_btn_pos[drag_id] = drag_btn_base[drag_id] - y1;
		}
		else if (drag_btn_stat[drag_id] == 1)
		{
			// 離した : 近い行に吸着、はじいた分だけ先へ
			drag_btn_target[drag_id] = (drag_btn_pos[drag_id] + ht / 2) / ht * ht;
			if (ret >= 6 && ret <= 9)
			{
				drag_btn_target[drag_id] += (ret - 6 + 1) * ht;
			}
			else if (ret >= 14 && ret <= 17)
			{
				drag_btn_target[drag_id] -= (ret - 14 + 1) * ht;
			}
			if (drag_btn_target[drag_id] > max) drag_btn_target[drag_id] = max;
			if (drag_btn_target[drag_id] < 0) drag_btn_target[drag_id] = 0;
			drag_btn_stat[drag_id] = 2;
		}
		else if (ec == 1 && drag_btn_stat[drag_id] == 0)
		{
			// タップ
			b = drag_button_hit_get(drag_id, x2, y2);
			// The tapped row counts from the display start and is rejected past the list end.
			if (b != -1 && idx_sta + b >= drag_btn_list_all_num[drag_id])
			{
				b = -1;
			}
		}
		// The position is clamped every frame, including while dragging.
		if (drag_btn_pos[drag_id] > max) drag_btn_pos[drag_id] = max;
		if (drag_btn_pos[drag_id] < 0) drag_btn_pos[drag_id] = 0;

		// move is taken before settling, so the frame in which settling finishes still updates
		// idx_sta.
		move = (drag_btn_stat[drag_id] != 0);
		if (drag_btn_stat[drag_id] == 2)
		{
			drag_btn_settle(drag_id);
		}
		if (move)
		{
			// idx_sta follows the whole rows scrolled, and idx is pulled into both the visible
			// window and the list.
			idx_sta = drag_btn_pos[drag_id] / ht * x_line;
			if (idx < idx_sta)
			{
				idx = idx_sta;
			}
			if (idx >= idx_sta + drag_btn_gyo[drag_id])
			{
				idx = idx_sta + drag_btn_gyo[drag_id] - 1;
			}
			if (idx >= drag_btn_list_all_num[drag_id])
			{
				idx = drag_btn_list_all_num[drag_id] - 1;
			}
		}
		return b;
	}

	/// <summary>
	/// ドラッグボタン描画位置 (スクロール中の先頭と、行の途中の分だけ y をずらす)
	/// </summary>
	/// <returns>0:ドラッグしていない</returns>
	private int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int idx_sta)
	{
		int ht = drag_btn_height[drag_id];
		int pitch;
		if (drag_btn_stat[drag_id] == 0 || ht <= 0)
		{
			return 0;
		}
		// 描画の行間は drag_area_set の key_area_addy (無ければドラッグ量と同じ)
		pitch = (drag_key_area_addy[drag_id] != 0) ? drag_key_area_addy[drag_id] : ht;
		idx_sta = drag_btn_pos[drag_id] / ht * ((drag_btn_x_line[drag_id] < 1) ? 1 : drag_btn_x_line[drag_id]);
		// The part-row scroll is scaled to the draw pitch. Position 50, ht 40 and pitch 60 shift y
		// up by 10 × 60 / 40 = 15.
		y -= drag_btn_pos[drag_id] % ht * pitch / ht;
		return 1;
	}

	/// <summary>
	/// 切り捨ての割り算 (負の数も下へ)
	/// </summary>
	private static int dram_floor_div(int a, int b)
	{
		int q = a / b;
		// C# division truncates toward zero, so the result is lowered when the signs differ and
		// there is a remainder: -7 / 3 gives -2, which becomes -3.
		if (a % b != 0 && ((a < 0) != (b < 0)))
		{
			q--;
		}
		return q;
	}

	/// <summary>
	/// ドラムロールの選択行 (窓の中の何行目に選択が来るか)
	/// </summary>
	private int dram_sel_row_get(int drag_id)
	{
		// A negative select row means the middle row; -1 stays negative here and resolves to gyo /
		// 2.
		return (drag_btn_select_idx[drag_id] < 0) ? drag_btn_gyo[drag_id] / 2 : drag_btn_select_idx[drag_id];
	}

	/// <summary>
	/// ドラムロールの行の y 補正 (選択行が窓の縦の真ん中に来る)
	/// </summary>
	private void dram_ofy_set(int drag_id)
	{
		// Centres the selected row in the window. A window of 200, rows of 40 and selected row 2
		// give (200-40)/2 - 80 = 0.
		drag_key_area_ofy[drag_id] = (dram_roll_height[drag_id] - drag_btn_height[drag_id]) / 2 - dram_sel_row_get(drag_id) * drag_btn_height[drag_id];
	}

	/// <summary>
	/// ドラムロール判定範囲設定 (毎フレーム描画の前に)
	/// </summary>
	/// <param name="x">窓の x</param>
	/// <param name="y">窓の y</param>
	/// <param name="wh">窓の幅</param>
	/// <param name="ht">窓の高さ</param>
	/// <param name="x2">つかめる範囲の幅 (窓の中心に合わせる)</param>
	/// <param name="y2">つかめる範囲の高さ</param>
	private void dram_area_set(int drag_id, int x, int y, int wh, int ht, int x2, int y2)
	{
		dram_roll_width[drag_id] = wh;
		dram_roll_height[drag_id] = ht;
		dram_ofy_set(drag_id);
		// The grab area is centred in the window. Key areas are gyo rows in one column, each as
		// wide as the window and ht apart.
		drag_area_set_sub(drag_id, x, y, wh, ht, x + wh / 2 - x2 / 2, y + ht / 2 - y2 / 2, x2, y2,
			0, drag_key_area_ofy[drag_id], drag_btn_gyo[drag_id], 1, wh, drag_btn_height[drag_id], 0, drag_btn_height[drag_id]);
	}

	/// <summary>
	/// ドラムロール初期化
	/// </summary>
	/// <param name="mode">0:端で止まる それ以外:回る</param>
	/// <param name="x">窓の x (覚えておかない: 位置は dram_area_set と描画が決める)</param>
	/// <param name="y">窓の y</param>
	/// <param name="list">項目 (draw_type 2, 4 で描く値)</param>
	/// <param name="str_list">文字列 (draw_type 2, 3)</param>
	/// <param name="icon_list">アイコン (draw_type 2)</param>
	/// <param name="width">窓の幅</param>
	/// <param name="height">1 行の高さ</param>
	/// <param name="list_max">項目数</param>
	/// <param name="gyo">描く行数 (窓の高さは dram_area_set までは gyo 行分)</param>
	/// <param name="sel">選択行 (-2:真ん中 -1:真ん中で全部の行を強調 0..:その行)</param>
	/// <param name="type">種類 (描画は dram_roll_item_draw の draw_type)</param>
	private void dram_roll_init(int drag_id, int mode, int x, int y, short[] list, string[] str_list, short[] icon_list,
		int width, int height, int list_max, int gyo, int sel, int type)
	{
		dram_roll_list[drag_id] = list;
		dram_roll_str_list[drag_id] = str_list;
		dram_roll_icon_list[drag_id] = icon_list;
		dram_roll_width[drag_id] = width;
		// The window is gyo rows tall until dram_area_set replaces that height.
		dram_roll_height[drag_id] = gyo * height;
		dram_roll_move_flg[drag_id] = 0;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_max;
		drag_btn_gyo[drag_id] = gyo;
		drag_btn_x_line[drag_id] = 1;
		drag_btn_mode[drag_id] = mode;
		// -2 becomes the middle row here, while -1 is kept as is.
		drag_btn_select_idx[drag_id] = (sel == -2) ? gyo / 2 : sel;
		drag_btn_pos[drag_id] = drag_btn_target[drag_id] = drag_btn_base[drag_id] = 0;
		drag_btn_stat[drag_id] = 0;
		dram_ofy_set(drag_id);
	}

	/// <summary>
	/// ドラムロール入力 (ドラッグ・はじき・上下キーで回す、タップで行)
	/// </summary>
	/// <param name="idx_sta">窓の一番上の行の項目</param>
	/// <param name="idx">選択の項目</param>
	/// <param name="flg">false:ドラッグ・タップを受け付けない</param>
	/// <param name="key">キー (1:上 8:下 で 1 つ回す)</param>
	/// <returns>タップされた行 (窓の一番上から / -1:なし)</returns>
	private int dram_button_ctrl(int drag_id, ref int idx_sta, ref int idx, bool flg, long key)
	{
		int x1, y1, x2, y2, ec, ret, sel, all;
		int b = -1;
		int n = drag_btn_list_all_num[drag_id];
		int ht = drag_btn_height[drag_id];

		ret = drag_ctrl(drag_id, out x1, out y1, out x2, out y2, out ec, flg, 15, 6);
		if (n <= 0 || ht <= 0)
		{
			return -1;
		}
		// all is one full turn in pixels.
		all = n * ht;
		if (ret == 1)
		{
			// ドラッグ中 : 指を上へ動かすと先の項目へ
			if (drag_btn_stat[drag_id] != 1)
			{
				drag_btn_base[drag_id] = drag_btn_pos[drag_id];
				drag_btn_stat[drag_id] = 1;
			}
			// Moving the finger up advances to later items.
			drag_btn_pos[drag_id] = drag_btn_base[drag_id] - y1;
		}
		else if (drag_btn_stat[drag_id] == 1)
		{
			// 離した : 近い項目に吸着、はじいた分だけ回す
			drag_btn_target[drag_id] = dram_floor_div(drag_btn_pos[drag_id] + ht / 2, ht) * ht;
			if (ret >= 6 && ret <= 9)
			{
				drag_btn_target[drag_id] += (ret - 6 + 1) * ht;
			}
			else if (ret >= 14 && ret <= 17)
			{
				drag_btn_target[drag_id] -= (ret - 14 + 1) * ht;
			}
			drag_btn_stat[drag_id] = 2;
		}
		else if (ec == 1 && drag_btn_stat[drag_id] == 0)
		{
			// タップ (窓の中の行だけ)
			if (x2 >= drag_area_x[drag_id] && x2 < drag_area_x[drag_id] + drag_area_wh[drag_id] &&
				y2 >= drag_area_y[drag_id] && y2 < drag_area_y[drag_id] + drag_area_ht[drag_id])
			{
				// Taps count only inside the window rectangle, and the row is counted from the
				// window top.
				b = drag_button_hit_get(drag_id, x2, y2);
			}
		}
		else if (drag_btn_stat[drag_id] == 0 && (key & 9L) != 0)
		{
			// Bits 1 and 8 (mask 9) step exactly one row, and settling animates the step.
			drag_btn_target[drag_id] = drag_btn_pos[drag_id] + (((key & 1L) != 0) ? -ht : ht);
			drag_btn_stat[drag_id] = 2;
		}
		if (drag_btn_mode[drag_id] == 0)
		{
			// 回らない : 端で止める
			if (drag_btn_pos[drag_id] > all - ht) drag_btn_pos[drag_id] = all - ht;
			if (drag_btn_pos[drag_id] < 0) drag_btn_pos[drag_id] = 0;
			if (drag_btn_target[drag_id] > all - ht) drag_btn_target[drag_id] = all - ht;
			if (drag_btn_target[drag_id] < 0) drag_btn_target[drag_id] = 0;
		}
		if (drag_btn_stat[drag_id] == 2)
		{
			drag_btn_settle(drag_id);
		}
		if (drag_btn_stat[drag_id] == 0)
		{
			// 止まったら 1 周の中へ戻す
			drag_btn_pos[drag_id] = drag_btn_pos[drag_id] - dram_floor_div(drag_btn_pos[drag_id], all) * all;
			drag_btn_target[drag_id] = drag_btn_pos[drag_id];
		}

		// The selected item is the nearest row, wrapped into 0 to n-1. The window top is the
		// selection minus its row in the window, wrapped too: n 10, sel 1 and row 2 give 9.
		sel = dram_floor_div(drag_btn_pos[drag_id] + ht / 2, ht);
		sel -= dram_floor_div(sel, n) * n;
		idx = sel;
		idx_sta = sel - dram_sel_row_get(drag_id);
		idx_sta -= dram_floor_div(idx_sta, n) * n;
		if (b != -1)
		{
			// タップした項目へ回しておく
			sel = (idx_sta + b) % n;
			// The position jumps straight to the tapped item, so idx and idx_sta returned this
			// frame still describe the position before the jump.
			drag_btn_pos[drag_id] = drag_btn_target[drag_id] = sel * ht;
		}
		return b;
	}

	/// <summary>
	/// ドラムロール描画位置 (窓の一番上の行の項目と、回っている途中の分だけ y をずらす)
	/// </summary>
	/// <returns>0:回っていない</returns>
	private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int idx_sta)
	{
		int ht = drag_btn_height[drag_id];
		int row, frac;
		if (ht <= 0 || drag_btn_list_all_num[drag_id] <= 0)
		{
			return 0;
		}
		// Floor division keeps frac in the range 0 to ht-1 even for negative positions. idx_sta is
		// not wrapped here.
		row = dram_floor_div(drag_btn_pos[drag_id], ht);
		frac = drag_btn_pos[drag_id] - row * ht;
		idx_sta = row - dram_sel_row_get(drag_id);
		// At rest on a whole row, y is left alone, but idx_sta is still set.
		if (drag_btn_stat[drag_id] == 0 && frac == 0)
		{
			return 0;
		}
		y -= frac;
		return 1;
	}
}
