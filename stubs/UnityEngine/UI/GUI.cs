// Part of the plain stand-in of the Unity engine: the immediate-mode GUI (draws nothing; styles keep the values set on them).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();

        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static string TextArea(Rect position, string text) { return text; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleName)
        {
            if (!styles.TryGetValue(styleName, out GUIStyle style)) styles[styleName] = style = new GUIStyle();
            return style;
        }
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        // The fonts are blank: a line has no height.
        public float lineHeight { get { return 0f; } }
    }
}
