// Stand-in for UnityEngine's immediate-mode GUI and device extras (engine module, see README):
// GUI, GUILayout, GUIStyle, GUIStyleState, GUIContent, GUISkin, RectOffset, Handheld, Gizmos,
// Cursor. Nothing is drawn; buttons are never pressed. Handheld records the calls made to it, GUI the last label.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; fontStyle = other.fontStyle; font = other.font; alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
    }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
    }

    public class GUISkin : Object
    {
        public Font font { get; set; }
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        /// <summary>The text of the last Label drawn, for the host to read.</summary>
        public static string lastLabel { get; private set; }
        public static void Label(Rect position, string text) { lastLabel = text; }
        public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { lastLabel = content.text; }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, string text, GUIStyle style) => false;
    }

    public static class GUILayout
    {
        public static void Label(string text, params object[] options) { }
        public static bool Button(string text, params object[] options) => false;
        public static void BeginVertical(params object[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params object[] options) { }
        public static void EndHorizontal() { }
    }

    public static class Handheld
    {
        /// <summary>Every call made, in order: "Vibrate", or "PlayFullScreenMovie:" + path.</summary>
        public static readonly List<string> calls = new List<string>();
        public static void Vibrate() => calls.Add("Vibrate");
        public static bool PlayFullScreenMovie(string path) { calls.Add("PlayFullScreenMovie:" + path); return true; }
        /// <summary>
        /// bgColor is dropped, so both overloads record the same entry; Unity shows that colour
        /// behind the movie.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>
        /// Locking does not change visible here; Unity hides a Locked cursor whatever visible says.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
    }
}
