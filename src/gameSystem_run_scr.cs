/*
 * Per-frame map support for gameSystem: run_scr drives one frame, and paint_scr with the char_disp
 * family draws it. run_scr clears the work area and runs the script, then handles effect waits,
 * belt and ice floors, queued NPC events, menus, shops and player movement. It then lets each live
 * character think or follow a scripted move, and re-marks the cells it stands on in map_data.
 * Helpers turn a position plus facing into the cell or character ahead (muki_pos_get, hit_chk,
 * chr_idx_search, worp_hit_chk, talk_chk). All state is shared through the GameLib fields, so the
 * order of calls inside run_scr matters.
 */
using System.Xml.Schema;
using System.Security;
using UnityEngine;
/// <summary>
/// ゲーム補助プログラム
/// </summary>
public partial class gameSystem{
/// <summary>
/// Pattern tables built once per instance by ptn_grid from a count and a 32 by 32 size;
/// char_font_set hands them to image_ptn_set_name_png.
/// </summary>
short []sys00_ptn = ptn_grid(399, 32, 32);
short []sys01_ptn = ptn_grid(191, 32, 32);
short []sys02_ptn = ptn_grid(5, 32, 32);
short []sys06_ptn = ptn_grid(1, 32, 32);
short []sys07_ptn = ptn_grid(3, 32, 32);
short []kumo00_ptn = ptn_grid(3, 32, 32);
short []kumo02_ptn = ptn_grid(1, 32, 32);
/// <summary>
/// 反射方向さくせい座標 取得
/// asebi06.c 7786
/// </summary>
int get_muki_atr( GameLib app, int hit, int muki ){
	// Packs four bits of hit chosen by direction; any muki outside 0..3 returns 0. Example
	// hit=0x36: muki 0 gives ((0x36>>2)&12)|(0x36&3) = 12|2 = 14, while muki 3 gives the low
	// nibble 6.
	int skm = 0;
	switch( muki ){
	case 0:
		skm = ((hit>>2)&12)|(hit&3);
		break;
	case 1:
		skm = ((hit>>4)&15);
		break;
	case 2:
		skm = ((hit>>4)&12)|((hit>>2)&3);
		break;
	case 3:
		skm = hit&15;
		break;
	}
	return skm;
}
/// <summary>
/// オブジェクト足元座標 アトリビュート設定
/// asebi06.c 7057
/// </summary>
void set_hit_atr( GameLib app, short x, short y, int sizX, int sizY, bool flg ){
	// Covers every 60-dot cell the box touches; x=50 with sizX=20 spans columns 50/60=0 to
	// 69/60=1.
	int mx,my;
	// 足元の升 (60 ドット) にキャラあり (0x2000) を付ける / 外す。数は run_scr_work_clr が毎フレーム戻す
	for( mx = x/60; mx <= (x+sizX-1)/60; mx++ ){
		for( my = y/60; my <= (y+sizY-1)/60; my++ ){
			// Cells outside the map are skipped rather than clamped.
			if( mx<0 || my<0 || mx>=app.map_size_x || my>=app.map_size_y ) continue;
			if( flg ){
				app.map_data[mx][my] |= 0x2000;
				app.map_atr_cnt[mx][my]++;
			}
			else if( app.map_atr_cnt[mx][my] == 0 ){
				// Clearing never lowers the counter; the bit is dropped only while the cell's
				// count is still 0.
				app.map_data[mx][my] &= ~0x2000;
			}
		}
	}
}
/// <summary>
/// キャラクターへの接触判定を処理する
///  asebi06.c 7025
/// </summary>
int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis ){
	// Converts to cells, steps chrDis/map_cel_size cells along muki and stores the pixel corner in
	// hitX/hitY. Example: x=125, cell 60, muki 0, chrDis 60 gives cell 2+1=3 and hitX=180. Off-map
	// cells return 0xff, others the low byte of map_data.
	x = muki_pos_get( app, 0, (short)(x/app.map_cel_size), muki, chrDis/app.map_cel_size );
	y = muki_pos_get( app, 1, (short)(y/app.map_cel_size), muki, chrDis/app.map_cel_size );
	app.hitX = (short)(x*app.map_cel_size);
	app.hitY = (short)(y*app.map_cel_size);
	if( x<0 || x>=app.map_size_x || y<0 || y>=app.map_size_y ) return 0xff;

	return app.map_data[x][y]&0xff;
}
/// <summary>
/// キャラクターへの接触判定を処理する
///  asebi06.c 7025
/// </summary>
/// <returns>1=移動可能 アトリビュート</returns>
/// <remarks>
/// 判定を起こすチップへの接触判定 app_map_keypad_ctrl
/// 主人公の移動判定
/// </remarks>
int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis ){
	// Same stepping as hit_chk2 but with a fixed 60-dot cell; the bounds allow up to twice
	// map_size.
	x = muki_pos_get( app, 0, (short)(x/60), muki, chrDis/60 );
	y = muki_pos_get( app, 1, (short)(y/60), muki, chrDis/60 );
	app.hitX = (short)(x*60);
	app.hitY = (short)(y*60);

	if( x<0 || x>=app.map_size_x*2 || y<0 || y>=app.map_size_y*2 ){
		// 256 marks a position off the map; it cannot be confused with a byte attribute.
		return 256;
	}
	int a = get_atr_data(app,x*60,y*60);
	return a;
}
/// <summary>
/// 座標からアトリビュートを求める
/// </summary>
/// <remarks>
/// さくせい できていない
/// map_jidou_atr_data 取得に使っている
/// 地形移動は、直接を参照していないので結局未実装
/// 使われていない
///	地形移動の判定で使われるが、参照されていないみたい
/// asebi06.c 6972
/// マップアトリビュートから
/// <param name="x">現在の座標</param>
/// <param name="y">現在の座標</param>
/// <returns>アトリビュート</returns>
/// </remarks>
short get_atr_data(GameLib app, int x, int y ){
	// Returns 0 for every position, so hit_chk yields 0 for any in-range cell.
	return 0;
}
/// <summary>
/// 地形アトリビュート検索
/// 
/// app_eve_mset->MapPtnChk
/// </summary>
///<param name="x">チェック位置</param>
///<param name="size_x">w</param>
///<param name="size_y">h</param>
///<param name="ptn">return</param>
///<param name="mode">0=2cel mode:1=1cel</param>
/// <remarks>
/// 
/// 使われていない
/// </remarks>
int map_ptn_chk( GameLib app, int x, int y, int size_x, int size_y, int ptn , int mode){
	// Mode 0 steps columns by 2 and rows by 1, any other mode steps both by 2, over size*2 cells
	// each way. The scanned area must lie inside map_data, since the indexes are not checked here.
	// Returns 1 on the first cell whose low byte equals ptn.
	x = x/app.map_cel_size;
	y = y/app.map_cel_size;
	if( mode == 0 ){
		for( int i=0;i<size_x*2;i+=2){
			for( int j=0;j<size_y*2;j++){
				if( (app.map_data[x+i][y+j]&0xff) == ptn ){	// 移動不可判定
					return 1;
				}
			}
		}
	}
	else{
		for( int i=0;i<size_x*2;i+=2){
			for( int j=0;j<size_y*2;j+=2){
				if( (app.map_data[x+i][y+j]&0xff) == ptn ){	// 移動不可判定
					return 1;
				}
			}
		}
	}
	return 0;
}
/// <summary>
/// 会話チェック処理
/// 
/// app_eve_mset->TalkChk
/// 
/// 移動モードか調べている
/// </summary>
/// <returns>0=NPCがいない。 それ以外=NPCの番号を返す</returns>
/// <remarks>
/// null_chrclrす時、app_eve_mset->TalkChk を使っている
/// 
/// 引数は、移動モードを調べるのに使われる
/// asebi06.c 9552
/// </remarks>
/// <param name="x">現在</param>
/// <param name="y">現在</param>
/// <param name="muki">1キャラの向き</param>
/// <param name="mode">往復歩くは除く</param>
int talk_chk( GameLib app, short x, short y, sbyte muki, int mode ){
	// Modes 0 and 3 test the given spot; other modes test one 60-dot step ahead in muki.
	switch(mode){
	case 0:case 3:
		break;
	default:
		x = muki_pos_get( app, 0, x, muki, 60);
		y = muki_pos_get( app, 1, y, muki, 60);
		break;
	}
	int a = hit_chk( app, x, y, 0, 0 );
	switch(mode){
	case 0:case 3:case 5:
		break;
	default:
		// With hit_chk giving only 0 or 256 here, a&0xaa is 0 in both cases, so these modes return
		// -1 at this point.
		if( (a&0xaa) == 0 ){
			return -1;
		}
		break;
	}
	{
		int b;
		// Modes 0/3 accept only character types 2, 11, 9 and 12; other modes accept any type
		// except those, and mode 5 with one of those types falls through to -1.
		b = chr_idx_search( app, app.plyIdx, x, y, mode );
		if( b!= -1 ){
			switch(mode){
			case 0: case 3:
				break;
			default:
				if( app.gchr_char_type[b] != 2 &&
					app.gchr_char_type[b] != 11 &&
					app.gchr_char_type[b] != 9  &&
					app.gchr_char_type[b] != 12 
				){
					return b;
				}
				break;
			}
			if( (mode == 0 || mode == 3  ) &&
				(app.gchr_char_type[b] == 2 ||
				app.gchr_char_type[b] == 11 ||
				app.gchr_char_type[b] == 9 ||
				app.gchr_char_type[b] == 12 ) 
			){
				return b;
			}
		}
	}
	return -1;

}
/// <summary>
/// オブジェクト画面内に居るか
/// </summary>
/// <returns>false=画面内ではない</returns>
bool worp_hani_chk( GameLib app, int x, int y, int i ){
	// True when the warp point lies within 23 dots on both axes; a=24 already fails.
	int a = app.worp_x[i]-x;
	int b = app.worp_y[i]-y;
	if( a>-24 && a<24 && b>-24 && b<24 ){
		return true;
	}
	return false;
}
/// <summary>
/// ◆イベントヒット判定 asebi06.c 9035
/// </summary>
/// <returns>-1=一致するターンブロックはない</returns>
/// <remarks>
/// 
/// 会話処理 や消す処理
/// </remarks>
int worp_hit_chk( GameLib app, int num, short x, short y, int mode ){
	// A non-player that is not type 1, or the player while scr_flg[37] is set, cannot trigger
	// warps; the warp character gets flag 17 and -1 is returned.
	if( (num != app.plyIdx && app.gchr_char_type[num] != 1) ||		// 動かして
		(num == app.plyIdx && app.scr_flg[37] != 0) ){
		app.gchr_flg[app.worp_chr_idx] = 17;
		return -1;
	}
	for( int i=0;i<app.worp_chr_cnt;i++){
		if( app.worp_flg[i] != 0 ){
			// Hit when the character's box lies wholly inside the warp box, or in mode 1 when it
			// is merely near the warp point.
			if( ( x>=app.worp_x[i] && x+(app.gchr_atr_size_x[num]) <= app.worp_x[i]+app.worp_atr_size_x[i] &&
				y>=app.worp_y[i] && y+(app.gchr_atr_size_y[num]) <= app.worp_y[i]+app.worp_atr_size_y[i] )
				|| ( mode == 1 && worp_hani_chk(app,x,y,i) )
			){
				// Type 1 characters get the warp index itself; otherwise the index is kept in
				// worp_hit_idx for worp_hit_para_set and the warp character's slot is returned.
				if( app.gchr_char_type[num] == 1 ){
					return i;
				}
				app.worp_hit_idx = i;
				return app.worp_chr_idx;
			}
		}
	}
	return -1;
}
/// <summary>
/// ◆ターンヒット時パラメータセット
/// </summary>
/// <remarks>
/// app_eve_mset.c 9189
/// </remarks>
void worp_hit_para_set( GameLib app ){
	// Reads worp_hit_idx, so it must run after worp_hit_chk has set it for the same warp.
	int num = app.worp_hit_idx;
	app.gchr_flg[app.worp_chr_idx] = 1;		//<= とりあえず生かしとく
	// All four X arrays get the same value so the warp character starts at rest on the warp point.
	app.gchr_make_x[app.worp_chr_idx]=app.gchr_old_x[app.worp_chr_idx]=app.gchr_object_x[app.worp_chr_idx]=app.gchr_x[app.worp_chr_idx] = app.worp_x[num];
	app.gchr_make_y[app.worp_chr_idx]=app.gchr_old_y[app.worp_chr_idx]=app.gchr_object_y[app.worp_chr_idx]=app.gchr_y[app.worp_chr_idx] = app.worp_y[num];
	app.gchr_muki[app.worp_chr_idx] = app.worp_muki[num];
	app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[num];
	app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[num];
	/*	パラメータをコピー */
	app.worp_snd_flg = 1;
	// makParDat must have room for worp_para_cnt entries of this warp.
	app.makParCnt = app.worp_para_cnt[num];
	for( int i=0; i<app.makParCnt; i++ ){
		app.makParDat[i] = app.worp_para[num][i];
	}
	// Map names are stored minus one; 1..8 or 31 are also copied to hensu 1275, so worp_map_name 4
	// writes 3 to both, while 1 writes 0 to 421 only.
	if( app.worp_map_name[num]>0 ){
		app.scr_hensu[421] = (short)(app.worp_map_name[num]-1);
		if( app.scr_hensu[421] <= 8 || app.scr_hensu[421] == 31 ){
			if( app.scr_hensu[421]>0 ){
				app.scr_hensu[1275]=app.scr_hensu[421];
			}
		}
	}
	if( app.worp_bit_num[num]>0 ){
		app.scr_hensu[429] = app.worp_bit_num[num];
		// The bit is set at most once; the same base 473 and width 3 are used for the get and the
		// set.
		if( sint_bit_get( app, app.scr_hensu, 473, 3, app.worp_bit_num[num] ) == 0 ){
			sint_bit_set( app, app.scr_hensu, 473, 3, app.worp_bit_num[num], 1 );
		}
	}
}
/// <summary>
/// キャラクター破棄処理
/// </summary>
/// <remarks>
/// ← app_move_chr_clr asebi06.c chrMovScreenOutPosChk 11910
/// </remarks>
/// <see cref="char_chk_clear" />
void worp_chr_clr( GameLib app ){
	// Only slots 1 to 189 get bit 16; slot 0 and higher indexes are left unchanged.
	if( (app.worp_chr_idx > 0) && (app.worp_chr_idx < 190) ){
		app.gchr_flg[app.worp_chr_idx] |= 16; 
	}
}
/// <summary>
/// 目的キャラクター@検索
/// 
/// chr_idx_search 2
/// </summary>
///	asebi06.c 8824
/// <param name="mode">=1 階段乗り降り時 35=2cel歩かせる 4= kick,点滅</param>
/// <returns>-1=一致するキャラクターはいない</returns>
/// <remarks>
/// この処理で、オブジェクト座標と比較しているのでターンヒット判定にも使われる
/// とりあえず２マスの座標との処理をオブジェクトに設定いしているのでこれで問題ないと思う
/// </remarks>
int chr_idx_search( GameLib app, int my, short x, short y, int mode ){
	int cnt,step,end;
	int k;
	int flg;
	int ret=-1;
	// Modes 0 and 4 first look for a warp; if the searcher is type 1 and one is hit, 256 is
	// returned at once.
	if( mode == 0 || mode == 4 ){					// msetTalkChkから
		ret = worp_hit_chk( app, my, x, y, 0 );		// ヒットチェック(ターン＆アイテム)
		if( ret>= 0 && app.gchr_char_type[my] == 1 ){
			return 256;
		}
	}
	// Modes 0, 3 and 4 scan from the last character down to 0, others from 0 up. The do-while
	// tests only after its body, so eveChrCnt must be at least 1.
	switch(mode){
	case 0:case 3:case 4:
		cnt = app.eveChrCnt-1;
		step = -1;		//<= 逆
		end = -1;
		break;
	default:
		cnt = 0;
		step = 1;
		end = app.eveChrCnt;
		break;
	}

	do{
		flg = 0;
		if( mode <= 1 || mode == 3 || mode == 4 ){
			if( ret>=0 ){
				// The warp slot is returned when the scan reaches it; its parameters are applied
				// unless mode is 4 or it is already the player's current event.
				if( cnt == ret ){
					if( mode != 4 && ret != app.ply_atr_now_eve ){
						worp_hit_para_set( app );
					}
					return ret;
				}
			}
			// Box test: the searcher's size, placed at x,y, must fit inside the candidate's object
			// box.
			if( x >= app.gchr_object_x[cnt] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[cnt]+app.gchr_atr_size_x[cnt] &&
				y >= app.gchr_object_y[cnt] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[cnt]+app.gchr_atr_size_y[cnt]
			){
				flg = 1;
			}
		}
		else{
			// Other modes compare cell centres (+30 each) with sub_dis_get; a result under 60
			// counts as the same cell.
			k = sub_dis_get( app, x + 30, y + 30, app.gchr_x[cnt] + 30, app.gchr_y[cnt] + 30 );
			if( k<60 ){		// マス
				flg  = 1;
			}
		}
		// A match counts only for a different, live character without flag bit 32.
		if( cnt != my && gchr_chk_life( app, cnt ) ){
			if( ( app.gchr_flg[cnt]&32 ) == 0 ){
				if( flg != 0 ){
					return cnt;
				}
			}
		}
		cnt+=step;
	}while(cnt != end );

	return -1;
}
/// <summary>
/// キャラクターの座標設定 (向き情報から)
/// 
/// new_chr_pos_set asebi06.c 8406
/// </summary>
/// <returns>向きに合わせて移動した座標</returns>
/// <param name="cod">0=X 1=Y</param>
/// <param name="pos">キャラの座標</param>
short muki_pos_get( GameLib app, int cod, short pos, sbyte muki, int size){
	if( (muki&1) == cod ){
		if( ((muki+1)&0x02) == 0 ){
			pos += (short)size;
		}
		else{
			pos -= (short)size;
		}
	}
	return pos;
}
/// <summary>
/// 地形とイベント関数呼び出し管理
/// 
/// スクリプト 開く
/// </summary>
void run_scr( GameLib app ){
	int my,mov;
	// Work clear and script run come first so the rest of the frame sees this frame's script
	// results.
	run_scr_work_clr( app );
	scr_go( app, 0 );	// run_scr_workのスクリプトを実行する
	if( app.eveChrCnt==0 ){
		return;
	}
	// While an effect wait is running, phase 2 is moved on with efe_wait_set(3) and the frame ends
	// after drawing the effect.
	if( app.efe_wait_pha!=0 ){
		if( app.efe_wait_pha == 2 ){
			efe_wait_set( app, 3 );
		}
		disp_efe_ctrl( app );
		app.map_rewrite_flg = 1;
		return;
	}
	// Floor movement runs only with no message shown, no message wait and no menu.
	if( app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0 ){
		jidou_yuka_mov_chk( app );			// ベルト 地形移動の判定ルーチン
		ice_yuka_mov_chk( app );			// 氷 地形移動の判定ルーチン
		if( app.scr_flg[177] == 3 ){
			app.scr_flg[177] = 0;
		}
	}
	// A queued NPC event starts only when the player stands exactly on its target and hensu 251 is
	// free; clearing npc_eve_req makes it fire once.
	if( app.npc_eve_req!=-1 && app.scr_hensu[251] == 0 && app.player_walk_end_flg!= 7 &&
		app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] &&
		app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx]
	){
		app.scr_hensu[254] = 0;
		app.scr_hensu[261] = 200;
		app.scr_hensu[262] = (short)app.npc_eve_req;
		app.scr_hensu[251] = 4;
		app.scr_flg[36] = 1;
		app.npc_eve_req = -1;
	}
	fukidasi_ctrl( app, 100 );
	// While locked or in a menu, route, zoom targets (-1) and the player's next position are reset
	// each frame.
	if( Scr_lock_chk( app ) || app.mnuFlg != 0 ){
		GSYS.route_ctrl_init(1);
		zoom_tx = zoom_ty = -1;
		ply_next_pos_init( app );
	}
	if( Scr_lock_chk(app) == false ){
		// The encounter request is consumed here even when the map has no enemies.
		if( app.encounter_init_flg != 0 ){
			if( app.map_emy_flg!=0 ){
				encounter_init( app );		// 敵キャラ発生 エンカウントマップ
			}
			app.encounter_init_flg = 0;
		}
		// With a menu open, characters are only animated, menu 32 forces a redraw, and the frame
		// ends before the movement loop.
		if( app.mnuFlg!=0 ){
			for( my=0;my<app.eveChrCnt;my++ ){
				if( app.gchr_flg[my] != 0 && ( app.gchr_flg[my] & 48)==0  ){
					gchr_cnt_ctrl( app, my );		// 歩かせる画像の変更
				}
			}
			if( app.mnuFlg == 32 ){
				app.map_rewrite_flg = 1;
			}
			menu_ctrl( app );
			return;
		}
		// Once disp_efe_ctrl sets bit 128, map effect mode 1 switches gamPha to 32 and both effect
		// fields are reset.
		if( app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg&128)==0 ){
			disp_efe_ctrl( app );
			app.map_rewrite_flg = 1;
			app.cptDrw &= ~8;
			if( (app.efe_draw_flg&128)!=0 ){
				switch( app.map_effect_mode ){
				case 1:
					app.gamPha = 32;
					break;
				case 2:
					break;
				}
				app.map_effect_mode =0;
				app.efe_draw_flg = 0;
			}
			return;
		}
		if( app.scr_hensu[462]!= 0 ){
			// ショップ判定
			if( app.shop_sel_flg <21 ){			// ショップ用書き換え
				app.sftKeyChg = 3;	// ボタンの種類 ショートカット無くす
			}
			select_shop_item( app, app.scr_hensu[462] );
			return;
		}
		if( app.scr_hensu[460]>0 ){			// v2 マップ
			gctrl_player_main( app );
		}
		else{
			player_world_main( app );		// 移動
		}
		if( app.scr_msg_wait != 0 ){
			ply_next_pos_init( app );
		}
	}
	else{
		ply_next_pos_init( app );
		if( app.scr_hensu[460]<=0 ){
			shared_data.key_spr_not_draw = 0;
		}
	}
	// Checked again because the player routines above may have opened a menu.
	if( app.mnuFlg!=0 ){
		return;
	}
	int mk_chr;
	int plyLock=0;
	app.map_rewrite_flg = 1;
	plyLock = Scr_lock_chk( app )?1:0;
	view_scrl_ctrl( app );		// ◆スクロールコントロール

	mk_chr = 0;
	for( my = 0; my < app.eveChrCnt; my++ ){
		if( app.gchr_flg[my] != 0){
			mov = 0;
			// The player is moved by gchr_think only when locked or move_play_chk allows it; other
			// characters are always tried.
			if( my != app.plyIdx ||
				plyLock != 0 ||	
				move_play_chk( app, my )
			){				// 主人公の移動
				mov = 1;
				if( move_char_chk( app, my ) || 				// 移動時のチェック
					(app.scr_msg_idx == -1 && app.scr_msg_wait == 0 )
				){
					mov = gchr_think( app, my, 0 );
					if( my == app.plyIdx ){
						app.map_rewrite_flg = 1;
					}
				}
			}
			// When gchr_think did not move the character, a scripted move is applied: an explicit
			// target position, or a distance step through gchr_move.
			if( mov==0 && chr_mov_code_get( app, my ) ){
				if( app.chr_mov_x != -1 && app.chr_mov_y != -1 ){
					app.gchr_object_x[my] = app.chr_mov_x;
					app.gchr_object_y[my] = app.chr_mov_y;
					app.gchr_spd[my] = app.chr_mov_spd;
				}
				else{
					gchr_move( app, my, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1 );		// キャラクターの移動ルーチン
				}
			}
			// Cell marking is refreshed: unmark the old position, then mark the new one; types 2,
			// 11 and 12 never mark cells.
			if( ( app.gchr_flg[my] & 48 ) == 0 ){
				if( app.gchr_char_type[my] != 2 && app.gchr_char_type[my] != 11 && 
					app.gchr_char_type[my] != 12 
				){
					set_hit_atr( app, app.gchr_old_x[my], app.gchr_old_y[my],
								app.gchr_atr_size_x[my], app.gchr_atr_size_y[my], false );
				}
				if( mk_chr==0 ){
					gchr_cnt_ctrl( app, my );		// 歩かせる画像の変更
				}
				if( app.gchr_char_type[my] != 2 && app.gchr_char_type[my] != 11 && 
					app.gchr_char_type[my] != 12 && (app.gchr_flg[my] & 0x30)==0
				){
					// A character with flag bit 8 and no HP stops blocking cells unless
					// scr_flg[15] is set.
					if( ( app.scr_flg[15]!=0 || (app.gchr_flg[my]&8)==0 || app.gchr_hp[my]>0 ) ){
						set_hit_atr( app, app.gchr_object_x[my], app.gchr_object_y[my],
									app.gchr_atr_size_x[my], app.gchr_atr_size_y[my], true);
					}
				}
			}
			// The old position is saved so the next frame unmarks the right cells.
			app.gchr_old_x[my] = app.gchr_object_x[my];
			app.gchr_old_y[my] = app.gchr_object_y[my];
		}
	}
}
/// <summary>
/// Counts gchr_act_cnt down toward 0 each call. Flag 0x4000 with 0 HP always gives false, and flag
/// 0x2000 otherwise gives true. Otherwise the result is true once the counter reaches 0 without a
/// script lock; a counter of 1 becomes 0 and passes.
/// </summary>
bool tnk_act_chk( GameLib app, int num ){
	bool res=false;
	if( app.gchr_act_cnt[num] != 0 ){
		app.gchr_act_cnt[num]--;
	}
	if( ( app.gchr_flg[num]&0x4000 ) != 0 && app.gchr_hp[num] == 0 ){
		return res;
	}
	if( ( app.gchr_flg[num]&0x2000 ) != 0 || ( app.gchr_act_cnt[num] == 0 && Scr_lock_chk( app ) == false ) ){
		res = true;
	}
	return res;
}
/// <summary>
/// 画面表示処理
/// </summary>
void paint_scr( GameLib app ){
	int i;
	// Draw order: by default effects and the message window come first and cock_disp second; with
	// a menu open the order flips.
	int []sx={1,0};
	
	// With no characters, only a 960x640 fill is drawn, white when scr_flg[101] is 2, else black.
	if( app.eveChrCnt == 0 ){
		if( app.scr_flg[101] == 2 ){
			__setColor( app, 0xffffff );
		}
		else{
			__setColor( app, 0 );
		}
		_fillRect( 0, 0, 960, 640 );
		return;
	}
	if( app.scr_hensu[460] > 0 ){ 
		gctrl_v2_ctrl_draw( app );	// カメラ　＋　地形全般
	}
	else{
		world_point_draw( app );
	}
	if( msg_game_ctrl( app ) != 0 ){		//メッセージウインドウの表示処理(ゲーム中用)
		if( app.mnuFlg != 0 ){
			sx[0] = 0;
			sx[1] = 1;
		}
		for(i=0;i<2;i++){
			if( sx[i] == 0 ){
				cock_disp( app );
			}
			else{
				efe_control();               /* エフェクト処理 */
				shared_data.draw_3d_flg = 0;
				draw_req_effect(0,500);
				draw_req_effect(3,500);    // メッセージウインドウ クエストトラッカー
				shared_data.draw_counter = 0;
			}
		}
	}
	else{
		cock_disp( app );
	}
}
/// <summary>
/// 隣接キャラクターのチェック
/// </summary>
/// <returns>gchridx=OK 0=NG</returns>
/// <remarks>
/// app_rinsetu_info_chk
/// 判定を変更してる
/// </remarks>
int rinsetu_chk( GameLib app ,int gchridx , int size ){
	// Returns gchridx when both axis distances are at most size, so a gap of 60 passes with size
	// 60 and 61 fails; a neighbour at index 0 also yields 0.
	int x;
	x = app.gchr_x[app.plyIdx] - app.gchr_x[gchridx];
	if( x<0 ) x*=-1;
	if( x>size ) return 0;
	x = app.gchr_y[app.plyIdx] - app.gchr_y[gchridx];
	if( x<0 ) x*=-1;
	if( x>size ) return 0;
	return gchridx;
}
/// <summary>
/// キャラクターの表示設定
/// </summary>
/// <remarks>
/// app_gchr_disp
/// </remarks>
void char_disp( GameLib app ){
	int i,k,cnt;
	int work;
	// Holds characters deferred for y-sorting, one entry per character slot.
	short []dbuf=new short[190];
	cnt = 0;
	gchr_rinsetu_idx = -1;
	for( i=app.eveChrCnt-1;i>=0;i-- ){
		if( gchr_chk_life( app, i ) &&
			chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0 ) && app.gchr_image_num[i] != 90 &&
			app.gchr_char_type[i] != 15
		){
			// The player is skipped while scr_flg[37] is 2; char_disp_sub draws it then.
			if( i !=app.plyIdx || app.scr_flg[37] != 2 ){
				switch( app.gchr_spc_type[i] ){
				case 1:
				case 2:
					if(rinsetu_chk( app, i , 60 )!=0 ){
						gchr_rinsetu_idx = i;
					}
					break;
				}
				// Characters one cell wide (size 60 to 119) of the listed types are y-sorted; all
				// others are drawn at once.
				if( app.gchr_atr_size_x[i]/60 == 1 && app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 12 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 14 ){
					dbuf[cnt++] = (short)i;
				}
				else{
					gchr_disp( app, i );
				}
			}
		}
	}
	// Bubble sort by ascending y, so characters lower on screen are drawn later and appear in
	// front. Example: y 300 then 120 are swapped.
	for( i = 0; i<cnt-1;i++){
		for( k = cnt-1; k>i;k--){
			int p1 = app.gchr_y[dbuf[k]];
			int p2 = app.gchr_y[dbuf[k-1]];

			if( p1 < p2 || app.gchr_image_num[dbuf[k-1]] == 90 ){
				work = dbuf[k];
				dbuf[k] = dbuf[k-1];
				dbuf[k-1] = (short)work;
			}
		}
	}
	for( i=0;i<cnt;i++){
		gchr_disp( app, dbuf[i]);
	}
}
/// <summary>
/// 優先的に表示するキャラクターを先に表示.
/// </summary>
void char_disp_sub( GameLib app ){
	for( int i=app.eveChrCnt-1;i>=0;i-- ){
		// Draws exactly the cases char_disp skips: image 90 and the hidden player.
		if( app.gchr_image_num[i] == 90 || ( i == app.plyIdx && app.scr_flg[37] == 2 ) ){
			if( gchr_chk_life( app, i ) && chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0) ){
				gchr_disp( app, i );
			}
		}
	}
}
/// <summary>
/// 地層キャラクターの表示
/// </summary>
void char_disp_sub2( GameLib app ){
	for( int i=app.eveChrCnt-1;i>=0;i-- ){
		// Type 15 characters are drawn only here, since char_disp excludes them.
		if( app.gchr_char_type[i] == 15 ){
			if( gchr_chk_life( app, i ) && chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0) ){
				gchr_disp( app, i );
			}
		}
	}
}
/// <summary>
/// キャラクターワープ処理
///  プレイヤーのワープ?
/// </summary>
/// <remarks>
/// app_ply_worp app_evt25_ent
/// </remarks>
void chara_worp( GameLib app ,short chipx ,short chipy, sbyte muki ){
	// A zero hensu 422 requests a quick save on each warp.
	if( app.scr_hensu[422] == 0 ){
		app.q_save_flg = true;
	}
	// During effect wait phase 1 the target is only stored and the warp is deferred.
	if( app.efe_wait_pha == 1 ){
		app.efe_wait_worp_x = chipx;
		app.efe_wait_worp_y = chipy;
		app.efe_wait_worp_muki = muki;
		return;
	}
	gctrl_chara_worp( app, app.plyIdx, chipx, chipy, muki );
	ply_next_pos_init( app );	// 番地クリア
	app.scr_flg[28] = 16;
}
/// <remarks>
/// app_worp_pos_para_set
/// </remarks>
void worp_pos_para_set( GameLib app ){
	// Passes the player's make position and facing as three parameters.
	app.makParCnt = 3;
	app.makParDat[0] = app.gchr_make_x[app.plyIdx];
	app.makParDat[1] = app.gchr_make_y[app.plyIdx];
	app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
}
/// <summary>
/// 表示範囲判定
/// app_scr_area_chk
/// </summary>
/// <remarks>
/// 表示には影響するかもしれないが主人公指定なしがほとんどなので視認性は落ちるかも
/// </remarks>
bool chk_scr_area( GameLib app, int num, int x, int y, int ofs ){
	int sizeX = app.gchr_atr_size_x[num];
	int sizeY = app.gchr_atr_size_y[num];
	int i;
	int mx,my;
	int sizX,sizY;
	// A missing width replaces both sizes with one 60-dot cell.
	if( sizeX <= 0 ){
		sizeX = sizeY = 60;
	}
	// Tests hensu 451 plus one screen areas, since the bound is inclusive.
	for( i=0;i<=app.scr_hensu[451];i++){			//<=451 応急処置 V2
		mx = app.v2_scr_x[i];
		my = app.v2_scr_y[i];
		sizX = app.v2_scr_put_dot_size_x[i];
		sizY = app.v2_scr_put_dot_size_y[i];
		// When zoomed, each area is widened by screen_width and 640 and clamped to the scroll
		// limits.
		if( layer_zoom[1]!=1.0f || zoom_normal_flg != 0 ){		//<=? 移動の判定に影響してる
			mx = app.v2_scr_x[i]-screen_width/2;
			my = app.v2_scr_y[i]-380;
			sizX = app.v2_scr_put_dot_size_x[i]+screen_width;
			sizY = app.v2_scr_put_dot_size_y[i]+640;
			if( mx < app.scr_min_x ) mx = app.scr_min_x;
			if( my < app.scr_min_y ) my = app.scr_min_y;
			if( mx + sizX > app.scr_max_x ) sizX = app.scr_max_x - mx;
			if( my + sizY > app.scr_max_y ) sizY = app.scr_max_y - my;
		}
		// Overlap test with a 60-dot margin plus ofs on every side.
		if( x + sizeX > mx - ofs - 60  && x < mx + ofs + sizX + 60 && y + sizeY > my - ofs - 60 && y < my + ofs + sizY + 60 ){
			return true;
		}
	}
	// scr_flg[13] adds a test against the main scroll area; its right edge starts from view_x
	// rather than scr_x.
	if( app.scr_flg[13] !=0  ){		// 幅を広げて判定
		if( x + sizeX > app.scr_x - ofs - 60 && x < app.view_x+ofs+app.scr_put_dot_size_x + 60 && y + sizeY > app.scr_y - ofs - 60 && y < app.scr_y +ofs+ app.scr_put_dot_size_y + 60 ){
			return true;
		}
	}
	return false;
}
/// <summary>
/// ボーナスステータスアップ
/// </summary>
void bonus_status_up( GameLib app, int up_no ,int idx){
	// up_no 0 to 5 each map to one stat_add_set call; other values do nothing.
	switch( up_no ){
	case 0:
		stat_add_set( app, idx, 2, 1, 1 );

		break;
	case 1:
		stat_add_set( app, idx, 3, 1, 1 );
		break;
	case 2:
		stat_add_set( app, idx, 5, 1, 1 );
		break;
	case 3:
		stat_add_set( app, idx, 0, 2, 1 );
		break;
	case 4:
		stat_add_set( app, idx, 4, 1, 1 );
		break;
	case 5:
		stat_add_set( app, idx, 1, 2, 1 );
		break;
	}
}
/// <summary>
/// キャラフォントセット
///  ほとんど使われていない
/// </summary>
void char_font_set( GameLib app, int flg ){
	if( (flg&1) != 0  ){
		image_ptn_set_name_png( app, "set", 31, sys00_ptn, 0, 5,(int)120 );	// 0 sysmess_message_window0
	}
	if( (flg&256) != 0 ){
		image_ptn_set_name_png( app, "set", 44, sys01_ptn, 399, 6,(int)120 );    // 1 dir
		image_ptn_set_name_png( app, "set", 45, sys02_ptn, 590, 18,(int)120 );    // 2 show1
		image_ptn_set_name_png( app, "set", 60, sys07_ptn, 647, 23,(int)120 );    // 59 cursor (camp)
		//////// ナチュラルヒール
		image_ptn_set_name_png( app, "set", 8, null, -1, 12, (int)120);
		app.sys_img_read = true;
		// These two image sets load only when ad_disable_chk returns false.
		if( ad_disable_chk() == false ){
			image_ptn_set_name_png( app, "set", 59, sys06_ptn, 646, 22,(int)120 ); // 3 cur32
			image_ptn_set_name_png( app, "set", 38, null, -1, 9 ,(int)120);
		}
		image_ptn_set_name_png( app, "set1", 39, null, -1, 25,(int)120  );
	}
	if( (flg&128) != 0 ){
		// Rounds up to whole 60-dot cells: width 960 gives (960+59)/60 = 16, height 640 gives
		// 699/60 = 11.
		app.map_put_size_x = (short)((screen_width+59)/60);
		app.map_put_size_y = (short)((screen_height+59)/60);
		app.map_cel_size = 60;
		app.map_cel_line_x = (short)((screen_width+59)/60);
		mov_yuka_chk_init( app );
		app_image_load();
		menu_bup_img_set( app );
	}
	if( (flg& 16) != 0 ){		// バトル画面さくせい
		shared_data.cut_cen_idx = 0;
		app.cut_cen_data_flg = true;
		// Load mode 2 is used when the player's hensu entry is set and at least sys_save[43], else
		// mode 1; cut_cen_data_flg is raised only during the load.
		if( app.scr_hensu[1211+app.ply_fbx_load_idx] != -1 &&
			app.scr_hensu[1211+app.ply_fbx_load_idx] >= app.sys_save[43]
		){
			btl_chr_fbx_road_idx( app, 0, app.ply_fbx_load_idx, 2 );		// プレイヤー画像データ読み込み
		}
		else{
			btl_chr_fbx_road_idx( app, 0, app.ply_fbx_load_idx, 1 );		// プレイヤー画像データ読み込み
		}
		app.cut_cen_data_flg = false;
	}
	if( (flg&  2) != 0 ){
		{//イベントキャラのグラフィックパターンの作成
			int i;
			int cnt = chr_ptn_idx_tbl.Length;
			
			// Copies the first column of chr_ptn_idx_tbl from index 1 up; entry 1 is then
			// overwritten with 45.
			for(i=1;i<cnt;i++){
				app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
			}
		}
		app.image_ptn[1]=45;	// 主人公
	}
	// Bit 32 reloads only when map_op_del_flg is set.
	if( (flg & 32) != 0 && app.map_op_del_flg ){
		image_ptn_set_name_png( app, "set1", 39, null, -1, 25,(int)120  );
		image_ptn_set_name_png( app, "set", 45, sys02_ptn, 590, 18,(int)120 );    // 2 show1
		image_ptn_set_name_png( app, "set", 8, null, -1, 12,(int)120 );
		app_image_load();
	}
	if( (flg & 64)!=0 ){		//<= ネームドエフェクト用キャラ作成
		image_ptn_set_name_png( app, "set1", 11, null, -1, 19 ,(int)120);	// 11.cpkによびだし
		// Indexed by hensu 460 minus one, so bit 64 needs hensu 460 to be at least 1.
		if( top_obj_make_area_tbl[app.scr_hensu[460]-1][0] == 2 ){
			image_ptn_set_name_png( app, "set1", 49, kumo02_ptn, 679, 26 ,(int)120);     	// この画像をごうせいする。49.cpkによびだし
		}
		else{
			image_ptn_set_name_png( app, "set1", 49, kumo00_ptn, 676, 23 ,(int)120);     	// この画像をごうせいする。49.cpkによびだし
		}
		if( app.map_op_del_flg ){
			image_ptn_set_name_png( app, "set1", 39, null, -1, 25,(int)120  );
			image_ptn_set_name_png( app, "set", 45, sys02_ptn, 590, 18,(int)120 );    // 2 show1
			image_ptn_set_name_png( app, "set", 8, null, -1, 12 ,(int)120);
			app_image_load();
		}
	}
}
/// <summary>
/// RGB の各成分に割合(%)を掛けた色値を返す
/// </summary>
/// <remarks>
/// int 32 ビットなので気をつける
/// </remarks>
int color16_change(int r, int g, int b, int rgb_alpha){
	// Each component is scaled by rgb_alpha percent and masked to 8 bits, so r=200 at 50 gives
	// 100, while 255 at 150 gives 382 and wraps to 126 rather than clamping.
	return ( ( ( r * rgb_alpha ) / 100 & 0xff )<<16 | ( ( g * rgb_alpha ) / 100 & 0xff )<<8 | ( ( b * rgb_alpha ) / 100 & 0xff ) );
}
}
