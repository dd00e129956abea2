// Taps, keys and drags reach the screens through the player's input, as a device's would:
// touches hit the rectangles the drawing code registers, the keyboard goes through the code's own
// key paths (arrows move the key cursor over those rectangles, Return confirms, Escape is back),
// and swipes go through the drag helpers.
using Xunit;

public class InputTests
{
	const string EULA_QUESTION = "「同意する」を選んでください。";
	const string QUIT_QUESTION = "ゲームを終了しますか？";
	const string OPTION_FIRST_PAGE = "メッセージ速度";
	const string OPTION_SECOND_PAGE = "音量を戻す";

	// Title buttons (layout coordinates, inside the 186x58 rectangles).
	const string TAP_CONTINUE = "tap 172 444";
	const string TAP_NEW_GAME = "tap 452 444";
	const string TAP_OPTION = "tap 620 544";

	// A tap on the disabled CONTINUE (no quick save yet) does nothing; OPTION takes two taps, the
	// first moves the cursor onto it and the second opens the options.
	[Fact]
	public void TapsOnTheTitleReachItsButtons()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do(TAP_CONTINUE, "wait 5", TAP_CONTINUE, "wait 30");
			Assert.Equal(7, run.App.gamPha);

			run.Do(TAP_OPTION, "wait 5");
			Assert.Equal(7, run.App.gamPha);
			Assert.Equal(3, run.App.selNum);
			run.Do(TAP_OPTION, "wait 40");
			Assert.Equal(19, run.App.gamPha);
			Assert.Contains(OPTION_FIRST_PAGE, run.Screen);
		}
	}

	// The arrows walk the key cursor over the title's buttons row by row (the top row, the
	// notification button, CONTINUE/NEW GAME/LOAD), and Return takes the one under it.
	[Fact]
	public void ArrowsMoveTheTitleCursorAndReturnConfirms()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do("key DownArrow", "wait 3", "key DownArrow", "wait 3");
			Assert.Equal(1, run.App.selNum);
			run.Do("key RightArrow", "wait 3");
			Assert.Equal(0, run.App.selNum);
			Assert.Equal(7, run.App.gamPha);
			run.Do("key Return", "wait 30");
			Assert.Contains(EULA_QUESTION, run.Screen);
		}
	}

	// Escape on the title asks to quit; its "yes" (the right-hand button, the cursor starts on
	// "no") ends the program.
	[Fact]
	public void EscapeOnTheTitleAsksToQuitAndYesQuits()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do("key Escape", "wait 10");
			string screen = run.Screen;
			Assert.Contains(QUIT_QUESTION, screen);
			Assert.Contains("はい", screen);
			Assert.Contains("いいえ", screen);
			Assert.False(run.host.Quit);
			run.Do("tap 640 360", "wait 3", "tap 640 360", "wait 10");
			Assert.True(run.host.Quit);
		}
	}

	// A button is pressed only by a touch that goes down and comes up on it: sliding off before
	// lifting, or sliding onto it, presses nothing.
	[Fact]
	public void OnlyATouchThatStartsAndEndsOnAButtonPressesIt()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do("drag 452 444 452 250 5", "wait 30");
			Assert.Equal(7, run.App.gamPha);
			run.Do("drag 452 250 452 444 5", "wait 30");
			Assert.Equal(7, run.App.gamPha);
			run.Do(TAP_NEW_GAME, "wait 30");
			Assert.Contains(EULA_QUESTION, run.Screen);
		}
	}

	// On the options a quick swipe to the left turns to the next page; a slow drag is no flick and
	// leaves the page as it is.
	[Fact]
	public void AQuickSwipeTurnsTheOptionsPageASlowDragDoesNot()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do(TAP_OPTION, "wait 5", TAP_OPTION, "wait 40");
			Assert.Contains(OPTION_FIRST_PAGE, run.Screen);
			run.Do("drag 800 300 300 300 100", "wait 40");
			Assert.Contains(OPTION_FIRST_PAGE, run.Screen);
			run.Do("drag 800 300 300 300 6", "wait 40");
			string screen = run.Screen;
			Assert.Contains(OPTION_SECOND_PAGE, screen);
			Assert.DoesNotContain(OPTION_FIRST_PAGE, screen);
		}
	}
}
