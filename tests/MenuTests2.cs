// The main menu's other screens, from a new game - memo/quests, magic lab, weapon workshop,
// tactics, farm, and the system menu's save and load, skills, options, encyclopedia, help and return to title.
using Xunit;

public class MenuTests2
{
	static void Press(GameRun run, int x, int y)
	{
		run.Do($"tap {x} {y}", "wait 5", $"tap {x} {y}", "wait 30");
	}

	// ＮＥＷ　ＧＡＭＥ, the terms, NORMAL, the story played to story (GameRun.Story), then the field's
	// menu button: the 10 icons.
	static void NewGameMenu(GameRun run, int story = 0)
	{
		run.NewGame();
		if (story > 0) run.Story(story);
		run.Do("tap 900 350", "wait 30");
		Assert.Equal(32, run.App.mnuFlg);
	}

	// An icon's touch area is its 32x32 frame at the grid position (menu_main_draw / menu_sys_draw).
	static void Open(GameRun run, int x, int y, int selMnu)
	{
		run.Do($"tap {x} {y}", "wait 30");
		Assert.Equal(48, run.App.mnuFlg);
		Assert.Equal(selMnu, run.App.selMnu);
	}

	static void BackToIcons(GameRun run)
	{
		run.Do("key Escape", "wait 30");
		Assert.Equal(32, run.App.mnuFlg);
	}

	[Fact]
	public void MemoListsATakenQuestAndBacksOut()
	{
		using (GameRun run = new GameRun())
		{
			NewGameMenu(run);
			Open(run, 435, 140, 2);
			Assert.Contains("ストーリークエスト", run.Screen);
			Assert.Contains("受注しているクエストがありません。", run.Screen);
			BackToIcons(run);

			// State set-up: no script of this data hands out a quest, so quest 0 is taken here.
			run.App.scr_flg[400] = 1;
			Open(run, 435, 140, 2);
			Assert.Contains("ストーリークエスト０１", run.Screen);
			Assert.Contains("村の外へ", run.Screen);
			Assert.Contains("魔物を倒してみよう。", run.Screen);
			Assert.Contains("草原の魔物はそれほど強くない。", run.Screen);
			BackToIcons(run);
		}
	}

	[Fact]
	public void MagicLabTakesAnInvestmentTheWorkshopOpensAndALoadFromTheFieldRestoresTheSavedLevel()
	{
		using (GameRun run = new GameRun())
		{
			// Locked below story 120 (icon drawn dim, tap refused); the elder's next talk gives 120.
			NewGameMenu(run, 77);
			run.Do("tap 615 130", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);
			run.Do("key Escape", "wait 30");
			Assert.Equal(0, run.App.mnuFlg);
			run.Elder(2);
			run.Do("tap 900 350", "wait 30");
			Open(run, 615, 130, 3);
			Assert.Contains("物理スキル研究所", run.Screen);
			Assert.Contains("魔法スキル研究所", run.Screen);
			Assert.Contains("投資する", run.Screen);
			// 投資する on the physical lab: 100 gold for LV 2 (confirm: after the walk the game is in key
			// mode, where the selected lab's button takes no touch).
			int gold = run.App.scr_hensu[469];
			run.Do("key Return", "wait 30");
			Assert.Equal(1, run.App.scr_hensu[3481]);
			Assert.Contains("  " + (gold - 100) + "\n", run.Screen);
			BackToIcons(run);

			// Icon 4, the weapon workshop: its three jobs and the character question.
			Open(run, 795, 100, 4);
			Assert.Contains("武器の強化", run.Screen);
			Assert.Contains("誰を選びますか？", run.Screen);
			BackToIcons(run);

			// System -> save to slot 1 (savedata2): 7000 flag bytes, then the variables as
			// little-endian shorts from byte 7000.
			Open(run, 430, 320, 7);
			run.Do("tap 160 110", "wait 30", "tap 480 330", "wait 20", "tap 560 350", "wait 20");
			byte[] file = System.IO.File.ReadAllBytes(System.IO.Path.Combine(run.save, "savedata2"));
			Assert.Equal(19000, file.Length);
			Assert.Equal(1, file[7000 + 3481 * 2] | file[7000 + 3481 * 2 + 1] << 8);
			Assert.Equal(9, file[7000 + 460 * 2] | file[7000 + 460 * 2 + 1] << 8);
			run.Do("key Escape", "wait 30", "key Escape", "wait 30", "key Escape", "wait 30");
			Assert.Equal(32, run.App.mnuFlg);

			// A second investment after the save, then the system menu opened again offers load: it
			// loads on the field, LV back to the saved one.
			Open(run, 615, 130, 3);
			run.Do("key Return", "wait 30");
			Assert.Equal(2, run.App.scr_hensu[3481]);
			BackToIcons(run);
			Open(run, 430, 320, 7);
			run.Do("tap 340 135", "wait 30");
			Assert.Equal(11, run.App.selMnu);
			run.Do("tap 480 330", "wait 20");
			Assert.Contains("データ．１をロードしますか？", run.Screen);
			run.Do("tap 560 350", "wait 200");
			Assert.Equal(13, run.App.gamPha);
			Assert.Equal(0, run.App.mnuFlg);
			Assert.Equal(9, run.App.scr_hensu[460]);
			Assert.Equal(1, run.App.scr_hensu[3481]);
		}
	}

