// Stand-in for the Unity engine API (UnityEngine): Event and EventType (IMGUI input events; the host sets Event.current).
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12
	}

	public class Event
	{
		public static Event current { get; set; }

		public EventType type { get; set; }
		// GUI coordinates: y from the top of the screen.
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }

		public Event()
		{
			type = EventType.Layout;
		}

		public void Use()
		{
			type = EventType.Used;
		}

		public override string ToString()
		{
			return "Event:" + type;
		}
	}
}
