// Stand-in for the maio rewarded-video SDK: no ad is ever available.
// CanShow is always false, and a video that is asked to show fails at once (OnFailed, then no reward).
using System;

public static class Maio
{
	// Reasons passed to OnFailed.
	public const int FAILED_AD_STOCK_OUT = 1;

	public static event Action<string, int> OnFailed;				// zone, reason
	public static event Action<string, int, bool> OnFinishedAd;		// zone, playtime, skipped
	public static event Action<string> OnClosedAd;					// zone

	public static void Start(string media_id) { }

	public static bool CanShow() { return false; }

	public static void Show()
	{
		Glb.Binding.opened.Add("maio: no ad");
		if (OnFailed != null)
		{
			OnFailed("", FAILED_AD_STOCK_OUT);
		}
	}
}
