/*
 * Runs gacha draws for the partial gameSystem class and holds the tables they read, along with
 * charge-point bookkeeping, the review-page jump and the map's foreground object pool. gatya_play
 * calls gatya_item_generate, which rolls a rarity from weight rows, fills app.generate_data with
 * an item and its bonuses or with seed items, and returns the rarity. gatya_play then grants the
 * result, charges points or a ticket, saves, and pushes the point total out through
 * kakin_point_update. map_top_obj_init clears the 400-slot object pool and calls map_top_obj_chk,
 * which turns objects on from the player's stop area and top_obj_make_area_tbl.
 */
using Binding = Glb.Binding;
using System;
using System.Collections.Concurrent;
using UnityEngine;
using Gatya;
//==============================================================================
//	ゲームシステム
//==============================================================================
public partial class gameSystem{
	//----------------------------------------------------------
	private short[][]	top_obj_make_area_tbl	= 
	{
		//		  | | | |出る|一|エ|花|煙|落|八|島|宙|先|
		//		左 左右 |数 |日 |フ |火 |  |葉 |吹 |リ |  |
		new short[]{ 0, 8, },
		new short[]{ 1, },
		new short[]{ 21, },
		new short[]{ 3, },
		new short[]{ 4, },
		new short[]{ 5, },
		new short[]{ 0, },
		new short[]{ 21, },
        new short[]{ 0, },	// マップ 9 (開始マップ): gameSystem_run_scr.cs が [0] を読むので空にできない
        new short[]{ 20, },
        new short[]{ 50, },
        new short[]{ 30, },
        new short[]{ 41, },
        new short[]{ 10, 42, },
        new short[]{ 61, },
    };
    //----------------------------------------------------------
    private short[]    gatya_price_tbl = { 2000, 10000, 2000, 10000 };	// ガチャ金額
    /// <summary>
    /// Entry 0 becomes item_chk_cnt for item 344 on a mode 1 consecutive draw, entry 1 is negated
    /// and charged on the other consecutive weapon draws, and entry 2 on the consecutive seed draw.
    /// Single draws read gatya_price_tbl above it instead: index selOpt for weapons and index 3 for
    /// seeds, so selOpt 1 charges 10000.
    /// </summary>
    private short[]    gatya_10_price_tbl = { 500, 200, 20000 };		// ガチャ10連金額

    /// <summary>
    /// Block 0 holds the weapon rarity weights and block 3 the seed rarity weights, both indexed by
    /// rank. Block 1 holds the bonus category weights and block 2 the bonus level weights. Every
    /// row sums to 100 and is walked by subtracting each weight from a roll until the roll falls
    /// below one. With a roll of 80 on block 0: 80-46=34, 34-30=4, and 4&lt;15 stops at rarity 2.
    /// Block 3 has only four rows, so a seed draw's rank must be below 4.
    /// </summary>
    private short[][][] gatya_rare_tbl = {		// ガチャレア基準値
		new short[][] {				// 武器ガチャ
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
		},
		new short[][] {				// オマケ付加優先順
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
		},
		new short[][] {				// オマケ付加値レア枠
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
			new short[] { 45, 30, 11, 10, 4,},
		},
		new short[][] {				// 種ガチャ
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
			new short[] { 46, 30, 15,  7,  2,},
		},
	};
	/// <summary>
	/// Indexed by rank and by the rarity that gatya_item_generate rolls. The result goes into
	/// wep_data[1]. Values double with each rarity step, so rank 1 at rarity 2 gives 40. Only three
	/// rank rows exist, so a weapon draw's rank must be 0, 1 or 2.
	/// </summary>
	private short[][]	 gatya_atk_tbl = {		// ガチャ武器攻撃値 [rank][レア度]
		new short[] { 5, 10, 20, 40, 80, }, new short[] { 10, 20, 40, 80, 160, }, new short[] { 20, 40, 80, 160, 320, },
	};
	/// <summary>
	/// Read as [rank][category] with category 0..4 (the five weights of gatya_rare_tbl[1][rank]), so
	/// rank must be below 3. Only the first 20 ids of a list are copied into the working table.
	/// </summary>
	private short[][][]	gatya_op_tbl = {			// ガチャオマケ値
		new short[][] {									// リンクスキル
			new short[] { 14, 11, 16, 15, 10, 12, 13, 17, },
			new short[] { 14, 16, 17, 11, 13,  },
			new short[] { 15, 17, 11, 13,  },
			new short[] { 11, 17,  },
			new short[] { 11, 17,  },
		},
		new short[][] {									// 武器特殊能力
			new short[] { 20, 22, 23, 24, 25, 27, 26, 28, 29, 21, 30, 32, 36, 37, 82, 83, 84, 85, },
			new short[] { 20, 23, 27, 30, 32, 36, 83, 84, 85,  },
			new short[] { 22, 25, 26, 29, 21, 37, 82,  },
			new short[] { 24, 28, },
			new short[] { 24, 28, },
		},
		new short[][] {									// リンクスキル
			new short[] { 6, 7, 2, 3, 9, 4, 5, 33, 31, 8, 43, 34, 35, },
			new short[] { 6, 7, 2, 3, 33, 8, 34, 35,  },
			new short[] { 9, 31, 43, },
			new short[] { 4, 5,  },
			new short[] { 4, 5,  },
		},
	};
	/// <summary>
	/// Indexed by rank in the bonus loop of gatya_item_generate. The omake buffer there holds four
	/// pairs, so these counts must stay at 4 or below.
	/// </summary>
	private short[]		gatya_op_num_tbl = { 3, 2, 2, 1, 0, };	// ガチャオマケ付加限界数

	/// <summary>
	/// Indexed by rank and by the level slot that the block 2 weights of gatya_rare_tbl pick. With
	/// a roll of 50 at rank 1: 50-45=5, and 5&lt;30 picks slot 1, which is level 7. Bonus ids 11,
	/// 20 and 21 then divide that by 4 with a floor of 1, so 7 becomes 1 and 41 becomes 10.
	/// </summary>
	private short[][]	gatya_op_lv_tbl = {			// オマケ値
		new short[]{     1,     2,     3,     4,     5,},
		new short[]{     6,     7,     9,    11,    16,},
		new short[]{    21,    31,    41,    51,    61,},
		new short[]{    71,    81,    91,   101,   111,},
		new short[]{   131,   151,   171,   191,   201,},
	};

