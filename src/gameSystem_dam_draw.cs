/*
 * Runs the per-frame damage display for battles. Each active slot of req_dam_tbl is placed over
 * its target and draws a number or status icon, and while its column 7 is 0 it applies its HP, SP,
 * gold, combo and record effects. A slot is live while column 0 holds a target index and column 3,
 * its remaining frames, is not -1. Column 4 delays the start, column 5 picks the multi-hit offset,
 * and req_dam_tbl_num holds the signed amount: negative for damage, positive for recovery, zero
 * for status displays. Column 2 is the kind and decides what is drawn and which effects run.
 * hako_break_chk separately opens a box enemy once, setting the btl_chr_agl value that dam_draw
 * checks before playing an enemy's hit animation.
 */
using UnityEngine;


/// <summary>
/// ダメージ表示シーケンス.
/// </summary>
public partial class gameSystem {
	
	
	
	
	/// <summary>
	/// Holds 29 values for indexes 0 to 28. The number climbs to 32 at index 9 and falls back to 0
	/// at 18. It then bounces by 4, 6, 4 and 2 and rests at 0 from index 24.
	/// </summary>
	sbyte[] dam_move = { 0, 4, 8, 12, 16, 20, 24, 28, 30, 32, 30, 28, 24, 20, 16, 12, 8, 4, 0, 4, 6, 4, 0, 2, 0, 0, 0, 0, 0 };	// ダメージ数字の跳ね (28 - 残りフレーム)
	/// <summary>
	/// Holds 21 values for indexes 0 to 20, growing by 2, so a rising icon ends 40 pixels above its
	/// start.
	/// </summary>
	sbyte[] up_move = { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40 };	// 上昇表示の移動 (20 - 残りフレーム)
	/// <summary>
	/// Eight (x, y) pairs chosen by column 5 of a request, so that column must stay from 0 to 7.
	/// Every x is a multiple of 4, so x / 4 * scl is exact: pair 1 with scl 3 gives x 18 and y -24.
	/// </summary>
	sbyte[] multi_dam_pos = { 0, 0, 24, -24, -24, -12, 16, -48, -16, -60, 32, -36, -32, -72, 0, -84 };	// 多段ヒットごとのダメージ表示位置 (x,y)
	

