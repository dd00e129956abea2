using UnityEngine;

/*	[scr_sys3.cs]
 *  ゲーム用システムコマンド
 *  
 */


public partial class gameSystem
{


    /// <summary>
    /// Column 7 of each row is compared with attribute or companion levels, and column 3 with
    /// 12.
    /// </summary>
    private short[] zoku_lv_idx = { 1057, 1065, 1073, 1081, 1089 };
    private int[] skl_start_tbl = { 0, 2, 2, 2, 2, 2, 2, 2, 2, 2 };	// 属性0..3,武器種4..9 ごとのスキル開始番号 (属性0: 0 ファイア, 1 ヒール)
    private int[] skl_max_tbl = { 2, 0, 0, 0, 0, 0, 0, 0, 0, 0 };	// 同 スキル数
    /// <summary>
    /// Boundary list read by use_skill_list_set modes 9 to 13 and 18. Entries n and n+1 give a
    /// half-open range of skill numbers, so the list needs one more entry than the highest range
    /// index used.
    /// </summary>
    private int[] skill_start_tbl;
    private sbyte[] otomon_skill_kaihou_lv_tbl = { 0, 0, 20, 40, 60, 80 };	// 使い魔のスキル欄 (otomon_para_tbl の列 8-13) が使える主のＬＶ (ステータスの「ＬＶ(欄-1)*20で解放」)
    private string[] otomon_name = { "スラち", "", "スラすけ" };	// 使い魔の名前 (使い魔番号: otomon_para_tbl の行)

#region Update_Counter
    /// <summary>
    /// Adds to, overwrites or keeps the maximum of the statistic at scr_hensu index idx, depending
    /// on its case, and then caps it. An idx without a case leaves the data untouched but still
    /// reaches the trophy check at the end, so passing such an index only re-evaluates its tier.
    /// </summary>
    private void Update_Counter( gameSystem.GameLib app,
                                 int idx,
                                 int data)
    {
        switch ( idx)
        {
        /*スペランカー70*/
        case 1258:	
        {
			// The add happens first and the cap after. If sint_get then returns 100000010,
			// sint_set writes 99999999. The same add-then-cap pattern serves every counter here
			// that goes through the sint helpers.
			sint_add(	app,								//int add
						app.scr_hensu,						//short[] wk
						1258,								//int idx
						data);								//int val
			
			int data2 = sint_get(app, app.scr_hensu, 1258);	//int get
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1258,99999999);
			}
			break;
		}
        /*スペランカー40*/
        case 1260:
        {
			sint_add(app, app.scr_hensu, 1260, data);

			int data2 = sint_get(app, app.scr_hensu, 1260);
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1260,99999999);
			}
			break;
		}
        /*ダンジョンマップ合計探索数*/
        case 1262:
        {
			sint_add(app, app.scr_hensu, 1262, data);

			int data2 = sint_get(app, app.scr_hensu, 1262);
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1262,99999999);
			}
			break;
		}
        //全滅数
        case 1168:
        {
			sint_add(app, app.scr_hensu, 1168, data);

			int data2 = sint_get(app, app.scr_hensu, 1168);
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1168, 99999999);
			}
			break;
		}
        //最大ダメージ
        case 1173:
        {
            // Keeps a running maximum rather than a sum. data replaces the stored short only when
            // it is larger, and the result is capped at 9999. For example, with 300 stored, data
            // 12000 gives 12000 and then 9999, while data 200 leaves 300.
            if(data > app.scr_hensu[1173])
            {
				app.scr_hensu[1173] = (short)data;
                
				if(app.scr_hensu[1173] >= 9999)
                {
					app.scr_hensu[1173] = 9999;
				}
			}
			break;
		}
        //最大ダメージを受けた回数
        case 1170:
        {
            // Same maximum-and-cap rule as index 1173, kept in its own slot.
            if(data > app.scr_hensu[1170])
            {
				app.scr_hensu[1170] = (short)data;
                if(app.scr_hensu[1170] >= 9999)
                {
					app.scr_hensu[1170] = 9999;
				}
			}
			break;
		}
        //最大HP
        case 1264:
        {
            // Clamps the incoming value to 999999999 before the comparison, so the stored maximum
            // never exceeds that bound. The value is written only when it is larger than what
            // sint_get returns.
            if(data > 999999999)
            {
				data = 999999999;
			}

			int data2 = sint_get(app, app.scr_hensu, 1264);

			if(data > data2)
            {
				sint_set(app, app.scr_hensu, 1264, data);
			}
			break;
		}
        //最大MP 
        case 1171:
        {
            // Same clamp-then-maximum rule as index 1264. For example, data 1200000000 becomes
            // 999999999 and is stored only if the current value is lower.
            if(data > 999999999)
            {
				data = 999999999;
			}

            int data_test = sint_get(app, app.scr_hensu, 1171);
			if(data > data_test)
            {
				sint_set(app, app.scr_hensu, 1171, data);
			}
			break;
		}
        //探索アイテムGET数
        case 1267:
        {
			// Counters kept in a single short slot are summed directly and capped at 9999. The
			// (short) cast is applied to data before the addition.
			app.scr_hensu[1267] += (short)data;
			
			if(app.scr_hensu[1267] >= 9999)
            {
				app.scr_hensu[1267] = 9999;
			}
			break;
		}
        /*ゲームクリア回数*/
        case 1164:
        {
            // Unlike the summed counters, this case overwrites the stored count with data and then
            // caps it, so data here is the new total rather than an increment.
            sint_set(app, app.scr_hensu, 1164, data);
			
			int data_test = sint_get(app, app.scr_hensu, 1164);
			if(data_test >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1164,99999999);
			}
		    break;
		}
        /*あじわい度*/
        case 1246:
        {
			sint_add(app, app.scr_hensu, 1246, data);

			int data2 = sint_get(app, app.scr_hensu, 1246);
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1246,99999999);
			}
			break;
		}
        //AGスタート
        case 1236:
        {
			sint_add(app, app.scr_hensu, 1236, data);

			int data2 = sint_get(app, app.scr_hensu, 1236);
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1236,99999999);
			}
			break;
		}
        //金塊数
        case 1234:
        {
			sint_add(app, app.scr_hensu, 1234, data);

			int data2 = sint_get(app, app.scr_hensu, 1234);
			if(data2 >= 99999999)
            {
				sint_set(app, app.scr_hensu, 1234,99999999);
			}
			break;
		}
        //回復アイテム使用数
        case 1198:
        {
           app.scr_hensu[1198] += (short)data;
			if(app.scr_hensu[1198] >= 9999)
            {
				app.scr_hensu[1198] = 9999;
			}
			break;
		}
        //固有の封印アイテムの使用数
        case 1210:
        {
           app.scr_hensu[1210] += (short)data;
			if(app.scr_hensu[1210] >= 9999)
            {
				app.scr_hensu[1210] = 9999;
			}
			break;
		}
        //ボイス使用数
        case 1200:
        {
           app.scr_hensu[1200] += (short)data;
			// Capped at 38 instead of 9999. For example, 36 stored plus 5 gives 41, which is then
			// set to 38.
			if(app.scr_hensu[1200] >= 38)
            {
				app.scr_hensu[1200] = 38;
			}
			break;
		}
        //ワード使用数
        case 1199:
        {
           app.scr_hensu[1199] += (short)data;
			// Capped at 24 by the same pattern.
			if(app.scr_hensu[1199] >= 24)
            {
				app.scr_hensu[1199] = 24;
			}
			break;
		}
        //転職回数
        case 927:
        {
           app.scr_hensu[927] += (short)data;
			if(app.scr_hensu[927] >= 9999)
            {
				app.scr_hensu[927] = 9999;
			}
			break;
		}
        //転生回数
        case 924:
        {
           app.scr_hensu[924] += (short)data;
			if(app.scr_hensu[924] >= 9999)
            {
				app.scr_hensu[924] = 9999;
			}
			break;
		}
        //レベル上限
        case 1209:
        {
           app.scr_hensu[1209] += (short)data;
			// Capped at 999, as is index 3750 below.
			if(app.scr_hensu[1209] >= 999)
            {
				app.scr_hensu[1209] = 999;
			}
			break;
		}
        // No label marks this index. It uses the same add-then-cap-at-99999999 rule through the
        // sint helpers.
        case 928:
        {
			sint_add( app,
						app.scr_hensu,
						928,
						data);

			int work = sint_get( app,
								app.scr_hensu,
								928);
			if(work >= 99999999)
            {
				sint_set( app,
							app.scr_hensu,
							928,
							99999999);
			}
			break;
		}
        //略称
        case 3750:
        {
           app.scr_hensu[3750] += (short)data;
			
			if(app.scr_hensu[3750] >= 999)
            {
				app.scr_hensu[3750] = 999;
			}
			break;
		}
    }
    
    
    // Runs for every idx, including those with no case above. With a single index, trophy_data_chk
    // checks only that index.
    trophy_data_chk(app, idx);

}
#endregion

    /// <summary>
    /// Re-evaluates achievement tiers: with idx -1 it walks every index in ach_tbl, otherwise it
    /// handles only idx. For each index it first clears the pending record. Cases that own a trophy
    /// then record the previous tier byte through tropy_data_analytics_achivement_req before
    /// writing the new tier into scr_flg, and tropy_data_analytics_achivement_exec compares old and
    /// new. Cases that only read val never call req, so the record stays at -1 and both exec steps
    /// do nothing for them.
    /// </summary>
    private void trophy_data_chk( gameSystem.GameLib app,
                                  int idx)
    {
        int ach_idx;
        int ach_num;
        int cnt;
        long val;

        // Indices checked by a full pass with idx -1. The list includes 1240, 1166 and 1239, which
        // Update_Counter does not change, and leaves out indices such as 1168.
        int[] ach_tbl = new int[]
        {
            1258,
            1260,
            1262,
            1164,
            1173,
            1170,
            1246,
            1264,
            1171,
            1267,
            1240,
            1166,
            1239,
            1210,
            1209
            
        };

        // One pass for a single index; a full check makes ach_tbl.Length passes, 15 here.
        ach_num = 1;
        if(idx == -1)
        {
            ach_num = ach_tbl.Length;
        }

        for( ach_idx = 0; ach_idx < ach_num; ach_idx++)
        {
            if(idx == -1)
            {
                cnt = ach_tbl[ach_idx];
            }
            else
            {
                cnt = idx;
            }

            // Resets hidx and fmem to -1 on each pass, so one index's record never carries into
            // the next index's exec step.
            tropy_data_analytics_achivement_init(app);

            switch (cnt)
            {
            //帰ってきたスペランカー70の階
            case 1258:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1258);

                // Must run before the tier is written. It saves the current flag byte as fmem,
                // which the exec step compares with the new byte to decide whether a trophy is
                // due.
                tropy_data_analytics_achivement_req(app, cnt, 160);
                
                // Tiers are tested from highest down. For example, 60000 sets flag 160 to 2, and a
                // value under 5000 leaves the flag as it was. A value in a lower band writes that
                // lower tier even if the flag held a higher one.
                if(val >= 100000){
                    app.scr_flg[160] = 3;
                }else if(val >= 50000){
                    app.scr_flg[160] = 2;
                }else if(val >= 5000){
                    app.scr_flg[160] = 1;
                }
                break;
            
            //オープンウォー40の階
            case 1260:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1260);
                break;

            //発見したアイテム数
            case 1262:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1262);
                break;

            //クリア回数
            case 1264:
                val = slong_get ( app,
                                  app.scr_hensu,
                                  1264);

                tropy_data_analytics_achivement_req(app, cnt, 163);

                // Same three bands on flag 163, with 7000 as the lowest threshold.
                if(val >= 100000){
                    app.scr_flg[163] = 3;
                }else if(val >= 50000){
                    app.scr_flg[163] = 2;
                }else if(val >= 7000){
                    app.scr_flg[163] = 1;
                }
                break;

            case 1170:
                val = (long)app.scr_hensu[1170];
                break;

            case 1171:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1171);
                break;

            case 1172:
                break;
            ///受けたダメージ最大値
            case 1173:
                // Read directly as a short, matching the single-slot maximum kept by
                // Update_Counter. The bands are 15, 50 and 100 on flag 162.
                val = (long)app.scr_hensu[1173];

                tropy_data_analytics_achivement_req(app, cnt, 162);

                if(val >= 100){
                    app.scr_flg[162] = 3;
                }else if(val >= 50){
                    app.scr_flg[162] = 2;
                }else if(val >= 15){
                    app.scr_flg[162] = 1;
                }
                
                break;
            
            case 1164:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1164);
                break;
            case 1246:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1246);
                break;
            case 1240:
                // Reads the three slots 1240, 1241 and 1242 together through sint_get2.
                val = (long)sint_get2(app, app.scr_hensu, 1240, 1241, 1242);
                break;
            case 1166:
                val = sint_get ( app,
                                 app.scr_hensu,
                                 1166);
                break;
			
              //最深到達の壱の膳
            case 1239:

                // Bands 21, 50 and 100 set flag 164. Update_Counter has no case for this index.
                val = app.scr_hensu[1239];

                tropy_data_analytics_achivement_req(app, cnt, 164);

                if(val >= 100){
                    app.scr_flg[164] = 3;
                }else if(val >= 50){
                    app.scr_flg[164] = 2;
                }else if(val >= 21){
                    app.scr_flg[164] = 1;
                }

                break;

            //買取りの回数
            case 1210:
                val = (long)app.scr_hensu[1210];

                tropy_data_analytics_achivement_req(app, cnt, 165);
                // Only two tiers here: 25 sets flag 165 to 1 and 50 sets it to 2. These match the
                // two trophies from base 24 in tropy_data_achivement_exec.
                if(val >= 50){
                    app.scr_flg[165] = 2;
                }else if(val >= 25){
                    app.scr_flg[165] = 1;
                }

                break;

            //鑑定の回数
            case 1209:
                val = (long)app.scr_hensu[1209];

                tropy_data_analytics_achivement_req(app, cnt, 166);
                // Two tiers on flag 166, at 10 and 20, mapping to trophies 26 and 27.
                if(val >= 20){
                    app.scr_flg[166] = 2;
                }else if(val >= 10){
                    app.scr_flg[166] = 1;
                }

                break;

            //探索アイテム入手数
            case 1267:

                // Bands 50, 100 and 200 set flag 161, which maps to trophies 12 to 14.
                val = (long)app.scr_hensu[1267];

                int item_total = 0;
                for(int i=0; i<map_item_max_tbl.Length; i++)
                {
                    item_total += map_item_max_tbl[i];
                }
                        
                
                tropy_data_analytics_achivement_req(app, cnt, 161);
                if(val >= 200){
                    app.scr_flg[161] = 3;
                }else if(val >= 100){
                    app.scr_flg[161] = 2;
                }else if(val >= 50){
                    app.scr_flg[161] = 1;
                }
                break;

            default:
                break;
           }
           
            //achivementのデータをストアしの為のarrayにpushする
            tropy_data_analytics_achivement_exec(app);
            
        }
    }

    /// <summary>
    /// Marks that no record is pending. Both exec steps test for -1 in hidx to skip their work.
    /// </summary>
    private void tropy_data_analytics_achivement_init(gameSystem.GameLib app)
    {
        trppy_data_ana_ach_hidx = -1;
        trppy_data_ana_ach_fmem = -1;
    }

    /// <summary>
    /// Records which counter and which flag the current pass concerns, and saves the flag's low
    /// byte before the caller changes it. Init does not reset fidx, so fidx only has meaning while
    /// hidx is not -1.
    /// </summary>
    private void tropy_data_analytics_achivement_req( gameSystem.GameLib app, int hidx, int fidx)
    {
        trppy_data_ana_ach_hidx = hidx;
        trppy_data_ana_ach_fidx = fidx;
        // The & 0xff turns the signed byte into a value from 0 to 255, the same form the exec
        // steps use for the current value, so the two compare equal when nothing has changed.
        trppy_data_ana_ach_fmem = app.scr_flg[trppy_data_ana_ach_fidx] & 0xff;

    }

    /// <summary>
    /// Runs the analytics step and then the trophy step. Both read the same pending record and
    /// neither clears it, so the order does not change their inputs.
    /// </summary>
    private void tropy_data_analytics_achivement_exec(gameSystem.GameLib app)
    {
        tropy_data_analytics_exec(app);
        tropy_data_achivement_exec(app);
    }

    /// <summary>
    /// Looks up hidx in ach_ana_tbl. For a matching row, it sends analytics index column 1 + tier -
    /// 1 when the tier byte has changed to a positive value. The table ends with the {-1, -1}
    /// sentinel row, which no pending hidx can match once the guard passes.
    /// </summary>
    private void tropy_data_analytics_exec(gameSystem.GameLib app)
    {
        int[][] ach_ana_tbl = new int[][]
        {
            new int[]{-1, -1},       //番兵
        };

        if(trppy_data_ana_ach_hidx != -1){
            for(int i=0; i<ach_ana_tbl.Length; i++){
                if(ach_ana_tbl[i][0] == trppy_data_ana_ach_hidx){

                    int current = (app.scr_flg[trppy_data_ana_ach_fidx] & 0xff);

                    // A tier of 0 sends nothing, and neither does an unchanged tier, so repeated
                    // checks of the same value report only once.
                    if(trppy_data_ana_ach_fmem != current){
                        if(current > 0){
                            int seg = ach_ana_tbl[i][1] + current -1;
                            analytics_send_idx(app, seg, 1);
                        }
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Awards the trophy for the newly reached tier of the pending counter. Column 0 of
    /// ach_trophy_tbl is the counter index and column 1 is the trophy number of tier 1, so tier n
    /// maps to base + n - 1.
    /// </summary>
    private void tropy_data_achivement_exec(gameSystem.GameLib app)
    {
#region トロフィー用テーブル
        int[][] ach_trophy_tbl = new int[][]
        {
            new int[]{1258, 9},             //2,500m
            new int[]{1267, 12},            //宝箱集め
            new int[]{1173, 15},            //ダメージ
            new int[]{1264, 18},            //クリア回数
            new int[]{1239, 21},            //名探検家
            new int[]{1210, 24},            //宝箱集め
            new int[]{1209, 26},            //鑑定の回数
            new int[]{-1, -1},              //番兵
        };
#endregion
        if(trppy_data_ana_ach_hidx != -1){
            for(int i=0; i<ach_trophy_tbl.Length; i++){
                if(ach_trophy_tbl[i][0] == trppy_data_ana_ach_hidx){

                    int current = (app.scr_flg[trppy_data_ana_ach_fidx] & 0xff);

                    if(trppy_data_ana_ach_fmem != current){
                        if(current > 0){
                            // For example, counter 1258 reaching tier 3 gives seg 9 + 3 - 1 = 11.
                            int seg = ach_trophy_tbl[i][1] + current -1;

                            // Skipped lower tiers are filled in first. For tier 3 on base 9,
                            // trophies 9 and 10 are set when bit_data_get on game_center_save
                            // returns 0 for them, and 11 is set below.
                            for(int j=0; j<current-1; j++)
                            {
                                if(bit_data_get( game_center_save, ach_trophy_tbl[i][1]+j, 32) == 0){
                                    scr_trophy_set(app, 0, ach_trophy_tbl[i][1]+j);
                                }
                            }

                            // The trophy for the reached tier is set on every change to a positive
                            // tier, without the bit check used for the lower tiers.
                            scr_trophy_set(app, 0, seg);
                        }
                    }

                    break;
                }
            }
        }
    }

#region スキル一覧表示用データセット
/*===============================*/
/* スキル一覧表示用データセット  */
/*===============================*/
    private void use_skill_list_set(    gameSystem.GameLib app,
                                        int zoku,
                                        int chr,
                                        int mode)
    {
        // Fills app.have_item_list with skill numbers for the menu chosen by mode and sets
        // app.have_item_list_max to the count. chr 0 to 4 reads that character's own attribute
        // slots and ownership bits, and chr 5 and above is handled in the second branch. Ownership
        // comes from sint_bit_get on the 15-slot block at 763 + chr * 15, with skill j at bit j +
        // 1.
        int i;
        int j;
        // One usable level per attribute number. An entry left at -1 means no slot carries that
        // attribute, so it stays below any level requirement of 0 or more.
        int[] level_data = new int[]{ -1, -1, -1, -1, -1};

        /* 最初に0クリア */
        app.have_item_list_max = 0;     //short

        // A negative chr matches neither branch and leaves the list empty, with the count already
        // cleared.
        if( 0 <= chr && chr < 5)
        {
            if( mode <= 2)
            {
                /* 指定した属性のスキル取得 */
                if(app.scr_hensu[1025 + chr * 4] != -1)
                {
                    // Three attribute slots sit at 1025, 1026 and 1027 + chr * 4, each holding an
                    // attribute number or -1. The level stored for that attribute through
                    // zoku_lv_idx, plus one, becomes the usable level, so a stored level 4 gives
                    // 5.
                    level_data[app.scr_hensu[1025 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[1025 + chr * 4]] + chr];
                    level_data[app.scr_hensu[1025 + chr * 4]]++;
                }

                if(app.scr_hensu[1026 + chr * 4] != -1)
                {
                    level_data[app.scr_hensu[1026 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[1026 + chr * 4]] + chr];
                    level_data[app.scr_hensu[1026 + chr * 4]]++;
                    // A second slot overwrites the first slot's level when both have the same
                    // attribute. Its cap at 1009 + chr applies when the attributes differ, or when
                    // this cap exceeds the first slot's cap at 1001 + chr. For example, with both
                    // slots on attribute 0, stored level 4 and caps 2 then 3: 3 > 2, so level 5
                    // drops to 3. With caps 3 then 2, it stays 5.
                    if(app.scr_hensu[1026 + chr * 4] != app.scr_hensu[1025 + chr * 4] ||
                       app.scr_hensu[1009 + chr] > app.scr_hensu[1001 + chr])
                    {
                        if(level_data[app.scr_hensu[1026 + chr * 4]] > app.scr_hensu[1009 + chr])
                        {
                            level_data[app.scr_hensu[1026 + chr * 4]] = app.scr_hensu[1009 + chr];
                        }
                    }
                }

                if(app.scr_hensu[1027 + chr * 4] != -1)
                {
                    level_data[app.scr_hensu[1027 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[1027 + chr * 4]] + chr];
                    level_data[app.scr_hensu[1027 + chr * 4]]++;
                    // The third slot's cap at 1017 + chr applies when its attribute is new, or
                    // when it repeats an earlier slot's attribute and this cap is larger than that
                    // slot's cap.
                    if((app.scr_hensu[1027 + chr * 4] != app.scr_hensu[1026 + chr * 4] &&
                        app.scr_hensu[1027 + chr * 4] != app.scr_hensu[1025 + chr * 4])  ||
                        (app.scr_hensu[1027 + chr * 4] == app.scr_hensu[1025 + chr * 4]  &&
                        app.scr_hensu[1017 + chr] > app.scr_hensu[1001 + chr])           ||
                        (app.scr_hensu[1027 + chr * 4] == app.scr_hensu[1026 + chr * 4]  &&
                        app.scr_hensu[1017 + chr] > app.scr_hensu[1009 + chr]))
                    {
                        if(level_data[app.scr_hensu[1027 + chr * 4]] > app.scr_hensu[1017 + chr])
                        {
                            level_data[app.scr_hensu[1027 + chr * 4]] = app.scr_hensu[1017 + chr];
                        }
                    }
                }

                /* イヤホーンマン用特殊処理 */
                if(chr == 3)
                {
                    // For chr 3, the first three attribute levels are forced to 99 after all slot
                    // processing, so the slot caps do not limit them.
                    level_data[0] = 99;
                    level_data[1] = 99;
                    level_data[2] = 99;
                }

                for( i = 0; i < 4; i++)
                {
                    // Bit i of zoku selects attribute i. With skl_start_tbl and skl_max_tbl as
                    // shown, only bit 0 yields a range, skills 0 and 1, because every other count
                    // is 0.
                    if((zoku & (1 << i)) != 0){
                        int start = skl_start_tbl[i];
                        int end = start + skl_max_tbl[i];

                        for( j = start; j < end; j++)
                        {
                            if( sint_bit_get(app,
                                             app.scr_hensu,
                                             763 + chr*15,
                                             15,
                                             j+1) != 0)
                            {
                                // Mode 2 lists every owned skill regardless of level or column 3.
                                // Mode 1 also drops rows whose column 3 is 12 or more.
                                // Mode 0 keeps all that meet the level. Negative modes match none
                                // of these and list nothing.
                                if( level_data[i] >= skill_data_tbl[j][7] ||
                                    mode == 2)
                                {
                                    if( mode == 2 ||
                                        (mode == 1 && skill_data_tbl[j][3] < 12) ||
                                        (mode == 0))
                                    {
                                        // have_item_list is written with no bounds check, so its
                                        // size must cover the longest list any mode can produce.
                                        app.have_item_list[app.have_item_list_max++] = (short)j;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if( mode == 4)
            {
                // Mode 4 ignores attribute and level. It lists every owned skill below
                // 120 whose column 3 is under 12.
                for( j = 0; j < 120; j++)      //全部
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763 + chr*15,
                                     15,
                                     j+1) != 0)
                    {
                        if( skill_data_tbl[j][3] < 12 )
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)j;
                        }
                    }
                }
            }
            else if( mode == 5)     /* 魔法 */
            {
                // Magic range: skills 72 to 103 that are owned and have column 3 below 12.
                for( j = 72; j < 104; j++)
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763 + chr*15,
                                     15,
                                     j+1) != 0)
                    {
                        if( skill_data_tbl[j][3] < 12)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)j;
                        }
                    }
                }
            }
            else if( 9 <= mode && mode <= 13)
            {
                // Lists owned skills between skill_start_tbl[mode - 9] and the next entry; mode
                // 10, for example, reads entries 1 and 2. There is no level or column 3 filter.
                for( j = skill_start_tbl[mode - 9]; j < skill_start_tbl[(mode-9) + 1]; j++)
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763 + chr*15,
                                     15,
                                     j+1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
            }
            else if( mode == 14)
            {
            }
            else if( mode == 19){
                // Mode 14 lists nothing. Mode 19 covers skills 104 to 119 and reads the block at
                // 763 whatever chr is, so it always checks chr 0's ownership bits.
                for( j = 104; j < 120; j++)
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763,
                                     15,
                                     j+1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
            }
            else if( mode == 17)    /* スキル交換用 */
            {
                for( i = 0; i < 4; i++)
                {
                    if((zoku & (1 << i)) != 0){
                        int start = skl_start_tbl[i];
                        int end = start + skl_max_tbl[i];

                        for( j = start; j < end; j++)
                        {
                            if( sint_bit_get(app,
                                             app.scr_hensu,
                                             763 + chr*15,
                                             15,
                                             j+1) != 0)
                            {
                                // Modes 17 and 18 produce one entry per skill in the range: the
                                // skill number when owned, otherwise the number plus 999. Callers
                                // can tell missing skills by values of 999 or more; unowned skill
                                // 1, for example, becomes 1000.
                                app.have_item_list[app.have_item_list_max++] = (short)j;
                            }
                            else
                            {
                                app.have_item_list[app.have_item_list_max++] = (short)(j+999);
                            }
                        }
                    }
                }
            }
            else if( mode == 18)     /* スキル交換用 */
            {
                // Here zoku is an index into skill_start_tbl, not a bit mask as in mode 17.
                for( j = skill_start_tbl[zoku]; j < skill_start_tbl[zoku+1]; j++)
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763 + chr*15,
                                     15,
                                     j+1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                    else
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)(j+999);
                    }
                }
            }
            else
            {
                // Every remaining mode from 3 up, such as 3, 6 to 8, 15, 16 and 20 or more, lists
                // all owned skills from 72 to 119 with no column 3 filter.
                for( j = 72; j < 120; j++)
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763 + chr*15,
                                     15,
                                     j+1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
            }
        }
        else if( 5 <= chr)
        {
            // For chr 5 and above, mode 19 behaves as it does for chr 0 to 4 and reads block 763.
            if( mode == 19)
            {
                for( j = 104; j < 120; j++)
                {
                    if( sint_bit_get(app,
                                     app.scr_hensu,
                                     763,
                                     15,
                                     j+1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
            }
            else if( zoku != 0)
            {
                for( i = 0; i < 4; i++)
                {
                    if((zoku & (1 << i)) != 0){
                        // With a nonzero zoku, each selected attribute range is listed when column
                        // 7 is at most the level read through scr_hensu[899 + scr_hensu[1211 +
                        // btl_tairetu_idx_get2(app, chr) - 3]], plus one. Ownership bits are not
                        // checked on this path.
                        int start = skl_start_tbl[i];
                        int end = start + skl_max_tbl[i];

                        for( j = start; j < end; j++)
                        {
                            /* まもの個人Lv以下のスキル */
                            if(skill_data_tbl[j][7] <= (app.scr_hensu[899 + app.scr_hensu[1211 + btl_tairetu_idx_get2(app, chr) - 3]] + 1))
                            {
                                app.have_item_list[app.have_item_list_max++] = (short)j;
                            }
                        }
                    }
                }
            }
            else
            {
                // Columns 8 to 13 of row scr_hensu[409 + chr - 5], read through otomon_para_get,
                // are this character's skill slots. A slot is listed when it is not -1 and the
                // level plus one reaches otomon_skill_kaihou_lv_tbl[j - 8]. The first failing slot
                // ends the loop, except in mode 17, which records j - 8 + 999 and goes on. For
                // example, with level plus one at 25, slots 8 to 10 pass, and slot 11 needs 40 and
                // stops the loop.
                for(j=8; j<14; j++)
                {
                    if(otomon_para_get(app, app.scr_hensu[409 + (chr - 5)], j, 0) != -1 &&
                       ((app.scr_hensu[899 + app.scr_hensu[1211 + btl_tairetu_idx_get2(app, chr) - 3]] + 1) >= otomon_skill_kaihou_lv_tbl[j - 8]))
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)otomon_para_get(app, app.scr_hensu[409 + (chr - 5)], j, 0);
                    }
                    else if(mode == 17)     /* スキル交換用 */
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)(j - 8 + 999);
                    }
                    else
                    {
                        break;
                    }
                }
                // This applies in battle when the equipment check with code 159 is nonzero,
                // main_koudou_data[0,1] is 3 and main_koudou_data[0,3] is below 48.
                // That value is then appended unless it is already listed.
                if( app.battle_flg &&
                    soubi_kouka_chk( app,
                                     btl_area_chr_get( app,
                                                       app.btl_chr_area[btl_tidx_get( app, chr)] - 3), 159) != 0)
                {
                    if(app.main_koudou_data[0, 1] == 3)
                    {
                        if(app.main_koudou_data[0, 3] < 48)
                        {
                            for(i=0; i<app.have_item_list_max; i++)
                            {
                                if(app.have_item_list[i] == app.main_koudou_data[0, 3])
                                {
                                    break;
                                }
                            }
                            // i equals have_item_list_max only when the search loop ran to the end
                            // without finding a match.
                            if(i == app.have_item_list_max)
                            {
                                app.have_item_list[app.have_item_list_max++] = app.main_koudou_data[0, 3];
                            }
                        }
                    }
                }
            }
        }
    }
