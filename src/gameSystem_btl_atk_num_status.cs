/*
 * Battle helpers on the partial gameSystem class that read and write the shared GameLib battle
 * arrays. Indices below app.btl_ply_max are party members, and higher ones index monster tables
 * after btl_ply_max is subtracted. skl_atk_num_get derives a hit count from skill_data_tbl
 * columns, HP or SP digits and script variables. btl_status_set passes a requested chance through
 * btl_status_rnd_get, which scales it by equipment and support effects or zeroes it, then rolls
 * srnd. ref_dam_set queues self-damage or reflect damage until dam_ref_flg is set, and
 * tag_pos_vec_get borrows app.efe_pos and puts it back.
 */
using UnityEngine;
using System.Xml.Serialization;


public partial class gameSystem 
{

	//治癒系属性変換
	int target_zoku_get( GameLib app , int idx )
	{
		// Party members return btl_ply_zoku as stored, while a monster's stored number n becomes
		// the single bit n-1, so a value of 3 returns 1<<2 = 4.
		int ret=0;

		if( idx < app.btl_ply_max )
		{
			ret=app.btl_ply_zoku[idx];
		}
		else
		{
			ret=1 << (app.btl_mst_zoku[idx-app.btl_ply_max]-1);
		}

		return ret;
	}

	void ref_ere_del( GameLib app , int idx )
	{
		// Only the masked bits of the three flag words are cleared for this one character, and all
		// other bits are kept.
		app.btl_chr_flg[idx] &= ~0x20406000;
		app.btl_chr_flg2[idx] &= ~0x14000;
		//連撃,抹消,加速,鈍化,凶運,命運離反
		app.btl_chr_flg3[idx] &= ~0x11C00101;
	}

	void ref_dam_set( GameLib app , int idx )
	{
		// The flag is checked only once on entry, so the HP-based damage and the reflect damage
		// can both be queued in the same call.
		if( !app.dam_ref_flg )
		{
			//生命力
			if( skill_data_tbl[app.skillIdxSta][10] == 82 )
			{
				// The amount is 1/50 of the acting character's max HP. A max of 60000 gives 1200,
				// which is above 950 and becomes 950 plus srnd%100 minus 50. A max below 50 gives
				// 0, which becomes 1.
				int dam=app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 50;

				if( dam > 950 )
				{
					dam=950 + ((srnd( app ) % 100) - 50);
				}
				else if( dam <= 0 )
				{
					dam=1;
				}

				// Monsters get the value negated with mode 8. Party members with equipment effect
				// 98 instead take that percent of max HP, passed positive with mode 0.
				if( app.btl_act_que_tbl[0] >= app.btl_ply_max )
				{
					dam_draw_req_sub( app , app.btl_act_que_tbl[0] , dam*-1 , 3 , 8 );
				}
				else
				{
					int sp=soubi_kouka_chk( app , app.btl_act_que_tbl[0] , 98 );

					if( sp != 0 )
					{
						dam=app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * sp / 100;
					}

					dam_draw_req_sub( app , app.btl_act_que_tbl[0] , dam , 3 , 0 );
				}
				app.dam_ref_flg=true;
			}

			//リフレクター反射
			if( app.ref_dam_pt != 0 )
			{
				// The pending value is negated for damage_counter_stop and its sign is restored
				// afterwards. It is cleared after drawing, so it applies only once.
				app.ref_dam_pt=damage_counter_stop( app , app.ref_dam_pt * -1 , 0 ) * -1;
				dam_draw_req_sub( app , app.btl_act_que_tbl[0] , app.ref_dam_pt , 3 , 8 );
				app.dam_ref_flg=true;
				app.ref_dam_pt=0;
			}
		}
	}

	//パーティエフェクトの位置
	Vector3 tag_pos_vec_get( GameLib app , int idx)
	{
		// efe_pos_set writes into the shared app.efe_pos, so the caller's values are saved and
		// restored around the call. Coordinates are in hundredths, so 250 becomes 2.5f.
		int[] bak=new int[3];
		bak[0]=app.efe_pos[0];
		bak[1]=app.efe_pos[1];
		bak[2]=app.efe_pos[2];

		efe_pos_set( app , idx , 0 );
		
		Vector3 ap=new Vector3( app.efe_pos[0]/100.0f , app.efe_pos[1]/100.0f , app.efe_pos[2]/100.0f);

		app.efe_pos[0]=bak[0];
		app.efe_pos[1]=bak[1];
		app.efe_pos[2]=bak[2];

		return ap;
	}


