/*
 * Holds the experience and rank tables used after a battle and the setup steps that run before
 * one, all working on the script flag and variable arrays kept in GameLib. pha_btl_ini takes a
 * snapshot of scr_flg, scr_hensu and the forced battle field through btl_retry_data_init.
 * btl_retry copies that snapshot back and sets gamPha to 49, the same value pha_btl_ini leaves.
 * Each setup phase method ends by writing the next gamPha value: pha_btl_ini 49, pha_btl_ini_map
 * 52, pha_btl_ini_map2 75 and pha_btl_retry_ini 33. After battle, exp_dat_set, skl_point_dat_set
 * and otomo_exp_dat_set subtract gained points from remaining-to-next counters and record
 * level-ups, mostly as pending counts in lvup_cnt, which party_lvup_ani_end_chk polls. The skill
 * master methods set learned bits and queue new skill ids in btl_get_skill.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
    // 次のレベルまでの経験値 [レベル 0-97], 98 からは 100 レベルごと
    private int[] ply_next_lv = {
		20, 32, 68, 128, 212, 320, 452, 608, 788, 992, 1220, 1472, 1748, 2048,
		2372, 2720, 3092, 3488, 3908, 4352, 4820, 5312, 5828, 6368, 6932, 7520, 8132, 8768,
		9428, 10112, 10820, 11552, 12308, 13088, 13892, 14720, 15572, 16448, 17348, 18272, 19220, 20192,
		21188, 22208, 23252, 24320, 25412, 26528, 27668, 28832, 30020, 31232, 32468, 33728, 35012, 36320,
		37652, 39008, 40388, 41792, 43220, 44672, 46148, 47648, 49172, 50720, 52292, 53888, 55508, 57152,
		58820, 60512, 62228, 63968, 65732, 67520, 69332, 71168, 73028, 74912, 76820, 78752, 80708, 82688,
		84692, 86720, 88772, 90848, 92948, 95072, 97220, 99392, 101588, 103808, 106052, 108320, 110612, 112928,
	};
    /// <summary>
    /// Used by exp_dat_set once the combined level reaches 98: the index is (level - 99) / 100,
    /// clamped to 0..8. For example, level 150 gives 51 / 100 = 0, so 120000, and level 950 gives
    /// 8, so 999999. Level 98 gives -1 / 100, which C# truncates to 0.
    /// </summary>
    private int[] ply_next_lv2 = { 120000, 150000, 200000, 250000, 300000, 400000, 500000, 700000, 999999 };
    // 属性熟練度の次のランクまで [ランク 0-99]
    private short[] ply_next_skill_lv = {
		10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200,
		210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340, 350, 360, 370, 380, 390, 400,
		410, 420, 430, 440, 450, 460, 470, 480, 490, 500, 510, 520, 530, 540, 550, 560, 570, 580, 590, 600,
		610, 620, 630, 640, 650, 660, 670, 680, 690, 700, 710, 720, 730, 740, 750, 760, 770, 780, 790, 800,
		810, 820, 830, 840, 850, 860, 870, 880, 890, 900, 910, 920, 930, 940, 950, 960, 970, 980, 990, 1000,
	};
    /// <summary>
    /// Read in pha_btl_ini_map2 by formation size minus one, then by the order of occupied party
    /// slots. One member stands at z 0. Two members stand at z -1 and +1, and both face yaw 270.
    /// </summary>
    private float[][][] btl_chr_pos_dat_sub = {
        new float[][]{ new float[]{ 3.0f, 0.0f, 0.0f, 0.0f, 270.0f, 0.0f } },
        new float[][]{ new float[]{ 3.0f, 0.0f, -1.0f, 0.0f, 270.0f, 0.0f }, new float[]{ 3.0f, 0.0f, 1.0f, 0.0f, 270.0f, 0.0f } },
    };	// 隊列人数ごとの味方位置 (x,y,z,回転x,y,z)
    /// <summary>
    /// One list of layout indices per battle map. pha_btl_ini_map takes a random entry with srnd %
    /// Length, so a one-entry list always yields its only value.
    /// </summary>
    private sbyte[][] bt_map_kousei_dat_sub = { new sbyte[]{ 0 } };
    /// <summary>
    /// Indexed by scr_hensu[460] - 1 when the chosen map equals btl_btbg_tbl for that entry, and
    /// read with the same random pick as bt_map_kousei_dat_sub.
    /// </summary>
    private sbyte[][] bt_map_kousei_dat_sub2 = { new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 }, new sbyte[]{ 0 } };
    /// <summary>
    /// A pet at level L needs otomon_next_lv[L] = L + 10 points for the next level. The entry is
    /// read after the level has been incremented and only while the level is below 98.
    /// </summary>
    private sbyte[] otomon_next_lv = { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109 };

    /// <summary>
    /// Must run before the battle changes any script state, because btl_retry restores exactly
    /// these 7000 flags, 6000 variables and the forced field value.
    /// </summary>
    private void btl_retry_data_init(GameLib app)
    {
        int i;

        for (i = 0; (i < 7000); i++)
        {
            app.mem_flg_btl[i] = app.scr_flg[i];
        }

        for (i = 0; (i < 6000); i++)
        {
            app.mem_hensu_btl[i] = app.scr_hensu[i];
        }

        app.mem_scr_btl_field = app.scr_btl_field;

        // Zero marks a fresh battle, so pha_btl_ini_map and pha_btl_retry_ini load battle images
        // and voices again.
        app.btl_retry_flg = 0;
    }

    private void btl_retry(GameLib app)
    {
        int i;

        for (i = 0; (i < 7000); i++)
        {
            app.scr_flg[i] = app.mem_flg_btl[i];
        }

        for (i = 0; (i < 6000); i++)
        {
            app.scr_hensu[i] = app.mem_hensu_btl[i];
        }
        // 49 is the value pha_btl_ini leaves, so the restored state goes back through the same
        // setup path.
        app.gamPha = 49;

        // pha_btl_ini_map clears scr_btl_field to -1 after using it. Restoring it here lets a
        // retry use the same forced field again.
        app.scr_btl_field = app.mem_scr_btl_field;

        bgm_stop(app);

        // Nonzero makes the map setup skip btl_chr_img_init, btl_voi_all_release and
        // btl_map_png_set, keeping the resources already loaded.
        app.btl_retry_flg = 1;		// 戦闘リトライ中フラグ

        if (app.mayose_btl_flg)
        {

            // len keeps the previous auto setting, so btl_auto_motion_chg runs only when auto was
            // actually on and has just been switched off.
            var len = app.btl_auto_flg;
            app.btl_auto_flg = app.btl_auto_flg_keep = false;
            if (len != app.btl_auto_flg)
            {
                btl_auto_motion_chg(app);
            }
            app.mayose_btl_retry_flg = true;
            // Keeps the chain counter so pha_btl_ini_map2 can rebuild the chain state when the
            // retried battle starts.
            app.mayose_btl_chk_keep = app.mayose_btl_chk;
        }

        // Removes the four records at 8+i and the textures at 108+i. The records at 126+i are left
        // alone only when shadows are enabled and scr_hensu[478] is 169 or 171.
        for (i = 0; (i < 4); i++)
        {
            deleteGameObjectRec(8 + i);
            if (app.shadow_use_flg == false || (app.scr_hensu[478] != 169 && app.scr_hensu[478] != 171))
            {
                deleteGameObjectRec(126 + i);
            }
            deleteTexRec(108 + i);
        }

        for (i = 0; (i < 12); i++)
        {
            // Each effect object is deactivated before Destroy, which only takes effect at the end
            // of the frame, and the slot is nulled so a later retry skips it.
            if (app.btl_efe_obj_id_ijou[i] != null)
            {
                app.btl_efe_obj_id_ijou[i].SetActive(false);
                GameObject.Destroy(app.btl_efe_obj_id_ijou[i]);
                app.btl_efe_obj_id_ijou[i] = null;
            }
        }
        gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Linear scan of all 3000 entries of btl_tag_set_tbl. Returns 1 at the first entry equal to
    /// tag, otherwise 0.
    /// </summary>
    private int tag_sel_chk(GameLib app, int tag)
    {
        int i;
        int chk;

        chk = 0;

        for (i = 0; (i < 3000); i++)
        {
            if (app.btl_tag_set_tbl[i] == tag)
            {
                chk = 1;
                break;
            }
        }

        return chk;
    }

    /// <summary>
    /// With time -1, returns 1 while any battle member still has a positive animation timer or
    /// pending count in any of the four lvup slots. With any other time, it checks only slot 0
    /// timers for an exact match.
    /// </summary>
    private int party_lvup_ani_end_chk(GameLib app, int time)
    {
        int i;
        int ret;

        ret = 0;

        for (i = 0; (i < app.btl_ply_max); i++)
        {
            if (time == -1)
            {
                if (app.lvup_ani[0][i] > 0
                   || app.lvup_cnt[0][i] > 0
                   || app.lvup_ani[1][i] > 0
                   || app.lvup_cnt[1][i] > 0
                   || app.lvup_ani[2][i] > 0
                   || app.lvup_cnt[2][i] > 0
                   || app.lvup_ani[3][i] > 0
                   || app.lvup_cnt[3][i] > 0)
                {
                    ret = 1;
                    break;
                }
            }
            else if (app.lvup_ani[0][i] == time)
            {
                ret = 1;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Mode 0 returns 1 as soon as any member has a nonzero now_get_skill_max. Otherwise it counts
    /// members whose get_skill_tbl_idx has reached that value. For example, three members with two
    /// done returns 2.
    /// </summary>
    private int party_skill_get_chk(GameLib app, int mode)
    {
        int i;
        int max;

        max = 0;

        if (mode == 0)
        {
            for (i = 0; (i < app.btl_ply_max); i++)
            {
                if (now_get_skill_max(app, i) != 0)
                {
                    max = 1;
                    break;
                }
            }
        }
        else
        {
            for (i = 0; (i < app.btl_ply_max); i++)
            {
                if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i))
                {
                    max++;
                }
            }
        }

        return max;
    }

    /// <summary>
    /// A value of -1 marks "no request" in each of the 30 characters' move and rotate slots. Float
    /// targets go to zero vectors and rotations to identity.
    /// </summary>
    private void mov_rol_req_reset(GameLib app)
    {
        int i;
        int j;

        for (i = 0; (i < 30); i++)
        {
            for (j = 0; (j < 6); j++)
            {
                app.btl_chr_trans_req[i, j] = -1;
            }

            for (j = 0; (j < 2); j++)
            {
                app.btl_chr_trans_reqf[i, j].x = 0.0f;
                app.btl_chr_trans_reqf[i, j].y = 0.0f;
                app.btl_chr_trans_reqf[i, j].z = 0.0f;
            }
        }

        for (i = 0; (i < 30); i++)
        {
            for (j = 0; (j < 4); j++)
            {
                app.btl_chr_rotate_req[i, j] = -1;
            }

            for (j = 0; (j < 2); j++)
            {
                app.btl_chr_rotate_reqf[i, j] = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// Returns 1 when lv is 99 or more and 0 below that. chr and mode do not affect the result.
    /// </summary>
    private int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
    {
        int ret = 0;

        if (lv >= 99)
        {
            ret = 1;
        }

        return ret;
    }

    /// <summary>
    /// Lab strengthening is looked up as entry 1 when btl_com_dat_get gives 2 and entry 0
    /// otherwise. It is applied as an integer percentage only in mode 0. Example: pow 200 and up 15
    /// give 200 + 3000 / 100 = 230. With chr -1 and otomon_zukan_flg off, pow comes back unchanged.
    /// </summary>
    private int bskill_pw_get(GameLib app, int chr, int skl_idx, int pow, int mode)
    {
        int up;

        up = 0;
        if (chr != -1 || app.otomon_zukan_flg)
        {
            if (btl_com_dat_get(app, skl_idx) == 2)
            {
                up = labo_kyouka_dat_get(app, 1);
            }
            else
            {
                up = labo_kyouka_dat_get(app, 0);
            }

            if (mode == 0)
            {
                pow += (pow * up) / 100;
            }
        }

        return pow;
    }

    private void bskill_exp_add(GameLib app, int idx, int skl_idx)
    {

    }

    /// <summary>
    /// Mode 2 treats idx as the character number itself. Other modes map the battle index through
    /// scr_hensu[1211 + btl_chr_area[idx]]. Only character numbers below 5 are handled.
    /// </summary>
    private void bskill_master_chk(GameLib app, int idx, int mode)
    {
        int i;
        int j;
        int w;

        if (mode == 2)
        {
            w = idx;
        }
        else
        {
            w = app.scr_hensu[1211 + app.btl_chr_area[idx]];
        }

        if (w < 5)
        {
            int type = get_wep_type(app, w, 0);
            // The weapon type selects skill group 4 + type. A skill is learned when level + 1
            // reaches its required value in column 7 and its bit (id i + 1) in the 15-slot field
            // at 763 + w * 15 is still clear.
            for (i = skl_start_tbl[4 + type]; i < skl_start_tbl[4 + type] + skl_max_tbl[4 + type]; i++)
            {
                if (app.scr_hensu[899 + w] + 1 >= skill_data_tbl[i][7] && sint_bit_get(app, app.scr_hensu, 763 + (w * 15), 15, i + 1) == 0)
                {
                    sint_bit_set(app, app.scr_hensu, 763 + (w * 15), 15, i + 1, 1);

                    // Only mode 0 also lists the skill for the result screen. Ids are stored as i
                    // + 1 so 0 can mean an empty entry, and at most 30 entries are kept.
                    if (mode == 0)
                    {
                        j = now_get_skill_max(app, idx);
                        if (j < 30)
                        {
                            app.btl_get_skill[idx][j] = (short)(i + 1);
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Consumes rank points at scr_hensu[587 + ...] and returns how many rank-ups are pending,
    /// starting from cnt. The stored rank at 1057 + ... is not changed here. Example: rank 3, 100
    /// points, cnt 0: subtract 40 leaves 60 and cnt 1; subtract 50 leaves 10 and cnt 2; 10 is below
    /// 60, so it returns 2.
    /// </summary>
    private int magic_lv_up_chk(GameLib app, int chr, int h_zoku, int cnt, int mode)
    {
        int lvup = 1;
        do
        {
            if (app.scr_hensu[587 + chr + (h_zoku * 8)] < ply_next_skill_lv[app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt])
            {
                break;
            }
            // When the next rank would reach 99 or the cap, the leftover points are cleared so
            // they do not build up past the cap.
            if ((app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt + 1 >= 99) || (lv_up_cap_chk(app, chr, app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt + 1, mode) != 0))
            {
                app.scr_hensu[587 + chr + (h_zoku * 8)] = 0;
                break;
            }
            app.scr_hensu[587 + chr + (h_zoku * 8)] -= (short)ply_next_skill_lv[app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt];
            cnt++;
            if ((app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt + 1 >= 99) || (lv_up_cap_chk(app, chr, app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt + 1, mode) != 0))
            {
                app.scr_hensu[587 + chr + (h_zoku * 8)] = 0;
                break;
            }
        } while (app.scr_hensu[587 + chr + (h_zoku * 8)] >= ply_next_skill_lv[app.scr_hensu[1057 + chr + (h_zoku * 8)] + cnt]);

        return cnt;
    }

    /// <summary>
    /// Every call yields 1, so each counted battle adds one rank point per attribute.
    /// </summary>
    private int zoku_exp_get(GameLib app, int chr, int zoku, int lv)
    {
        int exp;
        exp = 1;
        return exp;
    }

    /// <summary>
    /// Applies num battles' worth of rank points to each spell attribute of a living member without
    /// flag 0x80000, for character numbers below 5.
    /// </summary>
    private void skl_point_dat_set(GameLib app, int idx, int num)
    {
        int i;
        int j;
        int m;
        int zoku_cnt;
        int n;
        int w;
        int[] zoku = { 0, 1, 2, 3 };
        int[] zoku_cnv = { 0, 1, 2, 3 };
        int[] chr_zoku = { 1025, 1026, 1027, 1028 };

        // 呪文熟練度
        zoku_cnt = 0;
        w = app.scr_hensu[1211 + app.btl_chr_area[idx]];
        if (btl_chr_hp_get(app, idx) > 0 && (app.btl_chr_flg[idx] & 0x80000) == 0 && w < 5)
        {
            m = 0;

            // The four slots at 1025..1028 + w * 4 hold attribute numbers, with -1 meaning empty.
            // Filled ones are packed into zoku, and zoku_cnv keeps the slot each came from, which
            // indexes lvup_cnt.
            for (i = 0; (i < 4); i++)
            {
                zoku[i] = -1; // 念のため、それぞれを-1で初期化する
                                // 呪文の属性読み込み
                if (app.scr_hensu[chr_zoku[i] + w * 4] != -1)
                {
                    zoku_cnv[m] = i;
                    zoku[m++] = app.scr_hensu[chr_zoku[i] + w * 4];
                }

            }

            // 戦闘回数
            for (j = 0; j < num; j++)
            {
                // それぞれの呪文属性のレベルアップ判定
                zoku_cnt = 0;
                for (i = 0; i < m; i++)
                {
                    if (zoku[i] != -1)
                    {
                        // n is the number of rank-ups already pending for this slot, so the cap
                        // check and the next threshold use the rank the member will actually have.
                        n = app.lvup_cnt[zoku_cnv[i]][idx];
                        if (lv_up_cap_chk(app, w, app.scr_hensu[1057 + w + (zoku[i] * 8)] + 1 + n, zoku_cnv[i]) == 0)
                        {
                            int zoku_exp = zoku_exp_get(app, w, zoku[i], app.scr_hensu[1057 + w + (zoku[i] * 8)] + 1 + n);
                            // レベルが上がる経験値取得
                            app.scr_hensu[587 + w + (zoku[i] * 8)] += (short)zoku_exp;
                            // レベルアップするか判定
                            app.lvup_cnt[zoku_cnv[i]][idx] += (sbyte)(magic_lv_up_chk(app, w, zoku[i], n, zoku_cnv[i]) - n);
                        }
                        zoku_cnt++;
                    }
                }
            }
        }
    }

    // 経験値配分
    // それぞれのキャラに経験値を分配する 最終的にレベルが上がったのかを返す
    // 引数には戦闘参加者をそのまま渡してやればOK
    private int exp_dat_set(GameLib app, int i, int num)
    {
        int j;
        int lupnum;

        lupnum = 0;

        // The battle index is mapped to a character number. Remaining exp sits in two slots at 907
        // + w * 2 and total exp at 969 + w * 2, both through the sint helpers.
        int w = app.scr_hensu[1211 + app.btl_chr_area[i]];
        if (btl_chr_hp_get(app, i) > 0 && (app.btl_chr_flg[i] & 0x80000) == 0 && w < 5)
        {
            sint_add(app, app.scr_hensu, 907 + w * 2, -num);

            // 次のレベルまでの経験値が０以下の間はレベルUPの回数を増やし続ける
            while (sint_get(app, app.scr_hensu, 907 + w * 2) <= 0)
            {

                // 998 is the level ceiling: remaining exp is pinned to 0 and no further level-ups
                // are counted.
                if ((app.scr_hensu[899 + w] + app.lvup_cnt[0][i]) >= 998)
                {
                    sint_set(app, app.scr_hensu, 907 + w * 2, 0);
                    break;
                }

                // Levels are not written here. lvup_cnt[0][i] holds pending gains, and the sum of
                // the level and this count drives the table lookup.
                app.lvup_cnt[0][i]++;

                if ((app.scr_hensu[899 + w] + app.lvup_cnt[0][i]) < 98)
                {
                    sint_add(app, app.scr_hensu, 907 + w * 2, ply_next_lv[app.scr_hensu[899 + w] + app.lvup_cnt[0][i]]);
                }
                else
                {
                    int idx = (app.scr_hensu[899 + w] + app.lvup_cnt[0][i] - 99) / 100;
                    if (idx < 0)
                    {
                        idx = 0;
                    }
                    else if (idx >= ply_next_lv2.Length)
                    {
                        idx = ply_next_lv2.Length - 1;
                    }
                    sint_add(app, app.scr_hensu, 907 + w * 2, ply_next_lv2[idx]);
                }

                lupnum++;
            }

            // 経験値取得
            sint_add(app, app.scr_hensu, 969 + w * 2, num);

            // The running total is clamped at 999999999 after every award.
            if (sint_get(app, app.scr_hensu, 969 + w * 2) > 999999999)
            {
                sint_set(app, app.scr_hensu, 969 + w * 2, 999999999);
            }
        }

        return lupnum;
    }

    private void otomo_exp_dat_set(GameLib app, int num)
    {
        int i;
        int j;
        int n;
        // Each entry is the formation index for slot 5 + i, with -1 when empty. Entries 0..2
        // decide whether the pets named in scr_hensu[409..411] are fighting.
        int[] otmo = new int[38];

        for (i = 0; i < 38; i++)
        {
            otmo[i] = btl_tairetu_idx_get2(app, 5 + i);
        }

        // n is the number of item 353 held. Every pet with a nonzero scr_hensu[3751 + i] that is
        // not a fighting party pet receives n points, and its level is raised directly.
        if (get_have_item_num(app, 353, 1) != 0)
        {
            n = get_have_item_num(app, 353, 1);

            for (i = 0; i < 38; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    // A pet counts as in the party when one of scr_hensu[409..411] names it and
                    // that slot has a formation index, or when scr_hensu[2] is at least 100.
                    if (app.scr_hensu[409 + j] == i && (otmo[j] != -1 || app.scr_hensu[2] >= 100))
                    {
                        break;
                    }
                }
                if (j == 3 && app.scr_hensu[3751 + i] != 0)
                {
                    if (app.scr_hensu[3789 + i] + 1 < 99)
                    {
                        app.scr_hensu[3827 + i] = (short)(app.scr_hensu[3827 + i] - n);

                        // Example: a pet at level 5 with 3 remaining gets n = 10, leaving -7. Its
                        // level becomes 6 and otomon_next_lv[6] = 16 is added, leaving 9.
                        while (app.scr_hensu[3827 + i] <= 0)
                        {
                            if (app.scr_hensu[3789 + i] >= 98)
                            {
                                app.scr_hensu[3827 + i] = 0;
                                break;
                            }
                            app.scr_hensu[3789 + i]++;
                            if (app.scr_hensu[3789 + i] < 98)
                            {
                                app.scr_hensu[3827 + i] = (short)(app.scr_hensu[3827 + i] + otomon_next_lv[app.scr_hensu[3789 + i]]);
                            }
                        }
                    }
                }
            }
        }

        // Six entries at 3690 + i whose value is 2 pass their 1-based pet number minus one to
        // otomo_exp_dat_set2 with the unboosted battle exp.
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[3690 + i] == 2 && app.scr_hensu[3696 + i] > 0)
            {
                otomo_exp_dat_set2(app, app.scr_hensu[3696 + i] - 1, num);
            }
        }

        // From here the item count is added on top of the battle exp for party pets.
        num += get_have_item_num(app, 353, 1);

        for (j = 0; j < 3; j++)
        {
            if (otmo[j] != -1)
            {
                // Party pets get num plus the equipment effect 222 of their battle character. Like
                // players, their level-ups go into lvup_cnt[0][w] instead of the stored level.
                int w = btl_tidx_get(app, 5 + j);
                if (btl_chr_hp_get(app, w) > 0)
                {
                    if (app.scr_hensu[3789 + app.scr_hensu[409 + j]] + 1 < 99)
                    {
                        app.scr_hensu[3827 + app.scr_hensu[409 + j]] = (short)(app.scr_hensu[3827 + app.scr_hensu[409 + j]] - (num + soubi_kouka_chk(app, w, 222)));

                        while (app.scr_hensu[3827 + app.scr_hensu[409 + j]] <= 0)
                        {
                            if (app.scr_hensu[3789 + app.scr_hensu[409 + j]] + app.lvup_cnt[0][w] >= 98)
                            {
                                app.scr_hensu[3827 + app.scr_hensu[409 + j]] = 0;
                                break;
                            }

                            app.lvup_cnt[0][w]++;

                            if (app.scr_hensu[3789 + app.scr_hensu[409 + j]] + app.lvup_cnt[0][w] < 98)
                            {
                                app.scr_hensu[3827 + app.scr_hensu[409 + j]] = (short)(app.scr_hensu[3827 + app.scr_hensu[409 + j]] + otomon_next_lv[app.scr_hensu[3789 + app.scr_hensu[409 + j]] + app.lvup_cnt[0][w]]);
                            }
                        }
                    }
                }

            }
            else if (app.scr_hensu[2] >= 100 && j == 2)
            {
                otomo_exp_dat_set2(app, app.scr_hensu[409 + j], num);
            }
        }
    }

    /// <summary>
    /// Subtracts num from the remaining points at 3827 + otmo_idx and raises the level at 3789 +
    /// otmo_idx while the remainder is zero or less. On reaching 98 no amount is added, so the next
    /// pass pins the remainder to 0 and stops.
    /// </summary>
    private void otomo_exp_dat_set2(GameLib app, int otmo_idx, int num)
    {
        if (app.scr_hensu[3789 + otmo_idx] + 1 < 99)
        {
            app.scr_hensu[3827 + otmo_idx] = (short)(app.scr_hensu[3827 + otmo_idx] - num);

            while (app.scr_hensu[3827 + otmo_idx] <= 0)
            {
                if (app.scr_hensu[3789 + otmo_idx] >= 98)
                {
                    app.scr_hensu[3827 + otmo_idx] = 0;
                    break;
                }

                app.scr_hensu[3789 + otmo_idx]++;

                if (app.scr_hensu[3789 + otmo_idx] < 98)
                {
                    app.scr_hensu[3827 + otmo_idx] = (short)(app.scr_hensu[3827 + otmo_idx] + otomon_next_lv[app.scr_hensu[3789 + otmo_idx]]);
                }
            }
        }
    }

    /// <summary>
    /// Unlocks every spell of attribute h_zoku whose required rank (column 7, negative meaning
    /// none) is at most the stored rank plus one and whose learned bit is still clear.
    /// </summary>
    private void magic_master_chk(GameLib app, int idx, int h_zoku)
    {
        int i;
        int j;
        int chk;
        int w;

        chk = 1;
        w = app.scr_hensu[1211 + app.btl_chr_area[idx]];

        for (i = skl_start_tbl[h_zoku]; i < skl_start_tbl[h_zoku] + skl_max_tbl[h_zoku]; i++)
        {
            if (skill_data_tbl[i][7] >= 0 && skill_data_tbl[i][7] <= app.scr_hensu[1057 + w + h_zoku * 8] + 1
               && sint_bit_get(app, app.scr_hensu, 763 + (w * 15), 15, i + 1) == 0)
            {
                sint_bit_set(app, app.scr_hensu, 763 + (w * 15), 15, i + 1, 1);

                // Only battle members below btl_ply_max get the skill listed in btl_get_skill and
                // passed to maou_magic_set. Others only get the bit.
                if (idx < app.btl_ply_max)
                {
                    j = now_get_skill_max(app, idx);
                    if (j < 30)
                    {
                        app.btl_get_skill[idx][j] = (short)(i + 1);
                    }

                    maou_magic_set(app, i);
                }
            }
        }

    }

    /// <summary>
    /// Clears the shown index and the 30 learned-skill slots of all six members, so 0 again means
    /// an empty entry.
    /// </summary>
    private void get_skill_tbl_clear(GameLib app)
    {
        int i;
        int j;

        for (i = 0; (i < 6); i++)
        {
            app.get_skill_tbl_idx[i] = 0;

            for (j = 0; (j < 30); j++)
            {
                app.btl_get_skill[i][j] = 0;
            }
        }
    }

    private void pha_btl_ini(GameLib app)
    {
        int i;

        btl_chr_obj_layer_reset();

        GSYS.route_ctrl_init(1);

        ply_next_pos_init(app);

        shared_data.sys_window_flg |= 32;

        shared_data.key_spr_not_draw = 1;

        // btl_retry_flgの処理を行う
        btl_retry_data_init(app);

        ctl_img_free(app);

        map_chr_img_free(app);

        keep_read_tex_name_reset();

        image_delete(app, 11);
        image_delete(app, 49);
        image_delete(app, 39);
        image_delete(app, 45);
        image_delete(app, 57);
        image_delete(app, 58);
        image_delete(app, 8);


        app_image_delate(app);
        app.map_op_del_flg = true;	 // 戦闘開始時、オブジェクト情報削除フラグ

        GSYS.res_unload_req_flg = 1;

        // The map zoom is kept in bk_layer_zoom only when it differs from 1.0, and battle always
        // draws layer 1 at 1.0.
        if (layer_zoom[1] != 1.0f)
        {
            app.bk_layer_zoom = layer_zoom[1];
            layer_zoom[1] = 1.0f;
        }

        draw_now_loading(app, app.sysTim, b_icade_col_par_get());

        app.gamPha = 49;

        // The second Collect reclaims objects whose finalizers ran during
        // WaitForPendingFinalizers.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        // Brings the loaded character objects to sys_save[43]. Extra ones are deleted and
        // missing ones are loaded from "cha/cha0" + i, each with its own animator controller.
        if (app.def_chr_obj_num > app.sys_save[43])
        {
            for (i = (int)app.sys_save[43]; (i < app.def_chr_obj_num); i++)
            {
                deleteGameObjectRec(i);
            }
        }
        else if (app.def_chr_obj_num < app.sys_save[43])
        {
            for (i = app.def_chr_obj_num; (i < app.sys_save[43]); i++)
            {
                GSYS.fbx_data_read(i, "cha/cha0" + i);

                Animator gobj_ani;
                gobj_ani = GSYS.cobj_data_obj[i].GetComponent<Animator>();
                gobj_ani.runtimeAnimatorController = (RuntimeAnimatorController)UnityEngine.Object.Instantiate(Resources.Load("cha/player0" + i));
                gobj_ani.speed = 1.5f * ply_speed;
            }
        }

        // Recording the count makes the next battle start adjust from the number now loaded.
        app.def_chr_obj_num = app.sys_save[43];
    }

    private void pha_btl_retry_ini(GameLib app)
    {
        int i;

        // While a chained battle still has effects waiting for deletion, only the loading screen
        // is drawn and gamPha is left unchanged.
        if (app.mayose_btl_num != 0 && next_btl_efe_delete_wait() != 0)
        {
            draw_now_loading(app, app.sysTim, b_icade_col_par_get());
        }
        else
        {
            app.jidou_muki = -1;

            // A zero in scr_hensu[422] is replaced with the default 2.
            if (app.scr_hensu[422] == 0)
            {
                app.scr_hensu[422] = 2;
            }

            app.scr_flg[59] = 0;
            app.btl_pause_flg = 0;
            app.gamPha = 33;
            app.sftKeyChg = 0;
            app.ply_stat_draw_flg = 1; // １の時にプレイヤーステータスを表示


            if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
            {
                btl_chr_img_init(app);
                btl_voi_all_release();
            }

            draw_now_loading(app, app.sysTim, b_icade_col_par_get());

            // Each of the first six character objects below sys_save[43] is stopped, moved to the
            // origin and queued for deletion. Culling is set to CullCompletely so its animator
            // stops updating.
            for (i = 0; (i < 6); i++)
            {
                if ((i < app.sys_save[43]) && (GSYS.cobj_data_obj[i] != null))
                {
                    chr_btl_animation_all_stop(app, i, -1);

                    GSYS.cobj_data_obj[i].transform.rotation = new Quaternion(0, 0, 0, 0);
                    GSYS.cobj_data_obj[i].transform.position = new Vector3(0, 0, 0);
                    g3d_del_req(GSYS.cobj_data_obj[i]);
                    GSYS.cobj_data_obj[i].GetComponent<Animator>().cullingMode = AnimatorCullingMode.CullCompletely;
                }
            }


            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }

    private void pha_btl_ini_map(GameLib app)
    {
        int i;

        app.sftKeyChg2 = 0;

        i = 0;

        // With no forced field, or when scr_hensu[478] is 220, the map comes from the 1-based
        // scr_hensu[460], where 0 or less means map 0. A forced field always uses layout entry 0.
        if (app.scr_btl_field < 0 || app.scr_hensu[478] == 220)
        {
            if (app.scr_hensu[460] < 1)
            {
                i = 0;
            }
            else
            {
                i = btl_map_num_set(app, app.scr_hensu[460] - 1);

                if (i != btl_btbg_tbl[app.scr_hensu[460] - 1])
                {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[i][srnd(app) % bt_map_kousei_dat_sub[i].Length];
                }
                else
                {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[app.scr_hensu[460] - 1][srnd(app) % bt_map_kousei_dat_sub2[app.scr_hensu[460] - 1].Length];
                }
            }
        }
        else
        {
            i = app.scr_btl_field;
            app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[i][0];
        }

        // The forced field is consumed here. keep_btl_field keeps the chosen map for later use.
        app.scr_btl_field = -1;

        app.keep_btl_field = (short)i;

        // btl_retry_flgとbtl_mayose_next_btl_flgの処理を行う
        if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
            btl_map_png_set(app, i);
        }
        app.gamPha = 52;
        draw_now_loading(app, app.sysTim, b_icade_col_par_get());
    }

    private void pha_btl_ini_map2(GameLib app)
    {
        int i;
        int j;
        int k;
        int tai = 0;

        req_efe_idx = 0;
        req_efe_idx2 = 0;
        req_star3_efe_delete = false;
        req_efe_delay = 0.0f;
        req_efe_size = 1.0f;
        // Chained battles keep the current animation speed. Otherwise the speed is rebuilt from
        // the saved setting plus one.
        if (app.mayose_btl_flg == false)
        {
            ply_speed = 1 + app.sys_save[144];
        }
        cam_shake_flg = false;

        app.now_def_cam_type = 0;

        app.mnuFlg = 0;
        app.selMnu = 0;
        app.selBtl = 0;

        app.map_rewrite_flg = 1;

        app.gamPha = 34;
        app.btl_pha = 0;
        app.joy_wait = 4;

        app.btl_mst_max = 0;
        app.efe_draw_flg = 0;
        app.worpWalk = 0;
        app.player_max = (sbyte)player_num_get(app);
        app.btl_jinkei_type = 0;

        tai = tairetu_num_get(app);

        btl_init(app);
        app.btl_esc_flg = false;

        // Escape is flagged when scr_hensu[437] is 0, or when scr_hensu[438] is anything other
        // than 0 or 2.
        if ((app.scr_hensu[437] == 0) || ((app.scr_hensu[438] != 0) && (app.scr_hensu[438] != 2)))
        {
            app.btl_esc_flg = true;
        }

        // Value 220 requests a repeat of the stored encounter in scr_hensu[1238]. The chain length
        // is 3 when that value is below 220 and 1 otherwise.
        if (app.scr_hensu[478] == 220)
        {
            app.scr_hensu[478] = app.scr_hensu[1238];
            app.btl_esc_flg = true;
            if (app.scr_hensu[1238] < 220)
            {
                app.mayose_btl_num = 3;
            }
            else
            {
                app.mayose_btl_num = 1;
            }

            app.mayose_btl_flg = true;
            app.mayose_btl_chk = 0;
        }
        else
        {
            // Flag 142 set to 2 starts a new chain of 3 when none is running or when retrying,
            // saving the encounter in scr_hensu[1238] for later repeats.
            if (app.scr_flg[142] == 2 && (!app.mayose_btl_flg || app.btl_retry_flg != 0))
            {
                app.scr_hensu[1238] = app.scr_hensu[478];
                app.mayose_btl_num = 3;
                app.mayose_btl_flg = true;
                app.mayose_btl_chk = 0;
            }
            else if (app.mayose_btl_flg)
            {
                // In a running chain, escape is flagged when flag 142 is not 2 and a monster group
                // exists at the player's map cell. mayose_btl_chk counts the battles.
                if (app.scr_flg[142] != 2
                   && monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1) != -1)
                {
                    app.btl_esc_flg = true;
                }
                app.mayose_btl_chk++;
            }
            else
            {
                app.mayose_btl_chk = 0;
            }
        }

        j = 0;
        k = 0;
        // k counts only occupied party slots (scr_hensu[1211 + i] >= 0), so members are packed
        // into consecutive rows of btl_chr_pos_dat in slot order.
        for (i = 0; (i < 6); i++)
        {
            if (app.scr_hensu[1211 + i] >= 0)
            {
                if ((app.scr_flg[142] == 0) || (tai != 2))
                {
                    for (j = 0; (j < 6); j++)
                    {
                        app.btl_chr_pos_dat[k, j] = btl_chr_pos_dat_sub[tai - 1][k][j];
                    }
                }
                else
                {
                    for (j = 0; (j < 6); j++)
                    {
                        app.btl_chr_pos_dat[k, j] = btl_chr_pos_dat_sub[6][k][j];
                    }
                }

                k++;
            }
        }

        otomon_hp_mp_reset(app, -1);

        // player_max is overwritten with the formation count, replacing the player_num_get value
        // set above.
        app.player_max = (sbyte)tairetu_num_get(app);
        app.btl_short_cut_num = 0;
        app.btl_chr_lv_ave = 0;
        app.btl_emy_max_lv = 0;
        app.emy_iwa_num = 0;
        app.emy_takara_num = 0;
        app.gamPha = 75;
        app.ply_fbx_load_idx = 0;

        draw_now_loading(app, app.sysTim, b_icade_col_par_get());
    }
}
