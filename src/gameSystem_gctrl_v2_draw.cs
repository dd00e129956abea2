/*
 * Draws each frame for scroll views 0 through scr_hensu[451], with the character each view follows
 * stored at scr_hensu[452 + view]. Each view is saved in the app's per-view v2_* arrays, and the
 * push/pop helpers copy one view between those arrays and the single set of active scroll fields.
 * Every view's map layers, characters and overlays are drawn, then the mini map and view
 * separator, then queued requests are flushed. The sprite helpers clip and place against the
 * active fields (scr_put_dot_size_x, scr_ofs_x, draw_chr_line), so a view must be loaded before
 * they are called. Also here: resetting character and game state, placing the player, and small
 * direction, distance and speed helpers.
 */
using UnityEngine;

public partial class gameSystem
{
		/// <summary>
		/// Each view is drawn between v2_scr_push and v2_scr_pop for the same index, so the scroll
		/// and offset values it reads and changes are kept for that view alone.
		/// </summary>
		private void gctrl_v2_ctrl_draw(gameSystem.GameLib app)
		{
				
				top_draw_chr_init (app);
				// Inclusive bound: a value of 0 in scr_hensu[451] still draws view 0, and 1 draws
				// views 0 and 1.
				for (int num = 0; num <= app.scr_hensu[451]; num++) {
						app.v2_scr_idx = (short)num;
						app.v2_scr_chr = app.scr_hensu[452 + num];
						v2_scr_push (app, num);

						// Clipping is off while layer 1 is zoomed or zoom_normal_flg is set, and
						// it is turned back on after this view's drawing.
						if (layer_zoom [1] != 1 || this.zoom_normal_flg != 0) {
								this.clip_enable_flg = false;
						}
						
						// With one view the scroll area is the whole screen; otherwise the call
						// gets a half-width area that starts at screen_width / 2.
						if (app.scr_hensu [451] == 0) {
								gctrl_scroll_map (app, (int)app.gchr_x [app.v2_scr_chr], (int)app.gchr_y [app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
						} else {
								gctrl_scroll_map (app, (int)app.gchr_x [app.v2_scr_chr], (int)app.gchr_y [app.v2_scr_chr], screen_width / 2, 0, screen_width / 2, screen_height, 0);
						}

		
						
						// The mini map position is copied into mini_map_posi_w before drawing, and
						// mini_map_posi is cleared to -1 once the view is drawn.
						mini_map_posi_w = mini_map_posi;

						// When scr_flg[59] is set, the map and characters are skipped and only a
						// 1x1 black rectangle is filled.
						if (app.scr_flg [59] == 0) {
								// Draw order sets stacking: map layer 0, characters from
								// char_disp_sub2, layer 2, a sort and flush of queued sprites,
								// image effects, the main characters, layers 1 and 3, then
								// char_disp_sub.
								gctrl_scr_map_write (app, (int)app.v2_scr_ofs_x [num], app.v2_scr_ofs_y [num], 0);
								char_disp_sub2 (app);
								gctrl_scr_map_write (app, (int)app.v2_scr_ofs_x [num], app.v2_scr_ofs_y [num], 2);

								
								SprReqSort (0, shared_data.spr_req_cnt);
								SprReqTrans (0, shared_data.spr_req_cnt, 1);

								gameSystem.ImageEffect.Draw ();
								
								char_disp (app);
					
								gctrl_scr_map_write (app, (int)app.v2_scr_ofs_x [num], app.v2_scr_ofs_y [num], 1);
								gctrl_scr_map_write (app, (int)app.v2_scr_ofs_x [num], app.v2_scr_ofs_y [num], 3);
								char_disp_sub (app);


								// The next-position marker is shown only when both coordinates are
								// non-negative and the talk id is not 9999; its map position is
								// turned into view coordinates by subtracting the scroll and
								// adding the write offsets.
								if (app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999) {
										int point_x = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
										int point_y = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy - screen_ofy;
										// Alpha pulses over 40 ticks; for example, sysTim 20 gives
										// index (20 / 4) % 10 = 5, table value 50, alpha 50.
										draw_ptn_sub2 (app, 145, point_x + 4, point_y + 32, 100, 100,
												         0, 100 - this.mark_alpha_tbl [(app.sysTim / 4) % 10], 100, 0, 0, 0, 0, 0, 0);
								}

								// sys_flag_3gs is cleared only for this flush and then restored,
								// so later code still sees its old value.
								if (shared_data.sys_flag_3gs != 0) {
										int bak = shared_data.sys_flag_3gs;
										shared_data.sys_flag_3gs = 0;
										SprReqSort (0, shared_data.spr_req_cnt);
										SprReqTrans (0, shared_data.spr_req_cnt, 1);
										
										shared_data.sys_flag_3gs = bak;
								}

								//吹き出し
								fukidasi_draw (app);
								map_top_obj_chk (app);
								map_top_obj_draw (app);
								top_draw_chr_disp (app);
								
								//書き込んだ情報を描画
								SprReqSort (0, shared_data.spr_req_cnt);
								SprReqTrans (0, shared_data.spr_req_cnt, 1);

								// Cleared after use so a stale position is not reused in the next
								// view or frame.
								mini_map_posi = -1;
								
						} else {
		
								this.__setColor (app, 0);
								this._fillRect (0, 0, 1, 1);
		
						}
						if (layer_zoom [1] != 1 || this.zoom_normal_flg != 0) {
								this.clip_enable_flg = true;
						}
						v2_scr_pop (app, num);
				}
				//分散描画ここまで

				if (app.gamPha != (short)41) {
						// && binds tighter than ||, so outside gamPha 13 the menu and
						// scr_flg tests are skipped.
						if (app.mnuFlg == 0 && app.scr_flg [56] == 0 || app.gamPha != (short)13) {
								// The mini map is drawn only while scr_hensu[462] is 0 and either
								// no lock or message wait is active, or scr_hensu[254] is one of
								// 26, 27, 39 or 40.
								if (app.scr_hensu [462] == 0) {
										//エフェクト暗転中でない and ( システムメッセージ非表示中 or (atk かプロペラか穴or連結中) )
										if (!Scr_lock_chk (app) && app.scr_msg_wait == 0
												|| (app.scr_hensu [254] == 39 || app.scr_hensu [254] == 40 || app.scr_hensu [254] == 26 || app.scr_hensu [254] == 27)) {
												//ミニマップ描画
												if (app.scr_hensu [451] > 0) {
														// With several views the loop walks them in reverse
														// and draws the mini map only in the view that
														// follows plyIdx, loading that view's scroll state
														// first.
														for (int num = app.scr_hensu [451]; num >= 0; num--) {
																app.v2_scr_idx = (short)num;
																app.v2_scr_chr = app.scr_hensu [452 + num];
																v2_scr_push (app, num);

																if (app.v2_scr_chr == app.plyIdx) {
																		mini_map_draw (app);
																}
																v2_scr_pop (app, num);
														}
												} else {
														mini_map_draw (app);
												}
										}
								}
						}
				}

				if (app.scr_hensu [451] != 0) {
						this.__setColor (app, 0xFFFFFF);
						this._fillRect (app.v2_scr_ofs_x [1] - 1, app.v2_scr_ofs_y [1], 2, app.v2_scr_put_dot_size_y [1]);
				}
//	コマンドを順次実行する
				this.req_flush (1);

				//メインレイヤーのカメラをズームさせる
				this.g2d_req_init (layer_zoom [cam_layer]);
				
				//チップオブジェクトの描画リクエスト
				this.map_top_obj_draw2 (app);

				//障害物描画
				this.top_half_draw (app);

		}

		// キャラのパターン (set_002 480x300, 60x60 のコマ): x, y, 幅, 高さ, x 補正, y 補正
		// 行ごとに 主人公, 村人, 店主, 宝箱, 予備; 向き*2 + コマ
		private short[] chr_ptn = {
			0, 0, 60, 60, 0, 0, 60, 0, 60, 60, 0, 0, 120, 0, 60, 60, 0, 0, 180, 0, 60, 60, 0, 0, 240, 0, 60, 60, 0, 0, 300, 0, 60, 60, 0, 0, 360, 0, 60, 60, 0, 0, 420, 0, 60, 60, 0, 0,
			0, 60, 60, 60, 0, 0, 60, 60, 60, 60, 0, 0, 120, 60, 60, 60, 0, 0, 180, 60, 60, 60, 0, 0, 240, 60, 60, 60, 0, 0, 300, 60, 60, 60, 0, 0, 360, 60, 60, 60, 0, 0, 420, 60, 60, 60, 0, 0,
			0, 120, 60, 60, 0, 0, 60, 120, 60, 60, 0, 0, 120, 120, 60, 60, 0, 0, 180, 120, 60, 60, 0, 0, 240, 120, 60, 60, 0, 0, 300, 120, 60, 60, 0, 0, 360, 120, 60, 60, 0, 0, 420, 120, 60, 60, 0, 0,
			0, 180, 60, 60, 0, 0, 60, 180, 60, 60, 0, 0, 120, 180, 60, 60, 0, 0, 180, 180, 60, 60, 0, 0, 240, 180, 60, 60, 0, 0, 300, 180, 60, 60, 0, 0, 360, 180, 60, 60, 0, 0, 420, 180, 60, 60, 0, 0,
			0, 240, 60, 60, 0, 0, 60, 240, 60, 60, 0, 0, 120, 240, 60, 60, 0, 0, 180, 240, 60, 60, 0, 0, 240, 240, 60, 60, 0, 0, 300, 240, 60, 60, 0, 0, 360, 240, 60, 60, 0, 0, 420, 240, 60, 60, 0, 0,
		};
		/// <summary>
		/// Fade amounts for the next-position marker, rising from 0 to 50 and back over ten steps.
		/// </summary>
		private int[] mark_alpha_tbl = { 0, 10, 20, 30, 40, 50, 40, 30, 20, 10 };
		/// <summary>
		/// Loads slot idx of the per-view arrays into the active scroll fields; gctrl_v2_scr_pop
		/// copies them back after drawing.
		/// </summary>
		private void gctrl_v2_scr_push (gameSystem.GameLib app, int idx)
		{
				app.add_scr_x = app.v2_add_scr_x [idx];
				app.add_scr_y = app.v2_add_scr_y [idx];
		
				app.scr_x = app.scr_y = -1;
				app.scr_now_x = app.v2_scr_x [idx];
				app.scr_now_y = app.v2_scr_y [idx];
				app.scr_x = app.v2_old_scr_x [idx];
				app.scr_y = app.v2_old_scr_y [idx];
				app.scr_min_x = app.v2_scr_min_x [idx];
				app.scr_min_y = app.v2_scr_min_y [idx];
				app.scr_max_x = app.v2_scr_max_x [idx];
				app.scr_max_y = app.v2_scr_max_y [idx];
		
				app.scr_put_size_x = app.v2_scr_put_size_x [idx];
				app.scr_put_size_y = app.v2_scr_put_size_y [idx];
				app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x [idx];
				app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y [idx];
				app.scr_ofs_x = app.v2_scr_ofs_x [idx];
				app.scr_ofs_y = app.v2_scr_ofs_y [idx];
		}
		
		/// <summary>
		/// Writes the active fields back into slot idx; the current position is stored in both
		/// v2_scr_x/y and v2_scr_now_x/y, and push reads only v2_scr_x/y.
		/// </summary>
		private void gctrl_v2_scr_pop (gameSystem.GameLib app, int idx)
		{
		
				app.v2_old_scr_x [idx] = app.scr_x;
				app.v2_old_scr_y [idx] = app.scr_y;
				app.v2_scr_x [idx] = app.scr_now_x;
				app.v2_scr_y [idx] = app.scr_now_y;
		
				app.v2_add_scr_x [idx] = app.add_scr_x;
				app.v2_add_scr_y [idx] = app.add_scr_y;
				app.v2_scr_now_x [idx] = app.scr_now_x;
				app.v2_scr_now_y [idx] = app.scr_now_y;
				app.v2_scr_min_x [idx] = app.scr_min_x;
				app.v2_scr_min_y [idx] = app.scr_min_y;
				app.v2_scr_max_x [idx] = app.scr_max_x;
				app.v2_scr_max_y [idx] = app.scr_max_y;
		
				app.v2_scr_put_size_x [idx] = app.scr_put_size_x;
				app.v2_scr_put_size_y [idx] = app.scr_put_size_y;
				app.v2_scr_put_dot_size_x [idx] = app.scr_put_dot_size_x;
				app.v2_scr_put_dot_size_y [idx] = app.scr_put_dot_size_y;
				app.v2_scr_ofs_x [idx] = app.scr_ofs_x;
				app.v2_scr_ofs_y [idx] = app.scr_ofs_y;
		}
		
		/// <summary>
		/// Sets the scroll limits of one view; gctrl_v2_scr_push puts them into scr_min/max on the
		/// next load.
		/// </summary>
		private void gctrl_v2_scr_stop_set (gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
		{
		
				app.v2_scr_min_x [idx] = min_x;
				app.v2_scr_min_y [idx] = min_y;
				app.v2_scr_max_x [idx] = max_x;
				app.v2_scr_max_y [idx] = max_y;
		}
		
		/// <summary>
		/// The view's character, sizes and screen offset are changed only when map_continue_flg is
		/// set or bit 2048 of scr_hensu[4084] is clear; the scroll position is always reset to
		/// character chr's position.
		/// </summary>
		private void gctrl_v2_scr_data_set (gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y)
		{
				if (app.map_continue_flg != 0 || (app.scr_hensu [4084] & 2048) == 0) {
						app.scr_hensu [452 + idx] = (short)chr;
		
						app.v2_scr_put_size_x [idx] = put_x;
						app.v2_scr_put_size_y [idx] = put_y;
						
						app.v2_scr_put_dot_size_x [idx] = put_dot_x;
						app.v2_scr_put_dot_size_y [idx] = put_dot_y;
						
						app.v2_scr_ofs_x [idx] = ofs_x;
						app.v2_scr_ofs_y [idx] = ofs_y;
				}
		
				app.v2_scr_x [idx] = app.gchr_x [chr];
				app.v2_scr_y [idx] = app.gchr_y [chr];
		}

		/// <summary>
		/// Returns 1 only when chr is followed by view 1 and not by view 0; in every other case,
		/// including a character no view follows, it returns 0.
		/// </summary>
		private int gctrl_v2_chr_view_idx_get (gameSystem.GameLib app, int chr)
		{
				if (app.scr_hensu [453] == chr && app.scr_hensu [452] != chr) {
						return 1;
				}
				return 0;
		}

		/// <summary>
		/// Returns the first view whose area overlaps the character's box, or -1; the area is
		/// widened by 60 to the left and top. For example, a view at x 600 with width 480 matches
		/// when x + size_x &gt; 540 and x &lt; 1080.
		/// </summary>
		private int gctrl_v2_chr_view_idx_area_get (gameSystem.GameLib app, int chr)
		{
				int num;
				int x = app.gchr_x [chr];
				int y = app.gchr_y [chr];
				int size_x = app.gchr_atr_size_x [chr];
				int size_y = app.gchr_atr_size_y [chr];
				for (num = 0; num <= app.scr_hensu [451]; num++) {
						if (x + size_x > app.v2_scr_x [num] - 60
								&& x < app.v2_scr_x [num] + app.v2_scr_put_dot_size_x [num]
								&& y + size_y > app.v2_scr_y [num] - 60
								&& y < app.v2_scr_y [num] + app.v2_scr_put_dot_size_y [num]) {
								return num;
						}
				}
				return -1;
		}
		
		/// <summary>
		/// Recomputes scroll limits and base position around character num; in split mode only a
		/// view already following num is updated, and if none does, only the map stop and
		/// next_sroll_init change.
		/// </summary>
		private void gctrl_char_view_change (gameSystem.GameLib app, int num)
		{
				gctrl_map_stop_set (app, app.gchr_x [num], app.gchr_y [num]);
		
				if (app.scr_hensu [451] == 0) {
						gctrl_scroll_base_pos_get (app, app.gchr_x [num], app.gchr_y [num]);
			
						app.v2_scr_x [0] = app.scr_now_x;
						app.v2_scr_y [0] = app.scr_now_y;
						app.scr_hensu [452] = (short)num;
						gctrl_v2_scr_stop_set (app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
				} else {
						for (int idx = 0; idx < 2; idx++) {
								if (app.scr_hensu [452 + idx] == num) {
										gctrl_scroll_base_pos_get (app, app.gchr_x [num], app.gchr_y [num]);
							
										app.v2_scr_x [idx] = app.scr_now_x;
										app.v2_scr_y [idx] = app.scr_now_y;
										gctrl_v2_scr_stop_set (app, idx, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
										break;
								}
						}
				}
		
				// Adds 5 to the pending scroll-init counter rather than overwriting it.
				app.next_sroll_init += 5;
		}
		
		/// <summary>
		/// Unlike gctrl_v2_chr_view_idx_get, view 0 wins when both views follow chr, view 1 counts
		/// only when scr_hensu[451] is exactly 1, and -1 means no view follows chr.
		/// </summary>
		private int gctrl_v2_chr_view_chk (gameSystem.GameLib app, int chr)
		{
				if (app.scr_hensu [452] == chr) {
						return 0;
				}
				if (app.scr_hensu [451] == 1 && app.scr_hensu [453] == chr) {
						return 1;
				}
				return -1;
		}
		
		/// <summary>
		/// Resets per-map character, menu, warp, effect and scroll state before characters are
		/// placed on a new map.
		/// </summary>
		private void gctrl_gchr_init (gameSystem.GameLib app)
		{
				int num;
				gchr_rinsetu_idx = -1;
				
				app.move_masu_flg = 0;
				app.chr_disp_off_x = app.chr_disp_off_y = (short)0;
				app.omori_wit_old = app.omori_wit = -1;
				app.not_worp_dialog_flg = 0;
				ply_efe_draw_clr (app);
				
				app.sikake_idx_max = app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = (sbyte)0;
				app.mst_idx_sta = 0;
				app.mst_idx_max = -1;
				app.brk_idx_sta = 0;
				app.brk_idx_max = -1;
				app.flo_idx_max = 0;
				app.flo_ply_sub_flg = 0;
				app.scr_flg [15] = 0;
				app.iniMesFlg = 0;
				app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
				app.mnuFlg = 0;
				app.plyDth = 0;
				app.magSelFlg = 0;
				app.squ_hit_cnt = 0;
				app.brkChrIdx = -1;
				app.item_chk_cnt = 1;
		
				for (num = 0; num < 2; num++) {
						app.ply_rep_pos_flg [num] = 0;
				}
		
				for (num = 0; num < 190; num++) {
						app.gchr_flg [num] = 0;
						app.gchr_flg2 [num] = 0;
				}
		
				app.draw_chr_zoom = 100;
				// The character cut line is the screen height rounded up to a multiple of 60; for
				// example, 640 gives (699 / 60) * 60 = 660.
				app.draw_chr_line = (short)(((screen_height + 59) / 60) * 60);
				app.draw_fall_line = 0;
				app.draw_chr_line_fall [0] = app.draw_chr_line_fall [1] = (short)(((screen_height + 59) / 60) * 60);
				app.draw_chr_zoom_fall [0] = app.draw_chr_zoom_fall [1] = 100;
		
				app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
				app.draw_fall_line_fall [0] = app.draw_fall_line_fall [1] = 0;
		
				app.pshChr = app.pshCnt = -1;
		
				app.eveChrCnt = 0;
				app.tboxIdx = -1;
				app.mov_vec = app.mov_joy_old = 0;
		
		
				//主人公パラメータの初期化　----------------------------------------
				move_chr_init (app);
				// move_chr_init runs first; the saved walk-end flag is then restored and its
				// backup cleared, so it carries over only once.
				app.player_walk_end_flg = app.player_walk_end_flg_bk;
				app.player_walk_end_flg_bk = 0;
				

				for (int x = 0; x < app.map_size_x; x++) {
						for (int y = 0; y < app.map_size_y; y++) {
								// Clears bit 8192 in every map cell and keeps all the other bits.
								app.map_data [x][y] &= ~8192;
						}
				}

				app.next_sroll_init = 2;
				
				// -9999 and map_jamp_flg mark the scroll as not yet placed for the new map.
				app.scr_x = app.scr_y = -9999;
				app.map_jamp_flg = true;
				app.add_scr_x = app.add_scr_y = 0;
		
				//サブ主人公
				app.ply_sub_num = app.ply_sub_jmp_flg_wait = app.ply_buf_chk = app.ply_sub_jmp_flg = app.ply_sub_mov_flg = 
						app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = (sbyte)0;
		
				app.ply_act_flg = app.ply_act_num = -1;
				app.old_ply_act_num = -1;
		
				
				app.ply_efe_dis = 0;
		
		
				app.chr_eve_num = app.chr_eve_num_sub = -1;
				app.ply_jmp_cnt = 0;
				app.ply_hit_mst = 0;
				app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
				app.chr_eve_fal_siz = 0;

				// Effect state is kept only when effect number 5 is active.
				if (app.ply_efe_num != 5) {
						app.ply_efe_num = app.ply_efe_cnt = -1;
						app.ply_efe_level = (sbyte)(app.ply_efe_vec = 0);
				}

				app.mag_atk_cnt = 0;
				app.not_mag_cnt = 0;
				app.worp_chr_idx = -1;
				app.ship_chr_idx = -1;
				app.ship_ori_idx = -1;
		
				app.flo_start_idx = get_map_item_num2 (app, app.scr_hensu [460], app.scr_hensu [461], 0);
				
				
				
				app.lif_thw_flg = 0;
		
				app.mst_eve_cnt = app.mst_eve_suc = (sbyte)0;
				for (int i = 0; i < 20; i++) {
						app.mst_eve_pat [i] = 0;
				}
		
				for (int i = 0; i < 10; i++) {
						app.brk_hit_cnt [i] = app.brk_hit_atr [i] = (sbyte)0;
				}
		
				for (int i = 0; i < 120; i++) {
						app.worp_flg [i] = 0;
				}
		
				app.bk_talk_id = -1;
				app.now_hit_worp_idx = -1;
				app.now_hit_chr_num = -1;
				app.worpMukiSub = -1;
				app.worpPosXSub = app.worpPosYSub = -1;
				app.worpPosAddX = app.worpPosAddY = (sbyte)0;
		
				ply_npc_init (app);
		
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
		
				//NEXT位置
				ply_next_pos_init (app);
		
				app.top_chg_flg = 0;
				app.top_chg_x = app.top_chg_y = -1;
		
				//床ダメ
				app.yuka_dam_posx = app.yuka_dam_posy = app.yuka_dam_ptn = -1;
				// A pending floor-damage request is copied into the yuka_dam fields and then
				// cleared, so it is used only once.
				if (app.scr_hensu [1243] > 0) {
						app.yuka_dam_posx = app.scr_hensu [1244];
						app.yuka_dam_posy = app.scr_hensu [1245];
						app.yuka_dam_ptn = app.scr_hensu [1243];
						app.scr_hensu [1243] = 0;
				}
		
				// Any open character talk is closed by setting its flag to -1 before the id is
				// cleared.
				if (app.gchr_talk_id != -1) {
						app.gchr_talk_flg [app.gchr_talk_id] = -1;
						app.gchr_talk_id = -1;
				}
				
				cntPlayMoveStop = 0;
		}

		private void gctrl_game_init (gameSystem.GameLib app)
		{
				sys_dialog_ctrl_init (app);
		
				app.mst_lok_fall = 0;
				app.map_png_num = -1;
				app.worpMuki2 = 3;
				app.chr_make_pos_typ = (short)(app.local_map_jmp = 0);
		}
		
		/// <summary>
		/// Places character num, snapped down to the movement grid, and records its map and
		/// position into scr_hensu[3890 + num], [3892 + num] and [3894 + num].
		/// </summary>
		private void gctrl_play_make (gameSystem.GameLib app, int num)
		{
				int x = app.gchr_x [num];
				int y = app.gchr_y [num];
				
				// A warp position set by worp_char_make_set is used once; the type is reset here.
				if (app.chr_make_pos_typ == 1) {
						x = app.worpPosX;
						y = app.worpPosY;
				}
				app.chr_make_pos_typ = 0;
		
				// Integer division snaps to the step 60 / cel_move_cnt; with a step of 15, 47
				// becomes 45.
				x = (int)(x / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
				y = (int)(y / (60 / gameSystem.cel_move_cnt) * (60 / gameSystem.cel_move_cnt));
				
		app.gchr_old_x [num] = app.gchr_object_x [num] = app.gchr_x [num] =
						app.gchr_make_x [num] = (short)x;
				app.gchr_old_y [num] = app.gchr_object_y [num] = app.gchr_y [num] =
						app.gchr_make_y [num] = (short)y;
		
				if (num == app.plyIdx) {
						app.ply_sub_num = 189;
				}
		
				// Movement positions are stored in 16.16 fixed point, so x 120 becomes 120 << 16.
				app.ply_fmov_x [num] = app.gchr_x [num] * ( 1 << 16); 
				app.ply_fmov_y [num] = app.gchr_y [num] * ( 1 << 16); 
				app.ply_fmov_muki [num] = app.gchr_muki [num];
		
				// Packs the low 6 bits of scr_hensu[460] above scr_hensu[461]; for example, 5 and
				// 2 give (5 << 2) | 2 = 22.
				int mask = (((app.scr_hensu [460] & 63) << 2) | (app.scr_hensu [461]));
				app.scr_hensu [3890 + num] = (short)mask;
				app.scr_hensu [3892 + num] = app.gchr_x [num];
				app.scr_hensu [3894 + num] = app.gchr_y [num];
		}
		
		/// <summary>
		/// Only characters 0 and 1 are affected; their fixed-point position and height are updated
		/// from gchr_x/y.
		/// </summary>
		private void gctrl_play_pos_set (gameSystem.GameLib app, int num)
		{
				if (num < 2) { //主人公のみ
						app.ply_fmov_x [num] = app.gchr_x [num] * (1 << 16);
						app.ply_fmov_y [num] = app.gchr_y [num] * (1 << 16);
						gchr_hig_get (app, num, app.gchr_x [num], app.gchr_y [num]);
				}
		}
		
		private void gctrl_play_muki_set (gameSystem.GameLib app, int num)
		{
				if (num < 2) { //主人公のみ
						app.ply_fmov_muki [num] = app.gchr_muki [num];
				}
		}
		
		
		/*! @brief      キャラクターの発生パラメーターをワーププリセットにセット
		 */
		private void worp_char_make_set (gameSystem.GameLib app)
		{
				// Makes the next gctrl_play_make use worpPosX/Y instead of the character's own
				// position.
				app.chr_make_pos_typ = 1;
				GSYS.route_ctrl_init (1);
				ply_next_pos_init (app);
		}
		
		/// <summary>
		/// Moves pos by size along one axis. When bit 0 of muki equals cod, 0 and 3 add and 1 and 2
		/// subtract; otherwise, with bit 4 set, bit 2 clear subtracts and set adds; else pos is
		/// unchanged.
		/// </summary>
		private short muki_pos_get2 (gameSystem.GameLib app, int cod, short pos, sbyte muki, int size)
		{
				if ((muki & 1) == cod) {
						if (((muki + 1) & 2) == 0) {
								pos += (short)size;
						} else {
								pos -= (short)size;
						}
				} else if ((muki & 4) != 0) {
						if ((muki & 2) == 0) {
								pos -= (short)size;
						} else {
								pos += (short)size;
						}
				}
				return pos;
		}

		/// <summary>
		/// Manhattan distance; for example, (10, 5) and (4, 9) give 6 + 4 = 10.
		/// </summary>
		private int sub_dis_get2 (gameSystem.GameLib app, int x1, int y1, int x2, int y2)
		{
				int px = x1 - x2;
				if (px < 0) {
						px *= -1;
				}
				int py = y2 - y1;
				if (py < 0) {
						py *= -1;
				}
				return (px + py);
		}
		
	
		/// <summary>
		/// The y speed is negated, so an angle with positive sine gives a negative y speed.
		/// </summary>
		private void chr_spd_set (gameSystem.GameLib app, int num, short deg, int spd)
		{
				app.gchr_spd_x [num] = (short)mulFX (app, spd, cos_get (deg));
				app.gchr_spd_y [num] = (short)(mulFX (app, spd, sin_get (deg)) * -1);
		}
		/*!
    @brief      ピクセル指定のキャラの描画タスクを発行
    @param      idx
 メモリ上の画像番号(0～READ_IMG-1または-1)
    @param      x,y
 描画位置
    @param      pat
 描画パターン
    @param      pri
 描画プライオリティ
		 */
		private void draw_chr (gameSystem.GameLib app, int idx, int x, int y, int pat, int pri)
		{
				// Full alpha and 100 percent zoom.
				draw_chr_sub (app, idx, x, y, pat, pri, 100, 100);
		}
		
		/// <summary>
		/// Width and height are read at pat * 4 + 2 and + 3, masked to 0..255 and doubled; the
		/// position is then moved back by half of each. For example, 60 becomes 120, so the sprite
		/// shifts left by 60.
		/// </summary>
		private void draw_chr_center (gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
		{
				int w, h;
				
				int ptn = pat * 4;
				w = (chr_ptn [ptn + 2] & 0xff) * 2;
				h = (chr_ptn [ptn + 3] & 0xff) * 2;
				
				x -= w / 2;
				y -= h / 2;
				
				draw_chr_sub_sub (app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
		}
		
		private void draw_chr_sub (gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
		{
				draw_chr_sub_sub (app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
		}
		
		/// <summary>
		/// Clips the sprite to the view and queues it. Table sizes are doubled on screen and halved
		/// again for the source rectangle, and zoom is passed doubled.
		/// </summary>
		private void draw_chr_sub_sub (gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg)
		{
				int px, py, sw, sh, cut_line_2d;
				int ofs_x = app.chr_disp_off_x;
				int ofs_y = app.chr_disp_off_y;
				
				cut_line_2d = app.draw_chr_line;

				// Priority: below -10000 becomes -1, 0 uses y for depth sorting, positive values
				// get 9216 added, and other negatives are kept.
				if (pri < -10000) {
						pri = -1;
				} else if (pri >= 0) {
						if (pri == 0) {
								pri = y;
						} else {
								pri += 9216;
						}
				}

				//描画位置の計算 + 画面外の場合は描画終了
				pat *= 4;
				
				sw = chr_ptn [pat + 2] * 2;

				px = 0;
				// Only when zoomFlg is 0: width is clipped to the view width, and px skips the
				// part past the left edge. For example, x -30 with width 120 gives px 30 and
				// source width 45.
				if (zoomFlg == 0) {
						if (x + sw > app.scr_put_dot_size_x) {
								sw = app.scr_put_dot_size_x - x;
								if (sw <= 0) {
										return;
								}
						} else if (x + sw <= 0) {
								return;
						}
						px = 0;
						if (x < 0) {
								px = -x;
								x = 0;
						}
				}
		
				sh = chr_ptn [pat + 3] * 2;
		
				py = 0;
				if (zoomFlg == 0) {
						// The bottom is clipped at draw_chr_line instead of the view height.
						if (y + sh > cut_line_2d) {
								sh = cut_line_2d - y;
								if (sh <= 0) {
										return;
								}
						} else if (y + sh <= 0) {
								return;
						}
			
						py = 0;
						if (y < 0) {
								py = -y;
								y = 0;
				}
		}
		
				x += app.scr_ofs_x;
				y += app.scr_ofs_y;
		
				// Below 100 percent, x is moved so the sprite stays centred and y so its bottom
				// stays put; for example, width 120 at zoom 50 gives x + 30, and height 120 gives
				// y + 60.
				if (zoomX < 100 || zoomY < 100) {
						if (zoomX < 1 || zoomY < 1) {
								return;
				}
						if (zoomFlg == 0) {
								x += sw / 2 - (sw / 2 - px) * zoomX / 100;
								y += sh - (sh - py) * zoomY / 100;
				}
		}
		// The sprite is queued only if over 1 pixel stays visible in each axis and idx refers to a
		// loaded image.
		if (px >= 0 && py >= 0 && sh - py > 1 && sw - px > 1 && idx >= 0 && shared_data.all_img [idx] != -1) {
				SprReqSub (shared_data.all_img [idx], x, y, (chr_ptn [pat] * 2 + px + ofs_x) / 2, (chr_ptn [pat + 1] * 2 + py + ofs_y) / 2, (sw - px) / 2, (sh - py) / 2, 0, 0,
						zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
		}
	}

		/// <summary>
		/// Like draw_chr_sub_sub but with a given source rectangle in doubled units and an anchor
		/// (ofsx, ofsy) subtracted first; it has no zoomFlg bypass and queues with SprReq.
		/// </summary>
		private void draw_chr_cut (gameSystem.GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom)
		{
					x -= ofsx;
				y -= ofsy;
				
				int px, py, cut_line_2d;
				
				cut_line_2d = app.draw_chr_line;
				
				// Unlike draw_chr_sub_sub, only -1 stays as it is; other negatives from -10000
				// upward also get 9216 added.
				if (pri < -10000) {
						pri = -1;
				} else if (pri != -1) {
						if (pri == 0) {
								pri = y;
						} else {
								pri += 9216;
						}
				}
				
				if (x + sizX > app.scr_put_dot_size_x) {
						sizX = app.scr_put_dot_size_x - x;
						if (sizX <= 0) {
								return;
						}
				} else if (x + sizX <= 0) {
						return;
				}
				px = 0;
				if (x < 0) {
						px = -x;
						x = 0;
				}
		
				if (y + sizY > cut_line_2d) {
						sizY = cut_line_2d - y;
						if (sizY <= 0) {
								return;
						}
					} else if (y + sizY <= 0) {
						return;
					}
				py = 0;
				if (y < 0) {
						py = -y;
						y = 0;
					}
		
				x += app.scr_ofs_x;
				y += app.scr_ofs_y;
		
				if (zoom < 100) {
						if (zoom < 1) {
								return;
					}
						x += sizX / 2 - (sizX / 2 - px) * zoom / 100;
						y += sizY - (sizY - py) * zoom / 100;
					}
			
				if (px >= 0 && py >= 0 && sizY - py > 1 && sizX - px > 1 && idx >= 0 && shared_data.all_img [idx] != -1) {
						SprReq (shared_data.all_img [idx], x, y, (sx + px) / 2, (sy + py) / 2, (sizX - px) / 2, (sizY - py) / 2, 0, 0,
						zoom * 2, zoom * 2, 0, pri, 0);
				}
		}
		
		/// <summary>
		/// Returns false for the character in an action, unless ply_act_flg is 4 or 11, and for
		/// every character except 1 while effect 3 or 4 is running.
		/// </summary>
		private bool obj_draw_chk (gameSystem.GameLib app, int num)
		{
				
				if ((num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11)
						|| (app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4))) {
						return false;
				}
		
				return true;
		}
		/// <summary>
		/// Returns 1 only when bit 1 of gchr_flg is set and the character type is 1; otherwise -1.
		/// </summary>
		private int ply_disp_chk (gameSystem.GameLib app, int num)
		{
				//特殊な表示ではない
				if ((app.gchr_flg [num] & 1) == 0 || app.gchr_char_type [num] != 1) {
						return -1;
				}
		
				return 1;
		}
		
		/// <summary>
		/// Tests whether a box at (x, y) touches any view widened by ofs on each side and by 60
		/// more to the left and top. A non-zero mod tests a point instead of the character's box.
		/// </summary>
		private bool chk_scr_area (gameSystem.GameLib app, int num, int x, int y, int ofs, int mod)
		{
		
				int size_x;
				int size_y;
		
				if (mod == 0) {
						//主人公以外の一部のキャラチップは表示しない
						if (num < 2 && app.scr_flg [15] != 0 || (app.ply_act_num == num || (app.gchr_flg [num] & 8192) != 0)) {
								return true;
						}
			
						size_x = app.gchr_atr_size_x [num];
						size_y = app.gchr_atr_size_y [num];

						// A character with no set width is treated as 60 by 60.
						if (size_x <= 0) {
								size_x = size_y = 60;
						}
				} else {
						size_x = 0;
						size_y = 0;
				}
		
				for (int idx = 0; idx <= app.scr_hensu [451]; idx++) {
						if (x + size_x > app.v2_scr_x [idx] - ofs - 60
								&& x < app.v2_scr_x [idx] + ofs + app.v2_scr_put_dot_size_x [idx]
								&& y + size_y > app.v2_scr_y [idx] - ofs - 60
								&& y < app.v2_scr_y [idx] + ofs + app.v2_scr_put_dot_size_y [idx]) {
								return true;
						}
				}

				return false;
}
		/// <summary>
		/// Clears the player palette effect counter.
		/// </summary>
		private void ply_efe_draw_clr (gameSystem.GameLib app)
		{
				app.ply_plt_cnt = (sbyte)0;
		}
		
}
