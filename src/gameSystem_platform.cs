/*
 * Platform glue for the partial gameSystem class: it covers byte-to-text conversion, the quit or
 * return-to-title dialog, start-screen drawing, movies, screen capture, ads, reward video state,
 * web views, analytics and the game_center achievement sync. Several parts are per-frame state
 * machines driven by a flag or phase field: game_end_flg for the dialog, web_view_ctrl_pha for the
 * web view and game_center_access for the sync. Their entry calls must set that field first, as
 * web_view_req does before web_view_ctrl runs. Ad requests are stored by ad_banner_request and
 * consumed later by ad_banner_show, while interstitial_req uses interstitial_request_end_flg so it
 * runs once per cycle. Analytics events are gated by sys_save[48], item counts are batched by
 * analytics_item_req until analytics_item_send flushes them, and option snapshots from
 * analytics_option_change_chk_start are compared by analytics_option_change_chk_exec.
 */
using System;
using UnityEngine;

using Binding = Glb.Binding;

public partial class gameSystem
{
    /// <summary>
    /// Builds a string by looking up each one- or two-byte code in the uni table; codes missing
    /// from uni are dropped silently rather than replaced. The loop stops after length bytes or at
    /// the end of buff, whichever comes first.
    /// </summary>
    string sjis_to_unicode(sbyte[] buff, int start, int length)
    {
        int i, cde;
        byte cd1, cd2;
        var sb = new System.Text.StringBuilder();

        for (i = 0; i < length && (start + i < buff.Length); i++)
        {
            // The sbyte is reinterpreted as unsigned, so -126 becomes 0x82 and the range tests
            // below work on 0..255.
            cd1 = (byte)buff[start + i];

            // Bytes 0x80-0x9F and 0xE0-0xFF are taken as the first byte of a pair; 0x00-0x7F and
            // 0xA0-0xDF stand alone.
            if (cd1 >= 0x80 && (cd1 < 0xa0 || cd1 >= 0xe0))
            {
                // Two-byte character
                cd2 = (byte)buff[start + i + 1];
                // Skips the second byte so the next iteration starts at the following character.
                i++;
                // The key packs both bytes big-endian, e.g. 0x82 then 0xA0 gives 0x82A0 (33440).
                cde = (cd1 << 8) + cd2;

                if (uni.ContainsKey(cde))
                {
                    var c = (char)(uni[cde]);
                    sb.Append(c);
                }
            }
            else
            {
                // Single-byte character
                cde = cd1;
                if (uni.ContainsKey(cde))
                {
                    sb.Append(uni[cde]);
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Runs the end dialog one frame per call, stepping on game_end_flg: 2 enters, 3 shows the
    /// prompt and reads input, 4 is set when the dialog closes, and 5 plays the fade before
    /// returning to title.
    /// </summary>
    void draw_end_dialog(GameLib app)
    {
        int i, pos;
        int color, wincol;
        int mode;

        // On the entry frame the news window is closed and the cursor starts on index 1 (the "no"
        // side) before anything is drawn.
        if(gameLibWork.game_end_flg == 2)
        {
            news_window_release();

            gameLibWork.end_idx = 1;
            icade_key_csr_init();

        }
        if(gameLibWork.game_end_flg >= 2)
        {
            ++app.sysTim;
            // curTim cycles 0, 1, 2 with sysTim while the dialog is up.
            app.curTim = app.sysTim % 3;

            // At exactly 2 nothing is drawn; the else branch below moves to 3 so drawing starts
            // next frame.
            if(gameLibWork.game_end_flg > 2)
            {
                setFont(0,20);
                menu_bk_efe_stop(app);

                __setColor(app,0x00000000);
                // Blanks the whole 960x640 screen so the dialog is drawn over black.
                _fillRect(0,0,960,640);

                window_draw(app,8,205,944,230,8192,2,100);
                // Reads back the cursor moved by the icade keys into end_idx.
                app.end_idx = (byte)icade_key_csr_get(app.end_idx);

                setFont(0,30);
                __setColor(app,0x00ffffff);

                // In phases 5, 6 and 7 the prompt offers to end the app; in every other phase it
                // offers a return to title.
                if(app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
                {
                    if( japan )
                    {
                        drawString_sub(app,"ゲームを終了しますか？",480,SYS_KEY_BUTTON_ON,9);
                    }
                    else
                    {
                        drawString_sub(app,"End game?",480,SYS_KEY_BUTTON_ON,9);
                    }
                }
                else
                {
                    if( japan )
                    {
                        drawString_sub(app,"タイトルに戻りますか？",480,SYS_KEY_BUTTON_ON,9);
                    }
                    else
                    {
                        drawString_sub(app,"Return to title?",480,SYS_KEY_BUTTON_ON,9);
                    }
                    __setColor(app,0x00ff0000);
                }


                {
                    setFont(0,20);
                    // Draws the two buttons; x uses (1-i), so button 0 sits one step right of base
                    // and button 1 at base, with ask_str indexed the same way and key tags 14 and
                    // 15.
                    for(i = 0; i < 2;i++) // 0 1
                    {
                        color = 1;
                        wincol = 128;

                        __setColor(app,0x00493324);
                        setHutiColor(app,0x00000000);
                        // The cursor highlight is drawn only when sys_save[31] is
                        // non-zero.
                        if(i == app.end_idx && app.sys_save[31] != 0)
                        {
                            // Bit 4 in the text color and 16384 in the window color mark the
                            // highlighted button, along with the yellow text.
                            color |= 4;
                            wincol |= 16384;
                            __setColor(app,0x00ffff00);
                        }

                        // Registers button i with the key system so a press on it is reported
                        // through joyOldOffTrg.
                        sys_key_req_num_tag(i,1);
                        draw_win_cur_area(app,8+sel_btn_pos_tbl[1,0]+(1-i)*sel_btn_pos_tbl[1,2],328,(int)sel_btn_pos_tbl[1,1],70,wincol,1,100,14+i);
                        drawString_sub_key(app,ask_str[1-i],8+sel_btn_pos_tbl[1,0]+(1-i)*sel_btn_pos_tbl[1,2]+sel_btn_pos_tbl[1,1]/2,352,color,14+i);
                    }

                }

                // State 5 skips input and only runs the fade below.
                if(app.game_end_flg != 5)
                {
                    // Only the 0xC000 bits of the release trigger count; get_sc_key_idx turns them
                    // into a button index.
                    if(((app.joyOldOffTrg & 49152) != 0))
                    {
                        mode = 0;
                        pos = get_sc_key_idx(app.joyOldOffTrg & 49152);
                        // A press on an unselected button first moves the cursor; with touch_mode
                        // 0 it plays sound 23 and sets mode 1 so this press does not also confirm.
                        if(app.end_idx != pos)
                        {
                            app.end_idx = (byte)pos;
                            icade_key_csr_set(app.end_idx);
                            if(touch_mode == 0)
                            {
                                snd_req_sub(app, 23,1);
                                mode = 1;
                            }
                        }
                        // With touch_mode non-zero mode stays 0 and end_idx already equals pos, so
                        // a single tap both selects and confirms.
                        if(app.end_idx == pos && mode == 0)
                        {
                            snd_req_sub(app,24,1);

                            // Index 0 is the confirm button.
                            if( pos == 0 )
                            {

                                // Leaving a battle restores the normal frame rate and hands any
                                // pending btl_shouhi_agp_num to kakin_dat_add and
                                // kakin_point_update, then zeroes it so it is not applied a second
                                // time.
                                if(app.battle_flg)
                                {
                                    GSYS.set_fps(Glb.Def.FPS);
                                    
                                    if(app.btl_shouhi_agp_num != 0)
                                    {
                                        kakin_dat_add(app,app.btl_shouhi_agp_num,1);
                                        kakin_point_update(app);

                                        app.btl_shouhi_agp_num = 0;
                                    }
                                }


                                // Phases 5, 6 and 7 quit the application; elsewhere effect 14
                                // starts and state 5 waits for it to finish.
                                if(app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
                                {
                                    UnityEngine.Application.Quit();
                                } else {

                                    efe_set(app, 14, 5, 0, 0, 0);

                                    app.game_end_flg = 5;

                                }
                            }
                            else
                            {

                                // Index 1 closes the dialog; in phase 7 the key work is reset and
                                // the cursor is put back on selNum.
                                app.game_end_flg = 4;
                                if(app.gamPha == 7)
                                {
                                    sys_key_work_init();
                                    check_dem_key_csr_pos_set(app.selNum,-1);
                                }
                            }
                        }
                    }
                }
                else
                {

                    // Advances the effect; bit 128 in efe_draw_flg signals it has finished.
                    disp_efe_ctrl(app);
                    if((app.efe_draw_flg & 128) != 0)
                    {
                        // On finish the screen is blanked, an open menu is reset, the phase jumps
                        // to 5 and the dialog closes with efe_draw_flg cleared.
                        __setColor(app,0x00000000);
                        _fillRect(0,0,960,640);
                        if(app.mnuFlg != 0)
                        {
                            menu_work_init();
                        }
                        app.gamPha = 5;
                        app.game_end_flg = 4;
                        app.efe_draw_flg = 0;
                    }
                    else
                    {
                        efe_draw(app);
                    }
                }
            }
            else
            {
                // Moves from the entry state 2 to 3 so the next frame draws the prompt.
                gameLibWork.game_end_flg = 3;
            }
        }
    }

    /*--------------------------------------------------------------------*/
    void set_draw_pofs(float _pofs)
    {
        draw_pofs = _pofs;
    }





    /*===========================================*/
    public void init_start_draw(int mode)
    {
        // Draws the start screen: a non-zero mode shows sys_tex_font[15] on black, zero shows
        // sys_tex_font[16] on white.
        if (mode != 0)
        {
            __setColor(gameLibWork, 0x00000000);
            _fillRect(0, 0, 960, 640);

            // Clipping is turned off around the sprite because it starts at negative offsets and
            // spills past the 960x640 area, then turned back on.
            clip_enable_flg = false;
            // Scales the texture to 1136x768, which is 960+2*88 by 640+2*64, so from (-88,-64) it
            // covers the screen plus an equal margin on every side.
            SprReqSubF(shared_data.sys_tex_font[15], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(shared_data.sys_tex_font[15]), 768f / Iget_image_height(shared_data.sys_tex_font[15]), 0, -1, 0, 100, 100);
            clip_enable_flg = true;
        }
        else
        {
            __setColor(gameLibWork, 0x00ffffff);
            _fillRect(0, 0, 960, 640);

            clip_enable_flg = false;
            SprReqSubF(shared_data.sys_tex_font[16], -88, 0, -1, -1, -1, -1, 0, 0, 1.109375f, 1.25f, 0, -1, 0, 100, 100);
            clip_enable_flg = true;
        }
    }

    /*===========================================*/
    public void init_start_end()
    {
        // Frees both start-screen textures and stores -1 in their slots so they are not drawn or
        // freed again.
        deleteTexture2(shared_data.sys_tex_font[15]);
        shared_data.sys_tex_font[15] = -1;
        deleteTexture2(shared_data.sys_tex_font[16]);
        shared_data.sys_tex_font[16] = -1;
        // Asks the system to unload resources now that the start textures are gone.
        GSYS.res_unload_req_flg = 1;
    }

    public void play_movie(string fname)
    {

        // Marks a movie request before playback starts.
        Glb.Wk.mv_req_flg = 1;
        // When mv_nexus_flg is 0 AspectFill keeps the aspect ratio and crops; otherwise Fill
        // stretches to the whole screen. Either way any input cancels the movie.
        if(Glb.Wk.mv_nexus_flg == 0)
        {
            UnityEngine.Handheld.PlayFullScreenMovie(fname, UnityEngine.Color.black, UnityEngine.FullScreenMovieControlMode.CancelOnInput, UnityEngine.FullScreenMovieScalingMode.AspectFill);
        }
        else
        {
            UnityEngine.Handheld.PlayFullScreenMovie(fname, UnityEngine.Color.black, UnityEngine.FullScreenMovieControlMode.CancelOnInput, UnityEngine.FullScreenMovieScalingMode.Fill);
        }
    }

    /*===============================================*/
    public void screen_capture()
    {
        // Copies the current render target into a new ARGB32 texture the size of the camera
        // viewport and keeps it in tex_tbl slot 198.
        UnityEngine.Texture2D ftexture;

        ftexture = new UnityEngine.Texture2D(camera.pixelWidth, camera.pixelHeight, UnityEngine.TextureFormat.ARGB32, false);
        // ReadPixels reads whatever is currently rendered, so this must run after the frame to be
        // captured has been drawn.
        ftexture.ReadPixels(new UnityEngine.Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
        // Apply uploads the read pixels so the texture can be drawn.
        ftexture.Apply();

        tex_tbl[198] = ftexture;
    }

    /*===============================================*/
    public void capture_draw_start()
    {
        // Sets the 2D camera to the full viewport with orthographic size half the pixel height,
        // centered, so one world unit equals one pixel while drawing into a capture.
        gcam.GetComponent<UnityEngine.Camera>().rect = new UnityEngine.Rect(0, 0, 1.0f, 1.0f);
        gcam.GetComponent<UnityEngine.Camera>().orthographicSize = camera.pixelHeight / 2.0f;
        gcam.GetComponent<UnityEngine.Camera>().transform.position = new UnityEngine.Vector3(camera.pixelWidth / 2.0f, camera.pixelHeight / 2.0f, 5000f);
        setClip2(0, 0, camera.pixelWidth, camera.pixelHeight);
    }

    /*===============================================*/
    public void capture_draw_end()
    {
        float cx, cy, cw, ch;
        int x = 0;

        // Pending draws are flushed while the capture setup is still active, before the camera is
        // switched back.
        req_flush(1);
        g2d_req_init(layer_zoom[cam_layer]);

        // Restores the letterboxed view: with a 1136x640 camera, a 960x640 screen and view_scale
        // 1, cw is 960 and cx is 88, giving a viewport rect starting at about 0.077 and about
        // 0.845 wide.
        cw = screen_width * view_scale;
        ch = screen_height * view_scale;
        cx = (camera.pixelWidth - cw) / 2;
        cy = (camera.pixelHeight - ch) / 2;

        gcam.GetComponent<UnityEngine.Camera>().rect = new UnityEngine.Rect(cx / camera.pixelWidth, cy / camera.pixelHeight, cw / camera.pixelWidth, ch / camera.pixelHeight);
        gcam.GetComponent<UnityEngine.Camera>().orthographicSize = screen_height / 2;
        gcam.GetComponent<UnityEngine.Camera>().transform.position = new UnityEngine.Vector3(screen_width / 2, screen_height / 2, 5000f);
        setClip(x, 0, screen_width, screen_height);
    }

    /*===============================================*/
    public void screen_capture_delete()
    {
        // Drops the captured texture from slot 198.
        tex_tbl[198] = null;
    }

    /*-----------------------------------------------------------------------*/
    bool interstitial_req_chk(GameLib app)
    {
        // Tells whether an interstitial would be shown now: false when scr_flg[178] is set, a
        // request already ended or was cancelled, and otherwise true only if ads are on
        // (sys_save[70]) or a request is pending and the ad-free purchase is absent.
        bool ret=false;
        if(app.scr_flg[178] != 0)
        {
            return false;
        }

        if(interstitial_request_end_flg != 0)
        {
            return false;
        }

        if(interstitial_request_cancel_flg != 0)
        {
            return false;
        }


        if(app.sys_save[70] != 0 || interstitial_request_flg != 0)
        {
            if(ad_disable_chk() == false)
            {
                ret = true;
            }
        }
        return ret;
    }
    /*-----------------------------------------------------------------------*/
    void interstitial_req(GameLib app,int interstitial_type ,int scene = 0)
    {
        // Handles one interstitial request; interstitial_request_end_flg blocks repeats until
        // something clears it.
        if(interstitial_request_end_flg != 0)
        {
            return;
        }

        // Both show flags and the end and wait state are reset before deciding which network, if
        // any, shows the ad.
        admob_show_interstitial_flg = 0;
        cb_show_interstitial_flg = 0;

        show_interstitial_end_flg = 0;
        interstitial_request_wait = 0;

        admob_show_interstitial_scene = scene;

        // A cancel consumes both the request and the cancel flag and returns without setting the
        // end flag, so a later call can still run.
        if(interstitial_request_cancel_flg != 0)
        {
            interstitial_request_flg = 0;
            interstitial_request_cancel_flg = 0;
            return;
        }

        if(app.sys_save[70] != 0 || interstitial_request_flg != 0)
        {
            if(ad_disable_chk() == false)
            {

                // sys_save[71] picks the network: 0 sets the admob flag, anything else the cb
                // flag.
                if(app.sys_save[71] == 0)
                {
                    admob_show_interstitial_flg = 1;
                }
                else
                {
                    cb_show_interstitial_flg = 1;
                }

                // Gives the show a 5.0 timeout.
                ChartboostMain.GetInstance().set_timeout(5.0);
            }

        }
        // The end flag is set even when no ad was chosen, so the request counts as handled either
        // way.
        interstitial_request_flg = 0;

        interstitial_request_end_flg = 1;
    }
    /*-----------------------------------------------------------------------*/
    void interstitial_load_request(GameLib app,int ignore_flg=0 ,int scene = 0)
    {
        // Loads an interstitial when ads are on or ignore_flg is set and the ad-free purchase is
        // absent.
        if(app.sys_save[70] != 0 || ignore_flg != 0)
        {
            if(ad_disable_chk() == false)
            {
                // Writes 0 into sys_save[71], so a following interstitial_req picks the admob
                // flag.
                app.sys_save[71] = 0;
                app.sys_save[71] = 0;
                if(app.sys_save[71] == 0)
                {
                    ChartboostMain.GetInstance().RequestInterstitial(scene);
                }
                else
                {
                    ChartboostMain.GetInstance().cb_cache_interstitial();

                }
            }
        }
    }



    /*-----------------------------------------------------------------------*/
    bool ad_disable_chk()
    {
        // Returns true when the ad-free item has been bought; every ad path treats true as ads
        // off.
        bool ret;

        ret = Binding.priritec_buy_item_chk("kemcoit01260000");

        return ret;
    }

    /*-----------------------------------------------------------------------*/
    void ad_banner_show(GameLib app)
    {
        // Makes no banner call at all when ads are off or disabled; in that case hiding is left to
        // ad_banner_hide.
        if(app.sys_save[70] != 0 && ad_disable_chk() == false)
        {
            // Banners appear only in phases 13, 34 and 12; every failed condition below hides the
            // banner instead.
            if(app.gamPha == 13 || app.gamPha == 34 || app.gamPha == 12)
            {
                // In the 34 and 12 phases the script lock and message wait are
                // not checked.
                if (app.gamPha == 34 || app.gamPha == 12 || (Scr_lock_chk(app) == false && app.scr_msg_wait == 0))
                {
                    // Menu state 0 (none) and 32 are the only menu states that allow the banner.
                    if(app.mnuFlg == 0 || app.mnuFlg == 32)
                    {
                        if(app.dialogFlg == 0 && app.game_end_flg == 0 && app.heal_auto_pha == 0
                           && app.riremito_pha == 0 && twitter_req_stat == 0 && reward_req_stat == 0)
                        {
                            // The banner waits while an effect runs, unless its finished bit 128
                            // is set.
                            if(app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
                            {
                                if(app.scr_hensu[462] == 0 && ad_banner_request_cancel == 0)
                                {
                                    // A request stored by ad_banner_request is sent first; the
                                    // stored flag is pos+1, so pos 0 is stored as 1 and recovered
                                    // here as 0.
                                    if(ad_banner_request_flg != 0)
                                    {
                                        // ad_banner_request_dat keeps the last position so later
                                        // re-requests reuse it.
                                        ad_banner_request_dat = ad_banner_request_flg - 1;
                                        ChartboostMain.GetInstance().RequestBanner(ad_banner_request_dat,ad_banner_request_size,ad_banner_request_scene);
                                        ad_banner_request_flg = 0;
                                    } else if (app.gamPha != 34 && app.gamPha != 12) {
                                        if (ChartboostMain.GetInstance().get_ad_banner_stat() != 2) {
                                            ChartboostMain.GetInstance().ShowBanner();
                                        } else if (network_act_chk(0)) {
                                            ChartboostMain.GetInstance().RequestBanner(ad_banner_request_dat, ad_banner_request_size, ad_banner_request_scene);
                                        }
                                    } else {
                                        // In phases 34 and 12 the banner follows
                                        // btl_ad_banner_show_flg or map_ad_banner_show_flg (1 or
                                        // 2) and is hidden otherwise.
                                        if (btl_ad_banner_show_flg == 1 || map_ad_banner_show_flg == 1 || map_ad_banner_show_flg == 2) {
                                            if (ChartboostMain.GetInstance().get_ad_banner_stat() != 2) {
                                                ChartboostMain.GetInstance().ShowBanner();
                                            }
                                            else if (network_act_chk(0)) {
                                                ChartboostMain.GetInstance().RequestBanner(ad_banner_request_dat, ad_banner_request_size, ad_banner_request_scene);
                                            }
                                        }
                                        else {
                                            ChartboostMain.GetInstance().HideBanner();
                                        }
                                    }
                                }else
                                {
                                    ChartboostMain.GetInstance().HideBanner();
                                }
                            }else
                            {
                                ChartboostMain.GetInstance().HideBanner();
                            }
                        }else
                        {
                            ChartboostMain.GetInstance().HideBanner();
                        }
                    }else
                    {
                        ChartboostMain.GetInstance().HideBanner();
                    }
                }else
                {
                    ChartboostMain.GetInstance().HideBanner();
                }
            }else
            {
                ChartboostMain.GetInstance().HideBanner();
            }
        }
    }

    /*-----------------------------------------------------------------------*/
    int ad_banner_request(GameLib app,int pos ,int size = 0,int scene = 0)
    {
        // Stores a banner request for ad_banner_show to send later and returns 1, or returns 0
        // with the request cleared when ads are off or disabled.
        ad_banner_request_flg = 0;

        if(app.sys_save[70] != 0)
        {
            if(ad_disable_chk() == false)
            {
                ad_banner_request_flg = pos+1;
                ad_banner_request_size = size;
                ad_banner_request_scene = scene;

                return 1;
            }
        }
        return 0;
    }

    void ad_banner_hide(GameLib app)
    {
        ChartboostMain.GetInstance().HideBanner();
    }

    public static void closeRewardBasedVideo()
    {
        // Only a pending reward video (scr_hensu[38] equal to 1) is turned into result 3 on close.
        GameLib app = Glb.Wk.game_system.gameLibWork;

        if(app.scr_hensu[38]==1)
        {
            setResultRewardBasedVideo(3);
        }

    }
    public static void setResultRewardBasedVideo(int data)
    {
        GameLib app = Glb.Wk.game_system.gameLibWork;

        // Setting any result also clears the loaded flag in 35.
        app.scr_hensu[38] = (short)data;
        setLoadedRewardBasedVideo(0);
    }
    public static void setLoadedRewardBasedVideo(int data)
    {
        GameLib app = Glb.Wk.game_system.gameLibWork;

        // scr_hensu[35] holds the reward video loaded flag.
        app.scr_hensu[35] = (short)data;
    }

    /// <summary>
    /// True only for 38 holding 1, the value that closeRewardBasedVideo also treats as
    /// pending.
    /// </summary>
    bool isRequestRewardBasedVideo(int idx,int data)
    {
        bool ret=false;

        if(idx==38)
        {
            if(data == 1)
            {
                ret = true;
            }
        }

        return ret;
    }
    void requestDownloadRewardBasedVideo(GameLib app,int map_num)
    {
        // Clears both loaded and result before requesting a new reward video; the request is
        // skipped when no ChartboostMain instance exists.
        setLoadedRewardBasedVideo(0);
        setResultRewardBasedVideo(0);

        if(ChartboostMain.GetInstance() != null)
        {
            ChartboostMain.GetInstance().RequestRewardBasedVideo();
        }


    }




    /*-----------------------------------------------------------------------*/
    int crack_chk()
    {
        // The plugin check is wrapped in a reset and an end call, the same pattern used by
        // jump_web_page2 and otoiawase_req.
        int kbn=0;

        Binding.priritec_plugin_reset();
        kbn = Binding.crack_chk();
        Binding.priritec_plugin_end();

        return kbn;
    }

    /*-----------------------------------------------------------------------*/
    int xplay_chk()
    {
        int kbn=0;

        kbn = Binding.xplay_chk();

        return kbn;
    }
    int xplay_key_chk() {
        int kbn = 0;

        kbn = Binding.xplay_key_chk();

        return kbn;
    }

    /*-----------------------------------------------------------------------*/
    bool network_act_chk(int mode)
    {
        // Mode 0 refreshes the cached network state from the plugin; any other mode returns the
        // last cached value without checking.
        if(mode == 0)
        {
            network_act = Binding.netWorkCheck();
        }

        return network_act;
    }

    /*-----------------------------------------------------------------------*/
    int jump_web_page2(string url,string err_url)
    {
        int ret;

        // Returns whatever the plugin's jump_web_page2 reports.
        Binding.priritec_plugin_reset();
        ret = Binding.jump_web_page2(url,err_url);
        Binding.priritec_plugin_end();

        return ret;
    }

    /*-----------------------------------------------------------------------*/
    void otoiawase_req()
    {
        Binding.priritec_plugin_reset();
        Binding.otoiawase_req("AD01260000");
        Binding.priritec_plugin_end();
    }


    /*-----------------------------------------------------------------------*/
    void news_window_init()
    {
        // Only clears the flag; it does not release an open news window.
        news_flg = 0;
    }

    void news_window_ctrl()
    {
        int x;
        int y;

        // news_flg makes the request once until news_window_release. The plugin stays open from
        // news_req until release calls priritec_plugin_end.
        if(news_flg == 0)
        {
            // The news view is placed 4 px right of view_x and 100 px above the bottom of the
            // camera viewport.
            x = (int)(view_x+4);
            y = camera.pixelHeight-100;

            news_flg = 1;
            Binding.priritec_plugin_reset();
            Binding.news_req(x,y);
        }
    }
    void news_window_release() {

        // Releases only when a request was made, then clears news_flg so news_window_ctrl can
        // request again.
        if(news_flg != 0)
        {
            Binding.news_release();
            Binding.priritec_plugin_end();
            news_flg = 0;
        }
    }



    /// <summary>
    /// Steps the web view each frame on web_view_ctrl_pha: 1 opens it if the network is up or goes
    /// to 3 otherwise, 2 is open, 3 shows the offline box, and 0 is idle. Returns 1 only on the
    /// frame it closes.
    /// </summary>
    int web_view_ctrl(GameLib app){

        int ret=0;

        switch(web_view_ctrl_pha){
            case 1:
                if(network_act_chk(0) == true){
                    GSYS.webViewReq(web_view_url,web_view_ml,web_view_mt,web_view_mr,web_view_md);
                    web_view_ctrl_pha = 2;
                }else{
                    web_view_ctrl_pha = 3;
                }
                break;
            case 2:
                // The SOFT1 key closes the view and returns the phase to idle; otherwise page keys
                // or arrow keys scroll it.
                if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    GSYS.webViewExit();
                    ret = 1;
                    web_view_ctrl_pha = 0;
                }
                else if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.PageUp) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.UpArrow)){
                    GSYS.webViewPageUp();
                }else if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.PageDown) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.DownArrow)){
                    GSYS.webViewPageDown();
                }

                break;
            case 3:
                // The offline state also closes on SOFT1 and calls webViewExit the same way.
                if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    GSYS.webViewExit();
                    ret = 1;
                    web_view_ctrl_pha = 0;
                }
                break;
        }

        return ret;
    }