#endregion

#region ＰＣ名前チェンジ用テキスト取得
/*=============================================*/
/* ＰＣ名前チェンジ用テキスト取得 */
/*---------------------------------------------*/
private string get_pname_chg(gameSystem.GameLib app, string name)
{
    string ret_test = string.Empty;
    System.Text.StringBuilder ret = new System.Text.StringBuilder();
    string get_stmp = string.Empty;

    /* 文字列に%があったらキャラ番号を取得 */
    int chr_no = -1;

    //文字列が空じゃなかったら
    if(name != string.Empty)
    {
        for(int i=0, im=name.Length; i<im; i++)
        {
            //文字データにアクセスしま素(1字)
            get_stmp = name.Substring(i, 1);

            //それが%だったら
            if(get_stmp == "%")
            {
                i++;        //次の文字へ
                // With ply_name_tbl[0] set to "Hero", "%P0 wins" becomes "Hero wins". i moves to
                // 'P' and then to '0', and the name is appended in place of "%".
                switch(name[i])
                {                //次の文字抽出
                    case 'P':       //Pだったら

                        i++;        //次の文字へ

                        //数字文字に変換
                        chr_no = int.Parse(name.Substring(i, 1));

                        //PC名の最大になったら
                        if(chr_no < 8)
                        {

                            //%Pの所をPC名に準ずる
                            get_stmp = app.ply_name_tbl[chr_no];
                        }
                    // When d is 8 or more, get_stmp is still "%", so "%" is appended while P and
                    // the digit are skipped; "%P9" yields "%".
                    break;

                    case 'I':       //Iだったらお供魔物

                        i++;        //次の文字へ

                        //数字文字に変換
                        chr_no = int.Parse(name.Substring(i, 1));

                        //お供の数分
                        if(chr_no < app.player_max)
                        {     //主人公を除いてお供の数
                            //お供魔物の番号取得
                            chr_no = app.scr_hensu[430 + chr_no];
                            // The digit selects a companion slot, and scr_hensu[430 + d] gives the
                            // ply_name_tbl index that is used. When d is not below player_max, "%"
                            // is appended and the code is dropped, as in the %P case.
                            get_stmp = app.ply_name_tbl[chr_no];
                        }
                    break;

                    default :
                        // For any other letter, i steps back onto the %, so "%" is appended and
                        // the loop's i++ copies the following character normally; "%x" stays "%x".
                        i--;        //静止コードが無かったら前の文字に戻す
                    break;
                }
            }
            ret.Append(get_stmp);       //最終文に格納
        }

        ret_test = ret.ToString();
    }
    return(ret_test);       //返す＝Stringを＝取得したお供魔物名

}
#endregion

