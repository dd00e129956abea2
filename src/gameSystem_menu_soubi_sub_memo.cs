/*
 * Draws and drives the equipment-swap item list and the two-tab quest memo menu for the gameSystem
 * partial class. soubi_param_draw shows a character's stats. While an item list is open, it equips
 * the highlighted candidate through item_soubi_sub, redraws the stats with +/- markers, and then
 * puts back the previous item. Each menu is a trio of ctrl, draw and ret delegates pushed with
 * add_menu and popped with kill_menu. The menus share cursor and list state on app: itemIdx,
 * itemIdxSta, have_item_list, have_item_list_max and genCnt.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Draws five stat boxes (STR, VIT, INT, SPD, HP) plus ATK and DEF for chr, remembering each
	/// value in array3. For party members (chr &lt; 5) with an open candidate list, it then
	/// recomputes every value with the candidate equipped and draws the new value beside the old
	/// one.
	/// </summary>
	private void soubi_param_draw(gameSystem.GameLib app, int x, int y, int chr)
	{
		int num;
		int num2;
		int num3;
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		// Rows 0 to 3 belong to STR, VIT, INT and SPD. Each stat is the sum of scr_hensu at the
		// row's three offsets plus chr.
		int[][] array = new int[][]
		{
			new int[]
			{
				635,
				723,
				1097
			},
			new int[]
			{
				651,
				731,
				1105
			},
			new int[]
			{
				659,
				747,
				1121
			},
			new int[]
			{
				667,
				739,
				1113
			},
			new int[]
			{
				563
			}
		};
		string[] array2 = new string[]
		{
			"STR",
			"VIT",
			"INT",
			"SPD",
			"HP"
		};
		// Holds the values drawn first: indices 0 to 4 are the five stats, 6 is ATK and 7 is DEF.
		// The preview pass compares against these.
		int[] array3 = new int[8];
		this.__setColor(app, 16777215);
		this.setShadowColor(app, 0);
		for (int i = 0; i < 5; i++)
		{
			// HP sits on the second row at x+150, and its box is 10 pixels wider. num3 also pushes
			// HP's number 10 pixels right.
			if (i == 4)
			{
				num = x + 150;
				num2 = y + 42;
				num3 = 10;
			}
			else
			{
				// The first four boxes sit on the top row, 194 apart. For example, i = 2 gives
				// x+448.
				num = x + 60 + i * 194;
				num2 = y + 10;
				num3 = 0;
			}
			this.window_draw(app, num, num2, 174 + num3, 28, 512, 0, 100);
			this.drawString_sub(app, array2[i], num + 10, num2 + 5, 8, 10);
			if (chr < 5)
			{
				if (i == 4)
				{
					num4 = this.chr_para_get(app, chr, 8);
				}
				else
				{
					// Example for chr = 1, i = 0: scr_hensu[636] + scr_hensu[724] +
					// scr_hensu[1098], capped at 9999.
					num4 = app.scr_hensu[array[i][0] + chr] + app.scr_hensu[array[i][1] + chr] + app.scr_hensu[array[i][2] + chr];
					if (num4 > 9999)
					{
						num4 = 9999;
					}
				}
			}
			else if (i == 4)
			{
				// For chr >= 5 the values come from otomon_para_get. The index is read at
				// scr_hensu[409 + chr - 5], and the parameter number is 1 for HP or 3+i (3 to 6)
				// for the other stats.
				int tairetu_idx = app.scr_hensu[409 + (chr - 5)];
				int num7 = 1;
				int tairetu_chr = app.scr_hensu[1211 + this.btl_tairetu_idx_get2(app, chr) - 3];
				num4 = this.otomon_para_get(app, tairetu_idx, num7, tairetu_chr);
			}
			else
			{
				int tairetu_idx2 = app.scr_hensu[409 + (chr - 5)];
				int num7 = 3 + i;
				int tairetu_chr = app.scr_hensu[1211 + this.btl_tairetu_idx_get2(app, chr) - 3];
				num4 = this.otomon_para_get(app, tairetu_idx2, num7, tairetu_chr);
			}
			array3[i] = num4;
			int kazu = num4;
			int ichi = 1;
			int num8 = num + 83 + num3;
			int keta_jan = 0;
			int num9 = 8;
			int ofs_x = 10;
			this.draw_kazu_str_sub(app, kazu, ichi, num8, num2 + 5, keta_jan, num9, ofs_x);
		}
		this.window_draw(app, x + 150 + 203, y + 42, 184, 28, 512, 0, 100);
		this.drawString_sub(app, "ATK", x + 150 + 10 + 203, y + 42 + 5, 8, 10);
		// Party members get ATK from get_equ_wep_atk. Others reuse their STR value.
		if (chr < 5)
		{
			num5 = this.get_equ_wep_atk(app, chr, 0);
		}
		else
		{
			num5 = array3[0];
		}
		array3[6] = num5;
		int kazu2 = num5;
		int ichi2 = 1;
		int num10 = x + 160 + 203 + 80;
		int num11 = y + 42 + 5;
		int keta_jan2 = 0;
		int num12 = 8;
		int ofs_x2 = 10;
		this.draw_kazu_str_sub(app, kazu2, ichi2, num10, num11, keta_jan2, num12, ofs_x2);
		this.window_draw(app, x + 150 + 406, y + 42, 184, 28, 512, 0, 100);
		this.drawString_sub(app, "DEF", x + 150 + 10 + 406, y + 42 + 5, 8, 10);
		if (chr < 5)
		{
			// DEF adds a fourth term at 1137+chr to the three VIT offsets. If the value at 683+chr
			// is 180 or more, amr_def_tbl[value-180] is added too; for example, 183 adds
			// amr_def_tbl[3].
			num6 = app.scr_hensu[651 + chr] + app.scr_hensu[731 + chr] + app.scr_hensu[1105 + chr] + app.scr_hensu[1137 + chr];
			if (app.scr_hensu[683 + chr] >= 180)
			{
				num6 += (int)this.amr_def_tbl[app.scr_hensu[683 + chr] - 180];
			}
		}
		else
		{
			num6 = array3[1];
		}
		array3[7] = num6;
		int kazu3 = num6;
		int ichi3 = 1;
		int num13 = x + 160 + 80 + 406;
		int num14 = y + 42 + 5;
		int keta_jan3 = 0;
		int num15 = 8;
		int ofs_x3 = 10;
		this.draw_kazu_str_sub(app, kazu3, ichi3, num13, num14, keta_jan3, num15, ofs_x3);
		// The preview needs a party member, a non-empty list, an open selection and no horizontal
		// menu offset. num16 keeps the item currently in the slot so it can be put back
		// afterwards.
		if (chr < 5 && app.have_item_list_max > 0 && app.show_equ_sel != 0 && app.menu_pos_add_x == 0)
		{
			int num16 = app.scr_hensu[this.soubi_idx_tbl[(int)app.selEqu] + chr];
			int num17 = (int)app.have_item_list[app.itemIdx];
			if (app.selEqu == 0)
			{
				// For slot 0, num5 keeps scr_hensu[1855+chr] for the restore step. The candidate
				// id is repacked: bits 8 to 15 of scr_hensu[1860+item] move to bits 16 to 23, and
				// the low byte plus 100 goes in the low bits. For example, 0x0305 gives (3 << 16)
				// | 105.
				num5 = app.scr_hensu[1855 + chr];
				if (num17 != 9999)
				{
					num17 = (short)(app.scr_hensu[1860 + (int)app.have_item_list[app.itemIdx]] & 255);
					num17 = ((short)(app.scr_hensu[1860 + (int)app.have_item_list[app.itemIdx]] >> 8 & 255) & 255) << 16 | (num17 & 255) + 100;
				}
			}
			// Temporarily equips the candidate, so the values computed below already include it.
			this.item_soubi_sub(app, (int)app.selEqu, num17, app.scr_hensu[1211 + (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr]], -1, 1, 1);
			for (int i = 0; i < 5; i++)
			{
				if (i == 4)
				{
					num = x + 150;
					num2 = y + 42;
					num3 = 10;
					num4 = this.chr_para_get(app, chr, 8);
				}
				else
				{
					num = x + 60 + i * 194;
					num2 = y + 10;
					num3 = 0;
					num4 = app.scr_hensu[array[i][0] + chr] + app.scr_hensu[array[i][1] + chr] + app.scr_hensu[array[i][2] + chr];
					if (num4 > 9999)
					{
						num4 = 9999;
					}
				}
				// The sign marker uses color 65535 with "+" when the value rises, 16711680 with
				// "-" when it falls, and white "+" when it is unchanged.
				int num18 = num4 - array3[i];
				if (num18 > 0)
				{
					this.__setColor(app, 65535);
					this.drawString_sub(app, "+", num + 103 + num3, num2 + 5, 8);
				}
				else if (num18 < 0)
				{
					this.__setColor(app, 16711680);
					this.drawString_sub(app, "-", num + 103 + num3, num2 + 5, 8);
				}
				else
				{
					this.__setColor(app, 16777215);
					this.drawString_sub(app, "+", num + 103 + num3, num2 + 5, 8);
				}
				// para_num_str_draw gets both the new value and the stored old value.
				this.para_num_str_draw(app, num4, array3[i], num + 153 + num3, num2 + 5, 0, 8, 10);
			}
			num = x + 160 + 203;
			num2 = y + 42;
			num4 = this.get_equ_wep_atk(app, chr, 0);
			int num19 = num4 - array3[6];
			if (num19 > 0)
			{
				this.__setColor(app, 65535);
				this.drawString_sub(app, "+", num + 103, num2 + 5, 8);
			}
			else if (num19 < 0)
			{
				this.__setColor(app, 16711680);
				this.drawString_sub(app, "-", num + 103, num2 + 5, 8);
			}
			else
			{
				this.__setColor(app, 16777215);
				this.drawString_sub(app, "+", num + 103, num2 + 5, 8);
			}
			this.para_num_str_draw(app, num4, array3[6], num + 153, num2 + 5, 0, 8, 10);
			num = x + 160 + 406;
			num2 = y + 42;
			num4 = app.scr_hensu[651 + chr] + app.scr_hensu[731 + chr] + app.scr_hensu[1105 + chr] + app.scr_hensu[1137 + chr];
			if (app.scr_hensu[683 + chr] >= 180)
			{
				num4 += (int)this.amr_def_tbl[app.scr_hensu[683 + chr] - 180];
			}
			int num20 = num4 - array3[7];
			if (num20 > 0)
			{
				this.__setColor(app, 65535);
				this.drawString_sub(app, "+", num + 103, num2 + 5, 8);
			}
			else if (num20 < 0)
			{
				this.__setColor(app, 16711680);
				this.drawString_sub(app, "-", num + 103, num2 + 5, 8);
			}
			else
			{
				this.__setColor(app, 16777215);
				this.drawString_sub(app, "+", num + 103, num2 + 5, 8);
			}
			this.para_num_str_draw(app, num4, array3[7], num + 153, num2 + 5, 0, 8, 10);
			// Restores the previous item. For slot 0, the saved low byte of num5 goes back into
			// bits 16 to 23 over the low 16 bits of num16. An empty slot (num16 < 0) is restored
			// by passing 9999, the list's "remove equipment" entry.
			if (num16 >= 0)
			{
				if (app.selEqu == 0)
				{
					num16 = ((num5 & 255) << 16 | ((int)(num16 & 65535)) & 65535);
				}
				this.item_soubi_sub(app, (int)app.selEqu, num16, app.scr_hensu[1211 + (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr]], -1, 1, 1);
			}
			else
			{
				this.item_soubi_sub(app, (int)app.selEqu, 9999, app.scr_hensu[1211 + (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr]], -1, 1, 1);
			}
		}
	}

	/// <summary>
	/// Handles back in three stages, stopping after the first that applies. First, if either bit of
	/// 655360 is set in mnuFlg, it clears those bits. Next, if a candidate list is open, it closes
	/// it and resets the slot cursor over 6 slots. Otherwise it leaves the equipment screen: it
	/// restores the party order from keep_chr_narabi into scr_hensu[430..435], recounts players and
	/// pops the menu.
	/// </summary>
	private void menu_soubi_ret(gameSystem.GameLib app)
	{
		if ((app.mnuFlg & 655360) != 0)
		{
			app.mnuFlg &= -655361;
			return;
		}
		if (app.show_equ_sel != 0)
		{
			app.show_equ_sel = 0;
			this.sel_ctrl_init(app, 0, (int)app.selEqu, 6);
			return;
		}
		app.sftKeyChg2 = 0;
		app.genCnt = 0;
		this.image_delete(app, 4);
		app.sub_cock_draw_cancel_flg = 0;
		app.show_chr_sel = 0;
		this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
		this.otomon_hp_mp_max_reset(app, -1);
		for (int i = 0; i < 6; i++)
		{
			app.scr_hensu[430 + i] = (short)app.keep_chr_narabi[i];
		}
		app.player_max = (sbyte)this.player_num_get(app);
		kill_menu();
	}

	/// <summary>
	/// Linear search for chr in tairetu_narabi_idx_tbl that returns its position. A value not found
	/// also returns 0, which is the same as a match at position 0.
	/// </summary>
	private int narabi_idx_get(gameSystem.GameLib app, int chr)
	{
		int result = 0;
		for (int i = 0; i < this.tairetu_narabi_idx_tbl.Length; i++)
		{
			if ((int)this.tairetu_narabi_idx_tbl[i] == chr)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Resets the list cursor and builds the candidate list for slot selEqu of the party member at
	/// scr_hensu[1211 + table[show_chr]]. It then pushes this submenu's three delegates.
	/// </summary>
	private void menu_soubi_sub_init(gameSystem.GameLib app)
	{
		app.joy_wait = 5L;
		app.itemIdx = (sbyte)0;
		app.itemIdxSta = (sbyte)0;
		app.genCnt = 0;
		app.show_equ_sel = 1;
		this.soubi_list_set(app, app.scr_hensu[1211 + (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr]], (int)app.selEqu);
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		this.add_menu(new gameSystem.Delegate(this.menu_soubi_sub_ctrl), new gameSystem.Delegate(this.menu_soubi_sub_draw), new gameSystem.Delegate(this.menu_soubi_sub_ret));
	}

	/// <summary>
	/// num becomes the first index of the last page of 8. If the count is an exact multiple of 8,
	/// it steps back one page: 13 items gives 8, and 16 items gives 8, not 16.
	/// </summary>
	private void menu_soubi_sub_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = 0;
		num = app.have_item_list_max / 8 * 8;
		if (num == app.have_item_list_max)
		{
			num -= 8;
		}
		// menu_flick_chk results 2 and 3 jump to the first and last page. A touched page tab n
		// means page n-1. Touching the current page's tab only resets the touch state.
		int num3 = this.menu_flick_chk(app, (int)app.itemIdxSta, num);
		if (num3 == 0)
		{
			num3 = this.page_window_touch_ctrl(app, 480, 210, 28, 36, (app.have_item_list_max + 8 - 1) / 8, (int)(app.itemIdxSta / 8));
			if (num3 > 0)
			{
				if (num3 - 1 != (int)(app.itemIdxSta / 8))
				{
					this.snd_req_sub(app, 24, 1);
					this.menu_flick_set(app, num3 - 1, (int)app.itemIdxSta, 8, 0);
				}
				else
				{
					this.page_window_touch_init(app);
				}
			}
		}
		else if (num3 == 2)
		{
			this.menu_flick_set(app, 0, (int)app.itemIdxSta, 8, 1);
		}
		else if (num3 == 3)
		{
			this.menu_flick_set(app, num / 8, (int)app.itemIdxSta, 8, 1);
		}
		if (num3 == 0)
		{
			// A released shortcut key selects entry (key index + itemIdxSta). Releasing it on the
			// already-selected entry confirms, just like the button bit 1024.
			if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 4177920L) != 0L)
			{
				num = this.get_sc_key_idx(app.joyOldOffTrg & 4177920L) + (int)app.itemIdxSta;
				if ((int)app.itemIdx != num)
				{
					this.snd_req_sub(app, 23, 1);
					app.itemIdx = (sbyte)num;
				}
				else
				{
					num2 = 1;
				}
			}
			if ((app.joyTrg & 1024L) != 0L || num2 != 0)
			{
				int num4 = app.scr_hensu[1211 + (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr]];
				// The equip goes ahead only with a non-empty list and when one of these holds: the
				// remove entry 9999, slot 0 or 1, item_dat_tbl[item][2] nonzero, chr_soubi_chk
				// returning 0, or the item already in the slot.
				if (app.have_item_list_max > 0 && (app.have_item_list[(int)app.itemIdx] == 9999 || (int)app.selEqu < 2 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] != 0 || this.chr_soubi_chk(app, this.btl_tidx_get(app, num4), (int)app.have_item_list[(int)app.itemIdx]) == 0 || app.scr_hensu[this.soubi_idx_tbl[(int)app.selEqu] + num4] == (int)app.have_item_list[(int)app.itemIdx]))
				{
					this.snd_req_sub(app, 24, 1);
					num = (int)app.have_item_list[(int)app.itemIdx];
					// Slot 0 ids are repacked the same way as in soubi_param_draw before
					// equipping.
					if (app.selEqu == 0 && num != 9999)
					{
						num = (short)(app.scr_hensu[1860 + (int)app.have_item_list[(int)app.itemIdx]] & 255);
						num = ((short)(app.scr_hensu[1860 + (int)app.have_item_list[(int)app.itemIdx]] >> 8 & 255) & 255) << 16 | (num & 255) + 100;
					}
					// If the item being replaced (id > 100) has 69 in either of the first two
					// soubi_kouka_tbl columns for id-100, bit 16384 of scr_hensu[1201+chr] is
					// cleared and scr_hensu[1190+chr] is zeroed before the swap.
					if (app.scr_hensu[this.soubi_idx_tbl[(int)app.selEqu] + num4] > 100 && (this.soubi_kouka_tbl[app.scr_hensu[this.soubi_idx_tbl[(int)app.selEqu] + num4] - 100][0] == 69 || this.soubi_kouka_tbl[app.scr_hensu[this.soubi_idx_tbl[(int)app.selEqu] + num4] - 100][1] == 69))
					{
						app.scr_hensu[1201 + num4] &= -16385;
						app.scr_hensu[1190 + num4] = 0;
					}
					this.item_soubi(app, (int)app.selEqu, num, num4, -1, 0);
					this.soubi_list_set(app, num4, (int)app.selEqu);
					// After equipping, the list is rebuilt and the HP value chr_para_get(…, 8) is
					// written back through sint_set2. The otomon values are then reset, and the
					// submenu pops back to slot selection.
					this.sint_set2(app, app.scr_hensu, 555 + num4, 1276 + num4, this.chr_para_get(app, num4, 8));
					this.otomon_hp_mp_max_reset(app, -1);
					this.otomon_hp_mp_reset(app, -1);
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.show_equ_sel = 0;
					app.joy_wait = 5L;
					kill_menu();
				}
			}
			else
			{
				// Normal cursor movement over two columns. If item_csr_ctrl3 did not move it,
				// joyCnt bit 1 jumps 6 entries ahead and steps back by 2 until in range: 3 with 7
				// items goes 9, 7, 5. Bit 8 goes to the page start in the same column.
				num = (int)app.itemIdx;
				this.item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
				if (num == (int)app.itemIdx)
				{
					if ((app.joyCnt & 1L) != 0L)
					{
						app.itemIdx += 6;
						while ((int)app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx -= 2;
						}
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						app.itemIdx = (sbyte)(app.itemIdxSta + app.itemIdx % 2);
					}
					if (num != (int)app.itemIdx)
					{
						this.snd_req_sub(app, 23, 1);
					}
				}
			}
		}
		// After a flick scroll, a pending jump sets both the page start and the cursor. Otherwise
		// the cursor moves by the same amount as the page start, then is clamped to the last item.
		num = (int)app.itemIdxSta;
		if (this.menu_flick_ctrl(app, ref app.itemIdxSta, 8) != 0)
		{
			if (app.menu_flick_jump_idx >= 0)
			{
				app.itemIdx = (app.itemIdxSta = (sbyte)app.menu_flick_jump_idx);
				if (app.menu_flick_jump_csr >= 0)
				{
					app.itemIdx = (sbyte)app.menu_flick_jump_csr;
				}
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
			else
			{
				app.itemIdx += (sbyte)((int)app.itemIdxSta - num);
			}
			if ((int)app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx = (sbyte)(app.have_item_list_max - 1);
			}
		}
	}

	/// <summary>
	/// Draws the frame windows, the party status, the page indicator (ceil(count/8) pages) and the
	/// two-column list. It also draws the highlighted item's description and the stat preview.
	/// </summary>
	private void menu_soubi_sub_draw(gameSystem.GameLib app)
	{
		int num;
		num = app.scr_hensu[1211 + (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr]];
		this.window_draw(app, 0, 0, 960, 78, 1, 0, 100);
		this.window_draw(app, 44, 10, 872, 54, 16, 0, 100);
		this.window_draw(app, 40, 100, 880, 435, 32, 0, 100);
		this.window_draw(app, 40, 100, 880, 80, 2048, 0, 100);
		this.window_draw(app, 0, 530, 960, 110, 4, 2, 100);
		this.party_stat_draw(app, (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr], (int)this.tairetu_narabi_idx_tbl[(int)app.show_chr], 2, 0, 0, 1);
		if (app.menu_flick_jump_idx >= 0)
		{
			this.page_window_draw(app, 480, 183, 28, 36, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960);
		}
		else
		{
			this.page_window_draw(app, 480, 183, 28, 36, (app.have_item_list_max + 8 - 1) / 8, (int)(app.itemIdxSta / 8), (int)app.menu_pos_add_x, 960);
		}
		this.drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		this.item_list_draw2(app, 77, 210, 400, 76, 403, 80, app.have_item_list, item_nam_tbl, (int)app.itemIdxSta, 8, app.have_item_list_max, 2, (int)app.itemIdx, 0, 5, 0, 14);
		// Scroll arrows appear only when the list has more than one page.
		if (app.have_item_list_max > 8)
		{
			this.menu_allow_draw(app, 10, 892, 288);
		}
		if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
		{
			int num4 = (int)app.have_item_list[(int)app.itemIdx];
			// Slot 0 descriptions use the low byte of scr_hensu[1860+item] plus 100 as the index.
			// Each item has two lines at index*2 and index*2+1; for example, 105 uses entries 210
			// and 211.
			if (app.selEqu == 0 && num4 != 9999)
			{
				num4 = (short)(app.scr_hensu[1860 + (int)app.have_item_list[(int)app.itemIdx]] & 255) + 100;
			}
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			if (num4 != 9999)
			{
				if (num4 >= 0 && num4 < 362)
				{
					for (int i = 0; i < 2; i++)
					{
						this.drawString_sub(app, this.get_quest_setumei_chg(app, item_setumei_tbl[(num4 << 1) + i]), 480, 15 + i * 26, 9);
					}
				}
			}
			else
			{
				// The 9999 entry shows a fixed text instead ("remove equipment").
				this.drawString_sub(app, "装備を外します", 480, 15, 9);
			}
		}
		this.soubi_param_draw(app, 40, 100, num);
	}

	/// <summary>
	/// Closes the candidate list without equipping anything.
	/// </summary>
	private void menu_soubi_sub_ret(gameSystem.GameLib app)
	{
		app.show_equ_sel = 0;
		kill_menu();
	}

	/// <summary>
	/// Opens the quest memo with the story tab. selOptSta 0 puts focus on the tab row and nonzero
	/// puts it on the quest list; the tab row starts focused only when icade_btn_on_cnt is
	/// positive.
	/// </summary>
	private void menu_memo_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;
		if (icade_btn_on_cnt > 0)
		{
			app.selOptSta = 0;
		}
		app.selPos = 0;
		app.menu_memo_jump = false;
		this.sel_ctrl_init(app, 1, (int)app.selOpt, 2);
		this.menu_quest_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		this.add_menu(new gameSystem.Delegate(this.menu_memo_ctrl), new gameSystem.Delegate(this.menu_memo_draw), new gameSystem.Delegate(this.menu_memo_ret));
	}

	private void menu_memo_ctrl(gameSystem.GameLib app)
	{
		// The history key saves the cursor, tab and list state into the Keep fields, marks the
		// jump, calls rireki_init and skips the rest of this frame.
		if ((app.joyOldOffTrg & 262144L) != 0L || Input_GetButtonDown(9))
		{
			app.itemIdxKeep3 = (int)app.itemIdx;
			app.selOptKeep = (int)app.selOpt;
			app.itemIdxStaKeep3 = (int)app.itemIdxSta;
			app.genFlgKeep = (sbyte)app.genFlg;
			app.genCntKeep = app.genCnt;
			app.itemIdxKeepFlag = true;
			app.menu_memo_jump = true;
			this.rireki_init(app);
			app.not_flip_cnt = 2;
			return;
		}
		// When a saved state exists, the next call restores it, ends the jump and clears bit 32 of
		// sys_window_flg.
		if (app.itemIdxKeepFlag)
		{
			app.itemIdx = (sbyte)app.itemIdxKeep3;
			app.selOpt = (sbyte)app.selOptKeep;
			app.itemIdxSta = (sbyte)app.itemIdxStaKeep3;
			app.genFlg = (sbyte)app.genFlgKeep;
			app.genCnt = app.genCntKeep;
			app.itemIdxKeepFlag = false;
			app.menu_memo_jump = false;
			app.not_key_zero_cnt_time = 0;
			this.shared_data.sys_window_flg &= -33;
		}
		if (app.menu_memo_jump)
		{
			return;
		}
		int num = 0;
		int num2 = (int)app.selOpt;
		long joyCnt = app.joyCnt;
		// A tab shortcut key maps to tab (key index - 1). Switching tabs resets the selection
		// control, and num = 1 marks the change for the rest of this call.
		if ((joyCnt & 1225L) == 0L && (app.joyTrg & 229376L) != 0L)
		{
			int num3 = this.get_sc_key_idx(app.joyTrg & 229376L) - 1;
			if (num3 != (int)app.selOpt)
			{
				this.snd_req_sub(app, 24, 1);
				app.selOpt = (sbyte)num3;
				this.sel_ctrl_sub_init(app, 1, (int)app.selOpt, 2, 1, 1);
				num = 1;
				app.selOptSta = 1;
			}
		}
		if (app.selOptSta == 0 || num != 0)
		{
			// joyCnt bits 1 or 8 move focus into the list; selPos is 2 for bit 1 and 1 for bit 8.
			if ((app.joyCnt & 9L) != 0L)
			{
				app.selOptSta = 1;
				app.selPos = (((app.joyCnt & 1L) == 0L) ? (short)1 : (short)2);
			}
			else if (num == 0)
			{
				app.selOpt = (sbyte)this.sel_ctrl(app);
			}
			// On a tab change, both delegate entries call menu_quest_init, which reads selSys to
			// build the right list.
			if (num2 != (int)app.selOpt)
			{
				app.selSys = app.selOpt;
				new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(this.menu_quest_init),
					new gameSystem.Delegate(this.menu_quest_init)
				}[(int)app.selSys](app);
				app.sub_cock_draw_cancel_flg = 1;
			}
			if (app.selOptSta != 0)
			{
				// List focus is refused, returning to the tabs, when the story tab has at most one
				// entry or the other tab has none.
				if ((app.have_item_list_max <= 1 && app.selOpt == 0) || (app.have_item_list_max < 1 && app.selOpt == 1))
				{
					app.selOptSta = 0;
				}
				else if (num == 0)
				{
					this.snd_req_sub(app, 23, 1);
				}
			}
			return;
		}
		this.menu_quest_ctrl(app);
	}

	/// <summary>
	/// While a history jump is active, the saved cursor values are swapped into app just for
	/// drawing. The live values are put back at the end, so the state this frame started with is
	/// kept.
	/// </summary>
	private void menu_memo_draw(gameSystem.GameLib app)
	{
		int num = (int)app.itemIdx;
		int genCnt = app.genCnt;
		int num2 = (int)app.itemIdxSta;
		string[] menu_name = new string[]
		{
			"ストーリークエスト",
			"サブクエスト"
		};
		if (app.menu_memo_jump)
		{
			app.itemIdxSta = (sbyte)app.itemIdxStaKeep3;
			app.itemIdx = (sbyte)app.itemIdxKeep3;
			app.genCnt = app.genCntKeep;
		}
		this.setClipPush();
		this.setClip(0, 0, 960, 640);
		this.window_draw(app, 0, 560, 960, 110, 1048580, 2, 100);
		this.window_draw(app, 92, 108, 776, 432, 32, 2, 100);
		this.window_draw(app, 170, 153, 620, 236, 2048, 2, 100);
		this.window_draw(app, 190, 397, 580, 126, 2048, 2, 100);
		int num3 = this.draw_win_cur_area(app, 99, 442, 84, 78, 128, 100, 100, 18);
		this.draw_ptn_sub2(app, 71, 107 + num3, 447 + num3, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.drawLinePoly(188, 203, 772, 203, 0, 13812368, 0);
		this.drawLinePoly(188, 204, 772, 204, 0, 13812368, 0);
		this.drawLinePoly(226, 440, 734, 440, 0, 13812368, 0);
		this.drawLinePoly(226, 441, 734, 441, 0, 13812368, 0);
		for (int i = 0; i < 2; i++)
		{
			int num4 = 185 + i * 310;
			int num5 = 54;
			int bright = 100;
			int num6 = 256;
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			// The selected tab gets window flag 16384 and color 16776960. It pulses in brightness
			// only when sys_save[31] is set and focus is on the tabs.
			if (i == (int)app.selOpt)
			{
				if (app.sys_save[31] != 0 && app.selOptSta == 0)
				{
					bright = icade_col_par_get();
				}
				num6 |= 16384;
				this.__setColor(app, 16776960);
			}
			this.window_draw(app, num4, num5, 280, 54, num6, 2, bright);
			this.draw_ptn_sub2(app, 351, num4 + 12, num5 + 6, 80, 80, 0, 100, bright, 0, 0, 0, 0, 0, 0);
			this.drawString_sub(app, menu_name[i], num4 + 162, num5 + 22, 9);
			// Registers each tab as touch key 15 or 16 over its 280x54 box.
			this.sys_key_req(15 + i, num4, num5, 280, 54, 1, 2);
		}
		this.setClipPop();
		this.menu_quest_draw(app);
		if (app.menu_memo_jump)
		{
			app.itemIdx = (sbyte)num;
			app.genCnt = genCnt;
			app.itemIdxSta = (sbyte)num2;
		}
	}

	/// <summary>
	/// The main menu selection is re-initialized only when no world jump is pending; otherwise the
	/// menu background effect waits 2 frames. Both paths clear the flags and pop this menu.
	/// </summary>
	private void menu_memo_ret(gameSystem.GameLib app)
	{
		if (app.world_jump_flg == 0)
		{
			this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
		}
		else
		{
			app.menu_bk_efe_wait = 2;
		}
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		app.world_jump_flg = 0;
		app.not_flip_cnt = 2;
		kill_menu();
	}

	/// <summary>
	/// Builds the list for tab selSys and places the cursor on get_top_quest_no, using 0 if that is
	/// negative. The page start follows the cursor: with 5 entries, a top of 4 gives start 4, a top
	/// of 2 gives start 2, and a top of 0 leaves the start at 0. The story-tab branch also clears
	/// the cursor and count before rebuilding.
	/// </summary>
	private void menu_quest_init(gameSystem.GameLib app)
	{
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = -1;
		if (app.show_quest != 1)
		{
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.have_item_list_max = 0;
			this.set_quest_list(app, (int)app.selSys);
			app.itemIdx = (sbyte)this.get_top_quest_no(app);
			if ((int)app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 1 && (int)app.itemIdx >= app.have_item_list_max - 1)
			{
				app.itemIdxSta = (sbyte)(app.have_item_list_max - 1);
			}
			else if ((int)app.itemIdx >= 1)
			{
				app.itemIdxSta = app.itemIdx;
			}
		}
		else
		{
			this.set_quest_list(app, (int)app.selSys);
			app.itemIdxSta = 0;
			app.itemIdx = (sbyte)this.get_top_quest_no(app);
			if ((int)app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 1 && (int)app.itemIdx >= app.have_item_list_max - 1)
			{
				app.itemIdxSta = (sbyte)(app.have_item_list_max - 1);
			}
			else if ((int)app.itemIdx >= 1)
			{
				app.itemIdxSta = app.itemIdx;
			}
		}
		// Counts entries whose scr_flg[400+id] is 2 into quest_clear_num. For tab 1, genCnt also
		// counts entries whose flag is 1.
		app.quest_clear_num = 0;
		for (int i = 0; i < app.have_item_list_max; i++)
		{
			if (app.scr_flg[400 + (int)app.have_item_list[i]] == 2)
			{
				app.quest_clear_num++;
			}
		}
		app.genCnt = 0;
		if (app.show_quest == 1)
		{
			for (int i = 0; i < app.have_item_list_max; i++)
			{
				if (app.scr_flg[400 + (int)app.have_item_list[i]] == 1)
				{
					app.genCnt++;
				}
			}
		}
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg = 1;
	}



	/// <summary>
	/// Maps a shown position to a party slot index used with scr_hensu[1211 + …]. All six entries
	/// map to themselves, so position 3 gives slot 3.
	/// </summary>
	private byte[] tairetu_narabi_idx_tbl = { 0, 1, 2, 3, 4, 5 };



}
