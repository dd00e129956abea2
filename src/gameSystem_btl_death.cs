/*
 * Carries out a battle character's death. btl_death_set zeroes HP and removes the character from
 * the action queue, then plays the death animations. For an enemy it also adds experience, gold
 * and skill points, rolls item drops and updates quest and event counters. A mode-0 treasure-chest
 * enemy is opened instead of killed. Flags captured at the start are re-applied at the end unless
 * mode is 3. item_drop_set appends one drop to the getItem arrays at get_item_cnt. btl_que_chr_del
 * shifts both action queues over a removed entry, and btl_que_chr_pos_set uses it to move a living
 * character to a chosen queue slot.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public partial class gameSystem
{
	/// <summary>
	/// Used only in the escaped-battle drop roll, where the row is picked by app.scr_flg[140], so
	/// ranks 0 to 3 are valid. Column 0 is the percent chance that gates the column-17 drop; column
	/// 1 is the percent that picks column 18 over column 16.
	/// </summary>
	private byte[][] btl_drop_rnd_tbl = { new byte[]{ 30, 30 }, new byte[]{ 30, 30 }, new byte[]{ 40, 40 }, new byte[]{ 50, 50 } };	// 難易度ごとのドロップ率 (装備,アイテム)

	/// <summary>
	/// idx is a battle slot: below btl_ply_max it is a player, from there up an enemy whose data
	/// row is idx - btl_ply_max. Mode 3 skips the pre-death handling and the flag restore, mode 2
	/// skips the corpse effects and rewards, and only mode 0 can take the treasure-chest path.
	/// </summary>
	void btl_death_set(GameLib app, int idx, int mode)
	{
			long i, tmp, tmp2;
			int j = 0;
			int soubi_slot;
			int drop_rnd = 0;
			int drop_bonus_point = 1;
			int gold_bonus = 1;
			int soubi_get = 0;
			int plifetch_flg = 0;
			// These flags are read before btl_chr_clear and btl_que_chr_del run and are set back
			// on the slot near the end when mode is not 3.
			bool leader_bonus_flg = false;
			bool stanning_flg = false;
			bool cyouhatsu_flg = false; 
			bool fuyuu_flg = false;
			bool protect_flg = false;
		bool kishidoryu_ijou = false;
			if(mode != 3)
			{
				if((app.btl_chr_flg2[idx] & 4)!=0)
				{
					// Only enemies keep this flag through death (see the restore near the end); a
					// player gets btl_fuyuu_pos_reset instead.
					if(idx >= app.btl_ply_max)
					{
						fuyuu_flg = true;
					}
					else
					{
						
						btl_fuyuu_pos_reset(app, idx);
						
					}
				}
				if((app.btl_chr_flg2[idx] & 33554432)!=0){ kishidoryu_ijou = true; };
				// The dying character is the one at the head of the action queue, so the current
				// actor's combo bar and fever mode are ended here.
				if(idx == app.btl_act_que_tbl[0])
				{
					app.other_flg |= 16;
					
					app.bcombo_ply_flg = false;
					/* コンボバーフラグをオフにする */
					if(app.btl_fever_mode_flg)
					{
						/* 死んだらフィーバーモードは解除する */
						app.btl_fever_mode_flg = false; 
						app.scr_hensu[554] -= 33;
						Update_Counter(app, 1236, 1); /* [カウンタ]フィーバーモードアウト */
						if(app.limit_burst_efe[0] != null)
						{
							UnityEngine.Object.Destroy(app.limit_burst_efe[0]);
							app.limit_burst_efe[0] = null;
						}
						if(app.limit_burst_efe[1] != null)
						{
							UnityEngine.Object.Destroy(app.limit_burst_efe[1]);
							app.limit_burst_efe[1] = null;
						}
					}
				}

			if((app.btl_chr_flg[idx] & 33554432)!=0){ leader_bonus_flg = true; }

	 		if((app.btl_chr_flg3[idx] & 128)!=0) stanning_flg = true; /* スタン回避中フラグ */
			
			if((app.btl_chr_flg3[idx] & 16)!=0) cyouhatsu_flg = true; /* 挑発中フラグ */

			if((app.btl_chr_flg3[idx] & 4)!=0) protect_flg = true; /* 庇う/背水中フラグ */

			// A mode-0 enemy with bit 256 in data column 21 is a chest. Numbers 163 to 168 go to
			// hako_break_chk and then still die below. Any other chest that has not been opened
			// yet is opened instead of killed.
			if((mode == 0)&& idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & 256)!=0)
			{
			if(app.btl_emy_no[idx - app.btl_ply_max] >= 163 && app.btl_emy_no[idx - app.btl_ply_max] < 169)
			{
			/* 宝箱落下破壊 */
			hako_break_chk(app, idx);
			}
				else if(!app.kibako_open_chr_flg[idx - app.btl_ply_max])
				{
					get_takara_set(app, idx, 0);
					// HP goes back to 1 and the method returns early, so the chest stays alive and
					// none of the death bookkeeping below runs.
					app.btl_chr_hp[idx] = 1;
					app.kibako_open_flg = true;
					app.kibako_open_chr_flg[idx - app.btl_ply_max] = true;
					app.kibako_set_flg = false;
					app.kibako_idx = (sbyte)idx;
					app.takara_num--;
					// Drops the player's current target if it points at this chest.
					if(app.com_set_selUse == (idx - app.btl_ply_max))
					{
						app.com_set_selUse = -1;
						app.com_set_area_check = -1;
					}
					// Enemy animation objects follow the player objects from index 8, so 8 plus
					// the enemy row selects this chest's object.
					btl_obj_animation_req(8 + (idx - app.btl_ply_max), this.emy_anime_name_tbl[2], 0, 0);
					this.cobj_ani_type[8 + idx - app.btl_ply_max] = 2;
				return;
			}
			}

			if((app.btl_chr_flg2[idx] & 256)!=0 || (app.btl_chr_flg[idx] & 8388608)!=0)
			{
			if((app.btl_chr_flg2[idx] & 16777216)!=0)
			{
				btl_chr_color_req_set(app, idx, 102, 102, 255, 60, 0);
			}
			else{
	 			btl_chr_color_req_set(app, idx, 255, 255, 255, 60, 0);
			}
			}
			/* ディー・バイド＆ルール解除 */
			if((app.btl_chr_flg3[idx] & 16384)!=0)
			{
			app.btl_chr_flg3[idx] &= ~16384;
			for(j=0;j<app.btl_chr_max;j++)
			{
			if(app.madmaddo_idx[j] == idx)
			{
			app.madmaddo_idx[j] = 0;
			app.btl_chr_flg3[j] &= ~262144;
			}
			}
			}

		if(btl_vector_flg_chk(app, idx) != 0)
		{
			
			app.btl_chr_vector[idx] = 0;
			if(idx < app.btl_ply_max)
			{
				// scr_hensu[1211 + area] holds the object index of the character standing in that
				// area; the same slot plus 3 holds its back-row partner, or -1 when there is none.
				M_postScale(app.scr_hensu[1211+app.btl_chr_area[idx]],
						app.btl_chr_scale[idx, 0],
						app.btl_chr_scale[idx, 1],
						app.btl_chr_scale[idx, 2]
						);
				
				if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1211+app.btl_chr_area[idx] + 3] != -1)
				{
					M_postScale(app.scr_hensu[1211+app.btl_chr_area[idx] + 3],
						app.btl_chr_scale[idx, 0],
						app.btl_chr_scale[idx, 1],
						app.btl_chr_scale[idx, 2]
						);
				}
				
			}
	 	} 


		if(idx >= app.btl_ply_max)
		{
			
			 // Records the enemy's HP before it is zeroed below.
			 app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx]; /* リターンコードのため */
			 if(app.btl_act_que_tbl[0] < app.btl_ply_max)
			 {
			 int iii = app.btl_act_que_tbl[0];
			 if(app.btl_chr_area[app.btl_act_que_tbl[0]] >= 3)
			 {
				iii = btl_area_chr_get(app, app.btl_chr_area[app.btl_act_que_tbl[0]] - 3);
			 }
			 
			 }
		}
			}

	 	// Every mode reaches this point: HP and its displayed value are zeroed before the queue
	 	// removal.
	 	app.btl_chr_hp[idx] = 0;
	 	app.btl_chr_hp_write[idx] = 0;

	 	btl_chr_clear(app, idx);
	 	// btl_chr_death is still the pre-death count here, so btl_que_chr_del shifts over the full
	 	// queue length that includes this character; the increment comes after.
	 	btl_que_chr_del(app, idx);

      	if(app.death_set_flg == false)
		{
			// Bit 31 of btl_chr_flg2 is taken into plifetch_flg and then cleared, and it later
			// triples the skill points. When death_set_flg is set the bit stays, and the same test
			// at the skill-point step reads it directly.
			if((app.btl_chr_flg2[idx] & int.MinValue)!=0)
			{
				plifetch_flg = 1;
			}
			app.btl_chr_flg2[idx] &= int.MaxValue;
		}
		if(app.btl_efe_obj_id_ijou[idx] != null)
		{
	 	UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx]);
			app.btl_efe_obj_id_ijou[idx] = null;
			GSYS.res_unload_req_flg = 1;
		}
		
	 	// Counts every death; players also add to btl_ply_death and enemies subtract from
	 	// btl_mst_max further down.
	 	app.btl_chr_death++;
	 	if(idx < app.btl_ply_max)
	 	{
			Animator anim;
		
			GameObject gobj;
			gobj = GSYS.cobj_data_obj[app.scr_hensu[1211+app.btl_chr_area[idx]]];
			anim = gobj.GetComponent<Animator>();
			anim.speed = 1.5f*ply_speed;
			// 後列が空 (-1) なら後列のキャラはいない: 無しでは cobj_data_obj[-1] で落ちる
			// 後列 (area 3 以上) のキャラが倒れたときは +3 の先が並びの外なので見ない (下の停止と同じ)
			if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1211+app.btl_chr_area[idx] + 3] != -1)
			{
				gobj = GSYS.cobj_data_obj[app.scr_hensu[1211+app.btl_chr_area[idx] + 3]];
				anim = gobj.GetComponent<Animator>();
				anim.speed = 1.5f*ply_speed;
			}

			app.btl_ply_death++;

			/* 対象者ロック解除 */
		for(j=app.btl_ply_max;j<app.btl_chr_max;j++)
		{
		 	if(app.tag_lock_idx[j - app.btl_ply_max] == idx)
		 	{
		 		app.tag_lock_idx[j - app.btl_ply_max] = -1;
		 	}
		}

		/* 死んだら止まる */
		chr_btl_animation_all_stop(app, app.scr_hensu[1211+app.btl_chr_area[idx]], -1);
		btl_obj_animation_req_clear(app, app.scr_hensu[1211+app.btl_chr_area[idx]]);
		btl_animation_req(app.scr_hensu[1211+app.btl_chr_area[idx]], 3, 0, 0);
		btl_animation_req(app.scr_hensu[1211+app.btl_chr_area[idx]], 1, 0, 0);
		if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1211+app.btl_chr_area[idx] + 3]!=-1)
		{
		chr_btl_animation_all_stop(app, app.scr_hensu[1211+app.btl_chr_area[idx] + 3], -1);
		btl_obj_animation_req_clear(app, app.scr_hensu[1211+app.btl_chr_area[idx] + 3]);
		btl_animation_req(app.scr_hensu[1211+app.btl_chr_area[idx] + 3], 3, 0, 0);
		btl_animation_req(app.scr_hensu[1211+app.btl_chr_area[idx] + 3], 1, 0, 0);
		}

		 if(app.btl_efe_obj_id[app.scr_hensu[1211+app.btl_chr_area[idx]]] != null)
		 {
		 	UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[1211+app.btl_chr_area[idx]]]);
		 	app.btl_efe_obj_id[app.scr_hensu[1211+app.btl_chr_area[idx]]] = null;
			GSYS.res_unload_req_flg = 1;
		 }

			/* 死んだらSPも回復しない */
			if(app.btl_chr_sp_max[idx] > app.scr_hensu[579+app.scr_hensu[1211+app.btl_chr_area[idx]] ]+app.scr_hensu[715+app.scr_hensu[1211+app.btl_chr_area[idx]] ]+app.scr_hensu[891+app.scr_hensu[1211+app.btl_chr_area[idx]] ])
			{
				app.btl_chr_sp_max[idx] = app.scr_hensu[579+app.scr_hensu[1211+app.btl_chr_area[idx]] ]+app.scr_hensu[715+app.scr_hensu[1211+app.btl_chr_area[idx]] ]+app.scr_hensu[891+app.scr_hensu[1211+app.btl_chr_area[idx]] ];
			}
            if(app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx])
            {
            app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
            }
			app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];

			if(kishidoryu_ijou)
			{
			// The keep-scale value is a fraction, so it is multiplied by 100 for the request.
			btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100), 60, 20);
			if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1211+app.btl_chr_area[idx] + 3]!=-1)
			{
			btl_chr_scale_req_set(app, btl_area_chr_get(app, app.btl_chr_area[idx] + 3), (int)(app.btl_chr_scale_kp[idx, 0] * 100), 60, 20);
			}
			}
		 }
	 	else
		{
		if(app.com_set_selUse == (idx - app.btl_ply_max))
		{
			app.com_set_selUse = -1;
			app.com_set_area_check = -1;
		}
		
			/* 死体演出 */
		if(mode != 2)
		{
			// Enemy numbers 157 to 162 and 169 to 174 get no corpse animation or effect here.
			if(app.btl_emy_no[idx - app.btl_ply_max] < 157
			|| (app.btl_emy_no[idx - app.btl_ply_max] >= 163 && app.btl_emy_no[idx - app.btl_ply_max] < 169)
			|| app.btl_emy_no[idx - app.btl_ply_max] >= 175)
			{
			btl_emy_animation_req(idx - app.btl_ply_max, 2, 0, 0);
			btl_emy_animation_req(idx - app.btl_ply_max, 1, 0, 0);

			 	/* 汎用敵の場合演出をつけておく */
			 	if(app.btl_emy_no[idx - app.btl_ply_max] == 0 || app.btl_emy_no[idx - app.btl_ply_max] == 1 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999)
			 	{
			 		efe_pos_set(app, idx, 0);
				 	// Generic enemies get six type-6 effects around efe_pos, with offsets of up to
				 	// 20 units and the sixth argument stepping through 0, 10, 20 and 30.
				 	effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 	effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 	effect_request2(6, app.efe_pos[0] + 20, app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 	effect_request2(6, app.efe_pos[0] + 10, app.efe_pos[1] - 20, app.efe_pos[2], idx + 1, 20, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 	effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 20, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 	effect_request2(6, app.efe_pos[0] - 10, app.efe_pos[1] + 20, app.efe_pos[2], idx + 1, 30, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 }
				 else
				 {
				 	efe_pos_set(app, idx, 0);
				 	effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));
				 }
			}
			}
		 	app.btl_mst_max--;

		 	if((app.btl_chr_flg2[idx] & 67108864)!=0)
		 	{
				// Bit 67108864 marks the enemy whose leader effect is active, so its death clears
				// leader_kouka.
				app.leader_kouka = -1;
		 	}

		 	area_data_del(app, idx);

			
			 /* 経験値と金と命令力計算 */

			if(!app.hoshoku_flg && mode != 2)
			{
				// On rank 2 or 3 the enemy counts 7 or 14 levels higher in the level-gap penalty
				// below.
				int add_level = 0;
				/* 敵ランク */
				if(app.scr_flg[140] == 2)
				{
					add_level = 7;
				}
				else if(app.scr_flg[140] == 3)
				{
					add_level = 14;
				}
				
				int per = 100;

			// per falls by 10 for each level the party average is above the enemy level plus
			// add_level, with a floor of 50. For example, average 20, enemy 15 and rank 1 give per
			// 50. Because the guard leaves out add_level, average 20, enemy 15 and rank 3 give per
			// 190.
			if(app.btl_chr_lv_ave > app.btl_emy_lv[idx - app.btl_ply_max])
			{
				per -= 10*(app.btl_chr_lv_ave - (app.btl_emy_lv[idx - app.btl_ply_max] + add_level));
				if(per < 50)
				{
					per = 50;
				}
			}

			tmp2 = 0;

			i = tmp = 0;

			// Column 14 is experience and column 15 gold; bit 2048 in column 21 multiplies both by
			// 10.
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 2048) != 0 )
			{
				tmp2 = app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100 * 10;
				i = app.monster_dat_tbl[idx - app.btl_ply_max][15] * 100 / 100 * 10;
			}
			else
			{
				tmp2 = app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100 / 100;
				i = app.monster_dat_tbl[idx - app.btl_ply_max][15] * 100 / 100;
			}
		
			// The multipliers apply in order, with integer division at each step: ×4 for an
			// escaping flagged enemy, ×1.25 or ×1.5 by rank, ×2.5 for the leader bit and ×30 for
			// bit 134217728.
			if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304)!=0) {
				tmp2 = tmp2 * 400 / 100;
				i = i * 400 / 100;
			}

			/* 敵ランク */
			if(app.scr_flg[140] == 2)
			{
				tmp2 = tmp2 * 125 / 100;
				i = i * 125 / 100;
			}
			else if(app.scr_flg[140] == 3)
			{
				tmp2 = tmp2 * 150 / 100;
				i = i * 150 / 100;
			}			
			if((app.btl_chr_flg2[idx] & 67108864)!=0)
			{
				tmp2 = tmp2 * 250 / 100;
				i = i * 250 / 100;
			}
			
			if((app.btl_chr_flg2[idx] & 134217728)!=0)
			{
				tmp2 *= 30;
				i *= 30;
			}

			/* 経験値、報酬計算 */
			tmp2 = tmp2 * per / 100;
			
			// Experience is at least 1 per kill; gold can end up 0.
			if(tmp2 == 0)
			{
				tmp2 = 1; /* 最低値１はつけとく */
			}
			
			i = i * per / 100;
			
			// Each overkill past the first adds 5 percent of the kill's experience and gold as a
			// bonus, with at least 1 each. For example, 200 experience with over_kill_num 3 gives
			// 200×10/100 = 20 bonus.
			if(app.over_kill_num[idx] > 1)
			{
				tmp = tmp2 * (5 * (app.over_kill_num[idx] - 1)) / 100;
				
				if(tmp <= 0)
				{
					tmp = 1; /* 最低値１はつけとく */
				}
				
				app.btl_get_exp_bonus += (int)tmp;
				tmp = i * (5 * (app.over_kill_num[idx] - 1)) / 100;
				
				if(tmp <= 0)
				{
					tmp = 1; /* 最低値１はつけとく */
				}
				
				app.btl_get_gold_bonus += (int)tmp;
			}

			app.btl_get_exp += (int)tmp2;
			app.btl_get_gold += (int)i;

			app.btl_get_exp_bonus += (int)(tmp2 * (drop_bonus_point - 1));
			app.btl_get_gold_bonus += (int)(i * (gold_bonus - 1));

			// Totals and bonuses are each capped at 9,999,999.
			if(app.btl_get_exp > 9999999)
			{
				app.btl_get_exp = 9999999;
			}
			if(app.btl_get_gold > 9999999)
			{
				app.btl_get_gold = 9999999;
			}

			if(app.btl_get_exp_bonus > 9999999)
			{
				app.btl_get_exp_bonus = 9999999;
			}
			if(app.btl_get_gold_bonus > 9999999)
			{
				app.btl_get_gold_bonus = 9999999;
			}
			/* 命令力計算 */
			tmp = 0;

			// Skill points start at a base chosen by enemy type: bit 2 gives 10, bit 4 or an enemy
			// number below 30 gives 30, and both add an agility tier of 10 to 40. Other enemies
			// give 15, or 1 to 5 by agility in an escaped battle, scaled ×3 or ×5 by size.
			if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 2) != 0)
			{
				
				tmp = 10;
				
				if(app.btl_chr_agl[idx] >= 225)
				{
					tmp += 40;
				}
				else if(app.btl_chr_agl[idx] >= 180)
				{
					tmp += 30;
				}
				else if(app.btl_chr_agl[idx] >= 120)
				{
					tmp += 20;
				}
				else if(app.btl_chr_agl[idx] >= 65)
				{
					tmp += 10;
				}
			}
			else if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 4) != 0 
				|| app.btl_emy_no[idx - app.btl_ply_max] < 30)
			{
				
				tmp = 30;
				
				if(app.btl_chr_agl[idx] >= 225)
				{
					tmp += 40;
				}
				else if(app.btl_chr_agl[idx] >= 180)
				{
					tmp += 30;
				}
				else if(app.btl_chr_agl[idx] >= 120)
				{
					tmp += 20;
				}
				else if(app.btl_chr_agl[idx] >= 65)
				{
					tmp += 10;
				}
			}
			else if(!app.btl_esc_flg)
			{
				tmp = 15;
			}
			else
			{
				
				tmp = 1;
				
				if(app.btl_chr_agl[idx] >= 225)
				{
					tmp = 5;
				}
				else if(app.btl_chr_agl[idx] >= 180)
				{
					tmp = 4;
				}
				else if(app.btl_chr_agl[idx] >= 120)
				{
					tmp = 3;
				}
				else if(app.btl_chr_agl[idx] >= 65)
				{
					tmp = 2;
				}
				
				if(app.btl_chr_size[idx] == 4 || app.btl_chr_size[idx] == 3 || app.btl_chr_size[idx] == 6)
				{
					tmp *= 3;
				}
				else if(app.btl_chr_size[idx] == 2)
				{
					tmp *= 5;
				}
				
			}

			if(app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304)!=0)
			{
				tmp *= 8;
				Update_Counter(app, 924, 1);
			}

			if((app.btl_chr_flg2[idx] & 67108864)!=0)
			{
				/* 命令力３倍 */
				tmp *= 3;
			}
			
			if((app.btl_chr_flg2[idx] & 134217728)!=0)
			{
				tmp *= 20;
			}
			
			// For example, a bit-2 enemy with agility 190 gives 40; rank 2 makes that 50, and the
			// ×150/100 step below adds 75.
			if(plifetch_flg != 0 || (app.btl_chr_flg2[idx] & int.MinValue)!=0)
			{
				/* 命令力３倍 */
				tmp *= 3;
				Update_Counter(app, 927, 1);
			}
			
			if(app.scr_flg[140] == 2)
			{
				tmp = tmp * 125 / 100;
			}
			else if(app.scr_flg[140] == 3)
			{
				tmp = tmp * 150 / 100;
			}

			if((app.btl_chr_flg2[idx] & 0x1000000)!=0){
				tmp++;
			}

			if(app.over_kill_num[idx] > 0)
			{
				// over_kill_num 0 or 1 adds nothing here, because the bonus is one skill point per
				// extra overkill.
				app.btl_get_skill_point_bonus += app.over_kill_num[idx] - 1;
			}

			// The cast applies to tmp before the ×150/100 scaling, and the running total is capped
			// at 9999.
			app.btl_get_skill_point += (int)tmp * 150 / 100;
			if(app.btl_get_skill_point >= 9999)
			{
				app.btl_get_skill_point = 9999;
			}
			if(app.btl_get_skill_point_bonus >= 9999)
			{
				app.btl_get_skill_point_bonus = 9999;
			}

