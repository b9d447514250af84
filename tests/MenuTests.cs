/*
 * Starts the game against a local server and drives its main menu with pressed buttons, keys and
 * touches. Each check reads the dialogs line, the texts of the screen dump or the printed output,
 * covering the store, boosts, settings, about, exit, cookie consent, ads and analytics. The second
 * class works in-process under the shared engine collection. It writes profiles with the game's
 * own currency and prefs classes into a fresh data folder that a later start reads, builds the
 * rating manager or power-up controller by hand, and checks the encrypted prefs. Starts that share
 * a folder run one after another, and each sees what the earlier one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static MenuTests;
using Object = UnityEngine.Object;

/// <summary>The main menu's shop, boosts, settings, leaderboard and dialogs, through the start.</summary>
public class MenuTests {
	/// <summary>
	/// Any further arguments are appended after the data folder and server.
	/// </summary>
	internal static Started Start(Server server, string data, params string[] more) {
		return new Started(new[] { "--data", data, "--server", server.Address }.Concat(more).ToArray());
	}

	/// <summary>
	/// Three seconds for the start, then the tutorial is skipped so the main menu is on top.
	/// </summary>
	internal static void Menu(Started game) {
		game.Screen("wait 3", "press Tutorial.SkipTutorial", "wait 1");
	}

	/// <summary>
	/// The dump's second line lists the open dialogs; a dump of one line throws an index error.
	/// </summary>
	static string Dialogs(string screen) {
		return screen.Split('\n')[1];
	}

	[Fact]
	public void StoreListsPacksAndAnswersEveryPurchaseUnpaid() {
		using (Server server = new Server())
		using (Started game = Start(server, Started.NewDataFolder())) {
			Menu(game);
			string s = game.Screen("press MainMenuDialogController.ShowStore", "wait 1");
			Assert.Equal("dialogs: mainMenu, shop, StoreTab", Dialogs(s));
			// Paid packs show the store's formatting, a comma and a euro sign. The coin pile costs
			// 18 gems, and a new profile holds 5 gems.
			foreach (string text in new[] { "shopTitle: Store", "someGemsCountText: 20", "wagonOfGemsCountText: 4500", "someGemsPriceText: 0,99 €",
				"wagonOfGemsPriceText: 49,99 €", "someCoinsPriceText: 18", "availableGems: 5", "availableCoins: 0" }) {
				Assert.Contains(text, s);
			}
			// Sent without waiting: all six purchases are queued and answered by the next dump.
			foreach (string pack in new[] { "Some", "SomeMore", "BucketOf", "SackOf", "ChestOf", "WagonOf" }) {
				game.Send("press IAPController.Purchase" + pack + "Gems");
			}
			s = game.Screen("wait 1");
			// None is paid, so each purchase is declined and the balance stays at 5 gems.
			Assert.Equal(6, Regex.Matches(game.Output, "failed: PaymentDeclined").Count);
			Assert.Contains("gems 5 | coins 0", s);

			// 18 gems against 5 opens the not-enough dialog and leaves the balance unchanged.
			s = game.Screen("press IAPController.PurchaseSomeCoins");
			Assert.Equal("dialogs: mainMenu, notEnoughGemsInfoDialog", Dialogs(s));
			Assert.Contains("gems 5 | coins 0", s);
			// Closing that dialog leads back into the store.
			Assert.Equal("dialogs: mainMenu, shop, StoreTab", Dialogs(game.Screen("press NoEnoughGemsToBuyCinsDialogController.CloseAndShowShop")));
			game.Screen("press IAPController.RestoreTransactions");
			Assert.Contains("nothing to restore", game.Output);
			// Escape closes the store; a touch in the middle keeps it open, and one in the corner
			// closes it again.
			Assert.DoesNotContain("shop", Dialogs(game.Screen("key Escape")));
			Assert.Contains("shop", Dialogs(game.Screen("press MainMenuDialogController.ShowStore", "touch 540 960", "release")));
			Assert.DoesNotContain("shop", Dialogs(game.Screen("touch 10 10", "release")));
		}
	}

	[Fact]
	public void BoostsShowLevelsAndPricesAndSendShortPlayersToTheStore() {
		using (Server server = new Server())
		using (Started game = Start(server, Started.NewDataFolder())) {
			Menu(game);
			string s = game.Screen("press MainMenuDialogController.ShowStore", "press StoreTabsController.ShowBoostsTab");
			Assert.Equal("dialogs: mainMenu, shop, BoostsTab", Dialogs(s));
			foreach (string boost in new[] { "Shield", "Wings", "Haste", "Score" }) {
				// A new profile has every boost at level 0: the first upgrade costs 200 and no
				// level is green.
				Assert.Contains("BoostsTab/" + boost + "/upgradeButton/priceText: 200", s);
				Assert.Contains("BoostsTab/" + boost + "/images: gray gray gray gray gray gray", s);
			}
			// With no coins, the upgrade switches to the store tab instead and spends nothing.
			s = game.Screen("press BoostsController.UpgradeHaste");
			Assert.Equal("dialogs: mainMenu, shop, StoreTab", Dialogs(s));
			Assert.Contains("gems 5 | coins 0", s);
		}
	}

	[Fact]
	public void SettingsSwitchMusicAndSoundAndAreKept() {
		string data = Started.NewDataFolder();
		using (Server server = new Server()) {
			using (Started game = Start(server, data)) {
				Menu(game);
				// Both switches start on in a new profile.
				Assert.Contains("buttons: loginToFBButton, musicButtonOn, soundButtonOn", game.Screen("press MainMenuDialogController.ShowSettings"));
				string s = game.Screen("press SettingsDialogController.TurnMusicOff", "press SettingsDialogController.TurnSoundOff");
				Assert.Contains("buttons: loginToFBButton, musicButtonOff, soundButtonOff", s);
				s = game.Screen("press SettingsDialogController.TurnMusicOn");
				Assert.Contains("musicButtonOn, soundButtonOff", s);
				// Turning the music back on plays it at once.
				Assert.Contains("played sound: music", s);
				// Music goes off again, then the game is left through the exit dialog before the
				// second start reads the folder.
				game.Send("press SettingsDialogController.TurnMusicOff", "key Escape", "press ExitDialogController.Exit");
			}
			using (Started game = Start(server, data)) {
				// The second launch shows the cookie consent, which is accepted before the
				// settings open.
				string s = game.Screen("wait 3", "press CookiesConsentDialogController.Accept", "press MainMenuDialogController.ShowSettings");
				Assert.Contains("musicButtonOff, soundButtonOff", s);
				Assert.DoesNotContain("played sound: music", s);
				// Effects are muted: the race's count-down beeps are not heard.
				s = game.Screen("press MainMenuDialogController.PlaySinglePlayer", "wait 4.5");
				Assert.Contains("race: GameIsRunning", s);
				Assert.DoesNotContain("played sound", s);
			}
		}
	}

	[Fact]
	public void AboutExitAndCookieConsentLeadToTheMenu() {
		string data = Started.NewDataFolder();
		using (Server server = new Server()) {
			using (Started game = Start(server, data)) {
				Menu(game);
				string s = game.Screen("press MainMenuDialogController.ShowAbout");
				Assert.Equal("dialogs: mainMenu, infoDialog", Dialogs(s));
				Assert.Contains("infoDialog/titleText: About", s);
				// Escape on the menu asks before exiting.
				Assert.Contains("exitDialog/areYouSureText: Do you really want to exit?", game.Screen("key Escape", "wait 0.1"));
				game.Send("press ExitDialogController.Exit");
				// Quit returns the whole output, including what the exit prints.
				string output = game.Quit();
				Assert.Contains("GoogleAnalytics: event Exit Dialog | Exit | Exit the Game | 0", output);
				// No entry ad is asked for on a first launch.
				Assert.DoesNotContain("AdMob: request entry", output);
			}
			// The second launch asks for consent: the exit saved the first.
			using (Started game = Start(server, data)) {
				string s = game.Screen("wait 3");
				Assert.Contains("cookiesConsentDialog", Dialogs(s));
				// runs 2 counts the launches kept in the profile.
				Assert.Contains("runs 2", s);
				// With a server running, all four connectors connect.
				Assert.Equal(4, Regex.Matches(s, @"connectorStatus: Connected\n").Count);
				Assert.Matches(@"url http\S+privacy_policy", game.Screen("press CookiesConsentDialogController.Details"));
				Assert.Equal("dialogs: mainMenu", Dialogs(game.Screen("press CookiesConsentDialogController.Accept")));
				Assert.DoesNotContain("AdMob: request entry", game.Output);
			}
			// From the third launch on: the main menu at once, and the entry ad is asked for.
			using (Started game = Start(server, data)) {
				string s = game.Screen("wait 3");
				Assert.Equal("dialogs: mainMenu", Dialogs(s));
				Assert.Contains("loginToFBText: Log in with Facebook", s);
				Assert.Contains("photon: Connected | in lobby", s);
				Assert.Contains("AdMob: request entry", game.Output);
			}
		}
	}

	[Fact]
	public void AdsAreAskedForAndAnalyticsAndTapjoyPrint() {
		using (Server server = new Server()) {
			using (Started game = Start(server, Started.NewDataFolder())) {
				Menu(game);
				// What one finish in three does: no interstitial is loaded, so a new one is asked for.
				game.Screen("press Ads.ShowAd");
				Assert.Contains("AdMob: request interstitial", game.Output);
				game.Screen("press MainMenuDialogController.PlaySinglePlayer");
				// A single-player start prints these lines: the banner is asked for and the entry
				// ad cancelled, but nothing is shown.
				foreach (string line in new[] { "Tapjoy: Android API binding installed", "Tapjoy: user id from TapjoyCallbacksSample: \"\"",
					"AdMob: request banner", "AdMob: cancel entry", "GoogleAnalytics: event SingleplayerGame | NewGame | new | 5" }) {
					Assert.Contains(line, game.Output);
				}
				Assert.DoesNotContain("AdMob: show", game.Output);
			}
			// The test bot's analytics print their events instead of sending them.
			using (Started game = Start(server, Started.NewDataFolder(), "--bot")) {
				Menu(game);
				// The bot starts, then a coin purchase runs; its debit of 18 gems is printed as an
				// analytics event.
				game.Screen("press Agent.StartTheBot", "press IAPController.PurchaseSomeCoins");
				Assert.Contains("Analytics Log Event: IAP | Debit Gems | DEBIT | 18", game.Output);
			}
		}
	}
}

/// <summary>The menu's rules in-process, and the jobs that need a profile made first by the game's classes.</summary>
[Collection("engine")]
public class MenuRuleTests {
	/// <summary>
	/// Points the engine at a new data folder, credits the amounts on top of a new profile's and
	/// saves them. Returns that folder for a start, and the engine's data path stays set to it.
	/// </summary>
	static string Profile(long gems, long coins) {
		EngineHost.DataPath = Started.NewDataFolder();
		CurrencyController currency = new CurrencyController();
		currency.CreditAmmount(DebitableItem.DebitalbeItemType.GEMS, gems);
		currency.CreditAmmount(DebitableItem.DebitalbeItemType.COINS, coins);
		currency.Save();
		return EngineHost.DataPath;
	}

	// The start's whole scene in this process, where only a test can have the store pay.
	[Fact]
	public void PaidGemPacksAddEachPacksGems() {
		EngineHost.DataPath = Started.NewDataFolder();
		// Nothing answers on a free port, and the settings URL names a missing file, as in the
		// launch tests.
		PhotonNetwork.ServerAddress = "127.0.0.1:" + Server.FreePort();
		ConfigConnector.ANDROID_SETTINGS_URL = "file:///nonexistent/settings.json";
		// The objects alive before the scene is built. The finally block destroys only the roots
		// made since, then runs a frame so the destruction takes effect.
		var before = new System.Collections.Generic.HashSet<GameObject>(EngineHost.AllObjects);
		EngineHost.BeginScene();
		TrackScene.Build();
		Scene.Build(false, false);
		EngineHost.EndScene();
		try {
			EngineHost.Run(0.5f);
			int gems = IAPController.iapc.GetGems();
			// The flag pays for one purchase: 20 gems for the smallest pack, 260 for a bucket. The
			// third purchase is not paid and adds nothing.
			UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase = true;
			IAPController.iapc.PurchaseSomeGems();
			Assert.Equal(gems + 20, IAPController.iapc.GetGems());
			UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase = true;
			IAPController.iapc.PurchaseBucketOfGems();
			Assert.Equal(gems + 20 + 260, IAPController.iapc.GetGems());
			IAPController.iapc.PurchaseBucketOfGems();
			Assert.Equal(gems + 20 + 260, IAPController.iapc.GetGems());
		} finally {
			InProcess.DestroyRootsSince(before);
			EngineHost.Frame();
		}
	}

	[Fact]
	public void CoinsCostTheWholePriceInGems() {
		// 13 gems here and the 5 of a new profile: exactly the price of the smallest pile.
		using (Server server = new Server())
		using (Started game = Start(server, Profile(13, 0))) {
			Menu(game);
			string s = game.Screen("press MainMenuDialogController.ShowStore", "press IAPController.PurchaseSomeCoins", "wait 1");
			Assert.Contains("gems 0 | coins 2000", s);
			Assert.Contains("availableCoins: 2000", s);
			Assert.Contains("played sound: gemCollected", s);
			// With no gems left, the second pile is refused.
			s = game.Screen("press IAPController.PurchaseSomeCoins");
			Assert.Contains("notEnoughGemsInfoDialog", s);
			Assert.Contains("gems 0 | coins 2000", s);
		}
	}

	[Fact]
	public void UpgradesPayEachLevelsPriceUpToTheTopAndAreKept() {
		// The six prices of one boost, and one coin short of the second level of another.
		string data = Profile(0, 200 + 700 + 2500 + 8500 + 25000 + 150000 + 200 + 699);
		using (Server server = new Server()) {
			using (Started game = Start(server, data)) {
				Menu(game);
				string s = game.Screen("press MainMenuDialogController.ShowStore", "press StoreTabsController.ShowBoostsTab",
					"press BoostsController.UpgradeWings", "press BoostsController.UpgradeWings");
				// Wings has paid 200 and 700 so far. Its whole row of six costs 186,900 coins and
				// Score's first level 200, which leaves 699, one short of Score's second level at
				// 700.
				Assert.Contains("Wings/images: green green gray gray gray gray", s);
				Assert.Contains("Wings/upgradeButton/priceText: 2500", s);
				// Four presses reach level six; the fifth finds Wings at the top.
				for (int i = 0; i < 5; i++) {
					game.Send("press BoostsController.UpgradeWings");
				}
				// Score's first level costs 200. The second press, with 699 left, sends the player
				// to the store tab.
				s = game.Screen("press BoostsController.UpgradeScore", "press StoreTabsController.ShowBoostsTab", "press BoostsController.UpgradeScore");
				Assert.Contains("dialogs: mainMenu, shop, StoreTab", s);
				Assert.Contains("coins 699", s);
				s = game.Screen("press StoreTabsController.ShowBoostsTab");
				Assert.Contains("Wings/images: green green green green green green", s);
				Assert.Contains("Wings/maxPanel/maxText: Max", s);
				Assert.DoesNotContain("Wings/upgradeButton", s);
				Assert.Contains("Score/images: green gray gray gray gray gray", s);
			}
			// The next start on the same folder keeps both levels.
			using (Started game = Start(server, data)) {
				Menu(game);
				string s = game.Screen("press MainMenuDialogController.ShowStore", "press StoreTabsController.ShowBoostsTab");
				Assert.Contains("Wings/maxPanel/maxText", s);
				Assert.Contains("Score/upgradeButton/priceText: 700", s);
			}
		}
	}

	/// <summary>The rating clock and launch count of a profile first launched that many days ago.</summary>
	static void Launched(double daysAgo, int launches) {
		// The clock is stored as the ticks of that many days ago, with nothing elapsed.
		PlayerPrefs.SetString("TimeData", "{\"SystemTime\":" + DateTime.UtcNow.AddDays(-daysAgo).Ticks + ",\"Elapsed\":0}");
		// One call with true runs before the counted launches, each of which is a call with false.
		// Save writes into the data folder set beforehand.
		EngineHost.RunInitializeMethods(true);
		for (int i = 0; i < launches; i++) {
			EngineHost.RunInitializeMethods(false);
		}
		PlayerPrefs.Save();
	}

	[Fact]
	public void RatingDialogShowsAfterDaysLaunchesAndRacesAndRateNowEndsIt() {
		// Profile goes first because it sets the data folder that Launched writes into.
		string data = Profile(0, 0);
		Launched(3, 3);
		using (Server server = new Server())
		using (Started game = Start(server, data)) {
			Menu(game);
			// What a finished race does (Autopilot).
			string s = game.Screen("press RatingManager.IncrementCustomEventCount", "press RatingManager.IncrementCustomEventCount");
			Assert.DoesNotContain("ratingDialog", s);
			// The third event shows the dialog.
			s = game.Screen("press RatingManager.IncrementCustomEventCount");
			Assert.Equal("dialogs: mainMenu, ratingDialog", s.Split('\n')[1]);
			Assert.Contains("ratingDialog/titleText: Rate our game", s);
			Assert.Contains("ratingDialog/nowButtonText: Rate now", s);
			s = game.Screen("press RatingDialog.RateNow");
			Assert.Contains("url market://details?id=", s);
			Assert.DoesNotContain("ratingDialog", s);
		}
		// Kept in the profile for the next launches.
		Assert.Contains("\"RatingManager.NeverShow\":1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
	}

	/// <summary>
	/// Sets a public or private instance field by name on the object's own type. A wrong name makes
	/// GetField return null and the call throw.
	/// </summary>
	static void Set(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void RatingNeedsMoreDaysAndLaunchesThanSetAndEnoughEvents() {
		EngineHost.DataPath = Started.NewDataFolder();
		// 2.5 days ago, with three counted launches.
		Launched(2.5, 3);
		GameObject analytics = new GameObject("analytics");
		// Kept inactive while being configured, so the component wakes with printLogs already set;
		// the rating manager is built the same way.
		analytics.SetActive(false);
		analytics.AddComponent<DravodexAnalytics>().printLogs = true;
		analytics.SetActive(true);
		GameObject dialog = new GameObject("rating dialog");
		// The rating classes are found by name in the game's assembly and driven through
		// reflection.
		Component ui = dialog.AddComponent(typeof(Controller).Assembly.GetType("MeldaDor.RatingDialog"));
		GameObject rating = new GameObject("rating");
		rating.SetActive(false);
		Component manager = rating.AddComponent(typeof(Controller).Assembly.GetType("MeldaDor.RatingManager"));
		object conf = Activator.CreateInstance(manager.GetType().GetNestedType("Configuration"));
		// Thresholds: more than 2 days, more than 3 launches, 3 events before the first showing
		// and 2 between showings.
		foreach ((string, object) v in new (string, object)[] { ("DaysBefore", 2f), ("GameLaunchesBefore", 3), ("CustomEventsBefore", 3), ("CustomEventsBetween", 2f) }) {
			Set(conf, v.Item1, v.Item2);
		}
		Set(manager, "configuration", conf);
		Set(manager, "dialogUI", ui);
		rating.SetActive(true);
		Action<int> events = n => { for (int i = 0; i < n; i++) manager.GetType().GetMethod("IncrementCustomEventCount").Invoke(manager, null); };

		events(3);
		Assert.False(dialog.activeSelf);   // three launches are not more than three
		// A fourth launch, which is now more than three.
		EngineHost.RunInitializeMethods(false);
		Set(conf, "DaysBefore", 3f);
		events(1);
		Assert.False(dialog.activeSelf);   // 2.5 days are not more than three
		Set(conf, "DaysBefore", 2f);
		events(1);
		Assert.True(dialog.activeSelf);
		ui.GetType().GetMethod("RateLater").Invoke(ui, null);
		Assert.False(dialog.activeSelf);
		events(1);
		Assert.False(dialog.activeSelf);   // one event of two since it showed
		Set(conf, "DaysBetween", 1f);
		events(1);
		Assert.False(dialog.activeSelf);   // two events, but not a day since it showed
		Set(conf, "DaysBetween", 0f);
		events(1);
		Assert.True(dialog.activeSelf);
		// After Never, not even showing after each event brings the dialog back.
		ui.GetType().GetMethod("RateNever").Invoke(ui, null);
		Set(conf, "ShowAfterEachEvent", true);
		events(2);
		Assert.False(dialog.activeSelf);
		Object.DestroyImmediate(rating);
		Object.DestroyImmediate(dialog);
		Object.DestroyImmediate(analytics);
	}

	[Fact]
	public void PowerUpsLastLongerWithEachLevelKeptInTheProfile() {
		EngineHost.DataPath = Started.NewDataFolder();
		GameObject first = new GameObject("upgrades");
		UpgradesManager um = first.AddComponent<UpgradesManager>();
		// Shield 3, Wings 6 and Haste 1; Score stays at 0.
		um.ShieldLevel = 3;
		um.WingsLevel = 6;
		um.HasteLevel = 1;
		Object.DestroyImmediate(first);

		// The next race's power-ups, on a new game controller that reads the levels back.
		GameObject camera = new GameObject("camera", typeof(Camera)) { tag = "MainCamera" };
		GameObject gc = new GameObject("game controller");
		// Inactive while its icons are wired, so the controller starts with all four set.
		gc.SetActive(false);
		gc.AddComponent<UpgradesManager>();
		CollectibleUIController cui = gc.AddComponent<CollectibleUIController>();
		CollectibleProgressController[] items = new CollectibleProgressController[4];
		for (int i = 0; i < 4; i++) {
			items[i] = new GameObject("icon" + i).AddComponent<CollectibleProgressController>();
		}
		cui.shield = items[0];
		cui.wings = items[1];
		cui.haste = items[2];
		cui.scoreX2 = items[3];
		gc.SetActive(true);
		cui.ActivateShield();
		cui.ActivateWings();
		cui.ActivateHaste();
		cui.ActivateScore();
		// The durations for those levels, in shield, wings, haste, score order.
		Assert.Equal(new[] { 13f, 21f, 8f, 6f }, items.Select(item => item.TimeLeft));
		cui.ActivateShield(3f);   // a revive's shield
		Assert.Equal(3f, cui.shield.TimeLeft);
		foreach (CollectibleProgressController item in items) {
			Object.DestroyImmediate(item.gameObject);
		}
		Object.DestroyImmediate(gc);
		Object.DestroyImmediate(camera);
	}

	[Fact]
	public void SecurePrefsHideValuesAndTamperedOnesReadAsMissing() {
		EngineHost.DataPath = Started.NewDataFolder();
		// Names and values both go into the plain prefs file, hidden.
		SecurePlayerPrefs.SetString("balance_gems", "1234");
		SecurePlayerPrefs.SetInt("run_count", 7);
		SecurePlayerPrefs.Save();
		string file = File.ReadAllText(Path.Combine(EngineHost.DataPath, "playerprefs.json"));
		Assert.DoesNotContain("balance", file);
		Assert.DoesNotContain("run_count", file);
		Assert.DoesNotContain("1234", file);
		// A new currency controller reads the gems back through the secure prefs.
		Assert.Equal(1234, new CurrencyController().Balance(DebitableItem.DebitalbeItemType.GEMS));
		Assert.Equal(7, SecurePlayerPrefs.GetInt("run_count"));

		// Values edited by hand no longer decrypt: they read as missing.
		MatchCollection keys = Regex.Matches(file, "\"([0-9A-F]{32})\"");
		Assert.Equal(2, keys.Count);
		foreach (Match key in keys) {
			string stored = PlayerPrefs.GetString(key.Groups[1].Value);
			// Four characters are cut off the end of each stored value.
			PlayerPrefs.SetString(key.Groups[1].Value, stored.Substring(0, stored.Length - 4));
		}
		Assert.Equal(0, new CurrencyController().Balance(DebitableItem.DebitalbeItemType.GEMS));
		// The default passed in is returned for the tampered value.
		Assert.Equal(3, SecurePlayerPrefs.GetInt("run_count", 3));
	}
}
