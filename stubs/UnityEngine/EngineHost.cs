// Stand-in for the Unity engine API (UnityEngine): EngineHost holds the host calls, not engine API. The host (the example
// or a test) registers scene builders and prefab templates, steps frames, feeds input and reads what the GUI drew and
// the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		struct GuiInput
		{
			public EventType type;
			public Vector2 position;
			public KeyCode key;
			public char character;
		}

		struct SceneLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation op;
		}

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<SceneLoad> loads = new List<SceneLoad>();
		static readonly List<string> log = new List<string>();
		static int taken;
		static List<Action> inputNow = new List<Action>();
		static List<Action> inputNext = new List<Action>();
		static readonly List<GuiInput> guiEvents = new List<GuiInput>();
		static Vector2 guiMouse;
		static List<GuiControl> controls = new List<GuiControl>();
		internal static bool quitRequested;

		// Exceptions thrown by scripts (the engine logs them and goes on); each also gives an "exception: ..." log line.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static float FrameTime { get; set; }

		public static bool HasQuit { get; private set; }

		static EngineHost()
		{
			FrameTime = 1f / 30f;
		}

		// Drops every object, scene, prefab, PlayerPref, log line and input; time back to 0.
		public static void Reset()
		{
			Lifecycle.Clear();
			Coroutines.Clear();
			scenes.Clear();
			prefabs.Clear();
			loads.Clear();
			lock (log)
			{
				log.Clear();
				taken = 0;
			}
			Exceptions.Clear();
			inputNow = new List<Action>();
			inputNext = new List<Action>();
			guiEvents.Clear();
			guiMouse = Vector2.zero;
			controls = new List<GuiControl>();
			Input.Clear();
			PlayerPrefs.DeleteAll();
			quitRequested = false;
			HasQuit = false;
			FrameTime = 1f / 30f;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.fixedDeltaTime = FrameTime;
			Time.timeScale = 1f;
			Time.levelLoadTime = 0f;
			Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Screen.width = 1280;
			Screen.height = 720;
			Screen.sleepTimeout = -2;
			Application.targetFrameRate = -1;
			Application.loadedLevelName = "";
			Application.ClearData();
			Event.current = null;
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			GUI.lastRecorded = new List<GuiControl>();
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// An inert template: it and everything under it get no messages and are found by no search; Instantiate makes a
		// live clone. Parent children under it before adding their components.
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.template = true;
			prefabs[name] = go;
			return go;
		}

		public static void Boot(string scene, int width = 1280, int height = 720)
		{
			Screen.width = width;
			Screen.height = height;
			Load(new SceneLoad { name = scene });
		}

		internal static void QueueLoad(string name, bool additive, AsyncOperation op)
		{
			loads.Add(new SceneLoad { name = name, additive = additive, op = op });
		}

		static void Load(SceneLoad load)
		{
			Action build;
			if (!scenes.TryGetValue(load.name, out build))
			{
				Debug.LogError("Scene '" + load.name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!load.additive)
			{
				foreach (GameObject go in Lifecycle.objects.ToArray())
					if (!go.m_Destroyed && ReferenceEquals(go.transform.parent, null) && !go.template && !go.keep)
						Lifecycle.DestroyNow(go);
				Application.loadedLevelName = load.name;
				Time.levelLoadTime = Time.time;
			}
			AddLog("scene: " + load.name);
			int first = Lifecycle.serial;
			Lifecycle.building++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Lifecycle.Report(e, "scene " + load.name);
			}
			finally
			{
				Lifecycle.building--;
			}
			// As a loaded scene: Awake and OnEnable for the new active components, in creation order.
			foreach (Component c in Lifecycle.components.ToArray())
				if (c.m_Serial > first)
					Lifecycle.Wake(c);
			if (load.op != null)
				load.op.isDone = true;
		}

		static bool Runs(Component c)
		{
			return !c.m_Destroyed && c.m_Awoken && c.m_GameObject.activeInHierarchy && Lifecycle.Enabled(c);
		}

		static void Pass(string message)
		{
			foreach (Component c in Lifecycle.components.ToArray())
			{
				if (!c.m_Started || !Runs(c))
					continue;
				Message m = Message.Find(c.GetType(), message);
				if (m != null)
					m.Call(c, null);
			}
		}

		static void Starts()
		{
			bool again = true;
			while (again)
			{
				again = false;
				foreach (Component c in Lifecycle.components.ToArray())
				{
					if (c.m_Started || !Runs(c))
						continue;
					c.m_Started = true;
					again = true;
					Message m = Message.Find(c.GetType(), "Start");
					if (m == null)
						continue;
					object r = m.Call(c, null);
					if (r is System.Collections.IEnumerator && c is MonoBehaviour)
						((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)r);
				}
			}
		}

		static void GuiPass(Event e)
		{
			Event.current = e;
			GUI.BeginPass(e.type == EventType.Repaint);
			foreach (Component c in Lifecycle.components.ToArray())
			{
				if (!(c is MonoBehaviour) || !Runs(c))
					continue;
				Message m = Message.Find(c.GetType(), "OnGUI");
				if (m != null)
					m.Call(c, null);
			}
			GUI.EndPass();
		}

		// One frame: input, Start, FixedUpdate, physics, Update, coroutines and Invokes, LateUpdate, OnGUI, Destroy,
		// scene loads, then time advances.
		public static void Step()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.fixedDeltaTime = FrameTime;
			Input.NextFrame();
			guiEvents.Clear();
			List<Action> now = inputNow;
			inputNow = inputNext;
			inputNext = new List<Action>();
			foreach (Action a in now)
				a();

			Starts();
			if (Time.timeScale > 0f)
			{
				Pass("FixedUpdate");
				Physics.Simulate();
			}
			Pass("Update");
			Coroutines.Run();
			Pass("LateUpdate");

			foreach (GuiInput g in guiEvents)
				GuiPass(new Event { type = g.type, mousePosition = g.position, keyCode = g.key, character = g.character });
			GuiPass(new Event { type = EventType.Repaint, mousePosition = guiMouse });
			controls = GUI.lastRecorded;

			Lifecycle.DestroyPending();
			SceneLoad[] due = loads.ToArray();
			loads.Clear();
			foreach (SceneLoad l in due)
				Load(l);
			if (quitRequested)
				Quit();

			Time.time += FrameTime * Time.timeScale;
			Time.realtimeSinceStartup += FrameTime;
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001f);
			for (int i = 0; i < frames; i++)
				Step();
		}

		// The controls drawn by the last Repaint pass.
		public static List<GuiControl> Controls { get { return controls; } }

		public static void TouchBegin(int finger, Vector2 screenPos)
		{
			inputNow.Add(() =>
			{
				Input.touchList.RemoveAll(t => t.fingerId == finger);
				Input.touchList.Add(new Touch { fingerId = finger, position = screenPos, phase = TouchPhase.Began });
				if (Input.mouseFinger < 0)
				{
					Input.mouseFinger = finger;
					Input.mouse = screenPos;
					Input.Press(0, true);
				}
			});
		}

		public static void TouchMove(int finger, Vector2 screenPos)
		{
			inputNow.Add(() =>
			{
				int i = Input.touchList.FindIndex(t => t.fingerId == finger);
				if (i < 0)
					return;
				Touch t = Input.touchList[i];
				t.deltaPosition += screenPos - t.position;
				t.position = screenPos;
				if (t.phase != TouchPhase.Began)
					t.phase = TouchPhase.Moved;
				Input.touchList[i] = t;
				if (Input.mouseFinger == finger)
					Input.mouse = screenPos;
			});
		}

		public static void TouchEnd(int finger)
		{
			inputNow.Add(() =>
			{
				int i = Input.touchList.FindIndex(t => t.fingerId == finger);
				if (i < 0)
					return;
				Touch t = Input.touchList[i];
				t.phase = TouchPhase.Ended;
				Input.touchList[i] = t;
				if (Input.mouseFinger == finger)
				{
					Input.mouseFinger = -1;
					Input.Press(0, false);
				}
			});
		}

		// Mouse down at a GUI point (y from the top) this frame, up the next.
		public static void Click(float guiX, float guiY)
		{
			Vector2 p = new Vector2(guiX, guiY);
			inputNow.Add(() =>
			{
				Input.mouse = new Vector3(guiX, Screen.height - guiY, 0f);
				Input.Press(0, true);
				guiMouse = p;
				guiEvents.Add(new GuiInput { type = EventType.MouseDown, position = p });
			});
			inputNext.Add(() =>
			{
				Input.Press(0, false);
				guiEvents.Add(new GuiInput { type = EventType.MouseUp, position = p });
			});
		}

		// The user's doing on a later frame (closing an ad on screen): it runs with the input of the frame after next.
		internal static void Later(Action a)
		{
			inputNext.Add(a);
		}

		public static void KeyDown(KeyCode key)
		{
			inputNow.Add(() =>
			{
				if (Input.held.Add(key))
					Input.down.Add(key);
				guiEvents.Add(new GuiInput { type = EventType.KeyDown, key = key, position = guiMouse });
			});
		}

		public static void PressKey(KeyCode key)
		{
			KeyDown(key);
			inputNext.Add(() =>
			{
				if (Input.held.Remove(key))
					Input.up.Add(key);
				guiEvents.Add(new GuiInput { type = EventType.KeyUp, key = key, position = guiMouse });
			});
		}

		// One GUI KeyDown event per character; '\n' is the Return key (down and up).
		public static void TypeText(string text)
		{
			inputNow.Add(() =>
			{
				foreach (char ch in text)
				{
					if (ch == '\n')
					{
						guiEvents.Add(new GuiInput { type = EventType.KeyDown, key = KeyCode.Return, character = '\n', position = guiMouse });
						guiEvents.Add(new GuiInput { type = EventType.KeyUp, key = KeyCode.Return, position = guiMouse });
					}
					else
						guiEvents.Add(new GuiInput { type = EventType.KeyDown, character = ch, position = guiMouse });
				}
			});
		}

		static void Broadcast(string message, object arg)
		{
			foreach (Component c in Lifecycle.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed || !c.m_Awoken || !c.m_GameObject.activeInHierarchy)
					continue;
				Message m = Message.Find(c.GetType(), message);
				if (m != null)
					m.Call(c, arg);
			}
		}

		// OnApplicationPause(paused), then OnApplicationFocus(!paused), to every active script.
		public static void ApplicationPause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
			Broadcast("OnApplicationFocus", !paused);
		}

		// OnApplicationQuit to every active script, and a "quit" line.
		public static void Quit()
		{
			quitRequested = false;
			if (HasQuit)
				return;
			HasQuit = true;
			AddLog("quit");
			Broadcast("OnApplicationQuit", null);
		}

		// Every line so far: "scene: X", "url: X", "debug: X", "sound: X", "quit", "exception: X" ...
		public static List<string> Log
		{
			get
			{
				lock (log)
					return new List<string>(log);
			}
		}

		// The lines since the last TakeLog.
		public static List<string> TakeLog()
		{
			lock (log)
			{
				List<string> lines = log.GetRange(taken, log.Count - taken);
				taken = log.Count;
				return lines;
			}
		}

		public static void AddLog(string line)
		{
			lock (log)
				log.Add(line);
		}
	}
}
