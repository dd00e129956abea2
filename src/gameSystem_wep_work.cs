/*
 * Stores the party's weapons in the shared short array app.scr_hensu and draws the menu bust
 * portrait. Each weapon instance is an eight-word record at 2040 + 8 * (index - 1), addressed by a
 * 1-based index; a word 0 of -1 marks a free record, and get_wep_param and set_wep_param pack the
 * attack level, signed byte values and four slot types into words 1 to 7. The owned list at
 * 1860..2009 holds one word per weapon, with item number minus 100 in the low byte and record
 * index in the high byte, and is kept packed to the front so the first -1 ends it. Equipped
 * weapons keep the item number at 675 + chr and the record index at 1855 + chr, and any list index
 * of 180 or more selects those instead. add_have_wep_item first frees unreferenced records through
 * wep_work_err_chk and then allocates, del_have_wep_item clears and compacts, and the name,
 * colour, slot and attack helpers all decode an entry the same way before reading the record.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public partial class gameSystem {

    /// <summary>
    /// Draws a character bust: first the body pattern, then an expression overlay and, for chr
    /// below 5, a second overlay picked from the same expression row. Pattern numbers are offsets
    /// from the character's base pattern chara. The body is drawn with the caller's alpha, while
    /// both overlays are drawn at 100.
    /// </summary>
    void menu_bup_draw(GameLib app, int x, int y, int chr, int hyoujyou, int tere, int alpha)
    {
        // Each row is {n, n} for n 0..4, so hyoujyou must be 0..4. Column 0 picks the face overlay
        // and column 1 picks the open overlay, and 0 in either column means that overlay is not
        // drawn.
        int[,] face_ptn_tbl = new int[,]{	{0,0},
						    {1,1},
						    {2,2},
						    {3,3},
						    {4,4} };

        int chara;
        int open;
        int hyousyou_ptn;
        int temonokw;

        open = -1;

        chara = stat_bup_start_tbl[chr];
        // When chr is 1, scr_hensu[2] is at least 85 and scr_hensu[460] is neither 1 nor 31, base
        // pattern 1309 replaces the table entry. The same test later switches the position row to
        // 8.
        if (chr == 1 && app.scr_hensu[2] >= 85 && app.scr_hensu[460] != 1 && app.scr_hensu[460] != 31)
        {
            chara = 1309;
        }

        int chk_chara_ptn = app.all_idx[chara];

        // Returns without drawing anything while the image that holds this character's patterns
        // has no entry (-1).
        if (shared_data.all_img[chk_chara_ptn] == -1)
            return;

        // The body is pattern chara + 53 for every character except chr 5, whose body is the base
        // pattern itself.
        if (chr != 5)
            draw_ptn_sub2(app, chara + 53, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        else
            draw_ptn_sub2(app, chara, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);

        int posx, posy;

        // chr 5 and above take their expression directly as chara + hyoujyou + 1, so hyoujyou 0
        // gives chara + 1.
        if (chr >= 5)
        {
            hyousyou_ptn = chara + hyoujyou + 1;
            if (hyousyou_ptn >= 0)
            {

                // Offsets come from the row for the currently selected held item, whose number
                // less 31 indexes otomon_hyoujyou_ofs_tbl. Columns 2 and 3 hold x and y.
                posx = x + otomon_hyoujyou_ofs_tbl[app.have_item_list[app.itemIdx] - 31][2];
                posy = y + otomon_hyoujyou_ofs_tbl[app.have_item_list[app.itemIdx] - 31][3];

                draw_ptn_sub2(app, hyousyou_ptn, posx, posy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
        }
        else
        {
            temonokw = chr;
            if (chr == 1 && app.scr_hensu[2] >= 85 && app.scr_hensu[460] != 1 && app.scr_hensu[460] != 31)
            {
                temonokw = 8;
            }

            if (tere != 0)
            {
                // With tere set, the face comes from the block at offset 36, indexed by n itself,
                // so n 0 still draws a face. Example: hyoujyou 2 gives chara +
                // face_ptn_ofs_tbl[38].
                hyousyou_ptn = chara + face_ptn_ofs_tbl[36 + face_ptn_tbl[hyoujyou, 0]];
            }
            else
            {
                // Without tere, n 0 means no face, and n 1..4 maps to face_ptn_ofs_tbl[0..3].
                // Example: hyoujyou 2 gives chara + face_ptn_ofs_tbl[1].
                if (face_ptn_tbl[hyoujyou, 0] > 0)
                    hyousyou_ptn = chara + face_ptn_ofs_tbl[face_ptn_tbl[hyoujyou, 0] - 1];
                else
                    hyousyou_ptn = -1;
            }
            if (face_ptn_tbl[hyoujyou, 1] > 0)
            {
                // The open overlay uses the block at offset 18: for n 2 it is chara +
                // face_ptn_ofs_tbl[19].
                open = chara + face_ptn_ofs_tbl[18 + (face_ptn_tbl[hyoujyou, 1] - 1)];
            }

            if (hyousyou_ptn >= 0)
            {
                // Subtracting the difference between the first of the four values all_ptn keeps
                // for the body pattern and for the base pattern places the face relative to the
                // body that was actually drawn.
                posx = x + face_pos_tbl[temonokw][0] - (app.all_ptn[(chara + 53) * 4] - app.all_ptn[chara * 4]);
                posy = y + face_pos_tbl[temonokw][1];
                draw_ptn_sub2(app, hyousyou_ptn, posx, posy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }

            if (open >= 0)
            {
                posx = x + face_pos_tbl[temonokw][2] - (app.all_ptn[(chara + 53) * 4] - app.all_ptn[chara * 4]);
                posy = y + face_pos_tbl[temonokw][3];
                draw_ptn_sub2(app, open, posx, posy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Checks whether playing this gacha mode play_num times could push any prize item past 99
    /// held. Returns 0 when none would; otherwise returns the first such id in the low bits and the
    /// number of such items from bit 16 up.
    /// </summary>
    int get_have_seed_max(GameLib app, int mode, int play_num)
    {
        int i = 0;
        int j;
        int k;
        int wrk;
        int seed_num = 0;

        // One row per distinct prize id: column 0 is the id (-1 for a free row) and column 1 is
        // the largest per-prize count seen for it. Once all 50 rows hold other ids, a new id finds
        // no row and is not counted.
        int[,] chk_stock = new int[50, 2];

        for (i = 0; i < chk_stock.GetLength(0); i++)
        {
            chk_stock[i, 0] = -1;
            chk_stock[i, 1] = 0;
        }

        // Only prize groups whose weight in gatya_rare_tbl[3] is above 0 are scanned. Each inner
        // array holds pairs of id and count, hence the step of 2.
        for (wrk = 0; wrk < gatya_seed_item_tbl[mode].Length; wrk++)
        {
            if (gatya_rare_tbl[3][mode][wrk] > 0)
            {
                for (i = 0; i < gatya_seed_item_tbl[mode][wrk].Length; i++)
                {
                    for (j = 0; j < gatya_seed_item_tbl[mode][wrk][i].Length; j += 2)
                    {
                        // |  重複  |　　同じ種類　　　| 新規 |           

                        for (k = 0; k < chk_stock.GetLength(0); k++)
                        {
                            // A row matches in two cases. Either it already holds this id, whose
                            // count is raised if smaller, or it is a free row.
                            if ((chk_stock[k, 0] == gatya_seed_item_tbl[mode][wrk][i][j]) || (chk_stock[k, 0] == -1))
                            {
                                if ((chk_stock[k, 0] == -1) || (chk_stock[k, 1] < gatya_seed_item_tbl[mode][wrk][i][j + 1]))
                                {
                                    chk_stock[k, 0] = gatya_seed_item_tbl[mode][wrk][i][j];
                                    chk_stock[k, 1] = gatya_seed_item_tbl[mode][wrk][i][j + 1];
                                }
                                // Stops at the first matching or free row. Because rows fill from
                                // the front, an id is never stored twice.
                                break;
                            }

                        }
                    }
                }
            }
        }

        int over_cnt = 0;

        for (i = 0; i < chk_stock.GetLength(0); i++)
        {
            if (chk_stock[i, 0] != -1)
            {
                // The current holding of the id is read with mode 1 of get_have_item_num.
                wrk = get_have_item_num(app, chk_stock[i, 0], 1);
                // Adds the count once per play, i.e. count * play_num, as the worst case where
                // every play hands out this item.
                for (j = 0; j < play_num; j++)
                {
                    wrk += chk_stock[i, 1];
                }

                // Example: holding 95 with a count of 3 and 2 plays gives 95 + 6 = 101, which is
                // over 99 and counted.
                if (wrk > 99)
                {
                    if (seed_num == 0)
                        seed_num = chk_stock[i, 0];
                    over_cnt++;
                }
            }
        }

        //ガチャ対象アイテムでキャパオーバーの物が存在する場合
        if (seed_num != 0)
        {
            // Example: two overflowing ids, the first being 40, give (2 << 16) | 40 = 131112. The
            // caller recovers them with & 0xffff and >> 16.
            seed_num = (over_cnt << 16) | seed_num;
        }
        return seed_num;
    }

    /// <summary>
    /// Empties every one of the 150 owned-weapon records (word 0 -1, the other seven words 0) and
    /// every owned-list word (-1). Words from 2010 and 3240 on are not touched.
    /// </summary>
    void wep_work_init(GameLib app)
    {
        int i;

        for (i = 0; i < 150; i++)
        {
            app.scr_hensu[2040 + 8 * i] = -1;
            for (int j = 1; j < 8; j++)
            {
                app.scr_hensu[2040 + 8 * i + j] = 0;
            }
        }

        for (i = 0; i < 150; i++)
        {
            app.scr_hensu[1860 + i] = -1;
        }

    }

    /// <summary>
    /// Returns the 0-based position of the first free record, or -1 when all 150 are in use.
    /// Callers add 1 to get the record index that list words and get_wep_param use.
    /// </summary>
    int get_empty_wep_work(GameLib app)
    {
        int i;
        int place = -1;

        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[2040 + 8 * i] == -1)
            {
                place = i;
                break;
            }
        }
        return place;
    }

    /// <summary>
    /// Frees the record with 1-based index param_idx. Only indices 1..150 are acted on, because the
    /// word offset wrk must land in 0..1192.
    /// </summary>
    void wep_work_clr(GameLib app, int param_idx)
    {
        int j;

        int wrk = (param_idx - 1) * 8;

        if (wrk >= 0 && wrk < 1200)
        {
            app.scr_hensu[2040 + wrk] = -1;
            for (j = 1; j < 8; j++)
            {
                app.scr_hensu[2040 + wrk + j] = 0;
            }
        }
    }

    /// <summary>
    /// Counts the four slot-type fields (10..13) that hold a value above 0 other than 22. A
    /// param_idx outside 1..180 reads -1 for each field and so counts 0.
    /// </summary>
    int get_wep_slot_num(GameLib app, int param_idx)
    {
        int i, wrk;
        int slot_num = 0;

        for (i = 0; i < 4; i++)
        {
            wrk = get_wep_param(app, param_idx, (short)(10 + i));

            if (wrk > 0 && wrk != 22)
            {
                slot_num++;
            }
        }
        return slot_num;
    }

    /// <summary>
    /// Counts slots the same way as get_wep_slot_num; shop_have_wep_col_num and wep_name_draw go
    /// through this one.
    /// </summary>
    int shop_wep_slot_num(GameLib app, int param_idx)
    {
        int i, wrk;
        int slot_num = 0;

        for (i = 0; i < 4; i++)
        {
            wrk = get_wep_param(app, param_idx, (short)(10 + i));

            if (wrk > 0 && wrk != 22)
            {
                slot_num++;
            }
        }
        return slot_num;
    }

    /// <summary>
    /// Counts slot-type fields equal to 0, which chk_have_wep_slot_pos treats as an open slot. An
    /// invalid param_idx reads -1 and gives 0.
    /// </summary>
    int get_wep_slot_num_empty(GameLib app, int param_idx)
    {
        int i, wrk;
        int slot_num = 0;

        for (i = 0; i < 4; i++)
        {
            wrk = get_wep_param(app, param_idx, (short)(10 + i));

            if (wrk == 0)
            {
                slot_num++;
            }
        }
        return slot_num;
    }

    /// <summary>
    /// Frees every in-use record that neither an equipped weapon nor an owned-list word points at,
    /// so records lost by earlier removals can be reused. Only the first four characters' equipment
    /// protects a record here.
    /// </summary>
    void wep_work_err_chk(GameLib app)
    {
        int i, j, wrk;

        int[] chk = new int[150];

        for (i = 0; i < 4; i++)
        {
            // An equipped item counts as a weapon only when its number is in 100..179 and its
            // record index is above 0. chk is indexed by record index minus 1.
            if ((app.scr_hensu[675 + i] >= 100) && (app.scr_hensu[675 + i] < 180) && (app.scr_hensu[1855 + i] > 0))
            {
                chk[app.scr_hensu[1855 + i] - 1] = 1;
            }
        }

        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1860 + i] != -1)
            {
                // The high byte of an owned-list word is its 1-based record index, and 0 means the
                // entry has no record.
                wrk = (app.scr_hensu[1860 + i] >> 8) & 0x00ff;
                if (wrk > 0)
                {
                    chk[wrk - 1] = 1;
                }
            }
        }

        // The inner loop only stops early when j reaches i with chk[i] set, so j ends at 150
        // exactly for records nobody marked, and those are the ones freed.
        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[2040 + i * 8] != -1)
            {
                for (j = 0; j < 150; j++)
                {
                    if (j == i && chk[j] == 1)
                    {
                        break;
                    }
                }
                if (j >= 150)
                {
                    wep_work_clr(app, i + 1);
                }
            }
        }

    }

    /// <summary>
    /// For each position row, holds four values: x and y of the face overlay, then x and y of the
    /// open overlay, added to the draw origin by menu_bup_draw.
    /// </summary>
    short[][] face_pos_tbl;
    /// <summary>
    /// Pattern offsets from a character's base pattern: entries 0.. give faces without tere, 18..
    /// give open overlays and 36.. give faces with tere.
    /// </summary>
    short[] face_ptn_ofs_tbl;


    /// <summary>
    /// Builds a weapon name with inline markup: %C&lt;n&gt; selects the colour for the slot count
    /// and %C0 returns to the standard colour. Mode 2 gives the bare text, and any mode other than
    /// 0 or 2 colours it without the extra % delimiters. When atk_lv is not 0, a full-width plus
    /// and the level formatted by get_str_large_num are appended.
    /// </summary>
    string get_wep_name_code(GameLib app, int item_no, int atk_lv, int slot_num, int mode)
    {
        string data;

        if (atk_lv == 0)
        {
            if (mode == 0)
            {
                // Mode 0 also puts % around the name and one after the closing %C0, e.g.
                // "%C0%name%C0%".
                data = string.Format("%C{0}%{1}%C0%", col_idx_tbl[slot_num], item_nam_tbl[item_no]);
            }
            else if (mode == 2)
            {
                data = item_nam_tbl[item_no];
            }
            else
            {
                data = string.Format("%C{0}{1}%C0", col_idx_tbl[slot_num], item_nam_tbl[item_no]);
            }
        }
        else
        {
            if (mode == 0)
            {
                data = string.Format("%C{0}%{1}＋{2}%C0%", col_idx_tbl[slot_num], item_nam_tbl[item_no], get_str_large_num(app, atk_lv, 1));
            }
            else if (mode == 2)
            {
                data = string.Format("{0}＋{1}", item_nam_tbl[item_no], get_str_large_num(app, atk_lv, 1));
            }
            else
            {
                data = string.Format("%C{0}{1}＋{2}%C0", col_idx_tbl[slot_num], item_nam_tbl[item_no], get_str_large_num(app, atk_lv, 1));
            }
        }

        return data;
    }

    /// <summary>
    /// Looks up the item and record behind a list index and hands them to get_wep_name_code
    /// together with the record's attack level and slot count.
    /// </summary>
    string get_have_wep_name_code(GameLib app, int list_idx, int mode)
    {
        int item_no;
        int param_idx;
        int atk_lv;

        // Indices 180 and up name the equipment of character list_idx - 180. Anything equipped
        // there outside 100..179 becomes item 0 with record -1.
        if (list_idx >= 180)
        {
            list_idx -= 180;
            item_no = app.scr_hensu[675 + list_idx];
            if ((app.scr_hensu[675 + list_idx] >= 100) && (app.scr_hensu[675 + list_idx] < 180))
            {
                param_idx = app.scr_hensu[1855 + list_idx];
            }
            else
            {
                item_no = 0;
                param_idx = -1;
            }
        }
        else
        {
            // An owned-list word stores the item number minus 100 in its low byte, so 100 is added
            // back.
            item_no = (app.scr_hensu[1860 + list_idx] & 0x00ff) + 100;
            param_idx = (app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff;
        }

        // Field 1 is the 12-bit attack level. An invalid record index reads -1.
        atk_lv = get_wep_param(app, param_idx, 1);

        string data = get_wep_name_code(app, item_no, atk_lv, get_wep_slot_num(app, param_idx), mode);

        return data;
    }

    /// <summary>
    /// The name colour index is looked up by slot count, so col_idx_tbl needs five entries for
    /// counts 0..4.
    /// </summary>
    int get_have_wep_col_num(GameLib app, int param_idx)
    {
        return (col_idx_tbl[get_wep_slot_num(app, param_idx)]);
    }

    int shop_have_wep_col_num(GameLib app, int param_idx)
    {
        return (col_idx_tbl[shop_wep_slot_num(app, param_idx)]);
    }

    /// <summary>
    /// Draws a weapon name as plain text at x, y; colour comes from the current colour setting
    /// rather than from markup. col_mode 0 sets the colour from the slot count and afterwards
    /// restores both the text colour and the outline colour read at the start.
    /// </summary>
    void wep_name_draw(GameLib app, int list_idx, int x, int y, int col_mode, int mode)
    {
        int item_no;
        int param_idx;
        string data;
        int atk_lv;

        int bak_col = shared_data.now_col;
        int bak_fcol = app.huti_col;

        if (list_idx >= 180)
        {
            list_idx -= 180;
            item_no = app.scr_hensu[675 + list_idx];

            if (app.scr_hensu[675 + list_idx] >= 100 && app.scr_hensu[675 + list_idx] < 180)
            {
                param_idx = app.scr_hensu[1855 + list_idx];
            }
            else
            {
                item_no = 0;
                param_idx = -1;
            }
        }
        else
        {
            item_no = (app.scr_hensu[1860 + list_idx] & 0x00ff) + 100;
            param_idx = (app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff;
        }

        // A negative list_idx selects the shop colour helper. Both helpers count slots the same
        // way.
        if (col_mode == 0)
        {
            if (list_idx < 0)
            {
                __setColor(app, (col_tbl[shop_have_wep_col_num(app, param_idx)]));
            }
            else
            {
                __setColor(app, (col_tbl[get_have_wep_col_num(app, param_idx)]));
            }
        }

        if (list_idx < 0)
        {
            atk_lv = get_wep_param(app, param_idx, 1);
        }
        else
        {
            atk_lv = get_wep_param(app, param_idx, 1);
        }

        // Levels of 0 and below print the name alone; above 0 the full-width plus and the level
        // are added.
        if (atk_lv <= 0)
        {
            data = item_nam_tbl[item_no];
        }
        else
        {
            data = string.Format("{0}＋{1}", item_nam_tbl[item_no], get_str_large_num(app, atk_lv, 1));
        }

        drawString_sub(app, data, x, y, mode);

        if (col_mode == 0)
        {
            __setColor(app, bak_col);
            setHutiColor(app, bak_fcol);
        }
    }

    /// <summary>
    /// Finds the first of the four slots whose type field (10..13) equals mode and returns the
    /// value paired with that slot: fields 2..5, the high bytes of words 2..5. Returns -1 when no
    /// slot has that type. Example: slot field 11 equal to mode returns field 3.
    /// </summary>
    int get_wep_param_chk(GameLib app, int param_idx, int mode)
    {
        int wrk = -1;

        if (get_wep_param(app, param_idx, 10) == mode)
        {
            wrk = get_wep_param(app, param_idx, 2);
        }
        else if (get_wep_param(app, param_idx, 11) == mode)
        {
            wrk = get_wep_param(app, param_idx, 3);
        }
        else if (get_wep_param(app, param_idx, 12) == mode)
        {
            wrk = get_wep_param(app, param_idx, 4);
        }
        else if (get_wep_param(app, param_idx, 13) == mode)
        {
            wrk = get_wep_param(app, param_idx, 5);
        }

        return wrk;
    }

    /// <summary>
    /// Does the same search as get_wep_param_chk but returns 0 instead of -1 when no slot matches,
    /// so the result can be added without a check.
    /// </summary>
    int get_wep_param_chk2(GameLib app, int param_idx, int mode)
    {
        int wrk = 0;

        if (get_wep_param(app, param_idx, 10) == mode)
        {
            wrk = get_wep_param(app, param_idx, 2);
        }
        else if (get_wep_param(app, param_idx, 11) == mode)
        {
            wrk = get_wep_param(app, param_idx, 3);
        }
        else if (get_wep_param(app, param_idx, 12) == mode)
        {
            wrk = get_wep_param(app, param_idx, 4);
        }
        else if (get_wep_param(app, param_idx, 13) == mode)
        {
            wrk = get_wep_param(app, param_idx, 5);
        }

        return wrk;
    }

    /// <summary>
    /// Reads one field of record param_idx (1-based, 1..180); any other index or an unknown field
    /// number gives -1. Field 0 is word 0, 1 is the low 12 bits of word 1 and 14 its top 4 bits.
    /// Fields 2..5 are the high bytes and 6..9 the low bytes of words 2..5, while 10/11 and 12/13
    /// are the high/low bytes of words 6 and 7.
    /// </summary>
    int get_wep_param(GameLib app, int param_idx, int mode)
    {
        int data = -1;

        int idx = param_idx - 1;

        // Indices 151..180 reach the records that shop_wep_data_set writes from word 3240 on.
        if (idx >= 0 && idx < 180)
        {
            idx = 2040 + (idx * 8);

            switch (mode)
            {
                case 0:
                    data = app.scr_hensu[idx];
                    break;
                case 1:
                    // Masked, so the level is 0..4095 and never negative.
                    data = app.scr_hensu[idx + 1] & 0x0fff;
                    break;
                case 14:
                    data = (app.scr_hensu[idx + 1] >> 12) & 0x000f;
                    break;
                case 2:
                    data = (app.scr_hensu[idx + 2] >> 8) & 0x00ff;
                    // Byte fields are signed: a stored byte 0xFE reads back as -2.
                    data = (sbyte)data;
                    break;
                case 6:
                    data = app.scr_hensu[idx + 2] & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 3:
                    data = (app.scr_hensu[idx + 3] >> 8) & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 7:
                    data = app.scr_hensu[idx + 3] & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 4:
                    data = (app.scr_hensu[idx + 4] >> 8) & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 8:
                    data = app.scr_hensu[idx + 4] & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 5:
                    data = (app.scr_hensu[idx + 5] >> 8) & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 9:
                    data = app.scr_hensu[idx + 5] & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 10:
                    data = (app.scr_hensu[idx + 6] >> 8) & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 11:
                    data = app.scr_hensu[idx + 6] & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 12:
                    data = (app.scr_hensu[idx + 7] >> 8) & 0x00ff;
                    data = (sbyte)data;
                    break;
                case 13:
                    data = app.scr_hensu[idx + 7] & 0x00ff;
                    data = (sbyte)data;
                    break;
            }
        }
        return data;
    }

    /// <summary>
    /// Writes one field of record param_idx using the layout of get_wep_param, keeping every other
    /// bit of the word. Only a lower bound on the index is checked. The value is cut to the field's
    /// width: 12 bits for field 1, 4 bits for field 14 and 8 bits for the byte fields.
    /// </summary>
    void set_wep_param(GameLib app, int param_idx, int mode, int value)
    {
        int idx = param_idx - 1;

        if (idx >= 0)
        {
            idx = 2040 + (idx * 8);

            int temp;

            switch (mode)
            {
                case 0:
                    app.scr_hensu[idx] = (short)value;
                    break;
                case 1:
                    app.scr_hensu[idx + 1] = (short)((value & 0x0fff) | (app.scr_hensu[idx + 1] & 0xf000));
                    break;
                case 14:
                    app.scr_hensu[idx + 1] = (short)((value & 0x000f) << 12 | (app.scr_hensu[idx + 1] & 0x0fff));
                    break;
                case 2:
                    temp = (sbyte)(app.scr_hensu[idx + 2] & 0x00ff);
                    // temp holds the low byte, sign-extended; masking it with 0xff again restores
                    // that byte unchanged next to the new high byte. Example: value -3 puts 0xFD
                    // in the high byte.
                    app.scr_hensu[idx + 2] = (short)(((sbyte)value & 0x00ff) << 8 | temp & 0x00ff);
                    break;
                case 6:
                    temp = (sbyte)((app.scr_hensu[idx + 2] >> 8) & 0x00ff);
                    // The same pattern for a low-byte field: the high byte is kept and the new
                    // value's low 8 bits go below it.
                    app.scr_hensu[idx + 2] = (short)((temp & 0x00ff) << 8 | (sbyte)value & 0x00ff);
                    break;
                case 3:
                    temp = (sbyte)(app.scr_hensu[idx + 3] & 0x00ff);
                    app.scr_hensu[idx + 3] = (short)(((sbyte)value & 0x00ff) << 8 | temp & 0x00ff);
                    break;
                case 7:
                    temp = (sbyte)((app.scr_hensu[idx + 3] >> 8) & 0x00ff);
                    app.scr_hensu[idx + 3] = (short)((temp & 0x00ff) << 8 | (sbyte)value & 0x00ff);
                    break;
                case 4:
                    temp = (sbyte)(app.scr_hensu[idx + 4] & 0x00ff);
                    app.scr_hensu[idx + 4] = (short)(((sbyte)value & 0x00ff) << 8 | temp & 0x00ff);
                    break;
                case 8:
                    temp = (sbyte)((app.scr_hensu[idx + 4] >> 8) & 0x00ff);
                    app.scr_hensu[idx + 4] = (short)((temp & 0x00ff) << 8 | (sbyte)value & 0x00ff);
                    break;
                case 5:
                    temp = (sbyte)(app.scr_hensu[idx + 5] & 0x00ff);
                    app.scr_hensu[idx + 5] = (short)(((sbyte)value & 0x00ff) << 8 | temp & 0x00ff);
                    break;
                case 9:
                    temp = (sbyte)((app.scr_hensu[idx + 5] >> 8) & 0x00ff);
                    app.scr_hensu[idx + 5] = (short)((temp & 0x00ff) << 8 | (sbyte)value & 0x00ff);
                    break;
                case 10:
                    temp = (sbyte)(app.scr_hensu[idx + 6] & 0x00ff);
                    app.scr_hensu[idx + 6] = (short)(((sbyte)value & 0x00ff) << 8 | temp & 0x00ff);
                    break;
                case 11:
                    temp = (sbyte)((app.scr_hensu[idx + 6] >> 8) & 0x00ff);
                    app.scr_hensu[idx + 6] = (short)((temp & 0x00ff) << 8 | (sbyte)value & 0x00ff);
                    break;
                case 12:
                    temp = (sbyte)(app.scr_hensu[idx + 7] & 0x00ff);
                    app.scr_hensu[idx + 7] = (short)(((sbyte)value & 0x00ff) << 8 | temp & 0x00ff);
                    break;
                case 13:
                    temp = (sbyte)((app.scr_hensu[idx + 7] >> 8) & 0x00ff);
                    app.scr_hensu[idx + 7] = (short)((temp & 0x00ff) << 8 | (sbyte)value & 0x00ff);
                    break;
            }
        }
    }

    /// <summary>
    /// Attack of the weapon character chr has equipped. Mode 1 gives the item's base attack from
    /// wep_str_tbl and mode 2 the record's level alone. Mode 0 adds base, level and the character's
    /// four bonus words, and any other mode gives base plus level. Example: base 20, level 5 and
    /// bonuses 1 + 2 + 0 + 0 give 28, 20 and 5 for modes 0, 1 and 2.
    /// </summary>
    int get_equ_wep_atk(GameLib app, int chr , int mode)
    {
        int n;
        int atk_wrk;
        int data = 0;

        n = app.scr_hensu[675 + chr];

        if ((n >= 100) && (n < 180))
        {
            if (mode != 2)
            {
                data += wep_str_tbl[n - 100];
            }

            // Without a record (index 0 or less) the level part is skipped, so mode 2 returns 0.
            if ((app.scr_hensu[1855 + chr] > 0) && (mode != 1))
            {
                atk_wrk = get_wep_param(app, app.scr_hensu[1855 + chr], 1);

                if (mode == 2)
                {
                    data = atk_wrk;
                }
                else
                {
                    data += atk_wrk;
                }
            }
        }

        if (mode == 0)
        {
            // The bonuses are added in mode 0 even when no weapon is equipped.
            data += app.scr_hensu[635 + chr] + app.scr_hensu[723 + chr] + app.scr_hensu[1097 + chr] + app.scr_hensu[1129 + chr];
        }

        return data;
    }

    /// <summary>
    /// Works the same as the three-argument overload, but add_lv is added to the level first,
    /// giving the result for a level that many steps higher.
    /// </summary>
    int get_equ_wep_atk(GameLib app, int chr, int mode,int add_lv)
    {
        int n;
        int atk_wrk;
        int data = 0;

        n = app.scr_hensu[675 + chr];

        if ((n >= 100) && (n < 180))
        {
            if (mode != 2)
            {
                data += wep_str_tbl[n - 100];
            }

            if ((app.scr_hensu[1855 + chr] > 0) && (mode != 1))
            {
                atk_wrk = get_wep_param(app, app.scr_hensu[1855 + chr], 1);
                atk_wrk = atk_wrk + add_lv;

                if (mode == 2)
                {
                    data = atk_wrk;
                }
                else
                {
                    data += atk_wrk;
                }
            }
        }

        if (mode == 0)
        {
            data += app.scr_hensu[635 + chr] + app.scr_hensu[723 + chr] + app.scr_hensu[1097 + chr] + app.scr_hensu[1129 + chr];
        }

        return data;
    }

    /// <summary>
    /// Attack for an item number and record index given directly, without character bonuses. Modes
    /// 1 and 2 give base only and level + add_lv only, other modes their sum, and items outside
    /// 100..179 give 0.
    /// </summary>
    int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
    {
        int atk_wrk = 0;

        if ((wep >= 100) && (wep < 180))
        {
            if (mode != 2)
            {
                atk_wrk += wep_str_tbl[wep - 100];
            }

            if ((param > 0) && (mode != 1))
            {
                int atk_wrk2 = get_wep_param(app, param, 1);
                atk_wrk2 = atk_wrk2 + add_lv;

                if (mode == 2)
                {
                    atk_wrk = atk_wrk2;
                }
                else
                {
                    atk_wrk += atk_wrk2;
                }
            }
        }
        return atk_wrk;
    }

    /// <summary>
    /// Same computation as get_wep_atk, used by get_shop_wep_atk.
    /// </summary>
    int shop_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
    {
        int atk_wrk = 0;

        if ((wep >= 100) && (wep < 180))
        {
            if (mode != 2)
            {
                atk_wrk += wep_str_tbl[wep - 100];
            }

            if ((param > 0) && (mode != 1))
            {
                int atk_wrk2 = get_wep_param(app, param, 1);
                atk_wrk2 = atk_wrk2 + add_lv;

                if (mode == 2)
                {
                    atk_wrk = atk_wrk2;
                }
                else
                {
                    atk_wrk += atk_wrk2;
                }
            }
        }
        return atk_wrk;
    }

    /// <summary>
    /// Decodes list_idx like the name helpers (180 and up for equipment, below that for the owned
    /// list) and returns get_wep_atk with no extra levels.
    /// </summary>
    int get_have_wep_atk(GameLib app, int list_idx, int mode)
    {
        int wep;
        int param;
        int data = 0;

        if (list_idx >= 180)
        {
            wep = app.scr_hensu[675 + (list_idx - 180)];
            param = app.scr_hensu[1855 + (list_idx - 180)];
        }
        else
        {
            wep = (app.scr_hensu[1860 + list_idx] & 0x00ff) + 100;
            param = (app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff;
        }

        data = get_wep_atk(app, wep, param, mode, 0);

        return data;
    }

    /// <summary>
    /// Reads only from the list words: shop entries written by shop_wep_data_set sit at 1860 + 150
    /// + n, so their list_idx is 150 + n.
    /// </summary>
    int get_shop_wep_atk(GameLib app, int list_idx, int mode)
    {
        int wep;
        int param;
        int data = 0;

        wep = (app.scr_hensu[1860 + list_idx] & 0x00ff) + 100;
        param = (app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff;

        data = shop_wep_atk(app, wep, param, mode, 0);

        return data;
    }

    int get_have_wep_atk(GameLib app, int list_idx, int mode, int add_lv)
    {
        int wep;
        int param;
        int data = 0;

        if (list_idx >= 180)
        {
            wep = app.scr_hensu[675 + (list_idx - 180)];
            param = app.scr_hensu[1855 + (list_idx - 180)];
        }
        else
        {
            wep = (app.scr_hensu[1860 + list_idx] & 0x00ff) + 100;
            param = (app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff;
        }

        data = get_wep_atk(app, wep, param, mode, add_lv);

        return data;
    }

    /// <summary>
    /// Counts the weapons that take up capacity: equipment with a record across six characters,
    /// plus owned-list entries up to the first -1. One is taken off for each soubi_wep_chk_tbl row
    /// whose variable is set and below its bound.
    /// </summary>
    int get_have_wep_num(GameLib app)
    {
        int i;
        int num = 0;

        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[675 + i] != -1 && app.scr_hensu[1855 + i] > 0)
            {
                num++;
            }
        }

        // Relies on the list being packed; del_have_wep_item keeps it that way.
        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1860 + i] == -1)
            {
                break;
            }
            num++;
        }

        for (i = 0; i < 4; i++)
        {
            if (soubi_wep_chk_tbl[i][0] != 0 && app.scr_hensu[soubi_wep_chk_tbl[i][0]] < soubi_wep_chk_tbl[i][1])
            {
                num--;
            }
        }

        return num;
    }

    /// <summary>
    /// Counts weapons of one item number. Mode 0 includes equipped ones that have a record, and
    /// every mode counts owned-list entries whose low byte equals item_no - 100.
    /// </summary>
    int get_have_wep_num(GameLib app, int item_no, int mode)
    {
        int i;
        int num = 0;

        if (mode == 0)
        {
            for (i = 0; i < 6; i++)
            {
                if (app.scr_hensu[675 + i] == item_no && app.scr_hensu[1855 + i] > 0)
                {
                    num++;
                }
            }
        }

        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1860 + i] == -1)
            {
                break;
            }
            if ((app.scr_hensu[1860 + i] & 0x00ff) == item_no - 100)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Tells whether the weapon at idx (owned-list entry or, from 180 on, equipment) has a slot of
    /// type slot_type, which must be 1..21 to ever match. Any other idx returns false.
    /// </summary>
    bool chk_have_wep_slot(GameLib app, int idx, int slot_type)
    {
        int i;
        int wrk = -1;
        int param_idx;
        bool ret = false;

        // Indices at or past the first free list word are rejected, so only occupied owned entries
        // are read.
        if (idx < get_have_wep_list_top(app) || idx >= 180)
        {
            if (idx >= 180)
            {
                param_idx = app.scr_hensu[1855 + (idx - 180)];
            }
            else
            {
                param_idx = (app.scr_hensu[1860 + idx] >> 8) & 0x00ff;
            }

            for (i = 0; i < 4; i++)
            {
                wrk = get_wep_param(app, param_idx, 10 + i);

                if (wrk > 0 && wrk < 22 && wrk == slot_type)
                {
                    ret = true;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the position 0..3 of the first slot holding slot_type, or -1. Unlike
    /// chk_have_wep_slot it also accepts 0, so slot_type 0 finds the first open slot.
    /// </summary>
    int chk_have_wep_slot_pos(GameLib app, int idx, int slot_type)
    {
        int i;
        int wrk = -1;
        int param_idx;
        int ret = -1;

        if (idx < get_have_wep_list_top(app) || idx >= 180)
        {
            if (idx >= 180)
            {
                param_idx = app.scr_hensu[1855 + (idx - 180)];
            }
            else
            {
                param_idx = (app.scr_hensu[1860 + idx] >> 8) & 0x00ff;
            }

            for (i = 0; i < 4; i++)
            {
                wrk = get_wep_param(app, param_idx, 10 + i);

                if (wrk >= 0 && wrk < 22 && wrk == slot_type)
                {
                    ret = i;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns how many entries the packed owned list holds, which is also where the next entry
    /// goes. It is 150 when the list is full.
    /// </summary>
    int get_have_wep_list_top(GameLib app)
    {
        int i;
        int data = 150;
        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1860 + i] == -1)
            {
                data = i;
                break;
            }
        }

        return data;
    }

    /// <summary>
    /// Finds the owned-list position whose whole word, record byte included and read as an unsigned
    /// 16-bit value, equals item. Returns -1 when there is none.
    /// </summary>
    int get_have_wep_list_idx(GameLib app, int item)
    {
        int i;
        int data = -1;
        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1860 + i] != -1 && (app.scr_hensu[1860 + i] & 0x0000ffff) == item)
            {
                data = i;
                break;
            }
        }
        return data;
    }

    /// <summary>
    /// Adds an owned weapon and returns its list position, or -1 when capacity or free records run
    /// out. Mode 0 makes a new record from para; any other mode only writes a list word for an
    /// existing record.
    /// </summary>
    int add_have_wep_item(GameLib app, int item, int mode, params short[] para)
    {
        int place;
        int param_idx;
        int data = -1;
        int top;

        short[] wep_para = new short[8];

        if (mode == 0)
        {
            // Frees orphaned records before searching for a free one, so records no list word or
            // equipment refers to are reused.
            wep_work_err_chk(app);
        }

        // Capacity counts equipped and owned weapons as get_have_wep_num does, and the new one
        // must still fit under get_now_wep_have_max.
        if (get_have_wep_num(app) + 1 <= get_now_wep_have_max(app))
        {

            top = get_have_wep_list_top(app);

            if (mode == 0)
            {
                param_idx = item & 0x0000ffff;
                place = get_empty_wep_work(app);

                if (place >= 0 && top >= 0)
                {
                    // Word 0 stays 0 rather than -1, which is what marks the record as in use.
                    wep_para[0] = 0;
                    wep_para[1] = 0;
                    wep_para[2] = 0;
                    wep_para[3] = 0;
                    wep_para[4] = 0;
                    wep_para[5] = 0;
                    wep_para[6] = 0;
                    wep_para[7] = 0;

                    if (para.Length > 0)
                    {

                        // para[0] is the attack level, kept to 12 bits. The following pairs
                        // (para[1], para[2]) .. (para[7], para[8]) each give a slot type for
                        // fields 10..13 and that slot's value for fields 2..5.
                        wep_para[1] = (short)(para[0] & 0xfff);//攻撃力

                        if (para.Length > 1)
                        {
                            wep_para[2] = (short)((sbyte)para[2] << 8);//傷補正
                            wep_para[6] |= (short)((sbyte)(para[1] & 0xff) << 8);//傷補正
                        }

                        if (para.Length > 3)
                        {
                            wep_para[3] = (short)((sbyte)para[4] << 8);//傷補正
                            wep_para[6] |= (sbyte)((para[3]) & 0xff);//傷補正
                        }

                        if (para.Length > 5)
                        {
                            wep_para[4] = (short)((sbyte)para[6] << 8);//傷補正
                            wep_para[7] |= (short)((sbyte)(para[5] & 0xff) << 8);//傷補正
                        }

                        if (para.Length > 7)
                        {
                            wep_para[5] = (short)((sbyte)para[8] << 8);//傷補正
                            wep_para[7] |= (sbyte)((para[7]) & 0xff);//傷補正
                        }
                    }

                    // The eight words go to free record place.
                    System.Array.Copy(wep_para, 0, app.scr_hensu, 2040 + (place * 8), wep_para.Length);

                    place++;
                    // place + 1 is the 1-based record index kept in the high byte. Example: item
                    // 105 in free record 3 is stored as (4 << 8) | 5 = 1029.
                    app.scr_hensu[1860 + top] = (short)((place & 0x00ff) << 8 | ((param_idx - 100) & 0x00ff));

                    data = top;
                }
            }
            else
            {
                // Here item carries the record index in its high 16 bits and the item number in
                // its low 16 bits, and no record is allocated or checked.
                param_idx = item & 0x0000ffff;
                place = (item >> 16) & 0x0000ffff;
                app.scr_hensu[1860 + top] = (short)((place & 0x00ff) << 8 | ((param_idx - 100) & 0x00ff));
                data = top;
            }

        }
        return data;
    }

    /// <summary>
    /// Writes a shop weapon record for shop position param_idx (0-based) and its list word, then
    /// returns param_idx, or -1 when it is negative. The record is built from para the same way
    /// add_have_wep_item builds one.
    /// </summary>
    int shop_wep_data_set(GameLib app, int item, int param_idx, params short[] para)
    {
        int place;
        int ret = -1;

        short[] wep_para = new short[8];
        place = item & 0x0000ffff;

        if (param_idx >= 0)
        {
            wep_para[0] = 0;
            wep_para[1] = 0;
            wep_para[2] = 0;
            wep_para[3] = 0;
            wep_para[4] = 0;
            wep_para[5] = 0;
            wep_para[6] = 0;
            wep_para[7] = 0;

            if (para.Length > 0)
            {

                wep_para[1] = (short)(para[0] & 0xfff);//攻撃力

                if (para.Length > 1)
                {
                    wep_para[2] = (short)((sbyte)para[2] << 8);//傷補正
                    wep_para[6] |= (short)((sbyte)(para[1] & 0xff) << 8);//傷補正
                }

                if (para.Length > 3)
                {
                    wep_para[3] = (short)((sbyte)para[4] << 8);//傷補正
                    wep_para[6] |= (sbyte)((para[3]) & 0xff);//傷補正
                }

                if (para.Length > 5)
                {
                    wep_para[4] = (short)((sbyte)para[6] << 8);//傷補正
                    wep_para[7] |= (short)((sbyte)(para[5] & 0xff) << 8);//傷補正
                }

                if (para.Length > 7)
                {
                    wep_para[5] = (short)((sbyte)para[8] << 8);//傷補正
                    wep_para[7] |= (sbyte)((para[7]) & 0xff);//傷補正
                }
            }

            // 3240 + param_idx * 8 equals 2040 + (param_idx + 150) * 8, so the record becomes
            // 1-based record param_idx + 151 for get_wep_param. Example: position 4 writes words
            // 3272..3279 as record 155.
            System.Array.Copy(wep_para, 0, app.scr_hensu, 3240 + (param_idx * 8), wep_para.Length);

            param_idx++;
            // After the increment, 2010 + param_idx - 1 is 1860 + 150 + the original position,
            // just past the owned list. It stores record param_idx + 150 and the item number minus
            // 100.
            app.scr_hensu[2010 + param_idx - 1] = (short)(((param_idx + 150) & 0x00ff) << 8 | ((place - 100) & 0x00ff));

            ret = param_idx - 1;
        }
        return ret;
    }


    /// <summary>
    /// Indexed by slot count from get_wep_slot_num, so all five counts 0..4 must be present. With
    /// every entry 0, every name uses colour 0.
    /// </summary>
    int[] col_idx_tbl = { 0, 0, 0, 0, 0 };	// スロット数 0..4 の名前の色 (%C0 = 標準色)

    /// <summary>
    /// get_have_wep_num reads only the first two columns of each row, and a row with variable index
    /// 0 is skipped.
    /// </summary>
    int[][] soubi_wep_chk_tbl = { new int[] { 0, 0, 0 }, new int[] { 0, 0, 0 }, new int[] { 0, 0, 0 }, new int[] { 0, 0, 0 } };	// {変数, 下限, アイテム} 0: 条件なし



    /// <summary>
    /// Fills app.have_item_list with the item numbers 100..179 whose item_shop_tbl entry shares a
    /// bit with shop_id, and sets have_item_list_max to how many there are.
    /// </summary>
    void shop_wep_list_init(GameLib app, int shop_id)
    {
        int i;

        app.have_item_list_max = 0;

        for (i = 100; i < 180; i++)
        {
            if ((item_shop_tbl[i] & shop_id) != 0)
            {
                app.have_item_list[app.have_item_list_max++] = (short)i;
            }
        }

    }

    /// <summary>
    /// Rolls stock for seven shops, one per bit 0..6, with three weapons each taken at random from
    /// that shop's list. Afterwards it zeroes scr_hensu[4320..4329].
    /// </summary>
    void shop_random_wep_reset(GameLib app)
    {
        int i, j, cnt;

        for (j = 0; j < 7; j++)
        {
            // scr_hensu[899] is capped per shop at j * 15 (shop 2 allows at most 30), and the
            // capped value goes to btl_wep_get as its count argument.
            cnt = app.scr_hensu[899];

            int cnt_lmt = (j * 15);
            if (cnt_lmt > 100)
                cnt_lmt = 100;

            if (cnt > cnt_lmt)
                cnt = cnt_lmt;

            shop_wep_list_init(app, 1 << j);

            for (i = 0; i < 3; i++)
            {
                // The last argument runs -1, -2 .. -21, one distinct negative number for each of
                // the 21 draws.
                btl_wep_get(app, app.have_item_list[((int)srnd(app) % app.have_item_list_max)], cnt, 1, (j * 3 + i + 1) * -1);
            }
        }

        for (j = 0; j < 10; j++)
        {
            app.scr_hensu[4320 + j] = 0;
        }
    }

    /// <summary>
    /// Removes owned-list entry list_idx and moves later entries forward so the list stays packed
    /// with its order kept. Mode 0 also frees the entry's record, and any other mode leaves the
    /// record for reuse, e.g. by equipment.
    /// </summary>
    void del_have_wep_item(GameLib app, int list_idx, int mode)
    {
        int i, j, wrk;

        if (list_idx >= 0 && app.scr_hensu[1860 + list_idx] != -1)
        {
            if (mode == 0)
            {
                // Record byte 0 gives wrk -8 and record bytes above 150 give wrk 1200 or more, so
                // in those cases nothing is freed.
                wrk = ((((app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff)) - 1) * 8;

                if (wrk >= 0 && wrk < 1200)
                {
                    app.scr_hensu[2040 + wrk] = -1;
                    for (j = 1; j < 8; j++)
                    {
                        app.scr_hensu[2040 + wrk + j] = 0;
                    }
                }
            }

            app.scr_hensu[1860 + list_idx] = -1;

            // Each hole is filled by the next used entry after it. Example: [A, B, C, -1] with B
            // removed becomes [A, C, -1, -1].
            for (i = list_idx; i < 150; i++)
            {
                if (app.scr_hensu[1860 + i] == -1)
                {
                    for (j = i + 1; j < 150; j++)
                    {
                        if (app.scr_hensu[1860 + j] != -1)
                        {
                            wrk = app.scr_hensu[1860 + i];
                            app.scr_hensu[1860 + i] = app.scr_hensu[1860 + j];
                            app.scr_hensu[1860 + j] = (short)wrk;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits removal into two calls: mode 0 clears one entry (and frees its record) without
    /// compacting, and any other mode only compacts the whole list. Several mode 0 calls can run
    /// first so that positions do not shift, followed by one compacting call.
    /// </summary>
    void del_have_wep_item_list(GameLib app, int list_idx, int mode)
    {
        int i, j, wrk;

        if (mode == 0)
        {
            if (list_idx >= 0 && app.scr_hensu[1860 + list_idx] != -1)
            {
                wrk = ((((app.scr_hensu[1860 + list_idx] >> 8) & 0x00ff)) - 1) * 8;

                if (wrk >= 0 && wrk < 1200)
                {
                    app.scr_hensu[2040 + wrk] = -1;
                    for (j = 1; j < 8; j++)
                    {
                        app.scr_hensu[2040 + wrk + j] = 0;
                    }
                }

                app.scr_hensu[1860 + list_idx] = -1;
            }
        }
        else
        {
            // Same compaction as del_have_wep_item, starting from position 0 so that every hole is
            // closed.
            for (i = 0; i < 150; i++)
            {
                if (app.scr_hensu[1860 + i] == -1)
                {
                    for (j = i + 1; j < 150; j++)
                    {
                        if (app.scr_hensu[1860 + j] != -1)
                        {
                            wrk = app.scr_hensu[1860 + i];
                            app.scr_hensu[1860 + i] = app.scr_hensu[1860 + j];
                            app.scr_hensu[1860 + j] = (short)wrk;
                            break;
                        }
                    }
                }
            }
        }
    }

}
