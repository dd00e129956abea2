/*
 * Sets up and resolves combat between party members (indices below btl_ply_max) and monsters
 * (indices from btl_ply_max up to btl_chr_max), with all shared state held in the GameLib passed
 * in. When a combatant is set up, btl_chr_clear resets it and jskill_chk applies equipment or
 * monster traits. atk_hit_chk then rolls miss and critical results into other_flg and
 * attack_hit_flg, and it may pull in follow-up attackers through renkei_set. btl_damage_get reads
 * those flags together with skillIdxSta and btl_com_dat to produce damage, and it calls
 * zoku_hosei_chk for element modifiers. target_reset replaces a target that is down, and
 * btl_que_tbl_set builds the turn order through que_tbl_fset, which sorts by agility.
 */
using UnityEngine;

public partial class gameSystem 
{
	/// <summary>
	/// Each row pairs an element value [0] with a second element [1]; zoku_hosei_chk treats a
	/// target of element [1] as weak to attack element [0], and a target of element [0] as
	/// resisting it.
	/// </summary>
	private sbyte[][] zoku_pw_chk;

	private void btl_que_chr_pos_ini_init(gameSystem.GameLib app){
		// Marks the first 12 entries as -1; the array must hold at least 12 entries.
		for(int i = 0; i < 12; i++){
			app.btl_que_chr_pos_ini[i] = -1;
		}
	}
	//戦闘用キャラ情報Init
	private void btl_chr_clear(gameSystem.GameLib app,int idx){
		// Resets one combatant for a new battle. Flags, status and all temporary stat additions
		// are zeroed. flg2 is masked with 0x8D400400, so bits such as 0x80000000, 0x08000000 and
		// 0x400000 survive, while the follow-up bit 0x80000 and bit 0x40000 are cleared.
		app.btl_chr_flg[idx] = 0;
		app.btl_chr_flg2[idx] &= unchecked((int)0x8D400400);
		app.btl_chr_flg3[idx] = 0;
		app.btl_chr_stat[idx] = 0;
		app.btl_chr_add_str[idx] = 0;
		app.btl_chr_add_def[idx] = 0;
		app.btl_chr_add_agl[idx] = 0;
		app.btl_chr_add_mnd[idx] = 0;
		app.btl_chr_add_mdef[idx] = 0;
		app.btl_chr_add_str2[idx] = 0;
		app.btl_chr_add_def2[idx] = 0;
		app.btl_chr_add_agl2[idx] = 0;
		app.btl_chr_add_mnd2[idx] = 0;
		app.btl_chr_add_mdef2[idx] = 0;
		app.btl_chr_atk2[idx] = 0;
		app.btl_chr_def2[idx] = 0;
		app.btl_chr_mnd2[idx] = 0;
		app.btl_chr_mdef2[idx] = 0;
		app.btl_chr_alpha[idx] = 100;
		app.btl_chr_alpha_now[idx] = 1.0f;
		
		// Restoring from the _keep copies undoes any in-battle change to base stats; the add
		// fields above hold the temporary buffs separately.
		app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
		app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
		app.kp_add_fuyuu_ofs_y[idx] = 0;
		app.kp_add_mini_ofs_x[idx] = 0;
		app.btl_up_damage[idx] = 0;
		// All 38 status-change counters are zeroed through stat_counter_set.
		for(int i = 0; i < 38; i++){
			stat_counter_set(app,idx,i,0,0);	//ステータス変化カウンター
		}
	}
	
