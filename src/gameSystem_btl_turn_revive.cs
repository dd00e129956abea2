/*
 * Prepares the shared battle state for the actor at btl_act_que_tbl[0], and holds helpers used
 * while actions resolve. btl_data_ini advances turn counters, skill cool-downs and gauges, then
 * clears per-action flags. The helpers draw damage numbers while tracking kept damage and
 * overkill, apply status and parameter changes, check evasion and clear debuffs. q_select runs the
 * three-option menu that revives the party, retries the battle or leaves it. All state lives on
 * the GameLib object and a few static fields. Indices below btl_ply_max are players; the rest are
 * enemies, mapped into btl_emy_no by subtracting btl_ply_max.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
  /// <summary>
  /// Resets per-action state for the actor at btl_act_que_tbl[0]. Order matters: keep_act_chr_idx
  /// still holds the previous actor until it is overwritten further down, and the damage-record and
  /// combo checks above that point rely on this.
  /// </summary>
  private void btl_data_ini(gameSystem.GameLib app)
  {
    // The old value is kept so btl_auto_motion_chg runs only when restoring btl_auto_flg_keep
    // actually changes the auto flag.
    bool btl_auto_flg = app.btl_auto_flg;
    app.btl_auto_flg = app.btl_auto_flg_keep;
    if (btl_auto_flg != app.btl_auto_flg)
      this.btl_auto_motion_chg(app);
    app.trans_action_time = (sbyte) 0;
    app.trans_chg_flg = false;
    app.ret_btl_pha_idx = 0;
    app.skillIdxSta = 0;
    app.moji_time = (short) 0;
    app.btl_moji_flg = 0;
    app.selBtl = (sbyte) 4;
    app.selBtlBk = (sbyte) 3;
    app.other_flg = 0;
    app.btlemyTime = (sbyte) 0;
    app.itemIdx = 0;
    app.itemIdxSta = 0;
    app.nor_atk_num = 1;
    // Turn bookkeeping runs only when bit 4 of the actor's btl_chr_flg is clear. Otherwise the
    // only possible reset is of the combo counters, and only when the actor differs from the
    // previous one.
    if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
    {
      if (!app.bcombo_ply_flg)
      {
        // During combo play or fever mode no turn is counted; only koudou_nyuuryoku_idx and
        // cr_rnd_ofs are reset. With bcombo_ply_flg set, even that happens only when
        // bcombo_ply_flg2 is clear.
        if (!app.btl_fever_mode_flg)
        {
          ++app.btl_chr_turn[app.btl_act_que_tbl[0]];
          // An enemy actor is looked up in btl_emy_no at actor minus btl_ply_max. For example,
          // with btl_ply_max 4, actor 6 reads btl_emy_no[2].
          if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
          {
            if (this.death_cnt_add_mon_no_chk(app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max]) != 0)
            {
              for (int index = app.btl_ply_max; index < app.btl_chr_max; ++index)
              {
                // Each enemy slot with hp at or below zero gets one more death turn.
                // btl_chr_death_turn is indexed from 0 for the first enemy.
                if (app.btl_chr_hp[index] <= 0)
                  ++app.btl_chr_death_turn[index - app.btl_ply_max];
              }
            }
          }
          else
          {
            // The gauge gain is 1 plus whatever soubi_kouka_chk_sub returns for effect 103 on this
            // actor.
            this.tr_gauge_add(app, 1 + this.soubi_kouka_chk_sub(app, app.btl_act_que_tbl[0], 103, 1), app.btl_act_que_tbl[0], 1);
            // Every skill's cool-down on the actor drops by one, never below zero. If the actor's
            // area is below 3, the character in area plus 3 is also cooled. For example, area 1
            // also cools whoever stands in area 4.
            for (int index = 0; index < skill_name_tbl.Length; ++index)
            {
              if (app.skill_cool_time[app.btl_act_que_tbl[0], index] > 0)
                --app.skill_cool_time[app.btl_act_que_tbl[0], index];
              if (app.btl_chr_area[app.btl_act_que_tbl[0]] < 3)
              {
                int area_chr = this.btl_area_chr_get(app, app.btl_chr_area[app.btl_act_que_tbl[0]] + 3);
                // area_chr -1: nobody behind (without the test, skill_cool_time[-1, n] throws)
                if (area_chr != -1 && app.skill_cool_time[area_chr, index] > 0)
                  --app.skill_cool_time[area_chr, index];
              }
            }
          }
          ++app.btl_all_trun;
          // keep_act_chr_idx is still the previous actor here. The best total-damage record is
          // therefore updated only after a player's action, before btl_total_dam2 is zeroed for
          // the next one.
          if ((int) app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2)
            app.btl_high_total_dam2 = app.btl_total_dam2;
          app.btl_total_dam2 = 0L;
          app.koudou_nyuuryoku_idx = 0;
          app.cr_rnd_ofs = 0;
        }
        else
        {
          app.koudou_nyuuryoku_idx = 0;
          app.cr_rnd_ofs = 0;
        }
      }
      else if (!app.bcombo_ply_flg2)
      {
        app.koudou_nyuuryoku_idx = 0;
        app.cr_rnd_ofs = 0;
      }
      // Combo counters are cleared only when neither the combo-count flag nor either combo-play
      // flag keeps a combo alive.
      if (!app.skl_combo_num_flg && !app.bcombo_ply_flg && !app.bcombo_ply_flg2)
        app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = (short) 0;
    }
    else if ((int) app.keep_act_chr_idx != app.btl_act_que_tbl[0] && !app.skl_combo_num_flg && !app.bcombo_ply_flg && !app.bcombo_ply_flg2)
      app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = (short) 0;
    if (app.btl_code_msg_draw_flg)
      this.btl_msg_log_clear(app);
    // This must come after the comparisons above that treat keep_act_chr_idx as the previous
    // actor.
    app.keep_act_chr_idx = (sbyte) app.btl_act_que_tbl[0];
    for (int index = 0; index < 6; ++index)
      app.renkei_atk_clr_flg[index] = false;
    for (int index = 0; index < 4; ++index)
    {
      app.fa_tuika_dam_flg2[index, 0] = false;
      app.fa_tuika_dam_flg2[index, 1] = false;
      app.fa_tuika_dam_flg2[index, 2] = false;
    }
    for (int index1 = 0; index1 < 12; ++index1)
    {
      app.btl_chr_drain_damage[index1] = 0L;
      app.btl_req_wait_time[index1] = 0;
      app.buki_kouka_chk_flg[index1] = false;
      app.tuigeki_chk_flg[index1] = false;
      app.tuigeki_tag_keep[index1] = 0;
    }
    // While a combo is playing, kept damage and overkill counts survive between hits. They are
    // cleared only when both combo flags are clear. Otherwise the animation and text timers are
    // set to 60.
    if (!app.bcombo_ply_flg)
    {
      if (!app.bcombo_ply_flg2)
      {
        for (int index = 0; index < 12; ++index)
        {
          app.dam_keep_tbl[index] = 0L;
          app.over_kill_num[index] = 0;
        }
        app.stan_chk_dam_idx = -1;
      }
      app.btl_auto_flg_chg_chk_flg = false;
      app.subsuteyu_flg = false;
      app.skill_act_flg = false;
      app.skl_death_set_flg = false;
      app.bcombo_num_idx = 0;
    }
    else
    {
      app.btlaniTime = (short) 60;
      app.moji_time = (short) 60;
    }
    app.emy_attack_flg = false;
    app.btl_damage_point = 0L;
    app.battle_efe_idx = -1;
    app.selUse = (sbyte) 0;
    app.damage_wait = 0;
    // shared_data is static, so these resets affect every user of the shared effect and wait
    // values, not just this GameLib.
    shared_data.effect_data_num = 0;
    app.reflect_cnt = (sbyte) 0;
    app.reflect_cnt_keep = (sbyte) 0;
    app.double_atk_death_time = (sbyte) -1;
    app.mov_chk_cnt = (sbyte)(app.efe_chk_cnt = (sbyte) 0);
    app.btl_result_end_cnt = 0;
    app.btl_result_end_cnt_set = false;
    app.btl_shouhi_hp = app.btl_shouhi_ep = (short) 0;
    for (int index = 0; index < 16; ++index)
    {
      app.steal_item_no[index] = -1;
      app.steal_msg[index] = string.Empty;
    }
    app.kibako_idx = 0;
    app.top_tag_idx = -1;
    app.get_bskill_num = -1;
    app.dam_req_num = 0;
    app.dam_req_idx = -1;
    app.steal_msg_idx = app.steal_msg_draw_idx = (sbyte) 0;
    shared_data.wait_ofs = 0;
    app.ref_dam_pt = 0L;
    app.btl_keep_sp = 0;
    app.btl_keep_bp = 0;
    app.stan_button_draw_time = 0;
    app.btl_menu_flg = false;
    app.kaiwa_flg = false;
    app.inferno_flg = false;
    app.d_dnt_chk = false;
    app.esc_win_flg = false;
    app.death_set_flg = false;
    app.non_act_flg = false;
    app.chr_hanten_reset_flg = false;
    app.mahi_sleep_flg = false;
    app.rand_dam_req_flg = false;
    app.dam_limit_flg = false;
    app.dam_ref_flg = false;
    app.non_pos_reset_flg = false;
    app.ran_dam_flg = false;
    app.nor_atk_heel_flg = false;
    app.tag_set_flg = false;
    app.nakama_kougeki_flg = false;
    app.steal_msg_flg = false;
    app.semi_auto_flg = false;
    app.trust_skill_flg = false;
    app.she_hit_flg = false;
    app.jyogai_flg = false;
    app.atk_tuigeki_flg = false;
    shared_data.efe_chr_draw_flg = (sbyte) 0;
    app.now_turn_chr = app.btl_act_que_tbl[0];
    app.item_show_mode = 0;
    if (!app.bcombo_ply_flg && !app.bcombo_ply_flg2)
      app.skl_combo_num_flg = false;
    app.skill_miss_flg = false;
    // The command cursor is set up only for player actors, starting at selBtlBk, which was set to
    // 3 above.
    if (app.btl_act_que_tbl[0] < app.btl_ply_max)
      this.sel_ctrl_sub_init(app, 0, (int) app.selBtlBk, 4, 1, 1);
    if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg)
      this.btl_msg_log_clear(app);
    for (int index = 0; index < 35; ++index)
      shared_data.one_draw_efe_idx[index] = -1;
    app.ply_stat_draw_flg = (sbyte) 1;
    app.dam_ref_cnt = (short) 0;
    app.skill_dam_up_flg = false;
    app.atk_critical_flg = false;
    app.hoshoku_flg = false;
    app.ncall_idx = (short) 0;
    app.btl_counter_use_idx = -1;
    app.btl_emy_sum_damage = 0;
    app.btl_skill_idx_bak = -1;
    app.btl_acm_mov_wait = 0;
    app.death_voi_wait = (sbyte) 0;
    app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
    app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
    app.dam_draw_num = (sbyte) 0;
    app.btl_efe_cam_roll_flg = false;
    app.tag_chg_flg = false;
    app.atk_rot_req_flg = false;
    app.tag_area_draw_wait = (sbyte) 0;
    app.drop_item_msg_idx = 0;
    app.keep_snd_wait = app.keep_atk_wait = (sbyte) 0;
    app.btl_com_pha = (sbyte) 0;
    app.btl_over_kill_max = 0;
    app.btl_damage_max = 0L;
    app.btl_item_use_cnt = 0;
    app.kp_tag_lock_idx = -1;
    app.btl_menu_move_set_time = (sbyte) 0;
    app.voice_req_dat = -1;
    app.voice_req_wait = (sbyte) 0;
    app.ran_critical_flash_wait = (byte) 0;
    app.learning_skill_no = -1;
    app.learning_msg_wait = (sbyte) 0;
    app.moshasu_chg_idx = 0;
    app.moshasu_wait = (sbyte) 0;
    app.tuigeki_tag_keep_idx = 0;
    app.stat_chk_wait = (sbyte) 0;
    app.btl_menu_move_set_flg = false;
    app.dcounter_end_flg = false;
    app.dcounter_chk_flg = false;
    app.hinshi_hit_flg = false;
    // The cached actor and target objects, positions and motion names are static, so they are
    // dropped here before the new action fills them.
    now_act_ply_obj = (GameObject) null;
    now_tag_obj = (GameObject) null;
    del_motion_name = string.Empty;
    now_act_ply_pos = now_tag_pos = now_act_ply_scale = Vector3.zero;
    now_ply_motion_name = string.Empty;
    // From the second counted turn on, voices are released and a full collection is forced. The
    // second Collect reclaims objects whose finalizers ran during WaitForPendingFinalizers.
    // btl_all_trun only grows on the counted-turn path above.
    if (app.btl_all_trun > 1)
    {
      this.btl_voi_all_release();
      System.GC.Collect();
      System.GC.WaitForPendingFinalizers();
      System.GC.Collect();
    }
    app.atk_spd_up_flg = false;
    app.efe_req_wait_chk = false;
    app.two_active_flg = false;
    app.kiri_kouka_set_flg = false;
    app.stat_wep_kouka_chk = false;
    app.blvup_efe_req_flg = false;
    app.tap_key_select = false;
    app.ouen_flg = app.ouen_flg2 = app.ouen_flg3 = false;
    app.fa_tuika_dam_flg[0] = false;
    app.fa_tuika_dam_flg[1] = false;
    app.fa_tuika_dam_flg[2] = false;
    app.fa_tuika_dam_flg[3] = false;
    app.tuigeki_set_flg = false;
    app.btl_hatudou_motion_end_flg = false;
    app.takara_rare_lv_up_flg = false;
  }
  /// <summary>
  /// Returns 0 if any living player stands in an area whose scr_hensu[1211 + area] equals chr, and
  /// 1 otherwise. For example, a player in area 2 with hp above zero and scr_hensu[1213] == chr
  /// gives 0.
  /// </summary>
  private int chr_death_get(gameSystem.GameLib app, int chr)
  {
    int num = 1;
    for (int index = 0; index < app.btl_ply_max; ++index)
    {
      if (app.btl_chr_hp[index] > 0 && app.scr_hensu[1211 + app.btl_chr_area[index]] == chr)
      {
        num = 0;
        break;
      }
    }
    return num;
  }
  /// <summary>
  /// Draws a damage number and returns the amount actually drawn. If dam_flg is 0 the mode is
  /// 22. For players on the overkill path the return is the scaled value, not dam_draw_req's
  /// result.
  /// </summary>
  private long dam_draw_req_sub(
    gameSystem.GameLib app,
    int idx,
    long dam,
    int wait,
    int dam_flg)
  {
    // With dam_flg 0 the mode stays 22; any other value is used as the mode directly.
    int mode = 22;
    if (dam_flg != 0)
      mode = dam_flg;
    // A target that already overkilled first gets a zero entry drawn. The real amount is then
    // drawn 16 later.
    if (app.over_kill_num[idx] != 0 && dam < 0L && (idx >= app.btl_ply_max && app.scr_hensu[478] != 179 &&
      (int) app.btl_emy_no[idx - app.btl_ply_max] != 999 && (int) app.btl_emy_no[idx - app.btl_ply_max] != 999 &&
      (int) app.btl_emy_no[idx - app.btl_ply_max] != 999 && (int) app.btl_emy_no[idx - app.btl_ply_max] != 999 || idx < app.btl_ply_max))
    {
      // The condition is met for a player with overkill and negative damage, or for such an enemy
      // when scr_hensu[478] is not 179 and its btl_emy_no is not 999.
      this.dam_draw_req(app, idx, 0L, 21, 20, wait);
      if (idx < app.btl_ply_max)
      {
        // Player damage is scaled down by 20 for the delayed draw, e.g. -250 becomes -12. A result
        // of 0, as from -15, becomes -1 so something non-zero is still drawn. The dam_draw_req
        // return value is not used on this path.
        dam /= 20L;
        if (dam == 0L)
          dam = -1L;
        this.dam_draw_req(app, idx, dam, 20, 28, wait + 16);
      }
      else
        dam = this.dam_draw_req(app, idx, dam, mode, 28, wait + 16);
    }
    else
      dam = this.dam_draw_req(app, idx, dam, mode, 28, wait);
    // Kept damage is tracked only for enemies, for non-zero drawn damage, when non_death_chk is 0
    // and the mode is outside the listed set. It also requires no overkill yet or negative damage.
    // Damage is negative, so -300 adds 300 to dam_keep_tbl, capped at 99999999.
    if (dam != 0L && this.non_death_chk(app, idx) == 0 && mode != 1 && mode != 27 && mode != 30 && mode != 29 && mode != 28 && mode != 31 && mode != 32 && idx >= app.btl_ply_max && (app.over_kill_num[idx] == 0 || dam < 0L))
    {
      app.dam_keep_tbl[idx] += dam * -1L;
      if (app.dam_keep_tbl[idx] > 99999999L)
        app.dam_keep_tbl[idx] = 99999999L;
      // For enemy number 999 the kept total is held at hp minus 20000 unless kuishibari_chk is
      // set; with hp 50000 it stops at 30000. In mode 8 with no overkill it stops at hp minus 1,
      // so hp 100 with 120 kept becomes 99.
      if (idx >= app.btl_ply_max && (int) app.btl_emy_no[idx - app.btl_ply_max] == 999 && (app.dam_keep_tbl[idx] > (long) (app.btl_chr_hp[idx] - 20000) && !app.kuishibari_chk))
        app.dam_keep_tbl[idx] = (long) (app.btl_chr_hp[idx] - 20000);
      else if (mode == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= (int) app.dam_keep_tbl[idx])
        app.dam_keep_tbl[idx] = (long) (app.btl_chr_hp[idx] - 1);
      // Overkill counts once the kept total reaches hp, except in modes 24 and 8.
      if (app.btl_chr_hp[idx] <= (int) app.dam_keep_tbl[idx] && mode != 24 && mode != 8)
        ++app.over_kill_num[idx];
    }
    return dam;
  }
  /// <summary>
  /// Applies status 10 with chance rnd. Only if that hits do the follow-up statuses (9, 11, 12 and,
  /// in mode 2, 13) run with value 200, each followed by stat_counter_set with dep_val and pro_val
  /// of 3. attack_hit_flg starts false and is set true again at the end whenever status 10 hit,
  /// whatever the follow-up calls left in it.
  /// </summary>
  private void all_stat_set(
    gameSystem.GameLib app,
    int idx,
    int mode,
    int rnd,
    int wait)
  {
    int num = 0;
    int dep_val = 3;
    int pro_val = 3;
    app.attack_hit_flg = false;
    if (mode == 0)
    {
      this.btl_status_set(app, idx, 10, (int) (short) rnd);
      if (app.attack_hit_flg)
      {
        num = 1;
        this.stat_counter_set(app, idx, 2, dep_val, pro_val);
        this.btl_status_set(app, idx, 9, 200);
        this.stat_counter_set(app, idx, 1, dep_val, pro_val);
        this.btl_status_set(app, idx, 11, 200);
        this.stat_counter_set(app, idx, 4, dep_val, pro_val);
        this.btl_status_set(app, idx, 12, 200);
        this.stat_counter_set(app, idx, 6, dep_val, pro_val);
      }
    }
    else if (mode == 1)
    {
      this.btl_status_set(app, idx, 10, (int) (short) rnd);
      if (app.attack_hit_flg)
      {
        num = 1;
        this.stat_counter_set(app, idx, 2, dep_val, pro_val);
        this.btl_status_set(app, idx, 9, 200);
        this.stat_counter_set(app, idx, 1, dep_val, pro_val);
        this.btl_status_set(app, idx, 12, 200);
        this.stat_counter_set(app, idx, 6, dep_val, pro_val);
        // btl_mini_dat_set runs only when btl_esc_flg is set or the target is a player, and only
        // while the btl_chr_flg2 bits in 50331648 are clear.
        if (app.btl_esc_flg || idx < app.btl_ply_max)
        {
          if ((app.btl_chr_flg2[idx] & 50331648) == 0)
            this.btl_mini_dat_set(app, idx, 0);
        }
      }
    }
    else if (mode == 2)
    {
      // Status 8192 is sampled before status 10 is applied. Bit 134217728 is therefore added only
      // if that status was absent before this call.
      bool flag = false;
      if (this.btl_stat_chk(app, idx, 8192) != 0)
        flag = true;
      this.btl_status_set(app, idx, 10, (int) (short) rnd);
      if (app.attack_hit_flg)
      {
        num = 1;
        this.stat_counter_set(app, idx, 2, dep_val, pro_val);
        this.btl_status_set(app, idx, 9, 200);
        this.stat_counter_set(app, idx, 1, dep_val, pro_val);
        this.btl_status_set(app, idx, 12, 200);
        this.stat_counter_set(app, idx, 6, dep_val, pro_val);
        this.btl_status_set(app, idx, 13, 200);
        this.stat_counter_set(app, idx, 32, dep_val, pro_val);
        if (!flag)
          app.btl_chr_flg[idx] |= 134217728;
        this.btl_status_set(app, idx, 11, 200);
        this.stat_counter_set(app, idx, 4, dep_val, pro_val);
        this.efe_pos_set(app, idx, 0);
        // With rnd 200 the roll in para_all_down_set always passes, because srnd % 100 lies
        // between -99 and 99. The reduction also keeps r at -50, since the -25 case excludes rnd
        // 200.
        this.para_all_down_set(app, idx, 50, 200, wait + 48, 0, 0);
      }
    }
    if (num != 1)
      return;
    app.attack_hit_flg = true;
  }
  /// <summary>
  /// Rolls srnd % 100 against rnd; rnd 30 passes on rolls 0 to 29. On success the four parameters
  /// get -dat at wait, +12, +24 and +36. The return value counts the para_chg_dat_set calls that
  /// returned non-zero. attack_hit_flg is set on any passed roll, even if no change took.
  /// </summary>
  private int para_all_down_set(
    gameSystem.GameLib app,
    int idx,
    int dat,
    int rnd,
    int wait,
    int mode,
    int miss_flg = 0)
  {
    int num = 0;
    if (this.srnd(app) % 100 < rnd)
    {
      int r = -50;
      // r is -50 by default, and -25 for an enemy target when btl_esc_flg is clear and rnd is not
      // 200.
      if (!app.btl_esc_flg && idx >= app.btl_ply_max && rnd != 200)
        r = -25;
      int dat1 = dat * -1;
      if (this.para_chg_dat_set(app, idx, dat1, wait, 4, 5, 5, 15, r, miss_flg) != 0)
        ++num;
      if (this.para_chg_dat_set(app, idx, dat1, wait + 12, 5, 5, 5, 16, r, miss_flg) != 0)
        ++num;
      if (this.para_chg_dat_set(app, idx, dat1, wait + 24, 7, 5, 5, 18, r, miss_flg) != 0)
        ++num;
      if (this.para_chg_dat_set(app, idx, dat1, wait + 36, 6, 5, 5, 17, r, miss_flg) != 0)
        ++num;
      app.attack_hit_flg = true;
    }
    return num;
  }
  /// <summary>
  /// Mirrors para_all_down_set without a roll: it adds dat with r 50 and a final argument of 1,
  /// staggered by 12 frames, and ignores the results.
  /// </summary>
  private void para_all_up_set(gameSystem.GameLib app, int idx, int dat, int wait)
  {
    this.para_chg_dat_set(app, idx, dat, wait, 0, 5, 5, 11, 50, 1);
    this.para_chg_dat_set(app, idx, dat, wait + 12, 1, 5, 5, 12, 50, 1);
    this.para_chg_dat_set(app, idx, dat, wait + 24, 2, 5, 5, 13, 50, 1);
    this.para_chg_dat_set(app, idx, dat, wait + 36, 3, 5, 5, 14, 50, 1);
  }
  /// <summary>
  /// Only player slots are cleared; enemy entries of btl_kaihi_flg keep their values.
  /// </summary>
  private void target_kaihi_chk(gameSystem.GameLib app)
  {
    for (int index = 0; index < app.btl_ply_max; ++index)
      app.btl_kaihi_flg[index] = false;
  }
  /// <summary>
  /// Returns 1 when the target counts as evading for command 2, 9 or 1. On the flag or equipment
  /// paths it also plays effect 437 on a player or 440 on an enemy. Otherwise it falls back to
  /// btl_kaihi_flg.
  /// </summary>
  private int ace_shade_chk(gameSystem.GameLib app, int idx, int mode)
  {
    int num = 0;
    if (app.btl_com_dat == 2)
    {
      if ((app.btl_chr_flg[idx] & 17317888) != 0 || this.soubi_kouka_chk_sub(app, idx, 65, 1) != 0)
      {
        num = 1;
        this.efe_pos_set(app, idx, 0);
        if (idx < app.btl_ply_max)
          this.effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx), 0);
        else
          this.effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx), 0);
      }
      else if (app.btl_kaihi_flg[idx])
        num = 1;
    }
    else if (app.btl_com_dat == 9 || app.btl_com_dat == 1)
    {
      if ((app.btl_chr_flg3[idx] & 1048576) != 0 && mode == 0 || app.btl_com_dat == 9 && this.soubi_kouka_chk_sub(app, idx, 126, 1) != 0 && (app.skillIdxSta < 120 || app.skillIdxSta >= 120))
      {
        num = 1;
        this.efe_pos_set(app, idx, 0);
        if (idx < app.btl_ply_max)
          this.effect_request(437, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx), 0);
        else
          this.effect_request(440, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx), 0);
      }
      else if (app.btl_kaihi_flg[idx])
        num = 1;
    }
    // In mode 0, for commands 2 and 9 and skills whose data field 3 is at most 9, a target holding
    // btl_chr_flg3 bit 2097152 returns 1. That bit is cleared from every player, so it is used up
    // by one check.
    if (mode == 0 && (app.btl_com_dat == 2 || app.btl_com_dat == 9) && ((int) this.skill_data_tbl[app.skillIdxSta][3] <= 9 && (app.btl_chr_flg3[idx] & 2097152) != 0))
    {
      for (int index = 0; index < app.btl_ply_max; ++index)
        app.btl_chr_flg3[index] &= -2097153;
      num = 1;
    }
    return num;
  }
  /// <summary>
  /// Negative stat modifiers are raised to zero while positive ones stay, then four status flag
  /// groups are reset through btl_stat_flg_set with an init flag of 1.
  /// </summary>
  private void bad_stat_del(gameSystem.GameLib app, int idx)
  {
    if (app.btl_chr_add_agl[idx] < 0)
      app.btl_chr_add_agl[idx] = 0;
    if (app.btl_chr_add_str[idx] < 0)
      app.btl_chr_add_str[idx] = 0;
    if (app.btl_chr_add_def[idx] < 0)
      app.btl_chr_add_def[idx] = 0;
    if (app.btl_chr_add_mnd[idx] < 0)
      app.btl_chr_add_mnd[idx] = 0;
    int init_flg1 = 1;
    this.btl_stat_flg_set(app, idx, 16, init_flg1);
    int init_flg2 = 1;
    this.btl_stat_flg_set(app, idx, 32, init_flg2);
    int init_flg3 = 1;
    this.btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, init_flg3);
    int init_flg4 = 1;
    this.btl_stat_flg_set(app, idx, 128, init_flg4);
  }
  /// <summary>
  /// Menu for the options 0 revive, 1 retry and 2 leave, indexed by selAsk. Input is read while
  /// efe_draw_flg is 0, and the choice is carried out once bit 128 of efe_draw_flg is set. The menu
  /// is drawn while q_active2 is 0.
  /// </summary>
  private void q_select(gameSystem.GameLib app)
  {
    int num1 = 0;
    if ((int) app.efe_draw_flg == 0)
    {
      // On a released key, choosing the option already selected confirms it (num1 1). Choosing a
      // new one with touch_mode 0 only moves the cursor with a sound (num1 2), which skips
      // confirmation this frame.
      if (((long) app.joyCnt & 1225L) == 0L && ((long) app.joyOldOffTrg & 114688L) != 0L)
      {
        int selAsk = (int) app.selAsk;
        app.selAsk = this.get_sc_key_idx((long) app.joyOldOffTrg & 114688L);
        if (selAsk == (int) app.selAsk)
          num1 = 1;
        else if (touch_mode == 0)
        {
          this.snd_req_sub(app, 23, 1);
          num1 = 2;
        }
        else
          num1 = 1;
      }
      if (num1 != 2)
      {
        if (((long) app.joyTrg & (long) _KEY_DIR_SELECT) != 0L || num1 != 0)
        {
          // Options 1 and 2 always confirm. Option 0 needs item 356, or points plus the pending
          // btl_shouhi_agp_num of at least 120, and neither llboss_death_flg nor scr_flg[73]. The
          // choice is stored as 1 + selAsk, and the consumed key bits are cleared so they do not
          // fire again.
          if ((int) app.selAsk != 0 || (this.get_have_item_num(app, 356, 1) > 0 || this.kakin_dat_get(app) + (int) app.btl_shouhi_agp_num >= 120) && (!app.llboss_death_flg && (int) app.scr_flg[73] == 0))
          {
            this.snd_req_sub(app, 24, 1);
            app.q_active2 = (short) (1 + (int) app.selAsk);
            app.q_selAsk = (sbyte) 1;
            app.joyOldOffTrg &= -49153L;
            app.joyTrg &= -1025L;
            app.not_flip_cnt = (sbyte) 2;
          }
        }
        else if (((long) app.joyCnt & 1L) != 0L)
        {
          this.snd_req_sub(app, 23, 1);
          // The cursor wraps within 0 to 2, so moving up from 0 lands on 2.
          --app.selAsk;
          if ((int) app.selAsk < 0)
            app.selAsk = (sbyte) 2;
        }
        else if (((long) app.joyCnt & 8L) != 0L)
        {
          this.snd_req_sub(app, 23, 1);
          ++app.selAsk;
          if ((int) app.selAsk >= 3)
            app.selAsk = (sbyte) 0;
        }
      }
    }
    else if (((int) app.efe_draw_flg & 128) != 0)
    {
      if ((int) app.selAsk == 1)
      {
        this.btl_end_fbx_mov_reset(app);
        // The pending btl_shouhi_agp_num is committed through kakin_dat_add and zeroed before the
        // retry.
        if ((int) app.btl_shouhi_agp_num != 0)
        {
          this.kakin_dat_add(app, (int) app.btl_shouhi_agp_num, 1);
          this.kakin_point_update(app);
          app.btl_shouhi_agp_num = (sbyte) 0;
        }
        this.btl_retry(app);
      }
      else if ((int) app.selAsk == 0)
      {
        if (this.get_have_item_num(app, 356, 1) > 0 || this.kakin_dat_get(app) + (int) app.btl_shouhi_agp_num >= 120)
        {
          if (!app.llboss_death_flg && (int) app.scr_flg[73] == 0)
          {
            bool btl_auto_flg = app.btl_auto_flg;
            // Setting gamPha 34 and btl_pha 5 returns control to the battle with the party
            // revived.
            app.gamPha = 34;
            app.btl_pha = 5;
            this.btl_end_fbx_mov_reset(app);
            // Gives a double-action actor its second action back unless other_flg bit 16 is
            // set.
            if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 262144) != 0 || app.two_active_flg)
            {
              if (!app.action_two_flg[app.btl_act_que_tbl[0]] && (app.other_flg & 16) == 0)
                app.action_two_flg[app.btl_act_que_tbl[0]] = true;
            }
            // Each leader slot from 0 up to leader_num_get gets btl_chr_flg3 bit 128.
            for (int index = 0; index < this.leader_num_get(app); ++index)
              app.btl_chr_flg3[index] |= 128;
            app.zenmetu_flg = false;
            app.battle_flg = true;
            app.battle_end_flg = false;
            app.scr_flg[38] = (sbyte) 0;
            app.scr_hensu[554] = 99;
            this.btl_msg_log_set(app, "全回復で復活！！", string.Empty, 60);
            // Auto mode is turned off in both the live and the kept flag, and the motion changes
            // only if it had been on.
            app.btl_auto_flg = app.btl_auto_flg_keep = false;
            if (btl_auto_flg != app.btl_auto_flg)
              this.btl_auto_motion_chg(app);
            this.btl_cam_alpha_tra_reset(app, 2);
            // A held item 356 is used first by decrementing scr_flg[651]. Otherwise 120 is charged
            // to the pending amount, so with 300 points a second revive check sees 180.
            if (this.get_have_item_num(app, 356, 1) > 0)
              --app.scr_flg[651];
            else
              app.btl_shouhi_agp_num += (sbyte) -120;
            this.bgm_stop(app);
            this.bgm_req(app, (int) app.keep_bgm_no);
            this.analytics_send_idx_label_num(app, 77, 1L, app.scr_hensu[478]);
            this.analytics_send_idx(app, 72, 1L);
          }
        }
      }
      else
      {
        // Leaving goes to gamPha 5 after an escape-flagged battle, or when scr_hensu[437] is set
        // and scr_hensu[438] is not 2. Otherwise it goes to gamPha 47 after btl_hp_hensu_set.
        if (btl_ad_show_type == 1)
          this.ad_banner_request(app, 0, 0, 0);
        if (app.btl_esc_flg || app.scr_hensu[437] != 0 && app.scr_hensu[438] != 2)
          app.gamPha = 5;
        else
        {
          app.gamPha = 47;
          this.btl_hp_hensu_set(app);
        }
        app.fade_cnt = (sbyte) 5;
        if (app.map_op_del_flg)
        {
          this.image_ptn_set_name_png(app, "set1", 39, null, -1, 25, 120);
          this.image_ptn_set_name_png(app, "set", 45, this.sys02_ptn, 590, 18, 120);
          this.image_ptn_set_name_png(app, "set", 8, null, -1, 12, 120);
          this.app_image_load();
          ply_speed = 1f;
          app.map_op_del_flg = false;
        }
        // The pending point change is committed here too, so it is applied once whichever way the
        // battle is left.
        if ((int) app.btl_shouhi_agp_num != 0)
        {
          this.kakin_dat_add(app, (int) app.btl_shouhi_agp_num, 1);
          this.kakin_point_update(app);
          app.btl_shouhi_agp_num = (sbyte) 0;
        }
      }
      // Retry and leave both discard the battle rewards and combo counters. They also destroy the
      // enemy effect objects and the lboss object, flagging resources for unloading.
      if ((int) app.selAsk != 0)
      {
        app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = (short) 0;
        app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
        app.btl_get_exp = 0;
        app.btl_get_gold = 0;
        app.get_item_cnt = (sbyte) 0;
        for (int index = 0; index < app.btl_chr_max; ++index)
        {
          if (index >= app.btl_ply_max && (UnityEngine.Object) app.btl_efe_obj_id_emy[index - app.btl_ply_max] != (UnityEngine.Object) null)
          {
            UnityEngine.Object.Destroy((UnityEngine.Object) app.btl_efe_obj_id_emy[index - app.btl_ply_max]);
            app.btl_efe_obj_id_emy[index - app.btl_ply_max] = (GameObject) null;
            GSYS.res_unload_req_flg = 1;
          }
        }
        if ((UnityEngine.Object) app.lboss_gokou_id != (UnityEngine.Object) null)
        {
          UnityEngine.Object.Destroy((UnityEngine.Object) app.lboss_gokou_id);
          app.lboss_gokou_id = (GameObject) null;
          GSYS.res_unload_req_flg = 1;
        }
        this.efe_all_reset(0, 0);
      }
      // Clearing efe_draw_flg ensures the chosen option is carried out only once.
      app.efe_draw_flg = (byte) 0;
    }
    if ((int) app.q_active2 == 0)
    {
      this.setFont(0, 26);
      for (int index1 = 0; index1 < 3; ++index1)
      {
        int num2 = 0;
        int idx1 = 128;
        int idx2 = 1;
        this.__setColor(app, 4797220);
        int num3 = idx2;
        // The selected row gets highlight bit 16384, a yellow color and text flag bit 4.
        if (index1 == (int) app.selAsk)
        {
          num2 = 3;
          idx1 |= 16384;
          this.__setColor(app, 16776960);
          this.setHutiColor(app, 0);
          num3 = idx2 | 4;
        }
        // The revive row is greyed out when it cannot be afforded or is blocked, and its text flag
        // bit 4 is removed even when selected.
        if (index1 == 0 && (this.kakin_dat_get(app) + (int) app.btl_shouhi_agp_num < 120 && this.get_have_item_num(app, 356, 1) == 0 || app.llboss_death_flg || (int) app.scr_flg[73] != 0))
        {
          if (index1 == (int) app.selAsk)
            num3 &= -5;
          this.__setColor(app, 10000536);
        }
        app.sys_key_req_hosei_flg = (sbyte) 0;
        // Rows are 82 apart and start at 174 - 7 + 82, so row 1 sits at y 331.
        this.draw_win_cur_area(app, 80, 174 + index1 * 82 - 7 + 82, 800, 65, idx1, num2, 100, 14 + index1);
        app.sys_key_req_hosei_flg = (sbyte) 1;
        // The label table depends on the same escape condition that picks gamPha 5. Entry 3
        // replaces the revive label when item 356 is held.
        if (app.btl_esc_flg || app.scr_hensu[437] != 0 && app.scr_hensu[438] != 2)
        {
          if (this.get_have_item_num(app, 356, 1) > 0 && index1 == 0)
            this.drawString_sub_key(app, this.retry_str[3], 480, 186 + index1 * 82 + 82, num3, 14 + index1);
          else
            this.drawString_sub_key(app, this.retry_str[index1], 480, 186 + index1 * 82 + 82, num3, 14 + index1);
        }
        else if (this.get_have_item_num(app, 356, 1) > 0 && index1 == 0)
          this.drawString_sub_key(app, this.retry_str2[3], 480, 186 + index1 * 82 + 82, num3, 14 + index1);
        else
          this.drawString_sub_key(app, this.retry_str2[index1], 480, 186 + index1 * 82 + 82, num3, 14 + index1);
      }
      // The font goes back to size 20 after the menu was drawn at 26.
      this.setFont(0, 20);
    }
  }
}
