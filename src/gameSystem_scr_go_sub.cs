/*
 * Advances the script engine by one step per call. While a message is open or a wait is pending,
 * it reads message bytes into per-line buffers, handles backslash and percent codes, and then acts
 * on scr_msg_wait: choice input, effect and movement waits, page ends, or the typewriter reveal
 * and key advance. Otherwise it interprets script opcodes from scr_idx until one opens a message
 * or pauses. It returns 1 from the message path and 0 from the interpreter. All progress lives on
 * app and shared_data, so each call resumes where the last one stopped.
 */
using System;
using System.Text;

public partial class gameSystem {
	/// <summary>
	/// With mode 1 the text loop runs on whatever the text speed, and the input handling under mode
	/// == 0 is skipped.
	/// </summary>
	private int scr_go_sub(GameLib app, int mode) {
		int i, j, k, l, m, n;
		int sjis_flg = 0;
		int msg_put;
		int len;
		StringBuilder buf = new StringBuilder();
		string str;
		// wait_con stays 1 until a visible character is added in the current pass, and secret_chk
		// turns 1 when a percent code is read. Both set means the page so far held only codes,
		// which turns a key command into wait 4.
		int wait_con = 0, secret_chk = 0;
		byte[] custom_page = new byte[30];
		
		// rnd_win stays 1 while every percent code seen is %j. A code-only page with it still set
		// asks for wait 6, which the outer loop handles in the same call.
		int c, d, e, f, g, h, rnd_win;
		e = 0;
		
		int code, idx_sav, tmp;
		int retflg;
		// ret_line is set by a backslash digit and makes the next 0x00 clear the current line
		// instead of moving to the next one.
		int ret_line = 0;
		string str_tmp;
		string str_head;
		
		h = 0;
		// scr_msg_idx of -1 together with wait 0 sends the call to the opcode interpreter at the
		// end.
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {
			
			// While the map name shows and flag 71 is clear, only the effect runs and no text is
			// read. An effect whose 0x80 bit is set has its flag cleared instead of being driven.
			if (app.map_name_pha != 0 && app.scr_flg[71] == 0) {
				if (app.efe_draw_flg != 0) {
					if ((app.efe_draw_flg & 0x80) == 0) {
						disp_efe_ctrl(app);
					} else {
						app.efe_draw_flg = 0;
					}
				}
				return 1;
			}
			else {
				// A timed pause uses one tick per call and returns before any text is read.
				if (app.scr_msg_wait_time > 0) {
					app.scr_msg_wait_time--;
					return 1;
				}
			}
		
			
			// The outer loop runs the text pass again when a page ends in wait 6, after its codes
			// are applied and the next message is loaded.
			do {
				rnd_win = 1;
				wait_con = 1;
				secret_chk = 0;
				msg_put = 0;
				c = 0;
				
				// Each pass consumes one token: a byte, a two-byte character, a backslash command
				// or a whole percent code. Passes go on while text remains and either mode is 1 or
				// text is instant (scr_msg_spd 0) with no wait or wait count pending.
				do {
					if (app.scr_msg_idx != -1) {
						sjis_flg = app.scr_data[app.scr_msg_idx] & 0xFF;

						
						// 0xFF followed by a byte of 0xFC or more ends the message. The position
						// is kept in scr_msg_idx_mem, and the key wait is set only when the
						// previous page has not already left one (old_scr_msg_wait).
						if (sjis_flg == 0xFF && (app.scr_data[app.scr_msg_idx + 1] & 0xFF) >= 0xFC) {
							if (app.old_scr_msg_wait == 0) {
								app.scr_msg_wait_mode = 0;
								app.scr_msg_wait = 1;
							}
							
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						
						if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0) {
							msg_put = 1;
							if (app.scr_msg_wait_cnt != 0) {
								app.scr_msg_wait_cnt--;
							}
							if (sjis_flg == 0x00) {
								if ((app.old_scr_msg_wait == 0)) {
									if (app.scr_msg_line < 3) {
										if (ret_line == 0) {
											app.scr_msg_line++;
										}
										else {
											app.scr_msg[app.scr_msg_line] = "";
											app.a_msg[app.scr_msg_line].Length = 0;
											if (app.scr_msg_line == 0) {
												wait_con = 1;
												secret_chk = 0;
												msg_put = 0;
												rnd_win = 1;
											}
										}
									} else {
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 1;
									}
								}
								
								
								app.scr_msg_idx++;
								ret_line = 0;
							} else {
								// idx_sav keeps the token's first byte so that a top message can
								// rewind to it. code is the byte that follows.
								str = "";
								len = 0;
								idx_sav = app.scr_msg_idx;
								app.scr_msg_idx++;
								code = app.scr_data[app.scr_msg_idx] & 0xFF;

								
								// Shift-JIS lead bytes 0x80-0x9F and 0xE0-0xFF take two bytes and
								// count as one character (len 1). A 0xFF byte only gets here when
								// the byte after it is below 0xFC.
								if (sjis_flg >= 0x80 && (sjis_flg < 0xA0 || sjis_flg >= 0xE0)) {
									str = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2); 
									app.scr_msg_idx++;
									wait_con = 0;
									app.msg_null_flg = 0;
									len = 1;
									app.a_msg[app.scr_msg_line].Append(str);
									goto skip_01j;
								}
								
								
								// In a backslash command, code is the letter after the backslash,
								// and each branch moves scr_msg_idx past what it reads. str stays
								// empty except for \P, so most commands reach the shared append
								// with len 0.
								if (sjis_flg == '\\') {
									if (code == 'G') {
										msg_game_set(app);
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 5;
									} else if (code == 'P') {
										str = "%@";
										app.scr_msg_idx++;
										app.sel_cnt++;
										if (app.rnd_line_sta > app.scr_msg_line) {
											app.rnd_line_sta = app.scr_msg_line;
										}
										if (app.rnd_line_end < app.scr_msg_line) {
											app.rnd_line_end = app.scr_msg_line;
										}
									} else if (code == 'U') {
										j = app.scr_data[app.scr_msg_idx + 1] & 0xFF;
										app.uin_sindo = 0;
										
										if (j >= 48 && j <= '9') {
											app.uin_sindo = (short)(j - 48);
											app.scr_msg_idx++;
										}
										app.uin_sindo++;
										
										app.scr_msg_wait_mode = 0;
										app.scr_msg_wait = 2;
										app.scr_msg_idx++;
										
										// The typewriter only advances while not_flip_cnt is 0. A
										// nonzero shop_sel_wait replaces the default of 1.
										app.not_flip_cnt = 1;
										if (app.shop_sel_wait != 0) {
											app.not_flip_cnt = app.shop_sel_wait;
										}
									} else if (code == 'C') {
										// \C, \S and \M each read one ASCII digit after the
										// letter, so their values are 0 to 9 and the index skips
										// two bytes. can_idx from \C becomes the cancel button's
										// choice.
										app.can_idx = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									} else if (code == 'Q') {
										app.mes_quest_data_draw = 1;
										app.scr_msg_idx++;
									} else if (code == 'R') {
										// k is the number of choice lines. Two lines use one of
										// two orders from rnd_sel_tbl; more lines use one of
										// eight. Line rnd_line_sta + l takes the old text of line
										// rnd_sel_tbl[rnd_idx][l]. The same rnd_idx later maps the
										// picked row back.
										k = app.rnd_line_end - app.rnd_line_sta + 1;
										
										// The lines are copied first because they are overwritten
										// in place while the permutation still reads them.
										for (l = 0; l < k; l++) {
											app.rnd_msg_tmp[l] = app.scr_msg[app.rnd_line_sta + l];
										}
										
										if (k == 2) {
											app.rnd_idx = srnd(app) & 1;
										} else {
											app.rnd_idx = srnd(app) & 7;
										}
										
										for (l = 0; l < k; l++) {
											app.scr_msg[app.rnd_line_sta + l] = app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][l]];
										}
										
										app.scr_msg_idx++;
									} else if (code == 'T') {
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										
										// \T reads three digits and divides them by 10, capped at
										// 30; for example, "120" gives 12. The index skips
										// the letter and the three digits.
										app.kaiwa_time_add = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_time_add = (sbyte)((int)app.kaiwa_time_add / 10);
										if (app.kaiwa_time_add > 30) {
											app.kaiwa_time_add = 30;
										}
										app.scr_msg_idx += 4;
									} else if (code == 'S') {
										// \S sets the preselected choice and clears the third
										// entry of its uin_posi row.
										app.sel_idx = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;

										
										app.uin_posi[app.sel_idx][2] = 0;
									} else {
										// \K, \N, \B and \k wait for a key. \N also sets
										// mov_next_chk so the page advances once movement ends. \B
										// sets bup_not_clr, which is later passed to cptDraw_clr.
										if (code == 'K' || code == 'N' || code == 'B' || code == 'k') {
											if (code == 'N') {
												app.mov_next_chk = true;
											} else if (code == 'B') {
												app.bup_not_clr = true;
											}

											app.scr_msg_idx++;
											
											// Normal text gets wait 1. A page with only percent
											// codes and no visible character gets wait 4 instead
											// (wait mode 1 for \k), or wait 6 when every code was
											// %j.
											if (app.top_msg_flg == 0) {
												app.scr_msg_wait_mode = 0;
												app.scr_msg_wait = 1;
												
												if (wait_con != 0 && secret_chk != 0) {
													
													if (code == 'k') {
														app.scr_msg_wait_mode = 1;
														app.scr_msg_wait = 4;
													} else {
														app.scr_msg_wait_mode = 0;
														app.scr_msg_wait = 4;
													}
													
													if (rnd_win == 1) {
														app.scr_msg_wait = 6;
													}
												}
											} else {
												// Inside a top message the key command does not
												// wait. The current line is stripped of codes
												// through del_msg_com and del_msg_str and joined to
												// the line above, and top_msg_flg 2 blocks further
												// appends to scr_msg.
												StringBuilder del_buf = new StringBuilder();
												del_msg_com(app, app.scr_msg[app.scr_msg_line]);
												del_msg_str(app, del_buf, app.scr_msg[app.scr_msg_line]);
												
												app.scr_msg[app.scr_msg_line] = del_buf.ToString();
												
												if (app.scr_msg_line > 0) {
													app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
													app.scr_msg[app.scr_msg_line] = "";
													app.scr_msg_line = 0;
												}
												
												app.top_msg_flg = 2;
												c = 0;
											}
										}
										else if (code == 'W') {
											// \W sets a key wait and a wait count of 30. The count
											// drops by one per token consumed later, and while it
											// is above 0 instant text cannot run ahead.
											app.scr_msg_wait_cnt = 30;
											app.scr_msg_wait_mode = 0;
											app.scr_msg_wait = 1;
											app.scr_msg_idx++;
										} else if (code == 'M') {
											app.uin_cnt_max = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
											app.scr_msg_idx += 2;
										} else if (code == 'E' || code == 'F') {
											if (code == 'F') {
												app.not_flip_cnt = 3;
											}
											app.wk_scr_ofs_x = 0;
											app.wk_scr_ofs_y = 0;
											app.wk_scr_ofs_chr = 0;
											app.scr_msg_idx_mem = app.scr_msg_idx;
											app.scr_msg_idx = -1;

											if (app.old_scr_msg_wait == 0) {
												app.scr_msg_wait_mode = 0;
												app.scr_msg_wait = 1;
											}
											
											if (wait_con != 0 && secret_chk != 0) {
												app.scr_msg_wait_mode = 0;
												app.scr_msg_wait = 4;
											}
										} else if (code >= 48 && code <= '9') {
											ret_line = 1;
										}

									}
								} else {
									// A percent sign starts a code that runs to the next percent
									// sign, which is consumed but not kept, or stops before a 0x00
									// or 0xFF byte. str then holds the % sign, the letter and its
									// arguments, such as %n03.
									str = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);

									if (sjis_flg == 37) {
										d = 0;
										e = 0;
										f = 0;
										g = 0;
										code = app.scr_data[app.scr_msg_idx] & 0xFF;
										
										// Any percent code marks the page as having codes, and any
										// letter but j clears rnd_win. Only n, b, Q and q
										// substitute text below; %T starts top message mode.
										secret_chk = 1;
										if (code != 'j') {
											rnd_win = 0;
										}
										if (code == 'n') {
											e = 1;
										} else if (code == 'T') {
											app.top_msg_flg = 1;
											c = 1;
										} else if (code == 'b') {
											f = 1;
										} else if (code == 'Q') {
											g = 1;
										} else if (code == 'q') {
											g = 2;
										}
										
										do {
											code = app.scr_data[app.scr_msg_idx] & 0xFF;
											if (code == 0x00 || code == 0xFF) {
												d = 1;
												break;
											}
											
											if (code != 37) {
												buf.Append(str);
												buf.Append(sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
												str = buf.ToString();
												buf.Length = 0;
											} else {
												d = 1;
											}
											app.scr_msg_idx++;
										} while (d == 0);
										
										
										// %n takes a table digit at position 2 and a length at
										// position 3, where A means 10. For %n03 the first three
										// characters of ply_name_tbl[0] are shown, cut to its
										// length. Table 8 shows a number picked by flags. Higher
										// digits pick a name at index h269 * 9 + h270 * 3 + h28
										// from the scr_hensu values 269, 270 and 28.
										if (e != 0) {
											code = int.Parse(str.Substring(2, 1));
											str_tmp = str.Substring(3, 1);
											if (str_tmp == "A") {
												tmp = 10;
											} else {
												tmp = int.Parse(str_tmp);
											}
											if (code < 8) {
												if (tmp > app.ply_name_tbl[code].Length) {
													tmp = app.ply_name_tbl[code].Length;
												}
												str = app.ply_name_tbl[code].Substring(0, tmp);
											} else if (code == 8) {
												if (app.scr_flg[201] != 0) {
													str = "" + slong_get(app, app.scr_hensu, 1240);
												} else if (app.scr_flg[0xca] != 0) {
													str = "" + app.btl_total_dam;
												} else if (app.scr_flg[0xdd] != 0) {
													str = "" + (app.scr_hensu[925] + 1);
												} else if (app.scr_flg[0xDE] != 0) {
													str = "" + (app.btl_toppa_klv + 1);
												}
											} else {
												str = tougijyou_emy_grp_name[app.scr_hensu[269] * 3 * 3 + app.scr_hensu[270] * 3 + app.scr_hensu[28]];
											}

											len = str.Length;
											app.a_msg[app.scr_msg_line].Append(str);
										} else if (f != 0) {
											tmp = code = int.Parse(str.Substring(2, 1));
											str_head = str = app.code_put_work_str[code];

											len = str.Length;
											if (str.IndexOf("%C") >= 0) {
												code = str.IndexOf("%C", 3);
												str_head = str.Substring(3, code - 3);
												len = str_head.Length;
												app.code_put_work_str[tmp] = str_head;
												
												try {
													code = int.Parse(str.Substring(2, 1));
												} catch (Exception) {
													code = 0;
												}
												
												if (code != col_idx_tbl[0]) {
													app.tbox_scr_msg_up_flg = 1;
												}
											}

											str = "%w2";
															
											app.a_msg[app.scr_msg_line].Append(str_head);
										} else if (g != 0) {
											// %Q and %q print a flag (digit 0 at position 3) or a
											// variable (any other digit), plus the offset digit at
											// position 4. The index runs from position 6 to the
											// code's last character, which is left out. %Q formats
											// through get_str_large_num. Any exception shows the
											// fixed error text instead.
											try {
												code = int.Parse(str.Substring(3, 1));
												
												tmp = int.Parse(str.Substring(4, 1));
												
												n = int.Parse(str.Substring(6, str.Length - 6 - 1));
												
												if (code == 0) {
													if (g == 1) {
														str = get_str_large_num(app, app.scr_flg[n] + tmp, 1);
													} else {
														str = "" + (app.scr_flg[n] + tmp);
													}
												} else {
													if (g == 1) {
														str = get_str_large_num(app, app.scr_hensu[n] + tmp, 1);
													} else {
														str = "" + (app.scr_hensu[n] + tmp);
													}
												}
												len = str.Length;
												app.a_msg[app.scr_msg_line].Append(str);
											} catch (System.Exception) {
												str = "##エラー##";
												len = str.Length;
												app.a_msg[app.scr_msg_line].Append(str);
											}
										}
									} else {
										// A plain single-byte character is one visible character
										// and clears wait_con and msg_null_flg.
										wait_con = 0;
										app.msg_null_flg = 0;
										len = 1;
										app.a_msg[app.scr_msg_line].Append(str);
									}

									// A character read in a pass after the one with %T (c back to
									// 0) ends the top message. Wait 4 is set, c 2 blocks the
									// append below, and the index rewinds to idx_sav so the
									// character is read again.
									if ((app.top_msg_flg != 0) && (c == 0)) {
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										c = 2;
										app.scr_msg_idx = idx_sav;
									}
								}

								skip_01j:;
								// Any token other than a line break cancels the "previous page
								// already waited" state.
								app.old_scr_msg_wait = 0;

								// scr_msg receives the raw text or code and a_msg the substituted
								// text. scr_msg_cnt_max grows by len * 20 per piece, and
								// the typewriter counter scr_msg_put_cnt runs up to it.
								if ((app.top_msg_flg != 2) && (c != 2) && app.scr_msg_line < 3) {
									buf.Append(app.scr_msg[app.scr_msg_line]);
									buf.Append(str);
									app.scr_msg[app.scr_msg_line] = buf.ToString();
									buf.Length = 0;

									// For example, a two-byte character adds 20 to
									// scr_msg_cnt_max, and %n03 with a three-character name adds
									// 60.
									app.scr_msg_cnt[app.scr_msg_line] += len;
									app.scr_msg_cnt_max += len * 20;
								}
							}
						}
					}
				} while (app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));
				
				retflg = 0;
				// Wait 6 comes only from a page of %j codes. Its codes are applied and the next
				// message is loaded without waiting for input.
				if (app.scr_msg_wait == 6) {
					scr_msg_code_set(app);
					next_msg_set(app, 0);
					retflg = 1;
				}
			} while (retflg != 0);
			
			
			// The soft key labels are cleared on each call except during wait 5. The mode 0 input
			// code below sets them again while its conditions hold.
			if (app.scr_msg_wait != 5) {
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			
			app.cptDrw |= app.msgFlg;
			
			// While an effect whose low seven bits are 1 to 3 runs, or queued effects exceed
			// tefe_lock_cnt outside game phase 56, bits 9 and 3 of cptDrw are dropped unless
			// mov_next_flg is set.
			if ((app.efe_draw_flg & 0x7F) == 2 || (app.efe_draw_flg & 0x7F) == 3 || (app.efe_draw_flg & 0x7F) == 1 || 
				(shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != 56)) {
				
				if (!app.mov_next_flg) {
					app.cptDrw &= ~((0x1 << 9) | (0x1 << 3));
				}
			}
			

			if (mode == 0) {
				app.map_rewrite_flg = 1;
				
				// Skip by double touch is offered when flag 137 is clear, scr_hensu[0xFE] is 4 or
				// 22, and no history, warp, 0x1B5 state or earlier skip is active. A double touch
				// drops the current message, loads the next one and returns before any other input
				// is read.
				if ((app.scr_flg[137] == 0) && (app.scr_hensu[0xFE] == 4 || app.scr_hensu[0xFE] == 22)) {
					if ((app.rireki_disp_flg == 0) && (app.mes_worp_flg == 0) && (app.scr_hensu[0x1B5] == 0) && (app.scr_flg[136] == 0)) {
						app.sftKeyChg = 17;
						if (double_touch_chk(-1)) {
							snd_req_sub(app, 24, 1);
							app.scr_flg[136] = 0x2;
							app.scr_msg_wait_mode = 0;
							app.old_scr_msg_wait = 0;
							app.scr_msg_wait = 1;
							
							app.scr_msg_idx = -1;

							app.move_act_flg = app.move_chr_cnt = 0;
							
							next_msg_set(app, 1);

							// For all 30 top message rows, entry [6] is capped at 2. Rows with a
							// nonzero [5] get 0x270F at [0] and empty text.
							for (f = 0; f < 30; f++) {
								if (app.top_msg_tbl[f][6] > 2) {
									app.top_msg_tbl[f][6] = 2;
								}
								if (app.top_msg_tbl[f][5] > 0) {
									app.top_msg_tbl[f][0] = 0x270F;
									app.top_msg[f] = "";
								}
							}
							
							double_touch_init(false);
							return 1;
						}
					}
				}
				
				// The history button is joyTrg bit 512 or a touch. It is blocked by flag 0xb1, by
				// flag 0x88 equal to 2, and by the listed scr_hensu states. Opening it keeps
				// genFlg, then either parks the choice count (wait 2) or clears the capture for
				// page-end waits, and returns.
				if (app.scr_flg[0xb1] == 0 && app.scr_flg[0x88] != 0x0002) {
					f = 0;
					if (app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 && app.scr_hensu[0x1b6] != 0x0005 && app.scr_hensu[0x1ca] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[0x1b6] != 0x0008 && app.scr_hensu[0x1b6] != 0x0009 && app.scr_hensu[0x1b6] != 0x0004 && app.scr_hensu[0x1b6] != 0x000a && app.scr_hensu[0x1b6] != 0x000b && app.scr_hensu[0x1b6] != 12) {
						if (app.scr_hensu[0x1b5] == 0 || (app.scr_hensu[0x1b6] != 0x0000 && app.scr_hensu[0x1b6] != 0x0002)) {
							app.sftKeyChg2 = 41;
							if ((app.joyTrg & 512L) != 0 || hp_history_btn_chk(0x1)) {
								snd_req_sub(app, 24, 1);
								
								app.genFlgKeep = app.genFlg;
								app.itemIdxKeepFlag = true;
								
								rireki_init(app);

								if (app.scr_msg_wait == 0x2) {
									if (app.uin_cnt > 0) {
										app.uin_cnt_copy = app.uin_cnt;
									}
									app.uin_cnt = 0;
								} else if (app.scr_msg_wait == 0x3 || app.scr_msg_wait == 0x9 || app.scr_msg_wait == 0x4 || app.scr_msg_wait == 0x8) {
									cptDraw_clr(app, app.bup_not_clr);
								}

								return 1;
							}
						}
					}
				
					
				}
				
				// In the choice wait, uin_cnt counts two per choice, because sel_idx wraps modulo
				// uin_cnt / 2. It is zeroed at the end of every such call after being copied to
				// uin_cnt_copy when positive.
				if (app.scr_msg_wait == 0x2) {
					if (app.uin_cnt > 0) {
						bool chosen = false;
						n = 0;
						// With no confirm delay running, the cancel button or a fixed soft key may
						// pick directly (chosen), and a released shortcut key picks by index (n
						// 1).
						if (app.scr_msg_sel_wait == 0) {
							if ((app.mnuFlg & 16) != 0) {
								m = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 0x3;
								if ((app.joyTrg & m) != 0) {
									// Cancel uses can_idx when \C set one. Otherwise it uses
									// sel_cnt / 2 - 1 when sel_cnt is 4 or more (6 gives 2), or
									// else row 0.
									if (app.can_idx == -1) {
										if (app.sel_cnt >= 4) {
											app.sel_idx = (short)((short)app.sel_cnt / 2 - 1);
										} else {
											app.sel_idx = 0;
										}
									} else {
										app.sel_idx = (short)app.can_idx;
									}
									chosen = true;
								}
							} else if (app.scr_hensu[0xfe] == 23 || app.scr_hensu[0xfe] == 24 || app.scr_hensu[0xfe] == 25 || app.scr_hensu[0xfe] == 31 || app.scr_hensu[0xfe] == 32 || app.scr_hensu[0xfe] == 30 || app.scr_hensu[0xfe] == 36) {
								m = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 0x3;
								if ((app.joyTrg & m) != 0) {
									if (app.scr_hensu[0xfe] == 30) {
										app.sel_idx = 9;
									} else {
										app.sel_idx = 3;
									}
									chosen = true;
								}
							} else if (app.scr_hensu[0xfe] == 0x4 && app.scr_flg[55] != 0) {
								app.sftKeyChg = 0x3;
								if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
									app.sel_idx = 9;
									chosen = true;
								}
							}
							
							// Shortcut keys count only on release, within mask 114688 of
							// joyOldOffTrg, while no joyCnt bit in 1225 is held, and only if
							// nothing was chosen above.
							if (((app.joyCnt & 1225L) == 0) && !chosen && (app.joyOldOffTrg & 114688L) != 0) {
								f = get_sc_key_idx(app.joyOldOffTrg & 114688L);
								n = 1;
								app.sel_idx = (short)f;
							}
						} else {
							// During the confirm delay the counter runs down. Reaching 0 sets n to
							// 2, which confirms the stored sel_idx.
							app.scr_msg_sel_wait--;
							if (app.scr_msg_sel_wait == 0) {
								n = 2;
							}
						}
						
						if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0) {
							// A decision is a direct pick, a shortcut, the select key, or the \T
							// conversation timer reaching 270. A direct pick confirms at once. In
							// plate states 0 to 2, any other decision first plays the sound and
							// starts a delay of 15 calls, or 1 for some shop messages. The jump to
							// next skips confirmation until n is 2.
							if (chosen || n != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270)) {
								if (n != 2 && !chosen) {
									if (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 0x2) {
										if (!chosen) {
											snd_req_sub(app, 24, 1);
										} else {
											snd_req_sub(app, 24, 1);
										}
										app.tap_key_select = false;
										if (n != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270)) {
											if (app.scr_msg_shop_msg_flg == 1) {
												if (app.scr_hensu[0x1d0] == 0x0000 || app.scr_hensu[0x1d0] == 0x0001 || app.scr_hensu[0x1d0] == 0x0003) {
													app.scr_msg_sel_wait = 1;
													if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
														app.tap_key_select = true;
													}
													goto skip_04j;
												}
											}
											app.scr_msg_sel_wait = 15;
										}
										skip_04j:;
										goto next;
									}
								}
								if (chosen || n == 1 || (n == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0)) {
									if (!chosen) {
										snd_req_sub(app, 24, 1);
									} else {
										snd_req_sub(app, 24, 1);
									}
								}
								// Unless the pick was direct, the shown row is mapped back through
								// the \R shuffle and stored in scr_hensu[0xff]. The message jumps
								// to 0xFA0 + sel_idx + (uin_sindo - 1) * 10, looked up from the
								// current position. For example, row 1 after \U1 gives 4011.
								app.scr_msg_wait_mode = 0;
								app.scr_msg_wait = 0;
								if (!chosen && app.rnd_idx != -1) {
									app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][app.sel_idx];
								}
								app.scr_hensu[0xff] = app.sel_idx;
								app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, 0xFA0 + app.sel_idx + (app.uin_sindo - 1) * 10);
								// Per-message request flags and draw bit 3 are reset so nothing
								// from the choice page carries into the chosen branch.
								scr_msg_clr(app);
								app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
								app.mes_vib_flg = app.mes_gold_flg = app.mes_medal_flg = 0;
								app.mes_fuki_bit = 0;
								app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
								app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
								app.mes_kakin_point_flg = 0;
								app.mes_quest_data_draw = 0;
								app.cptDrw &= ~(0x1 << 3);
								if (app.scr_hensu[0x102] == 0) {
									app.map_rewrite_flg = 1;
								}
								bup_set(app, 0, 3);
								
								// not_flip_cnt becomes 3, 0 when scr_hensu[0xfe] is 33, or 4 when
								// it is 23 or 24. Text resumes only while it is 0.
								app.not_flip_cnt = 3;
								if (app.scr_hensu[0xfe] == 33) {
									app.not_flip_cnt = 0;
								} else if (app.scr_hensu[0xfe] == 23 || app.scr_hensu[0xfe] == 24) {
									app.not_flip_cnt = 4;
								}
								
								if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0) {
									app.mnuFlg &= ~(0x1 << 6);
									app.cptDrw &= ~(0x1 << 6);
									app.cur_col = app.last_cur_col;
									app.map_rewrite_flg = 1;
								}
								next:;
							} else {
								// With no decision, joyCnt bits 0x8 and 0x1 move the highlight
								// down or up with wrapping. With uin_cnt 6 (three choices), 2
								// moves down to 0 and 0 moves up to 2.
								if (app.scr_msg_shop_msg_flg == 1) {
									if (app.scr_hensu[0x1d0] == 0x0000 || app.scr_hensu[0x1d0] == 0x0001 || app.scr_hensu[0x1d0] == 0x0003) {
										if ((app.joyCnt & 0x8) != 0) {
											app.sel_idx++;
											app.sel_idx %= (short)(app.uin_cnt / 2);
											snd_req_sub(app, 23, 1);
										} else if ((app.joyCnt & 0x1) != 0) {
											app.sel_idx--;
											if (app.sel_idx < 0) {
												app.sel_idx += (short)(app.uin_cnt / 2);
											}
											snd_req_sub(app, 23, 1);
										}
										goto skip_01j;
									}
								}
								if ((app.joyCnt & 0x8) != 0) {
									app.sel_idx++;
									app.sel_idx %= (short)(app.uin_cnt / 2);
									snd_req_sub(app, 23, 1);
								} else if ((app.joyCnt & 0x1) != 0) {
									app.sel_idx--;
									if (app.sel_idx < 0) {
										app.sel_idx += (short)(app.uin_cnt / 2);
									}
									snd_req_sub(app, 23, 1);
								}
							}
						}
						
						skip_01j:;
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				} else if (app.scr_msg_wait == 0x5) {
					// Wait 5 comes from \G and holds until scr_hensu[0x1b5] is 1. That value is
					// then cleared, the next message loads, and the choice state is reset.
					if (app.scr_hensu[0x1b5] == 1) {
						app.scr_hensu[0x1b5] = 0;
						
						next_msg_set(app, 0);
						
						bup_init(app);
						
						app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = 0;
						
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~(0x1 << 3);
					}
				} else if (app.scr_msg_wait == 0x3 || app.scr_msg_wait == 0x9) {
					// Waits 3 and 9 follow a page end. bup_not_clr is read before next_msg_set can
					// run, so the page being left decides how cptDraw_clr clears. The next message
					// loads only when no effect plays or is queued past tefe_lock_cnt and movement
					// has stopped, unless the wait mode is nonzero, only the move_aft_eve
					// character remains, or \N asked for it.
					bool not_clr = app.bup_not_clr;
					if (app.efe_draw_flg != 0) {
						if ((app.efe_draw_flg & 0x80) == 0) {
							disp_efe_ctrl(app);
						} else {
							app.efe_draw_flg = 0;
						}
					} else {
						if (shared_data.effect_req_cnt > app.tefe_lock_cnt) {
							goto skip_02j;
						}
						
						if (app.move_chr_cnt == 0 || app.scr_msg_wait_mode != 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk) {
							if (app.mov_next_chk) {
								app.mov_next_flg = true;
								app.mov_next_chk = false;
							}
							next_msg_set(app, 0);
						}
					}

					skip_02j:;
					cptDraw_clr(app, not_clr);
					shared_data.sys_window_flg |= 1 << 0;
				} else if (app.scr_msg_wait == 0x4 || app.scr_msg_wait == 0x8) {
					// Waits 4 and 8 apply the page's codes, clear the capture and hand over to 9
					// or 3 for the next call. Wait and mode are saved because they are restored
					// after scr_msg_clr. old_scr_msg_wait 1 keeps the next page's end marker or
					// line break from adding another key wait.
					scr_msg_code_set(app);
					
					cptDraw_clr(app, app.bup_not_clr);
					
					app.old_scr_msg_wait = 1;
					int prev_wait = app.scr_msg_wait;
					int prev_mode = app.scr_msg_wait_mode;
					scr_msg_clr(app);
					if (prev_wait == 8) {
						app.scr_msg_wait = 9;
					}
					else {
						app.scr_msg_wait = 3;
						app.scr_msg_wait_mode = prev_mode;
					}
					
					mes_chr_make_chk(app);
					
					shared_data.sys_window_flg |= 1 << 0;
				} else {
					
					// This branch shows the text and advances. When no token was read this call
					// and no effect blocks, an advance comes from select, a finished movement
					// after \N, or a finished effect on an empty message. A positive
					// scr_msg_draw_chk blocks it. The first press completes the typewriter; the
					// next stops sound and loads the next message.
					if (msg_put == 0) {
						if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) {
							if (shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == 56) {
								if ((app.msg_null_flg == 0 && 
									!app.mov_next_flg && 
									((app.joyCntPad & _KEY_DIR_SELECT) != 0 || 
									(app.joyCnt & _KEY_DIR_SELECT) != 0)) || 
									(app.mov_next_flg && 
									(app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1))) || 
									(app.msg_null_flg == 1 && (app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 0)) {
									
									// joyCntPadCnt is set to 10 when the press came from none of
									// the joyCntPad bits.
									if (app.joyCntPad == 0) {
										app.joyCntPadCnt = 10;
									}
									
									if ((app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 0) {
										app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									}

									
									app.mov_next_flg = false;
									
									
									if (app.scr_msg_draw_chk <= 0) {
										
										if (app.scr_msg_put_cnt < app.scr_msg_cnt_max) {
											app.scr_msg_put_cnt = app.scr_msg_cnt_max;
											app.joy_wait = 3;
										} else {
                                            snd_stop(app, 1);
											next_msg_set(app, 1);
										}
									}
								} else {
									
									// Typewriter step: scr_msg_put_cnt grows by scr_msg_cnt_add
									// while not_flip_cnt is 0 and is clamped to scr_msg_cnt_max.
									// sys_save[6] equal to 2 shows the text at once.
									if (app.not_flip_cnt == 0) {
										app.scr_msg_put_cnt += app.scr_msg_cnt_add;
									}
									if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2) {
										app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									}
								}

								goto skip_03j;
							}
						}
					}

					
					// This is reached when a token was read this call or an effect blocks input.
					// The text still advances, and with mov_next_flg set the effect is driven
					// here.
					if (app.not_flip_cnt == 0) {
						app.scr_msg_put_cnt += app.scr_msg_cnt_add;
					}
					
					if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2) {
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					
					if (app.mov_next_flg == true && app.efe_draw_flg != 0) {
						if ((app.efe_draw_flg & 0x80) == 0) {
							disp_efe_ctrl(app);
						} else {
							app.efe_draw_flg = 0;
						}
					}
				}

				skip_03j:;
			}
			
			h = 1;
		} else {
			
			int a;
			int op_chrno;
			
			// The interpreter reads one opcode with mode 0, then operands two positions apart. It
			// loops until an opcode sets scr_msg_idx or in_flg.
			bool in_flg = false;
			app.uin_sindo = 0;
			// A finished shop message clears its flag before new script runs.
			if (app.scr_msg_idx == -1 && app.scr_msg_shop_msg_flg != 0) {
				app.scr_msg_shop_msg_flg = 0;
			}
			do {
				a = get_scr_code(app, app.scr_idx++, 0);
				switch (a) {
				// Flag set. Flags 230 to 399 take a nonzero value only when flg_eve_sys_set_chk
				// allows index i - 230. Writing flag 1 turns the event character one step, with 0
				// wrapping to 3. Flags 54, 0x3a and 0x41 set to 1 store the player's facing for
				// world_ride_pos_set when flag 37 matches.
				case 23:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (j == 0 || i < 230 || i >= 400 || flg_eve_sys_set_chk(app, i - 0xE6)) {
						app.scr_flg[i] = (sbyte)j;
						if (i == 54 || i == 0x41) {
							scr_flg_set(app, i, j);
						}
					}
					if (i == 1) {
						app.gchr_muki[app.eve_chr_num]--;
						if (app.gchr_muki[app.eve_chr_num] < 0) {
							app.gchr_muki[app.eve_chr_num] = 3;
						}
					} else if (i == 54 && j == 1 && app.scr_flg[37] == 1) {
						app.scr_flg[39] = app.gchr_muki[app.plyIdx];
						world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
					} else if (i == 0x3a && j == 1 && app.scr_flg[37] == 2) {
						app.scr_flg[40] = app.gchr_muki[app.plyIdx];
						world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
					} else if (i == 0x41 && j == 1 && app.scr_flg[37] == 5) {
						app.scr_flg[31] = app.gchr_muki[app.plyIdx];
						world_ride_pos_set(app, 2, 2, app.gchr_muki[app.plyIdx]);
					} else if (i == 37 && j == 2 && kakoi_hit_chk(app, 2) > 0) {
						app.air_ship_ofy = 0;
						app.air_ship_addy = 4;
					}
					app.scr_idx += 4;
					// chrMakChk lets opcode 0 run the character rebuild check; writes to flag 36
					// do not set it.
					if (i != 36) {
						app.chrMakChk = true;
					}
					break;
				// Variable set. Indices 4080 to 4083 are commands, not stores: 4082 and 4080
				// remember a value, 4083 sends it as an analytics event (1 if none), and 4081 sets
				// the remembered trophy. For 263, a value of 3 draws srnd modulo scr_hensu[459] +
				// 1, 14 gives 30000 + makParDat[0], 2 is kept, and other values become 0.
				case 24:
					i = get_scr_code(app, app.scr_idx, 3);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					
					if (i == 4082) {
						code_analytics_value = j;
						
						i = -1;
					} else if (i == 4083) {
						if (code_analytics_value == 0) {
							code_analytics_value = 1;
						}
						analytics_send_idx(app, j, code_analytics_value);
						code_analytics_value = 0;
						
						i = -1;
					} else if (i == 4080) {
						code_trophy_num = j;
						
						i = -1;
					} else if (i == 4081) {
						scr_trophy_set(app, code_trophy_num, j);
						
						i = -1;
					} else if (i == 263) {
						if (j == 2) {
							
						} else if (j == 3) {
							j = srnd(app) % (app.scr_hensu[459] + 1);
						} else if (j == 14) {
							j = 30000 + app.makParDat[0];
						} else {
							j = 0;
						}
					}
					if (i >= 0) {
						app.scr_hensu[i] = (short)j;
					}
					// Writing 439 runs event checks. A value of 0 stores 9999 in scr_hensu[436],
					// runs eve_msg_go_chk_sub with it, and sets flag 230 + map_msg_eve when that
					// flag is below 7000 and allowed.
					if (i == 439) {
						if (j == 0) {
							k = 9999;
							app.scr_hensu[436] = (short)k;
							eve_msg_go_chk_sub(app, (short)k);
							if (k == 9999) {
								l = 230 + app.map_msg_eve;
								if (l < 7000 && flg_eve_sys_set_chk(app, l - 230)) {
									app.scr_flg[l] = 1;
								}
							}
						} else if (j == 1) {
							eve_msg_go_chk(app);
						} else if (j == 2) {
							eve_msg_go_chk_sub(app, app.scr_hensu[436]);
						}
					} else if (i == 436 && j == 0x270E) {
						app.scr_hensu[436] = chk_event(app, 0, app.scr_hensu[1251]);
					} else if (i == 0x1ca) {
						shop_menu_make(app, app.scr_hensu[462], app.makParDat[0]);
					}
					app.scr_idx += 4;
					app.chrMakChk = true;
					break;
				// Jumps to k when flag i equals j, otherwise skips three operands.
				case 0x19:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					k = get_scr_code(app, app.scr_idx + 4, 2);
					if (app.scr_flg[i] == j) {
						app.scr_idx = k;
					} else {
						app.scr_idx += 6;
					}
					break;
				// Jumps to l when chk_hensu returns nonzero for j, k and i, otherwise skips four
				// operands.
				case 0x1A:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 3);
					k = get_scr_code(app, app.scr_idx + 4, 1);
					l = get_scr_code(app, app.scr_idx + 6, 2);


					if (chk_hensu(app, j, k, i) != 0) {
						app.scr_idx = l;
					} else {
						app.scr_idx += 8;
					}
					break;
				// Copies a flag (27) or a variable (28) into work i through set_scr_work.
				case 27:
				case 28:
					i = get_scr_code(app, app.scr_idx, 2);
					
					if (a == 27) {
						j = get_scr_code(app, app.scr_idx + 2, 1);
						j = app.scr_flg[j];
					} else {
						j = get_scr_code(app, app.scr_idx + 2, 3);
						j = app.scr_hensu[j];
					}
					set_scr_work(app, i, j);
					app.scr_idx += 4;
					break;
				// Opens message i with sub-value j. A pending scr_work32 from opcode 38 replaces j
				// once. Once the message is found, the next call takes the message path.
				case 0x16:
				case 0x25:
					app.joy_wait = 3;
					
					i = get_scr_code(app, app.scr_idx, ((a != 22) ? 1 : 2));
					
					if (app.scr_work32 != 0) {
						j = app.scr_work32;
						app.scr_work32 = 0;
					} else {
						j = get_scr_code(app, app.scr_idx + 2, 1);
					}
					app.scr_msg_idx = chk_scr_msg(app, i, j);
					if (app.scr_msg_idx != -1) {
						scr_msg_clr(app);
					}
					app.scr_idx += 4;
					break;
				// Stores j in work i. Opcode 21 reads j with mode 1 and opcode 32 with mode 2.
				case 0x15:
				case 0x20:
					j = get_scr_code(app, app.scr_idx + 2, ((a != 21) ? 2 : 1));
					i = get_scr_code(app, app.scr_idx, 2);
					set_scr_work(app, i, j);
					app.scr_idx += 4;
					break;
				// Opcodes 9 to 0xe compare i with j (==, !=, <, >, <=, >=). They jump to the third
				// operand when true and skip six positions otherwise.
				case 9:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (i == j) {
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					} else {
						app.scr_idx += 6;
					}
					break;
				case 10:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (i != j) {
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					} else {
						app.scr_idx += 6;
					}
					break;
				case 0xb:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (i < j) {
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					} else {
						app.scr_idx += 6;
					}
					break;
				case 0xc:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (i > j) {
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					} else {
						app.scr_idx += 6;
					}
					break;
				case 0xd:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (i <= j) {
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					} else {
						app.scr_idx += 6;
					}
					break;
				case 0xe:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					if (i >= j) {
						app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
					} else {
						app.scr_idx += 6;
					}
					break;
				// Opcodes 0xf to 0x13 apply +, -, *, / or % to the first operand's value. The same
				// operand read with mode 2 names the work slot for the result. Division or
				// remainder by 0 gives 0.
				case 0xf:
				case 0x10:
				case 0x11:
				case 0x12:
				case 0x13:
					i = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, app.scr_idx, 2);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					switch (a) {
					case 0xf:
						i += j;
						break;
					case 0x10:
						i -= j;
						break;
					case 0x11:
						i *= j;
						break;
					case 0x12:
						if (j == 0) {
							i = 0;
						} else {
							i /= j;
						}
						break;
					case 0x13:
						if (j == 0) {
							i = 0;
						} else {
							i %= j;
						}
						break;
					default:
						break;
					}
					set_scr_work(app, k, i);
					app.scr_idx += 4;
					break;
				case 0xFF:
					app.scr_idx += 2;
					break;
				// Opcode 0 ends the step after the pending character rebuild is checked against
				// scr_hensu[0xfc].
				case 0:
					if (app.chrMakChk && app.scr_hensu[0xfc] != 0) {
						if (scr_action_chk(app, app.scr_hensu[0xfc], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
							char_make_ctrl(app);
						}
						app.chrMakChk = false;
					}
					in_flg = true;
					break;
				// Computed jump: the value k at the second operand's address picks entry k of the
				// table at i. With a table at 100 and k 3, the target is read at 106.
				case 4:
					i = get_scr_code(app, app.scr_idx, 2);
					j = get_scr_code(app, app.scr_idx + 2, 2);
					k = get_scr_code(app, j, 1);
					i += k * 2;
					app.scr_idx = get_scr_code(app, i, 2);
					break;
				case 1:
					app.scr_idx = get_scr_code(app, app.scr_idx, 2);
					break;
				// Table call works like opcode 4 but pushes the address after its operands. The
				// return stack holds 7 entries, and a call when it is full does not jump.
				case 0x23:
					if (app.ret_cnt < 7) {
						i = get_scr_code(app, app.scr_idx, 2);
						j = get_scr_code(app, app.scr_idx + 2, 2);
						k = get_scr_code(app, j, 1);
						i += k * 2;
						app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
						app.scr_idx = get_scr_code(app, i, 2);
					}
					break;
				// Direct call: opcode 29 reads the target with mode 2 and opcode 30 with mode 1.
				// It returns to scr_idx + 2.
				case 0x1D:
				case 0x1E:
					if (app.ret_cnt < 7) {
						app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
						app.scr_idx = get_scr_code(app, app.scr_idx, ((a != 29) ? 1 : 2));
					}
					break;
				// Return pops the stack. With an empty stack, execution goes straight on.
				case 0x1F:
					if (app.ret_cnt > 0) {
						app.scr_idx = app.ret_idx[--app.ret_cnt];
					}
					break;
				case 2:
					app.joy_wait = 3;
					app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					scr_msg_clr(app);
					break;
				// Stores c in work e, with 0 stored as 1. A negative e skips the store.
				case 3:
					c = get_scr_code(app, app.scr_idx, 1);
					if (c != 0) {
						
					} else {
						c = 1;
					}
					e = get_scr_code(app, app.scr_idx + 2, 2);
					if (e >= 0) {
						set_scr_work(app, e, c);
					}
					app.scr_idx += 4;
					break;
				// Opcodes 6 to 8 check p against the make tables at a - 6. On a match, the
				// position after it is read. Opcode 6 rebuilds characters. Opcode 7 loads
				// scr_hensu[0xfe], and for 4 or 22 with the player's gchr_flg 0 rebuilds and
				// pauses. Opcode 8 opens the message found there.
				case 0x6:
				case 0x7:
				case 0x8:
					int p = get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					op_chrno = tbl_make_base[a - 6];
					
					c = scr_action_chk(app, p, op_chrno, tbl_make_makFlg[a - 6]);
					if (c >= 0) {
						c++;
						switch (a) {
						case 0x6:
							char_make_ctrl(app);
							break;
						case 0x7:
							app.scr_hensu[0xfe] = (short)get_byte_code(app, c);
							if (app.gchr_flg[app.plyIdx] == 0) {
								if (app.scr_hensu[0xfe] == 0x4 || app.scr_hensu[0xfe] == 22) {
									char_make_ctrl(app);
									in_flg = true;
								}
							}
							break;
						case 0x8:
							app.scr_msg_idx = get_scr_code(app, c, 2);
							break;
						default:
							break;
						}
					}
					break;
				// Warp, chosen by the makParDat count. One value sets scr_hensu[257] to 3 for
				// 0xc0-0xc4 and otherwise names the map. More than three give position, facing and
				// map. Exactly three warp at once. None builds the map from (scr_hensu[460] << 2)
				// + scr_hensu[461], so 2 and 1 give 9. With 0 hp, nothing after the reset runs.
				case 0x21:
					worp_chr_clr(app);
					GSYS.route_ctrl_init(1);
					
					zoom_tx = zoom_ty = -1;
					
					if (app.gchr_hp[app.plyIdx] == 0) {
						break;
					}
					
					efe_wait_set(app, 1);
					i = get_scr_code(app, app.scr_idx, 1);
					app.worpPosX = -1;
					if (i == 0x63) {
						app.worpFlg = 3;
					} else {
						app.worpFlg = 4;
					}
					if (app.makParCnt == 1) {
						switch (app.makParDat[0]) {
						case 0xc0:
						case 0xc1:
						case 0xc2:
						case 0xc3:
						case 0xc4:
							app.scr_hensu[257] = 3;
							break;
						default:
							app.worpMap = app.makParDat[0];
							app.scr_hensu[257] = 6;
							break;
						}
					} else if (app.makParCnt > 3) {
						app.worpPosX = app.makParDat[0];
						app.worpPosY = app.makParDat[1];
						app.worpMuki = (sbyte)app.makParDat[2];
						app.worpMap = app.makParDat[3];
						app.scr_hensu[257] = 6;
					} else if (app.makParCnt == 3) {
						chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
						if (app.scr_tobi_flg != 0) {
							app.scr_tobi_flg = 2;
						}
					} else if (app.makParCnt == 0) {
						app.worpMap = (app.scr_hensu[460] << 2) + app.scr_hensu[461];
						app.scr_hensu[257] = 6;
					}
					app.scr_idx += 2;
					break;
				// While chr_mov_ctrl returns false, scr_idx goes back to the opcode and the loop
				// pauses, so the move runs again next call.
				case 34:
					i = get_scr_code(app, app.scr_idx, 2);
					if (chr_mov_ctrl(app, i)) {
						app.scr_idx += 2;
					} else {
						app.scr_idx--;
						in_flg = true;
					}
					break;
				// Unless i is 0xFFFF, flag 1 receives item_chk's result, with item_chk_cnt taken
				// from the third operand.
				case 0x24:
					i = get_scr_code(app, app.scr_idx, 1);
					j = get_scr_code(app, app.scr_idx + 2, 1);
					app.item_chk_cnt = get_scr_code(app, app.scr_idx + 4, 1);
					if (i != 0xFFFF) {
						app.scr_flg[1] = (sbyte)item_chk(app, i, j);
					}
					app.scr_idx += 6;
					break;
				// An operand value of 6666 stores 20000 + high byte * 1000 + low byte of
				// scr_hensu[449], so 0x0305 gives 23005.
				case 38:
					i = get_scr_code(app, app.scr_idx, 1);
					if (i == 6666) {
						i = get_scr_code(app, app.scr_idx, 2);
						j = 20000 + ((app.scr_hensu[449] >> 8) & 0xFF) * 1000 + (app.scr_hensu[449] & 0xFF);
						set_scr_work(app, i, j);
						app.scr_idx += 2;
						break;
					}
					i = get_scr_code(app, app.scr_idx, 2);
					j = app.scr_hensu[261];
					if (j == 200) {
						j = 0;
					}
					sbyte flgok = 1;
					// With four or more values, flag makParDat[2] must be 0 when makParDat[3] is
					// 0, or else 1, 2 or 4. Otherwise 8888 is stored.
					if (app.makParCnt >= 4) {
						if (app.makParDat[3] == 0) {
							if (app.scr_flg[app.makParDat[2]] != 0) {
								flgok = 0;
							}
						} else if (app.scr_flg[app.makParDat[2]] != 1 && 
									app.scr_flg[app.makParDat[2]] != 2 && 
									app.scr_flg[app.makParDat[2]] != 4) {
							flgok = 0;
						}
					}
					if (flgok != 0) {
						// Three or more values give 30000 + d0 * 10000 + d1 * 100 + d2 % 100, so
						// 1, 2, 345 gives 40245. Fewer values take d1, or scr_hensu[261] with 200
						// read as 0, modulo 1000, plus d0 * 1000.
						if (app.makParCnt >= 3) {
							j = app.makParDat[2] % 100;
							j += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
						} else {
							if (app.makParCnt >= 2) {
								j = app.makParDat[1];
							}
							j %= 1000;
							if (app.makParCnt >= 1) {
								j += app.makParDat[0] * 1000;
							}
						}
					} else {
						j = 8888;
					}
					// A result above 65535 is kept in scr_work32 instead. The next message opcode
					// 22 or 37 uses it as its sub-value.
					app.scr_work32 = 0;
					if (j > 65535) {
						app.scr_work32 = j;
					} else {
						set_scr_work(app, i, j);
					}
					app.scr_idx += 2;
					break;
				// Each tbox_data row has 14 entries: [3] is the id, [4] the amount, [5] a
				// multiplier, and [5] to [13] weapon bytes. Flag 3 equal to 99 on entry makes ko
				// 1: amounts are only checked, nothing is added, and no work value is stored.
				case 39:
					i = get_scr_code(app, app.scr_idx, 2);
					
					int ko = 0;
					int num = 0;
					
					int itemtype = 0;
					int wep_type = 0;
					j = -1;

					k = app.makParDat[0] * 14;
					
					short item_idx = tbox_data[k + 3];

					int lex = item_idx;
					j = item_idx;

					l = tbox_data[k + 4];
					
					app.scr_tbox_msg_flg = 1;
					if (app.scr_flg[3] == 99) {
						ko = 1;
					}
					
					// The special ids are 0xBB8, 0xFA0 (coins in scr_hensu 416, capped at 99999),
					// 4001, and any id past item_dat_tbl (gold in scr_hensu 469, capped at
					// 99999999).
					if (lex == 0xBB8) {
						wep_type = 1;
					} else if (lex == 0xFA0) {
						itemtype = 1;
					} else if (lex == 4001) {
						itemtype = 2;
					} else if (item_dat_tbl.Length <= lex) {
						num = 1;
					}
					
					if (wep_type != 0) {
						if (ko == 0) {
							
						} else {
							
							app.scr_flg[2] = 1;
						}
						
						app.item_col_idx2 = -1;
						app.item_col_idx = 10;
						app.code_put_work_str[0] = "";
						app.code_put_work[0] = l;
						k = 10;
						j = 0xFFFF;
					} else if (itemtype == 1) {
						// The amount is multiplied by a nonzero multiplier, so 5 and 3 add 15.
						// Flag 2 becomes 1 on success, 2 when a check run would pass the cap, and
						// 3 for amount 0.
						m = sint_get(app, app.scr_hensu, 0x1A0);
						if (tbox_data[k + 5] != 0) {
							l *= tbox_data[k + 5];
						}
						m += l;
						if (ko == 0) {
							if (m > 99999) {
								m = 99999;
							}
							sint_set(app, app.scr_hensu, 416, m);
							
							app.scr_flg[2] = 1;
						} else {
							app.scr_flg[2] = 1;
							if (m > 99999) {
								
								app.scr_flg[2] = 2;
							}
						}
						
						app.item_col_idx2 = -1;
						app.item_col_idx = 14;
						if (l == 0) {
							app.scr_flg[2] = 3;
							app.code_put_work_str[0] = "";
						} else {
							app.code_put_work_str[0] = string.Format("ジジョコイン {0} 枚", l);
						}
						app.code_put_work[0] = 1;
						k = 6;
						j = 0xFFFF;
					} else if (num != 0) {
						m = sint_get(app, app.scr_hensu, 0x1D5);
						if (tbox_data[k + 5] != 0) {
							l *= tbox_data[k + 5];
						}
						m += l;
						if (ko == 0) {
							if (m > 99999999) {
								m = 99999999;
							}
							sint_set(app, app.scr_hensu, 469, m);
							
							app.scr_flg[2] = 1;
						} else {
							app.scr_flg[2] = 1;
							if (m > 99999999) {
								
								app.scr_flg[2] = 2;
							}
						}
						
						app.item_col_idx2 = -1;
						app.item_col_idx = 14;
						if (l == 0) {
							app.scr_flg[2] = 3;
							app.code_put_work_str[0] = "";
						} else {
							app.code_put_work_str[0] = string.Format("{0} GOLD", l);
						}
						app.code_put_work[0] = 1;
						k = 5;
						j = 0xFFFF;
					} else if (itemtype == 2) {
						app.scr_flg[2] = 2;
						app.scr_hensu[478] = (short)l;
						
						app.scr_tbox_msg_flg = 0;
						ko = 2;
						if (tbox_data[k + 5] != 0) {
							set_scr_work(app, i, tbox_data[k + 5] - 1);
						} else {
							set_scr_work(app, i, 0);
						}
						app.item_col_idx2 = -1;
						app.item_col_idx = 10;
						app.code_put_work_str[0] = "";
						app.code_put_work[0] = l;
						k = 11;
					} else if (item_dat_tbl[lex][0] == 1) {
						n = 0;
						num = 0;
						for (c = 0; c < app.tbox_wep_param.Length; c++) {
							app.tbox_wep_param[c] = 0;
						}
						for (c = 0; c < 9; c++) {
							app.tbox_wep_param[1 + c] = (short)(tbox_data[k + 5 + c] & 0xFF);
							if (app.tbox_wep_param[1 + c] != 0) {
								app.tbox_wep_param[0] = 1;
								num++;
							}
						}
						if (num > 4) {
							n = num / 2;
						}
						
						app.item_col_idx2 = item_icon_ptn_get(app, lex);
						app.item_col_idx = col_idx_tbl[n];
						
						item_chk(app, j, 2);
						app.code_put_work_str[0] = get_wep_name_code(app, j, app.tbox_wep_param[1], n, 1);
						app.code_put_work[0] = l;
						k = 1;
					} else {
						app.item_col_idx2 = item_icon_ptn_get(app, lex);
						app.item_col_idx = 10 + get_item_group(app, lex);
						
						app.item_chk_cnt = l;
						
						item_chk(app, j, 3);
						app.code_put_work_str[0] = item_nam_tbl[j];
						app.code_put_work[0] = l;
						k = get_item_group(app, lex);
					}
					// Flag 3 takes category k. On a real open, the find sound plays unless the
					// amount was 0 or k is 11. The box is marked opened when eve_chr_num - tboxIdx
					// is below 32 and below the map's item count.
					app.scr_hensu[479] = (short)app.code_put_work[0];
					app.scr_flg[3] = (sbyte)k;
					if (ko == 0 || ko == 2) {
						if (app.scr_flg[2] != 3 && k != 11) {
							snd_req_sub(app, 12, 3);
						} else {
							snd_req_sub(app, 24, 1);
						}
						
						int ev;
						int cur = app.eve_chr_num;
						ev = (cur - app.tboxIdx);
						m = get_map_item_cnt(app, app.scr_hensu[460], app.scr_hensu[461]);
						
						if (ev < 32 && m > 0 && (cur - app.tboxIdx) < m) {
							tbox_open(app, app.scr_hensu[460], ev);
							
							Update_Counter(app, 1267, 1);
							tbx_open_set(app, cur);
							mini_map_point_set(app, app.gchr_x[cur], app.gchr_y[cur], app.gchr_atr_size_x[cur], app.gchr_atr_size_y[cur], -1);
						}
					}
					if (ko == 0) {
						j = lex;
						set_scr_work(app, i, j);
					}
					app.scr_idx += 2;
					break;
				// Work i gets the entry at table j indexed by the value at k, two positions per
				// entry.
				case 0x28:
					i = get_scr_code(app, app.scr_idx, 2);
					j = get_scr_code(app, app.scr_idx + 2, 2);
					k = get_scr_code(app, app.scr_idx + 4, 2);
					l = get_scr_code(app, k, 1);
					j += l * 2;
					m = get_scr_code(app, j, 2);
					set_scr_work(app, i, m);
					app.scr_idx += 6;
					break;
				// Copies makParDat[i] into work j only when more than i values were given.
				case 41:
					i = get_scr_code(app, app.scr_idx, 1);
					if (app.makParCnt > i) {
						j = get_scr_code(app, app.scr_idx + 2, 2);
						set_scr_work(app, j, app.makParDat[i]);
					}
					app.scr_idx += 4;
					break;
				// The first call starts the effect with efe_set and pauses on the opcode. Later
				// calls drive disp_efe_ctrl until it returns true, then skip the operands.
				case 42:
					i = get_scr_code(app, app.scr_idx, 1);
					if (app.efe_draw_flg == 0) {
						j = get_scr_code(app, app.scr_idx + 2, 1);
						k = get_scr_code(app, app.scr_idx + 4, 1);
						l = get_scr_code(app, app.scr_idx + 6, 1);
						m = get_scr_code(app, app.scr_idx + 8, 1);
						efe_set(app, i, j, k, l, m);
						app.scr_idx--;
						in_flg = true;
					} else if (disp_efe_ctrl(app)) {
						app.scr_idx += 10;
						app.efe_draw_flg = 0;
					} else {
						app.scr_idx--;
						in_flg = true;
					}
					break;
				// 5555 plays the low byte of makParDat[0]. Ids of 62 and up are ignored.
				case 0x2d:
					i = get_scr_code(app, app.scr_idx, 1);
					if (i == 5555) {
						i = app.makParDat[0] & 0xFF;
					}
					if (i < 62) {
						snd_req_sub(app, i, 1);
					}
					app.scr_idx += 2;
					break;
				// 0x270D remembers the current track, 0x270C plays the remembered one, 0x270F
				// stops, 0x270E plays the map's music, and any other value plays that track.
				case 43:
					i = get_scr_code(app, app.scr_idx, 1);
					if (i == 0x270C) {
						bgm_req(app, scr_snd_memo);
					} else if (i == 0x270D) {
						scr_snd_memo = Slb.SndDrv.last_snd_no;
					} else if (i == 0x270F) {
						snd_stop(app, 0);
					} else if (i == 0x270E) {
						map_bgm_req_set(app);
					} else {
						bgm_req(app, i);
					}
					app.scr_idx += 2;
					break;
				case 44:
					app.scr_idx += 2;
					break;
				// The table builder is picked by c and runs only when e is not negative.
				case 46:
					c = get_scr_code(app, app.scr_idx, 1);
					e = get_scr_code(app, app.scr_idx + 2, 2);
					if (e >= 0) {
						switch (c) {
						case 0:
							make_eve_field_map_tbl(app, e);
							break;
						case 1:
							makeItemNumTbxTbl(app);
							break;
						default:
							break;
						}
					}
					app.scr_idx += 4;
					break;
				default:
					break;
				}
			} while (app.scr_msg_idx == -1 && in_flg == false);
			
			
			// Flag 35 is cleared each time the interpreter stops.
			app.scr_flg[35] = 0;
		}
		
		
		return h;
	}
}
