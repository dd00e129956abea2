/*
 * Runs the quest-log screen: menu_quest_ctrl reads flicks, page-indicator taps and keys each
 * frame, and menu_quest_draw paints the result from the same GameLib fields, chiefly itemIdx,
 * itemIdxSta, menu_pos_add_x, menu_flick_jump_idx, selPos and selSubQuest. Scrolling is shared
 * state: ctrl sets a scroll speed or a flick target, menu_flick_ctrl moves it along, and while
 * menu_pos_add_x is nonzero draw paints the current quest and the neighbour sliding in. Sub-quest
 * clear tests and reward payouts come from tables through GetSubQuestValue, SubQuestClearCheck and
 * SubQuestGetItem. Gauge painters for tick-marked meters and the mayose rate selector, the quest
 * menu's exit and the rireki menu's setup follow.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Per-frame input handler for the quest log. show_quest picks the list kind (0 story, 1 sub
    /// quest, other values SP). It has three stages: flick and page-indicator touches, then keys
    /// and releases only when the first stage returned 0, then menu_flick_ctrl, which runs every
    /// frame. Sound 24 marks confirms and sound 23 marks cursor moves.
    /// </summary>
    private void menu_quest_ctrl(GameLib app)
    {
        int releaseFlag;
        int searchIdx;
        int keepIdx;
        int keepIdxSta;
        int questType = app.show_quest;
        // A result of 0 means no flick was taken this frame. A result of 2 or 3 sends the list to
        // its first or last quest with a flick.
        int cnt = this.menu_flick_chk(app, app.itemIdxSta, app.have_item_list_max - 1);
        if (cnt == 0)
        {
            // The page indicator counts groups of ten for story and SP lists: 23 quests give
            // (23+9)/10 = 3 dots, and itemIdxSta 14 lights dot 1. Sub quests get one dot per
            // quest.
            if (app.show_quest != 1)
            {
                cnt = this.page_window_touch_ctrl(app, 480, 0x76, 0x1c, 0x24, (app.have_item_list_max + 9) / 10, app.itemIdxSta / 10);
            }
            else
            {
                cnt = this.page_window_touch_ctrl(app, 480, 0x76, 0x1c, 0x24, app.have_item_list_max, app.itemIdxSta);
            }
            // A positive result is the tapped dot plus one, so (cnt - 1) * 10 is the first quest
            // of that group. Tapping the dot already shown only resets the indicator's touch
            // state.
            if (cnt > 0)
            {
                if (app.show_quest != 1)
                {
                    if ((cnt - 1) * 10 != app.itemIdxSta)
                    {
                        this.snd_req_sub(app, 24, 1);
                        this.menu_flick_set(app, (cnt - 1) * 10, app.itemIdxSta, 1, 0);
                    }
                    else
                    {
                        this.page_window_touch_init(app);
                    }
                }
                else if ((cnt - 1) != app.itemIdxSta)
                {
                    this.snd_req_sub(app, 24, 1);
                    this.menu_flick_set(app, cnt - 1, app.itemIdxSta, 1, 0);
                }
                else
                {
                    this.page_window_touch_init(app);
                }
            }
        }
        else if (cnt == 2)
        {
            this.menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
        }
        else if (cnt == 3)
        {
            this.menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
        }
        // Buttons and releases are read only on frames that neither flick nor tap handled.
        if (cnt == 0)
        {
            releaseFlag = 0;
            // Releases are accepted only while none of the held bits in 0x4c9 are down. Releasing
            // 0x4000 acts like a 0x400 press. Releasing 0x4000000 on a sub quest whose flag is not
            // yet 3 claims its reward right away.
            if ((app.joyCnt & 0x4c9L) == 0L)
            {
                if ((app.joyOldOffTrg & 0x4000L) != 0L)
                {
                    releaseFlag = 1;
                }
                else if (((app.joyOldOffTrg & 0x4000000L) != 0L) && (questType == 1) && (app.scr_flg[400 + app.have_item_list[app.itemIdx]] != 3))
                {
                    this.snd_req_sub(app, 24, 1);
                    // selSubQuest 3 opens the "reward received" dialog and 4 opens the "reduce
                    // what you hold first" dialog that menu_quest_draw shows. Because
                    // SubQuestGetItem checks every cap before changing anything, a result of 4
                    // means nothing was granted.
                    app.selSubQuest = !this.SubQuestGetItem(app, app.have_item_list[app.itemIdx] - 100) ? 4 : 3;
                }
            }
            if (((app.joyTrg & 0x400L) != 0L) || (releaseFlag != 0))
            {
                // While either reward dialog is open, a confirm only closes it.
                if ((app.selSubQuest == 3) || (app.selSubQuest == 4))
                {
                    app.selSubQuest = 0;
                }
                else if (((questType == 1) && (app.selPos == 1)) && (app.scr_flg[400 + app.have_item_list[app.itemIdx]] != 3))
                {
                    this.snd_req_sub(app, 24, 1);
                    app.selSubQuest = !this.SubQuestGetItem(app, app.have_item_list[app.itemIdx] - 100) ? 4 : 3;
                }
                else if (((questType == 0) && (app.itemIdx != (app.have_item_list_max - 1))) || ((questType == 1) && ((app.genCnt >= 2) || ((app.genCnt == 1) && (app.scr_flg[400 + app.have_item_list[app.itemIdx]] != 1)))))
                {
                    // A negative result means there is no quest to jump to, and the confirm is
                    // ignored.
                    searchIdx = this.get_quest_no_end_num(app, 0, app.itemIdx, 1);
                    if (searchIdx >= 0)
                    {
                        this.snd_req_sub(app, 24, 1);
                        // itemIdx and itemIdxSta are changed only for a moment to work out the
                        // target, then restored at the end. The real move happens when
                        // menu_flick_ctrl finishes and applies menu_flick_jump_idx. When the list
                        // holds more than one quest, every branch leaves itemIdxSta equal to
                        // searchIdx. When it holds one, the current itemIdxSta is kept.
                        keepIdx = app.itemIdx;
                        keepIdxSta = app.itemIdxSta;
                        app.itemIdx = searchIdx;
                        if (app.have_item_list_max > 1)
                        {
                            if (app.itemIdx > app.itemIdxSta)
                            {
                                app.itemIdxSta = app.itemIdx;
                            }
                            else if (app.itemIdx < app.itemIdxSta)
                            {
                                if (app.itemIdx < 1)
                                {
                                    app.itemIdxSta = 0;
                                }
                                else
                                {
                                    app.itemIdxSta = app.itemIdx;
                                }
                            }
                        }
                        app.menu_flick_jump_idx = app.itemIdxSta;
                        app.menu_pos_add_x = 0;
                        // Speed -1 is the same forward scroll that the "next" key starts, so the
                        // jump slides in as the next page.
                        app.menu_pos_spd_x = -1;
                        app.itemIdx = keepIdx;
                        app.itemIdxSta = keepIdxSta;
                    }
                }
            }
            else if ((app.joyCnt & 9L) != 0L)
            {
                // Bits 1 and 8 move selPos around the cycle 0 (list), 1 (reward icon), 2 (search
                // button), wrapping at both ends. Story and SP lists have no such cursor, and
                // these keys only reset the option selection there.
                if (questType == 1)
                {
                    if ((app.joyCnt & 1L) != 0L)
                    {
                        this.snd_req_sub(app, 23, 1);
                        app.selPos--;
                        if (app.selPos < 0)
                        {
                            app.selPos = 2;
                        }
                        // Moving up, an unavailable search button falls to 0 before the reward
                        // icon is checked. A reward icon that is not cleared, or already claimed
                        // (flag 3), steps down once more. Example: from 0, up gives 2; with genCnt
                        // 0 that becomes 0.
                        if (((app.selPos == 2) && (app.genCnt < 2)) && ((app.genCnt != 1) || (app.scr_flg[400 + app.have_item_list[app.itemIdx]] == 1)))
                        {
                            app.selPos = 0;
                        }
                        if (app.selPos == 1)
                        {
                            if (!this.SubQuestClearCheck(app, app.have_item_list[app.itemIdx] - 100) || (app.scr_flg[400 + app.have_item_list[app.itemIdx]] == 3))
                            {
                                app.selPos--;
                            }
                        }
                        // Landing on the list puts the option cursor back to selSys, so leaving
                        // the buttons restores the list's selection state.
                        if (app.selPos == 0)
                        {
                            app.selOptSta = 0;
                            app.selOpt = app.selSys;
                            this.sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
                        }
                    }
                    else if ((app.joyCnt & 8L) != 0L)
                    {
                        this.snd_req_sub(app, 23, 1);
                        app.selPos++;
                        if (app.selPos > 2)
                        {
                            app.selPos = 0;
                        }
                        // Moving down checks the reward icon first, so a skipped icon goes on to
                        // 2, and then an unavailable 2 wraps to 0. This order lets one press pass
                        // both buttons.
                        if (app.selPos == 1)
                        {
                            if (!this.SubQuestClearCheck(app, app.have_item_list[app.itemIdx] - 100) || (app.scr_flg[400 + app.have_item_list[app.itemIdx]] == 3))
                            {
                                app.selPos++;
                            }
                        }
                        if (((app.selPos == 2) && (app.genCnt < 2)) && ((app.genCnt != 1) || (app.scr_flg[400 + app.have_item_list[app.itemIdx]] == 1)))
                        {
                            app.selPos = 0;
                        }
                        if (app.selPos == 0)
                        {
                            app.selOptSta = 0;
                            app.selOpt = app.selSys;
                            this.sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
                        }
                    }
                }
                else
                {
                    app.selOptSta = 0;
                    app.selOpt = app.selSys;
                    this.sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
                }
            }
            else if (app.have_item_list_max > 1)
            {
                // Left and right only act when there is another quest to show. Speed +1 slides in
                // the previous quest and -1 the next one. At either end a flick wraps to the other
                // end.
                if (((app.joyCnt & 0x80L) != 0L) || ((app.joyTrg & 0x1000L) != 0L))
                {
                    this.snd_req_sub(app, 23, 1);
                    if (app.itemIdx > 0)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 1;
                    }
                    else
                    {
                        this.menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
                    }
                }
                else if (((app.joyCnt & 0x40L) != 0L) || ((app.joyTrg & 0x2000L) != 0L))
                {
                    this.snd_req_sub(app, 23, 1);
                    if (app.itemIdx < (app.have_item_list_max - 1))
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                    }
                    else
                    {
                        this.menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                    }
                }
            }
        }
        // Runs on every frame, including frames whose input was taken above. A nonzero result
        // updates itemIdx to the settled start index. A pending search target from
        // menu_flick_jump_idx wins over that index and is then cleared to -1.
        cnt = this.menu_flick_ctrl(app, ref app.itemIdxSta, 1);
        if (cnt != 0)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                app.menu_flick_jump_idx = -1;
            }
            else
            {
                app.itemIdx = app.itemIdxSta;
            }
        }
    }

    /// <summary>
    /// Paints the quest log. The upper framed panel holds the title, name and description, and the
    /// lower one holds the villager comment or the sub-quest reward and kill counter. Then come the
    /// search button, the reward icon and the reward dialogs. Both panels are drawn in a loop over
    /// pageMax pages: 1 when still, and 2 while menu_pos_add_x is scrolling, so that the neighbour
    /// quest slides in 960 pixels away.
    /// </summary>
    private void menu_quest_draw(GameLib app)
    {
        int monMax;
        int monCnt;
        int lineMax;
        int index;
        int pageAddX;
        int line;
        string str;
        int itemIdxStaKeep;
        int iconScale;
        int questNo;
        int page;
        int baseX;
        int ofsX;
        int xpos = 170;
        int topY = 153;
        int bottomY = 397;
        int dir = 1;
        int pageMax = 1;
        int questType = app.show_quest;
        // During a search jump the indicator shows the target's group at once, with no slide
        // offset.
        if (app.show_quest != 1)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                this.page_window_draw(app, 480, 0x76, 0x1c, 0x24, (app.have_item_list_max + 9) / 10, app.menu_flick_jump_idx / 10, 0, 960);
            }
            else
            {
                pageAddX = 0;
                // The dots slide only when the scroll crosses a group of ten. A forward scroll
                // (negative offset) moves them when itemIdxSta is last in its group, e.g. 9 going
                // to 10. A backward scroll moves them when it is first, e.g. 10 going to 9.
                if ((app.menu_pos_add_x < 0) && (((app.itemIdxSta + 1) % 10) == 0))
                {
                    pageAddX = app.menu_pos_add_x;
                }
                else if ((app.menu_pos_add_x > 0) && ((app.itemIdxSta % 10) == 0))
                {
                    pageAddX = app.menu_pos_add_x;
                }
                this.page_window_draw(app, 480, 0x76, 0x1c, 0x24, (app.have_item_list_max + 9) / 10, app.itemIdxSta / 10, pageAddX, 960);
            }
        }
        else if (app.menu_flick_jump_idx >= 0)
        {
            this.page_window_draw(app, 480, 0x76, 0x1c, 0x24, app.have_item_list_max, app.menu_flick_jump_idx, 0, 960);
        }
        else
        {
            this.page_window_draw(app, 480, 0x76, 0x1c, 0x24, app.have_item_list_max, app.itemIdxSta, app.menu_pos_add_x, 960);
        }
        if (app.have_item_list_max > 1)
        {
            // Registers the whole screen as the drag area so that flicks can start anywhere once
            // there is something to flick to.
            this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        }
        if (app.have_item_list_max <= 0)
        {
            this.__setColor(app, 0x493324);
            this.drawStringCenter("受注しているクエストがありません。", 480, topY + 0x5e);
        }
        else
        {
            // While scrolling, the 2D transform is redone with a vertical offset of -screen_ofy,
            // and topY and bottomY are shifted to match. Queued draws are flushed first so that
            // they keep the old transform.
            if (app.menu_pos_add_x != 0)
            {
                this.req_flush(1);
                this.g2d_req_init(this.layer_zoom[this.cam_layer], 0f, (float)-this.screen_ofy, 960f, 640f, 480f, 320f);
                topY -= this.screen_ofy;
                bottomY -= this.screen_ofy;
                pageMax = 2;
            }
            this.setClipPush();
            this.setClip(xpos + 9, topY, 0x25a, 0xec);
            // With itemIdxKeepFlag set, the stored start index itemIdxStaKeep3 is shown in place
            // of itemIdxSta.
            itemIdxStaKeep = !app.itemIdxKeepFlag ? app.itemIdxSta : app.itemIdxStaKeep3;
            questNo = app.have_item_list[itemIdxStaKeep];
            page = 0;
            while (page < pageMax)
            {
                baseX = xpos + app.menu_pos_add_x;
                // Page 1 is the neighbour. dir becomes -1 only for a backward scroll (positive
                // offset), so the page one before is drawn 960 pixels to the left. Otherwise the
                // page one after is drawn 960 pixels to the right.
                if ((page != 0) && (app.menu_pos_add_x > 0))
                {
                    dir = -1;
                }
                // During a search jump the neighbour page is the jump target, not the adjacent
                // quest.
                if ((app.menu_flick_jump_idx >= 0) && (page > 0))
                {
                    itemIdxStaKeep = app.menu_flick_jump_idx;
                }
                else
                {
                    itemIdxStaKeep += page * dir;
                }
                baseX += 960 * (page * dir);
                ofsX = baseX - xpos;
                questNo = app.have_item_list[itemIdxStaKeep];
                this.__setColor(app, 0xc66200);
                if (questType == 0)
                {
                    // The shown number is the quest's position in quest_narabi_tbl plus one,
                    // written in two wide digits. Sub quests subtract 0x52 and SP quests 0x61, so
                    // table entry 82 reads as sub quest 01 and entry 97 as SP quest 01.
                    index = System.Array.IndexOf<short>(this.quest_narabi_tbl, (short) questNo);
                    str = $"ストーリークエスト{this.get_str_large_num(app, index + 1, 2)}";
                    this.drawString_sub(app, str, ofsX + 480, topY + 0x18, 1);
                }
                else if (questType == 1)
                {
                    index = System.Array.IndexOf<short>(this.quest_narabi_tbl, (short) questNo);
                    str = $"サブクエスト{this.get_str_large_num(app, (index + 1) - 0x52, 2)}";
                    this.drawString_sub(app, str, ofsX + 480, topY + 0x18, 1);
                }
                else
                {
                    index = System.Array.IndexOf<short>(this.quest_narabi_tbl, (short) questNo);
                    str = $"ＳＰクエスト{this.get_str_large_num(app, (index + 1) - 0x61, 2)}";
                    this.drawString_sub(app, str, ofsX + 480, topY + 0x18, 1);
                }
                // A scr_flg value of 0 for the quest leaves only the title line. Name and details
                // appear from flag 1 up.
                if (app.scr_flg[400 + questNo] != 0)
                {
                    this.__setColor(app, 0x493324);
                    this.drawString_sub(app, this.get_pname_chg(app, this.quest_name_tbl[questNo]), ofsX + 480, topY + 0x38, 1);
                    if (questType == 1)
                    {
                        // Flag 3 or more means the reward was claimed, shown in grey. Otherwise a
                        // cleared quest shows the red "solved" tag.
                        if (app.scr_flg[400 + questNo] >= 3)
                        {
                            this.__setColor(app, 0x989898);
                            this.setShadowColor(app, 0);
                            this.drawString_sub(app, "受け取り済み", (baseX + 0x41) + 12, topY + 0x18, 1);
                            this.__setColor(app, 0x493324);
                        }
                        else if (this.SubQuestClearCheck(app, questNo - 100))
                        {
                            this.__setColor(app, 0xff0000);
                            this.setShadowColor(app, 0);
                            this.drawString_sub(app, "解決済み", baseX + 0x41, topY + 0x18, 1);
                            this.__setColor(app, 0x493324);
                        }
                    }
                    // Story and SP descriptions print every line of quest_setumei_tbl. A sub-quest
                    // row is laid out by index instead: 0 is the client, 1 the place, 2 and 3 the
                    // body lines, and 5 the reward text, which is drawn in the lower panel.
                    if (questType != 1)
                    {
                        lineMax = this.quest_setumei_tbl[questNo].Length;
                        line = 0;
                        while (line < lineMax)
                        {
                            this.drawString_sub(app, this.get_quest_setumei_chg(app, this.quest_setumei_tbl[questNo][line]), ofsX + 480, (topY + 0x5e) + (line * 0x20), 1);
                            line++;
                        }
                    }
                    else
                    {
                        // Each part is guarded by the row length, so a short row simply leaves
                        // that part blank and is not read past its end.
                        if (this.quest_setumei_tbl[questNo].Length >= 2)
                        {
                            this.__setColor(app, 0xaa73);
                            this.drawString_sub(app, "■依頼主", (ofsX + 480) - 100, topY + 0x5e, 1);
                            this.__setColor(app, 0xaa73);
                            this.drawString_sub(app, "■場所", ofsX + 480 + 100, topY + 0x5e, 1);
                            this.__setColor(app, 0x493324);
                            this.drawString_sub(app, this.get_pname_chg(app, this.quest_setumei_tbl[questNo][0]), (ofsX + 480) - 100, (topY + 0x5e) + 0x20, 1);
                            this.drawString_sub(app, this.quest_setumei_tbl[questNo][1], ofsX + 480 + 100, (topY + 0x5e) + 0x20, 1);
                        }
                        if (this.quest_setumei_tbl[questNo].Length >= 5)
                        {
                            for (line = 0; line < 2; line++)
                            {
                                this.drawString_sub(app, this.get_quest_setumei_chg(app, this.quest_setumei_tbl[questNo][2 + line]), ofsX + 480, ((topY + 0x5e) + 0x40) + (line * 0x20), 1);
                            }
                        }
                    }
                }
                page++;
            }
            // The scroll transform is reset before the upper clip is popped and put back
            // afterwards, so the clip change happens under the identity transform.
            if (app.menu_pos_add_x != 0)
            {
                this.req_flush(1);
                this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            }
            this.setClipPop();
            if (app.menu_pos_add_x != 0)
            {
                this.req_flush(1);
                this.g2d_req_init(this.layer_zoom[this.cam_layer], 0f, (float)-this.screen_ofy, 960f, 640f, 480f, 320f);
            }
            dir = 1;
            // The second loop starts again from the same index with dir 1, so the lower panel
            // pairs up with the upper one page for page.
            itemIdxStaKeep = !app.itemIdxKeepFlag ? app.itemIdxSta : app.itemIdxStaKeep3;
            this.setClipPush();
            this.setClip(xpos + 20 + 9, bottomY, 0x232, 240);
            page = 0;
            while (page < pageMax)
            {
                baseX = xpos + app.menu_pos_add_x;
                if ((page != 0) && (app.menu_pos_add_x > 0))
                {
                    dir = -1;
                }
                if ((app.menu_flick_jump_idx >= 0) && (page > 0))
                {
                    itemIdxStaKeep = app.menu_flick_jump_idx;
                }
                else
                {
                    itemIdxStaKeep += page * dir;
                }
                baseX += 960 * (page * dir);
                ofsX = baseX - xpos;
                questNo = app.have_item_list[itemIdxStaKeep];
                if (app.scr_flg[400 + questNo] != 0)
                {
                    if (questType != 1)
                    {
                        this.__setColor(app, 0xc66200);
                        // murabito_setumei_tbl rows need at least three entries: a heading in
                        // orange, then two lines.
                        this.drawString_sub(app, this.get_quest_setumei_chg(app, this.murabito_setumei_tbl[questNo][0]), ofsX + 480, bottomY + 19, 1);
                        this.__setColor(app, 0x493324);
                        this.drawString_sub(app, this.get_quest_setumei_chg(app, this.murabito_setumei_tbl[questNo][1]), ofsX + 480, bottomY + 0x30, 1);
                        this.drawString_sub(app, this.get_quest_setumei_chg(app, this.murabito_setumei_tbl[questNo][2]), ofsX + 480, (bottomY + 0x30) + 0x20, 1);
                    }
                    else
                    {
                        this.__setColor(app, 0xc66200);
                        this.drawString_sub(app, "報酬", ofsX + 480, bottomY + 19, 1);
                        if (this.quest_setumei_tbl[questNo].Length >= 8)
                        {
                            this.__setColor(app, 0x493324);
                            this.drawString_sub(app, this.get_quest_setumei_chg(app, this.quest_setumei_tbl[questNo][5]), ofsX + 480, bottomY + 0x30, 1);
                        }
                        this.__setColor(app, 0xffffff);
                        int monIdx = 0;
                        // Rows of sub_quest_mon_cnt are {quest number, flag that enables counting,
                        // target, flag holding the current count, ...}. Only the first row that
                        // matches this quest and has its enable flag above 0 draws the "remaining"
                        // box. Example: target 10 with a count of 4 shows 6.
                        while (monIdx < this.sub_quest_mon_cnt.GetLength(0))
                        {
                            if ((questNo == this.sub_quest_mon_cnt[monIdx, 0]) && (app.scr_flg[this.sub_quest_mon_cnt[monIdx, 1]] > 0))
                            {
                                monMax = this.sub_quest_mon_cnt[monIdx, 2];
                                monCnt = app.scr_flg[this.sub_quest_mon_cnt[monIdx, 3]];
                                this.window_draw(app, (baseX + 20) + 0x1aa, bottomY + 0x4f, 0x8e, 0x1e, 16, 2, 100);
                                str = $"残り討伐数：{monMax - monCnt}";
                                this.drawString_sub(app, str, ((baseX + 20) + 0x1aa) + 6, (bottomY + 0x4f) + 4, 8);
                                break;
                            }
                            monIdx++;
                        }
                    }
                }
                page++;
            }
            // The button is shown only while still, with more than one quest, and with a jump
            // target, under the same list conditions menu_quest_ctrl uses for a confirm. An empty
            // text means the button is not drawn.
            if (((app.have_item_list_max > 1) && (app.menu_pos_add_x == 0)) && (this.get_quest_no_end_num(app, 0, app.itemIdx, 1) >= 0))
            {
                string text = string.Empty;
                if ((questType == 0) && (app.itemIdx != (app.have_item_list_max - 1)))
                {
                    text = "進行中検索";
                }
                else if (questType == 1)
                {
                    if ((app.genCnt >= 2) || ((app.genCnt == 1) && (app.scr_flg[400 + questNo] != 1)))
                    {
                        text = "進行中検索";
                    }
                }
                if (text != string.Empty)
                {
                    if (questType == 1)
                    {
                        // Sub quests highlight the button when selPos is 2. Other lists highlight
                        // it while the option cursor is active.
                        this.menu_button_draw(app, 0x189, 570, 0, 0, (app.selPos != 2) ? 0 : 1, 100, 14, 0, text, 0, 0xffffff);
                    }
                    else
                    {
                        this.menu_button_draw(app, 0x189, 570, 0, 0, (app.selOptSta == 0) ? 0 : 1, 100, 14, 0, text, 0, 0xffffff);
                    }
                }
            }
            if (app.menu_pos_add_x != 0)
            {
                this.req_flush(1);
                this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            }
            this.setClipPop();
            if ((app.have_item_list_max > 1) && (app.selOptSta != 0))
            {
                this.menu_allow_draw(app, 10, 0x37c, 0x120);
            }
            if (questType == 1)
            {
                // The reward icon shows only for a quest whose flag is at least 1 and not 3 and
                // that SubQuestClearCheck finds cleared. It pulses only when selected by cursor
                // and when sys_save[0x1f] is set. Key 26 is registered over it for touch.
                if ((app.scr_flg[400 + questNo] != 3) && ((app.scr_flg[400 + questNo] >= 1) && this.SubQuestClearCheck(app, questNo - 100)))
                {
                    int deg = 100;
                    if ((app.selPos == 1) && (app.sys_save[0x1f] != 0))
                    {
                        deg = this.icade_col_par_get();
                    }
                    iconScale = this.get_tap_icon_scale(app, 80, 26);
                    this.set_ptn_zoom_ofs(app, 0x19f, 100, iconScale);
                    this.draw_ptn_sub2(app, 0x19f, 0x1b2 + app.zoom_ofs[0], 0x1da + app.zoom_ofs[1], iconScale, iconScale, 0, 100, deg, 0, 0, 0, 0, 0, 0);
                    this.sys_key_req(26, 400, 460, 160, 0x48, 1, 2);
                }
                // A reward dialog covers the screen with semi-transparent black (alpha 0x7f)
                // before its message.
                if (app.selSubQuest == 3)
                {
                    this.fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                    this.dialog_style_msg_draw(app, "報酬を受け取りました。", 14);
                }
                else if (app.selSubQuest == 4)
                {
                    this.fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                    this.dialog_style_msg_draw(app, "所持数を減らしてから受け取ってください。", 14);
                }
            }
        }
    }

    /// <summary>
    /// Checks every row {source type, index, minimum} of a clear table and stops at the first value
    /// below its minimum. Type 0 reads scr_flg[index], type 1 reads scr_hensu[index], type 2 reads
    /// the held count of item index, and type 4 reads the sint at scr_hensu 0x1a0, ignoring index.
    /// An empty table passes.
    /// </summary>
    private bool GetSubQuestValue(GameLib app, int[,] x)
    {
        for (int i = 0; i < x.GetLength(0); i++)
        {
            int type = x[i, 0];
            int idx = x[i, 1];
            int value = type != 0 ? (type != 1 ? (type != 4 ? (type != 2 ? -9999 : this.get_have_item_num(app, idx, 1)) : this.sint_get(app, app.scr_hensu, 0x1a0)) : (int) app.scr_hensu[idx]) : (int) app.scr_flg[idx];
            // An unknown type is logged and then tested as -9999, so it fails unless its minimum
            // is -9999 or lower.
            if (value == -9999)
            {
                UnityEngine.Debug.Log("GetSubQuestValue Error" + type);
            }
            if (value < x[i, 2])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// quest_no is a row of sub_quest_clear_tbl. Callers pass the quest number minus 100.
    /// </summary>
    public bool SubQuestClearCheck(GameLib app, int quest_no)
    {
        return this.GetSubQuestValue(app, this.sub_quest_clear_tbl[quest_no]);
    }

    /// <summary>
    /// True when any sub quest in the table is cleared and its scr_flg at 400 + 100 + row is not 3,
    /// that is, a reward is waiting. With the table empty as it is set up here, the answer is
    /// false.
    /// </summary>
    public bool SubQuestClearCheck(GameLib app)
    {
        for (int i = 0; i < this.sub_quest_clear_tbl.GetLength(0); i++)
        {
            if (this.SubQuestClearCheck(app, i) && (app.scr_flg[400 + i + 100] != 3))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Pays a sub quest's reward and then applies its scr_flg and scr_hensu changes. quest_no is
    /// the quest number minus 100. All cap checks come before any change, so a false return leaves
    /// the game state untouched. Every other path returns true.
    /// </summary>
    public bool SubQuestGetItem(GameLib app, int quest_no)
    {
        int oldFlag;
        int type = this.sub_quest_item_tbl[quest_no][0];
        int value = this.sub_quest_item_tbl[quest_no][1];
        // Reward rows are {type, value, count}. For item rewards (type 2) value is the item and
        // count is the third entry; for types 3 and 4, value is the amount to add.
        int count = (type != 2) ? value : this.sub_quest_item_tbl[quest_no][2];
        // Items are refused when holdings would go over 99, e.g. holding 97 plus 3. The sint at
        // 0x1d5 is refused at a total of 99999999 or more, and the one at 0x1a0 at 99999 or more.
        if ((type == 2) && ((this.get_have_item_num(app, value, 1) + count) > 0x63))
        {
            return false;
        }
        if ((type == 3) && ((this.sint_get(app, app.scr_hensu, 0x1d5) + value) >= 0x5f5e0ff))
        {
            return false;
        }
        if ((type == 4) && ((this.sint_get(app, app.scr_hensu, 0x1a0) + value) >= 0x1869f))
        {
            return false;
        }
        switch (type)
        {
            case 2:
                app.item_chk_cnt = count;
                this.item_chk(app, value, 1);
                break;

            case 3:
                this.sint_add(app, app.scr_hensu, 0x1d5, value);
                break;

            case 4:
                this.sint_add(app, app.scr_hensu, 0x1a0, value);
                break;
        }
        // Each row {kind, target, amount} of sub_quest_hensu_tbl is applied in order. Kind 0 sets
        // a flag and passes its previous value, masked to 0 to 255, to the achievement check. Kind
        // 1 sets a variable. Kind 2 calls item_chk with mode 0 and the absolute amount. Kind 4
        // adds target, not amount, to the sint at 0x1a0. Other kinds are skipped.
        for (int i = 0; i < this.sub_quest_hensu_tbl[quest_no].GetLength(0); i++)
        {
            switch (this.sub_quest_hensu_tbl[quest_no][i, 0])
            {
                case 0:
                    oldFlag = app.scr_flg[this.sub_quest_hensu_tbl[quest_no][i, 1]] & 0xff;
                    app.scr_flg[this.sub_quest_hensu_tbl[quest_no][i, 1]] = (sbyte) this.sub_quest_hensu_tbl[quest_no][i, 2];
                    this.scr_flg_set_analytics_achivement_chk(app, this.sub_quest_hensu_tbl[quest_no][i, 1], oldFlag);
                    break;

                case 1:
                    app.scr_hensu[this.sub_quest_hensu_tbl[quest_no][i, 1]] = (short) this.sub_quest_hensu_tbl[quest_no][i, 2];
                    break;

                case 2:
                    app.item_chk_cnt = Mathf.Abs(this.sub_quest_hensu_tbl[quest_no][i, 2]);
                    this.item_chk(app, this.sub_quest_hensu_tbl[quest_no][i, 1], 0);
                    break;

                case 4:
                    this.sint_add(app, app.scr_hensu, 0x1a0, this.sub_quest_hensu_tbl[quest_no][i, 1]);
                    break;
            }
        }
        return true;
    }
    private string[] quest_name_tbl = { "村の外へ" };	// クエスト名 [クエスト番号]: 0 のみ (ストーリークエスト０１)
    private string[][] quest_setumei_tbl = { new string[] { "村の外の草原で", "魔物を倒してみよう。" } };	// 説明 (行ごと)
    private string[][] murabito_setumei_tbl = { new string[] { "村人のひとこと", "草原の魔物はそれほど強くない。", "危なくなったら村に戻ろう。" } };	// 下の枠 {見出し, 2 行}
    /// <summary>
    /// Indexed by quest number minus 100. See SubQuestGetItem for the row layout.
    /// </summary>
    private int[][] sub_quest_item_tbl;
    /// <summary>
    /// Indexed by quest number minus 100. Each entry is the {type, index, minimum} grid read by
    /// GetSubQuestValue.
    /// </summary>
    private int[][,] sub_quest_clear_tbl = { };
    private int[][,] sub_quest_hensu_tbl;
    /// <summary>
    /// Rows of five shorts, read by menu_quest_draw's kill counter. It starts with no rows, so no
    /// counter is drawn.
    /// </summary>
    private short[,] sub_quest_mon_cnt = new short[0, 5];
    private int[] mayose_gauge_kijyun = { 100, 50, 0, 50, 100 };	// 魔寄せの段階 (無し～３倍) を選べるゲージの値 (mayose_lv_min_get / max_get と同じ: 50 で半分～２倍, 100 で全部)
    /// <summary>
    /// Each row is {label scale %, label y offset, then pairs of (tick value, label pattern)}. The
    /// row's second-to-last entry, the last tick value, is the gauge maximum.
    /// </summary>
    private int[][] gauge_memori_tbl;

    /// <summary>
    /// Draws a horizontal meter of width pixels for num against a gauge_memori_tbl row, with a tick
    /// and a label at each tick value. Rows below 3 use a three-piece frame and a stretched fill
    /// bar. Other rows use pattern 20 for the frame and a cropped sprite for the fill. When
    /// cmp_draw_flg is set, a full gauge gets a completion mark.
    /// </summary>
    private void memori_gauge_draw(GameLib app, int x, int y, int width, long num, int memori_tbl_idx, int cmp_draw_flg)
    {
        int ptnIdx;
        int width2;
        int memoriIdx;
        int index = 0;
        int gaugeMax = gauge_memori_tbl[memori_tbl_idx][gauge_memori_tbl[memori_tbl_idx].Length - 2];
        if (num > gaugeMax)
        {
            num = gaugeMax;
        }
        if (memori_tbl_idx < 3)
        {
            this.draw_ptn_sub(app, 0x146, x, y, 100, 100, 0);
            // The middle piece is scaled from an 18-pixel pattern to span the 40 pixels between
            // the end caps. Example: width 220 gives (180 * 100) / 18 = 1000%.
            this.draw_ptn_sub(app, 0x147, x + 20, y, ((width - 40) * 100) / 18, 100, 0);
            this.draw_ptn_sub(app, 0x148, (x + width) - 20, y, 100, 100, 0);
        }
        else
        {
            this.draw_ptn_sub(app, 20, x, y, 100, 100, 0);
        }
        if ((num == gaugeMax) && (cmp_draw_flg != 0))
        {
            if (memori_tbl_idx < 3)
            {
                this.draw_ptn(app, 0x13a, (x + width) + 5, y - 1);
            }
            else
            {
                this.draw_ptn(app, 0x28d, (x + width) + 46, (y - 1) - 30);
            }
        }
        if (num > 0L)
        {
            if (memori_tbl_idx < 3)
            {
                // The fill spans width - 6 at full and is at least 4 pixels, scaled from a
                // 32-pixel pattern. Example: width 206 at half gives 100 pixels, which is a scale
                // of 312%.
                index = (int) (((width - 6) * num) / gaugeMax);
                if (num == gaugeMax)
                {
                    index = width - 6;
                }
                if (index < 4)
                {
                    index = 4;
                }
                this.draw_ptn_sub(app, 0x149, x + 3, y + 2, ((100 * index) / 32), 100, 0);
            }
            else
            {
                // all_ptn holds four ints per pattern, as the label lookup ptn * 4 below shows.
                // 0x54 is 21 * 4, pattern 21, drawn from image all_idx[21]. Its width is scaled in
                // 16.16 fixed point, so any nonzero value shows at least 1 pixel and a full gauge
                // shows the whole width.
                ptnIdx = 0x54;
                long offsetX = ((app.all_ptn[ptnIdx + 2] * 0x10000L) / gaugeMax);
                offsetX = (offsetX * num) / 0x10000L;
                if ((num > 0L) && (offsetX < 1L))
                {
                    offsetX = 1L;
                }
                else if (num == gaugeMax)
                {
                    offsetX = app.all_ptn[ptnIdx + 2];
                }
                if (num != 0L)
                {
                    this.SprReq(this.shared_data.all_img[(int) app.all_idx[21]], x + 3, y + 2, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], (int) offsetX, app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0);
                }
            }
        }
        int memoriScale = gauge_memori_tbl[memori_tbl_idx][0];
        int memoriOfsY = gauge_memori_tbl[memori_tbl_idx][1];
        int memoriMax = (gauge_memori_tbl[memori_tbl_idx].Length - 2) >> 1;
        for (memoriIdx = 0; memoriIdx < memoriMax; memoriIdx++)
        {
            // Ticks sit at value / gaugeMax of the inner width, and each label is centred under
            // its tick using its pattern width times memoriScale, halved.
            width2 = (int) ((((long) (width - 6)) * gauge_memori_tbl[memori_tbl_idx][2 + (memoriIdx * 2)]) / gaugeMax);
            this.draw_ptn(app, 0x14f, (x + width2) - 2, y - 9);
            int halfWidth = (((app.all_ptn[(gauge_memori_tbl[memori_tbl_idx][(2 + (memoriIdx * 2)) + 1] * 4) + 2] & 0xffff) * memoriScale) / 100) >> 1;
            this.draw_ptn_sub(app, gauge_memori_tbl[memori_tbl_idx][(2 + (memoriIdx * 2)) + 1], (x + width2) - halfWidth, y + memoriOfsY, memoriScale, memoriScale, 0);
        }
        return;
    }

    /// <summary>
    /// Draws the mayose rate selector for slot mayose_idx. rate is read from scr_hensu at 0x59c
    /// plus the slot and the chosen stop from 0x574 plus the slot. Mode 0 shows all five stops
    /// across 600 pixels. Any other mode shows stops 1 to 3 across a 300-pixel frame shifted right
    /// by one stop. Stops are 150 pixels apart.
    /// </summary>
    private void mayose_gauge_draw(GameLib app, int x, int y, int mode, int mayose_idx, int active_idx)
    {
        int param;
        int gaugeWidth;
        int barWidth;
        int rate = app.scr_hensu[0x59c + mayose_idx];
        string[] labels = new string[] { "無し", "半分", "標準", "２倍", "３倍" };
        int startIdx = 0;
        int endIdx = 5;
        gaugeWidth = 600;
        if (mode != 0)
        {
            startIdx = 1;
            endIdx = 4;
            gaugeWidth = 300;
        }
        this.draw_ptn_sub(app, 0x146, x + (startIdx * 150), y, 100, 100, 0);
        this.draw_ptn_sub(app, 0x147, (x + 19) + (startIdx * 150), y, (((gaugeWidth - 40) * 100) / 18) + 7, 100, 0);
        this.draw_ptn_sub(app, 0x148, ((x + gaugeWidth) - 20) + (startIdx * 150), y, 100, 100, 0);
        // The frame width changes with the mode, but the fill is always measured against 600 and
        // centred on the middle stop at x + 300. Example: rate 50 gives 297 pixels, reaching about
        // stops 1 and 3, which matches the 50 entries in mayose_gauge_kijyun.
        gaugeWidth = 600;
        if (rate > 0)
        {
            barWidth = (int) ((((long) (gaugeWidth - 6)) * rate) / 100L);
            if (rate == 100)
            {
                barWidth = gaugeWidth - 6;
            }
            if (barWidth < 4)
            {
                barWidth = 4;
            }
            this.draw_ptn_sub(app, 0x149, (x + 3) + 300 - 3 - (barWidth >> 1), y + 2, ((100 * barWidth) / 32), 100, 0);
        }
        int idx = startIdx;
        while (idx < endIdx)
        {
            param = 100;
            if (active_idx == idx)
            {
                param = this.icade_col_par_get();
            }
            // A stop whose threshold is above rate is out of reach and drawn at half strength. The
            // active stop pulses. The stop now chosen gets the larger marker.
            if (this.mayose_gauge_kijyun[idx] > rate)
            {
                param = param >> 1;
            }
            if (app.scr_hensu[0x574 + mayose_idx] != idx)
            {
                this.draw_ptn_sub2(app, 0x13e, ((x + (idx * 150)) - 19) - 7, y - 19, 100, 100, 0, 90, param, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                this.draw_ptn_sub2(app, 30, (x + (idx * 150)) - (26 + 7), y - 26, 100, 100, 0, 90, param, 0, 0, 0, 0, 0, 0);
            }
            // A touch key 14 + idx is registered only when param is exactly 100, so a stop dimmed
            // from 100 to 50 gets no key.
            if (param == 100)
            {
                this.sys_key_req(14 + idx, (x + (idx * 150)) - (26 + 7), y - 26, 0x43, 0x43, 1, 2);
            }
            idx++;
        }
        int labelIdx = startIdx;
        while (labelIdx < endIdx)
        {
            this.__setColor(app, 0xffffff);
            if (app.scr_hensu[0x574 + mayose_idx] == labelIdx)
            {
                this.drawString_sub(app, "現在の設定：" + labels[labelIdx], 480, 0x13a, 9);
            }
            param = 1;
            this.__setColor(app, 0x493324);
            if (active_idx == labelIdx)
            {
                param |= 4;
                this.__setColor(app, 0xffff00);
                this.setHutiColor(app, 0);
            }
            // Grey for stops out of reach comes last, so it overrides the yellow of the active
            // label.
            if (this.mayose_gauge_kijyun[labelIdx] > rate)
            {
                this.__setColor(app, 0x989898);
            }
            this.drawString_sub(app, labels[labelIdx], ((x + (labelIdx * 150)) + 8) - 7, y + 0x35, param);
            labelIdx++;
        }
        return;
    }

    /// <summary>
    /// Leaves the quest log: restores the soft-key mode, clears genCnt, which the search test above
    /// reads, and pops the menu.
    /// </summary>
    private void menu_quest_ret(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.sub_cock_draw_cancel_flg = 0;
        app.genCnt = 0;
        this.kill_menu();
    }

    /// <summary>
    /// Sets up the rireki menu and pushes its ctrl, draw and ret handlers.
    /// </summary>
    private void menu_rireki_init(GameLib app)
    {
        app.sub_cock_draw_cancel_flg = 1;
        app.selOpt = 0;
        int num = this.trophy_jyouken_clear_chk(app);
        // A nonzero trophy result n selects entry (n-1) % 5 in group (n-1) / 5. Example: 7 gives
        // group 1, entry 1.
        if (num != 0)
        {
            app.selOpt = (num - 1) % 5;
            app.selGrp = (num - 1) / 5;
        }
        this.get_map_item_init(app);
        // genCnt is filled here from get_box_data_cnt, and menu_quest_ret clears it.
        app.genCnt = this.get_box_data_cnt(app);
        this.quest_clear_reset(app);
        app.farm_efe_set = 0;
        this.menu_flick_init(app);
        this.page_window_touch_init(app);
        this.draw_2d_req_init(app);
        this.add_menu(new Delegate(this.menu_rireki_ctrl), new Delegate(this.menu_rireki_draw), new Delegate(this.menu_rireki_ret));
        this.gpg_key_init(app);
    }
}
