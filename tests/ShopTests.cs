// Issue 8: the town's shop, run from the title as a user does (NEW GAME, walk to the shopkeeper, talk, buy).
using Xunit;

public class ShopTests
{
	// NEW GAME -> the town; walk to the shopkeeper (tile 12,4), talk, take 買う and wait for the list.
	static void OpenShop(GameRun run)
	{
		run.DownloadToTitle();
		run.Do("tap 452 444", "wait 5", "tap 452 444", "wait 30",
			"tap 480 570", "wait 5", "tap 480 570", "wait 30",
			"tap 377 422", "wait 5", "tap 377 422", "wait 180",
			"hold RightArrow 13", "wait 5", "hold UpArrow 9", "wait 5",
			"hold RightArrow 17", "wait 5", "hold UpArrow 3", "wait 5",
			"key Return", "wait 60", "key Return", "wait 30",
			"tap 100 240", "wait 5", "tap 100 240", "wait 30",
			"key Return", "wait 30", "key Return", "wait 60");
	}

	static int Held(GameRun run, int item) { return run.App.scr_flg[720 + item]; }

	[Fact]
	public void BuyingTakesThePriceAndAddsTheItem()
	{
		using (GameRun run = new GameRun())
		{
			OpenShop(run);
			Assert.Contains("どくけしそう", run.Screen);
			Assert.Contains(" 3000", run.Screen);
			// どくけしそう (12): one unit, then 購入しますか？ -> はい.
			run.Do("key Return", "wait 20", "key Return", "wait 20");
			Assert.Contains("購入しますか？", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 20");
			Assert.Contains("購入しました。", run.Screen);
			Assert.Contains(" 2988", run.Screen);
			Assert.Equal(1, Held(run, 1));
		}
	}

	[Fact]
	public void NotEnoughGoldIsRefused()
	{
		using (GameRun run = new GameRun())
		{
			OpenShop(run);
			// まんげつそう (100): the count stops at what 3000 gold pays for.
			run.Do("key DownArrow", "wait 5", "key Return", "wait 10", "key UpArrow", "wait 20");
			Assert.Equal(30, run.App.shop_buy_num_list[run.App.menu_csr]);
			run.Do("key Return", "wait 10", "key RightArrow", "wait 5", "key Return", "wait 20", "key Escape", "wait 10");
			Assert.Equal(30, Held(run, 3));
			Assert.Equal(0, run.App.shop_sel_flg);
			// With no gold left, taking a row again opens nothing and takes nothing.
			run.Do("key Return", "wait 10");
			Assert.Equal(0, run.App.shop_sel_flg);
			Assert.Equal(0, run.App.shop_buy_num_list[run.App.menu_csr]);
			run.Do("key UpArrow", "wait 5", "key Return", "wait 10");
			Assert.Equal(0, run.App.shop_sel_flg);
			Assert.Equal(30, Held(run, 3));
			Assert.Equal(0, Held(run, 1));
		}
	}
}
