using UnityEngine;
using System;
using System.Collections.Generic;

/** 描画系 (2D/3D、カメラ、エフェクト) の不足分.
 */
public partial class gameSystem
{
	//-------------------------
	// 2D リクエスト

	int req_cnt;						// 今フレームの 2D リクエスト数 (req_vert/req_uv/req_col の添字)
	int g3d_req_cnt;					// 今フレームの 3D リクエスト数 (renderQueue)
	Color req_col2;						// setColor で決まる現在の描画色
	float pofs;							// UV の内側オフセット (テクセル)
	float draw_pofs;					// 描画位置の補正
	float draw_ofx;						// 描画オフセット X (set_draw_ofs)
	float draw_ofy;						// 描画オフセット Y
	int clip_x;							// クリップ矩形
	int clip_y;
	int clip_w;
	int clip_h;
	bool clip_enable_flg;				// クリップ有効
	int draw_pos_bai_flg;				// 座標を 2 倍して描く
	int draw_cut_bai_flg;				// 切り出し矩形を 2 倍して描く
	int back_draw_cnt;					// 背景再描画の残りフレーム

	/// <summary>
	/// req_vcnt of a quad request and of a triangle request (see fillRect and fillTriangle).
	/// </summary>
	const int QUAD_VERT_NUM = 4;
	const int TRIANGLE_VERT_NUM = 3;

	//-------------------------
	// カメラ・レイヤー

	GameObject gcam;					// 今のレイヤーのカメラ (gcam_tbl[cam_layer])
	GameObject gobj2d;					// 今のレイヤーのメッシュ (gobj2d_tbl[cam_layer])
	int cam_layer;						// 今のレイヤー番号 (1..7)
	int end_cam_layer;					// 最後に使ったレイヤー (req_end)
	float view_scale;					// 表示領域の拡大率
	float view_x;						// 表示領域の左下 (ピクセル)
	float view_y;
	int disp_width;						// 表示領域の大きさ (レイアウト座標)
	int disp_height;
	int disp_size_ofs;					// 横長画面の左右の余白
	int screen_rotate;					// 0:通常 1:180°回転
	int not_render_flg;					// 1:このフレームは描画しない (not_flip_cnt_ctrl)
	/// <summary>
	/// Canvas transform of the touch area: no scaling, no rotation.
	/// </summary>
	float canvas_scale = 1f;
	float canvas_rotate = 0f;
	int sys_width;						// 端末の画面の大きさ (ピクセル)
	int sys_height;
	Dictionary<long, int> mtl_dict;		// マテリアル番号の辞書 (makeMaterial)
	int mtl_idx;						// 次に使うマテリアル番号

	// 3D カメラ
	Vector3 _cam;						// カメラ位置
	Quaternion _rot;					// カメラ向き
	float field_of_view;				// 視野角
	bool cam_shake_flg;					// 強い揺れ
	int cam_shake_time;					// 強い揺れの経過フレーム
	int cam_shake_time2;				// 弱い揺れの残りフレーム
	int cam_shake_set_id;				// 揺れを要求した技 (-1:なし)

	// ズーム
	int zoom_normal_flg;				// 1:ズーム中と同じ範囲で描く
	int zoom_up_down_flg_old;
	int zoom_up_flg;
	int zoom_down_flg;
	int chr_draw_scale_half_flg;		// 1:キャラを 50% 2:30% で描く

	//-------------------------
	// フォント

	int font_render_flg;				// 1:フォントに文字が既にある (文字ごとの要求不要)
	int font_reset_flg;
	int text_font_start_flg;			// 1:フォント読み込み済み
	int tex_font_st;
	int tex_font_ed;
	Dictionary<int, string> dynamic_font_tex_dict;

	//-------------------------
	// 通知・画像管理

	int n_icon_x;						// 通知アイコンの位置
	int n_icon_w;						// 通知アイコンの幅
	ImgCtrl[] imgCtrl = new ImgCtrl[10];	// 画面表示管理 (reqImgCtrl)
	int screen_shot_timer;
	int screen_shot_timer2;

	//-------------------------
	// 3D モデル

	public GameObject[] gobj3d_tbl = new GameObject[500];		// モデル番号ごとの読み込み済みモデル
	/// <summary>
	/// Name of the model read into each slot; "\0" marks an empty slot, as btl_fbx_tex_release
	/// writes it.
	/// </summary>
	public string[] keep_read_fbx_name = new_fbx_name_tbl(500);