	// [rank][wep_type][rarity]: item numbers as gatya_play reads them (100..179 weapon, 180 and up armour);
	// a list for each of the five rarity weights of gatya_rare_tbl[0]: rarity 0..4 gives weapon 100..104.
	private short[][][][] gatya_item_tbl = {	// ガチャアイテム
		new short[][][] {								// 出現
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
		},
		new short[][][] {								// 一例
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
		},
		new short[][][] {								// エフ
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
		},
		new short[][][] {								// 火
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
		},
		new short[][][] {								// 花
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
			new short[][] { new short[]{100,}, new short[]{101,}, new short[]{102,}, new short[]{103,}, new short[]{104,}, },
		},
		new short[][][] {								// 煙
			new short[][] { new short[]{10100,}, new short[]{10101,}, new short[]{10102,}, new short[]{10103,}, },
			new short[][] { new short[]{10104,}, new short[]{10105,}, new short[]{10106,}, new short[]{10107,}, },
			new short[][] { new short[]{10108,}, new short[]{10109,}, new short[]{10110,}, new short[]{10111,}, },
			new short[][] { new short[]{10112,}, new short[]{10113,}, new short[]{10114,}, new short[]{10115,}, },
			new short[][] { new short[]{10116,}, new short[]{10117,}, new short[]{10118,}, new short[]{10119,}, },
		},
		new short[][][] {								// 落
			new short[][] { new short[]{10120,}, new short[]{10121,}, new short[]{10122,}, new short[]{10123,}, },
			new short[][] { new short[]{10124,}, new short[]{10125,}, new short[]{10126,}, new short[]{10127,}, },
			new short[][] { new short[]{10128,}, new short[]{10129,}, new short[]{10130,}, new short[]{10131,}, },
			new short[][] { new short[]{10132,}, new short[]{10133,}, new short[]{10134,}, new short[]{10135,}, },
			new short[][] { new short[]{10136,}, new short[]{10137,}, new short[]{10138,}, new short[]{10139,}, },
		},
		new short[][][] {								// 八
			new short[][] { new short[]{10140,}, new short[]{10141,}, new short[]{10142,}, new short[]{10143,}, },
			new short[][] { new short[]{10144,}, new short[]{10145,}, new short[]{10146,}, new short[]{10147,}, },
			new short[][] { new short[]{10148,}, new short[]{10149,}, new short[]{10150,}, new short[]{10151,}, },
			new short[][] { new short[]{10152,}, new short[]{10153,}, new short[]{10154,}, new short[]{10155,}, },
			new short[][] { new short[]{10156,}, new short[]{10157,}, new short[]{10158,}, new short[]{10159,}, },
		},
		new short[][][] {								// 島
			new short[][] { new short[]{10160,}, new short[]{10161,}, new short[]{10162,}, new short[]{10163,}, },
			new short[][] { new short[]{10164,}, new short[]{10165,}, new short[]{10166,}, new short[]{10167,}, },
			new short[][] { new short[]{10168,}, new short[]{10169,}, new short[]{10170,}, new short[]{10171,}, },
			new short[][] { new short[]{10172,}, new short[]{10173,}, new short[]{10174,}, new short[]{10175,}, },
			new short[][] { new short[]{10176,}, new short[]{10177,}, new short[]{10178,}, new short[]{10179,}, },
		},
	};
	/// <summary>
	/// Indexed by rank, then by rarity (0..4), then by variant. Each variant is a flat list that is
	/// copied as-is into wep_data from index 2 on. gatya_play reads it as item-number and count
	/// pairs, and the item count in wep_data[0] is the list length divided by 2 with integer
	/// division, so a 9-long list reports 4. The longest list has 9 values, so wep_data needs at
	/// least 11 slots.
	/// </summary>
	private short[][][][] gatya_seed_item_tbl = {	// ガチャ種アイテム
		new short[][][] {								// 出現
			new short[][] { new short[]{ 0,}, new short[]{ 15,}, new short[]{ 30,}, new short[]{ 47,}, },
			new short[][] { new short[]{ 0,}, new short[]{ 15,}, new short[]{ 30,}, new short[]{ 47,}, },
			new short[][] { new short[]{ 0,}, new short[]{ 15,}, new short[]{ 30,}, new short[]{ 47,}, },
			new short[][] { new short[]{ 0,}, new short[]{ 15,}, new short[]{ 30,}, new short[]{ 47,}, },
			new short[][] { new short[]{ 0,}, new short[]{ 15,}, new short[]{ 30,}, new short[]{ 47,}, },
		},
		new short[][][] {								// エフ
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
		},
		new short[][][] {								// 火
			new short[][] { new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, },
			new short[][] { new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, },
			new short[][] { new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, },
			new short[][] { new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, },
			new short[][] { new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, new short[]{17, 17, 17, 17, 17, 17, }, },
		},
		new short[][][] {								// 花
			new short[][] { new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, new short[]{ 3, 3, 3, 3, 3, }, },
		},
		new short[][][] {								// 落
			new short[][] { new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, },
			new short[][] { new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, },
			new short[][] { new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, },
			new short[][] { new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, },
			new short[][] { new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, 3, }, },
		},
		new short[][][] {								// 八
			new short[][] { new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, },
			new short[][] { new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, },
			new short[][] { new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, },
			new short[][] { new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, },
			new short[][] { new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, new short[]{33, 33, 33, 33, 33, 33, }, },
		},
		new short[][][] {								// 島
			new short[][] { new short[]{ 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
		},
		new short[][][] {								// 草
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, 2, 2, }, new short[]{ 5, 5, 5, 2, 2, 2, 2, 2, 2, }, },
		},
		new short[][][] {								// 山
			new short[][] { new short[]{ 3, 3, 3, 3, }, new short[]{ 3, 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, }, new short[]{ 3, 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, }, new short[]{ 3, 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, }, new short[]{ 3, 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, }, },
			new short[][] { new short[]{ 3, 3, 3, 3, }, new short[]{ 3, 3, 3, }, new short[]{ 3, 3, }, new short[]{ 3, }, },
		},
		new short[][][] {								// 森
			new short[][] { new short[]{ 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, }, new short[]{ 2, 2, 2, }, new short[]{ 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, }, new short[]{ 2, 2, 2, }, new short[]{ 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, }, new short[]{ 2, 2, 2, }, new short[]{ 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, }, new short[]{ 2, 2, 2, }, new short[]{ 2, 2, }, },
			new short[][] { new short[]{ 2, 2, 2, 2, 2, }, new short[]{ 2, 2, 2, 2, }, new short[]{ 2, 2, 2, }, new short[]{ 2, 2, }, },
		},
		new short[][][] {								// 毒
			new short[][] { new short[]{16, 16, 16, 16,}, new short[]{16, 16, 16,}, new short[]{16, 16,}, new short[]{16,}, },
			new short[][] { new short[]{16, 16, 16, 16,}, new short[]{16, 16, 16,}, new short[]{16, 16,}, new short[]{16,}, },
			new short[][] { new short[]{16, 16, 16, 16,}, new short[]{16, 16, 16,}, new short[]{16, 16,}, new short[]{16,}, },
			new short[][] { new short[]{16, 16, 16,}, new short[]{16, 16, 16,}, new short[]{16, 16,}, new short[]{16,}, },
			new short[][] { new short[]{16, 16, 16,}, new short[]{16, 16, 16,}, new short[]{16, 16,}, new short[]{16,}, },
		},
		new short[][][] {								// 石
			new short[][] { new short[]{ 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, }, new short[]{ 5, 5, 5, }, new short[]{ 5, 5, }, new short[]{ 5, }, },
		},
		new short[][][] {								// 氷
			new short[][] { new short[]{ 0, 0, 0, }, new short[]{ 0, 0, 0, }, new short[]{ 0, 0, }, new short[]{ 0, }, },
			new short[][] { new short[]{ 0, 0, 0, }, new short[]{ 0, 0, 0, }, new short[]{ 0, 0, }, new short[]{ 0, }, },
			new short[][] { new short[]{ 0, 0, 0, }, new short[]{ 0, 0, 0, }, new short[]{ 0, 0, }, new short[]{ 0, }, },
			new short[][] { new short[]{ 0, 0, 0, }, new short[]{ 0, 0, 0, }, new short[]{ 0, 0, }, new short[]{ 0, }, },
			new short[][] { new short[]{ 0, 0, 0, }, new short[]{ 0, 0, 0, }, new short[]{ 0, 0, }, new short[]{ 0, }, },
		},
		new short[][][] {								// 沼
			new short[][] { new short[]{ 5, 5, 5, 5, 5,}, new short[]{ 5, 5, 5, 5,}, new short[]{ 5, 5, 5,}, new short[]{ 5, 5,}, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5,}, new short[]{ 5, 5, 5, 5,}, new short[]{ 5, 5, 5,}, new short[]{ 5, 5,}, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5,}, new short[]{ 5, 5, 5, 5,}, new short[]{ 5, 5, 5,}, new short[]{ 5, 5,}, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5,}, new short[]{ 5, 5, 5, 5,}, new short[]{ 5, 5, 5,}, new short[]{ 5, 5,}, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5,}, new short[]{ 5, 5, 5, 5,}, new short[]{ 5, 5, 5,}, new short[]{ 5, 5,}, },
		},
		new short[][][] {								// 水
			new short[][] { new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, },
			new short[][] { new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, new short[]{ 5, 5, 5, 5, 5, 5, }, },
		},
	};


	//==========================================================
	//	レビューページ表示
	//==========================================================
	private void review_jump_set( GameLib app ){
        // Opens the store page for pack_name through Unity's Application.OpenURL. It then clears
        // the review_flg that kakin_menu_save_init sets for mode 0 and sets back_draw_cnt to 3.
        Application.OpenURL("market://details?id=" + pack_name);
        app.review_flg = 0;
        back_draw_cnt = 3;
        // Only when the jump did not come from the title screen.
        if (app.title_jump == 0)
        {
            app.scr_flg[185] = 1;	//	レビュー用
        }
        // The value must be written before data_idx_save runs so that the system save holds it.
        app.sys_save[32] = 1;	//	モード
        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);		//	システムセーブ書込み
        if (app.title_jump == 0)
        {
            // A pending value of 9 in scr_hensu[438] is replaced by 1 in scr_hensu[437] and 0 in
            // 438. Both are the same slots that kakin_menu_save_init stashes into keep_msg_game.
            if (app.scr_hensu[438] == 9)
            {
                app.scr_hensu[437] = 1;
                app.scr_hensu[438] = 0;
            }

            // Clears only bit 0x04000000 of cptDrw and leaves the other draw bits as they are.
            app.cptDrw &= ~0x04000000;
        }
    }
	//==========================================================
	//	課金メニュー表示初期化
	//==========================================================
    private void kakin_menu_save_init( GameLib app, short mode){
        // The current selections are copied out before the shop branch below resets selSys and
        // selGrp to 0. Doing this later would lose the values.
        app.selOpt = app.selSys;
        app.selUse = app.selGrp;
        app.selSubMnu = app.selAsk;
        // Mode 0 arms review_flg, which review_jump_set clears again. Any other mode goes into
        // kakin_jump_flg, and mode 3 also sets kakin_point_henkou.
        if (mode == 0)
            app.review_flg = 1;
        else
            app.kakin_jump_flg = mode;

        if (mode == 3)
            kakin_point_henkou = true;

        // With kakin_shop_flg at 0 the full menu state is rebuilt before menu_save_init. Otherwise
        // only menu_save_init runs and the flag is moved to 2.
        if (app.kakin_shop_flg == 0)
        {
            app.selMnu          = 7;
            app.selSys          = 0;
            app.not_flip_cnt    = 2;
            // The player's map position and facing are stored in scr_hensu 455, 456 and 1271, and
            // message state 437, 438 and 258 goes into keep_msg_game, so they outlive the menu.
            app.scr_hensu[455]  = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[456]  = app.gchr_object_y[app.plyIdx];
            app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
            app.keep_msg_game[0] = app.scr_hensu[437];
            app.keep_msg_game[1] = app.scr_hensu[438];
            app.keep_msg_game[2] = app.scr_hensu[258];
            app.mnuFlg          = 48 ;
            // The player count is narrowed to SByte, so player_num_get must return a value within
            // -128..127.
            app.player_max      = (SByte)player_num_get( app );
            app.map_name_pha    = 0;
            app.itemIdxSta      = 0;
            app.itemIdx         = 0;
            app.show_stat_sel   = 0;
            app.show_chr        = 0;
            app.selGrp          = 0;
            // Both cursor positions and the item-use selection start at -1, unlike the other
            // counters, which start at 0.
            app.selCurPos       = -1;
            app.selCurSubPos    = (-1);
            app.item_use_mode   = 0;
            app.use_item_num    = (-1);
            app.use_item_chr    = (-1);
            app.sub_cock_draw_cancel_flg = 0;
            // Runs after every field above is set, so menu_save_init sees the reset state.
            menu_save_init(app);
            app.sftKeyChg = 0;
        }
        else
        {
            menu_save_init(app);
            app.kakin_shop_flg = 2;
        }
    }
	//==========================================================
	//	課金ポイント設定
	//==========================================================
	private void kakin_point_set( GameLib app, int setPoint ){
		// Zero and negative amounts are ignored, so this entry point can only raise the point
		// total.
		if( setPoint > 0 ){
			kakin_point_add( app, setPoint );
        }
    }
	//==========================================================
	//	課金ポイント増加
	//==========================================================
	private void kakin_point_add( GameLib app, int addPoint){
		//	課金データ取得
		int k		= kakin_dat_get( app );
		// The total is capped at 99999 before storing. 99990 plus 50 stores 99999.
		k          += addPoint;
		if( k > 99999){
			k		= 99999;
        }
		// The value is stored first and then reread by kakin_point_update, so the capped total is
		// what reaches the binding.
		kakin_dat_set( app, k, 1 );
		kakin_point_update( app );
    }
	//==========================================================
	//	課金ポイント更新
	//==========================================================
	private void kakin_point_update( GameLib app ){
		//	課金データ取得
		int k   = kakin_dat_get( app );
        // Reports the stored total through Glb.Binding.user_priritec_point_update.
        Binding.user_priritec_point_update(k);
    }
	//==========================================================
	//	ガチャアイテム生成
	//==========================================================
    private int gatya_item_generate(GameLib app, int wep_type, int rank, short[] wep_data)
    {
        // Two paths share these locals. kakin_gatya_mode 0 builds a weapon with bonuses into
        // wep_data, and any other mode builds a seed item list. Both return the rolled rarity
        // index.
        int     i, j, k, n, ret;
        int     wdat;
        int     temp;
        short   idx, swap, dmg;
        // Up to four bonus id and level pairs collected during this draw. temp counts how many are
        // filled.
        short[,]   omake       = new short[4, 2];
        // A working copy of the five bonus category lists for this rank. Chosen ids are removed
        // from it so they cannot repeat within one draw.
        short[,]   omake_tbl   = new short[5, 20 ];
        // The live length of each category list in omake_tbl. It shrinks as ids are removed.
        int[]   omake_tbl_num  = new int[5];
        short  t2;

        //	ガチャ当たり生成
        wdat = (short)srnd_i(app, 1, 100);
        // Weapon path. rank indexes rows of gatya_rare_tbl block 0, gatya_atk_tbl and
        // gatya_op_tbl, and wep_type picks the list inside gatya_item_tbl[rank].
        if (app.kakin_gatya_mode == 0)  //  課金ガチャアイテム
        {
            // Stops at the first weight the remaining roll falls below. ret is then the rarity,
            // and it is used for the item list, the attack value and the return value.
            for (ret = 0; ret < gatya_rare_tbl[0][rank].Length; ret++)
            {
                if (wdat < gatya_rare_tbl[0][rank][ret])
                    break;

                wdat -= gatya_rare_tbl[0][rank][ret];
            }

            // An event draw overwrites the rolled rarity with index 0 after the roll is made.
            if (app.gatya_event_flg != 0)       // イベントガチャは当たり確定
                ret = 0;

            // Picks one entry of the chosen rarity's item list, using srnd_i over the list length.
            i = gatya_item_tbl[rank][wep_type][ret].Length;
            wdat = (short)srnd_i(app, 1, i);
            idx = gatya_item_tbl[rank][wep_type][ret][wdat];
            // The attack comes from rank and rarity alone, not from the item picked.
            dmg = gatya_atk_tbl[rank][ret];

            //  オマケテーブルの初期化
            for (k = 0; k < 5; k++)
            {
                // Ids are taken from gatya_op_tbl[rank], so rank selects one of the three lists of
                // lists and k selects the category.
                i = gatya_op_tbl[rank][k].Length;
                omake_tbl_num[k] = 0;
                for (j = 0; j < 20 ; j++)
                {
                    // Slots past the real list length are filled with -1, and omake_tbl_num[k]
                    // ends equal to the real length. Rank 1, category 0 has 18 ids, so slots 18
                    // and 19 hold -1.
                    if (j < i)
                    {
                        omake_tbl[k, j] = gatya_op_tbl[rank][k][j];
                        omake_tbl_num[k]++;
                    }
                    else
                    {
                        omake_tbl[k, j] = (-1);
                    }
                }
            }

            //  オマケ生成
            temp = 0;
            // Each rank gets gatya_op_num_tbl[rank] bonus attempts. The category weights sum to
            // 100, so every attempt lands on one of the five categories and adds a bonus, unless
            // earlier attempts have used up that category's ids (rank 0's last two hold only 11
            // and 17): then the attempt adds nothing.
            for (j = 0; j < gatya_op_num_tbl[rank]; j++)
            {
                // A new roll for each attempt, walked through the category weights of
                // gatya_rare_tbl block 1.
                wdat = srnd_i(app, 1, 100);
                for (i = 0; i < gatya_rare_tbl[1][rank].Length; i++)
                {
                    if (wdat < gatya_rare_tbl[1][rank][i])
                    {
                        if (omake_tbl_num[i] == 0)
                            break;
                        // The index is drawn within the category's live count, so only ids not yet
                        // removed can be chosen.
                        k = srnd_i(app, 1, omake_tbl_num[i]);
                        omake[temp, 0] = omake_tbl[i, k];
                        // t2 keeps the chosen id, because k is reused as the search index in the
                        // removal loop below.
                        t2 = omake_tbl[i, k];

                        // Remove the chosen bonus id from all five category lists so that later
                        // attempts in the same draw cannot pick it again.
                        for (n = 0; n < 5; n++)
                        {
                            for (k = 0; k < omake_tbl_num[n]; k++)
                            {
                                if (omake_tbl[n, k] == t2)
                                    break;
                            }

                            // When found, the slot is set to -1, bubbled to the end by swapping it
                            // rightward, and the count is reduced. For list {11, 17}, removing 11
                            // gives {17, -1} with a count of 1.
                            if (k < omake_tbl_num[n])
                            {
                                omake_tbl[n, k] = (-1);
                                while (k < omake_tbl_num[n] - 1)
                                {
                                    swap = omake_tbl[n, k];
                                    omake_tbl[n, k] = omake_tbl[n, k + 1];
                                    omake_tbl[n, k + 1] = swap;
                                    k++;
                                }
                                omake_tbl_num[n]--;
                            }
                        }

                        // A fresh roll picks the bonus level slot from gatya_rare_tbl block 2.
                        wdat = srnd_i(app, 1, 100);
                        for (n = 0; n < gatya_rare_tbl[2][rank].Length; n++)
                        {
                            if (wdat < gatya_rare_tbl[2][rank][n])
                            {
                                omake[temp, 1] = gatya_op_lv_tbl[rank][n];
                                break;
                            }
                            wdat -= gatya_rare_tbl[2][rank][n];
                        }

                        // These three ids get a quarter of the level, never below 1. A level of 1
                        // becomes 0 and is then raised back to 1.
                        if (omake[temp, 0] == 11      //  武器属性
                        || omake[temp, 0] == 20      //  ガード
                        || omake[temp, 0] == 21     ) //  耐久
                        {
                            omake[temp, 1] /= 4;//  Lvを４で割る
                            if (omake[temp, 1] == 0)
                                omake[temp, 1] = 1;
                        }
                        temp++; //  付加した数を増やす
                        // Leaves the category loop, so each attempt adds at most one bonus.
                        break;
                    }
                    // Subtracted only after a non-matching category, which keeps the walk
                    // cumulative.
                    wdat -= gatya_rare_tbl[1][rank][i];
                }
            }

            //  リターン変数設定
            wep_data[0] = idx;
            wep_data[1] = dmg;
            wep_data[2] = (short)temp;

            j = 0;
            // Each step writes i and i + 1, so wep_data must have an odd length to keep i + 1 in
            // range. gatya_play reads up to index 10, so 11 fits.
            for (i = 3; i < wep_data.Length; i += 2)
            {
                if (j < temp)
                {
                    wep_data[i] = omake[j, 0];
                    wep_data[i + 1] = omake[j, 1];
                    j++;
                }
                else
                {
                    wep_data[i] = (-1);
                    wep_data[i + 1] = (-1);
                }
            }
        }
        else
        {                               //  種ガチャアイテム
            // Seed path. It uses the same roll against gatya_rare_tbl block 3, so rank must be
            // below 4 here.
            for (ret = 0; ret < gatya_rare_tbl[3][rank].Length; ret++)
            {
                if (wdat < gatya_rare_tbl[3][rank][ret])
                    break;

                wdat -= gatya_rare_tbl[3][rank][ret];
            }

            if (app.gatya_event_flg != 0)       // イベントガチャは当たり確定
                ret = 0;

            i = gatya_seed_item_tbl[rank][ret].Length;
            // Here idx holds a variant index within the rarity's list, not an item number.
            idx = (short)srnd_i(app, 1, i);

            // The whole buffer is zeroed first, so slots past the copied list read 0 and not
            // values from an earlier draw.
            for (j = 0; j < wep_data.Length; j++)
                wep_data[j] = 0;

            wep_data[0] = (short)(gatya_seed_item_tbl[rank][ret][(int)idx].Length / 2);     // アイテム数

            temp = 0; // アイコン位置計算用
            j = 0;
            // The icon position counts the variants of every lower rarity and then adds the
            // variant index. At rarity 2, variant 1, with four variants per rarity, this gives
            // 4+4+1 = 9.
            for (k = 0; k < ret; k++)
                temp += gatya_seed_item_tbl[rank][k].Length;

            wep_data[1] = (short)(temp + idx);

            // Copies the variant list from index 2 on, which is where gatya_play reads item-number
            // and count pairs.
            for (j = 0; j < gatya_seed_item_tbl[rank][ret][(int)idx].Length; j++)
                wep_data[2 + j] = gatya_seed_item_tbl[rank][ret][(int)idx][j];
        }
        // The rarity index is returned. gatya_play adds it to the effect ids and counts rarities
        // of 2 and above as rare.
        return (short)ret;
    }

	//==========================================================
	//	通常ガチャガチャ回し
	//==========================================================
    short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg ){
        // num stays 0 whenever no generation runs, as in the seed path's mode 1 branches.
        short   num = 0;
        // With test_flg set, only the draw is generated. Nothing is granted, charged or saved, and
        // ret_wep_idx is -1.
        if (!test_flg)
        {
            long    gt;
            int     i;

            // Consecutive draw. Each result is stored in the renzoku_* arrays and added to a
            // Gatya.Object list that is animated at the end.
            if (app.gatya_renzoku_flg != 0)
            {
                // The rare count is reset before the loop, because the loop adds to it for each
                // rarity of 2 and above.
                app.gatya_renzoku_idx   = 1;
                app.gatya_rare_cnt      = 0;

                draw_2d_req_init( app );

                short num2   = 0;
                int	 tmp, ret;

                if (app.kakin_gatya_mode == 0)
                {   //  課金ガチャアイテム
                    // Centred on the screen at 480, 320 plus the screen offsets. The third
                    // argument is 243 here and 244 for the seed variant.
                    GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, 243);

                    // The draw count comes from gacha_renzoku_max_get, so the renzoku arrays must
                    // hold at least that many entries.
                    for (i = 0; i < gacha_renzoku_max_get(app); i++)
                    {   //  ガチャ処理 もう一度回し
                        // Mode 1 always draws weapon type 0 at rank 0. Otherwise the selected
                        // order and option pick the weapon type and a rank of selOpt + 1.
                        if (mode == 1)
                            app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, 0, app.generate_data);
                        else
                            app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, app.selOdr, app.selOpt + 1, app.generate_data);

                        // num2 keeps the highest rarity seen, which becomes the return value.
                        num2 = num2 >= app.renzoku_wep_rare_save[i] ? num2 : app.renzoku_wep_rare_save[i];

                        // Numbers of 180 and above are granted as plain items through item_chk,
                        // and their name is fetched for the message text.
                        if (app.generate_data[0] >= 180)
                        {   //  アイテムを入手しているか？
                            app.renzoku_wep_idx_save[i] = app.generate_data[0];
                            item_chk( app, app.renzoku_wep_idx_save[i], 1);

                            checkAnalyticsItemGet( app, app.renzoku_wep_idx_save[i]);

                            app.code_put_work_str[0] = item_nam_tbl[(int)app.renzoku_wep_idx_save[i]];
                        }
                        else if (app.generate_data[2] == 1)
                        {
                            // The bonus count in generate_data[2] decides how many id and level
                            // pairs follow the attack. A count of 0 also lands in the last branch,
                            // which then passes four pairs of -1.
                            app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
                        }
                        else if (app.generate_data[2] == 2)
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] });
                        }
                        else if (app.generate_data[2] == 3)
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] });
                        }
                        else
                        {
                            app.renzoku_wep_idx_save[i] = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] });
                        }

                        // Mode 1 keeps the raw rarity, and other modes add 1. The same shift shows
                        // up in the single-draw effect ids.
                        tmp = mode != 1 ? (app.renzoku_wep_rare_save[i] + 1) : app.renzoku_wep_rare_save[i];

                        Item gatItem = new Item(tmp, (int)app.renzoku_wep_idx_save[i]);

                        // For a weapon, ItemID holds the held-item index that add_have_wep_item
                        // returned, so scr_hensu[1860 + index] is read. Its low byte plus 100 is
                        // the weapon number and its high byte is the data index: 0x0302 gives
                        // weapon 102 with data index 3.
                        if(gatItem.ItemID >= 180)   //  アイテムなら
                            gatItem.text = string.Format( "{0}を手に入れました！防御値{1}", app.code_put_work_str[0], get_str_large_num(app, amr_def_tbl[ gatItem.ItemID - 180], 1 ));
                        else    //  武器防具
                        {
                            tmp                 =  (app.scr_hensu[1860+ gatItem.ItemID] & 0xff) + 100;//	武器防具の場合
                            short dat_idx       = (short)((app.scr_hensu[1860+ gatItem.ItemID] >> 8) & 0xff);//	武器防具の場合
                            gatItem.text =  string.Format( "{0}を手に入れました！攻撃値{1}", get_wep_name_code( app, tmp, get_wep_param(app, dat_idx,1), get_wep_slot_num(app, dat_idx), 0), get_str_large_num( app, get_wep_atk( app, tmp, dat_idx, 3, 0), 1 ));
                        }
                        GatyaObject.SetItemList(gatItem);
                        // Rarity 2 and above counts as rare.
                        if (app.renzoku_wep_rare_save[i] >= 2)
                            app.gatya_rare_cnt++;
                    }

                    num = num2;

                    ret_wep_idx     = app.renzoku_wep_idx_save[0];

                    // A mode 1 consecutive draw is paid by sending item 344 through item_chk with
                    // gatya_10_price_tbl[0] as the count. The other mode passes the negated entry
                    // 1 to kakin_dat_add.
                    if (mode == 1)  //  10連
                    {
                        app.item_chk_cnt = gatya_10_price_tbl[0];
                        item_chk( app, 344, 0);

                        analytics_send_idx( app, 91, 1);
                        Update_Counter(app, 1234, 10);
                    }
                    else
                    {
                        kakin_dat_add(app, gatya_10_price_tbl[1] * -1, 0);
                        
                        analytics_send_idx( app, 87, 1 );
                        Update_Counter(app, 1234, 11);
                    }

                    GatyaObject.StartAnimation();
                }
                else  //  種アイテム
                {
                    // The seed consecutive draw always runs 11 draws, independent of
                    // gacha_renzoku_max_get.
                    GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, 244);
                    for (i = 0; i < 11; i++)
                    {   //  ガチャ処理 もう一度回し
                        if (mode == 1)
                            app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, 0, app.generate_data);
                        else
                            app.renzoku_wep_rare_save[i] = (short)gatya_item_generate( app, 0, app.selOpt + 1, app.generate_data);

                        num2 = num2 >= app.renzoku_wep_rare_save[i] ? num2 : app.renzoku_wep_rare_save[i];

                        if (app.renzoku_wep_rare_save[i] >= 2)
                        {
                            app.gatya_rare_cnt++;
                        }

                        // For seeds, generate_data[0] is the item count of the variant, not an
                        // item number.
                        app.renzoku_wep_idx_save[i] = app.generate_data[0];     // 入手アイテム

                        tmp = 1;
                        // tmp and the name end as the last pair's item, so that is what the list
                        // entry shows. tmp stays 1 when the variant has no pairs.
                        for (ret = 0; ret < app.generate_data[0]; ret++)
                        {
                            app.renzoku_item_no_save[i, ret] = app.generate_data[2 + ret * 2];    // 入手アイテムのNO
                            app.renzoku_item_num_save[i, ret] = app.generate_data[3 + ret * 2];    // 入手アイテムの数
                            // アイテム入手チェック
                            app.item_chk_cnt = app.generate_data[3 + ret * 2];
                            // item_chk_cnt is set just before each call, so each pair is granted
                            // with its own count.
                            item_chk( app, app.generate_data[2 + ret * 2], 1);

                            checkAnalyticsItemGet( app, app.generate_data[2 + ret * 2]);

                            app.code_put_work_str[0] = item_nam_tbl[(int)app.generate_data[2 + ret * 2]];
                            tmp         = app.generate_data[2 + ret * 2];
                        }

                        int texting     = mode != 1 ? (app.renzoku_wep_rare_save[i] + 1) : app.renzoku_wep_rare_save[i];

                        Item gatItem = new Item( texting, tmp );
                        gatItem.text = app.code_put_work_str[0];
                        GatyaObject.SetItemList(gatItem);
                    }

                    num = num2;

                    ret_wep_idx = 0;

                    // The seed consecutive draw always charges entry 2, with no mode check.
                    kakin_dat_add(app, gatya_10_price_tbl[2] * -1, 0);

                    analytics_send_idx( app, 89, 1 );
                }
                // Started after the result list is filled, so the animation has every item.
                GatyaObject.StartAnimation();
                
                gt  = now_get_game_time( app );
                ticket_zero                 = false;
                app.startGameTime           = currentTimeMillis();

                // Save slot 3 is written below as the last-gacha-time save, so slot numbers of 3
                // and above move up by one. A sys_save[4] of 3 saves to slot 4.
                if (app.sys_save[4] < 3)
                    game_save( app, gt, app.sys_save[4]);
                else
                    game_save( app, gt, (app.sys_save[4] + 1) );

                game_save( app, gt, 3);                             //  前回ガチャ時間保存
                // Points were changed above, so the charge data is written before the display
                // update and the save notice.
                data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);   //  課金データを保存
                kakin_point_update(app);                            //  ポイント表示があるので課金ポイント更新

                    requestNotifySaveNow(app,false);//セーブ通知
            }
            else
            {   //  通常ガチャ
                draw_2d_req_init( app );

                // Single draw. Effect ids 5182 and 5187 plus the rarity, offset by 1 unless
                // kakin_gatya_flg is 1.
                if (app.kakin_gatya_mode == 0)   //  課金ガチャアイテム
                {
                    if (mode == 1)
                    {   //  1回目のガチャ
                        num = (short)gatya_item_generate( app, 0, 0, app.generate_data);

                        //  アイテム入手チェック
                        item_chk( app, 344, 0);

                        analytics_send_idx( app, 90, 1 );
                        Update_Counter(app, 1234, 1);
                    }
                    else
                    {   //  2回目のガチャ
                        // The price charged here is gatya_price_tbl[selOpt], and it is skipped
                        // when a ticket remains. The ticket itself is spent further down.
                        num = (short)gatya_item_generate( app, app.selOdr, app.selOpt + 1, app.generate_data);

                        if (app.gatya_event_flg == 0)
                        {   //  課金ポイント減算
                            if (GetTicket(app) <= 0)
                                kakin_dat_add( app, gatya_price_tbl[app.selOpt] * -1, 0);

                            analytics_send_idx( app, 86, 1 );
                        }
                        Update_Counter(app, 1234, 1);
                    }

                    //  演出IDをセット
                    if (app.kakin_gatya_flg == 1)
                        draw_2d_req(app, 5182 + num, 480 + screen_ofx, 320 + screen_ofy, 0);
                    else
                        draw_2d_req(app, 5182 + num + 1, 480 + screen_ofx, 320 + screen_ofy, 0);

                    // Same split as the consecutive path: plain items go to item_chk, and weapons
                    // go to add_have_wep_item with as many pairs as the bonus count says.
                    if (app.generate_data[0] >= 180)
                    {   //  アイテムを入手しているか？
                        ret_wep_idx = 0;
                        app.renzoku_wep_idx_save[0] = app.generate_data[0];
                        item_chk( app, app.renzoku_wep_idx_save[0], 1);

                        checkAnalyticsItemGet( app, app.renzoku_wep_idx_save[0]);
                    }
                    else
                    {   //  武器防具を入手しているか？
                        if (app.generate_data[2] == 1)
                        {
                            ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] });
                        }
                        else if (app.generate_data[2] == 2)
                        {
                            ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] });
                        }
                        else if (app.generate_data[2] == 3)
                        {
                            ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] });
                        }
                        else
                        {
                            ret_wep_idx = add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] });
                        }
                        // The held-item index is kept in slot 0 so later screens can find the
                        // single result.
                        app.renzoku_wep_idx_save[0] = (short)ret_wep_idx;
                    }
                }
                else  //  種アイテムガチャ
                {
                    if (mode == 1)
                    {   //  1回目のガチャ

                    }
                    else
                    {   //  2回目のガチャ
                        // The seed single draw always uses rank 1.
                        num = (short)gatya_item_generate(app, 0, 1, app.generate_data);

                        if (app.gatya_event_flg == 0)
                        {   //  課金ポイント減算
                            if (GetTicket(app) <= 0)
                                kakin_dat_add(app, gatya_price_tbl[3] * -1, 0);

                            analytics_send_idx( app, 88, 1 );
                        }
                    }

                    //  演出IDをセット
                    if (app.kakin_gatya_flg == 1)
                        draw_2d_req(app, 5187 + num, 480 + screen_ofx, 320 + screen_ofy, 0);
                    else
                        draw_2d_req(app, 5187 + num + 1, 480 + screen_ofx, 320 + screen_ofy, 0);

                    // Grants each item-number and count pair of the seed result. Slot 0 ends
                    // holding the last item number.
                    for (i = 0; i < app.generate_data[0]; i++)
                    {
                        //  アイテム入手チェック
                        app.item_chk_cnt = app.generate_data[3 + i * 2];
                        item_chk( app, app.generate_data[2 + i * 2], 1);

                        app.renzoku_wep_idx_save[0] = app.generate_data[2 + i*2];

                        checkAnalyticsItemGet( app, app.generate_data[2 + i * 2]);
                    }

                    ret_wep_idx = 0;
                }

                // Event draws skip the save, the ticket spend and the point update.
                if (app.gatya_event_flg == 0)
                {
                    gt = now_get_game_time(app);

                    app.startGameTime = currentTimeMillis();

                    if (app.sys_save[4] < 3)
                        game_save(app, gt, app.sys_save[4]);
                    else
                        game_save(app, gt, (app.sys_save[4] + 1));

                    game_save(app, gt, 3);                          // 前回ガチャ時間保存
                    ticket_zero = false;

                    // A ticket is spent only for a non-event draw when kakin_gatya_flg is not 1.
                    // ticket_zero is raised when that spend brings the count to 0.
                    if (GetTicket(app) > 0 && app.kakin_gatya_flg != 1 && app.gatya_event_flg == 0 )
                    {
                        AddTicket( app, -1);
                        item_chk( app, 339, 0);

                        if (0 == GetTicket(app))
                        {
                            ticket_zero = true;
                        }

                        analytics_send_idx( app, 92, 1 );
                    }
                    else
                    {
                        // The charge data is saved only on this branch, where no ticket was spent.
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);    // 課金データを保存
                    }

                    kakin_point_update(app);

                    requestNotifySaveNow(app, false);//セーブ通知
                }
            }
        }
        else
        {
            // Test draws pick the same ranks and types as the real draws so the results match, but
            // no result is recorded.
            if (app.kakin_gatya_mode == 0)   //  課金ガチャアイテム
            {
                if (mode == 1)
                {   //  1回目のガチャ
                    num = (short)gatya_item_generate( app, 0, 0, app.generate_data );
                }
                else
                {   //  2回目のガチャ
                    num = (short)gatya_item_generate( app, app.selOdr, app.selOpt + 1, app.generate_data );
                }
            }
            else    //  種アイテムガチャ
            {
                if (mode == 1)
                {   //  1回目のガチャ
                }
                else
                {   //  2回目のガチャ
                    num = (short)gatya_item_generate( app, 0, 1, app.generate_data );
                }
            }

            ret_wep_idx = -1;
        }

        return num;
    }

	//==========================================================
	//	風フラグ設定
	//==========================================================
    private void map_top_obj_wind_set( GameLib app, int vec ){
		//	移動方向を割り出す
		app.map_top_obj_wind = 0;
		// Only directions 0 and 2 set wind. Any other value leaves it at 0.
		if( vec == 0 || vec == 2 ){
			// A scr_hensu[460] of 0 or below counts as the outside map, where scr_flg[37] chooses
			// a strength of 8 over 4. Inside maps use 5.
			if( app.scr_hensu[460] <= 0 ){	//	外マップ
				if( app.scr_flg[37] == 0 ){
					app.map_top_obj_wind = 4;
				}else{
					app.map_top_obj_wind = 8;
				}
            }
            else
            {
                app.map_top_obj_wind = 5;
            }

			// Direction 0 negates the strength, so the outside map with scr_flg[37] set and
			// direction 0 gives -8.
			if( vec == 0 ){
				app.map_top_obj_wind *= -1 ;
			}
		}
	}
	//==========================================================
	//	マップ足止めチェック
	//==========================================================
	private int map_stop_area_chk( GameLib app, int x, int y ){
		int chk=0;
		//	足止めチェック
		int i;
		for ( i=0;i < app.scr_stop_cnt;i++){
			// Each stop rectangle is half-open, covering x from [0] up to but not including [2]
			// and y from [1] up to but not including [3]. The first match wins.
			if( x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3] ){
				chk = i;
				break;
			}
        }
        // Returns 0 both for area 0 and for no match, so callers cannot tell the two apart.
        return chk;
    }
	//==========================================================
	//	マップ足止めチェック
	//==========================================================
	private int map_stop_area_chk2( GameLib app, int x, int y ){
		// Same scan as map_stop_area_chk, but with -1 for no match, which keeps area 0 distinct.
		int chk=-1;
		//	足止めチェック
		int i;
		for ( i=0;i < app.scr_stop_cnt;i++){
			if( x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3] ){
				chk = i;
				break;
			}
		}
		return chk;
	}
	//==========================================================
	//	マップ背景オブジェ初期化
	//==========================================================
	private void map_top_obj_init( GameLib app ){
		app.map_top_obj_on				= 0;
		app.map_top_obj_make_time		= 0;
		app.map_top_obj_make_time_max	= 0;
		app.map_top_obj_type			= 0;
		app.map_top_obj_mode			= 0;
		app.map_top_obj_sub_time		= 0;

		int i;
		// All 400 slots are marked free with -1 in map_top_obj_use, which is the marker
		// map_top_obj_make searches for.
		for( i=0;i < 400;i++){
			app.map_top_obj_use[i] = -1;		//	使用中フラグ
			app.map_top_obj_x[i] = 0;			//	表示Ｘ位置
			app.map_top_obj_y[i] = 0;		//	表示Ｙ位置
			app.map_top_obj_ptn[i] = -1;		//	パターン
		}

		// Runs after clearing so the on flag and type match the current map and player area.
		map_top_obj_chk( app );
	}
	//==========================================================
	//	マップ背景オブジェ作成
	//==========================================================
    private int map_top_obj_make( GameLib app, int type, int x, int y, int ptn, int spdx, int spdy )
    {
        int i;
        // First free slot wins. The result is the slot index, or -1 when all 400 are in use.
        for (i = 0; i < 400; i++)
        {
            if (app.map_top_obj_use[i] == -1)
                break;
        }

        if (i < 400 )
        {
            // type is stored as sbyte, so it must fit in -128..127 and must not be -1, which marks
            // a free slot.
            app.map_top_obj_use[i]	= (sbyte)type;
            app.map_top_obj_x[i]		= x;
            app.map_top_obj_y[i]		= y;
            app.map_top_obj_ptn[i]	= ptn;
            app.map_top_obj_spdx[i]	= spdx;
            app.map_top_obj_spdy[i]	= spdy;

            // The time and work counters restart at 0 and alpha at 100 for each new object.
            app.map_top_obj_time[i]	= 0;
            app.map_top_obj_alpha[i]	= 100;
            app.map_top_obj_work[i]	= 0;

            return i;
        }

        return -1;
    }
	//==========================================================
	//	マップ背景オブジェチェック
	//==========================================================
	private void map_top_obj_chk( GameLib app ){
		int i;
		sbyte c;
		int tmp;

		// On the outside map, objects are always on with type 0.
		if( app.scr_hensu[460] <= 0 ){	//	外マップ
			app.map_top_obj_on 		= 1;
			app.map_top_obj_type 	= 0;
		}else{
			c = 0;

			// Uses the variant that returns 0 on no match, so a player outside every stop area is
			// matched as area 0.
			tmp = map_stop_area_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );	//	足止めエリアから取得

			// The row is scr_hensu[460] - 1, so map 1 reads row 0. Entry 0 is the object type and
			// later entries are stop areas. A one-entry row never matches, so objects stay off.
			// For map 14, row {10, 42} turns on type 10 inside stop area 42.
			for( i=1;i < top_obj_make_area_tbl[(app.scr_hensu[460]-1)].Length;i++){
				if( top_obj_make_area_tbl[(app.scr_hensu[460]-1)][i] == tmp ){
					c = 1;
                    app.map_top_obj_type = top_obj_make_area_tbl[(app.scr_hensu[460]-1)][0];	//	エリア中の指定タイプの値だけＯＫ
					break;
				}
            }

            // c stays 0 when no listed area matches. In that case the type keeps its previous
            // value, but objects are switched off.
            app.map_top_obj_on = c;
        }
    }
}
