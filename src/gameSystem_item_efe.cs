/*
 * Keeps item counts in scr_flg slots and runs timed full-screen transition effects for gameSystem.
 * item_chk is the script-facing entry. It adds or removes stock through item_set and item_get, or
 * through add_have_wep_item for item numbers 100–179. It then reports possession through its
 * return value and scr_flg[2], and resets item_chk_cnt to 1. efe_set arms an effect, either in the
 * main efe_draw_* fields or, while another non-fade effect runs, in the efe_fade_draw_* slot.
 * efe_draw then draws the main effect through efe_draw_sub and overlays the queued one through
 * efe_fade. Progress is always st_time minus the current time field, and none of these methods
 * count that field down.
 */
using UnityEngine;

public partial class gameSystem {
	
	//メンバ変数
	
	
	//other_param
	private int[] col_tbl = {0,0xffffff,0xff2828,0x28ff28,0x2828ff,0xffff28,0x28ffff,0xff28ff,0xdfdfdf,0xc09020,0x805030,0xff8800};

	
	//sys
	private short[] item_base_tbl = {0, 100, 180, 305, 362, 1000};
	//パラメータ設定
	private int item_chk(GameLib app, int num, int flg) {
		// Returns 1 when the item is held after the call and 0 otherwise. For flg 2, and for flg 3
		// on numbers 100–179, the item must also be held at least item_chk_cnt times. flg 1 and 4
		// add item_chk_cnt, flg 0 removes it, and flg 2 and 3 only check. scr_flg[2] gets 0 for
		// none, 1 for some, or 2 for full (or, for flg 3, when the add would pass 99).
		int n;
		int base_val = -1;
		int get_num,get_max;
		int num2 = num;
		int p;
		int flg2 = 1;
		int have_num = 0;
		int box_add_flg = 0;
		// Per-item cap for numbers outside 100–179: adds and removals clamp to 99, and a count of
		// 99 reports full.
		int max_val = 99;
		short[] buki_tmp = new short[8];
		short[] param_save = new short[10];
		get_max = 720;//アイテム持ち物防御対策base
		// With an add flag, item number 0 means the number is read from scr_hensu[463], which is
		// cleared after reading.
		if(flg == 1 || flg == 4) {
			if(num == 0) {
				num = app.scr_hensu[463];
				num2 = num;
				app.scr_hensu[463] = 0;
			}
		}
		max_val = 99;
		if(num >= 305) {
			get_max = 600;
			num -= 305;
		}
		if(flg == 1 || flg == 4) {	//持ち物登録
			if(app.item_chk_cnt > 0) {
				// The have-list only gains numbers below 100 or from 305 up, and only when the
				// stock is still 0 or have_item_list_chk reports the item absent.
				if(item_get(app, num2) == 0 || have_item_list_chk(app, num2) == 0) {
					if(num2 < 100 || num2 >= 305) {
						have_item_list_add(app, num2);
					}
				}
				// Numbers 100–179 become separate weapon entries, not a count. get_num is cut to
				// the free slots, so asking for 5 with 28 of 30 held gives 2 entries.
				if(num2 >= 100 && num2 < 180) {
					get_num = app.item_chk_cnt;
					if(get_have_wep_num(app) + get_num > get_now_wep_have_max(app)) {
						get_num = get_now_wep_have_max(app) - get_have_wep_num(app);
					}
					// tbox_wep_param is restored from param_save before each entry, so every copy
					// gets the same parameters even if add_have_wep_item changes the array.
					// param_save holds 10 values.
					for(n = 0; n < app.tbox_wep_param.Length; n++) {
						param_save[n] = app.tbox_wep_param[n];
					}
					for(p = 0; p < get_num; p++) {
						for(n = 0; n < 8; n++) {
							buki_tmp[n] = 0;
						}
						for(n = 0; n < app.tbox_wep_param.Length; n++) {
							app.tbox_wep_param[n] = param_save[n];
						}
						if(app.tbox_wep_param[0] != 0) {
							for(n = 0; n < 8; n++) {
								buki_tmp[n] = app.tbox_wep_param[2 + n];
							}
						}
						// A nonzero first element means elements 1–9 describe the weapon and are
						// passed on; otherwise an empty array is passed.
						if(app.tbox_wep_param[0] != 0) {
							base_val = add_have_wep_item(app, num2, 0, new short[] {
							    app.tbox_wep_param[1],
							    app.tbox_wep_param[2],
							    app.tbox_wep_param[3],
							    app.tbox_wep_param[4],
							    app.tbox_wep_param[5],
							    app.tbox_wep_param[6],
							    app.tbox_wep_param[7],
							    app.tbox_wep_param[8],
							    app.tbox_wep_param[9]
							});
						}
						else {
							base_val = add_have_wep_item(app, num2, 0, new short[]{});
						}
					}
					// Clears the pending-params marker and sets tbox_wep_idx one past the last
					// added entry. When no slot was free, base_val is still -1, so the index
					// becomes 0.
					app.tbox_wep_param[0] = 0;
					app.tbox_wep_idx = (short)(base_val+1);
				}else{
					// The new count is the stock plus item_chk_cnt, clamped to 99; for example 95
					// + 10 gives 99.
					get_num = item_get(app, num2 ) + app.item_chk_cnt;
					if(get_num > max_val) {
						get_num = max_val;
					}
					item_set(app, num2, get_num);
				}
			}
		}else if(flg == 0) {//持ち物削除
			if(app.item_chk_cnt > 0) {
				// Weapon entries are not removed here; only the status further down is computed
				// for them.
				if(num2 >= 100 && num2 < 180) {
					;
				}else {
					// Going to zero or below stores 0, and for have-list ranges rebuilds the list
					// with have_item_list_reset; 3 held minus 5 stores 0.
					get_num = item_get(app, num2 ) - app.item_chk_cnt;
					if(get_num <= 0) {
						item_set(app, num2, 0);
						if(num2 < 100 || num2 >= 305) {
							have_item_list_reset(app);
						}
					}else {
						if(get_num > max_val) {
							get_num = max_val;
						}
						item_set(app, num2, get_num);
					}
				}
			}
		}
		// For every flag except 2 and 3, sets chrMakChk and prepares the item name and its packed
		// group for display.
		if(flg != 2 && flg != 3) {
			app.chrMakChk = true;
			if(num2 >= 100 && num2 < 180) {
				// A weapon name is only available when this call added an entry. Otherwise
				// base_val stays -1 and code_put_work_str[0] keeps its old value.
				if(base_val >= 0) {
					app.code_put_work_str[0] = get_have_wep_name_code(app, base_val, 1);
				}
			}else {
				app.code_put_work_str[0] = item_nam_tbl[num2];
			}
			// Finds the first item_base_tbl bound above num2 but checks only the first five
			// entries, so numbers from 362 up end with n = 5 and pack as group 4.
			for(n = 0; n < 5; n++) {
				if(num2 < item_base_tbl[n]) {
					break;
				}
			}
			// Packs the group into the high byte and the offset within it into the low byte. num2
			// = 200 stops at n = 3, giving (2 << 8) | 20 = 532.
			app.scr_hensu[449] = (short)((n-1) << 8 | num2-item_base_tbl[n-1]);
		}
		// For weapons, the count of held entries is compared with get_now_wep_have_max; for flg 2
		// and 3, fewer entries than item_chk_cnt returns 0.
		if(num2 >= 100 && num2 < 180) {
			n = get_have_wep_num(app);
			if(n >= get_now_wep_have_max(app)) {
				box_add_flg = 2;
			}else if(n > 0) {
				box_add_flg = 1;
			}else {
				flg2 = 0;
			}
			have_num = n;
			if(flg == 2 || flg == 3) {
				if(have_num < app.item_chk_cnt) {
					flg2 = 0;
				}
			}
		}else {
			// Counted items report 2 at 99, 1 if any are held, and otherwise return 0. flg 2 also
			// returns 0 below item_chk_cnt, and flg 3 reports 2 when adding item_chk_cnt would
			// pass 99, for example 97 + 5.
			if(item_get(app, num2) >= max_val) {
				box_add_flg = 2;
			}else if(item_get(app, num2) > 0) {
				box_add_flg = 1;
			}else {
				flg2 = 0;
			}
			have_num = item_get(app, num2);
			if(flg == 2 && have_num < app.item_chk_cnt) {
				flg2 = 0;
			}
			else if(flg == 3 && item_get(app, num2) + app.item_chk_cnt > max_val) {
				box_add_flg = 2;
			}
		}
		app.scr_flg[2] = (sbyte)box_add_flg;
		// The count is reset to 1 after every call, so a larger count must be set again before
		// each call that needs it.
		app.item_chk_cnt = 1;
		return flg2;
	}
	
	
	/// <summary>
	/// Writes only the low byte of dat into the first of the item's two scr_flg slots, with the
	/// same addressing as item_set; the second slot is not touched.
	/// </summary>
	private void item_dat_set2(GameLib app, int num, int dat) {
		int dat_pos;
		if(num >= 305) {
			dat_pos = 600 + (num - 305);
		}else {
			dat_pos = 720 + num;
		}
		app.scr_flg[dat_pos] = (sbyte)(dat & 0xff);
	}
	