	static string[] new_fbx_name_tbl(int n)
	{
		string[] tbl = new string[n];
		for (int i = 0; i < n; i++) {
			tbl[i] = "\0";
		}
		return tbl;
	}

	//-------------------------
	// エフェクト

	/// <summary>
	/// Per-slot state of the effect buffer, 200 slots like SHARED_DATA.efe_buff_data_x (efe_req).
	/// </summary>
	sbyte[] efe_buff_data_mode = new sbyte[200];
	sbyte[] efe_buff_data_act_mode = new sbyte[200];
	short[] efe_buff_data_mk_wait = new short[200];
	float[] efe_buff_data_size = new float[200];
	Vector3[] efe_buff_hatudou_pos = new Vector3[200];
	Vector3[] efe_buff_target_pos = new Vector3[200];
	int req_efe_idx2;					// 継続中の技エフェクト数
	public float req_efe_delay;			// 次のエフェクトの発生の遅れ (秒, ParticleScript2 が読む)
	float req_efe_size;
	string efe_2d_name = string.Empty;
	int efe_2d_name_idx;
	int kumo_stop;
	short[][] mov_efe_tbl;				// {エフェクト番号, 種類, ...} (データ未設定)

	//-------------------------
	// 数学

	const float PI = 3.14159265358979f;
	/// <summary>
	/// Fixed point with 4096 as 1.0 (fix_mul), and pi in it: 3.14159 * 4096 = 12867, as _atan2
	/// uses.
	/// </summary>
	const int BFIXED = 4096;
	const int search_fixpi = 12867;
	/// <summary>
	/// sin of 0..90 degrees with 65536 as 1.0 (sin_get/cos_get callers divide by 65536).
	/// </summary>
	int[] sin90_tbl = make_sin90_tbl();

	static int[] make_sin90_tbl()
	{
		int[] tbl = new int[91];
		for (int i = 0; i <= 90; i++) {
			tbl[i] = (int)Math.Round(Math.Sin(i * Math.PI / 180.0) * 65536.0);
		}
		return tbl;
	}

	//-------------------------
	// 画像番号

	/// <summary>
	/// Image slots. The companion busts sit in 52 + 0..2 (menu_mbup_img_set), the
	/// farm menu loads its frame into 48 (menu_farm_init).
	/// </summary>
	const int D3_OTOMON_IMG1 = 52;
	const int SYS_WIN_S_046 = 52 + 2;
	const int D2_AREA_BG_BODY = 48;
	const int SCREEN_TOP = 0;				// 画面上端 (レイアウト座標)

	enum SYSIMG {
		MENU_BK = 8,						// メニュー背景 (番号は資料なし)
	}

