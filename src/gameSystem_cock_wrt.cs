public partial class gameSystem {
  /// <summary>
  /// Draws one frame of overlay layers, each chosen by a bit of flg, and returns result_flg: the OR
  /// of the bits it handled plus any bits left in app.clrDrw. The blocks run in a fixed order, and
  /// several clear bits in the local flg (0x8, 0x20, 0x400, 0x4000) before later blocks test them.
  /// Moving a block can therefore change what gets drawn.
  /// </summary>
  private int cock_wrt(GameLib app, int flg){
    // Each handled block ORs its own bit in here. The caller gets the combined value back at the
    // end.
    int result_flg = 0;
    int cw;
    // Read once and used for slot layout in several blocks below. The party strip in the shop
    // block calls sub_num_get again instead of using sub_num.
    int leader_num = leader_num_get(app);
    int sub_num = sub_num_get(app);
    int x;
    int uy2;
    int ux, uyh;
    int wb;
    int f, g, h, i;
    int q;
    int w, wy;
    int wx=0;
    string id = string.Empty;
    // Cleared on entry so that only bits placed in clrDrw during this frame are merged into the
    // result at the end, where it is cleared again.
    app.clrDrw = 0;
    // Reset every frame before any drawing runs.
    app.draw_name_flg = false;
    //ウィンドウ
    if((flg & 1)!=0) {
      // Bit 1 is only reported as handled; nothing is drawn for it here.
      result_flg |= 0x01;
    }
    //デモ帯
    if((flg & 2)!=0) {
      // The battle band is drawn only in gamPha 34, 55 or 56, and only while no battle result is
      // shown, btl_jump is not 1 and the battle has not ended. Bit 2 is still reported at the end
      // of this block in every case.
      if(app.gamPha==34 || app.gamPha==55 || app.gamPha==56) {
        if(!app.btl_result_flg && app.btl_jump!=1 && app.btl_end_flg==false) {
          if(app.btl_pha==9 || app.btl_pha==8) {
            // In btl_pha 8 or 9 a full 960x640 window is drawn instead of the gauge. The party
            // status below is still drawn.
            window_draw(app,0,0,960,640,0x2000,1,100);
          }
          else if(app.scr_hensu[2]>=85) {
            // Start angle and sweep for each of the three gauge segments. Each segment holds
            // 33 gauge units.
            int[] jap_d = new int[]{ 318,27,347,26,375,27};
            // Scales the colour animation. Example: a call result of 75 gives wb = (75-50)*2 = 50,
            // and 100 gives 100. wb feeds the full-segment colours below.
            wb =(b_icade_col_par_get_sub(5,app.sysTim)-50)*2;
            uyh=0;
            // Vertical slide of the gauge. During a player command turn the offset follows
            // btl_menu_move_time and time2 is primed to 6. Afterwards the offset steps 0, 6 ... 36
            // as time2 counts down. Below one full segment the offset is fixed at 36.
            if(app.scr_hensu[554]>=33) {
              if(app.btl_auto_flg==false && app.btl_pha==2 && app.btl_start_mov==false && berserker_chk(app,app.btl_act_que_tbl[0])==0 && app.btl_act_que_tbl[0]<app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&4)==0 && app.bcombo_ply_flg2==false) {
                // During the command turn the offset follows btl_menu_move_time. Example: a time
                // of 3 gives 18 plus screen_ofy. Setting time2 to 6 makes the later slide start
                // from offset 0.
                uyh = app.btl_menu_move_time*6+screen_ofy;
                app.btl_menu_move_time2=6;
              }
              else {
                // Example: time2 at 4 gives (6-4)*6 = 12. Each frame it drops by one until it
                // reaches 0, which holds the offset at 36.
                uyh = (6-app.btl_menu_move_time2)*6+screen_ofy;
                if(app.btl_menu_move_time2!=0) { app.btl_menu_move_time2--; }
              }
            }
            else {
              uyh = 36+screen_ofy;
            }
            // Background arc centred at (480, 612+uyh), spanning 315 to 405. This encloses the
            // three segments at 318-345, 347-373 and 375-402 from jap_d.
            fillCirclePoly2(158,158,480,612+uyh,0,0,0,315,405,1);
            // Fills segments in order, subtracting 33 for each full one. A partial segment
            // sets x to 0 so the segments after it stay empty. Example: x = 2*33 +
            // 33/2 fills the first two and half of jap_d[5].
            x = app.scr_hensu[554];
            if(x>=33) {
              // Full first segment. The low byte of both colours is 204*wb/100, so wb 100 gives
              // 204 and wb 0 gives 0. The second byte of the end colour is (198+57*wb/100)&255,
              // because & binds looser than + in C#.
              fillCirclePoly2(158,158,480,612+uyh,0,(204*wb/100&255)|0xFF00|0xFF0000|unchecked((int)0xFF000000),(204*wb/100&255)|((198+57*wb/100&255)<<8)|0xFF0000|unchecked((int)0xFF000000),jap_d[0],jap_d[0]+jap_d[1],0);
              x -= 33;
            }
            else if(x>0) {
              // Partial length scales the 27 sweep by x/33. Example: x 10 gives 27*10/33 = 8. The
              // clamp to 1 keeps any nonzero value visible.
              h = jap_d[1]*x/33;
              if(h<1) { h=1; }
              // The end colour's second byte fades from 255 toward 198 as x grows. Example: x 10
              // gives 255-17 = 238.
              fillCirclePoly2(158,158,480,612+uyh,0,0xFFFF00,((255-57*x/33&255)<<8)|0xFF0000|unchecked((int)0xFF000000),jap_d[0],jap_d[0]+h,0);
              x = 0;
            }
            // Second segment. This is reached with x still 33 or more only when the first segment
            // was full.
            if(x>=33) {
              fillCirclePoly2(158,158,480,612+uyh,0,(204*wb/100&255)|((198+57*wb/100&255)<<8)|0xFF0000|unchecked((int)0xFF000000),(204*wb/100&255)|((141+114*wb/100&255)<<8)|0xFF0000|unchecked((int)0xFF000000),jap_d[2],jap_d[2]+jap_d[3],0);
              x -= 33;
            }
            else if(x>0) {
              h = jap_d[3]*x/33;
              if(h<1) { h=1; }
              fillCirclePoly2(158,158,480,612+uyh,0,0xFFC600,((198-57*x/33&255)<<8)|0xFF0000|unchecked((int)0xFF000000),jap_d[2],jap_d[2]+h,0);
              x = 0;
            }
            // Third segment. Its end colours start at 141 and 84 in the second byte, so each full
            // segment shifts the gradient further.
            if(x>=33) {
              fillCirclePoly2(158,158,480,612+uyh,0,(204*wb/100&255)|((141+114*wb/100&255)<<8)|0xFF0000|unchecked((int)0xFF000000),(204*wb/100&255)|((84+171*wb/100&255)<<8)|0xFF0000|unchecked((int)0xFF000000),jap_d[4],jap_d[4]+jap_d[5],0);
            }
            else if(x>0) {
              h = jap_d[5]*x/33;
              if(h<1) { h=1; }
              fillCirclePoly2(158,158,480,612+uyh,0,0xFF8D00,((141-57*x/33&255)<<8)|0xFF0000|unchecked((int)0xFF000000),jap_d[4],jap_d[4]+h,0);
              x = 0;
            }
            // Overlay pattern 184 at the gauge centre, moved by the same slide offset.
            draw_ptn(app,184,330,452+uyh);
            // Icon index chosen from btl_otomo_act_icon using scr_hensu[411]. app.all_ptn is read
            // with a stride of four per index, and only its first two values are used: the source
            // x and y, shifted by 6 and 3.
            i = btl_otomo_act_icon[app.scr_hensu[411]];
            h = i*4;
            SprReqSub(shared_data.all_img[app.all_idx[i]],462,482+uyh,app.all_ptn[h+0]+6,app.all_ptn[h+1]+3,32,22,0x00,0x00,100,100,0,-1,0,100,100);
            // This is the same command-turn condition as the slide test above, so the button
            // appears only while the gauge is following btl_menu_move_time.
            if(app.btl_auto_flg==false && app.btl_pha==2 && app.btl_start_mov==false && berserker_chk(app,app.btl_act_que_tbl[0])==0 && app.btl_act_que_tbl[0]<app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&4)==0 && app.bcombo_ply_flg2==false) {
              cw = 100;
              // Dims the button to 50 percent when the actor's area is 3 or more.
              if(app.btl_chr_area[app.btl_act_que_tbl[0]]>=3) { cw = 50; }
              // The alpha starts at 100 and flashes through icade_col_par_get only in fever select
              // with sys_save[31] set. It is then halved when the gauge holds less than one
              // segment.
              i = 100;
              if(app.btl_fever_sel_flg && app.sys_save[31]!=0) { i = icade_col_par_get(); }
              if(app.scr_hensu[554]<33) { i=i/2; }
              // The KEY_DIR_10 key is registered only when the gauge has at least 33 and the
              // button is not dimmed. Otherwise 0 is passed. The returned x is reused as the zoom
              // of the label drawn on top.
              x = btl_button_draw(app,395,508+uyh,0,i*cw/100, app.scr_hensu[554] < 33 || cw != 100 ? 0 : KEY_DIR_10,409);
              // The label is pattern 410 at x 405 outside fever mode, and pattern 411 at x 433 in
              // it. Both use the zoom offsets computed for the same x.
              if(!app.btl_fever_mode_flg) {
                set_ptn_zoom_ofs(app,410,100,x);
                draw_ptn_sub2(app,410,405+app.zoom_ofs[0],515+uyh+app.zoom_ofs[1],x,x,0,100,i*cw/100,0,0);
              }
              else {
                set_ptn_zoom_ofs(app,411,100,x);
                draw_ptn_sub2(app,411,433+app.zoom_ofs[0],515+uyh+app.zoom_ofs[1],x,x,0,100,i*cw/100,0,0);
              }
            }
          }
          // The party status at (480, 640) is drawn whenever the battle condition above holds,
          // including in btl_pha 8 and 9.
          ply_stat_one_draw_sub(app,480,640,1);
          // Counts down once per drawn frame and stops at 0.
          if(app.draw_stat_str_chg_tim!=0) { app.draw_stat_str_chg_tim--; }
        }
      }
      // モード
      if((flg & 16)!=0) {
        // With bit 16 also set, bit 8 is removed so the message window block below is not
        // triggered by flg. Bit 8 is still reported as handled.
        flg = flg & (int)~0x00000008;
        result_flg |= 0x00000008;
      }
      result_flg |= 0x00000002;
    }
    // Bit SYS_KEY_BUTTON_MOVE_END is handled in three steps: the message code is set here, and the
    // message and the name are drawn near the end, after the busts.
    if((flg & SYS_KEY_BUTTON_MOVE_END)!=0) {
      scr_msg_code_set(app);
      // When the low 7 bits of efe_draw_flg are 1, 2, 3, 13, 14, 15 or 16 and mov_next_flg is
      // false, bit 8 is dropped. The message window then appears only if scr_msg_win_put_flg asks
      // for it.
      if((app.efe_draw_flg & 0x7F)==2 || (app.efe_draw_flg & 0x7F)==3 || (app.efe_draw_flg & 0x7F)==1 || (app.efe_draw_flg & 0x7F)==14 || (app.efe_draw_flg & 0x7F)==13 || (app.efe_draw_flg & 0x7F)==16 || (app.efe_draw_flg & 0x7F)==15) {
        if(app.mov_next_flg==false) {
          flg = flg & (int)~0x00000008;
        }
      }
      result_flg |= SYS_KEY_BUTTON_MOVE_END;
    }
    // A nonzero scr_flg[56] enables the fade layer, and its value minus one is used as the blend
    // mode.
    if(app.scr_flg[56]!=0) {
      //フェード
      if(app.gamPha==13 || app.gamPha==40 || app.gamPha==82) {
        // The whole fade layer, including the minimap, is skipped while cptDrw has bit 0x1000.
        if((app.cptDrw & 0x1000)==0) {
          shared_data.alpha_mode = (sbyte)((app.scr_flg[56]-1));
          // The three colour bytes are rebuilt from the stored value. The top byte comes from
          // scr_flg[USER_KEY_BUTTON_MAX] as a percent. Example: 50 gives 50*255/100 = 127.
          g = sint_get(app,app.scr_hensu,423);
          fillRectRGB(0,0,960,640,(g&0xFF)|((g>>8)&0xFF)<<8|((g>>16)&0xFF)<<16|(app.scr_flg[USER_KEY_BUTTON_MAX]*255/100&0xFF)<<24,0,1);
          // A timed alpha change. While more than one frame remains, Work grows by Add each frame
          // and the alpha becomes Work/4096, a fixed-point value with 12 fraction bits. On the
          // last frame the alpha is set to Obj exactly.
          if(app.data_FlgHalfDrawAlphaWait>0){
            if(app.data_FlgHalfDrawAlphaWait==1){
              app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.data_FlgHalfDrawAlphaObj;
              // A target alpha of 0 switches the fade layer off by clearing scr_flg[56].
              if(app.scr_flg[USER_KEY_BUTTON_MAX]==0){
                app.scr_flg[56] = 0;
              }
            }
            else{
              app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
              app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)(app.data_FlgHalfDrawAlphaWork/4096.0f);
            }
            app.data_FlgHalfDrawAlphaWait--;
          }
          // Reset so that later drawing in this frame is not blended.
          shared_data.alpha_mode = 0;
          //ミニマップ
          if(app.mnuFlg==0 && Scr_lock_chk(app)==false && app.scr_msg_wait==0 && app.scr_hensu[462]==0) {
            mini_map_draw(app);
          }
        }
      }
    }
    // scr_flg[59] value 2 fills the screen with black and 4 fills it with white, in the same field
    // phases and only with no menu open.
    if(app.scr_flg[59]==2 || app.scr_flg[59]==4) {
      if(app.gamPha==13 || app.gamPha==40 || app.gamPha==82) {
        if(app.mnuFlg==0) {
          if(app.scr_flg[59]==2) { __setColor(app,0); }
          else { __setColor(app,0xFFFFFF); }
          _fillRect(0,0,960,640);
        }
      }
    }
    //課金
    if((flg & 0x04000000)!=0) {
      // Masking 0x428 clears bits 0x400, 0x20 and 0x8, so the main menu and the message window
      // blocks below are skipped. kakin_menu_draw receives the masked flags.
      flg = flg & (int)~0x00000428;
      kakin_menu_draw(app,flg);
      result_flg |= 0x04000000;
    }
    // Runs only while kakin_shop_flg is 0. With world_jump_flg set the menu is not drawn, but bit
    // 32 is still reported unless 16 is set.
    if((flg & 32)!=0 && app.kakin_shop_flg==0) {
      if(app.world_jump_flg==0) {
        menu_main_draw(app,0,flg);
      }
      // While the 16 bit is set, menu_exec below handles and reports this frame, so
      // 32 is not reported here.
      if((flg&16)==0) {
        result_flg |= 32;
      }
    }
    //計算処理
    if((flg & 16)!=0) {
      // Runs after the main menu so that the menu's processing for this frame follows its drawing.
      menu_exec(app,1);
      result_flg |= 16;
    }
    //単品メニュー
    if((flg & 0x10002080)!=0) {
      // Any of bits 0x80, 0x2000 or 0x10000000 opens the item or skill target menu. Its party bar
      // fills the bottom 110 pixels.
      window_draw(app,0,530,960,110,4,2,100);
      q = tairetu_num_get(app);
      // Centres the columns 258 pixels apart. Example: leader_num 3 gives cw 95 and columns at 95,
      // 353 and 611. Slots past leader_num wrap to the same columns.
      cw=353-(leader_num-1)*129;
      for(f=0;f<q;f++) {
        ux = cw+f%leader_num*258;
        uy2 = 539;
        h = 0;
        // Highlights the selected slot, or its column in team mode, or every slot in item modes 6
        // and 2. This applies only when sys_save[31] is nonzero.
        if(app.selUse == f || ((app.team_use_mode!=0 && app.selUse==f%leader_num) || app.item_use_mode==6 || app.item_use_mode==2)) {
          // The highlight is applied only when sys_save[31] is nonzero.
          if(app.sys_save[31]!=0) { h = 1; }
        }
        // With sub members present, frame 285 is drawn only behind the first leader_num slots.
        // Without them, frame 278 is drawn behind every slot.
        if(sub_num>0) {
          if(f<leader_num) {
            draw_ptn(app,285,ux,uy2);
          }
        }
        else {
          draw_ptn(app,278,ux,uy2);
        }
        // Item modes 6 and 2 pass 1 for every slot, whatever sys_save[31] holds.
        if(app.item_use_mode==6 || app.item_use_mode==2) {
          ply_stat_one_draw(app,ux,uy2,btl_tidx_get2(app,f),6,1);
        }
        else {
          ply_stat_one_draw(app,ux,uy2,btl_tidx_get2(app,f),6,h);
        }
      }
      // A nonzero use_item_wait_cnt shows the used-up notice instead of the target window. The
      // text appears only in item modes 1 and 2.
      if(app.use_item_wait_cnt!=0) {
        fillRectRGB(0,0,960,544,0x7F000000,0,1);
        window_draw(app,8,205,944,230,16,1,100);  // 帯
        setFont(0,30);
        __setColor(app,0xFF0000);
        setShadowColor(app,0);
        if(app.item_use_mode==1 || app.item_use_mode==2) {
          id = $"{item_nam_tbl[app.use_item_num]}を使い切りました。";
          drawString_sub(app,id,480,307,0x09);
        }
        // The arrow bobs by sysTim/4%5, a 0 to 4 pixel offset that changes every four ticks.
        draw_ptn(app,225,860,355+app.sysTim/4%5);
        // KEY_DIR_1 covers the whole screen, so any tap answers the notice.
        sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,0x2);
        setFont(0,20);
      }
      else {
        // The target window is drawn only when no dialog is open. The item panel below is drawn
        // either way.
        if(app.dialogFlg==0) {
          fillRectRGB(0,0,960,531,0x7F000000,0,1);
          if(app.item_use_mode==6 || app.item_use_mode==2) {
            f = app.selUse;
            // When max_use_flg is 2, -1 is passed as the selection instead of selUse.
            if(app.max_use_flg==2) {
              f = -1;
            }
            if(item_dat_tbl[app.use_item_num][2]==77) {
              // Category 77 items index their per-entry data by use_item_num-58. Example: item 60
              // gives wx 2, so scr_hensu[3753], [3791] and [4284] are read.
              wx = app.use_item_num-58;
              if(app.scr_hensu[3751+wx]==0) {
                sel_window_draw(app,5,220,menu_sel_str_tbl[61],menu_sel_ans_str_tbl[61],2,f,14,0);
              }
              else {
                string[] body_del_str = new string[2];
                // The level shown is the stored level plus one. From 99 upward, table 2 is used
                // and the percent bonus from scr_hensu[4282+wx] is added. Example: stored 98 shows
                // LV 99 with the bonus.
                if(app.scr_hensu[3789+wx]+1 >= 99) {
                  body_del_str[0] = menu_sel_str_tbl[2][0];
                  body_del_str[1] = $"{get_pname_chg(app,otomon_name[wx])}のＬＶ{get_str_large_num(app,app.scr_hensu[3789+wx]+1)}（＋{get_str_large_num(app,app.scr_hensu[4282+wx])}％）";
                  sel_window_draw(app,5,220,body_del_str,menu_sel_ans_str_tbl[2],2,f,14,0);
                }
                else {
                  body_del_str[0] = menu_sel_str_tbl[62][0];
                  body_del_str[1] = $"{get_pname_chg(app,otomon_name[wx])}のＬＶ{get_str_large_num(app,app.scr_hensu[3789+wx]+1)}";
                  sel_window_draw(app,5,220,body_del_str,menu_sel_ans_str_tbl[62],2,f,14,0);
                }
              }
            }
            else if(app.item_use_mode==2 && item_dat_tbl[app.use_item_num][2]==41) {
              sel_window_draw(app,5,220,menu_sel_str_tbl[12],menu_sel_ans_str_tbl[12],2,f,14,0);
            }
            else {
              sel_window_draw(app,5,220,menu_sel_str_tbl[11],menu_sel_ans_str_tbl[11],2,f,14,0);
            }
          }
          else {
            // Bit 0x10000000 without genFlg shows table 38 with player_max rows. With genFlg set
            // it shows the character panel.
            if((flg & 0x10000000)!=0) {
              if(app.genFlg != 0) {
                window_draw(app,8,205,944,230,2048,0,100);
                window_draw(app,278,249,SYS_KEY_BUTTON_OFF,94,16,0,100);
                window_draw(app,278,353,294,41,USER_KEY_BUTTON_MAX,0,100);
                i = 0;
                // The sign of selOpt picks the value passed to menu_bup_draw_sub: positive gives
                // 3, negative gives 1, zero gives 0.
                if(app.selOpt>0) { i = 3; }
                else if(app.selOpt<0) { i = 1; }
                // genFlg is one-based, so genFlg-1 indexes the character here and in the tables
                // below.
                menu_bup_draw_sub(app,26,211,app.genFlg-1,5,i,0,0,-1,0,0);
                __setColor(app,0xFFFFFF);
                setShadowColor(app,0);
                drawString_sub(app,get_chr_name(app,app.genFlg-1),281,250,8);
                for(f=0;f<2;f++) {
                  // pre_response_tbl holds two lines per selOptSta. Example: selOptSta 2 reads
                  // entries 4 and 5.
                  drawString_sub(app,get_pname_chg(app,pre_response_tbl[app.genFlg-1][(app.selOptSta<<1)+f]),281,284+f*34,8);
                }
                draw_ptn(app,212,282,356);
                draw_ptn(app,213,468,356);
                // The gauge shows the stored value plus genCnt, clamped to 0..100. Example: 95 +
                // 10 shows 100.
                x = app.scr_hensu[19+app.genFlg-1]+app.genCnt;
                if(x<0) { x=0; }else if(x>100) { x=100; }
                stat_gage_draw(app,x,100,326,363,4);
                setFont(0,24);
                __setColor(app,0x493324);
                draw_kazu_str_sub(app,x,1,548,363,1,0,22);
                setFont(0,20);
                // The prompt arrow and the full-width KEY_DIR_1 key appear only when selEqu is
                // 9999 and genCnt has reached selOpt.
                if(app.selEqu==9999 && app.genCnt==app.selOpt) {
                  draw_ptn(app,225,860,355+app.sysTim/4%5);
                  sys_key_req(KEY_DIR_1,-screen_ofx,0,screen_width,640,1,0x2);
                }
              }
              else {
                sel_window_draw(app,5,220,menu_sel_str_tbl[38],menu_sel_ans_str_tbl[38],app.player_max,app.selUse,14,0);
              }
            }
            else{
              f = app.selUse;
              if(app.max_use_flg==2) {
                f = -1;
              }
              // Categories 31 to 37 and 71, 74 and 75 use the window without a hold list. All
              // other items pass member_slot_hold.
              if(item_dat_tbl[app.use_item_num][2]>=31 && item_dat_tbl[app.use_item_num][2]<38 || (item_dat_tbl[app.use_item_num][2]==74 || item_dat_tbl[app.use_item_num][2]==75 || item_dat_tbl[app.use_item_num][2]==37 || item_dat_tbl[app.use_item_num][2]==71)) {
                sel_window_draw_sub(app,5,220,menu_sel_str_tbl[10],menu_sel_ans_str_tbl[10],null,app.player_max,f,0x0E,0,0,0,0,0);  // 誰に
              }
              else {
                // Slots below leader_num get 0 and the rest get 1, for all six entries.
                int[] member_slot_hold = new int[6];
                for(g=0;g<6;g++) {
                  if(g<leader_num) { member_slot_hold[g] = 0; }
                  else { member_slot_hold[g] = 1; }
                }
                sel_window_draw_sub(app,5,220,menu_sel_str_tbl[10],menu_sel_ans_str_tbl[10],member_slot_hold,app.player_max,f,0x0E,0,0,0,1,0);
              }
            }
          }
          // In item modes 1 and 2 two toggles are drawn, single use on KEY_DIR_20 and use all on
          // KEY_DIR_21. The one matching max_use_mode gets style bit 0x4000 and yellow text, and
          // it flashes when max_use_flg is 2 and sys_save[31] is set.
          if(app.max_use_flg != 0) {
            if(app.item_use_mode==1 || app.item_use_mode==2) {
              f = SYS_KEY_BUTTON_ON;
              g = 100;
              __setColor(app,0xFFFFFF);
              setShadowColor(app,0);
              if(app.max_use_mode==0) {
                f |= 0x4000;
                __setColor(app,0xFFFF00);
                if(app.max_use_flg==2 && app.sys_save[31]!=0) { g = icade_col_par_get(); }
              }
              window_draw(app,308,166,160,54,f,0,g);  // 帯
              drawString_sub(app,"単品使用",370,188,0x08);
              draw_ptn_sub(app,61,320,172,70,70,0);
              sys_key_req(KEY_DIR_20,308,166,160,54,1,0x2);
              f = SYS_KEY_BUTTON_ON;
              g = 100;
              __setColor(app,0xFFFFFF);
              if(app.max_use_mode==1) {
                f |= 0x4000;
                __setColor(app,0xFFFF00);
                if(app.max_use_flg==2 && app.sys_save[31]!=0) { g = icade_col_par_get(); }
              }
              window_draw(app,492,166,160,54,f,0,g);  // 帯
              drawString_sub(app,"全品使用",554,188,0x08);
              draw_ptn_sub(app,70,504,172,70,70,0);
              sys_key_req(KEY_DIR_21,492,166,160,54,1,0x2);
            }
          }
        }
        // The used item or skill panel at (294, 437) is drawn whatever the dialog state.
        g = 294;
        h = 437;
        window_draw(app,g,h,400,74,128,0,100);  // 帯
        __setColor(app,0x493324);
        setShadowColor(app,0);
        if(app.item_use_mode==1 || app.item_use_mode==2) {
          window_draw(app,g+8,h+12,50,50,USER_KEY_BUTTON_MAX,0,100);
          draw_ptn_sub2(app,get_item_icon(app.use_item_num),g+9,h+14,70,70,0,100,100,0,0);
          // Held counts live in scr_flg: ids below 305 at 720+id, and the rest at 600+(id-305).
          // Example: id 310 reads scr_flg[605].
          if(app.use_item_num<305) {
            f = app.scr_flg[720+app.use_item_num];
          }
          else {
            f = app.scr_flg[600+app.use_item_num-305];
          }
          draw_kazu_str_sub(app,f,1,g+374,h+27,0,0,10);
          drawString_sub(app,"x",g+374-23,h+27,0);
          drawString_sub(app,item_nam_tbl[app.use_item_num],g+76,h+27,0);
        }
        else {
          // Modes other than 1 and 2 show skill data for show_chr.
          skill_data_draw(app,g+8,h,app.show_chr,app.use_item_num,100,-1,0x08);
        }
      }
      result_flg |= 0x10002080;
    }
    //敵リザルト
    if((flg & 0x0800)!=0) {
      // Bit 0x4000 is removed from the local flags once the result screen has drawn.
      btl_draw_result(app);
      flg = flg & (int)~0x4000;
      result_flg |= 0x00000800;
    }
    //道具メニュー
    if((flg & 4)!=0) {
      btl_skill_item_menu(app);
      result_flg |= 0x00000004;
    }
    //闘技場
    if((flg & 0x40000)!=0) {
      // Clears bits 0x400 and 0x8, so the message window is not triggered by flg under this
      // screen. The same holds for the next two blocks.
      flg = flg & (int)~0x00000408;
      tougijyou_draw(app);
      result_flg |= 0x00040000;
    }
    //募集
    if((flg & 0x00400000)!=0) {
      flg = flg & (int)~0x00000408;
      mayose_draw(app);
      result_flg |= 0x00400000;
    }
    //名前入力
    if((flg & 0x00010000)!=0) {
      flg = flg & (int)~0x00000408;
      name_input_draw(app,0);
      result_flg |= 0x00010000;
    }
    //購入
    if((flg & 0x00001000)!=0) {
      // Indexed by shop_mode: 0 buy, 1 sell, 4 exchange. Mode 8 text is built separately below.
      // shop_ansname_str holds the labels sell, select all and clear all.
      string[] shop_name_str = new[]{ "購入","売却","","","交換","" };
      string[] shop_ansname_str = new[]{ "売却","全選択","全解除" };
      // Items per page: 8 normally, and 6 in count-sell (mode 1, sell type 0) or in buy mode when
      // scr_hensu[464] is 1. The other sell type only narrows sel_x1 and sel_x2.
      int DISP_ITEM_0 = 8;
      string body_str = string.Empty;
      int disp_num = 0;
      int sel_x1 = 28, sel_x2 = 36;
      if(app.shop_mode==1) {
        if(app.shop_sell_type!=0){ sel_x1 = 21; sel_x2 = 26; }
        else { DISP_ITEM_0 = 6; }
      }
      else if(app.shop_mode==0 && app.scr_hensu[464]==1) {
        DISP_ITEM_0 = 6;
      }
      // 背景
      if(isKakinShop(app)) {
        drawKakinShopBack(app,0);
      }
      else {
        draw_menu_back(app);
      }
      window_draw(app,0,0,960,78,1,0,100);  // 枠アイコン
      window_draw(app,44,10,872,54,16,0,100);  // 所持金枠アイコン
      window_draw(app,72,120,816,400,32,0,100);
      // The six-per-page layout moves the currency row down by 11 pixels.
      wy = 474;
      if(DISP_ITEM_0==6) {
        wy += 11;
      }
      // 通貨型枠
      if(app.tap_key_select==false || (app.shop_mode==1 && app.shop_sell_type==0)) {
        window_draw(app,324,wy,144,28,SYS_KEY_BUTTON_OFF,0,100);  // 所持枠
        window_draw(app,492,wy,210,28,SYS_KEY_BUTTON_OFF,0,100);  // 合計枠
        w = 324;
      }
      else {
        window_draw(app,408,wy,144,28,SYS_KEY_BUTTON_OFF,0,100);  // 所持枠
        w = 408;
      }
      // The currency depends on the mode: modes 0 and 1 use the money at scr_hensu[469], mode 4
      // the medals at [416], and mode 8 the value from kakin_dat_get.
      if(app.shop_mode==0 || app.shop_mode==1) {  // 購入/売却
        draw_ptn(app,292,w+8,wy-2);  // マネー
        __setColor(app,0xFFFFFF);
        draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,469),1,w+120,wy+3,0,0x08,0x0A);  // 所持金
      }
      else if(app.shop_mode==4) {  // 交換
        draw_ptn(app,332,w+8,wy-2);  // メダル
        __setColor(app,0xFFFFFF);
        draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,416),1,w+120,wy+3,0,0x08,0x0A);  // アークメダル枚数
      }
      else if(app.shop_mode==8) {  // 課金
        draw_ptn(app,293,w+8,wy-2);  // マネー
        __setColor(app,0xFFFFFF);
        draw_kazu_str_sub(app,kakin_dat_get(app),1,w+120,wy+3,0,0x08,0x0A);  // 有償アーク
      }
      __setColor(app,0xFFFFFF);
      setShadowColor(app,0x00000000);
      // Count-sell shows the total and two buttons at x 712 and 828: sell, then select all, which
      // becomes clear all when all_wep_sell_chk is nonzero.
      if(app.shop_mode==1 && app.shop_sell_type==0) {
        wx = 492; wy=485;
        __setColor(app,0xFFBA00);
        draw_ptn(app,292,wx+8,wy-2);  // マネー
        drawString_sub(app,"合計金額",wx+38,wy+2,0x08);  // 合計払い
        __setColor(app,0xFFFFFF);
        draw_kazu_str_sub(app,app.shop_all_price,1,wx+194,wy+3,0,0x08,0x0A);  // 支払い
        for(f=0;f<2;f++) {
          h = f; if(f==1 && all_wep_sell_chk(app)!=0) { h=2; }
          g = 100;
          if(app.selOdr != 0 && app.selGrp == f && app.sys_save[31]!=0) { __setColor(app,0xFFFF00); g = icade_col_par_get(); }
          // The alpha is halved for the sell button when the total is 0 or less, and for the
          // toggle when the list is empty.
          if((f==0 && app.shop_all_price<=0) || (f==1 && app.mnuMax==0)) { g = g / 2; }
          // wy is reused as the key code: KEY_DIR_10 or KEY_DIR_11 only while nothing is selected
          // and no dialog is open, otherwise 0.
          wy = 0; if(app.shop_sel_flg==0 && app.dialogFlg==0){ wy = KEY_DIR_10+f; }
          menu_button_draw(app,712+f*116,480,0,0,app.selOdr != 0 && f==app.selGrp ? 1 : 0,g,wy,0,shop_ansname_str[h],1);
        }
      }
      else if(app.tap_key_select==false) {
        wx = 492; wy = 474;
        if(DISP_ITEM_0==6) {
          wy += 11;
        }
        __setColor(app,0xFFBA00);
        if(app.shop_mode==8) {
          draw_ptn(app,293,wx+8,wy-2);  // マネー
          drawString_sub(app,"合計個数",wx+38,wy+2,0x08);  // 合計払い
          __setColor(app,0xFFFFFF);
          draw_kazu_str_sub(app,app.shop_all_price,1,wx+194,wy+3,0,0x08,0x0A);  // 支払い
        }
        else if(app.shop_mode==4) {
          draw_ptn(app,332,wx+8,wy-2);  // メダル
          drawString_sub(app,"合計枚数",wx+38,wy+2,0x08);  // 合計払い
          __setColor(app,0xFFFFFF);
          draw_kazu_str_sub(app,app.shop_all_price,1,wx+194,wy+3,0,0x08,0x0A);  // 支払い
        }
        else {
          draw_ptn(app,292,wx+8,wy-2);  // マネー
          drawString_sub(app,"合計金額",wx+38,wy+2,0x08);  // 合計払い
          __setColor(app,0xFFFFFF);
          draw_kazu_str_sub(app,app.shop_all_price,1,wx+194,wy+3,0,0x08,0x0A);  // 支払い
        }
        if(app.shop_mode==1) {
          body_str = "売\u3000却";
        }
        else if(app.shop_mode==4 || app.shop_mode==8) {
          body_str = "交\u3000換";
        }
        else {
          body_str = "購\u3000入";
        }
        g = 100; if(app.selOdr != 0 && app.selGrp==0 && app.sys_save[31]!=0) { __setColor(app,0xFFFF00); g = icade_col_par_get(); }
        // A total of 0 or less fixes the alpha at 50, overriding the flash.
        if(app.shop_all_price<=0) { g = 50; }
        w = 0; if(app.shop_sel_flg==0 && app.dialogFlg==0){ w = KEY_DIR_12; }
        menu_button_draw(app,800+12,480,0,0,app.selOdr != 0 && app.selGrp==0 ? 1 : 0,g,w,0,body_str,1);  // 購入
      }
      // 商品
      w = (app.mnuMax+DISP_ITEM_0-1)/DISP_ITEM_0;
      // During a flick jump the target page is shown with no scroll offset. Otherwise the page of
      // menu_idx_start is shown with the current menu_pos_add_x.
      if(app.menu_flick_jump_idx >= 0){
        page_window_draw(app,480,130,sel_x1,sel_x2,w,app.menu_flick_jump_idx/DISP_ITEM_0,0,960);
      }
      else{
        page_window_draw(app,480,130,sel_x1,sel_x2,w,app.menu_idx_start/DISP_ITEM_0,app.menu_pos_add_x,960);
      }
      if(app.mnuMax>0) {
        // The whole-screen drag area is registered only when the list has entries.
        drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);
      }
      f = 0;
      h = 72;
      // The list gets mode 2 while a selection or an order is pending, otherwise 0. In the six-row
      // layout rows are 104 high and 107 apart, instead of 72 and 75.
      if(app.shop_sel_flg!=0 || app.selOdr!=0) {
        f=2;
      }
      if(DISP_ITEM_0==6) {
        item_list_draw2(app,72+6,154+6,400,h+32,403,107,app.shop_item_list,app.menu_one_page_data,app.menu_idx_start,DISP_ITEM_0,app.mnuMax,2,app.menu_csr,f,0x06,0,app.shop_sel_flg >= 11 ? -1 : 14);
      }
      else {
        item_list_draw2(app,72+6,154+6,400,h,403,75,app.shop_item_list,app.menu_one_page_data,app.menu_idx_start,DISP_ITEM_0,app.mnuMax,2,app.menu_csr,f,0x06,0,app.shop_sel_flg >= 11 ? -1 : 14);
      }
      // Page arrows appear only with more items than fit one page and no selection open.
      if(app.mnuMax>DISP_ITEM_0 && app.shop_sel_flg==0) {
        menu_allow_draw(app,10,892,280);
      }
      // The description or the warning is shown only for a non-empty list that is not scrolling
      // sideways.
      if(app.mnuMax>0 && app.menu_pos_spd_x == 0) {
        // In mode 8, once the held count reaches the limit in kakin_item_para column 4, a red
        // warning replaces the description. Its second line is shown only for items with a
        // non-negative price.
        if(app.shop_mode==8 && get_have_item_num(app,app.shop_item_list[app.menu_csr],0)>=kakin_item_para[app.menu_csr, 4]) {
          __setColor(app,0xFF0000);
          if(app.shop_item_list[app.menu_csr] < 362) {
            drawString_sub(app,"所持限界数を超えるため購入する事が出来ません。",480,15,9);
            if(item_price_tbl[app.shop_item_list[app.menu_csr]]>=0) {
              drawString_sub(app,"再度購入するには一定個数を売却または消費する必要があります。",480,41,9);
            }
          }
        }
        else {
          __setColor(app,0xFFFFFF);
          if(app.shop_item_list[app.menu_csr] < 362 && app.menu_pos_spd_x == 0) {
            for(f=0;f<2;f++) {
              // Each item has two description lines at (id<<1) and (id<<1)+1. Example: id 10 reads
              // entries 20 and 21.
              drawString_sub(app,get_quest_setumei_chg(app,item_setumei_tbl[(app.shop_item_list[app.menu_csr]<<1)+f]),480,15+f*26,9);
            }
          }
        }
      }
      // 選択
      if(app.shop_sel_flg != 0) {
        // Values 1 to 20 are the selection and confirmation steps. 21 and above show the finished
        // message.
        if(app.shop_sel_flg < 21) {
          // The count-sell confirmation dims the screen and shows the total with two answer
          // buttons on KEY_DIR_20 and KEY_DIR_21, highlighting selAsk.
          if(app.shop_mode==1&&app.shop_sell_type==0) {  // 個数売却
            fillRectRGB(0,0,960,640,0x7F000000,0,1);
            draw_ptn(app,486,5,220);
            __setColor(app,0x493324);
            drawString_sub(app,"本当に売却しますか？",(640/2)+(320/2),202+40,0x01);
            w = 363; wy=284;
            window_draw(app,w,wy,210,28,SYS_KEY_BUTTON_OFF,0,100);  // 合計枠
            draw_ptn(app,292,w+8,wy-2);  // マネー
            __setColor(app,0xFFBA00);
            drawString_sub(app,"合計金額",w+38,wy+2,0x08);  // 合計払い
            __setColor(app,0xFFFFFF);
            draw_kazu_str_sub(app,app.shop_all_price,1,w+194,wy+3,0,0x08,0x0A);  // 支払い
            __setColor(app,0xFFBA00);
            for(f=0;f<2;f++) {
              menu_button_draw(app,265+f*258,328,0,0,f==app.selAsk ? 1 : 0,100,KEY_DIR_20+f,0,menu_sel_ans_str_tbl[19][f],0);
            }
          }
          else {
            // In tap selection the holdings box is redrawn at (693, 478) and the total box at
            // (683, 352) inside a large frame.
            if(app.tap_key_select) {
              window_draw(app,10,167,940,350,2048,0,100);  // 枠
              w = 693; wy = 478;
              window_draw(app,w,wy,144,28,SYS_KEY_BUTTON_OFF,0,100);  // 所持枠
              if(app.shop_mode==0 || app.shop_mode==1) {
                draw_ptn(app,292,w+8,wy-2);  // マネー
                __setColor(app,0xFFFFFF);
                draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,469),1,w+120,wy+3,0,0x08,0x0A);  // 所持金
              }
              else if(app.shop_mode==4) {  // 交換
                draw_ptn(app,332,w+8,wy-2);  // メダル
                __setColor(app,0xFFFFFF);
                draw_kazu_str_sub(app,sint_get(app,app.scr_hensu,416),1,w+120,wy+3,0,0x08,0x0A);  // アークメダル枚数
              }
              else if(app.shop_mode==8) {  // 課金
                draw_ptn(app,293,w+8,wy-2);  // マネー
                __setColor(app,0xFFFFFF);
                draw_kazu_str_sub(app,kakin_dat_get(app),1,w+120,wy+3,0,0x08,0x0A);  // 有償アーク
              }
              w = 683; wy=352;
              window_draw(app,w,wy,210,28,SYS_KEY_BUTTON_OFF,0,100);  // 合計枠
              __setColor(app,0xFFBA00);
              setShadowColor(app,0x00000000);
              if(app.shop_mode==8) {
                draw_ptn(app,293,w+8,wy-2);  // マネー
                drawString_sub(app,"合計個数",w+38,wy+2,0x08);  // 合計払い
              }
              else if(app.shop_mode==4) {
                draw_ptn(app,332,w+8,wy-2);  // メダル
                drawString_sub(app,"合計枚数",w+38,wy+2,0x08);  // 合計払い
              }
              else {
                draw_ptn(app,292,w+8,wy-2);  // マネー
                drawString_sub(app,"合計金額",w+38,wy+2,0x08);  // 合計払い
              }
              __setColor(app,0xFFFFFF);
              // The total is drawn only from step 11 onward or while drag_button_stat_chk(2)
              // returns 0.
              if(app.shop_sel_flg >= 11 || drag_button_stat_chk(2) == 0) {
                draw_kazu_str_sub(app,app.shop_all_price,1,w+194,wy+3,0,0x08,0x0A);  // 支払い
              }
            }
            // h is the units one step adds: 1, or kakin_item_para column 3 in mode 8. wb is read
            // only by the mode 8 check, as that item's cap: h plus column 4 minus 1.
            if(app.shop_sel_flg < 21) {
              h = 1;
              wb = 99;
              if(app.shop_mode==8) {
                h = kakin_item_para[app.menu_csr, 3];
                wb = h + kakin_item_para[app.menu_csr, 4] - 1;
              }
              else if(app.shop_mode==0 && app.have_item_list[app.menu_csr]>=150) {
                wb = 1;
              }
              // w becomes 1 only if one more step of h units still fits the currency and the
              // holding limit for the current mode.
              w = 0;
              if(app.shop_mode==0) {  // 所持金で支払い
                // Buying needs money of at least the current total plus price*h. Items without bit
                // 0 must stay at 99 or fewer counting the basket. Example: 95 held, 3 in the
                // basket and h 1 gives 99, which passes. Items with bit 0 are checked against
                // get_now_wep_have_max.
                if(sint_cmp(app,app.scr_hensu,469,app.shop_all_price+app.shop_price_list[app.menu_csr]*h)>=0) {
                  if(((item_dat_tbl[app.shop_item_list[app.menu_csr]][0]&1)==0 && get_have_item_num(app,app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+h)<=99) || ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0]&1)!=0 && get_have_wep_num(app)+(app.shop_buy_num_list[app.menu_csr]+h)<=get_now_wep_have_max(app))) {
                    w = 1;
                  }
                }
              }
              else if(app.shop_mode==1) {  // 所持数で支払い
                // Selling needs the kind 1 held count to cover the basket plus h.
                if(get_have_item_num(app,app.shop_item_list[app.menu_csr], 1)-(app.shop_buy_num_list[app.menu_csr]+h)>=0) {
                  w = 1;
                }
              }
              else if(app.shop_mode==4) {  // アークメダル
                // Exchange compares the medals with the total plus price*h and keeps the held
                // count at 99 or fewer.
                if(sint_get(app,app.scr_hensu,416)>=app.shop_all_price+app.shop_price_list[app.menu_csr]*h && get_have_item_num(app,app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+h)<=99) {
                  w = 1;
                }
              }
              else if(app.shop_mode==8) {  // 課金
                // Here the price is added once, not times h, and the count cap is wb. Rows past
                // kakin_item_para pass only while scr_hensu[371] is nonzero.
                if(kakin_dat_get(app)>=app.shop_all_price+app.shop_price_list[app.menu_csr] && get_have_item_num(app,app.shop_item_list[app.menu_csr],0)+(app.shop_buy_num_list[app.menu_csr]+h)<=wb) {
                  if(app.scr_hensu[371]!=0 || app.menu_csr < kakin_item_para.GetLength(0)) {
                    w = 1;
                  }
                }
              }
              // disp_num stays 0 when another step fits. Otherwise it is set to h, and a basket
              // larger than h resets it to 0 on the next line.
              if(w != 0) {
              }
              else {
                disp_num = h;
              }
              if(app.shop_buy_num_list[app.menu_csr] > h) { disp_num = 0; }
              if(app.tap_key_select) {
                // itemIdxSta is passed by reference, so the roll drawing can update it.
                dram_area_set(2, 321, 235, 271, 185, 400, 362);
                dram_roll_item_draw(app,2,321,235,ref app.itemIdxSta, 1, 4);
                // 確認
                __setColor(app,0x493324); 
                // With disp_num 0 the prompt asks how many. Otherwise it confirms one unit, or h
                // units in mode 8.
                if(disp_num==0) {
                  if(app.shop_mode==8) {
                    body_str = $"いくつ交換しますか？";
                  }
                  else {
                    body_str = $"いくつ{shop_name_str[app.shop_mode]}しますか？";
                  }
                }
                else {
                  if(h==1) {
                    if(app.shop_mode==8) {
                      body_str = $"１つ購入しますか？";
                    }
                    else {
                      body_str = $"１つ{shop_name_str[app.shop_mode]}しますか？";
                    }
                  }
                  else {
                    if(app.shop_mode==8) {
                      body_str = $"{get_str_large_num(app,h)}個購入しますか？";
                    }
                    else {
                      body_str = $"１つ{shop_name_str[app.shop_mode]}しますか？";
                    }
                  }
                }
                drawString_sub(app,body_str,480,94*2,0x01);
                // The cancel button on KEY_DIR_20 is highlighted while selMnu is 0 and flashes
                // when sys_save[31] is set.
                g = 100; if(app.selMnu == 0 && app.sys_save[31]!=0) { g = icade_col_par_get(); }
                menu_button_draw(app,73,340,0,0,app.selMnu != 0 ? 0 : 1,g,KEY_DIR_20,0,"キャンセル",0);  // 戻る
                w = 265; wy = 94;
                f = app.shop_item_list[app.menu_csr];
                window_draw(app,w-10,wy,450,72,8192,0,100);  // 枠
                draw_ptn_sub2(app,get_item_icon(f),w+19,wy+31-18,60,60,0,100,100,0,0);
                __setColor(app,0xFFFFFF);
                if(app.shop_mode == 8 && kakin_item_para[app.menu_csr, 3] > 1) {
                  drawString_sub(app,app.menu_one_page_data[app.menu_csr]+$"×{kakin_item_para[app.menu_csr, 3]}",w+60,wy+23-18,0x08);
                }
                else {
                  drawString_sub(app,app.menu_one_page_data[app.menu_csr],w+60,wy+23-18,0x08);
                }
                // Items with bit 0 or bit 1 show the kind 1 count, a slash, then the kind 0 count,
                // using weapon counts for bit 0. Others show the kind 0 count, adding the slash
                // pair only for bits 4 or 256.
                if((item_dat_tbl[f][0]&3) != 0) {
                  if((item_dat_tbl[f][0]&1)!=0) {
                    ux = get_have_wep_num(app,f, 0);
                    uyh = get_have_wep_num(app,f, 1);
                  }
                  else {
                    ux = get_have_item_num(app,f, 0);
                    uyh = get_have_item_num(app,f, 1);
                  }
                  draw_kazu_str_sub(app,ux,1,w+240,wy+60-18,0,0x08,0x0A);  // 所持数
                  drawString_sub(app,"/",w+240-20-4,wy+60-18,0x08);
                  draw_kazu_str_sub(app,uyh,1,w+240-30-8,wy+60-18,0,0x08,0x0A);  // 装備数
                  drawString_sub(app,"所持数",w+84,wy+60-18,0x08);
                }
                else {
                  draw_kazu_str_sub(app,get_have_item_num(app,f, 0),1,w+240,wy+60-18,0,0x08,0x0A);  // 所持数
                  if((item_dat_tbl[f][0]&4)!=0 || (item_dat_tbl[f][0]&256)!=0) {
                    drawString_sub(app,"/",w+240-20-4,wy+60-18,0x08);
                    draw_kazu_str_sub(app,get_have_item_num(app,f, 1),1,w+240-30-8,wy+60-18,0,0x08,0x0A);  // 所持数
                  }
                  drawString_sub(app,"所持数",w+84,wy+60-18,0x08);
                }
                // Mode 8 places its price at x w+383 and its icon at a fixed w+321. The other
                // modes right-align the price at w+397.
                if(app.shop_mode==8) {
                  draw_kazu_str_sub(app,app.shop_price_list[app.menu_csr],1,w+367+16,wy+27,0,0x08,0x0A);  // 価格
                }
                else {
                  draw_kazu_str_sub(app,app.shop_price_list[app.menu_csr],1,w+397,wy+27,0,0x08,0x0A);  // 価格
                }
                if(app.shop_mode==8) {
                  draw_ptn(app,293,w+367-46,wy+23);
                }
                else if(app.shop_mode==4) {
                  // 交換
                  draw_ptn(app,332,w+397-36-10*kazu_keta_get(app,app.shop_price_list[app.menu_csr]),wy+23);
                }
                else {
                  draw_ptn(app,292,w+397-36-10*kazu_keta_get(app,app.shop_price_list[app.menu_csr]),wy+23);  // マネー
                }
              }
              // From step 11 the final confirmation dims the screen. In mode 8 without tap
              // selection it also lists every basket line.
              if(app.shop_sel_flg >= 11) {
                wb = 0;
                wy = 220;
                fillRectRGB(0,0,960,640,0x7F000000,0,1);
                if(app.shop_mode==1) { // 売却
                  sel_window_draw(app,5,wy,menu_sel_str_tbl[19],menu_sel_ans_str_tbl[19],2,app.selAsk,KEY_DIR_20,0);
                }
                else if(app.shop_mode==4) {
                  sel_window_draw(app,5,wy,menu_sel_str_tbl[20],menu_sel_ans_str_tbl[20],2,app.selAsk,KEY_DIR_20,0);
                }
                else if(app.shop_mode==8) {
                  if(app.tap_key_select==false) {
                    w = 1;
                    h = 0;
                    // Counts the basket lines. Rows = 1 + (h-1)/3, and C# truncation gives 1 row
                    // even for 0 items. Each extra row grows the window by 22 above and
                    // below. Example: 7 items give 3 rows.
                    for(f=0;f<app.mnuMax;f++) {
                      if(app.shop_buy_num_list[f]>0) {
                        h++;
                      }
                    }
                    w += (h-1)/3;
                    wb = (w-1)*22;
                    window_draw(app,10,200-wb,950,78+wb*2,2048,0,100);  // 枠
                    wy = 279;
                    draw_ptn(app,486,5,wy);
                    // Two adjacent one-pixel lines form a 2-pixel divider 36 pixels below the
                    // window top.
                    drawLinePoly(40,200-wb+36,920,200-wb+36,0,0xD2C290,0);
                    drawLinePoly(40,200-wb+36+1,920,200-wb+36+1,0,0xD2C290,0);
                    setFont(0,22);
                    __setColor(app,0x493324);
                    drawString_sub(app,"交換商品",480,200-wb+12,0x01);
                    h = 0;
                    setFont(0,18);
                    for(f=0;f<app.mnuMax;f++) {
                      if(app.shop_buy_num_list[f]>0) {
                        // Lines fill a 3-column grid, 270 pixels apart with rows 22 high. Example:
                        // the fifth line (h 4) goes to column 1, row 1, at x 390 and y 268-wb.
                        drawString_sub(app,item_nam_tbl[app.shop_item_list[f]]+$" x{app.shop_buy_num_list[f]}", 120 + h%3 * 270, 242+4-wb+h/3*22, 0);
                        draw_ptn_sub2(app,item_icon_ptn_get(app,app.shop_item_list[f]), 120 + h%3 * 270 - 23, 242+4-wb+h/3*22, 35, 35, 0, 100, 100, 0, 0);
                        h++;
                      }
                    }
                    setFont(0,20);
                    sel_window_draw_sub(app,5,wy,menu_sel_str_tbl[63],menu_sel_ans_str_tbl[63],null,2,app.selAsk,KEY_DIR_20,0,0,0,0,1);
                  }
                  else {
                    sel_window_draw(app,5,wy,menu_sel_str_tbl[63],menu_sel_ans_str_tbl[63],2,app.selAsk,KEY_DIR_20,0);
                  }
                }
                else {
                  sel_window_draw(app,5,wy,menu_sel_str_tbl[18],menu_sel_ans_str_tbl[18],2,app.selAsk,KEY_DIR_20,0);
                }
                // 合計払い
                window_draw(app,363,wy+62,210,28,SYS_KEY_BUTTON_OFF,0,100);  // 合計枠
                __setColor(app,0xFFBA00);
                if(app.shop_mode==8) {
                  draw_ptn(app,293,363+8,wy+62-2);  // マネー
                  drawString_sub(app,"合計個数",401,wy+62+2,0x08);  // 合計払い
                }
                else if(app.shop_mode==4) {
                  draw_ptn(app,332,363+8,wy+62-2);  // メダル
                  drawString_sub(app,"合計枚数",401,wy+62+2,0x08);  // 合計払い
                }
                else {
                  draw_ptn(app,292,363+8,wy+62-2);  // マネー
                  drawString_sub(app,"合計金額",401,wy+62+2,0x08);  // 合計払い
                }
                __setColor(app,0xFFFFFF);
                draw_kazu_str_sub(app,app.shop_all_price,1,557,wy+62+3,0,0x08,0x0A);  // 支払い
              }
            }
          }
        }
        else {
          // 21 bought, 24 or 28 exchanged, 22 sold. Any other value
          // leaves id empty.
          id = string.Empty;
          fillRectRGB(0,0,960,640,0x7F000000,0,1);
          if(app.shop_sel_flg==21) {
            id = $"購入しました。";
          }
          else if(app.shop_sel_flg==24 || app.shop_sel_flg==28) {
            id = $"交換しました。";
          }
          else if(app.shop_sel_flg==22) {
            id = $"売却しました。";
          }
          dialog_style_msg_draw(app,id,KEY_DIR_20);
        }
      }
      // パーティ
      if(app.shop_sel_flg == 0 || app.shop_mode != 8 || !app.tap_key_select) {
        if(sub_num_get(app) != 0) {
          // The strip starts at 353 with sub members and 415 without them, then moves left 129 per
          // extra leader.
          w = 353-(leader_num-1)*129;
        }
        else {
          w = 415-(leader_num-1)*129;
        }
        ply_stat_one_draw_sub(app,w,6,7);
        // ステータス
        if(app.mnuMax>0 && app.shop_item_list[app.menu_csr] < 305 && app.menu_pos_spd_x == 0 && (item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 263) != 0) {
          for(f=0;f<6;f++) {
            if(app.scr_hensu[1211+f]>=0) {
              g = 0;
              // g is 2 from id 228, 1 from id 180, and otherwise 180 plus the held index in
              // count-sell or for negative ids in buy mode.
              if(app.shop_item_list[app.menu_csr] >= 228) { g = 2; }
              else if(app.shop_item_list[app.menu_csr] >= 180) { g = 1; }
              else if(app.shop_mode==1 && app.shop_sell_type==0 || app.shop_mode==0 && app.shop_item_list[app.menu_csr]<0) { g = 180 + app.have_item_list[app.menu_csr]; }
              // Three per row, 258 apart, with the second row offset 125. Example: f 4 is drawn at
              // w+258+125.
              soubi_para_draw(app,app.scr_hensu[1211+f],app.shop_item_list[app.menu_csr],w+f%3*258+ f/3*125,539,g);
            }
          }
        }
      }
      // 購入金枠
      if(app.shop_mode == 8 && app.selOdr != 0) {
        if((app.selGrp==1 && app.tap_key_select==false) || (app.selGrp==0 && app.tap_key_select)) {
          drawButtonKakinPointShop(app, true, 1);
        }
        else {
          drawButtonKakinPointShop(app, false, 1);
        }
      }
      else {
        drawButtonKakinPointShop(app, false, 1);
      }
      // The shop back is drawn with 0 before the contents and with 1 after them.
      if(isKakinShop(app)) {
        drawKakinShopBack(app,1);
      }
      result_flg |= 0x00001000;
    }
    if((flg & SYS_KEY_BUTTON_OFF)!=0) {  // バップ
      // The slots run from 2 down to 0, so slot 0 is drawn last and ends up on top.
      for(f=2;f>=0;f--) {
        wb=100;
        if(app.bupNum[f]!=0) {
          wx = 0;
          wy = app.bupPosX[f];
          x = app.bupPosY[f];
          // Image ids 13 and above are drawn as a plain image at the stored position, with no
          // screen shift, mirroring or dimming.
          if(app.bupImg[f] >= 13) {
            _drawImageNum(app,0x04,wy,x);
          }
          else {
            // wy holds the bust's x and x its y. Slot 2 moves right and slot 1 left by screen_ofx.
            if(f==2) {
              wy += screen_ofx;
            }
            else if(f==1) {
              wy -= screen_ofx;
            }
            if(f==1) {
              // Only slot 1 is mirrored, and the flag is cleared right after its draw so later
              // sprites are not flipped.
              shared_data.sprite_hanten_flg = 1;
            }
            // Inactive speakers are drawn at 50 percent.
            if(app.bup_active_pos == f){
              wb = 100;
            }
            else{
              wb = 50;
            }
            msg_bup_draw(app,wy,x,app.bupChr[f],app.bupNum[f]+wx,app.face_type[f],app.mouth_type[f],app.tere_type[f],app.bupCnt[f],wb);
            shared_data.sprite_hanten_flg = 0;
          }
        }
      }
    }
    // Drawn when bit 8 survived the earlier blocks or scr_msg_win_put_flg is set. Nothing is drawn
    // while mes_quest_data_draw is nonzero, but bit 8 is reported either way.
    if((flg & 8)!=0 || app.scr_msg_win_put_flg!=0) {
      if(app.mes_quest_data_draw==0) {
        if(app.scr_tbox_msg_flg != 0) {
          // The text box variant uses a centred 800x192 window and skips it while scr_msg_wait is
          // 2.
          if(app.scr_msg_wait != 2) {
            window_draw(app,80,235,800,192,2048,0,100);
          }
        }
        else {
          msg_window_draw(app,-screen_ofx,494+screen_ofy,0);
        }
      }
      result_flg |= 0x00000008;
    }
    if((flg & SYS_KEY_BUTTON_MOVE_END)!=0) {
      scr_msg_draw(app);
      // Merging cptDrw here lets bits set by the message drawing turn on the name and the 0x8000
      // text blocks that follow, in this same frame.
      flg |= app.cptDrw;
      result_flg |= SYS_KEY_BUTTON_MOVE_END;
    }
    if((flg & SYS_KEY_BUTTON_MOVE_END)!=0) {
      scr_name_draw(app);
      result_flg |= SYS_KEY_BUTTON_MOVE_END;
    }
    if((flg & 0x008000)!=0) {
      // Four lines from any_str, spaced one fontHeight apart from y 186.
      for(f=0; f<4; f++){
        _code_drawString(app, app.any_str[f], 0, 0x0000FFFF, USER_KEY_BUTTON_MAX, 186+f*app.fontHeight, 0, 0x0000FFFF, 0, 0);
      }
      // The prompt arrow shows when efe_draw_flg is 0 or has bit 0x80 set.
      if(app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80)!=0) {
        draw_ptn(app,225,929+screen_ofx,494+screen_ofy+94+app.sysTim/4%5);
      }
      result_flg |= 0x00008000;
    }
    // Counts down once per call, whatever flags are set, and stops at 0.
    if(app.mini_map_wait > 0) app.mini_map_wait--;
    // Bits gathered in clrDrw during the frame are returned with the result, and clrDrw is cleared
    // for the next call.
    result_flg |= app.clrDrw; app.clrDrw = 0;
    return result_flg;
  }
}
