/*
 * Tracks earned achievements in a bit set, shows a sliding banner for each newly earned one, and
 * sets up the camera, mesh and material objects that the 2D drawing uses. scr_trophy_set passes to
 * trophy_set and trophy_set_sub, which look up (mode, num) in trophy_tbl, set the bit in
 * game_center_save, fetch the banner text for a first earning and write both bit sets to the
 * "gc_save" file. trophy_set then raises game_center_access when any bit is set in
 * game_center_save but clear in game_center_save_trans. notify_req queues banners in a 10-slot
 * ring, and repeated calls to notify_ctrl step the banner through its phases and draw it. g2d_init
 * must run before req_init, g2d_req_init and makeMaterial, because it creates the layer 1 to 7
 * cameras and meshes, the vertex buffers and the material dictionary those use.
 */
using Binding = Glb.Binding;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

/** ゲームシステム.
 */
public partial class gameSystem {
	/** vertex 4つ */
	private Vector3[][] req_vert = new Vector3[5000][];			// vertice情報.
	/// <summary>
	/// req_uv and req_col run parallel to req_vert, one request per index with 4 entries each;
	/// g2d_init allocates the inner arrays, so they are null until it runs.
	/// </summary>
	private Vector2[][] req_uv = new Vector2[5000][];				// uv情報.
	private Color[][] req_col = new Color[5000][];					// color情報.


	/// <summary>
	/// Bit n sits in byte n/8 under mask 1 &lt;&lt; (n % 8). Every caller here passes len 32, so
	/// only bytes 0 to 3 are read or written, but all 8 bytes go to the save file.
	/// </summary>
	private sbyte[] game_center_save = new sbyte[8];				// GameCenterセーブエリア
	/// <summary>
	/// Compared with game_center_save in trophy_trans_chk: a bit set there but clear here counts as
	/// still waiting. It is stored as bytes 8 to 15 of the save file.
	/// </summary>
	private sbyte[] game_center_save_trans = new sbyte[8];			// GameCenterセーブエリア コピー先
	/// <summary>
	/// Used as both title and message when notify_achievement_msg_get finds no trophy_tbl row.
	/// </summary>
	private string ns_msg_null;
	/// <summary>
	/// notify_tit, notify_mes and notify_lok share an index: notify_req writes at notify_req_idx
	/// and notify_ctrl reads at notify_draw_idx, and both wrap from 9 to 0.
	/// </summary>
	private string[] notify_tit = new string[10];			// 通知データ.タイトル
	private string[] notify_mes = new string[10];			// 通知データ.タイトルメッセージ
	private bool[] notify_lok = new bool[10];				// 通知データ　ポーズしない方のフラグ
	//                ID NUM
	private int[][] trophy_tbl = {
		new int[]{		0,		1},		//  1 「バトルチュートリアル」をクリア
		new int[]{		0,		2},		//  2 「スローバト」をクリア
		new int[]{		0,		3},		//  3 「1コインバトル」をクリア
		new int[]{		0,		4},		//  4  CPU_3中 CPU_2以上 生き残る  
		new int[]{		0,		5},		//  5  たまガチャでレイディアンがでる  
		new int[]{		0,		6},		//  6  たまガチャで全種類入手  
		new int[]{		0,		7},		//  7  3vs3でノーダメージで運ぶ  
		new int[]{		0,		8},		//  8  3vs3でノーダメージで運ばれる 
		new int[]{		0,		9},		//  9  3vs3 ルーレットを3回なして攻略完了 
		new int[]{		1,		1},		// 10 「1vs1」で生き残る  
		new int[]{		1,		2},		// 11  「2vs2」で生き残る 
		new int[]{		1,		3},		// 12  「3vs3」で生き残る 
		new int[]{		1,		4},		// 13  「フリーバトル」で生き残る  
		new int[]{		1,		5},		// 14  「フリーバトル」で生き残る  
		new int[]{		1,		6},		// 15  「フリーバトル」で生き残る  
		new int[]{		1,		7},		// 16  「オンライン対戦」で生き残る  
		new int[]{		1,		8},		// 17  「オンライン対戦」で生き残る  
		new int[]{		1,		9},		// 18  「オンライン対戦」で生き残る  
		new int[]{		2,		1},		// 19 「1vs1」で連鎖70%以上 
		new int[]{		2,		2},		// 20  「2vs2」で勝つ 
		new int[]{		2,		3},		// 21  「3vs3」で勝つ 
		new int[]{		2,		4},		// 22  「フリーバトル」で戦う  
		new int[]{		2,		5},		// 23  「フリーバトル」で戦う  
		new int[]{		2,		6},		// 24  「フリーバトル」で戦う  
		new int[]{		2,		7},		// 25  「オンライン対戦」で戦う  
		new int[]{		2,		8},		// 26  「オンライン対戦」で戦う  
		new int[]{		2,		9},		// 27  「オンライン対戦」で戦う  
		new int[]{		3,		1},		// 28 ランキング「1vs1　フリーバトル0.5」で表彰 
		new int[]{		3,		2},		// 29  ランキング「1vs1　フリーバトル1.0」で表彰 
		new int[]{		3,		3},		// 30  ランキング「1vs1　フリーバトル1.5」で表彰 
		new int[]{		3,		4},		// 31  ランキング「1vs1　フリーバトル2.0」で表彰 
		new int[]{		3,		5},		// 32  ランキング「1vs1　フリーバトル2.5」で表彰 
		new int[]{		3,		6},		// 33  ランキング「1vs1　フリーバトル3.0」で表彰 
		new int[]{		3,		7},		// 34  ランキング「1vs1　オンライン対戦」で表彰 
		new int[]{		3,		8},		// 35  ランキング「2vs2　オンライン対戦」で表彰 
		new int[]{		3,		9},		// 36  ランキング「3vs3　オンライン対戦」で表彰 
		new int[]{		3,		10},		// 37 ランキング「1vs1　連鎖　ＴＯＰ０．５」で表彰 
		new int[]{		3,		11},		// 38  ランキング「1vs1　連鎖　ＴＯＰ１．０」で表彰 
		new int[]{		3,		12},		// 39  ランキング「1vs1　連鎖　ＴＯＰ１．５」で表彰 
		new int[]{		3,		13},		// 40  ランキング「1vs1　連鎖　ＴＯＰ２．０」で表彰 
		new int[]{		3,		14},		// 41  ランキング「1vs1　連鎖　ＴＯＰ２．５」で表彰 
		new int[]{		3,		15},		// 42  ランキング「1vs1　連鎖　ＴＯＰ３．０」で表彰 
		new int[]{		3,		16},		// 43  ランキング「2vs2　連鎖　ＴＯＰ」で表彰 
		new int[]{		3,		17},		// 44  ランキング「3vs3　連鎖　ＴＯＰ」で表彰 
		new int[]{		3,		18},		// 45 ランキング「2vs2　勝ち」で表彰 
		new int[]{		3,		19},		// 46  ランキング「3vs3　勝ち」で表彰 
		new int[]{		4,		1},		// 47 イベント「あかいかんぺきへき」で表彰 
		new int[]{		4,		2},		// 48  イベント「オワタ式」で表彰 
		new int[]{		4,		3},		// 49  イベント「真・オワタ式」で表彰 
		new int[]{		4,		4},		// 50  イベント「セリフはム性」で表彰 
		new int[]{		4,		5},		// 51  イベント「歪められた真実」で表彰 
		new int[]{		4,		6},		// 52  イベント「偽物枠」で表彰 
		new int[]{		4,		7},		// 53  イベント「偽物枠２」で表彰 
		new int[]{		4,		8},		// 54  イベント「アクマで予測」で表彰 
		new int[]{		4,		9},		// 55  一人前
		new int[]{		5,		1},		// 56 ノア
		new int[]{		5,		2},		// 57  バロム
		new int[]{		5,		3},		// 58  レイディアン
		new int[]{		5,		4},		// 59  ガリレオ
		new int[]{		5,		5},		// 60  ボロボ
		new int[]{		-1,		0},		//   
	};