	//======================================================
	// 関数名 :dam_draw
	// 概  要	:ダメージ表示シーケンス
	// 返　値	:
	// 引　数	:
	// 備　考	:
	//======================================================
	void dam_draw( GameLib app ) {
		// ofx1 and ofy2 hold the target's screen anchor, pos and ofy1 the multi-hit offset, and
		// scl the width unit of the number. mypos_chk carries the 35-pixel shift into effects 85
		// and 442.
		int pos,i,j;
		int ofx1 = 0;
		int scl = 0;
		int ofx2 = 0;
		int ofy2 = 0;
		int ofy1 = 0;
		int mypos_chk;
		long num;
		// Reset on each call and set again by any live slot, so it reads false only when no
		// request was live this frame.
		app.draw_dam_num_chk = false;
		
		// While the message wait runs, every request is frozen: nothing is drawn, counted down or
		// applied.
		if( app.sensei_msg_wait > 0 ) {
			app.sensei_msg_wait--;
		} else {
			for( i=0; i<app.dam_req_idx_max; i++ ) {
				// Column 0 of -1 marks a free slot and column 3 of -1 a finished one; either skips
				// the slot.
				if( app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][3] != -1 ) {
					app.draw_dam_num_chk = true;
					mypos_chk = 0;
					// A target already at 0 HP ends its request in the else branch at the bottom,
					// without drawing.
					if( app.btl_chr_hp[app.req_dam_tbl[i][0]] > 0 ) {
						// Column 4 is a start delay; until it reaches 0 the slot only counts it
						// down.
						if( app.req_dam_tbl[i][4] <= 0 ) {
							// Kind 9 frees its slot at once and sets SYS_KEY_BUTTON_OFF in
							// other_flg. The countdown below still runs on the freed slot.
							if( app.req_dam_tbl[i][2] == 9 ) {
								//デコイ丸削除
								app.other_flg |= SYS_KEY_BUTTON_OFF;
								app.req_dam_tbl[i][0] = -1;
								app.req_dam_tbl_num[i] = 0;
								app.req_dam_tbl[i][2] = 0;
							} else {
								//-----------------------------------------
								// 横位置取得
								//-----------------------------------------
								if( app.req_dam_tbl[i][0] < app.btl_ply_max ) {
									// Party targets: anchor x is the character's centre from
									// pos_x_get, moved by the battle scroll and the screen offset.
									// Anchor y is half the scaled height above its feet.
									ofx1 = pos_x_get( app, app.req_dam_tbl[i][0], app.btl_chr_cen_xd[app.req_dam_tbl[i][0]] );
									ofx1 += shared_data.btl_scr_ofs_x;
									
									ofx1 -= screen_ofx;
									
									ofy2 = pos_y_get( app, app.req_dam_tbl[i][0], app.btl_chr_down_y[app.req_dam_tbl[i][0]] ) - ( (int)( app.btl_chr_height[app.req_dam_tbl[i][0]] * app.btl_chr_scale[app.req_dam_tbl[i][0],1] ) >> 1 );
									ofy2 -= screen_ofy;
									
									// With flag 0x02000000 the y is recomputed from the unscaled
									// height instead.
									if( btl_flg_chk( app, app.req_dam_tbl[i][0], 0x02000000, 2 ) != 0 ) {
										ofy2 = pos_y_get( app, app.req_dam_tbl[i][0], app.btl_chr_down_y[app.req_dam_tbl[i][0]] ) - ( app.btl_chr_height[app.req_dam_tbl[i][0]] >> 1 );
									}
									
									// When the slot three areas on from the target's area is
									// filled, the number rises 40 pixels. Under target mode 0, or
									// an item whose effect bit 0x01 is set, it also moves 35
									// pixels right unless the kind is one of the six listed.
									if(
										app.btl_chr_area[app.req_dam_tbl[i][0]] < 3 &&
										app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]] + 3] != -1
									) {
										ofy2 -= 40;
										if(
											btl_target_mode( app, app.req_dam_tbl[i][0], app.skillIdxSta ) == 0 ||
											(
												app.selBtl == 2 &&
												( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x01 ) != 0
											)
										) {
											if(
												app.req_dam_tbl[i][2] != 27 &&
												app.req_dam_tbl[i][2] != 30 &&
												app.req_dam_tbl[i][2] != 1 &&
												app.req_dam_tbl[i][2] != 10 &&
												app.req_dam_tbl[i][2] != 29 &&
												app.req_dam_tbl[i][2] != 32
											) {
												ofx1 += 35;
												// Kept so that the effects of kind 3 and of the last
												// status branch shift by the same 35 pixels.
												mypos_chk = 35;
											}
										}
									}
								} else {
									float chksx=-1.5f;
									float chksy=1.5f;
									// Enemy targets: chksx and chksy take the monster's default
									// size, with x negated. The scale minus these values widens or
									// narrows the anchor below.
									chksx = btl_mon_def_size_get( app, ( app.req_dam_tbl[i][0] - app.btl_ply_max ), 0 ) * -1;
									chksy = btl_mon_def_size_get( app, ( app.req_dam_tbl[i][0] - app.btl_ply_max ), 1 );
									// Starts left of the enemy's bottom point by half its width,
									// scaled by emy_draw_rate_get as a percentage. For example,
									// width 200 at rate 50 moves it 50 pixels left.
									ofx1 = app.btl_chr_down_x[ app.req_dam_tbl[i][0] ] -
										  ( ( app.btl_chr_width[app.req_dam_tbl[i][0]] >> 1 ) * emy_draw_rate_get( app, app.req_dam_tbl[i][0] ) / 100 );
									ofx1 -= shared_data.btl_scr_ofs_x;
									ofx1 -= screen_ofx;

									// btl_mon_tap_aera_ofs_tbl is looked up by the enemy's image
									// number. Columns 0 and 1 give x and y offsets, and columns 2
									// and 3 an extra width and height.
									ofx1 += btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[ app.req_dam_tbl[i][0] ] ][0];
									
									// y starts at the enemy's top, its height times the same
									// percentage above its bottom, then adds the table offset and
									// 20 pixels.
									ofy2 = app.btl_chr_down_y[ app.req_dam_tbl[i][0] ] - app.btl_chr_height[app.req_dam_tbl[i][0]] * emy_draw_rate_get( app, app.req_dam_tbl[i][0] ) / 100;
									ofy2 += btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[ app.req_dam_tbl[i][0] ] ][1];
									ofy2 += 20;
									ofy2 -= screen_ofy;


									int tme_wd = btl_mon_tap_aera_ofs_tbl[ (int)app.btl_chr_img_no[ app.req_dam_tbl[i][0] ] ][2];
									int tme_hg = btl_mon_tap_aera_ofs_tbl[ (int)app.btl_chr_img_no[ app.req_dam_tbl[i][0] ] ][3];
									// Both axes shift by half of (scale minus default size) times
									// the size, and y also gains btl_chr_pos_ofsz times 90.
									ofx1 -= (int)((app.btl_chr_scale[app.req_dam_tbl[i][0],0]- chksx) * app.btl_chr_width[app.req_dam_tbl[i][0]] )/2;
									ofy2 -= (int)((app.btl_chr_scale[app.req_dam_tbl[i][0],1]- chksy) * app.btl_chr_height[app.req_dam_tbl[i][0]] )/2 - (int)(app.btl_chr_pos_ofsz[app.req_dam_tbl[i][0]]*90);
									
									// Half of the size plus the table's extra size, with its own
									// scale term, is then added back, moving the anchor right and
									// down.
									ofx1 += (app.btl_chr_width[app.req_dam_tbl[i][0]]+tme_wd + (int)((app.btl_chr_scale[app.req_dam_tbl[i][0],0]- chksx) * (app.btl_chr_width[app.req_dam_tbl[i][0]] +tme_wd))) / 2;
									ofy2 += (app.btl_chr_height[app.req_dam_tbl[i][0]]+tme_hg + (int)((app.btl_chr_scale[app.req_dam_tbl[i][0],1]- chksy) * (app.btl_chr_height[app.req_dam_tbl[i][0]] +tme_hg))) / 2;
								}
								
								
								
								//-----------------------------------------
								// ダメージ表示
								//-----------------------------------------
								num = app.req_dam_tbl_num[i];
								// num is the magnitude that gets drawn; the sign in
								// req_dam_tbl_num still selects damage, recovery or status.
								if( num < 0 ) {
									num *= -1;
								}
								
								// HP before this request changes it. The survive-at-1 rule for
								// equipment effect 116 needs this value above 1.
								int tmphp = app.btl_chr_hp_write[app.req_dam_tbl[i][0]];
								
								
								if( app.req_dam_tbl_num[i] < 0 ) {
									if(
										app.req_dam_tbl[i][2] != 25  &&
										app.req_dam_tbl[i][0] >= app.btl_ply_max
									) {
										// Damage records count enemy targets only, and exclude
										// kind 25. scr_hensu 1264 keeps the best single
										// hit across battles, and btl_damage_max keeps it for this
										// battle.
										app.dam_bar_write_flg[app.req_dam_tbl[i][0] - app.btl_ply_max] = true;
										if( slong_get( app, app.scr_hensu, 1264 ) < num ) {
											slong_set( app, app.scr_hensu, 1264, num );
											trophy_data_chk( app, 1264 );
										}
										if( app.btl_damage_max < num ) {
											app.btl_damage_max = num;
										}
									}
									
									scl = kazu_keta_get( app, num );
									// Column 5 picks a pair from multi_dam_pos and x is scaled by
									// scl, so wider numbers from multi-hits spread further apart.
									pos = multi_dam_pos[app.req_dam_tbl[i][5]*2] / 4 * scl;
									ofy1 = multi_dam_pos[app.req_dam_tbl[i][5]*2+1];
									
									pos += ofx2;
									j = 0;
									// Kind 6 passes 1 instead of 0 as the sixth argument of the
									// draw call. Recovery passes 3 for SP and 2 for HP in the same
									// place.
									if( app.req_dam_tbl[i][2] == 6 ) {
										j = 1;
									}
									// Keeps the number's half width, scl * 32 / 2, on
									// screen. A left overshoot moves it right until its left edge
									// is 0. A right overshoot pins its right edge to screen_width.
									if( ofx1 + pos - ( (scl*32) >> 1 ) < 0 ) {
										// Example: scl 3 gives a half width of 48. With ofx1 + pos
										// at 20 the overshoot is -28, so ofx1 grows by 28.
										ofx1 += ( ofx1 + pos - ( (scl*32) >> 1 ) ) * -1;
									} else if( ofx1 + pos + ( (scl*32) >> 1 ) >= screen_width ) {
										ofx1 = screen_width - ( pos + ( (scl*32) >> 1 ) ); 
									}
									
									// Kinds 25, 28, 29, 31 and 32 draw no number but still run
									// their effects below.
									if(
										app.req_dam_tbl[i][2] != 25 &&
										app.req_dam_tbl[i][2] != 29 &&
										app.req_dam_tbl[i][2] != 32 &&
										app.req_dam_tbl[i][2] != 28 &&
										app.req_dam_tbl[i][2] != 31
									) {
										// Numbers with scl under 4, and any number in auto mode,
										// use the static bounce; the rest use btl_kazu_ani_draw
										// with slot i.
										if(
											scl < 4 ||
											app.btl_auto_flg ||
											app.btl_auto_flg_chg_chk_flg
										) {
											
											// The static draw indexes dam_move with 28
											// minus the remaining frames. Clamping the count keeps
											// that index at 0 or above, and column 6 keeps the
											// clamped value.
											if( app.req_dam_tbl[i][3] > 28 ) {
												app.req_dam_tbl[i][3] = 28;
												app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
											}
											// Example: with 28 frames left the index is 0 and the
											// number sits 60 pixels above the anchor plus ofy1.
											// With 19 left the index is 9 and it sits 92 above.
											draw_btl_kazu_img( app, num, 1, ofx1 + pos, ofy2 - ( 60 + dam_move[28-app.req_dam_tbl[i][3]] ) + ofy1, j, 0, 0 );
										} else {
											btl_kazu_ani_draw( app, i, ofx1 + pos, ofy2 + ( 5 + ofy1 ), scl, j, 0 );
										}
								 	}
									// In auto mode the count already drops twice per frame. A
									// count of 2 is set to 0 here so the slot ends on this frame.
									if( app.btl_auto_flg && app.req_dam_tbl[i][3] == 2 ) {
										app.req_dam_tbl[i][3] = 0;
								   }

									// Effects run only while column 7 is 0. It grows by ply_speed
									// after each processed frame, so once it has grown they are
									// skipped.
									if( app.req_dam_tbl[i][7] == 0 ) {
										//動きなどのリクエストは演出の追加のみ（表示ではないのでひつようなし）						
										if( app.req_dam_tbl[i][0] < app.btl_ply_max ) {
											//-----------------------------------------
											//ダメージでのぶるんぶるん処理は、敵のみ対象。
											//-----------------------------------------
												if(
													app.req_dam_tbl[i][2] != 24 &&
													app.req_dam_tbl[i][2] != 7 &&
													skill_data_tbl[app.skillIdxSta][9] != 147 &&	// 猫殺法
													app.req_dam_tbl[i][2] != 25 &&
													app.req_dam_tbl[i][2] != 29 &&
													app.req_dam_tbl[i][2] != 32
													
												) {
												// The hit animation is skipped while status bit
												// 0x02000 is set, but the shove below still plays.
												if( btl_stat_chk( app, app.req_dam_tbl[i][0], 0x02000 ) == 0 ) {
													btl_animation_req(
														app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]]],
														1,
														0.0f,
														0
													);
												}

												// Two moves on the model. First it goes to 0.2
												// beyond its rest x, which is btl_chr_pos_dat x plus
												// btl_chr_pos times -0.6. Then it returns to rest,
												// with arguments 6 and 10.
												btl_chr_trans_req_set( 
													app,
													app.req_dam_tbl[i][0],
													new Vector3( app.btl_chr_pos_dat[app.req_dam_tbl[i][0],0] + 0.2f + app.btl_chr_pos[app.req_dam_tbl[i][0]]*-0.6f, app.btl_chr_pos_dat[app.req_dam_tbl[i][0],1], app.btl_chr_pos_dat[app.req_dam_tbl[i][0],2] ),
													btl_cam_dat[11,6],
													1,
													0
												);

												btl_chr_trans_req_set( 
													app,
													app.req_dam_tbl[i][0],
													new Vector3( app.btl_chr_pos_dat[app.req_dam_tbl[i][0],0] + app.btl_chr_pos[app.req_dam_tbl[i][0]]*-0.6f, app.btl_chr_pos_dat[app.req_dam_tbl[i][0],1], app.btl_chr_pos_dat[app.req_dam_tbl[i][0],2] ),
													btl_cam_dat[11,6],
													6,
													10
												);
												
												// The character in the slot three areas on gets the
												// same animation and the same two moves.
												if(
													app.btl_chr_area[app.req_dam_tbl[i][0]] < 3 &&
													app.scr_hensu[1211 + app.btl_chr_area[app.req_dam_tbl[i][0]] + 3] != -1
												) {
													int idx = btl_area_chr_get( app, app.btl_chr_area[app.req_dam_tbl[i][0]] + 3 );
													btl_animation_req(
														app.scr_hensu[1211 + app.btl_chr_area[idx]],
														1,
														0.0f,
														0
													);
													btl_chr_trans_req_set( 
														app,
														idx,
														new Vector3( app.btl_chr_pos_dat[idx,0] + 0.2f + app.btl_chr_pos[idx]*-0.6f, app.btl_chr_pos_dat[idx,1], app.btl_chr_pos_dat[idx,2] ),
														btl_cam_dat[11,6],
														1,
														0
													);
	
													btl_chr_trans_req_set( 
														app,
														idx,
														new Vector3( app.btl_chr_pos_dat[idx,0] + app.btl_chr_pos[idx]*-0.6f, app.btl_chr_pos_dat[idx,1], app.btl_chr_pos_dat[idx,2] ),
														btl_cam_dat[11,6],
														6,
														10
													);
												}
											}
										} else {
											// An enemy plays its hit animation only when
											// btl_chr_agl is nonzero; hako_break_chk sets that
											// from takara_spd.
											if( app.btl_chr_agl[app.req_dam_tbl[i][0]] != 0 ) {
												btl_emy_animation_req(
													app.req_dam_tbl[i][0] - app.btl_ply_max,
													1,
													0.0f,
													0
												);
											}
										}