#region セーブデータ用／ＰＣ名前チェンジ用テキスト取得
/*=========================================================*/
/* スロット指定は、主にセーブデータ用 */
/*---------------------------------------------------------*/
private string get_sav_pname_chg(gameSystem.GameLib app, string name, int slot)
{
    string ret_test = string.Empty;
    System.Text.StringBuilder ret = new System.Text.StringBuilder();
    string get_stmp = string.Empty;

    /* 文字列に%があったらキャラ番号を取得 */
    int chr_no = -1;

    //文字列が空じゃなかったら
    if(name != string.Empty)
    {
        for(int i=0, im=name.Length; i<im; i++)
        {
            //文字データにアクセスしま素(1字)
            get_stmp = name.Substring(i, 1);

            //それが%だったら
            if(get_stmp == "%")
            {
                i++;        //次の文字へ
                switch(name[i])
                {                //次の文字抽出
                    case 'P':       //Pだったら

                        i++;        //次の文字へ

                        //数字文字に変換
                        chr_no = int.Parse(name.Substring(i, 1));

                        //PC名の最大になったら
                        if(chr_no < 8)
                        {

                            //%Pの所をPC名に準ずる
                            get_stmp = app.sav_tmp_dat_name[slot][chr_no];
                        }
                    break;


                    default :
                        i--;        //静止コードが無かったら前の文字に戻す
                    break;
                }
            }
            ret.Append(get_stmp);       //最終文に格納
        }

        ret_test = ret.ToString();
    }
    return(ret_test);       //返す＝Stringを＝取得したPC名
}
#endregion

