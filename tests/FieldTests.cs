// Issue 5: new game, the field and its events, run from the title as a user does.
// The start map (9, はじまりの町, 20x14 cells of 60 dots, walls around it) puts the hero at (5,7)
// and the villager at (8,4) (data/00/m009_0, mstr_010).
using Xunit;

public class FieldTests
{
	// ＮＥＷ　ＧＡＭＥ (the first tap moves the cursor, the second takes it), accept the terms, NORMAL.
	static void NewGame(GameRun run)
	{
		run.DownloadToTitle();
		run.Do("tap 452 444", "wait 5", "tap 452 444", "wait 30",
			"tap 480 570", "wait 5", "tap 480 570", "wait 30",
			"tap 377 422", "wait 5", "tap 377 422", "wait 180");
	}

	static int HeroX(GameRun run) { return run.App.gchr_x[run.App.plyIdx]; }
	static int HeroY(GameRun run) { return run.App.gchr_y[run.App.plyIdx]; }

	[Fact]
	public void NewGameReachesTheFieldOnTheStartMap()
	{
		using (GameRun run = new GameRun())
		{
			NewGame(run);
			Assert.Equal(13, run.App.gamPha);
			Assert.Equal(9, run.App.scr_hensu[460]);
			Assert.Equal(300, HeroX(run));
			Assert.Equal(420, HeroY(run));
			Assert.Contains("[map_000 ", run.Screen);
			Assert.Contains("[set_002 300,290 60x60]", run.Screen);
		}
	}

	[Fact]
	public void ArrowKeysAndThePadMoveTheHeroAndAWallStopsHim()
	{
		using (GameRun run = new GameRun())
		{
			NewGame(run);
			// The on-screen pad (centre 144,440): dragging right walks right.
			run.Do("drag 144 440 230 440 40", "wait 10");
			int x = HeroX(run);
			Assert.True(x > 300);
			Assert.Equal(420, HeroY(run));
			run.Do("hold DownArrow 5", "wait 5");
			int y = HeroY(run);
			Assert.True(y > 420);
			// Far more steps left than the room is wide: the wall (cell 0) stops him at cell 1.
			run.Do("hold LeftArrow 80", "wait 5");
			Assert.Equal(60, HeroX(run));
			Assert.Equal(y, HeroY(run));
		}
	}

	[Fact]
	public void TalkingToTheVillagerShowsHisNameMessageAndChoice()
	{
		using (GameRun run = new GameRun())
		{
			NewGame(run);
			// Below the villager, facing up.
			run.Do("hold RightArrow 13", "wait 5", "hold UpArrow 9", "wait 5");
			Assert.Equal(480, HeroX(run));
			Assert.Equal(300, HeroY(run));
			run.Do("key Return", "wait 60");
			Assert.Contains("村人", run.Screen);
			Assert.Contains("ようこそ、はじまりの町へ。", run.Screen);
			run.Do("key Return", "wait 30");
			Assert.Equal(2, run.App.scr_msg_wait);
			Assert.Contains("外は　あぶない？", run.Screen);
		}
	}
}
