/*
 * Applies and undoes a character's shrunken state in battle. btl_mini_dat_set sets a status
 * counter, a flag and a smaller scale for a character. It also shrinks whoever stands in the area
 * three slots above that character. Scale changes are either queued as animated requests or
 * written at once. The two reset helpers subtract the per-character offsets kept in
 * kp_add_fuyuu_ofs_y and kp_add_mini_ofs_x from the character's scene object.
 */
using UnityEngine;

public partial class gameSystem {
    public const int KEY_DIR_13 = 0x1B;

    private void btl_fuyuu_pos_reset( GameLib app, int chr_idx ) {
        Vector3 obj_pos;
        int obj_idx;

        // Players map to an object by their area's value in scr_hensu; monsters map to object 8
        // plus their offset past btl_ply_max.
        int area_no = app.scr_hensu[ 1211 + app.btl_chr_area[ chr_idx ] ];

        if ( chr_idx < app.btl_ply_max ) {
            obj_idx = ( int )( area_no );
            // The child object at 118 plus the area value (for monsters, 126 plus their offset)
            // has its local position zeroed before the parent is moved.
            GSYS.cobj_data_obj[ 118 + area_no ].transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        }
        else {
            obj_idx = ( int )( 8 + ( chr_idx - app.btl_ply_max ) );
            GSYS.cobj_data_obj[ 126 + ( chr_idx - app.btl_ply_max ) ].transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        }

        obj_pos = GSYS.cobj_data_obj[ obj_idx ].transform.position;
        // The stored offset is cleared after being subtracted, so a second call subtracts 0 and
        // leaves the position unchanged.
        obj_pos.y -= app.kp_add_fuyuu_ofs_y[ chr_idx ];
        GSYS.cobj_data_obj[ obj_idx ].transform.position = obj_pos;
        app.kp_add_fuyuu_ofs_y[ chr_idx ] = 0.0f;
    }

    private void btl_mini_pos_reset( GameLib app, int chr_idx ) {
        Vector3 obj_pos;
        int obj_idx;

        int area_no = app.scr_hensu[ 1211 + app.btl_chr_area[ chr_idx ] ];

        if ( chr_idx < app.btl_ply_max ) {
            obj_idx = ( int )( area_no );
            // This re-reads the same area value as area_no; players whose area value is 5 or more
            // also get scale_pow cleared.
            if ( app.scr_hensu[ 1211 + app.btl_chr_area[ chr_idx ] ] >= 5 ) {
                app.scale_pow = 0;
            }
        }
        else {
            obj_idx = ( int )( 8 + ( chr_idx - app.btl_ply_max ) );
        }

        obj_pos = GSYS.cobj_data_obj[ obj_idx ].transform.position;
        obj_pos.x -= app.kp_add_mini_ofs_x[ chr_idx ];
        GSYS.cobj_data_obj[ obj_idx ].transform.position = obj_pos;
    }