#region キャラ名取得(app.battle_flg参照/コンバート関数)
/*=========================*/
/* キャラ名取得             */
//--------------------------
private string get_chr_name(gameSystem.GameLib app, int chr_no)
{
    // Characters 0 to 3 use ply_name_tbl directly. In battle, characters 5 and up use otomon_name
    // indexed by scr_hensu[409 + chr_no - 5], expanded for % codes. Every remaining case,
    // including chr_no 4 and any chr_no of 5 or more outside battle, falls through to
    // chr_name_tbl[chr_no].
    if(chr_no < 4)
    {
        return app.ply_name_tbl[chr_no];
    }
    else
    {
        if(app.battle_flg)
        {
            if(chr_no >= 5)
            {
                // scr_hensu[409 + chr_no - 5] must be 0 to 2, within the length of otomon_name.
                return(get_pname_chg(app, otomon_name[app.scr_hensu[409 + (chr_no - 5)]]));
            }
        }
    }
    {
        /*  コンバートされた各変数を参照して名前取得 */
        string test_text = get_pname_chg(app, chr_name_tbl[chr_no]);
        return(test_text);
    }
}
#endregion

#region PC名情報の取得
/*===============================================*/
/* 接続PC名情報＃取得管理 */
/*-----------------------------------------------*/
private void name_str_set(gameSystem.GameLib app, int chr_no)
{
    /* 初期化 */
    app.ply_name_tbl[chr_no] = string.Empty;
    
    /* 名前の文字列長だけ回す */
    int count_len;

    // Each character has a 20-slot block in scr_flg starting at 1272 + chr_no * 20. The first slot
    // holds the byte count and the UTF-8 name bytes follow, so a block fits 19 bytes, in the same
    // layout name_data_set writes. For example, chr_no 1 reads its count at 1292 and its bytes
    // from 1293.
    byte[] tmp_byte = new byte[(int)app.scr_flg[1272 + chr_no * 20]];

    for(count_len = 0; count_len < tmp_byte.Length; count_len++)
    {
        // Casting the signed slot back to byte restores the original bit pattern, so a stored -29
        // becomes 0xE3 and multi-byte UTF-8 sequences survive the sbyte storage.
        tmp_byte[count_len] = (byte)app.scr_flg[1272 + chr_no * 20 + 1 + count_len];
    }

    //バイトデータを文字列に変換
    app.ply_name_tbl[chr_no] = System.Text.Encoding.UTF8.GetString(tmp_byte);
}
#endregion

