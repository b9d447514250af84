/*
 * Launched-copy tests drive training races, the tutorial, developer keys, the exit dialog and the
 * daily challenge through commands, and check screen and log text. RaceRuleTests builds the track
 * scene in-process and calls the race rules directly: speed, score, tile choice, collectible
 * placement, finish tile and level pricing. Num, Has, Profile, Race and Menu are shared helpers;
 * Profile drops the run count so two launches of one profile compare equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Training race, tutorial, developer keys and effects, through the start.</summary>
public class RaceTests {
	static float Num(string screen, string pattern) {
		// Group 1 is parsed with the invariant culture; when there is no match the group is empty
		// and Parse throws.
		return float.Parse(Regex.Match(screen, pattern).Groups[1].Value, CultureInfo.InvariantCulture);
	}

	static void Has(string screen, params string[] parts) {
		foreach (string part in parts) {
			Assert.Contains(part, screen);
		}
	}

	// Level, progress, high score, gems and coins (the run count grows with each start).
	static string Profile(string screen) {
		// The run count is removed because it rises with each start.
		return Regex.Replace(Regex.Match(screen, "profile: .*").Value, @"runs \d+", "");
	}

	// Holds the runner at the top of the screen (touching again after each death) until the results show.
	static string Race(Started game) {
		string s = "";
		// At most 120 one-second rounds before the results dialog must show.
		for (int i = 0; i < 120 && !s.Contains("dialogs: gameFinished"); i++) {
			s = game.Screen("release", "touch 540 1500", "wait 1");
		}
		// Four more seconds let the results screen fill in.
		return game.Screen("wait 4");
	}

	static Started Menu(Server server, string data) {
		Started game = new Started("--data", data, "--server", server.Address);
		game.Screen("wait 3", "press Tutorial.SkipTutorial", "wait 1");
		return game;
	}

	[Fact]
	public void TrainingRaceFromCountdownToResultsAndSavedStats() {
		string data = Started.NewDataFolder(), saved;
		using (Server server = new Server())
		using (Started game = Menu(server, data)) {
			game.Screen(Enumerable.Repeat("key .", 9).ToArray());
			string s = game.Screen("press MainMenuDialogController.PlaySinglePlayer");
			Has(s, "countDownText: 3", "played sound: beep");
			Has(game.Screen("wait 3.1"), "countDownText: GO!", "played sound: go");
			// Touching at the runner and dragging to the top of the screen sets it moving.
			s = game.Screen("touch 540 347", "move 540 1500", "wait 1");
			Assert.Contains("fill Speedometer/plusSpeed: 1", s);
			Assert.Matches(@"hud: gems \d+ \| coins \d+ \| score \d+ \| time [\d.]+s", s);
			// A marker of 0.01 to 0.09 means the runner has only just started.
			Assert.Matches(@"runner: .*\| marker 0\.0[1-9] \| moving", s);
			// Off the line: dead, camera shaken; revived 2 s on with 3 s of shield (lasts 6 s) and wings (5 s).
			s = game.Screen("move 900 1500", "wait 0.05");
			// Moving the finger out to x 900 takes the runner off the line and kills it.
			Has(s, "race: PlayerIsDead", "dead | death mark", "played sound: gameOver");
			// The camera is away from its resting position because of the shake.
			Assert.DoesNotContain("camera (0, 5.12, -10)", s);
			s = game.Screen("wait 2.2");
			Assert.Contains("played sound: continueGame", s);
			Assert.Matches(@"ShieldProgress/progress: 0\.4\d", s);
			Assert.Matches(@"WingsProgress/progress: 0\.5\d", s);
			// Lifting the finger pauses.
			s = game.Screen("touch 900 1500", "move 540 1500", "wait 0.5", "release", "wait 0.2");
			string later = game.Screen("wait 1");
			Assert.Contains("moving False", later);
			// While the finger is lifted the distance stays the same.
			Assert.Equal(Num(s, @"distance ([\d.]+)"), Num(later, @"distance ([\d.]+)"));

			s = Race(game);
			// The first finished race unlocks level 6 and resets its progress.
			Has(s, "autopilot", "finishPoisText: 1", "multiplierText: x1", "Level unlocked!", "fill UI/gameFinished/coverImage: 0\n", "profile: level 6 | progress 0 |");
			Assert.Matches(@"gemsText: \d+\n(.*\n)*.*coinsText: \d+", s);
			// The score sent to the leaderboard equals the one shown.
			Assert.Equal(Num(game.Output, @"report score (\d+) on"), Num(s, @"scoreText: (\d+)"));
			Assert.Contains("New score posted", game.Output);

			// 31 tiles of 5.12 give the track length of 158.72.
			Has(game.Screen("press RunFinishedDialogController.PlayAgain"), "countDownText: 3", "distance 0 of 158.72");
			game.Screen("key +", "key +", "key +", "key +", "wait 3.1", "touch 540 347", "move 540 1500");
			s = Race(game);
			Assert.DoesNotContain("Level unlocked!", s);
			// The unlock price and current gems are read before trying to unlock.
			float price = Num(s, @"gemsToUnlock: (\d+)"), gems = Num(s, @"\| gems (\d+) \| coins");
			Assert.Contains("notEnoughGemsInfoDialog", game.Screen("press NextLevelController.UnlockNextLevel"));
			s = game.Screen("key y", "key y", "key y", "press NextLevelController.UnlockNextLevel");
			Has(s, "Level unlocked!", "profile: level 11 | progress 0 |");
			// Three presses of "key y" add 15 gems each, 45 in all, and the unlock takes the
			// price.
			Assert.Equal(gems + 45 - price, Num(s, @"\| gems (\d+) \| coins"));
			s = game.Screen("press RunFinishedDialogController.BackToMainMenu", "wait 2");
			Has(s, "dialogs: mainMenu", "photon: Connected | in lobby");
			// The leaderboard keeps the better of the two races.
			int best = Regex.Matches(game.Output, @"report score (\d+) on").Max(m => int.Parse(m.Groups[1].Value));
			game.Screen("press MainMenuDialogController.ShowLeaderboard");
			Assert.Matches(@"leaderboard YOUR_LEADERBOARD_ID, players: 1\s+1\. \S+ " + best + "\n", game.Output);
			saved = Profile(s);
			Assert.DoesNotContain("Exception", game.Quit());
		}
		// Relaunched without a server, the profile loads the same as it was saved.
		using (Started again = new Started("--data", data)) {
			Assert.Equal(saved, Profile(again.Screen("wait 1")));
		}
	}

	[Fact]
	public void TutorialShowsCluesFinishesAndCanBeSkipped() {
		using (Server server = new Server()) {
			using (Started game = new Started("--data", Started.NewDataFolder(), "--server", server.Address)) {
				string s = game.Screen("wait 3");
				// A first launch opens the tutorial clues in an offline room.
				Has(s, "dialogs: initialClues", "touchMeText: Touch me", "offline | room sproom");
				s = game.Screen("touch 540 347", "move 540 1500", "wait 0.5");
				Assert.DoesNotContain("initialClues", s);
				bool seen = false;
				while (!s.Contains("gameFinished")) {
					s = game.Screen("release", "touch 540 1500", "wait 0.5");
					float d = Num(s, @"distance ([\d.]+)");
					// Outside 9.5 to 15.5 the clue must not show, and inside 10.5 to 14.5 it must;
					// the margins allow for half-second samples.
					if (d < 9.5f || d > 15.5f) {
						Assert.DoesNotContain("movingObstaclesClue", s);
					} else if (d > 10.5f && d < 14.5f) {
						Assert.Contains("Watch out for moving obstacles!", s);
						seen = true;
					}
				}
				Assert.True(seen);
				// Finishing gives a fixed result that completes the first level, as skipping does.
				Has(game.Screen("wait 4"), "multiplierText: x3", "scoreText: 15", "Level unlocked!");
				Has(game.Screen("press Tutorial.BackToMainMenu", "wait 2"), "dialogs: mainMenu", "photon: Connected | in lobby", "profile: level 5 |");
			}
			// A second fresh profile skips the tutorial through Menu and ends at the same level 5
			// as one that finished it.
			using (Started game = Menu(server, Started.NewDataFolder())) {
				string s = game.Screen("wait 1");
				Has(s, "dialogs: mainMenu", "profile: level 5 |", "photon: Connected | in lobby");
				Assert.DoesNotContain("initialClues", s);
			}
		}
	}

	[Fact]
	public void DeveloperKeysChangeRaceProfileAndChallenge() {
		string data = Started.NewDataFolder();
		using Server server = new Server();
		using (Started game = Menu(server, data)) {
			string s = game.Screen("press MainMenuDialogController.PlaySinglePlayer", "wait 3.1", "touch 540 347", "move 540 700", "wait 1");
			Assert.True(Num(s, @"distance ([\d.]+)") > 0);
			float gems = Num(s, @"\| gems (\d+) \| coins"), coins = Num(s, @"\| coins (\d+)\n");
			// "key n" starts a new race from distance 0.
			Assert.Contains("distance 0 of", game.Screen("key n"));
			Assert.Contains("create game level 5 with 31 tiles", game.Output);
			s = game.Screen("key +", "key l", "key -", "key .", "key .", "key ,", "key y", "key z");
			Assert.Contains("profile: level 6 | progress 0.1 |", s);
			Assert.Equal(gems + 15, Num(s, @"\| gems (\d+) \| coins"));
			Assert.Equal(coins + 100, Num(s, @"\| coins (\d+)\n"));
			Assert.Contains("PROG_CHAR(Clone)/No/Text", game.Screen("key c"));
			s = game.Screen("key 1", "key 2", "key 3", "key 4", "key 5", "key 6", "key 7", "key 8", "key r");
			Assert.Matches(@"challenge started time: .*\s+.*\s+challenge ended time: .*\s+.*\s+challenge day: -?\d+\s+challenge day: -?\d+\s+next char: -?\d+\s+next char: -?\d+", game.Output);
			// "key r" resets the profile to its starting values.
			Assert.Contains("profile: level 4 | progress 0 | highscore 0 | runs 0 |", s);
			// "key d" deletes every saved preference.
			game.Screen("key d");
		}
		// With every pref deleted, the next start is a first launch again.
		using (Started again = new Started("--data", data, "--server", server.Address)) {
			Assert.Contains("dialogs: initialClues", again.Screen("wait 3"));
		}
	}

	[Fact]
	public void BackInATrainingRaceAsksToLeaveUnlessTheRunnerIsDead() {
		using (Server server = new Server())
		using (Started game = Menu(server, Started.NewDataFolder())) {
			game.Screen("press MainMenuDialogController.PlaySinglePlayer", "wait 3.1", "touch 540 347", "move 540 1500", "wait 1");
			// Escape during a live race opens the exit dialog.
			string s = game.Screen("key Escape", "wait 0.1");
			Has(s, "dialogs: exitFromTrainingGame", "areYouSureText: Do you really want to exit?", "exitButtonText: Exit", "closeButtonText: Close");
			float distance = Num(s, @"distance ([\d.]+)");
			s = game.Screen("press UIController.HideAllDialogs", "wait 1");
			Assert.Contains("dialogs: -", s);
			// Hiding the dialogs lets the race go on, so the distance grows.
			Assert.True(Num(s, @"distance ([\d.]+)") > distance);
			// A dead runner gets no exit dialog from Escape.
			Has(game.Screen("move 900 1500", "wait 0.05", "key Escape"), "race: PlayerIsDead", "dialogs: -");
			// Once revived, Escape opens the dialog again and its back button returns to the menu.
			s = game.Screen("wait 2.2", "key Escape", "press SinglePlayerManager.BackToMainMenu", "wait 2");
			Has(s, "dialogs: mainMenu", "photon: Connected | in lobby");
		}
	}

	[Fact]
	public void DailyChallengeLettersCompleteItAndPayTheDaysGemsOnce() {
		string data = Started.NewDataFolder();
		using Server server = new Server();
		using (Started game = Menu(server, data)) {
			string play = "press MainMenuDialogController.PlaySinglePlayer", gems = @"\| gems (\d+) \| coins";
			string s = game.Screen(play, "wait 3.1", "touch 540 347", "move 540 1500"), before = s;
			// A letter at every 40 units of a race: a word of up to six letters takes two races.
			for (int i = 0; i < 300 && !s.Contains("played sound: dcComplete"); i++) {
				// The screen from before each round is kept, so the gem check compares the rounds
				// just before and after completion.
				before = s;
				s = game.Screen("release", "touch 540 1500", "wait 0.5");
				if (s.Contains("dialogs: gameFinished")) {
					s = game.Screen("wait 4", "press RunFinishedDialogController.PlayAgain", "wait 3.1", "touch 540 347", "move 540 1500");
				}
			}
			Assert.Matches("PROG_CHAR.*/Yes/", s);
			Assert.DoesNotMatch("PROG_CHAR.*/No/", s);
			// Day 1 of a new profile: one gem.
			Assert.Equal(Num(before, gems) + 1, Num(s, gems));
			Race(game);
			// The completion sound plays only once, even after another race.
			Assert.Single(Regex.Matches(game.Output, "played sound: dcComplete"));
		}
		using (Started again = new Started("--data", data, "--server", server.Address)) {
			// After a relaunch every letter of the challenge is still shown as collected.
			Assert.DoesNotMatch("PROG_CHAR.*/No/", again.Screen("wait 3", "key c"));
		}
	}
}

