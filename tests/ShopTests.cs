// The town's shop, run from the title as a user does (NEW GAME, walk to the shopkeeper, talk, buy);
// the paid shop and its gacha, and renaming, through the guide standing above the hero's start.
using System.Reflection;
using Xunit;

public class ShopTests
{
	// NEW GAME -> the town; walk to the shopkeeper (tile 12,4), talk, take 買う and wait for the list.
	static void OpenShop(GameRun run)
	{
		run.NewGame();
		WalkToShop(run);
	}

	static void WalkToShop(GameRun run)
	{
		run.Do("hold RightArrow 13", "wait 5", "hold UpArrow 9", "wait 5",
			"hold RightArrow 17", "wait 5", "hold UpArrow 3", "wait 5",
			"key Return", "wait 60", "key Return", "wait 30",
			"tap 100 240", "wait 5", "tap 100 240", "wait 30",
			"key Return", "wait 30", "key Return", "wait 60");
	}

	static int Held(GameRun run, int item) { return run.App.scr_flg[720 + item]; }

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
		run.NewGame();
		run.Do("hold UpArrow 8", "wait 10", "key Return", "wait 60", "key Return", "wait 30");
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
			// 魔精石の確認 asks its own question (shopPointInMessageTable[2]).
			run.Do("wait 120", "tap 640 435", "wait 5", "tap 640 435", "wait 60");
			Assert.Contains("魔精石の所持数を確認しますか？", run.Screen);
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

