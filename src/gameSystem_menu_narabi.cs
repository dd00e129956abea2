/*
 * Runs the party formation screen, in which members are swapped or moved between slots. The layout
 * lives in app.scr_hensu: entries 1211 + k for k 0–5 hold the member id in slot k (-1 when empty),
 * with slots 0–2 as the first row and 3–5 as the second row below slot k - 3, and entry 699 + id
 * holds that member's column, 0 or 1. menu_narabi_ctrl picks a member into app.selCurPos, then
 * places it on the next confirm. menu_narabi_draw repeats the same placement test to dim cells and
 * register key regions, and menu_narabi_ret backs out one level at a time. Ids of 5 or more are
 * treated as familiars, and an extra support column appears when scr_hensu[2] is at least 85 and
 * leader_num_get returns 3.
 */
using UnityEngine;
using System.Xml.Serialization;

public partial class gameSystem
{

	short[] btl_otomo_act_icon = { 406, 406, 406 };	// 使い魔番号ごとの行動アイコン (パターン: 仲間の顔 0x191+番号 の続き)
	/// <summary>
	/// Read in pairs: scr_hensu[411] * 2 gives the dialog heading and scr_hensu[411] * 2 + 1 the
	/// body, so a value of 1 reads entries 2 and 3.
	/// </summary>
	string[] support_setumei = { "サポート効果", "タンクゲージの　たまる量が増える。", "", "", "サポート効果", "タンクゲージの　たまる量が増える。" };	// 使い魔番号ごと
	/// <summary>
	/// Indexed directly by scr_hensu[411], both for the confirm dialog title and for the support
	/// column label.
	/// </summary>
	string[] tagenergy_name = { "タンクアップ", "", "タンクアップ" };	// 使い魔番号ごとのサポート効果の名前
	
