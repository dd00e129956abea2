// Issue 9: the game's own rules around the outside services (EULA gate, rewarded video, share),
// run on a gameSystem instance; the services behind them are the stand-ins of stubs/plugins.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("game")]
public class ServicesTests : IDisposable
{
	const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	readonly gameSystem game;
	readonly gameSystem.GameLib app;
	readonly string save_dir;

	public ServicesTests()
	{
		game = new GameObject("Main Camera").AddComponent<gameSystem>();
		gameSystem.GSYS = game;
		Glb.Wk.game_system = game;
		app = game.gameLibWork;
		save_dir = Path.Combine(Path.GetTempPath(), "gs9_" + Guid.NewGuid().ToString("N")) + "/";
		Directory.CreateDirectory(save_dir);
		Set("mem_path", save_dir);
	}

	public void Dispose()
	{
		Directory.Delete(save_dir, true);
	}

	object Call(string name, params object[] args)
	{
		return typeof(gameSystem).GetMethod(name, ANY).Invoke(game, args);
	}

	object Get(string name) { return typeof(gameSystem).GetField(name, ANY).GetValue(game); }

	void Set(string name, object v) { typeof(gameSystem).GetField(name, ANY).SetValue(game, v); }

	// The question is asked before NEW GAME / CONTINUE / LOAD (title choices 0-2) while the
	// accepted version in the system save is older than the current one; accepting records it.
	[Fact]
	public void EulaIsAskedUntilTheCurrentVersionIsAccepted()
	{
		Assert.Equal(0, app.sys_save[gameSystem.SYS_SAVE_EULA_VER]);
		Assert.True((bool)Call("eulaCheck"));
		for (int sel = 0; sel < 3; sel++)
			Assert.True((bool)Call("isChangeEulaQuestion", app, sel));
		Assert.False((bool)Call("isChangeEulaQuestion", app, 3));

		Call("eulaCheckOK");
		Assert.Equal(gameSystem.EULA_VER, app.sys_save[gameSystem.SYS_SAVE_EULA_VER]);
		Assert.False((bool)Call("eulaCheck"));
		Assert.False((bool)Call("isChangeEulaQuestion", app, 2));

		// An older accepted version asks again.
		app.sys_save[gameSystem.SYS_SAVE_EULA_VER] = (sbyte)(gameSystem.EULA_VER - 1);
		Assert.True((bool)Call("eulaCheck"));
	}

	// The view opens the agreement page.
	[Fact]
	public void EulaViewOpensThePage()
	{
		int n = Application.openedUrls.Count;
		Call("eulaView");
		Assert.Equal(n + 1, Application.openedUrls.Count);
		Assert.Contains("eula", Application.openedUrls[n]);
	}

	// No ad is available: a requested video ends in the error the game shows as its failure
	// dialog, with nothing to pay and no request left waiting.
	[Fact]
	public void RewardedVideoWithoutAdEndsInErrorAndPaysNothing()
	{
		Assert.False(game.maio_stat_chk());
		Call("reward_daily_bonus_chk", app);
		app.sys_save[194] = 2;
		Set("reward_req_stat", 1);
		Call("reward_ctrl", app);
		Assert.Equal(2, (int)Get("reward_req_stat"));
		Call("reward_ctrl", app);
		Assert.Equal(3, (int)Get("reward_req_stat"));

		Assert.Equal(0, game.ad_req_wait_flg_chk());
		Assert.False(game.maio_update());
		Assert.NotEqual(0, game.get_adreward_err_chk());
		Assert.Equal(2, app.sys_save[194]);
	}

	// Six views a day: on a new day the count starts again; with the count used up the request
	// ends at once; a device date before the recorded day refuses it.
	[Fact]
	public void RewardCountIsDaily()
	{
		DateTime y = DateTime.Now.AddDays(-1);
		int d = gameSystem.SYS_SAVE_REWARD_DAY;
		app.sys_save[d] = (sbyte)(y.Year - 2000); app.sys_save[d + 1] = (sbyte)y.Month; app.sys_save[d + 2] = (sbyte)y.Day;
		app.sys_save[194] = 6;
		Call("reward_daily_bonus_chk", app);
		Assert.Equal(0, app.sys_save[194]);
		Assert.False((bool)Get("reward_daily_bonus_err"));
		Assert.True(File.Exists(save_dir + "savedata0"));

		app.sys_save[194] = 6;
		Set("reward_req_stat", 1);
		Call("reward_ctrl", app);
		Assert.Equal(0, (int)Get("reward_req_stat"));
		Assert.NotEqual(0, app.dialogFlg);

		DateTime t = DateTime.Now.AddDays(2);
		app.sys_save[d] = (sbyte)(t.Year - 2000); app.sys_save[d + 1] = (sbyte)t.Month; app.sys_save[d + 2] = (sbyte)t.Day;
		app.sys_save[194] = 3;
		Call("reward_daily_bonus_chk", app);
		Assert.True((bool)Get("reward_daily_bonus_err"));
		Assert.Equal(3, app.sys_save[194]);
	}

	// A damage milestone share hands its text over once and is marked sent in the system save.
	[Fact]
	public void ShareHandsItsTextOverAndMarksTheMilestone()
	{
		int n = Glb.Binding.opened.Count;
		Call("twitter_req", app, 5);
		Assert.Equal(1, (int)Get("twitter_req_stat"));
		Call("twitter_ctrl", app);
		Call("twitter_ctrl", app);
		Assert.Equal(0, (int)Get("twitter_req_stat"));
		Assert.Contains(Glb.Binding.opened.GetRange(n, Glb.Binding.opened.Count - n), s => s.StartsWith("share: ") && s.Contains("100万"));
		Assert.Equal(1, app.sys_save[78]);
	}

	// Sign-in never succeeds: the attempt reports failure and the game stays signed out.
	[Fact]
	public void SignInFailsCleanly()
	{
		game.gpg_sign_in();
		Assert.Equal(-1, (int)Get("gc_authenticateLocalPlayer_result"));
		Assert.False(game.gpg_stat_chk());
	}
}
