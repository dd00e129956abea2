// Issue 8: the town's shop, run from the title as a user does (NEW GAME, walk to the shopkeeper, talk, buy);
// the paid shop and its gacha, and renaming, through the guide standing above the hero's start.
using System.Reflection;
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

	// NEW GAME -> the town; one step up to the guide, talk, take 魔精石の店 (the talk sets flag 229 and a
	// variable, which turns on the field's paid-shop button), then the button (B) and the first-visit notice.
	static void OpenPaidShop(GameRun run)
	{
		TalkToGuide(run, 0);
		run.Do("key Return", "wait 30", "key B", "wait 60", "key Return", "wait 60");
	}

	static void TalkToGuide(GameRun run, int choice)
	{
		run.DownloadToTitle();
		run.Do("tap 452 444", "wait 5", "tap 452 444", "wait 30",
			"tap 480 570", "wait 5", "tap 480 570", "wait 30",
			"tap 377 422", "wait 5", "tap 377 422", "wait 180",
			"hold UpArrow 8", "wait 10", "key Return", "wait 60", "key Return", "wait 30");
		for (int i = 0; i < choice; i++) run.Do("key DownArrow", "wait 5");
		run.Do("key Return", "wait 60");
	}

	// The paid currency balance (kept masked in the save; read as the game reads it).
	static int Stones(GameRun run)
	{
		MethodInfo get = typeof(gameSystem).GetMethod("kakin_dat_get", BindingFlags.NonPublic | BindingFlags.Instance);
		return (int)get.Invoke(run.host.game, new object[] { run.App });
	}

	// Top menu -> 魔精石購入 -> はい: the purchase goes to the billing stand-in and comes back.
	static void BuyStones(GameRun run)
	{
		run.Do("tap 312 435", "wait 5", "tap 312 435", "wait 30");
		Assert.Contains("魔精石を購入しますか？", run.Screen);
		run.Do("tap 470 430", "wait 5", "tap 470 430", "wait 120");
	}

	[Fact]
	public void PaidShopOpensAndACurrencyPurchaseAddsNothing()
	{
		using (GameRun run = new GameRun())
		{
			OpenPaidShop(run);
			Assert.Contains("アイテム交換", run.Screen);
			Assert.Contains("魔精石購入", run.Screen);
			BuyStones(run);
			// Back at the top: the request was made (first visit recorded), the store answered unpaid.
			Assert.Contains("魔精石の購入はこちらから行えます。", run.Screen);
			Assert.Equal(1, run.App.sys_save[109] & 1);
			Assert.Equal(0, Stones(run));
		}
	}

	[Fact]
	public void GachaIsRefusedWithoutCurrencyOrTickets()
	{
		using (GameRun run = new GameRun())
		{
			OpenPaidShop(run);
			run.Do("tap 640 355", "wait 5", "tap 640 355", "wait 60", "key Return", "wait 30");
			Assert.Contains("魔精石が足りません！", run.Screen);
			Assert.Equal(0, run.App.genFlg);
			Assert.Equal(0, Stones(run));
		}
	}

	[Fact]
	public void GachaTakesPointsATestCredited()
	{
		using (GameRun run = new GameRun())
		{
			OpenPaidShop(run);
			// Only the test's own call credits points; the purchase then reports them as bought.
			Glb.Binding.test_credit_points(2000);
			BuyStones(run);
			Assert.Equal(2000, Stones(run));
			// 練成 -> the weapon banner: no refusal, the paid draw asks to confirm its cost.
			run.Do("wait 120", "tap 640 355", "wait 5", "tap 640 355", "wait 60", "key Return", "wait 30");
			Assert.DoesNotContain("魔精石が足りません！", run.Screen);
			Assert.Contains("（挑戦するを選択すると魔精石を消費します。）", run.Screen);
			Assert.Equal(9, run.App.selItm);
			Assert.Equal(2000, Stones(run));
		}
	}

	[Fact]
	public void RenameKeepsTheTypedName()
	{
		using (GameRun run = new GameRun())
		{
			// The guide's 名前を変える opens the name entry for the hero.
			TalkToGuide(run, 1);
			run.Do("key Return", "wait 60");
			Assert.Contains("名前を入力してください", run.Screen);
			run.Do("type ユウシャ", "wait 10", "key DownArrow", "wait 5", "key Return", "wait 30");
			Assert.Contains("この名前に決定しますか？", run.Screen);
			run.Do("key Return", "wait 60");
			Assert.DoesNotContain("この名前に決定しますか？", run.Screen);
			Assert.Equal("ユウシャ", run.App.ply_name_tbl[0]);
			Assert.Equal(0, run.App.scr_hensu[438]);
			Assert.Equal(0, run.App.cptDrw & 0x10000);
		}
	}
}
