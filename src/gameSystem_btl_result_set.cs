/*
 * Finishes a won battle and sets up the next one. btl_pha_result_ini_set scales experience, gold
 * and skill points by rates, debug multipliers, equipment effects and held items, clamping them at
 * 9,999,999 (skill points 9,999). It then stores them on app, grants dropped weapons and items,
 * and advances per-battle counters that append extra items to getItem. btl_wep_get rolls a
 * weapon's bonus and parameter slots for the inventory or a shop slot. now_monster_set fills
 * now_monster_group_tbl, which btl_mon_name_get and monster_set then read to build names and
 * per-enemy data from set1_022. Other helpers queue effects, look up damage waits and split
 * multi-hit damage. slot_param_mode_rnd_tbl's flags are rewritten on each weapon roll.
 */
using UnityEngine;
using System.Text;
public partial class gameSystem {
    short[][] monster_skill_tbl = { new short[]{ 14, -1, -1, -1, -1 } };	// 0 コウモリ: にらみ (5 つの欄から 1 つ引く)
    /// <summary>
    /// Read by now_monster_set for tbl_idx below 150: entries 0..3 are weighted candidate ids, 4
    /// and 5 the minimum and maximum count, 6 an id whose copies are limited and 7 that limit (-1
    /// disables it). Row 0 gives one or two monsters, each id 2 or 3.
    /// </summary>
    short[][] monster_group_tbl = { new short[]{ 2, 2, 3, 3, 1, 2, -1, -1 } };
    /// <summary>
    /// Indexed by monster id; monster_set and shoukan_mon_set copy the six leading values, and
    /// column 3 also becomes btl_emy_lv.
    /// </summary>
    short[][] monster_dat_tbl2 = { new short[]{ 0, 1, 100, 1, 0, 0 }, new short[]{ 1, 1, 100, 3, 0, 0 }, new short[]{ 0, 1, 100, 1, 0, 0 }, new short[]{ 1, 1, 100, 3, 0, 0 } };
    /// <summary>
    /// Rows hold skill id, effect id, wait offset, and a flag; skl_ran_efe_req passes the wait as
    /// is when the flag is 1 and converts it otherwise.
    /// </summary>
    short[][] ran_efe_draw_tbl;
    short[][] ran_end_efe_draw_tbl;
    /// <summary>
    /// Rows start with a skill id; a -1 in column 1 means the wait is base (column 2) plus step
    /// (column 3) per hit, otherwise columns 1 onward list each hit's wait.
    /// </summary>
    short[][] ran_dam_draw_wait;
    /// <summary>
    /// Percent chances tried in order by btl_wep_get; the first success picks the slot index. The
    /// last entry is 100, so index 3 is reached only after the others fail: 70, 15, 7.5 and 7.5
    /// percent.
    /// </summary>
    int[] slot_rnd_tbl = { 70, 50, 50, 100 };
    /// <summary>
    /// Pairs of cumulative roll threshold and used flag for eight parameter modes. The last
    /// threshold, 80, is the roll range, so each mode covers 10 values and is equally likely.
    /// </summary>
    int[] slot_param_mode_rnd_tbl = { 10, 0, 20, 0, 30, 0, 40, 0, 50, 0, 60, 0, 70, 0, 80, 0 };
    string[] btl_msg_tbl = { "先制攻撃！", "不意をつかれた！", "逃げ出した", "まわりこまれた！" };
    /// <summary>
    /// Applies every gain multiplier in a fixed order with clamps between stages, so each stage
    /// works from already capped values; the results are written back as int before drops and
    /// counters are processed.
    /// </summary>
    void btl_pha_result_ini_set(GameLib app) {
        int i;
        int assume_num;
        int assume_lv;
        int lvloop;
        long exp = app.btl_get_exp;
        long exp_b = app.btl_get_exp_bonus;
        long gold = app.btl_get_gold;
        long gold_b = app.btl_get_gold_bonus;
        long skl_exp = app.btl_get_skill_point;
        long kskl_exp = app.btl_get_skill_point_bonus;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
        app.btl_pha = 19;
        btl_eve_work_init(app);
        // The two rates add, less one: both 1 leaves the value unchanged, 2 and 1 doubles it.
        exp *= ((app.get_exp_late) + (app.get_exp_late2) - 1);
        gold *= ((app.get_gold_late) + (app.get_gold_late2) - 1);
        // Debug flags of 0 change nothing; a flag of 1 doubles the value.
        exp *= (app.debExpFlg + 1);
        skl_exp *= (app.debSklExpFlg + 1);
        gold *= (app.debGldNum + 1);
        if (exp > 9999999L) {
            exp = 9999999L;
        }
        if (gold > 9999999L) {
            gold = 9999999L;
        }
        if (skl_exp > 9999L) {
            skl_exp = 9999L;
        }
        // Half of the base, rounded down, goes to the bonus: base gold 301 adds 150.
        if (app.btl_gold_up_flg) {
            gold_b += gold / 2;
        }
        if (app.btl_sp_up_flg) {
            kskl_exp += skl_exp / 2;
        }
        btl_hp_hensu_set(app);
        // btl_hp_hensu_set runs between stages, and the caps are reapplied after it.
        if (exp > 9999999L) {
            exp = 9999999L;
        }
        if (gold > 9999999L) {
            gold = 9999999L;
        }
        if (exp_b > 9999999L) {
            exp_b = 9999999L;
        }
        if (kskl_exp > 9999L) {
            kskl_exp = 9999L;
        }
        if (gold_b > 9999999L) {
            gold_b = 9999999L;
        }
        // Equipment effects give a percentage of the base as bonus; exp 1000 with a result of 20
        // adds 200. The exp bonus is skipped on 0, the other two on -1.
        long ss_kr = soubi_kouka_chk(app, -1, 42);
        if (ss_kr != 0) {
            exp_b += (exp * ss_kr) / 100;
        }
        ss_kr = soubi_kouka_chk(app, -1, 44);
        if (ss_kr != -1) {
            kskl_exp += (skl_exp * ss_kr) / 100;
        }
        ss_kr = soubi_kouka_chk(app, -1, 43);
        if (ss_kr != -1) {
            gold_b += (gold * ss_kr) / 100;
        }
        if (exp > 9999999L) {
            exp = 9999999L;
        }
        if (gold > 9999999L) {
            gold = 9999999L;
        }
        if (exp_b > 9999999L) {
            exp_b = 9999999L;
        }
        if (kskl_exp > 9999L) {
            kskl_exp = 9999L;
        }
        if (gold_b > 9999999L) {
            gold_b = 9999999L;
        }
        // Each copy held both adds the current bonus again and adds the base once: exp 1000, bonus
        // 200 and one copy give 200 + 200 + 1000 = 1400.
        if (get_have_item_num(app, 348, 1) > 0) {
            exp_b += (exp_b * get_have_item_num(app, 348, 1));
            exp_b += (exp * get_have_item_num(app, 348, 1));
        }
        if (get_have_item_num(app, 349, 1) > 0) {
            kskl_exp += (kskl_exp * get_have_item_num(app, 349, 1));
            kskl_exp += (skl_exp * get_have_item_num(app, 349, 1));
        }
        if (get_have_item_num(app, 350, 1) > 0) {
            gold_b += (gold_b * get_have_item_num(app, 350, 1));
            gold_b += (gold * get_have_item_num(app, 350, 1));
        }
        // Adds a quarter of the bonus and a quarter of the base: gold 1000 and bonus 400 give 400
        // + 100 + 250 = 750.
        if (get_have_item_num(app, 357, 1) > 0) {
            gold_b += (gold_b / 4);
            gold_b += (gold / 4);
        }
        if (exp > 9999999L) {
            exp = 9999999L;
        }
        if (gold > 9999999L) {
            gold = 9999999L;
        }
        if (skl_exp >= 9999L) {
            skl_exp = 9999L;
        }
        if (exp_b > 9999999L) {
            exp_b = 9999999L;
        }
        if (gold_b > 9999999L) {
            gold_b = 9999999L;
        }
        if (kskl_exp >= 9999L) {
            kskl_exp = 9999L;
        }
        // The caps keep every value within int range before these casts.
        app.btl_get_exp = (int) exp;
        app.btl_get_exp_bonus = (int) exp_b;
        app.btl_get_gold = (int) gold;
        app.btl_get_gold_bonus = (int) gold_b;
        app.btl_get_skill_point = (int) skl_exp;
        app.btl_get_skill_point_bonus = (int) kskl_exp;
        // Counts decades: i stops at the first i where exp is below 20 * 10^i, up to 4. Exp 500
        // passes 20 and 200 but not 2000, so i is 2.
        i = 0;
        assume_lv = 10;
        for (; i < 4;) {
            if (exp / (assume_lv * 2) == 0) {
                break;
            }
            i++;
            assume_lv *= 10;
        }
        // Gives 6 for i of 0 or 1, then 22, 54 and 102 for i of 2, 3 and 4.
        app.loop_exp_point = (short) (8 * (i - 1) * i + 6);
        i = 0;
        // Checks each of the six battle positions; -1 marks an empty one. For a member whose value
        // at 555 / 1276 is positive, a negative two-slot value at 907 + id * 2 is raised to 0.
        for (; i < 6;) {
            lvloop = app.scr_hensu[1211 + app.btl_chr_area[i]];
            if (lvloop != -1) {
                if (sint_get2(app, app.scr_hensu, 555 + lvloop, 1276 + lvloop) > 0) {
                    if (sint_get(app, app.scr_hensu, 907 + lvloop * 2) < 0) {
                        sint_set(app, app.scr_hensu, 907 + lvloop * 2, 0);
                    }
                }
            }
            i++;
        }
        i = 0;
        // Ids 100..179 are weapons rolled through btl_wep_get from the enemy level and rarity,
        // with the returned index kept in getWepSetIdx, or -1 when the weapon count is at its
        // maximum. Other ids go through item_chk only while fewer than 99 are held. Negative
        // entries are skipped.
        for (; i < app.get_item_cnt;) {
            if (app.getItem[i] >= 0) {
                if (app.getItem[i] >= 100 && app.getItem[i] < 180) {
                    if (get_have_wep_num(app) < get_now_wep_have_max(app)) {
                        app.getWepSetIdx[i] = (short) btl_wep_get(app, (int) app.getItem[i], (int) app.getItemEmyLv[i], (int) app.getItemRareLv[i]);
                    } else {
                        app.getWepSetIdx[i] = -1;
                    }
                } else {
                    if (get_have_item_num(app, app.getItem[i], 0) < 99) {
                        item_chk(app, app.getItem[i], 1);
                    }
                }
            }
            i++;
        }
        // Base and bonus gold are added separately.
        hen_gold_add(app, app.btl_get_gold);
        hen_gold_add(app, app.btl_get_gold_bonus);
        app.eat_gem_no = 0;
        app.genCnt = 0;
        app.result_phase = 0;
        app.btl_result_flg = true;
        app.btl_result_end_cnt = 0;
        app.btl_result_end_cnt_set = false;
        // A mayose battle runs the counters below three times, so each periodic reward can come up
        // to three times.
        assume_num = 1;
        if (app.mayose_btl_flg) {
            assume_num = 3;
        }
        app.get_radar_item_cnt = 0;
        i = 0;
        for (; i < assume_num;) {
            // Every tenth battle at scr_hensu[1] of 75 or more appends an item. The id is
            // 25 + 0..5, with the last id possible only within the 40 percent
            // branch. getItem needs room for these extra entries.
            if (app.scr_hensu[1] >= 75) {
                app.scr_hensu[1270]++;
                if (app.scr_hensu[1270] >= 10) {
                    if (srnd(app) % 100 < 40) {
                        app.getItem[app.get_item_cnt] = (short) (25 + (srnd(app) % 6));
                    } else {
                        app.getItem[app.get_item_cnt] = (short) (25 + (srnd(app) % 5));
                    }
                    app.scr_hensu[1270] = 0;
                    if (get_have_item_num(app, app.getItem[app.get_item_cnt], 0) < 99) {
                        item_chk(app, app.getItem[app.get_item_cnt], 1);
                    }
                    app.get_item_cnt++;
                }
            }
            // All periodic counters advance only while btl_short_cut_num is below 16.
            if (app.btl_short_cut_num < 16) {
                // Every third counted battle adds 10 points with item 360 held, else 1, refreshes
                // the point total and appends item 347 or 346 to getItem.
                app.sys_save[52]++;
                if (app.sys_save[52] >= 3) {
                    app.sys_save[52] = 0;
                    if (get_have_item_num(app, 360, 1) > 0) {
                        kakin_dat_add(app, 10, 1);
                    } else {
                        kakin_dat_add(app, 1, 1);
                    }
                    kakin_point_update(app);
                    if (get_have_item_num(app, 360, 1) > 0) {
                        app.getItem[app.get_item_cnt++] = (short)347;
                    } else {
                        app.getItem[app.get_item_cnt++] = (short)346;
                    }
                }
                app.sys_save[68]++;
                // The shop's random weapons reroll every 15 battles.
                if (app.sys_save[68] >= 15) {
                    shop_random_wep_reset(app);
                    app.sys_save[68] = 0;
                }
                // From scr_hensu[1] of 30, every sixth counted battle appends item 344.
                if (app.scr_hensu[1] >= 30) {
                    app.sys_save[69]++;
                    if (app.sys_save[69] >= 6) {
                        app.getItem[app.get_item_cnt] = (short)344;
                        app.sys_save[69] = 0;
                        if (get_have_item_num(app, app.getItem[app.get_item_cnt], 0) < 99) {
                            item_chk(app, app.getItem[app.get_item_cnt], 1);
                        }
                        app.get_item_cnt++;
                    }
                }
                // While sys_save[70] is nonzero, btl_admob_cnt cycles through 0..3.
                if (app.sys_save[70] != 0) {
                    app.btl_admob_cnt++;
                    if (app.btl_admob_cnt >= 4) {
                        app.btl_admob_cnt = 0;
                    }
                }
            }
            i++;
        }
        // For each of six entries with a positive id and state 2, a countdown drops by 1 plus
        // effect 221's result. At 0 or below it gains 10, keeping any overshoot, and appends the
        // item for that id: countdown 1 with step 3 becomes 8.
        if (app.btl_short_cut_num < 16) {
            for (i = 0; i < 6; i++) {
                if (app.scr_hensu[3696 + i] > 0 && app.scr_hensu[3690 + i] == 2) {
                    app.scr_hensu[3744 + i] -= (short)(soubi_kouka_chk(app, -1, 221) + 1);
                    if (app.scr_hensu[3744 + i] <= 0) {
                        app.scr_hensu[3744 + i] += 10;
                        app.getItem[app.get_item_cnt] = otomon_radar_item_tbl[app.scr_hensu[3696 + i] - 1];
                        if (get_have_item_num(app, app.getItem[app.get_item_cnt], 0) < 99) {
                            item_chk(app, app.getItem[app.get_item_cnt], 1);
                        }
                        app.get_item_cnt++;
                        app.get_radar_item_cnt++;
                    }
                }
            }
        }
    }
    /// <summary>
    /// With mode 0 the weapon is added to the inventory; otherwise it goes to shop slot -mode - 1,
    /// so mode -1 uses slot 0 and -2 slot 1. Returns the index from the call that stores it. Rank
    /// is half the enemy level: level 7 gives rank 3.
    /// </summary>
    int btl_wep_get(GameLib app, int item_no, int emy_lv, int rare, int mode = 0) {
        int rank = emy_lv / 2;
        int i, n;
        int plus = 0;
        int lv = 10;
        int slot = 0;        
        int gap = 0;
        int plus_w, plus_h, rnd, tbl_n;
        int unique = -1;
        // Clearing both arrays leaves every unfilled parameter pair at zero.
        for (i = 0; i < 4; i++) {
            app.slot_param_mode[i] = 0;
            app.slot_param_lv[i] = 0;
        }
        n = -1;
        // rank stays in 1..50 so the modulo rolls below never divide by zero.
        if (rank > 50) {
            rank = 50;
        } else if (rank == 0) {
            rank = 1;
        }
        // With a 20 percent chance, a bonus of 1..rank is kept only with chance 1/plus,
        // else rerolled. A bonus of 4 survives a quarter of the time, so high values are rare.
        // plus is at least 1 here, so the modulo never divides by zero.
        if ((srnd(app) % 100) < 20) {
            while (true) {
                plus += ((srnd(app) % rank) + 1);
                if ((srnd(app) % plus) <= 0) {
                    break;
                }
                plus = 0;
            }
        }
        // Rarity adds 5 per step after the random bonus: rare 2 adds 10.
        plus += (rare * 5);
        plus_w = slot_rnd_tbl.Length;
        for (i = 0; i < plus_w;) {
            if ((srnd(app) % 100) < slot_rnd_tbl[i]) {
                slot = i;
                break;
            }
            i++;
        }
        // The filled parameter count equals the slot index: index 0 gives gap 4 and no parameters,
        // index 2 gives gap 2 and two parameters.
        if (slot > 0) {
            gap = 4 - slot;
        } else {
            gap = 4;
        }
        // From here slot is 4, so the weapon is stored with four mode/level pairs, and pairs past
        // the filled count keep the zeros set at the start.
        slot = 4;
        // Rarity sets a minimum parameter count: rare 2 with slot index 0 fills two parameters.
        if (4 - gap < rare) {
            gap = 4 - rare;
        }
        // Used flags are cleared on every call, so only this weapon's picks count as taken.
        plus_h = slot_param_mode_rnd_tbl.Length / 2;
        for (n = 0; n < plus_h; n++) {
            slot_param_mode_rnd_tbl[n * 2 + 1] = 0;
        }
        n = -1;
        tbl_n = slot_param_mode_rnd_tbl[slot_param_mode_rnd_tbl.Length - 2];
        // A roll in 0..79 picks the first mode whose threshold exceeds it: 35 picks mode 4. If
        // that mode is already used, i is decremented and the same parameter slot rerolls, so a
        // weapon never gets one mode twice.
        for (i = 0; i < slot - gap;) {
            rnd = (srnd(app) % tbl_n);
            for (n = 0; n < plus_h; n++) {
                if ((rnd < slot_param_mode_rnd_tbl[n * 2]) || unique == n) {
                    unique = -1;
                    if ((slot_param_mode_rnd_tbl[n * 2]  != -1) && (slot_param_mode_rnd_tbl[n * 2 + 1] == 0)) {
                        app.slot_param_mode[i] = (short) (n + 1);
                        // Level is 10 + (1..rank) + 4 per rarity and is kept with chance 1/(lv -
                        // 10). E.g. rank 5, rare 0, roll 3 gives lv 13, kept one time in three.
                        // For modes 11, 20 and 21 it is quartered first (13 becomes
                        // 3) and kept with chance 1/(lv - 1). With rank at least 1 neither divisor
                        // falls below 1.
                        while (true) {
                            lv = 10;
                            lv += ((srnd(app) % rank) + 1);
                            lv += (rare * 4);
                            if ((app.slot_param_mode[i] == 11) ||
                                (app.slot_param_mode[i] == 20) ||
                                (app.slot_param_mode[i] == 21)) {
                                lv /= 4;
                                if ((srnd(app) % (lv-1)) <= 0) {
                                    break;
                                }
                            } else if ((srnd(app) % (lv-10)) <= 0) {
                                break;
                            }
                        }
                        // Levels for modes 11, 20 and 21 are capped at 25, all others at 50.
                        if ((app.slot_param_mode[i] == 11) ||
                            (app.slot_param_mode[i] == 20) ||
                            (app.slot_param_mode[i] == 21)) {
                            if (lv > 25) {
                                lv = 25;
                            }
                        } else {
                            if (lv > 50) {
                                lv = 50;
                            }
                        }
                        app.slot_param_lv[i] = (short) lv;
                        // Marks the mode as used for the rest of this weapon's rolls.
                        slot_param_mode_rnd_tbl[n * 2 + 1] = 1;
                    } else {
                        i--;
                    }
                    break;
                }
            }
            i++;
        }
        if (mode == 0) {
            if (slot == 0) {
                n = add_have_wep_item(app, item_no, 0, new short[] {(short)plus});
            } else if (slot == 1) {
                n = add_have_wep_item(app, item_no, 0, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0]});
            } else if (slot == 2) {
                n = add_have_wep_item(app, item_no, 0, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0], app.slot_param_mode[1], app.slot_param_lv[1]});
            } else if (slot == 3) {
                n = add_have_wep_item(app, item_no, 0, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0], app.slot_param_mode[1], app.slot_param_lv[1], app.slot_param_mode[2], app.slot_param_lv[2]});
            } else if (slot == 4) {
                n = add_have_wep_item(app, item_no, 0, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0], app.slot_param_mode[1], app.slot_param_lv[1], app.slot_param_mode[2], app.slot_param_lv[2], app.slot_param_mode[3], app.slot_param_lv[3]});
            }
        } else {
            if (slot == 0) {
                n = shop_wep_data_set(app, item_no, mode * -1 - 1, new short[] {(short)plus});
            } else if (slot == 1) {
                n = shop_wep_data_set(app, item_no, mode * -1 - 1, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0]});
            } else if (slot == 2) {
                n = shop_wep_data_set(app, item_no, mode * -1 - 1, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0], app.slot_param_mode[1], app.slot_param_lv[1]});
            } else if (slot == 3) {
                n = shop_wep_data_set(app, item_no, mode * -1 - 1, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0], app.slot_param_mode[1], app.slot_param_lv[1], app.slot_param_mode[2], app.slot_param_lv[2]});
            } else if (slot == 4) {
                n = shop_wep_data_set(app, item_no, mode * -1 - 1, new short[] {(short)plus, app.slot_param_mode[0], app.slot_param_lv[0], app.slot_param_mode[1], app.slot_param_lv[1], app.slot_param_mode[2], app.slot_param_lv[2], app.slot_param_mode[3], app.slot_param_lv[3]});
            }
        }
        return n;
    }
    /// <summary>
    /// Clears battle event locks and flags and resets queue character positions; the result setup
    /// calls it before computing gains.
    /// </summary>
    void btl_eve_work_init(GameLib app) {
        app.btl_last_flg = app.btl_tut_flg = 0;
        app.scr_btl_sakusen_lock = 0;
        app.unipar_tenmetu_flg = app.unipar_tenmetu_cnt = 0;
        app.gpst_disp_flg = 0;
        btl_que_chr_pos_ini_init(app);
        app.efe_tame_lock = app.que_irekae_lock = 0;
    }
    /// <summary>
    /// Resets the four wait-condition entries, with -1 labels and index meaning none, and clears
    /// every per-character skill selection to -1.
    /// </summary>
    void btl_wait_jyoken_reset(GameLib app) {
        int i;
        app.scr_btl_wait_idx = -1;
        for (i = 0; i < 4;) {
            app.scr_btl_wait[i] = 0;
            app.scr_btl_wait_chr[i] = 0;
            app.scr_btl_wait_dat[i] = 0;
            app.scr_btl_wait_label[i] = -1;
            i++;
        }
        app.btl_skl_use_select = -1;
        app.btl_chr_no_death = 0;
        app.btl_chr_one_death = 0;
        app.btl_end_chr = -1;
        app.btl_eve_target = -1;
        app.btl_menu_sel_chr = 0;
        for (i = 0; i < 12;) {
            app.toki_btl_skl_use_select[i] = -1;
            i++;
        }
    }
    /// <summary>
    /// Numbers below 210 give 0. From 220, dir is the first empty position (or 6) plus num - 220.
    /// The 210 block then also runs: a position holding member num - 210 replaces dir, and any dir
    /// of 6 or more becomes 0. With three positions filled, 221 gives 4 unless some position holds
    /// member 11; 212 gives the position of member 2, or 0.
    /// </summary>
    int btl_chr_idx_get(GameLib app, int num) {
        int i;
        int dir = 0;
        if (num >= 220) {
            for (i = 0; i < 6; i++) {
                if (app.scr_hensu[1211 + app.btl_chr_area[i]] < 0) {
                    break;
                }
            }
            dir = i + (num - 220);
        }
        if (num >= 210) {
            int top_no = num - 210;
            for (i = 0; i < 6; i++) {
                if (app.scr_hensu[1211 + app.btl_chr_area[i]] == top_no) {
                    dir = (short)i;
                    break;
                }
            }
            if (dir >= 6) {
                dir = 0;
            }
        }
        return dir;
    }
    /// <summary>
    /// Only the first row matching skillIdxSta in each table is used, and effect_set_flg is true
    /// only while these requests are made.
    /// </summary>
    void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num) {
        int i, n;
        // Nothing is queued in auto battle or while sys_save[22] is 0.
        if (!app.btl_auto_flg && (app.sys_save[22] >= 1)) {
            float eff_size = 1.0f;
            // The first entry of btl_act_que_tbl supplies the first position vector; tag supplies
            // the second and picks the effect position.
            int eff_tag = app.btl_act_que_tbl[0];
            app.effect_set_flg = true;
            efe_pos_set(app, tag, 0);
            n = ran_efe_draw_tbl.Length;
            for (i = 0; i < n; i++) {
                if (ran_efe_draw_tbl[i][0] == app.skillIdxSta) {
                    // Effect size is scaled only for skills below 72 or at 120 and
                    // above; others use 1.0.
                    if ((app.skillIdxSta < 72) || (app.skillIdxSta >= 120)) {
                        eff_size = btl_efe_size_get(app, tag);
                    }
                    if (ran_efe_draw_tbl[i][3] == 1) {
                        app.battle_efe_idx = (short) effect_request(ran_efe_draw_tbl[i][1],
                                                                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                                                                    tag + 1, wait - ran_efe_draw_tbl[i][2] , eff_size,
                                                                    tag_pos_vec_get(app, eff_tag),
                                                                    tag_pos_vec_get(app, tag), 0);
                        sub_chr_effect_req_chk(app, ran_efe_draw_tbl[i][1], eff_tag, tag,
                                               wait - ran_efe_draw_tbl[i][2], 0, 1);
                    } else {
                        // Unflagged rows convert the wait by 100/60 and negate it: a wait of 30
                        // becomes -50.
                        app.battle_efe_idx = (short) effect_request(ran_efe_draw_tbl[i][1],
                                                                    app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                                                                    tag + 1, (wait - ran_efe_draw_tbl[i][2]) * 100 / 60 * -1, eff_size,
                                                                    tag_pos_vec_get(app, eff_tag),
                                                                    tag_pos_vec_get(app, tag), 0);
                        sub_chr_effect_req_chk(app, ran_efe_draw_tbl[i][1], eff_tag, tag,
                                               (wait - ran_efe_draw_tbl[i][2]) * 100 / 60 * -1, 0, 1);
                    }
                    break;
                }
            }
            // The end effect plays only on the last hit, after the normal wait plus its own
            // offset, and its size always comes from btl_efe_size_get.
            if (max_atk_num - 1 == atk_num) {
                n = ran_end_efe_draw_tbl.Length;
                for (i = 0; i < n; i++) {
                    if (ran_end_efe_draw_tbl[i][0] == app.skillIdxSta) {
                        if (ran_end_efe_draw_tbl[i][3] == 1) {
                            app.battle_efe_idx = (short) effect_request(ran_end_efe_draw_tbl[i][1],
                                                                        app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                                                                        tag + 1, wait + ran_end_efe_draw_tbl[i][2], btl_efe_size_get(app, tag),
                                                                        tag_pos_vec_get(app, eff_tag),
                                                                        tag_pos_vec_get(app, tag), 0);
                            sub_chr_effect_req_chk(app, ran_end_efe_draw_tbl[i][1], eff_tag, tag,
                                                   wait + ran_end_efe_draw_tbl[i][2], 0, 1);
                        } else {
                            app.battle_efe_idx = (short) effect_request(ran_end_efe_draw_tbl[i][1],
                                                                        app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                                                                        tag + 1, (wait + ran_end_efe_draw_tbl[i][2]) * 100 / 60 * -1, btl_efe_size_get(app, tag),
                                                                        tag_pos_vec_get(app, eff_tag),
                                                                        tag_pos_vec_get(app, tag), 0);
                            sub_chr_effect_req_chk(app, ran_end_efe_draw_tbl[i][1], eff_tag, tag,
                                                   (wait + ran_end_efe_draw_tbl[i][2]) * 100 / 60 * -1, 0, 1);
                        }
                        break;
                    }
                }
            }
            app.effect_set_flg = false;
        }
    }
    /// <summary>
    /// A stepped row {skill, -1, 10, 4} gives 10 + 4 * 2 = 18 plus wait_ofs for wait_idx 2. A
    /// listed row returns column 1 + wait_idx plus wait_ofs, or 0 without the offset when the list
    /// is too short. Unknown skills return 0.
    /// </summary>
    int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max) {
        int i, n;
        int ret = 0;
        n = ran_dam_draw_wait.Length;
        for (i = 0; i < n; i++) {
            if (ran_dam_draw_wait[i][0] == skl_idx) {
                if (ran_dam_draw_wait[i][1] == -1) {
                    return (ran_dam_draw_wait[i][2] + ran_dam_draw_wait[i][3] * wait_idx)  + shared_data.wait_ofs;
                } else {
                    if (ran_dam_draw_wait[i].Length <= (1 + wait_idx)) {
                        return 0;
                    }
                    return ran_dam_draw_wait[i][1 + wait_idx] + shared_data.wait_ofs;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Returns 1 when equipment effect 94 applies to idx, or when idx is on the player side and
    /// scr_hensu[478] is 178; else 0.
    /// </summary>
    int non_death_chk(GameLib app, int idx) {
        int ret = 0;
        if (soubi_kouka_chk_sub(app, idx , 94, 1) != 0 ||
            ((idx < app.btl_ply_max) && (app.scr_hensu[478] == 178))) {
            ret = 1;
        }
        return ret;
    }
    /// <summary>
    /// Splits dam over max hits: mode 0 gives each hit half, others divide by max, with at least 1
    /// unless dam is 0 or dam_non_hendou is set. 100 over 3 hits gives 50 each in mode 0 and 33
    /// each otherwise. Hits are two frames apart. With flg 99 no damage is applied,
    /// all_damage_point is kept, and only keep_snd_wait is set.
    /// </summary>
    void plu_hit_dam_set(GameLib app, int idx, long dam, int wait, int max, int mode, int use_idx, int flg) {
        int i;
        long org_dam = dam;
        if(flg != 99) {
            app.all_damage_point = 0;
        }
        for (i = 0; i < max; i++) {
            if(flg != 99) {
                dam = org_dam;
                if ((org_dam != 0) && (app.dam_non_hendou == false)) {
                    if (mode == 0) {
                        dam >>= 1;
                    } else {
                        dam /= max;
                    }
                    if (dam <= 0) {
                        dam = 1;
                    }
                }
                // A -1 defence value without flg 6 or effect 112 voids the hit with a
                // 50 percent chance.
                if ((app.btl_chr_def[idx] ==  -1) && (flg != 6) && (
                        soubi_kouka_chk(app, idx, 112 ) == 0) && ((srnd(app) % 100) < 50)) {
                    dam = 0;
                }
                // The helper takes and returns negative amounts, so the result is negated before
                // it is added to the running total.
                dam = dam_draw_req_sub(app, idx, dam * -1, wait + (i << 1), flg);
                app.all_damage_point += (dam * -1);
                // Only hits with nonzero damage add to the combo count.
                if(dam != 0) {
                    skl_combo_num_add(app, use_idx);
                }
                // The draw position cycles through 0..6 so consecutive numbers are spread out.
                app.dam_draw_position ++;
                if (app.dam_draw_position >= 7) {
                    app.dam_draw_position = 0;
                }
            }
        }
        if(flg != 99) {
            // Stores the last hit's wait, wait + 2 * (max - 1).
            app.keep_atk_wait = (sbyte) (wait + ((i - 1) << 1));
        }
        else {
            app.keep_snd_wait = (sbyte) (wait + ((i - 1) << 1));
        }
    }
    void chr_non_draw_req(GameLib app, int skl_no, int chr_no) {
    }
    void dam_sound_req(GameLib app, int skl_idx, int num, int wait) {
    }
    void one_btl_mon_name_get(GameLib app, int tbl_idx, StringBuilder name) {
        name.Append(get_pname_chg(app, monster_name_tbl[tbl_idx]));
    }
    /// <summary>
    /// Names are packed from index 0 in slot order with empty slots skipped, so btl_mon_name[p]
    /// need not match group slot p; entries past the last name are left as they were.
    /// </summary>
    void btl_mon_name_get(GameLib app, int tbl_idx) {
        int i, p, idx;
        StringBuilder temp = new StringBuilder();
        p = 0;
        for (i = 0; i < 4; i++) {
            idx = app.now_monster_group_tbl[i];
            if (idx >= 0) {
                temp.Length = 0;
                one_btl_mon_name_get(app, idx, temp);
                app.btl_mon_name[p] = temp.ToString();
                p++;
            }
        }
    }
    /// <summary>
    /// Copies the first max skill ids of the row; max may not exceed the row length of 5.
    /// </summary>
    void monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max) {
        int i;
        int sall = skill_name_tbl.Length;
        for (i = 0; i < max;) {
            app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
            // Ids beyond the skill name table are replaced by 120.
            if (app.btl_emy_skill[chr_idx][i] >= sall) {
                app.btl_emy_skill[chr_idx][i] =  120;
            }
            i++;
        }
    }
    /// <summary>
    /// Chest and rock chances start at 10 and 12 percent and rise by equipment effects 90 and 91.
    /// Slots are filled in order: rolled monsters, then a bonus chest, chests and rocks, each stage
    /// only while fewer than four slots and four distinct ids are used.
    /// </summary>
    void now_monster_set(GameLib app, int tbl_idx) {
        int i, w, r, n, zone, red, blue, white, dup, dud;
        sbyte zcnt = 0;
        short bai_ray = 10;
        short bai_sci = 12;
        int keibai = 0;
        int max_keibai = 4;
        bai_ray += (short) soubi_kouka_chk(app, -1, 90);
        bai_sci += (short) soubi_kouka_chk(app, -1, 91);
        if ((app.scr_hensu[478] == 99) || (app.scr_hensu[478] == 99)) {
            bai_ray = 100;
        } else if ((app.scr_hensu[478] == 99) || (app.scr_hensu[478] == 99)) {
            bai_sci = 100;
        }
        // mst_no_keep_tbl collects distinct ids and zcnt counts them.
        for (i = 0; i < 4; i++) {
            app.mst_no_keep_tbl[i] = 0;
        }
        for (i = 0; i < 4; i++) {
            app.now_monster_group_tbl[i] = -1;
            app.mon_set_area_tbl[i] = -1;
        }
        red = 0;
        if (tbl_idx < 150) {
            // Count is uniform between columns 4 and 5: 1 and 2 give srnd % 2 + 1.
            if (monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4]) {
                w = monster_group_tbl[tbl_idx][5];
            } else {
                w = (srnd(app) % ((monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4] + 1))) + monster_group_tbl[tbl_idx][4];
            }
            // dup is the limited id and blue counts its accepted copies; at the column 7 limit
            // further draws of it are retried.
            dup = monster_group_tbl[tbl_idx][6];
            dud = 0;
            blue = 0;
            for (i = 0; i < w;) {
                // Rolls below 40, 66 and 90 pick candidates 0..2, and the rest pick 3. A
                // -1 candidate, or the limited id once its limit is reached, rerolls the same
                // slot.
                n = (srnd(app) % 100);
                if (n < 40) {
                    app.now_monster_group_tbl[i + red] = monster_group_tbl[tbl_idx][0];
                } else if (n < 66) {
                    app.now_monster_group_tbl[i + red] = monster_group_tbl[tbl_idx][1];
                } else if (n < 90) {
                    app.now_monster_group_tbl[i + red] = monster_group_tbl[tbl_idx][2];
                } else {
                    app.now_monster_group_tbl[i + red] = monster_group_tbl[tbl_idx][3];
                }
                if (app.now_monster_group_tbl[i + red] != -1) {
                    if ((dup != -1) && (monster_group_tbl[tbl_idx][7] != -1)
                        && (dup == app.now_monster_group_tbl[i + red])) {
                        if (blue < monster_group_tbl[tbl_idx][7]) {
                            r = 0;
                            for (; r < 4; r++) {
                                if (app.mst_no_keep_tbl[r] == app.now_monster_group_tbl[i + red]) {
                                    break;
                                }
                            }
                            if (r == 4) {
                                app.mst_no_keep_tbl[zcnt++] = app.now_monster_group_tbl[i + red];
                            }
                            blue++;
                            i++;
                        }
                    } else {
                        r = 0;
                        for (; r < 4; r++) {
                            if (app.mst_no_keep_tbl[r] == app.now_monster_group_tbl[i + red]) {
                                break;
                            }
                        }
                        if (r == 4) {
                            app.mst_no_keep_tbl[zcnt++] = app.now_monster_group_tbl[i + red];
                        }
                        i++;
                    }
                }
                // Every pass counts, accepted or not; after 200 the slot is filled with 30
                // and filling stops.
                dud++;
                if (dud > 200) {
                    app.now_monster_group_tbl[i + red] = 30;
                    i++;
                    break;
                }
            }
            // Extra objects need more than one monster already placed, unless chest chance is 100
            // or more. A bonus chest, id 29, needs the escape flag, scr_hensu[1] of 75 or more and
            // a nonzero bonus_kibako_chk.
            if ((i < 4) && (zcnt < 4)) {
                if ((i > 1) || (bai_ray >= 100)) {
                    if (app.btl_esc_flg && (app.scr_hensu[1] >= 75)) {
                        w = bonus_kibako_chk(app);
                        if (w != 0) {
                            app.now_monster_group_tbl[i + red] = 29;
                            i++;
                            zcnt++;
                            keibai++;
                        }
                    }
                }
            }
            if ((i < 4) && (zcnt < 4)) {
                if ((i > 1) || (bai_ray >= 100)) {
                    w = haichi_kibako_idx(app);
                    // Each of emy_takara_num tries places a chest with bai_ray percent chance; a
                    // negative index places none, and i < 4 keeps the table in range.
                    for (r = 0; r < app.emy_takara_num; r++) {
                        if ((srnd(app) % 100) < bai_ray) {
                            dud = w;
                            if (w >= 0 && i < 4) {
                                for (n = 0; n < w; n++) {
                                    // Starting at index w, each step down happens with a 25
                                    // percent chance, never below 0. Chest ids are 157 + index,
                                    // plus 6 with a 25 percent chance; e.g. w 3 usually
                                    // gives 160.
                                    if ((srnd(app) % 100) < 75 || dud == 0) {
                                        break;
                                    }
                                    dud--;
                                }
                                dud += 157;
                                if ((srnd(app) % 100) < 25) {
                                    dud += 6;
                                }
                                app.now_monster_group_tbl[i + red] = (short) dud;
                                i++;
                                zcnt++;
                                keibai++;
                            }
                        }
                    }
                }
            }
            if ((i < 4) && (zcnt < 4)) {
                if ((i > 1) || (bai_sci >= 100)) {
                    w = haichi_iwa_idx(app);
                    for (r = 0; r < app.emy_iwa_num; r++) {
                        // Rock tries also stop once keibai reaches four objects; chest tries have
                        // no such limit.
                        if ((srnd(app) % 100) < bai_sci && keibai < max_keibai) {
                            dud = w;
                            if (w >= 0 && i < 4) {
                                for (n = 0; n < w; n++) {
                                    if ((srnd(app) % 100) < 75 || dud == 0) {
                                        break;
                                    }
                                    dud--;
                                }
                                // Rock ids are 169 plus the stepped index, with no +6 variant.
                                dud += 169;
                                app.now_monster_group_tbl[i + red] = (short) dud;
                                i++;
                                zcnt++;
                                keibai++;
                            }
                        }
                    }
                }
            }
        }
        else {
            // Fixed groups copy their row whole, so such a row may hold at most four ids.
            w = monster_group_tbl[tbl_idx].Length;
            for (i = 0; i < w;) {
                app.now_monster_group_tbl[i + red] = monster_group_tbl[tbl_idx][i];
                i++;
            }
        }
    }
    /// <summary>
    /// Reads set1_022 into any_buff. Bytes 0..1 and 2..3 are little-endian 16-bit header values,
    /// the second being the count of 32-bit values per monster. Value i of monster n is a
    /// little-endian int at 4 + (n * max2 + i) * 4: n 1, max2 10, i 0 reads offset 44. These follow
    /// the six table values in monster_dat_tbl_uni.
    /// </summary>
    void shoukan_mon_set(GameLib app, int mon_no) {
        string name = string.Format("set1_{0:D3}", 22);
        int n;
        int w = file_read(name, app.any_buff, 0, (512 * 1024));
        int max = ((app.any_buff[1] & 0x00FF) << 8) | (app.any_buff[0] & 0x00FF);
        int max2 = ((app.any_buff[3] & 0x00FF) << 8) | (app.any_buff[2] & 0x00FF);
        n = mon_no;
        int i, n2;
        for (i = 0; i <= 5; i++) {
            app.monster_dat_tbl_uni[i] = monster_dat_tbl2[n][i];
        }
        for (i = 0; i < max2; i++) {
            n2 = 4 + ((n * max2) + i) * 4;
            app.monster_dat_tbl_uni[6 + i] = ((app.any_buff[n2 + 3] & 0x00FF) << 24) | ((app.any_buff[n2 + 2] & 0x00FF) << 16) | ((app.any_buff[n2 + 1] & 0x00FF) << 8) | (app.any_buff[n2] & 0x00FF);
        }
    }
    /// <summary>
    /// Same layout as shoukan_mon_set, applied to each occupied group slot; rows are packed in
    /// order, so monster_dat_tbl index counts occupied slots, not group slot positions. w is reused
    /// as the loop index after the read.
    /// </summary>
    void monster_set(GameLib app, int tbl_idx) {
        int i, n, n2, w, max, max2, monster_cnt;
        string name = string.Format("set1_{0:D3}", 22);
        w = file_read(name, app.any_buff, 0, (512 * 1024));
        max = ((app.any_buff[1] & 0x00FF) << 8) | (app.any_buff[0] & 0x00FF);
        max2 = ((app.any_buff[3] & 0x00FF) << 8) | (app.any_buff[2] & 0x00FF);
        monster_cnt = 0;
        for (i = 0; i < 4; i++) {
            n = app.now_monster_group_tbl[i];
            if (n >= 0) {
                for (w = 0; w <= 5; w++) {
                    app.monster_dat_tbl[monster_cnt][w] = monster_dat_tbl2[n][w];
                }
                app.btl_emy_lv[monster_cnt] = monster_dat_tbl2[n][3];
                for (w = 0; w < max2; w++) {
                    n2 = 4 + ((n * max2) + w) * 4;
                    app.monster_dat_tbl[monster_cnt][6 + w] =
                        ((app.any_buff[n2 + 3] & 0x00FF) << 24) | ((app.any_buff[n2 + 2] & 0x00FF) << 16) |
                        ((app.any_buff[n2 + 1] & 0x00FF) << 8) | (app.any_buff[n2] & 0x00FF);
                }
                monster_cnt++;
            }
        }
    }
    /// <summary>
    /// Logs the message for sp_idx 0..3 after get_pname_chg, with an empty first argument.
    /// </summary>
    void btl_msg_set(GameLib app, int sp_idx, int time) {
        btl_msg_log_set(app, string.Empty, get_pname_chg(app, btl_msg_tbl[sp_idx]), time);
    }
    int reflect_chk(GameLib app, int idx) {
        int ret = 0;
        if (((app.btl_com_dat == 2) && ((skill_data_tbl[app.skillIdxSta][9] == 41) || (skill_data_tbl[app.skillIdxSta][9] == 135)))
            || ((app.skillIdxSta >= 72) && (app.skillIdxSta < 104))) {
            return ret;
        }
        return ret;
    }
}
