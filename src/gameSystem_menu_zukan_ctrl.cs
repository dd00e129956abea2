/*
 * Runs the encyclopedia and familiar menu from repeated calls. Each call handles one of three
 * states: it finishes a pending field placement, plays back an effect until its clear bit appears,
 * or reads input. Input is read in one of two modes. With selUse at 0 the player browses the list:
 * shortcut keys, tab changes, cursor moves and sub-menus. With selUse at 1 the player picks a
 * target slot in selOdr for the chosen familiar. All state lives in app fields such as itemIdx,
 * itemIdxSta, selGrp, selAsk, selOpt, selOptSta and genCnt, so each call carries on from where the
 * previous call stopped.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Pattern array passed to image_ptn_set_name_png when familiar 36 is loaded into the view.
	/// </summary>
	private short[] bup11_ptn;
	/// <summary>
	/// Pattern array passed to image_ptn_set_name_png when familiar 37 is loaded into the view.
	/// </summary>
	private short[] bup12_ptn;
	/// <summary>
	/// Every entry is 1, so in the encyclopedia view only group 999 and the mirror check change the
	/// model size.
	/// </summary>
	private float[,] mon_zukan_scale_tbl = { { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f }, { 1f, 1f } };	// 図鑑のモデルの大きさ {x, y} (行は zukan_mon_cam_tbl と同じモデル番号)
	/// <summary>
	/// Index 4 is the highest; for example a rarity value of 9 gives (9-1)/2 = 4 and a base of 50.
	/// </summary>
	private short[] otomon_get_gcoin_tbl = { 10, 20, 30, 40, 50 };	// 派遣の報酬の基本額 (レア度 otomon_para_tbl[7] の (半星-1)/2 ごと)

	/// <summary>
	/// The caller has to keep calling this method, because model loading waits on the genCnt
	/// countdown and a field placement is finished on the call after it is confirmed.
	/// </summary>
	void menu_zukan_ctrl(GameLib app){			// メニュー(図鑑使い魔に関する制御)

		// Set by shortcut keys so that the confirm branches further down run as if Select had been
		// pressed.
		int zukan_again;
		int select;
		int w;
		int wk;

		select	= 0;										// 選択フラグ
		zukan_again	= 0;									// 再描画フラグ

		// This flag is raised in target selection just before menu_zukan_ret, so the placement
		// itself runs on the next call.
		if( app.otomon_otachidai_set_flg ){					// 使い魔畑
			app.otomon_otachidai_set_flg = false;			// 「使い魔畑にセット」フラグをオフ
			// An entry of 9999 is the entry that removes the current occupant; any other entry is
			// a familiar id.
			if( app.have_item_list[app.itemIdx] != 9999 ){
				// The slot stores the id plus one, so that 0 or -1 can mean an empty field slot.
				app.scr_hensu[ 3696 + app.selCurPos ] = (short)( app.have_item_list[app.itemIdx] + 1 );
				app.scr_hensu[ 3744 + app.selCurPos ] = 10;
				dialog( app, app.menu_one_page_data[app.itemIdx] + "\u3000を配置した！" );
				otomon_img_get( app, app.scr_hensu[ 3696 + app.selCurPos ]-1, 0, 1, 1, 1, app.selCurPos+1 );
			}
			else{
				// The stored value is id+1, so one is subtracted before looking up the name.
				dialog( app, otomon_name[app.scr_hensu[ 3696 + app.selCurPos ]-1] + "\u3000を配置から外した。" );
				app.scr_hensu[ 3696 + app.selCurPos ] = -1;
			}
			// The slot's value at 3708 is reset both when placing and when removing.
			app.scr_hensu[ 3708 + app.selCurPos ] = 0;
			menu_zukan_ret( app );
		}
		else if( app.efe_draw_flg == 0 ){					// エフェクト情報が無い場合
			if( app.selUse == 0 ){							// 図鑑・使い魔表示中
				// Shortcut, detail and tab keys are only handled while none of the masked
				// held-input bits are set.
				if( (app.joyCnt&1225L) == 0 ){			// 左右入力(だけ)の場合
					if( (app.joyOldOffTrg&12582912L) != 0 ){							// 速唱の呪文
						// The key index minus 8 becomes selAsk: 0 takes the "yes" path of the
						// confirm branch and 1 takes the "cancel" path.
						app.selAsk = get_sc_key_idx( app.joyOldOffTrg&12582912L )-8;
						zukan_again = 1;
					}
					else if( (app.joyOldOffTrg&_KEY_DIR_6) != 0 && app.otomon_zukan_flg ){					// 詳細画面の呪文
						// An id is needed here because it indexes support_setumei and
						// tagenergy_name. Blank (negative) entries and 9999 entries are skipped.
						if( app.have_item_list[app.itemIdx] >= 0 && app.have_item_list[app.itemIdx] != 9999 ){
							snd_req_sub( app, 24, 1);
							menu_stat_skill_init( app );		// 詳細
							return;
						}
					}
					else if( (app.joyOldOffTrg&_KEY_DIR_7) != 0 && app.otomon_zukan_flg ){					// 呪文解説の表示
						if( app.have_item_list[app.itemIdx] >= 0 && app.have_item_list[app.itemIdx] != 9999 ){
							// support_setumei holds two strings per familiar. For id 3 they are
							// entries 6 and 7.
							app.diaSubStr = get_pname_chg( app, support_setumei[app.have_item_list[app.itemIdx]*2] );
							app.dia_sub_str[0] = support_setumei[app.have_item_list[app.itemIdx]*2+1];
							app.dialogFlg = 2;
							app.dia_str_col_num = 1;
							dialog( app, "『" + tagenergy_name[app.have_item_list[app.itemIdx]] + "』" );
							return;
						}
					}
					else if( (app.joyTrg&16777216L) != 0 ){		// けってい
							snd_req_sub( app, 24, 1);
							if(GSYS.cobj_data_obj[ 8 ]!=null){	// 使い魔帳確保済みの場合
								Animator emy_animator = GSYS.cobj_data_obj[ 8 ].GetComponent<Animator>();
								// srnd%100 gives 0 to 99; values 0 to 89 take the jump branch.
								if(srnd( app )%100<90){	// 90%の確率で
									emy_animator.SetTrigger(anime_name_tbl[5]);	// ジャンプアニメーションを再生する
								}
								else{							// 10%の確率で
									emy_animator.SetTrigger(anime_name_tbl[1]);	// 失敗アニメーションを再生する
								}
							}
					}
					else if( (app.joyTrg&120259084288L) != 0 ){				// シーン遷移？
						int wk_tab;
						// The key index minus 20 gives the tab: 0 is the encyclopedia and 1 is the
						// familiar list.
						wk_tab = get_sc_key_idx( app.joyTrg&120259084288L )-20;
						if( app.selOpt != wk_tab ){		// 現在の値と指定された値が異なる場合
							snd_req_sub( app, 24, 1);
							// selOpt is set to 99 before menu_zukan_ret, and the chosen tab is
							// assigned only after the return.
							app.selOpt = 99;				// 現在の図鑑・使い魔をクリア
							menu_zukan_ret( app );			// 終了(または戻る)
							app.itemIdx = 0;				// 項目番号クリア
							switch( wk_tab ){
							case 0:							// 図鑑
								app.selOpt = wk_tab;		// 図鑑モードをセット
								menu_narabi_init( app );	// 並べ替え
								return;
							case 1:							// 使い魔
								app.selOpt = wk_tab;		// 使い魔モードをセット
								menu_tactics_init( app );	// 戦術
								return;
							}
						}
					}
				}

				if( (app.joyTrg&_KEY_DIR_SELECT) != 0 ){
					select = 1;
				}

				// selOptSta 0 is the familiar detail state. Two key bits leave it for the list,
				// and two others jump straight to sorting or tactics.
				if( app.otomon_zukan_flg && app.selOptSta == 0 ){
					if( (app.joyTrg&8L) != 0 || (app.joyTrg&1L) != 0 ){
						app.selGrp = 0;
						app.selOptSta = 1;
						return;
					}
					else if( (app.joyTrg&64L) != 0 ){
						app.selOpt = 99;				// 現在の図鑑・使い魔をクリア
						menu_zukan_ret( app );			// 終了(または戻る)
						app.selOpt = 0;
						app.selOptSta = 0;
						app.itemIdx = 0;
						menu_narabi_init( app );		// 並べ替え
						return;
					}
					else if( (app.joyTrg&128L) != 0 ){
						app.selGrp = 0;
						app.selOpt = 99;				// 現在の図鑑・使い魔をクリア
						menu_zukan_ret( app );			// 終了(または戻る)
						app.selOpt = 1;
						app.selOptSta = 0;
						app.itemIdx = 0;
						menu_tactics_init( app );
						return;
					}
				}

				// This snapshot lets the analog, list and cursor paths below be compared against
				// one starting index.
				var oldIdx = app.itemIdx;

				if((  (app.joy&_KEY_DIR_ANA_ALL3)!=0)&&(drag_button_stat_chk(0)==0)){	// アナログ入力
					// Keeps the cursor's row within the page while analog scrolling moves the page
					// start. For example, itemIdx 10 with start 8 gives w = 2; if the start moves
					// to 14, itemIdx becomes 16.
					w	= app.itemIdx - app.itemIdxSta;
					if( app.otomon_zukan_flg ){
						if( app.selOptSta != 0 ){		// 詳細じゃないときのみ
							analog_item_start_idx_move( app, 2, 228, 264, 74, 0, app.have_item_list_max, 6, 1, ref app.itemIdxSta );		// すくろーるバーのアナログ操作(v(w)__)v
						}
					}
					else{
						analog_item_start_idx_move( app, 2, 228, 264, 74, 0, app.have_item_list_max, 8, 1, ref app.itemIdxSta );		// すくろーるバーのアナログ操作(v(w)__)v
					}
					app.itemIdx	= app.itemIdxSta + w;

					drag_button_idx_chk( 0, app.itemIdxSta );
				}
				else{
					if( app.otomon_zukan_flg ){
						if( app.selOptSta != 0 ){		// 詳細じゃないときのみ
							app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 6, 0 );					// 使い魔図鑑制御(v(w)__)v
						}
					}
					else{
						app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 8, 0 );					// 図鑑制御(v(w)__)v
					}
				}

				// Cursor keys are processed only when nothing else moved the index this call, so
				// one input never moves it twice.
				if((oldIdx == app.itemIdx)&&(drag_button_stat_chk(0)==0)&&(app.selGrp==0)&&((app.joy&192L)==0)){		// 移動なし＆ドラッグボタン操作してない＆サブメニュー無し
					if( app.otomon_zukan_flg ){
						item_csr_ctrl( app, 6, app.have_item_list_max, 1 );
					}
					else{
						item_csr_ctrl( app, 8, app.have_item_list_max, 1 );
					}
					drag_button_idx_chk( 0, app.itemIdxSta );
				}

				if(drag_button_stat_chk( 0 )==0){		// ドラッグボタンが遊び状態の時は
					if(oldIdx != app.itemIdx){
						if( app.otomon_zukan_flg ){
							otomon_img_del( app, 0 );
						}
						else{
							zukan_mon_img_del( app, 0 );
						}
						// Negative entries and 9999 entries have no model, so a pending load is
						// cancelled by zeroing genCnt instead.
						if( app.have_item_list[app.itemIdx] > -1 && app.have_item_list[app.itemIdx] != 9999 ){
							app.now_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
							monster_set( app, -1 );
							// This delays the model load: the same call decrements genCnt to 4,
							// and the load runs on the fourth call after this one, unless the
							// cursor moves again.
							app.genCnt = 5;
							if( app.otomon_zukan_flg ){
								// The viewed bit for an id is (id<<1)+1, so id 5 uses bit 11. The
								// familiar list and the encyclopedia keep separate flag areas.
								if(byte_bit_get( app, app.scr_flg, 1531, 10, (app.have_item_list[app.itemIdx]<<1)+1 )==0){	// 使い魔閲覧フラグが立ってない場合
									byte_bit_set( app, app.scr_flg, 1531, 10, (app.have_item_list[app.itemIdx]<<1)+1, 1 );	// フラグを立てる
								}
							}
							else{
								if(byte_bit_get( app, app.scr_flg, 1441, 90, (app.have_item_list[app.itemIdx]<<1)+1 )==0){	// 図鑑閲覧フラグが立ってない場合
									byte_bit_set( app, app.scr_flg, 1441, 90, (app.have_item_list[app.itemIdx]<<1)+1, 1 );	// フラグを立てる
								}
							}
						}
						else{
							app.genCnt	= 0;
						}
					}
					else if( app.selGrp == 0 && (app.joyTrg&_KEY_DIR_SELECT)!=0 ){	// サブメニューを開いてない時にSelectボタンが押された時
						// Target selection opens only for the 9999 entry or for a familiar that
						// otomon_use_chk reports with 0.
						if(( app.have_item_list[app.itemIdx] >= 0 ) && app.otomon_zukan_flg ){	// 空白じゃなく使い魔図鑑の場合
							if((app.have_item_list[app.itemIdx] == 9999)||( otomon_use_chk( app, app.have_item_list[app.itemIdx], 1 )==0 )){	// 管理外項目を指定した または 指定した使い魔がパーティー内に居ない
								snd_req_sub( app, 24, 1 );

								app.selUse	= 1;
								app.selOdr	= 0;
							}
						}
					}
					else if( zukan_again != 0 || ( app.selGrp != 0 && select != 0 && app.selOptSta != 0 && (app.joyTrg&_KEY_DIR_SELECT)!=0 ) ){	// 図鑑再確認
						// With selAsk 0 in the familiar list, selGrp 1 opens the details and any
						// other group shows the description. In the encyclopedia, selAsk 0 jumps
						// to the next owned entry.
						if(app.selAsk == 0){			// 図鑑再確認(はい)
							if(app.otomon_zukan_flg){		// 使い魔図鑑
								if(( app.have_item_list[app.itemIdx] >= 0 ) && app.have_item_list[app.itemIdx] != 9999 ){	// 空白じゃなく管理外項目じゃない場合
									if(app.selGrp == 1){	// 使い魔図鑑
										snd_req_sub( app, 24, 1 );
										menu_stat_skill_init( app );		// 詳細
									}
									else{
										app.diaSubStr = get_pname_chg( app, support_setumei[app.have_item_list[app.itemIdx]*2] );
										app.dia_sub_str[0] = support_setumei[app.have_item_list[app.itemIdx]*2+1];
										app.dialogFlg = 2;
										app.dia_str_col_num = 1;
										dialog( app, "『" + tagenergy_name[app.have_item_list[app.itemIdx]] + "』" );
									}
								}
							}
							else{
								snd_req_sub( app, 24, 1 );

								wk = 0;
								// Searches forward for a nonzero shop_price_list entry and wraps
								// to the top if none is found. When nothing is found, wk stays 0
								// and the cursor does not move.
								for(w=app.itemIdx+1;w<app.have_item_list_max;w++){		// 未入手を飛ばす
									if(app.shop_price_list[w] != 0){
										wk	= 1;
										break;
									}
								}
								if( wk == 0 ){
									for(w=0;w<app.itemIdx;w++){		// 未入手を飛ばす
										if(app.shop_price_list[w] != 0){
											wk	= 1;
											break;
										}
									}
								}

								if( wk != 0 ){
									app.itemIdx			= w;
									app.itemIdxSta		= app.itemIdx;
									// The page start is clamped so a full 8-row page fits. For
									// example, with 30 entries and a target of 27, the start
									// becomes 22.
									if(app.itemIdxSta + 8 > app.have_item_list_max){
										app.itemIdxSta	= app.have_item_list_max - 8;
									}
									drag_button_idx_chk( 0, app.itemIdxSta );
									app.not_flip_cnt	= 1;

									if( app.otomon_zukan_flg ){
										otomon_img_del( app, 0 );
									}
									else{
										zukan_mon_img_del( app, 0 );
									}
									if( app.have_item_list[app.itemIdx] > -1 && app.have_item_list[app.itemIdx] != 9999 ){
										app.now_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
										monster_set( app, -1 );
										app.genCnt = 5;
										if(byte_bit_get( app, app.scr_flg, 1441, 90, (app.have_item_list[app.itemIdx]<<1)+1 )==0){	// 図鑑閲覧フラグが立ってない場合
											byte_bit_set( app, app.scr_flg, 1441, 90, (app.have_item_list[app.itemIdx]<<1)+1, 1 );	// フラグを立てる
										}
									}
								}
							}
						}
						else if(app.selAsk == 1){			// 図鑑再確認(キャンセル)
							snd_req_sub( app, 24, 1 );
							if( app.otomon_zukan_flg ){
								otomon_img_del( app, 0 );
							}
							else{
								zukan_mon_img_del( app, 0 );
							}

							// Only the first Length minus zukan_page_ofs headings are searched.
							w	= mon_zukan_atama_tbl2.Length - app.zukan_page_ofs;
							for(wk=0;wk<w;wk++){
								if(app.itemIdx < mon_zukan_atama_tbl2[wk]){
									break;
								}
							}
							// When no heading lies after the cursor, it wraps to the first
							// heading. With headings {0,10,20}, itemIdx 12 jumps to 20 and itemIdx
							// 25 jumps to 0.
							if(wk==w){
								wk=0;
							}

							app.itemIdx			= mon_zukan_atama_tbl2[wk];
							app.itemIdxSta		= app.itemIdx;
							if(app.itemIdxSta + 8 > app.have_item_list_max){
								app.itemIdxSta	= app.have_item_list_max - 8;
							}
							drag_button_idx_chk( 0, app.itemIdxSta );
							app.not_flip_cnt	= 1;
						}
					}
					else{
						// With no sub-menu open, a key opens one. The encyclopedia starts on
						// option 1 or option 0 depending on which key was pressed.
						if(app.selGrp == 0){				// サブメニューを開いてない
							if(app.otomon_zukan_flg){		// 使い魔図鑑
								if(app.selOptSta != 0 && ( app.have_item_list[app.itemIdx] >= 0 ) && app.have_item_list[app.itemIdx] != 9999 ){	// 空白じゃなく管理外項目じゃない場合
									// At command level 85 or more, the familiar list offers two
									// groups, chosen by key. Below that level, either key opens
									// group 1.
									if(app.scr_hensu[2]>=85){
										if((app.joyTrg&192L)!=0){
											app.selGrp = 1;
											if((app.joyTrg&128L) != 0){
												app.selGrp = 2;
											}
											app.selAsk = 0;
											snd_req_sub( app, 23, 1 );
										}
									}
									else{		// 使い魔統率LvがMaxになっていない場合は
										if((app.joyTrg&192L) != 0){
											app.selGrp = 1;
											app.selAsk = 0;
											snd_req_sub( app, 23, 1 );
										}
									}
								}
							}
							else if((app.joyTrg&128L) != 0){
								app.selGrp = 1;
								app.selAsk = 1;
								snd_req_sub( app, 23, 1 );
							}
							else if((app.joyTrg&64L) != 0){
								app.selGrp = 1;
								app.selAsk = 0;
								snd_req_sub( app, 23, 1 );
							}
						}
						else if(app.otomon_zukan_flg){					// 表示時は上下で並べ順変更のみ
							// At the maximum level, the keys move between groups 1 and 2 and close
							// the sub-menu when pressed past either end. Below the maximum, either
							// key closes it.
							if(app.scr_hensu[2]>=85){		// 使い魔統率LvがMaxになっている場合
								if(app.selOptSta != 0){
									// && binds tighter than ||, so each side pairs one group with
									// one key.
									if( app.selGrp == 1 && (app.joyTrg&128L)!=0 || app.selGrp == 2 && (app.joyTrg&64L)!=0 ){
										app.selGrp = 0;
										app.selAsk = 0;
										snd_req_sub( app, 23, 1 );
									}
									else if( app.selGrp == 1 && ( app.joyTrg&64L )!=0 ){
										app.selGrp	= 2;
										app.selAsk	= 0;
										snd_req_sub( app, 23, 1 );
									}
									else if( app.selGrp == 2 && ( app.joyTrg&128L)!=0 ){
										app.selGrp	= 1;
										app.selAsk	= 0;
										snd_req_sub( app, 23, 1 );
									}
								}
							}
							else{		// 使い魔統率LvがMaxになっていない場合
								if(app.selOptSta != 0 && (app.joyTrg&192L) != 0){
									app.selGrp = 0;
									app.selAsk = 0;
									snd_req_sub( app, 23, 1 );
								}
							}
						}
						else if((app.joyTrg&128L)!=0){	// 「はい」選択中は
							// The encyclopedia sub-menu has options 0 and 1. Moving past either
							// end closes it instead of wrapping.
							if(app.selAsk == 0){
								app.selGrp = 0;
							}
							else{
								app.selAsk--;
							}
							snd_req_sub( app, 23, 1 );
						}
						else if((app.joyTrg&64L)!=0){	// 「いいえ」選択中は
							if(app.selAsk == 1){
								app.selGrp = 0;
							}
							else{
								app.selAsk++;
							}
							snd_req_sub( app, 23, 1 );
						}


						// While model object 8 has not been created, the countdown restarts, so
						// the load is retried every few calls.
						if( app.have_item_list[app.itemIdx] != 9999 && app.genCnt == 0 &&	// 管理外を指定していない場合　＆　先の処理でカウントダウンしていない
							GSYS.cobj_data_obj[8]==null )	{	// 使い魔館確保していない場合
							app.genCnt	= 5;
						}
					}
				}
				else{
					// While the drag button is in use, any pending model load is cancelled.
					app.genCnt	= 0;
				}
				if( app.genCnt != 0 ){
					app.genCnt--;
					if( app.genCnt == 0 ){
						float xx=1.5f;
						float yy=1.5f;
						// These values are used only in familiar mode; the encyclopedia branch
						// replaces them from its tables. A negative x mirrors the model, as at
						// 411.
						if(app.monster_dat_tbl[0][1]==2){
							xx = -1.3f;
							yy =  1.2f;
						}
						if( app.otomon_zukan_flg ){
							if(( app.have_item_list[app.itemIdx] >= 0 ) && app.have_item_list[app.itemIdx] != 9999 ){
								otomon_img_get( app, app.have_item_list[app.itemIdx], 0, xx, yy, 1, 0 );
								// For familiars 36 and 37, an extra image pattern is loaded after
								// the model.
								switch(app.have_item_list[app.itemIdx]){
								case 36:
									image_ptn_set_name_png( app, "set1", 4, bup11_ptn, 1523, 118, 120 );
									break;
								case 37:
									image_ptn_set_name_png( app, "set1", 4, bup12_ptn, 1523, 119, 120 );
									break;
								}
							}
						}
						else{
							// The scale row is chosen by the low 8 bits of the model number.
							xx = mon_zukan_scale_tbl[app.monster_dat_tbl[0][0]<0 ? -1:(app.monster_dat_tbl[0][0]&255), 0];
							yy = mon_zukan_scale_tbl[app.monster_dat_tbl[0][0]<0 ? -1:(app.monster_dat_tbl[0][0]&255), 1];
							// Group 999 is drawn 0.1 smaller on each axis, and groups 0 and 1 are
							// drawn at exactly 1.
							if(app.now_monster_group_tbl[0]==999){
								zukan_mon_img_get( app, app.monster_dat_tbl[0][0], 0, xx-0.1f, yy-0.1f, 1 );
							}else if(app.now_monster_group_tbl[0]==0 || app.now_monster_group_tbl[0]==1 || app.now_monster_group_tbl[0]==999 || app.now_monster_group_tbl[0]==999 || app.now_monster_group_tbl[0]==999 ){	// 特定のグループの場合は等倍
								zukan_mon_img_get( app, app.monster_dat_tbl[0][0], 0, 1, 1, 1 );
							}
							else if(hanten_emy_chk(app.monster_dat_tbl[0][0]<0 ? -1:(app.monster_dat_tbl[0][0]&255))!=0 ){
								// hanten_emy_chk nonzero mirrors the model by negating its x
								// scale.
								zukan_mon_img_get( app, app.monster_dat_tbl[0][0], 0, xx*-1, yy, 1 );
							}
							else{
								zukan_mon_img_get( app, app.monster_dat_tbl[0][0], 0, xx, yy, 1 );
							}
							// The camera position uses the same model row as the scale table.
							_cam.x = zukan_mon_cam_tbl[app.monster_dat_tbl[0][0]<0 ? -1:(app.monster_dat_tbl[0][0]&255), 0];
							_cam.y = zukan_mon_cam_tbl[app.monster_dat_tbl[0][0]<0 ? -1:(app.monster_dat_tbl[0][0]&255), 1];

							// Either flag bit 16384 in entry 21 or a group from 157 to 162 starts
							// animation 7 on object 8.
							if(((app.monster_dat_tbl[0][21]&16384) !=0 ) ||
							((app.now_monster_group_tbl[0] >= 157)&&(app.now_monster_group_tbl[0] < 163 ))) {
								btl_obj_animation_req( 8, emy_anime_name_tbl[7], 0.0f, 0 );			// 指定アニメーションをリクエスト
							}
						}
					}
				}
			}
			else{									// 使い魔館使用中操作処理
				// Two shortcut masks map key indices to slots: the first subtracts 7 and applies
				// only in familiar mode, the second subtracts 11. Both confirm at once.
				if(app.otomon_zukan_flg){		// 詳細表示の場合
				if( (app.joyOldOffTrg&14680064L) != 0 ){							// ターゲット選択の速唱の呪文
					app.selOdr = get_sc_key_idx( app.joyOldOffTrg&14680064L )-7;
					zukan_again = 1;
				}
				}
				if( (app.joyOldOffTrg&234881024L) != 0 ){							// ターゲット選択の速唱の呪文
					app.selOdr = get_sc_key_idx( app.joyOldOffTrg&234881024L )-11;
					zukan_again = 1;
				}

				if( zukan_again != 0 || (app.joyTrg&_KEY_DIR_SELECT)!=0 ){	// あっていいきの場合
					snd_req_sub( app, 24, 1 );
					app.selUse = 0;									// 図鑑モードへ

					// In dispatch or field mode, slot 0 only returns to browsing. Otherwise the
					// chosen slot is applied.
					if(app.selOdr != 0 || (app.otomon_haken_flg==false && app.otomon_otachidai_flg==false)) {
						// The field slot is selCurPos, and its image index is the slot plus one.
						if( app.otomon_otachidai_flg ){						// 使い魔畑メニューで使用している場合
							if( app.scr_hensu[3696+app.selCurPos] > 0 ){		// 畑に使い魔が居る場合
								otomon_img_del( app, app.selCurPos+1 );
							}
							app.otomon_otachidai_set_flg = true;				// 初期化でクリアするので、ここでセット
							app.not_flip_cnt	= 1;
						}
						else if( app.otomon_haken_flg==false ){
						// 統率の契約中にフィールドで拠点変更して統率解除ができるバグ対策
						if(app.selOdr==2 && app.scr_hensu[2]<85){
							// Slot 2 cannot be changed below command level 85, so a dialog is
							// shown instead.
							app.dialogFlg = 2;
							app.diaSubStr = "現在は変更することが出来ません。";
							dialog( app, "使い魔が" + app.ply_name_tbl[2] + "から離れないため、" );
						}
						else if(app.scr_hensu[2]>=85 && app.selOdr==37){
							// At the maximum level, slot 37 records only the familiar id, and its
							// parameters and image are left unchanged.
							app.scr_hensu[ 409 + app.selOdr ]= (short)(app.have_item_list[app.itemIdx]);

						}
						else{

							int btl_tairetu_wk;
							// The formation value comes from the formation index for slot
							// 5+selOdr. Both parameter pairs below are computed from it.
							btl_tairetu_wk = app.scr_hensu[ 1211 + btl_tairetu_idx_get2( app, 5 + app.selOdr )-3];
							// Parameters 1 and 2 are written to two parallel sets, 568/584 and
							// 560/576, so both sets start out equal.
							sint_set2( app, app.scr_hensu, 568 + app.selOdr, 1289 + app.selOdr, otomon_para_get( app, app.have_item_list[app.itemIdx], 1,btl_tairetu_wk) );
							app.scr_hensu[ 584 + app.selOdr ]= (short)(otomon_para_get( app, app.have_item_list[app.itemIdx], 2,btl_tairetu_wk) );

							sint_set2( app, app.scr_hensu, 560 + app.selOdr, 1281 + app.selOdr, otomon_para_get( app, app.have_item_list[app.itemIdx], 1,btl_tairetu_wk) );
							app.scr_hensu[ 576 + app.selOdr ]= (short)(otomon_para_get( app, app.have_item_list[app.itemIdx], 2,btl_tairetu_wk) );

							// The portrait for the slot is freed before the new familiar's
							// portrait is loaded.
							app.scr_hensu[ 409 + app.selOdr ]= (short)(app.have_item_list[app.itemIdx]);
							Iimage_free ( 52+app.selOdr );
							menu_mbup_img_set( app, app.scr_hensu[409 + app.selOdr], app.selOdr );
						}

						}
						else{
							int xx;
							int a;
							// tbl holds cumulative thresholds: 70, 16, 10 and 4 out of 100 for
							// bonuses of 100%, 110%, 120% and 150%.
							int[] tbl = { 70,86,96,100 };		// 確率
							short[] tbl2 = { 100,110,120,150 };	// 補正

							app.scr_hensu[ 3696+app.selCurPos ] = (short)( app.have_item_list[app.itemIdx] + 1 );
							xx = srnd( app )%100;
							// This loop always breaks, because the last threshold of 100 is above
							// any roll, so a stays between 0 and 3. For example, a roll of 90
							// gives a = 2.
							for(a=0;a<4;a++){
								if(xx<tbl[a]){
									break;
								}
							}
							// Integer maths. For example, rarity 5 gives base 30; with a = 2 that
							// is 30*120/100 = 36, then the familiar's own value at 3789+id and 2
							// are added.
							app.scr_hensu[ 3708 + app.selCurPos ] = (short)( ( otomon_get_gcoin_tbl[(otomon_para_tbl[app.have_item_list[app.itemIdx]][7]-1)/2] *tbl2[a]/100 ) + (app.scr_hensu[ 3789 + app.have_item_list[app.itemIdx] ])+2 );
							set_ueki_time( app, app.selCurPos );
							menu_zukan_ret( app );			// 終了(または戻る)
							dialog( app, app.menu_one_page_data[app.itemIdx] + "\u3000は作業を開始した！" );
							Update_Counter( app, 1209, 1 );
						}
					}
				}
				else if( (app.joyTrg&64L) != 0 ){
					// Cycles selOdr forward, wrapping to 0 at sub_num_get. For example, with 4
					// slots, 3 goes to 0.
					snd_req_sub( app, 23, 1 );

					app.selOdr++;
					if(app.selOdr >= sub_num_get( app ) ){
						app.selOdr = 0;
					}
				}
				else if( (app.joyTrg&128L) != 0 ){
					// Cycles backward: from 0 it wraps to the last slot.
					snd_req_sub( app, 23, 1 );

					app.selOdr--;
					if(app.selOdr < 0 ){
						app.selOdr = sub_num_get( app )-1;
					}
				}
			}
		}
		else{
			// Input is ignored while the effect plays. Clearing efe_draw_flg after bit 128 is set
			// returns the next call to input handling.
			disp_efe_ctrl( app );									// エフェクト測定用再生
			if((app.efe_draw_flg & 128) != 0){			// クリアフラグが立っている場合
				app.efe_draw_flg = 0;								// 管理フラグをクリアする
			}
		}
	}
}
