/*
 * Moves a character through a scripted action one call at a time, and provides the box, tile and
 * distance checks that movement uses. ply_act_go is called repeatedly for character num, and
 * ply_act_flg picks the mode: 6 is a jump, 7 an arc, 9 a drop, and 11 to 13 a fall. When a mode
 * finishes it snaps the character to its end point, runs ply_act_end to clear the action, and in
 * some cases runs ply_main_chg to pass the lead between players 0 and 1. A landing reached through
 * a value of 99 then probes the spot with squ_hit_chk, Scr_event_go_chk and talk_chk. All state
 * lives in GameLib fields and in the flag bits of scr_hensu[4084]. mov_hit_chk tests a moved box's
 * corners against tile hit values and heights, and writes corner heights back only when the move
 * is free and mod is 0.
 */
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Indexed [vec][i]: the corner numbers mov_hit_chk tests for each direction.
    /// </summary>
    /// <summary>
    /// Per-call y steps of the arc action, with the row chosen from ply_act_ach_max.
    /// </summary>
    private int[][] ply_act_ach_tbl;  // private
    /// <summary>
    /// Returns 1 when the step is skipped, and also 1 when a type-0 landing with bit 16 finds
    /// FOLLOW already set. Returns 2 when a landing starts a script event, and 0 otherwise. A ret
    /// of 99 only marks "landed this call" inside the method and is converted before returning.
    /// </summary>
    private int ply_act_go( GameLib app, int num )  // private
    {
        int temp, temp2, chk;
        int ret = 0, hit_wall, trg, chk_ret, flg, sv, talk_skip;
        int vNum;
        int rpa;

        if ( num< 2 )
        {
            // vNum picks the coordinate pair in ply_act_mov_pos and ply_act_mov_sub: num 0 uses
            // slots 2 and 3, num 1 uses 4 and 5, and every other character shares 0 and 1.
            // Example: num 1 gives (1 + 1) * 2 = 4.
            vNum = ( num + 1 ) * 2;
            if ( num == app.plyIdx )
            {
                // Only the lead is tested here: a lead with zero hp takes no step.
                if ( app.gchr_hp[ num ] == 0 )
                {
                    return( 1 );
                }
            }
        }
        else
        {
            vNum = 0;
        }

        sv = 0;
        // Counts calls since the last landing. Once it passes 40, every branch forces the
        // landing, so an unreachable target still ends the action.
        app.ply_act_time_out++;
        // With bit 16 set, characters numbered above 2 stop here; num 2 is not included.
        if ( ( num > 2 ) && ( app.scr_hensu[ 4084 ] & 16 ) != 0 )
        {
            return( 1 );
        }
        // Bit 0x1000 lets only the lead advance.
        if ( ( ( app.scr_hensu[ 4084 ] & ( 0x1000 ) ) != 0 ) &&  num != app.plyIdx )
        {
            return( 1 );
        }

        if ( app.ply_act_flg == 6 )  //JUMP
        {
            // In jump mode the sub player is held in place while bit 4 is set.
            if ( ( num == app.ply_sub_num ) && ( app.scr_hensu[ 4084 ] & 4 ) != 0 )
            {
                return( 1 );
            }
            // throw_ofs shrinks by the absolute vertical speed each call and is then clamped at 0.
            // Example: throw_ofs 10 with spd_y -4 goes to 10 + (-4) = 6.
            if ( app.throw_ofs > 0 )
            {
                if ( ( app.gchr_spd_y[ num ] ) > 0 )
                {
                    app.throw_ofs -= app.gchr_spd_y[ num ];
                }
                else
                {
                    app.throw_ofs += app.gchr_spd_y[ num ];
                }
            }
            if ( app.throw_ofs < 0 )
            {
                app.throw_ofs = 0;
            }
            // y steps by spd_y, and the object and drawn copies receive the same value.
            app.gchr_y[ num ] = (short)(app.gchr_object_y[ num ] += (short)app.gchr_spd_y[ num ] );
            // A nonzero ply_act_mov_sub y marks a first phase that rises until y is at or above
            // that value (y at or below it). The slot is then cleared, so later calls take the
            // else branch toward the final target.
            if ( ( app.ply_act_mov_sub[ vNum + 1] != 0 ) )
            {
                // x moves toward the target by at most 16 per call, so it arrives exactly
                // instead of overshooting.
                temp = app.ply_act_mov_pos[ vNum ] - app.gchr_x[ num ];
                if ( temp < 0 )
                {
                    temp *= -1;
                    if ( temp > 16 )
                    {
                        temp = 16;
                    }
                    app.gchr_x[ num ] -= (short)temp;
                    app.gchr_object_x[ num ] = app.gchr_x[ num ];
                    if ( num < 2 )
                    {
                        // ply_fmov_x keeps players 0 and 1 in 16.16 fixed point. It must be
                        // rewritten whenever x is set directly, or the next fixed-point step would
                        // undo the move.
                        app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                    }
                }
                else
                {
                    if ( temp > 0 )
                    {
                        if ( temp > 16 )
                        {
                            temp = 16;
                        }
                        app.gchr_x[ num ] += (short)temp;
                        app.gchr_object_x[ num ] = app.gchr_x[ num ];
                        if ( num < 2 )
                        {
                            app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                        }
                    }
                }
                // At the first-phase end, y is pinned to the apex and the speed is reversed. If
                // the lead faces 1 the speed is halved, otherwise doubled. Example: spd_y -8
                // becomes 4 or 16.
                if ( app.ply_act_time_out > 40 || app.gchr_y[ num ] <= app.ply_act_mov_sub[ vNum + 1 ] )
                {
                    app.ply_act_time_out = 0;
                    app.gchr_object_y[ num ] = app.gchr_y[ num ] = app.ply_act_mov_sub[ vNum + 1];
                    app.ply_act_mov_sub[ vNum + 1] = 0;
                    if ( app.gchr_muki[ app.plyIdx ] == 1 )
                    {
                        app.gchr_spd_y[ num ] = (short)( ( app.gchr_spd_y[ num ] * -1 / 2 ) );
                    }
                    else
                    {
                        app.gchr_spd_y[ num ] = (short)( ( app.gchr_spd_y[ num ] * -1 * 2 ) );
                    }
                }
            }
            else
            {
                temp = app.ply_act_mov_pos[ vNum ] - app.gchr_x[ num ];
                if( temp < 0 )
                {
                    temp *= -1;
                    if ( temp > 16 )
                    {
                        temp = 16;
                    }
                    app.gchr_x[ num ] -= (short)temp;
                    app.gchr_object_x[ num ] = app.gchr_x[ num ];
                    if ( num < 2 )
                    {
                        app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                    }
                }
                else
                {
                    if ( temp > 0 )
                    {
                        if ( temp > 16 )
                        {
                            temp = 16;
                        }
                        app.gchr_x[ num ] += (short)temp;
                        app.gchr_object_x[ num ] = app.gchr_x[ num ];
                        if ( num < 2 )
                        {
                            app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                        }
                    }
                }
                // The second phase ends once y has come down to or past the target y.
                if ( app.ply_act_time_out > 40 || app.gchr_y[ num ] >= app.ply_act_mov_pos[ vNum + 1 ] )
                {
                    app.ply_act_time_out = 0;
                    // flg copies the flags before ply_act_end clears bits, including 0x10 for the
                    // lead, so the tests below see the state at landing.
                    flg = app.scr_hensu[ 4084 ];
                    app.gchr_object_x[ num ] = app.gchr_x[ num ] = app.ply_act_mov_pos[ vNum ];
                    app.gchr_object_y[ num ] = app.gchr_y[ num ] = app.ply_act_mov_pos[ vNum + 1 ];
                    if ( num < 2 )
                    {
                        app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                        app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
                    }
                    ret = 99;
                    ply_act_end( app, num );
                    if ( app.gchr_char_type[ num ] == 0 )
                    {
                        // Without the 16 bit, a landed type-0 character sets FOLLOW and
                        // hands the lead over through ply_main_chg. With it, the result is 1 if
                        // FOLLOW was already set and 0 otherwise.
                        if ( ( flg & 16 ) == 0 )
                        {
                            app.scr_hensu[ 4084 ] |= 2;		// FOLLOW
                            ply_main_chg( app );
                        }
                        else
                        {
                            ret = 0;
                            if ( ( flg & 2 ) != 0 )
                            {
                                ret = 1;
                            }
                        }
                    }
                    else
                    {
                        // A landed type-1 character whose gchr_dmg is -1 has it reset to 0; any
                        // other value is kept.
                        if ( app.gchr_char_type[ num ] == 1 )
                        {
                            if ( app.gchr_dmg[ num ] == -1 )
                            {
                                app.gchr_dmg[ num ] = 0;
                            }
                        }
                    }
                }
            }
        }
        else if ( app.ply_act_flg == 7 )
        {
            // The arc mode keeps the same sub-player hold and throw_ofs decay as the jump.
            if ( ( num == app.ply_sub_num ) && ( app.scr_hensu[ 4084 ] & 4 ) != 0 )
            {
                return( 1 );
            }
            if ( app.throw_ofs > 0 )
            {
                if ( ( app.gchr_spd_y[ num ] ) > 0 )
                {
                    app.throw_ofs -= app.gchr_spd_y[ num ];
                }
                else
                {
                    app.throw_ofs += app.gchr_spd_y[ num ];
                }
            }
            if ( app.throw_ofs < 0 )
            {
                app.throw_ofs = 0;
            }
            chk = 0;
            // ply_act_ach_max 5, 6 or 7 picks row 1, 2 or 3; any other value uses row 0.
            switch ( app.ply_act_ach_max )
            {
            case 5:
                chk = 1;
                break;
            case 6:
                chk = 2;
                break;
            case 7:
                chk = 3;
                break;
            default:
                break;
            }
            app.gchr_x[ num ] = (short)(app.gchr_object_x[ num ] += (short)app.gchr_spd_x[ num ] );
            // x moves by spd_x while y takes the row entry for this step. ply_act_ach_cnt reads
            // indices 0 through ply_act_ach_max, so the row needs at least max + 1 entries.
            // Example: max 5 gives six steps.
            app.gchr_y[ num ] = (short)(app.gchr_object_y[ num ] += (short)ply_act_ach_tbl[ chk ][ app.ply_act_ach_cnt ] );
            if ( num < 2 )
            {
                app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
            }
            app.ply_act_ach_cnt++;

            if ( app.ply_act_time_out > 40 || app.ply_act_ach_cnt > app.ply_act_ach_max )
            {
                app.ply_act_time_out = 0;
                flg = app.scr_hensu[ 4084 ];
                // The end snaps to the target whatever point the arc actually reached.
                app.gchr_object_x[ num ] = app.gchr_x[ num ] = app.ply_act_mov_pos[ vNum ];
                app.gchr_object_y[ num ] = app.gchr_y[ num ] = app.ply_act_mov_pos[ vNum + 1 ];
                if ( num < 2 )
                {
                    app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                    app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
                }
                ret = 99;
                ply_act_end( app, num );
                if ( app.gchr_char_type[ num ] == 0 )
                {
                    if ( ( flg & 16 ) == 0 )
                    {
                        app.scr_hensu[ 4084 ] |= 2;		// FOLLOW
                        ply_main_chg( app );
                    }
                    else
                    {
                        ret = 0;
                        if ( ( flg & 2 ) != 0 )
                        {
                            ret = 1;
                        }
                    }
                }
                else
                {
                    if ( app.gchr_char_type[ num ] == 1 )
                    {
                        if ( app.gchr_dmg[ num ] == -1 )
                        {
                            app.gchr_dmg[ num ] = 0;
                        }
                    }
                }
            }
        }
        else if ( app.ply_act_flg == 9 )  //DROP
        {
            // A drop falls by gchr_spd per call, or by 5 when that is zero.
            rpa = app.gchr_spd[ num ];
            if ( rpa == 0 )
            {
                rpa = 5;
            }
            app.gchr_y[ num ] = (short)(app.gchr_object_y[ num ] += (short)rpa );
            // The drop ends at the lead's object y, not at ply_act_mov_pos.
            if ( app.ply_act_time_out > 40 || app.gchr_y[ num ] >= app.gchr_object_y[ app.plyIdx ] )
            {
                app.ply_act_time_out = 0;
                app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.gchr_object_y[ app.plyIdx ];
                ret = 99;
                // sv 9 marks a drop landing, so the later lift save with mode 1 is skipped.
                sv = 9;
                if ( app.gchr_char_type[ num ] == 0 )
                {
                    ret = 0;
                }
                else
                {
                    if ( app.gchr_char_type[ num ] == 1 )
                    {
                        if ( app.gchr_dmg[ num ] == -1 )
                        {
                            app.gchr_dmg[ num ] = 0;
                        }
                        ret = 0;
                    }
                }
                // ret is still 99 here only for character types other than 0 and 1. This save must
                // come before ply_act_end, which clears bit 8 for non-lead characters.
                if ( ( ret != 0 ) && ( app.scr_hensu[ 4084 ] & 8 ) != 0 )
                {
                    chr_lift_save( app, app.scr_hensu[ 460 ], app.scr_hensu[ 461 ], num, 0 );
                }
                ply_act_end( app, num );
            }
        }
        else if ( ( app.ply_act_flg >= 11 ) && ( app.ply_act_flg <= 13 ) )
        {	// FALL
            // hit_wall is the sub_dis_get distance from the current spot to the target. Every fall
            // call stores it into inhala_dis for the next comparison.
            hit_wall = sub_dis_get( app, app.gchr_x[ num ],
                    app.gchr_y[ num ],
                    app.ply_act_mov_pos[ vNum ],
                    app.ply_act_mov_pos[ vNum + 1 ] );
            if ( num < 2 )
            {
                // Players 0 and 1 load their own fall line into draw_fall_line, so a fall-off
                // started on an earlier call is seen. Other characters use whatever value
                // draw_fall_line already holds.
                app.draw_fall_line = app.draw_fall_line_fall[ num ];
            }

            // Landing triggers are a timeout, arriving within 16 of the target, or no
            // longer getting closer than on the previous call. inhala_dis holds the last distance,
            // so an overshoot also counts. A fall-off already running (draw_fall_line nonzero)
            // lands as well.
            if ( ( app.ply_act_time_out > 40 ) || ( hit_wall <= 16 ) || ( hit_wall >= app.inhala_dis ) || ( app.draw_fall_line != 0 ) )
            {
                // Only the acting character, or player 0 or 1 while bit 0x1000 is set, can land.
                // Any other character that meets a trigger stays where it is this call.
                if ( ( app.ply_act_num == num ) || ( ( num < 2 ) && ( app.scr_hensu[ 4084 ] & ( 0x1000 ) ) != 0 ) )
                {
                    // chk names a character carried with num, or -1 for none. Only player 0
                    // carries: with bit 4 set, or with bit 8 set and a remembered old_ply_act_num.
                    chk = -1;
                    if ( num == 0 )
                    {
                        if ( ( app.scr_hensu[ 4084 ] & 4) != 0 ||(( app.scr_hensu[ 4084 ] & 8) != 0 && app.old_ply_act_num != -1))
                        {
                            // A remembered type-1 character is released instead of carried. Its
                            // gchr_dmg of -1 is reset, and chk and old_ply_act_num both become -1.
                            // With nothing remembered, player 1 is carried.
                            if ( app.old_ply_act_num != -1 )
                            {
                                chk = app.old_ply_act_num;
                                if ( app.gchr_char_type[ chk ] == 1 )
                                {
                                    if ( app.gchr_dmg[ chk ] == -1 )
                                    {
                                        app.gchr_dmg[ chk ] = 0;
                                    }
                                    chk = app.old_ply_act_num = -1;
                                }
                            }
                            else
                            {
                                chk = 1;
                            }
                            if ( chk != -1 )
                            {
                                // The carried character keeps its vertical offset from num.
                                // Example: carried y 100, num y 120 and target y 300 put it at
                                // 280, at the target x.
                                temp = app.ply_act_mov_pos[ vNum ];
                                temp2 = app.gchr_y[ chk ] - app.gchr_y[ num ];
                                temp2 += app.ply_act_mov_pos[ vNum + 1 ];
                                app.gchr_object_x[ chk ] = app.gchr_x[ chk ] = (short)temp;
                                app.gchr_object_y[ chk ] = app.gchr_y[ chk ] = (short)temp2;
                            }
                        }
                    }
                    app.ply_act_time_out = 0;
                    app.gchr_object_x[ num ] = app.gchr_x[ num ] = app.ply_act_mov_pos[ vNum ];
                    app.gchr_object_y[ num ] = app.gchr_y[ num ] = app.ply_act_mov_pos[ vNum + 1 ];
                    if ( num < 2 )
                    {
                        app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                        app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
                    }
                    // Apart from 13, landing starts a fall-off. Each call re-snaps to
                    // the target, then sinks by chr_eve_fal_siz, which grows by one per call;
                    // counted from 0 the offsets run 1, 2 ... 10, and at 10 the action ends.
                    // draw_fall_line sits 2 below the character's bottom.
                    if ( app.ply_act_flg != 13 )
                    {
                        app.chr_eve_num = num;
                        app.draw_fall_line = app.gchr_y[ num ] + app.gchr_atr_size_y[ num ] + 2;
                        app.chr_eve_fal_siz++;
                        app.gchr_object_y [ num ] += (short)app.chr_eve_fal_siz;
                        app.gchr_y[ num ] += (short)app.chr_eve_fal_siz;
                        if ( chk != -1 )
                        {
                            app.chr_eve_num_sub = chk;
                            app.gchr_object_y[ chk ] += (short)app.chr_eve_fal_siz;
                            app.gchr_y[ chk ] += (short)app.chr_eve_fal_siz;
                        }
                        if ( num < 2 )
                        {
                            app.draw_fall_line_fall[ num ] = app.draw_fall_line;
                        }
                    }

                    // The action ends when no fall line is set or when the sink reaches 10.
                    if ( ( app.draw_fall_line == 0 ) || ( app.chr_eve_fal_siz >= 10 ) )
                    {
                        ply_act_end( app, num );
                        if ( num == app.plyIdx )
                        {
                            // Only the lead sets separate_flg on ending.
                            app.separate_flg = 1;
                        }
                        // With FOLLOW (2) and bit 128 both set, both players' make positions are
                        // reloaded from the saved spots at 3892/3894 + index. The warp fields are
                        // then filled, and worpPosX/Y are read again after worp_pos_para_set so
                        // any value it stores there is picked up.
                        if ( ( num < 2 ) && ( ( app.scr_hensu[ 4084 ] & 2 ) != 0 ) && ( ( app.scr_hensu[ 4084 ] & 128 ) != 0 ) )
                        {
                            app.worpPosX = app.scr_hensu[ 3892 + app.plyIdx ];
                            app.worpPosY = app.scr_hensu[ 3894 + app.plyIdx ];
                            app.scr_hensu[ 3874 + app.plyIdx ] = app.gchr_make_x[ app.plyIdx ] = (short)app.worpPosX;
                            app.scr_hensu[ 3876 + app.plyIdx ] = app.gchr_make_y[ app.plyIdx ] = (short)app.worpPosY;
                            app.scr_hensu[ 3874 + app.ply_sub_num ] = app.gchr_make_x[ app.ply_sub_num ] = app.scr_hensu[ 3892 + app.ply_sub_num ];
                            app.scr_hensu[ 3876 + app.ply_sub_num ] = app.gchr_make_y[ app.ply_sub_num ] = app.scr_hensu[ 3894 + app.ply_sub_num ];

                            worp_pos_para_set( app, app.plyIdx );

                            app.worpPosX = app.scr_hensu[ 3892 + app.plyIdx ];
                            app.worpPosY = app.scr_hensu[ 3894 + app.plyIdx ];
                            app.worpMuki = app.gchr_muki[ app.plyIdx ];
                            app.worpMap = app.scr_hensu[ 3890 + app.plyIdx ];
                            app.scr_hensu[ 257 ] = 6;
                            app.local_map_jmp = -1;
                        }
                        else
                        {
                            // Otherwise a lead sets mapEV_clr_cansel to 2 before the per-character
                            // worp_pos_para_set.
                            if ( num == app.plyIdx )
                            {
                                app.mapEV_clr_cansel = 2;
                            }
                            worp_pos_para_set( app, num );
                        }
                    }
                }
            }
            else
            {
                // Between landings the fall moves by speed / 32, truncated toward zero. Example:
                // spd_x 96 gives 3 per call, and any speed between -31 and 31 gives no movement on
                // that axis.
                app.gchr_x[ num ] = (short)(app.gchr_object_x[ num ] += (short)(app.gchr_spd_x[ num ] / 32) );
                app.gchr_y[ num ] = (short)(app.gchr_object_y[ num ] += (short)(app.gchr_spd_y[ num ] / 32) );
                if ( num < 2 )
                {
                    app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
                    app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
                }
            }
            app.inhala_dis = hit_wall;
        }

        // While bit 4 or 8 is set, the acting character rides on num: same x, with y placed
        // atr_size_y - 8 above num. Example: num at y 200 with height 48 gives 160.
        if ( ( num != app.ply_act_num ) && ( app.scr_hensu[ 4084 ] & 12 ) != 0 )
        {
            app.gchr_object_x[ app.ply_act_num ] = app.gchr_x[ app.ply_act_num ] = app.gchr_x[ num ];
            app.gchr_object_y[ app.ply_act_num ] = app.gchr_y[ app.ply_act_num ] = (short)(app.gchr_y[ num ] - app.gchr_atr_size_y[ num ] + 8 );
            if ( app.ply_act_num < 2 )
            {
                app.ply_fmov_x[ app.ply_act_num ] = app.gchr_x[ app.ply_act_num ] * 65536;
                app.ply_fmov_y[ app.ply_act_num ] = app.gchr_y[ app.ply_act_num ] * 65536;
            }
        }

        // Post-landing work runs only for jump, arc and drop landings that left ret at 99.
        if ( ret == 99 )
        {
            ret = 0;
            chk_ret = 0;
            talk_skip = 0;
            // A square hit at the landing spot is ignored when it is the warp character, player 0
            // or 1 (or -1), or a character with move type 5.
            trg = squ_hit_chk( app, num, app.gchr_object_x[ num ], app.gchr_object_y[ num ], 2 );
            if ( trg == app.worp_chr_idx )
            {
                trg = -1;
            }
            if ( ( trg < 2 ) || ( ( trg != -1 ) && app.gchr_move_type[ trg ] == 5 ) )
            {
                trg = -1;
            }
            if ( trg != -1 )
            {
                // The target counts when more than one square hit was found, when it does not face
                // 127, or when chr_succes_chk is nonzero. A nonzero map_floor_chk still discards
                // it. Otherwise scr_hensu[262] holds num for Scr_event_go_chk and is cleared again
                // if no event starts.
                if ( app.squ_hit_cnt > 1 || app.gchr_muki[ trg ] != 127 || chr_succes_chk( app, num, trg, 0 ) != 0 )
                {
                    if ( map_floor_chk( app, num, app.gchr_object_x[ num ], app.gchr_object_y[ num ], app.gchr_muki[ num ], 2 ) != 0 )
                    {
                        trg = -1;
                    }
                    else
                    {
                        if ( app.gchr_char_type[ num ] == 1 )
                        {
                            app.scr_hensu[ 264 ] = 4;
                        }
                        app.scr_hensu[ 262 ] = (short)num;
                        if ( Scr_event_go_chk( app, (short)trg ) )
                        {
                            ret = 2;
                        }
                        else
                        {
                            app.scr_hensu[ 262 ] = 0;
                        }
                    }
                    // Once a target passed the test above, the talk check is skipped whether or
                    // not an event started.
                    talk_skip = 1;
                }
            }

            if ( talk_skip == 0 )
            {
                // trg above 1 here means a target survived the filters but failed the test above,
                // so the facing comes from the lead. Otherwise it comes from the sub player.
                if ( trg > 1 )
                {
                    chk = app.plyIdx;
                }
                else
                {
                    chk = app.ply_sub_num;
                }
                app.gchr_move_muki[ num ] = app.gchr_muki[ chk ];
                // lif_thw_flg is 1 only for the duration of this talk_chk call.
                app.lif_thw_flg = 1;
                trg = talk_chk( app, num, app.gchr_x[ num ], app.gchr_y[ num ], app.gchr_muki[ chk ], 3 );
                app.lif_thw_flg = 0;
                // A talk hit in 0 to atrWlk[3] by a non-type-1 character sets chk_ret, which
                // suppresses the lift save below. When num is 1 it also clears the player effects
                // and map_name_pha.
                if ( ( trg >= 0 ) && ( trg <= app.atrWlk[ 3 ] ) && app.gchr_char_type[ num ] != 1 )
                {
                    if ( num == 1 )
                    {
                        ply_efe_draw_clr( app );
                        app.map_name_pha = 0;
                    }
                    chk_ret = 1;
                }
            }

            // Non-drop landings of characters other than type 0 save lift state with mode 1 unless
            // the talk check matched.
            if ( sv != 9 )
            {
                if ( app.gchr_char_type[ num ] != 0 )
                {
                    if ( chk_ret == 0 )
                    {
                        chr_lift_save( app, app.scr_hensu[ 460 ], app.scr_hensu[ 461 ], num, 1 );
                    }
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Clears num's action state and is called once per landing. For the lead it clears 0x10|0x20
    /// and sets joy_wait 3 when 16 is set. For others it clears 0x4|0x8|0x400 (plus 0x20
    /// above num 2) and frees ply_act_num.
    /// </summary>
    private void ply_act_end( GameLib app, int num )  // private
    {
        // The system window key wait grows by 2 on each landing.
        shared_data.syswindow_key_on_wait += 2;

        if ( num == app.plyIdx )
        {
            if ( ( app.scr_hensu[ 4084 ] & 16 ) != 0 )
            {
                app.joy_wait = 3;
            }
            app.scr_hensu[ 4084 ] &= ~( 0x10 | 0x20 );
        }
        else
        {
            app.scr_hensu[ 4084 ] &= ~( 0x4 | 0x8 | 0x400 );
            if ( num > 2 )
            {
                app.scr_hensu[ 4084 ] &= ~( 0x20 );
            }
            app.ply_act_num = -1;
        }
        // ply_act_flg -1 stops every mode branch in ply_act_go from matching until a new action is
        // set up.
        app.gchr_spd_x[ num ] = app.gchr_spd_y[ num ] = 0;
        chr_height_set( app, num );
        app.gchr_flg[ num ] &= ~( 0x40 );
        app.ply_act_flg = -1;
        app.worpWalkOld = app.worpWalk = 0;
    }
    /// <summary>
    /// Passes the lead from plyIdx to the other player. It does nothing while scr_hensu[466] is
    /// nonzero. If continue_flg is 0 and the two players' map slots 3890 and 3891 differ, it only
    /// sets gamPha 12 and continue_flg 2 and returns.
    /// </summary>
    private void ply_main_chg( GameLib app )  // private
    {
        int temp, y, muki, ret;
        int buff;

        // buff is read before plyIdx changes. Only the values 0 and 1 are used, as an index into
        // the hp slots 3878/3879.
        buff = app.scr_hensu[ 430 + app.plyIdx ];

        if ( app.scr_hensu[ 466 ] == 0 )
        {
            if ( app.continue_flg == 0 && app.scr_hensu[ 3890 ] != app.scr_hensu[ 3891 ] )
            {
                app.gamPha = 12;
                app.continue_flg = 2;
                return;
            }

            // The map code packs the low 6 bits of scr_hensu[460], shifted left by 2, with
            // scr_hensu[461]. Example: 460 = 5 and 461 = 2 give (5 << 2) | 2 = 22.
            app.scr_hensu[ 3890 + app.plyIdx ] = (short)( (  ( app.scr_hensu[ 460 ] & 63 ) << 2 ) | app.scr_hensu[ 461 ] );
            if ( buff >= 0 && buff < 2 )
            {
                app.scr_hensu[ 3878 + buff ] = app.gchr_hp[ app.plyIdx ];
            }
            app.scr_hensu[ 3874 + app.plyIdx] = app.gchr_object_x[ app.plyIdx ];
            app.scr_hensu[ 3876 + app.plyIdx ] = app.gchr_object_y[ app.plyIdx ];
            // If the players' saved maps differ after this write, a map change to the sub player's
            // map is requested.
            if ( ( app.scr_hensu[ 3890 ] ) != app.scr_hensu[ 3891 ] )
            {
                app.scr_hensu[ 257 ] = 6;
                app.worpMap = app.scr_hensu[ 3890 + app.ply_sub_num ];
                app.continue_flg = 2;
                app.ply_chg_flg = 1;
                app.ply_sub_mov_flg = 0;
            }
            // When not following, players 0 and 1 trade current, object and old positions and
            // facings. Both players' ply_fmov are resynced here.
            if ( ( app.scr_hensu[ 4084 ] & 2 ) == 0 )
            {
                temp = app.gchr_object_x[ 0 ];
                y = app.gchr_object_y[ 0 ];
                app.gchr_object_x[ 0 ] = app.gchr_old_x[ 0 ] = app.gchr_x[ 0 ] = app.gchr_object_x[ 1 ];
                app.gchr_object_y[ 0 ] = app.gchr_old_y[ 0 ] = app.gchr_y[ 0 ] = app.gchr_object_y[ 1 ];
                app.gchr_object_x[ 1 ] = app.gchr_old_x[ 1 ] = app.gchr_x[ 1 ] = (short)temp;
                app.gchr_object_y[ 1 ] = app.gchr_old_y[ 1 ] = app.gchr_y[ 1 ] = (short)y;
                muki = app.gchr_muki[ app.plyIdx ];
                app.gchr_muki[ app.plyIdx ] = app.gchr_move_muki[ app.plyIdx ] = app.gchr_muki[ app.ply_sub_num ];
                app.gchr_muki[ app.ply_sub_num ] = app.gchr_move_muki[ app.ply_sub_num ] = (sbyte)muki;
                chr_height_set( app, app.ply_sub_num );
                app.ply_fmov_x[ 0 ] = app.gchr_x[ 0 ] * 65536;
                app.ply_fmov_y[ 0 ] = app.gchr_y[ 0 ] * 65536;
                app.ply_fmov_muki[ 0 ] = app.gchr_muki[ 0 ];
                app.ply_fmov_x[ 1 ] = app.gchr_x[ 1 ] * 65536;
                app.ply_fmov_y[ 1 ] = app.gchr_y[ 1 ] * 65536;
                app.ply_fmov_muki[ 1 ] = app.gchr_muki[ 1 ];
            }
            else
            {
                // With FOLLOW set, positions stay as they are and only the lead is turned to face
                // 3.
                app.gchr_muki[ app.plyIdx ] = 3;
            }

            // The outgoing sub speed is integer 60 / cel_move_cnt; for example, a cel_move_cnt of
            // 4 would give 15.
            app.gchr_spd[ app.ply_sub_num ] = (short)( 60 / cel_move_cnt );

            // scr_hensu[4085] holds the current lead's index. The sub takes that value, and the
            // field toggles by (+1) & 1 to the new lead, which becomes plyIdx below. Example: 0
            // makes sub 0 and the lead 1.
            app.ply_sub_num = (sbyte)app.scr_hensu[ 4085 ];
            app.scr_hensu[ 4085 ] = (short)( ( app.scr_hensu[ 4085 ] + 1) & 1 );
            // With scr_hensu[451] at 0, slot 452 takes the new lead. Otherwise slots 452 and 453
            // are searched. If neither slot holds the new lead, it replaces the slot holding the
            // new sub, or slot 0 if no slot does.
            if ( app.scr_hensu[ 451 ] == 0 )
            {
                app.scr_hensu[ 452 ] = app.scr_hensu[ 4085 ];
            }
            else
            {
                int sv = -1;
                for ( ret = 0; ret < 2; ret++ )
                {
                    if ( app.scr_hensu[ 452 + ret ] == app.ply_sub_num )
                    {
                        sv = ret;
                    }
                    else if ( app.scr_hensu[ 452 + ret ] == app.scr_hensu[ 4085 ] )
                    {
                        break;
                    }
                }
                if ( ret == 2 )
                {
                    if ( sv == -1 )
                    {
                        sv = 0;
                    }
                    app.scr_hensu[ 452 + sv ] = app.scr_hensu[ 4085 ];
                }
            }
            gctrl_char_view_change( app, app.scr_hensu[ 4085 ] );
            app.cptDrw |= 2;
            app.plyIdx = (sbyte)app.scr_hensu[ 4085 ];
            app.mag_atk_cnt = 0;
            app.not_mag_cnt = 0;
            app.ply_hit_mst = 0;
            app.ply_jmp_cnt = 0;
            // If either player's saved position lies outside the scroll area, next_sroll_init is
            // set to 3.
            if ((scroll_area_chk( app, app.scr_hensu[ 3874 ], app.scr_hensu[ 3876 ] ) == 0) ||
                (scroll_area_chk( app, app.scr_hensu[ 3875 ], app.scr_hensu[ 3877 ] ) == 0 ))
            {
                app.next_sroll_init = 3;
            }
        }
    }
    /// <summary>
    /// Returns 1 when (x, y) lies inside the scroll bounds, with min inclusive and max exclusive.
    /// Example: min_x 0 and max_x 600 accept 599 but reject 600.
    /// </summary>
    private int scroll_area_chk( GameLib app, int x, int y )  // private
    {
        if ( ( x >= app.scr_min_x ) && ( x < app.scr_max_x ) )
        {
            if ( ( y >= app.scr_min_y ) && ( y < app.scr_max_y ) )
            {
                return( 1 );
            }
        }
        return( 0 );
    }
    /// <summary>
    /// Clears the NPC number and image and sets the NPC facing to 3.
    /// </summary>
    private void ply_npc_init( GameLib app )  // private
    {
        app.ply_npc_num = 0;
        app.ply_npc_img = 0;
        app.ply_npc_muki = 3;
    }
    /// <summary>
    /// Returns ply_npc_num only when scr_hensu[3865] is positive and equal to ply_npc_img and
    /// ply_npc_num is positive; otherwise returns 0.
    /// </summary>
    private int ply_npc_get( GameLib app )  // private
    {
        int ret;

        ret = 0;
        if ( app.scr_hensu[ 3865 ] > 0 )
        {
            if ( app.ply_npc_num > 0 )
            {
                if ( app.scr_hensu[ 3865 ] == app.ply_npc_img )
                {
                    ret = app.ply_npc_num;
                }
            }
        }
        return( ret );
    }
    /// <summary>
    /// Makes the same three tests as ply_npc_get but returns 1 or 0 instead of the number.
    /// </summary>
    private int ply_npc_chk( GameLib app )  // private
    {
        int res;

        res = 0;

        if ( app.scr_hensu[ 3865 ] > 0 )
        {
            if ( app.ply_npc_num > 0 )
            {
                if ( app.scr_hensu[ 3865 ] == app.ply_npc_img )
                {
                    res = 1;
                }
            }
        }
        return( res );
    }
    /// <summary>
    /// Returns 1 when an NPC is present and either FOLLOW is clear or the lead is player 0.
    /// </summary>
    private int ply_npc_act_chk( GameLib app )  // private
    {
        int ret, num;

        ret = 0;
        num = ply_npc_get( app );
        if ( num > 0 )
        {
            if ( ( ( app.scr_hensu[ 4084 ] & 2 ) == 0 ) || ( app.plyIdx == 0 ) )
            {
                ret = 1;
            }
        }
        return( ret );
    }
    /// <summary>
    /// Measures between box centres, with half sizes truncated by integer division. Example: x 100
    /// and size 31 give centre 115. mod 0 uses sub_dis_get and any other mod uses
    /// sub_dis_get_light.
    /// </summary>
    private int chr_dis_get( GameLib app, int num1, int num2, int mod )  // private
    {
        int rp1x = app.gchr_object_x[ num1 ] + app.gchr_atr_size_x[ num1 ] / 2;
        int rp1y = app.gchr_object_y[ num1 ] + app.gchr_atr_size_y[ num1 ] / 2;
        int ret;
        if ( mod == 0 )
        {
            ret = sub_dis_get( app, rp1x, rp1y,
                    app.gchr_object_x[ num2 ] + app.gchr_atr_size_x[ num2 ] / 2,
                    app.gchr_object_y[ num2 ] + app.gchr_atr_size_y[ num2 ] / 2 );
        }
        else
        {
            ret = sub_dis_get_light( app, rp1x, rp1y,
                    app.gchr_object_x[ num2 ] + app.gchr_atr_size_x[ num2 ] / 2,
                    app.gchr_object_y[ num2 ] + app.gchr_atr_size_y[ num2 ] / 2 );
        }
        return( ret );
    }
    /// <summary>
    /// Builds num's box with inclusive corners and stretches it by siz on the side vec selects. 0
    /// extends toward larger x, 1 toward smaller y, 2 toward smaller x and 3 toward larger y. 4 to
    /// 7 combine two sides, and any other value grows all four.
    /// </summary>
    private int chr_wid_range_chk( GameLib app, int num, int trg, int vec, int siz )  // private
    {
        int px1 = app.gchr_x[ num ];
        int py1 = app.gchr_y[ num ];
        int px2 = app.gchr_x[ num ] + ( app.gchr_atr_size_x[ num ] - 1 );
        int py2 = app.gchr_y[ num ] + ( app.gchr_atr_size_y[ num ] - 1 );

        if ( vec == 0 )
        {
            px2 += siz;
        }
        else if ( vec == 1 )
        {
            py1 -= siz;
        }
        else if ( vec == 2 )
        {
            px1 -= siz;
        }
        else if ( vec == 3 )
        {
            py2 += siz;
        }
        else if ( vec == 4 )
        {
            px2 += siz;
            py1 -= siz;
        }
        else if ( vec == 5 )
        {
            px1 -= siz;
            py1 -= siz;
        }
        else if ( vec == 6 )
        {
            px1 -= siz;
            py2 += siz;
        }
        else if ( vec == 7 )
        {
            px2 += siz;
            py2 += siz;
        }
        else
        {
            px1 -= siz;
            py1 -= siz;
            px2 += siz;
            py2 += siz;
        }

        int tpx1 = app.gchr_x[ trg ];
        int tpy1 = app.gchr_y[ trg ];
        int tpx2 = app.gchr_x[ trg ] + ( app.gchr_atr_size_x[ trg ] - 1 );
        int tpy2 = app.gchr_y[ trg ] + ( app.gchr_atr_size_y[ trg ] - 1 );

        // The overlap test uses strict comparisons, so boxes that share only an edge pixel do not
        // count. Example: a stretched edge at x 39 misses a target starting at 39 but hits one
        // starting at 38.
        if ( px1 < tpx2 )
        {
            if ( px2 > tpx1 )
            {
                if ( py1 < tpy2 )
                {
                    if ( py2 > tpy1 )
                    {
                        return ( 1 );
                    }
                }
            }
        }
        return( 0 );
    }
    /// <summary>
    /// Checks two corners for vec 0 to 3 and three for higher vec, as listed in move_point_tbl.
    /// Codes 1, 2 and 3 add size_x, size_y or both. It returns the tile hit value, 63 for a height
    /// conflict, or a value with bit 0x2000 marking a block by a character, shape or warp test.
    /// Move type 5 always returns 0.
    /// </summary>
    private int mov_hit_chk( GameLib app, int num, short x, short y, sbyte vec, int mod )  // private
    {
        int px1, py1, px2, py2, size_x;
        int mx, my, i, n1, n2, n3, n4, size_y, i2;
        int ret, thru;
        int[] ht = new int[ 3 ];
        int[] ht2 = new int[ 3 ];

        if ( app.gchr_move_type[ num ] == 5 )
        {
            return( 0 );
        }
        n1 = 2;
        if ( vec >= 4 )
        {
            n1 = 3;
        }

        // Sizes are reduced by one so a corner is the last pixel inside the box. Example: size 60
        // at x 0 gives 59, still in tile 0.
        size_x = app.gchr_atr_size_x[ num ] - 1;
        size_y = app.gchr_atr_size_y[ num ] - 1;

        thru = ret = 0;
        if ( app.gchr_move_type[ num ] == 11 )
        {
            // Move type 11 skips the height comparison.
            thru = 1;
        }

        for ( i = 0; i < n1; i++ )
        {
            // px1/py1 is the corner at the new spot, and px2/py2 is the same corner at the current
            // object position.
            px1 = x;
            py1 = y;
            px2 = app.gchr_object_x[ num ];
            py2 = app.gchr_object_y[ num ];
            sbyte k = move_point_tbl[ vec ][ i ];
            switch ( k )
            {
            case 1:
                px1 += size_x;
                px2 += size_x;
                break;
            case 2:
                py1 += size_y;
                py2 += size_y;
                break;
            case 3:
                px1 += size_x;
                py1 += size_y;
                px2 += size_x;
                py2 += size_y;
                break;
            default:
                break;
            }
            // Tiles are 60 pixels square. Negative coordinates or a tile that map_over_chk rejects
            // give atrWlk[1] and stop the loop.
            mx = px1 / 60;
            my = py1 / 60;
            if ( px1 < 0 || py1 < 0 || map_over_chk( app, num, mx, my ) )
            {
                ret = app.atrWlk[ 1 ];
                break;
            }
            else
            {
                ret = ht[ i ] = map_hit_get( app, num, mx, my, 0 );
                i2 = app.map_hit_base;

                n2 = app.map_dat_height[ mx ][ my ] & 15;
                ht2[ i ] = app.gchr_height[ num ][ move_point_tbl[ vec ][ i ] ];
                // A one-step height difference passes only if toti_kaidan_chk accepts the hit
                // value, and the corner then takes the new tile height. Any other difference
                // blocks with atrWlk[1]. When the tile is higher, the hit is re-read at the
                // current corner's tile. Example: stored 2 against tile 3 can pass, while stored 2
                // against tile 4 blocks.
                if( ht2[ i ] != n2 && thru == 0 )
                {
                    n2 = ht2[ i ] - n2;
                    if ( n2 < 0 )
                    {
                        ht[ i ] = map_hit_get( app, num, px2 / 60, py2 / 60, 0 );
                        i2 = app.map_hit_base;
                        n2 *= -1;
                    }
                    if ( !( n2 == 1 && toti_kaidan_chk( app, ht[ i ] ) ) )
                    {
                        ret = app.atrWlk[ 1 ];
                        i2 = ret;
                    }
                    else
                    {
                        ht2[ i ] = app.map_dat_height[ mx ][ my ] & 15;
                    }
                }

                if ( app.gchr_char_type[ num ] == 4 )
                {
                    // Type 4 is blocked by hit values below atrWlk[23] or a base below
                    // atrWlk[23].
                    if ( ( ret < app.atrWlk[ 23 ] ) || ( i2 < app.atrWlk[ 23 ] ) )
                    {
                        ret |= 0x2000;
                        break;
                    }
                }
                // Above atrWlk[22] the tile is a shaped one: hedges up to n2, L shapes up to
                // atrWlk[15], blocks up to atrWlk[19]. Each test runs only while its
                // count is positive. A negative shape result clears every bit except 0x2000, which
                // makes the corner passable.
                if ( ret > app.atrWlk[ 22 ] )
                {
                    // The hedge upper bound is atrWlk[11], or if that is 0, the first nonzero of
                    // atrWlk[10] and atrWlk[9].
                    n2 = app.atrWlk[ 11 ];
                    if ( n2 == 0 )
                    {
                        for ( n3 = 10; ( n2 == 0 ) && ( n3 > 8 ); n3-- )
                        {
                            n2 = app.atrWlk[ n3 ];
                        }
                    }
                    if ( ret <= n2 && app.atrCnt_hedge_hit > 0 ) 
                    {
                        if ( hedge_hit_chk( app, ret, move_point_tbl[ vec ][ i ], px2, py2, px1, py1, mx, my ) < 0 )
                        {
                            ret &= 0x2000;
                        }
                    }
                    else
                    {
                        if ( ret <= app.atrWlk[ 15 ] && app.atrCnt_L_hit > 0 ) 
                        {
                            if ( L_hit_chk( app, ret, move_point_tbl[ vec ][ i ], px2, py2, px1, py1, mx, my ) < 0 )
                            {
                                ret &= 0x2000;
                            }
                        }
                        else
                        {
                            if ( ret <= app.atrWlk[ 19 ] )
                            {
                                if ( ( app.atrCnt_blk_hit > 0 ) && ( blk_hit_chk( app, ret, move_point_tbl[ vec ][ i ], x, y, size_x, size_y, mx, my ) < 0 ) )
                                {
                                    ret &= 0x2000;
                                }
                            }
                        }
                    }
                }

                // A blocked corner stops the loop. A type-0 mover blocked on its first corner in a
                // straight direction then checks the second corner. A character there sets
                // ply_hit_mst and makes the result exactly 0x2000; otherwise a zero from
                // gctrl_ex_worp_hit_chk adds 0x2000.
                if ( ret >= app.atrWlk[ 1 ] || ( ret & 0x2000 ) != 0 )
                {
                    if ( app.gchr_char_type[ num ] == 0 )
                    {
                        if ( ( ret & 0x2000 ) == 0 && i == 0 && vec <= 3)
                        {
                            px1 = x;
                            py1 = y;
                            switch ( move_point_tbl[ vec ][ 1 ] )
                            {
                            case 1:
                                px1 += size_x;
                                break;
                            case 2:
                                py1 += size_y;
                                break;
                            case 3:
                                px1 += size_x;
                                py1 += size_y;
                                break;
                            default:
                                break;
                            }
                            if ( chr_hit_chk( app, num, (short)px1, (short)py1, 0 ) > 0 )
                            {
                                app.ply_hit_mst = 1;
                                ret = 0x2000;
                            }
                            else
                            {
                                if ( gctrl_ex_worp_hit_chk( app, num, (short)px1, (short)py1 ) == 0 )
                                {
                                    ret |= 0x2000;
                                }
                            }
                        }
                    }
                    break;
                }
                // On a free tile, a character at the corner (mode 2) blocks with 0x2000, and the
                // lead touching a type-1 character sets ply_hit_mst. A zero warp check also
                // blocks.
                if ( ( n4 = chr_hit_chk( app, num, (short)px1, (short)py1, 2 ) ) >= 0 )
                {
                    if ( num == app.plyIdx && app.gchr_char_type[ n4 ] == 1 )
                    {
                        app.ply_hit_mst = 1;
                    }
                    ret |= 0x2000;
                    break;
                }
                if ( gctrl_ex_worp_hit_chk( app, num, (short)px1, (short)py1 ) == 0 )
                {
                    ret |= 0x2000;
                    break;
                }
            }
        }
        // Heights are checked and stored only when the result is free: below atrWlk[1] and without
        // 0x2000.
        if ( ret < app.atrWlk[ 1 ] && ( ret & 0x2000 ) == 0 )
        {
            for ( i = 1; i < n1; i++ )
            {
                // When two corners both read at least atrWlk[23] but hold different
                // heights, the result is 63 and no heights are stored.
                if ( ht[ 0 ] >= app.atrWlk[ 23 ] )
                {
                    if ( ht[ i ] >= app.atrWlk[ 23 ] )
                    {
                        if ( ht2[ 0 ] != ht2[ i ] )
                        {
                            return( 63 );
                        }
                    }
                }
            }
            // A nonzero mod makes the call a probe that leaves gchr_height untouched.
            if ( mod == 0 )
            {
                for ( i = 0; i < n1; i++ )
                {
                    app.gchr_height[ num ][ move_point_tbl[ vec ][ i ] ] = (sbyte)ht2[ i ];
                }
            }
        }
        // Bit 0x4000 never appears in the returned value.
        return ( ret & ~( 0x4000 ) );
    }
    /// <summary>
    /// Sets all four corner heights of num to the low 4 bits of the height of tile (x / 60, y /
    /// 60). Example: (130, 65) reads tile [2][1].
    /// </summary>
    private void gchr_hig_get( GameLib app, int num, short x, short y )  // private
    {
        int i;
        sbyte hig;

        hig = (sbyte)( app.map_dat_height[ x / 60 ][ y / 60 ] & 0xf );

        for ( i = 0; i < 4; i++ )
        {
            app.gchr_height[ num ][ i ] = hig;
        }
    }
    /// <summary>
    /// Wraps talk_chk_sub with -1, -1 for its last two arguments. On a positive result for player 0
    /// or 1, with mode other than 99, it copies the event position into that player's fall slots.
    /// </summary>
    private int talk_chk( GameLib app, int num, short x, short y, sbyte vec, int mode )  // private
    {
        int ret;

        ret = talk_chk_sub( app, num, x, y, vec, mode, -1, -1 );
        
        if ( mode != 99 && ret > 0 && num < 2 )
        {
            app.chr_eve_pos_fall_x[ num ] = app.chr_eve_pos_x;
            app.chr_eve_pos_fall_y[ num ] = app.chr_eve_pos_y;
        }

        return ret;
    }
}
