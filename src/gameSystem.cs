public partial class gameSystem{
    // 成長率 (%) [ランク]
    private int[] lvup_par_tbl = { 80, 90, 100, 110, 120 };
    // キャラごとの成長ランク [キャラ][体力, 力, 魔力, すばやさ, 4, 5]
    private int[][] chr_up_rank = { new int[]{ 3, 3, 1, 2, 3, 2 }, new int[]{ 2, 1, 4, 3, 2, 3 }, new int[]{ 4, 4, 0, 1, 4, 1 }, new int[]{ 2, 2, 3, 4, 1, 4 } }; 
    // キャラごとの足し分 [キャラ][体力, 力, 魔力, すばやさ, 4, 5]
    private int[][] chr_stat_hosei = { new int[]{ 10, 2, 0, 1, 2, 1 }, new int[]{ 0, 0, 3, 2, 0, 2 }, new int[]{ 20, 3, 0, 0, 3, 0 }, new int[]{ 0, 1, 2, 3, 0, 3 } }; 
    // レベルごとの基本値 [レベル 0-98][体力 (半分にして使う), 力, 魔力, すばやさ, 4, 5]
    private short[][] stat_tbl = {
		new short[]{ 40, 6, 4, 5, 5, 4 }, new short[]{ 56, 9, 7, 7, 7, 6 }, new short[]{ 72, 12, 10, 9, 9, 8 }, new short[]{ 88, 15, 13, 11, 11, 10 },
		new short[]{ 104, 18, 16, 13, 13, 12 }, new short[]{ 120, 21, 19, 15, 15, 14 }, new short[]{ 136, 24, 22, 17, 17, 16 }, new short[]{ 152, 27, 25, 19, 19, 18 },
		new short[]{ 168, 30, 28, 21, 21, 20 }, new short[]{ 184, 33, 31, 23, 23, 22 }, new short[]{ 200, 36, 34, 25, 25, 24 }, new short[]{ 216, 39, 37, 27, 27, 26 },
		new short[]{ 232, 42, 40, 29, 29, 28 }, new short[]{ 248, 45, 43, 31, 31, 30 }, new short[]{ 264, 48, 46, 33, 33, 32 }, new short[]{ 280, 51, 49, 35, 35, 34 },
		new short[]{ 296, 54, 52, 37, 37, 36 }, new short[]{ 312, 57, 55, 39, 39, 38 }, new short[]{ 328, 60, 58, 41, 41, 40 }, new short[]{ 344, 63, 61, 43, 43, 42 },
		new short[]{ 360, 66, 64, 45, 45, 44 }, new short[]{ 376, 69, 67, 47, 47, 46 }, new short[]{ 392, 72, 70, 49, 49, 48 }, new short[]{ 408, 75, 73, 51, 51, 50 },
		new short[]{ 424, 78, 76, 53, 53, 52 }, new short[]{ 440, 81, 79, 55, 55, 54 }, new short[]{ 456, 84, 82, 57, 57, 56 }, new short[]{ 472, 87, 85, 59, 59, 58 },
		new short[]{ 488, 90, 88, 61, 61, 60 }, new short[]{ 504, 93, 91, 63, 63, 62 }, new short[]{ 520, 96, 94, 65, 65, 64 }, new short[]{ 536, 99, 97, 67, 67, 66 },
		new short[]{ 552, 102, 100, 69, 69, 68 }, new short[]{ 568, 105, 103, 71, 71, 70 }, new short[]{ 584, 108, 106, 73, 73, 72 }, new short[]{ 600, 111, 109, 75, 75, 74 },
		new short[]{ 616, 114, 112, 77, 77, 76 }, new short[]{ 632, 117, 115, 79, 79, 78 }, new short[]{ 648, 120, 118, 81, 81, 80 }, new short[]{ 664, 123, 121, 83, 83, 82 },
		new short[]{ 680, 126, 124, 85, 85, 84 }, new short[]{ 696, 129, 127, 87, 87, 86 }, new short[]{ 712, 132, 130, 89, 89, 88 }, new short[]{ 728, 135, 133, 91, 91, 90 },
		new short[]{ 744, 138, 136, 93, 93, 92 }, new short[]{ 760, 141, 139, 95, 95, 94 }, new short[]{ 776, 144, 142, 97, 97, 96 }, new short[]{ 792, 147, 145, 99, 99, 98 },
		new short[]{ 808, 150, 148, 101, 101, 100 }, new short[]{ 824, 153, 151, 103, 103, 102 }, new short[]{ 840, 156, 154, 105, 105, 104 }, new short[]{ 856, 159, 157, 107, 107, 106 },
		new short[]{ 872, 162, 160, 109, 109, 108 }, new short[]{ 888, 165, 163, 111, 111, 110 }, new short[]{ 904, 168, 166, 113, 113, 112 }, new short[]{ 920, 171, 169, 115, 115, 114 },
		new short[]{ 936, 174, 172, 117, 117, 116 }, new short[]{ 952, 177, 175, 119, 119, 118 }, new short[]{ 968, 180, 178, 121, 121, 120 }, new short[]{ 984, 183, 181, 123, 123, 122 },
		new short[]{ 1000, 186, 184, 125, 125, 124 }, new short[]{ 1016, 189, 187, 127, 127, 126 }, new short[]{ 1032, 192, 190, 129, 129, 128 }, new short[]{ 1048, 195, 193, 131, 131, 130 },
		new short[]{ 1064, 198, 196, 133, 133, 132 }, new short[]{ 1080, 201, 199, 135, 135, 134 }, new short[]{ 1096, 204, 202, 137, 137, 136 }, new short[]{ 1112, 207, 205, 139, 139, 138 },
		new short[]{ 1128, 210, 208, 141, 141, 140 }, new short[]{ 1144, 213, 211, 143, 143, 142 }, new short[]{ 1160, 216, 214, 145, 145, 144 }, new short[]{ 1176, 219, 217, 147, 147, 146 },
		new short[]{ 1192, 222, 220, 149, 149, 148 }, new short[]{ 1208, 225, 223, 151, 151, 150 }, new short[]{ 1224, 228, 226, 153, 153, 152 }, new short[]{ 1240, 231, 229, 155, 155, 154 },
		new short[]{ 1256, 234, 232, 157, 157, 156 }, new short[]{ 1272, 237, 235, 159, 159, 158 }, new short[]{ 1288, 240, 238, 161, 161, 160 }, new short[]{ 1304, 243, 241, 163, 163, 162 },
		new short[]{ 1320, 246, 244, 165, 165, 164 }, new short[]{ 1336, 249, 247, 167, 167, 166 }, new short[]{ 1352, 252, 250, 169, 169, 168 }, new short[]{ 1368, 255, 253, 171, 171, 170 },
		new short[]{ 1384, 258, 256, 173, 173, 172 }, new short[]{ 1400, 261, 259, 175, 175, 174 }, new short[]{ 1416, 264, 262, 177, 177, 176 }, new short[]{ 1432, 267, 265, 179, 179, 178 },
		new short[]{ 1448, 270, 268, 181, 181, 180 }, new short[]{ 1464, 273, 271, 183, 183, 182 }, new short[]{ 1480, 276, 274, 185, 185, 184 }, new short[]{ 1496, 279, 277, 187, 187, 186 },
		new short[]{ 1512, 282, 280, 189, 189, 188 }, new short[]{ 1528, 285, 283, 191, 191, 190 }, new short[]{ 1544, 288, 286, 193, 193, 192 }, new short[]{ 1560, 291, 289, 195, 195, 194 },
		new short[]{ 1576, 294, 292, 197, 197, 196 }, new short[]{ 1592, 297, 295, 199, 199, 198 }, new short[]{ 1608, 300, 298, 201, 201, 200 },
	};
    /// <summary>
    /// Per-area monster level read by monster_lv_chk and monster_lv_chk_sub. Only areas 0 to 3 have
    /// an entry; both methods skip the comparison for larger area numbers.
    /// </summary>
    private short[] map_monster_lv_tbl = { 1, 1, 1, 1 };

    /// <summary>
    /// Percent scale chosen by app.scr_flg[140]. The area level is multiplied by it and divided by
    /// 100 to give the party-level threshold. For example, level 1 at 150 gives 1, while level 1 at
    /// 80 truncates to 0.
    /// </summary>
    private int[] slv_late = { 80, 100, 120, 150 };
    /// <summary>
    /// Indexed by equipment number minus 100, so its 205 rows cover numbers 100 to 304.
    /// all_stat_add adds all eight columns of a row into its stat_up percentages. Every row is
    /// zero-filled, so each lookup currently adds nothing.
    /// </summary>
    private short[][] equ_up_stat_tbl = {	// 装備の能力上昇 (%) [装備番号-100][HP, MP, 力, 体力, 魔力, すばやさ, 6, 7] (装備 100～304: みな無し)
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 100-109
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 110-119
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 120-129
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 130-139
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 140-149
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 150-159
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 160-169
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 170-179
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 180-189
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 190-199
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 200-209
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 210-219
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 220-229
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 230-239
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 240-249
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 250-259
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 260-269
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 270-279
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 280-289
        new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8], new short[8],	// 290-299
        new short[8], new short[8], new short[8], new short[8], new short[8],	// 300-304
    };


    /// <summary>
    /// Converts a cell number into a source rectangle on a sheet that holds map_cel_line_x cells
    /// per row, each map_cel_size square, and draws that cell at x,y through
    /// drawAtPointMapBuff_Write_id. For example, with 16 cells per row and 32-pixel cells, idx 35
    /// gives column 3 and row 2, so the source corner is 96,64. Numbers at or above
    /// SYS_KEY_BUTTON_ON draw nothing.
    /// </summary>
    private void id_drawImageNum(GameLib app,int idx,int x,int y)
    {
	    if( idx >= SYS_KEY_BUTTON_ON ) return;
	    int sx = idx % app.map_cel_line_x;
	    sx *= app.map_cel_size;
	    int sy = idx / app.map_cel_line_x;
	    sy *= app.map_cel_size;

	    drawAtPointMapBuff_Write_id(shared_data.map_write_texture,x,y,sx,sy,app.map_cel_size,app.map_cel_size,1);
    }    

	/// <summary>
	/// Returns the level-based value of stat get_stat for character idx: the stat_tbl row times the
	/// character's growth percent, divided by 100, plus the character's flat add-on. Example for
	/// character 0, stat 1, level 10: 36 × 110 / 100 = 39 after truncation, plus 2 gives 41. Stat 0
	/// ends up halved, so character 2 at level 0 gets (40 × 120 / 100 + 20) / 2 = 34.
	/// </summary>
	private int lv_base_data_get(GameLib app,int get_stat,int idx,int lv)
	{
		int num;
		// stat_tbl has 99 rows, 0 to 98, so levels below 99 index it directly.
		if( lv < 99 )
		{
			num = stat_tbl[lv][get_stat] * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100;
			num += chr_stat_hosei[idx][get_stat];
		}
		else
		{
			// From level 99 on, row 98 is reused and a fixed amount is added per level: 50 for
			// stat 0, 7 for stat 1 and 2 for the rest. At level 99 the multiplier (lv + 1 - 99) is
			// 1. Example for character 0, stat 1, level 100: 297 × 110 / 100 = 326, plus 2, plus 2
			// × 7, gives 342.
			num = stat_tbl[98][get_stat] * lvup_par_tbl[chr_up_rank[idx][get_stat]] / 100;
			num += chr_stat_hosei[idx][get_stat];
			if(get_stat == 0 )
				num += ( lv + 1 - 99 ) * 50;		//50ずつ上昇
			else if(get_stat == 1 )
				num += ( lv + 1 - 99 ) * 7;		//７ずつ上昇
			else
				num += ( lv + 1 - 99 ) * 2;		//２ずつ上昇
		}

		// Halving comes after the per-level additions, so each extra level past 98 adds only about
		// 25 to stat 0.
		if( get_stat == 0 )		//体力はレベルUPの数値を半分にする
			num /= 2;
		return num;
	}


    /// <summary>
    /// Rebuilds all six base stats of character idx from its level in scr_hensu[899+idx]. It then
    /// refills the slots at 555/1276 and 571 to their new totals and updates the experience slot
    /// pair at 907+idx*2 according to exp_flg.
    /// </summary>
    private void lvup_dat_set(GameLib app,int idx,int exp_flg)
    {
	    //体力
	    sint_set2(app,app.scr_hensu,563+idx,1284+idx,lv_base_data_get(app,0,idx ,app.scr_hensu[899+idx]));
		// Mode 1 with num 0 adds nothing to the flat bonus, but it still applies the caps and
		// reruns all_stat_add. As a result, each stat written after this sees freshly computed
		// percentage bonuses.
		stat_add_set(app,idx,0,0,1);
	    //力
	    app.scr_hensu[579+idx] = (short)lv_base_data_get(app,1,idx ,app.scr_hensu[899+idx]);
		stat_add_set(app,idx,1,0,1);
	    //魔力
	    app.scr_hensu[635+idx] = (short)lv_base_data_get(app,2,idx ,app.scr_hensu[899+idx]);
		stat_add_set(app,idx,2,0,1);
	    //すばやさ
	    app.scr_hensu[651+idx] = (short)lv_base_data_get(app,3,idx ,app.scr_hensu[899+idx]);
		stat_add_set(app,idx,3,0,1);
	    app.scr_hensu[659+idx] = (short)lv_base_data_get(app,4,idx ,app.scr_hensu[899+idx]);
		stat_add_set(app,idx,4,0,1);
	    app.scr_hensu[667+idx] = (short)lv_base_data_get(app,5,idx ,app.scr_hensu[899+idx]);
		stat_add_set(app,idx,5,0,1);
	    // Sets the 555/1276 pair to chr_para_get(..., 8), which is the same value all_stat_add
	    // treats as the stat 0 maximum.
	    sint_set2(app,app.scr_hensu,555+idx,1276+idx,chr_para_get(app,idx,8));  //体力の最大値
	    // 579, 715 and 891 are the base, flat and percent slots of stat 1. Their sum is the total
	    // that stat_add_set and all_stat_add later use to lower 571.
	    app.scr_hensu[571+idx] = (short)( app.scr_hensu[579+idx] + app.scr_hensu[715+idx] + app.scr_hensu[891+idx] );
	    
        // Levels below 98 take the next requirement from ply_next_lv indexed by level.
        if(app.scr_hensu[899+idx] < 98)
        {
            // exp_flg 0 adds the requirement and 2 overwrites with it; any other value leaves the
            // slot pair unchanged.
            if(exp_flg == 0)
                sint_add(app,app.scr_hensu,907+idx*2,ply_next_lv[app.scr_hensu[899+idx]]);
            else if(exp_flg == 2)
                sint_set(app,app.scr_hensu,907+idx*2,ply_next_lv[app.scr_hensu[899+idx]]);
        }
        else if(app.scr_hensu[899+idx] < 998)
        {
           // Levels 98 to 997 use ply_next_lv2 in bands of 100. Integer division truncates toward
           // zero, so level 98 gives (−1)/100 = 0, and level 250 gives 151/100 = 1. Bands past the
           // table's end reuse its last entry.
           int wlv = (app.scr_hensu[899+idx] - 99) / 100;
            if(wlv < 0)
               wlv = 0;
            else if(wlv >= ply_next_lv2.Length)
               wlv = ply_next_lv2.Length - 1;
               
            if(exp_flg == 0)   
                sint_add(app,app.scr_hensu,907+idx*2,ply_next_lv2[wlv]);
            else if(exp_flg == 2)   
                sint_set(app,app.scr_hensu,907+idx*2,ply_next_lv2[wlv]);
        }
        else
        {
            // From level 998 on, the requirement is stored as 0 regardless of exp_flg.
            sint_set(app,app.scr_hensu,907+idx*2,0);
        }
    }
    
    
    /// <summary>
    /// Collects percentage bonuses for character chr from equipment slots, weapon parameters and
    /// skills into stat_up. It turns entries 0 to 5 into bonus amounts stored in the stat_up_idx
    /// slots, and entries 6 and 7 into values stored at 1129/1137. When hp_mode is 0, the slots at
    /// 555/1276 and 571 are lowered to their new totals.
    /// </summary>
    private void all_stat_add(GameLib app,int chr,int hp_mode)
    {
	    int i,j;
	    int wk;
	    int block_cost;
	    int equ;
	    int[] stat_up = new int[8];
	    int max_idx = 5;

	    // Each stat has three parts: level-derived base (stat_base_idx), flat bonus set by
	    // stat_add_set (stat_up_idx2) and the percent-derived bonus written here (stat_up_idx).
	    // stat_up_idx2 has two extra entries for results 6 and 7.
	    int[] stat_up_idx = { 883,891,1097,1105,1121,1113 };
	    int[] stat_up_idx2 = { 707,715,723,731,747,739,1129,1137 };
	    int[] stat_base_idx = { 563,579,635,651,659,667 };

	    // The first pass reads equipment slots 0 to 4 through soubi_idx_tbl.
	    max_idx = 5;
	    for(i = 0;i < 8;i++ )
	    {
		    stat_up[i] = 0;
	    }
		
	    for(i = 0;i < max_idx;i++ )
	    {
		    if( i == 0 )
		    {
				// Slot 0 only counts numbers 100 to 179, while the other slots accept 100 to 304.
				// A number outside the range adds nothing, which keeps the equ_up_stat_tbl row
				// index between 0 and 204.
				if( app.scr_hensu[soubi_idx_tbl[i]+chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i]+chr] < 100+80 )		//所持装備補正
				{
				    for(j = 0;j < 8;j++ )
				    {
					    stat_up[j] += equ_up_stat_tbl[app.scr_hensu[soubi_idx_tbl[i]+chr]-100][j];
				    }
				    
					// For slot 0, weapon parameters 10 to 13 of the item in scr_hensu[1855+chr]
					// pick a target, and parameters 2 to 5 give the amount to add.
					equ = app.scr_hensu[1855 + chr];
					
				    for(j = 0;j < 4;j++ )
				    {
					    // Codes 1 to 4 add to stat_up entries 2 to 5 and code 5 adds to entry 0.
					    // Any other code is ignored, so entry 1 never gains from weapon
					    // parameters.
					    switch( get_wep_param(app,equ,10+j) )
					    {
						    case 1:
						    	wk = get_wep_param(app,equ,2+j);
						    	stat_up[2] += wk;
						    	break;
						    case 2:
						    	wk = get_wep_param(app,equ,2+j);
						    	stat_up[3] += wk;
						    	break;
						    case 3:
						    	wk = get_wep_param(app,equ,2+j);
						    	stat_up[4] += wk;
						    	break;
						    case 4:
						    	wk = get_wep_param(app,equ,2+j);
						    	stat_up[5] += wk;
						    	break;
						    case 5:
						    	wk = get_wep_param(app,equ,2+j);
						    	stat_up[0] += wk;
						    	break;
						}
					}
				}
		    }
		    else
		    {
				if( app.scr_hensu[soubi_idx_tbl[i]+chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i]+chr] < 100+205 )		//所持装備補正
				{
				    for(j = 0;j < 8;j++ )
				    {
					    stat_up[j] += equ_up_stat_tbl[app.scr_hensu[soubi_idx_tbl[i]+chr]-100][j];
				    }
				    
				}
			}
		}

	    // stat_up is passed by reference, so whatever get_skill_per_up changes goes through the
	    // same floor and caps below.
	    get_skill_per_up(app,chr,stat_up);

	    max_idx = 8;
	    for(i = 0;i < max_idx;i++ )
	    {
		    // The floor of −100% keeps a bonus from exceeding minus the whole stat. For example,
		    // −150% on a total of 80 yields −80, not −120.
		    if( stat_up[i] < -100 )
		    	stat_up[i] = -100;

		    if( i < 6 )
		    {
				if( i == 0 )		//ＨＰ
				{
					// The stat 0 bonus is (base + flat) × percent / 100 on the two-slot values.
					// For example, 500 plus 40 at 20% gives 108.
					block_cost = sint_get2(app,app.scr_hensu,stat_base_idx[i]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[i]+chr,1292+chr);
				    sint_set2(app,app.scr_hensu,stat_up_idx[i]+chr,1300+chr,block_cost*stat_up[i]/100);
				}
				else
				{
					// Integer division truncates toward zero: 97 × 15 / 100 gives 14, and at −15%
					// it gives −14.
					block_cost = app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr];
				    app.scr_hensu[stat_up_idx[i]+chr] = (short)(block_cost*stat_up[i]/100);
				}

				//マックス値を超えない様調整
				if( i == 0 )
				{
					// Once the total from chr_para_get reaches 99999, the bonus is rewritten so
					// that base + flat + bonus is exactly 99999.
					block_cost = chr_para_get(app,chr,8);
					
					if( block_cost >= 99999 )
				    	sint_set2(app,app.scr_hensu,stat_up_idx[i]+chr,1300+chr,99999 - (sint_get2(app,app.scr_hensu,stat_base_idx[i]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[i]+chr,1292+chr)));
				    
				    // hp_mode 0 also pulls the 555/1276 pair down when it is above the new
				    // maximum. A nonzero hp_mode leaves that pair alone.
				    if( hp_mode == 0 )
				    {
					    if(chr_para_get(app,chr,8) < chr_para_get(app,chr,6) )
					    {
						    sint_set2(app,app.scr_hensu,555+chr,1276+chr,chr_para_get(app,chr,8) );
						}
					}
				}
				else if( i == 1 )		//力
				{
					// The stat 1 total is capped at 9999 by shrinking only the percent bonus. The
					// 571 slot is then lowered to that total when hp_mode is 0.
					block_cost = app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr]+app.scr_hensu[stat_up_idx[i]+chr];
					if( block_cost > 9999 )
				    	app.scr_hensu[stat_up_idx[i]+chr] = (short)(9999 - (app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr]));
				    	
				    if( hp_mode == 0 )
				    {					    
					    if( ((app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr])+app.scr_hensu[stat_up_idx[i]+chr]) < app.scr_hensu[571+chr] )
					    	app.scr_hensu[571+chr] = (short)((app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr])+app.scr_hensu[stat_up_idx[i]+chr]);
					}
				}
				else
				{
					// Stats 2 to 5 get the same 9999 cap and touch no other slot.
					block_cost = app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr]+app.scr_hensu[stat_up_idx[i]+chr];
					if( block_cost > 9999 )
				    	app.scr_hensu[stat_up_idx[i]+chr] = (short)(9999 - (app.scr_hensu[stat_base_idx[i]+chr]+app.scr_hensu[stat_up_idx2[i]+chr]));
				}
			}
			else		//攻撃力
			{
				// Entries 6 and 7 start from the full totals of stats 2 and 3 respectively.
				// Equipment slot 0 then adds get_equ_wep_atk and slot 1 adds amr_def_tbl at its
				// number minus 180, but only when the slot number is in range.
				block_cost = app.scr_hensu[stat_base_idx[2+(i-6)]+chr]+app.scr_hensu[stat_up_idx2[2+(i-6)]+chr]+app.scr_hensu[stat_up_idx[2+(i-6)]+chr];
				
				if( app.scr_hensu[soubi_idx_tbl[i-6]+chr] >= 100 && app.scr_hensu[soubi_idx_tbl[i-6]+chr] < 100+205 )		//所持装備補正
				{
					if( i == 6 )
					{
						block_cost += get_equ_wep_atk(app,chr,3);
				    }
				    else
				    {
						block_cost += amr_def_tbl[app.scr_hensu[soubi_idx_tbl[i-6]+chr]-180];
				    }
				}

				// These two results go into the extra stat_up_idx2 slots 1129/1137 rather than
				// into stat_up_idx.
				app.scr_hensu[stat_up_idx2[i]+chr] = (short)(block_cost*stat_up[i]/100);
			}
		}
	}



	/// <summary>
	/// Changes the flat bonus of stat idx (0 to 5) for character chr, then caps base + flat +
	/// percent at 99999 for stat 0 or 9999 otherwise by lowering the base. mode 0 overwrites the
	/// flat bonus. mode 1 adds to it and reruns all_stat_add. Any other mode reloads the level
	/// base, but only for stats 2 to 5.
	/// </summary>
	private void stat_add_set(GameLib app,int chr,int idx,int num,int mode)
	{
		int wk;
		
		int[] stat_up_idx = { 883,891,1097,1105,1121,1113 };
		int[] stat_up_idx2 = { 707,715,723,731,747,739 };
		int[] stat_base_idx = { 563,579,635,651,659,667 };

		// The index tables have six entries, so larger idx values return before any slot is
		// touched.
		if( idx >= 6 )
			return;
			
		// mode 0 does not call all_stat_add, so the percent bonus keeps its earlier value until
		// something recomputes it.
		if( mode == 0 )
		{
		    if( idx == 0 )
				sint_set2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr,num);
				
			else
		    	app.scr_hensu[stat_up_idx2[idx]+chr] = (short)num;
		}
		else if( mode == 1 )
		{
		    if( idx == 0 )
		    {
			    sint_add2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr,num);
			    wk = sint_get2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr);
			    // A first cap on base + flat: base 99000 with flat 1500 sums to 100500, so base
			    // becomes 99999 − 1500 = 98499.
			    if( wk > 99999 )
			    	sint_set2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr,99999 - sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr));
		    }
			else
			{
		    	app.scr_hensu[stat_up_idx2[idx]+chr] += (short)num;
		    	wk = app.scr_hensu[stat_base_idx[idx]+chr]+app.scr_hensu[stat_up_idx2[idx]+chr];
		    	if( wk > 9999 )
		    		app.scr_hensu[stat_base_idx[idx]+chr] = (short)(9999-app.scr_hensu[stat_up_idx2[idx]+chr]);
			}
		
			// Recomputing percentages after the flat change means the final cap below sees the new
			// bonus.
			all_stat_add(app,chr,0);
		}
		else
		{
			// Stats 0 and 1 keep their stored base in this mode.
			if( idx > 1 )
			{
			    app.scr_hensu[stat_base_idx[idx]+chr] = (short)lv_base_data_get(app,idx,chr,app.scr_hensu[899+chr]);
			}
		}
	    
	    if( idx == 0 )
	    {
			// The final cap over all three parts always lowers the base, never the flat or percent
			// slots.
			wk = sint_get2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr) + sint_get2(app,app.scr_hensu,stat_up_idx[idx]+chr,1300+chr);
			if( wk > 99999 )
		    	sint_set2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr,99999 - (sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr) + sint_get2(app,app.scr_hensu,stat_up_idx[idx]+chr,1300+chr)) );
		}
	    else
	    {
			wk = app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr];
			if( wk > 9999 )
		    	app.scr_hensu[stat_base_idx[idx]+chr] = (short)(9999 - (app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr]) );
		}

	    //上昇値の反映
	    if( idx == 0 )
	    {
		    // As in all_stat_add, the 555/1276 pair is pulled down to the stat 0 total. This
		    // happens here in every mode.
		    if( ((sint_get2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr))+sint_get2(app,app.scr_hensu,stat_up_idx[idx]+chr,1300+chr)) < sint_get2(app,app.scr_hensu,555+chr,1276+chr) )
		    	sint_set2(app,app.scr_hensu,555+chr,1276+chr,(sint_get2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr))+sint_get2(app,app.scr_hensu,stat_up_idx[idx]+chr,1300+chr));
		}
	    else if( idx == 1 )
	    {
		    // Stat 1 repeats the cap and then pulls 571 down to the stat 1 total.
		    if( app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr] > 9999 )
		    	app.scr_hensu[stat_base_idx[idx]+chr] = (short)(9999 - (app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr]) );
		    //力
		    if( (app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr]) + app.scr_hensu[stat_up_idx[idx]+chr] < app.scr_hensu[571+chr] )
		    	app.scr_hensu[571+chr] = (short)((app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr])+app.scr_hensu[stat_up_idx[idx]+chr]);
		}
		else
		{
		    if( app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr] > 9999 )
		    	app.scr_hensu[stat_base_idx[idx]+chr] = (short)(9999 - (app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr]) );
		}
	}
	
	/// <summary>
	/// Reads a stat of character chr. mode 0 returns base + flat + percent, and mode 2 returns base
	/// + flat. Any other mode recomputes the base from the current level, adds the flat bonus, and
	/// ignores both the stored base and the percent bonus.
	/// </summary>
	private int get_stat(GameLib app,int chr,int idx,int mode)
	{
		int[] stat_up_idx = { 883,891,1097,1105,1121,1113 };
		int[] stat_up_idx2 = { 707,715,723,731,747,739 };
		int[] stat_base_idx = { 563,579,635,651,659,667 };

		if( mode == 0 )
		{
		    if( idx == 0 )
				return sint_get2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr) + sint_get2(app,app.scr_hensu,stat_up_idx[idx]+chr,1300+chr);
		    else
				return app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr] + app.scr_hensu[stat_up_idx[idx]+chr];
		}
		else if( mode == 2 )
		{
		    if( idx == 0 )
				return sint_get2(app,app.scr_hensu,stat_base_idx[idx]+chr,1284+chr) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr);
		    else
				return app.scr_hensu[stat_base_idx[idx]+chr] + app.scr_hensu[stat_up_idx2[idx]+chr];
		}
		else
		{
		    if( idx == 0 )
				return lv_base_data_get(app,idx,chr,app.scr_hensu[899+chr]) + sint_get2(app,app.scr_hensu,stat_up_idx2[idx]+chr,1292+chr);
		    else
				return lv_base_data_get(app,idx,chr,app.scr_hensu[899+chr]) + app.scr_hensu[stat_up_idx2[idx]+chr];
		}
	}



    /// <summary>
    /// Looks up the enemy group at the player's cell and reads a pair from table_haichi_num. The
    /// second value goes to app.emy_takara_num. The first value is the starting result, which then
    /// steps down with a 25% chance per step until a roll stops it or it reaches 0. For example, a
    /// start of 3 stays 3 with 75% chance and becomes 2 with 18.75%. Groups 0 to 2 and any negative
    /// group off the sea return −1.
    /// </summary>
    private int haichi_kibako_idx(GameLib app)
    {
	    //ゴールド,ひじょうぐすり,装備アイテム,にくやき,モーニングスター,スライムのかけら
	    sbyte[] table_haichi_num = {
		    -1,-1,	-1,-1,	-1,-1,	/*床地帯*/
		    0,1,	0,1,	0,1,	0,1,	0,1,
		    0,1,	1,1,	1,1,	1,1,	1,1,
		    1,1,	2,1,	2,1,	2,1,	2,1,
		    2,1,	3,1,	3,1,	3,1,	3,1,
		    3,1,	3,1,	4,1,	4,1,	4,1,
		    4,1,	4,1,	4,1,	5,1,	5,1,
		    5,1,	2,1,	5,1,	5,1,	2,1,
		    5,1,	5,1,	5,1,	5,1,	5,1,
		    5,1,	1,1,	4,1,	5,1,	0,1,
		    -1,1,	-1,1,	-1,1,	-1,1,	-1,1,
		    -1,1,	-1,1,	-1,1,	-1,1,	-1,1,
		    -1,1,

		};

	    int ret = -1;
	    int i;
	    int map_num;
	    int px,py;
	    px = app.gchr_x[app.plyIdx] / app.map_cel_size;
	    py = app.gchr_y[app.plyIdx] / app.map_cel_size;
	    map_num = monster_group_get(app,px,py);
	    // With scr_flg[37] set, the sea group from sea_monster_group_get replaces the map group
	    // even when the map group is negative.
	    if( map_num >= 0 || app.scr_flg[37] == 1 )
	    {
	    	if( app.scr_flg[37] == 1 )
	    		map_num = sea_monster_group_get(app,px,py);

		    // Group n uses entries 2n and 2n+1.
		    sbyte wtmp = table_haichi_num[map_num*2];
		    ret = wtmp;
		    int treasure_num = wtmp;
		    app.emy_takara_num = table_haichi_num[map_num*2+1];
		    for(i = 0;i < treasure_num;i++ )
		    {
			    // The ret == 0 test keeps a non-negative start from dropping below 0.
			    if( srnd(app) % 100 < 75 || ret == 0 )
			    	break;
			    ret--;
		    }
		}

	    return ret;
    }

    /// <summary>
    /// Same selection as haichi_kibako_idx, except that it reads map_emy_data directly and stores
    /// the second value in app.emy_iwa_num. Its table differs only at group 47, which yields −1
    /// here instead of 0.
    /// </summary>
    private int haichi_iwa_idx(GameLib app)
    {
	    sbyte[] table_haichi_num = {
				    -1,-1,	-1,-1,	-1,-1,	/*床地帯*/
				    0,1,	0,1,	0,1,	0,1,	0,1,
				    0,1,	1,1,	1,1,	1,1,	1,1,
				    1,1,	2,1,	2,1,	2,1,	2,1,
				    2,1,	3,1,	3,1,	3,1,	3,1,
				    3,1,	3,1,	4,1,	4,1,	4,1,
				    4,1,	4,1,	4,1,	5,1,	5,1,
				    5,1,	2,1,	5,1,	5,1,	2,1,
				    5,1,	5,1,	5,1,	5,1,	5,1,
				    5,1,	1,1,	4,1,	5,1,	-1,1,
				    -1,1,	-1,1,	-1,1,	-1,1,	-1,1,
				    -1,1,	-1,1,	-1,1,	-1,1,	-1,1,
				    -1,1,
};


	    int ret = -1;
	    int i;
	    int map_num;
	    int px,py;
	    px = app.gchr_x[app.plyIdx] / app.map_cel_size;
	    py = app.gchr_y[app.plyIdx] / app.map_cel_size;
	    map_num = app.map_emy_data[px][py];
	    if(map_num >= 0 || app.scr_flg[37] == 1 )
	    {
	    	if( app.scr_flg[37] == 1 )
	    		map_num = sea_monster_group_get(app,px,py);
		    sbyte wtmp = table_haichi_num[map_num*2];
		    ret = wtmp;
		    int treasure_num = wtmp;
		    app.emy_iwa_num = table_haichi_num[map_num*2+1];
		    for(i = 0;i < treasure_num;i++ )
		    {
			    if( srnd(app) % 100 < 75 || ret == 0 )
			    	break;
			    ret--;
		    }
		}

	    return ret;
    }

    
    
    /// <summary>
    /// Returns 0 when the party's average (level + 1) reaches the area threshold, and 1 otherwise.
    /// The threshold is the area's map_monster_lv_tbl value times the slv_late percent, divided by
    /// 100. For example, party levels 9 and 19 average 15 against a threshold of 1, giving 0.
    /// Negative areas and areas beyond the table return 1.
    /// </summary>
    private int monster_lv_chk(GameLib app,int area)
    {
    	int ret = 1;
	    int i;
	    int outspd = 0;
	    int num = 0;		//現在のパーティの人数を数える
	    
	    //海パシヘリにおいては海のフィールド上なら別の場所からその地点の値を探す
	    if( app.scr_flg[37] == 1 && app.scr_hensu[460] <= 0 )
	    	area = sea_monster_group_get(app,app.gchr_x[app.plyIdx]/app.map_cel_size,app.gchr_y[app.plyIdx]/app.map_cel_size);

	    //範囲
	    if( area >= 0 )
	    {
		    for(i = 0;i < 6;i++ )
		    {
			    // Party slots scr_hensu[430] to [435] hold character numbers, and negative values
			    // mark empty slots that are left out of the average.
			    if( app.scr_hensu[430+i] >= 0 )
			    {
				    outspd += app.scr_hensu[899+app.scr_hensu[430+i]]+1;
				    num++;
				}
			}
		    outspd /= num;

		    if( area < map_monster_lv_tbl.Length && outspd >= (map_monster_lv_tbl[area]*slv_late[(int)app.scr_flg[140]])/100)
		    	ret = 0;
		}
	    return ret;
    }
    
    /// <summary>
    /// Returns twice the margin between the party's average (level + 1) and the area threshold,
    /// computed as in monster_lv_chk. For example, an average of 15 against a threshold of 1 gives
    /// 28. Negative areas and areas beyond the table give 0.
    /// </summary>
    private int monster_lv_chk_sub(GameLib app,int area)
    {
    	int ret = 0;
	    int i;
	    int outspd = 0;
	    int num = 0;		//現在のパーティの人数を数える
	    
	    //海パシヘリにおいては海のフィールド上なら別の場所からその地点の値を探す
	    if( app.scr_flg[37] == 1 && app.scr_hensu[460] <= 0 )
	    	area = sea_monster_group_get(app,app.gchr_x[app.plyIdx]/app.map_cel_size,app.gchr_y[app.plyIdx]/app.map_cel_size);

	    //範囲
	    if( area >= 0 )
	    {
		    for(i = 0;i < 6;i++ )
		    {
			    if( app.scr_hensu[430+i] >= 0 )
			    {
				    outspd += app.scr_hensu[899+app.scr_hensu[430+i]]+1;
				    num++;
				}
			}
		    outspd /= num;

		    if( area < map_monster_lv_tbl.Length )
		    	ret = outspd  - (map_monster_lv_tbl[area]*slv_late[(int)app.scr_flg[140]])/100;
		}
	    return ret*2;
    }
    
    /// <summary>
    /// Ignores emx and emy. It returns the max_num_tbl entry for scr_hensu[460] minus 1, which is
    /// 49 for indices 0 to 2, and 50 once scr_hensu[3] is 5 or more.
    /// </summary>
    private int sea_monster_group_get(GameLib app,int emx,int emy)
    {
	    int[] max_num_tbl = {50,50,50};
	    int map_num;

	    //地理備考　数字が大きいほど厳しい
	    map_num = max_num_tbl[app.scr_hensu[460]]-1;
	    if( app.scr_hensu[3]>=5 )		//五章以降は海の全ての敵が出る！
			map_num = 50;
	    
	    return map_num;
	}
	

	/// <summary>
	/// mode 0 reads map_emy_data at emx,emy. A nonzero mode first checks that the player's cell
	/// lies within the map_emy_data_x/y start and end bounds, returning −1 if not, and still reads
	/// at emx,emy.
	/// </summary>
	private int monster_group_get(GameLib app,int emx,int emy,int mode = 0 )
	{
		int map_num;
		if( mode != 0 )
		{
		    int px,py;
		    px = app.gchr_x[app.plyIdx] / app.map_cel_size;
		    py = app.gchr_y[app.plyIdx] / app.map_cel_size;
		    map_num = -1;
		    if(app.map_emy_data_x_st <= px && px <= app.map_emy_data_x_ed && app.map_emy_data_y_st <= py && py <= app.map_emy_data_y_ed )
			    map_num = app.map_emy_data[emx][emy];
		} 
		else
			map_num = app.map_emy_data[emx][emy]; 
		return map_num;
	}


	private int abs(int num)
	{
		if( num < 0 )
			num *= -1;
		return num;
	}

	private float absf(float num)
	{
		// −0.0f is not below 0, so it comes back unchanged.
		if( num < 0 )
			num *= -1;
		return num;		
	}



	/// <summary>
	/// Multiplies two 16.16 fixed-point values. For example, 1.5 (98304) times 2.0 (131072) is
	/// shifted right 16 to give 196608, which is 3.0. The cast to int keeps only the low 32 bits.
	/// </summary>
	private int fixmul(GameLib app,long x,long y)
	{
		return (int)((x * y) >> 16);
	}

	/// <summary>
	/// Divides two 16.16 values: 3.0 (196608) shifted left 16, divided by 2.0 (131072), gives
	/// 98304, which is 1.5. A zero y throws DivideByZeroException.
	/// </summary>
	private int fixdiv(GameLib app,long x,long y)
	{
		return (int)((x<<16) / y);
	}




	private void j_drawString(GameLib app,string str,int x,int y,int flg)      		/*　文字列描画  */
	{
		//文字列の中心に
		if( (flg & 1) != 0 )
		{
			_drawStringWidthCenter(str,x,y);
	    }		
	    else
	    {
			_drawStringWidth(str,x,y);
		}
	}

	private void drawString_sub_key(GameLib app,string str,int x,int y,int type,int key_req)
	{
	    int add = 0;
		// key_req 0 disables the check. Otherwise, when the key bit (1L << key_req) is held in joy
		// but is not a new press in joyTrg, the text is drawn 3 pixels right and down.
		if( key_req != 0 && (app.joyTrg & (1L<<key_req)) == 0 )
		{
		    if( ( app.joy & (1L<<key_req)) != 0 )
		    	add = 1;
		}
		
	    if( add != 0 )
		    drawString_sub(app,str,x+3,y+3,type);
		else
		    drawString_sub(app,str,x,y,type);
	}

	private void drawString_sub_font(GameLib app, string str, int x, int y, int type, int f_size)
	{
		int num;
		// Scales font_size by f_size percent (150 with size 20 gives 30) and draws. It then
		// restores the font with the value setFont returned.
		num = setFont(0, (font_size * f_size) / 100 );
	    drawString_sub(app,str,x,y,type);
		setFont(0,num);
	}

	/// <summary>
	/// Interprets type bits: 1 centers the text, 2 draws it twice one pixel apart, 4 outlines it in
	/// app.huti_col at four one-pixel offsets, and 8 adds a shadow one pixel down-right in
	/// app.shadow_col. Bit 2 wins over 4, and 4 wins over 8. Every draw is shifted down by
	/// app.fonty.
	/// </summary>
	private void drawString_sub(GameLib app,string str,int x,int y,int type)/*　文字列描画  */
	{
	    int type2 = 0;
	    
	    //タイプがセンタリング、中心に置く
	    if( (type&1) != 0 )
	    	type2 |= 1;

	    if( (type&2) != 0 )
	    {
		    j_drawString(app,str,x,y+app.fonty,type2);
		    j_drawString(app,str,x+1,y+app.fonty,type2);
		}
		else if( (type&4) != 0 )
		{
			_setColor(app.huti_col);
			j_drawString(app,str,x-1,y+app.fonty,type2);
			j_drawString(app,str,x,y+app.fonty-1,type2);
			j_drawString(app,str,x+1,y+app.fonty,type2);
			j_drawString(app,str,x,y+app.fonty+1,type2);
			// Resetting through __setColor puts back the current color saved in shared_data and
			// sets now_alpha to 100.
			__setColor(app,shared_data.now_col);
			j_drawString(app,str,x,y+app.fonty,type2);
			
		}
		else if( (type&8) != 0 )
		{
			_setColor(app.shadow_col);
		    j_drawString(app,str,x+1,y+1+app.fonty,type2);
			__setColor(app,shared_data.now_col);
			j_drawString(app,str,x,y+app.fonty,type2);
		}
		else
		{
		    j_drawString(app,str,x,y+app.fonty,type2);
		}

	}
	
	/// <summary>
	/// Draws the text one character at a time with a fixed advance of ofx. Centering is done here
	/// by moving x left by half the total width. For example, "ABC" with ofx 10 centered at 100
	/// starts at 85. type2 stays 0, so individual characters are never centered. The outline uses
	/// two-pixel offsets.
	/// </summary>
	private void drawString_sub(GameLib app,string str,int x,int y,int type,int ofx)/*　文字列描画  */
	{
	    int type2 = 0;
	    int i;
	    
	    //タイプがセンタリング、中心に置く
	    if( (type&1) != 0 )
	    {
			x -= (str.Length)*ofx/2;
	    }

	    for(i = 0;i < str.Length;i++ )
	    {
		    if( (type&2) != 0 )
		    {
			    j_drawString(app,str.Substring(i,1),x,y+app.fonty,type2);
			    j_drawString(app,str.Substring(i,1),x+1,y+app.fonty,type2);
			}
			else if( (type&4) != 0 )
			{
				_setColor(app.huti_col);
				j_drawString(app,str.Substring(i,1),x-2,y+app.fonty,type2);
				j_drawString(app,str.Substring(i,1),x,y+app.fonty-2,type2);
				j_drawString(app,str.Substring(i,1),x+2,y+app.fonty,type2);
				j_drawString(app,str.Substring(i,1),x,y+app.fonty+2,type2);
				__setColor(app,shared_data.now_col);
				j_drawString(app,str.Substring(i,1),x,y+app.fonty,type2);
				
			}
			else if( (type&8) != 0 )
			{
				_setColor(app.shadow_col);
			    j_drawString(app,str.Substring(i,1),x+1,y+1+app.fonty,type2);
				__setColor(app,shared_data.now_col);
				j_drawString(app,str.Substring(i,1),x,y+app.fonty,type2);
			}
			else
			{
			    j_drawString(app,str.Substring(i,1),x,y+app.fonty,type2);
			}
			x += ofx;
		}

	}
	
	

	
	

	/// <summary>
	/// Uses the same cell-to-rectangle math as id_drawImageNum but draws through
	/// drawAtPointMapBuff_Write.
	/// </summary>
	private void drawImageNum(GameLib app,int idx,int x,int y)		/*　指定された番号のイメージ部分を描画　*/
	{
	    if( idx >= SYS_KEY_BUTTON_ON ) return;
	    int sx = idx % app.map_cel_line_x;
	    sx *= app.map_cel_size;
	    int sy = idx / app.map_cel_line_x;
	    sy *= app.map_cel_size;

	    drawAtPointMapBuff_Write(shared_data.map_write_texture,x,y,sx,sy,app.map_cel_size,app.map_cel_size,1);
	}


	private void _drawImageNum(GameLib app,int idx,int x,int y)		/*　指定された番号のイメージ部分を描画　*/
	{
	    java__drawImageNum(idx,x,y);
	}



	private void fillCircle(GameLib app,int x,int y,int rx,int ry)
	{
		// Corner sizes equal to the full width and height make the rounded rectangle an ellipse in
		// the box centered on x,y. For example, rx 10 and ry 5 give a 20 by 10 box starting at
		// x−10, y−5.
		fillRoundRect( x-rx,y-ry,rx*2,ry*2,rx*2,ry*2 );
	}


	private void fillRectHalf(GameLib app,int x,int y,int z,int wh,int ht,int color)
	{
	    // alpha_mode 0 and 1 map to flg 1 and 2, and any other mode maps to 3.
	    if( shared_data.alpha_mode == 0 )
	    {
		    fillRectPoly(x,y,z,wh,ht,color,1);
		}
		else if( shared_data.alpha_mode == 1 )
		{
		    fillRectPoly(x,y,z,wh,ht,color,2);
		}
		else
		{
		    fillRectPoly(x,y,z,wh,ht,color,3);
		}
	}

	private void fillRectPoly(int x,int y,int z,int wh,int ht,int color,int flg)
	{
		// drawPoly_col takes colors as an array, so the single color is wrapped in a one-element
		// array.
		int[] wcol = new int[1];
		wcol[0] = color;
		drawPoly_col(x,y,wh,ht,0,wcol,wcol.Length,flg);
	}

	private void fillTriangleHalf(GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
	{
	    // Uses the same alpha_mode to flg mapping as fillRectHalf.
	    if( shared_data.alpha_mode == 0 )
	    {
		    fillTrianglePoly(x1,y1,x2,y2,x3,y3,z,color,1);
		}
		else if( shared_data.alpha_mode == 1 )
		{
		    fillTrianglePoly(x1,y1,x2,y2,x3,y3,z,color,2);
		}
		else
		{
		    fillTrianglePoly(x1,y1,x2,y2,x3,y3,z,color,3);
		}
	}

	private void fillTrianglePoly(int x1,int y1,int x2,int y2,int x3,int y3,int z,int color,int flg)
	{
		// Vertices are packed as x,y pairs in the order given.
		int[] pot = new int[6];
		int[] wcol = new int[1];

		pot[0] = x1;
		pot[1] = y1;
		
		pot[2] = x2;
		pot[3] = y2;

		pot[4] = x3;
		pot[5] = y3;

		wcol[0] = color;
		drawTriangle_col(pot,pot.Length,0,wcol,wcol.Length,flg);
	}

	private void drawLinePoly(int x,int y,int x2,int y2,int z,int color,int flg)
	{
		// The color is split into 0xRRGGBB channels and drawn with the fourth setColor argument at
		// 0.
		setColor( (color>>16)&0x0ff , (color>>8)&0x0ff , (color>>0)&0x0ff ,0);
		_drawLine(x,y,x2,y2);
	}

    /// <summary>
    /// Draws a pie or ring segment as a fan of triangles around cen_x,cen_y, split into 20 equal
    /// angle steps. The color blends from col toward col2 by i/20. For example, red going from 255
    /// to 0 at step 10 gives 255 + (−2550 / 20) = 128.
    /// </summary>
    private void fillCirclePoly2(int rx,int ry,int cen_x,int cen_y,int z,int col,int col2,float fast_angle,float angle_max,int flg)
    {
	    float acus,aend,angle_box;
	    int x1,y1,x2,y2;
	    int r = (col >> 16)&0x0ff;
	    int g = (col >> 8)&0x0ff;
	    int b = (col >> 0)&0x0ff;
	    int r2 = (col2 >> 16)&0x0ff;
	    int g2 = (col2 >> 8)&0x0ff;
	    int b2 = (col2 >> 0)&0x0ff;
	    int wr,wg,wb;
	    int i;
	    
	    //アングル
	    //上を起点にする。
	    fast_angle -= 90.0f;
	    angle_max -= 90.0f;

	    // Float accumulation can yield one extra step; the clamp on aend keeps that last triangle
	    // from passing angle_max.
	    angle_box = (angle_max - fast_angle)/20;
	    i = 0;
	    for(acus = fast_angle;acus <= angle_max;acus += angle_box)
	    {
		    //右回転
		    aend = acus+angle_box;
			
			//補正
			if( aend > angle_max )
				aend = angle_max;
			
			wr = r + (((r2-r)*(int)i)/20);
			wg = g + (((g2-g)*(int)i)/20);
			wb = b + (((b2-b)*(int)i)/20);

		    // cos_get and sin_get take whole degrees, so fractional step angles are truncated
		    // before the lookup.
		    x1 = (int)(cos_get((int)acus)*rx/_KEY_DIR_2);
		    y1 = (int)(sin_get((int)acus)*ry/_KEY_DIR_2);
		    x2 = (int)(cos_get((int)aend)*rx/_KEY_DIR_2);
		    y2 = (int)(sin_get((int)aend)*ry/_KEY_DIR_2);		    
		    fillTrianglePoly(x1+cen_x,y1+cen_y,x2+cen_x,y2+cen_y,cen_x,cen_y,z,(wr<<16)+(wg<<8)+(wb<<0),flg);
		    i++;
		}
	}

	//カレントにも代入
	private void __setColor(GameLib app,int col)
	{
		// Keeps shared_data.now_col in step with the drawing color so drawString_sub can restore
		// it after an outline or shadow. This form resets now_alpha to 100.
		_setColor(col);
		shared_data.now_col = col;
		shared_data.now_alpha = 100;
	}

	//カレントにも代入
	private void __setColor(GameLib app,int col,int a)
	{
		// The two-argument form records the given alpha as well.
		_setColor(col,a);
		shared_data.now_col = col;
		shared_data.now_alpha = a;
	}

	private void setHutiColor(GameLib app,int col)
	{
		// Read by drawString_sub for the type 4 outline.
		app.huti_col = col;
	}
	
	private void setShadowColor(GameLib app,int col)
	{
		// Read by drawString_sub for the type 8 shadow.
		app.shadow_col = col;
	}



	//選択肢を出しても問題のない描画方式
	private void draw_ptn_key2(gameSystem.GameLib app,string str,int x,int y,int key,int idx,int csr,int sel)
	{
		// Passes sel through with window mode 0, whereas draw_ptn_key passes sel as 0 and forwards
		// win_mode.
		draw_ptn_key_sub(app,str,x,y,186,58,key,idx,csr,sel,0);
    }
    
    	private void draw_ptn_key(gameSystem.GameLib app,string str,int x,int y,int key,int idx,int csr,int win_mode=0)
	{
		draw_ptn_key_sub(app,str,x,y,186,58,key,idx,csr,0,win_mode);
    }

}