    private void btl_mini_dat_set( GameLib app, int idx, int mode ) {
        // The speed passed to every scale request is 60, or 6 during auto battle.
        int skill_spd = 60;

        if ( app.btl_auto_flg == true ) {
            skill_spd = 6;
        }

        if ( mode == 0 ) {
            // Mode 0 sets counter 27 to 3,3; any other mode sets it to 99,99.
            stat_counter_set( app, idx, 27, 3, 3 );

            // The message depends on who is acting: an index at or above btl_ply_max at the head
            // of the action queue is a monster.
            if ( app.btl_act_que_tbl[ 0 ] >= app.btl_ply_max ) {
                btl_msg_log_set( app, "体が小さくなってしまった・・・", string.Empty, 60 );
            }
            else {
                btl_msg_log_set( app, "体を小さくさせた", string.Empty, 60 );
            }
        }
        else {
            stat_counter_set( app, idx, 27, 99, 99 );
        }

        btl_chr_flg_set2( app, idx, 0x42000000 );

        if ( idx < app.btl_ply_max ) {
            if ( app.scr_hensu[ 1211 + app.btl_chr_area[ idx ] ] >= 5 ) {
                app.scale_pow = 0;
            }
        }

        if ( mode == 0 ) {
            // The flag check selects which request is queued. One passes an integer target: kp
            // scale 1.0 gives 30, or 60 for monster type 2. The other passes the x factor negated,
            // for example -0.3 from 1.0, plus a scaled y and the current z.
            if ( btl_vector_flg_chk( app, idx ) == 0 ) {
                if ( idx >= app.btl_ply_max && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 1 ] == 2 ) {
                    btl_chr_scale_req_set( app, idx, ( int )( app.btl_chr_scale_kp[ idx, 0 ] * 60.0f ), skill_spd, 0 );
                }
                else {
                    btl_chr_scale_req_set( app, idx, ( int )( app.btl_chr_scale_kp[ idx, 0 ] * 30.0f ), skill_spd, 0 );
                }

                // Areas 0 to 2 have an upper slot at area plus 3. When that slot's value is not
                // -1, its occupant is shrunk at the 30 and 0.3 factors regardless of monster type.
                if ( app.btl_chr_area[ idx ] < 3 && app.scr_hensu[ 1211 + app.btl_chr_area[ idx ] + 3 ] != -1 ) {
                    int upper = btl_area_chr_get( app, app.btl_chr_area[ idx ] + 3 );
                    btl_chr_scale_req_set( app, upper, ( int )( app.btl_chr_scale_kp[ upper, 0 ] * 30.0f ), skill_spd, 0 );
                }
            }
            else {
                if ( idx >= app.btl_ply_max && app.monster_dat_tbl[ idx - app.btl_ply_max ][ 1 ] == 2 ) {
                    btl_chr_scale_req_set2( app, idx, app.btl_chr_scale_kp[ idx, 0 ] * 0.6f * -1.0f, app.btl_chr_scale_kp[ idx, 1 ] * 0.6f, app.btl_chr_scale[ idx, 2 ], skill_spd, 0 );
                }
                else {
                    btl_chr_scale_req_set2( app, idx, app.btl_chr_scale_kp[ idx, 0 ] * 0.3f * -1.0f, app.btl_chr_scale_kp[ idx, 1 ] * 0.3f, app.btl_chr_scale[ idx, 2 ], skill_spd, 0 );
                }

                if ( app.btl_chr_area[ idx ] < 3 && app.scr_hensu[ 1211 + app.btl_chr_area[ idx ] + 3 ] != -1 ) {
                    int upper = btl_area_chr_get( app, app.btl_chr_area[ idx ] + 3 );
                    btl_chr_scale_req_set2( app, upper, app.btl_chr_scale_kp[ upper, 0 ] * 0.3f * -1.0f, app.btl_chr_scale_kp[ upper, 1 ] * 0.3f, app.btl_chr_scale[ upper, 2 ], skill_spd, 0 );
                }
            }
        }
        else {
            // Other modes shrink at once: x and y are multiplied by 0.3 (1.0 becomes 0.3) and
            // pushed to the area's object through M_postScale.
            app.btl_chr_scale[ idx, 0 ] *= 0.3f;
            app.btl_chr_scale[ idx, 1 ] *= 0.3f;

            M_postScale( app.scr_hensu[ 1211 + app.btl_chr_area[ idx ] ], app.btl_chr_scale[ idx, 0 ], app.btl_chr_scale[ idx, 1 ], app.btl_chr_scale[ idx, 2 ] );

            if ( app.btl_chr_area[ idx ] < 3 && app.scr_hensu[ 1211 + app.btl_chr_area[ idx ] + 3 ] != -1 ) {
                int upper = btl_area_chr_get( app, app.btl_chr_area[ idx ] + 3 );
                app.btl_chr_scale[ upper, 0 ] *= 0.3f;
                app.btl_chr_scale[ upper, 1 ] *= 0.3f;

                M_postScale( app.scr_hensu[ 1211 + app.btl_chr_area[ idx ] + 3 ], app.btl_chr_scale[ upper, 0 ], app.btl_chr_scale[ upper, 1 ], app.btl_chr_scale[ upper, 2 ] );
            }
        }
    }
}
