// Stand-in for the touch-control plugin's on-screen stick (EasyJoystick, MovingJoystick).
using UnityEngine;

public class MovingJoystick
{
	public string joystickName;
	// y up; magnitude at most 1.
	public Vector2 joystickAxis;
}

// A touch that begins inside rect (GUI coordinates, y from the top) while enabled takes the stick:
// axis = (touch - where it began) / radius, clamped to length 1. Start and End carry a zero axis;
// disabling the stick while held ends it.
public class EasyJoystick : MonoBehaviour
{
	public delegate void JoystickMoveStartHandler(MovingJoystick move);
	public delegate void JoystickMoveHandler(MovingJoystick move);
	public delegate void JoystickMoveEndHandler(MovingJoystick move);

	public static event JoystickMoveStartHandler On_JoystickMoveStart;
	public static event JoystickMoveHandler On_JoystickMove;
	public static event JoystickMoveEndHandler On_JoystickMoveEnd;

	public bool enable = true;
	public Rect rect;
	public float radius = 100f;
	int finger = -1;
	Vector2 start;

	void Update()
	{
		On_JoystickMoveStart = EasyTouch.Live(On_JoystickMoveStart);
		On_JoystickMove = EasyTouch.Live(On_JoystickMove);
		On_JoystickMoveEnd = EasyTouch.Live(On_JoystickMoveEnd);
		if (!enable)
		{
			End();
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
					start = touch.position;
					if (On_JoystickMoveStart != null)
						On_JoystickMoveStart(Move(Vector2.zero));
				}
			}
			else if (touch.fingerId == finger)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					End();
				}
				else if (On_JoystickMove != null)
				{
					Vector2 axis = (touch.position - start) / radius;
					if (axis.magnitude > 1f)
						axis = axis.normalized;
					On_JoystickMove(Move(axis));
				}
			}
		}
	}

	void End()
	{
		if (finger == -1)
			return;
		finger = -1;
		if (On_JoystickMoveEnd != null)
			On_JoystickMoveEnd(Move(Vector2.zero));
	}

	MovingJoystick Move(Vector2 axis)
	{
		return new MovingJoystick { joystickName = name, joystickAxis = axis };
	}
}
