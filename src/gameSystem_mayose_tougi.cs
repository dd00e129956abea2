/*
 * Runs and draws two menus and resets a message history. The encounter menu (mayose_ctrl and
 * mayose_draw) finds an area index from the player's map cell. It lets the player set that area's
 * encounter level within a range set by the area gauge, and on confirmation writes a battle id
 * into scr_hensu[1238]. The arena menu (tougijyou_ctrl and tougijyou_draw) steps through cup,
 * rank, confirm and not-enough-gold stages held in selGrp, reads the per-cup-and-rank tables
 * below, and charges the entry fee. Each ctrl method updates the shared app selection fields
 * (selMnu, selEqu, selAsk, selGrp), and its draw method reads them back.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Candidate battle ids per monster group. When option 1 is confirmed, mayose_ctrl picks one
    /// entry at random from the row of the player's group. Every row must be non-empty, because its
    /// Length is used as a modulus.
    /// </summary>
    private short[][] map_monster_group_tbl = { new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 }, new short[]{ 0 } };
    private int[,] tougijyou_info_tbl = { { 1, 10 }, { 5, 50 }, { 10, 100 } };	// [カップ*3+ランク] {レベル, 参加費} (このデータはカップ 0 のみ)
    /// <summary>
    /// An icon entry of -1 means no icon is drawn. Otherwise the size at the next index is passed
    /// as both size arguments to draw_ptn_sub.
    /// </summary>
    private int[] tougijyou_souki_icon_tbl = { -1, 0, -1, 0, -1, 0 };	// [(カップ*3+ランク)*2] 早期特典のアイコン, 大きさ
    /// <summary>
    /// tougijyou_draw reads three consecutive entries, one per round, for the selected cup and
    /// rank; for example, cup 0 rank 2 reads entries 6, 7 and 8.
    /// </summary>
    private string[] tougijyou_emy_grp_name = {	// [カップ*9+ランク*3+回戦] 相手チーム名
        "スライムたち", "スライムたち", "スライムたち",
        "スライムたち", "スライムたち", "スライムたち",
        "スライムたち", "スライムたち", "スライムたち",
    };
    /// <summary>
    /// tougijyou_draw multiplies this by coinMul, which ranges from 1 to 4, before showing it.
    /// </summary>
    private short[] tougijyou_syouhin_coin_num = { 10, 30, 50 };	// [カップ*3+ランク] 獲得コイン (勝てば tougijyou_win_set が渡す)
    /// <summary>
    /// A value of 0 makes tougijyou_draw show only the bonus label with no coin count. Any other
    /// value is also multiplied by coinMul.
    /// </summary>
    private int[] tougijyou_souki_coin_num = { 5, 15, 25 };		// [カップ*3+ランク] 早期特典のコイン
    /// <summary>
    /// Label placed in front of the coin count, or shown alone when the coin amount is 0.
    /// </summary>
    private string[,] tougijyou_souki_list = { { "コイン" }, { "コイン" }, { "コイン" } };	// [カップ*3+ランク, 0] 早期特典
    /// <summary>
    /// Shown as is beside the special rule label on the rank detail screen.
    /// </summary>
    private string[] tougijyou_jyouken_list = { "なし", "なし", "なし" };	// [カップ*3+ランク] 特殊ルール
    /// <summary>
    /// Per-frame input handler for the encounter menu. A nonzero selSubMnu means the gauge-full
    /// message is up, and it takes all input until dismissed. Otherwise selMnu picks the stage: 0
    /// adjusts the level, 1 chooses one of three options, and 2 is the yes/no confirmation. decide
    /// carries a touch tap into the confirm checks of the same frame.
    /// </summary>
    private void mayose_ctrl(GameLib app)
    {
        int idx;
        int decide = 0;
        // Looks up the area from the player's cell, which is the pixel position divided by the
        // cell size. mayose_draw repeats the same lookup so both agree on mayoseIdx.
        int group = this.monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1);
        int mayoseIdx = 0;
        // Areas with no mapping (group below 0 or table entry -1) fall back to index 0. They then
        // share slot 0 of the level array at scr_hensu[1396+] and the gauge array at
        // scr_hensu[1436+].
        if (group >= 0 && this.map_mayose_dat_tbl[group * 2] != -1)
        {
            mayoseIdx = (int)this.map_mayose_dat_tbl[group * 2];
        }
        // Sets this draw flag only when the menu was not opened in portal mode. map_portal_pha
        // also decides which exit path runs below.
        if (app.map_portal_pha == 0)
        {
            app.cptDrw |= 4194304;
        }
        if (app.selSubMnu != 0)
        {
            // Dismisses the message on confirm or on a release under the touch mask, then goes
            // back to normal menu input on the next frame.
            if ((app.joyTrg & 1024L) != 0L || (app.joyOldOffTrg & 17179869440L) != 0L)
            {
                this.snd_req_sub(app, 24, 1);
                app.selSubMnu = 0;
            }
        }
        else
        {
            // Touch releases are read only while the confirmation is closed and no key in mask
            // 1225 is held, so a held key and a tap never act together.
            if (app.selMnu != 2 && (app.joyCnt & 1225L) == 0L)
            {
                // A release under mask 507904 returns to stage 0 and sets the level directly to
                // the touched key index. The sound plays only outside touch mode and only when the
                // level changed.
                if ((app.joyOldOffTrg & 507904L) != 0L)
                {
                    app.selMnu = 0;
                    int sc_key_idx = this.get_sc_key_idx((long)app.joyOldOffTrg & 507904L);
                    if ((int)app.scr_hensu[1396 + mayoseIdx] != sc_key_idx)
                    {
                        app.scr_hensu[1396 + mayoseIdx] = (short)sc_key_idx;
                        if (this.touch_mode == 0)
                        {
                            this.snd_req_sub(app, 23, 1);
                        }
                    }
                }
                else if ((app.joyOldOffTrg & 3670016L) != 0L)
                {
                    app.selMnu = 1;
                    // Option touch areas map to options by subtracting 5 from the key index.
                    // Tapping a different option confirms at once in touch mode, and tapping the
                    // option already selected confirms in either mode.
                    int equIdx = this.get_sc_key_idx((long)app.joyOldOffTrg & 3670016L) - 5;
                    if (app.selEqu != equIdx)
                    {
                        app.selEqu = equIdx;
                        this.sel_ctrl_init(app, 1, app.selAsk, app.selMax);
                        if (this.touch_mode == 0)
                        {
                            this.snd_req_sub(app, 23, 1);
                        }
                        else
                        {
                            decide = 1;
                        }
                    }
                    else
                    {
                        decide = 1;
                    }
                }
            }
            if (app.selMnu == 0)
            {
                // Backs out of the menu. Outside portal mode it sets script variables 437 and 438.
                // In portal mode it clears the selection fields and restores the game phase saved
                // in bk_gamPha. Stage 1 has the same block, and the two must be kept in step.
                if ((app.joyOldOffTrg & 256L) != 0L)
                {
                    this.snd_req_sub(app, 24, 1);
                    this.shared_data.key_spr_not_draw = 0;
                    if (app.map_portal_pha == 0)
                    {
                        app.scr_hensu[437] = 1;
                        app.scr_hensu[438] = 0;
                    }
                    else
                    {
                        this.shared_data.key_spr_not_draw = 0;
                        app.map_portal_pha = 0;
                        app.sftKeyChg = 2;
                        app.sftKeyChg2 = 5;
                        app.selEqu = 0;
                        app.genCnt = 0;
                        app.selOpt = 0;
                        app.selMnu = 0;
                        app.selSys = 0;
                        app.selGrp = 0;
                        app.gamPha = (short)app.bk_gamPha;
                    }
                    this.menu_bk_efe_stop(app);
                    app.menu_bk_efe_wait = 2;
                    app.not_flip_cnt = 1;
                }
                // Lowers the level and wraps around: going below the minimum jumps to max minus
                // one. Example: gauge 50 gives the range 1..3, so lowering from 1 gives 3.
                if ((app.joyCnt & 128L) != 0L)
                {
                    int oldLv = (int)app.scr_hensu[1396 + mayoseIdx];
                    app.scr_hensu[1396 + mayoseIdx] -= 1;
                    if ((int)app.scr_hensu[1396 + mayoseIdx] < this.mayose_lv_min_get(app, mayoseIdx))
                    {
                        app.scr_hensu[1396 + mayoseIdx] = (short)(this.mayose_lv_max_get(app, mayoseIdx) - 1);
                    }
                    if (oldLv != (int)app.scr_hensu[1396 + mayoseIdx])
                    {
                        this.snd_req_sub(app, 23, 1);
                    }
                }
                else if ((app.joyCnt & 64L) != 0L)
                {
                    int oldLv = (int)app.scr_hensu[1396 + mayoseIdx];
                    // Raises the level and wraps past max minus one back to the minimum; with
                    // gauge 100 the range is 0..4, so 4 becomes 0. With any other gauge the range
                    // is the single value 2, and no sound plays because oldLv equals the new
                    // level.
                    app.scr_hensu[1396 + mayoseIdx] += 1;
                    if ((int)app.scr_hensu[1396 + mayoseIdx] >= this.mayose_lv_max_get(app, mayoseIdx))
                    {
                        app.scr_hensu[1396 + mayoseIdx] = (short)this.mayose_lv_min_get(app, mayoseIdx);
                    }
                    if (oldLv != (int)app.scr_hensu[1396 + mayoseIdx])
                    {
                        this.snd_req_sub(app, 23, 1);
                    }
                }
                else if ((app.joyTrg & 9L) != 0L)
                {
                    // Moves from level adjustment to option choice.
                    this.snd_req_sub(app, 23, 1);
                    app.selMnu = 1;
                }
            }
            else if (app.selMnu == 1)
            {
                // Same cancel as stage 0. Because there is no return here, the confirm checks
                // below are still evaluated in this frame.
                if ((app.joyOldOffTrg & 256L) != 0L)
                {
                    this.snd_req_sub(app, 24, 1);
                    this.shared_data.key_spr_not_draw = 0;
                    if (app.map_portal_pha == 0)
                    {
                        app.scr_hensu[437] = 1;
                        app.scr_hensu[438] = 0;
                    }
                    else
                    {
                        this.shared_data.key_spr_not_draw = 0;
                        app.map_portal_pha = 0;
                        app.sftKeyChg = 2;
                        app.sftKeyChg2 = 5;
                        app.selEqu = 0;
                        app.genCnt = 0;
                        app.selOpt = 0;
                        app.selMnu = 0;
                        app.selSys = 0;
                        app.selGrp = 0;
                        app.gamPha = (short)app.bk_gamPha;
                    }
                    this.menu_bk_efe_stop(app);
                    app.menu_bk_efe_wait = 2;
                    app.not_flip_cnt = 1;
                }
                if ((app.joyTrg & 1024L) != 0L || decide != 0)
                {
                    // Option 1 is always available, but options 0 and 2 need kakin_dat_get to be
                    // at least 10, which matches the dimming in mayose_draw. Otherwise the confirm
                    // does nothing.
                    if (app.selEqu == 1 || this.kakin_dat_get(app) >= 10)
                    {
                        this.snd_req_sub(app, 24, 1);
                        app.selMnu = 2;
                        // Opens the yes/no with two choices and keeps the current selAsk as the
                        // starting cursor.
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                    }
                }
                else if ((app.joyTrg & 9L) != 0L)
                {
                    this.snd_req_sub(app, 23, 1);
                    app.selMnu = 0;
                }
                else
                {
                    // While nothing else fires, sel_ctrl moves the option cursor and returns the
                    // new index.
                    app.selEqu = this.sel_ctrl(app);
                }
            }
            else if (app.selMnu == 2)
            {
                // Yes/no touch handling follows the same pattern as option touches: a new choice
                // confirms at once in touch mode, and a repeated tap confirms in either mode.
                if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
                {
                    int sc_key_idx2 = this.get_sc_key_idx((long)app.joyOldOffTrg & 49152L);
                    if (app.selAsk != sc_key_idx2)
                    {
                        app.selAsk = sc_key_idx2;
                        this.sel_ctrl_init(app, 1, app.selAsk, 2);
                        if (this.touch_mode == 0)
                        {
                            this.snd_req_sub(app, 23, 1);
                        }
                        else
                        {
                            decide = 1;
                        }
                    }
                    else
                    {
                        decide = 1;
                    }
                }
                if ((app.joyOldOffTrg & 256L) != 0L || (app.joyTrg & 1024L) != 0L || decide != 0)
                {
                    // A cancel or answer 0 returns to option choice with a three-item cursor on
                    // selEqu. Any other answer accepts.
                    if ((app.joyOldOffTrg & 256L) != 0L || app.selAsk == 0)
                    {
                        this.snd_req_sub(app, 24, 1);
                        app.selMnu = 1;
                        this.sel_ctrl_init(app, 1, app.selEqu, 3);
                    }
                    else
                    {
                        this.snd_req_sub(app, 24, 1);
                        this.shared_data.key_spr_not_draw = 0;
                        if (app.map_portal_pha == 0)
                        {
                            app.scr_hensu[437] = 1;
                            app.scr_hensu[438] = 0;
                        }
                        else
                        {
                            // In portal mode, accepting marks the map for redraw, starts effect 22
                            // and sound 30 instead of setting the script variables.
                            app.map_rewrite_flg = 1;
                            this.efe_set(app, 22, 12, 0, 0, 0);
                            app.map_effect_mode = 1;
                            this.snd_req_sub(app, 30, 1);
                        }
                        this.menu_bk_efe_stop(app);
                        app.menu_bk_efe_wait = 2;
                        // scr_flg[198] is raised, and scr_hensu[1238] then receives an id chosen
                        // by the selected option.
                        app.scr_flg[198] = 1;
                        if (app.selEqu == 0)
                        {
                            // Options 0 and 2 build the id from haichi_iwa_idx, using 0 when it
                            // returns -1. Option 0 gives 220 plus idx and option 2 gives 226 plus
                            // idx, so idx 3 gives 223 or 229.
                            idx = this.haichi_iwa_idx(app);
                            if (idx == -1)
                            {
                                idx = 0;
                            }
                            app.scr_hensu[1238] = (short)(220 + idx);
                        }
                        else if (app.selEqu == 1)
                        {
                            // Option 1 takes srnd modulo the row length to pick an entry from the
                            // player's group row in map_monster_group_tbl.
                            idx = this.srnd(app) % this.map_monster_group_tbl[group].Length;
                            app.scr_hensu[1238] = this.map_monster_group_tbl[group][idx];
                        }
                        else
                        {
                            idx = this.haichi_iwa_idx(app);
                            if (idx == -1)
                            {
                                idx = 0;
                            }
                            app.scr_hensu[1238] = (short)(226 + idx);
                        }
                        if (app.map_portal_pha != 0)
                        {
                            // Portal mode also stores 220 in scr_hensu[478].
                            app.scr_hensu[478] = 220;
                        }
                        app.not_flip_cnt = 1;
                    }
                }
                else
                {
                    app.selAsk = this.sel_ctrl(app);
                }
            }
        }
    }
    /// <summary>
    /// Draws the encounter menu from the state that mayose_ctrl keeps. The per-option arrays below
    /// are indexed by option 0..2 and hold the label text, font size, text positions and panel
    /// geometry; option 1's panel is taller and sits higher than the other two.
    /// </summary>
    private void mayose_draw(GameLib app)
    {
        string[] titleStr = new string[]
        {
            "缶ボーナス敵を呼び寄せ",
            "すぐに戦闘開始！",
            "桃ボーナス敵を呼び寄せ"
        };
        string[] subStr = new string[]
        {
            "１戦闘　　１０",
            "（３連続戦闘）",
            "１戦闘　　１０"
        };
        int[] fontSize = new int[]
        {
            18,
            20,
            18
        };
        int[] textX = new int[]
        {
            225,
            479,
            735
        };
        int[] textY = new int[]
        {
            421,
            416,
            421
        };
        int[] lineOfs = new int[]
        {
            24,
            30,
            24
        };
        int[] winX = new int[]
        {
            102,
            357,
            612
        };
        int[] winY = new int[]
        {
            393,
            378,
            393
        };
        int[] winH = new int[]
        {
            100,
            130,
            100
        };
        int gaugeCur = -1;
        int group = this.monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1);
        int mayoseIdx = 0;
        if (group >= 0 && this.map_mayose_dat_tbl[group * 2] != -1)
        {
            mayoseIdx = (int)this.map_mayose_dat_tbl[group * 2];
        }
        this.draw_menu_back(app);
        this.window_draw(app, 0, 0, 960, 78, 1, 0, 100);
        this.window_draw(app, 44, 10, 872, 54, 16, 0, 100);
        this.window_draw(app, 64, 106, 836, 417, 32, 0, 100);
        this.window_draw(app, 91, 120, 778, 174, 2048, 1, 100);
        this.window_draw(app, 357, 294, 246, 64, 8192, 1, 100);
        this.window_draw(app, 0, 530, 960, 110, 4, 2, 100);
        for (int i = 0; i < 3; i++)
        {
            int winFlg = 128;
            int alpha = 100;
            // A panel is highlighted only once the menu is past the level stage.
            if (app.selMnu >= 1 && app.selEqu == i)
            {
                winFlg |= 16384;
            }
            // When kakin_dat_get is under 10, options 0 and 2 are drawn at alpha 50 with touch key
            // 0, so they cannot be tapped. Enabled panels get touch keys 19, 20 and 21.
            if (i != 1 && this.kakin_dat_get(app) < 10)
            {
                alpha = 50;
            }
            int ofs;
            if (i == 1 || this.kakin_dat_get(app) >= 10)
            {
                ofs = this.draw_win_cur_area(app, winX[i], winY[i], 246, winH[i], winFlg, 3, alpha, 19 + i);
            }
            else
            {
                ofs = this.draw_win_cur_area(app, winX[i], winY[i], 246, winH[i], winFlg, 3, alpha, 0);
            }
            if (i == 0)
            {
                // Options 0 and 2 also draw pattern 293 at the panel's text x, shifted by the
                // press offset returned for the panel.
                this.draw_ptn_sub2(app, 293, textX[i] + ofs, 443 + ofs, 75, 75, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
            }
            else if (i == 2)
            {
                this.draw_ptn_sub2(app, 293, textX[i] + ofs, 443 + ofs, 75, 75, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
            }
        }
        int x = 91;
        int baseY = 120;
        // The gauge cursor is passed only in stage 0 with no message up and when sys_save[31] is
        // nonzero. Otherwise it stays -1.
        if (app.sys_save[31] != 0 && app.selMnu == 0 && app.selSubMnu == 0)
        {
            gaugeCur = (int)app.scr_hensu[1396 + mayoseIdx];
        }
        // Gauge mode 0 is used only when the area gauge is exactly 100; every other value uses
        // mode 1.
        if ((int)app.scr_hensu[1436 + mayoseIdx] == 100)
        {
            this.mayose_gauge_draw(app, x + 90, baseY + 77, 0, mayoseIdx, gaugeCur);
        }
        else
        {
            this.mayose_gauge_draw(app, x + 90, baseY + 77, 1, mayoseIdx, gaugeCur);
        }
        this.__setColor(app, 4797220);
        this.drawString_sub(app, "敵遭遇率設定", x + 263 + 126, baseY + 12 + 4, 1);
        this.__setColor(app, 16777215);
        this.setHutiColor(app, 0);
        this.drawString_sub(app, "現在のエリアの敵遭遇率を調整したり、敵を呼び寄せ連続戦闘を", 480, 16, 9);
        this.drawString_sub(app, "行ったりできます。缶・桃グループを呼び寄せる事も可能です。", 480, 40, 9);
        for (int j = 0; j < 3; j++)
        {
            this.setFont(0, fontSize[j]);
            int strFlg = 1;
            this.__setColor(app, 4797220);
            // Selected option text gets flag 4 and a highlight colour. The locked-option colour
            // below overrides it when kakin_dat_get is under 10.
            if (app.selMnu >= 1 && app.selEqu == j && app.selSubMnu == 0)
            {
                strFlg |= 4;
                this.__setColor(app, 16776960);
            }
            if (j != 1 && this.kakin_dat_get(app) < 10)
            {
                this.__setColor(app, 10000536);
            }
            this.drawString_sub_key(app, titleStr[j], textX[j], textY[j], strFlg, 19 + j);
            this.drawString_sub_key(app, subStr[j], textX[j], textY[j] + lineOfs[j], strFlg, 19 + j);
        }
        this.menu_time_gold_draw(app, 126, 539, 0);
        this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
        // Darkens the screen and shows the confirmation text from menu_sel_str_tbl entries 25, 26
        // and 27 for options 0, 1 and 2.
        if (app.selMnu == 2)
        {
            this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
            if (app.selEqu == 0)
            {
                this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[25], this.menu_sel_ans_str_tbl[25], 2, (int)app.selAsk, 14, 0);
            }
            else if (app.selEqu == 1)
            {
                this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[26], this.menu_sel_ans_str_tbl[26], 2, (int)app.selAsk, 14, 0);
            }
            else if (app.selEqu == 2)
            {
                this.sel_window_draw(app, 5, 220, this.menu_sel_str_tbl[27], this.menu_sel_ans_str_tbl[27], 2, (int)app.selAsk, 14, 0);
            }
        }
        // The gauge-full message is drawn last so that it sits over everything else.
        if (app.selSubMnu != 0)
        {
            this.dialog_style_msg_draw(app, "ゲージが満タンになった！", 34);
        }
    }
    /// <summary>
    /// Exclusive upper bound of the encounter level for an area, taken from its gauge at
    /// scr_hensu[1436+idx]: 100 gives 5, 50 gives 4, and any other value gives 3. mayose_ctrl wraps
    /// to max minus one when going down and treats max itself as out of range when going up.
    /// </summary>
    private int mayose_lv_max_get(GameLib app, int mayose_idx)
    {
        int result = 0;
        if ((int)app.scr_hensu[1436 + mayose_idx] == 100)
        {
            result = 5;
        }
        else if ((int)app.scr_hensu[1436 + mayose_idx] == 50)
        {
            result = 4;
        }
        else
        {
            result = 3;
        }
        return result;
    }
    /// <summary>
    /// Inclusive lower bound: 0 for gauge 100, 1 for 50, 2 otherwise. Together with the max, the
    /// allowed levels are 0..4, 1..3, or only 2.
    /// </summary>
    private int mayose_lv_min_get(GameLib app, int mayose_idx)
    {
        int result = 0;
        if ((int)app.scr_hensu[1436 + mayose_idx] == 100)
        {
            result = 0;
        }
        else if ((int)app.scr_hensu[1436 + mayose_idx] == 50)
        {
            result = 1;
        }
        else
        {
            result = 2;
        }
        return result;
    }
    /// <summary>
    /// Per-frame input handler for the arena, a state machine in selGrp. Stage 0 picks the cup into
    /// selEqu, 1 picks the rank into selMnu, 2 is the yes/no in selAsk, and 3 is the
    /// not-enough-gold notice. Each transition calls sel_ctrl_init for the new stage and returns at
    /// once, so the new stage's input never runs in the same frame.
    /// </summary>
    private void tougijyou_ctrl(GameLib app)
    {
        int decide = 0;
        app.cptDrw |= 262144;
        if (app.selGrp == 0)
        {
            // A touch release on a cup row selects it. A new row confirms at once in touch mode,
            // and a repeated tap confirms in either mode.
            if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 507904L) != 0L)
            {
                int sc_key_idx = this.get_sc_key_idx((long)app.joyOldOffTrg & 507904L);
                if (app.selEqu != sc_key_idx)
                {
                    app.selEqu = sc_key_idx;
                    this.sel_ctrl_init(app, 0, app.selEqu, (int)app.selMax);
                    if (this.touch_mode == 0)
                    {
                        this.snd_req_sub(app, 23, 1);
                    }
                    else
                    {
                        decide = 1;
                    }
                }
                else
                {
                    decide = 1;
                }
            }
            // Cancel at the cup stage leaves the arena. It stores 99 in scr_hensu[269], where a
            // cup number is stored on entry, and sets script variables 437 and 438.
            if ((app.joyTrg & 256L) != 0L)
            {
                this.snd_req_sub(app, 24, 1);
                app.scr_hensu[269] = 99;
                app.scr_hensu[437] = 1;
                app.scr_hensu[438] = 0;
                app.not_flip_cnt = 1;
            }
            else if ((app.joyTrg & 1024L) != 0L || decide != 0)
            {
                // Cup 0 is always open; cup c above 0 needs scr_flg[122+(c-1)*3], so cup 2 needs
                // scr_flg[125]. That flag is the third of the previous cup's group of three, whose
                // first two unlock ranks.
                if (app.selEqu == 0 || app.scr_flg[122 + (app.selEqu - 1) * 3] != 0)
                {
                    this.snd_req_sub(app, 24, 1);
                    app.selGrp++;
                    app.selMnu = 0;
                    this.sel_ctrl_init(app, 1, app.selMnu, 3);
                    return;
                }
            }
            else
            {
                app.selEqu = this.sel_ctrl(app);
            }
        }
        else if (app.selGrp == 1)
        {
            // Rank touch areas use mask 114688. Here a new rank only moves the cursor and a
            // repeated tap confirms, whatever the touch mode.
            if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 114688L) != 0L)
            {
                int sc_key_idx2 = this.get_sc_key_idx((long)app.joyOldOffTrg & 114688L);
                if (app.selMnu != sc_key_idx2)
                {
                    app.selMnu = sc_key_idx2;
                    this.sel_ctrl_init(app, 1, app.selMnu, (int)app.selMax);
                    this.snd_req_sub(app, 23, 1);
                }
                else
                {
                    decide = 1;
                }
            }
            if ((app.joyTrg & 256L) != 0L)
            {
                this.snd_req_sub(app, 24, 1);
                app.selGrp--;
                // Going back rebuilds the cup cursor with 4 cups only when scr_flg[128] is set,
                // the same count tougijyou_draw uses.
                int cupCount = 4;
                if (app.scr_flg[128] == 0)
                {
                    cupCount = 3;
                }
                this.sel_ctrl_init(app, 0, app.selEqu, cupCount);
                return;
            }
            if ((app.joyTrg & 1024L) != 0L || decide != 0)
            {
                // Rank 0 is always open; rank r above 0 of cup c needs scr_flg[120+c*3+r-1], so
                // cup 1 rank 2 needs scr_flg[124].
                if (app.selMnu == 0 || app.scr_flg[120 + (int)app.selEqu * 3 + (int)app.selMnu - 1] != 0)
                {
                    this.snd_req_sub(app, 24, 1);
                    app.selGrp++;
                    app.selAsk = 0;
                    this.sel_ctrl_init(app, 1, app.selAsk, 2);
                    return;
                }
            }
            else
            {
                app.selMnu = this.sel_ctrl(app);
            }
        }
        else if (app.selGrp == 3)
        {
            // The gold notice closes on confirm or on a release of touch mask 16384, then returns
            // to rank choice with sftKeyChg set to 3.
            if ((app.joyTrg & 1024L) != 0L || (app.joyOldOffTrg & 16384L) != 0L)
            {
                this.snd_req_sub(app, 24, 1);
                app.sftKeyChg = 3;
                app.selGrp = 1;
                this.sel_ctrl_init(app, 1, app.selMnu, 3);
                return;
            }
        }
        else
        {
            if ((app.joyCnt & 1225L) == 0L && (app.joyOldOffTrg & 49152L) != 0L)
            {
                int sc_key_idx3 = this.get_sc_key_idx((long)app.joyOldOffTrg & 49152L);
                if (app.selAsk != sc_key_idx3)
                {
                    app.selAsk = sc_key_idx3;
                    this.sel_ctrl_init(app, 1, app.selAsk, 2);
                    if (this.touch_mode == 0)
                    {
                        this.snd_req_sub(app, 23, 1);
                    }
                    else
                    {
                        decide = 1;
                    }
                }
                else
                {
                    decide = 1;
                }
            }
            if ((app.joyTrg & 256L) != 0L || (app.joyTrg & 1024L) != 0L || decide != 0)
            {
                if ((app.joyTrg & 256L) != 0L)
                {
                    this.snd_req_sub(app, 24, 1);
                }
                else
                {
                    this.snd_req_sub(app, 24, 1);
                }
                // Cancel or answer 0 returns to rank choice. Otherwise the fee check follows.
                if ((app.joyTrg & 256L) != 0L || app.selAsk == 0)
                {
                    app.selGrp--;
                    this.sel_ctrl_init(app, 1, app.selMnu, 3);
                    return;
                }
                // Entry goes ahead only if the gold read by sint_get from scr_hensu at 469 covers
                // the fee in column 1 of table row cup*3+rank.
                if (this.sint_get(app, app.scr_hensu, 469) >= this.tougijyou_info_tbl[(int)app.selEqu * 3 + (int)app.selMnu, 1])
                {
                    // Stores the cup and rank, sets the script flags, and records early-bonus
                    // eligibility in scr_flg[200] before the fee is paid. The fee is then deducted
                    // as a negative gold add.
                    app.scr_hensu[269] = (short)app.selEqu;
                    app.scr_hensu[270] = (short)app.selMnu;
                    app.scr_hensu[437] = 1;
                    app.scr_hensu[438] = 0;
                    app.scr_flg[142] = 2;
                    app.scr_hensu[9] = 0;
                    app.scr_flg[200] = (sbyte)(this.chk_tougijyou_souki(app, this.tougijyou_info_tbl[(int)app.selEqu * 3 + (int)app.selMnu, 0], (int)app.selEqu) ? 1 : 0);
                    this.hen_gold_add(app, this.tougijyou_info_tbl[(int)app.selEqu * 3 + (int)app.selMnu, 1] * -1);
                    app.not_flip_cnt = 1;
                    app.menu_bk_efe_wait = 1;
                    this.menu_bk_efe_stop(app);
                    return;
                }
                // Not enough gold: switches to stage 3 without charging anything.
                app.sftKeyChg = 0;
                app.selGrp = 3;
                return;
            }
            else
            {
                app.selAsk = this.sel_ctrl(app);
            }
        }
    }
    /// <summary>
    /// Decides whether the party qualifies for the early bonus. The integer average level of the
    /// present members must not exceed the rank level plus a margin of 10 in cup 0 or 5 in other
    /// cups. A slot counts when scr_hensu[430+i] is not negative, and its level is
    /// scr_hensu[899+i]+1. Example: stored 9, 11 and 14 give (10+12+15)/3 = 12, and cup 0 rank 1 at
    /// level 5 allows up to 15, so the result is true.
    /// </summary>
    private bool chk_tougijyou_souki(GameLib app, int level, int cup)
    {
        int lvSum = 0;
        int count = 0;
        int margin = 5;
        if (cup == 0)
        {
            margin = 10;
        }
        for (int i = 0; i < 6; i++)
        {
            if ((int)app.scr_hensu[430 + i] >= 0)
            {
                lvSum += (int)app.scr_hensu[899 + i] + 1;
                count++;
            }
        }
        lvSum /= count;
        return lvSum <= level + margin;
    }
    /// <summary>
    /// Draws the arena menu for the current selGrp. Stage 0 shows the cup list over a gradient with
    /// a prompt. Later stages show the chosen cup's header, round list, bonus and reward details
    /// and the three rank panels, with overlays for stages 2 and 3. The local tables are indexed by
    /// cup (icons, titles) or by round (labels, colours).
    /// </summary>
    private void tougijyou_draw(GameLib app)
    {
        int x = 285;
        string[] roundStr = new string[]
        {
            "１回戦",
            "２回戦",
            "最終戦",
            "最終戦"
        };
        int[] roundColor = new int[]
        {
            16753152,
            16742400,
            16723968
        };
        int[] cupIcon = new int[]
        {
            83,
            84,
            85,
            86
        };
        int[] cupTitle = new int[]
        {
            45,
            47,
            48,
            49
        };
        this.__setColor(app, 4797220);
        if (app.selGrp == 0)
        {
            this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, 494 + this.screen_ofy + this.screen_ofy, 127, 0, 75, 75, 0);
            this.msg_window_draw(app, -this.screen_ofx, 494 + this.screen_ofy, 0);
            this.menu_bk_efe_stop(app);
            this.setFont(0, 30);
            this.drawString_sub(app, "挑戦したいランクを選ぶがよいぞ。", 25, 494 + this.screen_ofy + 24, 0);
            this.setFont(0, 20);
        }
        else
        {
            this.draw_menu_back(app);
        }
        if (app.selGrp == 0)
        {
            int cupCount = 4;
            if (app.scr_flg[128] == 0)
            {
                cupCount = 3;
            }
            // Centres the list on y 285 with 74-pixel rows: 4 cups start at 137, 3 cups at 174.
            int topY = x - 74 * cupCount / 2;
            this.window_draw(app, 72, 100, 816, 370, 32, 0, 100);
            this.window_draw(app, 132, topY - 4, 698, 74 * cupCount + 8, 8, 0, 100);
            for (int i = 0; i < cupCount; i++)
            {
                int winFlg = 128;
                int alpha = 100;
                int keyIdx = 14 + i;
                if (i == (int)app.selEqu)
                {
                    winFlg |= 16384;
                }
                // Locked cups use the same flag as tougijyou_ctrl. They are drawn at half alpha in
                // grey with touch key 0, so they cannot be tapped.
                if (i != 0 && app.scr_flg[122 + (i - 1) * 3] == 0)
                {
                    alpha /= 2;
                    this.__setColor(app, 9737364);
                    keyIdx = 0;
                }
                int ofs = this.draw_win_cur_area(app, 136, topY + i * 74, 690, 72, winFlg, 3, alpha, keyIdx);
                this.draw_ptn(app, cupTitle[i], 480 - this.get_ptn_width(app, cupTitle[i]) / 2 + ofs, topY + i * 74 + 16 + ofs);
                this.draw_ptn(app, cupIcon[i], 140 + ofs, topY + i * 74 + ofs);
                this.draw_ptn(app, cupIcon[i], 754 + ofs, topY + i * 74 + ofs);
            }
        }
        else
        {
            // The reward multiplier is one more than the count of item 352, capped at 4. For
            // example, 2 items give 3, so cup 0 rank 1 shows 30 times 3 = 90 coins.
            int coinMul = this.get_have_item_num(app, 352, 1) + 1;
            if (coinMul > 4)
            {
                coinMul = 4;
            }
            int coinNum = (int)this.tougijyou_syouhin_coin_num[(int)app.selEqu * 3 + (int)app.selMnu] * coinMul;
            this.window_draw(app, 0, 0, 960, 78, 1, 0, 100);
            this.draw_ptn(app, cupIcon[(int)app.selEqu], 92, 5);
            this.draw_ptn(app, cupIcon[(int)app.selEqu], 770, 5);
            this.window_draw(app, 240, 10, 480, 60, 2048, 0, 100);
            this.draw_ptn(app, cupTitle[(int)app.selEqu], 480 - this.get_ptn_width(app, cupTitle[(int)app.selEqu]) / 2, 20);
            this.window_draw(app, 72, 100, 816, 396, 32, 0, 100);
            this.window_draw(app, 194, 122, 562, 290, 32, 0, 100);
            this.setFont(0, 20);
            this.window_draw(app, 221, 135, 506, 120, 8, 0, 100);
            for (int j = 0; j < 3; j++)
            {
                this.window_draw(app, 244, 146 + j * 36, 460, 24, 1024, 0, 100);
                this.__setColor(app, roundColor[j]);
                this.drawString_sub(app, roundStr[j], 256, 146 + j * 36, 8);
                this.__setColor(app, 16777215);
                // Enemy team name index is cup*9 + rank*3 + round.
                string str = this.tougijyou_emy_grp_name[(int)app.selEqu * 3 * 3 + (int)app.selMnu * 3 + j];
                this.drawString_sub(app, str, 332, 146 + j * 36, 8);
                this.drawString_sub(app, "チーム戦", 602, 146 + j * 36, 8);
            }
            this.window_draw(app, 221, 272, 506, 126, 8, 0, 100);
            // hasSouki records whether an early-bonus line was drawn, and the layout below depends
            // on it.
            int hasSouki = 0;
            if (this.tougijyou_souki_coin_num[(int)app.selEqu * 3 + (int)app.selMnu] > 0)
            {
                int soukiCoin = (int)this.tougijyou_souki_coin_num[(int)app.selEqu * 3 + (int)app.selMnu] * coinMul;
                // A bonus already claimed (scr_flg[206+cup*3+rank]) is shown in grey with 取得済
                // whatever the eligibility. An unclaimed bonus is shown only when
                // chk_tougijyou_souki passes.
                if (app.scr_flg[206 + (int)app.selEqu * 3 + (int)app.selMnu] != 0)
                {
                    this.__setColor(app, 9737364);
                    this.drawString_sub(app, string.Concat(new object[]
                    {
                        this.tougijyou_souki_list[(int)app.selEqu * 3 + (int)app.selMnu, 0],
                        soukiCoin,
                        "枚(取得済)"
                    }), 394, 326, 8);
                    hasSouki = 1;
                }
                else if (this.chk_tougijyou_souki(app, this.tougijyou_info_tbl[(int)app.selEqu * 3 + (int)app.selMnu, 0], (int)app.selEqu))
                {
                    this.__setColor(app, 16777215);
                    this.drawString_sub(app, this.tougijyou_souki_list[(int)app.selEqu * 3 + (int)app.selMnu, 0] + soukiCoin + "枚", 394, 326, 8);
                    hasSouki = 1;
                }
            }
            else if (app.scr_flg[206 + (int)app.selEqu * 3 + (int)app.selMnu] != 0)
            {
                this.__setColor(app, 9737364);
                this.drawString_sub(app, this.tougijyou_souki_list[(int)app.selEqu * 3 + (int)app.selMnu, 0] + "(取得済)", 394, 326, 8);
                hasSouki = 1;
            }
            else if (this.chk_tougijyou_souki(app, this.tougijyou_info_tbl[(int)app.selEqu * 3 + (int)app.selMnu, 0], (int)app.selEqu))
            {
                this.__setColor(app, 16777215);
                this.drawString_sub(app, this.tougijyou_souki_list[(int)app.selEqu * 3 + (int)app.selMnu, 0], 394, 326, 8);
                hasSouki = 1;
            }
            // With no bonus line, lineOfs 1 moves the coin line down to 307 and the special-rule
            // line up to 345, centring them on the empty bonus row at 326.
            int lineOfs = 1;
            if (hasSouki != 0)
            {
                lineOfs = 0;
                this.__setColor(app, 16774656);
                this.drawString_sub(app, "早期特典", 250, 326, 8);
                // The icon is drawn only when the table holds an icon id rather than -1.
                if (this.tougijyou_souki_icon_tbl[((int)app.selEqu * 3 + (int)app.selMnu) * 2] != -1)
                {
                    int iconSize = (int)this.tougijyou_souki_icon_tbl[((int)app.selEqu * 3 + (int)app.selMnu) * 2 + 1];
                    this.draw_ptn_sub(app, this.tougijyou_souki_icon_tbl[((int)app.selEqu * 3 + (int)app.selMnu) * 2], 362, 318, iconSize, iconSize, 0);
                }
            }
            this.__setColor(app, 65406);
            this.drawString_sub(app, "特殊ルール　", 250, 364 - 19 * lineOfs, 8);
            this.__setColor(app, 16777215);
            this.drawString_sub(app, this.tougijyou_jyouken_list[(int)app.selEqu * 3 + (int)app.selMnu], 370, 364 - 19 * lineOfs, 8);
            this.__setColor(app, 9109502);
            this.drawString_sub(app, "獲得コイン", 250, 288 + 19 * lineOfs, 8);
            this.__setColor(app, 16777215);
            this.drawString_sub(app, "枚", 444, 288 + 19 * lineOfs, 8);
            this.draw_kazu_str_sub(app, coinNum, 1, 434, 288 + 19 * lineOfs, 0, 8, 10);
            this.draw_ptn_sub(app, 332, 362, 280 + 19 * lineOfs, 100, 100, 0);
            this.draw_ptn_sub(app, 82, 756, 270, 100, 100, 0);
            // The left copy of pattern 82 is drawn with sprite_hanten_flg set, and the flag is
            // cleared right after so that later draws are unaffected.
            this.shared_data.sprite_hanten_flg = 1;
            this.draw_ptn_sub(app, 82, 72, 270, 100, 100, 0);
            this.shared_data.sprite_hanten_flg = 0;
            this.menu_time_gold_draw(app, 192, 424, -1);
            this.window_draw(app, 210, 464, 540, 60, 2048, 0, 100);
            this.__setColor(app, 4797220);
            this.setFont(0, 22);
            this.drawString_sub(app, "チャレンジする難易度を選択してください", 480, 482, 1);
            int[] rankIcon = new int[]
            {
                519,
                520,
                521
            };
            this.window_draw(app, 0, 530, 960, 110, 4, 0, 100);
            this.setFont(0, 20);
            for (int k = 0; k < 3; k++)
            {
                this.__setColor(app, 4797220);
                int winFlg = 128;
                int curMode = 1;
                int alpha = 100;
                int keyIdx = 14 + k;
                int strFlg = 1;
                // Rank panels are highlighted only in stage 1, so no rank is highlighted under the
                // confirmation or gold overlays.
                if (k == (int)app.selMnu && app.selGrp == 1)
                {
                    winFlg |= 16384;
                    strFlg |= 4;
                    this.__setColor(app, 16776960);
                    curMode = 3;
                }
                // Same unlock flag as tougijyou_ctrl. Locked ranks keep their touch key but are
                // drawn at alpha 50 in grey.
                if (k != 0 && app.scr_flg[120 + (int)app.selEqu * 3 + k - 1] == 0)
                {
                    alpha = 50;
                    this.__setColor(app, 10000536);
                }
                int ofs = this.draw_win_cur_area(app, 114 + k * 246, 536, 228, 98, winFlg, curMode, alpha, keyIdx);
                this.draw_ptn_sub(app, rankIcon[k], 227 + k * 246 - this.get_ptn_width(app, rankIcon[k]) / 2 + ofs, 546 + ofs, 100, 100, 0);
                string text = "ＬＶ";
                // Level text comes from column 0 of the table row, and the fee text below from
                // column 1.
                text += this.get_str_large_num(app, (int)this.tougijyou_info_tbl[(int)app.selEqu * 3 + k, 0], 1);
                text += "～相当";
                this.drawString_sub(app, text, 227 + k * 246 + ofs, 580 + ofs, strFlg);
                string text2 = string.Format("参加費：{0}Ｇ", (int)this.tougijyou_info_tbl[(int)app.selEqu * 3 + k, 1]);
                this.drawString_sub(app, text2, 227 + k * 246 + ofs, 600 + ofs, strFlg);
                this.drawLinePoly(126 + k * 246 + ofs, 578 + ofs, 330 + k * 246 + ofs, 578 + ofs, 0, 13812368, 0);
                this.drawLinePoly(126 + k * 246 + ofs, 578 + ofs, 330 + k * 246 + ofs, 578 + ofs, 0, 13812368, 0);
            }
            // The confirmation overlay returns early, so the stage 3 branch never runs on the same
            // frame.
            if (app.selGrp == 2)
            {
                this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                this.__setColor(app, 16777215);
                for (int l = 0; l < 2; l++)
                {
                    this.__setColor(app, 16777215);
                    if (l == (int)app.selAsk && app.sys_save[31] != 0)
                    {
                        this.__setColor(app, 16776960);
                    }
                    this.__setColor(app, 16711680);
                    string[] res = new string[]
                    {
                        string.Empty,
                        "挑戦しますか？"
                    };
                    this.sel_window_draw(app, 5, 220, res, gameSystem.ask_str, 2, (int)app.selAsk, 14, 0);
                }
                return;
            }
            if (app.selGrp == 3)
            {
                this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                this.draw_ptn(app, 486, 8, 205);
                this.__setColor(app, 4797220);
                this.drawString_sub(app, "ＧＯＬＤが足りません！", 480, 307, 9);
                // Pattern 225 moves up and down by 0 to 4 pixels, one step every 4 ticks of
                // sysTim.
                this.draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
                // Registers touch key 14 across the whole screen area while the notice is shown.
                this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
                return;
            }
        }
    }
    /// <summary>
    /// Resets the message history: all 150 kept messages become empty with name index -1, and the
    /// current name and write index are reset. The loop bound must not exceed the length of
    /// scr_keep_msg or scr_keep_name_idx.
    /// </summary>
    private void msg_rireki_init(GameLib app)
    {
        for (int i = 0; i < 150; i++)
        {
            app.scr_keep_msg[i] = string.Empty;
            app.scr_keep_name_idx[i] = -1;
        }
        app.keep_scr_name = string.Empty;
        app.scr_keep_msg_idx = 0;
        app.keep_scr_name_idx = -1;
    }
}