#region ネット上のＰＣ名グローバル情報の格納 
/*===============================================*/
/* ＰＣ名グローバル情報の格納 */
/*-----------------------------------------------*/
private void name_data_set( gameSystem.GameLib app,
                            string name,
                            int chr_no)
{
    /* 初期化 */
    int i = 0;

    /* 文字列から文字配列を作成 */
    byte[] tmp_byte = System.Text.Encoding.UTF8.GetBytes(name);

    //NULLじゃなかったら
    if(tmp_byte != null)
    {
        //セーブデータの格納先に配列の個数SETしてあげる
        app.scr_flg[1272 + chr_no * 20] = (sbyte)tmp_byte.Length;

        /* 配列の数分でるまで */
        for(i=0; i<tmp_byte.Length; i++)
        {
            /* 配列の数を番号代わりに使用して，Name用scr_flgに当てはめていく */
            app.scr_flg[1272 + chr_no * 20 + 1 + i] = (sbyte)(tmp_byte[i] & 0xff);
        }
    }
}
#endregion

#region スキルセットで使用する全角の文字の処理
/*==============================================================*/
/* スキルセットで使用する全角の文字の処理                       */
/*--------------------------------------------------------------*/
private string get_quest_setumei_chg(gameSystem.GameLib app, string name)
{
    // Same %P expansion from ply_name_tbl as get_pname_chg, without %I. Other % codes stay as
    // written, and the same length preconditions apply.
    string ret_test = string.Empty;
    System.Text.StringBuilder ret = new System.Text.StringBuilder();
    string get_stmp = string.Empty;

    int chr_no = 0;

    if(name != string.Empty)
    {
        for(int i=0, im=name.Length; i<im; i++)
        {
            get_stmp = name.Substring(i, 1);

            if(get_stmp == "%")
            {
                i++;        //次の文字へ
                switch(name[i])
                {                //次の文字抽出

                    //PCで使用時だけここで変換処理する
                    case 'P':       //Pだったら

                        i++;        //次の文字へ

                        chr_no = int.Parse(name.Substring(i, 1));

                        //PC名の最大になったら
                        if(chr_no < 8)
                        {

                            //%Pの所をPC名に準ずる
                            get_stmp = app.ply_name_tbl[chr_no];
                        }
                    break;


                    default :
                        i--;        //静止コードが無かったら前の文字に戻す
                    break;
                }
            }
            ret.Append(get_stmp);
        }

        ret_test = ret.ToString();
    }
    return(ret_test);
}
#endregion

