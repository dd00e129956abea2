/*
 * Draws the game's framed windows, buttons and message boxes out of image patterns (`ptnNo`
 * entries) and filled rectangles. `window_draw` chooses one frame style from the low bits of
 * `mode`; higher bits pick variants, transparency and a selection outline. Most styles fit
 * fixed-size corner pieces to the corners and stretch edge pieces by a percentage scale to fill
 * the space between them. The message-box helpers scale their pieces to `screen_width`, and
 * `sel_window_draw` passes its arguments on to `sel_window_draw_sub` with zeros and a null in the
 * extra slots.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	// ウィンドウ描画
	private void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha)
	{
		// ウィンドウ透明処理追加

		int alpha = 100;

		// Sets the alpha used by the system-button styles (0x100, 0x200, 0x400). Bit 0x20000 takes
		// the value from `icade_col_par_get()` and wins over 0x8000, which gives 30; with neither
		// bit set it stays 100.
		if ((mode & 0x20000) != 0)
		{
			// icadeの場合はアルファ値を変更
			alpha = icade_col_par_get();
		}
		else if ((mode & 0x8000) != 0)
		{
			alpha = 30;
		}


		// This else-if chain picks exactly one style. It tests bits from lowest to highest, so a
		// mode with both 0x01 and 0x08 set draws only the 0x01 window. A mode with none of the
		// style bits draws nothing here, but may still get the selection outline at the end.
		if ((mode & 0x01) != 0)
		{
			// 通常のウィンドウ
			int set_y = 0;										// タイトルバーがない場合縦にずらす

			// Bit 0x00100000 switches the normal window from the shadowed look with separate
			// bottom pieces to the fully framed variant in the else branch.
			if ((mode & 0x00100000) == 0)
			{
				// 左から
				if ((mode & 0x00800000) == 0)
				{
					draw_ptn(app, ptnNo.PTN016, x + 3, y + 78 - 28 + 3);				// 左下
				}
				else
				{
					// Bit 0x00800000 moves the window 30 pixels left and widens it by the same
					// amount, so the top tiles reach further left. The left-bottom piece here and
					// the left-top corner later are both skipped. For example, x=100 and wh=200
					// become x=70 and wh=230.
					x -= 30;
					wh += 30;
				}


				// 右から
				if ((mode & 0x01000000) == 0)
				{
					// 右下
					draw_ptn(app, ptnNo.PTN015, x + wh - 30 + 2, y + 78 - 81 + 3);		// 右下
				}
				else
				{
					// Bit 0x01000000 widens the window to the right by 30 and suppresses both
					// right-hand corner pieces.
					wh += 30;
				}

				// 真ん中
				Int64 wk = ((wh - 60) * 65535) / 2;
				// This is the scaling formula used throughout the file. It gives the percentage
				// scale needed for a pattern `unit` pixels wide (here 2) to cover `len` pixels.
				// Adding 58982, about 0.9 of 65535, makes the result round up unless the fraction
				// is below about 0.1. Example: wh=200 gives wk=(140*65535)/2=4587450, and
				// (458745000+58982)/65535 truncates to 7000, which is 7000% of 2 pixels, or 140
				// pixels.
				int per_x = (int)((wk * (int)100 + 58982) / 65535);

				draw_ptn_sub(app, ptnNo.PTN384, x + 30 + 3, y + 78 - 20 + 3, per_x, 100, 0);		// 中央下

			}
			else
			{
				// The framed variant draws a 3-pixel black strip under the bottom edge in place of
				// the pattern pieces. `set_y` then pushes the top tiles down 4 pixels.
				fillRectGradationRGB(x + 3, y + ht, wh - 3, 3, 0, 0, 100, 100, 0);		// 下部 黒
				set_y = 4;
			}

			// 上下
			int cnt = (wh - 60) / 60;
			// The top edge is made of whole 60-pixel tiles, placed after a 30-pixel left corner.
			// Integer division drops any remainder: wh=200 gives cnt=2, so tiles start at x+30 and
			// x+90.
			for (int i = 0;i < cnt;i++)
			{
				draw_ptn(app, ptnNo.PTN274, x + 30 + i * 60, y + set_y);		// 上
			}

			// 左上
			if ((mode & 0x00100000) == 0)
			{
				// 左右
				if ((mode & 0x00800000) == 0)
				{
					// The top corners depend on the same bits as the side extensions, so an
					// extended side gets no corner.
					draw_ptn(app, ptnNo.PTN273, x, y);							// 左上
				}

				if ((mode & 0x01000000) == 0)
				{
					// 右上
					draw_ptn(app, ptnNo.PTN279, x + wh - 30, y);					// 右上
				}
			}
			else
			{

				// The framed variant draws its corners last so that they sit over the ends of the
				// stretched 20-pixel border strips. The border strips are scaled from
				// 10-pixel-wide pieces.
				draw_ptn(app, ptnNo.PTN022, x + 5, y + set_y);		// 左上
				draw_ptn(app, ptnNo.PTN023, x + wh - 30, y + set_y);		// 右上

				// 横
				Int64 wk = ((wh - 40) * 65535) / 10;
				int per_x = (int)((wk * (int)100 + 58982) / 65535);
				draw_ptn_sub(app, ptnNo.PTN124, x + 20, y, per_x, 100, 0);		// 上

				// 縦
				Int64 wk2 = ((ht - 40) * 65535) / 10;
				int per_y = (int)((wk2 * (int)100 + 58982) / 65535);
				draw_ptn_sub(app, ptnNo.PTN149, x, y + 20, 100, per_y, 0);		// 左

				draw_ptn_sub(app, ptnNo.PTN150, x + wh - 20, y + 20, 100, per_y, 0);		// 右

				draw_ptn(app, ptnNo.PTN123, x, y);					// 左上
				draw_ptn(app, ptnNo.PTN151, x, y+ht- 20);				// 左下
				draw_ptn(app, ptnNo.PTN148, x + wh - 20, y);				// 右上
				draw_ptn(app, ptnNo.PTN154, x + wh - 20, y + ht - 20);				// 右下
			}

		}
		else if ((mode & 0x04) != 0)
		{
			// タイトルバー
			// 上下
			int cnt = (wh - 60) / 60;
			for (int i = 0; i < cnt; i++)
			{
				draw_ptn(app, ptnNo.PTN281, x + 30 + i * 60, y);		// 上
			}

			// 左上
			// 左右
			if ((mode & 0x00100000) == 0)
			{
				draw_ptn(app, ptnNo.PTN280, x, y);							// 左上
				draw_ptn(app, ptnNo.PTN283, x + wh - 30, y);					// 右上
			}
			else
			{
				// With 0x00100000 set, the title bar uses different end pieces. They are drawn 30
				// pixels above `y`, and the right one is anchored 102 pixels in from the right
				// edge instead of 30.
				draw_ptn(app, ptnNo.PTN386, x, y - 30);		// 左上
				draw_ptn(app, ptnNo.PTN408, x + wh - 102, y - 30);		// 右上

			}
		}
		else if ((mode & 0x08) != 0)
		{
			// 単体オブジェクト1 ボタン
			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;

			// Unlike the other styles, this one scales the centre against the real size of PTN268
			// from `get_ptn_width`/`get_ptn_height`, so it fits the area inside the 10-pixel
			// border whatever that image's size is.
			wk = ((wh - 20) * 65535) / get_ptn_width(app, ptnNo.PTN268);
			wk2 = ((ht - 20) * 65535) / get_ptn_height(app, ptnNo.PTN268);
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);
			draw_ptn_sub2(app, ptnNo.PTN268, x + 10, y + 10, per_x, per_y, 0, 100, rgb_alpha, 0, 0,0,0,0,0);		// 中心

			wk = ((wh - 20) * 65535) / 10;
			wk2 = ((ht - 20) * 65535) / 10;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);
			// The guard skips edge pieces when the span is too small. wh=20 gives wk=0, and
			// 58982/65535 truncates to 0, so nothing is drawn. wh=21 gives 10, which is 10% of 10
			// pixels, or 1 pixel.
			if (per_x > 0)			// 幅が0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN223, x+10, y, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 上
				draw_ptn_sub2(app, ptnNo.PTN271, x+10, y + ht - 10, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 下
			}

			if(per_y > 0)        // 高さが0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN267, x, y+10, 0x64, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN269, x + wh - 10, y + 10, 0x64, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右
			}

			// The corners come after the edges so they overlap the edge pieces' ends. All pieces
			// here get `rgb_alpha`.
			draw_ptn_sub2(app, ptnNo.PTN216, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN224, x+wh-10 , y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN272, x+wh-10 , y+ht-10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN270, x, y+ht-10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左

		}
		else if ((mode & 0x10) != 0)
		{
			// 単体オブジェクト 小ボタン
			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;

			wk = ((wh - 20) * 65535) / 10;
			wk2 = ((ht - 20) * 65535) / 10;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);

			// The fill colour is fixed, and every piece of this style is drawn at 100, so
			// `rgb_alpha` has no effect on small buttons.
			fillRectGradationRGB(x + 10, y + 10, wh - 20, ht - 20, 0x735833, 0x735833, 100, 100, 0);		// 背景ベタ塗り

			if (per_x > 0)			// 幅が0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN186, x + 10, y, per_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 上
				draw_ptn_sub2(app, ptnNo.PTN191, x + 10, y + ht - 10, per_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 下
			}

			if (per_y > 0)        // 高さが0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN188, x, y + 10, 100, per_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN189, x + wh - 10, y + 10, 100, per_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右
			}

			draw_ptn_sub2(app, ptnNo.PTN185, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN187, x + wh - 10, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN192, x + wh - 10, y + ht - 10, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN190, x, y + ht - 10, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左
		}
		else if ((mode & 0x20) != 0)
		{
			// 単体オブジェクト ついたて
			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;

			// This style has 20-pixel borders with edge pieces 2 pixels long, so per_x is much
			// larger than in the 10-pixel styles for the same width.
			wk = ((wh - 40) * 65535) / 2;
			wk2 = ((ht - 40) * 65535) / 2;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);
			// 背景ベタ塗り
			fillRectGradationRGB(x + 20, y + 20, wh - 40, ht - 40, 0x604137, 0x604137, 100, 100, 0);		// 背景ベタ塗り

			if (per_x > 0)			// 幅が0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN156, x + 20, y, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 上
				draw_ptn_sub2(app, ptnNo.PTN207, x + 20, y + ht - 20, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 下
			}

			if (per_y > 0)        // 高さが0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN158, x, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN176, x + wh - 20, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右
			}

			draw_ptn_sub2(app, ptnNo.PTN155, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN157, x + wh - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN208, x + wh - 20, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN206, x, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
		}
		else if ((mode & 0x40) != 0)
		{
			// 単体オブジェクト
			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;
			int col;

			wk = ((wh - 20) * 65535) / 10;
			wk2 = ((ht - 20) * 65535) / 10;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);

			// The background colour is built by `color16_change` from RGB components and
			// `rgb_alpha`, so the fill fades together with the pattern pieces.
			col = color16_change(210, 194, 144, rgb_alpha);
			fillRectGradationRGB(x + 10, y + 10, wh - 20, ht - 20, col, col, 100, 100, 0);		// 背景ベタ塗り

			if (per_x > 0)			// 幅が0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN194, x + 10, y, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 上
				draw_ptn_sub2(app, ptnNo.PTN214, x + 10, y + ht - 10, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 下
			}

			if (per_y > 0)        // 高さが0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN197, x, y + 10, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN209, x + wh - 10, y + 10, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右
			}

			draw_ptn_sub2(app, ptnNo.PTN193, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN196, x + wh - 10, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN215, x + wh - 10, y + ht - 10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN210, x, y + ht - 10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
		}
		else if ((mode & 0x80) != 0)
		{
			// 単体オブジェクト5 ネーム
			int icon = 0;

			// The table holds four rows of three entries: top edge, top-left corner, top-right
			// corner. `icon` selects the row, and the bottom and side pieces are shared by all
			// rows.
			int[] icon_table = { ptnNo.PTN312, ptnNo.PTN306, ptnNo.PTN316,
								 ptnNo.PTN127, ptnNo.PTN126, ptnNo.PTN128, 
										ptnNo.PTN130, ptnNo.PTN129, ptnNo.PTN131,
								 ptnNo.PTN179, ptnNo.PTN146, ptnNo.PTN180 };

			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;
			int col;

			// boxの設定
			icon = 0;
			// The variant bits are checked in order, so 0x00100000 wins over 0x00200000, which
			// wins over 0x00400000. Without any of them, row 0 is used.
			if ((mode & 0x00100000) != 0)
			{
				// 柱
				icon = 1;
			}
			else if ((mode & 0x00200000) != 0)
			{
				// 縄
				icon = 2;
			}
			else if ((mode & 0x00400000) != 0)
			{
				// 象形文字
				icon = 3;
			}

			wk = ((wh - 40) * 65535) / 2;
			wk2 = ((ht - 40) * 65535) / 2;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);

			col = color16_change(253, 243, 212, rgb_alpha);
			fillRectGradationRGB(x + 20, y + 20, wh - 40, ht - 40, col, col, 100, 100, 0);		// 背景ベタ塗り

			if (per_x > 0)			// 幅が0の場合は無視
			{
				// The table is indexed by `icon * 3 + slot`. For icon=2 the top edge, left corner
				// and right corner come from indices 6, 7 and 8.
				draw_ptn_sub2(app, icon_table[icon * 3 + 0], x + 20, y, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 上
				draw_ptn_sub2(app, ptnNo.PTN333, x + 20, y + ht - 20, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);        // 下
			}

			if (per_y > 0)        // 高さが0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN317, x, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);        // 左
				draw_ptn_sub2(app, ptnNo.PTN322, x + wh - 20, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);        // 右
			}

			draw_ptn_sub2(app, icon_table[icon * 3 + 1], x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, icon_table[icon * 3 + 2], x + wh - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);        // 右上
			draw_ptn_sub2(app, ptnNo.PTN334, x + wh - 20, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);        // 右下
			draw_ptn_sub2(app, ptnNo.PTN323, x, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);        // 左
		}
		else if ((mode & 0x100) != 0)
		{
			// システム ボタン1

			Int64 wk;
			int per_x;

			// There are 40-pixel end caps on each side, and the middle is scaled from a 40-pixel
			// unit. wh=160 gives 200%, an 80-pixel stretch starting at x+40.
			wk = ((wh - 40 - 40) * 65535) / 40;
			per_x = (int)((wk * (int)100 + 58982) / 65535);

			// Bit 0x4000 selects the PTN037–039 set instead of PTN040–042. The same bit also feeds
			// the selection-outline test at the end of the method.
			if ((mode & 0x4000) != 0)
			{
				// The window-level alpha multiplies `rgb_alpha` as a percentage: rgb_alpha=100
				// with alpha=30 gives 30, and integer division truncates.
				draw_ptn_sub2(app, ptnNo.PTN038, x + 40, y, per_x, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 中心
				draw_ptn_sub2(app, ptnNo.PTN037, x, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN039, x + wh - 40, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 右
			}
			else
			{
				draw_ptn_sub2(app, ptnNo.PTN041, x + 40, y, per_x, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 中心
				draw_ptn_sub2(app, ptnNo.PTN040, x, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN042, x + wh - 40, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 右
			}
		}
		else if ((mode & 0x200) != 0)
		{
			// システム ボタン2
			Int64 wk;
			int per_x;

			wk = ((wh - 18) * 65535) / 10;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			draw_ptn_sub2(app, ptnNo.PTN288, x + 9, y, per_x, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 中心
			draw_ptn_sub2(app, ptnNo.PTN287, x, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 左
			draw_ptn_sub2(app, ptnNo.PTN291, x + wh - 9, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 右


			// The same variant bits used for the name plate's border here add a 2,3-offset icon on
			// top of the button. Only the first matching bit is drawn.
			if ((mode & 0x00100000) != 0)
			{
				draw_ptn(app, ptnNo.PTN257, x + 2, y + 3);			// 宝箱を開ける
			}
			else if ((mode & 0x00200000) != 0)
			{
				draw_ptn(app, ptnNo.PTN258, x + 2, y + 3);			// 本棚を調べる
			}
			else if ((mode & 0x00400000) != 0)
			{
				draw_ptn(app, ptnNo.PTN259, x + 2, y + 3);			// 魔法陣
			}

		}
		else if ((mode & 0x400) != 0)
		{
			// システム ボタン3
			Int64 wk;
			int per_x;

			// This button has 20-pixel caps and a 5-pixel middle unit. wh=100 gives
			// wk=(60*65535)/5, so per_x is 1200, which is 60 pixels.
			wk = ((wh - 20 - 20) * 65535) / 5;
			per_x = (int)((wk * (int)100 + 58982) / 65535);

			draw_ptn_sub2(app, ptnNo.PTN232, x + 20, y, per_x, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 中心
			draw_ptn_sub2(app, ptnNo.PTN231, x, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 左
			draw_ptn_sub2(app, ptnNo.PTN233, x + wh - 20, y, 100, 100, 0, 100, rgb_alpha * alpha / 100, 0, 0, 0, 0, 0, 0);		// 右
		}
		else if ((mode & 0x800) != 0)
		{
			// 選択肢
			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;

			wk = ((wh - 40) * 65535) / 20;
			wk2 = ((ht - 40) * 65535) / 20;
			per_x = (int)((wk * (int)100+ 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);

			fillRectGradationRGB(x + 20, y + 20, wh - 40, ht - 40, 0xfdf3d4, 0xfdf3d4, 100, 100, 0);		// 背景ベタ塗り

			if (per_x > 0)			// 幅が0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN235, x + 20, y, per_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 上
				draw_ptn_sub2(app, ptnNo.PTN240, x + 20, y + ht - 20, per_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 下
			}

			if (per_y > 0)        // 高さが0の場合は無視
			{
				draw_ptn_sub2(app, ptnNo.PTN237, x, y + 20, 100, per_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左
				draw_ptn_sub2(app, ptnNo.PTN238, x + wh - 20, y + 20, 100, per_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右
			}

			draw_ptn_sub2(app, ptnNo.PTN234, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN236, x + wh - 20, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN241, x + wh - 20, y + ht - 20, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN239, x, y + ht - 20, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左
		}
		else if ((mode & 0x1000) != 0)
		{
			// 横長ウィンドウ怒り
			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;

			wk = ((wh - 40) * 65535) / 10;
			wk2 = ((ht - 40) * 65535) / 10;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);


			draw_ptn_sub2(app, ptnNo.PTN124, x + 20, y, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 上
			draw_ptn_sub2(app, ptnNo.PTN153, x + 20, y + ht - 20, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 下
			draw_ptn_sub2(app, ptnNo.PTN149, x, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
			draw_ptn_sub2(app, ptnNo.PTN150, x + wh - 20, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右

			draw_ptn_sub2(app, ptnNo.PTN123, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN148, x + wh - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN154, x + wh - 20, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN151, x, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
		}
		else if ((mode & 0x2000) != 0)
		{
			// 怒り
			if (col_num != 11)
			{
				// This centre fill is skipped when col_num is 11. Only the border pieces are drawn
				// then.
				Int64 wkx;
				Int64 wky;
				int per_x2;
				int per_y2;

				// As in style 0x08, the centre is scaled against PTN377's real size to fill the
				// area 4 pixels inside the given rectangle.
				wkx = ((wh - 8) * 65535) / get_ptn_width(app, ptnNo.PTN377);
				wky = ((ht - 8) * 65535) / get_ptn_height(app, ptnNo.PTN377);
				per_x2 = (int)((wkx * (int)100 + 58982) / 65535);
				per_y2 = (int)((wky * (int)100 + 58982) / 65535);

				draw_ptn_sub2(app, ptnNo.PTN377, x + 4, y + 4, per_x2, per_y2, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 中心
			}

			Int64 wk;
			Int64 wk2;
			int per_x;
			int per_y;

			wk = ((wh - 40) * 65535) / 20;
			wk2 = ((ht - 40) * 65535) / 20;
			per_x = (int)((wk * (int)100 + 58982) / 65535);
			per_y = (int)((wk2 * (int)100 + 58982) / 65535);

			draw_ptn_sub2(app, ptnNo.PTN358, x + 20, y, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 上
			draw_ptn_sub2(app, ptnNo.PTN363, x + 20, y + ht - 20, per_x, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 下

			draw_ptn_sub2(app, ptnNo.PTN360, x, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
			draw_ptn_sub2(app, ptnNo.PTN361, x + wh - 20, y + 20, 100, per_y, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右

			draw_ptn_sub2(app, ptnNo.PTN357, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左上
			draw_ptn_sub2(app, ptnNo.PTN359, x + wh - 20, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右上
			draw_ptn_sub2(app, ptnNo.PTN364, x + wh - 20, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 右下
			draw_ptn_sub2(app, ptnNo.PTN362, x, y + ht - 20, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);		// 左
		}

		// The outline is considered when bit 0x40000 or 0x4000 is set. This runs after the style
		// has been drawn, so it lies on top.
		if ((mode & 0x44000) != 0)
		{
			// With 0x80000 set, the outline blinks. It shows while bit 1 of `app.sysTim` is clear,
			// so two consecutive values on, then two off. Without 0x80000 it is always shown.
			if (((mode & 0x80000) == 0) || ((app.sysTim / 2) & 1) == 0)
			{
				// The outline box is grown by 3 pixels on every side around the window. This
				// changes the locals, but nothing later in the method reads them.
				x -= 3;
				y -= 3;
				wh += 6;
				ht += 6;
				// ウィンドウ選択
				if ((mode & 0x42080) != 0)
				{
					// This is reached only when 0x40000 is set, or 0x4000 together with 0x2000 or
					// 0x80. For example, a 0x100 button with only 0x4000 gets no outline.
					Int64 wk;
					Int64 wk2;
					int per_x;
					int per_y;

					// The outline uses 16-pixel corners and edge pieces scaled from a 4-pixel
					// unit. For wh=106 after growing, wk=(74*65535)/4, so per_x is 1850.
					wk = ((wh - 32) * 65535) / 4;
					wk2 = ((ht - 32) * 65535) / 4;
					per_x = (int)((wk * (int)100 + 58982) / 65535);
					per_y = (int)((wk2 * (int)100 + 58982) / 65535);

					draw_ptn_sub2(app, ptnNo.PTN245, x + 16, y, per_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 上
					draw_ptn_sub2(app, ptnNo.PTN250, x + 16, y + ht - 16, per_x, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 下

					draw_ptn_sub2(app, ptnNo.PTN247, x, y + 16, 100, per_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左
					draw_ptn_sub2(app, ptnNo.PTN248, x + wh - 16, y + 16, 100, per_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右

					draw_ptn_sub2(app, ptnNo.PTN244, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左上
					draw_ptn_sub2(app, ptnNo.PTN246, x + wh - 16, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右上
					draw_ptn_sub2(app, ptnNo.PTN251, x + wh - 16, y + ht - 16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 右下
					draw_ptn_sub2(app, ptnNo.PTN249, x, y + ht - 16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);		// 左
				}
			}
		}
	}

	// 名前 背景
	private void name_window_draw(GameLib app, int x, int y)
	{

		// Draws the single name backdrop pattern with its top-left at (x, y), without scaling.
		draw_ptn(app, ptnNo.PTN400, x, y);

	}

	// メッセージウィンドウ
	private void msg_window_draw(GameLib app, int x, int y, int mode)
	{
		Int64 wkx;
		int per_x;
		int per_y;

		// 背景 黒く塗りつぶし
		wkx = ((screen_width) * 65535) / 150;
		per_x = (int)((wkx * (int)100 + 58982) / 65535);
		// The constant equals 146*65535/70 truncated, so this gives the same per_y as
		// `msg_window_draw2` with heigth=146: (13668700+58982)/65535 = 209, or 209% of a 70-pixel
		// unit. The bottom edge below also sits at 146-6.
		per_y = (int)((136687 * (int)100 + 58982) / 65535);
		draw_ptn_sub(app, ptnNo.PTN371, x, y, per_x, per_y, 0);		// 中央下

		// ウィンドウ
		wkx = ((screen_width) * 65535) / 500;
		per_x = (int)((wkx * (int)100 + 58982) / 65535);
		draw_ptn_sub(app, ptnNo.PTN369, x, y, per_x, 100, 0);		// 上
		draw_ptn_sub(app, ptnNo.PTN370, x, y + 146 - 6, per_x, 100, 0);		// 下
	}

	// メッセージウィンドウ (高さ抑制型)
	private void msg_window_draw2(GameLib app, int x, int y, int mode, int heigth)
	{
		Int64 wkx;
		int per_x;
		int per_y;

		// 背景 黒く塗りつぶし
		wkx = ((screen_width) * 65535) / 150;
		per_x = (int)((wkx * (int)100 + 58982) / 65535);
		// The background height is scaled from a 70-pixel unit. The bottom strip is placed 6
		// pixels above `heigth`, so `heigth` is the overall box height.
		per_y = (int)((heigth * 65535 / 70)* (int)100 + 58982) / 65535;
		draw_ptn_sub(app, ptnNo.PTN371, x, y, per_x, per_y, 0);		// 中央下

		// ウィンドウ
		wkx = ((screen_width) * 65535) / 500;
		per_x = (int)((wkx * (int)100 + 58982) / 65535);
		draw_ptn_sub(app, ptnNo.PTN369, x, y, per_x, 100, 0);		// 上
		draw_ptn_sub(app, ptnNo.PTN370, x, y + heigth - 6, per_x, 100, 0);		// 下
	}

	// 選択肢ウィンドウ
	private void sel_window_draw(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add = 0)
	{
		// Forwards to `sel_window_draw_sub` with null in the slot after `btn_str_tbl` and zeros
		// for the trailing parameters. `key_add` defaults to 0.
		sel_window_draw_sub(app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start,key_add, 0, 0,0,0);
	}
}
