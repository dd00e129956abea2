/*
 * Battle-screen helpers on the shared GameLib state: they reorder the action queue, apply random
 * status ailments, run a two-line battle message log, pick quick-select targets, highlight targets
 * and draw the cursor, draw enemy HP bars, and time a delayed critical flash. The message log is a
 * three-step cycle: btl_msg_log_set or btl_msg_log_set2 stores text with a frame count,
 * btl_msg_log_ctrl counts it down each frame and empties a line when it expires, and
 * btl_msg_log_draw shows every line whose count is still nonzero. Targeting follows a fixed path:
 * fast_tag_set_sub fills selUse and area_check and the target list, tag_sel_draw chooses a setup
 * routine by btl_pha, those routines restore or dim character colours, and tag_area_draw_sub walks
 * btl_tag_set_tbl to draw the cursor and highlight each entry.
 */
using UnityEngine;
public partial class gameSystem     {
	/// <summary>
	/// Rows are indexed by btl_chr_img_no. Columns 0 and 1 add to the tap-area x and y, column 2
	/// widens it, and column 4 moves y down when flag2 bit 0x400000 is set. Column 3 is not read in
	/// this file.
	/// </summary>
	short[][] btl_mon_tap_aera_ofs_tbl = { new short[]{ 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0 } };
	

