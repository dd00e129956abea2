/*
 * Evaluates and runs the condition/action lines of a byte-coded script, and also finds message
 * labels, reads battle settings and resolves message jumps. scr_action_chk_sub walks script lines
 * through get_byte_code. It tests flags and variables through chk_flg, chk_hensu (with
 * hensu_chk_data_get) and chk_data, and runs write actions on lines whose conditions hold.
 * chk_scr_msg finds a "\number" label with chk_scr_dat, and msg_jmp_chk uses it to turn a pending
 * jump into a new scr_msg_idx or a map warp. msg_game_set calls cmd_dat_get repeatedly to read a
 * "(KEY=value,...)" list into battle state, and communicates through app fields such as get_cmd,
 * get_dat and str_num_idx.
 */
using UnityEngine;
using System.Text;
public partial class gameSystem
{
	/// <summary>
	/// Base item code for each kind. The 0xef condition adds an in-kind offset to it, so kind 2
	/// with offset 5 checks code 128.
	/// </summary>
	short[] scr_item_base_tbl = new short[]{
		128,119,123,126,226,130,233,207,169,172,183
	};
	/// <summary>
	/// Opcodes 0xfb..0xf6 mean &gt;=, &lt;=, &gt;, &lt;, == and !=, with the derived value on the
	/// left. For example, 0xf9 with dat 5 and num 3 returns 1. An unknown opcode or a false test
	/// returns 0.
	/// </summary>
	int	chk_hensu(gameSystem.GameLib app,int hensu_no,int num,int mode){
		int	dat;
		
		// Some variable numbers are computed here rather than read directly, and num is passed in
		// because case 403 depends on it.
		dat = hensu_chk_data_get(app,hensu_no,num);
		switch(mode){
			case 0xfb:
				if(dat >= num){
					return 1;
				}
			break;
			case 0xfa:
				if(dat <= num){
					return 1;
				}
			break;
			case 0xf9:
				if(dat > num){
					return 1;
				}
			break;
			case 0xf8:
				if(dat < num){
					return 1;
				}
			break;
			case 0xf7:
				if(dat == num){
					return 1;
				}
			break;
			case 0xf6:
				if(dat != num){
					return 1;
				}
			break;
		}
		return 0;
	}//end of chk_hensu()
	
	/// <summary>
	/// Returns scr_hensu[hensu_no] unless hensu_no is one of the synthesized cases below.
	/// </summary>
	int hensu_chk_data_get(gameSystem.GameLib app,int hensu_no,int num){
		int	dat,i,j;
		dat = app.scr_hensu[hensu_no];
		switch(hensu_no){
			// Gives num itself when num appears in scr_hensu[430..435] and -1 otherwise, so an ==
			// test asks whether num is in that set.
			case 403:
				dat = -1;
				for(i = 0;i < 6;i++){
					if(app.scr_hensu[430+i] == num){
						dat = num;
						break;
					}
				}
			break;
			case 404:
				// A stored value that differs from the player's current facing is replaced by that
				// facing, masked to its low byte.
				if(dat != app.gchr_muki[app.plyIdx]){
					dat = app.gchr_muki[app.plyIdx] & 0xff;
				}
			break;
			// 1 when ad_disable_chk is true, otherwise 0.
			case 12:
				dat = 1;
				if(ad_disable_chk() == false){
					dat = 0;
				}
			break;
			// Sorts slot indices 0-4 by scr_hensu[19+slot], highest first. Ties keep the
			// lower index first because the swap needs a strict <. Values {90,70,95,0,0} give
			// order 2,0,1 and a result of 2 (95 >= 85). Below the threshold the result is 99.
			case 24:
				int[]	chec_tbl = new int[]{0,1,2,3,4};
				int	tmp,max = chec_tbl.Length;
				int lev_tmp = 85; // ストーリー中に褒める度　通常:85 上級中:100
				for(i = 0;i < max-1;i++){
					for(j = max-1;j > i;j--){
						tmp  = app.scr_hensu[19+chec_tbl[j]];
						int tmp2 = app.scr_hensu[19+chec_tbl[j-1]];
						if(tmp2 < tmp){
							int sTmp = chec_tbl[j];
							chec_tbl[j] = chec_tbl[j-1];
							chec_tbl[j-1] = (short)sTmp;
						}						
					}
				}
				// The praise threshold rises from 85 to 100 while scr_flg[187] is set.
				if( app.scr_flg[187] != 0 ){	// 上級コースで褒めた
					lev_tmp = 100;
				}
				if(app.scr_hensu[19+chec_tbl[0]] >= lev_tmp){
					dat = chec_tbl[0];
				}
				else{
					dat = 99;
				}
			break;
			// 1 once the held weapon count reaches the current maximum, otherwise 0.
			case 14:
				dat = 0;
				if(get_have_wep_num(app) >= get_now_wep_have_max(app)){
					dat = 1;
				}
			break;
		}
		return dat;
	}//end of hensu_chk_data_get()
	
