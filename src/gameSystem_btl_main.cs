/*
 * Runs the battle state machine one frame at a time: btl_main dispatches on app.btl_pha, and each
 * phase handler moves it on. A battle goes from 0 (start) to 28 (opening message) to 5, where
 * btl_pha_next checks for a winner and picks the next actor. Enemies, auto play and stored actions
 * go straight into an action. A player's own turn goes through 2 (commands), optionally 8/9
 * (menus), then 6/7 (targets). Actions play in 4, wait in 32, then call btl_act_end. Handlers read
 * the current actor from btl_act_que_tbl[0], and bit 4 of btl_chr_flg marks a stored skill or
 * companion action that btl_pha_next runs later.
 */
using UnityEngine;

public partial class gameSystem
{
	// コマンドボタンのキー番号 (btl_cock_draw の b_array と同じ並び)
	//  0:通常 1:左列(逃走/防御/オート) 2:主人公 3:おとも
	const int BTL_KEY_SPEED		= 26;	// 58 戦闘スピード
	const int BTL_KEY_ATTACK	= 14;	// 66 通常攻撃
	const int BTL_KEY_SKILL		= 15;	// 61 物理スキル
	const int BTL_KEY_MAGIC		= 16;	// 65 魔法スキル
	const int BTL_KEY_ITEM		= 17;	// 63 アイテム
	const int BTL_KEY_ESCAPE	= 18;	// 67 逃走
	const int BTL_KEY_GUARD		= 23;	// 74 防御
	const int BTL_KEY_AUTO		= 27;	// 73 オート
	const int BTL_KEY_ENGO		= 28;	// 88 援護 (おとも)

	// 行動後のダメージ表示待ち (btl_pha 32)
	int btl_dam_wait_cnt;
	// 勝敗確定後の待ち
	int btl_end_wait_cnt;

	/// <summary>
	/// 戦闘開始 (btl_pha 0)
	/// </summary>
	void btl_pha_start(GameLib app)
	{
		// Clears the end, wipe-out and result flags and both wait counters left from any previous
		// battle, because btl_end_chk and btl_pha_result test them.
		app.btl_end_flg = false;
		app.result_start_flg = false;
		app.zenmetu_flg = false;
		app.battle_flg = true;
		app.battle_end_flg = false;
		app.act_chr_flg = false;
		btl_dam_wait_cnt = 0;
		btl_end_wait_cnt = 0;
		// 経験値・お金の倍率 (等倍)
		app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		// 先制・不意打ちの表示が終わってから行動順へ
		app.btl_pha = 28;
	}