	/// <summary>
	/// Items below 305 use scr_flg[720+n] and scr_flg[2060+n]; later ones use scr_flg[600+(n-305)]
	/// and scr_flg[2000+(n-305)], so item 310 uses 605 and 2005. bdat_set2 stores the value across
	/// that pair, and item_add and item_get share the mapping, so all three must change together.
	/// </summary>
	private void item_set( GameLib app, int item_no, int num ) {
			int dat_pos,dat2_pos;
			int pos;
			if(item_no < 305) {
				pos = item_no;
				dat_pos = 720 + pos;
				dat2_pos = 2060 + pos;
			}else {
				pos = item_no - 305;
				dat_pos = 600 + pos;
				dat2_pos = 2000 + pos;
			}
			bdat_set2( app, app.scr_flg, dat_pos, dat2_pos, num );
	}
	
	private void item_add( GameLib app, int item_no, int num ) {
			int dat_pos,dat2_pos;
			int pos;
			if(item_no < 305) {
				pos = item_no;
				dat_pos = 720 + pos;
				dat2_pos = 2060 + pos;
			}else {
				pos = item_no - 305;
				dat_pos = 600 + pos;
				dat2_pos = 2000 + pos;
			}
			// Adds to the stored value with no clamp, unlike item_chk, which caps at 99.
			num = bdat_get2( app, app.scr_flg, dat_pos, dat2_pos ) + num;
			bdat_set2( app, app.scr_flg, dat_pos, dat2_pos, num );
	}
	
