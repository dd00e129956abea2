/*
 * Holds battle-wide state shared across the gameSystem partial class and draws the battle
 * characters each frame. That state covers the 3D object slots, the acting character and target
 * used by effects, per-effect-buffer copies, and fixed name and data tables. btl_char_disp maps
 * each player's formation slot and each enemy index to an object slot and requests it to be drawn.
 * tairetu_koritu_chk and tairetu_tandoku_chk keep the six formation slots scr_hensu[1211..1216]
 * consistent: 1211+i is the front of column i, and 1211+i+3 is the back slot behind it.
 */
using UnityEngine;

public partial class gameSystem
{
	// 3Dオブジェクト (0..7 味方 8..14 敵 126..131 影) cobj_data_del_flg と同じ数
	public GameObject[] cobj_data_obj = new GameObject[500];
	// オブジェクトごとの再生中モーション名
	public string[] cobj_ply_motion_name = new string[500];

	// 戦闘中フラグ
	public bool game_btl_flg;
	// 戦闘テクスチャ開放フラグ (btl_fbx_tex_reset で作り直す)
	public bool btl_release_tex_flg;
	public bool btl_release_tex_flg2;
	// 敵テクスチャpng読み込み済み
	public bool emy_tex_png_flg;
	// ★3演出削除リクエスト
	public bool req_star3_efe_delete;

	// 最終ゲージ長
	public int final_gage_len;

	// タグ種別フラグ (1 << tag, 1フレームのみ有効)
	public int tag_typ_flg;

	//オートモード用カウンター
	public int battle_auto_wait;
	public int battle_auto_trg;
	public int battle_semi_auto_trg;
	public int battle_waza_trg;
	public int battle_auto_cancel;

	// 演出の対象(行動中キャラ)
	public GameObject now_act_ply_obj;
	public byte now_act_ply_obj_idx;
	public Vector3 now_act_ply_pos;
	public Vector3 now_act_ply_scale;
	public string now_ply_motion_name = string.Empty;
	// act_mode != 0 の演出で使う行動キャラ
	public GameObject now_act_ply_obj2;
	public byte now_act_ply_obj_idx2;
	public Vector3 now_act_ply_pos2;
	public string now_ply_motion_name2 = string.Empty;
	// 演出のターゲット
	public GameObject now_tag_obj;
	public Vector3 now_tag_pos;
	public string del_motion_name = string.Empty;

	// 演出バッファ(200)ごとのファイル番号と行動キャラの控え
	public short[] efe_buff_data_efe_file_no = new short[200];
	public byte[] kp_now_act_ply_obj_idx = new byte[200];
	public GameObject[] kp_now_act_ply_obj = new GameObject[200];
	public string[] kp_now_ply_motion_name = new string[200];
	public Vector3[] kp_now_act_ply_pos = new Vector3[200];
	public Vector3[] kp_now_act_ply_scale = new Vector3[200];
	// 演出カメラ
	public bool efe_cam_idx_off_flg;

	// 戦闘スプライト画像番号 (課金ショップの 57,58)
	public const int IMAGE_NO_SPR_BATTLE = 57;
	public const int IMAGE_NO_SPR_BATTLE2 = 58;

	// 名前・説明テーブル
	// GameLib の配列長に使うので null にしない (データは未設定)
	public static string[] skill_name_tbl = { "ファイア", "ヒール", "", "", "", "", "", "", "", "", "", "", "", "", "にらみ" };	// スキル名 (skill_data_tbl と同じ行数)
	public static string[] skill_setumei_tbl = { "敵１体に炎のダメージを与える。", "", "味方１人のＨＰを回復する。", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "敵１体の力を下げる。", "" };	// スキル説明 (スキル番号*2+ページ)
	public static string[] zoku_name_tbl = { "炎", "水", "風", "光", "闇" };	// 属性名 (zoku_lv_idx と同じ 5 つ)
	string[] emy_leader_setumei_tbl;					// 敵リーダー効果説明
	string[] monster_name_tbl = { "", "", "スライム", "コウモリ" };	// モンスター名 (0,1,4,8 は倒すと全体が倒れるリーダー)

	// 難易度(scr_flg[140])ごとの敵補正率
	int[] game_lv_late = { 80, 100, 150, 200 };			// 攻撃
	int[] game_lv_spd_late = { 90, 100, 110, 120 };		// 素早さ
	int[] game_lv_def_late = { 80, 100, 150, 200 };		// 防御
	// 魔王レベル段階のしきい値
	short[] maou_lv_msg_num;

	// 行動入力ごとのコマンド並び
	short[][] btl_com_tbl;
	// 敵のターゲットを取る力 (確率,値)の並び
	short[][] btl_mon_thk_tbl = { new short[]{ 0 } };
	sbyte[][] btl_mon_tag_thk_tbl = { new sbyte[]{ 100, 0 } };