	/// <summary>
	/// 勝敗チェック 戻り値 0:続行 1:決着
	/// </summary>
	int btl_end_chk(GameLib app)
	{
		int i;
		int ply_live = 0;
		int emy_live = 0;

		// Only front-row players (area 0-2) count toward survival; a living back-row companion
		// does not keep the party alive.
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_area[i] < 3 && app.btl_chr_hp[i] > 0)
			{
				ply_live++;
			}
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				emy_live++;
			}
		}
		// Enemies are checked first, so if both sides reach 0 HP in the same check the battle
		// counts as a win.
		if (emy_live == 0)
		{
			// 敵全滅 → 勝利
			app.btl_end_flg = true;
			app.zenmetu_flg = false;
			app.battle_end_flg = true;
			btl_end_wait_cnt = 0;
			// お金の取得は btl_pha_result_ini_set が行う
			btl_pha_result_ini_set(app);
			// 経験値の配分 (レベルアップはリザルト画面で反映)
			for (i = 0; i < app.btl_ply_max; i++)
			{
				// Resets the four level-up counter rows and animation rows for every player, back
				// row included, before experience is added.
				app.lvup_cnt[0][i] = app.lvup_cnt[1][i] = app.lvup_cnt[2][i] = app.lvup_cnt[3][i] = 0;
				app.lvup_ani[0][i] = app.lvup_ani[1][i] = app.lvup_ani[2][i] = app.lvup_ani[3][i] = 0;
				app.btl_chr_flg[i] &= ~16777216;
				// Each player receives the full btl_get_exp plus btl_get_exp_bonus; the amount is
				// not divided among them.
				exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
			}
			app.btlaniTime = 0;
			return 1;
		}
		if (ply_live == 0)
		{
			// 味方全滅 → ゲームオーバー
			app.zenmetu_flg = true;
			app.btl_end_flg = true;
			app.battle_end_flg = true;
			btl_msg_log_set(app, "全滅してしまった・・・", string.Empty, 60);
			// Phase 0x11 in btl_main counts this down, so the game-over step follows after 60
			// frames unless KEY_DIR_5 is pressed.
			btl_end_wait_cnt = 60;
			app.btl_pha = 0x11;
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// 次の行動キャラを決める (btl_pha 5)
	/// </summary>
	void btl_pha_next(GameLib app)
	{
		int idx;

		// メッセージ表示中は待つ
		if (app.moji_time > 0 && (app.btl_moji_flg & 0x00020400) != 0)
		{
			// The phase stays 5 and this check runs again next frame.
			return;
		}
		// ゲームオーバーから復活した (q_select が全滅フラグを下ろして btl_pha 5 に戻す)
		if (app.btl_end_flg && !app.zenmetu_flg && !app.battle_end_flg)
		{
			btl_zenmetu_revival(app);
		}
		if (btl_end_chk(app) != 0)
		{
			return;
		}
		// 主の行動の後はおともが覚えた行動 (btl_otomo_input_end)、おともの行動の後は行動順の先頭を主に戻す
		idx = app.btl_act_que_tbl[0];
		// A back-row player at the head has just acted as a companion, so its main character takes
		// the head again.
		if (idx < app.btl_ply_max && app.btl_chr_area[idx] >= 3)
		{
			app.btl_act_que_tbl[0] = (short)btl_main_chr_get(app, idx);
		}
		else if (idx < app.btl_ply_max && app.btl_chr_area[idx] < 3 && app.scr_hensu[1211 + app.btl_chr_area[idx] + 3] != -1 && (app.btl_chr_flg[btl_sub_chr_get(app, idx)] & 4) != 0)
		{
			// This front-row player's companion holds a stored action (bit 4). The companion takes
			// the head and acts now: with its stored skill if there is one, otherwise with a
			// normal attack at the saved target.
			idx = btl_sub_chr_get(app, idx);
			app.btl_act_que_tbl[0] = (short)idx;
			btl_data_ini(app);
			if (app.btl_chr_skill[idx] >= 0)
			{
				btl_ply_skill_exec(app, idx);
				return;
			}
			app.btl_chr_flg[idx] &= ~4;
			btl_atk_set(app, idx, app.btl_chr_skill_tag[idx]);
			return;
		}
		app.act_chr_flg = false;
		que_tbl_move_chk(app);
		// que_tbl_move_chk sets act_chr_flg only when someone's turn has come; until then the
		// phase stays 5 and this runs again next frame.
		if (!app.act_chr_flg)
		{
			return;
		}
		idx = app.btl_act_que_tbl[0];
		btl_data_ini(app);
		btl_stat_time_chk(app, idx);
		app.keep_act_chr_idx = (sbyte)idx;
		app.com_set_selUse = -1;
		btl_dam_wait_cnt = 0;
		// 行動時間の再設定 (素早さ順の待ち行列の最後尾へ)
		app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * 0x28;
		if (idx >= app.btl_ply_max)
		{
			btl_emy_act_set(app, idx);
		}
		else if ((app.btl_chr_flg[idx] & 4) != 0)
		{
			// 詠唱していたスキルの発動
			btl_ply_skill_exec(app, idx);
		}
		else if ((app.btl_auto_flg && app.btl_auto_flg_keep) || berserker_chk(app, idx) != 0)
		{
			// オート・セミオート
			btl_auto_act_set(app, idx);
		}
		else
		{
			// Auto is still on, but the cancel key in btl_main cleared btl_auto_flg_keep, so auto
			// stops at this player's turn.
			if (app.btl_auto_flg)
			{
				// オート解除キーが押されていた → この味方の番からコマンド入力に戻る
				app.btl_auto_flg = false;
				btl_auto_motion_chg(app);
			}
			// 前回のコマンド (セミオート表示)
			semi_auto_msg_get(app, idx);
			app.btl_pha = 2;
			app.btl_com_pha = 0;
			app.selBtlBk = 0;
			app.btl_menu_move_set_flg = false;
			app.tap_key_select = false;
		}
	}

	/// <summary>
	/// オート時の行動決定
	/// </summary>
	void btl_auto_act_set(GameLib app, int idx)
	{
		// おともは主の後に通常攻撃
		if (app.koudou_nyuuryoku_idx == 1)
		{
			// koudou_nyuuryoku_idx 1 is the companion's input step. On auto it stores a normal
			// attack with target -1, which btl_atk_set later replaces with a random one.
			btl_otomo_input_end(app, -1, -1);
			return;
		}
		auto_brain_set(app, idx);
		// auto_brain_set moved on to the companion's input step, and that step handles the rest.
		if (app.koudou_nyuuryoku_idx == 1)
		{
			return;
		}
		// auto_brain_set が行動を決めきれず待ちになった場合は通常攻撃
		if (app.btl_pha != 4 && app.btl_pha != 5 && app.btl_pha != 32)
		{
			// Fallback normal attack when the phase is not 4, 5 or 32, or is 5 with neither bit 4
			// nor bit 1 of the actor's flags set.
			btl_atk_set(app, idx, -1);
		}
		else if (app.btl_pha == 5 && (app.btl_chr_flg[idx] & 4) == 0 && (app.btl_chr_flg[idx] & 1) == 0)
		{
			btl_atk_set(app, idx, -1);
		}
	}

	/// <summary>
	/// 通常攻撃のセット tag:-1 ならランダムな相手
	/// </summary>
	void btl_atk_set(GameLib app, int idx, int tag)
	{
		int i;
		int n;
		int[] list = new int[12];

		// Short-circuit evaluation keeps a negative tag from indexing btl_chr_hp. A missing or
		// dead target is replaced at random.
		if (tag < 0 || app.btl_chr_hp[tag] <= 0)
		{
			n = 0;
			if (idx < app.btl_ply_max)
			{
				for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
				{
					// Enemies with any bit of 0x01080000 set in btl_chr_flg cannot be picked.
					if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x01080000) == 0)
					{
						list[n++] = i;
					}
				}
			}
			else
			{
				for (i = 0; i < app.btl_ply_max; i++)
				{
					if (app.btl_chr_hp[i] > 0 && app.btl_chr_area[i] < 3)
					{
						list[n++] = i;
					}
				}
			}
			// No candidate: the turn is dropped and the next actor is chosen.
			if (n == 0)
			{
				app.btl_pha = 5;
				return;
			}
			// Uniform pick among the candidates: with 3 candidates, srnd % 3 gives 0, 1 or 2.
			tag = list[srnd(app) % n];
		}
		app.btl_com_dat = 1;
		app.area_check = 0;
		btl_attack_dat_set(app);
		btl_target_reset(app);
		app.Attack_Target = target_reset(app, tag, 0);
		app.Attack_Target = (short)nor_atk_tag_set(app, idx, app.Attack_Target);
	}

	/// <summary>
	/// 敵の行動決定
	/// 狙う相手: 前衛の生きている味方。ターゲットを取る力 (btl_mst_tag_thk, %) で一番ＨＰの低い相手、外れればランダム
	/// 行動: スキル欄 (btl_emy_skill の 5 つ) から 1 つ引く。空き (名前表の外の番号) かＭＰ不足なら通常攻撃
	/// </summary>
	void btl_emy_act_set(GameLib app, int idx)
	{
		int i;
		int n;
		int skl;
		int tag = -1;
		int emy = idx - app.btl_ply_max;
		int[] list = new int[12];

		// 行動できない状態 (石化・停止)
		if (btl_stat_chk(app, idx, 8192) != 0)
		{
			// Status bit 8192 skips the whole turn.
			app.btl_pha = 5;
			return;
		}
		n = 0;
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_hp[i] > 0 && app.btl_chr_area[i] < 3)
			{
				list[n++] = i;
				// Tracks the lowest HP; the strict < keeps the earlier player on a tie.
				if (tag == -1 || app.btl_chr_hp[i] < app.btl_chr_hp[tag])
				{
					tag = i;
				}
			}
		}
		// btl_mst_tag_thk is a percent chance to keep the lowest-HP target. With 70, rolls 70-99
		// (30 of 100) switch to a random front-row player.
		if (n != 0 && srnd(app) % 100 >= app.btl_mst_tag_thk[emy])
		{
			tag = list[srnd(app) % n];
		}
		// Picks one of five skill slots. An out-of-range number, a missing target, or SP below
		// column 0 of skill_data_tbl leads to a normal attack instead.
		i = srnd(app) % 5;
		skl = app.btl_emy_skill[emy][i];
		if (tag != -1 && skl >= 0 && skl < skill_name_tbl.Length && app.btl_chr_sp[idx] >= skill_data_tbl[skl][0])
		{
			// 回復スキルは自分に
			if (skill_data_tbl[skl][3] == 10)
			{
				// Skill type 10 (column 3) heals, so the enemy targets itself.
				tag = idx;
			}
			app.btl_mst_skl_tbl_no[emy] = (sbyte)i;
			btl_skill_exec(app, idx, skl, tag);
		}
		else
		{
			// With tag -1 (no living front-row player), btl_atk_set searches again, finds no one,
			// and sets phase 5.
			btl_atk_set(app, idx, tag);
		}
		app.btlemyTime = 1;
	}

	/// <summary>
	/// 詠唱済みスキルの発動
	/// </summary>
	void btl_ply_skill_exec(GameLib app, int idx)
	{
		int i;
		int tag;

		tag = app.btl_chr_skill_tag[idx];
		// A stored target that is out of range or already dead is replaced by the living enemy
		// with the lowest index.
		if (tag < 0 || tag >= app.btl_chr_max || app.btl_chr_hp[tag] <= 0)
		{
			tag = -1;
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				if (app.btl_chr_hp[i] > 0)
				{
					tag = i;
					break;
				}
			}
		}
		if (tag == -1)
		{
			// No enemy is left, so the stored skill is dropped and the turn ends.
			app.btl_chr_flg[idx] &= ~4;
			app.btl_pha = 5;
			return;
		}
		btl_skill_exec(app, idx, app.btl_chr_skill[idx], tag);
	}

	/// <summary>
	/// スキルの発動 (味方・敵): 消費ＭＰ (物理スキルはブレインポイント) を払い、前の行動の対象を消して tag だけを狙う
	/// </summary>
	void btl_skill_exec(GameLib app, int idx, int skl, int tag)
	{
		int sp;

		app.have_item_list[0] = (short)skl;
		app.have_item_list_max = 1;
		// The cost starts from column 0 of skill_data_tbl and is passed through ace_shouhi_sp_get
		// for this user.
		sp = ace_shouhi_sp_get(app, idx, skill_data_tbl[skl][0], skl);
		// Skills 72-119 spend btl_chr_bp_write; every other skill spends SP and copies the result
		// to btl_chr_sp_write. Both are clamped at 0.
		if (skl >= 72 && skl < 120)
		{
			app.btl_chr_bp_write[idx] = Mathf.Max(app.btl_chr_bp_write[idx] - sp, 0);
		}
		else
		{
			app.btl_chr_sp[idx] = Mathf.Max(app.btl_chr_sp[idx] - sp, 0);
			app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
		}
		app.selUse = (short)tag;
		// Clearing the old target list first leaves tag as the only target.
		btl_target_reset(app);
		btl_target_set(app, tag);
		btl_skill_use_dat_set(app, 0, tag);
		// Clearing bit 4 keeps btl_pha_next from running the same stored skill again.
		app.btl_chr_flg[idx] &= ~4;
	}

	/// <summary>
	/// おともの入力の終わり: おともの行動 (skl、-1 は通常攻撃; 相手 tag) を覚えて主の番に戻し、主が通常攻撃なら
	/// それを先に。おともは主の行動の後に btl_pha_next が行動させる
	/// </summary>
	void btl_otomo_input_end(GameLib app, int skl, int tag)
	{
		// Called during the companion's input, so the queue head is the companion.
		int idx = app.btl_act_que_tbl[0];

		app.btl_chr_flg[idx] |= 4;
		app.btl_chr_skill[idx] = (short)skl;
		// A skl of -1 makes btl_pha_next use a normal attack instead of a skill. The target is
		// kept as sbyte.
		app.btl_chr_skill_tag[idx] = (sbyte)tag;
		btl_main_char_ret(app, 1);
		app.btl_pha = 5;
		// 4 is the code btl_pha_target passes to btl_main_char_cmd_keep for a normal attack. The
		// main character's attack is set up first, at target main_koudou_data[0,2].
		if (app.main_koudou_data[0, 1] == 4)
		{
			btl_atk_set(app, app.btl_act_que_tbl[0], app.main_koudou_data[0, 2]);
		}
	}

	/// <summary>
	/// コマンド入力 (btl_pha 2)
	/// </summary>
	void btl_pha_command(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		// Merges both trigger masks so the command buttons respond to either one; escape reads
		// joyOldOffTrg alone.
		long trg = app.joyTrg | app.joyOldOffTrg;

		// Nothing happens while an enemy is at the head or the entry movement is still running.
		if (idx >= app.btl_ply_max || app.btl_start_mov)
		{
			return;
		}
		if (app.command_ini_wait_time > 0)
		{
			app.command_ini_wait_time--;
			return;
		}
		if (app.btl_auto_flg)
		{
			btl_auto_act_set(app, idx);
			return;
		}
		// The else-if chain gives earlier buttons priority when two fire in the same frame.
		if ((trg & (1L << BTL_KEY_ATTACK)) != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			// 通常攻撃 → ターゲット選択へ
			snd_req_sub(app, 24, 1);
			app.btl_com_dat = 1;
			app.area_check = 0;
			app.selBtl = 4;
			app.btl_menu_move_set_flg = true;
			app.sftKeyChg = 3;		// 戻る
			// Pushes phase 2, so cancelling target selection returns to the commands.
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.btl_pha = 7;
			fast_tag_set(app, 1);
			app.not_flip_cnt = 1;
		}
		else if ((trg & (1L << BTL_KEY_MAGIC)) != 0 || (trg & (1L << BTL_KEY_SKILL)) != 0)
		{
			// 魔法スキル・物理スキル → スキルメニュー (btl_pha 9)
			snd_req_sub(app, 24, 1);
			// Magic opens group 0 and physical skills open group 1.
			btl_skill_menu_init(app, idx, (trg & (1L << BTL_KEY_MAGIC)) != 0 ? 0 : 1);
		}
		else if ((trg & (1L << BTL_KEY_ITEM)) != 0)
		{
			// アイテム → アイテムメニュー (btl_pha 8)
			snd_req_sub(app, 24, 1);
			btl_item_menu_init(app, idx);
		}
		else if ((trg & (1L << BTL_KEY_GUARD)) != 0 && app.koudou_nyuuryoku_idx == 0)	// おともの列に防御はない (主の防御のタップの離しも届く)
		{
			// 防御
			snd_req_sub(app, 24, 1);
			def_action_set(app);
			btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[1211 + app.btl_chr_area[idx]]) + "は", "身を守っている", 30);
			app.btl_pha = 5;
			// おともがいればその入力へ
			btl_main_char_cmd_keep(app, idx, 1, 0, idx);
			// btl_main_char_cmd_keep sets phase 2 again when the companion still needs input. The
			// menu-move flag is raised only when the phase has moved on.
			app.btl_menu_move_set_flg = app.btl_pha != 2;
		}
		else if ((trg & (1L << BTL_KEY_ENGO)) != 0)
		{
			// 援護 (おとも): 主が通常攻撃なら相手を選んで (btl_pha 7) 後から攻撃、防御なら一緒に守る
			snd_req_sub(app, 24, 1);
			app.btl_menu_move_set_flg = true;
			app.sftKeyChg = 3;		// 戻る
			ouen_com_set(app);
		}
		else if ((app.joyOldOffTrg & (1L << BTL_KEY_ESCAPE)) != 0)
		{
			// 逃走の確認
			snd_req_sub(app, 24, 1);
			app.btl_menu_move_set_flg = true;
			app.genFlg = 0;
			app.selAsk = 0;
			app.sftKeyChg = 3;		// 戻る (いいえ)
			app.btl_pha = 49;
		}
		else if ((trg & (1L << BTL_KEY_AUTO)) != 0)
		{
			// オートに切り替え
			snd_req_sub(app, 24, 1);
			app.btl_auto_flg = app.btl_auto_flg_keep = true;
			btl_auto_motion_chg(app);
			app.btl_menu_move_set_flg = true;
			btl_auto_act_set(app, idx);
		}
		else if ((trg & (1L << BTL_KEY_SPEED)) != 0)
		{
			// 戦闘スピード 1→2→3→1
			snd_req_sub(app, 24, 1);
			// Cycles 1, 2, 3, 1. ply_speed also scales the btlaniTime countdown and the damage
			// wait.
			ply_speed += 1f;
			if (ply_speed > 3f)
			{
				ply_speed = 1f;
			}
		}
	}

	/// <summary>
	/// ターゲット選択 (btl_pha 6:味方 7:敵)
	/// </summary>
	void btl_pha_target(GameLib app)
	{
		int i;
		int tag = -1;
		int idx = app.btl_act_que_tbl[0];
		long trg = app.joyTrg | app.joyOldOffTrg;

		tag_sel_draw(app);
		if ((app.joyTrg & KEY_RET) != 0)
		{
			// キャンセル → コマンドへ
			snd_req_sub(app, 23, 1);
			btl_target_reset(app);
			btl_chr_icade_reset(app);
			// スキルメニューで付けた詠唱フラグを外す
			if (app.btl_com_dat == 2)
			{
				app.btl_chr_flg[idx] &= ~4;
			}
			// Pops the phase saved when this selection opened, or falls back to 2 when the stack
			// is empty.
			app.btl_pha = app.ret_btl_pha_idx > 0 ? app.ret_btl_pha[--app.ret_btl_pha_idx] : 2;
			app.btl_menu_move_set_flg = false;
			// コマンドに戻るなら戻るキーも外す (スキル・アイテムメニューに戻るならメニューの戻る)
			if (app.btl_pha == 2)
			{
				app.sftKeyChg = 0;
			}
			return;
		}
		if (app.btl_pha == 7)
		{
			for (i = 0; i < b_chk_area.Length; i++)
			{
				// Each area key is bit KEY_DIR_5 + (area - 6), and area_emy_idx_get turns the area
				// into an enemy index.
				if ((trg & (1L << (KEY_DIR_5 + (b_chk_area[i] - 6)))) != 0)
				{
					tag = area_emy_idx_get(app, b_chk_area[i]);
					break;
				}
			}
			if (tag == -1 && (app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				// selUse holds the enemy as an offset from btl_ply_max.
				tag = app.selUse + app.btl_ply_max;
			}
			// An empty area, an out-of-range index or a dead enemy leaves the phase unchanged and
			// waits for another press.
			if (tag < app.btl_ply_max || tag >= app.btl_chr_max || app.btl_chr_hp[tag] <= 0)
			{
				return;
			}
			snd_req_sub(app, 24, 1);
			btl_chr_icade_reset(app);
			btl_menu_close(app);
			app.selUse = (short)(tag - app.btl_ply_max);
			// btl_com_dat 1 is a normal attack and 2 a skill; any other value goes to the item
			// branch.
			if (app.btl_com_dat == 1)
			{
				btl_main_char_cmd_keep(app, idx, 4, 0, tag);
				if (app.btl_pha == 2)
				{
					// おともの入力へ移った: コマンドを出し直す
					app.btl_menu_move_set_flg = false;
					return;
				}
				if (app.koudou_nyuuryoku_idx == 1)
				{
					btl_otomo_input_end(app, -1, tag);
					return;
				}
				btl_atk_set(app, idx, tag);
			}
			else if (app.koudou_nyuuryoku_idx == 1)
			{
				btl_otomo_input_end(app, app.skillIdxSta, tag);
			}
			else if (app.btl_com_dat == 2)
			{
				app.btl_chr_flg[idx] |= 4;
				app.btl_chr_skill[idx] = (short)app.skillIdxSta;
				app.btl_chr_skill_tag[idx] = (sbyte)tag;
				// The skill is stored under bit 4, and btl_pha_next runs it through
				// btl_ply_skill_exec.
				app.btl_pha = 5;
			}
			else
			{
				btl_target_set(app, tag);
				btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			}
		}
		else
		{
			// 味方の枠 (キー 14～16 が前列 0～2) か決定キー
			for (i = 0; i < 3; i++)
			{
				// In this phase, keys 14-16 (the same bits as the attack, skill and magic buttons)
				// select front columns 0-2.
				if ((app.joyOldOffTrg & (1L << (14 + i))) != 0)
				{
					app.selUse = (short)btl_area_chr_get(app, i);
					break;
				}
			}
			// i reaches 3 only when no column key fired; without the select key as well, the phase
			// waits.
			if (i == 3 && (app.joyTrg & _KEY_DIR_SELECT) == 0)
			{
				return;
			}
			tag = app.selUse;
			// An invalid selection falls back to the acting character.
			if (tag < 0 || tag >= app.btl_ply_max)
			{
				tag = idx;
			}
			snd_req_sub(app, 24, 1);
			btl_chr_icade_reset(app);
			btl_menu_close(app);
			if (app.btl_com_dat == 3)
			{
				btl_target_set(app, tag);
				btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			}
			else if (app.koudou_nyuuryoku_idx == 1)
			{
				btl_otomo_input_end(app, app.skillIdxSta, tag);
			}
			else
			{
				app.btl_chr_flg[idx] |= 4;
				app.btl_chr_skill[idx] = (short)app.skillIdxSta;
				app.btl_chr_skill_tag[idx] = (sbyte)tag;
				app.btl_pha = 5;
			}
		}
	}

	/// <summary>
	/// 行動とダメージ (btl_pha 4)
	/// </summary>
	void btl_pha_action(GameLib app)
	{
		int i;

		// btl_com_dat 0x0c is the escape chosen in btl_pha_escape_ask; actor flag bits 0x18 also
		// lead to btl_escape_set.
		if (app.btl_com_dat == 0x0c || (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x18) != 0)
		{
			btl_escape_set(app, 0);
			return;
		}
		if (app.atk_btl_wait > 0)
		{
			app.atk_btl_wait--;
			return;
		}
		if (app.btlaniTime > 0)
		{
			// Counts down by ply_speed and clamps at 0. At speed 3, a value of 10 ends after 4
			// calls (7, 4, 1, 0).
			app.btlaniTime -= (short)ply_speed;
			if (app.btlaniTime < 0)
			{
				app.btlaniTime = 0;
			}
			if (app.btlaniTime != 0)
			{
				return;
			}
		}
		// Effect 0x18 applies skill damage to every target in one pass; any other effect is drawn
		// per target.
		if (app.btl_effect == 0x18)
		{
			btl_skl_dam_set(app);
		}
		else
		{
			for (i = 0; i < app.tag_set_idx_max; i++)
			{
				if (app.btl_tag_set_tbl[i] != -1)
				{
					btl_efe_draw(app, app.btl_tag_set_tbl[i]);
				}
			}
		}
		// アイテムはエフェクトが終わるまで btl_efe_draw を呼び続ける (終われば btl_efe_draw が進める)
		if (app.btl_effect == 0x0e && app.battle_efe_idx != -1 && shared_data.efe_buff_data_efe_no[app.battle_efe_idx] != -1)
		{
			return;
		}
		// Moves to the damage wait only if none of the calls above changed the phase.
		if (app.btl_pha == 4)
		{
			app.btl_pha = 32;
		}
		btl_dam_wait_cnt = 0;
	}

	/// <summary>
	/// スキルのダメージ (回復スキル(種類10)は heel_hp_damage_get、攻撃スキルは btl_damage_get: 魔法は魔法の計算、種類9 (状態変化) はダメージなし)
	/// 追加効果: 列 9/10 が状態変化の種類 (4～7 能力ダウン, 9～13 状態異常) なら kyoutuu_stat_set (値は列 12/13: 下げる量・成功率)
	/// </summary>
	void btl_skl_dam_set(GameLib app)
	{
		int i;
		int j;
		int k;
		int tag;
		int att = app.btl_act_que_tbl[0];
		long dam;

		for (i = 0; i < app.tag_set_idx_max; i++)
		{
			tag = app.btl_tag_set_tbl[i];
			// Empty and already-dead targets get neither damage nor status changes.
			if (tag == -1 || app.btl_chr_hp[tag] <= 0)
			{
				continue;
			}
			if (skill_data_tbl[app.skillIdxSta][3] == 10)
			{
				// 回復
				dam = heel_hp_damage_get(app, app.btl_chr_mnd[att] + app.btl_chr_mnd2[att], app.skillIdxSta, att);
				dam_draw_req(app, tag, dam, 0, 28, 0);
			}
			else if (skill_data_tbl[app.skillIdxSta][3] != 9)
			{
				// Set before the call because btl_damage_get lowers it on a miss, so the minimum
				// of 1 applies only to hits.
				app.attack_hit_flg = true;
				// Passes 1 when btl_com_dat_get classes the skill as 2 (magic).
				dam = btl_damage_get(app, att, tag, btl_com_dat_get(app, app.skillIdxSta) == 2 ? 1 : 0);
				// 当たれば最低 1 (外れ: btl_damage_get が attack_hit_flg を下ろす)
				if (dam < 1 && app.attack_hit_flg)
				{
					dam = 1;
				}
				dam_draw_req(app, tag, -dam, 0, 28, 0);
			}
			for (j = 0; j < 2; j++)
			{
				// Columns 9 and 10 hold up to two status changes, and columns 12 and 13 hold the
				// matching amounts, which are passed for both value arguments.
				k = skill_data_tbl[app.skillIdxSta][9 + j];
				if ((k >= 4 && k <= 7) || (k >= 9 && k <= 13))
				{
					kyoutuu_stat_set(app, tag, k, skill_data_tbl[app.skillIdxSta][12 + j], skill_data_tbl[app.skillIdxSta][12 + j], 0, 1);
				}
			}
		}
		// The skill name is logged once per action, not once per target.
		btl_moji_flg_skl_name(app);
	}

	// 状態変化のカウンター番号と状態のビット (btl_statu_reset が同じ組で消す)
	static readonly int[][] btl_stat_cnt_tbl = {
		new int[]{ 1, 0x200 }, new int[]{ 2, 0x400 }, new int[]{ 4, 0x800 }, new int[]{ 5, 0x8000 }, new int[]{ 6, 0x1000 }, new int[]{ 32, 0x2000 },
		new int[]{ 8, 34 }, new int[]{ 9, 0x44 }, new int[]{ 10, 17 }, new int[]{ 11, 0x88 } };

	/// <summary>
	/// 行動の番が来たキャラの状態変化を 1 つ進める: かかっている状態ごとに stat_counter_reset が数えて、切れれば消す
	/// </summary>
	void btl_stat_time_chk(GameLib app, int idx)
	{
		int i;

		for (i = 0; i < btl_stat_cnt_tbl.Length; i++)
		{
			// A pair runs when any bit of its mask is set, so one call can process several pairs
			// for the same character.
			if ((app.btl_chr_stat[idx] & btl_stat_cnt_tbl[i][1]) != 0)
			{
				stat_counter_reset(app, idx, btl_stat_cnt_tbl[i][0], btl_stat_cnt_tbl[i][1], 0);
			}
		}
	}

	/// <summary>
	/// スキル名のメッセージ
	/// </summary>
	void btl_moji_flg_skl_name(GameLib app)
	{
		// Only a non-null name inside the table is logged; empty entries still pass the check.
		if (app.skillIdxSta >= 0 && app.skillIdxSta < skill_name_tbl.Length && skill_name_tbl[app.skillIdxSta] != null)
		{
			btl_msg_log_set(app, skill_name_tbl[app.skillIdxSta], string.Empty, 30);
		}
	}

	/// <summary>
	/// 戦闘のメイン処理 (1フレーム)
	/// </summary>
	void btl_main(GameLib app)
	{
		// The message log advances every frame, even while the entry movement below holds
		// everything else back.
		btl_msg_log_ctrl(app);
		// 登場の移動
		if (app.btl_start_mov)
		{
			// While btl_start_mov_wait counts down, the phase switch below is skipped entirely.
			if (app.btl_start_mov_wait > 0)
			{
				app.btl_start_mov_wait--;
				return;
			}
			app.btl_start_mov = false;
		}
		// オート解除キー
		if (app.btl_auto_flg && (app.joyTrg & (1L << KEY_DIR_25)) != 0)
		{
			// Clearing keep only records the request; btl_pha_next turns auto off at the next
			// player's turn.
			app.btl_auto_flg_keep = false;
		}
		switch (app.btl_pha)
		{
		case 0:		// 戦闘開始
			btl_pha_start(app);
			break;
		case 28:	// 開始メッセージ (リトライ中は表示されないので待たない)
			// Moves on when the message time has run out, during a retry, or on the select key or
			// KEY_DIR_5.
			if (app.moji_time <= 0 || app.btl_retry_flg != 0 || (app.joyTrg & (_KEY_DIR_SELECT | (1L << KEY_DIR_5))) != 0)
			{
				// リトライ・連続戦闘の次の戦闘の開始はここまで: 以後は戦闘メッセージを出す
				app.btl_retry_flg = 0;
				app.btl_mayose_next_btl_flg = 0;
				app.btl_pha = 5;
			}
			break;
		case 2:		// コマンド入力
			btl_pha_command(app);
			break;
		case 8:		// アイテムメニュー
		case 9:		// スキルメニュー
			btl_pha_menu(app);
			break;
		case 6:		// 味方の選択
		case 7:		// 敵の選択
			btl_pha_target(app);
			break;
		case 4:		// 行動
			btl_pha_action(app);
			break;
		case 32:	// ダメージ表示待ち
			// Advances by ply_speed toward 30: that takes 30 frames at speed 1 and 10 at speed 3.
			btl_dam_wait_cnt += (int)ply_speed;
			if (btl_dam_wait_cnt >= 30)
			{
				btl_dam_wait_cnt = 0;
				btl_act_end(app, 0);
			}
			break;
		case 5:		// 次の行動キャラ
			btl_pha_next(app);
			break;
		case 49:	// 逃走の確認
			btl_pha_escape_ask(app);
			break;
		case 0x10:	// 逃走成功
			app.btl_end_flg = true;
			app.gamPha = 47;
			break;
		case 0x11:	// 全滅 → ゲームオーバー
			// Counts down from the 60 set by btl_end_chk; KEY_DIR_5 skips the rest of the wait.
			if (--btl_end_wait_cnt <= 0 || (app.joyTrg & (1L << KEY_DIR_5)) != 0)
			{
				app.battle_flg = false;
				app.q_active = 0;
				app.q_active2 = 0;
				app.genCnt = 0;
				app.gamPha = 38;
			}
			break;
		case 19:	// リザルト
			btl_pha_result(app);
			break;
		}
	}

	/// <summary>
	/// スキルメニューを開く grp 0:魔法スキル(属性のタグ) 1:物理スキル
	/// メニューの操作は menu_skill_ctrl、描画は cock_wrt の 4 (btl_skill_item_menu)
	/// </summary>
	void btl_skill_menu_init(GameLib app, int idx, int grp)
	{
		int i;
		int chr = app.scr_hensu[1211 + app.btl_chr_area[idx]];
		int type_cnt = 1;

		// 効果範囲の表示に使う敵 (まだ選んでいなければ生きている最初の敵)
		if (app.com_set_selUse == -1)
		{
			// Picks the first living enemy for the range display only when none is remembered for
			// this turn; btl_pha_next resets it to -1.
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				if (app.btl_chr_hp[i] > 0)
				{
					app.com_set_selUse = i - app.btl_ply_max;
					app.com_set_area_check = (sbyte)(app.btl_chr_area[i] - 6);
					break;
				}
			}
		}
		app.show_chr = (sbyte)idx;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		use_zoku_set(app, chr, 0);
		// Magic with at least one usable attribute opens the first attribute tab. Otherwise the
		// physical tab opens, placed after the use_zoku_max attribute tabs.
		if (grp == 0 && app.use_zoku_max > 0)
		{
			app.selGrp = 0;
			use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 1);
			app.item_show_mode = 2;
		}
		else
		{
			app.selGrp = app.use_zoku_max;
			use_skill_list_set(app, 0, chr, 5);
			app.item_show_mode = 3;
		}
		// 属性のタグ + 物理 (+ アイテムスキル)
		if (app.scr_hensu[1] >= 145)
		{
			// From scr_hensu[1] 145 upward an extra skill type is added: with 2 attributes the tab
			// count becomes 2 + 2 = 4.
			app.use_skl_type_tbl[0] = 1;
			type_cnt++;
		}
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + type_cnt);
		if (app.have_item_list_max > 0)
		{
			app.selSys = 1;
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		add_menu(menu_skill_ctrl, menu_skill_draw, btl_menu_ret);
		app.sftKeyChg = 3;		// 戻る
		app.ret_btl_pha_idx = 0;
		app.btl_menu_move_set_flg = true;
		app.btl_pha = 9;
	}

	/// <summary>
	/// アイテムメニューを開く (道具のみ)
	/// </summary>
	void btl_item_menu_init(GameLib app, int idx)
	{
		app.show_chr = (sbyte)idx;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.item_dust_flg = 0;
		app.item_chg_flg = 0;
		app.item_use_mode = 0;
		// Only group 0 of item_grp_tbl is listed, and sel_ctrl_init is given a single group.
		item_list_make(app, item_grp_tbl[app.selGrp]);
		if (app.have_item_list_max > 0)
		{
			app.selSys = 1;
		}
		sel_ctrl_init(app, 1, app.selGrp, 1);
		menu_flick_init(app);
		page_window_touch_init(app);
		add_menu(menu_item_ctrl, menu_item_draw, btl_menu_ret);
		app.sftKeyChg = 3;		// 戻る
		app.item_show_mode = 1;
		app.ret_btl_pha_idx = 0;
		app.btl_menu_move_set_flg = true;
		app.btl_pha = 8;
	}

	/// <summary>
	/// スキル・アイテムメニュー (btl_pha 8/9)
	/// 決定するとメニュー側がターゲット選択 (btl_pha 6/7) に進む。戻るでコマンドへ
	/// </summary>
	void btl_pha_menu(GameLib app)
	{
		app.cptDrw |= 4;
		// Cancel is ignored while a dialog is open, so the dialog keeps the key.
		if (app.dialogFlg == 0 && (app.joyTrg & KEY_RET) != 0)
		{
			snd_req_sub(app, 23, 1);
			menu_exec(app, 2);
			app.btl_pha = 2;
			app.btl_menu_move_set_flg = false;
			return;
		}
		menu_exec(app, 0);
	}

	/// <summary>
	/// スキル・アイテムメニューの戻り (積んだ画面を下ろす)
	/// </summary>
	void btl_menu_ret(GameLib app)
	{
		kill_menu();
		app.sftKeyChg = 0;
	}

	/// <summary>
	/// ターゲットが決まったらメニューと戻るキーを閉じる
	/// </summary>
	void btl_menu_close(GameLib app)
	{
		app.sftKeyChg = 0;
		// Closes every stacked menu, unlike btl_menu_ret, which removes only one.
		kill_menu_all();
		app.ret_btl_pha_idx = 0;
	}

	/// <summary>
	/// 全滅からの復活 (全快復活の宝玉・魔精石): 前列の味方を全回復して戦闘を続ける
	/// </summary>
	void btl_zenmetu_revival(GameLib app)
	{
		int i;

		for (i = 0; i < app.btl_ply_max; i++)
		{
			// Back-row members are neither revived nor refilled.
			if (app.btl_chr_area[i] >= 3)
			{
				continue;
			}
			if (app.btl_chr_hp[i] <= 0)
			{
				// Dead front-row members go through revival_set with 100, while living ones are
				// filled to max HP directly.
				revival_set(app, i, 100);
			}
			else
			{
				app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
			}
			app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
		}
		app.btl_end_flg = false;
		btl_end_wait_cnt = 0;
		que_tbl_reset(app);
	}

	/// <summary>
	/// 逃走の確認 (はい/いいえ)
	/// </summary>
	void btl_pha_escape_ask(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		int ans = -1;

		// はい/いいえ のボタンは KEY_DIR_4 から (sel_window_draw), カーソルは genFlg
		if ((app.joyOldOffTrg & (3L << KEY_DIR_4)) != 0)
		{
			// Bits KEY_DIR_4 and KEY_DIR_4+1 are the yes/no buttons: the first gives 0 (yes), the
			// second 1 (no).
			ans = (app.joyOldOffTrg & (1L << KEY_DIR_4)) != 0 ? 0 : 1;
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			// genFlg is the cursor, and its low bit gives 0 for yes and 1 for no.
			ans = app.genFlg & 1;
		}
		else if ((app.joyTrg & KEY_RET) != 0)
		{
			ans = 1;
		}
		else if ((app.joyCnt & 9) != 0)
		{
			// Parsed as (genFlg + 1) & 1, so the cursor flips between 0 and 1 on each frame in
			// which joyCnt has bit 0 or bit 3 set.
			app.genFlg = (sbyte)(app.genFlg + 1 & 1);
		}
		if (ans != -1)
		{
			app.sftKeyChg = 0;
		}
		if (ans == 0)
		{
			snd_req_sub(app, 24, 1);
			app.btl_com_dat = 0x0c;
			app.btl_pha = 4;
			// btl_com_dat 0x0c also makes btl_pha_action route to btl_escape_set on later frames.
			btl_escape_set(app, 0);
		}
		else if (ans == 1)
		{
			snd_req_sub(app, 23, 1);
			app.btl_pha = 2;
			app.btl_menu_move_set_flg = false;
		}
	}

	/// <summary>
	/// リザルト画面 (btl_pha 19)
	/// </summary>
	void btl_pha_result(GameLib app)
	{
		app.cptDrw |= 0x800;
		app.result_start_flg = true;
		// Counts calls on the result screen; input is ignored until the count reaches 20.
		btl_end_wait_cnt++;
		if (btl_end_wait_cnt < 20)
		{
			return;
		}
		if ((app.joyTrg & (_KEY_DIR_0 | _KEY_DIR_SELECT)) == 0)
		{
			return;
		}
		// レベルアップ表示中は飛ばさない
		if (party_lvup_ani_end_chk(app, -1) != 0)
		{
			return;
		}
		snd_req_sub(app, 24, 1);
		// Each press advances one step: bit 1 first, then bit 2 only if items were gained, and the
		// press after that leaves the screen.
		if ((app.result_phase & 1) == 0)
		{
			app.result_phase |= 1;
		}
		else if ((app.result_phase & 2) == 0 && app.get_item_cnt > 0)
		{
			app.result_phase |= 2;
			app.btlaniTime = 0;
		}
		else
		{
			app.result_start_flg = false;
			app.btl_result_flg = false;
			// 逃走 (btl_escape_set) と同じくエフェクトを片付けて戦闘中フラグを下ろす
			efe_all_reset(0, 0);
			app.battle_flg = false;
			app.gamPha = 47;
			// 連続戦闘 (魔寄せ・闘技場の mayose_btl_num 戦) の途中: 次の戦闘へ (pha_btl_retry_ini から, 味方はそのまま)
			if (app.mayose_btl_flg && app.mayose_btl_chk + 1 < app.mayose_btl_num)
			{
				for (int i = 0; i < app.btl_ply_max; i++)
				{
					app.btl_chr_flg[i] &= ~16777216;	// リザルトのレベルアップ表示の印 (残ると行動順に入らない)
				}
				app.btl_mayose_next_btl_flg = 1;
				app.gamPha = 49;
			}
		}
	}
}
