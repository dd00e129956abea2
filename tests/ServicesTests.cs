// The title's outside services as a player meets them (the EULA question and its view,
// the contact, social-page and notification buttons, the ticket gift, share), run through the
// player; the services behind them are the stand-ins of stubs/plugins, whose requests the
// screen lists as "plugin:" and "opened:" lines.
using System;
using System.IO;
using Xunit;

public class ServicesTests
{
	const string NEW_GAME = "ＮＥＷ　ＧＡＭＥ";
	const string EULA_QUESTION = "「同意する」を選んでください。";
	const string DIFFICULTY = "難易度を選択してください。";

	// Title buttons and the choices of the EULA and notification questions (layout coordinates).
	const string TAP_NEW_GAME = "tap 450 440";
	const string TAP_CONTACT = "tap 850 28";
	const string TAP_NOTIFY = "tap 850 78";
	const string TAP_SOCIAL = "tap 60 40";
	const string TAP_EULA_VIEW = "tap 480 330";
	const string TAP_DISAGREE = "tap 480 500";
	const string TAP_AGREE = "tap 480 580";
	const string TAP_NOTIFY_ON = "tap 480 470";
	const string TAP_TICKET_OK = "tap 480 560";

	// The screen after the steps, with only the requests they made (earlier ones are read off first).
	static string After(GameRun run, params string[] steps)
	{
		string unused = run.Screen;
		run.Do(steps);
		return run.Screen;
	}

	// A fresh install asks the EULA question before NEW GAME; agreeing goes on to the difficulty
	// choice, and the answer is kept: the next start goes straight there.
	[Fact]
	public void EulaIsAskedBeforeNewGameAndAgreeingStartsIt()
	{
		using (GameRun first = new GameRun())
		{
			first.DownloadToTitle();
			string screen = After(first, TAP_NEW_GAME, "wait 20");
			Assert.Contains(EULA_QUESTION, screen);
			Assert.Contains("利用規約・プライバシーポリシー", screen);
			Assert.Contains(DIFFICULTY, After(first, TAP_AGREE, "wait 30"));

			using (GameRun second = new GameRun(first.save))
			{
				second.Do("wait 600", TAP_NEW_GAME, "wait 30");
				Assert.Equal(57, second.App.gamPha);
			}
		}
	}