	private int item_get( GameLib app, int item_no ) {
			int dat_pos,dat2_pos;
			int pos;
			if(item_no < 305) {
				pos = item_no;
				dat_pos = 720 + pos;
				dat2_pos = 2060 + pos;
			}else {
				pos = item_no - 305;
				dat_pos = 600 + pos;
				dat2_pos = 2000 + pos;
			}
			return bdat_get2( app, app.scr_flg, dat_pos, dat2_pos );
	}
	
	// アイテムグループ取得
	private int get_item_group(GameLib app, int item_no) {
		// Returns the first column of the first row whose bound exceeds item_no: 0–99 give 0,
		// 100–179 give 1, 180–304 give 2 and 305–361 give 4. Anything from 362 up keeps the
		// default 0, and app is not read.
		int num;
		int base_val = 0;
		int[,] base_tbl = new int[,]{
			{ 0, 100 },	// アイテムグループI
			{ 1, 180 },	// アイテムグループII
			{ 2, 305 },	// アイテムグループIII
			{ 4, 362 }	// アイテムグループIV
		};
		for(num = 0; num < base_tbl.GetLength(0); num++) {
			if(item_no < base_tbl[num, 1]) {
				base_val = base_tbl[num, 0];
				break;
			}
		}
		return base_val;
	}
	//タンク取得処理
	private void tr_gauge_add(GameLib app, int add, int idx, int mode = 0){
		// Runs only once scr_hensu[2] reaches 85; below that the gauge is left unchanged.
		if(app.scr_hensu[2] >= 85) {//駆け出し組切り替わり
			int addFlg = 1;
			
			// mode only chooses the last argument passed to soubi_kouka_chk_sub for code 88: 2 for
			// mode 0, 1 otherwise.
			if(mode == 0) {
				add += soubi_kouka_chk_sub(app, idx, 88, 2);
			} else {
				add += soubi_kouka_chk_sub(app, idx, 88, 1);
			}
			// Adds half of column 7 of the otomon_para_tbl row selected by scr_hensu[411], plus
			// (value + 1) / 20 of that row's entry at scr_hensu[3789 + index]. One more point is
			// added when value + 1 is exactly 99.
			add += otomon_para_tbl[app.scr_hensu[411]][7] / 2 + (app.scr_hensu[3789 + app.scr_hensu[411]] + 1) / 20;
			if (app.scr_hensu[3789 + app.scr_hensu[411]] + 1 == 99)
				add++;
			// Code 237 is applied last as an integer percentage of the total, so add 13 with 20
			// gives 13 + 2 = 15. The result is added to scr_hensu[554] and clamped to 0–99.
			add += add * soubi_kouka_chk_sub(app, idx, 237, 1) / 100;
			app.scr_hensu[554] += (short)add;
			if(app.scr_hensu[554] > 99) {
				app.scr_hensu[554] = 99;
			}else if(app.scr_hensu[554] < 0) {
				app.scr_hensu[554] = 0;
			}
		}
	}
	//装備チェック
	private int chr_soubi_chk(GameLib app, int idx, int item_no) {
		// Dispatches on item number: below 180 to the weapon check, 180–227 to the armor check,
		// and 228 and up to ace_soubi_chk.
		int soubi_flg = 0;
		if(item_no < 180) {
			soubi_flg = chr_wep_chk(app, idx, item_no);
		}else if(item_no < 228) {
			soubi_flg = chr_amr_chk(app, idx, item_no);
		}else {
			soubi_flg = ace_soubi_chk(app, idx, item_no);
		}
		return soubi_flg;
	}
	private int chr_wep_chk(GameLib app, int idx, int wep_no) {
		int soubi_flg = 0;
		// In battle only indices below btl_ply_max are looked up, so others return 0. The value
		// read at scr_hensu[1211 + btl_tidx_get2(idx)] selects the equipped weapon at
		// scr_hensu[675 + value]; chr_amr_chk reads armor at 683 + value the same way.
		if(!app.battle_flg || idx < app.btl_ply_max) {
			if(app.scr_hensu[675 + app.scr_hensu[1211+btl_tidx_get2(app, idx)]] == wep_no) {
				soubi_flg++;
			}
		}
		return soubi_flg;
	}
	private int chr_amr_chk(GameLib app, int idx, int amr_no) {
		int soubi_flg = 0;
		if(!app.battle_flg || idx < app.btl_ply_max) {
			if(app.scr_hensu[683 + app.scr_hensu[1211+btl_tidx_get2(app, idx)]] == amr_no) {
				soubi_flg++;
			}
		}
		return soubi_flg;
	}
	
