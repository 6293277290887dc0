// Stand-in for the Unity engine API (UnityEngine): Debug, whose lines go to the host's log (from any thread).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.AddLog("debug: " + message);
		}

		public static void LogWarning(object message)
		{
			EngineHost.AddLog("debug: " + message);
		}

		public static void LogError(object message)
		{
			EngineHost.AddLog("debug: " + message);
		}
	}
}
