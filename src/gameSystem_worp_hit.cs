/*
 * Collision, warp and facing helpers for a grid map whose cells are 60 units on a side, all
 * reading and writing the per-character parallel arrays held by the GameLib instance. Floor-moving
 * characters push others they overlap and turn back at cells listed in flo_thk_tbl. Interaction
 * lookups start at gctrl_chr_idx_search, which first asks gctrl_worp_hit_chk; on a hit that call
 * also loads the warp character slot and the makParDat buffer before returning. Otherwise it scans
 * the characters, sometimes recursing with edge-nudge bits. Small helpers test status bits in
 * scr_hensu[4084], map bounds, facing, direction-to-speed conversion and button presses, and
 * run_scr_work_clr resets per-frame counters and map attribute counts.
 */
using UnityEngine;

public partial class gameSystem {


    //指定した座標がフロア位置から出て居ないか
    //num     : いるキャラNo
    //x       : フロア位置から出た疑問X座標
    //y       : フロア位置から出た疑問Y座標
    //----return      : 0 : 無し 1 : 当たり有り( mode != 0 )
    private int mov_flor_hit_chk( GameLib app , int num , int x , int y , int mode ){
		int ccnt;
		int cx , cy ;
		sbyte muki;
		int cru , ccu ;
		int wf;

		// cru/ccu are the mover's right and bottom edges, always taken as a 60x60 box (offsets
		// 0..59) whatever its attribute size.
		muki = app.gchr_move_muki[num] ;
		cru = app.gchr_x[num] + 59 ;
		ccu = app.gchr_y[num] + 59 ;

		// Scans from the highest index down, skipping the mover, the active player, move type 5,
		// the sub character unless bit 0x0002 of scr_hensu[4084] is set, and character 0 while
		// ply_efe_num is 1 and ply_efe_cnt is positive.
		for(ccnt=app.eveChrCnt - 1 ; ccnt >= 0 ;ccnt-- ){
			if(ccnt == num ||
		          ccnt == app.ply_act_num || app.gchr_move_type[ccnt] == 5 ||
		   		 (ccnt == app.ply_sub_num && (app.scr_hensu[4084] & 0x0002) == 0) ||
		   		 (ccnt == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)) {
				continue;
		   	}

			// Only characters passing gchr_chk_life with flag bit 32 clear can be hit.
			if( gchr_chk_life( app , ccnt ) == true && (app.gchr_flg[ccnt] & 32) == 0 ){
				cx = app.gchr_x[ccnt] + 30 ;
				// The probe point is the other character's horizontal middle (x+30) and a y near
				// its bottom; for example cel_move_cnt 4 gives y + 60 - 15 = y+45.
				cy = app.gchr_y[ccnt] + 60 - 60 / cel_move_cnt ;
				if( cx >= app.gchr_x[num] && cx <= cru && cy >= app.gchr_y[num] && cy <= ccu ){
					// A nonzero mode makes this a pure query: the first overlap returns 1 with no
					// side effects.
					if( mode != 0 ){
						return    1;
					}
					app.now_mov_flg = 4;

					// Bit 0x0080 is raised only for the duration of the gctrl_gchr_move call and
					// cleared right after it.
					app.gchr_flg[ccnt] |= 0x0080;
					if(app.plyIdx == ccnt ){
						app.flo_ply_sub_flg = 2;
					}
					// The pushed character moves in the mover's direction at the mover's speed.
					gctrl_gchr_move( app , ccnt , muki , app.gchr_spd[num] , 4 , app.gchr_spd[num] , 1 );
					app.gchr_flg[ccnt] &= ~0x0080;
					if(ccnt == 0 && ply_status_chk( app , 0) == true){
						// When character 0 is pushed and status 0 is set, the active player is
						// carried along on top of it: same x, and y = pushed y - (height - 1) + 8,
						// e.g. 300 - 59 + 8 = 249 for height 60.
						wf = app.gchr_y[ccnt] - (app.gchr_atr_size_y[app.ply_act_num] + -1) + 8;
						app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[ccnt];
						app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)wf;
						if(app.ply_act_num < 2){
							// The 16.16 fixed-point position copies are updated only for indices
							// below 2.
							app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
							app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
						}
					}

					if( ccnt == app.ply_sub_num ){
						app.ply_sub_mov_flg = 1 ;
					}
				}
			}
		}
		// Mode 0 also returns 0 after pushing, so only mode != 0 callers can learn of a hit from
		// the result.
		return    0;
	}

    //フロアのキャラ移動ルーチン
    //num : キャラのNo
    //x   :  X 座標
    //y   :  Y 座標
    //return      : 無し
    private void mov_flor_think( GameLib app , int num , int x , int y )
	{
		int thkid ;
		int chkp;
		sbyte muki;

		// The table row comes from gchr_think_val: column 2 picks horizontal (0) or vertical
		// travel, columns 3 and 4 hold the two cells to shuttle between, and column 5 reloads
		// gchr_think_cnt.
		thkid = app.gchr_think_val[num];
		muki = app.gchr_move_muki[num] ;

		// 現在地 ( 現在のマス目判定 )
		if(flo_thk_tbl[thkid][2 ] == 0 ){
			chkp = app.gchr_bef_x[num] ;
			// Direction 2 travels toward smaller x and 0 toward larger; once x reaches or passes
			// the target in gchr_bef_x, the character snaps onto it.
			if((muki == 2 && x <= chkp)||(muki == 0 && x >= chkp )){			//  現在地(60単位 ) で停止するかチェック
				app.gchr_x[num] = app.gchr_object_x[num] = (short)chkp;
				chkp /= 60 ;
				// Next target is the other endpoint: with columns 3 and 4 holding 2 and 5,
				// arriving at x=120 (cell 2) gives the new target 5*60=300.
				chkp = (chkp != flo_thk_tbl[thkid][3] ? flo_thk_tbl[thkid][3] : flo_thk_tbl[thkid][4] );
				app.gchr_think_cnt[num]  = (sbyte)flo_thk_tbl[thkid][5];
				app.gchr_bef_x[num] = (short)(chkp * 60);
				// Adding 2 and masking with 3 reverses the direction: 0 and 2 swap, as do 1 and 3.
				app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 0x0002)& 0x0003);
			}
		}
		else
		{
			chkp = app.gchr_bef_y[num] ;
			// Vertical version: direction 1 travels toward smaller y and 3 toward larger.
			if((muki == 1 && y <= chkp)||(muki == 3 && y >= chkp )){			//  現在地(60単位 ) で停止するかチェック
                app.gchr_y[num] = app.gchr_object_y[num] = (short)chkp;
				chkp /= 60 ;
				chkp = (chkp != flo_thk_tbl[thkid][3] ? flo_thk_tbl[thkid][3] : flo_thk_tbl[thkid][4] );
				app.gchr_think_cnt[num]  = (sbyte)flo_thk_tbl[thkid][5];
				app.gchr_bef_y[num] = (short)(chkp * 60);
				app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 0x0002)& 0x0003);
			}
		}
	}

    //指定したキャラクター同士の当たり判定
    private int chr_succes_chk( GameLib app , int num , int idx , int mod ){
		int nx , ny ;		// コリジョン位置
		int ix , iy ;		// コリジョン位置
		int ds;

		// Mode 0 compares centres; a size of zero or less counts as 60, and size 60 gives a half
		// offset of 59/2 = 29.
		if(mod == 0)
        {
			int cols_x = (app.gchr_atr_size_x[num] <= 0?60:app.gchr_atr_size_x[num] - 1);
			int cols_y = (app.gchr_atr_size_y[num] <= 0?60:app.gchr_atr_size_y[num] - 1);
			nx = app.gchr_x[num] + (cols_x / 2) ;
			ny = app.gchr_y[num] + (cols_y / 2) ;
			cols_x = (app.gchr_atr_size_x[idx] <= 0?60:app.gchr_atr_size_x[idx] - 1);
			cols_y = (app.gchr_atr_size_y[idx] <= 0?60:app.gchr_atr_size_y[idx] - 1);
			ix = app.gchr_x[idx] + (cols_x / 2) ;
			iy = app.gchr_y[idx] + (cols_y / 2) ;
			ds = sub_dis_get( app , nx , ny , ix , iy );
			// A sub_dis_get result of 16 or less between the two centres is a hit.
			if(ds <= 16 )
            {
                return 1;
			}
		}
		else
        {
			// Other modes test inclusive box overlap; only idx, not num, must pass gchr_chk_life
			// with flag bit 32 clear.
			nx = app.gchr_x[num] + ( app.gchr_atr_size_x[num] - 1 ) ;
			ny = app.gchr_y[num] + ( app.gchr_atr_size_y[num] - 1  );
			if( gchr_chk_life( app , idx ) == true && (app.gchr_flg[idx] & 32) == 0 )
			{
				ix = app.gchr_x[idx] + (app.gchr_atr_size_x[idx]  - 1 );
				iy = app.gchr_y[idx] + ( app.gchr_atr_size_y[idx]  - 1  );
				if( app.gchr_x[num] <= ix && nx >= app.gchr_x[idx] && app.gchr_y[num] <= iy && ny >= app.gchr_y[idx] )
				{
					return 1;
				}
			}
		}
		return    0;
	}

    //プレイヤーの状態フラグのチェック
    private bool ply_status_chk( GameLib app , int flg ){
		// Flags 0 to 4 map to bits 12, 4, 8, 2 and 0x80 of scr_hensu[4084]. Any other
		// value returns false.
		if(flg == 0 ){
			// Mask 12 makes flag 0 true when either of the bits tested separately by flags 1 and 2
			// is set.
			if((app.scr_hensu[4084] & 12) != 0 ){
				return true;
			}
		}else
		if(flg == 1 ){
			if((app.scr_hensu[4084] & 0x0004) != 0 ){
				return true;
			}

		}else
		if(flg == 2 ){
			if((app.scr_hensu[4084] & 0x0008) != 0 ){
				return true;
			}

		}else
		if(flg == 3 ){
			if((app.scr_hensu[4084] & 0x0002) != 0 ){
				return true;
			}

		}else
		if(flg == 4 ){
			if((app.scr_hensu[4084] & 0x0080) != 0 ){
				return true;
			}
		}
		return   false ;
	}

    //指定したキャラクターがマップオーバーしているかどうかをチェックする
    //----return      : false：正常 true：異常
    private bool map_over_chk( GameLib app , int num , int x , int y )
    {
		int i ;
		int mnx, mny, mcx, mcy ;

		// x and y are cell coordinates; by default the whole map is allowed.
		mnx = mny = 0 ;
		mcx = app.map_size_x ;
		mcy = app.map_size_y ;

		// A non-negative view-area index narrows the bounds to that area's scroll limits,
		// converted to cells.
		i = gctrl_v2_chr_view_idx_area_get( app , num);
		if(i >= 0)
        {
			mnx = app.v2_scr_min_x[i] / 60;
            mny = app.v2_scr_min_y[i] / 60;
            mcx = app.v2_scr_max_x[i] / 60;
            mcy = app.v2_scr_max_y[i] / 60;
        }

		// Upper bounds are exclusive: a max of 600 gives cell limit 10, so x=10 is already out.
		if(x < mnx || x >= mcx || y < mny || y >= mcy )
        {
			return   true;
		}
		return   false;
	}

    // ワープ範囲内ならTRUE
	private bool worp_area_in_chk( GameLib app , int num , int i )
    {
		bool  rtn;
		int nx , ny ;								//  コリジョン位置
		int ix , iy ;								//  コリジョン位置
		int kx , ky ;
		int wx , wy ;
		int mx , my ;
		int cru , ccu ;
		int sx , sy ;
		int ds , dis ;
		int wlk , wlk_cnt , hit ;

		rtn = false ;
		kx = ky = 0 ;

		// nx/ny is the character's centre, compared against the warp's centre cru/ccu.
		nx = app.gchr_x[num] + (app.gchr_atr_size_x[num] / 2) ;
		ny = app.gchr_y[num] + (app.gchr_atr_size_y[num] / 2) ;

		ix = nx ;
		iy = ny ;

		wx = app.worp_atr_size_x[i] / 2 ;
		wy = app.worp_atr_size_y[i] / 2 ;

		cru = app.worp_x[i] + wx ;
		ccu = app.worp_y[i] + wy ;

		mx = nx - cru ;
		if(mx < 0 ){
			mx *= -1 ;
		}
		my = ny - ccu ;
		if(my < 0 ){
			my *= -1 ;
		}

		// The character's centre must lie strictly inside the warp's half extents on both axes.
		if(mx < wx && my < wy )
        {
			sx = app.gchr_atr_size_x[num] / 2 + wx ;
			sy = app.gchr_atr_size_y[num] / 2 + wy ;

			// It is then in range when its centre distance is below the distance of the summed
			// half sizes, both measured by sub_dis_get.
			dis = sub_dis_get( app , 0 , 0 , sx , sy );
			ds = sub_dis_get( app , nx , ny , cru , ccu );
			if(ds >= 0 && ds < dis )
            {
				kx = 1 ;
				ky = 1 ;
			}
		}

		if(kx == 1 && ky == 1 ){
			rtn = true;
		}else
		if(kx != 0 && iy == app.worp_y[i] - 30)
        {		//  丁度足元をチェック
			wlk = app.atrWlk[9] ;
			wlk_cnt = app.atrWlkCnt[9] ;
			if(wlk_cnt > 0)
            {
				// Checks the cell under the character: column from the centre x, row from the
				// centre y rounded up; a map_hit_get value inside the atrWlk[9] range counts as in
				// range.
				mx = ix / 60 ;
				my = (iy + 59) / 60 ;
				hit = map_hit_get( app , num ,  mx , my , 0 );
				if (hit >= wlk && hit < wlk + wlk_cnt)
                {
					rtn = true ;
				}
			}
		}
		return   rtn ;
	}


    //ワープの当たりチェック
    //n     : num キャラNo x 当たりX座標 y 当たりY座標 mode 当たりパターン
    //return      : ワープキャラＮｏ ( キャラタイプ1ならワープＮｏ ) -1 : 無し
    private int gctrl_worp_hit_chk(GameLib app , int num, short x, short y, int mode)
	{
		int cnt, i, k, cru;
		// Only the player or a character of type 1 can trigger a warp; any other caller sets the
		// warp character's flag to 17 and gets -1.
		if( num != app.plyIdx && app.gchr_char_type[num] != 1 )
        {
			app.gchr_flg[app.worp_chr_idx] = 17;
			return    -1;
		}
		// Warps are scanned from the highest index down, and entries with flag 0 are skipped.
		for (cnt = app.worp_chr_cnt - 1 ; cnt >= 0; cnt--)
        {
			if (app.worp_flg[cnt] == 0)
            {
				continue;
			}
			// Each warp box is widened by 15 on every side, so a warp at x=120 of width 60 accepts
			// x from 105 to 194; status bit 8 hides warps whose parameter count is not 3 from
			// non-type-1 callers, and mode 1 lets worp_hani_chk accept a point anyway.
			if ((x < app.worp_x[cnt] - 15
                 || x >= app.worp_x[cnt] + app.worp_atr_size_x[cnt] + 15
                 || y < app.worp_y[cnt] - 15
                 || y >= app.worp_y[cnt] + app.worp_atr_size_y[cnt] + 15
                 || (app.worp_para_cnt[cnt] != 3 && (app.scr_hensu[4084] & 8) != 0 && app.gchr_char_type[num] != 1))
				&& (mode != 1 || !worp_hani_chk(app, x, y, cnt)))
            {
                continue;
            }

            // Type 1 callers get the warp index itself, with no state changed.
            if (app.gchr_char_type[num] == 1)
            {
                return cnt;
            }
            // The first warp whose box matches decides: failing worp_area_in_chk returns -1
            // without trying lower indices.
            if (!worp_area_in_chk(app, num, cnt))
            {
                return -1;
            }

            int idx;

            // With scr_flg[37] set and scr_hensu[4031] > 0, a live special-2 character
            // (index 2 and up) covering the point can veto the player's warp. Only the first such
            // character, by descending index, is consulted.
            if (num == app.plyIdx
                && (app.scr_flg[37] != 0)
                && (app.scr_hensu[4031] > 0))
            {
                for (i = app.eveChrCnt - 1; i >= 2; i--)
                {
                    if (app.gchr_spc[i] != 2
                         || !gchr_chk_life(app, i)
                         || (app.gchr_flg[i] & 32) != 0
                         || x < app.gchr_x[i]
                         || x >= app.gchr_x[i] + app.gchr_atr_size_x[i]
                         || y < app.gchr_y[i]
                         || y >= app.gchr_y[i] + app.gchr_atr_size_y[i])
                    {
                        continue;
                    }
                    k = 0;
                    // The player's warp is refused when its move direction runs against the
                    // covering character's facing: facing 0 refuses 2, 5 and 6; facing 2 refuses
                    // 0, 4 and 7; facing 3 refuses 1, 5 and 4; facing 1 refuses 3, 6 and 7.
                    switch (app.gchr_muki[i] & 0x03)
                    {
                        case 0:
                            if (app.gchr_move_muki[num] == 2
                             || app.gchr_move_muki[num] == 5
                             || app.gchr_move_muki[num] == 6)
                            {
                                k = 1;
                            }
                            break;
                        case 2:
                            if (app.gchr_move_muki[num] == 0
                             || app.gchr_move_muki[num] == 4
                             || app.gchr_move_muki[num] == 7)
                            {
                                k = 1;
                            }
                            break;
                        case 3:
                            if (app.gchr_move_muki[num] == 1
                             || app.gchr_move_muki[num] == 5
                             || app.gchr_move_muki[num] == 4)
                            {
                                k = 1;
                            }
                            break;
                        case 1:
                            if (app.gchr_move_muki[num] == 3
                             || app.gchr_move_muki[num] == 6
                             || app.gchr_move_muki[num] == 7)
                            {
                                k = 1;
                            }
                            break;
                    }
                    if (k != 0)
                    {
                        return -1;
                    }
                    break;
                }
            }
            // worp_on_flg and worp_hit_idx are set in every mode; mode 4 stops there and only
            // records the hit.
            idx = app.worp_chr_idx;
            app.worp_on_flg = 1;
            app.worp_hit_idx = cnt;
            if(mode != 4)
            {
                    app.gchr_flg[idx]      = 1 ;
                    // The warp character slot is moved onto the warp's position, with make, old,
                    // object and current coordinates all equal.
                    app.gchr_make_x[idx] = app.gchr_old_x[idx] = app.gchr_object_x[idx] = app.gchr_x[idx] = app.worp_x[cnt];
                    app.gchr_make_y[idx] = app.gchr_old_y[idx] = app.gchr_object_y[idx] = app.gchr_y[idx] = app.worp_y[cnt];
                    // Facing values above 3 are wrapped down by 4, e.g. 5 becomes 1.
                    app.gchr_muki[idx]= (sbyte)app.worp_muki[cnt];
                    if( app.gchr_muki[idx]  > 3 )
                    {
                        app.gchr_muki[idx] -= 4 ;
                    }

                    if( idx < 2 )
                    {
                        // Index 0 and 1 also keep 16.16 fixed-point copies, hence the multiply by
                        // 65536.
                        app.ply_fmov_x[idx] = app.gchr_x[idx] * 65536 ;
                        app.ply_fmov_y[idx] = app.gchr_y[idx] * 65536 ;
                        app.ply_fmov_muki[idx] = (sbyte)app.gchr_muki[idx] ;
                    }
                    cru = 0 ;
                    for(;cru < 4;cru++)
                    {
                        // All four facing-indexed height entries get the warp's single height.
                        app.gchr_height[idx][cru] = app.worp_height[cnt] ;
                    }

                    // The warp's parameters are copied into makParDat, with the direction in entry
                    // 2 wrapped like the facing above.
                    app.makParCnt = app.worp_para_cnt[cnt] ;
                    for(cru = 0;cru < app.makParCnt;cru++)
                    {
                        app.makParDat[cru] = app.worp_para[cnt][cru] ;
                    }

                    if( app.worp_para[cnt][2] > 3 )
                    {
                        app.makParDat[2] -= 4 ;
                    }

                    // Flags 2, 4 and 8 are checked in that order and only the first set one
                    // applies: 2 keeps the player's current cell column as destination x, 4 keeps
                    // its cell row, 8 shifts the destination along its direction.
                    if ((app.worp_flg[cnt] & 2) != 0)
                    {
                        app.makParDat[0] = app.gchr_object_x[num] / 60 ;
                    }
                    else if ((app.worp_flg[cnt] & 4) != 0)
                    {
                        app.makParDat[1] = app.gchr_object_y[num] / 60 ;
                    }
                    else if ((app.worp_flg[cnt] & 8) != 0)
                    {
                        // The shift is half of target size plus 60 when the target is wider or
                        // taller than 60 along the travel axis, e.g. width 180 with direction 0
                        // gives 120; otherwise it is 60.
                        if ((app.makParDat[2] == 2 || app.makParDat[2] == 0) && app.worp_target_atr_size_x[cnt] > 60)
                        {
                          cru = (app.worp_target_atr_size_x[cnt] + 60) / 2;
                        }
                        else if ((app.makParDat[2] == 1 || app.makParDat[2] == 3) && app.worp_target_atr_size_y[cnt] > 60)
                        {
                          cru = (app.worp_target_atr_size_y[cnt] + 60) / 2;
                        }
                        else
                        {
                          cru = 60;
                        }
                        // Both destination coordinates go through muki_pos_get with direction
                        // makParDat[2] and the offset cru.
                        app.makParDat[0] = muki_pos_get( app , 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], cru );
                        app.makParDat[1] = muki_pos_get( app , 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], cru );
                    }

                    app.gchr_atr_size_x[idx] = app.worp_atr_size_x[cnt] ;
                    app.gchr_atr_size_y[idx] = app.worp_atr_size_y[cnt] ;

                    app.worpPosAddX = app.worp_x_ofs[cnt] ;
                    app.worpPosAddY = app.worp_y_ofs[cnt] ;

                    // The map name is stored minus one and only when positive, and the bit number
                    // only when positive, so zero leaves the earlier backup value in place.
                    if( app.worp_map_name[cnt]  > 0 )
                    {
                        app.worp_name_bk = (sbyte)(app.worp_map_name[cnt]  - 1) ;
                    }
                    if(app.worp_bit_num[cnt] > 0 )
                    {
                        app.worp_bit_bk = app.worp_bit_num[cnt] ;
                    }
            }
            // The player gets the warp character's index, not the warp index.
            return    idx ;
		}
		return    -1 ;
	}

    private int gctrl_ex_worp_hit_chk(GameLib app , int num, short x, short y)
    {
		int ret ;
		int bkx;
		// Returns -1 outright while now_worp_hit is set.
		if(app.now_worp_hit != 0 ){
			return   -1 ;
		}
		ret = gctrl_worp_idx_search(app , num , x , y );
        bkx = ret;
		// Returns 0 only when the touched warp's direction is above 3, no movement key is held and
		// ply_next_talk_id is not 1000 plus that warp index; warp 3 with ply_next_talk_id 1003
		// gives -1.
		if(ret >= 0 && app.worp_muki[bkx]  > 3 && (app.joy & DEF_KEY_MOVE) == 0 && app.ply_next_talk_id - 1000 != bkx)
        {
			return   0 ;
		}
		return   -1 ;
	}

    //ワープのオブジェクトの当たりのチェック
    private int gctrl_worp_idx_search( GameLib app , int num , short x , short y )
    {
		int i;
		for (i = app.worp_chr_cnt - 1 ; i >= 0; i--)
        {
			if (app.worp_flg[i] == 0)
            {
				continue;
			}
			// The caller's box at x,y uses its own attribute size; the >= tests make touching
			// edges count, so x plus width equal to worp_x is still a hit.
			if (x + app.gchr_atr_size_x[num] >= app.worp_x[i]
                && x < app.worp_x[i] + app.worp_atr_size_x[i]
                && y + app.gchr_atr_size_y[num] >= app.worp_y[i]
                && y < app.worp_y[i] + app.worp_atr_size_y[i])
            {
				return    i;
			}
		}
		return    -1;
	}

    //指定した座標(1マス分)にあるワープのチェック
    public int map_worp_chk( GameLib app , short x , short y )
    {
		int i;
		for (i = app.worp_chr_cnt - 1 ; i >= 0; i--)
        {
			if (app.worp_flg[i] == 0)
            {
				continue;
			}
			// Same overlap test as gctrl_worp_idx_search with a fixed 60x60 cell in place of a
			// character's size.
			if (x + 60 >= app.worp_x[i]
                && x < app.worp_x[i] + app.worp_atr_size_x[i]
                && y + 60 >= app.worp_y[i]
                && y < app.worp_y[i] + app.worp_atr_size_y[i])
            {
				return    i;
			}
		}
		return    -1;
	}

    //指定したキャラクターから特定の範囲内にあるキャラを返す
    //return : -1 ..... 範囲内にいない
    //         0 ~ ....... キャラクターID
    private int gctrl_chr_idx_search(GameLib app , int num, short x, short y, int mode){
		// sub 0 marks a top-level search, the only level that checks warps.
		return   gctrl_chr_idx_search_sub( app , num, x, y, mode, 0);
	}

    private int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub)
    {
		int cnt, step, end;
		int mx, my, mmode, xs, ys, wx, hy, ix, iy;
		int nex;
		int ny , nx  ;
		int pos_flg, worp_skip;

		xs = 0;
		ys = 0;
		pos_flg = 0;
		worp_skip = 0;

		mx = x;
		my = y;
		mmode = mode;
		// wx/hy is the probe point at the middle of a 60x60 box at the caller's position.
		wx = app.gchr_x[num] + 30 ;
		hy = app.gchr_y[num] + 30 ;
		// Mode bit 128 makes the caller's box a single point at x,y; both flag bits are stripped
		// before mode is compared.
		if(( mode & 128 ) != 0 ){
			mode &= ~128 ;
			pos_flg = 1 ;
		}
		if(( mode & SYS_KEY_BUTTON_ON ) != 0 ){
			mode &= ~SYS_KEY_BUTTON_ON ;
			worp_skip = 1 ;
		}

		// With a warp hit, type 1 callers get SYS_KEY_BUTTON_ON instead of an index and worp_ret
		// is set to 1; the call uses mode 0, so a player hit also loads the warp character.
		if(sub == 0 && worp_skip == 0 ){
			cnt = gctrl_worp_hit_chk( app , num , x , y , 0 );
			if(cnt >= 0 ){
				if(app.gchr_char_type[num] == 1 ){
					cnt = SYS_KEY_BUTTON_ON ;
				}
				app.worp_ret = 1 ;
				return   cnt ;
			}
		}

		// Mode 1 scans ascending and every other mode descending; the first match wins, so the
		// order sets priority.
		if(mode == 1 ){
			cnt = 0 ;
			step = 1 ;
			end = app.eveChrCnt ;
		}else{
			cnt = app.eveChrCnt - 1 ;
			step = -1 ;
			end = -1 ;
		}

		ix = x;
		iy = y;
		if(pos_flg == 0 ){
			ix = ix + ( app.gchr_atr_size_x[num]  - 1  ) ;
			iy = iy + ( app.gchr_atr_size_y[num]  - 1  ) ;
		}

		nx = app.gchr_x[num] + ( app.gchr_atr_size_x[num]  / 2 );
		ny = app.gchr_y[num] + ( app.gchr_atr_size_y[num]  / 2 );

		// The sub bits nudge the probe one unit: 1 is +x, 2 is -x, 4 is +y, 8 is -y.
		if((sub & 1) != 0 ){
			wx++ ;
		}else
		if((sub & 2) != 0 ){
			wx-- ;
		}
		if((sub & 4) != 0 ){
			hy++ ;
		}else
		if((sub & 8) != 0 ){
			hy-- ;
		}

		do
        {
			// The caller, the active player, the warp character, dead or 32-flagged
			// characters and type 14 are never returned.
			if(cnt != num && cnt != app.ply_act_num && cnt != app.worp_chr_idx && gchr_chk_life( app , cnt ) == true && (app.gchr_flg[cnt] & 32) == 0 && app.gchr_char_type[cnt] != 14)
            {
				//  イベントキャラ
				if( app.gchr_move_type[cnt] == 5 )
	            {
					// Event characters (move type 5) are hit when the caller's centre is inside
					// them, at top level only.
					if( sub == 0 && nx  >= app.gchr_x[cnt] && nx <= app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt]  - 1) && ny >=  app.gchr_y[cnt] && ny <=  app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt]  - 1) ){
						return   cnt ;
					}
				}
				else
				if(app.gchr_char_type[cnt] == 2 || app.gchr_char_type[cnt] == 9 || app.gchr_char_type[cnt] == 11 || app.gchr_char_type[cnt] == 12 )
	            {
					// For callers 0 and 1, types 2, 9, 11 and 12 need the probe strictly inside
					// half their size: a 60-wide target at x=120 has centre 150, so a probe at 180
					// gives distance 30, not below 30, and is only on the edge.
					if(num < 2 )
	                {	//  PC
						int half_x , half_y , dist_x , dist_y , dx , dy ;
						half_x = app.gchr_atr_size_x[cnt] / 2 ;
						dist_x = app.gchr_x[cnt] + half_x ;
						dx = dist_x = wx - dist_x ;
						if(dist_x < 0 ){
							dist_x *= -1 ;
						}

						half_y = app.gchr_atr_size_y[cnt] / 2 ;
						dist_y = app.gchr_y[cnt] + half_y ;
						dy = dist_y = hy - dist_y ;
						if(dist_y < 0 ){
							dist_y *= -1 ;
						}

						if(dist_x < half_x  && dist_y < half_y)
	                    {
							return   cnt ;
						}

						// A probe lying exactly on an edge records bits that push it away from
						// this character, then repeats the search with that nudge; the repeat
						// result counts only if it names another character.
						if(sub == 0 ){
							if(dist_x <= half_x  && dist_y <= half_y  && ( dist_x == half_x  || dist_y == half_y )){
								if(dist_x == half_x  && dist_y == half_y  ){
									if(dx < 0  ){
										xs |= 0x0002 ;
									}else{
										xs |= 0x0001 ;
									}
									if(dy < 0  ){
										ys |= 0x0008 ;
									}else{
										ys |= 0x0004 ;
									}
								}else
								if(dist_x == half_x ){
									if(dx < 0  ){
										xs |= 0x0002 ;
									}else{
										xs |= 0x0001 ;
									}
								}else
								if(dy < 0  ){
									ys |= 0x0008 ;
								}else{
									ys |= 0x0004 ;
								}
							}

							if(xs != 0 || ys != 0)
							{
								if((nex = gctrl_chr_idx_search_sub( app , num , (short)mx , (short)my , mmode , xs | ys )) != -1 && nex != cnt){
									return   nex ;
								}
								// The bits are cleared so the next candidate starts without them.
								xs = ys = 0 ;
							}
						}
					}
					else
					if(sub == 0 && wx >= app.gchr_x[cnt] && wx <= app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt]  - 1) && hy >=  app.gchr_y[cnt] && hy <=  app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt]  - 1) ){
						// Other callers hit these types when the probe is inside them inclusively,
						// at top level only.
						return   cnt ;
					}
				}
				else if(x <= app.gchr_x[cnt] + (app.gchr_atr_size_x[cnt]  - 1) && ix >= app.gchr_x[cnt] && y <=  app.gchr_y[cnt] + (app.gchr_atr_size_y[cnt]  - 1) && iy >= app.gchr_y[cnt] && sub == 0 ){
					// Every other type is hit by inclusive overlap of the box x..ix, y..iy with
					// the target's box, at top level only.
					return   cnt ;
				}
			}
			cnt += step ;
        } while (cnt != end);

		// In a nudged repeat only the strict half-size test for callers 0 and 1 can match, so
		// other types always end here.
		return    -1;
	}

    //方向チェック
    //chk   : をチェックする
    //num   : のキャラが
    //muki  :  9999 (方向無し) 以外は 方向パターン適応
    //2 - 0
    //3 - 1
    private bool char_atr_chk( GameLib app , int num , int muki , int chk ){
		int jkey , tarDis = 8 ;
		bool flag = false ;
		int j ;
		sbyte mtkCnt ;
		mtkCnt = app.gchr_mtk_cnt[chk] ;
		// Needs chk's gchr_mtk_cnt and num's gchr_act_cnt both 0, and equal heights read through
		// each character's own facing; muki 9999 skips the range check, which otherwise uses
		// chr_wid_range_chk with distance 8.
		if(mtkCnt == 0 && app.gchr_act_cnt[num] == 0 ){
			//  同じ階かチェック！！
			if(app.gchr_height[num][app.gchr_muki[num] & 0x0003] != app.gchr_height[chk][app.gchr_muki[chk] & 0x0003]){
				return   false;
			}
			//  乗る方向チェックして盤面なら乗る
			if(muki == 9999 ){
				flag = true ;
			}else
			if(chr_wid_range_chk( app , num , chk , muki , tarDis ) != 0 ){
				flag = true ;
			}
		}

		return   flag ;
	}

    //  同一平面上の選択しているキャラ全部と一致するキャラのＩＤを返す
    //  同一平面上に存在するキャラ
    private int char_atr_chk2( GameLib app , int num , int tarDis ){

		int j ;
		// Returns the first type 1 character, by descending index, on the same height, in the
		// screen area, passing gchr_chk_life with flag bit 32 clear and in range; with no match
		// the loop leaves j at -1.
		for(j = app.eveChrCnt - 1; j >= 0; j-- ){
			if(app.gchr_char_type[j] != 1 || j == num || j == app.ply_act_num || j == app.ply_sub_num){
				continue ;
			}
			if((app.gchr_height[j][app.gchr_muki[j]  & 0x0003] == app.gchr_height[num][app.gchr_muki[num]  & 0x0003])
               && chk_scr_area( app , j , app.gchr_x[j] , app.gchr_y[j] , 0 , 0 ) == true
			    && gchr_chk_life( app , j ) == true && (app.gchr_flg[j] & 32) == 0
			    && chr_wid_range_chk( app , num , j , 127 , tarDis ) != 0 )
                break ;
		}
		return    j;
	}

    //変数の内容をクリアして進める
    private void run_scr_work_clr( GameLib app )
    {
		int i, j ;
		app.spd_mul = 0 ;
		app.gchr_main_sub_flg = 0;

		// Both counters count down toward zero and stop there.
		if(app.scr_move_flg > 0 )
			app.scr_move_flg-- ;

		if(app.move_add_lock > 0 )
			app.move_add_lock-- ;

		for(i = 0;i < app.map_size_x;i++)
        {
			for(j = 0;j < app.map_size_y;j++ )
			{
				// Bit 0x2000 is cleared only in cells whose attribute count is 0; the count is
				// reset afterward, so the bit survives the next pass only if something raises the
				// count again.
				if((app.map_data[i][j]  & 0x2000) != 0 && app.map_atr_cnt[i][j] == 0)
					app.map_data[i][j]  &= ~0x2000 ;

	 			app.map_atr_cnt[i][j] = 0 ;
			}
		}
		app.map_top_obj_wind_flg = 0 ;
		
		ship_btn_ctrl_init( app );
	}

    //指定したキャラクターが見ている方向を求める
    //chr_id  :  向きを判断するキャラ
    //ply_id  : 主人公
    //----return      :  0  右向き～
    //         -1 見えない場所
    private int talk_dir_chk( GameLib app , int chr_id , int ply_id ){
		int     chkdir ;
		int     ofsx, ofsy ;
		int     mix, miy ;

		chkdir = -1 ;

		// Gives -1 when flag bit 128 is set or the image number is outside 0..59.
		if( (app.gchr_flg[chr_id] & 128) == 0
		 && app.gchr_image_num[chr_id] >= 0
		 && app.gchr_image_num[chr_id] <= 59 ){

			// For 60x60 characters the direction comes from the offset to the player along the
			// dominant axis, with ties going vertical: 120 right and 30 above gives 2; equal
			// positions stay -1.
			if((app.gchr_atr_size_x[chr_id] == 60 )&&(app.gchr_atr_size_y[chr_id] == 60 ))
			{
				mix = ofsx = app.gchr_x[chr_id] - app.gchr_x[ply_id];
				miy = ofsy = app.gchr_y[chr_id] - app.gchr_y[ply_id];
				if (mix < 0)
					mix = mix * -1;
				if (miy < 0)
					miy = miy * -1;
				if( mix > miy)
					ofsy = 0;
				else
					ofsx = 0;

				if( ofsx > 0 )
					chkdir = 2;
				else
				if( ofsx < 0 )
					chkdir = 0;

				if( ofsy > 0 )
					chkdir = 1;
				else
				if( ofsy < 0 )
					chkdir = 3;
			}
			else
			{
				// Other sizes just report the character's own facing.
				chkdir = app.gchr_muki[chr_id];
			}
		}
		return   chkdir;
	}

    /* 向きからX方向の移動量を求める */
    private int muki_spd_x_get( GameLib app , int muki , int spd ){
		int mov ;
		mov = 0 ;
		switch( muki ){
			case    0:			/*  右向き～     */
				mov = spd ;
				break ;
			case    2:			/*  ←向き～     */
				mov = -spd ;
				break ;
			case    4:			/*  右上向き～     */
			case    7:			/*  右下向き～     */
				// Diagonals move at 49152/65536 = 0.75 of the speed: speed 8 gives 6, or -6 when
				// negated after truncation; directions 1 and 3 give 0.
				mov = spd * 49152 / 65536;
				break ;
			case    5:			/*  左上向き～     */
			case    6:			/*  左下向き～     */
				mov = -( spd * 49152 / 65536) ;
				break ;
		}
		return    mov ;
	}

    /* 向きからY方向の移動量を求める */
    private int muki_spd_y_get( GameLib app , int muki , int spd ){
		int mov ;
		mov = 0 ;
		switch( muki ){
			case    3:			/*  ↓向き～     */
				mov = spd ;
				break ;
			case    1:			/*  ↑向き～     */
				mov = -spd ;
				break ;
			case    6:			/*  左下向き～     */
			case    7:			/*  右下向き～     */
				// Same scaling for y; directions 0 and 2 give 0.
				mov = spd * 49152 / 65536;
				break ;
			case    4:			/*  右上向き～     */
			case    5:			/*  左上向き～     */
				mov = -( spd * 49152 / 65536);
				break ;
		}
		return    mov;
	}

    //スイッチONOFF　orかどうかに使う
    private int swt_on_off_chr_chk( GameLib app , int talk_id , int bk_talk_id ){
		int chk = 0 ;

		// Returns 1 only for two valid ids whose images are 69 and 70 in either order and which
		// share the same position.
		if( talk_id != -1 && bk_talk_id != -1 ){
			if( (app.gchr_image_num[talk_id] == 69 && app.gchr_image_num[bk_talk_id] == 70 )
				 || (app.gchr_image_num[talk_id] == 70 && app.gchr_image_num[bk_talk_id] == 69 ) ){

				if( app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id] ){
					chk = 1 ;
				}
			}
		}
		return   chk ;
	}

    //ヒストリースイッチを見る
    private bool hp_history_btn_chk( int mode ){
		bool stats = false ;
		// Modes 0, 1 and 2 test button indices 8, 9 and 5; any other mode gives false.
		if( mode == 0 ){
			if( Input_GetButtonDown( 8 ) == true ){
				stats = true ;
			}
		}
		else
		if( mode == 1 ){
			if( Input_GetButtonDown( 9 ) == true ){
				stats = true ;
			}
		}else
		if( mode == 2){
			if( Input_GetButtonDown( 5 ) == true ){
				stats = true ;
			}
		}
		return   stats ;
	}
}
