// Issue 5: new game, the field and its events, run from the title as a user does.
using System;
using Xunit;
using Xunit.Abstractions;

public class FieldTests
{
	readonly ITestOutputHelper output;
	public FieldTests(ITestOutputHelper output) { this.output = output; }

	static void NewGame(GameRun run)
	{
		run.DownloadToTitle();
		// ＮＥＷ　ＧＡＭＥ (the first tap moves the cursor, the second takes it), the terms, NORMAL.
		run.Do("tap 452 444", "wait 5", "tap 452 444", "wait 30",
			"tap 480 570", "wait 5", "tap 480 570", "wait 30",
			"tap 377 422", "wait 5", "tap 377 422", "wait 180");
	}

	string Pos(GameRun run)
	{
		gameSystem.GameLib app = run.App;
		return app.gamPha + " map " + app.scr_hensu[460] + " at " + app.gchr_x[app.plyIdx] + "," + app.gchr_y[app.plyIdx] + " muki " + app.gchr_muki[app.plyIdx] + " lock " + app.scr_hensu[251] + " msg " + app.scr_msg_idx + "/" + app.scr_msg_wait + " [" + string.Join("|", app.scr_msg) + "] a[" + app.a_msg[0] + "|" + app.a_msg[1] + "|" + app.a_msg[2] + "] uin " + app.uin_cnt + "/" + app.uin_cnt_max + " sel " + app.sel_idx + " cptDrw " + app.cptDrw + " line " + app.scr_msg_line + " put " + app.scr_msg_put_cnt + "/" + app.scr_msg_cnt_max;
	}

	[Fact]
	public void Probe()
	{
		using (GameRun run = new GameRun("/tmp/f5_save"))
		{
			run.Do("wait 600", "tap 452 444", "wait 5", "tap 452 444", "wait 30",
				"tap 480 570", "wait 5", "tap 480 570", "wait 30",
				"tap 377 422", "wait 5", "tap 377 422", "wait 180");
			output.WriteLine(Pos(run));
			foreach (string k in (Environment.GetEnvironmentVariable("PROBE") ?? "").Split(';')) {
				if (k.Length == 0) continue;
				run.Do(k);
				output.WriteLine(k + " -> " + Pos(run));
			}
			string s = run.Screen;
			foreach (string l in s.Split('\n')) if (!l.Contains("map_000")) output.WriteLine(l);
		}
	}
}
