// The start - the data check and download at the first start, then the title.
using System.IO;
using Xunit;

public class BootTests
{
	const string NEW_GAME = "ＮＥＷ　ＧＡＭＥ";

	[Fact]
	public void FirstStartDownloadsTheDataAndShowsTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			run.Do("wait 60");
			Assert.Contains("アプリに必要なデータをダウンロードします。", run.Screen);
			run.DownloadToTitle();
			string screen = run.Screen;
			foreach (string item in new[] { NEW_GAME, "ＣＯＮＴＩＮＵＥ", "ＬＯＡＤ　ＧＡＭＥ", "ＨＥＬＰ", "ＯＰＴＩＯＮ", "攻略／お問い合わせ" })
				Assert.Contains(item, screen);
			Assert.True(File.Exists(Path.Combine(run.save, "data00_hs.bin")));
		}
	}

	[Fact]
	public void SecondStartGoesStraightToTheTitle()
	{
		using (GameRun first = new GameRun())
		{
			first.DownloadToTitle();
			using (GameRun second = new GameRun(first.save))
			{
				second.Do("wait 600");
				Assert.Contains(NEW_GAME, second.Screen);
			}
		}
	}

	// A trophy file left empty by a failed write is read as no trophies; the start goes on.
	[Fact]
	public void AnEmptyTrophyFileStillReachesTheTitle()
	{
		string save = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(save);
		File.WriteAllBytes(Path.Combine(save, "gc_save"), new byte[0]);
		using (GameRun run = new GameRun(save))
		{
			run.DownloadToTitle();
			Assert.Contains(NEW_GAME, run.Screen);
		}
		Directory.Delete(save, true);
	}

	[Fact]
	public void CancellingTheDownloadEndsInTheQuitScreen()
	{
		using (GameRun run = new GameRun())
		{
			// The first tap moves the cursor to キャンセル, the second takes it.
			run.Do("wait 60", "tap 480 460", "tap 480 460", "wait 30");
			Assert.Contains("キャンセルしました。アプリを終了します。", run.Screen);
			run.Do("tap 480 440", "wait 30");
			Assert.True(run.host.Quit);
		}
	}

	[Fact]
	public void ADamagedDataFileAsksToDownloadAgain()
	{
		using (GameRun first = new GameRun())
		{
			first.DownloadToTitle();
			File.WriteAllBytes(Path.Combine(first.save, "data00.bin"), new byte[] { 1, 2, 3 });
			using (GameRun second = new GameRun(first.save))
			{
				second.Do("wait 60");
				Assert.Contains("データが破損しているか、見つからない。", second.Screen);
			}
		}
	}
}