	// 通知メッセージ
	private string[][] notify_achievement_tbl = {
		new string[]{ "はじめのいっぽ"			, "「バトルチュートリアル」を達成した！"},										//  1 「チュートリアル」をクリア
		new string[]{ "ゆっくりだな"			, "「スローバト」を達成した！"},												//  2 「スロー１回戦」をクリア
		new string[]{ "「おひとり様１コイン」"	, "「「１ｐ運び」」を達成した！"},												//  3 「１ｐ運び」をクリア！
		new string[]{ "「さいごのひとり」"		, "「「生き残り」」を達成した！"},												//  4  生き残りをクリア
		new string[]{ "「でっかい運も必要さ」"	, "「ムック」を達成した！"},													//  5  たまガチャでレイディアンがでる  
		new string[]{ "「まきこみごっつあん」"	, "「運び（片側１名）」を達成した！"},											//  6  たまガチャで全種類入手  
		new string[]{ "「運ぶスキル」"			, "「「運び」」を達成した！"},													//  7  3vs3でノーダメージで運ぶ  
		new string[]{ "「運ばれスキル」"		, "「「白鳥」」を達成した！"},													//  8  3vs3でノーダメージで運ばれる
		new string[]{ "「重大な障害」"			, "「運び（片側２名）」を達成した！"},											//  9  3vs3 ルーレットを3回なして攻略完了 
		new string[]{ "夜に生き返る…"			, "「１対１」一人前クリアを達成した！"},										// 10 「1対1一人前クリア」で生き残る  
		new string[]{ "すげぇのがきた…"		, "「２対２」一人前クリアを達成した！"},										// 11  一人前で生き残る
		new string[]{ "もうやめて…！"			, "「３対３」一人前クリアを達成した！"},										// 12  「3対3一人前クリア」で生き残る  
		new string[]{ "…消えてたまるか…"		, "「トレーニング：ボロボ」を達成した！"},										// 13  育成ボロボを倒したとき  
		new string[]{ "…落ち着けば…"			, "「トレーニング：ノア」を達成した！"},										// 14  育成ノアを倒したとき  
		new string[]{ "…勝った、な…"			, "「トレーニング：バロム」を達成した！"},										// 15  育成バロムを倒したとき  
		new string[]{ "たまには本気で"			, "「たま連鎖　１Ｐ」を達成した！"},											// 16 「2vs2　勝ち」で連鎖70%以上
		new string[]{ "フレンドリーファイア★"	, "「たま連鎖　２Ｐ」を達成した！"},											// 17 「3vs3　勝ち」で連鎖70%以上
		new string[]{ "フレンドリーファイア✿"	, "「たま連鎖　３Ｐ」を達成した！"},											// 18  3pたま連鎖で連鎖70%以上
		new string[]{ "外せないので…"			, "「たま連鎖　CPU-Lv５」を達成した！"},										// 19 「1vs1　連鎖70%以上とCPU-Lv５」で生き残る
		new string[]{ "はじめてなのに…"		, "「トレーニング：レイディアン」を達成した！"},								// 20 「2vs2」で勝つ
		new string[]{ "危なかったけど…"		, "「トレーニング：ガリレオ」を達成した！"},									// 21 「3vs3」で勝つ
		new string[]{ "知識こそ命…"			, "「トレーニング：シャドウ」を達成した！"},									// 22  育成シャドウを倒したとき  
		new string[]{ "赤い完璧な壁"			, "「イベント：赤い完璧な壁」を達成した！"},									// 23  イベント「赤い完璧な壁」で、ゲームをクリア
		new string[]{ "へんじがない"			, "「イベント：へんじがない　{{0/1}}　スコア」を達成した！"},					// 24  イベント「へんじがない」で、クリアスコア
		new string[]{ "量子化コロニー"			, "「イベント即死部屋　{{0/1/2}}スコア」を達成した！"},						// 25  イベント「『即死部屋』で、クリアスコア
		new string[]{ "セリフはム性？"			, "「イベント：セリフはムショーにいだいて　{{0/1/2}}スコア」を達成した！"},	// 26  イベント「セリフはムショーにいだいて」で、クリアスコア
		new string[]{ "歪められた真実"			, "「イベント：歪められた真実　{{0/1}}スコア」を達成した！"},					// 27  イベント「歪められた真実」で、クリアスコア
		new string[]{ "偽物枠"					, "「イベント：本物なのに置き換わっている件について　{{0/1}}スコア」を達成した！"},		// 28  イベント「本物なのに置き換わっている件」で、クリアスコア
		new string[]{ "偽物枠２"				, "「イベント：ムショが居ませんで　{{0/1/2/3}}スコア」を達成した！"},			// 29  イベント「ムショーが居ませんで」で、クリアスコア
		new string[]{ "アクマで予測"			, "「イベント：アクマで予測　{{0/1/2/3/4}}スコア」を達成した！"},				// 30  イベント「アクマで予測」で、クリアスコア
		new string[]{ "育成ボロボ"				, "「エクストリームなはやさ」を達成した！"},									// 31  エクストリームな速さで、コンプリート標語ボロボを倒したとき
		new string[]{ "育成ノア"				, "「ふくしゅうしたい」を達成した！"},											// 32  たまは8で、コンプリートした標語で、コンプリート標語ノアを倒したとき
		new string[]{ "育成バロム"				, "「たまのいとなみ…」を達成した！"},											// 33  たまは8で、コンプリートした標語で、コンプリート標語バロムを倒したとき
		new string[]{ "育成レイディアン"		, "「たまのいとなみ…」を達成した！"},											// 34  たまは8で、コンプリートした標語で、コンプリート標語レイディアンを倒したとき
		new string[]{ "育成ガリレオ"			, "「エゴのいとなみ…」を達成した！"},											// 35  エゴで、コンプリートした標語で、コンプリート標語ガリレオを倒したとき
		new string[]{ "育成シャドウ"			, "「のろわれのいとなみ…」を達成した！"},										// 36  呪われで、コンプリートした標語で、コンプリート標語シャドウを倒したとき
	};

