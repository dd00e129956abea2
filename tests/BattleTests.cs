// A random encounter on the grass field (map 2), the battle loop, victory, escape and game over,
// skills, items, auto, level up and drops, retry and revive, run from the title as a user does.
using System;
using System.IO;
using Xunit;

public class BattleTests
{
	// New game (NORMAL), out of the town's east exit, then back and forth on the field until a battle starts.
	static void ToBattle(GameRun run, bool download = true, int story = 0)
	{
		run.NewGame(download);
		if (story > 0) run.Story(story);
		run.Do(			"hold RightArrow 70", "wait 40", "hold DownArrow 20");
		for (int i = 0; i < 20 && run.App.gamPha == 13; i++) run.Do(i % 2 == 0 ? "hold RightArrow 100" : "hold LeftArrow 100");
		Assert.NotEqual(13, (int)run.App.gamPha);
		WaitCommand(run);
	}

	static void WaitCommand(GameRun run)
	{
		for (int i = 0; i < 400 && !(run.App.gamPha == 34 && run.App.btl_pha == 2); i++) run.Do("wait 1");
	}

	static int Gold(gameSystem.GameLib app) { return (app.scr_hensu[469] & 0xffff) + app.scr_hensu[470] * 65536; }

	// The hero's base max HP (563/1284) and total exp (969/970), as the game keeps them.
	static int BaseHp(gameSystem.GameLib app) { return (app.scr_hensu[563] & 0xffff) | (app.scr_hensu[1284] & 0xffff) << 16; }
	static int TotalExp(gameSystem.GameLib app) { return (app.scr_hensu[969] & 0xffff) | (app.scr_hensu[970] & 0xffff) << 16; }

	// Frame by frame until the condition holds (at most n frames).
	static void Until(GameRun run, Func<bool> cond, int n = 900)
	{
		for (int i = 0; i < n && !cond(); i++) run.Do("wait 1");
	}

