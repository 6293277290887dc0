// Stand-in for the Unity engine API (UnityEngine): Input, the keys, mouse and touches of this frame as the host
// fed them (screen coordinates, y from the bottom); a phone has no axes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		internal static readonly bool[] mouseHeld = new bool[3];
		internal static readonly bool[] mouseDown = new bool[3];
		internal static readonly bool[] mouseUp = new bool[3];
		internal static Vector3 mouse;
		internal static readonly List<Touch> touchList = new List<Touch>();
		// The finger that moves the simulated mouse, -1 when none.
		internal static int mouseFinger = -1;

		internal static void Clear()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			for (int i = 0; i < 3; i++)
				mouseHeld[i] = mouseDown[i] = mouseUp[i] = false;
			mouse = Vector3.zero;
			touchList.Clear();
			mouseFinger = -1;
		}

		// Start of a frame: last frame's edges go, ended touches go, the others stand still.
		internal static void NextFrame()
		{
			down.Clear();
			up.Clear();
			for (int i = 0; i < 3; i++)
				mouseDown[i] = mouseUp[i] = false;
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touchList[i] = t;
			}
		}

		internal static void Press(int button, bool pressed)
		{
			if (pressed && !mouseHeld[button])
				mouseDown[button] = true;
			if (!pressed && mouseHeld[button])
				mouseUp[button] = true;
			mouseHeld[button] = pressed;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDown[button];
		}

		public static bool GetMouseButton(int button)
		{
			return mouseHeld[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseUp[button];
		}

		public static Vector3 mousePosition { get { return mouse; } }

		public static int touchCount { get { return touchList.Count; } }

		public static Touch[] touches { get { return touchList.ToArray(); } }

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}
	}
}
