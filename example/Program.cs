// The start: plays the device for the game (options, the scene, then frames driven by commands
// read from standard input, and the screen dump).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Invariant culture makes every number from the command line and from commands parse the same
    /// on any machine locale, so "0.5" is always read as one half.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static int Main(string[] args)
    {
        // The data directory defaults to "data" under the working directory. A null settingsUrl is
        // replaced further down with the settings.json beside the executable.
        string data = "data", settingsUrl = null;
        bool bot = false, fbExamples = false;
        for (int i = 0; i < args.Length; i++)
        {
            // v is the argument after the option, or null at the end of the list. Options that
            // take a value consume it with i++, so "--seed 7 --bot" reads 7 as the seed and then
            // sees --bot as the next option.
            string a = args[i], v = i + 1 < args.Length ? args[i + 1] : null;
            switch (a)
            {
                case "--data": data = v; i++; break;
                case "--server": PhotonNetwork.ServerAddress = v; i++; break;
                case "--facebook": Facebook.Unity.FB.UserFile = Path.GetFullPath(v); i++; break;
                case "--settings-url": settingsUrl = v; i++; break;
                case "--bot": bot = true; break;
                case "--realtime": EngineHost.Realtime = true; break;
                case "--seed": EngineHost.Seed(int.Parse(v, Inv)); i++; break;
                case "--fb-examples": fbExamples = true; break;
                default:
                    // An unknown option prints usage and exits with code 2 before any scene is
                    // built.
                    Console.Error.WriteLine("unknown option " + a + "\nusage: example [--data DIR] [--server HOST:PORT]"
                        + " [--facebook FILE] [--settings-url URL] [--bot] [--realtime] [--seed N] [--fb-examples]");
                    return 2;
            }
        }
        // The data directory is created if it does not exist. Its path is stored in absolute form.
        Directory.CreateDirectory(data);
        EngineHost.DataPath = Path.GetFullPath(data);
        // Resources and the default settings file are looked up next to the executable, not in the
        // working directory.
        EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        ConfigConnector.ANDROID_SETTINGS_URL = settingsUrl ?? new Uri(Path.Combine(AppContext.BaseDirectory, "settings.json")).AbsoluteUri;

        // Initialize methods run in two passes, one before and one after the scene exists.
        // TrackScene is built before Scene because Scene reads TrackScene.PlayView, ToBeCached,
        // MenuBackground and Runner.
        EngineHost.RunInitializeMethods(true);
        EngineHost.BeginScene();
        TrackScene.Build();
        Scene.Build(bot, fbExamples);
        EngineHost.EndScene();
        EngineHost.RunInitializeMethods(false);

        // Console.ReadLine blocks, so standard input is read on its own thread. That lets the main
        // loop keep running frames in realtime mode while no command has arrived. IsBackground
        // keeps this thread from holding the process open, and CompleteAdding at end of input lets
        // the loop see IsCompleted.
        var lines = new System.Collections.Concurrent.BlockingCollection<string>();
        new System.Threading.Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        string line;
        // The loop also ends when a command returns false ("quit") or when input is exhausted.
        while (!EngineHost.QuitRequested)
        {
            // With --realtime the frames go on while no command comes, as on a device.
            if (!lines.TryTake(out line, EngineHost.Realtime ? 0 : -1))
            {
                // A timeout of -1 waits until a line arrives, so outside realtime TryTake fails
                // only once input has ended and the queue is empty. With timeout 0 an empty queue
                // runs one frame of 1/60 s (about 16.7 ms) instead.
                if (lines.IsCompleted) break;
                EngineHost.Run(1 / 60f);
                continue;
            }
            // Blank lines and lines starting with "#" are skipped, so command scripts can carry
            // their own comments.
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // A failing command does not stop the run. It prints "error: <line>: <exception type>:
            // <message>" and the loop reads the next command.
            try { if (!Command(line)) break; }
            catch (Exception e)
            {
                // Methods invoked through reflection (press) report their exceptions wrapped in
                // TargetInvocationException. Unwrapping it prints the real exception type.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("error: " + line + ": " + e.GetType().Name + ": " + e.Message);
            }
            // Output is flushed after every command so a process reading the pipe sees each reply
            // before it sends the next command.
            Console.Out.Flush();
        }
        return 0;
    }

    /// <summary>
    /// Parses a float with the invariant culture; used for every numeric command argument.
    /// </summary>
    static float F(string s) { return float.Parse(s, Inv); }

    // Runs one command; false ends the run.
    static bool Command(string line)
    {
        // The command word is the text before the first space. rest is everything after it,
        // trimmed, and p is rest split on spaces with empty pieces dropped. For example "touch 100
        // 200" gives cmd "touch" and p ["100", "200"].
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        string[] p = rest.Length == 0 ? new string[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (cmd)
        {
            // wait runs the engine for the given number of seconds itself, so it returns before
            // the single Frame below. screen does the same, so dumping the screen never advances
            // time.
            case "wait": EngineHost.Run(F(p[0])); return true;
            case "touch": EngineHost.TouchDown(F(p[0]), F(p[1])); break;
            case "move": EngineHost.TouchMove(F(p[0]), F(p[1])); break;
            case "release": EngineHost.TouchUp(); break;
            case "key": EngineHost.PressKey(rest); break;
            case "gui":
                // Trim('"') strips any quote characters at both ends, so gui "Play" and gui Play
                // both look for the label Play.
                string label = rest.Trim('"');
                if (!EngineHost.ClickGui(label)) Console.WriteLine("error: no GUI button " + label);
                break;
            case "focus": EngineHost.Broadcast("OnApplicationFocus", bool.Parse(rest)); break;
            case "pause": EngineHost.Broadcast("OnApplicationPause", bool.Parse(rest)); break;
            case "press": Press(p); break;
            case "type": TypeText(rest.Trim('"')); break;
            case "screen": Dump(); return true;
            case "quit": return false;
            default: Console.WriteLine("error: unknown command " + cmd); return true;
        }
        // Every input-like command is followed by exactly one frame, so its effect is applied
        // before the next command or dump.
        EngineHost.Frame();
        return true;
    }

    // What a button's On Click does: "press Type.Method [args]", "Type[i].Method" for the i-th
    // active one, "Type@object.Method" for the one on the object of that name (e.g.
    // DialogController@infoDialog.Hide, a dialog's Close button). A button may target a manager on an
    // inactive object (e.g. the connection manager after it connected), so such a one is taken when no
    // active one exists (never hidden UI).
    static void Press(string[] p)
    {
        int dot = p[0].LastIndexOf('.');
        string tn = p[0].Substring(0, dot), mn = p[0].Substring(dot + 1);
        // Both positions are found in the full type text, and the @ part is cut off before the
        // bracket is parsed. The combined form is therefore Type[i]@object, as in "X[1]@row.Do",
        // which gives index 1, on "row" and tn "X".
        int index = 0, br = tn.IndexOf('['), at = tn.IndexOf('@');
        string on = null;
        if (at >= 0) { on = tn.Substring(at + 1); tn = tn.Substring(0, at); }
        if (br >= 0) { index = int.Parse(tn.Substring(br + 1, tn.Length - br - 2), Inv); tn = tn.Substring(0, br); }
        // The type is looked up by simple name among the Component types of the game assembly (the
        // one holding Controller). When two types share a name, the first one found is used.
        Type t = typeof(Controller).Assembly.GetTypes().FirstOrDefault(x => x.Name == tn && typeof(Component).IsAssignableFrom(x));
        if (t == null) { Console.WriteLine("error: no type " + tn); return; }
        // FindObjectsOfType returns only components on active objects; the @ name filters on the
        // component's object name.
        var all = UnityEngine.Object.FindObjectsOfType(t).Cast<Component>().Where(c => on == null || c.name == on).ToList();
        // Only when no active match exists does the search fall back to every object that
        // Scene.Pressable admits, including inactive ones.
        if (all.Count == 0)
            all = EngineHost.AllObjects.Where(Scene.Pressable).SelectMany(o => o.GetComponents<Component>())
                .Where(c => t.IsInstanceOfType(c) && (on == null || c.name == on)).ToList();
        // With a bracket index past the end of the matches, the message says "such". It says
        // "active" only when nothing matched at all.
        if (all.Count <= index)
        {
            Console.WriteLine("error: no " + (all.Count == 0 ? "active " : "such ") + tn + (on == null ? "" : "@" + on));
            return;
        }
        Component target = all[index];
        string[] args = p.Skip(1).ToArray();
        // The first public instance method with that name is taken if it can be called with the
        // given number of arguments, with every parameter beyond them optional. For example "press
        // X.Hide" with no arguments matches Hide(bool animate = true).
        MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == mn && args.Length <= x.GetParameters().Length
                && x.GetParameters().Skip(args.Length).All(q => q.IsOptional));
        if (m == null)
        {
            Console.WriteLine("error: no public method " + tn + "." + mn + " taking " + args.Length + " argument(s)");
            return;
        }
        var ps = m.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Arg(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        m.Invoke(target, values);
    }

    // Typing on the keyboard: the text goes into the shown input field.
    static void TypeText(string text)
    {
        // Only one active InputField is looked up. Its text is replaced at once rather than typed
        // character by character.
        var f = (InputField)UnityEngine.Object.FindObjectOfType(typeof(InputField));
        if (f == null) Console.WriteLine("error: no input field shown");
        else f.text = text;
    }

    /// <summary>
    /// Converts a command word to a parameter type. Strings pass through unchanged, enums match by
    /// name ignoring case, and everything else goes through Convert.ChangeType with invariant
    /// culture, so "1.5" becomes a float and "true" a bool.
    /// </summary>
    static object Arg(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        return Convert.ChangeType(s, t, Inv);
    }

    /// <summary>
    /// Builds a slash-separated path from the root to the object, such as
    /// "UI/mainMenu/loginToFBButton".
    /// </summary>
    static string ObjPath(Transform t)
    {
        string s = t.name;
        for (t = t.parent; t != null; t = t.parent) s = t.name + "/" + s;
        return s;
    }

    /// <summary>
    /// A colour takes the first palette name whose summed red, green and blue distance is below
    /// 0.02, ignoring alpha. Otherwise it is written in hex with each channel truncated, so (1,
    /// 0.5, 0) gives "#FF7F00" because 0.5×255 = 127.5 truncates to 127.
    /// </summary>
    static string ColorName(Color c)
    {
        foreach (var (n, k) in new[] { ("gray", Color.gray), ("green", Color.green), ("yellow", Color.yellow),
                                       ("red", Color.red), ("black", Color.black) })
            if (Mathf.Abs(c.r - k.r) + Mathf.Abs(c.g - k.g) + Mathf.Abs(c.b - k.b) < 0.02f) return n;
        return "#" + ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2");
    }

    /// <summary>
    /// Formats a vector with up to two decimals, such as (1.5, 0, -10).
    /// </summary>
    static string V(Vector3 v) { return string.Format(Inv, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z); }

    /// <summary>
    /// Writes one block between "== screen ==" and "== end screen ==" describing the active UI, the
    /// game state, the network and what happened since the previous dump.
    /// </summary>
    static void Dump()
    {
        var sb = new StringBuilder("== screen ==\n");
        // Inactive objects and their subtrees never appear in the text, fill, input, button or
        // colour lines.
        var active = EngineHost.AllObjects.Where(o => o.activeInHierarchy).ToList();
        // open dialogs: UIController's dialogs, then the other panels that open like dialogs
        var open = new List<string>();
        // The dialog list is read through reflection over UIController's private instance fields,
        // so it names fields such as "mainMenu", not objects. Only DialogController-typed fields
        // whose object is active in the hierarchy count. The extra d != null uses the engine's own
        // null check for destroyed objects, which the "is" pattern does not.
        if (UIController.uic != null)
            foreach (var f in typeof(UIController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (typeof(DialogController).IsAssignableFrom(f.FieldType) && f.GetValue(UIController.uic) is DialogController d
                    && d != null && d.gameObject.activeInHierarchy)
                    open.Add(f.Name);
        foreach (var n in Scene.Panels)
            if (n != null && n.activeInHierarchy) open.Add(n.name);
        sb.Append("dialogs: ").Append(open.Count == 0 ? "-" : string.Join(", ", open)).Append('\n');

        // Buttons are listed by object name, with " (disabled)" added when they are not
        // interactable.
        var buttons = active.Select(o => o.GetComponent<Button>()).Where(b => b != null)
            .Select(b => b.name + (b.interactable ? "" : " (disabled)")).ToList();
        if (buttons.Count > 0) sb.Append("buttons: ").Append(string.Join(", ", buttons)).Append('\n');
        var colors = new List<(GameObject, Color)>();
        foreach (var go in active)
        {
            var text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
                sb.Append("text ").Append(ObjPath(go.transform)).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
            var input = go.GetComponent<InputField>();
            if (input != null) sb.Append("input ").Append(ObjPath(go.transform)).Append(": ").Append(input.text).Append('\n');
            var img = go.GetComponent<Image>();
            // An image gets a fill line when it is partly filled or is a registered bar. The 0f
            // test turns a negative zero into 0, so "-0" is never printed.
            if (img != null && (img.fillAmount != 1f || Scene.Bars.Contains(img)))
                sb.Append("fill ").Append(ObjPath(go.transform)).Append(": ")
                  .Append((img.fillAmount == 0f ? 0f : img.fillAmount).ToString("0.##", Inv)).Append('\n');
            // Only images tinted away from plain white are collected for the colour lines.
            if (img != null && !img.color.Equals(Color.white)) colors.Add((go, img.color));
        }
        // coloured images (state lamps, level lights), one line per parent
        foreach (var g in colors.GroupBy(x => x.Item1.transform.parent))
            sb.Append("colors ").Append(g.Key == null ? "-" : ObjPath(g.Key)).Append(": ")
              .Append(string.Join(" ", g.Select(x => ColorName(x.Item2)))).Append('\n');

        // The HUD line appears only while ScoreView's object is active.
        if (ScoreView.sv != null && ScoreView.sv.gameObject.activeInHierarchy)
            sb.AppendFormat("hud: gems {0} | coins {1} | score {2} | time {3}\n", ScoreView.sv.gemsItemPane.NewText,
                ScoreView.sv.coinsItemPane.NewText, ScoreView.sv.scoreItemPane.NewText, ScoreView.sv.timeItemPane.NewText);

        var c = Controller.c;
        if (c != null)
        {
            // Gems and coins show 0 when no IAPController exists.
            var gs = c.GetGameStats();
            sb.AppendFormat(Inv, "profile: level {0} | progress {1:0.##} | highscore {2} | runs {3} | gems {4} | coins {5}\n",
                gs.Level, gs.CurrentProgress, gs.Highscore, gs.RunCount,
                IAPController.iapc != null ? IAPController.iapc.GetGems() : 0,
                IAPController.iapc != null ? IAPController.iapc.GetCoins() : 0);
            sb.AppendFormat(Inv, "race: {0} | distance {1:0.##} of {2:0.##} | score {3} | moving {4}",
                c.currentState, c.GetDistance(), c.totalDistance, c.GetScore(), c.IsMoving);
            var cu = c.collectibleUIController;
            // A power-up is listed only while it is active, with its time left to one decimal
            // place.
            foreach (var pu in new[] { ("shield", cu.shield), ("wings", cu.wings), ("haste", cu.haste), ("scoreX2", cu.scoreX2) })
                if (pu.Item2 != null && pu.Item2.ItemActive()) sb.AppendFormat(Inv, " | {0} {1:0.#}s", pu.Item1, pu.Item2.TimeLeft);
            sb.Append('\n');
            // Every player is listed. The local one is marked "runner" through photonView.isMine.
            // Screen and camera positions are shown only when a main camera exists.
            foreach (var pc in UnityEngine.Object.FindObjectsOfType(typeof(PlayerController)).Cast<PlayerController>())
            {
                var pos = pc.transform.position;
                var cam = Camera.main;
                sb.Append(pc.photonView.isMine ? "runner: " : "other: ").Append(pc.playerData != null ? pc.playerData.nickname : "?")
                  .Append(" | world ").Append(V(pos));
                if (cam != null)
                    sb.Append(" | screen ").Append(V(cam.WorldToScreenPoint(pos))).Append(" | camera ").Append(V(cam.transform.position));
                sb.Append(" | marker ").Append(pc.GetProgress().ToString("0.##", Inv));
                sb.Append(pc.IsGameOver() ? " | dead" : "").Append(pc.deadImage.activeSelf ? " | death mark" : "")
                  .Append(pc.isMoving ? " | moving" : "").Append(pc.autopilot.isOn ? " | autopilot" : "").Append('\n');
            }
        }

        // One line for each active menu of the SDK's example scenes, with "-" for a missing status
        // or response.
        foreach (Facebook.Unity.Example.MenuBase mb in UnityEngine.Object.FindObjectsOfType(typeof(Facebook.Unity.Example.MenuBase)))
            sb.Append("fb menu ").Append(mb.GetType().Name).Append(": status ").Append(mb.Status ?? "-")
              .Append(" | response ").Append(mb.LastResponse ?? "-").Append('\n');

        sb.Append("photon: ").Append(PhotonNetwork.connectionState);
        if (PhotonNetwork.offlineMode) sb.Append(" | offline");
        if (PhotonNetwork.insideLobby) sb.Append(" | in lobby");
        // The room part appears only while inside a room, listing every player with master-client
        // and "me" marks.
        if (PhotonNetwork.inRoom && PhotonNetwork.room != null)
        {
            sb.Append(" | room ").Append(PhotonNetwork.room.name).Append(" (").Append(PhotonNetwork.room.playerCount).Append("): ");
            sb.Append(string.Join(", ", PhotonNetwork.playerList.Select(
                pl => pl.name + (pl.isMasterClient ? " (master)" : "") + (pl.Equals(PhotonNetwork.player) ? " (me)" : ""))));
        }
        sb.Append('\n');
        foreach (var s in EngineHost.Played) sb.Append("played ").Append(s).Append('\n');
        foreach (var u in EngineHost.OpenedUrls) sb.Append("url ").Append(u).Append('\n');
        // Played sounds and opened URLs are cleared after they are printed, so each dump shows
        // only what happened since the one before.
        EngineHost.Played.Clear();
        EngineHost.OpenedUrls.Clear();
        sb.Append("== end screen ==");
        Console.WriteLine(sb.ToString());
    }
}
