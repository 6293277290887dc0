// Stand-in for the Unity engine API (UnityEngine): GUILayout, GUILayoutOption, GUILayoutUtility.
// A minimal flow layout: rects stack top to bottom, left to right inside horizontal groups, 4 px apart.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly bool isWidth;
		internal readonly float value;

		internal GUILayoutOption(bool isWidth, float value)
		{
			this.isWidth = isWidth;
			this.value = value;
		}
	}

	public static class GUILayout
	{
		const float Spacing = 4f;

		// Local coordinates of the clip (window or scroll view) the group is in.
		class Group
		{
			public bool horizontal;
			public float x, y, width, height;
			public float cursorX, cursorY, used;
			public bool scroll;
		}

		static readonly List<Group> groups = new List<Group>();

		internal static void ResetLayout()
		{
			groups.Clear();
		}

		static Group Top
		{
			get
			{
				if (groups.Count == 0)
					groups.Add(new Group { width = Screen.width, height = Screen.height });
				return groups[groups.Count - 1];
			}
		}

		static float RemainingWidth(Group g)
		{
			return Mathf.Max(0f, g.x + g.width - g.cursorX);
		}

		static float RemainingHeight(Group g)
		{
			return Mathf.Max(0f, g.y + g.height - g.cursorY);
		}

		// Takes the next w x h rect of the current group.
		internal static Rect Next(float w, float h)
		{
			Group g = Top;
			Rect r = new Rect(g.cursorX, g.cursorY, w, h);
			if (g.horizontal)
			{
				g.cursorX += w + Spacing;
				g.used = Mathf.Max(g.used, h);
			}
			else
			{
				g.cursorY += h + Spacing;
				g.used = Mathf.Max(g.used, w);
			}
			return r;
		}

		static void Push(bool horizontal, float x, float y, float width, float height, bool scroll)
		{
			groups.Add(new Group { horizontal = horizontal, x = x, y = y, width = width, height = height, cursorX = x, cursorY = y, scroll = scroll });
		}

		static Group Pop()
		{
			Group g = Top;
			if (groups.Count > 0)
				groups.RemoveAt(groups.Count - 1);
			return g;
		}

		internal static float Option(GUILayoutOption[] options, bool width, float fallback)
		{
			if (options != null)
				foreach (GUILayoutOption o in options)
					if (o != null && o.isWidth == width)
						return o.value;
			return fallback;
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(true, width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(false, height);
		}

		// Draws the window and calls func(id) with the layout inside the window's padding; returns the rect.
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return Window(id, screenRect, func, text, GUI.skin.window, options);
		}

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Rect r = GUI.ToScreen(screenRect);
			GUI.DoWindow(r, text);
			RectOffset pad = style.padding;
			List<Group> outer = new List<Group>(groups);
			groups.Clear();
			GUI.PushClip(new Vector2(r.x, r.y), r);
			Push(false, pad.left, pad.top, screenRect.width - pad.left - pad.right, screenRect.height - pad.top - pad.bottom, false);
			try
			{
				func(id);
			}
			finally
			{
				GUI.PopClip();
				groups.Clear();
				groups.AddRange(outer);
			}
			return screenRect;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			Group g = Top;
			Push(true, g.cursorX, g.cursorY, RemainingWidth(g), RemainingHeight(g), false);
		}

		public static void EndHorizontal()
		{
			Group g = Pop();
			Next(Mathf.Max(0f, g.cursorX - g.x - Spacing), g.used);
		}

		// Fills the rest of the current group unless sized; the content inside starts at its top left, moved by the scroll.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Group g = Top;
			float w = Option(options, true, RemainingWidth(g));
			float h = Option(options, false, RemainingHeight(g));
			Rect local = Next(w, h);
			scrollPosition.x = Mathf.Max(0f, scrollPosition.x);
			scrollPosition.y = Mathf.Max(0f, scrollPosition.y);
			Rect r = GUI.ToScreen(local);
			GUI.PushClip(new Vector2(r.x - scrollPosition.x, r.y - scrollPosition.y), r);
			Push(false, 0f, 0f, w, float.MaxValue / 4f, true);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			while (groups.Count > 0 && !Pop().scroll)
			{
			}
			GUI.PopClip();
		}
	}

	public static class GUILayoutUtility
	{
		// Width and Height options give the size; with one of them the aspect (width / height) gives the other.
		public static Rect GetAspectRect(float aspect, params GUILayoutOption[] options)
		{
			float w = GUILayout.Option(options, true, -1f);
			float h = GUILayout.Option(options, false, -1f);
			if (w < 0f && h < 0f)
				w = 100f;
			if (w < 0f)
				w = h * aspect;
			if (h < 0f)
				h = aspect != 0f ? w / aspect : w;
			return GUILayout.Next(w, h);
		}
	}
}