	//攻撃回数算出
	int skl_atk_num_get( GameLib app , int skl_no , int hp ,int sp , int mode ,int chr_idx )
	{
		// Column 12 is the base count. For multi-hit skills, column 14 adds extra hits by mode.
		// With a base of 2 and column 14 set to 3, mode 0 gives 2 plus srnd%4 and mode 2 gives 5.
		// A column 14 value of 99 means 3 to 5, exactly 3, or 5.
		int atk_num=skill_data_tbl[skl_no][12];

		//複数攻撃
		if( skill_data_tbl[skl_no][9] == 120 ||
			skill_data_tbl[skl_no][10] == 120 || 
				skill_data_tbl[skl_no][9] == 114 )
		{
			//照準
			if( mode == 0 )
			{
				if( skill_data_tbl[skl_no][14] == 99 )
				{
					atk_num=3+(srnd( app )%3);
				}
				else
				{
					atk_num+=(srnd( app )%(skill_data_tbl[skl_no][14]+1));
				}
			}
			//固定
			else if( mode == 1 )
			{
				if( skill_data_tbl[skl_no][14] == 99 )
				{
					atk_num=3;
				}
			}
			//最大
			else
			{
				if( skill_data_tbl[skl_no][14] == 99 )
				{
					atk_num=5;
				}
				else
				{
					atk_num+=skill_data_tbl[skl_no][14];
				}
			}

			//突風
			if( skill_data_tbl[skl_no][9] == 114 )
			{
				// Gust adds half of a script variable, capped by the 13 column.
				atk_num+=app.scr_hensu[899+app.scr_hensu[1211+app.btl_chr_area[chr_idx]]]/2;

				if( atk_num > skill_data_tbl[skl_no][13] )
				{
					atk_num=skill_data_tbl[skl_no][13];
				}
			}
		}
		//HP下四桁で攻撃回数決定
		else if( skill_data_tbl[skl_no][9] == 172 )
		{
			//0:HP下1桁
			if( skill_data_tbl[skl_no][12] == 0 )
			{
				// Here column 12 selects a digit formula instead of a base count. For hp 1234,
				// case 0 gives 4, case 1 gives 3, case 2 gives 30 and case 8 gives 20. Results of
				// 0 or less become 1.
				atk_num=hp % 10;
			}
			//1:HP下2桁
			else if( skill_data_tbl[skl_no][12] == 1 )
			{
				atk_num=(hp % 100)/10;
			}
			//2:HP下2桁
			else if( skill_data_tbl[skl_no][12] == 2 )
			{
				atk_num=(hp % 100)/10*10;
			}
			//3:HP下2桁
			else if( skill_data_tbl[skl_no][12] == 3 )
			{
				atk_num=(hp % 100)/10*20;
			}
			//4:the不明
			else if( skill_data_tbl[skl_no][12] == 4 )
			{
				atk_num=(hp % 100)/10+skill_data_tbl[skl_no][14];
			}
			//5:the 狩人
			else if( skill_data_tbl[skl_no][12] == 5 )
			{
				atk_num=(hp %100)/10;
			}
			//6:技しはい
			else if( skill_data_tbl[skl_no][12] == 6 )
			{
				atk_num=(hp % 10)*2;
			}
			//7:悪役令嬢
			else if( skill_data_tbl[skl_no][12] == 7 )
			{
				atk_num=(hp % 100)/10*6;
			}
			//8:HP下4桁
			else if( skill_data_tbl[skl_no][12] == 8 )
			{
				atk_num=(hp % 1000)/100*10;
			}
			//9:魔人見習い下限
			else
			{
				atk_num=(hp % 1000)/100*2;
			}

			if( atk_num <= 0 )
			{
				atk_num=1;
			}
		}
		//最大行動値
		else if( skill_data_tbl[skl_no][9] == 293 && app.btl_chr_area[chr_idx] >= 3 )
		{
			// This branch is taken only when column 9 is 293 and the character's area is 3 or
			// more.
			atk_num=living_chr_get( app , 1);
		}
		//ウルトラブースト
		else if( skill_data_tbl[skl_no][9] == 188 )
		{
			// Takes the tens digit of sp, so 457 gives 5.
			atk_num=(sp % 100) / 10;
		}
		//エレナ専用
		else if( skill_data_tbl[skl_no][10] == 286 && 
			chr_idx < app.btl_ply_max && skill_data_tbl[app.skillIdxSta][14] == 8)
		{
			// The test reads skillIdxSta rather than skl_no. It adds the current skill's column 13
			// when the script variable is 0 or 3.
			if( app.scr_hensu[1211+app.btl_chr_area[chr_idx]] == 0 || app.scr_hensu[1211+app.btl_chr_area[chr_idx]] == 3 )
			{
				atk_num+=skill_data_tbl[app.skillIdxSta][13];
			}
		}

		//コンビネーション
		if( skill_data_tbl[skl_no][10] == 260 && app.btl_chr_area[chr_idx] < 3 &&
			app.scr_hensu[1211+app.btl_chr_area[chr_idx]+3] >= 5 )
		{
			// This bonus stacks on top of whichever branch above set the count.
			atk_num+=skill_data_tbl[skl_no][13];
		}

		//0だったら1
		if( atk_num == 0 )
		{
			atk_num=1;
		}

		return atk_num;
	}