	/// <summary>
	/// The count goes to item_chk through the shared field item_chk_cnt, so it must be set before
	/// the mode-2 item_chk call. The result is 1 when item_chk returns param.
	/// </summary>
	int	chk_data(gameSystem.GameLib app,int chk_code,int param,int cnt){
		int	ret = 0;
		app.item_chk_cnt = cnt;
		if(item_chk(app,chk_code,2) == param){
			ret = 1;
		}
		return ret;
	}//end of chk_data()
	
	/// <summary>
	/// Same comparison scheme as chk_hensu but on the raw scr_flg value, with opcodes 0xf5..0xf0.
	/// The two distinct ranges let a single opcode byte choose both the operator and whether a flag
	/// or a variable is tested.
	/// </summary>
	int	chk_flg(gameSystem.GameLib app,int flg_no,int num,int mode){
		int	dat;
		
		dat = app.scr_flg[flg_no];
		switch(mode){
			case 0xf5:
				if(dat >= num){
					return 1;
				}
			break;
			case 0xf4:
				if(dat <= num){
					return 1;
				}
			break;
			case 0xf3:
				if(dat > num){
					return 1;
				}
			break;
			case 0xf2:
				if(dat < num){
					return 1;
				}
			break;
			case 0xf1:
				if(dat == num){
					return 1;
				}
			break;
			case 0xf0:
				if(dat != num){
					return 1;
				}
			break;
		}
		return 0;
	}//end of chk_flg()
	
	/// <summary>
	/// chk_mode 0 lets the write actions run while the line is checked.
	/// </summary>
	int	scr_action_chk(gameSystem.GameLib app,int start_idx,int base_size,int makFlg){
		return scr_action_chk_sub(app,start_idx,base_size,makFlg,0);
	}//end of scr_action_chk()
	
