/*
 * Draws the minimap and the timed script messages at the top of the screen, and holds helpers that
 * look up party slots, count equipment and status icons, compute heal amounts and build
 * skill-description text. mini_map_write converts pixel positions into minimap units of four per
 * map cell and blits a half-size map image. It then calls mini_map_parts_set to overlay warp areas
 * and floating characters in the same units, and draws a blinking player dot. top_msg_draw walks
 * the 30-row message table each frame, counting down delay and display timers and fading text in
 * and out. Most state lives in the shared scr_hensu array, indexed by fixed base offsets plus a
 * character or slot number.
 */
using UnityEngine;

public partial class gameSystem
{

    // ss_gra.cから移動.
    private int[] top_msg_col_tbl = new int[] { 0xffffff, 0x80ffff, 0xb8ffff };

    // ss_btl_skill.cで使用される.

    // ss_btl_act.cから.
    private int[] stat_darw_list = new int[] { 2, 4, 16, 64, 32, 8, 1024, 0, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576, 16777216, 4194304, 8388608, 33554432, 67108864, 268435456 };
    /// <summary>
    /// Bit masks are walked in order when counting status icons; the 0 entry matches no bit. The
    /// second list repeats the first 24 masks at the same indices and adds three higher bits. In
    /// mode 2 of st_icon_draw_num_get, entry i of one list is compared with entry i of the other.
    /// </summary>
    private int[] stat_taisei_darw_list = new int[] { 2, 4, 16, 64, 32, 8, 1024, 0, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576, 16777216, 4194304, 8388608, 33554432, 67108864, 268435456, 536870912, 1073741824, -2147483648 };

    // ミニマップ関連の表示処理を行います.
    // map_px, map_py - 地形1マスの大きさはいつも同じなので、こちらを半分にして渡すこと.
    private void mini_map_parts_set(GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy)
    {
        // Overlays green rectangles for active warp areas and for floating event characters
        // (char_type 12) onto the minimap. sx, sy, size_x and size_y give the visible window in
        // minimap units (four per map cell), and ofx, ofy give the screen position of its top-left
        // corner. Each rectangle is clipped to the window and then shifted by -sx+ofx, -sy+ofy.
        int i, x, y, c;
        int l;
        int ed;
        int size_x_org, size_y_org;
        
        int hneed = 4;

        i = 0;
        ed = app.worp_chr_cnt;
        for (; i < ed; i++)
        {
            if (app.worp_flg[i] != 0)
            {
                // Whole cells times four, with one extra unit for a position not on a cell
                // boundary. Example with map_cel_size 60: worp_x 130 gives 2*4 = 8, and the
                // remainder 10 makes it 9.
                x = (int)(app.worp_x[i] / app.map_cel_size) * hneed;
                y = (int)(app.worp_y[i] / app.map_cel_size) * hneed;
                if ((app.worp_x[i] % app.map_cel_size) != 0)
                    x++;
                if ((app.worp_y[i] % app.map_cel_size) != 0)
                    y++;
                size_x_org = (int)(app.worp_atr_size_x[i] / app.map_cel_size) * hneed;
                size_y_org = (int)(app.worp_atr_size_y[i] / app.map_cel_size) * hneed;

                // Overlap test; the left and top comparisons use >=, so a rectangle ending exactly
                // on the window edge still counts as visible.
                if (x + size_x_org >= sx && x < sx + size_x && y + size_y_org >= sy && y < sy + size_y)
                {
                    // Clips only one side per axis: if a rectangle overhangs both edges, only the
                    // left (or top) part is cut. Example: x 6, width 8 and sx 10 give l 4, so x
                    // becomes 10 and the width 4.
                    if (x < sx)
                    {
                        l = sx - x;
                        x += l;
                        size_x_org -= l;
                    }
                    else
                    if (x + size_x_org > sx + size_x)
                    {
                        l = (x + size_x_org) - (sx + size_x);
                        size_x_org -= l;
                    }

                    if (y < sy)
                    {
                        l = sy - y;
                        y += l;
                        size_y_org -= l;
                    }
                    else
                    if (y + size_y_org > sy + size_y)
                    {
                        l = (y + size_y_org) - (sy + size_y);
                        size_y_org -= l;
                    }
                    x = x - sx + ofx;
                    y = y - sy + ofy;

                    c = 0xff00;
                    __setColor(app, c);
                    _fillRect(x, y, size_x_org, size_y_org);
                }
            }
        }

        // 浮いてるキャラ処理
        i = 0;
        ed = app.eveChrCnt;
        for (; i < ed; i++)
        {
            if (app.gchr_flg[i] != 0 &&
                app.gchr_char_type[i] == 12)
            {
                // Unlike the warp loop, positions here are truncated to whole cells, with no extra
                // unit for a partial cell.
                x = app.gchr_x[i] / app.map_cel_size * hneed;
                y = app.gchr_y[i] / app.map_cel_size * hneed;
                size_x_org = app.gchr_atr_size_x[i] / app.map_cel_size * hneed;
                size_y_org = app.gchr_atr_size_y[i] / app.map_cel_size * hneed;

                if (x + size_x_org >= sx && x < sx + size_x && y + size_y_org >= sy && y < sy + size_y)
                {
                    if (x < sx)
                    {
                        l = sx - x;
                        x += l;
                        size_x_org -= l;
                    }
                    else
                    if (x + size_x_org > sx + size_x)
                    {
                        l = (x + size_x_org) - (sx + size_x);
                        size_x_org -= l;
                    }


                    if (y < sy)
                    {
                        l = sy - y;
                        y += l;
                        size_y_org -= l;
                    }
                    else
                    if (y + size_y_org > sy + size_y)
                    {
                        l = (y + size_y_org) - (sy + size_y);
                        size_y_org -= l;
                    }

                    x = x - sx + ofx;
                    y = y - sy + ofy;

                    c = 0xff00;
                    __setColor(app, c);
                    _fillRect(x, y, size_x_org, size_y_org);
                }
            }
        }
    }

