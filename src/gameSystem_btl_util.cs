/*
 * Shared helpers for the battle and scene code of gameSystem, mostly reading and writing GameLib
 * fields and its scr_hensu and scr_flg arrays. They cover paired character lookups through battle
 * areas, support command entry, enemy scaling by difficulty, the demon lord's level stage and
 * magic, and a treasure box table built by scanning script bytes. There are also timers, the
 * imgCtrl slot pool, layout drawing, an input lock, version data, fixed-point angle and
 * square-root math, and the camera offset. Some calls come in an order: makeItemNumTbxTbl fills
 * the table that getClassItemTbxPicChangeTbl reads. Within one layout, a keyed pattern sets the
 * rect that later centered items use. checkLockJoy saves the input that returnLockJoy restores.
 */
using UnityEngine;

#pragma warning disable 0219
#pragma warning disable 0414

public partial class  gameSystem
{
	/// <summary>
	/// Searches the btl_com_tbl row chosen by 1+koudou_nyuuryoku_idx for com. A miss also returns
	/// 0, so it cannot be told apart from a match at position 0.
	/// </summary>
	int	btl_com_idx_get( GameLib app , int com )
	{
		int	i , max;
		int	ret = 0;
		max = btl_com_tbl[1+app.koudou_nyuuryoku_idx].Length;
		for( i=0 ; i<max ; i++ ){
			if( com == btl_com_tbl[1+app.koudou_nyuuryoku_idx][i] ){
				ret = i;
				break;
			}
		}
		return	ret;
	}

	/* ***   主人公   *** */
	int	btl_main_chr_get( GameLib app , int idx )
	{
		// Player areas pair as 0↔3, 1↔4, 2↔5. A player standing in area 3 or above is mapped to
		// the character in area minus 3, so area 4 looks up area 1. Enemy indices and areas below
		// 3 come back unchanged.
		if( idx < app.btl_ply_max ){
			if( app.btl_chr_area[idx] >= 3 ){
				idx = btl_area_chr_get( app, app.btl_chr_area[idx]-3 );
			}
		}
		return	idx;
	}

	/* ***   仲間   *** */
	int	btl_sub_chr_get( GameLib app , int idx )
	{
		// This mirrors btl_main_chr_get: a player in area 0–2 is mapped to the character in area
		// plus 3. Any other index is returned as given.
		if( idx < app.btl_ply_max ){
			if( app.btl_chr_area[idx] < 3 ){
				idx = btl_area_chr_get( app, app.btl_chr_area[idx]+3 );
			}
		}
		return	idx;
	}

	/* ***   石化したキャラクタ数をカウントして返す   *** */
	int	btl_ply_rock_cnt_get( GameLib app )
	{
		int	i , ldr_num;
		int	ret = 0;

		// Only the first leader_num_get entries are checked. A character counts only while its HP
		// is above 0 and bit 8192 of btl_chr_stat is set.
		ldr_num = this.leader_num_get( app );
		for( i=0 ; i<ldr_num ; i++ ){
			if( app.btl_chr_hp[i] > 0 ){
				if( ( app.btl_chr_stat[i] & 8192 ) != 0 ){
					ret++;
				}
			} 
		}
		return	ret;
	}

	/* ***   キャラクターのポジション情報を設定する   *** */
	public Vector3	btl_chr_ippo_temae_get( GameLib app , Vector3 vec , int tag_idx )
	{
		// tag_idx must be an enemy index (at least btl_ply_max), because the monster_dat_tbl row
		// is tag_idx minus btl_ply_max. For type 2 or 8, efe_pos_set and then efe_pos_hosei_chk
		// fill efe_pos, and y is lowered by efe_pos[1]/100.
		if( app.monster_dat_tbl[tag_idx - app.btl_ply_max][1] == 2 ||
			app.monster_dat_tbl[tag_idx - app.btl_ply_max][1] == 8 ){
			this.efe_pos_set( app, tag_idx, 1 );
			this.efe_pos_hosei_chk( app, tag_idx, -1 );
			vec.y -= (float)app.efe_pos[1]/100f;
		}

		/* ***   自分の一歩手前の場所   *** */
		vec.x -= 1f + app.btl_chr_width[tag_idx]*105/100/200f;
		if( vec.x < -6.36f ){
			vec.x = -6.36f;
		}
		vec.z += 14f;
		return vec;
	}

