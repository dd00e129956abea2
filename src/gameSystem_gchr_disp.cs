/*
 * Draws each frame's event characters and their speech balloons. gchr_disp turns a character's
 * world position, height and offsets into screen coordinates, picks an animation pattern with
 * chr_pat_get and draws through gchr_draw_chr. It sets app.trans_mode, shared_data.alpha_mode and
 * chr_draw_scale_half_flg just before a draw and puts them back to 0 afterwards, so later draws
 * are unaffected. gchr_cnt_ctrl advances the animation counter that gchr_disp reads. fukidasi_ctrl
 * clears or ages balloon slots, and fukidasi_draw draws them above visible characters using the
 * pattern chosen by check_up_ptn.
 */
using UnityEngine;

public partial class gameSystem {
	// イベントキャラの画像 [画像番号] = { chr_ptn_tbl の行, 画像 (set_002 は 0) }  1 主人公, 2 村人, 3 店主, 4/5 宝箱 (閉/開), 65/66 宝箱
	private short[][] chr_ptn_idx_tbl = {
		new short[]{ 0, 0 }, new short[]{ 45, 0 }, new short[]{ 0, 0 }, new short[]{ 3, 0 }, new short[]{ 8, 0 }, new short[]{ 9, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
		new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 6, 0 },
		new short[]{ 7, 0 },
	};
	/// <summary>
	/// Balloon icon patterns, indexed by check_up_ptn's result minus 1. Column 1 set to -1 means a
	/// still icon; otherwise columns 0 and 1 alternate every 4 ticks of sysTim.
	/// </summary>
	private int[,] hukidasi_ptn_tbl;
	/// <summary>
	/// Jump rows chosen by the tens digit of gchr_old_z; column 1 is subtracted from the vertical
	/// speed every frame.
	/// </summary>
	private int[][] pyon_spd_tbl;
	/// <summary>
	/// Draws one character (index num) and advances its per-frame state: height offset timer,
	/// facing spin, shake toggle and jump. Images 65 and above use the prop path, images below 61
	/// the character path, and 61 to 64 draw nothing.
	/// </summary>
	private void gchr_disp(gameSystem.GameLib app, int num) {
		int i;
		int ptn;
		int draw_x;
		int draw_y;
		int img_idx;
		int alpha;
		int z_ofs;
		int scale;
		int no_draw = 0;
		int image_num = (int)app.gchr_image_num[num];
		// Characters with flag bit 32 set, or with image 0, are not drawn.
		if ((app.gchr_flg[num] & 32) == 0 && image_num != 0) {
			// A position of exactly (0,0) counts as not placed.
			if (app.gchr_x[num] == 0 && app.gchr_y[num] == 0) {
				return;
			}
			// With bit 256 set the character blinks: it draws only on odd sysTim frames.
			if ((app.gchr_flg[num] & 256) != 0 && (app.sysTim & 1) == 0) {
				return;
			}
			alpha = ((int)app.gchr_alpha[num] & 255);
			scale = 100;
			draw_x = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx;
			draw_y = app.gchr_y[num] - app.scr_y + app.map_write_ofy - this.screen_ofy;
			// gchr_z is fixed point at 4096 per pixel, so z = 8192 lifts the sprite 2 pixels.
			draw_y -= (int)((float)((float)app.gchr_z[num] / 4096f));
			draw_y = draw_y - (int)app.gchr_ofy[num];
			// gchr_ofy applies only while gchr_ofy_tim counts down, and it is cleared on the frame
			// the timer reaches 0.
			if ((int)app.gchr_ofy_tim[num] > 0) {
				app.gchr_ofy_tim[num] -= 1;
				if ((int)app.gchr_ofy_tim[num] == 0) {
					app.gchr_ofy[num] = 0;
				}
			}
			draw_x += (int)app.gchr_ofs_x[num];
			draw_y += (int)app.gchr_ofs_y[num];
			z_ofs = (int)((float)((float)app.gchr_z[num] / 4096f));
			if ((int)app.gchr_add_pru_cnt[num] != 0) {
				draw_x += (int)app.gchr_add_pru[num];
			}
			// Bit 4194304 gives a faint sprite whose alpha follows the layer zoom: at zoom 1.2,
			// alpha = 10 + 0.2*200 = 50. The cap of 100 is reached at zoom 1.45.
			if ((app.gchr_flg[num] & 4194304) != 0) {
				alpha = 10;
				if (this.layer_zoom[1] >= 1.05f) {
					alpha += (int)((this.layer_zoom[1] - 1f) * 200f);
					if (alpha > 100) {
						alpha = 100;
					}
				}
			}
			if (image_num >= 65) {
				img_idx = (int)this.chr_ptn_idx_tbl[image_num][1];
				ptn = this.chr_pat_get(app, image_num, (int)app.gchr_muki[num], (int)app.gchr_ptn_cnt[num]);
				if (image_num >= 86 && image_num <= 87) {
					// Images 86 and 87 are tiled in 60-pixel steps over the attribute size. For
					// example, 120 by 60 draws tiles at x offsets 0 and 60.
					for (int j = 0; j < (int)app.gchr_atr_size_x[num]; j += 60) {
						for (int k = 0; k < (int)app.gchr_atr_size_y[num]; k += 60) {
							this.gchr_draw_chr(app, img_idx, draw_x + j, draw_y + k, (short)ptn, alpha, scale, 0, 0);
						}
					}
				} else {
					app.trans_mode = 0;
					if ((int)app.gchr_ang[num] != 0) {
						app.trans_mode = app.gchr_ang[num];
					}
					// These images draw one fixed pattern. The animated pattern only chooses the
					// scale: 239 gives 70 and 240 gives 40.
					if (image_num == 74 || image_num == 76 || image_num == 78 || image_num == 85) {
						scale = 100;
						if (ptn == 239) {
							scale = 70;
						} else if (ptn == 240) {
							scale = 40;
						}
						if (image_num == 76) {
							ptn = 207;
						} else if (image_num == 74) {
							ptn = 206;
						} else if (image_num == 78) {
							ptn = 208;
						} else if (image_num == 85) {
							ptn = 214;
						}
					} else if (image_num == 113 && app.gchr_muki[num] == 0) {
						app.trans_mode = 4;
						if ((int)app.gchr_ang[num] != 0) {
							app.trans_mode = (short)((int)app.gchr_ang[num] + 4);
						}
					}
					if (no_draw == 0) {
						this.gchr_draw_chr(app, img_idx, draw_x, draw_y, (short)ptn, alpha, scale, 0, 0);
						this.chr_draw_scale_half_flg = 0;
					}
					app.trans_mode = 0;
				}
				// Extra additive passes: each one uses gchr_blend_add_num percent of alpha (alpha
				// 80 at 50 gives 40), and the pass is repeated gchr_blend_add_cnt times.
				if ((int)app.gchr_blend_add_cnt[num] != 0) {
					this.shared_data.alpha_mode = 1;
					app.trans_mode = 0;
					if ((int)app.gchr_ang[num] != 0) {
						app.trans_mode = app.gchr_ang[num];
					}
					for (i = 0; i < (int)app.gchr_blend_add_cnt[num]; i++) {
						gchr_draw_chr(app, img_idx, draw_x, draw_y, (short)ptn, (int)app.gchr_blend_add_num[num] * alpha / 100, scale, 0, 0);
					}
					app.trans_mode = 0;
					this.shared_data.alpha_mode = 0;
				}
			} else if (image_num < 61) {
				img_idx = (int)this.chr_ptn_idx_tbl[image_num][1];
				int muki = (int)app.gchr_muki[num];
				int draw_flg = 0;
				// A talk direction other than -1 overrides the stored facing.
				if ((int)app.gchr_talk_flg[num] != -1) {
					muki = (int)app.gchr_talk_flg[num];
				}
				// Bit 8388608 turns the facing forward one step per frame, wrapping 3 to 0. Bit
				// 268435456 below turns it backward.
				if ((app.gchr_flg[num] & 8388608) != 0) {
					app.gchr_muki[num] += 1;
					if ((int)app.gchr_muki[num] > 3) {
						app.gchr_muki[num] = 0;
					}
					muki = (int)app.gchr_muki[num];
				}
				if ((app.gchr_flg[num] & 268435456) != 0) {
					app.gchr_muki[num] -= 1;
					if ((int)app.gchr_muki[num] < 0) {
						app.gchr_muki[num] = 3;
					}
					muki = (int)app.gchr_muki[num];
				}
				// While bit 4096 is set, the x shake toggles between 0 and 3 each frame, and
				// gchr_add_pru_cnt is cleared here.
				if ((app.gchr_flg[num] & 4096) != 0) {
					app.gchr_add_pru_cnt[num] = 0;
					if ((int)app.gchr_add_pru[num] == 0) {
						app.gchr_add_pru[num] = 3;
					} else {
						app.gchr_add_pru[num] = 0;
					}
				}
				// Jump state (sign bit). gchr_old_z packs row*10 + bounces left, so 23 means row 2
				// with 3 bounces. gchr_object_z is the vertical speed and is added to z each
				// frame.
				if ((app.gchr_flg[num] & int.MinValue) != 0) {
					int jump_idx = (int)app.gchr_old_z[num] / 10;
					int jump_cnt = (int)app.gchr_old_z[num] % 10;
					app.gchr_object_z[num] -= this.pyon_spd_tbl[jump_idx][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					// On landing the height is clamped to 0 and one bounce is used up. With bounces
					// left, the speed restarts from gchr_make_z; otherwise row and count are cleared.
					if ((int)app.gchr_z[num] <= 0) {
						app.gchr_z[num] = 0;
						jump_cnt -= 1;
						if (jump_cnt > 0) {
							app.gchr_object_z[num] = app.gchr_make_z[num];
						} else {
							jump_cnt = (jump_idx = 0);
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = jump_idx * 10 + jump_cnt;
					}
				}
				ptn = this.chr_pat_get(app, image_num, muki, (int)app.gchr_ptn_cnt[num]);
				// The player, while scr_flg[37] is set and scr_hensu[460] <= 0, is drawn only when
				// the flag equals 1, as image 113 from image index 11. Other nonzero values draw
				// nothing.
				if (num == (int)app.plyIdx && (int)app.scr_flg[37] != 0 && (int)app.scr_hensu[460] <= 0) {
					app.trans_mode = 0;
					if (muki == 0) {
						app.trans_mode = 4;
					}
					if ((int)app.scr_flg[37] == 1) {
						image_num = 113;
						img_idx = 11;
						ptn = this.chr_pat_get(app, image_num, muki, (int)app.gchr_ptn_cnt[num]);
						this.draw_chr(app, img_idx, draw_x, draw_y, (short)ptn, 0, 0);
					}
					app.trans_mode = 0;
				} else {
					int org_image_num = image_num;
					// Image 1, under these script values, is swapped for image 13. The swap is
					// then redone for the images below 39 or equal to 48.
					if (image_num == 1 && (int)app.image_ptn[image_num] == 46 && (int)app.scr_hensu[2] >= 85 && (int)app.scr_hensu[460] != 1 && (int)app.scr_hensu[460] != 17) {
						image_num = 13;
					}
					// Equipment checks override the image: item 224 gives image 10 and item 225
					// gives image 13, with image 9 left unchanged. The image index and pattern are
					// looked up again afterwards.
					if (image_num < 39 || image_num == 48) {
						if (this.all_chr_soubi_chk(app, 224, 0) != 0) {
							if (image_num != 9) {
								image_num = 10;
							}
						} else if (this.all_chr_soubi_chk(app, 225, 0) != 0 && image_num != 9) {
							image_num = 13;
						}
						img_idx = (int)this.chr_ptn_idx_tbl[image_num][1];
						ptn = this.chr_pat_get(app, image_num, muki, (int)app.gchr_ptn_cnt[num]);
					} else if (org_image_num != image_num) {
						img_idx = (int)this.chr_ptn_idx_tbl[image_num][1];
						ptn = this.chr_pat_get(app, image_num, muki, (int)app.gchr_ptn_cnt[num]);
					}
					app.trans_mode = 0;
					if ((int)app.gchr_ang[num] != 0) {
						app.trans_mode = app.gchr_ang[num];
					}
					// Facing 0 is drawn with mode 4 added to the angle-based trans_mode, for
					// images 1 to 59.
					if (muki == 0 && image_num >= 1 && image_num <= 59) {
						app.trans_mode = 4;
						if ((int)app.gchr_ang[num] != 0) {
							app.trans_mode = (short)((int)app.gchr_ang[num] + 4);
						}
					}
					// Images up to 15 that stand at their target position, or that have a flag in
					// mask 2112, use the pattern row image_ptn + 2. For image 1 this also requires
					// mini_map_wait to be 0.
					if (image_num <= 15) {
						if ((app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && ((int)app.gchr_image_num[num] != 1 || (int)app.mini_map_wait == 0)) || (app.gchr_flg[num] & 2112) != 0) {
							ptn = this.chr_pat_get_sub(app, (int)app.image_ptn[image_num] + 2, muki, (int)app.gchr_ptn_cnt[num]);
						}
					}
					if (((image_num >= 1 && image_num <= 40) || image_num == 48 || image_num == 55 || image_num == 56) && image_num != 59 && (app.gchr_flg[num] & 1073741824) == 0) {
						draw_flg = 1;
					}
					// Half-scale drawing is on only for this character draw and its blend passes,
					// and it is reset below.
					this.chr_draw_scale_half_flg = 1;
					if (num == (int)app.plyIdx && (int)app.scr_flg[79] != 0) {
						alpha = 60;
					}
					this.gchr_draw_chr(app, img_idx, draw_x, draw_y, (short)ptn, alpha, scale, draw_flg, z_ofs);
					if ((int)app.gchr_blend_add_cnt[num] != 0) {
						this.shared_data.alpha_mode = 1;
						for (i = 0; i < (int)app.gchr_blend_add_cnt[num]; i++) {
							gchr_draw_chr(app, img_idx, draw_x, draw_y, (short)ptn, (int)app.gchr_blend_add_num[num] * alpha / 100, scale, 0, 0);
						}
						this.shared_data.alpha_mode = 0;
					}
					app.trans_mode = 0;
					this.chr_draw_scale_half_flg = 0;
				}
			}
		}
	}
	/// <summary>
	/// Advances the animation by one step unless the character is hidden by bit 32.
	/// </summary>
	private void gchr_cnt_ctrl(gameSystem.GameLib app, int num) {
		if ((app.gchr_flg[num] & 32) == 0) {
			this.gchr_ptn_add(app, num, 1);
		}
	}
	/// <summary>
	/// Advances gchr_ptn_cnt, which runs 0 to 23. The table column is muki*4 + cnt/6, so 4 frames
	/// per direction of 6 counts each. A -1 entry loops back to 0. Bit 32768 of the pattern row or
	/// bit 64 of the character freezes the animation, and bit 16777216 doubles the step.
	/// </summary>
	private void gchr_ptn_add(gameSystem.GameLib app, int num, int add) {
		int ptn_flg = (int)app.image_ptn[(int)app.gchr_image_num[num]];
		if ((ptn_flg & 32768) == 0 && (app.gchr_flg[num] & 64) == 0) {
			if ((app.gchr_flg[num] & 16777216) != 0) {
				add *= 2;
			}
			app.gchr_ptn_cnt[num] = (sbyte)(((int)app.gchr_ptn_cnt[num] + add) % 24);
			if ((int)this.chr_ptn_tbl[(int)app.image_ptn[(int)app.gchr_image_num[num]]][(int)app.gchr_muki[num] * 4 + (int)app.gchr_ptn_cnt[num] / 2 / 3] == -1) {
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}
	/// <summary>
	/// Balloon slots 0 to 189. Mode -1 clears every slot and a matching mode clears those slots.
	/// Mode 100 ages the active slots whose mode is below 100, except modes with low byte 254 or
	/// 253, and clears a slot once its mode counts below 0.
	/// </summary>
	private void fukidasi_ctrl(gameSystem.GameLib app, int mode) {
		for (int i = 0; i < 190; i++) {
			if (app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1) {
				app.gchr_fuk[i] = -1;
				app.gchr_fuk_move_cnt[i] = 0;
			} else if (mode == 100 && (int)app.gchr_fuk[i] != -1 && (int)app.gchr_fuk_mode[i] < 100) {
				if ((int)((short)(app.gchr_fuk_mode[i] & 255)) != 254 && (int)((short)(app.gchr_fuk_mode[i] & 255)) != 253) {
					app.gchr_fuk_mode[i] -= 1;
					if ((int)app.gchr_fuk_mode[i] < 0) {
						app.gchr_fuk_mode[i] = -1;
						app.gchr_fuk[i] = -1;
					}
				}
				if ((int)app.gchr_fuk_move_cnt[i] > 0) {
					app.gchr_fuk_move_cnt[i] -= 1;
				}
			}
		}
	}
	/// <summary>
	/// Walks the characters from last to first, drawing a balloon chosen by check_up_ptn.
	/// Characters with bit 2097152 also get a marker that opens when the player is within 120.
	/// </summary>
	private void fukidasi_draw(gameSystem.GameLib app) {
		int[] anim_tbl = new int[]{
			0,
			1,
			2,
			3
		};
		int[][] ofs_tbl = new int[][] {
			new int[2],
			new int[2],
			new int[]{
				0,
				4
			},
			new int[2],
			new int[2]
		};
		int[] idle_tbl = new int[]{
			3,
			4,
			3,
			2
		};
		for (int i = app.eveChrCnt - 1; i >= 0; i--) {
			if (this.gchr_chk_life(app, i) && this.chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) && (int)(app.gchr_flg[i] & 32) == 0) {
				if ((int)app.gchr_image_num[i] != 0) {
					int up_ptn = this.check_up_ptn(app, i);
					if (up_ptn != -1) {
						int pos_x = (int)app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx + 3;
						int pos_y = (int)app.gchr_y[i] - app.scr_y + app.map_write_ofy - this.screen_ofy;
						pos_y -= (int)((float)((float)app.gchr_z[i] / 4096f));
						int y_ofs = 0;
						int ptn;
						if ((int)app.gchr_fuk_move_cnt[i] > 0) {
							// Opening animation from gchr_fuk_move_cnt: 12 to 9 gives frame 0, 8
							// to 5 frame 1, 4 to 1 frame 2. The drawn pattern is 132 plus the
							// frame.
							ptn = (int)anim_tbl[3 - (int)app.gchr_fuk_move_cnt[i] / 4 % 4];
							this.draw_ptn(app, 132 + ptn, pos_x - ofs_tbl[ptn][0], pos_y - 60 - y_ofs - ofs_tbl[ptn][1]);
						} else {
							// When not opening, the frame alternates between 3 and 4 every 4
							// ticks, because only idle_tbl[0] and [1] are read.
							ptn = (int)idle_tbl[(int)app.sysTim / 4 % 2];
							this.draw_ptn(app, 132 + ptn, pos_x - ofs_tbl[ptn][0], pos_y - 60 - y_ofs - ofs_tbl[ptn][1]);
						}
						// The icon inside appears once the bubble reaches frame 3 or higher, or
						// when it is not animating.
						if (ptn >= 3 || (int)app.gchr_fuk_move_cnt[i] == 0) {
							ptn = this.hukidasi_ptn_tbl[up_ptn - 1, 0];
							if (this.hukidasi_ptn_tbl[up_ptn - 1, 1] != -1) {
								ptn = this.hukidasi_ptn_tbl[up_ptn - 1, (int)app.sysTim / 4 % 2];
							}
							this.draw_ptn(app, ptn, pos_x + 1, pos_y - 60 - y_ofs);
						}
					}
				}
				if ((int)(app.gchr_flg[i] & 2097152) != 0) {
					if ((int)this.get_distance((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_x[i], (int)app.gchr_y[i]) < 120) {
						// In range, the counter starts at 12, counts down to 0, then is held at -1
						// so the bubble stays open. Going out of range resets it to 0, so the
						// bubble opens again next time.
						if ((int)app.gchr_fuk_move_cnt[i] == 0) {
							app.gchr_fuk_move_cnt[i] = 12;
						} else if ((int)app.gchr_fuk_move_cnt[i] > 0) {
							app.gchr_fuk_move_cnt[i] -= 1;
							if ((int)app.gchr_fuk_move_cnt[i] == 0) {
								app.gchr_fuk_move_cnt[i] = -1;
							}
						}
						int pos_x = (int)app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx;
						int pos_y = (int)app.gchr_y[i] - app.scr_y + app.map_write_ofy - this.screen_ofy;
						pos_y -= (int)((float)((float)app.gchr_z[i] / 4096f));
						int ptn;
						if ((int)app.gchr_fuk_move_cnt[i] > 0) {
							ptn = (int)anim_tbl[3 - (int)app.gchr_fuk_move_cnt[i] / 4 % 4];
							this.draw_ptn(app, 132 + ptn, pos_x - ofs_tbl[ptn][0], pos_y - 60 - ofs_tbl[ptn][1]);
						} else {
							ptn = (int)idle_tbl[(int)app.sysTim / 4 % 2];
							this.draw_ptn(app, 132 + ptn, pos_x - ofs_tbl[ptn][0], pos_y - 60 - ofs_tbl[ptn][1]);
						}
						if (ptn >= 3 || (int)app.gchr_fuk_move_cnt[i] <= 0) {
							this.draw_ptn(app, 137, pos_x, pos_y - 60);
						}
					} else {
						app.gchr_fuk_move_cnt[i] = 0;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns the balloon pattern number, or -1 for none. Priority rises in order: a nonzero event
	/// variable scr_hensu[271 + gchr_eve], then a set gchr_fuk, then adjacency to gchr_rinsetu_idx,
	/// which forces 1.
	/// </summary>
	private int check_up_ptn(gameSystem.GameLib app, int chr_num) {
		int result = -1;
		if (chr_num >= 0) {
			if ((int)app.gchr_eve[chr_num] != 0) {
				result = (int)app.scr_hensu[272 + (int)app.gchr_eve[chr_num] - 1];
				if (result == 0) {
					result = -1;
				}
			}
			if ((int)app.gchr_fuk[chr_num] != -1) {
				result = (int)app.gchr_fuk[chr_num];
			}
			if (this.gchr_rinsetu_idx == chr_num) {
				result = 1;
			}
		}
		return result;
	}
}
