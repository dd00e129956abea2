/*
 * Moves characters one step per call toward their target positions and decides, through tile,
 * height and character-overlap tests, whether the player may keep walking into the next grid cell.
 * For the player under eve -1, gctrl_gchr_move_add works in 16.16 fixed point held in
 * ply_fmov_x/y. When the target is reached with part of the step left over, it probes the next
 * cell with talk_chk, map_fal_chk and mov_hit_chk before extending gchr_object_x/y; other
 * characters step in whole pixels clamped to their speed. land_hit_chk tests the four box corners
 * against the tile map, squ_hit_chk searches other characters for a box overlap, and
 * chr_nuru_move_chk and presence_chk combine the two. ply_act_init sets targets, speeds and
 * scr_hensu flags for action codes 4, 5, 8, 9, 10 and 11 to 13, all through the GameLib arrays
 * indexed by character number.
 */
using UnityEngine;

public partial class gameSystem
{

    /// <summary>
    /// Returns 255 while the character is still moving or waiting, 2 on arrival, and 0 when the
    /// player's continued walk is stopped by an event, fall or talk check. Calls with eve other
    /// than -1 return right after the step, so the arrival logic below runs only for eve -1.
    /// </summary>
    private int gctrl_gchr_move_add(GameLib app, int num, int mode, int eve)
    {
        int fd, f2;
        short cm, dm, em, fm;
        int gm, hm, i, l;
        int m = 0;
        int n = 0;
        int o, p;
        int r = 0;
        int t = 0;

        if (eve == -1 && num == app.plyIdx)
        {
            player_old_mov = 2; //old
        }

        i = l = 0;




        // gm is the step in whole pixels per call; for eve -1 it may be replaced below by the
        // stored player speed, a default, or ply_spd_chg.
        gm = app.gchr_spd[num];

        if (eve == -1)
        {

            // The player's speed is stored on every such call so that the sub character, moved
            // later, can walk at the same speed.
            if (app.plyIdx == num)
            {
                app.old_speed = gm;
            }

            // With no scroll lock, no move_chr_cnt and bits 0 and 1 of scr_hensu[4084] clear, the
            // sub character copies the player's speed. old_speed of -1 means none is stored, and
            // half a grid step is used instead: with cel_move_cnt 4 that is 60/4/2 = 7 pixels.
            if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[4084] & 3) == 0)
            {
                if (app.old_speed != -1)
                {
                    gm = app.old_speed;
                }
                else
                {
                    gm = 60 / cel_move_cnt / 2;
                }
            }

