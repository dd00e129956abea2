/*
 * Draws the battle result screen and, on the same call, moves its result animations forward one
 * step, writing level and rank gains into app.scr_hensu and the per-character flags as each
 * animation finishes. It draws the background frames and the totals header first. Then it runs
 * four passes over the battle members: portraits and stats, HP panels for the first leader_num_get
 * entries, fixed banners for events already finished, and animated banners that apply one pending
 * gain every three calls. An item-drop overlay comes last and grows in height over eight calls.
 * Counters such as lvup_ani, lvup_cnt and btlaniTime persist between calls, so repeated calls are
 * what play the sequence.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Has no return value. Besides drawing, it changes shared state: sys_window_flg, btl_chr_flg,
	/// the lvup_ani and lvup_cnt tables, scr_hensu level and rank slots, btlaniTime and
	/// draw_counter.
	/// </summary>
	private void btl_draw_result(GameLib app)
	{
		int num;
		int num2;
		int num3;
		int num4;
		int num5;
		int num6;
		int num7;
		int num8;
		int num9;
		int num10;
		int num11;
		int num12;
		// num13 drives three things: the vertical shift (3 - num13) * 87 applied to every slot,
		// how many entries get an HP panel, and which entries count as right-hand (i >= num13) for
		// banner offsets. The item loops later set it to 1, after its last use.
		int num13 = this.leader_num_get(app);
		string text;
		bool flag;
		// Holds the three slot values read from scr_hensu[1025..1027 + num14 * 4]. It starts
		// zeroed and is declared once, so it is shared by every character in both loops that fill
		// it.
		int[] array = new int[4];
		// -33 is ~32, so the else branch clears only bit 32. Phase 15 clears that bit, and any
		// other phase sets bit 262144.
		if (app.gamPha != 15)
		{
			shared_data.sys_window_flg |= 262144;
		}
		else
		{
			shared_data.sys_window_flg &= -33;
		}
		// The input request covers the whole screen, shifted by the negated screen offsets so it
		// still lines up when the view is offset.
		this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		// Fixed background frames: the full panel, the header strip, two wide bands and four
		// header cells. These are drawn before anything else so later text lands on top.
		this.window_draw(app, 10, 0, 940, 640, 8192, 1, 100);
		this.window_draw(app, 14, 4, 920, 90, 2048, 1, 100);
		this.window_draw(app, 16, 68, 682, 114, 1024, 1, 100);
		this.window_draw(app, 16, 207, 682, 114, 1024, 1, 100);
		this.window_draw(app, 206, 68, 164, 114, 1049088, 1, 100);
		this.window_draw(app, 410, 68, 124, 114, 2097664, 1, 100);
		this.window_draw(app, 574, 68, 164, 114, 4194816, 1, 100);
		this.window_draw(app, 772, 68, 126, 114, 8390656, 1, 100);
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			// Slot layout comes from btl_chr_area: area / 3 picks the column (460 px apart) and
			// area % 3 picks the row (174 px apart). For example, area 4 with num13 = 2 gives x =
			// 14 + 460 = 474 and y = 96 + 174 + 87 = 357.
			num11 = 14 + app.btl_chr_area[i] / 3 * 460;
			num12 = 96 + app.btl_chr_area[i] % 3 * 174 + (3 - num13) * 87;
			this.window_draw(app, num11, num12, 460, 160, 2048, 0, 100);
			this.window_draw(app, num11 + 4, num12 + 14, 180, 130, 8, 0, 100);
			// The character code stored at scr_hensu[1211 + area] picks the frame set. Codes 0–4
			// except 3 get the LV/NEXT layout, code 3 gets the three-icon layout, and codes 5 and
			// up get the shorter LV/NEXT/戦闘 layout. The text drawn in the second pass uses the
			// same three cases.
			if (app.scr_hensu[(int)((short)(1211 + app.btl_chr_area[i]))] < 5)
			{
				this.window_draw(app, num11 + 130, num12 + 14, 138, 114, 524288, 0, 100);
				if (app.scr_hensu[(int)((short)(1211 + app.btl_chr_area[i]))] != 3)
				{
					this.window_draw(app, num11 + 202, num12 + 68, 84, 114, 524288, 0, 100);
					this.window_draw(app, num11 + 228, num12 + 98, 84, 114, 524288, 0, 100);
					this.window_draw(app, num11 + 290, num12 + 68, 158, 114, 524288, 0, 100);
					this.window_draw(app, num11 + 315, num12 + 98, 110, 114, 524288, 0, 100);
				}
				else
				{
					this.window_draw(app, num11 + 236, num12 + 68, 182, 114, 524288, 0, 100);
					this.window_draw(app, num11 + 228, num12 + 87, 84, 114, 524288, 0, 100);
					this.window_draw(app, num11 + 334, num12 + 87, 84, 114, 524288, 0, 100);
					this.window_draw(app, num11 + 228, num12 + 105, 84, 114, 524288, 0, 100);
				}
			}
			else
			{
				this.window_draw(app, num11 + 236, num12 + 14, 182, 114, 524288, 0, 100);
				this.window_draw(app, num11 + 294, num12 + 68, 84, 114, 524288, 0, 100);
				this.window_draw(app, num11 + 250, num12 + 98, 158, 114, 524288, 0, 100);
			}
			// Two lines one pixel apart make a 2-pixel rule, 206 px wide, under the level row of
			// each slot.
			this.drawLinePoly(num11 + 224, num12 + 111, num11 + 224 + 206, num12 + 111, 0, 13812368, 0);
			this.drawLinePoly(num11 + 224, num12 + 111 + 1, num11 + 224 + 206, num12 + 111 + 1, 0, 13812368, 0);
		}
		// Header origin. The EXP, SP and GOLD figures are right-aligned at label x plus a fixed
		// width, on the row at y + 102.
		num11 = 14;
		num12 = 4;
		this.draw_ptn_center2(app, 252, num11 + 94, num12 + 97);
		this.draw_ptn_center2(app, 253, num11 + 94, num12 + 97 + 24);
		this.draw_ptn(app, 353, num11 + 223, num12 + 110);
		this.draw_ptn(app, 353, num11 + 387, num12 + 110);
		this.draw_ptn(app, 353, num11 + 591, num12 + 110);
		this.draw_ptn(app, 353, num11 + 752, num12 + 110);
		this.set_font_type2(14);
		this.__setColor(app, 16777215);
		// Shows the single-action damage record at a fixed screen position, outside the header
		// origin.
		this.drawString_sub(app, "１行動最大与ダメージ：" + app.btl_high_total_dam2, 622, 610, 8);
		this.drawString_sub(app, "EXP", num11 + 186 + 6, num12 + 99 + 3, 8);
		this.drawString_sub(app, "SP", num11 + 390 + 6, num12 + 99 + 3, 8);
		this.drawString_sub(app, "GOLD", num11 + 554 + 6, num12 + 99 + 3, 8);
		this.drawString_sub(app, "最大HIT数", num11 + 752 + 14, num12 + 99 + 3, 8);
		this.drawString_sub(app, "HIT", num11 + 752 + 84, num12 + 110 + 3, 8);
		this.draw_kazu_str_sub(app, app.btl_get_exp, 1, num11 + 186 + 148, num12 + 99 + 3, 0, 8, 10);
		this.draw_kazu_str_sub(app, app.btl_get_skill_point, 1, num11 + 390 + 108, num12 + 99 + 3, 0, 8, 10);
		this.draw_kazu_str_sub(app, app.btl_get_gold, 1, num11 + 554 + 148, num12 + 99 + 3, 0, 8, 10);
		this.draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, num11 + 752 + 84, num12 + 110 + 3, 0, 8, 10);
		// The bonus figures use the same x positions as the totals, 24 px lower, in the colour set
		// here.
		this.__setColor(app, 16773120);
		this.draw_kazu_str_sub(app, app.btl_get_exp_bonus, 1, num11 + 186 + 148, num12 + 99 + 3 + 24, 0, 8, 10);
		this.draw_kazu_str_sub(app, app.btl_get_skill_point_bonus, 1, num11 + 390 + 108, num12 + 99 + 3 + 24, 0, 8, 10);
		this.draw_kazu_str_sub(app, app.btl_get_gold_bonus, 1, num11 + 554 + 148, num12 + 99 + 3 + 24, 0, 8, 10);
		// The clip is pushed here and popped at the end of the character passes, so the banners
		// that slide in from off-screen are trimmed to the panel. Any early exit between the two
		// calls would leave the clip stack unbalanced.
		this.setClipPush();
		this.setClip(14, 96 - screen_ofy, 905, 640 + screen_ofy * 2);
		flag = false;
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			// Characters with bit 524288 set in btl_chr_flg are skipped entirely in this pass. The
			// later passes do not check this bit.
			if ((app.btl_chr_flg[i] & 524288) == 0)
			{
				int num14 = (int)app.scr_hensu[(int)((short)(1211 + app.btl_chr_area[i]))];
				num11 = 14 + app.btl_chr_area[i] / 3 * 460;
				num12 = 96 + app.btl_chr_area[i] % 3 * 174 + (3 - num13) * 87;
				int num15 = 0;
				// Codes 5 and up map to entry num14 - 5 of the table at scr_hensu[409]. Only when
				// that entry is below 17 is the pattern 852 + (num14 - 5) * 11 drawn centred on (x
				// + 92, y + 77). Otherwise, and for every code below 5, menu_bup_draw_sub draws
				// the portrait.
				if (num14 >= 5 && app.scr_hensu[(int)((short)(409 + (num14 - 5)))] < 17)
				{
					int num16 = 852 + (num14 - 5) * 11;
					if (this.btl_chr_hp_get(app, i) <= 0)
					{
						// The offset works out to width * 90 / 10 / 2; a pattern 20 px wide gives
						// 20 * 90 / 10 / 2 = 90. A downed character (HP <= 0) passes 56 where a
						// living one passes 100.
						this.draw_ptn_sub2(app, num16, num11 + 4 + 88 + num15 - this.get_ptn_width(app, num16) * 90 / 10 / 2, num12 + 14 + 63 - this.get_ptn_height(app, num16) * 90 / 10 / 2, -1, -1, 0, 100, 56, 0, 0, 0, 0, 0, 0);
					}
					else
					{
						this.draw_ptn_sub2(app, num16, num11 + 4 + 88 + num15 - this.get_ptn_width(app, num16) * 90 / 10 / 2, num12 + 14 + 63 - this.get_ptn_height(app, num16) * 90 / 10 / 2, -1, -1, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					}
				}
				else if (this.btl_chr_hp_get(app, i) <= 0)
				{
					// Portraits of downed characters use the argument pair 2, 1 where living ones
					// use 3, 0.
					this.menu_bup_draw_sub(app, num11 + 4 + 2 + num15, num12 + 14 + 2, num14, 2, 2, 1, 0, -2, 0, 0, 0, 0);
				}
				else
				{
					this.menu_bup_draw_sub(app, num11 + 4 + 2 + num15, num12 + 14 + 2, num14, 2, 3, 0, 0, -2, 0, 0, 0, 0);
				}
				this.__setColor(app, 16777215);
				// Downed characters have their stat text drawn in a second colour. The same test
				// chooses the colour for the name further down.
				if (this.btl_chr_hp_get(app, i) <= 0)
				{
					this.__setColor(app, 9737364);
				}
				this.set_font_type2(14);
				if (num14 != 3)
				{
					if (num14 < 5)
					{
						this.drawString_sub(app, "LV", num11 + 199 + 10, num12 + 68 + 3, 8);
						this.drawString_sub(app, "NEXT", num11 + 283 + 14, num12 + 68 + 3, 8);
						this.drawString_sub(app, "NEXT", num11 + 315 + 7, num12 + 98 + 3, 8);
						// The level is stored one below what is shown: a stored 9 draws as 10.
						this.draw_kazu_str_sub(app, (int)((short)(app.scr_hensu[(int)((short)(899 + num14))] + 1)), 1, num11 + 224 + 10 + 21, num12 + 68 + 3, 0, 8, 10);
						// Each character has a two-slot value starting at 907 + num14 * 2, read as
						// a single number by sint_get.
						this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 907 + num14 * 2), 1, num11 + 290 + 14 + 128, num12 + 68 + 3, 0, 8, 10);
						// A value of -1 means the character has no slot-0 entry, and the rank row
						// is then left blank. Otherwise the rank sits at 1057 + num14 + num17 * 8;
						// for example, num14 = 2 and num17 = 1 give index 1067.
						int num17 = (int)app.scr_hensu[1025 + num14 * 4];
						if (num17 != -1)
						{
							// With result_phase bit 1 clear the stored rank is shown. With it set,
							// the pending count lvup_cnt[0][i] is added, so the display already
							// includes gains that the rank-up animation below has not yet written.
							if ((app.result_phase & 1) == 0)
							{
								this.draw_kazu_str_sub(app, (int)((short)(app.scr_hensu[1057 + num14 + num17 * 8] + 1)), 1, num11 + 248 + 29, num12 + 98 + 3, 0, 8, 10);
								// The "next" figure is the table threshold for the current rank
								// minus the value at 587 + num14 + num17 * 8. Once the shown rank
								// reaches 99, a dash string replaces it.
								if (app.scr_hensu[1057 + num14 + num17 * 8] + 1 < 99)
								{
									this.draw_kazu_str_sub(app, (int)ply_next_skill_lv[(int)app.scr_hensu[1057 + num14 + num17 * 8]] - (int)app.scr_hensu[587 + num14 + num17 * 8], 1, num11 + 302 + 102, num12 + 98 + 3, 0, 8, 10);
								}
								else
								{
									this.minus_draw_str(app, num11 + 302 + 102, num12 + 98 + 3, 3, 0, 8, 10);
								}
							}
							else
							{
								// Same as the branch above, but rank and table index are both
								// advanced by the pending count.
								this.draw_kazu_str_sub(app, (int)((short)(app.scr_hensu[1057 + num14 + num17 * 8] + app.lvup_cnt[0][i] + 1)), 1, num11 + 248 + 29, num12 + 98 + 3, 0, 8, 10);
								if ((int)app.scr_hensu[1057 + num14 + num17 * 8] + (int)app.lvup_cnt[0][i] + 1 < 99)
								{
									this.draw_kazu_str_sub(app, (int)(ply_next_skill_lv[(int)app.scr_hensu[1057 + num14 + num17 * 8] + (int)app.lvup_cnt[0][i]] - app.scr_hensu[587 + num14 + num17 * 8]), 1, num11 + 302 + 102, num12 + 98 + 3, 0, 8, 10);
								}
								else
								{
									this.minus_draw_str(app, num11 + 302 + 102, num12 + 98 + 3, 3, 0, 8, 10);
								}
							}
							// The icon pattern follows the slot value: 75 + num17.
							this.draw_ptn_sub(app, 75 + num17, num11 + 228 + 2, num12 + 98 - 1, 26, 26, 0);
						}
					}
					else
					{
						// The level and next values for codes 5 and up are indexed by the table
						// entry id: 3789 + id for the stored level (shown +1) and 3827 + id for
						// the next figure. This branch has no rank row.
						this.drawString_sub(app, "LV", num11 + 288 + 10, num12 + 68 + 3, 8);
						this.drawString_sub(app, "NEXT", num11 + 228 + 55, num12 + 98 + 3, 8);
						this.draw_kazu_str_sub(app, (int)((short)(app.scr_hensu[(int)((short)(3789 + app.scr_hensu[(int)((short)(409 + (num14 - 5)))]))] + 1)), 1, num11 + 294 + 10 + 60, num12 + 68 + 3, 0, 8, 10);
						if (app.scr_hensu[(int)((short)(3789 + app.scr_hensu[(int)((short)(409 + (num14 - 5)))]))] + 1 < 99)
						{
							this.draw_kazu_str_sub(app, (int)app.scr_hensu[(int)((short)(3827 + app.scr_hensu[(int)((short)(409 + (num14 - 5)))]))], 1, num11 + 250 + 14 + 75, num12 + 98 + 3, 0, 8, 10);
						}
						else
						{
							this.minus_draw_str(app, num11 + 250 + 14 + 75, num12 + 98 + 3, 2, 0, 8, 10);
						}
						this.drawString_sub(app, "戦闘", num11 + 250 + 14 + 95, num12 + 98 + 3, 8);
					}
				}
				else
				{
					// Code 3 shows a message picked by maou_lv_dankai_get, plus icons 75, 76 and
					// 77, each with a dash string in place of a number.
					this.drawString_sub(app, "本気度\u3000" + maou_lv_msg[this.maou_lv_dankai_get(app)], num11 + 236 + 91, num12 + 68 + 3, 9);
					int num17 = 0;
					this.draw_ptn_sub(app, 75 + num17, num11 + 220 + 10, num12 + 87 - 1, 26, 26, 0);
					this.minus_draw_str(app, num11 + 228 + 66, num12 + 87 + 3, 2, 0, 8, 10);
					num17 = 1;
					this.draw_ptn_sub(app, 75 + num17, num11 + 220 + 10 + 106, num12 + 87 - 1, 26, 26, 0);
					this.minus_draw_str(app, num11 + 228 + 66 + 106, num12 + 87 + 3, 2, 0, 8, 10);
					num17 = 2;
					this.draw_ptn_sub(app, 75 + num17, num11 + 220 + 10, num12 + 87 + 18 - 1, 26, 26, 0);
					this.minus_draw_str(app, num11 + 228 + 66, num12 + 87 + 18 + 3, 2, 0, 8, 10);
				}
				int color;
				if (this.btl_chr_hp_get(app, i) <= 0)
				{
					color = 9737364;
				}
				else
				{
					color = 16777215;
				}
				this.__setColor(app, color);
				if (num14 >= 5)
				{
					// For codes 5 and up the name comes from otomon_name by table entry id and is
					// passed through get_pname_chg. Other codes use get_chr_name.
					this.drawString_sub(app, this.get_pname_chg(app, otomon_name[(int)app.scr_hensu[(int)((short)(409 + (num14 - 5)))]]), num11 + 236 + 91, num12 + 14 + 2, 9);
				}
				else
				{
					this.drawString_sub(app, this.get_chr_name(app, num14), num11 + 222 + 14 + 55, num12 + 14 + 2, 9);
				}
			}
		}
		// HP panels are drawn only for the first num13 entries, placed at the slot origin + (338,
		// 128).
		for (int i = 0; i < num13; i++)
		{
			int num14 = (int)app.scr_hensu[(int)((short)(1211 + app.btl_chr_area[i]))];
			num11 = 14 + app.btl_chr_area[i] / 3 * 460 + 338;
			num12 = 96 + app.btl_chr_area[i] % 3 * 174 + 128 + (3 - num13) * 87;
			this.window_draw(app, num11, num12, 214, 48, 2048, 0, 100);
			this.draw_ptn(app, 178, num11 + 8, num12 + 7);
			this.stat_gage_draw(app, (int)app.btl_chr_hp[i], (int)app.btl_chr_hp_max[i], num11 + 14 + 8, num12 + 18 + 5, 1);
			int color = 16776960;
			if (app.btl_chr_hp[i] <= 0)
			{
				color = 9737364;
			}
			this.__setColor(app, color);
			this.drawString_sub(app, "HP", num11 + 14 + 8, num12 + 3 + 5, 8, 10);
			if (app.btl_chr_hp[i] <= 0)
			{
				color = 9737364;
			}
			else if ((int)app.btl_chr_hp_max[i] / 5 > app.btl_chr_hp[i])
			{
				color = 16711680;
			}
			else
			{
				color = 16777215;
			}
			this.__setColor(app, color);
			this.draw_kazu_str_sub(app, (int)app.btl_chr_hp[i], 1, num11 + 94 + 4, num12 + 3 + 5, 0, 8, 10);
			this.drawString_sub(app, "/", num11 + 104 + 4, num12 + 3 + 5, 8);
			this.draw_kazu_str_sub(app, (int)app.btl_chr_hp_max[i], 1, num11 + 164 + 4, num12 + 3 + 5, 0, 8, 10);
		}
		// Draws the fixed banners for events already completed in earlier calls. num18 drops by 52
		// for each banner shown, stacking skill, level-up and rank banners upward. The base y is
		// 11 px above the slot.
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			int num14 = (int)app.scr_hensu[(int)((short)(1211 + app.btl_chr_area[i]))];
			num11 = 14 + app.btl_chr_area[i] / 3 * 460;
			num12 = 96 + app.btl_chr_area[i] % 3 * 174 + (3 - num13) * 87 - 11;
			int num18 = 0;
			// Flag 134217728 is set by the skill animation below once it finishes.
			if ((app.btl_chr_flg[i] & 134217728) != 0)
			{
				int num19 = 0;
				if (i >= num13)
				{
					num19 = 274;
				}
				text = string.Empty;
				// While lvup_ani[0][i] is 1 or more, the current skill entry is shown. Otherwise
				// the previous entry is shown, unless get_skill_tbl_idx is 0. Skill ids are
				// 1-based, hence the - 1 before indexing skill_name_tbl.
				if (app.lvup_ani[0][i] >= 1)
				{
					text = string.Format("{0}を習得！", gameSystem.skill_name_tbl[app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1]);
					this.window_draw(app, num11 + num19, num12 + 116, 414, 52, 8192, 3, 100);
					this.draw_ptn_sub2(app, this.get_skill_icon(app, app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1), num11 + 22 + num19, num12 + 116 + 6, 42, 42, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.__setColor(app, 16776960);
					this.drawString_sub(app, text, num11 + 81 + num19, num12 + 116 + 11, 0);
					num18 = -52;
				}
				else if (app.get_skill_tbl_idx[i] - 1 != -1)
				{
					text = string.Format("{0}を習得！", gameSystem.skill_name_tbl[app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1]);
					this.window_draw(app, num11 + num19, num12 + 116, 414, 52, 8192, 3, 100);
					this.draw_ptn_sub2(app, this.get_skill_icon(app, app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1), num11 + 22 + num19, num12 + 116 + 6, 42, 42, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.__setColor(app, 16776960);
					this.drawString_sub(app, text, num11 + 81 + num19, num12 + 116 + 11, 0);
					num18 = -52;
				}
			}
			// Flag 16777216 is set when a level gain has been applied. Right-hand entries shift
			// 274 px.
			if ((app.btl_chr_flg[i] & 16777216) != 0)
			{
				int num19 = 0;
				if (i >= num13)
				{
					num19 = 274;
				}
				this.window_draw(app, num11 + num19, num12 + 116 + num18, 190, 52, 8192, 3, 100);
				this.__setColor(app, 16777215);
				this._drawString("レベルＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num18);
				num18 = -52;
			}
			// Rank banners apply only to codes below 5, and right-hand entries shift 202 px
			// instead of 274. Slot values of -1 leave that array entry as it was.
			if (num14 < 5)
			{
				int num19 = 0;
				if (i >= num13)
				{
					num19 = 202;
				}
				if (app.scr_hensu[1025 + num14 * 4] != -1)
				{
					array[0] = (int)app.scr_hensu[1025 + num14 * 4];
				}
				if (app.scr_hensu[1026 + num14 * 4] != -1)
				{
					array[1] = (int)app.scr_hensu[1026 + num14 * 4];
				}
				if (app.scr_hensu[1027 + num14 * 4] != -1)
				{
					array[2] = (int)app.scr_hensu[1027 + num14 * 4];
				}
				// At most one rank banner is drawn: bit 128 wins over 256, and 256 wins over 512.
				// The rank-up branch below sets one of these bits and clears the other two.
				if ((app.btl_chr_flg[i] & 128) != 0)
				{
					this.window_draw(app, num11 + num19, num12 + 116 + num18, 262, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString(gameSystem.zoku_name_tbl[array[0]] + "ランクＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num18);
				}
				else if ((app.btl_chr_flg[i] & 256) != 0)
				{
					this.window_draw(app, num11 + num19, num12 + 116 + num18, 262, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString(gameSystem.zoku_name_tbl[array[1]] + "ランクＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num18);
				}
				else if ((app.btl_chr_flg[i] & 512) != 0)
				{
					this.window_draw(app, num11 + num19, num12 + 116 + num18, 262, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString(gameSystem.zoku_name_tbl[array[2]] + "ランクＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num18);
				}
			}
		}
		// Animation pass. Each call advances these counters one step, and when a counter passes
		// its end, the gain is written into scr_hensu.
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			int num14 = (int)app.scr_hensu[(int)((short)(1211 + app.btl_chr_area[i]))];
			num11 = 14 + app.btl_chr_area[i] / 3 * 460;
			num12 = 96 + app.btl_chr_area[i] % 3 * 174 + (3 - num13) * 87 - 11;
			// Skill slide-in. It runs only in result_phase bit 4 and while entries remain below
			// now_get_skill_max. lvup_ani[0][i] is the same counter the level-up block below uses.
			if ((app.result_phase & 4) != 0 && (int)app.get_skill_tbl_idx[i] < this.now_get_skill_max(app, i))
			{
				// Left entries start at -320 and move 6 px per step (-314 at step 1). Right
				// entries start at 274 + 320 = 594. The banner draws only at steps 0 and 1.
				int num16 = (320 - (int)(app.lvup_ani[0][i] * 6)) * -1;
				if (i >= num13)
				{
					num16 = 274 + (320 - (int)(app.lvup_ani[0][i] * 6));
				}
				if (app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] != -1 && app.lvup_ani[0][i] < 2)
				{
					text = string.Format("{0}を習得！", gameSystem.skill_name_tbl[app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1]);
					this.window_draw(app, num11 + num16, num12 + 116, 414, 52, 8192, 3, 100);
					this.draw_ptn_sub2(app, this.get_skill_icon(app, app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1), num11 + 22 + num16, num12 + 116 + 6, 42, 42, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.__setColor(app, 16776960);
					this.drawString_sub(app, text, num11 + 81 + num16, num12 + 116 + 11, 0);
				}
				// Reaching step 2 for the first time resets lvup_ani[1][i] and sets flag
				// 134217728, so the fixed banner takes over. The counter then stays clamped at 2.
				app.lvup_ani[0][i] += 1;
				if (app.lvup_ani[0][i] >= 2)
				{
					if (app.lvup_ani[0][i] == 2)
					{
						app.lvup_ani[1][i] = 0;
						app.btl_chr_flg[i] |= 134217728;
					}
					app.lvup_ani[0][i] = 2;
				}
			}
			// Level-up runs only while result_phase bit 1 is clear, using lvup_cnt[0][i] as the
			// number of pending levels. In phase bit 1 the same counter means slot-0 rank gains.
			if ((app.result_phase & 1) == 0 && app.lvup_cnt[0][i] > 0)
			{
				int num17 = 0;
				// The banner moves up 45 px when a skill banner is already present.
				if ((app.btl_chr_flg[i] & 134217728) != 0)
				{
					num17 -= 45;
				}
				if ((app.btl_chr_flg[i] & 16777216) == 0)
				{
					// Slide offset is -16, -12, -8 on steps 0–2; right entries mirror it at 290,
					// 286, 282. Once flag 16777216 is set this moving banner is no longer drawn,
					// because the fixed one is.
					int num19 = (16 - (int)app.lvup_ani[0][i] * 4) * -1;
					if (i >= num13)
					{
						num19 = 274 + (16 - (int)app.lvup_ani[0][i] * 4);
					}
					this.window_draw(app, num11 + num19, num12 + 116 + num17, 190, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString("レベルＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num17);
				}
				// Each level takes three calls: steps 0, 1 and 2 draw, and the increment to 3
				// applies it.
				app.lvup_ani[0][i] += 1;
				if (app.lvup_ani[0][i] > 2)
				{
					int num20 = 0;
					app.lvup_cnt[0][i] -= 1;
					app.lvup_ani[0][i] = 0;
					app.btl_chr_flg[i] |= 16777216;
					if (num14 < 5)
					{
						// Adds one to the level slot read at 899 + num14 for display, then runs
						// the checks and data refresh that follow.
						app.scr_hensu[899 + num14] += 1;
						this.bskill_master_chk(app, (int)((byte)i), 0);
						this.lvup_dat_set(app, num14, 1);
						// Slots area and area + 3 are paired. When the character is in areas 0–2
						// and its partner holds code 5 or more, the partner's HP/MP and stats are
						// recomputed against this character's code.
						if (app.btl_chr_area[i] < 3 && app.scr_hensu[1211 + app.btl_chr_area[i] + 3] >= 5)
						{
							num20 = (int)app.scr_hensu[1211 + app.btl_chr_area[i] + 3] - 5;
							this.otomon_hp_mp_reset(app, num20);
							this.sint_set2(app, app.scr_hensu, 560 + num20, 1281 + num20, this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 1, (int)app.scr_hensu[1211 + app.btl_chr_area[i]]));
							this.sint_set2(app, app.scr_hensu, 568 + num20, 1289 + num20, this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 1, (int)app.scr_hensu[1211 + app.btl_chr_area[i]]));
							app.scr_hensu[584 + num20] = (short)this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 2, (int)app.scr_hensu[1211 + app.btl_chr_area[i]]);
							app.scr_hensu[576 + num20] = (short)this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 2, (int)app.scr_hensu[1211 + app.btl_chr_area[i]]);
						}
						this.maou_pt_lv_average_set(app, 1);
					}
					else
					{
						// Codes 5 and up raise the table level at 3789 + id and recompute stats
						// using the partner at area - 3. Since num20 = num14 - 5, the index 555 +
						// num14 equals 560 + num20, so these writes hit the same slots as the
						// branch above.
						num20 = num14 - 5;
						app.scr_hensu[3789 + app.scr_hensu[409 + num20]] += 1;
						this.otomon_hp_mp_reset(app, num20);
						this.sint_set2(app, app.scr_hensu, 555 + num14, 1276 + num14, this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 1, (int)app.scr_hensu[1211 + app.btl_chr_area[i] - 3]));
						this.sint_set2(app, app.scr_hensu, 563 + num14, 1284 + num14, this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 1, (int)app.scr_hensu[1211 + app.btl_chr_area[i] - 3]));
						app.scr_hensu[579 + num14] = (short)this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 2, (int)app.scr_hensu[1211 + app.btl_chr_area[i] - 3]);
						app.scr_hensu[571 + num14] = (short)this.otomon_para_get(app, (int)app.scr_hensu[409 + num20], 2, (int)app.scr_hensu[1211 + app.btl_chr_area[i] - 3]);
					}
				}
				flag = true;
			}
			// Rank-up sequence for result_phase bit 1. Each of the three slots has its own pending
			// count in lvup_cnt[0..2][i] and step counter in lvup_ani[0..2][i].
			if ((app.result_phase & 1) != 0)
			{
				if (app.scr_hensu[1025 + num14 * 4] != -1)
				{
					array[0] = (int)app.scr_hensu[1025 + num14 * 4];
				}
				if (app.scr_hensu[1026 + num14 * 4] != -1)
				{
					array[1] = (int)app.scr_hensu[1026 + num14 * 4];
				}
				if (app.scr_hensu[1027 + num14 * 4] != -1)
				{
					array[2] = (int)app.scr_hensu[1027 + num14 * 4];
				}
				// The banner drops 45 px for each of the level-up and skill flags already set.
				int num17 = 0;
				if ((app.btl_chr_flg[i] & 16777216) != 0)
				{
					num17 -= 45;
				}
				if ((app.btl_chr_flg[i] & 134217728) != 0)
				{
					num17 -= 45;
				}
				// Only one slot animates at a time: a slot runs only while the other three step
				// counters are 0. Slot 0 goes first, then 1, then 2.
				if (app.lvup_cnt[0][i] > 0 && app.lvup_ani[1][i] == 0 && app.lvup_ani[2][i] == 0 && app.lvup_ani[3][i] == 0)
				{
					int num19 = (16 - (int)app.lvup_ani[0][i] * 4) * -1;
					if (i >= num13)
					{
						num19 = 274 + (16 - (int)app.lvup_ani[0][i] * 4);
					}
					this.window_draw(app, num11 + num19, num12 + 116 + num17, 262, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString(gameSystem.zoku_name_tbl[array[0]] + "ランクＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num17);
					app.lvup_ani[0][i] += 1;
					if (app.lvup_ani[0][i] > 2)
					{
						int num21 = array[0];
						app.lvup_cnt[0][i] -= 1;
						app.lvup_ani[0][i] = 0;
						// -4865 is ~(4096 + 512 + 256), so slot 0 clears the other two rank bits
						// and bit 4096, then sets its own bit 128. After the third step, the rank
						// at 1057 + num14 + slot * 8 increases by one.
						app.btl_chr_flg[i] &= -4865;
						app.btl_chr_flg[i] |= 128;
						app.scr_hensu[1057 + num14 + num21 * 8] += 1;
						this.magic_master_chk(app, (int)((byte)i), (byte)num21);
					}
					flag = true;
				}
				else if (app.lvup_cnt[1][i] > 0 && app.lvup_ani[0][i] == 0 && app.lvup_ani[2][i] == 0 && app.lvup_ani[3][i] == 0)
				{
					int num19 = (16 - (int)app.lvup_ani[1][i] * 4) * -1;
					if (i >= num13)
					{
						num19 = 274 + (16 - (int)app.lvup_ani[1][i] * 4);
					}
					this.window_draw(app, num11 + num19, num12 + 116 + num17, 262, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString(gameSystem.zoku_name_tbl[array[1]] + "ランクＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num17);
					app.lvup_ani[1][i] += 1;
					if (app.lvup_ani[1][i] > 2)
					{
						int num21 = array[1];
						app.lvup_cnt[1][i] -= 1;
						app.lvup_ani[1][i] = 0;
						// -4737 is ~(4096 + 512 + 128): clears slot 0 and slot 2 bits plus 4096
						// before setting 256.
						app.btl_chr_flg[i] &= -4737;
						app.btl_chr_flg[i] |= 256;
						app.scr_hensu[1057 + num14 + num21 * 8] += 1;
						this.magic_master_chk(app, (int)((byte)i), (byte)num21);
					}
					flag = true;
				}
				else if (app.lvup_cnt[2][i] > 0 && app.lvup_ani[0][i] == 0 && app.lvup_ani[1][i] == 0 && app.lvup_ani[3][i] == 0)
				{
					int num19 = (16 - (int)app.lvup_ani[2][i] * 4) * -1;
					if (i >= num13)
					{
						num19 = 274 + (16 - (int)app.lvup_ani[2][i] * 4);
					}
					this.window_draw(app, num11 + num19, num12 + 116 + num17, 262, 52, 8192, 3, 100);
					this.__setColor(app, 16777215);
					this._drawString(gameSystem.zoku_name_tbl[array[2]] + "ランクＵＰ！", num11 + 14 + 6 + num19, num12 + 116 + 11 + num17);
					app.lvup_ani[2][i] += 1;
					if (app.lvup_ani[2][i] > 2)
					{
						int num21 = array[2];
						app.lvup_cnt[2][i] -= 1;
						app.lvup_ani[2][i] = 0;
						// -4481 is ~(4096 + 256 + 128): clears slot 0 and slot 1 bits plus 4096
						// before setting 512.
						app.btl_chr_flg[i] &= -4481;
						app.btl_chr_flg[i] |= 512;
						app.scr_hensu[1057 + num14 + num21 * 8] += 1;
						this.magic_master_chk(app, (int)((byte)i), (byte)num21);
					}
					flag = true;
				}
			}
		}
		this.setClipPop();
		// The item-drop overlay is drawn after the clip is popped, so it can cover the whole
		// screen. It appears only in result_phase bit 2 with at least one item.
		if ((app.result_phase & 2) != 0 && app.get_item_cnt > 0)
		{
			int num22 = 0;
			int num23 = 68;
			int num24 = 0;
			// Screen-wide fill behind the overlay, covering the same offset area as the input
			// request.
			this.fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, int.MinValue, 0, 1);
			// The window and the btlaniTime step run only when no battle effect is active.
			// Otherwise the overlay shows just the fill and the grow-in pauses.
			if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1)
			{
				int num25 = 0;
				if (app.btlaniTime != 0)
				{
					// num22 is the row count: half the item draw height rounded up, plus half the
					// radar count rounded up, plus one header row. A draw height of 3 and 3 radar
					// items give 2 + 2 + 1 = 5 rows.
					num22 = (this.get_item_draw_height(app) + 1) / 2;
					if (app.get_radar_item_cnt != 0)
					{
						num22 += (int)((byte)(((int)app.get_radar_item_cnt + 1) / 2)) + 1;
					}
					if (app.get_radar_item_cnt != 0)
					{
						num24 += 2;
					}
					if ((int)(app.get_item_cnt - app.get_radar_item_cnt) == 0)
					{
						num25 = 14;
					}
					// The window grows in eight steps of num10. With 5 rows, num25 = 0 and num24 =
					// 2: num10 = 115 / 8 = 14, so the height is 57 at step 1 and 155 at step 8.
					// num23 moves up 2 px per extra row (68 - 4 * 2 = 60).
					num10 = (25 + num22 * 18 - num25 * 2) / 8;
					num23 -= (num22 - 1) * 2;
					this.window_draw(app, 80, 226 + num23 + num25, 800, 63 + num22 * 18 - num25 * 2 - num10 * (8 - (int)app.btlaniTime) + num24, 18, 1, 100);
					if ((int)(app.get_item_cnt - app.get_radar_item_cnt) != 0)
					{
						this.set_font_type2(16);
						this.__setColor(app, 16776960);
						this.drawStringCenter("おたからドロップ", 480, 240 + num23);
					}
					this.set_font_type2(14);
				}
				// Item names appear only once the window has fully grown.
				if (app.btlaniTime == 8)
				{
					int num26 = 0;
					int num27 = 0;
					int num28 = 0;
					string text2 = string.Empty;
					StringBuilder stringBuilder = new StringBuilder();
					StringBuilder stringBuilder2 = new StringBuilder();
					StringBuilder stringBuilder3 = new StringBuilder();
					this.__setColor(app, 4797220);
					// Normal drops go in two columns centred at x 320 and 640, with rows 32 px
					// apart (num26 / 2 << 5).
					for (int i = 0; i < app.get_item_cnt - app.get_radar_item_cnt; i++)
					{
						num13 = 1;
						// Ids 100 to 179 are weapons: the name comes from the held-weapon set, or
						// a limit message when getWepSetIdx is negative. All other ids read
						// item_nam_tbl.
						if (app.getItem[i] < 100 || app.getItem[i] >= 180)
						{
							text2 = gameSystem.item_nam_tbl[(int)app.getItem[i]];
						}
						else if (app.getWepSetIdx[i] >= 0)
						{
							text2 = this.get_have_wep_name_code(app, (int)app.getWepSetIdx[i], 0);
						}
						else
						{
							text2 = "武器の所持限界です";
						}
						// The builders are emptied before each item. For weapon names, del_com_str
						// fills stringBuilder with a version whose measured width is used to
						// centre the text.
						stringBuilder.Length = (stringBuilder2.Length = (stringBuilder3.Length = 0));
						stringBuilder3.Append(text2);
						// When the count is odd, the last item is centred alone at x 480. For
						// example, with 3 items, item index 2 gives 3 - 2 = 1 and takes the else
						// branch.
						if ((int)(app.get_item_cnt - app.get_radar_item_cnt) % 2 == 0 || (int)(app.get_item_cnt - app.get_radar_item_cnt) - num26 != 1)
						{
							this.window_draw(app, 320 + 320 * (num26 % 2) - 155, 282 + (num26 / 2 << 5) + num23 - 3, 310, 36, 16, 1, 100);
							if (app.getItem[i] < 100 || app.getItem[i] >= 180)
							{
								this._drawString(text2, 320 + 320 * (num26 % 2) - this.str_getWidth(text2) / 2 + 1, 282 + (num26 / 2 << 5) + num23);
								this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 320 + 320 * (num26 % 2) - this.str_getWidth(text2) / 2 - 1, 282 + (num26 / 2 << 5) + num23 - 2, 26, 26, 0);
							}
							else
							{
								this.del_com_str(app, stringBuilder, stringBuilder2, stringBuilder3);
								num28 = (int)((short)this.get_str_width(stringBuilder.ToString()));
								this._code_drawString2(app, text2, 320 + 320 * (num26 % 2) - (num28 >> 1) + 1, 282 + (num26 / 2 << 5) + num23, 0, 0, 0);
								this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 320 + 320 * (num26 % 2) - (num28 >> 1) - 1, 282 + (num26 / 2 << 5) + num23 - 2, 26, 26, 0);
							}
						}
						else
						{
							this.window_draw(app, 325, 282 + (num26 / 2 << 5) + num23 - 3, 310, 36, 16, 1, 100);
							if (app.getItem[i] < 100 || app.getItem[i] >= 180)
							{
								this._drawString(text2, 480 - this.str_getWidth(text2) / 2 + 1, 282 + (num26 / 2 << 5) + num23);
								this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 480 - this.str_getWidth(text2) / 2 - 1, 282 + (num26 / 2 << 5) + num23 - 2, 26, 26, 0);
							}
							else
							{
								this.del_com_str(app, stringBuilder, stringBuilder2, stringBuilder3);
								num28 = (int)((short)this.get_str_width(stringBuilder.ToString()));
								this._code_drawString2(app, text2, 480 - (num28 >> 1) + 1, 282 + (num26 / 2 << 5) + num23, 0, 0, 0);
								this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 480 - (num28 >> 1) - 1, 282 + (num26 / 2 << 5) + num23 - 2, 26, 26, 0);
							}
						}
						num26++;
					}
					// When the normal list ends on a half row, the radar list moves down to a
					// fresh row. The header then occupies one row, which is why num26 is advanced
					// by 2.
					if (app.get_radar_item_cnt != 0)
					{
						if (num26 % 2 != 0)
						{
							num26++;
						}
						this.set_font_type2(16);
						this.__setColor(app, 16776960);
						this.drawStringCenter("ダウジング発見アイテム", 480, 276 + (num26 / 2 << 5) + num23 + num24 - num25);
						this.set_font_type2(14);
						num26 += 2;
						this.__setColor(app, 4797220);
						for (int i = (int)app.get_item_cnt - (int)app.get_radar_item_cnt; i < (int)app.get_item_cnt; i++)
						{
							num13 = 1;
							if (app.getItem[i] < 100 || app.getItem[i] >= 180)
							{
								text2 = gameSystem.item_nam_tbl[(int)app.getItem[i]];
							}
							else if (app.getWepSetIdx[i] >= 0)
							{
								text2 = this.get_have_wep_name_code(app, (int)app.getWepSetIdx[i], 0);
							}
							else
							{
								text2 = "武器の所持限界です";
							}
							stringBuilder.Length = (stringBuilder2.Length = (stringBuilder3.Length = 0));
							stringBuilder3.Append(text2);
							// Radar items use narrower columns centred at x 330 and 630. num27
							// counts only radar items, so the same odd-last centring at x 480
							// applies.
							if ((int)app.get_radar_item_cnt % 2 == 0 || (int)app.get_radar_item_cnt - num27 != 1)
							{
								this.window_draw(app, 330 + 300 * (num26 % 2) - 145, 282 + (num26 / 2 << 5) + num23 + num24 - num25 - 3, 290, 36, 16, 1, 100);
								if (app.getItem[i] < 100 || app.getItem[i] >= 180)
								{
									this._drawString(text2, 330 + 300 * (num26 % 2) - this.str_getWidth(text2) / 2 + 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25);
									this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 330 + 300 * (num26 % 2) - this.str_getWidth(text2) / 2 - 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25 - 2, 26, 26, 0);
								}
								else
								{
									this.del_com_str(app, stringBuilder, stringBuilder2, stringBuilder3);
									num28 = (int)((short)this.get_str_width(stringBuilder.ToString()));
									this._code_drawString2(app, text2, 330 + 300 * (num26 % 2) - (num28 >> 1) + 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25, 0, 0, 0);
									this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 330 + 300 * (num26 % 2) - (num28 >> 1) - 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25 - 2, 26, 26, 0);
								}
							}
							else
							{
								this.window_draw(app, 335, 282 + (num26 / 2 << 5) + num23 + num24 - num25 - 3, 290, 36, 16, 1, 100);
								if (app.getItem[i] < 100 || app.getItem[i] >= 180)
								{
									this._drawString(text2, 480 - this.str_getWidth(text2) / 2 + 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25);
									this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 480 - this.str_getWidth(text2) / 2 - 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25 - 2, 26, 26, 0);
								}
								else
								{
									this.del_com_str(app, stringBuilder, stringBuilder2, stringBuilder3);
									num28 = (int)((short)this.get_str_width(stringBuilder.ToString()));
									this._code_drawString2(app, text2, 480 - (num28 >> 1) + 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25, 0, 0, 0);
									this.draw_ptn_sub(app, this.get_item_icon((int)app.getItem[i]), 480 - (num28 >> 1) - 1, 282 + (num26 / 2 << 5) + num23 + num24 - num25 - 2, 26, 26, 0);
								}
							}
							num26++;
							num27++;
						}
					}
				}
				// Steps the grow-in timer and holds it at 8, the value at which item names are
				// drawn.
				app.btlaniTime += 1;
				if ((int)app.btlaniTime > 8)
				{
					app.btlaniTime = 8;
				}
			}
		}
		// draw_counter is reset to 0 at the end of every call.
		shared_data.draw_counter = 0;
	}
}
