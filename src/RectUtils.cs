using UnityEngine;

public static class RectUtils
{
	/// <summary>
	/// Grows the rect by dw and dh (shrinks it when negative) keeping its center.
	/// </summary>
	public static Rect ResizeAroundCenter(Rect rect, float dw, float dh)
	{
		return new Rect(rect.x - dw / 2f, rect.y - dh / 2f, rect.width + dw, rect.height + dh);
	}
}