	// With the title's premium ticket in the bag (item 339, not for sale): buy one どくけしそう (12 gold:
	// one unit, 購入しますか？ -> はい), leave, talk again and take 売る: the list offers it at half its
	// price (6) and not the ticket, and selling it gives that gold back and removes it.
	[Fact]
	public void BuyingTakesThePriceAndSellingGivesHalfBackAndRemovesTheItem()
	{
		WithTickets(run =>
		{
			WalkToShop(run);
			Assert.Contains("どくけしそう", run.Screen);
			Assert.Contains(" 3000", run.Screen);
			run.Do("key Return", "wait 20", "key Return", "wait 20");
			Assert.Contains("購入しますか？", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 20");
			Assert.Contains("購入しました。", run.Screen);
			Assert.Contains(" 2988", run.Screen);
			Assert.Equal(1, Held(run, 1));
			run.Do("key Escape", "wait 30", "key Escape", "wait 30");
			// Talk again, 売る (the second choice).
			run.Do("key Return", "wait 60", "key Return", "wait 30", "key DownArrow", "wait 10", "key Return", "wait 30");
			Assert.Contains("何を売ってくれるの？", run.Screen);
			run.Do("key Return", "wait 60");
			Assert.Contains("売　却", run.Screen);
			Assert.Contains("どくけしそう", run.Screen);
			Assert.DoesNotContain("まんげつそう", run.Screen);
			Assert.DoesNotContain("プレミアムチケット", run.Screen);
			Assert.Equal(6, run.App.shop_price_list[0]);
			run.Do("key Return", "wait 20", "key Return", "wait 20");
			Assert.Contains("売却しますか？", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 20");
			Assert.Contains("売却しました。", run.Screen);
			Assert.Contains(" 2994", run.Screen);
			Assert.Equal(0, Held(run, 1));
		});
	}

	static int Weapons(GameRun run)
	{
		MethodInfo get = typeof(gameSystem).GetMethod("get_have_wep_num", BindingFlags.NonPublic | BindingFlags.Instance,
			null, new System.Type[] { typeof(gameSystem.GameLib) }, null);
		return (int)get.Invoke(run.host.game, new object[] { run.App });
	}

	// 練成 -> the weapon banner -> 挑戦する: one draw paid with pay (チケット or 魔精石), its confirm first
	// (no refusal, nothing taken yet).
	static void DrawOnce(GameRun run, string pay)
	{
		int stones = Stones(run);
		run.Do("wait 120", "tap 640 355", "wait 5", "tap 640 355", "wait 60", "key Return", "wait 30");
		Assert.DoesNotContain("魔精石が足りません！", run.Screen);
		Assert.Contains("（挑戦するを選択すると" + pay + "を消費します。）", run.Screen);
		Assert.Equal(9, run.App.selItm);
		Assert.Equal(stones, Stones(run));
		// Its own question alone (the window's table line is blank): ...を消費して１回挑戦します。
		Assert.Contains("を消費して１回挑戦します。", run.Screen);
		run.Do("key Return", "wait 120");
	}

	// With 2000 points credited by the test's own call (only that call credits: the purchase then reports
	// them as bought), one draw shows the weapon it gave and takes its cost (2000); the next one is
	// refused, as the balance is below the price.
	[Fact]
	public void ACreditedGachaDrawShowsItsResultAndTakesTheCost()
	{
		using (GameRun run = new GameRun())
		{
			OpenPaidShop(run);
			Glb.Binding.test_credit_points(2000);
			BuyStones(run);
			Assert.Equal(2000, Stones(run));
			DrawOnce(run, "魔精石");
			Assert.Contains("を手に入れました！攻撃値", run.Screen);
			Assert.Equal(0, Stones(run));
			Assert.Equal(1, Weapons(run));
			// 続けて挑戦 -> はい: refused.
			run.Do("key Return", "wait 120", "key Return", "wait 60");
			Assert.Contains("魔精石が足りません！", run.Screen);
			Assert.Equal(0, Stones(run));
			Assert.Equal(1, Weapons(run));
		}
	}

	// NEW GAME from a first start whose ver.txt grants a premium ticket (the title's gift screen), then body.
	static void WithTickets(System.Action<GameRun> body)
	{
		string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gs8root_" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "data"));
		try
		{
			System.IO.Directory.CreateSymbolicLink(System.IO.Path.Combine(root, "Resources"), System.IO.Path.Combine(GameRun.Root(), "Resources"));
			System.IO.Directory.CreateSymbolicLink(System.IO.Path.Combine(root, "data", "00"), System.IO.Path.Combine(GameRun.Root(), "data", "00"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(root, "data", "ver.txt"), "[START]\nEVENT=1\nDATE=1\n[END]\n");
			using (GameRun run = new GameRun(null, root))
			{
				run.DownloadToTitle();
				run.Do("tap 450 440", "wait 20", "tap 480 580", "wait 30", "tap 480 560", "wait 30",
					"tap 377 422", "wait 5", "tap 377 422", "wait 180");
				body(run);
			}
		}
		finally
		{
			System.IO.Directory.Delete(root, true);
		}
	}

	// A premium ticket pays for a draw in place of currency: with no currency at all the draw runs,
	// uses the ticket and leaves the balance at 0.
	[Fact]
	public void AGachaDrawWithATicketUsesTheTicket()
	{
		WithTickets(run =>
		{
			run.Do("hold UpArrow 8", "wait 10", "key Return", "wait 60", "key Return", "wait 30", "key Return", "wait 60",
				"key Return", "wait 30", "key B", "wait 60", "key Return", "wait 60");
			Assert.Equal(1, run.host.game.GetTicket(run.App));
			Assert.Equal(0, Stones(run));
			DrawOnce(run, "チケット");
			Assert.Contains("を手に入れました！攻撃値", run.Screen);
			Assert.Equal(0, run.host.game.GetTicket(run.App));
			Assert.Equal(0, Stones(run));
			Assert.Equal(1, Weapons(run));
		});
	}

	// The paid shop's アイテム交換 (exchange for currency): with 2000 points credited by the test's own
	// call, せいすい (30) is exchanged: the item is added and 30 taken from the balance. One bundle of
	// まんげつそうｘ５ (100) gives five.
	[Fact]
	public void PaidShopExchangeTakesItsPriceFromCreditedPoints()
	{
		using (GameRun run = new GameRun())
		{
			OpenPaidShop(run);
			Glb.Binding.test_credit_points(2000);
			BuyStones(run);
			run.Do("wait 120", "tap 300 355", "wait 5", "tap 300 355", "wait 60");
			Assert.Contains("交　換", run.Screen);
			Assert.Contains("まんげつそうｘ５", run.Screen);
			run.Do("key Return", "wait 30", "key Return", "wait 30");
			Assert.Contains("せいすい x1", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 30");
			Assert.Contains("交換しました。", run.Screen);
			Assert.Equal(1, Held(run, 2));
			Assert.Equal(1970, Stones(run));
			run.Do("key Return", "wait 30", "key RightArrow", "wait 10", "key Return", "wait 30", "key Return", "wait 30");
			Assert.Contains("まんげつそう x1", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 30");
			Assert.Equal(5, Held(run, 3));
			Assert.Equal(1870, Stones(run));
		}
	}

	// The weapon banner's リスト pages through the lineup two rarities a page: every rarity the draw
	// can give is listed once with its rate (46, 30, 15, 7, 2 %).
	[Fact]
	public void GachaLineupListsEveryRarityWithItsRate()
	{
		using (GameRun run = new GameRun())
		{
			OpenPaidShop(run);
			run.Do("tap 640 355", "wait 5", "tap 640 355", "wait 60",
				"key DownArrow", "wait 10", "key DownArrow", "wait 10", "key DownArrow", "wait 10", "key RightArrow", "wait 10",
				"key Return", "wait 30");
			Assert.Equal(4, run.App.selItm);
			string pages = run.Screen;
			run.Do("key RightArrow", "wait 30");
			pages += run.Screen;
			run.Do("key RightArrow", "wait 30");
			pages += run.Screen;
			foreach (string rate in new[] { "【４６％】", "【３０％】", "【１５％】", "【７％】", "【２％】" })
			{
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(pages, rate));
			}
			Assert.Contains("どうのつるぎ", pages);
		}
	}

	static T Field<T>(gameSystem game, string name)
	{
		return (T)typeof(gameSystem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(game);
	}

	// Draws through gatya_play (its test mode: generate only) on a new game's weapon banner (rank 1): the
	// weapon follows the rarity rolled (rarity r gives weapon 100 + r, named, with an attack value), and every
	// bonus attempt (2 at rank 1) lands on one of the five bonus categories. The first draw and a ticket's
	// (mode 1, rank 0) make three attempts, whose last may find its category used up: it draws all the same.
	[Fact]
	public void AGachaDrawGivesTheWeaponOfItsRarity()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			MethodInfo play = typeof(gameSystem).GetMethod("gatya_play", BindingFlags.NonPublic | BindingFlags.Instance);
			string[] names = Field<string[]>(run.host.game, "item_nam_tbl");
			short[] atk = Field<short[]>(run.host.game, "wep_str_tbl");
			bool[] seen = new bool[5];
			for (int i = 0; i < 400; i++)
			{
				object[] args = { run.App, (byte)0, 0, true };
				int rarity = (short)play.Invoke(run.host.game, args);
				short weapon = run.App.generate_data[0];
				Assert.Equal(100 + rarity, weapon);
				Assert.NotEqual("", names[weapon]);
				Assert.True(weapon - 100 < atk.Length);
				Assert.Equal(2, run.App.generate_data[2]);
				seen[rarity] = true;
			}
			Assert.DoesNotContain(false, seen);
			for (int i = 0; i < 400; i++)
			{
				object[] args = { run.App, (byte)1, 0, true };
				Assert.Equal(100 + (short)play.Invoke(run.host.game, args), run.App.generate_data[0]);
			}
		}
	}

	// Wins the battle in course and any that the chain (mayose_btl_num) starts after it, by attacks and
	// taps through each result (as in BattleTests), until the field; returns the battles fought.
	static int WinToField(GameRun run)
	{
		bool[] fought = new bool[3];
		for (int i = 0; i < 3000 && run.App.gamPha != 13; i++)
		{
			if (run.App.gamPha != 34) { run.Do("wait 5"); continue; }
			fought[run.App.mayose_btl_flg ? run.App.mayose_btl_chk : 0] = true;
			if (run.App.btl_pha == 2) run.Do("tap 885 215", "wait 5");
			else if (run.App.btl_pha == 7) run.Do("key Return", "wait 5");
			else if (run.App.btl_pha == 19) run.Do("tap 480 320", "wait 30");
			else run.Do("wait 5");
		}
		Assert.Equal(13, (int)run.App.gamPha);
		return System.Array.FindAll(fought, f => f).Length;
	}

	// The lure keeper stands on the grass field at (4,7), above the row the town's exit leads to: talking
	// opens the lure screen (message game 12) with a full gauge; すぐに戦闘開始！ -> はい calls a group of
	// the field's monsters, and its three battles are fought one after another, back to the field.
	[Fact]
	public void TheLureCallsThreeBattlesInARow()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("hold RightArrow 70", "wait 120", "hold RightArrow 12", "wait 10", "hold UpArrow 4", "wait 5", "key Return", "wait 60");
			Assert.Equal(12, run.App.scr_hensu[438]);
			Assert.Contains("ゲージが満タンになった！", run.Screen);
			Assert.Contains("すぐに戦闘開始！", run.Screen);
			run.Do("key Return", "wait 30", "key Return", "wait 30");
			Assert.Contains("挑戦しますか？", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 60", "key Return", "wait 5");
			for (int i = 0; i < 60 && run.App.gamPha != 34; i++) run.Do("wait 5");
			Assert.Equal(3, run.App.mayose_btl_num);
			Assert.Equal(3, WinToField(run));
			run.Do("wait 60");
			Assert.Contains("静かになった。", run.Screen);
		}
	}

	// The arena clerk stands two cells left of the hero's start (3,7): talking opens the arena (message game 10),
	// the first cup's first rank (fee 10 gold) -> 挑戦しますか？ -> はい; the talk goes on to its fight
	// (message game 2, monster group 0) and the arena battle starts: not escapable, flag 142 set;
	// after the win the talk shows its closing page, the town's music comes back when it closes, the prize is
	// paid and the next rank opens; the coins buy at the exchange (shop 7) of the clerk left of him (2,7).
	[Fact]
	public void TheArenaLeadsIntoItsBattleAndItsCoinsBuyAtTheExchange()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("hold LeftArrow 8", "wait 10", "key Return", "wait 60");
			Assert.Contains("挑戦したいランクを選ぶがよいぞ。", run.Screen);
			run.Do("key Return", "wait 40");
			Assert.Contains("スライムたち", run.Screen);
			Assert.Contains("参加費：10Ｇ", run.Screen);
			run.Do("key Return", "wait 40");
			Assert.Contains("挑戦しますか？", run.Screen);
			run.Do("key RightArrow", "wait 5", "key Return", "wait 30");
			Assert.Equal(2990, (run.App.scr_hensu[469] & 0xffff) + run.App.scr_hensu[470] * 65536);
			Assert.Equal(0, run.App.scr_hensu[269]);
			run.Do("key Return", "wait 5");
			for (int i = 0; i < 60 && run.App.gamPha != 34; i++) run.Do("wait 5");
			Assert.Equal(34, (int)run.App.gamPha);
			Assert.Equal(2, run.App.scr_flg[142]);
			Assert.Equal(2, run.App.scr_hensu[438]);
			Assert.Equal(0, run.App.scr_hensu[478]);
			Assert.False(run.App.btl_esc_flg);
			// Its three rounds are won one after another, then the talk goes on to its closing page.
			Assert.Equal(3, WinToField(run));
			run.Do("wait 60");
			Assert.Contains("試合終了。", run.Screen);
			run.Do("key Return", "wait 30");
			Assert.Contains("sound: bgm 2", run.Screen);
			// The win paid the rank's prize (10 coins) and its early bonus (5: the party's level was within
			// the rank's) and unlocked rank 2: talking again, rank 2 asks 挑戦しますか？.
			Assert.Equal(15, run.App.scr_hensu[416]);
			run.Do("key Return", "wait 60", "key Return", "wait 40", "key RightArrow", "wait 10", "key Return", "wait 40");
			Assert.Contains("挑戦しますか？", run.Screen);
			// いいえ, out of the ranks and the talk; below the exchange clerk (2,8), talk facing up, 交換する: 29 goods
			// at their coin prices. まんげつそう (8 of the 15 coins) is bought; すいしょう (10 > 7) is refused.
			run.Do("key Return", "wait 30", "key Escape", "wait 30", "key Escape", "wait 30", "key Return", "wait 30", "key Return", "wait 30",
				"hold DownArrow 4", "wait 5", "hold LeftArrow 8", "wait 5", "hold UpArrow 4", "wait 10", "key Return", "wait 60", "key Return", "wait 30",
				"key Return", "wait 60", "key Return", "wait 60");
			Assert.Contains("合計枚数", run.Screen);
			Assert.Equal(29, run.App.mnuMax);
			Assert.Equal(3, run.App.shop_item_list[3]);
			Assert.Equal(8, run.App.shop_price_list[3]);
			run.Do("key RightArrow", "wait 10", "key DownArrow", "wait 10", "key Return", "wait 20", "key Return", "wait 20",
				"key RightArrow", "wait 5", "key Return", "wait 20");
			Assert.Contains("交換しました。", run.Screen);
			Assert.Equal(7, run.App.scr_hensu[416]);
			Assert.Equal(1, Held(run, 3));
			run.Do("key Escape", "wait 10", "key DownArrow", "wait 10", "key DownArrow", "wait 10", "key Return", "wait 10");
			Assert.Equal(7, run.App.menu_csr);
			Assert.Equal(0, run.App.shop_sel_flg);
			Assert.Equal(0, run.App.shop_buy_num_list[7]);
			Assert.Equal(7, run.App.scr_hensu[416]);
			// Back (Escape) leaves the exchange and the clerk's talk: the hero walks the town with his まんげつそう.
			int y = run.App.gchr_y[run.App.plyIdx];
			run.Do("key Escape", "wait 30", "hold DownArrow 4", "wait 20");
			Assert.True(run.App.scr_hensu[462] == 0 && run.App.gamPha == 13 && run.App.gchr_y[run.App.plyIdx] > y && Held(run, 3) == 1);
		}
	}
}
