//---------------------------------------------------------------------
// ゲーム内部システム系統
//---------------------------------------------------------------------
public partial class gameSystem {

	/// <summary>
	/// Draws one menu icon at (x,y) and, when key_req is nonzero, registers its touch area through
	/// sys_key_req. Items 0/3, 35, 2, 5, 8/9 and 1 each have their own branch, and every other item
	/// uses the table-driven branch. When the tap scale sc differs from 100, the image is shifted
	/// by half the size change so it stays centred in its unscaled box.
	/// </summary>
	private void menu_ckpt_item_draw(gameSystem.GameLib app,int menu_item,int x,int y,int menu_item_type,int menu_item_sel,int key_req)
	{
		// Indexed by menu_item_type; a negative entry means no base pattern is drawn, and every
		// entry here is -1.
		int[] org_ptn = {-1,-1,-1,-1,-1,-1};
		// Rows are indexed by menu_item. Columns 0 and 1 give the pattern for menu_item_sel bit 0
		// clear or set. Column 2 is an index into sftKeyTbl for a caption, with -1 meaning none.
		// The dedicated branches read only column 0.
		int[][]menu_bup_ptn = 
		{	// 通常,  タップ時
			new int[]{ -1,    -1,    3 },
			new int[]{ -1,    -1,   -1 },
			new int[]{ 304,   304,   -1 },
			new int[]{ -1,    -1,   -1 },
			new int[]{ -1,    -1,   -1 },
			new int[]{ 71,    71,    41 },
			new int[]{ 242,   242,   -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ 70,    70,    12 },
			new int[]{ 61,    61,    13 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
			new int[]{ -1,    -1,    -1 },
		};
		int cock,ptnx,ptny;
		int wait=100;
		int sc=100;
		int ofsptn=0;
		int ofs=0;
		
		
		// In both halves wait ends up equal to app.cock_draw_alpha; in the second half a value of
		// 100 leaves the initial 100 in place.
		if( app.cock_half_wait < 40 )
		{
			// 点滅が半分まで行っていなければ
			wait = app.cock_draw_alpha;
		}
		else
		{
			// 半分以降なら
			if( app.cock_draw_alpha != 100 ){
				wait = app.cock_draw_alpha;
			}
		}
		
		// 透明度を設定値で補正
		wait = wait * app.sys_save[141] / 100;
		// スケール計算
		sc = get_tap_icon_scale(app,sc,key_req);
		// 拡大縮小した時のメニューアイコンの左上位置矯正
		
		
		if( menu_item == 0 || menu_item == 3 )
		{
			// While soft_key_ret_hide is nonzero, items 0 and 3 draw nothing and register no key.
			if( app.soft_key_ret_hide == 0 ){
				if( sc != 100 )
				{
					ptnx = get_ptn_width(app,69);
					ptny = get_ptn_height(app,69);
					// Centring offset: for width 80 and sc 90, ofsptn = (80 - 72)/2 = 4. When sc
					// is above 100 the offset goes negative and the larger image spreads out on
					// both sides.
					ofsptn = ( ptnx - ptnx*sc/100 )/2;
					ofs  = ( ptny - ptny*sc/100 ) /2;
				}
				
				// This branch passes 100 in the alpha slot where other branches pass wait, so it
				// does not follow the blink value or the sys_save[141] setting.
				cock = 100;
				draw_ptn_sub2(app,69,
					x+ofsptn,y+ofs,sc,sc,0,100,cock,0,0,0,0,0,0);

				// The key area uses the unscaled pattern size at the unshifted (x,y), so it does
				// not change with the tap scale.
				ptnx = get_ptn_width(app,69);
				ptny = get_ptn_height(app,69);
				if( key_req != 0 )
				{
					sys_key_req(key_req,x,y,ptnx,ptny,1,2);
				}
			}
		}
		else if( menu_item == 35 )
		{
			if( sc != 100 )
			{
				ptnx = get_ptn_width(app,242);
				ptny = get_ptn_height(app,242);
				ofsptn = ( ptnx - ptnx*sc/100 ) / 2;
				ofs  = ( ptny - ptny*sc/100 ) / 2;
			}
			
			// キー位置指定があるか
			if( key_req != 0 )
			{
				// The two cases differ only in the argument after wait: 100 with a key request, 50
				// without.
				draw_ptn_sub2(app,242,x+10+ofsptn,y+10+ofs,sc,sc,0,wait,100,0,0,0,0,0,0);
				// The touch rectangle is a fixed 90x90 starting 20 pixels left of x, independent
				// of the pattern size and scale.
				sys_key_req(key_req,x-20,y,90,90,1,2);
			}
			else
			{
				draw_ptn_sub2(app,242,x+10+ofsptn,y+10+ofs,sc,sc,0,wait,50,0,0,0,0,0,0);
			}
		}
		else if( menu_item == 2 ){
			if( sc != 100 )
			{
				ptnx = get_ptn_width(app,menu_bup_ptn[menu_item][0]);
				ptny = get_ptn_height(app,menu_bup_ptn[menu_item][0]);
				ofsptn = ( ptnx - ptnx*sc/100 ) / 2;
				ofs  = ( ptny - ptny*sc/100 ) / 2;
			}
			draw_ptn_sub2(app,menu_bup_ptn[menu_item][0],x+10+ofsptn,y+10+ofs,sc,sc,0,wait,100,0,0,0,0,0,0);
			if( key_req != 0 )
			{
				sys_key_req(key_req,x-20,y,90,90,1,2);
			}
		}
		else if( menu_item == 5 )
		{
			if( sc != 100 )
			{
				ptnx = get_ptn_width(app,menu_bup_ptn[menu_item][0]);
				ptny = get_ptn_height(app,menu_bup_ptn[menu_item][0]);
				ofsptn = ( ptnx - ptnx*sc/100 ) / 2;
				ofs  = ( ptny - ptny*sc/100 ) / 2;
			}
			// The alpha here comes only from the setting percent, 100*sys_save[141]/100, so this
			// icon does not follow the blink value in wait.
			draw_ptn_sub2(app,menu_bup_ptn[menu_item][0],x+ofsptn,y+ofs,sc,sc,0,100*app.sys_save[141]/100,100,0,0,0,0,0,0);
			if( key_req != 0 )
			{
				sys_key_req(key_req,x,y,90,90,1,2);
			}
		}
		else if( menu_item == 9 || menu_item == 8 )
		{
			// Items 8 and 9 are always drawn at 100 percent with no centring offset, and their key
			// area is the exact pattern size.
			draw_ptn_sub2(app,menu_bup_ptn[menu_item][0],x,y,100,100,0,wait,100,0,0,0,0,0,0);
			if( key_req != 0 )
			{
				sys_key_req(key_req,x,y,get_ptn_width(app,menu_bup_ptn[menu_item][0]),get_ptn_height(app,menu_bup_ptn[menu_item][0]),1,2);
			}
		}
		else if( menu_item != 1 )
		{
			// pw and ph stay 0 when neither pattern is drawn, so sys_key_req then receives a
			// zero-size area.
			int pw=0;
			int ph=0;
			
			if( org_ptn[menu_item_type] >= 0 )
			{
				draw_ptn(app,org_ptn[menu_item_type],x,y);
				
				pw = get_ptn_width(app,org_ptn[menu_item_type]);
				ph = get_ptn_height(app,org_ptn[menu_item_type]);
			}
			
			// Only bit 0 of menu_item_sel matters; it selects column 0 or column 1 of the row.
			if( menu_bup_ptn[menu_item][menu_item_sel&0x01] >= 0 )
			{
				draw_ptn(app,
					menu_bup_ptn[menu_item][menu_item_sel&0x01],
					x,y);
				
				// The caption is drawn only when the selected pattern exists and column 2 is
				// non-negative, in white at (x+50, y+28).
				if( menu_bup_ptn[menu_item][2] >= 0 )
				{
					__setColor(app,0xFFFFFF);
					setHutiColor(app,0);
					drawString_sub(app,sftKeyTbl[menu_bup_ptn[menu_item][2]],
					x+50,
					y+28,
					9);
				}
				// When both the base and the row pattern are drawn, the row pattern's size
				// replaces the base size for the key area.
				pw = get_ptn_width(app,menu_bup_ptn[menu_item][menu_item_sel&0x01]);
				ph = get_ptn_height(app,menu_bup_ptn[menu_item][menu_item_sel&0x01]);
			}
			
			if( key_req != 0 )
			{
				sys_key_req(key_req,x,y,pw,ph,1,2);
			}
		}
		else
		{
			if( sc != 100 )
			{
				// Item 1 draws pattern 421 at 66 percent of sc, so with sc 100 the drawing scale
				// is 66. The centring offset is worked out from that reduced size.
				ptnx = get_ptn_width(app,421)*66/100;
				ptny = get_ptn_height(app,421)*66/100;
				ofsptn = ( ptnx - ptnx*sc/100 ) /2;
				ofs  = ( ptny - ptny*sc/100 ) /2;
			}
			
			draw_ptn_sub2(app,421,x+10+ofsptn,y+10+ofs,sc*66/100,sc*66/100,0,wait,100,0,0,0,0,0,0);
			// Pattern 356 is drawn at (+41,+39) over the icon only while one of the three checks
			// reports something. Otherwise quest_clear_reset runs every time this branch is drawn.
			if( trophy_jyouken_clear_chk(app) != 0 ||
				farm_syuukaku_chk(app) != 0 || 
				SubQuestClearCheck(app) )
			{
				if( sc != 100 )
				{
					ptnx = get_ptn_width(app,356);
					ptny = get_ptn_height(app,356);
					ofsptn = ( ptnx - ptnx*sc/100 ) /2;
					ofs  = ( ptny - ptny*sc/100 ) /2;
				}
				draw_ptn_sub2(app,356,x+10+ofsptn+41,y+10+ofs+39,sc,sc,0,wait,100,0,0,0,0,0,0);
			}
			else
			{
				quest_clear_reset(app);
			}
			// This branch always registers key 8 with a fixed 90x90 area and does not look at
			// key_req.
			sys_key_req(8,x-20,y,90,90,1,2);
		}
	}
	
	/// <summary>
	/// all_ptn holds four ints per pattern, with the width at offset 2; for example ptn 69 reads
	/// all_ptn[278]. Returns 0 when the pattern's entry in shared_data.all_img, found through
	/// all_idx, is -1.
	/// </summary>
	private int get_ptn_width( gameSystem.GameLib app, int ptn )
	{
		int pt  = ptn*4;
		int idx = app.all_idx[ptn];
		if( shared_data.all_img[idx] == -1 ){
			return 0;
		}
		
		return app.all_ptn[pt+2];
	}
	
	/// <summary>
	/// Same layout and rule as get_ptn_width, with the height read at offset 3.
	/// </summary>
	private int get_ptn_height( gameSystem.GameLib app, int ptn )
	{
		int pt  = ptn*4;
		int idx = app.all_idx[ptn];
		if( shared_data.all_img[idx] == -1 )
			return 0;
		
		return app.all_ptn[pt+3];
	}
	
	/// <summary>
	/// Draws a window's drop shadow moved 3 pixels right and down. Pattern 382 is stretched along
	/// the right edge by new_sy, 384 along the bottom edge by new_sx, and 381, 383 and 385 are
	/// drawn unscaled at the corners.
	/// </summary>
	private void draw_win_kage( gameSystem.GameLib app, int x, int y, int wh, int ht)
	{
		// Fixed-point step: the half-span is scaled by 65535, then turned into a percent below.
		// For wh-40 = 41, sx = 1343467 and new_sx = (134346700+58982)/65535 = 2050. The
		// int math stays in range only while wh-40 is below about 655.
		int sx = ((wh-40)*65535)/2;
		int sy = ((ht-40)*65535)/2;
		
		int new_sx = (sx*100+58982)/65535;
		int new_sy = (sy*100+58982)/65535;
		
		// The edge strips begin 20+3 in from the top or left, and the corner pieces sit at wh-20
		// and ht-20, all shifted by the same 3 pixels.
		draw_ptn_sub(app,382,x+wh-20+3,y+20+3,100,new_sy,0);
		draw_ptn_sub(app,384,x+20+3,y+ht-20+3,new_sx,100,0);
		draw_ptn(app     ,381,x+wh-20+3,y+3   );
		draw_ptn(app     ,383,x  +3   ,y+ht-20+3);
		draw_ptn(app     ,385,x+wh-20+3,y+ht-20+3);
	}

	/// <summary>
	/// Draws a window with its shadow, unless mode is 0x2000, and registers its key. It returns 3
	/// while the key is held but was not newly triggered this frame (joy bit set, joyTrg bit
	/// clear), so the window is drawn 3 pixels lower-right as a pressed look. Callers can shift
	/// their content by the returned amount.
	/// </summary>
	private int draw_win_cur_area(gameSystem.GameLib app, int x,int y,int wh,int ht, int mode,int key_req)
	{
		// 影絵
		int ofs=0;
		if( mode != 0x2000 ){
			draw_win_kage(app,x,y,wh,ht);
		}
		// 1L is used so that key numbers above 31 still address a bit of the long joy and joyTrg
		// masks.
		if( key_req != 0 && ( app.joyTrg & (1L<<(key_req)) ) == 0 && ( app.joy & (1L<<(key_req)) ) != 0 ){
			ofs=3;
		}
		window_draw(app,x+ofs,y+ofs,wh,ht,mode,100,100);
		if( key_req != 0 ){
			
			// sys_key_req_hosei_flg is cleared only around this registration and then set to 1,
			// whatever its earlier value was.
			app.sys_key_req_hosei_flg=0;
			sys_key_req(key_req,x,y,wh,ht,1,2);
			app.sys_key_req_hosei_flg=1;
		}
		return ofs;
	}

	/// <summary>
	/// Same as the overload above, but col and rgb_alpha are passed to window_draw in place of the
	/// fixed 100, 100.
	/// </summary>
	private int draw_win_cur_area(gameSystem.GameLib app, int x,int y,int wh,int ht, int mode, int col,int rgb_alpha,int key_req)
	{
		// 影絵
		int ofs=0;
		if( mode != 0x2000){
			draw_win_kage(app,x,y,wh,ht);
		}
		if( key_req != 0 && ( app.joyTrg & (1L<<(key_req)) ) == 0 && ( app.joy & (1L<<(key_req)) ) != 0 ){
			ofs=3;
		}
		window_draw(app,x+ofs,y+ofs,wh,ht,mode,col,rgb_alpha);
		if( key_req != 0 ){
			app.sys_key_req_hosei_flg=0;
			sys_key_req(key_req,x,y,wh,ht,1,2);
			app.sys_key_req_hosei_flg=1;
		}
		return ofs;
	}
	
	/// <summary>
	/// Same again, except the touch area is moved by key_ofsx and key_ofsy while the window and
	/// shadow stay at (x,y).
	/// </summary>
	private int draw_win_cur_area(gameSystem.GameLib app, int x,int y,int wh,int ht,
		int key_ofsx,int key_ofsy, int mode, int col,int rgb_alpha,int key_req)
	{
		// 影絵
		int ofs=0;
		if( mode != 0x2000){
			draw_win_kage(app,x,y,wh,ht);
		}
		if( key_req != 0 && ( app.joyTrg & (1L<<(key_req)) ) == 0 && ( app.joy & (1L<<(key_req)) ) != 0 ){
			ofs=3;
		}
		window_draw(app,x+ofs,y+ofs,wh,ht,mode,col,rgb_alpha);
		if( key_req != 0 ){
			app.sys_key_req_hosei_flg=0;
			sys_key_req(key_req,x+key_ofsx,y+key_ofsy,wh,ht,1,2);
			app.sys_key_req_hosei_flg=1;
		}
		return ofs;
	}
	
	
	/// <summary>
	/// Returns the index of the first sc_key_tbl entry that shares any bit with key, or -1 if none
	/// does. When several bits are set, the lowest table index wins.
	/// </summary>
	private int get_sc_key_idx( long key )
	{
		int i;
		int  idx=-1;
		for( i = 0 ; i < sc_key_tbl.Length ; i++ ){
			if( ( key & sc_key_tbl[i]) != 0 ){
				idx = i; break;
			}
		}
		return idx;
	}
	
	private long tap_key_get(int keySta, int keyCnt){
	
		// Key numbers start at 14 here, so key 14 maps to sc_key_tbl[0]. For keySta 16 and keyCnt
		// 3, entries 2 to 4 are ORed together.
		keySta = keySta-14;
		
		long key_im = 0;
		for( int i = keySta ; i < keySta + keyCnt ; i++)
		{
			key_im |= sc_key_tbl[i];
		}
		
		return key_im;
	}
	
	private int get_tap_key_idx(long trg, int keySta,int keyCnt){
		
		// Masks trg to the bits of the range and turns the table index into a position within the
		// range. For keySta 16 and a hit at table index 3, the result is 3-2 = 1.
		int idx = get_sc_key_idx( trg & tap_key_get(keySta,keyCnt) ) - (keySta-14);
		return idx;
	}
	
	// type:0 通常 type:1 大
	private int get_sys_image_size(int idx,int size_flg)
	{
		// image_file_size holds two entries per image, normal then large. Only size_flg 1 picks
		// the large entry; any other value picks the normal one.
		int sizeAdd = 0 ;
		if( size_flg == 1 ){
			sizeAdd = 1 ;
		}
		return image_file_size[ idx*2 + sizeAdd ];
	}
	
	
	
	
	
	/// <summary>
	/// Frees image slot 52+oh_idx and reloads it from "set1" with the st_mbup table for mon_idx 0
	/// to 37. Any other mon_idx leaves the slot deleted with nothing loaded.
	/// </summary>
	private void menu_mbup_img_set( gameSystem.GameLib app, int mon_idx, int oh_idx )
	{
		image_delete( app, 52+oh_idx );
		if( mon_idx == 0 ){
			// Each slot's patterns start at 848+11*oh_idx, so oh_idx 2 loads slot 54 with patterns
			// from 870.
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup00_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 1 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup01_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 2 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup02_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 3 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup03_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 4 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup04_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 5 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup05_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 6 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup06_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 7 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup07_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 8 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup08_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 9 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup09_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 10 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup10_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 11 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup11_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 12 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup12_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 13 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup13_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 14 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup14_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 15 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup15_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 16 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup16_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 17 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup17_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 18 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup18_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 19 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup19_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 20 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup20_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 21 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup21_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 22 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup22_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 23 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup23_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 24 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup24_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 25 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup25_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 26 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup26_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 27 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup27_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 28 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup28_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 29 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup29_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 30 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup30_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 31 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup31_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 32 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup32_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 33 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup33_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 34 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup34_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 35 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup35_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 36 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup36_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
		else if( mon_idx == 37 ){
			image_ptn_set_name_png( app, "set1", 52+oh_idx, st_mbup37_ptn, 848+11*oh_idx, 80 + mon_idx, 120);
		}
	}
	
	
	/// <summary>
	/// Loads five fixed images from "set1" into slots 35, 36, 46, 47 and 17. The first four pattern
	/// bases step by 28, from 681 to 765.
	/// </summary>
	private void menu_bup_img_set( gameSystem.GameLib app )
	{
		image_ptn_set_name_png( app, "set1", 35, st_bup00_ptn, 681, 12, 120);
		image_ptn_set_name_png( app, "set1", 36, st_bup01_ptn, 709, 13, 120);
		image_ptn_set_name_png( app, "set1", 46, st_bup02_ptn, 737, 14, 120);
		image_ptn_set_name_png( app, "set1", 47, st_bup03_ptn, 765, 15, 120);
		image_ptn_set_name_png( app, "set1", 17, st_bup08_ptn, 820, 18, 120);
	}
	
	private void draw_menu_icon_button( gameSystem.GameLib app, int ptn, int x, int y, int scale, int key_req,int alpha,int rgb_alpha, int menu_idx)
	{
		// Both zoom offsets are reset first, so an offset left from an earlier call cannot move
		// this icon. Only set_ptn_zoom_ofs below sets them again.
		app.zoom_ofs[0]=app.zoom_ofs[1]=0;
		int ptn_sw = 650;
		// キー登録する
		if( key_req != 0 ){
			int key_ptnx,key_ptny;
			// The key area always uses the size of frame pattern 650 times scale, not the size of
			// ptn.
			key_ptnx = get_ptn_width(app,ptn_sw)*(scale)/100;
			key_ptny = get_ptn_height(app,ptn_sw)*(scale)/100;
			sys_key_req(key_req,x,y,key_ptnx,key_ptny,1,2 );
			// Only bare icons (menu_idx -1) take the tap zoom, and the new scale also applies to
			// their drawing below. Framed buttons keep the caller's scale.
			if( menu_idx == -1 ){
				int tScale = get_tap_icon_scale(app,scale,key_req);
				set_ptn_zoom_ofs(app,ptn,scale,tScale);
				scale = tScale;
			}
		}
		
		if( menu_idx != -1 ){
			draw_ptn_sub2(app,652,x+6+3,y+20+3,
				scale,scale,0,100,100,0,0,0,0,0,0);
			
			// 薄ければ
			if( rgb_alpha > 100 ){
				// An rgb_alpha above 100 adds an extra frame 5 pixels up-left, then is clamped to
				// 100 for the rest of this call.
				draw_ptn_sub2(app,ptn_sw,x-5,y-5,
					scale,scale,0,100,100,0,0,0,0,0,0);
				rgb_alpha=100;
			}
			draw_ptn_sub2(app,ptn_sw,x,y,scale,scale,0,100,rgb_alpha,0,0,0,0,0,0);
			draw_ptn_sub2(app,ptn,x+10+app.zoom_ofs[0],y+27+app.zoom_ofs[1],
				scale,scale,0,100,rgb_alpha,0,0,0,0,0,0);
		}
		else{
			draw_ptn_sub2(app,ptn ,x+7+app.zoom_ofs[0],y+27+app.zoom_ofs[1],
				scale,scale,0,100,rgb_alpha,0,0,0,0,0,0);
		}
		if( menu_idx != -1 ){
			// menu_koumoku_name_tbl holds two ints per item: the label pattern at the even index
			// and a width flag at the odd one. A flag of 0 picks a 96-wide label box at x+10, and
			// any other value a 116-wide box at x. Both are centred on x+59.
			if( menu_koumoku_name_tbl[menu_idx*2+1] == 0){
				window_draw(app,x+10,y+112,96,23,SYS_KEY_BUTTON_MOVE_END,2,rgb_alpha);
			}
			else{
				window_draw(app,x,y+112,116,23,SYS_KEY_BUTTON_MOVE_END,2,rgb_alpha);
			}
			// 文字を表示する
			draw_ptn_center(app,menu_koumoku_name_tbl[menu_idx*2],x+59,y+112+2,100,100,100,rgb_alpha);
		}
	}
	
	
	
	// アナログキーでリストを移動する際のバー位置を取得
	private int get_analog_item_bar_cur_pos( gameSystem.GameLib app, int start, int dist, int mode, int ana_key_idx )
	{
		// mode 0 reads the vertical gauge position and any other mode the horizontal one. The
		// value has start and the screen offset removed, then is clamped to 0..dist. Example:
		// gauge y 150, start 100, screen_ofy 10, dist 200 gives 40.
		int dist_y;
		if( mode == 0 ){
			dist_y = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy;
		}else{
			dist_y = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
		}
		if( dist_y  < 0 ){
			dist_y = 0;
		}
		else if( dist_y > dist ){
			dist_y = dist;
		}
		return dist_y;
	}
	
	/// <summary>
	/// Draws a vertical scroll bar: caps 169 and 171 at the ends, and piece 170 stretched by
	/// (all_ht-30)*100/15 percent, which is 1000 for all_ht 180.
	/// </summary>
	private void draw_item_bar_analog( gameSystem.GameLib app, int x, int y,int all_ht,int base_ht,int disp_ht,int now_pos )
	{
		// The knob travels over all_ht-48 pixels.
		int @base = all_ht-48;
		
		draw_ptn(app,169,x  ,y);
		draw_ptn(app,171,x  ,y+all_ht-1-15);
		draw_ptn_sub(app,170,x,y+15,100,((all_ht-30)*100)/15,0);
		
		// 全体が表示範囲外なら
		if( base_ht > disp_ht )
		{
			// 表示開始位置計算
			int bar = (now_pos * 65535)/(base_ht-disp_ht);
			// Fixed-point position: with now_pos 50, base_ht 300, disp_ht 200 and all_ht 148, bar
			// = 32767*100, so the knob sits at y+49. The enclosing test keeps the divisor above 0.
			bar *= @base;
			
			__setColor(app,0xFF0000);
			// The red fill runs from y+3 down to 30 pixels past the knob's top.
			_fillRect(x+2,y+3,11,y+(bar/65535)-(y+3)+30);
			draw_ptn_sub(app,30,x-23,y+(bar/65535),89,90,0);
			// The touch area reaches 45 pixels beyond each end of the bar and is 63 wide.
			sys_key_req(KEY_DIR_ANA_ALL3,x-17-8,y-45,63,all_ht+90,1,2);
		}
		else{
			__setColor(app,0xFF0000);
			// When the whole list fits, the bar is filled over its full height with no knob and no
			// key area.
			_fillRect(x+2,y+10,11,(all_ht-6));
		}
	}
	
	/// <summary>
	/// Turns the analog gauge position into a first visible index that is a multiple of retu. dist,
	/// retu and next_dist must be nonzero because each is a divisor.
	/// </summary>
	private void analog_item_start_idx_move(gameSystem.GameLib app,int ana_key_idx, int start, int dist, int next_dist, int mode ,int list_max, int disp_max, int retu, ref int idx_start)
	{
		int pos = get_analog_item_bar_cur_pos(app,start,dist,mode,ana_key_idx);
		// pos becomes a 0..65535 fraction of dist.
		pos  = (pos * 65535)/dist;
		// cou is list_max minus the visible count less one row, clamped at 0.
		int cou = list_max - (disp_max - retu);
		
		if( cou < 0 ){
			cou = 0;
		}
		
		// Example: pos 32767, list_max 20, disp_max 6, retu 2, next_dist 30 gives cou 16 and pos
		// 119. The next line then makes idx_start (119/30)*2 = 6.
		pos = (((cou/retu)*next_dist)*pos)/65535;

		idx_start = ((pos/next_dist)*retu);
			
		if(( idx_start + disp_max ) > list_max )
		{
			// Clamp to the last full page: list_max 10, retu 3, disp_max 6 gives ((10+2)/3)*3-6 =
			// 6, and the result never goes below 0.
			idx_start = (((list_max+(retu-1))/retu)*retu)-disp_max;
			if( idx_start < 0 ){
				idx_start = 0;
			}
		}
	}

	/// <summary>
	/// Returns which of the three ranges [skl_start_tbl[i], skl_start_tbl[i]+skl_max_tbl[i])
	/// contains skill_no. On overlap the later range wins, and 0 is returned when none match.
	/// </summary>
	private int skill_zoku_get(int skill_no)
	{
		int i;
		int zoku=0;
		for( i = 0 ; i < 3 ; i++ )
		{
			if( skl_start_tbl[i] <= skill_no && 
				skl_start_tbl[i] + skl_max_tbl[i] > skill_no )
			{
				zoku = i;
			}
		}
		return zoku;
	}
	
	
	//--------------------------------------------------------
	// キー位置を変更する。
	// 9999指定は現状維持
	//--------------------------------------------------------
	private void key_pos_chg( int ofx, int ofy )
	{
		if( ofx != 9999 )
		{
			// Only entry 0 of key_disp_ofs is changed, and the cast to short keeps the low 16
			// bits.
			shared_data.key_disp_ofs[0].ofsX = (short)ofx;
		}
		if( ofy != 9999 )
		{
			shared_data.key_disp_ofs[0].ofsY = (short)ofy;
		}
	}


	private void key_pos_save( gameSystem.GameLib app, int x, int y )
	{
		// x and y are stored low byte first in sys_save[200..203]. For x 300 the bytes are 44 and
		// 1; bytes of 128 and above become negative sbyte values. The values are then written
		// through data_idx_save.
		app.sys_save[200] = (sbyte)(x&0x0ff);
		app.sys_save[201] = (sbyte)((x>>8)&0x0ff);
		app.sys_save[202] = (sbyte)(y&0x0ff);
		app.sys_save[203] = (sbyte)((y>>8)&0x0ff);
		data_idx_save( app, app.sys_save, 0,0,SYS_KEY_BUTTON_ON );
	}
	
	// 画面表示補正、必要であれば補正値を返す、必要なければ0
	private short view_in_hosei_get( gameSystem.GameLib app, short pos, sbyte muki)
	{
		short dst;
		short offset=0;
		// muki 0 and 3 fire at or before 60 less than the scroll origin, and 2 and 1 at or past
		// the origin plus the visible size. The offset is half of the visible size above 240, so a
		// size of 480 gives 120. Other muki values return 0.
		switch(muki)
		{
		case 0:
			dst = (short)(app.scr_x-60);
			if( pos <= dst )
			{
				offset = (short)((app.scr_put_dot_size_x-240)/2);
			}
			break;
		case 2:
			dst = (short)(app.scr_x + app.scr_put_dot_size_x);
			if( pos >= dst )
			{
				offset = (short)((app.scr_put_dot_size_x-240)/2);
			}
			break;
		case 3:
			dst = (short)(app.scr_y-60);
			if( pos <= dst )
			{
				offset = (short)((app.scr_put_dot_size_y-240)/2);
			}
			break;
		case 1:
			dst = (short)(app.scr_y  +app.scr_put_dot_size_y);
			if( pos >= dst )
			{
				offset = (short)((app.scr_put_dot_size_y-240)/2);
			}
			break;
		}
		return offset;
	}
	
	
	private void menu_stat_img_set( gameSystem.GameLib app, int chr )
	{
		image_delete( app, 4 );
		// Frees slot 4 and records chr ORed with 0xA0; no image is loaded here. As an sbyte, chr 0
		// becomes 160, stored as -96.
		menu_stat_img_set_flg = (sbyte)(chr | 0xA0);
	}
	
	
	/// <summary>
	/// Adds to base_per, per weapon type 13 to 18, the largest column-8 percentage among the skills
	/// 72 to 103 that chr has equipped. base_per must hold at least 8 entries, and entries 6 and 7
	/// receive 0.
	/// </summary>
	private void get_skill_per_up( gameSystem.GameLib app, int chr, int[] base_per )
	{
		int i,j,k;
		int[] equip_tbl = {13,14,15,16,17,18};
		int[] offset_per = new int[5];
		int[] dst_per = new int[8];
		int temp = 0;
		
		
		// クリア
		for( i = 0; i < 8; i++){
			dst_per[i]=0;
		}
		
		// 装備しているわざをチェック
		for( j = 72; j < 104; j++){
			// The equipped flag is bit j+1 of chr's 15-element bit block starting at
			// scr_hensu[763+chr*15].
			if( sint_bit_get(app,app.scr_hensu,763+(chr*15),15,j+1) != 0 ){	// 装備している
				if( skill_data_tbl[j][3] >= 13 && 
					skill_data_tbl[j][3] <= 18 ){	// 武器わざであれば
					
						for( k = 0; k < 6; k++ ){
							// Since equip_tbl holds distinct values, at most one k matches; a
							// larger value replaces the stored one and is not summed with it.
							if( equip_tbl[k] == skill_data_tbl[j][3] && dst_per[k] < skill_data_tbl[j][8] )
							{		// 装備しているわざのパーセンテージが大きいものをセットしている（複数は加算されない）
								dst_per[k] = skill_data_tbl[j][8];
								break;
							}
						}
				}
			}
		}
		
		for( i = 0; i < 8; i++){
			base_per[i] = base_per[i] + dst_per[i];
		}
	}

	/// <summary>
	/// Scans six party slots starting at scr_hensu[430] and returns the first slot holding chr, or
	/// -1 if none does.
	/// </summary>
	private int get_party_idx( gameSystem.GameLib app, int chr )
	{
		int i;
		int idx=-1;
		for( i = 0; i < 6; i++)
		{
			if( app.scr_hensu[437-7+i]==chr )
			{
				idx=i;break;
			}
		}
		return idx;
	}
}
