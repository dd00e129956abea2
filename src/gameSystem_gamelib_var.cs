/*
 * Holds the mutable state of gameSystem.GameLib as public instance fields, with no methods,
 * properties or initializers of its own. GameLib is a nested partial class, so its other parts and
 * any code holding a GameLib reference read and write these fields directly. The meaning of each
 * value and the order of updates are therefore set by that code, not here. A new GameLib starts
 * with all numeric fields at zero, all bools false, all string, array and Unity object references
 * null, and all struct fields at their all-zero value.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;

public partial class gameSystem
{
	public partial class GameLib{
	
	/// <summary>
	/// str_buff starts as null. Calling a string method on it before the first assignment throws
	/// NullReferenceException, while concatenation with + treats null as no text.
	/// </summary>
	public string	str_buff;
	/// <summary>
	/// The key and joy fields are 64-bit longs. C# masks an int shift count to its low five bits,
	/// so an int mask such as 1 &lt;&lt; 40 becomes 1 &lt;&lt; 8. Reaching bits above 31 needs a
	/// long operand, as in 1L &lt;&lt; 40.
	/// </summary>
	public long		 key;
	public long     joyCnt;
	public long     joyCntPad;
	public long     joyCntPadCnt;
	public long		 joyPad;
	public long		 joy_mem;
	/// <summary>
	/// fontHeight and fonty are plain ints. Nothing here ties them to each other or to width and
	/// height.
	/// </summary>
	public int      fontHeight;
	public int 		 fonty;
	
	/// <summary>
	/// _offwidth and _offheight are separate storage from offWidth and offHeight further down.
	/// Names are case-sensitive and the underscore is part of the name, so writing one pair leaves
	/// the other pair unchanged.
	/// </summary>
	public int _offwidth;
	public int _offheight;
	public int width;
	public int height;
	
	/// <summary>
	/// _pause_flg, Pause_flg, key_pause_flg and btl_pause_flg are four independent fields of three
	/// different types. Clearing one does not reset the others.
	/// </summary>
	public int _pause_flg;
	
	public int vib_cnt;
	/// <summary>
	/// byte fields hold 0 to 255. Under the default unchecked arithmetic, decrementing 0 gives 255
	/// instead of a negative number.
	/// </summary>
	public byte game_end_flg;
	public byte end_idx;
	
	public int scr_msg_draw_chk;
	public int scr_msg_record;
	public string keep_scr_name;
	/// <summary>
	/// short holds -32768 to 32767. Arithmetic on shorts is done in int, so storing a result back
	/// needs a cast, and that cast wraps: (short)40000 becomes -25536.
	/// </summary>
	public short scr_keep_msg_idx;
	public short scr_keep_msg_idx2;
	public int key_zero_cnt;
	public int key_zero_cnt_time;
	public int spc_key_zero_cnt_time;
	public int not_key_zero_cnt_time;
	/// <summary>
	/// scr_msg_draw_cnt and scr_msg_draw_cnt_old share the int type, so one can be copied into the
	/// other with plain assignment and no loss.
	/// </summary>
	public int scr_msg_draw_cnt;
	public int scr_msg_draw_cnt_old;
	public int not_scr_msg_draw_cnt;
	public int scr_msg_draw_flg_cnt;
	public int scr_msg_draw_flg_cnt_max;
	public byte rireki_disp_flg;
	public int keep_scr_name_idx;
	
	/// <summary>
	/// These longs match the width of key and joy above, so values move among them without casts.
	/// Assigning one to an int field such as KeyBuff needs an explicit cast, which drops the upper
	/// 32 bits.
	/// </summary>
	public long		 joyKeyOld;
	public long		 joy;
	public long		 joyTrg;
	public long		 joyAdd;
	public long		 joyAddTrg;
	public long		 joyAddOld;
	public long		 joy_wait;
	public long		 joyOld;
	public long		 next_key_trg;

	
	/// <summary>
	/// mnuFlg and gamPha are ints. bk_gamPha and gamPhaMem further down are also ints, so a phase
	/// value copies between them unchanged.
	/// </summary>
	public int		 mnuFlg;	
	public int		 gamPha;    // ゲーム管理フェイズ
	/// <summary>
	/// not_flip_cnt++ and += compile on these shorts as they are. not_flip_cnt = not_flip_cnt + 1
	/// does not, because the right side is an int.
	/// </summary>
	public short     not_flip_cnt;
	public short     not_flip_cnt_w;
	
	public short     btl_ply_max;
	/// <summary>
	/// reset_cnt is a byte and wraps from 255 to 0 on increment in unchecked context.
	/// </summary>
	public byte 	 reset_cnt;
	
	public	int		dialogFlg;     // ダイアログ表示のフラグ
	/// <summary>
	/// As an sbyte this field takes -128 to 127, so unlike the byte fields it can carry a negative
	/// value.
	/// </summary>
	public sbyte	sys_key_req_hosei_flg;     // システム要求による押下キーの補正

	/// <summary>
	/// The three gamIniFlg fields are independent bools that start false. Code that acts when one
	/// is true does nothing until some code sets it.
	/// </summary>
	public bool     gamIniFlg;   // ゲーム管理フェイズ移行時の初期化フラグ
	public bool     gamIniFlg2;   // ゲーム管理フェイズ移行時の初期化フラグ
	public bool     gamIniFlg3;   // ゲーム管理フェイズ移行時の初期化フラグ

	public long		joyOffTrg;
	public long		joyNowTrg;
	public long		joyOldOffTrg;
	public long		joyJustTrg;

	//------------------//
	//マップ関連
	//------------------
	public byte rainbow_loop;	//	虹ループ用
	/// <summary>
	/// Map sizes are shorts, but a product such as map_size_x * map_size_y is computed as int. For
	/// example, 300 * 300 = 90000 stays exact, and only storing it back into a short field would
	/// wrap.
	/// </summary>
	public short        map_size_x;
	public short        map_size_y;
	public short        map_put_size_x; // 全体マップのX方向描画サイズ
	public short        map_put_size_y; // 全体マップのY方向描画サイズ
	public short        map_cel_size;
	public short        map_cel_line_x;
	public short        mini_map_put_size_x; // ミニマップのX方向描画サイズ
	public short        mini_map_put_size_y; // ミニマップのY方向描画サイズ
	public short        mini_map_pos; // ミニマップの表示位置
	/// <summary>
	/// mini_map_wait is an sbyte, so it counts at most 127 steps up before an increment wraps to
	/// -128.
	/// </summary>
	public sbyte 		mini_map_wait;
	public short		map_emy_flg;
	
	/// <summary>
	/// map_rewrite_flg and map_reload_flg are ints rather than bools, so they can hold values other
	/// than 0 and 1.
	/// </summary>
	public int 		    map_rewrite_flg;
	public int 		    now_def_cam_type; //カメラタイプ
	
	public int			map_reload_flg;
	
	public int 			scr_tobi_flg;
	public int 			scr_loop_flg;
	
	/// <summary>
	/// scr_x, scr_y and view_mov_y are ints, while map_addx and map_next_x below are shorts.
	/// Copying an int value into one of those shorts needs a cast and wraps anything outside the
	/// short range.
	/// </summary>
	public int			scr_x;
	public int			scr_y;
	public int			view_mov_y;
	
	/// <summary>
	/// Both bools start false.
	/// </summary>
	public bool			map_loop_worp_flg;
	public bool			map_jamp_flg;



	/// <summary>
	/// Nothing in these declarations keeps scr_min_x at or below scr_max_x, or scr_min_y at or
	/// below scr_max_y. Any clamping against them depends on the code that assigns them.
	/// </summary>
	public int		 scr_min_x;
	public int		 scr_min_y;
	public int		 scr_max_x;
	public int		 scr_max_y;
	
	public int		 scr_put_size_x; // スクリーンのX方向描画サイズ
	public int		 scr_put_size_y; // スクリーンのY方向描画サイズ
	public short     map_addx;
	public short     map_addy;
	public short		map_next_x;
	public short		map_next_y;
	
	/// <summary>
	/// map_mov_cnt through world_mov_muki are sbytes, while the world_mov_x and _y fields are
	/// shorts. A value such as 200 fits the shorts but wraps to -56 in the sbytes.
	/// </summary>
	public sbyte 		map_mov_cnt;
	public sbyte		map_ask_flg;
	public sbyte		draw_world_idx;
	public sbyte		draw_world_max;
	public sbyte		draw_world_anim_x;
	public sbyte 		world_mov_time;
	public sbyte		world_mov_muki;
	public short		 world_mov_x;
	public short		 world_mov_y;
	public short		 world_mov_x2;
	public short		 world_mov_y2;
	
	public int			 map_tim_cnt;
	public sbyte		enco_chk_flg;
	/// <summary>
	/// The dot-size and offset fields are ints, giving more range than the short map size fields
	/// above.
	/// </summary>
	public int 			scr_put_dot_size_x; // スクリーンのX方向描画ドットサイズ
	public int 			scr_put_dot_size_y; // スクリーンのY方向描画ドットサイズ
	public int			 scr_ofs_x;          // スクリーン描画位置のズレ（Ｘ）
	public int			 scr_ofs_y;          // スクリーン描画位置のズレ（Ｙ）
	
	public int		btl_scr_mode;           //バトル時、戦うステージ（ＭＰＤ番号）

	/// <summary>
	/// The mini screen fields are all ints, so their sizes and dot sizes can be multiplied or
	/// copied among themselves without casts.
	/// </summary>
	public int 		 mini_scr_x;
	public int		 mini_scr_y;
	public int		 mini_scr_put_size_x; // ミニスクリーンのX方向描画サイズ
	public int		 mini_scr_put_size_y; // ミニスクリーンのY方向描画サイズ
	public int		 mini_scr_put_dot_size_x; // ミニスクリーンのX方向描画ドットサイズ
	public int		 mini_scr_put_dot_size_y; // ミニスクリーンのY方向描画ドットサイズ

	/// <summary>
	/// v2_scr_idx and v2_scr_chr are ints and start at zero.
	/// </summary>
	public int		v2_scr_idx;
	public int		v2_scr_chr;
	
	public sbyte 		scr_stop_cnt;
	
	
	/// <summary>
	/// genFlg and genFlg2 are sbytes, while genCnt and genCnt2 are ints. genFlgKeep and genCntKeep
	/// further down use the same pairing of types, so values copy across without casts.
	/// </summary>
	public sbyte		genFlg;
	public sbyte		genFlg2;
	public sbyte		delFlg;
	public int		 	genCnt;
	public int			genCnt2;

	/// <summary>
	/// ONKeyBuff, KeyBuff and UNKeyBuff are 32-bit ints, half the width of the long key and joy
	/// fields.
	/// </summary>
	public int			ONKeyBuff;
	public int			KeyBuff;
	public int			UNKeyBuff;
	
	public short		 draw_gage_flg;
	public short		 draw_gage_len;
	
	/// <summary>
	/// _init_flg is a different int from init_flg declared later. Setting one does not touch the
	/// other.
	/// </summary>
	public int 		_init_flg;			// 初期化フラグ
	
	/// <summary>
	/// sysTim, curTim and curTim2 are ints. At 60 increments per second a counter reaches
	/// int.MaxValue, 2,147,483,647, after about 414 days and then wraps negative.
	/// </summary>
	public int			sysTim;
	public int		 	curTim;
	public int		 	curTim2;
	/// <summary>
	/// gamMod, gamModNext and gamModBack are all ints, so a mode value copies among them unchanged.
	/// </summary>
	public int          gamMod;             // ゲームモード
	public int          gamModNext;         // ＢＯＡＲＤへ帰る時の次ゲームモード
	public int          gamModBack;         // 保留時のゲームモードの記録
	public int          errNum;             // 過去録用
	public int			bk_gamPha;
	public int			bk_bgm;
	public int			bk_bgm2;
	
	/// <summary>
	/// Both strings start null.
	/// </summary>
	public string	    _jump_url;
	public string	    _jump_url2;
	
	/// <summary>
	/// btl_end_save_flg is a bool that starts false.
	/// </summary>
	public bool         btl_end_save_flg;
	
	//------------------//
	//ゲームコントロール関係
	//------------------
	
	public int			mov_vec;            // 移動軸コードの保存
	
	/// <summary>
	/// mov_joy_old is an int. Storing a long joy value in it needs a cast that keeps only the low
	/// 32 bits.
	/// </summary>
	public int 			mov_joy_old;
	public sbyte 		joyCnt_cnt;

	public int		 key_stat;

	/// <summary>
	/// intFlg and _intEve are separate bools, both false on a new instance.
	/// </summary>
	public bool      intFlg;   // 割り込み発生記録用
	public bool      _intEve;      // 割り込み発生記録用
	//------------------//
	//汎用的なワークなど
	//------------------
	public int			now_col;
	/// <summary>
	/// The colour and paint fields are ints. Nothing here limits them to any range.
	/// </summary>
	public int			now_alpha;
	public int			huti_col;
	public int			shadow_col;
	public int			paint_flg;
	public int			paint_mode;
	
	/// <summary>
	/// now_not_flip_flg is a bool, separate from the short not_flip_cnt counters above.
	/// </summary>
	public bool			now_not_flip_flg;
		
	public int			Pause_flg;
	
	/// <summary>
	/// ret_title is an int, while paint_sub_flg and spr_trew_flg are sbytes.
	/// </summary>
	public int			ret_title;
	public sbyte		paint_sub_flg;
	public sbyte		spr_trew_flg;
	
	/// <summary>
	/// key_pause_flg, quick_save_flg and quick_save_cansel are sbytes, so each can hold negative
	/// values as well as 0 and 1.
	/// </summary>
	public sbyte		key_pause_flg;
	public sbyte		quick_save_flg;
	public sbyte		quick_save_cansel;
	
	public sbyte		dialog_disp_flg;  // ダイアログの描画フラグ（１：描画）
	public int 			btl_pause_flg;
	
	/// <summary>
	/// Both colour numbers are ints with no range set here. diaTim is also an int.
	/// </summary>
	public int			dia_sub_str_col_num;  // ダイアログ文字列０の色
	public int			dia_str_col_num;      // ダイアログ文字列１の色
	public int 			diaTim;

	/// <summary>
	/// From selNum to selLoopMode, each selection field is followed by a bk_ field of the same int
	/// type. Either can be copied into the other and back with no cast or loss.
	/// </summary>
	public int			selNum;				// セレクト位置
	public int			bk_selNum;
	public int			selMax;				// セレクト最大数
	public int			bk_selMax;
	public int			selVec;				// セレクト移動方向
	public int			bk_selVec;
	public int			selXlen;			// セレクトX移動の時の移動幅
	public int			bk_selXlen;
	public int			selLoopMode;		// セレクトループモード
	public int			bk_selLoopMode;
	/// <summary>
	/// selOpt, selOptSta and selOptKeep are ints with no bk_ counterpart.
	/// </summary>
	public int			selOpt;				// セレクトオプション
	public int			selOptSta;
	public int			selOptKeep;
	public sbyte     genFlgKeep;
	public int     	 genCntKeep;
	public int			menu_sel;

	/// <summary>
	/// farm_efe_set is a byte, while snd_wait and pause_bgm_flg are ints.
	/// </summary>
	public byte		 farm_efe_set;
	public int		 snd_wait;
	public int		 pause_bgm_flg;

	/// <summary>
	/// vib_time_cnt is an int, separate from the vib_cnt int declared near the top.
	/// </summary>
	public int			 vib_time_cnt;
	
	/// <summary>
	/// offWidth and offHeight are independent of _offwidth and _offheight above.
	/// </summary>
	public int			offWidth;
	public int			offHeight;
	
	/// <summary>
	/// startGameTime and suspendTime are longs, wide enough for values such as DateTime.Ticks that
	/// exceed the int range.
	/// </summary>
	public long 		startGameTime;
	public long			suspendTime;
	
	/// <summary>
	/// menu_bk_efe_obj is a Unity GameObject reference. After the object is destroyed, Unity's
	/// overloaded == reports it equal to null even though the C# reference is still set. The ?. and
	/// ?? operators ignore that overload.
	/// </summary>
	public GameObject 	menu_bk_efe_obj;
	public byte     menu_bk_efe_wait;
	/// <summary>
	/// draw_tex_scale is an int, so it holds only whole numbers.
	/// </summary>
	public int 		draw_tex_scale;

	public sbyte 	taiken_save_flg;

	/// <summary>
	/// sftKeyChg and sftKeyChg2 each have a bk_ int copy, while sftKeyNum and sftKeyNum2 have none.
	/// </summary>
	public int 		sftKeyChg;		// シフトキー切り替え
	public int      sftKeyNum;
	public int			sftKeyChg2;		// シフトキー切り替え
	public int      sftKeyNum2;
	public int			bk_sftKeyChg;		// シフトキー切り替え
	public int			bk_sftKeyChg2;		// シフトキー切り替え
	
	//------------------//
	//モデル関係
	//------------------
	public sbyte			shpFlg;
	public sbyte			datLodFlg;
	public sbyte			ttlDsp;
	
	/// <summary>
	/// Both bools start false.
	/// </summary>
	public bool 		cut_cen_data_flg;
	public bool			map_op_del_flg;
	
	/// <summary>
	/// The efe_draw and efe_fade_draw timing fields are ints, while map_effect_mode and
	/// draw_req_alpha below are shorts.
	/// </summary>
	public int 		efe_draw_time;
	public int 		efe_draw_st_time;
	public int 		efe_fade_draw_time;
	public int 		efe_fade_draw_st_time;
	public int 		efe_fade_draw_next_bg;
	public int			efe_draw_flg;
	public int			efe_fade_draw_flg;
	public int			efe_draw_spd;
	public int			efe_draw_next_bg;
	public int 			efe_draw_key_wait;
	public short		map_effect_mode;
	public short		draw_req_alpha;
	
	/// <summary>
	/// credit_timer and credit_idx are ints, while the two credit_img fields are sbytes capped at
	/// 127.
	/// </summary>
	public int			credit_timer;
	public int			credit_idx;
	public sbyte		credit_img_idx;
	public sbyte		credit_img_idx2;

	//------------------

	public sbyte 	get_res_mode;
	public sbyte 	get_res_mode_idx;

	//------------------
	public int			mapNum;
	public int			fldNum;
	public int			plaNum;
	
	//------------------//
	//------------------
	public sbyte			proPha;
	public short		pro_fill_ht;
	public short		pro_str_idx;
	
	//------------------//
	//宿屋、お店他
	//------------------
	public int			shop_all_price;
	//------------------//
	//データ処理関係
	//------------------
	public sbyte 		datIni;                 //演算データの初期化フラグ
	/// <summary>
	/// Both message strings start null. Strings are immutable, so after one is assigned from the
	/// other, changing one field never alters the text held by the other.
	/// </summary>
	public string 		semi_auto_msg;
	public string 		kp_semi_auto_msg;
  

	/// <summary>
	/// The list maximums are shorts, so a count above 32767 cannot be stored in them without
	/// wrapping.
	/// </summary>
	public short     	 have_item_list_max;
	public short		have_item_list_max2;
	public short		now_list_cnt_max;
	
	/// <summary>
	/// continue_flg and con_mst_flg are sbytes, so each can be negative.
	/// </summary>
	public sbyte		 continue_flg;
	public sbyte		 con_mst_flg;               // コンティニューした際にフィールドのモンスターを復活するかどうか
	public sbyte 		 worpFlg;
	/// <summary>
	/// worpPosX, worpPosY, worpPosZ and worpMap are ints, while worpMuki, worpFlg and worpWalk are
	/// sbytes.
	/// </summary>
	public int 		 worpPosX;
	public int			worpPosY;
	public int			worpPosZ;
	public sbyte		 worpMuki;
	public int			worpMap;
	public sbyte		 worpWalk;
	
	/// <summary>
	/// map_worp_cnt and map_worp_make_flg are sbytes.
	/// </summary>
	public sbyte		map_worp_cnt;
	public sbyte		map_worp_make_flg;

	//------------------//
	//ヘルプ関係
	//------------------
	public sbyte		 help_idx;
	public sbyte		help_sub_idx;
	public short		 help_idx_sta;
	
	//------------------
	public short     save_item_hp;
	public short     save_item_hp_max;
	public short     save_item_stat;
	public short     save_item_chr_idx;
	
	public sbyte 		clr_save_flg; // クリアデータのセーブ項目の表示
	
	/// <summary>
	/// scrn_width and scrn_height are separate from width and height near the top. Writing one pair
	/// leaves the other pair as it was.
	/// </summary>
	public int scrn_width;
	public int scrn_height;
	
	/// <summary>
	/// k_skl_idx is an int and starts at zero.
	/// </summary>
	public int			k_skl_idx;
	
	/// <summary>
	/// bh_item_list_max is an int, unlike the short list maximums above.
	/// </summary>
	public int 			bh_item_list_max;
	//------------------//
	//名前入力
	//------------------
	public sbyte btbg_kousei_tbl_idx;// 表示するバトル背景の構成データのインデックス

	/// <summary>
	/// The name_input fields are shorts, except name_input_end_chk, which is an sbyte.
	/// </summary>
	public short input_chr_no;
	public short name_input_idx;
	public short name_input_mode;
	public short name_input_end;
	public short name_input_csr_x;
	public short name_input_csr_y;
	public short name_input_on_flg;
	public short name_input_cnt;
	
	public sbyte name_input_end_chk;
	
	//------------------
	public sbyte efe_wait_pha;
	public sbyte efe_wait_worp_muki;
	public short efe_wait_worp_x;
	public short efe_wait_worp_y;
	
	/// <summary>
	/// Both are sbytes rather than bools.
	/// </summary>
	public sbyte ply_stat_draw_flg;
	public sbyte gage_disp_flg;
	//------------------// ///
	//フォース関係		// ///
	//------------------// ///
	public bool atk_hit_draw_flg;  //    ダメージと画面揺れが死亡時に複合しないためのフラグ
	public bool atk_hit_draw_flg2;
	public bool atk_hit_draw_flg_chk;
	public bool atk_hit_draw_flg_chk2;


	/// <summary>
	/// koudou_nyuuryoku_idx is an sbyte.
	/// </summary>
	public sbyte koudou_nyuuryoku_idx;
	
	/// <summary>
	/// camera_num is an sbyte, capped at 127.
	/// </summary>
	public sbyte camera_num;
	
	/// <summary>
	/// efe_cam_idx and efe_cam_time are ints.
	/// </summary>
	public int 		efe_cam_idx;
	public int 		efe_cam_time;
	
	/// <summary>
	/// trans_mode and color_kye_mode are shorts but nearest_mode is an int. Copying between them
	/// needs a cast in one direction.
	/// </summary>
	public short		trans_mode;		// 1=半透明、2=加算合成
	public int 		    nearest_mode;		// 1=近隣色抽出
	public short color_kye_mode;	//3:抜 4:半
	
	/// <summary>
	/// logo_idx and logo_cnt are ints.
	/// </summary>
	public int 		   logo_idx;
	public int 		   logo_cnt;
	
	/// <summary>
	/// fade_cnt is an int and fade_read_flg a bool that starts false.
	/// </summary>
	public int 		   fade_cnt;
	public bool  		fade_read_flg;
	
	/// <summary>
	/// sync_time is an int.
	/// </summary>
	public int 		   sync_time;

	/// <summary>
	/// init_flg is separate from _init_flg above.
	/// </summary>
	public int init_flg;
	/// <summary>
	/// recordstore_err is a short.
	/// </summary>
	public short recordstore_err;
	/// <summary>
	/// crc_table_computed is an int rather than a bool, so it can hold more than two states.
	/// </summary>
	public int crc_table_computed;
	/// <summary>
	/// logoTime is a float, so it can hold fractional values, unlike the int timers.
	/// </summary>
	public float logoTime;
	/// <summary>
	/// The deb fields are ints and start at zero.
	/// </summary>
	public int debIdxSta;
	public int gamPhaMem;
	public int map_emy_data_x_st;
	public int map_emy_data_y_st;
	public int map_emy_data_x_ed;
	public int map_emy_data_y_ed;
	public int debIdx;
	public int debExpFlg;
	public int debSklExpFlg;
	public int debBSklExpFlg;
	public int debBtlFlg;
	public int debGldNum;
	public int debBsklNum;
	public int debComIdx;
	public int debRituMax;
	public int debItemMax;
	/// <summary>
	/// player_walk_end_flg is an int. player_walk_end_flg_bk further down has the same type.
	/// </summary>
	public int player_walk_end_flg;
	public short eveChrCnt;
	public short eat_gem_no;
	public int pshChr;
	public short scr_btl_field;
	public short keep_btl_field;
	public sbyte		keep_data_chk_start;
	/// <summary>
	/// btl_pha is an int and is distinct from kepp_btl_pha declared later.
	/// </summary>
	public int btl_pha;
	public int ret_btl_pha_idx;
	public int btl_get_exp;
	public int btl_get_gold;
	public int btl_get_exp_bonus;
	public int btl_get_gold_bonus;
	public int btl_effect;
	public int skillIdxSta;
	public int learning_skill_no;
	public int learning_msg_wait;
	public int moji_time;
	public int dam_ani_time;
	/// <summary>
	/// btl_damage_point and the other damage totals here are longs. Adding an int amount widens
	/// automatically, so 2,000,000,000 + 500,000,000 stays 2,500,000,000. btl_emy_sum_damage
	/// further down is an int and would wrap that same sum.
	/// </summary>
	public long 		btl_damage_point;
	public long 		all_damage_point;
	/// <summary>
	/// The mayose and btl_otomon counters are sbytes capped at 127. The two mayose bools start
	/// false.
	/// </summary>
	public sbyte		mayose_btl_num;
	public sbyte		btl_otomon_exp_num;
	public sbyte		mayose_btl_chk;
	public sbyte		mayose_btl_chk_keep;
	public bool 		mayose_btl_flg;
	public bool 		mayose_btl_retry_flg;
	public long		btl_total_dam;
	public long		btl_total_dam2;
	public long 		btl_high_total_dam2;
	public long 		rupi_dam_goukei;
	public long 		btl_damage_max;
	/// <summary>
	/// Both skill point fields are ints, while btl_get_kp further down is a short.
	/// </summary>
	public int btl_get_skill_point;
	public int btl_get_skill_point_bonus;
	/// <summary>
	/// The combat counters and indices from nor_atk_num to stan_chk_dam_idx are shorts.
	/// </summary>
	public short nor_atk_num;
	public short btl_mst_max;
	public short Attack_Target;
	public short keep_Target;
	public short now_turn_chr;
	public short btl_chr_death;
	public short btl_ply_death;
	public short btl_act_stn_time;
	public short other_flg;
	/// <summary>
	/// stat_chk_wait is an sbyte, declared among shorts.
	/// </summary>
	public sbyte		stat_chk_wait;
	public short battle_efe_idx;
	public short loop_exp_point;
	public short rare_percentage_up;
	public sbyte		cr_rnd_ofs;
	public sbyte		stan_target;
	public short speak_tbl_idx;
	public short btl_shouhi_hp;
	public short btl_shouhi_ep;
	public short btl_all_trun;
	public short result_ani_time;
	public short get_bskill_num;
	public short skl_combo_num;
	public short skl_combo_draw_num;
	public short skl_combo_draw_num_sub;
	public short act_chr_idx;
	public short dam_req_idx_max;
	public short dam_req_idx_max_kp;
	public short tag_set_idx_max;
	public short skl_combo_draw_num_max;
	public short dam_up_tag_idx;
	public short stan_chk_dam_idx;
	/// <summary>
	/// btl_acm_mov_wait is an sbyte.
	/// </summary>
	public sbyte		btl_acm_mov_wait;
	public bool blvup_efe_req_flg;
	public short btl_toppa_klv;
	public short btl_get_kp;
	public sbyte		death_voi_wait;
	public sbyte		btl_item_use_cnt;
	public sbyte		kp_tag_lock_idx;
	public sbyte		btl_over_kill_max;
	public sbyte		keep_atk_wait;
	public sbyte		keep_snd_wait;
	public sbyte		keep_act_chr_idx;
	public sbyte		dam_req_idx;
	/// <summary>
	/// btlaniTime, btl_result_end_cnt, startbtlaniTime and btldeathTime are shorts, while the other
	/// waits nearby are sbytes.
	/// </summary>
	public short btlaniTime;
	public short btl_result_end_cnt;
	public bool btl_result_end_cnt_set;
	public sbyte		btlemyTime;
	public short startbtlaniTime;
	public short btldeathTime;
	public sbyte		result_wait;
	public sbyte		get_item_wait;
	public sbyte		atk_btl_wait;
	public sbyte		forward_cnt;
	public sbyte		back_cnt;
	public sbyte		get_item_cnt;
	public sbyte		get_radar_item_cnt;
	public sbyte		area_check;
	public sbyte		com_set_area_check;
	public sbyte    keep_ev_no;
	public sbyte		keep_ev_chr;
	public sbyte		result_phase;
	public sbyte		btl_com_pha;
	/// <summary>
	/// Both fever bools start false.
	/// </summary>
	public bool       btl_fever_sel_flg;
	public bool       btl_fever_mode_flg;
	public sbyte		dam_draw_position;
	public sbyte		double_atk_death_time;
	public sbyte		reflect_cnt;
	public sbyte		reflect_cnt_keep;
	public sbyte   	atk_dam_late;
	public short		efe_chk_cnt;
	public sbyte		mov_chk_cnt;
	public sbyte		get_exp_late;
	public sbyte		get_gold_late;
	public sbyte		get_exp_late2;
	public sbyte		get_gold_late2;
	public sbyte		damage_wait;
	public sbyte		keep_bgm_no;
	public sbyte		keep_bgm_wait;
	public sbyte		bcombo_num_max;
	public sbyte		bcombo_num_idx;
	/// <summary>
	/// all_hit_count is an int, declared among sbyte counters, so it can exceed 127 where they
	/// cannot.
	/// </summary>
	public int		all_hit_count;
	public sbyte		takara_num;
	public sbyte		takara_op_ani_wait;
	public sbyte		tag_area_draw_wait;
	public sbyte		drop_item_msg_idx;
	public sbyte		btl_menu_move_time;
	public sbyte		btl_menu_move_time2;
	public sbyte		btl_menu_move_set_time;
	public sbyte		moshasu_chr_idx;
	public sbyte    moshasu_chr_ebup;
	public sbyte		sensei_msg_wait;
	public short renzoku_koudou_cnt;
	/// <summary>
	/// All of the bools from here to kakin_save_flg start false, and each is set independently of
	/// the others.
	/// </summary>
	public bool	exp_up_item_use;
	public bool	exp_up_item_use2;
	public bool	sp_up_item_use;
	public bool	sp_up_item_use2;
	public bool	gold_up_item_use;
	public bool 	gold_up_item_use2;
	public bool    kuishibari_chk;
	public bool    kuishibari_on_flg;
	public bool	btl_menu_move_set_flg;
	public bool  dcounter_end_flg;
	public bool	dcounter_chk_flg;
	public bool	takara_rare_lv_up_flg;
	public bool	btl_sp_up_flg;
	public bool	btl_gold_up_flg;
	public bool	btl_exp_up_flg;
	public bool	btl_sp_up_flg2;
	public bool  btl_gold_up_flg2;
	public bool	btl_exp_up_flg2;
	public bool	takara_op_end;
	public bool    skl_combo_num_flg;
	public bool	attack_hit_flg;
	public bool    miryou_kaisetu_flg;
	public bool	btl_end_flg;
	public bool    ncall_flg;
	public bool 	effect_draw_end;
	public bool    btl_menu_flg;
	public bool    btl_esc_flg;
	public bool    dam_non_hendou;
	public bool  btl_all_esc_flg;
	public bool 	draw_dam_num_chk;
	public bool	battle_flg;
	public bool	jskl_set_flg;
	public bool	btl_auto_flg;
	public bool	btl_auto_flg_keep;
	public bool	battle_end_flg;
	public bool    btl_auto_chg_flg;
	public bool	skl_death_set_flg;
	public bool	ouen_flg;
	public bool    ouen_flg2;
	public bool    ouen_flg3;
	/// <summary>
	/// kakin_save_flg is an int declared among bools, so it can hold more than two states.
	/// </summary>
	public int kakin_save_flg;
	public bool	    dram_draw_flg;
	public bool	chr_move_flg;
	public bool	fast_pos_set_flg;
	public bool	flash_req_flg;
	public bool	btl_ranaway_flg;
	public bool	btl_auto_flg_chg_chk_flg;
	public bool	result_start_flg;
	public bool  kaiwa_flg;
	public bool	auto_moji_non_kasoku_flg;
	public bool  inferno_flg;
	public bool	d_dnt_chk;
	public bool	draw_name_flg;
	public bool	esc_win_flg;
	public bool	death_set_flg;
	public bool	kakure_end_flg;
	public bool	emy_attack_flg;
	public bool	non_act_flg;
	public bool	mahi_sleep_flg;
	public bool	sensei_flg;
	public bool	fuiuchi_flg;
	public bool	boss_cam_flg;
	public bool	effect_set_flg;
	public bool	chr_hanten_reset_flg;
	public bool	dam_limit_flg;
	public bool	hinshi_hit_flg;
	public bool	kabau_flg;
	public bool	dam_ref_flg;
	public bool	atk_auto_flg;
	public bool	kakuri_chk_flg;
	public bool	ran_dam_flg;
	public bool	nor_atk_heel_flg;
	public bool	btl_damage_flg;
	public bool	tag_set_flg;
	public bool	win_ret_ani_flg;
	public bool	nakama_kougeki_flg;
	public bool	btl_result_flg;
	public bool	res_bonus_end_flg;
	public bool    act_chr_flg;
	public bool    bcombo_ply_flg;
	public bool    bcombo_ply_flg2;
	public bool	hoshoku_flg;
	public bool    semi_auto_flg;
	public bool    repeat_flg;
	public bool	repeat_end_flg;
	public bool	trust_skill_flg;
	public bool    she_hit_flg;
	public bool	she_miss_flg;
	public bool    jyogai_flg;
	public bool    zenmetu_flg;
	public bool    subsuteyu_flg;
	public bool	skill_execute_flg;
	public bool	skill_eisyou_flg;
	public bool    non_pos_reset_flg;
	public bool	auto_lock_flg;
	public bool  btl_main_loop_flg;
	public bool	skill_dam_up_flg;
	public bool    atk_critical_flg;
	/// <summary>
	/// The two steal_msg index fields are sbytes, while steal_msg_flg is a bool.
	/// </summary>
	public sbyte		steal_msg_idx;
	public sbyte		steal_msg_draw_idx;
	public bool    steal_msg_flg;
	public bool    ijyou_fuyo_flg;
	public bool    non_escape_flg;
	public bool    stat_msg_set;
	public bool		stat_wep_kouka_chk;
	public bool	resist_flg;
	/// <summary>
	/// btl_retry_flg and btl_mayose_next_btl_flg are sbytes rather than bools.
	/// </summary>
	public sbyte		btl_retry_flg;
	public sbyte  btl_mayose_next_btl_flg;
	public bool	kakin_makechisiki_flg;
	public sbyte		kakin_mamechisiki_idx;
	/// <summary>
	/// dam_ref_cnt and the other counters and indices here are shorts.
	/// </summary>
	public short dam_ref_cnt;
	public short		btl_jinkei_type;
	public short		mamechisiki_idx;
	public short		btl_turn_cnt;
	public short		command_ini_wait_time;
	public short		ncall_idx;
	/// <summary>
	/// btl_moji_flg, btl_com_dat and btl_short_cut_num are ints.
	/// </summary>
	public int		btl_moji_flg;
	public int		btl_com_dat;
	public int		btl_short_cut_num;
	public short		btl_chr_lv_ave;
	public short		btl_emy_max_lv;
	public short		keep_skl_no;
	public short		keep_skl_no2;
	public short		keep_koudou_no;
	public short		keep_koudou_no2;
	/// <summary>
	/// ran_critical_flash_wait is a byte, so it cannot go below zero and wraps to 255 instead.
	/// </summary>
	public byte		ran_critical_flash_wait;
	/// <summary>
	/// lboss_gokou_id holds a GameObject reference, not a number. It starts null and follows
	/// Unity's destroyed-object equality with null.
	/// </summary>
	public GameObject lboss_gokou_id;
	public short		use_zoku_max;
	public bool	tuigeki_set_flg;
	public bool	btl_hatudou_motion_end_flg;
	public bool    tap_key_select;
	public bool	skl_effect_on;
	public bool    trans_chg_flg;
	/// <summary>
	/// ambient_light_chg_tim and scale_pow are sbytes capped at 127.
	/// </summary>
	public sbyte		ambient_light_chg_tim;
	public sbyte		scale_pow;
	public short		btl_emy_max;
	public short		btl_chr_max;
	public sbyte		dam_draw_num;
	public sbyte		trans_action_time;
	public sbyte		tuigeki_tag_keep_idx;
	public bool    atk_tuigeki_flg;
	public sbyte		keep_tuigeki_idx;
	public sbyte		top_tag_idx;
	public short		atc_end_idx;
	public sbyte		dam_req_num;
	/// <summary>
	/// btl_efe_cam_roll_flg is a bool that starts false.
	/// </summary>
	public bool	btl_efe_cam_roll_flg;
	public short		btl_in_voi_idx;
	public sbyte		btl_voi_boss_idx;
	public short		voice_req_dat;
	public short		voice_req_wait;
	public short		btl_voi_boss_no;
	public bool	btl_in_voi_req_flg;
	public sbyte		fast_emy_num;
	public sbyte		emy_iwa_num;
	public sbyte		emy_takara_num;
	public sbyte		leader_kouka;
	public short		btl_counter_use_idx;
	/// <summary>
	/// btl_emy_sum_damage is a 32-bit int, narrower than the long damage totals above.
	/// </summary>
	public int 		btl_emy_sum_damage;
	public short		btl_act_chr_idx;
	public short		btl_skill_idx_bak;
	/// <summary>
	/// The three message strings start null.
	/// </summary>
	public string btl_msg_log_tbl;
	public string btl_msg_log_tbl2;
	public string eat_gem_msg;
	/// <summary>
	/// btl_shouhi_agp_num is an int, while the two log timers are shorts.
	/// </summary>
	public int btl_shouhi_agp_num;
	public short btl_msg_log_time;
	public short btl_msg_log_time2;
	/// <summary>
	/// stan_button_draw_time is an sbyte.
	/// </summary>
	public sbyte		stan_button_draw_time;
	public bool	turuhasi_flg;
	public bool	btl_code_msg_draw_flg;
	public bool	stan_moji_draw_flg;
	public bool	non_tex_load_flg;
	public bool  battle_kyousei_end_flg;
	public bool	btl_skl_msg_flg;
	public bool	btl_wep_msg_flg;
	public bool	rand_dam_req_flg;
	public bool	big_emy_flg;
	public bool	big_emy_flg2;
	public bool	middle_emy_flg;
	public bool	btl_in_boss_voi_flg;
	public bool	atk_rot_req_flg;
	public bool    kiri_msg_draw_flg;
	public bool    kiri_kouka_set_flg;
	public bool	llboss_death_flg;
	public bool	btl_tw_flg_set;
	public bool	btl_shokai_chart_flg;
	/// <summary>
	/// These timers and indices are sbytes, so each holds at most 127.
	/// </summary>
	public sbyte		wlong_emy_num;
	public sbyte		btl_start_mov_wait;
	public sbyte		btl_start_mov_time;
	public sbyte		draw_stat_str_chg_tim;
	public sbyte		emy_draw_stat_str_chg_tim;
	public sbyte 		moshasu_chg_idx;
	public sbyte		moshasu_wait;
	public sbyte		brave_efe_wait;
	/// <summary>
	/// sho_trans starts null. Reading its Length or an element before an array is assigned throws
	/// NullReferenceException, and a freshly created Transform[n] holds n null elements.
	/// </summary>
	public Transform[]   sho_trans;
	/// <summary>
	/// btl_keep_sp and btl_keep_bp are ints, while ref_dam_pt is a long like the damage totals.
	/// </summary>
	public int		btl_keep_sp;
	public int		btl_keep_bp;
	public long		ref_dam_pt;
	/// <summary>
	/// The move and npc_eve fields are ints.
	/// </summary>
	public int      move_chr_cnt;
	public int      move_act_flg;
	public int      move_lop_chr;
	public int		move_aft_eve;
	public int		npc_eve_req;
	/// <summary>
	/// The wk_scr fields are ints.
	/// </summary>
	public int wk_scr_ofs_x;
	public int wk_scr_ofs_y;
	public int wk_scr_ofs_chr;
	public int wk_scr_gosub_cnt;
	public int wk_scr_gosub_chr;
	public int wk_scr_gosub_ret_key;
	/// <summary>
	/// gcam_angle and gcam_angle_add are floats with about seven significant digits. A small step
	/// added to a large value can vanish; for example, 16,777,216f + 1f stays 16,777,216f.
	/// </summary>
	public float gcam_angle;
	public float gcam_angle_add;
	/// <summary>
	/// btl_gcam_type is an int and btl_start_mov a bool.
	/// </summary>
	public int btl_gcam_type;
	public bool btl_start_mov;
	/// <summary>
	/// bk_HenMsgGamNum and btl_dth_chr are shorts, and btl_eve_jmp_label is an int.
	/// </summary>
	public short		bk_HenMsgGamNum;
	public short		btl_dth_chr;
	public int		btl_eve_jmp_label;
	public short		scr_btl_wait_idx;
	public short		scr_btl_sakusen_lock;
	public short		btl_skl_use_select;
	/// <summary>
	/// btl_chr_no_death and btl_chr_one_death are ints.
	/// </summary>
	public int		btl_chr_no_death;
	public int		btl_chr_one_death;
	public short 	btl_tut_flg;
	public short 	btl_last_flg;
	public int		 btl_end_chr;
	public short		btl_eve_target;
	public int		 btl_menu_sel_chr;
	/// <summary>
	/// The two unipar_tenmetu fields and gpst_disp_flg are shorts.
	/// </summary>
	public short		unipar_tenmetu_flg;
	public short		unipar_tenmetu_cnt;
	public short		gpst_disp_flg;
	public sbyte 	que_irekae_lock;	//バフ消費防止
	public sbyte 	efe_tame_lock;		//為め攻撃_演出用
	/// <summary>
	/// ply_old_x and ply_old_y are shorts, like ply_now_x and ply_now_y further down.
	/// </summary>
	public short		ply_old_x;
	public short		ply_old_y;
	public int		draw_chr_line;
	public int		mag_atk_cnt;
	/// <summary>
	/// cptDrw is an int and msgFlg a short.
	/// </summary>
	public int      cptDrw;
	public short       msgFlg;
	/// <summary>
	/// All the sel fields in this group are ints, so selBtl and selBtlBk copy into each other
	/// without casts.
	/// </summary>
	public int		com_set_selUse;
	public int		selMnu;
	public int		selItm;
	public int		selUse;
	public int		selSys;
	public int		selAsk;
	public int		selBtl;
	public int		selBtlBk;
	public int		selEqu;
	public int		selOdr;
	public int		selSubMnu;
	public int		selGrp;
	public int		selOtomo;
	public int		loadAsk;
	public int      selSubQuest;
	/// <summary>
	/// sub_menu_flg is a short.
	/// </summary>
	public short		sub_menu_flg;
	/// <summary>
	/// The map_ply, map_ship, map_airship and map_rikka fields are short _x and _y pairs.
	/// </summary>
	public short 	map_ply_x;
	public short 	map_ply_y;
	public short 	map_ship_x;
	public short 	map_ship_y;
	public short 	map_airship_x;
	public short 	map_airship_y;
	public short 	map_rikka_x;
	public short 	map_rikka_y;
	public sbyte		map_jump_flg;
	/// <summary>
	/// map_scale is an int, independent of the float map_scale_f fields further down.
	/// </summary>
	public int 	    map_scale;
	public sbyte	title_jump;
	public sbyte		btl_jump;
	public sbyte		menu_act_time;
	public sbyte		b_menu_act_time;
	public sbyte 	b_menu_act_time_now;
	public sbyte 	scut_save_flg;
	/// <summary>
	/// Both bup fields are shorts.
	/// </summary>
	public short		bup_active_num;
	public short		bup_active_pos;
	/// <summary>
	/// tboxIdx and map_tbox_idx are ints.
	/// </summary>
	public int		tboxIdx;
	public int 	    map_tbox_idx;			//	宝箱開封後のフラグ番号を仮格納
	/// <summary>
	/// itemIdx and itemIdxSta each have Keep, Keep2, Keep3 and Bk copies, all ints, so each pair
	/// copies back and forth without loss. itemIdxKeepFlag is a bool that starts false.
	/// </summary>
	public int		itemIdx;
	public int		itemIdxSta;
	public sbyte 		item_csr_mode;
	public int		itemIdxKeep;
	public int		itemIdxStaKeep;
	public int		itemIdxKeep2;
	public int		itemIdxStaKeep2;
	public int		itemIdxBk;
	public int		itemIdxStaBk;
	public int		itemIdxKeep3;
	public int		itemIdxStaKeep3;
	public bool	itemIdxKeepFlag;
	public bool    menu_memo_jump;
	/// <summary>
	/// item_use_mode and team_use_mode are sbytes.
	/// </summary>
	public sbyte 		item_use_mode;
	public sbyte 		team_use_mode;
	/// <summary>
	/// The use_item fields are shorts.
	/// </summary>
	public short		use_item_num;
	public short		use_item_chr;
	public short		use_item_wait_cnt;
	/// <summary>
	/// item_show_mode, player_max and character_max are sbytes, so a count above 127 cannot be
	/// stored in them.
	/// </summary>
	public sbyte 		item_show_mode;
	public sbyte 		player_max;
	public sbyte 		character_max;
	public bool  	akichi_tap_flg;
	/// <summary>
	/// The selection cursor and position fields are shorts.
	/// </summary>
	public short			selCurPos;
	public short			selCurSubPos;
	public short			selPos;
	public short			selSubPos;
	public short			selPosIdxX;
	public short			selPosIdxY;
	public sbyte 		jewel_sub_button_max;
	public int 		eve_chr_num;
	/// <summary>
	/// air_ship_ofy is a short while air_ship_addy is an sbyte. Adding them gives an int that must
	/// be cast back to store it.
	/// </summary>
	public short	 		air_ship_ofy;
	public sbyte	 		air_ship_addy;
	public sbyte 		movKey;
	public sbyte 		magTrg;
	public sbyte 		iniMesFlg;
	/// <summary>
	/// ply_atr_now_eve is an int, paired with a bool set flag that starts false.
	/// </summary>
	public int 		        ply_atr_now_eve;
	public bool 		ply_atr_now_eve_set_flg;
	public bool 		otomon_zukan_flg;
	public bool 	otomon_haken_flg;
	public bool 	otomon_otachidai_flg;
	public bool 	otomon_otachidai_set_flg;
	public bool 	otomon_rader_flg;
	/// <summary>
	/// cur_col and last_cur_col are ints.
	/// </summary>
	public int cur_col;
	public int last_cur_col;
	public sbyte 	kaiwa_sel_flg;
	public int kaiwa_time;
	public short kaiwa_time_add;
	public bool 	gattai_list_flg;
	/// <summary>
	/// The show_ and quest fields through keep_mon_idx are sbytes.
	/// </summary>
	public sbyte 		show_stat_sel;
	public sbyte 		show_chr;
	public sbyte 		show_skill_flg;
	public sbyte 		show_chr_sel;
	public sbyte 		show_equ_sel;
	public sbyte 		show_quest;
	public sbyte 		show_item_sel;
	public sbyte 		show_quest_sel;
	public sbyte 		command_sel_flg;
	public sbyte 		quest_clear_num;
	public sbyte 		quest_clear_num2;
	public sbyte 		item_chg_flg;
	public sbyte 		keep_mon_idx;
	/// <summary>
	/// item_chg_sel and the two name_win fields are shorts.
	/// </summary>
	public short	 		item_chg_sel;
	public short			name_win_idx;
	public short			name_win_cod;
	/// <summary>
	/// The worp_chr, mst_chr and obj_chr indices and counts are ints.
	/// </summary>
	public int 		worp_chr_idx;
	public int 		worp_chr_cnt;
	public int 		worp_hit_idx;
	public sbyte 		worp_snd_flg;
	public int 		mst_chr_idx;
	public int 		mst_chr_cnt;
	public int 		obj_chr_idx;
	public int 		obj_chr_cnt;
	public short	 		jinkei_sel;
	/// <summary>
	/// zukan_hp, zukan_mp, zukan_gold and the two size fields are ints, while zukan_weak,
	/// zukan_item and zukan_rare are shorts.
	/// </summary>
	public int 		zukan_hp;
	public int 		zukan_mp;
	public int 		zukan_gold;
	public int 		zukan_mst_wh;
	public int 		zukan_mst_ht;
	public short	 		zukan_weak;
	public short	 		zukan_item;
	public short	 		zukan_rare;
	/// <summary>
	/// Both kibako bools start false.
	/// </summary>
	public bool 	kibako_set_flg;
	public bool 	kibako_open_flg;
	public sbyte 		auto_chg_wait;
	public short	 		now_turn_death;
	public sbyte 		kibako_idx;
	public bool 	ev_atk_flg;
	public int 		zukan_emy_no;
	/// <summary>
	/// map_half_poly_flg is an sbyte and map_half_poly_col an int.
	/// </summary>
	public sbyte 		map_half_poly_flg;
	public int 		map_half_poly_col;
	public sbyte 		encounter_init_flg;
	public sbyte    niku_reset_cancel_flg;
	/// <summary>
	/// hitX and hitY are shorts.
	/// </summary>
	public short			hitX;
	public short			hitY;
	public int 		item_chk_cnt;
	/// <summary>
	/// The view fields are ints.
	/// </summary>
	public int 		view_x;						// バトル終了時の間違った背景位置を取得
	public int 		view_y;
	public int 		view_object_x;
	public int 		view_object_y;
	public int 		view_spd;
	/// <summary>
	/// The map_name position fields are shorts, while map_name_idx and map_name_idx2 are ints.
	/// </summary>
	public short			map_name_x;
	public short			map_name_x2;
	public short			map_name_y;
	public int 		map_disp_col;
	public short	 		map_disp_col_time;
	public short	 		map_name_pos_x;
	public short	 		map_name_pos_x2;
	public int 		map_name_idx;
	public int 		map_name_idx2;
	public sbyte 		map_name_pha;
	public sbyte 		map_name_cnt;
	public sbyte 		map_name_cancel;
	public short		 	map_name_width;
	/// <summary>
	/// map_name_alpha is an sbyte, so it tops out at 127; (sbyte)200 becomes -56.
	/// </summary>
	public sbyte 		map_name_alpha;
	/// <summary>
	/// makFlgCnt is a short, while the other mak counts are ints.
	/// </summary>
	public short			makFlgCnt;
	public int 		makWorpCnt;
	public int 		makMstCnt;
	public int 		makObjCnt;
	public int 		makMedalCnt;
	public int 		chkChrHit;
	public int 		makParCnt;
	/// <summary>
	/// chrMakChk and the three bools after it start false.
	/// </summary>
	public bool 	chrMakChk;
	public bool 	mov_next_chk;
	public bool 	mov_next_flg;
	public bool 	bup_not_clr;
	public int 		set_par_flg;
	/// <summary>
	/// The chr_mov fields from chr_mov_flg to chr_mov_spd are sbytes, while chr_mov_dis is a short
	/// and chr_mov_idx an int.
	/// </summary>
	public sbyte 		chr_mov_flg;
	public sbyte 		chr_mov_num;
	public sbyte 		chr_mov_cod;
	public sbyte 		chr_mov_ply;
	public sbyte 		chr_mov_spd;
	public short	 		chr_mov_dis;
	public short	 		kouka_hatudou_soubi;
	public int 		chr_mov_idx;
	/// <summary>
	/// q_save_flg is a bool, the two q_active fields are shorts, and q_selAsk is an sbyte.
	/// </summary>
	public bool 	q_save_flg;
	public short	 		q_active;
	public short	 		q_active2;
	public sbyte 		q_selAsk;
	public bool	skill_act_flg;
	public bool	skill_miss_flg;
	/// <summary>
	/// mem_scr_btl_field matches the short type of scr_btl_field and keep_btl_field, so they copy
	/// without casts.
	/// </summary>
	public short 	mem_scr_btl_field;
	/// <summary>
	/// The scr and scr_msg fields here are ints.
	/// </summary>
	public int scr_idx;
	public int scr_idxw;
	public int scr_msg_idx;
	public int scr_msg_idx_mem;
	public int scr_msg_line;
	public int scr_msg_wait_cnt;
	public int scr_msg_wait;
	public int scr_msg_wait_mode;
	public int old_scr_msg_wait;
	public int scr_msg_spd;
	public int scr_msg_x;
	public int scr_msg_y;
	public int ret_cnt;
	/// <summary>
	/// The uin fields and the cursor fields after them are shorts.
	/// </summary>
	public short		uin_cnt;
	public short		uin_cnt_max;
	public short		uin_sindo;
	public short		uin_cnt_copy;
	public short		sel_idx;
	public short		cur_ofs_x;
	public short		cur_msg_len;
	public int scr_now_chk_msg;
	public int can_idx;
	public int sel_cnt;
	public int rnd_line_sta;
	public int rnd_line_end;
	public int rnd_idx;
	/// <summary>
	/// The mes_*_bit fields are 32-bit ints. C# reduces an int shift count modulo 32, so 1 &lt;&lt;
	/// 32 evaluates to 1.
	/// </summary>
	public int mes_flg_cnt;
	public int mes_flg_bit;
	public int mes_hen_cnt;
	public int mes_hen_bit;
	public int mes_befe_cnt;
	public int mes_befe_bit;
	public int mes_fuki_cnt;
	public int mes_fuki_bit;
	public int mes_worp_flg;
	/// <summary>
	/// The mes_ flag fields here are sbytes.
	/// </summary>
	public sbyte 		mes_vib_flg;
	public sbyte 		mes_gold_flg;
	public sbyte 		mes_medal_flg;
	public sbyte 		mes_kakin_point_flg;
	public sbyte 		mes_quest_data_draw;
	public int mes_flg_hen_rnd_cnt;
	public int mes_flg_hen_rnd_bit;
	/// <summary>
	/// The scr_snd, scr_bgm and scr_voice request fields are shorts.
	/// </summary>
	public short		scr_snd_req_flg;
	public short		scr_bgm_req_flg;
	public short		scr_voice_req_flg;
	public short		scr_voice_req_flg_bk;
	/// <summary>
	/// These set and clear flags and counts are ints.
	/// </summary>
	public int msg_null_flg;
	public int item_set_flg;
	public int item_clr_flg;
	public int top_msg_set_flg;
	public int tefe_set_flg;
	public int item_set_cnt;
	public int item_clr_cnt;
	public int top_msg_set_cnt;
	public int tefe_set_cnt;
	/// <summary>
	/// tefe_lock_cnt through top_msg_id are sbytes.
	/// </summary>
	public sbyte 		tefe_lock_cnt;
	public sbyte 		fairy_end_flg;
	public sbyte 		yad_plate_flg;
	public sbyte 		top_msg_tbl_cnt;
	public sbyte 		top_msg_flg;
	public sbyte 		top_msg_id;
	/// <summary>
	/// The str_num fields are ints.
	/// </summary>
	public int str_num_idx;
	public int str_num_dec;
	public int str_num_car;
	/// <summary>
	/// str_end_cod is a char and starts as '\0'.
	/// </summary>
	public char str_end_cod;
	public sbyte 		msg_jmp_flg;
	/// <summary>
	/// scr_msg_wait_time and the msg_jmp fields are ints.
	/// </summary>
	public int scr_msg_wait_time;
	public int msg_jmp_lavel;
	public int msg_jmp_map;
	public int msg_jmp_x;
	public int msg_jmp_y;
	public int msg_jmp_muki;
	/// <summary>
	/// msg_cmd_str starts null.
	/// </summary>
	public string msg_cmd_str;
	public int msg_num_cnt;
	public int msg_if_jmp_cnt;
	public int msg_if_jyoken;
	public int map_msg_eve;
	/// <summary>
	/// scr_msg_cnt_max, scr_msg_put_cnt and its bk_ copy are ints.
	/// </summary>
	public int scr_msg_cnt_max;
	public int scr_msg_put_cnt;
	public int bk_scr_msg_put_cnt;
	public int scr_msg_cnt_add;
	public int scr_msg_disp_up_flg;
	/// <summary>
	/// scr_msg_up_flg and bk_scr_msg_up_flg are both sbytes, so they copy without casts.
	/// </summary>
	public sbyte 		scr_msg_up_flg;
	public sbyte 		bk_scr_msg_up_flg;
	public sbyte 		scr_msg_win_put_flg;
	public sbyte 		scr_msg_shop_msg_flg;
	public sbyte 		mes_clear_save_flg;
	public sbyte 		scr_msg_fuki_cancel_flg;
	public short	 		scr_msg_fuki_pos_x;	// 描画位置を変更
	public sbyte 		scr_yad_flg;
	public sbyte 		scr_tp_add_flg;
	/// <summary>
	/// get_w, get_w2, get_lidx and get_dat are ints, while get_cmd is a string that starts null.
	/// </summary>
	public int get_w;
	public int get_w2;
	public int get_lidx;
	public string get_cmd;
	public int get_dat;
	public int item_col_idx2;
	public int item_col_idx;
	/// <summary>
	/// The shop_ fields here are sbytes.
	/// </summary>
	public sbyte 		shop_mode;
	public sbyte 		shop_sel_flg;
	public sbyte 		shop_sel_wait;
	public int menu_csr;
	public int menu_idx_start;
	/// <summary>
	/// mnuMax and the lock_ani fields are shorts.
	/// </summary>
	public short	 		mnuMax;
	public short	 		lock_ani_wep_idx;			// ワザ出し条件選択中に使用した武器
	public short	 		lock_ani_time;
	public bool 	tag_chg_flg;
	public sbyte 		scr_unprotect_flg;		// プログラムエリア书き换え禁止フラグ
	/// <summary>
	/// map_stop_err_flg is an sbyte, while its size and offset fields are shorts.
	/// </summary>
	public sbyte 		map_stop_err_flg;
	public short	 		map_stop_err_sizex;
	public short	 		map_stop_err_ofx;
	public short	 		sys_sc_flg;
	public short	 		emy_draw_add_cnt;
	public short	 		btl_emy_efe_idx;
	public short	 		map_write_ofx;
	public short	 		map_write_ofy;
	/// <summary>
	/// _up is a Vector3 struct that starts at (0,0,0), not Vector3.up. Unity's normalized returns
	/// the zero vector for a zero input, so reading this direction before assignment gives no
	/// length.
	/// </summary>
	public Vector3 _up; // チェックする方向
	/// <summary>
	/// kp_cam and kp_ye_cam start at the zero vector. As structs, assigning one to the other copies
	/// the components rather than sharing them.
	/// </summary>
	public Vector3 kp_cam;
	public Vector3 kp_ye_cam;
	/// <summary>
	/// kp_qua starts as (0,0,0,0), which differs from Quaternion.identity (0,0,0,1) and is not a
	/// unit rotation until it is assigned.
	/// </summary>
	public Quaternion kp_qua;
	public int clrDrw;
	public int scr_font_size;
	/// <summary>
	/// scr_msg_user_x and _y each have an int bk_ copy.
	/// </summary>
	public int scr_msg_user_x;
	public int scr_msg_user_y;
	public int bk_scr_msg_user_x;
	public int bk_scr_msg_user_y;
	public int selOption;			//	切り替え時必要機能チェック用
	public int selOptIdx;			// 	用途毎に切り替えた場合にどこが開かれたかをチェック
	public int selOptNum;			//	用途毎の切り替え個数をチェック
	/// <summary>
	/// kijyun_dt and kijyun_utc_dt start as DateTime.MinValue with Kind Unspecified. The field type
	/// does not mark kijyun_utc_dt as UTC, and ToUniversalTime treats an Unspecified value as local
	/// time.
	/// </summary>
	public DateTime kijyun_dt;
	public DateTime kijyun_utc_dt;
	
	/// <summary>
	/// title_menu_end_flg is an sbyte, sys_menu_pha a short, and the two flags after it are bytes.
	/// </summary>
	public sbyte			title_menu_end_flg;
	public short		 sys_menu_pha;
	public byte		 sub_cock_draw_cancel_flg;
	public byte		 world_jump_flg;
	
	/// <summary>
	/// help_idx_ana_y and help_idx_sta_bk are shorts, while help_idx_ana_spd is an int.
	/// </summary>
	public short	    help_idx_ana_y;
    public short		help_idx_sta_bk;
	public int	    help_idx_ana_spd;
	
	/// <summary>
	/// worp_name_bk, worp_bit_bk and the two cock_ fields are sbytes.
	/// </summary>
	public sbyte 	worp_name_bk;
    public sbyte worp_bit_bk;                                                   // ワープの名前の座標保持
	public sbyte cock_half_wait;
	public sbyte	cock_draw_alpha;
	
	//--------------------------------
	public	sbyte		scr_tbox_msg_flg ;				// 宝箱表示中フラグ

	/// <summary>
	/// The ply_next position, direction and talk fields are shorts, except ply_next_move_not_cnt,
	/// which is an sbyte.
	/// </summary>
	public short	    ply_next_pos_set_wait;
	public short	    ply_next_pos_wait;
	public short	    ply_next_pos_x;
	public short	    ply_next_pos_y;
	public short	    ply_next_pos_old_x;
	public short	    ply_next_pos_old_y;
	public short	    ply_next_key_dir;
	public short	    ply_next_key_dir_cnt;
	
	public short	    ply_next_pos_start_x;
	public short	    ply_next_pos_start_y;
    public short	    ply_next_pos_disp_x;
    public short	    ply_next_pos_disp_y;
	
    public short	    ply_next_hosei_x;
    public short	    ply_next_hosei_y;
    public sbyte ply_next_move_not_cnt;
    public short ply_next_talk_id;
	/// <summary>
	/// ply_next_pos_key is a long like key and joy, so it can hold one of those values unchanged.
	/// </summary>
	public long ply_next_pos_key;
	
    /// <summary>
    /// shadow_use_flg is a bool and efe_end_next_pha a short.
    /// </summary>
    public bool	shadow_use_flg;
	public short	efe_end_next_pha;
	
	/// <summary>
	/// map_scale_f and map_scale_f2 are floats, independent of the int map_scale.
	/// </summary>
	public float	map_scale_f;
	public float	map_scale_f2;

	/// <summary>
	/// The map_top_obj fields mix sbyte and short. The wind fields are sbytes, the timers and type
	/// fields shorts.
	/// </summary>
	public sbyte map_top_obj_on;
	public short map_top_obj_make_time;
	public short map_top_obj_make_time_max;
	public short map_top_obj_type;
	public short map_top_obj_mode;
	public short map_top_obj_sub_time;
	public sbyte map_top_obj_wind;
	public sbyte map_top_obj_wind_flg;
	/// <summary>
	/// scr_work32 is a 32-bit int.
	/// </summary>
	public int scr_work32;
	/// <summary>
	/// The three title_bg counters are ints, while title_bg_add_hugo is a short.
	/// </summary>
	public int title_bg_cnt;
	public int title_bg_cnt2;
	public int title_bg_add;
	public short title_bg_add_hugo;
	
	/// <summary>
	/// ship_btn_ctrl_typ, ship_chk_cancel and kakoi_cnt are ints, and the fields after them are
	/// shorts.
	/// </summary>
	public int ship_btn_ctrl_typ;
	public int ship_chk_cancel;
	public int kakoi_cnt;
	public short air_ship_obj_x;
	public short air_ship_obj_y;
	public short kotei_flo_cnt;
	public short top_draw_cnt;

	/// <summary>
	/// keep_kakin_point is an int.
	/// </summary>
	public int keep_kakin_point;

	/// <summary>
	/// kakin_jump_flg is a short, review_flg an sbyte and bk_layer_zoom a float.
	/// </summary>
	public short kakin_jump_flg;
	public sbyte review_flg;
	public float bk_layer_zoom;
	
	/// <summary>
	/// These three flags are bytes, so none can go negative.
	/// </summary>
	public byte kakin_shop_flg;
	public byte game_load_flg;
	public byte ply_fbx_load_idx;

	public int def_chr_obj_num;
	
	/// <summary>
	/// ret_sel_flg is a byte and time_f a float.
	/// </summary>
	public byte ret_sel_flg;
	public float time_f;
	
	public int eat_keep_max;
	
	/// <summary>
	/// The yuka_dam fields are shorts.
	/// </summary>
	public short		yuka_dam_posx;
	public short		yuka_dam_posy;
	public short		yuka_dam_ptn;
	
	/// <summary>
	/// jidou_muki and max_use_mode are sbytes.
	/// </summary>
	public sbyte		jidou_muki;
	public sbyte		max_use_mode;
	
	
	/// <summary>
	/// Both wait fields are shorts.
	/// </summary>
	public short key_pad_chg_draw;	//キーパッド配置調整後の変更wait
	public short pad_chg_wait;	//キーパッド配置調整後の変更wait
	

	//ハーフ用ハッシュ
	public int data_FlgHalfDrawAlphaObj;
	public int data_FlgHalfDrawAlphaWork;
	public int data_FlgHalfDrawAlphaAdd;
	public int data_FlgHalfDrawAlphaWait;
	
	//回復モード関係のフラグ
	public byte heal_auto_pha;
	public byte riremito_pha;
	public byte map_portal_pha;
	
	//アクティブスキル関係
	public bool atk_spd_up_flg;//通常の加速度使用フラグ
	public bool two_active_flg;//二人連携使用フラグ
	public bool efe_req_wait_chk;
	
	//カメラ類
	public sbyte list_camera_cancel;
	
	public short		scr_msg_sel_wait;
	
	/// <summary>
	/// custom_idx_max is an sbyte, the levels are shorts, and the experience values are ints.
	/// Adding 1,500,000,000 and 1,000,000,000 in int wraps to -1,794,967,296.
	/// </summary>
	public sbyte		custom_idx_max;		// 武器のカスタマイズ数
	public short		custom_base_lv;		// カスタマイズ素レベル
	public short		custom_add_lv;		// カスタマイズ加算レベル
	public int		custom_add_exp;		// カスタマイズ加算経験値
	public int		custom_sub_exp;		// カスタマイズ減算経験値
	public int		custom_base_exp;		// 現在の武器のカスタマイズ経験値
	
	/// <summary>
	/// As an sbyte this field also accepts values other than 0 and 1, including negatives. Nothing
	/// in the declaration restricts it.
	/// </summary>
	public sbyte		shop_sell_type;		// 予約データタイプを指定( 0 ：売却做理  1 ：购入做理 )

	/// <summary>
	/// tbox_wep_idx is a short.
	/// </summary>
	public short		tbox_wep_idx;		// 宝箱中の武器のインデックス
	
	/// <summary>
	/// dmg_yuka_chk is an sbyte and btl_chart_draw_cnt an int.
	/// </summary>
	public sbyte 		dmg_yuka_chk;				// 死亡判定に使用
	public int btl_chart_draw_cnt;
	
	/// <summary>
	/// kepp_btl_pha is a separate int from btl_pha.
	/// </summary>
	public int 		kepp_btl_pha;

	/// <summary>
	/// The three bools start false.
	/// </summary>
	public bool	emy_heni_flg;
	public bool	emy_taru_iwa_flg;
	public bool	leader_emy_flg;
	
	/// <summary>
	/// menu_pos_add_x and menu_pos_spd_x are ints.
	/// </summary>
	public int 		 menu_pos_add_x;
 	public int		 menu_pos_spd_x;
	
	/// <summary>
	/// now_loading_type and soft_key_ret_hide are bytes.
	/// </summary>
	public byte       now_loading_type;
	
	public byte soft_key_ret_hide;
	
	/// <summary>
	/// bup_all_clr_flg is an sbyte, while the zukan and encount mode fields are bytes.
	/// </summary>
	public sbyte bup_all_clr_flg;//必殺、闘魂発動時系の状態異常が全て解除される場合
	public byte zukan_jump_flg;
	
	public byte zukan_narabi_mode;
	
	public byte encount_off_mode;
	
	/// <summary>
	/// Both menu_flick_jump fields are ints.
	/// </summary>
	public int menu_flick_jump_idx;
	public int menu_flick_jump_csr;
	
	/// <summary>
	/// max_use_flg and item_dust_flg are sbytes.
	/// </summary>
	public sbyte max_use_flg;
	
	public sbyte item_dust_flg;//アイテムの中にゴミがあるか（捨てるアイコンのぜんぶすてるを出すかのフラグ）
	
	/// <summary>
	/// kakin_gatya_flg is a byte and map_full_flg an sbyte.
	/// </summary>
	public byte kakin_gatya_flg;
	
	public sbyte map_full_flg;
	
	/// <summary>
	/// The two kakin_gatya fields are bytes.
	/// </summary>
	public byte kakin_gatya_mode;//ガチャのジャンル
	public byte kakin_gatya_level;//どのレベルのガチャか
	
	/// <summary>
	/// gatya_rare is a short and the gatya_renzoku fields are sbytes.
	/// </summary>
	public short gatya_rare;
	public sbyte gatya_renzoku_flg;//ガチャの連発を制御
	public sbyte gatya_renzoku_idx;
	
	/// <summary>
	/// ticket_num is an int, while gatya_rare_cnt and gatya_event_flg are bytes.
	/// </summary>
	public int ticket_num;
	
	public byte gatya_rare_cnt;
	public byte gatya_event_flg;
	
	/// <summary>
	/// Both image-read bools start false.
	/// </summary>
	public bool kakin_img_read;
	public bool sys_img_read;
	
	/// <summary>
	/// scut_kakin_flg is an sbyte, and the zukan draw fields after it are bytes.
	/// </summary>
	public sbyte scut_kakin_flg;
	
	public byte zukan_draw_chg_time;
	public byte zukan_page_ofs;
	
	/// <summary>
	/// top_change_menu_flg and trophy_menu_flg are sbytes.
	/// </summary>
	public sbyte top_change_menu_flg;
	public sbyte trophy_menu_flg;
	
	/// <summary>
	/// top_chg_flg is a short, while top_chg_x and top_chg_y are ints.
	/// </summary>
	public short top_chg_flg;
	public int top_chg_x;
	public int top_chg_y;
	
	/// <summary>
	/// btl_admob_cnt is a short and btl_admob_flg an sbyte.
	/// </summary>
	public short btl_admob_cnt;
	public sbyte btl_admob_flg;
	
	/// <summary>
	/// Both save_admob fields are sbytes.
	/// </summary>
	public sbyte save_admob_req_flg;
	public sbyte save_admob_req_wait;
	
	/// <summary>
	/// map_warp_fade_in_req and mini_map_draw_wait are sbytes.
	/// </summary>
	public sbyte map_warp_fade_in_req;
	
	public sbyte mini_map_draw_wait;
	
	/// <summary>
	/// Both download strings start null. tbox_scr_msg_up_flg is an sbyte.
	/// </summary>
	public string download_text;
	public string download_file_name;
	public sbyte tbox_scr_msg_up_flg;
	
	/// <summary>
	/// view_char is a short, while make_scr_x and make_scr_y are ints.
	/// </summary>
	public short view_char;
	public int 		 make_scr_x;
	public int 		 make_scr_y;
	/// <summary>
	/// memo_dialog_str starts as a null array. An array created with new string[n] holds n null
	/// elements.
	/// </summary>
	public string[] memo_dialog_str;

	/// <summary>
	/// chg_key_flg and chg_key_flgw are longs, matching the width of the key fields.
	/// </summary>
	public long chg_key_flg;
	public long chg_key_flgw;
	
	#region mmm
	/// <summary>
	/// The region marker above only groups the following fields for folding in an editor. It
	/// changes neither the layout nor the behaviour of the class.
	/// </summary>
	public int plyIdx;//	プレイヤーFBXモデルのハンドル保持	
	public int ply_sub_num;// 戦闘キャラの番号			
	public int ply_npc_num;//NPCの番号				
	public int ply_npc_img;//NPCの画像向き番号			
	public int ply_npc_muki;					

	/// <summary>
	/// now_mov_flg and map_haba are ints.
	/// </summary>
	public int now_mov_flg;
	public int map_haba;
	
	public int	spc_load_flg;// 特殊ロードの承認
	
	public int game_think_cnt;//ゲーム思考系のウェイト判定
	
	public int map_fade_cnt;
	
	public int		local_map_jmp;
	public int		worp_on_flg;
	
	public int	chg_not_cnt;

	/// <summary>
	/// worpPosAddX and worpPosAddY are ints, like worpPosX and worpPosY.
	/// </summary>
	public int 		worpPosAddX;	// 上下左右ワープの時の散らばりの間隔の補正値
	public int 		worpPosAddY;	// 上下左右ワープの時の散らばりの間隔の補正値
	                               
	public int 		mapLvl;//	作成したマップのレベル情報			

	/// <summary>
	/// OldmapNum is an int like mapNum, so a map number copies into it unchanged.
	/// </summary>
	public int OldmapNum;// 退避マップ番号				
	
	/// <summary>
	/// map_continue_flg and diaMod are ints.
	/// </summary>
	public int		map_continue_flg;
	public int 		 diaMod;

	/// <summary>
	/// The fields from last_move_cnt to ms_lock_work are all ints and start at zero.
	/// </summary>
	public int last_move_cnt;
	public int scr_unlock;
	public int player_walk_end_flg_bk;
	public int gchr_talk_id;
	public int move_masu_flg;
	public int worp_ret;
	public int omori_wit;
	public int omori_wit_old;
	public int brkChrIdx;
	public int squ_hit_cnt;
	public int pshCnt;
	public int bk_talk_id;
	public int boots_time;
	public int spike_time;
	public int not_srip_cnt;
	public int old_speed;
	public int chr_ind_spd;
	public int throw_ofs;
	public int cntStp;
	public int scr_msg_wait_mem;
	public int scr_msg_next_cnt;
	public int yes_no_flg;
	public int title_wait;
	public int scr_now_x;
	public int scr_now_y;
	public int scr_now_xw;
	public int scr_now_yw;
	public int add_scr_x;
	public int add_scr_y;
	public int add_scr_x_work;
	public int add_scr_y_work;
	public int scr_stop_idx;
	public int next_sroll_init;
	public int deathMapCnt;
	public int deathMapNum;
	public int deathPlaNum;
	public int ms_lock_cnt;
	public int ms_lock_work;
	
	/// <summary>
	/// mst_eve_cnt and mst_eve_suc are sbytes, while the ply_ repeat and wait counters after them
	/// are ints.
	/// </summary>
	public sbyte 	mst_eve_cnt;
	public sbyte 	mst_eve_suc;
	public int 		ply_srp_cnt;// 一般攻撃リピートカウンタ
	public int 		ply_sub_srp_cnt;// 一般攻撃リピートカウンタ
	public int 		ply_wit_cnt;
	public int 		ply_hit_mst;// 接触攻撃パラメータ

	/// <summary>
	/// ply_sub_jmp_flg_wait is an int, while the three ply_sub flags are sbytes.
	/// </summary>
	public int 		ply_sub_jmp_flg_wait;
	public sbyte 		ply_sub_jmp_flg;
	public sbyte 		ply_sub_mov_flg;
	public sbyte 		ply_sub_jmp_vec;

	/// <summary>
	/// ply_chg_flg and ply_ent_flg are sbytes.
	/// </summary>
	public sbyte 		ply_chg_flg;
	public sbyte 		ply_ent_flg;
	
	public sbyte 		ply_srp_flg;// 一般攻撃リピートフラグ
	public sbyte 		ply_sub_srp_flg;// 一般攻撃リピートフラグ
	
	/// <summary>
	/// ply_ara_cnt, ply_jmp_cnt and ply_buf_chk are sbytes, capped at 127.
	/// </summary>
	public sbyte 		ply_ara_cnt;

	public sbyte 		ply_jmp_cnt;// 空中制御カウンター			

	public sbyte 		ply_buf_chk;
	
	//今ゲットしているスキルの番号
	public int 		ply_nor_skill_button;	// ボタンID（いつどのボタンが押されたか）
	/// <summary>
	/// ply_nor_skill and its position, mode and talk fields are ints. The _old and _old2 pairs give
	/// two separate stored copies of x and y.
	/// </summary>
	public int 		ply_nor_skill;
	public int 		ply_nor_skill_mode;	// プレイヤー走行モード
	public int 		ply_nor_skill_muki;
	public int 		ply_nor_skill_x;
	public int 		ply_nor_skill_y;
	public int 		ply_nor_skill_x_old;
	public int 		ply_nor_skill_y_old;
	public int 		ply_nor_skill_x_old2;
	public int 		ply_nor_skill_y_old2;
	public int 		ply_nor_skill_add_x;	// 接触加算値
	public int 		ply_nor_skill_add_y;
	public int 		ply_nor_skill_talk_id;

	/// <summary>
	/// ply_hit_mv_cnt is an int.
	/// </summary>
	public int 		ply_hit_mv_cnt;	// スキル当たった時に少しだけ移動させたりする場合のカウンター

	/// <summary>
	/// nuru_vec is an int, while nuru_xw and nuru_yw are shorts.
	/// </summary>
	public int 		nuru_vec;
	public short		 nuru_xw;
	public short		 nuru_yw;

	//walk_bitの移動フラグを踏んだことの情報を保存する変数	
	public int 		now_worp_hit;			

	/// <summary>
	/// mapNumDsp and plaNumDsp are shorts, so assigning the int mapNum or plaNum to them needs a
	/// cast.
	/// </summary>
	public short 	 		mapNumDsp;
	public short 	 		plaNumDsp;
	public short 	 		null_parts_map_num; // nullパーツ消すのに使うニセMapNo
	
	/// <summary>
	/// magSelFlg, scr_move_flg and scr_sel_idx are shorts.
	/// </summary>
	public short 	 		magSelFlg;
	public short 	 		scr_move_flg;
	public short 	 		scr_sel_idx;

	/// <summary>
	/// worpPosXSub and worpPosYSub are ints, but worpMukiSub is a short while worpMuki is an sbyte.
	/// </summary>
	public int 		worpPosXSub;
	public int 		worpPosYSub;
	public short 	 		worpMukiSub;
	public short			 now_chr_worp_flg;
	public short		 now_hit_worp_idx; // ワープポイントに接触した回数をカウントする			
	public short		 hit_worp_idx_cancel; // 一部のワープポイントをフラグによって無効化するための変数			
	public short 	 		now_hit_chr_num;  //now_hit_chrのindexを入れる  animであたった時に使う


	// キャラの表示座標のオフセット
	public short 	 		chr_disp_off_x;
	public short 	 		chr_disp_off_y;
	public short		last_sepa_cnt;
	public short	 		hpAdd;
	public short		 gchr_up_disp_cnt;

	/// <summary>
	/// egg_mon_make_flg is a short.
	/// </summary>
	public short egg_mon_make_flg;

	/// <summary>
	/// The mini_map size, png and obj fields are shorts, separate from the int mini_scr fields
	/// above.
	/// </summary>
	public short mini_map_zoom;
	public short mini_map_put_w;
	public short mini_map_put_h;
	public short mini_map_png_act;
	public short mini_map_png_px;
	public short mini_map_png_py;
	public short mini_map_png_w;
	public short mini_map_png_h;
	public short mini_map_png_siz;
	public short mini_map_obj_act;
	public short mini_map_obj_px;
	public short mini_map_obj_py;

	/// <summary>
	/// msg_next_lock and the two fields after it are shorts.
	/// </summary>
	public short 	 		msg_next_lock;
	public short 	 		eve_mag_chr;	//リクエストが飛んできているキャラクターの番号
	public short 	 		door_op_msg_wait;	//扉用専用メッセージ送り待機

	/// <summary>
	/// snd_wait_cnt is a short, separate from the int snd_wait.
	/// </summary>
	public short		 snd_wait_cnt;

	/// <summary>
	/// Both scr_eve_move_suikomi fields are shorts.
	/// </summary>
	public short 	 		scr_eve_move_suikomi_eve;
	public short 	 		scr_eve_move_suikomi_chr;

	/// <summary>
	/// memo_dialog_mode is a short, independent of the memo_dialog_str array.
	/// </summary>
	public short 	 		memo_dialog_mode;//戻してモードにいくために保存
	
	/// <summary>
	/// jouhou_act and the two scr_go_pause fields are shorts.
	/// </summary>
	public short				 jouhou_act;
	public short		scr_go_pause_mode;		// どのPAUSEで処理を動かすかを保持
	public short 		scr_go_pause_kill;		// どのPAUSEで処理を動かすかを保持
	
	/// <summary>
	/// The ship_ fields here are shorts.
	/// </summary>
	public short 	 		ship_chr_idx;
	public short 	 		ship_chk_hit;
	public short 	 		ship_exit_x;
	public short 	 		ship_exit_y;
	public short 	 		ship_ori_x;
	public short 	 		ship_ori_y;
	public short 	 		ship_ori_idx;

	/// <summary>
	/// chr_make_pos_typ is a short.
	/// </summary>
	public short 	 		chr_make_pos_typ;		// 出現時の座標使用タイプ

	//ワープの方向制御
	public sbyte  worpMuki2;
	/// <summary>
	/// worpWalkOld is an sbyte like worpWalk, so one copies into the other unchanged.
	/// </summary>
	public sbyte	worpWalkOld;
	
	/// <summary>
	/// spc_key_on and the two move_add fields are sbytes.
	/// </summary>
	public sbyte  spc_key_on;
	public sbyte	move_add_lock;			// 移動回転用キー制御
	public sbyte	move_add_muki;			// 移動回転用キー制御

	/// <summary>
	/// separate_flg and map_png_num are sbytes.
	/// </summary>
	public sbyte     separate_flg;

	//グローバル画面用のマップがあるかどうか
	public sbyte 		map_png_num;									
	
	/// <summary>
	/// first_suberi_flg and not_worp_dialog_flg are sbytes.
	/// </summary>
	public sbyte first_suberi_flg;

	//ワープポイントのダイアログあり、なしのフラグ
	public sbyte not_worp_dialog_flg;

	/// <summary>
	/// mst_lok_fall, play_lock_cnt and plyDth are sbytes.
	/// </summary>
	public sbyte		mst_lok_fall; // 地形落りこみフラグ
	
	public sbyte 		play_lock_cnt;
	public sbyte 		plyDth;

	/// <summary>
	/// chr_ind_muki is an sbyte, while chr_ind_spd above is an int.
	/// </summary>
	public sbyte 		chr_ind_muki;
	
	/// <summary>
	/// mapEV_clr_cansel, spd_mul and gchr_main_sub_flg are sbytes. As a signed type, spd_mul can
	/// hold negative values.
	/// </summary>
	public sbyte 		mapEV_clr_cansel;
	public sbyte			spd_mul;					// キャラ移動速度補正値
	public sbyte 		gchr_main_sub_flg;

	/// <summary>
	/// dashAtk, spCnt, spFlg, hpCnt and msg_qsv_set are sbytes, while hpAdd above is a short.
	/// </summary>
	public sbyte 		dashAtk;
	public sbyte 		spCnt;
	public sbyte 		spFlg;
	public sbyte 		hpCnt;
	public sbyte 		msg_qsv_set;
	
	/// <summary>
	/// kaiwa_add_idx and map_stop_no are sbytes.
	/// </summary>
	public sbyte 		kaiwa_add_idx;
	public sbyte 		map_stop_no;

	/// <summary>
	/// map_scroll_hosei_flg is an sbyte.
	/// </summary>
	public sbyte  map_scroll_hosei_flg;
	
	/// <summary>
	/// The chr_mov_num_sub, chr_mov_x and chr_mov_y fields and the scr_msg_bom, scr_msg_efeAge and
	/// scr_mag fields are shorts.
	/// </summary>
	public short 	 		chr_mov_num_sub;
	public short	 		chr_mov_x;
	public short	 		chr_mov_y;
	public short	 		scr_msg_bom_tim;
	public short	 		scr_msg_bom_x;
	public short	 		scr_msg_bom_y;
	public short	 		scr_msg_efeAge_act;
	public short	 		scr_msg_efeAge_idx;
	public short	 		scr_msg_efeAge_cnt;
	public short	 		scr_msg_efeAge_x;
	public short	 		scr_msg_efeAge_y;
	public short	 		scr_mag_act;
	/// <summary>
	/// The ply_efe counters are ints, while ply_efe_vec and ply_efe_level are sbytes.
	/// </summary>
	public int 		ply_efe_num;
	public int 		ply_efe_cnt;//状態異常の汚れをキャラと一緒に動かすために必要な管理用データ
	public int 		ply_efe_dis;
	public sbyte		 ply_efe_vec;
	public sbyte		 ply_efe_level;

	//ダメージ時の自分への回復系実行回数制限カウンタ
	public sbyte	  ply_rec_moreCnt;
	/// <summary>
	/// chr_eve_num and chr_eve_num_sub are ints, and the chr_eve position and size fields are
	/// shorts.
	/// </summary>
	public int 		chr_eve_num;
	public int 		chr_eve_num_sub;
	public short	 		chr_eve_pos_x;
	public short	 		chr_eve_pos_y;
	public short	 		chr_eve_fal_siz; // 落下フラグ描画サイズ
	
	/// <summary>
	/// inhala_dis is an int, while the town and ply_ flags after it are sbytes.
	/// </summary>
	public int 		inhala_dis;
	public sbyte 		town_in_flg;
	public sbyte 		ply_fal_flg;
	public sbyte 		ply_acc_flg;
	public sbyte 		ply_plt_cnt;
	public sbyte 		ply_plt_efe;


	/// <summary>
	/// efe_ptn_idx is an int.
	/// </summary>
	public int 		efe_ptn_idx;

	/// <summary>
	/// The ply_act fields and old_ply_act_num are ints.
	/// </summary>
	public int 		ply_act_flg;// 現在使用中のデータ位置（プレイヤーと最戦キャラ）
	public int 		ply_act_num;// アクティブキャラクタの管理番号		
	public int 		old_ply_act_num;
	public int 		ply_act_time_out;
	
	/// <summary>
	/// ply_now_x and ply_now_y are shorts.
	/// </summary>
	public short	 		ply_now_x;
	public short	 		ply_now_y;

	/// <summary>
	/// ply_act_ach_cnt is an sbyte and ply_act_ach_max an int. The counter reaches only limits up
	/// to 127 before an increment wraps it to -128.
	/// </summary>
	public sbyte 		ply_act_ach_cnt;// 連撃管理カウンタ
	public int 		ply_act_ach_max;// 連撃管理カウンタ
	
	/// <summary>
	/// next_magic_flg, not_mag_cnt, select_cnt and ply_up_cnt are ints.
	/// </summary>
	public int next_magic_flg;
	
	public int not_mag_cnt;
	
	public int select_cnt;
	public int ply_up_cnt;

	/// <summary>
	/// The mst_ and brk_ index bounds are shorts, while flo_start_idx is an int and flo_idx_max a
	/// short.
	/// </summary>
	public short mst_idx_sta;
	public short mst_idx_max;
	public short brk_idx_sta;
	public short brk_idx_max;
	public int flo_start_idx;
	public short flo_idx_max;
	/// <summary>
	/// flo_ply_sub_flg, lif_idx_max, lif_thw_flg and sikake_idx_max are sbytes.
	/// </summary>
	public sbyte flo_ply_sub_flg;
	public sbyte lif_idx_max;
	public sbyte lif_thw_flg;
	public sbyte sikake_idx_max;
	/// <summary>
	/// atrWlkStiStart and chgWlkCnt are shorts.
	/// </summary>
	public short atrWlkStiStart;
	public short chgWlkCnt;
	/// <summary>
	/// The atrCnt hit counters are ints.
	/// </summary>
	public int atrCnt_hedge_hit;
	public int atrCnt_L_hit;
	public int atrCnt_blk_hit;
	/// <summary>
	/// The draw_chr_zoom fields and draw_fall_line are ints.
	/// </summary>
	public int draw_chr_zoom;
	public int draw_chr_zoom_idx;
	public int draw_chr_zoom_idx_sub;
	public int draw_fall_line;
	/// <summary>
	/// map_hit_umi and map_hit_base are ints and start at zero.
	/// </summary>
	public int map_hit_umi;
	public int map_hit_base;
 	#endregion
}
}