	//演出処理
	private void efe_set(GameLib app, 
						int flg, int time, int spd, int bg, 
						int key_wait){
		// The stored countdown is twice the time the caller passes.
		time *= 2;
		// For kinds 11 and 12, 9999 in spd or bg means 480 or 320. 9998 means the on-screen offset
		// of character v2_scr_chr from the current scroll, so the iris closes on that point.
		if(flg == 12 || flg == 11) {
            if (spd == 9999)
                spd = 480;
            else if (spd == 9998)
                spd = app.gchr_x[app.v2_scr_chr] - app.scr_now_x;
            if (bg == 9999)
                bg = 320;
            else if (bg == 9998)
                bg = app.gchr_y[app.v2_scr_chr] - app.scr_now_y;
		}
		// A running effect that is not one of the fades 13–16 and lacks bit 128 keeps the main
		// slot. The new effect is queued in the fade slot, which stores only kind, time and bg, so
		// spd and key_wait are dropped.
		if(app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0 && app.efe_draw_flg != 15 && app.efe_draw_flg != 13 && app.efe_draw_flg != 16 && app.efe_draw_flg != 14) {
			app.efe_fade_draw_flg = flg;
			app.efe_fade_draw_st_time = app.efe_fade_draw_time = time;
			app.efe_fade_draw_next_bg = bg;
		}else {
			app.efe_draw_flg = flg;
			app.efe_draw_st_time = app.efe_draw_time = time;
			app.efe_draw_spd = spd;
			app.efe_draw_next_bg = bg;
				// bg 9 is replaced by the value in scr_hensu[1251].
				if (bg == 9) {	//MAP背景
					app.efe_draw_next_bg = app.scr_hensu[1251];
				}
			app.efe_draw_key_wait = key_wait;
			// Kinds 4 and 5 give each of 32 rows a start of -(40 + 5·(srnd % 30)) px and a speed
			// in 1/32 px per tick that carries it to about 1048 by the end. With x = -40 and time
			// 60, 1088·32/60 = 580, and -40 + 60·580/32 = 1047.
			if(flg == 5 || flg == 4) {
				for(int i = 0; i < 32; i++) {
					app.efe_draw_slide_x[i] = (short)(-(40 + srnd(app) % 30*5));
					app.efe_draw_slide_spd[i] = (short)((1048 - app.efe_draw_slide_x[i]) * 32 / time);
				}
			}else if(flg == 20 || flg == 19) {
				for(int i = 0; i < 16; i++) {
					app.efe_draw_slide_x[i] = (short)(-8*i);
					app.efe_draw_slide_spd[i] = (short)(1440/time);
				}
				for(int i = 16; i < 32; i++) {
					app.efe_draw_slide_x[i] = (short)(-128+8*(i-16));
					app.efe_draw_slide_spd[i] = (short)(1440/time);
				}
			}else if(flg == 12 || flg == 11) {
				// spd and bg are used up here. The four edge increments are 20.12 fixed point per
				// tick, sized so top and bottom meet at y = bg and left and right at x = spd on
				// the last frame. bg 320 over 60 gives 21845, and 21845·60/4096 is about 319.
				app.efe_draw_spd = app.efe_draw_next_bg = 0;
				// Guards the divisions below; the stored countdown keeps its original value.
				if(time <= 0) {
					time = 1;
				}
				app.efe_para_fix[0] = (bg<<12)/time;
				if(screen_ofy != 0) {
					app.efe_para_fix[1] = ((screen_height-(bg+screen_ofy))<<12)/time;
				}else {
					app.efe_para_fix[1] = ((640-bg)<<12)/time;
				}
				app.efe_para_fix[2] = (spd<<12)/time;
				if(screen_ofx != 0) {
					app.efe_para_fix[3] = ((screen_width-(spd+screen_ofx))<<12)/time;
				}else {
					app.efe_para_fix[3] = ((960-spd)<<12)/time;
				}
			}else if(flg == 21) {
				// Kind 21 sets efe_draw_next_bg to the per-tick zoom change in 16.16, from the
				// current layer_zoom[1] to spd/100, and efe_para_fix[0] to the start zoom. spd 150
				// from 1.0 over 60 gives 546.
				app.efe_draw_next_bg = (int)(((float)(spd)/100.0f-layer_zoom[1])*65536.0f/time);
				app.efe_para_fix[0] = (int)(((float)layer_zoom[1])*65536.0f);
			}
		}
	}
	private void efe_fade(GameLib app) {
		if(app.efe_fade_draw_flg != 0) {
			int bk_spd, bk_bg, bk_time, bk_time2;
			int bk_flg;
			int i;
			// Swaps the queued kind, times and bg into the main fields, draws with efe_draw_sub,
			// copies the fields back to the fade slot and restores the main ones. spd and the
			// slide arrays are not swapped, so the queued effect uses the main slot's values.
			bk_flg = app.efe_draw_flg;	//fade kind
			app.efe_draw_flg = app.efe_fade_draw_flg;
			bk_time = app.efe_draw_st_time;
			bk_time2 = app.efe_draw_time;
			bk_spd = app.efe_draw_next_bg;
			app.efe_draw_st_time = app.efe_fade_draw_st_time;	//fade time
			app.efe_draw_time = app.efe_fade_draw_time;			//fade counter
			app.efe_draw_next_bg = app.efe_fade_draw_next_bg;	//bg number
			efe_draw_sub(app);
			if(app.efe_draw_flg == 15 || app.efe_draw_flg == 13) {		//fadeout
				i = 255 / app.efe_draw_st_time * app.efe_draw_time;
			}else {						//fadein
				i = app.efe_draw_st_time - app.efe_draw_time;
				i = 255 / app.efe_draw_st_time * i;
				if(i > 255) {
					i = 255;
				}
			}
			app.efe_fade_draw_next_bg = app.efe_draw_next_bg;
			app.efe_fade_draw_st_time = app.efe_draw_st_time;
			app.efe_fade_draw_time = app.efe_draw_time;
			app.efe_fade_draw_flg = app.efe_draw_flg;
			// A queued kind with bit 128 set clears the fade slot after this frame.
			if((app.efe_fade_draw_flg & 128) != 0) {
				app.efe_fade_draw_flg = 0;
			}
			app.efe_draw_flg = bk_flg;
			app.efe_draw_next_bg = bk_spd;
			app.efe_draw_st_time = bk_time;
			app.efe_draw_time = bk_time2;
		}
	}
	private void efe_draw(GameLib app) {
		// The main effect is drawn first and the queued one after it, so the fade lies on top.
		if(app.efe_draw_flg != 0) {
			efe_draw_sub(app);
		}
		if(app.efe_fade_draw_flg != 0) {
			efe_fade(app);
		}
	}
	private void efe_draw_sub(GameLib app) {
		int n;
		int x_ofs;
		int t_ofs;
		int back_col;
		int ofs_x;
		int ofs_y;
		
        // w holds the vertical extent (640) and h the horizontal one (960). With nonzero screen
        // offsets they become screen_height and screen_width, and drawing shifts by the negated
        // offsets.
        int w = 640;
        ofs_y = 0;
        ofs_x = 0;
        t_ofs = 166;
        int h = 960;
        if (screen_ofx != 0) {
            ofs_x = -screen_ofx;
            h = screen_width;
        }
        if (screen_ofy != 0) {
            ofs_y = -screen_ofy;
            w = screen_height;
        }
		switch(app.efe_draw_flg) {
		
		case 10:
		case 1:
			t_ofs = screen_height;
			// Flashes col_tbl[efe_draw_next_bg] over the screen. time/2 modulo 2·spd is below 2
			// for 4 of every 4·spd ticks, so spd 3 lights 4 ticks out of 12.
			if(app.efe_draw_time / 2 % (app.efe_draw_spd * 2) < 2) {
				__setColor(app, col_tbl[app.efe_draw_next_bg]);
				_fillRect(ofs_x, ofs_y, h, t_ofs);
			}
			app.map_rewrite_flg = 1;
			break;
		
		case 3:
			__setColor(app, 0);
			// Kind 3 grows 12 black columns, 20 px apart, from 2 px by spd per elapsed tick,
			// capped at h/12 (80 for 960). A nonzero efe_draw_next_bg sets their height.
			n = (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd + 2;
			if(n > h/12) {
				n = h/12;
			}
			if(app.efe_draw_next_bg != 0) {
				w = app.efe_draw_next_bg;
			}
			for(int k=0;k<12;++k) {
				_fillRect(ofs_x+k*20, ofs_y, n, w);
			}			
			app.map_rewrite_flg = 1;
			break;
		
		case 2:
			__setColor(app, 0);
			// Kind 2 runs kind 3 backwards: each column shrinks from h/12 and stays anchored at
			// its right edge, k·20 + 20.
			n = h/12 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd - 2;
			if(n < 0) {
				n = 0;
			}
			if(app.efe_draw_next_bg != 0) {
				w = app.efe_draw_next_bg;
			}
			for(int k=0;k<12;++k) {
				_fillRect(ofs_x+k*20+20-n, ofs_y, n, w);
			}
			app.map_rewrite_flg = 1;
			break;
		
		case 5:	//左から右にスライドイン
			for(int k=0;k<32;++k) {
				__setColor(app, 0);
				// Each of 32 rows of 20 px draws an arrowhead from seven rects 8–32 px wide. Its
				// tip sits at slide_x[k] + 8 plus elapsed ticks times the 1/32 px speed, and a
				// body is filled behind it from slide_x.
				x_ofs = app.efe_draw_slide_x[k] + 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[k] / 32;
				_fillRect(ofs_x+x_ofs, k*20+0, 8, 2);
				_fillRect(ofs_x+x_ofs, k*20+2, 16, 3);
				_fillRect(ofs_x+x_ofs, k*20+5, 24, 3);
				_fillRect(ofs_x+x_ofs, k*20+8, 32, 4);
				_fillRect(ofs_x+x_ofs, k*20+12, 24, 3);
				_fillRect(ofs_x+x_ofs, k*20+15, 16, 3);
				_fillRect(ofs_x+x_ofs, k*20+18, 8, 2);
				_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20, 8 + (app.efe_draw_st_time - app.efe_draw_time)
						* app.efe_draw_slide_spd[k] / 32, 20);
			}
			break;
		
		case 4:
			for(int k =0;k<32;++k) {
				__setColor(app, 0);
				// Kind 4 uses 8 px rows. The arrowhead points left of x_ofs, and the fill covers
				// from x_ofs to the right edge, with its width floored at 0.
				x_ofs = app.efe_draw_slide_x[k] + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[k] / 32;
				_fillRect(ofs_x+x_ofs - 8, k*8, 8, 1);
				_fillRect(ofs_x+x_ofs-16, k*8+1, 16, 1);
				_fillRect(ofs_x+x_ofs-24, k*8+2, 24, 1);
				_fillRect(ofs_x+x_ofs-32, k*8+3, 32, 1);
				_fillRect(ofs_x+x_ofs-24, k*8+4, 24, 1);
				_fillRect(ofs_x+x_ofs-16, k*8+5, 16, 1);
				_fillRect(ofs_x+x_ofs-8, k*8+6, 8, 1);
				_fillRect(ofs_x+x_ofs, k*8, h-x_ofs<0?0:h-x_ofs, 8);
			}
			break;
		
		case 6:
			__setColor(app, 0);
			// Kind 6 draws up to ceil(screen_height/40) stripe pairs at top and bottom. Stripe k
			// starts once k ticks have passed and grows 2 px per tick from 1 to 20, and all
			// stripes shift up by at most 14 px. At 3 ticks, stripes 0–3 are 7, 5, 3 and 1 px.
			x_ofs = (screen_height + 39) / 40;
			for(int k=0;k<x_ofs;++k) {
				if(1 + app.efe_draw_st_time - app.efe_draw_time <= k) {
					break;
				}
				n = 1 + (app.efe_draw_st_time - app.efe_draw_time - k) * 2;
				if(n > 20) {
					n = 20;
				}
				t_ofs = app.efe_draw_st_time - app.efe_draw_time;
				if(t_ofs > 14) {
					t_ofs = 14;
				}
				_fillRect(ofs_x, -screen_ofy+14+k*20-t_ofs, h, n);
				_fillRect(ofs_x, 640+screen_ofy-6-k*20-t_ofs, h, n);
			}
			break;
		
		case 8:
			__setColor(app, 0);
			// Border thickness scales time to 0–120 through a 16.16 factor: st_time 60 and time 30
			// give 131072 and n = 60. Kind 8 shrinks as time counts down, while kind 9 below grows
			// with elapsed ticks.
			n = app.efe_draw_time * (120*65536 / app.efe_draw_st_time) / 65536;
			for(int k=0;k<2;++k) {
				_fillRect(ofs_x, 0, h, n);
				_fillRect(ofs_x, 640-n, h, n);
			}
			for(int k=0;k<2;++k) {
				_fillRect(ofs_x, n, n, 640-n*2);
				_fillRect(ofs_x+h-n, n, n, 640-n*2);
			}
			app.map_rewrite_flg = 1;
			break;
		
		case 9:
			__setColor(app, 0);
			n = (app.efe_draw_st_time - app.efe_draw_time) * (120*65536 / app.efe_draw_st_time) / 65536;
			for(int k=0;k<2;++k) {
				_fillRect(ofs_x, 0, h, n);
				_fillRect(ofs_x, 640-n, h, n);
			}
			for(int k=0;k<2;++k) {
				_fillRect(ofs_x, n, n, 640-n*2);
				_fillRect(ofs_x+h-n, n, n, 640-n*2);
			}
			app.map_rewrite_flg = 1;
			break;
		
		case 13:
		case 14:
			if(app.efe_draw_flg == 13) {
				// Alpha is (255 / st_time) times the remaining ticks (13) or elapsed ticks (14,
				// capped at 255), with the division done first. st_time 60 gives steps of 4 up to
				// 240, and alpha_mode is reset to 0 after the draw.
				n = 255 / app.efe_draw_st_time * app.efe_draw_time;
			}else {
				x_ofs = app.efe_draw_st_time - app.efe_draw_time;
				n = 255 / app.efe_draw_st_time * x_ofs;
				if(n > 255) {
					n = 255;
				}
			}
			shared_data.alpha_mode = 2;
			if(app.efe_draw_next_bg != 0) {
				w = app.efe_draw_next_bg;
			}
			// Black with alpha in the top byte; 15 and 16 below do the same in white with
			// alpha_mode 1.
			fillRectRGB(ofs_x+0, ofs_y+0, h, w, 0x00000000 | ((n&0xff)<<24), 0,1);
			shared_data.alpha_mode = 0;
			break;
		
		case 15:
		case 16:
			if(app.efe_draw_flg == 15) {
				n = 255 / app.efe_draw_st_time * app.efe_draw_time;
			}else {
				x_ofs = app.efe_draw_st_time - app.efe_draw_time;
				n = 255 / app.efe_draw_st_time * x_ofs;
				if(n > 255) {
					n = 255;
				}
			}
			shared_data.alpha_mode = 1;
			if(app.efe_draw_next_bg != 0) {
				w = app.efe_draw_next_bg;
			}
			fillRectRGB(ofs_x+0, ofs_y+0, h, w, 0x00ffffff | ((n&0xff)<<24), 0, 1);
			shared_data.alpha_mode = 0;
			break;
		
		case 17:
		case 18:
			// Kinds 17 and 18 pulse: the angle steps by 180/st_time per elapsed tick, and
			// spd·sin_get(angle)/65536 gives the alpha, of which only the low byte is used. Kind
			// 17 tints with the RGB in efe_draw_next_bg, and kind 18 with white.
			n = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
			n = app.efe_draw_spd * sin_get(n) / 65536;
			if(app.efe_draw_flg == 17) {
				shared_data.alpha_mode = 2;
				back_col = ((app.efe_draw_next_bg >> 0) & 0xff) | (((app.efe_draw_next_bg >> 8) & 0xff) << 8) | (((app.efe_draw_next_bg >> 16) & 0xff) << 16) | (((n >> 0) & 0xff) << 24);
			}else {
				shared_data.alpha_mode = 1;
				back_col = 0x00ffffff | (((n >> 0) & 0xff) << 24);
			}
			fillRectRGB(ofs_x+0, ofs_y+0, h, w, back_col, 0, 1);
			shared_data.alpha_mode = 0;
			break;
		
		case 20:	//左右から中央にスライドイン
			__setColor(app, 0);
			// Kind 20 grows even rows from slide_x on the left and odd rows mirrored from the
			// right edge. Each row has three bands whose widths differ by 4 px to form a point,
			// with rows 16–31 flipped, and all widen by slide_spd per tick from the first frame.
			for(int k=0;k<32;k+=2) {
				if(k < 16) {
					_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+8, 7);
					_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20+7, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+4, 7);
					_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20+14, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k]), 6);
				}else {
					_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k]), 6);
					_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20+6, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+4, 7);
					_fillRect(app.efe_draw_slide_x[k], ofs_x+k*20+13, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+8, 7);
				}
			}
			for(int k=1;k<32;k+=2) {
				if(k < 16) {
					_fillRect(ofs_x+h + (app.efe_draw_slide_x[k])*-1 - (app.efe_draw_st_time-app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])-8, k*20, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+8, 7);
					_fillRect(ofs_x+h + (app.efe_draw_slide_x[k])*-1 - (app.efe_draw_st_time-app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])-4, k*20+7, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+4, 7);
					_fillRect(ofs_x+h + (app.efe_draw_slide_x[k])*-1 - (app.efe_draw_st_time-app.efe_draw_time+1)*(app.efe_draw_slide_spd[k]), k*20+14, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k]), 6);
				}else {
					_fillRect(ofs_x+h + (app.efe_draw_slide_x[k])*-1 - (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k]), k*20, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k]), 6);
					_fillRect(ofs_x+h + (app.efe_draw_slide_x[k])*-1 - (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])-4, k*20+6, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+4, 7);
					_fillRect(ofs_x+h + (app.efe_draw_slide_x[k])*-1 - (app.efe_draw_st_time-app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])-8, k*20+13, (app.efe_draw_st_time - app.efe_draw_time+1)*(app.efe_draw_slide_spd[k])+8, 7);
				}
			}
			break;
		
		
		case 19:	//中央から左右にスライドアウト
			__setColor(app, 0);
			// Kind 19 reverses this: even rows shrink from h + 120, while odd rows start 120 px
			// left and shrink from 1080 as their left edge moves right by slide_spd per elapsed
			// tick.
			for(int k=0;k<32;k+=2) {
				if(k < 16) {
					_fillRect(ofs_x+app.efe_draw_slide_x[k], k*20, h + 120 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+8, 7);
					_fillRect(ofs_x+app.efe_draw_slide_x[k], k*20+7, h + 120 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+4, 7);
					_fillRect(ofs_x+app.efe_draw_slide_x[k], k*20+14, h + 120 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k]), 6);
				}else {
					_fillRect(ofs_x+app.efe_draw_slide_x[k], k*20, h + 120 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k]), 6);
					_fillRect(ofs_x+app.efe_draw_slide_x[k], k*20+6, h + 120 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+4, 7);
					_fillRect(ofs_x+app.efe_draw_slide_x[k], k*20+13, h + 120 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+8, 7);
				}
			}
			for(int k=1;k<32;k+=2) {
				if(k < 16) {
					_fillRect(ofs_x-120 + app.efe_draw_slide_x[k] * -1 + (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k]), k*20, 
							1080 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k]), 7);
					_fillRect(ofs_x-120 + app.efe_draw_slide_x[k] * -1 + (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+4, k*20+7, 1080 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])-4, 7);
					_fillRect(ofs_x-120 + app.efe_draw_slide_x[k] * -1 + (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+8, k*20+14, 1080 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])-8, 6);
				}else {
					_fillRect(ofs_x-120 + app.efe_draw_slide_x[k] * -1 + (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+8, k*20, 
							1080 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])-8, 6);
					_fillRect(ofs_x-120 + app.efe_draw_slide_x[k] * -1 + (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])+4, k*20+6, 1080 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k])-4, 7);
					_fillRect(ofs_x-120 + app.efe_draw_slide_x[k] * -1 + (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k]), k*20+13, 
							1080 - (app.efe_draw_st_time - app.efe_draw_time)*(app.efe_draw_slide_spd[k]), 7);
				}
			}
			break;
		
		
		case 21:
			// Interpolates layer_zoom[1] from the 16.16 start by the per-tick delta; it would
			// reach about spd/100 when elapsed ticks equal st_time.
			layer_zoom[1] = app.efe_para_fix[0]/65536.0f + app.efe_draw_next_bg/65536.0f * (app.efe_draw_st_time-app.efe_draw_time);//拡大値
			break;
		
		case 12:
		case 11:
			__setColor(app, 0);
			// Kind 12 closes the iris with elapsed ticks and kind 11 opens it as time runs down. n
			// is offset by 1, and each efe_para_fix value times n over 4096 gives that side's bar
			// length.
			if(app.efe_draw_flg == 12) {
				n = app.efe_draw_st_time - app.efe_draw_time;
			}else {
				n = app.efe_draw_time;
			}
			n++;
			t_ofs = (int)(app.efe_para_fix[1]*n/4096.0f);
			x_ofs = (int)(app.efe_para_fix[3]*n/4096.0f);
			_fillRect(ofs_x+0, ofs_y+0, h, (int)(app.efe_para_fix[0]*n/4096.0f));
			_fillRect(ofs_x+0, w-t_ofs, h, t_ofs);
			_fillRect(ofs_x+0, ofs_y+0, (int)(app.efe_para_fix[2]*n/4096.0f), w);
			_fillRect(ofs_x+h-x_ofs, ofs_y+0, x_ofs, w);
			break;
		
		case 22:	//読み込み完了まで表示(ビジュアライザギミック)
			// Kind 22 draws nothing for the first 3 steps (6 ticks). For the next 8 steps it shows
			// frames of all_img[39], chosen by column t%2 and row t/2 of 128 px and stretched over
			// the screen. After that, the full 960x640 area is black.
			t_ofs = (app.efe_draw_st_time - app.efe_draw_time) / 2;
			if(t_ofs < 3) {
				;
			}else if(t_ofs < 3+8) {
				t_ofs -= 3;
				SprReqSubF(shared_data.all_img[39], ofs_x+0, ofs_y+0, ((t_ofs%2)*SYS_KEY_BUTTON_ON), t_ofs/2*128, SYS_KEY_BUTTON_ON, 128, 0,0,(h+2)/256.0f, (w+2)/128.0f, 0, -1, 0, 100, 100);
			}else {
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
			}
			break;
		}//switch
	}//func
}//class
