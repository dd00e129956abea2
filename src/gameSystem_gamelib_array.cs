/*
 * Declares, inside the nested GameLib class, a large set of public arrays with fixed lengths and
 * no methods. Each field initializer runs in declaration order when a GameLib is constructed, so
 * every buffer exists from then on. Numeric elements start at zero, bool elements at false, and
 * reference elements at null. Rectangular arrays such as [12, 3] are allocated in full. Jagged
 * arrays get only their outer array, and each inner row stays null until it is assigned. Many
 * arrays come in groups that share a length, so one index range is valid across a whole group.
 */
using System.Text;
using UnityEngine;

//****************************************************************
// ゲームライブラリ
public partial class gameSystem
{
	public partial class GameLib
	{
		/// <summary>
		/// soft_label, menu_return, menu_end and c_menu_return all have two slots. The strings
		/// start as null and the sbyte slots as 0. An sbyte holds only -128 to 127, so any value
		/// stored in one must fit that range.
		/// </summary>
		public string[] soft_label = new string[2];
		public sbyte[] menu_return = new sbyte[2];
		public sbyte[] menu_end = new sbyte[2];
		public sbyte[] c_menu_return = new sbyte[2];
		/// <summary>
		/// All 200 flags start false. An index outside 0..199 throws IndexOutOfRangeException
		/// rather than growing the array.
		/// </summary>
		public bool[] texture_load_flg = new bool[200];
		/// <summary>
		/// This is the only string array here whose slots are filled with string.Empty at
		/// construction. Other string arrays, such as now_scr_msg and any_str, start with null
		/// elements, so reading one before assignment gives null rather than an empty string.
		/// </summary>
		public string[] dia_sub_str = {string.Empty,string.Empty,string.Empty,string.Empty,string.Empty};
		
		/// <summary>
		/// now_scr_msg and save_now_scr_msg both have four slots, so an element-by-element copy
		/// between them stays in bounds. They are separate arrays, so writing a slot in one never
		/// changes the other.
		/// </summary>
		public string[] now_scr_msg = new string[4];						// シナリオ文字列
		public string[] save_now_scr_msg = new string[4];
		/// <summary>
		/// scr_keep_msg, scr_keep_msg_code_flg and scr_keep_name_idx share the length 150, so any
		/// index from 0 to 149 is valid in all three. scr_keep_msg_line has only four slots and
		/// does not share that range.
		/// </summary>
		public string[] scr_keep_msg = new string[150];						// システムメッセージ
		public int[] scr_keep_msg_code_flg = new int[150];
		public int[] scr_keep_msg_line = new int[4];						// 履歴の行数
		public short[] scr_keep_name_idx = new short[150];					// システムメッセージの話者
		public int[] scr_msg_draw_flg = new int[4];							// メッセージ戻りを行ったか
		/// <summary>
		/// The 256 slots are signed bytes. A value from 128 to 255 does not fit without a narrowing
		/// cast, which wraps it to a negative number.
		/// </summary>
		public sbyte[] sys_save = new sbyte[256];							// キーコンフィグ等の保存に使う一時保存

		public short[] menu_save_otomo_img_keep = new short[3];

		/// <summary>
		/// btl_act_que_tbl and every btl_chr_* array that follows are sized 12, so the same index
		/// from 0 to 11 is valid across all of them.
		/// </summary>
		public short[] btl_act_que_tbl = new short[12];						// コマンド決定順
		//キャラクター配置座標
		
		public short[] btl_chr_pos = new short[12];							// 座標配置番号
		public short[] btl_chr_area = new short[12];						// 配置エリア番号
		public short[] btl_chr_down_x = new short[12];						// 戦闘キャラ下部座標
		public short[] btl_chr_down_y = new short[12];
		public short[] btl_chr_cen_x = new short[12];						// 戦闘キャラ中心座標
		public short[] btl_chr_cen_y = new short[12];
		public short[] btl_chr_cen_xd = new short[12];						// 戦闘キャラX中心ズレ量
		
		/// <summary>
		/// These four map tables each have 256 outer slots but no inner rows yet. Indexing
		/// map_ex_data[i][j] before row i is assigned throws NullReferenceException. Rows may also
		/// differ in length, since nothing here fixes their size.
		/// </summary>
		public sbyte[][] map_emy_data = new sbyte[256][];					// ブロック情報					
		public short[][] map_ex_data = new short[256][];					// ギミック情報
		public short[][] map_ex2_data = new short[256][];					// ギミック情報.2
		public short[][] map_ex_data_hit = new short[256][];				// ギミックヒット情報
		
		/// <summary>
		/// The v2_scr_* and v2_mini_scr_* arrays all hold two int slots starting at 0, so index 0
		/// and index 1 are each a complete set of these values.
		/// </summary>
		public int[] v2_scr_x = new int[2];
		public int[] v2_scr_y = new int[2];
		public int[] v2_scr_min_x = new int[2];
		public int[] v2_scr_min_y = new int[2];
		public int[] v2_scr_max_x = new int[2];
		public int[] v2_scr_max_y = new int[2];
		public int[] v2_scr_put_size_x = new int[2];
		public int[] v2_scr_put_size_y = new int[2];
		public int[] v2_scr_ofs_x = new int[2];
		public int[] v2_scr_ofs_y = new int[2];
		
		public int[] v2_scr_put_dot_size_x = new int[2];
		public int[] v2_scr_put_dot_size_y = new int[2];
		public int[] v2_mini_scr_x = new int[2];
		public int[] v2_mini_scr_y = new int[2];
		public int[] v2_mini_scr_put_size_x = new int[2];
		public int[] v2_mini_scr_put_size_y = new int[2];
		public int[] v2_mini_scr_put_dot_size_x = new int[2];
		public int[] v2_mini_scr_put_dot_size_y = new int[2];
		
		/// <summary>
		/// scr_stop has 50 outer slots whose short rows are null until assigned.
		/// </summary>
		public short[][] scr_stop = new short[50][];
		public string[] any_str = new string[4];									// バッファ文字列
		/// <summary>
		/// diaStr and diaSubStr start as string.Empty, not null, so calls such as Length work
		/// before their first assignment.
		/// </summary>
		public string diaStr			= string.Empty;
		public string diaSubStr			= string.Empty;
		
		/// <summary>
		/// all_ptn is exactly four times as long as all_idx (4 × 1743 = 6972).
		/// </summary>
		public short[] all_ptn = new short[6972];
		public short[] all_idx = new short[1743];
		public sbyte[] img_type_tbl = new sbyte[61];
		public sbyte[] resDat = new sbyte[1200];
		/// <summary>
		/// efe_draw_slide_x and efe_draw_slide_spd share 32 slots.
		/// </summary>
		public short[] efe_draw_slide_x = new short[32];
		public short[] efe_draw_slide_spd = new short[32];
		/// <summary>
		/// mov_yuka_x, mov_yuka_y and mov_yuka_chk_chr share two slots.
		/// </summary>
		public short[] mov_yuka_x = new short[2];								// 乗っているオブジェクトのX座標を取得
		public short[] mov_yuka_y = new short[2];
		public short[] mov_yuka_chk_chr = new short[2];							// 座標を取ってきたキャラを参照
		
		public sbyte[] trwWlk = new sbyte[2];

		/// <summary>
		/// This is 524288 signed bytes (512 KiB), allocated at construction whether or not it is
		/// used. It is the largest single buffer in this class.
		/// </summary>
		public sbyte[] any_buff = new sbyte[524288];
		/// <summary>
		/// The three shop lists share 450 slots. Prices are int, but item numbers and counts are
		/// short, so those two cannot exceed 32767.
		/// </summary>
		public short[] shop_item_list = new short[450];						// ショップのアイテム
		public int[] shop_price_list = new int[450];						// ショップのアイテム値段
		public short[] shop_buy_num_list = new short[450];					// ショップのアイテム購入個数既定値
		
