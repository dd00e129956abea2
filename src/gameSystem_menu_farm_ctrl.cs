/*
 * Runs the input handling for the farm menu, a grid of six plots indexed by selCurPos. Each plot
 * keeps a facility type at scr_hensu[3690+plot], an occupant ID at 3696, an item index at 3702 and
 * a yield count at 3708. Shared app fields act as a state machine: SYS_KEY_BUTTON_ON in mnuFlg
 * routes to the facility placement submenu, and mnuFlg bit 0x20000000 routes to a yes/no confirm
 * whose action is chosen by selOpt. Otherwise genCnt picks between the plot grid, the companion
 * submenu and the seed list. A harvest is armed on one call by queuing two effects counted in
 * req_efe_idx, and it is paid on a later call once req_efe_idx reads zero.
 */
using UnityEngine;
public partial class gameSystem{
	public const int KEY_DIR_SC_DN=13;
	/// <summary>
	/// Equals 1&lt;&lt;23; a touch release on this bit acts as confirm in the dialog whenever
	/// selAsk is not 1.
	/// </summary>
	public const long _KEY_DIR_9=8388608;
	/// <summary>
	/// Combines bits 0, 3, 6 and 7 (1+8+64+128); the code reads bit 0 as up, bit 3 as down, bit 7
	/// as left and bit 6 as right.
	/// </summary>
	public const long DEF_KEY_MOVE=201;
	/// <summary>
	/// Counts plot effects queued with draw_2d_req; each harvest start adds two, and the harvest
	/// branch pays out only when this reads zero.
	/// </summary>
	public	int				req_efe_idx;

