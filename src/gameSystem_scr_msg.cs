/*
 * Draws the script message box each frame: the speaker name plate, up to three lines that type out
 * character by character, choice windows with shop, inn and quest panels, and a bobbing advance
 * cursor. Finished lines are then passed to the history list. The same part of the class also
 * holds the script's write paths for screen flags and variables. These check index ranges, run
 * ride-map, analytics and trophy side effects, and can clamp a value against a table of minimums
 * and maximums. scr_name_draw writes the speaker into now_scr_msg[0], and scr_msg_draw writes the
 * shown lines into slots 1 to 3. After a countdown, scr_msg_draw copies all four slots to the
 * history and clears them.
 */
using System;
using System.Text;

using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Twelve name colours, all white. scr_name_draw uses entries 0 to 10 by speaker index and
	/// entry 11 for any higher index.
	/// </summary>
	int[] chr_name_col = { 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff };
	/// <summary>
	/// Shop prompt strings, indexed as [scr_hensu[250], ret1]. The table has a single row, and
	/// column 0 is the empty string.
	/// </summary>
	string[,] shop_sel_msg_tbl = { { "", "何をお求めですか？", "どの武器にしますか？", "何にしますか？" } };

#region event_readme.inl
	/// <summary>
	/// Draws the speaker name plate above the message box. It does nothing when name_win_cod is 999
	/// or when a blocking effect is running.
	/// </summary>
	private void scr_name_draw(GameLib app)
	{
		int x;
		int y;
		// Negating screen_ofx keeps the plate in a fixed place while the screen is shifted. flgbk
		// puts it 45 px above the message base line at 494 + screen_ofy.
		int screen_ofxbk = -screen_ofx;
		int flgbk = (494 + screen_ofy) - 45;

		if (app.name_win_cod != 999) {
			// The plate is drawn when no effect flag is set, when mov_next_flg is true, or when
			// the low seven bits of the effect flag are anything other than 1, 2 or 3.
			if ((app.efe_draw_flg == 0) || (app.mov_next_flg)
			 || ((((app.efe_draw_flg & 0x7F) != 2) && ((app.efe_draw_flg & 0x7F) != 3)) && ((app.efe_draw_flg & 0x7F) != 1))) {
				// Pending effect requests must not exceed tefe_lock_cnt, except in phase 56, where
				// the plate is drawn regardless.
				if ((shared_data.effect_req_cnt <= app.tefe_lock_cnt) || (app.gamPha == 56)) {
					name_window_draw(app, screen_ofxbk, flgbk);
					setFont(0, 26);
					// The name text starts 159 px right of the shifted left edge and 12 px below
					// the plate top.
					x = (screen_ofxbk + 38) + 121;
					y = (flgbk + 12);
					// Speaker indices of 11 and above all share the last colour entry, so the
					// array is never indexed past its end.
					if (app.name_win_idx < 11) {
						__setColor(app, chr_name_col[app.name_win_idx]);
					} else {
						__setColor(app, chr_name_col[11]);
					}
					setShadowColor(app, 0);
					drawString_sub(app, get_chr_name(app, app.name_win_idx), x, y, 9);
					// History slot 0 gets the speaker name. It is blanked again when the speaker
					// equals keep_scr_name_idx, so the same name is not recorded twice in a row.
					app.now_scr_msg[0] = get_chr_name(app, app.name_win_idx);
					if (app.name_win_idx == app.keep_scr_name_idx) {
						app.now_scr_msg[0] = string.Empty;
					}
					// Puts back the size-20 font that the other drawing code in this class expects
					// to find.
					setFont(0, 20);
				}
			}
		}
	}

	/// <summary>
	/// Each frame this resets the line records and picks a base y (posi) and a line pitch (work7)
	/// for the mode. The modes are choices (scr_msg_wait 2), a script-given position, or a centred
	/// text box. In choice mode it draws the choice windows and the saved previous lines. It then
	/// reveals the current lines up to scr_msg_put_cnt / 20 characters and draws the cursor.
	/// Finally it counts down scr_msg_draw_chk to push the lines into history.
	/// </summary>
	private void scr_msg_draw(GameLib app)
	{
		//	ローカル変数
		int	work15;
		int	work10;
		int	posi;
		int	cos_siso;
		int	wait;
		int	y;
		int	w_y;
		int	nodetop_pl;
		int	work7;
		int	m;
		int	nodetop;
		int	hensu_s;
		int	ret1;
		int	sc_narabi;
		int	work2;
		int	tmp1;
		int	idx2;
		int	work25;
		int	tyo;
		int	work27;
		int	xbase;

		int toy = 0;
		int cur_ofy = 0;
		int scr_msg_x_tmp = 25;
		int scr_msg_yoffset_bk = 22;

		msg_show_flg = 4;

		app.scr_msg_draw_cnt++;
		// All four keep-line records are reset every frame. The history text in now_scr_msg and
		// save_now_scr_msg is only wiped when scr_msg_draw_chk is 100 or more.
		for (uint uWork1 = 0; uWork1 < 4; uWork1++) {
			app.scr_keep_msg_line[uWork1] = 0;
			if (app.scr_msg_draw_chk >= 100) {
				app.now_scr_msg[uWork1] = string.Empty;
				app.save_now_scr_msg[uWork1] = string.Empty;
			}
		}
		setFont(0, 30);
		sbyte sb_scr_msg_up_flg = app.scr_msg_up_flg;
		int uin_x_tmp = app.scr_msg_user_x;
		if (app.scr_msg_shop_msg_flg == 0) {
			if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {
				if (((app.scr_msg_wait == 0) && (app.old_scr_msg_wait == 1)) && (app.scr_msg_idx != -1)) {
					app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
					app.scr_msg_user_x = app.bk_scr_msg_user_x;
					app.scr_msg_user_y = app.bk_scr_msg_user_y;
				}
			}
		}
		// Raising the box moves the base up 10 px when uin_cnt_max is 2, otherwise 20 px. For
		// example, the offset of 22 becomes 12 or 2.
		if (app.scr_msg_up_flg != 0) {
			if (app.uin_cnt_max == 2) {
				scr_msg_yoffset_bk -= 10;
			} else {
				scr_msg_yoffset_bk -= 20;
			}
		}

		int x_tmp = scr_msg_x_tmp;
		// Normally y is 494 + screen_ofy + 22. The choice position, the shop prompt position (tyo)
		// and the saved-line position (w_y) all start from this value.
		y = (494 + screen_ofy) + scr_msg_yoffset_bk + toy;
		posi = y;
		tyo = y;
		w_y = y;
		// The default line pitch is 38 px. Choice mode widens it to 80.
		xbase = work7 = 38;
		nodetop_pl = 0;
		work2 = 0;
		// In choice mode the saved lines stay at the box's normal position, while the choices
		// begin at y 195 for two choices or 180 otherwise.
		if (app.scr_msg_wait == 2) {
			wait = 22;
			if (app.bk_scr_msg_up_flg != 0) {
				wait -= 20;
			}
			w_y = (494 + screen_ofy) + wait + toy;
			if ((app.uin_cnt_copy / 2) == 2) {
				posi = 195;
			} else {
				posi = 180;
			}
			work7 = 80;
		} else if (app.scr_msg_user_x >= 0) {
			x_tmp = app.scr_msg_user_x;
			posi = (494 + screen_ofy) + app.scr_msg_user_y;
		} else if (app.scr_tbox_msg_flg != 0) {
			cos_siso = app.scr_msg_line + 1;
			if (app.scr_msg_shop_msg_flg == 0) {
				if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {
					if (((app.scr_msg_wait == 0) && (app.old_scr_msg_wait == 1)) && (app.scr_msg_idx != -1)) {
						cos_siso = 0;
						for (uint uWork1 = 0; uWork1 < 3; uWork1++) {
							if ((app.bk_scr_msg[uWork1] != null) && (app.bk_scr_msg[uWork1].Length > 0)) {
								cos_siso++;
							}
						}
					}
				}
			}
			posi = (331 - ((work7 + -10) / 2) * cos_siso);
			// A raised text box moves up one more pitch less 10 px, which is 28 px at the default
			// pitch.
			if (app.tbox_scr_msg_up_flg != 0) {
				posi -= work7 + -10;
			}
			setFont(0, 20);
		}
		app.scr_msg_up_flg = sb_scr_msg_up_flg;
		app.scr_msg_user_x = uin_x_tmp;
		app.scr_keep_msg_idx2 = 9999;
		// The choice layer is drawn only in choice mode and when the selected entry's third
		// uin_posi value is non-zero.
		if ((app.scr_msg_wait == 2) && (app.uin_posi[app.sel_idx][2] != 0)) {
			// Row ret1 selects a set of shop choice labels and the column is the choice index. Row
			// 0 and row 3 are all empty.
			string[][] SEL_STR_TBL = new string[][] {
				new string[] {"", "", ""}, new string[] {"－　買　う　－", "－　武器を売る　－", "－　武器以外を売る　－"}, new string[] {"－　交　換　－", ""}, new string[] {"", "", ""}
			};

			// In the shop, a currency panel is drawn at the top right. When scr_hensu[464] is 3 it
			// shows variable 416 in a 110 px box, otherwise variable 469 in a 140 px box.
			if (app.scr_msg_shop_msg_flg != 0) {
				setFont(0, 20);
				__setColor(app, 0xFFFFFF);
				draw_ptn(app, 399, 712, -screen_ofy);
				if (app.scr_hensu[464] == 3) {
					m = 774;
					nodetop = (-screen_ofy + 6);
					window_draw(app, m, nodetop, 110, 30, 8, 2, 100);
					draw_ptn(app, 332, m + 5, nodetop - 1);
					draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 416), 1, m + 94, nodetop + 4, 0, 8, 0x0B);
				} else {
					m = 759;
					nodetop = (-screen_ofy + 6);
					window_draw(app, m, nodetop, 140, 30, 8, 2, 100);
					draw_ptn(app, 292, m + 5, nodetop - 1);
					draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 469), 1, m + 122, nodetop + 4, 0, 8, 0x0B);
				}
				setFont(0, 30);
			} else if (app.yad_plate_flg == 0) {
				if ((app.scr_tbox_msg_flg == 0) && (app.mes_quest_data_draw == 0)) {
					fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, (494 + screen_ofy) + screen_ofy, 0x7F, 0, 30, 30, 0);
				} else {
					fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0x7F, 0, 30, 30, 0);
				}
			}
			if (app.mes_quest_data_draw != 0) {
				// Variable 249 holds the quest number counting from 1, and work10 turns it into a
				// table index counting from 0.
				work10 = app.scr_hensu[249] - 1;
				//	サブクエストウィンドウ
				window_draw(app, 72, 58, 816, 434, 32, 2, 100);
				//	説明ウィンドウ
				window_draw(app, 170, 103, 620, 236, 0x800, 2, 100);
				//	報酬ウィンドウ
				window_draw(app, 190, 347, 580, 126, 0x800, 2, 100);
				//	説明タイトル、
				drawLinePoly(188, 153, 772, 153, 0, 0xD2C290, 0);
				drawLinePoly(188, 154, 772, 154, 0, 0xD2C290, 0);
				//	「サブクエスト」
				drawLinePoly(226, 390, 734, 390, 0, 0xD2C290, 0);
				drawLinePoly(226, 391, 734, 391, 0, 0xD2C290, 0);
				work25 = 340;
				work27 = 4;
				setFont(0, 20);
				__setColor(app, 0xFFFFFF);
				window_draw(app, work25, work27, 280, 4, 0x4100, 2, 100);
				draw_ptn_sub2(app, 351, work25 + 12, work27 + 6, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				drawString_sub(app, "サブクエスト", work25 + 162, work27 + 22, 9);

				work25 = 170;
				work27 = 103;
				__setColor(app, 0x493324);
				// The number shown is the quest's position in quest_narabi_tbl plus 1, less 82,
				// formatted by get_str_large_num with 2.
				string cod_str = string.Format("サブクエスト{0}",
					get_str_large_num(app, Array.IndexOf(quest_narabi_tbl, (short)work10) + 1 - 82, 2));
				drawString_sub(app, cod_str, 480, work27 + 24, 1);
				drawString_sub(app, get_pname_chg(app, quest_name_tbl[work10]), 480, work27 + 56, 1);

				// Quest description entries vary in length. The client and place need 2 items, the
				// two description lines need 5, and the reward (item 5) is drawn only when there
				// are at least 8.
				if (quest_setumei_tbl[work10].Length >= 2) {
					__setColor(app, 0xD06700);
					drawString_sub(app, "■依頼主", 380, work27 + 94, 1);
					__setColor(app, 0xD06700);
					drawString_sub(app, "■場所", 580, work27 + 94, 1);
					__setColor(app, 0x493324);
					drawString_sub(app, get_pname_chg(app, quest_setumei_tbl[work10][0]), 380, work27 + 94 + 32, 1);
					drawString_sub(app, quest_setumei_tbl[work10][1], 580, work27 + 94 + 32, 1);
				}
				if (quest_setumei_tbl[work10].Length >= 5) {
					for (int jp = 0; jp < 2; jp++) {
						// The two description lines are placed below the headings using
						// USER_KEY_BUTTON_MAX as the vertical gap, then 32 px apart.
						drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[work10][jp + 2]),
							480, work27 + 94 + USER_KEY_BUTTON_MAX + jp * 32, 1);
					}
				}

				work27 = 347;
				__setColor(app, 0xD06700);
				drawString_sub(app, "報酬", 480, work27 + 19, 1);
				if (quest_setumei_tbl[work10].Length >= 8) {
					__setColor(app, 0x493324);
					drawString_sub(app, get_quest_setumei_chg(app, quest_setumei_tbl[work10][5]), 480, work27 + 48, 1);
				}
				setFont(0, 30);
				// The choices move 310 px down so they sit below the quest panel.
				posi += 310;
			}
			// The inn plate always shows the same panel as the shop's default case, with variable
			// 469.
			if (app.yad_plate_flg != 0) {
				draw_ptn(app, 399, 712, -screen_ofy);
				int m_i = 759;
				int nod = (-screen_ofy + 6);
				window_draw(app, m_i, nod, 140, 30, 8, 2, 100);
				draw_ptn(app, 292, m_i + 5, nod - 1);
				__setColor(app, 0xFFFFFF);
				setFont(0, 20);
				draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 469), 1, m_i + 122, nod + 4, 0, 8, 0x0B);
				setFont(0, 30);
			}
			// Each missing pair of choices below four shrinks the shop frames by 36 px at the top
			// and at the bottom. For example, uin_cnt_copy 4 gives 2 choices, idx 72 and a frame
			// height of 370 - 144 = 226.
			int idx = (4 - (app.uin_cnt_copy / 2)) * 36;
			if (app.scr_msg_shop_msg_flg == 1) {
				if (((app.scr_hensu[464] == 0) || (app.scr_hensu[464] == 1)) || (app.scr_hensu[464] == 3)) {
					window_draw(app, 72, 100 + idx, 816, 370 - (idx * 2), 32, 2, 100);
					window_draw(app, 132, 130 + idx, 699, 310 - (idx * 2), 8, 2, 100);
				}
			}
			// The choice count is half of uin_cnt_copy, which was taken from uin_cnt at the end of
			// the previous call.
			for (int i4 = 0; i4 < (app.uin_cnt_copy / 2); i4++) {
				if (app.scr_msg_shop_msg_flg == 1) {
					if (((app.scr_hensu[464] == 0) || (app.scr_hensu[464] == 1))
					|| (app.scr_hensu[464] == 3)) {
						// Shop rows take their labels from SEL_STR_TBL. ret1 is 1 when variable
						// 464 is 0 or 1, or 3 if variable 448 is also set, and ret1 is 2 when 464
						// is 3. The selected row turns yellow and gets the 0x4000 flag only when
						// sys_save[31] is non-zero. The continue skips the generic window.
						hensu_s = 100;
						ret1 = 0;
						if ((app.scr_hensu[464] == 0) || (app.scr_hensu[464] == 1)) {
							ret1 = 1;
							if (app.scr_hensu[448] != 0) {
								ret1 = 3;
							}
						}
						if (app.scr_hensu[464] == 3) {
							ret1 = 2;
						}
						__setColor(app, 0x493324);
						scr_msg_x_tmp = (128);
						sc_narabi = 1;
						setHutiColor(app, 0);
						if ((i4 == app.sel_idx) && (app.sys_save[31] != 0)) {
							scr_msg_x_tmp |= 0x4000;
							sc_narabi |= 4;
							__setColor(app, 0xFFFF00);
						}
						draw_win_cur_area(app, 136, 138 + idx + (i4 * 74), 690, 72, scr_msg_x_tmp, hensu_s,
										  100, 14 + i4);
						drawString_sub_key(app, SEL_STR_TBL[ret1][i4], 480, ((138 + idx) + (i4 * 74)) + 20,
										   sc_narabi, 14 + i4);
						continue;
					}
				}
				// The generic choice window flag is 128. The selected entry adds 0x4000, and also
				// 0x80000 while scr_msg_sel_wait is still positive (0x84000 = 0x80000 | 0x4000).
				hensu_s = 128;
				if (i4 == app.sel_idx) {
					if (app.scr_msg_sel_wait > 0) {
						hensu_s |= 0x84000;
					} else {
						hensu_s |= 0x4000;
					}
				}
				window_draw(app, 0, (posi + -10) + (i4 * work7), 960, 54, hensu_s, 11, 100);
				// Touch area 14 + i4 is registered 4 px taller than the window on each side, but
				// not while the history display is open.
				if (app.rireki_disp_flg == 0) {
					sys_key_req((14 + i4), 0, ((posi + -10) + (i4 * work7)) + -4, 960, 62, 1, 2);
				}
			}
			if (app.scr_msg_shop_msg_flg == 0) {
				if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {
					if ((app.scr_tbox_msg_flg == 0) && (app.mes_quest_data_draw == 0)) {
						// The saved lines are redrawn above the choices at w_y. uin_cnt_max is
						// zeroed around each draw and then restored, so the choice counter set
						// elsewhere is not disturbed.
						for (int i5 = 0; i5 < 3; i5++) {
							if ((app.bk_scr_msg[i5] != null) && (app.bk_scr_msg[i5].Length > 0)) {
								short ram = app.uin_cnt_max;
								app.uin_cnt_max = 0;
								app.cur_msg_len = (short)get_str_width(app.bk_a_msg[i5]);
								if (app.bk_scr_msg[i5].IndexOf("C7") >= 0) {
									app.cur_msg_len += 45;
								}
								// work2 corrects the pitch for the current font size relative to
								// 30. For example, font 20 gives -10 and a pitch of 28.
								if (font_size != 30) {
									work2 = font_size - 30;
								}
								_code_drawString(app, app.bk_scr_msg[i5], 0, 0xFFFF, x_tmp, ((w_y + (i5 * (xbase + work2))) + 0) + 0, 0, 0xFFFD, 0, 0);
								app.uin_cnt_max = ram;
							}
						}
					}
				}
			}
			// The window flag gets bit 5 for the choice layer and bit 0 for a normal message box.
			// Wait mode 5 sets neither.
			shared_data.sys_window_flg |= (1 << 5);
		} else if (app.scr_msg_wait != 5) {
			shared_data.sys_window_flg |= 1;
			if (app.scr_msg_shop_msg_flg == 0) {
				if ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 2)) {
					if (((app.scr_msg_wait == 0) && (app.old_scr_msg_wait == 1)) && (app.scr_msg_idx != -1)) {
						// The backup voice request is swapped in while the saved lines are redrawn
						// and the current one is put back afterwards. The backup is cleared so it
						// is replayed only once.
						int test23 = app.scr_voice_req_flg;
						app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
						for (int i6 = 0; i6 < 3; i6++) {
							if ((app.bk_scr_msg[i6] != null) && (app.bk_scr_msg[i6].Length > 0)) {
								app.cur_msg_len = (short)get_str_width(app.bk_a_msg[i6]);
								if (app.bk_scr_msg[i6].IndexOf("C7") >= 0) {
									app.cur_msg_len += 45;
								}
								if (font_size != 30) {
									work2 = font_size - 30;
								}
								_code_drawString(app, app.bk_scr_msg[i6], 0, 0xFFFF, x_tmp, (posi + (i6 * (work7 + work2))) + 0, 0, 0xFFFD, 0, 0);
							}
						}
						app.scr_voice_req_flg = (short)test23;
						app.scr_voice_req_flg_bk = 0;
					}
				}
			}
		}

		// Every 20 counts of scr_msg_put_cnt reveal one more character. work15 holds the number of
		// characters in the lines already handled.
		tmp1 = app.scr_msg_put_cnt / 20;
		work15 = 0;
		app.scr_keep_msg_idx2 = 1;
		int ex = 0;
		int ey = 0;
		app.uin_cnt = 0;
		for (int i7 = 0; (i7 < 3) && (i7 <= app.scr_msg_line); i7++) {
			if ((i7 == 0) || (tmp1 > work15)) {
				ey++;
				idx2 = (tmp1 - work15);
				if (idx2 >= app.scr_msg_cnt[i7]) {
					idx2 = app.scr_msg_cnt[i7];
					ex++;
				}
				if (i7 == 0) {
					// The first line is preceded by a shop prompt when the shop flag is set, the
					// inn plate is 1, or variable 438 is 5. The prompt column follows variable
					// 464, but nothing is drawn for the inn plate.
					if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[438] == 5) {
						if (app.yad_plate_flg != 0) {
							ret1 = 0;
						} else if (app.scr_hensu[464] == 0) {
							ret1 = 1;
						} else if (app.scr_hensu[464] == 1) {
							ret1 = 2;
						} else {
							ret1 = 3;
						}
						if (app.yad_plate_flg == 0) {
							_code_drawString(app, shop_sel_msg_tbl[app.scr_hensu[250], ret1],
											 0, 0xFFFF, x_tmp, tyo, 0, 0xFFFF, 0, 0);
						}
					}
				}
				app.cur_msg_len = (short)get_str_width(app.a_msg[i7].ToString());
				if (app.scr_msg[i7].IndexOf("C7") >= 0) {
					app.cur_msg_len += 45;
				}
				if ((font_size != 30) && (app.scr_msg_wait != 2)) {
					work2 = font_size - 30;
				}
				// idx2 limits how many characters of the line are drawn, and each line sits one
				// pitch plus font correction below the previous one.
				_code_drawString(app, app.scr_msg[i7], 0, 0xFFFF, (x_tmp + nodetop_pl), (posi + (i7 * (work7 + work2))) + 0, 0, idx2, 0, 0);
				work15 += app.scr_msg_cnt[i7];
				tmp1 = (app.scr_msg_put_cnt / 20);
				// 履歴用 (msg_rireki_set が now_scr_msg[1..3] を記録する)
				app.now_scr_msg[app.scr_keep_msg_idx2] = app.a_msg[i7].ToString();
				// History slots 1 to 3 are filled in line order after slot 0, which holds the
				// speaker.
				app.scr_keep_msg_idx2++;
			}
			// Once every character is revealed, a countdown above 4 is cut to 4, provided it is
			// under 900 or every drawn line is complete. History is then recorded within four more
			// frames.
			if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max) {
				if (((app.scr_msg_draw_chk >= 0) && (app.scr_msg_draw_chk < 900)) || (ex == ey)) {
					if ((app.scr_msg_draw_chk != 0) && (app.scr_msg_draw_chk > 4)) {
						app.scr_msg_draw_chk = 4;
					}
				}
			}
		}
		app.uin_cnt_copy = app.uin_cnt;

		// The cursor appears only in wait mode 1 with variable 258 at 0, when no blocking effect
		// is active and every character is shown. (sysTim / 4) % 5 makes it bob through offsets 0
		// to 4.
		if ((app.scr_msg_wait == 1) && (app.scr_hensu[258] == 0)) {
			bool b1 = (app.msg_null_flg == 0 && (app.efe_draw_flg & 0x80) != 0);
			bool b2 = ((app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 2);
			if (app.efe_draw_flg == 0 || b1 || b2) {
				if (!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
					if (app.scr_tbox_msg_flg == 0) {
						draw_ptn(app, 225, 929 + screen_ofx, (494 + screen_ofy) + 94 + cur_ofy - 12 + ((app.sysTim / 4) % 5) + 0);
					} else {
						draw_ptn(app, 225, 825, 328 + ((app.sysTim / 4) % 5));
					}
				}
			}
		}
		mes_chr_make_chk(app);
		// When the countdown reaches zero, now_scr_msg is copied to save_now_scr_msg, then
		// msg_rireki_set records it, and then both are cleared. The copy must come before the
		// recording call and the clearing after it.
		if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0) {
			app.scr_msg_draw_chk--;
			if (app.scr_msg_draw_chk == 0) {
				for (ushort uw1 = 0; uw1 < 4; uw1++) {
					app.save_now_scr_msg[uw1] = app.now_scr_msg[uw1];
				}
				msg_rireki_set(app);
				for (uint uw1 = 0; uw1 < 4; uw1++) {
					app.save_now_scr_msg[uw1] = app.now_scr_msg[uw1] = string.Empty;
				}
				app.scr_msg_draw_flg_cnt = 0;
				app.scr_msg_draw_flg_cnt_max = 0;
			}
		}
		setFont(0, 20);
	}

	/// <summary>
	/// Runs each current line through _code_drawString after zeroing the per-message code counters.
	/// A line's first pass uses 0xFFFFF and sets scr_keep_msg_code_flg, and later passes use
	/// 0xFFFE. wait stays 0, so the flag and line length alone decide which is used.
	/// </summary>
	private void scr_msg_code_set(GameLib app)
	{
		/* ローカル変数 */
		int wait = 0;
		int fsrc;
		app.mes_fuki_cnt = 0;
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;

		for (fsrc = 0; (fsrc < 3) && (fsrc <= app.scr_msg_line); fsrc++) {
			// A positive scr_msg_wait_time sets fsrc to 3, which ends the loop on its first pass
			// without drawing anything.
			if (app.scr_msg_wait_time > 0) {
				fsrc = 3;
			} else {
				app.cur_msg_len = (short)get_str_width(app.a_msg[fsrc].ToString());
				// This checks for "%C7", whereas the drawing code checks for "C7". Either way a
				// match widens the measured line by 45 px.
				if (app.scr_msg[fsrc].IndexOf("%C7") >= 0) {
					app.cur_msg_len += 45;
				}
				if ((wait == 0) && (app.scr_keep_msg_code_flg[fsrc] == 0) && (app.scr_msg[fsrc].Length > 0)) {
					app.scr_keep_msg_code_flg[fsrc] = 1;
					_code_drawString(app, app.scr_msg[fsrc], 0, 0xFFFF, app.scr_msg_x, (app.scr_msg_y + (fsrc * app.fontHeight)), 0, 0xFFFFF, 0, 0);
				} else {
					string tmp24 = app.scr_msg[fsrc];
					_code_drawString(app, tmp24, 0, 0xFFFF, app.scr_msg_x, (app.scr_msg_y + (fsrc * app.fontHeight)), 0, 0xFFFE, 0, 0);
				}
			}
		}
	}

	/// <summary>
	/// Only fires when a flag from 500 to 514 changes and its new low byte is 3. All fifteen flags
	/// must then be 3 for analytics event 38 and trophy 26 to be sent. Any flag that is not 3 stops
	/// the scan.
	/// </summary>
	private void scr_flg_set_analytics_achivement_chk(GameLib app, int idx, int fmem)
	{
		int i;
		int fdta = app.scr_flg[idx] & 0xFF;

		// 書き換えの場合
		if (idx >= 500 && idx <= 514 && fdta != fmem) {
			if (fdta == 3) {
				bool tmpflg = true;
				for (i = 500; i <= 514; i++) {
					if (app.scr_flg[i] != 3) {
						tmpflg = false;
						break;
					}
				}
				if (tmpflg) {
					analytics_send_idx(app, 38, 1L);
					// トロフィー
					scr_trophy_set(app, 0, 26);
				}
			}
		}
	}

	/* screenflag書き換え */
	private void scr_flg_set(GameLib app, int idx, int data)
	{
		// Writes are accepted for flag 27 and flags 53 to 599, or for any index while the
		// unprotect flag, set through variable 9999, is 1. fmem keeps the old low byte for the
		// achievement check, and data is truncated to sbyte.
		if (((((idx >= 53) && (idx <= 599)) || (idx == 27))
		|| (app.scr_unprotect_flg == 1))) {
			int fmem = app.scr_flg[idx] & 0xFF;
			app.scr_flg[idx] = (sbyte)data;
			// Some flags also update the ride map. Flag 54 sets map 1, flag 58 sets map 2, and
			// flag 65 sets map 3, where a value of 1 also sets flag 31 to 2. Flags 63 and 64 have
			// no side effect.
			switch (idx) {
			case 62:
				// Going to state 2 with scr_hensu[460] at 0 or below does not stay at 2. Flag 62
				// is reset and flags 37 and 58 are set instead.
				if (app.scr_flg[62] == 2 && app.scr_hensu[460] <= 0) {
					// air_ship_ofy is set to 18 before the ride map is reset.
					app.air_ship_ofy = 18;
					app.scr_flg[62] = 0;
					app.scr_flg[37] = 2;
					app.scr_flg[58] = 0;
					world_flg_ride_map_set(app, 2, 0);
				}
				break;
			case 64:
				break;
			case 63:
				break;
			case 65:
				world_flg_ride_map_set(app, 3, data);
				if (data == 1) {
					app.scr_flg[31] = 2;
				}
				break;
			case 54:
				world_flg_ride_map_set(app, 1, data);
				break;
			case 58:
				world_flg_ride_map_set(app, 2, data);
				break;
			}
			scr_flg_set_analytics_achivement_chk(app, idx, fmem);
		}
	}

	private void scr_hensu_set_analytics_achivement_chk(GameLib app, int idx, int hmem)
	{
		int hdta = app.scr_hensu[idx];

		if (hdta != hmem) {
		}
	}

	//	hensu書き換え
	private void scr_hensu_set(GameLib app, int idx, int data)
	{
		// Indices 4080 to 4083 and 9999 act as commands and are never stored. 4082 must come
		// before 4083, because 4083 sends event data with the stored value (1 if zero) and then
		// resets it. Likewise 4080 supplies the trophy number that 4081 uses.
		// analytics_check_point runs for every 4083 write, including zero.
		if (idx == 4082) {
			code_analytics_value = data;
		} else if (idx == 4083) {
			if (data != 0) {
				if (code_analytics_value == 0) {
					code_analytics_value = 1;
				}
				analytics_send_idx(app, data, code_analytics_value);
				code_analytics_value = 0;
			}
			analytics_check_point(app, data);
		} else if (idx == 4080) {
			code_trophy_num = data;
		} else if (idx == 4081) {
			scr_trophy_set(app, code_trophy_num, data);
		} else if (isRequestRewardBasedVideo(idx, data)) {
			if (ChartboostMain.GetInstance() != null) {
				ChartboostMain.GetInstance().RequestRewardBasedVideoDraw();
			}
			app.scr_hensu[idx] = (short)data;
		} else if (idx == 9999) {
			app.scr_unprotect_flg = (sbyte)data;
		} else if (((idx >= 0) && (idx <= 429)) || (app.scr_unprotect_flg == 1)) {
			int hmem = app.scr_hensu[idx];
			app.scr_hensu[idx] = (short)data;
			scr_hensu_set_analytics_achivement_chk(app, idx, hmem);
			if (app.scr_flg[229] != 0) {
				if (app.sys_save[70] == 0) {
					app.sys_save[70] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
			}
		}
	}

	//	move情報の代入
	private void scr_eve_move_para_set(GameLib app, string menustr,
		string cp_str, char cod, int pcnt, int idxcnt, int pmax)
	{
		//	ローカル変数

		int	a = 0;

		// For 'V' the command letter itself goes into slot 0, so the numbers start at slot 1 and
		// pmax grows by one to cover that shift.
		if (cod == 'V') {
			app.wk_move_cmd_para[pcnt][idxcnt][a] = (short)cod;
			a++;
			pmax++;
		}
		// Skips one character before the first number.
		app.str_num_idx++;

		// Numbers are read one by one until str_num_get leaves ')' in str_end_cod. Numbers beyond
		// pmax are read and discarded, so the index still moves past them.
		for (app.str_end_cod = '\0'; app.str_end_cod != ')'; a++) {
			int tmp = str_num_get(app, menustr, app.str_num_idx, ",)", 0);

			if (a < pmax) {
				switch (cod) {
				case 'E':
					// For effect type 17, the fourth value's bits 8 to 15 and 16 to 23 go to slots
					// 5 and 6. For types 11 and 12, bits 8 to 15 of the third and fourth values go
					// to slots 5 and 6. For example, 0x0203 as the third value of type 12 stores 2
					// in slot 5 and 3 in slot 2, since the low byte always lands in slot a.
					if (a == 3 && app.wk_move_efe_para[pcnt][0] == 17) {
						app.wk_move_efe_para[pcnt][5] = (sbyte)((tmp >> 8) & 0xFF);
						app.wk_move_efe_para[pcnt][6] = (sbyte)((tmp >> 16) & 0xFF);
					} else if (app.wk_move_efe_para[pcnt][0] == 12 || app.wk_move_efe_para[pcnt][0] == 11) {
						if (a == 2) {
							app.wk_move_efe_para[pcnt][5] = (sbyte)((tmp >> 8) & 0xFF);
						} else if (a == 3) {
							app.wk_move_efe_para[pcnt][6] = (sbyte)((tmp >> 8) & 0xFF);
						}
					}
					app.wk_move_efe_para[pcnt][a] = (sbyte)tmp;
					break;
				case 'V':
					// Slot 0 already holds the letter, so only the first number (slot 1) is kept.
					if (a < 2) {
						app.wk_move_cmd_para[pcnt][idxcnt][a] = (short)tmp;
					}
					break;

				case 'D':
				case 'F':
				case 'U':
					app.wk_move_fset_para[pcnt][idxcnt][a] = (short)tmp;
					break;

				case 'H':
					app.wk_move_hset_para[pcnt][idxcnt][a] = (short)tmp;
					break;
				}
			}
		}
		// The character at the reached index is saved as the end code, and the index moves past
		// it.
		app.str_end_cod = cp_str[app.str_num_idx];
		app.str_num_idx++;
		switch (cod) {
		// After the numbers, 'D' appends 0 and 'U' appends 1 at the slot after the last one read.
		// 'F' appends nothing.
		case 'D':
			app.wk_move_fset_para[pcnt][idxcnt][a] = 0;
			break;
		case 'U':
			app.wk_move_fset_para[pcnt][idxcnt][a] = 1;
			break;
		}
	}

	/// <summary>
	/// Triples of variable index, minimum and maximum, read by hensu_min_max_chk.
	/// </summary>
	short[] hensu_min_max_chk_tbl = new short[]{
		1, 0, 1, 2, 0, 9, 3, 0, 2, 4, 0, 1, 5, 1, 4, 6, 0, 1, 7, 0, 3, 8, 0, 2, 9, 0,
		4, 10, 0, 1, 11, 0, 4, 12, 0, 4, 13, 0, 1, 14, 0, 7, 15, 0, 12, 16, 1, 3, 17,

		0, 1, 18, 0, 7, 19, 0, 3, 20, 0, 4, 22, 0, 15, 26, 0, 2, 27, 0, 5, 28, 0, 3, 29, 0, 3,
		30, 0, 1, 31, 0, 20, 32, 0, 20, 33, 0, 20, 34, 0, 20, 35, 0, 20, 36, 0, 20, 37, 0,
		3, 38, 0, 4, 39, 0, 3, 40, 0, 3, 42, 0, 500, 53, 1, 5, 54, 1, 7, 55, 0, 5, 56, 0,
		5, 57, 0, 10, 58, 0, 1, 59, 1, 100, 60, 0, 9999, 61, 0, 1, 68, 1, 1, 69, 0, 11, 70,
		0, 5, 71, 0, 2, 72, 0, 4, 73, 0, 5, 74, 0, 9999, 75, 0, 50, 76, 0, 1, 78, 0, 9, 79,
		0, 1, 80, 0, 9999, 81, 0, 12, 82, 0, 5, 83, 0, 12, 84, 0, 10, 85, 0, 9999, 86, 0,
		12, 87, 0, 12, 88, 0, 4, 89, 0, 20, 90, 0, 20, 91, 0, 20, 92, 0, 16, 93, 1, 3, 94,
		0, 1, 95, 0, 3, 96, 0, 3, 100, 0, 12, 101, 0, 12, 102, 0, 12, 103, 0, 12, 104,
		0, 12, 106, 0, 11, 107, -3, 4, 108, 0, 9, 109, 0, 9, 110, 0, 500, 111, 0, 255, 112,
		0, 5, 113, 0, 9999, 114, -1, 8, 115, -2, 11, 117, 0, 16, 118, 0, 16, 119, 0, 16, 122,
		0, 16, 125, 0, 8, 126, 0, 34, 127, 0, 13, 128, 0, 32, 129, 0, 6, 130, 0, 3, 131, 0,
		12, 132, 0, 8, 133, 0, 25, 134, 0, 25, 135, 0, 25, 136, 0, 4, 137, 1, 20, 138, 0,
		9999, 139, 0, 156, 140, 0, 156, 141, 0, 156, 142, 0, 156, 144, 0, 8, 145, 0, 1,
		146, 0, 63, 147, 0, 156, 148, 0, 8, 150, 0, 8, 151, 0, 20, 152, 0, 5, 153, 0, 3,
		154, -1, 99, 155, 0, 127, 156, 0, 99, 157, 0, 127, 158, 0, 99, 159, 0, 127, 160,
		0, 99, 161, 0, 127, 162, 0, 99, 163, 0, 127, 164, 0, 99, 165, 0, 127, 166, 0, 3,
		167, 0, 3, 168, 0, 3, 169, 0, 3, 170, 0, 3, 171, 0, 3, 175, 0, 6, 176, 0, 127, 177,
		0, 255, 178, 0, 255, 179, 0, 255, 180, 0, 255, 181, 0, 99, 182, 0, 99, 183, 0,
		3, 184, 0, 127, 185, 0, 99, 186, 0, 100, 187, 0, 20, 188, 0, 1, 190, 0, 300, 191,
		0, 127, 192, 0, 127, 193, 0, 127, 194, 0, 3, 195, 0, 123, 198, 0, 4, 200, 1, 999,
		201, 1, 999, 202, 0, 255, 203, 0, 26, 208, 0, 4, 210, 0, 1023, 218, 0, 5, 219,
		0, 3, 230, 0, 18, 231, 0, 2, 236, 0, 235, 238, 0, 235, 239, 0, 9999, 240, 0, 5, 241,
		0, 5, 248, 0, 11, 249, 0, 2, 250, 0, 2, 251, 0, 2, 255, 0, 9999, 256, 0, 9999, 257,
		0, 5, 258, 0, 19, 259, 0, 400, 260, 0, 127, 261, 0, 400, 262, 0, 127, 263, 0, 400,
		264, 0, 127, 265, 0, 400, 266, 0, 127, 267, 0, 13, 268, 0, 255, 269, 0, 1, 270,
		0, 10, 274, 0, 9999, 275, 0, 9999, 280, -1, 1, 282, 0, 6, 283, 0, 6, 284, 0, 127,
		285, 0, 5, 286, 0, 18, 287, 0, 18, 288, 0, 4, 289, 0, 10, 297, 0, 51, 298, 0, 15,
		299, 0, 15, 304, 0, 255, 308, 0, 255, 309, 0, 2, 321, 0, 255, 322, 0, 13, 323,
		0, 255, 324, 0, 255, 325, 0, 255, 326, 0, 255, 327, 0, 255, 328, 0, 13, 329, 0,
		19, 336, 0, 4, 337, 0, 4, 338, 0, 4, 339, 0, 4, 341, 0, 255, 342, 0, 255, 345, 0,
		255, 346, 0, 4095, 347, 0, 7, 348, 0, 7, 350, 0, 1, 351, 0, 3, 352, -1, 5, 354, -1,
		8, 355, -1, 8, 356, -1, 8, 357, -1, 8, 360, 0, 20, 362, 0, 1, 369, 0, 15, 370, 0,
		15, 371, 0, 15, 372, 0, 15, 373, 0, 15, 374, 0, 15, 375, 0, 15, 376, 0, 15, 377,
		0, 15, 378, 0, 15, 379, 0, 15, 380, 0, 15, 381, 0, 15, 382, 0, 15, 383, 0, 15, 384,
		0, 15, 385, 0, 15, 386, 0, 15, 387, 0, 15, 388, 0, 15, 389, 0, 15, 390, 0, 15, 391,
		0, 15, 392, 0, 15, 393, 0, 15, 394, 0, 15, 395, 0, 15, 396, 0, 15, 397, 0, 15, 398,
		0, 15, 399, 0, 15, 400, 0, 15, 401, 0, 15, 402, 0, 15, 403, 0, 15, 404, 0, 15, 405,
		0, 15, 406, 0, 15, 407, 0, 15, 408, 0, 15, 409, 0, 15, 410, 0, 15, 411, 0, 15, 412,
		0, 15, 413, 0, 15, 414, 0, 15, 415, 0, 15, 417, 0, 4094, 418, 0, 4, 419, 0, 4, 420,
		0, 4, 421, 0, 4, 422, 0, 4, 423, 0, 4, 424, 0, 4, 425, 0, 4, 426, 0, 4, 427, 0,
		4, 428, 0, 4, 430, 0, -32768, 431, 0, 4, 432, 0, 4, 433, 0, 4, 434, 0, 4, 435,
		0, 4, 436, 0, 4, 437, 0, 4, 438, 0, 4, 440, 0, 12, 441, 0, 12, 442, 0, 12, 443,
		0, 12, 444, 0, 12, 445, 0, 12, 446, 0, 12, 447, 0, 12, 448, 0, 1, 449, 0, 12, 451,
		0, 4, 452, 0, 4, 453, 0, 16, 454, 0, 4, 455, 0, 2, 460, 0, 2, 461, 0, 3, 462, 0,
		255, 464, 0, 255, 465, 0, 255, 467, 0, 3, 469, 0, 255, 470, 0, 127, 471, 0, 99,
		472, 0, 127, 473, 0, 99, 474, 0, 127, 475, 0, 99, 476, 0, 127, 477, 0, 99, 478,
		0, 127, 479, 0, 99, 480, 0, 127, 481, 0, 99, 482, 0, 127, 483, 0, 3, 484, 0, 3,
		485, 0, 3, 486, 0, 3, 487, 0, 3, 488, 0, 3, 489, 0, 3, 490, 0, 3, 491, 0, 3, 492,
		0, 20, 493, 0, 20, 494, 0, 20, 495, 0, 20, 496, 0, 20, 497, 0, 20, 498, 0, 20, 499,
		0, 20, 500, 0, 20, 506, 0, 7, 507, 0, 7, 508, 0, 7, 509, 0, 7, 510, 0, 7, 511, 0,
		7, 512, 0, 9, 513, 0, 9, 514, 0, 9, 515, 0, 9, 516, 0, 9, 517, 0, 1, 518, 0, 1,
		519, 0, 15, 520, 0, 15, 521, 0, 20, 522, 0, 20, 524, 0, 455, 525, 0, 255, 526, 0,
		79, 527, 0, 79, 528, 0, 254, 529, 0, 254, 530, 0, 1023, 531, 0, 1023, 532, 0, 100,
		533, 0, 100, 534, 0, 255, 535, 0, 255, 536, 0, 10, 537, 0, 10, 538, 0, 18, 539,
		0, 14, 540, 0, 11, 541, 0, 3, 543, 0, 2, 544, 0, 2, 545, 0, 2, 546, 0, 2, 548, 0,
		3, 549, 0, 1, 551, 0, 1, 554, 0, 15, 555, 0, 15, 556, 0, 11, 557, 0, 11, 559, 0,
		127, 560, 0, 1999, 561, 0, 127, 573, 0, 9999, 574, 0, 1023, 575, 0, 127, 576, 0,
		31, 577, 0, 99, 578, 0, 10, 579, 0, 9999, 580, 0, 9999, 581, 0, 9999, 582, 0, 4,
		583, 0, 4, 584, 0, 1, 586, 0, 127, 587, 0, 1023, 588, 0, 9999, 589, 0, 11, 590,
		0, 9999, 591, 0, 9999, 592, 0, 9999, 593, 0, 9999, 594, 0, 1023, 595, 0, 127, 596,
		0, 9999, 597, 0, 1023, 598, 0, 127, 599, 0, 9999, 600, 0, 511, 601, 0, 15, 602,
		0, 7, 603, 0, 15, 604, 0, 15, 605, 0, 63, 606, 0, 15, 607, 0, 23, 608, 0, 23, 609,
		0, 23, 610, 0, 31, 611, 0, 2, 612, 0, 3, 613, 0, 5, 614, 0, 15, 615, 0, 31, 616, 0,
		511, 617, 0, 63, 618, 0, 255, 619, 0, 255, 620, 0, 63, 621, 0, 15, 622, 0, 31, 623,
		0, 15, 624, 0, 3, 625, 0, 23, 626, 0, 27, 627, 0, 5, 631, 0, 15, 632, 0, 23, 633,
		0, 25, 634, 0, 25, 635, 0, 26, 1000, 0, 127, 1001, 0, 127, 1002, 0, 1023, 1003,
		0, 1023, 1004, 0, 1023, 1005, 0, 1023, 1006, 0, 1023, 1007, 0, 1023, 1008, 0, 1023,
		1009, 0, -1, 1010, 0, -1, 1011, 0, -1, 1012, 0, -1, 1013, 0, -1,
		1014, 0, -1, 1015, 0, -1, 1016, 0, -1, 1017, 0, -1, 1018, 0, -1,
		1019, 0, -1, 1020, 0, 1023, 1021, 0, 1023, 1022, 0, 1023, 1023, 0, 1023, 1024,
		0, 1023, 1025, 0, -1, 1026, 0, 3, 1027, 0, 1023, 1028, 0, 1023, 1029, 0, 1023,
		1030, 0, 1023, 1031, 0, 1023, 1032, 0, -1, 1033, 0, -1, 1034, 0, -1, 1035,
		0, -1, 1036, 0, -1, 1037, 0, -1, 1038, 0, -1, 1039, 0, -1, 1040,
		0, 1023, 1041, 0, 1023, 1042, 0, 1023, 1043, 0, 1023, 1044, 0, 1023, 1045, 0, 1023,
		1046, 0, 1023, 1047, 0, 1023, 1048, 0, -1, 1049, 0, -1, 1050, 0, -1, 1051,
		0, -1, 1052, 0, -1, 1053, 0, -1, 1054, 0, -1, 1055, 0, -1, 1056,
		0, -1};
	//	hensu書き換え
	private int hensu_min_max_chk(int hikisu, int hiki)
	{
		/* ローカル変数 */
		int	hensu_num;
		// Searches the triples in order and clamps at the first matching index. An index that is
		// not listed is returned unchanged. A value below the minimum becomes the minimum without
		// checking the maximum. For example, for index 5 (range 1 to 4), 0 becomes 1 and 7 becomes
		// 4.
		hensu_num = hensu_min_max_chk_tbl.Length / 3;
		for (int mmm = 0; mmm < hensu_num; mmm++) {
			if (hensu_min_max_chk_tbl[mmm * 3] == hikisu) {
				if (hensu_min_max_chk_tbl[(mmm * 3 + 1)] > hiki) {
					hiki = hensu_min_max_chk_tbl[(mmm * 3 + 1)];
				} else if (hensu_min_max_chk_tbl[(mmm * 3 + 2)] < hiki) {
					hiki = hensu_min_max_chk_tbl[(mmm * 3 + 2)];
				}
				break;
			}
		}

		return hiki;
	}

	/// <summary>
	/// Draws a string with command codes removed, using the packed flags from get_put_flg. It
	/// returns the measured width, which excludes the extra 45 px added for "C7". col_num is capped
	/// at 9 so it fits the colour bits.
	/// </summary>
	private int _code_drawString2(GameLib app,
		string base_str, int x, int y, int col_num, int cen_flg, int bold_num)
	{
		int		put_flg = 0;
		StringBuilder tmp_str	= new StringBuilder();
		StringBuilder tmp_str2	= new StringBuilder();
		StringBuilder tmp_str3	= new StringBuilder();

		int		put_w;
		int		w;
		int		tmp_col = shared_data.now_col;
		int	ret_col = app.huti_col;
		if (col_num > 9) {
			col_num = 9;
		}

		tmp_str3.Length = 0;
		tmp_str3.Append(base_str);

		// del_com_str splits the text into tmp_str, used to measure the width, and tmp_str2, which
		// is what gets drawn.
		del_com_str(app, tmp_str, tmp_str2, tmp_str3);

		app.cur_msg_len = (short)get_str_width(tmp_str.ToString());
		w = app.cur_msg_len;

		if (base_str.IndexOf("C7") >= 0) {
			app.cur_msg_len += 45;
		}

		put_w = _code_drawString(app, tmp_str2.ToString(), 0, 0xFFFF, x, y
			, get_put_flg(cen_flg, col_num, bold_num, put_flg), 0xFFFF, 0, 0);

		// The colour and outline colour saved on entry are put back after drawing.
		__setColor(app, tmp_col);
		setHutiColor(app, ret_col);
		return w;
	}

	/// <summary>
	/// col_num from _code_drawString2 is at most 9, so it stays within bits 8 to 11 and below the
	/// bold bits.
	/// </summary>
	private int get_put_flg(int cen_flg, int col_num=0, int bold_num=0, int put_flg=0)
	{
		// Bit 0 is centring, bits from 8 up are the colour, and bold and put_flg sit at the
		// 12 and 15 shifts. With cen_flg 1, col_num 3 and the rest 0, the result
		// is 0x301.
		return (put_flg & 1) << 15 | bold_num << 12 | col_num << 8 | cen_flg&1;
	}
#endregion
}