		/// <summary>
		/// chr_ani_end_req [48, 3], obj_ani_end_req_dat [48, 2], obj_ani_end_req_name and
		/// btl_obj_ani_req all have a first dimension of 48. The names start as null.
		/// </summary>
		public sbyte[,] chr_ani_end_req = new sbyte[48, 3];						//物体アニメーション要求
		public int[,] obj_ani_end_req_dat = new int[48, 2];
		public string[] obj_ani_end_req_name = new string[48];
		public gameSystem.ObjAniReq[] btl_obj_ani_req = new gameSystem.ObjAniReq[48];	
		/// <summary>
		/// have_item_list has the same 450 length as the shop lists. have_item_list2 is a separate
		/// array with only 150 slots.
		/// </summary>
		public short[] have_item_list = new short[450];								// 所持アイテム
		public short[] have_item_list2 = new short[150];									// 所持アイテム（アイテム欄用配列）
		/// <summary>
		/// map_worp has 102 outer slots, each a null sbyte row until assigned.
		/// </summary>
		public sbyte[][] map_worp = new sbyte[102][];									// マップ遷移情報
		
		public short[] tmp_hensu = new short[635];									// 一時変数２(ポチ変数)

		/// <summary>
		/// sav_tmp_dat and sav_tmp_dat_name have five outer slots each, and all inner rows start as
		/// null.
		/// </summary>
		public short[][] sav_tmp_dat = new short[5][];								// スキン初期回収用の一時データ
		public string[][] sav_tmp_dat_name = new string[5][];						// 同上名前

		/// <summary>
		/// The length is read from gameSystem.skill_name_tbl.Length once, when a GameLib is
		/// constructed, and skill_cool_time's second dimension is sized the same way. An array
		/// length never changes afterward, so if the static table is later replaced with a longer
		/// one, indexes past the old length throw. If skill_name_tbl is null at construction, the
		/// initializer throws NullReferenceException.
		/// </summary>
		public short[] bh_item_list = new short[gameSystem.skill_name_tbl.Length];	// ブレインで使用できるスキルの表示リスト

		// 0906
		public sbyte[] auto_brain_hosei_chk = new sbyte[6];							// オートで行動ターン数を伸長するかどうかのフラグ
		/// <summary>
		/// auto_brain_hosei_chk and brain_action_time share six slots.
		/// </summary>
		public sbyte[] brain_action_time = new sbyte[6];							// ブレインでの行動量（順番）

		// 0910
		public short[] btbg_act_koma = new short[30];								// 背景行動コマ数

		// 1020 キャラ名取得
		public string[] ply_name_tbl = new string[8];

		/// <summary>
		/// All 8 × 14 = 112 cells exist from construction and start at 0. Unlike a jagged array, no
		/// row needs to be allocated first.
		/// </summary>
		public sbyte[,] job_brain_tbl = new sbyte[8, 14];							// 0224 戦闘時ブレインの優先順位
		
		public sbyte[] sort_chr_tbl = new sbyte[6];									// 1124 メンバーチェンジ用フラグ

		public short[] input_name = new short[18];									// 1119 生存フラグ
		
		/// <summary>
		/// map_item_max_keep_tbl has four null rows. tbox_map_idx_tbl is a flat 32-slot array.
		/// </summary>
		public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];						// 1123 宝箱最大数退避
		public sbyte[] tbox_map_idx_tbl = new sbyte[32];									// 1123 宝箱最大数退避元
		public short[] btl_emy_lv = new short[4];									// 1123 敵レベル

		/// <summary>
		/// monster_dat_tbl has four outer slots with null int rows. monster_dat_tbl_uni is a flat
		/// 22-slot array.
		/// </summary>
		public int[][] monster_dat_tbl = new int[4][];									// 1211 戦闘中の本当のモンスターのデータ
		public int[] monster_dat_tbl_uni = new int[22];										// 1211 敵専用パラメータ
		
		public short[] now_monster_group_tbl = new short[4];						// 1213 全モンスターグループ番号バックアップ
		/// <summary>
		/// The first dimension of 4 matches now_monster_group_tbl, and each of those four indexes
		/// has three more slots here.
		/// </summary>
		public short[,] now_monster_group_keep_tbl = new short[4, 3];				// 1213 全モンスターグループ番号バックアップ(自由2,3番目)

		public int[] efe_para_fix = new int[4];												// 0119 持ってこれなかったパラメータを持っておく

		public int[] e_pos = new int[2];
		
		public short[,] main_koudou_data = new short[2, 4];							// メイン製作所の項目数
	
		// 継承系
		public
			short[][] _tex_size = new short[300][];

		/// <summary>
		/// srnd_x, srnd_y, srnd_z and srnd_w each hold two 64-bit slots, and all eight values start
		/// at 0.
		/// </summary>
		public long[] srnd_x = new long[2];
		public long[] srnd_y = new long[2];
		public long[] srnd_z = new long[2];
		public long[] srnd_w = new long[2];

		/// <summary>
		/// All 256 long entries are zero after construction, and nothing in this declaration fills
		/// them.
		/// </summary>
		public long[] crc_table = new long[256];

		/// <summary>
		/// getItem, getItemEmyLv, getItemRareLv and getWepSetIdx share 27 slots.
		/// </summary>
		public short[] getItem = new short[27];
		public short[] getItemEmyLv = new short[27];
		public short[] getItemRareLv = new short[27];
		public short[] getWepSetIdx = new short[27];

		public short[] image_ptn = new short[117];									// 0424 ステータスウィンドウ画像ナンバー

		// 0623
		public short[] keep_wep_tbl = new short[5];									// 武器選択肢退避
		/// <summary>
		/// keep_amr_tbl, keep_ace_tbl, keep_ace2_tbl and keep_ace3_tbl have the same five-slot
		/// length as keep_wep_tbl.
		/// </summary>
		public short[] keep_amr_tbl = new short[5];									// 防具選択肢退避
		public short[] keep_ace_tbl = new short[5];									// アクセ選択肢退避
		public short[] keep_ace2_tbl = new short[5];
		public short[] keep_ace3_tbl = new short[5];

		public int[] ret_btl_pha = new int[5];										// 0715 戦闘関数呼び出し直前のphaを退避。実際はP2拡張用のpha[2]で代用

		/// <summary>
		/// keep_death_hp has four int slots, while btl_chr_hp has twelve, so not every btl_chr_*
		/// index is valid here.
		/// </summary>
		public int[] keep_death_hp = new int[4];									// 1019 少しでもダメージが入る前にkeepしておくHP
		/// <summary>
		/// draw_2d_req_efe_tbl has 100 outer slots, and each int row is null until assigned.
		/// </summary>
		public int[][] draw_2d_req_efe_tbl = new int[100][];							// 1021 描画要求リスト

		// 0201 盗まれたアイテム
		public short[] steal_item_no = new short[16];

		// 0311 敵増援フラグ
		public short[] btl_emy_no = new short[4];

		public short[] takara_spd = new short[4];									// フォロー区用宝箱変身スピード

		/// <summary>
		/// takara_item_idx is [4, 2], while takara_item_idx_kp and takara_item_idx_kp2 are [4, 3].
		/// Only the two kp arrays share a shape.
		/// </summary>
		public short[,] takara_item_idx = new short[4, 2];							// 宝箱から出すアイテム管理

		// 0321 宝箱のアイテムを共有しないようにする
		public short[,] takara_item_idx_kp = new short[4, 3];
		/// <summary>
		/// Because takara_item_idx_kp2 has the same rank and size as takara_item_idx_kp, Array.Copy
		/// can move all 12 cells between them in one call.
		/// </summary>
		public short[,] takara_item_idx_kp2 = new short[4, 3];

		// 0321 筐体宝箱フラグをKPぶん用意する
		public bool[] takara_kara_flg = new bool[4];
		/// <summary>
		/// takara_kara_flg_kp adds a second dimension of 3 to the four flags in takara_kara_flg,
		/// and all cells start false.
		/// </summary>
		public bool[,] takara_kara_flg_kp = new bool[4, 3];

		// 0405 筐体敵で行動回数１回だすために戦闘中の行動回数を退避する場所
		// [chr][0]号令時の通常行動回数
		// [chr][1]ブレイン増加分
		// [chr][2]一時的な行動回数増加分
		public int[,] kp_btl_chr_flg3 = new int[12, 3];

		/// <summary>
		/// btl_get_skill has six outer slots with null short rows.
		/// </summary>
		public short[][] btl_get_skill = new short[6][];