/// <summary>The rules under the race, on the game's classes and the start's track originals.</summary>
[Collection("engine")]
public class RaceRuleTests : IDisposable {
	readonly HashSet<GameObject> before;
	readonly Cache cache;

	public RaceRuleTests() {
		EngineHost.DataPath = Started.NewDataFolder();
		// A fixed seed makes the random choices repeat from run to run.
		EngineHost.Seed(7);
		before = new HashSet<GameObject>(EngineHost.AllObjects);
		EngineHost.BeginScene();
		TrackScene.Build();
		cache = SceneUtil.Add<Cache>("GameController", null, "GameController");
		SceneUtil.Add<DravodexAnalytics>("analytics").printLogs = true;
		EngineHost.EndScene();
	}

	public void Dispose() {
		InProcess.DestroyRootsSince(before);
	}

	/// <summary>
	/// Calls a private method that takes no parameters.
	/// </summary>
	static void Call(object o, string method) {
		o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
	}

	[Fact]
	public void SpeedGrowsWithDistanceAndHasteAndScoreX2Doubles() {
		GameObject go = new GameObject("controller");
		// The controller's object is inactive, so its Unity callbacks do not run; the rules are
		// called by hand.
		go.SetActive(false);
		Controller c = go.AddComponent<Controller>();
		c.collectibleUIController = go.AddComponent<CollectibleUIController>();
		HasteCollectibleProgressController haste = new GameObject("haste").AddComponent<HasteCollectibleProgressController>();
		c.collectibleUIController.haste = haste;
		c.collectibleUIController.scoreX2 = new GameObject("x2").AddComponent<CollectibleProgressController>();
		GameStats.GetGameStats(false).ResetAll();
		GameStats.gs.SetLevel(6);
		SceneUtil.Set(c, "gameStats", GameStats.gs);

		SceneUtil.Set(c, "distance", 50f);
		Call(c, "UpdateSpeedFactor");
		// At distance 50 the speed factor is 1.25.
		Assert.Equal(1.25f, c.GetSpeedFactor(), 3);
		SceneUtil.Set(c, "distance", 300f);
		Call(c, "UpdateSpeedFactor");
		Assert.Equal(3f, c.GetCurrentSpeed(), 3);
		// Haste starts at a factor of 1 and reaches 1.25 after half a second.
		haste.ActivateItem(6f, 6f);
		Assert.Equal(1f, haste.GetSpeedFactor(), 3);
		EngineHost.Run(0.5f);
		Assert.Equal(1.25f, haste.GetSpeedFactor(), 2);
		haste.ActivateItem(3f, 6f);
		Call(c, "UpdateSpeedFactor");
		Assert.Equal(4.5f, c.GetCurrentSpeed(), 3);

		// Level 6 scores 3 a unit at full pace; score x2 makes it 6.
		c.IsMoving = true;
		SceneUtil.Set(c, "distance", 10f);
		SceneUtil.Set(c, "lastScoreTime", GameTime.GameRunningTime - 1f);
		// Ten units at 3 points each at level 6 give 30.
		Call(c, "UpdateScore");
		Assert.Equal(30, c.GetScore());
		c.collectibleUIController.scoreX2.ActivateItem(5f, 6f);
		SceneUtil.Set(c, "distance", 20f);
		SceneUtil.Set(c, "lastScoreTime", GameTime.GameRunningTime - 1f);
		Call(c, "UpdateScore");
		// Ten more units at a doubled 6 points add 60, making 90.
		Assert.Equal(90, c.GetScore());
	}

