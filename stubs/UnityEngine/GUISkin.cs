// Stand-in for the Unity engine API (UnityEngine): GUISkin (a new skin has every style set, and twelve custom styles).
namespace UnityEngine
{
	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter, padding = new RectOffset(4, 4, 4, 4) };
		public GUIStyle label = new GUIStyle { name = "label", padding = new RectOffset(2, 2, 1, 2) };
		public GUIStyle button = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter, padding = new RectOffset(6, 6, 3, 3) };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle textField = new GUIStyle { name = "textfield", padding = new RectOffset(3, 3, 3, 3) };
		public GUIStyle window = new GUIStyle { name = "window", alignment = TextAnchor.UpperCenter, padding = new RectOffset(8, 8, 20, 8) };
		public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle[] customStyles = NewStyles(12);

		static GUIStyle[] NewStyles(int count)
		{
			GUIStyle[] styles = new GUIStyle[count];
			for (int i = 0; i < count; i++)
				styles[i] = new GUIStyle { name = "custom" + i };
			return styles;
		}
	}
}
