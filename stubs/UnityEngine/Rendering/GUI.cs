// Stand-in for the Unity engine's immediate-mode GUI and Gizmos (GUI, GUILayout, GUISkin, GUIStyle, GUILayoutOption, Gizmos): nothing is drawn;
// the controls answer with the values passed in, except where GUIDevice (stand-in only) clicks a button or types into a field.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class GUIStyle
    {
        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle();
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle GetStyle(string styleName)
        {
            return new GUIStyle();
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUI
    {
        private static GUISkin s_Skin;

        public static Color color { get; set; }

        // Setting null restores the built-in skin, as in the engine.
        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null)
                    s_Skin = ScriptableObject.CreateInstance<GUISkin>();
                return s_Skin;
            }
            set { s_Skin = value; }
        }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUIDevice.s_Clicks.Remove(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUIDevice.Field(text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUIDevice.Field(text); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return selected; }
    }

    // Stand-in only (not in Unity): the player's clicks and typing in the immediate-mode GUI. Each takes effect in the
    // next frame's GUI pass (OnGUI): a click on the button of that label, or text typed over the text of the n-th text
    // field or area drawn (counted from 0). What no control of the pass takes is lost.
    public static class GUIDevice
    {
        internal static readonly HashSet<string> s_Clicks = new HashSet<string>();
        static readonly Dictionary<int, string> s_Typed = new Dictionary<int, string>();
        static int s_Field;

        public static void Click(string label) { s_Clicks.Add(label); }
        public static void Type(int field, string text) { s_Typed[field] = text; }

        internal static string Field(string text)
        {
            string typed;
            return s_Typed.TryGetValue(s_Field++, out typed) ? typed : text;
        }

        internal static void EndPass()
        {
            s_Clicks.Clear();
            s_Typed.Clear();
            s_Field = 0;
        }
    }
}
