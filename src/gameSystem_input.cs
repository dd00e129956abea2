/*
 * Declares the key-number and key-bit constants, the input state fields and the lookup tables that
 * the input code of gameSystem shares. A key number is a bit position in a long input word, and
 * each underscore-prefixed constant is the matching one-bit mask, so one word holds every key and
 * a key is tested with an AND. Touch keys are registered again every frame into sys_button_key
 * rows, and touch events fill a two-plane buffer. The controller tables turn a hardware key code
 * into a button number, and the button number into a key bit.
 */
using UnityEngine;

public partial class gameSystem
{
	// キー番号 (KEY_DIR_n = n + 14)
	public const int KEY_DIR_4 = 18;
	public const int KEY_DIR_15 = 29;
	public const int KEY_DIR_24 = 38;
	public const int KEY_DIR_25 = 39;
	public const int KEY_DIR_27 = 41;
	public const int KEY_DIR_28 = 42;
	public const int KEY_DIR_29 = 43;
	public const int KEY_DIR_31 = 45;
	public const int KEY_DIR_42 = 56;
	public const int KEY_DIR_ASTER = 47;		// *
	public const int KEY_DIR_SHARP = 48;		// # ('0' と同じ値: 数字入力は j - KEY_DIR_SHARP)
	public const int KEY_DIR_ANA_ALL2 = 51;
	public const int KEY_DIR_ANA_ALL3 = 52;
	public const int KEY_DIR_ANA_ALL4 = 53;

	// キービット (_KEY_DIR_x = 1 << KEY_DIR_x)
	public const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;
	public const long _KEY_DIR_2 = 1L << KEY_DIR_2;
	public const long _KEY_DIR_3 = 1L << KEY_DIR_3;
	public const long _KEY_DIR_4 = 1L << KEY_DIR_4;
	public const long _KEY_DIR_5 = 1L << KEY_DIR_5;
	public const long _KEY_DIR_6 = 1L << KEY_DIR_6;
	public const long _KEY_DIR_7 = 1L << KEY_DIR_7;
	public const long _KEY_DIR_8 = 1L << KEY_DIR_8;
	public const long _KEY_DIR_14 = 1L << KEY_DIR_14;
	public const long _KEY_DIR_15 = 1L << KEY_DIR_15;
	public const long _KEY_DIR_17 = 1L << KEY_DIR_17;
	public const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public const long _KEY_DIR_24 = 1L << KEY_DIR_24;
	public const long _KEY_DIR_25 = 1L << KEY_DIR_25;
	public const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
	public const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
	/// <summary>
	/// The mask covers bits 14 through 25. Shifting 0x3FFC000 right by 14 leaves 0xFFF, which is
	/// twelve set bits, one for each number-pad key from KEY_DIR_0 on, so a single AND tells
	/// whether any number key is in the input word.
	/// </summary>
	public const long _KEY_DIR_NUM = 0x3FFC000L;	// テンキー 0..11 (_KEY_DIR_0 .. bit 25)

	// 旧機種のキー名 (ショップ・ガチャの入力)
	public const long KEY_FIRE1 = _KEY_DIR_SELECT;	// 決定
	/// <summary>
	/// KEY_SC_TCH and KEY_FIRE1 are the same bit, so code that tests either one treats a confirm
	/// press and a tap anywhere on the screen as the same input.
	/// </summary>
	public const long KEY_SC_TCH = _KEY_DIR_SELECT;	// 画面タッチ(どこでもタップ key 10)
	public const long KEY_FIRE2 = 512;				// ソフトキー2
	public const long KEY_RET = _KEY_DIR_SOFT1;		// 戻る(ソフトキー1)
	/// <summary>
	/// The four direction values 1, 8, 64 and 128 are the same bits that sel_ctrl and the menu
	/// screens read from joyCnt for up, down, right and left.
	/// </summary>
	public const long KEY_2 = 1;					// テンキー2 (上)
	public const long KEY_8 = 8;					// テンキー8 (下)
	public const long KEY_UP = 64;					// 次ページ (右)
	public const long KEY_DOWN = 128;				// 前ページ (左)
	/// <summary>
	/// Unlike its neighbours this is a percentage, not a key bit, which is why it is an int.
	/// </summary>
	public const int KEY_MANUVA = 100;				// コンボ補正の割合(%)