										//-----------------------------------------
										//ダメージのコンボ数加算
										//-----------------------------------------
										if(
											app.req_dam_tbl[i][2] != 24 &&		// 毒ダメージ
											app.req_dam_tbl[i][2] != 7 &&					// リフレッシュ判定用(１ターン終了時)
											app.req_dam_tbl[i][2] != 8 &&					// 猫殺法
											app.req_dam_tbl[i][2] != 20 &&			// MP減少
											app.req_dam_tbl[i][2] != 28 &&			// MP100%回復
											app.req_dam_tbl[i][2] != 32 &&
											app.req_dam_tbl[i][2] != 29 &&			// SP
											app.req_dam_tbl[i][2] != 31
										) {
											// Each counted hit adds 1 plus the value of equipment
											// effect 127 for the character in column 1. An effect
											// value of 1 makes each hit count 2.
											int comborev = 0;
											comborev++;

											comborev += (short)soubi_kouka_chk_sub( app, app.req_dam_tbl[i][1], 127, 1 );
											app.skl_combo_draw_num_sub += (short)comborev;
											// The shown combo is capped at 999.
											if( app.skl_combo_draw_num_sub > 999 ) {
												app.skl_combo_draw_num_sub = 999;
											}
											total_hit_add( app, comborev );
											app.skl_combo_num_flg = true;

											app.dam_draw_num++;
											// コンボ数
											if( app.btl_act_que_tbl[0] < app.btl_ply_max && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub ) {
												app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
												Update_Counter( app, 1173, app.skl_combo_draw_num_max );
											}
										}
										//--------------------------
										//HP減算処理
										//--------------------------
										if(
											app.req_dam_tbl[i][2] != 1 &&
											app.req_dam_tbl[i][2] != 27 &&
											app.req_dam_tbl[i][2] != 20 &&
											app.req_dam_tbl[i][2] != 10 &&
											app.req_dam_tbl[i][2] != 28 &&
											app.req_dam_tbl[i][2] != 29 &&
											app.req_dam_tbl[i][2] != 30 &&
											app.req_dam_tbl[i][2] != 31 &&
											app.req_dam_tbl[i][2] != 32

										) {
											// Kinds outside the list above change HP here, and
											// only while the target's written HP is above 0.
											// Amounts on this path are negative, so adding lowers
											// HP.
											if( app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 ) {
												// When scr_hensu[478] is 178, damage to a party
												// member is taken from gold instead of HP. Only
												// negative amounts count there. Which effect plays
												// depends on sys_save[22].
												if( app.req_dam_tbl[i][0]>=app.btl_ply_max || app.scr_hensu[478] != 178 ) {
													// Example: 120 HP with an amount of -150 leaves -30,
													// which the check below handles.
													num = app.btl_chr_hp_write[app.req_dam_tbl[i][0]];
													num += app.req_dam_tbl_num[i];
													app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = (int)num;
												} else {
													if( app.req_dam_tbl_num[i] < 0 ) {
														hen_gold_addL( app, app.req_dam_tbl_num[i] );
														efe_pos_set( app, app.req_dam_tbl[i][0], 0 );
														if( app.sys_save[ 22 ] != 1 )
														{
														effect_request2(
															264,
															app.efe_pos[0],
															app.efe_pos[1],
															app.efe_pos[2],
															app.req_dam_tbl[i][0]+1,
															0,
															1.0f,
															new Vector3( 0, 0, 0), new Vector3 ( 0f,0f,0f )
															);
														} else {
														effect_request2(
															263,
															app.efe_pos[0],
															app.efe_pos[1],
															app.efe_pos[2],
															app.req_dam_tbl[i][0]+1,
															0,
															1.0f,
															new Vector3( 0, 0, 0 ), new Vector3 (0f,0f,0f)
															);
														}
													}
												}
												//--------------------------
												// HP確認
												//--------------------------
												if( app.btl_chr_hp_write[app.req_dam_tbl[i][0]] <= 0 ) {
													// A lethal hit leaves 1 HP for kind 8, when
													// non_death_chk is nonzero, or when the target had
													// more than 1 HP and has equipment effect 116. With
													// 1 HP before the hit, effect 116 does not help.
													if(
														app.req_dam_tbl[i][2] == 8 ||
														non_death_chk( app, app.req_dam_tbl[i][0] ) != 0 ||
														( tmphp > 1 && soubi_kouka_chk_sub( app, app.req_dam_tbl[i][0], 116, 1 ) != 0 )
													) {
														app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
													} else {
														//怪しげなお薬
														if(
															app.req_dam_tbl[i][0] == app.btl_act_que_tbl[0] &&
															app.bcombo_ply_flg
														) {
															// Otherwise, if the dying target is the acting
															// character during a bcombo, the combo index jumps
															// to bcombo_num_max.
															app.bcombo_num_idx = app.bcombo_num_max;
														}
													}
												}
												//--------------------------
												// ため時
												//--------------------------
												if( app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max ) {
													// Charge gauge: when a party member hits an enemy
													// with flag3 bit 0x10000 under command 9 or 2, the
													// same amount drains btl_tame_hp_write, floored at
													// 0.
													if( ( app.btl_chr_flg3[app.req_dam_tbl[i][0]] & 0x10000 ) != 0 ) {
														if( app.btl_com_dat == 9 || app.btl_com_dat == 2 ) {
															if( app.btl_tame_hp_write[app.req_dam_tbl[i][0] - app.btl_ply_max] > 0 ) {
																num = app.btl_tame_hp_write[app.req_dam_tbl[i][0] - app.btl_ply_max];
																num += app.req_dam_tbl_num[i];																				
																app.btl_tame_hp_write[app.req_dam_tbl[i][0] - app.btl_ply_max] = ( int )num;
																if( app.btl_tame_hp_write[app.req_dam_tbl[i][0] - app.btl_ply_max] < 0 ) {
																	app.btl_tame_hp_write[app.req_dam_tbl[i][0] - app.btl_ply_max] = 0;
																	if( app.bcombo_ply_flg2 ) {
																		// When the gauge breaks during bcombo_ply_flg2, both
																		// action rows get back their kept skill and action
																		// numbers. The flag then clears, so this runs once.
																		app.main_koudou_data[0,3] = app.keep_skl_no;
																		app.main_koudou_data[1,3] = app.keep_skl_no2;
																		app.main_koudou_data[0,1] = app.keep_koudou_no;
																		app.main_koudou_data[1,1] = app.keep_koudou_no2;
																		app.bcombo_ply_flg2 = false;
																	}
																}
															}
														}
													}
												}
											}
											
											//--------------------------
											//かくしコマンド
											//--------------------------
											if( app.req_dam_tbl[i][0] >= app.btl_ply_max && app.scr_hensu[478] == 179 ) {
												// With scr_hensu[478] at 179, damage to enemies is
												// summed and the enemy's HP is refilled below, so it
												// cannot fall. scr_hensu 1240 keeps the best total.
												app.btl_total_dam += app.req_dam_tbl_num[i] * ( -1 );
												if( slong_get( app, app.scr_hensu, 1240 ) < app.btl_total_dam ) {
													slong_set( app, app.scr_hensu, 1240, app.btl_total_dam );
													// Flag 203 is set when a new record total reaches
													// 5,000,000; flag 204 is set on any new record.
													if( app.btl_total_dam >= 5000000L ) {
														app.scr_flg[203] = 1;
													}
													app.scr_flg[204] = 1;
													trophy_data_chk( app, 1240 );
												}
												// トロフィーチェック
												if( !app.btl_tw_flg_set ) {
													// At most one of the four thresholds is flagged per
													// battle: the first one whose flag and sys_save
													// entry are 0 and whose total is reached.
													// btl_tw_flg_set then blocks the rest.
													if( app.scr_flg[223] == 0 && app.sys_save[77] == 0 && app.btl_total_dam >= 500000L ) {
														app.scr_flg[223] = 1;
														app.btl_tw_flg_set = true;
													} else if( app.scr_flg[224] == 0 && app.sys_save[78] == 0 && app.btl_total_dam >= 1000000L ) {
														app.scr_flg[224] = 1;
														app.btl_tw_flg_set = true;
													} else if( app.scr_flg[225] == 0 && app.sys_save[79] == 0 && app.btl_total_dam >= 10000000L ) {
														app.scr_flg[225] = 1;
														app.btl_tw_flg_set = true;
													} else if( app.scr_flg[226] == 0 && app.sys_save[80] == 0 && app.btl_total_dam >= 100000000L ) {
														app.scr_flg[226] = 1;
														app.btl_tw_flg_set = true;
													}
												}
												// The refill comes after the death check above,
												// which already saw the lowered HP.
												app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
											}
											
											// Kind 8 is left out of btl_total_dam2, which is
											// capped at 999,999,999.
											if( app.req_dam_tbl[i][2] != 8 ) {
												app.btl_total_dam2 += app.req_dam_tbl_num[i] * ( -1 );
												if( app.btl_total_dam2 > 999999999L ) {
													app.btl_total_dam2 = 999999999L;
												}
											}
										} else {
											//--------------------------
											// SP減算（敵も使えます）
											//--------------------------
											if(
												app.req_dam_tbl[i][2] == 1 ||
												app.req_dam_tbl[i][2] == 20 ||
												app.req_dam_tbl[i][2] == 29
											) {
												// SP kinds 1, 20 and 29 add the negative amount to
												// btl_chr_sp_write and floor it at 0. Other non-HP
												// kinds change nothing here.
												num = app.btl_chr_sp_write[app.req_dam_tbl[i][0]];
												num += app.req_dam_tbl_num[i];
												app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = (int)num;
												if( app.btl_chr_sp_write[app.req_dam_tbl[i][0]] < 0 ) {
													app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = 0;
												}
											}
										}
									}
								} else {
									//-----------------------------------------
									// 回復表示
									//-----------------------------------------
									if( app.req_dam_tbl_num[i] > 0 ) {
										// Positive amounts of kinds 1, 10 and 29 restore SP. The
										// number rises 2 pixels per frame counted down from 10: 10
										// left draws at ofy2, 0 left 20 pixels higher.
										if( app.req_dam_tbl[i][2] == 1 || app.req_dam_tbl[i][2] == 10 || app.req_dam_tbl[i][2] == 29 ) {
											// SP recovery of kind 29 is applied without a
											// number.
											if( app.req_dam_tbl[i][2] != 29 ) {
												draw_btl_kazu_img( app, num, 1, ofx1, ofy2 - ( 10 - app.req_dam_tbl[i][3] ) * 2, 3, 0, 0 );
											}
											
											if( app.req_dam_tbl[i][7] == 0 ) {
												//SP回復処理
												num = app.btl_chr_sp_write[app.req_dam_tbl[i][0]];
												num += app.req_dam_tbl_num[i];
												app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = (int)num;
												// SP recovery is capped at btl_chr_sp_max.
												if( app.btl_chr_sp_write[app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[app.req_dam_tbl[i][0]] ) {
													app.btl_chr_sp_write[app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[app.req_dam_tbl[i][0]];
												}
											}
										} else {
											if(
												app.req_dam_tbl[i][2] != 25 &&
												app.req_dam_tbl[i][2] != 29 &&
												app.req_dam_tbl[i][2] != 32 &&
												app.req_dam_tbl[i][2] != 28 &&
												app.req_dam_tbl[i][2] != 31
											) {
												draw_btl_kazu_img( app, num, 1, ofx1, ofy2 - ( 10 - app.req_dam_tbl[i][3] ) * 2, 2, 0, 0 );
											}
											
											// A living enemy that is healed gets its bar redrawn.
											if( app.req_dam_tbl[i][0] >= app.btl_ply_max && app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 ) {
												app.dam_bar_write_flg[app.req_dam_tbl[i][0] - app.btl_ply_max] = true;
											}
											
											
											if(
												app.req_dam_tbl[i][7] == 0 &&
												app.req_dam_tbl[i][2] != 1 &&
												app.req_dam_tbl[i][2] != 10 &&
												app.req_dam_tbl[i][2] != 29 &&
												app.req_dam_tbl[i][2] != 32
											) {
												// Healing applies only to targets with HP above 0,
												// so this path does not revive; the cap to
												// btl_chr_hp_max follows at the end.
												if( app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > 0 ) {
													num = app.btl_chr_hp_write[app.req_dam_tbl[i][0]];
													num += app.req_dam_tbl_num[i];
													app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = (int)num;
												}
											}
										}
									} else {
										//-----------------------------------------
										// ポジティブ・ネガティブ
										//-----------------------------------------
										if( app.req_dam_tbl[i][2] == 3 ) {
											// Zero amount, kind 3: effect 85 plays once, shifted
											// by mypos_chk. On the last frame SYS_KEY_BUTTON_OFF
											// is set if skill_act_flg is on.
											if( app.req_dam_tbl[i][7] == 0 ) {
												efe_pos_set( app, app.req_dam_tbl[i][0], 0 );
												effect_request2(
													85,
													app.efe_pos[0] + mypos_chk,
													app.efe_pos[1],
													app.efe_pos[2],
													app.req_dam_tbl[i][0]+1,
													0,
													1.0f,
													new Vector3( 0, 0, 0 ), new Vector3 ( 0f,0f,0f )
												);
											}
											
											if( app.req_dam_tbl[i][3] == 0 ) {
												if( app.skill_act_flg ) {
													app.other_flg |= SYS_KEY_BUTTON_OFF;
												}
											}
										} else if( app.req_dam_tbl[i][2] == 4 ) {	// 汚物毒命中時上矢印
										} else if( app.req_dam_tbl[i][2] == 11 ) {	// 吸収
											// up_move is indexed with 20 minus the
											// remaining frames, so these kinds need a count
											// between 0 and 20.
											draw_ptn_sub( app, 226, ofx1, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
											draw_ptn_sub( app, 201, ofx1 - 28, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 12 ) {
											draw_ptn_sub( app, 226, ofx1, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
											draw_ptn_sub( app, 199, ofx1 - 28, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 13 ) {
											draw_ptn_sub( app, 226, ofx1, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
											draw_ptn_sub( app, 200, ofx1 - 28, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 14 ) {	// 麻痺で駄目
											draw_ptn_sub( app, 226, ofx1, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
											draw_ptn_sub( app, 202, ofx1 - 28, ofy2 - up_move[20-app.req_dam_tbl[i][3]], 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 5 ) {	// 汚物毒命中時下矢印
										} else if( app.req_dam_tbl[i][2] == 15 ) {	// 睡眠命中時下矢印
											// Kinds 15 to 18 draw pattern 227 moving down 3 pixels
											// per frame: 20 left puts it 30 above ofy2, 0 left 30
											// below.
											draw_ptn_sub( app, 227, ofx1, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
											draw_ptn_sub( app, 201, ofx1 - 28, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 16 ) {	// 混乱命中時下矢印
											draw_ptn_sub( app, 227, ofx1, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
											draw_ptn_sub( app, 199, ofx1 - 28, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 17 ) {	// 猫殺法絡め取り命中時下矢印
											draw_ptn_sub( app, 227, ofx1, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
											draw_ptn_sub( app, 200, ofx1 - 28, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 18 ) {	// 猫殺法曲芸命中時下矢印
											draw_ptn_sub( app, 227, ofx1, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
											draw_ptn_sub( app, 202, ofx1 - 28, ofy2 - 30 + ( ( 20-app.req_dam_tbl[i][3] ) * 3 ), 100, 100, 0 );
										} else if( app.req_dam_tbl[i][2] == 21 ) {	// 猫殺法魔術成功時ブラインドエフェクトBG
											if( app.req_dam_tbl[i][7] == 0 ) {
												efe_pos_set( app, app.req_dam_tbl[i][0], 0 );
												// Kind 21 plays effect 703 once, or effect 86 when
												// sys_save[22] is 1.
												if( app.sys_save[ 22 ] != 1 ) {
													effect_request2(
														703,
														app.efe_pos[0],
														app.efe_pos[1],
														app.efe_pos[2],
														app.req_dam_tbl[i][0]+1,
														0,
														1.0f,
														new Vector3( 0, 0, 0 ), new Vector3 ( 0f,0f,0f )
													);

												} else {

													effect_request2(
														86,
														app.efe_pos[0],
														app.efe_pos[1],
														app.efe_pos[2],
														app.req_dam_tbl[i][0]+1,
														0,
														1.0f,
														new Vector3( 0, 0, 0 ), new Vector3 ( 0f,0f,0f )
													);
												}
											}
											
											// On the last frame, and only when a party member
											// acts, this queues SP recovery of a sixth-style
											// share, sp_max / 20, plus a 32 request
											// of 1 for the actor.
											if( app.req_dam_tbl[i][3] == 0 && app.btl_act_que_tbl[0] < app.btl_ply_max ) {
												// Example: an sp_max of 300 queues 15.
												dam_draw_req_sub(
													app,
													app.btl_act_que_tbl[0],
													app.btl_chr_sp_max[app.btl_act_que_tbl[0]]/20,
													0,
													29
												);
												dam_draw_req_sub(
													app,
													app.btl_act_que_tbl[0],
													1L,
													0,
													32
												);
												// 味染めチーズ
												if( app.skillIdxSta >= 48 && app.skillIdxSta < 72 ) {
													// Skills 48 to 71 give the same two requests to the
													// character in the slot three areas on from the
													// actor, if one is there. btl_tidx_get turns that
													// scr_hensu value into the index used for
													// btl_chr_sp_max.
													int chrno = app.scr_hensu[1211 + app.btl_chr_area[app.btl_act_que_tbl[0]]+3];
													if( chrno != -1 ) {
														int chrtbl=btl_tidx_get( app, chrno );
														dam_draw_req_sub(
															app,
															chrtbl,
															app.btl_chr_sp_max[chrtbl]/20,
															0,
															29
														);
														dam_draw_req_sub(
															app,
															chrtbl,
															1L,
															0,
															32
														);
													}
												}
											}
										} else {	// エネルギードレイン
											// Every other zero-amount kind plays effect 442 once,
											// shifted like effect 85.
											if( app.req_dam_tbl[i][7] == 0 ) {
												efe_pos_set( app, app.req_dam_tbl[i][0], 0 );
												effect_request2(
													442,
													app.efe_pos[0] + mypos_chk,
													app.efe_pos[1],
													app.efe_pos[2],
													app.req_dam_tbl[i][0]+1,
													0,
													1.0f,
													new Vector3( 0, 0, 0 ), new Vector3 ( 0f,0f,0f )
												);
											}
										}
									}
									// For non-negative amounts, HP is floored at 0 and then set to
									// 1 under the same survive rules as damage, except the kind 8
									// case.
									if( app.btl_chr_hp_write[app.req_dam_tbl[i][0]] <= 0 ) {
										app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 0;
										if( non_death_chk( app, app.req_dam_tbl[i][0] ) != 0 ||
											( tmphp > 1 && soubi_kouka_chk_sub( app, app.req_dam_tbl[i][0], 116, 1 ) != 0 )
										) {
											app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = 1;
										}
									}
									
									// 限界値確認
									if( app.btl_chr_hp_write[app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[app.req_dam_tbl[i][0]] ) {
										app.btl_chr_hp_write[app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[app.req_dam_tbl[i][0]];
									}
								}
							}
							//ウエイト消化
							app.req_dam_tbl[i][3] -= (short)(1 * ply_speed);
							
							// Auto mode counts down twice per frame, so displays end in about half
							// the frames.
							if( app.btl_auto_flg ) {
								app.req_dam_tbl[i][3] -= (short)(1 * ply_speed);
							}
							
							// Column 7 counts up by the same step; any value above 0 keeps the
							// effects from repeating.
							app.req_dam_tbl[i][7] += (short)(1 * ply_speed);
							
							// A count below 0 ends the request. Columns 3, 7 and 4 reset and all
							// nine btl_dam_moji entries of the slot are cleared, while column 0
							// keeps its target.
							if( app.req_dam_tbl[i][3] < 0 ) {
								app.req_dam_tbl[i][3] = -1;
								app.req_dam_tbl[i][7] = 0;
								//ひそかに値を戻しておく
								app.req_dam_tbl[i][4] = 0;
								for( j = 0; j < 9; j++ ) {
									app.btl_dam_moji[i][j][0] = -1;
									app.btl_dam_moji[i][j][1] = -1;
									app.btl_dam_moji[i][j][2] = 0;
								}
							}
						} else {
							// The start delay counts down by ply_speed; the slot is drawn from the
							// first frame where it is 0 or less.
							app.req_dam_tbl[i][4] -= (short)(1 * ply_speed);
						}
					} else {
						//マイナス終了させておく
						app.req_dam_tbl[i][3] = -1;
						//ひそかに値を戻しておく
						app.req_dam_tbl[i][6] = -1;
						// A target at 0 HP ends its request: columns 3 and 6 become -1 and the
						// delay is cleared.
						app.req_dam_tbl[i][4] = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens a box enemy at most once. It plays anime entry 7 on object 8 plus the enemy slot (slot
	/// 2 uses object 10), sets btl_chr_agl from takara_spd, lowers takara_num, and sets
	/// takara_op_ani_wait to 60.
	/// </summary>
	void hako_break_chk( GameLib app, int idx ) {
		// The mask is 0x100, because << binds tighter than &. The box opens only once:
		// kibako_open_chr_flg blocks repeats, and btl_chr_agl must still be 0. It also requires
		// enemy numbers 163 to 168 and bit 8 of monster_dat_tbl column 21.
		if( idx >= app.btl_ply_max && ( app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x01 << 8 ) != 0 && !app.kibako_open_chr_flg[idx - app.btl_ply_max] && ( app.btl_emy_no[idx - app.btl_ply_max] >= 163 && app.btl_emy_no[idx - app.btl_ply_max] < 169 ) && app.btl_chr_agl[idx] == 0 ) {
			obj_ani_end_set( app, ( 8 + ( idx - app.btl_ply_max ) ), emy_anime_name_tbl[ 7 ] );
			app.btl_chr_agl[idx] = app.takara_spd[idx - app.btl_ply_max];
			app.takara_num--;
			app.takara_op_ani_wait = 60;
			app.kibako_open_chr_flg[idx - app.btl_ply_max] = true;
		}
	}
}
