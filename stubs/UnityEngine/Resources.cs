// Stand-in for Unity's engine (UnityEngine): Resources.Load of assets the host registered (prefabs)
// and of TextAssets read from EngineHost.ResourcesFolder (<path>.json, .txt or .bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset) && asset) return asset;
            // Unity also loads textures, audio and other assets from Resources. Here any such type
            // gives null unless it was registered.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(EngineHost.ResourcesFolder, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
