using Xunit;
using Xunit.Abstractions;
public class ZzScratch9
{
	readonly ITestOutputHelper o;
	public ZzScratch9(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Scratch()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do("tap 452 444", "wait 5", "tap 452 444", "wait 30", "tap 480 570", "wait 5", "tap 480 570", "wait 30", "tap 377 422", "wait 5", "tap 377 422", "wait 180");
			run.Do("tap 900 350", "wait 30");
			o.WriteLine("grid label=" + run.App.soft_label[0] + " mnu=" + run.App.mnuFlg);
			run.Do("tap 844 494", "wait 30");
			o.WriteLine("rireki label=" + run.App.soft_label[0] + " mnu=" + run.App.mnuFlg);
			run.Do("key Escape", "wait 30");
			o.WriteLine("after label=" + run.App.soft_label[0] + " mnu=" + run.App.mnuFlg + " end=" + run.App.game_end_flg);
			Assert.True(false);
		}
	}
}
