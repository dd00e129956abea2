/*
 * Applies the outcome of a status move to battle character tag, choosing the work by flg. For flg
 * 4 to 7, para_chg_dat_set gets per-flag constants and a check value, and the player status
 * display is flagged for redraw. For flg 9 to 13, btl_status_set runs first. Only when it leaves
 * app.attack_hit_flg true does the code set a counter with stat_counter_set and queue an effect.
 * Any other flg only clears the hit flag.
 */
using UnityEngine;

public partial class gameSystem {
	private void kyoutuu_stat_set(GameLib app,int tag,int flg,int num,int rnd,int wait,int miss_flg=0){
		int ck;
		int efe;
		bool chk;
		// Cleared first so a hit left over from an earlier action cannot trigger the counter and
		// effect steps in branches 9 to 13.
		app.attack_hit_flg=false;
		if(flg==4){
			ck=-50;
			// ck stays -50 unless the escape flag is false and tag is at or past btl_ply_max. For
			// example, with btl_ply_max 4 and tag 5 while not escaping, ck becomes -25.
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max){
				ck=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,4,5,5,15,ck,miss_flg);
			}else{
				para_chg_dat_set(app,tag,num,wait,4,5,5,15,ck,miss_flg);
			}
			app.ply_stat_draw_flg=1;		
		}else if(flg==7){
			ck=-50;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max){
				ck=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,7,5,5,18,ck,miss_flg);
			}else{
				para_chg_dat_set(app,tag,num,wait,7,5,5,18,ck,miss_flg);
			}
			app.ply_stat_draw_flg=1;		
		}else if(flg==6){
			ck=-50;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max){
				ck=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,6,5,5,17,ck,miss_flg);
			}else{
				para_chg_dat_set(app,tag,num,wait,6,5,5,17,ck,miss_flg);
			}
			app.ply_stat_draw_flg=1;		
		}else if(flg==5){
			ck=-50;
			if(app.btl_esc_flg==false && tag>=app.btl_ply_max){
				ck=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,5,5,5,16,ck,miss_flg);
			}else{
				para_chg_dat_set(app,tag,num,wait,5,5,5,16,ck,miss_flg);
			}
			app.ply_stat_draw_flg=1;		
		}else if(flg==11){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true){
				stat_counter_set(app,tag,4,3,3);
				efe=0;
				// efe_pos_set fills app.efe_pos, so it must run before effect_request2 reads the
				// three coordinates. The target is passed to the effect as tag+1.
				efe_pos_set(app,tag,efe);
				effect_request2(14,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));									
				sub_chr_effect_req_chk2(app,14,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}else if(flg==13){
			chk=false;
			// Bit 0x00002000 is read before btl_status_set, which may change it. Bit 0x08000000 is
			// added only if the bit was clear beforehand.
			if(btl_stat_chk(app,tag,0x00002000)!=0){
				chk=true;
			}
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true){
				if(chk==false){
					app.btl_chr_flg[tag]=(app.btl_chr_flg[tag]|0x08000000);
				}
				stat_counter_set(app,tag,32,3,3);
				efe=0;
				efe_pos_set(app,tag,efe);
				effect_request2(13,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));									
				sub_chr_effect_req_chk2(app,13,app.btl_act_que_tbl[0],tag,wait,1,1);
				// Bit 0x40000 goes into btl_chr_stat only for indices below btl_ply_max.
				if(tag<app.btl_ply_max){
						app.btl_chr_stat[tag]=(app.btl_chr_stat[tag]|0x40000);	
				}
			}
		}else if(flg==10){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true){
				// The counter gets 2,2 only when btl_com_dat is not 8, rnd is 200 and num is 0.
				// Every other case gets 3,3.
				if(app.btl_com_dat==8){
					stat_counter_set(app,tag,2,3,3);
				}else if(rnd==200){
					if(num==0){
						stat_counter_set(app,tag,2,2,2);
					}else{
						stat_counter_set(app,tag,2,3,3);
					}
				}else{
					stat_counter_set(app,tag,2,3,3);
				}					
				efe=0;
				efe_pos_set(app,tag,efe);
				effect_request2(11,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));									
				sub_chr_effect_req_chk2(app,11,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}else if(flg==12){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true){
				// rnd 200 while the escape flag is true gives 99,99. Other cases give 3,3.
				if(rnd==200){
					if(app.btl_esc_flg==true){
						stat_counter_set(app,tag,6,99,99);
					}else{
						stat_counter_set(app,tag,6,3,3);
					}
				}else{
					stat_counter_set(app,tag,6,3,3);
				}					
				efe=0;
				efe_pos_set(app,tag,efe);
				effect_request2(16,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));									
				sub_chr_effect_req_chk2(app,16,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}else if(flg==9){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg==true){
				stat_counter_set(app,tag,1,3,3);
				efe=0;
				efe_pos_set(app,tag,efe);
				effect_request2(10,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));									
				sub_chr_effect_req_chk2(app,10,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}	
	}		
}