	[Fact]
	public void TilesComeFromTheLevelsRangeWithoutRepeats() {
		NewTileController ntc = new NewTileController(6);
		List<string> picks = new List<string>();
		for (int i = 0; i < 500; i++) {
			picks.Add(ntc.GetNextTile());
			// Level 6 picks only from the first seven tiles, indexes 0 to 6.
			Assert.InRange(Array.IndexOf(NewTileController.tiles, picks[i]), 0, 6);
			// A pick never repeats either of the two picks before it.
			Assert.DoesNotContain(picks[i], picks.Skip(Math.Max(0, i - 2)).Take(Math.Min(i, 2)));
		}
		// Over 500 picks all seven tiles appear.
		Assert.Equal(7, picks.Distinct().Count());
		Game game = new Game(6);
		string[] track = game.GetAllTiles();
		// The level 6 track has 32 tiles, opening with TILE_0 and ending with TILE_1.
		Assert.Equal(new[] { 32, 0, 31 }, new[] { track.Length, Array.IndexOf(track, "TILE_0"), Array.LastIndexOf(track, "TILE_1") });
		// Every racer of a room builds the same track from the master's JSON.
		Assert.Equal(track, new Game(game.ToJson()).GetAllTiles());
	}

	static string On(CollectibleController slot) {
		for (int i = 0; i < slot.transform.childCount; i++) {
			// Returns the tag of the first active child, or null when the slot shows nothing.
			if (slot.transform.GetChild(i).gameObject.activeSelf) return slot.transform.GetChild(i).tag;
		}
		return null;
	}

