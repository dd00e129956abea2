/*
 * Works out a skill's cool-down turn count and places battle characters on screen. get_cool_time
 * starts from the skill table value and adjusts it by script state, the user's area, equipment
 * effects, command type, support skill and cheer flags, then clamps it to 0..99.
 * btl_chr_2d_pos_set takes a viewport point from the character's 3D object, or from cpos_tbl when
 * there is none, and converts it to pixel foot and centre positions.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;


public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Viewport x,y pairs: indices below btl_ply_max use their own index, others use their area
	/// minus 6.
	/// </summary>
	private float[]		cpos_tbl = { 0.25f, 0.3f, 0.2f, 0.5f, 0.25f, 0.7f, 0.1f, 0.3f, 0.05f, 0.5f, 0.1f, 0.7f, 0.7f, 0.35f, 0.75f, 0.55f, 0.65f, 0.45f, 0.8f, 0.45f, 0.7f, 0.6f, 0.75f, 0.3f };

	int		get_cool_time( GameLib app , int use_idx,int skl_idx,int mode )
	{
		// Base cool time is column 1 of the skill's row.
		int		ret= skill_data_tbl[skl_idx][1];
		
		if( app.scr_flg[142]!=0 )
		{
			if( app.scr_hensu[269]*3 + app.scr_hensu[270] == 0x00000005 )
			{
				ret= 99;
			}
		}
		
		if( use_idx < app.btl_ply_max )
		{
			if( app.scr_hensu[1211 + app.btl_chr_area[use_idx]] == 0x00000003 )
			{
				ret= (short)(ret+ret);
			}
		}
		
		int		tmp= soubi_kouka_chk( app , use_idx , 200 );
		if( tmp != 0 )
		{
			// Integer division rounds down, so 7 becomes 3.
			ret= (short)(ret / 2);
		}
		
		if( btl_com_dat_get(app,skl_idx) == 2 )
		{
			tmp= soubi_kouka_chk( app , use_idx , 179 );
			if( tmp != 0 )
			{
				ret= (short)(ret - tmp);
			}
			
			// A support skill result of 0 takes one turn off and 29 takes three off.
			if( btl_support_skl_chk(app) == 0x00000000 )
			{
				ret--;
			}
			else
			if( btl_support_skl_chk(app) == 29 )
			{
				ret= (short)(ret - 3);
			}
			
			tmp= soubi_kouka_chk( app , use_idx , 219 );
			if( tmp != 0 )
			{
				ret= (short)(ret + tmp);
			}
			
			// Random resets happen only in mode 0, where tmp acts as a percent chance of cutting
			// the cool time to zero and showing the equipment message.
			if( mode == 0 )
			{
				tmp= soubi_kouka_chk( app , use_idx , 212 );
				if( (srnd(app)%100) < tmp )
				{
					item_kouka_msg_set( app , app.kouka_hatudou_soubi , 1 );
					ret= 0;
				}
			}
		}
		else
		if( btl_com_dat_get(app,skl_idx) == 9 )
		{
			tmp= soubi_kouka_chk( app , use_idx , 201 );
			if( tmp != 0 )
			{
				ret= (short)(ret - tmp);
			}
			
			if( mode == 0 )
			{
				tmp= soubi_kouka_chk( app , use_idx , 211 );
				if( (srnd(app)%100) < tmp )
				{
					item_kouka_msg_set( app , app.kouka_hatudou_soubi , 1 );
					ret= 0;
				}
			}
		}
		
		if( mode == 0 )
		{
			// Skills whose column 3 is 9 or more lose one turn per cheer flag that is set.
			if( skill_data_tbl[skl_idx][3] >= 9 )
			{
				if( app.ouen_flg )
				{
					ret--;
				}
				if( app.ouen_flg2 )
				{
					ret--;
				}
				if( app.ouen_flg3 )
				{
					ret--;
				}
			}
		}
		
		tmp= soubi_kouka_chk( app , use_idx , 193 );
		if( tmp != 0 )
		{
			ret= (short)(ret - tmp);
		}
		
		if( skill_data_tbl[skl_idx][2] == 4 )
		{
			tmp= soubi_kouka_chk( app , use_idx , 176 );
			if( tmp != 0 )
			{
				ret= (short)(ret - tmp);
			}
		}
		else
		if( skill_data_tbl[skl_idx][2] == 2 )
		{
			if( mode == 0 )
			{
				tmp= soubi_kouka_chk( app , use_idx , 178 );
				if( (srnd(app)%100) < tmp )
				{
					item_kouka_msg_set( app , app.kouka_hatudou_soubi , 1 );
					ret= 0;
				}
			}
		}
		
		// Clamp, so a base of 2 reduced by 5 returns 0.
		if( ret < 0 )
		{
			ret= 0;
		}
		else
		if( ret > 99 )
		{
			ret= 99;
		}
		
		return ret;
	}

	void	btl_chr_2d_pos_set( GameLib app , int idx,int obj_idx,int mode=0 )
	{
		Vector3		vec= new Vector3( 0.0f , 0.0f , 0.0f );
		if( GSYS.cobj_data_obj[obj_idx] != null )
		{
			vec= gcam.GetComponent<Camera>().WorldToViewportPoint( GSYS.cobj_data_obj[obj_idx].transform.position );
			
		}
		else
		if( idx < app.btl_ply_max )
		{
			vec.x= cpos_tbl[idx*2+0];
			vec.y= cpos_tbl[idx*2+1];
		}
		else
		{
			vec.x= cpos_tbl[(app.btl_chr_area[idx]-6)*2+0];
			vec.y= cpos_tbl[(app.btl_chr_area[idx]-6)*2+1];
		}
		
		app.btl_chr_down_x[idx]= (short)(vec.x*screen_width);
		// Viewport y grows upward, so it is flipped: y 0.3 on a 480-pixel screen gives 336.
		app.btl_chr_down_y[idx]= (short)((1.0f-vec.y)*screen_height);

		app.btl_chr_cen_x[idx]= app.btl_chr_down_x[idx];
		// Centre sits half the character's height above its foot position.
		app.btl_chr_cen_y[idx]= (short)(app.btl_chr_down_y[idx]-(app.btl_chr_height[idx]>>1));
		
		if( app.btl_pha==1 || mode!=0 )
		{
			app.btl_chr_cen_xd[idx]= app.btl_chr_cen_x[idx];
		}
	}
}
