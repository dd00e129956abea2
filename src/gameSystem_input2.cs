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
		key_buf_clear();
		backKeyTrg = 0;
		menuKeyTrg = 0;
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
				sys_button_key[i, j] = -1;
			}
			for (j = 0; j < 3; j++)
			{
				sys_button_set_move[i, j, 0] = sys_button_set_move[i, j, 1] = -1;
			}
		}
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
		if (no < 0 || no >= 64)
		{
			return;
		}

		// キー番号の行が今回まだ使われていなければその行、使われていれば 64 以降の空き行
		row = no;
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
		sys_button_key[row, KEY_DIR_SC_UP] = (sys_key_req_num != -1) ? sys_key_req_num : no;
		sys_button_key[row, KEY_DIR_SC_DN] = sys_key_req_tag;
		sys_button_key[row, 14] = 2;
		sys_button_key[row, 15] = mode;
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
		if (t == -1)
		{
			return;
		}
		sys_key_tch_on[t] = true;
		sys_key_tch_bit[t] = sys_key_hit_get(x, y, -1);
		sys_key_tch_x[t] = x;
		sys_key_tch_y[t] = y;
		in_key_work++;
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
		sys_key_tch_bit[t] = 0;
	}

	/// <summary>
	/// キー状態バッファの面を切り替える
	/// </summary>
	/// <returns>今回の入力を集めた面</returns>
	private int sys_key_buff_idx_chg()
	{
		int idx = sys_key_buff_idx;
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
				key |= sys_key_tch_bit[i] & sys_key_hit_get(sys_key_tch_x[i], sys_key_tch_y[i], -1);
			}
		}
		up_key = sys_off_key_buff[idx];
		key |= up_key;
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
			return Input.GetKeyDown(code);
		}
		if (sys_key_clr_time > 0)
		{
			return false;
		}
		// 方向(0..3)と軸のボタン(10)は押されている間だけ取れる
		if (no >= 4 && no != 10 && no != 11)
		{
			return Input.GetButtonDown(ama_key_str + ama_key[no]);
		}
		return false;
	}

	/// <summary>
	/// ゲームパッドのボタンが離された瞬間
	/// </summary>
	private bool Input_GetButtonUp(int no)
	{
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
			return Input.GetKeyUp(code);
		}
		if (sys_key_clr_time > 0)
		{
			return false;
		}
		if (no >= 4 && no != 10 && no != 11)
		{
			return Input.GetButtonUp(ama_key_str + ama_key[no]);
		}
		return false;
	}

	/// <summary>
	/// キーボードのキー (Input_GetButton と同じ割り当て)
	/// </summary>
	private KeyCode Input_key_code_get(int no)
	{
		switch (no)
		{
			case 0: return KeyCode.UpArrow;
			case 1: return KeyCode.DownArrow;
			case 2: return KeyCode.RightArrow;
			case 3: return KeyCode.LeftArrow;
			case 4: return KeyCode.A;
			case 5: return KeyCode.B;
			case 6: return (KeyCode)KEY_ALL_WORK_IDX;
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
			return 0f;
		}
		// TODO(issue 4): Android のスティックの軸名
		return 0f;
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
		// TODO(issue 4): Android のスティックの軸名
		return 0f;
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
			double_touch_timer--;
			if (double_touch_timer == 0)
			{
				double_touch_cnt = 0;
			}
		}
		// 押した瞬間を数える
		if (idx != -1 && !double_touch_old)
		{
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
	/// ドラッグ判定
	/// </summary>
	/// <returns>0:なし</returns>
	private int drag_ctrl(int drag_id, out int x1, out int y1, out int x2, out int y2, out int ec, bool flg, int wait, int spd)
	{
		// TODO(issue 4)
		x1 = y1 = x2 = y2 = ec = 0;
		return 0;
	}

	/// <summary>
	/// ドラッグボタン初期化
	/// </summary>
	private void drag_button_init(int drag_id, int x_line, int y, int ht, int list_max, int gyo, int mode, int idx_sta)
	{
		// TODO(issue 4)
	}

	/// <summary>
	/// ドラッグボタンの表示位置を選択に合わせる
	/// </summary>
	private void drag_button_idx_chk(int drag_id, int idx_sta)
	{
		// TODO(issue 4)
	}

	/// <summary>
	/// ドラッグボタンの状態
	/// </summary>
	/// <returns>0:操作なし</returns>
	private int drag_button_stat_chk(int drag_id)
	{
		// TODO(issue 4)
		return 0;
	}

	/// <summary>
	/// ドラッグボタン入力
	/// </summary>
	/// <returns>タップされた行 (-1:なし)</returns>
	private int drag_button_ctrl(int drag_id, ref int idx_sta, ref int idx, bool flg, int key)
	{
		// TODO(issue 4)
		return -1;
	}

	/// <summary>
	/// ドラッグボタン描画位置
	/// </summary>
	/// <returns>0:ドラッグしていない</returns>
	private int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int idx_sta)
	{
		// TODO(issue 4)
		return 0;
	}

	/// <summary>
	/// ドラムロール判定範囲設定
	/// </summary>
	private void dram_area_set(int drag_id, int x, int y, int wh, int ht, int x2, int y2)
	{
		// TODO(issue 4)
	}

	/// <summary>
	/// ドラムロール初期化
	/// </summary>
	private void dram_roll_init(int drag_id, int mode, int x, int y, short[] list, string[] str_list, short[] icon_list,
		int width, int height, int list_max, int gyo, int sel, int type)
	{
		// TODO(issue 4)
	}

	/// <summary>
	/// ドラムロール入力
	/// </summary>
	/// <returns>タップされた行 (-1:なし)</returns>
	private int dram_button_ctrl(int drag_id, ref int idx_sta, ref int idx, bool flg, long key)
	{
		// TODO(issue 4)
		return -1;
	}

	/// <summary>
	/// ドラムロール描画位置
	/// </summary>
	/// <returns>0:回っていない</returns>
	private int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int idx_sta)
	{
		// TODO(issue 4)
		return 0;
	}
}