	// What the setter puts on a tile ending at each distance: a gem or power-up, or coins.
	List<(float, string)> Place(AdvanceCollectiblesSetter setter, int count) {
		TileProp tile = cache.GetObject("TILE_3").GetComponent<TileProp>();
		List<(float, string)> placed = new List<(float, string)>();
		setter.NewGame();
		for (int k = 1; k <= count; k++) {
			tile.gameObject.SetActive(false);
			tile.gameObject.SetActive(true);
			// Tile k is placed as ending at k × 5.12.
			setter.SetTileCollectibles(tile, k * 5.12f);
			string item = tile.collectibles.Select(On).FirstOrDefault(t => t != null);
			string[] coins = tile.commonCollectibles.Select(On).ToArray();
			// A tile has either empty coin slots or a full row of gold coins with no item.
			Assert.True(coins.All(t => t == null) || (item == null && coins.All(t => t == "GOLD_COIN")));
			if (item != null || coins[0] != null) placed.Add((k * 5.12f, item ?? "COINS"));
		}
		// The tile goes back to the cache for the next call.
		cache.PutObject(tile.gameObject);
		return placed;
	}

	[Fact]
	public void GemsCoinsAndPowerUpsArePlacedByDistance() {
		string[] powerUps = { "SHIELD", "WINGS", "HASTE", "SCORE_X2" };
		AdvanceCollectiblesSetter setter = new AdvanceCollectiblesSetter();
		int gems = 0;
		for (int game = 0; game < 40; game++) {
			List<(float, string)> placed = Place(setter, 150);
			// Below 100 the coin rows fall on tiles 3, 11 and 19: 3 × 5.12 = 15.36, 11 × 5.12 =
			// 56.32 and 19 × 5.12 = 97.28.
			Assert.Equal(new[] { 15.36f, 56.32f, 97.28f }, placed.Where(p => p.Item1 < 100 && p.Item2 == "COINS").Select(p => (float)Math.Round(p.Item1, 2)));
			// No gem appears before distance 25.
			Assert.DoesNotContain(placed, p => p.Item2 == "GEM" && p.Item1 < 25);
			gems += placed.Count(p => p.Item2 == "GEM");
			var items = placed.Where(p => powerUps.Contains(p.Item2)).ToList();
			// The first power-up falls on tile 6, at 30.72.
			Assert.Equal(30.72f, items[0].Item1, 2);
			for (int i = 1; i < items.Count; i++) {
				// Power-ups are 60.01 to 70.3 units apart and never the same kind twice in a row.
				Assert.InRange(items[i].Item1 - items[i - 1].Item1, 60.01f, 70.3f);
				Assert.NotEqual(items[i - 1].Item2, items[i].Item2);
			}
		}
		// A one in ten chance at each checkpoint passed.
		Assert.InRange(gems, 20, 80);
		setter.AreOnlyPowerUpsEnabled = true;
		// With only power-ups enabled, nothing else is placed.
		Assert.All(Place(setter, 150), p => Assert.Contains(p.Item2, powerUps));
	}

