// Stand-in for the touch-control plugin (EasyTouch): the driver that reports every engine touch, and its Gesture.
using System;
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	// Screen coordinates (y from the bottom), as Input has them.
	public Vector2 position;
	public Vector2 deltaPosition;

	// With guiRect the rect is in GUI coordinates (y from the top).
	public bool IsInRect(Rect rect, bool guiRect = false)
	{
		return rect.Contains(guiRect ? new Vector2(position.x, Screen.height - position.y) : position);
	}
}

// Every touch is reported, those on buttons and the stick too: Began -> On_TouchStart, Moved/Stationary -> On_TouchDown, Ended/Canceled -> On_TouchUp.
public class EasyTouch : MonoBehaviour
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;

	// Handlers of objects destroyed without OnDisable/OnDestroy (a host reset) are dropped.
	internal static T Live<T>(T handlers) where T : class
	{
		Delegate all = handlers as Delegate;
		if (all == null)
			return handlers;
		foreach (Delegate handler in all.GetInvocationList())
			if (handler.Target is UnityEngine.Object && (UnityEngine.Object)handler.Target == null)
				all = Delegate.Remove(all, handler);
		return all as T;
	}

	void Update()
	{
		On_TouchStart = Live(On_TouchStart);
		On_TouchDown = Live(On_TouchDown);
		On_TouchUp = Live(On_TouchUp);
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Gesture gesture = new Gesture { fingerIndex = touch.fingerId, position = touch.position, deltaPosition = touch.deltaPosition };
			switch (touch.phase)
			{
				case TouchPhase.Began:
					if (On_TouchStart != null)
						On_TouchStart(gesture);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					if (On_TouchDown != null)
						On_TouchDown(gesture);
					break;
				default:
					if (On_TouchUp != null)
						On_TouchUp(gesture);
					break;
			}
		}
	}
}