	static int EnemyHp(gameSystem.GameLib app)
	{
		int hp = 0;
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) hp += Math.Max(app.btl_chr_hp[i], 0);
		return hp;
	}

	// The hero (battle slot 0) starts a chosen skill's action: its MP is spent then.
	static bool HeroCasts(gameSystem.GameLib app) { return app.btl_pha == 4 && app.btl_act_que_tbl[0] == 0 && app.btl_effect == 0x18; }

	// All heroes down: the hero is left with 1 HP and guards until the enemies finish him.
	static void ToGameOver(GameRun run, bool download = true, int story = 0)
	{
		ToBattle(run, download, story);
		run.App.btl_chr_hp[0] = run.App.btl_chr_hp_write[0] = 1;
		for (int i = 0; i < 10 && run.App.gamPha == 34; i++)
		{
			run.Do("tap 25 369", "wait 60");
			WaitCommand(run);
		}
		for (int i = 0; i < 10 && run.App.gamPha != 39; i++) run.Do("wait 30");
		Assert.Equal(39, (int)run.App.gamPha);
	}

	// スラち (joined by the grass field slime's talk, GameRun.Slime) stands behind the hero (battle slot 1):
	// after his 通常攻撃 its own row takes the input, and whatever it chooses, the hero acts first and スラち next.
	[Fact]
	public void SuraChiTakesItsRowsCommandsAndActsAfterTheHero()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Slime(2);
			run.Do("hold DownArrow 16", "wait 10");
			for (int i = 0; i < 60 && run.App.gamPha == 13; i++) run.Do(i % 2 == 0 ? "hold RightArrow 20" : "hold LeftArrow 16");
			WaitCommand(run);
			gameSystem.GameLib app = run.App;
			Assert.Equal(2, app.btl_ply_max);
			// State set-up: the enemies outlast both turns.
			for (int e = app.btl_ply_max; e < app.btl_chr_max; e++) app.btl_chr_hp[e] = app.btl_chr_hp_write[e] = app.btl_chr_hp_max[e] = 999;
			for (int turn = 0; turn < 2; turn++)
			{
				WaitCommand(run);
				for (int i = 0; i < 5 && app.koudou_nyuuryoku_idx == 0; i++) run.Do("wait 10", "tap 885 215", "wait 5", "key Return", "wait 20");
				Assert.Equal(1, app.btl_act_que_tbl[0]);
				Assert.Contains("援護", run.Screen);
				int mp = app.btl_chr_sp[1];
				if (turn == 0)
				{
					// 援護 (its row's bottom button): its target, then its attack after the hero's.
					run.Do("wait 10", "tap 885 439", "wait 10");
				}
				else
				{
					// 物理スキル (its row's top button): its skill slots; にらみ (the second) on an enemy, for its MP.
					run.Do("wait 10", "tap 885 215", "wait 10");
					Assert.Equal(9, app.btl_pha);
					Assert.Contains("にらみ", run.Screen);
					run.Do("key RightArrow", "wait 5", "key Return", "wait 10");
				}
				Assert.Equal(7, app.btl_pha);
				run.Do("key Return");
				Until(run, () => app.btl_pha == 4);
				Assert.Equal(0, app.btl_act_que_tbl[0]);
				Until(run, () => app.btl_pha == 4 && app.btl_act_que_tbl[0] != 0);
				Assert.Equal(1, app.btl_act_que_tbl[0]);
				Assert.Equal(turn == 0 ? mp : mp - 2, app.btl_chr_sp[1]);	// にらみ: 2 MP
			}
		}
	}

	[Fact]
	public void AttackingWinsAndReturnsToTheField()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			int gold = Gold(run.App);
			// 通常攻撃 (the first button of the right column), then the target with confirm, until the enemies are down.
			for (int i = 0; i < 15 && run.App.gamPha == 34 && !run.App.btl_end_flg; i++)
			{
				run.Do("tap 885 215", "wait 5", "key Return", "wait 5");
				WaitCommand(run);
			}
			Assert.True(run.App.btl_get_exp > 0);
			for (int i = 0; i < 10 && run.App.gamPha != 13; i++) run.Do("tap 480 320", "wait 30");
			Assert.Equal(13, (int)run.App.gamPha);
			Assert.Equal(2, run.App.scr_hensu[460]);
			Assert.True(Gold(run.App) > gold);
		}
	}

	[Fact]
	public void BackCancelsTheTargetChoiceAndTheEscapeQuestionAndEscapeReturnsWithoutRewards()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			// 通常攻撃's target choice, then back (Escape): the commands again, not the quit question.
			run.Do("wait 10", "tap 885 215", "wait 5");
			Assert.Equal(7, app.btl_pha);
			run.Do("key Escape", "wait 10");
			Assert.Equal(2, app.btl_pha);
			Assert.Equal(0, (int)app.game_end_flg);
			// 逃走's question, then back: answered いいえ.
			run.Do("tap 25 257", "wait 5", "key Escape", "wait 10");
			Assert.Equal(2, app.btl_pha);
			Assert.Equal(0, (int)app.game_end_flg);
			Assert.Equal(34, (int)app.gamPha);
			int gold = Gold(run.App);
			// 逃走 (left column, top), then はい; a failed try gives the enemy a turn, so try again.
			for (int i = 0; i < 10 && run.App.gamPha == 34; i++)
			{
				run.Do("tap 25 257", "wait 5", "key Return", "wait 120");
				WaitCommand(run);
			}
			for (int i = 0; i < 10 && run.App.gamPha != 13; i++) run.Do("wait 30");
			Assert.Equal(13, (int)run.App.gamPha);
			Assert.Equal(gold, Gold(run.App));
		}
	}

	[Fact]
	public void DefeatRefusesReviveAndGivesUpToTheTitle()
	{
		using (GameRun first = new GameRun())
		{
			// The currency record deleted after the first start: the next start reads the game's initial 0.
			first.DownloadToTitle();
			File.Delete(Path.Combine(first.save, "savedata6"));
			using (GameRun run = new GameRun(first.save))
			{
				ToGameOver(run, false);
				Assert.Contains("ゲームオーバー", run.Screen);
				Assert.Contains("現在の所持魔精石：0", run.Screen);
				// Revive: no item 356 and no paid currency, so it is refused and the screen stays.
				run.Do("tap 480 280", "wait 5", "tap 480 280", "wait 30");
				Assert.Equal(39, (int)run.App.gamPha);
				// Give up, and はい on the question: back to the title.
				run.Do("tap 480 444", "wait 5", "tap 480 444", "wait 30");
				Assert.Contains("タイトルへ戻ります。", run.Screen);
				run.Do("tap 480 362", "wait 5", "tap 480 362", "wait 300");
				Assert.Contains("ＮＥＷ　ＧＡＭＥ", run.Screen);
			}
		}
	}

	[Fact]
	public void SkillsHealAndHurtForTheirMp()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			int mp = app.btl_chr_sp[0];
			// State set-up: the enemies outlast the ファイア, so the fight goes on to the refusal at the end.
			for (int e = app.btl_ply_max; e < app.btl_chr_max; e++) app.btl_chr_hp[e] = app.btl_chr_hp_write[e] = app.btl_chr_hp_max[e] = 999;
			// 魔法スキル (the second button of the right column) lists what the hero has learnt.
			run.Do("wait 10", "tap 885 327", "wait 10");
			Assert.Equal(9, app.btl_pha);
			Assert.Contains("ファイア", run.Screen);
			Assert.Contains("ヒール", run.Screen);
			// ヒール (right of ファイア) on himself: it is cast on his next turn for 4 MP and heals him.
			run.Do("key RightArrow", "wait 5", "key Return", "wait 5");
			Assert.Equal(6, app.btl_pha);
			run.Do("key Return", "wait 5");
			Until(run, () => HeroCasts(app));
			Assert.Equal(mp - 4, app.btl_chr_sp[0]);
			// State set-up: one HP more than the heal below max HP, so it is not cut there. ヒール (power 100%)
			// heals once by the caster's MND.
			int heal = app.btl_chr_mnd[0] + app.btl_chr_mnd2[0];
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = app.btl_chr_hp_max[0] - heal - 1;
			Until(run, () => app.btl_pha == 5);
			Assert.Equal(app.btl_chr_hp_max[0] - 1, app.btl_chr_hp[0]);
			// ファイア (the first row) on an enemy: 3 MP, and the enemies' HP goes down.
			WaitCommand(run);
			run.Do("wait 10", "tap 885 327", "wait 10", "key Return", "wait 5");
			Assert.Equal(7, app.btl_pha);
			run.Do("key Return", "wait 5");
			Until(run, () => HeroCasts(app));
			Assert.Equal(mp - 7, app.btl_chr_sp[0]);
			int emy = EnemyHp(app);
			int hp = app.btl_chr_hp[0];
			Until(run, () => app.btl_pha == 5 || app.btl_end_flg);
			Assert.True(EnemyHp(app) < emy);
			// It hits only its target: the hero (the enemies' last target) keeps his HP.
			Assert.Equal(hp, app.btl_chr_hp[0]);
			// Too little MP left (1) for either skill: choosing one is refused and the menu stays.
			WaitCommand(run);
			Assert.Equal(34, (int)app.gamPha);
			Assert.Equal(2, app.btl_pha);
			run.Do("wait 10", "tap 885 327", "wait 10", "key Return", "wait 5");
			Assert.Equal(9, app.btl_pha);
			run.Do("key Escape", "wait 5");
			Assert.Equal(2, app.btl_pha);
		}
	}

	[Fact]
	public void EnemySkillLowersPowerUntilItWearsOff()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			// State set-up: every enemy's five skill slots hold the bat's にらみ (one slot in the data), and
			// the hero can take a long fight.
			for (int e = 0; e < app.btl_chr_max - app.btl_ply_max; e++)
				for (int i = 0; i < 5; i++) app.btl_emy_skill[e][i] = 14;
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = app.btl_chr_hp_max[0] = 999;
			// 防御 (left column, middle) each turn: the enemies cast にらみ, the hero's power goes down.
			bool named = false;
			for (int i = 0; i < 3 && app.btl_chr_add_str[0] == 0; i++)
			{
				run.Do("wait 10", "tap 25 369");
				for (int j = 0; j < 400 && !(app.btl_pha == 2 && app.btl_act_que_tbl[0] == 0); j++)
				{
					run.Do("wait 1");
					named |= run.Screen.Contains("にらみ");
				}
			}
			Assert.True(named);
			Assert.True(app.btl_chr_add_str[0] < 0);
			Assert.NotEqual(0, app.btl_chr_stat[0] & 0x22);
			// It wears off after a few of the hero's turns (the enemies' MP allows one cast each).
			for (int i = 0; i < 8 && app.btl_chr_add_str[0] < 0; i++)
			{
				run.Do("wait 10", "tap 25 369");
				WaitCommand(run);
			}
			Assert.Equal(0, (int)app.btl_chr_add_str[0]);
			Assert.Equal(0, app.btl_chr_stat[0] & 0x22);
		}
	}

	[Fact]
	public void AnItemHealsAndIsUsedUp()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			// State set-up: two やくそう (item 0, as the town chest gives one) and a hurt hero.
			app.scr_flg[720] = 2;
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = 5;
			// アイテム (the third button of the right column), やくそう, the hero.
			run.Do("wait 10", "tap 885 439", "wait 10");
			Assert.Equal(8, app.btl_pha);
			Assert.Contains("やくそう", run.Screen);
			run.Do("key Return", "wait 5");
			Assert.Equal(6, app.btl_pha);
			run.Do("key Return", "wait 2");
			Assert.Equal(1, (int)app.scr_flg[720]);
			Until(run, () => app.btl_pha == 5);
			Assert.Equal(Math.Min(5 + 30, app.btl_chr_hp_max[0]), app.btl_chr_hp[0]);
		}
	}

	[Fact]
	public void AutoWinsWithLevelUpAndDrop()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			int lv = app.scr_hensu[899];
			int hp = BaseHp(app);
			int exp = TotalExp(app);
			int gold = Gold(app);
			int herbs = app.scr_flg[720];
			// State set-up: a kill drops only on a 20% roll; the rare-drop bonus (given by items and
			// support skills in the game) makes the first kill drop from the monster's table.
			app.rare_percentage_up = 100;
			// オート (the bottom button of the left column): the hero's turns run through auto_brain_set.
			run.Do("wait 10", "tap 25 481", "wait 5");
			Assert.True(app.btl_auto_flg);
			Until(run, () => app.btl_end_flg || app.btl_pha == 2, 3000);
			Assert.True(app.btl_end_flg);
			Assert.False(app.zenmetu_flg);
			Assert.True(app.get_item_cnt > 0);
			Assert.Equal(0, (int)app.getItem[0]);
			// The rewards are added once: gold at the end of the fight, exp to the hero.
			Assert.Equal(gold + app.btl_get_gold + app.btl_get_gold_bonus, Gold(app));
			Assert.Equal(exp + app.btl_get_exp + app.btl_get_exp_bonus, TotalExp(app));
			// The result screen: EXP, level up (one slime gives 20, enough for level 2), the drop.
			Until(run, () => app.result_start_flg, 300);
			run.Do("wait 60");
			Assert.Contains("レベルＵＰ！", run.Screen);
			// Each tap moves the result on; one step shows the drop window with the item's name.
			bool dropShown = false;
			for (int i = 0; i < 10 && app.gamPha != 13; i++)
			{
				run.Do("tap 480 320", "wait 30");
				string screen = run.Screen;
				dropShown |= screen.Contains("おたからドロップ") && screen.Contains("やくそう");
			}
			Assert.True(dropShown);
			Assert.Equal(13, (int)app.gamPha);
			Assert.True(app.scr_hensu[899] > lv);
			Assert.True(BaseHp(app) > hp);
			Assert.True(app.scr_flg[720] > herbs);
			Assert.True(app.btl_auto_flg_keep);
		}
	}

	// The rare drop's third tier (column 18) records its item once: with columns 16 and 17 empty, the
	// first kill (the rare-drop bonus at 100) adds one entry to the drop list.
	[Fact]
	public void ARareDropOfTheThirdTierIsRecordedOnce()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			for (int e = 0; e < app.btl_chr_max - app.btl_ply_max; e++)
			{
				app.monster_dat_tbl[e][16] = app.monster_dat_tbl[e][17] = -1;
				app.monster_dat_tbl[e][18] = 0;
			}
			app.rare_percentage_up = 100;
			run.Do("wait 10", "tap 25 481", "wait 5");
			Until(run, () => app.get_item_cnt > 0 || app.btl_end_flg, 3000);
			Assert.Equal(1, app.get_item_cnt);
			Assert.Equal(0, (int)app.getItem[0]);
		}
	}

	[Fact]
	public void AutoIsCancelledAtTheHerosNextTurn()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			gameSystem.GameLib app = run.App;
			// オート, then its cancel key (top left of the left column while auto runs).
			run.Do("wait 10", "tap 25 481", "wait 5", "tap 40 420", "wait 5");
			Assert.True(app.btl_auto_flg);
			Assert.False(app.btl_auto_flg_keep);
			WaitCommand(run);
			Assert.Equal(2, app.btl_pha);
			Assert.False(app.btl_auto_flg);
		}
	}

	[Fact]
	public void RetryRestartsTheBattle()
	{
		using (GameRun run = new GameRun())
		{
			ToGameOver(run);
			// The lost battle opened with a first strike (a roll): the retry replays its message, which a retry does not show.
			run.App.sensei_flg = true;
			// リトライ (the middle row), then はい on its question.
			run.Do("tap 480 362", "wait 5", "tap 480 362", "wait 30");
			Assert.Contains("この戦闘の始めから再挑戦します。", run.Screen);
			run.Do("tap 480 362", "wait 5", "tap 480 362", "wait 60");
			WaitCommand(run);
			gameSystem.GameLib app = run.App;
			Assert.Equal(34, (int)app.gamPha);
			Assert.Equal(2, app.btl_pha);
			Assert.Equal(app.btl_chr_hp_max[0], app.btl_chr_hp[0]);
			Assert.False(app.btl_end_flg);
			// The retried fight shows its battle messages: 防御 (left column, middle).
			run.Do("wait 10", "tap 25 369", "wait 5");
			Assert.Contains("身を守っている", run.Screen);
		}
	}

	[Fact]
	public void TheOrbRevivesThePartyInTheBattle()
	{
		using (GameRun run = new GameRun())
		{
			// The elder's story step after the first won battle gives one 全快復活の宝玉 (item 356).
			ToGameOver(run, true, 77);
			gameSystem.GameLib app = run.App;
			Assert.Equal(1, (int)app.scr_flg[651]);
			Assert.Contains("「全快復活の宝玉」の所持数：", run.Screen);
			run.Do("tap 480 280", "wait 5", "tap 480 280", "wait 30");
			Assert.Contains("「全快復活の宝玉」で全回復し、途中から戦闘を再開します。", run.Screen);
			run.Do("tap 480 362", "wait 5", "tap 480 362", "wait 60");
			Assert.Equal(34, (int)app.gamPha);
			Assert.Equal(0, (int)app.scr_flg[651]);
			WaitCommand(run);
			Assert.Equal(2, app.btl_pha);
			Assert.True(app.btl_chr_hp[0] > 0);
			Assert.False(app.zenmetu_flg);
		}
	}
}
