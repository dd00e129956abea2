/*
 * Draws the main menu, picks a character's best equipment automatically, looks up quests and menu
 * locks, and moves map characters over arrow and ice floor tiles. Floor movement tracks up to two
 * characters in app.mov_yuka_chk_chr, where 200 marks a free slot, and keeps each slot's pending
 * push in mov_yuka_x and mov_yuka_y. mov_yuka_chk_init must run first so that slot 0 holds the
 * player. mov_yuka_chk reports whether a character is on or moving over such a floor.
 * jidou_yuka_mov_chk and the ice checks then act only on characters that have reached their target
 * cell. menu_main_draw calls main_menu_lock_chk to dim locked icons.
 */
using UnityEngine;

public partial class gameSystem{

	// 足跡チェック用
	short[][] MyukaTbl = {
		new short[]{260,263, 16},		// ステージ上の床（矢印上下左右）
		new short[]{252,255, 17},		// ステージ１　雪山（矢印上下左右）
		new short[]{272,275, 17},		// ステージ４　雪洞（矢印上下左右）
		new short[]{276,279, 18},		// ステージ５　洞窟（矢印上下左右）
		new short[]{284,285, 19},		// ステージ６　ダンゾウ（矢印上下左右）
		new short[]{-1,-1,0},		//
		new short[]{280,283, 19},		// ステージ７　ダンゾウ（矢印上下左右）
		new short[]{-1,-1,0},		//
	};

	// 氷床チェック用
	sbyte[][] KyukaTbl = {
		new sbyte[]{-1,0},				// ステージ上の床
		new sbyte[]{45,0},				// ステージ１　雪山
		new sbyte[]{44,1},				// ステージ４　雪洞
		new sbyte[]{43,1},				// ステージ５　洞窟
		new sbyte[]{22,1},				// ステージ６　ダンゾウ
		new sbyte[]{22,1},				// ステージ７　ダンゾウ
		new sbyte[]{22,1},
		new sbyte[]{22,1},
	};

	/// <summary>
	/// Indexed by the pass number k of saikyou_soubi_set, 0 for the weapon and 1 for the armor, to
	/// choose the equipment type passed to item_soubi.
	/// </summary>
	int[] soubi_type_tbl2;
	/// <summary>
	/// Icon pattern numbers for the main-menu grid; menu_main_draw reads entries 0 to 9 by menu
	/// index k.
	/// </summary>
	short[] fld_menu_idx_tbl = { 653, 654, 655, 656, 657, 658, 659, 660, 661, 662, 663, 664, 665, 666, 667, 668, 669 };

	// === 共有データ構造体 ===============

	void saikyou_soubi_set(GameLib app, int chr, int mode){
	// For character chr, finds the held item that scores strictly higher than the current
	// equipment and equips it. Weapons are scored by trial-equipping each one and reading the
	// attack; armor is scored with get_soubi_dat.
	int i, j, k, l;				/* Ｆｏｒループ用	*/
	int wk1, wk2;
	int loop_cnt;
	int def_wep_no, def_def_no;
	bool def_item_chk_flg;

		// モードに応じて処理を行うキャラを選定
		loop_cnt = 2;
		// Pass 0 handles the weapon and pass 1 the armor; any nonzero mode runs only the weapon
		// pass.
		if(mode != 0){
			loop_cnt -= 1;
		}
		for(k = 0;k < loop_cnt;k ++){
	
			// Called before have_item_list is read, because the scan below uses the list as it
			// stands after this call for pass k.
			soubi_list_set_sub(app,chr, k);
			// 持ち物にアイテムが有る場合
			if(app.have_item_list_max > 0){
				if(k == 0){
					// The current equipment's score is the bar to beat. An item wins only by
					// scoring strictly higher, so on a tie the earlier item, or the current
					// equipment, is kept.
					wk2 =  get_equ_wep_atk(app,chr,0);
				} else {
					wk2 = get_soubi_dat(app,app.scr_hensu[soubi_idx_tbl[k]+chr]);
				}
				
				// j stays -1 unless some item beats the current score; in that case nothing is
				// re-equipped.
				j = l = -1;
				i = def_wep_no = def_def_no = -1;
				def_item_chk_flg = false;

				// 初期値の装備チェック用
				if(k == 0){
					// Saved so the trial equips can be undone. scr_hensu[675+chr] gives the
					// weapon, and the low byte of scr_hensu[1855+chr] goes into bits 16 and up
					// when the weapon is restored.
					def_wep_no = app.scr_hensu[675 + chr];
					def_def_no = app.scr_hensu[1855 + chr];
				}
				
				// 現在の武器・防具と比較をする
				for(l = 0;l < app.have_item_list_max;l ++){
					
					// 9999 marks an empty entry in have_item_list.
					if(app.have_item_list[l] == 9999){
						// 空白
						continue;
					}
					
					if (k == 0) {
		                // 所持武器取得

		                // 持ち物リストにはスクリプト変数値が入っているので、IDに変更
		                wk1 = (app.scr_hensu[1860 + app.have_item_list[l]]) & 0xFF;
		          	    // Packs the item's script value into an ID: the high byte goes into bits
		          	    // 16 and up, and the low byte plus 100 goes below. For example 0x0305
		          	    // gives (3<<16)|105 = 196713. Addition binds tighter than |, so the +100
		          	    // applies only to the low part.
		          	    wk1 = ((app.scr_hensu[1860 + app.have_item_list[l]] >> 8) & 0xFF) << 16 | (wk1 & 0xFF) + 100;

		                // Temporarily equips the candidate so get_equ_wep_atk reports its attack.
		                // This changes the character's weapon, which is why the weapon is restored
		                // after the loop.
		                item_soubi_sub(app,0,wk1,chr,-1,1,1);

		                // 攻撃力取得
		                wk1 = get_equ_wep_atk(app,chr,0);

		                // Set only once a real item has been trial-equipped, so the restore below
		                // runs only when the weapon was actually changed.
		                def_item_chk_flg = true;

		            } else {
		                // 所持防具取得
		                wk1 = get_soubi_dat(app,app.have_item_list[l]);
		            }
					
					if (wk1 > wk2){
						j = l;
						wk2 = wk1;
					}
				}

				if(k == 0){
					if (def_item_chk_flg == true) {
			            // 初期装備武器に戻す
			            if (def_wep_no >= 0) {
			                // Rebuilds the saved packed value: the low byte of def_def_no goes in
			                // bits 16 and up and the weapon number in the low 16 bits. A negative
			                // saved weapon is restored as 9999.
			                item_soubi_sub(app,0,((def_def_no&0xFF)<<16)|((def_wep_no)&0xFFFF),chr,-1,1,1);
			            } else {
			                item_soubi_sub(app,0,9999,chr,-1,1,1);
			            }
			        }
				}
				
				
				// 最高の装備取得
				if(j >= 0){
					i = app.have_item_list[j];
					
					// Weapons are equipped by packed ID, so the list's script value is converted
					// again the same way as during scoring. Armor uses the list value directly.
					if(k == 0 && i != 9999){
						
						// 所持武器取得
						
						// 持ち物リストにはスクリプト変数値が入っているので、IDに変更
						wk1 = (app.scr_hensu[1860 + app.have_item_list[j]]) & 0xFF;
						i = ((app.scr_hensu[1860 + app.have_item_list[j]] >> 8) & 0xFF) << 16 | (wk1 & 0xFF) + 100;
						
					}
					item_soubi(app,soubi_type_tbl2[k],i,chr,-1,0);
					
				}
			}

		}	// ｋ番ループ
	}

