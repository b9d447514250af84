/*
 * Drives started copies of the game against one local server through scripted commands, then
 * checks their screen dumps and printed output; a second class checks the friends rules in-process
 * on the game's own classes. Profiles are JSON files written before any start, each naming the
 * other as a friend, and are passed with --facebook. Both steps two copies side by side with
 * matching waits, so invitations, acceptances and replays line up in time. Room and RaceToTheEnd
 * build on Both: first log in, then invite and join, then race. The rule tests share the engine
 * collection, so they run one at a time on the same engine host.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Answer = ResponsePlayAgainChatEvent.ResponseType;

/// <summary>Facebook, friends, chat, friends' races: two starts whose files name each other.</summary>
public class FriendsTests {
	/// <summary>
	/// Reaches the main menu: a wait while the start loads, then the tutorial is skipped.
	/// </summary>
	static readonly string[] Ready = { "wait 5", "press Tutorial.SkipTutorial", "wait 1" };
	/// <summary>
	/// Login is kept apart from Ready so that a test can log one copy in later than the other.
	/// </summary>
	static readonly string[] LogIn = { "press MainMenuDialogController.LogInToFB", "wait 2" };
	static readonly string[] Menu = Ready.Concat(LogIn).ToArray();
	// The overdue call puts each runner before the finish; a finger holds it.
	static readonly string[] Race = { "wait 4.5", "press MultiplayerManager.Overdue", "wait 0.2", "touch 540 960", "wait 2.5", "release" };
	/// <summary>
	/// Home ends with a newline, so it matches only while the main menu is the sole dialog;
	/// "dialogs: mainMenu, invitation" does not contain it.
	/// </summary>
	const string Home = "dialogs: mainMenu\n", Invited = "dialogs: mainMenu, invitation";
	const string Friends = "press MainMenuDialogController.PlayWithFriends", Invite = "press FriendUIItem.InviteFriend";
	const string Accept = "press InvitationDialog.Accept", Again = "press RunFinishedDialogController.PlayAgain";
	/// <summary>
	/// These files are written once, when the class is first used, each in its own fresh folder,
	/// and every test reuses them.
	/// </summary>
	static readonly string Ann = User("1001", "Ann Archer", "1002", "Bob Baker"), Bob = User("1002", "Bob Baker", "1001", "Ann Archer");

	/// <summary>
	/// Writes a profile with one friend as &lt;id&gt;.json in a new folder and returns its path for
	/// --facebook. Values are pasted into the JSON as they are, so they must need no escaping.
	/// </summary>
	static string User(string id, string name, string friend, string friendName) {
		string file = Path.Combine(Started.NewDataFolder(), id + ".json");
		File.WriteAllText(file, $"{{\"id\":\"{id}\",\"name\":\"{name}\",\"friends\":"
			+ $"[{{\"id\":\"{friend}\",\"name\":\"{friendName}\"}}]}}");
		return file;
	}

	/// <summary>
	/// Each copy gets a new data folder unless a test passes one so that it can read the saved
	/// prefs afterwards.
	/// </summary>
	static Started Game(Server server, string user, string data = null) {
		return new Started("--data", data ?? Started.NewDataFolder(), "--server", server.Address, "--facebook", user, "--realtime");
	}

	/// <summary>
	/// Only gathers its arguments, so command lists can be written inline next to the shared
	/// arrays.
	/// </summary>
	static string[] Commands(params string[] commands) {
		return commands;
	}

	/// <summary>
	/// Tests pass a screen joined with a copy's output, so each part may come from either of them.
	/// </summary>
	static void Has(string screen, params string[] parts) {
		Assert.All(parts, p => Assert.Contains(p, screen));
	}

	// Both at once (a copy runs frames only while it waits); returns both dumps.
	static string[] Both(Started a, string[] ca, Started b, string[] cb) {
		// a's commands are sent without waiting, b's are run up to a dump, then a's dump is taken.
		// The callers give both lists equal total waits so the copies stay in step.
		a.Send(ca);
		string sb = b.Screen(cb);
		return new[] { a.Screen(), sb };
	}

	// Logged in; Bob invited into Ann's hidden room.
	static string Room(Started a, Started b) {
		Both(a, Menu, b, Menu);
		// Ann spends 3 s on the friends list and 1 s after inviting. Bob waits those same 4 s, so
		// the invitation is on his screen when he accepts next.
		Both(a, Commands(Friends, "wait 3", Invite, "wait 1"), b, Commands("wait 4"));
		string[] s = Both(a, Commands("wait 3"), b, Commands(Accept, "wait 3"));
		// The room is named from Ann's id 1001. If her dump has no such line, the group is empty
		// and the check below fails.
		string room = Regex.Match(s[0], @"room (1001_\d+) \(2\): 1001 \(master\) \(me\), 1002\n").Groups[1].Value;
		Has(s[0] + s[1], "joinedIcon/Label: joined", "room " + room + " (2): 1001 (master), 1002 (me)");
		return room;
	}

	static void RaceToTheEnd(Started master, Started other) {
		// Only the master starts the race; both copies then run the same timed steps.
		string[] s = Both(master, Race.Prepend("press PlayerLobbyManager.StartGame").ToArray(), other, Race);
		Assert.All(s, x => Assert.Contains("dialogs: gameFinished", x));
	}

	[Fact]
	public void LogInStoresProfileFindsFriendsOnceAndShares() {
		string data = Started.NewDataFolder();
		using var server = new Server();
		using Started a = Game(server, Ann, data);
		string s = a.Screen(Menu.Concat(Commands("press MainMenuDialogController.InviteFBFriends", "wait 0.2",
			"press FBController.PostHS", "wait 0.2", "pause true", "pause false")).ToArray());
		Assert.Contains("buttons: inviteFBFRiendsButton", s);
		// The profile is read straight from the prefs file the copy saved in the data folder it
		// was given.
		JsonElement prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json"))).RootElement;
		string lpd = prefs.GetProperty("strings").GetProperty("LPD").GetString();
		// Chat needs a user id under 32 characters: the Facebook id, not the GUID.
		Has(lpd + a.Output, "\"realName\":\"Ann Archer\",", "\"FBId\":\"1001\"", "Connected to chat!");
		// Logging in and then opening the invite dialog must not ask for the friends a second
		// time.
		Assert.Single(Regex.Matches(a.Output, "graph GET /me/friends"));
		// The invite goes to Bob's id, the one friend in Ann's file.
		Assert.Matches("FB: app request \"Invite friends\".*\"to\":\\[\"1002\"\\]", a.Output);
		Assert.Matches("FB: feed share .* -> \\{\"id\":\"1001_", a.Output);
		Assert.Equal(2, Regex.Matches(a.Output, "FB: app activated").Count);
	}

	[Fact]
	public void NoFacebookFileLoginFailsAndFriendsGameFallsBack() {
		using var server = new Server();
		using Started a = new Started("--data", Started.NewDataFolder(), "--server", server.Address, "--realtime");
		Assert.Contains("buttons: loginToFBButton", a.Screen(Menu));
		Assert.Contains("FB login failed: cancelled", a.Output);
		// The connecting dialog is still up 14 s after the press and gone 1.5 s later, back on the
		// menu with the login button.
		Assert.Contains("dialogs: playWithFriendsConnecting", a.Screen(Friends, "wait 14"));
		Assert.Contains("dialogs: mainMenu\nbuttons: loginToFBButton", a.Screen("wait 1.5"));
	}

	[Fact]
	public void FriendsStatusesReachTheLobbyRows() {
		using var server = new Server();
		using Started a = Game(server, Ann), b = Game(server, Bob);
		// Only Ready here: both copies reach the menu, but neither is logged in yet.
		Both(a, Ready, b, Ready);
		// Ann logs in alone, so Bob still shows as offline, status 0, on her lobby row.
		string s = a.Screen(LogIn.Concat(Commands(Friends, "wait 3")).ToArray());
		Has(s + a.Output, "Clone)/playerName: Bob Baker\n", "Clone)/offlineIcon/Label: offline", "user: 1002 in status: 0 ");
		// Bob logs in during Ann's three seconds; his row turns online with an Invite button.
		s = Both(a, Commands("wait 3"), b, LogIn)[0];
		Has(s, "Clone)/onlineIcon/Label: online", "Clone)/inviteButton/Label: Invite");
		// Each side sees the other at status 2 and receives a message shaped like a room name.
		Assert.Matches(@"user: 1002 in status: 2 and got message: True with msg: \w+_\d+", a.Output);
		Assert.Matches(@"user: 1001 in status: 2 and got message: True with msg: \w+_\d+", b.Output);
	}

	[Fact]
	public void InvitationNamesInviterExpiresAndRepeatsAfter20s() {
		using var server = new Server();
		using Started a = Game(server, Ann), b = Game(server, Bob);
		Both(a, Menu, b, Menu);
		Both(a, Commands(Friends, "wait 3"), b, Commands("wait 3"));
		// Taking this press as 0 s, Bob sees the invitation, named after Ann, by 1 s.
		string[] s = Both(a, Commands(Invite, "wait 1"), b, Commands("wait 1"));
		Assert.Contains("invitedIcon/Label: invited", s[0]);
		Has(s[1], Invited, "playerNameText: Ann Archer");
		// Pressed again at 5 s: not sent, or the friend's dialog would last until 35 s.
		s = Both(a, Commands("wait 4", Invite, "wait 15.5"), b, Commands("wait 19.5"));
		// At 20.5 s Ann's button is back, and Bob's dialog from the first invite still shows.
		Assert.Contains("inviteButton/Label: Invite", s[0]);
		Assert.Contains(Invited, s[1]);
		// At 31 s Bob is home: the first invitation ran out, which shows that the press at 5 s
		// sent nothing.
		Assert.Contains(Home, Both(a, Commands("wait 10.5"), b, Commands("wait 10.5"))[1]);
		// Past 20 s a new press is sent again.
		Assert.Contains(Invited, Both(a, Commands(Invite, "wait 1"), b, Commands("wait 1"))[1]);
		Assert.Contains(Home, b.Screen("press InvitationDialog.Decline", "wait 0.5"));
		// From someone not on Bob's friend list: named by the id.
		using Started c = Game(server, User("1003", "Cy Cole", "1002", "Bob Baker"));
		// Cy's file lists Bob, but Bob's lists only Ann. Bob waits out Cy's login, friends list
		// and invite.
		Both(c, Menu.Concat(Commands(Friends, "wait 3", Invite, "wait 1")).ToArray(), b, Commands("wait 13"));
		Has(b.Screen("wait 1"), Invited, "playerNameText: 1003");
	}

	[Fact]
	public void FriendWhoLeftTheLobbyIsInvitedAgainAfter20s() {
		using var server = new Server();
		using Started a = Game(server, Ann), b = Game(server, Bob);
		Room(a, b);
		// Bob leaves the lobby, and his row on Ann's side offers Invite again.
		string[] s = Both(a, Commands("wait 3"), b, Commands("press PlayerLobbyManager.BackToMainMenu", "wait 3"));
		Assert.Contains("inviteButton/Label: Invite", s[0]);
		// Some 7 s after the first invitation: not sent; past 20 s it is.
		Assert.Contains(Home, Both(a, Commands(Invite, "wait 1"), b, Commands("wait 1"))[1]);
		// 14 s more puts this press at about 22 s, past the 20 s limit.
		s = Both(a, Commands("wait 14", Invite, "wait 1"), b, Commands("wait 15"));
		Has(s[1], Invited, "playerNameText: Ann Archer");
	}

	[Fact]
	public void AcceptJoinsRaceThenMasterInvitesToPlayAgain() {
		using var server = new Server();
		using Started a = Game(server, Ann), b = Game(server, Bob);
		string room = Room(a, b);
		RaceToTheEnd(a, b);
		// Status 6 means in a game, as the rule test below maps it.
		Assert.Contains("user: 1002 in status: 6 ", a.Output);
		string[] s = Both(a, Commands(Again, "wait 3"), b, Commands("wait 3"));
		// A new room, again named from Ann's id, with her alone in it until Bob accepts.
		string again = Regex.Match(s[0], @"room (1001_\d+) \(1\): 1001 \(master\) \(me\)").Groups[1].Value;
		// Playing again must not reuse the old room.
		Assert.NotEqual(room, again);
		Has(s[1], "dialogs: invitation, gameFinished", "A friend wants to race again.", "playerNameText: Ann Archer");
		Assert.Contains("room " + again + " (2): 1001 (master), 1002 (me)", Both(a, Commands("wait 2"), b, Commands(Accept, "wait 2"))[1]);
	}

	[Fact]
	public void ReplayDeniedWhileMasterHostsNotResponsibleOutside() {
		using var server = new Server();
		using Started a = Game(server, Ann), b = Game(server, Bob);
		Room(a, b);
		RaceToTheEnd(a, b);
		// Both at once: the master hosts and denies; Bob, on the connecting dialog, joins at once.
		string[] s = Both(a, Commands(Again, "wait 4.5"), b, Commands(Again, "wait 4.5"));
		// Bob ends up in Ann's new room with no invitation dialog in between.
		Assert.Matches(@"room 1001_\d+ \(2\): 1001 \(master\), 1002 \(me\)", s[1]);
		Assert.DoesNotContain("dialogs: invitation", s[1]);
		RaceToTheEnd(a, b);
		// The master is off to the menu when Bob asks: not responsible, so Bob goes back too.
		Assert.Contains(Home, Both(a, Commands("press RunFinishedDialogController.BackToMainMenu", "wait 3"), b, Commands(Again, "wait 3"))[1]);
	}

	[Fact]
	public void ReplayGrantedAndUnansweredFallsBackAfter10s() {
		using var server = new Server();
		using Started a = Game(server, Ann), b = Game(server, Bob);
		Room(a, b);
		RaceToTheEnd(a, b);
		// Here only Bob asks. Ann, still on the results, grants it, so Bob hosts a room named from
		// his id and Ann is the one invited.
		string[] s = Both(a, Commands("wait 3"), b, Commands(Again, "wait 3"));
		Assert.Matches(@"room 1002_\d+ \(1\): 1002 \(master\) \(me\)", s[1]);
		Assert.Contains("playerNameText: Bob Baker", s[0]);
		Assert.Matches(@"room 1002_\d+ \(2\): 1002 \(master\), 1001 \(me\)", Both(a, Commands(Accept, "wait 2"), b, Commands("wait 2"))[0]);
		// The roles swap: Bob now starts the race as master.
		RaceToTheEnd(b, a);
		// Bob quits as Ann asks him, so she asks before she learns that she is the master now.
		b.Send("quit");
		// No answer comes, so the connecting dialog still shows at 9 s and the menu is back by
		// 10.5 s.
		Assert.Contains("dialogs: replayWithFriendsConnecting", a.Screen(Again, "wait 9"));
		Assert.Contains(Home, a.Screen("wait 1.5"));
	}

	// A real 16x12 PNG (stored deflate), over 600 bytes.
	static byte[] Png() {
		// The PNG signature, then three chunks, each laid out as a big-endian length, the type,
		// the data and a CRC.
		var png = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10 };
		void Chunk(string type, byte[] data) {
			byte[] c = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			// CRC-32 over type and data, one bit at a time with no table. The mask is all ones
			// when the low bit is set, so the polynomial is applied only then; the result is
			// inverted at the end.
			uint crc = ~0u;
			foreach (byte b in c) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			// BitConverter gives the machine's byte order; reversing it gives the big-endian order
			// PNG uses on a little-endian machine.
			png.AddRange(BitConverter.GetBytes(data.Length).Reverse().Concat(c).Concat(BitConverter.GetBytes(~crc).Reverse()));
		}
		Chunk("IHDR", new byte[] { 0, 0, 0, 16, 0, 0, 0, 12, 8, 2, 0, 0, 0 });
		var idat = new MemoryStream();
		// leaveOpen keeps idat usable after the using block. Ending the block writes the zlib
		// trailer before ToArray reads the stream.
		using (ZLibStream z = new ZLibStream(idat, CompressionLevel.NoCompression, true)) {
			// 12 rows of 49 bytes: each row is a zero filter byte and then 48 data bytes, where i
			// * 7 truncated to a byte varies the values. NoCompression stores them as they are,
			// which keeps the file over 600 bytes.
			z.Write(new byte[12 * 49].Select((_, i) => (byte)(i % 49 == 0 ? 0 : i * 7)).ToArray());
		}
		Chunk("IDAT", idat.ToArray());
		Chunk("IEND", new byte[0]);
		return png.ToArray();
	}

	[Fact]
	public void ProfilePictureCachedForThreeDaysRefetchedWhenSmall() {
		// The cache lives in the data folder as <user id>.png.
		string data = Started.NewDataFolder(), pic = Path.Combine(data, "bob.png"), cached = Path.Combine(data, "1002.png");
		File.WriteAllBytes(pic, Png());
		string load = "press FBPicLoader.LoadPicForUser 1002 file://" + pic;
		using Started a = new Started("--data", data, "--server", "127.0.0.1:1");
		// Counts a message over the whole output so far; the tuples below compare two counts at
		// once.
		int Count(string what) => Regex.Matches(a.Output, what).Count;
		// The first load copies the downloaded file byte for byte into the cache.
		a.Screen(load, "wait 0.5");
		Assert.Equal(File.ReadAllBytes(pic), File.ReadAllBytes(cached));
		// A URL to a missing file still loads, so the picture came from the cache: one download,
		// two loads.
		a.Screen(load.Replace(pic, "/none.png"), "wait 0.5");
		Assert.Equal((1, 2), (Count("Load from internet"), Count("file loaded!")));
		// A 100-byte cache file counts as too small and is fetched again; the check below uses the
		// message's spelling as the game prints it.
		File.WriteAllBytes(cached, new byte[100]);
		a.Screen(load, "wait 0.5");
		Assert.Contains("file too samll", a.Output);
		Assert.Equal(File.ReadAllBytes(pic), File.ReadAllBytes(cached));
		// Three days and a little more: the cached file is now old enough to be fetched again.
		File.SetCreationTimeUtc(cached, DateTime.UtcNow.AddDays(-3.01));
		a.Screen(load, "wait 0.5");
		Assert.Equal((2, 4), (Count("Load from internet"), Count("file loaded!")));
		// A download still too small is given up, and the next picture loads.
		string small = Path.Combine(data, "small.png");
		File.WriteAllBytes(small, new byte[100]);
		// Two loads are queued back to back; the first gives up on its small download and must not
		// stop the second.
		a.Screen("press FBPicLoader.LoadPicForUser 1003 file://" + small, "press FBPicLoader.LoadPicForUser 1004 file://" + pic, "wait 0.5");
		Assert.Equal((4, 5), (Count("Load from internet"), Count("file loaded!")));
		Assert.DoesNotContain("NullReference", a.Output);
	}

	[Fact]
	public void ExampleMenusLogAnAppEventAndGetTheAppLink() {
		using Started a = new Started("--data", Started.NewDataFolder(), "--server", "127.0.0.1:1", "--fb-examples");
		// The example menus' buttons are pressed by their labels.
		string s = a.Screen("wait 1", "gui \"Log FB App Event\"", "gui \"Get App Link\"");
		Has(s + a.Output, "fb menu AppEvents: status Logged FB.AppEvent", "FB: app event fb_mobile_achievement_unlocked",
			"fb menu AppLinks: status Success - {\"url\":\"fb100000000000001://\"");
	}
}

/// <summary>The friends' rules in-process, on the game's classes.</summary>
[Collection("engine")]
public class FriendsRuleTests {
	/// <summary>
	/// Test literals use single quotes to avoid escaping; this turns them into JSON.
	/// </summary>
	static string Json(string json) {
		return json.Replace('\'', '"');
	}

	// Read as received, written again as sent, read back.
	static T Back<T>(string json) where T : ChatEvent {
		return (T)ChatEvent.FromJson(ChatEvent.FromJson(Json(json)).ToJson());
	}

	[Fact]
	public void ChatEventsRoundTripOnACommaDecimalMachine() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formats 29.75 as 29,75, yet the round trip must still read the numbers back as
		// they were written.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			InviteChatEvent i = Back<InviteChatEvent>("{'T':'Invite','TTL':29.75,'D':{'R':'1001_42'}}");
			Assert.Equal((ChatEvent.Type.Invite, "1001_42", 29.75f), (i.type, i.room, i.ttl));
			PlayAgainInviteChatEvent a = Back<PlayAgainInviteChatEvent>("{'T':'PlayAgainInvite','TTL':30,'D':{'NR':'1001_43','OR':'1001_42'}}");
			Assert.Equal((ChatEvent.Type.PlayAgainInvite, "1001_42", "1001_43"), (a.type, a.oldRoom, a.newRoom));
			RequestPlayAgainChatEvent r = Back<RequestPlayAgainChatEvent>("{'T':'PlayAgainRequest','TTL':12.5,'D':{'R':'1001_42'}}");
			Assert.Equal((ChatEvent.Type.PlayAgainRequest, "1001_42", 12.5f), (r.type, r.room, r.ttl));
			// Every response type, written as its number, must come back as the same value.
			foreach (Answer t in Enum.GetValues(typeof(Answer))) {
				string json = "{'T':'PlayAgainResponse','TTL':0.5,'D':{'R':'1001_42','RT':" + (int)t + "}}";
				ResponsePlayAgainChatEvent e = Back<ResponsePlayAgainChatEvent>(json);
				Assert.Equal((ChatEvent.Type.PlayAgainResponse, t, "1001_42", 0.5f), (e.type, e.respType, e.room, e.ttl));
			}
		} finally {
			// Restored even when an assert fails, so the culture does not leak into other tests of
			// the collection.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void InvitationExpiresByTimeToLiveAlsoWhenReceived() {
		ChatEvent sent = ChatEvent.CreateEvent(ChatEvent.Type.Invite);
		ChatEvent received = ChatEvent.FromJson(Json("{'T':'Invite','TTL':12.5,'D':{'R':'1001_42'}}"));
		// One engine frame per step, with both events updated after it. The checks bracket frames
		// 750 and 1800 by six frames each: the received TTL of 12.5 s and 30 s for a new
		// invitation, at 60 frames a second.
		for (int frame = 1; frame <= 1806; frame++) {
			EngineHost.Frame();
			sent.Update();
			received.Update();
			if (frame == 744 || frame == 756) Assert.Equal(frame == 756, received.IsObsolete());
			if (frame == 1794 || frame == 1806) Assert.Equal(frame == 1806, sent.IsObsolete());
		}
	}

	[Fact]
	public void FriendsStatusCodesMapToOnlineAndInAGame() {
		GameObject go = new GameObject("friends");
		FriendsFinder finder = go.AddComponent<FriendsFinder>();
		// Two friends, found by their Facebook ids.
		finder.allFriends = new[] { "1002", "1003" }.Select(id => new ExtendedPlayerData { playerData = new PlayerData { FBId = id } }).ToArray();
		ExtendedPlayerData bob = finder.GetPlayerData("1002");
		// 0 offline, 2 online, 6 in a game; other codes change nothing, nor do unknown ids.
		var steps = new[] { (2, true, false), (6, true, true), (4, true, true), (2, true, false), (6, true, true), (0, false, true) };
		// Traced: 2 sets online, 6 adds in a game, 4 keeps both flags, 2 clears in a game, 6 sets
		// it again, and 0 clears only online, leaving in a game true.
		foreach (var (status, online, inGame) in steps) {
			finder.FriendOnlineStatusUpdated("1002", status);
			Assert.Equal((online, inGame), (bob.isOnline, bob.isInAGame));
		}
		// An unknown id is ignored and leaves the other friend offline.
		finder.FriendOnlineStatusUpdated("9999", 2);
		Assert.False(finder.GetPlayerData("1003").isOnline);
		UnityEngine.Object.Destroy(go);
	}
}