	/// <summary>
	/// A line is a header code at line_idx, base_size header bytes, then condition and action
	/// codes, and it ends at the next 0xff, 0xfe or 0xe6, which is also the next line's header.
	/// hit_flg stays 1 only while the conditions read so far hold, and an action runs only when
	/// reached with hit_flg still set. makFlg 0 returns the first passing line or -1, 1 records
	/// every line, and 2 resumes from scr_hensu[253]. A nonzero chk_mode suppresses actions.
	/// </summary>
	int	scr_action_chk_sub(gameSystem.GameLib app,int start_idx,int base_size,int makFlg,int chk_mode){
		int	line_idx,line_cod,prm,cod,val,hit_flg,skip_flg,len,mode;
		bool	chk_ok;
		int	other_ply = 0;
		int	force_ng = 0;
		int	obj_type;
		
		// Masks to 16 bits, so a sign-extended -2 becomes 65534.
		start_idx &= 0xffff;
		app.set_par_flg = 0;
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makMstCnt = app.makObjCnt = 0;
		app.makMedalCnt = 0;
		// In resume mode, other_ply is set when scr_hensu[262] is neither the player index nor
		// 200. Lines then pass only if something on them set force_ng (0xee, or 0xe8 with sw_mode
		// 0).
		if(makFlg == 2){
			start_idx = app.scr_hensu[253] & 0xffff;
			app.scr_hensu[254] = 0;
			if(app.scr_hensu[262] != app.plyIdx && app.scr_hensu[262] != 200){
				other_ply = 1;
			}
		}
		line_idx = start_idx;
		line_cod = get_byte_code(app,start_idx);
		// Reaching the end marker resets the resume point to 0, so the next mode-2 call starts
		// over.
		if(makFlg == 2 && line_cod == 0xfe){
			app.scr_hensu[253] = 0;
			return -1;
		}
		hit_flg = 1;
		skip_flg = 0;
		// With scr_flg[2] set, lines whose second byte is 13 still test their
		// conditions, but their write actions (0xeb, 0xea, 0xe9, 0xe8) are skipped.
		if(get_byte_code(app,start_idx+1) == 13 && app.scr_flg[2] != 0){
			skip_flg = 1;
		}
		start_idx += base_size;
		while(true){
			cod = get_byte_code(app,start_idx);
			// Any of these codes closes the current line.
			if(cod == 0xff || cod == 0xfe || cod == 0xe6){
				if(hit_flg == 1 && other_ply == 1 && force_ng == 0){
					hit_flg = 0;
				}
				force_ng = 0;
				// Mode 1 walks every line and records each index, or 0 for a failed line: 0xe6
				// lines of object type 13 go to makWorpIdx, others to makFlgIdx (at
				// most 190). Other modes skip failed lines and stop at the first hit.
				if(makFlg == 1 || (hit_flg == 0 && cod != 0xfe)){
					if(makFlg == 1){
						if(line_cod == 0xe6){
							obj_type = get_byte_code(app,line_idx+3) >> 4;
							if(obj_type == 13){
								app.makWorpIdx[app.makWorpCnt] = (hit_flg == 1) ? line_idx : 0;
								app.makWorpCnt++;
							}
						}
						else if(app.makFlgCnt < 190){
							app.makFlgIdx[app.makFlgCnt++] = (hit_flg == 1) ? line_idx : 0;
						}
						// In mode 1, the 0xfe marker ends the walk with 0 after the last line has
						// been recorded.
						if(cod == 0xfe){
							return 0;
						}
					}
					// Per-line state restarts for the line whose header is cod.
					hit_flg = 1;
					skip_flg = 0;
					if(get_byte_code(app,start_idx+1) == 13 && app.scr_flg[2] != 0){
						skip_flg = 1;
					}
					line_idx = start_idx;
					start_idx += base_size;
					line_cod = cod;
				}
				else{
					// start_idx still points at the next header here, so storing it lets the next
					// mode-2 call continue there. If it points at 0xfe, the reset above fires next
					// time.
					if(makFlg == 2){
						app.scr_hensu[253] = (short)start_idx;
					}
					if(hit_flg != 0){
						return line_idx;
					}
					return -1;
				}
			}
			else{
				int	set_val;
				int	kind,cnt,chr_no,found,pos_x,pos_y,area_w,area_h,sw_mode;
				len = 0;
				switch(cod){
					// 0xfd requires each listed flag to be set and 0xfc requires each to be 0,
					// reading bytes until one is >= 0xe6. For flags 6-9, 0xfd tests bit
					// scr_flg[10]. With scr_flg[10]=2 and scr_flg[7]=1 the expected value is 5, so
					// the line fails. Flags 54, 65 and 58 are read through world_flg_ride_map_get.
					case 0xfd:
					case 0xfc:
						set_val = 0;
						if(cod == 0xfd){
							set_val = 1;
						}
						val = -1;
						len = 1;
						do{
							if(val != -1){
								if(set_val != 0){
									if(val >= 6 && val <= 9){
										set_val = app.scr_flg[val] | 1 << app.scr_flg[10];
									}
									else{
										set_val = 1;
									}
								}
								if(val == 54){
									if(world_flg_ride_map_get(app,1) != set_val){
										hit_flg = 0;
									}
								}
								else if(val == 65){
									if(world_flg_ride_map_get(app,3) != set_val){
										hit_flg = 0;
									}
								}
								else if(val == 58){
									if(world_flg_ride_map_get(app,2) != set_val){
										hit_flg = 0;
									}
								}
								else if(app.scr_flg[val] != set_val){
									hit_flg = 0;
								}
							}
							cod = get_byte_code(app,start_idx+len);
							if(cod < 0xe6){
								val = get_byte_code(app,start_idx+len);
								len++;
							}
						}while(cod < 0xe6);
					break;
					// Three bytes: opcode, flag number, value.
					case 0xf0:
					case 0xf1:
					case 0xf2:
					case 0xf3:
					case 0xf4:
					case 0xf5:
						mode = cod;
						cod = get_byte_code(app,start_idx+1);
						prm = get_byte_code(app,start_idx+2);
						if(chk_flg(app,cod,prm,mode) == 0){
							hit_flg = 0;
						}
						len = 3;
					break;
					case 0xf6:
					case 0xf7:
					case 0xf8:
					case 0xf9:
					case 0xfa:
					case 0xfb:
						mode = cod;
						cod = get_byte_code(app,start_idx+1);
						prm = get_byte_code(app,start_idx+2);
						// Before an == test on variable 468, it is refreshed with chk_event for
						// the current map, or with 9999 when scr_flg[230+prm] is set.
						if(cod == 468 && mode == 0xf7){
							if(app.scr_flg[230+prm] == 0){
								app.scr_hensu[468] = chk_event(app,4,app.scr_hensu[460]);
							}
							else{
								app.scr_hensu[468] = 9999;
							}
						}
						if(chk_hensu(app,cod,prm,mode) == 0){
							hit_flg = 0;
						}
						len = 3;
					break;
					// Kind, offset and expected value, plus an optional count byte used only when
					// the next code is below 0xe6, giving 4 or 5 bytes.
					case 0xef:
						cnt = 1;
						kind = get_byte_code(app,start_idx+1);
						cod = get_byte_code(app,start_idx+2);
						val = get_byte_code(app,start_idx+3);
						len = 4;
						prm = get_byte_code(app,start_idx+4);
						if(prm < 0xe6){
							cnt = prm;
							len++;
						}
						// kind indexes scr_item_base_tbl (11 entries), and cod is the offset within
						// that kind.
						if(chk_data(app,scr_item_base_tbl[kind]+cod,val,cnt) == 0){
							hit_flg = 0;
						}
					break;
					// 0xed compares scr_hensu[261] and 0xee compares scr_hensu[262] with each
					// listed id. chkChrHit becomes the 0-based position of the last match, so list
					// {4,7} against 7 gives 1. This can only clear hit_flg, never set it.
					case 0xee:
					case 0xed:
						if(cod == 0xee){
							force_ng = 1;
						}
						chr_no = cod - 0xed;
						len = 1;
						found = 0;
						app.chkChrHit = -1;
						while(true){
							val = get_byte_code(app,start_idx+len);
							if(val < 0xe6){
								if(app.scr_hensu[261+chr_no] == val){
									found = 1;
									app.chkChrHit = len-1;
								}
							}
							else{
								if(hit_flg != 0){
									hit_flg = found;
								}
								break;
							}
							len++;
						}
					break;
					// Tile coordinates are scaled by 60. When the low nibble of the first byte is
					// 1, an inclusive area is tested, so x=2 and w=1 accept 120..180. Otherwise
					// the position must match exactly.
					case 0xe7:
						val = get_byte_code(app,start_idx+1);
						chk_ok = false;
						len = 4;
						pos_x = get_byte_code(app,start_idx+2) * 60;
						pos_y = get_byte_code(app,start_idx+3) * 60;
						if((val & 15) == 1){
							len = 6;
							area_w = get_byte_code(app,start_idx+4) * 60;
							area_h = get_byte_code(app,start_idx+5) * 60;
							if(app.scr_hensu[455] >= pos_x && app.scr_hensu[455] <= pos_x+area_w &&
								app.scr_hensu[456] >= pos_y && app.scr_hensu[456] <= pos_y+area_h){
								chk_ok = true;
							}
						}
						else if(app.scr_hensu[455] == pos_x && app.scr_hensu[456] == pos_y){
							chk_ok = true;
						}
						if(chk_ok == false){
							hit_flg = 0;
						}
					break;
					// Parameter bytes are collected only while the line still passes. set_par_flg
					// and makParCnt are reset only in that case, and are otherwise left as cleared
					// at the start.
					case 0xec:
						if(hit_flg != 0){
							app.makParCnt = 0;
							app.set_par_flg = 1;
						}
						len = 1;
						while(true){
							cod = get_byte_code(app,start_idx+len);
							if(cod < 0xe6){
								if(chk_mode == 0 && hit_flg != 0){
									app.makParDat[app.makParCnt++] = (sbyte)cod;
								}
							}
							else{
								break;
							}
							len++;
						}
					break;
					// For flags 6-9, a nonzero value sets bit scr_flg[10] and a zero value clears
					// it; with scr_flg[10]=3 a nonzero value ORs in 8. Other flags take the value
					// directly.
					case 0xeb:
						if(chk_mode == 0 && hit_flg != 0 && skip_flg == 0){
							cod = get_byte_code(app,start_idx+1);
							val = get_byte_code(app,start_idx+2);
							if(cod >= 6 && cod <= 9){
								if(val != 0){
									val = app.scr_flg[cod] | 1 << app.scr_flg[10];
								}
								else{
									val = app.scr_flg[cod] & ~(1 << app.scr_flg[10]);
								}
							}
							app.scr_flg[cod] = (sbyte)val;
							app.chrMakChk = true;
						}
						len = 3;
					break;
					case 0xea:
						if(chk_mode == 0 && hit_flg != 0 && skip_flg == 0){
							cod = get_byte_code(app,start_idx+1);
							val = get_byte_code(app,start_idx+2);
							app.scr_hensu[cod] = (short)val;
							app.chrMakChk = true;
						}
						len = 3;
					break;
					// The code and value bytes are passed straight to item_chk as its two
					// arguments.
					case 0xe9:
						if(chk_mode == 0 && hit_flg != 0 && skip_flg == 0){
							cod = get_byte_code(app,start_idx+1);
							val = get_byte_code(app,start_idx+2);
							item_chk(app,cod,val);
						}
						len = 3;
					break;
					// sw_mode 0 clears bit 0x10, resets and re-indexes each listed character,
					// requests a map redraw and sets force_ng. sw_mode 1 sets bits 0xc2 and
					// sw_mode 2 clears them.
					case 0xe8:
						sw_mode = get_byte_code(app,start_idx+1);
						len = 2;
						while(true){
							cod = get_byte_code(app,start_idx+len);
							if(cod < 0xe6){
								if(chk_mode == 0 && hit_flg != 0 && skip_flg == 0){
									if(sw_mode == 0){
										app.gchr_flg[cod] &= ~0x10;
										gchr_Reset(app,cod);
										chr_idx_search(app,cod,app.gchr_x[cod],app.gchr_y[cod],1);
										app.map_rewrite_flg = 1;
										force_ng = 1;
									}
									else if(sw_mode == 1){
										app.gchr_flg[cod] |= 0xc2;
									}
									else if(sw_mode == 2){
										app.gchr_flg[cod] &= ~0xc2;
									}
								}
								len++;
							}
							else{
								break;
							}
						}
					break;
				}
				// An unrecognized code leaves len at 0, which ends the walk with a result of 0.
				start_idx += len;
				if(len == 0){
					break;
				}
			}
		}
		return 0;
	}//end of scr_action_chk_sub()
	
