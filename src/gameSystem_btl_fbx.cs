/*
 * Battle-side helpers for the partial gameSystem class. They cover a zooming chart overlay with
 * its own battle phase, wipe-out and treasure counting, target-area scanning, and the loading,
 * freeing and rebuilding of party, companion and monster models, textures and animator controllers
 * held in the GSYS object tables. Party models live in the slot stored at scr_hensu[1211 + area],
 * where -1 means empty. Enemy n uses object 8 + n and texture 108 + n. btl_fbx_tex_release frees
 * enemy and texture slots and sets GSYS.btl_release_tex_flg. btl_fbx_tex_reset reads that flag,
 * then either rebuilds the battle characters in place or reloads the field player models, and
 * clears the flag.
 */
using UnityEngine;
using System.Text; // UTF-8制御
using System.Xml; //XMLを扱うのに必要

//---------------------------------------
//    Header
//---------------------------------------
public partial class gameSystem
{

    /// <summary>
    /// Each row holds a scr_flg index, the value that flag must equal for the chart to show, and
    /// the image argument passed to image_ptn_set_name_png.
    /// </summary>
    int[][] chart_chk_tbl;
    /// <summary>
    /// Per-model attack timing, indexed by model slot: column 0 is the normalized animation time
    /// for the main hit flag, column 1 the time for the second flag, and -1 there disables it.
    /// </summary>
    float[,] btl_atk_snd_req_tbl;
    /// <summary>
    /// Indexed by weapon id minus 100 in btl_chr_fbx_road_idx to pick the weapon texture's
    /// p-suffix.
    /// </summary>
    byte[] wep_tex_chg_tbl = { 0, 0, 0, 0, 0 };	// 武器 100～104: 絵の切り替え無し
    /// <summary>
    /// Indexed by armor id minus 180; read only for armor ids of 180 or more.
    /// </summary>
    byte[] amr_tex_chg_tbl = { 0 };	// 鎧 180: 絵の切り替え無し (p0)

    /// <summary>
    /// Accessory model file names under option/, indexed by accessory id minus 228.
    /// </summary>
    string[] ace_fbx_name;
    /// <summary>
    /// Accessory ids that have a 3D model; it starts empty, so the accessory loop in
    /// btl_chr_fbx_road_idx runs zero times until it is filled.
    /// </summary>
    short[] ace_fbx_chg_tbl = new short[0];

    /// <summary>
    /// Returns 1 and switches the battle into chart phase 38 when the flag named by row chk_no
    /// holds its expected value; otherwise returns 0 and changes nothing.
    /// </summary>
    int btl_chart_draw_chk(GameLib app, int chk_no)
    {
        int ret = 0;

        if (app.scr_flg[chart_chk_tbl[chk_no][0]] == chart_chk_tbl[chk_no][1])
        {
            app.soft_label[0] = string.Empty;
            app.c_menu_return[0] = 0;
            // The current phase is saved so btl_chart_draw can return to it when the chart is
            // closed.
            app.kepp_btl_pha = app.btl_pha;
            app.btl_pha = 38;
            // Starts the five-step zoom that btl_chart_draw counts down.
            app.btl_chart_draw_cnt = 5;
            // Setting the flag to 1 keeps the same row from firing again, as long as its expected
            // value is not 1.
            app.scr_flg[chart_chk_tbl[chk_no][0]] = 1;
            // Loads the chart picture into image slot 30, the slot btl_chart_draw renders and
            // later deletes.
            image_ptn_set_name_png(app, "set1", 30, null, -1, chart_chk_tbl[chk_no][2], 120);
            ret = 1;
        }
        return ret;
    }

    void btl_chart_draw(GameLib app)
    {
        int XSize, YSize;
        // The scale percent grows by 20 as the counter falls: count 5 gives 0, count 3 gives 40
        // and count 0 gives the full 100.
        int draw_size = (100 - 20 * app.btl_chart_draw_cnt);
        // Integer math on a 1024x512 base: at 40 percent XSize is 409 and YSize is 204, and
        // subtracting half of each centers the picture on 480,320.
        XSize = 1024 * draw_size / 100;
        YSize = 512 * draw_size / 100;

        // Both scale arguments are draw_size, so the sprite is drawn at the same percent used to
        // center it.
        SprReq(shared_data.all_img[30], 480 - XSize / 2, 320 - YSize / 2, -1, -1, -1, -1, 0, 0, draw_size, draw_size, 0, -1, 0);

        // Input is ignored until the zoom ends; before that, each frame only lowers the counter.
        if (app.btl_chart_draw_cnt != 0)
        {
            app.btl_chart_draw_cnt--;
        }
        else
        {
            // Registers key area 14 over the whole visible screen, so a touch anywhere can close
            // the chart.
            sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            // Prompt icon 225 sits near the picture's lower-right corner and, for non-negative
            // sysTim, bobs 0 to 4 pixels, changing every 8 ticks.
            draw_ptn(app, 225, 480 + XSize / 2 - 88, 320 + YSize / 2 - 70 + (app.sysTim / 8) % 5);

            // Trigger bits 0x4400 close the chart.
            if ((app.joyTrg & 0x4400) != 0)
            {

                // The soft-key number moves into sftKeyChg and is cleared, image 30 is freed, and
                // the saved phase is restored before the close sound plays.
                app.sftKeyChg = app.sftKeyNum;
                app.sftKeyNum = 0;
                image_delete(app, 30);
                app.btl_pha = app.kepp_btl_pha;
                app.not_flip_cnt = 1;
                snd_req_sub(app, 24, 1);
            }
        }
    }

