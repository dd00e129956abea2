/*
 * Queues and fires delayed 2D effects, and draws the battle command cockpit: the semi-auto preview
 * text, the sliding command buttons, the ally and enemy target pickers, the auto-mode button and
 * the timed battle message. draw_2d_req fills free slots of the 100-entry app.draw_2d_req_efe_tbl,
 * where slot [0] == -1 means free, and draw_2d_req_draw_sub later counts each slot's wait down and
 * spawns the effect when it reaches zero, so draw_2d_req_init has to run before the first request.
 * semi_auto_msg_get writes app.semi_auto_msg, which btl_cock_draw prints beside the acting member.
 * Per-character state is read from app.scr_hensu: index 1211+area gives a character,
 * 1145+character its command code and 1153+character its stored skill or item id. A non-zero
 * sys_save[61] mirrors the cockpit layout from left to right.
 */
using UnityEngine;

public partial class gameSystem
{

	int[][] anime_link_tbl = {	// 5100+n の連続エフェクト (n 行, 絵なし: どの行もすぐ -1 で終わる)
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5100-5109
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5110-5119
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5120-5129
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5130-5139
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5140-5149
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5150-5159
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5160-5169
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5170-5179
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5180-5189
		new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 }, new int[]{ -1, 0 },	// 5190-5199
	};
	// b_array の並びのキー番号 (0:通常 1:左列 2:主人公 3:おとも)
	int[][] b_key_tbl = {
		new int[]{ BTL_KEY_SPEED, BTL_KEY_ATTACK, BTL_KEY_SKILL, BTL_KEY_MAGIC, BTL_KEY_ITEM },
		new int[]{ BTL_KEY_ESCAPE, BTL_KEY_GUARD, BTL_KEY_AUTO },
		new int[]{ BTL_KEY_SPEED, BTL_KEY_ATTACK, BTL_KEY_MAGIC, BTL_KEY_ITEM },
		new int[]{ BTL_KEY_SPEED, BTL_KEY_SKILL, BTL_KEY_MAGIC, BTL_KEY_ENGO },
	};
	// 敵ターゲットボタンのエリア (2x2)
	int[] b_chk_area = { 6, 7, 9, 10 };

	/// <summary>
	/// Queues an effect at screen position x,y in the first free slot of draw_2d_req_efe_tbl, with
	/// a countdown of wait draw passes; when all 100 slots are taken the request is dropped.
	/// Numbers from 5100 up are read as a row of anime_link_tbl (5105 gives row 5), whose pairs of
	/// effect number and wait are queued one by one until an entry of -1; with the table as shown
	/// every row starts with -1, so such a number queues nothing.
	/// </summary>
	void draw_2d_req( gameSystem.GameLib app, 
						int efe_no,
						int x,
						int y,
						int wait=0 )
	{
		int		idx;

		if( efe_no >= 5100 ){
			int		efe_no2;
			int		anime_link_idx;

			anime_link_idx = efe_no - 5100;

			for( idx=0; anime_link_tbl[anime_link_idx][idx*2] != -1; idx++ ){ 

				efe_no2 = anime_link_tbl[anime_link_idx][idx*2];

				// A negative effect number in a chain is queued as its absolute value, so -12
				// queues effect 12.
				if( efe_no2 < 0 ){
					efe_no2 *= -1;
				}

				// Each chain entry takes its own free slot; all of them share the same x,y and
				// differ only in effect number and wait.
				for( int i=0; i<100; i++ ){
					if( app.draw_2d_req_efe_tbl[i][0] == -1 ){
						app.draw_2d_req_efe_tbl[i][0] = efe_no2;
						app.draw_2d_req_efe_tbl[i][1] = x;
						app.draw_2d_req_efe_tbl[i][2] = y;
						app.draw_2d_req_efe_tbl[i][3] = anime_link_tbl[anime_link_idx][1+idx*2];
						// req_efe_idx counts only chained entries; the plain branch below leaves
						// it unchanged.
						req_efe_idx++;

						break;
					}
				}
			}
		} else {
			for( idx=0; idx<100; idx++ ){
				if( app.draw_2d_req_efe_tbl[idx][0] == -1 ){
						app.draw_2d_req_efe_tbl[idx][0] = efe_no;
						app.draw_2d_req_efe_tbl[idx][1] = x;
						app.draw_2d_req_efe_tbl[idx][2] = y;
						app.draw_2d_req_efe_tbl[idx][3] = wait;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Marks all 100 slots free with wait 0 and resets the name counter and request counters, so
	/// effects queued but not yet fired are discarded.
	/// </summary>
	void draw_2d_req_init( gameSystem.GameLib app )
	{
		for( int i=0; i<100; i++ ){
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		efe_2d_name = string.Empty;
		req_efe_idx = 0;
		req_efe_idx2 = 0;
		efe_2d_name_idx = 0;
		req_star3_efe_delete = false;
	}
	
	/// <summary>
	/// Fires due effects on camera layer 2 without giving them names.
	/// </summary>
	void draw_2d_req_draw( gameSystem.GameLib app )
	{
		draw_2d_req_draw_sub( app, 2 );
	}

	/// <summary>
	/// Runs once per draw pass: each occupied slot either spawns its effect when its wait is 0 and
	/// is freed, or has its wait lowered by one. A request queued with wait 3 goes 3, 2, 1 over
	/// three calls and is spawned on the fourth.
	/// </summary>
	void draw_2d_req_draw_sub( gameSystem.GameLib app, int layer, int name_set_mode = 0 )
	{
		int		idx;

		int		old_cam_layer;

		// cam_layer is switched only for the efe_particle_set calls in this loop and is put back
		// at the end, so the caller's layer is unchanged.
		old_cam_layer = cam_layer;
		cam_layer = layer; 

		efe_2d_name = string.Empty;

		for( idx=0; idx<100; idx++ ){
			if( app.draw_2d_req_efe_tbl[idx][0] != -1 ){
				if( app.draw_2d_req_efe_tbl[idx][3] == 0 ){
					// With a non-zero name_set_mode each spawned effect gets the next name from
					// efe_2d0 to efe_2d99, wrapping after 99; otherwise efe_2d_name stays empty as
					// cleared above.
					if( name_set_mode != 0 ){
						efe_2d_name = "efe_2d" + efe_2d_name_idx;
						efe_2d_name_idx++;
						if( efe_2d_name_idx >= 100 ){
							efe_2d_name_idx = 0;
						}
					}
					efe_particle_set( app.draw_2d_req_efe_tbl[idx][0], 
							app.draw_2d_req_efe_tbl[idx][1], 
							app.draw_2d_req_efe_tbl[idx][2], 
							0.0f, 0.0f, 
							1.0f, 1.0f, 
							0.0f, 
							new Vector3( 0.0f, 0.0f, 0.0f ), 
							new Vector3( 0.0f, 0.0f, 0.0f ), 
							"2D" );

					// Freeing the slot after spawning keeps the effect from firing again on the
					// next pass.
					app.draw_2d_req_efe_tbl[idx][0] = -1;
				} else {
					app.draw_2d_req_efe_tbl[idx][3]--;
				}
			}
		}

		cam_layer = old_cam_layer;
	}

	/// <summary>
	/// Rewrites each party member's command code to fit the member's area: areas 0 to 2 turn code 2
	/// or 7 into 4, and area 3 and above turn code 1, 4 or 5 into 7. Other codes, such as 3 or 99,
	/// are left as they are. In semi_auto_msg_get code 4 is shown as 通常攻撃 and 7 as 援護.
	/// </summary>
	void semi_auto_com_chk( gameSystem.GameLib app )
	{
		int		char_idx;

		for( int i=0; i<app.btl_ply_max; i++ ){
			char_idx = app.scr_hensu[1211 + app.btl_chr_area[i]];

			if( app.btl_chr_area[i] < 3 ){
				if( app.scr_hensu[1145 + char_idx] == 2 ){
					app.scr_hensu[1145+char_idx] = 4;
				} else if( app.scr_hensu[1145 + char_idx] == 7 ){
					app.scr_hensu[1145+char_idx] = 4;
				}
			} else {
				if( app.scr_hensu[1145 + char_idx] == 1 ){
					app.scr_hensu[1145+char_idx] = 7;
				} else if( app.scr_hensu[1145 + char_idx] == 4 ){
					app.scr_hensu[1145+char_idx] = 7;
				} else if( app.scr_hensu[1145 + char_idx] == 5 ){
					app.scr_hensu[1145+char_idx] = 7;
				}
			}
		}
	}

	/// <summary>
	/// Builds app.semi_auto_msg, the label of the command party slot idx will use, from the
	/// member's command code and stored id. Codes 4, 1, 5 and 7 give a fixed label, code 2 an item
	/// name, and codes 3 and 99 a skill name once the skill passes the checks below; any other code
	/// leaves the message empty.
	/// </summary>
	void semi_auto_msg_get( gameSystem.GameLib app, int idx )
	{
		int		i, j;
		int		char_idx;
		bool	err_chk_flg;
		int		zoku_chk;

		char_idx = app.scr_hensu[1211+app.btl_chr_area[idx]];

		// Calls use_skill_list_set for the stored id: below 72 it tries one attribute bit at a
		// time and stops at the first call after which have_item_list_idx_get finds the id, 72 to
		// 119 uses mode 0x5 and 120 up mode 0xe. Only the skill path for ids of 120 and up uses
		// this result without calling use_skill_list_set again.
		if( app.scr_hensu[1153+char_idx] < 72 ){
			use_zoku_set( app, char_idx, 0 );

			for( i=0; i<app.use_zoku_max; i++ ){
				use_skill_list_set( app, 1 << app.use_zoku_tbl[i], char_idx, 1 );

				if( have_item_list_idx_get( app, app.scr_hensu[1153+char_idx] ) != -1 ){ 
					break;
				}
			}
		} else if( app.scr_hensu[1153+char_idx] < 120 ){
			use_skill_list_set( app, 0, char_idx, 0x5 );
		} else {
			use_skill_list_set( app, 0, char_idx, 0xe );
		}

		// The message is rebuilt from empty on every call.
		app.semi_auto_msg = string.Empty;

		if( app.scr_hensu[1145+char_idx] == 4 ){
			app.semi_auto_msg += "通常攻撃";
		} else if( app.scr_hensu[1145+char_idx] == 1 ){
			app.semi_auto_msg += "防御";
		} else if( app.scr_hensu[1145+char_idx] == 5 ){
			app.semi_auto_msg += "逃走";
		} else if( app.scr_hensu[1145+char_idx] == 7 ){
			app.semi_auto_msg += "援護";
		} else if( app.scr_hensu[1145+char_idx] == 2 ){
			// Lists held items (scr_flg[720+i] above 0) whose item_dat_tbl[i][0] has bit 0x80, for
			// item numbers 0 to 99; the stored item is named only when it is in this list.
			app.have_item_list_max = 0;
			for( i=0; i<100; i++ ){
				if( app.scr_flg[720+i] > 0 ){
					if( ( item_dat_tbl[i][0] & 0x80 ) != 0 ){
						app.have_item_list[app.have_item_list_max++] = (short)i;
					}
				}
			}

			i = have_item_list_idx_get( app, app.scr_hensu[1153+char_idx] );
			if( i != -1 ){
				app.semi_auto_msg += item_nam_tbl[app.scr_hensu[1153+char_idx]];
			} else {
				app.semi_auto_msg += "アイテム";
			}
		} else if( app.scr_hensu[1145+char_idx] == 99
					|| app.scr_hensu[1145+char_idx] == 3 ){
	
			// err_chk_flg gathers every reason the stored skill can't be shown by name; when it is
			// set, a generic magic or physical skill label is appended instead.
			err_chk_flg = false;

			zoku_chk = 0;
			// Below 72 one list is built with the bits of all the member's attributes ORed
			// together, so attributes 1 and 3 give 0b1010; 72 to 103 uses mode 0x5 and 104 to 119
			// mode 19.
			if( app.scr_hensu[1153+char_idx] < 120 ){
				if( app.scr_hensu[1153+char_idx] < 72 ){
					use_zoku_set( app, char_idx, 0 );

					for( i=0; i<app.use_zoku_max; i++ ){
						zoku_chk |= (1 << app.use_zoku_tbl[i]);
					}
					use_skill_list_set( app, zoku_chk, char_idx, 1 );
				} else if( app.scr_hensu[1153+char_idx] < 100+0x4 ){
					use_skill_list_set( app, zoku_chk, char_idx, 0x5 );
				} else if( app.scr_hensu[1153+char_idx] < 120 ){
					use_skill_list_set( app, zoku_chk, char_idx, 19 );
				} else {
					use_skill_list_set( app, 0, char_idx, 0xe );
				}

				i = have_item_list_idx_get( app, app.scr_hensu[1153+char_idx] );
				if( i != -1 ){
					// The stored skill counts as unusable for type 22 when living_chr_get
					// plus jyogai_chk for side 0 equals btl_ply_max. It is also unusable for type
					// 117 while btl_esc_flg is false.
					if( skill_data_tbl[app.have_item_list[i]][9] == 22
								&& living_chr_get( app, 0 ) + jyogai_chk( app, 0 ) == app.btl_ply_max ){
						err_chk_flg = true;
					} else if( skill_data_tbl[app.have_item_list[i]][9] == 117
								&& app.btl_esc_flg == false ){
						err_chk_flg = true;
					} else {
						int		magic_power;

						magic_power = app.btl_chr_sp_write[idx];
						app.btl_com_dat = btl_com_dat_get( app, app.have_item_list[i] );
						// Skills from 72 up to 120 are checked against bp instead of
						// sp.
						if( app.have_item_list[i] >= 72 &&  app.have_item_list[i] < 120 ){
							magic_power = app.btl_chr_bp_write[idx];
						}
						// skill_use_chk returning 0 means usable; any other result falls back to
						// the generic label.
						if( skill_use_chk( app, 
										char_idx, 
										app.have_item_list[i], 
										magic_power,
										1 ) == 0 ){
							
							// When koudou_nyuuryoku_idx is non-zero and main_koudou_data[0,1] is
							// 3, gattai_magic_chk may replace the skill. A replacement whose flag
							// scr_hensu[4238+(j-48)] is 0 is shown masked.
							if( app.koudou_nyuuryoku_idx != 0 ){
								if( app.main_koudou_data[0,1] == 3 ){
									j = gattai_magic_chk( app, app.scr_hensu[1153+char_idx], app.main_koudou_data[0,3] );
								} else {
									j = app.scr_hensu[1153+char_idx];
								}
								if( j != app.scr_hensu[1153+char_idx] ){
									if( app.scr_hensu[4238+(j-48)] == 0 ){
										app.semi_auto_msg += "？？？？？？？？？";
									} else {
										app.semi_auto_msg += skill_name_tbl[j];
									}
								} else {
									app.semi_auto_msg += skill_name_tbl[j];
								}
							} else {
								app.semi_auto_msg += skill_name_tbl[app.scr_hensu[1153+char_idx]];
							}
						} else {
							err_chk_flg = true;
						}
					}
				} else {
					err_chk_flg = true;
				}

				// The fallback label follows the id range: below 72 gives 魔法スキル, 72 to 119 gives
				// 物理スキル.
				if( err_chk_flg ){
					if( app.scr_hensu[1153+char_idx] < 72 ){
						app.semi_auto_msg += "魔法スキル";
					} else {
						app.semi_auto_msg += "物理スキル";
					}
				}
			} else {
				if( app.scr_hensu[1153+char_idx] < 120 ){
					if( app.scr_hensu[554] == 99 ){
						app.semi_auto_msg += skill_name_tbl[app.scr_hensu[1153+char_idx]];
					} else {
						app.semi_auto_msg += "ブレイブストライク";
					}
				} else {
					// Ids of 120 and up use the list prepared at the start of this method with
					// mode 0xe. A type 22 skill while living_chr_get plus jyogai_chk equals
					// btl_ply_max, or a type 117 skill while btl_esc_flg is false, appends
					// nothing, so the message stays empty.
					if( skill_data_tbl[app.scr_hensu[1153+char_idx]][9] != 22
								|| living_chr_get( app, 0 ) + jyogai_chk( app, 0 ) != app.btl_ply_max ){
						if( skill_data_tbl[app.scr_hensu[1153+char_idx]][9] != 117
									|| app.btl_esc_flg ){
							int		magic_power;
							magic_power = app.btl_chr_sp_write[idx];
							app.btl_com_dat = btl_com_dat_get( app, app.scr_hensu[1153+char_idx] );
							// The name is shown only when the skill passes skill_use_chk against
							// the sp value and is also found in the list.
							if( skill_use_chk( app, 
										char_idx, 
										app.scr_hensu[1153+char_idx], 
										magic_power,
										1 ) == 0 
								&& have_item_list_idx_get( app, app.scr_hensu[1153+char_idx] ) != -1 ){
								app.semi_auto_msg += skill_name_tbl[app.scr_hensu[1153+char_idx]];
							} else {
								err_chk_flg = true;
							}

							// This fallback follows btl_com_dat as set by btl_com_dat_get just
							// above: 2 gives 魔法スキル, any other value 物理スキル.
							if( err_chk_flg ){
								if( app.btl_com_dat == 2 ){
									app.semi_auto_msg += "魔法スキル";
								} else {
									app.semi_auto_msg += "物理スキル";
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws a vertical bar of height hei at x,y: a half-alpha dark fill 13 wide and hei-6 tall, a
	/// button pattern stretched vertically, and caps 254 at the top and 255 at the bottom. With hei
	/// 320 the stretch is 100*(320-40)/6 = 4666 percent and the bottom cap sits at y+313.
	/// </summary>
	void btl_com_back_bar( gameSystem.GameLib app, int x, int y, int hei ) 
	{
		setColor( 0 );
		fillRect_half( x+4, y+3, 13, hei-6, 50 );

		draw_ptn_sub( app, SYS_KEY_BUTTON_ON, x, y+6, 100, 100*(hei-40)/6, 0 );

		draw_ptn( app, 254, x, y );
		draw_ptn( app, 255, x, y+(hei-1)-6 );
	}

	/// <summary>
	/// Draws the cockpit for the current battle phase. In manual mode, phase 2 shows the sliding
	/// command menu for the acting party member, phase 49 the leave-battle question, phase 6 the
	/// ally target panel and phase 7 the 2x2 enemy target grid. In auto mode it draws the auto
	/// button, and while certain message flags are set it turns the whole screen into one tap area.
	/// </summary>
	void btl_cock_draw( gameSystem.GameLib app )
	{
		int		i;
		int		alpha;
		int		ptn;
		int		flv;
		int		ax;
		int		ay;
		int		idx;
		int		x;
		int     bef_x;

		int		cnt;
		// Each row holds triples of pattern, x and y and lines up with the same row of b_key_tbl.
		// Rows 2 and 3 are the right-hand command column, picked by koudou_nyuuryoku_idx, and row
		// 1 is the left-hand column.
		int[][]	b_array
			={
			new int[] { 58, 875+screen_ofx, 2-screen_ofy,
						66, 870+screen_ofx, 130+screen_ofy-42,
						61, 870+screen_ofx, 242+screen_ofy-42,
						65, 870+screen_ofx, 354+screen_ofy-42,
						63, 870+screen_ofx, 466+screen_ofy-42 },

			new int[] { 67, 10-screen_ofx, 242+screen_ofy,
						74, 10-screen_ofx, 354+screen_ofy,
						73, 10-screen_ofx, 466+screen_ofy },

			new int[] { 58, 875+screen_ofx, 2-screen_ofy,
						66, 870+screen_ofx, 242+screen_ofy-42,
						65, 870+screen_ofx, 354+screen_ofy-42,
						63, 870+screen_ofx, 466+screen_ofy-42 },

			new int[] { 58, 875+screen_ofx, 2-screen_ofy,
						61, 870+screen_ofx, 242+screen_ofy-42,
						65, 870+screen_ofx, 354+screen_ofy-42,
						88, 870+screen_ofx, 466+screen_ofy-42 },
			};

		// Bit 2048 of cptDrw hides the whole cockpit, including the tap areas registered at the
		// end.
		if( ( app.cptDrw & 2048 ) != 0 ){
			return;
		}

		if( app.btl_auto_flg == false ){
			if( app.btl_pha == 2
						&& app.bcombo_ply_flg == false
						&& app.btl_start_mov == false ){
				if( berserker_chk( app, app.btl_act_que_tbl[0] ) == 0 && app.bcombo_ply_flg2 == false ){
					// The menu is drawn only for a party member (queue head below btl_ply_max)
					// without flag 0x4, while the slide timer below still advances for any actor
					// that passes the berserker and combo checks.
					if( app.btl_act_que_tbl[0] < app.btl_ply_max
							&& ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x4 ) == 0 ){

						// In the mirrored layout bef_x moves the right-hand panels toward the left
						// edge and x moves the left-hand column toward the right edge; both are 0
						// otherwise.
						if( app.sys_save[61] != 0 ){
							bef_x = -851 - screen_ofx*2;
							x = 870+screen_ofx*2;
						} else {
							bef_x = 0;
							x = 0;
						}

						int mov_x;

							// mov_x slides the panels by 81 px per step of btl_menu_move_time,
							// which runs from 0 to 6: at 0 everything is in place, at 6 it is 486
							// px away, and the sign follows the mirroring.
							if( app.sys_save[61] != 0 ){
								mov_x = app.btl_menu_move_time * 81 * -1;
								btl_com_back_bar( app, 960+screen_ofx-56 - mov_x, 189+screen_ofy, 320 ); 
								btl_com_back_bar( app, 54-screen_ofx + mov_x - 10, 202+screen_ofy-13, 320 ); 


								// The preview box is scaled to the text as (text width +
								// 100)*100/184 percent, so an 84 px text gives 184*100/184 = 100
								// percent; here the box starts text width + 70 px left of the
								// anchor.
								draw_ptn_sub( app, 10, 
										10-screen_ofx - mov_x - bef_x - (str_getWidth( app.semi_auto_msg ) + 70),
										465+screen_ofy + 40-29,
										( str_getWidth( app.semi_auto_msg ) + 70 + 30)*100/184,
										100,
										0 );

								setFont( 0, 6 );
								__setColor( app, 0xFFFFFF );
								_drawString( app.semi_auto_msg, 10-screen_ofx - mov_x - bef_x - str_getWidth( app.semi_auto_msg ) + 10, 467+screen_ofy + 40-29);

								draw_ptn_center2( app, btl_cmd_bup_tbl[app.scr_hensu[1211+app.btl_chr_area[app.btl_act_que_tbl[0]]]],
										7-screen_ofx + mov_x + 48,
										162+screen_ofy+6 - 37 );

								draw_ptn( app, 172, 
										7-screen_ofx + mov_x,
										162+screen_ofy - 37 );

								draw_ptn_center2( app, 173 + app.koudou_nyuuryoku_idx,
										7-screen_ofx + mov_x + 46,
										162+screen_ofy + 48 - 37 ); 

								// While a follow-up input is in progress, a second banner shows
								// kp_semi_auto_msg with the portrait of the member in
								// main_koudou_data[0,0].
								if( app.koudou_nyuuryoku_idx != 0 ){
									int kp_wid;

									kp_wid = (str_getWidth( app.kp_semi_auto_msg ) + 100)*100/184;

									draw_ptn_sub( app, 11,
											-screen_ofx + mov_x + 86,
											85+screen_ofy - 13,
											kp_wid,
											165,
											0 );

											draw_ptn( app, btl_cmd_bup_tbl[app.scr_hensu[1211+app.btl_chr_area[app.main_koudou_data[0,0]]]]-7, 
														-screen_ofx + mov_x + 5, 
														85+screen_ofy-13 + 4 ); 
									setFont( 0,  6 ); 
									_drawString( app.kp_semi_auto_msg, 94-screen_ofx + mov_x, 85+screen_ofy+12-13 );

									setFont( 0, 6 );
									draw_ptn( app, 260, 
											-screen_ofx + mov_x, 
											85+screen_ofy-13 );

									draw_ptn_center2( app, 173,
											-screen_ofx + mov_x + 86-43,
											85+screen_ofy+46-17 + 8-13
											);
								} 

								if( app.leader_kouka != -1 ){
									int wid;

									// wid is a scale in percent of a 184 px pattern, and
									// wid*184/100 turns it back into pixels to right-align the
									// box: a 92 px text gives wid 150 and a 276 px box.
									wid = (str_getWidth( emy_leader_setumei_tbl[app.leader_kouka] ) + 184)*100/184;

									draw_ptn_sub( app, 10,
											960+screen_ofx + mov_x - (wid * 184/100), 
											USER_KEY_BUTTON_MAX-screen_ofy, 
											wid, 
											100,
											0 );
									setFont( 0, 6 );
									_drawString( emy_leader_setumei_tbl[app.leader_kouka], 
											956+screen_ofx + mov_x - str_getWidth( emy_leader_setumei_tbl[app.leader_kouka] ), 
											USER_KEY_BUTTON_MAX-screen_ofy + 4 );
									setFont( 0, 6 );
								} 
							} else {
								mov_x = app.btl_menu_move_time * 81;
								btl_com_back_bar( app, 960+screen_ofx - 56 - 10 + mov_x,  202+screen_ofy - 13, 320  ); 
								btl_com_back_bar( app, 54-screen_ofx - 6 - mov_x, 231+screen_ofy, 320  ); 


								draw_ptn_sub( app, 11, 
										10-screen_ofx + 68 - mov_x + bef_x,
										465+screen_ofy + 40,
										( str_getWidth( app.semi_auto_msg ) + 100)*100/184, 100, 0 );

								setFont( 0, 6 );
								__setColor( app, 0xFFFFFF );
								_drawString( app.semi_auto_msg, 
										10-screen_ofx + 68 + 4 - mov_x + bef_x,
										467+screen_ofy+40
										);

								draw_ptn_center2( app, btl_cmd_bup_tbl[app.scr_hensu[1211+app.btl_chr_area[app.btl_act_que_tbl[0]]]],
										858+screen_ofx + mov_x + bef_x + 5 + 35 + 8,
										162+screen_ofy+6 - 37 );

								draw_ptn( app, 172, 
										858+screen_ofx + mov_x + bef_x,
										162+screen_ofy - 37 );

								draw_ptn_center2( app, 173 + app.koudou_nyuuryoku_idx, 
										858+screen_ofx + mov_x + bef_x + 46,
										162+screen_ofy+48 - 37 );

								if( app.koudou_nyuuryoku_idx != 0 ){
									int kp_wid;

									kp_wid = (str_getWidth( app.kp_semi_auto_msg ) + 184)*100/184;

									// Only this layout caps the banner scale at 180 percent, about
									// 331 px.
									if( kp_wid >= 180 ){
										kp_wid = 180;
									}

									draw_ptn_sub( app, 10,
											960+screen_ofx + mov_x + bef_x - (kp_wid * 184/100), 
											85+screen_ofy-13,
											kp_wid, 
											165,
											0 );

									draw_ptn( app, btl_cmd_bup_tbl[app.scr_hensu[1211+app.btl_chr_area[app.main_koudou_data[0,0]]]]-7,
											874+screen_ofx + mov_x + bef_x + 5,
											85+screen_ofy-13 + 4 );
									setFont( 0,  6 );
									_drawString( app.kp_semi_auto_msg, 
											870+screen_ofx + mov_x + bef_x - str_getWidth( app.kp_semi_auto_msg ),
											85+screen_ofy+12-13 );

									setFont( 0, 6 );
									draw_ptn( app, 260, 874+screen_ofx + mov_x + bef_x, 85+screen_ofy-13 );
									draw_ptn_center2( app, 173, 
											874+screen_ofx + mov_x + bef_x + 86-43, 
											85+screen_ofy+46-17 + 8-13
											);
								}

								if( app.leader_kouka != -1 ){
									int wid;

									wid = (str_getWidth( emy_leader_setumei_tbl[app.leader_kouka] ) + 184)*100/184;

									draw_ptn_sub( app, 11,
											-screen_ofx - mov_x, 
											USER_KEY_BUTTON_MAX-screen_ofy, 
											wid, 
											100,
											0 );
									setFont( 0, 6 );
									_drawString( emy_leader_setumei_tbl[app.leader_kouka], 
											4-screen_ofx - mov_x, 
											USER_KEY_BUTTON_MAX-screen_ofy + 4 );
									setFont( 0, 6 );
								}
							}

							// Both branches give 4 buttons from row 2+koudou_nyuuryoku_idx: 0
							// picks row 2 and 1 picks row 3.
							if( app.koudou_nyuuryoku_idx == 0 ){
								cnt = 4;
								idx = 2+app.koudou_nyuuryoku_idx;
							} else {
								cnt = 4;
								idx = 2+app.koudou_nyuuryoku_idx;
							}
							for( i=0; i<cnt; i++ ){
								alpha = 100;
		
								// Patterns 74 and 73 slide by 71 px per step and in the direction
								// opposite to the other buttons.
								if( app.sys_save[61] != 0 ){
									mov_x = app.btl_menu_move_time * 81 * -1;
									if( b_array[idx][i*3] == 74 
												|| b_array[idx][i*3] == 73 ){
										mov_x = app.btl_menu_move_time * 71;
									}
								} else {
									mov_x = app.btl_menu_move_time * 81;
									if( b_array[idx][i*3] == 74 
												|| b_array[idx][i*3] == 73 ){
										mov_x = app.btl_menu_move_time * 71 * -1;
									}
								}

								// A dimmed button (alpha 50) is drawn with key 0, so it can't be
								// pressed. Flag 0x40000000 dims every button except patterns 63,
								// 74, 73 and 88, and status 0x800 dims pattern 65.
								if( b_array[idx][i*3] != 63
												&& b_array[idx][i*3] != 74
												&& b_array[idx][i*3] != 73
												&& b_array[idx][i*3] != 88 
												&& btl_flg_chk( app, app.btl_act_que_tbl[0], 0x40000000, 2 ) != 0 ){
									alpha = 50;
								} else if( b_array[idx][i*3] == 65 
										&& btl_stat_chk( app, app.btl_act_que_tbl[0], 0x00000800 ) != 0 ){
									alpha = 50;
								}

								ptn = b_array[idx][i*3];
								// Pattern 88 takes its art from main_koudou_data[0,1]: 1 gives
								// 350, 4 keeps 88 and any other value gives 348.
								if( ptn == 88 ){
									if( app.main_koudou_data[0,1] == 1 ){
										ptn = 350;
									} else if( app.main_koudou_data[0,1] != 4 ){
										ptn = 348;
									}
								}

								ay = 0;
								// In the mirrored layout the speed button (pattern 58) moves down
								// by 542 px.
								if( ptn == 58 
											&& app.sys_save[61] != 0 ){
									ay = 542;
								}

								// A button is highlighted only when it is the cursor button
								// (selBtlBk), the right-hand column is active (btl_com_pha 0) and
								// no fever selection is open. The returned value is reused as the
								// scale of the speed overlay.
								flv = btl_button_draw( app, b_array[idx][i*3 + 1] + mov_x + bef_x, 
										b_array[idx][i*3 + 2] + ay,
										app.selBtlBk == i && app.btl_com_pha == 0 && app.btl_fever_sel_flg == false ? 1 : 0, 
										alpha,
										alpha == 100 ? b_key_tbl[idx][i] : 0, 
										ptn );

								// The overlay shows the current speed: ply_speed 1, 2 and 3 pick
								// patterns 376, 372 and 373.
								if( ptn == 58 ){
									int[]	sp_mode_ptn
									=		{376, 372, 373};

									draw_ptn_sub( app, 
											sp_mode_ptn[(int)(ply_speed-1)], 
											b_array[idx][i*3 + 1] + mov_x + bef_x + 68-31-app.zoom_ofs[0], 
											b_array[idx][i*3 + 2] + 68 + ay-27-app.zoom_ofs[1],
											flv, flv, 0 );
								}
							}

							if( app.sys_save[61] != 0 ){
								mov_x = app.btl_menu_move_time * 81 * -1;
							} else {
								mov_x = app.btl_menu_move_time * 81;
							}
							// Left column from row 1: active while btl_com_pha is 1, moved up 29
							// px when mirrored, and its first button is dimmed and keyless while
							// btl_esc_flg is false.
							for( i=0; i<3; i++ ){
								alpha = 100;
								
								if( app.btl_esc_flg == false
											&& i == 0 ){
									alpha = 50;
								}

								if( app.sys_save[61] != 0 ){
									btl_button_draw( app, b_array[1][i*3 + 1] - mov_x + x, 
											b_array[1][i*3 + 2] - 29,
											app.selBtlBk == i && app.btl_com_pha == 1 && app.btl_fever_sel_flg == false ? 1 : 0, 
											alpha,
											alpha == 100 ? b_key_tbl[1][i] : 0, 
											b_array[1][i*3 + 0] );
								} else {
									btl_button_draw( app, b_array[1][i*3 + 1] - mov_x + x, 
											b_array[1][i*3 + 2],
											app.selBtlBk == i && app.btl_com_pha == 1 && app.btl_fever_sel_flg == false ? 1 : 0, 
											alpha,
											alpha == 100 ? b_key_tbl[1][i] : 0, 
											b_array[1][i*3 + 0] );
								}
							}
						}

						// The slide timer moves one step per call toward 6 while
						// btl_menu_move_set_flg is set and toward 0 otherwise, so a full slide
						// takes six calls.
						if( app.btl_menu_move_set_flg == false ){
							if( app.btl_menu_move_time != 0 ){
								app.btl_menu_move_time--;
							}
						} else {
							if( app.btl_menu_move_time < 6 ){
								app.btl_menu_move_time++;
							}
						}

				} else {
					// Outside the command turn the timer is reset to 0, so the menu next appears
					// already in place.
					app.btl_menu_move_time = 0;
				}
			} else if( app.btl_pha == 49 ){
				// Phase 49 asks whether to leave the battle and passes esc_ask_str as the choices.
				string[]	set_dat
							={ "戦闘から離脱しますか？", "" };
	
				set_font_type2( 6 );
				sel_window_draw( app, 
						5, 
						220, 
						set_dat, 
						esc_ask_str, 
						2, 
						app.genFlg & 1, 
						KEY_DIR_4, 
						0 );
			} else if( app.btl_pha == 6 && app.selBtl != 7 ){
				// Ally target panel: with leader_idx 3 the window starts at y 216 and is 300 tall;
				// each step below 3 moves it down 108 px and shortens it by 108, so leader_idx 2
				// gives y 324 and height 192.
				int		leader_idx = leader_num_get( app );
				int		char_idx;
				int		screen_ax;
				int		cmd;

				screen_ax = 0;
				if( app.sys_save[61] != 0 ){
					screen_ax = -794-screen_ofx*2;
				}

				window_draw( app, 
						799+screen_ofx+screen_ax,
						216+screen_ofy + (3-leader_idx) * 108, 
						160, 
						300 - (3-leader_idx) * 108,
						8192, 
						3, 
						100 );

				for( i=0; i<3; i++ ){
					alpha = 100;

					char_idx = i;
					// Rows whose area slot scr_hensu[1211+i] is -1 are skipped; each row sits 108
					// px below the previous one.
					if( app.scr_hensu[1211+char_idx] != -1 ){
						ax = 799+screen_ofx+screen_ax;
						ay = 216+screen_ofy + i * 108 + (3-leader_idx) * 108;

						cmd = btl_cmd_bup_tbl[app.scr_hensu[1211+char_idx]] + 5;
						// A 39 item dims members with flag 0x80000. 27 or
						// 28 items and 22 skills dim members with hp above 0 or
						// that flag. Otherwise members at hp 0 are dimmed unless the skill type is
						// 92.
						if( app.btl_com_dat == 3
									&& item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 ){
							if( ( app.btl_chr_flg[char_idx] & 0x00080000 ) != 0 ){
								alpha = 50;
							}
						} else if( app.btl_com_dat == 3
									&& ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 28 ) 
								|| app.btl_com_dat != 3 
									&& skill_data_tbl[app.skillIdxSta][9] == 22 ){
							if( app.btl_chr_hp[char_idx] > 0
										|| ( app.btl_chr_flg[char_idx] & 0x00080000 ) != 0 ){
								alpha = 50;
							}
						} else {
							if( app.btl_chr_hp[char_idx] <= 0
										&& skill_data_tbl[app.skillIdxSta][9] != 92 ){
								alpha = 50;
							} else if( skill_data_tbl[app.skillIdxSta][12] == -6
										&& act_chr_chk( app, char_idx ) != 0 ){
								alpha = 50;
							}
						}

						draw_ptn( app, 290, ax + 15, ay + 8 );
						draw_ptn_sub2( app, cmd, ax + 15 + 5, ay + 8 + 6, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );

						// The member in area i+3 is drawn 62 px to the right of the one in area i,
						// with the same dimming.
						if( char_idx < 3 ){
							if( app.scr_hensu[1211+3+char_idx] != -1 ){
								cmd = btl_cmd_bup_tbl[app.scr_hensu[1211+3+char_idx]] + 5;
								// Characters from 5 up use pattern +3 or +7, chosen by comparing
								// scr_hensu[409+(char-5)] with 31.
								if( app.scr_hensu[1211+3+char_idx] >= 5 ){
									if( app.scr_hensu[409+(app.scr_hensu[1211+3+char_idx]-5)] < 31 ){
										cmd = btl_cmd_bup_tbl[app.scr_hensu[1211+3+char_idx]] + 3;
									} else {
										cmd = btl_cmd_bup_tbl[app.scr_hensu[1211+3+char_idx]] + 7;
									}
								}

								draw_ptn_sub2( app, cmd, ax + 15 + 5 + 62, ay + 8 + 6, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0 );
							}
						}

						// Only undimmed rows get a tap area (key 14+i) and, when already chosen as
						// a target, a frame.
						if( alpha == 100 ){
							if( target_set_chk( app, char_idx ) != 0 ){
								window_draw( app, ax + 15 - 3, ay + 8 - 3, 136, 74, 262144, 3, 100 );
							}

							sys_key_req( 14+i, 
									ax, 
									ay,
									130, 
									68,
									1,
									2 );
						}
					}
				}
			} else if( app.btl_pha == 7 && app.selBtl != 7 ){
				int[]	set_key_ptn
						={ 355,365,366,367 };

				int		char_idx;
				int		screen_ax;

				screen_ax = 0;
				if( app.sys_save[61] != 0 ){
					screen_ax = -750 - screen_ofx*2;
				}

				window_draw( app, 
							755+screen_ofx+screen_ax, 
							320+screen_ofy, 
							200, 
							200, 
							8192,
							3,
							100 );

				// i 0 and 1 fill the right column and i 2 and 3 the left one (ax drops 110 when
				// i/2 is 1); odd i is the lower row. Areas 6, 7, 9 and 10 map to keys KEY_DIR_5
				// plus 0, 1, 3 and 4.
				for( i=0; i<4; i++ ){
					ax = 755+screen_ofx+screen_ax + 11 + 110 - i/2 * 110;
					ay = 320+screen_ofy+12 + (i%2) * 108;

					char_idx = area_emy_idx_get( app, b_chk_area[i] );

					// Empty areas and enemies at hp 0 get placeholder pattern 46 and no key.
					if( char_idx != -1 && app.btl_chr_hp[char_idx] > 0 ){
						btl_button_draw( app, ax, ay, 0, 100, KEY_DIR_5+(b_chk_area[i]-6), set_key_ptn[i] );

							if( target_set_chk( app, char_idx ) != 0 ){
								window_draw( app, 
										ax - 3, 
										ay - 3, 
										74, 
										74, 
										262144, 
										3, 
										100 );
							}
					} else {
						draw_ptn( app, 46, ax, ay );
					}
				}
			}
		}

		// Auto mode shows the auto button only while no message with bits 0x20400 is waiting,
		// auto_chg_wait is 0 and the battle is running and not ending. In phase 5 it also waits
		// for moji_time to reach 0, or for all steal messages to be drawn with kibako_set_flg
		// clear.
		if( app.btl_auto_flg == true
					&& ( app.btl_moji_flg & 0x00020400 ) == 0
					&& app.auto_chg_wait == 0
					&& app.battle_flg == true
					&& app.battle_end_flg == false ){
			if( app.btl_pha != 5 
					|| app.moji_time == 0  
					|| ( app.steal_msg_idx == app.steal_msg_draw_idx && app.kibako_set_flg == false ) ){
				x = 0;
				if( app.sys_save[61] != 0 ){
					x = 870+screen_ofx*2;
				}
				// The button sprite and its 68 px square KEY_DIR_25 tap area appear only while
				// btl_auto_flg_keep is set.
				if( app.btl_auto_flg_keep == true ){
					SprReqSub( shared_data.all_img[app.all_idx[64]],
							10-screen_ofx + x, 387+screen_ofy,
							app.all_ptn[SYS_KEY_BUTTON_ON], app.all_ptn[257], app.all_ptn[258], app.all_ptn[259],
							0, 0, 100, 100, 0, -1, 0, 100,
							b_icade_col_par_get() );

					sys_key_req(KEY_DIR_25, 10-screen_ofx + x, 387+screen_ofy, 64*1+4, 64*1+4, 1, 2 );
				}
			}
		}

		// While such a message waits, or when zenmetu_flg is set, the whole screen becomes one
		// KEY_DIR_5 tap area.
		if( ( app.btl_moji_flg & 0x00020400 ) != 0 
					|| app.zenmetu_flg == true ){
			sys_key_req( KEY_DIR_5, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
		}
	}

	/// <summary>
	/// Draws and advances the battle message log and, while moji_time runs, the current message;
	/// nothing is drawn once result_start_flg is set.
	/// </summary>
	void btl_moji_disp( gameSystem.GameLib app ) 
	{
		if( app.result_start_flg == false ){
			set_font_type2( 6 );

 			btl_msg_log_draw( app );

			btl_msg_log_ctrl( app );

			if( app.moji_time != 0 ){
				setFont( 0, 6 );
				// The target name is shown only with the SYS_KEY_BUTTON_OFF bit set and bit
				// 16777216 clear. Items use the target type from item_effect_no_tbl, an actor with
				// flag 0x200000 in phase 6 or 7 uses 0, and otherwise the skill's column 4 is
				// used.
				if( ( app.btl_moji_flg & SYS_KEY_BUTTON_OFF ) != 0  
						&& ( app.btl_moji_flg & 16777216 ) == 0 ){

					if( app.btl_com_dat == 3 ){
						skill_target_name_draw( app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
					} else {
						if( ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x00200000 ) != 0
								&& ( app.btl_pha == 7 || app.btl_pha == 6 ) ){
							skill_target_name_draw( app, 0 );
						} else {
							skill_target_name_draw( app, skill_data_tbl[app.skillIdxSta][4] );
						}
					}
				}

				// The timer falls by ply_speed per call, so at speed 2 a 60 becomes 58; at 0 or
				// below it is clamped to 0 and btl_moji_flg is cleared, which also stops the
				// indicator below on that call.
				app.moji_time -= (short)(1 * ply_speed);
				if( app.moji_time <= 0 ){
					app.moji_time = 0;
					app.btl_moji_flg = 0;
				}

				// In auto mode, outside conversations and unless auto_moji_non_kasoku_flg is set,
				// a message lasts at most 8 more units: a 58 is cut to 8.
				if( app.btl_auto_flg == true
						&& app.kaiwa_flg == false
						&& app.auto_moji_non_kasoku_flg == false
						&& app.moji_time > 8 ){
					app.moji_time = 8;
				}

				// The waiting indicator bobs down by sysTim/4%5, that is 0 to 4 px, changing every
				// 4 ticks.
				if( ( app.btl_moji_flg & 0x00020400 ) != 0 ){
					draw_ptn_sub( app, 225, 898, USER_KEY_BUTTON_MAX-screen_ofy + app.sysTim/4%5, 70, 50, 0 );
				}
			}
		}
	}
};