/* ドロップ処理 */
	if(app.get_item_cnt < 24
 		&& app.scr_hensu[478]!=999
		&& app.scr_hensu[478]!=171
		&& app.scr_hensu[478]!=169
		&& app.scr_hensu[478]!=178
		&& app.scr_hensu[478]!=999
		&& app.scr_flg[142]==0
		)
	{
		// Outside an escape, drops are certain whenever the column is set: column 18 on rank 3,
		// column 17 on any rank and column 16 on rank 2 or higher, so one kill can add up to three
		// items.
		if(!app.btl_esc_flg)
		{

/* 装備ドロップ */
	if(app.scr_flg[140] == 3 && app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
	{
		item_drop_set(app, idx, 2);
		soubi_get = 1;
	}

	if(app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
	{
		item_drop_set(app, idx, 1);
		soubi_get = 1;
	}

	if(app.scr_flg[140] >= 2 && app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
	{
		item_drop_set(app, idx, 0);
		soubi_get = 1;
	}
}
else{
		// With btl_esc_flg, the percent chance is 20 plus one per extra overkill. The
		// btl_drop_rnd_tbl row is chosen by rank, so a row must exist for every rank value.
		drop_rnd = 20;
		// Each overkill past the first adds one percent. For example, on rank 1 a column-17 drop
		// needs 20% × 50% × 30%, which is 3 percent per kill.
		if(app.over_kill_num[idx] > 1)
		{
			drop_rnd += app.over_kill_num[idx] - 1;
		}

		if((srnd(app)%100) < drop_rnd)
		{

			if((srnd(app)%100) < 50)
			{
				if((srnd(app)%100) < btl_drop_rnd_tbl[app.scr_flg[140]][0])
				{
					if(app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
					{
						item_drop_set(app, idx, 1);
						soubi_get = 1;
					}
				}
			}
			else
			{
		if((srnd(app)%100) < btl_drop_rnd_tbl[app.scr_flg[140]][1])
		{
			if(app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
			{
			item_drop_set(app, idx, 2);
				soubi_get = 1;
			}
		}
			else
			{
			if(app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
			{
			item_drop_set(app, idx, 0);
				soubi_get = 1;
			}
			}
			}
		}

	}

	if(soubi_get == 0 && app.get_item_cnt < 24)
	{
		/* ☆外スキルドロップ */
		soubi_slot = soubi_kouka_chk(app, -1, 92);

		// The value returned by soubi_kouka_chk for effect 92 is used directly as the percent
		// chance of this extra drop.
		drop_rnd = (short)soubi_slot;
		

		if((srnd(app)%100) < drop_rnd)
		{

			if((srnd(app)%100) < 66)
			{
				if(app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
				{
					item_drop_set(app, idx, 1);
					soubi_get = 1;
				}
		}
		else
		{
		if(app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
		{
			item_drop_set(app, idx, 2);
				soubi_get = 1;
		}
		}
		}
		
	}

	// Runs only when no drop was gained above. Holding item 351 adds 50 percent and the support
	// skill adds 10 or 15.
	if(soubi_get == 0 && app.get_item_cnt < 24)
	{
		/* レアドロップ処理 */
		if(get_have_item_num(app, 351, 1) > 0){
			app.rare_percentage_up += 50;
		}

		if(btl_support_skl_chk(app) == 5)
		{
			app.rare_percentage_up += 10;
		}
		else if(btl_support_skl_chk(app) == 3)
		{
			app.rare_percentage_up += 15;
		}

		if(srnd(app)%100 < app.rare_percentage_up)
		{
			int sub_tmp = srnd(app)%100; /* 閾値さんに一回だけ振らす */
			// One roll picks the tier: below 70 gives column 16, below 95 column 17, otherwise
			// column 18. An empty column falls through to the next tier.
			if(app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1 && sub_tmp < 70)
			{
				item_drop_set(app, idx, 0);
				soubi_get = 1;
			}
			else if(app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1 && sub_tmp < 95)
			{
				item_drop_set(app, idx, 1);
				soubi_get = 1;
			}
			else if(app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
			{
				app.getItemEmyLv[app.get_item_cnt] = (byte)app.btl_emy_lv[(idx - app.btl_ply_max)];
				app.getItemRareLv[app.get_item_cnt] = 2;
				app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];
				soubi_get = 1;

				efe_pos_set(app, idx, 0);
				effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][18], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
				
			}
		}
	}
	// Cleared after each roll so the boost does not carry over to the next enemy's drop.
	app.rare_percentage_up = 0;
}

		Update_Counter(app, 1260, 1); /* [カウンタ]エネミー打倒 */
			}

			// Bit 32 is set on every enemy that dies by this path, rewards or not.
			app.btl_chr_flg[idx] |= 32;

			// Generic enemies (numbers 0, 1 and 999) get a death timer of 42 instead of 21.
			app.btldeathTime = 21;

			if(app.btl_emy_no[idx - app.btl_ply_max] == 0 
			|| app.btl_emy_no[idx - app.btl_ply_max] == 1
			|| app.btl_emy_no[idx - app.btl_ply_max] == 999
			|| app.btl_emy_no[idx - app.btl_ply_max] == 999)
			{
			 	app.btldeathTime = 42;
			}

			if(app.btl_emy_no[idx - app.btl_ply_max] == 0
			|| app.btl_emy_no[idx - app.btl_ply_max] == 1
			|| app.btl_emy_no[idx - app.btl_ply_max] == 4
			|| app.btl_emy_no[idx - app.btl_ply_max] == 8)
			{
 				// Enemy numbers 0, 1, 4 and 8 take every other living enemy down with them, using
 				// mode 0. This enemy's HP is already 0, and each recursive call zeroes its own HP
 				// before looping, so no slot is handled twice.
 				for(j = app.btl_ply_max;j < app.btl_chr_max;j++)
	 			{
	 			if(app.btl_chr_hp[j] > 0)
					{
		            btl_death_set(app, j, 0);
					}
	 			}
			}
			else if(app.scr_hensu[478] == 999)
			{
			app.btl_act_que_time_cnt[app.btl_ply_max + 1] = 0;
			}


			// The first row whose quest flag (column 1) is 1 and whose enemy number (column 4)
			// matches raises the counter flag in column 3 up to the limit in column 2; later rows
			// are not checked.
			for(j=0;j<sub_quest_mon_cnt.GetLength(0);j++)
			{
				if(app.scr_flg[sub_quest_mon_cnt[j, 1]] == 1 && app.btl_emy_no[idx - app.btl_ply_max] == sub_quest_mon_cnt[j, 4])
				{
					if(app.scr_flg[sub_quest_mon_cnt[j, 3]]<sub_quest_mon_cnt[j, 2])
					{
						app.scr_flg[sub_quest_mon_cnt[j, 3]]++;
					}

					break;
				}
			}

			/* エネミーエフェクト殺し */
			if(app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			if(app.lboss_gokou_id != null)
			{
			g3d_del_req(app.lboss_gokou_id);
			}
		}
	 	// Re-applies the flags captured at the start and reports extra overkills for enemies.
	 	// over_kill_num is cleared for any slot that dies outside mode 3.
	 	if(mode != 3)
	 	{
			if(leader_bonus_flg)
			{
				app.btl_chr_flg[idx] |= 33554432;
			}
			/* スタン回避中フラグ */
			if(stanning_flg){ app.btl_chr_flg3[idx] |= 128;	}
			/* 挑発中フラグ */
			if(cyouhatsu_flg){ app.btl_chr_flg3[idx] |= 16;	}
			/* 庇う/背水オンフラグ */
			if(protect_flg){ app.btl_chr_flg3[idx] |= 4;	}
			if(fuyuu_flg){ app.btl_chr_flg2[idx] |= 4; app.btl_chr_stat[idx] |= 16384;	}
			if(app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max)
			{
				Update_Counter(app, 1170, app.over_kill_num[idx] - 1); /* [カウンタ]オーバーキル(割合) */
			}

			app.over_kill_num[idx] = 0; /* 死んだら消しなさい */
		}
		}

	/// <summary>
	/// rare 0, 1 and 2 take the item from data column 16, 17 and 18 and record that tier. Each drop
	/// writes the enemy level as a byte, increments get_item_cnt and shows the drop effect at the
	/// enemy; any other rare value does nothing.
	/// </summary>
	void item_drop_set(GameLib app, int idx, int rare)
	{
		if(rare == 0)
		{
				app.getItemEmyLv[app.get_item_cnt] = (byte)app.btl_emy_lv[(idx - app.btl_ply_max)];
				app.getItemRareLv[app.get_item_cnt] = 0;
		 		app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
				efe_pos_set(app, idx, 0);
				effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][16], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));

		}
		else if(rare == 1)
		{
				app.getItemEmyLv[app.get_item_cnt] = (byte)app.btl_emy_lv[(idx - app.btl_ply_max)];
				app.getItemRareLv[app.get_item_cnt] = 1;
				app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];

				efe_pos_set(app, idx, 0);
				effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][17], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
		}
		else if(rare == 2)
		{
				app.getItemEmyLv[app.get_item_cnt] = (byte)app.btl_emy_lv[(idx - app.btl_ply_max)];
				app.getItemRareLv[app.get_item_cnt] = 2;
				app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];

				efe_pos_set(app, idx, 0);
				effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][18], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
		}
	}
	/// <summary>
	/// Removes idx from both queues by shifting later entries one place left, up to the live length
	/// btl_chr_max - btl_chr_death. The last slot keeps its old value. For example, with a live
	/// length of 4, removing 2 from [4,2,7,1] leaves [4,7,1,1].
	/// </summary>
	void btl_que_chr_del(GameLib app, int idx)
	{
		int i;
		/* 行動列から除く */
		i = que_tbl_pos_get(app, idx);
		// If idx is not in the queue the position is 12, so the loop starts at 13.
		for(i++;i < app.btl_chr_max - app.btl_chr_death;i++)
		{
			app.btl_act_que_tbl[i - 1] = app.btl_act_que_tbl[i];
		}

		i = que_tbl_pos_get2(app, idx);
		for(i++;i < app.btl_chr_max - app.btl_chr_death;i++)
		{
			app.btl_act_que_tbl_back[i - 1] = app.btl_act_que_tbl_back[i];
		}
	}


	/// <summary>
	/// Scans the first 12 queue entries and returns 12 when idx is not among them.
	/// </summary>
	int que_tbl_pos_get(GameLib app, int idx)
	{
		int i;

		for(i=0;i < 12 && app.btl_act_que_tbl[i] != idx;i++)
		{
		
		}


		return i;
	}

	int que_tbl_pos_get2(GameLib app, int idx)
	{
		int i;

		for(i=0;i < 12 && app.btl_act_que_tbl_back[i] != idx;i++)
		{
		
		}

		return i;
	}

	void btl_que_chr_pos_set(GameLib app, int idx, int set_idx)
	{
		int i;
		int tmp;
		int pos;

		// Only a negative HP stops the move, so a slot with 0 HP is still handled.
		if(app.btl_chr_hp[idx] < 0)
		{
			return;
		}

		tmp = que_tbl_pos_get(app, idx);

		// A character that is not in the queue is left where it is.
		if(tmp >= 12)
		{
			
			return;
		}

		btl_que_chr_del(app, idx);

		// The death count is unchanged after the removal, so pos is the now-stale last live slot.
		// Entries from there down to set_idx move right, and idx goes into set_idx, or into pos
		// when set_idx is larger. For example, [4,7,1,1] with idx 2 and set_idx 0 becomes
		// [2,4,7,1].
		pos = app.btl_chr_max - app.btl_chr_death - 1;

		for(i = pos; i >= 0;i--){
			if(i <= set_idx)
			{
				app.btl_act_que_tbl[i] = (short)idx;
				break;
			}
			else if(i > 0){
				app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i - 1];
			}
		}

		// Only btl_act_que_tbl gets the entry back; btl_act_que_tbl_back stays as btl_que_chr_del
		// left it. In the tutorial all 12 queue timers are also reset.
		if(app.btl_tut_flg!=0)
		{
			
			for(i=0;i<12;i++)
			{
				app.btl_act_que_time_cnt[i] = 0;
			}
		}
	}
}
