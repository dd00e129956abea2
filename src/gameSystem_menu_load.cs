public partial class gameSystem {
  private string[] half_str_nannido = { "EASY", "NORMAL", "HARD", "KILL" };
  private string[] eula_pp_str = { "利用規約・プライバシーポリシー", "（第{0}版）" };
  private string[] e_eula_pp_str = { "Terms of Use / Privacy Policy", "(Version {0})" };
  private void menu_load_ctrl(GameLib app) {
    int key_idx;
    int chg_flg = 0;
    int ret = 0;
    // Input is handled only when menu_act_time is zero and no title exit is pending. While
    // title_menu_end_flg is set, the slot list and the confirm dialog ignore input until the
    // restore block below runs.
    if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
      if (app.sys_menu_pha == 21) {
        // menu_flick_chk returning 0 means no flick jump was asked for, so taps on the page window
        // are checked. A return of 2 flicks to the first page (0) and 3 to the last page (selEqu -
        // 1).
        int chk = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
        if (chk == 0) {
          // page_window_touch_ctrl returns a 1-based page number, or 0 for no tap. For example, a
          // return of 3 flicks to page 2 unless page 2 is already menu_idx_start; tapping the
          // current page only resets the touch state.
          chk = page_window_touch_ctrl(app, 480, 186, 28, 36, app.selEqu, app.menu_csr);
          if (chk > 0)
            if (chk - 1 != app.menu_idx_start) {
              snd_req_sub(app, 24, 1);
              menu_flick_set(app, chk - 1, app.menu_idx_start, 1, 0);
            } else
              page_window_touch_init(app);
        } else if (chk == 2)
          menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
        else if (chk == 3)
          menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
        // Slots are only selectable when genCnt is zero and selGrp or title_jump is set. Otherwise
        // menu_sel is forced to -1, which keeps the confirm check below from firing.
        if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0))
          app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu, app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
        else
          app.menu_sel = -1;
        // A nonzero return means a flick has settled. The cursor and the page start are then
        // committed, taking the jump target when one was set. menu_flick_jump_idx is cleared to -1
        // so the draw code goes back to following menu_csr.
        int flick_ret = menu_flick_ctrl(app, ref app.menu_csr, 1);
        if (flick_ret != 0) {
          if (app.menu_flick_jump_idx >= 0) {
            app.menu_idx_start = app.menu_csr = app.menu_flick_jump_idx;
            app.menu_flick_jump_idx = -1;
          } else
            app.menu_idx_start = app.menu_csr;
          // Only slots whose word 0 is nonzero refresh images. Words 122 to 124 hold three image
          // numbers that are compared with the cached menu_save_otomo_img_keep. Every changed
          // image (52 to 54) is freed first, then loaded. The cache is updated only after each
          // load, so the second set of comparisons sees the same mismatches as the first.
          if (app.sav_tmp_dat[app.menu_csr][0] != 0) {
            if (app.menu_save_otomo_img_keep[0] != app.sav_tmp_dat[app.menu_csr][122])
              Iimage_free(52);
            if (app.menu_save_otomo_img_keep[1] != app.sav_tmp_dat[app.menu_csr][123])
              Iimage_free(53);
            if (app.menu_save_otomo_img_keep[2] != app.sav_tmp_dat[app.menu_csr][124])
              Iimage_free(54);
            if (app.menu_save_otomo_img_keep[0] != app.sav_tmp_dat[app.menu_csr][122]) {
              menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][122], 0);
              app.menu_save_otomo_img_keep[0] = app.sav_tmp_dat[app.menu_csr][122];
            }
            if (app.menu_save_otomo_img_keep[1] != app.sav_tmp_dat[app.menu_csr][123]) {
              menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][123], 1);
              app.menu_save_otomo_img_keep[1] = app.sav_tmp_dat[app.menu_csr][123];
            }
            if (app.menu_save_otomo_img_keep[2] != app.sav_tmp_dat[app.menu_csr][124]) {
              menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][124], 2);
              app.menu_save_otomo_img_keep[2] = app.sav_tmp_dat[app.menu_csr][124];
            }
          }
        }
        // A slot is accepted only if menu_sel is valid, neither bit 256 nor bit 512 (768 = 256 |
        // 512) triggered this frame, and the slot's word 0 is nonzero, so slots with word 0 at
        // zero cannot be picked. The dialog opens with answer 0 highlighted.
        if ((app.selGrp != 0 || app.title_jump != 0) && (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.sav_tmp_dat[app.menu_sel][0] != 0)) {
          app.selAsk = 0;
          sel_ctrl_init(app, 1, app.selAsk, 2);
          app.sys_menu_pha = 22;
          app.sftKeyChg2 = 0;
        }
      } else if (app.sys_menu_pha == 22) {
        // A released touch key in this two-bit mask maps through get_sc_key_idx - 7 to an answer
        // index. Touching the answer that is already highlighted, or touching any answer when
        // touch_mode is nonzero, sets chg_flg, which confirms just like bit 1024.
        if ((app.joyOldOffTrg & 6291456L) != 0L) {
          key_idx = get_sc_key_idx(app.joyOldOffTrg & 6291456L) - 7;
          if (app.selAsk != key_idx) {
            app.selAsk = key_idx;
            sel_ctrl_init(app, 1, app.selAsk, 2);
            if ((int) touch_mode == 0)
              snd_req_sub(app, 23, 1);
            else
              chg_flg = 1;
          } else
            chg_flg = 1;
        } else
          app.selAsk = sel_ctrl(app);
        // Bit 256 cancels back to the slot list. ret = 1 stops the title-exit branch further down
        // from also reacting to the same trigger in this frame.
        if ((app.joyTrg & 256L) != 0L) {
          snd_req_sub(app, 24, 1);
          app.sys_menu_pha = 21;
          ret = 1;
          app.sftKeyChg2 = 0;
        } else if ((app.joyTrg & 1024L) != 0L || chg_flg != 0) {
          if (app.selAsk == 1)
            snd_req_sub(app, 24, 1);
          ret = 1;
          // Answer 1 returns to the list; any other answer performs the load.
          if (app.selAsk == 1) {
            app.sys_menu_pha = 21;
            app.sftKeyChg2 = 0;
          } else {
            // The confirm sound is only played when interstitial_req_chk returns false.
            if (!interstitial_req_chk(app))
              snd_req_sub(app, 24, 1);
            app.sync_time = 55;
            snd_stop(app, 0);
            image_delete(app, 1);
            image_delete(app, 2);
            image_delete(app, 9);
            image_delete(app, 3);
            image_delete(app, 10);
            // A pending btl_shouhi_agp_num is passed to kakin_dat_add before loading, then zeroed
            // so it is not added a second time.
            if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0) {
              kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
              kakin_point_update(app);
              app.btl_shouhi_agp_num = 0;
            }
            if (app.title_jump == 0)
              game_load_admob_cancel_flg = 1;
            // Slots 0 to 2 load the same index, while later slots skip one. For example, menu_sel
            // 3 calls game_load with 4.
            if (app.menu_sel < 3)
              game_load(app, app.menu_sel);
            else
              game_load(app, app.menu_sel + 1);
            app.not_flip_cnt = 1;
            if (app.title_jump == 0)
              kill_menu_all();
            menu_bk_efe_stop(app);
          }
        }
      }
    // This block only runs when the menu was opened from the title (title_jump nonzero).
    if (app.title_jump != 0 && app.menu_act_time == 0) {
      // One frame after the exit request, the selection state, game phase and BGM saved in the bk_
      // fields are restored, and both the title_jump and title_menu_end_flg flags are cleared.
      if (app.title_menu_end_flg != 0) {
        app.selNum = app.bk_selNum;
        app.selVec = app.bk_selVec;
        app.selMax = app.bk_selMax;
        app.selXlen = app.bk_selXlen;
        app.selLoopMode = app.bk_selLoopMode;
        app.gamPha = app.bk_gamPha;
        bgm_req(app, app.bk_bgm);
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        if (app.title_jump != 0) {
          app.sftKeyChg2 = 0;
          app.sftKeyChg2 = 7;
        }
        sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
        app.map_rewrite_flg = 1;
        app.title_jump = 0;
        app.title_menu_end_flg = 0;
      } else if (ret == 0 && app.sys_menu_pha == 21 && (app.genCnt == 0 && (app.joyTrg & 256L) != 0L)) {
        snd_req_sub(app, 24, 1);
        app.title_menu_end_flg = 1;
        app.sftKeyChg = 0;
        if (app.title_jump != 0) {
          menu_bk_efe_stop(app);
          app.menu_bk_efe_wait = 2;
        }
      }
    }
  }

  private void menu_load_draw(GameLib app) {
    string[] str = new string[2];
    string[] com_str = {
      "データセーブ",
      "データロード"
    };
    // Entries 0 and 1 are the normal window colours of the two tabs. Entries 2 and 3 are used
    // instead when sys_save[31] and genCnt2 are both nonzero.
    int[] color = {
      256,
      16640,
      256,
      147712
    };
    int[] font_color = {
      16777215,
      16776960
    };
    int[] message1_id = {
      436,
      437
    };
    int start_x = 0;
    int start_y = 0;
    int range1 = 1;
    int key_plus = 1;
    int csr = app.menu_csr;
    setFont(0, 24);
    // When the menu was opened from the title, only the load tab is drawn, at a fixed position.
    if (app.title_jump != 0) {
      window_draw(app, 360, 56, 240, 456, 16640, 0, 100);
      draw_ptn_sub(app, message1_id[1], 372, 62, 50, 50, 0);
      __setColor(app, 16776960);
      drawString_sub(app, com_str[1], 422, 78, 8);
    } else {
      for (int i = 0; i < 2; ++i) {
        if (app.sys_save[31] != 0 && app.genCnt2 != 0)
          window_draw(app, 230 + i * 260, 56, 240, 54, color[i + 2], 0, 100);
        else
          window_draw(app, 230 + i * 260, 56, 240, 54, color[i], 0, 100);
        draw_ptn_sub(app, message1_id[i], 242 + i * 260, 62, 50, 50, 0);
        __setColor(app, font_color[i]);
        drawString_sub(app, com_str[i], 292 + i * 260, 78, 8);
      }
      // The save tab area is registered as a key region only in the listed phases, with genCnt
      // zero and outside the shop.
      if (((app.gamPha == 21 || app.gamPha == 13 || app.gamPha == 34) && app.sys_menu_pha == 21 || app.gamPha == 16) && app.genCnt == 0 && !isKakinShop(app))
        sys_key_req(24, 230, 56, 240, 54, 1, 2);
    }
    setFont(0, 20);
    window_draw(app, 72, 110, 816, 62, 32, 0, 100);
    window_draw(app, 72, 176, 816, 296, 32, 0, 100);
    window_draw(app, 170, 216, 620, 224, 2048, 0, 100);
    window_draw(app, 72, 478, 816, 48, 32, 0, 100);
    window_draw(app, 0, 530, 960, 110, 4, 2, 100);
    draw_ptn(app, 510, 252, 117);
    // During a page jump, the page indicator shows the target page rather than the cursor.
    if (app.menu_flick_jump_idx >= 0)
      page_window_draw(app, 480, 186, 28, 36, app.selEqu, app.menu_flick_jump_idx, 0, 960);
    else
      page_window_draw(app, 480, 186, 28, 36, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
    drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
    // While menu_pos_add_x is nonzero a flick is scrolling. Drawing switches to the zoom layer
    // transform with clipping disabled, and two slots are drawn: the current one and its
    // neighbour.
    if (app.menu_pos_add_x != 0) {
      req_flush(1);
      g2d_req_init(this.layer_zoom[this.cam_layer], (float) start_x, (float) (start_y - this.screen_ofy * 2), 960f, 640f, 480f, 320f);
      this.clip_enable_flg = false;
      range1 = 2;
    }
    drawLinePoly(188, 265, 774, 265, 0, 13812368, 0);
    drawLinePoly(188, 266, 774, 266, 0, 13812368, 0);
    // On pass 1, key_plus becomes -1 when the offset is positive, so the previous slot is drawn
    // one screen to the left. For example, with menu_csr 4 and offset 100, x is 270, and slot 3 is
    // drawn at 270 - 960 = -690. With a negative offset, slot 5 is drawn at x + 960.
    for (int idx = 0; idx < range1; ++idx) {
      int x = start_x + 72 + 98 + app.menu_pos_add_x;
      if (idx != 0 && app.menu_pos_add_x > 0)
        key_plus = -1;
      if (app.menu_flick_jump_idx >= 0 && idx > 0)
        csr = app.menu_flick_jump_idx;
      else
        csr += idx * key_plus;
      int draw_x = x + 960 * (idx * key_plus);
      int y = start_y + 176 + 40;
      save_item_draw(app, csr, draw_x, y, csr, 0);
    }
    // The first loop advanced csr, so it is reset before the second pass walks the same slots.
    csr = app.menu_csr;
    setClipPush();
    // The second pass uses mode 1 and is clipped to the inner panel rectangle.
    setClip(179, 216, 602, 224);
    for (int idx = 0; idx < range1; ++idx) {
      int x = start_x + 72 + 98 + app.menu_pos_add_x;
      if (idx != 0 && app.menu_pos_add_x > 0)
        key_plus = -1;
      if (app.menu_flick_jump_idx >= 0 && idx > 0)
        csr = app.menu_flick_jump_idx;
      else
        csr += idx * key_plus;
      int draw_x = x + 960 * (idx * key_plus);
      int y = start_y + 176 + 25;
      save_item_draw(app, csr, draw_x, y, csr, 1);
    }
    // This restores the default layer transform and clip flag after the scrolling draw.
    if (app.menu_pos_add_x != 0) {
      req_flush(1);
      g2d_req_init(this.layer_zoom[this.cam_layer]);
      this.clip_enable_flg = true;
    }
    setClipPop();
    if (app.genCnt2 == 0)
      menu_allow_draw(app, 145, 757, 298);
    // The darkened confirm dialog is drawn only in phase 22.
    if (app.sys_menu_pha != 22)
      return;
    // menu_sel is zero-based, so adding 1 shows slot 0 as data 1.
    str[0] = string.Format("データ．{0}をロードしますか？", (object) get_str_large_num(app, app.menu_sel + 1, 1));
    if (app.title_jump == 0)
      str[1] = "注意：現在のプレイ状況は失われます！";
    else
      str[1] = string.Empty;
    fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
    // (selAsk + 1) & 1 swaps the two values: selAsk 0 is passed as 1, and 1 as 0.
    sel_window_draw(app, 5, 220, str, this.menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 22, 1);
  }

  /// <summary>
  /// Leaving the slot list restores the bk_ selection state, closes the menu and reloads images 52
  /// to 54 from scr_hensu[409..411] where they differ from the cache. The cache is then set to -1
  /// so the next visit reloads every image. Leaving from phase 22 only returns to the list; other
  /// phases do nothing.
  /// </summary>
  private void menu_load_ret(GameLib app) {
    if (app.sys_menu_pha == 21) {
      app.selNum = app.bk_selNum;
      app.selVec = app.bk_selVec;
      app.selMax = app.bk_selMax;
      app.selXlen = app.bk_selXlen;
      app.selLoopMode = app.bk_selLoopMode;
      sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
      app.title_jump = 0;
      app.sub_cock_draw_cancel_flg = 0;
      app.selMnu = 7;
      kill_menu();
      if (app.menu_save_otomo_img_keep[0] != app.scr_hensu[409])
        Iimage_free(52);
      if (app.menu_save_otomo_img_keep[1] != app.scr_hensu[410])
        Iimage_free(53);
      if (app.menu_save_otomo_img_keep[2] != app.scr_hensu[411])
        Iimage_free(54);
      if (app.menu_save_otomo_img_keep[0] != app.scr_hensu[409])
        menu_mbup_img_set(app, app.scr_hensu[409], 0);
      if (app.menu_save_otomo_img_keep[1] != app.scr_hensu[410])
        menu_mbup_img_set(app, app.scr_hensu[410], 1);
      if (app.menu_save_otomo_img_keep[2] != app.scr_hensu[411])
        menu_mbup_img_set(app, app.scr_hensu[411], 2);
      app.menu_save_otomo_img_keep[0] = -1;
      app.menu_save_otomo_img_keep[1] = -1;
      app.menu_save_otomo_img_keep[2] = -1;
    } else {
      if (app.sys_menu_pha != 22)
        return;
      app.sys_menu_pha = 21;
    }
  }
  /// <summary>
  /// mode -1 and mode 0 show the current game, with -1 omitting the fifth box and its text. mode 1
  /// shows dashes and zeros. mode 2 and above show saved slot mode - 2.
  /// </summary>
  private void menu_time_gold_draw(GameLib app, int x, int y, int mode) {
    window_draw(app, x, y, 180, 30, 8, 2, 100);
    window_draw(app, x + 194, y, 140, 30, 8, 2, 100);
    window_draw(app, x + 346, y, 110, 30, 8, 2, 100);
    window_draw(app, x + 468, y, 110, 30, 8, 2, 100);
    if (mode != -1) {
      window_draw(app, x + 592, y, 110, 30, 8, 2, 100);
    }
    long gtime;
    int time_h;
    int time_m;
    if (mode == 1) {
      int none = -1;
      time_m = none;
      time_h = none;
      gtime = (long) none;
    } else if (mode >= 2) {
      time_h = (int) app.sav_tmp_dat[mode - 2][2];
      // Word 2 holds hours, and word 3 packs minutes in bits 8 to 15 and seconds in bits 0 to 7.
      // For example, word 3 = 0x0A1E gives 10 min 30 s.
      time_m = (int) (app.sav_tmp_dat[mode - 2][3] >> 8 & (long) byte.MaxValue);
      gtime = app.sav_tmp_dat[mode - 2][3] & (long) byte.MaxValue;
    } else {
      // Milliseconds are split into h:m:s. For example, 3,725,000 ms becomes 3725 s, which is 1 h,
      // then 125 s, which is 2 m and 5 s.
      gtime = now_get_game_time(app);
      gtime /= 1000L;
      time_h = (int) (gtime / 3600L);
      gtime %= 3600L;
      time_m = (int) (gtime / 60L);
      gtime %= 60L;
    }
    draw_ptn(app, 17, x + 5, y - 1);
    __setColor(app, 16777215);
    int sav = setFont(0, 22);
    // time_h is -1 only in mode 1, so these three checks draw dashes for every time field.
    if (time_h == -1) {
      for (int i = 0; i < 3; ++i)
        drawString_sub(app, "-", x + 153 - 99 - i * 11, y + 2, 8);
    } else
      draw_kazu_str_sub(app, (long) time_h, 1, x + 153 - 99, y + 4, 0, 8, 10);
    drawString_sub(app, "：", x + 153 - 88, y + 2, 8);
    if (time_h == -1) {
      for (int i = 0; i < 2; ++i)
        drawString_sub(app, "-", x + 153 - 55 - i * 11, y + 2, 8);
    } else
      draw_kazu_str_sub(app, (long) time_m, 2, x + 153 - 55, y + 4, 0, 8, 10);
    drawString_sub(app, "：", x + 153 - 44, y + 2, 8);
    if (time_h == -1) {
      for (int i = 0; i < 2; ++i)
        drawString_sub(app, "-", x + 153 - 11 - i * 11, y + 2, 8);
    } else
      draw_kazu_str_sub(app, gtime, 2, x + 153 - 11, y + 4, 0, 8, 10);
    draw_ptn(app, 292, x + 194 + 5, y - 1);
    // The low 16 bits of word 7 form the high half and those of word 6 the low half. For example,
    // 1 and 2 give 65538.
    if (mode == 1)
      draw_kazu_str_sub(app, 0L, 1, x + 194 + 122, y + 4, 0, 8, 10);
    else if (mode >= 2)
      draw_kazu_str_sub(app, (app.sav_tmp_dat[mode - 2][7] & (long) ushort.MaxValue) << 16 | app.sav_tmp_dat[mode - 2][6] & (long) ushort.MaxValue, 1, x + 194 + 122, y + 4, 0, 8, 10);
    else
      draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 469), 1, x + 194 + 122, y + 4, 0, 8, 10);
    draw_ptn(app, 293, x + 346 + 5, y - 1);
    // This value comes from kakin_dat_get in every mode, not from the slot.
    draw_kazu_str_sub(app, kakin_dat_get(app), 1, x + 346 + 92, y + 4, 0, 8, 10);
    draw_ptn(app, 332, x + 468 + 5, y - 1);
    if (mode == 1)
      draw_kazu_str_sub(app, 0L, 1, x + 468 + 94, y + 4, 0, 8, 10);
    else if (mode >= 2)
      draw_kazu_str_sub(app, (app.sav_tmp_dat[mode - 2][126] & (long) ushort.MaxValue) << 16 | app.sav_tmp_dat[mode - 2][125] & (long) ushort.MaxValue, 1, x + 468 + 94, y + 4, 0, 8, 10);
    else
      draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 416), 1, x + 468 + 94, y + 4, 0, 8, 10);
    if (mode == -1) {
      setFont(0, sav);
    } else {
      if (mode == 1)
        drawString_sub(app, "------", x + 592 + 54, y + 3, 9);
      else if (mode >= 2)
        drawString_sub(app, this.half_str_nannido[(int) app.sav_tmp_dat[mode - 2][121]], x + 592 + 54, y + 3, 9);
      else
        drawString_sub(app, this.half_str_nannido[(int) app.scr_flg[140]], x + 592 + 54, y + 3, 9);
      setFont(0, sav);
    }
  }

  private void initButtonEula(GameLib app) {
    // A wait of zero means the button is idle and drawn. keyButtonEula is the bit number that
    // ctrlButtonEula tests in joyOldOffTrg.
    this.eula_wait = 0;
    this.keyButtonEula = 27;
  }

  private bool isActiveButtonEula() {
    bool res = false;
    if (this.eula_wait > 0)
      res = true;
    return res;
  }

  /// <summary>
  /// This measures the caption with whatever font is current, plus 60. drawButtonEula uses size 18
  /// plus 40, so the two widths can differ.
  /// </summary>
  private int getWidthButtonEula() {
    return this.get_str_width(!japan ? this.e_eula_pp_str[0] : this.eula_pp_str[0]) + 40 + 20;
  }

  private void ctrlButtonEula(GameLib app) {
    // When the key is released, the view opens and an 8-frame wait starts. During the wait, joyTrg
    // is cleared each frame, so no other triggers register and the button is hidden.
    if (this.eula_wait == 0) {
      if ((app.joyOldOffTrg & 1L << this.keyButtonEula) == 0L)
        return;
      this.eula_wait = 8;
      GSYS.eulaView();
    } else {
      --this.eula_wait;
      app.joyTrg = 0L;
    }
  }

  private void drawButtonEula(GameLib app) {
    if (this.eula_wait != 0)
      return;
    string str = !japan ? this.e_eula_pp_str[0] : this.eula_pp_str[0];
    int sav = this.font_size;
    this.setFont(0, 18);
    int w = this.get_str_width(str) + 40;
    int h = this.font_size + 22;
    // The button is centred horizontally on the 960x640 screen, 4 pixels above the bottom edge.
    int x = (960 - (w + 0)) / 2 + 0;
    int y = 640 - (h + 4);
    int color = 128;
    int no = 0;
    int alpha = 100;
    this.__setColor(app, 4797220);
    int key_no = this.keyButtonEula;
    this.draw_win_cur_area(app, x, y, w, h, color, no, alpha, key_no);
    this.drawString_sub_key(app, str, x + w / 2, y + (h - this.font_size) / 2, 1, key_no);
    this.setFont(0, sav);
  }

  private void menu_option_init(GameLib app) {
    this.sel_ctrl_init(app, 0, 0, 21);
    app.selOptSta = 0;
    app.selOpt = 0;
    app.sftKeyChg = 3;
    app.sftKeyChg2 = 0;
    app.selGrp = 4;
    app.selSubMnu = 0;
    app.genCnt = 0;
    app.selEqu = 0;
    // The current BGM number is stored in bk_bgm before the option screen can change it.
    app.bk_bgm = (int) this.shared_data.bgm_no;
    for (int index = 0; index < 2; ++index) {
      app.opt_sound_chg_flg[index] = 0;
    }
    // Outside the title, the option handlers are pushed as a menu. From the title, only gamPha is
    // set to 19.
    if (app.title_jump == 0) {
      this.add_menu(new gameSystem.Delegate(this.menu_option_ctrl), new gameSystem.Delegate(this.menu_option_draw), new gameSystem.Delegate(this.menu_option_ret));
      app.sub_cock_draw_cancel_flg = 1;
    } else {
      app.sftKeyChg2 = 0;
      app.gamPha = 19;
    }
    this.menu_flick_init(app);
    this.page_window_touch_init(app);
    this.analytics_option_change_chk_start(app);
    // Resetting the wait makes the EULA button start out visible and ready.
    this.initButtonEula(app);
  }
}
