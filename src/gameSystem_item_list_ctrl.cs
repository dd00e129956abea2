/*
 * Draws and handles input for two kinds of scrollable menu: a grid list of windowed entries, and a
 * vertical drum roll that wraps around. The drum roll keeps its state in three-slot arrays indexed
 * by drag id. Each draw method first lets a drag helper move the origin and the start index. When
 * list_camera_cancel is 0, it clips drawing to the list area and restores the full layer
 * afterwards. The control methods return the new selection index, and they set _KEY_DIR_SELECT in
 * joyTrg when a tap or key confirms an entry.
 */
using UnityEngine;
using UnityEngine.Rendering;


public partial class gameSystem{


    //ドラッグタイプのメニュー用
    private int[]                  drag_key_area_ofy = new int[3];
    /// <summary>
    /// Row height in pixels for each drum roll. It spaces the rows and places the highlight window
    /// and the marker.
    /// </summary>
    private int[]                  drag_btn_height = new int[3];
    /// <summary>
    /// Total entries in each drum roll. Indices wrap modulo this count.
    /// </summary>
    private int[]                  drag_btn_list_all_num = new int[3];
    private int[]                  drag_btn_gyo = new int[3];
    /// <summary>
    /// The highlighted visible row. When it is -1, every drawn row gets the highlight colour.
    /// </summary>
    private int[]                  drag_btn_select_idx = new int[3];
    /// <summary>
    /// Item ids for each roll. With draw_type 2, each id indexes both the string list and the icon
    /// list.
    /// </summary>
    private short[][]              dram_roll_list = new short[3][];
    private string[][]             dram_roll_str_list = new string[3][];
    private short[][]              dram_roll_icon_list = new short[3][];
    private int[]                  dram_roll_width = new int[3];
    private int[]                  dram_roll_height = new int[3];
    /// <summary>
    /// When non-zero, the roll draws only its middle row and a one-row background window.
    /// </summary>
    private sbyte[]                dram_roll_move_flg = new sbyte[3];
    /// <summary>
    /// Read as key_def_tbl[chk_key_str + cnt] by item_list_ctrl_sub.
    /// </summary>
    private long[]                 key_def_tbl = sc_key_tbl;	// 画面キーの表 (sc_key_tbl と同じもの)
    private string[]                otomon_zukan_kasira_str = { "スライム系" };	// 使い魔の図鑑の見出し (-2 から)


    /// <summary>
    /// Draws draw_dip_max entries starting at draw_idx_sta, laid out x_line per row with a cell
    /// pitch of xwh by wht. draw_type picks the text layout.
    /// </summary>
    private void item_list_draw(GameLib app, int x, int y, int wh, int ht,
					 int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max,
					 int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st)
	{
		int i, j, k, l;
		int n  =  0;
		int y_ofs  =  0;
		int i_ofs  =  0;
		int flg  =  1;
		int u  =  0;
		int b_idx  =  0;
		int draw_idx  =  0;
		int b_max  =  draw_dip_max;
		int b_flush  =  0;
		int drag_ret;

		//ウィンドウ描画座標取得
		int sx;int sy;int xw;
		// Keeps the undragged origin in i and j for the clip rectangle. x and y themselves may be
		// moved by the drag helper.
		sy=sx=i=x;xw=j=y;
		b_max = draw_dip_max;
		// Returns non-zero while a drag is active. It may shift x, y and draw_idx_sta.
		drag_ret = drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta);
		if(drag_ret != 0)
		{
			// While dragging, one extra row of x_line entries is drawn so the row scrolling into
			// view is filled. This is skipped when the start index is already within draw_dip_max
			// of list_max. flg 0 then disables the highlight.
			if(draw_idx_sta < list_max - draw_dip_max)draw_dip_max = draw_dip_max + x_line;
			flg = 0;
		}

		int win_wc;
		win_wc = 459;

		int lc_cx  =  100;
		int lc_cy  =  100;

		if(app.list_camera_cancel == 0)
		{
			l = xwh;
			if(xwh == 0)l = wh;

			req_flush(1);
			// Clip height is wht * b_max / x_line - (wht - ht). For example, wht 60, ht 50, b_max
			// 8 and x_line 2 give 60 * 4 - 10 = 230.
			g2d_req_init(layer_zoom[cam_layer], (float)(i - b_flush + screen_ofx), (float)(j - screen_ofy), (float)(l * x_line + b_flush), (float)(wht * b_max / x_line - (wht - ht)),
			             (float)((l * x_line + b_flush) / 2), (float)((wht * b_max / x_line - (wht - ht)) / 2));
			clip_enable_flg  =  false;
			// From here on, x and y are relative to the clip region.
			x -= i - b_flush + screen_ofx;
			y -= j + screen_ofy;
		}


