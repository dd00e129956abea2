/*
 * Builds, sorts and draws the weapon lists of a partial gameSystem, and adds the flick paging,
 * menu background and save menu setup that the menus use. wep_list_set and wep_list_set2 fill an
 * item list with indices of held weapons from scr_hensu[1860..2009] that the character can use,
 * placing optional extra rows such as 180+chr first. They then pass the range after those rows to
 * wep_sort_list. In each scr_hensu storage value the low byte is the item kind and the high byte
 * is the index passed to get_wep_param. menu_flick_chk starts a page flick in menu_pos_spd_x,
 * menu_flick_ctrl animates it each frame and moves the cursor when it ends, and menu_flick_init
 * clears that shared state.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Draws up to four slots of weapon param_idx in a row. Param 10+i gives the slot kind and 2+i
	/// gives its value. Modes 1 to 3 draw large panels and mode 1 also shows a bonus. Any other
	/// mode draws compact boxes 74 pixels apart.
	/// </summary>
	private void wep_option_draw( GameLib app, int x, int y, int param_idx, int mode, int rgb = 100 )
	{
		int i;
		int cnt = 0;
		int atk;
		int lv;
		int col_pos;
		int font_idx;
		// Horizontal step per slot, indexed by mode. Only modes 1 to 3 read it, and they all step
		// 166 pixels.
		int[] lv_ofs_tbl = { 78, 166, 166, 166, 78 };

		// The previous font and colour are kept here and restored at the end, so the caller's
		// drawing state is unchanged.
		font_idx = setFont( 0, 20 );
		col_pos = shared_data.now_col;
		__setColor( app, 0xffffff );
		// rgb 50 greys the text; in the compact layout the same rgb is also passed to the window
		// and icon draws.
		if( rgb == 50 )
		{
			__setColor( app, 0x949494 );
		}

		for( i = 0 ; i < 4 ; i++ )
		{
			atk = get_wep_param( app, param_idx, 10+i );
			// Outside mode 2, a kind of zero or below ends the row, so later slots are never
			// shown. Mode 2 goes on and labels them as empty.
			if( mode != 2 && atk <= 0 )		break;
			// Kind 22 ends the row in every mode.
			if( atk != 22 )
			{
				if( mode == 1 )
				{
					draw_ptn( app, 347, x+i*lv_ofs_tbl[mode],		y );
					draw_ptn( app, 353, x+i*lv_ofs_tbl[mode]+8,		y+30 );
					draw_ptn_sub( app, para_icon_tbl[atk-1],		x+15+i*lv_ofs_tbl[mode],	y+33, 70, 70, 0 );

					__setColor(app, 0x28434c);
					// Cap for value plus bonus. It is 100 by default and 25 for kinds 11, 20 and
					// 21.
					int lv_max = 100;
					if( atk == 11 || atk == 20 )
					{
						lv_max = 25;
					}
					else if( atk == 21 )
					{
						lv_max = 25;
					}

					string str = string.Format( "スロット{0}", get_str_large_num( app, (i+1), 1 ) );
					drawString_sub( app, str,							x+72+i*lv_ofs_tbl[mode],y+6,1 );

					__setColor(app, 0xffffff);
					lv = get_wep_param( app, param_idx, 2+i );
					draw_kazu_str_sub( app, lv, 1, x+55+12+i*lv_ofs_tbl[mode],	y+36,			0, 8, 10 );
					drawString_sub( app, "%", x+65+12+i*lv_ofs_tbl[mode],	y+36, 			8 );
					__setColor(app, 0xffff);
					// The bonus appears only when the slot is below its cap, and it is clipped so
					// value plus bonus never passes the cap. Example: value 90, bonus 20, cap 100
					// gives 110 > 100, so "+10" is shown.
					if( app.slot_param_lv[i] > 0 && lv < lv_max )
					{
						if( (app.slot_param_lv[i]+lv) > lv_max )
						{
							lv = lv_max - lv;
						}
						else
						{
							lv = app.slot_param_lv[i];
						}
						drawString_sub( app, "+",				x+99+i*lv_ofs_tbl[mode],	y+36, 			8 );
						draw_kazu_str_sub( app, lv, 1, x+119+i*lv_ofs_tbl[mode],			y+36, 			0, 8, 10 );
					}
				}
				else if( mode == 2 )
				{
					draw_ptn( app, 347, x+i*lv_ofs_tbl[mode],		y );
					draw_ptn( app, 353, x+i*lv_ofs_tbl[mode]+8,		y+30 );

					__setColor(app, 0x28434c);
					string str = string.Format( "スロット{0}", get_str_large_num( app, (i+1), 1 ) );
					drawString_sub( app, str,							x+72+i*lv_ofs_tbl[mode],y+6,1 );

					__setColor(app, 0xffffff);
					// Empty slots in mode 2 get a text label instead of an icon and number.
					if( atk > 0 ){
						draw_ptn_sub( app, para_icon_tbl[atk-1],			x+15+i*lv_ofs_tbl[mode],	y+33, 70, 70, 0 );
						lv = get_wep_param( app, param_idx, 2+i );
						draw_kazu_str_sub( app, lv, 1, x+55+12+i*lv_ofs_tbl[mode],	y+36,			0, 8, 10 );
						drawString_sub( app, "%", x+65+12+i*lv_ofs_tbl[mode],	y+36, 			8 );
					}
					else
					{
						drawString_sub(app, "空き", x+i*lv_ofs_tbl[mode]+8+63, y+36, 9);
					}
				}
				else if( mode == 3 )
				{
					draw_ptn( app, 347, x+i*lv_ofs_tbl[mode],		y );
					draw_ptn( app, 353, x+i*lv_ofs_tbl[mode]+8,		y+30 );

					__setColor(app, 0x28434c);
					string str = string.Format( "スロット{0}", get_str_large_num( app, (i+1), 1 ) );
					drawString_sub( app, str,							x+72+i*lv_ofs_tbl[mode],y+6,1 );

					__setColor(app, 0xffffff);
					draw_ptn_sub( app, para_icon_tbl[atk-1],			x+15+i*lv_ofs_tbl[mode],	y+33, 70, 70, 0 );
					lv = get_wep_param( app, param_idx, 2+i );
					draw_kazu_str_sub( app, lv, 1, x+55+12+i*lv_ofs_tbl[mode],	y+36,			0, 8, 10 );
					drawString_sub( app, "%", x+65+12+i*lv_ofs_tbl[mode],	y+36, 			8 );
				}
				else
				{
					window_draw( app, x+i*74, y, 68, 27, 16, 0, rgb );
					draw_ptn_sub2( app, para_icon_tbl[atk-1],			x+2+2+i*74,		y+2, 70, 70, 0, 100, rgb );
					draw_kazu_str_sub( app, get_wep_param( app, param_idx, 2+i ), 1, x+52+i*74,	y+2,			0, 8, 10 );
				}
			}
			else
			{
				break;
			}
		}
		__setColor(app, col_pos);
		setFont(0, font_idx );
	}
	/* ----------------------------------------------------------------------------
	 * 武器装備リスト
	 * @param
	 * @retval
	 * @note	武器リストを取得 mode<0:絞り込みなし それ以外:スロット種別で絞り込み
	 */
	private void wep_list_set2( GameLib app, int chr, int sel_list_idx, int mode )
	{
		// Fills app.shop_item_list and zeroes app.shop_price_list for app.mnuMax rows. The rows
		// are an optional 9999 row, an optional 180+chr unequip row, then storage indices.
		// start_idx ends up just past the extra rows, so sorting leaves them at the top.
		int	i;
		int	item_no;
		int	reg_cnt;
		int	wep_type;
		int	start_idx = 0;
		app.mnuMax = 0;
		
		/* 冒険者の証 */
		if( mode >= 0 )
		{
			if( get_have_item_num( app, 345, 0 ) > 0 )
			{	/* 冒険者の証の所持数を返す */
				// A value of 9999 marks this row as the special item entry rather than a storage
				// index.
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax++]=9999;
				start_idx = app.mnuMax;
			}
		}

		/* 外す */
		if( (sel_list_idx < 150) && (app.scr_hensu[675+chr]>=100) && (app.scr_hensu[675+chr]<180) )
		{
			// The unequip row needs a held weapon being compared (sel_list_idx below 150) and an
			// equip value of 100..179. When filtering, it also needs the equipped weapon (180+chr)
			// to pass the slot check at level 16.
			if( (mode < 0) || (chk_wep_slot_lv( app, 180+chr, mode, 16, sel_list_idx ) == true) )
			{
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax++]=(short)(180+chr);
				start_idx = app.mnuMax;
			}
		}
		/* 武器 */
		for( i=0 ; i<150 ; i++ )
		{
			// A held weapon is never listed against itself. When sel_list_idx is 180 or more, no
			// storage index is skipped.
			if( (sel_list_idx >= 180) || (sel_list_idx != i) )
			{
				// -1 marks an unused storage entry.
				if( app.scr_hensu[1860+i]!=-1 )
				{
					if( mode >= 0 )
					{
						if( chk_wep_slot_lv( app, i, mode, 16, sel_list_idx ) == false )		continue;
					}
					// Low byte plus 100 selects the item_dat_tbl row. Column 3 is a character
					// bitmask, so chr 2 needs bit value 4.
					item_no = (short)(app.scr_hensu[1860+i]&0xff)+100;
					wep_type=item_dat_tbl[item_no][3];
					if( (wep_type&(1<<chr))!=0 )
					{
						app.shop_price_list[app.mnuMax] = 0;
						app.shop_item_list[app.mnuMax++]=(short)(i);
					}
				}
			}
		}
		wep_sort_list( app, app.shop_item_list, start_idx, app.mnuMax );
	}
	/// <summary>
	/// Same list as wep_list_set2, but into app.have_item_list with no slot filter or
	/// self-exclusion. The unequip row also needs soubi_wep_chk_tbl[chr][0] to be zero, or
	/// scr_hensu at that index to reach soubi_wep_chk_tbl[chr][1].
	/// </summary>
	private void wep_list_set( GameLib app, int chr ){
		int	i;
		int	item_no;
		int	reg_cnt;
		int	wep_type;
		int	start_idx = 0;
		app.have_item_list_max=0;

		/* 外す */
		if( (app.scr_hensu[675+chr]>=100) && (app.scr_hensu[675+chr]<180) ){
			if( (soubi_wep_chk_tbl[chr][0] == 0) || (app.scr_hensu[soubi_wep_chk_tbl[chr][0]] >= soubi_wep_chk_tbl[chr][1]) ){
				app.have_item_list[app.have_item_list_max++]=(short)(180+chr);
				start_idx = 1;
			}
		}

		/* 武器 */
		for( i=0 ; i<150 ; i++ )
		{
			if( app.scr_hensu[1860+i]!=-1 )
			{
				item_no = (short)(app.scr_hensu[1860+i]&0xff)+100;
				wep_type=item_dat_tbl[item_no][3];
				if( (wep_type&(1<<chr))!=0 )
				{
					app.have_item_list[app.have_item_list_max++]=(short)(i);
				}
			}
		}
		wep_sort_list( app, app.have_item_list, start_idx, app.have_item_list_max );
	}
	/// <summary>
	/// Reorders list[start_idx..sort_max) in place. Entries are grouped by item kind with kinds
	/// ascending. Inside a group they are ordered ascending by slot count, then by attack (param
	/// 1).
	/// </summary>
	private void wep_sort_list( GameLib app, short[] list, int start_idx, int sort_max )
	{
		int i, n;
		int reg_cnt;
		int item;
		int list_idx;
		int slot_num;
		int wep_atk;
		int end_idx;
		int afirst_idx;
		int hcnt = 0;
		int[] item_no_tbl = new int[150];
		List<short> list2 = new List<short>(150);
		
		// Collects each distinct kind once into item_no_tbl[0..hcnt). The scan stops at a matching
		// cell or at the first unused cell hcnt, where the new kind is appended.
		for( i = start_idx ; i < sort_max ; i++ )
		{
			for( n = 0 ; n < 150 ; n++ )
			{
				if( n == hcnt )
				{
				}
				else if( item_no_tbl[n] != (short)(app.scr_hensu[1860+list[i]]&0xff) )
				{
					continue;
				}
				if( n == hcnt )
				{
					item_no_tbl[n] = (short)(app.scr_hensu[1860+list[i]]&0xff);
					hcnt++;
				}
				break;
			}
		}
		// Exchange sort putting the distinct kinds in ascending order.
		for( i = 0 ; i < hcnt ; i++ )
		{
			for( n = i+1 ; n < hcnt ; n++ )
			{
				if( item_no_tbl[i] > item_no_tbl[n] )
				{
					reg_cnt = item_no_tbl[i];
					item_no_tbl[i] = item_no_tbl[n];
					item_no_tbl[n] = reg_cnt;
				}
			}
		}
		// Inserts each entry into list2. Entries of a kind are only added at the end, for the
		// first one, or inside that kind's span, so each group stays contiguous.
		for( i = start_idx ; i < sort_max ; i++ )
		{
			item = (short)(app.scr_hensu[1860+list[i]]&0xff);
			end_idx = list2.FindLastIndex( delegate(short list_idx2){
			    return (short)(app.scr_hensu[1860+list_idx2]&0xff) == item;
			});
			if( end_idx == -1 )
			{
				list2.Add(list[i]);
			}
			else
			{
				slot_num = get_wep_slot_num( app,(short)(app.scr_hensu[1860+list[i]]>>8&0xff) );
				wep_atk = get_wep_param( app, (short)(app.scr_hensu[1860+list[i]]>>8&0xff), 1 );
				afirst_idx = list2.FindIndex( delegate(short list_idx2){
					return (short)(app.scr_hensu[1860+list_idx2]&0xff) == item;
				});
				// Scans the group from its end for the last entry smaller than the new one and
				// inserts after it. Example: slot counts [1,3] plus a new 2 becomes [1,2,3]. An
				// entry equal to the new one is passed over, so the new entry lands before earlier
				// equals.
				for( n = end_idx ; n >= afirst_idx ; n-- )
				{
					reg_cnt = get_wep_slot_num( app,(short)(app.scr_hensu[1860+list2[n]]>>8&0xff) );
					if( slot_num >reg_cnt ||( slot_num == reg_cnt && wep_atk > get_wep_param( app, (short)(app.scr_hensu[1860+list2[n]]>>8&0xff), 1 ) ))
					{
						list2.Insert(n+1,list[i]);
						break;
					}
				}
				// When no entry in the group is smaller, the new entry becomes the group's first.
				if( n < afirst_idx )
				{
					list2.Insert(afirst_idx,list[i]);
				}
			}
		}

		// Copies the groups back from start_idx in ascending kind order, one kind after another.
		n = 0;
		for( i = 0 ; i < hcnt ; i++ )
		{
			end_idx = list2.FindIndex( delegate(short list_idx2){
				return (short)(app.scr_hensu[1860+list_idx2]&0xff) == item_no_tbl[i];
			});
			if( end_idx >= 0 )
			{
				// The Count check stops the copy when a group runs to the end of list2.
				while(list2.Count > end_idx && (short)(app.scr_hensu[1860+list2[end_idx]]&0xff) == item_no_tbl[i])
				{	/* 元のlistに書き込み後インクリメントする */
					list[start_idx+n++]=list2[end_idx++];
				}
			}
		}
	}
	/* ----------------------------------------------------------------------------
	 * カスタムショップリスト
	 * @param
	 * @retval
	 * @note	カスタムショップリストを取得
	 */
	private void custom_item_list_set( GameLib app, int mode )
	{
		app.mnuMax = 0;
		if( mode == 0 )
		{
		}
		else if( mode == 1 )
		{
		}
	}

	/// <summary>
	/// Integer cost curve. atk 100 gives 100*100/100 = 100, atk 200 gives 200*150/100 = 300, and
	/// atk 5 gives 5*52/100 = 2. Results are capped at 999.
	/// </summary>
	private int get_wep_next_exp( int atk )
	{
		int atk_next = 50 + atk/2;
		int next_exp = (atk * atk_next)/100;
		if( next_exp > 999 )		next_exp = 999;
		return next_exp;
	}

	private int get_equ_wep_next_exp( GameLib app, int chr )
	{
		// These overloads only differ in how the attack is read: equipped or held weapon, with or
		// without add_lv.
		int		wep_atk = get_equ_wep_atk( app, chr, 3 );
		return get_wep_next_exp( wep_atk );
	}
	private int get_equ_wep_next_exp( GameLib app, int chr, int add_lv )
	{
		int		wep_atk = get_equ_wep_atk( app, chr, 3, add_lv );
		return get_wep_next_exp( wep_atk );
	}
	private int get_have_wep_next_exp( GameLib app, int list_idx )
	{
		int		wep_atk = get_have_wep_atk( app, list_idx, 3 );
		return get_wep_next_exp( wep_atk );
	}
	private int get_have_wep_next_exp( GameLib app, int list_idx, int add_lv )
	{
		int		wep_atk = get_have_wep_atk( app, list_idx, 3, add_lv );
		return get_wep_next_exp( wep_atk );
	}
	private bool chk_wep_lv_max( GameLib app, int list_idx, int mode )
	{
		int		item_no;
		bool	ret = false;

		// Indices 180 and above stand for the equipped weapon of character list_idx-180 and are
		// read from scr_hensu[1855+...]. Other indices use the high byte of the storage value.
		if( list_idx >= 180 )
		{
			item_no = app.scr_hensu[1855 + list_idx - 180];
		}else{
			item_no = (short)(app.scr_hensu[1860+list_idx]>>8)&0xff;
		}

		// Only mode 1 can return true, when attack param 1 has reached 999.
		if( mode == 1 )
		{	// 攻撃
			if( get_wep_param( app, item_no, 1 ) >= 999 )		ret = true;
		}
		else if( (mode >= 2) && (mode <= 5) )
		{	// 新スロット
		}

		return ret;
	}
	/// <summary>
	/// Returns true when the weapon has a slot of slot_type at level lv or higher and
	/// chk_have_wep_slot reports that kind as not on sel_list_idx. The weapon is resolved the same
	/// way as in chk_wep_lv_max.
	/// </summary>
	private bool chk_wep_slot_lv( GameLib app, int list_idx, int slot_type, int lv, int sel_list_idx )
	{
		int		slot;
		int		have_ct;
		int		item_no;
		bool	ret = false;

		if( list_idx >= 180 )
		{
			item_no = app.scr_hensu[1855 + list_idx - 180];
		}else{
			item_no = (short)(app.scr_hensu[1860+list_idx]>>8)&0xff;
		}

		// slot_type 0 accepts any kind except 22 or zero and below. It takes the first slot that
		// is high enough and whose kind sel_list_idx lacks.
		if( slot_type == 0 )
		{	// 全スロット
			for( have_ct = 0 ; have_ct < 4 ; have_ct++ )
			{
				slot = get_wep_param( app, item_no, 10+have_ct );
				if( (slot <= 0) || (slot == 22) )		continue;
				if( get_wep_param( app, item_no, 2+have_ct ) >= lv )
				{
					ret = true;
					if( chk_have_wep_slot( app, sel_list_idx, slot ) == true )
					{
						ret = false;
					}
					else
					{
						break;
					}
				}
			}
		}
		else
		{
			// For a given kind, the first matching slot at the level decides. The result is then
			// dropped if sel_list_idx already has that kind.
			for( have_ct = 0 ; have_ct < 4 ; have_ct++ )
			{
				if( (get_wep_param( app, item_no, 10+have_ct ) == slot_type) && (get_wep_param( app, item_no, 2+have_ct ) >= lv) )
				{
					ret = true;
					break;
				}
			}
			if( (ret == true) &&( chk_have_wep_slot( app, sel_list_idx, slot_type ) == true ))
			{
				ret = false;
			}
		}
		return ret;
	}
