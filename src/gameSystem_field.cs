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
	// 角をすべる位置は持たない (どの向きも今の位置だけを調べて終わる)
	private short[][][] nuru_chk_tbl;
	private short[][][] nuru_chk_tbl_base = { new short[][]{ new short[]{ 0, 0, 0 }, new short[]{ 0, 0, 0 }, new short[]{ 0, 0, 0 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 1 }, new short[]{ 0, 0, 1 }, new short[]{ 0, 0, 1 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 2 }, new short[]{ 0, 0, 2 }, new short[]{ 0, 0, 2 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 3 }, new short[]{ 0, 0, 3 }, new short[]{ 0, 0, 3 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 4 }, new short[]{ 0, 0, 4 }, new short[]{ 0, 0, 4 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 5 }, new short[]{ 0, 0, 5 }, new short[]{ 0, 0, 5 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 6 }, new short[]{ 0, 0, 6 }, new short[]{ 0, 0, 6 }, new short[]{ -1, -1, 0 } }, new short[][]{ new short[]{ 0, 0, 7 }, new short[]{ 0, 0, 7 }, new short[]{ 0, 0, 7 }, new short[]{ -1, -1, 0 } } };
	// 上半分だけ表示するエリア [フラグ, マップ, 色, 透明度, alpha_mode, 番号...]
	private short[][] top_half_area_tbl = { };

	// 脱出先の拡張テーブル [マップ, x, y, 復活地点]
	private short[][] map_escape_ex_tbl;
	private short[] map_escape_ex_idx_tbl;
	// ダメージ床のパターン [png][最小, 最大, レイヤー]
	private short[,] map_dmg_ptn_tbl = { { -1, -1, 0 }, { -1, -1, 0 }, { -1, -1, 0 }, { -1, -1, 0 }, { -1, -1, 0 }, { -1, -1, 0 } };
	// マップパターンファイル名 [番号][種類]
	// 種類 0 配置, 1 ギミック, 2 エンカウント, 3 スクロール停止, 4 ワープ, 7 高さ (5, 6 は使わない)
	private string[][] map_ptn_file_tbl = {
		new string[]{ "m002_0", "", "", "m002_3", "m002_4", "", "", "m002_7" },	// 0 ワールドマップ (升目は使わない: 草原のものを置く)
		new string[]{ "m002_0", "", "m002_2", "m002_3", "m002_4", "", "", "m002_7" },	// 2 草原
		new string[]{ "m009_0", "", "", "m009_3", "m009_4", "", "", "m009_7" },	// 9 はじまりの町
	};

	// マップ画像の読み込み段階 (Glb.Def.IMG_MAP_SET_*)
	public int map_img_set_cnt;
	// 宝箱
	private int map_item_max_tbl_cnt;
	private int tbox_all_box_cnt;
	public static int gchr_tbox_flg;

	// ミニマップ
	public int mini_map_posi = -1;
	public int mini_map_posi_w = -1;
	private string[] mini_map_str = { "はじまりの町", "草原" };	// world_map_data_tbl の行ごと
	private string[] mini_map_str2;
	// マップ名
	private string[] map_str = { "", "", "草原", "", "", "", "", "", "", "はじまりの町" };
	private string[][] map_str_sub = { null, null, new string[]{ "" }, null, null, null, null, null, null, new string[]{ "" } };
	// ワールド名
	private string[] world_map_name = { "ワールドマップ" };

	// 経路移動 (30 ドット単位の升目)
	// route_x/route_y はスタートの次の升からゴールまでの升目, route_idx は次に目指す升
	private int[] route_x = new int[4096];
	private int[] route_y = new int[4096];
	private int route_cnt;
	private int route_idx;
	private int route_old_x = -1;
	private int route_old_y = -1;
	private int[] route_from;
	private int[] route_que;

	// 乗り物 2 の位置 (0 と 1 は scr_hensu[414..415] / [405..406])
	// 乗り物の向きは scr_flg[39] / [40] / [31]

	/// <summary>
	/// スクリプト実行中(プレイヤー操作ロック)か
	/// scr_hensu[251] はイベント要求 (1 会話・操作, 3 マップ開始, 4 NPC); スクリプトが 0 に戻すまでロック
	/// </summary>
	bool Scr_lock_chk(GameLib app)
	{
		return app.scr_hensu[251] != 0;
	}

	/// <summary>
	/// イベント起動チェック
	/// </summary>
	bool Scr_event_go_chk(GameLib app, short chr)
	{
		return Scr_event_go_chk_sub(app, chr, 0);
	}

	/// <summary>
	/// chr のイベント行をイベントテーブル (scr_hensu[266] のラベル位置) から探し, あれば起動する。
	/// 行の形: 0xff, 種類(→scr_hensu[254]), メッセージのラベル参照 2 バイト (0xfc+上位, 下位),
	/// 条件 (0xed キャラ番号... , 0xf0-0xfb フラグ・変数, 0xec パラメータ ...), 最後の行の後に 0xfe。
	/// mode 1 は歩いて触れた時 (scr_hensu[264] に 2 を入れる)。
	/// </summary>
	bool Scr_event_go_chk_sub(GameLib app, short chr, int mode)
	{
		int line;
		if (chr < 0 || Scr_lock_chk(app) || app.scr_hensu[266] == 0) {
			return false;
		}
		app.scr_hensu[261] = chr;
		line = scr_action_chk_sub(app, app.scr_hensu[266], tbl_make_base[2], 0, 1);
		if (line < 0) {
			app.scr_hensu[261] = -1;
			return false;
		}
		if (mode == 1) {
			app.scr_hensu[264] = 2;
		}
		app.scr_hensu[254] = 0;
		app.eve_chr_num = chr;
		app.scr_hensu[251] = 1;
		route_ctrl_init(1);
		return true;
	}

	/// <summary>
	/// 変数の計算チェック (H系コマンドの前)
	/// 場所・向きの変数は今のキャラクターの値に合わせてから比べる
	/// </summary>
	void hen_calc_chk(GameLib app, int idx)
	{
		switch (idx) {
		case 455:
			app.scr_hensu[455] = app.gchr_x[app.plyIdx];
			break;
		case 456:
			app.scr_hensu[456] = app.gchr_y[app.plyIdx];
			break;
		case 404:
			app.scr_hensu[404] = app.gchr_muki[app.plyIdx];
			break;
		}
	}

	/// <summary>
	/// 経路移動の初期化
	/// mode 0,1: 経路を消す (1 はキー待ちも消す)  mode 3: 経路があったか返してから消す
	/// </summary>
	public int route_ctrl_init(int mode)
	{
		int ret = 0;
		if (mode == 3) {
			ret = (route_cnt > 0 && route_idx < route_cnt) ? 1 : 0;
		}
		if (mode == 1) {
			route_key_wait = 0;
		}
		route_cnt = 0;
		route_idx = 0;
		return ret;
	}

	/// <summary>
	/// 経路移動の毎フレーム処理 (フィールドで操作できる時)
	/// </summary>
	public void route_ctrl_exec()
	{
		GameLib app = gameLibWork;
		if (route_key_wait > 0) {
			route_key_wait--;
		}
		// ゴールに着いた経路は消す
		if (route_cnt > 0 && route_idx >= route_cnt &&
			app.gchr_x[app.plyIdx] == route_x[route_cnt - 1] * 30 && app.gchr_y[app.plyIdx] == route_y[route_cnt - 1] * 30) {
			route_cnt = route_idx = 0;
		}
	}

	/// <summary>
	/// 次の移動位置 (ドット) 今の升から同じ向きに続く経路の最後の升, 無ければ -1
	/// </summary>
	public Pnt.Point2D next_map_posi_ctrl(int x, int y)
	{
		int cx = x / 30;
		int cy = y / 30;
		int i, dx, dy;
		while (route_idx < route_cnt && route_x[route_idx] == cx && route_y[route_idx] == cy) {
			route_idx++;
		}
		if (route_idx >= route_cnt) {
			return new Pnt.Point2D(-1, -1);
		}
		dx = route_x[route_idx] - cx;
		dy = route_y[route_idx] - cy;
		// 隣の升でなければ (経路から外れた) その升へ
		if (dx * dx + dy * dy != 1) {
			return new Pnt.Point2D(route_x[route_idx] * 30, route_y[route_idx] * 30);
		}
		i = route_idx;
		while (i + 1 < route_cnt && route_x[i + 1] - route_x[i] == dx && route_y[i + 1] - route_y[i] == dy) {
			i++;
		}
		return new Pnt.Point2D(route_x[i] * 30, route_y[i] * 30);
	}

	/// <summary>
	/// 経路探索 (幅優先, 30 ドットの升) (x,y) から (tx,ty) の 60 ドットの升へ。
	/// talk_id 0..999 (キャラ・宝箱) はその隣へ行き, 符号を反転して返す (目的地マーカーを出さない)。
	/// 9999 (通れない升) や行けない時は -1。
	/// </summary>
	public Pnt.Point2D next_map_posi_get(int x, int y, int tx, int ty, int talk_id)
	{
		GameLib app = gameLibWork;
		int w = app.map_size_x * 2;
		int h = app.map_size_y * 2;
		int sx, sy, gx, gy, i, n, cx, cy, nx, ny, que_st, que_ed, goal;
		int[] vx = { 0, 1, 0, -1 };
		int[] vy = { -1, 0, 1, 0 };
		bool near = (talk_id >= 0 && talk_id < 1000);

		route_cnt = route_idx = 0;
		if (talk_id == 9999 || tx < 0 || ty < 0 || w <= 0 || h <= 0) {
			return new Pnt.Point2D(-1, -1);
		}
		if (route_old_x != -1) {
			x = route_old_x;
			y = route_old_y;
		}
		sx = x / 30;
		sy = y / 30;
		gx = tx / 30;
		gy = ty / 30;
		if (route_from == null || route_from.Length < w * h) {
			route_from = new int[w * h];
			route_que = new int[w * h];
		}
		for (i = 0; i < w * h; i++) {
			route_from[i] = -2;
		}
		if (sx < 0 || sy < 0 || sx >= w || sy >= h) {
			return new Pnt.Point2D(-1, -1);
		}
		que_st = que_ed = 0;
		route_from[sy * w + sx] = -1;
		route_que[que_ed++] = sy * w + sx;
		goal = -1;
		while (que_st < que_ed) {
			n = route_que[que_st++];
			cx = n % w;
			cy = n / w;
			if (near) {
				// 60 ドット隣 (上下左右) に立てばよい
				if ((cx == gx && (cy == gy - 2 || cy == gy + 2)) || (cy == gy && (cx == gx - 2 || cx == gx + 2))) {
					goal = n;
					break;
				}
			} else if (cx == gx && cy == gy) {
				goal = n;
				break;
			}
			for (i = 0; i < 4; i++) {
				nx = cx + vx[i];
				ny = cy + vy[i];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h || route_from[ny * w + nx] != -2) {
					continue;
				}
				if (easy_map_chk(cx * 30, cy * 30, vx[i], vy[i]) == 0) {
					continue;
				}
				route_from[ny * w + nx] = n;
				route_que[que_ed++] = ny * w + nx;
			}
		}
		if (goal == -1) {
			return new Pnt.Point2D(-1, -1);
		}
		// ゴールからたどって升を並べる (スタートの升は入れない)
		n = goal;
		i = 0;
		while (route_from[n] != -1) {
			i++;
			n = route_from[n];
		}
		if (i > route_x.Length) {
			return new Pnt.Point2D(-1, -1);
		}
		route_cnt = i;
		n = goal;
		while (route_from[n] != -1) {
			i--;
			route_x[i] = n % w;
			route_y[i] = n / w;
			n = route_from[n];
		}
		cx = goal % w * 30;
		cy = goal / w * 30;
		if (near) {
			return new Pnt.Point2D(-cx, -cy);
		}
		return new Pnt.Point2D(cx, cy);
	}

	/// <summary>
	/// 別マップへのワープ要求 (scr_hensu[257] 6: %t, スクリプト 0x21, ワールドマップ) を受けてマップを読み直す。
	/// worpMap はマップ番号 << 2 + 侵入箇所 (scr_hensu[460], [461])。イベントが終わり, フェードアウトが済んでから
	/// phase 11 へ。主人公は gchr_Chara で worpFlg の間 worpPosX/Y (-1 ならスクリプトの位置) に置かれる。
	/// </summary>
	void worp_map_chg_chk(GameLib app)
	{
		if (app.scr_hensu[257] != 6 || Scr_lock_chk(app) || app.scr_msg_wait != 0 || app.efe_wait_pha == 1) {
			return;
		}
		app.scr_hensu[257] = 0;
		app.scr_hensu[460] = (short)(app.worpMap >> 2);
		app.scr_hensu[461] = (short)(app.worpMap & 3);
		route_ctrl_init(1);
		app.gamPha = 11;
	}

	/// <summary>
	/// 経路探索のスタート位置 (ドット) を覚える
	/// </summary>
	public void next_map_old_set(int x, int y)
	{
		route_old_x = x / 30 * 30;
		route_old_y = y / 30 * 30;
	}

	/// <summary>
	/// 今いる升 (30 ドット単位) まで経路を進める
	/// </summary>
	public void next_map_posi_set_old(int x, int y)
	{
		int i;
		for (i = route_idx; i < route_cnt; i++) {
			if (route_x[i] == x && route_y[i] == y) {
				route_idx = i + 1;
				break;
			}
		}
		route_old_x = x * 30;
		route_old_y = y * 30;
	}

	/// <summary>
	/// 簡易マップ移動チェック 0:移動できない
	/// (x,y) ドットにいる主人公 (60x60) が (add_x,add_y) 升 (30 ドット) 動いた先の 60 ドットの升が
	/// 壁 (atrWlk[1] 以上) か他のキャラ (0x2000) なら 0
	/// </summary>
	public int easy_map_chk(int x, int y, int add_x, int add_y)
	{
		GameLib app = gameLibWork;
		int nx = x + add_x * 30;
		int ny = y + add_y * 30;
		int mx, my;
		for (mx = nx / 60; mx <= (nx + 59) / 60; mx++) {
			for (my = ny / 60; my <= (ny + 59) / 60; my++) {
				if (nx < 0 || ny < 0 || map_hit_get(app, app.plyIdx, mx, my, 0) >= app.atrWlk[1]) {
					return 0;
				}
				// 今立っている升のキャラ判定は自分のもの
				if ((app.map_data[mx][my] & 0x2000) != 0 &&
					(mx < x / 60 || mx > (x + 59) / 60 || my < y / 60 || my > (y + 59) / 60)) {
					return 0;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// エンカウント範囲 (map_ptn_file_tbl の種類 2)
	/// ファイル: byte0 幅, byte1 高さ (60 ドットの升), 続いて升ごとに 1 バイトのモンスターグループ番号
	/// (map_monster_group_tbl の行, 0xff は出ない)。ファイル名が空ならエンカウント無し。
	/// </summary>
	void map_emy_tbl_get(GameLib app, int fld, int pla)
	{
		int tbl_idx = gctrl_map_idx_get(app, fld, pla);
		int i, j, w, h;
		for (i = 0; i < 256; i++) {
			for (j = 0; j < 256; j++) {
				app.map_emy_data[i][j] = -1;
			}
		}
		app.map_emy_flg = 0;
		app.map_emy_data_x_st = app.map_emy_data_y_st = 0;
		app.map_emy_data_x_ed = app.map_emy_data_y_ed = -1;
		if (map_ptn_file_tbl[tbl_idx][2].Length == 0 || map_data_read(app, 2, tbl_idx, app.any_buff) <= 0) {
			return;
		}
		w = app.any_buff[0] & 0xff;
		h = app.any_buff[1] & 0xff;
		app.map_emy_data_x_ed = w - 1;
		app.map_emy_data_y_ed = h - 1;
		for (j = 0; j < h; j++) {
			for (i = 0; i < w; i++) {
				app.map_emy_data[i][j] = app.any_buff[2 + j * w + i];
				if (app.map_emy_data[i][j] >= 0) {
					app.map_emy_flg = 1;
				}
			}
		}
	}

	/// <summary>
	/// ギミック層 (map_ptn_file_tbl の種類 1)
	/// ファイル: 種類 0 と同じ形 (byte0 幅, byte2 高さ, byte4 から升ごとに u16 LE のパーツ番号, 0xffff は無し)。
	/// ファイル名が空なら全部無し (-1)。
	/// </summary>
	void map_ex_ptn_tbl_get(GameLib app, int fld, int idx)
	{
		int tbl_idx = gctrl_map_idx_get(app, fld, idx);
		int i, j, w, h, d_adr, no;
		for (i = 0; i < 256; i++) {
			for (j = 0; j < 256; j++) {
				app.map_ex_data[i][j] = -1;
				app.map_ex_data_hit[i][j] = 0;
			}
		}
		if (map_ptn_file_tbl[tbl_idx][1].Length == 0 || map_data_read(app, 1, tbl_idx, app.any_buff) <= 0) {
			return;
		}
		w = app.any_buff[0] & 0xff;
		h = app.any_buff[2] & 0xff;
		d_adr = 4;
		for (j = 0; j < h; j++) {
			for (i = 0; i < w; i++) {
				no = (app.any_buff[d_adr + 1] & 0xff) << 8 | (app.any_buff[d_adr] & 0xff);
				if (no != 0xffff && no < 1500) {
					app.map_ex_data[i][j] = (short)no;
					app.map_ex_data_hit[i][j] = app.chgWlk[no];
				}
				d_adr += 2;
			}
		}
	}

	/// <summary>
	/// ワールドの乗り物 ride 0 船 1 飛行船 2 三つ目, type 0 x 1 y 2 向き
	/// </summary>
	void world_ride_pos_set(GameLib app, int ride, int type, int data)
	{
		int[][] pos_tbl = { new int[] { 414, 415 }, new int[] { 405, 406 }, new int[] { 416, 417 } };
		int[] muki_tbl = { 39, 40, 31 };
		if (type < 2) {
			app.scr_hensu[pos_tbl[ride][type]] = (short)data;
		} else {
			app.scr_flg[muki_tbl[ride]] = (sbyte)data;
		}
	}

	short world_ride_pos_get(GameLib app, int ride, int type)
	{
		int[][] pos_tbl = { new int[] { 414, 415 }, new int[] { 405, 406 }, new int[] { 416, 417 } };
		int[] muki_tbl = { 39, 40, 31 };
		if (type < 2) {
			return app.scr_hensu[pos_tbl[ride][type]];
		}
		return app.scr_flg[muki_tbl[ride]];
	}

	/// <summary>
	/// 乗り物がこのマップにあるか ride 1 船 (flg 54) 2 飛行船 (58) 3 三つ目 (65)
	/// </summary>
	void world_flg_ride_map_set(GameLib app, int ride, int data)
	{
		int[] flg_tbl = { 0, 54, 58, 65 };
		app.scr_flg[flg_tbl[ride]] = (sbyte)data;
	}

	int world_flg_ride_map_get(GameLib app, int ride)
	{
		int[] flg_tbl = { 0, 54, 58, 65 };
		return app.scr_flg[flg_tbl[ride]];
	}

	/// <summary>
	/// ワールドマップに入った時: 今のマップのページを開き, 地点の一覧を作る
	/// </summary>
	void world_data_init(GameLib app)
	{
		app.genFlg = (sbyte)get_now_world_sub(app, -1);
		image_ptn_set_name_png(app, "set", 1, null, -1, 26 + app.genFlg, 120);
		world_point_list_set(app);
		app.selUse = 0;
		world_obj_init(app, app.genFlg);
	}

	/// <summary>
	/// ワールドマップの地点  world_point_tbl2[ワールド][地点] = { x, y, 向き表示(-1 無し), 行き先マップ (map<<2|pla),
	/// 出現フラグ (-1 いつも), 行き先一覧 world_point_tbl_sub の行 (-1 無し) }   type はその列
	/// </summary>
	int world_point_get(GameLib app, int world, int point, int type)
	{
		return world_point_tbl2[world][point][type];
	}

	/// <summary>
	/// 地点 (sel -1) または行き先一覧の sel 番目が選べるか  world_point_tbl_sub[行] = { マップ, フラグ, マップ, フラグ ... }
	/// </summary>
	int world_point_draw_chk(GameLib app, int world, int point, int sel)
	{
		int flg;
		int sub;
		if (sel < 0) {
			flg = world_point_tbl2[world][point][4];
		} else {
			sub = world_point_tbl2[world][point][5];
			if (sub < 0 || sel * 2 + 1 >= world_point_tbl_sub[sub].Length) {
				return 0;
			}
			flg = world_point_tbl_sub[sub][sel * 2 + 1];
		}
		if (flg >= 0 && app.scr_flg[flg] == 0) {
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// 今のページ (genFlg) で出ている地点を shop_item_list に並べる
	/// </summary>
	void world_point_list_set(GameLib app)
	{
		int i;
		app.have_item_list_max2 = 0;
		for (i = 0; i < world_point_tbl2[app.genFlg].Length; i++) {
			if (world_point_draw_chk(app, app.genFlg, i, -1) != 0) {
				app.shop_item_list[app.have_item_list_max2++] = (short)i;
			}
		}
	}

	/// <summary>
	/// マップ番号の属するワールド (-1 で現在のマップ: world_map_data_tbl[scr_hensu[420],0])
	/// 行き先がそのマップの地点があるページ, 無ければ 0
	/// </summary>
	int get_now_world_sub(GameLib app, int map_no)
	{
		int i, j;
		if (map_no == -1) {
			if (app.scr_hensu[420] == -1) {
				return 0;
			}
			map_no = world_map_data_tbl[app.scr_hensu[420], 0];
		}
		for (i = 0; i < world_point_tbl2.Length; i++) {
			for (j = 0; j < world_point_tbl2[i].Length; j++) {
				if ((world_point_tbl2[i][j][3] >> 2) == map_no) {
					return i;
				}
			}
		}
		return 0;
	}
}