	/// <summary>
	/// trophy_id_chk_trans returns the entry here at the row index where trophy_tbl matched, so
	/// both tables are read with the same index.
	/// </summary>
	private string[] achievement_id_tbl= {
		"ACHIEVEMENT_ID_01",												//  1 「チュートリアル」をクリア！
		"ACHIEVEMENT_ID_02",												//  2 「スロー１回戦」をクリア！
		"ACHIEVEMENT_ID_03",												//  3 「1P運び」をクリア！
		"ACHIEVEMENT_ID_04",												//  4  生き残り
		"ACHIEVEMENT_ID_05",												//  5 ムック
		"ACHIEVEMENT_ID_06",												//  6 運び（片側１名）
		"ACHIEVEMENT_ID_07",												//  7 運びをクリア！
		"ACHIEVEMENT_ID_08",												//  8 白鳥をクリア！
		"ACHIEVEMENT_ID_09",												//  9 運び（片側２名）
		"ACHIEVEMENT_ID_10",												// 10 1対1一人前クリア クリア！
		"ACHIEVEMENT_ID_11",												// 11 2対2一人前クリア クリア！
		"ACHIEVEMENT_ID_12",												// 12 3対3一人前クリア クリア！
		"ACHIEVEMENT_ID_13",												// 13 育成ボロボ
		"ACHIEVEMENT_ID_14",												// 14 育成ノア
		"ACHIEVEMENT_ID_15",												// 15 育成バロム
		"ACHIEVEMENT_ID_16",												// 16 1pたま連鎖クリア！
		"ACHIEVEMENT_ID_17",												// 17 2pたま連鎖クリア！
		"ACHIEVEMENT_ID_18",												// 18 3pたま連鎖クリア！
		"ACHIEVEMENT_ID_19",												// 19 CPULv５たま連鎖クリア！
		"ACHIEVEMENT_ID_20",												// 20 育成レイディアン 
		"ACHIEVEMENT_ID_21",												// 21 育成ガリレオ 
		"ACHIEVEMENT_ID_22",												// 22 育成シャドウ
		"ACHIEVEMENT_ID_23",												// 23 イベント赤い完璧を壁クリア！
		"ACHIEVEMENT_ID_24",												// 24 イベントへんじがない{{0/1}}スコアをクリア！
		"ACHIEVEMENT_ID_25",												// 25 イベント即死部屋{{0/1/2}}スコアをクリア！
		"ACHIEVEMENT_ID_26",												// 26 イベントセリフはムショーにいだいて{{0/1/2}}スコアをクリア！
		"ACHIEVEMENT_ID_27",												// 27 イベント歪められた真実{{0/1}}スコアをクリア！
		"ACHIEVEMENT_ID_28",												// 28 イベント本物なのに置き換わっている件について{{0/1}}スコアをクリア！
		"ACHIEVEMENT_ID_29",												// 29 イベントムショが居ませんで{{0/1/2/3}}スコアをクリア！
		"ACHIEVEMENT_ID_30",												// 30 イベントアクマで予測{{0/1/2/3/4}}スコアをクリア！
		"ACHIEVEMENT_ID_31",												// 31 エクストリームなはやさをクリア！ 
		"ACHIEVEMENT_ID_32",												// 32 ふくしゅうしたいをクリア！
		"ACHIEVEMENT_ID_33",												// 33 ふくしゅうしたいをクリア！
		"ACHIEVEMENT_ID_34",												// 34 たまのいとなみをクリア！ 
		"ACHIEVEMENT_ID_35",												// 35 エゴのいとなみをクリア！
		"ACHIEVEMENT_ID_36",												// 36 のろわれのいとなみをクリア！
	};

	// テクスチャのidからGameObjectを引く配列 default=null
	private GameObject[] gcam_tbl = new GameObject[10];			// カメラ格納配列
	/// <summary>
	/// The index is the camera layer. g2d_init fills slots 1 to 7, and g2d_req_init puts the mesh
	/// of the current cam_layer on that render layer.
	/// </summary>
	private GameObject[] gobj2d_tbl = new GameObject[10];			// 2dオブジェクトの格納配列
	/// <summary>
	/// Slot numbers are handed out by mtl_dict in makeMaterial, with mtl_idx as the next free slot.
	/// </summary>
	private Material[] mtl_tbl = new Material[500];							// マテリアル使い回し用データ

	/// <summary>
	/// g2d_init sets entries 1 to 7 to 1.0.
	/// </summary>
	public float[] layer_zoom = new float[10];					// zoom量

	/// <summary>
	/// In notify_ctrl, touch_pos_x[0] == -1 keeps a pausing banner on screen.
	/// </summary>
	private int[] touch_pos_x= new int[5];									// タッチ座標

	// テクスチャ削除フラグ
	public bool[] cobj_data_del_flg = new bool[500];						// オブジェクト削除フラグ

	public gameSystem.GameLib gameLibWork = new gameSystem.GameLib();				// ライブラリクラス
	private SHARED_DATA shared_data = new SHARED_DATA();				// データ構造体

	/// <summary>
	/// Runs only once while gc_signin_chk_flg is 0. It sets the flag to 1 and calls gc_SignIn only
	/// if gc_isGameCenterAvailable reports false. Later calls do nothing until the flag goes back
	/// to 0.
	/// </summary>
	private void gc_resign_in_chk(gameSystem.GameLib app) {
			if(gc_signin_chk_flg == 0) {
				gc_signin_chk_flg = 1;
			    if (!gc_isGameCenterAvailable()) {
		    		gc_SignIn();
				}
	        }
	}

	private void gc_SignIn() {
		GSYS.gpg_sign_in();
	}

	private void gc_SignOut() {
		GSYS.gpg_sign_out();
	}

	void gc_reportScore(long score, string category) {
	}

	/** GameCenterに達成情報を送信する.
	 * @param	percent		達成度
	 * @param	identifier	ID識別文字列
	 */
	private void gc_reportAchievement(float percent, string identifier) {
		// The do/while(false) lets break skip the send. The result flag ends at 0 when
		// unavailable, or at 1 after identifier and percent are passed to
		// GSYS.gpg_achievement_set.
		do {
			if (!gc_isGameCenterAvailable()) {
				gc_authenticateLocalPlayer_result = 0;
				break;
			}

			GSYS.gpg_achievement_set(identifier, percent);
			gc_authenticateLocalPlayer_result = 1;
		} while (false);

	}

	/** 達成情報をクリアする.
	 */
	void gc_resetAchievement() {
	}

	/** 達成通知をユーザーに通達する
	 * @param	title		タイトル
	 * @param	message		説明文
	 */
	private void gc_notifyAchievement(string title, string message) {
		// Requests access mode 0 through the same pair of flags that trophy_set uses.
		game_center_access_mode = 0;
		game_center_access = 1;
	}
	
	private void gc_showLeaderboard() {
	}
	
	private void gc_showTrophyboard() {
			GSYS.gpg_achievement_show();
	}

	/** セーブデータビットの取得.
	 *
	 */
	private int bit_data_get(sbyte[] bdat, int num, int len)
	{
		// Bits at num >= len read as 0. For example, num 13 gives idx 1 and mask 1 << 5 = 0x20.
		int ret = 0;
		if (num < len)
		{
			int idx = num / 8;
			int bit_pos = 0x01 << (num & 0x07);
			if ((bdat[idx] & bit_pos) != 0)
			{
				ret = 1;
			}
		}
		return ret;
	}
	