	/// <summary>
	/// Pattern numbers of the window parts; each name carries its number.
	/// </summary>
	static class ptnNo {
		public const int PTN015 = 15;
		public const int PTN016 = 16;
		public const int PTN022 = 22;
		public const int PTN023 = 23;
		public const int PTN037 = 37;
		public const int PTN038 = 38;
		public const int PTN039 = 39;
		public const int PTN040 = 40;
		public const int PTN041 = 41;
		public const int PTN042 = 42;
		public const int PTN123 = 123;
		public const int PTN124 = 124;
		public const int PTN126 = 126;
		public const int PTN127 = 127;
		public const int PTN128 = 128;
		public const int PTN129 = 129;
		public const int PTN130 = 130;
		public const int PTN131 = 131;
		public const int PTN146 = 146;
		public const int PTN148 = 148;
		public const int PTN149 = 149;
		public const int PTN150 = 150;
		public const int PTN151 = 151;
		public const int PTN153 = 153;
		public const int PTN154 = 154;
		public const int PTN155 = 155;
		public const int PTN156 = 156;
		public const int PTN157 = 157;
		public const int PTN158 = 158;
		public const int PTN176 = 176;
		public const int PTN179 = 179;
		public const int PTN180 = 180;
		public const int PTN185 = 185;
		public const int PTN186 = 186;
		public const int PTN187 = 187;
		public const int PTN188 = 188;
		public const int PTN189 = 189;
		public const int PTN190 = 190;
		public const int PTN191 = 191;
		public const int PTN192 = 192;
		public const int PTN193 = 193;
		public const int PTN194 = 194;
		public const int PTN196 = 196;
		public const int PTN197 = 197;
		public const int PTN206 = 206;
		public const int PTN207 = 207;
		public const int PTN208 = 208;
		public const int PTN209 = 209;
		public const int PTN210 = 210;
		public const int PTN214 = 214;
		public const int PTN215 = 215;
		public const int PTN216 = 216;
		public const int PTN223 = 223;
		public const int PTN224 = 224;
		public const int PTN231 = 231;
		public const int PTN232 = 232;
		public const int PTN233 = 233;
		public const int PTN234 = 234;
		public const int PTN235 = 235;
		public const int PTN236 = 236;
		public const int PTN237 = 237;
		public const int PTN238 = 238;
		public const int PTN239 = 239;
		public const int PTN240 = 240;
		public const int PTN241 = 241;
		public const int PTN244 = 244;
		public const int PTN245 = 245;
		public const int PTN246 = 246;
		public const int PTN247 = 247;
		public const int PTN248 = 248;
		public const int PTN249 = 249;
		public const int PTN250 = 250;
		public const int PTN251 = 251;
		public const int PTN257 = 257;
		public const int PTN258 = 258;
		public const int PTN259 = 259;
		public const int PTN267 = 267;
		public const int PTN268 = 268;
		public const int PTN269 = 269;
		public const int PTN270 = 270;
		public const int PTN271 = 271;
		public const int PTN272 = 272;
		public const int PTN273 = 273;
		public const int PTN274 = 274;
		public const int PTN279 = 279;
		public const int PTN280 = 280;
		public const int PTN281 = 281;
		public const int PTN283 = 283;
		public const int PTN287 = 287;
		public const int PTN288 = 288;
		public const int PTN291 = 291;
		public const int PTN306 = 306;
		public const int PTN312 = 312;
		public const int PTN316 = 316;
		public const int PTN317 = 317;
		public const int PTN322 = 322;
		public const int PTN323 = 323;
		public const int PTN333 = 333;
		public const int PTN334 = 334;
		public const int PTN357 = 357;
		public const int PTN358 = 358;
		public const int PTN359 = 359;
		public const int PTN360 = 360;
		public const int PTN361 = 361;
		public const int PTN362 = 362;
		public const int PTN363 = 363;
		public const int PTN364 = 364;
		public const int PTN369 = 369;
		public const int PTN370 = 370;
		public const int PTN371 = 371;
		public const int PTN377 = 377;
		public const int PTN384 = 384;
		public const int PTN386 = 386;
		public const int PTN400 = 400;
		public const int PTN408 = 408;
	}

	//-------------------------
	// 画像の切り出しテーブル (データ未設定)

	short[] sys10_ptn = ptn_grid(25, 32, 32);
	short[] kumo03_ptn = ptn_grid(1, 32, 32);
	short[] st_bup00_ptn;
	short[] st_bup01_ptn;
	short[] st_bup02_ptn;
	short[] st_bup03_ptn;
	short[] st_bup08_ptn;
	short[] st_mbup00_ptn;
	short[] st_mbup01_ptn;
	short[] st_mbup02_ptn;
	short[] st_mbup03_ptn;
	short[] st_mbup04_ptn;
	short[] st_mbup05_ptn;
	short[] st_mbup06_ptn;
	short[] st_mbup07_ptn;
	short[] st_mbup08_ptn;
	short[] st_mbup09_ptn;
	short[] st_mbup10_ptn;
	short[] st_mbup11_ptn;
	short[] st_mbup12_ptn;
	short[] st_mbup13_ptn;
	short[] st_mbup14_ptn;
	short[] st_mbup15_ptn;
	short[] st_mbup16_ptn;
	short[] st_mbup17_ptn;
	short[] st_mbup18_ptn;
	short[] st_mbup19_ptn;
	short[] st_mbup20_ptn;
	short[] st_mbup21_ptn;
	short[] st_mbup22_ptn;
	short[] st_mbup23_ptn;
	short[] st_mbup24_ptn;
	short[] st_mbup25_ptn;
	short[] st_mbup26_ptn;
	short[] st_mbup27_ptn;
	short[] st_mbup28_ptn;
	short[] st_mbup29_ptn;
	short[] st_mbup30_ptn;
	short[] st_mbup31_ptn;
	short[] st_mbup32_ptn;
	short[] st_mbup33_ptn;
	short[] st_mbup34_ptn;
	short[] st_mbup35_ptn;
	short[] st_mbup36_ptn;
	short[] st_mbup37_ptn;

