// Stand-in for the Unity engine API (UnityEngine): GUIStyle, GUIStyleState, RectOffset, TextAnchor (plain style data).
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		static GUIStyle s_none;

		public static GUIStyle none
		{
			get
			{
				if (s_none == null)
					s_none = new GUIStyle();
				return s_none;
			}
		}

		public string name = "";
		public int fontSize;
		public TextAnchor alignment;
		public RectOffset padding = new RectOffset();
		public Vector2 contentOffset;
		public float fixedWidth;
		public float fixedHeight;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			fontSize = other.fontSize;
			alignment = other.alignment;
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
		}

		// No fonts here: a character is 0.6 of the font size wide and a line 1.2 of it high.
		public Vector2 CalcSize(GUIContent content)
		{
			// A zero fontSize falls back to 13 in this stub, whereas in Unity it means the size
			// set on the font itself.
			float size = fontSize > 0 ? fontSize : 13f;
			string text = content != null && content.text != null ? content.text : "";
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				if (line.Length > longest)
					longest = line.Length;
			float w = longest * size * 0.6f + padding.left + padding.right;
			float h = lines.Length * size * 1.2f + padding.top + padding.bottom;
			if (content != null && content.image != null)
			{
				w += content.image.width;
				h = Mathf.Max(h, content.image.height + padding.top + padding.bottom);
			}
			if (fixedWidth > 0f)
				w = fixedWidth;
			if (fixedHeight > 0f)
				h = fixedHeight;
			return new Vector2(w, h);
		}

		public override string ToString()
		{
			return "GUIStyle '" + name + "'";
		}
	}
}
