// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent): what is drawn is recorded in
// EngineLoop.GuiLines, a button returns true once when the host clicked its text (EngineLoop.ClickGui), and a text
// field takes the text the host typed (EngineLoop.TypeGui).
using System;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; }
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle();
	}

	public class GUIContent
	{
		public string text = "";
		public GUIContent(string text) { this.text = text ?? ""; }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		static GUISkin s_skin;
		public static GUISkin skin { get { return s_skin ?? (s_skin = new GUISkin()); } set { s_skin = value; } }
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		internal static void Draw(string line) { EngineLoop.GuiLines.Add(line ?? ""); }
		internal static bool Click(string text)
		{
			Draw("[" + text + "]");
			return enabled && EngineLoop.TakeClick(text);
		}

		public static void Label(Rect r, string text) { Draw(text); }
		public static void Label(Rect r, string text, GUIStyle style) { Draw(text); }
		public static void Box(Rect r, string text) { Draw(text); }
		public static bool Button(Rect r, string text) { return Click(text); }
		public static Rect Window(int id, Rect r, WindowFunction func, string title)
		{
			Draw(title);
			func(id);
			return r;
		}
		public static void DragWindow() { }
	}

	public static class GUILayout
	{
		static readonly GUILayoutOption s_option = new GUILayoutOption();
		public static GUILayoutOption Height(float h) { return s_option; }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Draw(content.text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Click(text); }
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			text = EngineLoop.TakeTyped() ?? text;
			GUI.Draw(text);
			return text;
		}
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scroll, bool alwaysHorizontal, bool alwaysVertical, params GUILayoutOption[] options) { return scroll; }
		public static void EndScrollView() { }
		public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, params GUILayoutOption[] options)
		{
			return GUI.Window(id, r, func, title);
		}
	}
}
