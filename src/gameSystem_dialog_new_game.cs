/*
 * Draws and dismisses a modal text dialog, runs a premium-ticket grant screen, routes title-menu
 * choices to their game phases, and builds or restores game state for a new, loaded or listed
 * save. A dialog is opened by calling dialog with a message, which only stores the text and a
 * timer. While app.dialogFlg is nonzero, drawDialog redraws it with "rewrite" each frame, and on
 * dismissal it restores the soft keys and decides whether an in-progress item or skill use goes
 * on. game_data_init zeroes and refills scr_flg and scr_hensu, load_set copies them into mem_flg
 * and mem_hensu, and save_item_make turns each save slot into summary rows. The otomon helpers
 * compute companion stats and keep current HP/MP within their maxima.
 */
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public partial class gameSystem {

	//ダイアログの描画
	private int drawDialog( GameLib app ){
		// Returns 1 when a dialog was drawn this frame and 0 otherwise; the dismissal work below
		// runs only in the frame the dialog closes.
		int dialog_flg = 0;
		if( app.dialogFlg != 0 ){			//ダイアログが表示中
		
			dialog_flg = 1;
			dialog( app, "rewrite" );
			
			// Dismisses on a select-key trigger or on release of _KEY_DIR_20, which dialog
			// registers as a touch area covering the whole screen.
			if( ((app.joyTrg & _KEY_DIR_SELECT) != 0) || ((app.joyOldOffTrg & _KEY_DIR_20) != 0) ){

				if( app.gamPha == 13 || app.gamPha == 10 ){
					app.not_flip_cnt = 2;
				}
				app.diaSubStr = string.Empty;
				for( var i = 0 ; i < 2 ; i++ ){ app.dia_sub_str[i] = string.Empty; }
				app.dia_sub_str_col_num = 0;
				app.dia_str_col_num = 0;
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5;
				// dialog copies sysTim into diaTim on opening and then increments diaTim on every
				// drawn frame outside phase 0. Copying it back therefore advances sysTim by the
				// number of frames the dialog was shown.
				app.sysTim = app.diaTim;
				// In this case the secondary soft key becomes 21, and the selection cursor is
				// reset to span player_max entries instead of playing the close sound.
				if( ( app.mnuFlg & 524288 ) != 0 ){	//パーティー画面からコック長メニューでコック長変更を選択直後の場合
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = 21;
					app.sftKeyNum2 = 21;
					sel_ctrl_init( app, 2, app.selUse, app.player_max );
					drag_ctrl_wait_set( 0, 5 );
				}
				else{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					drag_ctrl_wait_set( 0, 5 );
					snd_req_sub( app, 24, 1 );
// use_flg becomes 1 when the current item or skill use may continue. If it stays 0, the use state
// is cleared at the end.
if( app.item_use_mode != 0 ){		//道具または技能の使用が行われている時
	var use_flg = 0;
		// Modes 1, 2 and 7 continue only while the item is still owned. Entries whose item_dat_tbl
		// category (index 0) is 20 are counted with get_have_item_num flag 1, and all others with
		// flag 0.
		if( app.item_use_mode == 1 ||
			app.item_use_mode == 2 ||
			app.item_use_mode == 7 ){
    if( (item_dat_tbl[app.use_item_num][0] == 20 &&	//技能の場合
			get_have_item_num(app,app.use_item_num,1) != 0) ||
			(item_dat_tbl[app.use_item_num][0] != 20 &&
			get_have_item_num(app,app.use_item_num,0) != 0) ){				//道具の場合
			use_flg = 1;
			// The cursor range depends on the target. Mode 2 gets 2 entries, item kinds 31–37, 70,
			// 71, 74 and 75 get player_max, and anything else gets leader_num_get.
			if( app.item_use_mode == 2 ){
				sel_ctrl_init( app, 1, app.selUse, 2 );
			}
			else if( (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 31 &&
					item_dat_tbl[app.have_item_list[app.itemIdx]][2] < 38) ||
					(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 74 ||
					item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 75 ||
					item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 37 ||
					item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 71 ||
					item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 70 )){
				sel_ctrl_init( app, 1, app.selUse, app.player_max );
			}
			else{
				sel_ctrl_init( app, 1, app.selUse, leader_num_get(app) );
			}
		} 
	}
	else if( app.item_use_mode == 5 ||
			 app.item_use_mode == 6 ){
		// For modes 5 and 6, use_flg is set without resetting the cursor when the shown
		// character's parameter 6 is zero or below, or when the move-end bit is set in
		// scr_hensu[1201 + character].
		if( (chr_para_get( app, app.scr_hensu[430 + app.show_chr], 6 ) <= 0) ||
			((app.scr_hensu[1201 + app.scr_hensu[430 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END ) != 0) ){
			use_flg = 1;
		}
		else if( (app.scr_hensu[571 + app.use_item_chr] >= ace_shouhi_sp_get(app,btl_tidx_get(app,app.use_item_chr),skill_data_tbl[app.use_item_num][0],app.use_item_num)) ){	//技能の使用MPがある時
				use_flg = 1;
					if( app.item_use_mode == 6 ){
						sel_ctrl_init( app, 1, app.selUse, 2 );
					}
					else{
						sel_ctrl_init( app, 1, app.selUse, leader_num_get(app) );
					}
		}
	}
	if( use_flg == 0 ){
		// Clears menu bits 8192 and 128 and sets the item/character indices to -1. selSys returns
		// to 0 when no items remain to point at.
		app.mnuFlg &= ~(8192 | 128);
		app.use_item_num = -1;
		app.use_item_chr = -1;
		app.item_use_mode = 0;
		app.use_item_wait_cnt = 0;
		if( app.have_item_list_max <= 0 ){
			app.selSys = 0;
		}
		app.sub_cock_draw_cancel_flg = 0;
	}
}
				}
			}
		}
		
		return dialog_flg;
	}
	
	/// <summary>
	/// True only for selections 0–2 (settings, load, new game), and then only when GSYS.eulaCheck()
	/// returns true; every other selection gives false.
	/// </summary>
	private bool isChangeEulaQuestion( GameLib app, int selNum ){	//EULAの変更の質問か
		
		bool flg = false;
		
		switch( selNum ){
			case 0:	//settei
			case 1:	//load
			case 2:	//new game
				flg = GSYS.eulaCheck();
				break;
			default:
				break;
		}
		
		return flg;
	}
	
	
/// <summary>
/// Grants premium tickets once per event version. If sys_save[143] is below EVENT value[0], DATE
/// value[0] decides the outcome. A value of 99 records the version and grants nothing, a positive
/// value records the version and adds that many tickets, and zero or less records nothing, so the
/// check repeats. Example: stored 3, EVENT 4 and DATE 5 set sys_save[143] to 4, add 5 tickets, set
/// ticket_num to 5 and return true.
/// </summary>
private bool CheckGatyaTicket( GameLib app ){
	int _idx = 0;
	
    VersionData ver   = get_VersionData( "EVENT" );
    VersionData date  = get_VersionData( "DATE" );

    // 受け取り可能チケットが見つからないのでスルー
    if( ver == null || date == null ) { return false; }
	
    // 指定バージョンを受け取っていない
    if( app.sys_save[143] < ver.value[_idx] ) {
        int  _set_num = date.value[0];
        
        // 受け取り拡張番号が「99」の場合、チケットの配布はスルー
        if( _set_num == 99 ) {
            // The version is stored as sbyte, so event values above 127 wrap to negative numbers.
            app.sys_save[143] = (sbyte)( ver.value[_idx] + 0 );
            return false;
        }
        // チケットを指定枚数もらった際の処理
        else if( _set_num > 0 ) {
            app.sys_save[143] = (sbyte)( ver.value[_idx] + 0 );
            AddTicket( app, _set_num );

            app.ticket_num = (sbyte)_set_num;


            // フェイズ変更
            return true;
        }
    }
	
	return false;
}
	
	

	
/// <summary>
/// Runs the ticket-grant screen until it is acknowledged. Confirmation zeroes ticket_num, and the
/// next check then leaves the phase before anything is drawn.
/// </summary>
private void GatyaTicketPhase( GameLib app ) {
    
    if( ( (app.joyOldOffTrg & _KEY_DIR_0) != 0 ) ||
        ( (app.joyTrg & _KEY_DIR_SELECT) != 0 ) ) {
        snd_req_sub( app, 24, 1 );
        
        app.ticket_num = 0;
        // Clears bit 1024 of joyTrg so the confirming press is not seen again later in this frame.
        app.joyTrg &=	~1024L;
    }
    
    // 配布枚数が０枚以下の場合は、フェイズ終了
    if( app.ticket_num <= 0 ) {
    	
    	// Selection 6 returns to the system menu (phase 6). Any other selection goes on to the
    	// phase chosen on the title screen, which was remembered in selNumMemEula.
    	if( selNumMemEula == 6 ){
        	app.gamPha = 6;			//システムメニューに戻る
    	}
    	else{
        	changeNextPhasePhaTit( app, selNumMemEula, false );
		}
        
         image_delete( app, 37 );
        return;
    }
    
    
window_draw( app, 0, 0, 960, 640, 8192, 0, 100 );

draw_ptn_sub2( app, 651, 134, 30, 50, 50, 0, 
					100, 100, 0, 0, 0, 0, 
					0, 0 );
draw_ptn_sub2( app, 651, 762, 30, 50, 50, 0, 
					100, 100, 0, 0, 0, 0, 
					0, 0 );


__setColor( app, 16776960 );
_fillRect( USER_KEY_BUTTON_MAX, 190, 832, 2 );
_fillRect( USER_KEY_BUTTON_MAX, 270, 832, 2 );

setFont( 0, 40 );

// rainbow_loop advances once per frame but is halved for the index, so each color lasts two
// frames. Example: a table of 8 colors cycles the loop through 0–15.
__setColor( app, rainbow_col_tbl[app.rainbow_loop /2] );
drawString_sub( app, "プレミアムチケットプレゼント", 480, 40, 9 );

app.rainbow_loop++;
if( app.rainbow_loop >= rainbow_col_tbl.Length * 2 ){
app.rainbow_loop = 0;
}


setFont( 0, 20 );


		__setColor( app, 16777215 );
		
		drawStringCenter( string.Format( "プレミアムチケットが{0}枚プレゼントされました！", get_str_large_num( app, app.ticket_num, 1 ) ), 480, 140 );

{
	var _t_max = ptk_text.Length;
	// The ptk_text lines start at y = 200 (140 + 3 × 20) and are spaced 20 pixels apart.
	for( var _t = 0; _t < _t_max; _t++ ) {
	    drawStringCenter( ptk_text[ _t ], 480, 140 + ( _t + 3 ) * 20 );
	}
}

__setColor( app, 16776960 );
drawStringCenter( "\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000練成イベント\u3000\u3000\u3000", 480, 220 );

drawStringCenter( "※プレミアムチケットはセーブファイル間で共有されます。", 480, 420 );

	
draw_win_cur_area( app, 208, 520, 544, 80, 16512, 3, 100, 14 );    
drawString_sub_key( app, "ＯＫ", 480, 550, 5, 14 );
	
}

/// <summary>
/// Maps a title selection to its phase. 0 goes to settings (57), 1 loads a save, 2 starts a new
/// game (20), 3 opens options (17), 4 opens help (14) and 5 ends the game (80). Any other value
/// changes nothing.
/// </summary>
private void changeNextPhasePhaTit( GameLib app, int selNum, bool isTitle ){
	
	if( selNum == 1) {	// 「つづきから」遷移
    	bgm_stop(app);
 		snd_stop(app, 0);
		image_delete(app, 1);
		image_delete(app, 2);
		image_delete(app, 9);
		image_delete(app, 3);
		image_delete(app, 10);
		// The companion portraits are set after game_load because they read companion ids from the
		// loaded scr_hensu[409..411].
		game_load(app, 3);
		menu_mbup_img_set(app, app.scr_hensu[409], 0);
		menu_mbup_img_set(app, app.scr_hensu[410], 1);
		menu_mbup_img_set(app, app.scr_hensu[411], 2);
		app.not_flip_cnt = 2;
	}
	else if(selNum==3){	//option選択
	        app.sftKeyChg = 0;
        	app.selOpt = 0;
        	app.selOptSta = 0;
        	app.gamPha = 17;				//オプション
        	app.selMnu = 7;
        	app.title_jump = 1;
        	app.selSys = app.selGrp = 4;
	}
	else if(selNum==4){	//help選択
	       	app.help_idx = app.help_sub_idx = 0;
			app.help_idx_sta = 0;
			app.sftKeyChg = 0;
			app.selMnu = 7;
			app.gamPha = 14;
			app.title_jump = 1;
			app.selSys = app.selGrp = 3;
	}
	else if(selNum==2){	//New Game
	        app.gamPha = 20;
	        app.selMnu = 7;
	        app.title_jump = 1;
	     	app.selSys = app.selGrp = 1;

	}
	else if(selNum==5){	//End Game
	        app.gamPha = 80;
   		app.title_jump = 1;
	}
	else if(selNum==0){	//settei
	        app.gamPha = 57;
	        app.sftKeyChg = 3;
			icade_key_csr_init();
	        sel_ctrl_init( app, 1, 1, 2 );
	}
	
}
	
/// <summary>
/// Finishes entering the town screen after a load. It marks the game as continued, resets the
/// map-name and mini-map state, and restarts the play timer.
/// </summary>
private void load_set( GameLib app, bool qflg )
{	int i;
	for( i = 0 ; i < 4 ; i++ ){
		name_str_set(app, i );
	}
	app.fldNum = app.plaNum = -1;
	app.continue_flg = 1;
	app.gamPha = 11;			//街画面
	app.mini_map_pos = 255;		//地図初期化
	app.mini_map_wait = 0;		//地図初期化
	// Snapshots the full flag (7000) and variable (6000) arrays into the mem copies after loading.
	for( i = 0 ; i < 7000 ; i++ ){
		app.mem_flg[i] = app.scr_flg[i];
	}
	for( i = 0 ; i < 6000 ; i++ ){
		app.mem_hensu[i] = app.scr_hensu[i];
	}
	app.sftKeyChg = 0;
	app.title_jump = app.btl_jump = 0;
	app.image_ptn[1]=get_ply_ptn(app,app.scr_hensu[1219]);
	app.startGameTime = currentTimeMillis();
	app.suspendTime = 0;
	app.map_name_idx = -1;
	app.map_name_idx2 = -1;
	app.map_name_cancel = 0;
	app.map_name_pha = 0;
	app.battle_flg = false;
	// When qflg is false, a menu_sel of 4 or less is recorded in sys_save[4] and the whole system
	// file is saved, and a stored return phase of 34 is replaced by 21.
	if( !qflg ){
		if( app.menu_sel <= 4 ){
			app.sys_save[4] = (sbyte)app.menu_sel;
			data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );	//ファイル全体の保存
		}
		if( app.bk_gamPha == 34 ){
			app.bk_gamPha = 21;
		}
	}
	app.sys_save[25] = app.scr_flg[140];
	app.keep_data_chk_start = 1;
	app.debComIdx = 0;
	msg_rireki_init(app);
	
}
	
	
/// <summary>
/// Counts the soft-key slots whose pending value is not -1 and differs from the current one, and
/// returns 1 only when both differ. Example: sftKeyChg 3 with sftKeyNum 0, and sftKeyChg2 -1, gives
/// num 1 and returns 0.
/// </summary>
private int soft_all_chg_chk( GameLib app ) {		//すべてのソフトボタンの入れ替えが行われたか
	var num = 0;
	
	if( ( app.sftKeyChg != -1 ) && ( app.sftKeyNum != app.sftKeyChg ) ) {
		num++;
	}
	
	if( ( app.sftKeyChg2 != -1 ) && ( app.sftKeyNum2 != app.sftKeyChg2 ) ) {
		num++;
	}
	
	
	if( num > 1 ) {
		return 1;
	}
	
	return 0;
}
	
	
	
//ダイアログの表示
private void dialog( GameLib app, string bstr )
{	int j;
	// Any bstr other than "rewrite" only stores the text, sets joy_wait to 5 and snapshots diaTim,
	// then returns without drawing. "rewrite" draws the stored text.
	string str="";
	int lCol;
	int ofsX,ofsY=0;
	int strW;
	int diaH;
	// The array is indexed by dialogFlg - 1, so dialogFlg must be 1–4 whenever the dialog is
	// drawn.
	int[] diaDotH={310,310,310,310};
	int diaSubH=0;
	lCol=16777215;
	if( app.dialogFlg == 0 ){//ダイアログの表示開始
		app.now_not_flip_flg = true;
		app.dialogFlg = 1;
	}
	_setSoftLabel(app,1,"");
	_setSoftLabel(app,0,"");
	if( bstr=="rewrite" ){
		str=app.diaStr;
		app.dialog_disp_flg = 1;
	}
	else{
		app.diaStr=bstr;
		app.joy_wait = 5;
		app.diaTim=app.sysTim;
		return;
	}
	
	// diaH grows from 16 to 32 when a second line exists, and diaSubH then raises the block by 15,
	// or by 30 when an extra sub-line also exists.
	diaH=16;
	if( app.diaSubStr.Length > 0 ){
		diaH += 16;
		diaSubH=-15;
		if( app.dia_sub_str[0].Length > 0 ){
			diaSubH = -30;
		}
	}
	// In phase 0 the dialog sits on a black screen with an optional gauge. Its text is
	// left-aligned at an x that centers the wider of the main and second strings.
	if( app.gamPha==0 ){
		__setColor( app, 0 );
		_fillRect( 0, 0, 960, 640 );
		if( app.draw_gage_flg != 0 ){
			draw_gage( app, app.draw_gage_len );
		}
		
		strW = get_str_width(str);
		if( diaH != 24 ){
			ofsX = get_str_width( app.diaSubStr );
			if( strW < ofsX ){
				strW = ofsX;
			}
		}
		ofsX = (960 - strW)/2;
		__setColor( app, 16777215 );
	}
	else{
		// Outside phase 0 the underlying screen is redrawn first (phase-13 controls, menu capture,
		// shop item, cock_disp), and then the frame and text go on top.
		if( app.gamPha==13 ){
			gctrl_v2_ctrl_draw( app );
		}
		if( app.mnuFlg != 0 ){		//Ｌメニューが表示中
			app.cptDrw |= app.mnuFlg;
		}
		
		if( app.scr_hensu[ 462 ] != 0 ){
			select_shop_item( app, app.scr_hensu[ 462 ] );
		}
		
		
		
		cock_disp(app);
		
		if( app.dialogFlg == 1 ){
			draw_ptn(app, 486, 5, 220);
			// The icon steps through 5 patterns every 4 ticks. Example: diaTim 13 gives 13 / 4 =
			// 3, and 3 % 5 = 3, so pattern 353 is drawn.
			draw_ptn(app, 225, 902, 350+app.diaTim/4%5);
			ofsX = 480;
			ofsY=5;
			setHutiColor(app,0);
			lCol=16776960;
			// A nonzero dia_str_col_num switches to the alternate text color and sets text mode 1
			// instead of 5.
			if(app.dia_str_col_num!=0){
				ofsY=1;
				lCol=4797220;
			}
			// Setting -1 makes the sub-line block below keep the main line's color.
			app.dia_sub_str_col_num=-1;
			sys_key_req(KEY_DIR_20, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
		else if ( app.dialogFlg == 2 || app.dialogFlg == 3) {
			// Modes 2 and 3 dim the scene with half-alpha black. Later modes also dim but use a
			// shadow color instead of an outline.
			fillRectRGB( 0, 0, 960, 640, 0x7f << 24, 0, 1 );
			draw_ptn(app, 486, 5, 220);
			draw_ptn(app, 225, 902, 350+app.diaTim/4%5);
			ofsX = 480;
			ofsY=5;
			setHutiColor(app,0);
			lCol=16776960;
			if(app.dia_str_col_num!=0){
				ofsY=1;
				lCol=4797220;
			}
			app.dia_sub_str_col_num=-1;
			sys_key_req(KEY_DIR_20, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
		else {

			fillRectRGB( 0, 0, 960, 640, 0x7f << 24, 0, 1 );

			
			draw_ptn(app, 486, 5, 220);
			draw_ptn(app, 225, 902, 350+app.diaTim/4%5);
			ofsX = 480;
			ofsY=5;
			setShadowColor(app,0);
			lCol=16776960;
			if(app.dia_str_col_num!=0){
				ofsY=1;
				lCol=4797220;
			}
			app.dia_sub_str_col_num=-1;
			sys_key_req(KEY_DIR_20, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			
		}
		app.diaTim++;
	}
	setFont( 0, 20 );
	__setColor( app, lCol );
	// Lines are placed at y = 310 + diaSubH, and then 30 pixels apart. Example: with a second line
	// and dia_sub_str[0] present, diaSubH is -30, giving y values of 280, 310, 340 and 370.
	drawString_sub( app, str, ofsX, diaDotH[app.dialogFlg-1]+diaSubH, ofsY );
	if( diaH != 16 ){
		drawString_sub( app, app.diaSubStr, ofsX, diaDotH[app.dialogFlg-1]+30+diaSubH, ofsY );
	}
	
	if( app.dia_sub_str_col_num == 0 ){
		__setColor( app, 16766498 );
	}
	else{
		if( app.dia_sub_str_col_num != -1 ){
			__setColor( app, 4797220 );
		}
	}
	for(j=0;j<2;j++){
		if( app.dia_sub_str[j].Length > 0 ){
			drawString_sub( app, app.dia_sub_str[j], ofsX, diaDotH[app.dialogFlg-1]+(2+j)*30+diaSubH, ofsY );
		}
	}
}
//敵依存のパラメータ（HP,MP）のセット
private int otomon_para_get( GameLib app, int otomon_idx, int get_para, int chr = 0 )//1:hp,2:mp,3:atk,4:def,5:int,6:agi
{	
	// Stats 1–6 add the per-companion bonus at scr_hensu[4282 + idx]. With a character (chr not
	// -1), the result is that character's matching stat × (value + growth at 3789 + idx) / 100,
	// truncated and capped at 99999 for HP and 9999 otherwise. chr defaults to 0, so scaling
	// applies unless -1 is passed. Example: base 50, bonus 10, growth 40 and character stat 150
	// give 150 × 100 / 100 = 150.
	int ret = otomon_para_tbl[otomon_idx][get_para];
	// Maps stats 1–6 to character parameters 8, 9, 0, 1, 4 and 5.
	int[] tmp_tbl = new int[]{ 8,9,0,1,4,5 };
	if( get_para >= 1 && get_para <= 6 ){		//HP,MP～素早さを取得する時
		ret += app.scr_hensu[4282 + otomon_idx];
		if( chr != -1 ){
			ret = (chr_para_get(app, chr, tmp_tbl[get_para-1]) * (ret + app.scr_hensu[3789 + otomon_idx]))/100;
			if( get_para == 1 ){
				if( ret >= 99999 ){
					ret = 99999;
				}
			}
			else{
				if( ret >= 9999 ){
					ret = 9999;
				}
			}
		}
		else{										//キャラ依存でもないならば成長率の計算を行わない。
			ret += app.scr_hensu[3789 + otomon_idx];
		}
	}
	return ret;
}

/// <summary>
/// Sets current HP and MP to their full values, after first recomputing the maxima. -1 handles all
/// three companion slots (formation 5–7) and skips any slot not in formation. Each companion is
/// scaled by the character at scr_hensu[1211 + formation index - 3].
/// </summary>
private void otomon_hp_mp_reset( GameLib app, int ohidx )		//仲間化と同時にHP,MP,攻撃力～のリセットを行う
{	
	int btl_tairetu_idx = -1;

	otomon_hp_mp_max_reset(app,ohidx );

	if( ohidx == -1 ){
		btl_tairetu_idx = btl_tairetu_idx_get2( app, 5 );
		if( btl_tairetu_idx != -1 ){
			sint_set2( app, app.scr_hensu, 560, 1281,
									otomon_para_get( app, app.scr_hensu[ 409 ], 1, app.scr_hensu[1211 + btl_tairetu_idx - 3] ) );
			app.scr_hensu[576] = (short)otomon_para_get( app, app.scr_hensu[ 409 ], 2, app.scr_hensu[1211 + btl_tairetu_idx - 3] );
		}
		btl_tairetu_idx = btl_tairetu_idx_get2( app, 6 );
		if( btl_tairetu_idx != -1 ){
			sint_set2( app, app.scr_hensu, 561, 1282, otomon_para_get( app, app.scr_hensu[ 410 ], 1, app.scr_hensu[1211 + btl_tairetu_idx - 3] ) );
			app.scr_hensu[577] = (short)otomon_para_get( app, app.scr_hensu[ 410 ], 2, app.scr_hensu[1211 + btl_tairetu_idx - 3] );
		}
		btl_tairetu_idx = btl_tairetu_idx_get2( app, 7 );
		if( btl_tairetu_idx != -1 ){
			sint_set2( app, app.scr_hensu, 562, 1283, otomon_para_get( app, app.scr_hensu[ 411 ], 1, app.scr_hensu[1211 + btl_tairetu_idx - 3] ) );
			app.scr_hensu[578] = (short)otomon_para_get( app, app.scr_hensu[ 411 ], 2, app.scr_hensu[1211 + btl_tairetu_idx - 3] );
		}
	}
	else{

		btl_tairetu_idx = btl_tairetu_idx_get2( app, 5 + ohidx );
		sint_set2( app, app.scr_hensu, 560 + ohidx, 1281 + ohidx,
								otomon_para_get( app, app.scr_hensu[ 409 + ohidx ], 1, app.scr_hensu[1211 + btl_tairetu_idx - 3] ) );
		app.scr_hensu[576 + ohidx] = (short)otomon_para_get( app, app.scr_hensu[ 409 + ohidx ], 2, app.scr_hensu[1211 + btl_tairetu_idx - 3] );
	}
}
/// <summary>
/// Recomputes max HP (568 + i) and max MP (584 + i) for one slot, or for all three when ohidx is
/// -1, and lowers current values that exceed them. Example: new max 120 and current 150 give
/// current 120.
/// </summary>
private void otomon_hp_mp_max_reset( GameLib app, int ohidx )		//上限値のみのリセット
{	
	int sta = 0;
	int last = 3;
	int hp;
	int mp;
	int btl_tairetu_idx = -1;
	if( ohidx != -1 ){
		sta = ohidx;
		last = sta + 1;
	}

	for( var i = sta ; i < last ; i++ ){
		btl_tairetu_idx = btl_tairetu_idx_get2( app, 5 + i );
		if( btl_tairetu_idx != -1 ){
			hp = otomon_para_get( app, app.scr_hensu[ 409 + i ], 1, app.scr_hensu[1211 + btl_tairetu_idx - 3] );
			mp = (short)otomon_para_get( app, app.scr_hensu[ 409 + i ], 2, app.scr_hensu[1211 + btl_tairetu_idx - 3] );
			sint_set2( app, app.scr_hensu, 568 + i, 1289 + i, hp );
			app.scr_hensu[584 + i] = (short)mp;
			
			if( hp < sint_get2( app, app.scr_hensu, 560 + i, 1281 + i ) ){
				sint_set2( app, app.scr_hensu, 560 + i, 1281 + i, hp );
			}
			if( mp < app.scr_hensu[576 + i] ){
				app.scr_hensu[576 + i] = (short)mp;
			}

		}
	}
}
/// <summary>
/// Builds a fresh new-game state. It zeroes every flag and variable and then fills in the initial
/// party, equipment, skills, names, companions (0, 3, 1), 9999 money and coins, starting location
/// 9, and a formation holding only character 0. The system file is saved partway through.
/// </summary>
private void game_data_init( GameLib app)
{	
	app.plyIdx=0;
	for( var i = 0 ; i < 7000 ; i++ ){
		app.scr_flg[i] = 0;
	}
	for( var i = 0 ; i < 6000 ; i++ ){
		app.scr_hensu[i] = 0;
	}

	sint_set( app, app.scr_hensu, 469, 3000 );
	wep_work_init(app);	//特技エフェクト処理ワークの初期化
	bcombo_data_init(app);	//コンボボーナスデータの初期化
	for( var i = 0 ; i < 4 ; i++ ){
		app.scr_hensu[899 + i] = ini_ply_data[i][0];
		app.scr_hensu[675 + i] = -1;
		app.scr_hensu[683 + i] = -1;
		app.scr_hensu[691 + i] = -1;
		app.scr_hensu[627 + i] = -1;
		app.scr_hensu[755 + i] = -1;
		app.scr_hensu[1025 + i * 4] = ini_ply_data[i][1];
		app.scr_hensu[1026 + i * 4] = ini_ply_data[i][2];
		app.scr_hensu[1027 + i * 4] = ini_ply_data[i][3];
		app.scr_hensu[1028 + i * 4] = -1;
		app.scr_hensu[699 + i] = 0;
		app.scr_hensu[1145 + i] = 0;
		app.scr_hensu[1153 + i] = 0;
		
		lvup_dat_set(app,i,2);
		
		if( ini_ply_data[i][4] >= 0 ){
			item_soubi( app, 0, -1, i, ini_ply_data[i][4], 0 );
		}
		if( ini_ply_data[i][5] >= 0 ){
			item_soubi( app, 1, -1, i, ini_ply_data[i][5], 0 );
		}
		if( ini_ply_data[i][6] >= 0 ){
			item_soubi( app, 2, -1, i, ini_ply_data[i][6], 0 );
		}
		if( ini_ply_data[i][7] >= 0 ){
			item_soubi( app, 3, -1, i, ini_ply_data[i][7], 0 );
		}
		// Each non-negative entry from index 8 up to 16 sets bit (entry + 1) in that
		// character's field. Negative entries are skipped.
		for( int len, adr = 8 ; adr <= 16 ; adr++ ){
			if( ini_ply_data[i][adr] >= 0 ){
				len = ini_ply_data[i][adr] + 1;
				sint_bit_set( app, app.scr_hensu, 763 + ( i * 15 ), 15, len, 1 );
			}
		}
		sint_set2( app, app.scr_hensu, 555 + i , 1276 + i , chr_para_get( app, i, 8 ) );
		// Current MP starts as the sum of three parts read at 579 + i, 715 + i and 891 + i.
		app.scr_hensu[571 + i] = (short)(app.scr_hensu[579 + i] + app.scr_hensu[715 + i] + app.scr_hensu[891 + i]);
		for( var j = 0 ; j < 3 ; j++ ){
			app.scr_hensu[ zoku_lv_idx[j] + i ] = ini_zoku_data[i][j];
			app.scr_hensu[ 587 + i + j * 8 ] = 0;
		}
		if( i < 4 ){
			app.ply_name_tbl[i] = chr_name_tbl[i];
			name_data_set( app, app.ply_name_tbl[i], i );
		}
		app.scr_hensu[1174 + i] = 2;
		app.scr_hensu[937 + i ] = 4;
		app.scr_hensu[945 + i] = 0;
		app.scr_hensu[929 + i] = 0;
		app.scr_hensu[1145 + i] = 4;
	}
	// Slots 4–7 have no starting data, so they get only empty (-1) references and the same default
	// settings as the party.
	for( var i = 4 ; i < 8 ; i++ ){
		app.scr_hensu[675 + i] = -1;
		app.scr_hensu[683 + i] = -1;
		app.scr_hensu[691 + i] = -1;
		app.scr_hensu[627 + i] = -1;
		app.scr_hensu[755 + i] = -1;
		app.scr_hensu[937 + i] = 4;
		app.scr_hensu[945 + i] = 0;
		app.scr_hensu[929 + i] = 0;
		app.scr_hensu[1145 + i] = 4;
	}
	//耐久度を100にしておく。
	for( var i = 0 ; i < 8 ; i++ ){
		app.scr_hensu[953 + i] = 100;
		app.scr_hensu[961 + i] = 30;
	}
	
	for( var i = 0 ; i < default_sinraido.Length ; i++ ){	//神雷同
		app.scr_hensu[19+i] = default_sinraido[i];
	}

	app.scr_hensu[409]=0;				//おともにボミー
	app.scr_hensu[410]=3;				//ミタラ
	app.scr_hensu[411]=1;				//スラち
	app.scr_hensu[408]=-1;				//偉大な賢者の書
	app.scr_hensu[4235] = -1;			//3つのかぎ
	app.scr_hensu[4236] = -1;			//
	app.scr_hensu[4237] = -1;			//

	otomon_hp_mp_reset( app, -1 );
	app.scr_hensu[436] = 9999;			//お小遣い
	app.scr_hensu[454] = 9999;			//魔法のコイン
	app.scr_hensu[460] = 9;			//現在地

	app.scr_flg[140] = 0;
	app.sys_save[25] = app.scr_flg[140];
	data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );	//ファイル全体の保存
	app.scr_hensu[421]=9;
	app.scr_hensu[1275]=app.scr_hensu[421];	//最後に移動したフィールドの番号
	
	app.scr_hensu[1248]=9;		//最後に冒険前拠点での番号

	sint_bit_set( app, app.scr_hensu, 473, 3 , 1, 1 );
	for( var i = 0 ; i < 6 ; i++ ){
		app.scr_hensu[430 + i] = -1;		//編成位置を未編成に
		app.scr_hensu[1211 + i] = -1;
	}
	app.scr_hensu[430]=0;
	app.scr_hensu[1211]=0;
	app.encounter_init_flg = 1;
	for( var i = 0 ; i < 38 ; i++ ){
		// All 38 companion level thresholds start at the first entry of otomon_next_lv.
		app.scr_hensu[3827 + i] = otomon_next_lv[0];
	}
	for( var i = 0 ; i < 40 ; i++ ){
		app.scr_hensu[1396 + i] = 2;
		app.scr_hensu[1436 + i] = 50;
	}
	app.scr_hensu[271]=99;
	app.scr_hensu[420]=-1;//出発点
	app.scr_hensu[554]=0;//パティ度

	app.scr_hensu[923]=99;//３つのかぎ度
	app.scr_hensu[1161]=0;//おともアイテム
	have_item_list_init( app );
	effect_work_init();	//エフェクト使用キャラ検索用のワーククリア

	app.scr_flg[60] = 1;
	app.scr_flg[101] = 0;
	app.keep_data_chk_start = 1;
	app.ship_chk_cancel = 0;
	app.gchr_talk_id = -1;
	
	// Carry-over rewards are applied from the system save. Item 334 is given if it is enabled and
	// not yet owned, and items 339 and 361 are set to the stored ticket and sys_save[193] counts.
	if( app.sys_save[140] != 0 && get_have_item_num( app, 334, 0 ) == 0 ){			//団子1袋
		item_chk( app, 334, 1 );
	}
	if( GetTicket( app ) != 0 ){			//クック長変更可能回数
		item_dat_set2( app, 339, GetTicket( app ) );
	}	
	if( app.sys_save[193] != 0 ){			//おともリーダー変更可能回数
		item_dat_set2( app, 361, app.sys_save[193] );
	}
	
	rireki_trophy_housyuu_init( app );	//クリアリスト、トロフィー情報の蓄積開始
	if( shared_data.crack_flg == 0 ){
		app.scr_flg[ 29 ] = 0;
	}
	else{
		app.scr_flg[ 29 ] = 1;		//クラック使用スタート = 1
	}
	app.scr_hensu[39]=0;
	app.scr_flg[185] = 0;
	app.scr_flg[ 133 ] = 99;
	// scr_flg[185] becomes 2 when crack_flg is set, 1 when sys_save[32] is nonzero, and 0
	// otherwise.
	if( shared_data.crack_flg != 0 ){
		app.scr_flg[185] = 2;
	}
	else if( app.sys_save[32] != 0 ){
		app.scr_flg[185] = 1;
	}

	app.scr_flg[ 137 ] = 1;

	app.scr_flg[ 177 ] = 1;
	
	shop_random_wep_reset(app);	//家来爺と炎龍（商品60番台）の情報の初期化
	
}

//セーブ用のアイテム配列を作る
//セーブウィンドウでのデータの素材を作る
private void save_item_make( GameLib app )
{	int i,j;
	sbyte[] tmpChr = new sbyte[7000];
	short[] tmpHen = new short[6000];
	
	// Rows 0–2 read save indices 0–2 and rows 3–4 read indices 5–6, always offset by 2. Example:
	// row 4 gives idx 6, which loads file 8.
	int[] f_idx_tbl=new int[]{ 0, 5 };
	for( i = 0 ; i < 5 ; i++){
		int idx;
		if( i < 3 ){
			app.menu_one_page_data[i] = string.Format( "データ．{0}", get_str_large_num( app, i+1, 1 ) );
			idx = f_idx_tbl[0] + i;
		}
		else{
			app.menu_one_page_data[i] = string.Format( "データ．{0}", get_str_large_num( app, i+1, 1 ) );
			idx = f_idx_tbl[1] + ( i - 3 );
		}
		{
			// Each file holds 7000 flag bytes followed by 6000 shorts starting at byte 7000.
			if( data_idx_load(app,app.any_buff,2 + idx, 19000 ) > 0 ){
				data_move_byte2byte( tmpChr, app.any_buff, 0, 0, 7000 );
				data_move_byte2short( tmpHen, app.any_buff, 0, 7000, 6000 );
				
				// Bit 0 marks the slot as used, and bits 1–2 hold the low two bits of tmpHen[371].
				app.sav_tmp_dat[i][0] = (short)( 1 | ( ( tmpHen[371] << 1 ) & ( 3 << 1 ) ) ); //虹の橋使用フラグ
				app.sav_tmp_dat[i][1] = (sbyte)tmpHen[421];	//マップ番号
				app.sav_tmp_dat[i][105] = (sbyte)tmpHen[407];
				app.sav_tmp_dat[i][2] = tmpHen[445];
				// Minutes and seconds are packed as (value / 60) << 8 | value % 60. Example: 125
				// packs to (2 << 8) | 5 = 517.
				app.sav_tmp_dat[i][3] = (short)( ( tmpHen[446] / 60 << 8 ) | (  tmpHen[446] % 60 ) );		// 経過時間
		
				app.sav_tmp_dat[i][4] = tmpHen[926];
				app.sav_tmp_dat[i][5] = 0;
				app.sav_tmp_dat[i][6] = tmpHen[469];
				app.sav_tmp_dat[i][7] = tmpHen[470];
				app.sav_tmp_dat[i][125] = tmpHen[416];	//ビックバン勝利フラグ
				app.sav_tmp_dat[i][126] = tmpHen[417];	//アリーナチャンピオンフラグ
				app.sav_tmp_dat[i][122] = tmpHen[409];
				app.sav_tmp_dat[i][123] = tmpHen[410];
				app.sav_tmp_dat[i][124] = tmpHen[411];
				app.sav_tmp_dat[i][121] = tmpChr[140];
				app.sav_tmp_dat[i][106] = 0;
				// Flag 106 is set only when tmpHen[2] is at least 85 and the map is neither 1 nor
				// 31.
				if( tmpHen[2] >= 85 && app.sav_tmp_dat[i][1] != 1 && app.sav_tmp_dat[i][1] != 31 ){
					app.sav_tmp_dat[i][106] = 1;
				}
				for(j=0;j<6;j++){
					//i = save data numner, j = player number
					app.sav_tmp_dat[i][8 + j] = tmpHen[430 + j];
					app.sav_tmp_dat[i][113 + j] = tmpHen[1211 + j];//編成位置
					int idx1 = tmpHen[1211 + j];
					// A negative formation entry means an empty slot, so no stats are copied for
					// it.
					if(idx1>=0){
						app.sav_tmp_dat[i][16 + j] = tmpHen[899 + idx1];
						sint_set2( app, app.sav_tmp_dat[i], 24 + j, 89 + j, sint_get2( app, tmpHen, 555 + idx1, 1276 + idx1 ) );
						app.sav_tmp_dat[i][32 + j] = tmpHen[571 + idx1];
						app.sav_tmp_dat[i][40 + j] = tmpHen[1201 + idx1];
						sint_set2( app, app.sav_tmp_dat[i], 48 + j, 97 + j, 
										 sint_get2( app, tmpHen, 563 + idx1, 1284 + idx1) +
										 sint_get2( app, tmpHen, 707 + idx1, 1292 + idx1 ) +
										 sint_get2( app, tmpHen, 883 + idx1, 1300 + idx1) );
						app.sav_tmp_dat[i][56 + j] =  (short)(tmpHen[579 + idx1] + 
																			tmpHen[715 + idx1] +
																			tmpHen[891 + idx1]);
					}
					app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX + j] = tmpHen[19 + idx1];
				}
				for(j=0;j<8;j++){
					// Each name is stored as a length byte at 1272 + j * 20, followed by
					// that many UTF-8 bytes. A zero length gives an empty name.
					byte[] _tmp = new byte[tmpChr[1272 + j * 20]];
					
					for( int _n = 0; _n < _tmp.Length; _n++ ) {
						_tmp[_n] = (byte)tmpChr[1272 + j * 20 + 1 + _n];
					}
					app.sav_tmp_dat_name[i][j] = System.Text.Encoding.UTF8.GetString( _tmp );
				}
			}
			else{
				// An empty or unreadable slot is marked unused (0) with map 33.
				app.sav_tmp_dat[i][0] = 0;
				app.sav_tmp_dat[i][106] = 0;
				app.sav_tmp_dat[i][1] = 33;
				app.sav_tmp_dat[i][105] = 0;
				app.sav_tmp_dat[i][121] = 1;
			}
		}
	}
}

}