    /*-----------------------------------------------------------------------*/
    void web_view_ctrl_draw(GameLib app){

        int x,y,w,h;
        // Draws a translucent frame 10 px larger than the web view on every side; e.g. a 200x100
        // window at (100,50) gets a 220x120 frame at (90,40).
        int d = 10;

        w = web_view_window_w + d * 2;
        h = web_view_window_h + d * 2;
        x = web_view_window_x - d;
        y = web_view_window_y - d;
        fillRectRGB(x,y,w,h,unchecked((int)0x99000000),0,1);

        x = web_view_window_x;
        y = web_view_window_y;
        w = web_view_window_w;
        h = web_view_window_h;

        switch(web_view_ctrl_pha){
            // In the offline state a white box fills the window with the message centered at x
            // 480, 12 px above its middle.
            case 3:
                d = 12;

                w = web_view_window_w;
                h = web_view_window_h;
                __setColor(app,0x00ffffff);
                fillRect(x,y,w,h);

                __setColor(app,0x00000000);
                drawStringCenter("通信できませんでした。通信状況をご確認ください。",480,y+(h/2)-d);
                break;
        }
    }

    /// <summary>
    /// Converts a rectangle in game coordinates into pixel margins from each screen edge, stores
    /// them with the url and sets phase 1 for web_view_ctrl.
    /// </summary>
    void web_view_req(string url,int mx,int my,int mw,int mh){

        float draw_zoom = view_scale;
        float cx,cy,cw,ch;

        float scr_w = Glb.Wk.main_camear.pixelWidth;
        float scr_h = Glb.Wk.main_camear.pixelHeight;

        int w = screen_width;
        int h = screen_height;

        // cw and ch are the scaled game area; cx and cy center it in the pixel view and are
        // clamped at 0 when it is larger.
        cw = (float)Math.Round(w * draw_zoom);
        ch = (float)Math.Round(h * draw_zoom);
        cx = (scr_w-cw) / 2;
        if(cx<0){
            cx=0;
        }
        cy = (scr_h-ch) / 2;
        if(cy<0){
            cy = 0;
        }

        float fx,fy,fw,fh;
        // fw and fh are the scaled right and bottom edges, not sizes.
        fx = (float)Math.Round(mx * draw_zoom);
        fy = (float)Math.Round((my+screen_ofy) * draw_zoom);
        fw = (float)Math.Round((mx+mw) * draw_zoom);
        fh = (float)Math.Round((my+mh+screen_ofy) * draw_zoom);

        int ml,mt,mr,md;
        // Example: pixel view 1136x640, screen 960x640, zoom 1, no offsets, rect (100,50,200,100):
        // cx is 88, so the margins are left 188, top 50, right 1136-388 = 748 and bottom 640-150 =
        // 490.
        ml = (int)(fx+cx);
        mt = (int)(fy+cy);
        mr = (int)(scr_w-(fw+cx));
        md = (int)(scr_h-(fh+cy));

        // The stored window rectangle is in game coordinates for web_view_ctrl_draw, with
        // screen_ofx taken off x.
        web_view_window_x = mx-screen_ofx;
        web_view_window_y = my;
        web_view_window_w = mw;
        web_view_window_h = mh;
        web_view_url = url;
        web_view_ml = ml;
        web_view_mt = mt;
        web_view_mr = mr;
        web_view_md = md;

        web_view_ctrl_pha = 1;

    }

