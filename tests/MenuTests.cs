// The menus - help, options and load reached from the title, and the field's main menu.
using System.IO;
using Xunit;

public class MenuTests
{
	const string TITLE = "ＮＥＷ　ＧＡＭＥ";

	// A title button is taken on the second tap (the first moves the cursor).
	static void Press(GameRun run, int x, int y)
	{
		run.Do($"tap {x} {y}", "wait 5", $"tap {x} {y}", "wait 30");
	}

	[Fact]
	public void HelpFromTheTitleShowsItsPagesAndGoesBack()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			Press(run, 340, 544);
			Assert.Equal(18, run.App.gamPha);
			Assert.Contains("見たい項目を選んでください。", run.Screen);
			Assert.Contains("フィールドの操作", run.Screen);

			run.Do("tap 480 220", "wait 10");
			Assert.Contains("画面をタッチした場所へ移動します。", run.Screen);
			Assert.Contains("１／２", run.Screen);
			run.Do("tap 750 590", "wait 10");
			Assert.Contains("２／２", run.Screen);

			// Back closes the page, then the help.
			run.Do("key Escape", "wait 10");
			Assert.Contains("見たい項目を選んでください。", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(7, run.App.gamPha);
			Assert.Contains(TITLE, run.Screen);
		}
	}

	[Fact]
	public void AnOptionChangedOnTheTitleIsKeptAfterARestart()
	{
		string save = Path.Combine(Path.GetTempPath(), "gs_" + System.Guid.NewGuid().ToString("N"));
		try
		{
			using (GameRun run = new GameRun(save))
			{
				run.DownloadToTitle();
				Press(run, 620, 544);
				Assert.Equal(19, run.App.gamPha);
				Assert.Contains("メッセージ速度", run.Screen);
				Assert.Contains("瞬間", run.Screen);
				// The row is already selected, so one tap steps its value (瞬間 -> おそい).
				run.Do("tap 693 204", "wait 10");
				Assert.Contains("おそい", run.Screen);
				run.Do("key Escape", "wait 30");
				Assert.Equal(7, run.App.gamPha);
			}
			using (GameRun run = new GameRun(save))
			{
				run.Do("wait 600");
				Assert.Equal(0, run.App.sys_save[6]);
				Press(run, 620, 544);
				Assert.Contains("おそい", run.Screen);
			}
		}
		finally
		{
			if (Directory.Exists(save)) Directory.Delete(save, true);
		}
	}

	[Fact]
	public void TheDifficultyRowCannotBeChangedFromTheTitle()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			Press(run, 620, 544);
			sbyte level = run.App.sys_save[25];
			// Row 3 (難易度) shows "－－－" on the title; taking it changes nothing.
			Assert.Contains("－－－", run.Screen);
			run.Do("key DownArrow", "wait 3", "key DownArrow", "wait 3", "key DownArrow", "wait 3", "key Return", "wait 10");
			Assert.Equal(level, run.App.sys_save[25]);
			Assert.Contains("タイトルでは変更できません。", run.Screen);
		}
	}

	// The field's menu button (soft key 1, top right) opens the 10 icons; icon 7 is the system menu.
	static void OpenSystemMenu(GameRun run)
	{
		run.Do("tap 900 350", "wait 30", "tap 430 320", "wait 30");
	}

	[Fact]
	public void TheMainMenuOpensOnTheFieldAndAnIconOpensItsScreenAndBackReturns()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("tap 900 350", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
			Assert.Contains("[set_013 60,86 ", run.Screen);		// icon 0 (items)
			Assert.Contains("[set_013 784,273 ", run.Screen);	// icon 9 (shop)

			// Icon 7: the system menu's seven icons replace the grid.
			run.Do("tap 430 320", "wait 30");
			Assert.Equal(48, run.App.mnuFlg);
			Assert.Contains("[set_013 150,102 ", run.Screen);
			Assert.DoesNotContain("[set_013 60,86 ", run.Screen);

			// Back: the grid again, then the field.
			run.Do("key Escape", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
			Assert.Contains("[set_013 60,86 ", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(0, run.App.mnuFlg);
			Assert.DoesNotContain("[set_013 ", run.Screen);
			Assert.Equal(13, run.App.gamPha);
		}
	}

	[Fact]
	public void TheShopIconStaysLockedWhileTheInstallIsFlagged()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("tap 900 350", "wait 30", "tap 790 280", "wait 30", "tap 790 280", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
			Assert.Equal(0, run.App.kakin_shop_flg);
			Assert.Contains("[set_013 60,86 ", run.Screen);
		}
	}

	[Fact]
	public void ASaveFromTheSystemMenuIsLoadedByTitleLoadAndContinueAtTheSamePlace()
	{
		string save = Path.Combine(Path.GetTempPath(), "gs_" + System.Guid.NewGuid().ToString("N"));
		try
		{
			int x, y;
			using (GameRun run = new GameRun(save))
			{
				run.NewGame();
				run.Do("hold RightArrow 5", "wait 10");
				x = run.App.gchr_x[run.App.plyIdx];
				y = run.App.gchr_y[run.App.plyIdx];
				Assert.True(x > 300);

				// System -> save: the empty slot 1, then はい on the overwrite question.
				OpenSystemMenu(run);
				run.Do("tap 160 110", "wait 30");
				Assert.Contains("データ．１", run.Screen);
				Assert.Contains("データがありません", run.Screen);
				run.Do("tap 480 330", "wait 20");
				Assert.Contains("データ．１にセーブしますか？", run.Screen);
				run.Do("tap 560 350", "wait 20");
				Assert.Contains("データ．１にセーブしました。", run.Screen);
				Assert.Contains("アルト", run.Screen);
				// Slot 1 is savedata2; every save also writes the quick save (savedata5).
				Assert.Equal(19000, new FileInfo(Path.Combine(save, "savedata2")).Length);
				Assert.Equal(19000, new FileInfo(Path.Combine(save, "savedata5")).Length);
			}
			using (GameRun run = new GameRun(save))
			{
				run.Do("wait 600");
				Press(run, 700, 444);
				Assert.Equal(21, run.App.gamPha);
				Assert.Contains("アルト", run.Screen);
				run.Do("tap 480 330", "wait 20");
				Assert.Contains("データ．１をロードしますか？", run.Screen);
				run.Do("tap 560 350", "wait 200");
				Assert.Equal(13, run.App.gamPha);
				Assert.Equal(9, run.App.scr_hensu[460]);
				Assert.Equal(x, run.App.gchr_x[run.App.plyIdx]);
				Assert.Equal(y, run.App.gchr_y[run.App.plyIdx]);
			}
			using (GameRun run = new GameRun(save))
			{
				run.Do("wait 600");
				Press(run, 160, 444);
				run.Do("wait 170");
				Assert.Equal(13, run.App.gamPha);
				Assert.Equal(9, run.App.scr_hensu[460]);
				Assert.Equal(x, run.App.gchr_x[run.App.plyIdx]);
				Assert.Equal(y, run.App.gchr_y[run.App.plyIdx]);
			}
		}
		finally
		{
			if (Directory.Exists(save)) Directory.Delete(save, true);
		}
	}

	[Fact]
	public void WithoutSavesContinueAndLoadDoNothing()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			Press(run, 160, 444);
			Assert.Equal(7, run.App.gamPha);
			Press(run, 700, 444);
			Assert.Equal(7, run.App.gamPha);
			Assert.Contains(TITLE, run.Screen);
		}
	}

	[Fact]
	public void StatusAndEquipmentOpenAndBackReturnsToTheIcons()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			// Icon 5 (status), bottom row left.
			run.Do("tap 900 350", "wait 30", "tap 70 280", "wait 10", "tap 70 280", "wait 30");
			Assert.Equal(48, run.App.mnuFlg);
			Assert.Equal(5, run.App.selMnu);
			Assert.Contains("熟練度", run.Screen);
			Assert.DoesNotContain("Now Loading...", run.Screen);	// the portrait's load is served
			run.Do("key Escape", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
			Assert.Contains("[set_013 60,86 ", run.Screen);

			// Icon 1 (equipment).
			run.Do("tap 250 125", "wait 10", "tap 250 125", "wait 30");
			Assert.Equal(48, run.App.mnuFlg);
			Assert.Equal(1, run.App.selMnu);
			run.Do("key Escape", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
		}
	}

	static int Gold(GameRun run) { return (run.App.scr_hensu[469] & 0xffff) + run.App.scr_hensu[470] * 65536; }

	[Fact]
	public void TheRecordsScreenCountsTheChestPaysATrophysRewardOnceAndSignInFails()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			// The town chest (15,10), then back up to row 7; the elder's talk after the first won
			// battle records trophy 1, and the menu's records button shows its alert.
			run.Do("hold RightArrow 41", "wait 5", "hold DownArrow 20", "wait 5", "key Return", "wait 60", "key Return", "wait 30", "hold UpArrow 8", "wait 10");
			run.Story(77);
			run.Do("tap 900 350", "wait 30");
			Assert.Contains("[set_005 862,", run.Screen);
			run.Do("tap 840 490", "wait 30");
			Assert.Equal(48, run.App.mnuFlg);
			Assert.Contains("これまでの冒険の記録です。", run.Screen);
			Assert.Contains("開けた宝箱", run.Screen);
			Assert.Contains("１／１", run.Screen);
			Assert.Contains("はじめのいっぽ", run.Screen);
			Assert.Contains("報酬を受け取る", run.Screen);

			// The sign-in button (top right, the signed-out image): signing in fails and the screen stays signed out.
			Assert.Contains("[sys_011 794,6 ", run.Screen);
			run.Do("tap 870 47", "wait 30");
			Assert.Contains("plugin: gpg: sign-in failed", run.Screen);
			Assert.Contains("[sys_011 794,6 ", run.Screen);
			Assert.Equal(48, run.App.mnuFlg);

			// Its row taken: the reward once, then the row says so and the alert is gone.
			int gold = Gold(run);
			run.Do("tap 500 350", "wait 30");
			Assert.Contains("報酬として１００ゴールドを受け取った！", run.Screen);
			run.Do("tap 480 320", "wait 20", "tap 500 350", "wait 30");
			Assert.Equal(gold + 100, Gold(run));
			Assert.Contains("受け取り済み", run.Screen);

			// The second page: trophies 6 to 9, not yet earned.
			run.Do("key RightArrow", "wait 40");
			Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(run.Screen, "？？？？？？").Count);
			run.Do("key Escape", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
			Assert.DoesNotContain("[set_005 862,", run.Screen);
		}
	}

	// From the town's row 7: the weapon and armour seller (17,8), his 買う list; どうのつるぎ (80) and
	// かわのよろい (60) bought, one each (a row, one unit, はい), and the shop left.
	static void BuyEquipment(GameRun run)
	{
		for (int i = 0; i < 120 && run.App.gchr_x[run.App.plyIdx] != 1020; i++) run.Do("hold RightArrow 1", "wait 4");
		run.Do("hold DownArrow 4", "wait 5", "key Return", "wait 60", "key Return", "wait 30", "key Return", "wait 60", "key Return", "wait 60");
		Assert.Contains("かわのよろい", run.Screen);
		run.Do("key Return", "wait 20", "key Return", "wait 20", "key RightArrow", "wait 5", "key Return", "wait 20", "key Return", "wait 20",
			"key RightArrow", "wait 10", "key Return", "wait 20", "key Return", "wait 20", "key RightArrow", "wait 5", "key Return", "wait 20", "key Return", "wait 20",
			"key Escape", "wait 30");
		Assert.Equal(2860, run.App.scr_hensu[469]);
	}

	static int HeldWeapons(GameRun run)
	{
		int n = 0;
		for (int i = 0; i < 150; i++) if (run.App.scr_hensu[1860 + i] != -1) n++;
		return n;
	}

	// The hero's HP (scr_hensu 555/1276).
	static int HeroHp(GameRun run) { return (run.App.scr_hensu[555] & 0xffff) | (run.App.scr_hensu[1276] << 16); }

	[Fact]
	public void AnItemUsedFromTheItemsScreenHealsTheChosenHeroAndItsCountGoesDown()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			// State set-up: a new game holds no herbs and starts at full HP (27).
			run.App.scr_flg[720] = 2;
			run.App.scr_hensu[555] = 5;
			run.Do("tap 900 350", "wait 30", "tap 70 95", "wait 30");
			Assert.Contains("ＨＰを少し回復する。", run.Screen);
			// The selected row taken again, then the hero's button.
			run.Do("tap 250 240", "wait 20");
			Assert.Contains("誰に使いますか？", run.Screen);
			run.Do("tap 330 348", "wait 20");
			Assert.Contains("アルトのＨＰが２２回復した。", run.Screen);
			Assert.Equal(27, HeroHp(run));
			Assert.Equal(1, run.App.scr_flg[720]);

			// At full HP the herb does nothing and is kept; back ends the use and keeps the list.
			run.Do("tap 480 320", "wait 20", "tap 330 348", "wait 20");
			Assert.Contains("使用できませんでした。", run.Screen);
			Assert.Equal(1, run.App.scr_flg[720]);
			run.Do("tap 480 320", "wait 20", "key Escape", "wait 20");
			Assert.Equal(48, run.App.mnuFlg);
			Assert.Equal(0, run.App.item_use_mode);
			Assert.Contains("やくそう", run.Screen);

			// The last herb: the use ends after its message and the list is empty.
			run.App.scr_hensu[555] = 20;
			run.Do("tap 250 240", "wait 20", "tap 330 348", "wait 20");
			Assert.Contains("アルトのＨＰが７回復した。", run.Screen);
			run.Do("tap 480 320", "wait 20");
			Assert.Equal(0, run.App.scr_flg[720]);
			Assert.Equal(0, run.App.mnuFlg & 0x80);
			Assert.Equal(48, run.App.mnuFlg);
			Assert.DoesNotContain("やくそう", run.Screen);
			Assert.Contains("[set_012 0,0 ", run.Screen);	// the items screen is still drawn
			run.Do("key Escape", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
		}
	}

	[Fact]
	public void AWeaponIsDiscardedThroughItsConfirm()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			BuyEquipment(run);
			// Items -> the weapons tab; taking the row marks it, then the discard button and はい.
			run.Do("tap 900 350", "wait 30", "tap 70 95", "wait 30", "tap 340 129", "wait 20");
			Assert.Contains("どうのつるぎ", run.Screen);
			run.Do("tap 250 240", "wait 10");
			Assert.Equal(1, run.App.shop_price_list[0]);
			run.Do("tap 40 570", "wait 20");
			Assert.Contains("このアイテムを捨てますか？", run.Screen);
			run.Do("tap 640 348", "wait 10", "tap 640 348", "wait 20");
			Assert.Contains("武器を捨てました。", run.Screen);
			Assert.Equal(0, HeldWeapons(run));
			run.Do("key Return", "wait 20");
			Assert.DoesNotContain("どうのつるぎ", run.Screen);
		}
	}

	[Fact]
	public void EquippingAWeaponChangesTheStatsRemovingRestoresThemAndTheCardSlotStaysLocked()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			BuyEquipment(run);
			run.Do("tap 900 350", "wait 30", "tap 250 125", "wait 10", "tap 250 125", "wait 30");
			Assert.Contains("何も装備されていません。", run.Screen);
			Assert.Matches(@"483, 167  3\n", run.Screen);		// ATK 3

			// The weapon slot (taken again by a second tap) opens its list one level up the menu
			// stack: back returns to the slots only.
			run.Do("tap 200 250", "wait 20");
			Assert.Contains("どうのつるぎ", run.Screen);
			Assert.DoesNotContain("武　器", run.Screen);
			run.Do("key Escape", "wait 20");
			Assert.Equal(48, run.App.mnuFlg);
			Assert.Contains("武　器", run.Screen);

			// Equip: ATK 3 -> 13 (どうのつるぎ +10).
			run.Do("tap 200 250", "wait 20", "tap 250 250", "wait 20");
			Assert.Equal(100, run.App.scr_hensu[675]);
			Assert.Matches(@"473, 167  13\n", run.Screen);
			Assert.Contains("133, 259  どうのつるぎ", run.Screen);
			Assert.Equal(0, HeldWeapons(run));

			// Remove (装備を外す, the list's first row): ATK 3 again, the weapon back in the bag.
			run.Do("tap 200 250", "wait 20");
			Assert.Contains("装備を外す", run.Screen);
			run.Do("tap 250 250", "wait 20");
			Assert.Equal(-1, run.App.scr_hensu[675]);
			Assert.Matches(@"483, 167  3\n", run.Screen);
			Assert.Equal(1, HeldWeapons(run));

			// The armour slot (taken, then its list): かわのよろい, DEF 6 -> 11.
			run.Do("tap 200 400", "wait 20", "tap 200 400", "wait 20", "tap 250 250", "wait 20");
			Assert.Equal(180, run.App.scr_hensu[683]);
			Assert.Matches(@"6\d\d, 167  11\n", run.Screen);

			// The third card slot is paid: with no currency (the billing stand-in sells none) it stays locked.
			run.Do("tap 600 460", "wait 10", "tap 600 460", "wait 20");
			Assert.Equal(4, run.App.selEqu);
			Assert.Contains("所持している魔精石が足りません！", run.Screen);
			Assert.Equal(0, run.App.sys_save[135]);
		}
	}
}