	//-------------------------
	// タイトル・ロゴ・雲 (データ未設定)

	int[] image_file_size = { 150, 150, 150, 150, 200, 200 };			// 画像ごとに {通常, 大} のサイズ
	int[] logo_pha_chg;					// ロゴごとの次のフェーズ
	int[] logo_cnt_tim;					// ロゴごとのモデル読み込みフレーム
	int[] title_bg_spd_tbl = { 32767, 65535, 98302 };				// タイトル背景の速度 (3 種)
	int[] title_bg_y_tbl = { 40, 90, 140, 190 };				// タイトル背景の Y (4 種)
	int[] rainbow_col_tbl = { 0xff0000, 0xff8000, 0xffff00, 0x00ff00, 0x00ffff, 0x0080ff, 0x8000ff, 0xff00ff };	// 虹色 (0xRRGGBB)
	int[] kumo2_col_tbl;				// エリアごとの雲の色 (0xRRGGBB)
	int[,] top_obj_make_tbl;			// {X, パターン, 速度X, 速度Y}
	int[,,] kumo2_ctrl_tbl;				// [種類, 値, {開始, 終了, 周期}]



	//=========================================================================
	// スプライト

	/// <summary>
	/// Common body of the SprReq family: one textured quad through drawImage. u == -1 takes the
	/// whole texture. Like the other draw entries of gameSystem_efe_req.cs, coordinates are doubled by
	/// draw_pos_bai_flg, the source by draw_cut_bai_flg, and the 2D offset is added. blend 4096
	/// draws additively; shared_data.sprite_hanten_flg mirrors the sprite.
	/// </summary>
	void spr_req_draw(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy, float sx, float sy, int rot, int blend, Color col)
	{
		int flg = 0;
		// -1 is an image that is not loaded.
		if (tno < 0 || tno >= tex_tbl.Length || tex_tbl[tno] == null) {
			return;
		}
		if (u == -1) {
			u = 0;
			v = 0;
			w = tex_getWidth(tno);
			h = tex_getHeight(tno);
		}
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0) {
			u *= 2;
			v *= 2;
			w *= 2;
			h *= 2;
			rcx *= 2;
			rcy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if ((blend & 4096) != 0) {	// add
			flg = 16;
		}
		drawImage(tno, x, y, u, v, w, h, sx, sy, rot, rcx, rcy, col, col, col, col, flg, (int)shared_data.sprite_hanten_flg);
	}

	/// <summary>
	/// Requests are drawn at once in submission order, so pri (the sort key of the original
	/// request list, -1 or a y) is not used.
	/// </summary>
	void SprReqSubF(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy, float sx, float sy, int rot, int pri, int blend, int alpha, int rgb_alpha)
	{
		// alpha and rgb_alpha are percentages: rgb_alpha 50 halves the brightness.
		float c = rgb_alpha / 100.0f;
		Color col = new Color(c, c, c, alpha / 100.0f);
		spr_req_draw(tno, x, y, u, v, w, h, rcx, rcy, sx, sy, rot, blend, col);
	}

	void SprReqSub(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy, int sx, int sy, int rot, int pri, int blend, int alpha, int rgb_alpha)
	{
		// sx and sy are percentages.
		SprReqSubF(tno, x, y, u, v, w, h, rcx, rcy, sx / 100.0f, sy / 100.0f, rot, pri, blend, alpha, rgb_alpha);
	}

	void SprReqSubRGB(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy, float sx, float sy, int rot, int pri, int blend, int alpha, int rgb)
	{
		// rgb is 0xRRGGBB, 0xffffff draws the image as it is.
		Color col = new Color(((rgb >> 16) & 0xFF) / 255.0f,
		                      ((rgb >> 8) & 0xFF) / 255.0f,
		                      ((rgb >> 0) & 0xFF) / 255.0f, alpha / 100.0f);
		spr_req_draw(tno, x, y, u, v, w, h, rcx, rcy, sx, sy, rot, blend, col);
	}

	void SprReq(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy, int sx, int sy, int rot, int pri, int blend)
	{
		SprReqSub(tno, x, y, u, v, w, h, rcx, rcy, sx, sy, rot, pri, blend, 100, 100);
	}