    /// <summary>
    /// Recounts the roster and returns 1 when the number of living enemies or of living
    /// treasure-type enemies changed and at least one living enemy is not treasure-type; otherwise
    /// returns 0.
    /// </summary>
    int emy_zenmetu_chk(GameLib app)
    {
        int i;
        int ret = 0;
        short death = 0, zenmetu_count = 0, takara_count = 0;

        // death counts fallen characters on both sides, players included.
        for (i = 0; i < app.btl_chr_max; i++)
        {
            if (app.btl_chr_hp[i] <= 0)
            {
                death++;
            }
        }
        // Enemies sit at indices btl_ply_max up to btl_chr_max, and their monster_dat_tbl and
        // btl_emy_no rows are offset by btl_ply_max.
        for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
        {
            if (app.btl_chr_hp[i] > 0)
            {
                zenmetu_count++;

                // An enemy is treasure-type when column 21 of its monster data has the
                // SYS_KEY_BUTTON_ON bit.
                if ((app.monster_dat_tbl[i - app.btl_ply_max][21] & SYS_KEY_BUTTON_ON) != 0)
                {
                    // Enemy numbers 163 to 168 count only while btl_chr_agl is 0; every other
                    // flagged number counts whatever its btl_chr_agl.
                    if ((app.btl_emy_no[i - app.btl_ply_max] < 163 || app.btl_emy_no[i - app.btl_ply_max] >= 169) || ((app.btl_emy_no[i - app.btl_ply_max] >= 163 && app.btl_emy_no[i - app.btl_ply_max] < 169) && app.btl_chr_agl[i] == 0))
                    {
                        takara_count++;
                    }
                }
            }
        }
        // btl_chr_death is updated only inside this branch, that is, only when the living-enemy
        // count changes.
        if (app.btl_mst_max != zenmetu_count)
        {
            app.btl_mst_max = zenmetu_count;
            if (app.btl_chr_death != death)
            {
                app.btl_chr_death = death;
            }
            ret = 1;
        }

        if (app.takara_num != takara_count)
        {
            app.takara_num = (sbyte)takara_count;
            ret = 1;
        }
        // A change is reported only if some living enemy is not treasure-type: 2 living enemies
        // that are both treasure give 2 - 2 = 0 and return 0, while 3 living with 1 treasure
        // return 1.
        if (ret != 0 && app.btl_mst_max - app.takara_num <= 0)
        {
            ret = 0;
        }

        return ret;
    }