		b_idx = draw_idx_sta;
		for(int idx = 0;idx < draw_dip_max;idx++,b_idx++)
		{
			// Cell position comes from idx. With x_line 2, idx 3 is column 1, row 1.
			i = x + idx % x_line * xwh;
			j = y + idx / x_line * wht;
			int lwc = 100;

			int lc;
			int opt_cx = 0;

			if(draw_type == 0)
			{
				lc = (int)(0x400080);
			}
			else
			{
				lc = (int)(0x80);
				__setColor(app, 0x493324);
			}
            l = 0;
            setHutiColor(app, 0);

			if(b_idx == now_sel && flg != 0)
            {
                if (stop_sel != -2)
                {
                    lc |= 0x4000;
                    l |= 0x4;
                    __setColor(app, 0xffff00);
                }
            }
			// Slots past the end of the list get an empty frame in style 3 and no text.
			if(b_idx >= list_max)
			{
				window_draw(app, i, j, wh, ht, lc, 3, 100);
				continue;

			}
			else
			{
				window_draw(app, i, j, wh, ht, lc, 1, 100);
				// Registers a touch key numbered sys_key_st + idx over the cell. A negative
				// sys_key_st skips this.
				if(sys_key_st >= 0)sys_key_req(sys_key_st + idx, i, j, wh, ht, 1, 2);
			}

			if(draw_type == 0)
			{
				// draw_type 0 reads three strings per entry at list[b_idx] * 3, +1 and +2.
				drawString_sub(app, draw_str_tbl[list[b_idx] * 3], i + 24, j + 7, 8);
				drawString_sub(app, draw_str_tbl[list[b_idx] * 3 + 1], i + 24 + 400, j + 7, 9);
				__setColor(app, 0x493324);
				drawString_sub(app, draw_str_tbl[list[b_idx] * 3 + 2], i + 24, j + 50 - 14, 0);
				__setColor(app, 0xffffff);

			}
			else
			if(draw_type == 9 || draw_type == 10)
			{
				// The value 9999 marks the entry that removes a placement.
				if(list[b_idx] == 9999)
				{
					drawString_sub(app, "配置を解除", x + 125, j + 16, l | 1);
				}
				else
				if(list[b_idx] > -1)
				{
					// Names are indexed by b_idx, not by the list value. Names longer than 11
					// characters drop to font size 18, then go back to 20.
					if(draw_str_tbl[b_idx].Length <= 11)drawString_sub(app, draw_str_tbl[b_idx], i + 125, j + 16, l | 1);
					else
					{
						setFont(0, 18);
						drawString_sub(app, draw_str_tbl[b_idx], i + 125, j + 16, l | 1);
						setFont(0, 20);
					}
					if(draw_type == 10)
					{
                        // draw_type 10 marks entries whose value equals any of scr_hensu 409, 410
                        // or 411.
                        if (app.scr_hensu[409] == list[b_idx] || app.scr_hensu[410] == list[b_idx] || app.scr_hensu[411] == list[b_idx])
                        {
							draw_ptn(app, 336, i + 14, j + 16);
						}
					}
                    if (app.shop_price_list[b_idx] != 0)
                    {
                        draw_ptn(app, 282, i, j);
                    }
				}
				else
				if(list[b_idx] == -1)
				{
					drawString_sub(app, "？？？？？？？？？", x + 125, j + 16, l | 1);
				}
				else
				{
					// Values of -2 and below are headings at index -value - 2, so -2 maps to 0 and
					// -3 to 1. draw_type 9 shows an area name only once zukan_list_kaihou_chk
					// reports the area open.
					string otomon_zukan_kasira;
					if(draw_type == 9)
					{
						if(zukan_list_kaihou_chk(app, list[b_idx] * -1 - 2) != 0)
						{
							otomon_zukan_kasira = string.Format("｢{0}｣",
							                          seisoku_point_name[list[b_idx] * -1 - 2]);
						}
						else
						{
							otomon_zukan_kasira = "｢未発見のエリア｣";
						}

                        setFont(0, 18);
                    }
					else
					{
						otomon_zukan_kasira = string.Format("【{0}】",
										otomon_zukan_kasira_str[list[b_idx] * -1 - 2]);
					}
					drawString_sub(app, otomon_zukan_kasira, x + 125, j + 16, l | 1);
					if(draw_type == 9)setFont(0, 20);
				}
			}
		}

