/*
 * Draws a choice window with a row or grid of buttons, and builds the per-frame cockpit overlay.
 * sel_window_draw_sub picks a layout row from sel_btn_pos_tbl and draws the window and its text
 * lines. For each choice it then draws either a portrait or icon button (when the first label is a
 * "%P" marker) or a text button, highlights the selected one and, unless key_start is -1,
 * registers a touch region through sys_key_req. cock_disp runs cock_wrt with the pending draw
 * flags and keeps the ones it did not handle. It then layers screen fills, effects, the frame, the
 * map name, top messages, the history view and the share and reward overlays, in that order.
 */
using System;

using UnityEngine;


public partial class gameSystem
{
    /// <summary>
    /// The row index is num. Example: three text buttons give num 2, so buttons start at x+55, are
    /// 260 wide and sit 290 apart, at x+55, x+345 and x+635.
    /// </summary>
    private short[,] sel_btn_pos_tbl = {
        { 335, 280, 0 }, { 175, 280, 320 }, { 55, 260, 290 }, { 45, 200, 220 }, { 30, 170, 180 },
        { 410, 130, 0 }, { 335, 130, 150 }, { 260, 130, 150 }, { 185, 130, 150 }, { 110, 130, 150 },
        { 260, 130, 150 }, { 260, 130, 150 }, { 260, 130, 150 }, { 260, 130, 150 }, { 260, 130, 150 }, { 260, 130, 150 }, { 260, 130, 150 },
    };	// {x, 幅, 間隔} [ボタン数-1] / 顔ボタン [5+数-1] / 並び [10+数-1]