    void web_view_exit()
    {
        GSYS.webViewExit();
    }

    void web_view_pageUp(){

        GSYS.webViewPageUp();
    }

    void web_view_pageDown(){

        GSYS.webViewPageDown();
    }


    void analytics_item_init()
    {
        int i;

        // Clears all 116 batch slots and the count.
        for(i = 0; i < 116; i++)
        {
            analytics_item_req_idx[i] = -1;
            analytics_item_req_val[i] = 0;
        }
        analytics_item_cnt = 0;
    }

    /// <summary>
    /// Returns the first table row whose kakin_item_para matches num and base_cnt and whose column
    /// 1 in analytics_item_send_idx_tbl is 1, or -1; the scan stops at a -1 in column 0.
    /// </summary>
    int analytics_item_send_idx_tbl_idx_get(int num, int base_cnt)
    {
        int i;
        int ret = -1;

        for(i = 0; ((analytics_item_send_idx_tbl[i][0] != -1) && (i < kakin_item_para.GetLength(0))); i++)
        {
            if(kakin_item_para[i, 2] == num && kakin_item_para[i, 3] == base_cnt && analytics_item_send_idx_tbl[i][1] == 1)
            {
                ret = i;
                break;
            }
        }

        return ret;
    }

    void analytics_item_req(int num, int cnt, int base_cnt)
    {
        int i;
        int set_idx;
        int item_num;
        int base_cnt2;

        // Accumulates a count for the analytics item linked to num and base_cnt; nothing happens
        // when no row matches.
        set_idx = analytics_item_send_idx_tbl_idx_get(num,base_cnt);
        if(set_idx != -1)
        {
            item_num = analytics_item_send_idx_tbl[set_idx][0];
            base_cnt2 = kakin_item_para[set_idx, 3];
            if(item_num != -1)
            {
                set_idx = -1;
                // Reuses the slot already holding this item so repeated calls add into one total.
                for(i = 0; i < analytics_item_cnt; i++)
                {
                    if(analytics_item_req_idx[i] ==    item_num)
                    {
                        set_idx = i;
                        break;
                    }
                }

                if(set_idx == -1)
                {
                    // A new item takes the next slot; once 116 slots are used, new items are
                    // dropped.
                    set_idx = analytics_item_cnt;
                    if(set_idx < 116)
                    {
                        analytics_item_req_idx[set_idx] = item_num;
                        analytics_item_req_val[set_idx] = 0;
                        analytics_item_cnt++;
                    }
                }

                if(set_idx < 116)
                {
                    // The count is divided by the row's base_cnt using integer division, so 30
                    // with base 10 adds 3 and 7 with base 10 adds 0.
                    if(base_cnt2 > 1)
                    {
                        cnt = cnt / base_cnt2;
                    }
                    analytics_item_req_val[set_idx] = analytics_item_req_val[set_idx] + cnt;
                }
            }
        }
    }

