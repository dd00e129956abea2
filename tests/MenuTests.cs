// Issue 7: the menus - help, options and load reached from the title, and the field's main menu.
using System.IO;
using Xunit;

public class MenuTests
{
	const string TITLE = "ＮＥＷ　ＧＡＭＥ";

	// A title button is taken on the second tap (the first moves the cursor).
	static void Press(GameRun run, int x, int y)
	{
		run.Do($"tap {x} {y}", "wait 5", $"tap {x} {y}", "wait 30");
	}

	[Fact]
	public void HelpFromTheTitleShowsItsPagesAndGoesBack()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			Press(run, 340, 544);
			Assert.Equal(18, run.App.gamPha);
			Assert.Contains("見たい項目を選んでください。", run.Screen);
			Assert.Contains("フィールドの操作", run.Screen);

			run.Do("tap 480 220", "wait 10");
			Assert.Contains("画面をタッチした場所へ移動します。", run.Screen);
			Assert.Contains("１／２", run.Screen);
			run.Do("tap 750 590", "wait 10");
			Assert.Contains("２／２", run.Screen);

			// Back closes the page, then the help.
			run.Do("key Escape", "wait 10");
			Assert.Contains("見たい項目を選んでください。", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(7, run.App.gamPha);
			Assert.Contains(TITLE, run.Screen);
		}
	}

	[Fact]
	public void AnOptionChangedOnTheTitleIsKeptAfterARestart()
	{
		string save = Path.Combine(Path.GetTempPath(), "gs_" + System.Guid.NewGuid().ToString("N"));
		try
		{
			using (GameRun run = new GameRun(save))
			{
				run.DownloadToTitle();
				Press(run, 620, 544);
				Assert.Equal(19, run.App.gamPha);
				Assert.Contains("メッセージ速度", run.Screen);
				Assert.Contains("瞬間", run.Screen);
				// The row is already selected, so one tap steps its value (瞬間 -> おそい).
				run.Do("tap 693 204", "wait 10");
				Assert.Contains("おそい", run.Screen);
				run.Do("key Escape", "wait 30");
				Assert.Equal(7, run.App.gamPha);
			}
			using (GameRun run = new GameRun(save))
			{
				run.Do("wait 600");
				Assert.Equal(0, run.App.sys_save[6]);
				Press(run, 620, 544);
				Assert.Contains("おそい", run.Screen);
			}
		}
		finally
		{
			if (Directory.Exists(save)) Directory.Delete(save, true);
		}
	}

	[Fact]
	public void TheDifficultyRowCannotBeChangedFromTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			Press(run, 620, 544);
			sbyte level = run.App.sys_save[25];
			// Row 3 (難易度) shows "－－－" on the title; taking it changes nothing.
			Assert.Contains("－－－", run.Screen);
			run.Do("key DownArrow", "wait 3", "key DownArrow", "wait 3", "key DownArrow", "wait 3", "key Return", "wait 10");
			Assert.Equal(level, run.App.sys_save[25]);
			Assert.Contains("タイトルでは変更できません。", run.Screen);
		}
	}
}