    // ミニマップ関連の表示処理を行います.
    // sx_basw, sy_base - ← マスに直接座標を入れる.
    // mode - 表示種類フラグ. 0:通常表示. 1:オープンマップ状態で表示
    //   map_px, map_py - 地形1マスの大きさはいつも同じなので、こちらを半分にして渡すこと.
    //  ofx, ofy - マスごとにずらす幅の指定.
    private void mini_map_write(GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy)
    {
        // Draws the map image at half resolution scaled by 200%, so source rectangles are divided
        // by h while overlay coordinates stay in full minimap units. sx_base and sy_base are pixel
        // coordinates of the area origin; sx and sy are their cell indexes, and pxofs, pyofs the
        // pixel remainder, turned into units by dividing by 60/hneed = 15. The sys_save[65] == 2
        // layout shows the map from the origin, cropped at scr_max. The other layout scrolls a
        // window centred on the player.
        int sx, sy, size_x, size_y;
        int gcel = 498;
        int mcel = 22;
        int zoom = app.scr_hensu[371];

        int[] vec = new int[2];

        int pxofs, pyofs;
        int xx, yy;
        int disp_x, disp_y;

        int hneed = 4; // 必要なミニマップへの描画倍率.
        int h = 2;

        // マップ情報がない・グラフィックがロードされていない場合はここで切る.
        if (app.map_size_x == 0 || shared_data.all_img[56] == -1)
        {
            return;
        }

        sx = sx_base / app.map_cel_size;
        sy = sy_base / app.map_cel_size;
        pxofs = sx_base % app.map_cel_size;
        pyofs = sy_base % app.map_cel_size;
        disp_x = (short)(((screen_width + 59) / 60) / 2 * 4);
        disp_y = (short)(((screen_height + 59) / 60) / 2 * 4);

        // ダミーデータ.
        disp_x = ((app.scr_max_x - app.scr_min_x) / 60);
        disp_y = ((app.scr_max_y - app.scr_min_y) / 60);

        size_x = disp_x;
        size_y = disp_y;

        if (app.sys_save[65] == 2)
        {
            // Shrinks the width so the drawn part ends at the last cell before scr_max_x. The size
            // is counted in cells here and multiplied by hneed when drawing.
            if (sx + size_x > app.scr_max_x / app.map_cel_size)
                size_x = app.scr_max_x / app.map_cel_size - sx;
            if (sy + size_y > app.scr_max_y / app.map_cel_size)
                size_y = app.scr_max_y / app.map_cel_size - sy;

            SprReqSub(shared_data.all_img[(int)56], map_px + ofx * hneed, map_py + ofy * hneed,
                (sx * hneed + pxofs / (60 / hneed)) / h,
                (sy * hneed + pyofs / (60 / hneed)) / h, size_x * hneed / h, size_y * hneed / h,
                0, 0, 100 * h, 100 * h, 0, -1, 0, 65, 100);

            // Passes the same window in full minimap units, without the division by h, and passes
            // the window's screen position as ofx, ofy, so the overlays line up with the image.
            mini_map_parts_set(app, (sx * hneed + pxofs / (60 / hneed)), (sy * hneed + pyofs / (60 / hneed)), 
                size_x * hneed, size_y * hneed,
                0, 0,
                map_px + ofx * hneed, map_py + ofy * hneed);

            // sysTim / 8 & 1 flips every 8 ticks, so the player dot alternates between two colours
            // at that rate.
            if (((app.sysTim / 8 & 1)) == 0)
                __setColor(app, 0xff432e);
            else
                __setColor(app, 0xffffff);

            // Player dot at half-cell precision: the pixel distance from the origin in half-cells,
            // times hneed, halved. Example with map_cel_size 60: a distance of 150 gives 150/30 =
            // 5, then 5*4 = 20, then /2 = 10 units, matching 150/15.
            _fillRect(
                map_px + ofx * hneed + (((app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * hneed) / 2),
                map_py + ofy * hneed + (((app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * hneed) / 2),
                hneed, hneed);
        }
        else
        {
            // The window is twice the screen width in cells, rounded up, times hneed. Example:
            // screen_width 960 gives (960+59)/60 = 16 cells, so 128 units.
            size_x = (short)(((screen_width + 59) / 60) * 2 * hneed);
            size_y = (short)(((screen_height + 59) / 60) * 2 * hneed);

            // Player position in minimap units: whole cells times hneed plus the partial cell in
            // 15-pixel units, added to the draw origin.
            xx = map_px + screen_ofx + ofx * hneed + (((int)((app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size) * hneed)) + (((app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size) / (60 / hneed));
            yy = map_py + screen_ofy + ofy * hneed + (((int)((app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size) * hneed)) + (((app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size) / (60 / hneed));

            // Subtracts half the window so the player sits at its centre.
            xx -= (short)(((screen_width + 59) / 60) * hneed);
            yy -= (short)(((screen_height + 59) / 60) * hneed);

            // Keeps the window from passing the right edge at scr_max_x. The clamp to zero below
            // runs afterwards, so on a map narrower than the window the left edge wins.
            if ((xx + (short)(((screen_width + 59) / 60) * 2 * hneed)) > ((app.scr_max_x - sx_base) / app.map_cel_size * hneed))
            {
                xx = (app.scr_max_x - sx_base) / app.map_cel_size * hneed - (short)(((screen_width + 59) / 60) * 2 * hneed);
            }
            if ((yy + (short)(((screen_height + 59) / 60) * 2 * hneed)) > ((app.scr_max_y - sy_base) / app.map_cel_size * hneed))
            {
                yy = (app.scr_max_y - sy_base) / app.map_cel_size * hneed - (short)(((screen_height + 59) / 60) * 2 * hneed);
            }

            if (xx < 0)
                xx = 0;
            if (yy < 0)
                yy = 0;

            // Never lets the window be larger than the whole scrollable area.
            if (size_x > (app.scr_max_x - app.scr_min_x) / app.map_cel_size * hneed)
            {
                size_x = (app.scr_max_x - app.scr_min_x) / app.map_cel_size * hneed;
            }
            if (size_y > (app.scr_max_y - app.scr_min_y) / app.map_cel_size * hneed)
            {
                size_y = (app.scr_max_y - app.scr_min_y) / app.map_cel_size * hneed;
            }

            // The image source is offset by xx, yy, so the scrolled window is what appears at
            // map_px, map_py.
            SprReqSub(shared_data.all_img[(int)56], map_px, map_py, 
                (sx * hneed + pxofs / (60 / hneed) + xx) / h,
                (sy * hneed + pyofs / (60 / hneed) + yy) / h, size_x / h, size_y / h,
                0, 0, 100 * h, 100 * h, 0, -1, 0, 75, 100);

            mini_map_parts_set(app, (sx * hneed + pxofs / (60 / hneed) + xx), (sy * hneed + pyofs / (60 / hneed) + yy), size_x, size_y, 0, 0, map_px, map_py);

            if (((app.sysTim / 8 & 1)) == 0)
                __setColor(app, 0x1010e0);
            else
                __setColor(app, 0xffffff);

            // The dot is placed relative to the scrolled window by subtracting xx, yy from the
            // half-cell position.
            _fillRect(
                map_px - xx + (((app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * hneed) / 2),
                map_py - yy + (((app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * hneed) / 2),
                hneed, hneed);
        }
    }

    private void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode)
    {
    }

    /// <summary>
    /// Draws num minus signs leftward from x, each one ofs to the left of the previous. Mode 0 uses
    /// the ASCII hyphen and mode 1 the full-width one; any other mode falls outside the two-entry
    /// array.
    /// </summary>
    private void minus_draw_str(GameLib app, int x, int y, int num, int mode, int type, int ofs)
    {
        int i;
        string[] msg = new string[] { "-", "－" };
        for (i = 0; i < num; i++)
        {
            drawString_sub(app, msg[mode], x - i * ofs, y, (int)type);
        }
    }

    /// <summary>
    /// Counts how many status icons to draw. Mode 0 counts four bit pairs (0x11, 0x22, 0x44, 0x88),
    /// each once even if both of its bits are set, so the result is at most 4. Mode 1 counts the
    /// masks of stat_darw_list present in stat. Mode 2 counts bits of btl_chr_flg3 for battle slot
    /// idx.
    /// </summary>
    private int st_icon_draw_num_get(GameLib app, int stat, int mode, int idx)
    {
        int i, max, cnt;
        cnt = 0;

        switch (mode)
        {
            case 0:
                if ((stat & 0x11) != 0)
                    cnt++;
                if ((stat & 0x22) != 0)
                    cnt++;
                if ((stat & 0x44) != 0)
                    cnt++;
                if ((stat & 0x88) != 0)
                    cnt++;
                break;
            case 1:
                max = stat_darw_list.Length;
                for (i = 0; i < max; i++)
                {
                    if ((stat & stat_darw_list[i]) != 0)
                        cnt++;
                }
                break;
            case 2:
                max = stat_taisei_darw_list.Length;
                for (i = 0; i < max; i++)
                {
                    if ((app.btl_chr_flg3[idx] & stat_taisei_darw_list[i]) != 0)
                    {
                        // Mask 0x20000000 has no partner in stat_darw_list and is counted only
                        // while bit 0x2000000 of btl_chr_flg2 is clear. Every other mask is
                        // counted only when stat lacks the mask at the same index.
                        if ((stat_taisei_darw_list[i] == 0x20000000 && (app.btl_chr_flg2[idx] & 0x2000000) == 0) ||
                           (stat_taisei_darw_list[i] != 0x20000000 && (stat & stat_darw_list[i]) == 0))
                        {
                            cnt++;
                        }
                    }
                }
                break;
        }

        return cnt;
    }

    /// <summary>
    /// Linear search for the first position holding item_idx among the first have_item_list_max
    /// entries; returns -1 when the item is absent.
    /// </summary>
    private int have_item_list_idx_get(GameLib app, int item_idx)
    {
        int i, idx;
        idx = -1;

        for (i = 0; i < app.have_item_list_max; i++)
        {
            if (app.have_item_list[i] == item_idx)
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    // 全員を対象にした装備チェック処理
    private int all_chr_soubi_chk(GameLib app, int item_no, int mode)
    {
        // Sums chr_soubi_chk over party positions 0 to player_num_get - 1. For each position it
        // passes the slot whose 1211-based entry equals that position, or slot 0 if none matches.
        int i, max;
        int cnt;
        cnt = 0;
        max = player_num_get(app);

        for (i = 0; i < max; i++)
        {
            cnt += chr_soubi_chk(app, btl_tairetu_idx_get(app, i), item_no);
        }

        return cnt;
    }

    // 指定キャラの指定装飾品(mode指定で増やす可能性あり)番号を持っているかをチェックする
    private int ace_soubi_chk(GameLib app, int idx, int item_no)
    {
        // Returns 0 to 3: how many of the character's three equipment entries, at 627, 691 and 755
        // plus its character number, equal item_no, with each match counted separately. During
        // battle, slots at or above btl_ply_max always get 0.
        int cnt;
        int chr;

        cnt = 0;
        if (app.battle_flg == false || idx < app.btl_ply_max)
        {
            chr = btl_tidx_get2(app, idx);
            if (app.scr_hensu[691 + app.scr_hensu[1211 + chr]] == item_no)
                cnt++;
            if (app.scr_hensu[627 + app.scr_hensu[1211 + chr]] == item_no)
                cnt++;
            if (app.scr_hensu[755 + app.scr_hensu[1211 + chr]] == item_no)
                cnt++;
        }

        return cnt;
    }

    /// <summary>
    /// Reads the three equipment entries for the character at line-up position chr_idx (its number
    /// comes from scr_hensu[430 + chr_idx]) and puts soubi_item into slot soubi_idx, which must be
    /// 0 to 2.
    /// </summary>
    private int ring_soubi_ok_chk(GameLib app, int chr_idx, int soubi_idx, int soubi_item)
    {
        int ng = 1;
        int[] eq = new int[3];
        int scr_no = app.scr_hensu[430 + chr_idx];
        eq[0] = app.scr_hensu[691 + scr_no];
        eq[1] = app.scr_hensu[627 + scr_no];
        eq[2] = app.scr_hensu[755 + scr_no];

        eq[soubi_idx] = soubi_item;

        return ng;
    }

    // スクリプト用メッセージ表示
    private void top_msg_draw(GameLib app)
    {
        // Runs for the 30 rows of top_msg_tbl. A row is free when column 0 is 9999. Columns 0 and
        // 1 hold x and y, 2 the text index, 3 the colour index, 4 style flags, 5 a start delay, 6
        // the frames left, 7 the total frames and 8 a font size, where 0 means 30. Delay and frame
        // counters stop while rireki_disp_flg is nonzero, so messages freeze while that flag is
        // set.
        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;
        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;

        int c;
        int i, cr, cg, cb;
        int x, w, h;
        int j;

        /* 時間切れのメッセージを消去する */
        for (i = 0; i < 30; i++)
        {
            if (app.top_msg_tbl[i][0] != 9999)
            {
                // While column 5 is above zero the row is not drawn, and the column counts down
                // one per frame.
                if (!(app.top_msg_tbl[i][5] <= 0))
                {
                    if (app.rireki_disp_flg == 0)
                    {
                        // 時間切れキャンセルフラグが立っていない場合はメッセージ送りできるように.
                        if (app.top_msg_tbl[i][5] > 0)
                        {
                            app.top_msg_tbl[i][5]--;
                        }
                    }
                    continue;
                }
                else
                {
                    if (app.top_msg_tbl[i][6] > 0)
                    {
                        // Text style is 4 by default and 0 when flag bit 2 is set; flag bit 1 then
                        // ORs in 1.
                        c = 4;
                        setHutiColor(app, 0);
                        if ((app.top_msg_tbl[i][4] & 2) != 0)
                            c = 0;
                        if ((app.top_msg_tbl[i][4] & 1) == 1)
                        {
                            c |= 1;
                            setHutiColor(app, 0);
                        }

                        // Fades by elapsed and remaining frames: 33% colour for the first three
                        // frames shown and the last three, 66% for the next three on each side,
                        // full colour otherwise. Example with column 7 = 60: frames left 60 to 58
                        // and 3 to 1 use 33%, while 57 to 55 and 6 to 4 use 66%. cr is then reused
                        // as the backing band's alpha: 31, 63 or 96.
                        cr = 96;
                        if ((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 0 || app.top_msg_tbl[i][6] <= 3)
                        {
                            cr = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 16) & 0xff) * 33 / 100;
                            cg = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 8) & 0xff) * 33 / 100;
                            cb = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 0) & 0xff) * 33 / 100;
                            __setColor(app, (cr << 16) | (cg << 8) | (cb));
                            cr = 31;
                        }
                        else
                        if ((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 1 || app.top_msg_tbl[i][6] <= 6)
                        {
                            cr = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 16) & 0xff) * 66 / 100;
                            cg = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 8) & 0xff) * 66 / 100;
                            cb = ((top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 0) & 0xff) * 66 / 100;
                            __setColor(app, (cr << 16) | (cg << 8) | (cb));
                            cr = 63;
                        }
                        else
                        {
                            __setColor(app, top_msg_col_tbl[app.top_msg_tbl[i][3]]);
                        }

                        // Optional dark band behind the text. It spans the full 960 width, or the
                        // real screen width starting at -screen_ofx when the screen is offset. Its
                        // 44-pixel height grows or shrinks with the font size relative to 30, and
                        // the alpha goes into the top byte of the colour.
                        if (app.scr_flg[179] == 1)
                        {
                            x = 0;
                            w = 960;
                            h = 44;
                            if (screen_ofx != 0)
                            {
                                x = -screen_ofx;
                                w = screen_width;
                            }
                            if (app.top_msg_tbl[i][8] != 0)
                            {
                                h += app.top_msg_tbl[i][8] - 30;
                            }

                            fillRectRGB(x, app.top_msg_tbl[i][1] - 4, w, h, 0x000000 | ((cr & 0xff) << 24), 0, 1);
                        }

                        // The font size comes from column 8 and is reset to 20 after drawing, so
                        // other text keeps the default.
                        if (app.top_msg_tbl[i][8] == 0)
                        {
                            setFont(0, 30);
                        }
                        else
                        {
                            setFont(0, app.top_msg_tbl[i][8]);
                        }

                        drawString_sub(app, get_pname_chg(app, app.top_msg[app.top_msg_tbl[i][2]]), app.top_msg_tbl[i][0], app.top_msg_tbl[i][1], c);
                        setFont(0, 20);

                        if (app.rireki_disp_flg == 0)
                        {
                            app.top_msg_tbl[i][6]--;
                        }
                    }

                    /* 出ている時間切れのメッセージを消去 */
                    if (app.top_msg_tbl[i][6] == 0)
                    {
                        // Frames left can reach zero after the last draw or already be zero on
                        // entry. Either way, the text is copied into the message history through
                        // save_now_scr_msg with an empty speaker name. The row is then freed by
                        // writing 9999, and top_msg_tbl_cnt drops by one.
                        app.keep_scr_name = string.Empty;
                        app.keep_scr_name_idx = -1;
                        app.save_now_scr_msg[0] = string.Empty;
                        app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
                        for (j = 2; j < 4; j++)
                            app.save_now_scr_msg[j] = string.Empty;
                        msg_rireki_set(app);
                        app.not_key_zero_cnt_time = 300;
                        app.key_zero_cnt_time = 0;
                        app.top_msg_tbl[i][0] = 9999;
                        app.top_msg[i] = string.Empty;
                        app.top_msg_tbl_cnt--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the line-up position 0 to 5 whose scr_hensu[430 + position] equals chr. It returns 0
    /// when none does, which can't be told apart from a match at position 0.
    /// </summary>
    private int btl_narabi_idx_get(GameLib app, int chr)
    {
        int i;
        int idx;
        idx = 0;
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[430 + i] == chr)
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    /// <summary>
    /// Same search as btl_narabi_idx_get, but returns -1 when chr isn't found.
    /// </summary>
    private int btl_narabi_idx_get2(GameLib app, int chr)
    {
        int i;
        int idx;
        idx = -1;
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[430 + i] == chr)
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    /// <summary>
    /// Returns the position 0 to 5 whose scr_hensu[1211 + position] equals chr, or 0 when none
    /// matches.
    /// </summary>
    private int btl_tairetu_idx_get(GameLib app, int chr)
    {
        int i;
        int idx;
        idx = 0;
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[1211 + i] == chr)
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    /// <summary>
    /// Same search as btl_tairetu_idx_get, but returns -1 for no match.
    /// </summary>
    private int btl_tairetu_idx_get2(GameLib app, int chr)
    {
        int i;
        int idx;
        idx = -1;
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[1211 + i] == chr)
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    // 半自動用のデータをセットします.
    private void semi_auto_dat_set(GameLib app, int idx, int koudou, int dat)
    {
        // Maps battle slot idx to its area, then through scr_hensu[1211 + area] to a character
        // number. It stores the action and its data at 1145 and 1153 plus that number. Both are
        // cast to short, so values outside the short range wrap.
        app.scr_hensu[1145 + app.scr_hensu[1211 + app.btl_chr_area[idx]]] = (short)koudou;
        app.scr_hensu[1153 + app.scr_hensu[1211 + app.btl_chr_area[idx]]] = (short)dat;
    }

    /// <summary>
    /// Saves the selected entry for the same character at 945 plus its number; skl_pos_dat_get
    /// reads it back from there.
    /// </summary>
    private void skl_pos_dat_set(GameLib app, int idx, int itemidx, int mode)
    {
        app.scr_hensu[945 + app.scr_hensu[1211 + app.btl_chr_area[idx]]] = (short)itemidx;
    }

    // 技術で選択している項目を設定用の変数用に取得する.
    private void skl_pos_dat_get(GameLib app, int idx, int mode)
    {
        // Restores the skill menu to the entry saved by skl_pos_dat_set. The saved value picks the
        // list and group by range: below 72 an attribute group, 72 to 103 the group just after the
        // attributes, 104 to 119 one or two further, and 120 and up the last groups. It then calls
        // sel_ctrl_init with the group count and places itemIdx and its page start on the saved
        // entry.
        int cnt;
        int item;
        int chr;
        int i;

        item = 0;
        chr = app.scr_hensu[1211 + app.btl_chr_area[idx]];
        app.selGrp = 0;

        item = app.scr_hensu[945 + chr];
        if (item < 72) { // 0～71の範囲..
            if (app.use_zoku_max == 0)
            {
                app.selSys = 1;
                use_skill_list_set(app, 0, chr, 5);
                app.item_show_mode = 3;
            }
            else
            {
                // Tries each attribute group in turn, rebuilding the list, until the saved entry
                // is in it. If no group has it, the list for the first group is rebuilt and selGrp
                // stays 0.
                for (i = 0; i < app.use_zoku_max; i++)
                {
                    use_skill_list_set(app, (1 << app.use_zoku_tbl[i]), chr, 1);
                    if (have_item_list_idx_get(app, item) != -1)
                    {
                        break;
                    }
                }
                if (i == app.use_zoku_max)
                {
                    use_skill_list_set(app, (1 << app.use_zoku_tbl[0]), chr, 1);
                }
                else
                {
                    app.selGrp = i;
                }

                app.item_show_mode = 2;
            }
        }
        else
        if (item < 104)
        {
            use_skill_list_set(app, 0, chr, 5);
            app.selGrp = app.use_zoku_max;
            app.item_show_mode = 3;
        }
        else
        if (item < 120)
        {
            use_skill_list_set(app, 0, chr, 19);
            i = 1;
            // Moves one group further when scr_flg[89] is set and bcombo_ply_flg2 is false.
            if (app.scr_flg[89] != 0 && app.bcombo_ply_flg2 == false)
                i++;
            app.selGrp = app.use_zoku_max + i;
            app.item_show_mode = 3;
        }
        else
        {
            use_skill_list_set(app, 0, chr, 14);
            i = 0;
            // Characters below 5 move one group further once scr_hensu[1] reaches 145.
            if (chr < 5)
            {
                if (app.scr_hensu[1] >= 145)
                {
                    i++;
                }
                app.selGrp = app.use_zoku_max + i;
            }
            else
            {
                app.selGrp = 0;
            }

            // For characters 5 and up, a semi-auto value at or above 120 moves the
            // group to use_zoku_max.
            if (app.scr_hensu[1153 + chr] >= 120 && chr >= 5)
            {
                app.selGrp = app.use_zoku_max;
            }
        }

        // Looks up the semi-auto data value at 1153 in the list just built. When it is absent,
        // item and group reset to 0 and the default list is rebuilt as in the first case.
        if (have_item_list_idx_get(app, app.scr_hensu[1153 + chr]) == -1)
        {
            item = 0;
            app.selGrp = 0;
            if (app.use_zoku_max == 0)
            {
                app.selSys = 1;
                use_skill_list_set(app, 0, chr, 5);
                app.item_show_mode = 3;
            }
            else
            {
                use_skill_list_set(app, (1 << app.use_zoku_tbl[0]), chr, 1);
                app.item_show_mode = 2;
            }
        }

        // The group count is use_zoku_max plus 1, or plus 2 when scr_hensu[1] >= 145; in that case
        // use_skl_type_tbl[0] is also set to 1.
        i = 1;
        if (app.scr_hensu[1] >= 145)
        {
            app.use_skl_type_tbl[i - 1] = 1;
            i++;
        }

        sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + i);

        // If the entry is in the final list, the cursor goes to it and the page start is derived
        // from that position; otherwise itemIdx is left as it was.
        cnt = have_item_list_idx_get(app, item);

        if (cnt != -1)
        {
            app.itemIdx = cnt;
            app.itemIdxSta = bitem_idx_start_get(app, app.selBtl);
        }
    }

    private void ace_soubi_hensu_chk(GameLib app)
    {

    }

    /// <summary>
    /// Start of the eight-entry page holding itemIdx: 19 gives 16, and anything below 8 gives 0.
    /// </summary>
    private int bitem_idx_start_get(GameLib app, int mode)
    {
        int i = 0;
        int max = 8;

        if (app.itemIdx >= max)
        {
            i = (app.itemIdx / max) * max;
        }

        return i;
    }

    /// <summary>
    /// Heal amount is pw * use_chr_mnd / 100. For player slots in battle, and for any idx outside
    /// battle, pw and the cap are first adjusted by bskill_pw_get; enemy slots in battle use the
    /// table values as they are. Example: pw 50 and mnd 120 give 60, and a cap of 40 lowers it to
    /// 40.
    /// </summary>
    private int heel_hp_damage_get(GameLib app, int use_chr_mnd, int skl_no, int idx)
    {
        int hp, max;
        // Column 8 is the base power. Column 12 is a cap, and -1 there means no
        // cap.
        int pw = skill_data_tbl[skl_no][8];    // 1=HP/2=MP
        int pw2 = skill_data_tbl[skl_no][12];   // 固定.

        max = 0;

        int chr;

        if (app.battle_flg == true && idx < app.btl_ply_max)
        {
            chr = app.scr_hensu[1211 + app.btl_chr_area[idx]];

            pw = bskill_pw_get(app, chr, skl_no, pw, 0);

            // Adds a quarter, rounded down, for areas 3 and up when column 9 is 254: 50 becomes
            // 62.
            if (skill_data_tbl[skl_no][9] == 254 && app.btl_chr_area[idx] >= 3)  // 前衛のときのみ適応させます.
            {
                pw += pw / 4;
            }

            // Equipment effect 231 adds that percentage: with 20, 62 becomes 74.
            int soubi_heel_up = soubi_kouka_chk(app, idx, 231);
            if (soubi_heel_up != 0) // 回復アイテム効果値上昇!
            {
                pw += (pw * soubi_heel_up) / 100;
            }

            if (skill_data_tbl[skl_no][12] != -1)
            {
                pw2 = bskill_pw_get(app, chr, skl_no, pw2, 0);
            }
        }
        else
        if (app.battle_flg == false)
        {
            chr = app.scr_hensu[1211 + btl_tidx_get2(app, idx)];

            pw = bskill_pw_get(app, chr, skl_no, pw, 0);

            if (skill_data_tbl[skl_no][12] != -1)
            {
                pw2 = bskill_pw_get(app, chr, skl_no, pw2, 0);
            }
        }

        hp = (pw * use_chr_mnd) / 100;

        // With a cap, the result is held between 0 and pw2; without one, no bounds are applied.
        if (skill_data_tbl[skl_no][12] != -1)
        {
            if (hp < max)
                hp = max;
            if (hp > pw2)
                hp = pw2;
        }

        return hp;
    }

    /// <summary>
    /// Builds a skill description by replacing each &amp;number&amp; in str with that number
    /// formatted by get_str_large_num. The number is first passed through bskill_pw_get unless chr
    /// is -1, and get_pname_chg is applied to the finished text. Example: "A&amp;10&amp;B" becomes
    /// A, the formatted 10, then B. Text between markers must parse as an int, or int.Parse throws.
    /// </summary>
    private string skl_setumei_chk(GameLib app, int chr, string str, int skl_no)
    {
        int i, len, cur;
        int v;
        string str_work = string.Empty;

        cur = 0;
        len = str.Length;

        for (i = 0; i < len; i++)
        {
            if (str[i] == '&')
            {
                // Copies the plain text before this marker: from just after the previous marker,
                // or from the start for the first one.
                if (cur != 0)
                {
                    str_work = str_work + str.Substring(cur, i - cur);
                }
                else
                if (i != 0)
                {
                    str_work = str.Substring(0, i);
                }

                cur = 1;
                // Finds the closing '&'. Afterwards cur is the distance to it, so the number runs
                // from i+1 for cur-1 characters.
                for (; i + cur < len; cur++)
                {
                    if (str[i + cur] == '&')
                    {
                        break;
                    }
                }

                if (chr == -1)
                {
                    v = int.Parse(str.Substring(i + 1, cur - 1));
                }
                else
                {
                    v = bskill_pw_get(app, chr, skl_no, int.Parse(str.Substring(i + 1, cur - 1)), 0);
                }

                str_work = str_work + get_str_large_num(app, v, 1);

                // i is left on the closing '&' for the loop's i++. cur marks where the plain text
                // resumes, so the tail is appended after the loop.
                i = i + cur;
                cur = i + 1;
            }
        }

        str_work = str_work + str.Substring(cur, i - cur);
        str_work = get_pname_chg(app, str_work);

        return str_work;
    }
}