    void analytics_item_send(GameLib app)
    {
        int i;
        int num;
        int cnt;

        // Sends one event per batched item with its total, then clears the batch.
        for(i = 0; i < analytics_item_cnt; i++)
        {
            num = analytics_item_req_idx[i];
            cnt = analytics_item_req_val[i];
            analytics_send_idx(app,num, cnt);
        }
        analytics_item_init();
    }

    void analytics_check_point(GameLib app,int idx)
    {
        // Only check point 0 reports anything; it sends one event for each of four settings.
        if(idx != 0)
        {
            return;
        }

        // sys_save[28] values 2, 3 and 0 map to events 97, 98 and 99; any other value sends 100.
        if(app.sys_save[28] == 2)
        {
            analytics_send_idx(app,97,1);
        }else if(app.sys_save[28] == 3)
        {
            analytics_send_idx(app,98,1);
        }else if(app.sys_save[28] == 0)
        {
            analytics_send_idx(app,99,1);
        }else
        {
            analytics_send_idx(app,100,1);
        }

        if(app.sys_save[88]==0)
        {
            analytics_send_idx(app,101,1);
        }else
        {
            analytics_send_idx(app,102,1);
        }

        if(app.sys_save[144]==0)
        {
            analytics_send_idx(app,103,1);
        }else if(app.sys_save[144]==1)
        {
            analytics_send_idx(app,104,1);
        }else {
            analytics_send_idx(app,105,1);
        }

        if(app.sys_save[61] == 0)
        {
            analytics_send_idx(app,107,1);
        }else {
            analytics_send_idx(app,106,1);
        }
    }

