/*
 * Queues 2D draw requests (textured quads, filled and outlined rectangles, triangles, lines and
 * text glyphs) into shared per-request arrays indexed by req_cnt. req_flush then turns the whole
 * queue into one Unity mesh, with a submesh and material for each run of matching requests. Draw
 * calls apply draw_ofx/draw_ofy and the current clip rectangle when they record vertices, so
 * setClip or setClipPush/setClipPop must run before the draws they should affect. Textures live in
 * tex_tbl slots, loaded from files, byte buffers, asset bundles or Resources; slot 199 holds the
 * font atlas, which req_flush gives a font material. req_flush empties the queue and advances
 * cam_layer when anything was queued.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Texture slots addressed by number; text_font_reload fills slot 199 from the font, and
	/// req_flush treats numbers 199 and above as font textures.
	/// </summary>
	public Texture2D[] tex_tbl = new Texture2D[Glb.TEX_MAX];
	/// <summary>
	/// Per-submesh data written by req_flush's grouping pass: triangle-index count, request flags,
	/// texture number and the sort bits (alpha and text) that later choose the material.
	/// </summary>
	int[] mtl_tcnt = new int[Glb.REQ_SIZE];
	int[] mtl_flg = new int[Glb.REQ_SIZE];
	int[] mtl_tno = new int[Glb.REQ_SIZE];
	int[] mtl_s = new int[Glb.REQ_SIZE];
	/// <summary>
	/// Per-request queue entries written by the draw calls at index req_cnt: texture number, vertex
	/// count (3 or 4), flags (low nibble 1 = textured, 0xF0 nibble = blend), and the submesh index
	/// assigned in req_flush.
	/// </summary>
	int[] req_tno = new int[Glb.REQ_SIZE];
	int[] req_vcnt = new int[Glb.REQ_SIZE];
	int[] req_flg = new int[Glb.REQ_SIZE];
	int[] req_mtl = new int[Glb.REQ_SIZE];
	/// <summary>
	/// Name last loaded into each slot by makeTexture_png_sub, checked so an already loaded image
	/// is reused instead of loaded again.
	/// </summary>
	public string[] keep_read_tex_name = new string[Glb.TEX_MAX];
	Font[] tex_font_res = new Font[Glb.FONT_MAX];
	int[][] save_clip = new int[10][];	// 10 行: g2d_init (gameSystem_trophy_g2d_init.cs) が 10 行作る

	/// <summary>
	/// Cleared for a slot whenever makeTexture(byte[]) or makeTexture_png loads into it.
	/// </summary>
	public bool[] cobj_tex_del_flg = new bool[Glb.TEX_MAX];
	

	// maingame -> gamelib(配信/アクション)
	// maingame -> shared data(全部送る)


	//-------------------------
	// 高速化前処理
	public void req_flush(int mode)
	{
		int i, j, k;
		int sm_curr;
		int sm_next = 0;

		MeshRenderer mr = (MeshRenderer)gobj2d.GetComponent (typeof(MeshRenderer));
		MeshFilter mf =(MeshFilter)gobj2d.GetComponent (typeof(MeshFilter));
		Mesh me = mf.mesh;
		Vector3[] vert_work;
		Vector2[] uv_work;
		Color[] col_work;
		int[][] triangles_work;
		Material[] mate_work;

		int vert_idx = 0;
		int tri_cnt = 0;
		int mtl_cnt = 0;
		int last_mtl_no = -1;
		int triangles_cnt = 0;
		int sort;
		int[] sort_tbl0 = new int[1];
		int ept0, ept1, ept2, ept3;
		int ept4, ept6, ept7;

		dynamic_font_pos_recalc();
		
		// Clearing first lets the vertex, colour and submesh data set below replace the previous
		// frame's data entirely.
		me.Clear();

		if(mode == 0){
			sort_tbl0 = new int[req_cnt];
			
			// Key layout: bit 25 marks a request with any non-opaque vertex or blend nibble 16;
			// bit 24 marks a textured request; bits 12–23 hold its texture number and bits 0–11
			// its own index. An ascending sort draws opaque before translucent and untextured
			// before textured, groups equal textures, and keeps submission order within a group.
			// Indices must stay below 4096 to be recovered from the low 12 bits.
			for (i = 0; i < req_cnt; i++) {
				sort = 0;
				ept3 = (req_flg[i] & 15);
				ept2 = (req_flg[i] & 0xF0);
				for (j = 0; j < req_vcnt[i]; j++) {
					if (req_col[i][j].a != 1.0f) {
						sort |= 0x02000000;
						break;
					}
				}
				if (ept2 == 16) { 
					sort |= 0x02000000;
				} 
				//テキストを後回し
				if (ept3 == 1) {
					sort |= 0x01000000;
					sort |= (req_tno[i] << 12);
				}
				sort |= (i << 0);
				sort_tbl0[i] = sort;
			}
			// Example: opaque textured request 5 on texture 3 gets 0x01003005, and untextured
			// translucent request 2 gets 0x02000002, so request 5 sorts first.
			Array.Sort(sort_tbl0);
		}
		
		// Grouping pass: walks requests in draw order and sums vertices and triangle indices (6
		// per quad, 3 per triangle). It closes a submesh when the next request has different flags
		// or, for textured requests, a different texture.
		for (i = 0; i < req_cnt; i++) {
			if(mode == 0){
				sm_curr = (sort_tbl0[i] & 0xFFF) >> 0;
				// sm_next is compared only when i is not the last entry; the short-circuit on i ==
				// req_cnt - 1 keeps a stale or out-of-range value from being read.
				if(i < req_cnt - 1){
					sm_next = (sort_tbl0[i + 1] & 0xFFF) >> 0;
				}
			}else{
				sm_curr = i;
				sm_next = i + 1;
			}
			ept4 = (req_flg[sm_curr] & 15);
			req_mtl[sm_curr] = mtl_cnt;
			vert_idx += req_vcnt[sm_curr];
			tri_cnt += (req_vcnt[sm_curr] - 2) * 3;
			if (i == req_cnt - 1 ||
			    req_flg[sm_curr] != req_flg[sm_next] ||
			    (ept4 == 1 && req_tno[sm_curr] != req_tno[sm_next])) {
				mtl_tcnt[mtl_cnt] = tri_cnt;
				mtl_flg[mtl_cnt] = req_flg[sm_curr];
				mtl_tno[mtl_cnt] = req_tno[sm_curr];
				if(mode == 0){
					// Keeps only the alpha and text bits, which the material pass reads to pick a
					// translucent material.
					mtl_s[mtl_cnt] = sort_tbl0[i] & 0x7F000000;
				}else{
					  // Unsorted mode marks every submesh translucent.
					  mtl_s[mtl_cnt] = 0x02000000;
				}
				mtl_cnt++;
				tri_cnt = 0;
			}
		}
		me.subMeshCount = mtl_cnt;

		// Buffers are sized from the grouping pass; each triangle array fits exactly because the
		// fill pass visits requests in the same order.
		vert_work = new Vector3[vert_idx];
		uv_work = new Vector2[vert_idx];
		col_work = new Color[vert_idx];
		triangles_work = new int[mtl_cnt][];
		for (i = 0; i < mtl_cnt; i++) {
			triangles_work[i] = new int[mtl_tcnt[i]];
		}
		mate_work = new Material[mtl_cnt];

		triangles_cnt = 0;
		vert_idx = 0;

		for (k = 0; k < req_cnt; k++) {
			if(mode == 0){
				i = (sort_tbl0[k] & 0xFFF) >> 0;
			}else{
				i = k;
			}
			ept6 = (req_flg[i] & 15);
			ept7 = req_flg[i] & 0xF0;
			// Requests of one submesh are contiguous in this order, so a change of submesh
			// restarts the index write position at 0.
			if (last_mtl_no != req_mtl[i]) {
				triangles_cnt = 0;
				last_mtl_no = req_mtl[i];
			}
			for (j = 0; j < req_vcnt[i]; j++) {
				vert_work [vert_idx + j] = req_vert [i][j];
			}
			// Untextured requests leave their uv entries at the default zero.
			if (ept6 == 1) { //テクスチャ有
				for (j = 0; j < req_vcnt[i]; j++) {
					uv_work [vert_idx + j] = req_uv [i][j];
				}
			}
			for (j = 0; j < req_vcnt[i]; j++) {
				col_work [vert_idx + j] = req_col [i][j];
			}

			// Indices 0,1,2 and, for quads, 2,3,0 split the quad along the diagonal from vertex 0
			// to vertex 2, following set_vert's top-left, top-right, bottom-right, bottom-left
			// order.
			triangles_work [last_mtl_no] [triangles_cnt] = vert_idx;
			triangles_work [last_mtl_no] [triangles_cnt + 1] = vert_idx + 1;
			triangles_work [last_mtl_no] [triangles_cnt + 2] = vert_idx + 2;
			
			if (req_vcnt [i] == 4) {
				triangles_work [last_mtl_no] [triangles_cnt + 3] = vert_idx + 2;
				triangles_work [last_mtl_no] [triangles_cnt + 4] = vert_idx + 3;
				triangles_work [last_mtl_no] [triangles_cnt + 5] = vert_idx;
			}

			vert_idx += req_vcnt[i];
			triangles_cnt += (req_vcnt[i] - 2) * 3;
		}
		me.vertices = vert_work;

		me.uv = uv_work;

		me.colors = col_work;

		// Material pass: one material per submesh, translucent when sort bit 25 is set, with the
		// blend nibble passed as its own argument.
		for (i = 0; i < mtl_cnt; i++) {
			ept0 = (mtl_flg[i] & 15);
			ept1 = (mtl_flg[i] & 0xF0);
			ept2 = ept1 >> 4;

			Material mtl = null;

			me.SetTriangles (triangles_work[i], i);

			int xor_flg;
			if ((mtl_s[i] & 0x02000000) == 0) {
				xor_flg = 0;
			} else {
				xor_flg = 1;
			}

			if (ept0 == 1) {
				int font_flg;
				// Numbers 199 and up are font textures, since text_font_reload puts the font atlas
				// in slot 199.
				if (mtl_tno[i] >= 199) {
					font_flg = 1;
				} else {
					font_flg = 0;
				}
				mtl = makeMaterial (0, xor_flg, ept2, 1, 1, font_flg, 0, mtl_tno [i], 0);
			} else {
				mtl = makeMaterial (0, xor_flg, ept2, 1, 0, 0, 0, 0, 0);
			}

			mate_work [i] = mtl;
		}

		mr.materials = mate_work;

		// The queue is reset only after the mesh has consumed it, and the layer counter advances
		// only when something was queued.
		if (req_cnt > 0 || g3d_req_cnt > 0) {
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}




	//-----------------------------------------
	// テクスチャ

	int makeTexture(int no, string name, int type)
	{
		// Frees the slot's old texture and creates a small ARGB32 placeholder that LoadImage
		// resizes to the decoded image. Returns the slot number, or -1 if anything throws. Type 0
		// gives point filtering, any other type bilinear.
		int ret = -1;
		try{
			deleteTexture(no);
			if(type == 0){
				tex_tbl[no]=new Texture2D(4,4,TextureFormat.ARGB32,false);
				tex_tbl [no].filterMode = FilterMode.Point;
			}else{
				tex_tbl[no]=new Texture2D(4,4,TextureFormat.ARGB32,false);
				tex_tbl [no].filterMode = FilterMode.Bilinear;
			}
			
			int flen;
			tex_tbl[no].LoadImage(sysFile.fread_buff(name, out flen, japan));
			
			ret = no;
			
		}catch(Exception e){
		}
		return ret;
	}

	/// <summary>
	/// Same as the file version, but decodes an in-memory buffer and also clears the slot's
	/// cobj_tex_del_flg.
	/// </summary>
	int makeTexture(int no, byte[] buff, int type)
	{
		int ret = -1;
		try{
			deleteTexture(no);
			if(type == 0){
				tex_tbl[no]=new Texture2D(4,4,TextureFormat.ARGB32,false);
				tex_tbl [no].filterMode = FilterMode.Point;
			}else{
				tex_tbl[no]=new Texture2D(4,4,TextureFormat.ARGB32,false);
				tex_tbl [no].filterMode = FilterMode.Bilinear;
			}
			tex_tbl[no].LoadImage(buff);
			cobj_tex_del_flg[no] = false;
			ret = no;
		}catch(Exception e){
		}
		return ret;
	}
	
	void makeTexture_png_sub(int obj_idx, int tex_idx/*PC-only*/, string tex_name, int dblend, int flg, int reset_mode)
	{
		int i;
		int res_tex_idx = -1;

		StringBuilder sb = new StringBuilder();
		sb.Length = 0;
		sb.Append(tex_name);
		// Scans the first 200 remembered names; a match reuses that slot and skips loading.
		for(i = 0; i < 200; i++){
			StringBuilder sb_key = new StringBuilder();
			sb_key.Append(keep_read_tex_name[i]);
			if(sb.Equals(sb_key)){
				res_tex_idx = i;
				break;
			}
		}

		// On a miss the image is loaded into tex_idx with bilinear filtering, and the name is
		// recorded there for later lookups.
		if(res_tex_idx == -1){
			makeTexture_png(tex_idx, tex_name, 1);
			keep_read_tex_name[tex_idx] = tex_name;
			res_tex_idx = tex_idx;
		}

		// The object is bound to whichever slot was found or loaded.
		GSYS.set_material(obj_idx, res_tex_idx, dblend, flg, reset_mode);
	}

	int makeTexture_png(int no, string name, int type)
	{
		// Loads a texture asset by name from a data bundle when get_data_bundle_name returns one,
		// otherwise from Resources. Returns the slot, or -1 when the asset is missing or an
		// exception is thrown.
		int ret = -1;
		try{
			// Uses UnloadAsset rather than Destroy, since slots filled here hold loaded assets.
			deleteTexture2(no);

			string data_bundle_name = get_data_bundle_name(name);

			if(data_bundle_name != null){
				AssetBundle data_bundle = AssetBundle.LoadFromFile(data_bundle_name);
				tex_tbl[no] = data_bundle.LoadAsset(name) as Texture2D;
				// Unload(false) releases the bundle but keeps the texture already taken from it.
				data_bundle.Unload (false);

				if (tex_tbl[no] == null) {
					return -1;
				}

			}else{
				tex_tbl[no] = Resources.Load (name) as Texture2D;
					
				if (tex_tbl[no] == null) {
					return -1;
				}
			}

			cobj_tex_del_flg[no] = false;

			ret = no;
		}catch(Exception e){
		}
		return ret;
	}
	
	public void deleteTexture(int no)
	{
		// For textures created at runtime by makeTexture; negative numbers are ignored.
		if(no >= 0 && tex_tbl[no] != null){
			UnityEngine.Object.Destroy(tex_tbl[no]);
			tex_tbl[no]=null;
		}
	}
	
	public void deleteTexture2(int no)
	{
		// For asset textures from makeTexture_png or Resources.
		if(no >= 0 && tex_tbl[no] != null){
			Resources.UnloadAsset(tex_tbl[no]);
			tex_tbl[no]=null;
		}
	}

	int tex_getWidth(int no)
	{
		// Returns 0 for a negative or empty slot.
		if (no >= 0 && tex_tbl [no] != null) {
			return tex_tbl [no].width;
		}
		return 0;
	}
	
			
	int tex_getHeight(int no)
	{
		if(no >= 0 && tex_tbl[no] != null){
			return tex_tbl[no].height;
		}
		return 0;
	}
	


	//---------------------
	// 描画系

	void set_pofs(float ofs)
	{
		// set_uv insets every UV edge by pofs texels.
		pofs = ofs;
	}

	void set_draw_ofs(float ofx, float ofy)
	{
		// Translation that set_vert adds to every vertex and roll_vert adds to the rotation
		// centre.
		draw_ofx = ofx;
		draw_ofy = ofy;
	}

	public void text_font_reload(int mode = 0) {
		// A nonzero mode reloads only once tex_font_init has run.
		if(mode != 0 && text_font_start_flg == 0){
			return;
		}
		font_reset_flg = 1;
		text_font_start_flg = 1;
		for(int i = 0; i < 1; i++){
			tex_font_res[i] = null;
			tex_font_res[i] = Resources.Load("font/ume-tgc5_"+i) as Font;
			// The font's atlas goes into slot 199, where glyph draws and req_flush look for it.
			tex_tbl[199+i] = (Texture2D)tex_font_res[i].material.mainTexture;
		}
	}
	
	void tex_font_init()
	{
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		
		tex_font_st = 0;
		tex_font_ed = 0;
		
		text_font_reload();
		
		font_render_flg = 0;//無条件書き替え
	
		// If 'A' is already in the atlas, font_render_flg becomes 1. Otherwise it stays 0, and
		// tex_font_req and str_getWidth request each character into the atlas before looking it
		// up.
		for(int i = 0; i < 1; i++){
			CharacterInfo ch;
			if(tex_font_res[i].GetCharacterInfo('A', out ch)){
				font_render_flg = 1;
				break;
			}
		}
		font_reset_flg = 1;
	}
	
	void tex_font_req(string str, float x, float y, Color col)
	{
		int i, j;
		// Glyph metrics assume a 22-unit base size: font_size 20 scales by about 0.909 and moves y
		// down 22 × 0.909 × 0.9 = 18 to the baseline.
		float font_size_pos = font_size / 22.0f;
		y += 22 * font_size_pos * 0.9f;
		for(i = 0; i < str.Length; i++){
			//文字が表示できなかった時の対応
			if(font_render_flg == 0){
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}

			for(j = 0; j < 1; j++){
				CharacterInfo ch;
			    if(tex_font_res[j].GetCharacterInfo(str[i], out ch)){
				    draw_dynamic_str_tex(199, x, y, font_size_pos, font_size_pos, col, 0, ch, j);
					// The full-width space advances a whole 22-unit cell; other glyphs advance by
					// their own width.
					if(str[i] == 0x3000){
						x += 22 * font_size_pos;
					}else{
						x += ch.width * font_size_pos;
					}
					break;
				}
			}
			// j reaches 1 only when no glyph was found, and then a whole cell is skipped.
			if(j >= 1){
				x += 22 * font_size_pos;
			}
		}
	}
	
	int str_getWidth(string str)
	{
		int i, j;
		float font_size_pos = font_size / 22.0f;
		float width = 0;
		for(i = 0; i < str.Length; i++){
			//文字が表示できなかった時の対応
			if(font_render_flg == 0){
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			
			for(j = 0; j < 1; j++){
				CharacterInfo ch;
			    // Unlike tex_font_req, characters without glyph info add nothing here, and the
			    // full-width space adds its glyph width.
			    if(tex_font_res[j].GetCharacterInfo(str[i], out ch)){
					width += ch.width;
					break;
				}
			}
		}
		// Rounded to nearest: a width of 100 at font_size 20 gives 90.9 + 0.5, truncated to 91.
		return (int)(width * font_size_pos + 0.5f);
	}
	
	int str_getHeight()
	{
		float font_size_pos = font_size / 22.0f;
		// font_size 20 gives 20.5, truncated to 20.
		return (int)(22 * font_size_pos + 0.5f);
	}

	void set_vert(Vector3[] vert, 
	              float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		// z is the request index, giving each request its own depth in submission order; triangles
		// ignore the fourth corner.
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
	}

	void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		rcx += draw_ofx;
		rcy += draw_ofy;
		for(int i = 0; i < 4; i++){
			float cx = vert[i].x - rcx;
			float cy = vert[i].y - rcy;
			// Rotates each corner about the centre by roll degrees: with roll 90, a point 1 unit
			// right of the centre moves to the centre's x with y one less.
			float x = (float)(rcx + (cx * Math.Cos(toRadians(roll)) + cy * Math.Sin(toRadians(roll))));
			float y = (float)(rcy - (cx * Math.Sin(toRadians(roll)) - cy * Math.Cos(toRadians(roll))));
			vert[i] = new Vector3(x, y, vert[i].z);
		}
	}

	void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
	{
		// Converts a pixel rectangle to normalised UVs, flipping v because texture v runs upward:
		// x 64 and w 32 on a 256-wide texture give u 0.25 and s 0.375. hanten swaps left and right
		// for a horizontal mirror.
		float u = (x + pofs) / tex_tbl[tno].width;
		float v = 1.0f - (y + pofs) / tex_tbl[tno].height;
		float s = (x + w - pofs) / tex_tbl[tno].width;
		float t = 1.0f - (y + h - pofs) / tex_tbl[tno].height;
		if(hanten == 0){
			uv[0] = new Vector2(u, v);
			uv[1] = new Vector2(s, v);
			uv[2] = new Vector2(s, t);
			uv[3] = new Vector2(u, t);
		}else{
			uv[0] = new Vector2(s, v);
			uv[1] = new Vector2(u, v);
			uv[2] = new Vector2(u, t);
			uv[3] = new Vector2(s, t);
		}
	}

	void drawImage(int tno,
	               float x, float y, float u, float v, float w, float h,
	               float sx, float sy,
	               float roll, int rcx, int rcy,
	               Color col0, Color col1, Color col2, Color col3, int flg, int hanten)
	{
		//範囲チェック
		if(tex_tbl[tno] == null) {
			return;
		}
		// draw_pofs moves the origin back and grows the source size by the same amount.
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;
		//クリッピングチェック
		//回転があると厄介なのでしない
		if(clip_enable_flg && roll == 0){
			if (x < clip_x) {
				w -= (clip_x - x) / sx;
				if (hanten == 0) {
					u += (clip_x - x) / sx;
				}
				x = clip_x;
			}
			if(y < clip_y){
				h -= (clip_y - y) / sy;
				v += (clip_y - y) / sy;
				y = clip_y;
			}
			if(x + w * sx > clip_x + clip_w){
				if(hanten != 0){
					u += w - (clip_x + clip_w - x) / sx;
				}
				w = (clip_x + clip_w - x) / sx;
			}
			if(y + h * sy > clip_y + clip_h){
				h = (clip_y + clip_h - y) / sy;
			}
			// A fully clipped image queues nothing.
			if(w <= 0 || h <= 0){
				return;
			}
		}

		float cx = x + w * sx;
		float cy = y + h * sy;
		req_tno[req_cnt] = tno;
		set_vert (req_vert[req_cnt], x, y, cx, y, cx, cy, x, cy);
		if(roll != 0){
			// The angle is reversed before roll_vert; rcx and rcy are in source pixels and are
			// scaled to the screen here.
			roll = 360 - roll;
			roll_vert (req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
		}
		set_uv (req_uv[req_cnt], tno, u, v, w, h, hanten);
		req_col [req_cnt] [0] = col0;
		req_col [req_cnt] [1] = col1;
		req_col [req_cnt] [2] = col2;
		req_col [req_cnt] [3] = col3;
		req_vcnt [req_cnt] = 4;
		// Low bit 1 marks the request as textured.
		req_flg [req_cnt] = flg | 1; //画像
		req_cnt++;
	}

	void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
	{
		// Clips in screen units with no scaling; the corner colours go top-left, top-right,
		// bottom-right, bottom-left.
		if(clip_enable_flg){
			if (x < clip_x) {
				w -= clip_x - x;
				x = clip_x;
			}
			if(y < clip_y){
				h -= clip_y - y;
				y = clip_y;
			}
			if(x + w > clip_x + clip_w){
				w = clip_x + clip_w - x;
			}
			if(y + h > clip_y + clip_h){
				h = clip_y + clip_h - y;
			}
			if(w <= 0 || h <= 0){
				return;
			}
		}
		float cx = x + w;
		float cy = y + h;
		set_vert (req_vert[req_cnt], x, y, cx, y, cx, cy, x, cy);
		req_col [req_cnt] [0] = col0;
		req_col [req_cnt] [1] = col1;
		req_col [req_cnt] [2] = col2;
		req_col [req_cnt] [3] = col3;
		req_vcnt [req_cnt] = 4;
		req_flg [req_cnt] = flg | 0; //矩形
		req_cnt++;
	}

	void drawRect(float x, float y, float w, float h, Color col)
	{
		// Outlines with four lines of thickness 1.
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}

	void fillTriangle(
		float x0, float y0, float x1, float y1, float x2, float y2, int flg,
		Color col0, Color col1, Color col2)
	{
		//ブレンド浅水
		if(flg == Glb.Def.SPR_BLEND_ADD) {
			// Additive blend becomes 16, which req_flush sorts with translucent requests.
			flg = 16;
		}
		
		set_vert (req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col [req_cnt] [0] = col0;
		req_col [req_cnt] [1] = col1;
		req_col [req_cnt] [2] = col2;
		// Three vertices make req_flush emit a single triangle for this request.
		req_vcnt [req_cnt] = 3;
		req_flg [req_cnt] = flg | 0; //矩形
		req_cnt++;
	}

	void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col)
	{
		//ブレンド浅水
		if(flg == Glb.Def.SPR_BLEND_ADD) {
			flg = 16;
		}
		drawLine(x0, y0, x1, y1, col, 1.0f, flg);
		drawLine(x1, y1, x2, y2, col, 1.0f, flg);
		drawLine(x0, y0, x2, y2, col, 1.0f, flg);
	}

	void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg)
	{
		x0 = x0;
		x1 = x1;
		// Shifts y so a line of thickness h is centred on the given coordinates; h 1 gives no
		// shift.
		y0 -= h / 2f - 0.5f;
		y1 -= h / 2f - 0.5f;

		int i;
		// Length plus 1.4; dividing atan2 by π/180 gives degrees. For (0,0)–(3,4), w is 6.4 and
		// roll is about −53.1.
		float w = (float)Math.Sqrt ((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
		float cx, cy;
		float roll = (float)(Math.Atan2 (y0 - y1, x1 - x0) / 0.017453292519943295);

		//クリッピングチェック
		if(clip_enable_flg && roll == 0){
			if (x0 < clip_x) {
				w -= clip_x - x0;
				x0 = clip_x;
			}
			if(y0 < clip_y){
				h -= clip_y - y0;
				y0 = clip_y;
			}
			if(x0 + w > clip_x + clip_w){
				w = clip_x + clip_w - x0;
			}
			if(y0 + h > clip_y + clip_h){
				h = clip_y + clip_h - y0;
			}
			if(w <= 0 || h <= 0){
				return;
			}
		}
		cx = x0 + w;
		cy = y0 + h;
		set_vert (req_vert[req_cnt], x0, y0, cx, y0, cx, cy, x0, cy);
		if(roll != 0){
			// Rotates about the start point, half a pixel in and at mid-thickness.
			roll_vert (req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
		}
		for(i = 0; i < 4; i++){
			req_col [req_cnt] [i] = col;
		}
		req_vcnt [req_cnt] = 4;
		req_flg [req_cnt] = flg | 0; //矩形
		req_cnt++;
	}

	void drawLine(float x0, float y0, float x1, float y1, Color col)
	{
		drawLine(x0, y0, x1, y1, col, 1, 0);
	}

	void setClip(int x, int y, int sx, int sy)
	{
		// Clamps to the visible area, whose left and top edges are -screen_ofx and -screen_ofy:
		// with screen_ofx 10, x -20 and sx 100 become x -10 and sx 90.
		if(x < -screen_ofx){
			sx += x - (-screen_ofx);
			x = -screen_ofx;
		}
		if(y < -screen_ofy){
			sy += y - (-screen_ofy);
			y = -screen_ofy;
		}
		if(x + sx > screen_width){
			sx = screen_width - x;
		}
		if(y + sy > screen_height){
			sy = screen_height - y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	void setClip2(int x, int y, int sx, int sy)
	{
		// Sets the clip rectangle exactly as given, with no clamping.
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	void setClipPush()
	{
		// save_clip has 10 rows, so pushes may nest 10 deep and must pair with pops.
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}
	
	void setClipPop()
	{
		save_clip_idx--;
		// Reapplies through setClip, so a restored rectangle is clamped again.
		setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1],
		        save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
	}

	public void req_end()
	{
		int layer;
		// Records the layer one below the current one whenever the current one is above 1.
		layer = cam_layer;
		if(layer > 1){
			layer--;
		}
		end_cam_layer = layer;
	}

	void setColor(int rgb)
	{
		// Unpacks 0xRRGGBB: 0xFF8000 gives red 1, green about 0.502, blue 0, fully opaque.
		req_col2 = new Color(((rgb >> 16) & 0xFF) / 255.0f, 
		                    ((rgb >> 8) & 0xFF) / 255.0f, 
		                    ((rgb >> 0) & 0xFF) / 255.0f, 1);
	}
	
	void setColor(int rgb, int a)
	{
		req_col2 = new Color(((rgb >> 16) & 0xFF) / 255.0f,
		                    ((rgb >> 8) & 0xFF) / 255.0f,
		                    ((rgb >> 0) & 0xFF) / 255.0f, a / 255.0f);
	}

	int ptn_getWidth(int num)
	{
		// Numbers 200 and up select pattern num - 200 in all_ptn, which has four ints per pattern:
		// crop x, crop y, width, height. Lower numbers are texture slots.
		if(num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		return tex_getWidth(num);
	}

	int ptn_getHeight(int num)
	{
		if(num >= 200){
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		return tex_getHeight(num);
	}


	void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
	{
		int num2;
		float w;
		float h;
		float cropx;
		float cropy;
		if(num >= 200){
			num -= 200;
			// A pattern draws a crop of the texture slot reached through all_idx and all_img.
			num2 = shared_data.all_img[gameLibWork.all_idx[num]];
			w = gameLibWork.all_ptn[num * 4 + 2];
			h = gameLibWork.all_ptn[num * 4 + 3];
			cropx = gameLibWork.all_ptn[num * 4 + 0];
			cropy = gameLibWork.all_ptn[num * 4 + 1];
		}else{
			num2 = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			cropx = 0;
			cropy = 0;
		}
		
		// rgb_alpha scales all three channels equally; alpha sets opacity.
		Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
		drawImage(num2, x, y, cropx, cropy, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
	}

	void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
	{
		// Percent arguments: 100 means scale 1 and full opacity.
		_drawImage_f(num, x, y, perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}
	void _drawImage(int num, int x, int y, int perx, int pery)
	{
		_drawImage(num, x, y, perx, pery, 100, 100);
	}
	void _drawImage(int num, int x, int y)
	{
		_drawImage(num, x, y, 100, 100);
	}
	void _drawImageCenter(int num, int x, int y)
	{
		// Centres horizontally only.
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}
	void fillRect(int x, int y, int w, int h, int flg)
	{
		fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}
	void __fillRect(int x, int y, int w, int h)
	{
		fillRect(x, y, w, h, 0);
	}
	
	void fillRect_half(int x, int y, int w, int h, int alpha)
	{
		// alpha is a percentage here.
		Color col = new Color(req_col2.r, req_col2.g, req_col2.b, alpha / 100.0f);
		fillRect(x, y, w, h, 0, col, col, col, col);
	}
	
	void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
	{
		float r = (((rgb >> 16) & 0xFF) / 255.0f);
		float g = (((rgb >>  8) & 0xFF) / 255.0f);
		float b = (((rgb >>  0) & 0xFF) / 255.0f);
		// alpha is 0–255 here, unlike fillRect_half and fill_gradation, which take percentages.
		Color col = new Color(r, g, b, alpha / 255.0f);
		int tmp = 0;
		if(blend == Glb.Def.SPR_BLEND_ADD) {
			tmp = 16;
		}
		fillRect(x, y, w, h, tmp, col, col, col, col);
	}
	
	void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
	{
		Color col0 = new Color(((rgb0 >> 16) & 0xFF) / 255.0f,
		                       ((rgb0 >>  8) & 0xFF) / 255.0f,
		                       ((rgb0 >>  0) & 0xFF) / 255.0f, alpha0 / 100.0f);
		Color col1 = new Color(((rgb1 >> 16) & 0xFF) / 255.0f,
		                       ((rgb1 >>  8) & 0xFF) / 255.0f,
		                       ((rgb1 >>  0) & 0xFF) / 255.0f, alpha1 / 100.0f);
		
		
		int tmp = 0;
		if(blend == Glb.Def.SPR_BLEND_ADD) {
			tmp = 16;
		}
		// Corners run top-left, top-right, bottom-right, bottom-left, so col0,col1,col1,col0 fades
		// left to right and col0,col0,col1,col1 fades top to bottom; the YOKO blend always fades
		// left to right.
		if(blend == Glb.Def.SPR_BLEND_YOKO) {
			if(vec == 0){
				fillRect(x, y, w, h, tmp, col0, col1, col1, col0);
			}else{
				fillRect(x, y, w, h, tmp, col0, col1, col1, col0);
			}
		}else if(vec == 0) {
			fillRect(x, y, w, h, tmp, col0, col0, col1, col1);
		}else{
			fillRect(x, y, w, h, tmp, col0, col1, col1, col0);
		}
	}
	
	void drawRect(int x, int y, int w, int h)
	{
		drawRect(x, y, w, h, req_col2);
	}
	
	void drawLine(int x0, int y0, int x1, int y1)
	{
		drawLine(x0, y0, x1, y1, req_col2);
	}

	void drawLineWidth(int x, int y, int w)
	{
		// The end coordinate x + w - 1 is the last of w pixels starting at x.
		drawLine(x, y, x + w - 1, y);
	}
	void drawLineHeight(int x, int y, int h)
	{
		drawLine(x, y, x, y + h - 1);
	}

	void font_init()
	{
		set_font_type(0);
	}

	void set_font_type(int type)
	{
		// Type 1 is smaller than type 0, and each is smaller outside Japanese mode; other types
		// leave font_size unchanged.
		switch (type) {
		case 0:
			if(japan){
				font_size = 20;
			}else{
				font_size = 18;
			}
			break;
		case 1:
			if(japan){
				font_size = 14;
			}else{
				font_size = 13;
			}
			break;
		}
	}

	//半角英数字はフォントサイズが違うので注意
	void set_font_type_eng(int size)
	{
		if(!japan){
			font_size = size;
		}
	}

	void set_font_type2(int size)
	{
		font_size = size;
	}

	int drawString_sub(string str, int x, int y, bool write_flg, int moji_max)
	{
		string str2 = string.Empty;
		int moji = 0;
		Color color = req_col2;
		// A null string returns 0 rather than x.
		if(str == null)return(0);
		//最大文字数チェック
		for (int i = 0; i < str.Length; i++) {
			char ca = str[i];
			if (moji >= moji_max) {
				break;
			}
			str2 += ca.ToString();
			moji++;
			if (moji >= moji_max) {
				break;
			}
		}
		if (str2 != string.Empty) {
			if (write_flg) {
				drawString_wt(str2, x, y); 
			}
			// The returned x is just past the drawn text, as measured by str_getWidth.
			x += str_getWidth(str2);
		}
		// Restores the colour captured on entry.
		req_col2 = color;

		return x;
	}

	void drawString(string str, int x, int y)
	{
		drawString_sub(str, x, y, true, 255);
	}

	// col: -1 keeps the colour already set; flg as j_drawString's (bit 1 centres on x)
	void drawString(string str, int x, int y, int col, int flg)
	{
		if (col != -1) setColor(col);
		if ((flg & 1) != 0) _drawStringCenter(str, x, y);
		else drawString(str, x, y);
	}

	void drawString_wt(string str, int x, int y)
	{
		tex_font_req(str, x, y, req_col2);
	}

	void _drawStringCenter(string str, int x, int y)
	{
		x -= str_getWidth(str) / 2;
		drawString(str, x, y);
	}

	void drawStringRight(string str, int x, int y)
	{
		x -= str_getWidth(str);
		drawString(str, x, y);
	}
	
	void draw_dynamic_str_tex
	(int tno,
	 float x, float y, float sx, float sy,
	 Color col, int flg, CharacterInfo cinfo, int font_idx)
	{
		float x0, y0, x1, y1;
		float ofx = 0.5f;
		float l, t, w, h;

		// Queues a glyph only as an entry in font_str_req_dict, keyed by the current request
		// index, holding its screen box and the clip rectangle in force now. It writes none of the
		// vertex, uv or colour arrays, but still reserves the slot.
		l = cinfo.vert.x;
		t = cinfo.vert.y;
		w = cinfo.width;
		h = 22;

	    x -= draw_pofs;
	    y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;

		Rect uv = cinfo.uv;
		Rect vert = cinfo.vert;
		bool hanten = cinfo.flipped;
		x += vert.x * sx;
		// Glyph vert.y is measured above the baseline, so it is subtracted; both offsets scale by
		// sx.
		y -= vert.y * sx;
		x0 = x;
		y0 = y;
		x1 = x0 + vert.width * sx;
		y1 = y0 - vert.height * sy;

		FontStrReqPos data = new FontStrReqPos();
		data.x = x;
		data.y = y;
		data.r = x1;
		data.b = y1;
		data.col = col;
		data.flg = flg;
		data.str = ((char)cinfo.index).ToString();
		data.cx = clip_x;
		data.cy = clip_y;
		data.cw = clip_w;
		data.ch = clip_h;
		data.font_idx = font_idx;
		// Dictionary.Add throws on a key already present, so a slot's entry must be gone before
		// req_cnt reaches that slot again.
		font_str_req_dict.Add(req_cnt, data);
		
		req_cnt++;
	}
}
