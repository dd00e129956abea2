/*
 * Drives battle-scene presentation for gameSystem: it picks the background texture and area for a
 * field, starts and ends Animator animations, places effects, and resets character colour, alpha,
 * position and camera between actions. Animations start either at once through
 * btl_obj_animation_req or through the 48-slot app.btl_obj_ani_req queue, which
 * btl_obj_animation_chk counts down and fires once per call. Held (bool) animations are switched
 * off through two separate 48-slot end queues, drained by obj_ani_end_set_chk and obj_ani_end_chk.
 * Object slots below 8 use the player tables, and slots from 8 up use the enemy tables.
 * efe_pos_hosei_data_init must fill center_trans_idx_keep before efe_pos_hosei_chk can move an
 * effect to a character's "center" child.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Indexed by object slot (players 0-7, enemies 8 up); the animation request helpers store the
	/// index of the held animation they started here, and the four-argument obj_ani_end_set resets
	/// it to 0 when it queues an end for that same index.
	/// </summary>
	public byte[] cobj_ani_type = new byte[500];		// 再生しているアニメがワンショットか永続型か
	/// <summary>
	/// One array per field number 0 to 18; btl_map_png_set passes the array whose number equals
	/// field_num as the pattern target.
	/// </summary>
	private short[] btbg00_ptn;		// チップテクスチャBTBG00用ポインタ
	private short[] btbg01_ptn;		// チップテクスチャBTBG01用ポインタ
	private short[] btbg02_ptn;		// チップテクスチャBTBG02用ポインタ
	private short[] btbg03_ptn;		// チップテクスチャBTBG03用ポインタ
	private short[] btbg04_ptn;		// チップテクスチャBTBG04用ポインタ
	private short[] btbg05_ptn;		// チップテクスチャBTBG05用ポインタ
	private short[] btbg06_ptn;		// チップテクスチャBTBG06用ポインタ
	private short[] btbg07_ptn;		// チップテクスチャBTBG07用ポインタ
	private short[] btbg08_ptn;		// チップテクスチャBTBG08用ポインタ
	private short[] btbg09_ptn;		// チップテクスチャBTBG09用ポインタ
	private short[] btbg10_ptn;		// チップテクスチャBTBG10用ポインタ
	private short[] btbg11_ptn;		// チップテクスチャBTBG11用ポインタ
	private short[] btbg12_ptn;		// チップテクスチャBTBG12用ポインタ
	private short[] btbg13_ptn;		// チップテクスチャBTBG13用ポインタ
	private short[] btbg14_ptn;		// チップテクスチャBTBG14用ポインタ
	private short[] btbg15_ptn;		// チップテクスチャBTBG15用ポインタ
	private short[] btbg16_ptn;		// チップテクスチャBTBG16用ポインタ
	private short[] btbg17_ptn;		// チップテクスチャBTBG17用ポインタ
	private short[] btbg18_ptn;		// チップテクスチャBTBG18用ポインタ
	/// <summary>
	/// A position in this table is the animation index used by btl_animation_req and the end
	/// queues, so it must stay aligned with anime_type_tbl.
	/// </summary>
	public string[] anime_name_tbl = { "Pl_motion00", "Pl_motion01", "Pl_motion02", "Pl_motion03", "Pl_motion04", "Pl_motion05", "Pl_motion06", "Pl_motion07", "Pl_motion08", "Pl_motion09", "Pl_motion10", "Pl_motion11", "Pl_motion12", "Pl_motion13", "Pl_motion14", "Pl_motion15", "Pl_motion16", "Pl_motion17", "Pl_motion18", "Pl_motion19" };		// キャラアニメーション名 (1:失敗 5:ジャンプ)
	/// <summary>
	/// btl_obj_animation_req fires index i with SetTrigger when the value is 0 and with
	/// SetBool(true) when it is 1; any other value sets no parameter. chr_btl_animation_all_stop
	/// walks it with anime_name_tbl.Length, so both need the same length (20).
	/// </summary>
	public byte[] anime_type_tbl = new byte[20];		// キャラアニメーションタイプ (1:永続 0:ワンショット)
	/// <summary>
	/// Same 0/1 encoding as anime_type_tbl, indexed by positions in emy_anime_name_tbl for object
	/// slots 8 and up.
	/// </summary>
	public byte[] emy_anime_type_tbl = new byte[11];		// 敵キャラアニメーションタイプ
	/// <summary>
	/// All 12 rows are identical; btl_cam_alpha_tra_reset picks the row from
	/// btl_default_cam_type_get, so that result must be below 12, and columns 3 to 5 become a
	/// rotation target while the roll flag is set.
	/// </summary>
	private float[,] btl_cam_dat = { { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f }, { 0.0f, 2.5f, 8.0f, 15.0f, 180.0f, 0.0f, 40.0f } };		// 戦闘シーン専用　カメラデータテーブル (位置xyz,回転xyz,画角)
	/// <summary>
	/// Default background area for map numbers 0 to 8, returned by btl_map_num_set when no change
	/// rule applies.
	/// </summary>
	private sbyte[] btl_btbg_tbl = new sbyte[9];
	/// <summary>
	/// Per map number, groups of the form area number, scroll-stop indices, then -1 or -2 as
	/// terminator; a first element below zero, as in every default entry, turns the lookup off.
	/// </summary>
	private sbyte[][] btl_btbg_chg_tbl = { new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 }, new sbyte[]{ -1 } };
	/// <summary>
	/// Enemy effect numbers that efe_pos_hosei_chk does not move to the "center" child; unlisted
	/// effects are moved.
	/// </summary>
	private short[] non_center_mov_efe_tbl;
	/// <summary>
	/// Player effect numbers that efe_pos_hosei_chk does move to the "center" child; unlisted
	/// effects keep their position.
	/// </summary>
	private short[] chr_center_mov_efe_tbl;
	/// <summary>
	/// Only the pattern array and the value 50 + field_num change from branch to branch; field_num
	/// outside 0 to 18 loads nothing.
	/// </summary>
	private void btl_map_png_set(gameSystem.GameLib app, int field_num)
	{
		if (field_num == 0) {
			image_ptn_set_name_png(app, "set", 32, btbg00_ptn, 1528, 50, 120);
		}
		else if (field_num == 1) {
			image_ptn_set_name_png(app, "set", 32, btbg01_ptn, 1528, 51, 120);
		}
		else if (field_num == 2) {
			image_ptn_set_name_png(app, "set", 32, btbg02_ptn, 1528, 52, 120);
		}
		else if (field_num == 3) {
			image_ptn_set_name_png(app, "set", 32, btbg03_ptn, 1528, 53, 120);
		}
		else if (field_num == 4) {
			image_ptn_set_name_png(app, "set", 32, btbg04_ptn, 1528, 54, 120);
		}
		else if (field_num == 5) {
			image_ptn_set_name_png(app, "set", 32, btbg05_ptn, 1528, 55, 120);
		}
		else if (field_num == 6) {
			image_ptn_set_name_png(app, "set", 32, btbg06_ptn, 1528, 56, 120);
		}
		else if (field_num == 7) {
			image_ptn_set_name_png(app, "set", 32, btbg07_ptn, 1528, 57, 120);
		}
		else if (field_num == 8) {
			image_ptn_set_name_png(app, "set", 32, btbg08_ptn, 1528, 58, 120);
		}
		else if (field_num == 9) {
			image_ptn_set_name_png(app, "set", 32, btbg09_ptn, 1528, 59, 120);
		}
		else if (field_num == 10) {
			image_ptn_set_name_png(app, "set", 32, btbg10_ptn, 1528, 60, 120);
		}
		else if (field_num == 11) {
			image_ptn_set_name_png(app, "set", 32, btbg11_ptn, 1528, 61, 120);
		}
		else if (field_num == 12) {
			image_ptn_set_name_png(app, "set", 32, btbg12_ptn, 1528, 62, 120);
		}
		else if (field_num == 13) {
			image_ptn_set_name_png(app, "set", 32, btbg13_ptn, 1528, 63, 120);
		}
		else if (field_num == 14) {
			image_ptn_set_name_png(app, "set", 32, btbg14_ptn, 1528, 64, 120);
		}
		else if (field_num == 15) {
			image_ptn_set_name_png(app, "set", 32, btbg15_ptn, 1528, 65, 120);
		}
		else if (field_num == 16) {
			image_ptn_set_name_png(app, "set", 32, btbg16_ptn, 1528, 66, 120);
		}
		else if (field_num == 17) {
			image_ptn_set_name_png(app, "set", 32, btbg17_ptn, 1528, 67, 120);
		}
		else if (field_num == 18) {
			image_ptn_set_name_png(app, "set", 32, btbg18_ptn, 1528, 68, 120);
		}
	}
	
	/// <summary>
	/// Returns btl_btbg_tbl[map_num] unless the map's change list is active and the player stands
	/// inside a scroll-stop rectangle listed in one of its groups; then it returns that group's
	/// leading area number.
	/// </summary>
	private int btl_map_num_set(gameSystem.GameLib app, int map_num)
	{
		int i;
		int j;
		int area_num = btl_btbg_tbl[map_num];
		int stop_num;
		// 9999 marks that no rectangle matched; the check against scr_stop_cnt then keeps the
		// default area.
		int map_num_sr = 9999;

		if (btl_btbg_chg_tbl[map_num][0] >= 0) 
		{
			for (i = 0; i < app.scr_stop_cnt; i++) 
			{
				// A rectangle row holds x from [0] inclusive to [2] exclusive and y from [1]
				// inclusive to [3] exclusive; the first matching row wins.
				if ((app.gchr_x[app.plyIdx] >= app.scr_stop[i][0]) && (app.gchr_x[app.plyIdx] < app.scr_stop[i][2]) &&
				    (app.gchr_y[app.plyIdx] >= app.scr_stop[i][1]) && (app.gchr_y[app.plyIdx] < app.scr_stop[i][3])) 
				{
					map_num_sr = i;
					break;
				}
			}
			if (map_num_sr < app.scr_stop_cnt) 
			{
				// Example: list {3, 0, 2, -1, 5, 1, -1} with the player in stop 1. The first group
				// reads area 3 and checks stops 0 and 2 without a match, and the for-step skips
				// the -1. The second group reads area 5 and finds stop 1, so 5 is returned.
				for (i = 0, j = 0; i < btl_btbg_chg_tbl[map_num].Length; i++) 
				{
					stop_num = btl_btbg_chg_tbl[map_num][i++];
					while ((btl_btbg_chg_tbl[map_num][i] != -1) && (btl_btbg_chg_tbl[map_num][i] != -2)) 
					{
						i++;
						if (btl_btbg_chg_tbl[map_num][i - 1] == map_num_sr) 
						{
							j = -1;
							break;
						}
					}
					if (j == -1) 
					{
						area_num = stop_num;
						break;
					}
				}
			}
		}
		return area_num;
	}
	
	/// <summary>
	/// Queues a delayed end of a held animation in the first free slot (obj_idx -1). When all
	/// 48 slots are busy, the request is dropped.
	/// </summary>
	private void obj_ani_end_set2(gameSystem.GameLib app, int obj_idx, string ani_name, int wait)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.obj_ani_end_req_dat[i, 0] == -1) 
			{
				app.obj_ani_end_req_dat[i, 0] = obj_idx;
				app.obj_ani_end_req_dat[i, 1] = wait;
				app.obj_ani_end_req_name[i] = ani_name;
				break;
			}
		}
	}
	
	/// <summary>
	/// Each call handles every busy slot of the obj_ani_end_set2 queue: a slot queued with wait 2
	/// is decremented on two calls and ends its animation on the third, then goes back to -1, 0 and
	/// "".
	/// </summary>
	private void obj_ani_end_set_chk(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.obj_ani_end_req_dat[i, 0] != -1) 
			{
				if (app.obj_ani_end_req_dat[i, 1] == 0) 
				{
					obj_ani_end_set(app, app.obj_ani_end_req_dat[i, 0], app.obj_ani_end_req_name[i]);
					app.obj_ani_end_req_dat[i, 0] = -1;
					app.obj_ani_end_req_dat[i, 1] = 0;
					app.obj_ani_end_req_name[i] = "";
				}
				else
				{
					app.obj_ani_end_req_dat[i, 1]--;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns mmode unchanged; app and idx are not read.
	/// </summary>
	private int motion_chg_chk(gameSystem.GameLib app, int idx, int mmode)
	{
		int mode;
		mode = mmode;
		return mode;
	}

	/// <summary>
	/// Switches a held animation off by name and does nothing for an empty slot or a trigger-type
	/// animation. An unknown name resolves to index 0, because both name lookups default to 0, so
	/// entry 0 is cleared if it is bool-type.
	/// </summary>
	private void obj_ani_end_set(gameSystem.GameLib app, int obj_idx, string ani_name)
	{
		int idx;
		if (GSYS.cobj_data_obj[obj_idx] != null) 
		{
			Animator self;
			if (obj_idx < 8) 
			{
				idx = btl_chr_ani_name_idx_get(ani_name);
				if (anime_type_tbl[idx] == 1) 
				{
					self = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
					self.SetBool(anime_name_tbl[idx], false);
				}
			}
			else 
			{
				idx = btl_emy_ani_name_idx_get(ani_name);
				if (emy_anime_type_tbl[idx] == 1) 
				{
					self = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
					self.SetBool(emy_anime_name_tbl[idx], false);
				}
			}
		}
	}
	
	/// <summary>
	/// Drains chr_ani_end_req, whose columns are animation index, object slot and wait. The
	/// countdown works as in obj_ani_end_set_chk, but the name always comes from anime_name_tbl.
	/// </summary>
	private void obj_ani_end_chk(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.chr_ani_end_req[i, 0] != -1) 
			{
				if (app.chr_ani_end_req[i, 2] != 0) 
				{
					app.chr_ani_end_req[i, 2]--;
				}
				else 
				{
					obj_ani_end_set(app, app.chr_ani_end_req[i, 1], anime_name_tbl[app.chr_ani_end_req[i, 0]]);
					app.chr_ani_end_req[i, 0] = -1;
					app.chr_ani_end_req[i, 1] = app.chr_ani_end_req[i, 2] = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Queues an end in chr_ani_end_req. no, obj_idx and wait are stored as sbyte, so they must
	/// stay within -128 to 127. cobj_ani_type is cleared when the request is queued, not when the
	/// end later fires, and nothing changes if all 48 slots are busy.
	/// </summary>
	private void obj_ani_end_set(gameSystem.GameLib app, int no, int obj_idx, int wait)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.chr_ani_end_req[i, 0] == -1) 
			{
				app.chr_ani_end_req[i, 0] = (sbyte)no;
				app.chr_ani_end_req[i, 1] = (sbyte)obj_idx;
				app.chr_ani_end_req[i, 2] = (sbyte)wait;
				if (cobj_ani_type[obj_idx] == no) 
				{
					cobj_ani_type[obj_idx] = 0;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Sends the base position from btl_chr_pos_dat, with ofsx added to x, to M_postTranslate2 for
	/// the handle in scr_hensu[1211 + area], and negates the x scale when btl_vector_flg_chk
	/// returns non-zero. mode is not read. Callers pass btl_chr_pos * -0.6 as ofsx, the same shift
	/// efe_pos_set uses.
	/// </summary>
	private void btl_chr_pos_reset(gameSystem.GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz)
	{
		M_postTranslate2(app.scr_hensu[1211 + app.btl_chr_area[idx]], app.btl_chr_pos_dat[idx, 0] + ofsx, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
		if (btl_vector_flg_chk(app, idx) != 0) 
		{
			M_postScale(app.scr_hensu[1211 + app.btl_chr_area[idx]], sx * -1.0f, sy, sz);
		}
		else 
		{
			M_postScale(app.scr_hensu[1211 + app.btl_chr_area[idx]], sx, sy, sz);
		}
		app.kp_add_mini_ofs_x[idx] = 0.0f;
		app.kp_add_fuyuu_ofs_y[idx] = 0.0f;
	}
	
	/// <summary>
	/// Frees every queued request for obj_idx, not just the first, so none of its pending delayed
	/// animations will fire.
	/// </summary>
	private void btl_obj_animation_req_clear(gameSystem.GameLib app, int obj_idx)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.btl_obj_ani_req[i].obj_idx == obj_idx) 
			{
				app.btl_obj_ani_req[i].obj_idx = -1;
				app.btl_obj_ani_req[i].mode = 0;
				app.btl_obj_ani_req[i].wait = 0;
				app.btl_obj_ani_req[i].fade_time = 0.0f;
				app.btl_obj_ani_req[i].ani_name = "";
			}
		}
	}

	/// <summary>
	/// Takes the first free slot and drops the request if all 48 are busy. A wait of 0 fires on the
	/// next btl_obj_animation_chk call.
	/// </summary>
	private void btl_obj_animation_req2(gameSystem.GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.btl_obj_ani_req[i].obj_idx == -1) 
			{
				app.btl_obj_ani_req[i].obj_idx = obj_idx;
				app.btl_obj_ani_req[i].mode = mode;
				app.btl_obj_ani_req[i].wait = wait;
				app.btl_obj_ani_req[i].fade_time = fade_time;
				app.btl_obj_ani_req[i].ani_name = ani_name;
				break;
			}
		}
	}
	
	/// <summary>
	/// Per call, a busy slot either fires and is reset (wait 0) or is decremented; a request queued
	/// with wait 3 fires on the fourth call.
	/// </summary>
	private void btl_obj_animation_chk(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 48; i++) 
		{
			if (app.btl_obj_ani_req[i].obj_idx != -1) 
			{
				if (app.btl_obj_ani_req[i].wait == 0) 
				{
					btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
					app.btl_obj_ani_req[i].obj_idx = -1;
					app.btl_obj_ani_req[i].mode = 0;
					app.btl_obj_ani_req[i].wait = 0;
					app.btl_obj_ani_req[i].fade_time = 0.0f;
					app.btl_obj_ani_req[i].ani_name = "";
				}
				else 
				{
					app.btl_obj_ani_req[i].wait--;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first index that the StringBuilder.Equals comparison matches, or 0 when none
	/// does, so a missing name looks the same as index 0.
	/// </summary>
	public int btl_chr_ani_name_idx_get(string ani_name)
	{
		int i, max;
		int num = 0;
		StringBuilder ani_name_sb = new StringBuilder();
		ani_name_sb.Length = 0;
		ani_name_sb.Append(ani_name);
		for (max = anime_name_tbl.Length, i = 0; i < max; i++) 
		{
			StringBuilder anime_name_tbl_sb = new StringBuilder();			
			anime_name_tbl_sb.Append(anime_name_tbl[i]);
			if (ani_name_sb.Equals(anime_name_tbl_sb)) 
			{
				num = i;
				break;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Same search as btl_chr_ani_name_idx_get, but it returns -1 when no entry matches, so callers
	/// can tell an unknown name apart.
	/// </summary>
	public int btl_chr_ani_name_idx_get2(string ani_name)
	{
		int i, max;
		int num = -1;
		StringBuilder ani_name_sb = new StringBuilder();
		ani_name_sb.Length = 0;
		ani_name_sb.Append(ani_name);
		for (max = anime_name_tbl.Length, i = 0; i < max; i++) 
		{
			StringBuilder anime_name_tbl_sb = new StringBuilder();			
			anime_name_tbl_sb.Append(anime_name_tbl[i]);
			if (ani_name_sb.Equals(anime_name_tbl_sb)) 
			{
				num = i;
				break;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Enemy counterpart of btl_chr_ani_name_idx_get, searching emy_anime_name_tbl and also
	/// defaulting to 0.
	/// </summary>
	public int btl_emy_ani_name_idx_get(string ani_name)
	{
		int i, max;
		int num = 0;
		StringBuilder ani_name_sb = new StringBuilder();
		ani_name_sb.Length = 0;
		ani_name_sb.Append(ani_name);
		for (max = emy_anime_name_tbl.Length, i = 0; i < max; i++) 
		{
			StringBuilder anime_name_tbl_sb = new StringBuilder();			
			anime_name_tbl_sb.Append(emy_anime_name_tbl[i]);
			if (ani_name_sb.Equals(anime_name_tbl_sb)) 
			{
				num = i;
				break;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Fires an animation at once: trigger for type 0, bool true for type 1. cobj_ply_motion_name
	/// records ani_name for any non-null object, even when the type value sets no parameter.
	/// </summary>
	private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
	{
		int idx;
		if (GSYS.cobj_data_obj[obj_idx] != null) 
		{
			Animator self;
			if (obj_idx < 8) 
			{
				self = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
				idx = btl_chr_ani_name_idx_get(ani_name);
				if (anime_type_tbl[idx] == 0) 
				{
					self.SetTrigger(Glb.Wk.game_system.anime_name_tbl[idx]);
				}
				else if (anime_type_tbl[idx] == 1) 
				{
					self.SetBool(Glb.Wk.game_system.anime_name_tbl[idx], true);
				}
			}
			else 
			{
				self = GSYS.cobj_data_obj[obj_idx].GetComponent<Animator>();
				idx = btl_emy_ani_name_idx_get(ani_name);
				if (emy_anime_type_tbl[idx] == 0) 
				{
					self.SetTrigger(Glb.Wk.game_system.emy_anime_name_tbl[idx]);
				}
				else if (emy_anime_type_tbl[idx] == 1) 
				{
					self.SetBool(Glb.Wk.game_system.emy_anime_name_tbl[idx], true);
				}
			}
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}
	
	/// <summary>
	/// Sets every bool-type animation in the player tables to false on slot chr, skipping only
	/// non_ani_idx; -1 skips none.
	/// </summary>
	private void chr_btl_animation_all_stop(gameSystem.GameLib app, int chr, int non_ani_idx)
	{
		int i, max;
		if (GSYS.cobj_data_obj[chr] != null) 
		{
			Animator self = GSYS.cobj_data_obj[chr].GetComponent<Animator>();
			max = anime_name_tbl.Length;
			for (i = 0; i < max; i++) 
			{
				if (anime_type_tbl[i] == 1) 
				{
					if ((non_ani_idx == -1) || (non_ani_idx != i)) 
					{
						self.SetBool(anime_name_tbl[i], false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The animation itself is delayed through the queue, but cobj_ani_type is updated at once for
	/// bool-type indices other than 6, even if the queue was full.
	/// </summary>
	private void btl_animation_req2(gameSystem.GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
	{
		btl_obj_animation_req2(app, chr, anime_name_tbl[ani_idx], fade_time, mode, wait);
		if ((GSYS.cobj_data_obj[chr] != null) && (anime_type_tbl[ani_idx] == 1) && (ani_idx != 6)) 
		{
			cobj_ani_type[chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Immediate version of btl_animation_req2 with the same rule for cobj_ani_type.
	/// </summary>
	private void btl_animation_req(int chr, int ani_idx, float fade_time, int mode = 0)
	{
		btl_obj_animation_req(chr, anime_name_tbl[ani_idx], fade_time, mode);
		if ((GSYS.cobj_data_obj[chr] != null) && (anime_type_tbl[ani_idx] == 1) && (ani_idx != 6)) 
		{
			cobj_ani_type[chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Enemy number chr maps to object slot 8 + chr; bool-type index 7 is not recorded in
	/// cobj_ani_type.
	/// </summary>
	private void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode = 0)
	{
		btl_obj_animation_req(8 + chr, emy_anime_name_tbl[ani_idx], fade_time, mode);
		if ((GSYS.cobj_data_obj[8 + chr] != null) && (emy_anime_type_tbl[ani_idx] == 1) && (ani_idx != 7)) 
		{
			cobj_ani_type[8 + chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Queues an enemy animation for slot 8 + chr and records every bool-type index in
	/// cobj_ani_type at queue time.
	/// </summary>
	private void btl_emy_animation_req2(gameSystem.GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
	{
		btl_obj_animation_req2(app, 8 + chr, emy_anime_name_tbl[ani_idx], fade_time, mode, wait);
		if ((GSYS.cobj_data_obj[8 + chr] != null) && (emy_anime_type_tbl[ani_idx] == 1)) 
		{
			cobj_ani_type[8 + chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Writes efe_pos in hundredths, truncated to int. Example for a player with base x 1.5 and
	/// btl_chr_pos 1: (1.5 - 0.6) * 100 = 90. Mode 2 uses the live world position of the
	/// character's object instead when it exists.
	/// </summary>
	private void efe_pos_set(gameSystem.GameLib app, int idx, int mode)
	{
		if (idx < app.btl_ply_max) 
		{
			app.efe_pos[0] = (int)((app.btl_chr_pos_dat[idx, 0] + (app.btl_chr_pos[idx] * -0.6f)) * 100.0f);
			app.efe_pos[1] = (int)(app.btl_chr_pos_dat[idx, 1] * 100.0f);
			app.efe_pos[2] = (int)(app.btl_chr_pos_dat[idx, 2] * 100.0f);
			if ((mode == 2) && (GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[idx]]] != null)) 
			{
				app.efe_pos[0] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[idx]]].transform.position.x * 100.0f);
				app.efe_pos[1] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[idx]]].transform.position.y * 100.0f);
				app.efe_pos[2] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[idx]]].transform.position.z * 100.0f);
			}
		}
		else 
		{
			// Enemies take their position from emy_pos_get with area minus 6, and z also gets
			// btl_chr_pos_ofsz added.
			app.efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 6, 0) * 100.0f);
			app.efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 6, 1) * 100.0f);
			app.efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx] - 6, 2) + app.btl_chr_pos_ofsz[idx]) * 100.0f);
		}
	}

	/// <summary>
	/// Caches, per character, the index of the first child transform named "center" in
	/// GetComponentsInChildren order, or -1 if there is none or no object. chr_idx -1 handles all
	/// characters. With btl_ply_max 4, character 5 maps to object slot 9.
	/// </summary>
	private void efe_pos_hosei_data_init(gameSystem.GameLib app, int chr_idx = -1)
	{
		int i;
		int j;
		int max;
		int start = 0;
		int end = app.btl_chr_max;
		if (chr_idx != -1) 
		{
			start = chr_idx;
			end = chr_idx + 1;
		}
		StringBuilder name = new StringBuilder();
		Transform[] self;
		for (j = start; j < end; j++) 
		{
			app.center_trans_idx_keep[j] = -1;
			if (j >= app.btl_ply_max) 
			{
				if (GSYS.cobj_data_obj[8 + j - app.btl_ply_max] != null) 
				{
					name.Length = 0;
					name.Append("center");
					self = GSYS.cobj_data_obj[8 + j - app.btl_ply_max].GetComponentsInChildren<Transform>();
					max = self.Length;
					for (i = 0; i < max; i++) 
					{
						StringBuilder sb2 = new StringBuilder();
						sb2.Append(self[i].gameObject.name);
						if (name.Equals(sb2)) 
						{
							app.center_trans_idx_keep[j] = (short)i;
							break;
						}
					}
				}
			}
			else if (GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[j]]] != null) 
			{
				name.Length = 0;
				name.Append("center");
				self = GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[j]]].GetComponentsInChildren<Transform>();
				max = self.Length;
				for (i = 0; i < max; i++) 
				{
					StringBuilder sb2 = new StringBuilder();
					sb2.Append(self[i].gameObject.name);
					if (name.Equals(sb2)) 
					{
						app.center_trans_idx_keep[j] = (short)i;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 1 after rewriting efe_pos from the cached "center" transform, otherwise 0, and acts
	/// only in battle with a cached index. The transform array is fetched again and indexed by the
	/// cached position, so the hierarchy must not change after efe_pos_hosei_data_init. efe_no -1
	/// subtracts the center's x and y from the current efe_pos and leaves z alone: 250 with center
	/// x 1.2 becomes 250 - 120 = 130.
	/// </summary>
	private int efe_pos_hosei_chk(gameSystem.GameLib app, int idx, int efe_no)
	{
		int i;
		int num = 0;
		int max;
		if (app.battle_flg && (app.center_trans_idx_keep[idx] != -1)) 
		{
			if (idx >= app.btl_ply_max) 
			{
				if (GSYS.cobj_data_obj[8 + idx - app.btl_ply_max] == null) 
				{
					return num;
				}
				max = non_center_mov_efe_tbl.Length;
				for (i = 0; i < max;  i++) 
				{
					if (non_center_mov_efe_tbl[i] == efe_no) 
					{
						break;
					}
				}
			}
			else 
			{
				if (GSYS.gobj3d_tbl[(int)app.scr_hensu[1211 + app.btl_chr_area[idx]]] == null) 
				{
					return num;
				}
				max = chr_center_mov_efe_tbl.Length;
				for (i = 0; i < max;  i++) 
				{
					if (chr_center_mov_efe_tbl[i] == efe_no) 
					{
						break;
					}
				}
				// Maps a player-table hit to max and a miss to max - 1, so the shared i == max
				// test below moves only listed effects, the opposite of the enemy rule.
				if (i != max) 
				{
					i = max;
				}
				else 
				{
					i = max - 1;
				}
			}
			if ((i == max) || (efe_no == -1)) 
			{
				Transform[] self;
				if (idx >= app.btl_ply_max) 
				{
					self = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].GetComponentsInChildren<Transform>();
				}
				else 
				{
					self = GSYS.cobj_data_obj[(int)app.scr_hensu[1211 + app.btl_chr_area[idx]]].GetComponentsInChildren<Transform>();
				}
				Vector3 pos = self[(int)app.center_trans_idx_keep[idx]].gameObject.transform.position;
				if (efe_no == -1) 
				{
					app.efe_pos[0] = app.efe_pos[0] - (int)(pos.x * 100.0f);
					app.efe_pos[1] = app.efe_pos[1] - (int)(pos.y * 100.0f);
				}
				else 
				{
					app.efe_pos[0] = (int)(pos.x * 100.0f);
					app.efe_pos[1] = (int)(pos.y * 100.0f);
					app.efe_pos[2] = (int)(pos.z * 100.0f);
				}
				num = 1;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Mode 1 covers enemies, mode 2 all characters, and any other mode players only. Colour is
	/// restored at alpha 1.0 and btl_chr_alpha is set to 100; enemies with hp 0 or less are
	/// skipped.
	/// </summary>
	private void btl_cha_alpha_reset(gameSystem.GameLib app, int mode)
	{
		int i;
		int start = 0;
		int end = app.btl_ply_max;
		if (mode == 1) 
		{
			start = app.btl_ply_max;
			end = app.btl_chr_max;
		}
		else if (mode == 2) 
		{
			end = app.btl_chr_max;
		}
		for (i = start; i < end; i++) 
		{
			if ((app.btl_chr_hp[i] > 0) || (i < app.btl_ply_max)) 
			{
				g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1.0f, 0);
				app.btl_chr_alpha[i] = 100;
			}
		}
	}
	
	/// <summary>
	/// For players, requests alpha 100, or 0 when bit 524288 is set. Those with non-zero
	/// btl_chr_alpha and bit 16777216 clear are re-placed, and the acting character
	/// (btl_act_que_tbl[0]) is rotated back to columns 3 to 5 of its position data while the roll
	/// flag is set.
	/// </summary>
	private void btl_alpha_pos_reset(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < app.btl_ply_max; i++) 
		{
			if (i < app.btl_ply_max) 
			{
				if ((app.btl_chr_flg[i] & 524288) == 0) 
				{
					btl_chr_alpha_req_set(app, i, 100, 1, 0);
				}
				else 
				{
					btl_chr_alpha_req_set(app, i, 0, 1, 0);
				}
			}
		}
		for (i = 0; i < app.btl_ply_max; i++) 
		{
			if ((app.btl_chr_alpha[i] != 0) && ((app.btl_chr_flg[i] & 16777216) == 0)) 
			{
				btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * -0.6f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				if (app.btl_efe_cam_roll_flg && (i == app.btl_act_que_tbl[0])) 
				{
					btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
				}
			}
		}
	}
	
	/// <summary>
	/// Camera types 31, 35 and 36 restore only the acting character's colour. Otherwise this runs
	/// only when btl_pha is 6, setting visible players to alpha 1.0 or 0.0 by bit 524288 and
	/// re-placing them as btl_alpha_pos_reset does.
	/// </summary>
	private void btl_alpha_pos_rreset(gameSystem.GameLib app)
	{
		int i;
		if ((app.btl_gcam_type == 31) || (app.btl_gcam_type == 36) || (app.btl_gcam_type == 35)) 
		{
			g3d_col_set_chr(app, app.btl_chr_area[(int)app.btl_act_que_tbl[0]], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 2], 1.0f, 0);
		}
		else if (app.btl_pha == 6) 
		{
			for (i = 0; i < app.btl_ply_max; i++) 
			{
				if (app.btl_chr_alpha[i] != 0) 
				{
					if ((app.btl_chr_flg[i] & 524288) == 0) 
					{
						g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1.0f, 0);
					}
					else 
					{
						g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 0.0f, 0);
					}
					if ((app.btl_chr_flg[i] & 16777216) == 0) 
					{
						btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * -0.6f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
						if (app.btl_efe_cam_roll_flg && (i == app.btl_act_que_tbl[0])) 
						{
							btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Requests alpha for every character, with enemies skipped once btl_short_cut_num reaches 16.
	/// Living players and enemies without bit 524288 get 100, or in mode 1 their current
	/// btl_chr_alpha, and the rest get 0. It then re-places characters, restores the attacker's
	/// rotation, resets the camera unless mode is 1, and updates the ambient light timer.
	/// </summary>
	private void btl_cam_alpha_tra_reset(gameSystem.GameLib app, int mode)
	{
		int i;
		
		for (i = 0; i < app.btl_chr_max; i++) 
		{
			if ((app.btl_short_cut_num < 16) || (i < app.btl_ply_max)) 
			{
				if ((app.btl_chr_flg[i] & 524288) == 0) 
				{
					if ((app.btl_chr_hp[i] > 0) || (i < app.btl_ply_max)) 
					{
						if (mode != 1) 
						{
							btl_chr_alpha_req_set(app, i, 100, 1, 0);
						}
						else 
						{
							btl_chr_alpha_req_set(app, i, app.btl_chr_alpha[i], 1, 0);
						}
					}
					else 
					{
						btl_chr_alpha_req_set(app, i, 0, 1, 0);
					}
				}
				else 
				{
					btl_chr_alpha_req_set(app, i, 0, 1, 0);
				}
			}
		}
		for (i = 0; i < app.btl_ply_max; i++) 
		{
			// 17301504 is 16777216 + 524288, so either bit blocks the position reset.
			if ((app.btl_chr_alpha[i] != 0) && ((app.btl_chr_flg[i] & 17301504) == 0)) 
			{
				btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * -0.6f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				if (app.btl_efe_cam_roll_flg && (i == app.btl_act_que_tbl[0])) 
				{
					btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
				}
			}
		}
		// Enemy object slot is 8 + i - btl_ply_max; dead or bit-524288 enemies are placed 7 higher
		// on y.
		if (app.btl_short_cut_num < 16) 
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++) 
			{
				if ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i] & 524288) == 0)) 
				{
					M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
				}
				else 
				{
					M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1) + 7.0f, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
				}
				app.kp_add_fuyuu_ofs_y[i] = 0.0f;
				app.stat_icon_draw_time[i - app.btl_ply_max] = 0;
			}
		}
		// Runs once per attack request: atk_rot_req_flg is cleared after the rotation, and only
		// when bit 16 of other_flg is clear and the actor is a player.
		if (((app.other_flg & 16) == 0) && app.atk_rot_req_flg && (app.btl_act_que_tbl[0] < app.btl_ply_max)) 
		{
			btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 4], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 5]), 5, 0);
			app.atk_rot_req_flg = false;
		}
		if (mode != 1) 
		{
			// The old default type is read before btl_default_cam_type_get, so in mode 2
			// set_3d_camera gets 1 as its third argument only when the default changed.
			int now_def_type = app.now_def_cam_type;
			i = btl_default_cam_type_get(app, 1);
			// While the roll flag is set, a rotation request for 22 towards the default
			// camera's columns 3 to 5 replaces set_3d_camera, and the flag is cleared.
			if (app.btl_efe_cam_roll_flg) 
			{
				btl_chr_rotate_req_set(app, 22, new Vector3(btl_cam_dat[i, 3], btl_cam_dat[i, 4], btl_cam_dat[i, 5]), 8, 0);
				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = i;
			}
			else if ((mode == 2) && (i != now_def_type)) 
			{
				set_3d_camera(app, i, 1, 0, 0);
			}
			else 
			{
				set_3d_camera(app, i, 0, 0, 0);
			}
		}
		// The 20-tick ambient light timer starts only if a skill effect was on, and the flag is
		// cleared on every call.
		if (app.skl_effect_on) 
		{
			app.ambient_light_chg_tim = 20;
		}
		app.skl_effect_on = false;
	}
	
	private void skl_item_act_set(gameSystem.GameLib app, int mode, byte top_target_flg, int skl_tag, int wait)
	{
	}
	
	private float btl_efe_size_get(gameSystem.GameLib app, int idx)
	{
		float f = 1.0f;
		return f;
	}
}