	// 画面キー (sc_key_tbl[i] = 1 << (14 + i) : KEY_DIR_0 .. KEY_DIR_SHARP)
	private static long[] sc_key_tbl = sc_key_tbl_make();
	/// <summary>
	/// Builds one mask for each screen key from bit 14 to KEY_DIR_SHARP (bit 48). The length is 48
	/// - 14 + 1 = 35, and entry i is 1L &lt;&lt; (14 + i), so entry 0 is bit 14 and entry 34 is bit
	/// 48. The shift has to be done on a long because most of these bits lie above bit 31.
	/// </summary>
	private static long[] sc_key_tbl_make()
	{
		long[] tbl = new long[KEY_DIR_SHARP - 14 + 1];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = 1L << (14 + i);
		}
		return tbl;
	}

	//--------------------------------------------------
	// タッチ入力
	//--------------------------------------------------
	public const int SYS_TOUCH_MAX = 32;			// タッチイベントバッファ数
	/// <summary>
	/// At most three fingers are tracked at once. The sys_key_tch_* arrays are sized by this value,
	/// and the key_new* and key_flgp arrays also hold three slots.
	/// </summary>
	public const int SYS_KEY_TCH_MAX = 3;			// 同時タッチ数
	/// <summary>
	/// Must match the column layout described above sys_button_key, which uses columns 0 to 16.
	/// </summary>
	public const int SYS_BUTTON_KEY_COL = 17;		// sys_button_key の列数

	private int[] key_newidx = new int[3];
	private int[] key_newx = new int[3];
	private int[] key_newy = new int[3];
	private int[] key_flgp = new int[3];
	private long sys_key_old_cnt = -1L;
	private long touch_time;

	// タッチイベント (2面 x SYS_TOUCH_MAX x {種類 0:on 1:move 2:off, x, y})
	private int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
	/// <summary>
	/// One count for each plane of sys_touch_on_buff, so each plane keeps its own on and off
	/// tallies.
	/// </summary>
	private int[] sys_touch_on_cnt = new int[2];
	private int[] sys_touch_off_cnt = new int[2];
	private int sys_touch_swap;
	private int sys_touch_now_idx;

	// タッチ領域の変換
	private int touch_offwidth;
	private int touch_offheight;
	/// <summary>
	/// Reference screen size for touch conversion. The menu layouts draw in the same 960 by 640
	/// space; for example, page_window_draw is given a width of 960.
	/// </summary>
	private int touch_screen_width = 960;
	private int touch_screen_height = 640;
	/// <summary>
	/// Both start at -9999, a position far outside any rectangle on the screen.
	/// </summary>
	private int calac_key_x = -9999;
	private int calac_key_y = -9999;

	// ピンチ
	private int pinch_flg;
	private float pinch_dist;
	private float pinch_old_dist = 9999f;

	// ダブルタップ
	private bool double_touch_chk_flg;
	private int double_touch_cnt;			// 受付中のタップ数
	private int double_touch_timer;			// 2回目のタップ待ち時間
	private bool double_touch_on;			// ダブルタップあり
	private int double_touch_idx = -1;		// ダブルタップしたスロット
	private bool double_touch_old;			// 前回のタッチ状態

	// ページウィンドウのタッチ
	private int page_window_touch_idx = -1;
	private int page_window_touch_id = -1;

	//--------------------------------------------------
	// タッチキー (sys_key_req で毎フレーム登録)
	//   行 : キー番号の行 (0..63) / 同じキー番号の2つ目以降は 64.. の空き行
	//   列 0..3 : 判定矩形(sys_key_resize で広げた値) x,y,w,h
	//      4..7 : 登録矩形 x,y,w,h (画面座標 = レイアウト + screen_ofx/ofy)
	//      8,9  : 判定の補正幅 x,y
	//      10   : 種類 (sys_key_req の type)
	//      11   : キー番号 (joy の bit)
	//      KEY_DIR_SC_UP(12) : 番号 (sys_key_req_num_tag の num / -1:空き)
	//      KEY_DIR_SC_DN(13) : タグ (sys_key_req_num_tag の tag)
	//      14   : 寿命 (登録で 2, sys_key_time_chk で減算)
	//      15   : 動作 (3:アナログパッド それ以外:ボタン)
	//      16   : 登録順
	//--------------------------------------------------
	private long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, SYS_BUTTON_KEY_COL];
	/// <summary>
	/// Uses the same first dimension as sys_button_key, so row r here describes the same key as row
	/// r there.
	/// </summary>
	private int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];	// [行, 0:on 1:off 2:move, x/y]
	/// <summary>
	/// -1 means the keys being registered carry no number. Column 12 of a row holds -1 while that
	/// row is free.
	/// </summary>
	private int sys_key_req_num = -1;
	private int sys_key_req_tag;
	private int sys_key_req_cnt;			// 登録順カウンタ
	private int sys_key_req_frame;			// 登録フレーム (sys_key_req(-2) で進む)
	private int[] sys_button_req_frame = new int[KEY_ALL_WORK_IDX];	// 行を登録したフレーム
	private int sys_key_buff_idx;			// キー状態バッファの現在面
	private long[] sys_on_key_buff = new long[2];	// 押されているキー
	private long[] sys_off_key_buff = new long[2];	// 離されたキー
	/// <summary>
	/// For each finger, the key bits hit when that finger went down; the press position is kept in
	/// sys_key_tch_x and sys_key_tch_y.
	/// </summary>
	private long[] sys_key_tch_bit = new long[SYS_KEY_TCH_MAX];	// 押した時に当たったキー
	private int[] sys_key_tch_x = new int[SYS_KEY_TCH_MAX];
	private int[] sys_key_tch_y = new int[SYS_KEY_TCH_MAX];
	private bool[] sys_key_tch_on = new bool[SYS_KEY_TCH_MAX];
	private int in_key_work;
	private int out_key_work;
	private int key_reset_buff_idx;
	private int key_up_down_flg;
	private int key_ctrl_move_flg;
	private long old_key;

	// 端末キー
	private long backKeyTrg;
	private long backKeyChk;
	private int backKeyPadFlg;
	private int backKeyOnFlg;
	private long menuKeyTrg;

	// 入力ロック (lockJoy / returnLockJoy)
	private bool isJoyLock;
	private long memJoy;
	private long memJoyTrg;
	private long memJoyCnt;

	// 特殊キー (spc_key_*)
	private int spc_key_st;
	private int spc_key_ed;

	// マップキー
	private int mag_trg_cnt;
	private int mag_trg_flg;

	// ソフトキー表示文字列 (c_menu_return の番号順, 同じ文字列は置けない: _setSoftLabel が文字列で番号を探す)
	// sftKeyChg: 2 フィールドのメニュー, 3 メニューの戻る, 4 やめる, 9 すれ違い通信中, 17 ダブルタップでスキップ, 18 クレジット
	// sftKeyChg2: 5 リレミト, 6 現在地 (16 詳細), 7 タイトルから, 20 タイトルからのセーブ, 21 コック長変更, 30 売る, 41 くるま呼ぶボタン
	private string[] sftKeyTbl = { "", "", "メニュー", "戻る", "やめる", "リレミト", "現在地", "タイトル", "", "すれ違い通信中", "", "", "", "", "", "", "現在地詳細", "ダブルタップでスキップ", "クレジット", "", "セーブ", "コック長変更", "", "", "", "", "", "", "", "", "売る", "", "", "", "", "", "", "", "", "", "", "くるま" };
	private string[] e_sftKeyTbl = { "", "", "MENU", "BACK", "CANCEL", "ESCAPE", "LOCATION", "TITLE", "", "PASSING", "", "", "", "", "", "", "LOCATION DETAIL", "DOUBLE TAP TO SKIP", "CREDITS", "", "SAVE", "CHANGE LEADER", "", "", "", "", "", "", "", "", "SELL", "", "", "", "", "", "", "", "", "", "", "CAR" };

	//--------------------------------------------------
	// ドラッグ (drag_id 0..2)
	//--------------------------------------------------
	private int[] drag_set_flg = new int[3];
	private int[] drag_reset_flg = new int[3];
	private int[] drag_start_x = new int[3];
	private int[] drag_end_x = new int[3];
	private int[] drag_end_y = new int[3];
	private int[] drag_idx = new int[3];
	private int[] drag_mode = new int[3];
	private int[] drag_time = new int[3];
	private int[] drag_wait = new int[3];
	private int[] drag_sub_dist_x = new int[3];
	private int[] drag_sub_dist_y = new int[3];
	private int[] drag_area_x = new int[3];
	private int[] drag_area_y = new int[3];
	private int[] drag_area_wh = new int[3];
	private int[] drag_area_ht = new int[3];
	private int[] drag_area_x2 = new int[3];
	private int[] drag_area_y2 = new int[3];
	private int[] drag_area_wh2 = new int[3];
	private int[] drag_area_ht2 = new int[3];
	private int[] drag_key_area_max = new int[3];
	private int[] drag_key_area_xlen = new int[3];
	private int[] drag_key_area_addx = new int[3];
	private int[] drag_key_area_addy = new int[3];
	private int[] drag_key_area_width = new int[3];
	private int[] drag_key_area_height = new int[3];
	private int[] drag_key_area_ofx = new int[3];
	public const int DRAG_START_DIST = 5;		// これだけ動くとドラッグ (drag_ctrl_start_pos_set と同じ)
	/// <summary>
	/// Sets the second dimension of drag_hist_x and drag_hist_y, so at most 16 recent positions are
	/// used to measure flick speed.
	/// </summary>
	public const int DRAG_HIST_MAX = 16;		// はじきの速さを測るフレーム数の上限
	private int[,] drag_hist_x = new int[3, DRAG_HIST_MAX];	// 最近の位置 (速さ用)
	private int[,] drag_hist_y = new int[3, DRAG_HIST_MAX];
	private int[] drag_hist_cnt = new int[3];
	private int[] drag_still = new int[3];		// 止まっているフレーム数 (drag_wait で停止判定)

	// ドラッグボタン (一覧) ・ドラムロール
	private int[] drag_btn_pos = new int[3];	// スクロール位置 (行 × drag_btn_height)
	private int[] drag_btn_base = new int[3];	// ドラッグを始めた時の位置
	private int[] drag_btn_target = new int[3];	// 慣性・吸着で止まる位置
	private int[] drag_btn_stat = new int[3];	// 0:遊び 1:ドラッグ中 2:慣性・吸着中
	private int[] drag_btn_x_line = new int[3];	// 1 行の項目数
	private int[] drag_btn_y = new int[3];		// drag_button_init の y
	private int[] drag_btn_mode = new int[3];	// drag_button_init / dram_roll_init の mode (ドラムは 0:端で止まる それ以外:回る)

	//--------------------------------------------------
	// 傾きセンサ
	//--------------------------------------------------
	public class KATAMUKI_KEY_WORK
	{
		public int now_degx, now_degy, now_degz;
		public int base_degx, base_degy, base_degz;
		public int mv_degx, mv_degy, mv_degz;
		public int nor_degx, nor_degy, nor_degz;
		public long _katamuki_key;
		public int _key_asobix;
		public int _key_asobiy;
		public KATAMUKI _katamuki_key_pos = new KATAMUKI();
		public KATAMUKI _katamuki_key_pos_old = new KATAMUKI();
		public KATAMUKI _katamuki_key_move_spd = new KATAMUKI();
		public short _katamuki_power_right_left;
		public short _katamuki_power_up_down;
	}
	private KATAMUKI_KEY_WORK _katamuki_key_work = new KATAMUKI_KEY_WORK();
	private KATAMUKI _sys_katamuki = new KATAMUKI();
	private KATAMUKI _sys_now_katamuki = new KATAMUKI();
	private int sensor_data_in;

	//--------------------------------------------------
	// ゲームパッド・キーボード (icade)
	//--------------------------------------------------
	// 列 0:キーコード(-1 で終了) 1:0 押す/1 離す 2:ボタン番号(4096|n は sys_save[n]) 3:0 key down で判定/1 key up で判定 4:入力元の種類
	// キーコード (key_code_event_*_chk) 4..11:iCade ボタン押す 16..23:iCade ボタン離す 24..27:方向 上右下左
	//   28..33:パッドのボタン 34:Return 35..40:F1..F6 / 入力元 0:iCade 1:方向 2:パッド 3:キーボード
	private static short[][] icade_key_code_tbl = new short[][] {
		new short[] { 4, 0, 4, 0, 0 },  new short[] { 16, 1, 4, 0, 0 },	// iCade Y/T
		new short[] { 5, 0, 5, 0, 0 },  new short[] { 17, 1, 5, 0, 0 },	// H/R
		new short[] { 6, 0, 6, 0, 0 },  new short[] { 18, 1, 6, 0, 0 },	// U/F
		new short[] { 7, 0, 7, 0, 0 },  new short[] { 19, 1, 7, 0, 0 },	// J/N
		new short[] { 8, 0, 8, 0, 0 },  new short[] { 20, 1, 8, 0, 0 },	// I/M
		new short[] { 9, 0, 9, 0, 0 },  new short[] { 21, 1, 9, 0, 0 },	// K/P
		new short[] { 10, 0, 10, 0, 0 }, new short[] { 22, 1, 10, 0, 0 },	// O/G
		new short[] { 11, 0, 11, 0, 0 }, new short[] { 23, 1, 11, 0, 0 },	// L/V
		new short[] { 24, 0, 0, 0, 1 }, new short[] { 24, 1, 0, 1, 1 },	// 上
		new short[] { 25, 0, 1, 0, 1 }, new short[] { 25, 1, 1, 1, 1 },	// 右
		new short[] { 26, 0, 2, 0, 1 }, new short[] { 26, 1, 2, 1, 1 },	// 下
		new short[] { 27, 0, 3, 0, 1 }, new short[] { 27, 1, 3, 1, 1 },	// 左
		new short[] { 28, 0, 9, 0, 2 }, new short[] { 28, 1, 9, 1, 2 },	// パッド A
		new short[] { 31, 0, 11, 0, 2 }, new short[] { 31, 1, 11, 1, 2 },	// B
		new short[] { 29, 0, 4, 0, 2 }, new short[] { 29, 1, 4, 1, 2 },	// X
		new short[] { 30, 0, 8, 0, 2 }, new short[] { 30, 1, 8, 1, 2 },	// Y
		new short[] { 32, 0, 7, 0, 2 }, new short[] { 32, 1, 7, 1, 2 },	// L
		new short[] { 33, 0, 10, 0, 2 }, new short[] { 33, 1, 10, 1, 2 },	// R
		new short[] { 34, 0, 4096 | 102, 0, 3 }, new short[] { 34, 1, 4096 | 102, 1, 3 },	// Return : 決定のボタン
		new short[] { 35, 0, 4096 | 103, 0, 3 }, new short[] { 35, 1, 4096 | 103, 1, 3 },	// F1..F6 : sys_save[103..108] のボタン
		new short[] { 36, 0, 4096 | 104, 0, 3 }, new short[] { 36, 1, 4096 | 104, 1, 3 },
		new short[] { 37, 0, 4096 | 105, 0, 3 }, new short[] { 37, 1, 4096 | 105, 1, 3 },
		new short[] { 38, 0, 4096 | 106, 0, 3 }, new short[] { 38, 1, 4096 | 106, 1, 3 },
		new short[] { 39, 0, 4096 | 107, 0, 3 }, new short[] { 39, 1, 4096 | 107, 1, 3 },
		new short[] { 40, 0, 4096 | 108, 0, 3 }, new short[] { 40, 1, 4096 | 108, 1, 3 },
		new short[] { -1, 0, 0, 0, 0 },
	};
	// [icade_joy_data_idx の行][動作] : キービット (-2:ESCAPE -3:MENU)
	//   行 0..3:方向ボタン 4..10:sys_save[102..108] のボタン (決定, 戻る, メニュー, -, 道具 key16, -, ショップ key15)
	private long[][] icade_joy_tbl = new long[][] {
		new long[] { 1 }, new long[] { 64 }, new long[] { 8 }, new long[] { 128 },
		new long[] { _KEY_DIR_SELECT }, new long[] { -2 }, new long[] { -3 },
		new long[] { 0 }, new long[] { 1L << 16 }, new long[] { 0 }, new long[] { 1L << 15 },
	};
	/// <summary>
	/// One entry for each controller button number 0 to 11, the range that column 2 of
	/// icade_key_code_tbl uses for plain buttons. icade_key_code_tbl has two rows per key code,
	/// press (column 1 = 0) and release (1), and ends at the row whose key code is -1. A button
	/// value with 4096 set refers to sys_save[n], where n is the low bits, so Return and F1 to F6
	/// act as whichever buttons are saved in sys_save[102..108].
	/// </summary>
	private sbyte[] icade_joy_data_idx = new sbyte[12];
	private sbyte[] icade_joy_act_chk = new sbyte[12];
	private sbyte[] icade_joy_act = new sbyte[12];
	private string[] icade_opt_str;
	private string[] eng_icade_opt_str;
	private string[] icade_opt_btn_str;
	private string[] eng_icade_opt_btn_str;
	private bool icade_active;
	private int icade_btn_on_cnt;
	private long icade_joy_mem;
	private int icade_btn_num;
	private int icade_btn_num_trg = -1;
	private short icade_button_type_now = -1;
	private int icade_opt_chg_btn = -1;
	private int icade_opt_chg_num;
	private int icade_page_over;
	private int icade_page_over_x;
	private int icade_page_over_y;
	private int icade_cur_snd_ok = 1;
	private int icade_cur_loop_typ;
	private int icade_not_flip_flg;
	private int sys_key_flg;
	private int sys_key_wait;
	private int sys_key_clr_time;
	private int sys_move_key_timer;
	private int dim_key_flg;
	private int st_select_key;
	private long real_ana_key;
	private long real_ana_key_old;
	private long real_ana_key_trg;
	private long chk_real_ana_key;
	private long chk_real_ana_key_old;
	private long chk_real_ana_key_trg;
	private long reset_gpad_key;
	private long old_gpad_key;
	private long new_gpad_key;
	private long global_trg;
	private long global_joy;
	private string ama_key_str;
	private string ama_key_str_back;
	private string[] ama_key = new string[13];	// ゲームパッドのボタン名 (Android)

	// キーカーソルの格子 [x 0..9][y]
	private int[][] check_key_dim_tbl = check_key_dim_tbl_make();
	/// <summary>
	/// Builds ten columns of KEY_ALL_WORK_IDX cells and sets every cell to -1. The method is static
	/// and touches no instance state, but the field that uses it is an instance field, so each
	/// gameSystem gets its own grid.
	/// </summary>
	private static int[][] check_key_dim_tbl_make()
	{
		int[][] tbl = new int[10][];
		for (int i = 0; i < 10; i++)
		{
			tbl[i] = new int[KEY_ALL_WORK_IDX];
			for (int j = 0; j < KEY_ALL_WORK_IDX; j++)
			{
				tbl[i][j] = -1;
			}
		}
		return tbl;
	}
	private int check_key_dim_x;
	private int check_key_dim_y;
	private int check_key_dim_x_max;
	private int check_key_dim_y_max;
	private int check_key_dim_min_idx = -1;
	private int check_key_dim_min_x;
	private int check_key_dim_min_y;
	private int check_key_dim_sx;
	private int check_key_dim_sy;
	private int check_dim_key_csr_x;
	private int check_dim_key_csr_y;
	private int check_dim_key_csr_num = -1;
	private int check_dim_key_csr_num_chg_wait;
}
