// Stand-in for Unity's engine (UnityEngine): Input fed by the host through EngineHost (one finger that
// is also mouse button 0, in screen pixels with the origin bottom left, and keys by name).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static bool held, downEdge, upEdge, upPending, seenByFrame;
        static Vector2 pos;
        static readonly HashSet<string> keysDown = new HashSet<string>();

        static string Key(string name) { return name.ToLowerInvariant(); }

        public static Vector3 mousePosition { get { return pos; } }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && downEdge; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upEdge; }

        public static Touch[] touches
        {
            get { return held || upEdge ? new[] { new Touch { fingerId = 0, position = pos } } : new Touch[0]; }
        }

        public static bool GetKeyDown(string name) { return keysDown.Contains(Key(name)); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }

        internal static void HostDown(float x, float y)
        {
            held = downEdge = true;
            upEdge = upPending = seenByFrame = false;
            pos = new Vector2(x, y);
        }

        internal static void HostMove(float x, float y) { pos = new Vector2(x, y); }

        // A finger lifted before any frame saw it go down stays down for that one frame.
        internal static void HostUp()
        {
            if (!held) return;
            if (!seenByFrame) { upPending = true; return; }
            held = false;
            upEdge = true;
        }

        // A pressed key is down (GetKeyDown) for the next frame.
        internal static void HostKey(string name) { keysDown.Add(Key(name)); }

        internal static void EndFrame()
        {
            seenByFrame = true;
            downEdge = false;
            upEdge = false;
            if (upPending) { upPending = false; HostUp(); }
            keysDown.Clear();
        }
    }
}
