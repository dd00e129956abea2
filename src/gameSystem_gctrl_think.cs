/*
 * Runs one think step for one character slot and answers map-terrain questions for movement and
 * for leaving a vehicle, all through parallel per-character arrays on the shared GameLib.
 * gctrl_gchr_think decides whether the slot runs this turn. It then either keeps the character
 * moving toward gchr_object_x/y, or, once it has arrived, turns it around after a bump, advances
 * its move script or runs type-specific logic. map_data_get records map_hit_base and map_hit_umi
 * as a side effect, and map_hit_get and toti_kaidan_chk read them afterwards, so the three are
 * meant to be called in that order for the same cell. ship_oriru_chk, airship_oriru_chk and
 * rikka_oriru_chk each change a vehicle flag for the length of their terrain probe and restore it
 * before they return. The kakoi functions keep a simple registration list that kakoi_hit_chk
 * scans.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

// ゲームシステム
public partial class gameSystem
{


    //----------------------------------------
    // キャラクタ毎の処理
    //----------------------------------------
    int gctrl_gchr_think(GameLib app, int num, int flg)
    {
        // The sp locals have no meaning of their own; each is reused as scratch in several
        // branches, so read each use in its own branch.
        sbyte sp00;
        int sp04;
        int sp08;
        int sp0c;
        int sp10;
        int sp14;
        int sp18;
        short sp1c;
        int sp24;
        int sp28;
        // sp2c stays true unless the still-moving branch clears it, and the arrival processing at
        // the end of the method runs only while it is true.
        bool sp2c = true;

        // sp5c is set only in the fallback branch for other move types and has no effect on the
        // return value.
        int sp5c = 0;

        // sp28 == 1 means the slot skips this turn. -1 and 0 both let it run.
        sp28 = 0;
        // Non-player slots of char type 1 that scroll_area_chk reports as 0 are marked to skip,
        // unless they are the acting character.
        if (num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && app.ply_act_num != num
            && scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0)
        {
            sp28 = 1;
        }
        // When a character lies outside the 120-margin area from chk_scr_area, it runs only on
        // alternate turns. This can overwrite the skip set above with -1.
        if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 0x00010000) == 0
            && app.gchr_atr_type[num] != 1 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 120, 0))
        {
            // Parity test on the low bits. For num 5, a game_think_cnt of 8 has a different
            // parity, so sp28 = -1 and the slot runs. A count of 9 has the same parity, so the
            // slot skips.
            if ((app.game_think_cnt & 1) == (num & 1))
            {
                sp28 = 1;
            }
            else
            {
                sp28 = -1;
            }
        }
        // sp24 is the index of this character's move script in the move_* tables, or -1 when it
        // has none. Both the skip test and the arrival processing use it.
        sp24 = move_chr_chk(app, num);
        // A slot is skipped when marked above, when it is dead, or when it is out of area with bit
        // 0x2000 clear, no script and move type not 5.
        if (sp28 == 1 || !gchr_chk_life(app, num) || ((app.gchr_flg[num] & 0x00002000) == 0 && sp24 == -1
            && app.gchr_move_type[num] != 5 && !chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 120, 0)))
        {
            // A skipped character with a pending out count gets bit 16 set and a think count of
            // 120 in exchange for the count, so this runs once per pending count.
            if (app.gchr_out_cnt[num] > 0)
            {
                app.gchr_flg[num] |= 16;
                app.gchr_think_cnt[num] = 120;
                app.gchr_out_cnt[num] = 0;
            }
            // A return of 1 means nothing was done for this slot this turn. Callers see the same
            // value from the player-talk path below.
            return 1;
        }
        // For move type 5, the position from before this turn is left unrecorded.
        if (app.gchr_move_type[num] != 5)
        {
            app.gchr_bef_x[num] = app.gchr_x[num];
            app.gchr_bef_y[num] = app.gchr_y[num];
        }
        sp10 = 0;
        // sp54 is passed through as the last argument of gctrl_gchr_move. It is 2 only for image
        // numbers below 65 that are wider than 60.
        int sp54 = 1;
        if (app.gchr_image_num[num] < 65 && app.gchr_atr_size_x[num] > 60)
        {
            sp54 = 2;
        }
        // While a player action is active (ply_act_flg > 0), only the slots chosen by the rules
        // below run, and their result comes from ply_act_go.
        if (app.ply_act_flg > 0)
        {
            // Flag 10 stops every slot from 2 upward except the acting one. Indices 0 and 1 go on
            // to the rules below.
            if (app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num)
            {
                return 1;
            }
            // With bit 48 set, the player and the acting character run; otherwise only
            // the acting one, except flag 11 with move_masu_flg 2, which lets indices 0 and 1 run.
            // Flag 11 always sends indices 0 and 1 to the second rule.
            if ((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[4084] & 48) != 0)
            {
                if (num != app.ply_act_num && num != app.plyIdx)
                {
                    return 1;
                }
            }
            else
            {
                if (app.ply_act_flg != 11 || app.move_masu_flg != 2)
                {
                    if (num != app.ply_act_num)
                    {
                        return 1;
                    }
                }
                if (app.ply_act_flg == 11 && num >= 2)
                {
                    return 1;
                }
            }
            sp10 = ply_act_go(app, num);
        }
        else if ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0)
        {
            if (num != app.plyIdx)
            {
                return 1;
            }
        }
        else if (app.gchr_move_type[num] == 5)
        {
            if (app.plyDth == 0)
            {
                sp08 = app.gchr_spd[num];
                if (sp08 > 0)
                {
                    // A nonzero gchr_think_cnt is a delay. It counts down one per turn, is clamped
                    // at 0, and the move only happens on turns that start at 0.
                    if (app.gchr_think_cnt[num] == 0)
                    {
                        gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)sp08, 3, app.gchr_spd[num], sp54);
                    }
                    else
                    {
                        app.gchr_think_cnt[num]--;
                        if (app.gchr_think_cnt[num] < 0)
                        {
                            app.gchr_think_cnt[num] = 0;
                        }
                    }
                }
                else
                {
                    // A speed of 0 or less hands the character to mov_flor_flg_chk instead of
                    // moving it.
                    mov_flor_flg_chk(app, num);
                }
            }
        }
        else if ((num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num] * 65536 || app.ply_fmov_y[num] != app.gchr_object_y[num] * 65536))
            || (num != app.plyIdx && (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]))
            || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0)
        {
            sp2c = false;

            // For the player on a queued next position, the axis bits of ply_next_pos_key are
            // dropped once the remaining distance on that axis is less than one step. For example,
            // next x 300, x 294 and speed 8 give 6 < 8, so bits 6 and 7 are cleared.
            if (num == app.plyIdx && app.sys_save[28] <= 1 && app.ply_next_pos_key != 0)
            {
                sp18 = app.ply_next_pos_x - app.gchr_x[num];
                sp14 = app.ply_next_pos_y - app.gchr_y[num];
                if (sp18 < 0)
                {
                    sp18 *= -1;
                }
                if (sp14 < 0)
                {
                    sp14 *= -1;
                }
                if (sp18 < app.gchr_spd[num])
                {
                    app.ply_next_pos_key &= ~(1 << 6);
                    app.ply_next_pos_key &= ~(1 << 7);
                }
                if (sp14 < app.gchr_spd[num])
                {
                    app.ply_next_pos_key &= ~(1 << 0);
                    app.ply_next_pos_key &= ~(1 << 3);
                }
            }
            // The step itself happens in gctrl_gchr_move_add, and its result becomes this method's
            // return value unless the key-change block below overrides it with 0.
            sp10 = gctrl_gchr_move_add(app, num, 1, sp24);
            app.gchr_stp_cnt[num] = 0;
            // This block runs only while chg_key_flgw is -1. Setting it to 6 keeps the next turn
            // from repeating the block.
            if (num == app.plyIdx && app.chg_key_flgw == -1)
            {
                // Any of the bits in 0x20c00000 counts as a change request, and both
                // scr_hensu[430] and [431] must be 0 or 1 for it to be accepted.
                if ((app.chg_key_flg & 0x20c00000) != 0 && app.scr_hensu[430] >= 0 && app.scr_hensu[430] < 2
                    && app.scr_hensu[431] >= 0 && app.scr_hensu[431] < 2)
                {
                    app.chg_key_flgw = 6;
                    app.chg_key_flg = 0;
                    app.last_sepa_cnt = 6;
                    // The main change happens only when bits 76 of scr_hensu[4084] and
                    // scr_flg[1652] are clear. Otherwise only the counters above are reset.
                    if ((app.scr_hensu[4084] & 76) == 0 && app.scr_flg[1652] == 0)
                    {
                        ply_main_chg(app);
                        if (app.continue_flg != 2)
                        {
                            sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);
                        }
                        else
                        {
                            app.last_sepa_cnt = 20;
                        }
                        // Input is zeroed so the keys that started the change do not also act on
                        // the new state.
                        app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
                        snd_req_sub(app, 24, 1);
                        sp10 = 0;
                    }
                }
                else
                {
                    // A rejected request still sets chg_key_flgw to 6 and swallows the current
                    // input.
                    app.chg_key_flgw = 6;
                    app.joy = app.joyTrg = 0;
                    sp10 = 0;
                }
            }
            app.gchr_stp_cnt[num] = 0;
            // gchr_add_pru alternates between 3 and 0, and each unit of gchr_add_pru_cnt takes two
            // turns. Starting at count 2 and pru 3 gives pru 0, then count 1 with pru 3, then pru
            // 0, then count 0, which ends with pru left at 0.
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 3;
                    }
                }
                else
                {
                    app.gchr_add_pru[num] = 0;
                }
            }
            if (app.gchr_rot_add[num] != 0)
            {
                // The units digit of gchr_rot_add is the number of turns to wait between quarter
                // turns; values below 20 turn the other way.
                sp1c = (short)(app.gchr_rot_add[num] % 10);
                sp18 = 1;
                if (app.gchr_rot_add[num] < 20)
                {
                    sp18 = -1;
                }
                if ((app.gchr_rot_cnt[num] & 255) >= sp1c)
                {
                    app.gchr_muki[num] += (sbyte)sp18;
                    // Facings are 0 to 3, and the mask wraps both directions. For example, 0 plus
                    // -1 gives 3.
                    app.gchr_muki[num] &= 3;
                    if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                    {
                        app.gchr_rot_add[num] = 0;
                    }
                    app.gchr_rot_cnt[num] = 0;
                }
                else
                {
                    app.gchr_rot_cnt[num]++;
                }
            }
            // gchr_old_z holds the hops left, gchr_object_z the vertical speed, and gchr_bef_z a
            // spin mode in which 1 turns one way each turn and any other nonzero value turns the
            // other way.
            if (app.gchr_old_z[num] != 0)
            {
                if (app.gchr_bef_z[num] != 0)
                {
                    sp18 = 1;
                    if (app.gchr_bef_z[num] == 1)
                    {
                        sp18 = -1;
                    }
                    app.gchr_muki[num] += (sbyte)sp18;
                    app.gchr_muki[num] &= 3;
                }
                // The speed drops by SYS_KEY_BUTTON_ON each turn before it is added to the height,
                // so z rises, slows and falls back.
                app.gchr_object_z[num] -= SYS_KEY_BUTTON_ON;
                app.gchr_z[num] += app.gchr_object_z[num];
                // On landing the height is clamped to 0. A further hop restarts from gchr_make_z,
                // which the script sets to 576.
                if (app.gchr_z[num] <= 0)
                {
                    app.gchr_z[num] = 0;
                    app.gchr_old_z[num]--;
                    if (app.gchr_old_z[num] > 0)
                    {
                        app.gchr_object_z[num] = app.gchr_make_z[num];
                    }
                }
            }
            else if (sp24 != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_old_z[num] != 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
            {
                sp2c = true;
            }
        }
        else if (app.ply_act_num == num && ply_status_chk(app, 0))
        {
            if (app.ply_act_num == 1)
            {
                app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
            }
            // The acting character is placed so that its bottom sits 8 units lower than the
            // player's top. For player y 600 and height 60, y is 600 - 59 + 8 = 549.
            sp04 = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
            app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
            app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)sp04;
            // Slots 0 and 1 also keep ply_fmov in the 65536-scaled form, so the moving test above
            // does not see them as away from their target.
            if (app.ply_act_num < 2)
            {
                app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
            }
        }

        // Arrival processing, skipped for characters with bit 2 set.
        if (sp2c && (app.gchr_flg[num] & 0x00000002) == 0)
        {
            app.gchr_flg[num] &= ~0x00000200;
            // After a move that ended this way, the character takes one cell (60 units) back in
            // the opposite direction, split into cel_move_cnt steps. Facing 1 gives sp00 = 3.
            if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                sp0c = -1;
                app.gchr_flg[num] |= 192;
                sp00 = (sbyte)(app.gchr_muki[num] + 2 & 3);
                sp04 = 60 / cel_move_cnt;
                gctrl_gchr_move(app, num, sp00, (short)sp04, 1, sp04, sp54);
                if (num == app.plyIdx)
                {
                    // Only the player looks for a talk target, three units ahead. Then sp0c stays
                    // -1 for every other character.
                    sp0c = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
                    // A hit in the atrWlk[3] range wins and leaves ply_srp untouched. Only a hit
                    // in the atrWlk[5] range arms ply_srp_flg with a count of 8.
                    if (app.atrWlk[3] > 0 && sp0c >= 0 && sp0c <= app.atrWlk[3])
                    {
                    }
                    else if (app.atrWlk[5] > 0 && sp0c >= 0 && sp0c <= app.atrWlk[5])
                    {
                        app.ply_srp_flg = 1;
                        app.ply_srp_cnt = 8;
                    }
                    sp10 = 1;
                }
                // With no talk hit and bit 0x100000 set, the bits are cleared only once
                // gchr_stp_cnt is positive. The moving branch resets that count to 0.
                if (sp0c < 0 && (app.gchr_flg[num] & 0x00100000) != 0)
                {
                    if (app.gchr_stp_cnt[num] > 0)
                    {
                        app.gchr_flg[num] &= ~(0x00100000 | 0x00000400 | 0x000000c0);
                    }

                }
                else
                {
                    // This also clears the 192 bits set above, so they last only within this call.
                    app.gchr_flg[num] &= ~(0x00100000 | 0x00000400 | 0x000000c0);
                    if (app.ply_srp_flg == 0)
                    {
                        // The move direction snaps back to the facing, except while ply_srp_flg is
                        // set.
                        app.gchr_move_muki[num] = app.gchr_muki[num];
                    }
                    if (app.gchr_dam_cnt[num] > 6)
                    {
                        app.gchr_dam_cnt[num] = 6;
                    }
                }
            }
            else if (app.gchr_out_cnt[num] != 0)
            {
                // While an out count is pending, the character turns a quarter turn whenever that
                // count is a multiple of 4.
                if ((app.gchr_out_cnt[num] & 3) == 0)
                {
                    app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)(app.gchr_muki[num] + 1 & 3);
                }
            }
            else if (app.gchr_dam_cnt[num] != 0)
            {
            }

            // Script playback. Each arrival either waits, takes the next point, loops, or removes
            // the script.
            if (sp24 != -1)
            {
                if (app.move_wait_time[sp24] > 0)
                {
                    app.move_wait_time[sp24]--;
                    // While waiting, slot 0 with the select key held and scr_flg[59] set raises
                    // shared_data.frate_high to 200.
                    if ((app.joy & gameSystem._KEY_DIR_SELECT) != 0 && app.scr_flg[59] != 0 && num == 0)
                    {
                        shared_data.frate_high = 200;
                    }
                }
                else if (app.move_pos_idx[sp24] < app.move_pos_cnt[sp24])
                {
                    int i;
                    int sp30 = 0;
                    int sp34;
                    int sp38 = 0;
                    // The point becomes the new target, so the moving branch walks there on the
                    // following turns unless the jump mode places the character directly.
                    app.gchr_object_x[num] = app.move_pos_x[sp24][app.move_pos_idx[sp24]];
                    app.gchr_object_y[num] = app.move_pos_y[sp24][app.move_pos_idx[sp24]];
                    // Jump mode 2 places any character on the point at once and keeps slots 0 and
                    // 1 in step in ply_fmov.
                    if (app.move_jmp[sp24][app.move_pos_idx[sp24]] == 2)
                    {
                        app.gchr_x[num] = app.move_pos_x[sp24][app.move_pos_idx[sp24]];
                        app.gchr_y[num] = app.move_pos_y[sp24][app.move_pos_idx[sp24]];
                        if (num < 2)
                        {
                            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                        }
                    }
                    else if (app.move_jmp[sp24][app.move_pos_idx[sp24]] != 0)
                    {
                        // Other nonzero jump modes, for the player, do not move it. They record
                        // the point, facing and map in the worp fields and set local_map_jmp to 2,
                        // so the move happens through that request.
                        if (app.plyIdx == num)
                        {
                            app.player_walk_end_flg_bk = app.player_walk_end_flg;
                            app.worpPosX = app.move_pos_x[sp24][app.move_pos_idx[sp24]];
                            app.worpPosY = app.move_pos_y[sp24][app.move_pos_idx[sp24]];
                            app.worpMuki = app.gchr_muki[num];
                            app.worpMap = app.mapNum;
                            app.local_map_jmp = 2;
                            app.scr_hensu[257] = 6;
                            if (app.scr_hensu[422] == 0)
                            {
                                app.q_save_flg = true;
                            }
                        }
                        else
                        {
                            app.gchr_x[num] = app.move_pos_x[sp24][app.move_pos_idx[sp24]];
                            app.gchr_y[num] = app.move_pos_y[sp24][app.move_pos_idx[sp24]];
                            if (num < 2)
                            {
                                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                            }
                            // A non-player that was placed directly refreshes its view when
                            // v2_chr_view_chk returns anything other than -1.
                            sp0c = v2_chr_view_chk(app, num);
                            if (sp0c != -1)
                            {
                                gctrl_char_view_change(app, num);
                            }
                        }
                        sp38 = 1;
                    }
                    // Speed is set per point, so a script can change pace between points.
                    app.gchr_spd[num] = app.move_spd[sp24][app.move_pos_idx[sp24]];
                    // Facing is taken from the script only when bit 0x80 is clear, or when bit 8
                    // of gchr_flg2 overrides it.
                    if ((app.gchr_flg[num] & 0x00000080) == 0 || (app.gchr_flg2[num] & 8) != 0)
                    {
                        // Facing 127 means face the target. It is skipped when already on the
                        // point, since there would be no angle to take.
                        if (app.move_muki[sp24][app.move_pos_idx[sp24]] == 127)
                        {
                            if (app.gchr_x[num] != app.move_pos_x[sp24][app.move_pos_idx[sp24]]
                                || app.gchr_y[num] != app.move_pos_y[sp24][app.move_pos_idx[sp24]])
                            {
                                sp1c = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                // The angle from sub_deg_get is rounded to the nearest quarter
                                // turn. 100 degrees gives 145 / 90 = 1, and 350 gives 395 / 90 =
                                // 4, which the mask turns into 0.
                                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)((sp1c + 45) / 90 & 3);
                                if (num == app.plyIdx)
                                {
                                    app.worpMuki = app.gchr_move_muki[num];
                                }
                                app.gchr_talk_flg[num] = -1;
                                if (num < 2)
                                {
                                    app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                                }
                                sp30 = 1;
                            }
                        }
                        else
                        {
                            app.gchr_move_muki[num] = app.gchr_muki[num] = app.move_muki[sp24][app.move_pos_idx[sp24]];
                            if (num == app.plyIdx)
                            {
                                app.worpMuki = app.gchr_move_muki[num];
                                // When the player turns by script, any pending talk link is
                                // dropped on both the partner slot and gchr_talk_id.
                                if (app.gchr_talk_id != -1)
                                {
                                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                                    app.gchr_talk_id = -1;
                                }
                            }
                            if (num < 2)
                            {
                                app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                            }
                            sp30 = 1;
                        }
                    }
                    // After a jump, the sub character's position and facing are copied into the
                    // worp sub fields.
                    if (sp38 != 0 && num == app.ply_sub_num)
                    {
                        app.worpMukiSub = app.gchr_move_muki[num];
                        app.worpPosXSub = app.gchr_x[num];
                        app.worpPosYSub = app.gchr_y[num];
                    }
                    sp34 = ply_npc_get(app);
                    if (sp34 > 0 && sp34 == num)
                    {
                        app.ply_npc_muki = app.gchr_muki[num];
                    }
                    // The wait starts counting down on the next arrival turn, which delays reading
                    // the next point.
                    app.move_wait_time[sp24] = app.move_wait[sp24][app.move_pos_idx[sp24]];
                    if (app.move_flg_set[sp24][app.move_pos_idx[sp24]] != 0)
                    {
                        app.gchr_flg[num] |= app.move_flg_set[sp24][app.move_pos_idx[sp24]];
                        if ((app.move_flg_set[sp24][app.move_pos_idx[sp24]] & 32) != 0)
                        {
                            sp30 = 1;
                        }
                    }
                    if (app.move_flg_clr[sp24][app.move_pos_idx[sp24]] != 0)
                    {
                        app.gchr_flg[num] &= ~app.move_flg_clr[sp24][app.move_pos_idx[sp24]];
                        sp30 = 1;
                    }
                    // A hop count takes precedence. With no hops, move_pyon_rot starts a rotation
                    // instead.
                    if (app.move_pyon_cnt[sp24][app.move_pos_idx[sp24]] != 0)
                    {
                        app.gchr_old_z[num] = app.move_pyon_cnt[sp24][app.move_pos_idx[sp24]];
                        app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
                        app.gchr_bef_z[num] = app.move_pyon_rot[sp24][app.move_pos_idx[sp24]];
                        sp30 = 1;
                    }
                    else if (app.move_pyon_rot[sp24][app.move_pos_idx[sp24]] != 0)
                    {
                        // Only the low byte is used, and values below 10 are scaled so the units
                        // digit, the wait, is 0. A value of 1 becomes 10, which turns one way
                        // every call, and 2 becomes 20, which turns the other way.
                        int sp3c = app.move_pyon_rot[sp24][app.move_pos_idx[sp24]] & 255;
                        if (sp3c < 10)
                        {
                            sp3c *= 10;
                        }
                        app.gchr_rot_add[num] = (sbyte)sp3c;
                        app.gchr_rot_cnt[num] = 0;
                        app.gchr_rot_muki[num] = app.gchr_muki[num];
                        sp30 = 1;
                    }
                    if (app.move_pru_cnt[sp24][app.move_pos_idx[sp24]] != 0)
                    {
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[sp24][app.move_pos_idx[sp24]];
                        app.gchr_add_pru[num] = 3;
                        sp30 = 1;
                    }
                    // Each point carries one command. The first element is a letter and the rest
                    // are arguments, and any other letter does nothing.
                    for (i = 0; i < 1; i++)
                    {
                        switch ((char)app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][0])
                        {
                        case 'E':
                            efe_set(app,
                                    app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][1],
                                    app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][2],
                                    app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][3],
                                    app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][4],
                                    app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][5]);
                            break;
                        case 'M':
                            scr_snd_req(app, app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][1],
                                        app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][2]);
                            break;
                        case 'D':
                        case 'F':
                        case 'U':
                            scr_flg_set(app, app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][1],
                                        app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][2]);
                            break;
                        case 'H':
                            scr_hensu_set(app, app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][1],
                                        app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][2]);
                            break;
                        case 'V':
                            vib_time_set(app, app.move_cmd_para[sp24][app.move_pos_idx[sp24]][i][1]);
                            break;
                        }
                    }
                    // The index moves on at once, so this point is not read again unless the
                    // script loops.
                    app.move_pos_idx[sp24]++;
                    // A one-shot script is removed right after its last point, but only if nothing
                    // is left to do. Otherwise it is removed on a later arrival through the else
                    // branch below.
                    if (app.move_lop_flg[sp24] == 0 && app.move_wait_time[sp24] == 0 && app.move_pos_idx[sp24] >= app.move_pos_cnt[sp24]
                        && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num]
                        && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0)
                    {
                        move_chr_kill(app, num);
                    }
                }
                else if (app.move_lop_flg[sp24] != 0)
                {
                    // A looping script restarts at point 0 on the next arrival turn, not on this
                    // one.
                    app.move_pos_idx[sp24] = 0;
                }
                else
                {
                    move_chr_kill(app, num);
                }
            }
            else if (tnk_act_chk(app, num) && muki_chg_chk(app, num))
            {
                if (app.gchr_move_type[num] == 17)
                {
                    switch_on_chr_chk(app, num);
                }
                else if (app.gchr_move_type[num] == 19)
                {
                    tbox_tmp_think(app, num);
                }
                else
                {
                    sp5c = 0;
                    if (app.gchr_move_type[num] > 1 && (app.gchr_flg[num] & SYS_KEY_BUTTON_OFF) == 0 && app.worpWalkOld == 0)
                    {
                        sp08 = sp14 = 0;
                        if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 12)
                        {
                            var p = app.gchr_spd[num];
                            sp14 = p;
                            sp08 = p;
                        }
                        else if (app.gchr_move_type[num] <= 13)
                        {
                            sp08 = 12;
                        }
                    }
                }
            }
        }
        // The result is 0 unless ply_act_go, gctrl_gchr_move_add or the player talk check set it.
        // The key-change block forces it back to 0.
        return sp10;
    }


    //----------------------------------------
    // キャラの行動(向き)確認
    //----------------------------------------
    bool muki_chg_chk(GameLib app, int num)
    {
        // gchr_muki_chg is a delay in turns, counted down one per call. A value of 3 returns false
        // for three calls and true on the fourth, and the count never goes below 0.
        if (app.gchr_muki_chg[num] != 0)
        {
            app.gchr_muki_chg[num]--;
            if (app.gchr_muki_chg[num] == 0)
            {
            }
            return false;
        }
        return true;
    }


    //----------------------------------------
    // 移動可能地形ヒットを取得
    //----------------------------------------
    int move_ok_hit_get(GameLib app)
    {
        int hit;
        // One below atrWlk[1], clamped at 0. With atrWlk[1] at 5 this gives 4.
        hit = app.atrWlk[1] - 1;
        if (hit < 0)
        {
            hit = 0;
        }
        return (hit);
    }


    //----------------------------------------
    // マップヒット関連
    //----------------------------------------
    // 階段チェック
    public bool toti_kaidan_chk(GameLib app, int hit)
    {
        bool sts = false;
        // The range is half-open: atrWlkStiStart counts, atrWlk[23] does not.
        if ((hit >= app.atrWlkStiStart) && (hit < app.atrWlk[23])) // WALK_STI_START &&  WALK_STEP
        {
            sts = true;
        }
        else if (hit != app.map_hit_base)
        {
            hit = app.map_hit_base;
            // WALK_STI_START &&  WALK_STEP
            if ((hit >= app.atrWlkStiStart) && (hit < app.atrWlk[23]))
            {
                sts = true;
            }
        }
        return (sts);
    }

    // マップデータ取得
    public int map_data_get(GameLib app, int mx, int my)
    {
        int hit;
        int ex_hit;

        // Off-map cells read as atrWlk[1]. This early return leaves map_hit_base and map_hit_umi
        // as the previous call set them.
        if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
        {
            hit = app.atrWlk[1];   //WALK_OK
            return (hit);
        }
        // Only the low 12 bits of a cell are the hit value.
        hit = app.map_data[mx][my] & 0xFFF;
        ex_hit = -1;
        // A map_ex_data of -1 means the cell has no overlay, and ex_hit stays -1.
        if (app.map_ex_data[mx][my] != -1)
        {
            ex_hit = app.map_ex_data_hit[mx][my] & 0xFFF;
        }
        app.map_hit_base = hit;
        app.map_hit_umi = 0;
        // map_hit_umi is set when either layer falls in (atrWlk[1], atrWlk[3]] and that class has
        // entries (atrWlkCnt[3] > 0).
        if (app.atrWlkCnt[3] > 0 && hit > app.atrWlk[1] && hit <= app.atrWlk[3])   // WALK_OK && WALK_OK2
        {
            app.map_hit_umi = 1;
        }
        else if (ex_hit != -1 && app.atrWlkCnt[3] > 0 && ex_hit > app.atrWlk[1] && ex_hit <= app.atrWlk[3])   // WALK_OK && WALK_OK2
        {
            app.map_hit_umi = 1;
        }
        // The overlay wins when the base is below atrWlk[1] or the umi flag is set. Otherwise it
        // wins only when it is itself below atrWlk[1] and the flag is clear. A base above
        // atrWlk[1] with an overlay at or above it keeps the base.
        if ((hit < app.atrWlk[1] || app.map_hit_umi != 0) && ex_hit != -1)   // WALK_OK
        {
            hit = app.map_ex_data_hit[mx][my] & 0xFFF;
        }
        else if (ex_hit != -1 && ex_hit < app.atrWlk[1] && app.map_hit_umi == 0)   // WALK_OK
        {
            hit = ex_hit;
        }
        return (hit);
    }

    // ヒットマップ取得
    public int map_hit_get(GameLib app, int num, int mx, int my, int mode = 0)
    {
        int hit;

        hit = map_data_get(app, mx, my);
        // Only the player's hits are adjusted. Every other slot gets the map_data_get value as it
        // is.
        if (num == app.plyIdx)
        {
            // A nonzero kotei_flo_chk makes the cell passable as move_ok_hit_get, whatever the
            // tile.
            if (kotei_flo_chk(app, mx, my) != 0)
            {
                hit = move_ok_hit_get(app);
            }
            // Without the vehicle state, or when mode is nonzero, kakoi_wlk_chk decides. -1 leaves
            // the hit unchanged, 0 gives atrWlk[1], and any other value gives move_ok_hit_get.
            if (mode != 0 || app.scr_flg[37] == 0)   //PIIN_SHIP
            {
                int bk = kakoi_wlk_chk(app, mx, my);
                if (bk != -1)
                {
                    if (bk != 0)
                    {
                        hit = move_ok_hit_get(app);
                    }
                    else
                    {
                        hit = app.atrWlk[1];   //WALK_OK
                    }
                }
            }
            else if (app.ship_chk_cancel == 0)
            {
                if (app.scr_flg[37] == 2)   //PIIN_SHIP
                {
                    hit = move_ok_hit_get(app);
                }
                else if (app.scr_flg[37] == 5)   //PIIN_SHIP
                {
                    // State 5 also treats the cells of map_data_put whose low 16 bits are 128 as
                    // passable, besides the two atrWlk ranges.
                    int hit_put = app.map_data_put[mx][my] & 65535;
                    if ((hit >= app.atrWlk[21] && hit <= app.atrWlk[3])   //WALK_SHIP, WALK_OK2
                    || ((hit >= app.atrWlk[8] && hit <= app.atrWlk[19]) || hit_put == 128))   //WALK_NOT
                    {
                        hit = move_ok_hit_get(app);
                    }
                }
                else if (hit >= app.atrWlk[21] && hit <= app.atrWlk[3])   //WALK_SHIP, WALK_OK2
                {
                    hit = move_ok_hit_get(app);
                }
                else if (app.map_hit_umi != 0 && hit > app.atrWlk[3] && hit <= app.atrWlk[19])   //WALK_OK2
                {
                    hit = map_toti_hanten(app, hit);
                }
                else if (hit < app.atrWlk[1] || (hit > app.atrWlk[1] && app.map_hit_umi == 0))   //WALK_OK
                {
                    hit = app.atrWlk[1];   //WALK_OK
                }
            }
        }
        return (hit);
    }

    // マップヒットマップ地形判定
    int map_toti_hanten(GameLib app, int hit)
    {
        // The first threshold the hit does not exceed decides, and only if that class has entries.
        // Most classes swap with a partner: 8 with 9, 10 with 11, 14 with 17 and 15 with 16. 12,
        // 13, 18 and 19 map to 19, 18, 13 and 12, and 22 maps to atrWlk[1].
        if (hit <= app.atrWlk[22] && app.atrWlkCnt[22] > 0)
        {
            hit = app.atrWlk[1];   //WALK_OK
        }
        else if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)   //WALK_NOT)
        {
            hit = app.atrWlk[9];   //WALK_UR
        }
        else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)   //WALK_UR)
        {
            hit = app.atrWlk[8];   //WALK_NOT
        }
        else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)   //WALK_DW)
        {
            hit = app.atrWlk[11];   //WALK_DW2
        }
        else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)   //WALK_DW2)
        {
            hit = app.atrWlk[10];   //WALK_DW
        }
        else if (hit <= app.atrWlk[12] && app.atrWlkCnt[12] > 0)   //WALK_SPC_UP)
        {
            hit = app.atrWlk[19];
        }
        else if (hit <= app.atrWlk[13] && app.atrWlkCnt[13] > 0)   //WALK_SPC_DN)
        {
            hit = app.atrWlk[18];
        }
        else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)   //WALK_UP)
        {
            hit = app.atrWlk[17];   //WALK_UP4
        }
        else if (hit <= app.atrWlk[15] && app.atrWlkCnt[15] > 0)   //WALK_UP2)
        {
            hit = app.atrWlk[16];   //WALK_UP3
        }
        else if (hit <= app.atrWlk[16] && app.atrWlkCnt[16] > 0)   //WALK_UP3)
        {
            hit = app.atrWlk[15];   //WALK_UP2
        }
        else if (hit <= app.atrWlk[17] && app.atrWlkCnt[17] > 0)   //WALK_UP4)
        {
            hit = app.atrWlk[14];   //WALK_UP
        }
        else if (hit <= app.atrWlk[18] && app.atrWlkCnt[18] > 0)
        {
            hit = app.atrWlk[13];   //WALK_SPC_DN
        }
        else if (hit <= app.atrWlk[19] && app.atrWlkCnt[19] > 0)
        {
            hit = app.atrWlk[12];   //WALK_SPC_UP
        }
        return (hit);
    }

    // 船降りチェック
    int ship_oriru_chk(GameLib app)
    {
        int sts;
        // There is one rule: type 0 with the range 59 to 59 on the low 16 bits of map_data_put
        // blocks stepping off.
        int[,] st = new int[1, 3] {
            {0, 59, 59}
        };
        int hit, sp5c, sp6c, sp8c, sp98;
        int plyIdx = app.plyIdx;

        // Raised so that land_hit_chk's calls to map_hit_get skip the vehicle remapping for the
        // probe. It must be cleared on the way out, which the single return below guarantees.
        app.ship_chk_cancel = 1;
        sts = 0;
        // The probed cell is 60 units, one cell, ahead of the player in its facing.
        sp8c = muki_pos_get(app, 0, app.gchr_x[plyIdx], app.gchr_muki[plyIdx], 60);   //0:X　1:Y
        sp98 = muki_pos_get(app, 1, app.gchr_y[plyIdx], app.gchr_muki[plyIdx], 60);   //0:X　1:Y
        if (land_hit_chk(app, plyIdx, sp8c, sp98) != 0)   //プレイヤ地形ヒットチェック
        {
            hit = chr_idx_search(app, plyIdx, (short)sp8c, (short)sp98, 1);
            // The cell counts only when it is empty or holds a character of type 11.
            if (hit < 0 || app.gchr_char_type[hit] == 11)   //CHAR_TYPE_EVE_BOAT
            {
                sts = 1;
                // The coordinates are divided by 60 to get the cell index into map_data_put.
                sp5c = app.map_data_put[sp8c / 60][sp98 / 60] & 65535;   //地形データ
                // 移動不可条件をチェック
                for (sp6c = 0; sp6c < 1; sp6c++)
                {
                    if (st[sp6c, 0] == 0 && sp5c >= st[sp6c, 1] && sp5c <= st[sp6c, 2])
                    {
                        sts = 0;
                        break;
                    }
                }
            }
        }
        app.ship_chk_cancel = 0;
        return (sts);
    }

    // 空中戦艦から降りれるか判定
    int airship_oriru_chk(GameLib app, int mode)
    {
        int sts = 0;
        short px, py;
        int hit, idx, mx, my;
        sbyte scr_flg_bk;
        // Type-0 rows list base tiles that allow landing, and the type-1 row lists the overlay
        // tiles that allow it.
        int[,] st = new int[10, 3] {
            {0, 16, 35},
            {0, 53, 53},
            {0, 75, 101},
            {0, 112, 112},
            {0, 114, 115},
            {0, 117, 117},
            {0, 120, 120},
            {0, 122, 123},
            {0, 125, 125},
            {1, 35, 36}
        };

        // 地形判定中は乗り物状態を外す
        scr_flg_bk = app.scr_flg[37];
        // Clearing scr_flg[37] makes land_hit_chk judge the cell as plain ground. It is restored
        // right after, before any other check.
        app.scr_flg[37] = 0;
        px = app.gchr_x[app.plyIdx];
        py = app.gchr_y[app.plyIdx];
        if (mode == 2)
        {
            // キャラ中心のマスで判定
            px = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
            py = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
        }
        hit = land_hit_chk(app, app.plyIdx, px, py);
        app.scr_flg[37] = scr_flg_bk;
        // The cell must also be free of characters and of talk targets in the move direction.
        if (hit != 0 && chr_hit_chk2(app, app.plyIdx, px, py) == -1
            && talk_chk(app, app.plyIdx, px, py, app.gchr_move_muki[app.plyIdx], 0) == -1)
        {
            mx = px / 60;
            my = py / 60;
            hit = app.map_data_put[mx][my] & 65535;   //地形データ
            // idx becomes -1 only on a match. A loop that runs out leaves it at 10, and the result
            // stays 0.
            for (idx = 0; idx < st.GetLength(0); idx++)
            {
                if (st[idx, 0] == 0 && hit >= st[idx, 1] && hit <= st[idx, 2])
                {
                    idx = -1;
                    break;
                }
            }
            if (idx == -1)
            {
                hit = app.map_ex_data[mx][my];   //アニメ地形データ
                for (idx = 0; idx < st.GetLength(0); idx++)
                {
                    // A missing overlay (-1) passes, and so does an overlay in the type-1 range 35
                    // to 36. Any other overlay blocks landing.
                    if (hit == -1 || st[idx, 0] == 1 && hit >= st[idx, 1] && hit <= st[idx, 2])
                    {
                        idx = -1;
                        break;
                    }
                }
                if (idx == -1)
                {
                    sts = 1;   //OK
                }
            }
        }
        return (sts);
    }

    // 戦艦から降りれるか判定
    int rikka_oriru_chk(GameLib app, int mode)
    {
        int sts = 0;
        short px, py;
        int land, idx, mx, my, hit;
        sbyte scr_flg_bk;
        // This uses the same table and the same steps as airship_oriru_chk, so a change to one
        // usually belongs in both.
        int[,] st = new int[10, 3] {
            {0, 16, 35},
            {0, 53, 53},
            {0, 75, 101},
            {0, 112, 112},
            {0, 114, 115},
            {0, 117, 117},
            {0, 120, 120},
            {0, 122, 123},
            {0, 125, 125},
            {1, 35, 36}
        };

        // 地形判定中は乗り物状態を外す
        scr_flg_bk = app.scr_flg[37];
        app.scr_flg[37] = 0;
        px = app.gchr_x[app.plyIdx];
        py = app.gchr_y[app.plyIdx];
        if (mode == 2)
        {
            // キャラ中心のマスで判定
            px = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
            py = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
        }
        // land holds the land_hit_chk result, and hit is reused for tile values below.
        land = land_hit_chk(app, app.plyIdx, px, py);
        app.scr_flg[37] = scr_flg_bk;
        if (land != 0 && chr_hit_chk2(app, app.plyIdx, px, py) == -1
            && talk_chk(app, app.plyIdx, px, py, app.gchr_move_muki[app.plyIdx], 0) == -1)
        {
            mx = px / 60;
            my = py / 60;
            hit = app.map_data_put[mx][my] & 65535;   //地形データ
            for (idx = 0; idx < st.GetLength(0); idx++)
            {
                if (st[idx, 0] == 0 && hit >= st[idx, 1] && hit <= st[idx, 2])
                {
                    idx = -1;
                    break;
                }
            }
            if (idx == -1)
            {
                hit = app.map_ex_data[mx][my];   //アニメ地形データ
                for (idx = 0; idx < st.GetLength(0); idx++)
                {
                    // A missing overlay or an overlay of 35 to 36 allows landing, just as in
                    // airship_oriru_chk.
                    if (hit == -1 || st[idx, 0] == 1 && hit >= st[idx, 1] && hit <= st[idx, 2])
                    {
                        idx = -1;
                        break;
                    }
                }
                if (idx == -1)
                {
                    sts = 1;   //OK
                }
            }
        }
        return (sts);
    }

    // ふねタイプリターン
    int airship_typ_get(GameLib app)
    {
        // The type returned is always 2.
        int type;
        type = 2;
        return (type);
    }


    //----------------------------------------
    // 貨物用の仕組み
    //----------------------------------------
    // 貨物初期化
    void kakoi_init(GameLib app)
    {
        // Only the count is reset. Old slots in kakoi_num are overwritten by later registrations.
        app.kakoi_cnt = 0;
    }

    // 貨物登録
    void kakoi_req(GameLib app, int num)
    {
        // Appends at kakoi_cnt with no limit, so kakoi_num must hold every registration made since
        // the last kakoi_init.
        int kakoi_cnt2 = app.kakoi_cnt;
        app.kakoi_num[kakoi_cnt2] = num;
        app.kakoi_cnt++;
    }

    // 貨物当たり判定
    int kakoi_hit_chk(GameLib app, int num)
    {
        int sub_0C_0C;
        int sub_0C_08;
        int wk1, wk2;

        // -1 means no registered character contains the point.
        sub_0C_0C = -1;//初期戻り値
        // The tested point is the top-left corner of num, not its centre.
        wk1 = app.gchr_x[num];
        wk2 = app.gchr_y[num];

        for (sub_0C_08 = 0; sub_0C_08 < app.kakoi_cnt; sub_0C_08++)
        {
            int num2 = app.kakoi_num[sub_0C_08];
            //座標が貨物キャラのX座標(lef～right)Y座標(top～bottom)内にあるかチェック
            if (wk1 >= app.gchr_x[num2]
                && wk1 < (app.gchr_x[num2] + app.gchr_atr_size_x[num2])
                && wk2 >= app.gchr_y[num2]
                && wk2 < (app.gchr_y[num2] + app.gchr_atr_size_y[num2]))
            {
                // The first match in registration order wins. If num itself is registered with a
                // positive size, it matches its own rectangle.
                sub_0C_0C = num2;
                break;
            }
        }
        return (sub_0C_0C);
    }
}