	/// <summary>
	/// Scans forward for a code equal to the low byte of chk_dat. It returns -1 only on 0xff
	/// followed by 0xfc, which is the only stop besides a match.
	/// </summary>
	int	chk_scr_dat(gameSystem.GameLib app,int start_idx,int chk_dat){
		int	cod;
		int	chk = chk_dat & 0xff;
		while(true){
			cod = get_scr_code(app,start_idx,0);
			if(cod == 0xff && (app.scr_data[start_idx+1] & 0xff) == 0xfc){
				return -1;
			}
			if(cod == chk){
				return start_idx;
			}
			start_idx++;
		}
	}//end of chk_scr_dat()
	
	/// <summary>
	/// Finds a "\digits" label directly followed by code 0 and returns the index just past that 0.
	/// For "\12" at 100 the zero sits at 103, so the result is 104. Label 9999 matches any search.
	/// scr_now_chk_msg receives the matched number, or -1 when nothing matches.
	/// </summary>
	int	chk_scr_msg(gameSystem.GameLib app,int start,int chknum){
		int	i,end_flg;
		int	ret = -1;
		int	cod;
		StringBuilder num_str = new StringBuilder("");
		app.scr_now_chk_msg = -1;
		if(start < 0){
			start &= 0xffff;
		}
		do{
			start = chk_scr_dat(app,start,'\\');
			if(start >= 0){
				i = 1;
				num_str.Length = 0;
				end_flg = 0;
				do{
					cod = get_scr_code(app,start+i,0);
					if(cod >= '0' && cod <= '9'){
						num_str.Append((char)cod);
						i++;
					}
					else{
						end_flg = 1;
					}
				}while(end_flg == 0);
				// A backslash followed by no digits makes int.Parse throw, and the label is then
				// read as 0.
				if(cod == 0){
					try{
						cod = int.Parse(num_str.ToString());
					}
					catch(System.Exception){
						cod = 0;
					}
					num_str.Length = 0;
					if(cod == chknum || cod == 9999){
						ret = start+i+1;
						app.scr_now_chk_msg = cod;
					}
				}
				// After a non-matching backslash, the search resumes one byte later.
				start++;
			}
		}while(ret == -1 && start >= 0);
		return ret;
	}//end of chk_scr_msg()
	
