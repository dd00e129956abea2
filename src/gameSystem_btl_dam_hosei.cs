/*************************/
/*   gameSystem.cs       */
/*************************/
using UnityEngine;

public partial class gameSystem{


	
	//威力補正
	private long add_para_hosei_dam_get(GameLib app,int use_idx,int target_idx,long dam,int mode){
		// atkid and defid are reused: atkid later holds an agility total for the warp step and
		// then a clamped combo count, so do not assume it still holds a character id further down.
		int defid,atkid;
		int loop,loop_end;
		int use_idx_cp = use_idx;
		long dmg_work,dmg_cp,dmg_add;

		// dmg_work is the running value that every step below changes in place, so the order of
		// steps matters: percentages compound rather than add. For example, 200 raised 20% gives
		// 240, and cutting that by 25% gives 180, not 190. Every division truncates toward zero.
		dmg_work = dmg_cp = dam;
		dmg_add = dam;

		loop_end = 1;
		// loop_end is fixed at 1, so the body runs exactly once.
		for(loop = 0; loop < loop_end; loop++){

			// mode 0 runs the strength and defense steps, and mode 1 runs the mind and
			// magic-defense steps. Any other mode skips both blocks and goes straight to the
			// shared steps after them.
			if(mode == 0){
				atkid = btl_main_chr_get(app,use_idx);
				// Both buff arrays are summed to pick the branch. A positive total counts the
				// first array twice: str 10 and str2 5 on 200 give 200 + 200*25/100 = 250. A
				// negative total is applied as is: -10 and 0 give 180.
				if(app.btl_chr_add_str[atkid] + app.btl_chr_add_str2[atkid] != 0){
					if(app.btl_chr_add_str[atkid] + app.btl_chr_add_str2[atkid] > 0)
						dmg_work += (dmg_work * ((app.btl_chr_add_str[atkid] << 1) + app.btl_chr_add_str2[atkid])) / 100;
					else
						dmg_work += dmg_work * (app.btl_chr_add_str[atkid] + app.btl_chr_add_str2[atkid]) / 100;
				}

				// The defender's buffs come from the id that btl_main_chr_get returns for the
				// target, just as the attacker's do.
				defid = btl_main_chr_get(app,target_idx);
				// When skill column 9 is 174, a positive defense total is ignored, but a negative
				// one still raises damage. A defense total of 20 on 200 leaves 160, and -20 gives
				// 240.
				if(skill_data_tbl[app.skillIdxSta][9] != 174 || app.btl_chr_add_def[defid] + app.btl_chr_add_def2[defid] < 0){
					if(app.btl_chr_add_def[defid] + app.btl_chr_add_def2[defid] != 0){
						dmg_work -= dmg_work * (app.btl_chr_add_def[defid] + app.btl_chr_add_def2[defid]) / 100;
					}
				}
				
				//ボニックバウンダリ
				if(app.btl_com_dat == 9 && use_idx < app.btl_ply_max){
					// The first bonus applies only when both entries of main_koudou_data have
					// column 1 equal to 3 and both of their skills (column 3) map to command 9.
					dmg_add = soubi_kouka_chk_sub(app,use_idx,165,1);
					if(dmg_add != 0){
						if(app.main_koudou_data[0,1] == 3 && app.main_koudou_data[1,1] == 3
						 && (btl_com_dat_get(app,app.main_koudou_data[0,3]) == 9) 
						 && (btl_com_dat_get(app,app.main_koudou_data[1,3]) == 9)){
							dmg_work += dmg_work * dmg_add / 100;
						}
					}
					// The bonus needs HP at or below one fifth of max, for example 200 or less of
					// 1000. Any nonzero effect 173 doubles the value, whatever its size.
					if(btl_chr_hp_get(app,use_idx) <= btl_chr_hpmax_get(app,use_idx) / 5){
						dmg_add = soubi_kouka_chk(app,use_idx,173);
						if(dmg_add != 0)
							dmg_work += dmg_work;
					}
					// Skill column 4 equal to 13, or column 3 equal to 1 or 2, selects effect 206.
					// Every other skill uses 207.
					if(skill_data_tbl[app.skillIdxSta][4] == 13 || skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][3] == 1){
						dmg_add = soubi_kouka_chk(app,use_idx,206);
						if(dmg_add != 0)
							dmg_work += dmg_work * dmg_add / 100;
					}
					else{
						dmg_add = soubi_kouka_chk(app,use_idx,207);
						if(dmg_add != 0)
							dmg_work += dmg_work * dmg_add / 100;
					}
				}

				//プレイヤー、モンスター攻撃パラメータ補正（砂漠ステージ砂嵐）
				if(app.leader_kouka == 0 && use_idx >= app.btl_ply_max){
					dmg_work += dmg_work / 4;
				}
				else if(app.leader_kouka == 1 && target_idx >= app.btl_ply_max){
					dmg_work -= dmg_work / 4;
				}
				
				//誘導装備チェック
				dmg_add = soubi_kouka_chk(app, use_idx, 75);
				if(dmg_add != 0)
					dmg_work -= dmg_work * dmg_add / 100;
				dmg_add = soubi_kouka_chk_sub(app, target_idx, 75, 1);
				if(dmg_add != 0)
					dmg_work -= dmg_work * dmg_add / 100;
				//クリティカルガード装備
				dmg_add = soubi_kouka_chk_sub(app, target_idx, 113, 1);
				if(dmg_add != 0)
					dmg_work -= dmg_work * dmg_add / 100;
				//クリティカル装備
				dmg_add = soubi_kouka_chk(app, use_idx, 66);
				if(dmg_add != 0)
					dmg_work += dmg_work * dmg_add / 100;
				if(soubi_kouka_chk(app, use_idx, 129) != 0){
					// Effect 129 on the attacker only gates this step. The percentage itself is
					// read with index -1 rather than use_idx.
					dmg_add = soubi_kouka_chk(app, -1, 129);
					dmg_work += dmg_work * dmg_add / 100;
				}			

				//ウィークポイント（ダメージ1/3）
				if((app.btl_chr_flg3[target_idx] & USER_KEY_BUTTON_MAX) != 0){
					dmg_work /= 3;
				}

				//物防UP装備
				dmg_add = soubi_kouka_chk_sub(app,target_idx,146,1);
				if(dmg_add != 0){
					dmg_work -= dmg_work * dmg_add / 100;
				}

				// Support skill results 13 and 25 boost player attacks. Result 34 halves damage
				// that players take.
				if(use_idx < app.btl_ply_max){
					if(btl_support_skl_chk(app) == 13){
						dmg_work += dmg_work * 15 / 100;
					}
					else if(btl_support_skl_chk(app) == 25){
						dmg_work += dmg_work * 20 / 100;
					}
				}
				if(target_idx < app.btl_ply_max){
					if(btl_support_skl_chk(app) == 34){
						dmg_work /= 2;
					}
				}
			}
			else if(mode == 1){
				atkid = btl_main_chr_get(app,use_idx);
				// These are the mind buffs, treated like strength in mode 0: a positive total
				// counts the first array twice.
				if(app.btl_chr_add_mnd[atkid] + app.btl_chr_add_mnd2[atkid] != 0){
					if(app.btl_chr_add_mnd[atkid] + app.btl_chr_add_mnd2[atkid] > 0)
						dmg_work += (dmg_work * ((app.btl_chr_add_mnd[atkid] << 1) + app.btl_chr_add_mnd2[atkid])) / 100;
					else
						dmg_work += dmg_work * (app.btl_chr_add_mnd[atkid] + app.btl_chr_add_mnd2[atkid]) / 100;
				}

				defid = btl_main_chr_get(app,target_idx);
				if(app.btl_chr_add_mdef[defid] + app.btl_chr_add_mdef2[defid] != 0){
					// Here the doubling is reversed. A negative magic-defense total counts the
					// first array twice, so -10 and 0 on 200 give 200 + 40 = 240. A positive total
					// is applied plainly. Skill column 9 equal to 220 skips only the positive
					// case.
					if(skill_data_tbl[app.skillIdxSta][9] != 220 || app.btl_chr_add_mdef[defid] + app.btl_chr_add_mdef2[defid] < 0){
						if(app.btl_chr_add_mdef[defid] + app.btl_chr_add_mdef2[defid] < 0)
							dmg_work -= dmg_work * ((app.btl_chr_add_mdef[defid] << 1) + app.btl_chr_add_mdef2[defid]) / 100;
						else
							dmg_work -= dmg_work * (app.btl_chr_add_mdef[defid] + app.btl_chr_add_mdef2[defid]) / 100;
					}
				}

				//ボスのダメージアップ
				if(app.btl_com_dat != 3){
					if(app.btl_com_dat == 2){
						if(skill_data_tbl[app.skillIdxSta][2] == 1){
							dmg_add = soubi_kouka_chk(app,use_idx,152);
							if(dmg_add != 0)
								dmg_work += dmg_work * dmg_add / 100;
						}
						else if(skill_data_tbl[app.skillIdxSta][2] == 2){
							dmg_add = soubi_kouka_chk(app,use_idx,153);
							if(dmg_add != 0)
								dmg_work += dmg_work * dmg_add / 100;
						}
						else if(skill_data_tbl[app.skillIdxSta][2] == 4){
							dmg_add = soubi_kouka_chk(app,use_idx,205);
							if(dmg_add != 0)
								dmg_work += dmg_work * dmg_add / 100;
						}
						// Skill indices 48 through 71 add effect 160 without a zero check. A value
						// of 0 adds nothing anyway.
						if(app.skillIdxSta >= 48 && app.skillIdxSta < 72){
							dmg_add = soubi_kouka_chk_sub(app, use_idx, 160, 1);
							dmg_work += dmg_work * dmg_add / 100;
						}
						else{
							dmg_add = soubi_kouka_chk_sub(app, use_idx, 164, 1);
							// The pair bonus needs both action entries to have column 1 equal to 3
							// and both chosen skills (column 3) to share column 2.
							if(dmg_add != 0 && app.main_koudou_data[0,1] == 3 && app.main_koudou_data[1,1] == 3
							 && skill_data_tbl[app.main_koudou_data[0,3]][2] == skill_data_tbl[app.main_koudou_data[1,3]][2]){
								dmg_work += dmg_work * dmg_add / 100;
							}
						}
					}
					if(skill_data_tbl[app.skillIdxSta][2] == 1){
						dmg_add = soubi_kouka_chk(app,use_idx,117);
						// Support skill 37 adds 100 points to this percentage, so it doubles
						// damage even when effect 117 is 0.
						if(btl_support_skl_chk(app) == 37)
							dmg_add += 100;
						if(dmg_add != 0)
							dmg_work += dmg_work * dmg_add / 100;
					
						dmg_add = soubi_kouka_chk(app,target_idx,121);
						if(dmg_add != 0)
							dmg_work -= dmg_work * dmg_add / 100;
					}
					else if(skill_data_tbl[app.skillIdxSta][2] == 2){
						dmg_add = soubi_kouka_chk(app,use_idx,118);
						if(dmg_add != 0)
							dmg_work += dmg_work * dmg_add / 100;
					}
					else if(skill_data_tbl[app.skillIdxSta][2] == 4){
						dmg_add = soubi_kouka_chk(app,use_idx,119);
						if(dmg_add != 0)
							dmg_work += dmg_work * dmg_add / 100;
					}
					dmg_add = soubi_kouka_chk(app,use_idx,23);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;
					// Any bit of 0x1e00 in the attacker's status, or either of the two flags,
					// enables effect 229.
					if(btl_stat_chk(app,use_idx,0x1e00) != 0 || btl_flg_chk(app,use_idx,0x4000000,1) != 0 || btl_flg_chk(app,use_idx,0x2000000,2) != 0){
						dmg_add = soubi_kouka_chk(app,use_idx,229);
						if(dmg_add != 0)
							dmg_work += dmg_work * dmg_add / 100;
					}
				}

				//プレイヤー、モンスター攻撃パラメータ補正（氷原ホワイトアウト）
				if(app.leader_kouka == 2 && use_idx >= app.btl_ply_max){
					dmg_work += dmg_work / 4;
				}
				else if(app.leader_kouka == 3 && target_idx >= app.btl_ply_max){
					dmg_work -= dmg_work / 4;
				}
				
				//魔除け装備
				dmg_add = soubi_kouka_chk(app,use_idx,145);
				if(dmg_add != 0)
					dmg_work -= dmg_work * dmg_add / 100;
				//魔防UP装備
				dmg_add = soubi_kouka_chk_sub(app,target_idx,145,1);
				if(dmg_add != 0)
					dmg_work -= dmg_work * dmg_add / 100;
				//精神防御装備
				dmg_add = soubi_kouka_chk_sub(app,target_idx,192,1);
				if(dmg_add != 0)
					dmg_work -= dmg_work * dmg_add / 100;

				//モンスター属性によるダメージ補正
				if(use_idx >= app.btl_ply_max){
					//属性別魔防強化値
					if(app.btl_mst_zoku[use_idx - app.btl_ply_max] == 1){
						dmg_add = soubi_kouka_chk_sub(app,target_idx,190,1);
						if(dmg_add != 0)
							dmg_work -= dmg_work * dmg_add / 100;
					}
					else if(app.btl_mst_zoku[use_idx - app.btl_ply_max] == 2){
						dmg_add = soubi_kouka_chk_sub(app,target_idx,191,1);
						if(dmg_add != 0)
							dmg_work -= dmg_work * dmg_add / 100;
					}
				}
				else{
					// A player attacker gets 15% for support skill 10 or 20% for support skill 22.
					// The value is reset first so that no earlier effect value leaks in.
					dmg_add = 0;
					if(btl_support_skl_chk(app) == 10)
						dmg_add = 15;
					else if(btl_support_skl_chk(app) == 22)
						dmg_add = 20;
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;
				}

				// Player targets lose 15% for support skill 8 or 20% for support skill 20. This
				// happens after the attacker-side steps above.
				if(target_idx < app.btl_ply_max){
					dmg_add = 0;
					if(btl_support_skl_chk(app) == 8)
						dmg_add = 15;
					else if(btl_support_skl_chk(app) == 20)
						dmg_add = 20;
					if(dmg_add != 0)
						dmg_work -= dmg_work * dmg_add / 100;
				}
			}
			
			// Indices at or above btl_ply_max are monsters. This branch holds the attacker's
			// bonuses against the monster's attribute and flags, and the else branch holds a
			// player target's defenses.
			if(target_idx >= app.btl_ply_max){

				//対象属性社長装備
				dmg_add = soubi_kouka_chk(app,use_idx,16);
				if(dmg_add != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
					dmg_work += dmg_work * dmg_add / 100;

				dmg_add = soubi_kouka_chk(app,use_idx,17);
				if(dmg_add != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
					dmg_work += dmg_work * dmg_add / 100;
				dmg_add = soubi_kouka_chk(app,use_idx,172);
				if(dmg_add != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
					dmg_work += dmg_work * dmg_add / 100;
				dmg_add = soubi_kouka_chk(app,use_idx,173);
				// Effect 173 applies against any nonzero attribute, so it stacks with the bonus
				// for attribute 1, 2 or 3 above.
				if(dmg_add != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0)
					dmg_work += dmg_work * dmg_add / 100;

				//対象属性ヒューマン装備
				if(app.btl_mst_zoku[target_idx - app.btl_ply_max] == 0){

					//対象属性ヒューマン装備
					dmg_add = soubi_kouka_chk(app,use_idx,15);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;

					//ブシ武器エフェクト
					if(skill_data_tbl[app.skillIdxSta][10] == 270){
						dmg_work += dmg_work / 4;
					}
				}

				//対象、がいこつ装備
				if((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & 0x400) != 0){
					dmg_add = soubi_kouka_chk(app,use_idx,136);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;
				}

				//対象、スライム装備
				if((app.btl_chr_flg2[target_idx] & 0x80000000) != 0){
					dmg_add = soubi_kouka_chk(app,use_idx,184);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;
				}
				
			}
			else{

				//敵の属性攻撃に対する武器の防御補正
				if(app.btl_com_dat == 9 || app.btl_com_dat == 2){
					int def_rate,def_rate2;
					// wep_slot is 1211 plus the target's area. The paired slot is 3 further on.
					// Only slot values below 5 are read through scr_hensu[1855 + value], and -1 in
					// the paired slot means it is empty.
					int skl_zoku = btl_emy_skill_zoku_get(app,use_idx,app.skillIdxSta);
					int wep_slot = 1211 + app.btl_chr_area[target_idx];
					if(app.scr_hensu[wep_slot] < 5 && (skl_zoku == 1 || skl_zoku == 2)){
						int param_no = (skl_zoku == 1) ? 17 : 18;
						def_rate = get_wep_param_chk(app,app.scr_hensu[1855 + app.scr_hensu[wep_slot]],param_no);
						if(app.scr_hensu[wep_slot + 3] != -1 && app.scr_hensu[wep_slot + 3] < 5){
							def_rate2 = get_wep_param_chk(app,app.scr_hensu[1855 + app.scr_hensu[wep_slot + 3]],param_no);
							// -1 means no value. Two real values add up, for example 30 + 50 = 80,
							// and are capped at 100. The cap is applied only when the paired slot
							// is read.
							if(def_rate2 != -1){
								if(def_rate == -1)
									def_rate = def_rate2;
								else
									def_rate += def_rate2;
							}
							if(def_rate > 100)
								def_rate = 100;
						}
						// Attribute 1 needs a positive rate. Attribute 2 takes any rate except -1,
						// so a negative rate raises damage. A rate of 80 on 200 leaves 40.
						if((skl_zoku == 1 && def_rate > 0) || (skl_zoku == 2 && def_rate != -1))
							dmg_work -= dmg_work * def_rate / 100;
					}
				}

				//サポートスキルによる被ダメージ軽減
				if(btl_support_skl_chk(app) == 3){
					dmg_work -= dmg_work / 10;
				}
				else if(btl_support_skl_chk(app) == 15){
					dmg_work -= dmg_work * 15 / 100;
				}
			}

			if(use_idx >= app.btl_ply_max){

				//残りHPに応じたダメージアップ
				if(app.btl_emy_no[use_idx - app.btl_ply_max] == 2){
					// Damage grows with the share of HP lost. With max 1000, HP 250 and 200
					// damage: 200 + 200*750/1000 = 350. Enemy type 10 adds half again: 150*3/2 =
					// 225, giving 425.
					dmg_work += dmg_work * (app.btl_chr_hp_max[use_idx] - app.btl_chr_hp[use_idx]) / app.btl_chr_hp_max[use_idx];
				}
				else if(app.btl_emy_no[use_idx - app.btl_ply_max] == 10){
					dmg_work += dmg_work * (app.btl_chr_hp_max[use_idx] - app.btl_chr_hp[use_idx]) / app.btl_chr_hp_max[use_idx] * 3 / 2;
				}

				//技の使用回数によるダメージアップ
				if(skill_data_tbl[app.skillIdxSta][10] == 297){
					// Each recorded use adds 15%, so a count of 3 adds 45%.
					dmg_work += dmg_work * (app.skl_count[use_idx] * 15) / 100;
				}
			}
			else{

				//ブシ武器エフェクト（同じ技選択用）
				if(skill_data_tbl[app.skillIdxSta][10] == 252){
					// Both entries of main_koudou_data must match in column 1 (category) and in
					// column 3 (skill index).
					if(app.main_koudou_data[0,1] == app.main_koudou_data[1,1]
					 && app.main_koudou_data[0,3] == app.main_koudou_data[1,3]){
						dmg_work += dmg_work / 4;
					}
				}
				//ブシ武器エフェクト（同じ行動分類用）
				else if(skill_data_tbl[app.skillIdxSta][10] == 215){
					if(skill_data_tbl[app.skillIdxSta][12] == app.main_koudou_data[0,1]
					 || skill_data_tbl[app.skillIdxSta][12] == app.main_koudou_data[1,1]){
						dmg_work += dmg_work / 4;
					}
				}
				//ブシ武器エフェクト（２人の間に同じ武器種使）
				else if(skill_data_tbl[app.skillIdxSta][10] == 275){
					if(app.main_koudou_data[0,1] == app.main_koudou_data[1,1]
					 && skill_data_tbl[app.main_koudou_data[0,3]][2] == skill_data_tbl[app.main_koudou_data[1,3]][2]){
						dmg_work += dmg_work / 5;
					}
				}
				//ブシ武器エフェクト（他人の技選択の武器と同じ）
				else if(skill_data_tbl[app.skillIdxSta][10] == 290){
					if(app.main_koudou_data[0,1] == app.main_koudou_data[1,1]){

						// Column 0 of an entry is the acting character. The other entry's skill
						// must have column 2 equal to this skill's column 13.
						if((app.main_koudou_data[0,0] == use_idx
						 && skill_data_tbl[app.main_koudou_data[1,3]][2] == skill_data_tbl[app.skillIdxSta][13])
						 || (app.main_koudou_data[1,0] == use_idx
						 && skill_data_tbl[app.main_koudou_data[0,3]][2] == skill_data_tbl[app.skillIdxSta][13])){
							dmg_work += dmg_work / 5;
						}
					}
				}

				//ブシ必殺扱い
				if(skill_data_tbl[app.skillIdxSta][9] == 257 && partner_zoku_get(app,use_idx) == 4){
					dmg_work += dmg_work / 4;
				}

				//どうほうUP装備
				if(app.skillIdxSta >= 104 && app.skillIdxSta < 120){
					dmg_add = soubi_kouka_chk_sub(app,use_idx,220,1);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;
				}

				//共鳴、単体攻撃技のrefパーツダメージアップ
				if(app.skillIdxSta >= 48 && app.skillIdxSta < 72
				 && app.btl_chr_area[use_idx] < 3 && app.scr_hensu[1211 + app.btl_chr_area[use_idx] + 3] != -1){
					// The paired slot (area plus 3) supplies a value that btl_tidx_get turns into
					// a battle index. That index's effect 140 stores a slot value plus one, which
					// is why dmg_add - 1 is compared.
					int ref_idx = btl_tidx_get(app, app.scr_hensu[1211 + app.btl_chr_area[use_idx] + 3]);
					dmg_add = soubi_kouka_chk(app,ref_idx,140);
					if(dmg_add != 0){
						if(app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3] == dmg_add - 1
						 || app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3 + 3] == dmg_add - 1){
							dmg_work += dmg_work / 4;
						}
					}
				}

				//パワーアップパーツ
				if(app.scr_hensu[1211 + app.btl_chr_area[use_idx]] >= 5){
					// scale_pow is in tenths: 5 adds 50%.
					dmg_work += dmg_work * app.scale_pow / 10;
				}

				//共鳴、必殺技使用時に所持しているパーツで攻撃
				if(app.skillIdxSta >= 120 && app.skillIdxSta < 120){
					
					dmg_add = soubi_kouka_chk_sub(app,use_idx,138,1);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;

					//使用キャラが持っているパーツにあわせて攻撃力強化
					dmg_add = soubi_kouka_chk_sub(app,use_idx,161,1);
					dmg_work += dmg_work * dmg_add / 100;
				}

				//ヴェアル系パーツを持っているキャラがその武器種の攻撃を使用した場合
				if(app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3] >= 5 || app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3 + 3] >= 5){
					dmg_add = soubi_kouka_chk_sub(app,use_idx,156,1);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;

					//ヴェアル武器強化パーツ
					if(app.btl_com_dat == 2){
						int item_id;
						int id1,id2;
						// The part is turned into a one-bit mask to compare with column 2. A
						// result of -1 gives mask 0, which matches no nonzero column value. Only a
						// companion's slot (5 and up) has a part: 409 - 5 + a character's number
						// would read past the companion list.
						item_id = app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3] >= 5 ? otomon_para_get(app,app.scr_hensu[409 + app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3] - 5],0,0) : -1;
						if(item_id != -1)
							id1 = 1 << item_id;
						else
							id1 = 0;

						item_id = app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3 + 3] >= 5 ? otomon_para_get(app,app.scr_hensu[409 + app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3 + 3] - 5],0,0) : -1;
						if(item_id != -1)
							id2 = 1 << item_id;
						else
							id2 = 0;

						// The one-bit masks built above are compared for exact equality with skill
						// column 2. Either slot may match, but only if that slot also holds a
						// value of 5 or more.
						if((app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3] >= 5 && id1 == skill_data_tbl[app.skillIdxSta][2])
						 || (app.scr_hensu[1211 + app.btl_chr_area[use_idx] % 3 + 3] >= 5 && id2 == skill_data_tbl[app.skillIdxSta][2])){

							dmg_add = soubi_kouka_chk_sub(app,use_idx,157,1);
							if(dmg_add != 0)
								dmg_work += dmg_work * dmg_add / 100;
						}
					}
				}

				// Areas 3 and up take effect 226 as a gain, and a column 9 value of 254 doubles
				// first. Lower areas take effect 227 as a loss.
				if(app.btl_chr_area[use_idx] >= 3){
					if(skill_data_tbl[app.skillIdxSta][9] == 254){
						dmg_work += dmg_work;
					}
					dmg_add = soubi_kouka_chk_sub(app,use_idx,226,1);
					if(dmg_add != 0)
						dmg_work += dmg_work * dmg_add / 100;
				}
				else{
					dmg_add = soubi_kouka_chk_sub(app,use_idx,227,1);
					if(dmg_add != 0)
						dmg_work -= dmg_work * dmg_add / 100;
				}

				if(btl_support_skl_chk(app) == 36){
					dmg_work += dmg_work / 2;
				}
				// When this flag is set and the attacker's slot holds 1 or 2, damage drops to a
				// tenth.
				if(btl_flg_chk(app,use_idx,0x200,3) != 0){
					if(app.scr_hensu[1211 + app.btl_chr_area[use_idx]] == 1
					 || app.scr_hensu[1211 + app.btl_chr_area[use_idx]] == 2){
						dmg_work /= 10;
					}
				}
			}
			
			//結果にかけるパラメータ
			if(skill_data_tbl[app.skillIdxSta][9] == 190){		//ワープ攻撃
				// Agility with its percentage buff, computed on use_idx directly rather than
				// through btl_main_chr_get, scales damage against a base of 200. Agility 100, agl2
				// 20 and buff 10 give 130, so 200 becomes 130.
				atkid = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] + (app.btl_chr_agl[use_idx] * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx])) / 100;
				dmg_work = dmg_work * atkid / 200;
			}
			
			if((app.btl_chr_flg2[target_idx] & 4) != 0){
				if(skill_data_tbl[app.skillIdxSta][9] == 124 || skill_data_tbl[app.skillIdxSta][10] == 124){
					dmg_work += dmg_work * 6 / 10;
				}
			}
			else{
				if(skill_data_tbl[app.skillIdxSta][10] == 179){
					// Skill column 13 is used as a plain percentage of the current value, and only
					// when target flag bit 4 is clear.
					dmg_work = dmg_work * skill_data_tbl[app.skillIdxSta][13] / 100;
				}
			}
			if((app.btl_chr_flg2[use_idx] & 0x00000800) != 0){
				dmg_work += (dmg_work * 30) / 100;
			}

			if((app.btl_chr_flg2[use_idx] & 0x00000100) != 0){
				// Adding four times the value makes five times in all. The same happens for the
				// target flag below.
				dmg_work += dmg_work * 4;
			}
			if(app.leader_kouka == 4 && use_idx >= app.btl_ply_max){
				dmg_work += dmg_work / 4;
			}
			else if(app.leader_kouka == 5 && target_idx >= app.btl_ply_max){
				dmg_work -= dmg_work / 4;
			}
			if((app.btl_chr_flg2[target_idx] & 0x100) != 0){
				dmg_work += dmg_work * 4;
			}
			if((app.btl_chr_flg2[target_idx] & 0x400000) != 0){
				dmg_add = soubi_kouka_chk(app,use_idx,37);
				if(dmg_add != 0)
					dmg_work += dmg_work * dmg_add / 100;
			}
			//かとうダメージUP装備
			dmg_add = soubi_kouka_chk(app,use_idx,210);
			if(dmg_add != 0)
				dmg_work += dmg_work * dmg_add / 100;


			//切断装備
			dmg_add = soubi_kouka_chk_sub(app,target_idx,21,1);
			if(dmg_add != 0)
				dmg_work += dmg_work * dmg_add / 100;
			//まちだい連鎖
			dmg_add = soubi_kouka_chk(app, use_idx, 233);
			if(dmg_add == 2)
				dmg_work += dmg_work / 10;
			dmg_add = soubi_kouka_chk(app,target_idx,233);
			if(dmg_add == 2)
				dmg_work -= dmg_work / 10;
			
			dmg_add = soubi_kouka_chk_sub(app,target_idx,233,4);
			if(dmg_add == 2)
				dmg_work -= dmg_work / 10;


			//まちだい活気
			dmg_add = soubi_kouka_chk(app,use_idx,216);
			if(dmg_add != 0)
				dmg_work += dmg_work * dmg_add * otachidai_cnt_get(app) / 100;
			//隊列
			if((app.btl_chr_stat[use_idx] & 0x010000) != 0){
				dmg_work += dmg_work * 30 / 100;
			}
			else if((app.btl_chr_stat[use_idx] & 0x00000100) != 0){
				// A right shift by 2 takes a quarter off.
				dmg_work -= (dmg_work) >> 2;
			}
			if((app.btl_chr_stat[target_idx] & 0x010000) != 0){
				dmg_work += dmg_work * 30 / 100;
			}
			//ペアプレイヤーとー
			if((target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max)
			 || (target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max)){
				// Only cross-side hits, player on monster or monster on player, are doubled, and
				// only when the target's btl_chr_vector is nonzero.
				if(app.btl_chr_vector[target_idx] != 0){
					dmg_work <<= 1;
				}
			}
			
			//突然、割り込んじゃいました
			if(app.nakama_kougeki_flg)
				dmg_work >>= 1;
			
			//必殺技コンボパラメータ補正
			if(app.skl_combo_num > 0){
				int combo_work = app.skl_combo_num;
				// The combo count is capped at 200, then divided by 5 and used over KEY_MANUVA. A
				// count of 123 gives 24 before the division.
				if(combo_work >= 200)
					combo_work = 200;
				dmg_work += dmg_work * (combo_work / 5) / KEY_MANUVA;
			}
			if(app.btl_com_dat == 9 || app.btl_com_dat == 2){
				if(skill_data_tbl[app.skillIdxSta][10] == 160 && !app.btl_esc_flg)
					dmg_work >>= 1;
			}

			if(skill_data_tbl[app.skillIdxSta][9] == 189 || skill_data_tbl[app.skillIdxSta][10] == 189){
				if(app.btl_chr_pos[target_idx] != 0)
					dmg_work >>= 1;
			}

			//サポートスキル「きぜつダウン時ダメージ1.5倍」
			if(skill_data_tbl[app.skillIdxSta][10] == 284){
				if(app.btl_act_que_tbl[0] < app.btl_ply_max){
					// The first queued actor must be a player. Its slot must equal skill column
					// 14, or column 14 must be 6 with a slot value of 5 or more.
					if(app.scr_hensu[1211 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] == skill_data_tbl[app.skillIdxSta][14] || (skill_data_tbl[app.skillIdxSta][14] == 6 && app.scr_hensu[1211 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] >= 5))
						dmg_work += dmg_work >> 1;
				}
			}

			//共鳴 auraダメージ2倍
			if((app.btl_chr_flg[use_idx] & 0x800000) != 0){
				dmg_work += dmg_work;
			}

			//怒り、自分の行動のダメージ半減
			if(btl_flg_chk(app,use_idx,0x2000000,2) != 0){
				// When both sides carry this flag, the two steps cancel apart from truncation: 201
				// becomes 100 and then 200.
				dmg_work /= 2;
			}

			//怒り、相手の行動のダメージ２倍
			if(btl_flg_chk(app,target_idx,0x2000000,2) != 0){
				dmg_work *= 2;
			}

			//フィーバーモード
			if(app.btl_fever_mode_flg == true){
				dmg_add = soubi_kouka_chk(app,use_idx,20);
				if(dmg_add != 0)
					dmg_work += dmg_work * dmg_add / 100;
				
				// Support skill 12 adds 25% and support skill 24 adds 30%, only during fever mode.
				if(btl_support_skl_chk(app) == 12){
					dmg_work += dmg_work / 4;
				}
				else if(btl_support_skl_chk(app) == 24){
					dmg_work += dmg_work * 3 / 10;
				}
			}

			//surgeダメージアップ
			if(app.btl_up_damage[use_idx] != 0)
				dmg_work += (dmg_work * app.btl_up_damage[use_idx]) / 100;
			
			//disastarたき
			if(soubi_kouka_chk(app, use_idx, 80) != 0){
				atkid = app.skl_combo_num;
				// The combo count is capped at 400, so this step can raise damage to at most five
				// times.
				if(atkid > 400)
					atkid = 400;
				dmg_work += dmg_work * atkid / 100;
			}

			//おおあな防御
			dmg_add = soubi_kouka_chk_sub(app, target_idx, 115, 1);
			if(dmg_add != 0)
				dmg_work -= dmg_work * dmg_add / 100;

			//都市防御装備
			dmg_add = soubi_kouka_chk_sub(app, target_idx, 162, 1);
			// Only effect values of 2 or more count, and the cut is a flat quarter whatever the
			// value.
			if(dmg_add >= 2)
				dmg_work -= dmg_work / 4;

			//憎悪ダメージアップ
			if(app.btl_com_dat == 9){
				dmg_add = soubi_kouka_chk(app, use_idx, 28);
				if(dmg_add != 0)
					dmg_work += dmg_work * dmg_add / 100;
			}

			//必殺技連携時ダメージアップ
			if(app.bcombo_ply_flg2){
				dmg_add = soubi_kouka_chk(app, use_idx, 232);
				if(dmg_add != 0)
					dmg_work += dmg_work * dmg_add / 100;
			}

			//後衛のダメージ半減
			if(use_idx < app.btl_ply_max && app.btl_chr_area[use_idx] >= 3){
				dmg_work /= 2;
			}

			//応援によるダメージアップ
			if(app.ouen_flg){
				if(app.ouen_flg2){
					// Cheering doubles, or multiplies by 1.5 without ouen_flg2. ouen_flg3 then
					// adds half again: 200 becomes 400 and then 600.
					dmg_work = dmg_work + dmg_work;
				}
				else{
					dmg_work = dmg_work + dmg_work / 2;
				}
				if(app.ouen_flg3){
					dmg_work = dmg_work + dmg_work / 2;
				}
			}
		}
		
		if(skill_data_tbl[app.skillIdxSta][9] == 187 || skill_data_tbl[app.skillIdxSta][10] == 187){
			if(skill_data_tbl[app.skillIdxSta][4] == 13 || skill_data_tbl[app.skillIdxSta][4] == 15 || 
			  skill_data_tbl[app.skillIdxSta][4] == 11 || skill_data_tbl[app.skillIdxSta][4] == 6 || 
			  skill_data_tbl[app.skillIdxSta][4] == 8 || skill_data_tbl[app.skillIdxSta][3] == 2 || 
			  skill_data_tbl[app.skillIdxSta][3] == 1){
				if(skill_data_tbl[app.skillIdxSta][10] == 226){
					// Each earlier hit counted in dam_req_num adds half: a count of 3 doubles
					// damage, and a count of 1 adds nothing.
					dmg_work += ((dmg_work >> 1) * (app.dam_req_num - 1));
				}
				else{
					// Each counted hit removes 5%, so a count of 2 cuts 10%. The counter lives on
					// app and grows here, so each later call sees a larger count.
					dmg_work -= dmg_work * (app.dam_req_num * 5) / 100;
					if(skill_data_tbl[app.skillIdxSta][10] == 197 || ((skill_data_tbl[app.skillIdxSta][3] == 2 ||
						skill_data_tbl[app.skillIdxSta][3] == 1) && skill_data_tbl[app.skillIdxSta][4] != 0))
					{
						// For these skills the count grows only when the hit lands on dam_req_idx.
						// Other qualifying skills count every hit.
						if(app.dam_req_idx == target_idx)
							app.dam_req_num++;
					}
					else{
						app.dam_req_num++;
					}
				}
			}
		}
		
		// Every modifier above is applied before this final pass with mode 0. Its result is what
		// the method returns.
		dmg_work = damage_counter_stop(app,dmg_work,0);

		dam = dmg_work;

		return dam;
	}
	
	//おちだいエフェクト個数チェック
	private int otachidai_cnt_get(GameLib app){
		int loop;
		int num = 0;
		// Counts how many of the six slots are positive at 3696 onward and hold exactly 2 at the
		// matching index from 3690. The result runs from 0 to 6.
		for(loop = 0; loop < 6; loop++){
			if(app.scr_hensu[3696 + loop] > 0){
				if(app.scr_hensu[3690 + loop] == 2)
					num++;
			}
		}

		return num;
	}
}
