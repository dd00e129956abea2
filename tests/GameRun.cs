// Runs the game as the player does (stubs/Player's Host over this checkout's Resources/ and data/),
// each run with a save folder of its own unless one is handed in.
using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
	public readonly Host host;
	public readonly string save;
	readonly bool ownSave;

	// root: a folder holding Resources/ and data/ in place of this checkout's.
	public GameRun(string save = null, string root = null)
	{
		ownSave = save == null;
		this.save = save ?? Path.Combine(Path.GetTempPath(), "gs_" + Guid.NewGuid().ToString("N"));
		host = new Host(root ?? Root(), this.save, null);
	}

	public static string Root()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "gameSystem.slnx"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	// Script lines as the player reads them (wait N, tap X Y, key NAME, type TEXT ...).
	public void Do(params string[] lines)
	{
		foreach (string line in lines) Program.Run(host, line);
	}

	public string Screen { get { return host.ScreenText(); } }

	public gameSystem.GameLib App { get { return host.game.gameLibWork; } }

	// First start: download the data at the prompt, then wait for the title.
	public void DownloadToTitle()
	{
		Do("wait 60", "tap 480 340", "wait 60", "tap 480 440", "wait 600");
	}

	// ＮＥＷ　ＧＡＭＥ (the first tap moves the cursor, the second takes it), accept the terms, NORMAL:
	// the hero stands on the start map. download: false when the save folder already holds the data.
	public void NewGame(bool download = true)
	{
		if (download) DownloadToTitle(); else Do("wait 600");
		Do("tap 452 444", "wait 5", "tap 452 444", "wait 30",
			"tap 480 570", "wait 5", "tap 480 570", "wait 30",
			"tap 377 422", "wait 5", "tap 377 422", "wait 180");
	}

	public void Dispose()
	{
		host.Stop();
		if (ownSave && Directory.Exists(save)) Directory.Delete(save, true);
	}
}
