using System;

public partial class gameSystem
{
    /// <summary>
    /// Advances and draws the pool of 400 map overlay objects. map_top_obj_use holds each slot's
    /// kind: -1 is free, and 0 to 3 select the movement and draw path. Positions are stored
    /// multiplied by 65535 and divided back to pixels before use. New objects appear and move only
    /// while rireki_disp_flg is 0; existing objects are still drawn when it is set.
    /// </summary>
    private void map_top_obj_draw(GameLib app)
    {
        int i, j;
        int x = 0, y = 0;
        int ptn = 0;
        int sx = 0;
        int kumo_dat = -1;
        int[] ad_tbl = new int[]{ -32767, 0, 32767 };
        int wind = 0;
        int idx, type, col, scale;
        int r, g, b;
        int[] d = new int[3];

        // The same map_top_obj_on and scr_flg[139] gate guards map_top_obj_draw2 and
        // map_top_obj_ofs_add, so all three stay idle together.
        if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {			//OBJ！DISP_ON残してね！
            if (app.rireki_disp_flg == 0) {
                app.map_top_obj_make_time++;
                if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3) {								//通常or移動タイプ
                    if ((app.map_top_obj_make_time%600) == 0 && app.scr_flg[182] == 0) {
                        // For type 3, map_top_obj_mode steps 0 -> 1 (10 frames) -> 2 -> 3
                        // (20 frames) -> 0. Leaving 0 is only tried on the 600-frame tick,
                        // and only when there is no script lock and no message wait.
                        if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && ((int)srnd(app)%100) < 30 && !Scr_lock_chk(app) && app.scr_msg_wait == 0) {
                            app.map_top_obj_mode = 1;
                        }
                        // While a type-3 sequence is running (mode not 0), no cloud is spawned.
                        if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0) {
                            sx = (int)srnd(app) & 7;
                            kumo_dat = top_obj_make_tbl[sx, 1] + (int)(srnd(app)%3);
                            if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
                                x = app.scr_x - screen_width/2 + top_obj_make_tbl[sx, 0]*2 + (int)srnd(app)%120 - 60;
                                y = app.scr_y - 320 - get_ptn_height(app, kumo_dat)*2;
                            } else {
                                x = app.scr_x + top_obj_make_tbl[sx, 0] + (int)srnd(app)%120 - 60;
                                y = app.scr_y - get_ptn_height(app, kumo_dat)*2;
                            }
                            map_top_obj_make(app, 0, x*65535, y*65535, kumo_dat, top_obj_make_tbl[sx, 2], top_obj_make_tbl[sx, 3]);
                        }
                    }
                    if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1) {
                        if (app.map_top_obj_mode == 3) {
                            app.map_top_obj_sub_time += 1;
                            if (app.map_top_obj_sub_time >= 20) {
                                app.map_top_obj_mode = 0;
                                app.map_top_obj_sub_time = 0;
                            }
                        } else if (app.map_top_obj_mode == 1) {
                            app.map_top_obj_sub_time += 1;
                            if (app.map_top_obj_sub_time >= 10) {
                                app.map_top_obj_mode = 2;
                                app.map_top_obj_sub_time = 0;
                            }
                        } else if (app.map_top_obj_mode == 2) {
                            // A script lock or a message wait ends mode 2 at once. Otherwise it
                            // ends on a random roll that is only made on every 300th frame.
                            if (Scr_lock_chk(app) || app.scr_msg_wait != 0) {
                                app.map_top_obj_mode = 3;
                                app.map_top_obj_sub_time = 0;
                            } else if ((app.map_top_obj_make_time%300) == 0 && (srnd(app)%100) < 40) {
                                app.map_top_obj_mode = 3;
                                app.map_top_obj_sub_time = 0;
                            }

                            // A row of kind-3 objects is spawned every 5 frames, spread over 1.5
                            // screen widths. Since make_time is a multiple of 5 here, col is
                            // always 0 or 5, so every other row is shifted left by half a column
                            // spacing.
                            if ((app.map_top_obj_make_time%5) == 0) {
                                col = app.map_top_obj_make_time%10;
                                scale = 24;
                                for (i = 0; i < scale; i++) {
                                    x = -screen_ofx - screen_width/2 + (screen_width + screen_width/2)/scale*i + ((int)srnd(app)%20 - 10) - (screen_width + screen_width/2)/scale/10*col;
                                    y = -screen_ofy - 50 + (int)srnd(app)%30;
                                    j = map_top_obj_make(app, 3, x*65535, y*65535, -1, (20-((int)srnd(app)%20 - 10))*65535, (40-((int)srnd(app)%20 - 10))*65535);
                                    // A negative result means no slot was free; that object is
                                    // skipped.
                                    if (j >= 0) {
                                        app.map_top_obj_work[j] = 330;
                                    }
                                }
                            }
                        }
                    }
                } else if (app.map_top_obj_type == 2) {								//特殊タイプ
                    if ((app.map_top_obj_make_time%600) == 0) {
                        sx = ((int)srnd(app)&7) + 8;											//8-15番目のパターン
                        // The pattern number sits in the low 24 bits and a random wave index is
                        // packed above it. Any lookup must mask with 0xffffff first, as done here
                        // and when drawing.
                        kumo_dat = top_obj_make_tbl[sx, 1] | (((int)srnd(app)&7) << 24);	//パターンデータ＋波パターン
                        if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
                            x = app.scr_x - screen_width/2 + top_obj_make_tbl[sx, 0]*2 + (int)srnd(app)%120 - 60;
                            y = app.scr_y - 320 - get_ptn_height(app, kumo_dat & 0xffffff);
                        } else {
                            x = app.scr_x + top_obj_make_tbl[sx, 0] + (int)srnd(app)%120 - 60;
                            y = app.scr_y - get_ptn_height(app, kumo_dat & 0xffffff);
                        }
                        map_top_obj_make(app, 2, x*65535, y*65535, kumo_dat, top_obj_make_tbl[sx, 2], top_obj_make_tbl[sx, 3]);
                    }
                }
            }

            wind = app.map_top_obj_wind*65535;

            // Clipping is off for the whole pool and must be set back to true below. A return
            // placed between the two would leave it off.
            clip_enable_flg = false;
            for (int k = 0; k < 400; k++) {
                if (app.map_top_obj_use[k] >= 0) {					//ＯＢＪ使用中
                    if (app.map_top_obj_use[k] == 0) {				//立体雲
                        app.map_top_obj_x[k] += app.map_top_obj_spdx[k];		//移動計算（左右)
                        app.map_top_obj_y[k] += app.map_top_obj_spdy[k];		//移動計算（上下)
                        // Kinds 0 and 2 live in map space and have the scroll subtracted. Kinds 1
                        // and 3 are already in screen space.
                        x = app.map_top_obj_x[k]/65535 - app.scr_x;
                        y = app.map_top_obj_y[k]/65535 - app.scr_y;

                        // In any non-zero mode, kind-0 clouds lose 10 alpha per frame. At 0 they
                        // are freed by the check below.
                        if (app.map_top_obj_mode >= 1) {
                            app.map_top_obj_alpha[k] -= 10;
                            if (app.map_top_obj_alpha[k] <= 0) {
                                app.map_top_obj_alpha[k] = 0;
                            }
                        }
                    } else if (app.map_top_obj_use[k] == 1) {		//通常雲
                        if (app.rireki_disp_flg == 0) {
                            // Each frame x jitters by about -0.5, 0 or +0.5 px and y drops 0 to 2
                            // px plus spdy. Wind is added only while x is inside the visible band.
                            app.map_top_obj_x[k] += (int)ad_tbl[(int)srnd(app)%3];
                            app.map_top_obj_y[k] += (int)(srnd(app)%3) * 65535 + app.map_top_obj_spdy[k];
                            if (app.map_top_obj_x[k]/65535 >= -screen_ofx && app.map_top_obj_x[k]/65535 < 960 + screen_ofx) {
                                app.map_top_obj_x[k] += wind;
                            }
                        }
                        x = app.map_top_obj_x[k]/65535;
                        y = app.map_top_obj_y[k]/65535;
                        // With wind, an object that has just crossed an edge (less than 10 px past
                        // it) wraps to the opposite edge. Ones further out are left alone.
                        if (app.map_top_obj_wind != 0) {
                            if (app.map_top_obj_x[k]/65535 >= 960 + screen_ofx && app.map_top_obj_x[k]/65535 < 960 + screen_ofx + 10) {
                                app.map_top_obj_x[k] = (-screen_ofx)*65535;
                            } else if (app.map_top_obj_x[k]/65535 < -screen_ofx && app.map_top_obj_x[k]/65535 > -screen_ofx - 10) {
                                app.map_top_obj_x[k] = (960 + screen_ofx - 1)*65535;
                            }
                        }
                    } else if (app.map_top_obj_use[k] == 2) {		//積雲
                        if (app.rireki_disp_flg == 0) {
                            app.map_top_obj_x[k] += app.map_top_obj_spdx[k];		//移動計算（左右)
                            app.map_top_obj_y[k] += app.map_top_obj_spdy[k];		//移動計算（上下)
                        }
                        x = app.map_top_obj_x[k]/65535 - app.scr_x;
                        y = app.map_top_obj_y[k]/65535 - app.scr_y;
                    } else if (app.map_top_obj_use[k] == 3) {		//雪？
                        app.map_top_obj_x[k] += app.map_top_obj_spdx[k];		//移動計算（左右)
                        app.map_top_obj_y[k] += app.map_top_obj_spdy[k];		//移動計算（上下)
                        x = app.map_top_obj_x[k]/65535;
                        y = app.map_top_obj_y[k]/65535;
                    }
                    if (app.rireki_disp_flg == 0) {
                        app.map_top_obj_time[k]++;
                    }
                    // && binds tighter than ||, so the 640/960 bounds apply only to kind 3. Any
                    // kind is freed past 1.5 screen heights or at alpha 0.
                    if (app.map_top_obj_use[k] == 3 && (y >= 640 + screen_ofy || x >= 960 + screen_ofx) || y >= screen_height + screen_height/2 || app.map_top_obj_alpha[k] == 0) {
                        app.map_top_obj_use[k] = -1;
                    } else if (app.map_top_obj_ptn[k] >= 0) {
                        if (app.map_top_obj_use[k] == 2) {		//積雲：全体に下降運動みたいなの追加
                            type = app.map_top_obj_ptn[k]>> 24 & 0xff;
                            kumo_dat = app.map_top_obj_ptn[k] & 0xffffff;
                            // Each d[j] (alpha, y scale %, x scale % in that order of use) swings
                            // linearly from column 0 to column 1 and back over column 2 frames.
                            // For example, 50 to 100 over 40 frames gives 75 at time 10 and 75
                            // again at time 30. Column 2 must be at least 2, or g/2 is 0 and the
                            // division fails.
                            for (j = 0; j < 3; j++) {
                                r = app.map_top_obj_time[k] % kumo2_ctrl_tbl[type, j, 2];
                                g = kumo2_ctrl_tbl[type, j, 2];
                                if (r < g/2) {
                                    d[j] = kumo2_ctrl_tbl[type, j, 0] + ((kumo2_ctrl_tbl[type, j, 1] - kumo2_ctrl_tbl[type, j, 0])*r/(g/2));
                                } else {	//(r >= (g/2))
                                    r -= (g/2);
                                    d[j] = kumo2_ctrl_tbl[type, j, 1] + ((kumo2_ctrl_tbl[type, j, 0] - kumo2_ctrl_tbl[type, j, 1])*r/(g/2));
                                }
                            }

                            idx = app.all_idx[kumo_dat];
                            ptn = kumo_dat * 4;
                            // scr_hensu[460] must be 1 or more while kind-2 clouds are drawn,
                            // since it indexes the table minus one.
                            b = kumo2_col_tbl[app.scr_hensu[460]-1];
                            // Subtracting half the scaled size keeps the sprite centred on its
                            // position while its scale changes.
                            SprReqSubRGB(shared_data.all_img[idx], /* Image Ptr */ x - (int)app.all_ptn[ptn+2]*d[2]/100/2, /* X座標 */ y - (int)app.all_ptn[ptn+3]*d[1]/100/2, /* Ｙ座標 */ app.all_ptn[ptn], /* パターン左上Ｘ */ app.all_ptn[ptn+1], /* パターン左上Ｙ */ app.all_ptn[ptn+2], /* パターンサイズＸ */ app.all_ptn[ptn+3], /* パターンサイズＹ */ 0, /* 中心Ｘ */ 0, /* 中心Ｙ */ d[2]/100f, /* 拡大率Ｘ */ d[1]/100f, /* 拡大率Ｙ */ 0, /* 回転角度 */ 0, /* 回転中心Ｘ */ 0, /* 回転中心Ｙ */ d[0]/*alpha*/, b /* 色ブレンド */);

                        } else if (app.map_top_obj_use[k] == 0) {
                            draw_ptn_sub2(app, app.map_top_obj_ptn[k], x, y,	//拡大、透過、回転可能なコマンド
                                    /*scale_x*/ 200, /*scale_y*/ 200, /*angle*/ 0,
                                    /*alpha*/ app.map_top_obj_alpha[k], /*rgb_alpha*/ 100,
                                    /*rota_x*/ 0, /*rota_y*/ 0, /* ROTATE_CENTER */ 0, 0, 0, 0);
                        } else {
                            draw_ptn(app, app.map_top_obj_ptn[k], x, y);
                        }
                    }
                }
            }
            clip_enable_flg = true;
        }
    }

    /// <summary>
    /// Draws a full-screen tint that follows the type-3 mode. In mode 1 the opacity rises in steps
    /// of 10%: sub_time 9 gives alpha 4, i.e. 40*255/100 = 102. Mode 2 holds 127. Mode 3 holds 50%
    /// for 10 frames, then drops 10% every 2 frames.
    /// </summary>
    private void map_top_obj_draw2(GameLib app)
    {
        int alpha;

        if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {
            if (app.map_top_obj_mode == 1) {
                alpha = app.map_top_obj_sub_time/2;
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, ((10*alpha)*255/100)<<24, 0, 1);
            } else if (app.map_top_obj_mode == 3) {
                alpha = 0;
                if (app.map_top_obj_sub_time >= 10) {
                    alpha = (app.map_top_obj_sub_time - 10)/2;
                }
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (((5-alpha)*10)*255/100)<<24, 0, 1);
            } else if (app.map_top_obj_mode == 2) {
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127<<24, 0, 1);
            }
            clip_enable_flg = false;
            clip_enable_flg = true;
        }
    }

    /// <summary>
    /// Shifts only kind-0 clouds by a whole-pixel offset, and only when scr_hensu[460] is 0 or
    /// less.
    /// </summary>
    private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
    {
        int i;

        if (app.scr_hensu[460] <= 0 && app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {			//OBJ！DISP_ON残してね！
            for (i = 0; i < 400; i++) {
                if (app.map_top_obj_use[i] >= 0) {					//ＯＢＪ使用中
                    if (app.map_top_obj_use[i] == 0) {				//立体雲
                        app.map_top_obj_x[i] += (ofx*65535);
                        app.map_top_obj_y[i] += (ofy*65535);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each row of top_half_area_tbl has this layout: [0] is a flag index (negative means always),
    /// [1] is the area matched against scr_hensu[460], [2] is RGB, [3] is opacity in percent, [4]
    /// is the alpha mode, and [5..] are stop-area codes. Only the first row whose stop list
    /// contains the player's code is drawn.
    /// </summary>
    private void top_half_draw(GameLib app)
    {
        int i, j;
        int c = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        int l = top_half_area_tbl.Length;

        for (i = 0; i < l; i++) {
            if (top_half_area_tbl[i][1] == app.scr_hensu[460]) {
                if (top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0) {
                    int ll = top_half_area_tbl[i].Length;
                    for (j = 5; j < ll; j++) {
                        if (top_half_area_tbl[i][j] == c) {
                            break;
                        }
                    }
                    if (j < ll) {
                        shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];

                        fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height
                                , (top_half_area_tbl[i][2]) |
                                ((top_half_area_tbl[i][3]*255/100)<< 24),0, 1 );

                        // alpha_mode is reset right after the fill so later draws use the default
                        // mode.
                        shared_data.alpha_mode = 0;
                        break;
                    }
                }
            }
        }
    }

    private short get_ply_ptn(GameLib app, int chr)
    {
        short ptn = (short)(45 + chr);

        return ptn;
    }

    private int item_icon_ptn_get(GameLib app, int item_no)
    {
        int ptn = get_item_icon(item_no);

        return ptn;
    }

    private void draw_title_init(GameLib app)
    {
        int i, j;
        int[] y = new int[]{200, 400, 600, 800};
        long x, y2, z, w;
        DateTime dt = DateTime.Now;

        app.title_bg_cnt = 0;
        app.title_bg_cnt2 = 0;
        app.title_bg_add = 32767;
        for (i = 0; i < 10; i++) {
            app.title_bg_use[i] = 0;
        }

        //シードNo.0を使うため、↓の処理で別の値をシードNo.0に入れてもプレイ内容が同じになるので影響はない
        x = app.srnd_x[0];
        y2 = app.srnd_y[0];
        z = app.srnd_z[0];
        w = app.srnd_w[0];
        // Burns 0 to 99 draws based on the current millisecond so the title clouds vary. Seed 0 is
        // restored afterwards.
        j = dt.Millisecond%100;
        for (i = 0; i < j; i++) {
            srnd(app);
        }

        for (i = 0; i < 3; i++) {
            app.title_bg_use[i] = 1;
            // x is stored times 65535, but title_bg_y holds plain pixels and is drawn unscaled.
            app.title_bg_x[i] = (y[srnd(app) % 4] + i*30)*65535;
            app.title_bg_y[i] = title_bg_y_tbl[(int)srnd(app) % 4];
            app.title_bg_spd[i] = title_bg_spd_tbl[(int)srnd(app) % 3];
        }
        app.srnd_x[0] = x;
        app.srnd_y[0] = y2;
        app.srnd_z[0] = z;
        app.srnd_w[0] = w;
    }

    private void draw_title(GameLib app)
    {
        int alpha, p, i, j, k;
        int base_base = 2048;
        int cld_y = 10;

        clip_enable_flg = false;
        SprReqSubF(shared_data.all_img[2], -88, -40, -1, -1, -1, -1, 0, 0, 1136f/Iget_image_width(2), 720f/Iget_image_height(2), 0, -1, 0, 100, 100);
        clip_enable_flg = true;

        p = 168*4+base_base;
        // A cloud is added every 1000 frames if a slot is free. The counter wraps at 30000, a
        // multiple of 1000, so the spacing stays even across the wrap.
        if (app.title_bg_cnt2%1000 == 0) {
            for (i = 0; i < 10; i++) {
                if (app.title_bg_use[i] == 0) {
                    app.title_bg_use[i] = 1;
                    app.title_bg_x[i] = screen_width*65535;
                    app.title_bg_y[i] = title_bg_y_tbl[(int)srnd(app) % 4];
                    app.title_bg_spd[i] = title_bg_spd_tbl[(int)srnd(app) % 3];
                    break;
                }
            }
        }
        app.title_bg_cnt2++;
        if (app.title_bg_cnt2 >= 30000) {
            app.title_bg_cnt2 = 0;
        }
        for (i = 0; i < 10; i++) {
            if (app.title_bg_use[i] != 0) {
                SprReqSubRGB(shared_data.all_img[app.all_idx[680]], app.title_bg_x[i]/65535, app.title_bg_y[i], app.all_ptn[p], app.all_ptn[p+1], app.all_ptn[p+2], app.all_ptn[p+3], /* 中心Ｘ */ 0, /* 中心Ｙ */ 0, /* 拡大率Ｘ */ 1f, /* 拡大率Ｙ */ 1f, /* 回転角度 */ 0, /* 回転中心Ｘ */ 0, /* 回転中心Ｙ */ 0, /* alpha */ 100, /* 色ブレンド */ 0xffffff);
                app.title_bg_x[i] -= app.title_bg_spd[i];
                if (app.title_bg_x[i]/65535 < -screen_ofx - app.all_ptn[p+2]) {
                    app.title_bg_use[i] = 0;
                }
            }
        }

        // The logo is revealed in 10-px strips. Strip i starts at frame i and gains 2% per frame,
        // so it is opaque after 50 frames. Opaque leading strips are drawn as one piece of j*10
        // px. logo_cnt becomes -1 once the last strip is opaque, and the logo is then drawn whole.
        if (app.logo_cnt != -1) {
            p = 163*4+base_base;
            app.logo_cnt++;
            j = 0;
            // (w+9)/10 rounds up. A width of 95 gives 10 strips, the last 5 px wide.
            for (i = 0; i < (app.all_ptn[p+2]+9)/10; i++) {
                if (app.logo_cnt > i) {
                    alpha = (app.logo_cnt - i)*2;
                    if (alpha > 100) {
                        j = i + 1;
                        if (j*10 >= app.all_ptn[p+2]) {
                            app.logo_cnt = -1;
                        }
                    } else {
                        k = 10;
                        if (i*10 + 10 > app.all_ptn[p+2]) {
                            k = app.all_ptn[p+2] - i*10;
                        }
                        SprReqSub(shared_data.all_img[app.all_idx[675]], 480 - app.all_ptn[p+2]/2 + (i*10), (-screen_ofy) + cld_y, app.all_ptn[p] + (i*10), app.all_ptn[p+1], k, app.all_ptn[p+3], 0, 0, 100, 100, 0, -1, 0, alpha, 100);
                    }
                }
            }
            if (j > 0) {
                SprReqSub(shared_data.all_img[app.all_idx[675]], 480 - app.all_ptn[p+2]/2, (-screen_ofy) + cld_y, app.all_ptn[p], app.all_ptn[p+1], j*10, app.all_ptn[p+3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
            }
        } else {
            draw_ptn(app, 675, 480 - get_ptn_width(app, 675)/2, (-screen_ofy) + cld_y);
        }

        if (app.gamPha != 57) {
            _drawImageNum(app, 3, 480 - Iget_image_width(3)/2, 610 + screen_ofy);
        }
    }

    /// <summary>
    /// Slots 0 to 3 map to offsets 0 to 3, and slots 4 and up to offsets 5 and up (4 -&gt; 5). The
    /// record index is 2+offset, so slot 3 writes index 5, the number quick_save_chk looks for.
    /// Returns -1 on failure.
    /// </summary>
    private int game_save(GameLib app, long timew, int save_no)
    {
        int i;
        int success = 1;
        int[] com_data = new int[]{0, 5};
        int offset;

        if (save_no <= 3) {
            offset = com_data[0] + save_no;
        } else {
            offset = com_data[1] + (save_no - 3 - 1);		//-1は３番目をスキップ
        }

        //プレイ時間計算
        app.startGameTime = currentTimeMillis();
        app.scr_hensu[441] = (short)(timew&0xffff);
        app.scr_hensu[442] = (short)((timew>>16)&0xffff);
        app.scr_hensu[443] = (short)((timew>>32)&0xffff);
        app.scr_hensu[444] = (short)((timew>>48)&0xffff);
        // After the raw millisecond value is stored, it becomes whole hours plus leftover seconds.
        // For example, 5,000,000 ms is 5000 s, giving 1 h and 1400 s. scr_hensu[446] holds seconds
        // within the hour, not minutes.
        timew /= 1000;
        app.scr_hensu[445] = (short)(timew/3600);
        timew %= 3600;
        app.scr_hensu[446] = ((short)timew);

        sp_chr_save(app, app.scr_hensu[460], app.scr_hensu[461]);		//ＳＰキャラ座標保存

        if (app.yuka_dam_ptn != -1) {
            app.scr_hensu[1244] = app.yuka_dam_posx;
            app.scr_hensu[1245] = app.yuka_dam_posy;
            app.scr_hensu[1243] = (short)app.yuka_dam_ptn;
        }

        if (save_no != 3) {
            app.scr_hensu[926] = get_now_quest(app, app.scr_flg, 0);
        }

        // The mem copies are refreshed before writing, so they match what is saved.
        for (i = 0; i < 7000; i++) {
            app.mem_flg[i] = app.scr_flg[i];
        }
        for (i = 0; i < 6000; i++) {
            app.mem_hensu[i] = app.scr_hensu[i];
        }

        // The quick slot stores the live player position unless clr_save_flg is set. Other slots
        // pass the stored position to q_save.
        if (save_no == 3) {
            if (app.clr_save_flg == 0) {
                app.mem_hensu[455] = app.scr_hensu[455] = app.gchr_object_x[app.plyIdx];
                app.mem_hensu[456] = app.scr_hensu[456] = app.gchr_object_y[app.plyIdx];
                app.mem_hensu[1271] = app.scr_hensu[1271] = app.gchr_muki[app.plyIdx];
            }
        } else {
            q_save(app, app.scr_hensu[455], app.scr_hensu[456], app.scr_hensu[1271]);
        }

        // Record layout: 7000 flag bytes, then 6000 shorts at byte 7000, for 7000 + 6000*2 = 19000
        // bytes.
        data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 7000);
        data_move_short2byte(app.any_buff, app.scr_hensu, 7000, 0, 6000);
        success = data_idx_save(app, app.any_buff, 2 + offset, 0, 19000);

        //セーブしていた場合
        if (save_no < 3 || save_no > 3) {
            if (app.sys_save[140] == 0 && get_have_item_num(app, 334, 0) != 0) {
                app.sys_save[140] = 1;
            }

            //前にプレイしていた番号を記録
            if (save_no < 3) {
                app.sys_save[4] = (sbyte)save_no;
            } else {
                // The last-played number skips slot 3, so slot 4 is recorded as 3.
                app.sys_save[4] = (sbyte)(save_no - 1);
            }

            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

            data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
            if (kakin_point_henkou) {
                kakin_point_henkou = false;
                kakin_point_update(app);
            }
        } else if (save_no == 3) {
            // The quick-save marker in sys_save is set only when the write succeeded.
            if (success > 0) {
                app.sys_save[17] = 1;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            }
        }

        if (success < 0) {
            success = -1;
        }

        return success;
    }

    /// <summary>
    /// Uses the same slot-to-record mapping as game_save. Both arrays are cleared first, so
    /// anything missing from the record reads as 0.
    /// </summary>
    private void game_load(GameLib app, int load_no)
    {
        int i;
        int[] com_data = new int[]{0, 5};
        int offset;
        if (load_no <= 3) {
            offset = com_data[0] + load_no;
        } else {
            offset = com_data[1] + (load_no - 3 - 1);		//-1は３番目をスキップ
        }

        for (i = 0; i < 7000; i++) {
            app.mem_flg[i] = app.scr_flg[i] = 0;
        }
        for (i = 0; i < 6000; i++) {
            app.mem_hensu[i] = app.scr_hensu[i] = 0;
        }

        data_idx_load(app, app.any_buff, 2 + offset, 19000);

        data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 7000);
        data_move_byte2short(app.scr_hensu, app.any_buff, 0, 7000, 6000);

        //高難易度ケアレスミス防止用、キーワード所持していたらIDフラグを立てておく
        if (app.sys_save[140] != 0 && get_have_item_num(app, 334, 0) == 0) {
            item_chk(app, 334, 1);
        }

        //チケットのIDフラグを建てる
        item_dat_set2(app, 339, GetTicket(app));
        item_dat_set2(app, 361, app.sys_save[193]);

        //実績情報の集計を実行
        rireki_trophy_housyuu_init(app);

        // These values are set after the record is loaded, so they always override the saved ones.
        if (shared_data.crack_flg == 0) {
            app.scr_flg[29] = 0;
        } else {
            app.scr_flg[29] = 1;
        }

        app.scr_hensu[39] = 0;
        app.scr_flg[185] = 0;
        if (shared_data.crack_flg != 0) {
            app.scr_flg[185] = 2;
        } else if (app.sys_save[32] != 0) {
            app.scr_flg[185] = 1;
        }

        // For slot 3, the mem copies are refreshed from the loaded data before load_set. For other
        // slots they are still cleared when load_set runs.
        if (load_no < 3 || load_no > 3) {
            load_set(app, false);
        } else {
            for (i = 0; i < 7000; i++) {
                app.mem_flg[i] = app.scr_flg[i];
            }
            for (i = 0; i < 6000; i++) {
                app.mem_hensu[i] = app.scr_hensu[i];
            }
            load_set(app, true);
        }

        game_q_save_flg = 1L;
        app.bk_layer_zoom = 0f;
        app.game_load_flg = 1;

        quest_clear_reset(app);

        trophy_data_chk(app, -1);
    }

    private int quick_save_chk(GameLib app)
    {
        int result = 0;
        // Returns 1 if the quick-save file (record 5) exists under mem_path, else 0.
        string file_name = mem_path + string.Format("savedata{0}", 5);

        if (System.IO.File.Exists(file_name)) {
            result = 1;
        }
        return result;
    }

    private void cock_half_wait_init(GameLib app)
    {
        if (shared_data.key_deg != -1 || icade_move_key_on()) {
            app.cock_half_wait = 0;
        } else {
            app.cock_half_wait = 40;
            app.cock_draw_alpha = 100;
        }
    }

    /// <summary>
    /// An empty file name returns 1 without reading. Otherwise it returns file_read's result for up
    /// to 524288 bytes.
    /// </summary>
    private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
    {
        int result = -1;

        if (map_ptn_file_tbl[idx][type].Length > 0) {
            result = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288);
        } else {
            result = 1;
        }
        return result;
    }

    //パッド切り替え中の描画処理
    private void pad_chg_draw(GameLib app, int alpha)
    {
        int scale, w, h;
        int x = 0, y = 0;

        if (app.key_pad_chg_draw != 0) {
            if (app.pad_chg_wait > 0) {
                draw_ptn_sub2(app, 182, /*x_pos*/ 870 + 20 + screen_ofx, /*y_pos*/ 415 + 20 - screen_ofy, /* SCALE */ 50, 50, /* ANGLE */ 0, alpha, 100, /* ROTATE_X */ 0, /* ROTATE_Y */ 0, /* ROTATE_CENTER */ 0, 0, 0, 0);
            } else {
                scale = get_tap_icon_scale(app, 100, KEY_DIR_24);
                if (scale != 100) {
                    w = get_ptn_width(app, 181)/2;
                    h = get_ptn_height(app, 181)/2;
                    // Centres the shrunken icon in its unscaled box. For w=40 at 90%, the offset
                    // is (40-36)/2 = 2.
                    x = (w - w*scale/100)/2;
                    y = (h - h*scale/100)/2;
                }
                draw_ptn_sub2(app, 181, /*x_pos*/ 870+ 20 + screen_ofx + x, /*y_pos*/ 415+ 20 - screen_ofy + y, /* SCALE */ 50*scale/100, 50*scale/100, /* ANGLE */ 0, alpha, 100, /* ROTATE_X */ 0, /* ROTATE_Y */ 0, /* ROTATE_CENTER */ 0, 0, 0, 0);
                // The touch area uses the unscaled size, so it does not shrink while the icon
                // pulses.
                sys_key_req(KEY_DIR_24, /*x_pos*/ 870+ 20 + screen_ofx, /*y_pos*/ 415+ 20 - screen_ofy, get_ptn_width(app, 181)/2, get_ptn_height(app, 181)/2, 1, 2);
            }
        }
    }

    private void pad_chg_chk(GameLib app)
    {
        int skip_time = 5;

        if (app.key_pad_chg_draw != 0 && (app.joyTrg & _KEY_DIR_24) != 0) {
            // A switch starts only when no wait is running and no move target is pending.
            if (app.pad_chg_wait == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
                snd_req_sub(app, 24, 1);

                ply_next_pos_init(app);
                GSYS.route_ctrl_init(1);
                zoom_tx = zoom_ty =-1;

                if (app.sys_save[28] <= 1) {
                    app.sys_save[28] = (sbyte)(app.sys_save[42] + 2);
                } else {
                    app.sys_save[28] = app.sys_save[62];
                }

                app.pad_chg_wait = (short)skip_time;
            }
        }
        return;
    }

    private void eat_data_init(GameLib app)
    {
        int i;

        for (i = 0; i < app.eat_keep_data.GetLength(0); i++) {
            app.eat_keep_data[i, 0] = -1;
            app.eat_keep_data[i, 1] = -1;
        }
        app.eat_keep_max = 0;
    }

    /// <summary>
    /// Entries past the array's capacity are dropped without notice.
    /// </summary>
    private void set_eat_data(GameLib app, int mode, int idx)
    {
        if (app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
            app.eat_keep_data[app.eat_keep_max, 0] = mode;
            app.eat_keep_data[app.eat_keep_max, 1] = idx;
            app.eat_keep_max++;
        }
    }

    /// <summary>
    /// Item ranges: 100-179 use wep_tex_chg_tbl, 180-227 use amr_tex_chg_tbl, and 228-304 use
    /// ace_fbx_name. Item 253 always counts.
    /// </summary>
    private int tex_fbx_chg_soubi_chk(int item_no)
    {
        int flg = 0;

        if (item_no >= 0+100 && item_no < 80+100) {
            if (wep_tex_chg_tbl[item_no-100] != 0) {
                flg = 1;
            }
        } else if (item_no >= 80+100 && item_no < 48+80+100) {
            if (amr_tex_chg_tbl[item_no-(80+100)] != 0) {
                flg = 1;
            }
        } else if (item_no >= 48+80+100 && item_no < 77+48+80+100) {
            if (ace_fbx_name[item_no-(48+80+100)] != string.Empty || item_no == 253) {
                flg = 1;
            }
        }

        return flg;
    }

    private int get_item_icon(int item_no)
    {
        int i;
        int idx = -1;

        // Takes the first row whose half-open range [col 1, col 2) holds the item, or -1 if none.
        // A row covering 100-179 must not be row 0, since rwep_icon_tbl is indexed by i-1.
        for (i = 0; i < item_icon_idx_tbl.GetLength(0); i++) {
            if (item_no >= item_icon_idx_tbl[i, 1] && item_no < item_icon_idx_tbl[i, 2]) {
                idx = item_icon_idx_tbl[i, 0];
                if (item_no >= 0+100 && item_no < 80+100) {	//100～179
                    if (tex_fbx_chg_soubi_chk(item_no) != 0) {
                        idx = rwep_icon_tbl[i-1];
                    }
                } else if (item_no >= 80+100 && item_no < 48+80+100) {
                    if (tex_fbx_chg_soubi_chk(item_no) != 0) {
                        idx = 302;
                    }
                } else if (item_no >= 48+80+100 && item_no < 77+48+80+100) {
                    if (tex_fbx_chg_soubi_chk(item_no) != 0) {
                        idx = 303;
                    }
                }
                break;
            }
        }
        return idx;
    }

    private void draw_now_loading(GameLib app, int time, int alpha)
    {
        if (app.now_loading_type == 0) {
            // Picked once from the clock: seconds 0-9 give 1, 10-19 give 2, 20-29 give 3, and the
            // cycle repeats. It holds until now_loading_type is reset to 0.
            app.now_loading_type = (byte)(DateTime.Now.Second/10 % 3 + 1);
        }
        draw_ptn_sub2(app, 31, 685, 608 + screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        if (app.now_loading_type == 1) {
            draw_ptn_sub2(app, 159, 600 - (time&1)*5, 610 + screen_ofy -40+10, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        } else if (app.now_loading_type == 2) {
            draw_ptn_sub2(app, 159, 600, 610 + screen_ofy -40+10 -(time&1)*5, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        } else {
            draw_ptn_sub2(app, 159, 600, 610 + screen_ofy -40, 100, 100, 0, 100, 100, 0, 0, 0, 0, (time%8)*45, 0);
        }

        return;
    }

    /// <summary>
    /// Draws the base sprite, then the face, then the mouth. tere_type overrides face_type. A
    /// face_type or mouth_type of 0 draws nothing for that part.
    /// </summary>
    private void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
    {
        draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);

        int i, j;
        int ptn = -1;
        int ptn2 = -1;
        if (tere_type != 0) {
            ptn = base_ptn + face_ptn_ofs_tbl[36 + face_type];
        } else if (face_type > 0) {
            ptn = base_ptn + face_ptn_ofs_tbl[face_type - 1];
        }

        if (ptn >= 0) {
            // bup_chr 7 with a face of 10 or more takes its face position from row 10. Its mouth
            // still uses row 7.
            if (bup_chr != 7 || face_type < 10) {
                i = x + face_pos_tbl[bup_chr][0];		//表情位置
                j = y + face_pos_tbl[bup_chr][1];
                if (shared_data.sprite_hanten_flg == 1) {
                    // Mirroring reflects the part within the base width. With x=0, a base 200
                    // wide, an offset of 50 and a part 40 wide, it lands at 110.
                    i = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][0] - get_ptn_width(app, ptn);
                }
            } else {
                i = x + face_pos_tbl[10][0];		//表情位置
                j = y + face_pos_tbl[10][1];
                if (shared_data.sprite_hanten_flg == 1) {
                    i = x + get_ptn_width(app, base_ptn) - face_pos_tbl[10][0] - get_ptn_width(app, ptn);
                }
            }

            draw_ptn_sub2(app, ptn, i, j, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }

        if (mouth_type > 0) {
            ptn2 = base_ptn + face_ptn_ofs_tbl[18 + (mouth_type-1)];
        }

        if (ptn2 >= 0) {
            i = x + face_pos_tbl[bup_chr][2];		//口位置
            j = y + face_pos_tbl[bup_chr][3];
            if (shared_data.sprite_hanten_flg == 1) {
                i = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][2] - get_ptn_width(app, ptn2);
            }
            draw_ptn_sub2(app, ptn2, i, j, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
        }
    }

    private int get_now_world(GameLib app)
    {
        return get_now_world_sub(app, -1);
    }
}