	void SprReq(int tno, int x, int y)
	{
		// 画像全体を等倍で
		SprReqSub(tno, x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
	}

	/// <summary>
	/// The request list of the original kept sprites until SprReqSort sorted them by pri and
	/// SprReqTrans sent them to the screen. Here every request is already in req_vert in drawing
	/// order (shared_data.spr_req_cnt stays 0), so there is nothing left to sort or send.
	/// </summary>
	void SprReqSort(int st, int ed)
	{
	}

	void SprReqTrans(int st, int ed, int mode)
	{
	}

	/// <summary>
	/// Selects the texture of the next map requests (bit 15 set). drawAtPointMapBuff_Write takes
	/// the texture number itself, so nothing is kept here.
	/// </summary>
	void spr_req_font_set(int tex)
	{
	}

	/// <summary>
	/// Part (u, v, w, h) of image idx at 100%, mirrored by shared_data.sprite_hanten_flg; the
	/// cut version of java__drawImageNum.
	/// </summary>
	void IdrawImageNumCut(int idx, int x, int y, int u, int v, int w, int h)
	{
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0) {
			u *= 2;
			v *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (shared_data.all_img[idx] != -1) {
			Color col_tl = new Color(1f, 1f, 1f, 1f);
			drawImage(shared_data.all_img[idx], x, y, u, v, w, h, 1f, 1f, 0f, 0, 0, col_tl, col_tl, col_tl, col_tl, 0, (int)shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// Pattern ptn with scale, mirror, alpha and brightness in percent. ofs_x/ofs_y move the cut
	/// inside the image and ofs_w/ofs_h widen it (negative trims), as the face parts of
	/// gameSystem_menu_stack.cs use them. rot turns the pattern about its centre in degrees. The last
	/// argument is 0 at every call.
	/// </summary>
	void draw_ptn_sub2(GameLib app, int ptn, int x, int y, int scalex, int scaley, int hanten, int alpha, int rgb_alpha,
	                   int ofs_x = 0, int ofs_y = 0, int ofs_w = 0, int ofs_h = 0, int rot = 0, int mode = 0)
	{
		int ptn_idx;
		int w, h;
		int rcx = 0;
		int rcy = 0;

		// Like draw_ptn_sub, only a loaded image (type 1) is drawn.
		if (app.img_type_tbl[app.all_idx[ptn]] != 1) {
			return;
		}
		ptn_idx = ptn * 4;
		w = app.all_ptn[ptn_idx + 2] + ofs_w;
		h = app.all_ptn[ptn_idx + 3] + ofs_h;
		if (w <= 0 || h <= 0) {
			return;
		}
		if (rot != 0) {
			rcx = w / 2;
			rcy = h / 2;
		}
		if (hanten != 0) {
			shared_data.sprite_hanten_flg = 1;
		}
		SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptn_idx + 0] + ofs_x, app.all_ptn[ptn_idx + 1] + ofs_y, w, h,
		          rcx, rcy, scalex, scaley, rot, -1, 0, alpha, rgb_alpha);
		if (hanten != 0) {
			shared_data.sprite_hanten_flg = 0;
		}
	}

	/// <summary>
	/// Outline in the current colour; like _fillRect it doubles with draw_pos_bai_flg and adds the
	/// 2D offset.
	/// </summary>
	void _drawRect(int x, int y, int w, int h)
	{
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, w, h);
	}

	/// <summary>
	/// Map tile from the map buffer; the id buffer is the same texture here.
	/// </summary>
	void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		drawAtPointMapBuff_Write(tex_idx, x, y, wx, wy, szx, szy, mode);
	}

	//=========================================================================
	// 画像

	int Iget_image_width(int tno)
	{
		return tex_getWidth(tno);
	}

	int Iget_image_height(int tno)
	{
		return tex_getHeight(tno);
	}

	/// <summary>
	/// Frees image slot idx. all_img[idx] is idx itself for a loaded slot (image_copy), so the
	/// texture is tex_tbl[idx]. A slot loaded as an asset (img_load_type 1) is unloaded, a slot
	/// made from bytes is destroyed. The name is forgotten so makeTexture_png_sub reloads it.
	/// </summary>
	void Iimage_free(int idx)
	{
		if (idx < 0 || idx >= shared_data.all_img.Length) {
			return;
		}
		if (img_load_type[idx] == 1) {
			deleteTexture2(idx);
		} else {
			deleteTexture(idx);
		}
		keep_read_tex_name[idx] = null;
		shared_data.all_img[idx] = -1;
		img_load_type[idx] = 0;
	}