//----------------------------------------------------------------------------
	private int get_now_wep_have_max( GameLib app )
	{
		// Base 90, plus 10 per held item 354, minus 1 for each of the four characters whose
		// soubi_wep_chk_tbl condition is unmet. The result is capped at the 150 storage entries.
		// Example: 3 items and one unmet condition gives 119.
		int		ret = 90;
		int		i;
		ret += get_have_item_num( app, 354, 0 )*10;		/* 倉庫強化 */
		for( i = 0 ; i < 4 ; i++ )
		{
			if( (soubi_wep_chk_tbl[i][0]!=0) && (app.scr_hensu[soubi_wep_chk_tbl[i][0]]<soubi_wep_chk_tbl[i][1]) )	ret--;
		}
		if( ret > 150 )		ret = 150;

		return ret;
	}
//----------------------------------------------------------------------------
	/* ----------------------------------------------------------------------------
	 * フリック処理チェック
	 * @param
	 * @retval	0:フリックなし　1:フリック中　2:最後尾で下スワイプ　3:先頭で上スワイプ
	 * @note	改ページ用
	 */
	private int menu_flick_chk( GameLib app, int sel, int max )
	{
		int i, ret;
		int x1, y1, x2, y2, ec;
		int flick_ret = 0;

		// Input is read only while no flick is running. During a flick the function returns 1
		// without touching drag state.
		if( app.menu_pos_spd_x == 0 )
		{
			ret = drag_ctrl( 0, out x1, out y1, out x2, out y2, out ec, true, 15, 6);
			// Codes 0 and 19 reset the offset without starting a flick.
			if( (ret == 0) || (ret == 19) )
			{
				app.menu_pos_add_x = 0;
			}
			else
			{
				// With max at zero or below, a swipe does nothing and the function returns 0.
				if( max <= 0 )
				{
				}
				else
				{
					if( (ret >= 10) && (ret <= 13) )
					{	/* 下スワイプ */
						if( sel == max )
						{	/* 最後尾で一回 */
							flick_ret = 2;
						}
						else
						{
							app.menu_pos_add_x = 0;
							// The sign of menu_pos_spd_x sets the direction for menu_flick_ctrl:
							// -1 moves sel forward by add and +1 moves it back.
							app.menu_pos_spd_x = -1;
							flick_ret=1;
						}
					}
					else if( (ret >= 2) && (ret <= 5) )
					{	/* 上スワイプ */
						if( sel == 0 )
						{
							flick_ret = 3;
						}
						else
						{
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 1;
							flick_ret=1;
						}
					}
				}
			}
		}
		else
		{
			flick_ret=1;
		}

		return flick_ret;
	}
	/* ----------------------------------------------------------------------------
	 * フリック処理
	 * @param
	 * @retval
	 * @note	改ページ用
	 */
	private int menu_flick_ctrl( GameLib app, ref int sel, int add )
	{
		int i, ret;
		int x1,y1,x2,y2,ex,ey;
		int trg;
		int ran;
		int ret_flick = 0;


		if( app.menu_pos_spd_x != 0 )
		{
			// Each frame the offset moves 85% of the remaining distance toward 960*spd, clamped to
			// 100 per frame. Example: spd -1 and offset 0 gives remaining -960, so the step is
			// clamped to -100.
			int mod_flick_spd_y = 960*app.menu_pos_spd_x - app.menu_pos_add_x;
			int adv_spd = (mod_flick_spd_y*85)/100;
			if( adv_spd > 100 ){
				adv_spd = 100;															/* 最大速度の設定 */
			} else if( adv_spd < -100 ){
				adv_spd = -100;															/* 最大速度の設定 */
			}
			app.menu_pos_add_x += adv_spd;
			// The end test uses the distance from before this frame's step. Example: offset -950
			// gives remaining -10 and only steps -8. Next frame the remaining -2 ends the flick
			// and sel becomes sel + add.
			if( ((app.menu_pos_spd_x < 0) && (mod_flick_spd_y > -10)) || ((app.menu_pos_spd_x > 0) && (mod_flick_spd_y < 10)) )	// ver1.05：攻略本の行送りにゆらぎ発生を解除するため unityに合わせた
			{
				sel -= (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				ret_flick = 1;
			}
		}

		return ret_flick;
	}
	private void menu_flick_set( GameLib app, int jump_idx, int idx_start, int disp_max, int loop )
	{
		// Target index is page number times page size, for example 2*5 = 10. If it lies after
		// idx_start the flick runs forward, and a nonzero loop reverses the direction.
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if( app.menu_flick_jump_idx > idx_start )
		{
			if( loop == 0 )
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		}
		else
		{
			if( loop == 0 )
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
		}
	}
	private void menu_flick_init(GameLib app){
		// Zero speed lets menu_flick_chk read input again on its next call. Both jump fields are
		// set to -1.
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}
//----------------------------------------------------------------------------
	private void draw_menu_back(GameLib app){
		// Draws the background sprite, then starts the particle object on the first call where it
		// is inactive and the wait counter is zero. Otherwise it counts the wait down by one per
		// call.
		SprReqSub(shared_data.all_img[(int)SYSIMG.MENU_BK], -(6), -(6), -1, -1,-1, -1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
		if( (app.menu_bk_efe_obj != null) && (app.menu_bk_efe_obj.activeSelf == false) && (app.menu_bk_efe_wait == 0) )
		{
			int i,max;
			Vector3 pos;
			Transform[] tr_tbl;

			app.menu_bk_efe_obj.SetActive(true);
			app.menu_bk_efe_obj.layer = cam_layer;

			pos = app.menu_bk_efe_obj.transform.position;
			// Centres the effect at (480,320) plus the screen offset, then puts the object and all
			// its children on cam_layer so that camera draws them.
			pos.x = 480 + screen_ofx;
			pos.y = 320 + screen_ofy;
			app.menu_bk_efe_obj.transform.position = pos;

			tr_tbl = app.menu_bk_efe_obj.GetComponentsInChildren<Transform>();
			for( i = 0, max = tr_tbl.Length ; i < max ; i++ )
			{
				tr_tbl[i].gameObject.layer = cam_layer;
			}

			ParticleSystem ps = app.menu_bk_efe_obj.GetComponent<ParticleSystem>();
			// Pre-runs 12 seconds, including children and restarting first, so the effect appears
			// already running.
			ps.Simulate(12f,true,true);
			ps.Play();
		}
		else if( app.menu_bk_efe_wait != 0 )
		{
			app.menu_bk_efe_wait--;
		}
		// Flushes the queued requests and restarts drawing with the zoom of cam_layer.
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);
	}
	private void title_menu_back(GameLib app)
	{
		// The background is drawn while menu_act_time is nonzero or until title_menu_end_flg is
		// set.
		if( (app.menu_act_time != 0) || (app.title_menu_end_flg == 0) )
		{
			draw_menu_back(app);
		}
	}
	/* ----------------------------------------------------------------------------
	 * セーブメニュー初期化
	 * @param
	 * @retval
	 * @note
	 */
	private void menu_save_init( GameLib app )
	{
		int		sv_num;
		int		wld;
		int		cnt;
		int		i;

		app.sftKeyChg=3;
		// Copies the selection state into the bk_ fields before the save menu changes it.
		app.bk_selNum=app.selNum;
		app.bk_selVec=app.selVec;
		app.bk_selMax=app.selMax;
		app.bk_selXlen=app.selXlen;
		app.bk_selLoopMode=app.selLoopMode;

		app.selSys = 0;
		// The cursor starts at the slot stored in sys_save[4].
		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = app.menu_csr;

		save_item_make( app );

		push_btn_mode_init( app );

		Iimage_free(52);
		Iimage_free(53);
		Iimage_free(54);

		// Loads images for the values at 122 to 124 of the selected save data and keeps those
		// values in menu_save_otomo_img_keep.
		menu_mbup_img_set( app, app.sav_tmp_dat[app.menu_csr][122], 0 );
		menu_mbup_img_set( app, app.sav_tmp_dat[app.menu_csr][123], 1 );
		menu_mbup_img_set( app, app.sav_tmp_dat[app.menu_csr][124], 2 );

		app.menu_save_otomo_img_keep[0] = app.sav_tmp_dat[app.menu_csr][122];
		app.menu_save_otomo_img_keep[1] = app.sav_tmp_dat[app.menu_csr][123];
		app.menu_save_otomo_img_keep[2] = app.sav_tmp_dat[app.menu_csr][124];

		// With title_jump at 0 the save menu's control, draw and return handlers are pushed;
		// otherwise gamPha is set to 25.
		if( app.title_jump==0 ){
			add_menu( menu_save_ctrl, menu_save_draw, menu_save_ret );
			app.sub_cock_draw_cancel_flg = 1;		/* メニューの動きに合わせるためサブコックの描画を止める */
			app.save_admob_req_flg = 0;
			app.save_admob_req_flg = 1;
		} else {
			app.sftKeyChg2=0;
			app.gamPha=25;
		}
		
		// Either flag forces sftKeyChg to 9 and clears sftKeyChg2, overriding the values set
		// above.
		if( app.clr_save_flg != 0 ){
			app.sftKeyChg=9;
			app.sftKeyChg2=0;
		}
		if( app.taiken_save_flg != 0 ){
			app.sftKeyChg=9;
			app.sftKeyChg2=0;
		}

		app.save_admob_req_wait=0;
		
		app.genCnt=0;
		app.genFlg=0;

		app.selGrp=1;
		app.genCnt2=0;
		app.selEqu=3;
		app.selEqu=5;
		// A cursor at or past selEqu (5 at this point) goes back to slot 0.
		if( app.menu_csr >= app.selEqu )	app.menu_csr=0;
		
		menu_flick_init(app);
		
		page_window_touch_init(app);
		
		app.sys_menu_pha=25;
	}

}
