/*
 * Draws the party status panels for field menus, save-slot previews and battle, and builds the
 * candidate lists behind the equipment and item menus. party_stat_draw and ply_stat_one_draw_sub
 * work out a screen position for each slot and call ply_stat_one_draw for every occupied one.
 * ply_stat_one_draw reads HP, SP and other values from the source that matches its mode: a save
 * record, per-battle arrays or the scr_hensu scratch array. Party slots are read from
 * scr_hensu[1211 + slot], where a negative value means the slot is empty. soubi_list_set,
 * soubi_list_set_sub and item_reset fill app.have_item_list and app.have_item_list_max, which the
 * menus read afterwards.
 */
using System.Text;
using UnityEngine;
using System.Xml.Serialization;

public partial class gameSystem {

	//ゲームデータの管理クラス

	//==================================================================

	//装備品のインデックステーブル
	private int[] soubi_idx_tbl = { 675, 683, 691, 627, 755 };

	//アイテム種別
	private int[] soubi_type_tbl = { 0, 1, 2, 2, 2 };

	//アイテム種別
	private int[] item_type_tbl = { 0x01, 0x02, 0x04 };

	//アイテムフラグテーブル

	//=========================================================================
	private void party_stat_draw(GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y, int ofs_mode) {
		// Draws up to six party slots in a row layout. Each slot gets a frame, its panel, an
		// optional cursor window and, when key_req is nonzero, a touch area. `_lock` marks the
		// slot that carries the cursor window.
		int i, j, xx, yy, xxs, yys, act_flg, tbl_idx;
		int pty_scr_yofs = 0;
		int ofx1 = 0;
		int sta_num = leader_num_get(app);
		int sub_num = sub_num_get(app);
		// Rows are picked by mode, so mode must be 0, 1 or 2. Column 0 is the frame used when sub
		// members exist, column 1 is the frame used when none do, and column 2 is the mode passed
		// to ply_stat_one_draw.
		int[,] stat_col_tbl = new int[,]{
			{ 160, 147,  5 },
			{ 285, 278,  6 },
			{ 161, 152, 15 }
		 };

		// Nothing is drawn when character selection is off, any of the three menu bits is set and
		// selMnu is 1.
		if( app.show_chr_sel == 0 ) {
			if( ( app.mnuFlg & (0x080000|0x002000|0x000010) ) != 0 ) {
				if( app.selMnu == 1 ) {
					return;
				}
			}
		}

		// In battle with no menu open, the panels follow the screen shake offset. Menu bit 0x10
		// with selMnu 18 lifts them by 100.
		if( app.battle_flg && app.mnuFlg == 0 ) {
			pty_scr_yofs = screen_ofy;
		} else if( (app.mnuFlg & 0x10) != 0 ) {
			if( app.selMnu == 18 ) {
				pty_scr_yofs = -100;
			}
		}

		// Each leader moves the start 129 to the left, and the base is 62 further right when there
		// are no sub members. For example, three leaders and no subs give 415 - 258 = 157.
		if( sub_num != 0 ) {
			xxs = 353 - (sta_num - 1) * 129;
		} else {
			xxs = 415 - (sta_num - 1) * 129;
		}

		for(j = 0 ; j < 6 ; j++ ) {
			i = app.scr_hensu[1211 + j];

			// Slots 3 to 5 reuse the columns of slots 0 to 2, 258 apart. For example, slot 4 lands
			// at xxs + 258.
			xx = xxs + j % 3 * 258 + ofx1;
			yy = 574 + pty_scr_yofs + ofs_y;

			if( i >= 0 ) {
				act_flg = 0;
				//選択中のキャラの色反転
				if( app.selMnu != 12 ) {
					// The locked slot is lit only when the cursor is on it. Other slots are lit
					// when the cursor is on them or cur is 99, which lights all of them. A
					// negative cur lights nothing, and selMnu 12 skips highlighting entirely.
					if( j == _lock ) {
						if( cur >= 0 ) {
							if( j == cur ) {
								act_flg = 1;
							}
						}
					} else {
						if( cur >= 0 ) {
							if( j == cur ||　cur == 99 ) {
								act_flg = 1;
							}
						}
					}

					//装備画面の場合、パーティー全員が有効な状態にしておく
					if( (j == _lock) && (mode == 2) ) {
						// In mode 2, the locked slot stays unlit while selOptSta and sys_save[17]
						// are both nonzero.
						if( (app.selOptSta != 0) && (app.sys_save[17] != 0) ) {
							act_flg = 0;
						}
					}
				}

				//リワインド時は下段
				if( mode != 0 ) {
					// Any nonzero mode pins the panels to y 539, which drops both the scroll
					// offset and ofs_y.
					yy = 539;
				}

				tbl_idx = tairetu_idx_get(app, i);

				//キャラの下の枠
				if( sub_num > 0 ) {
					if( j < sta_num ) {
						draw_ptn(app, stat_col_tbl[mode,0], xx, yy);
					}
				} else {
					draw_ptn(app, stat_col_tbl[mode,1], xx, yy);
				}

				ply_stat_one_draw(app, xx, yy, j, stat_col_tbl[mode,2], act_flg);

				int ofx2 = 0;
				// The cursor window moves 128 to the right for slots whose tbl_idx is 3 or more.
				if( j == _lock ) {
					if( tbl_idx < 3 ) {
						window_draw(app, xx - 3, yy - 3, 130, 60, 0x040000, 11, 100);
					} else {
						window_draw(app, xx - 3 + 128, yy - 3, 130, 60, 0x040000, 11, 100);
					}
				}

				// For those same slots the touch area moves 123 to the right, so it lines up with
				// the portrait.
				if( tbl_idx >= 3 ) {
					ofx2 = 123;
				}

				// Touch ids start at 27 + j for key_req 1 and at 29 + j for key_req 2, and any
				// other nonzero key_req is used as the base. ofs_mode 0 adds the screen offset to
				// the area, and key_req 0 registers no area.
				if( key_req == 1 ) {
					if( ofs_mode == 0 ) {
						sys_key_req(27 + j, xx + ofx2 + screen_ofx, yy + screen_ofy, 130, 60, 1, 2);
					} else {
						sys_key_req(27 + j, xx + ofx2, yy, 130, 60, 1, 2);
					}
				} else if( key_req == 2 ) {
					if( ofs_mode == 0 ) {
						sys_key_req(29 + j, xx + ofx2 + screen_ofx, yy + screen_ofy, 130, 60, 1, 2);
					} else {
						sys_key_req(29 + j, xx + ofx2, yy, 130, 60, 1, 2);
					}
				} else if( key_req != 0 ) {
					if( ofs_mode == 0 ) {
						sys_key_req(key_req + j, xx + ofx2 + screen_ofx, yy + screen_ofy, 130, 60, 1, 2);
					} else {
						sys_key_req(key_req + j, xx + ofx2, yy, 130, 60, 1, 2);
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	private void ply_stat_one_draw_sub(GameLib app, int xx, int yy, int mode) {
		int j, xx2, xx3, yy2;
		int sta_num = leader_num_get(app);
		int sub_num = sub_num_get(app);
		int cur;
		int max;

		// Mode 1 is the battle layout. There the highlighted slot is the head of the action queue,
		// and it becomes -1 while the battle scroll is mid-move or the queue head is not a player.
		// Other modes use the menu cursor over six slots.
		if( mode == 1 ) {
			cur = app.btl_act_que_tbl[0];
			if( shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max ) {
				cur = -1;
			}
			max = app.btl_ply_max;
		} else {
			cur = app.selCurPos;
			max = 6;
		}

		if( sub_num != 0 ) {
			xx2 = 353 - (sta_num - 1) * 129;
		} else {
			xx2 = 415 - (sta_num - 1) * 129;
		}

		// Menu layouts: mode 7 draws frames on the lower row at y 539, mode 2 places panels at
		// 0,0, and the other modes stack panels downward from (xx, yy) 144 apart. For example,
		// slot 2 is drawn at yy + 288.
		if( mode != 1 ) {
			for(j = 0 ; j < max ; j++ ) {
				int act_flg = 0;

				int party_idx = app.scr_hensu[1211 + j];
				//=======================================
				//共有　
				if( mode == 7 ) {
					 xx3 = xx2 + j % 3 * 258;
					 yy2 = 539;
					 if( party_idx >= 0 ) {
						 act_flg = 0;
						if( sub_num > 0 ) {
							if( j < sta_num ) {
								draw_ptn(app,285, xx3, yy2);
							}
						} else {
							draw_ptn(app,278, xx3, yy2);
						}
					 }
				} else if( mode == 2 ) {
					 xx3 = 0;
					 yy2 = 0;
				} else {
					xx3 = xx;
					yy2 = yy + j* 144;
					if( party_idx >= 0 ) {
						if( j == cur ) {
							// Modes 7 and 8 never light the cursor slot.
							if( mode == 7 || mode == 8 ) {
							} else {
								act_flg = 1;
							}
						}
					}
				}

				//=======================================
				if( party_idx >= 0 ) {
					ply_stat_one_draw(app, xx3, yy2, j, mode, act_flg);
				}
				//---------------------------------------
			}
			//----------------------------------


			//下段の共通部分
			if( mode == 7 ) {
				for( j = 0 ; j < max ; j++ ) {
					if( app.scr_hensu[1211 + j] >= 0 ) {
						xx3 = xx2 + j % 3 * 258;
						yy2 = 539;
						if( sub_num > 0 ) {
							if( j < sta_num ) {
								fillRectRGB(xx3, yy2, 255, 96, 0x7F000000, 0, 1);
							}
						} else {
							fillRectRGB(xx3, yy2, 130, 96, 0x7F000000, 0, 1);
						}
					}
				}
			}
		} else {
			int act_flg;
			for( j = 0 ; j < max ; j++ ) {
				act_flg = 0;
				// Leaders are centred around x 480 and placed 255 apart, and areas 3 to 5 shift a
				// further 124. For example, with sta_num 2, j 1 and area 4: 480 - 254 + 255 + 124
				// = 605.
				xx = 480 - 127 * sta_num + j%sta_num * 255 + app.btl_chr_area[j]/3 * 124;
				yy = 544 + screen_ofy;

				bool success = false;
				// In target phase 6, a slot is lit when it is targeted. For an area of 3 or more,
				// it is also lit when the leader in area minus 3 is targeted. Outside phase 6,
				// only the current actor is lit, and only while act_chr_flg is set.
				if( app.btl_pha == 6 ) {
					if( target_set_chk(app, j) != 0 || ( app.btl_chr_area[j] >= 3 &&
								target_set_chk(app, 
								btl_tidx_get(app, app.scr_hensu[1211 + app.btl_chr_area[j] - 3]))
								!= 0 ) ) {
						success = true;
					}
				} else if( j < app.btl_ply_max && app.act_chr_flg && cur != -1 ) {
					if( j == cur ) {
						success = true;
					}
				}

				if( success ) {
					act_flg = 1;
				}

				// Frames are drawn only for leader columns. Pattern 160 is used when
				// scr_hensu[478] is 178, and 161 otherwise.
				if( j < sta_num ) {
					if( app.scr_hensu[478] == 178 ) {
						draw_ptn(app, 160, xx, yy);
					} else {
						draw_ptn(app, 161, xx, yy);
					}
				}

				if( app.scr_hensu[1211 + app.btl_chr_area[j]] >= 0 ) {
					ply_stat_one_draw(app, xx, yy, j, 1, act_flg);
				}
			}

            // The second pass draws every panel again in mode 12, on top of the mode-1 pass, with
            // the same highlight rules.
            for( j = 0 ; j < max ; j++ ) {
				act_flg = 0;
				xx = 480 - 127 * sta_num + j%sta_num * 255 + app.btl_chr_area[j]/3 * 124;
				yy = 544 + screen_ofy;

				if( app.scr_hensu[1211 + app.btl_chr_area[j]] >= 0 ) {
					bool success = false;
					if( app.btl_pha == 6 ) {
						if( target_set_chk(app, j) != 0 || ( app.btl_chr_area[j] >= 3 &&
									target_set_chk(app, 
									btl_tidx_get(app, app.scr_hensu[1211 + app.btl_chr_area[j] - 3]))
									!= 0 ) ) {
							success = true;
						}
					} else if( j < app.btl_ply_max && app.act_chr_flg && cur != -1 ) {
						if( j == cur ) {
							success = true;
						}
					}
					if( success ) {
						act_flg = 1;
					}

					ply_stat_one_draw(app, xx, yy, j, 12, act_flg);
				}

				// The money window is drawn once, anchored to slot 0, and only when scr_hensu[478]
				// is 178.
				if( j == 0 && app.scr_hensu[478] == 178 ) {
					window_draw(app, xx, yy + 58, 765, 40, 0x000800, 0, 100);

					// The font is raised to 24 for the money line and put back to 20 afterwards.
					setFont(0, 24);
					__setColor(app, 0x493324);
					drawString_sub(app, "所持金：" + zenkaku_kanma_kazu_chg(app, sint_get(app, app.scr_hensu, 469)), xx + 382, yy + 60 + 6, 1);
					setFont(0, 20);
				}
			}
		}

		// Each call counts ply_stat_draw_flg down by one while not_flip_cnt is 0, and it stops at
		// 0.
		if( app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0 ) {
			app.ply_stat_draw_flg--;
		}
	}

	//-------------------------------------------------------------------------
	private string zenkaku_kanma_kazu_chg(GameLib app, int gold) {
        // Assumes gold_str has exactly keta_max digits. The leading group holds keta_max % 3
        // digits, and each later group holds three.
        int i, keta;
        int keta_max = kazu_keta_get(app, gold);
        StringBuilder rep_no = new StringBuilder();
        string gold_str = get_str_large_num(app, gold, 1);

        keta = keta_max % 3;
 
        // Example: 1234567 has 7 digits, so keta is 1 and the result is "1，234，567". For 123456,
        // keta is 0, so no leading group is written and the result is "123，456".
        if (keta != 0) {
            rep_no.Append(gold_str.Substring(0, keta));
            if (keta != keta_max) {
                rep_no.Append("，");
            }
        }

        for (i = keta; i < keta_max; i += 3) {
            rep_no.Append(gold_str.Substring(i, 3));

            // The full-width comma goes between groups only, never after the last one.
            if ((i + 3) < keta_max) {
                rep_no.Append("，");
            }
        }

		return rep_no.ToString();
	}

	//-------------------------------------------------------------------------
	private void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
		int stat_img_no;
		int hp, hp_max, sp, sp_max, exp, hp_rate;
		string name;

		int i = 0;
		int ofx1 = 0;
		int chr;
		int save_num = 0;
		int ofs_num = 0;
		int offx2 = 0;
		int tbl_idx;

		bool tbl_chk2 = false;
		
		string menu_name = string.Empty;

		// Mode 10 treats party_idx as the character itself. Modes 1 and 12 map the battle slot
		// through btl_chr_area, and all other modes read the party slot.
		if ( mode == 10 ) {
			chr = party_idx;
		} else if( mode == 1 || mode == 12 ) {
			//戦闘用画像インデックス
			chr = app.scr_hensu[1211 + app.btl_chr_area[party_idx]];
		} else {
			chr = app.scr_hensu[1211 + party_idx];
		}

		int save_chr = chr;

		tbl_idx = tairetu_idx_get(app, chr);
		stat_img_no = 0;

		// A negative character draws nothing.
		if( chr >= 0 ){
			//表示位置
			if( mode == 10 ) {
				// Save-slot preview: values come from the record at sav_tmp_dat[menu_csr], offset
				// by save_item_chr_idx. HP is built by sint_get2 from two offsets.
				save_num = app.save_item_chr_idx;
				hp = sint_get2(app, app.sav_tmp_dat[app.menu_csr], 24 + save_num, 89 + save_num);
				sp = app.sav_tmp_dat[app.menu_csr][32 + save_num];
				hp_max = sint_get2(app, app.sav_tmp_dat[app.menu_csr], 48 + save_num, 97 + save_num);
				sp_max = app.sav_tmp_dat[app.menu_csr][56 + save_num];
				tbl_idx = sav_tairetu_idx_get(app, save_chr, app.menu_csr);

				if( tbl_idx < 3 ) {
					// When the paired slot (tbl_idx + 3) holds a member, that member's HP and max
					// HP are added. The lead's panel then shows the combined pair.
					if( app.sav_tmp_dat[app.menu_csr][113 + tbl_idx + 3] != -1 ) {
						hp += sint_get2(app, app.sav_tmp_dat[app.menu_csr], 24 + save_num + 3, 89 + save_num + 3);
						hp_max += sint_get2(app, app.sav_tmp_dat[app.menu_csr], 48 + save_num + 3, 97 + save_num + 3);
					}
				}
				exp = app.sav_tmp_dat[app.menu_csr][40 + save_num];
				hp_rate = app.sav_tmp_dat[app.menu_csr][16 + save_num] + 1;

				stat_img_no = 882 + save_chr * 6;
				offx2 = app.sav_tmp_dat[app.menu_csr][64 + save_num];

				if( app.sav_tmp_dat[app.menu_csr][113 + tbl_idx + 3] != -1 ) {
					tbl_chk2 = true;
				}
			} else if( mode == 1 || mode == 12 || app.battle_flg ) {
				hp = btl_chr_hpw_get(app, party_idx);
				sp = app.btl_chr_sp_write[party_idx];
				hp_max = btl_chr_hpmax_get(app, party_idx);
				sp_max = app.btl_chr_sp_max[party_idx];
				exp = app.btl_chr_stat[party_idx];

				// A slot of 3 or more shows the battle status of the leader in area tbl_idx - 3
				// instead of its own.
				if( tbl_idx >= 3 ) {
					exp = app.btl_chr_stat[btl_area_chr_get(app, tbl_idx - 3)];
				}

				hp_rate = app.scr_hensu[899 + save_chr] + 1;

				//リワインドボス用画像の場合、下に領域を拡張する
				if( tbl_idx < 3 ) {
					if( app.scr_hensu[1211 + tbl_idx + 3] != -1 ) {
						tbl_chk2 = true;
					}
				}
			} else {
				hp = sint_get2(app, app.scr_hensu, 555 + chr, 1276 + chr);
				sp = app.scr_hensu[571 + chr];
				hp_max = chr_para_get(app, chr, 8);
				// Max SP is the sum of three stored parts for the character.
				sp_max = app.scr_hensu[579 + chr] + app.scr_hensu[715 + chr] + app.scr_hensu[891 + chr];
				
				// Example: a lead at 40/50 whose partner is at 30/60 shows 70/110.
				if( tbl_idx < 3 ) {
					if( app.scr_hensu[1211 + tbl_idx + 3] != -1 ) {
						hp += sint_get2(app, app.scr_hensu, 555 + app.scr_hensu[1211 + tbl_idx + 3], 1276 + app.scr_hensu[1211 + tbl_idx + 3]);
						hp_max += chr_para_get(app, app.scr_hensu[1211 + tbl_idx + 3], 8);
					}
				}

				exp = app.scr_hensu[1201 + chr];
				hp_rate = app.scr_hensu[899 + chr] + 1;
				stat_img_no = 882 + chr * 6;

				//リワインドボス用画像の場合、下に領域を拡張する
				if( tbl_idx < 3 ) {
					if( app.scr_hensu[1211 + tbl_idx + 3] != -1 ) {
						tbl_chk2 = true;
					}
				}
			}

			if(  mode == 10 ) {
				name = app.sav_tmp_dat_name[app.menu_csr][save_num];
			} else {
				name = get_chr_name(app, chr);
			}

			// Mode 6: slots of 3 or more draw the portrait 124 to the right, and characters 5 and
			// up draw further right with the extra flag set. ofx1 keeps that shift so the cursor
			// window and the stat overlay follow the portrait.
			if( mode == 6 ) {
				if( tbl_idx != -1 && tbl_idx < 3 && !tbl_chk2 ) {
					menu_bup_draw_sub(app, x + 6, y + 7, chr, 6, 0, save_num, 0, -1, 0, 0, 0, 0);
				} else if( tbl_idx < 3 ) {
					menu_bup_draw_sub(app, x + 6, y + 7, chr, 6, 0, save_num, 0, -1, 0, 0, 0, 0);
				} else {
					if( chr >= 5 ) {
						menu_bup_draw_sub(app, x + 66 + 124, y + 7, chr, 6, 0, save_num, 0, -1, 0, 1, 0, 0);
					} else {
						menu_bup_draw_sub(app, x + 6 + 124, y + 7, chr, 6, 0, save_num, 0, -1, 0, 0, 0, 0);
					}
					ofx1 += 124;
				}

				if( act_flg != 0 ) {
					//パーティー選択カーソル
					window_draw(app, x + ofx1, y, 130, 96, 0x040000, 0, 100);
				}

				//装備中アイコン
				if( tbl_idx < 3 ) {
					draw_ptn(app, 286, x + 6, y + 80);
				} else {
					draw_ptn(app, 324, x + 6 + 124, y + 80);
				}

				//選択中アイテムとパラメーター記載用
				int par_ofsy;
				// While menu bit 0x080 is set, party characters below 5 get an overlay chosen by
				// the item in use. Patterns 33 to 37 and 74 show STR, VIT, INT and SPD (get_stat
				// indices 2 to 5). Patterns 31 and 75 show HP (index 0).
				if( chr < 5 && (app.mnuFlg & 0x080 ) != 0 ) {
					int sel_ptn = item_dat_tbl[app.use_item_num][2];
					int str_ofsx;

					if( (sel_ptn >= 33 && sel_ptn <= 37) || sel_ptn == 74 ) {
						//leader以降はシルエットオーバーレイ型になるので一律108しか取れない
						str_ofsx = 115 - 63;

						fillRectHalf(app, x + 6 + ofx1, y + 6, 0, 120, 85, 0);

						__setColor(app, 0xFFFF00);

						setShadowColor(app, 0);
						//パラメーター名称表示(STR/VIT/INT/SPD)
						drawString_sub(app, "STR", x + str_ofsx + ofx1, y + 6, 8, 10);
						drawString_sub(app, "VIT", x + str_ofsx + ofx1, y + 6 + 20, 8, 10);
						drawString_sub(app, "INT", x + str_ofsx + ofx1, y + 6 + 40, 8, 10);
						drawString_sub(app, "SPD", x + str_ofsx + ofx1, y + 6 + 60, 8, 10);

						par_ofsy = y + 6;

						__setColor(app, 0xFFFFFF);
						//パラメーター記入 STR VIT
						i = get_stat( app, chr, 2, 2 );
						draw_kazu_str_sub(app, i, 1, x + 115 + ofx1, par_ofsy , 0, 8, 10);
						
						i = get_stat( app, chr, 3, 2 );
						draw_kazu_str_sub(app, i, 1, x + 115 + ofx1, par_ofsy + 20 , 0, 8, 10);
						
						i = get_stat( app, chr, 4, 2 );
						draw_kazu_str_sub(app, i, 1, x + 115 + ofx1, par_ofsy + 40 , 0, 8, 10);
						
						i = get_stat( app, chr, 5, 2 );
						draw_kazu_str_sub(app, i, 1, x + 115 + ofx1, par_ofsy + 60 , 0, 8, 10);
					}else if( sel_ptn == 31 || sel_ptn == 75 ) {
						str_ofsx = 115 - 73;

						fillRectHalf(app, x + 6 + ofx1, y + 6, 0, 120, 85, 0);
						par_ofsy = y + 6;

						__setColor(app, 0xFFFF00);

						setShadowColor(app, 0);
						drawString_sub(app, "HP", x + str_ofsx + ofx1, par_ofsy, 8, 10);

						__setColor(app, 0xFFFFFF);
						i = get_stat( app, chr, 0, 2 );
						draw_kazu_str_sub(app, i, 1, x + 115 + ofx1, par_ofsy , 0, 8, 10);
					}
				}
			} else 	if( mode != 1 && mode != 12 && mode != 7 && mode != 8 ) {
                int act_img =0;
				if( act_flg != 0) {
					//仲間になった際にキャラ図鑑の名前が上段表示された際にコマンド時の点灯を行わない様にする
					if(app.sys_save[17] != 0){
						//キャラ選択カーソル点灯
						act_img = 2;
					}
				}

				if( mode != 10 ) {
					offx2 = -1;
				}

				//キャラ枠
				if( tbl_idx != -1 && tbl_idx < 3 && !tbl_chk2 ) {
					if(mode != 10){
						menu_bup_draw_sub(app,x + 5, y + 6, chr,0, 0, act_img, 0, offx2, 0, 0, 0, 0);
					} else {
						menu_bup_draw_sub(app,x + 5, y + 6, chr,11, 0, act_img, 0, offx2, 0, 0, 0, 0);
					}
					if( mode != 10 ) {
						//先攻キャラにはアイコンを表示する
						if (app.scr_hensu[1219] == chr) {
							draw_ptn_sub(app, 20, x + 5, y + 6, 75, 75, 0);
						}
					}
				} else {
					ofs_num = 62;

					//キャラ枠
					if( tbl_idx < 3 ) {
						// In mode 10, character 1 gets the extra 820 and 822 arguments when byte
						// 106 of the save record is nonzero.
						if( mode == 10 && chr == 1 && app.sav_tmp_dat[app.menu_csr][106] != 0 ) {
							menu_bup_draw_sub(app, x + 6, y + 6, chr,11, 0, act_img, 0, offx2, 0, 0, 820, 822);
						} else if( mode != 10 ) {
							menu_bup_draw_sub(app,x + 6, y + 6, chr,0, 0, act_img, 0, offx2, 0, 0, 0, 0);
						} else {
							menu_bup_draw_sub(app,x + 6, y + 6, chr,11, 0, act_img, 0, offx2, 0, 0, 0, 0);
						}

						if( mode != 10 ) {
							//先攻キャラにはアイコンを表示する
							if (app.scr_hensu[1219] == chr) {
								draw_ptn_sub(app, 20, x + 6, y + 6, 75, 75, 0);
							}
						}
						//サブ
						draw_ptn(app, 286, x + 6, y + 44);
					} else {
						if( chr >= 5 ) {
							menu_bup_draw_sub(app, x + 6 + 124 + 59, y + 6, chr, 0, 0, act_img, 0, offx2, 0, 1, 0, 0);
						} else if( mode == 10 && chr == 1 && app.sav_tmp_dat[app.menu_csr][106] != 0 ) {
							menu_bup_draw_sub(app, x + 6 + 124, y + 6, chr,11, 0, act_img, 0, offx2, 0, 0, 820, 822);
						} else if( mode != 10 ) {
							menu_bup_draw_sub(app, x + 6 + 124, y + 6, chr, 0, 0, act_img, 0, offx2, 0, 0, 0, 0);
						} else {
							menu_bup_draw_sub(app, x + 6 + 124, y + 6, chr,11, 0, act_img, 0, offx2, 0, 0, 0, 0);
						}

						if( mode != 10 ) {
							//先攻キャラにはアイコンを表示する
							if (app.scr_hensu[1219] == chr) {
								draw_ptn_sub(app, 20, x + 6 + 124, y + 6, 75, 75, 0);
							}
						}
						
						draw_ptn(app, 324, x + 6 + 124, y + 44);
					}
				}

				// The HP gauge and number are drawn for leads, with mode 5 excluded.
				if( tbl_idx < 3 && mode != 5 ) {
					draw_ptn(app, 32, x + 6 + ofs_num, y + 61);

					//HP/SP
					stat_gage_draw(app, hp, hp_max, x + 20 + ofs_num, y + 84, 0);
					__setColor(app, 0xFFFF00);
					drawString_sub(app, "HP", x + 20 + ofs_num, y + 61 + 3, 8);
					__setColor(app, 0xFFFFFF);
					draw_kazu_str_sub(app, hp, 1, x + 100 + ofs_num, y + 61 + 3, 0, 8, 10);

                }
			} else if( mode == 7 ) {
				// Mode 7 uses the same portrait placement as mode 6, without the cursor or the
				// stat overlay.
				if( tbl_idx != -1 && tbl_idx < 3 && !tbl_chk2 ) {
						menu_bup_draw_sub(app, x + 5, y + 7, chr, 6, 0, 0, 0, -1, 0, 0, 0, 0);
				} else if( tbl_idx < 3 ) {
					menu_bup_draw_sub(app, x + 5, y + 7, chr, 6, 0, 0, 0, -1, 0, 0, 0, 0);
				} else {
					if( chr >= 5 ) {
						menu_bup_draw_sub(app, x + 66 + 124, y + 7, chr, 6, 0, 0, 0, -1, 0, 1, 0, 0);
					} else {
						menu_bup_draw_sub(app, x + 6 + 124, y + 7, chr, 6, 0, 0, 0, -1, 0, 0, 0, 0);
					}
					ofx1 += 124;
				}

				//装備中アイコン
				if( tbl_idx < 3 ) {
					draw_ptn(app, 286, x + 6, y + 80);
				} else {
					draw_ptn(app, 324, x + 6 + 124, y + 80);
				}
            } else {
				// Battle modes: a character with flag bit 0x080000 set draws nothing. Flag2 bit
				// 0x200000 forces HP to 0, so the panel takes the knocked-out look.
				if( (app.btl_chr_flg[party_idx] & 0x080000) == 0 ) {
					 int act_img =0;

					 if( (app.btl_chr_flg2[party_idx] & 0x200000) != 0 ) {
						 hp = 0;
					 }

					if( act_flg != 0 ) {
						//キャラ選択カーソル
						act_img = 2;
					}

					int sub_ofsx = 0;
					int sub_flg = 0;
					// A character numbered 5 or more in a slot of 3 or more shifts 59 further
					// right and sets the sub flag.
					if( tbl_idx >= 3 && chr >= 5 ) {
						sub_flg = 1;
						sub_ofsx = 59;
					}

					//キャラ枠
					if( mode == 1 ) {
						//ステータスウインドウ枠
						//キャラ単位ウインドウ
						if( hp > 0 ) {
							// The portrait state is picked in this order: 1 for the actor whose
							// turn it is (phase 4 or 32, or during a combo), 3 after victory, 2
							// when HP is below a fifth of max or a status in mask 0xbf00 is set,
							// and 0 otherwise. For example, with max 100, HP 19 gives state 2 and
							// HP 20 gives state 0.
							if( (app.btl_pha == 4 || app.btl_pha == 32 || app.bcombo_ply_flg == true) && app.btl_act_que_tbl[0] == party_idx ) {
								//現在行動順のキャラ
								menu_bup_draw_sub(app, x + 6 + sub_ofsx, y + 6, chr,0, 1, act_img, 0, -2, 0, sub_flg, 0, 0);
							} else if( app.btl_end_flg == true ) {
								//勝利後のウインドウ
								menu_bup_draw_sub(app, x + 6 + sub_ofsx, y + 6, chr,0, 3, act_img, 0, -2, 0, sub_flg, 0, 0);
							} else if( hp_max / 5 > hp || btl_stat_chk(app, party_idx, 0xbf00) != 0 ) {
								//通常時
								menu_bup_draw_sub(app, x + 6 + sub_ofsx, y + 6, chr,0, 2, act_img, 0, -2, 0, sub_flg, 0, 0);
							} else {
								//通常時
								menu_bup_draw_sub(app, x + 6 + sub_ofsx, y + 6, chr,0, 0, act_img, 0, -2, 0, sub_flg, 0, 0);
							}
						} else  {
							//HPが0以下=戦闘不能時のウインドウ
							menu_bup_draw_sub(app, x + 6 + sub_ofsx, y + 6, chr,0, 2, 1, 0, -2, 0, sub_flg, 0, 0);
						}

						//装備中アイコン
						if( tbl_idx < 3  && app.scr_hensu[478] != 178 ) {
							draw_ptn(app, 32, x + 6 + 62, y + 61);

							//HP/SP
							stat_gage_draw(app, hp, hp_max, x + 20 + 62, y + 84, 0);
						}
					}

					//HPのみ
					if( app.scr_hensu[478] != 178 ) {
						if( mode == 12 && tbl_idx < 3 ) {
							__setColor(app, 0xFFFF00);
							setShadowColor(app, 0);
							//HPのみ表示
							drawString_sub(app, "HP", x + 20 + 62, y + 61 + 3, 8);

							int kao_col = 0xFFFFFF;

							// The HP colour is grey at 0 or below, red below a fifth of max, and
							// white otherwise.
							if( hp <= 0 ) {
								kao_col = 0x949494;
							} else if (hp_max / 5 > hp) {
								kao_col = 0xFF0000;
							}
							
							__setColor(app, kao_col);
							draw_kazu_str_sub(app, hp, 1, x + 100 + 62, y + 61 + 3, 0, 8, 10);
						}
					}

					if( mode == 1 ) {
						// Only non-leader battle slots draw the status pattern. It belongs to the
						// leader in area tbl_idx - 3 and uses the status value read earlier.
						if( party_idx >= leader_num_get(app) ) {
							btl_stat_ptn_draw(app, btl_area_chr_get(app, tbl_idx - 3), x, y + 60 - 26, exp);
						}
					}
				}
			}
		}
	}
	//-------------------------------------------------------------------------
	//装備品を表示するための情報を取得する
	private void soubi_list_set(GameLib app, int soubi_chr, int mode) {
		// Weapon entries store the index into the owned-weapon list, while other modes store item
		// numbers. A soubi_chr of -1 skips the per-character check.
		int i, tmp_dat;

		int soubi_ok_flg = 0;

		int soubi_type = item_type_tbl[soubi_type_tbl[mode]];

		if( soubi_chr >= 5 ) {
			// Characters 5 and up replace the type mask with SYS_KEY_BUTTON_ON.
			soubi_type = SYS_KEY_BUTTON_ON;
		}

		// The list is rebuilt from scratch on every call.
		app.have_item_list_max = 0;

		//現在の装備品があるかチェック
		if( app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1 ) {
			//現在装備している分を上に表示
			app.have_item_list[ app.have_item_list_max++ ] = 9999;
			soubi_ok_flg = 1;
		}

		//使用可能な装備品をセット
		if( mode == 0 ) {
			for(i = 0 ; i < get_now_wep_have_max( app ) ; i++) {
				if( app.scr_hensu[1860 + i] != -1 ) {
					// The low byte of the owned entry plus 100 gives the weapon's row in
					// item_dat_tbl.
					tmp_dat = (short)(app.scr_hensu[1860 + i] & 0xFF) + 100;
					if( (item_dat_tbl[tmp_dat][0] & soubi_type) != 0 ) {
						// Bit N of column 3 allows character N to use the item.
						if( soubi_chr == -1 || (item_dat_tbl[tmp_dat][3] & ( 1 << soubi_chr )) != 0 ) {
							app.have_item_list[ app.have_item_list_max++ ] = (short)i;
						}
					}
				}
			}

			//ソート(入手した順番に並び替える。ただし、先頭のみのダミーは除く）
			wep_sort_list(app, app.have_item_list, soubi_ok_flg, app.have_item_list_max);
		} else {
			// Only item numbers 0 to 304 with a stored count above 0 are considered.
			for(i = 0 ; i < 305 ; i++) {
				//所持数が0のものは弾く
				if( app.scr_flg[720 + i] > 0 ) {
						if( (item_dat_tbl[i][0] & soubi_type) != 0 ) {
							//防具は装備できないかチェック
							if( soubi_chr == -1 || (item_dat_tbl[i][3] & ( 1 << soubi_chr )) != 0 || (item_dat_tbl[i][0] & (1<<2)) != 0 ) {
								app.have_item_list[ app.have_item_list_max++ ] = (short)i;
							}
						}
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	//限定タイプの装備品を表示するための情報を取得する　使用中のものと同じ部位が希望の場合のみ
	private void soubi_list_set_sub(GameLib app, int soubi_chr, int mode) {
		// Always starts with the 9999 marker, and there is no -1 wildcard, so soubi_chr must be a
		// real character.
		int i, tmp_dat;

		int soubi_type = item_type_tbl[soubi_type_tbl[mode]];

		app.have_item_list_max = 0;

		//使用可能な装備品をセット
		app.have_item_list[ app.have_item_list_max++ ] = 9999;

		if( mode == 0 ) {
			for(i = 0 ; i < get_now_wep_have_max( app ) ; i++) {
				if( app.scr_hensu[1860 + i] != -1 ) {
					tmp_dat = (short)(app.scr_hensu[1860 + i] & 0xFF) + 100;
					if( (item_dat_tbl[tmp_dat][0] & soubi_type) != 0 &&  (item_dat_tbl[tmp_dat][3] & ( 1 << soubi_chr )) != 0 ) {
						//現在装備中の武器と部位が同じものをセット
						if( mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[tmp_dat][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1] ) {
							app.have_item_list[ app.have_item_list_max++ ] = (short)i;
						}
					}
				}
			}
		} else {
			for(i = 0 ; i < 305 ; i++) {
				//所持数が0のものは弾く
				if( app.scr_flg[720 + i] > 0 ) {
					if( (item_dat_tbl[i][0] & soubi_type) != 0 ) {
						//防具は装備できないかチェックして空欄の時に切り替え
						if( (item_dat_tbl[i][3] & ( 1 << soubi_chr )) != 0 || (item_dat_tbl[i][0] & (1<<2)) != 0 ) {
							//現在装備中の防具と部位が同じものをセット
							if( mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[i][1] == item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1] ) {
								app.have_item_list[ app.have_item_list_max++ ] = (short)i;
							}
						}
					}
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	//参戦時のみ　BtlViewでは一時的にスクラッチを書き換えるので使用不可
	private void use_zoku_set(GameLib app, int chr, int mode) {
		// Produces a list of distinct values in use_zoku_tbl and resets the count first.
		int i, j;
		int[] ref_idx = new int[]{ 1025, 1026, 1027, 1028 };

		app.use_zoku_max = 0;

		if( chr < 5 ) {
			//仲間の場合、状態異常の出力 mode 2は戦闘開始時に使用
			if( mode == 0 || mode == 2 ) {
				// Reads four entries per character, starting at 1025 + chr * 4, and skips -1 and
				// any value already listed. For example, character 1 reads 1029 to 1032.
				for( i = 0 ; i < 4 ; i++ ) {
					if( app.scr_hensu[ref_idx[i] + chr*4] != -1 ) {
						for( j = 0 ; j < app.use_zoku_max ; j++ ) {
							if( app.use_zoku_tbl[j] == app.scr_hensu[ref_idx[i] + chr*4] ) {
								break;
							}
						}

						//同一属性の場合、カウントしない
						if( j == app.use_zoku_max ) {
							app.use_zoku_tbl[ app.use_zoku_max++ ] = app.scr_hensu[ref_idx[i] + chr*4];
						}
					}
				}

				chr = btl_tidx_get( app, chr );
			} else {
				//共通の場合はここに
				app.use_zoku_max = 0;
				// Modes other than 0 and 2 use the fixed values 0, 1 and 2.
				app.use_zoku_tbl[ app.use_zoku_max++ ] = 0;
				app.use_zoku_tbl[ app.use_zoku_max++ ] = 1;
				app.use_zoku_tbl[ app.use_zoku_max++ ] = 2;
			}
		} else {
			//召喚獣の場合
			app.use_zoku_max = 0;
			// Characters 5 and up get a single value, taken from otomon_para_get for the entry in
			// scr_hensu[409 + chr - 5].
			app.use_zoku_tbl[ app.use_zoku_max++ ] = (short)otomon_para_get(app, app.scr_hensu[409 + (chr-5)],  0, 0);
		}
	}
	//-------------------------------------------

	//-------------------------------------------------------------------------
	private void item_reset(GameLib app, int dsp, int retu, int mode) {
		// Rebuilds the item list for group selGrp, which must be 0 to 4. It then pulls the scroll
		// top (itemIdxSta) and the cursor (itemIdx) back inside a grid of dsp rows by retu
		// columns.
		int max_num;
		int[] ref_tbl = new int[]{ 0, 1, 2, 3, 4 };

		app.have_item_list_max = 0;
    	item_list_make(app, ref_tbl[app.selGrp]);

		//編成画面から進入した場合の対応
		if( mode == 0 ) {
			//0:有効
			if( retu == 1 ) {
				max_num = app.have_item_list_max;
			} else {
				// Rounds the list size up to a whole row. For example, 7 items with retu 2 give (7
				// + 1) / 2 * 2 = 8.
				max_num = (app.have_item_list_max + (retu - 1)) / retu * retu;
			}

			// When everything fits on one screen, only a cursor left one past the end steps back.
			if( max_num < dsp * retu ) {
				if( app.itemIdx > 0 ) {
					if( app.itemIdx == app.have_item_list_max ) {
						//先頭スクロール位置
						app.itemIdx--;
					}
				}
			} else {
				if( ( app.itemIdxSta + dsp * retu) >= max_num ) {
					// Example: with dsp 3, retu 2, a size of 8 and a top of 4, the window ends at
					// 10, which is not 8, and 8 is a multiple of 2. The top moves to 2 and the
					// cursor moves back 2.
					if( ( app.itemIdxSta + dsp * retu) != max_num && app.have_item_list_max % retu == 0 ) {
						//表示中の最下段に戻る
						app.itemIdxSta -= retu;

						//カーソル位置
						app.itemIdx -= retu;
					}
					
					if( app.itemIdx > 0 ) {
						if( app.itemIdx >= app.have_item_list_max ) {
							//先頭スクロール位置
							app.itemIdx--;
						}
					}
				}
			}
		} else {
			//0:無効
			//スクロール位置
			//編成画面から進入した場合の対応

			if( app.have_item_list_max <= dsp * retu ) {
				app.itemIdxSta = 0;
			} else if( ( app.itemIdxSta + dsp * retu) > app.have_item_list_max ) {
				// The top is floored to a whole page. Example: with a page of 6, a size of 12 and
				// a top of 8, the floor is 12, which equals the size, so the top moves back to 6
				// and the cursor back one.
				app.itemIdxSta = (app.have_item_list_max / (dsp * retu)) * (dsp * retu);

				if( app.itemIdxSta == app.have_item_list_max ) {
					 app.itemIdxSta -= dsp * retu;
					 app.itemIdx--;
				 }
			}
			//選択位置
			while( app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max ) {
				app.itemIdx--;
			}
		}
	}

	//-------------------------------------------------------------------------
	//アイテムの所持品チェック
	private int get_have_item_num(GameLib app, int item_no, int flg) {
		// Returns the stored count. When flg is 0 and the item has equipment type bits, it adds
		// every copy worn by the party.
		int item_num, i;

		item_num = 0;

		if( item_no < 0 ) {
			return 0;
		} else {
			if( item_no < 305 ) {
				// Numbers 305 and above read their count from a separate block starting at 600.
				item_num = app.scr_flg[720 + item_no] ;
			} else {
				//short値
				item_num = app.scr_flg[600 + (item_no - 305)];
			}

			if( (item_dat_tbl[item_no][0] & (0x01|0x02|0x04|0x100) ) != 0 ) {
				if( flg == 0 ) {
					 int tbl_no = 675;
				
					// Type 0x02 checks base 683, and type 0x04 checks 691 as well as 627 and 755.
					// Any other equipment type checks 675.
					if( ( item_dat_tbl[item_no][0] & 0x02 ) != 0 ) {
						tbl_no = 683;
					} else if( ( item_dat_tbl[item_no][0] & 0x04 ) != 0 ) {
						tbl_no = 691;
					}
				
					// Walks the party members listed from scr_hensu[430] and stops at the first
					// negative entry, with at most six.
					for(i = 0 ; i < 6 ;i++) {
						int val = app.scr_hensu[430 + i];

						if( val < 0 ) {
							break;
						}

						if( app.scr_hensu[tbl_no + val] == item_no ) {
							item_num++;
						}

						if( tbl_no == 691 ) {
							if( app.scr_hensu[627 + val] == item_no ) {
								item_num++;
							}

							if( app.scr_hensu[755 + val] == item_no ) {
								item_num++;
							}
						}
					}

					// Items with bit 0x100 also count matches in the three entries from 696 to
					// 698. For example, two in the bag plus two worn returns 4.
					if( ( item_dat_tbl[item_no][0] & (1 << 8) ) != 0 ) {
						 for(i = 0 ; i < 3 ; i++) {
							if( app.scr_hensu[696 + i] == item_no ) {
								item_num++;
							}
						}
					}
				}
			}
		}

		return item_num;
	}

	//-------------------------------------------------------------------------
	private int bos_pal_num_get(GameLib app, int img_no, int pal_ofs) {
		// Always returns -1 and ignores its arguments.
		return -1;
	}
}
