/*
 * Draws one frame of the paid-shop and draw menu for whichever screen the selSys, selGrp and
 * selItm indices point at, reading all of its state from app and the shared gameSystem tables. It
 * first draws the background, then an optional header with ticket and point counters, then one
 * branch per screen: the top menu, the draw help, the paged reward list, the draw animation and
 * its results, the draw start screen, the point purchase views or the review banner. Some branches
 * also read input and change state while drawing: the skip key ends the animation, arrows move the
 * result cursor, and the results object is destroyed once its view closes. Horizontal page
 * scrolling is handled by drawing the current page and one neighbour inside a clip rectangle,
 * after re-initialising the 2D request layer. When the method runs to the end it draws a second
 * shop-background pass over everything else.
 */
using System.Collections.Generic;

public partial class gameSystem
{
	/// <summary>
	/// flg is checked once for bit 12. After that it is reused as a scratch value: an ad flag, a y
	/// offset or an index base.
	/// </summary>
	void kakin_menu_draw( GameLib app, int flg )
	{
		int		idx;
		int i = 0;
		int[]	tbl = new int[] {
				61, 61, 63, 
				60, 293, 293,
				-1, -1,
				71,
			};

		string	msg;
		// Text lines come in pairs for each group. selGrp*2 gives the first line and selGrp*2+1
		// the second, so group 2 uses entries 4 and 5.
		string[]	title = new string[] {
			"魔精石と便利アイテムを",
			"交換できます。",
			"缶チケットや魔精石を使用して、強力な武具や",
			"カード、契約書を練成することができます。",
			"魔精石の購入はこちらから行えます。",
			"魔精石の購入は有料コンテンツです。",
			"魔精石購入後に反映されていない場合は、こちらから情報取得のため",
			"通信を行って下さい。未反映の魔精石があればアプリに反映されます。",
			"Google Playにアクセスします。",
			"",
			"",
			"",
		};

		string[]	title2 = new string[] {
			"缶チケットや魔精石で、強力なカードなどを",
			"入手できます。データセーブ後に、練成画面にうつります。",
			"魔精石をつかった武具練成は、後ほど解放されます。",
		};


		// Labels for the two review-banner buttons, indexed by the loop counter 0 and 1.
		string[]	attnsTable = new string[] {
			"レビューを書く",
			"戻る",

		};

		// Entries 0 and 1 label the two bubble buttons on the draw start screen. Entries 2 and 3
		// label the text buttons used for banners whose category is neither 0 nor 1.
		string[]	attnsTable2 = new string[] {
			"説明",
			"リスト",

			"缶チケット１枚で１回挑戦！",
			"缶チケット１０枚で１０回挑戦！",
		};

		int		j;
		int		k;
		int		rarity;
		int		posMax;
		// posRatio is how many pages the paging loops draw; it becomes 2 while a horizontal drag
		// is in progress. posLoop becomes -1 when the neighbour page lies to the left.
		int		posRatio  = 1;
		int		posLoop   = 1;
		int		llWork1;
		int		colPar;
		int		drawFlg;
		int		x, y;
		int		backx, backy;


		// With bit 12 set, nothing is drawn at all, not even the background.
		if ( ( flg & ( 1 << 12 ) ) != 0 )
		{
			return;
		}


		// 課金ショップ
		if( isKakinShop( app ) ){
			drawKakinShopBack( app, 0);
		}else{
			draw_menu_back( app );
		}

		// The header and the early return below apply only when title_jump is zero.
		if ( app.title_jump == 0 )
		{
			// The header bar appears on the top menu only after sys_save[58] is set. While it is
			// zero, the top menu shows the first-visit message instead.
			if ( app.selSys == 0 && app.sys_save[58] != 0)
			{
				if ( app.kakin_shop_flg == 0 && app.mnuFlg == 0 ||
					 app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0)
				{
					window_draw( app, 0, 0, 960, 78, 1, 0, 100 );
					window_draw( app, 30, 10, 872, 60, 2, 0, 100 );
				}
			}



			// The currency counters are skipped whenever scr_hensu[438] is 9. Otherwise they show
			// in shop state 1 while no draw is running (or during certain group 1 items), and in
			// shop state 0 with no menu open.
			if( app.scr_hensu[438] != 9 &&
				( (app.kakin_shop_flg == 1 && (app.kakin_gatya_flg == 0 || (app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0))) ||
				  (app.kakin_shop_flg == 0 && app.mnuFlg == 0) ) )
			{	// 購入ポイント

				if( (app.selGrp == 1 && app.kakin_gatya_flg != 0 ) ){		
					// ガチャのチケットの数表示

					if(app.menu_pos_add_x == 0 ){
						// The counters are drawn only when the page is not being dragged.
						window_draw( app, 766, 0, 194, 62, 8192, 0, 100 );

						idx = 1;
						// Row 1 of gatya_category_tbl holds each banner's category. Category 2
						// shows a single counter for item 344. Any other category shows the
						// paid-point count and the ticket count.
						if( gatya_category_tbl[idx, app.itemIdxSta] == 2 ){	// キャラ育成ガチャ
							window_draw( app, 690, 0, 270, 78, 16777217, 0,100 );
							window_draw( app, 756, 9, 140, 11, 8, 2, 100 );
							__setColor( app, 16777215);

							draw_ptn( app, 294,761 ,9 );
							draw_kazu_str_sub( app, get_have_item_num( app,344, 0 ), 1, 828, 13, 0, 8, 10);
							drawString_sub( app, "枚", 828+10,13, 8);

						}else{
							window_draw( app, 690, 0, 270, 78, 16777217, 0,100 );
							window_draw( app, 756, 6, 140, 11, 8, 2, 100 );

							window_draw( app, 756, 26, 140, 11, 8, 2, 100 );

							draw_ptn( app, 293, 761, 25);

							__setColor( app, 16777215);
							/* 課金ポイントの枚数表示 */
							draw_kazu_str_sub( app, kakin_dat_get(app), 1, 856+20,30 , 0, 8,10);

							draw_ptn( app, 243, 761, 6);
							/* ゴッドチケットの枚数表示 */

							draw_kazu_str_sub( app, GetTicket(app) >= 0 ? GetTicket(app) : 0, 1, 856,10 , 0, 8,10);
							drawString_sub( app, "枚", 856+10,10, 8);
						}
					}
				}
			}

			// These states need only the background and the header. Returning here also skips the
			// closing pass-1 shop background.
			if ( app.kakin_shop_flg == 0 && app.mnuFlg != 0 ||(
				 app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3  ||
				 (app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0 )) )
			{
				return;
			}
		}


		if ( app.selSys == 0 )
		{
			// First-visit message: three lines spaced ysiz apart. For example, a font_size of 20
			// gives sz = 22 and ysiz = 76, so the lines sit at y 160, 236 and 312.
			if( app.sys_save[58]==0 ){
				__setColor(app, 4797220);
				setShadowColor( app, 0);

				int lx = 480;
				int ly = 160;

				int sz =(font_size+2);
				int ysiz = sz*3 + 10;

				int put_Flg = get_put_flg(1, 0, 0, 0);

				_code_drawString( app,kakinShopMessageTable[0], 0, 65535, lx, ly+ysiz*0, put_Flg, 65535, sz, 65535);
				_code_drawString( app,kakinShopMessageTable[1], 0, 65535, lx, ly+ysiz*1, put_Flg, 65535, sz, 65535);
				_code_drawString( app,kakinShopMessageTable[2], 0, 65535, lx, ly+ysiz*2, put_Flg, 65535, sz, 65535);
				// The OK area uses colour percentage 100 unless sys_save[17] is set, in which case
				// it uses icade_col_par_get(). The area is bound to key 14, which the text below
				// also uses.
				draw_win_cur_area( app, 138, 420, 684, 80, 8192, 3, app.sys_save[17] == 0 ? 100 : icade_col_par_get(), 14 );
				__setColor( app, 16776960);
				setHutiColor( app, 0);
				drawString_sub_key( app, "ＯＫ", 480, 420+28, 5, 14 );
			}
			else
			{
				window_draw( app, 72, 150, 816, 355, 2, 0, 100 );
				window_draw( app, 72, 510, 816, 30, 2, 0, 100 );

				window_draw( app, 132, 180, 701, 310, 2, 0, 100 );

				window_draw( app, 290, 130, 380, 50, 2048, 0, 100 );

				// The top menu draws an outer frame, a status strip and an inner panel, and puts
				// the time and gold readout inside the strip.
				menu_time_gold_draw( app, 136, 518, 0 );

				draw_ptn( app, 92, 354, 138 );
				//課金店みたく ポップ横バージョン
				draw_ptn_sub( app, 242, 310, 134, 30 , 30, 0 );

				// The flag is set only around the second draw of pattern 242, then reset so that
				// no later draw picks it up.
				shared_data.sprite_hanten_flg = 1;		// ピコン
				draw_ptn_sub( app, 242, 616, 134, 30 , 30, 0 );
				shared_data.sprite_hanten_flg = 0;

				// flg is reused here: 0 when isActiveKoukoku is true, otherwise 1. It is passed to
				// the top layout.
				if ( isActiveKoukoku( app) ){
					flg = 0;
				}else{
					flg = 1;
				}

				drawLayoutKakinMenuTop(app,flg);


				__setColor( app, 16777215 );
				setShadowColor( app, 0);

				if( app.selGrp == 2 ){
					// At 15000 points or more, the two description lines are replaced by the
					// holding-limit warning.
					if( kakin_dat_get(app) >= 15000){
						drawString_sub( app, "魔精石の所持制限を超えています。魔精石を", 480, 248-3-3+2, 9 );
						drawString_sub( app, "消費した後、新たに魔精石をご購入下さい。",480, 248+29-3-2+2, 9 );

					}else{
						// The y expressions evaluate to 241 for the first line and 275 for the
						// second.
						drawString_sub( app, title[app.selGrp*2+0], 480, 248-3-3+2-3, 9 );
						// Only group 2 switches colour before its second line (title[5]).
						if( app.selGrp==2 ){
							__setColor(app, 16775047);
						}
						drawString_sub( app, title[app.selGrp*2+1],480, 248+29-3-2+2+1,  9 );
					}

				}else{
					drawString_sub( app, title[app.selGrp*2+0], 480, 248-3-3+2-3, 9 );
					if( app.selGrp==2 ){
						__setColor(app, 16775047);
					}
					drawString_sub( app, title[app.selGrp*2+1],480, 248+29-3-2+2+1,  9 );
				}
			}
		}
		else if ( app.selSys == 1 ) //*** ガチャ画面
		{
			// In group 0, every item index leaves this frame empty apart from the background and
			// header.
			if ( app.selGrp == 0)	//***** 補てん品交換
			{
				if ( app.selItm == 0 ) // アイテム交換
				{
				}
				else if ( app.selItm == 1 || app.selItm == 2 || app.selItm == 3 || app.selItm == 4 || app.selItm == 5 || app.selItm == 6) // 魔精石、課金ポイント
				{
				}
			}

			else if ( app.selGrp == 1)	//***** ガチャ
			{
				if( app.selItm == 8){					// 育成ガチャ
				}else
				{
						// rarity is used here as row index 1 of gatya_category_tbl, not as a
						// rarity value. It is reassigned to other uses further down.
						rarity = 1;
						if ( app.selItm == 3 )	//***** 説明
						{
							__setColor( app, 0 );
							setShadowColor( app, 16777215);


							// Categories other than 1 use the weapon help text and a taller
							// window. Category 1 uses the armour and accessory help text.
							if(  gatya_category_tbl[rarity, app.itemIdxSta] != 1 )
							{	// 武器ガチャ
							int 	yyy;
								yyy = gatya_help.Length;

								window_draw( app, 104, 150-36, 762, 510, 2048, 0, 100 );
								setShadowColor( app, 4797220);

								// While the event flag is set, the last 4 help lines are dropped
								// and the first-service notice is drawn near the bottom instead.
								if( app.gatya_event_flg != 0  ){
									yyy -= 4;
								}

								// Help lines are centred at x 480, starting at y 76 and 16 px
								// apart.
								for ( i = 0; i < yyy ; i++ )	//*** 内容表示
								{
									drawString_sub( app, gatya_help[i], 480, 76+i*16, 1 );
								}

								if( app.gatya_event_flg != 0 ){		// 初回サービスのお知らせ
									__setColor( app, 16711680);
									drawString_sub( app, "初回サービスの練成ではレアのアイテムしか当たりません。", 480, 511-3+3, 9 );
								}
							}
							else
							{	// 防具・アクセガチャ
							int 	yyy;
								yyy = gatya_ace_help.Length;
								window_draw( app, 104, 150-36, 762, 370-36, 2048, 0, 100 );

								if( app.gatya_event_flg != 0  ){
									yyy -= 4;
								}

								for ( i = 0; i < yyy; i++ )	//*** 内容表示
								{
									drawString_sub( app, gatya_ace_help[i], 480, 76+i*16, 1 );
								}
								if( app.gatya_event_flg != 0 ){		// 初回サービスのお知らせ
									__setColor( app, 16711680);
									drawString_sub( app, "初回サービスの練成ではレアのアイテムしか当たりません。",480, 355+36, 9 );
								}

							}
							setShadowColor( app, 0);
						}
						else if ( app.selItm == 4 ) 	//***** リスト
						{
						// dx, dy and dc hold white, black and yellow. They restore the text
						// colours after the clipped list has been drawn.
						int			dx = 0xFFFFFF;
						int			dy = 0;
						int			dc = 0xFFFF00;
						int			drag_inertia_speed;

							// 960/30 = 32 px per step. Times 30, this gives 960, one full page
							// width, which is passed to page_window_draw.
							drag_inertia_speed = ( 960 / 30 );  // リストの 1 度に移動するｘ軸の移動量

							window_draw( app, 0, 0, 960, 78, 1, 0, 100 );
							window_draw( app, 30, 10, 872, 60, 2, 0, 100 );

							window_draw( app, 6, 86, 920, 460, 2048, 0, 100 );


							// posMax starts as the page count for the page indicator. It is
							// overwritten inside the loop below.
							posMax = app.mnuMax;
							// ドラッグ範囲の設定
							drag_area_set(
								0,						// ドラッグ無効フラグ
								-screen_ofx,			// ドラッグ範囲の左端位置
								-screen_ofy,			// ドラッグ範囲の上端位置
								screen_width,			// ドラッグ範囲の幅
								screen_height,			// ドラッグ範囲の高さ
								0, 				// フリック時間の最小値
								0,				// フリック移動量の最小値
								0,				// 移動量を計算する際の、移動時間最小値
								0,				// 移動量を計算する際の、移動距離最小値
								0,
							    0,
							    0,
							    0
							);

							// A non-negative menu_flick_jump_idx means a jump target page is set.
							// It is then drawn with a scroll offset of 0.
							if(app.menu_flick_jump_idx >= 0){
								page_window_draw( app, 480, 96, 905, 440, posMax, app.menu_flick_jump_idx, 0, drag_inertia_speed*30);		// 画面の再描画
							}else{
								page_window_draw( app, 480, 96, 905, 440, posMax, app.itemIdxSta, app.menu_pos_add_x, drag_inertia_speed*30);		// 画面の再描画
							}


							backx = x = 0;
							backy = y = 0;
							// During a drag, queued draws are flushed and the 2D request is
							// re-initialised at the screen offset. backx and backy are then
							// shifted by the same offset so the page coordinates still line up on
							// screen.
							if(app.menu_pos_add_x != 0 ){		// 画面移動量が入った場合は、左右２ページ描画
								req_flush( 1 );
								// 画面設定　キープじゃなければいけない
								// ここを入れないと最初のタイトル演出時に崩れる
								g2d_req_init( layer_zoom[cam_layer], (float)(backx+screen_ofx), (float)(backy-screen_ofy), (float)960, (float)640, 960/2, 640/2);
								backx -= screen_ofx;
								backy -= screen_ofy;
								posRatio = 2;
							}


							// Every push here is matched by the setClipPop after the page loop.
							setClipPush();

							setClip( backx+6+8, backy+86, 905,460);	// 幅の修正

							__setColor( app, 16777215 );
							setShadowColor( app, 0);


							llWork1 = app.itemIdxSta;
							// Example: with menu_pos_add_x at 100, k = 0 draws page itemIdxSta at
							// x 100. For k = 1, posLoop is -1, so the page is itemIdxSta-1 at x
							// 100-960, to the left. A negative offset keeps posLoop at 1 and draws
							// the next page at +960.
							for( k = 0; k < posRatio; k++ )
							{
								x = backx+app.menu_pos_add_x;
								if( k!=0 && app.menu_pos_add_x>0  ){
									posLoop = -1;
								}

								// 左右ページを１１桁の一覧と５列の一覧を
								if( app.menu_flick_jump_idx >= 0 && k > 0 ){
									llWork1 = app.menu_flick_jump_idx;
								}else{
									// For k = 0 this adds nothing. For k = 1 it moves by posLoop,
									// unless a jump target page was set.
									llWork1 += k*posLoop;
								}
								x += (960)*(k*posLoop);

								y = backy+86+8;


								// This list branch picks the category with selEqu, not itemIdxSta.
								if(  gatya_category_tbl[rarity, app.selEqu] != 1 )	// 装備リスト
								{	// 武器
									// Pages below gatya_item_page list the items per rarity. The
									// page equal to it lists the added effects. Any later page
									// shows the stat and rate tables.
									if(  llWork1 < gatya_item_page )	// 1ページで入らずだと練成関連なしでも2ページに
									{


									setFont(0, 10 );

									__setColor( app, 4797220);
									drawString_sub( app,"出現する武具" , x+480, y+4, 1 );

									// posMax is reused as the first rarity entry of this page:
									// page p starts at p*gatya_item_draw_cnt.
									posMax = (int)((llWork1) * gatya_item_draw_cnt);
									// drawFlg counts cells in a 4-column grid: row is drawFlg/4
									// and column is drawFlg%4. Example: a header takes cells 0–3
									// (drawFlg becomes 4), 5 names bring it to 9, rounding gives
									// 12, and +4 leaves a blank row, so the next header is at row
									// 4.
									drawFlg = 0;
									for ( i = 0; i < gatya_item_draw_cnt; i++ )	//*** 内容表示
									{
										idx = posMax+i ;
										// For this screen, shop_price_list[idx] holds the number
										// of items shown for rarity idx. The items themselves are
										// read from have_item_list with a stride of 6.
										if( app.shop_price_list[idx] > 0 ){
											setFont(0, 10 );

											msg = gatya_rare_str_tbl[idx];
											// Category 0 takes the name from the next entry,
											// idx+1.
											if( gatya_category_tbl[rarity, app.selEqu] == 0 ){
												msg = gatya_rare_str_tbl[idx+1];	// アクセサリなので　フルスター無しの名前を表示
											}
											// 罫線を表示
											draw_ptn( app, 513, x+6+170, y+36+(int)(drawFlg/4)*16 );
											draw_ptn( app, 513, x+6+170, y+36+24+(int)(drawFlg/4)*16 );

											drawString_sub( app, msg+"出現確率【" +get_str_large_num(app, gatya_rare_tbl[0][app.selOpt][idx],1)+"％】", x+480, y+60+(int)(drawFlg/4)*16 , 1 );
											drawFlg += 4;

											setFont(0, 4);
											for( j = 0; j < app.shop_price_list[idx]; j++ )
											{
												drawString_sub( app, item_nam_tbl[(int)app.have_item_list[idx*6+j]], x+6+40+drawFlg%4*210, y+74+(int)(drawFlg/4)*16, 0 );
												// When the check is non-zero, pattern 20 is drawn 6
												// px to the left of the item name as a marker.
												if( tex_fbx_chg_soubi_chk( app.have_item_list[idx*6+j]) != 0 ){
													draw_ptn_sub2(  app, 20, x+6+40+drawFlg%4*210-6, y+74+(int)(drawFlg/4)*16+1,70,70, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
												}
												drawFlg++;
											}
											drawFlg = ( drawFlg + 3 )/4*4;
											drawFlg += 4;
										}
									}
									setFont(0, 6);

									}else if( llWork1 == gatya_item_page ){	// スキル効果内容 2ページ目
										setFont(0, 10 );

										__setColor( app, 4797220);
										drawString_sub( app,"付与される効果" , x+480, y+4, 1 );

										// Effects use a 3-column grid with 19 px rows. posMax
										// keeps the header cell of each block so that its names,
										// at 9 px per row of three (j/3*9), stay under that
										// header.
										drawFlg = 0;
										for ( i = 0; i < gatya_op_tbl[app.selOpt].Length; i++ )	//*** 内容表示
										{
											setFont(0, 10 );
											draw_ptn( app, 513, x+6+170, y+60-24+(int)(drawFlg/3)*19 );
											draw_ptn( app, 513, x+6+170, y+60-24+24+(int)(drawFlg/3)*19 );

											drawString_sub( app, "付与確率【"  +get_str_large_num(app, gatya_rare_tbl[1][app.selOpt][i],1)+"％】", x+480, y+60+(int)(drawFlg/3)*19 , 1 );

											posMax = drawFlg;
											drawFlg += 3;

											setFont(0, 4);
											for( j = 0; j < gatya_op_tbl[app.selOpt][i].Length; j++ )
											{
											string	str;
												// The values in gatya_op_tbl are 1-based, so 1 is
												// subtracted to index add_para_name.
												str = add_para_name[gatya_op_tbl[app.selOpt][i][j]-1];

												drawString_sub( app, str, x+536-6-200+drawFlg%3*200, y+60-24+22+(int)(posMax/3)*19+(int)(j/3)*9, 1 );												drawFlg++;
											}
											drawFlg = ( drawFlg + 2 ) / 3 * 3;

										}
										setFont(0, 6);
									}
									else
									{
										// Last page: four rule lines and four captions at fixed
										// positions, followed by two two-column tables.
										setFont(0, 10 );

										// 罫線
										__setColor( app, 4797220);
										draw_ptn( app, 513, x+6+170, y+66 );
										draw_ptn( app, 513, x+6+170, y+66+24 );
										draw_ptn( app, 513, x+6+170, y+240 );
										draw_ptn( app, 513, x+6+170, y+240+24 );

										drawString_sub( app,"付与される強さ", x+400-6, y+76, 1 );
										drawString_sub( app,"付与されるレア度", x+400-6+260, y+76, 1 );
										drawString_sub( app,"付与される効果の数値", x+400-6, y+76+174, 1 );
										drawString_sub( app,"付与確率", x+400-6+260, y+76+174, 1 );
										drawFlg = 0;
										// drawFlg is reused as a name offset. Category 0 shifts
										// the rarity names by one, as in the list above.
										if( gatya_category_tbl[rarity, app.selEqu] == 0 ){
											drawFlg = 1;
										}

										setFont(0, 4);
										for ( i = 0; i < gatya_atk_tbl[app.selOpt].Length; i++ )	//*** 内容表示
										{
											drawString_sub( app, gatya_rare_str_tbl[i+drawFlg], x+400-6+260, y+66+24+8+i*16, 1 );
											drawString_sub( app, "＋"+get_str_large_num(app,gatya_atk_tbl[app.selOpt][i],1), x+400-6, y+66+24+8+i*16, 1 );
										}
										for ( i = 0; i < gatya_rare_tbl[2][app.selOpt].Length; i++ )	//*** 内容表示
										{
											drawString_sub( app, get_str_large_num(app,gatya_rare_tbl[2][app.selOpt][i],1)+"％", x+400-6+260, y+250+24+8+i*16, 1 );
											drawString_sub( app, ""+get_str_large_num(app,gatya_op_lv_tbl[app.selOpt][i],1), x+400-6, y+250+24+8+i*16, 1 );
										}


										setFont(0, 6);
									}

								}
								else
								{	// アクセ
									// itemOfs is the running count of accessory entries already
									// listed, so each rarity reads the next run of have_item_list,
									// with a stride of 7.
									int		itemOfs = 0;
									flg = 0;
									drawFlg = 0;

									// 4個表示
									setFont(0, 10 );

									__setColor( app, 4797220);
									drawString_sub( app,"出現するアクセサリ" , x+480, y+4, 1 );

									for ( i = 0; i < 4 ; i++ )	//*** 内容表示
									{
										if( app.shop_price_list[flg+i] > 0 ){

											setFont(0, 10 );

											// Accessory rarity names start at selOpt and step by
											// i.
											msg = gatya_rare_str_tbl[app.selOpt+i];
											// 罫線を表示
											draw_ptn( app, 513, x+6+170, y+36+(int)(drawFlg/4)*16 );
											draw_ptn( app, 513, x+6+170, y+36+24+(int)(drawFlg/4)*16 );

											drawString_sub( app, msg+"の出現確率【" +get_str_large_num(app, gatya_rare_tbl[3][app.selOpt][i],1)+"％】", x+480, y+60+(int)(drawFlg/4)*16 , 1 );
											posMax = drawFlg;
											drawFlg += 4;

											setFont(0, 4);
											for( j = 0; j < app.shop_price_list[flg+i]; j++ )
											{
												drawString_sub( app, item_nam_tbl[(int)app.have_item_list[itemOfs*7+(j*7)]], x+6+16+drawFlg%4*220, y+60+22+(int)(posMax/4)*16+j/4*9, 0 );
												if( tex_fbx_chg_soubi_chk( app.have_item_list[itemOfs*7+(j*7)]) != 0 ){
													draw_ptn_sub2(  app, 34, x+6+16+drawFlg%4*220-6, y+60+22+(int)(posMax/4)*16+j/4*9+1, 70,70, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
												}
												drawFlg++;
											}
											// After the inner loop, j equals this rarity's count.
											// Since the index was (itemOfs+j)*7, the entries of
											// the next rarity follow on from here.
											itemOfs += j;

											drawFlg = ( drawFlg + 3 )/4*4;

										}
									}

									setFont(0, 6);

								}
							}

							// Undoes the drag set-up from above: flushes the page draws and
							// re-initialises the 2D request with no offset.
							if( app.menu_pos_add_x != 0 ){		// 画面スクロール終了
								req_flush( 1 );
								g2d_req_init( layer_zoom[cam_layer]);
							}

							setClipPop();

							__setColor( app, dx );
							setShadowColor( app, dy);

							// This footnote is drawn centred. The marker pattern is placed at 480
							// - width/2 - 5, which puts it in the leading space of the string.
							string	address = "\u3000付きのものは、装備時に戦闘中のキャラの見た目が変わります。";
							if(  gatya_category_tbl[rarity, app.selEqu] != 1 )
							{
								__setColor( app, dx );
								// The white line and the yellow line that follows are drawn at the
								// same position. The yellow words fill the full-width spaces left
								// blank in the white line, giving a single line in two colours.
								drawString_sub( app, "「\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000」は「\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000」になります。", 480, 248-3-3+2, 9 );
								__setColor( app, dc);
								setShadowColor( app, 0);
								drawString_sub( app, "\u3000気絶・スタン確率アップ・ＨＰ自動回復\u3000\u3000\u3000効果数値が４分の１\u3000\u3000\u3000\u3000\u3000\u3000\u3000", 480, 248-3-3+2, 9 );

								if( gatya_category_tbl[rarity, app.selEqu] == 0 )
								{
									__setColor( app, dx );
									setShadowColor( app, dy);
									drawString_sub( app, address, 480, 248+29-3-2+2+1, 9 );
									draw_ptn_sub2(  app, 34, 480-get_str_width( address ) / 2-5, 248+31-3-2+2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
								}

								// Page arrows appear only for categories other than 1.
								menu_allow_draw( app, 10, 892, 288);
							}
							else
							{

								// アクセサリ

								__setColor( app, dx );

								drawString_sub( app, address, 480, 248-3-3+2, 9 );
								draw_ptn_sub2(  app, 34, 480-get_str_width( address ) / 2-5, 250+0-3-3+2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );

							}

							setShadowColor( app, 0 );


						}
						else if ( app.selItm == 5 || app.selItm == 6 ) // ガチャスタート
						{
							setHutiColor( app, 0 );

							// selItm 6: the screen is dimmed with a half-alpha black fill, a
							// full-inventory message is shown (its wording depends on
							// kakin_gatya_flg), and any draw object is destroyed and cleared.
							if( app.selItm == 6)	//***** 生産所数が足りない時
							{
								fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1);
								if( app.kakin_gatya_flg == 1 ){
									dialog_style_msg_draw(app, "武器がいっぱいなのでチケット練成を終了します。" , 14 );
								}
								else{
									dialog_style_msg_draw(app, "武器がいっぱいなので武具練成を終了します。" , 14 );
								}

								if( GatyaObject != null )
								{
									GatyaObject.Destroy();
									GatyaObject = null;
								}
							}
							else
							{
								// genCnt 0: the draw animation is running. j and rarity are reused
								// as window and text flags, with the highlight bits added when
								// sys_save[17] is set.
								if( app.genCnt == 0) //***** 生産中
								{

									window_draw( app, 415, 413, 130, 60, 2048, 0, 100 );
									__setColor( app, 4797220);
									drawString_sub( app, "練成中････", 480, 430, 1 );

									rarity = 1;
									j = 0x80;

									setShadowColor( app, 0 );
									if( app.sys_save[17] != 0 )
									{
										__setColor( app, 16776960);
										j |= 0x4000;
										rarity |= 4;
									}
									draw_win_cur_area( app, 750, 460, 200, 70, j, 3, 100, 4 );

									drawString_sub_key( app, "スキップ", 850, 460+22, rarity, 4 );

									if( GatyaObject != null )
									{
										// The skip input is read here: either trigger bits 0x500
										// or a release of _KEY_DIR_4. Skipping sets genCnt to 1,
										// resets the camera shake and ends the animation.
										if( ( app.joyTrg & 0x500 ) != 0 ||
											( app.joyOldOffTrg & _KEY_DIR_4 ) != 0
										)
										{
											app.genCnt = 1;
											cam_shake_set_id = -1;
											cam_shake_flg = false;
											cam_shake_time = 0;

											GatyaObject.EndAnimation();
										}
										// An animation that has finished on its own moves to the
										// results view in the same way.
										if( GatyaObject.endAnimation )
										{
											app.genCnt = 1;
										}
									}
								}

								// 練成終了
								else if( app.genCnt == 1) 			//***** 生産終了直後で生産内容表示中
								{
									string	wtxt = string.Empty;
									fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1);
									// 枠表示
									window_draw( app, 8, 205, 944, 220, 2048, 0, 100 );

									// Without a draw object, a single result is shown from
									// app.gatya_rare. j adds 1 to the rarity index when
									// kakin_gatya_flg is not 1.
									if( GatyaObject == null)
									{
										j = 0;
										if( app.kakin_gatya_flg != 1 )
										{
											j = 1;
										}

										__setColor( app, 16776960 );
										drawString_sub( app, "【" + gatya_rare_str_tbl[app.gatya_rare+j]+"】", 480, 227, 5 );

										draw_ptn( app, 590+app.gatya_rare+j, 440, 281);
										// Rarities below 2 move the small icon 7 px to the right.
										drawFlg = (app.gatya_rare+j>=2 ? 0 : 7);
										draw_ptn_sub2(  app, 454+app.gatya_rare+j, 86+drawFlg, 359, 70,70, 0, 100, 100, 0, 0, 0, 0, 0, 0 );

										// 枠表示
										window_draw( app, 0, 0, 960, 78, 1, 0, 100 );
										window_draw( app, 30, 10, 872, 60, 2, 0, 100 );

										__setColor( app, 4797220 );

										// In mode 0 a single item is described. A generate_data[0]
										// of 180 or more is used directly as the item index. Below
										// that, the index comes from the weapon data.
										if( app.kakin_gatya_mode == 0)
										{
											flg = 0;
											if( app.generate_data[0] >= 180 )
											{
												flg = 6;
											}

											// ショップ画面でアイテム名表示に合わせた
											rarity = _code_drawString2( app,app.code_put_work_str[0], 480, 279+flg,  0, 1 ,0 );

											// ソウルジェムだけ絵が違うため回避
											draw_ptn_sub( app, 225, 912, 367+ (int)(( app.sysTim/4)%5),80, 80, 0 );


											if( app.generate_data[0] >= 180 )
											{
												idx = app.generate_data[0];
											}
											else
											{
												// Bits 8–15 of scr_hensu[1800+60+selUse] select the
												// weapon's option set, and the low byte plus 100
												// gives the item index. For example, 0x0305 gives
												// option set 3 and item 105.
												i = get_wep_slot_num(app, (short)((app.scr_hensu[1800+60+app.selUse]>>8)&0xFF) );
												if( i > 0 )
												{
													wep_option_draw(app, 400 - ( i-1 ) * 60, 330, (short)((app.scr_hensu[1800+60+app.selUse]>>8)&0xFF), 3, 100);
												}

												idx = (short)(app.scr_hensu[1800+60+app.selUse]&0xFF) + 100;
											}

											__setColor( app, 16777215 );


											for( j = 0; j < 2; j++ )
											{
												// Each item has two description lines, at idx<<1 and
												// (idx<<1)+1; item 105 uses entries 210 and 211.
												drawString_sub( app, get_quest_setumei_chg(app,item_setumei_tbl[( idx << 1 ) + j]) , 480, 66+26+j*12, 9 );
											}


											draw_ptn_sub2(  app, get_item_icon(idx), 480-rarity/2-14, 279+flg-2, 26,26, 0, 100, 100, 0, 0, 0, 0, 0, 0);
										}else{
											// Lines start at 311 - (n-1)*6 + 10 and step down by
											// 18. With n = 3 they are at y 309, 327 and 345.
											for( i = 0; i < app.generate_data[0]; i++ )	//***** 生産表示
											{
												wtxt = app.code_put_work_str[i]+"を手に入れました！";
												drawString_sub( app,wtxt, 480, 311-(app.generate_data[0]-1)*6 + i*18+10, 1 );
											}
											// ソウルジェムだけ絵が違うため回避
											draw_ptn_sub( app, 225, 912, 367+ (int)(( app.sysTim/4)%5),80, 80, 0 );
											draw_ptn_sub2(  app, get_item_icon(app.renzoku_wep_idx_save[0]), 480-get_str_width( wtxt )/2-14, 311-(app.generate_data[0]-1)*6 + 10-2, 26,26, 0, 100, 100, 0, 0, 0, 0, 0, 0);


											__setColor( app, 16777215 );
											for( j = 0; j < 2; j++ )
											{
												drawString_sub( app, get_quest_setumei_chg(app,item_setumei_tbl[( app.renzoku_wep_idx_save[0] << 1 ) + j]), 480, 66+26+j*12, 9 );
											}
										}

										// Key 14 covers the whole screen, so a tap anywhere counts
										// as that key.
										sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
									}
									else
									{
										// Multiple results are laid out in two rows. posYYY is the
										// size of the first row, rounded up; 11 results give 6.
										List<Gatya.Item>	gList = GatyaObject.GetList();
										int 				posYYY = gList.Count/2 + ( ( gList.Count%2 ) );

										// Direct-select keys in 0x3FF8000 map to result indices
										// via get_sc_key_idx minus 1.
										if( ( app.joyTrg & 0x3FF8000 ) != 0 )
										{
											GatyaObject.select = get_sc_key_idx(app.joyTrg & 0x3FF8000) - 1;
										}
										if( ( app.joyTrg & 0x80 ) != 0 )
										{
											GatyaObject.select -= 1;
										}
										else if( ( app.joyTrg & 0x40 ) != 0 )
										{
											GatyaObject.select += 1;
										}
										else if( ( app.joyTrg & 0x01 ) != 0 &&GatyaObject.select >= posYYY)
										{
											GatyaObject.select -= posYYY;
										}
										else if( ( app.joyTrg & 0x08 ) != 0 &&GatyaObject.select <  posYYY)
										{
											GatyaObject.select += posYYY;
										}

										int		ofs = 0;
										int		ro= 35;
										int		posY = 78;
										int		sel = GatyaObject.select;
										for( i=0; i<gList.Count; i++ )
										{
											if( gList[i].Rarity >= 2 ){
												ofs = 0;
											}else{
												ofs = 7;
											}

											int		pox = GatyaObject.GetResultPosX(i,480);
											int		poy = GatyaObject.GetResultPosY(i,320);

											// The selected result bobs by (sysTim/4)%4 px and uses
											// the cursor colour. Only results that are not
											// selected get a touch area.
											if( sel == i)
											{
												draw_ptn_sub2(  app, 590+gList[i].Rarity, pox, poy+( (int)( app.sysTim/4)%4 ), 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0 );
												draw_ptn_sub2(  app, 454+gList[i].Rarity, pox+ro+ofs, poy+posY+( (int)( app.sysTim/4)%4 ),70,70, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0 );
											}
											else
											{
												draw_ptn(		app, 590+gList[i].Rarity,pox, poy );
												draw_ptn_sub2(  app, 454+gList[i].Rarity, pox+ro+ofs, poy+posY,70,70, 0, 100, 100, 0, 0, 0, 0, 0, 0 );

												sys_key_req( KEY_DIR_1+i, pox+6, poy+6, 84, 84, 1, 2 );
											}
										}

										draw_ptn(		app,590+gList[sel].Rarity, 440, 281);
										ofs = (gList[sel].Rarity>=2 ? 0 : 7);
										draw_ptn_sub2(  app, 454+gList[sel].Rarity, 440+ro+ofs, 281+posY,70,70, 0, 100, 100, 0, 0, 0, 0, 0, 0 );



										// The selected item's text is copied into
										// code_put_work_str[0], which the name drawing below
										// reads.
										app.code_put_work_str[0] = gList[sel].text;

										__setColor( app, 16776960 );

										drawString_sub( app, "【" + gatya_rare_str_tbl[gList[sel].Rarity]+"】", 480, 227, 5 );
										window_draw( app, 0, 0, 960, 78, 1, 0, 100 );
										window_draw( app, 30, 10, 872, 60, 2, 0, 100 );

										if( app.kakin_gatya_mode == 0)
										{
											flg = 0;
											if( gList[sel].ItemID >= 180 )
											{
												flg = 6;
											}

											rarity = _code_drawString2( app,app.code_put_work_str[0], 480, 259+flg,  0, 1 ,0);

											if( gList[sel].ItemID >= 180 )
											{
												idx = gList[sel].ItemID;
											}
											else
											{
												// Same weapon decode as above, but indexed by the
												// selected result's ItemID instead of selUse.
												i = get_wep_slot_num(app, (short)((app.scr_hensu[1800+60+gList[sel].ItemID]>>8)&0xFF) );
												if( i > 0 )
												{
													wep_option_draw(app, 400 - ( i-1 ) * 60, 330, (short)((app.scr_hensu[1800+60+gList[sel].ItemID]>>8)&0xFF), 3, 100);
												}

												idx = (short)(app.scr_hensu[1800+60+gList[sel].ItemID]&0xFF) + 100;
											}

											__setColor( app, 16777215 );

											for( j = 0; j < 2; j++ )
											{
												drawString_sub( app, get_quest_setumei_chg(app,item_setumei_tbl[( idx << 1 ) + j]), 480, 66+26+j*12, 9 );
											}

											draw_ptn_sub2(  app, get_item_icon(idx), 480-rarity/2-14, 259+flg-2, 26,26, 0, 100, 100, 0, 0, 0, 0, 0, 0);
										}else{
											__setColor( app, 4797220);
											wtxt = gList[sel].text+"を手に入れました！";

											drawString_sub( app,wtxt, 480, 311-(app.generate_data[0]-1)*6, 1 );
											draw_ptn_sub2(  app, get_item_icon( gList[sel].ItemID), 480-get_str_width( wtxt )/2-14, 311-(app.generate_data[0]-1)*6  -2, 26,26, 0, 100, 100, 0, 0, 0, 0, 0, 0);

											__setColor( app, 16777215);

											for( j = 0; j < 2; j++ )
											{
												drawString_sub( app, get_quest_setumei_chg(app,item_setumei_tbl[( gList[sel].ItemID << 1 ) + j]), 480, 66+26+j*12, 9 );
											}
										}
									}

								}

								else if( app.dialogFlg == 0 )	//***** 結果ダイアログ表示
								{
									// Any other genCnt with no dialog open closes the results. The
									// draw object is released first.
									if( GatyaObject!=null )
									{
										GatyaObject.Destroy();
										GatyaObject = null;
									}

									// When ticket_zero is set, the method goes back to item 0
									// rather than asking whether to draw again.
									if( ticket_zero)
									{
										app.selItm = 0;
									}


									else
									{
										fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1);

										sel_window_draw( app, 5, 220, menu_sel_str_tbl[20], menu_sel_ans_str_tbl[20], 2, app.selPos, 20, 0 );

										__setColor( app, 4797220);
										drawString_sub( app, "続けて、挑戦しますか？", 480, 242, 1 );

										__setColor( app, 16775047);
										// The cost line is chosen in this order: ticket draw
										// (10-pack or single), then a single draw with tickets in
										// hand, then mode 0 prices, then the prices for other
										// modes.
										if( app.kakin_gatya_flg == 1 )
										{
											if( app.gatya_renzoku_flg != 0 )	// ある場合はセット
											{
												drawString_sub( app, "缶チケット"+get_str_large_num(app,gatya_10_price_tbl[0],1)+"枚消費", 480, 242+32, 5 );

											}
											else
											{
												drawString_sub( app, "缶チケット１枚消費", 480, 242+32, 5 );
											}

										}
										else if( GetTicket(app) > 0 && app.gatya_renzoku_flg == 0 )
										{
											drawString_sub( app, "チケット１枚消費", 480, 242+32, 5);
										}
										else if( app.kakin_gatya_mode == 0)
										{
											if( app.gatya_renzoku_flg == 0 )	// 連続ガチャじゃないのなら
											{

												drawString_sub( app, "魔精石"+ get_str_large_num(app,gatya_price_tbl[app.selOpt],1)+"個消費", 480, 242+32, 5 );
											}
											else
											{
												drawString_sub( app, "魔精石"+get_str_large_num(app,gatya_10_price_tbl[1],1)+"個消費", 480, 242+32, 5 );
											}
										}
										else
										{
											if( app.gatya_renzoku_flg == 0 )	// 連続ガチャじゃないのなら
											{
												drawString_sub( app, "魔精石"+ get_str_large_num(app,gatya_price_tbl[3],1)+"個消費", 480, 242+32, 5 );
											}
											else
											{
												drawString_sub( app, "魔精石"+get_str_large_num(app,gatya_10_price_tbl[2],1)+"個消費", 480, 242+32, 5 );

											}
										}

									}
								}

								// Draws the requests queued during the selItm 5 and 6 views.
								draw_2d_req_draw( app );
							}
						}
						else // 通常
						{
							/**** 補てん品交換画面 ****/
							posMax = 3;
							rarity = 1;


							// Resetting backx and backy to 0 here keeps the list screen's drag
							// shift out of the start screen.
							x = backx = 0;	// リスト画面切り替え対応
							y = backy = 0;

							if( app.menu_pos_add_x == 0 ){
								window_draw( app, 0, 0, 270, 78, 0x800001, 0, 100 );
							}
							window_draw( app, 90, 80, 780, 536, 8192, 0, 100 );
							if( app.menu_pos_add_x == 0 ){	// 吹き出しメッセージ
								// Two bubble buttons. While the event flag is set, only the first
								// is drawn, moved 90 px to the right. llWork1 is reused as the
								// colour percentage.
								for( i=0; i<2; i++ )
								{
									flg = 0;
									if( app.gatya_event_flg != 0 ){
										if( i != 0 ){
										break;
										}
										flg = 90;
									}

									llWork1 = 100;
									if( app.selBtl == i  && app.selCurSubPos == 3)
									{
										if( app.sys_save[17] != 0 )
										{
											llWork1 = icade_col_par_get();
										}
									}
									idx = 0;
									// Buttons are bound to keys 2 and 3 only when item 0 is active
									// and no dialog is open.
									if( app.selItm == 0 && app.dialogFlg == 0 )
									{
										idx = 2+i;
									}
									menu_button_draw( app, 10+i*108+flg, 562, 0, 0, ( app.selBtl == i && app.selCurSubPos == 3 ) ? 1 : 0, llWork1, idx, 0, attnsTable2[i], 1, 0xFFFFFF );
								}
							}



							// ドラッグ範囲の設定
							drag_area_set(
								0,						// ドラッグ無効フラグ
								-screen_ofx,			// ドラッグ範囲の左端位置
								-screen_ofy,			// ドラッグ範囲の上端位置
								screen_width,			// ドラッグ範囲の幅
								screen_height,			// ドラッグ範囲の高さ
								0, 				// フリック時間の最小値
								0,				// フリック移動量の最小値
								0,				// 移動量を計算する際の、移動時間最小値
								0,				// 移動量を計算する際の、移動距離最小値
								0,
							    0,
							    0,
							    0
							);

							// Unlike the list screen, only the y offset is applied here; x stays
							// at 0.
							if(app.menu_pos_add_x != 0 ){		// 画面移動量が入った場合は、左右２ページ描画
								req_flush( 1 );
								// 画面設定　キープじゃなければいけない
								// ここを入れないと最初のタイトル演出時に崩れる
								g2d_req_init( layer_zoom[cam_layer], (float)(0), (float)(backy-screen_ofy), (float)960, (float)640, 960/2, 640/2);
								backy -= screen_ofy;
								posRatio = 2;
							}


							setClipPush();

							setClip( backx+(90+4), backy+80, 772,536);

							__setColor( app, 16777215 );
							setShadowColor( app, 0);

							llWork1 = app.itemIdxSta;					// 左右ページ切り替え対応
							for( k = 0; k < posRatio; k++ )
							{
								x = backx+app.menu_pos_add_x;
								if( k!=0 && app.menu_pos_add_x>0  ){
									posLoop = -1;
								}

								// 左右ページを１１桁の一覧と５列の一覧を
								if( app.menu_flick_jump_idx >= 0 && k > 0 ){
									llWork1 = app.menu_flick_jump_idx;
								}else{
									llWork1 += k*posLoop;
								}
								x += (960)*(k*posLoop);
								y = backy;

								// The banner is drawn twice: first as a shadow 3 px down and right
								// with colour 0, then normally. Its pattern is 629 plus the
								// category.
								draw_ptn_sub2(  app, 629 + gatya_category_tbl[rarity,  llWork1 ],  x+170+2+3,y+84+3, 100, 100, 0, 100, 0, 0, 0, 0, 0, 0, 0 );
								draw_ptn(  app, 629 + gatya_category_tbl[rarity,  llWork1 ],  x+170+2,y+84 );


								if( gatya_category_tbl[rarity, llWork1] == 0 )
								{
									for( i=0; i<2; i++ )
									{
										colPar = 100;
										if( app.selCurSubPos == i   )
										{
											if( app.sys_save[17] != 0 )
											{
												colPar = icade_col_par_get();
											}
										}

										// While the event flag is set, the second button is drawn
										// at colour 144 and the first uses pattern 634.
										if( i == 1 && app.gatya_event_flg != 0 ){
											colPar = 144;
										}

										idx = 632 + i;
										if( i == 0 && app.gatya_event_flg != 0 ){
											idx = 634;
										}

										int		ft = 0;


										// While key 14+i is held but not on its trigger frame, ft
										// moves the button 3 px onto its shadow, so it looks
										// pressed.
										if(14+i!= 0 && ( app.joyTrg & ( 1<<(14+i)) ) == 0 && ( app.joy & ( 1<<(14+i)) ) != 0 ){
											ft = 3;
										}
										draw_ptn_sub2(  app, idx, x+170+2+3,y+390+3+i*62, 100, 100, 0, 100, 0, 0, 0, 0, 0, 0, 0 );
										draw_ptn_sub2(  app, idx, x+170+2+ft,y+390+ft+i*62, 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0 );
										// The ticket badge appears on the first button only when
										// tickets are held and no event is running.
										if( i ==0 && GetTicket(app) > 0 && app.gatya_event_flg == 0 )
										{
											draw_ptn_sub2(  app, 644, x+565+ft,y+442+ft, 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0 );
										}

										// Touch areas 14 and 15 are registered only when the
										// screen is idle and not scrolling. While the event flag
										// is set, only the first one is.
										if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
										{
											if( i == 0 || app.gatya_event_flg == 0 )
											{
												sys_key_req( 14+i, x+170+2, y+390+i*62, 616, 100, 1, 2 );
											}
										}
									}
								}
								else
								if( gatya_category_tbl[rarity, llWork1] == 1 )
								{
									for( i=0; i<2; i++ )
									{
										colPar = 100;
										if( app.selCurSubPos == i   )
										{
											if( app.sys_save[17] != 0 )
											{
												colPar = icade_col_par_get();
											}
										}

										if( i == 1 && app.gatya_event_flg != 0 ){
											colPar = 144;
										}

										idx = 632 + i;
										if( i == 0 && app.gatya_event_flg != 0 ){
											idx = 634;
										}


										int		ft = 0;


										if(14+i!= 0 && ( app.joyTrg & ( 1<<(14+i)) ) == 0 && ( app.joy & ( 1<<(14+i)) ) != 0 ){
											ft = 3;
										}
										draw_ptn_sub2(  app, idx, x+170+2+3,y+390+3+i*62, 100, 100, 0, 100, 0, 0, 0, 0, 0, 0, 0 );
										draw_ptn_sub2(  app, idx, x+170+2+ft,y+390+ft+i*62, 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0 );

										if( i ==0 && GetTicket(app) > 0 && app.gatya_event_flg == 0 )
										{
											// Same badge as for category 0; 281+287-3 also comes
											// to x+565.
											draw_ptn_sub2(  app, 644, x+281+287-3+ft,y+442+ft, 100, 100, 0, 100, colPar, 0, 0, 0, 0, 0, 0 );
										}

										if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
										{
											if( i == 0 || app.gatya_event_flg == 0 )
											{
												sys_key_req( 14+i, x+170+2, y+390+i*62, 616, 100, 1, 2 );
											}
										}
									}
								}
								else
								{
									// Other categories use plain text buttons. The 0x4000 bit and
									// text flag 4 mark the cursor position when sys_save[17] is
									// set.
									for( i=0; i<2; i++ ){
										__setColor( app, 4797220);

										colPar = 128;
										j = 1;
										if( app.selCurSubPos == i && app.sys_save[17] != 0 )
										{
											colPar |= 0x4000;
											__setColor( app, 16776960);
											setHutiColor( app, 0 );
											j |= 4;
										}

										idx = 0;
										if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
										{
											idx = 14+i;
										}

										draw_win_cur_area( app, x+170+2, y+390+i*62, 616, 100, colPar, 1, 100, idx );

										drawString_sub_key( app, attnsTable2[2+i], x+170+2+308, y+390+i*62+24, j, 14+i );

									}
								}
							}

							if( app.menu_pos_add_x != 0 ){		// 画面スクロール終了
								req_flush( 1 );
								g2d_req_init( layer_zoom[cam_layer]);
							}
							setClipPop();

							// During events no page arrows are drawn. Otherwise, live arrows are
							// drawn when idle and swaying patterns 265 and 266 are drawn when not.
							if ( app.gatya_event_flg == 0 )
							{
								if( app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0 )
								{
									menu_allow_draw( app, 58+5-3, 892-44, 196 );
								}
								else
								{
									draw_ptn_sub2(  app, 265, (58+5-3)-( (int)( app.sysTim/4)%4), 196,100,100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
									draw_ptn_sub2(  app, 266, (892-44)+( (int)( app.sysTim/4)%4 ), 196,100,100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
								}
							}
							setHutiColor( app, 0 );

							if( ( app.selItm == 1 || app.selItm == 9 ) )
							{
								if( app.dialogFlg == 0 )
								{
									// When genFlg is set, only a ticket draw shows a confirmation,
									// on dialog 21.
									if( app.genFlg != 0 )
									{
										fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1);

										if( app.kakin_gatya_flg == 1 )
										{
											sel_window_draw(app, 5 , 220, menu_sel_str_tbl[21], menu_sel_ans_str_tbl[21], 2, app.selEqu, 18, 0);

											__setColor( app, 4797220);
											drawString_sub( app, "缶チケットを消費して挑戦します。", 480, 242, 1 );

											__setColor( app, 16776960);
											drawString_sub( app, "（挑戦するを選択すると缶チケットを消費します。）", 480, 242+32, 5 );

										}
									}

									else if( app.selItm == 9 )	// 第十二章ガチャ
									{
										fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1);

										sel_window_draw( app, 5, 220, menu_sel_str_tbl[23], menu_sel_ans_str_tbl[23], 2, app.selEqu, 18, 0 );
										if( app.kakin_gatya_flg == 1 )
										{
											__setColor( app, 4797220);
											drawString_sub( app, "缶チケットを消費して挑戦します。", 480, 242, 1 );

											__setColor( app, 16776960);
											drawString_sub( app, "（挑戦するを選択するとチケットを消費します。）", 480, 242+32, 5 );

										}
										else
										{
											__setColor( app, 4797220);
											if( app.gatya_event_flg == 0 ){
												// A single draw paid with tickets takes priority
												// over the point price.
												if( GetTicket(app) > 0 && app.gatya_renzoku_flg == 0 )
												{
													msg = "チケットを消費して１回挑戦します。";
													drawString_sub( app, msg , 480, 242, 1 );

													__setColor( app, 16776960);
													drawString_sub( app, "（挑戦するを選択するとチケットを消費します。）", 480, 242+32, 5 );

												}
												else
												{
													if( app.kakin_gatya_mode == 0 )
													{
														if( app.gatya_renzoku_flg == 0 )	// 連続ガチャじゃないのなら
														{
															msg = "魔精石"+get_str_large_num(app,gatya_price_tbl[app.selOpt],1)+"個を消費して１回挑戦します。";
														}
														else
														{
															// A multi draw is shown as 10+1, that is 11 draws,
															// at the 10-pack price.
															msg = "魔精石"+get_str_large_num(app,gatya_10_price_tbl[1],1)+"個を消費して"+get_str_large_num(app,(10+1),1)+"回挑戦します。";
														}
													}
													else
													{
														if( app.gatya_renzoku_flg == 0 )	// 連続ガチャじゃないのなら
														{
															msg = "魔精石"+get_str_large_num(app,gatya_price_tbl[3],1)+"個を消費して１回挑戦します。";
														}
														else
														{
															msg = "魔精石"+get_str_large_num(app,gatya_10_price_tbl[2],1)+"個を消費して"+get_str_large_num(app,(10+1),1)+"回挑戦します。";
														}
													}

													drawString_sub( app, msg , 480, 242, 1 );

													__setColor( app, 16776960);
													drawString_sub( app, "（挑戦するを選択すると魔精石を消費します。）", 480, 242+32, 5 );

												}
											}else{
												drawString_sub( app, "挑戦しますか？", 480, 242+16, 1 );

											}
										}
									}
								}
							}

							// The point-shop button is drawn highlighted when selCurSubPos is 2.
							if( app.menu_pos_add_x == 0 ){	// 課金画面へ
								if(app.selCurSubPos == 2) {		// 3番目のポインタの位置へ設定
									drawButtonKakinPointShop(app, true, 0);		// 既に選択されているならば　色を変える処理
								}else{
									drawButtonKakinPointShop(app, false, 0);		// 既に選択されているならば　色を変える処理
								}
							}
						}
				}
			}

			// 課金ショップ
			else if ( app.selGrp == 2 )	//カイキンショップ画面  課金ショップ　最後のバナー以外
			{
				// As on the top menu, flg becomes 0 when ads are active and 1 otherwise. It is
				// passed to drawPointIn, while group 3 passes 2.
				if( isActiveKoukoku( app) ){	// 広告認可をしているか
					flg = 0;
				}else{
					flg = 1;
				}
				drawPointIn(app, flg);
			}

			else if ( app.selGrp == 3 )	//カイキンショップ画面  課金ショップ　最後のバナー
			{
				drawPointIn(app,2);

			}
			else if (app.selGrp == 4 )	//カイキンショップ画面  課金ショップ　最後のバナー
			{
				web_view_ctrl_draw(app);
			}

			else if ( app.selGrp == 5 )	//カイキンショップ画面  課金ショップ　最後のバナー
			{
				// When title_jump is set, the banner is shorter (62 px instead of 158) and leaves
				// out the two lines about saving.
				if( app.title_jump == 0 ){
					window_draw( app, 6, 130, 948, 158, 0x2000, 1, 100 );
				}else{
					// 課金ポイントなしより表示...
					window_draw( app, 6, 130, 948, 62, 0x2000, 1, 100 );

				}

				__setColor( app, 16777215 );

				drawStringCenter(   "このアプリのレビューを書いてみませんか？", 480, 138 );
				drawStringCenter(   "あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 162 );

				if( app.title_jump == 0 ){

				drawStringCenter(   "｢レビューを書く｣を選択すると､セーブ画面に", 480, 234 );
				drawStringCenter(   "移行し､セーブ完了後に通信を行います。", 480, 258 );
				}


				// The review and back choices are bound to keys 14 and 15. The selAsk entry gets
				// the highlight colour and flags.
				for( i=0; i<2; i++ ){
					__setColor( app, 4797220);

					llWork1 = 128;
					j = 0;
					rarity = 1;
					if( app.selAsk == i  )
					{
						__setColor( app, 16776960);
						setHutiColor( app, 0 );
						llWork1 |= 0x4000;
						rarity |= 4;
						j = 3;
					}
					draw_win_cur_area( app, 224, 322+i*90, 513,60 , llWork1, j, 100, 14+i );

					drawString_sub_key( app, attnsTable[i], 480, 340+i*90, rarity , 14+i );

				}
			}
	}

	// Pass 1 of the shop background, drawn last over everything else. The early returns above skip
	// it.
	if( isKakinShop( app ) ){
		drawKakinShopBack( app, 1);
	}
	}
}