	/// <summary>
	/// rnd is a percent chance. A value of 200 skips the equipment reductions and the monster
	/// halving. Later steps multiply the current value, so any earlier zero stays zero. The final
	/// checks zero the chance after every boost has been applied.
	/// </summary>
	int btl_status_rnd_get( GameLib app , int idx , int status_idx , int rnd )
	{
		//生命力
		if( rnd != 200 )
		{
			//エレナ絶揮
			if( idx >= app.btl_ply_max )
			{
				if( (status_idx == 10 && (app.btl_chr_flg3[idx] & 0x2000) != 0) ||
					(status_idx == 9 && (app.btl_chr_flg3[idx] & 0x1000) != 0) ||
					(status_idx == 11 && (app.btl_chr_flg3[idx] & 0x80000) != 0) ||
					(status_idx == 12 && (app.btl_chr_flg3[idx] & 0x2000000) != 0) ||
					(status_idx == 26 && (app.btl_chr_flg3[idx] & 0x20000000) != 0) )
				{
					rnd=0;
				}
			}

			//紅蓮の杖
			//幻惑チャーム呪い
			if( idx < app.btl_ply_max )
			{
				// The percentages are summed before the reduction. With rnd 60, effect 52 at 20
				// and effect 148 at 10, the result is 60 - 60*30/100 = 42.
				rnd -= rnd * soubi_kouka_chk_sub( app , idx , 70 , 1 ) / 100;

				//麻痺
				if( status_idx == 9 )
				{
					rnd -= rnd * ( soubi_kouka_chk_sub( app , idx , 52 , 1 ) +
									//茸の傘
									soubi_kouka_chk_sub( app , idx , 148 , 1 ) +
									//ワニの砲台
									soubi_kouka_chk_sub( app , idx , 202 , 1 ) ) / 100;
				}
				//猛毒
				else if( status_idx == 11 )
				{
					rnd -= rnd * ( soubi_kouka_chk_sub( app , idx , 202 , 1 ) +
									//茸の傘
									soubi_kouka_chk_sub( app , idx , 148 , 1 ) ) / 100;
				}
				//混乱幻惑
				else if( status_idx == 10 || status_idx == 12 )
				{
					rnd -= rnd * ( soubi_kouka_chk_sub( app , idx , 147 , 1 ) +
									//茸の傘
									soubi_kouka_chk_sub( app , idx , 148 , 1 ) ) / 100;
				}
				//麻痺
				else if( status_idx == 13 )
				{
					rnd -= rnd * ( soubi_kouka_chk_sub( app , idx , 57 , 1 ) +
									//茸の傘
									soubi_kouka_chk_sub( app , idx , 148 , 1 ) ) / 100;
				}
				else
				{
					rnd -= rnd * soubi_kouka_chk_sub( app , idx , 148 , 1 ) / 100;
				}
			}
		}

		//敵行動停止
		if( idx >= app.btl_ply_max )
		{
			if( !app.btl_esc_flg && rnd != 200 )
			{
				// For monsters, the chance is halved unless btl_esc_flg is set, so 42 becomes 21.
				rnd /= 2;
			}

			// Monsters with bit 0x0100 in column 21 get a chance of zero, except enemy number 29
			// and numbers 163 to 168.
			if( (app.monster_dat_tbl[idx-app.btl_ply_max][21]&0x0100) != 0 && app.btl_emy_no[idx-app.btl_ply_max] != 29 )
			{
				//黒い泥以外
				if( app.btl_emy_no[idx-app.btl_ply_max] < 163 || app.btl_emy_no[idx-app.btl_ply_max] >= 169 )
				{
					rnd=0;
				}
			}

			//ゾンビ
			if( app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999 ||
				app.btl_emy_no[idx-app.btl_ply_max] == 999 ||
				app.btl_emy_no[idx-app.btl_ply_max] == 999 )
			{
				rnd=0;
			}

			//男主人公
			if( app.leader_kouka == 7 )
			{
				rnd=0;
			}
		}
		//味方行動停止
		else
		{
			//ウルトラブースト
			if( btl_support_skl_chk( app ) == 6 )
			{
				// btl_support_skl_chk may be called up to three times, and each result selects a
				// cut of 20%, a cut of 25%, or a zero chance.
				rnd -= rnd * 20 / 100;
			}
			//レインボーブースト
			else if( btl_support_skl_chk( app ) == 18 )
			{
				rnd -= rnd * 25 / 100;
			}
			//ハイドブースト
			else if( btl_support_skl_chk( app ) == 33 )
			{
				rnd=0;
			}
		}
		//明鏡止水
		int kouka_val=soubi_kouka_chk( app , app.btl_act_que_tbl[0] , 49 );
		//運命のアミュレット,未知の生物のアミュレット
		if( kouka_val != 0 )
		{
			rnd += rnd * kouka_val / 100;
		}
		//知能ステータスアップ
		if( status_idx == 9 )
		{
			kouka_val=soubi_kouka_chk( app , app.btl_act_que_tbl[0] , 188 );
			//腐った果実
			if( kouka_val != 0 )
			{
				rnd += rnd * kouka_val / 100;
			}
		}

		//トリプルウォール
		if( soubi_kouka_chk_sub( app , idx , 60 , 1 ) != 0 )
		{
			rnd=0;
		}

		//既になっているステータスなら確率なし
		if( (status_idx == 10 && (app.btl_chr_stat[idx] & 0x0400) != 0 ) ||
			//麻痺
			(status_idx == 9 && (app.btl_chr_stat[idx] & 0x0200) != 0 ) ||
			//毒
			(status_idx == 11 && (app.btl_chr_stat[idx] & 0x0800) != 0 ) ||
			//魅了
			(status_idx == 12 && (app.btl_chr_stat[idx] & 0x1000) != 0 ) ||
			//魔石
			(status_idx == 26 && (app.btl_chr_flg2[idx] & 0x2000000) != 0 ) )
		{
			rnd=0;
		}

		//如意宝珠
		if( (app.btl_chr_flg3[idx]&0x0001) != 0 )
		{
			rnd=0;
		}

		return rnd;
	}

	void btl_status_set( GameLib app , int idx , int status_idx , int rnd )
	{
		// The status bit is 1<<status_idx, so status 9 sets 0x200, which matches the
		// already-afflicted bits checked above. attack_hit_flg is set only on success.
		rnd=btl_status_rnd_get( app , idx , status_idx , rnd );
		//成功率
		if( (srnd( app ) % 100) < rnd )
		{
			btl_stat_flg_set( app , idx , 1 << status_idx , 0 );
			app.attack_hit_flg=true;
		}

	}

	int drop_item_efe_no_get( GameLib app , int item_no , int rare ) 
	{
		// Each rare value selects a row of three entries, so only rare values 0 to 2 stay inside
		// the nine entries. Type is 0 for other items, 1 for item numbers 100 to 227 and 2 for 228
		// to 304. For example, rare 1 with type 2 gives index 5, which returns 404.
		int[] tbl={ 18 , 400 , 403 , 19 , 401 , 404 , 20 , 402 , 405 };
		int type=0;

		//消耗品
		if( item_no >= 100 && item_no < 228 )
		{
			type=1;
		}
		//武器
		else if( item_no >= 228 && item_no < 305 )
		{
			type=2;
		}

		return tbl[rare*3+type];
	}

}