    /// <summary>
    /// Returns the 1-based position of the top quest in quest_narabi_tbl, or 0 when there is no top
    /// quest or it is not in the table.
    /// </summary>
    int get_story_quest_num(GameLib app)
    {
        int i,x,num;
        int ret = 0;

        // The quest list is rebuilt first because get_top_quest_no reads from have_item_list.
        set_quest_list(app,0);
        x = get_top_quest_no(app);

        if(x >= 0)
        {
        num = app.have_item_list[x];

        ret = 0;
        for(i = 0; i < quest_narabi_tbl.Length; i++)
        {
            if(quest_narabi_tbl[i] == num)
            {
                ret = i + 1;
                break;
            }
        }

        }

        return ret;
    }

    void analytics_gameLV_change(GameLib app,int lv ,int num, int mode)
    {
        int x;
        int[][] tbl = {
            new int[]{108,109,110,111},
            new int[]{112,113,114,115}
            };

        // Picks the event from a 2x4 table; e.g. mode 1 and lv 2 give 114, while any value out of
        // range sends nothing.
        x = -1;
        if(mode >= 0 && mode < tbl.Length)
        {
            if(lv >= 0 && lv < tbl[mode].Length)
            {
                x = tbl[mode][lv];
            }
        }

        if(x >= 0 && x < 116)
        {
            analytics_send_idx(app,x, 1);
        }
    }

