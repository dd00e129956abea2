/*
 * Turns a script message into drawn text and game actions. Plain letters collect into a pending
 * run that code_string_draw draws, and each %-code either changes how that run is drawn or changes
 * game state such as flags, variables, the party, sound, effects, jumps, warps and scripted
 * movement. The same string can be walked more than once, and put_cnt picks the kind of pass,
 * which keeps drawing apart from state changes. Arguments are read through str_num_get and
 * msg_cmd_get, which share app.str_num_idx as a read cursor and leave the character they stopped
 * on in app.str_end_cod; each code then sets i from that cursor. Codes that must act only once
 * keep an occurrence bit and counter, or a single flag, on app and stay blocked until those fields
 * are cleared. A %m movement script is built in the app.wk_move_* arrays and then copied into the
 * move_* tables.
 */
using UnityEngine;
using System.Text;
using Slb;
using UnityStandardAssets.ImageEffects;

    public partial class gameSystem
    {
        /// <summary>
        /// Walks menustr from start, drawing plain text and acting on the %-codes inside it.
        /// put_cnt picks the pass. 65534 is a silent pass: codes run and nothing is drawn. 65535
        /// draws every letter and also runs codes. A smaller value draws only that many letters and
        /// skips most codes. 1048575 is a silent pass that also sets draw_y. Returns 1 when an %E,
        /// %e or %T code was met, -1 when the scan reached the end of the string, and 0 when it
        /// stopped early on len or on the letter limit.
        /// </summary>
        private int _code_drawString(GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt, int addH=0, int strW=0)
        {
            // num10, num11 and num12 hold the text layout state unpacked from put_flg: num10 is
            // the centring switch, and num11 and num12 are the values %C and %B replace. %m reuses
            // all three as counters and leaves them at zero for any text that follows it.
            int i, j, k, jj, kk, suu, num, line_x, num2, num3, num4, num5, num6, num7, num8, num9, num10, num11, num12, num13;
            // Target of %j, %J, %R and %Z: map, label, x, y and facing. x, y and facing stay -1
            // when the code gives only a label.
            int jmp_map, jmp_lavel, jmp_x, jmp_y, jmp_muki;
            // Target of %t, in tiles. It starts at the player's tile on map 207 and is converted
            // to pixels when the warp is requested.
            int warp_x, warp_y, warp_map;
            // move_idx is the slot returned by move_chr_make_idx_get. fade_alpha and fade_time
            // hold the two numbers of the f token inside a %m script.
            int move_idx, fade_alpha, fade_time;

            // Letters that have been read but not yet drawn. Every draw empties it and moves x
            // right by its width.
            string moji;
            // One character read ahead of i, used as a string. Comparing it with "(" chooses
            // between a code's bracketed form and its fixed-digit form.
            string str_num;

            // Offset added to y in most draw calls. It starts at 0, and %@ sets it to 0 again.
            int draw_start_y = 0;

            // Passed to NumKeta and StrKeta as their last argument. It stays 0 for the whole call.
            int speedFlg;

            // Stays 0 unless %E, %e or %T runs. It is never reset during the call, so one such
            // code fixes the result at 1.
            int ret_code = 0;

            int draw_y;

            // Alias of menustr used for character-by-character reads. It is also what
            // scr_eve_move_para_set receives for the %m '*' tokens.
            string string_ex;

            // An addH of 0 means each line break moves down by one font height.
            if( addH == 0 )
            {
                addH = app.fontHeight;
            }

            // Shared builder for appending to moji. Setting Length to 0 after each use empties it,
            // so no text carries over from one append to the next.
            System.Text.StringBuilder strBld = new System.Text.StringBuilder();

            // Set by the width check on a plain letter and used up on the next pass of the loop.
            bool speedSkip = false;

            // Starts at 0 on every call, so an ordinary call never starts %E effects, %a offsets
            // or %mw waits.
            draw_y = 0;
            // 1048575 is a sentinel, not a letter count. It turns on draw_y, which %E, %a and %mw
            // check before acting, and from then on the call behaves like the silent pass 65534.
            if( put_cnt == 1048575 )
            {
                draw_y = 1;
                put_cnt = 65534;
            }

            // A len of 0 means no limit.
            if(len==0)	len = 0x7fffffff;
            // suu counts from start, not from the start of menustr, so put_cnt limits only the
            // letters this call reads.
            suu=0;
            // line_x keeps the left margin that every line break returns to, because x moves as
            // text is drawn.
            line_x = x;

            // put_flg packs four fields. Example: 0x9305 gives num12 = 1, num10 = 5 and num11 = 3,
            // and put_flg keeps only 0x8000.
            num12 = ( put_flg & 0x7000 ) >> 12;
            // num10 takes the whole low byte (0..255) but is only tested as zero or non-zero.
            // num11 gets four bits (0..15) and num12 gets three (0..7).
            num10 = put_flg & 0xff;
            num11 = ( put_flg & 0xf00 ) >> 8;
            // From here on put_flg is either 0 or 0x8000. While it is 0x8000 and the line is not
            // centred, pending text is drawn after every character instead of waiting for a break.
            put_flg = put_flg & 0x8000;

            // Nothing is pending when the scan begins.
            moji = string.Empty;
            string_ex = string.Empty;
            speedFlg = 0;

            // With bit 15 set and num10 non-zero, the whole string is centred on x by moving left
            // half its measured width. Example: a width of 300 moves x left by 150.
            if( put_flg > 0 && num10 != 0 )
            {
                x = x - ( get_str_width( menustr ) >> 1 );
            }

            // num7 bounds the main loop. It also ends a %m script at the end of the string and
            // decides whether the call returns -1.
            num7 = menustr.Length;
            string_ex = menustr;
            // i indexes menustr, and j counts loop passes. Every code branch leaves i on the last
            // character it used, so the loop's i++ lands on the first unread one. A whole code
            // counts as one pass against len, just like a letter.
            for (i = start, j = 0; i < num7  && j < len;i++,j++)
            {
                // ch is normally the character at i. The wrap step below can replace it with a
                // line break.
                char ch = string_ex[i];

                // This is a forced wrap. The previous letter pushed the line past strW, so this
                // pass steps i back and acts as a '\n'. The character that would have been read
                // now is read on the next pass, so nothing is lost.
                if (speedSkip)
                {
                    speedSkip = false;
                    i--;
                    ch = '\n';
                }

                // A line break, a '%' code, or any other character, which is taken as a plain
                // letter.
                switch(ch)
                {
                case '\n':
                    // Pending text is drawn only outside the silent pass, while the move to the
                    // next line happens in every pass.
                    if ( put_cnt != 65534 )
                    {
                        // An empty moji draws nothing, so back-to-back breaks only move y.
                        if (moji.Length > 0)
                        {
                            // Pending text is drawn at the current x and y with the current
                            // values, before y moves.
                            code_string_draw(app, moji, x, y, num11, num10, num12);
                        }
                    }

                    // Each break moves down by addH, so the silent pass and the draw pass keep the
                    // same line count.
                    y += addH;
                    // %G, %C, %Y, %w and %p may have moved x on the old line. The new line always
                    // starts back at the left margin saved when the call began.
                    x = line_x;
                    // In the silent pass the pending text is thrown away here without being drawn.
                    moji = string.Empty;
                    break;
                case '%':
                    // The pre-increment moves i onto the code letter, and ch now holds that letter
                    // instead of '%'.
                    ch = string_ex[++i];

                    // num is the single digit right after the code letter, or 0 when none follows.
                    // One-digit codes such as %C7, %B3 or %W1 use it.
                    if (string_ex.Length > i+1 && string_ex[i+1] >= '0' && string_ex[i+1] <= '9')
                    {
                        // Example: in "%C7" num is 7. In "%E(" the '(' is not a digit, so num is
                        // 0.
                        num = string_ex[i+1] - '0';
                    }
                    else
                    {
                        // A code letter at the very end of the string has nothing after it, so num
                        // falls back to 0 here.
                        num = 0;
                    }
                    // This always consumes one character after the code letter. For one-digit
                    // codes such as %C7 that is the digit. For bracketed codes it is the '('
                    // itself, which is why those codes start reading their numbers at i+1.
                    i++;
                    // A letter that matches no case does nothing, but the shared i++ above has
                    // still stepped over the character after it.
                    switch (ch)
                    {
                        // %@ places an input box at the end of the text already pending on this
                        // line. The silent pass only steps back over the consumed character.
                        case '@':/* 入力枠 */
                            if ( put_cnt != 65534 )
                            {
                                draw_start_y = 0;
                                // Input boxes are stored two to a row of uin_posi. An even uin_cnt
                                // fills slots 0 and 1, an odd one fills slots 2 and 3. Example:
                                // uin_cnt 5 writes row 2, slots 2 and 3.
                                num2 = app.uin_cnt & 0x1;
                                // The stored x is the pending text's width added to x, so the box
                                // sits right after that text. Both coordinates are cut to short.
                                app.uin_posi[app.uin_cnt/2][num2 * 2]   = (short)(get_str_width(moji) + x);
                                app.uin_posi[app.uin_cnt/2][num2 * 2+1] = (short)y;
                                // The first box of the row that matches sel_idx switches num12 to
                                // 2 for the text that follows.
                                if( app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt/2 )
                                {
                                    num12 = 2;
                                }
                                // uin_cnt counts boxes over the whole message, and only passes
                                // other than the silent one add to it.
                                app.uin_cnt++;
                                // In a letter-limited pass the reveal jumps to the end of the
                                // message and put_cnt becomes 1980, so up to 1980 letters are
                                // drawn in this call.
                                if( put_cnt < 65535 )
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    // Raising put_cnt here also raises the suu limit in the draw
                                    // step at the bottom of the loop, so more of the string can be
                                    // drawn in this same call.
                                    put_cnt = 1980;
                                }
                            }
                            // %@ takes no argument, so i steps back over the character the shared
                            // i++ consumed.
                            i--;
                            break;
                        case '~':
                            // %~ discards the three characters that follow it.
                            i += 2;
                            break;
                        case 'D':
                        case 'F':
                        case 'f':
                        case 'U':/* フラグ設定 */
                            // str_num_get reads from app.str_num_idx and moves that field on, so
                            // passing the same field again reads the next argument. i is then set
                            // just before where reading stopped.
                            app.str_num_idx = i+1;
                            // Because num9 starts at 0, %D stores 0 without reading a second
                            // number.
                            num9 = 0;
                            // %F(n,v) and %f(n,v) take a flag number and a value. %D(n) and %U(n)
                            // take only the number, giving the values 0 and 1.
                            switch( ch )
                            {
                                case 'F':
                                case 'f':
                                    // The flag number is read first, then the value. Both stop at
                                    // ',' or ')'.
                                    num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num9 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    break;
                                default:
                                    num = str_num_get(app, menustr, app.str_num_idx, ")");
                                    break;
                            }
                            i = app.str_num_idx -1;
                            // Codes that change state act only in passes with put_cnt of 65534 or
                            // more, and each occurrence acts once. The bit at mes_flg_cnt in
                            // mes_flg_bit marks it done, and the counter moves on only when an
                            // occurrence actually runs.
                            if( put_cnt >= 65534 && ( app.mes_flg_bit & 1 << app.mes_flg_cnt ) == 0 )
                            {
                                if( ch == 'U' )
                                {
                                    num9 = 1;
                                }
                                else if( ch == 'f' )
                                {
                                    // %f adds to the flag's current value. Example: %f(12,3) on a
                                    // flag holding 2 stores 5.
                                    num9 += app.scr_flg[num];
                                }
                                // scr_flg_set receives the final value: 1 for %U, the sum for %f,
                                // the written value for %F and 0 for %D.
                                scr_flg_set(app, num, num9);
                                app.chrMakChk = true;
                                // A shift of an int uses only the low five bits of its count.
                                // Occurrence 32 therefore tests and sets the same bit as
                                // occurrence 0.
                                app.mes_flg_bit |= 1 << app.mes_flg_cnt;
                                app.mes_flg_cnt++;
                            }
                            break;
                        case 'H':
                        // %H(n,v) stores v. %A(n,v) adds v to the current value and passes the sum
                        // through hensu_min_max_chk for variable n before storing it.
                        case 'A':/* 変数設定 */
                            // %H and %A share one reader: the variable number comes first and the
                            // value second.
                            app.str_num_idx = i+1;
                            num = str_num_get(app, menustr, app.str_num_idx, ",)");
                            num9 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            i = app.str_num_idx -1;
                            // This is the same once-per-occurrence rule as the flag codes, tracked
                            // separately in mes_hen_bit and mes_hen_cnt.
                            if( put_cnt >= 65534 && ( app.mes_hen_bit & 1 << app.mes_hen_cnt ) == 0 )
                            {
                                if( ch == 'A' )
                                {
                                    num9 += app.scr_hensu[num];
                                    // hensu_min_max_chk receives the variable number and the raw
                                    // sum. Its result is the value stored, and %H skips this
                                    // check.
                                    num9 = hensu_min_max_chk(num,num9);
                                }
                                // scr_hensu_set stores the value, and chrMakChk is raised whenever
                                // a variable code runs.
                                scr_hensu_set(app, num, num9);
                                app.chrMakChk = true;
                                app.mes_hen_bit |= 1 << app.mes_hen_cnt;
                                app.mes_hen_cnt++;
                            }
                            break;
                        // With no digit after it, %W reads slot 0 of code_put_work.
                        case 'W':/* 入手数 */
                            // %Wn inserts the number held in code_put_work[n] into the text.
                            strBld.Append(moji); strBld.Append(NumKeta(app, app.code_put_work[num],speedFlg)); moji = strBld.ToString(); strBld.Length = 0;
                            break;
                        case 'w':/* 文字列変数 */
                            // num2 becomes 1 when x must stay where it is.
                            num2 = 0;
                            // %w2 and %w3 read slots 0 and 1 like %w0 and %w1 but keep x where it
                            // is. %w0 and %w1 move x left by half the text gathered so far; 120 px
                            // of text moves it 60.
                            if( num >= 2 )
                            {
                                // Example: %w3 reads slot 1 and keeps x. %w1 reads slot 1 and
                                // moves x.
                                num -= 2;
                                num2 = 1;
                            }

                            // The text from StrKeta joins the pending run, so it is drawn with the
                            // next flush rather than here.
                            strBld.Append(moji); strBld.Append(StrKeta(app, app.code_put_work_str[num],speedFlg)); moji = strBld.ToString(); strBld.Length = 0;
                            if( num2 == 0 )
                            {
                                // The shift uses the width of everything pending, text before the
                                // code included.
                                x = x - ( get_str_width( moji ) >> 1 );
                            }
                            //wepのアイコン描画
                            if (app.scr_hensu[479] != 0)
                            {
                                if (put_cnt != 65534)
                                {
                                    // While scr_hensu[479] is non-zero, a %w outside the silent
                                    // pass also switches num11 to item_col_idx for the text that
                                    // follows.
                                    num11 = app.item_col_idx;
                                    // Bits 8–15 of entry tbox_wep_idx − 1 in the block at 1860
                                    // name the weapon whose slot icons are drawn. Each extra slot
                                    // moves the start 84 px left, so 3 slots start at x 241.
                                    if (app.tbox_wep_idx > 0)
                                    {
                                        num3 = get_wep_slot_num(app, (short)((app.scr_hensu[1860 + app.tbox_wep_idx - 1] >> 8) & 0xff));
                                        if (num3 > 0)
                                        {
                                            wep_option_draw(app, 409 - ((num3 - 1) * 84), 336, (short)((app.scr_hensu[1860 + app.tbox_wep_idx - 1] >> 8) & 0xff), 3, 100);
                                        }
                                    }
                                }
                            }
                            break;
                        case 'C':/* 文字列指定 */
                            // Text pending before the code is drawn first with the old values, so
                            // the new value affects only what follows.
                            if ( put_cnt != 65534 && put_flg == 0 && moji.Length > 0 )
                            {
                                // A centred line is placed around column 480 from cur_msg_len,
                                // then centring is turned off for the rest of the line. Example:
                                // cur_msg_len 300 gives x = 330.
                                if( num10 != 0 )
                                {
                                    // 31 and 26 are the widths the %C7 icon step below adds to x.
                                    // When item_col_idx2 is -1 no icon is drawn, so that width is
                                    // taken off before centring.
                                    if( num == 7 && app.item_col_idx2 == -1 )
                                    {
                                        if( app.scr_hensu[479] == 0 )
                                        {
                                            app.cur_msg_len -= 31;
                                        }
                                        else
                                        {
                                            app.cur_msg_len -= 26;
                                        }
                                    }
                                    x = 480 - app.cur_msg_len / 2;
                                    if( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 )/* 文字がしゃべってる時はウィンドウ上位置にする */
                                    {
                                        x = 480 - app.cur_msg_len / 2;
                                    }
                                    // cur_msg_len is set back to 0 once it has been used.
                                    app.cur_msg_len = 0;
                                    num10 = 0;
                                }
                                // When centring was on, num10 was cleared just above, so this draw
                                // and the rest of the line are made without it.
                                code_string_draw(app, moji, x, y + draw_start_y, num11, num10, num12);
                                // x moves past the drawn text, so the %C7 icon and any later text
                                // follow it.
                                x += get_str_width( moji );
                                moji = string.Empty;
                            }
                            else
                            {
                                // Nothing is drawn in this branch, but centring is still resolved
                                // so the icon and the later text start at the right x.
                                if( num10 != 0 )
                                {
                                    if( num == 7 && app.item_col_idx2 == -1 )
                                    {
                                        if( app.scr_hensu[479] == 0 )
                                        {
                                            app.cur_msg_len -= 31;
                                        }
                                        else
                                        {
                                            app.cur_msg_len -= 26;
                                        }
                                    }
                                    num10 = 0;
                                    x = 480 - app.cur_msg_len / 2;
                                    if( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 )/* 文字がしゃべってる時はウィンドウ上位置にする */
                                    {
                                        // With the speech-window layout and buttons present, the
                                        // line is placed inside button uin_cnt/2 of layout
                                        // uin_cnt_max − 2 in sel_btn_pos_tbl. Column 0 is the
                                        // start, column 2 the step and column 1 the width.
                                        // Example: start 100, step 200, width 160, uin_cnt 2 and
                                        // cur_msg_len 60 give 100 + 200 + 80 − 30 − 30 = 320.
                                        num2 = app.uin_cnt_max - 2;
                                        if( num2 >= 0 )
                                        {
                                            x = sel_btn_pos_tbl[num2,0] + ( app.uin_cnt/2 * sel_btn_pos_tbl[num2,2] ) + ( sel_btn_pos_tbl[num2,1]/2 ) - ( app.cur_msg_len/2 ) - ( app.cur_msg_len/2 );
                                        }
                                    }
                                    app.cur_msg_len = 0;
                                }
                            }
                            // %C7 draws the item icon chosen by %i or %I, with size arguments
                            // 60,60 and 8 px higher, then uses item_col_idx as the value. Any
                            // other digit becomes num11 directly.
                            if( num == 7 ) /* 所持数 */
                            {
                                if(  put_cnt != 65534 && app.item_col_idx2 != -1 )
                                {
                                    if( app.scr_hensu[479] == 0 )
                                    {
                                        // The icon is drawn at x plus the %L offset cur_ofs_x and
                                        // 8 px above the line. x itself then advances by the fixed
                                        // icon width, without that offset.
                                        draw_ptn_sub(app, app.item_col_idx2, x + app.cur_ofs_x, y + draw_start_y-8, 60, 60, 0);
                                        x += 31;
                                    }
                                    else
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x + app.cur_ofs_x, y + draw_start_y-8, 60, 60, 0);
                                        x += 26;
                                    }
                                }
                                // num11 takes the colour chosen by the last %i or %I, which
                                // includes the 10 + cat fallback.
                                num11 = app.item_col_idx;
                            }
                            else
                            {
                                // Example: %C3 draws the following text with 3.
                                num11 = num;
                            }
                            // After a colour code the text flushes letter by letter, so each piece
                            // is drawn with the value that was in force when it was read.
                            put_flg = 0x8000;
                            break;
                        // %Y flushes pending text and resolves centring in the same way as %C.
                        // Unlike %C, it never takes an icon width off cur_msg_len.
                        case 'Y':/* ボタンアイコン指定 */
                            if( put_cnt != 65534 && put_flg == 0 && moji.Length > 0 )
                            {
                                if( num10 != 0 )
                                {
                                    // Centring from cur_msg_len, then clearing it, works as in the
                                    // %C branch.
                                    x = 480 - app.cur_msg_len / 2;
                                    if( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 )/* 文字がしゃべってる時はウィンドウ上位置にする */
                                    {
                                        x = 480 - app.cur_msg_len / 2;
                                    }
                                    app.cur_msg_len = 0;
                                    num10 = 0;
                                }
                                code_string_draw(app, moji, x, y + draw_start_y, num11, num10, num12);
                                x += get_str_width( moji );
                                moji = string.Empty;
                            }
                            else
                            {
                                if( num10 != 0 )
                                {
                                    num10 = 0;
                                    x = 480 - app.cur_msg_len / 2;
                                    if( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 )/* 文字がしゃべってる時はウィンドウ上位置にする */
                                    {
                                        num2 = app.uin_cnt_max - 2;
                                        if( num2 >= 0 )
                                        {
                                            x = sel_btn_pos_tbl[num2,0] + ( app.uin_cnt/2 * sel_btn_pos_tbl[num2,2] ) + ( sel_btn_pos_tbl[num2,1]/2 ) - ( app.cur_msg_len/2 ) - ( app.cur_msg_len/2 );
                                        }
                                    }
                                    app.cur_msg_len = 0;
                                }
                            }
                            // %Y0 and %Y1 each draw a button icon and advance x by 31. Other
                            // digits draw nothing but still end centring.
                            if( num == 0 )
                            {
                                if( put_cnt != 65534 )
                                {
                                    draw_ptn_sub(app, 332, x, y + draw_start_y, 100, 100, 0);
                                    x += 31;
                                }
                            }
                            else if( num == 1 )
                            {
                                if( put_cnt != 65534 )
                                {
                                    draw_ptn_sub(app, 293, x, y + draw_start_y, 100, 100, 0);
                                    x += 31;
                                }
                            }
                            // As after %C, text after a %Y is then flushed piece by piece.
                            put_flg = 0x8000;
                            break;
                        case 'G':/* 中央揃え */
                            // %G centres the rest of the line on column 480. The text is held
                            // until the line ends and is then drawn with num10 set.
                            x = 480;
                            // Both outcomes of this test leave x at 480.
                            if( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 )/* 文字がしゃべってる時はウィンドウ上位置にする */
                            {
                                x = 480;
                            }
                            // With put_flg cleared and num10 set, the check at the bottom of the
                            // loop keeps the text in moji until the line ends.
                            put_flg = 0;
                            num10 = 1;
                            // In a letter-limited pass, %G and %G0 jump the reveal counter to its
                            // maximum. %G1 to %G9 leave the reveal running.
                            if( put_cnt < 65534 && num == 0 )
                            {
                                // The reveal counter goes straight to scr_msg_cnt_max, so the
                                // caller's next letter-limited pass can show the whole message.
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            }
                            break;
                        case 'B':/* 色設定 */
                            // Pending text is drawn with the old num12 before the new value takes
                            // effect.
                            if( put_cnt != 65534 && put_flg == 0 && moji.Length > 0 )
                            {
                                code_string_draw(app, moji, x, y + draw_start_y, num11, num10, num12);
                                x += get_str_width( moji );
                                moji = string.Empty;
                            }
                            // num12 takes the digit 0–9 here, wider than the three bits (0..7)
                            // put_flg can give it. A bare %B sets 0.
                            num12 = num;
                            put_flg = 0x8000;
                            break;
                        case 'K':/* メダル */
                            // %K acts only in the bracketed form %K(n), and only in passes with
                            // put_cnt of 65534 or more.
                            str_num = menustr.Substring(i,1);
                            // Without '(' after %K nothing is read. Only the character after K,
                            // already consumed, is skipped.
                            if ( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");

                                i = app.str_num_idx -1;
                                // This guard blocks the gain, the bonus, the clamps and the loss
                                // record alike.
                                if( put_cnt >= 65534 && app.mes_medal_flg == 0 )
                                {
                                    // A gain is multiplied by one plus the number of item 352
                                    // held, and the total at 416 is kept within 0..99999. Example:
                                    // +5 with two of the item held adds 15.
                                    sint_add(app, app.scr_hensu, 416, num);
                                    // The bonus is added on top of the base gain. It applies only
                                    // to gains, and only when at least one of item 352 is held.
                                    if( num > 0 && get_have_item_num(app, 352, 1) > 0 )
                                    {
                                        sint_add(app, app.scr_hensu, 416, num * get_have_item_num(app, 352, 1) );
                                    }
                                    // A total of exactly 99999 is rewritten with the same value.
                                    // Only totals above it are cut down.
                                    if( sint_get(app, app.scr_hensu, 416) >= 99999 )
                                    {
                                        sint_set(app, app.scr_hensu, 416, 99999);
                                    }
                                    else if( sint_get(app, app.scr_hensu, 416) < 0 )
                                    {
                                        sint_set(app, app.scr_hensu, 416, 0);
                                    }
                                    // A loss also adds its size to the total at 1168, which is
                                    // capped at 99999999. Example: %K(-30) adds 30 there.
                                    if( num < 0 )
                                    {
                                        // num * -1 turns the loss into a positive amount before it
                                        // is added.
                                        sint_add(app, app.scr_hensu, 1168, num * -1);
                                        if( sint_get(app, app.scr_hensu, 1168) > 99999999 )
                                        {
                                            sint_set(app, app.scr_hensu, 1168, 99999999);
                                        }
                                    }
                                    // Once one %K has run, mes_medal_flg blocks any further %K
                                    // until something clears it.
                                    app.mes_medal_flg = 1;
                                }
                            }
                            break;
                        case 'h':/* 立ち絵 */
                            // %hSNN takes one digit S and a two-digit picture number NN. S 0–2 is
                            // a slot, 3 clears all three slots, and 4–6 are slots 0–2 with
                            // tere_type 1.
                            if( put_cnt >= 65534 )
                            {
                                // S is the character just after h, and NN the two after that.
                                // %h305 gives num 3 and num2 5.
                                num = int_Parse(menustr.Substring(i,1));
                                num2 = int_Parse(menustr.Substring(i+1,2));
                                // %h3 acts only once until bup_all_clr_flg is cleared.
                                if( num != 3 || app.bup_all_clr_flg == 0 )
                                {
                                    if( num == 3 )
                                    {
                                        for( kk = 0 ; kk < 3 ; kk++ )
                                        {
                                            app.face_type[kk] = 0;
                                            app.mouth_type[kk] = 0;
                                            app.tere_type[kk] = 0;
                                        }
                                        app.bup_all_clr_flg = 1;
                                    }
                                    else
                                    {
                                        kk = num;
                                        if( kk > 3 )
                                        {
                                            // Slots 4, 5 and 6 map to 0, 1 and 2 for the reset.
                                            kk = ( kk - 4 ) % 3;
                                        }
                                        app.face_type[kk] = 0;
                                        app.mouth_type[kk] = 0;
                                        app.tere_type[kk] = 0;
                                    }
                                    if( num > 3 )
                                    {
                                        num -= 4;
                                        // num is reduced too, so the bupOldNum check and bup_set
                                        // below use the slot number 0–2 rather than the code
                                        // digit.
                                        app.tere_type[num] = 1;
                                    }
                                    // bup_set runs only for %h3 or a changed picture number. The
                                    // same number just flags bits 0 and 9 of cptDrw, and for
                                    // numbers 1–29 it makes that slot the active one.
                                    if( num == 3 || app.bupOldNum[num] != num2 )
                                    {
                                        // For %h3, num stays 3, and bup_set receives 3 as its
                                        // second argument.
                                        bup_set(app, num2,num);
                                    }
                                    else
                                    {
                                        app.cptDrw |= 1 | 1 << 9;
                                        if( app.bupOldNum[num] != 0 && app.bupOldNum[num] < 30 )
                                        {
                                            app.bup_active_pos = (short)num;
                                        }
                                    }
                                }
                            }
                            // Three fixed characters follow %h and are skipped even in passes that
                            // ignore the code.
                            i += 2;
                            break;
                        case 'l':/* 立ち絵 */
                            // %lSNNFFMM adds a two-digit face FF and mouth MM to the %h layout. S
                            // 7–9 are slots 0–2 with tere_type 2, where the tens digit becomes the
                            // sub type and the units digit the main type. Example: face 47 gives
                            // sub 4 and main 7.
                            if( put_cnt >= 65534 )
                            {
                                // The slot digit and picture number are read as in %h. Face and
                                // mouth come from the four digits after them.
                                num = int_Parse(menustr.Substring(i,1));
                                num2 = int_Parse(menustr.Substring(i+1,2));
                                if( num != 3 || app.bup_all_clr_flg == 0 )
                                {
                                    if( num == 3 )
                                    {
                                        for( kk = 0 ; kk < 3 ; kk++ )
                                        {
                                            app.face_type[kk] = 0;
                                            app.mouth_type[kk] = 0;
                                            app.tere_type[kk] = 0;
                                            app.face_sub_type[kk] = 0;
                                            app.mouth_sub_type[kk] = 0;
                                        }
                                        app.bup_all_clr_flg = 1;
                                    }
                                    else
                                    {
                                        kk = num;
                                        if( kk > 3 )
                                        {
                                            // Slots 4–6 and 7–9 both map to 0–2: 7 gives (7 − 4) %
                                            // 3 = 0, and 9 gives 2.
                                            kk -= 4;
                                            kk = kk % 3;
                                        }
                                        app.face_type[kk] = 0;
                                        app.mouth_type[kk] = 0;
                                        app.tere_type[kk] = 0;
                                        app.face_sub_type[kk] = 0;
                                        app.mouth_sub_type[kk] = 0;
                                        // FF is read at i+3 and MM at i+5. Example: %l4051203
                                        // reads slot digit 4, picture 05, face 12 and mouth 03.
                                        app.face_type[kk] = (sbyte)int.Parse(menustr.Substring(i+3,2));
                                        app.mouth_type[kk] = (sbyte)int.Parse(menustr.Substring(i+5,2));
                                    }
                                    if( num > 3 )
                                    {
                                        // The split into tens and units happens only for 7–9.
                                        // Slots 4–6 keep face and mouth as two-digit numbers.
                                        if( num >= 7 )
                                        {
                                            num -= 7;
                                            app.tere_type[num] = 2;
                                            app.face_sub_type[num] = (sbyte)(app.face_type[num]/10);
                                            app.mouth_sub_type[num] = (sbyte)(app.mouth_type[num]/10);
                                            app.face_type[num] = (sbyte)(app.face_type[num]%10);
                                            app.mouth_type[num] = (sbyte)(app.mouth_type[num] % 10);
                                        }
                                        else
                                        {
                                            num -= 4;
                                            app.tere_type[num] = 1;
                                        }
                                    }
                                    if( num == 3 || app.bupOldNum[num] != num2 )
                                    {
                                        bup_set(app, num2,num);
                                    }
                                    else
                                    {
                                        app.cptDrw |= 1 | 1 << 9;
                                        if( app.bupOldNum[num] != 0 && app.bupOldNum[num] < 30 )
                                        {
                                            app.bup_active_pos = (short)num;
                                        }
                                    }
                                }
                            }
                            // Seven fixed characters follow %l.
                            i += 6;
                            break;
                        case 'E':
                            // Any %E makes the call return 1, even when it does nothing.
                            ret_code = 1;
                            // str_num is the character after E, and '(' picks the bracketed form.
                            str_num = menustr.Substring(i,1);
                            // A new effect starts only in the draw_y pass while no effect is
                            // drawing. Otherwise the running effect is advanced and the arguments
                            // are only skipped.
                            if( draw_y != 0 && app.efe_draw_flg == 0 )
                            {
                                // %E comes in two forms: %E(a,b,c,d,e) with free-length numbers,
                                // or %E followed by nine digits split 1, 2, 2, 2, 2.
                                if( str_num == "(" )
                                {
                                    app.str_num_idx = i+1;
                                    // The numbers reach efe_set in the order written: the first
                                    // one read, held in num2, is passed first.
                                    num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    num5 = str_num_get(app, menustr, app.str_num_idx, ",)");

                                    i = app.str_num_idx -1;
                                    if( put_cnt >= 65534 )
                                    {
                                        efe_set(app, num2,num,num3,num4,num5);
                                    }
                                }
                                else
                                {
                                    if( put_cnt >= 65534 )
                                    {
                                        // Example: %E102030405 calls efe_set with 1, 2, 3, 4 and
                                        // 5.
                                        num = int.Parse(menustr.Substring(i,1));
                                        efe_set(app, num, int.Parse(menustr.Substring(i+1,2)), int.Parse(menustr.Substring(i+3,2)), int.Parse(menustr.Substring(i+5,2)), int.Parse(menustr.Substring(i+7,2)));
                                    }
                                    // i + 8 leaves i on the last of the nine digits, so the loop's
                                    // i++ moves past them.
                                    i = i+8;
                                }
                                if( put_cnt >= 65534 )
                                {
                                    // Once an effect has started, efe_draw_next_bg 99 becomes 0
                                    // and 9 becomes the value of scr_hensu[1251].
                                    if( app.efe_draw_next_bg == 99 )
                                    {
                                        app.efe_draw_next_bg = 0;
                                    }
                                    else if( app.efe_draw_next_bg == 9 )
                                    {
                                        app.efe_draw_next_bg = app.scr_hensu[1251];
                                    }
                                }
                            }
                            else
                            {
                                // The step with disp_efe_ctrl happens only in passes with put_cnt
                                // of 65534 or more, and only while bit 0x80 of efe_draw_flg is
                                // clear.
                                if( put_cnt >= 65534 && (app.efe_draw_flg & 0x80) == 0 )
                                {
                                    disp_efe_ctrl(app);
                                    // If disp_efe_ctrl has just set bit 0x80 and a key wait is
                                    // pending, that wait becomes 2.
                                    if( ( app.efe_draw_flg & 0x80 ) != 0 && app.efe_draw_key_wait != 0 )
                                    {
                                        app.efe_draw_key_wait = 2;
                                    }
                                }
                                if( str_num == "(" )
                                {
                                    app.str_num_idx = i+1;
                                    // In the bracketed form, every argument up to ')' is skipped
                                    // in one read.
                                    str_num_get(app, menustr, app.str_num_idx, ")");
                                    i = app.str_num_idx -1;
                                }
                                else
                                {
                                    // The nine-digit form is skipped with the same i + 8 as above.
                                    i = i+8;
                                }
                            }
                            break;
                        case 'M':
                            if( put_cnt >= 65534 )
                            {
                                // %MCNN takes a one-digit channel and a two-digit sound number. 97
                                // stores the last played sound in scr_snd_memo instead of playing
                                // anything, and 96 plays the stored number.
                                num = int.Parse(menustr.Substring(i,1));
                                // Example: %M105 gives channel 1 and sound 5.
                                num2 = int.Parse(menustr.Substring(i+1,2));
                                if( num2 == 97 )
                                {
                                    // scr_snd_memo belongs to this class rather than to app.
                                    scr_snd_memo = Slb.SndDrv.last_snd_no;
                                }
                                else
                                {
                                    if( num2 == 96 )
                                    {
                                        // A 96 with no earlier 97 plays whatever scr_snd_memo
                                        // already holds.
                                        num2 = scr_snd_memo;
                                    }
                                    // Channel 0 is guarded by scr_bgm_req_flg and every other
                                    // channel by scr_snd_req_flg. Only the first request of each
                                    // kind is sent until its flag is cleared.
                                    if( num == 0 )
                                    {
                                        if( app.scr_bgm_req_flg == 0 )
                                        {
                                            scr_snd_req(app, num,num2);
                                            app.scr_bgm_req_flg = 1;
                                        }
                                    }
                                    else
                                    {
                                        if( app.scr_snd_req_flg == 0 )
                                        {
                                            scr_snd_req(app, num,num2);
                                            app.scr_snd_req_flg = 1;
                                        }
                                    }
                                }
                            }
                            // Three fixed characters follow %M.
                            i += 2;
                            break;
                        case'N':/* 名前 */
                            if( put_cnt >= 65534 )
                            {
                                // %N takes a three-digit code and acts only when the code changes.
                                // 999 means no active picture and leaves name_win_idx as it was. A
                                // code below 11 is itself the active picture; any other code gives
                                // 30.
                                num = int.Parse(menustr.Substring(i,3));
                                if( app.name_win_cod != num )
                                {
                                    // The new code is stored even when it is 999. Only a different
                                    // code runs this block again.
                                    app.name_win_cod = (short)num;
                                    if( app.name_win_cod != 999 )
                                    {
                                        app.name_win_idx = app.name_win_cod;
                                        if( app.name_win_cod < 11 )
                                        {
                                            app.bup_active_num = app.name_win_cod;
                                        }
                                        else
                                        {
                                            app.bup_active_num = 30;
                                        }
                                    }
                                    else
                                    {
                                        app.bup_active_num = -1;
                                    }
                                }
                            }
                            // Together with the shared i++, this steps over the three digits of
                            // %N.
                            i += 2;
                            break;
                        case 'i':/* ITEM 判定付き */
                            str_num = menustr.Substring(i,1);
                            // %i(cat,idx[,count]) checks item item_base_tbl[cat] + idx. The count
                            // defaults to 1 when ')' follows idx, judged by the terminator
                            // str_num_get stopped on.
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                // With no third number the check uses a count of 1.
                                num2 = 1;
                                if( app.str_end_cod != ')' )
                                {
                                    num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                // i lands on the last character read, so the loop continues after
                                // the closing bracket.
                                i = app.str_num_idx -1;
                                if( put_cnt >= 65534 && ( app.item_set_flg & 1 << app.item_set_cnt ) == 0 )
                                {
                                    // The item's icon and colour are kept for %C7. A colour of -1
                                    // from the table falls back to 10 + cat.
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[num3] + num);
                                    app.item_col_idx = getColIdxItemTbxPicChangeTbl(app, item_base_tbl[num3] + num, 1);
                                    // Example: category 2 with no table colour falls back to
                                    // colour 12.
                                    if( app.item_col_idx == -1 )
                                    {
                                        app.item_col_idx = 10 + num3;
                                    }
                                    app.item_chk_cnt = num2;
                                    app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[num3] + num,1);
                                    app.item_set_flg |= 1 << app.item_set_cnt;
                                    app.item_set_cnt++;
                                }
                            }
                            else
                            {
                                // Without brackets, %i takes a two-digit raw item number and sets
                                // no icon or colour.
                                if( put_cnt >= 65534 && ( app.item_set_flg & 1 << app.item_set_cnt ) == 0 )
                                {
                                    // Example: %i07 checks item 7 itself. The i++ below, with the
                                    // shared one, steps over both digits.
                                    num = int.Parse(menustr.Substring(i,2));
                                    app.scr_flg[1] = (sbyte)item_chk(app, num,1);
                                    app.item_set_flg |= 1 << app.item_set_cnt;
                                    app.item_set_cnt++;
                                }
                                i++;
                            }
                            break;
                        case 'I':/* ITEM 判定付き */
                            str_num = menustr.Substring(i,1);
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num2 = 1;
                                if( app.str_end_cod != ')' )
                                {
                                    num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                i = app.str_num_idx -1;
                                if( put_cnt >= 65534 && ( app.item_clr_flg & 1 << app.item_clr_cnt ) == 0 )
                                {
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[num3] + num);
                                    app.item_col_idx = getColIdxItemTbxPicChangeTbl(app, item_base_tbl[num3] + num, 1);
                                    if( app.item_col_idx == -1 )
                                    {
                                        app.item_col_idx = 10 + num3;
                                    }
                                    app.item_chk_cnt = num2;
                                    app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[num3] + num,0);
                                    app.item_clr_flg |= 1 << app.item_clr_cnt;
                                    app.item_clr_cnt++;
                                }
                            }
                            else
                            {
                                // In the bare form, the put_cnt guard comes first and the
                                // occurrence bit second. The result is the same as in the
                                // bracketed form.
                                if( put_cnt >= 65534 )
                                {
                                    num = int.Parse(menustr.Substring(i,2));
                                    if( ( app.item_clr_flg & 1 << app.item_clr_cnt ) == 0 )
                                    {
                                        app.scr_flg[1] = (sbyte)item_chk(app, num,0);
                                        app.item_clr_flg |= 1 << app.item_clr_cnt;
                                        app.item_clr_cnt++;
                                    }
                                }
                                i++;
                            }
                            break;
                        case 'j':/* 条件ジャンプ */
                            // %j(...) reads conditions until ':' and then one or more targets. Any
                            // condition that fails sets num to 1. Target 0 is therefore chosen
                            // when every condition holds, and target 1 when any of them fails.
                            app.str_num_idx = i+1;
                            // str_end_cod is cleared so the reading loop below runs at least once.
                            // The readers set it again as each argument ends.
                            app.str_end_cod = '\0';
                            // num records whether the current alternative failed. num2 switches
                            // reading from conditions to targets. k and kk are scratch values for
                            // the item tests.
                            k = kk = num = num2 = 0;
                            // Only one condition can be pending at a time: msg_if_jyoken must be
                            // -1 before %j runs, and it then receives the index of the chosen
                            // target.
                            if( put_cnt >= 65534 && app.msg_if_jyoken == -1 )
                            {
                                // Targets are collected from index 0 up for this %j, so any
                                // earlier list is dropped.
                                app.msg_if_jmp_cnt = 0;
                                while( app.str_end_cod != ')' )
                                {
                                    if( num2 == 0 )
                                    {
                                        // One condition is read up to '&', ':', ',' or ')'. Its
                                        // name is then taken from msg_cmd_str, its numbers from
                                        // msg_num and their count from msg_num_cnt. Conditions
                                        // joined by '&' all feed the same num, so every one must
                                        // hold.
                                        msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                        // A condition token that carries no numbers is skipped. A
                                        // name that matches no test leaves num unchanged, so it
                                        // counts as holding.
                                        if( app.msg_num_cnt > 0 )
                                        {
                                            // Each test sets num when its relation does not hold.
                                            // FON needs bit 0 of the flag set and FOF needs it
                                            // clear. FEQ needs the flag equal to the value, FDE at
                                            // least the value, and FSE at most the value.
                                            if( app.msg_cmd_str == "FON" )
                                            {
                                                if( ( app.scr_flg[app.msg_num[0]] & 0x01 ) == 0 )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "FOF" )
                                            {
                                                if( ( app.scr_flg[app.msg_num[0]] & 0x01 ) != 0 )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "FEQ" )
                                            {
                                                if( app.scr_flg[app.msg_num[0]] != app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "FDE" )
                                            {
                                                if( app.scr_flg[app.msg_num[0]] < app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "FSE" )
                                            {
                                                if( app.scr_flg[app.msg_num[0]] > app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "HEQ" )
                                            {
                                                // The H tests compare the variable after
                                                // hen_calc_chk has run on it. HNE needs the variable
                                                // to differ from the value.
                                                hen_calc_chk(app, app.msg_num[0]);
                                                // hensu_chk_data_get receives the variable number
                                                // and the compare value, and its result is compared
                                                // with that same value.
                                                if( hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "HNE" )
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if( hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "HDE" )
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if( hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "HSE" )
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if( hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "HBIT" ) /* 指定ビットが立っていた場合ブランチ */
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                // HBIT holds when sint_bit_get, given msg_num[2] +
                                                // 1, returns non-zero.
                                                if( sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2]+1) == 0 )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "IEQ2" )
                                            {
                                                // IEQ2, IDE2 and ISE2 compare the held count of item
                                                // item_base_tbl[cat] + idx.
                                                k = app.msg_num[0] ;
                                                // Example: category 1 with index 4 counts item
                                                // item_base_tbl[1] + 4.
                                                kk =item_base_tbl[k] + app.msg_num[1];
                                                if( get_have_item_num(app, (short)kk, 0) != app.msg_num[2] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "IDE2" )
                                            {
                                                k = app.msg_num[0] ;
                                                kk =item_base_tbl[k] + app.msg_num[1];
                                                if( get_have_item_num(app, (short)kk, 0) < app.msg_num[2] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "ISE2" )
                                            {
                                                k = app.msg_num[0] ;
                                                kk =item_base_tbl[k] + app.msg_num[1];
                                                if( get_have_item_num(app, (short)kk, 0) > app.msg_num[2] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "IEQ" )
                                            {
                                                // IEQ, IDE and ISE read the low byte of a flag.
                                                // Items below 305 sit at flag 720 + id and the rest
                                                // at 600 + id − 305. Example: id 10 reads flag 730
                                                // and id 310 reads flag 605.
                                                k = app.msg_num[0] ;
                                                if(item_base_tbl[k]+app.msg_num[1] < 305)
                                                {
                                                    kk = 720 + item_base_tbl[k]+app.msg_num[1];
                                                }
                                                else
                                                {
                                                    kk = 600 + item_base_tbl[k]+app.msg_num[1] - 305;
                                                }
                                                // Only the low eight bits of the flag are compared,
                                                // so a negative sbyte flag reads as 128..255 here.
                                                // For example, -1 reads as 255.
                                                if( ( app.scr_flg[kk] & 0xff) != app.msg_num[2] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "IDE" )
                                            {
                                                k = app.msg_num[0] ;
                                                if(item_base_tbl[k]+app.msg_num[1] < 305)
                                                {
                                                    kk = 720 + item_base_tbl[k]+app.msg_num[1];
                                                }
                                                else
                                                {
                                                    kk = 600 + item_base_tbl[k]+app.msg_num[1] - 305;
                                                }
                                                if( ( app.scr_flg[kk] & 0xff) < app.msg_num[2] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "ISE" )
                                            {
                                                k = app.msg_num[0] ;
                                                if(item_base_tbl[k]+app.msg_num[1] < 305)
                                                {
                                                    kk = 720 + item_base_tbl[k]+app.msg_num[1];
                                                }
                                                else
                                                {
                                                    kk = 600 + item_base_tbl[k]+app.msg_num[1] - 305;
                                                }
                                                if( ( app.scr_flg[kk] & 0xff) > app.msg_num[2] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "GEQ" )
                                            {
                                                // The G tests compare the value at 469 read through
                                                // sint_get.
                                                if( sint_get(app, app.scr_hensu, 469) != app.msg_num[0] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "GDE" )
                                            {
                                                if( sint_get(app, app.scr_hensu, 469) < app.msg_num[0] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "GSE" )
                                            {
                                                if( sint_get(app, app.scr_hensu, 469) > app.msg_num[0] )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            else if( app.msg_cmd_str == "SKLCHK" ) /* スキル番号が習得済の場合ジャンプ */
                                            {
                                                // SKLCHK tests the bit for skill msg_num[1] in the
                                                // 20 entries from 763 + 20 × the character number.
                                                // Example: character 2 starts at 803.
                                                if( sint_bit_get(app, app.scr_hensu, 763 + app.msg_num[0] * 20, 20,app.msg_num[1] + 1) == 0 )
                                                {
                                                    num = 1;
                                                }
                                            }
                                            // ':' switches reading from conditions to targets.
                                            if( app.str_end_cod == ':' )
                                            {
                                                num2 = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A target that starts with a quote is marked in
                                        // msg_if_jmp_lavel_adr. A bare label jumps within the
                                        // current map, scr_hensu[460]. After ',' the first number
                                        // is the map, followed by x, y, facing and label; without
                                        // it those three stay -1.
                                        app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                        // The quote is checked at the first character of the
                                        // target, before the number is read.
                                        if( menustr.Substring(app.str_num_idx,1) == "\'" )
                                        {
                                            app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                        }
                                        // jmp_map starts as the current map, so a lone label stays
                                        // on it.
                                        jmp_map = app.scr_hensu[460];
                                        // The label reader also stops on '#' and ':', so a target
                                        // can close an alternative or the whole list.
                                        jmp_lavel = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                        jmp_x = jmp_y = jmp_muki = -1;
                                        // Example: 12,3,4,1,5 reads 12 as a label, sees ',', and
                                        // so becomes map 12, x 3, y 4, facing 1 and label 5.
                                        if( app.str_end_cod == ',' )
                                        {
                                            jmp_map = jmp_lavel;
                                            jmp_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            jmp_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            jmp_muki = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            jmp_lavel = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                        }
                                        // Each target fills the next entry of the msg_if_jmp_*
                                        // arrays.
                                        app.msg_if_jmp_map[app.msg_if_jmp_cnt] = jmp_map;
                                        app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = jmp_lavel;
                                        app.msg_if_jmp_x[app.msg_if_jmp_cnt] = jmp_x;
                                        app.msg_if_jmp_y[app.msg_if_jmp_cnt] = jmp_y;
                                        app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = jmp_muki;
                                        app.msg_if_jmp_cnt++;
                                        // '#' closes one alternative. If its conditions held and
                                        // its first target has a non-zero label, the rest of the
                                        // code is skipped and only that target is kept. Otherwise
                                        // all state is reset and the next alternative is read.
                                        if( app.str_end_cod == '#' )
                                        {
                                            if( num == 0 )
                                            {
                                                if( app.msg_if_jmp_lavel[num] != 0 )
                                                {
                                                    // The rest of the code up to ')' is read in one go,
                                                    // which leaves ')' in str_end_cod and ends the loop.
                                                    str_num_get(app, menustr, app.str_num_idx, ")");
                                                    // With only this target kept, num 0 selects it
                                                    // below.
                                                    app.msg_if_jmp_cnt = 1;
                                                }
                                                else
                                                {
                                                    // An alternative that held but has a zero label is
                                                    // treated like a failed one, and reading goes on.
                                                    app.msg_if_jmp_cnt = jmp_lavel = jmp_map = num = num2 = 0;
                                                }
                                            }
                                            else
                                            {
                                                app.msg_if_jmp_cnt = jmp_lavel = jmp_map = num = num2 = 0;
                                            }
                                        }
                                    }
                                }
                                // After ')', the target picked by num is used only if its label is
                                // non-zero. A zero label drops the whole jump.
                                if( num < app.msg_if_jmp_cnt )
                                {
                                    // Example: with one target, success gives num 0 and the jump
                                    // is set. Failure gives num 1, which is not below a count of
                                    // 1, so nothing is set.
                                    if( app.msg_if_jmp_lavel[num] != 0 )
                                    {
                                        // msg_if_jyoken stops being -1, which blocks any further
                                        // %j.
                                        app.msg_if_jyoken = num;
                                    }
                                    else
                                    {
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Outside passes with put_cnt of 65534 or more, the arguments are
                                // only skipped.
                                str_num_get(app, menustr, app.str_num_idx, ")");
                            }
                            // i moves to the last character read, whichever branch ran.
                            i = app.str_num_idx -1;
                            break;
                        case 'J':/* イベントジャンプ */
                        case 'R':/* イベントジャンプ復帰可 */
                        case 'Z':/* イベントサブルーチンジャンプ */
                            // %J, %R and %Z act only in the bracketed form. A bare label stays on
                            // map scr_hensu[460]; with ',' the first number is the map.
                            str_num = menustr.Substring(i,1);
                            // Without '(' these codes skip only the one character after the
                            // letter.
                            if( str_num == "(" )
                            {
                                num2 = 0;
                                app.str_num_idx = i+1;

                                jmp_map = app.scr_hensu[460];
                                // A quote at the start of the first argument makes num2 1, which
                                // later selects msg_jmp_flg 3.
                                if( menustr.Substring(app.str_num_idx,1) == "\'" )
                                {
                                    num2 = 1;
                                }
                                // The first number is read as the label. If ',' follows it, it
                                // becomes the map instead.
                                jmp_lavel = str_num_get(app, menustr, app.str_num_idx, ",)");
                                jmp_x = jmp_y = jmp_muki = -1;
                                if( app.str_end_cod == ',' )
                                {
                                    jmp_map = jmp_lavel;
                                    // %Z reads up to two optional numbers after the map, kept as
                                    // wk_scr_gosub_chr and wk_scr_gosub_ret_key. A missing one
                                    // reads as -1, and the read position is put back so its
                                    // terminator is still there.
                                    if (ch != 'Z')
                                    {
                                        // For %J and %R the long form is map, x, y, facing, label.
                                        jmp_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        jmp_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        jmp_muki = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        jmp_lavel = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    }
                                    else
                                    {
                                        // num3 remembers where the optional number would start.
                                        num3 = app.str_num_idx;
                                        jmp_x = str_num_get(app, menustr, app.str_num_idx, ",)", -1);
                                        if (jmp_x == -1)
                                        {
                                            app.str_num_idx = num3;
                                        }
                                        else
                                        {
                                            num3 = app.str_num_idx;
                                            jmp_y = str_num_get(app, menustr, app.str_num_idx, ",)", -1);
                                            if (jmp_y == -1)
                                            {
                                                app.str_num_idx = num3;
                                            }
                                        }
                                    }
                                }
                                // i is placed from the cursor after every read, so the next pass
                                // continues after the arguments.
                                i = app.str_num_idx -1;
                                // Only the first jump is kept until msg_jmp_flg is cleared.
                                if( put_cnt >= 65534 && app.msg_jmp_flg == 0 )
                                {
                                    // For %Z the first number also stands as the label: 0 gives
                                    // msg_jmp_flg 4 and anything else gives 5. Otherwise a quoted
                                    // label gives 3, %R gives 2 and %J gives 1.
                                    if( ch == 'Z' )
                                    {
                                        if( jmp_lavel == 0 )
                                        {
                                            app.msg_jmp_flg = 4;
                                        }
                                        else
                                        {
                                            app.msg_jmp_flg = 5;
                                        }
                                        // For %Z only these two values and the flag are stored.
                                        // msg_jmp_lavel and msg_jmp_map are not written.
                                        app.wk_scr_gosub_chr     = jmp_x;
                                        app.wk_scr_gosub_ret_key = jmp_y;
                                    }
                                    else
                                    {
                                        if( num2 != 0 )
                                        {
                                            app.msg_jmp_flg = 3;
                                        }
                                        else if( ch == 'R' )
                                        {
                                            app.msg_jmp_flg = 2;
                                        }
                                        else
                                        {
                                            app.msg_jmp_flg = 1;
                                        }
                                        app.msg_jmp_lavel = jmp_lavel;
                                        app.msg_jmp_map = jmp_map;
                                        app.msg_jmp_x = jmp_x;
                                        app.msg_jmp_y = jmp_y;
                                        app.msg_jmp_muki = jmp_muki;
                                    }
                                }
                            }
                            break;
                        case 'c':/* コマンド */
                            app.str_num_idx = i+1;
                            // str_end_cod is cleared so the command loop below starts.
                            app.str_end_cod = '\0';
                            // %c(...) runs named commands one after another. Each runs only in
                            // passes with put_cnt of 65534 or more and only when it carries at
                            // least one number. ace_soubi_hensu_chk follows every command that
                            // ran.
                            while( app.str_end_cod != ')' )
                            {
                                // Each command ends at ',' or ')'. The loop stops after the
                                // command that ends at ')'.
                                msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                                // A command with no numbers is read and skipped, so a bare name
                                // does nothing.
                                if( put_cnt >= 65534 && app.msg_num_cnt > 0 )
                                {
                                    if( app.msg_cmd_str == "YAD" )
                                    {
                                        if( app.scr_yad_flg == 0 )
                                        {
                                            // scr_hensu[430..435] hold the party in order, with -1
                                            // for an empty slot. With one number YAD covers every
                                            // member; further numbers limit it to those character
                                            // ids. It runs once until scr_yad_flg is cleared.
                                            if( app.msg_num_cnt == 1 )
                                            {
                                                // With one number, each of the six slots holding an
                                                // id of 0 or more is handled.
                                                for( kk = 0 ; kk < 6 ; kk++ )
                                                {
                                                    num3 = app.scr_hensu[430 + kk];
                                                    if( num3 >= 0 )
                                                    {
                                                        // For each covered character the 555/1276 pair is
                                                        // set from chr_para_get(id, 8), 571 becomes the sum
                                                        // of 579, 715 and 891, and bit 0x4000 of 1201 is
                                                        // cleared.
                                                        sint_set2(app, app.scr_hensu, 555 + num3,1276 + num3, chr_para_get(app, num3, 8));
                                                        app.scr_hensu[571 + num3] = (short)(app.scr_hensu[579 + num3] + app.scr_hensu[715 + num3] + app.scr_hensu[891 + num3]);
                                                        app.scr_hensu[1201 + num3] = (sbyte)(app.scr_hensu[1201 + num3] & ~0x4000);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Example: YAD with the numbers 1, 2 and 4 handles
                                                // only ids 2 and 4. The first number is not used as
                                                // an id, and an id listed twice is handled twice.
                                                for( k = 1 ; k < app.msg_num_cnt ; k++ )
                                                {
                                                    for( kk = 0 ; kk < 6 ; kk++ )
                                                    {
                                                        num3 = app.scr_hensu[430 + kk];
                                                        if( num3 >= 0 && num3 == app.msg_num[k] )
                                                        {
                                                            sint_set2(app, app.scr_hensu, 555 + num3, 1276 + num3, chr_para_get(app, num3, 8));
                                                            app.scr_hensu[571 + num3] = (short)(app.scr_hensu[579 + num3] + app.scr_hensu[715 + num3] + app.scr_hensu[891 + num3]);
                                                            app.scr_hensu[1201 + num3] = (sbyte)(app.scr_hensu[1201 + num3] & ~0x4000);
                                                        }
                                                    }
                                                }
                                            }
                                            // otomon_hp_mp_reset runs with -1 once after either
                                            // form.
                                            otomon_hp_mp_reset(app, -1);
                                            app.scr_yad_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "TWIRL")
                                    {
                                        // Each effect command builds a wrapper bound to the camera
                                        // component of the same kind, passes it all of msg_num,
                                        // and adds it to ImageEffect._list.
                                        gameSystem.Twirl twirl = new gameSystem.Twirl();
                                        // GetCamera supplies the camera component of that
                                        // image-effect type.
                                        twirl.effect = this.GetCamera<UnityStandardAssets.ImageEffects.Twirl>();
                                        // Init receives the whole msg_num array. How many entries
                                        // it reads is up to each wrapper.
                                        twirl.Init(app.msg_num);
                                        ImageEffect._list.Add(twirl);
                                    }
                                    else if (app.msg_cmd_str == "VORTEX")
                                    {
                                        gameSystem.Vortex vortex = new gameSystem.Vortex();
                                        vortex.effect = this.GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
                                        vortex.Init(app.msg_num);
                                        ImageEffect._list.Add(vortex);
                                    }
                                    else if (app.msg_cmd_str == "VIGNETTE")
                                    {
                                        gameSystem.Vignette vignette = new gameSystem.Vignette();
                                        vignette.effect = this.GetCamera<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                                        vignette.Init(app.msg_num);
                                        ImageEffect._list.Add(vignette);
                                    }
                                    else if (app.msg_cmd_str == "SEPIA")
                                    {
                                        gameSystem.SepiaTone sepia = new gameSystem.SepiaTone();
                                        sepia.effect = this.GetCamera<UnityStandardAssets.ImageEffects.SepiaTone>();
                                        sepia.Init(app.msg_num);
                                        ImageEffect._list.Add(sepia);
                                    }
                                    else if (app.msg_cmd_str == "BLOOM")
                                    {
                                        gameSystem.Bloom bloom = new gameSystem.Bloom();
                                        bloom.effect = this.GetCamera<UnityStandardAssets.ImageEffects.Bloom>();
                                        bloom.Init(app.msg_num);
                                        ImageEffect._list.Add(bloom);
                                    }
                                    else if (app.msg_cmd_str == "PARTICLE")
                                    {
                                        // draw_2d_req_init runs before each request.
                                        draw_2d_req_init(app);
                                        // PARTICLE is placed relative to the screen centre. A
                                        // fourth number of 0 is replaced by 2.
                                        draw_2d_req(app, app.msg_num[0], UnityEngine.Screen.width / 2 + app.msg_num[1], UnityEngine.Screen.height / 2 + app.msg_num[2], 0);
                                        num3 = app.msg_num[3];
                                        if (num3 == 0)
                                            num3 = 2;
                                        // draw_2d_req_draw_sub gets the fourth number, or 2,
                                        // together with 0.
                                        draw_2d_req_draw_sub(app, num3, 0);
                                    }
                                    else if (app.msg_cmd_str == "CSTC")
                                    {
                                        // CSTC clears 1201 + slot for the first slot holding that
                                        // id.
                                        for (kk = 0; kk < 6; kk++)
                                        {
                                            // The search stops at the first match. An id not in
                                            // the party changes nothing.
                                            if (app.scr_hensu[430 + kk] == app.msg_num[0])
                                            {
                                                app.scr_hensu[1201 + kk] = 0;
                                                break;
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PRSET")
                                    {
                                        // PRSET only calls tairetu_koritu_chk. Its number is
                                        // needed just to pass the msg_num_cnt check.
                                        tairetu_koritu_chk(app);
                                    }
                                    else if( app.msg_cmd_str == "COF" )
                                    {
                                        // COF removes a member. Its formation entry in 1211
                                        // becomes -1, the members after it shift one slot left,
                                        // and the last slot becomes -1.
                                        for( kk = 0 ; kk < 6 ; kk++ )
                                        {
                                            // kk ends on the slot that holds the id, or at 6 when
                                            // the id is not in the party.
                                            if( app.scr_hensu[430 + kk] == app.msg_num[0] )
                                            {
                                                break;
                                            }
                                        }
                                        if( kk < 6 )
                                        {
                                            // The formation entry is looked up from the id before
                                            // the slots shift.
                                            app.scr_hensu[1211 + tairetu_idx_get(app, app.scr_hensu[430 + kk])] = -1;
                                            // Example: a party of 0, 3, 5, -1, -1, -1 with 3
                                            // removed becomes 0, 5, -1, -1, -1, -1.
                                            for( k = kk ; k < 5 ; k++ )
                                            {
                                                app.scr_hensu[430 + k] = app.scr_hensu[430 + k + 1];
                                            }
                                            app.scr_hensu[430 + k] = -1;
                                            // k is reused as the count of members whose 555/1276
                                            // value is 0 or below.
                                            k = 0;
                                            // If every member left has a 555/1276 value of 0 or
                                            // below, the first member's value becomes 1. Counting
                                            // stops at the first empty slot.
                                            for( kk = 0 ; kk < 6 ; kk++ )
                                            {
                                                if( app.scr_hensu[430 + kk] < 0 )
                                                {
                                                    break;
                                                }
                                                if( sint_get2(app, app.scr_hensu, 555 + app.scr_hensu[430 + kk],1276 + app.scr_hensu[430 + kk] ) <= 0 )
                                                {
                                                    k++;
                                                }
                                            }
                                            // kk is now the number of members checked, so equality
                                            // means none of them is above 0.
                                            if( kk == k )
                                            {
                                                sint_set2(app, app.scr_hensu, 555 + app.scr_hensu[430],1276 + app.scr_hensu[430], 1);
                                            }
                                            // When btl_narabi_idx_get2 gives an index other than
                                            // -1 for the leader in 1219, the leader becomes the
                                            // member now in the first slot.
                                            if( btl_narabi_idx_get2(app, app.scr_hensu[1219]) != -1 )
                                            {
                                                app.scr_hensu[1219] = app.scr_hensu[430];
                                            }
                                        }
                                        else
                                        {
                                            // A character that is not in the party but has id 5 or
                                            // more is only taken out of the formation table.
                                            if( app.msg_num[0] >= 5 )
                                            {
                                                if( tairetu_idx_get(app, app.msg_num[0]) != -1 )
                                                {
                                                    app.scr_hensu[1211 + tairetu_idx_get(app, app.msg_num[0])] = -1;
                                                }
                                                // tairetu_tandoku_chk and hen_player_reset run in
                                                // this branch only for ids of 5 or more.
                                                tairetu_tandoku_chk(app);
                                                hen_player_reset(app);
                                                if( app.msg_num[0] == 7 && app.scr_hensu[2] == 81 )
                                                {/* テイルのスライムナイトを外すとテイルスライムナイトがかすり装備になるようにする */
                                                    item_soubi(app, 2,9999,7,-1,0);
                                                }
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "CON" )
                                    {
                                        // CON looks for a free party slot. kk becomes 6 when the
                                        // id is already present, so nothing is added; otherwise
                                        // the search stops at the first empty slot. A full party
                                        // also leaves kk at 6.
                                        for( kk = 0 ; kk < 6 ; kk++ )
                                        {
                                            if( app.scr_hensu[430 + kk] == app.msg_num[0] )
                                            {
                                                kk = 6;
                                                break;
                                            }
                                            if( app.scr_hensu[430 + kk] < 0 )
                                            {
                                                break;
                                            }
                                        }
                                        // An id below 5 goes into the free party slot. Any of its
                                        // items in the first four tables (675, 683, 691, 627) held
                                        // more than 99 times gets item_chk mode 0. The id then
                                        // takes the first free formation entry.
                                        if( kk < 6 && app.msg_num[0] < 5 )/* 勇者、マイキャラ */
                                        {
                                            // Only the first four tables are read in the loop
                                            // below. 755 is listed, but kk stops at 3.
                                            int[] numarray = new int[]{
                                                    675, //勇者武器
                                                    683, //勇者鎧
                                                    691, //勇者盾
                                                    627, //勇者アクセ
                                                    755}; //勇者専用
                                            // kk still holds the free slot found above. It is used
                                            // here before the loop below reuses kk.
                                            app.scr_hensu[430 + kk] = (short)app.msg_num[0];
                                            for (kk = 0; kk < 4; kk++)
                                            {
                                                // Each table holds one entry per character at table
                                                // + id. A negative entry is skipped.
                                                if (app.scr_hensu[numarray[kk] + app.msg_num[0]] >= 0 && get_have_item_num(app, app.scr_hensu[numarray[kk] + app.msg_num[0]], 0) > 99)
                                                {
                                                    item_chk(app, app.scr_hensu[numarray[kk] + app.msg_num[0]], 0);
                                                }
                                            }
                                            // Example: a formation of 0, 2, -1, -1, -1, -1 given
                                            // id 4 becomes 0, 2, 4, -1, -1, -1. A full formation
                                            // stays as it is.
                                            for (k = 0; k < 6; k++)
                                            {
                                                if (app.scr_hensu[1211 + k] == -1)
                                                {
                                                    app.scr_hensu[1211 + k] = (short)app.msg_num[0];
                                                    break;
                                                }
                                            }
                                        }
                                        else if( app.msg_num[0] >= 5 && // 居残りなら
                                            btl_tairetu_idx_get2( app, 5 + ( app.msg_num[0] - 5 ) ) == -1 ) {
                                            // An id of 5 or more that is not yet in battle order
                                            // takes the first free formation entry among 3–5. Its
                                            // image is loaded when shared_data.all_img[93 + id −
                                            // 5] is -1.
                                            for( k = 3 ; k < 6 ; k++ ) {
                                                // This branch runs only when btl_tairetu_idx_get2,
                                                // given 5 + (id − 5), which is the id itself,
                                                // returns -1.
                                                if( app.scr_hensu[1211 + k] == -1 ) {
                                                    app.scr_hensu[ 1211 + k ] = (short)app.msg_num[0];
                                                    // Id 5 uses all_img[93], id 6 uses 94, and so on.
                                                    // menu_mbup_img_set gets scr_hensu[409 + id − 5] and
                                                    // id − 5.
                                                    if (shared_data.all_img[93 + app.msg_num[0]-5] == -1)
                                                    {
                                                        menu_mbup_img_set(app, app.scr_hensu[409 + (app.msg_num[0] - 5)], app.msg_num[0] - 5);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        // Both resets run after every CON, including one that
                                        // added nothing.
                                        hen_player_reset(app);
                                        otomon_hp_mp_reset(app,-1);
                                    }
                                    else if (app.msg_cmd_str == "S_SOUBI") /* 装備の強制リセット */
                                    {
                                        // S_SOUBI re-equips slots 0 and 1 of characters 0–3 from
                                        // columns 4 and 5 of ini_ply_data rows 8–11. Negative
                                        // entries are skipped.
                                        for (kk = 0; kk < 4; kk++)
                                        {
                                            if (ini_ply_data[8 + kk][4] >= 0)
                                            {
                                                // item_soubi gets the slot, -1, the character and
                                                // the item, in that order.
                                                item_soubi(app, 0, -1, kk, ini_ply_data[8 + kk][4],0);
                                            }
                                            if (ini_ply_data[8 + kk][5] >= 0)
                                            {
                                                item_soubi(app, 1, -1, kk, ini_ply_data[8 + kk][5],0);
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PSAV")
                                    {
                                        // PSAV 0 copies the party, the formation and a few single
                                        // values into flags 6700–6705, 6800–6805, 6900–6905 and a
                                        // few single flags; PSAV 1 copies them back. Flags are
                                        // sbyte, so every value must lie in −128..127 to survive
                                        // the trip.
                                        if (app.msg_num[0] == 0)/* セーブ */
                                        {
                                            // 1219 is saved into 1220 and restored from it
                                            // directly, without passing through a flag.
                                            app.scr_hensu[1220] = app.scr_hensu[1219];
                                            for (kk = 0; kk < 6; kk++)
                                            {
                                                app.scr_flg[6800 + kk] = (sbyte)app.scr_hensu[430 + kk];
                                                app.scr_flg[6700 + kk] = (sbyte)app.scr_hensu[1211 + kk];
                                                // 6900 + slot holds the 699 value of the member in
                                                // that slot, so it is saved and restored only for
                                                // slots whose id is not negative.
                                                if (app.scr_hensu[430 + kk] >= 0)
                                                {
                                                    app.scr_flg[6900 + kk] = (sbyte)app.scr_hensu[699 + app.scr_hensu[430 + kk]];
                                                }
                                            }
                                            // Three more values go to the single flags 6865, 6874
                                            // and 57. 1161 is saved into variable 1233, again
                                            // without a flag.
                                            app.scr_flg[6865] = (sbyte)app.scr_hensu[704];
                                            app.scr_flg[6874] = (sbyte)app.scr_hensu[705];
                                            app.scr_flg[57] = (sbyte)app.scr_hensu[706];
                                            app.scr_hensu[1233] = app.scr_hensu[1161];
                                        }
                                        else if (app.msg_num[0] == 1)
                                        {
                                            app.scr_hensu[1219] = app.scr_hensu[1220];
                                            for (kk = 0; kk < 6; kk++)
                                            {
                                                app.scr_hensu[430 + kk] = app.scr_flg[6800 + kk];
                                                app.scr_hensu[1211 + kk] = app.scr_flg[6700 + kk];
                                                if (app.scr_hensu[430 + kk] >= 0)
                                                {
                                                    app.scr_hensu[699 + app.scr_hensu[430 + kk]] = app.scr_flg[6900 + kk];
                                                }
                                            }
                                            app.scr_hensu[704] = app.scr_flg[6865];
                                            app.scr_hensu[705] = app.scr_flg[6874];
                                            app.scr_hensu[706] = app.scr_flg[57];
                                            app.scr_hensu[1161] = app.scr_hensu[1233];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "CSET" )
                                    {
                                        // The id is read once and decides which character's
                                        // pattern goes into image_ptn[1].
                                        num2 = app.msg_num[0];
                                        // CSET with ids 0–7 picks that character's pattern. 8 or
                                        // more uses the leader in scr_hensu[1219].
                                        if( num2 < 8 )
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, num2);/* "姿"の設定 */
                                        }
                                        else
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);/* "姿"の設定 */
                                        }
                                    }
                                    else if( app.msg_cmd_str == "VLOCK" )
                                    {
                                        // VLOCK toggles scr_flg[405] whenever the number differs
                                        // from its current value. Locking copies the scroll
                                        // position into the view so the view does not jump.
                                        if( app.scr_flg[405] != (sbyte)app.msg_num[0] )
                                        {
                                            // Any number different from the current flag toggles
                                            // it. Example: VLOCK 5 on an unlocked view locks it,
                                            // and on a locked one unlocks it.
                                            if( app.scr_flg[405] == 0 )
                                            {
                                                app.scr_flg[405] = 1;
                                                app.view_object_x = app.view_x = app.scr_x;
                                                app.view_object_y = app.view_y = app.scr_y;
                                            }
                                            else
                                            {
                                                app.scr_flg[405] = 0;
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "VCHAR" )
                                    {
                                        num3 = 0;
                                        if( app.msg_num_cnt >= 2 )
                                        {
                                            // A second number picks the view. With one number,
                                            // view 0 is used.
                                            num3 = app.msg_num[1];
                                        }
                                        // VCHAR makes view msg_num[1] (default 0) follow character
                                        // msg_num[0]. Nothing happens if it already does.
                                        if( app.scr_hensu[452 + num3] != (short)app.msg_num[0] )
                                        {
                                            num2 = app.msg_num[0];
                                            // After gctrl_scroll_base_pos_get runs with the
                                            // character's position, the code reads scr_x, scr_y,
                                            // mini_scr_x and mini_scr_y and stores them for the
                                            // chosen view.
                                            gctrl_scroll_base_pos_get(app, app.gchr_x[num2], app.gchr_y[num2]);
                                            app.v2_scr_x[num3] = app.scr_x;
                                            app.v2_scr_y[num3] = app.scr_y;
                                            app.v2_mini_scr_x[num3] = app.mini_scr_x;
                                            app.v2_mini_scr_y[num3] = app.mini_scr_y;
                                            app.scr_hensu[452 + num3] = (short)num2;
                                            // v2_scr_stop_set gets 0 and the current scroll
                                            // limits.
                                            v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                        }
                                    }
                                    else if( app.msg_cmd_str == "LSET" )
                                    {
                                        // LSET sets character num2's value at 899 + id. Mode 0
                                        // sets it to the highest party value plus msg_num[2],
                                        // capped at 998, and only when some member is higher. Mode
                                        // 1 copies character msg_num[2]'s value. Any other mode
                                        // sets msg_num[2] − 1. Example: own value 10, party top
                                        // 15, mode 0 with 2 gives 17.
                                        num2 = app.msg_num[0];
                                        // Characters 8 and up are ignored.
                                        if( num2 < 8 )
                                        {
                                            num3 = app.msg_num[2];
                                            if( app.msg_num[1] == 0 )
                                            {
                                                // kk starts at the character's own value and rises
                                                // to the highest value among party members.
                                                kk = app.scr_hensu[899 + num2];
                                                for( k = 0 ; k < 6 ; k++ )
                                                {
                                                    if( app.scr_hensu[430 + k] >= 0 && kk < app.scr_hensu[899 + app.scr_hensu[430 + k]] )
                                                    {
                                                        kk = app.scr_hensu[899 + app.scr_hensu[430 + k]];
                                                    }
                                                }
                                                if( kk > app.scr_hensu[899 + num2] )
                                                {
                                                    kk = kk + num3;
                                                    // A step of 0 or less leaves the sum at or below the
                                                    // own value, so nothing is stored. Example: own 10,
                                                    // top 15 and step −5 give 10, which is dropped.
                                                    if( kk <= app.scr_hensu[899 + num2] )
                                                    {
                                                        kk = -1;
                                                    }
                                                    else if( kk >= 998 )
                                                    {
                                                        kk = 998;
                                                    }
                                                    num3 = kk;
                                                }
                                                else
                                                {
                                                    num3 = -1;
                                                }
                                            }
                                            else if( app.msg_num[1] == 1 )
                                            {
                                                // Example: copying from a character at 12 onto one
                                                // at 10 stores 12. Onto one at 14 it is dropped.
                                                num3 = app.scr_hensu[899 + num3];
                                                if( num3 < app.scr_hensu[899 + num2] )
                                                {
                                                    num3 = -1;
                                                }
                                            }
                                            else
                                            {
                                                // Example: a number of 20 stores 19 when the own
                                                // value is 19 or less.
                                                num3--;
                                                if( num3 < app.scr_hensu[899 + num2] )
                                                {
                                                    num3 = -1;
                                                }
                                            }
                                            // A result below the current value is dropped; mode 0
                                            // also drops an equal one.
                                            if( num3 >= 0 )
                                            {
                                                app.scr_hensu[899 + num2] = (short)num3;
                                                // lvup_dat_set is called with 2 only when a new
                                                // value was stored.
                                                lvup_dat_set(app, num2, 2);
                                                for( k = 0 ; k < 6 ; k++ )
                                                {
                                                    if( app.scr_hensu[430 + k] == num2 )
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            app.scr_hensu[1057 + num2 + ini_ply_data[num2][1] * 8] = app.scr_hensu[1057 + num2 + ini_ply_data[num2][1] * 8];/* 称号名の設定 */
                                            // Character 3 also gets maou_pt_lv_average_set and
                                            // maou_magic_set.
                                            if( num2 == 3 )
                                            {
                                                // The check uses num2, so it follows the character
                                                // that was changed.
                                                maou_pt_lv_average_set(app, 2);
                                                maou_magic_set(app, -1);
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "YDPLT" ) /* 宿帳の色設定 */
                                    {
                                        // The number is stored as an sbyte with no range check.
                                        app.yad_plate_flg = (sbyte)app.msg_num[0];
                                    }
                                    else if( app.msg_cmd_str == "MWIN" )/* メッセージウィンドウ指定 */
                                    {
                                        if( app.scr_msg_disp_up_flg != app.msg_num[0] )
                                        {
                                            app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MBIT" )
                                    {
                                        // MBIT sets bit msg_num[0] in the three entries from 473;
                                        // MBITCLR below clears it.
                                        sint_bit_set(app, app.scr_hensu, 473, 3, app.msg_num[0],1);
                                    }
                                    else if( app.msg_cmd_str == "CLRSAV" )/* クリアデータ用クイックセーブ */
                                    {
                                        // CLRSAV and TKSAV copy the first 7000 flags and 6000
                                        // variables into mem_flg and mem_hensu, then change only
                                        // the copy. scr_flg and scr_hensu need at least that many
                                        // entries. Both share mes_clear_save_flg, so only one copy
                                        // is taken until the flag is cleared.
                                        if( app.mes_clear_save_flg == 0 )
                                        {
                                            // Flags 0..6999 and variables 0..5999 are copied one
                                            // entry at a time into the copy.
                                            for( kk = 0 ; kk < 7000 ; kk++ )
                                            {
                                                app.mem_flg[kk] = app.scr_flg[kk];
                                            }
                                            for( kk = 0 ; kk < 6000 ; kk++ )
                                            {
                                                app.mem_hensu[kk] = app.scr_hensu[kk];
                                            }
                                            for( kk = 0 ; kk < 8 ; kk++ )
                                            {
                                                // For characters 0–7 the copy's 555/1276 pair
                                                // becomes the sum of the 563/1284, 707/1292 and
                                                // 883/1300 pairs. 571 becomes the sum of 579, 715
                                                // and 891, 961 is set to 100, and bit 0x4000 of 1201
                                                // is cleared.
                                                sint_set2(app, app.mem_hensu,555 + kk,1276 + kk,sint_get2(app, app.mem_hensu,563 + kk,1284 + kk) + sint_get2(app, app.mem_hensu,707 + kk,1292 + kk) + sint_get2(app, app.mem_hensu,883 + kk,1300 + kk));
                                                app.mem_hensu[571 + kk] = (short)(app.mem_hensu[579 + kk] + app.mem_hensu[715 + kk] + app.mem_hensu[891 + kk]);
                                                app.mem_hensu[961 + kk] = 100;
                                                app.mem_hensu[1201 + kk] = (sbyte)(app.mem_hensu[1201 + kk] & ~0x4000);
                                            }
                                            // Some entries in the copy are then overwritten with
                                            // fixed values. TKSAV writes the same entries except
                                            // 371, with different values for 455, 456 and 1271.
                                            app.mem_hensu[254] = 0;
                                            app.mem_hensu[251] = 0;
                                            app.mem_hensu[253] = 0;
                                            app.mem_flg[22] = 0;
                                            app.mem_hensu[261] = 200;
                                            app.mem_hensu[262] = 200;
                                            app.mem_hensu[258] = 1;
                                            app.mem_hensu[455] = 780;
                                            app.mem_hensu[456] = 4920;
                                            app.mem_hensu[1271] = 1;
                                            app.mem_hensu[371] = 1;
                                            // The guard flag is set only once the copy is
                                            // complete.
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "TKSAV" )/* トークデータ用クイックセーブ */
                                    {
                                        if( app.mes_clear_save_flg == 0 )
                                        {
                                            for( kk = 0 ; kk < 7000 ; kk++ )
                                            {
                                                app.mem_flg[kk] = app.scr_flg[kk];
                                            }
                                            for( kk = 0 ; kk < 6000 ; kk++ )
                                            {
                                                app.mem_hensu[kk] = app.scr_hensu[kk];
                                            }
                                            // TKSAV skips the per-character rebuild that CLRSAV
                                            // performs.
                                            app.mem_hensu[254] = 0;
                                            app.mem_hensu[251] = 0;
                                            app.mem_hensu[253] = 0;
                                            app.mem_flg[22] = 0;
                                            app.mem_hensu[261] = 200;
                                            app.mem_hensu[262] = 200;
                                            app.mem_hensu[258] = 1;
                                            app.mem_hensu[455] = 1620;
                                            app.mem_hensu[456] = 1380;
                                            app.mem_hensu[1271] = 0;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "SKLSET" ) /* 習得スキル設定 */
                                    {
                                        // SKLSET sets the skill bit only if it is clear. The first
                                        // learn of a skill from 104 to 343 adds 1 to counter 928.
                                        if( sint_bit_get(app, app.scr_hensu, 763 + app.msg_num[0] * 20, 20,app.msg_num[1] + 1) == 0 )
                                        {
                                            sint_bit_set(app, app.scr_hensu, 763 + app.msg_num[0] * 20, 20,app.msg_num[1] + 1,1);
                                            // Example: learning skill 104 adds to the counter,
                                            // while skill 344 does not.
                                            if( app.msg_num[1] >= 104 && app.msg_num[1] < 344 )
                                            {
                                                Update_Counter(app, 928,1);
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "EQU_SET" )/* パーティーの装備設定 */
                                    {
                                        // EQU_SET(char,kind,item) works only for characters below
                                        // 8. Kinds 1–3 fill slots 0–2 from item table kind; kinds
                                        // 8 and 9 fill slots 3 and 4 from table 3; other kinds are
                                        // ignored. Item 9999 empties the slot instead.
                                        kk = app.msg_num[0];
                                        if( kk < 8 )
                                        {
                                            num4 =  app.msg_num[2];
                                            num = app.msg_num[1];
                                            num2 = -1;
                                            if( num == 1 )
                                            {
                                                num2 = 0;
                                            }
                                            else if( num == 2 )
                                            {
                                                num2 = 1;
                                            }
                                            else if( num == 3 )
                                            {
                                                num2 = 2;
                                            }
                                            else if( num == 8 )
                                            {
                                                num2 = 3;
                                                // Kinds 8 and 9 look up their item in table 3, the
                                                // same table as kind 3.
                                                num = 3;
                                            }
                                            else if( num == 9 )
                                            {
                                                num2 = 4;
                                                num = 3;
                                            }
                                            if( num2 != -1 )
                                            {
                                                if( num4 != 9999 )
                                                {
                                                    // Example: kind 2 with item 5 equips
                                                    // item_base_tbl[2] + 5 in slot 1.
                                                    num4 = item_base_tbl[num] + app.msg_num[2];
                                                    item_soubi(app, num2,-1,kk,num4,0) ;
                                                }
                                                else
                                                {
                                                    // The emptying call passes 9999 as the second
                                                    // argument and -1 as the item.
                                                    item_soubi(app, num2,num4,kk,-1,0);
                                                }
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MSG_UP" ) /* ウィンドウの全体を上げる */
                                    {
                                        // MSG_UP only raises scr_msg_up_flg. Nothing in this
                                        // method lowers it.
                                        app.scr_msg_up_flg = 1;
                                    }
                                    else if( app.msg_cmd_str == "MON_SET" )/* モンスター図鑑用フラグ設定 */
                                    {
                                        // MON_SET adds to counter 1200 only the first time an
                                        // entry goes from 0 to 1.
                                        if( app.scr_hensu [ 3751 + app.msg_num[0] ] == 0 )
                                        {
                                            // A second MON_SET for the same entry leaves the
                                            // counter alone.
                                            app.scr_hensu [ 3751 + app.msg_num[0] ] = 1;
                                            Update_Counter(app, 1200,1);
                                        }
                                    }
                                    else if( app.msg_cmd_str == "JIN_SET" )/* 陣形設定 */
                                    {
                                        jinkei_set(app, app.msg_num[0]);
                                    }
                                    else if( app.msg_cmd_str == "HALF" )/* ハーフ用 */
                                    {
                                        // HALF acts only when the mode differs. For a non-zero
                                        // mode it also acts when the value at 423 or the alpha in
                                        // scr_flg[489] differs from what is asked.
                                        if( app.scr_flg[488] != app.msg_num[0] ||
                                            app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 && ( sint_cmp(app, app.scr_hensu, 423, app.msg_num[1]) != 0 ||
                                            app.scr_flg[489] != app.msg_num[2] ) ||
                                            app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 423, app.msg_num[1]) != 0 )
                                        {
                                            // The wait is cleared whenever HALF acts, so a fade in
                                            // progress stops before the new values are set.
                                            app.data_FlgHalfDrawAlphaWait = 0;
                                            app.scr_flg[488] = (sbyte)app.msg_num[0];
                                            if( app.scr_flg[488] != 0 )
                                            {
                                                // The HALF arguments are (mode, value[, alpha[,
                                                // target, frames]]), with alpha and target held to
                                                // 0..100. A fade uses 8.8 fixed point: Work = alpha
                                                // << 8 and Add = ((target << 8) − Work) / frames.
                                                // Example: 20 to 80 over 30 frames gives Work 5120
                                                // and Add 512, which is 2 units a frame.
                                                sint_set(app, app.scr_hensu, 423, app.msg_num[1]);
                                                // More than two numbers give an explicit alpha.
                                                // Exactly two fall back to the defaults below.
                                                if( app.msg_num_cnt > 2 )
                                                {
                                                    app.scr_flg[489] = (sbyte)app.msg_num[2];
                                                    if( app.scr_flg[489] < 0 )
                                                    {
                                                        app.scr_flg[489] = 0;
                                                    }
                                                    else if( app.scr_flg[489] > 100 )
                                                    {
                                                        app.scr_flg[489] = 100;
                                                    }
                                                    // Obj starts as the clamped alpha, so with no fade
                                                    // numbers the target equals the start.
                                                    app.data_FlgHalfDrawAlphaObj = app.scr_flg[489];
                                                    if( app.msg_num_cnt > 4 )
                                                    {
                                                        app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << 8;
                                                        app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
                                                        if( app.data_FlgHalfDrawAlphaObj < 0 )
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 0;
                                                        }
                                                        else if( app.data_FlgHalfDrawAlphaObj > 100 )
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 100;
                                                        }
                                                        app.data_FlgHalfDrawAlphaAdd = ( app.data_FlgHalfDrawAlphaObj << 8 ) - app.data_FlgHalfDrawAlphaWork;
                                                        app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
                                                        // A frame count of 0 or less leaves the wait at 0
                                                        // and Add as the whole difference.
                                                        if( app.data_FlgHalfDrawAlphaWait > 0 )
                                                        {
                                                            app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
                                                        }
                                                        else
                                                        {
                                                            app.data_FlgHalfDrawAlphaWait = 0;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Without alpha numbers, mode 1 stores 150 and other
                                                    // modes store 100. 150 does not fit an sbyte, so it
                                                    // is stored unchecked as −106 and read back with &
                                                    // 0xff.
                                                    if( app.scr_flg[488] == 1 )
                                                    {
                                                        app.scr_flg[489] = unchecked((sbyte)150);
                                                    }
                                                    else
                                                    {
                                                        app.scr_flg[489] = 100;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // HALF(0, frames) fades from the current alpha down
                                                // to 0 over the given frames. scr_flg[488] is kept
                                                // at 1 so drawing continues through the fade.
                                                // Example: 150 over 30 frames gives Work 38400 and
                                                // Add −1280.
                                                if( app.msg_num_cnt > 1 )
                                                {
                                                    // A single number after the 0 leaves the alpha and
                                                    // mode as they are.
                                                    app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
                                                    if( app.data_FlgHalfDrawAlphaWait > 0 )
                                                    {
                                                        app.data_FlgHalfDrawAlphaWork = ( app.scr_flg[489] & 0xff ) << 8;
                                                        app.data_FlgHalfDrawAlphaObj = 0;
                                                        app.data_FlgHalfDrawAlphaAdd = -app.data_FlgHalfDrawAlphaWork / app.data_FlgHalfDrawAlphaWait;
                                                        app.scr_flg[488] = 1;
                                                    }
                                                    else
                                                    {
                                                        app.data_FlgHalfDrawAlphaWait = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "WIN_PUT" ) /* ウィンドウの描画を指定 */
                                    {
                                        // WIN_PUT, like MWIN above, writes only when the new mode
                                        // differs.
                                        if( app.scr_msg_win_put_flg != app.msg_num[0] )
                                        {
                                            app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "SH_MSG" ) /* ショップメッセージウィンドウ指定 */
                                    {
                                        // Turning the shop message on sets not_flip_cnt to 2.
                                        // While it stays on, the reveal counter is held at its
                                        // maximum.
                                        if( app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0] )
                                        {
                                            app.scr_msg_shop_msg_flg = (sbyte) app.msg_num[0];
                                            // not_flip_cnt is set only when the mode changes to a
                                            // non-zero value.
                                            if( app.scr_msg_shop_msg_flg != 0 )
                                            {
                                                app.not_flip_cnt = 2;
                                            }
                                        }
                                        if( app.scr_msg_shop_msg_flg != 0 )
                                        {
                                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "ENC_LOK" )
                                    {
                                        // ENC_LOK, TRE_LOK and ESCNUM each write their variable
                                        // only when the number differs.
                                        if( app.scr_hensu[1249] != app.msg_num[0] )
                                        {
                                            app.scr_hensu[1249] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "TRE_LOK" )
                                    {
                                        if( app.scr_hensu[1250] != app.msg_num[0] )
                                        {
                                            app.scr_hensu[1250] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "ESCNUM" )
                                    {
                                        if( app.scr_hensu[429] != app.msg_num[0] )
                                        {
                                            app.scr_hensu[429] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "B_OFF" ) /* 乗り物を降りる */
                                    {
                                        // For vehicle 1 or 2, B_OFF parks character 1 or 2 at the
                                        // player's position and facing and stores that place in
                                        // the ride tables. It then clears scr_flg[51] and restores
                                        // the leader's pattern.
                                        if( app.scr_flg[51] != 0 )
                                        {
                                            switch( app.scr_flg[51] )
                                            {
                                                case 1:
                                                    // For vehicle 1 the parked facing goes to
                                                    // scr_flg[43] and the position to 414/415, and
                                                    // character 1 is placed there.
                                                    app.scr_flg[53] = 1;
                                                    app.scr_flg[43] = app.gchr_muki[app.plyIdx];
                                                    app.scr_hensu[414] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[415] = app.gchr_y[1] = app.gchr_y[app.plyIdx];

                                                    // world_ride_pos_set gets vehicle index 0 with field
                                                    // 0, 1 and 2 for the x, y and facing just stored.
                                                    world_flg_ride_map_set(app, 1,1);
                                                    world_ride_pos_set(app, 0,0,app.scr_hensu[414]);
                                                    world_ride_pos_set(app, 0,1,app.scr_hensu[415]);
                                                    world_ride_pos_set(app, 0,2,app.scr_flg[43]);
                                                    break;
                                                case 2:
                                                    // Vehicle 2 also resets air_ship_ofy, and it uses
                                                    // flags 58 and 44 and variables 405/406.
                                                    app.air_ship_ofy = 0;
                                                    app.scr_flg[58] = 1;
                                                    app.scr_flg[44] = app.gchr_muki[app.plyIdx];
                                                    app.scr_hensu[405] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[406] = app.gchr_y[2] = app.gchr_y[app.plyIdx];

                                                    world_flg_ride_map_set(app, 2,1);
                                                    world_ride_pos_set(app, 1,0,app.scr_hensu[405]);
                                                    world_ride_pos_set(app, 1,1,app.scr_hensu[406]);
                                                    world_ride_pos_set(app, 1,2,app.scr_flg[44]);
                                                    break;
                                            }
                                            // A scr_flg[51] other than 1 or 2 is still cleared,
                                            // and the pattern is still restored.
                                            app.scr_flg[51] = 0;
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);/* "姿"の設定 */
                                            app.chrMakChk = true;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "FUKI" ) /* キャラの吹き出し用 */
                                    {
                                        if( ( app.mes_fuki_bit & 1<<app.mes_fuki_cnt ) == 0 )
                                        {
                                            // In FUKI, 255 means wk_scr_gosub_chr. Balloons are
                                            // set only for ids below 190, but the occurrence is
                                            // marked done either way.
                                            num2 = app.msg_num[0];
                                            if( num2 == 255 )
                                            {
                                                // wk_scr_gosub_chr is the character number stored by
                                                // the last %Z.
                                                num2 = app.wk_scr_gosub_chr;
                                            }
                                            if( num2 < 190 )
                                            {
                                                app.gchr_fuk[num2] = (sbyte)app.msg_num[1];
                                                app.gchr_fuk_mode[num2] = (sbyte)app.msg_num[2];
                                                // Every balloon set here starts with a move count of
                                                // 32.
                                                app.gchr_fuk_move_cnt[num2] = 32;
                                            }
                                            app.mes_fuki_bit |= 1<<app.mes_fuki_cnt;
                                            app.mes_fuki_cnt ++;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MCKL" ) /* キャラの移動をストップ＆削除 */
                                    {
                                        // MCKL acts only on a character with a running movement.
                                        // Its position targets snap to where it stands and its z
                                        // values reset, and move_aft_eve is cleared if it was
                                        // waiting on this character.
                                        if( app.move_chr_cnt > 0 )
                                        {
                                            // A result of -1 from move_chr_chk leaves everything
                                            // unchanged.
                                            if( move_chr_chk(app, app.msg_num[0]) != -1 )
                                            {
                                                if( app.move_aft_eve == app.msg_num[0] )
                                                {
                                                    app.move_aft_eve = -1;
                                                }

                                                // The movement is killed first, so the targets snap
                                                // to where the character stopped.
                                                move_chr_kill(app, app.msg_num[0]);
                                                if( app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]] )
                                                {
                                                    app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                                }
                                                if( app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]] )
                                                {
                                                    app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                                }
                                                if( app.gchr_old_z[app.msg_num[0]] != 0 )
                                                {
                                                    app.gchr_old_z[app.msg_num[0]] = 0;
                                                    app.gchr_z[app.msg_num[0]] = 0;
                                                    // gchr_object_z takes gchr_make_z, while gchr_z and
                                                    // gchr_old_z go to 0.
                                                    app.gchr_object_z[app.msg_num[0]] = (int)(app.gchr_make_z[app.msg_num[0]]);
                                                }
                                            }
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MYCS" ) /* キャラをY座標移動で画面最上部に描画されないようにする */
                                    {
                                        // MYCS and MYCC check the current registration first, so
                                        // repeating either one does nothing.
                                        if( mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1 )
                                        {
                                            mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MYCC" ) /* イベントキャラをY座標移動で画面最上部に描画されないようにするの解除 */
                                    {
                                        if( mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1 )
                                        {
                                            mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MSG_F_POS" ) /* メッセージウィンドウの位置指定（吹き出し） */
                                    {
                                        // MSG_F_POS above 240 cancels the balloon position instead
                                        // of setting it.
                                        if( app.msg_num[0] > 240 )
                                        {
                                            app.scr_msg_fuki_cancel_flg = 1;
                                        }
                                        else
                                        {
                                            app.scr_msg_fuki_cancel_flg = 0;
                                            // Example: 120 stores x 120. 241 only sets the cancel
                                            // flag and keeps the old x.
                                            app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                        }
                                    }
                                    else if( app.msg_cmd_str == "PTRST" )/* パターンリセット */
                                    {
                                        // PTRST copies character msg_num[1]'s pattern counter to
                                        // character msg_num[0].
                                        app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                                    }
                                    else if( app.msg_cmd_str == "ICH" )/* 人物絵設定 */
                                    {
                                        num2 = app.msg_num[0];
                                        num3 = app.msg_num[1];
                                        // The number is written only when it differs, and is
                                        // stored as an sbyte.
                                        if( app.gchr_image_num[num2] != num3 )
                                        {
                                            app.gchr_image_num[num2] = (sbyte)num3;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "KP_ADD" )/* 課金ポイント加算 */
                                    {
                                        // KP_ADD acts once until mes_kakin_point_flg is cleared.
                                        if( app.mes_kakin_point_flg == 0 )
                                        {
                                            // kakin_dat_add receives the number and 1, and
                                            // kakin_point_update follows it.
                                            kakin_dat_add(app, app.msg_num[0],1);
                                            kakin_point_update(app);
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND" )/* ランダムフラグ */
                                    {
                                        // FRND passes 0 and HRND passes -1 to flg_hen_rnd_set, and
                                        // a non-zero fourth number also raises chrMakChk. Each
                                        // occurrence runs once through mes_flg_hen_rnd_bit.
                                        if( ( app.mes_flg_hen_rnd_bit & 1<<app.mes_flg_hen_rnd_cnt ) == 0 )
                                        {
                                            // The three numbers go to flg_hen_rnd_set in order
                                            // after the 0 or -1.
                                            flg_hen_rnd_set(app, app.msg_cmd_str == "FRND" ? 0:-1,app.msg_num[0],app.msg_num[1],app.msg_num[2]);
                                            if( app.msg_num[3] != 0 )
                                            {
                                                app.chrMakChk = true;
                                            }
                                            app.mes_flg_hen_rnd_bit |= 1<<app.mes_flg_hen_rnd_cnt;
                                            app.mes_flg_hen_rnd_cnt ++;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "ENC_RESET" )
                                    {
                                        // ENC_RESET only sets encounter_init_flg to 1, and ignores
                                        // its number.
                                        if( app.encounter_init_flg == 0 )
                                        {
                                            app.encounter_init_flg = 1;
                                        }
                                    }
                                    else if( app.msg_cmd_str == "MBITCLR" )/* 指定ビットを落とす */
                                    {
                                        sint_bit_set(app, app.scr_hensu, 473, 3, app.msg_num[0],0);
                                    }
                                    else if( app.msg_cmd_str == "SAVPOS" )/* 戦闘から戻った時の位置 */
                                    {
                                        // SAVPOS stores the player's position and facing in
                                        // 426–428, which %e and %t read back later.
                                        app.scr_hensu[426] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[427] = app.gchr_y[app.plyIdx];
                                        app.scr_hensu[428] = app.gchr_muki[app.plyIdx];
                                    }
                                    else if( app.msg_cmd_str == "MAPOBJCLR" )/* 上レイヤーの文字ブロックの削除 */
                                    {
                                        // MAPOBJCLR calls map_top_obj_init, and its number is not
                                        // used.
                                        map_top_obj_init(app);
                                    }
                                    ace_soubi_hensu_chk(app);
                                }
                            }
                            // Once ')' ends the commands, i moves to the last character read.
                            i = app.str_num_idx -1;
                            break;
                        case 'V':/* バイブ */
                            // %VNN takes a two-digit time and acts once until mes_vib_flg is
                            // cleared.
                            if( put_cnt >= 65534 )
                            {
                                // The two digits start right after V. The i++ below, with the
                                // shared one, steps over both.
                                num = int.Parse(menustr.Substring(i,2));
                                if( app.mes_vib_flg == 0 )
                                {
                                    vib_time_set(app, num);
                                    app.mes_vib_flg = 1;
                                }
                            }
                            i++;
                            break;
                        case 'X':/* 注視先変更 */
                            // The digit after X picks the mode, and str_num is the character after
                            // that digit.
                            num = int.Parse(menustr.Substring(i,1));
                            str_num = menustr.Substring(i + 1, 1);
                            // %X0 splits the screen between two characters, 0 and 1 by default or
                            // a and b with %X0(a,b). Any other digit follows one character, 0 by
                            // default or c with %Xn(c).
                            switch( num )
                            {
                            case 0:
                                int[] numarray = new int[2];
                                numarray[0] = 0;
                                numarray[1] = 1;
                                if( str_num == "(" )
                                {
                                    // Reading starts at i + 2, past the digit and the '('.
                                    app.str_num_idx = i+2;
                                    numarray[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    numarray[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    i = app.str_num_idx -1;
                                }
                                // The views are rebuilt only when the split or its characters
                                // differ from scr_hensu[451..453].
                                if( app.scr_hensu[451] == 0 || app.scr_hensu[452] != numarray[0] || app.scr_hensu[453] != numarray[1] )
                                {
                                    // v2_scr_cnt_set gets 1 for the split view and 0 for the
                                    // single view.
                                    v2_scr_cnt_set(app, 1);
                                    // Widths are counted in 60 px tiles rounded up, and each half
                                    // gets (tiles + 1) / 2. Example: 960 px gives 16 tiles and 8
                                    // per half; 540 px gives 9 rows.
                                    v2_scr_data_set(app, 0,numarray[0],0,0,((short)((screen_width+59)/60)+1)/2,(short)((screen_height+59)/60));
                                    // The second view gets 140 as its third argument where the
                                    // first gets 0. Both take the same tile counts.
                                    v2_scr_data_set(app, 1,numarray[1],140,0,((short)((screen_width+59)/60)+1)/2,(short)((screen_height+59)/60));
                                    char_view_change(app, numarray[0]);
                                    char_view_change(app, numarray[1]);
                                    // Rebuilding the split also unlocks the view through
                                    // scr_flg[405].
                                    app.scr_flg[405] = 0;
                                    app.map_rewrite_flg = 1;
                                }
                            break;
                            default:
                                num = 0;
                                if( str_num == "(" )
                                {
                                    app.str_num_idx = i+2;
                                    num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    i = app.str_num_idx -1;
                                }
                                // A single view is rebuilt when a split was active or a different
                                // character is followed.
                                if( app.scr_hensu[451] != 0 || app.scr_hensu[452] != num )
                                {
                                    v2_scr_cnt_set(app, 0);
                                    // The single view gets the full tile counts, for example 16 ×
                                    // 9 on a 960 × 540 screen.
                                    v2_scr_data_set(app, 0,num,0,0,(short)((screen_width+59)/60),(short)((screen_height+59)/60));
                                    char_view_change(app, num);
                                    app.map_rewrite_flg = 1;
                                }
                            break;
                            }
                            break;
                        case 'e':
                            // Any %e makes the call return 1.
                            ret_code = 1;
                            str_num = menustr.Substring(i,1);
                            // %e takes five numbers. A second or third number of -1 means the x or
                            // y saved by SAVPOS.
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx -1;
                                // num and num3 are the second and third numbers. A -1 in either is
                                // replaced before they are checked further.
                                if( num == -1 )
                                {
                                    num = app.scr_hensu[426];
                                }
                                if( num3 == -1 )
                                {
                                    num3 = app.scr_hensu[427];
                                }
                                // Each %e occurrence runs once, tracked through tefe_set_flg and
                                // tefe_set_cnt.
                                if( put_cnt >= 65534 && ( app.tefe_set_flg & 1 << app.tefe_set_cnt ) == 0 )
                                {
                                    // Effect id 9999 releases lock slot num5, counted from 1, so
                                    // num5 must be at least 1. It kills that effect, zeroes
                                    // shared_data.back_shake and frees the slot. Any other id with
                                    // a slot above 0 records battle_efe_idx in that slot.
                                    if( num2 == 9999 )
                                    {
                                        // Example: num5 of 2 frees tefe_lock_tbl[1].
                                        if( app.tefe_lock_tbl[num5-1] >= 0 )
                                        {
                                            efe_kill(app.tefe_lock_tbl[num5-1]);
                                            shared_data.back_shake = 0;
                                            app.tefe_lock_tbl[num5-1] = -1;/* ロック解除 */
                                            // tefe_lock_cnt rises by one for every lock recorded
                                            // and falls by one for every lock released.
                                            app.tefe_lock_cnt--;
                                        }
                                    }
                                    else if( num5 > 0 )
                                    {
                                        // battle_efe_idx is recorded as it stands when %e runs.
                                        app.tefe_lock_tbl[num5-1] = app.battle_efe_idx;
                                        app.tefe_lock_cnt++;
                                    }
                                    // The occurrence is marked done even when nothing changed, for
                                    // example with a slot of 0.
                                    app.tefe_set_flg |= 1 << app.tefe_set_cnt;
                                    app.tefe_set_cnt++;
                                }
                            }
                            break;
                        case 't':
                            app.str_num_idx = i+1;
                            // %t(...) warps. Unless a token says otherwise, the target is map 207
                            // at the player's current tile and facing.
                            warp_map = 207;
                            // Example: a player at x 270 is on tile 4, because integer division
                            // drops the 30 px.
                            warp_x = app.gchr_x[app.plyIdx] / 60;
                            warp_y = app.gchr_y[app.plyIdx] / 60;
                            num4 = num5 = 0;
                            // num holds the facing, which starts as the player's own.
                            num = app.gchr_muki[app.plyIdx];
                            app.str_end_cod = '\0';
                            while( app.str_end_cod != ')' )
                            {
                                // Each token begins with one letter read here. The same field also
                                // serves as the loop's end check.
                                app.str_end_cod = menustr[app.str_num_idx];
                                app.str_num_idx++;
                                // X and Y give a tile plus an optional fraction turned into
                                // pixels; str_num_dec 5 with str_num_car 10 adds 30 px. R, U, L
                                // and D set facing 0, 1, 2 and 3.
                                switch( app.str_end_cod )
                                {
                                    case 'X':
                                        warp_x = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        num4 = app.str_num_dec * 60 / app.str_num_car;
                                    break;
                                    case 'Y':
                                        warp_y = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        num5 = app.str_num_dec * 60 / app.str_num_car;
                                    break;
                                    case 'R':
                                        num = 0;
                                        // R, U, L and D consume the next character as the
                                        // terminator, so a ')' right after them ends the loop.
                                        app.str_end_cod = menustr[app.str_num_idx];
                                        app.str_num_idx++;
                                    break;
                                    case 'U':
                                        num = 1;
                                        app.str_end_cod = menustr[app.str_num_idx];
                                        app.str_num_idx++;
                                    break;
                                    case 'L':
                                        num = 2;
                                        app.str_end_cod = menustr[app.str_num_idx];
                                        app.str_num_idx++;
                                    break;
                                    case 'D':
                                        num = 3;
                                        app.str_end_cod = menustr[app.str_num_idx];
                                        app.str_num_idx++;
                                    break;
                                    default:
                                        // Letters not handled above are skipped one at a time with
                                        // no effect.
                                        switch(app.str_end_cod)
                                        {
                                        case '0':
                                            // The character after the '0' is saved before the
                                            // number is read.
                                            char str_num_num = menustr[app.str_num_idx];
                                            // A token that begins with '0' followed by 'x' is read
                                            // from its leading '0' and becomes the map.
                                            num3 = str_num_get(app, menustr, app.str_num_idx-1, ",)");
                                            if( str_num_num == 'x' )
                                            {
                                                warp_map = num3;
                                            }
                                        break;
                                        }
                                    break;
                                }
                            }
                            // i moves to the ')' that ended the code.
                            i = app.str_num_idx -1;
                            // The warp is requested once, guarded by mes_worp_flg, and only in
                            // passes with put_cnt of 65534 or more.
                            if( put_cnt >= 65534 && app.mes_worp_flg == 0 )
                            {
                                // Position is tile × 60 plus the fraction offset. Example: tile 4
                                // with 30 px gives 270.
                                app.worpPosX = warp_x*60+num4;
                                app.worpPosY = warp_y*60+num5;
                                app.worpMuki = (sbyte)num;
                                app.worpMap = warp_map;
                                // worpFlg 2 is the plain request. The escape path below changes it
                                // to 4.
                                app.worpFlg = 2;
                                app.mes_worp_flg = 1;
                                // With scr_flg[22] at 1 the target comes from row scr_hensu[421]
                                // of map_escape_tbl. A first column of 9999 points at rows of
                                // map_escape_ex_tbl, and the row whose index + 1 equals
                                // scr_hensu[429], set by ESCNUM, is used.
                                if( app.scr_flg[22] == 1 ) /* 戦闘から1歩戻る */
                                {
                                    if( map_escape_tbl[app.scr_hensu[421]][0] == 9999 )
                                    {
                                        k = map_escape_tbl[app.scr_hensu[421]][1];
                                        // The search covers map_escape_tbl[row][2] rows of
                                        // map_escape_ex_idx_tbl, starting at index k.
                                        for( num2 = 0 ; num2 < map_escape_tbl[app.scr_hensu[421]][2] ; num2++ )
                                        {
                                            if( map_escape_ex_idx_tbl[k + num2] + 1 == app.scr_hensu[429] )
                                            {
                                                break;
                                            }
                                        }
                                        if( num2 < map_escape_tbl[app.scr_hensu[421]][2] )
                                        {
                                            // Map numbers taken from the escape tables are shifted
                                            // left by two when stored in worpMap, and their
                                            // positions are tiles × 60.
                                            app.worpMap = map_escape_ex_tbl[ k + num2][0] << 2;
                                            app.worpPosX = map_escape_ex_tbl[ k + num2][1] * 60;
                                            app.worpPosY = map_escape_ex_tbl[ k + num2][2] * 60;
                                            if( map_escape_ex_tbl[ k + num2][3] >= 0 )
                                            {
                                                // A non-negative fourth column replaces
                                                // scr_hensu[421] with the next row to use.
                                                app.scr_hensu[421] = map_escape_ex_tbl[ k + num2][3];
                                                if( app.scr_hensu[421] <= 8 || app.scr_hensu[421] == 17 )/* 8マスか城  脱出の復活地点はこの２つのみ */
                                                {
                                                    // Only rows 1–8 and 17 are copied into 1275. Row 0
                                                    // passes the first test but not this one.
                                                    if( app.scr_hensu[421] > 0 )
                                                    {
                                                        app.scr_hensu[1275] = app.scr_hensu[421];
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When no row matches, the player stays where it
                                            // stands on the current map.
                                            app.worpPosX = app.gchr_x[app.plyIdx];
                                            app.worpPosY = app.gchr_y[app.plyIdx];
                                            app.worpMuki = app.gchr_muki[app.plyIdx];
                                            app.worpMap = app.scr_hensu[460] << 2;
                                        }
                                    }
                                    else
                                    {
                                        // Without 9999, the row itself holds the map, x, y and the
                                        // next row.
                                        app.worpMap = map_escape_tbl[app.scr_hensu[421]][0] << 2;
                                        app.worpPosX = map_escape_tbl[app.scr_hensu[421]][1] * 60;
                                        app.worpPosY = map_escape_tbl[app.scr_hensu[421]][2] * 60;
                                        if( map_escape_tbl[app.scr_hensu[421]][3] >= 0 )
                                        {
                                            app.scr_hensu[421] = map_escape_tbl[app.scr_hensu[421]][3];
                                            if( app.scr_hensu[421] <= 8 || app.scr_hensu[421] == 17 )/* 8マスか城  脱出の復活地点はこの２つのみ */
                                            {
                                                if( app.scr_hensu[421] > 0 )
                                                {
                                                    app.scr_hensu[1275] = app.scr_hensu[421];
                                                }
                                            }
                                        }
                                    }
                                    app.worpFlg = 4;
                                    // scr_flg[22] moves from 1 to 2, so a later %t takes this path
                                    // only after it is set back to 1.
                                    app.scr_flg[22] = 2;
                                }
                                else if( app.scr_flg[62] != 0 )
                                {
                                    // With scr_flg[62] or scr_flg[13] set, the place saved by
                                    // SAVPOS replaces the parsed one.
                                    app.worpPosX = app.scr_hensu[426];
                                    app.worpPosY = app.scr_hensu[427];
                                    app.worpMuki = (sbyte)app.scr_hensu[428];
                                    // scr_flg[22] becomes 3 on this path, while scr_flg[62] stays
                                    // as it is.
                                    app.scr_flg[22] = 3;
                                }
                                else if( app.scr_flg[13] != 0 )
                                {
                                    app.worpPosX = app.scr_hensu[426];
                                    app.worpPosY = app.scr_hensu[427];
                                    app.worpMuki = (sbyte)app.scr_hensu[428];
                                    // scr_flg[13] is cleared after one use.
                                    app.scr_flg[13] = 0;
                                }
                                // A scr_hensu[436] other than 9999 fires that event together with
                                // the warp.
                                if( app.scr_hensu[436] != 9999 ) /* ワープと同時に指定イベント発生 */
                                {
                                    // The event is raised in the same pass that requests the warp.
                                    flg_eve_sys_set(app, app.scr_hensu[436]);
                                }
                            }
                            break;
                        case 'a':
                            num = 0;
                            // The 't' test looks two characters past the code letter. When it
                            // matches, reading skips the 't' and the character after it.
                            app.str_num_idx = i+1;
                            num4 = 0;
                            // %at(c,z) starts a hop for character c, and %a(c,oy,t) sets a y
                            // offset with its timer. Missing numbers read as -9999.
                            if( menustr[app.str_num_idx] == 't' )
                            {
                                num = 1;
                                app.str_num_idx += 2;
                            }
                            // A missing number reads as -9999, and the check below needs the first
                            // one.
                            num2 = str_num_get(app, menustr, app.str_num_idx, ",)",-9999);
                            num3 = str_num_get(app, menustr, app.str_num_idx, ",)",-9999);
                            if( num == 0 )
                            {
                                num4 = str_num_get(app, menustr, app.str_num_idx, ",)",-9999);
                            }
                            // %a acts only in the draw_y pass and only when a character number was
                            // given.
                            if( draw_y != 0 )
                            {
                                if( num2 != -9999 )
                                {
                                    if( num != 0 )
                                    {
                                        app.gchr_old_z[num2] = 30;
                                        // old_z 30 selects row 3 of pyon_spd_tbl for the starting
                                        // z value.
                                        num6 = app.gchr_old_z[num2] / 10;
                                        app.gchr_object_z[num2] = (int)(app.gchr_make_z[num2] = (int)(pyon_spd_tbl[num6][0]));
                                        // The hop starts with gchr_bef_z 0, gchr_rot_add_frame 1
                                        // and gchr_rot_add_frame_add 0.
                                        app.gchr_bef_z[num2] = 0;
                                        app.gchr_rot_add_frame[num2] = 1;
                                        app.gchr_rot_add_frame_add[num2] = 0;
                                    }
                                    else
                                    {
                                        // The offset and its timer are stored as short and sbyte.
                                        app.gchr_ofy[num2] = (short)num3;
                                        app.gchr_ofy_tim[num2] = (sbyte)num4;
                                    }
                                }
                            }
                            i = app.str_num_idx-1;
                            break;
                        case 'm':
                            // All counters are reset for the script. num9 counts waypoints, num8
                            // marks +E, num6 the move action, num4 the loop, num13 an offset-only
                            // script, and num the PC follow-up.
                            num = 0;
                            num3 = 0;
                            app.str_num_idx = i;
                            num8 = num9 = 0;
                            num4 = num6 = 0;
                            num10 = num11 = num12 = 0;
                            num13 = 0;
                            // %mw(n) sets scr_msg_wait_time, but only in the draw_y pass. Any
                            // other %m is a movement script for the character whose number comes
                            // before '('.
                            if( app.str_num_idx+1 < num7 && menustr.Substring(app.str_num_idx+1, 1) == "w" )
                            {
                                // The w test looks at the second character after the code letter,
                                // and reading starts just past that w.
                                app.str_num_idx += 2;
                                if( draw_y != 0 )
                                {
                                    app.scr_msg_wait_time = str_num_get(app, menustr, app.str_num_idx, ")");
                                }
                                i = app.str_num_idx -1;
                            }
                            else
                            {
                                // The character number is read from right after the code up to
                                // '(', which is consumed.
                                num2 = str_num_get(app, menustr, app.str_num_idx, "(");
                                // A character number of 255 stands for wk_scr_gosub_chr, the
                                // character given to the last %Z.
                                if( num2 == 255 )
                                {
                                    num2 = app.wk_scr_gosub_chr;
                                }
                                bool moveFlag = true;
                                while( moveFlag == true )
                                {
                                    // The first waypoint starts from the character's current place
                                    // and speed. 210–219 are battle-order positions, 220–223 are
                                    // battle slots, 200 and 201 are the camera, and any other
                                    // number is a map character. Later waypoints start from the
                                    // previous one.
                                    if( num9 == 0 )
                                    {
                                        if( num2 >= 210 && num2 <= 223 )
                                        {
                                            if( num2 < 220 )
                                            {
                                                // For 210–219, btl_narabi_idx_get turns the order
                                                // position into a battle slot. num3 keeps that slot
                                                // for the 255 case of X and Y.
                                                num3 = btl_narabi_idx_get(app, num2 - 210);
                                            }
                                            else
                                            {
                                                num3 = num2 - 220;
                                            }
                                            app.wk_move_pos_x[num9] = app.btl_chr_cen_x[num3];
                                            app.wk_move_pos_y[num9] = app.btl_chr_cen_y[num3];
                                            app.wk_move_spd[num9] = 8;
                                        }
                                        else if( num2 == 200 || num2 == 201 ) /* カメラ使用は小窓対応しない(してもバグるだけなのでやらない)、飛び出す前に指定オンリー */
                                        {
                                            app.wk_move_pos_x[num9] = (short)app.v2_scr_x[0];
                                            app.view_object_x = app.view_x = (short)app.v2_scr_x[0];
                                            app.wk_move_pos_y[num9] = (short)app.v2_scr_y[0];
                                            app.view_object_y = app.view_y = (short)app.v2_scr_y[0];
                                            // The camera's speed is 60 divided by cel_move_cnt in
                                            // integer arithmetic. For example, 4 gives 15.
                                            app.wk_move_spd[num9] = (short)(60/cel_move_cnt);
                                        }
                                        else
                                        {
                                            app.wk_move_pos_x[num9] = app.gchr_x[num2];
                                            app.wk_move_pos_y[num9] = app.gchr_y[num2];
                                            app.wk_move_spd[num9] = app.gchr_bas_spd[num2];
                                        }
                                    }
                                    else
                                    {
                                        // Position and speed carry over, so relative moves build
                                        // on the previous waypoint.
                                        app.wk_move_pos_x[num9] = app.wk_move_pos_x[num9-1];
                                        app.wk_move_pos_y[num9] = app.wk_move_pos_y[num9-1];
                                        app.wk_move_spd[num9] = app.wk_move_spd[num9-1];
                                    }
                                    // Every other waypoint field is reset here, so a token affects
                                    // only the waypoint whose brackets contain it.
                                    app.wk_move_muki[num9] = 255/2;
                                    // The line above starts wk_move_muki at 127, which is 255 / 2
                                    // in integer arithmetic. A bare R, U, L or D replaces it with
                                    // 0 to 3.
                                    app.wk_move_ang[num9] = 0;
                                    app.wk_move_wait[num9] = 0;
                                    app.wk_move_jmp[num9] = 0;
                                    app.wk_move_flg_set[num9] = app.wk_move_flg_clr[num9] = 0;
                                    app.wk_move_pyon_cnt[num9] = 0;
                                    app.wk_move_pyon_rot[num9] = 0;
                                    app.wk_move_pyon_rot_frame[num9] = 0;
                                    app.wk_move_draw_ofx[num9] = 0;
                                    app.wk_move_draw_ofy[num9] = 0;
                                    app.wk_move_ang_cnt[num9] = 0;
                                    app.wk_move_pru_cnt[num9] = 0;
                                    app.wk_move_efe_para[num9][0] = 0;
                                    app.wk_move_snd_para[num9][0] = 99;
                                    app.wk_move_alpha[num9] = -1;
                                    app.wk_move_alpha_time[num9] = 0;
                                    app.wk_move_blend_add[num9] = -1;
                                    app.wk_move_blend_add_cnt[num9] = 0;
                                    app.wk_move_blend_add_time[num9] = 0;
                                    app.wk_move_pos_z[num9] = 0;
                                    app.wk_move_zspd[num9] = 1;
                                    // These loops run once, so only entry 0 of each parameter list
                                    // is reset.
                                    for( kk = 0 ; kk < 1 ; kk++ )
                                    {
                                        app.wk_move_fset_para[num9][kk][0] = -1;
                                        app.wk_move_hset_para[num9][kk][0] = -1;
                                    }
                                    num10 = 0;
                                    num12 = 0;
                                    for( kk = 0 ; kk < 1 ; kk++ )
                                    {
                                        app.wk_move_cmd_para[num9][kk][0] = 0;
                                    }
                                    num11 = 0;
                                    // A pattern number of -1 stays unless a PT token sets one.
                                    app.wk_move_ptn_num[num9] = -1;
                                    // A PC token makes the outer loop come back with num set. That
                                    // adds one more waypoint at the offset origin with the jump
                                    // flag, and reads no tokens for it because str_end_cod is
                                    // still ')'.
                                    if( num != 0 )
                                    {
                                        num = 0;
                                        app.wk_move_pos_x[num9] = 0;
                                        app.wk_move_pos_y[num9] = 0;
                                        app.wk_move_jmp[num9] = 1;
                                    }
                                    else
                                    {
                                        app.str_end_cod = '\0';
                                    }
                                    // Tokens are read until one leaves ')' in str_end_cod. A token
                                    // that ends on ',' lets the next one follow.
                                    while( app.str_end_cod != ')' )
                                    {
                                        str_num = menustr.Substring(app.str_num_idx,1);
                                        app.str_num_idx++;
                                        // Characters that match no case are skipped one at a time.
                                        switch( str_num[0] )
                                        {
                                        case 'V':
                                            str_num = menustr.Substring(app.str_num_idx,1);
                                            app.str_num_idx++;
                                            // The number follows the direction letter. For
                                            // example, VR2 reads 2.
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            switch( str_num[0] )
                                            {
                                            case 'R':
                                                // VR, VL, VU and VD place the point n tiles beyond a
                                                // screen edge. Right and down count from the far
                                                // edge; left and up start one tile before the near
                                                // edge. Example: VL1 with scr_x 600 gives x 480.
                                                app.wk_move_pos_x[num9] = (short)(app.scr_x +app.scr_put_dot_size_x);
                                                app.wk_move_pos_x[num9] += (short)(num5 * 60);
                                                app.wk_move_pos_x[num9] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                            break;
                                            case 'L':
                                                app.wk_move_pos_x[num9] = (short)(app.scr_x - 60);
                                                app.wk_move_pos_x[num9] -= (short)(num5 * 60);
                                                app.wk_move_pos_x[num9] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                            break;
                                            case 'U':
                                                app.wk_move_pos_y[num9] = (short)(app.scr_y - 60);
                                                app.wk_move_pos_y[num9] -= (short)(num5 * 60);
                                                app.wk_move_pos_y[num9] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                            break;
                                            case 'D':
                                                app.wk_move_pos_y[num9] = (short)(app.scr_y +app.scr_put_dot_size_y);
                                                app.wk_move_pos_y[num9] += (short)(num5 * 60);
                                                app.wk_move_pos_y[num9] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                            break;
                                            }
                                        break;
                                        case 'G':
                                            str_num = menustr.Substring(app.str_num_idx,1);
                                            app.str_num_idx++;
                                            // G sets a facing code: R is 1, U 0, L 3 and D 2. GM
                                            // followed by a direction gives 5, 4, 7 and 6 in the
                                            // same order. An optional count may follow.
                                            switch( str_num[0] )
                                            {
                                            case 'R':
                                                app.wk_move_ang[num9] = 1;
                                            break;
                                            case 'U':
                                                app.wk_move_ang[num9] = 0;
                                            break;
                                            case 'L':
                                                app.wk_move_ang[num9] = 3;
                                            break;
                                            case 'D':
                                                app.wk_move_ang[num9] = 2;
                                            break;
                                            case 'M':
                                                str_num = menustr.Substring(app.str_num_idx,1);
                                                app.str_num_idx++;
                                                switch( str_num[0] )
                                                {
                                                case 'R':
                                                    app.wk_move_ang[num9] = 5;
                                                break;
                                                case 'U':
                                                    app.wk_move_ang[num9] = 4;
                                                break;
                                                case 'L':
                                                    app.wk_move_ang[num9] = 7;
                                                break;
                                                case 'D':
                                                    app.wk_move_ang[num9] = 6;
                                                break;
                                                }
                                            break;
                                            }
                                            // A count is read only when the next character is
                                            // neither ',' nor ')'.
                                            if( menustr[app.str_num_idx] != ',' && menustr[app.str_num_idx] != ')' )
                                            {
                                                app.wk_move_ang_cnt[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            }
                                            else
                                            {
                                                // Without a count, the terminator is consumed
                                                // directly.
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                        break;
                                        case 'X':
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            // For battle characters X and Y are raw pixels. For
                                            // others they are tiles × 60 plus any fraction. The
                                            // value 255 means the player's position, or the battle
                                            // character's centre, less the scroll offset.
                                            if( num2 >= 210 && num2 <= 223 )
                                            {
                                                if( num5 != 255 )
                                                {
                                                    app.wk_move_pos_x[num9] = (short)num5;
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[num9] = (short)(app.btl_chr_cen_x[num3] - app.wk_scr_ofs_x);
                                                }
                                            }
                                            else
                                            {
                                                if( num5 != 255 )
                                                {
                                                    // Example: X3 with str_num_dec 5 and str_num_car 10
                                                    // gives 180 + 30 = 210.
                                                    app.wk_move_pos_x[num9] = (short)(num5*60);
                                                    app.wk_move_pos_x[num9] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[num9] = (short)(app.gchr_x[app.plyIdx] - app.wk_scr_ofs_x);
                                                }
                                            }
                                        break;
                                        case 'Y':
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if( num2 >= 210 && num2 <= 223 )
                                            {
                                                if( num5 != 255 )
                                                {
                                                    app.wk_move_pos_y[num9] = (short)num5;
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_y[num9] = (short)(app.btl_chr_cen_y[num3] - app.wk_scr_ofs_y);
                                                }
                                            }
                                            else
                                            {
                                                if( num5 != 255 )
                                                {
                                                    app.wk_move_pos_y[num9] = (short)(num5*60);
                                                    app.wk_move_pos_y[num9] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_y[num9] = (short)(app.gchr_y[app.plyIdx] - app.wk_scr_ofs_y);
                                                }
                                            }
                                        break;
                                        case 'S':
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            // S replaces the speed carried over from the previous
                                            // waypoint.
                                            app.wk_move_spd[num9] = (short)num5;
                                        break;
                                        case 'W':
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            // W sets this waypoint's wait. An f token sets it to
                                            // -1 instead.
                                            app.wk_move_wait[num9] = (short)num5;
                                        break;
                                        case 'f':
                                            // f(alpha[,time]) uses time 20 when the second number
                                            // is left out, and sets the waypoint's wait to -1.
                                            fade_alpha = fade_time = -1;
                                            // The character right after f is skipped before the
                                            // numbers are read.
                                            app.str_num_idx++;
                                            fade_alpha = str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
                                            if( fade_alpha != -9999 )
                                            {
                                                fade_time = str_num_get(app, menustr, app.str_num_idx, ",)", -9999);
                                            }
                                            if( fade_alpha != -9999 )
                                            {
                                                if( fade_time == -9999 )
                                                {
                                                    fade_time = 20;
                                                }
                                                // The wait becomes -1 whenever an alpha is given.
                                                app.wk_move_wait[num9] = -1;
                                                app.wk_move_alpha[num9] = (sbyte)fade_alpha;
                                                app.wk_move_alpha_time[num9] = (sbyte)fade_time;
                                            }
                                        break;
                                        case 'R':
                                            // R, U, L and D followed by a number move the point by
                                            // that many tiles. Without a number they lock the
                                            // facing instead.
                                            if( menustr[app.str_num_idx] != ',' && menustr[app.str_num_idx] != ')' )
                                            {
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                // The move is relative to the point so far, which
                                                // began at the previous waypoint.
                                                app.wk_move_pos_x[num9] += (short)(num5 * 60);
                                                app.wk_move_pos_x[num9] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[num9] = 0;/* 右の時に横向き固定に */
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                        break;
                                        case 'U':
                                            if( menustr[app.str_num_idx] != ',' && menustr[app.str_num_idx] != ')' )
                                            {
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_y[num9] -= (short)(num5 * 60);
                                                app.wk_move_pos_y[num9] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[num9] = 1;/* 上の時に向き固定に */
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                        break;
                                        case 'L':
                                            if( menustr[app.str_num_idx] != ',' && menustr[app.str_num_idx] != ')' )
                                            {
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_x[num9] -= (short)(num5 * 60);
                                                app.wk_move_pos_x[num9] -= (short)(app.str_num_dec * 60 / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[num9] = 2;/* 左の時に横向き固定に */
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                        break;
                                        case 'D':
                                            if( menustr[app.str_num_idx] != ',' && menustr[app.str_num_idx] != ')' )
                                            {
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_y[num9] += (short)(num5 * 60);
                                                app.wk_move_pos_y[num9] += (short)(app.str_num_dec * 60 / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[num9] = 3;/* 下の時に向き固定に */
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                        break;
                                        case 'F':
                                            // F jumps to the place stored at 1272/1273, faces
                                            // scr_hensu[477] and sets quick_save_flg. For the
                                            // camera it also lets the view go past the map edge.
                                            app.wk_move_pos_x[num9] = (short)(app.scr_hensu[1272] - app.wk_scr_ofs_x);
                                            app.wk_move_pos_y[num9] = (short)(app.scr_hensu[1273] - app.wk_scr_ofs_y);
                                            app.wk_move_muki[num9] = (sbyte)app.scr_hensu[477];
                                            app.wk_move_jmp[num9] = 1;
                                            app.str_end_cod = menustr[app.str_num_idx];
                                            app.str_num_idx++;
                                            app.quick_save_flg = 2;
                                            if( num2 == 200 || num2 == 201 )/* カメラなら画面端に行ってもいいように許可 */
                                            {
                                                app.map_jamp_flg = true;
                                            }
                                        break;
                                        case 'J':
                                            // J marks a jump without changing the point, and it
                                            // takes no number.
                                            app.wk_move_jmp[num9] = 1;
                                            app.str_end_cod = menustr[app.str_num_idx];
                                            app.str_num_idx++;
                                            app.quick_save_flg = 2;
                                            if( num2 == 200 || num2 == 201 )/* カメラなら画面端に行ってもいいように許可 */
                                            {
                                                app.map_jamp_flg = true;
                                            }
                                        break;
                                        case 'T':
                                            // T 1 sets SYS_KEY_BUTTON_ON in the set mask. Any
                                            // other number puts it in the clear mask.
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (num5 == 1)
                                            {
                                                app.wk_move_flg_set[num9] |= (int)SYS_KEY_BUTTON_ON;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[num9] |= (int)SYS_KEY_BUTTON_ON;
                                            }
                                        break;
                                        case 'P':
                                            str_num = menustr.Substring(app.str_num_idx,1);
                                            if( str_num == "T" ) /* 停止アニメーション番号 */
                                            {
                                                // The character after PT is read as the pattern
                                                // number.
                                                app.str_num_idx++;
                                                app.wk_move_ptn_num[num9] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            }
                                            else if( str_num == "C" ) /* 動かないアニメーション */
                                            {
                                                // PC keeps the point where it is when written PCN,
                                                // and puts it on the player otherwise.
                                                num = 1;
                                                // str_num_idx still points at 'C', so the N test
                                                // looks one ahead.
                                                if( menustr[app.str_num_idx+1] == 'N' )
                                                {
                                                    app.str_num_idx++;
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[num9] = (short)(app.gchr_x[app.plyIdx] - app.wk_scr_ofs_x);
                                                    app.wk_move_pos_y[num9] = (short)(app.gchr_y[app.plyIdx] - app.wk_scr_ofs_y);
                                                }
                                                // This steps past 'C', or past 'N', and then
                                                // consumes the terminator.
                                                app.str_num_idx++;
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            else if( str_num == "O" ) /* 座標無視動かないアニメーション */
                                            {
                                                // PO always puts the point on the player, less the
                                                // scroll offset, and marks it as a jump.
                                                app.wk_move_pos_x[num9] = (short)(app.gchr_x[app.plyIdx] - app.wk_scr_ofs_x);
                                                app.wk_move_pos_y[num9] = (short)(app.gchr_y[app.plyIdx] - app.wk_scr_ofs_y);
                                                app.wk_move_jmp[num9] = 1;
                                                app.str_num_idx++;
                                                app.str_end_cod = menustr[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            else if( str_num == "R" )/* 振動 */
                                            {
                                                app.str_num_idx++;
                                                // PR reads its count directly after the R.
                                                app.wk_move_pru_cnt[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            }
                                            else /* 上下移動回数 */
                                            {
                                                // P with any other letter reads the up-and-down
                                                // count directly, without skipping a character.
                                                app.wk_move_pyon_cnt[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            }
                                        break;
                                        case 'K':
                                            // K and k read one number each, stored as an sbyte.
                                            app.wk_move_pyon_rot[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                        break;
                                        case 'k':
                                            app.wk_move_pyon_rot_frame[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                        break;
                                        case 'Q':
                                            // Q 1 sets the USER_KEY_BUTTON_MAX bits in the set
                                            // mask. Any other number puts them in the clear mask.
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if( num5 == 1 )
                                            {
                                                app.wk_move_flg_set[num9] |= (int)USER_KEY_BUTTON_MAX;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[num9] |= (int)USER_KEY_BUTTON_MAX;
                                            }
                                        break;
                                        case 'C':
                                            // C works the same way with bit 32.
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if( num5 == 1 )
                                            {
                                                app.wk_move_flg_set[num9] |= (int)32;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[num9] |= (int)32;
                                            }
                                        break;
                                        case 'A':
                                            // AL sets an alpha of 0..100 and AS a time of 0 or
                                            // more. AAN, AAC and AAS set the blend value, count
                                            // and time in the same way.
                                            str_num = menustr.Substring(app.str_num_idx,1);
                                            if( str_num == "L" )
                                            {
                                                app.str_num_idx++;
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                // Example: AL150 stores 100, and AL-5 stores 0.
                                                if( num5 > 100 )
                                                {
                                                    num5 = 100;
                                                }
                                                else if( num5 < 0 )
                                                {
                                                    num5 = 0;
                                                }
                                                app.wk_move_alpha[num9] = (sbyte)num5;
                                            }
                                            else if( str_num == "S" )
                                            {
                                                app.str_num_idx++;
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if( num5 < 0 )
                                                {
                                                    num5 = 0;
                                                }
                                                app.wk_move_alpha_time[num9] = (sbyte)num5;
                                            }
                                            else if( str_num == "A" )
                                            {
                                                app.str_num_idx++;
                                                str_num = menustr.Substring(app.str_num_idx,1);
                                                if( str_num == "N" )
                                                {
                                                    app.str_num_idx++;
                                                    num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    if( num5 > 100 )
                                                    {
                                                        num5 = 100;
                                                    }
                                                    else if( num5 < 0 )
                                                    {
                                                        num5 = 0;
                                                    }
                                                    app.wk_move_blend_add[num9] = (sbyte)num5;
                                                }
                                                else if( str_num == "C" )
                                                {
                                                    app.str_num_idx++;
                                                    num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    if( num5 < 0 )
                                                    {
                                                        num5 = 0;
                                                    }
                                                    app.wk_move_blend_add_cnt[num9] = (sbyte)num5;
                                                }
                                                else if( str_num == "S" )
                                                {
                                                    app.str_num_idx++;
                                                    num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    if( num5 < 0 )
                                                    {
                                                        num5 = 0;
                                                    }
                                                    app.wk_move_blend_add_time[num9] = (sbyte)num5;
                                                }
                                            }
                                        break;
                                        case 'H':
                                            // H 1 sets bit 0x40000000 in the set mask. Any other
                                            // number clears it.
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (num5 == 1)
                                            {
                                                app.wk_move_flg_set[num9] |= 0x40000000;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[num9] |= 0x40000000;
                                            }
                                        break;
                                        case '*':
                                            str_num = menustr.Substring(app.str_num_idx,1);
                                            // The character after '*' picks the kind of entry.
                                            app.str_num_idx++;
                                            switch( str_num[0] )
                                            {
                                            case 'E':
                                                // *E passes its entry as number 0 with 5 as the last
                                                // argument.
                                                scr_eve_move_para_set(app, menustr, string_ex, str_num[0], num9,0,5);
                                            break;
                                            case 'M':
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                // *M splits one number into two values. Example:
                                                // 1234 gives 12 and 34.
                                                app.wk_move_snd_para[num9][0] = (sbyte)(num5/100 & 0xff);
                                                app.wk_move_snd_para[num9][1] = (sbyte)(num5%100 & 0xff);
                                            break;
                                            case 'D':
                                            case 'U':/* フラグ設定 */
                                                // *D, *U and *F share one entry counter, while *H
                                                // has its own.
                                                scr_eve_move_para_set(app, menustr, string_ex, str_num[0], num9, num10,1);
                                                num10 ++;
                                            break;
                                            case 'F':/* フラグ設定 */
                                                scr_eve_move_para_set(app, menustr, string_ex, str_num[0], num9,num10,2);
                                                num10 ++;
                                            break;
                                            case 'H':/* 変数設定 */
                                                // *H and *F both pass 2 as the last argument but
                                                // keep separate entry counters.
                                                scr_eve_move_para_set(app, menustr, string_ex, str_num[0], num9,num12,2);
                                                num12 ++;
                                            break;
                                            case 'V':/* アニメーション再生時のコマンド */
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                // *V stores the letter 'V' as a number in column 0
                                                // and the value in column 1 of the next command
                                                // entry.
                                                app.wk_move_cmd_para[num9][num11][0] = (short)str_num[0];
                                                app.wk_move_cmd_para[num9][num11][1] = (short)num5;
                                                num11 ++;
                                            break;
                                            }
                                        break;
                                        case 'c':/* アニメーションスクロールオフセットキャラ */
                                            // c, B and b set the scroll offset; B and b are in
                                            // tiles of 60 px. A %m that contains any of them is
                                            // not stored as a movement at all, but the offset
                                            // stays set for later %m codes.
                                            app.wk_scr_ofs_chr = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            // num13 stays set for every later waypoint of the same
                                            // %m.
                                            num13 = 1;
                                        break;
                                        case 'B':/* アニメーションスクロールオフセットX */
                                            app.wk_scr_ofs_x = (short)str_num_get(app, menustr, app.str_num_idx, ",)") * 60;
                                            num13 = 1;
                                        break;
                                        case 'b':/* アニメーションスクロールオフセットY */
                                            app.wk_scr_ofs_y = (short)str_num_get(app, menustr, app.str_num_idx, ",)") * 60;
                                            num13 = 1;
                                        break;
                                        case 'O':/* 座標無視時の描画位置指定(X) */
                                            // O and o are stored as sbyte, so they should lie in
                                            // −128..127.
                                            app.wk_move_draw_ofx[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                        break;
                                        case 'o':/* 座標無視時の描画位置指定(Y) */
                                            app.wk_move_draw_ofy[num9] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                        break;
                                        case 'z':
                                            str_num = menustr.Substring(app.str_num_idx,1);
                                            app.str_num_idx++;
                                            switch( str_num[0] )
                                            {
                                            case 'a':/* 天井の位置 */
                                                // z values are 8.8 fixed point. Example: 1 with
                                                // str_num_dec 5 and str_num_car 10 becomes 256 + 128
                                                // = 384.
                                                app.wk_move_pos_z[num9] = str_num_get(app, menustr, app.str_num_idx, ",)") << 8;
                                                app.wk_move_pos_z[num9] += ((app.str_num_dec << 8) / app.str_num_car);
                                            break;
                                            case 's':/* Ｚ座標移動速度 */
                                                // zs uses the same 8.8 form as za.
                                                app.wk_move_zspd[num9] = str_num_get(app, menustr, app.str_num_idx, ",)") << 8;
                                                app.wk_move_zspd[num9] += ((app.str_num_dec << 8) / app.str_num_car);
                                            break;
                                            }
                                        break;
                                        case 'r':
                                            num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            // r 2 sets 0x10000000, r 1 sets 0x800000, and any
                                            // other value clears both bits.
                                            if( num5 == 2 )
                                            {
                                                app.wk_move_flg_set[num9] |= 0x10000000;
                                            }
                                            else if( num5 == 1 )
                                            {
                                                app.wk_move_flg_set[num9] |= 0x800000;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[num9] |= 0x800000;
                                                app.wk_move_flg_clr[num9] |= 0x10000000;
                                            }
                                        break;
                                        case 'p':
                                            // pr 1 sets 0x1000 and a shake count of 1. p followed
                                            // by another character skips that character and sets
                                            // the sign bit with a count for any non-zero number,
                                            // or clears it for 0.
                                            if( menustr[app.str_num_idx] == 'r' )
                                            {
                                                app.str_num_idx++;
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if( num5 == 1 )
                                                {
                                                    app.wk_move_flg_set[num9] |= 0x1000;
                                                    app.wk_move_pru_cnt[num9] = (sbyte)num5;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[num9] |= 0x1000;
                                                }
                                            }
                                            else
                                            {
                                                app.str_num_idx++;
                                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                if( num5 != 0 )
                                                {
                                                    app.wk_move_flg_set[num9] |= unchecked((int)0x80000000);
                                                    app.wk_move_pyon_cnt[num9] = (sbyte)num5;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[num9] |= unchecked((int)0x80000000);
                                                }
                                            }
                                        break;
                                        }
                                    }
                                    // Only map characters below 190 get the speed check.
                                    if( num2 < 190 )
                                    {
                                        // A waypoint that matches where the character stands may
                                        // keep speed 0.
                                        if( app.wk_move_pos_x[num9] != app.gchr_x[num2] || app.wk_move_pos_y[num9] != app.gchr_y[num2] )
                                        {
                                            // A map character whose waypoint differs from where it
                                            // stands but was given speed 0 gets speed 16.
                                            if( app.wk_move_spd[num9] == 0 )/* 速度0なら速度１に */
                                            {
                                                app.wk_move_spd[num9] = 16;
                                            }
                                        }
                                    }
                                    // A script that set an offset does not add a waypoint, so num9
                                    // stays where it was.
                                    if( num13 == 0 )
                                    {
                                        num9 ++;
                                    }
                                    bool loopFlag = true;
                                    while( loopFlag == true )
                                    {
                                        // After PC, the inner loop ends at once and the outer loop
                                        // runs again to build the extra waypoint.
                                        if( num != 0 )
                                        {
                                            loopFlag = false;
                                        }
                                        else
                                        {
                                            // Reaching the end of the string ends the script.
                                            if( app.str_num_idx >= num7 )
                                            {
                                                moveFlag = loopFlag = false;
                                            }
                                            else
                                            {
                                                str_num = menustr.Substring(app.str_num_idx,1);
                                                // Between groups, "+(" opens another group. "+E",
                                                // "+A" and "+L" each skip four characters: +E marks
                                                // an after-event and a move action, +A a move
                                                // action, and +L a loop. Anything else, or the end
                                                // of the string, ends the script.
                                                if( str_num == "+" )
                                                {
                                                    // The character after '+' decides what follows.
                                                    char zz_str = menustr[app.str_num_idx+1];
                                                    switch(zz_str)
                                                    {
                                                    case '(':
                                                        // "+(" steps past both characters and starts the
                                                        // next waypoint's tokens.
                                                        app.str_num_idx += 2;
                                                        loopFlag = false;
                                                    break;
                                                    case 'E':
                                                        // +E marks both the after-event and the move action.
                                                        num8 = 1;
                                                        app.str_num_idx += 4;
                                                        num6 = 1;
                                                    break;
                                                    case 'A':
                                                        app.str_num_idx += 4;
                                                        num6 = 1;
                                                    break;
                                                    case 'L':
                                                        // +L marks the movement as looping.
                                                        app.str_num_idx += 4;
                                                        num4 = 1;
                                                    break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other character ends the script and is left
                                                    // for the main loop.
                                                    moveFlag = loopFlag = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                // This leaves i just before the first character the script did not
                                // read.
                                i += (app.str_num_idx - i -1);
                                // The movement is stored only in passes with put_cnt of 65534 or
                                // more, and the scroll offset is added back to every waypoint
                                // here. The camera, 200 or 201, also sets scr_flg[405]. Map
                                // characters below 190 have their speed kept in move_chr_spd_mem.
                                if( put_cnt >= 65534 && num13 == 0 )
                                {
                                    // The slot is looked up for the character number plus
                                    // wk_scr_ofs_chr. A negative result drops the script.
                                    move_idx = move_chr_make_idx_get(app, num2 + app.wk_scr_ofs_chr);
                                    if( move_idx >= 0 )
                                    {
                                        if( num8 != 0 )
                                        {
                                            app.move_aft_eve = num2;
                                        }
                                        // move_act_flg is combined with OR, so a later script
                                        // never clears a bit set by an earlier one.
                                        app.move_act_flg |= num6;
                                        // The loop flag is written for every script, so a script
                                        // without +L clears it for that slot.
                                        app.move_lop_flg[move_idx] = num4;
                                        if( num4 != 0 )
                                        {
                                            app.move_lop_chr = num2;
                                        }
                                        // The new movement starts at waypoint 0 with no wait, and
                                        // move_pos_cnt holds how many waypoints were built.
                                        app.move_wait_time[move_idx] = 0;
                                        app.move_pos_idx[move_idx] = 0;
                                        app.move_pos_cnt[move_idx] = num9;
                                        if( num2 == 200 || num2 == 201 )
                                        {
                                            app.scr_flg[405] = 1;
                                        }
                                        else if( num2 + app.wk_scr_ofs_chr < 190 )
                                        {
                                            // Speeds are saved only for map characters below 190.
                                            app.move_chr_spd_mem[move_idx] = app.gchr_spd[num2];
                                        }
                                        // Each waypoint is copied field by field, with the scroll
                                        // offset added back to x and y.
                                        for( num = 0 ; num < num9 ; num++ )
                                        {
                                            app.move_pos_x[move_idx][num] = (short)(app.wk_move_pos_x[num] + app.wk_scr_ofs_x);
                                            app.move_pos_y[move_idx][num] = (short)(app.wk_move_pos_y[num] + app.wk_scr_ofs_y);
                                            app.move_spd[move_idx][num] = app.wk_move_spd[num];
                                            app.move_ang[move_idx][num] = app.wk_move_ang[num];
                                            app.move_ang_cnt[move_idx][num] = app.wk_move_ang_cnt[num];
                                            app.move_muki[move_idx][num] = app.wk_move_muki[num];
                                            app.move_wait[move_idx][num] = app.wk_move_wait[num];
                                            app.move_jmp[move_idx][num] = app.wk_move_jmp[num];
                                            app.move_flg_set[move_idx][num] = app.wk_move_flg_set[num];
                                            app.move_flg_clr[move_idx][num] = app.wk_move_flg_clr[num];
                                            app.move_pyon_cnt[move_idx][num] = app.wk_move_pyon_cnt[num];
                                            app.move_pyon_rot[move_idx][num] = app.wk_move_pyon_rot[num];
                                            app.move_pyon_rot_frame[move_idx][num] = app.wk_move_pyon_rot_frame[num];
                                            app.move_draw_ofx[move_idx][num] = app.wk_move_draw_ofx[num];
                                            app.move_draw_ofy[move_idx][num] = app.wk_move_draw_ofy[num];
                                            app.move_pru_cnt[move_idx][num] = app.wk_move_pru_cnt[num];
                                            app.move_ptn_num[move_idx][num] = app.wk_move_ptn_num[num];
                                            app.move_alpha[move_idx][num] = app.wk_move_alpha[num];
                                            app.move_alpha_time[move_idx][num] = app.wk_move_alpha_time[num];
                                            app.move_blend_add[move_idx][num] = app.wk_move_blend_add[num];
                                            app.move_blend_add_cnt[move_idx][num] = app.wk_move_blend_add_cnt[num];
                                            app.move_blend_add_time[move_idx][num] = app.wk_move_blend_add_time[num];
                                            app.move_pos_z[move_idx][num] = app.wk_move_pos_z[num];
                                            app.move_zspd[move_idx][num] = app.wk_move_zspd[num];
                                            for( kk = 0 ; kk < 7 ; kk++ )
                                            {
                                                app.move_efe_para[move_idx][num][kk] = app.wk_move_efe_para[num][kk];
                                            }
                                            for( kk = 0 ; kk < 2 ; kk++ )
                                            {
                                                app.move_snd_para[move_idx][num][kk] = app.wk_move_snd_para[num][kk];
                                            }
                                            for( jj = 0 ; jj < 1 ; jj++ )
                                            {
                                                for( kk = 0 ; kk < 2 ; kk++ )
                                                {
                                                    app.move_fset_para[move_idx][num][jj][kk] = app.wk_move_fset_para[num][jj][kk];
                                                }
                                                for( kk = 0 ; kk < 2 ; kk++ )
                                                {
                                                    app.move_hset_para[move_idx][num][jj][kk] = app.wk_move_hset_para[num][jj][kk];
                                                }
                                            }
                                            for( jj = 0 ; jj < 1 ; jj++ )
                                            {
                                                for( kk = 0 ; kk < 2 ; kk++ )
                                                {
                                                    app.move_cmd_para[move_idx][num][jj][kk] = app.wk_move_cmd_para[num][jj][kk];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case 'y':/* 所持金 */
                            str_num = menustr.Substring(i,1);
                            // Only %y(n) acts. Without '(', the character after y is skipped.
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx-1;
                                if( put_cnt >= 65534 && app.mes_gold_flg == 0 )
                                {
                                    // hen_gold_add receives the signed amount. One %y runs until
                                    // mes_gold_flg is cleared.
                                    hen_gold_add(app, num);
                                    app.mes_gold_flg = 1;
                                }
                            }
                            break;
                        case 'T':/* 一文字ずつ流されるメッセージ表示 */
                            // %T returns 1 whether or not it is bracketed.
                            ret_code = 1;
                            str_num = menustr.Substring(i,1);
                            if( str_num == "(" )
                            {
                                // %T takes seven numbers, and an eighth only when it is above 0.
                                // Otherwise the scan goes back to just after the seventh number.
                                app.str_num_idx = i+1;
                                num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num6 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                kk = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx-1;
                                num8 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if( num8 > 0 )
                                {
                                    i = app.str_num_idx-1;
                                }
                                else
                                {
                                    app.str_num_idx = i+1;
                                }
                                // Each %T occurrence has its own bit in top_msg_set_flg.
                                if( put_cnt >= 65534 && ( app.top_msg_set_flg & 1 << app.top_msg_set_cnt ) == 0 )
                                {
                                    // Each %T occurrence fills a free top_msg_tbl row once. Column
                                    // 2 holds the row's own index, and columns 6 and 7 both start
                                    // at the seventh number. Nothing is queued when no row is
                                    // free.
                                    k = get_top_msg_idx(app);
                                    if( k >= 0 )
                                    {
                                        // Columns 0 and 1 take the first two numbers, and columns
                                        // 3 to 5 the fourth to sixth.
                                        app.top_msg_tbl[k][0] = (short)num2;
                                        app.top_msg_tbl[k][1] = (short)num;
                                        app.top_msg_tbl[k][2] = (short)k;
                                        app.top_msg_tbl[k][3] = (short)num4;
                                        app.top_msg_tbl[k][4] = (short)num5;
                                        app.top_msg_tbl[k][5] = (short)num6;
                                        app.top_msg_tbl[k][6] = app.top_msg_tbl[k][7] = (short)kk;
                                        app.top_msg_tbl[k][8] = (short)num8;
                                        app.top_msg_tbl_cnt ++;
                                        app.top_msg_set_flg |= 1 << app.top_msg_set_cnt;
                                        app.top_msg_set_cnt++;
                                        // key_zero_cnt_time is reset and not_key_zero_cnt_time set
                                        // to 200 each time a row is queued.
                                        app.key_zero_cnt_time = 0;
                                        app.not_key_zero_cnt_time = 200;
                                    }
                                }
                            }
                            break;
                        case 'd':/* 改ページ */
                            // %d sets gamPha to 5 in every pass, letter-limited ones included.
                            app.gamPha = 5;
                            break;
                        case 'O':/* 文字の大きさ変更 */
                            str_num = menustr.Substring(i,1);
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                // %O(n) reads one number and passes it to setFont with 0.
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if( put_cnt != 65534 )
                                {
                                    setFont(0,num);
                                }
                                i = app.str_num_idx -1;
                            }
                            break;
                        case 'L':/* X座標左補正 */
                            str_num = menustr.Substring(i,1);
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                // The number is read in every pass, but stored only outside the
                                // silent pass.
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if( put_cnt != 65534 )
                                {
                                    // %L(n) moves icons left by n through cur_ofs_x; here only the
                                    // %C7 icon reads it.
                                    app.cur_ofs_x = (short)(num * -1);
                                }
                                i = app.str_num_idx -1;
                            }
                            break;
                        case 'p':
                            str_num = menustr.Substring(i,1);
                            if( str_num == "(" )
                            {
                                app.str_num_idx = i+1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                num2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                if( put_cnt >= 65534 )
                                {
                                    // %p(x,y) stores the window position and moves drawing there,
                                    // with y measured from 494 + screen_ofy. It acts only in
                                    // passes with put_cnt of 65534 or more.
                                    app.scr_msg_user_x = num;
                                    app.scr_msg_user_y = num2;
                                    // x moves, but line_x does not, so a line break returns to the
                                    // old left margin.
                                    x = num;
                                    // Example: %p(40,10) with screen_ofy 0 moves drawing to x 40,
                                    // y 504.
                                    y = 494 + screen_ofy + num2;
                                }
                                i = app.str_num_idx -1;
                            }
                            break;
                        case 'o':
                            str_num = menustr.Substring(i, 1);
                            if (str_num == "(")
                            {
                                app.str_num_idx = i + 1;
                                num = str_num_get(app, menustr, app.str_num_idx, ",)");
                                // The voice is requested once until scr_voice_req_flg is cleared.
                                if (put_cnt >= 65534 && app.scr_voice_req_flg == 0)
                                {
                                    // voice_req_trans gets a fixed tag string and the number.
                                    voice_req_trans("evoi", num);
                                    app.scr_voice_req_flg = 1;
                                }
                                i = app.str_num_idx - 1;
                            }
                            break;
                        }
                        // This ends the '%' case after the inner switch.
                        break;
                    default:
                        //制御以外の文字列
                        strBld.Append(moji); strBld.Append(ch); moji = strBld.ToString(); strBld.Length = 0;
                        // suu counts only visible characters. Codes and line breaks are never
                        // counted against put_cnt.
                        suu ++;
                        // A positive strW turns wrapping on: once the text so far plus one
                        // font_size reaches strW, the next character starts a new line. Example:
                        // strW 400 with 380 px of text and font_size 24 gives 404, so the line
                        // wraps.
                        if( strW > 0 )
                        {
                            // font_size is added as room for one more letter.
                            int wid = get_str_width( moji ) + font_size;
                            if( wid >= strW )
                            {
                                speedSkip = true;
                            }
                        }
                    break;
                }
                // Text is drawn letter by letter here when put_flg is set or the pass is
                // letter-limited, unless the line is centred. A centred line stays in moji until
                // the next break or the end of the call, so it can be drawn as a whole with num10
                // passed on.
                if( put_flg > 0 && num10 == 0 || put_cnt < 65534 && num10 == 0 )
                {
                    if( put_cnt != 65534  && moji.Length > 0 )
                    {
                        // With put_cnt 65535 every letter is drawn. A smaller count stops the scan
                        // as soon as suu reaches it, so the call returns 0 with i still on that
                        // letter.
                        if( put_cnt == 65535 || suu <= put_cnt )
                        {
                            // x advances by the drawn width, so the next letter continues right
                            // after it.
                            code_string_draw(app, moji, x, y + draw_start_y, num11, num10, num12);
                            x += get_str_width( moji );
                            moji = string.Empty;
                            // Example: put_cnt 3 on "abcd" draws a, b and c, then stops with i on
                            // the c, and the call returns 0.
                            if( put_cnt != 65535  && suu == put_cnt )
                            {
                                break;
                            }
                        }
                        else if( suu > put_cnt )
                        {
                            // A letter beyond the limit is dropped and the scan stops.
                            moji = string.Empty;
                            // Example: a put_cnt of 0 stops on the first letter without drawing
                            // it.
                            break;
                        }
                    }
                }
            }
            // Anything still pending, such as a centred line, is drawn at the end in every pass
            // except the silent one.
            if( put_cnt != 65534 )
            {
                // In the silent pass, anything left in moji is simply dropped.
                if(moji.Length > 0)
                {
                    code_string_draw(app, moji, x, y + draw_start_y, num11, num10, num12);
                }
            }
            // The return of 1 for %E, %e and %T takes precedence over reaching the end of the
            // string.
            if( ret_code != 0 )
            {
                return ret_code;
            }
            // -1 is returned only when the whole string was scanned. Stopping on len or on the
            // letter limit gives 0.
            if( i >= num7 )
            {
                // Example: "Hi" scanned in full leaves i at 2, which equals the length, so the
                // call returns -1.
                return -1;
            }
            // A stop on len, on the letter limit, or after a final code that stepped i back below
            // the length ends here.
            return 0;
        }
    }
