/*
 * Answers character collision queries, floor and tile tests, and keeps the records for moving
 * floors, fixed floors and tracked characters, with all positions in pixels and tiles 60 pixels
 * wide. Every method reads or writes the shared per-character arrays of the GameLib passed in,
 * indexed by character number, plus stored values in app.scr_hensu. The hit checks skip characters
 * that have bit 32 of gchr_flg set, which tbox_tmp_think toggles, and chr_hit_chk_sub compares the
 * four corner heights that chr_height_set fills. sp_chr_init must run before sp_chr_req adds
 * records. kotei_flo_init clears the fixed-floor slots that mov_flor_init fills through
 * kotei_flo_req when no moving-floor table row matches.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Floor counts indexed [map][pla] by get_map_item_num2, sp_chr_save_chk and sp_chr_save; as
    /// initialized only rows 2 and 9 exist, each holding four zeros, and reading any other row
    /// dereferences null.
    /// </summary>
    private sbyte[][] map_flo_max_tbl = { null, null, new sbyte[]{ 0, 0, 0, 0 }, null, null, null, null, null, null, new sbyte[]{ 0, 0, 0, 0 } };
    /// <summary>
    /// Moving-floor rows as mov_flor_init reads them: column 0 is the map key (or -1 to end the
    /// table), 1 the floor's ordinal, 2 the axis, 3 and 4 tile endpoints, 5 the start count, 6 half
    /// the base speed, 7 a scr_flg index or 999 for none.
    /// </summary>
    private short[][] flo_thk_tbl;
    /// <summary>
    /// Returns the index of the first character whose attribute box contains the point (x, y) as
    /// seen by character num, or -1; chk_mode picks the scan order and whether move-type-9 targets
    /// are checked, mod changes how ply_sub_num and pass-through types are treated, and not_chk is
    /// one index always skipped.
    /// </summary>
    private int chr_hit_chk_sub(gameSystem.GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk)
    {
        // chk_mode 1 scans from the highest index down; any other value scans upward, so the
        // lowest matching index wins. In both orders num6 ends up as eveChrCnt - 1.
        int num2 = 1;
        if (chk_mode == 1)
        {
            num2 = 0;
        }
        int num3;
        int num4;
        int num5;
        int num6;
        if (num2 == 0)
        {
            num3 = app.eveChrCnt - 1;
            num4 = 0;
            num5 = -1;
            num6 = num3;
        }
        else
        {
            num3 = 0;
            num4 = app.eveChrCnt - 1;
            num5 = 1;
            num6 = num4;
        }
        // Move type 11 narrows the scan to indices 1 then 0 and sets num6 to 1, which later skips
        // the screen, life and flag tests on targets.
        if (app.gchr_move_type[num] == 11)
        {
            num3 = 1;
            num4 = 0;
            num5 = -1;
            num6 = num3;
        }
        int i;
        // One condition serves both directions: with step +1 the loop stops past num4, with step
        // -1 it stops below num4, so a full miss leaves i one past the end.
        for (i = num3; (num5 > 0 && i <= num4) || (num5 < 0 && i >= num4); i += num5)
        {
            if (i == not_chk)
            {
                continue;
            }
            if (app.gchr_move_type[i] == 9 && chk_mode != 0)
            {
                continue;
            }
            // The checker itself, ply_act_num, the player when num is ply_sub_num, the NPC
            // reported by ply_npc_get when num is the player, and character type 14 are never
            // returned.
            if (i == num || i == app.ply_act_num || (num == app.ply_sub_num && i == app.plyIdx) || (this.ply_npc_chk(app) != 0 && this.ply_npc_get(app) == i && num == app.plyIdx) || app.gchr_char_type[i] == 14)
            {
                continue;
            }
            // ply_sub_num blocks only characters of move type 5 or char type 4; for anyone else it
            // is ignored with mod 0 or 2, and with other mods only counts while bit 2 of
            // scr_hensu[4084] is set.
            if (i == app.ply_sub_num && app.gchr_move_type[num] != 5 && app.gchr_char_type[num] != 4)
            {
                switch (mod)
                {
                case 0:
                case 2:
                    continue;
                default:
                    if ((app.scr_hensu[4084] & 2) == 0)
                    {
                        continue;
                    }
                    break;
                }
            }
            // A target recorded in gchr_bur_chr while num has flag 131072 is passed over, and when
            // num has bit 128 of gchr_flg2 no target can match at all, so the scan runs to its end
            // and yields -1.
            if ((app.gchr_flg[num] & 131072) == 0 || (int)app.gchr_bur_chr[num] != i)
            {
                if ((app.gchr_flg2[num] & 128) == 0)
                {
                    // When num6 is 1 the target is taken as is; otherwise it must pass
                    // chk_scr_area, be alive and have neither gchr_flg bit 32 nor gchr_flg2 bit
                    // 128.
                    if (num6 == 1 || (this.chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 120, 0) && this.gchr_chk_life(app, i) && (app.gchr_flg[i] & 32) == 0 && (app.gchr_flg2[i] & 128) == 0))
                    {
                        int num7 = 0;
                        int num8 = 0;
                        // For move type 9 at most one correction is nonzero, since bos_correc_pos
                        // needs an odd move_muki for x and an even one for y; the shifted point is
                        // tested first.
                        if (app.gchr_move_type[num] == 9)
                        {
                            num7 = this.bos_correc_pos(app, num, 0, (int)x);
                            num8 = this.bos_correc_pos(app, num, 1, (int)y);
                            if (num7 != 0)
                            {
                                if (num7 >= (int)app.gchr_x[i] && num7 < (int)(app.gchr_x[i] + app.gchr_atr_size_x[i]) && (int)y >= (int)app.gchr_y[i] && (int)y < (int)(app.gchr_y[i] + app.gchr_atr_size_y[i]))
                                {
                                    break;
                                }
                            }
                            else if (num8 != 0 && (int)x >= (int)app.gchr_x[i] && (int)x < (int)(app.gchr_x[i] + app.gchr_atr_size_x[i]) && num8 >= (int)app.gchr_y[i] && num8 < (int)(app.gchr_y[i] + app.gchr_atr_size_y[i]))
                            {
                                break;
                            }
                        }
                        // Boxes are half-open: a target at x 120 with width 60 contains 120
                        // through 179, so a point at x 180 misses it. Types 2, 9, 11 and 12 are
                        // excluded here.
                        if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12 && (int)x >= (int)app.gchr_x[i] && (int)x < (int)(app.gchr_x[i] + app.gchr_atr_size_x[i]) && (int)y >= (int)app.gchr_y[i] && (int)y < (int)(app.gchr_y[i] + app.gchr_atr_size_y[i]))
                        {
                            bool flag = false;
                            // If either character has gchr_flg2 bit 512, they collide only when
                            // some corner height of num equals some corner height of the target,
                            // 16 pairs in all; otherwise height is ignored.
                            if ((app.gchr_flg2[num] & 512) != 0 || (app.gchr_flg2[i] & 512) != 0)
                            {
                                for (int j = 0; j < 4; j++)
                                {
                                    for (int k = 0; k < 4; k++)
                                    {
                                        if (app.gchr_height[num][j] == app.gchr_height[i][k])
                                        {
                                            flag = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                flag = true;
                            }
                            // A target with image 0 still blocks if it is type 3 or 10 or stands
                            // on a tile nul_floor_chk reports outside the floor range.
                            if (flag && (app.gchr_image_num[i] != 0 || app.gchr_char_type[i] == 3 || app.gchr_char_type[i] == 10 || this.nul_floor_chk(app, (int)app.gchr_x[i], (int)app.gchr_y[i])))
                            {
                                break;
                            }
                        }
                        else if (app.gchr_char_type[num] == 1 && mod == 2 && (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == 12) && (int)x >= (int)app.gchr_x[i] && (int)x < (int)(app.gchr_x[i] + app.gchr_atr_size_x[i]) && (int)y >= (int)app.gchr_y[i] && (int)y < (int)(app.gchr_y[i] + app.gchr_atr_size_y[i]))
                        {
                            // A char-type-1 checker with mod 2 also stops on types 2, 9, 11 and
                            // 12, which the main test above passes over.
                            break;
                        }
                    }
                }
            }
        }
        // Only the upward scan needs this: the downward loop already exits with i at -1, and with
        // eveChrCnt 0 the upward loop exits at 0, which is above num4 of -1.
        if (num5 > 0 && i > num4)
        {
            i = -1;
        }
        // In this state the player only reports hits on type-10 characters; any other result,
        // including a real hit, becomes -1.
        if (app.air_ship_ofy > 0 && num == app.plyIdx && app.scr_flg[37] == 2)
        {
            if (i >= 0 && app.gchr_char_type[i] == 10)
            {
                return i;
            }
            return -1;
        }
        return i;
    }
    /// <summary>
    /// Returns the highest-indexed character whose box overlaps num's own-sized box placed at (x,
    /// y), or -1 when the countdown runs out.
    /// </summary>
    private int chr_hit_chk2(gameSystem.GameLib app, int num, int x, int y)
    {
        int num2 = x + (int)app.gchr_atr_size_x[num];
        int num3 = y + (int)app.gchr_atr_size_y[num];
        int i = app.eveChrCnt - 1;
        while (i >= 0)
        {
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14)
            {
                i--;
            }
            else
            {
                int num4 = num2;
                int num5 = num3;
                if (this.gchr_chk_life(app, i) && (app.gchr_flg[i] & 32) == 0 && app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12)
                {
                    int num6 = (int)(app.gchr_x[i] + app.gchr_atr_size_x[i]);
                    int num7 = (int)(app.gchr_y[i] + app.gchr_atr_size_y[i]);
                    // Edges are strict, so boxes that only touch do not overlap: a box at x 0 of
                    // width 60 ends at 60 and misses a target starting at 60.
                    if (x < num6 && num4 > (int)app.gchr_x[i] && y < num7 && num5 > (int)app.gchr_y[i])
                    {
                        break;
                    }
                    i--;
                }
                else
                {
                    i--;
                }
            }
        }
        return i;
    }
    /// <summary>
    /// Like chr_hit_chk3 with 60-pixel boxes, but only live targets whose gchr_image_num is 65
    /// through 70 count, and gchr_flg bit 32 is not checked.
    /// </summary>
    public int chr_box_hit_chk(gameSystem.GameLib app, int num, int x, int y)
    {
        bool flag = false;
        int i;
        int num2 = x + 60;
        int num3 = y + 60;
        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (i != num && i != app.ply_act_num && i != app.ply_sub_num && app.gchr_char_type[i] != 14)
            {
                flag = false;
                int num4 = num2;
                int num5 = num3;
                if (this.gchr_chk_life(app, i))
                {
                    switch (app.gchr_image_num[i])
                    {
                    case 65:
                        flag = true;
                        break;
                    case 66:
                        flag = true;
                        break;
                    case 67:
                        flag = true;
                        break;
                    case 68:
                        flag = true;
                        break;
                    case 69:
                        flag = true;
                        break;
                    case 70:
                        flag = true;
                        break;
                    }
                    if (flag)
                    {
                        int num6 = (int)app.gchr_x[i] + 60;
                        int num7 = (int)app.gchr_y[i] + 60;
                        if (x < num6 && num4 > (int)app.gchr_x[i] && y < num7 && num5 > (int)app.gchr_y[i])
                        {
                            return i;
                        }
                    }
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Same scan and exclusions as chr_hit_chk2, but both boxes are a fixed 60 by 60 whatever the
    /// attribute sizes.
    /// </summary>
    public int chr_hit_chk3(gameSystem.GameLib app, int num, int x, int y)
    {
        int num2 = x + 60;
        int num3 = y + 60;
        int i = app.eveChrCnt - 1;
        while (i >= 0)
        {
            if (i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14)
            {
                i--;
            }
            else
            {
                int num4 = num2;
                int num5 = num3;
                if (this.gchr_chk_life(app, i) && (app.gchr_flg[i] & 32) == 0 && app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != 12)
                {
                    int num6 = (int)app.gchr_x[i] + 60;
                    int num7 = (int)app.gchr_y[i] + 60;
                    if (x < num6 && num4 > (int)app.gchr_x[i] && y < num7 && num5 > (int)app.gchr_y[i])
                    {
                        break;
                    }
                    i--;
                }
                else
                {
                    i--;
                }
            }
        }
        return i;
    }
    /// <summary>
    /// Returns chk when the distance between the centres of num (placed at x, y) and chk is within
    /// par percent of their average width, else -1.
    /// </summary>
    private int chr_area_hit_chk(gameSystem.GameLib app, int num, int x, int y, int chk, int par)
    {
        int num2 = -1;
        if (this.gchr_chk_life(app, chk) && (app.gchr_flg[chk] & 32) == 0 && app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9 && app.gchr_char_type[chk] != 11 && app.gchr_char_type[chk] != 12)
        {
            // Only widths feed the radius: two 60-wide characters give 60, and par 50 cuts it to
            // 30.
            int num3 = ((int)app.gchr_atr_size_x[num] + (int)app.gchr_atr_size_x[chk]) / 2;
            num3 = num3 * par / 100;
            int x2 = x + (int)app.gchr_atr_size_x[num] / 2;
            int y2 = y + (int)app.gchr_atr_size_y[num] / 2;
            int x3 = (int)app.gchr_x[chk] + (int)app.gchr_atr_size_x[chk] / 2;
            int y3 = (int)app.gchr_y[chk] + (int)app.gchr_atr_size_y[chk] / 2;
            int num4 = this.sub_dis_get(app, x2, y2, x3, y3);
            if (num4 <= num3)
            {
                num2 = chk;
            }
        }
        return num2;
    }
    /// <summary>
    /// Watches characters 0 and 1 against num with chr_area_hit_chk, keeps their contact bits in
    /// scr_flg[6], and fires num's event each time that mask turns from zero to nonzero or back.
    /// </summary>
    private void switch_on_chr_chk(gameSystem.GameLib app, int num)
    {
        int num2 = 0;
        int num3 = 0;
        int num4 = 6;
        int num5 = (int)app.scr_hensu[430 + app.ply_sub_num];
        int num6 = (int)app.gchr_x[app.plyIdx] * 65536;
        int num7 = (int)app.gchr_y[app.plyIdx] * 65536;
        // ply_fmov is compared with the pixel position times 65536, so the check runs only while
        // the player sits exactly on its pixel position; otherwise scr_flg[6] is left alone.
        if ((int)app.ply_fmov_x[app.plyIdx] == num6 && (int)app.ply_fmov_y[app.plyIdx] == num7)
        {
            for (int i = 0; i < 2; i++)
            {
                // The player is always tested; the other of the two is tested only when
                // scr_hensu[430 + ply_sub_num] is 0 or 1 and bit 2 of scr_hensu[4084] is set.
                if (i == app.plyIdx || (num5 >= 0 && num5 < 2 && ((int)app.scr_hensu[4084] & 2) != 0))
                {
                    int par = 50;
                    // A character already in contact gets radius 80 instead of 50, so it must move
                    // farther away to release than to press. Character 0 uses bit 2, character 1
                    // bit 4.
                    if (((int)app.scr_flg[num4] & 1 << 1 + i) != 0)
                    {
                        par = 80;
                    }
                    if (this.chr_area_hit_chk(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], i, par) != -1)
                    {
                        num2 |= 1 << 1 + i;
                    }
                    num3 = 1;
                }
            }
        }
        if (num3 != 0)
        {
            int num8 = -1;
            // Changes between two nonzero masks, such as bit 2 to bit 4, do not trigger the event;
            // only leaving or reaching zero does.
            if (app.scr_flg[num4] == 0)
            {
                if (num2 != 0)
                {
                    num8 = num;
                }
            }
            else if (num2 == 0)
            {
                num8 = num;
            }
            // The new mask is stored before the event call, so the next call compares against it.
            app.scr_flg[num4] = (sbyte)num2;
            if (num8 != -1)
            {
                app.scr_hensu[264] = 1;
                this.Scr_event_go_chk(app, (short)num);
            }
        }
    }
    /// <summary>
    /// Counts gchr_think_cnt down once per call until gchr_flg bit 16 is set; below 6, even counts
    /// set bit 32, which hides the character from the hit checks. From 6: 5 shown, 4 hidden, 3
    /// shown, 2 hidden, 1 shown, 0 hidden with bit 16 set, so it stays hidden.
    /// </summary>
    private void tbox_tmp_think(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg[num] & 16) == 0 && app.gchr_think_cnt[num] > 0)
        {
            app.gchr_think_cnt[num] -= 1;
            app.gchr_flg[num] &= -33;
            if (app.gchr_think_cnt[num] < 6 && ((int)app.gchr_think_cnt[num] & 1) == 0)
            {
                app.gchr_flg[num] |= 32;
            }
            if (app.gchr_think_cnt[num] == 0)
            {
                app.gchr_flg[num] |= 16;
            }
        }
    }
    /// <summary>
    /// True when the tile under pixel (x, y), using the low 12 bits of map_data, lies outside the
    /// range atrWlk[21] to atrWlk[3]; map_fal_chk tests the same range.
    /// </summary>
    private bool nul_floor_chk(gameSystem.GameLib app, int x, int y)
    {
        int num = x / 60;
        int num2 = y / 60;
        int num3 = app.map_data[num][num2] & 4095;
        return num3 < (int)app.atrWlk[21] || num3 > (int)app.atrWlk[3];
    }
    /// <summary>
    /// Finds a live move-type-5 character under a probe point taken from num's horizontal centre
    /// plus ofsx, or -1; the rules differ for the player, for thrown characters, and for the rest.
    /// </summary>
    private int mov_flo_dis_chk(gameSystem.GameLib app, int num, int ofsx, int ofsy)
    {
        int num2 = (int)(app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) + ofsx;
        int num3;
        int num4;
        // A negative ofsy probes above num's top and sets num4 to -1 so the player's bottom limit
        // always passes; otherwise the probe starts one step (60 / cel_move_cnt) above num's
        // bottom.
        if (ofsy < 0)
        {
            num3 = (int)app.gchr_y[num] + ofsy;
            num4 = -1;
        }
        else
        {
            num3 = (int)(app.gchr_y[num] + (app.gchr_atr_size_y[num] - 60 / (int)gameSystem.cel_move_cnt)) + ofsy;
            num4 = (int)(app.gchr_y[num] + app.gchr_atr_size_y[num]);
        }
        int i;
        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (app.gchr_move_type[i] != 5 || !this.gchr_chk_life(app, i))
            {
                continue;
            }
            // The player needs an inclusive box hit and a bottom no lower than one step below the
            // floor while now_mov_flg is set, or three steps otherwise.
            if (app.plyIdx == num)
            {
                int num5 = (int)app.gchr_atr_size_x[i];
                int num6 = (int)app.gchr_atr_size_y[i];
                if (num2 >= (int)app.gchr_x[i] && num2 <= (int)(app.gchr_x[i] + num5) && num3 >= (int)app.gchr_y[i] && num3 <= (int)(app.gchr_y[i] + num6))
                {
                    if (app.now_mov_flg != 0)
                    {
                        if (num4 <= (int)app.gchr_y[i] + num6 + 60 / (int)gameSystem.cel_move_cnt)
                        {
                            return i;
                        }
                    }
                    else if (num4 <= (int)app.gchr_y[i] + num6 + 60 / (int)gameSystem.cel_move_cnt * 3)
                    {
                        return i;
                    }
                }
            }
            else if (app.lif_thw_flg != 0)
            {
                // While lif_thw_flg is set, only char type 0 can match, with strict edges; any
                // other type returns -1 at the first live floor met.
                if (app.gchr_char_type[num] == 0)
                {
                    int num7 = (int)app.gchr_atr_size_x[i];
                    int num8 = (int)app.gchr_atr_size_y[i];
                    if (num2 > (int)app.gchr_x[i] && num2 < (int)(app.gchr_x[i] + num7) && num3 > (int)app.gchr_y[i] && num3 < (int)(app.gchr_y[i] + num8))
                    {
                        return i;
                    }
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Here only the horizontal probe is checked against the box; the vertical test is
                // shifted by one step.
                int num9 = (int)app.gchr_atr_size_x[i];
                int num10 = (int)app.gchr_atr_size_y[i];
                if (num2 >= (int)app.gchr_x[i] && num2 <= (int)(app.gchr_x[i] + num9))
                {
                    if (num == app.plyIdx || num == app.ply_sub_num)
                    {
                        // With no offsets, a probe in the floor's upper half must land inside it
                        // one step lower; a probe in the lower half must, one step higher, lie
                        // between the floor top and two steps below its middle.
                        if (ofsy == 0 && ofsx == 0)
                        {
                            if (num3 <= (int)app.gchr_y[i] + num10 / 2)
                            {
                                if (num3 + 60 / (int)gameSystem.cel_move_cnt >= (int)app.gchr_y[i] && (num3 + 60 / (int)gameSystem.cel_move_cnt <= (int)app.gchr_y[i] + num10))
                                {
                                    return i;
                                }
                            }
                            else if (num3 - 60 / (int)gameSystem.cel_move_cnt >= (int)app.gchr_y[i] && (num3 - 60 / (int)gameSystem.cel_move_cnt <= (int)app.gchr_y[i] + num10 / 2 + 60 / (int)gameSystem.cel_move_cnt * 2))
                            {
                                return i;
                            }
                        }
                        else if (num3 + 60 / (int)gameSystem.cel_move_cnt >= (int)app.gchr_y[i] && (num3 + 60 / (int)gameSystem.cel_move_cnt <= (int)app.gchr_y[i] + num10))
                        {
                            return i;
                        }
                    }
                    else if (num3 + 60 / (int)gameSystem.cel_move_cnt >= (int)app.gchr_y[i] && (num3 + 60 / (int)gameSystem.cel_move_cnt <= (int)app.gchr_y[i] + num10))
                    {
                        return i;
                    }
                }
            }
        }
        // The countdown ends at -1, so reaching this line always means no floor was found.
        return i;
    }
    /// <summary>
    /// Returns 1 when both num's centre tile and the tile three quarters down its height are in the
    /// range atrWlk[21] to atrWlk[3], otherwise 0.
    /// </summary>
    private int map_fal_chk(gameSystem.GameLib app, int num)
    {
        // Value 46 in scr_hensu[254] or a set ply_ent_flg forces 0 before any tile is read.
        if ((int)app.scr_hensu[254] == 46 || app.ply_ent_flg != 0)
        {
            return 0;
        }
        int num2 = (int)(app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) / 60;
        int num3 = (int)(app.gchr_y[num] + app.gchr_atr_size_y[num] / 2) / 60;
        int num4 = this.map_hit_get(app, num, num2, num3, 0);
        if (num4 >= (int)app.atrWlk[21] && num4 <= (int)app.atrWlk[3])
        {
            int num5 = (int)(app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4) / 60;
            int num6 = this.map_hit_get(app, num, num2, num5, 0);
            if (num6 < (int)app.atrWlk[21] || num6 > (int)app.atrWlk[3])
            {
                return 0;
            }
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Returns how far num may move this frame on the tile ahead: mod 0 probes the centre along
    /// move_muki and keeps spd or halves it; other mods probe along gchr_muki and cut spd to the
    /// tile edge.
    /// </summary>
    private int mov_srp_chk(gameSystem.GameLib app, int num, int spd, int mod)
    {
        int num2 = (mod != 0) ? ((int)app.gchr_muki[num]) : ((int)app.gchr_move_muki[num]);
        int num3 = this.muki_pos_get2(app, 0, (short)app.gchr_x[num], (sbyte)num2, spd);
        int num4 = this.muki_pos_get2(app, 1, (short)app.gchr_y[num], (sbyte)num2, spd);
        int num5;
        int num6;
        if (mod == 0)
        {
            // These one-pixel shifts only apply for mod 0, on the directions listed.
            if (num2 == 1 || num2 == 5 || num2 == 4)
            {
                num4--;
            }
            if (num2 == 2 || num2 == 5 || num2 == 6)
            {
                num3--;
            }
            if (num2 == 4)
            {
                num3++;
            }
            num5 = num3 + (int)(app.gchr_atr_size_x[num] / 2);
            num6 = num4 + (int)(app.gchr_atr_size_y[num] / 2);
        }
        else
        {
            // Even directions probe at mid-height and odd ones at mid-width; directions 0 and 3
            // move the probe to the far edge, width - 1 or height - 1 away.
            if ((num2 & 1) == 0)
            {
                num4 += (int)(app.gchr_atr_size_y[num] / 2);
            }
            else
            {
                num3 += (int)(app.gchr_atr_size_x[num] / 2);
            }
            if (num2 == 0)
            {
                num3 += (int)app.gchr_atr_size_x[num] - 1;
            }
            if (num2 == 3)
            {
                num4 += (int)app.gchr_atr_size_y[num] - 1;
            }
            num5 = num3;
            num6 = num4;
        }
        num5 /= 60;
        num6 /= 60;
        // mod 0 keeps full speed only for a tile value above atrWlk[3] and up to atrWlk[5].
        int num7 = (int)(app.map_data[num5][num6] & 8447);
        if (mod == 0)
        {
            if (num7 > (int)app.atrWlk[3] && num7 <= (int)app.atrWlk[5])
            {
                return spd;
            }
        }
        else
        {
            // Blocking tiles clamp spd to the distance to the tile boundary: x 130 lies 10 past
            // 120, so directions 0 and 3 get 60 - 10 = 50 and the others 10. Already aligned gives
            // 0.
            if (num7 > (int)app.atrWlk[3])
            {
                if ((num2 & 1) == 0)
                {
                    spd = (int)(app.gchr_x[num] / 60 * 60) - (int)app.gchr_x[num];
                }
                else
                {
                    spd = (int)(app.gchr_y[num] / 60 * 60) - (int)app.gchr_y[num];
                }
                if (spd < 0)
                {
                    spd *= -1;
                }
                if (num2 == 0 || num2 == 3)
                {
                    if (spd > 0)
                    {
                        spd = 60 - spd;
                    }
                }
            }
            return spd;
        }
        return spd / 2;
    }
    /// <summary>
    /// Returns pos shifted back one tile (pos - 60) when pos lies past num's x for odd move_muki
    /// (cod 0) or past its y for even move_muki (cod 1); otherwise 0, which chr_hit_chk_sub reads
    /// as no shift.
    /// </summary>
    private int bos_correc_pos(gameSystem.GameLib app, int num, int cod, int pos)
    {
        int result = 0;
        if (cod == 0 && (app.gchr_move_muki[num] & 1) == 1)
        {
            if (pos - (int)app.gchr_x[num] > 0)
            {
                result = pos - 60;
            }
        }
        else if (cod == 1 && (app.gchr_move_muki[num] & 1) == 0 && pos - (int)app.gchr_y[num] > 0)
        {
            result = pos - 60;
        }
        return result;
    }
    /// <summary>
    /// Fills gchr_height[num] with the low 4 bits of map_dat_height under the four corners of the
    /// object box, in order top-left, right, bottom, bottom-right; gchr_flg2 bit 1024 freezes the
    /// old values.
    /// </summary>
    private void chr_height_set(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_flg2[num] & 1024) != 0)
        {
            return;
        }
        // Subtracting 1 keeps the corners inside the box: a 60-wide box at x 120 samples 120 and
        // 179, both tile 2.
        int num2 = (int)app.gchr_atr_size_x[num] - 1;
        int num3 = (int)app.gchr_atr_size_y[num] - 1;
        for (int i = 0; i < 4; i++)
        {
            int num4 = (int)app.gchr_object_x[num];
            int num5 = (int)app.gchr_object_y[num];
            switch (i)
            {
            case 1:
                num4 += num2;
                break;
            case 2:
                num5 += num3;
                break;
            case 3:
                num4 += num2;
                num5 += num3;
                break;
            }
            int num6 = num4 / 60;
            int num7 = num5 / 60;
            // Corners off the map keep the previous height for that corner.
            if (num6 >= 0 && num6 < app.map_size_x && num7 >= 0 && num7 < app.map_size_y)
            {
                app.gchr_height[num][i] = (sbyte)(app.map_dat_height[num6][num7] & 15);
            }
        }
    }
    /// <summary>
    /// With mod 0 adds up the counts of the first pla entries of the map's row; pla 2 gives row[0]
    /// + row[1]. Other mods return 0.
    /// </summary>
    private int get_map_item_num2(gameSystem.GameLib app, int map, int pla, int mod)
    {
        int num = 0;
        for (int i = 0; i < pla; i++)
        {
            if (mod == 0)
            {
                num += (int)this.map_flo_max_tbl[map][i];
            }
        }
        return num;
    }
    /// <summary>
    /// Empties the tracked-character list: count in scr_hensu[3896], character numbers at 3940 +
    /// slot, and x, y, image and facing at 3900, 3920, 3960 and 3980 + slot, for up to 20 slots.
    /// </summary>
    private void sp_chr_init(gameSystem.GameLib app)
    {
        for (int i = 0; i < 20; i++)
        {
            app.scr_hensu[3940 + i] = 0;
        }
        app.scr_hensu[3896] = 0;
    }
    /// <summary>
    /// If num is tracked, puts it back at its stored position, image and facing; otherwise records
    /// its current state in the next slot, unless 20 are in use.
    /// </summary>
    private void sp_chr_req(gameSystem.GameLib app, int num)
    {
        int num2 = (int)app.scr_hensu[3896];
        int i;
        for (i = 0; i < num2; i++)
        {
            int num3 = i;
            if (app.scr_hensu[3940 + num3] == num)
            {
                app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3900 + num3];
                app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3920 + num3];
                app.gchr_image_num[num] = (sbyte)(app.scr_hensu[3960 + num3] & 255);
                app.gchr_move_muki[num] = (app.gchr_muki[num] = (sbyte)(app.scr_hensu[3980 + num3] & 255));
                break;
            }
        }
        // i equals the count only when no slot matched, so a found character is never added twice.
        if (i == num2 && i < 20)
        {
            int num3 = i;
            app.scr_hensu[3940 + num3] = (short)num;
            app.scr_hensu[3900 + num3] = app.gchr_object_x[num];
            app.scr_hensu[3920 + num3] = app.gchr_object_y[num];
            app.scr_hensu[3960 + num3] = (short)((int)app.gchr_image_num[num] & 255);
            app.scr_hensu[3980 + num3] = (short)((int)app.gchr_muki[num] & 255);
            app.scr_hensu[3896] += 1;
        }
    }
    /// <summary>
    /// Returns the slot holding num, or -1; slots holding 0 are skipped, so character 0 is never
    /// found.
    /// </summary>
    private int sp_chr_idx_get(gameSystem.GameLib app, int num)
    {
        int i;
        int result = -1;
        int num2 = (int)app.scr_hensu[3896];
        for (i = 0; i < num2; i++)
        {
            int num3 = (int)app.scr_hensu[3940 + i];
            if (num3 != 0)
            {
                if (num3 == num)
                {
                    result = i;
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Copies num's current position, image and facing into its slot, doing nothing if it is
    /// untracked.
    /// </summary>
    private void sp_chr_hensu_set(gameSystem.GameLib app, int num)
    {
        int num2 = this.sp_chr_idx_get(app, num);
        if (num2 >= 0)
        {
            app.scr_hensu[3900 + num2] = app.gchr_x[num];
            app.scr_hensu[3920 + num2] = app.gchr_y[num];
            app.scr_hensu[3960 + num2] = (short)((int)app.gchr_image_num[num] & 255);
            app.scr_hensu[3980 + num2] = (short)((int)app.gchr_muki[num] & 255);
        }
    }
    /// <summary>
    /// Returns 1 as soon as a moving floor or tracked character differs from what sp_chr_save would
    /// write for the map in scr_hensu[460] and [461], else 0.
    /// </summary>
    private int sp_chr_save_chk(gameSystem.GameLib app)
    {
        int num = 0;
        int num2 = (int)app.scr_hensu[460];
        int num3 = (int)app.scr_hensu[461];
        int num4 = (int)this.map_flo_max_tbl[num2][num3];
        if (num4 > 0)
        {
            for (int i = 2; i < app.eveChrCnt; i++)
            {
                if (app.gchr_move_type[i] != 5 || !this.gchr_chk_life(app, i))
                {
                    continue;
                }
                // After flo_idx_max floors have been compared, the rest are passed over.
                if (num == app.flo_idx_max)
                {
                    continue;
                }
                // The save slot comes from the floor's table row (set by mov_flor_init) and
                // flo_start_idx, matching the three values sp_chr_save writes.
                int num5 = app.flo_start_idx + (int)this.flo_thk_tbl[(int)app.gchr_think_val[i]][1];
                if ((int)app.scr_hensu[3897 + num5] != (int)app.gchr_x[i] || (int)app.scr_hensu[3898 + num5] != (int)app.gchr_y[i] || app.scr_hensu[3899 + num5] != (short)((int)app.gchr_spd[i] << 8 | (int)app.gchr_move_muki[i]))
                {
                    return 1;
                }
                num++;
            }
        }
        // Tracked characters compare all four stored fields; slots whose number is not positive
        // are ignored.
        int num6 = (int)app.scr_hensu[3896];
        for (int j = 0; j < num6; j++)
        {
            int num7 = j;
            int num8 = (int)app.scr_hensu[3940 + num7];
            if (num8 > 0)
            {
                if (app.scr_hensu[3900 + num7] != (int)app.gchr_x[num8] || (int)app.scr_hensu[3920 + num7] != (int)app.gchr_y[num8] || (int)app.scr_hensu[3960 + num7] != (int)((int)app.gchr_image_num[num8] & 255) || (int)app.scr_hensu[3980 + num7] != (int)((int)app.gchr_muki[num8] & 255))
                {
                    return 1;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Writes each live moving floor's x, y and packed speed and direction, up to flo_idx_max of
    /// them, then refreshes every tracked character's record.
    /// </summary>
    private void sp_chr_save(gameSystem.GameLib app, int map, int pla)
    {
        int num = 0;
        int num2 = (int)this.map_flo_max_tbl[map][pla];
        if (num2 > 0)
        {
            for (int i = 2; i < app.eveChrCnt; i++)
            {
                if (app.gchr_move_type[i] != 5 || !this.gchr_chk_life(app, i))
                {
                    continue;
                }
                if (num == app.flo_idx_max)
                {
                    continue;
                }
                int num3 = app.flo_start_idx + (int)this.flo_thk_tbl[(int)app.gchr_think_val[i]][1];
                app.scr_hensu[3897 + num3] = app.gchr_x[i];
                app.scr_hensu[3898 + num3] = app.gchr_y[i];
                // Speed goes in the high byte and move_muki in the low byte: spd 6 with direction
                // 3 stores 1539, which mov_flor_init splits back into 6 and 3.
                app.scr_hensu[3899 + num3] = (short)((int)app.gchr_spd[i] << 8 | (int)app.gchr_move_muki[i]);
                num++;
            }
        }
        int num4 = (int)app.scr_hensu[3896];
        for (int j = 0; j < num4; j++)
        {
            int num5 = j;
            int num6 = (int)app.scr_hensu[3940 + num5];
            if (num6 > 0)
            {
                app.scr_hensu[3900 + num5] = app.gchr_x[num6];
                app.scr_hensu[3920 + num5] = app.gchr_y[num6];
                app.scr_hensu[3960 + num5] = (short)((int)app.gchr_image_num[num6] & 255);
                app.scr_hensu[3980 + num5] = (short)((int)app.gchr_muki[num6] & 255);
            }
        }
    }
    /// <summary>
    /// Mode 0 refreshes every tracked character with a nonzero number; any other mode refreshes
    /// only num's slot and stops there.
    /// </summary>
    private void chr_lift_save(gameSystem.GameLib app, int map, int pla, int num, int mode)
    {
        int num2 = (int)app.scr_hensu[3896];
        int i;
        for (i = 0; i < num2; i++)
        {
            int num3 = i;
            int num4 = (int)app.scr_hensu[3940 + num3];
            if (mode == 0)
            {
                if (num4 != 0)
                {
                    app.scr_hensu[3900 + num3] = app.gchr_x[num4];
                    app.scr_hensu[3920 + num3] = app.gchr_y[num4];
                    app.scr_hensu[3960 + num3] = (short)((int)app.gchr_image_num[num4] & 255);
                    app.scr_hensu[3980 + num3] = (short)((int)app.gchr_muki[num4] & 255);
                }
            }
            else if (num4 != 0 && num4 == num)
            {
                app.scr_hensu[3900 + num3] = app.gchr_x[num4];
                app.scr_hensu[3920 + num3] = app.gchr_y[num4];
                app.scr_hensu[3960 + num3] = (short)((int)app.gchr_image_num[num4] & 255);
                app.scr_hensu[3980 + num3] = (short)((int)app.gchr_muki[num4] & 255);
                break;
            }
        }
    }
    /// <summary>
    /// False when the box from (x, y) spanning sizX by sizY touches another tracked character's
    /// stored 60-pixel cell or, for non-players, the player's box; true otherwise.
    /// </summary>
    private bool lift_suc_chk(gameSystem.GameLib app, int num, int x, int y, int sizX, int sizY)
    {
        int num2 = x;
        int num3 = num2 + sizX;
        int num4 = y;
        int num5 = num4 + sizY;
        int num6 = (int)app.scr_hensu[3896];
        for (int i = 0; i < num6; i++)
        {
            int num7 = i;
            int num8 = (int)app.scr_hensu[3940 + num7];
            if (num8 != 0 && num8 != num)
            {
                int num9 = (int)app.scr_hensu[3900 + num7];
                int num10 = (int)app.scr_hensu[3920 + num7];
                // Both ends are inclusive: a cell at x 120 spans 120 to 179, and a box at x 60
                // with sizX 60 ends at 120, so it already counts as touching.
                int num11 = num9 + 59;
                int num12 = num10 + 59;
                if (num2 <= num11 && num3 >= num9 && num4 <= num12 && num5 >= num10)
                {
                    return false;
                }
            }
        }
        if (num != app.plyIdx)
        {
            int num9 = (int)app.gchr_x[app.plyIdx];
            int num10 = (int)app.gchr_y[app.plyIdx];
            int num11 = num9 + ((int)app.gchr_atr_size_x[app.plyIdx] - 1);
            int num12 = num10 + ((int)app.gchr_atr_size_y[app.plyIdx] - 1);
            if (num2 <= num11 && num3 >= num9 && num4 <= num12 && num5 >= num10)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Marks all 16 fixed-floor slots free (-1) and the count zero; kotei_flo_req and kotei_flo_chk
    /// rely on that.
    /// </summary>
    private void kotei_flo_init(gameSystem.GameLib app)
    {
        app.kotei_flo_cnt = 0;
        for (int i = 0; i < 16; i++)
        {
            app.kotei_flo_num[i] = -1;
        }
    }
    /// <summary>
    /// Registers num in the first free slot unless it is already registered or all 16 slots are
    /// taken.
    /// </summary>
    private void kotei_flo_req(gameSystem.GameLib app, int num)
    {
        int i, result = -1;
        for (i = 0; i < 16; i++)
        {
            if (app.kotei_flo_num[i] == -1 && result == -1)
            {
                result = i;
            }
            else if (app.kotei_flo_num[i] == num)
            {
                result = i;
                break;
            }
        }
        // i reaches 16 only when num was not found, and result is the first free slot seen.
        if (i == 16 && result != -1)
        {
            app.kotei_flo_num[result] = (short)num;
            app.kotei_flo_x[result] = (short)((int)app.gchr_x[num] / 60);
            app.kotei_flo_y[result] = (short)((int)app.gchr_y[num] / 60);
            // The stored rectangle is in tiles: a floor at pixel x 130 with width 120 is recorded
            // as x 2 and width 2.
            app.kotei_flo_sx[result] = (short)((int)app.gchr_atr_size_x[num] / 60);
            app.kotei_flo_sy[result] = (short)((int)app.gchr_atr_size_y[num] / 60);
            app.kotei_flo_cnt++;
        }
    }
    /// <summary>
    /// Frees num's slot if it has one; should the count drop below zero, every slot is reset.
    /// </summary>
    private void kotei_flo_free(gameSystem.GameLib app, int num)
    {
        int i;
        int result = -1;
        for (i = 0; i < 16; i++)
        {
            if (app.kotei_flo_num[i] == num)
            {
                result = i;
                break;
            }
        }
        if (result != -1)
        {
            app.kotei_flo_num[result] = -1;
            app.kotei_flo_cnt--;
            if (app.kotei_flo_cnt < 0)
            {
                this.kotei_flo_init(app);
            }
        }
    }
    /// <summary>
    /// Returns 1 when tile (mx, my) falls inside any registered fixed floor, else 0.
    /// </summary>
    private int kotei_flo_chk(gameSystem.GameLib app, int mx, int my)
    {
        int num = 0;
        int i = 0;
        int j = 0;
        // Only occupied slots advance j, so the scan stops after kotei_flo_cnt entries or all 16
        // slots.
        while (j < (int)app.kotei_flo_cnt && i < 16)
        {
            if ((int)app.kotei_flo_num[i] != -1)
            {
                if (mx >= (int)app.kotei_flo_x[i] && mx < (int)(app.kotei_flo_x[i] + app.kotei_flo_sx[i]) && my >= (int)app.kotei_flo_y[i] && my < (int)(app.kotei_flo_y[i] + app.kotei_flo_sy[i]))
                {
                    num = 1;
                    break;
                }
                j++;
            }
            i++;
        }
        return num;
    }
    /// <summary>
    /// Links moving floor num to the flo_thk_tbl row for this map whose ordinal equals flo_idx_max,
    /// sets its speed, direction and end point, and restores a saved state; a floor with no row is
    /// registered as fixed instead.
    /// </summary>
    private void mov_flor_init(gameSystem.GameLib app, int num)
    {
        int num2 = 0;
        // The map key is scr_hensu[460] in the upper bits and scr_hensu[461] in the low two: 2 and
        // 1 give 2 << 2 | 1 = 9.
        int num3 = (int)app.scr_hensu[460] & 63; 
        num3 = (num3 << 2 | (int)app.scr_hensu[461]);
        int num4;
        for (num4 = 0; this.flo_thk_tbl[num4][0] != -1; num4++)
        {
            if ((int)this.flo_thk_tbl[num4][0] == num3 && (int)this.flo_thk_tbl[num4][1] == app.flo_idx_max)
            {
                num2 = 1;
                app.gchr_think_val[num] = (short)num4;
                app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[num4][5];
                app.gchr_bas_spd[num] = (short)((int)this.flo_thk_tbl[num4][6] * 2);
                app.gchr_flg[num] |= 128;
                app.gchr_spd[num] = app.gchr_bas_spd[num];
                // A floor with a scr_flg index starts at speed 0 while that flag is clear;
                // mov_flor_flg_chk later starts it.
                if ((int)this.flo_thk_tbl[num4][7] != 999 && (int)app.scr_flg[(int)this.flo_thk_tbl[num4][7]] == 0)
                {
                    app.gchr_spd[num] = 0;
                }
                int num5;
                // The direction is chosen from bit 0 of column 2 and the order of the endpoints: 0
                // or 2 on one axis, 3 or 1 on the other, with the first of each pair when column 3
                // is not greater than column 4.
                if ((this.flo_thk_tbl[num4][2] & 1) == 0)
                {
                    num5 = ((int)this.flo_thk_tbl[num4][3] <= (int)this.flo_thk_tbl[num4][4]) ? 0 : 2;
                }
                else
                {
                    num5 = ((int)this.flo_thk_tbl[num4][3] <= (int)this.flo_thk_tbl[num4][4]) ? 3 : 1;
                }
                app.gchr_move_muki[num] = (sbyte)num5;
                // The target defaults to the column 4 endpoint in pixels.
                int num6 = (int)this.flo_thk_tbl[num4][4] * 60;
                int num7 = app.flo_start_idx + app.flo_idx_max; 
                int num8 = app.scr_hensu[3899 + num7] >> 8 & 255;
                // A save slot with x of -1 or a stored speed of 0 or less is treated as empty and
                // seeded from the object position.
                if ((int)app.scr_hensu[3897 + num7] == -1 || num8 <= 0)
                {
                    app.scr_hensu[3897 + num7] = app.gchr_object_x[num];
                    app.scr_hensu[3898 + num7] = app.gchr_object_y[num];
                }
                else
                {
                    app.gchr_x[num] = (app.gchr_object_x[num] = app.scr_hensu[3897 + num7]);
                    app.gchr_y[num] = (app.gchr_object_y[num] = app.scr_hensu[3898 + num7]);
                    app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3899 + num7] & 255);
                    app.gchr_think_cnt[num] = 0;
                    // A restored direction other than the default means the floor was heading
                    // back, so the target becomes the column 3 endpoint.
                    if (num5 != (int)app.gchr_move_muki[num])
                    {
                        num6 = (int)this.flo_thk_tbl[num4][3] * 60;
                    }
                }
                // Column 2 equal to 0 stores the target in gchr_bef_x; any other value stores it
                // in gchr_bef_y.
                if ((int)this.flo_thk_tbl[num4][2] == 0)
                {
                    app.gchr_bef_x[num] = (short)num6;
                }
                else
                {
                    app.gchr_bef_y[num] = (short)num6;
                }
                // Each match advances flo_idx_max, so floors pair with table rows in the order
                // they are initialized.
                app.flo_idx_max++;
                break;
            }
        }
        if (num2 == 0)
        {
            this.kotei_flo_req(app, num);
        }
    }
    /// <summary>
    /// Starts a floor held at speed 0 once its scr_flg index becomes nonzero, setting base speed
    /// and returning 1; after that its speed is no longer 0, so it fires once.
    /// </summary>
    private int mov_flor_flg_chk(gameSystem.GameLib app, int num)
    {
        int result = 0;
        int index = (int)app.gchr_think_val[num]; 
        if ((int)this.flo_thk_tbl[index][7] != 999 && (int)app.gchr_spd[num] == 0 && (int)app.scr_flg[(int)this.flo_thk_tbl[index][7]] != 0)
        {
            app.gchr_spd[num] = app.gchr_bas_spd[num];
            result = 1;
        }
        return result;
    }
}