	// Story 77 (GameRun.Story): the elder's talks and a battle won on the grass field.
	[Fact]
	public void FarmEncyclopediaAndTacticsOpenAndReturnToTitleAfterTheTacticsScreenTakesOneYes()
	{
		using (GameRun run = new GameRun())
		{
			NewGameMenu(run, 77);
			// Icon 8, the farm (story 75).
			Open(run, 615, 315, 8);
			Assert.Contains("空きエリア", run.Screen);
			// 設備編集 (button key 25), the first plot, 畑, then はい: the plot holds a field.
			run.Do("tap 600 575", "wait 30");
			Assert.Contains("設備をセット", run.Screen);
			run.Do("tap 100 290", "wait 30");
			Assert.Contains("何を設置しますか？", run.Screen);
			run.Do("tap 110 365", "wait 30");
			Assert.Contains("畑を設置しますか？", run.Screen);
			run.Do("tap 620 363", "wait 30");
			Assert.Equal(1, run.App.scr_hensu[3690]);
			Assert.Contains("畑　をセットした！", run.Screen);
			run.Do("tap 480 320", "wait 30");
			// 使い魔小屋 on the second plot; under 管理 (key 24) it opens the familiar book.
			run.Do("tap 360 290", "wait 30", "tap 360 290", "wait 30", "tap 400 365", "wait 30", "tap 620 363", "wait 30");
			Assert.Equal(2, run.App.scr_hensu[3691]);
			run.Do("tap 480 320", "wait 30", "tap 410 575", "wait 30");
			Assert.Contains("使い魔を配置", run.Screen);
			run.Do("tap 360 290", "wait 30", "tap 360 290", "wait 30");
			Assert.Contains("【スライム系】", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(8, run.App.selMnu);
			Assert.Contains("管　理", run.Screen);
			BackToIcons(run);

			// System -> encyclopedia: the habitat heading, then the monster defeated in the story's battle,
			// スライム (No.1) or コウモリ (No.2).
			Open(run, 430, 320, 7);
			run.Do("tap 250 310", "wait 60");
			Assert.Equal(14, run.App.selMnu);
			Assert.Contains("｢草原｣", run.Screen);
			string screen = run.Screen;
			Assert.True(screen.Contains("スライム") || screen.Contains("コウモリ"));
			int row = screen.Contains("スライム") ? 1 : 2;
			for (int i = 0; i < row; i++) run.Do("key DownArrow", "wait 20");
			run.Do("wait 30");
			Assert.Contains("No.00" + row, run.Screen);
			Assert.Contains("ドロップアイテム", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(7, run.App.selMnu);
			Assert.Equal(48, run.App.mnuFlg);
			BackToIcons(run);

			// Icon 6: the formation tab first, then the plans tab (touch key 35).
			Open(run, 250, 310, 18);
			Assert.Contains("移動させたいキャラを選んでください。", run.Screen);
			Assert.Contains("FRONT", run.Screen);
			// The hero (slot 0, FRONT cell) is taken and put in the BACK cell of the same line.
			Assert.Equal(0, run.App.scr_hensu[699]);
			run.Do("tap 360 270", "wait 20", "tap 568 270", "wait 30");
			Assert.Equal(1, run.App.scr_hensu[699]);
			// Its empty second-row cell has no partner to drag along: slot 698 is not written.
			Assert.Equal(-1, run.App.scr_hensu[698]);
			run.Do("tap 480 100", "wait 30");
			Assert.Equal(19, run.App.selMnu);
			Assert.Contains("作戦を変更するキャラを選んでください。", run.Screen);
			Assert.Contains("バランス重視で！", run.Screen);
			BackToIcons(run);

			// System -> タイトルに戻る: after the tactics screen, one はい still reaches the title.
			run.Do("tap 430 320", "wait 30", "tap 610 315", "wait 10", "tap 610 315", "wait 30");
			Assert.Contains("タイトルに戻りますか？", run.Screen);
			run.Do("tap 620 370", "wait 10", "tap 620 370", "wait 300");
			Assert.Equal(7, run.App.gamPha);
			Assert.Equal(0, run.App.mnuFlg);
			Assert.Contains("ＮＥＷ　ＧＡＭＥ", run.Screen);
		}
	}

	// The slime's talk on the grass field: スラち (companion 5, kind 0) joins the hero's line in the
	// formation (slot 3) and the monster book (scr_hensu[3751]); a second talk adds nothing.
	[Fact]
	public void SuraChiJoinsOnceByTheSlimesTalkAndTacticsTheBookAndStatusShowIt()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Slime(0);
			Assert.Contains("ぷるぷる。　ぼく　スラち。", run.Screen);
			run.Do("key Return", "wait 60");
			Assert.Contains("スラちが　仲間になった！", run.Screen);
			run.Do("key Return", "wait 60", "key Return", "wait 60");
			Assert.Contains("いっしょに　いこうね。", run.Screen);
			run.Do("key Return", "wait 60");
			Assert.Equal(new short[] { 0, -1, -1, 5, -1, -1 }, run.App.scr_hensu[1211..1217]);
			Assert.Equal(1, run.App.scr_hensu[3751]);

			// Tactics: its sprite in the hero's line; the book tab (third, open with a companion) lists
			// it, and the entry shows its text.
			run.Do("tap 900 350", "wait 30");
			Open(run, 250, 310, 18);
			Assert.Contains("[set1_020 ", run.Screen);
			run.Do("tap 660 100", "wait 60");
			Assert.Equal(20, run.App.selMnu);
			Assert.Contains("スラち", run.Screen);
			run.Do("key RightArrow", "wait 30", "key DownArrow", "wait 30");
			Assert.Contains("草原で仲間になったスライム。", run.Screen);
			Assert.Contains("属性：業", run.Screen);
			run.Do("key Escape", "wait 30");
			BackToIcons(run);

			// Status -> skills: the companion's cell (beside the hero's) lists its skill slots.
			run.Do("tap 70 280", "wait 10", "tap 70 280", "wait 30", "key Return", "wait 30", "tap 540 600", "wait 30");
			Assert.Contains("にらみ", run.Screen);
			Assert.Contains("アルトがＬＶ２０で解放", run.Screen);
		}
	}

