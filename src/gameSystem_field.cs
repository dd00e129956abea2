using UnityEngine;

public partial class gameSystem
{
	// 1マス(60)の移動分割数 (マップ開始時に 4)
	public static short cel_move_cnt = 4;
	// ゲーム速度倍率
	public float ply_speed = 1f;

	// タッチの直前座標 (3本分, -1 で離れている) _2 はキャンバス座標
	private int[] old_mv_x = new int[3];
	private int[] old_mv_y = new int[3];
	private int[] old_mv_x2 = new int[3];
	private int[] old_mv_y2 = new int[3];
	private int last_mv_x;
	private int last_mv_y;
	private int last_mv_timer;

	// アナログ方向の角度幅 (4096で一周, 上下左右 4DIR と斜め 8DIR を交互に4つずつ)
	public const int E_DIR_4DIR = 512;
	public const int E_DIR_8DIR = 512;

	// プレイヤー移動
	public int player_move_flg;
	public int player_old_mov;
	public int cntPlayMoveStop;
	public int move_time_cnter;
	public int move_time_cnter_w;
	public int route_key_wait;
	public int warp_chk_flg;

	// イベント配置テーブル [マップ][項目][パラメータ]
	private short[][][] eve_field_map_tbl;
	// ぬるぬる移動の判定位置 [向き][行][x,y,向き] 行は x=-1 で終わる
	private short[][][] nuru_chk_tbl;
	private short[][][] nuru_chk_tbl_base;
	// 上半分だけ表示するエリア [フラグ, マップ, 色, 透明度, alpha_mode, 番号...]
	private short[][] top_half_area_tbl;

	// 脱出先の拡張テーブル [マップ, x, y, 復活地点]
	private short[][] map_escape_ex_tbl;
	private short[] map_escape_ex_idx_tbl;
	// ダメージ床のパターン [png][最小, 最大, レイヤー]
	private short[,] map_dmg_ptn_tbl;
	// マップパターンファイル名 [番号][種類]
	private string[][] map_ptn_file_tbl;

	// マップ画像の読み込み段階 (Glb.Def.IMG_MAP_SET_*)
	public int map_img_set_cnt;
	// 宝箱
	private int map_item_max_tbl_cnt;
	private int tbox_all_box_cnt;
	public static int gchr_tbox_flg;

	// ミニマップ
	public int mini_map_posi = -1;
	public int mini_map_posi_w = -1;
	private string[] mini_map_str;
	private string[] mini_map_str2;
	// マップ名
	private string[] map_str;
	private string[][] map_str_sub;
	// ワールド名
	private string[] world_map_name;

	/// <summary>
	/// スクリプト実行中(プレイヤー操作ロック)か
	/// </summary>
	bool Scr_lock_chk(GameLib app)
	{
		// TODO(issue 5)
		return false;
	}

	/// <summary>
	/// イベント起動チェック
	/// </summary>
	bool Scr_event_go_chk(GameLib app, short chr)
	{
		// TODO(issue 5)
		return false;
	}

	bool Scr_event_go_chk_sub(GameLib app, short chr, int mode)
	{
		// TODO(issue 5)
		return false;
	}

	/// <summary>
	/// 変数の計算チェック (H系コマンドの前)
	/// </summary>
	void hen_calc_chk(GameLib app, int idx)
	{
		// TODO(issue 5)
	}

	/// <summary>
	/// 経路移動の初期化
	/// </summary>
	public int route_ctrl_init(int mode)
	{
		// TODO(issue 5)
		return 0;
	}

	public void route_ctrl_exec()
	{
		// TODO(issue 5)
	}

	/// <summary>
	/// 次の移動位置
	/// </summary>
	public Pnt.Point2D next_map_posi_ctrl(int x, int y)
	{
		// TODO(issue 5)
		return new Pnt.Point2D(-1, -1);
	}

	public Pnt.Point2D next_map_posi_get(int x, int y, int tx, int ty, int talk_id)
	{
		// TODO(issue 5)
		return new Pnt.Point2D(-1, -1);
	}

	public void next_map_old_set(int x, int y)
	{
		// TODO(issue 5)
	}

	public void next_map_posi_set_old(int x, int y)
	{
		// TODO(issue 5)
	}

	/// <summary>
	/// 簡易マップ移動チェック 0:移動できない
	/// </summary>
	public int easy_map_chk(int x, int y, int add_x, int add_y)
	{
		// TODO(issue 5)
		return 1;
	}

	void map_emy_tbl_get(GameLib app, int fld, int pla)
	{
		// TODO(issue 5)
	}

	void map_ex_ptn_tbl_get(GameLib app, int fld, int idx)
	{
		// TODO(issue 5)
	}

	/// <summary>
	/// ワールドの乗り物
	/// </summary>
	void world_ride_pos_set(GameLib app, int ride, int type, int data)
	{
		// TODO(issue 5)
	}

	short world_ride_pos_get(GameLib app, int ride, int type)
	{
		// TODO(issue 5)
		return 0;
	}

	void world_flg_ride_map_set(GameLib app, int ride, int data)
	{
		// TODO(issue 5)
	}

	int world_flg_ride_map_get(GameLib app, int ride)
	{
		// TODO(issue 5)
		return 0;
	}

	void world_data_init(GameLib app)
	{
		// TODO(issue 5)
	}

	/// <summary>
	/// ワールドマップの地点
	/// </summary>
	int world_point_get(GameLib app, int world, int point, int type)
	{
		// TODO(issue 5)
		return 0;
	}

	int world_point_draw_chk(GameLib app, int world, int point, int sel)
	{
		// TODO(issue 5)
		return 0;
	}

	void world_point_list_set(GameLib app)
	{
		// TODO(issue 5)
	}

	/// <summary>
	/// マップ番号の属するワールド (-1 で現在のマップ)
	/// </summary>
	int get_now_world_sub(GameLib app, int map_no)
	{
		// TODO(issue 5)
		return 0;
	}
}
