/*
 * Runs the strategy menu (formation, tactics and a third entry that is only unlocked when
 * tairetu_idx_get(app,5) is not -1), the system menu (save, load, skill, option, zukan, help and a
 * yes/no confirm), and the helpers for the paid-point shop. Each menu is a ctrl/draw/ret trio of
 * methods registered with add_menu; ctrl reads the joystick bitmasks and updates the selection
 * fields on app, draw renders from those fields, and ret handles backing out. The shop helpers
 * share fields such as memoPhaseKakinShop, actWaitGoKakinPointThread and retPhaGoKakinPointThread.
 * requestGoKakinPointThread saves the game, shows the save notice and arms a wait flag.
 * checkWaitGoKakinPointThread then calls goKakinPointThread once ctrlNotifySaveNow has finished
 * the notice and cleared codeNotifySaveNow.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	const int FILE_SAVE_TEST_MODE			= 0;
	/// <summary>
	/// Also used as the point-shop phase value for selGrp and kakin_shop_flg; getBitSysKakinPointIn
	/// maps it to bit 1 of sys_save[109].
	/// </summary>
	const int FILE_SAVE_ADDITION_MODE		= 2;

	// touch_mode
	const int KEY_TRG				= 0;

	/// <summary>
	/// Indexed by the mode argument of requestDrawButtonKakinPointShop and
	/// drawButtonKakinPointShop, so mode must be 0 or 1.
	/// </summary>
	LayoutItem[][] layoutItemButtonKakinPointShop	= {	// [0] 練成 [1] アイテム交換: 右下の魔精石購入ボタン (キー KEY_DIR_26)
		new LayoutItem[] { new LayoutItem(760, 548, 100, 100, 100, 100), new LayoutItem(2048, 0, 0, 190, 60, 100, KEY_DIR_26), new LayoutItem(293, 10, 14, 100, 100, 100, 100, KEY_DIR_26), new LayoutItem("魔精石購入", 48, 18, 20, 0xFFFFFF, 0, 0) },
		new LayoutItem[] { new LayoutItem(760, 548, 100, 100, 100, 100), new LayoutItem(2048, 0, 0, 190, 60, 100, KEY_DIR_26), new LayoutItem(293, 10, 14, 100, 100, 100, 100, KEY_DIR_26), new LayoutItem("魔精石購入", 48, 18, 20, 0xFFFFFF, 0, 0) },
	};

	/// <summary>
	/// Index into fukidasiShopMessageTable; changeSaveCharMsg keeps it in 0..Length-3.
	/// </summary>
	int idxSaveCharMsg				= 0;
	short[] st_bup04_ptn;
	string[] fukidasiShopMessageTable;

	// system画面
	const float TIME_SAVE_NOW_VISIBLE		= 1.0f;
	/// <summary>
	/// Besides the shared resets, this mode also clears isKoukokuClear.
	/// </summary>
	const int MODE_INIT_KAKIN_SHOP_ZERO		= 0;
	const int MODE_INIT_KAKIN_SHOP_OTHER	= 1;

	//====================================================================
	private void menu_senryaku_ctrl(GameLib app)
	{
		// A nouryoku_princess of -1 locks entry 2: selecting it only shows the dialog and runs no
		// init.
		int i,j,flg,nouryoku_princess;
		nouryoku_princess = tairetu_idx_get(app,5);
		flg = 0;
		// Touch tabs are only read while none of the joyCnt bits in 1225 are held; these include
		// the UP, DOWN, RIGHT and LEFT bits tested below. The key index minus 20 is the tab index
		// 0..2.
		if(((app.joyCnt & 1225L) == 0L) && (app.joyTrg & 120259084288L) != 0L){
			j = get_sc_key_idx(app.joyTrg & 120259084288L) - 20;
			// Tapping the tab that is already selected does nothing.
			if(j != app.selOpt){
				app.selOpt = j;
				snd_req_sub(app,24,1);
				if((app.selOpt == 2) && (nouryoku_princess == -1)){
					dialog(app,"現在この機能は解放されていません。");
				}
				else{
					app.sub_cock_draw_cancel_flg = 0;
					i = app.selOpt;
					// For example, tab 1 gives selMnu 19; the delegate index i picks narabi,
					// tactics or zukan init in that order.
					app.selMnu = 18 + app.selOpt;
					app.selOptSta = 0;
					app.selEqu = i;
					if(app.selOpt == 2){
						app.otomon_zukan_flg = true;
					}
					((Delegate[])new Delegate[]{new Delegate(menu_narabi_init),
											  new Delegate(menu_tactics_init),
											  new Delegate(menu_zukan_init)})[i].Invoke(app);
				}
				// selOptSta = 1 hands input to the tab's own ctrl on later frames. flg keeps this
				// frame in the tab-row branch, but no direction bit can be set there because the
				// joyCnt check above passed.
				flg = 1;
				app.selOptSta = 1;
			}
		}
		// selOptSta 0 means the cursor is on the tab row; otherwise input goes to the ctrl of the
		// active tab, and tab 2 has none here.
		if((app.selOptSta == 0) || (flg != 0)){
			if((app.joyCnt & 128L) != 0L){//UP
				snd_req_sub(app,23,1);
				i = app.selOpt - 1;
				app.selOpt = i;
				// UP wraps from 0 to 2, or to 1 while entry 2 is locked, so a locked tab is never
				// reached this way.
				if(i < 0){
					if(nouryoku_princess == -1){
						app.selOpt = 1;
					}
					else{
						i = 0x2;
						app.selOpt = 2;
					}
				}
				if((app.selOpt == 2) && (nouryoku_princess == -1)){
					dialog(app,"現在この機能は解放されていません。");
				}
				else{
					app.sub_cock_draw_cancel_flg = 0;
					i = app.selOpt;
					app.selMnu = 18 + app.selOpt;
					app.selEqu = i;
					if(app.selOpt == 2){
						app.otomon_zukan_flg = true;
					}
					((Delegate[])new Delegate[]{new Delegate(menu_narabi_init),
											  new Delegate(menu_tactics_init),
											  new Delegate(menu_zukan_init)})[i].Invoke(app);
				}
			}
			else if((app.joyCnt & 64L) != 0L){//DOWN
				snd_req_sub(app,23,1);
				i = app.selOpt + 1;
				app.selOpt = i;
				// DOWN wraps to 0 after 1 when entry 2 is locked, otherwise after 2.
				if(nouryoku_princess == -1){
					if(i >= 0x2){
						app.selOpt = 0;
						i = 0;
					}
				}
				else{
					if(i >= 3){
						app.selOpt = 0;
						i = 0;
					}
				}
				if((app.selOpt == 2) && (nouryoku_princess == -1)){
					dialog(app,"現在この機能は解放されていません。");
				}
				else{
					app.sub_cock_draw_cancel_flg = 0;
					i = app.selOpt;
					app.selMnu = 18 + app.selOpt;
					app.selEqu = i;
					if(app.selOpt == 2){
						app.otomon_zukan_flg = true;
					}
					((Delegate[])new Delegate[]{new Delegate(menu_narabi_init),
											  new Delegate(menu_tactics_init),
											  new Delegate(menu_zukan_init)})[i].Invoke(app);
				}
			}
			else if((app.joyCnt & 1L) != 0L){//RIGHT
				// RIGHT enters the tab content at its last row. Formation starts at leader_num_get
				// - 1, one less again when selOdr is nonzero; tactics starts at player_max, the
				// last of player_max+1 rows.
				app.selOptSta = 1;
				snd_req_sub(app,23,1);
				if(app.selOpt == 0){
					i = leader_num_get(app);
					app.selPos = (short)(i - 1);
					if(app.selOdr != 0){
						app.selPos = (short)(app.selPos - 1);
					}
					sel_ctrl_sub_init(app,2,(int)app.selPos,(int)app.player_max,1,0);
					// Two-step lookup: the value at scr_hensu[1211 + selPos] is an offset into the
					// table that starts at scr_hensu[699].
					app.selSubPos = (short)app.scr_hensu[(int)(699 + (int)app.scr_hensu[(int)(1211 + (int)app.selPos)])];
					app.selPosIdxX = 0;
					app.selPosIdxY = app.selPos;
				}
				else if(app.selOpt == 1){
					app.selSys = app.player_max;
					sel_ctrl_sub_init(app,0,(int)app.selSys,(int)(app.player_max+1),1,1);
					tactics_cur_init(app);
				}
			}
			else if((app.joyCnt & 8L) != 0L){//LEFT
				// LEFT enters the tab content at its first row instead.
				app.selOptSta = 1;
				snd_req_sub(app,23,1);
				if(app.selOpt == 0){
					app.selPos = 0;
					sel_ctrl_sub_init(app,2,(int)app.selPos,(int)app.player_max,1,0);
					app.selSubPos = (short)app.scr_hensu[(int)(699 + (int)app.scr_hensu[(int)(1211 + (int)app.selPos)])];
					app.selPosIdxX = 0;
					app.selPosIdxY = 0;
				}
				else if(app.selOpt == 1){
					app.selSys = 0;
					sel_ctrl_sub_init(app,0,0,(int)(app.player_max+1),1,1);
					tactics_cur_init(app);
				}
			}
		}
		else{
			if(app.selOpt == 0){
				menu_narabi_ctrl(app);
			}
			else if(app.selOpt == 1){
				menu_tactics_ctrl(app);
			}
		}
		return;
	}

	//====================================================================
	private void menu_senryaku_draw(GameLib app)
	{
		int wid,imgIdx,ox,oy,i,rgb,nouryoku_princess;
		int menu_num = 3;
		nouryoku_princess = tairetu_idx_get(app,5);

		int[] menu_base = new int[] {518, 421, 354};
		int[] menu_size = new int[] {70, 50, 70};

		int col = SYS_KEY_BUTTON_ON;
		// In this state only entry 2's button is drawn, in the middle slot (ox = 217 + 185 = 402).
		// No touch key is registered and no tab content is drawn.
		if(app.otomon_otachidai_flg || app.otomon_haken_flg){
			i = 1;
			ox = 217 + i*185;
			oy = 75;	// y位置
			__setColor(app,0xffffff);
			window_draw(app,ox,oy,154,55,col,0,100);
			i = menu_num-1;
			imgIdx = menu_base[i];
			wid = menu_size[i];
			draw_ptn_sub2(app,imgIdx,ox+12,oy+6,wid,wid,0,100,100,0,0,0,0,0,0);
			drawString_sub(app,menu_sel_ans_str_tbl[21][i],ox + 90,oy + 20,9);
		}
		else{
			for(i = 0; i < menu_num; i++){
				ox = 217 + i*185;
				oy = 75;	// y位置
				__setColor(app,0xffffff);
				rgb = 100;
				col = SYS_KEY_BUTTON_ON;
				// The selected tab gets bit 0x4000 in its window colour. It pulses yellow only
				// while sys_save[31] is set and the cursor is still on the tab row.
				if(i == app.selOpt){
					if((app.sys_save[31] != 0) && (app.selOptSta == 0)){
						rgb = icade_col_par_get();
						__setColor(app,0xffff00);
					}
					col = col | 0x4000;
				}
				// A locked entry is greyed, drawn at half brightness and given no touch key, so it
				// can't be tapped.
				if((nouryoku_princess == -1) && (i == 2)){
					__setColor(app,0x949494);
					rgb = rgb / 2;
				}
				else{
					sys_key_req(KEY_DIR_20 + i,ox,oy,154,55,1,2);
				}
				window_draw(app,ox,oy,154,55,col,0,rgb);
				imgIdx = menu_base[i];
				wid = menu_size[i];
				draw_ptn_sub2(app,imgIdx,ox+12,oy+6,wid,wid,0,100,rgb,0,0,0,0,0,0);
				drawString_sub(app,menu_sel_ans_str_tbl[21][i],ox + 90,oy + 26,9);
			}
			if(app.selOpt == 0){
				menu_narabi_draw(app);
			}
			else if(app.selOpt == 1){
				menu_tactics_draw(app);
			}
		}

		return;
	}

	//====================================================================
	private void menu_senryaku_ret(GameLib app)
	{
		// Back is ignored while an effect plays; menu_ret_snd_cancel_flg is set instead.
		if(app.efe_draw_flg == 0){
			// An open confirm (genCnt) is closed first, before the menu itself.
			if(app.genCnt != 0){
				app.genCnt = 0;
			}
			else if(app.btl_jump == 0){
				// Snapshot of delegate_idx. If the tab's ret popped a menu, the value changes and
				// the field-menu state is restored below with selMnu 6.
				int flg = delegate_idx;
				if(app.selOpt == 0){
					menu_narabi_ret(app);
				}
				else if(app.selOpt == 1){
					menu_tactics_ret(app);
				}

				if(flg != delegate_idx){
					app.image_ptn[1] = (short)get_ply_ptn(app,(int)app.scr_hensu[1219]);
					app.sftKeyChg2 = 0;
					app.selMnu = 6;
					sel_ctrl_sub_init(app,2,6,0xa,5,1);
					app.selGrp = 0;
					app.selSys = 0;
					app.selOpt = 0;
					app.selEqu = 0;
				}
			}
			// 戦闘中の呼出しか
			else{
				// Called from battle: the battle command cursor is restored with 5 entries when
				// scr_hensu[1] < 95, else 4, before the menu is killed.
				app.btl_jump = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 6;
				if(app.scr_hensu[1] < 95){
					sel_ctrl_sub_init(app,0,app.selBtlBk,5,1,1);
				}
				else{
					sel_ctrl_sub_init(app,0,app.selBtlBk,4,1,1);
				}
				app.ply_stat_draw_flg = 1;
				app.sync_time = 80;
				app.ply_stat_draw_flg = 2;
				shared_data.key_spr_not_draw = 1;
				shared_data.sys_window_flg = shared_data.sys_window_flg | 32;
				kill_menu();
			}
		}
		else{
			menu_ret_snd_cancel_flg = 1;
		}
	}

	//====================================================================
	private void menu_sys_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		app.selOpt = 0;
		// The phase and BGM are kept so the game can return to them after the system menu.
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = shared_data.bgm_no;
		app.genCnt = 0;
		app.ttlDsp = 0;
		// save_item_make fills sav_tmp_dat. ttlDsp becomes 1 if any of the first five slots has a
		// nonzero first value, and ttlDsp gates the Load entry (index 1).
		save_item_make(app);
		for(int i = 0; i < 5; i++){
			if(app.sav_tmp_dat[i][0] != 0){
				app.ttlDsp = 1;
				break;
			}
		}
		sel_ctrl_sub_init(app,2,app.selSys,0x7,4,1);
		add_menu(new Delegate(menu_sys_ctrl),
			  new Delegate(menu_sys_draw),
			  new Delegate(menu_sys_ret));
		return;
	}

	//====================================================================
	private void menu_sys_ctrl(GameLib app)
	{
		int i;
		int flg = 0;
		if(app.efe_draw_flg == 0){
			// Touch input is read only while no direction key is held. A released tap on an entry
			// both selects it and sets flg, so it opens in the same frame.
			if((app.joyCnt & 1225L) == 0L){
				if(app.genCnt == 0){
					if((app.joyOldOffTrg & 4177920L) != 0L){
						i = get_sc_key_idx(app.joyOldOffTrg & 4177920L);
						if(app.selSys != i){
							app.selSys = i;
							sel_ctrl_sub_init(app,2,app.selSys,0x7,4,1);
							flg = 1;
						}
						else{
							flg = 1;
						}
					}
				}
				else if((app.joyOldOffTrg & 49152L) != 0L){
					i = get_sc_key_idx(app.joyOldOffTrg & 49152L);
					if(app.selAsk != i){
						app.selAsk = i;
						if(touch_mode == KEY_TRG){
							snd_req_sub(app,23,1);
						} else{
							flg = 1;
						}
					} else {
						flg = 1;
					}
				}
			}
			if(((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (flg != 0)){
				// Load with no save data, or an entry for which sub_menu_lock_chk returns 0, is
				// ignored.
				if((app.selSys == 1) && (app.ttlDsp == 0)){
				}
				else if(sub_menu_lock_chk(app,app.selSys) != 0){
					snd_req_sub(app,24,1);
					if(app.genCnt == 0){
						// Entries 0..5 open a submenu with selMnu = selSys + 10; for example,
						// skill (2) gives 12 and sets gattai_list_flg. Entry 6 opens the yes/no
						// confirm with the cursor on 0.
						if(app.selSys != 6){
							app.not_flip_cnt = 1;
							app.selMnu = app.selSys + 10;
							Delegate[] cb = new Delegate[]{new Delegate(menu_save_init),	// 0
													   new Delegate(menu_load_init),		// 1
													   new Delegate(menu_skill_init),		// 2
													   new Delegate(menu_option_init),		// 3
													   new Delegate(menu_zukan_init),		// 4
													   new Delegate(menu_help_init),		// 5
													   null};								// 6
							if(app.selMnu == 12) {
								app.gattai_list_flg = true;
							}
							cb[app.selSys].Invoke(app);
						}
						else{
							app.selAsk = 0;
							app.genCnt = 1;
						}
					}
					else if(app.selAsk != 0){
						efe_set(app,14,10,0,0,0);
					}
					else{
						app.genCnt = 0;
					}
				}
			}
			else if(app.genCnt == 0){
				app.selSys = sel_ctrl(app);
			}
			else if((app.joyCnt & 192L) != 0L){
				// Parsed as (selAsk + 1) & 1, so it toggles between 0 and 1.
				app.selAsk = app.selAsk + 1 & 1;
				snd_req_sub(app,23,1);
			}
		}
		else{
			disp_efe_ctrl(app);
			// Bit 128 marks the end of the effect. Unless selEqu is 1, points spent in battle
			// (btl_shouhi_agp_num) are added back to the balance, every menu is closed and gamPha
			// becomes 5.
			if((app.efe_draw_flg & 128) != 0){
				app.efe_draw_flg = 0;
				if(app.selEqu == 1){
					app.selEqu = 0;
				}
				else{
					if((app.btl_jump != 0) && (app.btl_shouhi_agp_num != 0)){
						kakin_dat_add(app,app.btl_shouhi_agp_num,1);
						kakin_point_update(app);
						app.btl_shouhi_agp_num = 0;
					}
					kill_menu_ret_all(app);
					app.gamPha = 5;
				}
			}
		}
		return;
	}

	//====================================================================
	private void menu_sys_draw(GameLib app)
	{
		// x,y pairs for the seven buttons. tmp holds the x of each label image: four on the upper
		// row (y 63) and three on the lower row (y 249).
		int[] pos_tbl = new int[]{150,102,  331,124,  512,124,  693,105,  241,301,  422,312,  603,303};
		int[] tmp   = new int[]{200,380,562,742, 290,470,652};

		int i, rgb, ofs, x, y;

		draw_ptn_sub2(app,485,7,64,100,100,0,100,0,0,0,0,0,0,0);
		draw_ptn_sub2(app,485,7,250,100,100,0,100,0,0,0,0,0,0,0);
		draw_ptn(app,485,5,62);
		draw_ptn(app,485,5,248);
		if(app.genCnt == 0){
			for(i = 0; i < 7; i++){
				x = (int)pos_tbl[i*2];
				y = (int)pos_tbl[i*2 + 1];
				rgb = 100;
				if((i == app.selSys) && (app.sys_save[31] != 0)){
					rgb = icade_col_par_get();
				}
				// The same cases that menu_sys_ctrl ignores are dimmed here.
				if(((i == 1) && (app.ttlDsp == 0)) || (sub_menu_lock_chk(app,i) == 0)) {
					// Disabled entries are scaled to 50 percent brightness.
					rgb = rgb * 50 / 100;
				}
				// ofs is forced to 0 while dialogFlg is set.
				ofs = 14 + i;
				if(app.dialogFlg != 0){
					ofs = 0;
				}
				draw_menu_icon_button(app,fld_menu_idx_tbl[i + 10], x, y, 100, ofs, 100, rgb, i + 10);
				// Label images are 586..589 for the upper row and 582..584 for the lower row.
				if(i < 4){
					draw_ptn(app,586 + i,(int)(tmp[i] + 15),63);
				}
				else{
					draw_ptn(app,582 + i - 4,(int)(tmp[i] + 15),249);
				}
			}
		}
		else{
			sel_window_draw(app,5,220,menu_sel_str_tbl[4],menu_sel_ans_str_tbl[4],2,app.selAsk,14,0);
		}
		if(app.efe_draw_flg != 0){
			efe_draw(app);
		}
		return;
	}

	//====================================================================
	private void menu_sys_ret(GameLib app)
	{
		// Same order as menu_senryaku_ret: an effect blocks back, and a confirm closes first.
		// After that, kill_menu runs in both the town and the battle paths.
		if(app.efe_draw_flg == 0){
			if(app.genCnt != 0){
				app.genCnt = 0;
			}
			else{
				// 通常(町)呼出しか
				if(app.btl_jump == 0){
					app.sftKeyChg2 = 0;
					// Puts the field menu cursor (10 entries) back on the entry this menu was
					// opened from.
					sel_ctrl_sub_init(app,2,app.selMnu,0xa,5,1);
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				}
				// 戦闘中の呼出しか
				else{
					app.btl_jump = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;
					if(app.scr_hensu[1] < 95){
						sel_ctrl_sub_init(app,0,app.selBtlBk,5,1,1);
					}
					else{
						sel_ctrl_sub_init(app,0,app.selBtlBk,4,1,1);
					}
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;
					shared_data.sys_window_flg = shared_data.sys_window_flg | 32;
				}
				kill_menu();
			}
		}
		else{
			menu_ret_snd_cancel_flg = 1;
		}
	}
    
	//====================================================================
	private void initKakinShop(GameLib app, int mode)
	{
		if(mode == MODE_INIT_KAKIN_SHOP_ZERO)
		{
			isKoukokuClear	= false;
		}

		// 課金入力
		indexAutoSaveKakinShop	= -1;
		// -1 means no value for the save slot, the remembered phase and the return phase.
		memoPhaseKakinShop		= -1;
		isDrawButtonKakinPointShop	= false;
		isCheckKakinPoint			= false;
		actWaitGoKakinPointThread	= false;
		retPhaGoKakinPointThread	= -1;
	}

	private void exitKakinShop(GameLib app)
	{
		// Releases image slot 55, which setupSaveChar loads.
		freeSaveChar(app);
		initKakinShop(app, MODE_INIT_KAKIN_SHOP_ZERO);
	}

	private void requestSaveKakinShop(GameLib app, bool bdraw = false)
	{
		int idxKakinSave = indexAutoSaveKakinShop;
		// Does nothing while the index is -1, the value initKakinShop leaves.
		if(idxKakinSave != -1)
		{
			// Play time is measured before startGameTime is reset. It is then written to the
			// chosen slot and to slot 3, and kakin_hensu is saved to file 6 before the balance and
			// analytics are updated.
			long val = now_get_game_time(app);
			app.startGameTime = currentTimeMillis();
			game_save(app,val,idxKakinSave);
			game_save(app,val,3);
			data_idx_save_short(app,app.kakin_hensu,6,0,app.kakin_hensu.Length);
			kakin_point_update(app);
			analytics_item_send(app);
			requestNotifySaveNow(app, bdraw);
		}
	}

	private void startCheckKakinPoint(GameLib app, int pha)
	{
		// Only the point-shop phase records a baseline balance for isBuyKakinPoint.
		if(pha == FILE_SAVE_ADDITION_MODE)
		{
			isCheckKakinPoint	= true;
			memoKakinPoint		= kakin_dat_get(app);
		}
	}

	private bool isBuyKakinPoint(GameLib app)
	{
		bool	rslt = false;
		// True once the check is armed, no request is pending (kakin_req_flg 0), and the balance
		// has risen above the baseline.
		if(isCheckKakinPoint && (kakin_req_flg == 0) && memoKakinPoint < kakin_dat_get(app))
		{
			rslt = true;
		}

		return rslt;
	}

	private bool isKakinShop(GameLib app)
	{
		return (app.kakin_shop_flg != 0);
	}

	private bool isActiveKoukoku(GameLib app)
	{
		return	! ad_disable_chk();
	}

	private void menu_koukoku_clear_init(GameLib app)
	{
		menu_kakin_save_init(app);
		// Set after the init so that nothing in that init path clears it afterwards.
		isKoukokuClear	= true;
	}

	private void menu_kakin_save_init(GameLib app)
	{
		if(app.kakin_shop_flg == 0)
		{
			menu_kakin_init(app);
		}

		// The save-character shop opens only while sys_save[47] is nonzero; kakin_shop_flg then
		// becomes 2.
		if(app.sys_save[47] != 0)
		{
			initKakinShop(app, MODE_INIT_KAKIN_SHOP_OTHER);
			setupSaveChar(app);
			kakin_menu_save_init(app, FILE_SAVE_ADDITION_MODE);

			app.kakin_shop_flg = FILE_SAVE_ADDITION_MODE;
		}
 	}

	private void returnKakinTopMenu(GameLib app)
	{
		app.sftKeyChg = 4;
		app.selSys = 0;
		kakin_sel_ctrl_init(app,app.selGrp);
	}

	private void changePhaseItemShop(GameLib app)
	{
		app.selItm = 2;
		app.selAsk = 0;
		// Keeps the balance and a copy of the first 7000 scr_flg entries in mem_flg_btl.
		app.keep_kakin_point = kakin_dat_get(app);
		for(int i = 0; i < 7000; i++){
			app.mem_flg_btl[i] = app.scr_flg[i];
		}
	}

	private void changePhaseKakinShop(GameLib app, int pha)
	{
		app.selGrp = pha;
		app.selSys = 1;
	}

	private void changePhasePointShop(GameLib app)
	{
		// Remembers the current group so that returnPhasePointShop can go back to it.
		memoPhaseKakinShop	= app.selGrp;
		app.selGrp			= FILE_SAVE_ADDITION_MODE;

		int idxBit	= getBitSysKakinPointIn(app.selGrp);
		// The bit is set by goKakinPointThread on the first visit. On later visits the jump is
		// requested at once, and that request puts selGrp back to the remembered group.
		if ((app.sys_save[109] & idxBit) != 0) {
			requestGoKakinPointThread(app, app.selGrp, memoPhaseKakinShop);
		}
	}

	private void returnPhasePointShop(GameLib app)
	{
		// Without a remembered group, this returns to the shop top (selSys 0, sftKeyChg 4).
		if(memoPhaseKakinShop != -1)
		{
			app.selGrp			= memoPhaseKakinShop;
			memoPhaseKakinShop	= -1;
		}
		else
		{
			app.selSys = 0;
			app.sftKeyChg = 4;
		}
	}

	private int getBitSysKakinPointIn(int idx)
	{
		int rslt	= 0;
		// Maps phase 2 to bit 1 and phase 3 to bit 2 of sys_save[109]; other phases give 0, which
		// disables the first-visit record.
		if(idx == 2)
		{
			rslt = 1;
		}
		else if(idx == 3)
		{
			rslt = 2;
		}

		return rslt;
	}

	private bool isWaitGoKakinPointThread()
	{
		return actWaitGoKakinPointThread;
	}

	private void checkWaitGoKakinPointThread(GameLib app)
	{
		// The jump waits until the save notice has ended, then runs once and clears the flag.
		if(actWaitGoKakinPointThread && (! isDrawNotifySaveNow()))
		{
			goKakinPointThread(app, retPhaGoKakinPointThread);
			actWaitGoKakinPointThread	= false;
		}
	}

	private void requestGoKakinPointThread(GameLib app, int selGrp, int retPha = -1)
	{
		int jump;
		if(retPha != -1)
		{
			app.selGrp = retPha;
		}
		else
		{
			app.selSys = 0;
		}

		// Group 3 gives jump 2 and all other groups give 1. goKakinPointThread turns this into
		// kakin_req_flg 7 or 6.
		if(selGrp == 3)
		{
			jump	= 2;
		}
		else
		{
			jump	= 1;
		}

		app.kakin_jump_flg	= (short)jump;
		// Saves with the dimmed overlay; the jump itself is deferred through
		// checkWaitGoKakinPointThread.
		requestSaveKakinShop(app, true);
		actWaitGoKakinPointThread	= true;
		retPhaGoKakinPointThread	= retPha;
	}

	private void goKakinPointThread(GameLib app, int retPha = -1)
	{
		//Z mediation
		if(app.review_flg == 0)
		{
			interstitial_request_cancel_flg = 1;
		}
		// A kakin_jump_flg of 3 issues no request here.
		if((app.review_flg == 0) && (app.kakin_jump_flg != 3))
		{
			kakin_req_flg = app.kakin_jump_flg + 5;
			back_draw_cnt = 3;
		}

		int pha;
		if(retPha != -1)
		{
			// With a return phase the request is forced to 6 and the point-shop phase (2) is used
			// for the balance check and the first-visit bit.
			kakin_req_flg = 6;
			app.selGrp = retPha;
			pha = FILE_SAVE_ADDITION_MODE;
		}
		else
		{
			app.selSys = 0;
			pha = app.selGrp;
		}
		app.kakin_jump_flg = 0;

		if(app.kakin_shop_flg == 0)
		{
			app.mnuFlg = 0;
			// Clears bit 5 (value 32) of cptDrw.
			app.cptDrw &= -33;	//0xffffffdf
			app.scr_hensu[258] = 0;
		}
		else
		{
			// An open shop is set to state 1.
			app.kakin_shop_flg = 1;
		}

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		if(app.review_flg != 0)
		{
			review_jump_set(app);
		}
		else		//Z mediation
		{
			startCheckKakinPoint(app, pha);
		}

		kakin_sel_ctrl_init(app,app.selGrp);

		int bitIdx = getBitSysKakinPointIn(pha);
		// Records the first visit to this phase and saves sys_save at once, which makes later
		// visits in changePhasePointShop jump straight in.
		if((bitIdx != 0) && ((app.sys_save[109] & bitIdx) == 0))
		{
			app.sys_save[109] |= (sbyte)bitIdx;
			data_idx_save(app,app.sys_save,0,0, SYS_KEY_BUTTON_ON);
		}
	}

	// セーブ通知用
	private void initNotifySaveNow(GameLib app)
	{
		codeNotifySaveNow	= string.Empty;
		timerNotifySaveNow	= 0f;
	}

	private void requestNotifySaveNow(GameLib app, bool bdraw = false)
	{
		string				code	= "NotifySaveNow";
		Pos2Int				pos;
		Pos2Int				sca;
		int					alp;
		int					alp2;
		int					rgbWk;

		pos	= new Pos2Int(0, 574);
		sca	= new Pos2Int(100, 100);
		alp	= 0;
		alp2	= 100;
		rgbWk	= 0xffffff;

		codeNotifySaveNow = code;
		// Fades the notice at (0,574) from alpha 0 to 100 over 0.25 s. The timer is 1.0 s, so
		// ctrlNotifySaveNow starts the fade-out at 0.75 s.
		reqImgCtrl(code, pos, sca, alp, rgbWk, 0f, "easeOutExpo");
		reqImgCtrl(code, pos, sca, alp2, rgbWk, 0.25f, "easeOutExpo");
		setTimer(ref timerNotifySaveNow, TIME_SAVE_NOW_VISIBLE);

		if(bdraw)
		{
			string	codeFill	= "FillRect";
			// Full-screen black rectangle, shifted by the screen offset, that fades to alpha 50.
			pos	= new Pos2Int(-screen_ofx, -screen_ofy);
			sca	= new Pos2Int(screen_width, screen_height);
			alp	= 0;
			alp2	= 50;	//50
			rgbWk	= 0x000000;

			reqImgCtrl(codeFill, pos, sca, alp, rgbWk, 0f, "easeOutExpo");
			reqImgCtrl(codeFill, pos, sca, alp2, rgbWk, 0.25f, "easeOutExpo");
		}
	}

	private bool isDrawNotifySaveNow()
	{
		return	! codeNotifySaveNow.Equals(string.Empty);
	}

	private void ctrlNotifySaveNow(GameLib app)
	{
		if(isDrawNotifySaveNow())
		{
			string		codeFill	= "FillRect";

			countdownTimer(ref timerNotifySaveNow);

			ImgCtrl ictrl = getClassImgCtrl(codeNotifySaveNow);
			ImgCtrl bctrl = getClassImgCtrl(codeFill);
			if(ictrl != null)
			{
				if(bctrl != null)
				{
					drawFillRect(bctrl);
				}

				drawNotifySaveNow(app, ictrl);
				// Once the target is still 100 and 0.25 s or less remain, both images are
				// retargeted to alpha 0 over the time left. After that alpDst is 0, so this runs
				// only once.
				if((ictrl.alpDst == 100) && (timerNotifySaveNow <= 0.25f))
				{
					int	setting	= 0;
					reqImgCtrl(codeNotifySaveNow, ictrl.pos, ictrl.sca, setting, ictrl.rgb, timerNotifySaveNow, "easeOutExpo");
					if(bctrl != null)
					{
						reqImgCtrl(codeFill, bctrl.pos, bctrl.sca, setting, bctrl.rgb, timerNotifySaveNow, "easeOutExpo");
					}
				}
			}

			// The notice ends when the timer completes or its image control is gone. Both images
			// are then released and the code is cleared, which releases
			// checkWaitGoKakinPointThread.
			if(ictrl == null || isCompletedTimer(ref timerNotifySaveNow))
			{
				offImgCtrl(codeNotifySaveNow);
				offImgCtrl(codeFill);
				codeNotifySaveNow	= string.Empty;
				timerNotifySaveNow	= 0f;
			}
		}
	}

	private void drawNotifySaveNow(GameLib app, ImgCtrl ictrl)
	{
		int imgVikei	= 451;
		int imgFlower	= 446;
		int imgFont		= 447;

		int x;
		int y;
		Pos2Int	pos;
		Pos2Int	sca; 
		int alp;
		int rgb;

		if(ictrl != null){
			// vikei -----------------------------
			x	= ictrl.pos.x;
			y	= ictrl.pos.y;
			sca	= ictrl.sca;
			alp	= ictrl.alp;
			rgb	= 100;
			{
				pos	= new Pos2Int(60, 20);

				draw_ptn_sub2(app, imgVikei, x+pos.x, y+pos.y, sca.x, sca.y, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
			}

			// Flower ----------------------------
			{
				pos	= new Pos2Int(0, 0);
				// Rotates in 20-degree steps through 0..340; for example, sysTim 25 gives 7 * 20 =
				// 140.
				int angle	= app.sysTim % 18 * 20;
				draw_ptn_sub2(app, imgFlower, x+pos.x, y+pos.y, sca.x, sca.y, 0, alp, rgb, 0, 0, 0, 0, angle, 0);
			}

			// font ------------------------------
			{
				pos	= new Pos2Int(208, -8);

				draw_ptn_sub2(app, imgFont, x+pos.x, y+pos.y, sca.x, sca.y, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
			}
		}
	}

	private void drawFillRect(ImgCtrl bctrl)
	{
		fillRectRGB(bctrl.pos.x, bctrl.pos.y, bctrl.sca.x, bctrl.sca.y, bctrl.GetRGBA(), 0, 1);
	}

	private void requestDrawButtonKakinPointShop(GameLib app, int mode)
	{
		isDrawButtonKakinPointShop	= true;
		// A tap only opens the point shop while the balance is below 15000.
		if((kakin_dat_get(app) < 15000) && isKeyOnLayoutItem(app.joyOldOffTrg, layoutItemButtonKakinPointShop[mode]))
		{
			snd_req_sub(app,24,1);
			changePhasePointShop(app);
		}
	}

	private void drawButtonKakinPointShop(GameLib app, bool active = false, int mode = 0)
	{
		// The flag is cleared after drawing, so the button must be requested again every frame to
		// stay visible.
		if(isDrawButtonKakinPointShop) 
		{
			int		rgb			= 100;
			int		alp			= 100;
			int		alp2		= 50;	//50
			int		rgb2		= 0xffffff;

			bool	isActive	= false;
			// At 15000 points or more the button is drawn inactive at alpha 50.
			if(kakin_dat_get(app) < 15000)
			{
				isActive	= true;
				alp2		= 100;
			}

			if(active)
			{
				alp2	= alp2 * icade_col_par_get() / 100;
				rgb2	= 0xffff00;
			}

			drawLayoutItem(app, layoutItemButtonKakinPointShop[mode], isActive, rgb, alp, alp2, rgb2, 0, 0, false, true);
			isDrawButtonKakinPointShop		= false;
		}
	}

	private void setupSaveChar(GameLib app)
	{
		image_ptn_set_name_png(app,"set1",55,st_bup04_ptn,793,17,120);
		changeSaveCharMsg(app);
		changeSaveCharHyo(app);
	}

	private void changeSaveCharMsg(GameLib app)
	{
		// Cycles through all but the last two messages; for example, Length 6 cycles 0..3. Length
		// must exceed 2, because a modulo by zero throws.
		idxSaveCharMsg	= (idxSaveCharMsg + 1) % (fukidasiShopMessageTable.Length - 2);
	}

	private void changeSaveCharHyo(GameLib app)
	{
		int[] tableHyoPat	= new int[] {0, 1, 2, 3, 4};
		int prevIdxSaveCharHyo	= idxSaveCharHyo;
		// Rerolls until the new expression differs from the previous one.
		while(prevIdxSaveCharHyo == idxSaveCharHyo)
		{
			idxSaveCharHyo	= srnd(app) % tableHyoPat.Length;
		}
	}

	private void freeSaveChar(GameLib app)
	{
		image_delete(app, 55);
	}

	private void drawSaveChar(	GameLib app,
						int x, int y, RectInt win,
						int fukidashi_ofs_y,
						int keyMsg
						)
	{
		int	ch_x, ch_y;
		int rgb;
		int alp;
		int sca;
		int imgIdx;
		int cur_wid, cur_hei;

		Pos2Int		pos;

		Pos2Int[]	defTablePosSC = new Pos2Int[]{new Pos2Int(72, 18), new Pos2Int(315, 18), new Pos2Int(698, 0), new Pos2Int(842, 396)};

		// A keyMsg of 0 disables both the message-change tap and the touch area on the ground
		// image.
		if((keyMsg != 0) && ((app.joyTrg & (1L << keyMsg)) != 0L))
		{
			snd_req_sub(app, 24, 1);
			changeSaveCharMsg(app);
		}

		// The current font size is kept in col and restored at the end.
		int						col = font_size;
		sca		= 100;
		alp		= 100;
		rgb		= 100;

		// 女キャラ(背景)
		pos	= defTablePosSC[2];
		ch_x	= x + pos.x;
		ch_y	= y + pos.y;
		drawShopChar(app, ch_x, ch_y, 
				win, 7,
				keyMsg);

		// 女キャラ前地形
		pos	= defTablePosSC[0];
		ch_x	= x + pos.x;
		// The speech bubble below is drawn relative to this ground position, so it also moves with
		// fukidashi_ofs_y.
		ch_y	= y + pos.y + fukidashi_ofs_y;
		imgIdx	= 448;
		cur_wid = get_ptn_width(app, imgIdx);
		cur_hei = get_ptn_height(app, imgIdx);
		draw_ptn_sub2(app, imgIdx, ch_x, ch_y, sca, sca, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
		if(keyMsg != 0)
		{
			sys_key_req(keyMsg,ch_x,ch_y,cur_wid,cur_hei,1,2);
		}

		// 女キャラ吹き出し	
		pos	= defTablePosSC[1];
		int msgCol	= 0xffff;
		int idx		= idxSaveCharMsg;

		setFont(0, 20);
		int fontHei	= font_size + 6;
		int flag	= get_put_flg(1,0,0,0);
		_code_drawString(app,fukidasiShopMessageTable[idx],0,0xffff,ch_x + pos.x,ch_y + pos.y,flag,0xffff,fontHei,msgCol);

		// 女キャラ表情
		pos	= defTablePosSC[3];
		ch_x	= x + pos.x;
		ch_y	= y + pos.y;
		imgIdx	= 449;	// 女キャラの表情
		// The expression image is centred on its table position.
		draw_ptn_sub2(app,imgIdx, ch_x - (get_ptn_width(app,imgIdx)/2), ch_y - (get_ptn_height(app,imgIdx)/2), sca, sca, 0, alp, rgb, 0, 0, 0, 0, 0, 0);

		// restore font
		setFont(0, col);

		return;
	}

	private void drawShopChar(GameLib app,
								int x, int y,
								RectInt win,
								int b_ptn,
								int keyMsg
								)
	{
		int SAVE_CHAR_KEY		= KEY_DIR_10;

		// KEY_DIR_10 changes the expression and is also passed as the sound id.
		if((app.joyTrg & (1L << SAVE_CHAR_KEY)) != 0L){
			snd_req_sub(app,SAVE_CHAR_KEY,1);
			changeSaveCharHyo(app);
		}

		int bg_type	= 4;
		int h_type	= 0;
		int bg_ptn	= b_ptn;
		int hyo_ptn	= idxSaveCharHyo;
		int blortn	= 0;
		// The touch key is passed only when keyMsg is nonzero, matching drawSaveChar.
		if(keyMsg != 0)
		{
			menu_bup_draw_sub(app, x, y, bg_type, bg_ptn, hyo_ptn, blortn, h_type, -1, SAVE_CHAR_KEY, FILE_SAVE_TEST_MODE, FILE_SAVE_TEST_MODE, FILE_SAVE_TEST_MODE);
		}
		else
		{
			menu_bup_draw_sub(app, x, y, bg_type, bg_ptn, hyo_ptn, blortn, h_type, -1, FILE_SAVE_TEST_MODE, FILE_SAVE_TEST_MODE, FILE_SAVE_TEST_MODE, FILE_SAVE_TEST_MODE);
		}
	}
}