    void analytics_option_change_chk_init()
    {
        int i;

        for(i=0;i<opt_chg_chk_tbl.Length;i++)
        {

            // Gives each option row a two-entry snapshot, one for each sys_save column.
            analytics_option_mem[i] = new sbyte[2];
        }
    }
    void analytics_option_change_chk_start(GameLib app)
    {
        int i,j,x;

        // Snapshots the current sys_save values for columns 0 and 1 of each row up to the -1
        // sentinel; a -1 column is skipped.
        for(i=0; opt_chg_chk_tbl[i][0] != -1; i++)
        {
            for(j=0;j<2;j++)
            {
                x = opt_chg_chk_tbl[i][j];
                if(x != -1)
                {
                    analytics_option_mem[i][j] = app.sys_save[x];
                }
            }
        }
    }
    void analytics_option_change_chk_exec(GameLib app)
    {
        int i,j;
        int x;
        int num;
        bool changeF;

        // Compares each row with its snapshot. Column 2 sets the rule: 1 counts only a change to
        // non-zero, 2 only a change to zero, anything else any change. At most one event from
        // column 3 is sent per row.
        for(i=0; opt_chg_chk_tbl[i][0] != -1; i++)
        {
            changeF = false;
            num = opt_chg_chk_tbl[i][2];
            for(j=0;j<2;j++)
            {
                x = opt_chg_chk_tbl[i][j];
                if(x != -1)
                {
                    if(analytics_option_mem[i][j] != app.sys_save[x])
                    {
                        switch(num){
                        case 1:
                            if(app.sys_save[x] != 0)
                            {
                                changeF = true;
                            }
                            break;
                        case 2:
                            if(app.sys_save[x] == 0)
                            {
                                changeF = true;
                            }
                            break;
                        default:
                            changeF = true;
                            break;
                        }
                    }
                }
            }

            if(changeF)
            {
                x = opt_chg_chk_tbl[i][3];
                analytics_send_idx(app,x, 1);
            }
        }
    }


