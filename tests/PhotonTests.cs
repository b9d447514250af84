using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class PhotonTests {
	// A new profile starts with the tutorial; skipping it goes to the main menu.
	static readonly string[] SkipTutorial = { "wait 5", "press Tutorial.SkipTutorial", "wait 1" };

	static string Me(string screen) {
		return Regex.Match(screen, @"runner: (\S+)").Groups[1].Value;
	}

	[Fact]
	public void TwoPlayersShareARoomWithRunnersAndSerializedValues() {
		using (Server server = new Server())
		using (Started a = new Started("--data", Started.NewDataFolder(), "--server", server.Address, "--realtime"))
		using (Started b = new Started("--data", Started.NewDataFolder(), "--server", server.Address, "--realtime")) {
			a.Send(SkipTutorial);
			b.Send(SkipTutorial);
			Assert.Contains("dialogs: mainMenu", a.Screen());
			Assert.Contains("dialogs: mainMenu", b.Screen());

			// No open room: the random join fails and the game creates a room, with A as master.
			string alone = a.Screen("press MainMenuDialogController.PlayMultiplayer", "wait 2");
			Assert.Contains("join random room failed", a.Output);
			Match room = Regex.Match(alone, @"photon: Connected \| room (\S+) \(1\): (\S+) \(master\) \(me\)");
			Assert.True(room.Success, alone);
			string name = room.Groups[1].Value, idA = room.Groups[2].Value;

			b.Send("press MainMenuDialogController.PlayMultiplayer", "wait 3");
			a.Send("wait 3");
			string sb = b.Screen(), sa = a.Screen();
			Assert.DoesNotContain("join random room failed", b.Output);
			Match joined = Regex.Match(sb, Regex.Escape("room " + name + " (2): " + idA + " (master), ") + @"(\S+) \(me\)");
			Assert.True(joined.Success, sb);
			Assert.Contains("room " + name + " (2): " + idA + " (master) (me), " + joined.Groups[1].Value + "\n", sa);
			// Each runner is on both sides, named by the player data that came over as a string.
			string nameA = Me(sa), nameB = Me(sb);
			Assert.Contains("other: " + nameB + " |", sa);
			Assert.Contains("other: " + nameA + " |", sb);
			Assert.Contains("Player1/playerName: " + nameA, sb);

			// The race: A's runner moves; B gets its position (Vector3), distance (float) and events (enum).
			a.Send("press PlayerLobbyManager.StartGame", "wait 4.5", "touch 352 347", "wait 0.5", "move 352 500", "wait 2");
			b.Send("wait 9");
			sa = a.Screen();
			sb = b.Screen();
			Match other = Regex.Match(sb, Regex.Escape("other: " + nameA) + @" \| world \(-1, ([0-9.]+),");
			Assert.True(other.Success, sb);
			Assert.True(float.Parse(other.Groups[1].Value, CultureInfo.InvariantCulture) > 2f, sb);
			Assert.DoesNotContain("InvalidCast", a.Output + b.Output);
		}
	}

	[Fact]
	public void LaunchesGoFromTutorialToConsentToMainMenu() {
		string data = Started.NewDataFolder();
		using (Server server = new Server()) {
			using (Started game = new Started("--data", data, "--server", server.Address)) {
				string s = game.Screen("wait 5");
				Assert.Contains("dialogs: initialClues", s);
				Assert.Contains("| offline | room sproom", s);
				// Skipping saves nothing; leaving through the exit dialog saves the launch.
				s = game.Screen("press Tutorial.SkipTutorial", "wait 1", "key Escape", "wait 0.5");
				Assert.Contains("dialogs: mainMenu, exitDialog", s);
				game.Send("press ExitDialogController.Exit");
				Assert.True(SpinWait.SpinUntil(() => game.HasExited, 30000));
			}
			using (Started game = new Started("--data", data, "--server", server.Address)) {
				string s = game.Screen("wait 5");
				Assert.Contains("cookiesConsentDialog", s);
				Assert.Contains("runs 2", s);
				foreach (string c in new[] { "ConfigConnector", "FacebookConnector", "SocialConnector", "PhotonConnector" }) {
					Assert.Matches(c + @"\s+text \S+connectorStatus: Connected", s);
				}
				for (int i = 0; i < 4; i++) {
					Assert.Contains("ConnectorStatus/Row" + i + ": green", s);
				}
				Assert.Contains("dialogs: mainMenu\n", game.Screen("press CookiesConsentDialogController.Accept", "wait 1"));
			}
			using (Started game = new Started("--data", data, "--server", server.Address)) {
				string s = game.Screen("wait 5");
				Assert.Contains("dialogs: mainMenu\n", s);
				Assert.Contains("buttons: loginToFBButton\n", s);
				Assert.Contains("loginToFBText: Log in with Facebook", s);
				Assert.Contains("randomMultiplayerText: Multiplayer", s);
				Assert.Contains("singleplayerTrainingText: Training", s);
				Assert.DoesNotContain("inviteFBFriends", s);
				Assert.Contains("photon: Connected | in lobby", s);
			}
		}
	}

	[Fact]
	public void WithoutServerConnectionLostAndExitSavesAndQuits() {
		string data = Started.NewDataFolder(), nowhere = "127.0.0.1:" + Server.FreePort();
		using (Started game = new Started("--data", data, "--server", nowhere)) {
			string s = game.Screen("wait 5");
			Assert.Contains("dialogs: loadingScreen, connectionLost", s);
			Assert.Contains("connectionLost/title: Connection lost", s);
			Assert.Contains("connectionLost/tryAgain: Reconnect", s);
			Assert.Contains("connectionLost/exit: Exit game", s);
			Assert.Matches(@"PhotonConnector\s+text \S+connectorStatus: Disconnected", s);
			Assert.Contains("Row3: red", s);
			game.Send("press ConnectionManager.Exit");
			Assert.True(SpinWait.SpinUntil(() => game.HasExited, 30000));
		}
		Assert.True(File.Exists(Path.Combine(data, "playerprefs.json")));
		using (Started game = new Started("--data", data, "--server", nowhere)) {
			Assert.Contains("runs 2", game.Screen("wait 1"));
		}
	}

	[Fact]
	public void ServerStoppedShowsConnectionLostAndReconnectReturnsToMenu() {
		using (Server server = new Server())
		using (Started game = new Started("--data", Started.NewDataFolder(), "--server", server.Address)) {
			Assert.Contains("photon: Connected | in lobby", game.Screen(SkipTutorial));
			server.Stop();
			Thread.Sleep(300);
			string s = game.Screen("wait 1");
			Assert.Contains("dialogs: connectionLost, mainMenu", s);
			Assert.Contains("photon: Disconnected", s);
			server.Start();
			s = game.Screen("press ConnectionManager.Reconnect", "wait 3");
			Assert.Contains("dialogs: mainMenu\n", s);
			Assert.Contains("photon: Connected | in lobby", s);
		}
	}
}
