/*
 * Moves characters on a grid of 60-unit cells, where each step is 60 / cel_move_cnt units.
 * gctrl_gchr_move takes a direction code and works out a target position, snapping it to the step
 * grid. It then tests walls with mov_hit_chk, tries a slide around the obstacle with
 * chr_nuru_move_chk, and checks for another character at the target. A free target is stored in
 * gchr_object_x/y and handed to gctrl_gchr_move_add. A blocked or forbidden move instead drives
 * block pushing, stop counters, jump detection, nudging a stopped character and pushing objects.
 * All state is shared through the GameLib fields.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// One row for each gchr_spc value from 5 up; each row maps an image offset (image number minus
	/// 0x58) to the replacement image number that sai_change_set writes.
	/// </summary>
	sbyte[][] saikoro_ptn_chg_tbl;
	
	/// <summary>
	/// Divides each kakoi character's position and size by 60 to get cells, then tests cell (mx,
	/// my) against that footprint. Returns -1 if no footprint holds it. Returns 1 if the cell is
	/// one right and two down from the top-left of the first footprint that holds it, else 0.
	/// Example: kx=3, ky=4, sx=sy=3 gives 1 for (4,6), 0 for (3,4) and -1 for (6,4).
	/// </summary>
	int kakoi_wlk_chk(GameLib app, int mx, int my)
	{
		int ret = -1;
		for (int i = 0; i < app.kakoi_cnt; ++i) {
			int num = app.kakoi_num[i];
			int kx = app.gchr_x[num] / 60;
			int ky = app.gchr_y[num] / 60;
			int sx = app.gchr_atr_size_x[num] / 60;
			int sy = app.gchr_atr_size_y[num] / 60;
			if (mx >= kx && mx < kx + sx && my >= ky && my < ky + sy) {
				ret = 0;
				if (mx == kx + 1 && my == ky + 2) {
					ret = 1;
				}
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// If talk_chk finds something in the player's facing direction, or scr_flg[37] is 5, sets the
	/// airship object to the cell holding the player's centre, rounded down to a multiple of 60.
	/// Example: x=130 with width 60 gives (130+30)/60*60 = 120. Otherwise the airship position is
	/// left unchanged.
	/// </summary>
	void airship_ori_pos_hosei(GameLib app)
	{
		int tal = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], gameSystem.SYS_KEY_BUTTON_ON);
		if (tal > 0) {
			app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}
		else if (app.scr_flg[37] == 5) {
			app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}
	}

	bool airship_top_chk(GameLib app, int num)
	{
		bool ret = false;
		// True only for the player, with scr_flg[37] at 2 and air_ship_ofy at 9 or more.
		if (num == app.plyIdx) {
			if ((app.scr_flg[37] == 2) && (app.air_ship_ofy >= 9)) {
				ret = true;
			}
		}

		return ret;
	}

	void sai_change_set(GameLib app, int num)
	{
		// Only the column is range-checked: an image outside the row falls back to column 0.
		// gchr_spc must already be between 5 and 5 plus the row count minus 1. Example: image 0x5A
		// reads column 2.
		int sai = app.gchr_spc[num] - 5;
		int old = app.gchr_image_num[num] - 0x58;
		if (old < 0 || old >= saikoro_ptn_chg_tbl[sai].Length) {
			old = 0;
		}
		app.gchr_image_num[num] = saikoro_ptn_chg_tbl[sai][old];
		return;
	}

	int touch_mov_cel_chk(GameLib app, int num, int movflg)
	{
		// gctrl_gchr_move always passes movflg 0, so there the result depends only on num, the
		// message wait and the next-position fields.
		int ret = 0;
		// Returns 1 only for characters 0 and 1, with movflg other than 4, no message wait and
		// both next-position fields set. A nonzero sys_save[28] turns it off.
		if (app.sys_save[28] != 0) {
			return 0;
		}
		if (num < 2 && movflg != 4 && app.scr_msg_wait == 0 && app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1) {
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Always returns 0; every result goes into app fields. code bits 0-3 give the direction (0-3
	/// straight, 4-7 diagonal), and bit 16 skips the whole position update. flg 2 lets a forbidden
	/// move go ahead, flg 3 ignores obstacles, and flg 4 skips step rounding.
	/// </summary>
	int gctrl_gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int  ret = 0;
		short nx;
		short ny;
		short ax, ay;
		sbyte muki = code;
		int  flr;
		int chk;
		int img, nurumov;
		int btn_enable;
		int speed_org = speed;
		int hosei = 0;

		// 横歩き判定用タイマ更新
		if (num == 0) {
			move_time_cnter_w = move_time_cnter;
		}

		// キー固定
		btn_enable = (app.gchr_flg[num] & (1024 | 8)) != 0 ? 1 : 0;

		// プレイヤーの移動フラグ更新
		if (num < 2) {
			player_move_flg = 1;
		}

		int org_batsu = 0;

		/* もう一キャラ歩き中はメインキャラが先に処理されるようにしておく */
		if (num < 2 && app.chr_ptn_lock_wait[num] == -1) {
			app.chr_ptn_lock_wait[num] = 6;
		}
		hosei = 0;
		// -2 freezes the character in place. Any negative code reuses gchr_old_move, the last
		// committed direction, so muki and code both take it.
		if (code < 0) {
			if (code == -2) {
				movesize = 0;
				speed = 0;
			}
			muki = code = app.gchr_old_move[num];
		}
		// Stored before any rounding below, so gchr_spd keeps the speed as passed in, or 0 for a
		// -2 freeze.
		app.gchr_spd[num] = (short)speed;

		app.gchr_move_muki[num] = (sbyte)(code & 15);

		// 現在位置のセル座標取得
		nx = app.gchr_x[num];
		ny = app.gchr_y[num];
		// A touch-driven move uses a 30-unit step instead of the rounding below, and its start
		// rounds down to a multiple of 30.
		if (touch_mov_cel_chk(app, num, 0) != 0) {
			movesize = 30;
			// Touch moves snap down to a multiple of 30 and move by that amount.
			nx = (short)((nx / 30) * 30);
			ny = (short)((ny / 30) * 30);
		}
		// Adding 30 before dividing picks the cell nearest the character. Example: nx=89 reads
		// cell 1, nx=90 reads cell 2.
		flr = map_hit_get(app, num, (nx + 30) / 60, (ny + 30) / 60, 0);
		
		app.now_worp_hit = 0;
		if (num == app.plyIdx && gctrl_ex_worp_hit_chk(app, num, nx, ny) == 0) {
			app.now_worp_hit = 1;
		}
		ax = ay = 0;
		// Reset so that only a successful chr_nuru_move_chk leaves a slide target here.
		app.nuru_xw = app.nuru_yw = -1;
		nurumov = 0;

		/*** 移動先のカウンタ更新 ***/
		if (speed == 0 || movesize == 0) { /* スピードが０の場合 */
			// Zeroing both makes the later speed != 0 test skip all collision and commit work.
			speed = 0;
			movesize = 0;
		}
		else if (org_batsu == 0 && flg != 4 && movesize == speed) {		// 移動量とスピードが同じ場合は、まとめる
			// Rounds the shared value up to a multiple of the step. Example: with a step of 15, 20
			// becomes 30.
			speed = movesize = (short)((movesize + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
		}
		if (app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk(app, num, 0) == 0) {
			// An off-grid speed becomes a movesize rounded up to the step, and the speed is spread
			// evenly over whole frames. Example: step 15, speed 20 gives movesize 30, frames
			// (30+19)/20 = 2, speed 30/2 = 15. A speed of 0 takes the else branch, so nothing
			// divides by zero.
			if ((speed % (60 / gameSystem.cel_move_cnt)) != 0) {
				movesize = (short)((speed + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
				speed = (int)((movesize + speed - 1) / speed);
				speed = (movesize / speed);
			}
			else {
				movesize = (short)speed;
			}
		}

		// 現在位置のチェック
		if ((code & 16) == 0) {
			if (num < 2) {
				app.ply_fmov_muki[num] = code;
				// The sub character's speed is replaced by ply_spd_chg only when scr_hensu[4084]
				// has both 2 and 128 set.
				if ((num == app.ply_sub_num) && (app.ply_spd_chg[num] != 0) && ((app.scr_hensu[4084] & 2) != 0) && ((app.scr_hensu[4084] & 128) != 0)) {
					speed = movesize = app.ply_spd_chg[num];
				}
			}
			switch (code) {
				// Diagonal cases 4-7 move on both axes but rewrite code to 0 or 2. gchr_muki and
				// gchr_old_move therefore get a horizontal direction, while muki keeps the
				// diagonal for hit checks.
				case 0:     /*  右 */
					nx += movesize;
					ax += movesize;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						// Snapping rounds toward the direction of travel: up on an axis that
						// grows, down otherwise. The target never lands behind the move.
						nx = (short)((nx + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
						ny = (short)((ny / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
					}
					break;
				case 1:     /*  上 */
					ny -= movesize;
					ay -= movesize;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
						ny = (short)((ny / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
					}
					break;
				case 2:     /*  左 */
					nx -= movesize;
					ax -= movesize;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
						ny = (short)((ny / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
					}
					break;
				case 3:     /*  下 */
					ny += movesize;
					ay += movesize;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
						ny = (short)(((ny + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
					}
					break;
				case 4:     /* 右上 */
					nx += movesize;
					ny -= movesize;
					ax += movesize;
					ay -= movesize;
					code = 0;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
						ny = (short)(((ny / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt)));
					}
					break;
				case 5:     /* 左上 */
					nx -= movesize;
					ny -= movesize;
					ax -= movesize;
					ay -= movesize;
					code = 2;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
						ny = (short)(((ny / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt)));
					}
					break;
				case 6:     /* 左下 */
					nx -= movesize;
					ny += movesize;
					ax -= movesize;
					ay += movesize;
					code = 2;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
						ny = (short)(((ny + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
					}
					break;
				case 7:     /* 右下 */
					nx += movesize;
					ny += movesize;
					ax += movesize;
					ay += movesize;
					if (btn_enable != 0 || (app.move_masu_flg == 2 && num < 2) || (org_batsu != 0 && num == app.plyIdx)) {
						nx = (short)((nx + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
						ny = (short)((ny + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
					}
					code = 0;
					break;
			}
		}
		// 主人公の補正位置による移動セル調整
		if (num < 2) {
			// A player character with ply_spd_chg and an off-step speed has both coordinates
			// rounded up onto the step grid.
			if (app.ply_spd_chg[num] != 0 && (speed % (60 / cel_move_cnt)) != 0) {
				nx = (short)((nx + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
				ny = (short)((ny + 60 / gameSystem.cel_move_cnt - 1) / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
			}
		}

		if (movesize != speed && (movesize % (60 / gameSystem.cel_move_cnt)) != 0) {
			movesize = (short)((movesize / (60 / gameSystem.cel_move_cnt)) * (60 / gameSystem.cel_move_cnt));
		}

		// キャラクタがセル回りにあるかのチェック
		chk = 1;
		// An off-grid target keeps chk at 0 and never calls mov_hit_chk, so it is judged only by
		// comparing 0 with atrWlk[1].
		if ((nx % (60 / gameSystem.cel_move_cnt)) != 0 || (ny % (60 / gameSystem.cel_move_cnt)) != 0) {	 /* キャラがセルの回りにいない場合 */
			chk = 0;
		}

		// キャラクタの向き設定
		if ((app.gchr_flg[num] & 128) == 0) {
			app.gchr_muki[num] = (sbyte)(code & 15);
		}

		// Collision, commit and blocked handling all need bit 16 clear and a nonzero speed.
		// Otherwise only the direction and speed fields above have changed.
		if ((code & 16) == 0 && speed != 0) {
			if (chk == 0) { 		 /* キャラがセルの回りにいない場合 */
				chk = 0;
			} 
			else {
				chk = mov_hit_chk(app, num, nx, ny, muki, 0);
				// A long step (more than one grid step) that starts on floor above
				// atrWlk[22] is probed again from the nuru_chk_tbl offset. A wall there
				// turns the move into a forbidden one (0x2000).
				if ((speed > (60 / cel_move_cnt)) && 
				    (flr > app.atrWlk[22] && chk < app.atrWlk[1])) {
					/* 当たりではないが、下半分出発の場合は続行可か調べる */
					int x = ((app.gchr_x[num] + nuru_chk_tbl[muki][0][0]) / (60 / gameSystem.cel_move_cnt)) *(60 / gameSystem.cel_move_cnt);
					int y = ((app.gchr_y[num] + nuru_chk_tbl[muki][0][1]) / (60 / gameSystem.cel_move_cnt)) *(60 / gameSystem.cel_move_cnt);
					chk = mov_hit_chk(app, num, (short)x, (short)y , muki, 0);
					if (chk >= app.atrWlk[1]) {
						chk = 0x2000;
					}
				}
			}
			// A player with ply_hit_mst set only has it cleared, and no slide is tried. For
			// others, a slide is applied only when flr is at most atrWlk[3] or above atrWlk[5];
			// any other floor makes the move forbidden.
			if (chk >= app.atrWlk[1] || (chk & 0x2000) != 0) {	/* 当たりの場合 */
				if (num == app.plyIdx && app.ply_hit_mst != 0) {
					app.ply_hit_mst = 0;
				}
				else if (org_batsu == 2 && num < 2) {
					/* 斜め移動不可なら当たり位置からｽﾄｯﾌﾟ */
				}
				else if (org_batsu != 0 && num == app.plyIdx) {
				}
				else {
					/* ふみ抜け床値を初めに調べる */

					nurumov = chr_nuru_move_chk(app, num, muki, speed);
					if (nurumov != 0) {
						if ((flr <= app.atrWlk[3]) || (flr > app.atrWlk[5])) {
							/* 斜め当たり回避の方向取得 */
							if ((app.scr_hensu[4084] & 12) != 0) {
								// With scr_hensu[4084] bit 4 or 8, ax/ay become the
								// ply_mov_add_get offsets toward the slide target instead of the
								// plain direction offsets.
								ax = (short)(ply_mov_add_get(app, app.nuru_xw - app.gchr_x[num], speed));
								ay = (short)(ply_mov_add_get(app, app.nuru_yw - app.gchr_y[num], speed));
							}

							nx = app.nuru_xw;           /* 移動補正行う */
							ny = app.nuru_yw;

							/* サブキャラをセル移動する必要があるため、ウエイト入れる */
							if (speed > (60 / cel_move_cnt) && num < 2) {
								if (chk >= app.atrWlk[1]) {
									// Passed to gctrl_gchr_move_add as its hosei argument.
									hosei = 2;
								}
							}
							
							app.move_add_muki = (sbyte)app.nuru_vec;

							if ((app.gchr_flg[num] & (1024 | 128 | 8)) == 0) {
								app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
							}
							// After a slide, the later obstacle tests see 3 rather than the
							// original hit value.
							chk = 3;			/* 障害物 */
							/* 移動禁止は壁として扱う */
							if (nurumov == 2) {
								chk = 0x2000;
							}
						}
						else {
							chk = 0x2000;		/* 移動禁止 */
						}
					}
				}
			}

			if (app.gchr_char_type[num] == 1 &&			// キャラクタのチェック
				app.gchr_move_type[num] != 14 &&		// 睡眠壁でない
				(chk & 0x2000) == 0) {			// 移動禁止範囲でない
				int idx;
				idx = gctrl_chr_idx_search(app, num, nx, ny, 0);
				// A result of 0x100, or a door, chest or similar type (2, 9, 11, 12) at
				// the target, blocks ordinary characters.
				if (idx == 0x100 || (idx != -1 && (app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 9 || app.gchr_char_type[idx] == 11 || app.gchr_char_type[idx] == 12))) {
					chk = app.atrWlk[1];		/* 障害物 */
				}
			}

			// Types 2, 9, 11 and 12 still move when the move is forbidden.
			if ((chk & 0x2000) == 0 || flg == 2 ||		// 移動制限なし
				app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12) {	// 扉・宝箱はover 2 move
				// Commits the move when chk is below atrWlk[1], when flag 0x40000 is set, or when
				// flg is 3.
				if (chk < app.atrWlk[1] || (app.gchr_flg[num] & (0x40000)) != 0 || flg == 3) {			// 障害物はなし
					if (app.gchr_move_type[num] == 0 && app.plyIdx == num) {
										/* 主人公の移動処理 */
						app.ply_old_x = app.gchr_x[num];
						app.ply_old_y = app.gchr_y[num];

						app.ply_now_x = nx;
						app.ply_now_y = ny;
					}

					if (app.gchr_move_type[num] == 5) {
						// プレイヤーがいるかどうかチェック
						mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
					}

					// The new target is written before chr_height_set and gctrl_gchr_move_add run,
					// so both see it. gchr_x/y themselves are not changed here.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = nx;
					app.gchr_object_y[num] = ny;

					chr_height_set(app, num);
					gctrl_gchr_move_add(app, num, hosei, -1);

					if (app.gchr_move_type[num] == 5) {
						// プレイヤーがいるかどうかチェック
						mov_flor_think(app, num, nx, ny);
					}
				}
				else {
					if (app.gchr_move_type[num] == 10) {		// ブロック移動
						sbyte tmpm;
						short ox, oy;
						
						// Type 10 slides against its move direction ((muki+2)&3, so 0 becomes 2)
						// in 60-unit steps while hit_chk stays below atrWlk[2]. It settles on the
						// last cell passed, and genCnt gets the character found there.
						tmpm = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
						
						ox = app.gchr_object_x[num];
						oy = app.gchr_object_y[num];
						
						while (hit_chk(app, ox, oy, tmpm, 60) < app.atrWlk[2]) {
							ox = (short)app.hitX;
							oy = (short)app.hitY;
						}
						app.gchr_x[num] = app.gchr_object_x[num] = ox;
						app.gchr_y[num] = app.gchr_object_y[num] = oy;

						app.genCnt = gctrl_chr_idx_search(app, num, ox, oy, 1);
					}
					else if (app.gchr_move_type[num] == 11) {		// ブロック逆移動
						// Type 11 only turns back, using the same opposite-direction formula.
						app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
					}
					else if (app.gchr_move_type[num] == 12) {	// 穴を塞ぐ
						/* 穴をふさぐ */
						app.gchr_flg[num] |= 16;
						app.map_rewrite_flg = 1;
					}
					else if (app.gchr_move_type[num] == 13) {		// 祝福ブロック
						/* 押されたら消える岩 */
						app.gchr_atr_type[num] = 2;
						app.gchr_move_type[num] = 1;
						app.gchr_hp[num] = 0;
						app.gchr_flg[num] &= ~0x2000080;
					}
					else {
						// The stop counter stops growing at 80.
						if (app.gchr_stp_cnt[num] < 80) {
							app.gchr_stp_cnt[num]++;
						}

						if (num == app.plyIdx) {
							app.movKey = 0;
							// With worpWalk set, both warp fields become 1 and bit 4 of
							// player_walk_end_flg is raised. Jump detection is then skipped.
							if (app.worpWalk != 0) {
								app.worpWalkOld = app.worpWalk = 1;
								app.player_walk_end_flg |= 4;
							}
							else if ((app.scr_hensu[4084] & 16) == 0) {
								// ply_jmp_cnt counts blocked calls. From 0, the first two raise it
								// to 2, and the third resets it and calls ply_jump_chk. A positive
								// result sets the facing, marks the jump with flag bits and starts
								// action 10.
								if (app.ply_jmp_cnt > 1) {
									int tmp_muki = app.gchr_muki[num] & 3;
									app.ply_jmp_cnt = 0;
									if (ply_jump_chk(app, nx, ny, (sbyte)tmp_muki) > 0) {			/* ジャンプ検出 */
										app.gchr_muki[num] = (sbyte)tmp_muki;
										app.scr_hensu[4084] |= 16;
										app.gchr_flg[num] |= 64;
										if ((app.scr_hensu[4084] & 4) != 0) {
											app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
										}
										app.ply_sub_jmp_vec = app.gchr_muki[num];
										
										ply_status_init(app);
										ply_act_init(app, app.plyIdx, 10);
									}
								}
								else {
									app.ply_jmp_cnt++;
								}
							}
						}
						else {		// プレイヤー以外の移動制限によるストップ
							// Characters with 0x1000000 get gchr_out_cnt 16 unless they are move
							// type 9 or have 0x4000000. They also lose the masked flag bits and
							// reset the damage accumulator and mst_mov_typ.
							if ((app.gchr_flg[num] & 0x1000000) != 0) {  // 最初からはみ出しあり
								if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 0x4000000) == 0) {  // ポーン以外
									app.gchr_out_cnt[num] = 16;
								}
								app.gchr_flg[num] &= ~0x5080040;
								app.gchr_dam_acm[num] = 0;
								app.mst_mov_typ[num] = 0;
							}
						}
					}
				}
			}
			else {		// 移動制限
				// The forbidden branch does nothing for a character with zero or lower hp.
				if (app.gchr_hp[num] > 0) {
					if (app.gchr_stp_cnt[num] < 80) {
						app.gchr_stp_cnt[num]++;
					}
					if (num == app.plyIdx) {	// プレイヤー
						app.movKey = 0;
						if ((chk & 0x2000) != 0 && app.worpWalk > 0) {
							app.worpWalkOld = app.worpWalk = 0;
						}
						// When chr_nuru_move_chk returned 2, talk_chk looks along the slide vector
						// instead of the move direction.
						img = nurumov != 2 ? app.gchr_move_muki[num] : app.nuru_vec;

						/* 話しかけチェック(主人公対キャラクタ） */
						int idx;

						idx = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)img, 1);
						if (idx != -1 && (app.gchr_flg[app.plyIdx] & (64 | 128)) == 0) {
							if (app.gchr_char_type[idx] == 1 && app.gchr_hp[idx] > 0) {	 /* キャラクタ&生存 */

								if (num == 0) {
									if (((app.scr_hensu[4084] & 12) == 0) && char_atr_chk(app, num, img, idx)) { /* 主人公のみ方向ベクトルを不幸目 */
										/* 向き固定じゃない */
										/* 触ってはいけない物体にキーが押されて移動中 */
									}
									else if (app.gchr_stp_cnt[idx] != 0 && app.gchr_out_cnt[idx] == 0 && app.gchr_move_type[idx] != 9) {   /* 停止してる */
										// Turns the stopped character 90 degrees either way from
										// the player's facing, at random. Example: facing 0 with
										// -1 gives (0-1)&3 = 3.
										app.gchr_muki[idx] = (sbyte)(((app.gchr_muki[app.plyIdx] + ((srnd(app) & 1) == 0 ? -1 : 1)) & 3));
										app.gchr_flg[idx] |= 0x400;
										app.gchr_stp_cnt[idx] = 0;
									}
								}
							}
							else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[4084] & 12) == 0) {/* 主人公の移動中でｴﾌｪｸﾄ以外 */
								if (app.gchr_move_muki[num] < 4) {		/* 基本アングル */
									if (app.gchr_char_type[idx] == 4 && app.gchr_muki[idx] != 0) {    /* 物体 */


										// Only one pushed object at a time is tracked in pshChr;
										// pushing a different one drops the push. Speed is capped
										// at one step. tx/ty is the object's next position, and
										// the push goes ahead only if that spot is free and
										// psh_chk agrees.
										if (app.pshChr == -1 || app.pshChr == idx) {
											short tx;
											short ty;
											int check_hit;
											short ax1, ay1;
											short ax2, ay2;

											if (speed > 60 / cel_move_cnt) {
												speed = 60 / cel_move_cnt;
											}
											tx = muki_pos_get(app, 0, app.gchr_x[idx], code, speed);
											ty = muki_pos_get(app, 1, app.gchr_y[idx], code, speed);
											
											check_hit = mov_hit_chk(app, idx, tx, ty, code, 0);
											if (check_hit < app.atrWlk[1] && (check_hit & 0x2000) == 0 && psh_chk(app, idx)) {
												ax1 = muki_pos_get(app, 0, app.gchr_x[idx], code, 60);
												ay1 = muki_pos_get(app, 1, app.gchr_y[idx], code, 60);

												ax2 = muki_pos_get(app, 0, app.gchr_x[num], code, 60);
												ay2 = muki_pos_get(app, 1, app.gchr_y[num], code, 60);

												ax = muki_pos_get(app, 0, app.gchr_x[num], code, speed);
												ay = muki_pos_get(app, 1, app.gchr_y[num], code, speed);
												// On a vertical push (odd code) both characters line
												// up on the object's x; otherwise they line up on
												// its y.
												if ((code & 1) != 0) {
													ax2 = ax1 = ax = tx;
												}
												else {
													ay2 = ay1 = ay = ty;
												}

												if (app.pshChr == -1) {
													// The sound plays only when a new push starts, not
													// on every frame of an ongoing one.
													snd_req_sub(app, 21, 1);
												}
												app.player_walk_end_flg |= 2;

												app.gchr_old_move[num] = code;
												app.gchr_object_x[num] = ax2;
												app.gchr_object_y[num] = ay2;
												app.gchr_x[num] = ax;
												app.gchr_y[num] = ay;
												// Stored shifted left by 16 bits, the scale
												// ply_fmov_x/y use.
												app.ply_fmov_x[num] = ax << 16;
												app.ply_fmov_y[num] = ay << 16;

												app.gchr_think_cnt[num] = 1;
												app.gchr_spd[num] = (short)speed;
												app.pshChr = idx;
												app.gchr_old_move[app.pshChr] = code;
												app.gchr_x[app.pshChr] = tx;
												app.gchr_y[app.pshChr] = ty;
												app.gchr_object_x[app.pshChr] = ax1;
												app.gchr_object_y[app.pshChr] = ay1;
												app.gchr_think_cnt[app.pshChr] = 1;
												app.gchr_spd[app.pshChr] = (short)speed;

												chr_height_set(app, num);
												chr_height_set(app, app.pshChr);

												// Set only at the start of a push to the frame count
												// for one cell, at least 1. Example: speed 15 gives
												// 60/15 = 4.
												if (app.pshCnt < 0) {
													if (speed > 0) {
														app.pshCnt = 60 / speed;
													}
													if (app.pshCnt < 1) {
														app.pshCnt = 1;
													}
												}
											}
											else {
												// A blocked push resets both pshChr and pshCnt to
												// -1.
												if (app.pshChr >= 0) {
													app.pshChr = app.pshCnt = -1;
												}
											}
										}
										else if (app.pshChr >= 0) {
											app.pshChr = app.pshCnt = -1;
										}
									}
								}
							}
						}
					}
					else {		// プレイヤー以外の移動制限によるストップ
						if ((app.gchr_flg[num] & 0x1000000) != 0) {  // 最初からはみ出しあり
							if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 0x4000000) == 0) {  // ポーン以外
								app.gchr_out_cnt[num] = 16;
							}
							// Same reset as for a non-player stopped on an obstacle, except
							// gchr_dam_acm is left as is.
							app.gchr_flg[num] &= ~0x5080040;
							app.mst_mov_typ[num] = 0;
						}
						else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13) {	// スイッチ岩
							// Blocked types 10-13 look for a character at the target. A type 4
							// there makes this one a type 1 with hp 0. A living one is stored in
							// scr_hensu[262] before Scr_event_go_chk runs.
							app.worp_on_flg = 1;
							app.genCnt = gctrl_chr_idx_search(app, num, nx, ny, 1);
							if (app.genCnt != -1) {
								if (app.gchr_char_type[app.genCnt] == 4) {
									app.gchr_move_type[num] = 1;
									app.gchr_hp[num] = 0;
									app.gchr_flg[num] &= ~0x2000080;
								}
								if (app.gchr_hp[app.genCnt] > 0) {
									app.scr_hensu[262] = (short)app.genCnt;
									Scr_event_go_chk(app, (short)num);
								}
							}
							// The 13 type always disappears once it stops.
							if (app.gchr_move_type[num] == 13) {
								app.gchr_move_type[num] = 1;
								app.gchr_hp[num] = 0;
								app.gchr_flg[num] &= ~0x2000080;
							}
						}
					}
				}
			}
		}


		// ret is never changed, so the caller always receives 0.
		return (ret);
	}
}
