/*
 * Launches the game against an address with no server, or against a test server that is stopped
 * and restarted, and checks through screen text that the connection-lost dialog appears, that
 * exiting saves the profile and that reconnecting returns to the main menu.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public class PhotonTests {
	// A new profile starts with the tutorial; skipping it goes to the main menu.
	static readonly string[] SkipTutorial = { "wait 5", "press Tutorial.SkipTutorial", "wait 1" };

	[Fact]
	public void WithoutServerConnectionLostAndExitSavesAndQuits() {
		// FreePort gives a port with nothing listening on it, so connecting fails.
		string data = Started.NewDataFolder(), nowhere = "127.0.0.1:" + Server.FreePort();
		using (Started game = new Started("--data", data, "--server", nowhere)) {
			string s = game.Screen("wait 5");
			// The dialog opens over the loading screen, which stays underneath.
			Assert.Contains("dialogs: loadingScreen, connectionLost", s);
			Assert.Contains("connectionLost/title: Connection lost", s);
			Assert.Contains("connectionLost/tryAgain: Reconnect", s);
			Assert.Contains("connectionLost/exit: Exit game", s);
			Assert.Matches(@"PhotonConnector\s+text \S+connectorStatus: Disconnected", s);
			Assert.Contains("Row3: red", s);
			game.Send("press ConnectionManager.Exit");
			// Exit ends the process within 30 seconds.
			Assert.True(SpinWait.SpinUntil(() => game.HasExited, 30000));
		}
		Assert.True(File.Exists(Path.Combine(data, "playerprefs.json")));
		using (Started game = new Started("--data", data, "--server", nowhere)) {
			// The relaunch counts itself as the profile's second run, which shows the first run
			// was saved.
			Assert.Contains("runs 2", game.Screen("wait 1"));
		}
	}

	[Fact]
	public void ServerStoppedShowsConnectionLostAndReconnectReturnsToMenu() {
		using (Server server = new Server())
		using (Started game = new Started("--data", Started.NewDataFolder(), "--server", server.Address)) {
			Assert.Contains("photon: Connected | in lobby", game.Screen(SkipTutorial));
			server.Stop();
			// A short pause after the stop so the copy notices the lost connection.
			Thread.Sleep(300);
			string s = game.Screen("wait 1");
			Assert.Contains("dialogs: connectionLost, mainMenu", s);
			Assert.Contains("photon: Disconnected", s);
			server.Start();
			// With the server back, Reconnect gets through within three seconds.
			s = game.Screen("press ConnectionManager.Reconnect", "wait 3");
			Assert.Contains("dialogs: mainMenu\n", s);
			Assert.Contains("photon: Connected | in lobby", s);
		}
	}
}
