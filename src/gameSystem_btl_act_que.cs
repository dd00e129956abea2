/*
 * Runs the battle turn queue and the actions of the character at its head. Each fighter has a
 * countdown in btl_act_que_time_cnt. que_tbl_move_chk lowers the countdowns by an agility figure.
 * act_que_time_cnt_zero_chk notices the first one that reaches zero and sets act_chr_flg.
 * que_tbl_reset sorts btl_act_que_tbl by ascending countdown, so entry 0 is always the next actor.
 * The *_dat_set methods and btl_escape_set then configure that head entry's command, phase and
 * timers. que_tbl_move_draw maps every countdown onto a horizontal gauge, and btl_chr_img_init
 * releases the battle's images, objects and effects.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// mon_que_icon_get indexes this table directly with btl_chr_img_no, so with two entries only
    /// image numbers 0 and 1 are valid. Both entries equal the icon that enemy numbers 0xa3 to 0xa8
    /// receive.
    /// </summary>
    private int[] mon_icon_tbl = { 0x0231, 0x0231 };	// 敵画像番号ごとの行動順アイコン
    /// <summary>
    /// Flattened pairs of (enemy number, icon number), read two at a time by
    /// mon_irregular_icon_chk. As initialised it is empty, so that search finds nothing and returns
    /// -1.
    /// </summary>
    private int[] mon_irregular_icon_tbl = new int[0];
    /// <summary>
    /// btl_item_use_dat_set indexes this table with the item's effect kind minus 1, and only for HP
    /// items whose kind is below 0x0e. Kind 1 therefore reads index 0.
    /// </summary>
    private short[] item_heal_hp_add_tbl = { 30 };	// 効果の種類 1.. ごとのHP回復量 (やくそう 30)
    /// <summary>
    /// btl_item_use_dat_set indexes this table with the item's effect kind minus 9, for items whose
    /// effect flags have bit 0x02.
    /// </summary>
    private short[] item_heal_mp_add_tbl;

    /// <summary>
    /// Frees the battle's visual resources in fixed id ranges, then nulls every effect reference it
    /// destroys, so later null checks see empty slots.
    /// </summary>
    private void btl_chr_img_init(GameLib app)
    {
        image_delete(app, 0x20);
        image_delete(app, 7);

        int i4 = 0;

        while (i4 < 4)
        {
            // Image slots 0x17 to 0x1a, one per loop pass.
            image_delete(app, i4 + 0x17);
            i4++;

        }

        i4 = 0;

        while (i4 < 6)
        {
            // scr_hensu[1211 + slot] holds the character id placed in battle slot i4. The value -1
            // marks an empty slot, and that case skips the id-based deletions below.
            int i1_3 = app.scr_hensu[1211 + i4];
            if (i1_3 >= app.sys_save[0x2b] && i1_3 != -1)
            {
                deleteGameObjectRec(i1_3);
            }
            if (i4 < 6)
            {
                deleteGameObjectRec(0xf + i4);

                // Each slot owns 16 consecutive object ids starting at 0x15 + slot * 16. For
                // example, slot 2 covers 0x35 to 0x44.
                for (int i1_2 = 0; i1_2 < 0x10; i1_2++)
                {
                    deleteGameObjectRec(0x15 + i4 * 0x10 + i1_2);
                }

                deleteTexRec(100 + i4);
                deleteTexRec(0x72 + i4);
                deleteTexRec(0x7a + i4);
            }
            // Shadow objects are keyed by character id, at 0x76 + id, not by slot. They exist only
            // when shadow_use_flg is off.
            if (!app.shadow_use_flg && i1_3 != -1)
            {
                deleteGameObjectRec(0x76 + i1_3);
            }
            i4++;
        }
        i4 = 0;
        for (; i4 < 0xc; i4++)
        {
            if (app.btl_efe_obj_id_ijou[i4] != null)
            {
                // Unity's Destroy takes effect after the current frame, so the object is
                // deactivated first to hide it immediately.
                app.btl_efe_obj_id_ijou[i4].SetActive(false);
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[i4]);
                app.btl_efe_obj_id_ijou[i4] = null;
            }
        }
        deleteGameObjectRec(6);
        if (!app.shadow_use_flg)
        {
            deleteGameObjectRec(0x7c);
        }
        // The per-member objects 8 to 11 and textures 0x6c to 0x6f are released only when
        // btl_short_cut_num is below 0x10.
        if (app.btl_short_cut_num < 0x10)
        {
            i4 = 0;
            for (; i4 < 4; i4++)
            {
                deleteGameObjectRec(8 + i4);
                // With shadows off the shadow object is always removed. With shadows on, it is
                // kept only when scr_hensu[0x1de] is 0xa9 or 0xab.
                if (!app.shadow_use_flg)
                {
                    deleteGameObjectRec(0x7e + i4);
                }
                else if (app.scr_hensu[0x1de] != 0xa9 &&
                    app.scr_hensu[0x1de] != 0xab)
                {
                    deleteGameObjectRec(0x7e + i4);
                }
                deleteTexRec(0x6c + i4);
            }
        }
        // Clears all 0x15 (21) pending object animation requests, so nothing keeps animating a
        // deleted object.
        for (i4 = 0; i4 < 0x15; i4++)
        {
            app.btl_obj_ani_req[i4] = null;
        }
        if (app.lboss_gokou_id != null)
        {
            UnityEngine.Object.Destroy(app.lboss_gokou_id);
            app.lboss_gokou_id = null;
        }
        i4 = 0;
        for (; i4 < 10; i4++)
        {
            if (app.btl_efe_obj_id_tag[i4] != null)
            {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_tag[i4]);
                app.btl_efe_obj_id_tag[i4] = null;
            }
        }
        i4 = 0;
        for (; i4 < 8; i4++)
        {
            if (app.btl_efe_obj_id[i4] != null)
            {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id[i4]);
                app.btl_efe_obj_id[i4] = null;
            }
        }
        i4 = 0;
        for (; i4 < 4; i4++)
        {
            if (app.btl_efe_obj_id_emy[i4] != null)
            {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i4]);
                app.btl_efe_obj_id_emy[i4] = null;
            }
        }
        // Resets the kept texture-name list and the scale of 2D object 1 for the next scene.
        keep_read_tex_name_reset();
        gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
        return;
    }

    /// <summary>
    /// Sets up a normal attack for the queue head (btl_act_que_tbl[0]), setting phase 4 and effect
    /// 0x0d for the next step of the battle flow.
    /// </summary>
    private void btl_attack_dat_set(GameLib app)
    {
        int p38;

        p38 = app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[0]]];
        app.skillIdxSta = 0;

        app.startbtlaniTime = app.btlaniTime = 0x1e;

        // The full timing (30 animation frames plus a wait of 10) applies only when the auto flag
        // was not just toggled, sys_save[0x16] is at least 1, and auto battle is off. Otherwise
        // the attack plays in 6 frames with no wait and atk_auto_flg set.
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[0x16] >= 1 && !app.btl_auto_flg)
        {
            app.atk_btl_wait = 0x0a;
        }
        else
        {
            app.btlaniTime = 0x06;
            app.atk_btl_wait = 0x00;
            app.atk_auto_flg = true;
        }

        app.selBtl = 0x04;
        app.btl_com_dat = 0x01;
        app.btl_effect = 0x0d;
        app.btl_pha = 0x04;
        app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] |= 0x02;

        return;
    }

    /// <summary>
    /// s_idx is a position in have_item_list, which here holds skill ids rather than items. tag is
    /// stored as the head actor's skill target.
    /// </summary>
    private void btl_skill_use_dat_set(GameLib app, int s_idx, int tag)
    {
        int p38;

        app.btl_com_dat = 2;
        app.k_skl_idx = app.have_item_list[s_idx];
        app.skillIdxSta = app.have_item_list[s_idx];
        // Bit 0x04 marks the actor as using a skill. que_tbl_move_draw draws marker 0x219 over
        // later queue entries carrying it, and skips the phase-2 enemy highlight while the head
        // carries it.
        app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] |= 0x04;
        app.btl_chr_skill[(int) app.btl_act_que_tbl[0]] = (short) app.k_skl_idx;
        app.btl_moji_flg |= 0x0800;
        app.btlaniTime = 0x18;
        app.moji_time = 0x16;
        app.btl_chr_skill_tag[(int) app.btl_act_que_tbl[0]] = (sbyte) tag;
        app.btl_effect = 0x18;
        app.btl_pha = 0x04;

        p38 = app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[0]]];

        // Column 5 of the skill table equal to 0x0a means no wait effect, and only
        // non_pos_reset_flg is set. Any other value spawns a particle named efe_wait<character id>
        // at the actor's position. It then looks that particle up by name and keeps it in
        // btl_efe_obj_id[character id], whose first eight entries btl_chr_img_init clears.
        if (skill_data_tbl[app.skillIdxSta][5] - 0x0a != 0)
        {
            String s5 = String.Format("efe_wait{0}", p38);

            efe_pos_set(app, (short) app.btl_act_que_tbl[0], 0x01);
            // efe_pos is held in hundredths, so each coordinate is divided by 100 to get world
            // units.
            efe_particle_set(0x00, (float) app.efe_pos[0] / 100f, (float) app.efe_pos[1] / 100f, (float) app.efe_pos[2] / 100f,
                0f, 1.0f, 1.0f, 0f, Vector3.zero, Vector3.zero, s5);

            app.btl_efe_obj_id[p38] = GameObject.Find(s5);
        }
        else
        {
            app.non_pos_reset_flg = true;
        }

        return;
    }

    /// <summary>
    /// Appends to have_item_list without clearing it, so a caller wanting a fresh list must zero
    /// have_item_list_max first. scr_hensu[1498] is the count of held item ids, and the ids
    /// themselves start at scr_hensu[1499]. An id is kept when it is below no_max and its effect
    /// kind (column 2) lies in efe_min..efe_max, both ends inclusive. For example, with no_max 100
    /// and efe_min = efe_max = 1, only ids under 100 whose kind is 1 are added.
    /// </summary>
    private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max)
    {
        int i3;
        int p38;

        for (i3 = 0; i3 < app.scr_hensu[1498]; ++i3)
        {
            if (app.scr_hensu[1499 + i3] < no_max)
            {
                p38 = app.scr_hensu[1499 + i3];

                if (item_dat_tbl[p38][2] >= efe_min && item_dat_tbl[p38][2] <= efe_max)
                {
                    app.have_item_list[app.have_item_list_max] = (short) p38;
                    app.have_item_list_max = (short) (app.have_item_list_max + 1);
                }
            }
        }

        return;
    }

    /// <summary>
    /// emy_idx is a battle index where enemies follow the players, so btl_ply_max is subtracted to
    /// reach the enemy-relative btl_emy_no. Returns the icon paired with the first matching enemy
    /// number, or -1 when no pair matches.
    /// </summary>
    private int mon_irregular_icon_chk(GameLib app, int emy_idx)
    {
        int p28;
        int p38;
        int p48;

        p38 = -1;

        for (p48 = mon_irregular_icon_tbl.Length / 2, p28 = 0; p28 < p48; ++p28)
        {
            if (mon_irregular_icon_tbl[p28 * 2] == app.btl_emy_no[emy_idx - app.btl_ply_max])
            {
                p38 = mon_irregular_icon_tbl[(p28 * 2) + 1];

                break;
            }
        }

        return p38;
    }

    /// <summary>
    /// The icon is chosen in priority order. The override table comes first. Next, enemy numbers
    /// 0xa3 to 0xa8 get icon 0x0231, but only while their agility is nonzero. Last, the table
    /// indexed by the enemy's image number is used.
    /// </summary>
    private int mon_que_icon_get(GameLib app, int emy_idx)
    {
        int p30;

        p30 = mon_irregular_icon_chk(app, emy_idx);

        if (p30 == -1)
        {
            if (app.btl_emy_no[emy_idx - app.btl_ply_max] >= 0xa3 &&
                app.btl_emy_no[emy_idx - app.btl_ply_max] < 0xa9 &&
                app.btl_chr_agl[emy_idx] != 0x00)
            {
                p30 = 0x0231;
            }
            else {
                p30 = mon_icon_tbl[app.btl_chr_img_no[emy_idx]];
            }
        }

        return p30;
    }

    /// <summary>
    /// Draws the turn gauge: a half-transparent backing, a three-piece frame, then one icon per
    /// living queue entry. The bar length is L = 0x248 + screen_ofx - 0x3a, and an entry's x offset
    /// is L * countdown / (btl_act_stn_time * 40), capped at L. For example, with screen_ofx 0, L
    /// is 526. With btl_act_stn_time 10 the divisor is 400, so a countdown of 200 sits at offset
    /// 263 and a countdown of 0 sits at the left edge, ready to act.
    /// </summary>
    private void que_tbl_move_draw(GameLib app)
    {
        int p48;
        int p30;
        int p40;
        int p38;
        int p28;
        int p24;
        int p32;
        int p36;
        int p44;
        int p56;
        Color savedCol;

        p24 = app.btl_start_mov_wait * 0x03;
        p28 = -screen_ofx;
        p32 = screen_ofy * -1 - 1;
        p48 = p28;
        p36 = p32 - 0x15;
        p30 = 0x241 + screen_ofx;

        // setColor writes req_col2, so the previous colour is saved here and restored after the
        // rectangle is filled.
        savedCol = req_col2;
        setColor(0);

        fillRect_half(p28 + 4, p32 + 5, p30 - 8, 0x39, 0x32);

        req_col2 = savedCol;

        // The middle frame piece starts 0x20 in and is stretched horizontally by (p30 - 0x40) *
        // 100 / 32, where 0x64 is the unscaled size used by the other calls. The left and right
        // caps are then drawn at each end.
        draw_ptn_sub(app, 0xe5, p28 + 0x20, p32, (p30 - 0x40) * 0x64 / 32, 0x64, 0x00);
        draw_ptn_sub(app, 0xe4, p28, p32, 0x64, 0x64, 0x00);
        draw_ptn_sub(app, 0xe6, p28 + (p30 - 1) - 0x20, p32, 0x64, 0x64, 0x00);

        draw_ptn_sub(app, 0x5d, p28 + 0x31, p32, 0x64, 0x64, 0x00);

        p40 = app.btl_act_stn_time * 0x28;
        // Walks from the last living queue position down to 0, so the head's icon is drawn last
        // and sits on top. Players use the upper row, and enemies use a row 0x1e lower.
        p48 = app.btl_chr_max - app.btl_chr_death - 0x01;

        while (p48 >= 0x00)
        {
            if (app.btl_chr_hp[(int) app.btl_act_que_tbl[p48]] > 0x00)
            {
                p56 = ((0x248 + screen_ofx - 0x0a - 0x30) * app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[p48]]) / p40;

                if (p56 > 0x248 + screen_ofx - 0x0a - 0x30)
                {
                    p56 = 0x248 + screen_ofx - 0x0a - 0x30;
                }

                if (app.btl_act_que_tbl[p48] < app.btl_ply_max)
                {
                    // While the head player is acting, its icon is pinned to the left edge
                    // whatever its countdown holds.
                    if (p48 == 0x00 && app.act_chr_flg == true)
                    {
                        p56 = 0x00;
                    }

                    // Character ids of 5 and above take their icon from btl_otomo_act_icon,
                    // through the table at scr_hensu[409 + id - 5]. Lower ids use icon 0x191 + id.
                    if (app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[p48]]] >= 0x05)
                    {
                        draw_ptn(app, btl_otomo_act_icon[app.scr_hensu[409 + (app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[p48]]] - 0x05)]],
                            p28 + p56 + 0x05, p32 + 0x04);
                    }
                    else {
                        draw_ptn(app, 0x191 + app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[p48]]],
                            p28 + p56 + 0x05, p32 + 0x04);
                    }

                    if ((app.btl_chr_flg[(int) app.btl_act_que_tbl[p48]] & 0x04) != 0x00 && p48 != 0x00)
                    {
                        draw_ptn(app, 0x219, p28 + p56 + 0x04, p32 + 0x03);
                    }
                }
                else
                {
                    p38 = 0x64;

                    // A nonzero btl_mst_zoku value selects frame 0x195 + value - 1, and zero
                    // selects frame 0x197. The enemy icon is drawn over it, offset by 6 pixels.
                    if (app.btl_mst_zoku[app.btl_act_que_tbl[p48] - app.btl_ply_max] != 0x00)
                    {
                        draw_ptn(app, 0x195 + app.btl_mst_zoku[app.btl_act_que_tbl[p48] - app.btl_ply_max] - 0x01, p28 + p56 + 0x05, p32 + 0x04 + 0x1e);
                    }
                    else {
                        draw_ptn(app, 0x197, p28 + p56 + 0x05, p32 + 0x04 + 0x1e);
                    }

                    draw_ptn_sub(app, mon_que_icon_get(app, app.btl_act_que_tbl[p48]), p28 + p56 + 0x05 + 0x06, p32 + 0x05 + 0x1e + 0x02, p38, p38, 0x00);

                    if ((app.btl_chr_flg[(int) app.btl_act_que_tbl[p48]] & 0x04) != 0x00 && p48 != 0x00)
                    {
                        draw_ptn(app, 0x219, p28 + p56 + 0x04, p32 + 0x03 + 0x1e);
                    }
                }
            }

            p48 -= 0x01;
        }

        // In phase 2, when an enemy is selected (com_set_selUse, enemy-relative) and the head is
        // not using a skill, that enemy's gauge icon blinks. It is visible during the first 12
        // frames of every 24-frame cycle of sysTim.
        if (app.btl_pha == 0x02 && app.com_set_selUse != -1 &&
            (app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] & 0x04) == 0x00)
        {
            p44 = ((0x248 + screen_ofx - 0x0a - 0x30) * app.btl_act_que_time_cnt[app.com_set_selUse + app.btl_ply_max]) / p40;

            if (p44 > 0x248 + screen_ofx - 0x0a - 0x30)
            {
                p44 = 0x248 + screen_ofx - 0x0a - 0x30;
            }

            p38 = 0x64;

            if (app.btl_mst_zoku[app.com_set_selUse] != 0x00)
            {
                draw_ptn(app, 0x195 + app.btl_mst_zoku[app.com_set_selUse] - 0x01, p28 + p44 + 0x05, p32 + 0x04 + 0x1e);
            }
            else {
                draw_ptn(app, 0x197, p28 + p44 + 0x05, p32 + 0x04 + 0x1e);
            }

            draw_ptn_sub(app, mon_que_icon_get(app, app.com_set_selUse + app.btl_ply_max), p28 + p44 + 0x05 + 0x06, p32 + 0x05 + 0x1e + 0x02, p38, p38, 0x00);

            if (app.sysTim % 0x18 < 0x0c)
            {
                draw_ptn(app, 0x21a, p28 + p44 + 0x04, p32 + 0x03 + 0x1e);
            }
        }
        else if (app.btl_pha == 0x07 || app.btl_pha == 0x06 || app.btl_pha == 0x04)
        {
            // In phases 4, 6 and 7, every queue entry listed as a current target blinks at its
            // gauge position.
            if (app.Attack_Target != -1)
            {
                p48 = app.btl_chr_max - app.btl_chr_death - 0x01;

                while (p48 >= 0x00)
                {
                    // Scans up to 0xbb8 target slots and stops at the first slot that is not -1
                    // and that matches. A slot matches when it equals this entry, or, when this
                    // entry is the head player, when its area equals this entry's area mod 3. The
                    // loop ends early only on a match, so p56 < 0xbb8 afterwards means the entry
                    // is targeted.
                    for (p56 = 0x00; p56 < 0xbb8 && (app.btl_tag_set_tbl[p56] == -1 ||
                        (app.btl_act_que_tbl[p48] != app.btl_tag_set_tbl[p56] && (p48 != 0x00 ||
                        app.btl_act_que_tbl[p48] >= app.btl_ply_max ||
                        app.btl_chr_area[app.btl_act_que_tbl[p48]] % 0x03 != app.btl_chr_area[app.btl_tag_set_tbl[p56]]))); ++p56)
                    {
                        ;
                    }

                    if (p56 < 0xbb8)
                    {
                        p44 = ((0x248 + screen_ofx - 0x0a - 0x30) * app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[p48]]) / p40;

                        if (p44 > 0x248 + screen_ofx - 0x0a - 0x30)
                        {
                            p44 = 0x248 + screen_ofx - 0x0a - 0x30;
                        }

                        if (app.btl_act_que_tbl[p48] < app.btl_ply_max)
                        {
                            if (p48 == 0x00 && app.act_chr_flg == true)
                            {
                                p44 = 0x00;
                            }

                            if (app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[p48]]] >= 0x05)
                            {
                                draw_ptn(app, btl_otomo_act_icon[app.scr_hensu[409 + (app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[p48]]] - 0x05)]],
                                    p28 + p44 + 0x05, p32 + 0x04);
                            }
                            else {
                                draw_ptn(app, 0x191 + app.scr_hensu[1211 + app.btl_chr_area[(int) app.btl_act_que_tbl[p48]]],
                                    p28 + p44 + 0x05, p32 + 0x04);
                            }

                            if (app.sysTim % 0x18 < 0x0c)
                            {
                                draw_ptn(app, 0x21a, p28 + p44 + 0x04, p32 + 0x03);
                            }
                        }
                        else
                        {
                            p38 = 0x64;

                            if (app.btl_mst_zoku[app.btl_act_que_tbl[p48] - app.btl_ply_max] != 0x00)
                            {
                                draw_ptn(app, 0x195 + app.btl_mst_zoku[app.btl_act_que_tbl[p48] - app.btl_ply_max] - 0x01, p28 + p44 + 0x05, p32 + 0x04 + 0x1e);
                            }
                            else {
                                draw_ptn(app, 0x197, p28 + p44 + 0x05, p32 + 0x04 + 0x1e);
                            }

                            draw_ptn_sub(app, mon_que_icon_get(app, app.btl_act_que_tbl[p48]), p28 + p44 + 0x05 + 0x06, p32 + 0x05 + 0x1e + 0x02, p38, p38, 0x00);

                            if (app.sysTim % 0x18 < 0x0c)
                            {
                                draw_ptn(app, 0x21a, p28 + p44 + 0x04, p32 + 0x03 + 0x1e);
                            }
                        }
                    }

                    p48 -= 0x01;
                }
            }
        }

        return;
    }

    /// <summary>
    /// Advances the countdowns while no actor is chosen and kakure_end_flg is off. Outside auto
    /// battle this is one tick per call. In auto battle it loops until someone reaches zero, and
    /// after more than 200 extra passes it forces act_chr_flg to end the loop.
    /// </summary>
    private void que_tbl_move_chk(GameLib app)
    {
        int p38;
        int p28;
        int p32;
        int p36;
        bool p37;

        p37 = false;

        if (app.act_chr_flg == false && app.kakure_end_flg == false)
        {
            p28 = 0x00;

            while (true)
            {
                // If a countdown is already at zero, that actor is taken as is and no countdowns
                // are lowered this pass.
                p37 = act_que_time_cnt_zero_chk(app);

                if (p37 == false)
                {
                    for (p38 = 0x00; p38 < app.btl_chr_max; ++p38)
                    {
                        if (app.btl_chr_hp[p38] > 0x00 && (app.btl_chr_flg[p38] & 0x01000000) == 0x00)
                        {
                            // Only living characters without flag 0x01000000 tick. Enemies always
                            // tick, but players tick only from areas 0 to 2.
                            if (p38 >= app.btl_ply_max || app.btl_chr_area[p38] < 0x03)
                            {
                                // Speed is base agility plus agl2, plus base agility times the two
                                // bonus percentages. For example, agl 40, agl2 0 and a 25% bonus
                                // give 40 + 10 = 50.
                                p32 = app.btl_chr_agl[p38] + app.btl_chr_agl2[p38] + ((app.btl_chr_agl[p38] * (app.btl_chr_add_agl[p38] + app.btl_chr_add_agl2[p38])) / 0x64);

                                // A front slot with a partner in area + 3 averages its speed with
                                // the partner's base agility. For example, speed 50 with a partner
                                // of agility 30 gives (50 + 30) / 2 = 40.
                                if (app.btl_chr_area[p38] < 0x03 && app.scr_hensu[1211 + app.btl_chr_area[p38] + 0x03] != -1)
                                {
                                    p36 = btl_area_chr_get(app, app.btl_chr_area[p38] + 0x03);
                                    p32 = (p32 + app.btl_chr_agl[p36]) / 0x02;
                                }

                                // With leader_kouka 6, enemy speed rises by 15 percent in integer
                                // steps. For example, 40 becomes 40 + 600 / 100 = 46.
                                if (app.leader_kouka == 0x06 && p38 >= app.btl_ply_max)
                                {
                                    p32 += (p32 * 0x0f) / 0x64;
                                }

                                // Characters for whom btl_stat_chk reports status 8192, or who
                                // have flg3 bit 0x40000, keep their countdown unchanged.
                                // Countdowns are floored at 0.
                                if (btl_stat_chk(app, p38, 8192) == 0x00 &&
                                    (app.btl_chr_flg3[p38] & 0x40000) == 0x00)
                                {
                                    app.btl_act_que_time_cnt[p38] -= p32;

                                    if (app.btl_act_que_time_cnt[p38] <= 0x00)
                                    {
                                        app.btl_act_que_time_cnt[p38] = 0x00;
                                    }
                                }
                            }
                        }
                    }

                    // The return value is ignored here because a hit sets act_chr_flg, which the
                    // loop-exit test below reads.
                    act_que_time_cnt_zero_chk(app);
                }

                que_tbl_reset(app);

                if (app.act_chr_flg == true || p37 == true || app.btl_auto_flg == false)
                {
                    break;
                }

                p28 += 0x01;

                if (p28 > 0xc8)
                {
                    app.act_chr_flg = true;

                    break;
                }
            }
        }

        return;
    }

    /// <summary>
    /// Walks the sorted queue and takes the first living entry that is not under status 8192 and
    /// whose countdown is at or below zero. Because the queue is ascending, that entry has the
    /// lowest countdown among those eligible. It is clamped to 0, the queue is re-sorted,
    /// act_chr_flg is set and true is returned. Otherwise it returns false and changes nothing.
    /// </summary>
    private bool act_que_time_cnt_zero_chk(GameLib app)
    {
        int p28;
        bool p32;

        p32 = false;
        p28 = 0x00;

        while (p28 < app.btl_chr_max - app.btl_chr_death)
        {
            if (app.btl_chr_hp[(int) app.btl_act_que_tbl[p28]] > 0x00 &&
                btl_stat_chk(app, app.btl_act_que_tbl[p28], 8192) == 0x00 &&
                app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[p28]] <= 0x00)
            {
                app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[p28]] = 0x00;

                que_tbl_reset(app);

                app.act_chr_flg = true;
                p32 = true;

                break;
            }

            ++p28;
        }

        return p32;
    }

    /// <summary>
    /// Exchange-sorts the first btl_chr_max - btl_chr_death queue entries into ascending countdown
    /// order. For example, countdowns [5, 0, 3] become [0, 5, 3] after the first pass and [0, 3, 5]
    /// after the second.
    /// </summary>
    private void que_tbl_reset(GameLib app)
    {
        int i3;
        int i5;
        int i4;

        // During a tutorial battle wait the order is left untouched.
        if (app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0x00)
        {
            return;
        }

        i5 = 0x00;

        while (i5 < app.btl_chr_max - app.btl_chr_death - 0x01)
        {
            i4 = i5 + 0x01;

            while (i4 < app.btl_chr_max - app.btl_chr_death)
            {
                if (app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i4]] <
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i5]])
                {
                    i3 = app.btl_act_que_tbl[i5];
                    app.btl_act_que_tbl[i5] = app.btl_act_que_tbl[i4];
                    app.btl_act_que_tbl[i4] = (short) i3;
                }

                ++i4;
            }

            ++i5;
        }

        return;
    }

    /// <summary>
    /// Staggers the starting countdowns. Modes 0 and 1 shrink the countdowns of players or enemies
    /// respectively, and mode 2 or 3 places one side at fixed steps and shrinks the other. Any
    /// other mode does nothing. The side being shrunk starts from p41 = max(btl_ply_max,
    /// btl_emy_max) - 1 in modes 0 and 1, and from its own count - 1 in modes 2 and 3. p41 drops by
    /// one per member in queue order.
    /// </summary>
    private void act_time_ini(GameLib app, int mode)
    {
        int i2;
        int p41;

        p41 = app.btl_ply_max;

        if (app.btl_ply_max < app.btl_emy_max)
        {
            p41 = app.btl_emy_max;
        }

        --p41;

        if (mode == 0x00)
        {
            i2 = 0x00;

            while (i2 < app.btl_chr_max)
            {
                if (app.btl_act_que_tbl[i2] < app.btl_ply_max)
                {
                    // The integer percentage ((L - 13 * p41) * 100) / L is taken first, then the
                    // countdown is multiplied by it and divided by 100. For example, with L 526
                    // and p41 3 the factor is 48700 / 526 = 92, so a countdown of 400 becomes 368.
                    // Earlier queue members get larger cuts and so sit further left.
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] *=
                        ((0x248 + screen_ofx - 0x0a - 0x30 - 0x0d * p41) * 0x64) /
                        (0x248 + screen_ofx - 0x0a - 0x30);

                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] /= 0x64;

                    --p41;
                }

                ++i2;
            }
        }
        else if (mode == 0x01)
        {
            i2 = 0x00;

            while (i2 < app.btl_chr_max)
            {
                if (app.btl_act_que_tbl[i2] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] *=
                        ((0x248 + screen_ofx - 0x0a - 0x30 - 0x0d * p41) * 0x64) /
                        (0x248 + screen_ofx - 0x0a - 0x30);

                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] /= 0x64;

                    --p41;
                }

                ++i2;
            }
        }
        else if (mode == 0x02)
        {
            p41 = 0x00;
            i2 = 0x00;

            while (i2 < app.btl_chr_max)
            {
                if (app.btl_act_que_tbl[i2] < app.btl_ply_max)
                {
                    // In mode 2 the players' countdowns are overwritten so that the k-th player in
                    // queue order sits 13 * k gauge pixels right of the edge. For example, with
                    // btl_act_stn_time 10 and L 526, k = 1 gives 400 * 13 / 526 = 9, and the first
                    // player starts at 0.
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] = app.btl_act_stn_time * 0x28 *
                        (0x0d * p41) / (0x248 + screen_ofx - 0x0a - 0x30);

                    ++p41;
                }

                ++i2;
            }

            p41 = app.btl_emy_max - 0x01;
            i2 = 0x00;

            while (i2 < app.btl_chr_max)
            {
                if (app.btl_act_que_tbl[i2] >= app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] *=
                        ((0x248 + screen_ofx - 0x0a - 0x30 - 0x0d * p41) * 0x64) /
                        (0x248 + screen_ofx - 0x0a - 0x30);

                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] /= 0x64;

                    --p41;
                }

                ++i2;
            }
        }
        else if (mode == 0x03)
        {
            p41 = 0x00;
            i2 = 0x00;

            while (i2 < app.btl_chr_max)
            {
                if (app.btl_act_que_tbl[i2] >= app.btl_ply_max)
                {
                    // Mode 3 mirrors mode 2: enemies are stepped from 0, and players are then
                    // shrunk from btl_ply_max - 1.
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] = app.btl_act_stn_time * 0x28 *
                        (0x0d * p41) / (0x248 + screen_ofx - 0x0a - 0x30);

                    ++p41;
                }

                ++i2;
            }

            p41 = app.btl_ply_max - 0x01;
            i2 = 0x00;

            while (i2 < app.btl_chr_max)
            {
                if (app.btl_act_que_tbl[i2] < app.btl_ply_max)
                {
                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] *=
                        ((0x248 + screen_ofx - 0x0a - 0x30 - 0x0d * p41) * 0x64) /
                        (0x248 + screen_ofx - 0x0a - 0x30);

                    app.btl_act_que_time_cnt[(int) app.btl_act_que_tbl[i2]] /= 0x64;

                    --p41;
                }

                ++i2;
            }
        }

        return;
    }

    /// <summary>
    /// i_idx is a position in have_item_list. When mode is 0, the actor's alpha and colour are only
    /// restored. Any other mode computes a heal or effect amount into btl_damage_point, which stays
    /// -1 when no effect flag matches. In both modes the item's targets are set and the log message
    /// is written.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int i_idx, int mode, int tag)
    {
        int p40;
        int p56;

        app.btl_com_dat = 0x03;
        app.btl_effect = 0x0e;
        app.btl_pha = 0x04;
        // btl_item_use_cnt counts items used and is capped at 4.
        app.btl_item_use_cnt += 0x01;

        if (app.btl_item_use_cnt > 0x04)
        {
            app.btl_item_use_cnt = 0x04;
        }

        // scr_flg[720 + id] is the stock of that item. The list is rebuilt only when the stock
        // reaches zero for an id below 0x64.
        --app.scr_flg[720 + app.have_item_list[i_idx]];

        if (app.scr_flg[720 + app.have_item_list[i_idx]] == 0x00 && app.have_item_list[i_idx] < 0x64)
        {
            have_item_list_reset(app);
        }

        app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] |= 0x10000000;
        app.moji_time = 0x28;

        if (mode == 0x00)
        {
            app.btl_chr_alpha[(int) app.btl_act_que_tbl[0]] = 0x64;
            g3d_col_set_chr(app, app.btl_chr_area[(int) app.btl_act_que_tbl[0]], app.btl_chr_col[(int) app.btl_act_que_tbl[0], 0],
                app.btl_chr_col[(int) app.btl_act_que_tbl[0], 1], app.btl_chr_col[(int) app.btl_act_que_tbl[0], 2], 1f, 0x00);
        }
        else
        {
            app.btl_damage_point = -1;

            // Column 2 of the effect table holds flags, and the first matching flag wins. For bit
            // 0x01 (HP), an effect kind of 0x0e or more reads row 2 of item_heal_hmp_add_tbl at
            // kind - 0x0e, and a lower kind reads item_heal_hp_add_tbl at kind - 1. Bit 0x02 (MP)
            // reads at kind - 9. Bit 0x20000000 takes column 3 as the amount itself.
            if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x01) != 0x00)
            {
                if (item_dat_tbl[app.have_item_list[i_idx]][2] >= 0x0e)
                {
                    app.btl_damage_point = item_heal_hmp_add_tbl[0x02][item_dat_tbl[app.have_item_list[i_idx]][2] - 0x0e];
                }
                else {
                    app.btl_damage_point = item_heal_hp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 0x01];
                }
            }
            else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x02) != 0x00)
            {
                app.btl_damage_point = item_heal_mp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2] - 0x09];
            }
            else if ((item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x20000000) != 0x00)
            {
                app.btl_damage_point = item_effect_no_tbl[app.have_item_list[i_idx]][3];
            }
        }

        btl_target_reset(app);
        // Column 1 of the effect table gives the target range that skl_target_set expands from
        // tag. The first resulting target becomes Attack_Target.
        skl_target_set(app, tag, item_effect_no_tbl[app.have_item_list[i_idx]][1]);
        tag_req_wait_set(app, tag);

        app.Attack_Target = (sbyte) app.btl_tag_set_tbl[0];

        if (app.btl_auto_flg == false && app.sys_save[0x16] >= 0x01)
        {
            app.btl_acm_mov_wait = 0x40;
        }

        // Effects play only with sys_save[0x16] at least 1 and auto battle off. Each valid target
        // gets effect column 0, delayed by 0x44 frames plus its own request wait. battle_efe_idx
        // keeps the last index that was not -1.
        if (app.sys_save[0x16] >= 0x01 && app.btl_auto_flg == false)
        {
            p56 = 0x00;

            while (p56 < app.tag_set_idx_max)
            {
                if (app.btl_tag_set_tbl[p56] != -1)
                {
                    app.efe_pos[0] = 0;
                    app.efe_pos[1] = 0;
                    app.efe_pos[2] = 0;

                    efe_pos_set(app, app.btl_tag_set_tbl[p56], 0);

                    p40 = effect_request(item_effect_no_tbl[app.have_item_list[i_idx]][0], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                        app.btl_tag_set_tbl[p56] + 1, 0x44 + app.btl_req_wait_time[app.btl_tag_set_tbl[p56]],
                        btl_efe_size_get(app, app.btl_tag_set_tbl[p56]), tag_pos_vec_get(app, app.btl_act_que_tbl[0]),
                        tag_pos_vec_get(app, app.btl_tag_set_tbl[p56]), 0x00);

                    if (p40 != -1)
                    {
                        app.battle_efe_idx = (short) p40;
                    }

                    sub_chr_effect_req_chk(app, item_effect_no_tbl[app.have_item_list[i_idx]][0], app.btl_act_que_tbl[0], app.btl_tag_set_tbl[p56],
                        0x44 + app.btl_req_wait_time[app.btl_tag_set_tbl[p56]], 0x00, 0x01);

                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 0x14;
                }

                ++p56;
            }

            app.not_flip_cnt = 0x03;
        }
        else
        {
            // Without effects there is nothing to wait for, so the animation timer is zeroed.
            app.btlaniTime = 0x00;
        }

        btl_msg_log_set(app, item_nam_tbl[app.have_item_list[i_idx]], String.Empty, -1);

        return;
    }

    /// <summary>
    /// For a player, the result is 0x7a plus the character id in its slot, since 0x4bb equals the
    /// 1211 slot table used elsewhere. For an enemy the result is -1.
    /// </summary>
    private int get_eishou_efe(GameLib app, int chr_idx)
    {
        int p36;

        p36 = -1;

        if (chr_idx < app.btl_ply_max)
        {
            p36 = 0x7a + app.scr_hensu[0x4bb + app.btl_chr_area[chr_idx]];
        }

        return p36;
    }

    /// <summary>
    /// Handles an escape over several calls. The first call, made while head flags 0x18 are clear,
    /// decides the outcome and sets bit 0x08 for success or 0x10 for failure. Later calls count
    /// btlaniTime down and then change phase. A nonzero mode forces success, skips the run-off
    /// movement and the message, and goes straight to phase 0x10.
    /// </summary>
    private void btl_escape_set(GameLib app, int mode)
    {
        int p38;
        int p32;
        String p40;

        if ((app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] & 0x18) == 0x00)
        {
            if (app.btl_esc_flg == true || mode != 0x00)
            {
                // On success all rewards and the counts of monsters and items are cleared, so
                // fleeing earns nothing.
                app.btl_mst_max = 0x00;
                app.btl_get_exp = 0x00;
                app.btl_get_gold = 0x00;
                app.get_item_cnt = 0x00;
                app.mayose_btl_num = 0x00;

                app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0x00;

                p38 = 0x00;

                while (p38 < app.btl_chr_max)
                {
                    app.btl_chr_flg[(int) app.btl_act_que_tbl[p38]] = 0x00;
                    // Each fighter's flags are zeroed, and flg2 keeps only the bits in this mask.
                    // Bit 0x08 is set again on the head afterwards.
                    app.btl_chr_flg2[(int) app.btl_act_que_tbl[p38]] &= unchecked((int) 0x8d400404);

                    if (p38 < app.btl_ply_max)
                    {
                        p32 = app.scr_hensu[1211 + app.btl_chr_area[p38]];

                        // Each living player with a scene object moves 5 units toward negative x
                        // over 20 frames. If it is not already flipped according to
                        // btl_vector_flg_chk, its x scale is negated so it faces the way it runs.
                        if (btl_chr_hp_get(app, p38) > 0x00 && GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[p38]]] != null &&
                            mode == 0x00)
                        {
                            Vector3 escapePos = GSYS.cobj_data_obj[app.scr_hensu[1211 + app.btl_chr_area[p38]]].transform.position;

                            escapePos.x = escapePos.x - 5f;

                            if (btl_vector_flg_chk(app, p38) == 0x00)
                            {
                                app.btl_chr_vector[p38] = 0x01;
                                M_postScale(app.scr_hensu[1211 + app.btl_chr_area[p38]], app.btl_chr_scale[p38, 0] * -1f,
                                    app.btl_chr_scale[p38, 1], app.btl_chr_scale[p38, 2]);
                            }

                            btl_chr_trans_req_set(app, p38, escapePos, 20f, 0x14, 0x00);
                        }
                    }

                    ++p38;
                }

                app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] |= 0x08;

                if (mode == 0x00)
                {
                    // A party with more than one member gets the plural particle after the head
                    // character's name.
                    if (app.btl_ply_max != 0x01)
                    {
                        p40 = String.Format("{0}たちは", get_chr_name(app, app.scr_hensu[0x4bb + app.btl_chr_area[(int) app.btl_act_que_tbl[0]]]));
                    }
                    else {
                        p40 = String.Format("{0}は", get_chr_name(app, app.scr_hensu[0x4bb + app.btl_chr_area[(int) app.btl_act_que_tbl[0]]]));
                    }

                    btl_msg_log_set(app, p40, "逃げ出した", 0x3c);

                    // Ending the escape also ends fever mode and destroys both limit-burst effect
                    // objects.
                    if (app.btl_fever_mode_flg == true)
                    {
                        app.btl_fever_mode_flg = false;

                        if (app.limit_burst_efe[0x00] != null)
                        {
                            UnityEngine.Object.Destroy(app.limit_burst_efe[0x00]);
                            app.limit_burst_efe[0x00] = null;
                        }

                        if (app.limit_burst_efe[0x01] != null)
                        {
                            UnityEngine.Object.Destroy(app.limit_burst_efe[0x01]);
                            app.limit_burst_efe[0x01] = null;
                        }
                    }
                }

                efe_all_reset(0x00, 0x00);

                app.sftKeyChg = 0x00;
                app.sftKeyChg2 = 0x00;
                app.battle_flg = false;
                app.battle_end_flg = true;
            }
            else
            {
                // On failure the head gets bit 0x10 and the escape-failure message, and the battle
                // continues.
                app.btlaniTime = 0x00;
                app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] |= 0x10;

                btl_msg_log_set(app, String.Empty, "まわりこまれた！", 0x3c);
            }

            // With mode 0 a success waits 0x30 frames. A failure waits moji_time - 1, and because
            // btlaniTime was just zeroed, moji_time is still the value set by the caller.
            if (mode == 0x00)
            {
                if ((app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] & 0x08) != 0x00)
                {
                    app.btlaniTime = 0x30;
                }
                else
                {
                    app.btlaniTime = (sbyte) (app.moji_time - 0x01);
                }
            }
            else
            {
                app.btl_pha = 0x10;
            }

            app.moji_time = app.btlaniTime;
        }
        else
        {
            // The countdown is scaled by ply_speed. When it reaches 0 the phase becomes 0x10, but
            // a failure goes to phase 5 instead and clears bits 0x10 and 0x04 so the head can act
            // normally.
            app.btlaniTime -= (short) (1 * ply_speed);

            if (app.btlaniTime <= 0x00)
            {
                app.btlaniTime = 0x00;
                app.btl_pha = 0x10;

                if ((app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] & 0x10) != 0x00)
                {
                    app.btl_pha = 0x05;
                    app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] &= ~0x10;
                    app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] &= ~0x04;
                }
            }

            if ((app.btl_chr_flg[(int) app.btl_act_que_tbl[0]] & 0x08) != 0x00 && mode == 0x00)
            {
                // 0.02083333 is 1/48, so alpha is 1 - 2 * (48 - t) / 48. For example, t = 48 gives
                // 1, t = 36 gives 0.5, and from t = 24 down the alpha is clamped at 0. The party
                // fades out during the first half of the 48 frames.
                float p42 = 1f - 0.02083333f * ((0x30 - app.btlaniTime) * 0x02);

                if (p42 < 0f)
                {
                    p42 = 0f;
                }

                p38 = 0x00;

                while (p38 < app.btl_ply_max)
                {
                    g3d_col_set_chr(app, app.btl_chr_area[p38], app.btl_chr_col[p38, 0], app.btl_chr_col[p38, 1], app.btl_chr_col[p38, 2],
                        p42, 0x00);

                    ++p38;
                }
            }
        }

        return;
    }
}
