// Plain stand-in for Unity's immediate-mode GUI, not the real thing: nothing is drawn, what the OnGUI passes draw is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
	}

	// The one OnGUI pass a frame here is the repaint.
	public enum EventType { Repaint }

	public class Event
	{
		public static readonly Event current = new Event();
		public EventType type { get { return EventType.Repaint; } }
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle textField = new GUIStyle();
		public GUIStyle toggle = new GUIStyle();
		public GUIStyle window = new GUIStyle();
		[System.NonSerialized] Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		// Any name gives a style, made on first ask.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!styles.TryGetValue(styleName, out s))
				styles[styleName] = s = new GUIStyle();
			return s;
		}
	}

	public static class GUILayout
	{
		static List<string> drawing = new List<string>();
		static List<string> drawn = new List<string>();
		static List<string> queuedClicks = new List<string>();   // set by Click, taken by the next frame
		static List<string> frameClicks = new List<string>();    // clicks of the frame being drawn, until a control takes one

		// What the OnGUI passes of the last frame drew: labels as text, "[BUTTON]", "[x] TOGGLE" / "[ ] TOGGLE", "(box TEXTURE)".
		public static IReadOnlyList<string> Drawn { get { return drawn; } }

		// Stand-in only: during the next frame, the first Button or Toggle drawn with exactly this text is clicked.
		public static void Click(string text) { queuedClicks.Add(text); }

		internal static void BeginFrame()
		{
			drawing = new List<string>();
			frameClicks = queuedClicks;
			queuedClicks = new List<string>();
		}

		internal static void EndFrame()
		{
			drawn = drawing;
			frameClicks.Clear();
		}

		internal static void ResetStatics()
		{
			drawing = new List<string>();
			drawn = new List<string>();
			queuedClicks.Clear();
			frameClicks.Clear();
		}

		static bool Clicked(string text) { return frameClicks.Remove(text); }

		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }

		public static void Label(string text, GUIStyle style) { drawing.Add(text); }

		public static void Box(Texture image, GUIStyle style)
		{
			drawing.Add(image != null ? "(box " + image.name + ")" : "(box)");
		}

		public static bool Button(string text, GUIStyle style)
		{
			drawing.Add("[" + text + "]");
			return Clicked(text);
		}

		// Returns the flipped value when clicked.
		public static bool Toggle(bool value, string text, GUIStyle style)
		{
			drawing.Add((value ? "[x] " : "[ ] ") + text);
			return Clicked(text) ? !value : value;
		}
	}

	// Editor gizmos: nothing is drawn.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawRay(Ray r) { }
	}
}
