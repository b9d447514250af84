using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A copy of the start (example/) run as a player runs it: a process fed commands, one a line,
/// whose output is read back.
/// </summary>
public sealed class Started : IDisposable {
	const string EndScreen = "== end screen ==";
	readonly Process process;
	readonly StringBuilder output = new StringBuilder();
	int screensRead;

	public Started(params string[] args) : this((string)null, args) {
	}

	/// <summary>Starts the game on a machine set to that language (LANG).</summary>
	public Started(string lang, string[] args) {
		process = Launch("example.dll", lang, args);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}

	public string Output { get { lock (output) return output.ToString(); } }

	public void Send(params string[] commands) {
		foreach (string c in commands) {
			process.StandardInput.WriteLine(c);
		}
		process.StandardInput.Flush();
	}

	/// <summary>Runs the commands, then dumps the screen and returns the dump.</summary>
	public string Screen(params string[] commands) {
		Send(commands);
		Send("screen");
		screensRead++;
		DateTime end = DateTime.Now.AddSeconds(120);
		while (DateTime.Now < end) {
			string text = Output;
			int at = -1, found = 0;
			while (found < screensRead && (at = text.IndexOf(EndScreen, at + 1, StringComparison.Ordinal)) >= 0) {
				found++;
			}
			if (found == screensRead) {
				int start = text.LastIndexOf("== screen ==", at, StringComparison.Ordinal);
				return text.Substring(start, at - start);
			}
			if (process.HasExited) {
				break;
			}
			Thread.Sleep(20);
		}
		throw new Exception("no screen dump; output:\n" + Output);
	}

	/// <summary>Sends quit (unless the game has ended) and returns the whole output.</summary>
	public string Quit() {
		if (!process.HasExited) {
			try {
				Send("quit");
				process.StandardInput.Close();
			} catch (IOException) {
			}
		}
		if (!process.WaitForExit(120000)) {
			process.Kill(true);
		}
		process.WaitForExit();
		return Output;
	}

	public bool HasExited { get { return process.HasExited; } }

	public void Dispose() {
		Quit();
		process.Dispose();
	}

	/// <summary>Runs the start on the commands to the end and returns its output.</summary>
	public static string Run(string[] commands, params string[] args) {
		using (Started s = new Started(args)) {
			s.Send(commands);
			return s.Quit();
		}
	}

	public static string NewDataFolder() {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	internal static Process Launch(string dll, string lang, string[] args) {
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
		foreach (string a in args) {
			info.ArgumentList.Add(a);
		}
		info.Environment["LANG"] = lang ?? "en_US.UTF-8";
		info.Environment["LC_ALL"] = lang ?? "en_US.UTF-8";
		return Process.Start(info);
	}
}

/// <summary>The Photon server stand-in, run on a free port of this machine.</summary>
public sealed class Server : IDisposable {
	Process process;
	public readonly int Port;

	public Server() {
		Port = FreePort();
		Start();
	}

	public static int FreePort() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>Starts the server (again, after Stop) on its port.</summary>
	public void Start() {
		process = Started.Launch("PhotonServer.dll", null, new[] { "--port", Port.ToString() });
		process.OutputDataReceived += (s, e) => { };
		process.ErrorDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		DateTime end = DateTime.Now.AddSeconds(30);
		while (DateTime.Now < end) {
			try {
				using (new TcpClient("127.0.0.1", Port)) {
					return;
				}
			} catch (SocketException) {
				Thread.Sleep(100);
			}
		}
		Stop();
		throw new Exception("the server stand-in did not start");
	}

	public string Address { get { return "127.0.0.1:" + Port; } }

	/// <summary>Ends the server, closing every connection to it.</summary>
	public void Stop() {
		if (process == null) {
			return;
		}
		if (!process.HasExited) {
			process.Kill(true);
		}
		process.WaitForExit();
		process.Dispose();
		process = null;
	}

	public void Dispose() {
		Stop();
	}
}

/// <summary>For the tests that build scene objects in this process.</summary>
public static class InProcess {
	/// <summary>Deactivates and destroys the root objects that are not in before.</summary>
	public static void DestroyRootsSince(HashSet<UnityEngine.GameObject> before) {
		foreach (UnityEngine.GameObject o in UnityEngine.EngineHost.AllObjects) {
			if (!before.Contains(o) && o.transform.parent == null) {
				o.SetActive(false);
				UnityEngine.Object.Destroy(o);
			}
		}
	}
}