	/// <summary>
	/// Draws one frame of the menu. It draws the background, then, unless a bit of 0x82010 is set
	/// in flg, either the top icon grid with its side buttons or the character-select dialog. After
	/// that come party status and time/gold, then a flush and the clipping setup for the rest of
	/// the 2D drawing.
	/// </summary>
	void menu_main_draw(GameLib app, int mode, int flg){
	int i,j,k,l,m,n;
	int key_no;
	int top_ofs, btm_ofs;
	int move_idx, tbl_idx;
	short[] menu_act_time_shift = {0,0};
	int menu_act_time_ofsy;
	int menu_act_time_ofsx;
	int menu_ofsy;
		
		menu_act_time_ofsy = tbl_idx = move_idx = 0;
		
		draw_menu_back(app);
		
		menu_act_time_ofsx = 0;
		menu_ofsy = 0;
		if((flg & 0x82010) == 0){
			
			// ゲーム中の上メニュー（グリッド）
			if(app.show_chr_sel == 0){

				short[] grid_tbl_x = {60,86, 241,115, 422,126, 603,117, 784,87};
				short[] grid_tbl_y = {0,60,120,186,254,325,398,477,550,618,682,742,784};
				short[] grid_tbl_y_shift = {71,86,91,105,115,124,126,130,127,117,110,101,87};
				short[] grid_tbl_x_shift = {110,290,470,652,833};
				
				top_ofs = btm_ofs = move_idx = 0;
				
				// 動きが有る時の処理
				if(app.menu_act_time > 0){
					
					// While menu_act_time is positive, btm_ofs grows from 0 and top_ofs trails it
					// by 3, and each step moves a row 60 pixels up. For example, menu_act_time 10
					// gives btm_ofs 3 and top_ofs 0, and menu_act_time 1 gives btm_ofs 12 and
					// top_ofs 9.
					move_idx = btm_ofs = (13 - app.menu_act_time);		/* 移動テーブル参照位置を作る	*/
					if(btm_ofs >= 3){
						top_ofs = btm_ofs - 3;
					}
					if(move_idx < 0){
						move_idx = 0;
					}
					// The bottom window is drawn at 530 - 40*menu_act_time_ofsy. For menu_act_time
					// 10 the offset is -3, so the window sits at 530+120 = 650.
					menu_act_time_ofsy = (13 - app.menu_act_time) * -1;
				} else if(app.menu_act_time < 0){
					// For a negative menu_act_time, tbl_idx = 13 + menu_act_time picks an entry of
					// the 13-entry grid_tbl tables, so it stays in range only for values -13 to
					// -1. For example, -5 gives tbl_idx 8 and a window y of 530+200 = 730.
					move_idx = app.menu_act_time;
					tbl_idx = 13 - (app.menu_act_time*-1);
					
					menu_act_time_ofsy = app.menu_act_time;
				}
				
				window_draw(app,0,530+(menu_act_time_ofsy*-40),960,110,4,0x02,100);
	
				// 上下の装飾ライン
				draw_ptn_sub2(app,485,7,64-top_ofs*60,100,100,0,100,0,0,0,0,0,0,0);
				draw_ptn_sub2(app,485,7,250-btm_ofs*60,100,100,0,100,0,0,0,0,0,0,0);
				draw_ptn(app,485,5,62-top_ofs*60);
				draw_ptn(app,485,5,248-btm_ofs*60);

				// 上メニュー
				for(j = 0;j < 10;j ++){
					
					// Icons 0 to 4 are drawn left to right. The bottom row is drawn in reverse,
					// with j 5..9 mapping to k 9..5.
					k = j;
					if(j >= 5){
						k = 9 - (j - 5);
					}
					
					// When menu_act_time is zero or positive, every icon uses its grid cell.
					// During the negative phase, an icon whose menu_move_time the negative
					// move_idx has not yet passed is placed along the grid_tbl_y path instead.
					// Here i is the x position and m the y position.
					if(app.menu_act_time == 0 || app.menu_act_time > 0 || move_idx > app.menu_move_time[k]){
						i = grid_tbl_x[(k%5)*2]+menu_act_time_ofsx;
						if(k < 5){
							// Each k%5 column has an x,y pair in grid_tbl_x, and k/5, which is 0
							// or 1, moves the bottom row down by 186. For example, k 7 uses pair
							// 2: x 422 and y 126+186 = 312, before the row offset is applied.
							m = grid_tbl_x[(k%5)*2+1]+(k/5*186)-(top_ofs*60);
						} else {
							m = grid_tbl_x[(k%5)*2+1]+(k/5*186)-(btm_ofs*60);
						}

					} else {
						if(k < 5){
							i = (grid_tbl_y[tbl_idx]-((5-k)*10));
							m = grid_tbl_y_shift[tbl_idx];
						} else {
							// The bottom row mirrors the top row about x 843, and each of its
							// icons sits a further 10 pixels out.
							i = 843-grid_tbl_y[tbl_idx]+((k-5)*10);
							m = grid_tbl_y_shift[tbl_idx]+186;
						}
					}
					
					n = 100;
					l = 100;
					// Only the selected icon gets its brightness from icade_col_par_get, and only
					// while the menu is idle and none of the other focus flags are set.
					if(k == app.selMnu && app.menu_act_time == 0 && app.sys_save[31] != 0 && twitter_button_flg == 0 && app.top_change_menu_flg == 0 && app.trophy_menu_flg == 0){
						l = icade_col_par_get();
					} 
					
					// ロックされている場合は点灯色を暗くする
					if((shared_data.crack_flg != 0 && k == 9) || main_menu_lock_chk(app,k) == 0){
						l = 50;
						if(k == app.selMnu && app.sys_save[31] != 0 && twitter_button_flg == 0 && app.top_change_menu_flg == 0 && app.trophy_menu_flg == 0){
							l = (l*icade_col_par_get())/100;
						}
					}
					
					// Inside this branch show_chr_sel is always 0, so the touch key is 14+k. Key 0
					// disables touch during a dialog, during the menu animation, or while a share
					// or reward request is pending.
					key_no = app.show_chr_sel != 0 ? 20 + k : 14 + k;
					if(app.dialogFlg != 0 || app.menu_act_time != 0){
						key_no = 0;
					}
					
					// 連打キー入力を抑制
					if (twitter_req_stat != 0 || reward_req_stat != 0) {
						key_no = 0;
					}
					
					draw_menu_icon_button(app,fld_menu_idx_tbl[k],i,m,100,key_no,n,l,k);

					// 農場の建築関連後日回収物あり
					if(k == 8 && farm_syuukaku_chk(app) != 0){
						// The badge bobs through an 8-step offset cycle, each step lasting 6 ticks
						// of sysTim, so the cycle repeats every 48 ticks.
						int[] shift_tbl = {0,-1,-2,-1,0,1,2,1};
						draw_ptn_sub2(app,299,i+71,m-18+shift_tbl[app.sysTim / 6 % 8],100,100,0,n,l,0,0,0,0,0,0);
					}

					// クエスト挑戦記録あり
					if(k == 2 && SubQuestClearCheck(app) == true ){
						int[] shift_tbl = {0,-1,-2,-1,0,1,2,1};
						draw_ptn_sub2(app,299,i+71,m-18+shift_tbl[app.sysTim / 6 % 8],100,100,0,n,l,0,0,0,0,0,0);
					}

					if(k < 5){
						draw_ptn(app,581+k,15+grid_tbl_x_shift[k],63-top_ofs*60);
					} else {
						draw_ptn(app,581+k-5,15+grid_tbl_x_shift[k-5],249-btm_ofs*60);
					}
				}

				// シェア
				if(app.sys_save[72] != 0){
					l = 100;
					if(twitter_button_flg != 0 && app.sys_save[31] != 0 && twitter_req_stat == 0 && reward_req_stat == 0){
						l = icade_col_par_get();
					}
					
					if(app.menu_act_time == 0 && twitter_req_stat == 0 && reward_req_stat == 0){
						// The touch area is registered with sys_key_req_hosei_flg at 0 for this
						// one call, and the flag is set back to 1 afterwards.
						app.sys_key_req_hosei_flg = 0;
						sys_key_req(39,393+menu_act_time_ofsx,478+(menu_act_time_ofsy*-40)+menu_ofsy-12,220,64,1,2);
						app.sys_key_req_hosei_flg = 1;
					}
					
					// get_tap_icon_scale gives the scale for key 39, and set_ptn_zoom_ofs fills
					// app.zoom_ofs with the shift added to the draw position.
					k = get_tap_icon_scale(app,100,39);
					set_ptn_zoom_ofs(app,453,100,k);
					draw_ptn_sub2(app,453,393+menu_act_time_ofsx+app.zoom_ofs[0],478+(menu_act_time_ofsy*-40)+menu_ofsy-12+app.zoom_ofs[1],k,k,0,100,l,0,0,0,0,0,0);
				}
				
				l = 100;
				if(app.trophy_menu_flg == 1 && app.sys_save[31] != 0){
					l = icade_col_par_get();
				}
				if(app.menu_act_time == 0 && twitter_req_stat == 0  && reward_req_stat == 0){
					app.sys_key_req_hosei_flg = 0;
					sys_key_req(36,810+menu_act_time_ofsx,460+(menu_act_time_ofsy*-40)+menu_ofsy,68,68,1,2);
					app.sys_key_req_hosei_flg = 1;
				}
				k = get_tap_icon_scale(app,66,36);
				set_ptn_zoom_ofs(app,438,66,k);
				draw_ptn_sub2(app,438,810+menu_act_time_ofsx+app.zoom_ofs[0],460+(menu_act_time_ofsy*-40)+menu_ofsy+app.zoom_ofs[1],k,k,0,100,l,0,0,0,0,0,0);

				// トロフィーの獲得条件を満たした時のアラート
				if(trophy_jyouken_clear_chk(app) != 0){
					int[] shift_tbl = {0,-1,-2,-1,0,1,2,1};
					// The alert is drawn at 75 percent of the button's scale; a scale of 100 gives
					// 75.
					k = k * 75 / 100;
					draw_ptn_sub2(app,299,810+menu_act_time_ofsx-app.zoom_ofs[0]+52,460+(menu_act_time_ofsy*-40)+menu_ofsy+app.zoom_ofs[1]-13+shift_tbl[app.sysTim / 6 % 8],k,k,0,100,l,0,0,0,0,0,0);
				}


				// リワード
				l = 100;
				if(app.trophy_menu_flg == 2 && app.sys_save[31] != 0){
					l = icade_col_par_get();
				}
				// This touch area is gated only on menu_act_time and twitter_req_stat, while the
				// share and trophy areas also require reward_req_stat to be 0.
				if(app.menu_act_time == 0 && twitter_req_stat == 0){
					app.sys_key_req_hosei_flg = 0;
					sys_key_req(37,85+menu_act_time_ofsx,460+(menu_act_time_ofsy*-40)+menu_ofsy,100,100,1,2);
					app.sys_key_req_hosei_flg = 1;
				}
				k = get_tap_icon_scale(app,100,37);
				set_ptn_zoom_ofs(app,25,100,k);
				draw_ptn_sub2(app,25,85+menu_act_time_ofsx+app.zoom_ofs[0],460+(menu_act_time_ofsy*-40)+menu_ofsy+app.zoom_ofs[1],k,k,0,100,l,0,0,0,0,0,0);

				// リワードの交換可能時のアラート
				if(app.sys_save[194] < 6 && GSYS.maio_stat_chk() == true && reward_daily_bonus_err == false){
					int[] shift_tbl = {0,-1,-2,-1,0,1,2,1};
					k = k * 75 / 100;
					draw_ptn_sub2(app,299,85+menu_act_time_ofsx-app.zoom_ofs[0]+52,460+(menu_act_time_ofsy*-40)+menu_ofsy+app.zoom_ofs[1]-13+shift_tbl[app.sysTim / 6 % 8],k,k,0,100,l,0,0,0,0,0,0);
				}

				l = 100;
				// With a single player, the switch button is dimmed to 50 and given key 0 below,
				// so it cannot be tapped.
				if(app.player_max == 1){
					l = 50;
				}
				if(app.top_change_menu_flg != 0 && app.sys_save[31] != 0){
					l = (l*icade_col_par_get())/100;
				}
				
				draw_menu_icon_button(app,43,10+menu_act_time_ofsx,520+(menu_act_time_ofsy*-40)+menu_ofsy,100,app.menu_act_time != 0 || twitter_req_stat != 0 || reward_req_stat != 0 || app.player_max <= 1 ? 0 : 35,100,l,-1);
			} else {
				
				// Maps selMnu to a string index: 1 maps to 0 and 4 maps to 33, and every other
				// value maps to -1.
				short[] tbl = {-1,0,-1,-1,33,-1,-1,-1,-1,};
				window_draw(app,0,0,960,640,0x2000,0xB,100);
				sel_window_draw_sub(app,5,220,menu_sel_str_tbl[tbl[app.selMnu]],menu_sel_ans_str_tbl[tbl[app.selMnu]],
				null,app.player_max,app.show_chr,app.dialogFlg != 0 ? -1 : 14,0,0,0,0,0);
			}
		}
		
		// i is the character passed to party_stat_draw, and -1 passes none.
		j = i = -1;
		if(app.show_chr_sel != 0){
			i = app.show_chr;
		}
		
		if(mode == 0 && app.sub_cock_draw_cancel_flg == 0){
			if((flg & 16) == 0){
				party_stat_draw(app,i,j,0,0,menu_act_time_ofsy*-40,0);
			} else {
				
				// プレイヤー表示更新
				if((app.mnuFlg & 0x2080) != 0 && app.dialogFlg == 0){
					// While a bit of 0x2080 is set in mnuFlg outside a dialog, item use modes 6
					// and 2 pass 99 instead of selUse.
					if(app.item_use_mode == 6 || app.item_use_mode == 2){
						i = 99;
					} else {
						i = app.selUse;
					}
				} 

				// menu_act_time_shift holds only zeros, so these calls get no shift. selMnu 0
				// passes 1 as the fourth argument, and selMnu 18 draws no party status.
				if((app.mnuFlg & 0x10002080) == 0){
					window_draw(app,0,530+(menu_act_time_ofsy*-40),960,110,4,0x02,100);
					if(app.selMnu == 0){
						party_stat_draw(app,i,j,1,menu_act_time_shift[0]*-1,0,1);
					} else if(app.selMnu != 18){
						party_stat_draw(app,i,j,0,menu_act_time_shift[0]*-1,0,1);
					}
				}
			}
			// Time and gold are drawn when flg bit 16 is clear and no character is being selected,
			// or whenever selMnu is 7.
			if(((flg & 16) == 0 && app.show_chr_sel == 0) || app.selMnu == 0x7){
				menu_time_gold_draw(app,126,539+(menu_act_time_ofsy*-40),0);
			}
		}
	
		
		// あと画面をCLIP
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);
		clip_enable_flg = true;
		
		
		// ハコニワ、レシピ画面の場合は、現在地と詳細は描画しない
		if(app.selMnu != 0x8 && app.selMnu != 0x3){
			// Skipped for selMnu 8 and 3.
			draw_2d_req_draw_sub(app,3,0);
		}
	
	}


	/********************************************************************
	 * 関数名	：	get_top_quest_no								*
	 * 内容　	：	挑戦中　or 特大（到達マップを進む）が入っているクエストを最初から検索		*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：	持ち物アイテムインデックス								*
	 *******************************************************************/
	short get_top_quest_no(GameLib app){
	// Scans have_item_list up to three times, looking for a scr_flg status of 1, then 2, then 3.
	// It returns the list index of the first entry with the lowest status found, which is an index
	// rather than a quest number, or -1 if none matches or the list is empty.
	int i;
	short ret;

	ret = -1;
	
	for(i = 0;i < app.have_item_list_max;i ++){
		// クエストだった場合はスクリプト内の個数も確認
		if(app.scr_flg[400+app.have_item_list[i]] == 1){
			ret = (short)i;
			break;
		}
	}

	if(ret == -1){
		for(i = 0;i < app.have_item_list_max;i ++){
			// クエストだった場合はスクリプト内の個数も確認
			if(app.scr_flg[400+app.have_item_list[i]] == 2){
				ret = (short)i;
				break;
			}
		}
		
		if(ret == -1){
			for(i = 0;i < app.have_item_list_max;i ++){
				// クエストだった場合はスクリプト内の個数も確認
				if(app.scr_flg[400+app.have_item_list[i]] == 3){
					ret = (short)i;
					break;
				}
			}
		}
	}

	return ret;
}

	/********************************************************************
	 * 関数名	：	get_now_quest								*
	 * 内容　	：	挑戦中クエスト取得							*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：	クエスト番号								*
	 *******************************************************************/
	short get_now_quest(GameLib app, sbyte[] flg,int mode){
	int i,j;
	short ret;
	
		// Mode 1 scans quest_narabi_tbl entries 82 to 96, and any other mode scans entries 0 to
		// 81. The first quest whose flg[400+quest] is 1 is returned as a quest number.
		i = 0;
		j = 82;
		if(mode == 1){
			i = 82;
			j = 82+15;
		}
		ret = -1;
		
		for(;i < j;i ++){
			if(flg[400+quest_narabi_tbl[i]] == 1){
				ret = quest_narabi_tbl[i];
				break;
			}
		}

		if(ret == -1){
			// Fallback: flg[482], which is quest 82's entry, returns 82 when it equals 2.
			if(flg[482] == 0x2){
				ret = 82;
			}
		}

		return ret;
	}

	/********************************************************************
	 * 関数名	：	main_menu_lock_chk								*
	 * 内容　	：	メインメニューロック解除判断処理									*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：	0：ロック中　1：解除済み								*
	 *******************************************************************/
	int main_menu_lock_chk(GameLib app,int menu_idx){
		
		// Holds a pair of script variable index and threshold for each menu index 0 to 9, where -1
		// means never locked. Menus 3, 8 and 9 need scr_hensu[1] to reach 120, 75 and 30, so at 80
		// only menu 3 stays locked.
		int[] chk_tbl = {
			-1,-1,
			-1,-1,
			-1,-1,
			1,120,
			-1,-1,
			-1,-1,
			-1,-1,
			-1,-1,
			1,75,
			1,30
		};

		if(chk_tbl[menu_idx*2] != -1){
			if(app.scr_hensu[chk_tbl[menu_idx*2]] < chk_tbl[menu_idx*2+1]){
				return 0;
			}
		}
		
		return 1;
	}

	/********************************************************************
	 * 関数名	：	sub_menu_lock_chk								*
	 * 内容　	：	サブメニューロック解除判断処理									*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：	0：ロック中　1：解除済み								*
	 *******************************************************************/
	int sub_menu_lock_chk(GameLib app,int menu_idx){
		
		// Uses the same pair layout for sub-menu indices 0 to 6; only index 2 has a threshold,
		// requiring scr_hensu[1] to be at least 25.
		int[] chk_tbl = {
			-1,-1,
			-1,-1,
			1, 25,
			-1,-1,
			-1,-1,
			-1,-1,
			-1,-1
		};

		// ゲーム作成画面になった場合はプレイヤー選択を無効とする
		if(menu_idx == 0){
			// Sub-menu 0 is locked whenever scr_hensu[422] is nonzero, before the table is
			// consulted.
			if(app.scr_hensu[422] != 0){
				return 0;
			}
		}

		if(chk_tbl[menu_idx*2] != -1){
			if(app.scr_hensu[chk_tbl[menu_idx*2]] < chk_tbl[menu_idx*2+1]){
				return 0;
			}
		}
		
		return 1;
	}

	/********************************************************************
	 * 関数名	：	mov_yuka_chk_init								*
	 * 内容　	：	図影判定初期			*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：										*
	 *******************************************************************/
	void mov_yuka_chk_init(GameLib app){
		short i;
		
		// There are two tracking slots; 200 marks a free slot, and both push offsets start at
		// zero.
		for(i = 0;i < 2;i ++){
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
			app.mov_yuka_chk_chr[i] = 200;
		}

		// Slot 0 is claimed for the player; mov_yuka_chk relies on this by using slot 0 for
		// plyIdx.
		app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
	}

	/********************************************************************
	 * 関数名	：	mov_yuka_ctrl_idx_get								*
	 * 内容　	：	図影判定キャラインデックス取得			*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：										*
	 *******************************************************************/
	int mov_yuka_ctrl_idx_get(GameLib app,int cidx){
		int i;
		
		// Returns the slot holding cidx, or -1 if cidx is not tracked.
		for(i = 0;i < 2;i ++){
			if(app.mov_yuka_chk_chr[i] == cidx){
				
				return i;
				
			}
		}
		return -1;
	}

	/********************************************************************
	 * 関数名	：	mov_yuka_ctrl_chr_set								*
	 * 内容　	：	図影判定キャラインデックスセット			*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：										*
	 *******************************************************************/
	int mov_yuka_ctrl_chr_set(GameLib app,int cidx){
		int i;
		int ret;
		
		ret = -1;
		// A slot that already holds cidx wins over a free one; otherwise the first free slot is
		// taken. If both slots hold other characters, the method returns -1 and nothing changes.
		for(i = 0;i < 2;i ++){
			if(app.mov_yuka_chk_chr[i] == 200){
				if(ret == -1){
					ret = i;
				}
			} else {
				if(app.mov_yuka_chk_chr[i] == cidx){
					ret = i;
					break;
				}
			}
		}
		if(ret != -1){
			app.mov_yuka_chk_chr[ret] = (short)cidx;
		}

		return ret;
	}

	/********************************************************************
	 * 関数名	：	mov_yuka_ctrl_chr_clr								*
	 * 内容　	：	図影判定キャラインデックスクリア			*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：										*
	 *******************************************************************/
	int mov_yuka_ctrl_chr_clr(GameLib app,int cidx){
		int i;
		
		for(i = 0;i < 2;i ++){
			if(app.mov_yuka_chk_chr[i] == cidx){
				// Freeing a slot also clears its push offsets, so the next character to occupy it
				// starts without a push.
				app.mov_yuka_chk_chr[i] = 200;
				app.mov_yuka_x[i] = 0;
				app.mov_yuka_y[i] = 0;
				return i;
			}
		}
		return -1;
	}

	/********************************************************************
	 * 関数名	：	mov_yuka_chk								*
	 * 内容　	：	キャラの移動先で図影判定中かを判断する 			*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：	0	図影でない		1	図影		2	通常移動中図影							*
	 *******************************************************************/
	int mov_yuka_chk(GameLib app, int cidx){
	// Returns 1 when the character stands grid-aligned on an arrow or ice tile, or is still moving
	// because a push offset is set or its target differs from its position; otherwise returns 0.
	// Nothing is checked unless scr_hensu[460] is positive.
	int i,j,k;
	int midx = 0;
	int ret;
	
		// プレイヤー以外で、実質的に動かしているのは１人のみ
		if(cidx != app.plyIdx){
			// Non-player characters are checked only if they own a tracking slot; the player
			// always uses slot 0.
			midx = mov_yuka_ctrl_idx_get(app,cidx);
			if(midx == -1){
				return 0;
			}
		}

		
		ret = 0;
		
		// 図影は「取り方によって成立しない」アイテムより有効
		if(app.scr_hensu[460] > 0){
			
			// For the player, scr_hensu[465] must be 0 and equipment effect 203 must be absent.
			if(cidx != app.plyIdx || (app.scr_hensu[465] == 0 && soubi_kouka_chk(app,-1,203) == 0)){
			
				k = gctrl_map_png_idx_get(app);
				// Each MyukaTbl row, chosen by map index, holds the first and last arrow pattern
				// numbers and the map layer to read. The tile under the character's position is
				// read from that layer.
				j = map_ptn_no_get(app,app.gchr_x[cidx],app.gchr_y[cidx],MyukaTbl[k][2]);			// 下
				if(MyukaTbl[k][0] != -1 && j >= MyukaTbl[k][0] && j <= MyukaTbl[k][1]
				 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
					// Positions are in pixels on a 60-pixel grid. An arrow counts only when the
					// character is exactly on a cell, and the four patterns from the row's first
					// number upward are accepted.
					if(app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0){
						for(i = 0;i < 4;i ++){
							if(j == MyukaTbl[k][0] + i){
								ret = 1;
								break;
							}
						}
						
						if(ret != 0){
							return ret;
						}
					}
				}
				
				// 通常移動中
				if(KyukaTbl[k][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
					j = map_ptn_no_get(app,app.gchr_x[cidx],app.gchr_y[cidx],KyukaTbl[k][1]);
					if(app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0){
						if(j == KyukaTbl[k][0]){
							ret = 1;
						}
					}
				}
				
				if(ret == 0){
					// A push still in progress, or a target that differs from the current
					// position, also counts as 1.
					if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0 
					|| app.gchr_object_x[cidx] != app.gchr_x[cidx]
					|| app.gchr_object_y[cidx] != app.gchr_y[cidx]){
						ret = 1;
					}
				}
			}
		}
		
		return ret;
	}


	/********************************************************************
	 * 関数名	：	jidou_yuka_mov_chk								*
	 * 内容　	：	図影判定を行い、図影ならば次の移動先を決める					*
	 * 引数１　:	ゲームシステム管理変数							*
	 * 戻り値　：													*
	 *******************************************************************/
	void jidou_yuka_mov_chk(GameLib app){
	int i,j;
	
		// Only occupied slots whose character has reached its target are updated, so a new push is
		// decided once per cell. Equipment effect 203 is not checked when the slot index differs
		// from plyIdx.
		for(i = 0; i < 2;i ++){
			j = app.mov_yuka_chk_chr[i];
			if(j != 200){
				if(i != app.plyIdx || soubi_kouka_chk(app,-1,203) == 0){
					if(app.gchr_object_x[j] == app.gchr_x[j] && app.gchr_object_y[j] == app.gchr_y[j]){
						jidou_yuka_mov_chk_sub(app,j,i);
					}
				}
			}
		}
	}

	/********************************************************************
	 * 関数名	：jidou_yuka_mov_chk_sub								*
	 * 内容　	：	キャラクターの移動方向から進行方向を決める			*
	 * 引数１　:	ゲームシステム管理変数							*
	 *********************************************************************/
	void jidou_yuka_mov_chk_sub(GameLib app,int cidx,int midx){
	int hit_plc, wk2;
	int l,m;
	sbyte mov_yuka_compulsion_mode;
	
		// l is the cell size in pixels.
		l = 60;
		
		mov_yuka_compulsion_mode = 0;
		m = gctrl_map_png_idx_get(app);
		if(m == -1){
			return;
		}
		
		// Reads the tile at the cell centre, half a cell in from the position.
		hit_plc = map_ptn_no_get(app,app.gchr_x[cidx]+l/2,app.gchr_y[cidx]+l/2,MyukaTbl[m][2]);
		if((MyukaTbl[m][0] != -1 && hit_plc >= MyukaTbl[m][0] && hit_plc <= MyukaTbl[m][1])
		 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
			// Resets route control and the player's next position whenever an arrow applies or a
			// push is in progress.
			GSYS.route_ctrl_init(1);
			ply_next_pos_init(app);

			wk2 = 0;
			// When a push starts, the target's axis across the push is snapped to the nearest
			// cell, so y 95 becomes (95+30)/60*60 = 120. wk2 is set only once the character's own
			// position on that axis is a multiple of 60, and it is always 1 during a push.
			if(app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0){
				if((hit_plc == MyukaTbl[m][0] || hit_plc == MyukaTbl[m][0]+2)){
					app.gchr_object_y[cidx] = (short)((app.gchr_y[cidx]+l/2) / l * l);
				} else if((hit_plc == MyukaTbl[m][0]+1 || hit_plc == MyukaTbl[m][0]+3)){
					app.gchr_object_x[cidx] = (short)((app.gchr_x[cidx]+l/2) / l * l);
				}

				if((hit_plc == MyukaTbl[m][0]+1 || hit_plc == MyukaTbl[m][0]+3) && app.gchr_x[cidx] % l == 0
				|| (hit_plc == MyukaTbl[m][0] || hit_plc == MyukaTbl[m][0]+2) && app.gchr_y[cidx] % l == 0){
					wk2 = 1;
				}
			} else {
				wk2 = 1;
			}
			
			if(wk2 != 0){

				// Pattern first+0 pushes +60 in x (muki 0), +1 pushes -60 in y (muki 1), +2 pushes
				// -60 in x (muki 2), and +3 pushes +60 in y (muki 3). When gchr_flg bit 2048 is
				// set, mov_yuka_compulsion_mode forces the move below anyway.
				if(hit_plc == MyukaTbl[m][0]){
					app.mov_yuka_x[midx] = (short)l;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 0;
					if((app.gchr_flg[cidx] & 2048) != 0){		// スキップ中
						mov_yuka_compulsion_mode = 1;
					}
				} else if(hit_plc == MyukaTbl[m][0]+1){
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = (short)(l*-1);
					app.gchr_move_muki[cidx] = 1;
					if((app.gchr_flg[cidx] & 2048) != 0){		// スキップ中
						mov_yuka_compulsion_mode = 1;
					}
				} else if(hit_plc == MyukaTbl[m][0]+2){
					app.mov_yuka_x[midx] = (short)(l*-1);
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 2;
					if((app.gchr_flg[cidx] & 2048) != 0){		// スキップ中
						mov_yuka_compulsion_mode = 1;
					}
				} else if(hit_plc == MyukaTbl[m][0]+3){
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = (short)l;
					app.gchr_move_muki[cidx] = 3;
					if((app.gchr_flg[cidx] & 2048) != 0){		// スキップ中
						mov_yuka_compulsion_mode = 1;
					}
				
				} else if((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) != 0){		// 移動停止中

					// On a non-arrow tile with SYS_KEY_BUTTON_MOVE_END set, the push ends: the
					// offsets are cleared and flags 1024 and 64 are removed.
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= ~(1024|64);
				}
			}
		}
		

		if((app.gchr_flg[cidx] & 2048) == 0 || mov_yuka_compulsion_mode == 1){
			if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
				// Advances the target one cell along the offset and rounds it to the grid. For
				// example, x 118 plus 60 gives (178+30)/60*60 = 180.
				app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
				app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx]+l/2) / l * l);
				app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx]+l/2) / l * l);
				
				// Speed is 60/cel_move_cnt*2 in integer math; with cel_move_cnt 6 that gives 20.
				app.gchr_spd[cidx] = (short)(60 / cel_move_cnt * 2);
				app.gchr_flg[cidx] |= SYS_KEY_BUTTON_MOVE_END|64;
				
				if(cidx == app.plyIdx){
					// For the player, pending soft key changes and jidou_muki are cleared while
					// the floor moves it.
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.jidou_muki = -1;
				}
			}
		}
	
	}


	/********************************************************************
	 * 関数名	：	ice_yuka_mov_chk								*
	 * 内容　	：	氷床移動方向変更処理				*
	 * 引数１　:	進行方向											*
	 * 戻り値　：進行方向								*
	 *******************************************************************/
	int ice_yuka_mov_chk(GameLib app,int mvc){
	int m;
	int ofs_x, ofs_y;
	int i;
	
		// Diagonal directions 4, 5, 6 and 7 are each split into a one-cell x and y offset. Any
		// other value leaves both offsets at 0 and is returned unchanged.
		ofs_x = ofs_y = 0;
	
		if(mvc == 4){
			ofs_x = 60;
			ofs_y = -60;
		} else if(mvc == 7){
			ofs_x = 60;
			ofs_y = 60;
		} else if(mvc == 5){
			ofs_x = -60;
			ofs_y = -60;
		} else if(mvc == 6){
			ofs_x = -60;
			ofs_y = 60;
		}

		m = 0;
		// Tests the horizontal neighbour first. A result at or above atrWlk[1], or one with bit
		// 0x2000 set, counts as walkable. Every pass uses the same arguments, and any blocked
		// result ends the test with 0.
		for(i = 0;i < cel_move_cnt;i ++){
			m = mov_hit_chk(app,app.plyIdx,
			(short)(app.gchr_x[app.plyIdx]+ofs_x),
			app.gchr_y[app.plyIdx]
			,app.gchr_move_muki[app.plyIdx],0);
			
			if(m >= app.atrWlk[1] || (m & 0x2000) != 0){
				m = 1;				// 横方向移動可能
			} else {
				m = 0;
				break;
			}
		}
		// The vertical neighbour is tested only when the horizontal one is blocked, and a free
		// result there gives 2.
		if(m == 0){
			for(i = 0;i < cel_move_cnt;i ++){
				m = mov_hit_chk(app,app.plyIdx,
				app.gchr_x[app.plyIdx],
				(short)(app.gchr_y[app.plyIdx]+ofs_y)
				,app.gchr_move_muki[app.plyIdx],0);
				if(m >= app.atrWlk[1] || (m & 0x2000) != 0){
					m = 2;			// 縦方向移動可能
				} else {
					m = 0;
					break;
				}
			}
		}
		
		// 進行方向値取得
		if(m != 0){
			// When the horizontal side is free, 4 and 5 become 1 and 6 and 7 become 3. When only
			// the vertical side is free, 4 and 7 become 0 and 5 and 6 become 2. For example, 7
			// with the x side blocked and the y side free returns 0. If both sides are blocked,
			// mvc is returned as it was.
			if(mvc == 4){
				if(m == 1){
					mvc = 1;
				} else {
					mvc = 0;
				}
			} else if(mvc == 7){
				if(m == 1){
					mvc = 3;
				} else {
					mvc = 0;
				}
			} else if(mvc == 5){
				if(m == 1){
					mvc = 1;
				} else {
					mvc = 2;
				}
			} else if(mvc == 6){
				if(m == 1){
					mvc = 3;
				} else {
					mvc = 2;
				}
			}
		}
		
		return mvc;
	}

	/********************************************************************
	 * 関数名	：	ice_yuka_chk								*
	 * 内容　	：	滑り床を踏んだかチェック		*
	 * 引数１　:		*
	 * 戻り値　：単独移動ならば１							*
	 *******************************************************************/
	int ice_yuka_chk(GameLib app){
	int i,j,k,l;
	int ret;
	
		// Returns 1 when any tracked character's cell-centre tile matches the map's ice pattern.
		// Returns 0 when scr_hensu[460] is not positive, when mnuFlg bit 32 is set, or when no
		// tile matches.
		ret = 0;
		if(app.scr_hensu[460] <= 0){
			return 0;
		}
		
		if((app.mnuFlg & 32) == 0){
			
			for(i = 0;i < 2;i ++){
				j = app.mov_yuka_chk_chr[i];
				if(j != 200){
					// The player test compares slot index i with plyIdx, and it needs
					// scr_hensu[465] to be 0 and equipment effect 204 to be absent.
					if(i != app.plyIdx || (app.scr_hensu[465] == 0 && soubi_kouka_chk(app,-1,204) == 0)){
						k = gctrl_map_png_idx_get(app);
						l = map_ptn_no_get(app,app.gchr_x[j]+30,app.gchr_y[j]+30,KyukaTbl[k][1]);
						if(KyukaTbl[k][0] != -1 
						 || app.mov_yuka_x[i] != 0 || app.mov_yuka_y[i] != 0){
							if(l == KyukaTbl[k][0]){
								ret = 1;
								break;
							}
						}
					}
				}
			}
		}

		return ret;
	}

	/********************************************************************
	 * 関数名	：	ice_yuka_mov_chk								*
	 * 内容　	：	氷床移動判定処理				*
	 * 引数１　:		*
	 * 戻り値　：							*
	 *******************************************************************/
	void ice_yuka_mov_chk(GameLib app){
	int i,j;
	
		// Does nothing unless scr_hensu[460] is positive. Otherwise it passes each occupied slot
		// whose character has reached its target to ice_yuka_mov_chk_sub, using the same gating as
		// jidou_yuka_mov_chk but with effect 204 and scr_hensu[465].
		if(app.scr_hensu[460] <= 0){
			return;
		}

		for(i = 0; i < 2;i ++){
			j = app.mov_yuka_chk_chr[i];
			if(j != 200){
				if(i != app.plyIdx || (app.scr_hensu[465] == 0 && soubi_kouka_chk(app,-1,204) == 0)){
					if(app.gchr_object_x[j] == app.gchr_x[j] && app.gchr_object_y[j] == app.gchr_y[j]){
						ice_yuka_mov_chk_sub(app,j,i);
					}
				}
			}
		}
	}
}
