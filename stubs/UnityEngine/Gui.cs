// Stand-in for the Unity engine (UnityEngine): the immediate mode GUI, plain: it records the text drawn in this frame.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextClipping { Overflow, Clip }

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.white;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public Font font;
		public int fontSize;
		public TextClipping clipping;
		public RectOffset margin = new RectOffset();
		public RectOffset padding = new RectOffset();
		public RectOffset overflow = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other) {
			alignment = other.alignment;
			font = other.font;
			fontSize = other.fontSize;
			clipping = other.clipping;
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			overflow = new RectOffset(other.overflow.left, other.overflow.right, other.overflow.top, other.overflow.bottom);
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
		}
	}

	public class GUISkin {
		public Font font;
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public class GUILayoutOption { }

	// this frame's click or key
	public class Event {
		public static Event current { get; internal set; }

		public bool isMouse;
		public bool isKey;
		public int button;
		public KeyCode keyCode;
	}

	public static class GUI {
		internal static List<string> drawn = new List<string>();
		internal static string clickedButton;

		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;

		/// <summary>
		/// The rectangle is ignored and only the text is recorded, unlike Unity, which draws the
		/// text there.
		/// </summary>
		public static void Label(Rect position, string text) {
			drawn.Add(text);
		}

		// true in the frame in which the host clicks the button with this text (or its first line); uses up the click
		internal static bool Button(string text) {
			drawn.Add("[" + text + "]");
			if (clickedButton != null && Event.current.isMouse && (text == clickedButton || text.Split('\n')[0].Trim() == clickedButton)) {
				clickedButton = null;
				Event.current.isMouse = false;
				return true;
			}
			return false;
		}
	}

	// layout does nothing here: only labels and buttons are recorded
	public static class GUILayout {
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.drawn.Add(text); }
		/// <summary>
		/// Here a button counts as clicked when its text matches the host's Gui command, not, as in
		/// Unity, when the mouse is over it.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
	}
}
