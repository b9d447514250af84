// Stand-in for Unity's engine (UnityEngine): Input fed by the host through EngineHost (one finger that
// is also mouse button 0, in screen pixels with the origin bottom left, and keys by name).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool held, downEdge, upEdge, upPending, seenByFrame;
        static Vector2 pos, delta;
        static TouchPhase phase;
        static readonly HashSet<string> keysDown = new HashSet<string>();

        static string Key(string name) { return name.ToLowerInvariant(); }

        public static Vector3 mousePosition { get { return pos; } }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && downEdge; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upEdge; }

        public static int touchCount { get { return held || upEdge ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            return new Touch { fingerId = 0, position = pos, deltaPosition = delta, phase = phase };
        }

        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }

        public static bool GetKey(string name) { return keysDown.Contains(Key(name)); }
        public static bool GetKeyDown(string name) { return keysDown.Contains(Key(name)); }
        public static bool GetKey(KeyCode key) { return GetKey(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }

        internal static void HostDown(float x, float y)
        {
            held = downEdge = true;
            upEdge = upPending = seenByFrame = false;
            pos = new Vector2(x, y);
            delta = Vector2.zero;
            phase = TouchPhase.Began;
        }

        internal static void HostMove(float x, float y)
        {
            delta = new Vector2(x, y) - pos;
            pos = new Vector2(x, y);
            if (phase != TouchPhase.Began) phase = TouchPhase.Moved;
        }

        // A finger lifted before any frame saw it go down stays down for that one frame.
        internal static void HostUp()
        {
            if (!held) return;
            if (!seenByFrame) { upPending = true; return; }
            held = false;
            upEdge = true;
            phase = TouchPhase.Ended;
        }

        // A pressed key is down (GetKeyDown, GetKey) for the next frame.
        internal static void HostKey(string name) { keysDown.Add(Key(name)); }

        internal static void EndFrame()
        {
            seenByFrame = true;
            downEdge = false;
            upEdge = false;
            delta = Vector2.zero;
            if (phase == TouchPhase.Began || phase == TouchPhase.Moved) phase = TouchPhase.Stationary;
            if (upPending) { upPending = false; HostUp(); }
            keysDown.Clear();
        }
    }
}
