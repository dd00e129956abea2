/*
 * Battle-side helpers for gameSystem cover several jobs: drawing the layered battle background,
 * setting up a guard command with equipment buffs, classifying skills and items, summing equipment
 * effects, and mapping between battle indices, field areas and party slots. Most helpers read
 * shared state on the GameLib passed in. Chief among it is btl_chr_area, where areas 0–2 hold
 * leaders and 3–5 their partners, each partner three areas above its leader. The party slots sit
 * at scr_hensu[1211..1216], where -1 marks an empty slot. Pair-aware getters for HP, status and
 * flags join a partner to its leader through btl_area_chr_get. The two-entry command buffer
 * main_koudou_data is filled by btl_main_char_cmd_keep (leader, then partner) and restored by
 * btl_main_char_ret.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Net.Sockets;

public partial class gameSystem {


	/// <summary>
	/// Each row, picked by app.btbg_kousei_tbl_idx, starts with a part count, followed by ten
	/// shorts per part: signed frame count (the sign picks the drawing pass), base image, start x,
	/// start y, end x, end y, horizontal repeat count, image cycle length, frames per image, and a
	/// flag choosing the sign of screen_ofy. Every row here holds a zero count, so btl_map_draw
	/// draws no parts from it.
	/// </summary>
	private short[][] bt_map_kousei_dat = { new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 } };				// 戦闘背景マップ構成データ
	/// <summary>
	/// Read in triples by bonus_kibako_chk, which stops at the first triple whose level exceeds the
	/// highest party level plus one.
	/// </summary>
	private short[] lv_toppa_bonus_taru_tbl = { 999, 0, 0 };			// Ｖ突破宝箱ＢＯＮＵＳ {レベル, アイテム, 個数}: このデータには無し (届かないレベル 999 の 1 段だけ)
	/// <summary>
	/// Empty, so hanten_emy_chk returns 0 for every model.
	/// </summary>
	private short[] hanten_emy_model_tbl = new short[0];				// 反転敵キャラ
	/// <summary>
	/// Empty, so hanten_otomo_chk returns 0 for every model.
	/// </summary>
	private short[] hanten_otomo_model_tbl = new short[0];				// 反転おともキャラ
	// 合体魔法 (スキル 48+組) の 2 つのスキルの組 24 組: このデータに合体魔法はない (-1)
	private short[] gattai_magic_ptn_tbl = {
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
	};
	/// <summary>
	/// Indexed by equipment number minus 100. soubi_kouka_chk_sub adds column 2 when column 0
	/// matches the requested effect; otherwise it adds column 3 when column 1 matches.
	/// </summary>
	private int[][] soubi_kouka_tbl = { new int[]{ 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 0 } };	// 装備効果テーブル [装備番号-100] = {効果, 効果2, 値, 値2} (100～104 つるぎ: 効果なし)

	/**
	 * @param ofs_x X位置
	 * @param mode 描画タイプ
	 */
	private void btl_map_draw(GameLib app, int ofs_x, int ab_col, int mode) {
		int			actp, imgno, lp;
		int			x, img_work_t;
		int			pos_x, pos_y;
		float		wk_tmpf, wk_tmpf2;

		// With cam_shake_flg set, (cam_shake_time / 4) & 3 cycles through four phases of four
		// ticks each. Phase 0 shifts the picture +5, phase 2 shifts it -5, and phases 1 and 3
		// leave it alone. For example, times 0–3 give +5 and times 8–11 give -5.
		if( cam_shake_flg ){
			int moving = (cam_shake_time / 4) & 3;
			if (moving == 0) {
				ofs_x += 5;
			} else if (moving == 2) {
				ofs_x-= 5;
			}
		} else if (cam_shake_time2 != 0) {
			// (cam_shake_time2 / 2) & 2 is only ever 0 or 2. The offset is +1 for four consecutive
			// time values and -1 for the next four, so this weaker shake never pauses.
			int moving2 = (cam_shake_time2 / 2) & 2;
			if (moving2 == 0) {
				ofs_x++;
			} else if (moving2 == 2) {
				ofs_x--;
			}
		}

		x    = 0;

		// Loops over the part count held in element 0 of the selected row. Part actp's ten fields
		// begin at actp*10+1.
		for (actp=0; actp<bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][0]; actp++) {
			// The absolute frame count is the part's animation length. Its sign picks the pass:
			// mode 0 draws parts with non-negative counts, and mode 1 draws those with negative
			// counts.
			img_work_t = (int)Math.Abs(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+0]);
			if ((mode==0 && bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+0]>=0) ||
				(mode==1 && bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+0]<0)) {
				// Before the last frame, the position is interpolated linearly from start to end.
				// For example, start x 0, end x 100 and 10 frames give a step of 10, so frame 3
				// sits at x 30. From frame count-1 on, the part stays at its end point.
				if (app.btbg_act_koma[actp] < img_work_t-1) {
					wk_tmpf  = ((float)(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+4]-bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+2]) / img_work_t);
					wk_tmpf2 = ((float)(bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+5]-bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+3]) / img_work_t);

					pos_x = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+2] + (int)(wk_tmpf * (float)app.btbg_act_koma[actp]);
					pos_y = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+3] + (int)(wk_tmpf2 * (float)app.btbg_act_koma[actp]);
				} else {
					pos_x = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+4];
					pos_y = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+5];
				}

				// Field 9 decides whether the vertical screen offset is added to or subtracted
				// from the part's y.
				if (bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+9] != 0) {
					pos_y += screen_ofy;
				} else {
					pos_y -= screen_ofy;
				}


				// Field 8 is frames per image. A value of 0 keeps the base image; otherwise the
				// image steps every field-8 frames and wraps after field-7 images. For example,
				// base 20 with field 8 = 3, field 7 = 4 and frame 7 gives 20 + (7/3 % 4) = 22.
				if (bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+8] == 0) {
					imgno = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+1];
				} else {
					imgno = bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+1] + ((int)app.btbg_act_koma[actp] / bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+8] % bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][((actp)*10+1)+7]);
				}

				// Draws the image field-6 times side by side, each copy shifted right by the
				// sprite width taken from all_ptn[imgno*4+2].
				for (lp = 0; lp < bt_map_kousei_dat[(int)app.btbg_kousei_tbl_idx][(actp*10+1)+6]; lp++) {
					SprReqSub(shared_data.all_img[(int)app.all_idx[imgno]],pos_x+ofs_x+shared_data.btl_scr_ofs_x-x+lp*app.all_ptn[imgno*4+2], pos_y, app.all_ptn[imgno*4], app.all_ptn[imgno*4+1], app.all_ptn[imgno*4+2], app.all_ptn[imgno*4+3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
				}
			}
			// Frame counters advance only in the mode 1 pass, and each wraps to 0 at the part's
			// frame count. A mode 0 call and a mode 1 call in the same frame therefore see the
			// same counter only if mode 0 runs first.
			if (mode == 1) {
				app.btbg_act_koma[actp] ++;
				if (app.btbg_act_koma[actp] >= img_work_t) {
					app.btbg_act_koma[actp] = 0;
				}
			}
		}
	}

	/// <summary>
	/// 自分以外のキャラの防御コマンドをセットする
	/// </summary>
	private void def_action_set( GameLib app ) {
		int			char_model;
		int			item_idx;
		int			dat;
		bool		flg;

		// dat is the running offset passed to para_chg_dat_set. It grows by 12 after each of the
		// first three buffs applied, so the DEF, MND and AGL buffs get 0, 12 or 24 depending on
		// how many buffs came before them.
		dat = 0;

		// 初期化
		flg = false;
		// Marks the acting character at the head of btl_act_que_tbl with flag bit 1. It then
		// starts animation 2 on the model held in that character's party slot.
		app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 1;
		char_model = app.scr_hensu[1211 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]];
		btl_animation_req( char_model, 2, 0, 0 );

		// Only leaders (areas 0 to 2) get equipment buffs on guard. Each buff is skipped when that
		// stat is already at 50.
		if( app.btl_chr_area[(int)app.btl_act_que_tbl[0]] < 3 ) {
			// 「超気合」装備時
			if( app.btl_chr_add_str[(int)app.btl_act_que_tbl[0]] != 50 ) {
				item_idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], 31 );
				if( item_idx != 0 ) {
					// 攻撃バフ延長
					para_chg_dat_set( app, app.btl_act_que_tbl[0], item_idx, 0, 1, 5, 5, 12, 50, 1 );
					flg = true;
					dat += 12;
				}
			}
			// 「超堅守」装備時
			if( app.btl_chr_add_def[(int)app.btl_act_que_tbl[0]] != 50 ) {
				item_idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], 32 );
				if( item_idx != 0 ) {
					// 守備バフ延長
					para_chg_dat_set( app, app.btl_act_que_tbl[0], item_idx, dat, 2, 5, 5, 13, 50, 1 );
					flg = true;
					dat += 12;
				}
			}
			// 「超魔攻」装備時
			if( app.btl_chr_add_mnd[(int)app.btl_act_que_tbl[0]] != 50 ) {
				item_idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], 33 );
				if( item_idx != 0 ) {
					// ＭＮＤバフ延長
					para_chg_dat_set( app, app.btl_act_que_tbl[0], item_idx, dat, 3, 5, 5, 14, 50, 1 );
					flg = true;
					dat += 12;
				}
			}
			// 「超敏捷」装備時
			if( app.btl_chr_add_agl[(int)app.btl_act_que_tbl[0]] != 50 ) {
				item_idx = soubi_kouka_chk( app, app.btl_act_que_tbl[0], 34 );
				if( item_idx != 0 ) {
					// ＡＧＬバフ延長
					para_chg_dat_set( app, app.btl_act_que_tbl[0], item_idx, dat, 0, 5, 5, 11, 50, 1 );
					flg = true;
				}
			}
			// The all-stat buff applies when any one of the four stats is below the 50 mark. It is
			// checked with mode 1, so during battle the partner's equipment is also counted.
			if( app.btl_chr_add_agl[(int)app.btl_act_que_tbl[0]] != 50 
				|| app.btl_chr_add_str[(int)app.btl_act_que_tbl[0]] != 50
				|| app.btl_chr_add_def[(int)app.btl_act_que_tbl[0]] != 50
				|| app.btl_chr_add_mnd[(int)app.btl_act_que_tbl[0]] != 50 ) {
				item_idx = soubi_kouka_chk_sub( app, app.btl_act_que_tbl[0], 35, 1 );
				if( item_idx != 0 ) {
					// ＡＬＬバフ延長
					para_all_up_set( app, app.btl_act_que_tbl[0], item_idx, 0 );
					flg = true;
				}
			}
		}
		// One equipment-effect message is queued if any buff applied. It names the item last
		// written to kouka_hatudou_soubi by the equipment checks.
		if( flg ) {
			item_kouka_msg_set( app, app.kouka_hatudou_soubi, 1 );
		}

		app.not_flip_cnt = 2;
	}


	/// <summary>
	/// スキルが戦闘効果込みか
	/// </summary>
	/// <param name="skl_dat">スキルIDX</param>
	/// <returns>戦闘効果込みか(2:否、9:真)</returns>
	private int btl_com_dat_get( GameLib app, int skl_dat ) {
		int			ret;

		// Skill index decides first: below 72 gives 2, and 72–103 gives 9. From 104 on, the
		// skill_data_tbl row decides. For example, column 3 = 2 with column 10 = 118 returns 2,
		// while column 3 = 9 with column 2 = 0 returns 9.
		ret = 2;

		// スキルが魔法の場合
		if( skl_dat < 72 ) { 
			ret = 2;
		} else if( ( skl_dat >= 72 ) && ( skl_dat < 104 ) ) { 
			// アビリティの場合
			ret = 9;
		} else {
			// 戦闘効果無しの魔法か
			if( ( skill_data_tbl[skl_dat][3]==2 ) 
			 || ( skill_data_tbl[skl_dat][3]==4 ) ) {
				ret = 9;

				// HP回復・MP回復スキルか？
				if( ( skill_data_tbl[skl_dat][10] == 118 )
				 || ( skill_data_tbl[skl_dat][13] == -9 )
				 || ( skill_data_tbl[skl_dat][3]==1 ) ) {
					ret = 2;
				}
			} else {
				// アイテム使うスキルで、ＨＰ回復増加の場合
				if( ( skill_data_tbl[skl_dat][3] == 9||skill_data_tbl[skl_dat][3] == 11 )
				 && ( skill_data_tbl[skl_dat][2] == 0 ) ) {
					ret = 9;
				} else if( skill_data_tbl[skl_dat][10] == 119 ) {
					// 経験値バフ付与スキル
					ret = 9;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// 経験値限定道具使ったか否か
	/// </summary>
	/// <param name="item_no">アイテム番号</param>
	/// <returns>使ったか否か(1:否、0:真)</returns>
	private int exp_up_item_use_chk( GameLib app, int item_no ) {
		int		ret;

		// Starts at 1, and each blocking rule drops it to 0. An item is blocked when it has no
		// effect number. A limited item (bit 0x800) is blocked under the listed scr_hensu[478]
		// values or a set scr_flg[142], or when its own use flag is already set. Other items
		// carrying bit 0x20000000 are blocked while scr_hensu[2] is below 85.
		ret = 1;

		// アイテム効果番号が-1なら使用不可
		if( item_effect_no_tbl[item_no][0] == -1 ) {
			ret = 0;
		} else if( ( item_effect_no_tbl[item_no][2] & 0x00000800 ) != 0 ) {
			// 限定アイテム判定の場合
			if( ( app.scr_hensu[478] == 999 )
			 || ( app.scr_hensu[478] == 171 )
			 || ( app.scr_hensu[478] == 169 )
			 || ( app.scr_hensu[478] == 178 )
			 || ( app.scr_hensu[478] == 999 )
			 || ( app.scr_flg[142] != 0 ) ) {
				ret = 0;
			} else if( item_effect_no_tbl[item_no][3] == 0 ) { 
				// 経験値２倍化の場合
				if( ( item_no == 48 ) && ( app.exp_up_item_use ) ) {
					ret = 0;
				} else if( ( item_no == 49 ) && ( app.exp_up_item_use2 ) ) {
					ret = 0;
				}
			} else if( item_effect_no_tbl[item_no][3] == 1 ) { 
				// スキルpt UP
				if( ( item_no == 50 ) && ( app.sp_up_item_use ) ) {
					ret = 0;
				} else if( ( item_no == 51 ) && ( app.sp_up_item_use2 ) ) {
					ret = 0;
				}
			} else if( item_effect_no_tbl[item_no][3] == 2 ) {	
				// 金額２倍
				if( ( item_no == 52 ) && ( app.gold_up_item_use ) ) {
					ret = 0;
				} else if( ( item_no == 53 ) && ( app.gold_up_item_use2 ) ) {
					ret = 0;
				}
			}
		} else {
			if( ( ( item_effect_no_tbl[item_no][2] & 0x20000000 ) != 0 ) && ( app.scr_hensu[2] < 85 ) ) {
					ret = 0;
			}
		}
		return ret;
	}

	/// <summary>
	/// 一回のみ使用可能スキルか否か
	/// </summary>
	/// <param name="skill_no">スキルＩＤＸ</param>
	/// <returns>一回のみ使用可能スキルか(1:真、0:否)</returns>
	private int non_repeat_skill_chk( GameLib app, int skill_no ) {
		int		ret;
		int		i, lp;
		short[]		skill_tbl = new short[]{ 84, 32, 202, 92, 60, 161, 31, 99, 159, 147, 156, 178, 150, 227, 139, 103, 41, 75, 22, 19, 182, 20, 64, 259, 262, 263, };

		// Returns 1 unless the skill is a magic index 0–71, or column 9 or 10 of its row equals
		// any skill_tbl entry. For example, a skill with column 10 = 147 returns 0.
		ret = 1;

		// スキルが魔法の場合は×
		if( ( skill_no >= 0 ) && ( skill_no < 72 ) ) {	
			ret = 0;
		} else {
			for( i = 0, lp = skill_tbl.Length; i < lp; i++ ) {
				if( ( skill_data_tbl[skill_no][9] == skill_tbl[i] ) || ( skill_data_tbl[skill_no][10] == skill_tbl[i] ) ) {
					ret = 0;
					break;
				}
			}
		}

		return ret;
	}



	/// <summary>
	/// 指定効果の装備が装備されていれば、効果量を返す
	/// </summary>
	/// <param name="idx">キャラのインデックス</param>
	/// <param name="chk_kouka">確認する効果</param>
	/// <returns>効果量（装備してなければ0）</returns>
	private int soubi_kouka_chk(GameLib app,  int idx, int chk_kouka ) {
		// Mode 0 sums only this character's own equipment; it never reaches the partner step at
		// the end of soubi_kouka_chk_sub.
		return( soubi_kouka_chk_sub( app, idx, chk_kouka, 0 ) );
	}

	/// <summary>
	/// 指定効果の装備が装備されていれば、効果量を返す
	/// </summary>
	/// <param name="idx">キャラのインデックス</param>
	/// <param name="chk_kouka">確認する効果</param>
	/// <param name="mode">モード(0:補助バフイベント,1:補助バフスキル,2:自動,3:反撃など)</param>
	/// <returns>効果量（装備してなければ0）</returns>
	private int soubi_kouka_chk_sub(GameLib app,  int idx, int chk_kouka, int mode ) {
		int		ret;
		int		ch_area, nth_area;
		int		kensu;
		int		i, j;
		int		soubi_cnt;
		int[]		soubi_no = new int[5];		// 装備品番号
		int[]		soubi_ofs = new int[]{ 675, 683, 691, 627, 755 };	// 装備品の格納先

		// ch_area..nth_area is the half-open range of party slots scanned. It starts as idx..idx+1
		// and, in battle, is replaced by the character's area.
		ret = 0;
		kensu = 0;
		ch_area = idx;
		nth_area = idx + 1;

		// 戦闘中で戦闘キャラでないなら終わり
		if( app.battle_flg ) {
			// In battle, indices at or past btl_ply_max belong to enemies and return 0. Mode 3 is
			// the exception and continues.
			if( idx >= app.btl_ply_max ) {
				if( mode == 3 ) {
				} else {
					return 0;
				}
			}
		}

		// Mode 4 skips the own-equipment scan completely; only the partner step below can add to
		// the result.
		if( mode != 4 ) {
			// Mode 2 becomes 1 when skillIdxSta is in 48–71 and 0 otherwise. So it counts the
			// partner only for those skills.
			if( mode == 2 ) {
				if( ( app.skillIdxSta >= 48 ) && ( app.skillIdxSta < 72 ) ) {
					mode = 1;
				} else {
					mode = 0;
				}
			}
			// 対象キャラの指定
			if( idx == -1 ) {
				// キャラインデックスが不明なら、全員
				ch_area = 0;							// 先頭から
				nth_area = 6;							// 全員
			} else if (app.battle_flg || app.battle_end_flg) {
				// 対象キャラが指定されているなら、そのキャラのみ
				if( mode != 3 ) {
					ch_area = (int)app.btl_chr_area[(int)idx];				// その人だけ
					nth_area = (int)app.btl_chr_area[(int)idx]+1;			// その人だけ
				}
			}

			if( mode == 3 ) {
				mode = 0;
			}

			for( i = ch_area; i < nth_area; i++ ) {
				int chr_no;

				chr_no = app.scr_hensu[1211+i];
				soubi_cnt = 0;

				// A slot value of 0–4 reads five equipment entries at the offsets in soubi_ofs. A
				// value of 5 or more reads one entry at 691+value, and -1 reads none. Each entry
				// has 100 subtracted, so a negative result means nothing is equipped there.
				if( ( chr_no < 5 ) && ( chr_no != -1 ) ) {
					for( j = 0; j < 5; j++ ) {
						soubi_no[j] = app.scr_hensu[soubi_ofs[j]+chr_no] - 100;
					}
					soubi_cnt = 5;
				} else if( chr_no >= 5 ) {
					soubi_no[0] = app.scr_hensu[691+chr_no] - 100;
					soubi_cnt = 1;
				}

				for( j = 0; j < soubi_cnt; j++ ) {
					if( soubi_no[j] >= 0 ) {
						// Column 0 is tested before column 1, so an item matching in both adds
						// only its first value. Each hit overwrites kouka_hatudou_soubi, which
						// ends up holding the last matching item.
						if( soubi_kouka_tbl[soubi_no[j]][0] == chk_kouka ) {
							ret += soubi_kouka_tbl[soubi_no[j]][2];
							app.kouka_hatudou_soubi = (short)(soubi_no[j]+100);
							kensu = 1;
						} else if( soubi_kouka_tbl[soubi_no[j]][1] == chk_kouka ) {
							ret += soubi_kouka_tbl[soubi_no[j]][3];
							app.kouka_hatudou_soubi = (short)(soubi_no[j]+100);
							kensu = 1;
						}
					}
				}
			}
			// A match whose value is 0 still returns 1, so callers can test for non-zero to learn
			// that the effect is equipped.
			if( ( kensu != 0 ) && ( ret == 0 ) ) {
				ret = 1;
			}
		}
		
		// 戦闘中なら相方も見る
		if( app.battle_flg || app.battle_end_flg ) {
			if( ( idx != -1 ) && ( mode != 0 ) ) {
				if( app.btl_chr_area[idx] < 3 ) {
					if( app.scr_hensu[1211+(int)app.btl_chr_area[(int)idx]+3] != -1 ) {
						ret += soubi_kouka_chk( app, btl_tidx_get( app, app.scr_hensu[1211+(int)app.btl_chr_area[(int)idx]+3] ), chk_kouka );
					}
				} else {
					ret += soubi_kouka_chk( app, btl_tidx_get( app, app.scr_hensu[1211+(int)app.btl_chr_area[(int)idx]-3] ), chk_kouka );
				}
			}
		}

		return( ret );
	}

	/// <summary>
	/// 反転敵キャラかを判定
	/// </summary>
	/// <param name="model_no">キャラのモデル番号</param>
	/// <returns>判定値</returns>
	private int hanten_emy_chk(int model_no) {
		int		i, lp;
		int		ret;

		ret = 0;

		// Linear search that returns 1 on the first matching model and 0 otherwise.
		for( i = 0, lp = hanten_emy_model_tbl.Length; i < lp; i++ ) {
			if( model_no == hanten_emy_model_tbl[i] ) {
				ret = 1;
				break;
			}
		}

		return( ret );
	}

	/// <summary>
	/// 反転おとも系キャラを判定
	/// </summary>
	/// <param name="model_no">キャラのモデル番号</param>
	/// <returns>判定値（0:違う）</returns>
	private int hanten_otomo_chk(int model_no) {
		int		i, lp;
		int		ret;

		ret = 0;

		// Same search as hanten_emy_chk, run over the partner-model table.
		for( i = 0, lp = hanten_otomo_model_tbl.Length; i < lp; i++ ) {
			if( model_no == hanten_otomo_model_tbl[i] ) {
				ret = 1;
				break;
			}
		}

		return( ret );
	}

	/// <summary>
	/// 転身宝箱確率処理
	/// </summary>
	/// <returns>宝取れるか</returns>
	private int bonus_kibako_chk( GameLib app ) {
		int		par, i;
		int		ret;

		ret = 0;

		// 三段目取得済みでなければ
		if( app.scr_flg[218] < 10 ) {
			// レベルの一番大きいキャラのレベルを取得
			par = app.scr_hensu[899 + app.scr_hensu[1211]] + 1;
			for( i = 1; i < app.btl_ply_max; i++ ) {
				if( par < (app.scr_hensu[899 + app.scr_hensu[1211+app.btl_chr_area[i]]] + 1) ) {
					par = app.scr_hensu[899 + app.scr_hensu[1211+app.btl_chr_area[i]]] + 1;
				}
			}

			// The loop leaves i at the first tier whose level exceeds par, so i-1 is the highest
			// tier reached. With the single 999 tier, any par below 999 stops at i = 0, and a
			// non-negative scr_flg[218] leaves the result at 0.
			for( i = 0; i < 10; i++ ) {
				if( par < lv_toppa_bonus_taru_tbl[i*3] ) {
					break;
				}
			}

			// 三段目取得済みでなければ！
			if(app.scr_flg[218] <= i-1) {
				// 補正取れるかどうか
				ret = 1;
			}
		}

		return( ret );
	}

	/// <summary>
	/// 指定した敵が生存中か
	/// </summary>
	/// <param name="emy_no">敵番号</param>
	/// <returns>0:死んでる/1:生きてる</returns>
	private int living_emy_chk(GameLib app, int emy_no ) {
		int		i;
		int		ret;

		ret = 0;

		// Enemy battle indices run from btl_ply_max to btl_chr_max, and btl_emy_no is indexed from
		// 0 by subtracting btl_ply_max. The result is 1 if any enemy with that number still has
		// positive btl_chr_hp_write.
		for( i = app.btl_ply_max; i < app.btl_chr_max; i++ ) {
			if( ( app.btl_emy_no[i-app.btl_ply_max] == emy_no ) && ( app.btl_chr_hp_write[i] > 0 ) ) {
				ret = 1;
			}
		}

		return( ret );
	}

	/// <summary>
	/// Returns scr_hensu[411] when scr_hensu[2] is 85 or more, and -1 otherwise. This is the same
	/// threshold that exp_up_item_use_chk tests.
	/// </summary>
	private int tag_energy_get(GameLib app, int team_idx) {
		int			ret;

		ret = -1;
		if (app.scr_hensu[2] >= 85) {
			ret = app.scr_hensu[411];
		}

		return ret;
	}

	/// <summary>
	/// Returns the first of battle indices 0–11 standing in the given area, or -1 if none does. The
	/// pair helpers call it with area ±3 to find a leader's partner or a partner's leader.
	/// </summary>
	private int btl_area_chr_get(GameLib app, int area) {
		int			i;
		int			ret;

		ret = -1;
		for( i = 0; i < 12; i++ ) {
			if( app.btl_chr_area[i] == area ) {
				ret = i;
				break;
			}
		}

		return( ret );
	}

	/// <summary>
	/// Turns a character value into its position among non-empty party slots, or -1 if absent. For
	/// example, slots {3, -1, 7, …} give 0 for character 3 and 1 for character 7.
	/// </summary>
	private int btl_tidx_get(GameLib app, int chr) {
		int			i, j;
		int			ret;

		ret = -1;
		i = 0;
		j = 0;
		for (; i < 6; i++) {
			if (app.scr_hensu[1211+i] == chr) {
				ret = j;
				break;
			} else if (app.scr_hensu[1211+i] != -1) {
				j++;
			}
		}
		return ret;
	}

	/// <summary>
	/// Inverse of btl_tidx_get: it returns the slot holding the idx-th non-empty entry. With slots
	/// {3, -1, 7, …}, idx 1 gives slot 2.
	/// </summary>
	private int btl_tidx_get2(GameLib app, int idx) {
		int			i, j;
		int			ret;

		ret = -1;
		i = 0;
		j = 0;
		for (; i < 6; i++) {
			if (app.scr_hensu[1211+i] != -1) {
				if (j == idx) {
					ret = i;
					break;
				}
				j++;
			}
		}
		return ret;
	}

	/// <summary>
	/// Leaders and enemies read their own HP. A partner reads its leader's HP when a character
	/// stands in the leader's area, so a pair shares one value; otherwise it falls back to its own.
	/// </summary>
	private int btl_chr_hp_get(GameLib app, int idx) {
		int			ret;

		ret = 0;
		if( ( app.btl_chr_area[idx] < 3 )||( idx >= app.btl_ply_max )) {
				ret = app.btl_chr_hp[idx];
		} else {
			int scr_idx = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
			if(scr_idx != -1){
				ret = app.btl_chr_hp[scr_idx];
			} else {
				ret = app.btl_chr_hp[idx];
			}
		}

		return ret;
	}

	/// <summary>
	/// Same pairing rule as btl_chr_hp_get, applied to btl_chr_hp_write.
	/// </summary>
	private int btl_chr_hpw_get(GameLib app, int idx) {
		int			ret;

		ret = 0;
		if( ( app.btl_chr_area[idx] < 3 )||( idx >= app.btl_ply_max )) {
			ret = app.btl_chr_hp_write[idx];
		} else {
			int scr_idx = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
			if(scr_idx != -1){
				ret = app.btl_chr_hp_write[scr_idx];
			} else {
				ret = app.btl_chr_hp_write[idx];
			}
		}

		return ret;
	}

	/// <summary>
	/// Same pairing rule as btl_chr_hp_get, applied to the maximum HP.
	/// </summary>
	private int btl_chr_hpmax_get(GameLib app, int idx) {
		int			ret;

		ret = 0;
		if( ( app.btl_chr_area[idx] < 3 )||( idx >= app.btl_ply_max )) {
			ret = app.btl_chr_hp_max[idx];
		} else {
			int scr_idx = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
			if(scr_idx != -1){
				ret = app.btl_chr_hp_max[scr_idx];
			} else {
				ret = app.btl_chr_hp_max[idx];
			}
		}

		return ret;
	}

	private void btl_hp_hensu_set(GameLib app) {
		int			area;
		int			i;
		int			n;
		int			n_idx;
		int			n_max;
		int			hp;
		int			hp_max;
		int			hp_max_n;

		n = 0;
		n_max = leader_num_get( app );
		for( i = 0; i < n_max; i++ ) {
			// area holds the character value from this leader's party slot, not an area number.
			area = app.scr_hensu[1211+(int)app.btl_chr_area[i]];

			if( app.btl_chr_area[i] < 3 ) {
				// hp is the damage taken. With a partner present, half goes to the partner, capped
				// so the partner keeps at least 1 HP, and the partner also takes any amount that
				// would drop the leader below 1. For example, damage 50, partner max 20 and leader
				// max 100 give n = 25, capped to 19, so the leader keeps 31.
				hp = app.btl_chr_hp_max[i] - app.btl_chr_hp[i];
				// 亜空召還持ちならおともに半分回す
				if( btl_area_chr_get( app, app.btl_chr_area[i] + 3 ) != -1 ) {

					n = hp / 2;
					n_idx = app.scr_hensu[1211+(int)app.btl_chr_area[i]+3];
					hp_max_n = chr_para_get( app, n_idx, 8 );
					if( ( hp_max_n - 1 ) < n ) {
						n = hp_max_n - 1;
					}

					// 主が上限超えてたら足してやる
					if( ( chr_para_get( app, area, 8 ) - 1 ) < ( hp - n ) ) {
						n += ( hp - n ) - ( chr_para_get( app, area, 8 ) - 1 );
					}

					// おともに減ったダメージを回す処理
					sint_set2( app, app.scr_hensu, 555+n_idx, 1276+n_idx, hp_max_n - n );

					hp -= n;
				}

				// 主にダメージ設定
				hp_max =  chr_para_get( app, area, 8 );
				sint_set2( app, app.scr_hensu, 555+area, 1276+area, hp_max - hp );
			}
		}
	}

	/// <summary>
	/// Returns 1 when idx is the character stored in the second command entry (the partner's), else
	/// 0.
	/// </summary>
	private int btl_coudou_data_idx_get(GameLib app, int idx) {
		int		ret;

		ret = 0;
		if( app.main_koudou_data[1,0] == idx ) {
			ret = 1;
		}

		return ret;
	}

	/// <summary>
	/// 主人公キャラの用の行動を記憶を記憶するバッファ保存
	/// </summary>
	private void btl_main_char_cmd_keep(GameLib app, int idx, int cmd_type, int dat, int tag) {

		// 自分をセット
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 0] = (short)idx;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 1] = (short)cmd_type;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 2] = (short)tag;
		app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 3] = (short)dat;

		// 入力番号が０の時のみ、相方をセット
		if( ( app.koudou_nyuuryoku_idx == 0 )&&( app.btl_chr_area[(int)app.btl_act_que_tbl[0]] < 3 ) ) {
			if( ( app.scr_hensu[1211+ app.btl_chr_area[(int)app.btl_act_que_tbl[0]] +3] != -1 ) ) { // おともがセットされてるか？
				semi_auto_msg_get( app, app.btl_act_que_tbl[0] );
				// The leader's semi-auto message is kept in kp_semi_auto_msg before semi_auto_msg
				// is refreshed for the partner.
				app.kp_semi_auto_msg = app.semi_auto_msg;
				app.koudou_nyuuryoku_idx++;
				app.ret_btl_pha_idx = 0;
				app.btl_act_que_tbl[0] = (short)btl_area_chr_get( app, app.btl_chr_area[(int)app.btl_act_que_tbl[0]] +3);
				semi_auto_msg_get( app, app.btl_act_que_tbl[0] );

				// 戦闘選択の起動処理を呼ぶ
				app.btl_pha = 2;
				app.selBtlBk = 3;		// 戻り先がスキル選択にしかならない！
				sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);

				// The 2D element is drawn only with auto battle off and btl_pha other than 32.
				// sys_save[61] picks one of its two positions.
				if (!app.btl_auto_flg && app.btl_pha != 32) {
					if (app.sys_save[61] == 0) {
						draw_2d_req(app, 443, 872 + screen_ofx * 2, 109 + screen_ofy, 0);
					} else {
						draw_2d_req(app, 443, 80 - screen_ofx * 2, 87 + screen_ofy, 0);
					}
				}

				app.skillIdxSta = 0;
			}
		}
	}

	/// <summary>
	/// 主人公キャラの用の行動を記憶を記憶するバッファをリセットする
	/// </summary>
	private void btl_main_char_cmd_reset(GameLib app) {
		int			i;

		// Clears both entries, the leader's at 0 and the partner's at 1.
		for( i = 0; i < 2; i++) {
			app.main_koudou_data[i, 0] = 0;
			app.main_koudou_data[i, 1] = 0;
			app.main_koudou_data[i, 2] = 0;
			app.main_koudou_data[i, 3] = 0;
		}
	}

	/// <summary>
	/// 主人公キャラの用の行動を記憶を記憶するバッファを元に戻す
	/// </summary>
	private void btl_main_char_ret( GameLib app, int mode ) {

		// 自分をセット
		app.koudou_nyuuryoku_idx = 0;
		// Always returns to the leader: the input index resets to 0 and the queue head is taken
		// from entry 0.
		app.btl_act_que_tbl[0] = app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 0];

		// Mode 0 reopens the leader's command menu with its stored command preselected, after
		// clearing flag bit 4 and entry 0's data field. Mode 1 instead copies entry 0's data and
		// target into the leader's skill and skill target.
		if( mode == 0 ) {
			app.btl_pha = 2;
			app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~4;
			// 防御解除
			app.main_koudou_data[0,3] = 0;
			app.selBtlBk = btl_com_idx_get( app, app.main_koudou_data[0,1]);

			// 戦闘選択の起動処理を呼ぶ
			sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);

		} else if( mode == 1 ) {
			app.btl_chr_skill[(int)app.btl_act_que_tbl[0]] = app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 3];
			app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.main_koudou_data[(int)app.koudou_nyuuryoku_idx, 2];
		}
	}

	private int btl_vector_flg_chk(GameLib app, int idx) {
		int		ret;

		// Returns 1 when the character has a non-zero btl_chr_vector. For a partner in areas 3–5,
		// a non-zero vector on its leader also counts.
		ret = 0;

		// キャラもしくは相方が移動指定を受けていたなら
		if( app.btl_chr_vector[idx] != 0 
		 || ( ( ( app.btl_chr_area[idx] >= 3 ) && ( app.btl_chr_area[idx] < 6 ) ) && ( btl_area_chr_get( app, ( app.btl_chr_area[idx] - 3 ) ) != -1 ) && ( app.btl_chr_vector[ btl_area_chr_get( app, ( app.btl_chr_area[idx] - 3 ) ) ] != 0 ) ) ) {
			ret = 1;
		}

		return ret;
	}

	/**
	 * idx番目のキャラの状態確認※状態変化が複数ある場合に使う
	 * @param idx キャラ番号
	 * @param flg 確認する状態異常
	 * @return 該当する状態異常の数
	 */
	private int btl_stat_chk(GameLib app, int idx, int flg) {
		int		ret;
		int		idx2;

		ret = 0;
		idx2 = -1;

		// Only player characters look up their pair member. The result counts how many of the two
		// members (0–2) carry any bit of flg; both having it gives 2.
		if(idx < app.btl_ply_max) {
			if(app.btl_chr_area[idx] < 3) {
				// おともがセットされているか？
				if(app.scr_hensu[1211+(int)app.btl_chr_area[idx]+3] != -1) {
					idx2 = btl_area_chr_get(app, app.btl_chr_area[idx]+3);
				}
			} else if(app.btl_chr_area[idx] < 6) {
				// 主がセットされているか？
				if(app.scr_hensu[1211+(int)app.btl_chr_area[idx]-3] != -1) {
					idx2 = btl_area_chr_get(app, app.btl_chr_area[idx]-3);
				}
			}
		}

		if((app.btl_chr_stat[idx]&flg) != 0) {
			ret++;
		}
		if(idx2 != -1 && (app.btl_chr_stat[idx2]&flg) != 0) {
			ret++;
		}

		return ret;
	}

	/// <summary>
	/// idx番目のキャラの状態フラグ確認（状態異常用）
	/// </summary>
	/// <param name="idx">キャラ番号</param>
	/// <param name="flg">確認する状態異常</param>
	/// <param name="mode">フラグ種類</param>
	/// <returns>該当する状態異常の数</returns>
	private int btl_flg_chk( GameLib app, int idx, int flg, int mode = 0 ) {
		int		ret;
		int		idx2;

		ret = 0;
		idx2 = -1;

		// おともの状態異常判定
		if( idx < app.btl_ply_max ) {
			if( app.btl_chr_area[idx] < 3 ) {
				// おともがセットされているか？
				if( app.scr_hensu[1211+ app.btl_chr_area[idx] +3] != -1 ) {
					idx2 = btl_area_chr_get( app, app.btl_chr_area[idx]+3);
				}
			} else if( ( app.btl_chr_area[idx] >= 3 ) && ( app.btl_chr_area[idx] < 6 ) ) {
				// 主がセットされているか？
				if( app.scr_hensu[1211+ app.btl_chr_area[idx] -3] != -1 ) {
					idx2 = btl_area_chr_get( app, app.btl_chr_area[idx]-3);
				}
			}
		}

		// Modes 0 and 1 both test btl_chr_flg, mode 2 tests btl_chr_flg2 and mode 3 tests
		// btl_chr_flg3. Any other mode returns 0.
		if( mode == 0 ) {
			if( ( app.btl_chr_flg[idx]&flg ) != 0 ) {
				ret++;
			}
			if( ( idx2 != -1 )&&( ( app.btl_chr_flg[idx2]&flg ) != 0 ) ) {
				ret++;
			}
		} else if( mode == 1 ) {
			if( ( app.btl_chr_flg[idx]&flg ) != 0 ) {
				ret++;
			}
			if( ( idx2 != -1 )&&( ( app.btl_chr_flg[idx2]&flg ) != 0 ) ) {
				ret++;
			}
		} else if( mode == 2 ) {
			if( ( app.btl_chr_flg2[idx]&flg ) != 0 ) {
				ret++;
			}
			if( ( idx2 != -1 )&&( ( app.btl_chr_flg2[idx2]&flg ) != 0 ) ) {
				ret++;
			}
		} else if( mode == 3 ) {
			if( ( app.btl_chr_flg3[idx]&flg ) != 0 ) {
				ret++;
			}
			if( ( idx2 != -1 )&&( ( app.btl_chr_flg3[idx2]&flg ) != 0 ) ) {
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// 魔法対象判定
	/// </summary>
	/// <param name="idx">キャラ番号</param>
	/// <param name="skl_idx">スキルIDX</param>
	/// <returns>対象モード</returns>
	private int btl_target_mode( GameLib app, int idx, int skl_idx ) {
		int		ret;

		ret = 0;

		// Enemies always get 2. For a player, an item (selBtl 2) gives 1 when its effect flags
		// share a bit with the mask. A skill (selBtl 3) gives 2 when column 9 or 10 is 147, 273 or
		// 241 and column 4 is 2, or gives 1 when column 9 is 24 and column 12 is 1. Column 9's
		// tests run before column 10's; any other case gives 0.
		if( idx < app.btl_ply_max ) {
			if( app.selBtl == 2 ) {
				if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2]&1611137026 ) != 0 ) {
					ret = 1;
				}
			} else if( app.selBtl == 3 ) {
				int		i;
				for( i = 0; i < 2; i++ ) {
					if( ( skill_data_tbl[skl_idx][9+i] == 147 )
					|| ( skill_data_tbl[skl_idx][9+i] == 273 )
					|| ( skill_data_tbl[skl_idx][9+i] == 241 ) ) { 
						if( skill_data_tbl[skl_idx][4] == 2 ) {
							ret = 2;
							break;
						}
					}
					if( ( skill_data_tbl[skl_idx][9]==24 )&&( skill_data_tbl[skl_idx][12]==1 ) ) {
						ret = 1;
						break;
					}
				}
			}
		} else {
			ret = 2;
		}

		return ret;
	}

	// 種別　０：一体　１：全体
	// 表示側に与える種別　０：エレメント（一体か全体か）
	//                      １＋：一体
	// idx        : エフェクト
	// act_idx    : 術者
	// target     : 対象者
	// wait       : どれだけ待つか
	// mode       : 戦闘効果如何
	// efe_mode   : 0:足元、1:頭上、2:天高い所
	private void sub_chr_effect_req_chk(GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode) {
		int			idx;
		float		size;

		size = btl_efe_size_get(app, target);

		// The effect is repeated on the partner only for a leader target with an occupied partner
		// slot. It always plays when mode is non-zero, and with mode 0 only when btl_target_mode
		// gives 0 for skillIdxSta. efe_mode 0 also calls pos_mov_efe_chk, and the effect id passed
		// is the battle index + 1.
		if(app.btl_chr_area[target] < 3) {
			if(app.scr_hensu[1211+ app.btl_chr_area[target] +3] != -1) {
				if(mode != 0 || btl_target_mode( app, target, app.skillIdxSta ) == 0) {
					idx = btl_area_chr_get(app,  app.btl_chr_area[target]+3);

					if(efe_mode == 0) {
						efe_pos_set( app, idx, 0);
						pos_mov_efe_chk(draw_efe,  idx+1, app.efe_pos);
					} else if(efe_mode == 1) {
						efe_pos_set( app, idx, 0);
					} else {
						efe_pos_set( app, idx, 2);
					}
					effect_request(draw_efe, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx+1, wait, size, tag_pos_vec_get(app,  act_idx), tag_pos_vec_get(app,  idx), 0);
				}
			}
		}
	}

	// 種別　０：一体　１：相方
	private void sub_chr_effect_req_chk2(GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode) {
		int			idx;
		float		size;

		size = btl_efe_size_get(app, target);

		// 味方にしか使えない
		if(mode != 0 && app.btl_chr_area[target] < 3
		&& app.scr_hensu[1211+ app.btl_chr_area[target] +3] != -1 
		&& btl_target_mode( app, target, app.skillIdxSta ) == 0) {
			idx = btl_area_chr_get(app,  app.btl_chr_area[target] +3);

			if(efe_mode == 0) {
				efe_pos_set( app, idx, 0);
				pos_mov_efe_chk(draw_efe,  idx+1, app.efe_pos);
			} else if(efe_mode == 1) {
				efe_pos_set( app, idx, 0);
			} else {
				efe_pos_set( app, idx, 2);
			}
			effect_request2(draw_efe, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx+1, wait, size, tag_pos_vec_get(app,  act_idx), tag_pos_vec_get(app,  idx));
		}
	}

	private int gattai_magic_chk(GameLib app, int magic1, int magic2) {
		int		i;
		int		ret;

		ret = magic1;

		// Matches the pair in either order among 24 entries and returns 48 + the entry number,
		// otherwise magic1 unchanged. For example, a match at entry 3 gives 51.
		for( i = 0; i < 24; i++ ) {
			if( ( gattai_magic_ptn_tbl[i*2]==magic1 && gattai_magic_ptn_tbl[i*2+1]==magic2 )
			 || ( gattai_magic_ptn_tbl[i*2]==magic2 && gattai_magic_ptn_tbl[i*2+1]==magic1 ) ) {
				ret = 48+i; 
				break;
			}
		}

		return ret;
	}

	private int partner_zoku_get(GameLib app, int act_idx) { 
		int		ret;

		ret = -1;

		// Returns btl_ply_zoku of the pair's other member. For a leader that is the partner found
		// by area; for a partner it is the leader, when the leader's slot is set. With no such
		// member, the result is -1.
		if( app.btl_chr_area[act_idx] < 3 ) {
			if( btl_area_chr_get(app,app.btl_chr_area[act_idx]+3) != -1 ) {
				ret = app.btl_ply_zoku[btl_area_chr_get(app,app.btl_chr_area[act_idx]+3)];
			}
		} else if( app.scr_hensu[1211+ app.btl_chr_area[act_idx] -3] != -1 ) {
			// 主がセットされているか？
			ret = app.btl_ply_zoku[btl_area_chr_get(app,app.btl_chr_area[act_idx]-3)];
		}

		return ret;
	}

	private int act_chr_chk(GameLib app, int idx) {
		int		ret;

		ret = 0;
		// Returns 1 for the current actor at the queue head, and for a player whose area is three
		// away from the actor's in either direction, that is, the actor's pair member.
		if( idx == app.btl_act_que_tbl[0] ) {
			ret = 1;
		} else if( idx < app.btl_ply_max ) {
			if( app.btl_chr_area[idx] >= 3 ) {
				if( ( app.btl_chr_area[idx] - 3 ) == app.btl_chr_area[(int)app.btl_act_que_tbl[0]] ) {
					ret = 1;
				}
			} else if( ( app.btl_chr_area[idx] + 3 ) == app.btl_chr_area[(int)app.btl_act_que_tbl[0]] ) {
				ret = 1;
			}
		}

		return ret;
	}

}