    /// <summary>
    /// idx_mode 0 searches areas 0..5, any other value searches 6 up to 18 - 1. chk_mode 0
    /// returns the first occupied area from the low end.
    /// </summary>
    int get_fast_chr_idx(GameLib app, int idx_mode, int chk_mode)
    {
        int i;
        int i_start, i_end;
        int ret = -1;

        i_start = 0;
        i_end = 6;
        if (idx_mode != 0)
        {
            i_start = 6;
            i_end = 18;
        }
        // ret keeps the last area's result, so when no area qualifies the method returns -1.
        if (chk_mode == 0)
        {
            for (i = i_start; i < i_end; i++)
            {
                ret = area_chr_idx_get(app, i);
                if (ret != -1)
                {
                    break;
                }
            }
        }
        else
        {
            // Any nonzero chk_mode scans from the high end downward and, unless btl_com_dat is 3,
            // rejects occupants the current command or skill cannot target.
            for (i = i_end - 1; i >= i_start; i--)
            {
                ret = area_chr_idx_get(app, i);
                if (ret != -1 && app.btl_com_dat != 3)
                {
                    // Command 1, or a skill whose column 4 is 5, needs btl_atk_chk to return
                    // nonzero for the occupant.
                    if ((app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][4] == 5) && btl_atk_chk(app, ret) == 0)
                    {
                        ret = -1;
                    }
                    else if (app.btl_com_dat != 1 && app.btl_chr_size[ret] != 2)
                    {
                        if ((skill_data_tbl[app.skillIdxSta][4] == 4 || skill_data_tbl[app.skillIdxSta][4] == 6) && app.btl_chr_pos[ret] != 0)
                        {
                            ret = -1;
                        }
                    }
                }
                if (ret != -1)
                {
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns camera type 0 for every mode.
    /// </summary>
    int btl_default_cam_type_get(GameLib app, int mode)
    {
        return 0;
    }
    /// <summary>
    /// In battle, unless non_tex_load_flg is set, frees enemy textures and models, texture slots
    /// 130 to 139 and, when shadows are off, object slots 126 to 131. It then raises
    /// btl_release_tex_flg for btl_fbx_tex_reset.
    /// </summary>
    public void btl_fbx_tex_release(GameLib app)
    {

        int i;
        if (GSYS.game_btl_flg)
        {
            if (!app.non_tex_load_flg)
            {
                // Texture slots 108 to 113 are the enemy textures that btl_mon_fbx_road fills as
                // 108 + enemy number.
                for (i = 108; i <= 113; i++)
                {
                    if (tex_tbl[i] != null)
                    {
                        Resources.UnloadAsset(tex_tbl[i]);
                        tex_tbl[i] = null;
                    }
                }
                // Object slots 8 to 14 hold enemy models, filled as 8 + enemy number.
                for (i = 8; i <= 14; i++)
                {
                    if (GSYS.gobj3d_tbl[i] != null)
                    {
                        // Models whose loaded name contains "boss" stay loaded; btl_fbx_tex_reset
                        // rebuilds only image numbers below 28, so it does not reload them.
                        if (!GSYS.keep_read_fbx_name[i].Contains("boss"))
                        {
                            if (GSYS.gobj3d_tbl[i] != null)
                            {
                                GSYS.gobj3d_tbl[i] = null;
                            }
                            if (GSYS.cobj_data_obj[i] != null)
                            {
                                GameObject.Destroy(GSYS.cobj_data_obj[i]);
                                GSYS.cobj_data_obj[i] = null;
                            }
                            GSYS.keep_read_fbx_name[i] = "\0";
                        }
                    }
                    else
                    {
                        // When only the instanced object remains, it is destroyed whatever its
                        // name.
                        if (GSYS.cobj_data_obj[i] != null)
                        {
                            GameObject.Destroy(GSYS.cobj_data_obj[i]);
                            GSYS.cobj_data_obj[i] = null;
                            GSYS.keep_read_fbx_name[i] = "\0";
                        }
                    }
                }
                for (i = 130; i < 140; i++)
                {
                    if (tex_tbl[i] != null)
                    {
                        Resources.UnloadAsset(tex_tbl[i]);
                        tex_tbl[i] = null;
                    }
                }

                if (!app.shadow_use_flg)
                {
                    for (i = 126; i <= 131; i++)
                    {
                        if (GSYS.gobj3d_tbl[i] != null)
                        {
                            GSYS.gobj3d_tbl[i] = null;
                        }
                        if (GSYS.cobj_data_obj[i] != null)
                        {
                            GameObject.Destroy(GSYS.cobj_data_obj[i]);
                            GSYS.cobj_data_obj[i] = null;
                        }
                        GSYS.keep_read_fbx_name[i] = "\0";
                    }
                }
            }
            keep_read_tex_name_reset();

            // btl_release_tex_flg makes the next btl_fbx_tex_reset rebuild the battle characters;
            // btl_release_tex_flg2 and emy_tex_png_flg are cleared with it.
            GSYS.btl_release_tex_flg = true;
            GSYS.btl_release_tex_flg2 = false;
            GSYS.emy_tex_png_flg = false;
            // Unused assets are unloaded first. Collection then runs twice around
            // WaitForPendingFinalizers, so objects released by finalizers are reclaimed in the
            // second pass.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
        else
        {
            // Outside battle only the first sys_save[43] player slots are freed.
            for (i = 0; i < app.sys_save[43]; i++)
            {
                if (GSYS.gobj3d_tbl[i] != null)
                {
                    GSYS.gobj3d_tbl[i] = null;
                }
                if (GSYS.cobj_data_obj[i] != null)
                {
                    GameObject.Destroy(GSYS.cobj_data_obj[i]);
                    GSYS.cobj_data_obj[i] = null;
                }
                GSYS.keep_read_fbx_name[i] = "\0";
                GSYS.cobj_ply_motion_name[i] = string.Empty;
                if (!app.shadow_use_flg)
                {
                    GSYS.keep_read_fbx_name[i] = "\0";
                }
            }
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }
    /// <summary>
    /// With the release flag set, this rebuilds what btl_fbx_tex_release freed and clears the flag.
    /// It reapplies party colors, re-creates regular monsters, and restores the field image and
    /// alpha positions. Without the flag it reloads the first sys_save[43] player models and
    /// controllers.
    /// </summary>
    public void btl_fbx_tex_reset(GameLib app)
    {
        int i;
        if (GSYS.btl_release_tex_flg)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            // Mode 1 reuses the party models; outside a retry it only reapplies each area's stored
            // color and alpha.
            btl_chr_fbx_road(app, 1);

            for (i = 0; i < app.btl_ply_max; i++)
            {
                g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
            }
            for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                // Only regular monsters are rebuilt; boss and companion image numbers start at
                // 28.
                if (app.btl_chr_img_no[i] < 28)
                {
                    btl_emy_model_set(app, i, app.btl_chr_area[i], app.monster_dat_tbl[i - app.btl_ply_max][21]);
                    // A treasure-type enemy with btl_chr_agl 0 restarts animation 7. Any other
                    // enemy replays the motion name stored for object 8 + enemy number. Both start
                    // from time 0.
                    if ((app.monster_dat_tbl[i - app.btl_ply_max][21] & SYS_KEY_BUTTON_ON) != 0 && app.btl_chr_agl[i] == 0)
                    {
                        btl_emy_animation_req(i - app.btl_ply_max, 7, 0.0f, 0);
                    }
                    else
                    {
                        btl_obj_animation_req(8 + (i - app.btl_ply_max), GSYS.cobj_ply_motion_name[8 + (i - app.btl_ply_max)], 0.0f, 0);
                    }

                    // Position comes from emy_pos_get for the enemy's area, with area 6 and up
                    // mapped to 0 and up, and btl_chr_pos_ofsz added to z.
                    M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
                    // A nonzero btl_vector_flg_chk mirrors the model by negating the x scale.
                    if (btl_vector_flg_chk(app, i) == 0)
                    {
                        M_postScale(8 + i - app.btl_ply_max, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                    }
                    else
                    {
                        M_postScale(8 + i - app.btl_ply_max, app.btl_chr_scale[i, 0] * -1.0f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                    }

                    g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
                }
            }
            btl_map_png_set(app, app.keep_btl_field);
            btl_alpha_pos_rreset(app);
            GSYS.btl_release_tex_flg = false;
        }
        else
        {
            for (i = 0; i < app.sys_save[43]; i++)
            {
                // Player slot i reads model cha/cha0i and controller cha/player0i; slot 2, for
                // example, uses cha/cha02 and cha/player02. Speed is 1.5 times ply_speed, as in
                // battle.
                GSYS.fbx_data_read(i, "cha/cha0" + i);
                Animator chr_ani = GSYS.cobj_data_obj[i].GetComponent<Animator>();
                chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("cha/player0" + i)) as RuntimeAnimatorController;
                chr_ani.speed = 1.5f * ply_speed;
            }
        }
    }
    /// <summary>
    /// Loads or refreshes the party models for areas 0 to 5. The model slot comes from
    /// scr_hensu[1211 + area]; values below 5 are player models and 5 and above are companions.
    /// </summary>
    void btl_chr_fbx_road(GameLib app, int mode)
    {
        int i;
        int idx;

        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[1211 + i] != -1)
            {
                short img_no1 = app.scr_hensu[1211 + i];
                idx = img_no1;
                int img_idx = img_no1;
                // A fresh battle in mode 0 reads the model file and a new controller. A retry or a
                // continuing battle keeps the existing model and only swaps its controller.
                if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
                {
                    if (mode == 0)
                    {
                        if (img_idx < 5)
                        {
                            GSYS.fbx_data_read(idx, "cha/cha0" + img_idx);
                        }
                        else
                        {
                            // Companion slot n takes its monster number from scr_hensu[409 + n -
                            // 5]; slot 6 holding 3 reads otomo/otomon03 and controller
                            // otomo/otomon03a.
                            GSYS.fbx_data_read(idx, "otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]));
                        }

                        Animator chr_ani = GSYS.cobj_data_obj[idx].GetComponent<Animator>();
                        if (img_idx < 5)
                        {
                            chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("cha/player0" + idx)) as RuntimeAnimatorController;
                        }
                        else
                        {
                            chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]) + "a")) as RuntimeAnimatorController;
                        }
                        chr_ani.speed = 1.5f * ply_speed;
                    }
                }
                else
                {
                    Animator chr_ani = GSYS.cobj_data_obj[idx].GetComponent<Animator>();
                    chr_ani.runtimeAnimatorController = null;
                    if (img_idx < 5)
                    {
                        chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("cha/player0" + idx)) as RuntimeAnimatorController;
                    }
                    else
                    {
                        chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]) + "a")) as RuntimeAnimatorController;
                    }
                    chr_ani.speed = 1.5f * ply_speed;

                    if (GSYS.cobj_data_obj[idx] != null)
                    {
                        GSYS.cobj_data_obj[idx].transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
                    }
                }
                if (mode == 0)
                {
                    if (i < 6)
                    {
                        // In mode 0, x is btl_chr_pos times -0.6, so position 1 sits at -0.6 and
                        // position 0 at 0.
                        btl_chr_pos_reset(app, i, 0, app.btl_chr_pos[i] * -0.6f, -1.2f, 1.2f, 1.0f);
                    }
                    else
                    {
                        btl_chr_pos_reset(app, i, 0, 0.0f, -1.2f, 1.2f, 1.0f);
                    }
                }

                if (mode == 0)
                {
                    // Mode 0 resets each area to full white with alpha 1.
                    g3d_col_set_chr(app, app.btl_chr_area[i], 1.0f, 1.0f, 1.0f, 1.0f, 6);

                    if (i >= 6)
                    {
                        if (GSYS.cobj_data_obj[idx] != null)
                        {
                            g3d_del_req(GSYS.cobj_data_obj[idx]);
                            GSYS.cobj_data_obj[idx].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        }
                    }
                    else
                    {
                        app.btl_chr_alpha_now[i] = 1.0f;
                        if (app.btl_retry_flg != 0 || app.btl_mayose_next_btl_flg != 0)
                        {
                            // On a retry or a continuing battle, the reused model's running
                            // animations are stopped.
                            chr_btl_animation_all_stop(app, idx, -1);
                        }
                        if (GSYS.cobj_data_obj[idx] != null)
                        {
                            // AlwaysAnimate keeps the animator updating even when the model is off
                            // screen.
                            GSYS.cobj_data_obj[idx].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        }
                    }

                }
                else
                {
                    // Mode 1 instead restores the color and alpha kept in btl_chr_col and
                    // btl_chr_alpha_now.
                    g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 2);
                }
            }
        }
    }

    /// <summary>
    /// Loads or refreshes one party area, idx, with its body, weapon and armor textures, accessory
    /// models and shadow. read_mode 1 keeps the model and swaps only the controller; other values
    /// read the model when mode is 0. Any nonzero read_mode also places and colors the character.
    /// res_unload_req_flg is set on every call, even for an empty area.
    /// </summary>
    void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode)
    {
        const int BOUKYAKU_WEAPON_IDX = 134;
        int i, j, k;
        int cobj_no;

        i = idx;
        {
            short img_no1 = app.scr_hensu[1211 + i];
            int img_idx = img_no1;
            int cno = img_no1;

            cobj_no = cno;
            if (cobj_no != -1)
            {
                // dadan is the battle-character index for this model slot; position, alpha and
                // color arrays are read through it, while area arrays use idx.
                int dadan = btl_tidx_get(app, cobj_no);
                if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
                {
                    if (read_mode != 1)
                    {
                        if (mode == 0)
                        {
                            if (img_idx < 5)
                            {
                                GSYS.fbx_data_read(cobj_no, "cha/cha0" + img_idx);
                            }
                            else
                            {
                                GSYS.fbx_data_read(cobj_no, "otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]));
                            }
                            Animator chr_ani = GSYS.cobj_data_obj[cobj_no].GetComponent<Animator>();
                            if (img_idx < 5)
                            {
                                chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("cha/player0" + cobj_no)) as RuntimeAnimatorController;
                            }
                            else
                            {
                                chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]) + "a")) as RuntimeAnimatorController;
                            }
                            chr_ani.speed = 1.5f * ply_speed;
                        }
                    }
                    else
                    {
                        Animator chr_ani = GSYS.cobj_data_obj[cobj_no].GetComponent<Animator>();
                        chr_ani.runtimeAnimatorController = null;

                        if (img_idx < 5)
                        {
                            chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("cha/player0" + cobj_no)) as RuntimeAnimatorController;
                        }
                        else
                        {
                            chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]) + "a")) as RuntimeAnimatorController;
                        }
                        chr_ani.speed = 1.5f * ply_speed;
                    }

                    if (img_idx < 5)
                    {
                        // The armor id sits at scr_hensu[683 + slot], and ids 180 and up take
                        // their suffix from amr_tex_chg_tbl. Player image 1 with armor 180 loads
                        // cha/cha01p0 into texture 100 + slot and cha/a01p0 into 122 + slot.
                        if (app.scr_hensu[683 + cobj_no] >= 180)
                        {
                            makeTexture_png(100 + cobj_no, "cha/cha0" + img_idx + "p" + amr_tex_chg_tbl[app.scr_hensu[683 + cobj_no] - 180], 1);
                            makeTexture_png(122 + cobj_no, "cha/a0" + img_idx + "p" + amr_tex_chg_tbl[app.scr_hensu[683 + cobj_no] - 180], 1);
                        }
                        else
                        {
                            makeTexture_png(100 + cobj_no, "cha/cha0" + img_idx + "p0", 1);
                            makeTexture_png(122 + cobj_no, "cha/a0" + img_idx + "p0", 1);
                        }

                        // The weapon id sits at scr_hensu[675 + slot]. At -1 texture 114 + slot
                        // gets suffix p0; otherwise it gets the suffix from wep_tex_chg_tbl[id -
                        // 100].
                        if (app.scr_hensu[675 + cobj_no] != -1)
                        {
                            makeTexture_png(114 + cobj_no, "weapon/w0" + img_idx + "p" + wep_tex_chg_tbl[app.scr_hensu[675 + cobj_no] - 100], 1);
                            // With weapon 134, every material that maps to texture 114 + slot is
                            // switched to the Unlit/Transparent shader.
                            if (app.scr_hensu[675 + cobj_no] == BOUKYAKU_WEAPON_IDX)
                            {
                                Renderer[] model_rend = GSYS.cobj_data_obj[cobj_no].GetComponentsInChildren<Renderer>();
                                for (k = 0; k < model_rend.Length; k++)
                                {
                                    Material[] pm = model_rend[k].materials;
                                    for (j = 0; j < model_rend[k].materials.Length; j++)
                                    {
                                        if (GSYS.tex_name_to_no(model_rend[k].materials[j].name) == (114 + cobj_no))
                                        {
                                            pm[j].shader = Shader.Find("Unlit/Transparent");
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            makeTexture_png(114 + cobj_no, "weapon/w0" + img_idx + "p" + 0, 1);
                        }

                        // ace_soubi_chk runs with battle_flg cleared, and the saved value is put
                        // back after the loop.
                        bool bak = app.battle_flg;
                        app.battle_flg = false;
                        int num = ace_fbx_chg_tbl.Length;
                        for (j = 0; j < num; j++)
                        {
                            if (ace_soubi_chk(app, i, ace_fbx_chg_tbl[j]) != 0)
                            {
                                // Accessory j goes to object slot 21 + cobj_no * 16
                                // + j. Its name index is id - 228, so table ids must be 228 or
                                // more.
                                GSYS.fbx_data_read(21 + cobj_no * 16 + j, "option/" + ace_fbx_name[ace_fbx_chg_tbl[j] - 228]);
                                GSYS.obj_parent_set(cobj_no, 21 + cobj_no * 16 + j, "option");
                            }
                        }
                        app.battle_flg = bak;

                        GSYS.set_material(cobj_no, -2, 0, 1, mode);
                    }

                    // Without shadow_use_flg, a cha/S model is read into object 118 + slot and
                    // parented under the character's "shadow" node.
                    if (!app.shadow_use_flg)
                    {
                        GSYS.fbx_data_read(118 + cobj_no, "cha/S");
                        GSYS.obj_parent_set(cobj_no, 118 + cobj_no, "shadow");
                    }
                }
                else
                {
                    // On a retry or a continuing battle, the loaded model is kept and only its
                    // controller is swapped, as in btl_chr_fbx_road.
                    Animator chr_ani = GSYS.cobj_data_obj[cobj_no].GetComponent<Animator>();
                    chr_ani.runtimeAnimatorController = null;

                    if (img_no1 < 5)
                    {
                        chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("cha/player0" + cobj_no)) as RuntimeAnimatorController;
                    }
                    else
                    {
                        chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("otomo/otomon" + string.Format("{0:D2}", app.scr_hensu[409 + (img_idx - 5)]) + "a")) as RuntimeAnimatorController;
                    }
                    chr_ani.speed = 1.5f * ply_speed;

                    if (GSYS.cobj_data_obj[cobj_no] != null)
                    {
                        GSYS.cobj_data_obj[cobj_no].transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
                    }
                }
                if (read_mode != 0)
                {
                    if (mode == 0)
                    {
                        if (i < 6)
                        {
                            btl_chr_pos_reset(app, dadan, 0, app.btl_chr_pos[dadan] * -0.6f, -1.2f, 1.2f, 1.0f);
                        }
                        else
                        {
                            btl_chr_pos_reset(app, dadan, 0, 0.0f, -1.2f, 1.2f, 1.0f);
                        }
                        g3d_col_set_chr(app, app.btl_chr_area[i], 1.0f, 1.0f, 1.0f, 1.0f, 6);

                        if (i >= 6)
                        {
                            if (GSYS.cobj_data_obj[cobj_no] != null)
                            {
                                g3d_del_req(GSYS.cobj_data_obj[cobj_no]);
                                GSYS.cobj_data_obj[cobj_no].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                            }
                        }
                        else
                        {
                            app.btl_chr_alpha_now[dadan] = 1.0f;
                            if (app.btl_retry_flg != 0 || app.btl_mayose_next_btl_flg != 0)
                            {
                                if (GSYS.cobj_data_obj[cobj_no] != null)
                                {
                                    chr_btl_animation_all_stop(app, cobj_no, -1);
                                }
                            }
                            if (GSYS.cobj_data_obj[cobj_no] != null)
                            {
                                GSYS.cobj_data_obj[cobj_no].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                                Renderer[] model_rend = GSYS.cobj_data_obj[cobj_no].GetComponentsInChildren<Renderer>();
                                int rend_num = model_rend.Length;
                                // Shadows, light probes and reflection probes are turned off on
                                // every renderer of the model.
                                for (i = 0; i < rend_num; i++)
                                {
                                    model_rend[i].castShadows = false;
                                    model_rend[i].receiveShadows = false;
                                    model_rend[i].useLightProbes = false;
                                    model_rend[i].reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                                }
                            }
                        }
                    }
                    else
                    {
                        g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[dadan, 0], app.btl_chr_col[dadan, 1], app.btl_chr_col[dadan, 2], app.btl_chr_alpha_now[dadan], 2);

                    }
                }
            }
        }
        GSYS.res_unload_req_flg = 1;
    }

    /// <summary>
    /// Sets every particle system in the 12 status-effect objects, children included, to play at
    /// ply_speed.
    /// </summary>
    void btl_jyou_efe_speed_reset(GameLib app)
    {
        int i, j, max;
        for (i = 0; i < 12; i++)
        {
            if (app.btl_efe_obj_id_ijou[i] != null)
            {
                Transform[] trans = app.btl_efe_obj_id_ijou[i].GetComponentsInChildren<Transform>();
                for (max = trans.Length, j = 0; j < max; j++)
                {
                    ParticleSystem ps = (ParticleSystem)trans[j].gameObject.GetComponent("ParticleSystem");
                    if (ps != null)
                    {
                        ps.playbackSpeed = ply_speed;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads enemy slot no. With pos -1 the existing model is reused and the texture loads with
    /// nit_tex 1, as it also does while btl_release_tex_flg2 is set. pos -2 gives a companion its
    /// controller. pos 0 or more also places, rotates and scales the model.
    /// </summary>
    void btl_mon_fbx_road(GameLib app, int img_no, int col, int no, int pos)
    {
        int i, max;

        int nit_tex = 0;
        if (pos == -1 || GSYS.btl_release_tex_flg2)
        {
            nit_tex = 1;
        }
        // Enemy slot no uses object 8 + no and texture 108 + no. Image numbers below 28
        // are regular monsters and below 100 bosses; 100 and above are companion models.
        if (img_no < 28)
        {
            if (pos != -1)
            {
                // Regular monster n reads mon/monNN and controller mon/monsterNN, so 7 gives
                // mon/mon07. Only these load a texture, 108 + no, with color suffix col.
                GSYS.fbx_data_read(8 + no, "mon/mon" + string.Format("{0:D2}", img_no));
            }
            makeTexture_png_sub(8 + no, (108 + no), "mon/mon" + string.Format("{0:D2}", img_no) + "p" + col, 0, 1, nit_tex);
            Animator chr_ani = GSYS.cobj_data_obj[8 + no].GetComponent<Animator>();
            chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("mon/monster" + string.Format("{0:D2}", img_no))) as RuntimeAnimatorController;
            chr_ani.speed = 1.5f * ply_speed;
        }
        else if (img_no < 100)
        {
            if (pos != -1)
            {
                // Boss image numbers are offset by 28: image 30 loads mon/boss02 and
                // mon/bmonster02.
                GSYS.fbx_data_read(8 + no, "mon/boss" + string.Format("{0:D2}", img_no - 28));
            }
            Animator chr_ani = GSYS.cobj_data_obj[8 + no].GetComponent<Animator>();
            chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("mon/bmonster" + string.Format("{0:D2}", img_no - 28))) as RuntimeAnimatorController;
            // Bosses run at plain ply_speed and start at a random time from 0 to 59/60 (srnd 30
            // gives 0.5), so their loops start at different points.
            chr_ani.speed = 1.0f * ply_speed;
            chr_ani.SetTime((srnd(app) % (60)) / 60.0f);

        }
        else
        {
            // Companion numbers are offset by 100, so image 105 reads otomo/otomon05. The model is
            // read on every call, and controller otomo/otomon05a is set only when pos is -2.
            GSYS.fbx_data_read(8 + no, "otomo/otomon" + string.Format("{0:D2}", img_no - 100));
            if (pos == -2)
            {
                Animator chr_ani = GSYS.cobj_data_obj[8 + no].GetComponent<Animator>();
                chr_ani.runtimeAnimatorController = GameObject.Instantiate(Resources.Load("otomo/otomon" + string.Format("{0:D2}", img_no - 100) + "a")) as RuntimeAnimatorController;
                chr_ani.speed = 1.5f * ply_speed;
            }
        }

        if (pos >= 0)
        {
            // emy_pos_get columns 0 to 2 give position and 3 to 5 rotation for area pos; scale
            // comes from btl_chr_scale row no + btl_ply_max.
            cobj_ani_type[8 + no] = 0;

            M_postTranslate2(8 + no, emy_pos_get(app, no + app.btl_ply_max, pos, 0), emy_pos_get(app, no + app.btl_ply_max, pos, 1), emy_pos_get(app, no + app.btl_ply_max, pos, 2));
            M_postRotate2(8 + no, emy_pos_get(app, no + app.btl_ply_max, pos, 3), emy_pos_get(app, no + app.btl_ply_max, pos, 4), emy_pos_get(app, no + app.btl_ply_max, pos, 5));
            M_postScale(8 + no, app.btl_chr_scale[no + app.btl_ply_max, 0], app.btl_chr_scale[no + app.btl_ply_max, 1], app.btl_chr_scale[no + app.btl_ply_max, 2]);
            if (GSYS.cobj_data_obj[8 + no] != null)
            {
                GSYS.cobj_data_obj[8 + no].GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
                Renderer[] model_rend = GSYS.cobj_data_obj[8 + no].GetComponentsInChildren<Renderer>();
                max = model_rend.Length;
                for (i = 0; i < max; i++)
                {
                    model_rend[i].castShadows = false;
                    model_rend[i].receiveShadows = false;
                    model_rend[i].useLightProbes = false;
                    model_rend[i].reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                }
            }
        }
    }

    void obj_size_set(GameLib app)
    {
    }

    int btl_emy_ani_idx_chk(GameLib app, int eidx, int eani_idx)
    {
        // The animation index is returned unchanged.
        int ret = eani_idx;
        return ret;
    }

    void btl_emy_ani_ctrl(GameLib app, int emy_idx, int type)
    {
    }

    /// <summary>
    /// Passes each loaded party model in slots 0 to 5 to g3d_del_req.
    /// </summary>
    void btl_chr_obj_layer_reset()
    {
        int i;
        for (i = 0; i < 6; i++)
        {
            if (GSYS.cobj_data_obj[i] != null)
            {
                g3d_del_req(GSYS.cobj_data_obj[i]);
            }
        }
    }

    void btl_chr_ani_ctrl(GameLib app, int cha, int mode)
    {
    }

    /// <summary>
    /// Latches the attack hit flags when the attacker's base-layer animation passes the times in
    /// btl_atk_snd_req_tbl for its model slot.
    /// </summary>
    void btl_atk_snd_flg_set(GameLib app, int idx)
    {
        int img_no;
        // The table time is divided by loop. With ply_speed 1 under auto battle, loop is 1.5, so a
        // table time of 0.6 fires at normalized time 0.4.
        float loop = 1.0f * ply_speed;
        if (app.btl_auto_flg)
        {
            loop *= 1.5f;
        }

        img_no = app.scr_hensu[1211 + app.btl_chr_area[idx]];

        Animator cobj_animator = GSYS.cobj_data_obj[img_no].GetComponent<Animator>();
        AnimatorStateInfo cobj_state = cobj_animator.GetCurrentAnimatorStateInfo(0);

        float cobj_normalized_time = cobj_state.normalizedTime;

        // The second flag is skipped when column 1 is -1. Each flag is set only while its _chk
        // partner is false, and this method never clears them, so each fires at most once until
        // that partner is reset.
        if (btl_atk_snd_req_tbl[img_no, 1] != -1.0f && app.atk_hit_draw_flg_chk2 == false && cobj_normalized_time >= (btl_atk_snd_req_tbl[img_no, 1] / loop))
        {
            app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
        }
        if (app.atk_hit_draw_flg_chk == false && cobj_normalized_time >= (btl_atk_snd_req_tbl[img_no, 0] / loop))
        {
            app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
        }
    }
}