	/// <summary>
	/// Reads one KEY=value item from a list such as "(G=3,P=1)\". A ',' after the value returns 0
	/// with str_num_idx on the comma, so the next call starts there. After ')', a '\' returns 1 to
	/// end the list, and a '(' returns 0 at that bracket. With mode 1 a key may be absent, giving
	/// get_cmd "".
	/// </summary>
	int	cmd_dat_get(gameSystem.GameLib app,sbyte[] str,int idx,int mode = 0){
		string	dat_str;
		int	top,step,ret;
		sbyte	cod;
		app.str_num_idx = top = idx;
		app.str_end_cod = '\0';
		step = 0;
		ret = 1;
		for(;step < 4;idx++){
			cod = str[idx];
			if(step == 0){
				if(cod == '(' || cod == ','){
					top = idx;
					step = 1;
				}
				top++;
				continue;
			}
			if(step == 1){
				if(cod == '='){
					app.get_cmd = sjis_to_unicode(str,top,idx-top);
					top = idx+1;
					step = 2;
					continue;
				}
				if(mode != 1 || (cod != ',' && cod != ')')){
					continue;
				}
				app.get_cmd = "";
				step = 2;
			}
			if(step == 2){
				if(cod == ',' || cod == ')'){
					// The length includes the terminator character, which str_num_get is told to
					// stop at.
					dat_str = sjis_to_unicode(str,top,idx-top+1);
					app.get_dat = str_num_get(app,dat_str,0,",)",0);
					if(cod == ','){
						app.str_num_idx = idx;
						ret = 0;
						step = 4;
					}
					else{
						step = 3;
					}
				}
				continue;
			}
			if(cod == '\\'){
				app.str_num_idx = idx;
				step = 4;
			}
			else if(cod == '('){
				app.str_num_idx = idx;
				step = 4;
				ret = 0;
			}
		}
		return ret;
	}//end of cmd_dat_get()
	