    void checkAnalyticsItemGet(GameLib app,int item)
    {
        int i;

        int[][] tbl = {
            new int[]{94,81},
            new int[]{95,82},
        };

        // Item 94 sends event 81 and item 95 sends event 82; other items send nothing.
        for(i=0;i<tbl.Length;i++)
        {
            if(tbl[i][0] == item)
            {
                analytics_send_idx(app,tbl[i][1], 1);
                break;
            }
        }
    }

    void analytics_init()
    {
        analytics_option_change_chk_init();
    }

    void analytics_on()
    {
        Binding.analytics_create();
    }

    void analytics_off()
    {
        Binding.analytics_destroy();
    }
    void analytics_setting(GameLib app)
    {
        // sys_save[48] switches the analytics plugin on or off; analytics_send also checks it
        // before every send.
        if(app.sys_save[48] != 0)
        {

            analytics_on();

        }else
        {

            analytics_off();
        }
    }

    void analytics_send_idx(GameLib app,int idx ,long value)
    {
        // Looks up category, action and label for the index in analytics_send_str; indices outside
        // 0..115 are ignored.
        if(idx >= 0 && idx < 116)
        {
            analytics_send(app,analytics_send_str[idx][0],analytics_send_str[idx][1],analytics_send_str[idx][2],value);
        }
    }
    void analytics_send_idx(GameLib app,int idx ,string label ,long value)
    {
        if(idx >= 0 && idx < 116)
        {
            // Same as the previous overload, but with the caller's label in place of the stored
            // one.
            analytics_send(app,analytics_send_str[idx][0],analytics_send_str[idx][1],label,value);
        }
    }
    void analytics_send_idx_label_num(GameLib app,int idx ,long value ,int num)
    {
        string str;

        if(idx >= 0 && idx < 116)
        {
            // The stored label is a format string filled in with num.
            str = string.Format(analytics_send_str[idx][2],num);
            analytics_send(app,analytics_send_str[idx][0],analytics_send_str[idx][1],str,value);
        }
    }

    void analytics_send(GameLib app,string category, string action, string label, long value)
    {
        if(app.sys_save[48] != 0)
        {
            Binding.analytics_send(category,action,label,value);
        }

    }


