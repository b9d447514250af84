/*
 * Starts the game with no reachable game server and reads its loading screen: the tip, the
 * progress bar and each connector's status. It also covers settings that can't be read, settings
 * that demand a newer version, and German texts on a German locale. Every start gets a fresh data
 * folder, so each one is a first launch.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class LaunchTests {
	// Without a server, also while one runs at the default address.
	static readonly string Nowhere = "127.0.0.1:" + Server.FreePort();

	/// <summary>
	/// The dump prints the fill with a point, hence the invariant culture. A dump without the bar
	/// fails with a parse error.
	/// </summary>
	static float Fill(string screen) {
		return float.Parse(Regex.Match(screen, @"fill UI/loadingScreen/progressbar: ([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void LoadingScreenShowsTipProgressAndConnectors() {
		using (Started game = new Started("--data", Started.NewDataFolder(), "--server", Nowhere)) {
			// Three seconds in, the game is still on its loading screen.
			string later = game.Screen("wait 3");
			Assert.Contains("dialogs: loadingScreen", later);
			Assert.Matches(@"tipText: \w+", later);
			// Three of the four connectors are through; Photon has no server here.
			Assert.Equal(0.75f, Fill(later));
			Assert.Matches(@"Row0/connectorName: ConfigConnector\s+text \S+Row0/connectorStatus: Connected", later);
			Assert.Matches(@"FacebookConnector\s+text \S+connectorStatus: Connected", later);
			Assert.Matches(@"SocialConnector\s+text \S+connectorStatus: Connected", later);
		}
	}

	[Fact]
	public void UnreadableSettingsLetTheGameGoOn() {
		string[] args = { "--data", Started.NewDataFolder(), "--server", Nowhere, "--settings-url", "file:///nonexistent/settings.json" };
		using (Started game = new Started(args)) {
			string screen = game.Screen("wait 3");
			Assert.Matches(@"ConfigConnector\s+text \S+connectorStatus: Disconnected", screen);
			Assert.Matches(@"SocialConnector\s+text \S+connectorStatus: Connected", screen);
			Assert.DoesNotContain("newUpdateDialog", screen);
			// With the settings unreadable, the bar still passes the half way mark: that failure
			// does not hold up the other connectors.
			Assert.True(Fill(screen) > 0.5f, screen);
		}
	}

	[Fact]
	public void NewerVersionRequiredShowsDownloadDialog() {
		string settings = Path.Combine(Started.NewDataFolder(), "settings.json");
		// A minimum version of 2 makes the running game too old.
		File.WriteAllText(settings, "{\"min_v\":2}");
		using (Started game = new Started("--data", Started.NewDataFolder(), "--server", Nowhere, "--settings-url", "file://" + settings)) {
			string screen = game.Screen("wait 3");
			Assert.Contains("newUpdateDialog", screen);
			Assert.Contains("A new version", screen);
			screen = game.Screen("press DownloadNewVersionDialogController.DownloadNewVersion");
			Assert.Contains("market://details?id=", screen);
		}
	}

	[Fact]
	public void GermanMachineGetsGermanTexts() {
		// The locale goes first, ahead of the game's arguments.
		using (Started game = new Started("de_DE.UTF-8", new[] { "--data", Started.NewDataFolder(), "--server", Nowhere })) {
			string screen = game.Screen("wait 3");
			Assert.Contains("tipTitleText: Tipp", screen);
			Assert.Contains("Verbinde", screen);
		}
	}
}