	/** セーブデータビットの設定.
	 *
	 */
	private void bit_data_set(sbyte[] bdat, int num, int len, int setDat)
	{
		if (num < len)
		{
			int idx = num / 8;
			int bit_pos = 0x01 << (num & 0x07);
			if (setDat != 0)
			{
				// The masks are cast to sbyte so they can combine with the sbyte array. Bit 7
				// becomes (sbyte)0x80, which is -128, and only that bit is affected.
				bdat[idx] |= (sbyte)(bit_pos & 0xff);
			}
			else
			{
				// The inverted mask keeps every other bit. For bit 5, ~0x20 & 0xff = 0xDF, so AND
				// clears only 0x20.
				bdat[idx] &= (sbyte)(~bit_pos & 0xff);
			}
		}
	}

	/** セーブデータビットの状態値のカウンタ.
	 *
	 */
	private int bit_data_cnt_get(sbyte[] bdat, int chk, int len)
	{
		// Counts, over bits 0 to len-1, the bits that are set when chk is nonzero, or the bits
		// that are clear when chk is 0.
		int i;
		int cnt = 0;
		for (i = 0; i < len; i++)
		{
			int idx = i / 8;
			int bit_pos = 0x01 << (i & 0x07);
			if (chk != 0)
			{
				if ((bdat[idx] & bit_pos) != 0)
				{
					cnt++;
				}
			}
			else
			{
				if ((bdat[idx] & bit_pos) == 0)
				{
					cnt++;
				}
			}
		}
		return cnt;
	}

