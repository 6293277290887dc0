// Stand-in for the Unity engine API (UnityEngine): GUI, the immediate-mode controls (nothing is drawn).
// Each control answers Event.current and, while the host records, is listed as a GuiControl (rect in screen GUI coordinates).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// One control drawn in a recorded OnGUI pass.
	public class GuiControl
	{
		public string kind;
		public Rect rect;
		// The part of rect inside its scroll view or window and the screen.
		public Rect visible;
		public string text;
		public bool enabled;
		// A toggle's tick.
		public bool on;

		public override string ToString()
		{
			return kind + " \"" + text + "\" " + rect + (enabled ? "" : " disabled");
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		struct Clip
		{
			public Vector2 offset;
			public Rect rect;
		}

		static GUISkin s_skin;
		static GUISkin s_defaultSkin;
		static readonly List<Clip> clips = new List<Clip>();
		static List<GuiControl> recording;
		static int controlId;
		static string nextControlName;
		static int focusId = -1;
		static string focusName;

		internal static List<GuiControl> lastRecorded = new List<GuiControl>();

		public static Color color { get; set; }
		public static Color backgroundColor { get; set; }
		public static bool enabled { get; set; }

		static GUI()
		{
			color = Color.white;
			backgroundColor = Color.white;
			enabled = true;
		}

		static GUISkin DefaultSkin
		{
			get
			{
				if (s_defaultSkin == null)
					s_defaultSkin = new GUISkin { name = "default" };
				return s_defaultSkin;
			}
		}

		// Setting null selects the default skin, as the engine does.
		public static GUISkin skin
		{
			get
			{
				if (s_skin == null)
					s_skin = DefaultSkin;
				return s_skin;
			}
			set { s_skin = value != null ? value : DefaultSkin; }
		}

		// Called by the frame loop before each OnGUI pass; the host sets Event.current first.
		internal static void BeginPass(bool record)
		{
			enabled = true;
			color = Color.white;
			backgroundColor = Color.white;
			s_skin = DefaultSkin;
			clips.Clear();
			clips.Add(new Clip { offset = Vector2.zero, rect = new Rect(0f, 0f, Screen.width, Screen.height) });
			GUILayout.ResetLayout();
			controlId = 0;
			nextControlName = null;
			recording = record ? new List<GuiControl>() : null;
			if (Event.current == null)
				Event.current = new Event { type = EventType.Repaint };
		}

		internal static void EndPass()
		{
			if (recording != null)
				lastRecorded = recording;
			recording = null;
			clips.Clear();
		}

		static Clip Top
		{
			get
			{
				if (clips.Count == 0)
					clips.Add(new Clip { offset = Vector2.zero, rect = new Rect(0f, 0f, Screen.width, Screen.height) });
				return clips[clips.Count - 1];
			}
		}

		internal static Rect ToScreen(Rect r)
		{
			Vector2 o = Top.offset;
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		// Children of a window or scroll view: their local origin (screen coords) and what stays visible.
		internal static void PushClip(Vector2 offset, Rect screenRect)
		{
			clips.Add(new Clip { offset = offset, rect = Visible(screenRect) });
		}

		static Rect Visible(Rect screenRect)
		{
			Rect p = Top.rect;
			float x0 = Mathf.Max(p.xMin, screenRect.xMin);
			float y0 = Mathf.Max(p.yMin, screenRect.yMin);
			float x1 = Mathf.Min(p.xMax, screenRect.xMax);
			float y1 = Mathf.Min(p.yMax, screenRect.yMax);
			return new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
		}

		internal static void PopClip()
		{
			if (clips.Count > 1)
				clips.RemoveAt(clips.Count - 1);
		}

		static int NextId(out string name)
		{
			name = nextControlName;
			nextControlName = null;
			return ++controlId;
		}

		static void Record(string kind, Rect screen, string text, bool on = false)
		{
			if (recording == null || !screen.Overlaps(Top.rect))
				return;
			recording.Add(new GuiControl { kind = kind, rect = screen, visible = Visible(screen), text = text != null ? text : "", enabled = enabled, on = on });
		}

		// A mouse event of this type inside the control and inside what is visible of it.
		static bool MouseIn(Rect screen, EventType type)
		{
			Event e = Event.current;
			return e != null && e.type == type && enabled && screen.Contains(e.mousePosition) && Top.rect.Contains(e.mousePosition);
		}

		static string Text(GUIContent content)
		{
			return content != null ? content.text : "";
		}

		public static bool Button(Rect position, string text)
		{
			return DoButton(position, text);
		}

		/// <summary>
		/// The style argument is ignored here, as in every overload in this file that takes a
		/// GUIStyle; Unity draws the control with it.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return DoButton(position, text);
		}

		/// <summary>
		/// The image is dropped and the button is recorded with empty text; Unity draws the texture
		/// on the button.
		/// </summary>
		public static bool Button(Rect position, Texture image)
		{
			return DoButton(position, "");
		}

		static bool DoButton(Rect position, string text)
		{
			string name;
			NextId(out name);
			Rect r = ToScreen(position);
			Record("Button", r, text);
			// Fires on the MouseDown inside it; Unity's GUI.Button returns true only on the
			// MouseUp that ends a press begun inside it.
			if (MouseIn(r, EventType.MouseDown))
			{
				Event.current.Use();
				return true;
			}
			return false;
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			return Toggle(position, value, text, skin.toggle);
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			string name;
			NextId(out name);
			Rect r = ToScreen(position);
			Record("Toggle", r, text, value);
			// Flips on MouseDown; Unity's GUI.Toggle flips on the mouse release, as its button
			// does.
			if (MouseIn(r, EventType.MouseDown))
			{
				Event.current.Use();
				return !value;
			}
			return value;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
		}

		// A click or drag inside sets the value from the x position.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			string name;
			NextId(out name);
			Rect r = ToScreen(position);
			Record("HorizontalSlider", r, value.ToString(CultureInfo.InvariantCulture));
			if (MouseIn(r, EventType.MouseDown) || MouseIn(r, EventType.MouseDrag))
			{
				float t = r.width > 0f ? Mathf.Clamp01((Event.current.mousePosition.x - r.x) / r.width) : 0f;
				Event.current.Use();
				return leftValue + (rightValue - leftValue) * t;
			}
			return value;
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			return TextField(position, text, maxLength, skin.textField);
		}

		// Keyboard focus comes from a click inside or FocusControl on its name; typed characters go in while it has it.
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			string name;
			int id = NextId(out name);
			Rect r = ToScreen(position);
			if (text == null)
				text = "";
			if (MouseIn(r, EventType.MouseDown))
			{
				focusId = id;
				focusName = name;
				Event.current.Use();
			}
			bool focused = focusName != null ? focusName == name : focusId == id;
			Event e = Event.current;
			if (focused && enabled && e != null && e.type == EventType.KeyDown)
			{
				// Typing only appends at the end and Backspace only cuts the last character;
				// Unity's text field edits at the cursor and handles selection, arrow keys and
				// Delete.
				if (e.keyCode == KeyCode.Backspace)
				{
					if (text.Length > 0)
						text = text.Substring(0, text.Length - 1);
					e.Use();
				}
				else if (e.character >= ' ')
				{
					if (maxLength < 0 || text.Length < maxLength)
						text += e.character;
					e.Use();
				}
			}
			Record("TextField", r, text);
			return text;
		}

		public static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		public static void FocusControl(string name)
		{
			focusName = string.IsNullOrEmpty(name) ? null : name;
			focusId = -1;
		}

		public static void Box(Rect position, string text)
		{
			DoStatic("Box", position, text);
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			DoStatic("Box", position, text);
		}

		public static void Box(Rect position, GUIContent content)
		{
			DoStatic("Box", position, Text(content));
		}

		public static void Label(Rect position, string text)
		{
			DoStatic("Label", position, text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			DoStatic("Label", position, text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DoStatic("DrawTexture", position, "");
		}

		static void DoStatic(string kind, Rect position, string text)
		{
			string name;
			NextId(out name);
			Record(kind, ToScreen(position), text);
		}

		internal static void DoWindow(Rect screen, string text)
		{
			string name;
			NextId(out name);
			Record("Window", screen, text);
		}

		// The scroll position is kept within the content; children are placed at position - scroll - viewRect origin.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			string name;
			NextId(out name);
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
			Rect r = ToScreen(position);
			PushClip(new Vector2(r.x - scrollPosition.x - viewRect.x, r.y - scrollPosition.y - viewRect.y), r);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			PopClip();
		}

		public static void EndScrollView(bool handleScrollWheel)
		{
			// handleScrollWheel is ignored and no ScrollWheel event ever moves the view; Unity
			// scrolls the view with the wheel when this is true.
			PopClip();
		}
	}
}