	// The second slime on the grass field (2,7) gives スラすけ (kind 2) to the book only; put in
	// スラち's party slot through the book, it frees スラち for the farm's companion hut, which
	// refuses a kind the party holds (otomon_use_chk).
	[Fact]
	public void SuraSukeTakesSuraChisPlaceInThePartyAndTheFarmsHutTakesSuraChi()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Story(77);
			run.Slime(0);
			run.Do("key Return", "wait 60", "key Return", "wait 60");
			run.Do("hold DownArrow 8", "wait 10", "hold RightArrow 2", "wait 10", "key Return", "wait 60", "key Return", "wait 60");
			Assert.Contains("スラすけが　仲間になった！", run.Screen);
			run.Do("key Return", "wait 60");
			Assert.Equal(new short[] { 0, -1, -1, 5, -1, -1 }, run.App.scr_hensu[1211..1217]);

			// Tactics -> book: スラすけ (third row) into the first companion slot.
			run.Do("tap 900 350", "wait 30");
			Open(run, 250, 310, 18);
			run.Do("tap 660 100", "wait 60", "key RightArrow", "wait 30", "key DownArrow", "wait 30", "key DownArrow", "wait 30", "key Return", "wait 30");
			Assert.Contains("誰と入れ替えますか？", run.Screen);
			run.Do("key Return", "wait 30");
			Assert.Equal(2, run.App.scr_hensu[409]);
			run.Do("key Escape", "wait 30", "key Escape", "wait 30");

