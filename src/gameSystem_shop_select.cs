/*
 * Runs one frame of shop input for gameSystem. It reads key bits and the menu flick helpers from
 * the GameLib passed in, moves the list cursor and page, builds per-row quantities with a running
 * total, and settles a deal against the inventory and the balance that goes with the current
 * shop_mode. All state it touches lives on app, so the step, cursor, counts and total carry over
 * from one call to the next. A row is picked in the list step, dram_roll_init fills a quantity
 * roll that dram_item_list_ctrl reads each later frame, and the confirmation step commits every
 * row with a positive count. Page size, price checks and the balance slot depend on shop_mode, and
 * mode 1 is further split by shop_sell_type.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour
{
        /// <summary>
        /// Per-frame input handler for the shop screen. shop_sel_flg drives the steps: 0 is the
        /// item list, 1 to 10 is the quantity roll, 11 up to below 21 is the yes/no
        /// confirmation, and 21 or above is the state after a deal. The roll goes to the
        /// confirmation by adding 10 and comes back by subtracting 10, so roll steps must stay
        /// below 11. shop_all_price is the running total and shop_buy_num_list the count per row,
        /// and both must change together.
        /// </summary>
        private void select_shop_item(GameLib app, int mode)
        {
            sbyte num7 = app.shpFlg;
            int num6;
            int num5;
            int length = 0;
            int num2 = 0;
            int num = 0;
            int num10 = 2;
            int num9 = 5;
            // num8 is the number of rows per page. Paging, last-page math, cursor clamping and the
            // flick helpers all take it. It starts at 8, and the layouts chosen below drop it to
            // 6.
            int num8 = 8;
            int num12 = 20;
            int num11 = 0;
            int num13;
            // num14 carries a confirm raised by key bits earlier in this frame into the select
            // checks further down. A value of 1 acts like the select key, 10 makes the weapon-sale
            // group buttons act, and 0 means no such confirm.
            int num14 = 0;
            int height;
            int num15 = 96;
            // num16 and num17 are only passed to page_window_touch_ctrl. The item-sale layout
            // (mode 1 with a nonzero shop_sell_type) swaps them for 21 and 26.
            int num16 = 28;
            int num17 = 36;

            // Weapon selling (mode 1 with shop_sell_type 0) keeps the default page-window values
            // and shows six rows. Item selling keeps eight rows but uses the smaller page-window
            // values.
            if (app.shop_mode == 1) {
                if (app.shop_sell_type != 0) {
                    num16 = 21;
                    num17 = 26;
                } 
                else {
                    num8 = 6;
                }

            } 
            else if ((app.shop_mode == 0) && (app.scr_hensu[464] == 1)) {
                num8 = 6;
            }

            // Bit 0x1000 of cptDrw is raised on every call. Only the exit from the list step
            // clears it again.
            app.cptDrw |= 0x1000;

            // While dialogFlg is nonzero, all input is ignored, including cancel. The
            // unsellable-item dialog sets it to 3.
            if (app.dialogFlg == 0) {
                // These key-bit shortcuts are read only while none of the 0x4c9 bits of joyCnt are
                // held. A value of 1 or 10 left in num14 is then picked up by the select checks of
                // the current step.
                if ((app.joyCnt & 0x4c9L) == 0L) {
                    if ((app.shop_sel_flg == 0) && (app.menu_pos_spd_x == 0)) {
                        // In weapon selling, a 0x3000000 bit in joyTrg sets selGrp from
                        // get_sc_key_idx minus 10. Both branches set num14 to 10, so one press
                        // both picks the group button and fires it further down.
                        if (((app.shop_mode == 1) && (app.shop_sell_type == 0)) && ((app.joyTrg & 0x3000000L) != 0L)) {
                            num6 = get_sc_key_idx(app.joyTrg & 0x3000000L) - 10;
                            if (app.selGrp != num6) {
                                app.selGrp = num6;
                                num14 = 10;
                            }
                            else {
                                num14 = 10;
                            }
                        }

                    } 
                    else if (app.shop_sel_flg < 11) {
                        // During the roll, a 0xC00000000 bit in joyOldOffTrg picks selMnu as
                        // get_sc_key_idx minus 20. sel_ctrl_init is rerun so the selector shows
                        // the new choice.
                        if ((app.joyOldOffTrg & 0xC00000000L) != 0L) { 
                            num6 = get_sc_key_idx(app.joyOldOffTrg & 0xC00000000L) - 20;
                            if (app.selMnu != num6) {
                                app.selMnu = num6;
                                sel_ctrl_init(app, 1, app.selMnu, 2);
                                // With touch_mode 0, a press on a different choice only moves the
                                // selector and plays sound 23. In any other touch_mode the same
                                // press also confirms, and pressing the current choice always
                                // confirms.
                                if (touch_mode == 0) {
                                    snd_req_sub(app, 23, 1);
                                } else {
                                    num14 = 1;
                                }
                            }
                            else {
                                num14 = 1;
                            }
                        }

                    } 
                    else if ((app.shop_sel_flg < 21) && ((app.joyOldOffTrg & 0xC00000000L) != 0L)) {
                        // In the confirmation step, the same key bits set selAsk directly and
                        // confirm it in the same frame, with no separate toggle step.
                        app.selAsk = get_sc_key_idx(app.joyOldOffTrg & 0xC00000000L) - 20;
                        num14 = 1;
                    }
                }

                // Cancel is ignored while menu_pos_spd_x is nonzero, so it cannot cut into a
                // running horizontal page move.
                if (((app.joyTrg & _KEY_DIR_SOFT1) != 0L) && (app.menu_pos_spd_x == 0)) {
                    snd_req_sub(app, 24, 1);
                    if (app.shop_sel_flg < 21) {
                        if (app.shop_sel_flg == 0) {
                            // Leaving from the list step depends on the mode. Mode 8 goes back
                            // through returnKakinTopMenu, and selMnu is set to 9 when
                            // kakin_shop_flg is raised.
                            if (app.shop_mode == 8) {
                                returnKakinTopMenu(app);
                                app.sftKeyChg = 3;
                                if (app.kakin_shop_flg != 0) {
                                    app.selMnu = 9;
                                }

                            } 
                            else if (app.scr_hensu[437] == 3) {
                                app.scr_hensu[0x1ce] = 0;
                                app.scr_hensu[0x1b5] = 1;
                                app.not_flip_cnt = 1;
                            } 
                            else if ((((app.shop_mode == 4) || (app.shop_mode == 5)) || ((app.shop_mode == 6) || (app.shop_mode == 7))) || (((app.shop_mode == 3) || (app.shop_mode == 2)))) {
                                app.scr_hensu[0xfe] = 32;
                                app.scr_hensu[0xfb] = 1;
                                app.not_flip_cnt = 3;
                            } 
                            else {
                                app.scr_hensu[0xfe] = 25;
                                app.scr_hensu[0xfb] = 1;
                                app.not_flip_cnt = 3;
                                app.shop_sel_wait = 3;
                                app.scr_flg[26] = 0;
                            }
                            // Every exit from the list step ends the same way: it raises
                            // menu_bk_efe_wait and map_rewrite_flg, drops the 0x1000 bit raised at
                            // the top, and stops the background effect.
                            app.menu_bk_efe_wait = 1;
                            app.map_rewrite_flg = 1;
                            app.cptDrw &= ~0x1000;
                            menu_bk_efe_stop(app);
                        } 
                        else if (((app.shop_mode != 1) || (app.shop_sell_type != 0)) && ((app.shop_sel_flg >= 11) && (app.shop_sel_flg < 21)) && app.tap_key_select) {
                            app.shop_sel_flg -= 10;
                        }
                        else {
                            // All other cancels below step 21 return to the list and clear selOdr.
                            // In tap mode outside weapon selling, cancel also zeroes the current
                            // row's count and the total, because the roll writes both from that
                            // row alone.
                            app.selOdr = 0;
                            app.shop_sel_flg = 0;
                            if ((app.shop_mode != 1) || (app.shop_sell_type != 0)) {
                                if (app.tap_key_select) {
                                    app.shop_buy_num_list[app.menu_csr] = 0;
                                    app.shop_all_price = 0;
                                }
                            } 
                            else if ((app.selOdr != 0) && (app.sys_save[31] == 0)) {
                                app.selOdr = 0;
                            }
                        }

                    } 
                    else {
                        // From step 21 or above, cancel only returns to the list. The deal has
                        // already been settled by then.
                        app.shop_sel_flg = 0;
                    }

                } 
                else {
                    // num13 is the bundle size. It is 1 everywhere except mode 8, where it comes
                    // from column 3 of kakin_item_para for the current row, and only while no page
                    // move is running.
                    num13 = 1;
                    if ((app.shop_mode == 8) && (app.menu_pos_spd_x == 0)) {
                        num13 = kakin_item_para[app.menu_csr, 3];
                    }

                    if (app.shop_sel_flg != 0) {
                        if (app.shop_sel_flg < 21) {
                            if (app.shop_sel_flg < 11) {
                                // itemIdx indexes have_item_list2, the roll entries. joyCnt is
                                // forwarded only while selMnu is nonzero, so with selMnu at 0 the
                                // roll gets no input and stays where it is.
                                app.itemIdx = dram_item_list_ctrl(app, 2, (app.selMnu != 0) ? app.joyCnt : ((long)0));
                                if (app.shop_mode == 8) {
                                    app.shop_buy_num_list[app.menu_csr] = (short)(app.have_item_list2[app.itemIdx] / num13);
                                    // In mode 8 each roll entry is a unit count in steps of the
                                    // bundle size num13, so it is divided back into bundles for the
                                    // row count and the price. With a bundle of 5 and an entry of 15,
                                    // the row holds 3 and the total is 3 times the row price.
                                    app.shop_all_price = app.shop_price_list[app.menu_csr] * (app.have_item_list2[app.itemIdx] / num13);
                                } 
                                else {
                                    // Outside mode 8, the roll entries are 1 to N, so the entry
                                    // itself is the count. An entry of 4 with a row price of 30
                                    // gives a count of 4 and a total of 120, and the total is
                                    // rewritten every frame rather than added to.
                                    app.shop_buy_num_list[app.menu_csr] = app.have_item_list2[app.itemIdx];
                                    app.shop_all_price = app.shop_price_list[app.menu_csr] * app.have_item_list2[app.itemIdx];
                                }
                                // The select key, or a confirm from the key bits above, leaves the
                                // roll. With selMnu 0 the row is abandoned and its count and the
                                // total are cleared.
                                if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (num14 != 0))
                                {
                                    snd_req_sub(app, 24, 1);
                                    if (app.selMnu == 0) {
                                        app.shop_buy_num_list[app.menu_csr] = 0;
                                        app.shop_all_price = 0;
                                        app.shop_sel_flg = 0;
                                    } 
                                    else {
                                        // Adding 10 moves to the confirmation for the same mode: 1
                                        // to 11 in mode 0, 2 to 12 in mode 1, 4 to 14 in mode 4,
                                        // and 8 to 18 in mode 8. Each result stays below 21.
                                        app.shop_sel_flg = (sbyte)(app.shop_sel_flg + 10);
                                        app.selAsk = 0;
                                    }

                                } 
                                else {
                                    // Keys 0x80 and 0x40 of joyTrg set selMnu to 0 or 1 outright,
                                    // not by stepping. Sound 23 plays only when the value actually
                                    // changes.
                                    num6 = app.selMnu;
                                    if ((app.joyTrg & 0x80L) != 0L) {
                                        app.selMnu = 0;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    } 
                                    else if ((app.joyTrg & 0x40L) != 0L) {
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }
                                    if (num6 != app.selMnu) {
                                        snd_req_sub(app, 23, 1);
                                    }
                                }
                            } 
                            else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (num14 != 0)) {
                                // A negative selAsk ignores the confirm. selAsk 1 runs the deal,
                                // and any other value backs out.
                                if (app.selAsk >= 0) {
                                    snd_req_sub(app, 24, 1);
                                    if (app.selAsk == 1) {
                                        // salesItems and qty are kept only so that the last bought
                                        // row can be passed to analytics_item_req in mode 8.
                                        int salesItems = 0;
                                        int qty = 0;
                                        if (((app.shop_mode == 0) || (app.shop_mode == 4)) || ((app.shop_mode == 6) || (app.shop_mode == 8))) {
                                            // Buying in modes 0, 4, 6 and 8 makes the total negative,
                                            // so the single balance add further down takes the
                                            // cost away. Sell totals stay positive and are paid
                                            // out by the same add.
                                            app.shop_all_price *= -1;
                                        }

                                        // Every row with a positive count is settled and then
                                        // zeroed. Rows with a zero count, and every row in modes 2
                                        // and 3, are left untouched by the branches inside.
                                        num6 = 0;
                                        while (num6 < app.mnuMax) {
                                            if (app.shop_buy_num_list[num6] > 0) {
                                                if (((app.shop_mode == 0) || (app.shop_mode == 4)) || ((app.shop_mode == 6) || (app.shop_mode == 8))) {
                                                    // num27 turns a mode 8 row count, which is in
                                                    // bundles, back into units for item_chk_cnt and
                                                    // analytics. In every other buy mode it is 1.
                                                    int num27 = 1;
                                                    if (app.shop_mode == 8) {
                                                        num27 = kakin_item_para[num6, 3];
                                                    }
                                                    // In mode 0, rows whose have_item_list value is 150
                                                    // or more go through add_have_wep_item. The quantity
                                                    // paths cap these rows at 1, so each such row gives
                                                    // a single add.
                                                    if ((app.shop_mode == 0) && (app.have_item_list[num6] >= 150)) {
                                                        int num30;
                                                        int index = app.have_item_list[num6] - 150;
                                                        // The parameter id is the high byte of word 0x7da
                                                        // plus the row's offset. A word of 0x0A02, for
                                                        // example, gives id 10. The nine get_wep_param
                                                        // values are then passed in the order 1, 10, 2, 11,
                                                        // 3, 12, 4, 13, 5.
                                                        num30 = (short) ((app.scr_hensu[0x7da + index] >> 8) & 0xff);
                                                        add_have_wep_item(app, app.shop_item_list[num6], 0, new short[] {
                                                            (short) get_wep_param(app, num30, 1), (short) get_wep_param(app, num30, 10), (short) get_wep_param(app, num30, 2), (short) get_wep_param(app, num30, 11), (short) get_wep_param(app, num30, 3), (short) get_wep_param(app, num30, 12), (short) get_wep_param(app, num30, 4), (short) get_wep_param(app, num30, 13),
                                                            (short) get_wep_param(app, num30, 5)
                                                        });
                                                        // Each word from 0x10e0 holds three flag bits.
                                                        // Offset 7 sets bit 1 of word 0x10e0 + 2, because 7
                                                        // / 3 is 2 and 7 % 3 is 1.
                                                        app.scr_hensu[0x10e0 + (index / 3)] = (short) (app.scr_hensu[0x10e0 + (index / 3)] | (1 << (index % 3)));
                                                    } 
                                                    else {
                                                        // item_chk_cnt is assigned right before item_chk is
                                                        // called. In mode 8, a count of 3 bundles of 5 gives
                                                        // 15.
                                                        salesItems = app.shop_item_list[num6];
                                                        qty = app.item_chk_cnt = app.shop_buy_num_list[num6] * num27;
                                                        if (app.shop_mode == 8) {
                                                            // Only mode 8 purchases report the item, the unit
                                                            // quantity and the bundle size to
                                                            // analytics_item_req.
                                                            analytics_item_req(
                                                                salesItems
                                                                , qty
                                                                , num27);
                                                        }

                                                        // Buying passes 1 as the last item_chk argument.
                                                        // Item sales in modes 1, 5 and 7 pass 0.
                                                        item_chk(app, app.shop_item_list[num6], 1);
                                                    }

                                                } 
                                                else if (((app.shop_mode == 1) || (app.shop_mode == 5)) 
                                                    || (app.shop_mode == 7)) {
                                                    // Weapon rows are removed one by one with flag 0,
                                                    // and one more del_have_wep_item_list call with -1
                                                    // and flag 1 follows the loop. Item sales go through
                                                    // item_chk with the row count.
                                                    if ((app.shop_mode == 1) && 
                                                        (app.shop_sell_type == 0)) {
                                                        del_have_wep_item_list(app, 
                                                            app.have_item_list[num6], 0);
                                                    } 
                                                    else {
                                                        app.item_chk_cnt = app.shop_buy_num_list[num6];
                                                        item_chk(app, 
                                                            app.shop_item_list[num6], 0);
                                                    }
                                                }
                                                // Zeroing the row here is what empties the counts
                                                // for the next deal. The total is reset separately
                                                // after the balance update.
                                                app.shop_buy_num_list[num6] = 0;
                                            }
                                            num6++;
                                        }
                                        // Modes 0 to 3 settle through hen_gold_add, modes 4 and 6
                                        // through the value at scr_hensu 0x1a0, and mode 8 through
                                        // kakin_dat_add. Modes 5 and 7 match none of these three
                                        // branches.
                                        if ((((app.shop_mode != 4) 
                                            && (app.shop_mode != 5)) && 
                                            ((app.shop_mode != 6) 
                                            && (app.shop_mode != 7))) && 
                                            (app.shop_mode != 8)) {
                                            hen_gold_add(app, app.shop_all_price);
                                        }
                                        else if ((app.shop_mode == 4) 
                                            || (app.shop_mode == 6)) {
                                            // Modes 4 and 6 add the signed total to the value at
                                            // 0x1a0. This is the same slot the mode 4 price checks
                                            // compare against.
                                            sint_add(app, 
                                                app.scr_hensu, 0x1a0, 
                                                app.shop_all_price);
                                            // Only a purchase, where the total is negative, feeds
                                            // the value at 0x490. Its sign is flipped so that
                                            // value grows, and it is then held at 0x5f5e0ff.
                                            if (app.shop_all_price < 0) {
                                                sint_add(app, 
                                                    app.scr_hensu, 
                                                    0x490, 
                                                    app.shop_all_price 
                                                    * -1);
                                                if (sint_get(app, 
                                                    app.scr_hensu, 
                                                    0x490) > 
                                                    0x5f5e0ff) {
                                                    sint_set(
                                                        app, 
                                                        app.scr_hensu, 
                                                        0x490, 
                                                        0x5f5e0ff);
                                                }
                                            }
                                        } 
                                        else if (app.shop_mode == 8) {
                                            // Mode 8 applies the signed total through
                                            // kakin_dat_add with 0, then saves through
                                            // requestSaveKakinShop.
                                            kakin_dat_add(app, app.shop_all_price, 0);
                                        }

                                        if (app.shop_mode == 8) {
                                            requestSaveKakinShop(app, false);
                                        }

                                        app.selOdr = 0;
                                        app.shop_all_price = 0;
                                        // After a deal, modes 0, 4 and 8 land on 21, 24 and 28,
                                        // which is each mode's roll step plus 20. Mode 1 lands on
                                        // 22 after rebuilding its list. Other modes keep their
                                        // confirmation step.
                                        if (app.shop_mode == 0) {
                                            app.shop_sel_flg = 21;
                                        } 
                                        else if (app.shop_mode == 1) {
                                            if ((app.shop_mode == 1) && (app.shop_sell_type == 0)) {
                                                // Selling changes what the player holds, so the mode
                                                // 1 list is built again from scratch. mnuMax
                                                // restarts at 0 and grows as rows are added.
                                                del_have_wep_item_list(app, -1, 1);
                                            }
                                            have_item_list_reset(app);
                                            app.mnuMax = 0;
                                            if (app.shop_sell_type == 0) {
                                                num6 = 0;
                                                // Every weapon slot up to get_now_wep_have_max whose
                                                // word at 0x744 is not -1 adds its slot index as a
                                                // new row.
                                                while (num6 < get_now_wep_have_max(app)) {
                                                    if (app.scr_hensu[0x744 + num6] != -1) {
                                                        // The old mnuMax is used as the write index before
                                                        // it is raised by one, which appends the slot at the
                                                        // end of the list.
                                                        short[] numArray9 = app.have_item_list;
                                                        short num39 = app.mnuMax;
                                                        app.mnuMax = (short) (num39 + 1);
                                                        numArray9[num39] = (short) num6;
                                                    }
                                                    num6++;
                                                }
                                                // Sorting happens before prices are filled in, so
                                                // shop_item_list and shop_price_list follow the
                                                // sorted order.
                                                wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
                                                num6 = 0;
                                                while (num6 < app.mnuMax) {
                                                    // The item id is the low byte of the slot word plus
                                                    // 100, and the high byte goes to get_wep_slot_num. A
                                                    // slot word of 0x0305 gives item 105 and passes 3.
                                                    num5 = (short) (app.scr_hensu[0x744 + app.have_item_list[num6]] & 0xff) + 100;
                                                    app.shop_item_list[num6] = (short) num5;
                                                    if (item_price_tbl[num5] >= 0) {
                                                        // The sale price is half the table price plus 5
                                                        // percent of that half for each slot, using integer
                                                        // division. A table price of 1000 with 2 slots gives
                                                        // 500 + 50 = 550. A table price of 333 with 1 slot
                                                        // gives 166 + 8 = 174.
                                                        app.shop_price_list[num6] = (int) (item_price_tbl[num5] / 2);
                                                        app.shop_price_list[num6] += (int)((((app.shop_price_list[num6] *
                                                            get_wep_slot_num(app, (short) ((app.scr_hensu[0x744 + app.have_item_list[num6]] >> 8) & 0xff))) * 5) / 100));
                                                    } 
                                                    else {
                                                        // A price of -1 marks the row as unsellable.
                                                        // Selecting it opens the refusal dialog, and the
                                                        // sell-all loop skips it.
                                                        app.shop_price_list[num6] = -1;
                                                    }
                                                    app.shop_buy_num_list[num6] = 0;
                                                    num6++;
                                                }
                                                app.selOdr = 0;
                                            } 
                                            else {
                                                // Items are scanned over ids below 0x131 that are
                                                // flagged in scr_flg from 720 and have bit 0 of
                                                // item_dat_tbl[id][0] clear. The name and id are
                                                // written before the price check.
                                                num6 = 0;
                                                while (num6 < 0x131) {
                                                    if ((app.scr_flg[720 + num6] != 0) && ((item_dat_tbl[num6][0] & 1) == 0)) {
                                                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[num6];
                                                        app.shop_item_list[app.mnuMax] = (short) num6;
                                                        if (item_price_tbl[num6] >= 0) {
                                                            app.shop_price_list[app.mnuMax] = (int) (item_price_tbl[num6] / 2);
                                                            app.shop_buy_num_list[app.mnuMax] = 0;
                                                            // mnuMax grows only when the price is 0 or more. An
                                                            // unpriced item's name and id are left in the next
                                                            // slot and overwritten by the next match.
                                                            app.mnuMax=(short)(app.mnuMax+1);
                                                        }
                                                    }
                                                    num6++;
                                                }
                                                num6 = 0;
                                                // A second range of 0x39 ids starts at 0x131 and is
                                                // flagged in scr_flg from 600. These rows are
                                                // appended after the first range with the same
                                                // half-price rule.
                                                while (num6 < 0x39) {
                                                    if (app.scr_flg[600 + num6] != 0) {
                                                        app.shop_item_list[app.mnuMax] = (short) (num6 + 0x131);
                                                        app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
                                                        if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0) {
                                                            app.shop_price_list[app.mnuMax] = (int) (item_price_tbl[app.shop_item_list[app.mnuMax]] / 2);
                                                            app.shop_buy_num_list[app.mnuMax] = 0;
                                                            app.mnuMax= (short)(app.mnuMax+1);
                                                        }
                                                    }
                                                    num6++;
                                                }
                                            }
                                            // This keeps the page start valid after the list
                                            // shrinks. If every row fits on one page, the page
                                            // starts at 0.
                                            if (app.mnuMax <= num8) {
                                                app.menu_idx_start = 0;
                                            }
                                            else if ((app.menu_idx_start + num8) > app.mnuMax) {
                                                // The start snaps to the last page boundary. With 6
                                                // rows per page and 13 rows it becomes 12. With 12
                                                // rows it would equal mnuMax, so it steps back to 6
                                                // and the cursor moves up one.
                                                app.menu_idx_start = (app.mnuMax 
                                                    / num8) * num8;
                                                if (app.menu_idx_start 
                                                    == app.mnuMax) {
                                                    app.menu_idx_start -= num8;
                                                    app.menu_csr--;
                                                }
                                            }
                                            // After that, the cursor is pulled back until it
                                            // points at an existing row. With no rows left it is
                                            // not changed.
                                            while ((app.mnuMax > 0) 
                                                && (app.menu_csr 
                                                >= app.mnuMax)) {
                                                app.menu_csr--;
                                            }

                                            app.shop_sel_flg = 22;
                                        } 
                                        else if (app.shop_mode == 4) {
                                            // Modes 4 and 8 keep their lists as they are and only
                                            // move to the after-deal step.
                                            app.shop_sel_flg = 24;
                                        } 
                                        else if (app.shop_mode == 8) {
                                            app.shop_sel_flg = 28;
                                        }


                                    } 
                                    else {
                                        // Any answer other than yes backs out. Tap mode outside
                                        // weapon selling returns to the roll by subtracting 10,
                                        // and other cases return to the list.
                                        if (((app.shop_mode != 1) || 
                                            (app.shop_sell_type != 0)) && app.tap_key_select) {
                                            app.shop_sel_flg -= 10;
                                        } 
                                        else {
                                            app.selOdr = 0;
                                            app.shop_sel_flg = 0;
                                        }
                                    }

                                } 
                            } 
                            else if ((app.joyTrg & 0xc0L) != 0L) {
                                // Keys 0x80 and 0x40 both toggle selAsk, because (x + 1) & 1 turns
                                // 0 into 1 and 1 into 0.
                                app.selAsk = (app.selAsk + 1) & 1;
                                snd_req_sub(app, 23, 1);
                            }

                        } 
                        else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || ((app.joyOldOffTrg & _KEY_DIR_20) != 0L)) {
                            app.sftKeyChg = 3;
                            snd_req_sub(app, 24, 1);
                            app.shop_sel_flg = 0;
                        }

                    } 
                    else {
                        // sftKeyChg is 0 while a horizontal page move runs and 3 otherwise.
                        if (app.menu_pos_spd_x != 0) {
                            app.sftKeyChg = 0;
                        } 
                        else {
                            app.sftKeyChg = 3;
                        }

                        // height is the first row index of the last page. With 17 rows and 8 per
                        // page it is 16. With 16 rows, 16 equals mnuMax, so it drops to 8.
                        height = (app.mnuMax / num8) * num8;
                        if (height == app.mnuMax) {
                            height -= num8;
                        }

                        // A menu_flick_chk result of 2 sends menu_flick_set to page 0, and 3 sends
                        // it to the last page. Other nonzero results are only used to skip the row
                        // input below.
                        int scrollHeight = menu_flick_chk(app, app.menu_idx_start, height);
                        if (scrollHeight == 0) {
                            // The page count is rounded up, so 17 rows at 8 per page give (17 + 7)
                            // / 8 = 3 pages. A positive return is the touched page plus one.
                            scrollHeight = page_window_touch_ctrl(app, 480, 130, num16, num17, ((app.mnuMax + num8) - 1) / num8, app.menu_idx_start / num8);
                            if (scrollHeight > 0) {
                                // Touching a different page starts a move to it. Touching the
                                // current page only resets the page window through
                                // page_window_touch_init.
                                if ((scrollHeight - 1) != (app.menu_idx_start / num8)) {
                                    snd_req_sub(app, 24, 1);
                                    menu_flick_set(app, scrollHeight - 1, app.menu_idx_start, num8, 0);
                                } 
                                else {
                                    page_window_touch_init(app);
                                }
                            }
                        } 
                        else if (scrollHeight == 2) {
                            menu_flick_set(app, 0, app.menu_idx_start, num8, 1);
                        } 
                        else if (scrollHeight == 3) {
                            menu_flick_set(app, height / num8, app.menu_idx_start, num8, 1);
                        }

                        // scrollHeight may now hold the page-window result. Because of that,
                        // touching a page also skips row input in this frame.
                        if (scrollHeight == 0) {
                            if ((app.joyCnt & 0x4c9L) == 0L)
                            {
                                // get_sc_key_idx gives the position within the page, which is
                                // added to the page start. Index 3 on a page starting at 16
                                // selects row 19. Pressing the row already selected raises num14
                                // to 1 and selects it.
                                if ((app.joyOldOffTrg & 0x3fc000L) != 0L) {
                                    num6 = get_sc_key_idx(app.joyOldOffTrg & 0x3fc000L) + app.menu_idx_start;
                                    if (app.menu_csr != num6) {
                                        snd_req_sub(app, 23, 1);
                                        app.menu_csr = num6;
                                    } 
                                    else {
                                        num14 = 1;
                                    }
                                } 
                                else if ((app.joyCnt & _KEY_DIR_8) != 0L)
                                {
                                    if (app.shop_buy_num_list[app.menu_csr] > 0)
                                    {
                                        snd_req_sub(app, 24, 1);
                                        app.shop_buy_num_list[app.menu_csr] = (short)(app.shop_buy_num_list[app.menu_csr] - 1);
                                        app.shop_all_price -= app.shop_price_list[app.menu_csr];
                                    }
                                    else
                                    {
                                        // num26 is the holding limit. It is 99 by default, column
                                        // 4 of kakin_item_para in mode 8, and 1 for mode 0 rows of
                                        // 150 or more.
                                        int num26 = 99;
                                        int num29 = 0;
                                        if (app.shop_mode == 8)
                                        {
                                            num26 = kakin_item_para[app.menu_csr, 4];
                                        }
                                        else if ((app.shop_mode == 0) && (app.have_item_list[app.menu_csr] >= 150))
                                        {
                                            num26 = 1;
                                        }
                                        if (app.shop_mode != 1)
                                        {
                                            // Each pass adds one to the count if the balance
                                            // compare for the total plus one more price is not
                                            // negative. For example, owning 95 with limit 99 and
                                            // bundle 1, the count goes from 0 to 4 and stops,
                                            // because 95 + 4 is not below 99.
                                            while (true)
                                            {
                                                int num28 = 1;
                                                if (app.shop_mode == 4)
                                                {
                                                    num29 = sint_cmp(app, app.scr_hensu, 0x1a0, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                                else if (app.shop_mode == 8)
                                                {
                                                    num29 = kakin_dat_cmp(app, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                    num28 = kakin_item_para[app.menu_csr, 3];
                                                }
                                                else
                                                {
                                                    num29 = sint_cmp(app, app.scr_hensu, 0x1d5, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                                // There are three limit rules. If bit 0 of
                                                // item_dat_tbl[id][0] is clear, owned plus count
                                                // times bundle must stay below the limit. If it is
                                                // set with the default limit, owned weapons plus
                                                // count must stay below get_now_wep_have_max. If it
                                                // is set with another limit, count times bundle must
                                                // stay below it.
                                                if ((num29 >= 0) && ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0) && ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] * num28)) < num26)) || ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && ((num26 == 0x63) && ((get_have_wep_num(app) + app.shop_buy_num_list[app.menu_csr]) < get_now_wep_have_max(app)))) || ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && (num26 != 0x63)) && ((app.shop_buy_num_list[app.menu_csr] * num28) < num26)))))
                                                {
                                                    app.shop_buy_num_list[app.menu_csr] = (short)(app.shop_buy_num_list[app.menu_csr] + 1);
                                                    app.shop_all_price += app.shop_price_list[app.menu_csr];
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }

                                        } 
                                        else {
                                            // Item selling fills the row with everything owned,
                                            // from get_have_item_num with 1, and adds price times
                                            // count to the total.
                                            app.shop_buy_num_list[app.menu_csr] = (short) get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
                                            app.shop_all_price += app.shop_price_list[app.menu_csr] * app.shop_buy_num_list[app.menu_csr];
                                        }
                                        if (app.shop_buy_num_list[app.menu_csr] != 0) {
                                            snd_req_sub(app, 24, 1);
                                        }
                                    }

                                } 
                                else if ((app.joyCnt & _KEY_DIR_9) != 0L) {
                                    // _KEY_DIR_9 raises the count by one within the same limits.
                                    // When no more is allowed, the row wraps back to zero, so
                                    // repeated presses cycle through 0 to the maximum.
                                    int num23 = 0x63;
                                    int num24 = 0;
                                    int num25 = 1;
                                    if (app.shop_mode != 1) {
                                        if (app.shop_mode == 4) {
                                            num24 = sint_cmp(app, app.scr_hensu, 0x1a0, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        } 
                                        else if (app.shop_mode == 8) {
                                            num23 = kakin_item_para[app.menu_csr, 4];
                                            num25 = kakin_item_para[app.menu_csr, 3];
                                            num24 = kakin_dat_cmp(app, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        } 
                                        else if ((app.shop_mode == 0) && (app.have_item_list[app.menu_csr] >= 150)) {
                                            num23 = 1;
                                            num24 = sint_cmp(app, app.scr_hensu, 0x1d5, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        } 
                                        else {
                                            num24 = sint_cmp(app, app.scr_hensu, 0x1d5, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        }
                                    }
                                    snd_req_sub(app, 24, 1);
                                    // The balance compare is only made outside selling. num24
                                    // stays 0 in mode 1 but is never read there, because this
                                    // branch requires shop_mode other than 1.
                                    if (((app.shop_mode != 1) && (num24 >= 0)) && ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0) && ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] * num25)) < num23)) || ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && ((num23 == 0x63) && ((get_have_wep_num(app) + app.shop_buy_num_list[app.menu_csr]) < get_now_wep_have_max(app)))) || ((((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0) && (num23 != 0x63)) && ((app.shop_buy_num_list[app.menu_csr] * num25) < num23)))))
                                    {
                                        app.shop_buy_num_list[app.menu_csr] = (short)(app.shop_buy_num_list[app.menu_csr] + 1);
                                        app.shop_all_price += app.shop_price_list[app.menu_csr];
                                    }
                                    else if ((app.shop_mode == 1) 
                                        && (app.shop_buy_num_list[app.menu_csr] 
                                        < get_have_item_num(app, 
                                        app.shop_item_list[app.menu_csr], 1))) {
                                        app.shop_buy_num_list[app.menu_csr] = (short)(app.shop_buy_num_list[app.menu_csr] + 1);
                                        app.shop_all_price += app
                                            .shop_price_list[
                                                app.menu_csr];
                                    } 
                                    else {
                                        // The wrap takes the row's whole share out of the total
                                        // before zeroing the count, so the total stays equal to
                                        // the sum of price times count over all rows.
                                        app.shop_all_price -=app.shop_buy_num_list[app.menu_csr] * app.shop_price_list[app.menu_csr];
                                        app.shop_buy_num_list[app.menu_csr] = 0;
                                    }
                                } 
                                else if (((app.joyOldOffTrg & 0x4000000L) != 0L) && (app.shop_all_price != 0)) {
                                    snd_req_sub(app, 24, 1);
                                    app.shop_sel_flg = 11;
                                    if (app.shop_mode == 1) {
                                        app.shop_sel_flg = 12;
                                    }
                                    app.selAsk = 0;
                                    app.selGrp = 0;
                                    app.selOdr = 1;
                                }
                            }
                            // From here on, the select key and a confirm from the key bits act on
                            // the current row or the focused group button. This only happens when
                            // the list has rows.
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (num14 != 0)) {
                                if (app.mnuMax > 0)
                                {
                                    // A row press in weapon selling drops group focus, so the
                                    // action falls through to the single-row toggle instead of the
                                    // group buttons.
                                    if ((num14 == 1) && ((app.shop_mode == 1) && (app.shop_sell_type == 0)) && (app.selOdr != 0))
                                    {
                                        app.selOdr = 0;
                                    }

                                    // Group actions run when focus is on the buttons or when a
                                    // group key set num14 to 10. selGrp 1 acts on all rows, and
                                    // selGrp 0 goes to the confirmation.
                                    if (((app.shop_mode == 1) && (app.shop_sell_type == 0)) && ((app.selOdr != 0) || (num14 == 10))) {
                                        if (app.selGrp == 1) {
                                            if (app.mnuMax > 0) {
                                                snd_req_sub(app, 24, 1);
                                                // A result of 0 from all_wep_sell_chk marks every
                                                // sellable row that is still unmarked. Any other
                                                // result clears every row and the total.
                                                if (all_wep_sell_chk(app) == 0) {
                                                    num6 = 0;
                                                    while (num6 < app.mnuMax) {
                                                        if (app.shop_price_list[num6] >= 0) {
                                                            // Rows of 180 or more read their parameter id from
                                                            // 0x73f plus the offset, so 182 reads 0x741. Smaller
                                                            // rows are slot indices, and the id is the high byte
                                                            // of the slot word.
                                                            if (app.have_item_list[num6] >= 180) {
                                                                num5 = app.scr_hensu[0x73f + (app.have_item_list[num6] - 180)];
                                                            } 
                                                            else {
                                                                num5 = (short) ((app.scr_hensu[0x744 + app.have_item_list[num6]] >> 8) & 0xff);
                                                            }
                                                            // Only weapons whose get_wep_param value 14 is 0 can
                                                            // be marked. Rows that are already marked keep their
                                                            // count and are not added twice.
                                                            if ((get_wep_param(app, num5, 14) == 0) 
                                                                && (app.shop_buy_num_list[num6] == 0)) {
                                                                app.shop_buy_num_list[num6] = 1;
                                                                app.shop_all_price += app.shop_price_list[num6];
                                                            }
                                                        }
                                                        num6++;
                                                    }
                                                } 
                                                else {
                                                    num6 = 0;
                                                    while (num6 < app.mnuMax) {
                                                        app.shop_buy_num_list[num6] = 0;
                                                        num6++;
                                                    }
                                                    app.shop_all_price = 0;
                                                }
                                            }

                                        } 
                                        else if ((app.selGrp == 0) 
                                            && (app.shop_all_price > 0)) {
                                            app.shop_sel_flg = 12;
                                            snd_req_sub(app, 24, 1);
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, 
                                                app.selMnu, 2);
                                        }
                                    }
                                    else if (((app.shop_mode == 8) && (app.selOdr != 0)) 
                                        && (((app.selGrp == 1) && 
                                        !app.tap_key_select) || ((app.selGrp 
                                        == 0) && app.tap_key_select))) {
                                        app.joyTrg |= 0x100000000000L;
                                    }
                                    else if (((app.shop_mode == 0) 
                                        && (sint_cmp(app, app.scr_hensu, 0x1d5, 
                                        app.shop_price_list[app.menu_csr]) >= 0)
                                        && ((((item_dat_tbl[
                                                app.shop_item_list[
                                                    app.menu_csr]][0] & 1) 
                                                == 0) && (get_have_item_num(app, 
                                                app.shop_item_list[
                                                    app.menu_csr], 0) < 99)) 
                                                || (((item_dat_tbl[
                                                    app.shop_item_list[
                                                        app.menu_csr]][0] & 
                                                    1) != 0) 
                                                    && (get_have_wep_num(app) 
                                                        < get_now_wep_have_max(app))))) || 
                                            ((app.shop_mode 
                                                == 1) 
                                                && (app.shop_price_list[
                                                    app.menu_csr] >= 0))) {
                                        num6 = 0;
                                        // Weapon rows in mode 1 toggle between 0 and 1 on each
                                        // press, with the price added or removed. A row whose
                                        // value 14 is not 0 ignores the press without sound.
                                        if ((app.shop_mode == 1) 
                                            && (app.shop_sell_type == 0)) {
                                            if (app.have_item_list[
                                                app.menu_csr] 
                                                >= 180) {
                                                num5 = app.scr_hensu[
                                                    0x73f + 
                                                    (app.have_item_list[
                                                        app.menu_csr] 
                                                        - 180)];
                                            } 
                                            else {
                                                num5 = (short)
                                                ((app.scr_hensu[
                                                    0x744 + app.have_item_list[
                                                        app.menu_csr]] >> 8) & 0xff);
                                            }
                                            if (get_wep_param(app, 
                                                num5, 14) == 0) {
                                                snd_req_sub(app, 
                                                    24, 1);
                                                if (app.shop_buy_num_list[
                                                    app.menu_csr] == 0) {
                                                    app
                                                        .shop_buy_num_list[
                                                            app.menu_csr] = 1;
                                                    app
                                                        .shop_all_price += app
                                                            .shop_price_list[
                                                                app
                                                                    .menu_csr];
                                                } 
                                                else {
                                                    app
                                                        .shop_buy_num_list[
                                                            app.menu_csr] = 0;
                                                    app
                                                        .shop_all_price -= app
                                                            .shop_price_list[
                                                                app
                                                                    .menu_csr];
                                                }
                                            }
                                        } 
                                        else {
                                            // The roll starts from this one row. The total is
                                            // overwritten with one unit's price rather than added
                                            // to, and selMnu 1 puts the selector on the quantity
                                            // side.
                                            snd_req_sub(app, 24, 1);
                                            app
                                                .shop_buy_num_list[
                                                    app.menu_csr] = 1;
                                            app
                                                .shop_all_price = app
                                                    .shop_price_list[
                                                        app.menu_csr];
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, 
                                                app.selMnu, 2);
                                            if (app.shop_mode == 0) {
                                                // Mode 0 uses roll step 1. num6 and num5 start at
                                                // one unit and its price, and the loop below finds
                                                // how many units the roll may offer.
                                                app.shop_sel_flg = 1;
                                                num5 = app.shop_all_price;
                                                num6 = app
                                                    .shop_buy_num_list[
                                                        app.menu_csr];
                                                // The loop stops at the first unit that is
                                                // unaffordable or over the limit. Owning 97 of an
                                                // item, the count goes 1 to 2 and stops, since 97 +
                                                // 2 is not below 99. Rows of 150 or more never pass
                                                // num6 == 0, so they stay at 1.
                                                while (true) {
                                                    if ((sint_cmp(
                                                        app, app.scr_hensu, 
                                                        0x1d5, num5 + 
                                                            app.shop_price_list[
                                                                app.menu_csr]) >= 0)
                                                        && ((app.have_item_list[
                                                            app.menu_csr] < 150) || 
                                                            (num6 == 0)) 
                                                        && ((((item_dat_tbl[
                                                            app.shop_item_list[
                                                                    app.menu_csr]][0] & 1) == 0)
                                                            && ((get_have_item_num(app, 
                                                            app.shop_item_list[
                                                                app.menu_csr], 0) + 
                                                                num6) < 99)) 
                                                            || (((item_dat_tbl[
                                                                app.shop_item_list[
                                                                        app.menu_csr]][0] & 1) 
                                                                != 0) 
                                                                && ((get_have_wep_num(app) + 
                                                                    num6) < get_now_wep_have_max(app))))) {
                                                        num6++;
                                                        num5
                                                        +=app
                                                            .shop_price_list[
                                                                app
                                                                    .menu_csr];
                                                    }
                                                    else {
                                                        break;
                                                    }
                                                }

                                                app
                                                    .have_item_list_max2 = 
                                                        (short) num6;
                                            } 
                                            else if (app.shop_mode == 1) {
                                                // Item selling uses roll step 2 and offers up to
                                                // everything owned.
                                                app.shop_sel_flg = 2;
                                                app
                                                    .have_item_list_max2 = 
                                                        (short) 
                                                        get_have_item_num(app, 
                                                            app.shop_item_list[
                                                                app.menu_csr], 1);
                                            }
                                            // Roll entries are filled as 1 to N, which the roll
                                            // step reads back as the count. A maximum of 3 gives
                                            // {1, 2, 3}.
                                            num6 = 0;
                                            while (num6 < app.have_item_list_max2) {
                                                app.have_item_list2[
                                                    num6] = (short) 
                                                    (num6 + 1);
                                                num6++;
                                            }
                                            app.itemIdxSta = 0;
                                            app.itemIdx = 0;
                                            // itemIdx 0 points at the first entry, 1, which
                                            // matches the count of 1 just stored for the row.
                                            dram_roll_init(2, 1, 300, 262, app.have_item_list2, null, null, 300, 60, app.have_item_list_max2, 5, -2, 2);
                                        }
                                    } 
                                    else if ((app.shop_mode == 1) 
                                        && (app.shop_price_list[
                                            app.menu_csr] < 0)) {
                                        // An item sold for a negative price shows a refusal
                                        // dialog. dialogFlg 3 then blocks all shop input until it
                                        // is cleared.
                                        snd_req_sub(app, 24, 1);
                                        app.dialogFlg = 3;
                                        dialog(app, 
                                            "このアイテムは売却できません！");
                                    } 
                                    else if ((app.shop_mode 
                                        == 4) && 
                                        ((sint_get(app, 
                                        app.scr_hensu, 
                                        0x1a0) >= 
                                        app.shop_price_list[
                                            app.menu_csr])) && 
                                        (get_have_item_num(app, 
                                        app.shop_item_list[
                                            app.menu_csr], 
                                            0) < 99)) {
                                        // Mode 4 repeats the mode 0 setup on roll step 4. It reads
                                        // the value at 0x1a0 with sint_get and compares it
                                        // directly, without sint_cmp.
                                        num6 = 0;
                                        app.shop_sel_flg = 4;
                                        snd_req_sub(app, 24, 1);
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, 
                                            app.selMnu, 2);
                                        app.shop_buy_num_list[
                                            app.menu_csr] = 1;
                                        app.shop_all_price = 
                                            app.shop_price_list[
                                                app.menu_csr];
                                        num5 = app.shop_all_price;
                                        num6 = app.shop_buy_num_list[
                                            app.menu_csr];
                                        while (true) {
                                            // The affordability check here is that 0x1a0 is at
                                            // least the running total plus one more price. With
                                            // 100 there and a price of 30, the loop stops at 3
                                            // units, since 4 would need 120.
                                            if ((sint_get(app, 
                                                app.scr_hensu, 
                                                0x1a0) >= num5 + 
                                                    app.shop_price_list[
                                                        app.menu_csr]) 
                                                && ((((item_dat_tbl[
                                                    app.shop_item_list[
                                                            app.menu_csr]][0] & 
                                                    1) == 0) 
                                                    && ((get_have_item_num(app, 
                                                    app.shop_item_list[
                                                        app.menu_csr], 0) + 
                                                        num6) < 99)) 
                                                    || (((item_dat_tbl[
                                                        app.shop_item_list[
                                                            app.menu_csr]][0] 
                                                            & 1) != 0) 
                                                        && ((get_have_wep_num(app) +
                                                        num6) < get_now_wep_have_max(app)))))
                                            {
                                                num6++;
                                                num5 += 
                                                app.shop_price_list[
                                                    app.menu_csr];
                                            }
                                            else {
                                                break;
                                            }
                                        }

                                        app.have_item_list_max2 = 
                                            (short) num6;
                                        num6 = 0;
                                        while (num6 < 
                                            ((int) app.have_item_list_max2)) {
                                            app.have_item_list2[
                                                num6] = (short) 
                                                (num6 + 1);
                                            num6++;
                                        }
                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;
                                        dram_roll_init(2, 1, 300, 262, app.have_item_list2, null, null, 300, 60, app.have_item_list_max2, 5, -2, 2);
                                    } 
                                    else if ((app.shop_mode == 8) 
                                        && ((kakin_dat_get(app) 
                                        >= app.shop_price_list[
                                            app.menu_csr])) && 
                                        (get_have_item_num(app, 
                                        app.shop_item_list[
                                            app.menu_csr], 
                                            0) < kakin_item_para[
                                                app.menu_csr, 
                                                4])) {
                                        // The row is opened only if slot 0x173 is nonzero or the
                                        // cursor falls within the first dimension of
                                        // kakin_item_para.
                                        if (app.scr_hensu[0x173] != 
                                            0 || app.menu_csr 
                                            < kakin_item_para.GetLength(0)) {
                                            app.shop_sel_flg = 8;
                                            snd_req_sub(app, 24, 1);
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, 
                                                app.selMnu, 2);
                                            // The count starts at num13 units here. On the next
                                            // frame the roll step rewrites it as the entry divided
                                            // by num13, which gives 1 bundle.
                                            app.shop_buy_num_list[
                                                app.menu_csr] = (short) 
                                                num13;
                                            app.shop_all_price = 
                                                app.shop_price_list[
                                                    app.menu_csr];
                                            num5 = app.shop_all_price;
                                            num6 = app.shop_buy_num_list[
                                                app.menu_csr];
                                            // Units grow by a whole bundle each pass. With a
                                            // bundle of 5, a limit of 20 and none owned, num6 goes
                                            // 5, 10, 15, 20 and stops, as long as each step is
                                            // affordable.
                                            while (true) {
                                                if ((kakin_dat_cmp(
                                                    app, num5 + 
                                                        app.shop_price_list[
                                                            app.menu_csr]) >= 0) 
                                                    && (get_have_item_num(app, 
                                                    app.shop_item_list[
                                                        app.menu_csr], 0) + 
                                                        num6 < 
                                                    kakin_item_para[
                                                        app.menu_csr, 
                                                        4])) {
                                                    num6 += num13;
                                                    num5 += 
                                                    app.shop_price_list[
                                                        app.menu_csr];
                                                } 
                                                else {
                                                    break;
                                                }
                                            }
                                            // The roll length is in bundles: 20 units at 5 per
                                            // bundle give 4 entries.
                                            app.have_item_list_max2 = 
                                                (short) (num6 / 
                                                num13);
                                            num6 = 0;
                                            while (num6 < 
                                                ((int) app.have_item_list_max2)) {
                                                // Entries are bundle multiples. The example above
                                                // gives 5, 10, 15 and 20, which the roll step
                                                // divides back into bundles.
                                                app.have_item_list2[
                                                    num6] = (short) 
                                                    ((num6 + 
                                                        1) 
                                                        * num13);
                                                num6++;
                                            }
                                            app.itemIdxSta = 0;
                                            app.itemIdx = 0;
                                            dram_roll_init(2, 1, 300, 262, app.have_item_list2, null, null, 300, 60, app.have_item_list_max2, 5, -2, 2);
                                        }
                                    }
                                }
                            } 
                            else if (((app.shop_mode == 1) 
                                && (app.shop_sell_type == 0)) 
                                && ((app.selOdr != 0))) {
                                // In weapon selling with focus on the buttons, the 0x80 and 0x40
                                // bits of joyCnt move selGrp between 0 and 1. Bits 1 and 8 hand
                                // focus back to the rows.
                                if ((app.joyCnt & 0x80L) != 0L) {
                                    if (app.selGrp > 0) {
                                        app.selGrp--;
                                        snd_req_sub(app, 23, 1);
                                    }
                                } 
                                else if ((app.joyCnt & 0x40L) != 0L) {
                                    if (app.selGrp < 1) {
                                        app.selGrp++;
                                        snd_req_sub(app, 23, 1);
                                    }
                                } 
                                else if ((app.joyCnt & 1L) != 0L) {
                                    app.selOdr = 0;
                                    snd_req_sub(app, 23, 1);
                                    // Bit 1 puts the cursor num8 - 2 rows past the page start,
                                    // then steps back by 2 until it is inside the list. Stepping
                                    // by 2 keeps menu_csr % 2. With 6 per page, start 6 and 9
                                    // rows, 10 becomes 8.
                                    app.menu_csr = app.menu_idx_start + (num8 - 2);
                                    while (app.menu_csr >= app.mnuMax) {
                                        app.menu_csr -= 2;
                                    }
                                } 
                                else if ((app.joyCnt & 8L) != 0L) {
                                    app.selOdr = 0;
                                    snd_req_sub(app, 23, 1);
                                    app.menu_csr = app.menu_idx_start;
                                }

                            } 
                            else if ((app.shop_mode == 8) && (app.selOdr != 0)) {
                                // Mode 8 handles button focus the same way for up and for bits 1
                                // and 8.
                                if ((app.joyCnt & 0x80L) != 0L)
                                {
                                    if (app.selGrp > 0) {
                                        app.selGrp--;
                                        snd_req_sub(app, 23, 1);
                                    }
                                } 
                                else if ((app.joyCnt & 0x40L) != 0L)
                                {
                                    if (app.selGrp < 1) {
                                    }
                                } 
                                else if ((app.joyCnt & 1L) != 0L)
                                {
                                    app.selOdr = 0;
                                    snd_req_sub(app, 23, 1);
                                    app.menu_csr = app.menu_idx_start + (num8 - 2);
                                    while (app.menu_csr >= app.mnuMax) {
                                        app.menu_csr -= 2;
                                    }
                                } 
                                else if ((app.joyCnt & 8L) != 0L)
                                {
                                    app.selOdr = 0;
                                    snd_req_sub(app, 23, 1);
                                    app.menu_csr = app.menu_idx_start;
                                }

                            } 
                            else if (app.selOdr != 0) {
                                // Other modes with focus on the buttons only handle bits 1 and 8,
                                // which return focus to the rows.
                                if ((app.joyCnt & 1L) != 0L) {
                                    app.selOdr = 0;
                                    snd_req_sub(app, 23, 1);
                                    app.menu_csr = app.menu_idx_start + (num8 - 2);
                                    while (app.menu_csr >= app.mnuMax) {
                                        app.menu_csr -= 2;
                                    }
                                } 
                                else if ((app.joyCnt & 8L) != 0L) {
                                    app.selOdr = 0;
                                    snd_req_sub(app, 23, 1);
                                    app.menu_csr = app.menu_idx_start;
                                }
                            } 
                            else {
                                // The cursor is saved first, so a press that item_csr_ctrl3 did
                                // not act on can be detected by comparing it afterwards.
                                num2 = app.menu_csr;
                                if (((app.shop_mode == 1) 
                                    && (app.shop_sell_type == 0)) || 
                                    ((app.shop_mode == 0) && (app.scr_hensu[0x1d0] == 1))) {
                                    // Weapon selling, and mode 0 with slot 0x1d0 at 1, use cursor
                                    // control 3. All other lists use 4.
                                    item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                                } 
                                else {
                                    item_csr_ctrl3(app, 4, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                                }

                                if (((app.shop_mode == 1) 
                                    && (app.shop_sell_type == 0))) {
                                    // If a 1 or 8 key bit is held while the cursor did not move,
                                    // focus moves to the group buttons with selGrp 0 and the
                                    // cursor is restored.
                                    if ((app.mnuMax > 0) 
                                        && ((app.joyCnt & 9L) != 0L) 
                                        && (num2 == app.menu_csr)) {
                                        if (num2 == app.menu_csr) {
                                            snd_req_sub(app, 23, 1);
                                        }
                                        app.selOdr = 1;
                                        app.selGrp = 0;
                                        app.menu_csr = num2;
                                    }    
                                } 
                                else if (app.shop_mode == 8) {
                                    if ((app.mnuMax > 0) 
                                        && ((app.joyCnt & 9L) != 0L) 
                                        && (num2 == app.menu_csr)) {
                                        if (num2 == app.menu_csr) {
                                            snd_req_sub(app, 23, 1);
                                        }
                                        app.selOdr = 1;
                                        app.selGrp = 0;
                                        app.menu_csr = num2;
                                    }
                                } 
                                else if (!app.tap_key_select) {
                                    if ((app.mnuMax > 0) 
                                        && ((app.joyCnt & 9L) != 0L) 
                                        && (num2 == app.menu_csr)) {
                                        if (num2 == app.menu_csr) {
                                            snd_req_sub(app, 23, 1);
                                        }
                                        app.selOdr = 1;
                                        app.selGrp = 0;
                                        app.menu_csr = num2;
                                    }
                                } 
                                else if ((num2 == app.menu_csr) 
                                    && app.mnuMax > 0) {
                                    // In tap mode, a press on bit 1 that did not move the cursor
                                    // jumps num8 - 2 rows ahead. It then steps back by 2 until the
                                    // row exists, the same as the focus return.
                                    if ((app.joyCnt & 1L) != 0L) {
                                        snd_req_sub(app, 23, 1);
                                        app.menu_csr = app.menu_csr + 
                                            (num8 - 2);
                                        while (app.menu_csr >= 
                                            app.mnuMax) {
                                            app.menu_csr -= 2;
                                        }
                                    } 
                                    else if ((app.joyCnt & 8L) != 0L) {
                                        snd_req_sub(app, 23, 1);
                                        // Bit 8 jumps to the page start plus menu_csr % 2. With
                                        // start 8 and cursor 13, it lands on 9.
                                        app.menu_csr = app.menu_idx_start + 
                                            (app.menu_csr % 2);
                                    }
                                }
                            }
                        }
                
                        // The page start is saved so the cursor can be shifted by the same amount
                        // menu_flick_ctrl moves it. This runs in every list-step frame, including
                        // after a flick request.
                        num6 = app.menu_idx_start;
                        scrollHeight = menu_flick_ctrl(app, ref app.menu_idx_start, num8);
                        if (scrollHeight != 0)
                        {
                            if (app.menu_flick_jump_idx >= 0)
                            {
                                // A pending jump sets the cursor to the jump index, then to the
                                // jump cursor if one is set. Both are reset to -1 so the jump is
                                // applied only once.
                                app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                                if (app.menu_flick_jump_csr >= 0)
                                {
                                    app.menu_csr = app.menu_flick_jump_csr;
                                }
                                app.menu_flick_jump_idx = -1;
                                app.menu_flick_jump_csr = -1;
                            }
                            else
                            {
                                // Without a jump, the cursor keeps its place on the page. With the
                                // start moving from 0 to 8, cursor 3 becomes 11.
                                app.menu_csr += app.menu_idx_start - num6;
                            }
                            // A partly filled last page can leave the cursor past the end, so it
                            // is pulled back to the last row. With 10 rows, 11 becomes 9.
                            if (app.menu_csr >= app.mnuMax)
                            {
                                app.menu_csr = app.mnuMax - 1;
                            }
                        }
                    }
                }
            }
        }
}