	// 初期データ
	short[] default_sinraido = { 100, 100, 100, 100, 100 };							// 神雷同
	short[][] ini_zoku_data = { new short[]{ 0, 0, 0 }, new short[]{ 0, 0, 0 }, new short[]{ 0, 0, 0 }, new short[]{ 0, 0, 0 } };							// キャラごとの属性レベル初期値

	// 闘技場専用モンスター
	short[] tougijyou_senyou_monster = { };	// (このデータの闘技場には専用モンスターなし)
	// 武器アイコン (外見変更装備)
	short[] rwep_icon_tbl;

	/// <summary>
	/// 戦闘キャラの表示
	/// </summary>
	void btl_char_disp(GameLib app)
	{
		int i;
		int obj;

		for (i = 0; i < app.btl_chr_max; i++)
		{
			if (i < app.btl_ply_max)
			{
				// The player's formation slot (btl_chr_area) selects the object number from
				// scr_hensu. A negative value means the player has no object, so nothing is drawn
				// for it.
				obj = app.scr_hensu[1211 + app.btl_chr_area[i]];
				if (obj < 0)
				{
					continue;
				}
				btl_chr_2d_pos_set(app, i, obj);
				if (GSYS.cobj_data_obj[obj] != null)
				{
					g3d_req(GSYS.cobj_data_obj[obj]);
				}
				// 後列(おとも)
				if (app.btl_chr_area[i] < 3 && app.scr_hensu[1211 + app.btl_chr_area[i] + 3] != -1 && GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[i] + 3]] != null)
				{
					// Front-row players (area 0-2) also draw the back-row companion in slot
					// area+3, when that slot is filled and its object exists.
					g3d_req(GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[i] + 3]]);
				}
			}
			else
			{
				// Enemies map to objects from 8 upward: the first enemy (i == btl_ply_max) uses
				// object 8.
				obj = 8 + i - app.btl_ply_max;
				btl_chr_2d_pos_set(app, i, obj);
				// 倒れた敵は消える演出の間だけ表示
				if (app.btl_chr_hp[i] > 0 || app.btldeathTime != 0)
				{
					emy_draw_ptn_sub(app, i, 0, 0, app.btl_chr_down_x[i], app.btl_chr_down_y[i], 0, 0);
				}
				// HP bars stop once the result screen starts or the battle has ended, even for
				// enemies that are still alive.
				if (app.btl_chr_hp[i] > 0 && !app.result_start_flg && !app.btl_end_flg)
				{
					emy_hp_bar_draw(app, i);
				}
			}
		}
		if (app.btldeathTime > 0)
		{
			// Counts down by one per call, so btldeathTime is the number of frames defeated
			// enemies stay visible.
			app.btldeathTime--;
		}
		// 待ちの明けたエフェクトを発生させる (フィールドの paint_scr と同じ)
		draw_req_effect(0, 500);
	}

	/// <summary>
	/// 隊列の孤立チェック (PRSET)
	/// パーティにいて隊列にいないキャラを空いている場所に置き、前列が空いた後列を前に出す
	/// </summary>
	void tairetu_koritu_chk(GameLib app)
	{
		int i;
		int k;
		int chr;

		for (i = 0; i < 6; i++)
		{
			chr = app.scr_hensu[430 + i];
			// Skips empty party slots and characters already in the formation; tairetu_idx_get
			// returning -1 means the character is not placed.
			if (chr < 0 || tairetu_idx_get(app, chr) != -1)
			{
				continue;
			}
			// 人は前列、おとも(5以上)は後列から探す
			for (k = 0; k < 6; k++)
			{
				// Characters below 5 try slots 0,1,2,3,4,5 in that order, and the others try
				// (k+3)%6 = 3,4,5,0,1,2. If every slot is full, the character stays unplaced.
				if (app.scr_hensu[1211 + (chr < 5 ? k : (k + 3) % 6)] == -1)
				{
					app.scr_hensu[1211 + (chr < 5 ? k : (k + 3) % 6)] = (short)chr;
					break;
				}
			}
		}
		tairetu_tandoku_chk(app);
	}

	/// <summary>
	/// 隊列の単独チェック (COF)
	/// 前列が空いて後列だけになった場所は後列を前に出す
	/// </summary>
	void tairetu_tandoku_chk(GameLib app)
	{
		int i;

		for (i = 0; i < 3; i++)
		{
			if (app.scr_hensu[1211 + i] == -1 && app.scr_hensu[1211 + i + 3] != -1)
			{
				// Moves the back character forward and empties its old slot, so no column is left
				// with only a back member.
				app.scr_hensu[1211 + i] = app.scr_hensu[1211 + i + 3];
				app.scr_hensu[1211 + i + 3] = -1;
			}
		}
	}
}