    /// <summary>
    /// Resets the sync state and loads the saved achievement data; when loading returns 0 or less,
    /// all 8 entries of both arrays are cleared. Both arrays are then copied into the back buffers.
    /// </summary>
    void game_center_ctrl_init(GameLib app)
    {
        game_center_access = 0;
        game_center_chk_timer = 0;
        gc_authenticateLocalPlayer_result=0;
        code_trophy_num = 0;

        if(game_center_data_load() <= 0)
        {
            int i;

            for(i=0;i<8;i++)
            {
                game_center_save[i]=0;
                game_center_save_trans[i]=0;
            }
        }
        System.Buffer.BlockCopy(game_center_save,0,game_center_save_back,0,game_center_save.Length);
        System.Buffer.BlockCopy(game_center_save_trans,0,game_center_save_back_trans,0,game_center_save_trans.Length);

        gc_signin_chk_flg = 0;


    }

    /// <summary>
    /// Steps the achievement sync on game_center_access and returns 1 while it is active (also
    /// setting not_flip_cnt to 2), or 0 when idle. States 11, 12 and 10 set loop_flg, so several
    /// steps can run in one call.
    /// </summary>
    int game_center_ctrl(GameLib app)
    {
        int loop_flg;
        do
        {
            loop_flg = 0;
            if(game_center_access != 0)
            {
                app.not_flip_cnt = 2;

                switch(game_center_access)
                {
                    case 1:
                        game_center_access = 2;
                        return 1;
                    case 2:
                        game_center_chk_timer = 0;
                        game_center_access = 3;

                        bool game_center_av;
                        // The availability check failing goes straight to the exit states 6, 7 and
                        // 5; otherwise the result is preset to 1.
                        game_center_av = gc_isGameCenterAvailable();
                        if(game_center_av == false)
                        {
                            game_center_access = 6;
                        }else
                        {
                            gc_authenticateLocalPlayer_result = 1;
                        }
                        return 1;
                    case 3:
                        // A result of -1 means pending and is waited on only while the timer is
                        // below 2; success is any value other than -1 and 0, and anything else
                        // fails.
                        game_center_chk_timer++;

                        if(game_center_chk_timer<2 && gc_authenticateLocalPlayer_result == -1)
                        {
                            return 1;
                        }

                        if(gc_authenticateLocalPlayer_result != -1 && gc_authenticateLocalPlayer_result != 0)
                        {
                            game_center_access = 4;
                        }else
                        {
                            game_center_access = 6;
                        }
                        return 1;
                    case 4:
                    // The working copies for reporting are refreshed and the trophy walk starts at
                    // index 0.
                    System.Buffer.BlockCopy(game_center_save,0,game_center_save_back,0,game_center_save.Length);
                    System.Buffer.BlockCopy(game_center_save_trans,0,game_center_save_back_trans,0,game_center_save_trans.Length);
                    loop_trophy = 0;
                    idx_trophy = 0;
                    game_center_access = 11;

                        return 1;
                    case 11:
                        string id;
                        // Gets the achievement id for the current loop and index; an id is
                        // reported at 100 percent, and null marks the step done with result 1.
                        id = trophy_id_chk_trans(game_center_save_back,game_center_save_back_trans,loop_trophy,idx_trophy,2);
                        if(id != null)
                        {
                            gc_reportAchievement(100.0f,id);
                        }else{
                            gc_authenticateLocalPlayer_result = 1;
                        }
                        game_center_access = 12;
                        loop_flg = 1;
                        break;
                    case 12:
                        // Each report is awaited across frames while the result is -1, and any
                        // result other than 1 aborts to state 6.
                        if(gc_authenticateLocalPlayer_result == -1)
                        {
                            return 1;
                        }
                        if(gc_authenticateLocalPlayer_result == 1)
                        {
                            loop_flg = 1;
                            game_center_access = 11;
                            // If results stay at 1 between reports, 11 and 12 alternate and all 32
                            // indices finish in a single call.
                            idx_trophy++;
                            // After 32 indices the working copies are written back and
                            // saved before the boards are shown.
                            if(idx_trophy >= 32)
                            {

                                // The working copies are written back and saved before the boards
                                // are shown.
                                System.Buffer.BlockCopy(game_center_save_back,0,game_center_save,0,game_center_save.Length);
                                System.Buffer.BlockCopy(game_center_save_back_trans,0,game_center_save_trans,0,game_center_save_trans.Length);
                                game_center_data_save();

                                game_center_access = 8;
                                gc_authenticateLocalPlayer_result = 1;
                            }
                        }else{
                            game_center_access = 6;
                        }
                        break;
                    case 8:
                        if(gc_authenticateLocalPlayer_result == -1)
                        {
                            return 1;
                        }
                        game_center_access = 10;
                        return 1;
                    case 10:
                        game_center_access = 9;
                        loop_flg = 1;
                        break;
                    case 9:
                        // game_center_access_mode 1 opens the leaderboard and 2 the trophy board;
                        // other modes show nothing.
                        if(gc_authenticateLocalPlayer_result == 1)
                        {
                            if(game_center_access_mode == 1)
                            {
                                gc_showLeaderboard();
                            }else if(game_center_access_mode == 2)
                            {
                                gc_showTrophyboard();
                            }
                            game_center_access = 5;
                        }else
                        {
                            game_center_access = 6;
                        }
                        return 1;
                    case 6:
                        // States 6 and 7 each take one frame before 5 returns the sync to idle.
                        game_center_access = 7;
                        return 1;
                    case 7:
                        game_center_access = 5;
                        return 1;
                    case 5:
                        game_center_access = 0;
                        return 1;
                }
            }
        }while(loop_flg == 1);
        return 0;
    }

    bool gc_isGameCenterAvailable()
    {
        bool ret;

        // Availability is whatever GSYS.gpg_stat_chk reports.
        ret = GSYS.gpg_stat_chk();

        return ret;
    }





}
