/*
 * Draws the monster encyclopedia screen and the familiar book, which shares this screen when
 * app.otomon_zukan_flg is set, and handles backing out of it. The entry shown is
 * app.have_item_list[app.itemIdx], where -1 is an entry that is not yet known or contracted and
 * 9999 is a special entry. The 3D model for that entry is loaded into object slot 8 by
 * zukan_mon_img_get or otomon_img_get. menu_zukan_draw renders it, and menu_zukan_ret frees the
 * slot with the matching delete method on exit. The slot checks read the six familiar assignment
 * slots in app.scr_hensu: status at 3690+i, and the familiar number plus one at 3696+i.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
/// <summary>
/// Ascending boundary values used by zukan_no_get to turn a list position into a displayed number.
/// Each boundary at or below the position lowers the result by one, so the order must stay
/// ascending.
/// </summary>
short[] mon_zukan_atama_tbl2 = {
	0, 5, 10, 18, 24, 31, 39, 47, 52, 55, 58, 61, 64, 67, 70, 
	73, 77, 82, 90, 98, 105, 113, 121, 130, 135, 138, 141, 145, 149, 153, 
	158, 165, 173, 179, 187, 195, 203, 210, 214, 218, 222, 226, 231, 238, 245, 
	251, 258, 265, 273, 281, 289, 293, 297, 301, 305, 309, 314, 320, 327, 336, 
	345, 355, 365, 374, 383, 391, 398, 405, 412, 418, 422, 426, 430, 434, 438, 
	442, 443
};
/// <summary>
/// Camera x/y offsets for the encyclopedia model view; only row 0 is read in this file.
/// </summary>
float[,] zukan_mon_cam_tbl = {
	{0.0f, 0.0f}, 
	{0.0f, 0.3f}, 
	{0.0f, 0.2f}, 
	{0.3f, 0.4f}, 
	{0.0f, -0.3f}, 
	{0f,-0.5f},
	{-0.7f,0},
	{-0.25f,0},
	{-0.7f,0},
	{-0.5f,0.2f},
	{-0.5f,0.2f},
	{-0.18f,-0.5f},
	{-1.5f,0.1f}, 
	{-1f,0.1f},
	{-0.5f,0}, 
	{0,-0.4f}, 
	{0,-0.4f}, 
	{-0.2f,0}
};
/// <summary>
/// One row per familiar number. Column 0 is the attribute (-1 none), 1-6 HP..SPD in percent, 7 the
/// rarity in half stars, 8-13 the skills (-1 ends them); read through otomon_para_get.
/// </summary>
short[][] otomon_para_tbl = {
	new short[]{	     0,	    50,	    50,	    50,	    50,	    50,	    50,	     6, 1, 14, 0, 1, 14, 0},	// スラち: 属性 0, スキル欄 ヒール にらみ (残りはＬＶで解放: otomon_skill_kaihou_lv_tbl)
	new short[]{	    75,	    75,	    75,	    75,	    75,	    75,	    75,	     0, 2,1080}, 
	new short[]{	     0,	    75,	    75,	    75,	    75,	    75,	    75,	     0, 1, 14, 0, 1, 14, 0},	// スラすけ: スラちと同じ属性とスキル欄
	new short[]{	   125,	   125,	   125,	   125,	   125,	   125,	   125,	     9, 3,  10}, 
	new short[]{	   100,	   100,	   100,	   100,	   100,	   100,	   100,	     0, 2,1920}, 
	new short[]{	   125,	   125,	   125,	   125,	   125,	   125,	   125,	     8, 4,3600}, 
	new short[]{	   100,	   100,	   100,	   100,	   100,	   100,	   100,	     4, 2,4320}, 
	new short[]{	   100,	   100,	   100,	   100,	   100,	   100,	    75,	     1, 2,3840}, 
	new short[]{	   100,	   100,	   100,	   100,	   100,	   100,	   100,	     5, 2,4320}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     1, 6,   0}, 
	new short[]{	   100,	   100,	   100,	    75,	   100,	   100,	    75,	     8, 4,1320}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     0, 2,   0}, 
	new short[]{	   125,	   125,	   125,	   100,	   100,	   125,	   100,	     6, 2,  10}, 
	new short[]{	   100,	   100,	   100,	   125,	   125,	   100,	   125,	     5, 2,4680}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     3, 6, 600}, 
	new short[]{	   200,	   200,	   200,	   200,	   200,	   200,	   200,	     0,10,   0}, 
	new short[]{	   125,	   125,	   125,	   100,	   100,	   125,	   100,	     2, 4,2280}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     7, 4, 360}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     3, 6,1200}, 
	new short[]{	   200,	   200,	   200,	   100,	   100,	   200,	   100,	     1, 4,  10}, 
	new short[]{	    50,	    50,	    50,	   150,	   150,	    50,	   150,	     1, 4, 840}, 
	new short[]{	   125,	   125,	   125,	   100,	    75,	   100,	   100,	     7, 2,2400}, 
	new short[]{	   100,	   100,	   100,	   150,	   125,	    75,	   150,	     4, 8,   0}, 
	new short[]{	   150,	   150,	   150,	   100,	   125,	   150,	    75,	     8, 4,2640}, 
	new short[]{	   125,	   125,	   125,	    75,	    75,	   125,	    75,	     2, 2,4080}, 
	new short[]{	   175,	   175,	   175,	   175,	   175,	   175,	   175,	     0,10,   0}, 
	new short[]{	   100,	   100,	   100,	    50,	    50,	   100,	    50,	     3, 4,1680}, 
	new short[]{	   100,	   100,	   100,	   125,	   125,	   100,	   125,	     0, 4,1920}, 
	new short[]{	   100,	   100,	   100,	    50,	    50,	   100,	    50,	     4, 4,1440}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     8, 6, 360}, 
	new short[]{	   100,	   100,	   100,	    50,	    50,	   100,	    50,	     3, 2,3240}, 
	new short[]{	    50,	    50,	    50,	   100,	   100,	    50,	   100,	     2, 6,1080}, 
	new short[]{	   125,	   125,	   125,	   100,	    50,	   100,	    75,	     1, 2,3720}, 
	new short[]{	   125,	   125,	   125,	    50,	    75,	   100,	    75,	     4, 4,2760}, 
	new short[]{	   125,	   125,	   125,	    75,	   100,	   125,	   125,	     2, 4,2160}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     4, 2,1320}, 
	new short[]{	   100,	   100,	   100,	   125,	   125,	   100,	   125,	     1, 4, 120}, 
	new short[]{	   100,	   100,	   100,	    75,	    75,	   100,	    75,	     0, 4,  10}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     0, 6,   0}, 
	new short[]{	   100,	   100,	   100,	   150,	   125,	    75,	   150,	     8, 8,   0}, 
	new short[]{	    75,	    50,	   100,	   100,	    50,	   100,	   100,	     2, 4,3840}, 
	new short[]{	   150,	   150,	   150,	    75,	   100,	   125,	    75,	     0, 4,3120}, 
	new short[]{	   125,	   125,	   125,	    75,	    50,	   100,	   100,	     8, 2,  10}, 
	new short[]{	   125,	   125,	   125,	    50,	   100,	   100,	    75,	     6, 2,   0}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     4, 6,4320}, 
	new short[]{	   125,	   125,	   125,	    75,	    75,	   125,	    75,	     3, 6,2760}, 
	new short[]{	   150,	   150,	   150,	   100,	    75,	   150,	    75,	     3, 6,   0}, 
	new short[]{	   125,	   125,	   125,	   150,	   150,	    75,	   150,	     5, 8,   0}, 
	new short[]{	    50,	    50,	    50,	   100,	   100,	    50,	   100,	     0, 4,2520}, 
	new short[]{	   175,	   175,	   175,	   100,	   150,	   125,	    75,	     0,10,   0}, 
	new short[]{	    50,	    50,	    50,	   175,	   175,	    50,	   175,	     2, 4,  10}, 
	new short[]{	   150,	   150,	   150,	    75,	   100,	   150,	    75,	     3, 4,3600}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     4, 6, 720}, 
	new short[]{	    50,	   100,	    50,	    50,	   175,	   100,	    50,	     4, 8,   0}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     8, 4, 600}, 
	new short[]{	   150,	   150,	   150,	    75,	   100,	   150,	    75,	     1, 4,1320}, 
	new short[]{	    75,	    75,	    75,	   150,	   150,	    75,	   150,	     1, 0, 960}, 
	new short[]{	    50,	   175,	    50,	    50,	   150,	   100,	    50,	     3, 8,   0}, 
	new short[]{	    50,	   150,	    50,	    50,	   150,	   100,	    50,	     3, 8,   0}, 
	new short[]{	   125,	   125,	   125,	   100,	   100,	   125,	   100,	     2, 4,1440}, 
	new short[]{	   125,	    75,	   125,	    75,	   125,	    75,	   100,	     1, 4,2760}, 
	new short[]{	   125,	   125,	   125,	    75,	    75,	   125,	    75,	     2, 4,3960}, 
	new short[]{	    75,	   125,	    75,	   100,	    50,	    75,	   125,	     2, 4,3480}, 
	new short[]{	   100,	    75,	   100,	   100,	   150,	   100,	    75,	     6, 4, 600}, 
	new short[]{	   125,	   175,	   125,	    75,	   100,	   125,	    75,	     8, 8,   0}, 
	new short[]{	    75,	   125,	    75,	   100,	   150,	   125,	    75,	     6, 4, 360}, 
	new short[]{	   175,	   100,	   175,	   125,	   100,	   175,	   100,	     0, 6,   0}, 
	new short[]{	   100,	    50,	   100,	   100,	   100,	   100,	    50,	     2, 4,3600}, 
	new short[]{	    75,	   100,	    75,	   175,	   100,	    75,	   100,	     5, 6,   0}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     3, 6, 360}, 
	new short[]{	    75,	    75,	    75,	   150,	   125,	    75,	   150,	     5, 6, 960}, 
	new short[]{	    75,	    75,	    75,	   150,	   125,	    75,	   150,	     5, 6,1920}, 
	new short[]{	    75,	    75,	    75,	   175,	   150,	    75,	   150,	     6, 6, 600}, 
	new short[]{	   175,	   100,	   175,	    75,	    75,	   150,	    75,	     8, 6,   0}, 
	new short[]{	    75,	    75,	    75,	   125,	   125,	    75,	   125,	     8, 4,1920}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     0, 6, 120}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     0, 6,   0}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     0, 6,   0}, 
	new short[]{	    75,	    75,	    75,	   175,	   150,	    75,	   150,	     6, 6,   0}, 
	new short[]{	    75,	    75,	    75,	   100,	   100,	    75,	   100,	     3, 6,   0}, 
	new short[]{	    75,	    75,	    75,	   150,	   125,	    75,	   150,	     5, 6,   0}, 
};

/// <summary>
/// Item index per familiar number, used for the "『item』を回収します" line in collection mode; here entry
/// n is simply 358+n, so familiar 5 maps to item 363.
/// </summary>
short[] otomon_radar_item_tbl = { 358,359,360,361,362,363,364,365,366,367,368,369,370,371,372,373,374,375,376,377,
					 378,379,380,381,382,383,384,385,386,387,388,389,390,391,392,393,394,395,396,397,
					 398,399,400,401,402,403,404,405,406,407,408,409,410,411,412,413,414,415,416,417,
					 418,419,420,421,422,423,424,425,426,427,428,429,430,431,432,433,434,435,436,437,
					 438,439,440,441,442,443,444,445,446,447,448,449,450,451,452,453};

/// <summary>
/// Species names indexed by monster_dat_tbl[0][5]; a value of -1 is shown as "？？？" instead of
/// indexing this table.
/// </summary>
string[] zukan_syubetu_name_tbl = {
	"最下級モンスター",	/* 0 */
	"下級モンスター",	/* 1 */
	"二足歩行",		/* 2 */
	"四足歩行",		/* 3 */
	"立体造形",		/* 4 */
	"竜",			/* 5 */
	"小人",			/* 6 */
	"蚊",			/* 7 */
	"ゴースト",		/* 8 */
	"水棲生物",		/* 9 */
	"植物",			/* 10 */
	"虫",			/* 11 */
	"アンデッド",		/* 12 */
	"蛍",			/* 13 */
	"ロボット",		/* 14 */
	"神",			/* 15 */
	"謎の生命体",		/* 16 */
	"神聖生物",		/* 17 */
	"家具",			/* 18 */
	"悪魔",			/* 19 */
	"賦器魔",		/* 20 */
	"屍鬼",			/* 21 */
	"漆黒の影",		/* 22 */
	"黒パン",		/* 23 */
	"鏡餅",			/* 24 */
	"国家機密"		/* 25 */
};
/// <summary>
/// Attribute names for encyclopedia monsters, indexed directly by monster_dat_tbl[0][13], so index
/// 0 is the "none" name.
/// </summary>
string[] zukan_zoku_name_tbl = {
	"無",
	"業",
	"術",
	"仙道",
	"神",
	"科学",
	"神代",
	"鬼",
	"陰陽道",
	"古代術"
};
/// <summary>
/// Same attribute names without the leading "none" entry, because familiar attributes use -1 for
/// none; attribute 0 here matches index 1 of zukan_zoku_name_tbl.
/// </summary>
string[] zukan_zoku_name_tbl2 = {
	"業",
	"術",
	"仙道",
	"神",
	"科学",
	"神代",
	"鬼",
	"陰陽道",
	"古代術"
};
/// <summary>
/// With six strings, the n*2 and n*2+1 indexing covers familiar numbers 0 to 2.
/// </summary>
string[] otomon_memo = { "草原で仲間になったスライム。", "", "", "", "草原で仲間になったもう一匹のスライム。", "" };	// 使い魔の説明 (1 匹 2 行: 番号*2, 番号*2+1)

	/// <summary>
	/// Redraws the whole screen for the current entry, in this order: background windows, model or
	/// status picture, header info (stats when the entry is known, placeholders otherwise), buttons
	/// and guides, and then the scrolling list with any open selection menu.
	/// </summary>
	void menu_zukan_draw(GameLib app)
	{
		int ax,x,y,i,j;
		long work;
		bool known_flg = false;
		string buf = string.Empty;

		// Familiar book: the strategy menu is drawn underneath first, and the inner picture frame
		// is added only for entries below 36, which use the 3D model rather than a bust-up
		// picture.
		if(app.otomon_zukan_flg==true){
		  menu_senryaku_draw(app);
		  window_draw(app,22,128,916,400,32,0,100);
		  if(app.have_item_list[app.itemIdx]<36){
		    //窓
		    window_draw(app,39,141,528,348,8,0,100);
		  }
		}
		else{
		  //窓
		  window_draw(app,20,10,920,620,32,0,100);
		}

		// Model/picture area only for a real entry; -1 (unknown) and 9999 get no picture.
		if(app.have_item_list[app.itemIdx] > -1 && app.have_item_list[app.itemIdx] != 9999){
		  // genCnt is 0 once loading has finished; any other value shows the loading text instead.
		  if(app.genCnt==0){//モンスター
		    // The encyclopedia always shows the model; the familiar book shows it only when the
		    // familiar is neither dispatched nor placed in any of the six slots.
		    if(app.otomon_zukan_flg==false ||
		       (otomon_haken_chk(app,app.have_item_list[app.itemIdx])==0 &&
			otomon_haichi_chk(app,app.have_item_list[app.itemIdx])==0)){//使い魔派遣中はモンスターの絵を表示しない
		      ax=0;
		      y=0;
		      i = 100;
		      if(app.otomon_zukan_flg==true){
			// The camera starts at row 0 of zukan_mon_cam_tbl; entries 36 and up are shifted left
			// to make room for their bust-up picture.
			_cam.x = zukan_mon_cam_tbl[0,0];
			if(app.have_item_list[app.itemIdx]>=36){
			  _cam.x = -2.8f;
			}
			else if(app.have_item_list[app.itemIdx]==37){
			  _cam.x = -3.1f;
			}
			_cam.y = zukan_mon_cam_tbl[0,1];
		      }
		      // Object slot 8 is where the load methods below put idx 0, so this renders exactly
		      // the current entry's model.
		      draw3d_start(0,0,960,640);
		      //ビューポートにカメラ
		      draw3d_camera2(_cam,_rot,app._up,field_of_view);
		      // The orthographic size grows with the screen offset; for example, screen_ofy 20
		      // gives 3.0 + 0.2 = 3.2.
		      gcam.GetComponent<Camera>().orthographicSize = 3.0f+(float)screen_ofy/100.0f;

		      if(GSYS.cobj_data_obj[8]!=null) g3d_req(GSYS.cobj_data_obj[8]);

		      draw3d_end();
		      // Entries 36 and up also get a bust-up picture whose frame, genFlg2, cycles 0..3.
		      if(app.otomon_zukan_flg==true && app.have_item_list[app.itemIdx]>=36){
			DateTime now = System.DateTime.Now;
		        // The frame advances when the current second mod 10 equals genCnt2. genCnt2 is
		        // then set one below the current value, so the next match comes about nine seconds
		        // later: a hit at second 25 (remainder 5) stores 4, and the next hit is at second
		        // 34.
		        if(now.Second%(12-2)==app.genCnt2){//アニメーション間隔
		          app.genFlg2++;
		          if(app.genFlg2>3) app.genFlg2=0;
		          // A remainder of 0 gives -1, which is wrapped to 9 so that it can still match a
		          // later second.
		          app.genCnt2 = (System.DateTime.Now.Second%(12-2))-1;
		          if(app.genCnt2<0) app.genCnt2 = app.genCnt2+12-2;
		        }
			// Entry 36 and the other bust-up entries are placed at different screen positions.
			if(app.have_item_list[app.itemIdx]==36) menu_bup_draw(app,300,114,5,app.genFlg2,0,100);
			else menu_bup_draw(app,210,124,5,app.genFlg2,0,100);
		      }
		    }
		    else{//派遣中はチェック画面にする
		      // Pattern 423 marks a dispatched familiar; otherwise the familiar is placed and
		      // pattern 452 is shown.
		      if(otomon_haken_chk(app,app.have_item_list[app.itemIdx])!=0) draw_ptn(app,423,220,350);
		      else draw_ptn(app,452,220,350);//配置中
		    }
		  }
		  else{//ロード中
		    __setColor(app,0xffffff);//白
		    this.drawStringCenter("Now Loading...",300,320);
		  }
		}

		// ウィンドウ
	        if(app.otomon_zukan_flg==true){//仲魔帳
	          // Familiar book: the info bar is a 960x110 strip at the bottom of the screen, with
	          // fixed screen coordinates used below.
	          x=0;
	          y=530;
	          window_draw(app,x,y,960,110,4,0,100);//背景
	          window_draw(app,x+92,y+12,776,23,SYS_KEY_BUTTON_MOVE_END,0,100);
		  window_draw(app,x+146,y+45,672,54,16,0,100);
	        }
	        else{
	          x=20;
	          y=10;
	          window_draw(app,x,y,920,120,2*1024,0,100);
		  // Two one-pixel lines, one row apart, make a two-pixel divider under the header line.
		  drawLinePoly(x+22,y+32,x+22+612,y+32,0,0xd2c290,0);
		  drawLinePoly(x+22,y+32+1,x+22+612,y+32+1,0,0xd2c290,0);
	        }

		__setColor(app,0x493324);
		setShadowColor(app,0);

		// The number is shown for unknown (-1) entries as well; it is computed from the list
		// position app.itemIdx, not from the entry value.
		if(app.have_item_list[app.itemIdx] >= -1 && app.otomon_zukan_flg==false && app.have_item_list[app.itemIdx] != 9999){
		  drawString("No.",x+32,y+12);
		  draw_kazu_str_sub(app,zukan_no_get(app,app.itemIdx),3,x+32+50,y+12,0,0,10);
		}

		if(app.have_item_list[app.itemIdx] > -1 && app.have_item_list[app.itemIdx] != 9999){
		  // An entry counts as known through a different store per mode: the encyclopedia tests
		  // the bit at twice the entry number through byte_bit_get, and the familiar book tests
		  // app.scr_hensu[3751+n].
		  if((app.otomon_zukan_flg==false && byte_bit_get(app,app.scr_flg,1441,90,(app.have_item_list[app.itemIdx])<<1)!=0) ||
		     (app.otomon_zukan_flg==true && app.scr_hensu[3751+app.have_item_list[app.itemIdx]]!=0)){
		    known_flg = true;
		    if(app.otomon_zukan_flg==true){
		      //レベル表示
		      __setColor(app,0xffffff);
			setFont(0,20);
		      drawString_sub(app,"LV"    ,214,578,8);
		      // Level is stored zero-based at 3789+n and shown plus one; the NEXT value comes from
		      // 3827+n.
		      draw_kazu_str_sub(app,app.scr_hensu[3789+app.have_item_list[app.itemIdx]]+1,1,254,578,0,8,-1);
		      drawString_sub(app,"NEXT"    ,278,578,8);
		      // At displayed level 99 or above, dashes replace the NEXT count.
		      if(app.scr_hensu[3789+app.have_item_list[app.itemIdx]]+1<99){
			draw_kazu_str_sub(app,app.scr_hensu[3827+app.have_item_list[app.itemIdx]],1,342,578,0,8,-1);
		      }
		      else minus_draw_str(app,342,578,2,1,8,16);
		      drawString_sub(app,"戦闘"    ,364,578,8);

		      drawString_sub(app,"HP"    ,230,606,8);
		      drawString_sub(app,"％"    ,290,606,8);
		      // Columns 1 and 3-6 of otomon_para_get give HP, STR, VIT, INT and SPD percentages;
		      // column 2 is not shown on this screen.
		      draw_kazu_str_sub(app,otomon_para_get(app,app.have_item_list[app.itemIdx],1,-1),1,270,606,0,8,-1);

		      // Column 0 is the attribute, where -1 means none; other values index
		      // zukan_zoku_name_tbl2, which has no "none" entry.
		      work = otomon_para_get(app,app.have_item_list[app.itemIdx],0,-1);//属性
		      if(work!=-1) drawString_sub(app, "属性：" + zukan_zoku_name_tbl2[work],428,578,8);
		      else drawString_sub(app, "属性：無",428,578,8);

		      drawString_sub(app,"STR"    ,324,606,8);
		      drawString_sub(app,"％"    ,404,606,8);
		      draw_kazu_str_sub(app,otomon_para_get(app,app.have_item_list[app.itemIdx],3,-1),1,384,606,0,8,-1);
		      drawString_sub(app,"VIT"    ,428,606,8);
		      drawString_sub(app,"％"    ,508,606,8);
		      draw_kazu_str_sub(app,otomon_para_get(app,app.have_item_list[app.itemIdx],4,-1),1,488,606,0,8,-1);
		      drawString_sub(app,"INT"    ,532,606,8);
		      drawString_sub(app,"％"    ,612,606,8);
		      draw_kazu_str_sub(app,otomon_para_get(app,app.have_item_list[app.itemIdx],5,-1),1,592,606,0,8,-1);
		      drawString_sub(app,"SPD"    ,636,606,8);
		      drawString_sub(app,"％"    ,716,606,8);
		      draw_kazu_str_sub(app,otomon_para_get(app,app.have_item_list[app.itemIdx],6,-1),1,696,606,0,8,-1);

		      drawString_sub(app,"レア度："    ,532,578,8);
		      // Five star slots of two half-stars each, read from column 7. For slot ax, a
		      // remainder of exactly one draws a half star (pattern 35 over 36), a larger
		      // remainder draws a full star (34), and none left draws 36. For example, 7 gives
		      // three full stars, one half star and one empty star.
		      for(ax=0;ax<5;ax++){
			if(ax*2<otomon_para_tbl[app.have_item_list[app.itemIdx]][7]){
			  if(otomon_para_tbl[app.have_item_list[app.itemIdx]][7]-ax*2==1){
			    draw_ptn_sub(app,36,608+ax*27,578,100,100,0);
			    draw_ptn_sub(app,35,608+ax*27,578,100,100,0);
			  }
			  else draw_ptn_sub(app,34,608+ax*27,578,100,100,0);
			}
			else draw_ptn_sub(app,36,608+ax*27,578,100,100,0);
		      }
		    }
		    else{
		      // Row 0 of monster_dat_tbl holds the monster being shown; column 6 is the base HP,
		      // multiplied by 10 when bit 1 of column 21 is set.
		      work = app.monster_dat_tbl[0][6];
		      if((app.monster_dat_tbl[0][21]&1)!=0) work = work*10;
		      // Outside the arena check, HP is scaled by the difficulty parameter as a percentage:
		      // 500 HP with a parameter of 150 gives mul 150 and 750 HP.
		      if(tougijyou_monster_chk(app.now_monster_group_tbl[0])==0){
                        int mul = 100;
                        mul = mul*btl_nanido_param_get(app,app.monster_dat_tbl[0][3], 0, (btl_mon_stat_uwanose_chk(app, app.monster_dat_tbl[0][1], app.have_item_list[app.itemIdx]))) / 100;
			work = work*mul/100;
		      }
		      // Capped so the value fits the digit display.
		      if(work>99999999) work=99999999;
		      buf = string.Format("属性：{0}",zukan_zoku_name_tbl[app.monster_dat_tbl[0][13]]);
		      drawString(buf,x+114,y+12);
		      drawString("HP",x+228,y+12);
		      // Entry 24 shows ∞ in place of its HP figure.
		      if(app.have_item_list[app.itemIdx]==24){
			drawString("∞",x+228+60,y+12);
		      }
		      else draw_kazu_str_sub(app,work,1,x+228+100,y+12,0,0,10);
		      i = j = 0;
		      // EXP comes from column 14 and GOLD from column 15; both are ten times larger when
		      // bit 2048 of column 21 is set. The (100+0)/100 factor leaves the value unchanged.
		      if((app.monster_dat_tbl[0][21]&2048)!=0){
		    	i = (app.monster_dat_tbl[0][14])*(100+0)/100*10;
		    	j = j+(app.monster_dat_tbl[0][15]-0)*(100+0)/100*10;
		      }
		      else{
		    	i = (app.monster_dat_tbl[0][14])*(100+0)/100;
		    	j = j+(app.monster_dat_tbl[0][15]-0)*(100+0)/100;
		      }
		      // scr_flg[140] values 2 and 3 raise both rewards by 25% and 50%; for example, EXP
		      // 400 becomes 600 under value 3.
		      if(app.scr_flg[140]==2){
		      	i = i*125/100;
		    	j = j*125/100;
		      }
		      else if(app.scr_flg[140]==3){
		      	i = i*150/100;
		    	j = j*150/100;
		      }
		      drawString("EXP",x+366,y+12);
		      // A reward of zero is drawn as dashes rather than the digit 0.
		      if(i!=0) draw_kazu_str_sub(app,i,1,x+366+100,y+12,0,0,10);
		      else minus_draw_str(app,x+366+100,y+12,7,0,0,10);
		      drawString("GOLD",x+502,y+12);
		      if(j!=0) draw_kazu_str_sub(app,j,1,x+502+110,y+12,0,0,10);
		      else minus_draw_str(app,x+502+110,y+12,7,0,0,10);

		      drawString("ドロップアイテム",x+32,y+38);
		      drawString("：",x+32+220,y+38);
		      // Columns 16, 17 and 18 are the normal, rare and very rare drops; -1 shows "なし",
		      // otherwise the item's icon and name are drawn.
		      if(app.monster_dat_tbl[0][16]==-1) drawString("なし",x+32+306,y+38);
		      else{
			draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][16]),x+32+276,y+38,36,36,0);
			drawString(item_nam_tbl[app.monster_dat_tbl[0][16]],x+32+306,y+38);
		      }
		      
		      drawString("レアドロップアイテム",x+32,y+38+26);
		      drawString("：",x+32+220,y+38+26);
		      if(app.monster_dat_tbl[0][17]==-1) drawString("なし",x+32+306,y+38+26);
		      else{
			draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][17]),x+32+276,y+38+26,36,36,0);
			drawString(item_nam_tbl[app.monster_dat_tbl[0][17]],x+32+306,y+38+26);
		      }
		      
		      drawString("激レアドロップアイテム",x+32,y+38+52);
		      drawString("：",x+32+220,y+38+52);
		      if(app.monster_dat_tbl[0][18]==-1) drawString("なし",x+32+306,y+38+52);
		      else{
			draw_ptn_sub(app,get_item_icon(app.monster_dat_tbl[0][18]),x+32+276,y+38+52,36,36,0);
			drawString(item_nam_tbl[app.monster_dat_tbl[0][18]],x+32+306,y+38+52);
		      }

		      //窓
		      window_draw(app,x+646,y+36,244,54,USER_KEY_BUTTON_MAX,0,100);
		      drawString_sub(app,"『種　別』",x+646+122,y+40,1);
		      // The species box reads column 5; -1 shows question marks.
		      if(app.monster_dat_tbl[0][5]!=-1) drawString_sub(app,zukan_syubetu_name_tbl[app.monster_dat_tbl[0][5]],x+646+122,y+40+26,1);
		      else drawString_sub(app,"？？？",x+646+122,y+40+26,1);
		    }
		  }
		}

		// Placeholders for entries that are not known, including -1, so the layout stays the same
		// without revealing data.
		if(known_flg==false && app.have_item_list[app.itemIdx] >= -1 && app.have_item_list[app.itemIdx] != 9999){
		  if(app.otomon_zukan_flg==true){
		    __setColor(app,0xffffff);
		    drawString_sub(app,"LV  1",214,578,8);
		    drawString_sub(app,"NEXT ",278,578,8);
		    drawString_sub(app," ?? 戦闘",324,578,8);
		    drawString_sub(app,"属性：??",428,578,8);
		    drawString_sub(app,"HP　???",230,606,8);
		    drawString_sub(app,"STR　???",324,606,8);
		    drawString_sub(app,"VIT　???",428,606,8);
		    drawString_sub(app,"INT　???",532,606,8);
		    drawString_sub(app,"SPD　???",636,606,8);
		    drawString_sub(app,"レア度：??",532,578,8);
		  }
		  else{
		    drawString("属性：－",x+114,y+12);
		    drawString("HP",x+228,y+12);
		    minus_draw_str(app,x+228+100,y+12,7,0,0,10);
		    drawString("EXP",x+366,y+12);
		    minus_draw_str(app,x+366+100,y+12,7,0,0,10);
		    drawString("GOLD",x+502,y+12);
		    minus_draw_str(app,x+502+110,y+12,7,0,0,10);
		    drawString("ドロップアイテム",x+32,y+38);
		    drawString("：",x+32+220,y+38);
		    drawString("－－－－－－－－",x+32+306,y+38);
		    drawString("レアドロップアイテム",x+32,y+38+26);
		    drawString("：",x+32+220,y+38+26);
		    drawString("－－－－－－－－",x+32+306,y+38+26);
		    drawString("激レアドロップアイテム",x+32,y+38+52);
		    drawString("：",x+32+220,y+38+26+52);
		    drawString("－－－－－－－－",x+32+306,y+38+52);
		    //窓
		    window_draw(app,x+646,y+36,244,54,USER_KEY_BUTTON_MAX,0,100);
		    drawString_sub(app,"『種　別』",x+646+122,y+40,1);
		    drawString_sub(app,"－－－－－－－",x+646+122,y+40+26,1);
		  }
		}

		if(app.otomon_zukan_flg==true){//仲魔帳
		  if(app.have_item_list[app.itemIdx] >= -1 && app.have_item_list[app.itemIdx] != 9999){
		    // i is the button brightness in percent; while the button is focused in the open
		    // sub-screen it takes the value from icade_col_par_get.
		    i = 100;
		    if(app.selGrp==1 && app.selOptSta!=0) i = icade_col_par_get();
		    // An entry that is not contracted (-1) draws its buttons at half brightness and in
		    // grey.
		    if(app.have_item_list[app.itemIdx]==-1){//単色化
			i = i/2;
			__setColor(app,0x949494);
		    }
		    // At app.scr_hensu[2] of 85 or more, two buttons are drawn side by side (special list
		    // and support effect); below that, only the special list button is drawn, centred at
		    // 208.
		    if(app.scr_hensu[2]>=85){//85レベル以上で特技ができる
		      menu_button_draw(app,113,460,0,0,app.selGrp!=1?0:1,i,app.selUse!=0?0:KEY_DIR_6,0,"特技リスト",0,0xffffff);
		      i = 100;
		      if(app.selGrp==2 && app.selOptSta!=0) i = icade_col_par_get();
		      if(app.have_item_list[app.itemIdx]==-1){//単色化
			i = i/2;
		      }
		      menu_button_draw(app,303,460,0,0,app.selGrp==2 && app.selOptSta!=0?1:0,i,app.selUse!=0?0:KEY_DIR_7,0,"サポート効果",0,0xffffff);
		    }
		    else{
		      menu_button_draw(app,208,460,0,0,app.selGrp==1 && app.selOptSta!=0?1:0,i,app.selUse!=0?0:KEY_DIR_6,0,"特技リスト",0,0xffffff);
		    }

		    __setColor(app,0xffffff);
		    // The description is two memo strings joined together. In collection mode it names the
		    // item from otomon_radar_item_tbl instead.
		    if(app.have_item_list[app.itemIdx]!=-1){
		      if(app.otomon_otachidai_flg==false) drawString_sub(app,otomon_memo[app.have_item_list[app.itemIdx]*2]+otomon_memo[app.have_item_list[app.itemIdx]*2+1],480,543,9);
		      else drawString_sub(app,"『"+item_nam_tbl[otomon_radar_item_tbl[app.have_item_list[app.itemIdx]]]+"』を回収します",480,543,9);
		      //説明欄のボタンガイド
		      if(app.selUse==0){
			// The button-guide x position depends on the entry: 55 for 36, 10 for 37, and 185 for
			// all others.
			if(app.have_item_list[app.itemIdx]==36){
			  sys_key_req(KEY_DIR_10,55,224,250,215,1,2);
			}
			else if(app.have_item_list[app.itemIdx]==37){
			  sys_key_req(KEY_DIR_10,10,224,250,215,1,2);
			}
			else sys_key_req(KEY_DIR_10,185,224,250,215,1,2);
		      }
		    }
		    else drawString_sub(app,"まだ契約されていない使い魔です。",480,543,9);
		  }
		}
		else{//図鑑用ボタン
		  // Encyclopedia mode: two search buttons at x 106 and 284.
		  string[] s = new string[]{"ＮＥＷ検索","頭出し検索"};
		  // 図鑑ボタン
		  for(x=0;x<2;x++){
		    ax = 100;
		    if(x==2){
		      if(app.have_item_list[app.itemIdx]<0 || app.monster_dat_tbl[0][5]==-1) ax=50;
		    }
		    // A button is highlighted only when selGrp is nonzero and the button index equals
		    // selAsk; its key is dropped while the jump view is open.
		    menu_button_draw(app,106+178*x,562,0,0,app.selGrp==0 || x!=app.selAsk ? 0 : 1,ax,app.zukan_jump_flg!=0 ? 0 : KEY_DIR_8+x,0,s[x],0,0xffffff);
		  }
		  if(app.selUse==0) sys_key_req(KEY_DIR_10,185,224,250,215,1,2);
		}

		//持ちモンスター
		if(app.zukan_jump_flg==0){
		  // The entry list is hidden, and its drag area reset, while the jump view
		  // (zukan_jump_flg) is open.
		  x=578;y=142;
		  if(app.otomon_zukan_flg==false) window_draw(app,x,y,268,451,8,0,100);
		  else{
		    x=580;
		    y=141;
		    window_draw(app,x,y,268,376,8,0,100);
		  }

		  // Scroll range in rows is the list length minus the visible rows (7 for the
		  // encyclopedia, 5 for the book), clamped at 0. For example, 20 entries in the
		  // encyclopedia give 13 rows, or 728 pixels at 56 per row.
		  if(app.otomon_zukan_flg==false) ax = app.have_item_list_max-7;
		  else ax = app.have_item_list_max - 5;
		  if(ax<0) ax=0;

		  draw_item_bar_analog(app,884,200,255,ax*56,56,app.itemIdxSta*56);
		  // Drag selection is registered only when no selection menu is open.
		  if(app.selUse==0){
		    //選択エリア
		    if(app.otomon_zukan_flg==true) drag_area_set(0,x,y,268,380,9,6,6,1,254,58,0,60);
		    else drag_area_set(0,x,y,268,460,9,8,8,1,250,54,0,56);
		  }
		  // Passed to item_list_draw as -1 when selGrp is 0 and -2 otherwise.
		  ax = -1;
		  if(app.selGrp!=0) ax = -2;

		  if(app.otomon_zukan_flg==false){//図鑑
		    item_list_draw(app,x+9,y+2,250,54,0,56,app.have_item_list,app.menu_one_page_data,ref app.itemIdxSta,8,app.have_item_list_max,1,app.itemIdx,ax,9,-1);
		  }
		  else{//仲魔帳
		    item_list_draw(app,587,149,254,58,0,60,app.have_item_list,app.menu_one_page_data,ref app.itemIdxSta,6,app.have_item_list_max,1,app.itemIdx,ax,10,-1);

		    // 選択メニュー
		    if(app.selUse!=0){
		      if(app.otomon_otachidai_flg==true){
			// In collection mode, the 9999 entry opens menu 23, whose second line names the
			// familiar in slot selCurPos; that slot stores the number plus one, so 1 is subtracted
			// before indexing otomon_name.
			if(app.have_item_list[app.itemIdx]==9999){
			  string[] s = new string[]{menu_sel_str_tbl[23][0],string.Format(menu_sel_str_tbl[23][1],otomon_name[app.scr_hensu[3696+app.selCurPos]-1])};
			  sel_window_draw(app,5,220,s,menu_sel_ans_str_tbl[23],2,app.selOdr,KEY_DIR_11,0);
			}
			else
			  sel_window_draw(app,5,220,menu_sel_str_tbl[45],menu_sel_ans_str_tbl[45],2,app.selOdr,KEY_DIR_11,0);
		      }
		      else if(app.otomon_haken_flg==false) {
			// Outside collection mode, the non-dispatch book uses menu 55 with a sub-count from
			// sub_num_get, and dispatch mode uses menu 58.
			sel_window_draw_sub(app, 5, 220 ,menu_sel_str_tbl[55],menu_sel_ans_str_tbl[55],null,sub_num_get(app),app.selOdr,KEY_DIR_7,0,0,0,2,0);
		      }else{
			sel_window_draw(app,5,220,menu_sel_str_tbl[58],menu_sel_ans_str_tbl[58],2,app.selOdr,KEY_DIR_7,0);
		      }
		    }
		  }
		}
		else drag_area_reset();
	}

	/// <summary>
	/// Back-button handler; the first matching case wins. The familiar sub-screen closes first,
	/// then the jump view. Next an open selection menu closes, and only after that is the screen
	/// itself left. All of this is skipped while an effect is drawing.
	/// </summary>
	void menu_zukan_ret(GameLib app)
	{
		// Closing the familiar sub-screen returns focus to button group 2.
		if(app.otomon_zukan_flg==true && app.selOptSta!=0 && app.sys_save[31]!=0 &&
		   app.otomon_haken_flg==false && app.otomon_otachidai_flg==false && app.selUse==0){//使い魔の特技等画面から戻る
		  app.selOptSta=0;
		  app.selGrp = 2;
		}else if(app.zukan_jump_flg!=0){
		  // Leaving the jump view releases images 1 and 27.
		  app.zukan_jump_flg=0;
		  app.genFlg=0;
		  app.selUse=0;
		  image_delete(app,1);
		  image_delete(app,27);
		}
		else{
		  // While efe_draw_flg is nonzero, no state changes; only menu_ret_snd_cancel_flg is set.
		  if(app.efe_draw_flg==0){
		    if(app.selUse!=0){
		      app.selUse=0;
		    }else{
		      // genCnt is cleared so that a later open starts from the loaded state.
		      app.genCnt=0;//念のため
		      app.sftKeyChg2=0;
		      // Dispatch and collection modes both return to menu 8 and free the model in slot 0;
		      // collection mode also clears its three related flags.
		      if(app.otomon_haken_flg==true){
			app.otomon_haken_flg = false;
			app.otomon_zukan_flg = false;
			app.selAsk = 0;
			app.selOdr = 0;
			app.selOpt = 0;
			app.selMnu = 8;
			otomon_img_del(app,0);
		      }
		      else if(app.otomon_otachidai_flg==true){
			app.otomon_otachidai_set_flg = false;
			app.otomon_otachidai_flg = false;
			app.otomon_rader_flg = false;
			app.otomon_zukan_flg = false;
			app.selAsk = 0;
			app.selOdr = 0;
			app.selOpt = 0;
			app.selMnu = 8;
			otomon_img_del(app,0);
		      }
		      else if(app.otomon_zukan_flg==true){
			// Leaving the familiar book returns to menu 18 with the list reset to its top;
			// menu_senryaku_ret runs unless selOpt is 99.
			app.sub_cock_draw_cancel_flg=0;
			app.selEqu=0;
			app.selOdr=0;
			app.selOptSta=1;
			app.otomon_zukan_flg=false;
			app.selMnu = 18;
			otomon_img_del(app,0);
			app.itemIdx = 0;
			app.itemIdxSta=0;
			if(app.selOpt!=99){
			  app.selOpt = 0;
			  menu_senryaku_ret(app);
			}
		      }else{//図鑑
			// Leaving the encyclopedia frees its model and returns to menu 7 through
			// sel_ctrl_sub_init.
			app.sub_cock_draw_cancel_flg=0;
			zukan_mon_img_del(app,0);
			app.selMnu = 7;
			sel_ctrl_sub_init(app,2,app.selSys,7,4,1);
		      }
		      // Reached by every exit path of this branch, after the mode's own cleanup.
		      kill_menu();
		    }
		  }else{
		    menu_ret_snd_cancel_flg = 1;
		  }
		}
	}

	/// <summary>
	/// Returns idx minus the number of table entries up to idx, plus one. For idx 7, the first
	/// entry above 7 is 10 at i=2, giving 7-1=6; for idx 5 the result is 4, because 5 itself is a
	/// boundary.
	/// </summary>
	int zukan_no_get(GameLib app,int idx)
	{
		int i;

		// Stops at the first boundary greater than idx; past the last boundary i ends at the table
		// length.
		for(i=0;i<(mon_zukan_atama_tbl2).Length;i++){
			if(mon_zukan_atama_tbl2[i] > idx){
				break;
			}
		}

		return idx-(i-1);
	}

	void zukan_mon_img_get(GameLib app,int img_no,int idx,float scalex,float scaley,float scalez)
	{
		// A negative img_no passes -1. Otherwise the low byte is the image and the next byte is
		// the second argument, so 0x0305 loads image 5 with 3.
		btl_mon_fbx_road(app,img_no<0 ? -1 : (img_no & 0x00ff),img_no>>8 & 0xff,idx,-2);
		// Scaling is applied only when the load produced an object in slot 8+idx.
		if(GSYS.cobj_data_obj[8+idx] != null){
			M_postScale(8+idx,scalex,scaley,scalez);
		}
	}

	void otomon_img_get(GameLib app,int img_no,int pal,float scalex,float scaley,float scalez,int obj_idx)
	{
		// Familiar models use image numbers offset by 100 and load into slot 8+obj_idx.
		btl_mon_fbx_road(app,100+img_no,pal,obj_idx,-2);
		if(GSYS.cobj_data_obj[8+obj_idx] != null){
		  // Familiars flagged by hanten_otomo_chk are mirrored by negating the x scale.
		  if(hanten_otomo_chk(img_no)!=0){//反転
		    M_postScale(8+obj_idx,-scalex,scaley,scalez);
		  }
		  else{
		    M_postScale(8+obj_idx,scalex,scaley,scalez);
		  }
		}
	}
	/// <summary>
	/// Frees the object in slot 8+idx and the texture in 108+idx, resets the kept texture names,
	/// and sets the global unload request; it does the same as otomon_img_del.
	/// </summary>
	void zukan_mon_img_del(GameLib app,int idx)
	{
		deleteGameObjectRec(8+idx);
		deleteTexRec(108+idx);
		keep_read_tex_name_reset();

		GSYS.res_unload_req_flg=1;
	}
	void otomon_img_del(GameLib app,int idx)
	{
		deleteGameObjectRec(8+idx);
		deleteTexRec(108+idx);
		keep_read_tex_name_reset();

		GSYS.res_unload_req_flg=1;
	}

	/// <summary>
	/// Returns 1 if any of the six slots has status 3 and holds this familiar; slots store the
	/// number plus one, so familiar 0 matches the value 1.
	/// </summary>
	int otomon_haken_chk(GameLib app,int otomon_no)
	{
		int i;
		int flg=0;

		for(i=0;i<6;i++){
			if(app.scr_hensu[3690+i]==3 && app.scr_hensu[3696+i]==otomon_no+1){
				flg = 1;
				break;
			}
		}

		return flg;
	}
	/// <summary>
	/// Same scan as otomon_haken_chk, but it matches status 2, which the screen treats as placed.
	/// </summary>
	int otomon_haichi_chk(GameLib app,int otomon_no)
	{
		int i;
		int flg=0;

		for(i=0;i<6;i++){
			if(app.scr_hensu[3690+i]==2 && app.scr_hensu[3696+i]==otomon_no+1){
				flg = 1;
				break;
			}
		}

		return flg;
	}
	/// <summary>
	/// Returns 1 if the familiar is in use: in party slot 409-411, dispatched, or placed, checked
	/// in that order. When msg_draw_flg is nonzero, the dialog for the first matching reason is
	/// shown.
	/// </summary>
	int otomon_use_chk(GameLib app,int otomon_no,int msg_draw_flg)
	{
		int flg=0;

		// The party slots are compared with the number itself, not with the number plus one used
		// by the assignment slots.
		if(app.scr_hensu[409]==otomon_no || app.scr_hensu[410]==otomon_no || app.scr_hensu[411]==otomon_no){
		  if(msg_draw_flg!=0) dialog(app,"この使い魔はパーティメンバーに入っています。");
		  flg = 1;
		}
		else{
		  flg = otomon_haken_chk(app,otomon_no);
		  if(flg!=0 && msg_draw_flg!=0) dialog(app,"この使い魔は現在派遣中です。");
		  // Placement is checked only when the familiar is not dispatched, so at most one dialog
		  // appears.
		  if(flg==0){
		    flg = otomon_haichi_chk(app,otomon_no);
		    if(flg!=0 && msg_draw_flg!=0) dialog(app,"この使い魔は現在配置中です。");
		  }
		}

		return flg;
	}
}