		public short[] mon_set_area_tbl = new short[4];
		/// <summary>
		/// kp_mon_set_area_tbl is [4, 3] alongside the four-slot mon_set_area_tbl.
		/// </summary>
		public short[,] kp_mon_set_area_tbl = new short[4, 3];

		// 0620 魔法使い用ランダム取得数値
		public short[] rand_mag_dat = new short[2];

		// 0622 効果音ナンバーを登録しておく場所
		public sbyte[] req_sound = new sbyte[2];

		// 0623 レベルアップ演出
		public sbyte[][] lvup_cnt = new sbyte[4][];
		/// <summary>
		/// lvup_cnt and lvup_ani each have four null sbyte rows, as does btl_mon_ev_cnt above them.
		/// </summary>
		public sbyte[][] lvup_ani = new sbyte[4][];

		// 0623 スキル獲得時何番目のスキルから入手したかを取得
		public sbyte[] get_skill_tbl_idx = new sbyte[6];

		// 0629 敵イベント発生カウンター
		public sbyte[][] btl_mon_ev_cnt = new sbyte[4][];

		// 0705 ダメージ文字列
		public sbyte[][][] btl_dam_moji = new sbyte[3000][][];

		// 0718 エネミーターゲットアルゴリズム
		public sbyte[] btl_emy_atk_tag = new sbyte[4];

		// 0927 教会用キャラ退避
		public short[] keep_chr_narabi = new short[6];
		/// <summary>
		/// keep_chr_narabi is short and keep_chr_tairetu is sbyte, but both have six slots.
		/// </summary>
		public sbyte[] keep_chr_tairetu = new sbyte[6];

		// 0728 スキルクールタイム
		public sbyte[,] skill_cool_time = new sbyte[6, gameSystem.skill_name_tbl.Length];

		// 1211 盗んだときにステータスアイコンを表示しておく時間
		public sbyte[] stat_icon_draw_time = new sbyte[4];

		// 1213 追撃ダメージ用フラグ
		public bool[] fa_tuika_dam_flg = new bool[4];
		/// <summary>
		/// fa_tuika_dam_flg2 is [4, 3], while fa_tuika_dam_flg is a flat array of four.
		/// </summary>
		public bool[,] fa_tuika_dam_flg2 = new bool[4, 3];
		
		// 1217 追撃通知
		public bool[] tuigeki_chk_flg = new bool[12];

		// 1231 スチールイベント回避フラグ
		public bool[][] steal_end_chk = new bool[4][];
		/// <summary>
		/// steal_end_chk and btl_mon_ev_chk are jagged bool arrays with four null rows each.
		/// Indexing a row before it is assigned throws.
		/// </summary>
		public bool[][] btl_mon_ev_chk = new bool[4][];																		// 敵イベント発生カウンター

		// 0103 死亡時の特殊.エフェクト用ダメージリクエスト
		public bool[] death_dam_req_flg = new bool[6];

		// 0103 行動権を2つ取った時
		public bool[] action_two_flg = new bool[12];

		// 0105 武器効果判定用フラグ
		public bool[] buki_kouka_chk_flg = new bool[12];

		// 0111 HPバーを書き換えるかどうか
		public bool[] dam_bar_write_flg = new bool[4];

		// 0119 点滅フラグ
		public bool[] dam_tenmetu_flg = new bool[4];

		// 0228 敵のターゲットをロックしておくフラグ
		public sbyte[] tag_lock_idx = new sbyte[4];

		// 0311 盗んだアイテムのメッセージ
		public string[] steal_msg = new string[16];

		// 0330 レアアイテムの封印状態
		public short[] steal_wep_set_idx = new short[16];
		
		/// <summary>
		/// Each btl_chr_* HP, SP and BP array holds 12 ints. The *_write arrays are separate from
		/// the current and max values, so a stored value and its written value can differ.
		/// </summary>
		public int[] btl_chr_hp = new int[12];											// HP現在値
		public int[] btl_chr_hp_write = new int[12];									// 表示用
		public int[] btl_chr_hp_max = new int[12];										// HP最大値
		public int[] btl_chr_sp = new int[12];											// MP現在値
		public int[] btl_chr_sp_max = new int[12];										// MP最大値
		public int[] btl_chr_sp_write = new int[12];									// 表示用
		public int[] btl_chr_bp_write = new int[12];									// ブレインポイント表示用
		
		/// <summary>
		/// btl_chr_flg, btl_chr_flg2 and btl_chr_flg3 give each of the 12 indexes three 32-bit
		/// ints.
		/// </summary>
		public int[] btl_chr_flg = new int[12];											// 状態変化フラグ
		public int[] btl_chr_flg2 = new int[12];										// 状態変化フラグ.2
		public int[] btl_chr_flg3 = new int[12];										// 状態変化フラグ.2
		
		/// <summary>
		/// dam_keep_tbl is long, which is wider than the int HP arrays. Storing one of its values
		/// into btl_chr_hp needs an explicit cast, and that cast drops the high bits when the value
		/// is outside int range.
		/// </summary>
		public long[] dam_keep_tbl = new long[12];										// ダメージ格納用
		/// <summary>
		/// The stat arrays from here to btl_chr_mdef2 are short, so each value is limited to
		/// -32768..32767.
		/// </summary>
		public short[] btl_chr_str = new short[12];										// パーセンテージ計算後最大格撃力"
		public short[] btl_chr_str2 = new short[12];									// 戦闘開始時のパーセンテージ計算具合を退避といるときに使う計算後
		public short[] btl_chr_atk2 = new short[12];
		public short[] btl_chr_def = new short[12];										// パーセンテージ計算後防御力格納
		public short[] btl_chr_def2 = new short[12];
		public short[] btl_chr_vit = new short[12];										// ビット格納（運動量）
		public short[] btl_chr_mnd = new short[12];										// パーセンテージ計算後まどり力
		public short[] btl_chr_mnd2 = new short[12];
		public short[] btl_chr_mdef = new short[12];									// パーセンテージ計算後最大防御力"
		public short[] btl_chr_mdef2 = new short[12];

		public short[] btl_chr_agl = new short[12];
		public short[] btl_chr_agl2 = new short[12];									// パーセンテージ計算後回避率
		/// <summary>
		/// btl_chr_stat is int, unlike the short stat arrays around it.
		/// </summary>
		public int[] btl_chr_stat = new int[12];										// 通常パターン
		public short[] btl_chr_size = new short[12];									// キャラクタのサイズ
		public short[] btl_chr_turn = new short[12];									// キャラクタ行動ターン数
		public short[] btl_chr_skill = new short[12];									// 使用中のスキル
		public short[] btl_chr_img_no = new short[12];									// 戦闘用画像番号
		public short[] btl_chr_col_no = new short[12];									// カラー番号
		 
		/// <summary>
		/// The btl_chr_add_* arrays and their *2 counterparts are five pairs of 12-slot short
		/// arrays.
		/// </summary>
		public short[] btl_chr_add_str = new short[12];									// オリジナル最大攻撃力"
		public short[] btl_chr_add_def = new short[12];
		public short[] btl_chr_add_agl = new short[12];
		public short[] btl_chr_add_mnd = new short[12];									// まどりょく
		public short[] btl_chr_add_mdef = new short[12];								// オリジナル最大防御力
		
		public short[] btl_chr_add_str2 = new short[12];								// 加算後付加效果用
		public short[] btl_chr_add_def2 = new short[12];
		public short[] btl_chr_add_agl2 = new short[12];
		public short[] btl_chr_add_mnd2 = new short[12];
		public short[] btl_chr_add_mdef2 = new short[12];
		 
		/// <summary>
		/// The *_keep arrays hold a second copy of five stats for each of the 12 indexes, separate
		/// from the live btl_chr_* values.
		/// </summary>
		public short[] btl_chr_str_keep = new short[12];								// 戦闘開始時の行動力
		public short[] btl_chr_def_keep = new short[12];
		public short[] btl_chr_mnd_keep = new short[12];
		public short[] btl_chr_mdef_keep = new short[12];
		public short[] btl_chr_agl_keep = new short[12];


