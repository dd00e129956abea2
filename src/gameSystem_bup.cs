/*
 * Manages up to three character portrait slots (0 to 2) and two party formation lookups. bup_init
 * clears the per-slot state. bup_set maps a portrait number through bup_num_tbl, reloads image
 * slot 4+pos only when the pattern changes, and works out the screen position. bup_set and bup_clr
 * share the cptDrw flag, which bup_set sets and bup_clr removes once every slot is empty. The
 * remaining helpers search formation entries in scr_hensu or in saved records.
 */
using UnityEngine;

public partial class gameSystem
{
//
//////////////////////////////////////////////////////////////////////////////////
//
//		ｷﾝｷﾞｮﾂｳｾｲﾁ	
//
//////////////////////////////////////////////////////////////////////////////////
	short[]	bup00_ptn;
	short[]	bup04_ptn;
	short[]	bup05_ptn;
	short[]	bup06_ptn;
	short[]	bup07_ptn;
	short[]	bup09_ptn;
	int[] bup_pos_tbl;
	short[][] bup_num_tbl;

/// <summary>
/// Resets portrait state first, then frees image slots 4 to 6, which hold the three portraits, and
/// image slot 3.
/// </summary>
void	ctl_img_free( GameLib app )
{
	bup_init( app );
	for (int i=0; i<3; i++) {
		image_delete(app, 4+i );			// ｷｬﾗ像00,01,02
	}
	image_delete(app, 3 );		// ｸｴｽﾁｮﾝ像
}
	
//=========================================
//	ｽﾜｯﾌﾟｱﾆﾒｰｼｮﾝ
//=========================================
void	bup_init( GameLib app )
{
	for (int i=0; i<3; i++)
	{
		app.bupNum[i]		= 0 ;
		// Zeroing both bupImg and bupOldNum makes the next bup_set with any nonzero number see a
		// difference and reload.
		app.bupOldNum[i]	= (sbyte)(app.bupImg[i]=(sbyte)0) ;		// ２重ﾛｰﾄﾞ防止ｸ
		app.bupChr[i]		= 30 ;
		app.face_type[i]	= 0 ;
		app.mouth_type[i]	= 0 ;
		app.tere_type[i]	= 0 ;
		app.face_sub_type[i]	= 0 ;
		app.mouth_sub_type[i]	= 0 ;
	}
	// 99 and -1 mean no portrait is active; bup_set and bup_clr update bup_active_pos.
	app.bup_active_num	= 99 ;
	app.bup_active_pos	= - 1 ;
}

/// <summary>
/// num picks a table row and pos a slot. A num of 0 clears slot pos, or all three slots when pos is
/// 3.
/// </summary>
void	bup_set( GameLib app, int num , int pos )
{
	int	i ;
	int	type = 0xff ;
	int	pos_x 		= 0 ;
	int	pos_y			= 0 ;

	app.map_rewrite_flg		= 1 ;

	if( num != 0 ){	// ｷｬﾗがあれば
		// Kept so the image reload can be skipped when the new row gives the same pattern number
		// this slot already holds.
		int	oldnum = app.bupNum[pos];

		if( num < 13 ){

			// The table is indexed from num-1, so num 1 reads row 0; nums from 13
			// upward all share row 12.
			app.bupNum[pos] = bup_num_tbl[num-1][0] ;
			app.bupChr[pos] = bup_num_tbl[num-1][2] ;
			pos_x = bup_num_tbl[num-1][3] ;
			pos_y = bup_num_tbl[num-1][4] ;
			app.bup_active_pos	= (short)pos ;
		}else{

			app.bupNum[pos] = bup_num_tbl[12][0] ;
			app.bupChr[pos] = bup_num_tbl[12][2] ;
			pos_x = bup_num_tbl[12][3] ;
			pos_y = bup_num_tbl[12][4] ;
			app.bup_active_pos	= - 1 ;

		}
		// bupImg keeps the last num shown here, so repeating the same num skips image work and
		// leaves bupCnt running.
		if( app.bupImg[pos] != num ){		// 差分があれば

			if( num <= 12 ){
				if( oldnum != app.bupNum[pos] ){

					image_delete(app, 4+pos );

					if( num <= 1 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup00_ptn, 881, 0, 120 );	//ｷｬﾗ像1
					else if( num <= 2 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup01_ptn, 935, 1, 120 );	//ｷｬﾗ像1
					else if( num <= 3 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup02_ptn, 989, 2, 120 );	//ｷｬﾗ像1
					else if( num <= 4 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup03_ptn, 1043, 3, 120 );	//ｷｬﾗ像1
					else if( num <= 5 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup04_ptn, 1097, 4, 120 );	//ｷｬﾗ像1
					else if( num <= 6 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup05_ptn, 1150, 5, 120 );	//ｷｬﾗ像1
					else if( num <= 7 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup06_ptn, 1203, 6, 120 );	//ｷｬﾗ像1
					else if( num <= 8 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup07_ptn, 1256, 7, 120 );	//ｷｬﾗ像1
					else if( num <= 9 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup08_ptn, 1309, 8, 120 );	//ｷｬﾗ像1
					else if( num <= 10 )
						image_ptn_set_name_png(app, "set1", 4+pos, bup09_ptn, 1363, 9, 120 );	//ｷｬﾗ像1
				}

			} else if( num >= 13 ){

				//ｷｬﾗ像1
			 	image_ptn_set_name_png(app, "set1", 4, null, -1, 28 + num - 13, 120 );
			}
			app.bupImg[pos]	= (sbyte)num ;
			app.bupCnt[pos]	= 0 ;
		}

		app.bupOldNum[pos] = (sbyte)num ;

		if( num < 13 ){
			if( num <= 12 ){
				// all_ptn holds four entries per pattern, with width at +2 and height at +3.
				// Example: a table X of 240, width 200 and pos_x 0 give 240-100 = 140. Y
				// bottom-aligns the image at 640 plus screen_ofy.
				app.bupPosX[pos] = (short)(bup_pos_tbl[pos] - (app.all_ptn[app.bupNum[pos]*4+2]/2&0xffff) + pos_x) ;
				app.bupPosY[pos] = (short)(640 + screen_ofy - (app.all_ptn[app.bupNum[pos]*4+3]&0xffff) + pos_y) ;
			}else{
				app.bupPosY[pos] = USER_KEY_BUTTON_MAX;
			}
		}else{
			// Numbers from 13 up are centered on x 480 using the width of image 4.
			app.bupPosX[pos] = (short)(480 - Iget_image_width(4)/2) ;
			app.bupPosY[pos] = 0 ;
		}
		

		app.cptDrw			|= SYS_KEY_BUTTON_OFF ;

	}else{

		if( pos == 3 ){
			for (i=0; i<3; i++)
				bup_clr(app, i );
		}else{
			bup_clr(app,pos);
		}
	}	
}

void	bup_clr( GameLib app, int pos )
{
	app.bupNum[pos] 	= 0 ;
	app.bupChr[pos] 	= 30 ;
	app.bupOldNum[pos] 	= 0 ;
	app.bupImg[pos] 	= 0 ;

	if( app.bup_active_pos == pos )
		app.bup_active_pos	= - 1 ;

	// Returns early while any slot still holds a portrait, so the flag stays set.
	for (int i=0; i<3; i++) {
		if( app.bupNum[i] != 0 )	return ;
	}

	app.cptDrw 		&= ~SYS_KEY_BUTTON_OFF ;
}

/// <summary>
/// Returns 1 only when the script is locked or waiting on a message and some slot shows a portrait.
/// </summary>
int	bup_disp_chk( GameLib app )
{
	int ret	= 0 ;
	if( Scr_lock_chk(app) || app.scr_msg_wait!=0 ){
		for(int i=0;i<3;i++)
		{
			if( app.bupNum[i] != 0 ){
				ret	= 1 ;
				break ;
			}
		}
	}
	return ret ;
}

/// <summary>
/// Returns the index 0 to 5 of chr among scr_hensu 1211 to 1216, or -1.
/// </summary>
int	tairetu_idx_get( GameLib app, int chr )
{
	int id=-1 ;

	for (int i=0; i<6; i++) {
		if( app.scr_hensu[1211+i] == chr ){
			id	= i ;
			break ;
		}
	}
	return id ;
}

void	hen_player_reset( GameLib app )
{
	int	i=0 ;
	int	j=0 ;

	//ﾃﾝﾎﾟﾗﾘ0ｸﾘｱ
	for (i=0; i<6; i++) {
		app.scr_hensu[430+i]	= -1 ;
	}
	//ﾃｨ-ﾌﾟﾒ-ﾄﾞを考慮して、編成からﾃﾝﾎﾟﾗﾘ0へのｺﾋﾟー
	i=0 ; j=0 ;
	for (; i<6; i++) {
		// Only values below 5 are copied, packed to the front in order. Example: [2,-1,0,...]
		// gives [2,0,-1,...].
		if( app.scr_hensu[1211+i] != -1 && app.scr_hensu[1211+i] < 5 ){
			if(	i < 3 && app.scr_hensu[1211+i+3] != -1 ){
				//ﾃｨー体力保存用
				app.scr_hensu[699+app.scr_hensu[1211+i+3]] = app.scr_hensu[699+app.scr_hensu[1211+i]];
			}
			
			app.scr_hensu[430+j] = app.scr_hensu[1211+i];
			j++ ;
		}
	}
	//ﾛ-ﾄﾞの主人公番号が編成中の人にいるか確認
	i=0;
	for (; i<6; i++) {
		// If 1219 is absent from the packed list, it falls back to the first packed entry.
		if( app.scr_hensu[430+i] == app.scr_hensu[1219] ) break;
	}
	//居なかった場合
	if( i==6 ){
		//ﾃﾝﾎﾟﾗﾘ保管ｴﾘｱｰの先頭の人に当てておく
		app.scr_hensu[1219] = app.scr_hensu[430] ;
	}
}

/// <summary>
/// Same search as tairetu_idx_get, over entries 113 to 118 of saved record idx.
/// </summary>
int	sav_tairetu_idx_get( GameLib app, int chr , int idx )
{
	int id=-1 ;

	for (int i=0; i<6; i++) {
		if( app.sav_tmp_dat[idx][113 + i ] == chr ){
			id	= i ;
			break ;
		}
	}
	return id ;
}

}
