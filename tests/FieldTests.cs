// New game, the field and its events, run from the title as a user does.
// The start map (9, はじまりの町, 20x14 cells of 60 dots, walls around it) puts the hero at (5,7)
// and the villager at (8,4) (data/00/m009_0, mstr_010).
using Xunit;

public class FieldTests
{
	static int HeroX(GameRun run) { return run.App.gchr_x[run.App.plyIdx]; }
	static int HeroY(GameRun run) { return run.App.gchr_y[run.App.plyIdx]; }

	[Fact]
	public void NewGameReachesTheFieldOnTheStartMap()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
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
			run.NewGame();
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

	// Up and right on the pad at once: a diagonal step (右上), right and up together.
	[Fact]
	public void ThePadWalksTheHeroDiagonally()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("drag 144 440 210 380 2", "wait 10");
			Assert.True(HeroX(run) > 300);
			Assert.True(HeroY(run) < 420);
		}
	}

	// The pad-change icon switches to touch mode; then a tap is a destination. A tap on the villager (8,4)
	// plans the route round the guide standing at (5,5) and starts his talk; a tap on a free cell walks there.
	[Fact]
	public void InTouchModeATapOnTheVillagerWalksRoundTheGuideAndTalksAndOnAFreeCellWalksThere()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("wait 60", "tap 897 442", "wait 20", "tap 510 140", "wait 200");
			Assert.Contains("ようこそ、はじまりの町へ。", run.Screen);
			// His talk closed (the first choice), a tap on the free cell (12,8): the route ends there (the map
			// has scrolled under the hero on the way).
			run.Do("key Return", "wait 30", "key Return", "wait 60", "key Return", "wait 30", "tap 720 500", "wait 120");
			Assert.Equal(720, HeroX(run));
			Assert.Equal(480, HeroY(run));
		}
	}

	// The town's mini-map (map_009_mini, 2 dots a cell drawn twice the size): a tap on it switches
	// the whole-map view (sys_save[65] 2) and the view round the hero (1), both drawn.
	[Fact]
	public void TheMiniMapIsDrawnAndATapSwitchesItsView()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			Assert.Contains("[map_009_mini 0,0 80x56]", run.Screen);
			Assert.Equal(1, run.App.sys_save[65]);
			run.Do("tap 40 40", "wait 10");
			Assert.Equal(2, run.App.sys_save[65]);
			Assert.Contains("[map_009_mini 0,0 80x56]", run.Screen);
			run.Do("tap 40 40", "wait 10");
			Assert.Equal(1, run.App.sys_save[65]);
		}
	}

	[Fact]
	public void TalkingToTheVillagerShowsHisNameMessageAndChoiceWhichBranchesAndTheLogKeepsItsLines()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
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
			Assert.Contains("平気だよ", run.Screen);
			run.Do("key DownArrow", "wait 5");
			Assert.Equal(1, run.App.sel_idx);
			run.Do("key UpArrow", "wait 5", "key Return", "wait 60");
			Assert.Contains("東の出口から　草原に出られるよ。", run.Screen);
			run.Do("key Return", "wait 30", "key Return", "wait 60", "key Return", "wait 30", "key DownArrow", "wait 5", "key Return", "wait 60");
			Assert.Contains("たのもしいね。気をつけて。", run.Screen);
			// The message log (main menu -> memo -> L) lists both talks line by line, in order.
			run.Do("key Return", "wait 30", "tap 900 350", "wait 30", "tap 435 140", "wait 30", "key L", "wait 30");
			string[] lines = { "村人", "ようこそ、はじまりの町へ。", "外は　あぶない？", "平気だよ", "東の出口から　草原に出られるよ。",
				"ようこそ、はじまりの町へ。", "外は　あぶない？", "平気だよ", "たのもしいね。気をつけて。" };
			string log = run.Screen;
			int at = 0;
			foreach (string line in lines) {
				at = log.IndexOf("  " + line + "\n", at);
				Assert.True(at >= 0, line);
			}
		}
	}

	// The chest (15,10) below the hero: he stops on the cell above it, it gives its herb once, and he can walk on.
	[Fact]
	public void TheChestGivesItsItemOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("hold RightArrow 41", "wait 5", "hold DownArrow 20", "wait 5");
			Assert.Equal(900, HeroX(run));
			Assert.Equal(540, HeroY(run));
			run.Do("key Return", "wait 60");
			Assert.Contains("やくそうを　手に入れた。", run.Screen);
			run.Do("key Return", "wait 30", "key Return", "wait 60");
			Assert.Contains("からっぽだ。", run.Screen);
			run.Do("key Return", "wait 30");
			Assert.Equal(1, run.App.scr_flg[150]);
			Assert.Equal(1, run.App.scr_flg[720 + 0]);	// やくそう (item 0)
			run.Do("hold RightArrow 5", "wait 5");
			Assert.True(HeroX(run) > 900);
		}
	}

	// The east exit (19,7) leads to the grass field (map 2) with its name banner, and its west exit back to the town.
	[Fact]
	public void TheExitLeadsToTheFieldAndBack()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("hold RightArrow 60", "wait 40");
			Assert.Equal(2, run.App.scr_hensu[460]);
			Assert.Equal(60, HeroX(run));
			Assert.Equal(480, HeroY(run));
			Assert.Contains("草原", run.Screen);
			run.Do("wait 100", "hold LeftArrow 8", "wait 100");
			Assert.Equal(13, run.App.gamPha);
			Assert.Equal(9, run.App.scr_hensu[460]);
			Assert.Equal(1080, HeroX(run));
			Assert.Equal(420, HeroY(run));
		}
	}

	// The field's south exit (1,15) leads onto the world map (map 0) with a point for each map;
	// the town's point asks and takes the hero to the town, in front of its east exit (18,7).
	[Fact]
	public void TheFieldsSouthExitLeadsOntoTheWorldMapAndItsTownPointToTheTown()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("hold RightArrow 60", "wait 130", "hold DownArrow 40", "wait 200");
			Assert.Equal(0, run.App.scr_hensu[460]);
			Assert.Contains("ワールドマップ", run.Screen);
			Assert.Contains("  草原", run.Screen);
			run.Do("tap 300 320", "wait 20");
			Assert.Contains("ここへ移動しますか？", run.Screen);
			run.Do("tap 480 360", "wait 200");
			Assert.Equal(9, run.App.scr_hensu[460]);
			Assert.Equal(1080, HeroX(run));
			Assert.Equal(420, HeroY(run));
		}
	}

	// リレミト (story 77, button JoystickButton2): いいえ leaves the hero on the grass field; from the
	// field reached through the world map, はい takes him to the town, in front of its east exit (18,7).
	[Fact]
	public void RiremitoOnTheGrassFieldLeadsToTheTown()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Story(77);
			run.Do("hold RightArrow 80", "wait 60", "key JoystickButton2", "wait 20");
			Assert.Contains("ダンジョンから脱出しますか？", run.Screen);
			int x = HeroX(run);
			run.Do("tap 310 370", "wait 60");
			Assert.Equal(2, run.App.scr_hensu[460]);
			Assert.Equal(x, HeroX(run));
			// West to the field's column 1, then down through its south exit (1,15); encounters won.
			for (int i = 0; i < 200 && run.App.scr_hensu[460] != 0; i++) {
				if (run.App.gamPha != 13) run.Win(); else run.Do(HeroX(run) > 60 ? "hold LeftArrow 4" : "hold DownArrow 4", "wait 4");
			}
			run.Do("wait 200", "tap 640 320", "wait 20", "tap 480 360", "wait 200");
			Assert.Equal(2, run.App.scr_hensu[460]);
			run.Do("key JoystickButton2", "wait 20", "key Return", "wait 200");
			Assert.Equal(9, run.App.scr_hensu[460]);
			Assert.Equal(1080, HeroX(run));
			Assert.Equal(420, HeroY(run));
		}
	}
}