	[Fact]
	public void FinishTileEndsTheTrackAtItsWholeDistance() {
		GameTiles tiles = new GameTiles(5, null) { collectiblesSetter = new AdvanceCollectiblesSetter(), game = new Game(4) };
		tiles.CreateInitialLine();
		float total = tiles.CalculateWholeDistance();
		// Game(4) has 29 tiles: 29 × 5.12 = 148.48.
		Assert.Equal(29 * 5.12f, total, 2);
		for (int i = 0; i <= 300; i++) {
			// The track is scrolled down in 300 steps to its whole distance, updating the tiles at
			// each step.
			tiles.position = new Vector3(0f, -total * i / 300, 0f);
			tiles.UpdateTiles();
		}
		Assert.Equal("TILE_1", tiles.GetNextTile(-1f).tag);
		Assert.Equal(total, tiles.GetNextTile(-1f).StartsAtDistance, 2);
		// Past the end, the next tile's start reads 0.
		Assert.Equal(0f, tiles.GetNextTileStartPosition(-1f), 2);
		Assert.Equal("TILE_1", tiles.GetCurrentTile(1f).tag);
		tiles.DestroyTiles();

		// The bot's shortcut: the finish becomes the tile after the runner's.
		tiles.game = new Game(4);
		tiles.position = Vector3.zero;
		tiles.CreateInitialLine();
		// After the shortcut the finish tile starts one tile ahead, at 5.12.
		tiles.SetFinishTileAsNext(1f);
		Assert.Equal("TILE_1", tiles.GetNextTile(1f).tag);
		Assert.Equal(5.12f, tiles.GetNextTileStartPosition(1f), 3);
		tiles.DestroyTiles();
	}

