// Stands in for the game engine's immediate-mode GUI (GUI, GUILayout): controls are recorded, not drawn.
namespace UnityEngine
{
	public sealed class GUIControlRecord
	{
		public string Kind;
		public string Text;
		public string Value;
		public bool Enabled;

		public override string ToString() { return Kind + " \"" + Text + "\"" + (Value != null ? " = " + Value : "") + (Enabled ? "" : " (disabled)"); }
	}

	public class GUIStyle
	{
		public GUIStyle() { }

		public string name { get; set; }
		public static GUIStyle none { get { return new GUIStyle() { name = "none" }; } }
	}

	public sealed class GUISkin
	{
		public GUIStyle box = new GUIStyle() { name = "box" };
		public GUIStyle window = new GUIStyle() { name = "window" };
		public GUIStyle label = new GUIStyle() { name = "label" };
		public GUIStyle button = new GUIStyle() { name = "button" };
		public GUIStyle verticalScrollbar = new GUIStyle() { name = "verticalscrollbar" };
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		static GUISkin sSkin = new GUISkin();

		static GUI() { enabled = true; matrix = Matrix4x4.identity; }

		public static bool enabled { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static GUISkin skin { get { return sSkin; } set { } }

		public static void Label(Rect position, string text) { Record("Label", text, null); }
		public static bool Button(Rect position, string text) { return Clickable("Button", text); }

		internal static void Record(string kind, string text, string value)
		{
			EngineHost.LastGUIControls.Add(new GUIControlRecord() { Kind = kind, Text = text, Value = value, Enabled = enabled });
		}

		// Whether a control with this text drawn now takes the pass's queued click.
		internal static bool Hit(string text) { return enabled && EngineHost.TakeGUIClick(text); }

		internal static bool Clickable(string kind, string text)
		{
			bool hit = Hit(text);
			Record(kind, text, hit ? "clicked" : null);
			return hit;
		}

		internal static bool ToggleControl(bool value, string text)
		{
			if (Hit(text))
				value = !value;
			Record("Toggle", text, value.ToString());
			return value;
		}
	}

	// Layout is not computed; Begin/End calls only keep balance.
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, null); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box", text, null); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clickable("Button", text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clickable("Button", text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.ToggleControl(value, text); }

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			GUI.Record("TextArea", text, null);
			return text;
		}

		// The selected tab takes no click, so a later control with the same text gets it.
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
				if (i != selected && GUI.Hit(texts[i]))
					selected = i;
			GUI.Record("Toolbar", string.Join("|", texts), selected.ToString());
			return selected;
		}

		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView() { }
	}
}
