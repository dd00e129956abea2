/*
 * Draws the farm menu and handles stepping back out of it, along with small helpers that other
 * menus use. menu_farm_draw reads save data for six plots: lock state in sys_save[129+i], facility
 * type in scr_hensu[3690+i] and occupant in scr_hensu[3696+i]. From these it draws a 3×2 grid, two
 * tab buttons, 3D models and whichever overlay mnuFlg, genCnt, selAsk and selOpt select; in most
 * nonzero genCnt states it draws an item list instead. menu_farm_ret removes one of those layers
 * per call, in a fixed priority, and tears the menu down when none is open. farm_syuukaku_chk
 * applies the grid's zero-timer test to report a ready plot, and the remaining methods are
 * independent lookups, drawing helpers and camera or table setters.
 */
using UnityEngine;
using System;

public partial class gameSystem
{

/// <summary>
/// Runs each frame. The grid branch is taken when genCnt is 0, or when genCnt is 1 and the selected
/// plot holds facility type 2; every other genCnt value shows the item list.
/// </summary>
private void menu_farm_draw(GameLib app)
{
int i,j,w,x,y,z;
int zcnt = 0;
int d,m,m_hh,m_mm,m_ss;
string time_str;
// Indexed by occupant value minus 11 in the bulb drawing below, so bulb occupant values 11 through
// 18 each select one of these eight patterns.
int[] b_tbl = new int[]{
595,
596,
597,
598,
599,
601,
603,
604,
};
// Labels of the two bottom buttons; index 0 is the selPos 0 tab and index 1 the selPos 1 tab.
string[] s_arry = new string[]{
"管　理",
"設備編集",
};

    // Stretches this object vertically to cover the extra screen height: screen_ofy 32 gives 1 +
    // 64/640 = 1.1. menu_farm_ret sets it back to 1.
    gobj2d_tbl[3].transform.localScale = new Vector3(1.0f,1.0f+screen_ofy*2.0f/640.0f,1);


    btl_map_draw(app,0,100,0);
    req_flush(1);//ここで描画

    // The 2D request list is started only after the map has been flushed, so the map requests are
    // submitted before any menu requests.
    g2d_req_init(1.0f);

if( app.genCnt==0 || (app.genCnt==1 && app.scr_hensu[3690+app.selCurPos] == 2) )
{
    window_draw(app,  0,  0,960   ,78    ,1,0, 100);
    window_draw(app, 30, 10, 872, 138, SYS_WINDOW_FRAME4 , 0, 100);

    window_draw(app, 180 , 530, 600 , 110 , 4 , 2 , 100);

    window_draw(app, 242 , 554 , 110 , 36 , 8 , 0 , 100);
    window_draw(app, 210 , 596 , 180 , 36 , 8 , 0 , 100);

    // Upper status box: the amount from kakin_dat_get beside pattern 293, then the count of item
    // 343 with its label.
    x = 242;
    y = 554;
    draw_ptn(app, 293, x+6 , y); //ローカル通貨
    __setColor(app, 0XFFFFFF);
    setShadowColor(app, 0);
    draw_kazu_str_sub(app, kakin_dat_get(app) , 1, (x)+92 , (y)+4 ,0,8,10 );
    x = 210;
    y = 596;
    draw_ptn_sub(app, 61 , x+6 , y , 30 , 30 , 0);
    drawString_sub(app, "加速器β",x+22,(y)+4 ,8);
    draw_kazu_str_sub(app, get_have_item_num(app,343,1) , 1, (x)+137 , (y)+4 ,0,8,10 );
    drawString_sub(app, "個",x+137+24,(y)+4 ,8);
drawString_sub(app ,"画面下部の『設備編集』から「畑」などを設置し、『管理』から利用できます。",480,472-4-17,9);
drawString_sub(app ,"「すぐに収穫！！」「すぐに完了！」を選択すると加速器βを使って即回収も可能です。",480,496-4-17,9);



// Plot i sits at column i%3 and row i/3: plot 4 gives x = 104+252 = 356 and y = 103+224 = 327.
for(i=0;i<6;i++){


x=104+((i%3) *252);
y=103+((i/3) *224);


    // A zero entry marks an unlocked plot; locked plots draw pattern 606 through draw_ptn_sub2
    // with 50 where the other call has no such argument.
    if(app.sys_save[129+i] == 0)
    {
        draw_ptn(app,606,x , y);
    }
    else
    {
        draw_ptn_sub2(app,606,x , y , 100 , 100,0,50 , 100,0,0,0,0,0,0);
    }



		// j carries the draw_win_cur_area flags and w the text style; the selected plot adds
		// SYS_FS_BIT14, style bit 4 and yellow text.
		j=128;
		w=1;
		__setColor(app, 0X493324);
		setHutiColor(app, 0);
		z=100;
		if(i==app.selCurPos)
		{
      j |= SYS_FS_BIT14;
      w |= 4;
      __setColor(app, 0XFFFF00);
      // The pulsing colour is used only while sys_save[31] is set and selSys is 0.
      if( app.selSys==0 && app.sys_save[31]!=0 ){
      	z = icade_col_par_get();
      }
		}
		// A plot button registers touch key 14+i only when no overlay, dialog, option, counter or
		// farm effect is active; otherwise key 0 draws the frame without a touch area. The
		// returned m is reused below as an offset for the centred icons.
		if( (app.mnuFlg&0X20000000)==0 && app.dialogFlg==0 && app.selOpt==0 && app.genCnt==0 && app.farm_efe_set==0 && req_efe_idx==0 ){
	      m = draw_win_cur_area(app,x -5, y + 152, 244, 36, j, z ,100, 14+i);
	  }else{
	      m = draw_win_cur_area(app,x -5, y + 152, 244, 36, j, z ,100, 0);
	  }


    if(app.sys_save[129+i] == 0)//解放した農園エリア
    {
         // Labels depend on the tab: selPos 0 shows the use action and the other tab the swap
         // action, while akichi_tap_flg forces the empty-area label in either tab.
         if(app.scr_hensu[3690+i]==0)//何もない
        {
            if(app.selPos==0 || app.akichi_tap_flg==true){
            	drawString_sub_key(app ,"空きエリア",x + 117,y+ 154 + 11,w,14+i);
            }else{
            	drawString_sub_key(app ,"設備をセット",x + 117,y+ 154 + 11,w,14+i);
            }
        }
        else if(app.scr_hensu[3690+i]==2) //畑
        {
            draw_ptn(app,615,x + 110-3,y + 122-9);
            draw_ptn(app,612,x + 1,y + 119);
            // otomon_name is indexed by occupant minus 1, so occupant 1 is name entry 0;
            // scr_hensu[3744+i] holds the number shown before the battles label.
            if(app.scr_hensu[3696+i]>0) //栽培中の使い魔がいる
            {
                draw_ptn(app,617,x+ 110+11,y - 12);
                if(app.selPos==0){
                	drawString_sub_key(app ,"使い魔を管理",x + 117,y+ 154 + 11,w,14+i);
                }else{
                	drawString_sub_key(app ,"設備を入れ替え",x + 117,y+ 154 + 11,w,14+i);
                }
                __setColor(app, 0X493324);
                drawString_sub(app ,get_pname_chg(app ,otomon_name[app.scr_hensu[3696+i]-1]) , x + 9 + 102 ,y+ 122 ,1);

                __setColor(app, 0XFFFFFF);
                drawString_sub(app ,"残り"+app.scr_hensu[3744+i]+"戦闘",x+ 110+14+57+11,y - 8,9);

            }
            else
            {
                if(app.selPos==0){
                	drawString_sub_key(app ,"使い魔を配置",x + 117,y+ 154 + 11,w,14+i);
                }else{
                	drawString_sub_key(app ,"設備を入れ替え",x + 117,y+ 154 + 11,w,14+i);
                }
            }
        }
        else if(app.scr_hensu[3690+i]==1) //球根畑
        {
            draw_ptn(app,614,x - 5,y + 66);
            // Bulb values below 11 count as unplanted and show the planting label instead.
            if(app.scr_hensu[3696+i]>=11)
            {
                //収穫チェック
                m_hh = ueki_time_get(app ,i , 0 );
                m_mm = ueki_time_get( app ,i , 1 );
                m_ss = ueki_time_get( app ,i , 2 );


                    // A timer of 00:00:00 means ready. While the farm effect runs on this selected
                    // plot, in-progress text replaces the button icon.
                    if(m_hh==0 && m_mm==0 && m_ss==0 ){

			            if( app.farm_efe_set!=0 &&  req_efe_idx!=0 && i==app.selCurPos ){
							__setColor(app, 0XFFFF00);
							setHutiColor(app, 0);
			              drawString_sub(app ,"収穫中・・・",x + 117,y+ 154 + 11,5);
			            }else if(app.selPos==0){
			            	draw_ptn_center2(app,619,x + 128 + m,y + 154+7 + m);
			            }else{
		                    __setColor(app, 0X989898);
			                drawString_sub_key(app ,"設備を入れ替え",x + 117,y + 154 + 11,1,14+i);
			            }

                        draw_ptn(app,608, x + 56,y + 62);
                    }
                    else
                    {
			            if(app.selPos==0){
			            	draw_ptn_center2(app,624,x + 117 + m,y + 154 + 7 + m);
			            }else{
		                    __setColor(app, 0X989898);
		                	drawString_sub_key(app ,"設備を入れ替え",x + 117,y + 154 + 11,1,14+i);
		                }

                        draw_ptn(app,607, x +104,y+ 88);
                        draw_ptn(app,617,x+ 110+11,y - 10-2);
						__setColor(app, 0XFFFFFF);
	                    // Each part is zero-padded to two digits between full-width colons, so 1 h
	                    // 5 m 9 s shows 01：05：09.
	                    time_str = String.Format("{0:D2}：{1:D2}：{2:D2}", m_hh, m_mm,m_ss);
	                    drawString_sub(app ,time_str,x+ 110+14+57+11,y - 8,9);
                    }


                draw_ptn(app,
                         b_tbl[app.scr_hensu[3696+i]-11],
                         x + 114-6,y+ 110+2);
            }
            else
            {
                if(app.selPos==0)	{
                	drawString_sub_key(app ,"球根を植える",x + 117,y+ 154 + 11,w,14+i);
                }else{
                	drawString_sub_key(app ,"設備を入れ替え",x + 117,y+ 154 + 11,w,14+i);
                }
            }
        }

        else if(app.scr_hensu[3690+i]==3) //クルワノキ
        {
            int [] rr_num = new int []{100,70,62};
            draw_ptn_sub2(app,616 , x + 18,y + 2-4+3+2,100,100,0,100 , 100,0,0,0,0,0,0);
            if(app.scr_hensu[3696+i]>0)
            {
                m_hh = ueki_time_get(app ,i , 0 );
                m_mm = ueki_time_get( app ,i , 1 );
                m_ss = ueki_time_get( app ,i , 2 );

                if(m_ss==0 && m_mm==0 && m_hh==0 ){
		            if( app.farm_efe_set!=0 &&  req_efe_idx!=0 && i==app.selCurPos ){
						__setColor(app, 0XFFFF00);
						setHutiColor(app, 0);
		              drawString_sub(app ,"報酬確認中････",x + 117,y+ 154 + 11,5);
		            } else if(app.selPos==0){
		            	draw_ptn_center2(app,622,x + 117 + m,y + 154+7 + m);
		            }else{
	                    __setColor(app, 0X989898);
		                drawString_sub_key(app ,"設備を入れ替え",x + 117,y + 154 + 11,1,14+i);
		            }

                    // sysTim%10 runs 0–9 and /3 gives 0–3, so the animation cycles patterns 609 to
                    // 612, with 612 held for only one tick in ten; sysTim 37 gives 7/3 = 2,
                    // pattern 611.
                    draw_ptn(app,609+app.sysTim%(8+2)/3, x + 114,y+ 50);
                }
                else
                {
		            if(app.selPos==0){
		            	draw_ptn_center2(app,621,x + 117 + m,y + 154+ 7 + m);
		            }else{
	                    __setColor(app, 0X989898);
		                drawString_sub_key(app ,"設備を入れ替え",x + 117,y + 154 + 11,1,14+i);
		            }
                    draw_ptn(app,423, x + 127,y+ 86+17);
                    draw_ptn(app,617, x+ 110+11, y - 10-2);

	                __setColor(app, 0XFFFFFF);
                    time_str = String.Format("{0:D2}：{1:D2}：{2:D2}", m_hh, m_mm,m_ss);
                    drawString_sub(app ,time_str,x+ 110+14+57+11,y - 8,9);
                }

                draw_ptn(app,612,x + 1,y + 119);


                __setColor(app, 0X493324);
               	drawString_sub(app ,get_pname_chg(app ,otomon_name[app.scr_hensu[3696+i]-1]) , x + 9 + 102 ,y+ 122 ,1);

            }
            else
            {
                draw_ptn(app,612,x + 1,y + 119);
                if(app.selPos==0){
                	drawString_sub_key(app ,"使い魔を設定",x + 117,y+ 154+11,w,14+i);
                }else{
                	drawString_sub_key(app ,"設備を入れ替え",x + 117,y + 154+11,w,14+i);
                }


            }
        }
	}
	else
	{
		// Locked plot: the lock pattern, an unlock icon and a fixed 150 beside currency pattern
		// 293.
		draw_ptn(app, 611 , x-8 , y + 9);
		 draw_ptn_center2(app,623,x+117 + m,y+ 154+ 7 + m);
		window_draw(app , x + 66 , y + 124 -1, 100,26, SYS_WINDOW_FRAME2W, 2 , 100 );
		draw_ptn(app ,293,x + 73 + 7 , y + 122 + 7 -1); //ローカル通貨
		__setColor(app, 0XFFFFFF);
		setShadowColor(app, 0);
		draw_kazu_str_sub(app, 150 , 1, (x + 66)+73 , (y + 122 +10)-14,0,8 ,10);
	}

}



    // Two tab buttons at x 400 and 590. The selected one gets m = 10 added to its scale only while
    // get_tap_icon_scale returns 100 for its key.
    for(i=0;i<2;i++)
    {
			z=100;
			m = 0;
			if(app.selPos==i)
			{
                if( app.selSys!=0 && app.sys_save[31]!=0 ){
                	z = icade_col_par_get();
                }
				if( get_tap_icon_scale(app , 100 ,KEY_DIR_10+i) == 100){
					m=10;
				}
			}


            j=0;
			if( (app.mnuFlg&0X20000000)==0 && app.dialogFlg==0 && app.selOpt==0 && app.genCnt==0 ){
	            j=KEY_DIR_10+i;
            }

            menu_button_draw( app , 400+i*190 , 566 , 0 , m , app.selPos!=i?0:1 , z, j , 1, s_arry[i],0,0xFFFFFF);
    }



    // Row 1 of zukan_cam_tbl gives position, Euler angles and field of view; the orthographic size
    // grows by 1 per 100 of screen_ofy.
    _cam = new UnityEngine.Vector3(zukan_cam_tbl[1, 0], zukan_cam_tbl[1, 1], zukan_cam_tbl[1, 2]);
    _rot = UnityEngine.Quaternion.Euler(zukan_cam_tbl[1, 3], zukan_cam_tbl[1, 4], zukan_cam_tbl[1, 5]);
    field_of_view = zukan_cam_tbl[1, 6];
	draw3d_start(0, 0, 960, 640);
	draw3d_camera2(_cam, _rot, app._up, field_of_view);
    gcam.GetComponent<Camera>().orthographicSize = 3 + (screen_ofy / 100.0f);



    //　使い魔キャラを表示する
    for( i=0 ; i<6 ; i++ )
    {
        // Only type-2 plots with an occupant get a model, taken from cobj_data_obj[9+i]. World x
        // falls as the column rises: plot 4 sits at x = 0.55 − 2.375 = −1.825, y = 1.55 − 2.1 =
        // −0.55. zcnt counts the queued models and later picks the 2D draw pass.
        if(app.scr_hensu[3690+i] == 2 && app.scr_hensu[3696+i]>0 ){
	        if (GSYS.cobj_data_obj[9+i] != null) {
	            GSYS.cobj_data_obj[9+i].transform.position = new Vector3(
	                0.55f + (i % 3) * -2.375f,
	                1.55f + (i / 3) * -2.1f,
	                0);
	            g3d_req(GSYS.cobj_data_obj[9+i]);
		        zcnt++;
		    }
        }
    }
	draw3d_end();

    // Inside the grid branch genCnt can only be 1 with a type-2 plot selected, so this prompt
    // shows over the grid.
    if(app.genCnt!=0)
    {
        sel_window_draw(app , 5 , 220 , menu_sel_str_tbl[36] , menu_sel_ans_str_tbl[36] , 3 ,app.selAsk, 26);//始める止める
    }
    else
    {
		// Bit 0x20000000 of mnuFlg marks a confirmation layer: the screen is dimmed, selAsk 1 asks
		// and selAsk 2 shows the result, and the same bit is set in clrDrw after drawing.
		if( (app.mnuFlg&0X20000000) != 0 ){
	        fillRectRGB(0,0,960,640, 0X7F000000, 0 , 1);
	        if(app.selAsk == 1){
		        String[] strtbl2 = new String[2];
		        if(app.selOpt == 1){
		            m_hh = ueki_time_get(app ,app.selCurPos , 0 );
		            m_mm = ueki_time_get( app ,app.selCurPos , 1 );
		            m_ss = ueki_time_get( app ,app.selCurPos , 2 );
		            // d is the remaining time in whole hours, rounded up: 2:00:01 gives 3, 0:30:00
		            // gives 1 and 0:00:00 gives 0. It fills the first line of table 37 for bulb
		            // plots, or of table 59 otherwise.
		            d=m_hh;
		            if(m_mm!=0 || m_ss!=0)
		            {d++;
		            }

		            if(app.scr_hensu[3690+app.selCurPos]==1) //球根
		            {
	                    strtbl2[0] = string.Format(menu_sel_str_tbl[37][0] , d);

			            strtbl2[1] = menu_sel_str_tbl[37][1];
			            sel_window_draw(app , 5 , 220 , strtbl2 , menu_sel_ans_str_tbl[37] , 2 ,app.selOdr, 29);
		            }
		            else
		            {
	                    strtbl2[0] = string.Format(menu_sel_str_tbl[59][0] , d);
	                    strtbl2[1] = menu_sel_str_tbl[59][1];
			            sel_window_draw(app , 5 , 220 , strtbl2 , menu_sel_ans_str_tbl[59] , 2 ,app.selOdr, 29);
		            }
		        }else if(app.selOpt == 2){
		            // selOpt 2 uses table 20 as it stands, with no formatted value.
		            sel_window_draw(app , 5 , 220 , menu_sel_str_tbl[20] , menu_sel_ans_str_tbl[20] , 2 ,app.selOdr, 29);
		        }
	        }else if(app.selAsk == 2){
	            string strw=string.Empty;
                __setColor(app, 0XFFFFFF);
                setShadowColor(app, 0);
	            if(app.selOpt == 1){
		            if(app.scr_hensu[3690+app.selCurPos]==3) //栽培型使い魔
		            {
		            	strw="加速器βで作業を一気に終わらせた！";
		            }
		            else
		            {
		            	strw="加速器βで急速に成長した！";
		            }
	            }else if(app.selOpt == 2){
	            	strw="エリアを解放しました！";
	            }
	            // Key 9 is passed only with no dialog open, so dialog_style_msg_draw registers its
	            // full-screen touch area; otherwise 0 draws the message without one.
	            if( app.dialogFlg==0 && app.genCnt==0 ){
		            dialog_style_msg_draw(app ,  strw ,  9);
		        }else{
		            dialog_style_msg_draw(app ,  strw ,  0);
		        }
	        }
		    app.clrDrw |= 0X20000000;
		}else if((app.mnuFlg&SYS_KEY_BUTTON_ON)!=0){
	        fillRectRGB(0,0,960,640, 0X7F000000, 0 , 1);
	        if(app.selOpt == 1){
		        String[] strtbl2 = new String[2];

			    if(app.scr_hensu[3690+app.selCurPos]==0)
			    {
                    strtbl2[0] = string.Format(menu_sel_str_tbl[41][0] , set_garden_type_name[app.selOdr]);
			        strtbl2[1] = menu_sel_str_tbl[41][1];
	                sel_window_draw(app , 5 , 220 , strtbl2 , menu_sel_ans_str_tbl[41] , 2 ,app.selAsk, 27);
			    }
			    else
			    {
                    strtbl2[0] = string.Format(menu_sel_str_tbl[57][0] , set_garden_type_name[app.selOdr]);
			        strtbl2[1] = menu_sel_str_tbl[57][1];
	                sel_window_draw(app , 5 , 220 , strtbl2 , menu_sel_ans_str_tbl[57] , 2 ,app.selAsk, 27);
			    }
	        }else{
		        draw_ptn(app , 486 , 5 , 220 );//半透明ウィンドウ

		        for(d=0 ; d<3 ; d++)
		        {
                    int z2 = 100;
		           	// A facility whose requirement in sisetu_kaihou_jyouken exceeds scr_hensu[1]
		           	// is drawn at 50, which menu_button_draw shows grey. The choices are centred
		           	// at x 188, 476 and 764 on keys 14+d.
		           	if(app.scr_hensu[1]<sisetu_kaihou_jyouken[d])
		           	{
                        z2=z2/2;
		           	}
			       y = 0;
                    if((app.mnuFlg&0x20000000)==0 && app.dialogFlg==0 && app.selOpt==0 && app.genCnt==0){
	                    y = 14+ d;
                    }
                    draw_ptn_center3(app , 614+d , 188+d*288 , 294 , z2 );
                    menu_button_draw( app , 188+d*288-87 , 354 , 0 , 0 , d!=app.selOdr?0:1 , z2 , y , 0 ,set_garden_type_name[d]);

                    if(d==app.selOdr && app.sys_save[31]!=0 ){
               			window_draw(app ,  188 + d*288  - 115, 228,  230  , 126 , 0X40000 , 0xb , 100);
		            }
				}

	            window_draw(app , 350 , 204 , 260 , 36 , 2048 , 0 , 100);
	            __setColor(app, 0X493324);
	            drawString_sub(app ,"何を設置しますか？" ,  480 , 213 ,1);
	        }
		}
	   	// Pass 6 is used when any 3D model was queued, and 4 otherwise.
	   	if(zcnt!=0){

	    	draw_2d_req_draw_sub(app ,  6 , 0);
	    }else{

	    	draw_2d_req_draw_sub(app ,  4 , 0);
	    }

    }
}
else
{
    window_draw(app,  0,  0,960   ,78    ,1,0, 100);

    window_draw(app, 420, 102, 120, 36 , 16640, 0 , 100);
    window_draw(app, 30, 10, 872, 138, SYS_WINDOW_FRAME4 , 0, 100);
    window_draw(app, 71, 156, 818, 364, SYS_WINDOW_FRAME1, 0, 100);
    draw_ptn_sub2(app,61, 456, 108 , 70 , 70 , 0 , 100, 100,0,0,0,0,0,0);

	if( app.have_item_list_max!=0 ){

	    //アイテムの説明を表示
	    __setColor(app, 0XFFFFFF);
	    setShadowColor(app, 0);

	    for(i=0;i<2;i++)
	    {
	        // Each item has two description lines, at item_setumei_tbl[id*2] and [id*2+1].
	        drawString_sub(app ,get_quest_setumei_chg(app ,item_setumei_tbl[(app.have_item_list[app.itemIdx]<<1)+i] ) ,  480 , 536+i*20 ,9);
	    }
	}

	// The page count is the item count divided by 8 and rounded up, so 17 items give 3 pages; the
	// current page is itemIdxSta/8.
	page_window_draw(app, 480 , 166 , 230 , 22 , (app.have_item_list_max+8-1)/8 , app.itemIdxSta/8 ,0,960);

    // With the confirmation bit set, the list is drawn in a different mode with no key, and table
    // 13 asks under a dimmed screen.
    if( (app.mnuFlg&0X20000000) != 0 ){
    	item_list_draw2( app , 77 , 196 , 400 , 72 , 403 , 75 ,   app.have_item_list ,  item_nam_tbl ,  app.itemIdxSta ,  8 ,  app.have_item_list_max ,  2 , app.itemIdx , 2 , 0 , 0 , -1);

        fillRectRGB(0,0,960,640, 0X7F000000, 0 , 1);
        sel_window_draw(app , 5 , 220 , menu_sel_str_tbl[13] , menu_sel_ans_str_tbl[13] , 2 ,app.selOdr, 29);
        app.clrDrw |= 0X20000000;
    }else{
	    item_list_draw2( app , 77 , 196 , 400 , 72 , 403 , 75 ,   app.have_item_list ,  item_nam_tbl ,  app.itemIdxSta ,  8 ,  app.have_item_list_max ,  2 , app.itemIdx , 0 , 0 , 0 ,14);
	}
}

}

/// <summary>
/// Back handler. Each call removes only the top layer: first the confirmation bit, then placement
/// (selOpt, then bit 0x100), then the genCnt counter, and only then does it leave the farm menu.
/// </summary>
private void menu_farm_ret(GameLib app)
{
	if( (app.mnuFlg&0X20000000) != 0 ){
        app.mnuFlg &= ~0X20000000;
        app.selAsk = 0;
        app.selOdr = 0;
        app.selOpt = 0;
	}else
	if((app.mnuFlg&SYS_KEY_BUTTON_ON)!=0){
		// In placement, selOpt 1 steps back to the choice; from the choice, bit 0x100 is cleared.
		if(app.selOpt==0){
	        app.mnuFlg &= ~0X100;
        }else{
        	app.selOpt = 0;
        }

        // A placement opened from an empty-area tap goes back to the selPos 0 tab.
        if(app.akichi_tap_flg==true){
	        app.akichi_tap_flg = false;
	        app.selPos=0;
        }
    }else
    if(app.genCnt!=0)
    {
        // When the counter reaches zero selOpt is reset too, so the grid reopens with no option
        // active.
        app.genCnt--;
        if(app.genCnt==0)
        {
            app.selOpt = 0;
        }
    }
    else
    {
        // Leaving the menu resets the soft keys and selection, kills the menu, frees its
        // background and frame, frees each occupant's image by plot number i+1 and requests a
        // resource unload. Garbage is collected twice around the finalizer wait, so objects
        // released by finalizers are collected as well.
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.sub_cock_draw_cancel_flg = 0;
        app.genCnt = 0;

	    sel_ctrl_sub_init( app , 2 , app.selMnu , 10 , 5 , 1);//選択メニュー関連の初期化

        kill_menu();

        image_delete( app,D2_AREA_BG_BODY );
        image_delete( app,SYS_WINDOW_FRAME4 );
        for (int i = 0; i < 6; ++i)
        {
	        if(app.scr_hensu[3696+i] > 0){
	            otomon_img_del( app , i+1 );
	        }
        }

        GSYS.res_unload_req_flg=1;

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
// Runs on every back step, as does the scale reset, which menu_farm_draw reapplies each frame.
syuukaku_time_err_chk(app);

    gobj2d_tbl[3].transform.localScale = new Vector3(1.0f,1,1);
}


/// <summary>
/// Returns 1 if an unlocked plot is ready: a bulb plot holding a bulb (value 11 or more), or a
/// type-3 plot with an occupant, whose timer reads 0:0:0. Type-2 plots never count, and break ends
/// the scan at the first hit; otherwise it returns 0.
/// </summary>
private int farm_syuukaku_chk( GameLib app )
{
int i;
int ret=0;
int m_hh,m_mm,m_ss;
    for(i=0 ; i<6 ; i++)
    {
		if( app.sys_save[129+i] == 0 )//解放した農園エリア
		{
	        if(app.scr_hensu[3690+i]==1)
	        {
	            if(app.scr_hensu[3696+i]>=11)
	            {
	                //収穫チェック
	                m_hh = ueki_time_get(app ,i , 0 );
	                m_mm = ueki_time_get(app ,i , 1 );
	                m_ss = ueki_time_get(app ,i , 2 );

	                if(m_hh==0 && m_mm==0 && m_ss==0 )
	                {
	                    ret = 1;
	                    break;
	                }
	            }

	        }
	        else if(app.scr_hensu[3690+i]==3) //栽培型使い魔
	        {
	            if(app.scr_hensu[3696+i]>0)
	            {
	                //収穫チェック
	                m_hh = ueki_time_get(app ,i , 0 );
	                m_mm = ueki_time_get(app ,i , 1 );
	                m_ss = ueki_time_get(app ,i , 2 );

	                if(m_ss==0 && m_mm==0 && m_hh==0 )
	                {
	                    ret = 1;
	                    break;
	                }
	            }
	        }
	    }
    }
    return ret;
}



/// <summary>
/// Linear search of tougijyou_senyou_monster: returns 1 if emy_no appears and 0 otherwise,
/// including for an empty table.
/// </summary>
private int tougijyou_monster_chk( int emy_no )
{
	int i;
	int tbl_size = tougijyou_senyou_monster.Length;
	int r=0;
	for( i=0 ; i<tbl_size ; i++ )
	{
		if( tougijyou_senyou_monster[i]==emy_no )
		{
			r=1;
			break;
		}
	}
	return r;
}



/// <summary>
/// Swaps the member in scr_hensu[409+i] with slot 2, where i is scr_hensu[1211+chg_idx] minus 5
/// (value 5 gives slot 0). It then recomputes slot i's values with otomon_para_get, passing the
/// value at scr_hensu[1208+chg_idx], and reloads the images for both slots. When i is 2 the swap
/// changes nothing.
/// </summary>
private void supporter_chg_set( GameLib app , int chg_idx )
{
int tmp,tmp2,i;

    //テータス変更＋書き換え
    i = app.scr_hensu[1211+chg_idx]-5;
    tmp = app.scr_hensu[409+i];
    app.scr_hensu[409+i] = app.scr_hensu[409+2];
    // scr_hensu holds shorts, so a value read into an int needs a cast when written back.
    app.scr_hensu[409+2] = (short)tmp;



    tmp2=app.scr_hensu[1211+chg_idx-3];

    // Mode 1 results go through sint_set2 into index pairs 568+i/1289+i and 560+i/1281+i; mode 2
    // results are stored directly at 584+i and 576+i.
    sint_set2(app ,app.scr_hensu , 568+i , 1289+i ,  otomon_para_get( app , app.scr_hensu[409+i] ,  1 , tmp2));
    app.scr_hensu[584+i]    = (short)otomon_para_get( app , app.scr_hensu[409+i] ,  2, tmp2);
    sint_set2(app ,app.scr_hensu , 560+i , 1281+i ,  otomon_para_get( app , app.scr_hensu[409+i] ,  1, tmp2));
    app.scr_hensu[576+i]    = (short)otomon_para_get( app , app.scr_hensu[409+i] ,  2, tmp2);

    // The old images are freed before menu_mbup_img_set loads both slots again.
    Iimage_free(D3_OTOMON_IMG1+i);
    Iimage_free(SYS_WIN_S_046);
    menu_mbup_img_set( app , app.scr_hensu[409+i] , i );
    menu_mbup_img_set( app , app.scr_hensu[409+2] , 2 );
}



/// <summary>
/// The arrow's y bobs from 0 to 4 pixels, one step per 4 ticks. Key 0 skips touch registration; any
/// other key gets a full-screen area shifted by the screen offsets.
/// </summary>
private void dialog_style_msg_draw( GameLib app ,  String str ,  int key)
{
	//半透明ダイアログのボタン非表示専用メッセージドロー

    draw_ptn(app , 486 , 5 , 220 );//半透明ウィンドウ
    __setColor(app, 0X493324);
    drawString_sub(app ,str ,  480 , 310 ,1);

    draw_ptn(app , 225 , 902 , 350+(app.sysTim/4)%5);//矢印

	if(key!=0){
		sys_key_req(key , -screen_ofx , -screen_ofy , screen_width , screen_height , 1 , 2);//ウィンドウタッチ
	}
}



/// <summary>
/// Draws two arrows on keys 6 and 7, each scaled by its tap state. The left arrow drifts left and
/// the right one right, by 0–3 pixels with sysTim, and each gets a 68×60 touch area.
/// </summary>
private void menu_allow_draw(GameLib app , int x , int x2 , int y )
{
    int i;
    i = get_tap_icon_scale(app , 100 ,  6);
    set_ptn_zoom_ofs(app ,  265,100,i);
    draw_ptn_sub2(app , 265 , x-((app.sysTim/4)%4)+app.zoom_ofs[0] , y+app.zoom_ofs[1] , i,i , 0 , 70 , 100, 0,0,0,0,0,0);
	sys_key_req(6 , x -10, y -2 , 68  , 60 , 1,2);

    i = get_tap_icon_scale(app , 100 ,  7);
    set_ptn_zoom_ofs(app ,  266,100,i);
    draw_ptn_sub2(app , 266 , x2+((app.sysTim/4)%4)+app.zoom_ofs[0] , y+app.zoom_ofs[1] ,  i,i , 0 , 70 , 100, 0,0,0,0,0,0);
	sys_key_req(7 , x2 , y -2 , 68 , 60 , 1,2);
}

/*
    col 100以下:灰色
*/
private int menu_button_draw( GameLib app , int x , int y , int str_ofs_x , int ofs_scale ,int act_flg , int col , int key , int key_non_chk , string b_str, int btn_mode=0,int def_font_col=0xFFFFFF )
{
	// btn_mode picks a pair of patterns, normal then highlighted: mode 0 uses 459/460 and mode 1
	// uses 511/512. draw_pos_x_tbl gives the text offset and half the touch width, so the area is
	// 174 or 250 pixels wide.
	int[] draw_ptn_tbl = new int[]{459,460,511 , 512};
	int[] draw_pos_x_tbl = new int[]{87 , 125};

	int d=draw_ptn_tbl[btn_mode*2];
    int ss_zoom = get_tap_icon_scale(app , 100 ,  key);

    __setColor(app, def_font_col );
	// When sys_save[31] or key_non_chk is set, act_flg picks the highlight. Otherwise only
	// a press does, seen as a tap scale other than 100.
	if( (app.sys_save[31]!=0 || key_non_chk!=0) && act_flg!=0 ){
			d=draw_ptn_tbl[btn_mode*2+1];
			if(col>100){
				__setColor(app, 0XFFFF00);
			}
	}else{
		if(ss_zoom!=100)
		{
			__setColor(app, 0XFFFF00);
			d=draw_ptn_tbl[btn_mode*2+1];
		}
	}

    // Grey text overrides yellow, so a button with col 100 or less never highlights its label.
    if(col<=100)
    {
		__setColor(app, 0X949494);
    }

    // The scale is the tap scale plus ofs_scale: ofs_scale 10 with a tap scale of 100 draws at
    // 110, and that sum is returned.
    set_ptn_zoom_ofs(app ,d ,100,ss_zoom+ofs_scale);
    draw_ptn_sub2(app , d , x + app.zoom_ofs[0],y+ app.zoom_ofs[1] , (ss_zoom+ofs_scale) ,  (ss_zoom+ofs_scale) , 0 , 100, col   , 0,  0,  0, 0,0,0);//マイルーム
    drawString_sub_font(app ,b_str ,  x+draw_pos_x_tbl[btn_mode]+str_ofs_x ,  y + 14 ,9 ,ss_zoom);


    // With key 0 the button is drawn but gets no touch area.
    if( key!=0 ){
        sys_key_req ( key , x , y , draw_pos_x_tbl[btn_mode]*2 , 36 , 1 , 2);
    }


    return ss_zoom+ofs_scale;
}



/// <summary>
/// Converts the counter at scr_hensu[3482] (mode 1) or scr_hensu[3481] (any other mode): counter+1
/// halved and rounded down, plus 11 once counter+1 reaches 16 and another 11 at 60. Counter 15
/// gives 8+11 = 19, counter 59 gives 30+22 = 52, and counter 0 gives 0.
/// </summary>
private int labo_kyouka_dat_get( GameLib app , int mode )
{
	int rt;
    if(mode==1){
        rt = (app.scr_hensu[3482]+1)/2;
        if((app.scr_hensu[3482]+1)>=16){
	        rt+=11;
        }
        if((app.scr_hensu[3482]+1)>=60){
	        rt+=11;
        }
    }else{
        rt = (app.scr_hensu[3481]+1)/2;
        if((app.scr_hensu[3481]+1)>=16){
	        rt+=11;
        }
        if((app.scr_hensu[3481]+1)>=60){
	        rt+=11;
        }
    }
    return rt;
}



/// <summary>
/// Counts flag value 2 in scr_flg[400+id] for list 0 and flag value 3 for list 1. Each count reads
/// have_item_list after its own set_quest_list call, so the two calls must stay in this order.
/// </summary>
private void quest_clear_reset( GameLib app )
{
    int i;
	set_quest_list(app , 0);
    app.quest_clear_num=0;
    for(i=0; i<app.have_item_list_max ; i++ )
    {
        if(app.scr_flg[400+app.have_item_list[i]]==2)
        {
			app.quest_clear_num++;
        }
    }
	set_quest_list(app , 1);
    app.quest_clear_num2=0;
    for(i=0; i<app.have_item_list_max ; i++ )
    {
        if(app.scr_flg[400+app.have_item_list[i]]==3)
        {
			app.quest_clear_num2++;
        }
    }
}



/// <summary>
/// Each entry takes three ints: kind, index and threshold. Kind 0 tests scr_hensu[index] &gt;=
/// threshold, kind 1 tests scr_flg[index] &gt;= threshold, and any other kind counts as unlocked.
/// list_idx 2 reads entries 6, 7 and 8.
/// </summary>
private int zukan_list_kaihou_chk( GameLib app , int list_idx)
{
int ret=0;

    if( mon_zukan_kaihou_tbl[list_idx*3] == 0 )//ハンターランク解放
    {
        if(app.scr_hensu[mon_zukan_kaihou_tbl[list_idx*3+1]] >= mon_zukan_kaihou_tbl[list_idx*3+2])
        {
            ret=1;
        }
    }
    else if(mon_zukan_kaihou_tbl[list_idx*3] == 1)//クエストクリア解放
    {
        if(app.scr_flg[mon_zukan_kaihou_tbl[list_idx*3+1]] >= mon_zukan_kaihou_tbl[list_idx*3+2])
        {
            ret=1;
        }
    }
    else
    {
            ret=1;
    }

    return ret;
}



private int trophy_housyuu_hen_get( int hidx )
{
	return trophy_housyuu_get_hen_tbl[hidx];
}



/// <summary>
/// Same as set_3d_camera_sub with a zero offset vector.
/// </summary>
private void set_3d_camera( GameLib app , int type ,int mode,int time,int wait)
{
	set_3d_camera_sub( app , type , mode , time , wait , Vector3.zero );
}

private void set_3d_camera_sub( GameLib app , int type ,int mode,int time,int wait,Vector3 ofs_tvec)
{
	// Recomputes only when type changes, so repeated calls with the same type leave _cam, _rot and
	// field_of_view as they are. Row type of btl_cam_dat holds position, Euler angles and field of
	// view.
	if( app.btl_gcam_type!=type ){
		int ytmp=0,ztmp=0;

		float xoft;
		float yoft,zoft;

		xoft=zoft=yoft=0;

		_cam = new Vector3(btl_cam_dat[type,0]+xoft,
				btl_cam_dat[type,1]+yoft,
				btl_cam_dat[type,2]+zoft);
		_rot = Quaternion.Euler(btl_cam_dat[type,3],
				btl_cam_dat[type,4],
	            btl_cam_dat[type,5]);

		field_of_view = btl_cam_dat[type,6];
		app.btl_gcam_type=type;
	}
}



private void area_emy_idx_set(GameLib app ,  int area , int idx ,  int size )
{
    // area is shifted down by 6 to index a 9-entry 3×3 table. Size 4 also writes the entry three
    // ahead, size 3 the entry one before, size 2 fills all nine and any other size writes one
    // entry. Area 10 with size 4 writes entries 4 and 7.
    area-=6;
    if(size==4){
        app.area_emy_idx_tbl[area] = (sbyte)idx;
        app.area_emy_idx_tbl[area+3] = (sbyte)idx;
    }else if(size==3){
        app.area_emy_idx_tbl[area]   = (sbyte)idx;
        app.area_emy_idx_tbl[area-1] = (sbyte)idx;
    }else if(size==2){  //縦に３，横に３，中央で２
        for(int i = 0; i < (3*3); ++i)
        {
            app.area_emy_idx_tbl[i] = (sbyte)idx;
        }
    }else{
        app.area_emy_idx_tbl[area]   = (sbyte)idx;
    }
}



}