	// The agreement's view opens its page, and the question is still there when the player comes back.
	[Fact]
	public void EulaViewOpensThePageAndReturnsToTheQuestion()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do(TAP_NEW_GAME, "wait 20");
			string screen = After(run, TAP_EULA_VIEW, "wait 5");
			Assert.Contains("opened: http://www.publisher.example/eula/eula.html", screen);
			Assert.Contains(EULA_QUESTION, screen);
			Assert.Equal(113, run.App.gamPha);
		}
	}

	// Declining returns to the title, and NEW GAME asks again.
	[Fact]
	public void DecliningTheEulaReturnsToTheTitleAndItIsAskedAgain()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.Do(TAP_NEW_GAME, "wait 20");
			string screen = After(run, TAP_DISAGREE, "wait 30");
			Assert.Contains(NEW_GAME, screen);
			Assert.Equal(7, run.App.gamPha);
			Assert.Contains(EULA_QUESTION, After(run, TAP_NEW_GAME, "wait 20"));
		}
	}

	// 攻略／お問い合わせ hands the contact request to the plugin.
	[Fact]
	public void ContactButtonReachesThePlugin()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			string screen = After(run, TAP_CONTACT, "wait 20");
			Assert.Contains("plugin: otoiawase:", screen);
			Assert.Contains(NEW_GAME, screen);
		}
	}

	// The social icon opens the page (the app link, with the web page if the app is missing).
	[Fact]
	public void SocialIconOpensThePage()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			string screen = After(run, TAP_SOCIAL, "wait 20");
			Assert.Contains("plugin: fb://profile/", screen);
			Assert.Contains("http://www.facebook.com/", screen);
		}
	}

	// 通知設定: choosing 受け取る registers with the plugin and is kept in the system save across a
	// restart, where the question shows it as the current setting.
	[Fact]
	public void NotificationChoiceIsKeptAcrossARestart()
	{
		using (GameRun first = new GameRun())
		{
			first.DownloadToTitle();
			string screen = After(first, TAP_NOTIFY, "wait 20");
			Assert.Contains("お知らせの通知を受け取りますか？", screen);
			Assert.Contains("現在の設定：受け取らない", screen);
			screen = After(first, TAP_NOTIFY_ON, "wait 30");
			Assert.Contains("plugin: gcm: on", screen);

			using (GameRun second = new GameRun(first.save))
			{
				second.Do("wait 600");
				Assert.Equal(1, second.App.sys_save[81]);
				Assert.Contains("現在の設定：受け取る", After(second, TAP_NOTIFY, "wait 20"));
			}
		}
	}

	// A ver.txt on the server that grants tickets (EVENT = the distribution number, DATE = how
	// many) shows the gift after the EULA is accepted; OK goes on to the difficulty choice, the
	// tickets are kept, and the same distribution is not given twice.
	[Fact]
	public void TicketGiftFromVerTxt()
	{
		string root = Path.Combine(Path.GetTempPath(), "gs9root_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "data"));
		try
		{
			Directory.CreateSymbolicLink(Path.Combine(root, "Resources"), Path.Combine(GameRun.Root(), "Resources"));
			Directory.CreateSymbolicLink(Path.Combine(root, "data", "00"), Path.Combine(GameRun.Root(), "data", "00"));
			File.WriteAllText(Path.Combine(root, "data", "ver.txt"), "[START]\nEVENT=1\nDATE=3\n[END]\n");
			using (GameRun first = new GameRun(null, root))
			{
				first.DownloadToTitle();
				first.Do(TAP_NEW_GAME, "wait 20");
				string screen = After(first, TAP_AGREE, "wait 30");
				Assert.Contains("プレミアムチケットが３枚プレゼントされました！", screen);
				Assert.Contains(DIFFICULTY, After(first, TAP_TICKET_OK, "wait 30"));
				Assert.Equal(3, first.host.game.GetTicket(first.App));

				using (GameRun second = new GameRun(first.save, root))
				{
					second.Do("wait 600", TAP_NEW_GAME, "wait 30");
					Assert.Equal(57, second.App.gamPha);
					Assert.Equal(3, second.host.game.GetTicket(second.App));
				}
			}
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}

	// A damage milestone reached in play (the script's flags 224 and 227) hands its share text
	// over once and marks it sent in the system save.
	[Fact]
	public void DamageMilestoneIsSharedOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.DownloadToTitle();
			run.App.scr_flg[224] = 1;
			run.App.scr_flg[227] = 1;
			string screen = After(run, "wait 5");
			Assert.Contains("plugin: share: 1回の戦闘で100万ダメージを達成しました！", screen);
			Assert.Equal(1, run.App.sys_save[78]);

			run.App.scr_flg[227] = 1;
			Assert.DoesNotContain("plugin: share:", After(run, "wait 5"));
		}
	}

	// ＮＥＷ　ＧＡＭＥ, the terms, NORMAL, then the field's menu button: the main menu's icons
	// with the reward (bottom left), share (bottom middle) and trophy (bottom right) buttons.
	static void NewGameToMainMenu(GameRun run)
	{
		run.NewGame();
		run.Do("tap 900 350", "wait 30");
		Assert.Equal(32, run.App.mnuFlg);
	}

	// The menu's reward button asks for a video; none is available, so the game's failure dialog
	// shows and neither the paid points nor the day's view count change.
	[Fact]
	public void RewardedVideoFromTheMenuFailsAndPaysNothing()
	{
		using (GameRun run = new GameRun())
		{
			NewGameToMainMenu(run);
			short[] paid = (short[])run.App.kakin_hensu.Clone();
			sbyte views = run.App.sys_save[194];
			string screen = After(run, "tap 135 510", "wait 30");
			Assert.Contains("plugin: maio: no ad", screen);
			Assert.Contains("動画広告を最後まで再生できませんでした。", screen);
			Assert.Equal(paid, run.App.kakin_hensu);
			Assert.Equal(views, run.App.sys_save[194]);
		}
	}

	// The share button (shown while the シェアボタン option, sys_save[72], is on, as on a new
	// install) hands the menu's share text over.
	[Fact]
	public void MenuShareButtonHandsItsTextOver()
	{
		using (GameRun run = new GameRun())
		{
			NewGameToMainMenu(run);
			Assert.Equal(1, run.App.sys_save[72]);
			string screen = After(run, "tap 503 498", "wait 30");
			Assert.Contains("plugin: share: 冒険を楽しんでいます！", screen);
			Assert.Equal(32, run.App.mnuFlg);
		}
	}

	// With ads on (the guide's talk turns sys_save[70] on), loading a map asks for a banner: no ad is
	// ever available, so the request ends in the game's no-ad branch and the field plays (the map
	// shows and the menu opens). A save from the system menu then requests an interstitial after its
	// countdown: the stand-in loads none, the game takes its no-ad branch at once, and play goes on
	// (the menus close and the hero walks).
	[Fact]
	public void BannerAndInterstitialEndInTheirNoAdBranches()
	{
		using (GameRun run = new GameRun())
		{
			run.NewGame();
			run.Do("hold UpArrow 8", "wait 10", "key Return", "wait 60", "key Return", "wait 30", "key Return", "wait 60",
				"key Return", "wait 30");
			Assert.Equal(1, run.App.sys_save[70]);
			// Back down to row 7, out of the town's east exit onto the grass field and back into the town.
			run.Do("hold DownArrow 4", "wait 10", "hold RightArrow 60", "wait 140", "hold LeftArrow 8", "wait 300");
			Assert.Equal(13, run.App.gamPha);
			Assert.Equal(9, run.App.scr_hensu[460]);
			Assert.Contains("[map_000", run.Screen);
			run.Do("key Menu", "wait 40");
			Assert.Equal(32, run.App.mnuFlg);
			// System -> save -> slot 1 -> はい.
			string screen = After(run, "tap 430 320", "wait 30", "tap 160 110", "wait 30",
				"tap 480 330", "wait 20", "tap 560 350", "wait 60");
			Assert.Contains("データ．１にセーブしました。", screen);
			Assert.Contains("plugin: ad: interstitial load 0", screen);
			Assert.Contains("plugin: ad: interstitial show request: none loaded", screen);
			Assert.DoesNotContain("plugin: ad: interstitial show 0", screen);
			Assert.Equal(0, (int)typeof(gameSystem).GetField("admob_show_interstitial_flg",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(run.host.game));
			int x = run.App.gchr_x[run.App.plyIdx];
			run.Do("key Escape", "wait 30", "key Escape", "wait 30", "key Escape", "wait 30", "key Escape", "wait 30");
			Assert.Equal(0, run.App.mnuFlg);
			run.Do("hold LeftArrow 5", "wait 10");
			Assert.True(run.App.gchr_x[run.App.plyIdx] < x);
		}
	}
}