	/// <summary>
	/// Thresholds indexed by selOdr. Placement is refused while scr_hensu[1] is below the entry,
	/// and since all three are 75, every type unlocks at the same point.
	/// </summary>
	byte[] sisetu_kaihou_jyouken = { 75, 75, 75 };	// 設備 (畑, 使い魔小屋, 内職小屋) を置ける scr_hensu[1] (農園と同じ)
	string[] set_garden_type_name = { "畑", "使い魔小屋", "内職小屋" };	// 設備の名前 (scr_hensu[3690+区画] の 1..3)

void menu_farm_ctrl(gameSystem.GameLib app){
		int i,k,w1,w2,wk,j;
		// Set to 1 when a touch should count as a press of the select key.
		int kidoku_flg=0;
		
		// Placement submenu: selOpt 0 picks the type in selOdr, and selOpt 1 asks yes or no in
		// selAsk.
		if( (app.mnuFlg & gameSystem.SYS_KEY_BUTTON_ON)!=0 )
		{
			if(app.selOpt==0)
			{
				// Touches count only while no select or move key is active, and any tap on one of
				// the three type buttons both selects and confirms that type.
				if( ((app.joyCnt & (gameSystem._KEY_DIR_SELECT|gameSystem.DEF_KEY_MOVE))==0) && ((app.joyOldOffTrg & ((1L<<(14))|(1L<<(15))|(1L<<(16))))!=0) )
				{
					w1=app.selOdr;
					app.selOdr=(short)get_sc_key_idx( (long)(app.joyOldOffTrg & ((1L<<(14))|(1L<<(15))|(1L<<(16)))) );
					kidoku_flg=1;
				}
				if( ((app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || kidoku_flg==1 )
				{
					snd_req_sub(app,24,1);
			        // A type below its threshold shows a message and leaves selOpt at 0.
			        if(app.scr_hensu[1]>=(int)sisetu_kaihou_jyouken[app.selOdr])
			        {
						app.selOpt=1;
						app.selAsk=0;
					}
					else{
						dialog(app,"まだ利用できない設備です。");
					}
				}
				else if( (app.joyCnt & (1L<<(7)))!=0 )		///* カーソル左／↑ */
				{
	                snd_req_sub(app,23,1);
					// selOdr cycles through 0..2, so moving left from 0 wraps to 2.
					app.selOdr--;
					if(app.selOdr<0)
					{
						app.selOdr=2;
					}
				}
				else if( (app.joyCnt & (1L<<(6)))!=0 )		///* カーソル右／↓ */
				{
	                snd_req_sub(app,23,1);
					app.selOdr++;
					if(app.selOdr>2)
					{
						app.selOdr=0;
					}
				}
			}
			else
			{
				if( ((app.joyCnt & (gameSystem._KEY_DIR_SELECT|gameSystem.DEF_KEY_MOVE))==0) && ((app.joyOldOffTrg & ((1L<<(27))|(1L<<(28))))!=0))
				{
					w1=app.selAsk;
					// Maps the two answer buttons to selAsk 0 or 1 by subtracting 13 from the key
					// index.
					app.selAsk=(short)(get_sc_key_idx( (long)(app.joyOldOffTrg & ((1L<<(27))|(1L<<(28)))) )-13);
					kidoku_flg=1;
				}
				if( ( (app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || kidoku_flg==1 )
				{
					snd_req_sub(app,24,1);
					// Both answers return to selOpt 0, so answering no (selAsk 0) goes back to the
					// type list with the submenu still open.
					app.selOpt=0;
					if(app.selAsk!=0)
					{
						// A companion house (type 2) that has an occupant gets its image removed
						// before the plot is overwritten.
						if( (app.scr_hensu[3690+app.selCurPos]==2) && (app.scr_hensu[3696+app.selCurPos]>0) )
						{
							otomon_img_del(app,app.selCurPos+1);
						}
						app.scr_hensu[3696+app.selCurPos]=0;	/* ID */
						// Types are stored 1-based, so selOdr 0..2 becomes 1..3.
						app.scr_hensu[3690+app.selCurPos]=(short)(1+app.selOdr);
						dialog(app,set_garden_type_name[app.selOdr]+"\u3000をセットした！");
												
						app.mnuFlg &=(~gameSystem.SYS_KEY_BUTTON_ON);
						
						// When an empty plot was tapped to open this submenu, the grid returns to
						// selPos 0 after placement.
						if(app.akichi_tap_flg){
							app.akichi_tap_flg =false;
							app.selPos =0;
						}

							
						
					
		             }
					
				}
				else if( (app.joyCnt & ((1L<<(7))|(1L<<(6))))!=0 )		///* カーソル左右／↑↓ */
				{
	                snd_req_sub(app,23,1);
					// Toggles selAsk between 0 and 1.
					app.selAsk=(short)(((app.selAsk+1))&0x01);
				}
			}
		}
		else if( (app.mnuFlg & 0x20000000)==0 )				/* isn't extend set */
		{
			// Harvest in progress: nothing happens until req_efe_idx reads zero, and then the
			// reward is paid once because farm_efe_set is cleared.
			if( app.farm_efe_set!=0 )
			{
					app.sftKeyChg=0;
					if(req_efe_idx==0){
						app.selOpt=0;
						app.dialogFlg=2;
						app.farm_efe_set=0;
				        app.sftKeyChg=3;
				        // A field with an item index of 100 or more adds one weapon; lower indexes
				        // add the stored count to the item stock.
				        if(app.scr_hensu[3690+app.selCurPos]==1){  /**< 畑 */
					    	if(app.scr_hensu[3702+app.selCurPos]>=100)
							{
												/* アイテムＬｉｓｔ(キー武器も処理) */
								dialog(app,gameSystem.item_nam_tbl[app.scr_hensu[3702+app.selCurPos]]+"\u3000を収穫した！");
								add_have_wep_item(app,(short)app.scr_hensu[3702+app.selCurPos],0,new short[]{0,21,30});
								app.scr_hensu[3696+app.selCurPos]=0;
								Update_Counter(app,(int)Def.INFO_ITEM,1);
								Update_Counter(app,(int)Def.INFO_SYUUKAKUKAI,1);
							}
							else
							{
								dialog(app,gameSystem.item_nam_tbl[app.scr_hensu[3702+app.selCurPos]]+"\u3000を"+get_str_large_num(app,app.scr_hensu[3708+app.selCurPos],1)+"個収穫した！");
								app.item_chk_cnt =app.scr_hensu[3708+app.selCurPos];
								Update_Counter(app,(int)Def.INFO_ITEM,app.item_chk_cnt);
								Update_Counter(app,(int)Def.INFO_SYUUKAKUKAI,1);

								item_chk(app,app.scr_hensu[3702+app.selCurPos],1);

								app.scr_hensu[3696+app.selCurPos]=0;	/* ID */
							}
							analytics_send_idx(app,78,1L);
							
						}
						else if(app.scr_hensu[3690+app.selCurPos]==3){  /**< 内職 */					
							int w;
							w=app.scr_hensu[3708+app.selCurPos];
							// The reward is multiplied by one plus the held count of item 352; for
							// a base of 5 with 2 held, w=5+5*2=15.
							w+=w*get_have_item_num(app,352,1);	/*釣り銭袋*/
							dialog(app,"報酬としてジジョコインを"+get_str_large_num(app,w,1)+"枚受け取った！");
							sint_add(app,app.scr_hensu,416,w);
							// The coin total at scr_hensu 416 is clamped to 99999 after adding.
							if(sint_get(app,app.scr_hensu,416)>99999)
							{
								sint_set(app,app.scr_hensu,416,99999);
							}
							// Passes the occupant as a 0-based index (ID-1) before the ID is
							// cleared.
							otomo_exp_dat_set2(app,app.scr_hensu[3696+app.selCurPos]-1,30);	/* レベルアップ処理 */
							app.scr_hensu[3696+app.selCurPos]=0;	/* ID */
							analytics_send_idx(app,79,1L);
						}
						syuukaku_time_keep(app);
					}
				

			}
			else if(app.genCnt==0)
			{
				// Touch bits 14..19 are the six plots. Tapping the plot already under the cursor
				// counts as select, and tapping another plot only moves the cursor there.
				if( ( (app.joyCnt & (gameSystem._KEY_DIR_SELECT|gameSystem.DEF_KEY_MOVE))==0) && ( (app.joyOldOffTrg & ((1L<<(14))|(1L<<(15))|(1L<<(16))|(1L<<(17))|(1L<<(18))|(1L<<(19))))!=0) )
				{
					w1=app.selCurPos;
					app.selCurPos=(short)get_sc_key_idx( (long)(app.joyOldOffTrg & ((1L<<(14))|(1L<<(15))|(1L<<(16))|(1L<<(17))|(1L<<(18))|(1L<<(19)))) );
					if(w1==app.selCurPos)
					{
						kidoku_flg=1;
					}
					else
					{
		                snd_req_sub(app,23,1);
						sel_ctrl_sub_init(app,2,app.selCurPos,6,3,1);
					}
				}
				if( ((app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || kidoku_flg==1 )
				{
					snd_req_sub(app,24,1);
					// Confirming while the cursor is on the selPos row drops back to plot 0 of the
					// grid.
					if(app.selSys!=0)
					{
						app.selSys=0;
						app.selCurPos=0;
						sel_ctrl_sub_init(app,2,app.selCurPos,6,3,1);
					}
						
					else if( (app.selPos!=0) && (app.sys_save[129+app.selCurPos]==0) )
					{
						// A planted field (ID 25 or more) or an occupied side-job plot blocks the
						// swap. Whether the three ueki_time_get parts are all zero only changes
						// the message.
						if( (app.scr_hensu[3690+app.selCurPos]==1) && (app.scr_hensu[3696+app.selCurPos]>=25) )
						{
							k=ueki_time_get(app,app.selCurPos,0);
							w1=ueki_time_get(app,app.selCurPos,1);
							w2=ueki_time_get(app,app.selCurPos,2);
							app.dialogFlg=2;
							if( ( (w1 == 0) && (k == 0) ) && (w2 == 0) )
							{
								app.diaSubStr="花の収穫後、設備を入れ替えられます。";
								dialog(app,"畑には収穫可能な花が咲いています。 ");
							}
							else
							{
								app.diaSubStr="球根の収穫後、設備を入れ替えられます。";
								dialog(app,"畑にまだ球根が植えられています。");
							}
						}
						else if( (app.scr_hensu[3690+app.selCurPos]==3) && (app.scr_hensu[3696+app.selCurPos]>0) )
						{
							k=ueki_time_get(app,app.selCurPos,0);
							w1=ueki_time_get(app,app.selCurPos,1);
							w2=ueki_time_get(app,app.selCurPos,2);
							app.dialogFlg=2;
							if( ( (w1 == 0) && (k == 0) ) && (w2 == 0) )
							{
								app.diaSubStr="成果の確認後、設備を入れ替えられます。";
								dialog(app,"使い魔が内職を完了しています。 ");
							}
							else
							{
								app.diaSubStr="使い魔が内職を完了後、設備を入れ替えられます。";
								dialog(app,"使い魔が派遣中の状態です。");
							}
						}
						else
						{
							// Otherwise the placement submenu opens with all selections reset.
							app.selOdr=0;
							app.selOpt=0;
							app.selAsk=0;
							app.mnuFlg |= gameSystem.SYS_KEY_BUTTON_ON;
						}
					}
					else if( app.sys_save[129+app.selCurPos]==0 )
					{
						// In normal mode, an empty plot also opens placement: it switches to
						// selPos 1 and sets akichi_tap_flg so the grid returns to selPos 0
						// afterwards.
						if(app.scr_hensu[3690+app.selCurPos]==0)
						{
							app.akichi_tap_flg = true;
							app.selPos =1;
							app.selOdr=0;
							app.selOpt=0;
							app.selAsk=0;
							app.mnuFlg |= gameSystem.SYS_KEY_BUTTON_ON;
						}
						else if(app.scr_hensu[3690+app.selCurPos]==2)  /**< 御友 */
						{
							// An occupied house opens the three-option submenu through genCnt. An
							// empty house calls menu_zukan_init with the otachidai flags set.
							if( app.scr_hensu[3696+app.selCurPos]>0 )
							{
								app.genCnt=1;
								app.selAsk=0;
							}
							else
							{
								app.otomon_otachidai_set_flg =false;
								app.otomon_otachidai_flg =true; 
								app.otomon_zukan_flg =true;
								gobj2d_tbl[3].transform.localScale =new Vector3(1.0f,1.0f,1.0f);
								menu_zukan_init(app);
							}
						}
						else if(app.scr_hensu[3690+app.selCurPos]==1)  /**< 畑 */
						{
							// IDs from 25 up mark a planted field; lower values lead to the seed
							// list.
							if(app.scr_hensu[3696+app.selCurPos]>=25)
							{
								k=ueki_time_get(app,app.selCurPos,0);
								w1=ueki_time_get(app,app.selCurPos,1);
								w2=ueki_time_get(app,app.selCurPos,2);
								// wk is the count of item 343 needed to skip the wait: k plus one
								// if either finer part is nonzero, so k=2, w1=0, w2=30 gives 3.
								wk=k;
								if( (w1!=0) || (w2!=0) )
								{
									wk++;
								}
								if(( (w1==0) && (k==0) ) && (w2==0)){
									// The inventory must have room first: for items 100 and up,
									// held weapons must be below the maximum; for other items,
									// stock plus yield must stay at 99 or less.
									if( (app.scr_hensu[3702+app.selCurPos]>=100) && (get_have_wep_num(app)>=get_now_wep_have_max(app)) )
									{
										app.selOpt=0;
										app.dialogFlg=2;
										app.diaSubStr="所持数を減らしてから収穫してください。";
										dialog(app,"武器これ以上持てません！");
									}
									else if( (app.scr_hensu[3702+app.selCurPos]<100) && ((get_have_item_num(app,app.scr_hensu[3702+app.selCurPos],1)+app.scr_hensu[3708+app.selCurPos])>99) )
									{
										app.selOpt=0;
										app.dialogFlg=2;
										app.diaSubStr="所持数を減らしてから収穫してください。";
										dialog(app,gameSystem.item_nam_tbl[app.scr_hensu[3702+app.selCurPos]]+"はこれ以上収穫できません！");
									}
									else
									{
										// Arms the harvest. Because farm_efe_set is now nonzero,
										// later calls go to the payout branch.
										app.sftKeyChg=0;
										app.farm_efe_set=1;
										draw_2d_req_init(app);
										// Weapon harvests and yields of 6 or more get the brighter
										// effect pair. Effects sit on a 3-column by 2-row layout,
										// so plot 4 lands at x=230+1*250=480, y=300+1*210=510.
										if(  (app.scr_hensu[3702+app.selCurPos]>=100)||( app.scr_hensu[3708+app.selCurPos]>=6 ) )
										{
											draw_2d_req(app,434,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< キラキラ */
											req_efe_idx++;
											draw_2d_req(app,436,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< ハートマーク */
											req_efe_idx++;
										}
										else
										{
											draw_2d_req(app,433,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< 花びら */
											req_efe_idx++;
											draw_2d_req(app,435,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< 草 */
											req_efe_idx++;
										}
									}
								}
								else
								{
									if(app.scr_hensu[3696+app.selCurPos]>=25)
									{
				                        if( get_have_item_num(app,343,1)>= wk )
				                        {
											// Opens the confirm with selOpt 1 and the cursor on
											// selOdr 0, the cancel answer; the action runs in the
											// confirm branch.
											app.selOpt=1;						/* 加速器β */
											app.selAsk=1;
											app.selOdr=0;
											app.mnuFlg |= 0x20000000;/* extend set */
									    }
									    else{
											app.dialogFlg=2;
											app.dia_str_col_num=1;
											app.diaSubStr="加速器βは【メニュー】⇒【ショップ】からも購入できます。";
											dialog(app,"所持している加速器βが足りません！");
									    }
				                    }
								}
							}
							else
							{							
								// selOpt 3 with genCnt=1 routes the next frames to the seed-list
								// branch. Only seeds 25 to 32 with stock above
								// zero are listed.
								app.selOpt=3;				/* 種を選択してくる */
								app.genCnt=1;
								app.itemIdx=0;
								app.itemIdxSta=0;
								app.have_item_list_max=0;
								for(j=25;j<=32;j++)
								{
				                	if( app.scr_flg[720+j] >0 ){
										app.have_item_list[app.have_item_list_max]=(short)j;
										app.have_item_list_max++;
									}
								}
							}
						}
						else if(app.scr_hensu[3690+app.selCurPos]==3)  /**< 内職 */
						{
							// An occupied side-job plot works like a planted field: finished work
							// pays out, and unfinished work can be skipped with item 343.
							if(app.scr_hensu[3696+app.selCurPos]>0)
							{

								k=ueki_time_get(app,app.selCurPos,0);
								w1=ueki_time_get(app,app.selCurPos,1);
								w2=ueki_time_get(app,app.selCurPos,2);
								wk=k;
								if( (w1!=0) || (w2!=0) )
								{
									wk++;
								}
								if(( (w1==0) && (k==0) ) && (w2==0)){
									
									{
										int w;
										w=app.scr_hensu[3708+app.selCurPos];
										w+=w*get_have_item_num(app,352,1);	/*釣り銭袋*/
										// The payout is refused when the new total would reach
										// 99999, which is a stricter test than the clamp applied
										// when paying.
										if(sint_get(app,app.scr_hensu,416)+w>=99999)
										{
											app.selOpt=0;
											app.dialogFlg=2;
											app.diaSubStr="所持数を減らしてから受け取ってください。";
											dialog(app,"ジジョコインはこれ以上所持できません！");
										}
										else
										{
											
											app.sftKeyChg=0;
											app.farm_efe_set=1;
											draw_2d_req_init(app);
											// The brighter effect is chosen when the base reaches
											// a threshold built from occupant tables: a coin-table
											// value times 150/100, plus the occupant's entry at
											// 3789+ID-1, plus 2.
											if(  (app.scr_hensu[3702+app.selCurPos]>=100)||( app.scr_hensu[3708+app.selCurPos]>=otomon_get_gcoin_tbl[(otomon_para_tbl[app.scr_hensu[3696+app.selCurPos]-1][7]-1)/2]*150/100+(app.scr_hensu[3789+app.scr_hensu[3696+app.selCurPos]-1]+2) ))
											{
												draw_2d_req(app,434,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< キラキラ */
												req_efe_idx++;
												draw_2d_req(app,493,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< ハート媚 */
												req_efe_idx++;
											}
											else
											{
												draw_2d_req(app,433,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< 花びら */
												req_efe_idx++;
												draw_2d_req(app,492,screen_ofx+(230+(app.selCurPos%3)*250),screen_ofy+(300+(app.selCurPos/3)*210),0);  /**< 草 */
												req_efe_idx++;
											}

		
										}
									}
								
								}
								else
								{

				                    if( get_have_item_num(app,343,1)>= wk )
				                    {
										app.selOpt=1;						/* 加速器β */
										app.selAsk=1;
										app.selOdr=0;
										app.mnuFlg |= 0x20000000;/* extend set */
								    }
								    else{
										app.dialogFlg=2;
										app.dia_str_col_num=1;
										app.diaSubStr="加速器βは【メニュー】⇒【ショップ】からも購入できます。";
										dialog(app,"所持している加速器βが足りません！");
								    }
								}

							}
							else{

								// An empty side-job plot calls menu_zukan_init with
								// otomon_haken_flg set.
								app.otomon_haken_flg =true;
								app.otomon_zukan_flg =true;
								gobj2d_tbl[3].transform.localScale =new Vector3(1.0f,1.0f,1.0f);
								menu_zukan_init(app);
							}
						}
					}
					else if( kakin_dat_get(app)>= 150 )
					{
						app.selOpt=2;
						app.selAsk=1;
						app.selOdr=0;
						app.mnuFlg |= 0x20000000;				/* extend set */
					}
					else{
						app.dialogFlg=2;
						dialog(app,"所持している魔精石が足りません！");
					}
				}
				else if( ( (app.joyOldOffTrg & ((1L<<(gameSystem.KEY_DIR_10))|(1L<<(gameSystem.KEY_DIR_11))))!=0))
				{
					w1=app.selPos;
					// The two mode buttons set selPos to 0 or 1, and a change resets the cursor to
					// plot 0.
					app.selPos=(short)(get_sc_key_idx( (long)(app.joyOldOffTrg & ((1L<<(gameSystem.KEY_DIR_10))|(1L<<(gameSystem.KEY_DIR_11)))) )-10);
					if(w1!=app.selPos)
					{
		                snd_req_sub(app,23,1);
						app.selCurPos=0;
						sel_ctrl_sub_init(app,2,app.selCurPos,6,3,1);
					}
				}
				else if( (app.joyCnt & gameSystem.DEF_KEY_MOVE)!=0 )
				{
					if(app.selSys==0){
						// Moving up from the top row, or down from the bottom row, leaves the grid
						// for the selPos row (selSys 1); every other move goes through sel_ctrl.
						if( ( ((app.selCurPos/3)==0) && ((app.joyCnt & (1L<<(0)))!=0) )||( ((app.selCurPos/3)==1) && ((app.joyCnt & (1L<<(3)))   !=0) ) )
						{
							snd_req_sub(app,23,1);
							app.selSys=1;
						}
						else{
							app.selCurPos=(short)sel_ctrl(app);
						}
					}
					else{
						if( (app.joyCnt & ((1L<<(7))|(1L<<(6))))!=0 )
						{
		                    snd_req_sub(app,23,1);
							app.selPos=( short )(((app.selPos+1))&0x01);
						}
						else{
		                    snd_req_sub(app,23,1);
							app.selSys=0;
							// Leaving the row keeps the column: up lands on the bottom row
							// (column+3) and down lands on the top row, so column 2 gives plot 5
							// or plot 2.
							if((app.joyCnt & (1L<<(0)))!=0)
							{
								app.selCurPos=( short )(((app.selCurPos%3)+3));
							}
							else if((app.joyCnt & (1L<<(3)))!=0)
							{
								app.selCurPos=( short )(((app.selCurPos%3)));
							}
							sel_ctrl_sub_init(app,2,app.selCurPos,6,3,1);
						}

					}
				}
			}
			else if( app.scr_hensu[3690+app.selCurPos]==2 )									/* お友達選択 */
			{
				kidoku_flg=0;
				if( ((app.joyCnt & (gameSystem._KEY_DIR_SELECT|gameSystem.DEF_KEY_MOVE))==0) && (( app.joyOldOffTrg & ((1L<<(26))|(1L<<(27))|(1L<<(28))))!=0 ) )
				{
					// Three option buttons map to selAsk 0..2 through an offset of 12. With
					// touch_mode nonzero, the first tap on a new option confirms it at once.
					i=(int)get_sc_key_idx( (long)(app.joyOldOffTrg & ((1L<<(26))|(1L<<(27))|(1L<<(28)))) )-12;
					if(app.selAsk!=i)
					{
                        app.selAsk=(short)i;
						if(touch_mode==0)
						{
		                    snd_req_sub(app,23,1);
						}
						else
						{
							kidoku_flg=1;
						}

					}
					else
					{
						kidoku_flg=1;
					}
				}
	            if( ( ( app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || ( kidoku_flg==1 ) )
				{
					if( ( ( app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || ( kidoku_flg==1 ) )
					{
	                    snd_req_sub(app,24,1);
						// selAsk 1 shows the item this companion collects, and selAsk 2 opens the
						// radar view. Every confirm, including selAsk 0, closes the submenu by
						// clearing genCnt.
						if(app.selAsk==1)
						{
							app.diaSubStr=gameSystem.item_nam_tbl[otomon_radar_item_tbl[app.scr_hensu[3696+app.selCurPos]-1]];
							app.dia_sub_str[0]="１０戦闘毎に上記アイテムを戦闘終了時に入手します。";
							app.dialogFlg=2;
							app.dia_str_col_num=1;
							dialog( app , "『"+otomon_name[app.scr_hensu[3696+app.selCurPos]-1]+"が回収するアイテム』" );
							app.not_flip_cnt=1;
						}
						else if(app.selAsk==2)
						{
							app.otomon_otachidai_set_flg =false;
							app.otomon_otachidai_flg =true; 
							app.otomon_rader_flg =true;
							app.otomon_zukan_flg =true;
							gobj2d_tbl[3].transform.localScale =new Vector3(1.0f,1.0f,1.0f);
							menu_zukan_init(app);
						}
						app.genCnt=0;
						app.selAsk=0;
					}
				}
				else if( (app.joyCnt & (1L<<(7)))!=0 )		///* カーソル左／↑ */
				{
	                snd_req_sub(app,23,1);
					// selAsk cycles through 0..2 in both directions.
					app.selAsk--;
					if(app.selAsk<0) app.selAsk=2;
				}
				else if( (app.joyCnt & (1L<<(6)))!=0 )		///* カーソル右／↓ */
				{
	                snd_req_sub(app,23,1);
					app.selAsk++;
					if(app.selAsk>=3) app.selAsk=0;
				}
			}
			else											/* 種を選ぶ */
			{
				if(   ((app.joyCnt & (gameSystem._KEY_DIR_SELECT|gameSystem.DEF_KEY_MOVE))==0)
					     &&  ( ( app.joyOldOffTrg & 0x00FFC000L  )!=0))
				{
					// Touch rows of the list map to itemIdx, and tapping the highlighted seed
					// confirms it.
					w1=(int)get_sc_key_idx((long)(app.joyOldOffTrg&0x00FFC000L));
					if(app.itemIdx!=w1)
					{
		                snd_req_sub(app,23,1);
						app.itemIdx=w1;
					}
					else
					{
						kidoku_flg=1;
					}
				}
				if( ((app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || kidoku_flg==1 )
				{
					// With an empty list the confirm does nothing, and the list stays open.
					if(app.have_item_list_max>0)
					{
						snd_req_sub(app,24,1);
						app.selOpt=4;
						app.selAsk=1;
						app.selOdr=0;
						app.mnuFlg |= 0x20000000;/* extend set */
					}
				}
				else{
					w1=app.itemIdx;
					// item_csr_ctrl3 moves within the 2-column list; only if it leaves itemIdx
					// unchanged do the vertical keys wrap.
					item_csr_ctrl3( app,5,app.have_item_list_max,2, ref app.itemIdx, ref app.itemIdxSta);	/* カーソル移動　多い時用 */
					if(w1==app.itemIdx)
					{
						if(  (app.joyCnt & (1L<<(0)))!=0)		///* カーソル↑ */
						{
							// Up wraps to the bottom of the same column: add 8, then step back one
							// row until inside the list. With 5 seeds, itemIdx 1 goes 9, 7, 5, 3.
							app.itemIdx+=10-2;
							while(app.itemIdx>=app.have_item_list_max)
							{
								app.itemIdx-=2;
							}
						}
						else if( (app.joyCnt & (1L<<(3)))!=0 )		///* カーソル↓ */
						{
							// Down wraps to the top row of the same column.
							app.itemIdx=(app.itemIdx)%2;
						}
						if(w1!=app.itemIdx && app.have_item_list_max>0)
						{
							snd_req_sub(app,23,1);
						}
					}
				}
			}
            
		}
		else if( app.scr_hensu[3690+app.selCurPos]!=2)	/*お友達選び以外*/
		{
			kidoku_flg=0;
			if( (app.joyCnt & (gameSystem._KEY_DIR_SELECT|gameSystem.DEF_KEY_MOVE))==0 )
			{
				if(app.selAsk==1)
				{
					if( ( app.joyOldOffTrg & ((1L<<(29))|(1L<<(30)))  )!=0 )
					{
						// The two answer buttons map to selOdr 0 or 1 by subtracting 15.
						w1=(int)get_sc_key_idx( (long)(app.joyOldOffTrg & ((1L<<(29))|(1L<<(30)))) )-15;
						if(app.selOdr!=w1)
						{
							app.selOdr=(short)w1;
							if(touch_mode==0)
							{
								snd_req_sub(app,23,1);
							}
							else
							{
								kidoku_flg =1;
							}
						}
						else
						{
							kidoku_flg=1;
						}
					}
				}
				else if( ( app.joyOldOffTrg & gameSystem._KEY_DIR_9  )!=0 )
				{
					kidoku_flg =1;
				}

			}


			if( ( (app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || kidoku_flg==1 )
			{
				if( ( (app.joyTrg & gameSystem._KEY_DIR_SELECT)!=0) || kidoku_flg ==1 )
				{
					snd_req_sub(app,24,1);
					if(app.selAsk==1)
					{
						if(app.selOdr==0)
						{
							// Cancel clears the flag. For planting, genCnt stays 1, so control
							// returns to the seed list.
							app.mnuFlg &= (~0x20000000);/* extend reset */
							app.selOpt=0;
						}
						else if(app.selOpt!=4)
						{
							// For skip and unlock, the action runs now, and selAsk 2 waits for one
							// more confirm before closing.
							app.selAsk=2;
							if(app.selOpt==1)
							{
								// wk is recomputed from the current times because the earlier
								// value was a local of a previous call.
								k=ueki_time_get(app,app.selCurPos,0);
								w1=ueki_time_get(app,app.selCurPos,1);
								w2=ueki_time_get(app,app.selCurPos,2);
								wk=k;
								if( (w1!=0) || (w2!=0) )
								{
									wk++;
								}

								app.scr_flg[638]-=(sbyte)( wk );	/* system::game_play_info->dat_sel.heart(638) に、加速器βで促進した回数の合計を含む */
								use_seichouzai(app,app.selCurPos);
							}
							else if(app.selOpt==2)
							{
								// Unlocking clears the lock entry, saves sys_save and then deducts
								// 150.
								app.sys_save[129+app.selCurPos]=0;
				                data_idx_save(app,app.sys_save,0,0,0x100);
								kakin_dat_add(app,-150,1);	/*ガチャ回数には入らないが開封した一度としておく*/
								analytics_send_idx(app,74,1L);
							}
						}
						else{
							// Cumulative thresholds for a roll of 0..99, so j is 0 with 70%, 1
							// with 16%, 2 with 10% and 3 with 4%.
							int[] har_num ={70,86,96,100};
							// Rows are seed tiers: seeds below 30, seed 30, and
							// seeds from 31 up. For example, a tier-0 seed rolling j=3
							// yields 10, or 15 while holding both bonus items.
							short[,] sel_item_num={{3,4,5,10},{2,3,4,8},{1,2,3,6}};
							app.mnuFlg &=(~0x20000000);/* extend reset */
							app.selAsk=0;
							app.selOdr=0;
							app.genCnt=0;
							app.selOpt=0;
							// Takes one seed from its stock at scr_flg[720+seed] and stores the
							// seed number as the plot ID, which puts the ID at 25 or more.
							app.scr_flg[720+(int)(app.have_item_list[app.itemIdx])]--;
							app.scr_hensu[3696+app.selCurPos]=(short)app.have_item_list[app.itemIdx];
							// The harvest item is offset from the seed: seed 25 yields item 33, so
							// seed 27 yields item 35.
							app.scr_hensu[3702+app.selCurPos]=(short)(33+(app.have_item_list[app.itemIdx]-25));
				            i=srnd(app)%100;
				            for(j=0;j<4;j++)
				            {
				                if(i<har_num[j])
				                    break;
				            }
				            // Tier 0 adds 2 for item 358, and tiers 1 and 2 add 2 for item 359;
				            // item 355 adds 3 in every tier.
				            if(app.have_item_list[app.itemIdx]<30)
				            {
								app.scr_hensu[3708+app.selCurPos]=(short)sel_item_num[0,j];
								if(get_have_item_num(app,358,1)>0)	/* 豊作のお札 */
								{
									app.scr_hensu[3708+app.selCurPos]+=2;
								}
								if(get_have_item_num(app,355,1)>0)	/* 超豊作のお札 */
								{
									app.scr_hensu[3708+app.selCurPos]+=3;
								}
				            }
				            else if(app.have_item_list[app.itemIdx]<31)
				            {
								app.scr_hensu[3708+app.selCurPos]=(short)sel_item_num[1,j];
								if(get_have_item_num(app,359,1)>0)
								{
									app.scr_hensu[3708+app.selCurPos]+=2;
								}
								if(get_have_item_num(app,355,1)>0)	/* 超豊作のお札 */
								{
									app.scr_hensu[3708+app.selCurPos]+=3;
								}
				            }
				            else
				            {
								app.scr_hensu[3708+app.selCurPos]=(short)sel_item_num[2,j];
								if(get_have_item_num(app,359,1)>0)	/* 大豊作のお札 */
								{
									app.scr_hensu[3708+app.selCurPos]+=2;
								}
								if(get_have_item_num(app,355,1)>0)	/* 超豊作のお札 */
								{
									app.scr_hensu[3708+app.selCurPos]+=3;
								}
				            }
							if(app.scr_hensu[3708+app.selCurPos]>=10)
							{
								app.scr_hensu[3750]++;     /*  花10株以上作った回数 */
							}
							// Starts the plot timer only after the ID and yield are stored.
							set_ueki_time(app,app.selCurPos);
							app.itemIdx=0;
							app.joy_wait=5;	/*　間違えて植えないようにする　*/
						}
					}
					else if(app.selAsk==2)
					{
							// Closing the result step clears every selection field.
							app.mnuFlg &=(~0x20000000);/* extend reset */
							app.selAsk=0;
							app.selOdr=0;
							app.selOpt=0;
					}
				}
			}
			else if( ( (app.joyCnt & ((1L<<(7))|(1L<<(6))))!=0 ) && app.selAsk==1 )		///* カーソル左右／↑↓ */
			{
                snd_req_sub(app,23,1);
				// Toggles the answer only while the question (selAsk 1) is shown.
				app.selOdr=(short)(((app.selOdr+1))&0x01);
			}
		}
	}
}