	//職業別特技
	private void jskill_chk(gameSystem.GameLib app,int idx,int mode = 0){
		// Party members get traits from equipment effects, and monsters get them from bit flags in
		// word 21 of their monster_dat_tbl row. jskl_set_flg stays true only while this runs.
		int cnt,a;
		// sec picks the saved-roll slot for the current stage in staged battles, otherwise slot 0.
		int sec = 0;
		if(app.mayose_btl_flg){	//前衛後衛
			sec = app.mayose_btl_chk;
		}
		app.jskl_set_flg = true;
		if(idx < app.btl_ply_max){
			a = app.scr_hensu[1211 + app.btl_chr_area[idx]];
			if(soubi_kouka_chk_sub(app,idx,0x54,1) != 0){		//ダブルカウント
				// Gives 3 to 5 when srnd returns a non-negative value.
				a = 3 + (srnd(app) % 3);
				// With mode set, a fresh battle (or a stage past the saved one) stores the roll in
				// btl_keep_d_count, and a retry reads it back, so a retried battle repeats the
				// same count.
				if(mode != 0){
					if(app.btl_retry_flg == 0 
						&& (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)){
							app.btl_keep_d_count[idx,sec] = (sbyte)a;
						}else{
							a = app.btl_keep_d_count[idx,sec];
						}
				}
				dcount_dat_set(app,idx,a,0,1);
			}
			if(soubi_kouka_chk_sub(app,idx,0xc3,1) != 0){		//重宝・全の力
				btl_mini_dat_set(app,idx,1);
			}
			if(app.scr_flg[0x8e] != 0){//四魔連携を許すまじ
				// Combines two script variables, e.g. 2 and 1 give 2*3+1 = 7, which forces a count
				// of 9; 8 forces 7.
				if((app.scr_hensu[269] * 3) + app.scr_hensu[270] == 7){//四魔王３装備型
					dcount_dat_set(app,idx,9,0,1);
				}else if((app.scr_hensu[269] * 3) + app.scr_hensu[270] == 8){//四魔王４装備型８
					dcount_dat_set(app,idx,7,0,1);
				}
			}
		}else{
			// idx - btl_ply_max converts the battle slot into the monster's row in
			// monster_dat_tbl.
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16) != 0){	//ダブルカウント
				app.btl_chr_flg2[idx] |= 0x40000;
			}
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 32) != 0){		//増幅
				app.btl_chr_flg[idx] |= 0x2000;
				stat_counter_set(app,idx,7,99,99);
			}
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 64) != 0){		//増幅2
				app.btl_chr_flg[idx] |= 0x20000000;
				stat_counter_set(app,idx,7,99,99);
			}
			if((app.btl_chr_flg2[idx] & 0x80000000) != 0){		//増豪
				// Gives 2 or 3 when srnd is non-negative; it is saved and replayed on retry the
				// same way as the party case.
				a = 2 + (srnd(app) % 2);
				if(mode != 0){
					if(app.btl_retry_flg == 0 
						&& (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)){
							app.btl_keep_d_count[idx,sec] = (sbyte)a;
						}else{
							a = app.btl_keep_d_count[idx,sec];
						}
				}
				dcount_dat_set(app,idx,a,0,1);
			}
			// Two rolls from 0 to 4 each set one of five flg3 bits, so one or two bits end up set
			// when both rolls match or differ. The whole flg3 word is saved per slot, and on retry
			// it is copied back wholesale instead of being rolled again.
			if((app.btl_chr_flg2[idx] & 0x400000) != 0){
				if(app.btl_retry_flg == 0 
					&& (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)){
						int[] buf = new int[2];
						buf[0] = srnd(app) % 5;
						buf[1] = srnd(app) % 5;
						for(a = 0;a < 2;a++){
							if(buf[a] == 0){
								app.btl_chr_flg3[idx] |= 0x2000;
							}else if(buf[a] == 1){
								app.btl_chr_flg3[idx] |= 0x1000;
							}else if(buf[a] == 2){
								app.btl_chr_flg3[idx] |= 0x80000;
							}else if(buf[a] == 3){
								app.btl_chr_flg3[idx] |= 0x2000000;
							}else if(buf[a] == 4){
								app.btl_chr_flg3[idx] |= 0x20000000;
							}
						}
						app.kp_btl_chr_flg3[idx,sec] = app.btl_chr_flg3[idx];
				}else{
					app.btl_chr_flg3[idx] = app.kp_btl_chr_flg3[idx,sec];
				}
			}
			// These fixed trait bits map onto the same five flg3 bits the random rolls above can
			// set.
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x8000) != 0){	//こうげきませんこう
				app.btl_chr_flg3[idx] |= 0x1000;
			}
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x10000) != 0){	//じゅもんませんこう
				app.btl_chr_flg3[idx] |= 0x2000;
			}
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x20000) != 0){	//わざませんこう
				app.btl_chr_flg3[idx] |= 0x80000;
			}
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x40000) != 0){	//かいふくませんこう
				app.btl_chr_flg3[idx] |= 0x2000000;
			}
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 0x80000) != 0){	//てきわざませんこう
				app.btl_chr_flg3[idx] |= 0x20000000;
			}
		}
		app.jskl_set_flg = false;
	}

	//ダメージ量計算
	private long btl_damage_get(gameSystem.GameLib app,int use_idx, int target_idx, int mode){
		// Returns damage, or 0/1 as miss/hit for targets with negative defense. Fixed-effect
		// skills, chosen by column 9 of skill_data_tbl, return early. Otherwise the result is
		// str²/def for physical attacks or mnd²/mdef for magic, followed by position, element,
		// critical, ±10% variance, item guard and damage_counter_stop.
		long ret;
		int def = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
		int mnd = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx];
		int mdef = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
		int str,s,m,kneel;
		int gun = 0;
		int otss;
		int i,z;
		long ug = 0;
		long b_add;
		
		str = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
		//援護キャラがいるなら、防御力、魔法防御をそのキャラと平均する
		if(app.btl_chr_area[target_idx] < 3 
			&& (app.scr_hensu[1211 + app.btl_chr_area[target_idx] + 3] != -1)){
				i = btl_area_chr_get(app,app.btl_chr_area[target_idx] + 3);
				def = (def + app.btl_chr_def[i] + app.btl_chr_def2[i])/2;
				mdef = (mdef + app.btl_chr_mdef[i] + app.btl_chr_mdef2[i])/2;
		}
		// The attacker side is averaged with its partner only for skills 48 to 71.
		if(app.btl_chr_area[use_idx] < 3 && app.skillIdxSta >= 48 
				&& app.skillIdxSta <  72 
			&& (app.scr_hensu[1211 + app.btl_chr_area[use_idx] + 3] != -1)){
				i = btl_area_chr_get(app,app.btl_chr_area[use_idx] + 3);
				mnd = (mnd + app.btl_chr_mnd[i] + app.btl_chr_mnd2[i])/2;
				str = (str + app.btl_chr_str[i] + app.btl_chr_atk2[i])/2;
		}
		//四大魔王と虹魔王の会心の一撃による重ね掛け攻撃は、防御力を無視して攻撃する。
		if(app.btl_com_dat == 9 || app.btl_com_dat == 2){
			// Overrides the caller's mode: for these commands with skill index 104 or more, magic
			// mode is used only when column 10 is 118, column 13 is -9, or the command is 2.
			if(app.skillIdxSta >= 104){
				mode = 0;
				if(skill_data_tbl[app.skillIdxSta][10] == 118 
						|| skill_data_tbl[app.skillIdxSta][13] == -9 || app.btl_com_dat == 2){
					mode = 1;
				}
			}
		}
		if(mode == 0){
			// A defense of -1 or less is a special case: the result is 1 for a hit or 0 for a
			// miss, not damage. When no early return is taken, def is forced to 100 so the
			// division below uses a positive divisor.
			if(app.btl_chr_def[target_idx] <= -1){
				if(app.btl_com_dat == 1){	//コマンド勇者かの剣装備
					// A nonzero equipment effect 48 is returned directly as damage.
					ret = soubi_kouka_chk(app,use_idx,48);
					if(ret != 0){
						return ret;
					}
				}
				if(skill_data_tbl[app.skillIdxSta][9] == 79){		//すとりーくあうつ
					ret = skill_data_tbl[app.skillIdxSta][8];
					return ret;
				}
				if((app.other_flg & 0x100) == 0
					&& !app.renkei_atk_clr_flg[use_idx]
					&& !app.nor_atk_cri_flg[target_idx]
					&& !app.atk_critical_flg){	//連携時は確実に当てる。
					if(soubi_kouka_chk(app,use_idx,0x70) == 0){
						i = 1;
						// A 70% miss chance for non-negative srnd; equipment effect 67 on command
						// 1 turns a miss back into a hit.
						if((srnd(app) % 100) < 70){		 //落ちる
							app.attack_hit_flg = false;
							i = 0;
						}
						if(app.btl_com_dat == 1){	//コマンド勇者
							if(soubi_kouka_chk(app,use_idx,67) != 0){	//装備防力∞
								i = 1;
							}
						}
						return i;
					}
				}
				def = 100;	//問答無用で落ちることがない
			}
		}else{//攻魔両回避不可(ダブルカウントなど)
			// Unlike mode 0, only defense exactly -1 is tested here, and def is left unchanged
			// because the magic formula divides by mdef.
			if(app.btl_chr_def[target_idx] == -1){
				//もちろんスライムは別。
				if(soubi_kouka_chk(app,use_idx,0x70) == 0 && !app.atk_critical_flg){
				i = 1;
				if((srnd(app) % 100) < 70){		 //落ちる
					app.attack_hit_flg = false;
						i = 0;
					}
					return i;
				}
			}
		}
		//ここまで、以下計算
		//スライム繁殖ルン用
		if(skill_data_tbl[app.skillIdxSta][9] == 38){
			if(app.btl_esc_flg || target_idx < app.btl_ply_max){
				long hosei = skill_data_tbl[app.skillIdxSta][12];
				if(use_idx < app.btl_ply_max && app.scr_hensu[1211 + app.btl_chr_area[use_idx]] >= 5){
					hosei = skill_data_tbl[app.skillIdxSta][13];
				}
				kneel = app.btl_chr_hp_write[target_idx];
				ret = kneel * hosei / 100;
				ret = damage_counter_stop(app,ret);
				// Item guard halves damage when btl_flg_chk returns 1 and quarters it otherwise;
				// the same reduction recurs below.
				if((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max){
					if(btl_flg_chk(app,target_idx,1) == 1){
						ret /= 2;
					}else{
						ret /= 4;
					}
				}
				return ret;
			}
		}
		//あばらレオコンボ
		if(skill_data_tbl[app.skillIdxSta][9] == 291){
			// Damage is column 12 times all_hit_count.
			ret = skill_data_tbl[app.skillIdxSta][12];
			ret =  app.all_hit_count * ret;
			ret = damage_counter_stop(app,ret);
			if((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max){
				if(btl_flg_chk(app,target_idx,1) == 1){
					ret /= 2;
				}else{
					ret /= 4;
				}
			}
			return ret;
		}
		//ろびん
		if(skill_data_tbl[app.skillIdxSta][9] == 51){
			// Returns the attacker's own current HP as damage.
			return app.btl_chr_hp_write[use_idx];
		}
		//あほー
		if(skill_data_tbl[app.skillIdxSta][9] == 44){
			// Fixed damage by column 12: 0 gives 9999, 2 gives 999999, 3 is tiered by
			// scr_flg[0x8c] (0, 1, 2, else → 99999, 200000, 999999, 2000000), and any other value
			// gives 99999.
			app.dam_limit_flg = true;
			if(skill_data_tbl[app.skillIdxSta][12] == 0){
				return 9999;
			}
			if(skill_data_tbl[app.skillIdxSta][12] == 2){
				return 999999;
			}
			if(skill_data_tbl[app.skillIdxSta][12] == 3){
				if(app.scr_flg[0x8c] == 0){
					return 99999;
				}else if(app.scr_flg[0x8c] == 1){
					return 200000;
				}else if(app.scr_flg[0x8c] == 2){
					return 999999;
				}
				return 2000000;
			}
			return 99999;
		}
		//よじれ斬り
		if(skill_data_tbl[app.skillIdxSta][9] == 70 && 
			(srnd(app) % 100) < skill_data_tbl[app.skillIdxSta][12]){
			if(app.btl_esc_flg || target_idx < app.btl_ply_max){
				app.dam_limit_flg = true;
				app.hinshi_hit_flg = true;
				ret = app.btl_chr_hp_write[target_idx] - 1;
				if(skill_data_tbl[app.skillIdxSta][12] != 100){
					btl_msg_log_set(app,"急所に当たった！！","",60);
				}
				if(app.scr_hensu[1] < 95 && target_idx < app.btl_ply_max){
					//スライム以外は吸収ダメージ
					ret -= (ret / 4);
				}
				return ret;
			}
		}
		app.dam_limit_flg = true;
		if(mode != 0){
			// For example, mnd 60 and mdef 40 give 3600/40 = 90. The divisor must be non-zero
			// here.
			ret = (mnd * mnd) / mdef;
			ret = add_para_hosei_dam_get(app,use_idx,target_idx,ret,mode);
		}else{
			ret = (str*str) / def;
			ret = add_para_hosei_dam_get(app,use_idx,target_idx,ret,mode);
			if(use_idx < app.btl_ply_max){
				// Unless the equipped item's type (column 1) is 3, a party attacker loses a
				// quarter of the damage from front position 1 or a third from back position 2,
				// e.g. 120 becomes 90 or 80. Damage from one party member to another is then
				// quartered.
				gun = app.scr_hensu[1211 + app.btl_chr_area[use_idx]];
				if(app.scr_hensu[675 + gun] < 0 || 
					item_dat_tbl[app.scr_hensu[675 + gun]][1] != 3){
					//物魔耐性
					if(app.btl_chr_pos[use_idx] == 1){
						ret -= (ret / 4);//前衛
					}else if(app.btl_chr_pos[use_idx] == 2){
						ret -= (ret / 3);//後衛
					}
				}
				//ダメージ軽減
				if(target_idx < app.btl_ply_max)	ret /= 4;
			}else if(app.btl_chr_pos[target_idx] == 2){
				ret -= (ret / 3);//後衛
			}else if(app.btl_chr_pos[target_idx] == 1){
				ret -= (ret / 4);//前衛
			}
		}
		if(app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0){
			// otss is the element bitmask, taken from column 2 unless one of the cases below
			// replaces it.
			otss = skill_data_tbl[app.skillIdxSta][2];
			if(skill_data_tbl[app.skillIdxSta][9] == 271){		//牛バック
				// The occupant value decides which neighbouring slot indexes the table at 409. The
				// result is a bit index, e.g. 2 becomes mask 4, and -1 becomes 0, which means no
				// element.
				if(app.scr_hensu[1211 + app.btl_chr_area[use_idx]] < 3){
					otss = otomon_para_get(app,app.scr_hensu[409 + 
							(app.scr_hensu[1211 + app.btl_chr_area[use_idx] + 3] - 5)],0,
							app.scr_hensu[1211 + app.btl_chr_area[use_idx]]);
					if(otss != -1){
						otss = (1 << otss);
					}else{
						otss = 0;
					}
				}else{
					otss = otomon_para_get(app,app.scr_hensu[409 + 
							(app.scr_hensu[1211 + app.btl_chr_area[use_idx]] - 5)],0,
							app.scr_hensu[1211 + app.btl_chr_area[use_idx] - 3]);
					if(otss != -1){
						otss = (1 << otss);
					}else{
						otss = 0;
					}
				}
			}else if(use_idx >= app.btl_ply_max 
				&& btl_com_dat_get(app,app.skillIdxSta) == 9 	//属性消去
				&& app.btl_mst_zoku[use_idx - app.btl_ply_max] != 0){
				// Monster element n becomes mask 1 << (n-1), e.g. 3 gives 4, which zoku_hosei_chk
				// passes through unchanged.
				otss = (1 << (app.btl_mst_zoku[use_idx - app.btl_ply_max]-1));
			}
			ret = zoku_hosei_chk(app,use_idx,target_idx,ret,otss);	//属性補正(純粋防御)
		}
		
		// A critical adds 50%, or the percentage from equipment effect 0xb4 when that is nonzero,
		// e.g. 200 becomes 300, or 360 with 80.
		if((app.other_flg & 0x100) != 0 || app.renkei_atk_clr_flg[use_idx] 
			|| app.nor_atk_cri_flg[target_idx] || app.atk_critical_flg){	//連携時・通常クリ＆会心
			gun = soubi_kouka_chk(app,use_idx,0xb4);
			if(gun != 0){
				ret += (ret * gun / 100);	//☆３以上の会心の一撃　か　通常クリ
			}else{
				ret += (ret / 2);	//☆３以上の会心の一撃　か　通常クリ
			}
			// Adds a value from -ret/10 to +ret/10, e.g. ±30 on 300. Below 10, the modulus is 1,
			// so nothing changes.
			ret += (srnd(app) % ((ret / 10) * 2 + 1)) - (ret / 10);	//＋−１０％誤差
			// The critical text is drawn only for skills whose columns 4 and 3 are not among the
			// listed values.
			if(skill_data_tbl[app.skillIdxSta][4] != 13
				&& skill_data_tbl[app.skillIdxSta][4] != 15
				&& skill_data_tbl[app.skillIdxSta][4] != 11
				&& skill_data_tbl[app.skillIdxSta][4] != 8
				&& skill_data_tbl[app.skillIdxSta][4] != 6
				&& skill_data_tbl[app.skillIdxSta][3] != 2
				&& skill_data_tbl[app.skillIdxSta][3] != 1){
				dam_draw_req(app,target_idx,0,3,8);	//こうげき用クリティカル文字
			}
		}else{
			ret += (srnd(app) % ((ret / 10) * 2 + 1)) - (ret / 10);	//＋−１０％誤差
		}
		if((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max ){//アイテムガード
			if(btl_flg_chk(app,target_idx,1) == 1){
				// The shifts divide by 2 or 4, the same as item guard on the fixed-damage paths.
				ret >>= 1;
			}else{
				ret >>= 2;
			}
		}
		// Applied last, after every modifier.
		ret = damage_counter_stop(app,ret);//かんしゃかん
		return ret;
	}

	//属性補正リブート
	private long zoku_hosei_chk(gameSystem.GameLib app,int use_idx, int target_idx, long damage, int zoku){
		// Elements 0 and 4 return unchanged. Each matching row adds or subtracts a fraction of the
		// original damage, never of the running total, so several rows add up rather than
		// compound. Monsters take ±1/4; party members take ±1/8, plus another ±1/8 from their
		// cover partner's element. For example, 800 against a weak party member whose partner is
		// also weak gives 800+100+100 = 1000.
		long org_damage,hosei;
		int i;
		int target_zoku;
		int target_side_zoku;
		int tmp;
		int zoku_len;
		switch(zoku){
			case 0x00:
			case 0x0004:	//無属性はここで抜ける。
				return damage;
			default:
				org_damage = damage;
				zoku_len = zoku_pw_chk.Length;
				for(i = 0;i < zoku_len;i++){
					if(zoku == zoku_pw_chk[i][0]){
						target_zoku = target_zoku_get(app,target_idx);
						//相性補正をかける
						if(target_zoku == zoku_pw_chk[i][1]){
							if(target_idx < app.btl_ply_max){
								damage += org_damage / 8;//　弱点補正
								// btl_area_chr_get returns -1 when no partner occupies the slot
								// three above the target's area.
								tmp = btl_area_chr_get(app,app.btl_chr_area[target_idx]+3);	//補正をとりあえず、
								if(tmp != -1){//かばう相手がいる場合は補正を確保しておく
									target_side_zoku = target_zoku_get(app,tmp);
									if(target_side_zoku == zoku_pw_chk[i][1]){	//かばうヒトはこの攻撃に弱い
										damage += org_damage / 8;
									}else if(target_side_zoku == zoku_pw_chk[i][0]){		//かばうヒトはこの攻撃に強い
										damage -= org_damage / 8;
									}
								}
							}else{
								damage += org_damage / 4;//　弱点補正
							}
						}else if(target_zoku == zoku_pw_chk[i][0]){
							if(target_idx < app.btl_ply_max){
								damage -= org_damage / 8;//　耐性補正
								tmp = btl_area_chr_get(app,app.btl_chr_area[target_idx]+3);	//補正をとりあえず、
								if(tmp != -1){//かばう相手がいる場合は補正を確保しておく
									target_side_zoku = target_zoku_get(app,tmp);
									if(target_side_zoku == zoku_pw_chk[i][1]){	//かばうヒトはこの攻撃に弱い
										damage += org_damage / 8;
									}else if(target_side_zoku == zoku_pw_chk[i][0]){		//かばうヒトはこの攻撃に強い
										damage -= org_damage / 8;
									}
								}
							}else{
								damage -= org_damage / 4;//　耐性補正
							}
						}
					}
				}
				break;
		}
		return damage;
	}

	//連携発動処理(モード１は無駄計算)
	private int renkei_set(gameSystem.GameLib app,int act_idx,int tag,int mode,int atk_chr_idx){
		// Scans every party member, or only act_idx, for a follow-up attack on tag. Each joiner
		// gets a hit roll via atk_hit_chk mode 2, which never calls back here, and its hit,
		// critical and target are stored per member. Mode nonzero skips every eligibility test and
		// the 50% roll. Returns the number of joiners.
		int i;
		int renkei_num = 0;
		int renkei_rnd = 1;
		int start = 0;
		int end = app.btl_ply_max;
		int eff_idx = 6;
		// other_flg and atk_btl_wait are saved here and restored after the loop, because each
		// joiner's hit roll overwrites them.
		short other_flg = app.other_flg;
		sbyte wt = app.atk_btl_wait;
		UnityEngine.Vector3 ve;
		long v_hp;
		int tmp;
		long hit_dam;
		//act_idxが-1以外なら、act_idxのみ調査。
		if(act_idx != -1){
			start = act_idx;
			end = start + 1;
		}
		for(i = start;i < end;i++){
			if(mode != 0 ||
					(act_chr_chk(app,i) == 0 && btl_chr_hp_get(app,i) > 0
						&& btl_stat_chk(app,i,0x2400) == 0
						&& soubi_kouka_chk(app,i,0x4f) != 0
						&& btl_flg_chk(app,i,0x42000000,2) == 0
						&& (app.btl_chr_flg2[i] & 0x80000) == 0 && tag != i
						&& btl_vector_flg_chk(app,i) == 0
						&& (app.btl_chr_flg[i] & 0x010A0004) == 0)){
				if(mode != 0 || (srnd(app) % 100) < 50
					|| soubi_kouka_chk(app,i,0x6c) != 0){		//定倍A
					app.btl_chr_flg2[i] |= 0x80000;		//連携発生フラグ(周回の場合は、カウントした分だけ発生させる)
					// -257 is ~0x100, which clears the critical bit before this joiner's roll.
					app.other_flg &= -257;
					atk_hit_chk(app,i,tag,2);
					app.renkei_atk_hit_flg[i] = app.attack_hit_flg;
					app.renkei_atk_clr_flg[i] = false;
					if((app.other_flg & 0x100) != 0){	//連携３以上クリ
						app.renkei_atk_clr_flg[i] = true;
					}
					app.renkei_atk_chr_idx[i] = (sbyte)tag;
					// Ids below 5 play an effect in slot eff_idx, which steps by 12 per joiner (6,
					// 18, 30...). Other ids get three move requests: 0.4 left, 0.4 right, then
					// back to the start.
					if(app.scr_hensu[1211 + app.btl_chr_area[i]] < 5){
						app.battle_efe_idx = 
										(short)btl_nor_atk_efe_set(app,i,tag+1,eff_idx,UnityEngine.Vector3.zero);
						btl_animation_req2(app,
							app.scr_hensu[1211 + app.btl_chr_area[i]],5,0.0f,0,eff_idx);
					}else{
						ve = GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[i]]].transform.position;
						Vector3 buff1,buff2;
						buff1 = buff2 = ve;
						buff1.x = buff1.x + 0.4f;
						buff2.x = buff2.x - 0.4f;
						btl_chr_trans_req_set(app,i,buff2,10,9,0);
						btl_chr_trans_req_set(app,i,buff1,10,4,9);
						btl_chr_trans_req_set(app,i,ve,10,8,10);
						btl_animation_req(app.scr_hensu[1211 + app.btl_chr_area[i]],5,0.0f,0);
					}
					renkei_num++;
					eff_idx += 12;
				}
			}
		}
		// Because other_flg is restored here, the 0x100 test below reads the original attacker's
		// critical roll, not a joiner's.
		app.other_flg = other_flg;
		app.attack_hit_flg = true;
		if(renkei_num != 0){
			// -3 clears bit 0x2; the attacker is also marked with the follow-up bit.
			app.btl_chr_flg[atk_chr_idx] &= -3;	//カバー解消
			app.btl_chr_flg2[atk_chr_idx] |= 0x80000;
			app.renkei_atk_clr_flg[atk_chr_idx] = false;
			if((app.other_flg & 0x100) != 0){	//連携３以上クリ
				app.renkei_atk_clr_flg[atk_chr_idx] = true;
			}
			if(mode == 0){
				app.battle_efe_idx = 
					(short)btl_nor_atk_efe_set(app,atk_chr_idx,tag+1,0,UnityEngine.Vector3.zero);
			}
			app.other_flg &= -257;
		}
		app.atk_btl_wait = wt;
		return renkei_num;
	}
	
	//スキル特化クリティカル判定
	private void skl_critical_chk(gameSystem.GameLib app,int idx,int tag){
		// Rolls a skill critical, only against monster targets. The base is 3%, plus weapon
		// parameter 13, plus 15 under the command-order condition, plus effect 256's column 12
		// against flagged or negative-defense targets; e.g. 3+5+15 gives 23%. Success sets
		// atk_critical_flg and starts a vibration of 6.
		int rnd = 3;
		int tmp,i;
		app.atk_critical_flg = false;
		if(tag >= app.btl_ply_max){
			if(idx < app.btl_ply_max && app.scr_hensu[1211 + app.btl_chr_area[idx]] < 5){
				tmp = get_wep_param_chk(app,app.scr_hensu[1855 + app.scr_hensu[1211 + app.btl_chr_area[idx]]],13);
				if(tmp != -1){
					rnd += tmp;
				}
				if(app.btl_chr_area[idx] < 3){
					if((app.skillIdxSta < 120 
								|| app.skillIdxSta >= 120 )){
						if(app.main_koudou_data[1,1] == 3 && 
							   skill_data_tbl[(int)app.main_koudou_data[1,3]][3] != 11
							&& skill_data_tbl[(int)app.main_koudou_data[1,3]][3] != 10){
								rnd += 15;		//命令入力順）
						}
					}
				}
			}
			//Smabonの一撃倍増
			if((app.btl_chr_flg2[tag] & 0x8000000) != 0 || app.btl_chr_def[tag] <= -1){		
				if(skill_data_tbl[app.skillIdxSta][9] == 256){
					rnd += skill_data_tbl[app.skillIdxSta][12];
				}
			}
			if((srnd(app) % 100) < rnd){
				app.atk_critical_flg = true;
				vib_time_set(app,6);
			}
		}
	}
	
	//攻撃ヒット判定(モードは１なら、通常攻撃２重ｶｳﾝﾄ)
	private void atk_hit_chk(gameSystem.GameLib app,int idx, int target, int mode){
		// rnd is the critical chance and atk the miss chance, both percentages. Flag 0x20000000
		// sets critical to 100 rather than adding to it.
		int rnd = 3 + app.cr_rnd_ofs;
		int atk = 2;
		if((app.btl_chr_flg2[idx] & 0x20000000) != 0){		//攻魔２倍
			rnd = 100;
		}
		if(idx < app.btl_ply_max && app.scr_hensu[1211 + app.btl_chr_area[idx]] < 5){
			int tmp = get_wep_param_chk(app,app.scr_hensu[1855 + app.scr_hensu[1211 + app.btl_chr_area[idx]]],13);
			if(tmp != -1){
				rnd += tmp;
			}
		}
		if(target >= app.btl_ply_max){
			if((app.btl_chr_flg2[target] & 0x8000000) != 0 || app.btl_chr_def[target] == -1){		//悪魔ざらし
				rnd += soubi_kouka_chk(app,idx,86);		//ヒット+めがさめた！
			}
			if(app.btl_mst_zoku[target - app.btl_ply_max] == 2){		//死かいなら
				rnd += soubi_kouka_chk(app,idx,230);		//死かい特攻
			}
		}
		if((app.btl_chr_flg3[target] & 0x10000000) != 0){		//攻撃回避不可
			// A target that cannot dodge raises the miss chance to 100; equipment effect 67 resets
			// it to 0, and the target's effect 0x90 is still added afterwards.
			atk = 100;
		}
		if(soubi_kouka_chk(app,idx,67) != 0){		//装備防力∞
			atk = 0;
		}
		atk +=soubi_kouka_chk_sub(app,target,0x90,1);

		app.other_flg &= -257;
		app.nor_atk_hit_flg[target] = false;
		app.nor_atk_cri_flg[target] = false;
		app.attack_hit_flg = true;
		// In tutorial battles the attack always hits and no critical is rolled.
		if(app.btl_tut_flg != 0){
			return;
		}
		// Critical is rolled with a separate draw, and only when the attack hit.
		if((srnd(app) % 100) < atk){		 //落ちる
			app.attack_hit_flg = false;
		}else if((srnd(app) % 100) < rnd){		 //クリティカル
			app.other_flg |= 0x100;
		}
		// かばう状態なので、外れない
		if(btl_stat_chk(app,target,0x2500) != 0){
			app.attack_hit_flg = true;
		}
		//通常攻撃の際のみ行う
		if(idx < app.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 
			&& app.attack_hit_flg && target >= app.btl_ply_max){//連携時３以上クリ。通常攻撃連携
			if(renkei_set(app,-1,target,0,app.btl_act_que_tbl[0]) != 0){//act_idx == -1　でサブルーチンの判定を見る
			}
		}
	}
	
	//攻撃ターゲット再設定
	private short target_reset(gameSystem.GameLib app,int idx,int mode){
		int i;
		int start = 0;
		int max = 0;
		int sec;
		int eff_idx = 6;
		int eff_end_idx = eff_idx + 9;
		int cnt;
		// idx is returned unchanged while that character is alive and lacks flag 0x01000000.
		// Otherwise a replacement is chosen from the same side.
		if(app.btl_chr_hp[idx] <= 0
				|| (app.btl_chr_flg[idx] & 0x01000000) != 0){	//ターゲットの反省・お猿状態
			start = app.btl_ply_max;
			max = app.btl_chr_max;
			if(idx < app.btl_ply_max){
				start = 0;
				max = app.btl_ply_max;
			}
			sec = start;
			if(mode == 3){
				//裏の列を先に選択する。
				for(;start < max;start++){
					if(app.btl_chr_hp[start] > 0 && 
						(app.btl_chr_flg[start] & 0x01000000) == 0
						&& app.btl_chr_pos[start] != 2
						&& app.btl_chr_pos[start] != 1){
							break;
					}
				}
				if(start != max){
					return (short)start;
				}else{
					start = sec;	//敵両方が後衛で、通常しかない状態
				}
			}
			if(mode == 0){
				// idx starts at 0 and is returned as 0 when nothing qualifies. On the monster
				// side, the area values 6 to 14 are searched in order and the first usable monster
				// found is taken; the party side takes the first usable slot.
				for(idx = 0;start < max;start++){
					int area_idx = start;
					if(sec == app.btl_ply_max){	//対象が左詰め？
						while(true){
							area_idx = sec;
							for(;area_idx < max;area_idx++){
								if(eff_idx == app.btl_chr_area[area_idx] && app.btl_chr_hp[area_idx] > 0 && 
								(app.btl_chr_flg[area_idx] & 0x01000000) == 0){
									break;
								}
							}
							if(area_idx != max){
								break;
							}else{
								eff_idx++;
								if(eff_idx >= eff_end_idx){
									eff_idx = (sec == app.btl_ply_max) ? 6 : 0;
									area_idx = sec;
									break;
								}else{
									continue;
								}
							}
						}
					}
					if(app.btl_chr_hp[area_idx] > 0 && 
						(app.btl_chr_flg[area_idx] & 0x01000000) == 0){
						idx = area_idx;
						break;
					}
				}
			}else{	//ランダム
				// Each pass takes each usable candidate with 50% chance and repeats until one is
				// picked. When none is usable, the first slot of the range is returned.
				while(true){
					idx = -1;
					start = sec;
					cnt = 0;
					for(;start < max;start++){
						if(app.btl_chr_hp[start] > 0 && 
							(app.btl_chr_flg[start] & 0x01000000) == 0){
							cnt++;
							if((srnd(app) % 100) < 50){
								idx = start;
								break;
							}
						}
					}
					if(idx != -1){
						break;
					}else if(cnt == 0){		//スライム倒した後の表示では、全滅もありえる。
						idx = sec;
						break;
					}
				}
			}
		}
		return (short)idx;


	}

	//キャラクータイムテーブル作成
	//mode == 1 のときは、左を高速化
	//mode == 2 のちゅきは、右を高速化
	//mode == 0では、左も右もいっしょ
	//mode == 3は、前回のラウンドが全滅していたら、新たにキューをつくらない。
	//			pose_time以外の時間を整えることで通常攻撃を無視して壊れるのを防いでいる
	//			カバーの時も用いる。
	private void btl_que_tbl_set(gameSystem.GameLib app,int mode){
		// Fills btl_act_que_tbl with character indices. Mode 1 puts the party first, then
		// monsters, and flips monsters (except enemy number 15) to face the other way unless
		// scr_hensu[478] is 169 or 171. Mode 2 puts monsters first and mirrors party front/back
		// positions, partners included. Any other mode sorts everyone together. Each group is
		// sorted by agility.
		int ta,ta2;
		int sec = 0;
		app.moji_time = 12;
		if(mode == 1){	//左を強化
			app.btl_moji_flg |= 0x4;
			// que_tbl_fset starts at its second entry, so the first entry of each group must be
			// seeded with its lowest index beforehand.
			app.btl_act_que_tbl[0] = 0;
			que_tbl_fset(app,0,0,app.btl_ply_max);	//味方ボーナス
			app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
			que_tbl_fset(app,app.btl_ply_max,app.btl_ply_max,app.btl_emy_max);
			act_time_ini(app,2);
			if(app.scr_hensu[478] != 169 && app.scr_hensu[478] != 171){		//行動５１
				for(ta = app.btl_ply_max;ta < app.btl_chr_max;ta++){
					//牛かめは除外
					if(app.btl_emy_no[ta - app.btl_ply_max] != 15){
						app.btl_chr_vector[ta] = 1;
						M_postScale(8 + (ta - app.btl_ply_max),
							app.btl_chr_scale[ta,0] * -1.0f,
							app.btl_chr_scale[ta,1],
							app.btl_chr_scale[ta,2]);
					}
				}
			}
		}else if(mode == 2){	//右を強化
			app.btl_moji_flg |= 0x8;
			app.btl_act_que_tbl[0] = app.btl_ply_max;
			que_tbl_fset(app,0,app.btl_ply_max,app.btl_emy_max);
			app.btl_act_que_tbl[app.btl_emy_max] = 0;
			que_tbl_fset(app,app.btl_emy_max,0,app.btl_ply_max);
			//配置替え
			for(ta = 0;ta < app.btl_ply_max;ta++){
				if(app.btl_chr_area[ta] < 3){
					app.btl_chr_vector[ta] = 1;
					// Position 0 becomes 1 and any other value becomes 0.
					if(app.btl_chr_pos[ta] == 0){
						app.btl_chr_pos[ta] = 1;
					}else{
						app.btl_chr_pos[ta] = 0;
					}
					btl_chr_pos_reset(app,ta,0,app.btl_chr_pos[ta] * -0.6f,-1.2f,1.2f,1.0f);
					M_postScale(app.scr_hensu[1211 + app.btl_chr_area[ta]],
						app.btl_chr_scale[ta,0] * -1.0f,
						app.btl_chr_scale[ta,1],
						app.btl_chr_scale[ta,2]);
					//レオ系
					if(app.btl_chr_area[ta] < 3 && 
						(app.scr_hensu[1211 + app.btl_chr_area[ta] + 3] != -1)){
							ta2 = btl_area_chr_get(app,app.btl_chr_area[ta] + 3);
							// The partner three areas above copies the new position so the pair
							// stays together.
							app.btl_chr_pos[ta2] = app.btl_chr_pos[ta];
							btl_chr_pos_reset(app,ta2,0,app.btl_chr_pos[ta2] * -0.6f,-1.2f,1.2f,1.0f);
							M_postScale(app.scr_hensu[1211 + app.btl_chr_area[ta2]],
								app.btl_chr_scale[ta2,0] * -1.0f,
								app.btl_chr_scale[ta2,1],
								app.btl_chr_scale[ta2,2]);
						}
				}
			}

                if (app.scr_flg[140] >= 3) {
                    act_time_ini(app, 3);
                } else {
                    act_time_ini(app, 0);
                    act_time_ini(app, 1);
                }
		}else{
			app.btlaniTime = 0;
			app.moji_time = 0;
			app.btl_act_que_tbl[0] = 0;
			que_tbl_fset(app,0,0,app.btl_chr_max);
			act_time_ini(app,0);
			act_time_ini(app,1);
		}
	}
	private void que_tbl_fset(gameSystem.GameLib app, int str_idx, int min_idx, int max){
        // Insertion sort by descending agility; ties keep the lower index first because the scan
        // stops on equal values. The left-hand index reduces to j+1+str_idx. For example,
        // agilities 5, 9, 7 for indices 0, 1, 2 yield [1, 2, 0].
        int j;
		for(int i = 1;i < max;i++){
			j = i - 1;
			for(;j >= 0;j--){
				int left = app.btl_chr_agl[app.btl_act_que_tbl[j + str_idx]];
				int right = app.btl_chr_agl[i + min_idx];
				if(left < right){
					app.btl_act_que_tbl[i - (i - (j + 1)) + str_idx] 
					= app.btl_act_que_tbl[j + str_idx];
				}else{
					break;
				}
			}
			app.btl_act_que_tbl[j + 1 + str_idx] = (short)(i + min_idx);
		}
	}
}
