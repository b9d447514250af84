/*
 * Launches copies of the game against a test server, drives them with text commands and reads
 * their rendered screens as text to check the online race from lobby to results, with and without
 * the bot. Player, Has, Get, All and Race are shared helpers: Player starts a copy on the main
 * menu, Get returns the first regex group of a screen, All gives every copy the same commands and
 * then reads each screen, and Race steers runners until a predicate on those screens holds.
 * MultiplayerRuleTests builds the multiplayer manager, state manager and synchronizer inside the
 * host engine, in an offline Photon room, and calls their methods directly. Those in-process tests
 * share the "engine" collection, reach hidden fields by reflection, and rely on Dispose destroying
 * every root object they created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MultiplayerTests;
using static SceneUtil;
using States = MultiplayerStateManager.States;

/// <summary>A random online race of two copies of the start, through their screens.</summary>
public class MultiplayerTests {
	/// <summary>
	/// Each copy gets a fresh data folder, so two copies never share a profile; extra arguments
	/// such as "--bot" go after the fixed ones.
	/// </summary>
	internal static Started Player(Server server, params string[] more) {
		Started game = new Started(new[] { "--data", Started.NewDataFolder(), "--server", server.Address, "--realtime" }.Concat(more).ToArray());
		// Three seconds for startup, then skipping the tutorial leaves the copy on the main menu.
		game.Send("wait 3", "press Tutorial.SkipTutorial", "wait 1");
		return game;
	}

	internal static void Has(string screen, params string[] parts) {
		foreach (string part in parts) Assert.Contains(part, screen);
	}

	/// <summary>
	/// Only the first match counts; a miss fails the test and prints the pattern with the whole
	/// screen, so callers can use group 1 without checking it.
	/// </summary>
	internal static string Get(string screen, string pattern) {
		Match m = Regex.Match(screen, pattern);
		Assert.True(m.Success, pattern + " not in\n" + screen);
		return m.Groups[1].Value;
	}

	// The commands on every copy at once; their screens.
	internal static string[] All(Started[] games, params string[] commands) {
		// Every copy receives its commands before any screen is read, so all screens are taken
		// after the same steps.
		foreach (Started g in games) g.Send(commands);
		return games.Select(g => g.Screen()).ToArray();
	}

	// The first racers copies hold their runners up, touching again after deaths, till done.
	internal static string[] Race(Started[] games, int racers, Func<string[], bool> done) {
		// A short wait gives fresh screens, each with that copy's runner position in screen
		// coordinates.
		string[] s = All(games, "wait 0.1");
		for (int i = 0; i < racers; i++) {
			// The runner's screen x is read from "screen (x, 346" and the touch lands one pixel
			// below it, then drags to the centre column and up to y 1500; a runner at screen x
			// 412.5 gets "touch 412.5 347".
			games[i].Send("touch " + Get(s[i], @"runner: .*screen \(([\d.]+), 346") + " 347", "move 540 347", "move 540 1500");
		}
		// At most 100 one-second rounds, so a race that never meets done still returns its last
		// screens; done is tested on the screens from the previous round.
		for (int i = 0; i < 100 && !done(s); i++) {
			// Only the first racers copies are steered; the others, such as a bot, only wait.
			for (int j = 0; j < racers; j++) games[j].Send("release", "touch 540 1500");
			s = All(games, "wait 1");
		}
		return s;
	}

	[Fact]
	public void TwoCopiesRaceFromTheLobbyToTheResults() {
		// The nested usings dispose the copies before the server, in reverse order.
		using (Server server = new Server())
		using (Started a = Player(server))
		using (Started b = Player(server)) {
			string sa = a.Screen("press MainMenuDialogController.PlayMultiplayer", "wait 1");
			// A alone gets a lobby with only the nickname button and no start button.
			Has(sa, "dialogs: multiplayerLobby", "waitingForPlayers: Waiting for players...", "buttons: startEditingNicknameButton\n");
			// A timer in the 04:5x range shows the five-minute wait for players has just begun.
			Assert.Matches(@"timer: 04:5\d:\d\d", sa);
			// A found no room to join, so the room it is in is one it created.
			Assert.Contains("join random room failed", a.Output);
			string nickA = Get(sa, @"Me/playerName: (\S+)");

			b.Send("press MainMenuDialogController.PlayMultiplayer");
			// B joins A's room; with a second player the wait drops below 30 seconds.
			string[] s = All(new[] { a, b }, "wait 2");
			Assert.Matches(@"timer: 2\d:\d\d", s[1]);
			Has(s[1], "Player1/playerName: " + nickA);
			// With two runners A stands in the left slot, matching the two-player slots checked in
			// StartSlotsForOneToFourPlayers.
			Has(s[0], "buttons: startButton, startEditingNicknameButton", "runner: " + nickA + " | world (-1, 1.85, -1)");
			Assert.Matches(@"other: \S+ \| world \(1, 1.85, -0.9\)", s[0]);

			// B's new nickname shows on A; A regaining focus makes B master.
			b.Send("press PlayerLobbyManager.EditNickname", "type Speedy", "press PlayerLobbyManager.FinishEditingNickname", "wait 1");
			a.Send("focus true");
			s = All(new[] { a, b }, "wait 1.5");
			Assert.Contains("Player1/playerName: Speedy", s[0]);
			// B's own row is marked as both master and itself.
			Assert.Matches(@"\(master\) \(me\)\n", s[1]);

			b.Send("press PlayerLobbyManager.StartGame");
			s = All(new[] { a, b }, "wait 0.5");
			// Half a second after the master starts, both copies show the countdown.
			Assert.All(s, x => Assert.Contains("dialogs: countDown", x));
			// 0.5 s plus 3.8 s passes the 3.1 s countdown, so both have heard the start sound.
			s = All(new[] { a, b }, "wait 3.8");
			Assert.All(s, x => Assert.Contains("played sound: go", x));

			// Both copies are steered, and the race ends when both show the results dialog.
			s = Race(new[] { a, b }, 2, x => x.All(y => y.Contains("dialogs: gameFinished")));
			s = All(new[] { a, b }, "wait 3");
			string first = Get(s[0], @"Player1/playerNameText: (\S+)");
			// Whichever nickname takes first place, the other one must take second.
			Assert.Contains(first == nickA ? "Speedy" : nickA, Get(s[0], @"Player2/playerNameText: (\S+)"));
			foreach (string x in s) {
				// Rows are in finishing order: the winner shows an absolute time, second place a
				// plus difference.
				Assert.Matches(@"Player1/TimeElapsedText: \d+\.\ds\n(.*\n)*.*Player2/TimeElapsedText: \+\d+\.\ds", x);
				// Each copy checks its own runner: the winner sees place 1 and x2, the other place
				// 2 and x1.
				Assert.Matches(first == Get(x, @"runner: (\S+)") ? "finishPoisText: 1\n(.*\n)*.*multiplierText: x2" : "finishPoisText: 2\n(.*\n)*.*multiplierText: x1", x);
			}

			// Play again: a new room; the main menu: leave, reconnect.
			Assert.Matches(@"dialogs: multiplayerLobby\n(.*\n)*.*room \S+ \(1\): \S+ \(master\) \(me\)", a.Screen("press RunFinishedDialogController.PlayAgain", "wait 2"));
			// B going back to the menu leaves the room and returns to the Photon lobby.
			Has(b.Screen("press RunFinishedDialogController.BackToMainMenu", "wait 2"), "dialogs: mainMenu", "photon: Connected | in lobby");
			// Both outputs are joined so one check covers exceptions in either copy.
			Assert.DoesNotContain("Exception", a.Quit() + b.Quit());
		}
	}

	[Fact]
	public void LobbyRowShowsTheProfilesLevelAfterANewLaunch() {
		// One data folder is shared by both launches so the second sees what the first saved.
		string data = Started.NewDataFolder();
		using (Server server = new Server()) {
			using (Started game = new Started("--data", data, "--server", server.Address)) {
				// Two level raises with "key +", then Escape opens the exit dialog whose Exit
				// quits the copy.
				game.Send("wait 3", "press Tutorial.SkipTutorial", "wait 1", "key +", "key +", "key Escape", "press ExitDialogController.Exit");
				// Up to 30 seconds for the process to exit by itself, so its preferences are
				// written before the relaunch.
				Assert.True(System.Threading.SpinWait.SpinUntil(() => game.HasExited, 30000));
			}
			using (Started game = new Started("--data", data, "--server", server.Address)) {
				// The relaunch shows a cookies consent that must be accepted before the menu can
				// be used.
				string s = game.Screen("wait 3", "press CookiesConsentDialogController.Accept", "press MainMenuDialogController.PlayMultiplayer", "wait 1");
				// Level 7 is the player's level 4.
				Has(s, "profile: level 7 |", "Me/playerLevel: 4\n");
			}
		}
	}
}

/// <summary>The test bot joins a copy's room, races by autopilot, goes back to the menu.</summary>
public class BotTests {
	[Fact]
	public void BotJoinsARoomWithOnePlayerRacesAndCountsTheRun() {
		using (Server server = new Server())
		using (Started human = Player(server))
		using (Started bot = Player(server, "--bot")) {
			// One press up shows a wait of 6 while the bot is still stopped.
			string s = bot.Screen("press Agent.WaitTimeUp");
			Has(s, "statusText: stopped", "waitBeforeJoinText: 6");
			// Five presses down from 6 leave a one-second wait, then the bot starts.
			s = bot.Screen(Enumerable.Repeat("press Agent.WaitTimeDown", 5).Concat(new[] { "press Agent.StartTheBot", "wait 1" }).ToArray());
			// While running, the bot's own start and close buttons are disabled and the copy stays
			// on the main menu.
			Has(s, "waitBeforeJoinText: 1", "statusText: running", "buttons: startButton (disabled), closeButton (disabled)", "dialogs: mainMenu");

			human.Send("press MainMenuDialogController.PlayMultiplayer");
			string[] both = All(new[] { human, bot }, "wait 3");
			// The bot has counted one run and sits in a room of two, the human's.
			Assert.Matches(@"runsText: 1\n(.*\n)*.*room \S+ \(2\)", both[1]);
			// The human's lobby lists the bot as Player1, and that name is checked again after the
			// race.
			string botName = Get(both[0], @"Player1/playerName: (\S+)");

			human.Send("press PlayerLobbyManager.StartGame");
			All(new[] { human, bot }, "wait 4");
			// Only the human is steered; the race ends when the bot's screen is back on the main
			// menu.
			both = Race(new[] { human, bot }, 1, x => x[1].Contains("dialogs: mainMenu"));
			// Finished, 3 s at its slot, then the menu; the human's room drops it.
			Assert.Matches(@"FINAL DESTINATION REACHED(.*\n)+.*Lobby joined", bot.Output);
			// Back in the lobby the bot keeps running with its single run counted.
			Has(both[1], "runsText: 1", "statusText: running", "photon: Connected | in lobby");
			Assert.Matches(@"room \S+ \(1\)", both[0]);
			// The human's room is down to one and no longer shows the bot's runner.
			Assert.DoesNotContain("other: " + botName, both[0]);
		}
	}
}

// Stands in for the lobby dialog: counts its showings.
public class LobbyProbe : Multiplayer {
	/// <summary>
	/// Number of ShowLobby calls, which the state tests count.
	/// </summary>
	public int shown;
	public override bool IsWithFriends() { return false; }
	public override void ShowLobby() { shown++; }
	/// <summary>
	/// Joining and creating rooms do nothing, so the state manager can be driven without a network.
	/// </summary>
	public override void JoinRoom(string name = null) { }
	public override void CreateRoom() { }
}

/// <summary>The online race's rules, in-process, in an offline room.</summary>
[Collection("engine")]
public class MultiplayerRuleTests : IDisposable {
	/// <summary>
	/// Invariant culture, so formatted positions use a dot whatever the machine's locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// Flags for the private instance fields and methods reached by reflection.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
	/// <summary>
	/// Snapshot taken as the fields initialise, before the constructor adds objects, so Dispose
	/// destroys only what this test created.
	/// </summary>
	readonly HashSet<GameObject> before = new HashSet<GameObject>(EngineHost.AllObjects);
	readonly MultiplayerManager mm;
	readonly MultiplayerStateManager msm;
	readonly MultiplayerSynchronizer sync;
	readonly LobbyProbe lobby;
	readonly RunFinishedPlayerPosition[] rows = new RunFinishedPlayerPosition[4];

	public MultiplayerRuleTests() {
		EngineHost.DataPath = Started.NewDataFolder();
		EngineHost.Frame();
		// Offline mode first, so CreateRoom makes a local room that Others can fill.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("rules");
		Add<DravodexAnalytics>("analytics").printLogs = true;
		Add<Chat>("chat");
		// Created inactive, so its components are wired before Unity enables them when the object
		// is activated.
		GameObject go = Make("MultiplayerManager", null, null, false);
		mm = Add<MultiplayerManager>(go);
		msm = mm.stateManager = Add<MultiplayerStateManager>(go);
		sync = Add<MultiplayerSynchronizer>(go);
		lobby = Add<LobbyProbe>(go);
		// The manager's private references point to the synchronizer and the probe instead of a
		// real lobby dialog.
		Set(mm, "multiplayerSync", sync);
		Set(mm, "multiplayer", lobby);
		GameObject dialog = Make("gameFinished", null, null, false);
		(mm.gameFinishedDialogController = Add<RunFinishedDialogController>(dialog)).players = rows;
		// Four result rows, Player1 to Player4, each with its UI filled in and hidden until a
		// place fills it.
		for (int i = 0; i < rows.Length; i++) {
			rows[i] = Add<RunFinishedPlayerPosition>("Player" + (i + 1), dialog);
			FillUi(rows[i]);
			rows[i].gameObject.SetActive(false);
		}
		// Only now, with every reference set, are the manager's components enabled.
		go.SetActive(true);
	}

	public void Dispose() {
		// Offline mode is switched off again so later tests start connected.
		PhotonNetwork.offlineMode = false;
		InProcess.DestroyRootsSince(before);
		// Unity destroys objects at the end of a frame, so one frame finishes the cleanup.
		EngineHost.Frame();
	}

	// The offline room (this player is 1) gets n others, 2 to n + 1; the master is 1 or 2.
	static void Others(int n, bool master = true) {
		// The room's private actors table, keyed by player id.
		IDictionary actors = (IDictionary)Field(typeof(Room), PhotonNetwork.room, "actors");
		// Ids 2 to 4 are cleared on every call, so the room holds exactly n others; Others(3)
		// fills a four-player room and Others(0) leaves this player alone.
		for (int id = 2; id <= 4; id++) {
			actors.Remove(id);
			// PhotonPlayer is made through its hidden constructor with an id and two empty
			// strings.
			if (id <= n + 1) actors[id] = Activator.CreateInstance(typeof(PhotonPlayer), Hidden, null, new object[] { id, "", "" }, null);
		}
		typeof(Room).GetField("masterId", Hidden).SetValue(PhotonNetwork.room, master ? 1 : 2);
	}

	static object Field(Type t, object o, string name) {
		return t.GetField(name, Hidden).GetValue(o);
	}

	void Is(States state, float timeout = -1) {
		Assert.Equal(state, msm.state);
		// A negative timeout skips the check; otherwise it must match to three decimals.
		if (timeout >= 0) Assert.Equal(timeout, msm.timeout, 3);
	}

	static void Tick(float seconds) {
		// Sixty updates per simulated second: Tick(0.5f) runs 30 updates.
		for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++) GameTime.UpdateTime();
	}

	/// <summary>
	/// Checks overdue switches on within 0.1 s either side of the given time.
	/// </summary>
	static void OverdueAfter(float seconds) {
		Tick(seconds - 0.1f);
		Assert.False(GameTime.IsOverdue());
		Tick(0.2f);
		Assert.True(GameTime.IsOverdue());
	}

	[Fact]
	public void StateManagerWaitsByPlayerCountAndStartsTheCountdown() {
		// A new search enters SearchingForGame; a created room with no others waits 300 s.
		msm.InitiateNewGame();
		Is(States.SearchingForGame);
		msm.NewGameCreated();
		Is(States.WaitingForPlayers, 300);
		msm.Update();
		// The first Update while waiting shows the lobby.
		Assert.Equal(1, lobby.shown);
		Others(2);
		msm.NewGameCreated();
		// Three players in the room give the 30 s wait for more.
		Is(States.WaitingForOtherPlayers, 30);
		Others(3, false);
		msm.NewGameCreated();
		// In a full room a player who is not master waits for the master to start.
		Is(States.WaitingForMasterToStart);
		msm.Update();
		Assert.Equal(2, lobby.shown);
		Others(3);
		msm.NewGameCreated();
		// The master of a full room goes straight to the 3.1 s countdown.
		Is(States.StartingGame, 3.1f);

		// Joins: one other gives 30 s, a second nothing, a full room starts.
		Others(0);
		msm.NewGameCreated();
		Others(1);
		msm.PlayerJoined();
		Is(States.WaitingForOtherPlayers, 30);
		Others(2);
		// A second join keeps an already shorter timeout: 12 stays 12 instead of going back to 30.
		msm.timeout = 12;
		msm.PlayerJoined();
		Is(States.WaitingForOtherPlayers, 12);
		Others(3);
		msm.PlayerJoined();
		Is(States.StartingGame, 3.1f);

		// Leaves: back to 30 s; the last other gone, 300 s.
		Others(2, false);
		// The state is set by reflection so PlayerLeft starts from waiting for the master.
		Set(msm, "state", States.WaitingForMasterToStart);
		msm.PlayerLeft();
		Is(States.WaitingForOtherPlayers, 30);
		Others(0);
		msm.PlayerLeft();
		Is(States.WaitingForPlayers, 300);

		// Timeouts: alone it ends; a non-master keeps waiting; the master counts down.
		msm.Update();
		// A timeout of 0.01 expires on the next Update.
		msm.timeout = 0.01f;
		msm.Update();
		// Alone when time runs out, the wait ends in a timeout.
		Is(States.WaitingForPlayersTimeout);
		msm.Update();
		Others(1, false);
		Set(msm, "state", States.WaitingForOtherPlayers);
		msm.timeout = 0.01f;
		msm.Update();
		// A player who is not master keeps waiting when the time runs out.
		Is(States.WaitingForOtherPlayers);
		Others(1);
		msm.timeout = 0.01f;
		msm.Update();
		// The master with at least one other starts the countdown when time runs out.
		Is(States.StartingGame, 3.1f);
		// Of the later Updates, only one more showed the lobby.
		Assert.Equal(3, lobby.shown);
	}

	[Fact]
	public void LobbyTimerShowsMinutesSecondsAndHundredths() {
		LobbyTimer timer = Add<LobbyTimer>("timer");
		FillUi(timer);
		Text text = (Text)Field(typeof(LobbyTimer), timer, "timer");
		// Above 30 s the timer reads minutes, seconds and hundredths, so 75.5 is 01:15:50; at 30 s
		// or less, seconds and hundredths, so 3.1 is 03:10; tiny and negative times read 00:00.
		Assert.Equal(new[] { "05:00:00", "04:57:98", "01:15:50", "29:50", "03:10", "00:00", "00:00" }, new[] { 300f, 297.98f, 75.5f, 29.5f, 3.1f, 0.004f, -0.4f }.Select(t => {
			msm.timeout = t;
			timer.Update();
			return text.text;
		}));
	}

	[Fact]
	public void StartSlotsForOneToFourPlayers() {
		// Five runners parked at (9, 9, 9), so a runner left unplaced is easy to spot.
		PlayerController[] pcs = Enumerable.Range(0, 5).Select(i => {
			PlayerController pc = Make("runner", null, null, false).AddComponent<PlayerController>();
			Set(pc, "networkSmoothing", new NetworkSmoothing(pc.transform));
			pc.transform.localPosition = new Vector3(9, 9, 9);
			return pc;
		}).ToArray();
		string[] slots = Enumerable.Range(1, 5).Select(n => {
			// The private ArrangePlayers is called with the first n runners, for n from 1 to 5.
			typeof(MultiplayerManager).GetMethod("ArrangePlayers", Hidden).Invoke(mm, new object[] { pcs.Take(n).ToArray() });
			// Positions are formatted to at most two decimals.
			return string.Join(" ", pcs.Take(n).Select(pc => pc.transform.localPosition).Select(v => string.Format(Inv, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z)));
		}).ToArray();
		Assert.Equal("(0, 1.85, -1)", slots[0]);
		// Each further slot stands 0.1 nearer in z: -1, -0.9, -0.8, -0.7.
		Assert.Equal("(-1, 1.85, -1) (1, 1.85, -0.9)", slots[1]);
		Assert.Equal("(0, 2.56, -1) (-0.71, 1.14, -0.9) (0.71, 1.14, -0.8)", slots[2]);
		Assert.Equal("(-0.71, 2.56, -1) (0.71, 2.56, -0.9) (-0.71, 1.14, -0.8) (0.71, 1.14, -0.7)", slots[3]);
		// Five is more than a room holds: nobody is moved.
		Assert.Equal(slots[3] + " (9, 9, 9)", slots[4]);
	}

	[Fact]
	public void ALeftPlayersColourGoesToTheNextNotALiveOnes() {
		// The colour index is reset so the first runner gets the first colour.
		PlayerColor.ResetColorIndex();
		SpriteRenderer Runner() {
			GameObject go = Make("runner");
			SpriteRenderer sprite = Add<SpriteRenderer>(go);
			Add<PlayerColor>(go);
			return sprite;
		}
		SpriteRenderer first = Runner(), second = Runner(), third = Runner();
		Color firsts = first.color;
		UnityEngine.Object.Destroy(first.gameObject);
		// One frame lets the destruction complete before the next runner takes a colour.
		EngineHost.Frame();
		// The new runner gets the destroyed runner's colour, and Distinct keeping three shows it
		// matches neither living runner.
		Assert.Equal(new[] { firsts, second.color, third.color }, new[] { Runner().color, second.color, third.color }.Distinct());
	}

	[Fact]
	public void MasterHandsOutPlacesInOrderAndTimesNeverGoBack() {
		mm.playerNames = new Dictionary<string, string> { { "b", "Bea" }, { "c", "Cy" }, { "d", "Di" } };
		// Game(5) has 31 tiles, which the overdue check below uses.
		Game game = new Game(5);
		GameTime.NewGame(game);
		GameTime.GameStarted(game);
		Tick(10);
		// The first finisher fixes the time left to the delay allowed after the winner.
		mm.PlayerFinished("b", 10.5f, 150f);
		Assert.Equal(GameTime.MAX_DELAY_AFTER_THE_WINNER, GameTime.MaxGameTimeLeft);
		Tick(2);
		// A time before the winner's becomes the running time.
		mm.PlayerFinished("c", 9f, 150f);
		mm.PlayerFinished("d", 14.5f, 150f);
		// Places are zero-based and follow the order of the reports.
		Assert.Equal(new[] { "b 0 10.5", "c 1 12", "d 2 14.5" }, mm.finishedPlayers.Select(p => p.Id + " " + p.Position + " " + p.Time.ToString("0.##", Inv)));
		// Every finish is also queued on the synchronizer.
		Assert.Equal(3, ((ICollection)Field(typeof(MultiplayerSynchronizer), sync, "finishPosQueue")).Count);
		// Behind the winner the rows show differences: 12 - 10.5 = 1.5 and 14.5 - 10.5 = 4.0.
		Assert.Equal(new[] { "Bea 10.5s", "Cy +1.5s", "Di +4.0s" }, rows.Take(3).Select(r => r.playerNameText.text + " " + r.TimeElapsedText.text));
		// Overdue 45 s after the winner; with none, after 6 s a tile.
		OverdueAfter(43);
		GameTime.NewGame(game);
		GameTime.GameStarted(game);
		// 31 tiles at 6 s each give 186 s.
		OverdueAfter(31 * 6);

		// Places arriving out of order are sorted.
		mm.finishedPlayers.Clear();
		mm.PlayerFinishedAt(new PlayerPosition("d", 2, 14.5f), 150f);
		mm.PlayerFinishedAt(new PlayerPosition("b", 0, 10.5f), 150f);
		mm.PlayerFinishedAt(new PlayerPosition("c", 1, 12f), 150f);
		// Positions 2, 0, 1 arriving in that order end up listed as 0, 1, 2.
		Assert.Equal("b c d", string.Join(" ", mm.finishedPlayers.Select(p => p.Id)));
	}

	[Fact]
	public void NonMasterWaitsASecondForItsPlaceThenTakesTheNext() {
		// With offline mode off, this player's place comes from the master and is not handed out
		// locally.
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.playerName = "me";
		mm.playerNames = new Dictionary<string, string> { { "b", "Bea" }, { "me", "Me" } };
		PlayerController pc = Make("runner", null, null, false).AddComponent<PlayerController>();
		Set(pc, "autopilot", new Autopilot(pc));
		Set(mm, "playerController", pc);
		// Four relay points named Finish1 to Finish4 act as the finish slots.
		RelayPoint[] slots = Enumerable.Range(1, 4).Select(i => Add<RelayPoint>("Finish" + i)).ToArray();
		GameTime.NewGame(new Game(5));
		// Two rounds: in the first the master's answer arrives, in the second it never does.
		for (int answered = 1; answered >= 0; answered--) {
			mm.finishedPlayers.Clear();
			mm.PlayerFinishedAt(new PlayerPosition("b", 0, 10f), 150f);
			pc.autopilot.ClearAllRelayPoints();
			mm.FinishLineReached(150f, slots);
			// Fifty-eight updates leave the wait still open, and the answer, when it comes, falls
			// within it.
			for (int i = 0; i < 58; i++) mm.Update();
			if (answered == 1) {
				mm.PlayerFinishedAt(new PlayerPosition("me", 1, 11f), 150f);
			}
			Assert.Equal(answered + 1, mm.finishedPlayers.Count);
			// Three more updates end the wait; without an answer the player takes the place after
			// the last known one.
			for (int i = 0; i < 3; i++) mm.Update();
			// Place 2 either way; stats one-based.
			Assert.Equal("b 0, me 1", string.Join(", ", mm.finishedPlayers.Select(p => p.Id + " " + p.Position)));
			// In-game stats count places from one, so position 1 is place 2.
			Assert.Equal(2, IngameStats.GetIGS().FinishPos);
			// Either way the autopilot now has relay points that lead to a finish slot.
			Assert.True(pc.autopilot.hasMoreRelayPoints());
		}
		// One event per round was queued on the synchronizer.
		Assert.Equal(2, ((ICollection)Field(typeof(MultiplayerSynchronizer), sync, "eventQueue")).Count);
	}
}
