/*
 * Draws each fighter's status and stat-change icons in battle and keeps the state behind them:
 * checks whether a fighter can be targeted, runs the per-status counters that decide when an
 * effect ends, and applies capped changes to agl, str, def and mnd. para_chg_dat_set changes a
 * stat total, sets that stat's up/down flag pair through btl_stat_flg_set, restarts its counter
 * with stat_counter_set and requests a popup with dam_draw_req. btl_stat_ptn_draw later reads
 * those totals and flags to choose which icons to draw. stat_counter_reset advances a counter on
 * each check. Once the counter reaches its start count, it rolls srnd against a falling threshold,
 * and on success it clears the status and zeroes the counter through stat_counter_set. All state
 * lives in GameLib arrays indexed by fighter idx: idx below btl_ply_max is a player, and any
 * higher idx is a monster whose data row is idx - btl_ply_max.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Increase flag bit for each stat, in the order agl, str, def, mnd; para_chg_dat_set sets
    /// these same bits through btl_stat_flg_set.
    /// </summary>
    int[] stat_up_flg_list = { 1, 2, 4, 8 };
    /// <summary>
    /// Decrease flag bit for each stat, in the same order as stat_up_flg_list, so index i of both
    /// lists refers to the same stat.
    /// </summary>
    int[] stat_down_flg_list = { 16, 32, USER_KEY_BUTTON_MAX, 128 };
    /// <summary>
    /// Pattern drawn as the stat's own icon in the stat-change group of btl_stat_ptn_draw, one
    /// entry per stat in the order of the flag lists.
    /// </summary>
    int[] stat_icon_list = new int[4];
    /// <summary>
    /// Icon pattern for each entry of stat_darw_list; btl_stat_ptn_draw indexes both with the same
    /// i.
    /// </summary>
    short[] stat_darw_icon_tbl = new short[24];
    /// <summary>
    /// Icon pattern for each entry of stat_taisei_darw_list; btl_stat_ptn_draw indexes both with
    /// the same i.
    /// </summary>
    short[] stat_taisei_darw_icon_tbl = new short[27];


    /// <summary>
    /// Draws fighter idx's icons at x, y from the stat bitmask. The icons fall into two groups:
    /// status icons (counted in t) and stat changes (counted in r). The counts are taken first so
    /// that the layout can be aligned before anything is drawn. This is why every draw condition
    /// below has a matching counting test above.
    /// </summary>
    void btl_stat_ptn_draw(gameSystem.GameLib app, int idx, int x, int y, int stat)
    {
        int i, j, k, l, m, n, o, p, q, r, t, u;
        // Icons per row: 3 for players, raised to 4 for monsters.
        int max = 3;
        int t_flg = 0;
        // Icon pattern for each stat's change size, the magnitude divided by 25. The order
        // agl, str, def, mnd must also be followed by stat_up_flg_list, stat_down_flg_list and
        // stat_icon_list.
        int[] z = new int[4];

        //ステータス変動表示
        z[0] = Math.Abs(app.btl_chr_add_agl[idx] / 25);
        z[1] = Math.Abs(app.btl_chr_add_str[idx] / 25);
        z[2] = Math.Abs(app.btl_chr_add_def[idx] / 25);
        z[3] = Math.Abs(app.btl_chr_add_mnd[idx] / 25);
        if (idx >= app.btl_ply_max)
        {
            max = 4;
        }

        // m is the running cell index shared by both loops and by every flag block after them, so
        // each icon takes the next cell, m % max across and m / max down.
        m = 0;
        r = st_icon_draw_num_get(app, stat, 0, idx);      // 上昇
        t = st_icon_draw_num_get(app, stat, 1, idx);       // 下降
        t += st_icon_draw_num_get(app, stat, 2, idx);          // 成功&失敗

        // This chain repeats, in the same order, the tests of the draw blocks for patterns 120,
        // 119, 118, 116, 29 and 107/109 below. If a draw condition changes, its counting twin here
        // must change too, or t and the alignment stop matching what is drawn.
        if ((((app.btl_chr_flg[idx] & 0x4040_4000) != 0) || ((app.btl_chr_flg2[idx] & 0x10_8080) != 0) || ((app.btl_chr_flg3[idx] & 0x11F0_0101) != 0)) ||
            (idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x2000) != 0))
        {
            t++;
        }
        else if (((app.btl_chr_flg[idx] & 0x2000_2000) != 0) || ((app.btl_chr_flg2[idx] & 0x1_4000) != 0) || ((app.btl_chr_flg3[idx] & 0x8000) != 0))
        {
            t++;
        }

        if (((app.btl_chr_flg[idx] & 0x200_0000) != 0) || ((app.btl_chr_flg3[idx] & 20) != 0))
        {
            t++;
        }
        if ((app.btl_chr_flg3[idx] & 0x400_0000) != 0)
        {
            t++;
        }
        if ((app.btl_chr_flg3[idx] & 0x200) != 0)
        {
            t++;
        }
        if ((app.btl_chr_flg[idx] & 0x400_0000) != 0)
        {
            // The 107/109 icon counts twice because a number is drawn beside it, 25 to the right.
            t++;
            t++;
        }
        else if ((app.btl_chr_flg3[idx] & 0x1_0000) != 0)
        {
            t++;
            t++;
        }
        else if (idx >= app.btl_ply_max && r <= 2 && t <= max)
        {
            // A monster with at most two stat changes and at most one row of status icons shows
            // both groups together, and is not switched on sysTim.
            t_flg = 1;
        }

        // u counts icons still to draw. While fewer than one row remain, the row is shifted left
        // by u * 13 so it stays right-aligned, and each finished row takes max off u.
        u = t;

        // l is the column step, 26 on either side. p moves monster rows 52 left of x, so a full
        // row of four runs from x - 52 to x + 26.
        o = p = 0;
        l = 26;
        if (idx >= app.btl_ply_max)
        {
            l = 26;
            p = 52;
        }
        // The two groups alternate on sysTim: below 60 in each 120 period shows
        // status icons, the rest shows stat changes. A fighter with only one group shows it all
        // the time, and t_flg shows both.
        if (app.sysTim % 120 < 60 || t_flg == 1 || (r == 0 && t != 0))
        {
            n = stat_taisei_darw_list.Length;
            for (i = 0; i < n; i++)
            {
                if ((app.btl_chr_flg3[idx] & stat_taisei_darw_list[i]) != 0)
                {
                    // The 0x2000_0000 entry is drawn only while flg2 bit 0x200_0000 is clear. Any
                    // other entry is drawn here only if its matching stat_darw_list bit is absent
                    // from stat, so that case is left to the second loop.
                    if (((stat_taisei_darw_list[i] == 0x2000_0000) && ((app.btl_chr_flg2[idx] & 0x200_0000) == 0)) || ((stat_taisei_darw_list[i] != 0x2000_0000) && ((stat & stat_darw_list[i]) == 0)))
                    {
                        if (u < max && idx >= app.btl_ply_max)
                        {
                            // Example: a monster with t = 2 has u = 2, below max 4, so its icons
                            // sit at x - 26 and x, not at x - 52 and x - 26.
                            draw_ptn_sub(app, stat_taisei_darw_icon_tbl[i], x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                            // Each of these icons is drawn again at the same position as pattern
                            // 95 through draw_ptn_sub2.
                            draw_ptn_sub2(app, 95, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 39, 39, 0, 60, 100, 0, 0, 0, 0, 0, 0);


                        }
                        else
                        {
                            draw_ptn_sub(app, stat_taisei_darw_icon_tbl[i], x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                            draw_ptn_sub2(app, 95, x - p + (m % max) * l, y - 1 + (m / max) * 25, 39, 39, 0, 60, 100, 0, 0, 0, 0, 0, 0);
                        }

                        m++;

                        if ((m % max) == 0)
                        {
                            u -= max;
                        }

                    }

                }
            }
            // This second loop draws the stat bits that have their own icon, continuing from the
            // same m.
            n = stat_darw_list.Length;
            for (i = 0; i < n; i++)
            {
                if ((stat & stat_darw_list[i]) != 0)
                {
                    if (idx >= app.btl_ply_max)
                    {
                        if (u < max)
                        {
                            draw_ptn_sub(app, stat_darw_icon_tbl[i], x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                        }
                        else
                        {
                            draw_ptn_sub(app, stat_darw_icon_tbl[i], x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                        }
                    }
                    else
                    {
                        // Players lay all icons on one row at y, starting t * 13 left
                        // of x.
                        draw_ptn_sub(app, stat_darw_icon_tbl[i], x - t * 13 - p + m * l, y, 75, 75, 0);
                    }

                    m++;

                    if ((m % max) == 0)
                    {
                        u -= max;
                    }
                }
            }
        }

        o = 0;
        // This uses the same test as the status-group section above, so the single-flag icons
        // appear in the same frames.
        if (app.sysTim % 120 < 60 || t_flg == 1 || (r == 0 && t != 0))
        {
            if ((((app.btl_chr_flg[idx] & 0x4040_4000) != 0) || ((app.btl_chr_flg2[idx] & 0x10_8080) != 0) || ((app.btl_chr_flg3[idx] & 0x11F0_0101) != 0)) ||
                (idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x2000) != 0))
            {
                if (idx >= app.btl_ply_max)
                {
                    if (u < max)
                    {
                        draw_ptn_sub(app, 120, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, 120, x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);

                    }

                }
                else
                {
                    // The player path uses t, not u, so players never move onto a second row.
                    draw_ptn_sub(app, 120, x - t * 13 - p + m * l, y, 75, 75, 0);
                }

                m++;

                if ((m % max) == 0)
                {
                    u -= max;
                }
            }
            else if (((app.btl_chr_flg[idx] & 0x2000_2000) != 0) || ((app.btl_chr_flg2[idx] & 0x1_4000) != 0) || ((app.btl_chr_flg3[idx] & 0x8000) != 0))
            {
                if (idx >= app.btl_ply_max)
                {
                    if (u < max)
                    {
                        draw_ptn_sub(app, 119, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, 119, x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                }
                else
                {
                    draw_ptn_sub(app, 119, x - t * 13 - p + m * l, y, 75, 75, 0);
                }

                m++;

                if ((m % max) == 0)
                {
                    u -= max;
                }

            }
            if (((app.btl_chr_flg[idx] & 0x200_0000) != 0) || ((app.btl_chr_flg3[idx] & 20) != 0))
            {
                if (idx >= app.btl_ply_max)
                {
                    if (u < max)
                    {
                        draw_ptn_sub(app, 118, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, 118, x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                }
                else
                {
                    draw_ptn_sub(app, 118, x - t * 13 - p + m * l, y, 75, 75, 0);
                }

                m++;

                if ((m % max) == 0)
                {
                    u -= max;
                }
            }
            if ((app.btl_chr_flg3[idx] & 0x400_0000) != 0)
            {
                if (idx >= app.btl_ply_max)
                {
                    if (u < max)
                    {
                        draw_ptn_sub(app, 116, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, 116, x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                }
                else
                {
                    draw_ptn_sub(app, 116, x - t * 13 - p + m * l, y, 75, 75, 0);
                }

                m++;

                if ((m % max) == 0)
                {
                    u -= max;
                }
            }
            if ((app.btl_chr_flg3[idx] & 0x200) != 0)
            {
                if (idx >= app.btl_ply_max)
                {
                    if (u < max)
                    {
                        draw_ptn_sub(app, 29, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, 29, x - p + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                    }
                }
                else
                {
                    draw_ptn_sub(app, 29, x - t * 13 - p + m * l, y, 75, 75, 0);
                }

                m++;

                if ((m % max) == 0)
                {
                    u -= max;
                }
            }
            if ((app.btl_chr_flg[idx] & 0x400_0000) != 0 || (app.btl_chr_flg3[idx] & 0x1_0000) != 0)
            {
                // Pattern 109 (flg3 0x1_0000) wins over 107; the digits beside it show max count
                // minus counter of slot 16.
                if (idx < app.btl_ply_max)
                {
                    if ((app.btl_chr_flg3[idx] & 0x1_0000) != 0)
                    {
                        draw_ptn_sub(app, 109, x - t * 13 - p + m * l, y, 75, 75, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, 107, x - t * 13 - p + m * l, y, 75, 75, 0);
                    }

                    // The number shown is slot 16's max count minus its counter, for example 3 - 1
                    // = 2.
                    draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][16] - app.btl_chr_stat_counter[idx][16], 1, x - t * 13 - p + m * l + 25, y, 73, 73, 0, 1, 16);
                }
                else
                {
                    // On a monster, the icon plus its number need two cells. If m sits in the last
                    // column, the pair moves to the next row. Example with max 4 and m % 4 = 3: p
                    // becomes 78, so x - 78 + 78 = x, and j adds 26 to y.
                    j = 0;

                    if ((m % max) > (max - 2))
                    {
                        p += ((m % max) - (max - 2)) * l;
                        j += l;
                    }

                    k = 0;
                    // k is passed to draw_kazu_img_sub as its seventh argument. It is 1 when flg2
                    // has its sign bit set, otherwise 4 when flg3 bit 0x1_0000 is set, and
                    // otherwise 0. Players always pass 0.
                    if ((app.btl_chr_flg2[idx] & int.MinValue) != 0)
                    {
                        k = 1;
                    }
                    else if ((app.btl_chr_flg3[idx] & 0x1_0000) != 0)
                    {
                        k = 4;
                    }

                    // Once the pair has wrapped (j != 0), the short-row shift by u is skipped and
                    // the p-based position is used.
                    if (u < max && j == 0)
                    {
                        if ((app.btl_chr_flg3[idx] & 0x1_0000) != 0)
                        {
                            draw_ptn_sub(app, 109, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                        }
                        else
                        {
                            draw_ptn_sub(app, 107, x - u * 13 + (m % max) * l, y - 1 + (m / max) * 25, 75, 75, 0);
                        }
                        draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][16] - app.btl_chr_stat_counter[idx][16], 1, x - u * 13 + (m % max) * l + 25, y - 1 + (m / max) * 25, 73, 73, k, 1, 16);
                    }
                    else
                    {
                        if ((app.btl_chr_flg3[idx] & 0x1_0000) != 0)
                        {
                            draw_ptn_sub(app, 109, x - p + (m % max) * l, y - 1 + (m / max) * 25 + j, 75, 75, 0);
                        }
                        else
                        {
                            draw_ptn_sub(app, 107, x - p + (m % max) * l, y - 1 + (m / max) * 25 + j, 75, 75, 0);
                        }

                        draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][16] - app.btl_chr_stat_counter[idx][16], 1, x - p + (m % max) * l + 25, y - 1 + (m / max) * 25 + j, 73, 73, k, 1, 16);
                    }
                }
            }
        }
        // This is the complement of the status test: the other half of the 120 period, or t_flg,
        // or a fighter with stat changes but no status icons.
        if (app.sysTim % 120 >= 60 || t_flg == 1 || (r != 0 && t == 0))
        {
            // The variables m, t and u are reused here, because their status-group values are no
            // longer needed. n and m are the size-like arguments passed in place of 75. Monsters
            // use 100 and 59 and start 28 further left.
            j = k = 0;
            n = 85;
            m = 50;
            if (idx >= app.btl_ply_max)
            {
                j = -28;
                n = 100;
                m = 59;
            }

            q = 0;
            // When both groups show together, the stat changes move down by 25 so they do
            // not cover the status icons.
            if (t_flg == 1 && t != 0)
            {
                q = 25;
            }
            for (i = 0; i < 4; i++)
            {
                if ((stat & (stat_up_flg_list[i] | stat_down_flg_list[i])) != 0)
                {
                    l = 1;
                    // o is the direction pattern: 15 * 15 + 1 = 226 for an increase, and 227 when
                    // the decrease bit is set.
                    o = 15 * 15 + 1;
                    if ((stat & stat_down_flg_list[i]) != 0)
                    {
                        o = 15 * 15 + 2;
                        l = -1;
                    }

                    // For players, stat changes sit 50 apart, starting r * 25 left of x. With r =
                    // 2 they land at x - 50 and x.
                    t = x - r * 25 - p + (k) * 50;
                    u = y;

                    // Monsters lay stat changes two per row, 60 apart, with rows 21 apart.
                    if (idx >= app.btl_ply_max)
                    {
                        // With r = 2 on a monster: for k = 0, t = x - 13 + 0 - 30 = x - 43; for k
                        // = 1, t = x - 13 + 60 + 1 - 30 = x + 18.
                        t = x - 13 + (k % 2) * 60 + ((k + 1) / r - ((r + 1) % 2) * 30);
                        u = y + (k / 2) * 21;

                    }


                    if (idx < app.btl_ply_max)
                    {
                        // Each stat change draws three patterns in a row: the stat icon, its size
                        // z[i], and the direction o. Monsters space them at 23 and 38 instead of
                        // 19 and 33.
                        draw_ptn_sub(app, stat_icon_list[i], t + j + 2, u + q, n, n, 0);
                        draw_ptn_sub(app, z[i], t + j + 19, u + q, m, m, 0);
                        draw_ptn_sub(app, o, t + j + 33, u + q, n, n, 0);
                    }
                    else
                    {
                        draw_ptn_sub(app, stat_icon_list[i], t + j + 2, u + q, n, n, 0);
                        draw_ptn_sub(app, z[i], t + j + 23, u + q, m, m, 0);
                        draw_ptn_sub(app, o, t + j + 38, u + q, n, n, 0);

                    }

                    k++;
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 when fighter idx may be chosen as the target of the skill at skillIdxSta (or of
    /// the item at itemIdx), and 0 otherwise. Beyond the HP rules, three more checks apply. Column
    /// 12 of -6 needs act_chr_chk to return 0. btl_chr_flg bit 0x100_0000 always excludes the
    /// fighter. btl_chr_flg bit 0x8_0000 excludes it only for skills whose column 3 is 10 or 11, or
    /// whose column 4 is 14 or 15.
    /// </summary>
    int zen_tag_chk(gameSystem.GameLib app, int idx)
    {
        int ret = 0;

        // Column 9 equal to 22 targets only fighters at 0 HP or below; other skills need a
        // living fighter that is not the open kibako_idx. Column 9 of 92, or an item whose column
        // 2 is 39 or 27, takes either. skillIdxSta is read even for items, so it
        // must be a valid row; item_dat_tbl is read only when btl_com_dat is 3.
        if (((app.btl_chr_hp[idx] > 0 && (!app.kibako_open_flg || app.kibako_idx != idx) && skill_data_tbl[app.skillIdxSta][9] != 22) ||
            (app.btl_chr_hp[idx] <= 0 && (skill_data_tbl[app.skillIdxSta][9] == 22)) ||
            (skill_data_tbl[app.skillIdxSta][9] == 92) ||
            (app.btl_com_dat == 3 && ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27)))) &&
            (skill_data_tbl[app.skillIdxSta][12] != -6 || act_chr_chk(app, idx) == 0) && (app.btl_chr_flg[idx] & 0x100_0000) == 0 &&
            ((app.btl_chr_flg[idx] & 0x8_0000) == 0 || ((skill_data_tbl[app.skillIdxSta][3] != 11) && (skill_data_tbl[app.skillIdxSta][3] != 10) && (skill_data_tbl[app.skillIdxSta][4] != 14) && (skill_data_tbl[app.skillIdxSta][4] != 15))))
        {
            // Skills at row 104 and above skip the acting-fighter test below.
            if (app.skillIdxSta < 104)
            {
                // For these column 4 and column 3 combinations, the fighter at the head of
                // btl_act_que_tbl is refused, unless column 3 is 11.
                if (skill_data_tbl[app.skillIdxSta][4] == 13 || skill_data_tbl[app.skillIdxSta][4] == 11 || skill_data_tbl[app.skillIdxSta][4] == 8 || skill_data_tbl[app.skillIdxSta][4] == 6 ||
                    ((skill_data_tbl[app.skillIdxSta][3] == 2) && (skill_data_tbl[app.skillIdxSta][4] == 12)) || ((skill_data_tbl[app.skillIdxSta][3] == 1) && (skill_data_tbl[app.skillIdxSta][4] == 12)))
                {
                    if (skill_data_tbl[app.skillIdxSta][3] == 11 || idx != app.btl_act_que_tbl[0])
                    {
                        ret = 1;
                    }
                }
                else
                {
                    ret = 1;
                }
            }
            else
            {
                ret = 1;
            }

        }

        return ret;
    }

    /// <summary>
    /// Advances counter slot cnt_flg of fighter idx and may end the status. It returns 1 when the
    /// status was cleared and 0 otherwise. mode selects how stat_flg is removed: 0 through
    /// btl_statu_reset, and 1, 2 or 3 by clearing the bits from btl_chr_flg, flg2 or flg3.
    /// </summary>
    int stat_counter_reset(gameSystem.GameLib app, int idx, int cnt_flg, int stat_flg, int mode)
    {
        int i, j;
        int ret = 0;

        i = -1;
        // A max count of 99 holds the counter still, so the chance computed below stays fixed at
        // its current value.
        if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
        {
            app.btl_chr_stat_counter[idx][cnt_flg]++;
        }
        // Before the start count, i stays -1 and no roll is made.
        if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg])
        {
            // The chance of ending rises in equal steps. Example with start 2 and max 5: j = 100 /
            // 4 = 25, and counter values 2, 3, 4 and 5 give thresholds 75, 50, 25 and 0. That is a
            // 25%, 50%, 75% and then certain end.
            j = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
            i = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * j);
            // A threshold of 95 or more becomes 100. A roll of (srnd % 100) + 1 cannot exceed 100
            // when srnd is non-negative, so such a step never ends the status.
            if (i >= 95)
            {
                i = 100;
            }
        }


        if (i != -1 && ((srnd(app) % 100) + 1) > i)
        {
            if (mode == 0)
            {
                btl_statu_reset(app, idx, stat_flg);
            }
            else if (mode == 1)
            {
                app.btl_chr_flg[idx] &= ~stat_flg;
            }
            else if (mode == 2)
            {
                app.btl_chr_flg2[idx] &= ~stat_flg;
            }
            else if (mode == 3)
            {
                app.btl_chr_flg3[idx] &= ~stat_flg;
            }
            // Zero start and end reset the slot. Because stat_counter_set only replaces nonzero
            // lengths, the monster override leaves these zeros unchanged.
            stat_counter_set(app, idx, cnt_flg, 0, 0);

            // When these particular flags are cleared from a monster, a matching bit is recorded
            // in btl_chr_flg3.
            if (idx >= app.btl_ply_max)
            {
                if (stat_flg == 0x400)
                {
                    app.btl_chr_flg3[idx] |= 0x2000;
                }
                else if (stat_flg == 0x200)
                {
                    app.btl_chr_flg3[idx] |= 0x1000;
                }
                else if (stat_flg == 0x800)
                {
                    app.btl_chr_flg3[idx] |= 0x80000;
                }
                else if (stat_flg == 0x1000)
                {
                    app.btl_chr_flg3[idx] |= 0x200_0000;
                }
                else if (stat_flg == 0x4200_0000)
                {
                    app.btl_chr_flg3[idx] |= 0x2000_0000;
                }
            }
            ret = 1;
        }

        return ret;
    }

    /// <summary>
    /// Returns 0 for every fighter.
    /// </summary>
    int fusegu_chk(gameSystem.GameLib app, int idx)
    {
        return 0;
    }

    /// <summary>
    /// Returns 1 when fighter idx is alive and one of the first dam_req_idx_max rows of req_dam_tbl
    /// is for idx, has column 3 not -1, has column 4 of 0, and has a negative req_dam_tbl_num. A
    /// fighter at 0 HP or below always gets 0.
    /// </summary>
    int dam_draw_now_chk(gameSystem.GameLib app, int idx, int mode)
    {
        int i;
        int ret = 0;

        if (app.btl_chr_hp[idx] <= 0)
        {
            return 0;
        }

        for (i = 0; i < app.dam_req_idx_max; i++)
        {
            if (app.req_dam_tbl[i][0] == idx && app.req_dam_tbl[i][3] != -1 && app.req_dam_tbl[i][4] == 0 && app.req_dam_tbl_num[i] < 0)
            {
                ret = 1;
                break;
            }
        }

        
        return ret;
    }

    /// <summary>
    /// Zeroes counter cnt_idx of fighter idx and stores its start and end counts. A value of 0
    /// always stays 0, so a reset with (0, 0) is never changed by the monster overrides.
    /// </summary>
    void stat_counter_set(gameSystem.GameLib app, int idx, int cnt_idx, int chk_start_time , int chk_end_time)
    {
        if ((idx >= app.btl_ply_max) && (cnt_idx <= 6))
        {
            if (!app.btl_esc_flg)
            {
                if (chk_start_time != 0)
                {
                    // For a monster's slots 0 to 6 outside btl_esc_flg, any nonzero length becomes
                    // 12 / 6 = 2.
                    chk_start_time = (int)12 / 6;
                }

                if (chk_end_time != 0)
                {
                    chk_end_time = (int)12 / 6;
                }
            }
            else
            {
                // With btl_esc_flg set, the fixed length applies only while btl_chr_flg2 has a bit
                // of 0x440_0000. Otherwise only a skill whose columns 9 and 13 are 101
                // and 200 forces 3, and other skills keep the given values.
                if ((app.btl_chr_flg2[idx] & 0x440_0000) != 0)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = (int)12 / 6;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = (int)12 / 6;
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][9] == 101 && skill_data_tbl[app.skillIdxSta][13] == 200)
                {
                    if (chk_start_time != 0)
                    {
                        chk_start_time = 3;
                    }

                    if (chk_end_time != 0)
                    {
                        chk_end_time = 3;
                    }
                }
            }
        }

        app.btl_chr_stat_counter[idx][cnt_idx] = 0;
        // Both counts are stored as sbyte, so they must lie between -128 and 127.
        app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
        app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
    }
     
    /// <summary>
    /// Changes one stat of fighter idx. Modes 0 to 3 raise agl, str, def and mnd up to a ceiling of
    /// max. Modes 4 to 7 lower the same stats down to a floor of max. It returns 1 when a popup was
    /// requested through dam_draw_req, and 0 otherwise.
    /// </summary>
    int para_chg_dat_set(gameSystem.GameLib app, int idx, int chg_num, int wait , int mode , int s_tim , int e_tim , int d_flg , int max , int miss_flg)
    {
        int a_flg = 1;
        int ret = 0;

        // attack_hit_flg is cleared first, so afterwards it is true only if this call changed a
        // stat.
        app.attack_hit_flg = false;
        if (soubi_kouka_chk_sub(app, idx, 55, 1) != 0)
        {
            a_flg = 0;
        }
        else
        {
            // Only a negative chg_num is blocked by equipment effects 60 and 199 or the flg3
            // SYS_KEY_BUTTON_ON bit; effect 55 blocks every change.
            if (chg_num < 0)
            {
                if (soubi_kouka_chk_sub(app, idx, 60, 1) != 0 || (app.btl_chr_flg3[idx] & SYS_KEY_BUTTON_ON) != 0 || soubi_kouka_chk_sub(app, idx, 199, 1) != 0)
                {
                    a_flg = 0;
                }
            }
        }

        // A btl_chr_def of -1 skips every change, just like a blocking equipment effect.
        if (app.btl_chr_def[idx] != -1 && a_flg != 0)
        {
            switch (mode)
            {
                case 0:
                    if ((app.btl_chr_add_agl[idx] + chg_num) > max)
                    {
                        // The change is capped at the ceiling. Example: a total of 40, chg_num 30
                        // and max 50 give 30 - (70 - 50) = 10, for a total of 50. A total already
                        // at or above max leaves chg_num at 0 or below, so nothing changes.
                        chg_num = chg_num - (app.btl_chr_add_agl[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        // The sign of the new total sets the flag pair: one of 1 and 16
                        // gets 0 and the other 1, and a total of 0 gives both 1. Each stat has its
                        // own pair and counter slot: agl 10, str 8, def 9, mnd 11.
                        if (app.btl_chr_add_agl[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 0);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        else if (app.btl_chr_add_agl[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }

                        stat_counter_set(app, idx, 10, s_tim, e_tim);
                    }
                    break;
                case 1:
                    if ((app.btl_chr_add_str[idx] + chg_num) > max)
                    {
                        chg_num = chg_num - (app.btl_chr_add_str[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_str[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 0);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        else if (app.btl_chr_add_str[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }

                        stat_counter_set(app, idx, 8, s_tim, e_tim);
                    }
                    break;
                case 2:
                    if ((app.btl_chr_add_def[idx] + chg_num) > max)
                    {
                        chg_num = chg_num - (app.btl_chr_add_def[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_def[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 0);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        else if (app.btl_chr_add_def[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        stat_counter_set(app, idx, 9, s_tim, e_tim);
                    }
                    break;
                case 3:
                    if ((app.btl_chr_add_mnd[idx] + chg_num) > max)
                    {
                        chg_num = chg_num - (app.btl_chr_add_mnd[idx] + chg_num - max);
                    }
                    if (chg_num > 0)
                    {
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_mnd[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 0);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }
                        else if (app.btl_chr_add_mnd[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }

                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                    }
                    // mdef is copied from mnd even when no change was applied.
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
                case 4:
                    if ((app.btl_chr_add_agl[idx] + chg_num) < max)
                    {
                        // The floor works the same way in reverse. A total of -40, chg_num -30 and
                        // max -50 give -30 - (-70 + 50) = -10, for a total of -50.
                        chg_num = chg_num - (app.btl_chr_add_agl[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_agl[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 0);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        else if (app.btl_chr_add_agl[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 1, 1);
                            btl_stat_flg_set(app, idx, 16, 1);
                        }
                        stat_counter_set(app, idx, 10, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            // Outside btl_esc_flg, a decrease shortens its counter to a third plus
                            // one. For example, start 6 and max 9 become 3 and 4.
                            app.btl_stat_chk_start_cnt[idx][10] = (sbyte)(app.btl_stat_chk_start_cnt[idx][10] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][10] = (sbyte)(app.btl_stat_chk_max_cnt[idx][10] / 3 + 1);
                        }
                    }
                    break;
                case 5:
                    if ((app.btl_chr_add_str[idx] + chg_num) < max)
                    {
                        chg_num = chg_num - (app.btl_chr_add_str[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_str[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 0);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        else if (app.btl_chr_add_str[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 2, 1);
                            btl_stat_flg_set(app, idx, 32, 1);
                        }
                        stat_counter_set(app, idx, 8, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][8] = (sbyte)(app.btl_stat_chk_start_cnt[idx][8] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][8] = (sbyte)(app.btl_stat_chk_max_cnt[idx][8] / 3 + 1);
                        }
                    }
                    break;
                case 6:
                    if ((app.btl_chr_add_def[idx] + chg_num) < max)
                    {
                        chg_num = chg_num - (app.btl_chr_add_def[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_def[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 0);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        else if (app.btl_chr_add_def[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 4, 1);
                            btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
                        }
                        stat_counter_set(app, idx, 9, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][9] = (sbyte)(app.btl_stat_chk_start_cnt[idx][9] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][9] = (sbyte)(app.btl_stat_chk_max_cnt[idx][9] / 3 + 1);
                        }
                    }
                    break;
                case 7:
                    if ((app.btl_chr_add_mnd[idx] + chg_num) < max)
                    {
                        chg_num = chg_num - (app.btl_chr_add_mnd[idx] + chg_num - max);
                    }
                    if (chg_num < 0)
                    {
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        app.attack_hit_flg = true;
                        if (app.btl_chr_add_mnd[idx] > 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 0);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }
                        else if (app.btl_chr_add_mnd[idx] < 0)
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 0);
                        }
                        else
                        {
                            btl_stat_flg_set(app, idx, 8, 1);
                            btl_stat_flg_set(app, idx, 128, 1);
                        }

                        stat_counter_set(app, idx, 11, s_tim, e_tim);
                        if (!app.btl_esc_flg)
                        {
                            app.btl_stat_chk_start_cnt[idx][11] = (sbyte)(app.btl_stat_chk_start_cnt[idx][11] / 3 + 1);
                            app.btl_stat_chk_max_cnt[idx][11] = (sbyte)(app.btl_stat_chk_max_cnt[idx][11] / 3 + 1);
                        }
                    }
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
            }

            if (app.attack_hit_flg == false)
            {
                // With no change, a popup with d_flg replaced by 0 is requested only for decreases
                // when miss_flg is set.
                if (miss_flg != 0 && mode >= 4)
                {
                    dam_draw_req(app, idx, 0, 0, 20, wait);
                    ret = 1;
                }
            }
            else
            {
                dam_draw_req(app, idx, 0, d_flg, 20, wait);
                ret = 1;

                if (idx >= app.btl_ply_max)
                {
                    // Sets the monster's stat_icon_draw_time entry to 100.
                    app.stat_icon_draw_time[idx - app.btl_ply_max] = 100;
                }
            }
        }
        else if (miss_flg != 0 && mode >= 4)
        {
            dam_draw_req(app, idx, 0, 0, 20, wait);
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Returns 1 as soon as either of two tests passes while i runs up to tag_set_idx_max. The
    /// first test passes when btl_tag_set_tbl[i] equals idx.
    /// </summary>
    int target_set_chk(gameSystem.GameLib app, int idx)
    {
        int i;
        int ret = 0;

        for (i = 0; i < app.tag_set_idx_max; i++)
        {
            if (app.btl_tag_set_tbl[i] == idx)
            {
                ret = 1;
                break;
            }

            // The second test depends on player i, not on idx. If player i has an area of 3 or
            // more, and btl_target_mode gives 0 for the fighter at that area minus 3 with the
            // current skill, the result is 1.
            if (i < app.btl_ply_max && app.btl_chr_area[i] >= 3 && btl_target_mode(app, btl_area_chr_get(app, app.btl_chr_area[i] - 3), app.skillIdxSta) == 0)
            {
                ret = 1;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns x unchanged; idx is not read.
    /// </summary>
    int pos_x_get(gameSystem.GameLib app, int idx, int x)
    {
        return x;
    }

    /// <summary>
    /// Returns y unchanged; idx is not read.
    /// </summary>
    int pos_y_get(gameSystem.GameLib app, int idx, int y)
    {
        return y;
    }
}