	/// <summary>
	/// Skips the byte at scr_msg_idx and reads items until cmd_dat_get returns 1. "W" advances the
	/// wait slot that later "D", "C" and "L" items fill, so those must follow their "W".
	/// </summary>
	void	msg_game_set(gameSystem.GameLib app){
		int	end_flg,nxt;
		btl_wait_jyoken_reset(app);
		app.scr_msg_idx++;
		app.scr_hensu[437] = 2;
		end_flg = 0;
		while(end_flg == 0){
			end_flg = cmd_dat_get(app,app.scr_data,app.scr_msg_idx,0);
			switch(app.get_cmd){
				case "G":
					app.scr_hensu[438] = (short)app.get_dat;
				break;
				case "P":
					app.scr_hensu[478] = (short)app.get_dat;
				break;
				case "F":
					app.scr_btl_field = (short)app.get_dat;
				break;
				case "W":
					app.scr_btl_wait_idx++;
					app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
				break;
				case "D":
					app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
				break;
				case "C":
					app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app,app.get_dat);
				break;
				case "L":
					app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
				break;
				case "K":
				case "TOP":
				case "NXT":
					// Only character ids 210..223 are placed. "NXT" goes to slot 1 and the others
					// to slot 0, shifted by one when btl_pha is 5.
					if(app.get_dat >= 210 && app.get_dat <= 223){
						int	chr,pos;
						chr = btl_chr_idx_get(app,app.get_dat);
						pos = 0;
						if(app.get_cmd == "NXT"){
							pos = 1;
						}
						if(app.btl_pha == 5){
							pos++;
						}
						app.btl_que_chr_pos_ini[pos] = chr;
						btl_que_chr_pos_set(app,chr,pos);
					}
				break;
				case "COM":
					switch(app.get_dat){
						case 4:
							app.btl_tut_flg = 1;
							app.scr_btl_sakusen_lock = 1;
						break;
						case 2:
							app.scr_btl_sakusen_lock = 1;
						break;
						case 9:
							app.btl_tut_flg = 0;
							app.scr_btl_sakusen_lock = 0;
						break;
						case 3:
							app.scr_btl_sakusen_lock = 0;
						break;
						case 5:
						case 6:
							app.btl_last_flg = (short)app.get_dat;
						break;
						case 7:
							app.que_irekae_lock = 1;
						break;
					}
				break;
				case "US":
					app.btl_skl_use_select = (short)app.get_dat;
				break;
				case "ND":
					// ND, OD and SC each OR in the bit of the battle character index, so repeated
					// items accumulate.
					app.btl_chr_no_death |= 1 << btl_chr_idx_get(app,app.get_dat);
				break;
				case "OD":
					app.btl_chr_one_death |= 1 << btl_chr_idx_get(app,app.get_dat);
				break;
				case "EC":
					app.btl_end_chr = btl_chr_idx_get(app,app.get_dat);
				break;
				case "TGT":
					app.btl_eve_target = (short)btl_chr_idx_get(app,app.get_dat);
				break;
				case "SC":
					app.btl_menu_sel_chr |= 1 << btl_chr_idx_get(app,app.get_dat);
				break;
				case "TK0US":
					app.toki_btl_skl_use_select[0] = (short)app.get_dat;
				break;
				case "TK1US":
					app.toki_btl_skl_use_select[1] = (short)app.get_dat;
				break;
			}
			app.scr_msg_idx = app.str_num_idx;
		}
		// A following 'K' skips two bytes. An 'E' saves the index in scr_msg_idx_mem and sets -1,
		// and msg_jmp_chk later restores it.
		nxt = app.scr_data[app.scr_msg_idx+1] & 0xff;
		if(nxt == 'K'){
			app.scr_msg_idx += 2;
		}
		else if(nxt == 'E'){
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
		}
		if(app.scr_hensu[438] != 5){
			app.name_win_cod = 999;
		}
		bup_set(app,0,3);
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}//end of msg_game_set()
	
	/// <summary>
	/// First turns a pending choice result of 0 or 1 into jump fields, then carries out any pending
	/// jump. Mode 3 uses the label as a direct script index. Otherwise a label is searched for on
	/// the same map, or a warp is queued for another map. Choice and jump state are cleared
	/// afterwards.
	/// </summary>
	void	msg_jmp_chk(gameSystem.GameLib app){
		if(app.msg_if_jyoken != -1){
			if(app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 &&
				app.msg_if_jyoken < app.msg_if_jmp_cnt && app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0){
				// A branch with a stored address becomes a direct jump (3); otherwise it becomes a
				// label search (1).
				if(app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0){
					app.msg_jmp_flg = 3;
				}
				else{
					app.msg_jmp_flg = 1;
				}
				app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
			}
			app.msg_if_jyoken = -1;
			app.uin_cnt_max = 0;
			app.uin_sindo = 0;
			app.sel_idx = 0;
			app.uin_cnt = 0;
		}
		if(app.msg_jmp_flg != 0){
			if(app.msg_jmp_flg != 3){
				// Labels 10000..10169 also name events: label 10005 registers the previous event
				// with flg_eve_sys_set and makes 5 current.
				int	eve_no = app.msg_jmp_lavel - 10000;
				if(eve_no >= 0 && eve_no < 170){
					flg_eve_sys_set(app,app.scr_hensu[436]);
					app.map_msg_eve = app.scr_hensu[436] = (short)eve_no;
				}
				app.scr_hensu[454] = (short)app.msg_jmp_lavel;
			}
			if(app.msg_jmp_map == app.scr_hensu[460]){
				// Restores the index saved when msg_game_set met an 'E'.
				if(app.scr_msg_idx == -1){
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}
				if(app.msg_jmp_flg == 3){
					app.scr_msg_idx = app.msg_jmp_lavel;
				}
				else if(app.msg_jmp_flg == 2){
					app.scr_msg_idx = chk_scr_msg(app,app.scr_hensu[467],app.msg_jmp_lavel);
				}
				else{
					// The label is searched from the current position, then from scr_hensu[467],
					// then from scr_hensu[5800].
					app.scr_msg_idx = chk_scr_msg(app,app.scr_msg_idx,app.msg_jmp_lavel);
					if(app.scr_msg_idx == -1){
						app.scr_msg_idx = chk_scr_msg(app,app.scr_hensu[467],app.msg_jmp_lavel);
					}
					if(app.scr_msg_idx == -1){
						app.scr_msg_idx = chk_scr_msg(app,app.scr_hensu[5800],app.msg_jmp_lavel);
					}
				}
				// A warp position below 0 means no move, and it is reset to -1 after use.
				if(app.msg_jmp_x >= 0){
					chara_worp(app,(short)(app.msg_jmp_x*60),(short)(app.msg_jmp_y*60),(sbyte)app.msg_jmp_muki);
					app.msg_jmp_x = -1;
				}
				app.scr_hensu[454] = 9999;
			}
			else{
				// For another map only warp fields are set, and scr_msg_idx is left unchanged
				// here.
				app.scr_hensu[257] = 6;
				app.worpPosX = app.msg_jmp_x*60;
				app.worpPosY = app.msg_jmp_y*60;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}
			app.msg_jmp_flg = 0;
			app.uin_cnt_max = 0;
			app.uin_sindo = 0;
			app.sel_idx = 0;
			app.uin_cnt = 0;
		}
	}//end of msg_jmp_chk()
}