	[Fact]
	public void LevelProgressNeedsGrowingScoresAndMissingProgressCostsGems() {
		GameStats gs = GameStats.GetGameStats(false);
		gs.ResetAll();
		IngameStats igs = IngameStats.GetIGS();
		igs.NewGame(null);
		igs.Score = 9;
		// A score of 9 against the first threshold of 15 gives 9 / 15 = 0.6.
		Assert.Equal(0.6f, igs.GetCurrentProgress(), 3);
		igs.Factor = 3;
		// Factor 3 triples the progress to 1.8.
		Assert.Equal(1.8f, igs.GetCurrentProgress(), 3);
		Assert.Equal(new[] { 15f, 180f, 372f }, new[] { 1, 2, 3 }.Select(l => igs.GetNextLevelAtScore(l)));
		Assert.InRange(igs.GetNextLevelAtScore(4), 830f, 836f);
		GameObject go = new GameObject("results");
		go.SetActive(false);
		NextLevelController next = go.AddComponent<NextLevelController>();
		gs.CurrentProgress = 0.6f;
		// At level 4 with progress 0.6 the missing progress costs 2 gems.
		Assert.Equal(2, next.GetGemsToUnclock());
		gs.SetLevel(10);
		gs.CurrentProgress = 0.15f;
		// At level 10 with progress 0.15 it costs 42.
		Assert.Equal(42, next.GetGemsToUnclock());
	}
}
