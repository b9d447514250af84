// Stand-in for Unity's engine (UnityEngine): Time, Screen, Application and Debug. Frames last 1/60 s
// of game time; logs go to standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Unity's deltaTime measures the last frame. Here every frame lasts a fixed 1/60 s
            // times timeScale.
            deltaTime = timeScale / 60f;
            time += deltaTime;
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum NetworkReachability { ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = EngineHost.DataPath ?? Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string bundleIdentifier { get { return "com.example.linegame"; } }
        public static bool isPlaying { get { return true; } }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            // Unity's Quit closes the player. Here it only saves PlayerPrefs and sets a flag that
            // Run checks between frames.
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Engine.LogException(exception); }
    }
}
