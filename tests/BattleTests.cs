// Issue 6: a random encounter on the grass field (map 2), the battle loop, victory, escape and game over,
// run from the title as a user does.
using System;
using Xunit;

public class BattleTests
{
	// New game (NORMAL), out of the town's east exit, then back and forth on the field until a battle starts.
	static void ToBattle(GameRun run)
	{
		run.DownloadToTitle();
		run.Do("tap 452 444", "wait 5", "tap 452 444", "wait 30",
			"tap 480 570", "wait 5", "tap 480 570", "wait 30",
			"tap 377 422", "wait 5", "tap 377 422", "wait 180",
			"hold RightArrow 70", "wait 40", "hold DownArrow 20");
		for (int i = 0; i < 20 && run.App.gamPha == 13; i++) run.Do(i % 2 == 0 ? "hold RightArrow 100" : "hold LeftArrow 100");
		Assert.NotEqual(13, (int)run.App.gamPha);
		WaitCommand(run);
	}

	static void WaitCommand(GameRun run)
	{
		for (int i = 0; i < 400 && !(run.App.gamPha == 34 && run.App.btl_pha == 2); i++) run.Do("wait 1");
	}

	static int Gold(gameSystem.GameLib app) { return (app.scr_hensu[469] & 0xffff) + app.scr_hensu[470] * 65536; }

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
	public void EscapeReturnsWithoutRewards()
	{
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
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
		using (GameRun run = new GameRun())
		{
			ToBattle(run);
			// State set-up: the hero is down to 1 HP, so the next enemy hit ends the fight.
			run.App.btl_chr_hp[0] = run.App.btl_chr_hp_write[0] = 1;
			for (int i = 0; i < 5 && run.App.gamPha == 34; i++)
			{
				run.Do("tap 25 369", "wait 60");
				WaitCommand(run);
			}
			for (int i = 0; i < 10 && run.App.gamPha != 39; i++) run.Do("wait 30");
			Assert.Equal(39, (int)run.App.gamPha);
			Assert.Contains("ゲームオーバー", run.Screen);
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