	// 読み込み中のゲージ (len 0-360)
	void draw_gage(GameLib app, int len)
	{
		__setColor(app, 0x404040);
		_fillRect(300, 590, 360, 10);
		__setColor(app, 0xffffff);
		_fillRect(300, 590, len, 10);
	}

	// システム画像 (sys_tex_font) はテクスチャ 180 番から, 画像名 "sys_NNN"
	const int SYS_TEX_BASE = 180;

	// 常駐のシステム画像 (0 から 12 番) を読み込む
	void app_image_load()
	{
		for (int i = 0; i <= 12; i++) {
			image_set_tbl(i);
		}
	}

	void app_image_delate(GameLib app)
	{
		for (int i = 0; i <= 12; i++) {
			if (shared_data.sys_tex_font[i] != -1) {
				deleteTexture2(shared_data.sys_tex_font[i]);
				keep_read_tex_name[shared_data.sys_tex_font[i]] = null;
				shared_data.sys_tex_font[i] = -1;
			}
		}
	}

	// システム画像 idx を読み込み, テクスチャ番号を sys_tex_font[idx] に入れる (無ければ -1)
	void image_set_tbl(int idx)
	{
		string name = string.Format("sys_{0:D3}", idx);
		shared_data.sys_tex_font[idx] = makeTexture_png(SYS_TEX_BASE + idx, name, 1);
		if (shared_data.sys_tex_font[idx] != -1) {
			keep_read_tex_name[SYS_TEX_BASE + idx] = name;
		}
	}