    /// <summary>
    /// sel is the highlighted index. key_start is the base key code, and -1 turns off input.
    /// key_add 0 makes key codes count up from key_start, any other value makes them count down.
    /// cur_mode 0 lays buttons in a row, while 1 and 2 place them by slot index. ico_mode 0 draws
    /// portraits and other values draw icon patterns. win_mode 0 also draws the background pattern
    /// 486.
    /// </summary>
    private void sel_window_draw_sub(GameLib app, int x, int y, String[] str_tbl, String[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int ico_mode, int cur_mode, int win_mode = 0)
    {
        int j, chg_y, tmp_count, winX, img, count, sel_btn_x, sel_btn_y, btn_max;
        // For plain text buttons, the layout row is the button count minus one.
        int num = sel_max - 1;
        int sky_num = 0;
        // cur_sel starts as the leader count. Grid modes use it both to pick the layout row and as
        // the modulus for the highlight.
        int cur_sel = leader_num_get(app);
        int me_mode = 0;
        String[] btn_str = new String[7];
        // A "%P" marker in the first label replaces the whole label table with generated entries,
        // one for each portrait button.
        if (btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2" || btn_str_tbl[0] == "%P3")
        {
            if (ico_mode == 0)
            {
                if (btn_str_tbl[0] == "%P3")
                {
                    // The "%P3" variant always scans six slots, and me_mode lets an empty slot
                    // show the fixed portrait 7 further down.
                    btn_max = 6;
                    me_mode = 1;
                }
                else if (cur_mode == 0)
                {
                    btn_max = player_num_get(app);
                }
                else
                {
                    btn_max = tairetu_num_get(app);
                    // In formation mode the number of drawn choices follows the formation count,
                    // not the sel_max passed in.
                    sel_max = btn_max;
                }
            }
            else
            {
                btn_max = sel_max;
            }
            count = 0;
            for (j = 0; j < btn_max; j++)
            {
                if (btn_str_tbl[0] == "%P3")
                {
                    // "%P3" only emits entries for slots whose value is 5 or more, packed to the
                    // front of btn_str through count.
                    if (app.scr_hensu[1211 + j] >= 5)
                    {
                        btn_str[count++] = "%P";
                    }
                }
                else if (btn_str_tbl[0] == "%P2" && app.scr_hensu[430 + j] == 0)
                {
                    // For "%P2", a slot whose value is 0 becomes "%P0", and "%P0" is drawn greyed
                    // at half strength below.
                    btn_str[j] = "%P0";
                }
                else
                {
                    btn_str[j] = "%P";
                }
            }
            if (btn_str_tbl[0] == "%P3")
            {
                // If scr_hensu[2] is 85 or more, one more entry is added and sel_max is forced to
                // 3. Example: two qualifying slots plus the extra entry give count 3, so cur_sel
                // is 3 and the layout row is 12.
                if (app.scr_hensu[2] >= 85)
                {
                    btn_str[count++] = "%P";
                    sel_max = 3;
                }
                cur_sel = count;
            }
            btn_str_tbl = btn_str;
            if (cur_mode == 0)
            {
                // num is still based on the sel_max passed in. Example: sel_max 3 gives num 2,
                // then 7, which starts at x+260 with a step of 150.
                num += 5;
            }
            else
            {
                // Grid modes choose rows 10 and up by entry count, whatever sel_max is.
                num = 10 + (cur_sel - 1);
            }
        }
        if (win_mode == 0)
        {
            draw_ptn(app, 486, x, y);
        }
        __setColor(app, 0x493324);
        for (j = 0; j < str_tbl.Length; j++)
        {
            // Text lines start at y+22 and are spaced 32 pixels apart.
            drawString_sub(app, str_tbl[j], 480, y + 22 + (j * 32), 1);
        }
        for (j = 0; j < sel_max; j++)
        {
            __setColor(app, 0xffffff);
            // chg_y is the button pattern: 459 is normal and 460 is highlighted. Later it is
            // reused as a marker, 1 after a portrait button and 0 after a text button, which sets
            // the size of the touch region.
            chg_y = 459;
            // tmp_count is the draw strength: 100 is full and 50 is dimmed.
            tmp_count = 100;
            // In grid modes, every entry whose index modulo cur_sel equals sel is highlighted, not
            // only entry sel.
            if ((j == sel) || ((cur_mode != 0) && (j % cur_sel == sel)))
            {
                // The highlight only shows when sys_save[31] is nonzero or the caller passes
                // cur_use.
                if ((app.sys_save[31] != 0) || (cur_use != 0))
                {
                    chg_y = 460;
                    __setColor(app, 0xffff00);
                }
            }
            // Disabled entries are greyed only in row mode.
            if ((btn_enable_tbl != null) && (btn_enable_tbl[j] != 0) && (cur_mode == 0))
            {
                tmp_count = 50;
                __setColor(app, 0x949494);
            }
            if (cur_mode != 0)
            {
                sel_btn_x = x + sel_btn_pos_tbl[num, 0];
                if (cur_mode == 1)
                {
                    sky_num = btl_tidx_get2(app, j);
                    // winX is the horizontal offset inside the row. Mode 1 places a button by the
                    // column of the slot index returned for j, and mode 2 places it by j itself,
                    // three columns per row.
                    winX = (sky_num % 3) * sel_btn_pos_tbl[num, 2];
                }
                else
                {
                    sky_num = btl_tairetu_idx_get2(app, 5 + j);
                    winX = (j % 3) * sel_btn_pos_tbl[num, 2];
                }
            }
            else
            {
                sel_btn_x = x + sel_btn_pos_tbl[num, 0];
                winX = (j * sel_btn_pos_tbl[num, 2]);
            }
            if (btn_str_tbl[j].IndexOf("%P") >= 0)
            {
                if (btn_str_tbl[j] == "%P0")
                {
                    tmp_count = 50;
                    __setColor(app, 0x949494);
                }
                // tmp_count becomes a portrait state, while img keeps the 100 or 50 strength for
                // icon patterns. The states are 0 for normal, 1 for normal dimmed, 2 for
                // highlighted and 3 for highlighted dimmed.
                if (chg_y == 460)
                {
                    img = tmp_count;
                    if (tmp_count == 100)
                    {
                        tmp_count = 2;
                    }
                    else
                    {
                        tmp_count = 3;
                    }
                }
                else
                {
                    img = tmp_count;
                    if (tmp_count == 100)
                    {
                        tmp_count = 0;
                    }
                    else
                    {
                        tmp_count = 1;
                    }
                }
                // While the button's key is held but was not just triggered, the button shifts 3
                // pixels right and down, as if pressed. A key code of 0 never shows this.
                sel_btn_y = count = 0;
                if ((((key_start + j) != 0) && ((app.joyTrg & (((1L)) << (key_start + j))) == 0L)) && ((app.joy & (((1L)) << (key_start + j))) != 0L))
                {
                    sel_btn_y = 3;
                    count = 3;
                }
                // The shadow is drawn at +3,+3 first, so the button then covers it.
                draw_ptn_sub2(app, 183, x + sel_btn_pos_tbl[num, 0] + winX + 3, y + 86 + 3, 100, 100, 0, 100, 0, 0, 0, 0, 0, 0, 0);
                draw_ptn(app, 183, x + sel_btn_pos_tbl[num, 0] + winX + sel_btn_y, y + 86 + count);
                if (ico_mode == 0)
                {
                    if (cur_mode != 0)
                    {
                        // A slot index of -1, or a low slot whose partner three entries on holds
                        // -1, gets a portrait placed at offset -50.
                        if ((sky_num == -1) || ((sky_num < 3) && (app.scr_hensu[1211 + sky_num + 3] == -1)))
                        {
                            if ((me_mode == 1) && (sky_num == -1))
                            {
                                menu_bup_draw_sub(app, (x + sel_btn_pos_tbl[num, 0]) + winX + 65 + sel_btn_y, ((y + 86) + 8) + count, 7, 1, 0, tmp_count, 0, -1, 0, 1, 0, 0);
                            }
                            else
                            {
                                menu_bup_draw_sub(app, ((x + sel_btn_pos_tbl[num, 0]) + winX - 50) + sel_btn_y, (y + 86) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 0, 0, 0);
                            }
                        }
                        else if (j < cur_sel)
                        {
                            // The portrait's offset depends on whether the slot value is below 5
                            // and on the mode. Values of 5 or more are drawn 8 pixels lower.
                            if (app.scr_hensu[1211 + sky_num] < 5)
                            {
                                if (cur_mode == 2)
                                {
                                    menu_bup_draw_sub(app, (((x + sel_btn_pos_tbl[num, 0]) + winX) + sel_btn_y) + USER_KEY_BUTTON_MAX, (y + 86) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 1, 0, 0);
                                }
                                else
                                {
                                    menu_bup_draw_sub(app, (((x + sel_btn_pos_tbl[num, 0]) + winX) - 100) + sel_btn_y, (y + 86) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 0, 0, 0);
                                }
                            }
                            else if (cur_mode == 2)
                            {
                                menu_bup_draw_sub(app, (((x + sel_btn_pos_tbl[num, 0]) + winX) + sel_btn_y) + 65, ((y + 86) + 8) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 1, 0, 0);
                            }
                            else
                            {
                                menu_bup_draw_sub(app, (((x + sel_btn_pos_tbl[num, 0]) + winX) - 100) + sel_btn_y, ((y + 86) + 8) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 0, 0, 0);
                            }
                        }
                        else if (app.scr_hensu[1211 + sky_num] >= 5)
                        {
                            menu_bup_draw_sub(app, (((x + sel_btn_pos_tbl[num, 0]) + winX) + sel_btn_y) + 50, (y + 86) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 1, 0, 0);
                        }
                        else
                        {
                            menu_bup_draw_sub(app, (x + sel_btn_pos_tbl[num, 0]) + winX + sel_btn_y, (y + 86) + count, app.scr_hensu[1211 + sky_num], 1, 0, tmp_count, 0, -1, 0, 0, 0, 0);
                        }
                    }
                    else
                    {
                        // Row mode reads each portrait id from scr_hensu[430+j], drawn with a 6 by
                        // 7 pixel inset.
                        menu_bup_draw_sub(app, (((x + sel_btn_pos_tbl[num, 0]) + winX) + sel_btn_y) + 6, ((y + 86) + 7) + count, app.scr_hensu[430 + j], 1, 0, tmp_count, 0, -1, 0, 0, 0, 0);
                    }
                }
                else
                {
                    // Icon mode draws pattern 54+j, passing img so disabled icons follow the 50
                    // strength.
                    draw_ptn_sub2(app, 54 + j, (((x + sel_btn_pos_tbl[num, 0]) + winX) + sel_btn_y) + 31, ((y + 86) + 4) + count, 100, 100, 0, 100, img, 0, 0, 0, 0, 0, 0);
                }
                if (chg_y == 460)
                {
                    // The selection frame is 136 by 86 and drawn 3 pixels outside the button on
                    // each side.
                    window_draw(app, ((x + sel_btn_pos_tbl[num, 0]) + winX - 3) + sel_btn_y, ((y + 86) - 3) + count, 136, 86, 262144, 1, 100);
                }
                // After a portrait button, chg_y is 1, so it gets the taller 90-pixel touch region
                // below.
                chg_y = 1;
            }
            else
            {
                // get_tap_icon_scale gives the press scale for the key. Any value other than 100
                // latches push_button_mode[j], which stays set until a frame returns 100 again.
                if ((key_start != -1) && ((btn_enable_tbl == null) || (btn_enable_tbl[j] == 0)))
                {
                    if (key_add == 0)
                    {
                        img = get_tap_icon_scale(app, 100, key_start + j);
                    }
                    else
                    {
                        img = get_tap_icon_scale(app, 100, key_start - j);
                    }
                    set_ptn_zoom_ofs(app, chg_y, 100, img);
                    if (img != 100)
                    {
                        app.push_button_mode[j] = true;
                    }
                }
                else
                {
                    // Disabled buttons, and windows without keys, draw at full scale with no zoom
                    // offset.
                    app.zoom_ofs[0] = app.zoom_ofs[1] = 0;
                    img = 100;
                }
                if (app.push_button_mode[j])
                {
                    chg_y = 460;
                    __setColor(app, 0xffff00);
                }
                draw_ptn_sub(app, chg_y, (x + sel_btn_pos_tbl[num, 0]) + winX + app.zoom_ofs[0], ((y + 108) + app.zoom_ofs[1]), img, img, 0);
                // The label's x is the button's left edge plus half the width from the table.
                drawString_sub_font(app, btn_str_tbl[j], (x + sel_btn_pos_tbl[num, 0]) + winX + (sel_btn_pos_tbl[num, 1] / 2), ((y + 108) + 25) - 10, 9, img);
                chg_y = 0;
                if (img == 100)
                {
                    app.push_button_mode[j] = false;
                }
            }
            // Text buttons register a 70-pixel-tall region at y+93, and portrait buttons a
            // 90-pixel-tall region at y+83. The width comes from the layout row, and the key code
            // is key_start plus or minus j.
            if (key_start != -1)
            {
                if ((btn_enable_tbl == null) || (btn_enable_tbl[j] == 0))
                {
                    if (chg_y == 0)
                    {
                        if (key_add == 0)
                        {
                            sys_key_req(key_start + j, sel_btn_x + winX, ((y + 128) - 35), sel_btn_pos_tbl[num, 1], 70, 1, 2);
                        }
                        else
                        {
                            sys_key_req(key_start - j, sel_btn_x + winX, ((y + 128) - 35), sel_btn_pos_tbl[num, 1], 70, 1, 2);
                        }
                    }
                    else if (key_add == 0)
                    {
                        sys_key_req(key_start + j, sel_btn_x + winX, ((y + 128) - 45), sel_btn_pos_tbl[num, 1], 90, 1, 2);
                    }
                    else
                    {
                        sys_key_req(key_start - j, sel_btn_x + winX, ((y + 128) - 45), sel_btn_pos_tbl[num, 1], 90, 1, 2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the cockpit layer each frame. Each call later in this method paints over the ones
    /// before it.
    /// </summary>
    private void cock_disp(GameLib app)
    {
        int map_rewrite_flg = app.map_rewrite_flg;
        if (map_rewrite_flg != 0)
        {
            app.map_rewrite_flg = 0;
        }
        int disp_flg = app.cptDrw;
        // cptDrw is cleared before cock_wrt runs, so any request raised during the call collects
        // separately.
        app.cptDrw = 0;

        int nMode = cock_wrt(app, disp_flg);

        // Bits that cock_wrt did not report as drawn are carried to the next frame. Example: flags
        // 0b0110 with nMode 0b0010 leave 0b0100 set, plus any new requests.
        app.cptDrw |= disp_flg & ~nMode;
        // Values 1 and 5 fill black, and 3 and 6 fill white. Values 5 and 6 stop at
        // 494+screen_ofy, the others cover 960 by 640, and any other value draws nothing.
        if (app.scr_flg[59] != 0)
        {
            __setColor(app, 0);
            if (app.scr_flg[59] == 1 || app.scr_flg[59] == 5)
            {
                if (app.scr_flg[59] == 5)
                {
                    _fillRect(0, 0, 960, 494 + screen_ofy);
                }
                else
                {
                    _fillRect(0, 0, 960, 640);
                }
            }
            else if (app.scr_flg[59] == 3 || app.scr_flg[59] == 6)
            {
                __setColor(app, 0xffffff);
                if (app.scr_flg[59] == 6)
                {
                    _fillRect(0, 0, 960, 494 + screen_ofy);
                }
                else
                {
                    _fillRect(0, 0, 960, 640);
                }
            }
        }
        // Effects are drawn only when some flag is set and bit 128 is clear.
        if (app.efe_draw_flg != 0 && ((app.efe_draw_flg & 128) == 0))
        {
            efe_draw(app);
        }
        // The frame is not drawn in phase 34 or while the history is shown.
        if (app.gamPha != 34 && app.rireki_disp_flg == 0)
        {
            cock_waku_draw(app, 0);
        }
        map_name_ctrl(app);
        if (app.top_msg_tbl_cnt > 0)
        {
            top_msg_draw(app);
        }
        if (app.rireki_disp_flg != 0)
        {
            rireki_draw(app);
        }
        if (twitter_req_stat != 0)
        {
            twitter_draw(app);
        }
        if (reward_req_stat != 0)
        {
            reward_draw(app);
        }
    }
}
