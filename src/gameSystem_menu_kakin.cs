public partial class gameSystem {
    /// <summary>
    /// Drawn by drawThanksDialog, which passes the dialog's current horizontal scale so that all
    /// three items grow and shrink together.
    /// </summary>
    private LayoutItem[] layoutItemThanksDialog = { new LayoutItem(480, 320, 100, 100, 100, 100), new LayoutItem(2048, -300, -60, 600, 120, 100, 0), new LayoutItem("ご購入ありがとうございました。", -200, -12, 24, 0xFFFFFF, 0, 0) };	// 購入のお礼 (中央)
    /// <summary>
    /// Pattern grids for image slots 57 and 58, which menu_kakin_init loads and menu_kakin_ret
    /// deletes when the shop closes.
    /// </summary>
    private short[] sys04_ptn = ptn_grid(3, 32, 32);
    private short[] sys05_ptn = ptn_grid(14, 32, 32);
    private short[] mon_zukan_narabi_tbl2 = { -2, 2, 3 };	// 図鑑の並び: -2 は生息地の見出し (seisoku_point_name[0]), 2 スライム, 3 コウモリ
    private short[] otomon_zukan_narabi_tbl = { -2, 0, 2 };	// 使い魔の図鑑の並び: -2 見出し (otomon_zukan_kasira_str[0]), 0 スラち, 2 スラすけ
    /// <summary>
    /// Only row 0 is read in this code, by menu_zukan_init.
    /// </summary>
    private float[,] zukan_cam_tbl = { { 0f, 1f, -10f, 0f, 0f, 0f, 30f }, { 0f, 10f, -10f, 45f, 0f, 0f, 30f } };	// 図鑑 (0)・農園 (1) のカメラ {位置 x,y,z, 角度 x,y,z, 画角}
    private string[] seisoku_point_name = { "草原" };	// 生息地 (見出し -2 から)
    /// <summary>
    /// Indexed directly by the type argument of drawPointIn, so type must be 0, 1 or 2.
    /// </summary>
    private string[] shopPointInMessageTable = { "魔精石を購入しますか？", "魔精石を購入しますか？", "魔精石の所持数を確認しますか？" };	// 0/1 購入 (広告あり/なし), 2 確認 (priritec_point_chk)
    /// <summary>
    /// Draws a confirmation box: an outer window, an inner window, a message, the shop character
    /// and two answer buttons. Positions in tbl are offsets from the outer window's corner (72,
    /// 176). The message uses entry 1, giving (380, 206), and the character uses entry 0, giving
    /// (615, 150).
    /// </summary>
    private void drawPointIn(GameLib app, int type) {
        int i;
        int x;
        int y;
        int ptn;
        int w;
        int h;
        int drwStrW;
        int g;
        int tmp_col;
        int rgb;
        string str;
        int bx;
        int by;
        int bw;
        int bh;
        int p;
        int n;
        Pos2Int[] tbl;
        // p selects the character offset and n selects the message offset in tbl.
        p = 0;
        n = 1;
        bx = 72;
        by = 176;
        bw = 816;
        bh = 296;
        RectInt bgrct = new RectInt(bx, by, bw, bh);
        bx = 88;
        by = 190;
        bw = 600;
        bh = 240;
        RectInt sttrct = new RectInt(bx, by, bw, bh);
        tbl = new Pos2Int[] {
        new Pos2Int(543, -26), 
        new Pos2Int(308, 30)};
        // The outer window is drawn first so that the inner window, the text and the buttons are
        // drawn over it.
        window_draw(app, bgrct.x, bgrct.y, bgrct.width, bgrct.height, 32, 0, 100);
        window_draw(app, sttrct.x, sttrct.y, sttrct.width, sttrct.height, 2048, 0, 100);
        x = tbl[n].x + bgrct.x;
        y = tbl[n].y + bgrct.y;
        rgb = get_put_flg(1, 0, 0, 0);
        ptn = 28;
        str = shopPointInMessageTable[type];
        _code_drawString(app, str, 0, 65535, x, y, rgb, 65535, ptn, 0);
        // The character is drawn after the message, so it is placed over the text wherever the two
        // overlap.
        x = tbl[p].x + bgrct.x;
        y = tbl[p].y + bgrct.y;
        drawShopChar(app, x, y, bgrct, 8, 1);
        ptn = 459;
        w = get_ptn_width(app, ptn);
        h = get_ptn_height(app, ptn);
        x = 194;
        y = 401;
        drwStrW = 188;
        tmp_col = g = 100;
        // Two buttons at x 194 and 382; the highlight colour applies only to the selected one and
        // only when sys_save[31] is set.
        for (i = 0; i < 2; i++) {
            rgb = 100;
            // With sys_save[31] clear, both buttons keep colour 100 and only the 0/1 selected
            // argument marks the chosen one.
            if (app.selAsk == i && app.sys_save[31] != 0) {
                rgb = icade_col_par_get();
            }
            str = ask_str[i];
            menu_button_draw(app, x, y, 0, 0, ((app.selAsk != i)? 0 : 1), rgb, 14 + i, 0, str, 0, 0xffffff);
            // Moves the second button 188 pixels to the right of the first one.
            x = x + drwStrW;
        }
    }
    /// <summary>
    /// Mode 0 tiles the three patterns in upptntbl left to right from (2, 2), advancing x by each
    /// pattern's own width. Any other mode instead draws one window 3 pixels outside the 960x640
    /// rectangle, at (-3, -3) with size 964x644.
    /// </summary>
    private void drawKakinShopBack(GameLib app, int mode) {
        int ad;
        int i_1;
        int x;
        int y;
        int ptn;
        int w;
        int h;
        int rgb;
        int[] upptntbl;
        RectInt btmct;
        upptntbl = new int[] {
        648, 
        647, 
        649};
        btmct = new RectInt(0, 0, 960, 640);
        x = btmct.x + 2;
        y = btmct.y + 2;
        w = 100;
        h = 100;
        rgb = 100;
        if (mode == 0) {
            for (i_1 = 0; i_1 < upptntbl.Length; i_1++) {
                ptn = upptntbl[i_1];
                ad = get_ptn_width(app, ptn);
                draw_ptn_sub2(app, ptn, x, y, w, w, 0, h, rgb, 0, 0, 0, 0, 0, 0);
                x = x + ad;
            }
        }
        else {
            window_draw(app, btmct.x - 3, btmct.y - 3, btmct.width + 4, btmct.height + 4, 4096, 11, 100);
        }
    }
    /// <summary>
    /// An empty code is what isDrawThanksDialog reads as "no dialog", so this also stops
    /// ctrlThanksDialog from doing anything.
    /// </summary>
    private void initThanksDialog(GameLib app) {
        this.codeThanksDialog = string.Empty;
        this.timerThanksDialog = 0f;
    }
    /// <summary>
    /// Registers an image control under the key "ThanksDialog" at scale 0, then queues growth to
    /// scale 100. The timer and phase 0 hand over to ctrlThanksDialog, which runs the hold and the
    /// close.
    /// </summary>
    private void requestThanksDialog(GameLib app) {
        Pos2Int posBase;
        Pos2Int sca0;
        Pos2Int sca1;
        int post;
        int rgb;
        int cod;
        posBase = new Pos2Int(480, 320);
        sca0 = new Pos2Int(0, 0);
        sca1 = new Pos2Int(100, 100);
        post = 0;
        rgb = 50;
        cod = 0;
        this.codeThanksDialog = "ThanksDialog";
        // The first request places the control at the screen centre with scale 0 and a duration of
        // 0, so the animation that follows grows from nothing.
        reqImgCtrl(this.codeThanksDialog, posBase, sca0, post, cod, 0f, "easeOutExpo");
        // Grows to full scale and 50 colour over 0.5 s.
        reqImgCtrl(this.codeThanksDialog, posBase, sca1, rgb, cod, 0.5f, "easeOutExpo");
        // The 1.25 s count covers the 0.5 s growth plus about 0.75 s of display at full size.
        setTimer(ref this.timerThanksDialog, 1.25f);
        this.phaThanksDialog = 0;
    }
    private void checkRequestThanksDialog(GameLib app) {
        // A new dialog is never requested while one is showing. isCheckKakinPoint is cleared
        // before the request, so the same purchase is not picked up again.
        if (!this.isDrawThanksDialog() && this.isBuyKakinPoint(app)) {
            this.isCheckKakinPoint = false;
            this.requestThanksDialog(app);
        }
    }
    private bool isDrawThanksDialog() {
        return !this.codeThanksDialog.Equals(string.Empty);
    }
    /// <summary>
    /// Runs every frame while a dialog exists. It counts the timer down and draws, then steps
    /// through the phases. Phase 0 starts a 0.5 s shrink once its timer ends. Phase 1 removes the
    /// control and clears the code once that shrink's timer ends. The whole dialog lasts about 1.75
    /// s.
    /// </summary>
    private void ctrlThanksDialog(GameLib app) {
        ImgCtrl ictrl;
        Pos2Int sca;
        int rgb;
        if (this.isDrawThanksDialog()) {
            countdownTimer(ref this.timerThanksDialog);
            ictrl = getClassImgCtrl(this.codeThanksDialog);
            if (ictrl != null) this.drawThanksDialog(app, ictrl);
            if (this.phaThanksDialog == 0 && isCompletedTimer(ref this.timerThanksDialog)) {
                sca = new Pos2Int(0, 0);
                rgb = 0;
                // Shrinks from the control's current position to scale 0 and colour 0 over 0.5 s.
                reqImgCtrl(this.codeThanksDialog, ictrl.pos, sca, rgb, ictrl.rgb, 0.5f, "easeOutExpo");
                setTimer(ref this.timerThanksDialog, 0.5f);
                this.phaThanksDialog = 1;
            }
            else if (this.phaThanksDialog == 1 && isCompletedTimer(ref this.timerThanksDialog)) {
                offImgCtrl(this.codeThanksDialog);
                this.codeThanksDialog = string.Empty;
                this.timerThanksDialog = 0f;
            }
        }
    }
    /// <summary>
    /// Fills the whole screen, shifted by the screen offset so that it starts at the screen's real
    /// corner, with the control's animated RGBA. It then draws the layout at the control's x scale.
    /// While the scale runs from 0 to 100, the panel grows from nothing to full size over the
    /// tinted screen.
    /// </summary>
    private void drawThanksDialog(GameLib app, ImgCtrl ictrl) {
        int x;
        int y;
        int w;
        int h;
        int rgb;
        int vec;
        if (ictrl != null) {
            x = -this.screen_ofx;
            y = -this.screen_ofy;
            w = this.screen_width;
            h = this.screen_height;
            rgb = ictrl.GetRGBA();
            vec = 0;
            fillRectRGB(x, y, w, h, rgb, vec, 1);
            drawLayoutItem(app, this.layoutItemThanksDialog, true, ictrl.sca.x, 100, 100, 0xffffff, 0, 0, false, false);
        }
    }
    /// <summary>
    /// selSys is saved into selOptSta before being reset, so that menu_kakin_ret can restore the
    /// caller's selection on exit. add_menu registers the control, draw and return handlers that
    /// drive the shop from here on.
    /// </summary>
    private void menu_kakin_init(GameLib app) {
        app.selOptSta = app.selSys;
        app.selGrp = 0;
        app.selSys = 0;
        app.selOdr = 0;
        app.selCurSubPos = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.sftKeyChg = 4;
        app.sftKeyChg2 = 0;
        app.player_max = (sbyte)this.player_num_get(app);
        this.kakin_sel_ctrl_init(app, 0);
        app.kakin_shop_flg = 1;
        app.gatya_event_flg = 0;
        // The same bit is set again every frame in menu_kakin_draw, so it stays on for as long as
        // the shop is open.
        app.cptDrw |= 0x4000000;
        this.menu_bk_efe_stop(app);
        app.kakin_img_read = true;
        // Loads the two pattern grids into image slots 57 and 58. Both are deleted in
        // menu_kakin_ret.
        image_ptn_set_name_png(app, "set", 57, this.sys04_ptn, 629, 20, 120);
        image_ptn_set_name_png(app, "set", 58, this.sys05_ptn, 632, 21, 120);
        this.add_menu(new Delegate(this.menu_kakin_ctrl), new Delegate(this.menu_kakin_draw), new Delegate(this.menu_kakin_ret));
        app.selEqu = 0;
        app.sub_cock_draw_cancel_flg = 1;
    }
    private void menu_kakin_ctrl(GameLib app) {
        this.kakin_chk_ctrl(app);
    }
    private void menu_kakin_draw(GameLib app) {
        app.cptDrw |= 0x4000000;
        // Switches the soft-key mode from the 4 set at init to 3. This happens only while the shop
        // is open, scut_kakin_flg is set and the first entry is selected.
        if (app.kakin_shop_flg == 1 && app.scut_kakin_flg != 0 && app.selSys == 0) app.sftKeyChg = 3;
    }
    /// <summary>
    /// Teardown runs only when kakin_chk_ctrl has moved kakin_shop_flg to 99. Any other value
    /// leaves the shop menu in place. The images are released before kill_menu and exitKakinShop.
    /// </summary>
    private void menu_kakin_ret(GameLib app) {
        this.kakin_chk_ctrl(app);
        this.menu_ret_snd_cancel_flg = 1;
        if (app.kakin_shop_flg == 99) {
            app.selOpt = 1;
            app.kakin_shop_flg = 0;
            app.selSys = app.selOptSta;
            this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            app.sub_cock_draw_cancel_flg = 0;
            image_delete(app, 57);
            image_delete(app, 58);
            kill_menu();
            this.exitKakinShop(app);
        }
    }
    private void bcombo_data_init(GameLib app) {
    }
    private void bcom_name_set(GameLib app, int chr_no, int bcom_idx) {
    }
    private int bcom_set_max_get(GameLib app, int chr) {
        int ret = 0;
        return ret;
    }
    private int bcom_parts_set_max_get(GameLib app, int chr, int combo_no) {
        int ret = 0;
        return ret;
    }
    private void bcname_data_get(GameLib app, int chr_no, int bcon_idx) {
    }
    private void bskill_data_chk(GameLib app) {
    }
    private int combo_cost_get(GameLib app, int chr, int combo_sel) {
        int ret = 0;
        return ret;
    }
    private void combo_setumei_draw(GameLib app, int chr, int combo_sel, int x, int y) {
    }
    private int combo_skill_use_chk(GameLib app, int chr, int skl_no) {
        int ret = 0;
        return ret;
    }
    /// <summary>
    /// Rebuilds have_item_list from scratch with the indices of skills 0 to 71 that character
    /// mag_chr owns and that pass the filters below. Ownership is bit i + 1 of a 15-value bit field
    /// in scr_hensu, starting at 763 + mag_chr * 15.
    /// </summary>
    private void magic_list_set(GameLib app, int mag_chr, int zoku, int mode) {
        int i;
        app.have_item_list_max = 0;
        for (i = 0; i < 72; i++) {
            if (this.sint_bit_get(app, app.scr_hensu, 763 + mag_chr * 15, 15, i + 1) != 0) {
                // Column 3 at or above 12 is hidden unless mode is non-zero.
                if (this.skill_data_tbl[i][3] < 12 || mode != 0) {
                    // Bit (zoku - 1) of column 2 must be set for indices below 48, so
                    // zoku is 1-based: zoku 2 tests mask 2. Indices from 48 up skip
                    // this test and are listed only when zoku is 3.
                    if ((this.skill_data_tbl[i][2] & (1 << zoku - 1)) != 0 && i < 48 || (zoku == 3 && i >= 48)) {
                        // Unless i is at least 48 or mode is 1, one of the character's
                        // three slots (1025..1027 + mag_chr * 4) must equal zoku and its paired
                        // value (1001, 1009 or 1017 + mag_chr) must reach column 7.
                        if (i >= 48 || mode == 1 || (zoku == app.scr_hensu[1025 + mag_chr * 4] && app.scr_hensu[1001 + mag_chr] >= this.skill_data_tbl[i][7] || zoku == app.scr_hensu[1026 + mag_chr * 4] && app.scr_hensu[1009 + mag_chr] >= this.skill_data_tbl[i][7] || zoku == app.scr_hensu[1027 + mag_chr * 4] && app.scr_hensu[1017 + mag_chr] >= this.skill_data_tbl[i][7])) app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds the encyclopedia rows from the active order table. Every table entry takes exactly
    /// one row. A registered entry stores its number and name, a heading (negative value) stores
    /// itself, and anything else stays at -1. For {-2, 2, 3}, the heading is always listed, and
    /// entries 2 and 3 show only if flag bits 4 and 6 from 1441 are set. The row count is therefore
    /// always 3.
    /// </summary>
    private void zukan_data_touroku(GameLib app) {
        int i;
        int rgs;
        int mon_num;
        app.have_item_list_max = 0;
        if (app.otomon_zukan_flg) {
            rgs = this.otomon_zukan_narabi_tbl.Length;
            // When this condition holds, an extra 9999 row is placed before all table rows.
            if (app.selMnu == 8 && app.scr_hensu[3696 + app.selCurPos] > 0 && !app.otomon_haken_flg) app.have_item_list[app.have_item_list_max++] = 9999;
        }
        else {
            rgs = this.mon_zukan_narabi_tbl2.Length;
        }
        mon_num = this.seisoku_point_name.Length;
        app.zukan_page_ofs = 0;
        for (i = 0; i < rgs; i++) {
            // These defaults mean an unregistered entry still occupies its row, as a blank at -1
            // with price flag 0.
            app.have_item_list[app.have_item_list_max] = -1;
            app.shop_price_list[app.have_item_list_max] = 0;
            if (app.otomon_zukan_flg) {
                if (this.otomon_zukan_narabi_tbl[i] >= 0) {
                    if (app.scr_hensu[3751 + this.otomon_zukan_narabi_tbl[i]] != 0) {
                        app.have_item_list[app.have_item_list_max] = this.otomon_zukan_narabi_tbl[i];
                        app.menu_one_page_data[app.have_item_list_max] = this.get_pname_chg(app, this.otomon_name[this.otomon_zukan_narabi_tbl[i]]);
                        // Bit index * 2 + 1 clear sets the row's shop_price_list entry to 1. The
                        // same pairing is used for monsters: bit * 2 marks registration and bit *
                        // 2 + 1 sets this marker.
                        if (this.byte_bit_get(app, app.scr_flg, 1531, 10, this.otomon_zukan_narabi_tbl[i] * 2 + 1) == 0) {
                            app.shop_price_list[app.have_item_list_max] = 1;
                        }
                    }
                }
                else {
                    app.have_item_list[app.have_item_list_max] = this.otomon_zukan_narabi_tbl[i];
                }
            }
            else {
                // A -29 entry ends the list early when get_have_item_num(app, 334, 0) returns 0,
                // and sets zukan_page_ofs to 1. Entries after it get no row.
                if ((this.mon_zukan_narabi_tbl2[i] == -29) && (this.get_have_item_num(app, 334, 0) == 0)) {
                    app.zukan_page_ofs = 1;
                    break;
                }

                if ((this.mon_zukan_narabi_tbl2[i] < -1) || this.byte_bit_get(app, app.scr_flg, 1441, 90, this.mon_zukan_narabi_tbl2[i] * 2) != 0) {
                    app.have_item_list[app.have_item_list_max] = this.mon_zukan_narabi_tbl2[i];
                    if (this.mon_zukan_narabi_tbl2[i] > -1) {
                        app.menu_one_page_data[app.have_item_list_max] = this.get_pname_chg(app, monster_name_tbl[this.mon_zukan_narabi_tbl2[i]]);
                        if (this.byte_bit_get(app, app.scr_flg, 1441, 90, this.mon_zukan_narabi_tbl2[i] * 2 + 1) == 0) {
                            app.shop_price_list[app.have_item_list_max] = 1;
                        }
                    }
                }
            }
            // The count grows even for -1 rows, so that the list positions stay aligned with the
            // order table.
            app.have_item_list_max = (short)(app.have_item_list_max + 1);
        }
        if (app.otomon_zukan_flg) {
            // The only difference between the two branches is the argument 6 for the familiar list
            // and 8 for the monster list. Both pass the final row count and the current start
            // index.
            this.drag_button_init(0, 1, 373, 61, app.have_item_list_max, 6, 1, app.itemIdxSta);
        }
        else {
            this.drag_button_init(0, 1, 373, 61, app.have_item_list_max, 8, 1, app.itemIdxSta);
        }
    }
    /// <summary>
    /// Resets the selection state, builds the rows through zukan_data_touroku and sets the camera
    /// from row 0 of zukan_cam_tbl before registering the handlers.
    /// </summary>
    private void menu_zukan_init(GameLib app) {
        int n;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.genCnt = 0;
        app.selAsk = 0;
        app.selGrp = 0;
        app.selUse = 0;
        app.selOdr = 0;
        app.zukan_draw_chg_time = 0;
        app.zukan_narabi_mode = (byte)app.scr_hensu[3480];
        // Seeds a value from 0 to 9 from the clock's seconds, minus one with wrap-around. For
        // example, second 40 gives 0 - 1 = -1, which becomes 9, and second 37 gives 6.
        app.genCnt2 = System.DateTime.Now.Second % 10 - 1;
        if (app.genCnt2 < 0) app.genCnt2 += 10;
        app.genFlg2 = 0;
        n = 0;
        // Clears all four group slots to -1.
        for (; n < 4; n++) app.now_monster_group_tbl[n] = -1;
        // Starts on group 2 only for the familiar encyclopedia with sys_save[31] set, and when
        // neither otomon_haken_flg nor otomon_otachidai_flg is set.
        if (app.otomon_zukan_flg && app.sys_save[31] != 0 && !app.otomon_haken_flg && !app.otomon_otachidai_flg) app.selGrp = 2;
        if (app.otomon_otachidai_flg || app.otomon_haken_flg) app.selOptSta = 1;
        this.zukan_data_touroku(app);
        app.sub_cock_draw_cancel_flg = 1;
        n = 0;
        // Euler angles are in degrees, as UnityEngine.Quaternion.Euler takes them. The seventh
        // column becomes the field of view.
        this._cam = new UnityEngine.Vector3(this.zukan_cam_tbl[n, 0], this.zukan_cam_tbl[n, 1], this.zukan_cam_tbl[n, 2]);
        this._rot = UnityEngine.Quaternion.Euler(this.zukan_cam_tbl[n, 3], this.zukan_cam_tbl[n, 4], this.zukan_cam_tbl[n, 5]);
        this.field_of_view = this.zukan_cam_tbl[n, 6];
        this.add_menu(new Delegate(this.menu_zukan_ctrl), new Delegate(this.menu_zukan_draw), new Delegate(this.menu_zukan_ret));
    }
}