		/// <summary>
		/// btl_chr_width and btl_chr_height are short, while btl_chr_pos_ofsz below them is float.
		/// </summary>
		public short[] btl_chr_width = new short[12];									// 身体の幅
		public short[] btl_chr_height = new short[12];									// 身体の高さ
		public float[] btl_chr_pos_ofsz = new float[12];								//キャラクター別のワーク関係

		public short[] btl_chr_alpha = new short[12];
		public float[] btl_chr_alpha_now = new float[12];
		/// <summary>
		/// btl_chr_col, btl_chr_scale and btl_chr_scale_kp are [12, 3] float arrays whose cells all
		/// start at 0f, not 1f.
		/// </summary>
		public float[,] btl_chr_col = new float[12, 3];
		public float[,] btl_chr_scale = new float[12, 3];
		public float[,] btl_chr_scale_kp = new float[12, 3];

		// 敵溜め状態
		public int[] btl_tame_hp_write = new int[4];									// ゲージ表示用
		/// <summary>
		/// btl_tame_hp_write, btl_tame_hp_max and btl_tame_skill share four slots.
		/// </summary>
		public int[] btl_tame_hp_max = new int[4];										// ゲージが最大なったら解放
		public short[] btl_tame_skill = new short[4];									// 解放するスキル番号を取っておく

		//各種管理リスト
		public GameObject[] btl_efe_obj_id = new GameObject[8];							// ＨＰ等のエフェクト用
		/// <summary>
		/// These GameObject arrays hold only references and start with every slot null. A destroyed
		/// Unity object still in a slot compares equal to null through UnityEngine.Object's ==
		/// operator.
		/// </summary>
		public GameObject[] btl_efe_obj_id_emy = new GameObject[4];
		public GameObject[] btl_efe_obj_id_tag = new GameObject[10];						// 敵味方キャラのエフェクトIDバー管理用
		public GameObject[] btl_efe_obj_id_ijou = new GameObject[12];						// 状態異常用のエフェクトIDバックリスト
		public GameObject[] limit_burst_efe = new GameObject[2];							// リミットバーストキャラ用
		
