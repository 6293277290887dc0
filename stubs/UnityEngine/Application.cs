// Stand-in for the Unity engine API (UnityEngine): Application (an Android phone, not the editor) and the legacy scene
// loading calls, which take effect at the end of the frame.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public static class Application
	{
		static string dataFolder;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static bool isEditor { get { return false; } }

		public static string identifier { get { return "com.example.game"; } }

		public static int targetFrameRate { get; set; }

		public static string loadedLevelName { get; internal set; }

		// A temp folder of this process, emptied by EngineHost.Reset.
		public static string persistentDataPath
		{
			get
			{
				if (dataFolder == null)
				{
					dataFolder = Path.Combine(Path.GetTempPath(), "engine-data-" + Environment.ProcessId);
					AppDomain.CurrentDomain.ProcessExit += (s, e) => ClearData();
				}
				Directory.CreateDirectory(dataFolder);
				return dataFolder;
			}
		}


		static Application()
		{
			targetFrameRate = -1;
			loadedLevelName = "";
		}

		internal static void ClearData()
		{
			if (dataFolder != null && Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		// OnApplicationQuit and the "quit" line come at the end of the frame.
		public static void Quit()
		{
			EngineHost.quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			EngineHost.AddLog("url: " + url);
		}

		public static void LoadLevel(string name)
		{
			EngineHost.QueueLoad(name, false, null);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.QueueLoad(name, true, op);
			return op;
		}
	}
}
