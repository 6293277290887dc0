// Stand-in for the touch-control plugin's on-screen button (EasyButton): events with its GameObject's name.
using UnityEngine;

// A touch that begins inside rect (GUI coordinates, y from the top) while enabled holds the button until it ends;
// disabling the button while held releases it.
public class EasyButton : MonoBehaviour
{
	public delegate void ButtonDownHandler(string buttonName, int fingerIndex);
	public delegate void ButtonPressHandler(string buttonName, int fingerIndex);
	public delegate void ButtonUpHandler(string buttonName, int fingerIndex);

	public static event ButtonDownHandler On_ButtonDown;
	public static event ButtonPressHandler On_ButtonPress;
	public static event ButtonUpHandler On_ButtonUp;

	public bool enable = true;
	public Rect rect;
	int finger = -1;

	void Update()
	{
		On_ButtonDown = EasyTouch.Live(On_ButtonDown);
		On_ButtonPress = EasyTouch.Live(On_ButtonPress);
		On_ButtonUp = EasyTouch.Live(On_ButtonUp);
		if (!enable)
		{
			Release();
			return;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
				if (finger == -1 && rect.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
				{
					finger = touch.fingerId;
					if (On_ButtonDown != null)
						On_ButtonDown(name, finger);
				}
			}
			else if (touch.fingerId == finger)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					Release();
				else if (On_ButtonPress != null)
					On_ButtonPress(name, finger);
			}
		}
	}

	void Release()
	{
		if (finger == -1)
			return;
		int released = finger;
		finger = -1;
		if (On_ButtonUp != null)
			On_ButtonUp(name, released);
	}
}
