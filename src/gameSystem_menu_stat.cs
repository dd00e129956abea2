/*
 * Runs a party status screen and a skill sub-screen that opens on top of it. menu_stat_ctrl reads
 * input each frame. It changes the shown party slot (show_chr) and moves focus between the
 * character tabs and the button row (selOptSta). When the button is chosen it calls
 * menu_stat_skill_init, which saves cursor state, builds a skill list and hands
 * menu_stat_skill_ctrl, menu_stat_skill_draw and menu_stat_skill_ret to add_menu. menu_stat_draw
 * renders the panel, portrait, tabs and stats from scr_hensu entries offset by the character id.
 * menu_stat_ret and menu_stat_skill_ret restore the app fields these methods share and then call
 * kill_menu.
 */
using System;

public partial class gameSystem
{
    // はじめの仲間 [キャラ] = { レベル (0 から), 職業 (0-2), 1026+i*4, 1027+i*4, 装備 4 つ (-1 無し), 覚えている技 9 つ (-1 無し) }
    // 行 0-3 が新しいゲーム, 8-11 は装備のやり直し (S_SOUBI) が読む
    private short[][] ini_ply_data = {
		new short[]{ 0, 0, 0, 0, -1, -1, -1, -1, 0, 1, -1, -1, -1, -1, -1, -1, -1 },	// 主人公: 列 8.. 覚えているスキル (0 ファイア, 1 ヒール)
		new short[]{ 0, 1, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 2, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 1, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 2, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 1, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 2, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		new short[]{ 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
	};
    /// <summary>
    /// Base pattern numbers for the portrait, indexed by the character id d in menu_stat_draw,
    /// which measures pattern u + 53. With ten entries, d must be 0 to 9. Entry 8 (1309) is also
    /// forced as an override for character 1.
    /// </summary>
    private short[] stat_bup_start_tbl = { 881, 935, 989, 1043, 1097, 1150, 1203, 1256, 1309, 1363 };
    /// <summary>
    /// Job icon patterns, indexed by column 1 of ini_ply_data. With three entries, every job value
    /// in that column must be 0, 1 or 2. The d == 3 branch of menu_stat_draw draws all three.
    /// </summary>
    private int[] job_icon_tbl = { 54, 59, 60 };
    /// <summary>
    /// Row labels for the personal block. The draw loop shows only the first four. Index 4 replaces
    /// the fourth label, with no value beside it, only under the character-1 condition that also
    /// swaps the portrait.
    /// </summary>
    private string[] personal_data_idx = { "年齢", "出身", "好きなもの", "苦手なもの", "ひみつ" };
    /// <summary>
    /// Personal values indexed [character id, row]. menu_stat_draw reads personal_data[d, a] for a
    /// 0 to 3, so the four columns match that loop, and d must be below 6 whenever the value is
    /// drawn. Each string is passed through get_pname_chg before drawing.
    /// </summary>
    private string[,] personal_data = { {"？？？", "？？？", "？？？", "？？？"}, {"？？？", "？？？", "？？？", "？？？"}, {"？？？", "？？？", "？？？", "？？？"}, {"？？？", "？？？", "？？？", "？？？"}, {"？？？", "？？？", "？？？", "？？？"}, {"？？？", "？？？", "？？？", "？？？"} };
    /// <summary>
    /// Read only in the d == 3 branch of menu_stat_draw, at index maou_lv_dankai_get(app). It must
    /// hold an entry for every value that call returns before that character is shown.
    /// </summary>
    private string[] maou_lv_msg;
    
    /// <summary>
    /// Per-frame input for the status screen. While selOptSta is 0, the tabs have focus; otherwise
    /// the button row has it. Touch releases are checked first and set c: c = 1 means the button
    /// was tapped, c = 2 means a different tab was tapped. This lets the key branches below act on
    /// a touch in the same frame.
    /// </summary>
    private void menu_stat_ctrl(gameSystem.GameLib app)
    {
        int a;
        int b;
        int c = 0;
        int d = 0;

        // When scr_hensu[466] equals 1, the whole body is skipped, so the screen takes no input
        // that frame.
        if (app.scr_hensu[466] != 1)
        {
            // A snapshot taken before any change. Comparing against it later catches changes from
            // both touch and keys, so the portrait reload runs once.
            int show_chr_pre = app.show_chr;

            // Touch releases are read only while none of the joyCnt bits in 1225 are held.
            if ((app.joyCnt & 1225L) == 0)
            {
                if ((app.joyOldOffTrg & 29360128) != 0)
                {
                    // The offset of 8 turns the touched key index into a button slot. c = 1 then
                    // makes the select branch below open the skill screen in this same frame.
                    a = get_sc_key_idx(app.joyOldOffTrg & 29360128L) - 8;
                    app.selSys = (sbyte)a;
                    sel_ctrl_init(app, 0, app.selSys, 1);
                    c = 1;
                    app.selOptSta = 1;
                }
                else if ((app.joyOldOffTrg & 4063232) != 0)
                {
                    // The offset of 3 turns the touched key index into a party slot. This matches
                    // the tab keys, which are registered as KEY_DIR_3 + a in menu_stat_draw.
                    a = get_sc_key_idx(app.joyOldOffTrg & 4063232L) - 3;

                    // Tapping the tab that is already shown changes nothing. A different tab sets
                    // c = 2, so the tab branch runs even though selOptSta becomes 1 on the next
                    // line.
                    if ((sbyte)a != app.show_chr)
                    {
                        app.show_chr = (sbyte)a;
                        c = 2;
                    }
                    app.selOptSta = 1;
                }
            }

            if (app.selOptSta == 0 || c == 2)
            {
                if ((app.joyTrg & 128) != 0)
                {
                    app.show_chr--;
                    if (app.show_chr < 0)
                    {
                        // Stepping back from slot 0 wraps to the last slot. With player_max 3,
                        // show_chr goes from -1 to 2.
                        app.show_chr = (sbyte)(app.show_chr + app.player_max);
                    }
                }
                else if ((app.joyTrg & 64) != 0)
                {
                    app.show_chr++;
                    if (app.show_chr >= app.player_max)
                    {
                        app.show_chr = 0;
                    }
                }
                else if ((app.joyTrg & 1) != 0
                    || (app.joyTrg & 8) != 0)
                {
                    // Bit 1 or bit 8 moves focus from the tabs to the button row, with slot 0
                    // preselected.
                    snd_req_sub(app, 23, 1);
                    app.selOptSta = 1;
                    app.selSys = 0;
                    sel_ctrl_init(app, 0, app.selSys, 1);
                }

                // Runs for a change made by either touch or keys. It plays a sound, resets selOpt,
                // loads the new character's portrait and resets the flick and page-touch state.
                if ((sbyte)show_chr_pre != app.show_chr)
                {
                    snd_req_sub(app, 23, 1);
                    // scr_hensu[430 + slot] turns a party slot into the character id that every
                    // table on this screen is indexed by.
                    b = app.scr_hensu[430 + app.show_chr];
                    app.selOpt = 0;

                    menu_stat_img_set(app, b);

                    menu_flick_init(app);
                    page_window_touch_init(app);
                }
            }
            else if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0
                || c == 1)
            {
                snd_req_sub(app, 24, 1);
                menu_stat_skill_init(app);
                d = 1;
            }
            else
            {
                a = app.selSys;
                // The button row is moved by sel_ctrl while it has focus.
                app.selSys = (sbyte)(sel_ctrl(app));

                // Bit 1 or bit 8 hands focus back to the character tabs.
                if (((app.joyTrg & 1) != 0) || ((app.joyTrg & 8) != 0))
                {
                    snd_req_sub(app, 23, 1);
                    app.selOptSta = 0;
                }
            }
        }
    }

    /// <summary>
    /// Draws the status screen each frame for the character id d of the shown slot. The stat block
    /// uses offsets h and i. Because m is 1, the loop runs once with l = 0, which gives h = -496
    /// and i = 0. For example, the name at h + 710 lands at x 214.
    /// </summary>
    private void menu_stat_draw(gameSystem.GameLib app)
    {
        int a, b, c, d, e, f, g, h, i, l;
        int m = 1;
        int n;
        int o = 1;
        int p = 100;
        int r = 0;
        int t = 0;
        int u;

        int[,] v = { { 635, 723, 1097 }, { 651, 731, 1105 }, { 659, 747, 1121 }, { 667, 739, 1113 } };
        string[] w = { "STR", "VIT", "INT", "SPD" };

        d = app.scr_hensu[430 + app.show_chr];
        u = stat_bup_start_tbl[d];
        // When character 1 is shown, scr_hensu[2] is at least 85 and scr_hensu[460] is neither 1
        // nor 31, the portrait base switches to 1309. The same test further down replaces the
        // fourth personal row.
        if ((d == 1
                && app.scr_hensu[2] >= 85
                && app.scr_hensu[460] != 1
                && app.scr_hensu[460] != 31))
        {
            u = 1309;
        }

        a = 2;

        // alpha_mode 3 applies only to the gradient. It is reset to 0 right after, so later
        // drawing is unaffected.
        shared_data.alpha_mode = 3;
        fillRectGradationRGB(
            13,
            14,
            700,
            612,
            0,
            0,
            80,
            0,
            0
        );
        shared_data.alpha_mode = 0;

        DateTime date = System.DateTime.Now;

        // genFlg cycles 0 to 3 and is passed to menu_bup_draw. It advances when the current second
        // mod 10 equals genCnt, and genCnt is then set one lower. At second 27 with genCnt 7,
        // genFlg advances and genCnt becomes 6, so the next step comes at second 36, nine seconds
        // later.
        if ((date.Second % 10) == app.genCnt)
        {
            app.genFlg++;

            if (app.genFlg > 3)
            {
                app.genFlg = 0;
            }

            app.genCnt = ((System.DateTime.Now.Second % 10) - 1);
            if (app.genCnt < 0)
            {
                // A value of -1 wraps to 9, so after a step at a second ending in 0, the next one
                // comes at a second ending in 9.
                app.genCnt = (app.genCnt + 10);
            }
        }

        // While this flag is nonzero, "Now Loading..." is shown and menu_stat_img_load is called
        // in place of the portrait.
        if (menu_stat_img_set_flg != 0)
        {
            __setColor(app, 16777215);
            setHutiColor(app, 0);

            drawString_sub(app, "Now Loading...", 720, 302, 9);
            menu_stat_img_load(app);
        }
        else
        {
            a = 0;

            // The position subtracts the width and height of pattern u + 53 from 946 and 626. A
            // larger portrait therefore starts further up and to the left.
            menu_bup_draw(
                app,
                (946 - get_ptn_width(app, u + 53)),
                (626 - get_ptn_height(app, u + 53)),
                d,
                app.genFlg,
                a,
                100
            );
        }

        a = 0;
        b = 100;
        c = 0;

        // The button is highlighted only when slot 0 is selected, the button row has focus and
        // sys_save[31] is nonzero. The highlight colour comes from icade_col_par_get.
        if (a == app.selSys
            && app.selOptSta != 0
            && app.sys_save[31] != 0)
        {
            b = icade_col_par_get();
            c = 1;
        }

        p = menu_button_draw(
            app,
            158,
            494,
            0,
            0,
            c,
            b,
            (KEY_DIR_8 + a),
            0,
            "スキル",
            0,
            16777215
        );
        // The value returned by menu_button_draw is scaled to 60 percent before it sizes the icon
        // on both axes. For example, 100 becomes 60.
        p = 60 * p / 100;

        draw_ptn_sub2(
            app,
            65,
            (163 + app.zoom_ofs[0]),
            (497 + app.zoom_ofs[1]),
            p,
            p,
            0,
            100,
            b,
            0,
            0,
            0,
            0,
            0,
            0
        );

        a = 0;
        while (a < app.player_max)
        {
            // Tabs are 110 pixels apart. The first one moves left by 55 for each extra
            // party member, so with a single member it sits at x 183.
            c = (183 - ((app.player_max - 1) * 55) + (a * 110));
            // A tab gets highlight value 2 only when it is the shown character, the tabs have
            // focus and sys_save[31] is nonzero. The frame drawn below marks the shown tab
            // regardless of focus.
            b = 0;

            if (a == app.show_chr
                && app.selOptSta == 0
                && app.sys_save[31] != 0)
            {
                b = 2;
            }

            draw_ptn_sub(app, 183, c, 556, 80, 80, 0);
            menu_bup_draw_sub(app, (c + 5), 562, app.scr_hensu[430 + a], 10, 0, b, 0, -1, 0, 0, 0, 0);
            // Registers the tab's touch area as KEY_DIR_3 + a, 104 by 75 pixels. menu_stat_ctrl
            // reads these keys back through its tab mask.
            sys_key_req((KEY_DIR_3 + a), c, 556, 104, 75, 1, 2);

            if (a == app.show_chr)
            {
                window_draw(app, (c - 3), 553, 110, 70, 262144, 11, 100);
            }

            a++;
        }

        f = 0;
        g = 0;
        n = app.selGrp;

        for (l = 0; l < m; l++)
        {
            h = f;
            if (app.menu_flick_jump_idx >= 0 && l > 0)
            {
                n = app.menu_flick_jump_idx;
            }
            else
            {
                n = n + (l * o);
            }
            h = (h + (960 * (l * o)) - 496);
            i = g;

            setFont(0, 22);
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            drawString_sub(app, get_chr_name(app, d), (h + 710), (i + 34), 9);

            // Character 3 has no level or NEXT line. It shows all three job icons with dash
            // strings, plus a line from maou_lv_msg.
            if (d != 3)
            {
                // The job comes from column 1 of ini_ply_data, so d must also be a row of that
                // table.
                a = ini_ply_data[d][1];
                draw_ptn_sub(app, job_icon_tbl[a], (h + 664), (i + gameSystem.USER_KEY_BUTTON_MAX), 50, 50, 0);
                // Both numbers here are drawn as the stored value plus 1. A stored 0 appears as 1.
                draw_kazu_str_sub(app, app.scr_hensu[zoku_lv_idx[a] + d] + 1, 1, (h + 712), (i + 70), 0, 8, 11);
                drawString_sub(app, "LV",  (h + 564), (i + 70), 8);
                drawString_sub(app, "NEXT",  (h + 564), (i + 114), 8);
                draw_kazu_str_sub(app, app.scr_hensu[899 + d] + 1, 1, (h + 564 + 55), (i + 70), 0, 8, 11);

                // The NEXT number is shown only while scr_hensu[899 + d] is below 998. A stored
                // 997 shows level 998 with a NEXT value; a stored 998 shows level 999 and a dash
                // string.
                if (app.scr_hensu[899 + d] < 998)
                {
                    // Each character has two scr_hensu slots starting at 907, read by sint_get.
                    // Character 2 reads from 911.
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 907 + (d * 2)), 1, (h + 686), (i + 114), 0, 8, 11);
                }
                else
                {
                    minus_draw_str(app, (h + 686), (i + 114), 7, 0, 8, 11);
                }
            }
            else
            {
                a = 0;
                while (a < 3)
                {
                    draw_ptn_sub(app, job_icon_tbl[a], (h + 664 + (a * 68)), (i + gameSystem.USER_KEY_BUTTON_MAX), 50, 50, 0);
                    minus_draw_str(app, (h + 712 + (a * 68)), (i + 70), 2, 0, 8, 11);
                    a++;
                }
                drawString_sub(app, "本気度", (h + 564 + 49), (i + 70), 9);
                drawString_sub(app, maou_lv_msg[maou_lv_dankai_get(app)], (h + 564 + 49), (i + 70 + 25), 9);
            }

            drawString_sub(app, "HP", (h + 564 + 164), (i + 114), 8);
            b = chr_para_get(app, d, 8);
            draw_kazu_str_sub(app, chr_para_get(app, d, 6), 1, (h + 686 + 164), (i + 114), 0, 8, 11);
            a = 0;
            while (a < 4)
            {
                drawString_sub(app, w[a], (h + 564 + (a % 2) * 164), (i + 114 + 28 + (a / 2) * 28), 8);
                // Each stat adds three scr_hensu entries from row a of v, each offset by d. For d
                // = 2, STR sums 637, 725 and 1099. The sum is capped at 9999. a % 2 picks the
                // column and a / 2 the row, so SPD sits at column 164, row 170.
                b = app.scr_hensu[v[a, 0] + d] + app.scr_hensu[v[a, 1] + d] + app.scr_hensu[v[a, 2] + d];
                if (b > 9999)
                {
                    b = 9999;
                }
                draw_kazu_str_sub(app, b, 1, (h + 686 + (a % 2) * 164), (i + 114 + 28 + (a / 2) * 28), 0, 8, 11);
                a++;
            }
            drawString_sub(app, "ATK", (h + 564), (i + 114 + 84), 8);
            e = get_equ_wep_atk(app, d, 0);
            draw_kazu_str_sub(app, e, 1, (h + 686), (i + 114 + 84), 0, 8, 11);
            drawString_sub(app, "DEF", (h + 564 + 164), (i + 114 + 84), 8);
            // DEF adds the same three entries as VIT (row 1 of v) without the 9999 cap. Only when
            // scr_hensu[683 + d] is at least 180 does it add amr_def_tbl at that value minus 180:
            // a value of 183 reads entry 3.
            e = (app.scr_hensu[651 + d] + app.scr_hensu[731 + d] + app.scr_hensu[1105 + d]);
            if (app.scr_hensu[683 + d] >= 180)
            {
                e = (e + amr_def_tbl[(app.scr_hensu[683 + d] - 180)]);
            }
            draw_kazu_str_sub(app, e, 1, (h + 686 + 164), (i + 114 + 84), 0, 8, 11);
            a = 0;
            while (a < 4)
            {
                // Under the same character-1 condition as the portrait override, the fourth row
                // shows only the label at index 4 and no value. The rows are 44 pixels apart,
                // starting at i + 254.
                if (a == 3
                    && d == 1
                    && app.scr_hensu[2] >= 85
                    && app.scr_hensu[460] != 1
                    && app.scr_hensu[460] != 31)
                {
                    drawString_sub(app, personal_data_idx[a + 1], (h + 564), (i + 254 + (a * 44)), 8);
                }
                else
                {
                    drawString_sub(app, personal_data_idx[a], (h + 564), (i + 254 + (a * 44)), 8);
                    drawString_sub(app, get_pname_chg(app, personal_data[d, a]), (h + 630), (i + 254 + (a * 44)), 8);
                }

                a++;
            }
            drawString_sub(app, "熟練度", (h + 564), (i + 254 + 176), 8);
            draw_ptn(app, 212, (h + 654), (i + 422));
            draw_ptn(app, 213, (h + 654 + 178), (i + 422));
            // The proficiency gauge draws scr_hensu[19 + d] against a maximum of 100. The label
            // suffix is picked by thresholds 90 and 60, so 75 shows Lv.2 and 59 shows Lv.1.
            stat_gage_draw(app, app.scr_hensu[19 + d], 100, (h + 654 + 40), (i + 422 + 8), 4);
            if (app.scr_hensu[19 + d] >= 90)
            {
                drawString_sub(app, (app.scr_hensu[19 + d]) + "(能力Lv.3)", (h + 694 + 68), (i + 430 + 25), 9);
            }
            else if (app.scr_hensu[19 + d] >= 60)
            {
                drawString_sub(app, (app.scr_hensu[19 + d]) + "(能力Lv.2)", (h + 694 + 68), (i + 430 + 25), 9);
            }
            else
            {
                drawString_sub(app, (app.scr_hensu[19 + d]) + "(能力Lv.1)", (h + 694 + 68), (i + 430 + 25), 9);
            }
        }
        // Restores the font size changed to 22 inside the loop.
        setFont(0, 20);
    }
    
    /// <summary>
    /// Leaves the status screen. It sets selMnu back to 5, reinitialises the parent selector and
    /// deletes image slot 4. It zeroes genFlg and genCnt, so the next visit starts the portrait
    /// cycle at 0, with its first step at a second ending in 0. It then calls kill_menu.
    /// </summary>
    private void menu_stat_ret(gameSystem.GameLib app)
    {
        app.sftKeyChg2 = 0;
        app.selOpt = 0;
        app.show_chr_sel = 0;
        app.selMnu = 5;
        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
        image_delete(app, 4);
        app.sub_cock_draw_cancel_flg = 0;
        app.genFlg = 0;
        app.genCnt = 0;
        kill_menu();
    }
    
    /// <summary>
    /// Sets up the skill screen in one of two modes. One is the otomon mode: selMnu 20 or any of
    /// the three otomon flags. The other is the character mode. selEqu keeps selGrp and selOpt
    /// keeps the status slot, so menu_stat_skill_ret can restore the group and tell whether the
    /// character changed.
    /// </summary>
    private void menu_stat_skill_init(gameSystem.GameLib app)
    {
        int a;

        // In otomon mode the list and cursor are kept, because itemIdxKeep is later used to index
        // have_item_list. The character mode empties the list instead.
        if (app.selMnu == 20 || app.otomon_zukan_flg || app.otomon_haken_flg || app.otomon_otachidai_flg)
        {
            app.itemIdxKeep = app.itemIdx;
            app.itemIdxStaKeep = app.itemIdxSta;
        }
        else
        {
            app.have_item_list_max = 0;
        }
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.selUse = 0;
        app.selPos = 1;
        app.selEqu = app.selGrp;
        app.selGrp = 0;
        app.selOpt = app.show_chr;

        menu_flick_init(app);
        page_window_touch_init(app);

        app.selPos = 0;
        if (app.selMnu == 20 || app.otomon_zukan_flg || app.otomon_haken_flg || app.otomon_otachidai_flg)
        {
            app.have_item_list_max2 = 0;
            // Collects the values from columns 8 to 13 of otomon_para_get and stops at the first
            // -1. The second list therefore holds at most six entries and has no gaps.
            for (a = 8; a < 14; a++)
            {
                if (otomon_para_get(app, app.have_item_list[app.itemIdxKeep], a, 0) != -1)
                {
                    app.have_item_list2[app.have_item_list_max2++] = (short)otomon_para_get(app, app.have_item_list[app.itemIdxKeep], a, 0);
                }
                else
                {
                    break;
                }
            }

            app.use_zoku_max = 0;
            app.selPos = 1;
        }
        else
        {
            // Only selSys 0 builds attribute tabs. use_zoku_set fills use_zoku_tbl and
            // use_zoku_max, and the first list uses the mask 1 << use_zoku_tbl[0]. The selector
            // gets use_zoku_max + 2 entries because the last two tabs load list kinds 18 and 19 in
            // menu_stat_skill_ctrl.
            if (app.selSys == 0)
            {
                use_zoku_set(app, (app.scr_hensu[430 + app.show_chr]), 0);
                use_skill_list_set(app, (1 << app.use_zoku_tbl[0]), (app.scr_hensu[430 + app.show_chr]), 17);
                sel_ctrl_init(app, 1, app.selGrp, (app.use_zoku_max + 2));
                app.selPos = 2;
            }
            // Focus starts on the list when it has entries. Otherwise it starts on the tab row (2)
            // in selSys 0, or on the character area (0).
            if (app.have_item_list_max > 0)
            {
                app.selPos = 1;
            }
            // From here on, show_chr holds the tairetu_idx_get index of the character id instead
            // of a party slot. The skill screen reads scr_hensu[1211 + show_chr], and
            // menu_stat_skill_ret converts it back.
            app.show_chr = (sbyte)(tairetu_idx_get(app, (app.scr_hensu[430 + app.show_chr])));
        }
        add_menu(menu_stat_skill_ctrl, menu_stat_skill_draw, menu_stat_skill_ret);
    }
    
    /// <summary>
    /// Input for the skill screen. selPos 0 is the character area, 1 is the list and 2 is the tab
    /// row. Each list page holds f = 8 entries. b is the shown character's id. g = 1 marks a touch
    /// already handled, which skips the key handling this frame.
    /// </summary>
    private void menu_stat_skill_ctrl(gameSystem.GameLib app)
    {
        int a;
        int b;
        int c = 0;
        int d;
        int e;
        int f = 8;
        int g = 0;

        b = app.scr_hensu[1211 + app.show_chr];
        int show_chr_pre = app.show_chr;

        // Touch is read only while none of the joyCnt bits in 1225 are held and no horizontal
        // slide is in progress (menu_pos_add_x is 0).
        if ((app.joyCnt & 1225L) == 0
            && app.menu_pos_add_x == 0)
        {
            if ((app.joyTrg & 507904) != 0
                && app.selSys == 0)
            {
                a = get_sc_key_idx((app.joyTrg & 507904));
                if (app.selGrp != a)
                {
                    snd_req_sub(app, 23, 1);
                    app.selGrp = a;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    if (app.selSys == 0)
                    {
                        if (app.selMnu != 20 && !app.otomon_zukan_flg && !app.otomon_haken_flg && !app.otomon_otachidai_flg)
                        {
                            // The two tabs after the attributes load list kinds 18 and 19, and the
                            // others load kind 17 with that attribute's bit. With use_zoku_max 2,
                            // tabs 0 and 1 are attributes, tab 2 is kind 18 and tab 3 is kind 19.
                            if (app.selGrp == (app.use_zoku_max + 1))
                            {
                                use_skill_list_set(app, b, b, 19);
                            }
                            else if (app.selGrp == app.use_zoku_max)
                            {
                                use_skill_list_set(app, b, b, 18);
                            }
                            else
                            {
                                use_skill_list_set(app, (1 << app.use_zoku_tbl[app.selGrp]), b, 17);
                            }
                        }
                        else
                        {
                            // In otomon mode, tab 1 stores the first list entry in selOtomo and
                            // puts have_item_list[itemIdxKeep] + 120 in its place. Tab 0 puts the
                            // stored entry back. The two must alternate so that selOtomo always
                            // holds the original.
                            if (app.selGrp == 1)
                            {
                                app.selOtomo = app.have_item_list2[0];
                                app.have_item_list2[0] = (short)(app.have_item_list[app.itemIdxKeep] + 120);
                            }
                            else if (app.selGrp == 0)
                            {
                                app.have_item_list2[0] = (short)app.selOtomo;
                            }
                        }
                        sel_ctrl_init(app, 1, app.selGrp, (app.use_zoku_max + 2));
                    }
                    else
                    {
                        use_skill_list_set(app, 0, b, (9 + app.selGrp));
                        sel_ctrl_init(app, 1, app.selGrp, 5);
                    }
                    // After a tab change, focus goes to the list if it has entries, and to the tab
                    // row if not.
                    app.selPos = 2;
                    if (app.have_item_list_max > 0)
                    {
                        app.selPos = 1;
                    }
                }
                else if (app.selPos == 0)
                {
                    if (app.have_item_list_max > 0)
                    {
                        app.selPos = 1;
                    }
                }
                g = 1;
            }
            else if ((app.joyTrg & 534773760) != 0)
            {
                // The offset of 7 gives the position on the page, and adding itemIdxSta makes it
                // an absolute list index. Tapping the entry that is already selected only sets g.
                a = get_sc_key_idx((app.joyTrg & 534773760)) - 7 + app.itemIdxSta;
                if (app.itemIdx != a)
                {
                    snd_req_sub(app, 23, 1);
                    app.itemIdx = (int)a;
                }
                else
                {
                    g = 1;
                }
                app.selPos = 1;
            }
            else if ((app.joyTrg & 33822867456) != 0)
            {
                // The offset of 15 gives the slot. c = 2 sends a changed slot through the
                // character-change code below in this same frame.
                a = get_sc_key_idx((app.joyTrg & 33822867456)) - 15;
                if (app.show_chr != a)
                {
                    app.show_chr = (sbyte)a;
                    c = 2;
                    app.selPos = 1;
                }
            }
        }
        if (g == 0)
        {
            if (app.selMnu == 20 || app.otomon_zukan_flg || app.otomon_haken_flg || app.otomon_otachidai_flg)
            {
                // In otomon mode, the selector range is 2 on the tab row, 1 on tab 1 and the
                // length of the second list otherwise.
                app.selMax = (short)((app.selPos == 0) ? 2 : ((app.selGrp == 1) ? 1 : app.have_item_list_max2));
                a = sel_ctrl(app);

                if (app.selPos == 0 || app.selGrp == 1)
                {
                    // Either joyCnt bit 128 or bit 64 toggles between tabs 0 and 1, with the same
                    // entry swap as a tab touch.
                    if ((app.joyCnt & 192) != 0)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selGrp = (app.selGrp != 0) ? 0 : 1;
                        if (app.selGrp == 1)
                        {
                            app.selOtomo = app.have_item_list2[0];
                            app.have_item_list2[0] = (short)(app.have_item_list[app.itemIdxKeep] + 120);
                        }
                        else if (app.selGrp == 0)
                        {
                            app.have_item_list2[0] = (short)app.selOtomo;
                        }
                        app.selPos = 0;
                    }
                    else if ((app.joyCnt & 8) != 0)
                    {
                        if (app.selGrp != 1)
                        {
                            snd_req_sub(app, 23, 1);
                            app.itemIdx = 0;
                            app.selPos = 1;
                        }
                    }
                }
                else
                {
                    // d is the start index of the last page. With 13 entries it is 8. With exactly
                    // 16 entries it would be 16, an empty page, so it drops back to 8.
                    d = ((app.have_item_list_max2 / f) * f);
                    if (d == app.have_item_list_max2)
                    {
                        d -= f;
                    }
                    // menu_flick_chk returns 2 or 3 to jump to the first or last page, and 0 when
                    // there is no flick. A page tap is checked only in that last case.
                    e = menu_flick_chk(app, app.itemIdxSta, d);
                    if (e == 0)
                    {
                        // The page count is rounded up, so 13 entries make 2 pages. The return
                        // value is a 1-based page. A different page starts a flick to it, and the
                        // current page only resets the touch state.
                        e = page_window_touch_ctrl(
                            app,
                            480,
                            184,
                        28,
                        36,
                            ((app.have_item_list_max2 + f - 1) / f),
                            (app.itemIdxSta / f)
                            );
                        if (e > 0)
                        {
                            if (e - 1 != (app.itemIdxSta / f))
                            {
                                snd_req_sub(app, 24, 1);
                                menu_flick_set(app, (e - 1), app.itemIdxSta, f, 0);
                            }
                            else
                            {
                                page_window_touch_init(app);
                            }
                        }
                    }
                    else if (e == 2)
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, f, 1);
                    }
                    else if (e == 3)
                    {
                        menu_flick_set(app, (d / f), app.itemIdxSta, f, 1);
                    }
                    if (e == 0)
                    {
                        // Cursor keys are handled only when select is not pressed and no character
                        // was touched this frame.
                        if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) == 0
                            && c == 0)
                        {
                            a = app.itemIdx;
                            item_csr_ctrl3(app, 4, app.have_item_list_max2, 2, ref app.itemIdx, ref app.itemIdxSta);
                            // When the cursor did not move, bit 1 jumps to the last filled entry
                            // in the same column. It adds 6 and then steps back by 2 while out of
                            // range, so index 1 with 5 entries goes 7, then 5, then 3. Bit 8 jumps
                            // to index itemIdx % 2.
                            if (a == app.itemIdx)
                            {
                                if ((app.joyCnt & 1) != 0)
                                {
                                    snd_req_sub(app, 23, 1);
                                    app.itemIdx = (app.itemIdx + f - 2);
                                    while (app.itemIdx >= app.have_item_list_max2)
                                    {
                                        app.itemIdx -= 2;
                                    }
                                }
                                else if ((app.joyCnt & 8) != 0)
                                {
                                    snd_req_sub(app, 23, 1);
                                    app.itemIdx = (app.itemIdx % 2);
                                }
                            }
                        }
                    }
                    // Applies the flick animation result in the same way as the character-mode
                    // list at the end of this method.
                    a = app.itemIdxSta;
                    e = menu_flick_ctrl(app, ref app.itemIdxSta, f);
                    if (e != 0)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.itemIdx = app.itemIdxSta = (int)app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                            {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                        {
                            app.itemIdx = (app.itemIdx + (app.itemIdxSta - a));
                        }
                        if (app.itemIdx >= app.have_item_list_max)
                        {
                            app.itemIdx = (app.have_item_list_max - 1);
                        }
                    }
                }
            }
            else if (app.selSys == 0 && app.selPos == 2 && app.menu_pos_add_x == 0)
            {
                // With focus on the tab row, sel_ctrl moves between tabs, and a change rebuilds
                // the list just as a tab touch does.
                a = sel_ctrl(app);
                if (a != app.selGrp)
                {
                    app.selGrp = a;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    if (app.selSys == 0)
                    {
                        if (app.selGrp == (app.use_zoku_max + 1))
                        {
                            use_skill_list_set(app, b, b, 19);
                        }
                        else if (app.selGrp == app.use_zoku_max)
                        {
                            use_skill_list_set(app, b, b, 18);
                        }
                        else
                        {
                            use_skill_list_set(app, (1 << app.use_zoku_tbl[app.selGrp]), b, 17);
                        }
                    }
                    else
                    {
                        use_skill_list_set(app, 0, b, (9 + app.selGrp));
                    }
                }
                else if (app.have_item_list_max > 0)
                {
                    if ((app.joyTrg & 1) != 0)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selPos = 0;
                    }
                    else if ((app.joyTrg & 8) != 0)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selPos = 1;
                        app.itemIdx = app.itemIdxSta;
                    }
                }
                else if ((app.joyTrg & 9) != 0)
                {
                    snd_req_sub(app, 23, 1);
                    app.selPos = 0;
                }
            }
            else
            {
                if (app.selPos == 0 || c == 2)
                {
                    if (app.menu_pos_add_x == 0)
                    {
                        // Characters are laid out in rows of leader_num_get entries, and left and
                        // right wrap within a row. With 3 per row, left from slot 3 goes 3, then
                        // 0, then -1, wraps to 2 and comes back as 5. Right from 5 wraps to 3.
                        int l = leader_num_get(app);
                        if ((app.joyTrg & 128) != 0)
                        {
                            a = app.show_chr / l;
                            app.show_chr = (sbyte)(app.show_chr - (a * l));
                            app.show_chr--;
                            if (app.show_chr < 0)
                            {
                                app.show_chr = (sbyte)(app.show_chr + l);
                            }
                            app.show_chr = (sbyte)(app.show_chr + (a * l));
                        }
                        else if ((app.joyTrg & 64) != 0)
                        {
                            a = app.show_chr / l;
                            app.show_chr = (sbyte)(app.show_chr - (a * l));
                            app.show_chr++;
                            if (app.show_chr >= l)
                            {
                                app.show_chr = 0;
                            }
                            app.show_chr = (sbyte)(app.show_chr + (a * l));
                        }
                        else if ((app.joyTrg & 1) != 0)
                        {
                            // Bit 1 moves up one row of 3 from the second row. From the first row
                            // it leaves the character area, entering the list at the last filled
                            // entry of the page's column, or the tab row when the list is empty in
                            // selSys 0.
                            if (app.show_chr >= 3)
                            {
                                app.show_chr = (sbyte)(app.show_chr - 3);
                            }
                            else
                            {
                                if (app.have_item_list_max > 0)
                                {
                                    snd_req_sub(app, 23, 1);
                                    app.selPos = 1;

                                    app.itemIdx = (app.itemIdxSta + f - 2);
                                    while (app.itemIdx >= app.have_item_list_max)
                                    {
                                        app.itemIdx -= 2;
                                    }
                                }
                                else if (app.selSys == 0)
                                {
                                    snd_req_sub(app, 23, 1);
                                    app.selPos = 2;
                                }
                            }
                        }
                        else if ((app.joyTrg & 8) != 0)
                        {
                            // Bit 8 moves down 3 only when scr_hensu[1211 + show_chr + 3] is not
                            // -1. Otherwise focus goes to the list, or to the tab row in selSys 0.
                            if (app.show_chr < 3 && app.scr_hensu[1211 + app.show_chr + 3] != -1)
                            {
                                app.show_chr = (sbyte)(app.show_chr + 3);
                            }
                            else
                            {
                                if (app.have_item_list_max > 0)
                                {
                                    snd_req_sub(app, 23, 1);
                                    app.selPos = 1;
                                }
                                else if (app.selSys == 0)
                                {
                                    snd_req_sub(app, 23, 1);
                                    app.selPos = 2;
                                }
                            }
                        }
                        // A new character resets paging and empties the list before rebuilding it.
                        // In selSys 0, ids of 5 and above get no attribute tabs: use_zoku_max is
                        // 0, the selector count is 1 and the list is kind 17 with mask 0. selSys 1
                        // loads kind 3, and any other value loads kind 16.
                        if (show_chr_pre != app.show_chr)
                        {
                            snd_req_sub(app, 23, 1);

                            menu_flick_init(app);

                            page_window_touch_init(app);

                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            app.have_item_list_max = 0;

                            if (app.selSys == 0)
                            {
                                app.selGrp = 0;
                                if (app.scr_hensu[1211 + app.show_chr] >= 5)
                                {
                                    app.use_zoku_max = 0;
                                    use_skill_list_set(app, 0, app.scr_hensu[1211 + app.show_chr], 17);
                                    sel_ctrl_init(app, 1, app.selGrp, 1);
                                }
                                else
                                {
                                    use_zoku_set(app, app.scr_hensu[1211 + app.show_chr], 0);
                                    use_skill_list_set(app, (1 << app.use_zoku_tbl[0]), app.scr_hensu[1211 + app.show_chr], 17);
                                    sel_ctrl_init(app, 1, app.selGrp, (app.use_zoku_max + 2));
                                }
                            }
                            else if (app.selSys == 1)
                            {
                                use_skill_list_set(app, 0, app.scr_hensu[1211 + app.show_chr], 3);
                            }
                            else
                            {
                                use_skill_list_set(app, 0, app.scr_hensu[1211 + app.show_chr], 16);
                            }
                            if (c == 2)
                            {
                                app.selPos = 2;
                                if (app.have_item_list_max > 0)
                                {
                                    app.selPos = 1;
                                }
                            }
                        }
                        // Once the character area has handled its keys, the list code below is
                        // skipped this frame. During a slide it falls through to the list code
                        // instead.
                        return;
                    }
                }

                // The same last-page, flick and page-tap handling as in otomon mode, applied to
                // have_item_list.
                d = ((app.have_item_list_max / f) * f);
                if (d == app.have_item_list_max)
                {
                    d -= f;
                }
                e = menu_flick_chk(app, app.itemIdxSta, d);
                if (e == 0)
                {
                    e = page_window_touch_ctrl(
                        app,
                        480,
                        184,
                        28,
                        36,
                        ((app.have_item_list_max + f - 1) / f),
                        (app.itemIdxSta / f)
                        );
                    if (e > 0)
                    {
                        if (e - 1 != (app.itemIdxSta / f))
                        {
                            snd_req_sub(app, 24, 1);
                            menu_flick_set(app, (e - 1), app.itemIdxSta, f, 0);
                        }
                        else
                        {
                            page_window_touch_init(app);
                        }
                    }
                }
                else if (e == 2)
                {
                    menu_flick_set(app, 0, app.itemIdxSta, f, 1);
                }
                else if (e == 3)
                {
                    menu_flick_set(app, (d / f), app.itemIdxSta, f, 1);
                }
                if (e == 0)
                {
                    if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) == 0
                        && c == 0)
                    {
                        a = app.itemIdx;
                        item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                        // When the cursor did not move outside battle, bit 1 leaves the list for
                        // the tab row (selSys 0) or the character area. Bit 8 goes to the
                        // character area.
                        if (a == app.itemIdx
                            && !app.battle_flg)
                        {
                            if ((app.joyCnt & 1) != 0)
                            {
                                snd_req_sub(app, 23, 1);
                                if (app.selSys == 0)
                                {
                                    app.selPos = 2;
                                }
                                else
                                {
                                    app.selPos = 0;
                                }
                            }
                            else if ((app.joyCnt & 8) != 0)
                            {
                                snd_req_sub(app, 23, 1);
                                if (app.have_item_list_max > 0)
                                {
                                    app.selPos = 0;
                                }
                                else
                                {
                                    app.selPos = 2;
                                }
                            }
                        }
                    }
                }
                // Once a flick settles, a pending jump moves both the page start and the cursor to
                // menu_flick_jump_idx, or the cursor to menu_flick_jump_csr when that is set, and
                // then clears both to -1. Otherwise the cursor shifts by the same amount as the
                // page start: from 2, a page change from 0 to 8 gives 10. The result is clamped to
                // the last entry.
                a = app.itemIdxSta;
                e = menu_flick_ctrl(app, ref app.itemIdxSta, f);
                if (e != 0)
                {
                    if (app.menu_flick_jump_idx >= 0)
                    {
                        app.itemIdx = app.itemIdxSta = (int)app.menu_flick_jump_idx;
                        if (app.menu_flick_jump_csr >= 0)
                        {
                            app.itemIdx = app.menu_flick_jump_csr;
                        }
                        app.menu_flick_jump_idx = -1;
                        app.menu_flick_jump_csr = -1;
                    }
                    else
                    {
                        app.itemIdx = (app.itemIdx + (app.itemIdxSta - a));
                    }
                    if (app.itemIdx >= app.have_item_list_max)
                    {
                        app.itemIdx = (app.have_item_list_max - 1);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// chr_skill_draw uses mode 1 in battle, 16 in otomon mode and 4 otherwise. Only that last case
    /// adds the party panel, and only while mnuFlg bit 8192 is clear.
    /// </summary>
    private void menu_stat_skill_draw(gameSystem.GameLib app)
    {
        if (app.battle_flg)
        {
            chr_skill_draw(app, 1);
        }
        else if (app.selMnu == 20
            || app.otomon_zukan_flg
            || app.otomon_haken_flg
            || app.otomon_otachidai_flg)
        {
            chr_skill_draw(app, 16);
        }
        else
        {
            chr_skill_draw(app, 4);
            if ((app.mnuFlg & 8192) == 0)
            {
                sbyte b = app.show_chr;
                int a = (int)b;
                int c = (int)b;

                if (app.selPos != 0 || app.sys_save[31] == 0)
                {
                    // The panel always marks the shown character through c. The focus highlight a
                    // is dropped to -1 unless the character area has focus and sys_save[31] is
                    // nonzero.
                    a = -1;
                }

                party_stat_draw(app, a, c, 0, 2, 0, 1);
            }
        }
    }
    
    /// <summary>
    /// In otomon mode, this restores the list cursor saved by menu_stat_skill_init and sets
    /// selOptSta 1 and selOpt 2. Otherwise it restores selGrp from selEqu and turns show_chr back
    /// into a party slot. Ids of 5 and above fall back to slot 0.
    /// </summary>
    private void menu_stat_skill_ret(gameSystem.GameLib app)
    {
        if (app.selMnu == 20
            || app.otomon_zukan_flg
            || app.otomon_haken_flg
            || app.otomon_otachidai_flg)
        {
            app.itemIdx = app.itemIdxKeep;
            app.itemIdxSta = app.itemIdxStaKeep;
            app.selOptSta = 1;
            app.selOpt = 2;
        }
        else
        {
            app.selPos = 0;
            app.selGrp = app.selEqu;
            sel_ctrl_init(app, 0, (int)app.selSys, 1);
            if ((app.scr_hensu[1211 + app.show_chr]) >= 5)
            {
                app.show_chr = 0;
            }
            else
            {
                app.show_chr = (sbyte)btl_narabi_idx_get(app, (app.scr_hensu[1211 + app.show_chr]));
            }

            // selOpt still holds the slot that was shown when the skill screen opened, so the
            // portrait is reloaded only if the slot is different now.
            if (app.selOpt != app.show_chr)
            {
                menu_stat_img_set(app, app.scr_hensu[430 + app.show_chr]);
            }
        }
        kill_menu();
    }
    
    private void menu_tactics_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selGrp = 0;
        app.selCurPos = -1;
        app.selPos = (app.selPosIdxX = (app.selPosIdxY = 0));
        app.sub_cock_draw_cancel_flg = 1;
        // The selector gets player_max + 1 entries.
        sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);

        app.have_item_list_max = 0;
        // The list is filled with 0 to 4, so have_item_list_max ends at 5 and have_item_list needs
        // room for at least five entries.
        for (int a = 0; a < 5; a++)
        {
            app.have_item_list[app.have_item_list_max++] = (short)a;
        }
        app.list_camera_cancel = 0;
    }
}