    private void scr_trophy_set(gameSystem.GameLib app, int mode, int num)
	{
		// allow is fixed at 1, so every call reaches trophy_set.
		int allow = 1;
        if (allow != 0)
        {
            trophy_set(app, mode, num);
        }
	}
	/** トロフィーチェック.
	 *
	 */
	private bool trophy_trans_chk(gameSystem.GameLib app)
	{
		int i;
		int b_dat;
		bool ret = false;

 		// Returns true at the first bit among 0 to 31 that is set in game_center_save but clear in
 		// game_center_save_trans. It returns false when every earned bit is also marked there.
 		for (i = 0; i < 32; i++)
		{
			b_dat = bit_data_get(game_center_save, i, 32);
			if (b_dat == 1 && bit_data_get(game_center_save_trans, i, 32) == 0)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}
	/** トロフィーセット.
	 *
	 */
	private void trophy_set(gameSystem.GameLib app, int mode, int num)
	{
		int ret;

		    ret = trophy_set_sub(app, mode, num, 0);
		        if (ret != 0)
				{
				}

		// After recording, a waiting bit raises game_center_access with mode 0, the same as
		// gc_notifyAchievement does.
		if(trophy_trans_chk(app))
		{
			game_center_access_mode = 0;
			game_center_access = 1;
		}
		
	}

	/** トロフィーセットサブ.
	 * @param	mode		入力 達成したモード
	 * @param	num			入力 達成したビット番号
	 * @param	reset		入力 1:リセット
	 *
	 * @return	0以外		新規保存有
	 */
	private int trophy_set_sub(gameSystem.GameLib app, int mode, int num, int reset)
	{
		int ret;
		string ret2;

		int chk_mode;
		int chk_num;
		int b_dat;

		chk_mode = chk_num = -1;
		ret = 0;

		
        // Only mode 0 passes the range check [0, 1). Any other mode leaves chk_mode at -1, so the
        // method returns 0 and changes and saves nothing.
        if (mode >= 0 && mode < 1)
        {
            chk_mode = mode;
            chk_num = num;
        }

		if (chk_mode != -1)
		{
			// With mode 3, trophy_id_chk_trans returns non-null only when (chk_mode, chk_num) has
			// a row in trophy_tbl. An unknown pair returns 0 before any bit is touched.
			if (trophy_id_chk_trans(game_center_save, null, chk_mode, chk_num, 3) == null)
			{
				return ret;
			}
			b_dat = bit_data_get(game_center_save, chk_num, 32);
			// Reset clears the bit and reports a change only if the bit was set. Clearing a bit
			// that is already clear returns 0 and skips the file write.
			if (reset != 0)
			{
				if (b_dat != 0)
				{
					ret = 1;
					b_dat = 0;
				}
			}
			else
			{
				// Without reset, ret is 1 even when the bit was already set, so the save file is
				// written on every call.
				ret = 1;
				ret2 = trophy_id_chk_trans(game_center_save, null, chk_mode, chk_num, 0);		// トロフィ有効化チェック
				// The banner text is fetched only on the transition from 0 to 1. Repeating an
				// earned trophy shows nothing.
				if (ret2 != null && b_dat == 0)		// トロフィ有効化かつ達成直後
				{
					// ここに通知処理
					{
						string[] tit = new string[1];
						string[] msg = new string[1];
						notify_achievement_msg_get(chk_mode, chk_num, tit, msg);
						gc_notifyAchievement(tit[0], msg[0]);
					}
				}
				b_dat = 1;
			}
			// In both paths this writes back either the new value or the value just read, so
			// unchanged bits stay as they were.
			bit_data_set(game_center_save, chk_num, 32, b_dat);
			if (ret != 0)
			{
				game_center_data_save();
			}
		}
		return ret;

	}

	/** トロフィー対象IDインデックスの取得.
	 * @param	id			入力　ID
	 * @param	num			入力　NUM
	 *
	 * @return	>=0			有効インデックス
	 *     	    -1			要求IDに該当するIDが存在しない
	 */
	private int trophy_tbl_idx_get(int id, int num)
	{
		int i;
		int idx = -1;

		// Stops at the sentinel row whose id is -1 and returns the first row matching both
		// columns. For example, (1, 3) gives row 11, because rows 0 to 8 hold id 0 and (1, 1) is
		// row 9.
		for (i = 0; trophy_tbl[i][0] != -1; i++)
		{
			if (trophy_tbl[i][0] == id)
			{
				if (trophy_tbl[i][1] == num)
				{
					idx = i;
					break;
				}
			}
		}
		return idx;
	}
	/** トロフィーの通知メッセージの取得.
	 *
	 *
	 */
	private void notify_achievement_msg_get(int id, int num, string[] title, string[] message)
	{
		int idx;

		// The trophy_tbl row index also selects the row of notify_achievement_tbl, whose columns
		// are title then message.
		idx = trophy_tbl_idx_get(id, num);
		if (idx < 0)
		{
			title[0] = ns_msg_null;
			message[0] = ns_msg_null;
		}
		else
		{
			title[0] = notify_achievement_tbl[idx][0];
			message[0] = notify_achievement_tbl[idx][1];
		}
	}



	/** トロフィー判定.
	 * @param	buff			ビット判定先バッファ
	 * @param	buff_trans		ビットセット先バッファ（null可）
	 * @param	id				入力 チェックモード
	 * @param	num				入力 ビット番号
	 * @param	mode			入力 1....常に該当なし
	 *								 0,3..テーブルに存在すれば該当
	 *							   	 その他..ビットが立っていれば該当
	 * @return	null以外		指定テーブルの値
	 */
	private string trophy_id_chk_trans(sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode)
	{
		int	i, ret;
		gameSystem.GameLib app = gameLibWork;

		i = 0;
        // all_trophy_cnt counts the rows the scan visits. After a match at row i it is i+1; with
        // no match it is the number of rows before the sentinel, 60.
        all_trophy_cnt = 0;

        // b_dat matters only for modes other than 0, 1 and 3, where the bit must already be set in
        // buff for a row to match.
        int b_dat = bit_data_get(buff, num, 32);

		while (trophy_tbl[i][0] != -1)
		{
			all_trophy_cnt++;
            if (mode != 1 && trophy_tbl[i][0] == id && trophy_tbl[i][1] == num)
            {
				if (mode == 3 || mode == 0 || b_dat != 0)
				{
					// When buff_trans is given, a matching row also sets the same bit number in
					// it.
					if (buff_trans != null)
					{
						ret = bit_data_get(buff_trans, num, 32);
						bit_data_set(buff_trans, num, 32, 1);
					}
                    return achievement_id_tbl[i];
				}
            }
			i++;
		}
		return null;
	}

	/** notifyコントロール初期化.
	 *
	 */
	private void notify_ctrl_init()
	{
		int i;

	
		// Clears all 10 ring slots. The indices and counter below restart at 0, so nothing left
		// from earlier requests gets drawn.
		for (i = 0; i < 10; i++)
		{
			notify_tit[i] = null;
			notify_mes[i] = null;
			notify_lok[i] = false;
		}

		notify_draw_idx = 0;
		notify_req_idx = 0;
		notify_req_cnt = 0;
		notify_pha = 0;	// 停止状態に
		notify_pause = false;
	}
	
	/// <summary>
	/// notify_req_cnt counts banners not yet finished. notify_req_idx wraps from 9 to 0, so the
	/// eleventh request lands in slot 0.
	/// </summary>
	private void notify_req(string tit, string mes, bool lok = false)
	{

		notify_tit[notify_req_idx] = tit;
		notify_mes[notify_req_idx] = mes;
		notify_lok[notify_req_idx] = lok;

	
		notify_req_cnt++;
		notify_req_idx++;
		if (notify_req_idx >= 10)
		{
			notify_req_idx = 0;
		}
	}
	
	/// <summary>
	/// Phases: 0 idle, 1 load the next banner, 2 slide in, 3 hold, 4 slide out. Phases 0 to 2 share
	/// one block: an idle call with pending requests, or phase 1, loads the next slot and then
	/// moves it 20 pixels in the same call.
	/// </summary>
	private void notify_ctrl()
	{
		gameSystem.GameLib app = gameLibWork;

		switch (notify_pha)
		{
			case 0:		// 停止
			case 1:		// リクエスト時初期化
			case 2:		// 登場
				do
				{
					// Idle with nothing queued leaves the method without drawing, since the
					// drawing below needs notify_pha != 0.
					if (notify_pha == 0 && notify_req_cnt == 0)
					{
						break;
					}
					if (notify_pha != 2)
					{
						// Texture slot 13 holds the icon sprite. It is loaded on demand here and
						// freed in phase 4 once the queue is empty.
						if (shared_data.sys_tex_font[13] == -1)
						{
							image_set_tbl(13);
						}
						notify_draw_tit = notify_tit[notify_draw_idx];
						notify_draw_mes = notify_mes[notify_draw_idx];
						notify_pause = notify_lok[notify_draw_idx];
						notify_draw_idx++;
						if (notify_draw_idx >= 10)
						{
							notify_draw_idx = 0;
						}
						// Width is the wider of title and message, each measured in its own font;
						// the font is then set back to 30.
						setFont(0, 28);
						int w1 = get_str_width(notify_draw_tit);
						setFont(0, 24);
						int w2 = get_str_width(notify_draw_mes);
						setFont(0, 30);
						if (w2 < w1)
						{
							w2 = w1;
						}
						// The banner width is the larger text width plus 32. For example, a title
						// of 200 and a message of 300 give notify_w = 332.
						notify_w = w2 + 32;
						notify_th = 46;
						notify_mh = 34;
						notify_h = notify_th + notify_mh;

						n_icon_w = 80;
						// Centers icon plus banner on a 960-wide screen. With notify_w 332 the
						// total is 412, so n_icon_x = (960 - 412) / 2 = 274 and notify_x = 354.
						n_icon_x = (960 - (n_icon_w + notify_w)) / 2;
						notify_x = n_icon_x + n_icon_w;

						// Starts fully above the screen at -80 (46 + 34) and moves down 20 per
						// call. It reaches the stop at y 20 after 5 calls and then enters phase 3.
						notify_y = -notify_h;
						notify_dy = 0 + 20;
						notify_spd = 20;
						// Phase 3 counts this down once per call before the banner may leave.
						notify_wait = 50;
						notify_pha = 2;
					}

					notify_y += notify_spd;
					if (notify_y >= notify_dy)
					{
						notify_y = notify_dy;
						notify_pha = 3;
					}
				} while(false);
				break;
			case 3:		// 表示中.
				do
				{
					if (notify_wait > 0)
					{
						notify_wait--;
					}
					else
					{
						// A banner queued with lok true stays in phase 3 after its wait runs out,
						// as long as touch_pos_x[0] is -1.
						if (notify_pause && touch_pos_x[0] == -1)
						{
							break;
						}
						notify_wait = 0;
						// If more banners are pending, phase 1 swaps in the next text right where
						// it stands, with no slide out and in. Only the last banner slides out.
						notify_req_cnt--;
						if (notify_req_cnt > 0)
						{
							notify_pha = 1;
						}
						else
						{
							notify_pha = 4;
						}
					}
				} while (false);
				break;
			case 4:		// 退場中.
				// Slides up 20 per call. At -notify_h it goes idle, and it frees the icon texture
				// only if no request arrived in the meantime.
				notify_y -= notify_spd;
				if (notify_y <= -notify_h)
				{
					notify_y = -notify_h;
					notify_pha = 0;
					if (notify_req_cnt == 0 && shared_data.sys_tex_font[13] != -1)
					{
						deleteTexture2(shared_data.sys_tex_font[13]);		// 削除
						shared_data.sys_tex_font[13] = -1;
					}
				}
				break;
			default:
				break;
		}
		// Every phase other than idle draws. The gray title band is 46 high and the lighter
		// message band 34 high, beside an 80-wide icon block, and one outline covers icon and
		// banner together.
		if (notify_pha != 0)
		{
			// 背景1
			__setColor(app, 0xc0c0c0);
			_fillRect(
					notify_x,
					notify_y,
					notify_w,
					notify_th
			);
			// 背景2
			__setColor(app, 0xf0f0f0);
			_fillRect(
				notify_x,
				notify_y + notify_th,
				notify_w,
				notify_mh
			);

			// 背景アイコン.
			__setColor(app, 0xb1cc3a);
			_fillRect(
				n_icon_x,
				notify_y,
				n_icon_w,
				notify_h
			);
			__setColor(app, 0x606060);
			_drawRect(
				n_icon_x,
				notify_y,
				n_icon_w + notify_w,
				notify_h
			);
			
			__setColor(app, 0x000000);
			setFont(0, 28);
			// The title is centered across the banner, (46 - 30) / 2 = 8 pixels below the top. The
			// message sits (34 - 20) / 2 = 7 pixels into its band.
			drawStringCenter(
				notify_draw_tit,
				notify_x + notify_w / 2,
				notify_y + (notify_th - 30) / 2
			);
			
			setFont(0, 24);
			drawStringCenter(
				notify_draw_mes,
				notify_x + notify_w / 2,
				notify_y + notify_th + (notify_mh - 20) / 2
			);
			// Font 30 is restored after drawing, as it is after measuring.
			setFont(0, 30);

			// Centers the 64-pixel icon in the 80-by-80 block: 8 pixels in from the left and 8
			// from the top.
			SprReq(
				shared_data.sys_tex_font[13],
				n_icon_x + (n_icon_w - 64) / 2,
				notify_y + (notify_h - 64) / 2,
				-1,
				-1,
				-1,
				-1,
				0,
				0,
				100,
				100,
				0,
				-1,
				0
			);


		}
		
	}

	/** ゲームセンターデータ保存.
	 *
	 * @return	-1		セーブ失敗
	 */
	private int game_center_data_save()
	{
		System.IO.FileStream fs0 = null;
		byte[] bWork;
		int ret, retry, size;
		string file_name;
		// The layout is 8 bytes of game_center_save, then 8 bytes of game_center_save_trans.
		// The buffer therefore holds 16 bytes, and both arrays at least 8.
		bWork = new byte[16];
		size = 16;
		file_name = "gc_save";

		System.Buffer.BlockCopy(game_center_save, 0, bWork, 0, 8);					// データ全体をコピー

		System.Buffer.BlockCopy(game_center_save_trans, 0, bWork, 8, 8);					// データ全体をコピー

		// Up to 5 attempts. ret is reset each time and set to 1 when open, write, close or dispose
		// throws, so only a clean attempt leaves through break.
		for (retry = 0; retry < 5; retry++)
		{
			ret = 0;
			try
			{
				fs0 = new FileStream(mem_path + file_name, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				fs0.Write(bWork, 0, size);
			}
			catch(System.Exception ex)
			{
				ret = 1;
			}
			finally
			{
				try
				{
					if (fs0 != null)
					{
						fs0.Close();
						fs0.Dispose();
					}
				}
				catch(System.Exception ex)
				{
					ret = 1;
				}
			}
			if (ret == 0)
			{
				break;
			}
		}
		// retry reaches 5 only if every attempt failed, because success breaks out earlier. The
		// caller then gets -1, otherwise 16.
		if (retry >= 5)
		{
			return -1;
		}

		return size;
	}

	/** ゲームセンターデータロード.
	 *
	 * @return	-1		リード失敗
	 */
	private int game_center_data_load()
	{
		System.IO.FileStream fs0 = null;
		byte[] bWork = null;
		int ret, retry, size, read_size, read_now, read_len;
		string file_name;
		file_name = "gc_save";
		size = 16;

		for (retry = 0; retry < 5; retry++)
		{
			ret = 0;
			try
			{
				
				// FileMode.Open throws when the file does not exist, which counts as a failed
				// attempt, so a missing file ends in -1 after 5 tries.
				fs0 = new FileStream(mem_path + file_name, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				read_size = (int)fs0.Length;
				if (bWork != null)
				{
					bWork = null;
				}
				bWork = new byte[read_size];
				
				read_now = 0;
				// Read may return fewer bytes than asked, so this loops until the whole file
				// length has been read into bWork.
				while (read_size > 0)
				{
					read_len = fs0.Read(bWork, read_now, read_size);
					read_now += read_len;
					read_size -= read_len;
				}
			}
			catch(System.Exception ex)
			{
				ret = 1;
			}
			finally
			{
				if (fs0 != null)
				{
					fs0.Close();
					fs0.Dispose();
				}
			}
			if (ret == 0)
			{
					break;
			}
		}
		if (retry >= 5)
		{
			return -1;
		}
		if (bWork.Length < 16)
		{
			return -1;
		}
		// A file shorter than the 16 bytes the copies below take was refused above, so this
		// returns 16.
		if (size > bWork.Length)
		{
			size = bWork.Length;
		}

		// The first 8 bytes go to game_center_save and the next 8 to game_center_save_trans,
		// mirroring game_center_data_save. Bytes past 16 are ignored.
		System.Buffer.BlockCopy(bWork, 0, game_center_save, 0, 8);					// データ全体をコピー
		System.Buffer.BlockCopy(bWork, 8, game_center_save_trans, 0, 8);					// データ全体をコピー
		return size;
	}

	private void gms_sign_in_btn_ctrl_init()
	{
		gms_sign_in_btn_ctrl_wait = 0;
		gms_sign_in_btn_ctrl_draw = 0;
		gms_sign_in_btn_ctrl_mode = 0;
	}

	/// <summary>
	/// Mode 0 hides the button. Any other mode shows it and stores mode - 1 in
	/// gms_sign_in_btn_ctrl_mode.
	/// </summary>
	private void gms_sign_in_btn_ctrl_draw_req(int mode)
	{
		if (mode == 0)
		{
			gms_sign_in_btn_ctrl_draw = 0;
			gms_sign_in_btn_ctrl_mode = 0;
		}
		else
		{
			gms_sign_in_btn_ctrl_draw = 1;
			gms_sign_in_btn_ctrl_mode = mode - 1;
		}
	}

	/// <summary>
	/// Bit 1 of mode registers the key area and handles a press, and bit 2 draws. The button is 246
	/// by 84 at bx = 960 - 246 - 23 + 95 = 786, by = 5.
	/// </summary>
	private void gms_sign_in_btn_ctrl(gameSystem.GameLib app, int mode) {
		int dir = KEY_DIR_30;
		int bx;
		int by;
		int bw = 246;
		int bh = 84;
		bx = 960 - bw - 23 + 95;
		by = 5;
		if ((mode & 1) != 0)
		{
			sys_key_req(dir, bx, by, bw, bh, 1, 1);
		}
		long dir_bit = 1L << dir;

		int x;
		int y;
		
		if ((mode & 2) != 0)
		{
			// Which sprite appears depends only on gc_isGameCenterAvailable: sys_tex_font entry
			// 0x00b when it is false, 0x00e when it is true.
			if (!gc_isGameCenterAvailable())
			{
				x = 8;
				y = 1;
				SprReq(
					shared_data.sys_tex_font[0x00b],
					bx + x,
					by + y,
					-1,
					-1,
					-1,
					-1,
					0,
					0,
					100,
					100,
					0,
					-1,
					0
				);
			}
			else
			{

				x = 8;
				y = 1;
				SprReq(
					shared_data.sys_tex_font[0x00e],
					bx + x,
					by + y,
					-1,
					-1,
					-1,
					-1,
					0,
					0,
					100,
					100,
					0,
					-1,
					0
				);
			}
		}
		
		
		if ((mode & 1) != 0)
		{
			// After a press the wait is set to 4, so the next 4 input calls decrement it and
			// ignore presses. gc_achivement_ctrl also stays inactive while it is nonzero.
			if (gms_sign_in_btn_ctrl_wait == 0)
			{
				if ((app.joyTrg & dir_bit) != 0)
				{
					snd_req_sub(app, 24, 1);
					if (!gc_isGameCenterAvailable())
					{
						gc_SignIn();
						
						// sys_save[50] keeps the chosen sign-in state and is saved at
						// once below.
						app.sys_save[50] = 1;
					}
		    		else
		    		{
						gc_SignOut();
						app.sys_save[50] = 0;
					}
					gms_sign_in_btn_ctrl_wait = 4;
					// sys_save[50] now holds the chosen sign-in state, and data_idx_save writes it
					// out at once.
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
			}
			else
			{
				gms_sign_in_btn_ctrl_wait--;
			}
		}
	}

	/// <summary>
	/// The achievement button, 110 by 84 at the top-left corner, takes input only when available
	/// and when the sign-in wait is 0. A press sets game_center_access_mode 2 and
	/// game_center_access 1.
	/// </summary>
	private void gc_achivement_ctrl(gameSystem.GameLib app, int mode) {
		int dir = KEY_DIR_29;
		int bx;
		int by;
		int bw = 110;
		int bh = 84;
		bx = 0;
		by = 0;
		if ((mode & 1) != 0 && gc_isGameCenterAvailable() && gms_sign_in_btn_ctrl_wait == 0)
		{
			sys_key_req(dir, bx, by, bw, bh, 1, 1);
			long dir_bit = 1L << dir;
			
			if ((app.joyTrg & dir_bit) != 0)
			{
				snd_req_sub(app, 24, 1);
				game_center_access_mode = 2;
				game_center_access = 1;
			}
		}
		
		if ((mode & 2) != 0 && gc_isGameCenterAvailable()) {
			// Centers the sprite in the button area: (110 - 90) / 2 = 10 and (84 - 64) / 2 = 10.
			SprReq(
				shared_data.sys_tex_font[0x00c],
				bx + (bw - 90) / 2,
				by + (bh - 64) / 2,
				-1,
				-1,
				-1,
				-1,
				0,
				0,
				100,
				100,
				0,
				-1,
				0
			);
			
		}
	}
	
	private void gpg_key_init(gameSystem.GameLib app) {
		
		gms_sign_in_btn_ctrl_init();
	}
	
	/// <summary>
	/// The sign-in button runs first. A press there sets the wait to 4, so the achievement button
	/// ignores input in the same call.
	/// </summary>
	private void gpg_key_ctrl(gameSystem.GameLib app)
	{
		
		gms_sign_in_btn_ctrl(app, 1);
		
		gc_achivement_ctrl(app, 1);
	}

	private void gpg_key_draw(gameSystem.GameLib app) {
		
		gms_sign_in_btn_ctrl(app, 2);
		
		gc_achivement_ctrl(app, 2);
	}

	private void gcm_start() {
		Binding.gcm_start();
	}

	private void gcm_add() {
		Binding.gcm_add();
	}
	private void gcm_delete()
	{
		Binding.gcm_delete();
	}
	
	/// <summary>
	/// sys_save[81] decides whether gcm_add or gcm_delete runs. gcm_alarm checks the same entry.
	/// </summary>
	private void gcm_setting(gameSystem.GameLib app) {
		if (app.sys_save[81] != 0) {
			gcm_add();
		} else {
			gcm_delete();
		}
	}
	
	private void gcm_alarm(gameSystem.GameLib app) {
		if (app.sys_save[81] != 0) {
			Binding.gcm_alarm();
		}
	}
	
	/// <summary>
	/// Walks layers 1 to 7. Slot 0 is left null by g2d_init, and null slots are skipped.
	/// </summary>
	public void g2d_camera_enable() {
		int i = 1;
		while (true) {
			if (i >= 8) {
				break;
			}
			if (gcam_tbl[i] != null) {
				gcam_tbl[i].GetComponent<Camera>().enabled = true;
			}
			i++;
		}
	}

	public void g2d_camera_disable() {
		int i = 1;
	
		for (i = 1; i < 8; i++) {
			if (gcam_tbl[i] != null) {
				gcam_tbl[i].GetComponent<Camera>().enabled = false;
			}
		}
	}

	// 角度のリセット
	public void ResetVortex() {
		UnityStandardAssets.ImageEffects.Vortex vortexScript = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
		vortexScript.angle = 0f;
		vortexScript.enabled = false;
	}

	public T GetCamera<T> () {
		// Always reads from layer 1, the camera g2d_init finds in the scene.
		return gcam_tbl[1].GetComponent<T>();
	}


	// カメラの初期化
	private void g2d_init(int w, int h)
	{
		// The main camera renders no layers. Each layer camera renders only its own layer, through
		// the mask set in g2d_camera_init.
		camera.cullingMask = 0;
		gcam_tbl[0] = null;
		for (int i = 1; i < 8; i++) {
			if (i == 1) {
				// Layer 1 uses the existing scene object "camera 1" and clears to solid black.
				// Layers 2 to 7 are created here and clear only depth, so they draw over the
				// layers below.
				gcam_tbl[i] = GameObject.Find("camera 1");
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
				gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f);
			} else {
				gcam_tbl[i] = new GameObject();
				gcam_tbl[i].name = "camera " + i;
				gcam_tbl[i].AddComponent<Camera>();
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}
			// Each layer gets one mesh object with a fresh Mesh and no shadows.
			gobj2d_tbl[i] = new GameObject();
			gobj2d_tbl[i].name = "mesh " + i;
			gobj2d_tbl[i].AddComponent<MeshFilter>();
			gobj2d_tbl[i].AddComponent<MeshRenderer>();
			MeshRenderer meshrender = gobj2d_tbl[i].GetComponent<MeshRenderer>();
			meshrender.receiveShadows = false;
			meshrender.castShadows = false;
			MeshFilter meshfilter = gobj2d_tbl[i].GetComponent<MeshFilter>();
			meshfilter.mesh = new Mesh();
			layer_zoom[i] = 1.0f;
		}

		mtl_dict = new Dictionary<long, int>();
		mtl_idx = 0;
		// 事前に頂点配列を作っておく。
		for (int i = 0; i < 5000; i++) {
			req_vert[i] = new Vector3[4];
			req_uv[i] = new Vector2[4];
			req_col[i] = new Color[4];
		}
		pofs = 0;
		draw_pofs = 0;
		tex_font_init();
		// save_clip gets 10 entries of 4 ints each, the saved clip rectangles indexed by
		// save_clip_idx.
		for (int i = 0; i < 10; i++) {
			save_clip[i] = new int[4];
		}
		disp_width = w;
		disp_height = h;


		// The first clip covers the whole screen, shifted by the screen offsets.
		setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
		save_clip_idx = 0;
		clip_enable_flg = true;
	}


	/** カメラの指定.
	 */
	private void g2d_camera_init(float zoom) {
		// view_scale is the smaller of the two ratios, so the display fits with bars. For example,
		// a 1920x1080 camera and a 960x640 display give sx 2 and sy 1.6875, so the view is
		// 1620x1080 at vx 150, vy 0.
		float sx = (float)camera.pixelWidth / (float)disp_width;
		float sy = (float)camera.pixelHeight / (float)disp_height;
		float vx, vy, vw, vh;
		bool zoom_set_only = true;
		gcam.GetComponent<Camera>().depth = (float)cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
		if (sx < sy) {
			view_scale = sx;
		} else {
			view_scale = sy;
		}
		vw = disp_width * view_scale;
		vh = disp_height * view_scale;
		vx = (camera.pixelWidth - vw) / 2;
		vy = (camera.pixelHeight - vh) / 2;
		if (zoom_set_only) {
			gcam.GetComponent<Camera>().rect = new Rect(vx / camera.pixelWidth, vy / camera.pixelHeight, vw / camera.pixelWidth, vh / camera.pixelHeight);
			// The orthographic size is half the display height divided by zoom. A 640-high display
			// at zoom 2 gives 160.
			gcam.GetComponent<Camera>().orthographicSize = disp_height / 2 / zoom;
		}
		view_x = vx;
		view_y = vy;
		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().near = 0.3f;
		gcam.GetComponent<Camera>().far = 5000 + 1;
		// The camera sits at z 5000 over the display center plus half a pixel, and far = 5001
		// reaches z 0.
		gcam.GetComponent<Camera>().transform.position = new Vector3(disp_width / 2 + 0.5f, disp_height / 2 + 0.5f, 5000.0f);
		if (screen_rotate == 0)
		{
			// Quaternion (1,0,0,0) turns 180 degrees about X, so the camera looks toward -z and y
			// grows downward on screen. (0,1,0,0) turns about Y and keeps y pointing up.
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1, 0, 0, 0);													// 縦画面モードはこう
		}
		else
		{
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0, 1, 0, 0);													// 横画面モードはこう
		}
	}

	/** カメラの指定.ビューポートとカメラ中心を指定
	 */
	private void g2d_camera_init(float zoom, float x, float y, float w, float h,  float w2, float h2, float cx, float cy) {
		// Unlike the overload above, x, y, w and h here are a pixel viewport, h2 alone sets the
		// orthographic size, and (cx, cy) is the camera center. The rotation is always the X flip.
		bool active =  true;
		gcam.GetComponent<Camera>().depth = (float)cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
		if(active) {
			gcam.GetComponent<Camera>().rect = new Rect(x/camera.pixelWidth,y/camera.pixelHeight, w/camera.pixelWidth, h/camera.pixelHeight);
			gcam.GetComponent<Camera>().orthographicSize = h2 / 2f / zoom; 
		}
	    gcam.GetComponent<Camera>().orthographic = true;
	    gcam.GetComponent<Camera>().near = 0.3f;
	    gcam.GetComponent<Camera>().far = 5000+1;
		gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f, cy + 0.5f, 5000.0f);
 		gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1, 0, 0, 0);					// 縦画面モードはこう
	}

	/*
	* 2Dリクエスト初期化.
	*
	 */
	public void req_init()
	{
		// Deactivates every layer camera and mesh, so only layers that g2d_req_init turns on again
		// get drawn.
		for (int i = 1; i < 8; i++) {
			gcam_tbl[i].SetActiveRecursively(false);
			gobj2d_tbl[i].SetActiveRecursively(false);
		}

		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer = 1;

		// A game_end_flg of 4 is reset to 0 here.
		if (gameLibWork.game_end_flg == 4) {
			gameLibWork.game_end_flg = 0;
		}
	}

	/** 2Dリクエスト初期化.
	*
	 */
	public void g2d_req_init(float zoom)
	{
		// Uses the current cam_layer. gcam and gobj2d stay pointed at it for later drawing.
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		g2d_camera_init(zoom);

		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	/** 2Dリクエスト初期化.ビューポートとカメラ中心を指定
	*
	 */
	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		// Turns a top-down y on the 640-high screen into the bottom-up y that Rect uses. For
		// example, y 100 and h 200 give 340. view_x, view_y and view_scale come from the
		// single-argument g2d_camera_init, so that must have run first.
		y = 640 - (y + h);
		g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, w, h, cx, cy);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	/// <summary>
	/// Returns 1 only on an exact match with one of the two instance names, and 0 otherwise,
	/// including for null.
	/// </summary>
	public int KasanMaterialChk(string mat_name)
	{
		int i, max;
		int ret = 0;

		string[] Name = new string[]{
								"mon08_2 (Instance)",
								"mon08_g_2 (Instance)",
							};
		max = Name.Length;
		for (i = 0; i < max; i++)
		{
			if (Name[i] == mat_name)
			{
				ret = 1;
			}
		}
		return ret;
	}

	/** マテリアルの読み込み.
	 *
	 */
	public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx) {
			// Builds the shader name from the indices. For example, zwrite 1, dblend 2, bind 1 and
			// combine 3 give "db2bi1co3". A zwrite of 0 adds a leading "zw0".
			string name = string.Empty;
			Material ret = null;

			
			if (zwrite_idx == 0) {
				name += "zw" + zwrite_idx;
			}
			name += "db" + dblend_idx;
			name += "bi" + bind_idx;
			if (bind_idx == 1) {
				name += "co" + combine_idx;
			}
			
			try {
				// Returns null unless cull_idx is 1 and light_idx is 0. An exception while
				// creating the material also leaves null.
				if (cull_idx == 1 && light_idx == 0) {
					ret = new Material(Shader.Find(name));
				}
			} catch (Exception e) {
			}
			return ret;
	}

	/** マテリアルの作成.
	 * textureデータをセットしたマテリアル
	 */
	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
	{
		Material ret;
		int idx;
		long dict_idx;

		// Packs one decimal digit per field, then three digits for tno. For example, properties 1,
		// zwrite 1, dblend 2, cull 1, bind 1, combine 0, light 0 and tno 5 give 11211005. Keys
		// stay distinct only while each field is 0 to 9 and tno is below 1000.
		dict_idx = (long)(properties_idx) +
					zwrite_idx * 10 +
					dblend_idx * 100 +
					cull_idx * 1000 +
					bind_idx * 10000 +
					combine_idx * 100000 + 
					light_idx * 1000000;

		dict_idx *= 1000;
		dict_idx += (long)(tno);

		idx = -1;
		// Reset drops the cached entry and remembers its slot, so the branch below reloads into
		// that same slot and mtl_idx does not advance.
		if (reset_mode != 0) {
			if (mtl_dict.ContainsKey(dict_idx))
			{
				idx = mtl_dict[dict_idx];
				mtl_tbl[idx] = null;
				mtl_dict.Remove(dict_idx);
			}
		}
		
		// Three cases: a cached key reuses its material, a new key takes slot mtl_idx, and a reset
		// key refills its old slot.
		if (mtl_dict.ContainsKey(dict_idx))
		{
			int caluc_idx = mtl_dict[dict_idx];
			ret = mtl_tbl[caluc_idx];
		} else if (idx == -1) {
			mtl_dict.Add(dict_idx, mtl_idx);
			ret = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
			mtl_idx++;
		} else {
			mtl_dict.Add(dict_idx, idx);
			ret = mtl_tbl[idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
		}
		// The texture tex_tbl[tno] is assigned on every call with bind 1, including cache hits.
		if (bind_idx == 1) {
			ret.mainTexture = tex_tbl[tno];
		}
		return ret;
	}

	/** 不要なオブジェクトを削除.
	*
	 */
	public void deleteGameObjectRec(int no) {
		// Only flags the slot; nothing is destroyed here.
		if (GSYS.cobj_data_obj[no] != null) {
			cobj_data_del_flg[no] = true;
		}
	}

	/** 不要なテクスチャを削除.
	*
	 */
	public void deleteTexRec(int no) {
		// Only flags the texture, and only when no is not negative and the slot holds a texture.
		if (no >= 0 && tex_tbl[no] != null) {
			cobj_tex_del_flg[no] = true;
		}
	}

	/** 不要なマテリアルを削除.
	*
	 */
	private void deleteMaterial() {
		// Drops all 500 material references.
		for (int i = 0; i < 500; i++) {
			if (mtl_tbl[i] != null) {
				mtl_tbl[i] = null;
			}
		}
	}
}
