// Stand-in for the Unity engine API (UnityEngine): GUIContent.
namespace UnityEngine
{
	public class GUIContent
	{
		public static GUIContent none { get { return new GUIContent(""); } }

		public string text = "";
		public Texture image;

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}
	}
}
