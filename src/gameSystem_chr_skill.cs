/*
 * Draws a character's skill menu and an equipment stat preview, reading all menu state from the
 * GameLib object (selection indices, item lists, flags and scr_hensu slots). chr_skill_draw picks
 * list settings from m_mode, then draws in a fixed order: frame windows, group buttons or battle
 * extras, page indicator, two-line description, the skill list and a scroll arrow. It registers
 * touch areas through sys_key_req as it goes. get_skill_icon maps a skill number to an icon
 * pattern through skill_icon_idx_tbl, and four counters tally filled scr_hensu slots.
 * soubi_para_draw previews an item by equipping it, reading the changed stats, printing the
 * differences and re-equipping the previous item.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// chr_skill_draw indexes this by the character number read from scr_hensu[1211 + area] when it
	/// draws the acting character's portrait in the battle banner.
	/// </summary>
	private int[] btl_cmd_bup_tbl = { 180, 181, 182, 183, 184, 185, 186, 187 };	// キャラごとのコマンド用バストアップ (-7 で小)
	/// <summary>
	/// get_skill_icon treats the start as inclusive and the end as exclusive, so with this single
	/// row skills 0 to 71 resolve to 81 and every other number to -1.
	/// </summary>
	private int[,] skill_icon_idx_tbl = { { 81, 0, 72 } };	// {アイコン, 最初のスキル, 最後の次}: 属性スキル 0-71

	/// <summary>
	/// Besides drawing, the list-focused description step can write row 1 of main_koudou_data.
	/// m_mode values 0, 1 (battle), 4, 14, 16 and 17 take distinct paths.
	/// </summary>
	private void chr_skill_draw(GameLib app, int m_mode)
	{
		int idx;
		int rate;
		int winFlg;
		int chrNo;
		int skillNo;
		int nameWidth;
		int grpMax;
		int listOfsY = 0;
		int winX;
		int winY;
		// listActive 0 later selects list style 2. listMode and btlFlg go unchanged to
		// item_list_draw2, and pageItems sets both the page count and when the scroll arrow
		// appears.
		int listActive = 0;
		int listMode = 1;
		int pageItems = 8;
		int btlFlg = 0;
		// Indexed by use_zoku_tbl entries, so those entries must be 0 to 2.
		int[] zokuIcon = new int[]
		{
			75,
			76,
			77
		};
		// Indexed by chrNo, so chrNo must be 0 to 7; numbers 5 to 7 share pattern 354.
		int[] chrIcon = new int[]
		{
			54,
			55,
			56,
			57,
			57,
			354,
			354,
			354
		};
		// In battle show_chr is a battle slot mapped through btl_chr_area; elsewhere it indexes
		// the scr_hensu formation slots directly.
		if (m_mode == 1)
		{
			chrNo = app.scr_hensu[1211 + (int)app.btl_chr_area[(int)app.show_chr]];
		}
		else
		{
			chrNo = app.scr_hensu[1211 + (int)app.show_chr];
		}
		if (m_mode == 0 || m_mode == 1 || m_mode == 17)
		{
			listActive = 1;
			if (m_mode == 0)
			{
				listMode = 2;
				// While mnuFlg bit 8192 is set, the list is drawn inactive.
				if ((app.mnuFlg & 8192) != 0)
				{
					listActive = 0;
				}
			}
			else if (m_mode == 1)
			{
				btlFlg = 1;
				// In battle, list mode 2 applies only while the selected group is an attribute
				// group.
				if ((int)app.selGrp < (int)app.use_zoku_max)
				{
					listMode = 2;
				}
				// Moves the list window down 28 and shrinks its height by half of that, 364 - 14 =
				// 350.
				listOfsY = 28;
			}
			else if (m_mode == 17)
			{
				listMode = 21;
			}
		}
		else if (m_mode == 16)
		{
			pageItems = 8;
			listMode = 3;
			listActive = 1;
			if ((app.mnuFlg & 8192) != 0)
			{
				listActive = 0;
			}
		}
		else if (m_mode == 4)
		{
			pageItems = 8;
			listMode = 3;
			listActive = 1;
			if ((app.mnuFlg & 8192) != 0)
			{
				listActive = 0;
			}
		}
		this.window_draw(app, 0, 0, 960, 78, 1, 0, 100);
		this.window_draw(app, 44, 10, 872, 54, 16, 0, 100);
		this.window_draw(app, 71, 156 + listOfsY, 818, 364 - listOfsY / 2, 32, 0, 100);
		// One drag area covering the whole screen, shifted by the screen offsets.
		this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		if (m_mode == 1)
		{
			if (app.btl_fever_mode_flg)
			{
				this.draw_ptn(app, 412, 386, 80);
				// Pulsing zoom: as sysTim % 22 runs 0 to 21, rate runs 100 to 142, and the
				// vertical scale adds half the growth, so rate 120 gives 130.
				idx = this.b_up_icade_col_par_get_sub(2, (int)app.sysTim);
				rate = 100 + (int)app.sysTim % 22 * 2;
				this.set_ptn_zoom_ofs(app, 412, 100, rate);
				this.draw_ptn_sub2(app, 412, 386 + (int)app.zoom_ofs[0], 80 + (int)app.zoom_ofs[1] * 15 / 10, rate, rate + (rate - 100) * 5 / 10, 0, 100 - idx, 100, 0, 0, 0, 0, 0, 0);
			}
			// Attribute groups plus one character group, plus one more once scr_hensu[1] reaches
			// 145.
			grpMax = app.use_zoku_max + 1;
			if (app.scr_hensu[1] >= 145)
			{
				grpMax++;
			}
			for (idx = 0; idx < grpMax; idx++)
			{
				rate = 100;
				winFlg = SYS_KEY_BUTTON_ON;
				// Centers the row on x 480: with grpMax 3, winX is 280 and the buttons start at
				// 280, 420 and 560, so their 120-wide centers are 340, 480 and 620.
				winX = 420 - (grpMax - 1) * 70;
				winY = 130;
				if ((int)app.selGrp == idx)
				{
					// The selected button pulses only when sys_save[31] is nonzero and focus is on
					// the group row, selSys 0.
					if (app.sys_save[31] != 0 && app.selSys == 0)
					{
						rate = this.icade_col_par_get();
					}
					winFlg |= 16384;
				}
				this.window_draw(app, winX + idx * 140, winY, 120, 54, winFlg, 0, rate);
				if (idx < (int)app.use_zoku_max)
				{
					this.draw_ptn_sub2(app, (int)zokuIcon[(int)app.use_zoku_tbl[idx]], winX + idx * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
					// Each button's touch area reports key 14 + its index.
					this.sys_key_req(14 + idx, winX + idx * 140, winY, 120, 54, 1, 2);
				}
				else if ((int)app.use_zoku_max == idx)
				{
					this.draw_ptn_sub2(app, (int)chrIcon[chrNo], winX + idx * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
					this.sys_key_req(14 + idx, winX + idx * 140, winY, 120, 54, 1, 2);
				}
				else if (app.use_skl_type_tbl[idx - ((int)app.use_zoku_max + 1)] == 1)
				{
					this.draw_ptn_sub2(app, 81, winX + idx * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
					this.sys_key_req(14 + idx, winX + idx * 140, winY, 120, 54, 1, 2);
				}
				else if (app.use_skl_type_tbl[idx - ((int)app.use_zoku_max + 1)] == 2)
				{
					this.draw_ptn_sub2(app, 354, winX + idx * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
					this.sys_key_req(14 + idx, winX + idx * 140, winY, 120, 54, 1, 2);
				}
			}
			// Banner for the action already entered in row 0 of main_koudou_data.
			if ((int)app.koudou_nyuuryoku_idx != 0)
			{
				// Row type 3 combines that action's skill with the highlighted list entry through
				// gattai_magic_chk.
				if ((int)app.main_koudou_data[0, 1] == 3)
				{
					skillNo = this.gattai_magic_chk(app, (int)app.main_koudou_data[0, 3], (int)app.have_item_list[app.itemIdx]);
				}
				else
				{
					skillNo = (int)app.main_koudou_data[0, 3];
				}
				string text;
				// A result different from the stored skill shows the combined skill's name in
				// yellow; otherwise kp_semi_auto_msg is shown in white.
				if (skillNo != (int)app.main_koudou_data[0, 3])
				{
					// Skills in [48, 72) stay hidden as question marks until their flag
					// at 4238 + offset is nonzero.
					if (skillNo >= 48 && skillNo < 72 && app.scr_hensu[4238 + (skillNo - 48)] == 0)
					{
						text = "？？？？？？？？？";
					}
					else
					{
						text = gameSystem.skill_name_tbl[skillNo];
					}
					// Width as a percentage of 184 pixels, measured from the real name even when
					// question marks are shown: a 92-pixel name gives (92 + 184) * 100 / 184 =
					// 150.
					nameWidth = (this.str_getWidth(gameSystem.skill_name_tbl[skillNo]) + 184) * 100 / 184;
				}
				else
				{
					text = app.kp_semi_auto_msg;
					nameWidth = (this.str_getWidth(app.kp_semi_auto_msg) + 184) * 100 / 184;
				}
				if (nameWidth >= 180)
				{
					nameWidth = 180;
				}
				// Right-aligns the banner: at 150 percent it starts at 960 - 276 - 11 = 673.
				this.draw_ptn_sub(app, 10, 960 - 184 * nameWidth / 100 - 11, 82, nameWidth, 165, 0);
				this.draw_ptn(app, this.btl_cmd_bup_tbl[(int)app.scr_hensu[1211 + (int)app.btl_chr_area[(int)app.main_koudou_data[0, 0]]]] - 7, 868, 86);
				if (skillNo != (int)app.main_koudou_data[0, 3])
				{
					this.__setColor(app, 16776960);
				}
				else
				{
					this.__setColor(app, 16777215);
				}
				this.setFont(0, 20);
				// Right-aligns the text so it ends at x 863.
				this._drawString(text, 874 - this.str_getWidth(text) - 11, 94);
				this.setFont(0, 20);
				this.draw_ptn(app, 260, 863, 82);
				this.draw_ptn_center2(app, 173, 902, 119);
			}
			// Four-slot target map for the highlighted skill.
			if (app.have_item_list_max != 0)
			{
				// Uses the row currently being entered and passes the stored skill first; the
				// description step further down passes the arguments the other way round.
				if ((int)app.koudou_nyuuryoku_idx != 0 && (int)app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 1] == 3)
				{
					skillNo = this.gattai_magic_chk(app, (int)app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 3], (int)app.have_item_list[app.itemIdx]);
				}
				else
				{
					skillNo = (int)app.have_item_list[app.itemIdx];
				}
				short targetType = this.skill_data_tbl[skillNo][3];
				// Target types 10 and 11 draw no map.
				if ((int)targetType != 10 && (int)targetType != 11)
				{
					// Maps map slot j to an enemy area; area 2 has no slot.
					int[] areaTbl = new int[]
					{
						0,
						1,
						3,
						4
					};
					int[] emyFlg = new int[4];
					int[] hitFlg = new int[4];
					short rangeType = this.skill_data_tbl[skillNo][4];
					sbyte area = app.com_set_area_check;
					if (app.bcombo_ply_flg2)
					{
						area = (sbyte)(app.btl_chr_area[(int)app.stan_target] - 6);
					}
					// Converts area to a slot: areas 0 and 1 stay, and 3 and 4 become 2 and 3.
					if (area >= 3)
					{
						area -= 1;
					}
					// Range type 3 or less marks one slot. Types 7 to 9 add (slot + 2) % 4, so
					// slot 1 pairs with 3. Types 10 and 11 add (5 - slot) % 4, so 0 pairs with 1
					// and 2 with 3. Types 12 and up mark all four, and types 4 to 6 mark none.
					if ((int)rangeType <= 3)
					{
						hitFlg[(int)area] = 1;
					}
					else if ((int)rangeType >= 7 && (int)rangeType <= 9)
					{
						hitFlg[(int)area] = 1;
						hitFlg[(int)(area + 2) % 4] = 1;
					}
					else if ((int)rangeType >= 10 && (int)rangeType <= 11)
					{
						hitFlg[(int)area] = 1;
						hitFlg[(5 - (int)area) % 4] = 1;
					}
					else if ((int)rangeType >= 12)
					{
						for (int i = 0; i < 4; i++)
						{
							hitFlg[i] = 1;
						}
					}
					// emyFlg becomes 1 for an area whose enemy has HP above 0, and 2 when that
					// enemy is stan_target during bcombo_ply_flg2. It is set only when btl_chr_max
					// exceeds btl_ply_max.
					for (int j = 0; j < 4; j++)
					{
						for (int k = app.btl_ply_max; k < app.btl_chr_max; k++)
						{
							if ((int)app.area_emy_idx_tbl[(int)areaTbl[j]] != -1 && (int)app.btl_chr_hp[(int)app.area_emy_idx_tbl[(int)areaTbl[j]]] > 0)
							{
								if (app.bcombo_ply_flg2 && (int)app.stan_target == (int)app.area_emy_idx_tbl[(int)areaTbl[j]])
								{
									emyFlg[j] = 2;
								}
								else
								{
									emyFlg[j] = 1;
								}
								break;
							}
						}
					}
					this.window_draw(app, 5, 101, 65, 65, 2048, 0, 100);
					int ptn = 165;
					// Slots 0 and 1 sit at x 39 and slots 2 and 3 at x 21; even slots sit at y 116
					// and odd ones at 134. The 7 to 9 pairs therefore share a row, and the 10 and
					// 11 pairs share a column.
					for (int j = 0; j < 4; j++)
					{
						ptn = 165;
						if (emyFlg[j] != 0)
						{
							ptn = 166;
						}
						this.draw_ptn_sub2(app, ptn, 39 - 18 * (j / 2), 116 + 18 * (j % 2), 100, 100, 0, 100, (emyFlg[j] != 2) ? 100 : this.icade_col_par_get(), 0, 0, 0, 0, 0, 0);
					}
					// Hit markers appear only on occupied slots.
					for (int j = 0; j < 4; j++)
					{
						if (emyFlg[j] != 0 && hitFlg[j] == 1)
						{
							this.draw_ptn(app, 167, 40 - 18 * (j / 2), 108 + 18 * (j % 2));
						}
					}
				}
			}
			this.draw_ptn(app, 44, 10, 550);
		}
		else if (m_mode == 16)
		{
			// Mode 16 shows one fixed button with no touch area.
			rate = 100;
			winFlg = SYS_KEY_BUTTON_ON;
			winX = 420;
			winY = 102;
			this.window_draw(app, winX, winY, 120, 54, winFlg, 0, rate);
			this.draw_ptn_sub2(app, 354, winX + 32, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
			this.draw_ptn(app, 44, 10, 550);
		}
		else if (m_mode != 4 || app.selSys < 2)
		{
			if (m_mode != 14 && m_mode != 17)
			{
				// Mode 4 adds the character button, and mode 4 or 0 adds one more at scr_hensu[1]
				// 145 or above; other modes keep only the attribute buttons.
				int btnMax = (int)app.use_zoku_max;
				if (m_mode == 4)
				{
					btnMax = (int)app.use_zoku_max + 1;
					if (app.scr_hensu[1] >= 145)
					{
						btnMax++;
					}
				}
				else if (m_mode == 0)
				{
					btnMax = (int)app.use_zoku_max;
					if (app.scr_hensu[1] >= 145)
					{
						btnMax++;
					}
				}
				// Character numbers 5 and up get a single fixed button instead.
				if (chrNo < 5)
				{
					for (int j = 0; j < btnMax; j++)
					{
						rate = 100;
						winFlg = SYS_KEY_BUTTON_ON;
						winX = 420 - (btnMax - 1) * 70;
						winY = 102;
						if ((int)app.selGrp == j)
						{
							// Focus is on the group row when selSys is 0, or in mode 4 when selPos
							// is 2. While a dialog is open the pulse follows diaTim.
							if (app.sys_save[31] != 0 && ((m_mode != 4 && app.selSys == 0) || (m_mode == 4 && (int)app.selPos == 2)))
							{
								if (app.dialogFlg == 0)
								{
									rate = this.icade_col_par_get();
								}
								else
								{
									rate = this.icade_col_par_get_sub(1, (int)app.diaTim);
								}
							}
							winFlg |= 16384;
						}
						this.window_draw(app, winX + j * 140, winY, 120, 54, winFlg, 0, rate);
						if (j < (int)app.use_zoku_max)
						{
							this.draw_ptn_sub2(app, (int)zokuIcon[(int)app.use_zoku_tbl[j]], winX + j * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
							// Touch areas are withheld while any masked mnuFlg bit is set, a
							// dialog is open or the menu is scrolling sideways.
							if ((app.mnuFlg & 135274624) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0)
							{
								this.sys_key_req(14 + j, winX + j * 140, winY, 120, 54, 1, 2);
							}
						}
						else
						{
							// Mode 4 draws the character icon and then icon 81 after the
							// attributes. Other modes index use_skl_type_tbl from 0 at j =
							// use_zoku_max, one earlier than battle does, and type 2 draws the
							// character icon here rather than 354.
							if (m_mode == 0)
							{
								this.draw_ptn_sub2(app, 354, winX + j * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
							}
							else if (m_mode == 4)
							{
								if (j < (int)app.use_zoku_max + 1)
								{
									this.draw_ptn_sub2(app, (int)chrIcon[chrNo], winX + j * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
								}
								else if (j < (int)app.use_zoku_max + 2)
								{
									this.draw_ptn_sub2(app, 81, winX + j * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
								}
							}
							else if (app.use_skl_type_tbl[j - (int)app.use_zoku_max] == 1)
							{
								this.draw_ptn_sub2(app, 81, winX + j * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
							}
							else if (app.use_skl_type_tbl[j - (int)app.use_zoku_max] == 2)
							{
								this.draw_ptn_sub2(app, (int)chrIcon[chrNo], winX + j * 140 + 36, winY + 6, 70, 70, 0, 100, rate, 0, 0, 0, 0, 0, 0);
							}
							if ((app.mnuFlg & 135274624) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0)
							{
								this.sys_key_req(14 + j, winX + j * 140, winY, 120, 54, 1, 2);
							}
						}
					}
				}
				else
				{
					// 16640 is 16384 | 256.
					this.window_draw(app, 420, 102, 120, 54, 16640, 0, 100);
					this.draw_ptn_sub2(app, 354, 456, 108, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				}
				this.draw_ptn(app, 44, 20, 550);
			}
		}
		if (m_mode == 16)
		{
			if ((int)app.menu_flick_jump_idx >= 0)
			{
				// Page count rounds up, so 17 entries at 8 per page give 24 / 8 = 3. During a
				// flick jump the page comes from menu_flick_jump_idx and the sideways offset is
				// dropped.
				this.page_window_draw(app, 480, 166, 28, 36, ((int)app.have_item_list_max2 + pageItems - 1) / pageItems, (int)app.menu_flick_jump_idx / pageItems, 0, 960);
			}
			else
			{
				this.page_window_draw(app, 480, 166, 28, 36, ((int)app.have_item_list_max2 + pageItems - 1) / pageItems, (int)app.itemIdxSta / pageItems, app.menu_pos_add_x, 960);
			}
		}
		else if (m_mode != 4 || app.selSys < 2)
		{
			if (m_mode != 14)
			{
				// Battle with selBtl 99 draws no page indicator.
				if (m_mode != 1 || (int)app.selBtl != 99)
				{
					if (m_mode == 1)
					{
						if ((int)app.menu_flick_jump_idx >= 0)
						{
							// 194 is the usual 166 plus the battle offset 28.
							this.page_window_draw(app, 480, 194, 28, 36, ((int)app.have_item_list_max + pageItems - 1) / pageItems, (int)app.menu_flick_jump_idx / pageItems, 0, 960);
						}
						else
						{
							this.page_window_draw(app, 480, 194, 28, 36, ((int)app.have_item_list_max + pageItems - 1) / pageItems, (int)app.itemIdxSta / pageItems, app.menu_pos_add_x, 960);
						}
					}
					else if ((int)app.menu_flick_jump_idx >= 0)
					{
						this.page_window_draw(app, 480, 166, 28, 36, ((int)app.have_item_list_max + pageItems - 1) / pageItems, (int)app.menu_flick_jump_idx / pageItems, 0, 960);
					}
					else
					{
						this.page_window_draw(app, 480, 166, 28, 36, ((int)app.have_item_list_max + pageItems - 1) / pageItems, (int)app.itemIdxSta / pageItems, app.menu_pos_add_x, 960);
					}
				}
			}
		}
		if (m_mode == 16)
		{
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			// With selGrp 1 the text always comes from entry 0, though the check reads the itemIdx
			// entry.
			int descIdx = (int)((app.selGrp != 1) ? app.itemIdx : 0);
			if ((int)app.have_item_list2[app.itemIdx] >= 0)
			{
				rate = 0;
				// rate is reused here as the line counter; the table holds two strings per skill,
				// drawn at y 15 and 41.
				while (rate < 2)
				{
					this.drawString_sub(app, this.skl_setumei_chk(app, chrNo, gameSystem.skill_setumei_tbl[(int)app.have_item_list2[descIdx] * 2 + rate], (int)app.have_item_list2[descIdx]), 480, 15 + rate * 26, 9);
					rate++;
				}
			}
		}
		else if ((int)app.have_item_list_max > 0 && app.menu_pos_spd_x == 0 && ((m_mode != 4 && app.selSys == 1) || (m_mode == 4 && (int)app.selPos == 1)))
		{
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			// Values below 999 are skill numbers; larger values are combination entries, described
			// only in mode 17.
			if ((int)app.have_item_list[app.itemIdx] < 999)
			{
				skillNo = (int)app.have_item_list[app.itemIdx];
				if ((int)app.koudou_nyuuryoku_idx != 0)
				{
					if ((int)app.main_koudou_data[0, 1] == 3)
					{
						skillNo = this.gattai_magic_chk(app, (int)app.have_item_list[app.itemIdx], (int)app.main_koudou_data[0, 3]);
					}
					else
					{
						skillNo = (int)app.have_item_list[app.itemIdx];
					}
					// For a skill in 48 to 71 this writes action row 1 with the shown character
					// and the highlighted entry, even during drawing.
					if (skillNo >= 48 && skillNo < 72)
					{
						app.main_koudou_data[1, 0] = app.show_chr;
						app.main_koudou_data[1, 3] = app.have_item_list[app.itemIdx];
					}
				}
				if (skillNo >= 48 && skillNo < 72 && app.scr_hensu[4238 + (skillNo - 48)] == 0)
				{
					this.drawString_sub(app, "？？？？？？？？？？？？", 480, 15, 9);
				}
				else
				{
					rate = 0;
					while (rate < 2)
					{
						this.drawString_sub(app, this.skl_setumei_chk(app, chrNo, gameSystem.skill_setumei_tbl[skillNo * 2 + rate], skillNo), 480, 15 + rate * 26, 9);
						rate++;
					}
				}
			}
			else if (m_mode == 17)
			{
				// Entry (value - 999 - 48) indexes a pair in gattai_magic_ptn_tbl; both
				// names are joined with "ｘ".
				this.drawString_sub(app, gameSystem.skill_name_tbl[(int)this.gattai_magic_ptn_tbl[(app.have_item_list[app.itemIdx] - 999 - 48) * 2]] + "ｘ" + gameSystem.skill_name_tbl[(int)this.gattai_magic_ptn_tbl[(app.have_item_list[app.itemIdx] - 999 - 48) * 2 + 1]], 480, 28, 9);
			}
		}
		// List style: 0 when active with focus, 1 when focus is elsewhere, 2 when inactive.
		idx = 0;
		if (listActive == 0)
		{
			idx = 2;
		}
		else if ((m_mode != 4 && m_mode != 14 && app.selSys != 1) || (m_mode == 4 && (int)app.selPos != 1) || (m_mode == 14 && (int)app.selOptSta != 0))
		{
			idx = 1;
		}
		if (m_mode == 16)
		{
			// Cursor -1 while selPos is 0.
			int curIdx = (int)((app.selPos != 0) ? app.itemIdx : -1);
			this.item_list_draw2(app, 77, 196, 400, 72, 403, 75, app.have_item_list2, gameSystem.skill_name_tbl, (int)app.itemIdxSta, pageItems, (int)app.have_item_list_max2, 2, curIdx, 0, listMode, btlFlg, KEY_DIR_7);
		}
		else if (m_mode != 1 || (int)app.selBtl != 99)
		{
			this.item_list_draw2(app, 77, 196 + listOfsY, 400, 72, 403, 75, app.have_item_list, gameSystem.skill_name_tbl, (int)app.itemIdxSta, pageItems, (int)app.have_item_list_max, 2, (int)app.itemIdx, idx, listMode, btlFlg, KEY_DIR_7);
		}
		else
		{
			// With selBtl 99 the list ignores listOfsY.
			this.item_list_draw2(app, 77, 196, 400, 72, 403, 75, app.have_item_list, gameSystem.skill_name_tbl, (int)app.itemIdxSta, pageItems, (int)app.have_item_list_max, 2, (int)app.itemIdx, idx, listMode, btlFlg, KEY_DIR_7);
		}
		// The arrow needs more entries than one page and focus on the list in the current mode.
		if ((m_mode != 16 && (int)app.have_item_list_max > pageItems) || (m_mode == 16 && (int)app.have_item_list_max2 > pageItems))
		{
			if ((m_mode == 14 && (app.selAsk != 0 || app.selEqu != 0)) || ((m_mode == 0 && app.selSys == 1) || ((m_mode == 4 && (int)app.selPos == 1) || (m_mode == 1 && app.selSys == 1) || m_mode == 16 || m_mode == 17)))
			{
				this.menu_allow_draw(app, 10, 892, 288 + listOfsY);
			}
		}
	}

	/// <summary>
	/// Example: skill 10 falls in row 0, gives 81, then becomes 79, or 80 when btl_com_dat_get
	/// returns 2; skill 72 matches no row and returns -1.
	/// </summary>
	private int get_skill_icon(GameLib app, int skill_no)
	{
		int result = -1;
		for (int i = 0; i < this.skill_icon_idx_tbl.GetLength(0); i++)
		{
			if (skill_no >= this.skill_icon_idx_tbl[i, 1] && skill_no < this.skill_icon_idx_tbl[i, 2])
			{
				result = this.skill_icon_idx_tbl[i, 0];
				break;
			}
		}
		// Table icons are remapped to the patterns actually drawn.
		if (result == 81)
		{
			result = 79;
			if (this.btl_com_dat_get(app, skill_no) == 2)
			{
				result = 80;
			}
		}
		else if (result == 354)
		{
			result = 51;
			if (this.btl_com_dat_get(app, skill_no) == 2)
			{
				result = 52;
			}
		}
		return result;
	}

	/// <summary>
	/// Counts scr_hensu[430] to [435] holding 0 or more.
	/// </summary>
	private int player_num_get(GameLib app)
	{
		int count = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[430 + i] >= 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Counts all six formation slots at 0 or more; the next two counters instead count values
	/// other than -1, so a value below -1 is counted there but not here.
	/// </summary>
	private int tairetu_num_get(GameLib app)
	{
		int count = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[1211 + i] >= 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Formation slots 0 to 2.
	/// </summary>
	private int leader_num_get(GameLib app)
	{
		int count = 0;
		for (int i = 0; i < 3; i++)
		{
			if (app.scr_hensu[1211 + i] != -1)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Formation slots 3 to 5.
	/// </summary>
	private int sub_num_get(GameLib app)
	{
		int count = 0;
		for (int i = 3; i < 6; i++)
		{
			if (app.scr_hensu[1211 + i] != -1)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Marks the item when it is equipped or not allowed for chr; otherwise prints the stat gains
	/// and losses from equipping item abs(i_idx).
	/// </summary>
	private void soubi_para_draw(GameLib app, int chr, int i_idx, int x, int y, int mode)
	{
		int newVal;
		int curItem;
		int curSub = 0;
		int slot = -1;
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		int item = this.abs(i_idx);
		// A mode of 180 or more carries a slot number and is treated as mode 0.
		if (mode >= 180)
		{
			slot = mode - 180;
			mode = 0;
		}
		// Mode 2 matches three consecutive equip slots, other modes one slot, and mode 0 never
		// shows the label.
		if ((item == app.scr_hensu[this.soubi_idx_tbl[mode] + chr] && mode != 0 && mode != 2) || (mode == 2 && (item == app.scr_hensu[this.soubi_idx_tbl[mode] + chr] || item == app.scr_hensu[this.soubi_idx_tbl[mode + 1] + chr] || item == app.scr_hensu[this.soubi_idx_tbl[mode + 2] + chr])))
		{
			this.__setColor(app, 16776960);
			this.setHutiColor(app, 0);
			this.drawString_sub(app, "装備中", x + 65, y + 38, 5);
		}
		else if ((this.item_dat_tbl[item][3] & 1 << chr) == 0 && (this.item_dat_tbl[item][0] & 260) == 0)
		{
			this.draw_ptn(app, 95, x + 65 - 33, y + 48 - 33);
		}
		else if ((chr < 5 && (this.item_dat_tbl[item][0] & 256) != 0) || (chr >= 5 && (this.item_dat_tbl[item][0] & 7) != 0))
		{
			this.draw_ptn(app, 95, x + 65 - 33, y + 48 - 33);
		}
		else if ((this.item_dat_tbl[item][0] & 260) == 0)
		{
			this.setFont(0, 18);
			// Snapshot of the stats before the trial equip; each one is compared after it.
			int oldAtk = this.get_equ_wep_atk(app, chr, 0);
			int oldDef = app.scr_hensu[651 + chr] + app.scr_hensu[731 + chr] + app.scr_hensu[1105 + chr] + app.scr_hensu[1137 + chr];
			// Worn values 180 and up add amr_def_tbl[value - 180].
			if (app.scr_hensu[683 + chr] >= 180)
			{
				oldDef += (int)this.amr_def_tbl[app.scr_hensu[683 + chr] - 180];
			}
			int oldSpd = app.scr_hensu[667 + chr] + app.scr_hensu[739 + chr] + app.scr_hensu[1113 + chr];
			int oldInt = app.scr_hensu[659 + chr] + app.scr_hensu[747 + chr] + app.scr_hensu[1121 + chr];
			int oldHp = this.sint_get2(app, app.scr_hensu, 563 + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, 707 + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, 883 + chr, 1300 + chr);
			curItem = app.scr_hensu[this.soubi_idx_tbl[mode] + chr];
			if (mode == 0)
			{
				curSub = app.scr_hensu[1855 + chr];
				// Rebuilds the item from the slot word: low byte plus 100 in the low bits, next
				// byte in bits 16 to 23. 0x0305 gives (3 << 16) | 105 = 196713.
				if (item != 9999 && slot != -1)
				{
					item = app.scr_hensu[1860 + slot] & 255;
					item = ((app.scr_hensu[1860 + slot] >> 8 & 255) << 16) | ((item & 255) + 100);
				}
			}
			// Trial equip, which the restore at the end undoes, so the stats read between the two
			// calls are the new ones.
			this.item_soubi_sub(app, mode, item, chr, -1, 1, 1);
			int row = 0;
			int diff;
			int keta;
			newVal = this.get_equ_wep_atk(app, chr, 0);
			// ATK is printed even when unchanged if this mode's slot base is 675; DEF likewise at
			// 683.
			if (newVal - oldAtk != 0 || this.soubi_idx_tbl[mode] == 675)
			{
				diff = newVal - oldAtk;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = this.get_num_keta(app, diff);
				if (newVal < oldAtk)
				{
					// Red 0xFF0000 for a loss and cyan 0x00FFFF for a gain or no change. The sign
					// is placed 9 pixels per digit left of x + 68.
					this.__setColor(app, 16711680);
					this.drawString_sub(app, "-", x + 5 + 63 - keta * 9, y + 5, 8);
				}
				else
				{
					this.__setColor(app, 65535);
					this.drawString_sub(app, "+", x + 5 + 63 - keta * 9, y + 5, 8);
				}
				this.draw_kazu_str_sub(app, diff, 1, x + 5 + 63, y + 5, 0, 8, 9);
				// A rebuilt slot item with a nonzero high byte is at least 65536, so it gets the
				// STR and VIT labels.
				if (item < 228)
				{
					this.drawString_sub(app, "ATK", x + 5, y + 5, 8, 9);
				}
				else
				{
					this.drawString_sub(app, "STR", x + 5, y + 5, 8, 9);
				}
				row++;
			}
			newVal = app.scr_hensu[651 + chr] + app.scr_hensu[731 + chr] + app.scr_hensu[1105 + chr] + app.scr_hensu[1137 + chr];
			if (app.scr_hensu[683 + chr] >= 180)
			{
				newVal += (int)this.amr_def_tbl[app.scr_hensu[683 + chr] - 180];
			}
			if (newVal - oldDef != 0 || this.soubi_idx_tbl[mode] == 683)
			{
				diff = newVal - oldDef;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = this.get_num_keta(app, diff);
				if (newVal < oldDef)
				{
					this.__setColor(app, 16711680);
					this.drawString_sub(app, "-", x + 5 + 63 - keta * 9, y + 5 + row * 18, 8);
				}
				else
				{
					this.__setColor(app, 65535);
					this.drawString_sub(app, "+", x + 5 + 63 - keta * 9, y + 5 + row * 18, 8);
				}
				this.draw_kazu_str_sub(app, diff, 1, x + 5 + 63, y + 5 + row * 18, 0, 8, 9);
				if (item < 228)
				{
					this.drawString_sub(app, "DEF", x + 5, y + 5 + row * 18, 8, 9);
				}
				else
				{
					this.drawString_sub(app, "VIT", x + 5, y + 5 + row * 18, 8, 9);
				}
				row++;
			}
			newVal = app.scr_hensu[667 + chr] + app.scr_hensu[739 + chr] + app.scr_hensu[1113 + chr];
			if (newVal - oldSpd != 0)
			{
				diff = newVal - oldSpd;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = this.get_num_keta(app, diff);
				if (newVal < oldSpd)
				{
					this.__setColor(app, 16711680);
					// SPD, INT and HP signs sit one pixel further left.
					this.drawString_sub(app, "-", x + 5 + 63 - keta * 9 - 1, y + 5 + row * 18, 8);
				}
				else
				{
					this.__setColor(app, 65535);
					this.drawString_sub(app, "+", x + 5 + 63 - keta * 9 - 1, y + 5 + row * 18, 8);
				}
				this.draw_kazu_str_sub(app, diff, 1, x + 5 + 63, y + 5 + row * 18, 0, 8, 9);
				this.drawString_sub(app, "SPD", x + 5, y + 5 + row * 18, 8, 9);
				row++;
			}
			newVal = app.scr_hensu[659 + chr] + app.scr_hensu[747 + chr] + app.scr_hensu[1121 + chr];
			if (newVal - oldInt != 0)
			{
				diff = newVal - oldInt;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = this.get_num_keta(app, diff);
				if (newVal < oldInt)
				{
					this.__setColor(app, 16711680);
					this.drawString_sub(app, "-", x + 5 + 63 - keta * 9 - 1, y + 5 + row * 18, 8);
				}
				else
				{
					this.__setColor(app, 65535);
					this.drawString_sub(app, "+", x + 5 + 63 - keta * 9 - 1, y + 5 + row * 18, 8);
				}
				this.draw_kazu_str_sub(app, diff, 1, x + 5 + 63, y + 5 + row * 18, 0, 8, 9);
				this.drawString_sub(app, "INT", x + 5, y + 5 + row * 18, 8, 9);
				row++;
			}
			newVal = this.sint_get2(app, app.scr_hensu, 563 + chr, 1284 + chr) + this.sint_get2(app, app.scr_hensu, 707 + chr, 1292 + chr) + this.sint_get2(app, app.scr_hensu, 883 + chr, 1300 + chr);
			if (newVal - oldHp != 0)
			{
				diff = newVal - oldHp;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = this.get_num_keta(app, diff);
				if (newVal < oldHp)
				{
					this.__setColor(app, 16711680);
					this.drawString_sub(app, "-", x + 5 + 63 - keta * 9 - 1, y + 5 + row * 18, 8);
				}
				else
				{
					this.__setColor(app, 65535);
					this.drawString_sub(app, "+", x + 5 + 63 - keta * 9 - 1, y + 5 + row * 18, 8);
				}
				this.draw_kazu_str_sub(app, diff, 1, x + 5 + 63, y + 5 + row * 18, 0, 8, 9);
				// HP is the last row, so row is not advanced.
				this.drawString_sub(app, "HP", x + 5, y + 5 + row * 18, 8, 9);
			}
			this.setFont(0, 20);
			// Restores the previous item; in mode 0 curSub goes into bits 16 to 23, and 9999 is
			// used when nothing was equipped.
			if (curItem >= 0)
			{
				if (mode == 0 && curSub > 0)
				{
					curItem = ((curSub & 255) << 16) | (curItem & 65535);
				}
				this.item_soubi_sub(app, mode, curItem, chr, -1, 1, 1);
			}
			else
			{
				this.item_soubi_sub(app, mode, 9999, chr, -1, 1, 1);
			}
		}
	}
}