			// Farm: 使い魔小屋 on the first plot; under 管理 its book refuses スラすけ and places スラち.
			Open(run, 615, 315, 8);
			run.Do("tap 600 575", "wait 30", "tap 100 290", "wait 30", "tap 400 365", "wait 30", "tap 620 363", "wait 30", "tap 480 320", "wait 30");
			run.Do("tap 410 575", "wait 30", "tap 100 290", "wait 30", "key RightArrow", "wait 30", "key DownArrow", "wait 30", "key DownArrow", "wait 30", "key Return", "wait 30");
			Assert.Contains("この使い魔はパーティメンバーに入っています。", run.Screen);
			run.Do("tap 480 320", "wait 30", "key UpArrow", "wait 30", "key Return", "wait 30");
			Assert.Contains("配置しますか？", run.Screen);
			run.Do("tap 620 363", "wait 30");
			Assert.Contains("スラち　を配置した！", run.Screen);
			Assert.Equal(1, run.App.scr_hensu[3696]);
		}
	}

	[Fact]
	public void SystemMenuSkillsOptionsEncyclopediaAndHelpOpenAndLoadWithoutASaveIsRefused()
	{
		using (GameRun run = new GameRun())
		{
			NewGameMenu(run, 25);
			Open(run, 430, 320, 7);
			// Load with no save: dimmed and refused (ttlDsp 0 from menu_sys_init).
			run.Do("tap 340 135", "wait 30");
			Assert.Equal(7, run.App.selMnu);

			Press(run, 520, 135);	// skills: story 25
			Assert.Equal(12, run.App.selMnu);
			Assert.Contains("ファイア", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(7, run.App.selMnu);

			run.Do("tap 703 115", "wait 30");
			Assert.Equal(13, run.App.selMnu);
			Assert.Contains("メッセージ速度", run.Screen);
			run.Do("key Escape", "wait 30");

			run.Do("tap 250 310", "wait 30");
			Assert.Equal(14, run.App.selMnu);
			Assert.Contains("｢草原｣", run.Screen);
			Assert.Contains("？？？？？？？？？", run.Screen);
			run.Do("key Escape", "wait 30");

			run.Do("tap 432 322", "wait 30");
			Assert.Equal(15, run.App.selMnu);
			Assert.Contains("見たい項目を選んでください。", run.Screen);
			// A topic's page, then the next one; back returns to the list, then to the system menu.
			run.Do("tap 480 220", "wait 10");
			Assert.Contains("１／２", run.Screen);
			run.Do("tap 750 590", "wait 10");
			Assert.Contains("２／２", run.Screen);
			run.Do("key Escape", "wait 10");
			Assert.Contains("見たい項目を選んでください。", run.Screen);
			run.Do("key Escape", "wait 30");
			Assert.Equal(7, run.App.selMnu);
			Assert.Equal(48, run.App.mnuFlg);
		}
	}
}
