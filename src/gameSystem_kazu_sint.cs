//------------------------------------------------------------//
//              ゲームシステム                       //
// gameSystem.cs                        	//
//------------------------------------------------------------//
using System.Runtime.InteropServices;
using UnityEngine;



public partial class gameSystem
{
    // [マップ番号 - 1] = 曲番号
    short[] map_bgm_tbl = { 0, 3, 0, 0, 0, 0, 0, 0, 2 };	// 2 草原, 9 はじまりの町


     /// <summary>
     /// Copies view slot idx from the v2_* arrays into the live scr_* and mini_scr_* fields, so
     /// later scrolling and drawing code runs against that view; v2_scr_pop does the reverse copy,
     /// and the two are used as a pair around work on one view.
     /// </summary>
     void v2_scr_push(GameLib app, int idx)
    {
        app.scr_x = app.v2_scr_x[idx];
        app.scr_y = app.v2_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];

        app.mini_scr_x = app.v2_mini_scr_x[idx];
        app.mini_scr_y = app.v2_mini_scr_y[idx];
        app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
        app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
        app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
        app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
    }

     /// <summary>
     /// Saves the live scroll and mini-map fields back into slot idx, so any scrolling done while
     /// the slot was loaded by v2_scr_push is kept for that view.
     /// </summary>
     void v2_scr_pop(GameLib app, int idx)
    {
        app.v2_scr_x[idx] = app.scr_x;
        app.v2_scr_y[idx] = app.scr_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;

        app.v2_mini_scr_x[idx] = app.mini_scr_x;
        app.v2_mini_scr_y[idx] = app.mini_scr_y;
        app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
    }
     void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
    {

        // The error flag and offset are cleared first, so a call with all-zero bounds, or with a
        // span wide enough for the screen, leaves no stale state from an earlier call.
        app.map_stop_err_flg = 0;
        app.map_stop_err_ofx = 0;
        // Bounds that are all zero mean no scroll limit, so the width check is skipped and only
        // the zeros are stored.
        if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
        {
            // Checks whether the allowed horizontal span is narrower than the screen's map area in
            // pixels. Example: map_put_size_x 10 and map_cel_size 16 give 160; bounds 0..100 leave
            // a gap of 60, so map_stop_err_ofx becomes 30, half the gap, and the flag stays 2
            // because min_x is 0.
            if (max_x - min_x < app.map_put_size_x * app.map_cel_size)
            {
                app.map_stop_err_flg = 2;
                // Rounds screen_width up to whole 60-pixel units, for example 250 becomes 5.
                app.map_stop_err_sizex = (short)((screen_width + 60 - 1) / 60);
                app.map_stop_err_ofx = (short)((app.map_put_size_x * app.map_cel_size - (max_x - min_x)) / 2);
                if (min_x != 0) app.map_stop_err_flg = 1;
            }
        }

        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;

    }
     void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
    {
        // scr_hensu[452 + idx] records which character slot idx follows; v2_chr_view_chk reads
        // these entries back.
        app.scr_hensu[452 + idx] = (short)chr;
        // The view starts at the followed character's position, and the dot sizes are the cell
        // counts times map_cel_size, for example 12 cells of 16 pixels give 192.
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
        app.v2_scr_put_size_x[idx] = put_x;
        app.v2_scr_put_size_y[idx] = put_y;
        app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
        app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
        app.v2_scr_ofs_x[idx] = ofs_x;
        app.v2_scr_ofs_y[idx] = ofs_y;

        // The mini-map copy of the view shares the main view's origin but takes its size from the
        // global mini-map size, not from put_x and put_y.
        app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
        app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
        app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
    }
     /// <summary>
     /// Returns the first view slot whose area overlaps the character's box, or -1 when none does;
     /// scr_hensu[451] is the highest slot index searched, so 0 checks one view and 1 checks two.
     /// </summary>
     int v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int i;
        int cx = app.gchr_x[chr];
        int cy = app.gchr_y[chr];
        int chr_sx = app.gchr_atr_size_x[chr];
        int chr_sy = app.gchr_atr_size_y[chr];

        for (i = 0; i <= app.scr_hensu[451]; i++)
        {
            // The left and top edges are widened by one cell, so a character up to one cell above
            // or left of a view still counts as inside it; the right and bottom edges are not
            // widened.
            if (cx + chr_sx > app.v2_scr_x[i] - app.map_cel_size && cx < app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i] &&
                cy + chr_sy > app.v2_scr_y[i] - app.map_cel_size && cy < app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i])
            {
                return (i);
            }
        }
        return (-1);
    }

     void char_view_change(GameLib app, int num)
    {
        gctrl_char_view_change(app, num);
    }

     /// <summary>
     /// Returns 0 when the character is the one followed by slot 0, 1 when a second view is active
     /// (scr_hensu[451] is 1) and slot 1 follows it, else -1; slot 0 is tested first, so a
     /// character followed by both views gives 0.
     /// </summary>
     int v2_chr_view_chk(GameLib app, int chr)
    {
        if (app.scr_hensu[452] == chr)
        { // 表画面
            return (0);
        }
        else if (app.scr_hensu[451] == 1 && app.scr_hensu[453] == chr)
        { // 裏画面
            return (1);
        }
        return (-1);
    }



     void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        // The last two arguments, -1 and 0, are fixed for this wrapper; all other values pass
        // through unchanged.
        java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
    }


     void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        // Builds the file name from the base name and num padded to three digits, so "face" with 7
        // gives "face_007".
        string name_buf = string.Format("{0}_{1:D3}", name, num);

        // cut_cen_data_flg only chooses the last argument, 1 or 0, passed to the loader.
        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file(app, name_buf, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }
        else
        {
            java_image_ptn_set_file(app, name_buf, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }

        // The slot is marked loaded without checking the loader's result, which is what lets
        // draw_ptn_sub draw from it.
        app.img_type_tbl[imgIdx] = 1;
    }

     void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string name_buf = string.Format("{0}_{1:D3}", name, num);
        if (app.cut_cen_data_flg)
        {
            java_image_ptn_set_file_png(app, name_buf, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }
        else
        {
            java_image_ptn_set_file_png(app, name_buf, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }

        app.img_type_tbl[imgIdx] = 1;
    }


     int image_set(GameLib app, sbyte[] buf, int imgIdx, int size)
    {
        // java_image_set returns -1 on failure; only a success marks the slot as loaded, and the
        // result is passed back to the caller either way.
        int ret= java_image_set(buf, imgIdx, size);

        if (ret != -1) app.img_type_tbl[imgIdx] = 1;
        return ret;
    }

     int image_set_png(GameLib app, string name, int imgIdx)
    {
        java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
        // Success is read from shared_data.all_img after the load, where -1 marks an empty slot;
        // that same value is the return value.
        if (shared_data.all_img[imgIdx] != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return shared_data.all_img[imgIdx];
    }

     void image_delete(GameLib app, int imgIdx)
    {
        // Frees the image and clears its type, so draw_ptn_sub and draw_ptn_sub_rgb skip any
        // pattern that still points at this slot.
        Iimage_free(imgIdx);
        app.img_type_tbl[imgIdx] = 0;
    }

     /// <summary>
     /// Moves rather than copies: the texture, load type and image type go from imgIdx2 to imgIdx,
     /// then imgIdx2 is emptied (all_img -1, texture null, load type 0). Nothing happens if imgIdx2
     /// is already empty.
     /// </summary>
     void image_copy(GameLib app, int imgIdx, int imgIdx2)
    {
        if (shared_data.all_img[imgIdx2] != -1)
        {
            app.img_type_tbl[imgIdx] = app.img_type_tbl[imgIdx2];
            img_load_type[imgIdx] = img_load_type[imgIdx2];
            // The texture is read through imgIdx2's all_img entry before that entry is set to -1,
            // so this step must come before the clearing lines below.
            tex_tbl[imgIdx] = tex_tbl[shared_data.all_img[imgIdx2]];
            shared_data.all_img[imgIdx] = imgIdx;
            tex_tbl[shared_data.all_img[imgIdx2]] = null;
            shared_data.all_img[imgIdx2] = -1;
            img_load_type[imgIdx2] = 0;
        }
    }

     int get_image_size(GameLib app, int imgIdx, int get_size_flg)
    {
        int size = 0;

        // get_size_flg 0 asks for the width; any other value asks for the height.
        if (get_size_flg == 0)
        {
            size = Iget_image_width(shared_data.all_img[imgIdx]);
        }
        else
        {
            size = Iget_image_height(shared_data.all_img[imgIdx]);
        }

        return size;

    }


     void draw_ptn(GameLib app, int ptn, int x, int y)
    {
        draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
    }

     void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
    {
        int ptn_idx;
        int rotate;
        int alpha_buf = 0;
        int alpha = 100;

        // Patterns whose image slot is not marked loaded (img_type_tbl not 1) are skipped without
        // drawing anything.
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            // all_ptn holds four values per pattern, so pattern 5 uses entries 20 to 23, all
            // passed to SprReqSub.
            ptn_idx = ptn * 4;
            rotate = 0;
            // trans_mode 1 to 3 give a rotation in degrees; 4 to 7 also set the shared flip flag,
            // alone or with the same three rotations; other values draw unrotated.
            switch (app.trans_mode)
            {
                case 1: // 右90°回転
                    rotate = 90;
                    break;
                case 2: // 180°回転
                    rotate = 180;
                    break;
                case 3: // 反時計回りに90回転
                    rotate = 270;
                    break;
                case 4: // 上下反転(表示要検討)
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 5: // 反転＋右90°回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 90;
                    break;
                case 6: // 反転＋180°回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 180;
                    break;
                case 7: // 反転＋反時計回りに90回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 270;
                    break;
                default:
                    break;
            }
            // alpha_flg 2 sets the additive value 4096, 1 halves the opacity to 50, and 5 uses
            // app.draw_req_alpha; any other value draws fully opaque.
            if (alpha_flg == 2)
            {	// add
                alpha_buf = 4096;
            }
            else if (alpha_flg == 1)
            {	// half
                alpha = 50;
            }
            else if (alpha_flg == 5)
            {	// パターンパレット
                alpha = app.draw_req_alpha;
            }
            SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptn_idx + 0], app.all_ptn[ptn_idx + 1], app.all_ptn[ptn_idx + 2], app.all_ptn[ptn_idx + 3], 0, 0, scalex, scaley, rotate, -1, alpha_buf, alpha, 100);
            // The flip flag is shared, so it is reset right after the request; otherwise the next
            // sprite would be drawn flipped too.
            shared_data.sprite_hanten_flg = 0;
        }
	}

     /// <summary>
     /// Same pattern, rotation and alpha handling as draw_ptn_sub, but the sprite is tinted with
     /// rgb.
     /// </summary>
     void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb)
    {
        int ptn_idx;
        int rotate;
        int alpha_buf = 0;
        int alpha = 100;

        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            ptn_idx = ptn * 4;
            rotate = 0;
            switch (app.trans_mode)
            {
                case 1: // 右90°回転
                    rotate = 90;
                    break;
                case 2: // 180°回転
                    rotate = 180;
                    break;
                case 3: // 反時計回りに90回転
                    rotate = 270;
                    break;
                case 4: // 上下反転(表示要検討)
                    shared_data.sprite_hanten_flg = 1;
                    break;
                case 5: // 反転＋右90°回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 90;
                    break;
                case 6: // 反転＋180°回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 180;
                    break;
                case 7: // 反転＋反時計回りに90回転
                    shared_data.sprite_hanten_flg = 1;
                    rotate = 270;
                    break;
                default:
                    break;
            }
            if (alpha_flg == 2)
            {	// add
                alpha_buf = 4096;
            }
            else if (alpha_flg == 1)
            {	// half
                alpha = 50;
            }
            else if (alpha_flg == 5)
            {	// パターンパレット
				alpha = app.draw_req_alpha;
            }
            // Unlike draw_ptn_sub, the scale is passed as a fraction, so 130 becomes 1.3f.
            SprReqSubRGB(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptn_idx + 0], app.all_ptn[ptn_idx + 1],
                app.all_ptn[ptn_idx + 2], app.all_ptn[ptn_idx + 3], 0, 0, scalex / 100.0f, scaley / 100.0f, rotate,-1, alpha_buf, alpha, rgb);
            shared_data.sprite_hanten_flg = 0;
        }
	}

     void draw_ptn_center(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha)
    {
        int ptn_idx;
        ptn_idx = ptn * 4;
        // Moves x left by half the scaled value in the low 16 bits of the pattern's third entry.
        // Example: 40 at scale 150 gives 40 * 150 / 100 / 2 = 30, so x drops by 30 and the pattern
        // is centred on the given x.
        x -= ((int)(app.all_ptn[ptn_idx + 2]) & 0xffff) * scalex / 100 / 2;
        draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0 /*f_hanten*/, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
    }



     void draw_kazu(GameLib app, long data, int zketa, int psX, int psY)
    {
        // Draws with colour index 0 (no tint) and digit size set 0.
        draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
    }


	/// <summary>
	/// Per digit size set: column 0 is the scale passed to draw_ptn_sub, column 1 is the step in
	/// pixels between digits.
	/// </summary>
	int[,] num_size_tbl = new int[2,2]{ 
		{ 20, 20 }, 
		{ 26, 26}
	};
	/// <summary>
	/// 24-bit RGB tints picked by the col argument; col 0 takes the untinted path, so entry 0 is
	/// not read there.
	/// </summary>
	int[] ptn_col_tbl = new int[8]{
		0xffffff, 0xff0000, 0xffff00, 0xff00, 0xffff, 0xff, 0xff00ff, 0x000000
	};
	/// <summary>
	/// Scales used instead of num_size_tbl when a tint is applied, indexed by the same img_no.
	/// </summary>
	short[,] num_size_tbl2 = new short[2,2]{
		{ 100, 100 },
		{ 130, 130}
	};
     /// <summary>
     /// Draws digits right to left, starting at psX and stepping left, using patterns 0 to 9
     /// (column is 0). zketa is the minimum digit count, padded with zeros. Example: data 7, zketa
     /// 3, w_size 0, img_no 0 draws 7 at psX, 0 at psX-20 and 0 at psX-40.
     /// </summary>
     void draw_kazu_img_sub(GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size)
    {
        int f;
        int alpha = 0;
        int column;
        int fMinus = 0;
        column = 0;
        // alpha 5 makes draw_ptn_sub use app.draw_req_alpha; this only applies on the untinted
        // default-size path.
        if (app.draw_req_alpha != 100)
        {
            alpha = 5;
        }
        if (data < 0)
        {
            fMinus = 1;
            data *= -1;
        }
        do
        {
            f = (int)(data % 10);
            data /= 10;
            // w_size 0 uses the size tables for scale and spacing; any other value uses the
            // caller's scale and w_size as the spacing.
            if (w_size == 0)
            {
                if (col == 0)
                {
                    draw_ptn_sub(app, column + f, psX, psY, num_size_tbl[img_no,0], num_size_tbl[img_no,0], alpha);
                }
                else
                {
                    draw_ptn_sub_rgb(app, column + f, psX, psY, num_size_tbl2[img_no,0], num_size_tbl2[img_no,0], 0, ptn_col_tbl[col]);
                }
                psX -= (int)num_size_tbl[img_no,1];
            }
            else
            {
                if (col == 0)
                {
                    draw_ptn_sub(app, column + f, psX, psY, scalex, scaley, 0);
                }
                else
                {
                    draw_ptn_sub_rgb(app, column + f, psX, psY, scalex, scaley, 0, ptn_col_tbl[col]);
                }
                psX -= w_size;
            }

            // zketa counts down once per drawn digit, so the loop runs until both the value and
            // the padding are used up; zero with zketa 0 still draws one "0".
            if (zketa != 0)
                zketa--;
        } while (data != 0 || zketa != 0);
    }

     void draw_kazu_img(GameLib app, long data, int zketa, int psX, int psY, int col, int img_no)
    {
        draw_kazu_img_sub(app, data, zketa, psX, psY,(int)100, (int)100, col, img_no, 0);
    }

     void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY)
    {
        long keta;
        int fMinus = 0;
        long ww;

        if (data < 0)
        {
            fMinus = 1;
            data *= -1;
        }

        // Every digit advances by the width of "1", so the spacing is the same for all digits.
        ww = get_str_width("1");

        do
        {
            keta = (int)(data % 10);

            data /= 10;
            _drawString("" + keta, psX, psY);
            psX -= (int)ww;
            if (zketa != 0) 
                zketa--;

        } while (data != 0 || zketa != 0);

        // The minus sign goes one digit width left of the leftmost digit.
        if (fMinus != 0)
        {
            _drawString("-", psX, psY);
        }

    }


     /// <summary>
     /// Returns the total advance that draw_kazu_str_sub will use for the digits, with the same
     /// digit count and zketa padding. A sign is not counted; the caller passes a positive value.
     /// </summary>
     int kazu_str_width_get(long data, int zketa, int mode, int ofs)
    {
        int keta;
        int len = 0;
        int ww;

        ww = get_str_width("1");

        do
        {
            keta = (int)(data % 10);
            data /= 10;


            // ofs of 0 or more forces a fixed advance per digit; otherwise mode 0 uses the width
            // of "1" and mode 1 the width of each full-width digit.
            if (ofs >= 0)
            {
                len += ofs;
            }
            else if (mode == 0)
            {
                len += ww;
            }
            else
            {
                len += get_str_width(num_str_large[keta]);
            }
            if (zketa != 0) 
                zketa--;

        } while (data != 0 || zketa != 0);



        return len;
    }

     int draw_kazu_str_sub(GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs)
    {
        // Indexed by mode, so mode must be 0 or 1 when a minus sign is drawn.
        string[] minus = { "-", "－" };
        int keta;
        int fMinus = 0;
        int px = psX;
        int ww;


        ww = get_str_width("1");

        if (data < 0)
        {
            fMinus = 1;
            data *= -1;
        }

        // Type bit 0 centres the number. psX moves right by half the total width, then back by one
        // advance, because digits are drawn at psX from the rightmost one. Example: mode 0, width
        // of "1" 10, data 123, psX 100: 100 + 15 - 10 = 105, so digits land at 105, 95 and 85.
        if ((type & 1) != 0)
        {	// 中央合わせ
            psX += kazu_str_width_get(data, zketa, mode, ofs) / 2;
            if (ofs >= 0)
            {
                psX -= ofs;
            }
            else if (mode == 0)
            {
                psX -= ww;
            }
            else
            {
                psX -= get_str_width(num_str_large[0]);
            }
            // The centring bit is cleared before type is passed on to drawString_sub.
            type &= ~1;
        }

        do
        {
            keta = (int)(data % 10);

            data /= 10;
            if (mode == 0)
            {	// 型抜き文字の場合
                drawString_sub(app, "" + keta, psX, psY, type);
            }
            else
            {
                drawString_sub(app, "" + num_str_large[keta], psX, psY, type);
            }
            // px keeps the x of the last digit drawn, so the return value is the leftmost drawn x.
            px = psX;
            if (ofs >= 0)
            {
                psX -= ofs;
            }
            else if (mode == 0)
            {
                psX -= ww;
            }
            else
            {
                // In mode 1 the step uses the width of the digit just drawn, so full-width digits
                // of different widths stay packed.
                psX -= get_str_width(num_str_large[keta]);
            }
            if (zketa != 0) 
                zketa--;

        } while (data != 0 || zketa != 0);

        if (fMinus != 0)
        {
            drawString_sub(app, minus[mode], psX, psY, type);
            // With a sign, the returned x is the minus sign's position instead of the leftmost
            // digit's.
            px = psX;
        }

        return (px);
    }


     string[] num_str_large = 
     { 
        "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" 
     };






     /// <summary>
     /// Rebuilds a 64-bit value from four 16-bit words in scr_hensu[441..444], lowest word first.
     /// </summary>
     long get_game_time(GameLib app)
    {
        int i;
        short[] dat = new short[4];

        for (i = 0; i < 4; i++)
        {
            dat[i] = app.scr_hensu[441 + i];
        }

        long sum;
        long @long;
        @long = dat[0];
        // Each word is masked to 16 bits before shifting, so a negative short adds no sign bits to
        // the higher words.
        sum = @long & 0xffff;
        @long = dat[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = dat[2];
        sum |= (@long & 0xffff) << ((int)32);
        @long = dat[3];
        sum |= (@long & 0xffff) << ((int)48);

        return (sum);
    }


     /// <summary>
     /// Adds the time passed since app.startGameTime to the stored total and limits the result to
     /// 3599999 * 1000, that is 3,599,999,000.
     /// </summary>
     long now_get_game_time(GameLib app)
    {
        long wk;

        wk = get_game_time(app);
        wk += currentTimeMillis() - app.startGameTime;
        long LL = 3599999L;
        LL *= 1000;
        // 3,599,999,000 is below 2^32, so this mask leaves the limit unchanged.
        LL &= 0xffffffff;
        if (wk >= LL)
        {
            wk = LL;
        }
        return wk;
    }



     void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set)
    {
        int i = 0;
        // bit counts from 0 and len is a byte count; len is lowered by one so it can be compared
        // with the byte index. Example: bit 10 gives byte 1, bit 2, and is ignored when len is 1.
        len -= 1;
        i = bit / 8;
        bit %= 8;
        if (len < i) return;
        if (set == 0)
        {
            // The mask is built as an int and cast to sbyte, so bit 7 can also be set or cleared.
            sdat[idx + i] &= (sbyte)(~(1 << bit));
        }
        else
        {
            sdat[idx + i] |= (sbyte)(1 << bit);
        }
    }

     int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit)
    {

        int i = 0;
        len -= 1;
        i = bit / 8;
        bit %= 8;
        // Bits past the last byte read as 0 instead of indexing outside the range.
        if (len < i) return 0;
        if ((sdat[idx + i] & (1 << bit)) != 0)
        {
            return (1);
        }
        return (0);
    }

     /// <summary>
     /// bit numbers start at 1 here, unlike byte_bit_set. Words hold 16 bits each, and bits
     /// past len words are ignored.
     /// </summary>
     void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set)
    {
        int i = 0;
        // Example: bit 17 becomes 16 after the decrement, giving word 1 and bit 0 of that word.
        bit -= 1;
        len -= 1;
        i = bit / ((int)16);
        bit %= ((int)16);
        if (len < i) return;
        if (set == 0)
        {
            sdat[idx + i] &= (short)(~(1 << bit));
        }
        else
        {
            sdat[idx + i] |= (short)(1 << bit);
        }
    }

     int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit)
    {
        int i = 0;
        bit -= 1;
        len -= 1;
        i = bit / ((int)16);
        bit %= ((int)16);
        // Bits past len words read as 0.
        if (len < i) return 0;
        if ((sdat[idx + i] & (1 << bit)) != 0)
        {
            return (1);
        }
        return (0);
    }



     /// <summary>
     /// Reads two words as a 32-bit value, low word first. The low word is masked to stay unsigned
     /// and the high word keeps its sign. Example: 0xFFFF and 1 give 65535 + 65536 = 131071.
     /// </summary>
     int sint_get(GameLib app, short[] sdat, int idx)
    {
        int d;
        d = (sdat[idx + 0] & 0xffff);
        d += (sdat[idx + 1] * 65536);
        return d;

    }

     void sint_set(GameLib app, short[] sdat, int idx, int dat)
    {
        // Stores the low 16 bits at idx and the high 16 bits at idx + 1, the layout sint_get
        // reads.
        sdat[idx + 0] = (short)(dat & 0xffff);
        sdat[idx + 1] = (short)((dat >> (int)16) & 0xffff);

    }

     void sint_add(GameLib app, short[] sdat, int idx, int add)
    {
        int d;
        d = (sdat[idx + 0] & 0xffff);
        d += (sdat[idx + 1] * 65536);
        // The sum is computed in int, so values past the int range wrap before they are split back
        // into the two words.
        d += add;
        sdat[idx + 0] = (short)(d & 0xffff);
        sdat[idx + 1] = (short)((d >> (int)16) & 0xffff);
    }

     /// <summary>
     /// Returns stored value minus chk; callers read the sign (negative, zero, positive) as the
     /// comparison.
     /// </summary>
     int sint_cmp(GameLib app, short[] sdat, int idx, int chk)
    {
        int d;
        d = (sdat[idx + 0] & 0xffff);
        d += (sdat[idx + 1] * 65536);
        d -= chk;
        return d;
    }

     /// <summary>
     /// Same packing as get_game_time, but the four words can be anywhere in sdat; idx holds the
     /// lowest 16 bits and idx4 the highest.
     /// </summary>
     long sint_get2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4)
    {
        long sum;
        long @long;
        long[] l = new long[4];
        l[0] = sdat[idx + 0];
        l[1] = sdat[idx2];
        l[2] = sdat[idx3];
        l[3] = sdat[idx4];
        @long = l[0];
        sum = @long & 0xffff;
        @long = l[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = l[2];
        sum |= (@long & 0xffff) << ((int)32);
        @long = l[3];
        sum |= (@long & 0xffff) << ((int)48);

        return sum;

    }

     /// <summary>
     /// Three-word form: gives an unsigned 48-bit value from idx (low), idx2 and idx3 (high).
     /// </summary>
     long sint_get2(GameLib app, short[] sdat, int idx, int idx2, int idx3)
    {
        long sum;
        long @long;
        long[] l = new long[3];
        l[0] = sdat[idx + 0];
        l[1] = sdat[idx2];
        l[2] = sdat[idx3];
        @long = l[0];
        sum = @long & 0xffff;
        @long = l[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = l[2];
        sum |= (@long & 0xffff) << ((int)32);
        return sum;
    }

     /// <summary>
     /// The result is an int, so a high word with bit 15 set makes it negative.
     /// </summary>
     int sint_get2(GameLib app, short[] sdat, int idx, int idx2)
    {
        int d;
        d = (sdat[idx + 0] & 0xffff);
        d |= (sdat[idx2] & 0xffff) << (int)16;
        return d;
    }

     /// <summary>
     /// Splits dat into four 16-bit words, idx lowest and idx4 highest; it is the inverse of the
     /// four-index sint_get2.
     /// </summary>
     void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat)
    {
        sdat[idx] = (short)(dat & 0xffff);
        sdat[idx2] = (short)((dat >> (int)16) & 0xffff);
        sdat[idx3] = (short)((dat >> (int)32) & 0xffff);
        sdat[idx4] = (short)((dat >> (int)48) & 0xffff);
    }
     void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat)
    {
        sdat[idx] = (short)(dat & 0xffff);
        sdat[idx2] = (short)((dat >> (int)16) & 0xffff);
        sdat[idx3] = (short)((dat >> (int)32) & 0xffff);
    }
     void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int dat)
    {
        sdat[idx] = (short)(dat & 0xffff);
        sdat[idx2] = (short)((dat >> (int)16) & 0xffff);
    }

     /// <summary>
     /// Reads the scattered 64-bit value, adds add (a negative add subtracts) and writes all four
     /// words back in the same order.
     /// </summary>
     void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add)
    {
        long sum;
        long @long;
        long[] l = new long[4];
        l[0] = sdat[idx];
        l[1] = sdat[idx2];
        l[2] = sdat[idx3];
        l[3] = sdat[idx4];
        @long = l[0];
        sum = @long & 0xffff;
        @long = l[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = l[2];
        sum |= (@long & 0xffff) << ((int)32);
        @long = l[3];
        sum |= (@long & 0xffff) << ((int)48);

        sum += add;
        sdat[idx] = (short)(sum & 0xffff);
        sdat[idx2] = (short)((sum >> ((int)16)) & 0xffff);
        sdat[idx3] = (short)((sum >> ((int)32)) & 0xffff);
        sdat[idx4] = (short)((sum >> ((int)48)) & 0xffff);

    }
     /// <summary>
     /// Three-word form: a carry out of the 48 bits is dropped when the words are written back.
     /// </summary>
     void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int add)
    {
        long sum;
        long @long;
        long[] l = new long[3];
        l[0] = sdat[idx];
        l[1] = sdat[idx2];
        l[2] = sdat[idx3];
        @long = l[0];
        sum = @long & 0xffff;
        @long = l[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = l[2];
        sum |= (@long & 0xffff) << ((int)32);

        sum += add;
        sdat[idx] = (short)(sum & 0xffff);
        sdat[idx2] = (short)((sum >> ((int)16)) & 0xffff);
        sdat[idx3] = (short)((sum >> ((int)32)) & 0xffff);
    }

     /// <summary>
     /// The two words are combined in int arithmetic before widening to long, then the sum is split
     /// back into idx and idx2.
     /// </summary>
     void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int add)
    {
        long sum;
        sum = (long)(sdat[idx + 0] & 0xffff);
        sum |= (long)((sdat[idx2] & 0xffff) << ((int)16));

        sum += add;
        sdat[idx + 0] = (short)(sum & 0xffff);
        sdat[idx2] = (short)((sum >> ((int)16)) & 0xffff);
    }

     /// <summary>
     /// Returns the scattered value minus chk, so only the sign matters to callers doing a
     /// comparison.
     /// </summary>
     long sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk)
    {
        long sum;
        long @long;
        long[] l = new long[4];
        l[0] = sdat[idx];
        l[1] = sdat[idx2];
        l[2] = sdat[idx3];
        l[3] = sdat[idx4];
        @long = l[0];
        sum = @long & 0xffff;
        @long = l[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = l[2];
        sum |= (@long & 0xffff) << ((int)32);
        @long = l[3];
        sum |= (@long & 0xffff) << ((int)48);

        sum -= chk;
        return sum;
    }

     long sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk)
    {
        long sum;
        long @long;
        long[] l = new long[3];
        l[0] = sdat[idx];
        l[1] = sdat[idx2];
        l[2] = sdat[idx3];
        @long = l[0];
        sum = @long & 0xffff;
        @long = l[1];
        sum |= (@long & 0xffff) << ((int)16);
        @long = l[2];
        sum |= (@long & 0xffff) << ((int)32);
        sum -= chk;
        return sum;
    }

     int sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int chk)
    {
        int d = 0;
        d = (sdat[idx + 0] & 0xffff);
        d |= (((sdat[idx2]) & 0xffff)) << ((int)16);
        d -= chk;
        return d;
    }

     /// <summary>
     /// Reads siz bytes little-endian, so bytes 0x34, 0x12 give 0x1234. siz 0 gives 0, and siz 4
     /// with a top byte of 0x80 or more gives a negative int.
     /// </summary>
     int bdat_get(GameLib app, sbyte[] bdat, int idx, int siz)
    {
        int i;
        int d = 0;

        // Walks from the highest byte down, shifting earlier bytes up by 8 before adding the next.
        for (i = siz - 1; i >= 0; i--)
        {
            d <<= 8;
            d |= (int)(bdat[idx + i] & 0xff);
        }

        return d;
    }

     void bdat_set(GameLib app, sbyte[] bdat, int idx, int dat, int siz)
    {
        int i;
    
        // Writes the lowest byte first, the inverse of bdat_get; bits above siz bytes are dropped.
        for (i = 0; i < siz; i++)
        {
            bdat[idx] = (sbyte)(dat & 0xff);
            idx++;
            dat >>= 8;
        }
    }


     /// <summary>
     /// Sets or clears bit num of the flag bytes in app.scr_flg starting at idx; num 10 is byte idx
     /// + 1, bit 2. Any nonzero bit value sets.
     /// </summary>
     void bflg_set(GameLib app, int idx, int num, int bit)
    {
        int i;
   
        i = num / 8;
        num %= 8;

        if (bit != 0)
        {
            app.scr_flg[idx + i] |= (sbyte)(1 << num);
        }
        else
        {
            app.scr_flg[idx + i] &= (sbyte)~(1 << num);
        }
    }

     /// <summary>
     /// Returns 1 when bit num of the scr_flg bytes starting at idx is set, else 0, using the same
     /// byte and bit layout as bflg_set.
     /// </summary>
     int bflg_chk(GameLib app, int idx, int num)
    {
        int i;

        i = num / 8;
        num %= 8;

        if ((app.scr_flg[idx + i] & (1 << num)) != 0)
        {
            return 1;
        }	
        return 0;
    }
   
     /// <summary>
     /// Reads three consecutive words as an unsigned 48-bit value, lowest word first; slong_set and
     /// slong_add use the same layout.
     /// </summary>
     long slong_get(GameLib app, short[] sdat, int idx)
    {
        long sum;
        long[] l = new long[3];
        l[0] = sdat[idx];
        l[1] = sdat[idx + 1];
        l[2] = sdat[idx + 2];
        sum = (l[0] & 0xffff) + ((l[1] & 0xffff) << ((int)16)) + ((l[2] & 0xffff) << ((int)32));
        return sum;
    }

     void slong_set(GameLib app, short[] sdat, int idx, long dat)
    {

         sdat[idx] = (short)(dat & 0xffff);
         sdat[idx + 1] = (short)((dat >> (int)16) & 0xffff);
         sdat[idx + 2] = (short)((dat >> (int)32) & 0xffff);
    }

     void slong_add(GameLib app, short[] sdat, int idx, int add)
    {
        long sum;
        long[] l = new long[3];
        l[0] = sdat[idx];
        l[1] = sdat[idx + 1];
        l[2] = sdat[idx + 2];
        // The masked parts do not overlap, so + gives the same result as the | used in sint_get2.
        sum = (l[0] & 0xffff) + ((l[1] & 0xffff) << ((int)16)) + ((l[2] & 0xffff) << ((int)32));

        sum += add;
        sdat[idx] = (short)(sum & 0xffff);
        sdat[idx + 1] = (short)((sum >> ((int)16)) & 0xffff);
        sdat[idx + 2] = (short)((sum >> ((int)32)) & 0xffff);

    }

     /// <summary>
     /// Builds an unsigned 16-bit value from two bytes, idx low and idx2 high, and returns it minus
     /// chk for a signed comparison.
     /// </summary>
     int bdat_cmp2(GameLib app, sbyte[] sdat, int idx, int idx2, int chk)
    {
        int d = 0;
        d = (sdat[idx] & 0xff);
        d |= ((sdat[idx2]) & 0xff) << 8;
        d -= chk;
        return d;
    }

     int bdat_get2(GameLib app, sbyte[] bdat, int idx, int idx2)
    {
        int d = 0;

        d = (bdat[idx] & 0xff);
        d |= (bdat[idx2] & 0xff) << 8;
        return d;
    }

     /// <summary>
     /// Writes the low byte of dat to idx and the next byte to idx2; higher bits are dropped.
     /// </summary>
     void bdat_set2(GameLib app, sbyte[] bdat, int idx, int idx2, int dat)
    {
        bdat[idx] =(sbyte)( dat & 0xff);
        bdat[idx2] =(sbyte)( (dat >> 8) & 0xff);
    }


     void vib_time_set(GameLib app, int time)
    {
        // Vibrates only while the setting in sys_save[3] is on; time 99 never vibrates, and no
        // other time value changes what happens.
        if (app.sys_save[3] != 0 && time != 99)
        {
            vib_set();
        }
    }


     int warp_use_chk(GameLib app, int chr)
    {
        int ret = 0;
        return ret;
    }

     int all_warp_use_chk(GameLib app)
    {
        int ret = 0;
        return ret;
    }

     void map_bgm_req_set(GameLib app)
    {

        // scr_hensu[271] is a one-time BGM request; a negative value means none, so the map's own
        // music is chosen.
        if (app.scr_hensu[271] < 0)
        {
            // A set scr_flg[75] overrides the map table and plays track 1.
            if (app.scr_flg[75] != 0)
            {	// 最後の勇者戦戦闘中
                bgm_req(app, 1);
            }
            else if (app.scr_hensu[460] == 0)
            {
                bgm_req(app, (int)E_BGM.MAP_BGM);
            }
            else
            {
                bgm_req(app, map_bgm_tbl[app.scr_hensu[460] - 1]);

            }
        }
        else
        {
            // A request of 99 stops the music; any other value is played as a track number.
            if (app.scr_hensu[271] == 99)
            {
                bgm_stop(app);
            }
            else
            {
                bgm_req(app, app.scr_hensu[271]);
            }
            // The request is cleared after use, so later calls fall back to the map's own music.
            app.scr_hensu[271] = -1;
        }
    }

}
