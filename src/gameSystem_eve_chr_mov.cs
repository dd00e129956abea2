/*
 * Runs scripted character movement and a set of smaller event-screen helpers on the shared GameLib
 * state. chr_mov_ctrl reads movement opcodes from the script through get_byte_code and steps a
 * state held in chr_mov_flg: 0 sets up defaults, 2 reads bytes, and 1 means a move is in progress.
 * chr_mov_code_get sets the state back from 1 to 2 once the mover reaches chr_mov_x/chr_mov_y, so
 * each call of chr_mov_ctrl handles one step. The rest looks up event messages by key, performs
 * pending warps, sets event flags, sets text speed, and splits message strings around T( ) and %…%
 * markers.
 */
using System;
using UnityEngine;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Only index 0 (17) is used here, as the line-length argument that mes_chr_make_chk passes to
	/// scr_action_chk.
	/// </summary>
	private int[] tbl_make_base = { 17, 2, 4 };	// op 6 キャラ配置, 7 種類, 8 メッセージ の行頭の長さ
	private int[] tbl_make_makFlg = { 1, 0, 0 };
	/// <summary>
	/// Event numbers listed here are refused by flg_eve_sys_set_chk, so flg_eve_sys_set never
	/// raises their flag.
	/// </summary>
	private short[] flg_eve_sys_set_cancel_tbl;
	
	//キャラデータのセット
	//char_token    -1  :キャラトークン
	//              ０  :プレイヤートークン
	//       それ以外  :オブジェクトトークン
	//また各キャラに対するコマンドは以下の通り※
	//                     -128 その場での停止
	//                     -127 ※,+1の数を対象キャラ番号ﾄｰｸﾝとしてﾃﾞｰﾀ送信
	//                     -126 
	//                     -125 
	//                     -124 SCRを-60*muki_cod分動かし、
	//                          SCR_DNにて停止。
	//                          chr_mov_codで方向連動
	//                     -123 隣にいるプレイヤーを向く
	//                     -122 talk_chkに合わせて移動し向く
	//                     -121 talk_chkに合わせて移動し向く
	//                          -120で炎を飛ばした後等の固定化
	//                          しているﾌﾗｸﾞをはずす代わりに
	//                          -121はﾌﾗｸﾞの固定化はしない
	//以下、共通時の記述動作状態
	bool chr_mov_ctrl(gameSystem.GameLib app, int idx)
	{
		bool ret_flg = false;
		if (app.chr_mov_flg==0)
		{
			// Setup happens only on the first call of a sequence: the player is the default mover,
			// and the speed covers one 60-unit cell in cel_move_cnt steps (for example 60/6 = 10
			// per step).
			app.chr_mov_ply = 0;
			app.chr_mov_idx=0;
			app.chr_mov_flg=2;
			app.chr_mov_num=(sbyte)(app.plyIdx);
			app.chr_mov_spd=(sbyte)((60/cel_move_cnt));
			app.chr_mov_dis=60;
			// Bit 262144 marks the current mover; later opcodes clear it together with bits 192
			// (262336 = 262144 + 192).
			app.gchr_flg[app.chr_mov_num]|=262144;
			// A target of -1 lets chr_mov_code_get return to reading at once when no destination
			// has been set.
			app.chr_mov_x=app.chr_mov_y=-1;
		}
		if (app.chr_mov_flg==2)
		{
			bool wc=true;
			// Opcodes that only change flags or the mover keep the loop reading; each movement or
			// stop opcode ends it, so one call starts at most one move.
			while (wc)
			{
				sbyte wk=(sbyte)(get_byte_code(app,idx+app.chr_mov_idx));
				switch (wk)
				{
				// chr_mov_idx is not advanced while the mover has not reached its object position,
				// so the next call reads this same stop byte again and keeps waiting.
				case ~0x7F:	//-128	その場での停止
					if (app.gchr_x[app.chr_mov_num]==app.gchr_object_x[app.chr_mov_num]
						&& app.gchr_y[app.chr_mov_num]==app.gchr_object_y[app.chr_mov_num])
					{
						if (app.chr_mov_ply!=0)
						{
							app.player_walk_end_flg=7;
						}
						app.gchr_flg[app.chr_mov_num]&=~262336;
						app.chr_mov_flg = 0;
						ret_flg=true;
					}
					else
					{
						app.map_rewrite_flg = 1;
					}
					wc=false;
					break;
				// Switches the mover to the character number in the following byte, moving the
				// 262144 mark from the old mover to the new one; two bytes are used.
				case ~0x7E:	//-127	※,+1の数を対象キャラ番号としてﾃﾞｰﾀ送信
					app.gchr_flg[app.chr_mov_num]&=~262336;
					app.chr_mov_idx++;
					app.chr_mov_num=(sbyte)(get_byte_code(app,idx+app.chr_mov_idx));
					app.gchr_flg[app.chr_mov_num]|=262144;
					app.chr_mov_idx++;
					break;
				case ~0x7D:	//-126	
					// Sets bits 192 on the mover; -125 below clears the same bits.
					app.gchr_flg[app.chr_mov_num] |= 192;
					app.chr_mov_idx++;
					break;
				case ~0x7C:	//-125	
					app.gchr_flg[app.chr_mov_num] &= ~192;
					app.chr_mov_idx++;
					break;
				case ~0x7A:	//-123	隣にいるプレイヤーを向く
					if (app.scr_hensu[254]==27)
					{
						app.gchr_muki[1]=app.scr_flg[39]=app.gchr_muki[app.chr_mov_num];
						world_ride_pos_set(app,0,2,app.scr_flg[39]);
					}
					else if (app.scr_hensu[254]==41)
					{
						app.gchr_muki[app.chr_mov_num]=2;
						if ((app.sys_save[24] & 15)!=0)
						{
							app.chr_mov_spd = (sbyte)(60/cel_move_cnt*2);
						}
						app.ply_old_x=app.gchr_x[app.plyIdx];
						app.ply_old_y=app.gchr_y[app.plyIdx];
					}
					else
					{
						// Character 1 is taken as the neighbour: the mover turns toward it when
						// its facing and movement direction differ, and its object position
						// becomes the destination.
						int near_num=1;
						if(app.gchr_move_muki[app.chr_mov_num]!=app.gchr_muki[app.chr_mov_num])
						{
							app.gchr_muki[app.chr_mov_num]=move_muki_get(app, app.gchr_x[app.plyIdx], 
								app.gchr_y[app.plyIdx], app.gchr_x[near_num], app.gchr_y[near_num]);
						}
						app.chr_mov_x = app.gchr_object_x[near_num];
						app.chr_mov_y = app.gchr_object_y[near_num];
					}
					app.chr_mov_dis = 60;
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg=1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg=1;
					app.chr_mov_idx++;
					wc=false;
					break;
				case ~0x7B:	//-124	SCRを特定方向に動かす, SCR_DNにて停止。
					app.scr_flg[13]=1;
					app.view_x=app.view_object_x=app.scr_x;
					app.view_y=app.view_object_y=app.scr_y;
					// The speed is doubled here, so the scroll covers a cell in half the steps.
					app.chr_mov_spd = (sbyte)(60/cel_move_cnt*2);
					switch (app.chr_mov_cod)
					{
					case 0:	// -右
						// Distance runs to the first cell boundary past the right edge: with scr_x
						// 0, screen_width 960 and gchr_x 300, (1019/60)*60 = 960, so the distance
						// is 660.
						app.chr_mov_dis=(short)((app.scr_x+(short)((this.screen_width+59)/60)*60-app.gchr_x[app.chr_mov_num]));
						break;
					case 1:	// -上
						// Up and left measure from the mover back to the screen origin plus one
						// cell, so the mover ends a full cell beyond the edge.
						app.chr_mov_dis=(short)((app.gchr_y[app.chr_mov_num]-app.scr_y+60));
						break;
					case 2:	// -左
						app.chr_mov_dis=(short)((app.gchr_x[app.chr_mov_num]-app.scr_x+60));
						break;
					case 3:	// -下
						app.chr_mov_dis=(short)((app.scr_y+(short)((this.screen_height+59)/60)*60-app.gchr_y[app.chr_mov_num]));
						break;
					}
					wk=app.chr_mov_cod;
					app.map_rewrite_flg=1;
					if (app.chr_mov_num==app.plyIdx)
					{
						app.chr_mov_ply = 1;
					}
					app.chr_mov_cod=wk;
					app.chr_mov_flg=1;
					app.chr_mov_idx++;
					wc=false;
					break;
				case ~0x79:	//-122	talk_chkに合わせて移動し向く
				case ~0x78:	//-121	talk_chkに合わせて移動し向く -120で炎を飛ばした後等の固定化
								//していﾌﾗｸﾞをはずす代わりに -121はﾌﾗｸﾞの固定化はしない

					//崖騎馬はS騎馬へ、K騎馬はK騎馬へ。
					if (app.scr_hensu[254]==29
						||app.scr_hensu[254]==40)
					{
						if(app.scr_hensu[254]==40)
						{
							app.gchr_muki[3]=app.scr_flg[31]=app.gchr_muki[app.chr_mov_num];
							world_ride_pos_set(app,2,2,app.scr_flg[31]);
						}
						else
						{
							app.gchr_muki[2]=app.scr_flg[40]=app.gchr_muki[app.chr_mov_num];
							world_ride_pos_set(app,1,2,app.scr_flg[40]);
						}
					}
					else
					{
						//キャラが移動した場合はtalk_chkの値も考慮して読み込む。
						int tmp_num;
						// talk_chk picks the character the mover faces, and its position becomes
						// the destination.
						tmp_num=talk_chk(app,app.plyIdx,app.gchr_x[app.chr_mov_num],
							app.gchr_y[app.chr_mov_num],app.gchr_move_muki[app.chr_mov_num],
							SYS_KEY_BUTTON_ON);
						//自身の方向がおかしかったら修正して、それも移動先の条件に加える
						if(app.gchr_move_muki[app.chr_mov_num]!=app.gchr_muki[app.chr_mov_num])
						{
							app.gchr_muki[app.chr_mov_num]=move_muki_get(app, app.gchr_x[app.plyIdx], 
								app.gchr_y[app.plyIdx], app.gchr_x[tmp_num], app.gchr_y[tmp_num]);
						}
						// Centres the mover horizontally on the target: a target 120 wide and a
						// mover 60 wide add 30 to the target x.
						app.chr_mov_x = (short)(app.gchr_object_x[tmp_num]+(app.gchr_atr_size_x[tmp_num]-
							app.gchr_atr_size_x[app.chr_mov_num])/2);
						if(app.scr_hensu[254]==39)
						{
							app.chr_mov_y = (short)(app.gchr_object_y[tmp_num]+(app.gchr_atr_size_y[tmp_num]-
								app.gchr_atr_size_y[app.chr_mov_num])/2);
						}
						else
						{
							// Outside screen mode 39 the mover stops one cell (60) below the
							// target.
							app.chr_mov_y = (short)(app.gchr_object_y[tmp_num]+60);
						}
						int tmp_x = (int)app.chr_mov_x-app.gchr_x[app.chr_mov_num];
						int tmp_y = (int)app.chr_mov_y-app.gchr_y[app.chr_mov_num];
						if(tmp_x<0)	{tmp_x*=-1;}
						if(tmp_y<0)	{tmp_y*=-1;}
						// Facing follows the axis with the larger distance, with ties going
						// horizontal; 0 right, 1 up, 2 left, 3 down. When both distances are zero
						// the facing is left unchanged.
						if(tmp_x<tmp_y)
						{
							if((int)app.chr_mov_y<(int)app.gchr_y[app.chr_mov_num])
							{
								app.gchr_muki[app.chr_mov_num]=1;
							}
							else if((int)app.chr_mov_y>(int)app.gchr_y[app.chr_mov_num])
							{
								app.gchr_muki[app.chr_mov_num]=3;
							}
						}
						else
						{
							if((int)app.chr_mov_x<(int)app.gchr_x[app.chr_mov_num])
							{
								app.gchr_muki[app.chr_mov_num]=2;
							}
							else if((int)app.chr_mov_x>(int)app.gchr_x[app.chr_mov_num])
							{
								app.gchr_muki[app.chr_mov_num]=0;
							}
						}

					}

					app.chr_mov_dis = 60;
					app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
					app.map_rewrite_flg=1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg=1;
					app.chr_mov_idx++;
					wc=false;
					break;
				// Any byte that is not a listed opcode is taken as a direction code and starts a
				// one-cell move that way.
				default:
					app.map_rewrite_flg=1;
					if (app.chr_mov_num==app.plyIdx)
					{
						app.chr_mov_ply = 1;
					}
					app.chr_mov_cod=wk;
					app.chr_mov_flg=1;
					app.chr_mov_idx++;
					wc=false;
					break;
				}
			}
		}
		return ret_flg;
	}
	
	//キャラの動作共通処理。
	bool chr_mov_code_get(gameSystem.GameLib app, int num)
	{
		bool ret_flg=false;
		// Returns true only for the character now moving; when the destination is reached or
		// unset, the state returns to 2 so chr_mov_ctrl reads the next opcode.
		if (app.chr_mov_flg==1 && app.chr_mov_num==num)
		{
			if (app.chr_mov_x==-1 || app.chr_mov_y==-1 || 
				(app.chr_mov_x==app.gchr_x[num] && app.chr_mov_y==app.gchr_y[num]))
			{
				app.chr_mov_flg=2;
			}
			ret_flg=true;
		}
		return ret_flg;
	}

	//イベントメッセージ判定
	bool eve_msg_go_chk(gameSystem.GameLib app)
	{
		// The result goes to both map_msg_eve and scr_hensu[436].
		app.map_msg_eve = app.scr_hensu[436] = chk_event(app, 4, app.scr_hensu[460]);
		if (eve_msg_go_chk_sub(app, app.scr_hensu[436]))	//ID取得
		{
			return true;
		}
		return false;
	}
	bool eve_msg_go_chk_sub(gameSystem.GameLib app, short ev_num)
	{
		// 9999 means no event; in that case and when no script message matches the key,
		// scr_hensu[439] is set to 9999.
		if (ev_num!=9999)
		{
			int key=map_eve_msg_key_get(app, ev_num);	//IDからMESﾊﾟﾗﾒｰﾀｰ取得
			if(chk_scr_msg(app,app.scr_hensu[467],key)!=-1)
			{
				app.scr_hensu[439]=(short)key;
				scr_msg_clr(app);
				return true;
			}
		}
		app.scr_hensu[439]=9999;
		return false;
	}
	int map_eve_msg_key_get(gameSystem.GameLib app, int ev_num)
	{
		// The message key is the event number offset by 0x2710 (10000): event 5 gives key 10005.
		int key=0x2710+ev_num;
		return key;
	}


	void mes_chr_make_chk(gameSystem.GameLib app)
	{
		if (app.chrMakChk && app.scr_hensu[252]!=0)
		{
			if (scr_action_chk(app, app.scr_hensu[252],
				this.tbl_make_base[0], this.tbl_make_makFlg[0])>=0)
			{
				char_make_ctrl(app);
			}
			// The check is one-shot: chrMakChk is cleared even when scr_action_chk finds nothing.
			app.chrMakChk = false;
		}
	}


	//ワープ移動。
	void mes_worp_chk(gameSystem.GameLib app)
	{
		if(app.mes_worp_flg!=0)
		{
			// Map 207 or the current map warps in place; any other map goes through set_map_pos
			// with the stored position and sets scr_hensu[257] to 6.
			if((app.worpMap==207 || app.worpMap==app.mapNum) && app.scr_flg[1440]==0)
			{
				chara_worp(app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki);
				if(app.scr_flg[53]==2)
				{
					efe_set(app,11 /*炎*/,4 /*桃の炎*/,480,320,0);
					app.scr_flg[53]=0;
				}
				if(app.scr_hensu[271]!=-1)
				{
					map_bgm_req_set(app);
				}
			}
			else
			{
				set_map_pos(app,app.scr_hensu[421]);
				app.scr_hensu[257]=6;

				if(app.scr_flg[71]==0)
				{
					app.map_name_cancel=1;		
				}
				app.worp_name_bk=-1;
				app.worp_bit_bk=-1;
			}
			// The pending warp is cleared on both paths, so it runs at most once per request.
			app.mes_worp_flg=0;
		}
	}



	//スクリプトセットチェック
	bool flg_eve_sys_set_chk(gameSystem.GameLib app, int eve)
	{
		int i;
		bool	rtnflg = true;
		// Valid events are 0 to 169 (0xA9); out-of-range events are refused as well as listed
		// ones.
		if (eve >= 0x00 && eve < 0xAA)
		{
			int c = flg_eve_sys_set_cancel_tbl.Length;
			for (i=0;i<c;i++)
			{
				if (eve==flg_eve_sys_set_cancel_tbl[i])
				{
					rtnflg = false;
					break;
				}
			}
		}
		else
		{
			rtnflg = false;
		}
		return rtnflg;
	}
	void flg_eve_sys_set(gameSystem.GameLib app, int eve)
	{
		if (flg_eve_sys_set_chk(app,eve))
		{
			// Event flags start at scr_flg[230]: event 0x10 sets scr_flg[246].
			app.scr_flg[eve+0xE6]= 1;
		}
	}

	void txt_spd_chg(gameSystem.GameLib app)
	{
		// Values of sys_save[6] other than 0 and 1 leave scr_msg_cnt_add unchanged.
		if(app.sys_save[6]==1)
		{
			app.scr_msg_cnt_add=10;
		}
		else if(app.sys_save[6]==0)
		{
			app.scr_msg_cnt_add=5;
		}
	}



	//get_top_msg_idx top_msgのfor文動作用

	int get_top_msg_idx(gameSystem.GameLib app)
	{
		int i;
		int ret_tmp_idx=-1;
		for(i=0;i<30;i++)
		{
			// A slot is free when its first entry is 9999. The method returns -1 when all
			// 30 slots are taken.
			if(app.top_msg_tbl[i][0]==9999)
			{
				ret_tmp_idx=i;
				break;
			}
		}
		return ret_tmp_idx;
	}



	//↓ではT()で渡された文章の挿入を行うだけで、渡された文字配列から
	//	T()の文字列は抜いて、上記無限ループで文章挿入に回す
	int get_top_msg_idx2(gameSystem.GameLib app)
	{
		int i;
		int ret_tmp_idx=-1;
		for(i=0;i<30;i++)
		{
		   // A slot is free when its string is empty; -1 means all 30 slots hold text.
		   if(app.top_msg[i].Length<=0)
			{
				ret_tmp_idx=i;
				break;
			}
		}
		return ret_tmp_idx;
	}




	void del_msg_com(gameSystem.GameLib app, string msg)
	{
		int i;
		int ret_tmp_idx=0;
		int msg_len=0;
		string msg_tp = msg;
		int mj;
		int end_flg=0;

		msg_len=msg.Length;

		// Finds the first "T("; when there is none, i ends at msg_len and nothing is stored.
		for(i=0;i<msg_len;i++)
		{
		   if(msg_tp[i]=='T' && i+1<msg_len && msg_tp[i+1]=='(')
			{
				break;
			}
		}

		// Only the first ')' after the "T(" is used; the text after it goes to a free top_msg
		// slot. For example "abT(x)cd" stores "cd", and a ')' at the end stores an empty string.
		// No free slot means nothing is stored.
		for(;i<msg_len;i++)
		{
		   if(end_flg==0 && msg_tp[i]==')')
			{
			   mj=i+1;
			   if(i<msg_len)
				{
					ret_tmp_idx=get_top_msg_idx2(app);
				  if(ret_tmp_idx>=0)
					{
					  app.top_msg[ret_tmp_idx] = msg.Substring(mj);
					}
				}
				end_flg=1;
			}
		}
	}

	void del_msg_str(gameSystem.GameLib app, StringBuilder ret_msg, string msg)
	{
		int t_idx_start;
		int t_idx_end;
		
		// Appends the text up to and including the first ')' after "%T"; for example "Hi%T(1)rest"
		// appends "Hi%T(1)". Without ')', only the text before "%T" is appended; without "%T", the
		// whole message is.
		t_idx_start=msg.IndexOf("%T");
		if(t_idx_start>=0)
		{
			t_idx_end=msg.IndexOf(")",t_idx_start);
			if(t_idx_end>=0)
			{
				ret_msg.Append(msg.Substring(0,t_idx_end+1));
			}
			else
			{
				ret_msg.Append(msg.Substring(0,t_idx_start));
			}
		}
		else
		{
			ret_msg.Append(msg);
		}
	}

	//終了用
	//msg_tp:送られてきた文章。次に表示するかもしれないテキストの配置
	//ret_msg:保存用文章。%演算子以前のカレント文章を置く
	void del_com_str(gameSystem.GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, StringBuilder msg)
	{
		//設置
		var msg_len = msg.Length;

		//check
		for (var i=0;i<msg_len;i++)
		{
			//%なら文章代入せず置き換える
			if (msg[i]=='%')
			{
				// ret_msg gets only the text outside %…% pairs, while ret_msg2 gets the opening
				// '%' and the enclosed text but not the closing '%'. The outer loop's increment
				// skips that closing '%'. For example "ab%cd%ef" gives "abef" and "ab%cdef"; an
				// unclosed '%' sends the rest of the text to ret_msg2 only.
				ret_msg2.Append(msg[i]);
				i++;
				for (;i<msg_len;i++)
				{
					if (msg[i]=='%')
					{
						break;
					}
					ret_msg2.Append(msg[i]);
				}
			}
			else
			{
				//代入
				ret_msg.Append(msg[i]);
				ret_msg2.Append(msg[i]);
			}
		}
	}
}
