// Stands in for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState, GUIContent, Event): nothing is drawn and no control is ever clicked; fields and toggles give back the value they are given, and text is measured with a fixed glyph size.
using System;

namespace UnityEngine
{
    public enum EventType { KeyDown = 4, KeyUp = 5, Layout = 8 }

    public sealed class Event
    {
        public EventType type { get; set; } = EventType.Layout;
        public KeyCode keyCode { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        /// <summary>
        /// Always an event, a Layout one unless set; in Unity the engine sets it for each GUI event
        /// it handles.
        /// </summary>
        public static Event current { get; set; } = new Event();
    }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }

        public string text { get; set; } = string.Empty;
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        float GlyphWidth { get { return (fontSize > 0 ? fontSize : 12) * 0.5f; } }
        float LineHeight { get { return (fontSize > 0 ? fontSize : 12) * 1.25f; } }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            return new Vector2(longest * GlyphWidth, lines.Length * LineHeight);
        }

        /// <summary>
        /// Wraps by character count, not by words as Unity does: with fontSize 0 a glyph is 6 wide,
        /// so a 25-character line at width 50 counts ceil(150/50) = 3 lines, or 3 × 15 = 45 high.
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            int count = 0;
            foreach (string line in (content.text ?? string.Empty).Split('\n'))
                count += wordWrap && width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * GlyphWidth / width)) : 1;
            return count * LineHeight;
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        static string focusedControl = string.Empty;

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return value; }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text) { return text; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static void EndScrollView() { }
        /// <summary>
        /// The name is dropped, so GetNameOfFocusedControl only gives back what FocusControl last
        /// set, never a control focused by a click as in Unity.
        /// </summary>
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { focusedControl = name ?? string.Empty; }
        public static string GetNameOfFocusedControl() { return focusedControl; }
    }
}
