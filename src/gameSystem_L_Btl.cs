/*
 * Battle helpers for the shared gameSystem class, each working on battle state held in the GameLib
 * instance passed in. They draw plain and animated damage digits, map battle areas to character
 * indexes, and request normal-attack effects. They also revive a fallen character and decide
 * whether a skill may be used. Players take indexes below btl_ply_max and enemies the indexes
 * after it. Enemy e uses monster_dat_tbl row e and display object 8 + e.
 */
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Four values make two (effect, wait) pairs, so only enemy image numbers 0 and 1 have entries.
    /// </summary>
    private short[] btl_mon_atk_efe_dat = { 88, 10, 88, 10 };	// 敵画像番号ごとの (攻撃エフェクト番号,待ち)
    /// <summary>
    /// Upward pixel offset for each animation step stored in btl_dam_moji[..][1]; the last step, 3,
    /// is the resting offset 0.
    /// </summary>
    private sbyte[] dam_move2= new sbyte [] {10 ,5 ,3 ,0};
    /// <summary>
    /// Digit colours, chosen by the col argument of both digit-drawing methods.
    /// </summary>
    private int[] btl_ptn_col_tbl= new int [] {16777215 ,16777066 ,16766720
        ,16776448};
    /// <summary>
    /// One row per img_no: column 0 is the drawn digit size and column 1 is the horizontal step
    /// between digits.
    /// </summary>
    private short[,] btl_num_size_tbl2= new short [,] {{61 ,60} ,{48 ,48} ,{44 ,44}};
    /// <summary>
    /// Normal-attack effect numbers indexed by weapon type, read by get_btl_atk_efe_no.
    /// </summary>
    private short[] nor_atk_efe_no_tbl= new short [] {33 ,34 ,31 ,35 ,32 ,30};
    
    /// <summary>
    /// Extra movement effect per weapon type; -1 means that weapon type requests none.
    /// </summary>
    private int[] mov_efe_no= new int [] {42 ,43 ,44 ,-1 ,-1 ,-1};
    /// <summary>
    /// Draws data as digit patterns from the lowest digit leftwards. The start x is shifted by the
    /// digit count so the number spreads around psX, and ofs_size enlarges both the glyph size and
    /// the step.
    /// </summary>
    private void draw_btl_kazu_img(GameLib app, long data, int zketa, int psX
        , int psY, int col, int img_no, int ofs_size) {
        int loop= 0;
        // Example: img_no 0 (step 60), data 123, ofs_size 0 gives psX + 60 - 30, so the digits
        // land at psX + 30, psX - 30 and psX - 90.
        psX+= btl_num_size_tbl2[img_no, 1] * (kazu_keta_get(app, data) -1) >> 1;
        psX-= (btl_num_size_tbl2[img_no, 1] >> 1) + ofs_size * btl_num_size_tbl2[img_no
            , 1] / 2;
        psX+= ofs_size * btl_num_size_tbl2[img_no, 1] / 2 * (kazu_keta_get(app,
            data) -1);
        // The do-while draws at least one digit, so a data of 0 still shows a single 0.
        do
            {
            loop= (int) (data % 10L);
            data/= 10L;
            draw_ptn_sub_rgb(app, loop, psX, psY, btl_num_size_tbl2[img_no, 0] +
                ofs_size, btl_num_size_tbl2[img_no, 0] + ofs_size, 0, btl_ptn_col_tbl
                [col]);
            psX-= btl_num_size_tbl2[img_no, 1] + ofs_size * btl_num_size_tbl2[img_no
                , 1];
            // zketa is a minimum digit count that pads with leading zeros: data 5 with zketa 3
            // draws 5, 0, 0.
            if(zketa != 0)
                zketa--;
            } while(data != 0L || zketa != 0);
    }
    /// <summary>
    /// Counts the decimal digits of the absolute value by repeated division; 0 counts as one digit.
    /// </summary>
    private int kazu_keta_get(GameLib app, long num) {
        int keta= 0;
        if(num == 0L)
            return 1;
        if(num < 0L)
            num*= -1L;
        while(num != 0L){
            num/= 10L;
            keta++;
            }
        return keta;
    }
    /// <summary>
    /// Draws up to keta animated digits from btl_dam_moji[idx]. Each entry holds a pattern [0], an
    /// animation step [1] and a delay [2]. Each call also advances the steps, so it must run once
    /// per frame.
    /// </summary>
    private void btl_kazu_ani_draw(GameLib app, int idx, int psX, int psY, int
        keta, int col, int img_no) {
        int t= 0;
        int key= 0;
        int mvy= 1;
        psX+= 32 * (keta -1) >> 1;
        do
            {
            // Digits still on step 0 are pushed further down one after another: key grows 0, 1, 3,
            // 7 as mvy doubles.
            if(app.btl_dam_moji[idx][t][1] == 0){
                draw_ptn_sub_rgb(app, (int) app.btl_dam_moji[idx][t][0],
                    psX -(int) 16, psY -(int) dam_move2[(int) app
                    .btl_dam_moji[idx][t][1]] + key, btl_num_size_tbl2[img_no
                    , 0], btl_num_size_tbl2[img_no, 0], 0, btl_ptn_col_tbl[col]);
                key+= mvy;
                mvy+= mvy;
                }
            else
                draw_ptn_sub_rgb(app, (int) app.btl_dam_moji[idx][t][0],
                    psX -(int) 16, psY -(int) dam_move2[(int) app
                    .btl_dam_moji[idx][t][1]], btl_num_size_tbl2[img_no, 0],
                    btl_num_size_tbl2[img_no, 0], 0, btl_ptn_col_tbl[col]);
            // A step advances only after its delay has run out, by ply_speed per frame, and is
            // clamped at 3.
            if(app.btl_dam_moji[idx][t][1] < 28 && app.btl_dam_moji[
                idx][t][1] != -1 && app.btl_dam_moji[idx][t][2] <= 0){
                app.btl_dam_moji[idx][t][1]+= (sbyte)(1f * ply_speed);
                if(app.btl_dam_moji[idx][t][1] >= dam_move2.Length)
                    app.btl_dam_moji[idx][t][1]= (sbyte)(dam_move2.Length -1);
                }
            // The delay counts down after the step check, so a digit whose delay reaches 0 this
            // frame starts moving on the next frame.
            if(app.btl_dam_moji[idx][t][2] > 0){
                app.btl_dam_moji[idx][t][2]-= (sbyte)(1f * ply_speed);
                if(app.btl_dam_moji[idx][t][2] < 0)
                    app.btl_dam_moji[idx][t][2]= 0;
                }
            psX-= 32;
            if(keta != 0)
                keta--;
            t++;
            // Stops after nine entries whatever keta says.
            if(t == 9)
                break;
            } while(keta != 0);
    }

    private void monster_data_copy(GameLib app, int idx, int tag, int mode) {
        int loop;
        // mode 0 copies row tag into row idx. Any other mode copies monster_dat_tbl_uni. Only the
        // first 22 fields are copied.
        if(mode == 0)
            for(loop= 0; loop < (int) 22; loop++)
                app.monster_dat_tbl[idx][loop]= app.monster_dat_tbl[tag][loop];
        else
            for(loop= 0; loop < (int) 22; loop++)
                app.monster_dat_tbl[idx][loop]= app.monster_dat_tbl_uni[loop];
    }
    /// <summary>
    /// For player areas (below 6) it returns the first player standing in that area, or -1 if none.
    /// For enemy areas it returns the table entry, e.g. area 7 reads area_emy_idx_tbl[1].
    /// </summary>
    private int area_chr_idx_get(GameLib app, int area) {
        int chr= - 1;
        int loop= 0;
        if(area < 6){
            for(loop= 0; loop < app.btl_ply_max; loop++){
                if(area == app.btl_chr_area[loop]){
                    chr= loop;
                    break;
                    }
                }
            }
        else if(area >= 6)
            chr= (int) app.area_emy_idx_tbl[area -6];
        return chr;
    }
    /// <summary>
    /// Areas 6 to 14 read the enemy table. A player area returns itself, not a btl_chr_area lookup,
    /// and any other value returns btl_ply_max.
    /// </summary>
    private int area_emy_idx_get(GameLib app, int area) {
        if(area >= 6 && area < 15)
            return (int) app.area_emy_idx_tbl[area -6];
        if(area < 6 && area < app.btl_ply_max)
            return area;
        return app.btl_ply_max;
    }
    /// <summary>
    /// Returns 1 when the area counts as occupied. Every player area does, while an enemy area does
    /// only when its table entry is not -1.
    /// </summary>
    private int area_chr_chk(GameLib app, int area, int mode) {
        int loop= 0;
        if(area >= 6){
            if(app.area_emy_idx_tbl[area -6] != -1)
                loop= 1;
            }
        else
            loop= 1;
        return loop;
    }
    /// <summary>
    /// tag_idx is one higher than the target index: effect_request gets tag_idx, and the size and
    /// position helpers get tag_idx - 1. The return value is the handle of the last effect
    /// requested.
    /// </summary>
    private int btl_nor_atk_efe_set(GameLib app, int use_idx, int tag_idx, int
        wait_ofs, Vector3 ofs_vec, int non_move_efe_req= 0) {
        int s= - 1;
        int wep;
        int atk_wait_time= 14 + wait_ofs;
        int adv_wait= 20;
        // Fills app.efe_pos with the target's position before any effect_request reads it.
        efe_pos_set(app, tag_idx -1, 0);
        if(use_idx < app.btl_ply_max){
            // scr_hensu[1211 + area] holds the display object index of the player in that area.
            now_act_ply_obj_idx= (byte) app.scr_hensu[1211 + app.btl_chr_area[
                use_idx]];
            now_act_ply_obj= GSYS.cobj_data_obj[(int) app.scr_hensu[1211 + app
                .btl_chr_area[use_idx]]];
            now_ply_motion_name= GSYS.cobj_ply_motion_name[(int) app
                .scr_hensu[1211 + app.btl_chr_area[use_idx]]];
            now_act_ply_pos= new Vector3(app.btl_chr_pos_dat[use_idx, 0] +
                app.btl_chr_pos[use_idx] * -0.6f, app.btl_chr_pos_dat[
                use_idx, 1], app.btl_chr_pos_dat[use_idx, 2]);
            now_act_ply_scale= new Vector3(app.btl_chr_scale[use_idx, 0], app
                .btl_chr_scale[use_idx, 1], app.btl_chr_scale[use_idx, 2]);
            // With battle flag 1073741824 set, or an object index of 5 or more, the weapon lookup
            // is skipped and the generic effect is used.
            if(btl_flg_chk(app, use_idx, 1073741824, 2) != 0 || app.scr_hensu
                [1211 + app.btl_chr_area[use_idx]] >= 5){
                // Full effects need auto battle off and sys_save[22] at least 1. Otherwise
                // effect 88 is used, here and in the branches below.
                if(!app.btl_auto_flg && app.sys_save[22] >= 1){
                    s= effect_request(7, app.efe_pos[0], app.efe_pos[1], app
                        .efe_pos[2], tag_idx, app.atk_btl_wait +
                        atk_wait_time, btl_efe_size_get(app, tag_idx -1),
                        tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app,
                        tag_idx -1), 0);
                    }
                else
                    s= effect_request(88, app.efe_pos[0], app.efe_pos[1], app
                        .efe_pos[2], tag_idx, app.atk_btl_wait +
                        atk_wait_time, btl_efe_size_get(app, tag_idx -1),
                        tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app,
                        tag_idx -1), 0);
                }
            else{
                wep= get_wep_type(app, app.scr_hensu[1211 + app.btl_chr_area[
                    use_idx]], 0);
                s= effect_request(get_btl_atk_efe_no(app, wep), app.efe_pos
                    [0], app.efe_pos[1], app.efe_pos[2], tag_idx, app
                    .atk_btl_wait + atk_wait_time, btl_efe_size_get(app,
                    tag_idx -1), tag_pos_vec_get(app, use_idx),
                    tag_pos_vec_get(app, tag_idx -1), 0);
                // The movement effect is requested 20 frames before the hit effect. With wait_ofs
                // 0 the hit waits atk_btl_wait + 14 and the movement atk_btl_wait - 6. It aims at
                // the target position plus ofs_vec, and its handle replaces s.
                if(non_move_efe_req == 0 && mov_efe_no[wep] != -1 && !app
                    .btl_auto_flg && app.sys_save[22] >= 1)
                    s= effect_request(mov_efe_no[wep], app.efe_pos[0], app
                        .efe_pos[1], app.efe_pos[2], tag_idx, app
                        .atk_btl_wait + wait_ofs -6, btl_efe_size_get(app,
                        tag_idx -1), tag_pos_vec_get(app, use_idx),
                        tag_pos_vec_get(app, tag_idx -1) + ofs_vec, 0);
                }
            }
        else{
            // Enemies update only the object index and object. Motion name, position and scale
            // keep the values last set for a player.
            now_act_ply_obj_idx= (byte)(8 + use_idx - app.btl_ply_max);
            now_act_ply_obj= GSYS.cobj_data_obj[8 + use_idx - app.btl_ply_max];
            if(!app.btl_auto_flg && app.sys_save[22] >= 1){
                // Only with full effects is the table wait added to btlaniTime. Example: image 1
                // gives wait 10, so both branches request with wait 20 + 10 = 30.
                app.btlaniTime+= (short) btl_mon_atk_efe_dat[(int) app
                    .btl_chr_img_no[use_idx] * 2 + 1];
                s= effect_request((int) btl_mon_atk_efe_dat[(int) app
                    .btl_chr_img_no[use_idx] * 2], app.efe_pos[0], app
                    .efe_pos[1], app.efe_pos[2], tag_idx, adv_wait +(int)
                    btl_mon_atk_efe_dat[(int) app.btl_chr_img_no[use_idx] * 2
                    + 1], btl_efe_size_get(app, tag_idx -1),
                    tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app,
                    tag_idx -1), 0);
                sub_chr_effect_req_chk(app, (int) btl_mon_atk_efe_dat[(int) app
                    .btl_chr_img_no[use_idx] * 2], use_idx, tag_idx -1,
                    adv_wait +(int) btl_mon_atk_efe_dat[(int) app
                    .btl_chr_img_no[use_idx] * 2 + 1], 1, 1);
                }
            else{
                s= effect_request(88, app.efe_pos[0], app.efe_pos[1], app
                    .efe_pos[2], tag_idx, adv_wait +(int) btl_mon_atk_efe_dat
                    [(int) app.btl_chr_img_no[use_idx] * 2 + 1],
                    btl_efe_size_get(app, tag_idx -1), tag_pos_vec_get(app,
                    use_idx), tag_pos_vec_get(app, tag_idx -1), 0);
                sub_chr_effect_req_chk(app, 88, use_idx, tag_idx -1, adv_wait
                    +(int) btl_mon_atk_efe_dat[(int) app.btl_chr_img_no[
                    use_idx] * 2 + 1], 1, 1);
                }
            }
        return s;
    }
    /// <summary>
    /// ply is a weapon type. With full effects, types 0 to 5 map through nor_atk_efe_no_tbl, e.g. 2
    /// gives 31, and 6 or more give 7; otherwise 88 is returned.
    /// </summary>
    private int get_btl_atk_efe_no(GameLib app, int ply) {
        int efe;
        if(!app.btl_auto_flg && app.sys_save[22] >= 1){
            efe= 7;
            if(ply < 6){
                if(ply >= nor_atk_efe_no_tbl.Length)
                    efe= 7;
                else
                    efe= (int) nor_atk_efe_no_tbl[ply];
                }
            }
        else
            efe= 88;
        return efe;
    }
    /// <summary>
    /// dat is a percentage of maximum HP in integer arithmetic: max 250 with dat 30 gives 75. A dat
    /// of 0 or less gives 1 HP, capped at the maximum.
    /// </summary>
    private void revival_set(GameLib app, int idx, int dat) {
        if(dat > 0)
            app.btl_chr_hp[idx]= app.btl_chr_hp_max[idx] * dat / 100;
        else{
            app.btl_chr_hp[idx]= 1;
            if(app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
                app.btl_chr_hp[idx]= app.btl_chr_hp_max[idx];
            }
        app.btl_chr_hp_write[idx]= app.btl_chr_hp[idx];
        // These masks keep only the listed flag bits and clear every other status bit.
        app.btl_chr_flg[idx]&= 33554432;
        app.btl_chr_flg2[idx]&= -1925184512;
        app.btl_chr_flg3[idx]&= 148;
        app.btl_chr_stat[idx]= 0;
        app.btl_act_que_time_cnt[idx]= app.btl_act_stn_time * 40;
        // The death count drops first, so the revived index lands at the end of the living
        // entries. Example: btl_chr_max 8 with 3 dead becomes 2 dead, and the index goes to slot
        // 5.
        app.btl_chr_death--;
        app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1]= (short)
            idx;
        int area;
        int loop;
        int ob;
        if(idx < app.btl_ply_max){
            if(app.btl_efe_obj_id_ijou[idx] != null)
                app.btl_efe_obj_id_ijou[idx].active= false;
            // area here holds an object index, not an area number.
            area= app.scr_hensu[1211 + app.btl_chr_area[idx]];
            obj_ani_end_set(app, 3, area, 1);
            app.btl_ply_death--;
            // A front-row area (below 3) may have a partner object at scr_hensu entry area + 3,
            // whose animation also ends. If the partner's hanten_otomo_chk result is nonzero, the
            // x scale is mirrored and kept in btl_chr_scale_kp.
            if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1211 + app
                .btl_chr_area[idx] + 3] != -1){
                area= app.scr_hensu[1211 + app.btl_chr_area[idx] + 3];
                if(area != -1)
                    obj_ani_end_set(app, 3, area, 1);
                if(app.scr_hensu[1211 + app.btl_chr_area[idx] + 3] >= 5
                    && hanten_otomo_chk(app.scr_hensu[409 + (app.scr_hensu[
                    1211 + app.btl_chr_area[idx] + 3] -5)]) != 0){
                    app.btl_chr_scale[idx, 0]*= -1f;
                    app.btl_chr_scale_kp[idx, 0]= app.btl_chr_scale[idx, 0];
                    }
                }
            // A nonzero result from soubi_kouka_chk code 111 is passed as the amount to
            // para_all_up_set.
            ob= soubi_kouka_chk(app, idx, 111);
            if(ob != 0)
                para_all_up_set(app, idx, ob, 0);
            jskill_chk(app, idx, 0);
            }
        else{
            if(app.btl_chr_vector[idx] != 0)
                app.btl_chr_vector[idx]= 0;
            // Scale is column 2 times the default size over 100: column 2 of 120 and a default
            // size of 1.5 give 1.8. The z scale is left as it was.
            app.btl_chr_scale[idx, 0]= app.monster_dat_tbl[idx - app
                .btl_ply_max][2] * btl_mon_def_size_get(app, idx - app
                .btl_ply_max, 0) / 100f;
            app.btl_chr_scale[idx, 1]= app.monster_dat_tbl[idx - app
                .btl_ply_max][2] * btl_mon_def_size_get(app, idx - app
                .btl_ply_max, 1) / 100f;
            // A negative column 0 is passed as -1, otherwise its low 8 bits. A nonzero result
            // mirrors the x scale.
            if(hanten_emy_chk(app.monster_dat_tbl[idx - app.btl_ply_max][0] <
                0 ? -1 : app.monster_dat_tbl[idx - app.btl_ply_max][0] & 255)
                != 0)
                app.btl_chr_scale[idx, 0]*= -1f;
            // When scr_hensu[478] is 171 and the enemy number is not 1, the object gets unit scale
            // and the camera alpha reset instead of the computed scale.
            if(app.scr_hensu[478] == 171 && app.btl_emy_no[idx - app
                .btl_ply_max] != 1){
                M_postScale(8 + idx - app.btl_ply_max, 1f, 1f, 1f);
                btl_cam_alpha_tra_reset(app, 2);
                app.non_pos_reset_flg= true;
                }
            else
                M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx,
                    0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2])
                    ;
            app.btl_mst_max++;
            app.btl_chr_death_turn[idx - app.btl_ply_max]= 0;
            app.btl_mst_zoku[idx - app.btl_ply_max]= (sbyte)app.
                monster_dat_tbl[idx - app.btl_ply_max][13];
            area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size
                [idx]);
            // Clears all 20 event counters and checks of the revived enemy.
            for(loop= 0; loop < (int) 20; loop++){
                app.btl_mon_ev_cnt[idx - app.btl_ply_max][loop]= 0;
                app.btl_mon_ev_chk[idx - app.btl_ply_max][loop]= false;
                }
            if((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16)
                 != 0)
                app.btl_chr_flg2[idx]|= 262144;
            }
        // Uses the same slot as btl_act_que_tbl, since the death count has not changed since then.
        app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1]= (
            short)idx;
    }
    /// <summary>
    /// Returns 0 when usable and 1 when refused. Outside mode 1 it also returns 2 for too little SP
    /// and 3 when chr_zoku_chk fails; 3 overrides 2. While btl_skl_use_select is not -1, any other
    /// skill is refused.
    /// </summary>
    private int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int
        mode) {
        int col;
        int s;
        int chk= 0;
        int loop;
        int disable_chk= 1;
        if(app.btl_skl_use_select != - 1 && app.btl_skl_use_select != (short)
            skill_no)
            return disable_chk;
        if(chk == 0)
            if(mode == 1){
                // Mode 1 converts chr through btl_tidx_get and uses that index s for area, SP cost
                // and cooldown. Column 10 equal to 272 refuses the skill in areas below 3.
                s= btl_tidx_get(app, chr);
                if(skill_data_tbl[skill_no][10] == 272 && app.btl_chr_area[s]
                     < 3)
                    chk= disable_chk;
                else{
                    col= ace_shouhi_sp_get(app, s, skill_data_tbl[skill_no][
                        0], skill_no);
                    // Once SP suffices, a skill with -6 in column 12 is refused while
                    // one or no character lives, unless column 9 is 22.
                    if(sp < col)
                        chk= disable_chk;
                    else if(skill_data_tbl[skill_no][12] == -6 &&
                        living_chr_get(app, 0) <= 1 && skill_data_tbl[
                        skill_no][9] != 22)
                        chk= disable_chk;
                    else if(skill_no >= 104 && skill_no < 120){
                        // Skills from 104 up to 120 share a cooldown, so any hero's
                        // cooldown blocks them. Combo flag 2 or fever mode waives every cooldown
                        // check.
                        for(loop= 0; loop < app.btl_ply_max; loop++){
                            if(app.skill_cool_time[loop, skill_no] != 0 && !
                                app.bcombo_ply_flg2 && !app.
                                btl_fever_mode_flg)
                                chk= disable_chk;
                            }
                        // From an area of 3 or more, a shared skill is also refused when it equals
                        // main_koudou_data[0, 3].
                        if(chk != disable_chk && app.btl_chr_area[s] >= 3
                            && app.main_koudou_data[0, 3] == skill_no)
                            chk= disable_chk;
                        }
                    else if(app.skill_cool_time[s, skill_no] != 0 && !app
                        .bcombo_ply_flg2 && !app.btl_fever_mode_flg)
                        chk= disable_chk;
                    }
                }
            else{
                // Outside mode 1 only skills with 10 or 12 in column 3, or 250 or 133
                // in column 9 or 10, are allowed.
                if(skill_data_tbl[skill_no][3] != 10 && skill_data_tbl[
                    skill_no][3] != 12 && skill_data_tbl[skill_no][
                    9] != 250 && skill_data_tbl[skill_no][10] != 250 &&
                    skill_data_tbl[skill_no][9] != 133 && skill_data_tbl[
                    skill_no][10] != 133)
                    chk= disable_chk;
                else if(sp < ace_shouhi_sp_get(app, btl_tidx_get(app, chr),
                    skill_data_tbl[skill_no][0], skill_no))
                    chk= 2;
                // chr_zoku_chk receives the unconverted chr.
                if(chk != disable_chk && chr_zoku_chk(app, chr, skill_no) == 0)
                    chk= 3;
                }
        return chk;
    }
    }