	/// <summary>
	/// Handles one frame of input. Numeric keys set the cursor directly and also force the confirm
	/// path through update. The confirm path then picks a member, places the held one, or acts on
	/// the support column. Direction keys move the cursor, and moving past the first or last unit
	/// clears selOptSta and selOpt, which ends the grid highlight.
	/// </summary>
	void menu_narabi_ctrl(GameLib app) {
		int pos;
		int k;
		int update = 0;
		
		// Keypad input is read only while none of the held-key bits in mask 1225 are down.
		if((app.joyCnt & 1225) == 0) {
			if((app.joyTrg & _KEY_DIR_NUM) != 0) {
				// テンキー: 入力
				if(app.selCurPos < 0 && app.selOtomo == 0) {
					// The keypad index is slot * 2 + column, so halving it gives the slot: index 7
					// picks slot 3. In pick mode the column then comes from where that slot's
					// member stands, not from the key.
					pos = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
					pos = pos / 2;
					if(pos == app.selPos) {
						update = 1;
					} else {
						app.selPos = (short)pos;
						app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]];
						update = 1;
					}
				} else {
					// While a member is held the column bit is kept: index 7 gives selPos 3 and
					// selSubPos 1, and the grid indices become X = selCurSubPos * 2 + 1 and Y = 0,
					// as left/right navigation expects.
					pos = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
					k = app.selPos * 2 + app.selSubPos;
					if(pos == k) {
						update = 1;
					} else {
						app.selPos = (short)(pos / 2);
						app.selSubPos = (short)(pos & 1);
						
						app.selPosIdxX = (short)(app.selCurSubPos * 2 + app.selPos / 3);
						app.selPosIdxY = (short)(app.selPos % 3);
						update = 1;
					}
				}
				// Any keypad move takes focus off the support column.
				app.selOdr = 0;
			} else if((app.joyTrg & (7L << 26)) != 0) {
				// テンキー: 選択
				pos = (get_sc_key_idx(app.joyTrg & (7L << 26)) - 12);
				k = app.selAsk;
				app.selOdr = 1;
				app.selAsk = (short)pos;
				app.selPos = (short)pos;
				if(app.selCurPos >= 0 || app.selOtomo != 0) {
					app.selPosIdxX = (short)(app.selCurSubPos * 2 + app.selPos / 3);
					app.selPosIdxY = (short)(app.selPos % 3);
				}
				
				update = 1;
			}
		}

		if((app.joyTrg & _KEY_DIR_SELECT) != 0 || (update != 0)) {
			snd_req_sub(app, 24, 1);
			if(app.selOdr != 0) {
				// Only a familiar (id 5 or more) is accepted here; a held regular member is
				// rejected and the hold is dropped.
				if(app.selCurPos >= 0 && app.scr_hensu[1211 + app.selCurPos] < 5) {
					dialog(app, "そのエリアには配置できません。");
					app.selCurPos = -1;
				} else {
					// Position 0 is the familiar cell. With a held familiar, that slot goes to
					// supporter_chg_set and the derived state is rebuilt. With nothing held, the
					// press toggles familiar mode, in which the next valid confirm calls
					// supporter_chg_set for the chosen slot.
					if(app.selPos % 3 == 0) {
						if(app.selCurPos >= 0) {
							supporter_chg_set(app, app.selCurPos);
							app.selCurPos = -1;
							app.selOtomo = 0;
							hen_player_reset(app);
							otomon_hp_mp_reset(app, -1);
						} else {
							app.selOtomo = (short)((app.selOtomo + 1) & 1);
						}
					} else {
						// Any other position shows the support effect dialog: heading and body
						// come from support_setumei and the title from tagenergy_name, all
						// selected by scr_hensu[411].
						app.diaSubStr = get_pname_chg(app, support_setumei[app.scr_hensu[411] * 2]);
						app.dia_sub_str[0] = support_setumei[app.scr_hensu[411] * 2 + 1];
						app.dialogFlg = 2;
						app.dia_str_col_num = 1;
						dialog(app, "『" + tagenergy_name[app.scr_hensu[411]] + "』");
					}
				}
			} else if(app.selCurPos < 0 && app.selOtomo == 0) {
				// Member 7 cannot be picked up while scr_hensu[2] is below 85; the swap path below
				// shows the same two-line message.
				if(app.scr_hensu[1211 + app.selPos] == 7 && app.scr_hensu[2] < 85) {
					app.dialogFlg = 2;
					app.diaSubStr = "現在は変更することが出来ません。";
					dialog(app, "使い魔が" + app.ply_name_tbl[2] + "から離れないため、");
				} else {
					// Pick-up: selCurSubPos remembers the held member's column, and the grid
					// indices seed left/right navigation. For example, slot 4 in column 1 gives X
					// = 1 * 2 + 1 = 3 and Y = 1.
					app.selCurPos = app.selPos;
					app.selCurSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]];

					app.selPosIdxX = (short)(app.selCurSubPos * 2 + app.selPos / 3);
					app.selPosIdxY = (short)(app.selPos % 3);
				}
			} else {
				// select_flag decides whether the target cell (selPos, selSubPos) may receive the
				// held member; menu_narabi_draw applies the same test when it registers key
				// regions.
				bool select_flag = false;
				if(app.selOtomo != 0) {// 使い魔状態
					// In familiar mode, any slot holding a familiar is a valid target.
					if(app.scr_hensu[1211 + app.selPos] >= 5) {
						select_flag = true;
					}
				} else if(app.scr_hensu[1211 + app.selCurPos] < 5 || app.selPos >= 3) {
					if(app.selCurPos < 3) {
						if(app.selPos < 3 ||
						   (app.selPos >= 3 &&
						 app.scr_hensu[1211 + app.selPos - 3] != -1 && app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos - 3]] == app.selSubPos &&
						 app.scr_hensu[1211 + app.selPos] < 5 && app.scr_hensu[1211 + app.selPos] != -1)) {
							select_flag = true;
						}
					} else {
						if((app.selPos < 3 && app.scr_hensu[1211 + app.selPos] != -1 && app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]] == app.selSubPos) ||
						(app.selPos >= 3 && app.scr_hensu[1211 + app.selPos - 3] != -1 && app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos - 3]] == app.selSubPos)) {
							select_flag = true;
						}
					}
				}
				// On success the hold and familiar mode are cleared, and hen_player_reset and
				// otomon_hp_mp_reset rebuild derived state; on failure the hold stays and an error
				// dialog opens.
				if(select_flag) {
					if(app.selOtomo != 0) {// 使い魔状態
						supporter_chg_set(app, app.selPos);
					} else if(app.scr_hensu[1211 + app.selPos] == -1 ||
				   app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]] != app.selSubPos) {
						// ユニットが空
						if(app.selPos < 3) {
							// ユニット１行目
							app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]] = app.selSubPos;
							// The target counts as empty when its slot is -1 or its member stands
							// in the other column. Moving into the first row carries the whole
							// unit: the held member, and its second-row partner when it comes from
							// the first row, take the new column, and then both slot pairs are
							// exchanged.
							if(app.selCurPos < 3 && app.scr_hensu[1211 + app.selCurPos + 3] != -1) {
								app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos + 3]] = app.selSubPos;
							}
							// k and pos save the held slot and its partner so the exchange below
							// loses neither; partners are exchanged only when the held member is
							// in the first row.
							k = app.scr_hensu[1211 + app.selCurPos];
							pos = app.scr_hensu[1211 + app.selCurPos + 3];
							app.scr_hensu[1211 + app.selCurPos] = app.scr_hensu[1211 + app.selPos];
							if(app.selCurPos < 3) {
								app.scr_hensu[1211 + app.selCurPos + 3] = app.scr_hensu[1211 + app.selPos + 3];
							}
							app.scr_hensu[1211 + app.selPos] = (short)k;
							if(app.selCurPos < 3) {
								app.scr_hensu[1211 + app.selPos + 3] = (short)pos;
							}
						} else if(app.selCurPos < 3) {
							// ユニット２行目（先鋒
							app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]] = app.selSubPos;
							// A first-row member moved into the second row empties its slot, and
							// its own partner is promoted. For example, with a member in slot 0
							// and a partner in slot 3, moving to slot 4 leaves slot 4 with the
							// member, slot 0 with the former partner and slot 3 at -1.
							app.scr_hensu[1211 + app.selPos] = app.scr_hensu[1211 + app.selCurPos];
							app.scr_hensu[1211 + app.selCurPos] = -1;
							
							k = app.scr_hensu[1211 + app.selCurPos + 3];
							if(k != -1) {
								app.scr_hensu[1211 + app.selCurPos + 3] = -1;
								app.scr_hensu[1211 + app.selCurPos] = (short)k;
							}
						} else {
							// ユニット２行目（中堅＆大将＆副将
							app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]] = app.selSubPos;
							// A second-row member simply moves and leaves its old slot at -1.
							app.scr_hensu[1211 + app.selPos] = app.scr_hensu[1211 + app.selCurPos];
							app.scr_hensu[1211 + app.selCurPos] = -1;
						}
					} else if(app.scr_hensu[1211 + app.selPos] == 7 && app.scr_hensu[2] < 85) {
						app.dialogFlg = 2;
						app.diaSubStr = "現在は変更することが出来ません。";
						dialog(app, "使い魔が" + app.ply_name_tbl[2] + "から離れないため、");
					} else {
						// When the target is occupied in the chosen column, the two members'
						// column values are exchanged first, then their slots, so each takes the
						// other's place.
						if(app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]] == app.selSubPos) {
							// コードも同じ
							k = app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]];
							app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]] = app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]];
							app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]] = (short)k;
						} else {
							app.scr_hensu[699 + app.scr_hensu[1211 + app.selCurPos]] = app.selSubPos;
						}
						// Before scr_hensu[2] reaches 85, member 2 keeps its second-row partner:
						// when it swaps with another first-row slot, the second-row slots trade too.
						if(app.scr_hensu[2] < 85) {
							if((app.scr_hensu[1211 + app.selPos] == 2 || app.scr_hensu[1211 + app.selCurPos] == 2) && app.selPos < 3 && app.selCurPos < 3) {
								k = app.scr_hensu[1211 + app.selCurPos + 3];
								app.scr_hensu[1211 + app.selCurPos + 3] = app.scr_hensu[1211 + app.selPos + 3];
								app.scr_hensu[1211 + app.selPos + 3] = (short)k;
							}
						}
						k = app.scr_hensu[1211 + app.selCurPos];
						app.scr_hensu[1211 + app.selCurPos] = app.scr_hensu[1211 + app.selPos];
						app.scr_hensu[1211 + app.selPos] = (short)k;
					}
					app.selCurPos = -1;
					app.selOtomo = 0;
					hen_player_reset(app);
					otomon_hp_mp_reset(app, -1);
				} else {
					dialog(app, "そのエリアには配置できません。");
				}
			}
		} else if((app.joyTrg & 1) != 0) {// ↑
			// Up goes to the previous unit (selPos % 3 - 1); from the first unit it clears
			// selOptSta and selOpt instead of moving.
			int ch_count = leader_num_get(app);
			
			pos = app.selPos % 3 - 1;// 左のユニットへ
			if(pos < 0) {
				snd_req_sub(app, 23, 1);
				app.selOptSta = 0;
				app.selOpt = 0;
			} else {
				pos = app.selPos % 3;
				k = app.selPos / 3;
				pos--;
				if(pos < 0) {
					pos += ch_count;
				}
				app.selPos = (short)(k * 3 + pos);
				// The new position is clamped to character_max - 1.
				if(app.selPos >= app.character_max) {
					app.selPos = (short)(app.character_max - 1);
				}
				app.selPosIdxY = (short)(app.selPos % 3);
				
				// With nothing held, selSubPos follows the column of the member now under the
				// cursor.
				if(app.selCurPos < 0) {
					app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]];
				}
				
				if(app.character_max > 1) {
					snd_req_sub(app, 23, 1);
				}
			}
		} else if((app.joyTrg & 8) != 0) {// ↓
			// When selOdr is set, one unit fewer is reachable: with three leaders ch_count is 2,
			// so a press from selPos 1 computes pos 2 and leaves the grid.
			int ch_count = leader_num_get(app);
			if(app.selOdr != 0) {
				ch_count--;
			}
			
			pos = app.selPos % 3 + 1;// 右のユニットへ
			if(app.selCurPos >= 0) {
				if(pos >= ch_count) {
					snd_req_sub(app, 23, 1);
					app.selOptSta = 0;
					app.selOpt = 0;
				} else {
					pos = app.selPos % 3;
					k = app.selPos / 3;
					pos++;
					if(pos >= ch_count) {
						pos = 0;
					}
					app.selPos = (short)(k * 3 + pos);
					
					app.selPosIdxY = (short)(app.selPos % 3);
					
					if(app.selCurPos < 0) {
						app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]];
					}
					
					if(app.character_max > 1) {
						snd_req_sub(app, 23, 1);
					}
				}
			} else {
				// Without a hold, the move also stops at character_max: with character_max 2 and
				// selPos 1, the press leaves the grid even when ch_count is 3.
				if(pos >= ch_count || app.selPos + 1 >= app.character_max) {
					snd_req_sub(app, 23, 1);
					app.selOptSta = 0;
					app.selOpt = 0;
				} else {
					pos = app.selPos % 3;
					k = app.selPos / 3;
					pos++;
					if(pos >= ch_count) {
						pos = 0;
					}
					app.selPos = (short)(k * 3 + pos);
					if(app.selPos >= app.character_max) {
						app.selPos = (short)(k * 3);
					}
					app.selPosIdxY = (short)(app.selPos % 3);
					
					if(app.selCurPos < 0) {
						app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]];
					}
					
					if(app.character_max > 1) {
						snd_req_sub(app, 23, 1);
					}
				}
			}
		} else if((app.joyTrg & (3 << 6)) != 0) {// ←→
			// While holding, left/right walk a four-cell line for each unit Y. X 0–3 are first row
			// column 0, second row column 0, first row column 1 and second row column 1. The table
			// stores slot * 2 + column, so Y 1, X 2 gives 3, which is selPos 1 and selSubPos 1.
			if(app.selCurPos >= 0) {
				int[,] narabi_key_pos_tbl = {{0, 6, 1, 7}, {2, 8, 3, 9}, {4, 10, 5, 11}};
				
				if((app.joyTrg & (1 << 6)) != 0) {// →
					// With the support column shown, passing the right edge first parks on it
					// (selOdr 1, Y 0, X back to 3, so selPos 3 and the familiar cell on confirm);
					// the next press wraps to X 0 of row 1.
					if(app.scr_hensu[2] >= 85 && leader_num_get(app) == 3) {
						app.selPosIdxX += 1;
						if(app.selPosIdxX >= 4) {
							if(app.selOdr == 0) {
								app.selPosIdxX -= 1;
								app.selPosIdxY = 0;
								app.selOdr = 1;
							} else {
								app.selPosIdxX = 0;
								app.selPosIdxY = 1;
								app.selOdr = 0;
							}
						}
					} else {
						app.selPosIdxX += 1;
						if(app.selPosIdxX >= 4) {
							app.selPosIdxX = 0;
						}
					}
					app.selPos = (short)(narabi_key_pos_tbl[app.selPosIdxY, app.selPosIdxX] / 2);
					app.selSubPos = (short)(narabi_key_pos_tbl[app.selPosIdxY, app.selPosIdxX] & 1);
				} else if((app.joyTrg & (1 << 7)) != 0) {// ←
					// Left mirrors this: past X 0 it parks on the support column with X 0 and Y 0,
					// then wraps to X 3 of row 1.
					if(app.scr_hensu[2] >= 85 && leader_num_get(app) == 3) {
						app.selPosIdxX -= 1;
						if(app.selPosIdxX < 0) {
							if(app.selOdr == 0) {
								app.selPosIdxX += 1;
								app.selPosIdxY = 0;
								app.selOdr = 1;
							} else {
								app.selPosIdxX = 3;
								app.selPosIdxY = 1;
								app.selOdr = 0;
							}
						}
					} else {
						app.selPosIdxX -= 1;
						if(app.selPosIdxX < 0) {
							app.selPosIdxX = 3;
						}
					}
					app.selPos = (short)(narabi_key_pos_tbl[app.selPosIdxY, app.selPosIdxX] / 2);
					app.selSubPos = (short)(narabi_key_pos_tbl[app.selPosIdxY, app.selPosIdxX] & 1);
				}
				snd_req_sub(app, 23, 1);
			} else {
				// Without a hold and with the support column shown, left from the first row or
				// right from the second row enters the support column at position 0. Other presses
				// move between the rows, entering the second row only when the slot below is
				// filled, and clear selOdr.
				if(app.scr_hensu[2] >= 85 && leader_num_get(app) == 3) {
					if(app.selPos < 3) {
						if(app.selOdr == 0 && ((app.joyTrg & (1 << 7)) != 0)) {
							snd_req_sub(app, 23, 1);
							app.selPos = 0;
							app.selOdr = 1;
							app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + 0]];// 使い魔は１行目固定
						} else {
							if(app.scr_hensu[1211 + app.selPos + 3] != -1) {
								if(app.selOdr == 1 && ((app.joyTrg & (1 << 7)) != 0)) {
									app.selPos += 3;
								} else if(app.selOdr == 0) {
									app.selPos += 3;
								}
							}
							app.selOdr = 0;
							snd_req_sub(app, 23, 1);
						}
					} else {
						if(app.selOdr == 0 && ((app.joyTrg & (1 << 6)) != 0)) {
							snd_req_sub(app, 23, 1);
							app.selPos = 0;
							app.selOdr = 1;
							app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + 0]];// 使い魔は１行目固定
						} else {
							if(app.selOdr == 1 && ((app.joyTrg & (1 << 6)) != 0)) {
								app.selPos = app.selSubPos;
							} else if(app.selOdr == 0) {
								app.selPos -= 3;
							}
							app.selOdr = 0;
							snd_req_sub(app, 23, 1);
						}
					}
				} else {
					// Without the support column, left and right both toggle between a slot and
					// the one three below or above, but only when sub_num_get reports more than
					// zero.
					if((app.joyTrg & (1 << 7)) != 0) {// ←
						if(sub_num_get(app) > 0) {
							snd_req_sub(app, 23, 1);
							if(app.selPos < 3) {
								app.selPos += 3;// 左キー押した時にユニットを下げる
							} else {
								app.selPos -= 3;// 左キー押した時にユニットを上げる
							}
						}
					} else if((app.joyTrg & (1 << 6)) != 0) {// →
						if(sub_num_get(app) > 0) {
							snd_req_sub(app, 23, 1);
							if(app.selPos < 3) {
								app.selPos += 3;// 右キー押した時にユニットを下げる
							} else {
								app.selPos -= 3;// 右キー押した時にユニットを上げる
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the screen each frame from the same selection fields that menu_narabi_ctrl uses, and
	/// registers key regions only for the cells that control would accept.
	/// </summary>
	void menu_narabi_draw(GameLib app) {
		int buf;
		int k, d;
		int j;
		int frm2;
		int pos;
		int pal_no;
		int leader_count = leader_num_get(app);
		int[] item_ptn = {176, -176};
		int keyd_flg = 64;
		
		string[] ninzu_btn_str = {"FRONT", "物理的な与えるダメージと", "受けるダメージが 100％", "BACK", "物理的な与えるダメージと", "受けるダメージが 66％", "SUPPORT"};
		party_stat_draw(app, -1, -1, 1, 0, 0, 1);
		// 画面上のウィンドウを表示
		window_draw(app, 177, 6, 594, 48, 2048, 0, 100);
		// 画面下のウィンドウを表示
		window_draw(app, 20, 128, 916, 56 + 336, 32, 0, 100);
		// 画面下のカード設定ウィンドウを表示
		window_draw(app, 28, 148 + 0, 264, 218, 8, 0, 100);
		window_draw(app, 28, 390 + 0, 264, 84, 8, 0, 100);
		// 画面下の上ユニットウィンドウを表示
		window_draw(app, 314, 147, 196, 354, 8, 0, 100);
		window_draw(app, 524, 147, 196, 354, 8, 0, 100);
		window_draw(app, 366, 148, 96, 42, 2048, 0, 100);
		window_draw(app, 574, 148, 96, 42, 2048, 0, 100);
		if(app.scr_hensu[2] >= 85 && leader_num_get(app) == 3) {
			window_draw(app, 732, 147, 196, 354, 8, 0, 100);
			window_draw(app, 780, 148, 96, 42, 2048, 0, 100);
		}

		// 画面下の下ユニットウィンドウを表示
		frm2 = 16;
		pos = 280;
		window_draw(app, 30, 130 + 24, 258, 100, 2048, 1, 100);
		window_draw(app, 30, 258, 258, 100, 2048, 1, 100);
		
		if(app.scr_hensu[2] < 85) {
			frm2 = 720 - 60;
			pos = 70;
		}
			
		setFont(0, 20);
		__setColor(app, 0x493324);

		// The prompt follows the state: choose a member, choose a place, or choose a place for a
		// familiar (second row only).
		if(app.selCurPos < 0 && app.selOtomo == 0){
			drawString_sub(app, "移動させたいキャラを選んでください。", 480, 20, 1);
		}else if(app.selOtomo != 0 || app.scr_hensu[1211 + app.selCurPos] >= 5){
			drawString_sub(app, "移動させたい場所を選んでください。（使い魔はサブ限定です）", 480, 20, 1);
		} else{
			drawString_sub(app, "移動させたい場所を選んでください。", 480, 20, 1);
		}
		drawString_sub(app, ninzu_btn_str[0], 412, 8 + 148 + 4 + 0, 1);
		drawString_sub(app, ninzu_btn_str[3], 412 + 208, 8 + 148 + 4 + 0, 1);
		if(app.scr_hensu[2] >= 85 && leader_num_get(app) == 3) {
			drawString_sub(app, ninzu_btn_str[6], 412 + 208 * 2, 8 + 148 + 4 + 0, 1);
		}
		
		setFont(0, 20);
		drawString_sub(app, ninzu_btn_str[0], 161, 170, 1);
		drawString_sub(app, ninzu_btn_str[1], 161, 196, 1);
		drawString_sub(app, ninzu_btn_str[2], 161, 222, 1);
		
		drawString_sub(app, ninzu_btn_str[3], 161, 278 - 4, 1);
		drawString_sub(app, ninzu_btn_str[4], 161, 304 - 4, 1);
		drawString_sub(app, ninzu_btn_str[5], 161, 330 - 4, 1);

		draw_ptn(app, 396, 56, 404);
		draw_ptn(app, 397, 192, 404);
		
		draw_ptn(app, 94, 57, 446);
		draw_ptn(app, 125, 196, 446);

		d = 0;
		// Six slots by two columns. Each cell gets a frame and, when active, a key region with id
		// 14 + k * 2 + buf; for example, slot 4 in column 1 gets id 23.
		for(k = 0; k < 6; k++) {
			pos = app.scr_hensu[1211 + k];
			for(buf = 0; buf < 2; buf++) {
				pal_no = 100;

				// The cursor cell takes icade_col_par_get's palette only when sys_save[31] is set,
				// selOptSta is set and selOdr is clear.
				if(k == app.selPos && buf == app.selSubPos) {
					if(app.sys_save[31] != 0) {
						if(app.selOptSta != 0 && app.selOdr == 0) {
							pal_no = icade_col_par_get();
						}
					}
				}
				frm2 = 0;
				// While a dialog is open, no cell gets a key region. With nothing held, only the
				// column each member stands in is active. During a move the select_flag test is
				// repeated, limited to units below leader_count.
				if(app.dialogFlg == 0) {
					if(app.selOtomo != 0) {// 使い魔状態
						if(app.scr_hensu[1211 + k] >= 5 && app.scr_hensu[699 + pos] == buf) {
							frm2 = 14 + k * 2 + buf;
						}
					} else {
						if(app.selCurPos < 0 && pos != -1 && app.scr_hensu[699 + pos] == buf) {// 未選択状態
							frm2 = 14 + k * 2 + buf;
						} else if(app.selCurPos >= 0) {
							if(app.scr_hensu[1211 + app.selCurPos] < 5 || k >= 3) {
								if(k % 3 < leader_count) {
									if(app.selCurPos < 3) {
										if(k < 3 ||
										   (app.scr_hensu[1211 + k - 3] != -1 && app.scr_hensu[699 + app.scr_hensu[1211 + k - 3]] == buf &&
								   app.scr_hensu[1211 + k] < 5 && app.scr_hensu[1211 + k] != -1)) {
											frm2 = 14 + k * 2 + buf;
										}
									} else {
										if((k < 3 && app.scr_hensu[1211 + k] != -1 && app.scr_hensu[699 + app.scr_hensu[1211 + k]] == buf) ||
									   (k >= 3 && app.scr_hensu[1211 + k - 3] != -1 && app.scr_hensu[699 + app.scr_hensu[1211 + k - 3]] == buf)) {
											frm2 = 14 + k * 2 + buf;
										}
									}
								}
							}
						}
					}
				}
				// Cells that cannot be chosen during a move, and slots past the leader count, are
				// dimmed by a third: pal_no 100 becomes 67.
				if((app.selCurPos >= 0 || app.selOtomo != 0) && frm2 == 0
				|| ((k < 3 && k >= leader_count) || (k > 3 && k - 3 >= leader_count))) {
					pal_no -= pal_no / 3;
				}
				// Second-row cells start at x 410 and first-row cells at 317; each column sits 208
				// pixels further right.
				if(k >= 3) {
					window_draw(app, 410 + buf * 208, 224 + (k % 3) * 100, 86, 74, 128, 0, pal_no);
					draw_ptn_sub2(app, 32 + 365, 415 + buf * 208, 238 + (k % 3) * 100 + 16, 100, 100, 0, 100, pal_no, 0, 0, 0, 0, 0, 0);
					if(frm2 != 0) {
						sys_key_req(frm2, 410 + buf * 208, 224 + (k % 3) * 100 + 16, 86, 74, 1, 2);
					}
				} else {
					window_draw(app, 317 + buf * 208, 224 + (k % 3) * 100, 86, 74, 128, 0, pal_no);
					draw_ptn_sub2(app, 32 + 364, 321 + buf * 208, 238 + k * 100 + 16, 100, 100, 0, 100, pal_no, 0, 0, 0, 0, 0, 0);
					if(frm2 != 0) {
						sys_key_req(frm2, 317 + buf * 208, 224 + (k % 3) * 100 + 16, 86, 74, 1, 2);
					}
				}
			}
			// Members are drawn at half scale, with j 3 for the held member and 2 otherwise. Their
			// x comes from the member's stored column, not from the loop's buf.
			if(pos != -1) {
				chr_draw_scale_half_flg = 1;
				j = 2;
				if(app.selCurPos >= 0) {
					if(k == app.selCurPos) {
						j = 3;
					}
				}
				// Familiars use pattern 38 and get an icon from btl_otomo_act_icon, indexed by
				// scr_hensu[409 + id - 5].
				if(app.scr_hensu[1211 + k] < 5) {
					buf = chr_pat_get(app, 2 + app.scr_hensu[1211 + k], j, app.sysTim % 24);
				} else {
					buf = chr_pat_get(app, 38, j, app.sysTim % 24);
				}
				
				if(k >= 3) {
					if(app.scr_hensu[1211 + k] < 5) {
						gchr_draw_chr(app, 0, 330 + app.scr_hensu[699 + pos] * 208 + d + keyd_flg + 28, 224 + (k % 3) * 100 - 10 + 16, (short)buf, 100, 100, 0, 0);
					} else{
						gchr_draw_chr(app, 12, 334 + app.scr_hensu[699 + pos] * 208 + d + keyd_flg + 28, 224 + (k % 3) * 100 - 10 + 16, (short)buf, 100, 100, 0, 0);
						draw_ptn_sub2(app, 506, 362 + app.scr_hensu[699 + pos] * 208 + d + keyd_flg + 28, 224 + (k % 3) * 100 - 10 + 16 - 9, 100, 100, 0, 100, buf, 0, 0, 0, 0, 0, 0);
						draw_ptn_sub2(app, btl_otomo_act_icon[app.scr_hensu[409 + (app.scr_hensu[1211 + k] - 5)]], 32 + 339 + app.scr_hensu[699 + pos] * 208 + d + keyd_flg + 28, 224 + (k % 3) * 100 - 10 + 16 - 28, 100, 100, 0, 100, buf, 0, 0, 0, 0, 0, 0);
					}
				} else {
					gchr_draw_chr(app, 0, 334 + app.scr_hensu[699 + pos] * 208 + d, 224 + k * 100 - 10 + 16, (short)buf, 100, 100, 0, 0);
				}
				chr_draw_scale_half_flg = 0;
			}
		}
		

		// In the support column, the familiar cell (key id 26) is live when nothing is held, when
		// a second-row familiar is held, or in familiar mode; in every other case it is dimmed.
		if(app.scr_hensu[2] >= 85 && leader_num_get(app) == 3) {
			pal_no = 100;
			if(app.sys_save[31] != 0) {
				if(app.selOdr != 0 && app.selPos % 3 == 0 || app.selOtomo != 0) {
					pal_no = icade_col_par_get();
				}
			}
			if(app.selCurPos < 0 || (app.selCurPos >= 3 && app.scr_hensu[1211 + app.selCurPos] >= 5 || app.selOtomo != 0)) {
				if(app.dialogFlg == 0) {
					sys_key_req(26, 787, 223, 86, 74, 1, 2);
				}
			} else {
				pal_no -= pal_no / 3;
			}
			
			window_draw(app, 787, 223, 86, 74, 128, 0, pal_no);
			draw_ptn_sub2(app, 32 + 365, 792,  256, 100, 100, 0, 100, pal_no, 0, 0, 0, 0, 0, 0);
			
			chr_draw_scale_half_flg = 1;
			j = 2;
			// The familiar is drawn with j 3 while familiar mode is on.
			if(app.selOtomo != 0) {
				j = 3;
			}
			buf = chr_pat_get(app, 38, j, app.sysTim % 24);
			gchr_draw_chr(app, 12, 798, 234, (short)buf, 100, 100, 0, 0);
			draw_ptn_sub2(app, 506, 826, 226, 100, 100, 0, 100, buf, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, btl_otomo_act_icon[app.scr_hensu[411]], 835, +155 + 52, 100, 100, 0, 100, buf, 0, 0, 0, 0, 0, 0);
			chr_draw_scale_half_flg = 0;
		
			j = 1;
			if(app.selOdr != 0 && app.selPos % 3 == 1) {
				j |= 0x4000;
			}
			window_draw(app, 733, 298, 194, 148, 32, 0, 100);
			__setColor(app, 0xffffff);
			// The label uses tagenergy_name[scr_hensu[411]], the same entry the confirm dialog
			// uses.
			drawString_sub(app, tagenergy_name[app.scr_hensu[411]], 810 + 18, 314 + 14 + 14, 9);

			j = 100;
			if(app.sys_save[31] != 0) {
				if(app.selOdr != 0 && app.selPos % 3 == 1 && app.selOptSta != 0) {
					j = icade_col_par_get();
				}
			}
			
			// The effect button is highlighted when selOdr is set, selPos % 3 is 1 and selOptSta
			// is set; it gets key id 27 only while nothing is held and no dialog is open.
			draw_ptn(app, 413, 792, 320);
			//程度を見るボタンを表示
			menu_button_draw(app, 734 + 8, 376 + 0 + 1, 0, 0, (app.selOdr != 0 && app.selPos % 3 == 1 && app.selOptSta != 0)? 1: 0, j, (app.selCurPos >= 0 || app.dialogFlg != 0)? 0: 27, 0, "効果の内容", 0, 0xffffff);
		}
	}
	/// <summary>
	/// Back goes up one level per press: first it leaves familiar mode, then it drops the held
	/// member and returns the cursor to its slot and column, and otherwise it closes the screen.
	/// </summary>
	void menu_narabi_ret(GameLib app) {
		if(app.selOtomo != 0) {
			app.selOtomo = 0;
		} else if(app.selCurPos >= 0) {
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[699 + app.scr_hensu[1211 + app.selPos]];
			app.selCurPos = -1;
		} else {
			// Closing restores image_ptn[1] from get_ply_ptn for scr_hensu[1219], switches selMnu
			// to 6 with a fresh selection via sel_ctrl_sub_init, then calls kill_menu.
			app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1219]);
			app.selSys = 0;
			app.genCnt = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 6;
			sel_ctrl_sub_init(app, 1, app.selSys, 3, 1, 1);
			kill_menu();
		}
	}
	
	void jinkei_set(GameLib app, int jinkei_no){}
	
	// 編成メニュー
	void menu_senryaku_init(GameLib app) {
		// メニューのカーソルの横キーを入力ガードにする
		app.sftKeyChg = 3;
		// Clears group, option and equipment selection and sets selMnu 18 before menu_narabi_init
		// prepares the grid state.
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;

		app.genCnt = 0;
		app.selMnu = 18;
		menu_narabi_init(app);


		// selOptSta is needed for the grid cursor highlight in menu_narabi_draw; it starts set
		// unless bit 10 is in the triggering press.
		if((app.joyTrg & (1 << 10)) == 0)
		{
			app.selOptSta = 1;
		}
		
		// add_menu comes last, after all selection state and menu_narabi_init are set up.
		add_menu(menu_senryaku_ctrl, menu_senryaku_draw, menu_senryaku_ret);
	}
}
