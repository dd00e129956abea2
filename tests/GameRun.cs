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

	int X { get { return App.gchr_x[App.plyIdx]; } }

	// The elder (character 4, at 14,8 below the town's row 7): along that row the hero steps (a key
	// held one frame moves 15 dots) to (14,7), faces down and talks; confirm turns the message's
	// pages and closes it.
	public void Elder(int pages)
	{
		for (int i = 0; i < 120 && X != 840; i++) Do(X > 840 ? "hold LeftArrow 1" : "hold RightArrow 1", "wait 4");
		Do("hold DownArrow 4", "wait 5", "key Return", "wait 60");
		for (int i = 0; i < pages; i++) Do("key Return", "wait 30");
	}

	// A battle on the field: オート until it ends, then the result screen tapped through.
	public void Win()
	{
		for (int i = 0; i < 400 && !(App.gamPha == 34 && App.btl_pha == 2); i++) Do("wait 1");
		Do("tap 25 481", "wait 5");
		for (int i = 0; i < 3000 && App.gamPha != 13; i++) Do(i % 60 == 0 ? "tap 480 320" : "wait 1");
		Do("wait 30");
	}

	// From the town's row 7: out through its east exit onto the grass field (1,8), down to row 9
	// and back and forth there until a random encounter, won; then
	// west along row 9 and up to the field's west exit (0,8) into the town again (any later
	// encounter won as well).
	public void WinABattle()
	{
		Do("hold RightArrow 80", "wait 60", "hold DownArrow 4", "wait 5");
		for (int i = 0; i < 60 && App.gamPha == 13; i++) Do(i % 2 == 0 ? "hold RightArrow 20" : "hold LeftArrow 16");
		Win();
		for (int i = 0; i < 200 && App.scr_hensu[460] != 9; i++) {
			int y = X > 60 ? 540 : 480;
			if (App.gamPha != 13) Win();
			else if (App.gchr_y[App.plyIdx] != y) Do(App.gchr_y[App.plyIdx] < y ? "hold DownArrow 1" : "hold UpArrow 1", "wait 4");
			else Do("hold LeftArrow 4", "wait 4");
		}
		Do("wait 60");
	}

	// The slime on the grass field (2,5): from the town's row 7 east through its exit onto the field
	// (1,8), up column 1 to (1,5), facing right, a talk; confirm turns its pages.
	public void Slime(int pages)
	{
		for (int i = 0; i < 120 && App.scr_hensu[460] != 2; i++) Do("hold RightArrow 1", "wait 4");
		Do("wait 120", "hold UpArrow 12", "wait 10", "hold RightArrow 2", "wait 10", "key Return", "wait 60");
		for (int i = 0; i < pages; i++) Do("key Return", "wait 60");
	}

	// The story (scr_hensu[1]) as a player moves it, from the town's row 7: the elder's first talk
	// gives 25; after a won battle his talk gives 77 (and trophy 1), the next one 120.
	public void Story(int value)
	{
		Elder(2);
		if (value > 25) {
			WinABattle();
			Elder(3);
		}
		if (value > 77) Elder(2);
	}

	public void Dispose()
	{
		host.Stop();
		if (ownSave && Directory.Exists(save)) Directory.Delete(save, true);
	}
}
