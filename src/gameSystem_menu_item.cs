/*
 * Runs the field-menu step where an item or skill has already been picked and the player chooses a
 * target or answers the confirm prompt, then applies it. menu_item_use_ctrl runs every frame: it
 * reads touch releases and pad keys, moves selUse and the single/all-use focus (max_use_flg,
 * max_use_mode), and dispatches. Item modes 1/2 go to menu_item_use_exec, skill modes 5/6 go to
 * menu_skill_use_exec, and backing out goes to menu_item_use_end. Both exec paths collect up to
 * six character ids from scr_hensu, apply the effect, and report through dialog with dialogFlg 2
 * or through use_item_wait_cnt. menu_item_use_end resets every shared use field and rebuilds the
 * selection list.
 */
using UnityEngine;

public partial class gameSystem
{
	//-------------------------------------------------------------------------
	// フィールドの道具・技能の使用: menu_item_ctrl が item_use_mode 1/2, mnuFlg 0x80 (0x10000000) に,
	// menu_skill_ctrl が item_use_mode 5/6, mnuFlg 0x2000 にした後 (技能は menu_ctrl から呼ぶ, 戻るもここ)
	// 描画は cock_wrt の単品メニュー (gameSystem_cock_wrt.cs): 1/5 誰に使いますか？ (キー 14～), 2/6 使いますか？ (キー 14 いいえ 15 はい),
	// 単品使用 (キー KEY_DIR_20)・全品使用 (キー KEY_DIR_21), 使い切り (use_item_wait_cnt, 画面全体がキー KEY_DIR_1)
	void menu_item_use_ctrl(GameLib app)
	{
		int idx, ansFlg = 0;
		// joyOldOffTrg holds the keys released this frame, so touch buttons act on release, not on
		// press.
		long trg = app.joyOldOffTrg;

		// Nothing is read while a dialog is open; closing the dialog decides what happens next.
		if (app.dialogFlg != 0) {
			return;
		}
		// The back soft key is only checked while bit 0x2000 of mnuFlg is set.
		if ((app.mnuFlg & 0x2000) != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, 24, 1);	// 戻る
			menu_item_use_end(app);
			return;
		}
		// 使い切りました
		if (app.use_item_wait_cnt != 0) {
			// While the used-up notice shows, only select or a release on KEY_DIR_1 closes it. The
			// return swallows every other input, including cursor movement.
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || (trg & _KEY_DIR_1) != 0) {
				snd_req_sub(app, 24, 1);	// 決定音再生
				menu_item_use_end(app);
			}
			return;
		}

		// Touch releases are only looked at when joyCnt has none of the bits in 0x4C9, so those
		// pad presses take priority in the same frame.
		if ((app.joyCnt & 0x4C9) == 0) {
			// The single/all buttons only respond while max_use_flg is nonzero.
			if (app.max_use_flg != 0 && (trg & (_KEY_DIR_20 | (1L << KEY_DIR_21))) != 0) {
				// 単品使用・全品使用
				snd_req_sub(app, 23, 1);	// 選択音再生
				// KEY_DIR_20 picks single use (0) and the other button picks all (1). max_use_flg
				// goes back to 1, so focus leaves the button row.
				app.max_use_mode = (sbyte)(((trg & _KEY_DIR_20) != 0) ? 0 : 1);
				app.max_use_flg = 1;
			} else if ((trg & (0x3FL << 14)) != 0) {
				// The mask covers bits 14 to 19, the six target slots. get_sc_key_idx turns the
				// released bit into a slot index.
				idx = get_sc_key_idx(trg & (0x3FL << 14));
				if ((app.item_use_mode == 1 || app.item_use_mode == 5) && app.team_use_mode != 0) {
					// For single-target use in team mode, a partner slot folds onto its leader's
					// column. With 3 leaders, slot 4 becomes 4 % 3 = 1.
					idx %= leader_num_get(app);		// 仲間の枠はリーダーの列
				}
				// Without touch_mode, a tap on a new slot only moves the cursor. In touch_mode, or
				// on a second tap of the same slot, ansFlg confirms at once.
				if (app.selUse != idx) {
					app.selUse = idx;
					if (touch_mode == 0) {
						snd_req_sub(app, 23, 1);
					} else {
						ansFlg = 1;
					}
				} else {
					ansFlg = 1;
				}
				// Tapping a target also moves focus off the single/all button row.
				if (app.max_use_flg == 2) {
					app.max_use_flg = 1;
				}
			}
		}

		if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || ansFlg != 0) {
			snd_req_sub(app, 24, 1);	// 決定音再生
			// On confirm with focus on the button row, focus only returns to the list and nothing
			// is used yet.
			if (app.max_use_flg == 2) {
				app.max_use_flg = 1;
			} else if ((app.item_use_mode == 2 || app.item_use_mode == 6) && app.selUse == 0) {
				menu_item_use_end(app);		// いいえ
			} else if (app.item_use_mode >= 5) {
				menu_skill_use_exec(app);
			} else {
				menu_item_use_exec(app);
			}
		} else if (app.max_use_flg == 2) {
			// 単品・全品のボタンの選択 (左右), 下でリストへ
			if ((app.joyTrg & (64 | 128)) != 0) {
				snd_req_sub(app, 23, 1);
				// Adding 1 and masking with 1 flips max_use_mode between 0 and 1, whichever of the
				// two bits was pressed.
				app.max_use_mode = (sbyte)((app.max_use_mode + 1) & 1);
			} else if ((app.joyTrg & 8) != 0) {
				snd_req_sub(app, 23, 1);
				app.max_use_flg = 1;
			}
		} else if (app.max_use_flg != 0 && (app.joyTrg & 1) != 0) {
			snd_req_sub(app, 23, 1);
			// max_use_flg 2 means focus is on the single/all button row rather than on the list.
			app.max_use_flg = 2;
		} else {
			// All other cursor movement goes through sel_ctrl. The select sound only plays when
			// the index actually changes.
			idx = sel_ctrl(app);
			if (idx != app.selUse) {
				snd_req_sub(app, 23, 1);	// 選択音再生
				app.selUse = idx;
			}
		}
	}

	// 道具を使う: mode 1 は選んだ仲間 (リーダーなら相方も), mode 2 は全員。全品使用は回復しきるか無くなるまで
	void menu_item_use_exec(GameLib app)
	{
		int i, j, cnt, chr, hp;
		// Holds up to six target character ids; tag_max counts how many are filled.
		int[] tag = new int[6];
		int tag_max = 0;
		int item = app.use_item_num;
		int sky;

		if (app.item_use_mode == 2) {
			for (i = 0; i < 6; i++) {
				// Every non -1 entry in the six slots from 1211 is a target.
				if (app.scr_hensu[1211 + i] != -1) {
					tag[tag_max++] = app.scr_hensu[1211 + i];
				}
			}
		} else if (app.team_use_mode != 0) {
			// btl_tidx_get2 turns the selected slot into a team index. For indices 0 to 2, the
			// entry three further on is added too when it is present.
			sky = btl_tidx_get2(app, app.selUse);
			if (sky >= 0) {
				tag[tag_max++] = app.scr_hensu[1211 + sky];
				if (sky < 3 && app.scr_hensu[1211 + sky + 3] != -1) {
					tag[tag_max++] = app.scr_hensu[1211 + sky + 3];
				}
			}
		} else if (app.scr_hensu[430 + app.selUse] >= 0) {
			// Outside team mode, selUse indexes the list from 430, and a negative entry means
			// there is no one to target.
			tag[tag_max++] = app.scr_hensu[430 + app.selUse];
		}

		// When tag_max is 0, chr is just the array default. The loop below then heals nobody, so
		// cnt stays 0 and chr is never used.
		chr = tag[0];
		// HP before use, kept so the amount healed can be shown in the dialog afterwards.
		hp = (tag_max > 0) ? chr_para_get(app, chr, 6) : 0;
		cnt = 0;
		// Each pass spends one item on every target. A pass in which nobody benefits stops before
		// anything is spent. In all-use mode, passes repeat while stock remains.
		do {
			j = 0;
			for (i = 0; i < tag_max; i++) {
				j += item_heal_chr(app, tag[i], item);
			}
			if (j == 0) {
				break;
			}
			cnt++;
			// Item counts live in two ranges of scr_flg. For example, item 310 decrements
			// scr_flg[600 + 5].
			if (item < 305) {
				app.scr_flg[720 + item]--;
			} else {
				app.scr_flg[600 + item - 305]--;
			}
		} while (app.max_use_mode == 1 && get_have_item_num(app, item, 1) > 0);

		// When nothing took effect, no item was consumed and the list is left as it was.
		if (cnt == 0) {
			app.dialogFlg = 2;
			dialog(app, "使用できませんでした。");
			return;
		}
		// 一覧の作り直し (戦闘の道具と同じく 0 個になった物は入手順の一覧からも消す)
		if (get_have_item_num(app, item, 1) == 0) {
			if (item < 100) {
				// Only ids below 100 trigger the reset of the acquisition-order list.
				have_item_list_reset(app);
			}
		}
		item_list_make(app, item_grp_tbl[app.selGrp]);
		// Pulls the cursor back inside the rebuilt list. With 5 entries and itemIdx 5, it becomes
		// 4.
		while (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max) {
			app.itemIdx--;
		}
		if (app.itemIdxSta > app.itemIdx) {
			// Snaps the page start to a multiple of 8. itemIdx 13 gives 8.
			app.itemIdxSta = (app.itemIdx / 8) * 8;
		}
		app.map_rewrite_flg = 1;
		// 全品使用で無くなったら使い切りの表示, それ以外はダイアログ (閉じると drawDialog が続けるか終えるかを決める)
		if (app.max_use_mode == 1 && get_have_item_num(app, item, 1) == 0) {
			app.use_item_wait_cnt = 1;
		} else {
			app.dialogFlg = 2;
			// The gain is measured on the first target only. The HP message only appears for
			// single-target use with a positive gain; otherwise the generic message shows.
			hp = chr_para_get(app, chr, 6) - hp;
			if (app.item_use_mode == 1 && hp > 0) {
				dialog(app, get_chr_name(app, chr) + "のＨＰが" + get_str_large_num(app, hp) + "回復した。");
			} else {
				dialog(app, item_nam_tbl[item] + "を使いました。");
			}
		}
	}

	// 1 人に 1 個分の効果 (戦闘の道具と同じ表: item_effect_no_tbl 列 2 の 0x01 HP・0x02 MP, 量は効果の種類 item_dat_tbl 列 2 から)
	// 効いたら 1 (倒れている仲間と満タンには効かない)
	int item_heal_chr(GameLib app, int chr, int item)
	{
		// kind selects the heal amount row, and flg holds the HP (0x01) and MP (0x02) bits.
		int kind = item_dat_tbl[item][2];
		int flg = item_effect_no_tbl[item][2];
		int hp, max, ret = 0;

		if (chr < 0 || kind <= 0) {
			return 0;
		}
		hp = chr_para_get(app, chr, 6);
		// Characters at 0 HP or below are skipped entirely, so items here never revive anyone.
		if (hp <= 0) {
			return 0;
		}
		if ((flg & 0x01) != 0 && kind < 14) {
			max = chr_para_get(app, chr, 8);
			if (hp < max) {
				// Heal is clamped to parameter 8. For example, HP 90, max 100 and add 30 gives
				// 100.
				hp += item_heal_hp_add_tbl[kind - 1];
				if (hp > max) {
					hp = max;
				}
				// The new HP is written through sint_set2 to the pair of indices 555+chr and
				// 1276+chr.
				sint_set2(app, app.scr_hensu, 555 + chr, 1276 + chr, hp);
				ret = 1;
			}
		}
		// MP heal only applies to kinds 9 to 13. Current MP is read from scr_hensu[571+chr] and
		// capped at parameter 9. Both HP and MP can apply in one call, and either one makes the
		// result 1.
		if ((flg & 0x02) != 0 && kind >= 9 && kind < 14) {
			max = chr_para_get(app, chr, 9);
			hp = app.scr_hensu[571 + chr];
			if (hp < max) {
				hp += item_heal_mp_add_tbl[kind - 9];
				if (hp > max) {
					hp = max;
				}
				app.scr_hensu[571 + chr] = (short)hp;
				ret = 1;
			}
		}
		return ret;
	}

	// 道具・技能の使用を終えて一覧に戻る
	void menu_item_use_end(GameLib app)
	{
		// The mode is saved before it is reset, because it decides how the list is reinitialised
		// below.
		int skl = app.item_use_mode;

		app.mnuFlg &= ~(0x10000000 | 0x2000 | 0x80);
		// Clearing the draw flags too stops this frame's single-item menu from drawing with
		// use_item_num -1.
		app.cptDrw &= ~(0x10000000 | 0x2000 | 0x80);	// このフレームの単品メニューの描画もやめる (use_item_num が -1 になるので)
		app.use_item_num = -1;
		app.use_item_chr = -1;
		app.item_use_mode = 0;
		app.use_item_wait_cnt = 0;
		app.max_use_flg = 0;
		app.max_use_mode = 0;
		app.team_use_mode = 0;
		app.selSys = 0;
		// The cursor only goes to the list when the list has entries.
		if (app.have_item_list_max > 0) {
			app.selSys = 1;
		}
		if (skl >= 5) {
			// The skill path shows the character selector again and sizes the list with
			// use_zoku_max; the item path uses 5.
			app.show_chr_sel = 1;
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		} else {
			sel_ctrl_init(app, 1, app.selGrp, 5);
		}
		app.map_rewrite_flg = 1;
	}

	// 技能を使う (回復の技能: 種類 10): 5 は選んだ仲間 (リーダーなら相方も), 6 は全員。使う人 use_item_chr の ＭＰを減らす
	void menu_skill_use_exec(GameLib app)
	{
		int i, j, chr, hp, max, heal, sky;
		int skl = app.use_item_num;
		int caster = app.use_item_chr;
		int[] tag = new int[6];
		int tag_max = 0;
		string str = "";

		// Mode 6 targets everyone. Mode 5 always goes through the team slot lookup, whether or not
		// team_use_mode is set.
		if (app.item_use_mode == 6) {
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu[1211 + i] != -1) {
					tag[tag_max++] = app.scr_hensu[1211 + i];
				}
			}
		} else {
			sky = btl_tidx_get2(app, app.selUse);
			if (sky >= 0) {
				tag[tag_max++] = app.scr_hensu[1211 + sky];
				if (sky < 3 && app.scr_hensu[1211 + sky + 3] != -1) {
					tag[tag_max++] = app.scr_hensu[1211 + sky + 3];
				}
			}
		}
		j = 0;
		// Only skills whose column 3 is 10 heal. Any other skill leaves j at 0, shows the
		// could-not-use dialog and costs no MP.
		if (skill_data_tbl[skl][3] == 10) {
			// 回復量は戦闘と同じ heel_hp_damage_get (使う人の魔力, フィールドでは使う人の並び順で強化を見る)
			heal = heel_hp_damage_get(app, chr_para_get(app, caster, 4), skl, btl_tidx_get(app, caster));
			for (i = 0; i < tag_max; i++) {
				chr = tag[i];
				hp = chr_para_get(app, chr, 6);
				max = chr_para_get(app, chr, 8);
				if (hp > 0 && hp < max && heal > 0) {
					if (hp + heal > max) {
						// Heal is cut to the missing HP, for example heal 50 at 80/100 applies 20.
						// That is why it is recomputed after each target.
						heal = max - hp;
					}
					sint_set2(app, app.scr_hensu, 555 + chr, 1276 + chr, hp + heal);
					if (j == 0) {
						// The message names the first healed target. It is replaced by the
						// skill-name message when more than one target was healed.
						str = get_chr_name(app, chr) + "のＨＰが" + get_str_large_num(app, heal) + "回復した。";
					}
					j++;
					heal = heel_hp_damage_get(app, chr_para_get(app, caster, 4), skl, btl_tidx_get(app, caster));
				}
			}
		}
		app.dialogFlg = 2;
		if (j == 0) {
			dialog(app, "使用できませんでした。");
			return;
		}
		// The MP cost is charged once, however many targets were healed, and MP is floored at 0.
		app.scr_hensu[571 + caster] -= (short)ace_shouhi_sp_get(app, btl_tidx_get(app, caster), skill_data_tbl[skl][0], skl);
		if (app.scr_hensu[571 + caster] < 0) {
			app.scr_hensu[571 + caster] = 0;
		}
		app.map_rewrite_flg = 1;
		if (j > 1) {
			str = skill_name_tbl[skl] + "を使いました。";
		}
		dialog(app, str);
	}
}
