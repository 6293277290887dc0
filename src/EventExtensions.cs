/*
 * Tells whether an IMGUI event is a press of the given mouse button.
 */
using UnityEngine;

public static class EventExtensions
{
	public static bool IsMouseDown(this Event e, int button)
	{
		return e.type == EventType.MouseDown && e.button == button;
	}
}
