// Stand-in for the Unity engine: immediate-mode GUI (nothing drawn; labels and buttons recorded for the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        static GUISkin s_Skin;

        // Host hook: the texts of the labels and buttons drawn in the last OnGUI pass.
        // The host clears both lists before it calls the OnGUI methods of a frame.
        public static readonly List<string> drawnLabels = new List<string>();
        public static readonly List<string> drawnButtons = new List<string>();

        // Host hook: the next GUI.Button drawn with this text reports a click, once.
        public static string pressedButton;

        public static GUISkin skin
        {
            get { if (s_Skin == null) s_Skin = new GUISkin(); return s_Skin; }
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            drawnLabels.Add(text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            drawnButtons.Add(text);
            if (pressedButton == null || pressedButton != text) return false;
            pressedButton = null;
            return true;
        }
    }

    public sealed class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!styles.TryGetValue(styleName, out style))
            {
                style = new GUIStyle();
                style.name = styleName;
                styles[styleName] = style;
            }
            return style;
        }
    }

    public sealed class GUIStyle
    {
        public string name { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; }

        public GUIStyle() { name = ""; normal = new GUIStyleState(); }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
            alignment = other.alignment;
            normal = new GUIStyleState();
            normal.textColor = other.normal.textColor;
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }

        public GUIStyleState() { textColor = Color.black; }
    }

    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; }
    }
}
