using Xunit;
using Xunit.Abstractions;
public class ScratchH4
{
	readonly ITestOutputHelper o;
	public ScratchH4(ITestOutputHelper o) { this.o = o; }
	static object F(GameRun r, string n) { var f = typeof(gameSystem).GetField(n, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance); return f == null ? "?" : f.GetValue(r.host.game); }
	[Fact]
	public void Walk()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle(); run.Do("tap 452 444", "wait 20", "tap 480 580", "wait 30", "tap 152 422", "wait 3", "tap 152 422", "wait 400");
			var a = run.App;
			o.WriteLine("pha " + a.gamPha + " ply " + a.plyIdx + " x " + a.gchr_x[a.plyIdx] + " y " + a.gchr_y[a.plyIdx] + " joy " + a.joy);
			for (int k = 0; k < 12; k++) { run.Do(k == 0 ? "drag 75 375 140 375 10" : "wait 4"); o.WriteLine("k" + k + " tch=" + string.Join("",(bool[])F(run,"sys_key_tch_on")) + " pin=" + F(run,"pinch_flg") + " oldmv=" + string.Join(",",(int[])F(run,"old_mv_x")) + " tp=" + string.Join(",",(int[])F(run,"touch_pos_x")) + " np=" + a.ply_next_pos_x + "," + a.ply_next_pos_y + " joy " + a.joy + " x " + a.gchr_x[a.plyIdx] + " s31 " + a.sys_save[31]); }
			o.WriteLine("pha " + a.gamPha + " x " + a.gchr_x[a.plyIdx] + " y " + a.gchr_y[a.plyIdx]);
			for (int k = 0; k < 6; k++) { run.Do(k == 0 ? "hold RightArrow 20" : "wait 2"); o.WriteLine("r" + k + " " + F(run, "real_ana_key") + " sel1=" + ((bool[])F(run,"icade_button_selected"))[1] + " zu=" + F(run,"zoom_up_flg") + " zd=" + F(run,"zoom_down_flg") + " trb=" + F(run,"zoom_up_down_flg_old") + " tag=" + F(run,"tag_typ_flg") + " joy " + a.joy + " x " + a.gchr_x[a.plyIdx] + " s31 " + a.sys_save[31]); }
			o.WriteLine("pha " + a.gamPha + " x " + a.gchr_x[a.plyIdx] + " y " + a.gchr_y[a.plyIdx]);
			run.Do("hold DownArrow 40", "wait 10");
			o.WriteLine("pha " + a.gamPha + " x " + a.gchr_x[a.plyIdx] + " y " + a.gchr_y[a.plyIdx]);
			run.Do("tap 500 300", "wait 60");
			o.WriteLine("pha " + a.gamPha + " x " + a.gchr_x[a.plyIdx] + " y " + a.gchr_y[a.plyIdx]);
		}
	}
}
