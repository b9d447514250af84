// Stand-in for Unity's engine (UnityEngine): immediate-mode GUI with nothing drawn. Labels and buttons
// of the OnGUI pass are listed in EngineHost.GuiLabels; a button returns true in the pass after the
// host's EngineHost.ClickGui(label).
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public Font font;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            font = other.font;
            normal.textColor = other.normal.textColor;
        }

        // Measures with a fixed advance of 0.55 of the font size per character (size 0 means 14).
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 14f;
            int length = content.text == null ? 0 : content.text.Length;
            return new Vector2(length * size * 0.55f, size * 1.2f);
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        internal static string pendingClick;
        static bool clickUsed;

        public static GUISkin skin { get; } = new GUISkin();

        internal static void BeginPass()
        {
            EngineHost.GuiLabels.Clear();
            clickUsed = false;
        }

        internal static void EndPass() { pendingClick = null; }

        public static void Label(Rect position, string text) { EngineHost.GuiLabels.Add(text); }

        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

        public static bool Button(Rect position, string text) { return Clicked(text); }

        internal static bool Clicked(string text)
        {
            EngineHost.GuiLabels.Add("[" + text + "]");
            if (clickUsed || text != pendingClick) return false;
            clickUsed = true;
            return true;
        }
    }
}
