// Stand-in for the Unity engine API (UnityEngine): Time, advanced by the host one fixed frame at a time.
namespace UnityEngine
{
	public static class Time
	{
		internal static float levelLoadTime;

		// Scaled time: timeScale 0 stops it, and with it WaitForSeconds and Invoke.
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		public static float fixedDeltaTime { get; set; }

		public static float timeScale { get; set; }

		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		// Unscaled frame time since the start.
		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }

		static Time()
		{
			timeScale = 1f;
			fixedDeltaTime = 1f / 30f;
		}
	}
}
