// Stand-in for Unity's immediate-mode GUI (UnityEngine): instead of painting, each control is
// recorded in Engine.Controls with its area, row, label and background colour; a Button or a
// Toggle answers the click that the host gave for its label.
namespace UnityEngine
{
    public enum EventType { Repaint, MouseUp, ScrollWheel }

    public class Event
    {
        public EventType type;
        public Vector2 delta;

        public static Event current { get; internal set; } = new Event();
    }

    public enum TextAnchor { MiddleCenter }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public bool wordWrap;
        public float fixedWidth, fixedHeight;
        public TextAnchor alignment;

        public GUIStyle() { }

        /// <summary>
        /// Leaves normal, and so its background, out of the copy, which Unity's copy constructor
        /// keeps.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            font = other.font;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            alignment = other.alignment;
        }

        // A style named by a string, such as "button".
        public static implicit operator GUIStyle(string name) => new GUIStyle();
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle(), textField = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        /// <summary>
        /// Starts as the all-zero matrix, where Unity's GUI.matrix starts as the identity.
        /// </summary>
        public static Matrix4x4 matrix;
        public static bool enabled = true;
        public static int depth;
        public static Color backgroundColor = Color.white;
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        internal static string area = "screen";
        static int row;
        static bool inRow;

        public static void BeginArea(Rect screenRect, GUIStyle style = null) => area = screenRect.ToString();

        public static void EndArea() => area = "screen";

        public static void BeginHorizontal()
        {
            row++;
            inRow = true;
        }

        public static void EndHorizontal() => inRow = false;

        /// <summary>
        /// Returns the position unchanged, where Unity's returns it moved by the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView() { }

        public static void Space(float pixels) { }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Engine.Controls.Add(new Engine.Control(area, inRow ? row : ++row, text, GUI.backgroundColor));
            return text == Engine.Click;
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) =>
            Button(text) ? !value : value;
    }
}
