// Stand-in for the ad wrapper (ChartboostMain, over the Chartboost/AdMob SDKs): no ad is ever available.
// Every request fails at once, so the game always takes its own no-ad branch: interstitial status "not loaded" (0),
// banner status "failed" (2) with its load event already reported, timeouts already reached, and a rewarded video
// that is asked to show is reported closed without reward.
public class ChartboostMain
{
	static ChartboostMain instance;

	// A rewarded video was asked to show; its "closed" callback is delivered on the next call into the wrapper,
	// as the SDK's callbacks arrive after the request returns.
	bool reward_close_pending;

	public static ChartboostMain GetInstance()
	{
		if (instance == null)
		{
			instance = new ChartboostMain();
		}
		instance.Update();
		return instance;
	}

	// Delivers pending SDK callbacks (the host may also call it once a frame).
	public void Update()
	{
		if (reward_close_pending && Glb.Wk.game_system != null && Glb.Wk.game_system.gameLibWork != null)
		{
			reward_close_pending = false;
			gameSystem.closeRewardBasedVideo();
		}
	}

	// ---- banner ----
	public void RequestBanner(int pos, int size, int scene) { }
	public void ShowBanner() { }
	public void HideBanner() { }
	// 2: the banner failed to load.
	public int get_ad_banner_stat() { return 2; }
	// The banner request has ended (failed): 1 event pending.
	public int get_ad_banner_event() { return 1; }
	public void clr_ad_banner_event() { }

	// ---- interstitials ----
	// Requests are recorded (the player lists them as "plugin:" lines); none loads.
	public void RequestInterstitial(int scene) { Glb.Binding.opened.Add("ad: interstitial load " + scene); }
	public void ShowReqInterstitial() { Glb.Binding.opened.Add("ad: interstitial show request: none loaded"); }
	public void ShowInterstitial(int scene) { Glb.Binding.opened.Add("ad: interstitial show " + scene); }
	// 1 would mean loaded; 0: nothing loaded.
	public int get_ad_interstitial_stat() { return 0; }
	public void cb_cache_interstitial() { }
	public void cb_show_interstitial() { }
	public int get_cb_interstitial_stat() { return 0; }

	// ---- request timeout ----
	public void set_timeout(double sec) { }
	public void reset_timeout() { }
	// The timeout has passed.
	public bool chk_timeout() { return true; }

	// ---- rewarded video ----
	// Loading never succeeds, so the loaded flag stays 0.
	public void RequestRewardBasedVideo() { }
	public void RequestRewardBasedVideoDraw() { reward_close_pending = true; }
}
