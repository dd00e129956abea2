public partial class gameSystem {
	/// <summary>
	/// Monster numbers searched by death_cnt_add_mon_no_chk. While the array stays empty, that
	/// check returns 0 for every monster number.
	/// </summary>
	private int[] mon_no_tbl = new int[0];
	/// <summary>
	/// Names used by emy_name_get_sub for enemy numbers 163 to 168 when btl_chr_agl is zero. The
	/// index is the enemy number minus 163, so the array needs at least six entries before such an
	/// enemy is named.
	/// </summary>
	private string[] hako_name_tbl;
	
	/// <summary>
	/// Per-enemy draw step for battle slot idx. If the enemy's model object exists, it is passed to
	/// g3d_req and may get an animation controller update. trans_mode is then set back to 0.
	/// </summary>
	void emy_draw_ptn_sub(
		GameLib app
		,int idx
		,int ptn
		,int ptn2
		,int x
		,int y
		,int flg
		,int kage_flg
	)
	{
		int color;
		int trans_idx  = 1;
		
		trans_idx  = ( trans_idx  + app.emy_draw_add_cnt);
		
		color =  flg;
		float tmp32fill0 =  0f;
		// alpha 
		int alpha = emy_draw_rate_get(app,idx);
		
		int tmp32fill1 =  0;
		int i = tmp32fill1;
		int j;
		int k = tmp32fill1;
		
		j = tmp32fill1;
		flg =  color;
		
		if ((( flg ) == ( 0))
			 && ((( app.btl_chr_flg2[idx]) & ( gameSystem.SYS_KEY_BUTTON_MOVE_END))) != ( 0)) {
			flg = 1;
		}
		// Enemy models sit in cobj_data_obj from slot 8 on, indexed by enemy index idx -
		// btl_ply_max. For example, with btl_ply_max 4, battle slot 5 is enemy 1 and uses model
		// slot 9.
		if (GSYS.cobj_data_obj[(int)( 8 + idx - app.btl_ply_max)] != null) {
			g3d_req(GSYS.cobj_data_obj[(int)( 8 + idx - app.btl_ply_max)]);
			// The animation controller is skipped only when all three hold: the monster's
			// 21 flag bit is on, its number is 163 or above, and btl_chr_agl is zero.
			// Otherwise it runs with -1.
			if ((( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 21)]) & ( gameSystem.SYS_KEY_BUTTON_ON)) == ( 0)
					|| app.btl_emy_no[(int)( idx - app.btl_ply_max)] < 163
					|| app.btl_chr_agl[idx] != 0) {
				btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
			}
		}
		
		flg =  color;
		// trans_mode is left at 0 on exit, whatever value it had on entry.
		app.trans_mode = 0;
	}
	
	/// <summary>
	/// Returns 100 for every enemy, whatever idx is.
	/// </summary>
	int emy_draw_rate_get(GameLib app, int idx)
	{
		int	alpha = 100;
		return alpha;
	}
	
	/// <summary>
	/// Full enemy name with mode 1, which lets emy_name_get_sub add the level suffix when its other
	/// conditions hold.
	/// </summary>
	string emy_name_get(
		GameLib app
		,int idx
	)
	{
		return emy_name_get_sub(app, idx, 1);
	}
	
	/// <summary>
	/// Builds a name for battle slot idx: prefixes from btl_chr_flg2 bits, then a base name, an
	/// optional level suffix and a final suffix. Player slots (idx below btl_ply_max) get an empty
	/// string. Mode 0 never adds the level.
	/// </summary>
	string emy_name_get_sub(
		GameLib app
		,int idx
		,int mode
	)
	{
		string name = string.Empty;
		
		if (idx >= app.btl_ply_max) {
			
			// Append order is fixed. With btl_esc_flg set, the 0x00400000 bit adds its text first.
			// In both branches the 0x08000000 text comes next, then the 0x80000000 text, then the
			// base name.
			if (app.btl_esc_flg) {
				if ((((app.btl_chr_flg2[idx]) & ( 0x00400000))) != ( 0)) {
					name = "デカ";
				}
				if ((((app.btl_chr_flg2[idx]) & 0x08000000)) != ( 0)) {
					name = (name + "こちん");
				}
				// 0x80000000 is the int sign bit, so it needs the unchecked cast. The test is
				// bitwise, so a negative flag word still matches.
				if ((((app.btl_chr_flg2[idx]) & (unchecked((int)0x80000000)))) != ( 0)) {
					name = (name + "ボム");
				}
			} else {
				if ((((app.btl_chr_flg2[idx]) & 0x08000000)) != ( 0)) {
					name = (name + "こちん");
				}
				if ((((app.btl_chr_flg2[idx]) & (unchecked((int)0x80000000)))) != ( 0)) {
					name = (name + "ボム");
				}
			}
			
			// Enemy numbers 163 to 168 with btl_chr_agl 0 take their base name from hako_name_tbl,
			// for example number 165 uses entry 2. Every other enemy uses btl_mon_name at its
			// enemy index.
			if ((( app.btl_emy_no[(int)( idx - app.btl_ply_max)]) >= 163) && ( app.btl_emy_no[(int)( idx - app.btl_ply_max)] < 169) && ( app.btl_chr_agl[idx] == 0)) {
				name = (name + hako_name_tbl[(int)( app.btl_emy_no[(int)( idx - app.btl_ply_max)] - 163)]);
			}else {
				name = (name + app.btl_mon_name[(int)( idx - app.btl_ply_max)]);
			}
			
			// The level suffix needs mode != 0 and scr_hensu[478] equal to 999, and is left off
			// for enemy number 999. It shows btl_toppa_klv + 1, so 4 is shown as 5.
			if (mode != 0) {
				if ((( app.scr_hensu[478]) == ( 999)) || ( app.scr_hensu[478] == 999) || app.scr_hensu[478] == 999 || app.scr_hensu[478] == 999) {
					if (( app.btl_emy_no[(int)( idx - app.btl_ply_max)]) != ( 999) && app.btl_emy_no[(int)( idx - app.btl_ply_max)] != 999 && app.btl_emy_no[(int)( idx - app.btl_ply_max)] != 999
							&& app.btl_emy_no[(int)( idx - app.btl_ply_max)] != 999) {
						name = (((name + "ＬＶ") + get_str_large_num(app, app.btl_toppa_klv + 1, 1)));
					}
				}
			}
			
			// The 0x04000000 bit adds its suffix last, after any level suffix.
			if ((((app.btl_chr_flg2[idx]) & 0x04000000)) != ( 0)) {
				name = (name + "親分");
			}
			
		}
		
		return name;
	}
	
	/// <summary>
	/// Returns soubi_kouka_chk_sub's result for effect 72 on slot idx, called with a final argument
	/// of 1.
	/// </summary>
	int datk_rand_get(GameLib app, int idx)
	{
		int	dat_rand = 0;
		dat_rand = (((int)( soubi_kouka_chk_sub(app, idx, 72, 1))));
		return dat_rand;
	}
	
	int btl_atk_chk(
		GameLib app
		,int tag
	)
	{
		// Returns 1 only when none of the bits in mask 0x010a0000 are set in btl_chr_flg[tag],
		// otherwise 0.
		int	flg = 0;
		int	chg_sys_soubi = atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[(int)( 0)], -1);
		
		if (app.btl_com_dat != 1) {
			chg_sys_soubi = 0;
		}
		
		if ((((app.btl_chr_flg[tag]) & ( 0x010a0000))) == ( 0)) {
			flg = 1;
		}
		
		return flg;
	}
	
	// 現在アイテム取得エフェクトの描画順番
	int get_item_draw_height(GameLib app)
	{
		// For example, 5 items gained with 2 of them from radar gives a draw position of 3.
		return ( app.get_item_cnt - app.get_radar_item_cnt);
	}
	
	// 混乱判定あるスキルかどうか
	int konran_skl_tag_chk(
		GameLib app
		,int idx
		,int tag
		,int skl_idx
	)
	{
		int	chr_idx;
		int	flg = 0;
		
		// スキルによっては自分が対象になる
		if (( app.btl_com_dat) == ( 2) || ((int)( app.btl_com_dat)) == ( 9)) {
			// For command 2 or 9, a skill whose column 12 is -2 returns the user idx before any
			// random roll, so no srnd values are used.
			if (skill_data_tbl[skl_idx][12] == -2) {
				return idx;
			}
		}
		
		//２０％で対象は固定
		if (( srnd(app) % 100) < 20) {
			// Each srnd call draws a new number. The 50% roll below runs only after this 20% keep
			// fails, so 0.8 × 0.5 = 40% of calls reach flg 1.
			return tag;
		}
		
		//５０％で自分も狙われる
		if (((int)( srnd(app) % 100)) < 50) {
			flg = 1;
		}
		
		// 対象が入れ替わる状態か
		if (tag_emy_chr_chg_chk(app) == 0) {
			// When tag_emy_chr_chg_chk returns 0, the original tag stands even though the rolls
			// above were made.
			return tag;
		}
		
		// flg 0 sends an enemy target to a player slot, and flg 1 sends a player target to an
		// enemy slot. A target already on the chosen side is kept. The rolled slot is passed to
		// target_reset with 1, and its result becomes the new tag.
		if (flg == 0) {
			// 敵が対象なら味方から選び直す
			if (tag >= app.btl_ply_max) {
				// The roll falls in 0..btl_ply_max - 1, so btl_ply_max must be above zero here.
				chr_idx = (((int)( srnd(app) % app.btl_ply_max)));
				tag = target_reset(app, chr_idx, 1);
			}
		}else {
			// 味方が対象なら敵から選び直す
			if (tag < app.btl_ply_max) {
				// % binds tighter than +, so the slot is btl_ply_max plus 0..btl_emy_max - 1. For
				// example, btl_ply_max 4, btl_emy_max 3 and a roll of 10 give 4 + 1 = 5.
				// btl_emy_max must be above zero.
				chr_idx = ( srnd(app) % app.btl_emy_max + app.btl_ply_max);
				tag = target_reset(app, chr_idx, 1);
			}
		}
		
		return tag;
	}
	
	// 奪スキルセット
	void steal_item_set(
		GameLib app
		,int item_no
		,int idx
		,int rare
		,bool skl_msg
	)
	{
		// 武器かどうか
		if (item_no >= 100 && item_no < 180) {
			// 武器を装備しきれるかどうか
			if (get_have_wep_num(app) < get_now_wep_have_max(app)) {
				// Item numbers 100 to 179 are weapons. If held weapons are below the cap,
				// btl_wep_get creates one at the enemy's level and the given rarity, and its index
				// is stored for this log slot. The message then names the weapon from that index,
				// not from item_nam_tbl.
				app.steal_wep_set_idx[(int)( app.steal_msg_idx)] = (((short)( btl_wep_get(app, item_no, app.btl_emy_lv[(int)( idx - app.btl_ply_max)], rare, 0))));
				// 「○○を盗んだ」
				if (!skl_msg) {
					// Every message goes to steal_msg[steal_msg_idx]. This method never advances
					// steal_msg_idx; the caller does. skl_msg only picks the wording.
					app.steal_msg[(int)( app.steal_msg_idx)] = (((( "") + get_have_wep_name_code(app, app.steal_wep_set_idx[(int)( app.steal_msg_idx)], 2))
							+ "を盗んだ"));
				}else {
					app.steal_msg[(int)( app.steal_msg_idx)] = (((( "") + get_have_wep_name_code(app, app.steal_wep_set_idx[(int)( app.steal_msg_idx)], 2))
							+ "を貰った"));
				}
			}else {
				// 「○○を盗んだが持ちきれない」
				if (!skl_msg) {
					// When weapon space is full, no weapon is created and steal_wep_set_idx for
					// this slot is left unchanged. Only the message is written.
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を盗んだが持ちきれない")));
				}else {
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を貰ったが持ちきれない")));
				}
			}
		}else {
			// アイテムを持ちきれるかどうか
			if (get_have_item_num(app, item_no, 0) < 99) {
				// Other items are capped at 99 held. item_chk with 1 adds one. In the message
				// choice, skill column 9 equal to 204 takes precedence over skl_msg.
				item_chk(app, item_no, 1);
				// 「○○を落とした」
				if ((((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)])) == ( 204))) {
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を落とした")));
				}else if (!skl_msg) {
					// 「○○を盗んだ」
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を盗んだ")));
				}else {
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を貰った")));
				}
			}else {
			// 「○○を落としたが持ちきれない」
				if ((((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)])) == ( 204))) {
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を落としたが持ちきれない")));
				}else if (!skl_msg) {
					// 「○○を盗んだが持ちきれない」
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を盗んだが持ちきれない")));
				}else {
					app.steal_msg[(int)( app.steal_msg_idx)] = (((item_nam_tbl[(int)( item_no)] + "を貰ったが持ちきれない")));
				}
			}
		}
	}
	
	// スキル：奪
	void skill_steal_set(
		GameLib app
		,int idx
		,int mode
	)
	{
		// Runs up to i steal attempts on slot idx for skill skillIdxSta, one steal log slot per
		// attempt. A roll against per decides success. Then rand, up (column 12) and dn (column
		// 13) choose among drop columns 16, 17 and 18 of monster_dat_tbl or a special pool.
		// steal_end_chk records each drop taken, and steal_item_set stores the item and its
		// message.
		int	per = 80;
		int c;
		int i;
		int	ret;
		int	rand;
		// With no hit flags and dn not 0, rand 0..79 aims at the first drop, 80..94 at the second
		// and 95..99 at the third. dn 0 always aims at the first.
		int	rate = 95;
		int	rare = 0;
		int item_no;
		int	up = skill_data_tbl[(int)( app.skillIdxSta)][(int)( 12)];
		int	dn = skill_data_tbl[(int)( app.skillIdxSta)][(int)( 13)];
		
		bool	hit14flg = false;
		bool	hit15flg = false;
		bool	skl_msg_flg = false;
		
		c = ( soubi_kouka_chk(app, app.btl_act_que_tbl[(int)( 0)], 137));
		
		// If the actor's equipment effect 137 returns exactly this skill's index, dn becomes 1.
		// That turns off the forced-slot and multi-steal modes but keeps the rand spread.
		if (c != 0 && c == app.skillIdxSta) {
			dn = 1;
		}
		
		// 「かすめ取る」かどうか
		if (app.skillIdxSta == 116) {
			// Skill 116 switches every message in this call to the skl_msg wording.
			skl_msg_flg = true;
		}
		
		// 確率調整
		i = 1;
		{
			// Type 261 skills compare column 14 with scr_hensu[1211 + area % 3] and the entry
			// three later. For example, area 4 checks 1212 and 1215. A match sets per to 100.
			int tmp1209 = (((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 3)])));
			if (tmp1209 == 261) {
				if (( app.scr_hensu[(int)( 1211 + ( app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])]) % 3)]) == ( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 14)])
						 || app.scr_hensu[(int)( 1211 + ( app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])]) % 3 + 3)] == skill_data_tbl[(int)( app.skillIdxSta)][(int)( 14)]) {
					per = 100;
				}
			}else if (((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 14)])) == ( 99)) {
				per = 100;
			}
			// パラメータ４なら３回奪う
			if (((int)( dn)) == ( 4)) {
				// The multi-steal modes also set per to 100, so every attempt passes the success
				// roll.
				i = ( 3);
				per = 100;
			}else if (( dn) == ( 3)) {
				// パラメータ３なら２回奪う
				per = 100;
				i = ( 2);
			}
		}
		// 種別が２の場合は回数指定
		if (((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 3)])) == ( 2)) {
			// Type 2 skills take the attempt count from column 12 and set up to 0, overriding the
			// dn counts. dn can still force slots.
			i = ((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 12)]));
			up = ( 0);
		}
		
		// hit14flg and hit15flg are declared outside the loop and are cleared only by dn 3 and 4.
		// Once up sets one, it stays set for the later attempts of this call.
		for (ret = ( 0); ret < i; ret++) {
			item_no = ( -1);
			// ログの数が上限に達していない場合
			if (app.steal_msg_idx < 16) {
				// For a player idx no message is written, but the log index still advances below.
				if (idx >= app.btl_ply_max) {
					// An enemy without a third drop has that flag reset to false on each attempt,
					// so the any-flag-false test below keeps passing for it.
					if (((int)( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 18)])) == ( -1)) {
						app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 2)] = ( false);
					}
					
					// Stealing goes on while any of the four flags (three drops and the special
					// item) is false. When all four are true, only the nothing-to-steal message is
					// written.
					if (app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 0)] == false || app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 1)] == false
							 || app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 2)] == false
							|| app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 3)] == false) {
						// Success when srnd % 100 is below per. For example, per 80 succeeds on
						// 0..79.
						if (((int)( srnd(app) % 100)) < per) {
							// rand is drawn once per successful attempt and may be replaced for dn
							// 4.
							rand = ( srnd(app) % 100);
							// 上昇値１なら25%で２番目のドロップを狙う
							if (up == 1) {
								if (((int)( srnd(app) % 100)) < 25) {
									hit14flg = true;
								}
							} else if (up == 2) {
								// 上昇値２なら15%で３番目、それ以外は25%で２番目のドロップを狙う
								if (((int)( srnd(app) % 100)) < 15) {
									// The 25% roll runs only after the 15% roll fails, so hit14flg
									// is set with an overall chance of 0.85 × 0.25 = 21.25%.
									hit15flg = true;
								}else if (((int)( srnd(app) % 100)) < 25) {
									hit14flg = true;
								}
							}
							
							if (dn == 2) {
								// dn 2 aims every attempt at the second drop, unless hit15flg is
								// already set.
								hit14flg = true;
							} else if (dn == 3) {
								// パラメータ３の場合は１回目で２番目、２回目で３番目
								hit14flg = hit15flg = false;
								if (ret == 0) {
									hit14flg = true;
								}else {
									hit15flg = true;
								}
							} else if (dn == 4) {
								// パラメータ４の場合は１回目で１番目、２回目で２番目、３回目で３番目
								hit14flg = hit15flg = false;
								if (ret == 0) {
									// rand 0 with both flags clear selects the first-drop branch.
									rand = 0;
								}else if ((((int)( ret)) == ( 1))) {
									hit14flg = true;
								}else if (ret == 2) {
									hit15flg = true;
								}
							}
							
							// 何も盗めないをデフォルトに
							app.steal_item_no[(int)( app.steal_msg_idx)] = (((short)( ( -1))));
							// 特殊フラグの敵は10%で特別なアイテムを落とす
							if (i == 1 && (((app.btl_chr_flg2[idx]) & (unchecked((int)0x80000000)))) != ( 0)
									&& app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 3)] == false && ( srnd(app) % 100) >= 90) {
								// 各ドロップ取得判定が行われていない場合だけ取得
								if (app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 3)] == false) {
									// This applies to single-attempt steals only, on a 10% roll
									// (>= 90). The item number is 340 plus (0..89) / 30.
									// The srnd call is skipped when the earlier conditions fail.
									app.steal_item_no[(int)( app.steal_msg_idx)] = (((short)( 340 + ( srnd(app) % 90) / 30)));
									// item_no copies the stored value, so the mode 1 bonus below
									// reuses this item.
									item_no = ( app.steal_item_no[(int)( app.steal_msg_idx)]);
									// Setting the special flag limits the special item to one per
									// enemy.
									app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 3)] = ( true);
									rare = ( 0);
									// エフェクト
									efe_pos_set(app, idx, 0);
									// The effect number comes from the first drop's item (column
									// 16), even for the special item.
									effect_request2(
										drop_item_efe_no_get(app, app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 16)], 0)
										,app.efe_pos[0]
										,app.efe_pos[1]
										,app.efe_pos[2]
										,idx + 1, 0
										,btl_efe_size_get(app, idx)
										,tag_pos_vec_get(app, idx)
										,tag_pos_vec_get(app, idx));
								}
							} else if ((rand < 80 || dn == 0) && !hit14flg && !hit15flg) {
								// 各ドロップ取得判定が行われていない場合だけ取得
								if (((( app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 0)]) == ( false)) && ( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 16)]) != ( -1))) {
									// The first drop is taken only if it has not been taken and
									// column 16 is not -1. Otherwise steal_item_no stays -1 and
									// the attempt reaches the failure messages.
									app.steal_item_no[(int)( app.steal_msg_idx)] = (((short)( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 16)])));
									item_no = ( app.steal_item_no[(int)( app.steal_msg_idx)]);
									app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 0)] = ( true);
									rare = ( 0);
									// エフェクト
									efe_pos_set(app, idx, 0);
									effect_request2(
										drop_item_efe_no_get(app, app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 16)], 0)
										,app.efe_pos[0]
										,app.efe_pos[1]
										,app.efe_pos[2]
										,idx + 1, 0
										,btl_efe_size_get(app, idx)
										,tag_pos_vec_get(app, idx)
										,tag_pos_vec_get(app, idx));
								}
							} else if ((rand < rate || hit14flg) && !hit15flg) {
								// 各ドロップ取得判定が行われていない場合だけ取得
								if (((( app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 1)]) == ( false)) && ( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 17)]) != ( -1))) {
									app.steal_item_no[(int)( app.steal_msg_idx)] = (((short)( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 17)])));
									item_no = ( app.steal_item_no[(int)( app.steal_msg_idx)]);
									app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 1)] = ( true);
									// rare is 0 for the first drop and the special item, 1 for the
									// second drop and 2 for the third. steal_item_set passes it on
									// as the weapon rarity.
									rare = ( 1);
									// エフェクト
									efe_pos_set(app, idx, 0);
									// Effects for the second and third drops are delayed by ret *
									// 5, for example 10 on the third attempt. The first drop and
									// the special item use 0.
									effect_request2(
										drop_item_efe_no_get(app, app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 17)], 1)
										,app.efe_pos[0]
										,app.efe_pos[1]
										,app.efe_pos[2]
										,idx + 1, ret * 5
										,btl_efe_size_get(app, idx)
										,tag_pos_vec_get(app, idx)
										,tag_pos_vec_get(app, idx));
								}
							} else {
								// ３番目のドロップ
								if (((( app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 2)]) == ( false)) && ( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 18)]) != ( -1))) {
									// A drop that is already taken or is -1 leaves steal_item_no
									// at -1 for this attempt.
									app.steal_item_no[(int)( app.steal_msg_idx)] = (((short)( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 18)])));
									item_no = ( app.steal_item_no[(int)( app.steal_msg_idx)]);
									app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 2)] = ( true);
									rare = ( 2);
									// エフェクト
									efe_pos_set(app, idx, 0);
									effect_request2(
										drop_item_efe_no_get(app, app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 18)], 2)
										,app.efe_pos[0]
										,app.efe_pos[1]
										,app.efe_pos[2]
										,idx + 1, ret * 5
										,btl_efe_size_get(app, idx)
										,tag_pos_vec_get(app, idx)
										,tag_pos_vec_get(app, idx));
								}
							}
							// A stored item goes to steal_item_set. With nothing stored, dn 3 and
							// 4 report nothing to steal. Other modes report a failed steal if the
							// enemy has any drop at all, and nothing to steal if it has none.
							if (((int)( app.steal_item_no[(int)( app.steal_msg_idx)])) != ( -1)) {
								steal_item_set(app, item_no, idx, rare, skl_msg_flg);
							}else if (dn != 4 && dn != 3) {
								if (app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 16)] != -1 || app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 17)] != -1 || app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 18)] != -1) {
									if (skl_msg_flg == false) {
										// 「○○から盗めなかった」
										app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
												+ "から盗めなかった";
									}else {
										// 「○○から貰えなかった」
										app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
												+ "から貰えなかった";
									}
								}else {
									if (skl_msg_flg == false) {
										// 「○○は盗める物がない」
										app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
												+ "は盗める物がない";
									}else {
										// 「○○は貰える物がない」
										app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
												+ "は貰える物がない";
									}
								}
							}else {
								if (skl_msg_flg == false) {
									// 「○○は盗める物がない」
									app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
											+ "は盗める物がない";
								}else {
									// 「○○は貰える物がない」
									app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
											+ "は貰える物がない";
								}
							}
						}
						// 何も落とさない場合
						else if (((int)( app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 16)])) == ( -1) && app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 17)] == -1 && app.monster_dat_tbl[(int)( idx - app.btl_ply_max)][(int)( 18)] == -1) {
							// On a failed success roll, an enemy with no drops gets all four flags
							// set and the nothing-to-steal message.
							app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 0)] = ( true);
							app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 1)] = ( true);
							app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 2)] = ( true);
							app.steal_end_chk[(int)( idx - app.btl_ply_max)][(int)( 3)] = ( true);
							if (skl_msg_flg == false) {
								// 「○○は盗める物がない」
								app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
										+ "は盗める物がない";
							}else {
								// 「○○は貰える物がない」
								app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
										+ "は貰える物がない";
							}
						}else {
							// Failed success roll while some drop exists.
							if (skl_msg_flg == false) {
								// 「○○から盗めなかった」
								app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
										+ "から盗めなかった";
							}else {
								// 「○○から貰えなかった」
								app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
										+ "から貰えなかった";
							}
						}
					}else {
						// All four flags were true before this attempt.
						if (skl_msg_flg == false) {
							// 「○○は盗める物がない」
							app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
									+ "は盗める物がない";
						}else {
							// 「○○は貰える物がない」
							app.steal_msg[(int)( app.steal_msg_idx)] = ( emy_name_get(app, idx))
									+ "は貰える物がない";
						}
					}
				}
				// The log index advances once per attempt, whether or not anything was taken.
				app.steal_msg_idx++;
				
				// 装備効果があれば同じアイテムを追加で取得
				if (((int) mode) == 1) {
					// In mode 1, equipment effect 171 on the actor gives the same item again, with
					// its own message in the next log slot. steal_item_set checks space again for
					// the second copy.
					if (item_no != ( -1) && soubi_kouka_chk(app, app.btl_act_que_tbl[(int)( 0)], 171) != 0) {
						steal_item_set(app, item_no, idx, rare, skl_msg_flg);
						app.steal_msg_idx++;
					}
				}
			}
		}
		
	}
	
	void nor_atk_flg_reset(GameLib app)
	{
		// Only the first 12 entries are cleared.
		for (int i=0;i<12 ;i++ ) {
			// Both flag arrays are indexed by battle slot, as nor_atk_tag_set uses them when it
			// records hits.
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
		}
	}
	
	// 通常攻撃対象を狙い直して追加ダメージを決定する
	int nor_atk_tag_set(
		GameLib app
		,int act_chr_idx
		,int tag_idx
	)
	{
		// Sets up a normal attack from act_chr_idx. It picks the area code from range-changing
		// equipment and passes it to skl_target_set. For one player-on-enemy target it may queue a
		// lunge, and it requests animation 5. Then for each entry of btl_tag_set_tbl it runs
		// atk_hit_chk, starts the hit effect and rolls the weapon's three extra-damage chances.
		// tag_idx is returned unchanged.
		bool f;
		int	ret;
		int	atk_han_rnd = tag_idx;
		
		// 対象攻撃
		btl_target_reset(app);
		
		// The checks run in order (1, 0, 2) and the first nonzero one wins. With none, area code 0
		// is passed.
		ret = ((int)( 0));
		// 特殊攻撃範囲（全体）
		if ((((int)( atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[(int)( 0)], 1)))) != ( 0)) {
			ret = ( 12);
		}else if (((int)( atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[(int)( 0)], 0))) != 0) {
			// 特殊攻撃範囲（列）
			ret = ( 7);
		}else if (((int)( atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[(int)( 0)], 2))) != 0) {
			// 特殊攻撃範囲（行）
			ret = ( 10);
		}
		skl_target_set(app, tag_idx, ret);
		
		// A target count other than 1 clears atk_btl_wait. With exactly one target, only a player
		// attacking an enemy can get the lunge, and atk_btl_wait is left as it was.
		if (app.tag_set_idx_max != 1) {
			app.atk_btl_wait = (((int)( 0)));
		}else if (app.btl_tag_set_tbl[(int)( 0)] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max) {
			if (GSYS.cobj_data_obj[(int)( 8 + app.btl_tag_set_tbl[(int)( 0)] - app.btl_ply_max)] != null) {
				// The actor's model slot is scr_hensu[1211 + area], and it must exist along with
				// the target enemy's model.
				if (GSYS.cobj_data_obj[(int)( app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])])])] != null) {
					// Model indices below 5, and those whose scr_hensu[409 + index - 5] is
					// 33 or 31, get no lunge.
					if (((int)( app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])])])) >= 5) {
						if (((int)( app.scr_hensu[(int)( 409 + ( app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])])]) - 5)])) != 33
									&& ((int)( app.scr_hensu[(int)( 409 + ( app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])])]) - 5)])) != 31) {
							// Three requests are queued on the actor's model, all with 10f: to x -
							// 0.4, then to x + 0.4, then back to the start position wp.
							UnityEngine.Vector3 wp = GSYS.cobj_data_obj[(int)( app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( app.btl_act_que_tbl[(int)( 0)])])])].transform.position;
							UnityEngine.Vector3 tp;UnityEngine.Vector3 tp2;
							tp2 = tp = wp;
							tp.x += 0.4f;
							tp2.x -= 0.4f;
							btl_chr_trans_req_set(app, app.btl_act_que_tbl[(int)( 0)], tp2, 10f, 9, 0);
							btl_chr_trans_req_set(app, app.btl_act_que_tbl[(int)( 0)], tp, 10f, 4, 9);
							btl_chr_trans_req_set(app, app.btl_act_que_tbl[(int)( 0)], wp, 10f, 8, 10);
						}
					}
				}
			}
			
		}
		
		// 通常攻撃モードにする
		if (app.btl_auto_flg_chg_chk_flg == (((bool)( false))) && app.sys_save[22] >= 1 && app.btl_auto_flg == ((bool)( false))) {
			if (((int)( app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])])) < 5) {
				btl_animation_req(app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])], 5, 0f, 0);
			}else{
				btl_animation_req(app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])], 5, 0f, 0);
			}
		}else{
			btl_animation_req(app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])], 5, 0f, 0);
		}
		
		// efe_cnt counts effects started on the shown path and is passed on to
		// btl_nor_atk_efe_set. The other path always passes -7 and 0.
		int efe_cnt = 0;
		int n;
		for (n = ( 0); n < app.tag_set_idx_max; n++) {
			// Entries of -1 in the target table are skipped.
			if (((int)( app.btl_tag_set_tbl[(int)( n)]))	!=  ( -1)) {
				atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[(int)( n)], 0);
				// atk_hit_chk leaves its result in attack_hit_flg, which is copied to this
				// target's slot before the next target overwrites it.
				app.nor_atk_hit_flg[(int)( app.btl_tag_set_tbl[(int)( n)])] = ( app.attack_hit_flg );
				
				// This three-part condition (auto change check off, sys_save[22] at least 1, auto
				// mode off) picks the effect-showing path here and for each extra-damage effect
				// below.
				if (app.btl_auto_flg_chg_chk_flg == (((bool)( false))) && app.sys_save[22] >= 1 && app.btl_auto_flg == ((bool)( false))) {
					app.battle_efe_idx = ( (short)( btl_nor_atk_efe_set(
						app
						,act_chr_idx
						,app.btl_tag_set_tbl[(int)( n)] + 1
						,0
						,UnityEngine.Vector3.zero
						,efe_cnt
						)) );
					efe_cnt++;
				}else{
					app.battle_efe_idx = ( (short)( btl_nor_atk_efe_set(
						app
						,act_chr_idx
						,app.btl_tag_set_tbl[(int)( n)] + 1
						,-7
						,UnityEngine.Vector3.zero
						,0
						)) );
				}
				
					
				//ダメージの時だけ処理する
				if (app.nor_atk_hit_flg[(int)( app.btl_tag_set_tbl[(int)( n)])]) {
					// cnt sets the delay for later extra-damage effects, and f records whether any
					// of them fired for this target.
					int cnt = 0;
					f = ( false);
					
					// The weapon comes from scr_hensu[1855 + model index]. Weapon parameters 14,
					// 15 and 16 are percent chances for the three extra-damage
					// effects, each rolled separately.
					ret = (((int)( get_wep_param_chk(
						app
						,app.scr_hensu[(int)( 1855 + app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])])]
						,14
						))));
					if (((int)( srnd(app) % 100)) < ret) {
						if (app.btl_auto_flg_chg_chk_flg == (((bool)( false))) && app.sys_save[22] >= 1 && app.btl_auto_flg == ((bool)( false))) {
							efe_pos_set(app, app.btl_tag_set_tbl[(int)( n)], 0);
							app.battle_efe_idx = ( (short)( effect_request(
								22
								,app.efe_pos[0]
								,app.efe_pos[1]
								,app.efe_pos[2]
								,app.btl_tag_set_tbl[(int)( n)] + 1
								,30
								,btl_efe_size_get(
									app
									,app.btl_tag_set_tbl[(int)( n)])
								,tag_pos_vec_get(
									app
									,act_chr_idx)
								,tag_pos_vec_get(
									app
									,app.btl_tag_set_tbl[(int)( n)]
								)
								,0
							)));
						}
						// fa_tuika_dam_flg entries 1, 2 and 3 are set even when no effect is
						// shown. They are only set here, never cleared.
						app.fa_tuika_dam_flg[(int)( 1)] = ( true);
						f = ( true);
						// Each earlier success pushes the next effect back by 10. For example, if
						// the first two both fire, the third starts at 30 + 20.
						cnt = ( cnt + ((int)( 10)));
					}
					ret = (((int)( get_wep_param_chk(
						app
						,app.scr_hensu[(int)( 1855 + app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])])]
						,15
						))));
					// The second effect is 37, started at 30 + cnt.
					if (((int)( srnd(app) % 100)) < ret) {
						if (app.btl_auto_flg_chg_chk_flg == (((bool)( false))) && app.sys_save[22] >= 1 && app.btl_auto_flg == (((bool)( false)))) {
							efe_pos_set(app, app.btl_tag_set_tbl[(int)( n)], 0);
							app.battle_efe_idx = ( (short)( effect_request(
								37
								,app.efe_pos[0]
								,app.efe_pos[1]
								,app.efe_pos[2]
								,app.btl_tag_set_tbl[(int)( n)] + 1
								,30 + cnt
								,btl_efe_size_get(
									app
									,app.btl_tag_set_tbl[(int)( n)])
								,tag_pos_vec_get(
									app
									,act_chr_idx)
								,tag_pos_vec_get(
									app
									,app.btl_tag_set_tbl[(int)( n)]
								)
								,0
							)));
						}
						app.fa_tuika_dam_flg[(int)( 2)] = ( true);
						f = ( true);
						cnt = ( cnt + ((int)( 10)));
					}
					
					ret = (((int)( get_wep_param_chk(
						app
						,app.scr_hensu[(int)( 1855 + app.scr_hensu[(int)( 1211 + app.btl_chr_area[(int)( act_chr_idx)])])]
						,16
						))));
					// The third effect is 53, and the third flag does not add to cnt.
					if (((int)( srnd(app) % 100)) < ret) {
						if (app.btl_auto_flg_chg_chk_flg == (((bool)( false))) && app.sys_save[22] >= 1 && app.btl_auto_flg == (((bool)( false)))) {
							efe_pos_set(app, app.btl_tag_set_tbl[(int)( n)], 0);
							app.battle_efe_idx = ( (short)( effect_request(
								53
								,app.efe_pos[0]
								,app.efe_pos[1]
								,app.efe_pos[2]
								,app.btl_tag_set_tbl[(int)( n)] + 1
								,30 + cnt
								,btl_efe_size_get(
									app
									,app.btl_tag_set_tbl[(int)( n)])
								,tag_pos_vec_get(
									app
									,act_chr_idx)
								,tag_pos_vec_get(
									app
									,app.btl_tag_set_tbl[(int)( n)]
								)
								,0
							)));
						}
						app.fa_tuika_dam_flg[(int)( 3)] = ( true);
						f = ( true);
					}
					
					// One log line per target when at least one of the three effects fired.
					if (f) {
						btl_msg_log_set2(app, "武器の追加ダメージの効果発動！", 56);
					}
				}
			}
		}
		
		// The target chosen is not returned. The resulting targets are left in btl_tag_set_tbl.
		return tag_idx;
	}
	
	// 攻撃アニメーションの待ち時間をリセットする
	void tag_req_wait_reset(GameLib app)
	{
		// Zeroes the animation wait of all 12 battle slots.
		for (int i=0;i<12 ;i++ ) { app.btl_req_wait_time[i] = 0; }
	}
	
	// 攻撃アニメーションの待ち時間をセットする
	void tag_req_wait_set(GameLib app, int tag)
	{
		// Gives targets staggered waits in area order, 6 apart. For example, if the enemies in
		// area slots 6, 8 and 9 are targets, they get 0, 6 and 12. With at most 12 slots the
		// largest wait is 66, which fits in sbyte. Nothing is done unless the effect-showing
		// condition holds, and earlier waits are not reset here.
		int i, j, l, m, n;
		int wait_time = 0;
			if (app.btl_auto_flg_chg_chk_flg == (((bool)( false))) && app.sys_save[22] >= 1 && app.btl_auto_flg == ((bool)( false))) {
			for (i=0;i<12 ;i++ ) {
				// These flags keep a slot from getting a second wait if it appears twice in the
				// target table.
				app.btl_req_wait_time_chk[(int)( i)] = ( false);
			}
			// Enemy targets scan area slots 6 to 12 - 1, and players scan 0 to
			// btl_ply_max - 1, so delays follow area order.
			if (tag >= app.btl_ply_max) {
				m = 6;
				j = ( 12);
			}else{
				m = ( 0);
				j = ( app.btl_ply_max);
			}
			for (l = m; l < j; l++) {
				// Area slots where area_emy_idx_get returns -1 are skipped.
				n = ( area_emy_idx_get(app, l));
				if (((int)( n))	!=  -1) {
					for (i = ( 0); i < app.tag_set_idx_max; i++) {
						if (((int)( app.btl_tag_set_tbl[(int)( i)]))	==  ( n) && ((app.btl_req_wait_time_chk[(int)( n)]) == ( false))) {
							app.btl_req_wait_time[(int)( n)] = ((sbyte)( wait_time));
							app.btl_req_wait_time_chk[(int)( n)] = ( true);
							wait_time += ( 6);
							break;
						}
					}
				}
			}
		}
	}
	
	// 対象になるキャラクターが変わる状態かどうか
	int tag_emy_chr_chg_chk(GameLib app)
	{
		// Returns 0 when konran_skl_tag_chk must keep its target and 1 when it may change it.
		// Items return 0 if their effect column 2 has any bit of 0x401B0200. Skills (selBtl 3 or
		// 99) return 0 for certain types and effect numbers. Other selBtl values return 1.
		int	ret = 1;
		if (app.selBtl == 2) {	//アイテムを使用した時
			if ((((item_effect_no_tbl[(int)( app.have_item_list[(int)( app.itemIdx)])][(int)( 2)]) & 0x401B0200)) != ( 0)) {
				ret = ( 0);
			}
		}else{
			// スキルを使用した時
			if (app.selBtl == 99 || app.selBtl == 3 || app.selBtl == 99) {
				if (((int)( app.skillIdxSta)) >= 120 && app.skillIdxSta < 120) {
					ret = ( 0);
				}else{
					// Column 4 of 13, 15, 11, 8 or 6, or 12 with column 3 of 1 or 2, blocks the
					// change only when living_chr_get(app, 0) is at most 1 and the skill index is
					// 72 to 103.
					if ((skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 13
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 15
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 11
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 8
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 6
								|| (skill_data_tbl[(int)( app.skillIdxSta)][(int)( 3)] == 2 && skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 12)
								|| (skill_data_tbl[(int)( app.skillIdxSta)][(int)( 3)] == 1 && skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 12))
							&& living_chr_get(app, 0) <= 1 && ((int)( app.skillIdxSta)) >= 72 && ((int)( app.skillIdxSta)) < 104) {
						ret = ( 0);
					}else if (skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 22
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 60
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 147
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 176
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 92
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 67
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 2
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 224
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 166
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 94
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 37
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 36
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 151
								|| skill_data_tbl[(int)( app.skillIdxSta)][(int)( 9)] == 273) {
						// These column 9 effect numbers, or column 4 equal to 2, block the change.
						ret = ( 0);
					}else if (((int)( skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)])) == ( 4) || skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 6 || skill_data_tbl[(int)( app.skillIdxSta)][(int)( 4)] == 5) {
						// For column 4 of 4, 6 or 5 the change is allowed only if a player slot
						// has btl_chr_pos 0 and hp above 0. If every player at position 0 has 0
						// hp, the result is 0.
						ret = ( 0);
						for (int i = ( 0); i < app.btl_ply_max; i++) {
							if ((((app.btl_chr_pos[(int)( i)]) == ( 0)) && ((int)( app.btl_chr_hp[(int)( i)])) > ( 0))) {
								ret = ( 1);
								break;
							}
						}
					}
				}
			}
		}
		return ret;
	}
	
	// 死亡回数追加モンスター判定
	int death_cnt_add_mon_no_chk(int mon_no)
	{
		int i, cnt;
		int ret = ( 0);
		// Linear scan that returns 1 at the first match. It returns 0 when mon_no is absent or the
		// table is empty.
		for (cnt = mon_no_tbl.Length, i = ( 0); i < cnt; i++) {
			if (mon_no_tbl[(int)( i)] == mon_no) {
				ret = 1;
				break;
			}
		}
		return ret;
	}
}
