// Stand-in for the Unity engine API (UnityEngine): Screen, sized by the host.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; }

		public static int height { get; internal set; }

		// -1 never sleeps, -2 follows the system setting.
		public static int sleepTimeout { get; set; }

		static Screen()
		{
			width = 1280;
			height = 720;
			sleepTimeout = -2;
		}
	}
}
