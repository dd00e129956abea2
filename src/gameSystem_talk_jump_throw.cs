/*
 * Works on a grid of 60-unit tiles to decide where a character can talk, jump or be moved.
 * talk_chk_sub probes corner points of a character's box in a direction, records a tile or
 * character hit for each probe and returns the nearest one. map_floor_chk counts corner tiles that
 * fall in attribute bands of app.atrWlk. hedge_hit_chk, L_hit_chk and blk_hit_chk test a box
 * against strips or corner squares of one tile. ply_jump_chk_sub and chr_throw_chk_sub step ahead
 * from the leading corners and compare tile heights with the character's corner heights; on
 * success they write a destination into app.ply_act_mov_pos, the throw check by way of
 * app.throw_chk_pos.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Each row is indexed by direction. Its entries are corner codes (0 top-left, 1 +width, 2
	/// +height, 3 both) for the leading edge. Callers read index j, so a row shorter than the loop
	/// count will throw: the diagonals 4 to 7 (右上, 左上, 左下, 右下) hold three, as mov_hit_chk and
	/// talk_chk_sub read three for them, the third being the corner the diagonal leads with.
	/// </summary>
	private sbyte[][]	move_point_tbl = {
		new sbyte[]{2, 3},
		new sbyte[]{0, 1},
		new sbyte[]{1, 0},
		new sbyte[]{2, 3},
		new sbyte[]{0, 2, 1},
		new sbyte[]{2, 3, 0},
		new sbyte[]{1, 3, 2},
		new sbyte[]{1, 2, 3},
		new sbyte[]{0, 3},
		new sbyte[]{0, 2},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0, 3},
		new sbyte[]{3},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{1, 2},
	};
	/// <summary>
	/// Four-corner variant of move_point_tbl, read as move_point_tbl2[vec &amp; 3] by talk_chk_sub
	/// when it probes four points and by map_floor_chk, so only rows 0 to 3 are reached.
	/// </summary>
	private sbyte[][]	move_point_tbl2 = {
		new sbyte[]{2, 3, 0, 1},
		new sbyte[]{0, 1, 2, 3},
		new sbyte[]{1, 0, 0, 0},
		new sbyte[]{0, 1, 1, 0},
		new sbyte[]{0, 2, 0, 2},
		new sbyte[]{2, 3, 2, 3},
		new sbyte[]{1, 3, 3, 1},
		new sbyte[]{1, 2, 1, 2},
		new sbyte[]{0, 3, 3, 0},
		new sbyte[]{0, 2, 0, 2},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0, 3},
		new sbyte[]{3},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{0},
		new sbyte[]{1, 2},
	};

	/// <summary>
	/// Per-direction offset for ply_jump_chk_sub: [0] is added to the player's object x and [1] to
	/// its y before looking ahead from the second corner. It is read only in the odd-direction
	/// branch.
	/// </summary>
	private short[][] jmp_chk_hosei_tbl = {
		new short[]{ 0, 59},
		new short[]{ 0, 1},
		new short[]{ 1, 0},
		new short[]{ 0, 1},
		new short[]{ 8, 0},
		new short[]{ 51, 0},
		new short[]{ 8, 0},
		new short[]{ 0, 0},
		new short[]{ 0, 0},
		new short[]{ 0, 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0, 0},
		new short[]{ 51, 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0},
		new short[]{ 0, 0},
	};
	/// <summary>
	/// Read as chr_ver_chk_tbl[work_vec[0]][work_vec[1]] only when both codes are below 4, so only
	/// the first four rows and columns are reached. The value 0 to 3 picks which edge of the
	/// character snaps to the 60 grid. Example: corner codes 0 then 1 read row 0, column 1, which
	/// holds 1, so chr_eve_pos_y becomes gchr_y / 60 * 60.
	/// </summary>
	private short[][] chr_ver_chk_tbl = {
		new short[]{ 0, 1, 0, 3},
		new short[]{ 1, 0, 0, 3},
		new short[]{ 0, 0, 0, 0},
		new short[]{ 0, 0, 1, 0},
		new short[]{ 2, 0, 2, 0},
		new short[]{ 0, 3, 0, 3},
		new short[]{ 3, 0, 3, 0},
		new short[]{ 0, 0, 0, 0},
		new short[]{ 0, 0, 0, 0},
		new short[]{ 0, 0, 0, 0},
	};

	// ===============================
	// キャラクターのスペース上対決判定
	// ===============================
	// 引数： int キャラクタ番号
	// 引数： short 対象位置X
	// 引数： short 対象位置Y
	// 引数： sbyte 向き
	// 引数： int 判定モード
	// 引数： int 判定除外キャラ番号
	// 引数： int 判定距離
	// ===============================
	// 戻り値： int 発見キャラ番号
	// ===============================
	private int talk_chk_sub(GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist)
	{
		int
			i,
			j,
			k,
			l,
			n,
			m,
			m_num,
			chk_ok,
			og,
			og2,
			disX,
			disY,
			hamX,
			res_num,
			emit_num,
			chk_num,
			yohaku,
			chk_ply,
			map_num_store3;
		// Per probe j: [0] is the hit (a tile value or a character index, -1 for none). [1] and
		// [2] are tile coordinates or the probe point. [3] is the kind: 0 tile, 1 character, 2 the
		// character equal to worp_chr_idx when worp_ret changed from -1.
		int		[][]	store = new	int[4][];
		// Corner codes of accepted lowest-band tile hits, in hit order. The value 4 marks an empty
		// slot, which keeps chr_ver_chk_tbl from being read with it.
		sbyte			[]work_vec = new sbyte[4];
		int				req, chk_ret;
		int				siz_x, siz_y;
		int				dunto;
		int				dy;

		for( i = 0; i < 4; store[i++] = new int[4] );

		chk_ok = 0;
		// Width and height minus one, so corner codes 1 to 3 land on the last pixel inside the box
		// rather than the first pixel past it.
		yohaku = app.gchr_atr_size_x[num] - 1;
		hamX = app.gchr_atr_size_y[num] - 1;
		res_num = 0;
		emit_num = 0;
		m_num = 0;
		req = -1;
		chk_ret = 0;
		chk_ply = 2;
		dy = 0;
		// The SYS_KEY_BUTTON_ON bit is removed so the mode comparisons below see the bare value.
		// It is kept in dy and passed back in the flags for gctrl_chr_idx_search.
		if( (mode & SYS_KEY_BUTTON_ON) != 0 ) {
			mode &= ~SYS_KEY_BUTTON_ON;
			dy = SYS_KEY_BUTTON_ON;
		}
		// ==================
		// 中心
		// ==================
		if( mode == 1 ) {
			// Mode 1 moves the probe origin ahead by the character's speed in direction vec.
			x = (short)muki_pos_get2( app, 0, x, vec,
				app.gchr_spd[num] );
			y = (short)muki_pos_get2( app, 1, y, vec,
				app.gchr_spd[num] );
		}
		// chk_ret is used here only as a flag that forces four-corner probing for character 0
		// while ply_efe_num is 1 and ply_efe_cnt is positive.
		if( num == 0 && app.ply_efe_num == 1
			&& app.ply_efe_cnt > 0 ) {
			chk_ret = 1;
		}
		// chk_ply is the number of corners probed: 2 by default and 3 for diagonals 4 to 7 outside
		// mode 0. It becomes 4 for modes 3 and up, for flag 0x8000, or when chk_ret is set; that
		// case reduces vec to the facing direction 0 to 3. A positive req from mov_flo_dis_chk
		// later stops probing at the first lowest-band tile.
		if( mode >= 3 || (app.gchr_flg[num] & 0x8000) != 0 || chk_ret != 0 ) {
			chk_ply = 4;
			vec = (sbyte)(app.gchr_muki[num] & 3);
			req = mov_flo_dis_chk( app, num, 0, 0 );
		} else if( vec >= 4 && mode != 0 ) {
			chk_ply = 3;
		}
		// ==================
		// 四方向
		// ==================
		for( j = 0; j < chk_ply; j++ ) {
			l = x;
			k = y;
			store[j][0] = -1;
			work_vec[j] = 4;
			chk_num = (int)( chk_ply != 4 ? move_point_tbl[(int)vec][j] :move_point_tbl2[vec&3][j] );
			switch( chk_num ) {
			case 1:
				l += yohaku;
				break;
			case 2:
				k += hamX;
				break;
			case 3:
				l += yohaku;
				k += hamX;
				break;
			}
			n = l / 60;
			m = k / 60;
			if( n < 0 || n >= app.map_size_x
			 || m < 0 || m >= app.map_size_y ) {
				continue;
			}
			if( mode == 3 || mode == 99 ) {
				map_num_store3 = map_hit_get( app, num, n, m, 0 );
				if( map_num_store3 > 0 ) {
					// Only tiles from atrWlk[21] up to atrWlk[7] count; when atrWlk[7] is 0 the
					// upper bound drops to atrWlk[3] or atrWlk[5]. Accepted values then split into
					// three sub-bands, cut at atrWlk[3], atrWlk[5] and atrWlk[7].
					if( (map_num_store3 >= app.atrWlk[21]
					 && map_num_store3 <= app.atrWlk[7])
						|| (app.atrWlk[7] == 0
						 && map_num_store3 >= app.atrWlk[21]
						 && (map_num_store3 <= app.atrWlk[3] || map_num_store3 <= app.atrWlk[5])) ) {
						if( mode != 99 ) {
							// The reference point is the box centre, pushed down by a quarter of
							// the height, and is compared per axis with the tile centre n * 60 +
							// 30. Mode 99 takes it from the probe origin instead of the character.
							// Example: y 120 with height 60 gives og2 = 120 + 30 + 15 = 165.
							og = app.gchr_x[num] + (yohaku + 1) / 2;
							og2 = app.gchr_y[num] + (hamX + 1) / 2;
						} else {
							og = x + (yohaku + 1) / 2;
							og2 = y + (hamX + 1) / 2;
						}
						og2 += (hamX + 1) / 4;
						disX = sub_dis_get2( app, og, 0,
							n * 60 + 30, 0 );
						disY = sub_dis_get2( app, 0, og2,
							0, m * 60 + 30 );
						if( map_num_store3 <= app.atrWlk[3] ) {
							// Lowest band. A hit on probe 1 drops probe 0's record if probe 0
							// started a middle-band run. A positive req stops probing here without
							// recording anything.
							app.worp_on_flg = 1;
							if( j == 1 && m_num > 0 ) {
								store[0][0] = -1;
							}
							if( req > 0 ) { break; }
							int
								wko_w, wko_h;
							// Acceptance window on each axis. It is 30 units, narrowed by one
							// movement step for characters 0 and 1 while now_mov_flg is positive.
							// Example: if cel_move_cnt were 6, the window would be 30 - 10 = 20.
							if( num < 2 ) {
								if( app.now_mov_flg > 0 ) {
									wko_w = 30 - 60 / cel_move_cnt;
									wko_h = 30 - 60 / cel_move_cnt;
								} else {
									wko_w = 30;
									wko_h = 30;
								}
							} else {
								wko_w = wko_h = 30;
							}
							// Once emit_num is positive, later lowest-band probes are accepted at
							// any distance. For the player, a first hit on a probe after probe 0
							// counts twice.
							if( disX <= wko_w && disY <= wko_h || emit_num > 0 ) {
								work_vec[res_num] = (sbyte)chk_num;
								res_num++;
								store[j][0] = map_num_store3;
								store[j][1] = n;
								store[j][2] = m;
								store[j][3] = 0;
								chk_ok = 1;
								emit_num++;
								if( num == app.plyIdx && j > 0 && emit_num < 2 ) {
									emit_num++;
								}
							}
						} else if( map_num_store3 <= app.atrWlk[5] ) {
							// Middle band. A hit on probe 0 during two- or three-corner probing
							// restarts the loop with four corners: j = -1 becomes 0 after the
							// increment. After that, hits are recorded on probe 0 and while the
							// run counted in m_num lasts. A later-probe hit with no run resets
							// m_num and clears chk_ok unless a lowest-band hit exists.
							if( j == 0 && chk_ply != 4 ) {
								if( vec >= 4 ) {
									vec = (sbyte)(app.gchr_muki[num] & 3);
								}
								chk_ply = 4;
								j = -1;
							} else if( j == 0 || m_num > 0 )
							{
								store[j][0] = map_num_store3;
								store[j][1] = n;
								store[j][2] = m;
								store[j][3] = 0;
								chk_ok = 1;
								m_num++;
							} else {
								if( emit_num == 0 )
									chk_ok = 0;
								m_num = 0;
							}
						} else if( map_num_store3 <= app.atrWlk[7] ) {
							// Highest band. The window is 24 by 40 in mode 3 while warp_chk_flg is
							// set, and 16 by 16 otherwise. A hit inside it ends probing at once.
							if( mode == 3 && warp_chk_flg != 0 ) {
								if( disX <= 24 && disY <= 40 ) {
									store[j][0] = map_num_store3;
									store[j][1] = n;
									store[j][2] = m;
									store[j][3] = 0;
									chk_ok = 1;
									break;
								}
							} else {
								if( disX <= 16 && disY <= 16 ) {
									store[j][0] = map_num_store3;
									store[j][1] = n;
									store[j][2] = m;
									store[j][3] = 0;
									chk_ok = 1;
									break;
								}
							}
						}
					}
				}
			} else if( mode != 99 ) {
				app.worp_ret = -1;
				if( mode == 0 || (app.map_data[n][m] & 0xfff & 0x2000) != 0 ) {
					disX = gctrl_chr_idx_search( app, num,
						(short)l, (short)k,
						0x0080 | dy | mode );
					// Mode 0 keeps only characters whose char_type is 2, 9, 11 or 12, and other
					// modes keep only the remaining types. The hit must also pass chk_scr_area at
					// its own position.
					if( disX != -1 ) {
						if( mode != 0
								&& app.gchr_char_type[disX] != 2
								&& app.gchr_char_type[disX] != 9
								&& app.gchr_char_type[disX] != 11
								&& app.gchr_char_type[disX] != 12
							|| mode == 0
								&& (app.gchr_char_type[disX] == 2
								|| app.gchr_char_type[disX] == 9
								|| app.gchr_char_type[disX] == 11
								|| app.gchr_char_type[disX] == 12)
							) {
							if( chk_scr_area( app, disX,
									(int)app.gchr_x[disX],
									(int)app.gchr_y[disX],
									0, 0 ) ) {
								chk_ok = 1;
								store[j][3] = 1;
								if( app.worp_ret != -1
									 && app.worp_chr_idx == disX ) {
									store[j][3] = 2;
								}
								store[j][0] = disX;
								store[j][1] = l;
								store[j][2] = k;
							}
						}
					}
				} else {
					// Per the note, 0 means the character after self, so only results above 0 are
					// kept.
					disX = chr_hit_chk_sub( app, num, (short)l, (short)k, 0x0000, 0, not_chk );
					if( disX > 0 ) {	// 0:自分の次 1～:通常
						chk_ok = 1;
						store[j][3] = 1;
						if( app.worp_ret != -1
							 && app.worp_chr_idx == disX ) {
							store[j][3] = 2;
						}
						store[j][0] = disX;
						store[j][1] = l;
						store[j][2] = k;
					}
				}
			}
		} // for
		// ==================
		// 四方向判定ここまで
		// ==================
		if( chk_ok <= 0 ) { return -1; }
		// Picks the recorded hit nearest by sub_dis_get, measured from the centre of num to the
		// hit's centre; tiles count as 60-by-60 boxes. A hit must be strictly closer than dist. A
		// dist of -1 is replaced by the distance made from the half-size sums of the first valid
		// hit. Example: two 60-by-60 boxes give sums of 60 and 60. j keeps the winner's kind.
		dunto = dist;
		res_num = -1;
		j = -1;
		og = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		og2 = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		for( i = 0; i < chk_ply; i++ ) {
			int
				yomi_chr;
			yomi_chr = store[i][0];
			if( yomi_chr == -1 ) { continue; }
			if( mode == 99 || mode == 3 || store[i][3] == 0 ) {
				l = store[i][1] * 60;
				k = store[i][2] * 60;
				siz_x = 60;
				siz_y = 60;
			} else {
				l = (int)app.gchr_object_x[yomi_chr];
				k = (int)app.gchr_object_y[yomi_chr];
				siz_x = app.gchr_atr_size_x[yomi_chr];
				siz_y = app.gchr_atr_size_y[yomi_chr];
			}
			if( dunto == -1 ) {
				disX = app.gchr_atr_size_x[num] / 2 + siz_x / 2;
				disY = app.gchr_atr_size_y[num] / 2 + siz_y / 2;
				dunto = sub_dis_get( app, 0, 0, disX, disY );
			}
			chk_num = sub_dis_get( app, og, og2,
				l + siz_x / 2, k + siz_y / 2 );
			if( chk_num >= 0 && chk_num < dunto ) {
				dunto = chk_num;
				res_num = yomi_chr;
				j = store[i][3];
				if( mode == 3 ) {
					app.chr_eve_pos_x = (short)l;
					app.chr_eve_pos_y = (short)k;
				}
			}
		}
		if( mode == 3 || mode == 99 ) {
			if( res_num <= app.atrWlk[3] ) {
				if( mode == 3 ) {
					// Four or more lowest-band acceptances use the character's own position. Two
					// or three, with both corner codes known, snap one edge to the grid through
					// chr_ver_chk_tbl.
					if( emit_num >= 4 ) {
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
					} else if( emit_num > 1 && work_vec[0] < 4 && work_vec[1] < 4 ) {
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
						chk_num = chr_ver_chk_tbl[work_vec[0]][work_vec[1]];
						switch( chk_num ) {
						case 0:
							// Example: gchr_x 130 with yohaku 59 gives 189 / 60 * 60 = 180, the
							// right edge's tile. Case 2 snaps the left edge, and cases 1 and 3
							// snap the top and bottom edges.
							app.chr_eve_pos_x = (short)((app.gchr_x[num] + yohaku) / 60 * 60);
							break;
						case 1:
							app.chr_eve_pos_y = (short)((app.gchr_y[num] / 60 * 60));
							break;
						case 2:
							app.chr_eve_pos_x = (short)((app.gchr_x[num] / 60 * 60));
							break;
						case 3:
							app.chr_eve_pos_y = (short)((app.gchr_y[num] + hamX) / 60 * 60);
							break;
						}
					}
				}
			} else if( res_num <= app.atrWlk[5] ) {
				// A middle-band result needs a long enough run: four recorded corners for vec 0 or
				// 2, and two for other directions.
				if( vec == 2 || vec == 0 ) {
					if( m_num < 4 ) {
						res_num = -1;
					}
				} else if( m_num < 2 ) {
					res_num = -1;
				}
			}
		} else if( res_num != -1 && j > 0 ) {
			if( app.gchr_char_type[res_num] == 2
				 || app.gchr_char_type[res_num] == 9
				 || app.gchr_char_type[res_num] == 11
				 || app.gchr_char_type[res_num] == 12
			) {
				// A target with move_type 5 sets flag 0x8000 on the player, which makes the next
				// talk_chk_sub call probe four corners. A kind 2 target is dropped unless the
				// searcher's centre lies within half its width and half its height of the target's
				// centre.
				if( app.gchr_move_type[res_num] == 5 ) {
					if( num == app.plyIdx ) {
						app.gchr_flg[num] |= 0x8000;
					}
				} else if( j == 2 ) {
					int
						giri,
						giri2,
						chr_x2,
						chr_y2;

					// disY holds half the target width and disX half its height, and each is
					// compared on its matching axis below.
					disY = app.gchr_atr_size_x[res_num] / 2;
					disX = app.gchr_atr_size_y[res_num] / 2;
					chr_x2 = app.gchr_x[res_num] + disY;
					chr_y2 = app.gchr_y[res_num] + disX;
					giri = og - chr_x2;
					if( giri < 0 ) { giri *= -1; }
					giri2 = og2 - chr_y2;
					if( giri2 < 0 ) { giri2 *= -1; }
					if( giri > disY || giri2 > disX ) {
						res_num = -1;
					}
				}
			} else {
				// Targets of other types, except type 1, are dropped when the distance exceeds
				// both their width and their height plus half a movement step, and their weight is
				// a multiple of 10.
				if( app.gchr_char_type[res_num] != 1
					 && dunto > app.gchr_atr_size_x[res_num]
						+ 60 / cel_move_cnt / 2
					 && dunto > app.gchr_atr_size_y[res_num]
						+ 60 / cel_move_cnt / 2
					 && app.gchr_weight[res_num] % 10 == 0 ) {
					res_num = -1;
				}
			}
		}
		return res_num;
	}

	// ===============================
	// マップスペース上の床判定
	// ===============================
	// 引数： int 自分のキャラクター番号
	// 引数： int マップ座標X
	// 引数： int マップ座標Y
	// 引数： int 向き
	// 引数： int 判定フラグ
	// ===============================
	// 戻り値： int 1:該当 0:該当なし
	// ===============================
	private int map_floor_chk( GameLib app, int num, int x, int y, int vec,
			int flg )
	{
		// Probes the four corners from move_point_tbl2[vec & 3]. Lowest-band corners are skipped
		// and middle-band corners are counted; flg 1 returns 1 once all four are counted. flg 2
		// returns 1 at the first highest-band corner while atrWlk[7] read as sbyte is not -1.
		// Every corner must lie on the map, since map_data is indexed without a range check.
		int
			i,
			ac,
			k,
			count_kai,
			txw,
			txh;
		int
			map_num;

		count_kai = 0;
		txw = app.gchr_atr_size_x[num] - 1;
		txh = app.gchr_atr_size_y[num] - 1;
		for( i = 0; i < 4; i++ ) {
			ac = x;
			k = y;
			switch( move_point_tbl2[vec&3][i] ) {
			case 1:
				ac += txw;
				break;
			case 2:
				k += txh;
				break;
			case 3:
				ac += txw;
				k += txh;
				break;
			}
			map_num = app.map_data[ac / 60][k / 60] & 0xfff;
			if( (map_num >= app.atrWlk[21]
			  && map_num <= app.atrWlk[7] )
				|| (app.atrWlk[7] == 0
				 && map_num >= app.atrWlk[21]
				 && map_num <= app.atrWlk[5] ) ) {
				if( map_num <= app.atrWlk[3] ) {
					continue;
				}
				if( map_num <= app.atrWlk[5] ) {
					count_kai++;
					if( flg == 1 && count_kai >= 4 ) {
						return 1;
					}
				} else if( (sbyte)app.atrWlk[7] != -1 && map_num <= app.atrWlk[7]
					&& flg == 2 ) {
					return 1;
				}
			}
		}
		return 0;
	}

	// ===========================
	// 引っかかり判定
	// ===========================
	// 引数： toti
	// 引数： point
	// 引数： souX
	// 引数： souY
	// 引数： disX
	// 引数： disY
	// 引数： mapX
	// 引数： mapY
	private	int hedge_hit_chk( GameLib app,
			int toti, int point, int souX, int souY, int disX, int disY,
			int mapX, int mapY )
	{
		// Sorts each axis so the two corner points form a span, then scales the tile coordinates
		// to pixels. Bands atrWlk[8] to [11] each apply only while their atrWlkCnt is positive;
		// they pick the top, bottom, left or right strip of the tile. A result of -1 means no
		// contact, and chr_throw_chk_sub treats that as not blocked.
		int bai;
		if( souX > disX ) {
			bai = disX;
			disX = souX;
			souX = bai;
		}
		if( souY > disY ) {
			bai = disY;
			disY = souY;
			souY = bai;
		}
		mapX *= 60;
		mapY *= 60;
		// Example: if cel_move_cnt were 6, band 8 covers mapY to mapY + 10 and band 9 covers mapY
		// + 40 to mapY + 60. A miss still returns toti when point has bit 2 (a bottom corner) and
		// the span starts within 60 of the strip.
		if( toti <= app.atrWlk[8]
			 && app.atrWlkCnt[8] > 0 ) {
				if( souY > mapY + 60 / cel_move_cnt
					|| disY < mapY ) {
				if( ( point & 2 ) == 0
				 || souY - (mapY + 60 / cel_move_cnt) > 60 ) {
					return -1;
				}
			}
		} else if( toti <= app.atrWlk[9]
			 && app.atrWlkCnt[9] > 0 ) {
				if( souY > mapY + 60 || disY < mapY + ( 60 - 60 / cel_move_cnt * 2 ) ) {
				if( ( point & 2 ) == 2
				 || mapY + ( 60 - 60 / cel_move_cnt * 2 ) - souY > 60 ) {
					return -1;
				}
			}
		} else if( toti <= app.atrWlk[10]
			 && app.atrWlkCnt[10] > 0 ) {
			if( souX > mapX + 60 / cel_move_cnt || disX < mapX ) {
				if( ( point & 1 ) == 0
				 || souX - (mapX + 60 / cel_move_cnt) > 60 ) {
					return -1;
				}
			}
		} else if( toti <= app.atrWlk[11]
			 && app.atrWlkCnt[11] > 0 ) {
			if( souX > mapX + 60 || disX < mapX + ( 60 - 60 / cel_move_cnt * 2 ) ) {
				if( ( point & 1 ) == 1
				 || mapX + ( 60 - 60 / cel_move_cnt * 2 ) - souX > 60 ) {
					return -1;
				}
			}
		}
		return toti;
	}
	private	int L_hit_chk( GameLib app,
			int toti, int point, int souX, int souY, int disX, int disY,
			int mapX, int mapY )
	{
		// Uses the same span setup as hedge_hit_chk. Bands 13 and 15 test the top or bottom strip.
		// Only on a miss does the x test run, against the left strip up to atrWlk[12] or [14] and
		// the right strip above that, so -1 needs both arms of the L to miss.
		int bai;
		if( souX > disX ) {
			bai = disX;
			disX = souX;
			souX = bai;
		}
		if( souY > disY ) {
			bai = disY;
			disY = souY;
			souY = bai;
		}
		mapX *= 60;
		mapY *= 60;
		if( toti <= app.atrWlk[13]
			 && app.atrWlkCnt[13] > 0 ) {
				if( souY > mapY + 60 / cel_move_cnt
					|| disY < mapY ) {
				if( ( point & 2 ) == 0
				 || souY - (mapY + 60 / cel_move_cnt) > 60 ) {
					if( toti <= app.atrWlk[12]) {
						if( souX > mapX + 60 / cel_move_cnt
						|| disX < mapX ) {
							if( ( point & 1 ) == 0
							 || souX - (mapX + 60 / cel_move_cnt) > 60 ) {
								return -1;
							}
						}
					} else if( souX > mapX + 60 || disX < mapX + ( 60 - 60 / cel_move_cnt * 2 ) ) {
						if( ( point & 1 ) == 1
						 || mapX + ( 60 - 60 / cel_move_cnt * 2 ) - souX > 60 ) {
							return -1;
						}
					}
				}
			}
		} else if( toti <= app.atrWlk[15]
			 && app.atrWlkCnt[15] > 0 ) {
			if( souY > mapY + 60 || disY < mapY + ( 60 - 60 / cel_move_cnt * 2 ) ) {
				if( ( point & 2 ) == 2
				 || mapY + ( 60 - 60 / cel_move_cnt * 2 ) - souY > 60 ) {
					if( toti <= app.atrWlk[14] ) {
						if( souX > mapX + 60 / cel_move_cnt || disX < mapX ) {
							if( ( point & 1 ) == 0
							 || souX - (mapX + 60 / cel_move_cnt) > 60 ) {
								return -1;
							}
						}
					} else if( souX > mapX + 60 || disX < mapX + ( 60 - 60 / cel_move_cnt * 2 ) ) {
						if( ( point & 1 ) == 1
						 || mapX + ( 60 - 60 / cel_move_cnt * 2 ) - souX > 60 ) {
							return -1;
						}
					}
				}
			}
		}
		return toti;
	}
	private	int blk_hit_chk( GameLib app,
			int toti, int point, int x, int y, int sizX, int sizY,
			int mapX, int mapY )
	{
		// Tests the box at (x, y) of size sizX by sizY against one corner square picked by bands
		// atrWlk[16] to [19]. The near sides span one movement step and the far sides two. A
		// result of -1 means no overlap.
		mapX *= 60;
		mapY *= 60;
		if( toti <= app.atrWlk[16]
			 && app.atrWlkCnt[16] > 0 ) {//UL
			if( x > mapX + 60 / cel_move_cnt || x + sizX < mapX
			 || y > mapY + 60 / cel_move_cnt || y + sizY < mapY ) {
				return -1;
			}
		} else if( toti <= app.atrWlk[17]
			 && app.atrWlkCnt[17] > 0 ) {//UR
			if( x > mapX + 60 || x + sizX < mapX + ( 60 - 60 / cel_move_cnt * 2 )
			 || y > mapY + 60 / cel_move_cnt || y + sizY < mapY ) {
				return -1;
			}
		} else if( toti <= app.atrWlk[18]
			 && app.atrWlkCnt[18] > 0 ) {//DL
			if( x > mapX + 60 / cel_move_cnt || x + sizX < mapX
			 || y > mapY + 60 || y + sizY < mapY + ( 60 - 60 / cel_move_cnt * 2 ) ) {
				return -1;
			}
		} else if( toti <= app.atrWlk[19]
			 && app.atrWlkCnt[19] > 0 ) {//DR
			if( x > mapX + 60 || x + sizX < mapX + ( 60 - 60 / cel_move_cnt * 2 )
			 || y > mapY + 60 || y + sizY < mapY + ( 60 - 60 / cel_move_cnt * 2 ) ) {
				return -1;
			}
		}
		return toti;
	}

	// ===========================
	// プレイヤージャンプできるか
	// ===========================
	// 引数： x
	// 引数： y
	// ===========================
	// 戻り値： int 1,2:ジャンプ可 0以下:不可
	private int ply_jump_chk( GameLib app, int x, int y, sbyte vec )
	{
		// Mode 0 allows only direction 3 and writes the landing spot on success.
		return ply_jump_chk_sub( app, x, y, vec, 0 );
	}
	/// <summary>
	/// Probes the player's two leading corners. Each corner's height from gchr_height is compared
	/// with the tile height in the low four bits. asiba_tesuu counts landing tiles in its units
	/// digit and corners standing above their tile in its tens digit. A units count of 2 gives
	/// result 1; a second corner above its tile gives 2, kept only if both corner heights match.
	/// </summary>
	public	int	ply_jump_chk_sub( GameLib app, int x, int y, sbyte vec, int mode )
	{
		int
			i, j,
			res,
			tesuu,
			tesuu_store,
			asiba_tesuu,
			siz_x, siz_y,
			x_w, y_w,
			souX2, souY2,
			chr_x, chr_y,
			map_x, map_y,
			map_num,
			map_heit_chk;
		int			[] sa_h = new int[2];

		res = -1;
		if( mode == 0 && vec != 3 ) {
			return -1;
		}
		if( app.plyIdx == 0 && app.ply_efe_num >= 0 ) {
			return -1;
		}
		siz_x = app.gchr_atr_size_x[app.plyIdx] - 1;
		siz_y = app.gchr_atr_size_y[app.plyIdx] - 1;
		tesuu_store = asiba_tesuu = 0;
		for( i = 0; i < 2; i++ ) {
			int
				work01,
				work02;
			int
				map_x2, map_y2,
				map_num2;

			chr_x = x;
			chr_y = y;
			// tesuu_store is reset for each corner, so the distance written at the end comes from
			// the last corner processed.
			tesuu = tesuu_store = 1;
			switch( move_point_tbl[(int)vec][i] ) {
			case 1:
				chr_x += siz_x;
				break;
			case 2:
				chr_y += siz_y;
				break;
			case 3:
				chr_x += siz_x;
				chr_y += siz_y;
				break;
			}
			map_x = chr_x / 60;
			map_y = chr_y / 60;
			souX2 = chr_x;
			souY2 = chr_y;
			if( chr_x < 0 || chr_y < 0 || map_over_chk( app, app.plyIdx, map_x, map_y ) ) {
				break;
			}
			map_num = app.map_data[map_x][map_y] & 0xfff;
			if( app.atrWlk[20] == 1499
			 || map_num > app.atrWlk[20]
			 || ((vec & 1) == 0 && map_num >= app.atrWlk[1]) ) {
				res = -2;
				break;
			}
			map_heit_chk = app.map_dat_height[map_x][map_y] & 0xf;
			sa_h[i] = app.gchr_height[app.plyIdx][move_point_tbl[(int)vec][i]];
			if( sa_h[i] != map_heit_chk ) {
				map_heit_chk = sa_h[i] - map_heit_chk;
				if( map_heit_chk < 0 ) {
					// The tile is higher than the corner. Only an odd direction onto a tile from
					// atrWlk[1] to atrWlk[20] may be jumped, looking 60 * tesuu ahead. A further
					// tile in that band extends the jump, up to two tiles. Any other tile at or
					// above atrWlk[1] gives -2, a tile lower than the corner counts as a landing,
					// and anything else gives -1.
					if( ( vec & 1 ) == 1
					 && map_num >= app.atrWlk[1]
					 && map_num <= app.atrWlk[20] ) {
						do {
							res = 0;
							work01 = (int)app.gchr_object_x[app.plyIdx];
							work02 = (int)app.gchr_object_y[app.plyIdx];
							if( i > 0 ) {
								work01 += jmp_chk_hosei_tbl[(int)vec][0];
								work02 += jmp_chk_hosei_tbl[(int)vec][1];
							}
							souX2 = muki_pos_get( app, 0, (short)work01, (sbyte)vec, 60 * tesuu );
							souY2 = muki_pos_get( app, 1, (short)work02, (sbyte)vec, 60 * tesuu );
							map_x2 = souX2 / 60;
							map_y2 = souY2 / 60;
							if( souX2 < 0 || souY2 < 0 || map_over_chk( app, app.plyIdx, map_x2, map_y2 ) ) {
								res = -2;
								break;
							}
							map_num2 = map_data_get( app, map_x2, map_y2 );
							if( map_num2 >= app.atrWlk[1] ) {
								if( map_num2 <= app.atrWlk[20] ) {
									tesuu++;
									if( tesuu <= 2 ) {
										continue;
									}
								}
								res = -2;
							} else if( sa_h[i] - (app.map_dat_height[map_x2][map_y2] & 0xf) > 0 ) {
								asiba_tesuu++;
							} else {
								res = -1;
							}
							break;
						} while(true);
						if( res == -2 || res == -1 ) {
							break;
						}
						// Moves the sweep start to the last raised tile before the landing; tesuu
						// 2 moves it 60 units ahead.
						souX2 = muki_pos_get( app, 0, (short)chr_x, (sbyte)vec, 60 * (tesuu-1) );
						souY2 = muki_pos_get( app, 1, (short)chr_y, (sbyte)vec, 60 * (tesuu-1) );
						if( asiba_tesuu % 10 == 2 ) {
							tesuu_store = tesuu;
							res = 1;
						}
					} else {
						res = -1;
						break;
					}
				} else {
					if( asiba_tesuu / 10 == 1 ) {
						res = 2;
					}
					asiba_tesuu += 10;
				}
			}
			// Sweeps one tile ahead in movement steps; any character found there gives -3.
			for( j = 0;
				j < 60 / (60 / cel_move_cnt);
				j++ ) {
				x_w = muki_pos_get( app, 0,
					(short)souX2, (sbyte)vec, 60 / cel_move_cnt * j );
				y_w = muki_pos_get( app, 1,
					(short)souY2, (sbyte)vec, 60 / cel_move_cnt * j );
				if( chr_hit_chk( app, app.plyIdx, (short)x_w,
						(short)y_w, 0 ) >= 0 ) {
					res = -3;
					break;
				}
			}
			if( res == -3 ) {
				break;
			}
		}
		if( res == 2 && sa_h[0] != sa_h[1] ) {
			res = -1;
		}
		// For plyIdx 0 the destination goes into entries 2 and 3.
		if( res > 0 && mode == 0 ) {
			app.ply_act_mov_pos[(app.plyIdx + 1)*2] =
				muki_pos_get( app, 0, app.gchr_object_x[app.plyIdx], (sbyte)vec, 60 * tesuu_store );
			app.ply_act_mov_pos[(app.plyIdx + 1)*2+1] =
				muki_pos_get( app, 1, app.gchr_object_y[app.plyIdx], (sbyte)vec, 60 * tesuu_store );
		}
		return res;
	}

	// ==============================
	// ジャンプもしくはキャラ移動先探査処理
	// ==============================
	// 引数： int 判定番号
	// 引数： int 座標何マス先
	// 引数： int Y補正
	// ==============================
	// 戻り値： int 1:許可 それ以外:不許可
	// ==============================
	private	int	chr_throw_chk( GameLib app, int num, int masu, int ofsy )
	{
		int				res;				// 成功1,失敗0

		// On success, characters 0 and 1 get slot (num + 1) * 2 and all others get slot 0.
		res = chr_throw_chk_sub( app, num, masu, ofsy, app.plyIdx );
		if( res == 1 ) {
			if( num < 2 ) {
				app.ply_act_mov_pos[(num + 1)*2] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1)*2+1] = app.throw_chk_pos[1];
			} else {
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}
		return res;
	}
	/// <summary>
	/// Walks num's box from oya's grid-snapped position in oya's facing, one movement step per
	/// iteration, up to masu tiles. Each step tests both leading corners against map bounds,
	/// blocking tiles, edge shapes, characters and heights. A block shrinks masu_work to z, which
	/// ends the loop. x_keisan and y_keisan keep the last accepted position, which becomes
	/// throw_chk_pos. Failures are -1 (off the map), -4 (height step) and -5 (less than one tile,
	/// or no move).
	/// </summary>
	private	int	chr_throw_chk_sub( GameLib app, int num, int masu, int ofsy, int oya )
	{
		int				j,
						z,
						chk_muki,
						siz_x, siz_y,
						grid,
						work,
						working,
						x_keisan_w,
						y_keisan_w,
						x_keisan,
						y_keisan,
						pos_x, pos_y,
						chr_x, chr_y,
						x, y,
						map_x, map_y,
						map_num,
						map_heit_chk,
						masu_work,
						masu_w,
						ofsx,
						stop_flg,
						chk_tes_num,
						res;
		int				[]ax = new int[2];
		int				[]ay = new int[2];
		int				[]map_no = new int[2];
		int				[]muki = new int[2];

		pos_x = pos_y = 0;
		res = 0;
		map_num = 0;
		map_heit_chk = 0;
		ofsx = 0;
		stop_flg = 0;
		chk_tes_num = 0;
		chk_muki = app.gchr_muki[oya];
		siz_x = app.gchr_atr_size_x[num] - 1;
		siz_y = app.gchr_atr_size_y[num] - 1;
		// Rounds to the nearest multiple of 30, with ties rounding up: 44 gives 30, while 45 and
		// 46 give 60.
		grid = 30;
		x_keisan_w = app.gchr_object_x[oya];
		work = x_keisan_w - x_keisan_w / grid * grid;
		if( work < 0 ) { work *= -1; }
		working = ( x_keisan_w / grid + 1 ) * grid - x_keisan_w;
		if( working < 0 ) { working *= -1; }
		if( work < working ) {
			if( work < grid ) {
				x_keisan_w = x_keisan_w / grid * grid;
			}
		} else if( working < grid ) {
			x_keisan_w = ( x_keisan_w + grid - 1 ) / grid * grid;
		}
		x_keisan = x_keisan_w;
		y_keisan_w = app.gchr_object_y[oya] + ofsy;
		work = y_keisan_w - y_keisan_w / grid * grid;
		if( work < 0 ) { work *= -1; }
		working = ( y_keisan_w / grid + 1 ) * grid - y_keisan_w;
		if( working < 0 ) { working *= -1; }
		if( work < working ) {
			if( work < grid ) {
				y_keisan_w = y_keisan_w / grid * grid;
			}
		} else if( working < grid ) {
			y_keisan_w = ( y_keisan_w + grid - 1 ) / grid * grid;
		}
		y_keisan = y_keisan_w;
		if( masu == 0 && num < 2 ) {
			app.throw_chk_pos[0] = app.gchr_x[oya];
			app.throw_chk_pos[1] = app.gchr_y[oya];
			return 1;
		}
		// Six iterations per tile plus two. Offsets are clamped to masu * 60, so masu 2 gives 14
		// iterations with offsets stopping at 120.
		masu_work = masu * 6 + 2;
		for( z = 0; z < masu_work; z++ ) {
			masu_w = 60 / cel_move_cnt * (z + ofsx);
			if( masu_w >= masu * 60 ) {
				masu_w = masu * 60;
			}
			pos_x = muki_pos_get( app, 0, (short)x_keisan_w, (sbyte)chk_muki, masu_w );
			pos_y = muki_pos_get( app, 1, (short)y_keisan_w, (sbyte)chk_muki, masu_w );
			muki[0] = muki[1] = 0;
			stop_flg = 0;
			for( j = 0; j < 2; j++ ) {
				chr_x = pos_x;
				chr_y = pos_y;
				x = x_keisan;
				y = y_keisan;
				switch( move_point_tbl[chk_muki][j] ) {
				case 1:
					chr_x += siz_x;
					x += siz_x;
					break;
				case 2:
					chr_y += siz_y;
					y += siz_y;
					break;
				case 3:
					chr_x += siz_x;
					chr_y += siz_y;
					x += siz_x;
					y += siz_y;
					break;
				}
				map_x = chr_x / 60;
				map_y = chr_y / 60;
				// Leaving the map before any step-over offset returns -1 through the check after
				// the corner loop; later it only stops the walk.
				if( chr_x < 0 || chr_y < 0 || map_over_chk( app, num, map_x, map_y ) ) {
					if( ofsx == 0 ) {
						muki[j] = res = -1;
						break;
					}
					masu_work = z;
					stop_flg = -1;
					continue;
				}
				map_no[j] = app.map_data[map_x][map_y] & 0xfff;
				// Tiles above atrWlk[20] block the walk unless they are above atrWlk[22] and their
				// edge-shape check reports no contact.
				if( map_no[j] > app.atrWlk[20] ) {
					muki[j] = -2;
					if( map_no[j] > app.atrWlk[22] ) {
						if( map_no[j] <= app.atrWlk[11] ) {
							if( hedge_hit_chk( app, map_no[j],
								move_point_tbl[chk_muki][j], x, y,
								chr_x, chr_y, map_x, map_y ) < 0 ) {
								muki[j] = 0;
							}
						} else if( map_no[j] <= app.atrWlk[15] ) {
							if( L_hit_chk( app, map_no[j],
								move_point_tbl[chk_muki][j], x, y,
								chr_x, chr_y, map_x, map_y ) < 0 ) {
								muki[j] = 0;
							}
						} else if( map_no[j] <= app.atrWlk[19] ) {
							if( blk_hit_chk( app, map_no[j],
								move_point_tbl[chk_muki][j],
								pos_x, pos_y, siz_x, siz_y, map_x, map_y ) < 0 ) {
								muki[j] = 0;
							}
						}
					}
					if( muki[j] < 0 ) {
						masu_work = z;
						stop_flg = -1;
					}
				}
				// From the second step on, a character at the corner stops the walk. For num 2 and
				// up, oya, ply_sub_num and type-1 characters are ignored.
				if( num >= 2 ) {
					if( z > 0 ) {
						int chr_hit;
						chr_hit = chr_hit_chk_throw( app, num,
							(short)chr_x, (short)chr_y, 1 );
						if( chr_hit >= 0 && chr_hit != oya
							 && chr_hit != app.ply_sub_num
							 && app.gchr_char_type[chr_hit] != 1 ) {
							masu_work = z;
							stop_flg = -2;
						}
					}
				} else {
					if( z > 0 ) {
						if( chr_hit_chk_throw( app, num,
							(short)chr_x, (short)chr_y, 1 ) >= 0 ) {
							masu_work = z;
							stop_flg = -2;
						}
					}
				}
				ax[j] = (int)app.map_dat_height[map_x][map_y] & 0xf;
				if( ax[j] != app.gchr_height[oya][
								move_point_tbl[chk_muki][j]]
					 && map_heit_chk != 888
					 && muki[j] >= 0 && stop_flg >= 0 ) {
					map_heit_chk = ax[j] - app.gchr_height[oya][
								move_point_tbl[chk_muki][j]];
					// For a higher tile, a band tile in an odd direction with six or more
					// iterations left marks a step-over (99), and otherwise the walk stops. Other
					// higher tiles stop it unless they are exactly one level up within the first
					// two steps. A one-level rise marks 888.
					if( map_heit_chk > 0 ) {
						if( map_no[j] >= app.atrWlk[1]
							 && map_no[j] <= app.atrWlk[20] ) {
							if( masu_work - z >= 6
							 && ( chk_muki & 1 ) == 1 ) {
								muki[j] = 99;
							} else {
								masu_work = z;
								stop_flg = -3;
							}
						} else if( z > 1 || map_heit_chk != 1 ) {
							masu_work = z;
							stop_flg = -4;
						}
						if( map_heit_chk == 1 ) {
							muki[j] = 888;
						}
					} else {
						// For a lower tile, entering a new tile with a height change and fewer
						// than six iterations left stops the walk. ay starts at 0 on each call,
						// while oldMapX and oldMapY persist until ply_status_init.
						if( app.oldMapX[j] != map_x || app.oldMapY[j] != map_y ) {
							if( ay[j] != ax[j]
								&& masu_work - z < 6 ) {
								masu_work = z;
								stop_flg = -5;
							}
							app.oldMapX[j] = map_x;
							app.oldMapY[j] = map_y;
							ay[j] = ax[j];
							chk_tes_num = 0;
						}
						muki[j] = 999;
					}
				}
			}
			if( j < 2 ) {
				return muki[j];
			}
			// Lowering map_num by one flags a corner tile below atrWlk[23] on an unblocked step.
			map_num = app.atrWlk[23];

			if( stop_flg >= 0 ) {
				if( map_no[0] < app.atrWlk[23]
					|| map_no[1] < app.atrWlk[23] ) {
					map_num = app.atrWlk[23] - 1;
				}
			}
			if( stop_flg >= 0 ) {
				if( muki[0] == 888 || muki[1] == 888 ) {
					map_heit_chk = 888;
				}
			}
			if( muki[0] == 999 || muki[1] == 999 ) {
				chk_tes_num++;
			}
			// When corner heights differ near the end, the walk falls back to the last accepted
			// position and ends. This happens unless a corner tile lies below atrWlk[23] with no
			// one-level rise; a one-level rise gives -4.
			if( ax[0] != ax[1]
				&& ( masu_work - z < 6
					|| map_no[0] < app.atrWlk[23]
					&& map_no[1] < app.atrWlk[23] ) ) {
				if( map_num == app.atrWlk[23] || map_heit_chk == 888 ) {
					pos_x = x_keisan;
					pos_y = y_keisan;
					if( map_heit_chk == 888 ) {
						res = -4;
					}
					break;
				}
			} else if( stop_flg < 0 ) {
				pos_x = x_keisan;
				pos_y = y_keisan;
				if( map_heit_chk == 888 ) {
					map_heit_chk = 0;
					res = -4;
					break;
				}
			} else if( ax[0] == ax[1]
				 && muki[0] != 99 && muki[1] != 99 ) {
				// chk_tes_num counts steps since a lower tile was entered. Level steps are
				// accepted when it is 0 or at least 6.
				if( chk_tes_num == 0 || chk_tes_num >= 6 ) {
					x_keisan = pos_x;
					y_keisan = pos_y;
				}
			}
			// A step-over reruns the same z with ofsx one larger, so the position keeps advancing
			// while the loop ends one iteration sooner. A one-level rise caps the walk at seven
			// iterations.
			if( muki[0] == 99 || muki[1] == 99 ) {
				if( chk_muki == 1 || chk_muki == 3 ) {
					ofsx++;
					masu_work--;
					z--;
				}
			} else if( map_heit_chk == 888 ) {
				masu_work = 7;
			}
		}
		if( res < 0 ) {
			return res;
		}
		if( masu_work * ( 60 / cel_move_cnt ) < 60 ) {
			return -5;
		}
		if( pos_x == app.gchr_object_x[oya]
		 && pos_y == app.gchr_object_y[oya] ) {
			return -5;
		}
		app.throw_chk_pos[0] = (short)pos_x;
		app.throw_chk_pos[1] = (short)pos_y;

		return 1;
	}


	/// <summary>
	/// Clears the per-corner tile memory used by chr_throw_chk_sub and six ply_act_mov_sub entries.
	/// </summary>
	private	void	ply_status_init( GameLib app )
	{
		int
			i;

		for( i = 0; i < 2; i++ ) {
			app.oldMapX[i] = app.oldMapY[i] = 0;
		}
		for( i = 0; i < 6; app.ply_act_mov_sub[i++] = 0 );
	}

	/// <summary>
	/// Returns true for every input.
	/// </summary>
	private	bool	psh_chk( GameLib app, int num )
	{
		return true;
	}
	/// <summary>
	/// chr_hit_chk_throw differs from this only by passing 1 instead of 0; both exclude no
	/// character (-1).
	/// </summary>
	public	int	chr_hit_chk( GameLib app, int num, short x, short y, int mod )
	{
		return chr_hit_chk_sub( app, num, x, y, mod, 0, -1 );
	}
	private	int	chr_hit_chk_throw( GameLib app, int num, short x, short y, int mod )
	{
		return chr_hit_chk_sub( app, num, x, y, mod, 1, -1 );
	}
}