		if(app.list_camera_cancel == 0)
		{
			// Restores the unclipped layer and re-enables clipping.
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }
	}

    /// <summary>
    /// Same as item_list_ctrl_sub with drag slot 0.
    /// </summary>
    private int item_list_ctrl(GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode)
	{

		return item_list_ctrl_sub(app, now_sel, sel_sta, chk_key_str, chk_key_max, sel_mode, 0);
	}
    /// <summary>
    /// Touch input is checked first and returns at once. Keys are checked only when nothing was
    /// tapped.
    /// </summary>
    private int item_list_ctrl_sub(GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode,
								int slot)
	{
		int ret, b;

		// Returns the tapped visible button, or -1. It updates itemIdxSta and itemIdx.
		b = drag_button_ctrl(slot, ref app.itemIdxSta, ref app.itemIdx, true, 10);

		if(b != -1)
		{
			ret = sel_sta + b;
			// In mode 0, the first tap moves the selection and plays sound 23, and a second tap on
			// the same entry confirms it. Any other mode confirms on the first tap.
			if(sel_mode == 0)
			{
				if(now_sel != ret)
				{
					snd_req_sub(app, 23, 1);
					now_sel = ret;
				}
				else
				{
					app.joyTrg |= _KEY_DIR_SELECT;
				}
			}
			else
			{
				now_sel = ret;
				app.joyTrg |= _KEY_DIR_SELECT;

			}
			return now_sel;
		}

		// Keeps now_sel in step with itemIdx, which the drag helper may have changed.
		if(now_sel != app.itemIdx)
		{
			now_sel = app.itemIdx;
		}

		for(int cnt = 0;cnt < chk_key_max;cnt++)
		{
			// A key counts only when joyCnt has none of the mask bits set. ret is the key's table
			// position minus chk_key_str, so it is an offset from sel_sta. Only the first matching
			// key is used.
			if((app.joyCnt & 1225L) == 0 && 
			   (app.joyTrg & key_def_tbl[chk_key_str + cnt]) != 0)
			{
				ret = get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str + cnt]) - chk_key_str;
				if(now_sel != sel_sta + ret)
				{
					snd_req_sub(app, 23, 1);
					now_sel = sel_sta + ret;

				}
				else
				{

					app.joyTrg |= _KEY_DIR_SELECT;
				}
				break;
			}
		}

		return now_sel;

	}

	/* 縦ドラムロール */
    private void dram_roll_item_draw(GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type)
	{
		// Draws drag_btn_gyo rows of roll drag_id starting at draw_idx_sta. The rows are clipped
		// to the roll window, and a marker is drawn on the selected row.
		string[] item_str = dram_roll_str_list[drag_id];
		int i, j, k, l;
		int ret  =  0;
		int flg  =  1;
		int tgt_col  =  0;
		int cam_ofs_x  =  0;
		int cam_ofs_y  =  0;
		int dstr_col  =  0;
		int b_idx  =  0;
		int sys_x  =  0;
		int sys_y  =  0;
		int icon_id  =  0;
		int draw_width  =  (int)75;
		int draw_idx_max  =  drag_btn_gyo[drag_id];
		int draw_item_max  =  drag_btn_list_all_num[drag_id];
		
		int btn_y;
		int drag_win_wc;
		int win_x;
		short[] item_list  =  dram_roll_list[drag_id];
		short[] item_icon_list  =  dram_roll_icon_list[drag_id];
		bool l_flg  =  clip_enable_flg;

		setFont(0, 28);

		if(app.sys_save[63] != 0)draw_width = (int)100;

		win_x = x;
		drag_win_wc = y;
		j = y;

		// Rows start below the key area offset, while j keeps the window top.
		y += drag_key_area_ofy[drag_id];

		draw_idx_max = drag_btn_gyo[drag_id];

		// A non-zero return means a drag is active. One extra row is drawn and the highlight is
		// disabled.
		l = dram_button_draw_ctrl(drag_id, ref x, ref y, ref draw_idx_sta);

		if(l != 0)
		{
			draw_idx_max++;
			flg = 0;
		}
		
		if(dram_roll_move_flg[drag_id] == 0)
		{
			k = dram_roll_height[drag_id] * 30 / 100;
		
			window_draw(app, win_x - 9, drag_win_wc - 0x4, dram_roll_width[drag_id] + (int)18, dram_roll_height[drag_id] + (int)8, 16, 11, 100);
		
		}
		else
		{
			window_draw(app, win_x - 9, drag_win_wc - 4 + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id], dram_roll_width[drag_id] + (int)18, drag_btn_height[drag_id] + (int)8, 16, 11, 100);

		}

		if(app.list_camera_cancel == 0)
		{
			
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], win_x, j + 1 - screen_ofy, dram_roll_width[drag_id], dram_roll_height[drag_id] - 2,
					dram_roll_width[drag_id] / 2, (dram_roll_height[drag_id] - 2) / 2);
			clip_enable_flg = false;

			x -= win_x;
			y -= j + 1 + screen_ofy;
		}

		b_idx = draw_idx_sta;
		for(int idx = 0; idx < draw_idx_max; idx++, b_idx++)
        {
            // While moving, only the middle row is drawn. With 5 rows, that is idx 2.
            if (dram_roll_move_flg[drag_id] != 0 && idx != draw_idx_max / 2)
            {
                continue;
            }
			btn_y = y + idx * drag_btn_height[drag_id];

			// Wraps the index both ways. With 10 items, 12 becomes 2 and -1 becomes 9.
			for(;b_idx >= draw_item_max;b_idx -= draw_item_max);

			while(b_idx < 0)b_idx += draw_item_max;
		
			int lc = 100;
			int opt_cx = 0;

			dstr_col = 9;
			__setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (drag_btn_select_idx[drag_id] == -1 || idx == drag_btn_select_idx[drag_id])
            {
                if (flg != 0)
                {
                    if (stop_sel != -2)
                    {
                        __setColor(app, 0xffff00);
                    }
                }
            }
			if(draw_type == 1)
			{
			}
			else
			if(draw_type == 2)
			{
				// Entries flagged 1 in shop_item_list are drawn with grey text and an icon at
				// value 50.
				if(app.shop_item_list[b_idx] == 1)
				{
					__setColor(app, 0x949494);
					lc = (int)(50);
				}

				string item_name   =   item_str[item_list[b_idx]];

                int item_icon      =   item_icon_list[item_list[b_idx]];
				drawString_sub(app, string.Empty + item_name, x + dram_roll_width[drag_id] / 2, btn_y + drag_btn_height[drag_id] / 2 - 13, dstr_col);
				draw_ptn_sub2(app, item_icon, x + 30 - 5, btn_y + 5, 100, 100, 0, 100, lc, 0, 0, 0, 0, 0, 0);

			}
			else
			if(draw_type == 3)
			{
				drawString_sub(app, string.Empty + item_str[b_idx], x + dram_roll_width[drag_id] / 2, btn_y + drag_btn_height[drag_id] / 2 - 13, dstr_col);
			}
			else
			if(draw_type == 4)
			{
				draw_kazu_str_sub(app, item_list[b_idx], 1, x + dram_roll_width[drag_id] / 2, btn_y + drag_btn_height[drag_id] / 2 - 13, 1, dstr_col, 19);
			}
			else
			{
				drawString_sub(app, string.Empty + item_str[b_idx], x + dram_roll_width[drag_id] / 2, btn_y + drag_btn_height[drag_id] / 2 - 13, dstr_col);
			}
			
		}

		if(app.list_camera_cancel == 0)
		{

			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
			
		// Y position of the selected row, used for the marker.
		y = drag_win_wc + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id];
		
		// Horizontal scale for pattern 205 comes from the roll width. For width 300, k = 241 *
		// 65535 / 8 = 1974241, and l = (197424100 + 58982) / 65535 = 3013.
		k = (dram_roll_width[drag_id] + 2 - 61) * 65535 / 8;
		l = (k * 100 + 58982) / 65535;
        draw_ptn_sub2(app, 205, win_x - 1, y + 3, l, 100, 0, 100, icade_col_par_get_sub(2, app.sysTim), 0, 0, 0, 0, 0, 0);
		setFont(0, 20);

 	}   
    /// <summary>
    /// Returns the tapped entry's list index and sets the confirm flag. When nothing is tapped, it
    /// returns the index reported by dram_button_ctrl.
    /// </summary>
    private int dram_item_list_ctrl(GameLib app, int drag_id, long key)
    {
        int ret, idx, b;
        int draw_idx_max = drag_btn_gyo[drag_id];
        int draw_idx_sta = 0;
        int item_idx = 0;

        b = dram_button_ctrl(drag_id, ref draw_idx_sta, ref item_idx, true, key);

        if (b != -1)
        {
            ret = draw_idx_sta + b;

            // Wraps once past the end. With a start of 8, button 3 and 10 entries, 11 becomes 1.
            if (ret >= drag_btn_list_all_num[drag_id])
            {
                ret -= drag_btn_list_all_num[drag_id];
            }
            idx = ret;
            app.joyTrg |= _KEY_DIR_SELECT;
        }
        else
        {
            idx = item_idx;
        }


        return idx;

    }

}