#region マップを参照し常時更新、ミニマップの表示
/*=====================================*/
/* minimap                              */
/*-------------------------------------*/
private void mini_map_draw(gameSystem.GameLib app)
{
    // Skips the whole update, including the countdown of both wait timers, while either screenshot
    // timer is running or map_portal_pha is nonzero.
    if((screen_shot_timer > 0) ||
        (screen_shot_timer2 > 0) || (app.map_portal_pha != 0))
    {
        return;
    }

    int i;
    int j;

    int draw_size_x = 0;
    int draw_size_y = 0;

    // These screen-based values are replaced just below, so the area passed on is the full scroll
    // range from scr_min to scr_max, counted in 60-unit cells.
    int x = app.scr_x - ((screen_width + 59) / 60 / 2) * 60;
    int y = app.scr_y - ((screen_height + 59) / 60 / 2) * 60;
    int size_x = ((screen_width + 59) / 60 / 2) * 4 * 60;         /* [MAPBUG対応]自動対応できるように */
    int size_y = ((screen_height + 59) / 60 / 2) * 4 * 60;        /* [MAPBUG対応]自動対応できるように */
    int max_x =  ((screen_width + 59) / 60 / 2) * 4;    /* [MAPBUG対応]自動対応できるように */
    int max_y =  ((screen_height + 59) / 60 / 2) * 4;   /* [MAPBUG対応]自動対応できるように */

#region 　ミニマップ描画＝ 初期省略設定
    // For example, a scroll range of 0 to 1800 gives size_x 1800 and max_x 30.
    x = app.scr_min_x;
    y = app.scr_min_y;
    size_x = app.scr_max_x - x;
    size_y = app.scr_max_y - y;
    max_x = size_x / 60;
    max_y = size_y / 60;

    // Keeps the origin between scr_min_x and scr_max_x - size_x, and falls back to scr_min_x when
    // that upper bound is negative or below the minimum. The y axis below follows the same rule.
    if(x < app.scr_min_x)
    {
        x = app.scr_min_x;
    }
    else if(x > app.scr_max_x - size_x)
    {

        if(app.scr_max_x - size_x < 0)
        {
            x = app.scr_min_x;
        }
        else if(app.scr_max_x - size_x < app.scr_min_x)
        {
            x = app.scr_min_x;
        }
        else
        {
            x = app.scr_max_x - size_x;
        }
    }

    if(y < app.scr_min_y)
    {
        y = app.scr_min_y;
    }
    else if(y > app.scr_max_y - size_y)
    {
        if(app.scr_max_y - size_y < 0)
        {
            y = app.scr_min_y;
        }
        else if(app.scr_max_y - size_y < app.scr_min_y)
        {
            y = app.scr_min_y;
        }
        else
        {
            y = app.scr_max_y - size_y;
        }
    }
#endregion

    i = j = 0;
    // The cell counts are then capped by the range divided by map_cel_size, since max_x was found
    // with a fixed 60. With a range of 1800 and a cell size of 90, draw_size_x becomes 20.
    draw_size_x = max_x;
    draw_size_y = max_y;

    /* マップセルがマックスを超えたら */
    if( (app.scr_max_x - app.scr_min_x)/app.map_cel_size < draw_size_x){

        /* 超えた値を入れる */
        draw_size_x = (app.scr_max_x - app.scr_min_x)/app.map_cel_size;
    }

    if( (app.scr_max_y - app.scr_min_y)/app.map_cel_size < draw_size_y){
        draw_size_y = (app.scr_max_y - app.scr_min_y)/app.map_cel_size;
    }

    // Both wait counters tick down on every call that passes the first check, even when
    // sys_save[65] turns the minimap off, so a wait set while hidden still runs out.
    if(app.mini_map_wait > 0){
        app.mini_map_wait--;
    }

    if(app.mini_map_draw_wait > 0){
        app.mini_map_draw_wait--;
    }


    // Because mini_map_draw_wait is decremented just above, a wait of 3 skips two calls and draws
    // on the third.
    if((app.sys_save[65] == 0) ||           //ミニマップ表示をしないのなら何もしない
       (app.efe_draw_flg != 0) ||           //ゲーム画面がオフの時はミニマップも更新しない
       (app.mini_map_draw_wait > 0))
    {
        return;
    }

    // The draw offset is the negated screen offset, and i and j, both 0, are passed as start
    // values.
    int gx = - screen_ofx,
        gy = -screen_ofy;

    // map_rewrite_flg is passed through unchanged, and this method does not clear it.
    mini_map_write(app,
                   app.map_rewrite_flg,
                   x, y,
                   draw_size_x,
                   draw_size_y,
                   gx, gy,
                   i,
                   j );

    // The overlay is requested at 80 by 80 only when the map has a width and the image at
    // 56 is loaded, i.e. not -1.
    if( app.map_size_x != 0){
        if(shared_data.all_img[(int)56] != -1){
           sys_key_req( KEY_DIR_20,
                        -screen_ofx,
                        -screen_ofy,
                        60  + 20,
                        60  + 20,
                        1,
                        2);
        }
    }
}
#endregion

}