            // For characters 0 and 1, a nonzero ply_spd_chg overrides every speed chosen above.
            if ((num < 2) && (app.ply_spd_chg[num] != 0))
            {
                gm = app.ply_spd_chg[num];
            }
        }
        fd = 2;

        // A pushed character with a think count left waits one call: the count drops by one and
        // 255 is returned with no movement.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }
        // cm/dm keep the signed distance to the target and em/fm its magnitude; both are cast to
        // short, so the distance must fit in 16 bits.
        em = cm = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        fm = dm = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if (em < 0)
        {
            em *= -1;
        }
        if (fm < 0)
        {
            fm *= -1;
        }


        // The player path works in 16.16 fixed point: o/p are the target, m/n the current
        // position, and r/t (copied to u/v) the signed distance still to go.
        if (num == app.plyIdx && eve == -1)
        {
            o = app.gchr_object_x[num] * 65536;
            p = app.gchr_object_y[num] * 65536;
            m = app.ply_fmov_x[num];
            n = app.ply_fmov_y[num];
            int u = r = o - app.ply_fmov_x[num];
            int v = t = p - app.ply_fmov_y[num];
            if (app.ply_fmov_spd[num] != 0)
            {
                hm = app.ply_fmov_spd[num];
            }
            else
            {
                hm = gm * 65536;
            }
            // When both axes move at once and neither chg_key_flg nor an ply_efe_num effect in
            // 3..5 with a nonnegative count applies, hm is scaled by 0.75 divided by _KEY_DIR_2.
            // The product is taken in a long: hm = 8*65536 times 49152 is about 2.6e10, beyond int
            // range.
            if ((app.chg_key_flg == 0) && ((app.ply_efe_num < 3 || app.ply_efe_num > 5) || app.ply_efe_cnt < 0))
            {
                if ((r != 0) && (t != 0))
                {
                    long wrk;

                    int asm = (3 * 65536) / 4;		/* n/65536 */
                    wrk = hm;
                    wrk *= asm;
                    wrk /= _KEY_DIR_2;
                    hm = (int)wrk;
                    // The scaled step never drops below asm, which is 0.75 pixel in fixed point.
                    if (hm < asm)
                    {
                        hm = asm;
                    }

                    app.ply_buf_chk = 0;
                }
            }
            // i/l carry the full signed step; an axis with no distance left gets 0.
            if (r > 0)
            {
                i = hm;
            }
            else if (r < 0)
            {
                i = hm * -1;
            }
            if (t > 0)
            {
                l = hm;
            }
            else if (t < 0)
            {
                l = hm * -1;
            }
            // ply_fmov_x/y advance by the full step and may pass the target, while m/n below get
            // the step clamped to the distance left. The gap between them is the leftover that the
            // arrival code uses to continue the walk.
            app.ply_fmov_x[num] += i;
            app.ply_fmov_y[num] += l;
            if (u < 0)
            {
                u *= -1;
            }
            if (v < 0)
            {
                v *= -1;
            }
            // Example: from x 100 to target 105 at 8 px per call, ply_fmov_x becomes 108*65536 but
            // u is clamped to 5*65536, so gchr_x lands exactly on 105.
            if (u > hm)
            {
                u = hm;
            }
            if (v > hm)
            {
                v = hm;
            }
            if (r < 0)
            {
                u *= -1;
            }
            if (t < 0)
            {
                v *= -1;
            }
            m += u;
            n += v;
            app.gchr_x[num] = (short)(m / 65536);
            app.gchr_y[num] = (short)(n / 65536);

            // The target is not reached yet: the move goes on, and if atrWlk[5] is positive the
            // tile under the new position is checked with talk_chk mode 3. A result above
            // atrWlk[3] and up to atrWlk[5] calls srip_spc_key_set unless spike_chk is true.
            if ((m != o) || (n != p))
            {
                shared_data.sys_window_flg |= 16;
                fd = 255;
                if (app.atrWlk[5] > 0)
                {
                    f2 = talk_chk(app, num, (app.gchr_x[num]), (app.gchr_y[num]), app.ply_fmov_muki[num], 3);
                    if (f2 > app.atrWlk[3] && f2 <= app.atrWlk[5])
                    {
                        if (spike_chk(app) == false)
                        {
                            srip_spc_key_set(app);
                        }
                    }
                }
            }
            else
            {
                // In mode 2 the leftover is dropped by snapping the fixed position to the arrived
                // pixel, which makes m equal ply_fmov_x, so the walk does not continue past this
                // target.
                if (mode == 2)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
                if (app.chg_key_flg != 0)
                {
                    app.chg_key_flgw = -1;
                }
            }
        }
        else
        {
            // Non-player or event path: each axis moves at most gm pixels, with the sign restored
            // afterwards. Example: 30 px to the left at gm 8 gives em 8, then -8.
            if (em > gm)
            {
                em = (short)gm;
            }
            if (fm > gm)
            {
                fm = (short)gm;
            }
            if (cm < 0)
            {
                em *= -1;
            }
            if (dm < 0)
            {
                fm *= -1;
            }
            app.gchr_x[num] += em;
            app.gchr_y[num] += fm;

            // Not yet arrived; for the sub character the stored speed is cleared, so it uses the
            // half-step default until the player's next call stores a speed again.
            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
            {
                if (num == app.ply_sub_num && eve == -1)
                {
                    app.old_speed = -1;
                }
                fd = 255;
            }
            // Characters 0 and 1 keep their fixed-point positions in step with the integer ones,
            // so a later player-path call starts from the right place.
            if (num < 2)
            {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }


        if (eve != -1)
            return fd;

        // Arrival handling, reached only for eve -1.
        if (fd == 2)
        {
            if (num == app.plyIdx)
            {
                app.player_walk_end_flg |= 4;

                // dmg_yuka_chk is raised only when scr_hensu[465] is 0, no scroll lock is active
                // and no message wait is pending.
                if (app.scr_hensu[465] == 0)
                {
                    if (Scr_lock_chk(app) == false)
                    {
                        if (app.scr_msg_wait == 0)
                        {
                            app.dmg_yuka_chk = 1;
                        }
                    }
                }


                // m differs from ply_fmov_x/y only when the last step was clamped at the target,
                // so part of the step is left to carry into the next cell. When the player was
                // already standing on the target both are equal and nothing continues.
                if (m != app.ply_fmov_x[num] || n != app.ply_fmov_y[num])
                {
                    int sav = -1;

                    // sav stays -1 while SYS_KEY_BUTTON_MOVE_END is set in gchr_flg.
                    if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0)
                    {
                        // When the key is held, or sys_save[28] is above 1, the direction
                        // comes from the pad and any queued next position is dropped. Otherwise it
                        // comes from the queued position.
                        if (app.sys_save[28] > 1 || (app.joy & gameSystem.DEF_KEY_MOVE) != 0)
                        {
                            sav = key_vect_get(app.joy);
                            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                            {
                                ply_next_pos_init(app);
                            }
                        }
                        else
                        {

                            sav = key_vect_get(ply_next_pos_key_get(app));
                        }
                    }


                    // The walk continues only when the requested direction equals the current
                    // facing ply_fmov_muki.
                    if (sav == app.ply_fmov_muki[num])
                    {
                        int q, a, b, tid;
                        sbyte c;
                        int asm, bsm;
                        // q is the pixel x after one more full step and csm the pixel x of the
                        // overshot position. Both are rounded to the 60/cel_move_cnt grid, up when
                        // moving right and down when moving left. Example with a 15-px grid:
                        // ply_fmov_x at 108 px and i 8 px give q 116; both 116 and 108 round up to
                        // 120.
                        int csm = asm = app.ply_fmov_x[num];
                        if (i != 0)
                        {
                            asm += i;
                            q = asm / 65536;
                        }
                        else
                        {
                            q = asm / 65536;
                        }
                        csm /= 65536;
                        if (r > 0)
                        {
                            q = ((q + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                            csm = ((csm + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                        }
                        else if (r < 0)
                        {
                            q = (q / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                            csm = (csm / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                        }
                        // The same rounding on y gives a (the probe row) and dsm (the new target
                        // row).
                        int dsm = bsm = app.ply_fmov_y[num];
                        if (l != 0)
                        {
                            bsm += l;
                            a = bsm / 65536;
                        }
                        else
                        {
                            a = bsm / 65536;
                        }
                        dsm /= 65536;
                        if (t > 0)
                        {
                            a = ((a + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                            dsm = ((dsm + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                        }
                        else if (t < 0)
                        {
                            a = (a / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                            dsm = (dsm / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
                        }

                        // esm set means the walk must not continue. Causes are a talk target with
                        // move type 16, an event that starts, a fall, or a mode-99 talk_chk
                        // id up to atrWlk[3].
                        bool esm = false;
                        // talk_chk mode 0 looks for a character at the probe cell in direction
                        // sav; -1 means none, and then bk_talk_id is set to -1 and makParCnt
                        // reset.
                        tid = talk_chk(app, num, (short)q, (short)a, (sbyte)sav, 0);
                        if (tid != -1)
                        {
                            if (app.gchr_move_type[tid] == 16)
                            {
                                esm = true;
                            }
                            else
                            {
                                esm = Scr_event_go_chk_sub(app, (short)tid, 1);
                            }
                        }
                        else
                        {
                            app.bk_talk_id = tid;
                            app.makParCnt = 0;
                        }
                        if (!esm)
                        {
                            if (map_fal_chk(app, num) != 0)
                            {
                                esm = true;
                            }
                            else
                            {
                                tid = talk_chk(app, num, (short)q, (short)a, (sbyte)sav, 99);
                                if (tid >= 0 && app.atrWlk[3] > 0 && tid <= app.atrWlk[3])
                                {
                                    esm = true;
                                }
                            }
                        }
                        if (!esm)
                        {
                            // mov_hit_chk at the probe cell passes only when the result is below
                            // atrWlk[1] and bit 8192 is clear.
                            b = mov_hit_chk(app, num, (short)q, (short)a, (app.ply_fmov_muki[num]), 0);
                            // For a facing value with bit 4 set, a second probe is taken from the
                            // current position offset by row 0 of nuru_chk_tbl for that facing,
                            // snapped down to the grid. If that probe is at or above atrWlk[1], b
                            // is forced to 8192, which blocks. The facing is used as the table
                            // index, so nuru_chk_tbl needs rows for these values.
                            if ((((app.ply_fmov_muki[num] & 4)) != 0) && (b < app.atrWlk[1]) && ((b & 8192) == 0))
                            {
                                int xsm, ysm;
                                c = (app.ply_fmov_muki[num]);
                                xsm = ((((app.gchr_x[num] + nuru_chk_tbl[c][0][0]) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                                ysm = ((((app.gchr_y[num] + nuru_chk_tbl[c][0][1]) / (60 / cel_move_cnt)) * (60 / cel_move_cnt)));
                                b = mov_hit_chk(app, num, (short)xsm, (short)ysm, c, 0);
                                if (b >= app.atrWlk[1])
                                {
                                    b = 8192;
                                }
                            }
                            // Passable: the integer position jumps to the overshot fixed position,
                            // the target moves to the next grid cell (csm, dsm), the arrival bit 4
                            // is cleared and 255 is returned, so the walk never stops at the old
                            // cell.
                            if ((b < app.atrWlk[1]) && ((b & 8192) == 0))
                            {
                                app.gchr_x[num] = (short)((app.ply_fmov_x[num] / 65536));
                                app.gchr_y[num] = (short)((app.ply_fmov_y[num] / 65536));
                                app.gchr_object_x[num] = (short)csm;
                                app.gchr_object_y[num] = (short)dsm;
                                app.player_walk_end_flg &= ~4;
                                shared_data.sys_window_flg |= 16;
                                fd = 255;
                                if (app.atrWlk[5] > 0)
                                {
                                    b = talk_chk(app, num, (short)q, (short)a, (sbyte)app.ply_fmov_muki[num], 3);
                                    if (b > app.atrWlk[3] && b <= app.atrWlk[5])
                                    {
                                        if (spike_chk(app) == false)
                                        {
                                            srip_spc_key_set(app);
                                        }
                                    }
                                }
                                boots_ctrl(app);
                            }
                        }
                        else
                        {
                            // This else belongs to the if (!esm) above: an event, fall or talk
                            // stop returns 0. A wall found by mov_hit_chk leaves fd at 2 instead.
                            fd = 0;
                        }
                    }
                }
                // Whenever the walk does not continue, the overshoot is dropped by snapping the
                // fixed position to the integer pixel. Mode 1 then repeats the tile check and
                // boots_ctrl at the stopping position.
                if (fd != 255)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    if (mode == 1)
                    {
                        if (app.atrWlk[5] > 0)
                        {
                            f2 = talk_chk(app, num, app.gchr_x[num], (app.gchr_y[num]), app.ply_fmov_muki[num], 3);
                            if (f2 > app.atrWlk[3] && f2 <= app.atrWlk[5])
                            {
                                if (spike_chk(app) == false)
                                {
                                    srip_spc_key_set(app);
                                }
                            }
                        }
                        boots_ctrl(app);
                    }
                }
            }
            else if (app.gchr_char_type[num] == 4 && ((app.gchr_flg[num] & 0x02000000) != 0))
            {
                f2 = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if (f2 >= app.atrWlk[5])
                {

                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~0x02000080;
                }
            }
        }
        // While the player moves with both bits 0x80 and 0x02 of scr_hensu[4084] set, its speed
        // and facing are copied to chr_ind_spd/chr_ind_muki.
        if (fd == 255 && num == app.plyIdx)
        {
            if ((app.scr_hensu[4084] & 0x82) == 0x82)
            {
                app.chr_ind_spd = gm;
                app.chr_ind_muki = app.ply_fmov_muki[num];
            }
        }
        if (app.gchr_move_type[num] == 0 && num == app.plyIdx)
        {
            app.ply_buf_chk = 0;
        }
        return fd;
    }

    /// <summary>
    /// Returns 0 when no move applies, 1 when a passable cell is found (its position left in
    /// nuru_xw/nuru_yw and direction in nuru_vec), or 2 when the player faces a type-1 character
    /// that char_atr_chk accepts. Only characters of char type 0 get past the first checks.
    /// </summary>
    int chr_nuru_move_chk(GameLib app, int num, int vec, int speed)
    {
        // With sys_save[28] at 0, a queued next position also rules the move out; otherwise only
        // the char type, the move-end flag and worpWalkOld are checked.
        if (app.sys_save[28] == 0)
        {
            if (app.ply_next_pos_x != -1 || app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)
            {
                return 0;
            }
        }
        else if (app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0)
        {
            return 0;
        }
        if (app.gchr_char_type[num] == 0)
        {
            if (app.ply_fal_flg >= 2 || (app.scr_hensu[4084] & 128) != 0)
            {
                return 0;
            }
        }
        if ((app.gchr_flg[num] & 262144) != 0)
        {
            return 0;
        }

        int x, y;
        int rsm = 0;
        app.nuru_vec = 0;
        int ssm;
        int tsm = 0;
        // A speed above one grid step starts the scan at row 0 of nuru_chk_tbl[vec], otherwise at
        // row 2. Row 0 only records nuru_xw/yw and nuru_vec, since the land and character tests
        // need ssm above 0.
        if (speed > 60 / cel_move_cnt)
        {
            ssm = 0;
        }
        else
        {
            ssm = 2;
        }

        while (true)
        {

            // Each data row gives an x/y offset, snapped down to the grid, and a direction. For
            // facings 0 to 3 the probe is moved one grid step further along the facing before
            // land_hit_chk.
            if (tsm == 0)
            {
                x = app.nuru_xw = (short)((app.gchr_x[num] + nuru_chk_tbl[vec][ssm][0]) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
                y = app.nuru_yw = (short)((app.gchr_y[num] + nuru_chk_tbl[vec][ssm][1]) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
                app.nuru_vec = nuru_chk_tbl[vec][ssm][2];
                if (ssm > 0)
                {
                    if (app.gchr_move_muki[num] <= 3)
                    {
                        x = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], 60 / cel_move_cnt);
                        y = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], 60 / cel_move_cnt);
                    }
                    if (land_hit_chk(app, num, x, y) != 0)
                    {
                        tsm = squ_hit_chk(app, num, x, y, 0);
                        // An empty cell returns 0 unless gctrl_ex_worp_hit_chk reports a hit; then
                        // tsm stays -1, and that is read as success at the next row with -1 in
                        // column 0.
                        if (tsm == -1 && gctrl_ex_worp_hit_chk(app, num, (short)x, (short)y) == 0)
                        {
                            return 0;
                        }
                        // A character of type 4, or scr_flg[15] being set, returns 0. A character
                        // whose image number is 1 returns 2 only when the player pushes a
                        // char-type-1 character accepted by char_atr_chk, and 0 otherwise. Any
                        // other image number lets the scan go on.
                        if (tsm >= 0)
                        {
                            if (app.gchr_char_type[tsm] == 4 || app.scr_flg[15] != 0)
                            {
                                return 0;
                            }
                            sbyte chrType = (sbyte)app.gchr_image_num[tsm];
                            switch (chrType)
                            {
                                case 1:

                                    if (app.gchr_char_type[num] == 0 && app.gchr_char_type[tsm] == 1)
                                    {
                                        if (char_atr_chk(app, app.plyIdx, (app.nuru_vec), tsm) == true)
                                        {
                                            return 2;
                                        }
                                    }
                                    return 0;
                            }
                            tsm = 0;
                        }
                    }
                }
            }
            ssm++;
            // A row with -1 in column 0 is a control row. With -2 in column 1 it runs mov_hit_chk
            // at the saved cell: a blocked result skips one row, and a passable one returns 1.
            // With -1 in column 1 it ends the scan with 0, unless tsm is -1, which returns 1.
            if (nuru_chk_tbl[vec][ssm][0] == -1)
            {
                if (nuru_chk_tbl[vec][ssm][1] == -2)
                {
                    if (tsm == 0)
                    {
                        tsm = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
                    }
                    if ((tsm < 0) || (tsm >= app.atrWlk[1]))
                    {
                        ssm++;
                        tsm = 0;
                    }
                    else if ((tsm & 8192) != 0)
                    {
                        ssm++;
                        tsm = 0;
                    }
                    else
                    {
                        rsm = 1;
                        break;
                    }
                }
                else
                {
                    if (tsm < 0)
                    {
                        rsm = 1;
                        break;
                    }
                    if (nuru_chk_tbl[vec][ssm][1] == -1)
                        break;
                    ssm++;
                    tsm = 0;
                }
            }
        }
        return rsm;
    }

    /// <summary>
    /// Scans characters from eveChrCnt-1 down to 0 for a box overlapping the caller's box placed at
    /// x/y. In mode 2 it counts every hit in squ_hit_cnt and returns the first one found (the
    /// highest index); otherwise it stops at the first hit. Both return -1 when none is found.
    /// </summary>
    int squ_hit_chk(GameLib app, int num, int x, int y, int mod)
    {
        int a, b, c, d, e, f, g, h, i, l;

        int m = -1;

        // The caller's box is shrunk by one pixel on each side: for size 60 at x 120 it spans 121
        // to 178, so boxes that only touch edges do not overlap.
        b = x + (app.gchr_atr_size_x[num] - 2);
        c = y + (app.gchr_atr_size_y[num] - 2);

        x++;
        y++;

        l = 0;


        if (num == app.plyIdx && (app.scr_hensu[4084] & 12) != 0)
        {
            l = 1;
        }

        app.squ_hit_cnt = 0;
        for (a = app.eveChrCnt - 1; a >= 0; a--)
        {

            // The caller, the acting character, the sub character, type 14, off-screen, dead and
            // 32-flagged characters never count.
            if (a == num || a == app.ply_act_num || a == app.ply_sub_num || app.gchr_char_type[a] == 14)
            {
                continue;
            }

            d = b;
            e = c;
            if (chk_scr_area(app, a, (int)app.gchr_x[a], (int)app.gchr_y[a], 0, 0) == true)
            {

                if (gchr_chk_life(app, a) == true && ((app.gchr_flg[a] & 32) == 0))
                {
                    // Types 2, 9, 11 and 12 are only tested when mod is nonzero. They
                    // are then treated as one full 60-pixel cell, whatever their size.
                    if ((mod != 0) || ((app.gchr_char_type[a] != 2) && (app.gchr_char_type[a] != 9) && (app.gchr_char_type[a] != 11) && (app.gchr_char_type[a] != 12)))
                    {

                        f = app.gchr_x[a];
                        g = app.gchr_y[a];
                        if ((app.gchr_char_type[a] != 2) && (app.gchr_char_type[a] != 9) && (app.gchr_char_type[a] != 11) && (app.gchr_char_type[a] != 12))
                        {
                            h = (app.gchr_x[a] + (app.gchr_atr_size_x[a] - 1));
                            i = (app.gchr_y[a] + (app.gchr_atr_size_y[a] - 1));

                        }
                        else
                        {

                            h = app.gchr_x[a] + 59;
                            i = app.gchr_y[a] + 59;
                        }
                        // The overlap test is inclusive on both axes: the caller's span must meet
                        // the other character's span from f/g to h/i.
                        if (x <= h && d >= f && y <= i && e >= g)
                        {
                            if (mod == 2)
                            {
                                if (app.squ_hit_cnt == 0)
                                {
                                    m = a;
                                }
                                app.squ_hit_cnt++;
                            }
                            else
                            {
                                break;
                            }

                        }

                    }
                }
            }

        }



        // In other modes, a loop that ends without a hit leaves a at -1.
        if (mod == 2)
        {
            a = m;
        }

        return a;

    }

    /// <summary>
    /// Here x/y are cell indices, not pixels. The result is 2 when the height has all 15
    /// bits set, 1 at wall level, else 0.
    /// </summary>
    int spc_land_hit_chk(GameLib app, int num, int x, int y)
    {
        int q, a;

        int fsm = 0;
        // Only the low four bits of the height entry are used.
        q = ((app.map_dat_height[x][y]) & 15);
        if (q == 15)
        {
            return 2;
        }
        a = map_hit_get(app, 0, x, y, 1);
        if (a >= app.atrWlk[1])
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Tests the four corners of the box at x/y in the order move_point_tbl2 gives for the facing.
    /// Returns 0 when blocked, 1 when passable, and 2 when passable with some corner at 15
    /// height. toti_kaidan_chk on any corner also yields 0.
    /// </summary>
    int land_hit_chk(GameLib app, int num, int x, int y)
    {

        int q, a, b, c, d, e, f, g, h, i, l, m, n, o;

        int p = 0;

        int r = 0;

        // m/n are the offsets from the box origin to its far edges; f selects which corner order
        // move_point_tbl2 uses for the facing.
        m = app.gchr_atr_size_x[num] - 1;
        n = app.gchr_atr_size_y[num] - 1;
        f = ((app.gchr_muki[num]) & 3);

        for (a = 0; a < 4; a++)
        {

            // b/c are the corner at the probe position and d/e the same corner at the current
            // position. Corner code 0 keeps the origin, 1 adds the width, 2 the height, and 3
            // both.
            b = x; c = y; d = app.gchr_x[num]; e = app.gchr_y[num];

            switch (move_point_tbl2[f][a])
            {
                case 1:
                    {
                        b += m;
                        d += m;
                        break;
                    }
                case 2:
                    {
                        c += n;
                        e += n;
                        break;
                    }
                case 3:
                    {
                        b += m;
                        c += n;
                        d += m;
                        e += n;
                        break;
                    }

            }
            // Map tiles are 60 pixels wide, so pixel 119 falls in tile 1.
            i = b / 60; l = c / 60;

            // A corner at a negative coordinate or off the map counts as wall and ends the loop
            // early, so the result is 0.
            if (b < 0 || c < 0 || map_over_chk(app, num, i, l))
            {
                g = app.atrWlk[1];
                break;
            }
            g = map_hit_get(app, num, i, l, 0);

            h = ((app.map_dat_height[i][l]) & 15);
            if (h == 15)
            {  /* 空中 */
                p = 1;
            }

            // o is the tile under the same corner at the current position, compared with the probe
            // tile g.
            o = map_hit_get(app, num, (d / 60), (e / 60), 0);
            // Going from one tile at atrWlk[23] or above to another is blocked when the
            // corner height differs from the height stored for that corner.
            if (o >= app.atrWlk[23] && g >= app.atrWlk[23] && h != app.gchr_height[num][move_point_tbl2[f][a]])
            {
                g = app.atrWlk[1];
                break;
            }
            // The partial-tile ranges are tested in ascending threshold order, so
            // atrWlk[22] < [11] < [15] < [19] must hold. A negative sub-check
            // result clears the corner.
            if ((g > app.atrWlk[22]) && (h < 15))
            {
                if (g <= app.atrWlk[11])
                {
                    if (hedge_hit_chk(app, g, move_point_tbl2[f][a], d, e, b, c, i, l) < 0)
                    {
                        g = 0;
                    }
                }
                else if (g <= app.atrWlk[15])
                {

                    if (L_hit_chk(app, g, move_point_tbl2[f][a], d, e, b, c, i, l) < 0)
                    {
                        g = 0;
                    }

                }
                else if (g <= app.atrWlk[19])
                {

                    if (blk_hit_chk(app, g, move_point_tbl2[f][a], x, y, m, n, i, l) < 0)
                    {
                        g = 0;
                    }

                }
            }
            else if (h >= 15)
            {
                // A corner at height 15 whose tile passes toti_kaidan_chk sets r, which turns an
                // otherwise passable result into 0.
                if (toti_kaidan_chk(app, g) == true)
                {
                    r = 1;
                }
            }

            // A corner at or above atrWlk[1] ends the loop with a below 4, which returns 0; only a
            // loop that checks all four corners can pass.
            if (g >= app.atrWlk[1])
            {
                break;
            }
        }


        if (a == 4)
        {
            if (r != 0)
            {
                return 0;
            }
            if (p != 0)
            {
                return 2;
            }
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns 1 when the cell one 60-px step ahead along gchr_muki is passable by land_hit_chk and
    /// holds no other character, else 0.
    /// </summary>
    int presence_chk(GameLib app, int num)
    {
        int x, y;
        x = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
        y = (muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60));
        if (land_hit_chk(app, num, x, y) != 0)
        {
            if (squ_hit_chk(app, num, x, y, 0) < 0)
            {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Clamps pos to at most spd in size, keeping its sign: pos -20 with spd 8 gives -8, pos 5
    /// gives 5.
    /// </summary>
    int ply_mov_add_get(GameLib app, int pos, int spd)
    {
        int a, b;

        a = b = pos;
        if (a < 0)
        {
            a *= -1;
        }
        if (a > spd)
        {
            a = spd;
        }
        if (b < 0)
        {
            a *= -1;
        }
        return a;
    }

    void ply_status_set(GameLib app, int pidx, int mode)
    {

        // scr_hensu[430 + pidx] selects an hp slot; only slots 0 and 1 are written, at
        // scr_hensu[3878] and [3879].
        int x = app.scr_hensu[430 + pidx];

        if ((app.gchr_flg[pidx] & 1) != 0)
        {
            if (x >= 0 && x < 2)
            {
                app.scr_hensu[3878 + x] = app.gchr_hp[pidx];
            }

            // The sub character's position is saved to scr_hensu only while bit 2 of
            // scr_hensu[4084] is set.
            if (pidx == app.ply_sub_num && ((app.scr_hensu[4084] & 2) != 0))
            {
                app.scr_hensu[3874 + pidx] = app.gchr_x[pidx];
                app.scr_hensu[3876 + pidx] = app.gchr_y[pidx];
                app.ply_sub_mov_flg = 0;
            }
        }

    }

    /// <summary>
    /// Always returns 1, whatever the arguments.
    /// </summary>
    int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY)
    {
        return 1;
    }

    void ply_act_init(GameLib app, int num, int act)
    {
        // The key wait is raised before any early return below, so even a rejected call adds 4.
        shared_data.syswindow_key_on_wait += 4;

        int aa, e;
        short dd;
        int t;

        if (num < 2)
        {
            if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[4084] & 4) != 0)
            {
                return;
            }

            // Characters 0 and 1 use their own pair slots at t = 2..3 and 4..5 of
            // ply_act_mov_pos/ply_act_mov_sub; every other character shares slots 0..1.
            t = (num + 1) * 2;
            if (num == app.plyIdx)
            {
                if (app.gchr_hp[num] == 0)
                {
                    return;
                }
            }
        }
        else
        {
            t = 0;
        }
        app.ply_act_time_out = 0;
        if (act == 4)
        {
            app.ply_act_flg = act;
            app.ply_act_num = num;

            // Action 4 sets only the y slot, to the player's target y minus a quarter of this
            // character's height.
            app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
            app.ply_act_mov_pos[t + 1] = (short)(app.gchr_object_y[app.plyIdx] - (int)app.gchr_atr_size_y[num] / 4);

        }
        else if (act == 5 || act == 10)
        {

            if (shared_data.syswindow_key_on_wait < 22)
            {
                shared_data.syswindow_key_on_wait = 22;
            }
            snd_req_sub(app, 28, 1);

            // The player's facing picks the form: odd facings set ply_act_flg 6 and a target
            // straight above the player, even facings set ply_act_flg 7 and a horizontal move.
            e = app.gchr_muki[app.plyIdx];

            app.throw_ofs = 0;
            if ((e & 1) == 1)
            {
                app.ply_act_flg = 6;
                if (e == 1)
                {
                    if (act == 10)
                    {
                        app.ply_act_mov_sub[t + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - 60 / cel_move_cnt * 2);
                        app.ply_act_mov_sub[t] = app.gchr_x[app.plyIdx];
                        app.gchr_spd_y[num] = -10;
                    }
                    else if (num == app.ply_sub_num)
                    {
                        // The sub character's distance from its saved slot to the player decides
                        // the height: more than 8 px on either axis sends it to 120 px plus one
                        // grid step above the player at speed -10, otherwise one grid step above
                        // at -5.
                        int wa = app.ply_act_mov_pos[((num + 1) * 2)] - app.gchr_x[app.plyIdx];
                        int wb = app.ply_act_mov_pos[((num + 1) * 2) + 1] - app.gchr_y[app.plyIdx];

                        if (wa < 0)
                        {
                            wa *= -1;
                        }
                        if (wb < 0)
                        {
                            wb *= -1;
                        }
                        if (wa > 8 || wb > 8)
                        {
                            app.ply_act_mov_sub[t + 1] = (short)(app.gchr_y[app.plyIdx] - 120 - 60 / cel_move_cnt);
                            app.ply_act_mov_sub[t] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        }
                        else
                        {
                            app.ply_act_mov_sub[t] = (app.gchr_x[app.plyIdx]);
                            app.ply_act_mov_sub[t + 1] = (short)(app.gchr_y[app.plyIdx] - 60 / cel_move_cnt);
                            app.gchr_spd_y[num] = -5;
                        }

                    }
                    else
                    {
                        app.ply_act_mov_sub[t + 1] = (short)(app.gchr_y[app.plyIdx] - 120 - 60 / cel_move_cnt);
                        app.ply_act_mov_sub[t] = app.gchr_x[app.plyIdx];
                        app.gchr_spd_y[num] = -10;
                    }
                }
                else if (e == 3)
                {
                    app.ply_act_mov_sub[t] = (app.gchr_x[app.plyIdx]);
                    app.ply_act_mov_sub[t + 1] = (short)(app.gchr_y[app.plyIdx] - 60 / cel_move_cnt);
                    app.gchr_spd_y[num] = -5;
                }
            }
            else
            {

                app.throw_ofs = (app.gchr_y[app.plyIdx] - app.gchr_y[num]);
                app.ply_act_flg = 7;
                app.ply_act_ach_cnt = 0;
                if (num == app.plyIdx)
                {
                    app.ply_act_ach_max = 4;
                }
                else
                {

                    // ply_act_ach_max grows with the whole cells between the character and its
                    // slot x: fewer than 3 cells gives 5, 3 gives 6, 4 or more gives 7. Example:
                    // 200 px is 3 cells, so 6.
                    aa = app.gchr_x[num] - app.ply_act_mov_pos[t];
                    if (aa < 0)
                    {
                        aa *= -1;
                    }
                    aa /= 60;
                    app.ply_act_ach_max = 5;
                    if (aa >= 4)
                    {
                        app.ply_act_ach_max = 7;
                    }
                    else if (aa >= 3)
                    {
                        app.ply_act_ach_max = 6;
                    }
                }
                // The per-step x speed spreads the distance over ply_act_ach_max steps: a slot x
                // of 400 with the player's target x at 100 gives 300 / 6 = 50.
                app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[t] - app.gchr_object_x[app.plyIdx]) / (int)app.ply_act_ach_max);
            }

        }
        else if (act == 9)
        {

            app.ply_act_flg = act;

        }
        else if (act == 8)
        {

            int i = app.scr_hensu[430 + app.ply_sub_num];
            app.scr_hensu[4084] |= 2;
            // scr_hensu[460]'s low six bits are shifted left by two and ORed with scr_hensu[461]
            // unmasked, so values of 461 above 3 overlap the shifted bits; the player's packed
            // value is copied to the sub character.
            app.scr_hensu[3890 + app.plyIdx] = (short)(((app.scr_hensu[460] & 63) << 2) | app.scr_hensu[461]);
            app.scr_hensu[3890 + app.ply_sub_num] = app.scr_hensu[3890 + app.plyIdx];
            if (i >= 0 && (i < 2))
            {
                app.scr_hensu[3878 + i] = app.gchr_hp[app.ply_sub_num];
            }
            app.scr_hensu[3874 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
            app.scr_hensu[3876 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
        }
        else if (act >= 11 && act <= 13)
        {

            // Nothing is redone when the same character is already in the same action.
            if (num != app.ply_act_num || app.ply_act_flg != act)
            {

                shared_data.sys_key_req_wait = 15;
                // ply_act_flg still holds the previous action here: when another character 0 or 1
                // joins an action 11 already running, bit 0x1000 is set, and in all other cases
                // sound 24 plays.
                if (num < 2 && app.ply_act_flg == 11)
                {
                    if (num != app.ply_act_num)
                    {
                        app.scr_hensu[4084] |= 0x1000;
                    }
                }
                else
                {
                    snd_req_sub(app, 24, 1);
                }
                app.ply_act_mov_pos[t] = app.chr_eve_pos_x;
                app.ply_act_mov_pos[t + 1] = app.chr_eve_pos_y;
                // That joining character heads for its own chr_eve_pos_fall point, which is also
                // written back to chr_eve_pos for the direction below.
                if (num < 2 && app.ply_act_flg == 11)
                {
                    if (num != app.ply_act_num)
                    {
                        app.chr_eve_pos_x = app.ply_act_mov_pos[t] = (app.chr_eve_pos_fall_x[num]);
                        app.chr_eve_pos_y = app.ply_act_mov_pos[t + 1] = (app.chr_eve_pos_fall_y[num]);
                    }
                }
                app.ply_act_flg = act;
                dd = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
                // The speed is 32 grid steps, passed to chr_spd_set with the direction from the
                // character to chr_eve_pos.
                chr_spd_set(app, num, dd, 60 / cel_move_cnt * 32);
                app.draw_chr_zoom = 100;
                app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
                app.draw_fall_line = 0;
                app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
                app.chr_eve_fal_siz = -1;
                app.inhala_dis = 100;
                // Without bit 0x1000 the caller becomes the acting character, keeping the previous
                // one in old_ply_act_num only when bit 8 is set. With it, only a character other
                // than the player takes over, and the player just sets bit 32.
                if ((app.scr_hensu[4084] & 0x1000) == 0)
                {
                    if ((app.scr_hensu[4084] & 0x8) != 0)
                    {
                        app.old_ply_act_num = app.ply_act_num;
                    }
                    else
                    {
                        app.old_ply_act_num = -1;
                    }
                    app.ply_act_num = num;
                    app.scr_hensu[4084] |= 32;
                }
                else
                {
                    if (num != app.plyIdx)
                    {
                        app.ply_act_num = num;
                    }
                    else
                    {
                        app.scr_hensu[4084] |= 32;
                    }
                }
            }

        }
    }




}
