// Stand-in for the Google Play Games service (sign-in and achievements): never signed in.
// A sign-in attempt fails: its callback is told false at once. Attempts are recorded in Glb.Binding.opened.
using System;

public static class PlayGames
{
	public static bool IsAuthenticated() { return false; }

	public static void Authenticate(Action<bool> callback)
	{
		Glb.Binding.opened.Add("gpg: sign-in failed");
		if (callback != null)
		{
			callback(false);
		}
	}

	public static void SignOut() { }

	// Not signed in: nothing is reported.
	public static void ReportProgress(string id, double progress, Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}

	public static void ShowAchievementsUI() { Glb.Binding.opened.Add("gpg: achievements"); }
}