	/// <summary>
	/// A dead character (HP below 0) is not queued. Otherwise idx is taken out with
	/// btl_que_chr_del, and an insertion pass then runs from the last live slot (btl_chr_max -
	/// btl_chr_death - 1) toward the front. Each entry ahead of idx is shifted back one slot until
	/// one has a time count at least as large as idx's, or until idx's old slot pos is reached, and
	/// idx is written there. Example: with counts [5,9,12] and idx holding 9, idx stops behind the
	/// 12.
	/// </summary>
	void btl_que_chr_sort(GameLib app,int idx)         					//内容:新規追加した行動待ちキャラの順番を決める 引数:idx…行動待ちにする番号						
	{
		int i,pos;

		if(app.btl_chr_hp[idx]<0)return;			
		pos = que_tbl_pos_get(app,idx);	
		btl_que_chr_del(app,idx);
		
		for(i=app.btl_chr_max-app.btl_chr_death-1;i>0;i--){
			if( (app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[app.btl_act_que_tbl[i-1]])
			 ||	i == pos){
				app.btl_act_que_tbl[i] = (short)idx;
				break;
				}else{
				app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i-1];
				}
			}
	}

	/// <summary>
	/// Draws set_num distinct ailments at random from the first ijyou_num cases. Modes 1 and 2
	/// limit the pool to 3 or 4 cases, and mode 3 draws 2 from all 5; other modes draw 1 of 5. A
	/// drawn case counts as used even when btl_status_set misses.
	/// </summary>
	void rand_ijyou_set(GameLib app,int idx,int mode,int wait)
	{
		int i,ijyou,ijyou_num,set_num,count;
		bool[] dmy_fireflg = new bool[5];
	
		for(i=0;i<dmy_fireflg.Length;i++){
			dmy_fireflg[i] = false;
		}
		
		ijyou_num = 5;
		set_num = 1;
		if( mode == 1 )ijyou_num = 3;
		if( mode == 2 )ijyou_num = 4;
		if( mode == 3 ){ijyou_num = 5;set_num = 2;}
		ijyou = 0;
		i = idx;
		// Fills efe_pos, which every effect_request2 call below uses as the effect origin.
		efe_pos_set(app,idx,0);
		count = 0;
		while( count < set_num ){
			ijyou = srnd( app )% ijyou_num;
			// Redraws on a case already used this call, so the same ailment is never applied
			// twice. The loop ends because set_num never exceeds ijyou_num.
			if(dmy_fireflg[ijyou])continue;
			// Cleared before each attempt so that only a hit reported by this btl_status_set call
			// starts the counter and the effects.
			app.attack_hit_flg = false;
			
			switch(ijyou){
				case 0 : 
					btl_status_set(app,i,10,100);
					if( app.attack_hit_flg == true ){
						stat_counter_set(app,i, 2 , 3 , 3);
						effect_request2(11,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1, wait,btl_efe_size_get(app,i), new Vector3(0.0f,0.0f,0.0f), new Vector3(0.0f,0.0f,0.0f));
						sub_chr_effect_req_chk2(app,11,app.btl_act_que_tbl[0],i,wait,1,1);
					}
					break;
				case 1 : 
					btl_status_set(app,i,11,100);
					if( app.attack_hit_flg == true ){
						stat_counter_set(app,i, 4 , 3 , 3);
						effect_request2(14,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1, wait,btl_efe_size_get(app,i), new Vector3(0.0f,0.0f,0.0f), new Vector3(0.0f,0.0f,0.0f));
						sub_chr_effect_req_chk2(app,14,app.btl_act_que_tbl[0],i,wait,1,1);
					}
					break;
				case 2 : 
					btl_status_set(app,i,9,100);
					if( app.attack_hit_flg == true ){
						stat_counter_set(app,i, 1 , 3 , 3);
						effect_request2(10,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1, wait,btl_efe_size_get(app,i), new Vector3(0.0f,0.0f,0.0f), new Vector3(0.0f,0.0f,0.0f));
						sub_chr_effect_req_chk2(app,10,app.btl_act_que_tbl[0],i,wait,1,1);
					}
					break;
				case 3 : 
					btl_status_set(app,i,12,100);
					if( app.attack_hit_flg == true ){
						stat_counter_set(app,i, 6 , 3 , 3);
						effect_request2(16,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1, wait,btl_efe_size_get(app,i), new Vector3(0.0f,0.0f,0.0f), new Vector3(0.0f,0.0f,0.0f));
						sub_chr_effect_req_chk2(app,16,app.btl_act_que_tbl[0],i,wait,1,1);
					}
					break;
				case 4 : 
				{
					bool clr_non = false;
					// Reads status 0x2000 before the new status is set, so bit 0x08000000 is added
					// only when the target did not already have it.
					if(btl_stat_chk(app,i, 0x2000) != 0)clr_non = true;
					btl_status_set(app,i,13,100);
					if( app.attack_hit_flg == true ){
						if(!clr_non)app.btl_chr_flg[i] |= 0x08000000;
						stat_counter_set(app,i, 32 , 3 , 3);
						effect_request2(13,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1, wait,btl_efe_size_get(app,i), new Vector3(0.0f,0.0f,0.0f), new Vector3(0.0f,0.0f,0.0f));
						sub_chr_effect_req_chk2(app,13,app.btl_act_que_tbl[0],i,wait,1,1);
					}
				}
				break;
			}
			dmy_fireflg[ijyou] = true;
			count++;
		}
	}

	/// <summary>
	/// The stored count gets 10 extra frames when time is positive: time 60 gives btl_msg_log_time
	/// 70 and moji_time 70. With time 0 the line is stored but never drawn. btl_skl_msg_flg is
	/// cleared here, so a caller that wants the type-6 style must set it after this call.
	/// </summary>
	void btl_msg_log_set(GameLib app,string msg,string msg2,int time)		//内容:戦闘関連のメッセージログをセットする 引数:msg…ログメッセージ数列 msg2…ログメッセージ数列(名前(数値)等) time…表示フレーム数
	{
		//app.btl_msg_log_tbl	:1フレーム目  技名とか最初の二行の文字表示
		//app.btl_msg_log_tbl2	:2フレーム目  ダメージ量とかの二行目の文字
		app.btl_msg_log_tbl = string.Format("{0}{1}",msg,msg2);
		app.btl_msg_log_time = (short)time;
		if(time>0)
			app.btl_msg_log_time += 10;

		app.btl_skl_msg_flg =false;	//これ以降のメッセージは通常通り
		app.moji_time = time+10;
	}
	/// <summary>
	/// In auto battle both lines are wiped and the text goes to the first line instead, so only
	/// this message shows. Otherwise it only replaces the second line and its count.
	/// </summary>
	void btl_msg_log_set2(GameLib app,string msg,int time)				   //内容:戦闘関連のメッセージログをセットする 引数:msg…ログメッセージ数列 time…表示フレーム数
	{
		if( app.btl_auto_flg )
		{
			btl_msg_log_clear(app);
			btl_msg_log_set(app,msg,string.Empty,time);
		}
		else
		{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			if(time>0)
				app.btl_msg_log_time2 += 10;

			app.moji_time = time+10;
		}
	}

	/// <summary>
	/// Each call removes ply_speed frames, truncated to a whole number, from each line: at speed 2
	/// a count of 70 lasts 35 calls. A count that drops to zero or below is clamped to 0 and its
	/// text is emptied, so btl_msg_log_draw stops showing it.
	/// </summary>
	void btl_msg_log_ctrl(GameLib app) 											//内容:戦闘関連のメッセージログを更新する
	{
		if( app.btl_msg_log_time>0 )
		{
			app.btl_msg_log_time -= (short)(1.0f*ply_speed);
			if(app.btl_msg_log_time<=0)
			{
				app.btl_msg_log_time = 0;
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}

		if( app.btl_msg_log_time2>0	)
		{
			app.btl_msg_log_time2 -= (short)(1.0f*ply_speed);
			if( app.btl_msg_log_time2<=0){
				app.btl_msg_log_time2 = 0;
				app.btl_msg_log_tbl2 = string.Empty;
			}	
		}
	}

	/// <summary>
	/// The band is drawn first and grows by 28 pixels for each active line. The first line sits at
	/// the top, and the second line moves 28 down only when the first is also showing.
	/// </summary>
	void btl_msg_log_draw(GameLib app)											//内容:戦闘関連のメッセージログを描画する
	{
		int ofy,fw,ofx;
		int type;
		
		fw = 0;
		ofx = -screen_ofx;
		
		if(app.btl_msg_log_time !=0 || app.btl_msg_log_time2 !=0)
		{
			if(app.btl_msg_log_time != 0)
			{
				fw += 28;
			}
			
			if(app.btl_msg_log_time2 !=0)
			{
				fw += 28;
			}
			
			
			// setColor(0) changes req_col2, so its value is saved and put back, leaving the colour
			// other drawing code relies on unchanged.
			Color colore = req_col2;
			setColor(0);		//黒
			// Starts at -screen_ofx and is 960 + 2*screen_ofx wide, so the band covers the screen
			// offset on both sides.
			fillRect_half(ofx,USER_KEY_BUTTON_MAX-screen_ofy,960+screen_ofx*2,fw,70);
			req_col2 = colore;
		}
		
		if(app.btl_msg_log_time != 0)
		{
			type = 1;
			// Skill messages are drawn in text type 6 instead of 1 until btl_msg_log_set or the
			// countdown clears the flag.
			if(app.btl_skl_msg_flg)
				type = 6;

			ofy = 0;
			_code_drawString2(app,app.btl_msg_log_tbl,480,USER_KEY_BUTTON_MAX-screen_ofy+4+ofy,type,1,0);
		}
		
		if(app.btl_msg_log_time2 !=0)
		{
			ofy = 0;
			if(app.btl_msg_log_time !=0)
				ofy = 28;

			type = 1;
			_code_drawString2(app,app.btl_msg_log_tbl2,480,USER_KEY_BUTTON_MAX-screen_ofy+4+ofy,type,1,0);
		}
	}

	/// <summary>
	/// Unlike the countdown, this also clears btl_code_msg_draw_flg and auto_moji_non_kasoku_flg.
	/// </summary>
	void btl_msg_log_clear(GameLib app)											//内容:戦闘関連のメッセージログをクリアする(すぐに消去する
	{
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;	

		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;	

		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}
	
	/// <summary>
	/// Mode 0 returns -1. Otherwise enemy slots 6 to 17 are scanned, skipping empty slots and
	/// enemies flagged 0x20000, and the first enemy whose HP state fits is returned as a full
	/// character index. hp_chk_mode 0 wants HP above 0, 1 wants HP of 0 or less, and any other
	/// value matches nothing. A nonzero forward_chk_flg also requires btl_chr_pos 0. If nothing
	/// fits, btl_ply_max is returned, so a caller that subtracts btl_ply_max gets 0.
	/// </summary>
	int fast_area_tag_get(GameLib app,int mode,int hp_chk_mode,int forward_chk_flg)		//内容:早押し判定の番号を取得する 引数:mode…ターゲット選択か状態異常選択か(0:敵味方 それ以外:状態異常) hp_chk_mode…HPゼロチェック (0:HP作動 else:HPゼロ) forward_chk_flg…前衛チェック (0:しない else:前衛のみ)
	{
		int chk,i;
		int idx = -1;

		if(mode == 0)return idx;
		
		idx = app.btl_ply_max;
		for(i=6;i<18;i++)												//内容:配置配列から敵のみを対象にしてループ
		{
			chk = area_emy_idx_get(app,i);
			if( chk == -1 )continue;
	
			if( (app.btl_chr_flg[chk] & 0x20000) !=0 )	
			{
				continue;
			}
			if(	( (hp_chk_mode==0 &&app.btl_chr_hp[chk]>0) || (hp_chk_mode==1&&app.btl_chr_hp[chk]<=0) ) 
			&& ( (forward_chk_flg == 0) || (app.btl_chr_pos[chk] == 0 ) ) ){
				idx = chk;
				break;
			}
		}					
		
		return idx;
	}														
	void fast_tag_set(GameLib app,int mode)												//内容:早押し対象(target_ok[])を取得して格納する 引数:mode…ターゲット選択か状態異常選択か(0:ターゲット選択 それ以外:状態異常選択)	
	{
		// Column 4 of the selected skill's row gives the target type, and selection runs with
		// sel_mode 0.
		fast_tag_set_sub(app,mode,0,skill_data_tbl[app.skillIdxSta][4]);
	}
	/// <summary>
	/// After this call selUse holds a full character index in the ally branch and an enemy-relative
	/// index in the enemy branch; area_check holds the chosen character's area, minus 6 for
	/// enemies.
	/// </summary>
	void fast_tag_set_sub(GameLib app,int mode,int sel_mode,int target)		//早押し対象(target_ok[])を取得して格納する 
	{
		int chk = 0;
		btl_target_reset(app);													//内容:ターゲットリストを初期化
		app.area_check = 0;

		if(mode == 0)															//内容:ターゲット選択
		{
			if(sel_mode == 0)													//内容:モード0の場合は早押しを設定
			{
				while(true)
				{
					if( target == 2 || skill_data_tbl[app.skillIdxSta][12] == -2 )		//内容:自分専用の技の時か使用効果が自分は対象にならない場合
					{
						// Self-only skills target the acting character at the queue head. An ally
						// standing in area 3 or higher is redirected to the character in area
						// minus 3.
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						if( app.selUse < app.btl_ply_max && app.btl_chr_area[app.btl_act_que_tbl[0]] >= 3 )
						{
							app.selUse = (sbyte)btl_area_chr_get(app,app.btl_chr_area[app.btl_act_que_tbl[0]]-3);
							break;
						}
						else
						{
							break;
						}
					}
					else																			//内容:指定がない場合
					{
						// Allies are tried in index order, and flags 0x01080000 exclude a
						// character. Mirror warp (item effect 39) takes the first unflagged ally
						// at any HP. Revive items (effects 27 and 28) and revive skills (column 9
						// equal to 22) need a downed ally without 0x00080000. All other actions
						// need HP above 0, and target types 4, 5 and 6 also need btl_chr_pos 0.
						if( chk>=0 && ( app.btl_chr_flg[chk] & 0x01080000 ) == 0	)	//内容:選択可能な場合
						{
							if(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] ==39 )		//内容:スキルでなくアイテム効果がミラーワープの場合
							{
								app.selUse = chk;
								break;
							}
							else																									//内容:それ以外
							{
								if( (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 28))		//内容:スキル以外(アイテム使用)	かつ 蘇生系
								|| (	( app.btl_com_dat == 2 || app.btl_com_dat == 10 ) && skill_data_tbl[app.skillIdxSta][9] == 22) ) 	//内容:使用が当人物用かそれ以外  蘇生系スキル
 								{
									if( app.btl_chr_hp[chk] <= 0 && ( app.btl_chr_flg[chk] & 0x00080000 ) == 0 ) 	//内容:HPが0以下の場合	かつ 死んだふりフラグがたってない
									{
										app.selUse = chk;
										break;
									}
								}
								else																							//内容:戦闘関連で使用するタイプ
								{
									if( app.btl_chr_hp[chk] > 0 ) 	//内容:HP>0	
									{
										if(target == 4 || target ==6 || target == 5 )		//内容:前衛の敵n体か後衛の敵n体か一個前の敵一体が対象の場合		
										{
											if(app.btl_chr_pos[chk] == 0 ){		//内容:ポジション位置が前衛の場合
												app.selUse = chk;
												break;
											}
										}
										else															//内容:それ以外
										{
											app.selUse = chk;
											break;
										}
									}
								}
							}
						}									
					}
					chk++;
					// When the scan passes the last ally without a pick, the first living,
					// unflagged ally is used instead. If there is none, selUse keeps its earlier
					// value.
					if(chk>=app.btl_ply_max)								//内容:味方の総数を超えた場合
					{
						chk = 0;
						for(chk=0;chk<app.btl_ply_max;chk++)				//内容:主人公パーティのループ
						{
							if(app.btl_chr_hp[chk] > 0 &&  ( app.btl_chr_flg[chk] & 0x01080000 ) == 0 )	//内容:HP>0かつ選択可能な場合
							{
								app.selUse = chk;
								break;
							}
						}
						break;
					}
				}
			}
			// Mirror warp and revive actions put exactly selUse in the list. Every other action
			// lets skl_target_set widen the list by target type.
			if(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] ==39 )		//内容:選択がアイテムで効果がミラーワープだった場合
			{
				btl_target_set(app,app.selUse);															//内容:ターゲットリストに格納
			}
			else if( (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] ==28))		//内容:⇑の場合か使用対象が人物で蘇生効果の場合
					|| ((app.btl_com_dat == 2 || app.btl_com_dat == 10)&& skill_data_tbl[app.skillIdxSta][9] == 22	))
			{
				btl_target_set(app,app.selUse);
			}
			else																						//内容:スキルの時か味方にかける薬以外の場合	
			{
				skl_target_set(app,app.selUse,target);													//内容:ターゲットリストに格納
			}
			app.area_check = (sbyte)app.btl_chr_area[app.selUse];
		}
		else																							//内容:ターゲット選択かそれ以外
		{
			// A target preset in com_set_selUse overrides quick selection together with its stored
			// area.
			if(app.com_set_selUse != -1)																//内容:com_set_selUseが設定されている場合
			{
				app.selUse = app.com_set_selUse;
				app.area_check = app.com_set_area_check;
			}
			else
			{
				// With any other sel_mode, selUse keeps its previous value. Target types 4 and 6
				// only search front-row enemies.
				if(sel_mode == 0)																		
				{
					if(target == 4 || target ==6){															
						app.selUse = (sbyte)(fast_area_tag_get(app,1,0,1) - app.btl_ply_max);					//内容:早押し判定の番号を割り出して、それから主人公パーティの数を引いた数を取得する
					}else{
						app.selUse = (sbyte)(fast_area_tag_get(app,1,0,0) - app.btl_ply_max);					//内容:早押し判定の番号を割り出して、それから主人公パーティの数を引いた数を取得する
					}
				}
				if(app.selUse >= 0)																		//内容:1つでも数があった場合 (敵が存在してる場合
				{
					// Enemy areas start at 6, so subtracting 6 gives the enemy-side slot. Example:
					// area 8 gives area_check 2.
					app.area_check = (sbyte)(app.btl_chr_area[app.selUse + app.btl_ply_max] - 6);			//内容: 配置状態配列から、センターのやつだけ引いた数を格納する。これは区分け場所をわかりやすくするため。
				}else{
					app.selUse = 0;
					app.area_check =0;
				}
			}
			// Items with effect flag 0x00800000 only work on certain enemy numbers: 169 to 174
			// when column 3 is 1, otherwise 157 to 168 or 29. If the current target is
			// outside that set, down or flagged, the first living selectable enemy inside it is
			// chosen; if none exists, the target is kept.
			if(app.btl_com_dat == 3 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x00800000) !=0){		//内容:使用がアイテムで効果フラグが立っていたら
				if(	  item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1 )		/* 内容:天魔 */
				{
					if(	app.btl_emy_no[app.selUse] < 169 || app.btl_emy_no[app.selUse] >= 175 || app.btl_chr_hp[app.selUse+app.btl_ply_max]<=0 
					||	 (app.btl_chr_flg[app.selUse+app.btl_ply_max] & 0x01080000) != 0 )
					{
						for(chk=app.btl_ply_max;chk<app.btl_chr_max;chk++)										//内容:選択時ループ
						{
							if(	app.btl_emy_no[chk-app.btl_ply_max] >= 169 && app.btl_emy_no[chk-app.btl_ply_max] < 175 &&
								app.btl_chr_hp[chk]>0 && (app.btl_chr_flg[chk] & 0x01080000) == 0)	//169 - 174番があり、条件に合う敵がいたら
							{
								app.selUse = (sbyte)(chk-app.btl_ply_max);
								app.area_check = (sbyte)(app.btl_chr_area[app.selUse+app.btl_ply_max]-6);
								// not_flip_cnt is set only when the target was moved by this
								// restriction.
								app.not_flip_cnt = 1;
								break;
							}
						}
					}	
				}
				else										/* 人獣 */
				{
					if((app.btl_emy_no[app.selUse] != 29 && app.btl_emy_no[app.selUse] < 157) || app.btl_emy_no[app.selUse] >= 169 || app.btl_chr_hp[app.selUse+app.btl_ply_max]<=0
					|| (app.btl_chr_flg[app.selUse+app.btl_ply_max] & 0x01080000) != 0 )	//対象敵番号不一致
					{
						for(chk=app.btl_ply_max;chk<app.btl_chr_max;chk++)	//選択時ループ
						{
							if(app.btl_emy_no[chk-app.btl_ply_max] >= 157 && app.btl_emy_no[chk-app.btl_ply_max] < 169 || app.btl_emy_no[chk-app.btl_ply_max] == 29)
							{
								if(app.btl_chr_hp[chk] > 0 && (app.btl_chr_flg[chk] & 0x01080000) == 0)	//157 - 168番または15番があり、条件に合う敵がいたら
								{
									app.selUse = (sbyte)(chk-app.btl_ply_max);
									app.area_check = (sbyte)(app.btl_chr_area[app.selUse+app.btl_ply_max]-6);
									app.not_flip_cnt = 1;
									break;
								}
							}
						}
					}
				}
			}
			// selUse is enemy-relative here, so btl_ply_max is added back to get the full
			// character index.
			skl_target_set(app,app.selUse+app.btl_ply_max,target);								//内容:ターゲットリストに格納
		}
	}
	
	/// <summary>
	/// Phase 6 sets up ally targets and phase 7 sets up enemy targets. Phases 4 and 23 redraw the
	/// current list. Phase 2 highlights the preset target only when the queue head lacks flag bit
	/// 4. tag_set_flg is set after every call, whatever the phase.
	/// </summary>
	void tag_sel_draw(GameLib app)					/* 選択カーソル表示 */
	{
		switch(app.btl_pha){	//BATTLE_PHASE 
			case 6:
				btl_pha_com_sel_chr_set(app);			//内容:主人公パーティのキャラを選択候補リストに登録
				break;
			case 7:
				btl_pha_com_sel_emy_set(app);			//内容:敵を選択候補リストに登録
				break;
			case 4:
			case 23:
				tag_area_draw_sub(app,0);				//内容:エフェクトをリクエストする
				break;
			case 2:
				if(app.com_set_selUse != -1 && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0){	//内容:com set selUseフラグが立ってたら
					btl_chr_icade_reset(app);
					tag_area_draw(app,(app.com_set_selUse+app.btl_ply_max),0);
				}
				break;
		}
		app.tag_set_flg = true;
	}

	void btl_pha_com_sel_chr_set(GameLib app)								//内容:主人公に使用した場合のセットをする
	{
		btl_target_reset(app);
		btl_chr_icade_reset(app);
	
		// Items take their target type from item_effect_no_tbl column 1. Skills and other commands
		// take it from skill_data_tbl column 4.
		if( app.btl_com_dat == 3 )										//内容:スキル以外(道具等)の場合
		{
			skl_target_set(app,app.selUse,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
			tag_area_draw_sub(app,0);
		}
		else															//内容:それ以外の場合
		{
			skl_target_set(app,app.selUse,skill_data_tbl[app.skillIdxSta][4]);
			tag_area_draw_sub(app,0);
		}
	}
	void btl_pha_com_sel_emy_set(GameLib app)											//内容:敵に使用した場合のセットをする
	{
		//有効範囲の決定
		int i;
		// Colours are restored before any dimming, so enemies dimmed in an earlier call do not
		// stay dark.
		btl_target_reset(app);
		btl_chr_icade_reset(app);
	
		if(	app.btl_com_dat == 3 )	//内容:道具の場合
		{
			// For items with target types 4 to 6, every back-row enemy (pos not 0) that is not
			// size 2 is drawn at half colour with unchanged alpha, marking it as out of reach.
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++)
			{
				//内容:使用対象が「前の味方一人」または「前の敵または味方一人」でなく、使用対象が「すべての味方」または「すべての敵」または「前の敵」ではない場合
				if(		(app.btl_chr_size[i] != 2)
					&&	(item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]>=4)/*上下の味方の値*/
					&&	(item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]<= 6)/*全体か前全体*/
					&&	(app.btl_chr_pos[i]!=0))
				{
					g3d_col_set_chr( app, app.btl_chr_area[(i)], app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f, app.btl_chr_alpha_now[(i)],0);
				}
			}
			skl_target_set(app,app.selUse+app.btl_ply_max,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
		}
		else		//内容:道具ではない場合
		{
			// Enemies are dimmed in two cases. In the first, the command is a physical attack
			// (btl_com_dat 1) or the target type is 5, and btl_atk_chk returns 0 for the enemy. In
			// the second, the command is not a physical attack, the target type is 4 or 6, and the
			// enemy is in the back row and not size 2.
			for(i=app.btl_ply_max;i<app.btl_chr_max;i++)		//内容:範囲指定してるキャラに対してループ
			{
				//内容:使用対象が「前の味方一人」または「前の敵または味方一人」でなく、使用対象が「すべての味方」または「すべての敵」または「前の敵」ではない場合
				if( ((app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][4]==5) && btl_atk_chk(app,i)==0)		//内容:物理攻撃か使用対象が「前の敵一人か味方一人」		かつ		攻撃形態が防御だった場合
						||	(	app.btl_com_dat !=1 && app.btl_chr_size[i] != 2 &&	(skill_data_tbl[app.skillIdxSta][4]==4/*全部*/ ||skill_data_tbl[app.skillIdxSta][4]==6)/*前全体*/		//内容:物理以外の攻撃 かつ サイズが単体ではない場合 かつ 使用対象が「前の味方一人」または「前の敵または味方一人」
					&&	(app.btl_chr_pos[i]!=0) ) )
					{
						//内容:対象外の敵の描画カラーを暗くする
						g3d_col_set_chr( app, app.btl_chr_area[(i)], app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f, app.btl_chr_alpha_now[(i)],0);
					}
			
			}
			skl_target_set(app,app.selUse+app.btl_ply_max,skill_data_tbl[app.skillIdxSta][4]);
		}
		tag_area_draw_sub(app,0);
	}
	
	/// <summary>
	/// Entries of -1 in btl_tag_set_tbl are skipped. An entry whose btl_target_mode is 0, whose
	/// area is below 3, and whose scr_hensu slot at 1211 + area + 3 is not -1 is drawn a second
	/// time in mode 1.
	/// </summary>
	void tag_area_draw_sub(GameLib app,int mode)			//内容:エフェクトをリクエストする 引数:mode……0:キャラ情報選択の場合   1:戦闘時の場合
	{
		int i;
		for(i=0;i<app.tag_set_idx_max;i++)	//今作った代入箇所までループ
		{
			if(app.btl_tag_set_tbl[i] != -1)			//選択箇所が存在している場合
			{
				tag_area_draw(app,app.btl_tag_set_tbl[i],mode);						//エフェクトをリクエストする

				if( btl_target_mode(app,app.btl_tag_set_tbl[i],app.skillIdxSta) == 0		//描画に成功した	かつ
				&&	app.btl_chr_area[app.btl_tag_set_tbl[i]]<3							//選択範囲が3未満の敵の場合	かつ 
				&&	app.scr_hensu[1211+(app.btl_chr_area[app.btl_tag_set_tbl[i]]+3)] !=-1 )//主人公パーティが該当の場所に存在していた場合
				{
					tag_area_draw(app,app.btl_tag_set_tbl[i],1);					//エフェクトをリクエストする
				}
			}
		}
	}	
		
	void btl_chr_icade_reset(GameLib app)	     	/* 配置化されている3Dオブジェクトの色を元に戻す */
	{
		for(int i=0;i<app.btl_chr_max;i++)	//内容:全体の場合
		{
		   	// Once btl_short_cut_num reaches 16, only allies are restored.
		   	if(app.btl_short_cut_num < 16 || i < app.btl_ply_max)
		   	{
		// Passing btl_chr_col unscaled undoes the half-colour dimming set in
		// btl_pha_com_sel_emy_set.
		g3d_col_set_chr( app, app.btl_chr_area[(i)], app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[(i)], 0);
		}
		}
	}

	/// <summary>
	/// For allies the draw offset is zeroed at the start and set back to screen_ofx, screen_ofy at
	/// the end. The two calls must stay paired.
	/// </summary>
	void tag_area_draw(GameLib app,int idx,int mode)	/* 引数:idx…選択配列の値　引数:mode………0:キャラ情報選択の場合   1:戦闘時の場合 */
	{
		if(idx<app.btl_ply_max)
		{
			set_draw_ofs(0.0f,0.0f);
		}

		if(		app.btl_pha == 7
			||	app.btl_pha == 23
			|| 	app.btl_pha == 2
			||	(app.btl_pha == 6	/*内容:アイテム選択*/ && skill_data_tbl[app.skillIdxSta][12] != -2 	/*自分用じゃない*/ && skill_data_tbl[app.skillIdxSta][4] !=2)/*自分*/
			||  (	app.btl_pha == 4/*行動*/ && (app.btl_moji_flg & 0x800) !=0 )
			)
		{
			int x,y;
			int w,ofw;
			float zoom;
			// These positions are used as they are only in phases 4 and 6. For enemies in phases
			// 7, 23 and 2, they are recomputed from the tap area below.
			x = pos_x_get(app,idx,(int)app.btl_chr_down_x[idx]);
			y = pos_y_get(app,idx,(int)app.btl_chr_down_y[idx]);

			if(mode == 0)
			{
				// Only mode 0 records the target in Attack_Target, so the extra mode-1 draws from
				// tag_area_draw_sub leave it unchanged.
				app.Attack_Target = (sbyte)idx;
			}
			if(	app.btl_pha == 7
			||	app.btl_pha == 23
			||	app.btl_pha == 6
			||	app.btl_pha == 2
			)
			{
  				if( ((app.btl_moji_flg & 0x01002000) == 0) && app.btl_pha !=23 && mode==0)
  				{
  					app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
  					app.moji_time = 1;
  				}
				if(idx<app.btl_ply_max)	//味方の場合
				{
					// The cursor for an ally sits 70 pixels above the top of its sprite.
					y = y-app.btl_chr_height[idx]-70;
				}
				else
				{
					// Same positioning as emy_hp_bar_draw, without the screen scroll. x starts at
					// the left edge scaled by the emy_draw_rate_get percentage: width 100 at rate
					// 80 gives down_x - 40. The x += ofw/2 step then moves x to the middle of the
					// tap area.
					x = app.btl_chr_down_x[idx] - (app.btl_chr_width[idx]>>1)*emy_draw_rate_get(app,idx)/100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
					y = app.btl_chr_down_y[idx] - app.btl_chr_height[idx]*emy_draw_rate_get(app,idx)/100	+ btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1] + 20;
					w = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
					float def_size = btl_mon_def_size_get(app,idx-app.btl_ply_max,0) * -1.0f;
					float def_sizey = btl_mon_def_size_get(app,idx-app.btl_ply_max,1);
					// def_size is the negated default scale. Below it, the position is corrected
					// by half of how far the scale differs from the default, and the width grows
					// by the same ratio.
					if(app.btl_chr_scale[idx,0] >= def_size)
					{
						y -= (int)(app.btl_chr_pos_ofsz[idx]*90.0f);
						/* 対象キャラが上を向いていたら距離を縮め遠くにいるように見せかける */
						ofw = app.btl_chr_width[idx] + w;
					}
					else
					{
						if(	(app.btl_chr_flg2[idx] & 0x400000) != 0)	//足位置指定無し
							y += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];

						x -= (int)((app.btl_chr_scale[idx,0] - def_size)*app.btl_chr_width[idx])/2;
						y -= (int)((app.btl_chr_scale[idx,1] - def_sizey)*app.btl_chr_height[idx])/2 - (int)(app.btl_chr_pos_ofsz[idx]*90.0f);
						ofw = app.btl_chr_width[idx] + w + (int)((app.btl_chr_scale[idx,0] - def_size)*(app.btl_chr_width[idx] + w));
					}
					x +=  ofw/2;
					y -= 90;
				}
				// The cursor is never drawn above y = 71.
				if(y<71)y=71;

				draw_ptn_sub(app,264,x-17+9,y+20+app.curTim2,100,50,0);
			}
			zoom = 1.0f;
			// The pointed-at character is drawn at its full colour, cancelling any dimming from
			// the setup routines.
			g3d_col_set_chr( app, app.btl_chr_area[(idx)], app.btl_chr_col[idx,0]*zoom, app.btl_chr_col[idx,1]*zoom, app.btl_chr_col[idx,2]*zoom, app.btl_chr_alpha_now[(idx)], 0);
		}
		
		if(idx<app.btl_ply_max)
		{
			set_draw_ofs(screen_ofx,screen_ofy);
		}
	}
	
	/// <summary>
	/// Draws the attribute icon: pattern 75 + (zoku - 1) when zoku is set (zoku 1 gives 75) and 77
	/// when zoku is 0. The HP gauge is drawn 18 pixels to the right, and a charge gauge is added
	/// when flg3 bit 0x10000 is set.
	/// </summary>
	void stat_emy_hp_draw(GameLib app,int num,int num_max,int zoku,int x,int y,int idx)
	{
		int ofy;
		int i;
		int per = 100;
		int	wide = 100;
		
		ofy = 18;
		
		if(x<0)x=0;
		
		if(zoku!=0){
			draw_ptn_sub(app,75+(zoku-1),x,y-4,27,27,0);
		}else{
			draw_ptn_sub(app,77,x,y-4,27,27,0);
		}
		
		stat_gage_draw_sub(app,num ,num_max,x+0+ofy,y+3,0,per,wide);
		
		x +=ofy;
		y -= 12;
	
		if(	(app.btl_chr_flg3[idx] & 0x10000) != 0){		//内容:チャージアップフラグ
			draw_ptn_sub(app,326,x,y,100,100,0);						//内容:ゲージの外枠
			draw_ptn_sub(app,327,x+20,y,277,100,0);			//内容:ゲージ全体
			draw_ptn_sub(app,328,x+90-20,y,100,100,0);	//内容:ゲージ最大値
			
			// The fill is charge scaled to 84. The product is computed in long so 84*value cannot
			// overflow int. Example: 50 of 200 gives 21.
			i = (int)((84L*app.btl_tame_hp_write[idx - app.btl_ply_max])/(app.btl_tame_hp_max[idx - app.btl_ply_max]));
			
			// A full charge is forced to exactly 84, and any nonzero charge shows at least 2 units
			// so it stays visible.
			if(app.btl_tame_hp_write[idx - app.btl_ply_max] == app.btl_tame_hp_max[idx - app.btl_ply_max]){
				i = 84;
			}else if( app.btl_tame_hp_write[idx - app.btl_ply_max] != 0  && i < 2 ) {
				i = 2;
			}
			
			// Width is a percentage of the 32-wide pattern: a fill of 84 draws at 262 percent.
			draw_ptn_sub(app,329,x+3,y+2,100*i/32,100,0);		//内容:ゲージ差分
		}
	}
	
	/// <summary>
	/// Uses the same tap-area position as the cursor in tag_area_draw, plus
	/// shared_data.btl_scr_ofs_x. x is then moved 51 left of the middle to give the bar's left
	/// edge, and y never goes above 125.
	/// </summary>
	void emy_hp_bar_draw(GameLib app,int idx)			/* 敵HPバー表示 */
	{
		int x,y,w;
		int ofw;
		int zoom;
		zoom = 10;
		x = app.btl_chr_down_x[idx] - (app.btl_chr_width[idx]>>1)*emy_draw_rate_get(app,idx)/100	+ shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
		y = app.btl_chr_down_y[idx] - app.btl_chr_height[idx]*emy_draw_rate_get(app,idx)/100		+ btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1] + 20;
		w = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
		
		float def_size = btl_mon_def_size_get(app,idx - app.btl_ply_max,0) * -1.0f;
		float def_sizey = btl_mon_def_size_get(app,idx-app.btl_ply_max,1) ;
		if(app.btl_chr_scale[idx,0] >= def_size){
			/* 対象キャラが上を向いていたら距離を縮め遠くにいるように見せかける */
			y -= (int)(app.btl_chr_pos_ofsz[idx] * 90.0f);
			ofw = app.btl_chr_width[idx] + w;

		}else{
			/* 足位置指定が無い場合 テキスト等の位置をモンスターの枠外にする */
			if(	(app.btl_chr_flg2[idx] & 0x400000) != 0)
					y += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
			
			x -= (int)((app.btl_chr_scale[idx,0] - def_size)*app.btl_chr_width[idx])/2;
			y -= (int)((app.btl_chr_scale[idx,1] - def_sizey)*app.btl_chr_height[idx])/2 - (int)(app.btl_chr_pos_ofsz[idx] * 90.0f);
			ofw = app.btl_chr_width[idx] + w + (int)((app.btl_chr_scale[idx,0] - def_size)*(app.btl_chr_width[idx] + w));
		}
		
		x += ofw/2 - 51;

		if(y<125)y=125;						//内容:y座標が125未満にならないように固定

		// In hidden-HP mode (flag2 0x200000) or with flag 0x20000 set, the gauge is drawn with 0
		// against the real maximum, so it shows empty.
		if(	(app.btl_chr_flg2[idx] & 0x200000) != 0					//HPゲージ非表示モード
		||	(app.btl_chr_flg[idx] & 0x20000) != 0)
				stat_emy_hp_draw(app,0,app.btl_chr_hp_max[idx],app.btl_mst_zoku[idx-app.btl_ply_max],x,y,idx);
		else
			stat_emy_hp_draw(app,app.btl_chr_hp_write[idx],app.btl_chr_hp_max[idx],app.btl_mst_zoku[idx-app.btl_ply_max],x,y,idx);	
			
		// Status icons are drawn at a fixed offset from the bar's left edge.
		btl_stat_ptn_draw(app,idx , x+65 , y+13 , app.btl_chr_stat[idx]);					//内容:敵のステタスゲージの描画
	}
	
	void cha_btl_trans_obj_reset(GameLib app,int chr)		/* 戦闘の描画順を初期化 */
	{
		 
	}
	
	int berserker_chk(GameLib app,int idx)							/* 攻撃力UP状態(バーサ、力の薬、力の護符）になっているとき */
	{
		int oset = 0;
		// Returns 1 when flag2 bit 0x0100 or 0x0800 is set or equipment effect 22 is
		// present, else 0.
		if(	 ( app.btl_chr_flg2[idx] & 0x0900) != 0  || soubi_kouka_chk(app,idx,22) !=0  )
		{
			oset = 1;
		}
		return oset;
	}
	
	/// <summary>
	/// Returns 0 for characters in areas below 3. Otherwise returns 1 when the character in area
	/// minus 3 has equipment effect 209, or when scr_flg[142] is set and scr_hensu[269]*3 +
	/// scr_hensu[270] equals 10 (for example 3 and 1).
	/// </summary>
	int supporter_chk(GameLib app,int idx)							/* 所持アイテム補正値が適用されるかどうかのチェック */
	{
		int oset = 0;
		
		if( app.btl_chr_area[idx] < 3 ){
			return oset;
		}
		
		if( soubi_kouka_chk(app,btl_area_chr_get(app,app.btl_chr_area[idx]-3),209) !=0 ||(app.scr_flg[142] !=0 && (app.scr_hensu[269]*3+app.scr_hensu[270]) == 10) )
			oset = 1;
		
		return oset;
	}
	
	void ran_critical_flash_req(GameLib app,int wait)//内容:クリティカルフラッシュのリクエストをする
	{
		// The (byte) cast keeps only the low 8 bits of wait, so values above 255 wrap.
		app.ran_critical_flash_wait = (byte)wait;
	}

	/// <summary>
	/// Called once per frame. A request of 5 fires on the fifth call, setting SYS_KEY_BUTTON_OFF in
	/// other_flg and a 3-frame vibration. A count of 0 does nothing.
	/// </summary>
	void ran_critical_flash_chk(GameLib app)		//内容:クリティカルフラッシュの判定をする
	{
		if(app.ran_critical_flash_wait != 0)
		{
			app.ran_critical_flash_wait--;
			if(app.ran_critical_flash_wait == 0)
			{
				app.other_flg |= SYS_KEY_BUTTON_OFF;
				vib_time_set(app,3);
			}
		}
	}
}
