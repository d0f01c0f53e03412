// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin). It draws nothing:
// each control of the current OnGUI pass is recorded in order as a line of text, so a host can
// print what a window shows, and a click queued by text is given to the first toggle or button
// of a later pass whose text contains it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static List<string> drawn = new List<string>();
        private static bool clickArmed;

        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>What the last (or current) pass drew, one line a control.</summary>
        public static IList<string> Drawn { get { return drawn; } }

        /// <summary>The queued click that no control has taken yet, or null.</summary>
        public static string PendingClick { get; private set; }

        /// <summary>Starts a new pass; a click queued before it can be taken in it.</summary>
        public static void BeginPass()
        {
            drawn = new List<string>();
            clickArmed = PendingClick != null;
        }

        /// <summary>Queues a click on the control whose text contains <paramref name="text"/>; null drops it.</summary>
        public static void QueueClick(string text)
        {
            PendingClick = text;
            clickArmed = false;
        }

        public static void DragWindow() { }

        internal static void Record(string line) { drawn.Add(line); }

        internal static bool Clicked(string text)
        {
            if (!clickArmed || text == null || !text.Contains(PendingClick)) return false;
            PendingClick = null;
            clickArmed = false;
            return true;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (GUI.Clicked(text)) value = !value;
            GUI.Record((value ? "[x]" : "[ ]") + text);
            return value;
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, text, options); }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Record("<" + text + ">");
            return GUI.Clicked(text);
        }

        public static void Space(float pixels) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        /// <summary>Records the window's title, then lets it draw its controls.</summary>
        internal static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            GUI.Record("== " + text + " ==");
            func(id);
            return screenRect;
        }
    }

    public sealed class GUILayoutOption { }

    public sealed class GUIStyleState
    {
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public bool wordWrap;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            wordWrap = other.wordWrap;
            fontSize = other.fontSize;
            normal.textColor = other.normal.textColor;
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle box = new GUIStyle();
    }
}