		/// <summary>
		/// btl_chr_stat_counter, btl_stat_chk_start_cnt and btl_stat_chk_max_cnt each have 12 outer
		/// slots with null sbyte rows.
		/// </summary>
		public sbyte[][] btl_chr_stat_counter = new sbyte[12][];							// 状態変化カウンター
		public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];						// 状態変化の最初の1回目チェック番目
		public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];						// 状態変化の最後のチェック番目

		public sbyte[] btl_chr_skill_tag = new sbyte[12];								// 回復処置。攻撃の対象
		/// <summary>
		/// btl_keep_d_count gives three sbyte cells to each of the 12 indexes.
		/// </summary>
		public sbyte[,] btl_keep_d_count = new sbyte[12, 3];							// ダメージ回数退避用

		public short[] btl_up_damage = new short[12];									// ステータス上昇ダメージ表示用

		public sbyte[] btl_chr_lv = new sbyte[12];										//各々のキャラレベル

		// 武器防具効果
		public sbyte[] btl_mst_tag_thk = new sbyte[4];									// 敵のターゲットを取る力
		
		// 性格
		public sbyte[] btl_ply_zoku = new sbyte[6];										// 味方の属性
		public sbyte[] btl_mst_zoku = new sbyte[4];										// 敵の属性
		
		// ヒーロー用
		public sbyte[] btl_mst_skl_tbl_no = new sbyte[4];								// 使用済みスキルの番号(動作管理)
		
		public sbyte[] btl_ref_draw_time = new sbyte[12];								// リフレッシュ時の画像描画時間
		
		public sbyte[] skill_fore_use_flg = new sbyte[4];								// 1214 宣言カット武器を付けているときはリフレッシュさせない
		/// <summary>
		/// btl_chr_vector is sbyte, so values outside the four listed directions can still be
		/// stored without an error.
		/// </summary>
		public sbyte[] btl_chr_vector = new sbyte[12];									// 1218 キャラクターの向き
		                                                               				// 0 前方
		                                                               				// 1 画面右
		                                                               				// 2 画面奥
		                                                               				// 3 画面左

		// 0313 一撃討伐数
		public short[] over_kill_num = new short[12];

		// 0320 追撃対象のキャラクタ
		public sbyte[] renkei_atk_chr_idx = new sbyte[12];

		// 0326 スキル派生数（メガネ用）
		public sbyte[] skl_count = new sbyte[12];

		// 0330 マッドマッ道具をランダムで使わせるのに使用
		public sbyte[] madmaddo_idx = new sbyte[12];

		// 0621 戦闘中行動成功フラグ
		public bool[] nor_atk_hit_flg = new bool[12];
		/// <summary>
		/// nor_atk_hit_flg, nor_atk_cri_flg, renkei_atk_hit_flg and renkei_atk_clr_flg share 12
		/// bool slots, all false at construction.
		/// </summary>
		public bool[] nor_atk_cri_flg = new bool[12];
		public bool[] renkei_atk_hit_flg = new bool[12];
		public bool[] renkei_atk_clr_flg = new bool[12];

		// 0713 暗闇時ミスすると付加するオフセット
		public float[] kp_add_mini_ofs_x = new float[12];
		/// <summary>
		/// kp_add_mini_ofs_x and kp_add_fuyuu_ofs_y share 12 float slots.
		/// </summary>
		public float[] kp_add_fuyuu_ofs_y = new float[12];

		// 0623 酒場で使用した属性
		public short[] use_zoku_tbl = new short[6];
		// 0830 酒場で使用したスキルの種類
		public short[] use_skl_type_tbl = new short[3];

		// イン会場戦闘演出関係
		public short[,] btl_chr_alpha_req = new short[30, 5];
		/// <summary>
		/// The request tables btl_chr_alpha_req through btl_chr_scale_req2f all have a first
		/// dimension of 30. Their second dimensions differ (5, 7, 6, 2, 4, 2, 6, 4, 2), so a column
		/// valid in one table can be out of range in another.
		/// </summary>
		public short[,] btl_chr_color_req = new short[30, 7];
		public short[,] btl_chr_trans_req = new short[30, 6];
		/// <summary>
		/// Vector3 is a struct, so each of the 60 cells already holds (0, 0, 0) without any
		/// allocation.
		/// </summary>
		public Vector3[,] btl_chr_trans_reqf = new Vector3[30, 2];
		public short[,] btl_chr_rotate_req = new short[30, 4];
		/// <summary>
		/// A default Quaternion is all zeros, not Quaternion.identity, so an unassigned cell is not
		/// a valid rotation.
		/// </summary>
		public Quaternion[,] btl_chr_rotate_reqf = new Quaternion[30, 2];
		public short[,] btl_chr_scale_req = new short[30, 6];
		public short[,] btl_chr_scale_req2 = new short[30, 4];
		public Vector3[,] btl_chr_scale_req2f = new Vector3[30, 2];

		// 0201 アニメーションテーブル
		public float[,] btl_chr_pos_dat = new float[6, 6];

		// 0923 自分のいるarea以外に飛んで来たスキルを発動させないようにするためのフラグ
		public short[] btl_chr_senjyutu_set = new short[6];

		/// <summary>
		/// req_dam_tbl_num, req_dam_tbl, btl_tag_set_tbl and btl_dam_moji all have 3000 outer
		/// slots. The jagged ones, req_dam_tbl and btl_dam_moji, start with every row null.
		/// </summary>
		public long[] req_dam_tbl_num = new long[3000];
		public short[][] req_dam_tbl = new short[3000][];

		public short[] btl_tag_set_tbl = new short[3000];									// 対象決定時に元ターゲットを格納

		/// <summary>
		/// btl_emy_skill has four null short rows.
		/// </summary>
		public short[][] btl_emy_skill = new short[4][];									// 敵スキル格納用
		
		public sbyte[] btl_chr_death_turn = new sbyte[4];									// 敵味方全キャラの死亡行動している時間を格納

		public string[] btl_mon_name = new string[4];										// モンスターの名前

		// 1120 ヒール、装備無効
		public long[] btl_chr_drain_damage = new long[12];									// 格納ダメージ
		/// <summary>
		/// tuigeki_tag_keep and btl_kaihi_flg, like btl_chr_drain_damage, have 12 slots.
		/// </summary>
		public short[] tuigeki_tag_keep = new short[12];									// タゲこな
		public bool[] btl_kaihi_flg = new bool[12];										// 回避フラグ

		// 1202 継承
		public short[] btl_mst_thk = new short[4];

		// 1203 素早いチェック時間と素早いチェックスピード
		public int[] btl_act_que_time_cnt = new int[12];
		/// <summary>
		/// keep_act_que_tbl gives two cells to each of the 12 indexes. btl_act_que_tbl_back has the
		/// same length as btl_act_que_tbl, so a full copy between them fits.
		/// </summary>
		public short[,] keep_act_que_tbl = new short[12, 2];
		public short[] btl_act_que_tbl_back = new short[12];

		// 筐体戦闘時 リーダー、最奥、最前意外を判別するフラグ
		public bool[,] kp_leader_emy_flg = new bool[4, 3];
		/// <summary>
		/// kp_leader_emy_flg, kp_kachin_emy_flg, kp_bom_emy_flg and kp_big_emy_flg are [4, 3] bool
		/// tables, all false at construction.
		/// </summary>
		public bool[,] kp_kachin_emy_flg = new bool[4, 3];
		public bool[,] kp_bom_emy_flg = new bool[4, 3];
		public bool[,] kp_big_emy_flg = new bool[4, 3];

		//----------------------------------
		// v1.40 追加分
		//----------------------------------
		// 動作用
		public int[] MoveChr = new int[16];											// 移動キャラ番号格納用
		/// <summary>
		/// MoveChr, move_pos_idx, move_pos_cnt, move_lop_flg and move_wait_time share 16 int slots.
		/// </summary>
		public int[] move_pos_idx = new int[16];									// 座標情報の格納羅列
		public int[] move_pos_cnt = new int[16];									// カウント情報
		public int[] move_lop_flg = new int[16];									// LOP
		public int[] move_wait_time = new int[16];									// 停止中の表示ぶん中か

		public short[] move_chr_spd_mem = new short[16];							// 元々のスピードを覚えておく

		/// <summary>
		/// Every jagged move_* table has 16 outer slots with null rows. The matching wk_move_*
		/// arrays are flat with 20 slots, so the two families have different index limits.
		/// </summary>
		public short[][] move_pos_x = new short[16][];								// テーブル作成
		public short[][] move_pos_y = new short[16][];								// テーブル作成
		public short[][] move_spd = new short[16][];									// テーブル作成
		public short[][] move_wait = new short[16][];								// テーブル作成
		public sbyte[][] move_muki = new sbyte[16][];								// テーブル作成
		public sbyte[][] move_jmp = new sbyte[16][];									// テーブル作成
		public sbyte[][] move_pyon_cnt = new sbyte[16][];					// テーブル作成
		public int[][] move_flg_set = new int[16][];									// テーブル作成
		public int[][] move_flg_clr = new int[16][];									// テーブル作成
		public sbyte[][] move_pyon_rot = new sbyte[16][];					// 縮尺や回転制御用
		public sbyte[][] move_ang = new sbyte[16][];									// 加算量
		public sbyte[][] move_ang_cnt = new sbyte[16][];								// 加算時間
		public sbyte[][] move_alpha = new sbyte[16][];								// 透過
		public sbyte[][] move_alpha_time = new sbyte[16][];							// タイミング
		public sbyte[][] move_pyon_rot_frame = new sbyte[16][];						// 急な加算量を滑らかにする(元footer)
		public sbyte[][] move_draw_ofx = new sbyte[16][];								// 描画オフセット
		public sbyte[][] move_draw_ofy = new sbyte[16][];
		public sbyte[][] move_blend_add = new sbyte[16][];							// 加算
		public sbyte[][] move_blend_add_cnt = new sbyte[16][];						// 加算時間
		public sbyte[][] move_blend_add_time = new sbyte[16][];						// タイミング

		/// <summary>
		/// move_pos_z and move_zspd use int rows, while move_pos_x and move_pos_y use short rows.
		/// </summary>
		public int[][] move_pos_z = new int[16][];									// Z軸用拡張要素
		public int[][] move_zspd = new int[16][];									// Z軸加算量

		public int[] move_alpha_obj = new int[16];									// 物体透過
		public int[] move_alpha_now = new int[16];
		public int[] move_alpha_spd = new int[16];

		/// <summary>
		/// move_blend_add_base is sbyte, while the max, now and speed arrays beside it are int.
		/// </summary>
		public sbyte[] move_blend_add_base = new sbyte[16];
		public int[] move_blend_add_cnt_max = new int[16];							// 最大時間
		public int[] move_blend_add_cnt_now = new int[16];							// 現在時間
		public int[] move_blend_add_spd = new int[16];								// スピード

		// 割り込み用
		public short[] wk_move_pos_x = new short[20];
		/// <summary>
		/// Each wk_move_* array has the same element type as the rows of its move_* counterpart
		/// (short, sbyte or int), so a value copied between them needs no cast.
		/// </summary>
		public short[] wk_move_pos_y = new short[20];
		public short[] wk_move_spd = new short[20];
		public short[] wk_move_wait = new short[20];
		public sbyte[] wk_move_muki = new sbyte[20];
		public sbyte[] wk_move_jmp = new sbyte[20];
		public sbyte[] wk_move_pyon_cnt = new sbyte[20];
		public int[] wk_move_flg_set = new int[20];
		public int[] wk_move_flg_clr = new int[20];
		public sbyte[] wk_move_pyon_rot = new sbyte[20];

		// エフェクト連動スクリプト用
		public sbyte[][] move_pru_cnt = new sbyte[16][];
		public sbyte[] wk_move_pru_cnt = new sbyte[20];

		// 拡張
		public sbyte[] wk_move_ang = new sbyte[20];
		public sbyte[] wk_move_ang_cnt = new sbyte[20];
		public sbyte[] wk_move_alpha = new sbyte[20];
		public sbyte[] wk_move_alpha_time = new sbyte[20];
		public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];
		public sbyte[] wk_move_draw_ofx = new sbyte[20];
		public sbyte[] wk_move_draw_ofy = new sbyte[20];
		public sbyte[] wk_move_blend_add = new sbyte[20];
		public sbyte[] wk_move_blend_add_cnt = new sbyte[20];
		public sbyte[] wk_move_blend_add_time = new sbyte[20];
		public int[] wk_move_pos_z = new int[20];
		public int[] wk_move_zspd = new int[20];

		/// <summary>
		/// wk_scr_gosub and wk_scr_gosub_key share ten slots, so only indexes 0..9 are valid in
		/// either.
		/// </summary>
		public int[] wk_scr_gosub = new int[10];									// スクリプト用リターンアドレス
		public int[] wk_scr_gosub_key = new int[10];

		// エフェクト用v1.40以降
		public sbyte[][][] move_efe_para = new sbyte[16][][];							// エフェクト再生データ格納
		/// <summary>
		/// move_efe_para has one more nesting level than wk_move_efe_para ([16][][] against
		/// [20][]), so a row taken from one is not the same type as a slot in the other.
		/// </summary>
		public sbyte[][] wk_move_efe_para = new sbyte[20][];
		// 効果音用v1.40以降
		public sbyte[][][] move_snd_para = new sbyte[16][][];							// 効果音再生データ格納
		public sbyte[][] wk_move_snd_para = new sbyte[20][];

		// フラグセット用v1.40以降
		public short[][][][] move_fset_para = new short[16][][][];							// フラグセットマルチデータ格納
		/// <summary>
		/// move_fset_para is nested four levels deep and wk_move_fset_para three. Only the
		/// outermost array of each is allocated here. The hset and cmd pairs below have the same
		/// shape.
		/// </summary>
		public short[][][] wk_move_fset_para = new short[20][][];

		// hp_set用v1.40以降
		public short[][][][] move_hset_para = new short[16][][][];						// hposetマルチデータ格納
		public short[][][] wk_move_hset_para = new short[20][][];

		// 戦闘演出コマンド用 v1.40以降
		public short[][][][] move_cmd_para = new short[16][][][];						// 演出コマンドデータ格納
		public short[][][] wk_move_cmd_para = new short[20][][];

		/// <summary>
		/// move_ptn_num has 16 null short rows, while wk_move_ptn_num is a flat 20-slot array.
		/// </summary>
		public short [][]move_ptn_num = new short[16][];							// ptn_num用退避領域
		public short [] wk_move_ptn_num = new short[20];							// ptn_num用退避領域

		/// <summary>
		/// scr_btl_wait, scr_btl_wait_chr, scr_btl_wait_dat and scr_btl_wait_label share four
		/// slots.
		/// </summary>
		public short[] scr_btl_wait = new short[4];								// ウェイトをキャラ1人で管理しない
		public short[] scr_btl_wait_chr = new short[4];							// 誰が終わったら終わりか
		public int[] scr_btl_wait_dat = new int[4];
		public int[] scr_btl_wait_label = new int[4];								// overキーを使ったら、企画じゃなくても止まる

		public int[] btl_que_chr_pos_ini = new int[12];							// 座標保障を戻した時のキャラデータ(複数の演出を同時に動かしているとバグる)

		public short[] toki_btl_skl_use_select = new short[12];					// ときのくびき用スキル選択

		/// <summary>
		/// The gchr_* arrays, including mst_mov_par1, mst_mov_par2, mst_nxt_stp, mst_mov_typ and
		/// mst_mov_tim further down, all have 190 slots. Their element types vary, so a value that
		/// fits one, such as int gchr_z, may overflow another, such as short gchr_x.
		/// </summary>
		public int[] gchr_atr_size_x = new int[190];
		public int[] gchr_atr_size_y = new int[190];
		public int[] gchr_flg = new int[190];
		public int[] gchr_flg2 = new int[190];
		public short[] gchr_x = new short[190];
		public short[] gchr_y = new short[190];
		public short[] gchr_ofy = new short[190];
		public sbyte[] gchr_ofy_tim = new sbyte[190];
		/// <summary>
		/// gchr_z, gchr_old_z, gchr_object_z, gchr_bef_z and gchr_make_z are int, while their x and
		/// y partners are short.
		/// </summary>
		public int[] gchr_z = new int[190];
		public short[] gchr_old_x = new short[190];
		public short[] gchr_old_y = new short[190];
		public int[] gchr_old_z = new int[190];
		public short[] gchr_object_x = new short[190];
		public short[] gchr_object_y = new short[190];
		public int[] gchr_object_z = new int[190];

		public short[] gchr_bef_x = new short[190];
		public short[] gchr_bef_y = new short[190];
		public int[] gchr_bef_z = new int[190];
		public short[] gchr_add_pru = new short[190];
		public sbyte[] gchr_add_pru_cnt = new sbyte[190];
		public sbyte[] gchr_rot_add = new sbyte[190];
		public sbyte[] gchr_rot_muki = new sbyte[190];

		public sbyte[] gchr_image_num = new sbyte[190];
		public sbyte[] gchr_char_type = new sbyte[190];
		public sbyte[] gchr_muki = new sbyte[190];
		public sbyte[] gchr_move_muki = new sbyte[190];
		public sbyte[] gchr_move_type = new sbyte[190];
		public sbyte[] gchr_atr_type = new sbyte[190];
		public sbyte[] gchr_ofs_x = new sbyte[190];
		public sbyte[] gchr_ofs_y = new sbyte[190];
		public short[] gchr_make_x = new short[190];
		public short[] gchr_make_y = new short[190];
		public int[] gchr_make_z = new int[190];
		public short[] gchr_spd = new short[190];
		public sbyte[] gchr_ptn_cnt = new sbyte[190];
		public sbyte[] gchr_make_muki = new sbyte[190];
		public sbyte[] gchr_old_move = new sbyte[190];
		public sbyte[] gchr_think_cnt = new sbyte[190];
		public sbyte[] gchr_act_cnt = new sbyte[190];
		public sbyte[] gchr_muki_chg = new sbyte[190];
		public sbyte[] gchr_eve = new sbyte[190];
		public sbyte[] gchr_fuk = new sbyte[190];
		public sbyte[] gchr_fuk_mode = new sbyte[190];
		public sbyte[] gchr_fuk_move_cnt = new sbyte[190];
		public sbyte[] gchr_fuk_life_time = new sbyte[190];
		public sbyte[] gchr_ang_cnt = new sbyte[190];
		public sbyte[] gchr_ang_idx = new sbyte[190];
		public sbyte[] gchr_ang = new sbyte[190];
		public sbyte[] gchr_make_ang = new sbyte[190];
		public short[] gchr_hp_max = new short[190];
		public short[] gchr_bas_spd = new short[190];
		public sbyte[] gchr_rot_add_frame = new sbyte[190];
		public sbyte[] gchr_rot_add_frame_add = new sbyte[190];
		public int[] gchr_add_z = new int[190];
		public int[] gchr_add_zspd = new int[190];
		public sbyte[] gchr_stp_cnt = new sbyte[190];
		public short[] gchr_hp = new short[190];
		public sbyte[] gchr_spc_type = new sbyte[190];
		public int[] gchr_para1 = new int[190];
		public sbyte[] gchr_blend_add_cnt = new sbyte[190];
		public sbyte[] gchr_blend_add_num = new sbyte[190];
		
		/// <summary>
		/// The bup* arrays and face_type through tere_type share three slots.
		/// </summary>
		public short[] bupNum		= new short[3];
		public short[] bupPosX		= new short[3];
		public short[] bupPosY		= new short[3];
		public sbyte[] bupOldNum	= new sbyte[3];
		public sbyte[] bupImg		= new sbyte[3];		//0:ボタン 1:確認 2:本選択
		public short[] bupCnt		= new short[3];
		public short[] bupChr		= new short[3];
		public sbyte[] face_type	= new sbyte[3];
		public sbyte[] mouth_type	= new sbyte[3];
		public sbyte[] face_sub_type= new sbyte[3];
		public sbyte[] mouth_sub_type=new sbyte[3];
		public sbyte[] tere_type	= new sbyte[3];
		
		/// <summary>
		/// The worp_* arrays share 120 slots. worp_para is jagged, with 120 null int rows.
		/// </summary>
		public sbyte[] worp_flg = new sbyte[120];
		public short[] worp_x = new short[120];
		public short[] worp_y = new short[120];
		public int[] worp_atr_size_x = new int[120];
		public int[] worp_atr_size_y = new int[120];
		public sbyte[] worp_image_num = new sbyte[120];
		public sbyte[] worp_muki = new sbyte[120];
		
		public sbyte[] worp_height = new sbyte[120];
		public sbyte[] worp_para_cnt = new sbyte[120];
		public int[][] worp_para = new int[120][];
		public sbyte[] worp_map_name = new sbyte[120];
		public sbyte[] worp_bit_num = new sbyte[120];
		public int[] worp_target_atr_size_x = new int[120];
		public int[] worp_target_atr_size_y = new int[120];

		public bool[] kibako_open_chr_flg = new bool[4];
		
		public sbyte[] btl_req_wait_time = new sbyte[12];
		public sbyte[] stan_chk_flg = new sbyte[12];
		public int[] disp_pri_tbl = new int[12];
		public bool[] btl_req_wait_time_chk = new bool[12];

		// 1114
		public short[] center_trans_idx_keep = new short[12];
		
		// 1122 スキル説明文用メッセージ
		public string menu_title = string.Empty;
		
		/// <summary>
		/// makFlgIdx has the same 190 length as the gchr_* arrays, and makWorpIdx has the same 120
		/// length as the worp_* arrays.
		/// </summary>
		public int[] makFlgIdx = new int[190];
		public int[] makWorpIdx = new int[120];
		public int[] makMstIdx = new int[10];
		public int[] makObjIdx = new int[60];
		/// <summary>
		/// makMedalIdx has a single slot, so only index 0 is valid.
		/// </summary>
		public int[] makMedalIdx = new int[1];
		public int[] makParDat = new int[64];
		
		/// <summary>
		/// scr_data is 280000 signed bytes allocated at construction. scr_label holds 200 ints.
		/// </summary>
		public sbyte[] scr_data = new sbyte[280000];
		public int[] scr_label = new int[200];
		
		/// <summary>
		/// scr_hensu, mem_hensu, mem_hensu_q and mem_hensu_btl are all short[6000], and the four
		/// *_flg arrays are all sbyte[7000]. Within each family, Array.Copy can copy a whole array
		/// into another without a bounds error.
		/// </summary>
		public short[] scr_hensu = new short[6000];
		public short[] mem_hensu = new short[6000];
		public sbyte[] scr_flg = new sbyte[7000];
		public sbyte[] mem_flg = new sbyte[7000];
		public short[] mem_hensu_q = new short[6000];
		public sbyte[] mem_flg_q = new sbyte[7000];
		public short[] mem_hensu_btl = new short[6000];
		public sbyte[] mem_flg_btl = new sbyte[7000];
		
		/// <summary>
		/// scr_msg, bk_scr_msg and bk_a_msg are three-slot string arrays that start null.
		/// </summary>
		public string[] scr_msg = new string[3];
		public string[] bk_scr_msg = new string[3];
		public string[] bk_a_msg = new string[3];

		public int[] ret_idx = new int[8];
		public short[][] uin_posi = new short[4][];
		
		public string[] rnd_msg_tmp = new string[4];
		public short[] tefe_lock_tbl = new short[200];

		/// <summary>
		/// top_msg_tbl has 30 null short rows, and top_msg has 30 null strings.
		/// </summary>
		public short[][] top_msg_tbl		= new short[30][];
		public string[] top_msg				= new string[30];
		public short[] world_obj_time		= new short[20];
		/// <summary>
		/// world_obj_idx, world_obj_ani_time and world_obj_ani_idx use unsigned byte (0..255),
		/// unlike the sbyte arrays elsewhere in this class.
		/// </summary>
		public byte[] world_obj_idx			= new byte[20];
		public byte[] world_obj_ani_time	= new byte[20];
		public byte[] world_obj_ani_idx		= new byte[20];

		public int[] msg_num = new int[20];
		
		/// <summary>
		/// The msg_if_jmp_* arrays share two slots.
		/// </summary>
		public int[] msg_if_jmp_map = new int[2];
		public int[] msg_if_jmp_lavel = new int[2];
		public int[] msg_if_jmp_x = new int[2];
		public int[] msg_if_jmp_y = new int[2];
		public int[] msg_if_jmp_muki = new int[2];
		public short[] msg_if_jmp_lavel_adr = new short[2];
		
		public int[] scr_msg_cnt = new int[3];
		public int[] code_put_work = new int[10];
		public string[] code_put_work_str = new string[10];
		/// <summary>
		/// menu_one_page_data has 450 null strings, the same length as the shop and item lists.
		/// </summary>
		public string[] menu_one_page_data = new string[450];
		
		public short[] efe_buff_data_efe_no = new short[200];						// エフェクト先行バッファ用エフェクト番号

		public sbyte[] area_emy_idx_tbl = new sbyte[9];

		/// <summary>
		/// Unlike the string arrays, all three StringBuilder slots hold distinct instances from
		/// construction. Appending to one leaves the others unchanged.
		/// </summary>
		public StringBuilder[] a_msg = {new StringBuilder(), new StringBuilder(), new StringBuilder()};

		public sbyte[] opt_sound_chg_flg = new sbyte[3];							//サウンド変更
		
		/// <summary>
		/// The map_top_obj_* arrays share 400 slots.
		/// </summary>
		public sbyte[] map_top_obj_use = new sbyte[400];
		public int[] map_top_obj_x = new int[400];
		public int[] map_top_obj_y = new int[400];
		public int[] map_top_obj_ptn = new int[400];
		public int[] map_top_obj_spdx = new int[400];
		public int[] map_top_obj_spdy = new int[400];
		public int[] map_top_obj_time = new int[400];
		public short[] map_top_obj_alpha = new short[400];
		public short[] map_top_obj_work = new short[400];
		/// <summary>
		/// The title_bg_* arrays share ten slots.
		/// </summary>
		public int[] title_bg_x = new int[10];
		public int[] title_bg_y = new int[10];
		public sbyte[] title_bg_use = new sbyte[10];
		public int[] title_bg_spd = new int[10];
                                                         /// <summary>
                                                         /// This public modifier applies to kakoi_num on the
                                                         /// next line, a five-slot int array.
                                                         /// </summary>
                                                         public
			int[] kakoi_num = new int[5];

		/// <summary>
		/// The kotei_flo_* arrays share 16 short slots.
		/// </summary>
		public short[] kotei_flo_num = new short[16];
		public short[] kotei_flo_x = new short[16];
		public short[] kotei_flo_y = new short[16];
		public short[] kotei_flo_sx = new short[16];
		public short[] kotei_flo_sy = new short[16];
		
		// メニュー画像描画データ
		public int[] top_draw_idx = new int[2];										// 画像番号
		/// <summary>
		/// The top_draw_* arrays share two slots, with mixed int and short elements.
		/// </summary>
		public int[] top_draw_x = new int[2];										// 描画Ｘ
		public int[] top_draw_y = new int[2];										// 描画Ｙ
		public short[] top_draw_pat =  new short[2];									// パターン
		public int[] top_draw_alpha =  new int[2];									// 透過率
		public int[] top_draw_rgb_alpha =  new int[2];								// RGB値
		public int[] top_draw_kage = new int[2];										// 影出しフラグ
		public short[] top_draw_mode = new short[2];									// 加算合成
		public short[] top_draw_img_mode = new short[2];								// imgマスター番号

		/// <summary>
		/// kakin_hensuD and kakin_hensuD2, like kakin_hensuD3 below, have 100 short slots each.
		/// </summary>
		public short[] kakin_hensuD = new short[100];								// 課金用ポチ変数
		public short[] kakin_hensuD2 = new short[100];								// 課金用ポチ変数D

		public short[] keep_msg_game = new short[3];								// メッセージ表示タイプ退避用

		public int[] menu_move_time = new int[10];									// カメラの移動にかける時間
		
		/// <summary>
		/// eat_keep_data gives two int cells to each of five indexes.
		/// </summary>
		public int[,] eat_keep_data = new int[5, 2];									// 食事中の情報を覚えておくためのデータ
		
		public short[] custom_idx_list = new short[5];								// 合成先のカスタムアイテムNo
		public short[] slot_param_mode = new short[4];								// 次にスロットを引いた時に効果溜まる先
		public short[] slot_param_lv = new short[4];									// 効果のレベル
		
		/// <summary>
		/// kakin_hensu is a separate 20-slot short array.
		/// </summary>
		public short[] kakin_hensu = new short[20];									// 課金時の変数一時保存場所(桁分け)

		public int[] custom_exp_list = new int[150];								// 変形部品の経験値

		public short[] tbox_wep_param = new short[10];								// 宝箱一時保存場所

		public int[] efe_pos = new int[3];											// エフェクト内でターゲットしたものの座標を拾ってくる場所
		public int[] zoom_ofs = new int[2];											// スタック命令後に入るオフセットX,Y

		public bool[] push_button_mode = new bool[5];								// ボタンを抑しても特定命令をさせないモード 0連打注意 1。。

		public short[] mst_no_keep_tbl = new short[4];								// エリア名がnameで消えちゃうのでKeep

		public int[] sel_window_enable_tbl = new int[5];								// 決定までモードに行くことができるか

		public short[] skill_gousei = new short[2];									// スキル合成に使用するスキルベスト2	

		public short[] generate_data = new short[21];								// 素材生成データ

		public short[] kakin_hensuD3 = new short[100];								// 課金式ポチ変数3

		/// <summary>
		/// The four renzoku_* arrays share a first dimension of 11. The two item tables add a
		/// second dimension of 20, for 220 cells each.
		/// </summary>
		public short[] renzoku_wep_rare_save = new short[11];						// アダムスベビーアイテムの退避領域（武器)
		public int[] renzoku_wep_idx_save = new int[11];							// アダムスベビーアイテムの退避領域（武器)
		public short[,] renzoku_item_no_save = new short[11, 20];					// アダムスベビーアイテムの退避領域（アイテム)
		public short[,] renzoku_item_num_save = new short[11, 20];					// アダムスベビーアイテムの退避領域（アイテム個数)

		// 1020 本年度追加分
		public sbyte[] ticket_hensuD1 = new sbyte[20];									// すれ違い通信受け取りチケット一時保存場所
		/// <summary>
		/// ticket_hensu, ticket_hensuD1 and ticket_hensuD2 are each 20 signed bytes.
		/// </summary>
		public sbyte[] ticket_hensu = new sbyte[20];									// すれ違い通信用チケット変数.

		public short[] zukan_emy_skill = new short[9];								// 図鑑の敵スキル

		public sbyte[] ticket_hensuD2 = new sbyte[20];									// 1134 次に使うチケットの情報を入れておく場所

		/// <summary>
		/// map_data, map_data_put, map_atr_cnt and map_dat_height share the 256 outer slots of the
		/// other map tables, and every row starts null.
		/// </summary>
		public int[][] map_data = new int[256][];										// マップ描画データ
		public int[][] map_data_put = new int[256][];
		public sbyte[][] map_atr_cnt = new sbyte[256][];
		public sbyte[][] map_dat_height = new sbyte[256][];

		/// <summary>
		/// ply_pos_buf and bk_ply_pos_buf have 12 null rows each. Assigning a row from one to the
		/// other copies only the reference, so both would then share the same inner array.
		/// </summary>
		public short[][] ply_pos_buf = new short[12][];
		public short[][] bk_ply_pos_buf = new short[12][];								// バックアップ用

		public short[] ply_sub_jmp_pos = new short[6];

		/// <summary>
		/// These arrays extend the 190-slot gchr_* group. gchr_height is jagged, with 190 null
		/// rows.
		/// </summary>
		public int[] gchr_spd_x = new int[190];
		public int[] gchr_spd_y = new int[190];
		public short[] gchr_stat_idx = new short[190];
		public short[] gchr_dmg = new short[190];
		public short[] gchr_dam_acm = new short[190];
		public short[] gchr_str = new short[190];
		public short[] gchr_def = new short[190];
		public short[] gchr_change = new short[190];
		public short[] gchr_wait_cnt = new short[190];
		public short[] mst_mov_par1 = new short[190];
		public short[] mst_mov_par2 = new short[190];
		public short[] gchr_think_val = new short[190];
		public sbyte[] gchr_bur_chr = new sbyte[190];
		public sbyte[] gchr_talk_flg = new sbyte[190];
		public sbyte[] gchr_spc = new sbyte[190];
		public sbyte[] gchr_alpha = new sbyte[190];
		public sbyte[] gchr_think_dat = new sbyte[190];
		public sbyte[] gchr_dam_cnt = new sbyte[190];
		public sbyte[] gchr_mtk_cnt = new sbyte[190];
		public sbyte[] gchr_atk_cnt = new sbyte[190];
		public sbyte[] gchr_out_cnt = new sbyte[190];
		public sbyte[] gchr_dam_sub = new sbyte[190];
		public sbyte[] gchr_weight = new sbyte[190];
		public sbyte[] gchr_dam_atb = new sbyte[190];
		public sbyte[] mst_nxt_stp = new sbyte[190];
		public sbyte[] mst_mov_typ = new sbyte[190];
		public sbyte[] mst_mov_tim = new sbyte[190];
		public sbyte[] gchr_rot_cnt = new sbyte[190];
		public sbyte[][] gchr_height = new sbyte[190][];

		/// <summary>
		/// The ply_fmov_* arrays and the arrays down to ply_dam share two slots.
		/// </summary>
		public int[] ply_fmov_x = new int[2];
		public int[] ply_fmov_y = new int[2];
		public int[] ply_fmov_spd = new int[2];
		public int[] ply_fmov_spd_x = new int[2];
		public int[] ply_fmov_spd_y = new int[2];
		public sbyte[] ply_fmov_muki = new sbyte[2];
		/// <summary>
		/// suberi_key and chr_ptn_lock are 64-bit longs.
		/// </summary>
		public long[] suberi_key = new long[2];
		public long[] chr_ptn_lock = new long[2];
		public short[] chr_ptn_lock_wait = new short[2];
		public short[] ply_spd_chg = new short[2];
		public short[] ply_dam = new short[2];

		/// <summary>
		/// The v2_scr_now_*, v2_add_scr_* and v2_old_scr_* arrays share two int slots.
		/// </summary>
		public int[] v2_scr_now_x = new int[2];
		public int[] v2_scr_now_y = new int[2];
		public int[] v2_add_scr_x = new int[2];
		public int[] v2_add_scr_y = new int[2];
		public int[] v2_old_scr_x = new int[2];
		public int[] v2_old_scr_y = new int[2];
		
		/// <summary>
		/// worp_x_ofs and worp_y_ofs have the same 120 length as the worp_* group.
		/// </summary>
		public int[] worp_x_ofs = new int[120];
		public int[] worp_y_ofs = new int[120];

		/// <summary>
		/// lift_chr_num and lift_chr_flg share ten slots.
		/// </summary>
		public int[] lift_chr_num = new int[10];
		public int[] lift_chr_flg = new int[10];

		/// <summary>
		/// The gchr_up_disp_* arrays have only eight slots, not the 190 of the other gchr_* arrays.
		/// </summary>
		public short[] gchr_up_disp_img = new short[8];
		public short[] gchr_up_disp_pat = new short[8];
		public short[] gchr_up_disp_x = new short[8];
		public short[] gchr_up_disp_y = new short[8];
		public short[] gchr_up_disp_pri = new short[8];
		public short[] gchr_up_disp_alp = new short[8];
		public short[] gchr_up_disp_zom = new short[8];

		/// <summary>
		/// The arrays from throw_chk_pos to chr_eve_pos_fall_y share two slots.
		/// </summary>
		public short[] throw_chk_pos = new short[2];
		public short[] ply_efe_zan_x = new short[2];
		public short[] ply_efe_zan_y = new short[2];
		public sbyte[] ply_efe_zan_vec = new sbyte[2];
		public short[] ply_rec_hp = new short[2];
		public short[] ply_rec_mp = new short[2];
		public short[] ply_rec_hpDec = new short[2];
		public short[] ply_rec_mpDec = new short[2];
		public sbyte[] ply_rec_hpCnt = new sbyte[2];
		public sbyte[] ply_rec_mpCnt = new sbyte[2];
		public sbyte[] ply_fsh_hpCnt = new sbyte[2];
		public sbyte[] ply_fsh_mpCnt = new sbyte[2];
		public short[] chr_eve_pos_fall_x = new short[2];
		public short[] chr_eve_pos_fall_y = new short[2];

		/// <summary>
		/// ply_act_mov_pos and ply_act_mov_sub have six slots.
		/// </summary>
		public short[] ply_act_mov_pos = new short[6];
		public short[] ply_act_mov_sub = new short[6];
		public int[] oldMapX = new int[2];
		public int[] oldMapY = new int[2];
		/// <summary>
		/// mst_eve_thk, mst_eve_num and mst_eve_pat share 20 slots.
		/// </summary>
		public sbyte[] mst_eve_thk = new sbyte[20];
		public int[] mst_eve_num = new int[20];
		public int[] mst_eve_pat = new int[20];
		/// <summary>
		/// brk_hit_atr, brk_hit_cnt, brk_chr_x and brk_chr_y share ten slots.
		/// </summary>
		public sbyte[] brk_hit_atr = new sbyte[10];
		public sbyte[] brk_hit_cnt = new sbyte[10];
		public short[] brk_chr_x = new short[10];
		public short[] brk_chr_y = new short[10];
		public sbyte[] ply_slw_efe_cnt = new sbyte[2];
		public int[] ply_slw_cnt = new int[2];
		public short[] ply_rep_pos_flg = new short[2];
		/// <summary>
		/// atrWlk, atrWlkCnt and chgWlk share 1500 short slots.
		/// </summary>
		public short[] atrWlk = new short[1500];
		public short[] atrWlkCnt = new short[1500];
		public short[] chgWlk = new short[1500];
		/// <summary>
		/// The draw_*_fall arrays share two int slots.
		/// </summary>
		public int[] draw_chr_line_fall = new int[2];
		public int[] draw_chr_zoom_fall = new int[2];
		public int[] draw_chr_zoom_idx_fall = new int[2];
		public int[] draw_fall_line_fall = new int[2];

	} // GameLib

} // class