	// PNG のバイト列を画像 imgIdx にする
	int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		byte[] data = new byte[size];
		Buffer.BlockCopy(buf, 0, data, 0, size);
		deleteTexture(imgIdx);
		Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		if (!tex.LoadImage(data)) {
			return -1;
		}
		tex_tbl[imgIdx] = tex;
		img_load_type[imgIdx] = 0;
		shared_data.all_img[imgIdx] = imgIdx;
		return imgIdx;
	}

	// データファイル name の画像を imgIdx に読み, パターンを設定する
	void java_image_ptn_set_file(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int mode)
	{
		int size;
		byte[] data = sysFile.fread_buff(name, out size, japan);
		if (size > 0 && java_image_set((sbyte[])(Array)data, imgIdx, size) != -1) {
			java_image_ptn_set_sub(app, imgIdx, imgIdx, ptnTbl, ptnIdx, 0, pal, 0, mode);
		}
	}

	// Resources の画像 name を imgIdx に読み, パターンを設定する
	void java_image_ptn_set_file_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int mode)
	{
		if (makeTexture_png(imgIdx, name, 1) == -1) {
			return;
		}
		keep_read_tex_name[imgIdx] = name;
		img_load_type[imgIdx] = 1;
		shared_data.all_img[imgIdx] = imgIdx;
		java_image_ptn_set_sub(app, imgIdx, imgIdx, ptnTbl, ptnIdx, 0, pal, 0, mode);
	}

	// パターン表 ptnTbl (1 パターン x, y, 幅, 高さ) を ptnIdx 番から画像 imgIdx のパターンにする。
	// name が読み込み済みの画像でなければ画像 "set_NNN" (num) を読み込む。ofs は x の補正。
	void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int ofs, int mode)
	{
		if (name != imgIdx) {
			java_image_ptn_set_file_png(app, string.Format("set_{0:D3}", num), imgIdx, ptnTbl, ptnIdx, pal, mode);
			return;
		}
		if (ptnTbl == null || ptnIdx < 0) {
			return;
		}
		for (int i = 0; i * 4 + 3 < ptnTbl.Length; i++) {
			app.all_ptn[(ptnIdx + i) * 4 + 0] = (short)(ptnTbl[i * 4 + 0] + (ofs > 0 ? ofs : 0));
			app.all_ptn[(ptnIdx + i) * 4 + 1] = ptnTbl[i * 4 + 1];
			app.all_ptn[(ptnIdx + i) * 4 + 2] = ptnTbl[i * 4 + 2];
			app.all_ptn[(ptnIdx + i) * 4 + 3] = ptnTbl[i * 4 + 3];
			app.all_idx[ptnIdx + i] = (short)imgIdx;
		}
	}

	// 空の画像 (1024 ピクセル幅) 用のパターン表: n 個の w x h のコマを左上から並べる
	static short[] ptn_grid(int n, int w, int h)
	{
		short[] tbl = new short[n * 4];
		int line = 1024 / w;
		for (int i = 0; i < n; i++) {
			tbl[i * 4 + 0] = (short)(i % line * w);
			tbl[i * 4 + 1] = (short)(i / line * h);
			tbl[i * 4 + 2] = (short)w;
			tbl[i * 4 + 3] = (short)h;
		}
		return tbl;
	}

	// 読み込み済みテクスチャの名前からテクスチャ番号を返す (無ければ -1)
	public int tex_name_to_no(string name)
	{
		for (int i = 0; i < keep_read_tex_name.Length; i++) {
			if (keep_read_tex_name[i] == name) {
				return i;
			}
		}
		return -1;
	}

	//=========================================================================
	// 3D モデル

	// Resources の name (モデル) を cobj_data_obj[idx] に作る。前のオブジェクトは消す。
	public void fbx_data_read(int idx, string name)
	{
		if (cobj_data_obj[idx] != null) {
			GameObject.Destroy(cobj_data_obj[idx]);
			cobj_data_obj[idx] = null;
		}
		UnityEngine.Object res = Resources.Load(name);
		if (res != null) {
			cobj_data_obj[idx] = GameObject.Instantiate(res) as GameObject;
			cobj_data_del_flg[idx] = false;
		}
	}

	// cobj_data_obj[child_idx] を parent_idx の子にして name と名付ける (影など)
	public void obj_parent_set(int parent_idx, int child_idx, string name)
	{
		if (cobj_data_obj[parent_idx] == null || cobj_data_obj[child_idx] == null) {
			return;
		}
		cobj_data_obj[child_idx].name = name;
		cobj_data_obj[child_idx].transform.SetParent(cobj_data_obj[parent_idx].transform, false);
	}

	// cobj_data_obj[obj_idx] のレンダラー全部に tex_tbl[tex_idx] を貼る。reset_mode が 0 以外なら色を白に戻す。
	public void set_material(int obj_idx, int tex_idx, int dblend, int flg, int reset_mode)
	{
		if (cobj_data_obj[obj_idx] == null || tex_idx < 0) {
			return;
		}
		foreach (Renderer r in cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>()) {
			r.material.mainTexture = tex_tbl[tex_idx];
			if (reset_mode != 0) {
				r.material.color = Color.white;
			}
		}
	}

	//=========================================================================
	// 計算

	double toRadians(double deg)
	{
		return deg * Math.PI / 180.0;
	}

	/// <summary>
	/// Product of a value and a sin_get/cos_get factor (65536 as 1.0). Example: 100 times 32768
	/// gives 50.
	/// </summary>
	int mulFX(GameLib app, int a, int b)
	{
		return (int)(((long)a * (long)b) >> 16);
	}

	/// <summary>
	/// Distance between two points, rounded down: (0,0) to (3,4) gives 5.
	/// </summary>
	int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		long dx = x2 - x1;
		long dy = y2 - y1;
		return get_sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// Distance without a square root: the longer side plus half the shorter, at most about 12%
	/// over. (0,0) to (3,4) gives 5.
	/// </summary>
	int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2)
	{
		int dx = x2 - x1;
		int dy = y2 - y1;
		if (dx < 0) {
			dx = -dx;
		}
		if (dy < 0) {
			dy = -dy;
		}
		if (dx > dy) {
			return dx + dy / 2;
		}
		return dy + dx / 2;
	}

	/// <summary>
	/// Direction from (x1,y1) to (x2,y2) in degrees 0..359, counter-clockwise from the right with
	/// screen y pointing down, as chr_spd_set and the muki quarters (0 right, 1 up, 2 left,
	/// 3 down) read it. (0,0) to (0,-10) gives 90.
	/// </summary>
	short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2)
	{
		if (x1 == x2 && y1 == y2) {
			return 0;
		}
		int deg = (int)Math.Round(Math.Atan2(y1 - y2, x2 - x1) * 180.0 / Math.PI);
		if (deg < 0) {
			deg += 360;
		}
		if (deg >= 360) {
			deg -= 360;
		}
		return (short)deg;
	}
}
