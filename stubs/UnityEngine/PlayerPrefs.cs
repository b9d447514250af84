// Stand-in for Unity's engine (UnityEngine): PlayerPrefs kept in playerprefs.json under
// Application.persistentDataPath. Read on first use; written by Save, at the end of any frame that
// changed them, and at Application.Quit, so a later run reads them back.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Reloads from disk whenever Application.persistentDataPath changes. Unity's PlayerPrefs keep
    /// one store per application and do not follow that path.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store store;
        static string loadedFrom;
        static bool dirty;

        static PlayerPrefs() { System.AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush(); }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();
                    loadedFrom = path;
                    dirty = false;
                }
                return store;
            }
        }

        // A key holds one kind of value; setting it drops the others.
        static void Drop(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
            dirty = true;
        }

        public static void SetInt(string key, int value) { Drop(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Drop(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { Drop(key); Data.strings[key] = value ?? ""; }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void DeleteKey(string key) { Drop(key); }

        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; dirty = true; }

        public static void Save()
        {
            var data = Data;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(data, options));
            dirty = false;
        }

        internal static void Flush() { if (dirty && store != null) Save(); }
    }
}