	/* ***   応援専用コマンド入力   *** */
	int	ouen_com_set( GameLib app )
	{
		int	i;
		int	new_flg;

		// Returns 0 only on the normal-attack branch and 1 otherwise. selBtl is set to 7 before
		// any branch runs, so every path queues or keeps command 7.
		new_flg = 1;
		app.selBtl = 7;

		if( app.main_koudou_data[0,1] == 4 ){
			//通常攻撃
			app.btl_com_dat = 1;
			app.area_check = 0;	//全エリア
			new_flg         = 0;
			if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ){
				app.tap_key_select = true;
			}
			if( app.sys_save[88] == 0 && !app.tap_key_select ){
				app.not_flip_cnt = 4;
			}
			// The current phase is pushed onto the ret_btl_pha stack (post-increment index) before
			// switching to phase 7, so that it can be popped later.
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.btl_pha     = 7;
			new_flg         = 0;
			btl_main_char_cmd_keep( app, app.btl_act_que_tbl[0],app.selBtl,0 , app.main_koudou_data[0,2]);
			app.cr_rnd_ofs = 20;
		} else if( app.main_koudou_data[0,1] == 1 ){
			//王子が防御
			app.main_koudou_data[1,1] = 7;
			this.def_action_set( app );
			app.btl_pha = 5;
			// If equipment effect 166 is present on the acting character, the phase becomes 32
			// instead of 5. A damage draw is then requested for the character in area minus 3,
			// with the actor's max HP as the amount.
			i = soubi_kouka_chk_sub(app,app.btl_act_que_tbl[0],166,1);
			if( i != 0 ){
				app.btl_pha     = 32;
				this.dam_draw_req( app, this.btl_area_chr_get(app,app.btl_chr_area[app.btl_act_que_tbl[0]]-3), this.btl_chr_hpmax_get(app,app.btl_act_que_tbl[0]), 0, 28, 0 );
			}
		} else {
			// Any other value queues command 7 against selUse plus btl_ply_max, an enemy index,
			// and starts a one-entry combo.
			this.btl_main_char_cmd_keep( app, app.btl_act_que_tbl[0] , app.selBtl , 0 , (app.selUse+app.btl_ply_max) );
			app.btl_pha         = 5;
			app.bcombo_ply_flg  = true;
			app.bcombo_num_idx  = 0;
			app.bcombo_num_max  = 1;
		}
		return	new_flg;
	}

	//皇帝の作戦で仲間の行動をチェック
	int	btl_support_skl_chk( GameLib app )
	{
		int	ret = -1;

		// scr_hensu[411] is reported only once scr_hensu[2] reaches 85. Below that the result is
		// -1.
		if( app.scr_hensu[2] >= 85 ){
			ret   = app.scr_hensu[411];
		}
		return	ret;
	}

	//小さくなっているキャラクターのステータスをチェック
	void	stat_mini_reset( GameLib app , int idx )
	{
		//大きさの異常の場合
		if( ( app.btl_chr_flg2[idx] & 1107296256 ) != 0 ){
			// The reset runs only when some bit of the 1107296256 mask is set and equipment effect
			// 195 is absent. It clears those bits, resets the position and scales back to
			// btl_chr_scale_kp times 100.
			if( soubi_kouka_chk_sub(app,idx,195,1) == 0 ){

				app.btl_chr_flg2[idx] &= ~1107296256;

				btl_mini_pos_reset( app, idx );
				btl_chr_scale_req_set( app, idx, (int)(app.btl_chr_scale_kp[idx,0]*100), 60, 20 );
				// A character in a main area (0–2) also restores its partner in area plus 3, but
				// only when that slot in scr_hensu is not -1.
				if( app.btl_chr_area[idx] < 3 && app.scr_hensu[1211+(app.btl_chr_area[idx]+3)] != -1 ){
					int	no = btl_area_chr_get( app, app.btl_chr_area[idx]+3 );

					btl_mini_pos_reset( app, no );
					btl_chr_scale_req_set( app, no, (int)(app.btl_chr_scale_kp[no,0]*100), 60, 20 );
				}
			}
		}
	}

	//戦闘中アニメ変更（自動戦闘時など）
	void	btl_auto_motion_chg( GameLib app )
	{
		int	chr_idx;
		int	i;

		// Players map to object indices through scr_hensu[1211+area], and enemies map to object 8
		// plus their offset. With auto battle on, players request animation 19 and enemies 6; with
		// it off, those animations are ended instead.
		for( i=0 ; i<app.btl_ply_max ; i++ ){
			chr_idx = app.scr_hensu[1211+app.btl_chr_area[i]];
			if( app.btl_auto_flg ){
				btl_animation_req( chr_idx, 19, 0f, 0 );
			} else {
				obj_ani_end_set( app, chr_idx , anime_name_tbl[19] );
			}
		}
		for( i=app.btl_ply_max ; i<app.btl_chr_max ; i++ ){
			if( app.btl_auto_flg ){
				btl_emy_animation_req( i-app.btl_ply_max, 6, 0f, 0 );
			} else {
				obj_ani_end_set( app, 8+(i-app.btl_ply_max), emy_anime_name_tbl[6] );
			}
		}
	}

	/* *** 2012/10/11 *** */
	//戦闘中アニメ速度の再設定
	void	btl_auto_motion_reset( GameLib app )
	{
		int	chr_idx;
		int	i;
		Animator anim;

		// This uses the same object mapping as btl_auto_motion_chg. Each object is expected to
		// carry an Animator. Enemies whose btl_chr_img_no is 28 or more run at 1× ply_speed
		// instead of 1.5×.
		for( i=0 ; i<app.btl_ply_max ; i++ ){
			chr_idx = app.scr_hensu[1211+app.btl_chr_area[i]];
			anim = GSYS.cobj_data_obj[chr_idx].GetComponent< Animator >();
			anim.speed = 1.5f*ply_speed;
		}
		for( i=app.btl_ply_max ; i<app.btl_chr_max ; i++ ){
			anim = GSYS.cobj_data_obj[8+(i-app.btl_ply_max)].GetComponent< Animator >();
			if( app.btl_chr_img_no[i] < 28 ){
				//通常		1.5倍速
				anim.speed = 1.5f*ply_speed;
			} else {
				//大型モンスター	1倍速
				anim.speed = 1f*ply_speed;
			}
		}
	}

	//大きさの設定
	float	btl_mon_def_size_get( GameLib app , int mon_idx , int mode )
	{
		float	sca = 1.5f;

		// Negative entries become -1 before the low byte is compared. Scale is 1.0 for type 8 or
		// the 33 byte, 1.3 for type 3, 1.3 for type 2 (1.2 when mode is non-zero), and 1.5
		// otherwise.
		if( app.monster_dat_tbl[mon_idx][1] == 8 || (app.monster_dat_tbl[mon_idx][0] < 0 ? -1 : app.monster_dat_tbl[mon_idx][0]&0xff) == 33 ){
			sca = 1.0f;
		} else {
			//大きさを修正する
			if( app.monster_dat_tbl[mon_idx][1] == 2 ){
				sca = 1.3f;
				if( mode != 0 ){
					sca = 1.2f;
				}
			} else if( app.monster_dat_tbl[mon_idx][1] == 3 ){
				sca = 1.3f;
			}
		}
		return	sca;
	}

	/* *** 2013/06/10 ***	 */
	//モンスター特化による属性のチェック
	int	btl_emy_skill_zoku_get( GameLib app , int emy_idx , int skill_idx )
	{
		int	zoku;
		// The element comes from column 2 of skill_data_tbl. For an enemy whose command is 9 and
		// whose btl_mst_zoku is non-zero, it becomes a one-bit mask 1<<(zoku-1), so a zoku of 3
		// gives 4.
		zoku = skill_data_tbl[skill_idx][2];
		if( emy_idx >= app.btl_ply_max && btl_com_dat_get(app,skill_idx) == 9 && app.btl_mst_zoku[emy_idx-app.btl_ply_max] != 0 ){
			//敵が通常攻撃の時で、属性特化攻撃の時
			zoku = (1 << (app.btl_mst_zoku[emy_idx-app.btl_ply_max]-1));
		}
		return	zoku;
	}

	//累積ヒット数の反映
	void	total_hit_add( GameLib app , int add )
	{
		// The running hit total saturates at 9999 rather than growing further.
		app.all_hit_count += add;
		if( app.all_hit_count > 9999 ){
			app.all_hit_count = 9999;
		}
	}

	//ターン開始時のＢＧ回復
	void	f_turn_bg_heal( GameLib app , int idx )
	{
		int	chr_idx;
		int	add;
	
		chr_idx = app.scr_hensu[1211+app.btl_chr_area[idx]];
		add   = 2;
		add  += this.soubi_kouka_chk_sub( app, this.btl_main_chr_get(app,idx), 150, 1 );
	}

	//どうぐを使った演出エフェクトの削除
	int	next_btl_efe_delete_wait()
	{
		int i;
		int ret = 0;
		GameObject	look_obj;
		// Each id is formatted to three digits, so 6 looks for "ef006(Clone)". GameObject.Find
		// returns at most one object per name, so one call removes at most one instance per id.
		// Returns 1 if anything was destroyed.
		int[]	effe_tbl = 
		{
			18,400,403,    19,401,404,    20,402,405,
			6,
		};

		for( i=0 ; i<effe_tbl.Length ; i++ ){ 
			look_obj = GameObject.Find( "ef" + string.Format( "{0:D3}", effe_tbl[i] ) +"(Clone)" );
			if( look_obj != null ){
				UnityEngine.Object.Destroy( look_obj );
				ret = 1;
			}
		}
		return	ret;
	}

	/* *** 2013/07/04 *** */
	//モンスターの出現チェック
	int	btl_mon_stat_uwanose_chk( GameLib app , int size , int mon_no )
	{
		int i,j;
		int ret = 1;

		// Only difficulty 3 with size above 1 can return 1. ret is cleared when mon_no appears in
		// the first four columns of any monster_group_tbl row from 150 to 199, so 1 means not
		// found there.
		if( app.scr_flg[140] == 3 && size > 1 ){	//強さレベル３の時
			for( i=150; i<200 ; i++ ){
				j  = 0;
				for( j=0 ; j<4 ; j++ ){
					if( monster_group_tbl[i][j] == mon_no ){
						ret = 0;
						break;
					}
				}
				// j below 4 means the inner loop broke on a match, so the outer scan stops too.
				if( j != 4 ){
					break;
				}
			}
		} else {
			ret = 0;
		}
		return ret;
	}

	//レベルで加算する部分を数値を返す
	int	btl_nanido_param_get( GameLib app, int emy_lv, int g_mode , int uwanose_flg )
	{
		int	ret = 100;
		int	now;

		// Level is capped at 25. When scr_flg[140] > 1, levels below 3 return 100, and
		// levels from 3 up to 15 are raised to 15. The rate then climbs linearly
		// from table entry 1 and reaches the full difference at the cap. A g_mode outside 0..2
		// returns 100.
		if( emy_lv > 25 ){
			emy_lv = 25;
		}

		if( g_mode == 0 ){
			if( app.scr_flg[140] > 1 ){
				if( emy_lv >= 3 ){
					if( emy_lv < 15 ){
						emy_lv = 15;
					}
					ret = game_lv_late[1];	//とりあえず最低値を入れる
					// Example with scr_flg[140] 3 and level 20: the base entry plus 20/25 of the
					// gap to entry 3, which is 80%. A level of 10 is first raised to 15, giving
					// 60%.
					ret+= ( game_lv_late[app.scr_flg[140]] - game_lv_late[1] ) * emy_lv / 25;
					// After raising, emy_lv equals 15 for every original level from 3 to 15. The
					// uwanose bonus therefore covers that whole range.
					if( emy_lv == 15 && uwanose_flg != 0 ){
						ret += 100;	//上位属性
					}
				}
			} else {
				// When scr_flg[140] is 0 or 1, the table entry is used as is, whatever the level.
				ret = game_lv_late[app.scr_flg[140]];	
			}
		} else if( g_mode == 1 ){
			if( app.scr_flg[140] > 1 ){
				if( emy_lv >= 3 ){
					if( emy_lv < 15 ){
						emy_lv = 15;
					}
					ret = game_lv_late[1];	//とりあえず最低値を入れる
					ret+= ( game_lv_spd_late[app.scr_flg[140]] - game_lv_spd_late[1] ) * emy_lv / 25;
					if( emy_lv == 15 && uwanose_flg != 0 ){
						ret += 50;	//上位属性
					}
				}
			} else {
				ret = game_lv_spd_late[app.scr_flg[140]];	
			}
		} else if( g_mode == 2 ){
			if( app.scr_flg[140] > 1 ){
				if( emy_lv >= 3 ){
					if( emy_lv < 15 ){
						emy_lv = 15;
					}
					ret = game_lv_late[1];	//とりあえず最低値を入れる
					ret+= ( game_lv_def_late[app.scr_flg[140]] - game_lv_def_late[1] ) * emy_lv / 25;
					if( emy_lv == 15 && uwanose_flg != 0 ){
						ret += 75;	//上位属性
					}
				}
			} else {
				ret = game_lv_def_late[app.scr_flg[140]];	
			}
		}
		return	ret;
	}

	/* *** 2013/09/13 ***		 */
	//組み分け下パーティーのレベル平均を設定する

	void	maou_pt_lv_average_set( GameLib app, int lv_mode )
	{
		int	i;
		int	ave = 0;

		// Integer average of scr_hensu[899..901], truncated: 10, 11 and 13 give 34/3 = 11. It is
		// stored into scr_hensu[902] before lvup_dat_set is called.
		for( i=0 ; i<3 ; i++ ){
			ave += app.scr_hensu[899+i];
		}
		ave /= 3;
		app.scr_hensu[902]   = (short)ave;
		lvup_dat_set( app, 3 , lv_mode );
	}

	//マジックを設定する（ＬＶが上がった場合ではなく強制的に設定したい場合）

	void	maou_magic_set( GameLib app , int skl_idx )
	{
		int	sta,end;
		int	i,j,new1;
		int	we_num;
		// -1 walks every skill below 48. A skill already set in block 808 is skipped.
		// Otherwise it is set when any of the three blocks from 763 has it. Only a single
		// requested skill is also appended to the party list, up to 30 entries.
		if( skl_idx != -1 ){
			sta = skl_idx;
			end = skl_idx+1;
		} else {
			sta = 0;
			end = 48;
		}

		for( j=sta ; j<end ; j++ ){
			// Bit index j+1 is used, so skill 0 is bit 1.
			if( sint_bit_get( app, app.scr_hensu,808,15,j+1 ) == 0 ){
				for( i=0 ; i<=2 ; i++ ){
					if( sint_bit_get(app,app.scr_hensu,763+(i*15),15,j+1) != 0 ){
						sint_bit_set(app,app.scr_hensu,808,15,j+1,1);
						if( skl_idx != -1 ){
							// Appending happens only for a single requested skill. It targets the
							// party member returned by btl_tairetu_idx_get2 with 3 and is skipped
							// when that is -1.
							new1  = btl_tairetu_idx_get2( app, 3 );	//魔王
							if( new1 != -1 ){
								we_num = now_get_skill_max( app, new1 );
								if( we_num < 30 ){
									app.btl_get_skill[new1][we_num] = (short)(j+1);
								}
							}
						}
						// The skill is set once, from the first source block that has it.
						break;
					}
				}
			}
		}
	}

	//大魔王が現在いるＬＶの段階を表すＩｄを返す
	int	maou_lv_dankai_get( GameLib app )
	{
		int	i;
		int	max;

		// Returns the first index whose threshold exceeds scr_hensu[902]+1, or the table length
		// when none does. With thresholds 10 and 20 and a level of 14, 15 passes 10 and stops at
		// 20, giving 1.
		max = maou_lv_msg_num.Length;
		for( i=0 ; i<max ; ){ 
			if ( app.scr_hensu[902]+1 < maou_lv_msg_num[i] ){
				break;
			}
			++i;
		}
		return	i;
	}


	int btl_button_draw( GameLib app , int x, int y, int act_flg, int col, int key , int btn_icon )
	{
		// The icon scale comes from get_tap_icon_scale at base 100. When sys_save[31] and act_flg
		// are both non-zero, col is scaled by icade_col_par_get percent. The key area is
		// registered at the unscaled pattern size and the chosen scale is returned.
		int btn_icon_size = this.get_tap_icon_scale( app, 100, key );
		if( app.sys_save[31] != 0 && act_flg != 0 ){
			col = this.icade_col_par_get() * col / 100;
		}
		set_ptn_zoom_ofs( app, btn_icon, 100, btn_icon_size );
		this.draw_ptn_sub2( app, btn_icon, x + app.zoom_ofs[0], y + app.zoom_ofs[1], btn_icon_size, btn_icon_size, 0, 100, col, 0,0,0,0,0,0 );
		if( key != 0 ){
			this.sys_key_req( key, x , y , get_ptn_width(app,btn_icon) , get_ptn_height(app,btn_icon) , 1, 2 );
		}
		return btn_icon_size;
	}

	//カウントダウン時にデスカウントはなし
	int btl_count_down_non_clear_chk( GameLib app, int idx )
	{
		// Returns 1 when scr_flg[142] is set and scr_hensu[269]*3+scr_hensu[270] is 7 or 8 (for
		// example 2 and 2 give 8). It also returns 1 whenever equipment effect 84 is present.
		int ret = 0;
		if( app.scr_flg[142] != 0 ){
			if( app.scr_hensu[269]*3+app.scr_hensu[270]==8 || app.scr_hensu[269]*3+app.scr_hensu[270]==7 ){
				ret = 1;
			}
		}
		if( soubi_kouka_chk_sub(app,idx,84,1) != 0 ){	
			ret = 1;
		} 
		return ret;
	}
	int tag_chr_chk( GameLib app, int idx, int chr )
	{
		// Returns 1 when chr is the object in idx's own area or in its paired area, plus or minus
		// 3.
		int ret = 0;
		if( app.scr_hensu[1211+app.btl_chr_area[idx]] == chr )
		{	//自分の時
			ret = 1;
		} else if( (app.btl_chr_area[idx] < 3 && app.scr_hensu[1211+(app.btl_chr_area[idx]+3)] == chr) || ( app.btl_chr_area[idx] >= 3 && app.scr_hensu[1211+(app.btl_chr_area[idx]-3)] == chr ) ){
			ret = 1;
		}
		return ret;
	}

	// 同種の宝箱を同時開放した場合の画像切り替えの対処
	private void initTbxPicChange(GameLib app)
	{
		clearTbxPicChange();
	}

	// 画像切り替え用のアイテム番号テーブルをクリアする
	private void clearTbxPicChange()
	{
		// All 32 item slots are zeroed and the count is reset, so getClassItemTbxPicChangeTbl sees
		// an empty table until makeItemNumTbxTbl runs.
		for (int i = 0; i < 32; i++) {
			itemNumTbxTbl[i] = 0;
		}
		itemNumTbxTblMax = 0;
	}

	// 現在配置されている宝箱を見て画像切り替え機能をオンにする
	private void makeItemNumTbxTbl(GameLib app)
	{
		int i, j, id, val, no;
		bool isStart = false;
		
		no = 0;
		// The low 16 bits give the script start. Scanning stops at the 254 terminator. Items past
		// 32 are read over but not stored.
		i = app.scr_hensu[266] & 0xFFFF;
		do {
			// getIdxScrCode returns the index just past the matched byte, so j is the byte right
			// after a 255. A 13 there leads to a search for 236, and the item data is read from
			// just after it.
			i = getIdxScrCode(app, i, 255);
			if ( i == -1 ) {
				break;
			}

			j = get_byte_code(app, i);
			if ( j == 13 ) {
				i = getIdxScrCode(app, i, 236);
				if ( i == -1 ) {
					break;
				}

				if (no < 32) {
					val = getItemNumScrData(app, i);
					itemNumTbxTbl[no] = val;
					no++;
					itemNumTbxTblMax = no;
				}
			}
		} while(true);
	}

	// スクリプトからアイテム番号を返す
	private int getItemNumScrData(GameLib app, int scrIdx)
	{
		// Codes 5, 6 and 10 map to the fixed numbers 10000, 11000 and 12000. Any other p1 is an
		// offset into item_base_tbl plus p2: a base of 200 with p2 of 7 gives 207.
		int itemNum;
		int p1 = get_byte_code(app, scrIdx);
		int p2 = get_byte_code(app, scrIdx + 1);
		int p3 = get_byte_code(app, scrIdx + 2);
		if (p1 == 5) {
			itemNum = 10000;
		} else if (p1 == 6) {
			itemNum = 11000;
		} else if (p1 == 10) {
			itemNum = 12000;
		} else {
			// IDテーブルを参照
			itemNum = item_base_tbl[p1] + p2;
		}
		
		return itemNum;
	}

	// 画像切り替え対象の宝箱
	private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(GameLib app, int num, int mode = 0)
	{
		ItemTbxPicChangeTbl val;
		ItemTbxPicChangeTbl o = null;
		int i, num2, n, no;
		bool isTag;

		// Mode 0 shifts num by tboxIdx when that is not -1 before indexing the table. Mode 1
		// treats num as the item number itself. Any other mode indexes the table without a shift.
		if (mode == 0) {
			// 画面内の宝箱検索
			if (app.tboxIdx != -1) {
				num -= app.tboxIdx;
			}
			num2 = itemNumTbxTbl[num];
		} else if (mode == 1){
			// アイテム番号を直接検索
			num2 = num;
		} else {
			// 配置テーブルで初期配置されている宝箱に入っているアイテムを検索
			num2 = itemNumTbxTbl[num];
		}

		// The first matching entry wins. An itemEd of 0 means an exact match on itemSt; otherwise
		// the range is itemSt inclusive to itemEd exclusive. The result is null when nothing
		// matches.
		for (i = 0; i < itemTbxPicChangeTbl.Length; i++) {
			isTag = false;
			val = itemTbxPicChangeTbl[i];
			if (val.itemEd == 0) {
				if (num2 == val.itemSt) {
					isTag = true;
				}
			} else {
				if (num2 >= val.itemSt && num2 < val.itemEd) {
					isTag = true;
				}
			}
			if (isTag) {
				o = val;
				break;
			}
		}
		return o;
	}

	// 宝箱なら専用クラスの色番号を返す
	private int getColIdxItemTbxPicChangeTbl(GameLib app, int itemNum, int mode = 0)
	{
		ItemTbxPicChangeTbl val = getClassItemTbxPicChangeTbl(app, itemNum, mode);
		// -1 means the item has no entry in itemTbxPicChangeTbl.
		int o = -1;

		if (val != null) {
			o = val.colIdx;
		}

		return o;
	}

	// 画像切り替え設置関連の処理をまとめる scrSub() から呼び出される
	private void initScrSub(GameLib app)
	{
		initTbxPicChange(app);
	}

	private int int_Parse(string numStr)
	{
		// Any parse failure returns 0, so a bad string reads the same as "0".
		try {
			return int.Parse(numStr);
		} catch (System.Exception) {
			return 0;
		}
	}


	/* ストーリー */

	// スクリプトコードを検索
	private int getIdxScrCode(GameLib app, int scrIdx, int code)
	{
		// The target is tested before the 254 terminator, so searching for 254 itself returns the
		// index after it. With bytes 3, 255, 4 at 10..12, searching for 255 from 10 returns 12.
		do {
			int p = get_byte_code(app, scrIdx);
			scrIdx += 1;
			if (p == code) {
				break;
			}
			if (p == 254) {
				scrIdx = -1;
				break;
			}
		} while (true);
		return scrIdx;
	}


	/* タイマー */
	// タイマーの用途は何かをしてから一定時間経過したかをチェックするなど

	// 特定のタイマーに時間をセットする
	private void setTimer(ref float tim, float sec)
	{
		// Negative durations are stored as 0, which counts as already completed.
		if (sec < 0f) {
			sec = 0f;
		}
		tim = sec;
	}
	// タイマーのカウントを進める
	private void countdownTimer(ref float tim)
	{
		// The timer ticks down by the frame's deltaTime and floors at 0. A timer already at 0
		// stays there.
		if (tim > 0f) {
			tim -= Time.deltaTime;
			if (tim < 0f) {
				tim = 0f;
			}
		}
	}
	// countdownTimer()して結果を調べる時も使う用
	private bool isCompletedCountdownTimer(ref float tim)
	{
		// Calling this once per frame both ticks and tests. isCompletedTimer alone only tests.
		countdownTimer(ref tim);
		return isCompletedTimer(ref tim);
	}
	private bool isCompletedTimer(ref float tim)
	{
		return (tim <= 0f);
	}


	/* RectInt 2012/08/21 追加 */
	private void getPosision(ref Pos2Int[] pos, Pos2Int[] ptbl)
	{
		// Copies as many entries as the shorter array holds, leaving the rest of pos as it was.
		for(int i=0; i < pos.Length && i < ptbl.Length;i++) {
			pos[i] = ptbl[i];
		}
	}
	private void getRect(ref RectInt[] rect, RectInt[] rtbl)
	{
		for(int i=0; i < rect.Length && i < rtbl.Length;i++) {
			rect[i] = rtbl[i];
		}
	}

	/* 画面表示管理 */

	// ImgCtrl作成
	private void initImgCtrl()
	{
		// Existing controllers get Exit before they are replaced, so the first call on empty slots
		// only creates them.
		for(int i=0;i<imgCtrl.Length;i++) {

			if (imgCtrl[i] != null) {
				imgCtrl[i].Exit();
			}

			imgCtrl[i] = new ImgCtrl();
		}
	}

	// 表示名称からインデックスを取得する
	// mode:
	//	0 空き番号優先。使用中で同名ならその番号を返す
	//	1 指定名からインデックスを返す
	private int getIdxImgCtrl(string name, int mode)
	{
		ImgCtrl ctrl;
		int pNo;

		int res = -1;

		// In mode 0 the first inactive slot is remembered, but the scan goes on. An active slot
		// with the same name overrides it and stops the scan, so reusing a name updates that slot.
		// With [inactive, active "a"], "a" gives 1 and "b" gives 0. A result of -1 means there is
		// no slot.
		for(pNo=0;pNo < imgCtrl.Length;pNo++) {
			ctrl = this.imgCtrl[pNo];

			if (mode == 0 && res == -1 && !ctrl.act) {
				res = pNo;
			}else if ( ctrl.act && ctrl.name.Equals(name) ) {
				res = pNo;
				break;
			}
		}
		return res;
	}

	// 指定した名前からクラスを取得する
	private ImgCtrl getClassImgCtrl(string name)
	{
		ImgCtrl ctrl = null;
		int idx = getIdxImgCtrl(name, 1);
		if (idx != -1) {
			ctrl = this.imgCtrl[idx];
		}
		return ctrl;
	}

	// 画像表示リクエスト
	// 各メソッドから表示要求を受け付けて処理する
	private void reqImgCtrl (
		string name, 
		Pos2Int pos, 
		Pos2Int sca = null, 		// 等倍=100%で
		int alp = 100, 				// 等倍=100%で
		int rgb = 16777215, 		// 白
		float time = 0.0f, 			// 0なら現在→指定座標へ移動する(一瞬)
		string easeType = "easeOutExpo"
	) {
		// A new name takes a free slot. When every slot is active and none has the name, the
		// request is dropped.
		int idx = getIdxImgCtrl(name, 0);

		if (idx != -1) {
			imgCtrl[idx].Req(name ,pos, sca, alp, rgb, time, easeType);
		}
	}

	private void offImgCtrl (
		string name
	) {
		// Exit runs first, then a new ImgCtrl replaces the slot in place.
		int idx = getIdxImgCtrl(name, 1);
		if (idx != -1) {
			imgCtrl[idx].Exit();
			imgCtrl[idx] = new ImgCtrl();
		}
	}

	// 画像表示要求の処理
	private void execImgCtrl()
	{
		ImgCtrl ctrl;

		// Called per update: MoveCalc runs on every active slot.
		for(int i=0;i<this.imgCtrl.Length;i++) {
			ctrl = this.imgCtrl[i];

			if ( ctrl.act ) {
				this.calcImgCtrl(i);
			}
		}
	}

	private void calcImgCtrl(string name)
	{
		int pNo = getIdxImgCtrl(name, 1);
		if (pNo != -1) {
			calcImgCtrl(pNo);
		}
	}

	private void calcImgCtrl(int idx)
	{
		ImgCtrl ctrl = this.imgCtrl[idx];

		if (ctrl.act) {
			ctrl.MoveCalc();
		}
	}


	/* レイアウト関連 */

	// 色の各成分にRGB割合を掛ける
	private int getRGBColorCalc(int col, int rgb)
	{
		// Each channel is scaled by rgb percent, masked to 8 bits, and alpha is forced to 0xff.
		// 0x808080 at 50 gives 0xff404040. Results above 255 wrap: 200 at 200 gives 400, then 144.
		int r = ((col >> 16) & 0xff) * rgb / 100;
		int g = ((col >> 8) & 0xff) * rgb / 100;
		int b = (col & 0xff) * rgb / 100;
		return (b & 0xff) | ((g & 0xff) << 8) | ((r & 0xff) << 16) | unchecked((int)0xff000000);
	}

	// 2012/08/20(src: item_menu templ)
	private void drawLayoutItem (
		GameLib app, 
		LayoutItem[] layout,
		bool act = true,
		int sca = 100, 		// 等倍=100%で
		int alp = 100, 		// 等倍=100%で
		int rgb = 100, 		// 黒=0%で
		int col = 0xffffff,	// 白
		int cols = 0, 		// 黒
		int dtype = 0,
		bool active_flg = false,
		bool dkey_flg = false
	) {
		int i;
		LayoutItem li;
		LayoutItem lir = new LayoutItem();
		RectInt rect = new RectInt(0, 0, 0, 0);
		int ofsx= 0;
		int ofsy= 0;

		// Array order matters. A type 1 item sets the base lir for the items after it. A keyed
		// type 2 item leaves its rect for later centered items. The zoomed sca and ofsx/ofsy carry
		// over to the following items.
		for(i=0; i < layout.Length; i++) {
			li = layout[i];

			switch(li.type) {
			case 1:
				lir = li;
				break;
			case 2:
				if (dkey_flg) {
					// 選択中なら拡大する
					int osca = sca;
					sca = get_tap_icon_scale(app, osca, li.key);
					if ( sca != osca) {
						set_ptn_zoom_ofs(app, li.key, osca, sca);

						// こっちでまとめて修正
						ofsx = app.zoom_ofs[0];
						ofsy = app.zoom_ofs[1];
					}
				}

				drawLayoutPtn(app, li, lir, ref rect, act, sca, alp, rgb, ofsx, ofsy);
				break;

			case 3:
				// 2013/02/20 ステータスに合わせて文字の色も調整
				int colr  = getRGBColorCalc(col,  rgb);
				int colsr = getRGBColorCalc(cols, rgb);
				drawLayoutStr(app, li, lir, ref rect, sca, colr, colsr, dtype, ofsx);
				break;

			case 4:
					
				// 2013/03/15 マウス操作補助（キー入力と見た目を合わせる）
				if( li.key != 0 && ( (app.joyTrg & (1L << li.key) )==0) && ( (app.joy & (1L << li.key) ) != 0) ) {
					ofsx = 3;
					ofsy = 3;
				}

				//影を出す
				this.draw_win_kage(app, lir.x + li.x + ofsx , lir.y + li.y + ofsy , li.scax, li.scay);

				// When active_flg is set, 0x4000 is ORed into the pattern number. The item's rgb
				// is scaled by the rgb percent.
				window_draw(app, lir.x+li.x+ofsx, lir.y+li.y+ofsy, li.scax, li.scay, !active_flg ? li.ptn : li.ptn|0x4000, 2, li.rgb*rgb/100);

				// 2012/09/03 上画面のSysキーのON/OFFに対応
				if (li.key != 0) {
					if (act) {
						sys_key_req( li.key , lir.x+li.x , lir.y+li.y , li.scax , li.scay , 1, 2 );
					}
				}
				break;
			}
		}
	}

	private void drawLayoutPtn(
		GameLib app, 
		LayoutItem li, 
		LayoutItem lir,		// base layout(local camera work)
		ref RectInt rect,	// out: for drawLayoutStr
		bool act = true,
		int sca = 100, 		// 等倍=100%で
		int alp = 100, 		// 等倍=100%で
		int rgb = 100,		// 黒=0%で
		int ofsx = 0,		// zoom用追加
		int ofsy = 0
	){
		int  x, y, w, h;
		// Scales multiply as percentages: a base of 100, an item of 150 and sca of 100 give 150.
		// Alpha and rgb below combine the same way.
		int sca1 = lir.scax * li.scax * sca / (100 * 100);
		int sca2 = lir.scay * li.scay * sca / (100 * 100);

			// 座標計算
			w = get_ptn_width(app, li.ptn)   * sca1 / 100;
			h = get_ptn_height(app, li.ptn)  * sca2 / 100;

			// -99999なら中央に寄せる
			if (li.x == -99999) {
				if (rect.width > 0) {
					// サイズを与えられたらサイズ内・中央に寄せる
					x = rect.x + (rect.width - w) / 2;
				}else{
					// 与えられなかったら自分の中心にする
					x = lir.x - w / 2;
				}
			}else{
				x = lir.x + li.x * sca1 / 100;
			}
			if (li.y == -99999) {
				if (rect.height > 0) {
					// サイズを与えられたらサイズ内・中央に寄せる
					y = rect.y + (rect.height - h) / 2;
				}else{
					// 与えられなかったら自分の中心にする。
					y = lir.y - h / 2;
				}
			}else{
				y = lir.y + li.y * sca2 / 100;
			}

			// アルファ値と各RGB調整
			int alpha = lir.alp * li.alp * alp / (100 * 100);
			int rgb1  = lir.rgb * li.rgb * rgb / (100 * 100);

			// 描画処理
			draw_ptn_sub2(app, li.ptn, x + ofsx, y + ofsy, sca1, sca2, 0, alpha, rgb1, 0, 0, 0, 0, 0, 0);

			// イベント監視
			if (li.key != 0) {

				// 文字の配置用に画像の範囲を返す
				rect = new RectInt(x, y, w, h);

				// 入力監視
				if (act) {
					sys_key_req( li.key, x, y, w, h, 1, 2 );
				}
			}
	}

	private void drawLayoutStr(
		GameLib app, 
		LayoutItem li, 
		LayoutItem lir,		// base layout(local camera work)
		ref RectInt rect,	// out: for drawLayoutPtn
		int sca = 100, 		// 等倍=100%で
		int col = 0xffffff,	// 白
		int cols = 0,		// 黒
		int dtype = 0,
		int ofs = 0			// 文字位置の補正
	){
		int x, y, alpha, fontSize;
		// font_size is saved here and restored after drawing, so the size change stays local to
		// this call.
		int fontSizeTmp = font_size;

		// 座標計算
		int sca1 = lir.scax * sca / 100;
		int sca2 = lir.scay * sca / 100;
		fontSize = li.fsize * sca1 / 100;

		// バックアップしてから変更して復元する
		setFont(0, fontSize);

			// -99999なら中央に寄せる
			x = (li.x == -99999) ? rect.x + rect.width/2: lir.x + li.x * sca1 / 100;
			// Vertical centering uses font_size as set just above. Horizontal centering takes the
			// midpoint of rect.
			y = (li.y == -99999) ? rect.y + (rect.height - font_size)/2 : lir.y + li.y * sca2 / 100;

			// こっちを指定で上書き
			int col2  = (col != 0xffffff && col != -1) ? col : li.col;

			// 2013/03/05 追加
			__setColor(app, col2);
			int cols2 = (cols != 0)      ? cols : li.cols;
			setShadowColor( app, cols2 );

			int dtype2 = (dtype != 0) ? dtype : li.dtype;
			drawString_sub(app, li.str, x + ofs, y + ofs , dtype2);

		// 復元
		setFont(0, fontSizeTmp);
	}

	private int getKeyLayoutItem(
		LayoutItem[] layout
	) {
		// Returns the key of the first type 2 item whose key is non-zero, or 0 when there is none.
		int no = 0, key = 0;
		int i, ii;
		ii = layout.Length;
		for(i=0; i < ii; i++) {
			LayoutItem li = layout[i];
			if (li.type != 2) {
				continue;
			}
			key = li.key;
			if (key != 0) {
				break;
			}
		}
		return key;
	}

	private bool isKeyOnLayoutItem(
		long keyOn,
		LayoutItem[] layout
	) {
		bool isKeyOn = false;
		int key = getKeyLayoutItem(layout);
		// Only positive keys are tested, as a bit of keyOn.
		if (key > 0 && (keyOn & (1L << key)) != 0) {
			isKeyOn = true;
		}
		return isKeyOn;
	}


	/* 入力ロック */

	// 入力情報初期化
	private void initLockJoy()
	{
		this.isJoyLock = false;
		this.memJoy    = 0;
		this.memJoyTrg = 0;
		this.memJoyCnt = 0;
	}

	// 入力ロック処理
	private void checkLockJoy(GameLib app, bool isLock)
	{
		// Locking saves joy, joyTrg and joyCnt and zeroes them in app. Passing false only clears
		// the flag, so a later returnLockJoy restores nothing. A second lock before returnLockJoy
		// would save input that is already zeroed.
		this.isJoyLock = isLock;
		if (isLock) {
			this.memJoy = app.joy;
			this.memJoyTrg = app.joyTrg;
			this.memJoyCnt = app.joyCnt;

			// 無効化
			app.joy    = 0;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}
	}

	// 入力ロック解除処理
	private void returnLockJoy(GameLib app)
	{
		if (this.isJoyLock) {
			this.isJoyLock = false;

			// 復元
			app.joy    = memJoy;
			app.joyTrg = memJoyTrg;
			app.joyCnt = memJoyCnt;
		}
	}

	// 最大文字列幅を返す
	private int getStringsWidth(string[] str)
	{
		// An empty array yields 0.
		int tmp = 0;
		int w;

		foreach(string str_ in str) {
			w = get_str_width(str_);
			if ( tmp < w) {
				tmp = w;
			}
		}
		return tmp;
	}

	// バージョンデータ(09/07/2014)
	private void version_data_init()
	{
		for (int i=0; i < this.ver_data.Length; i++) {
			this.ver_data[i] = new VersionData();
		}
	}

	// バージョンデータクリア(09/07/2014)
	private void version_data_clear()
	{
		for (int i = 0; i < this.ver_data.Length; i++) {
			this.ver_data[i].clear();
		}
	}

	// バージョンデータ取得(09/07/2014)
	public VersionData get_VersionData(string label)
	{
		// String != compares values. The first entry whose label matches is returned, or null.
		for(int i=0; i < this.ver_data.Length; i++) {
			if (label != this.ver_data[i].label) {
				continue;
			}
			return this.ver_data[i];
		}
		return null;
	}

	//＝＝＝＝＝　　内部関数 Macro　＝＝＝＝＝＝＝＝＝＝＝＝＝

	public int fix_div( int x , int y )
	{
		// Integer math: a y of 0 throws DivideByZeroException, and the product with x can overflow
		// int.
		return ( (int)(x * _KEY_DIR_SC_UP / y ) );
	}

	public int fix_mul( int x , int y )
	{
		// The product is taken in long before dividing by BFIXED, then truncated to int.
		return ( (int)( (long)x * (long)y / BFIXED ) );
	}

	/* arctangentの近似 */
	public int _atan( int x )
	{
		int	cnt,flg,dv;
		int	buf = 12867;
		int FIXED_NUM = 4096;

		/*  (-1,1)以外だったら逆数による近似式を適用する */
		if( x > FIXED_NUM ){

			flg = 1;
			x = fix_div( FIXED_NUM , x );

		} else if( x < -FIXED_NUM ){

			flg = -1;
			x = fix_div( FIXED_NUM , x );

		} else {

			flg = 0;
		}

		dv=0;
		//	*:arctan x = sigma((-1)^n･(x^2n+1)/(2n+1))をベースとした近似

		for( cnt = 3; cnt >= 1 ; cnt-- )
		{
			int	ans , j;

			j = fix_mul( cnt << 12  , cnt << 12  );
			j = fix_mul( j , x );

			j = fix_mul(  j , x );

			ans = fix_mul( 2*FIXED_NUM , cnt << 12  ) + FIXED_NUM + dv;
			dv = fix_div( j , ans );
		}
		// For reduced inputs the series result is subtracted from fix_div(buf, 2*FIXED_NUM), and
		// that constant is negated for negative input.
		if( flg > 0 ) {
			return fix_div( buf , 2*FIXED_NUM ) - fix_div( x , FIXED_NUM + dv );
		} else if( flg < 0 ) {
			return -fix_div( buf , 2*FIXED_NUM ) - fix_div( x , FIXED_NUM + dv );
		} else {
			return fix_div( x , FIXED_NUM + dv );
		}
	}

	/* -PI<θ<=PIに対するarctanθ（象限を考慮して定義域及び値域を広げている）*/
	public int _atan2( int y, int x )
	{
		int ret = 0;
		int	PAI = 12867;
		// Axis cases are settled directly: (0,0) gives 0, x of 0 gives ±PAI/2, and the negative x
		// axis gives PAI. The positive x axis falls through and yields 0.
		if( x == 0 && y == 0 ) 		//arctan(0/0)は定義できない
		{
			ret = 0;

		} else if ( x == 0 ) {

			if( y > 0 ) {
				ret = PAI/2;

			} else {
				ret = -PAI/2;
			}
		} else if ( y == 0 && x < 0 ) {

			ret = PAI;

		} else {

			int asi = fix_div( y , x ); //（ｙ＊４０９６）／ｘ

			// The quadrant picks the offset. The second quadrant adds PAI to a negative
			// arctangent. The third gives -(atan(-asi)+PAI). The fourth negates atan(-asi).
			if( y > 0 && x > 0 ) {

				ret = _atan( asi );

			} else if( y > 0 && x < 0 ) {
				ret = _atan( asi ) + PAI ;

			} else if( y < 0 && x < 0 ) {
				ret = -( _atan(-asi) + PAI );

			} else {

				ret = -_atan(-asi);
			}
		}
		return ret;
	}

	/* *** 2013/06/24 ***		 */
	//４０９６を基準とした角度の求め方

	public int search_deg4096( int x1, int y1, int x2, int y2 )
	{
		int	deg,ret;

		int max = 100;
		// The factor of 10 on both deltas cancels in the ratio. Negative angles are moved up by
		// 2·search_fixpi, and add/2 rounds to the nearest unit, so the result is about
		// deg·2048/search_fixpi. A full 2·search_fixpi would reach 4096 and is clamped to 4095.
		int add = search_fixpi * max / 128 / 16;
		deg = _atan2( (y2-y1)*10 , (x2-x1)*10 );
		if( deg < 0 ){
			deg = (search_fixpi*2)+deg;
		}
		ret = (deg*max+add/2)/add;

		if( ret >= 4096 ){
			ret = 4095;
		}

		return ret;
	}

	/* *** 2013/06/24 ***		 */
	//２点間の距離を求める
	public int get_distance( int x1, int y1, int x2, int y2 )
	{
		// Returns the square root of the summed squares, rounded down by get_sqrt.
		return get_sqrt((long)(((x1-x2)*(x1-x2))+((y1-y2)*(y1-y2))));
	}

	/* *** 2013/06/24 ***		 */
	//ルートを計算する

	public int get_sqrt( long r )
	{
		long	q,new1;

		// The iteration runs on q = r−1 and stops when the estimate stops falling, returning the
		// last estimate. For 10 the estimates go 10, 5, 3, 3 and the result is 3. For 16 they go
		// 16, 8, 4, 3, 4 and the result is 4. Inputs 0 and 1 return themselves.
		q = r-1;
		if( q > 0 ){
			for(;;){
				new1 = r;
				r = ( (q/r)+r )/2;
				if( new1 <= r ){
					break;
				}
			}
		} 

		return (int)r;
	}

	/* *** 2012/10/18	 */
	//	初期化
	
	void btl_chr_work_init()
	{
		int i;
		// Clears the first 12 entries of the five position arrays in gameLibWork.
		for( i=0 ; i<12 ; i++ ){
			gameLibWork.btl_chr_pos[i]    = 0;
			gameLibWork.btl_chr_down_x[i] = 0;
			gameLibWork.btl_chr_down_y[i] = 0;
			gameLibWork.btl_chr_cen_x[i]  = 0;
			gameLibWork.btl_chr_cen_y[i]  = 0;
		}
	}

	/* *** 2012/10/18	 */
	
	//アニメーション最終フレーム座標ポジション計算
	int pos_x_get( int idx , int x)
	{
		if( idx < gameLibWork.btl_ply_max ){
			// Position 2 shifts player x by 43. Enemies are unchanged.
			if( gameLibWork.btl_chr_pos[idx] == 2 ){
				x += 43;
			}
		}
		return x;
	}
	int pos_y_get( int idx , int y)
	{
		return y;
	}

	//	カメラオフセットの変更

	/* ***   2012/10/20	 */

	void camera_ofs_set( int ofs_x , int spd )
	{
		shared_data.btl_scr_ofs_x_sub = ofs_x;
		shared_data.btl_scr_ofs_spd = spd;
		// A speed of 0 is stored as 1, so the stored speed is never 0. Any other value, negative
		// ones included, is kept as given.
		if( shared_data.btl_scr_ofs_spd == 0 ) {
			shared_data.btl_scr_ofs_spd = 1;
		}
	}
}

#pragma warning restore 0219
#pragma warning restore 0414
