using UnityEngine;

/// <summary>
/// Easy to learn visual GUI library.
/// You create a huge grid scaled for the resolution and partition your view to easily orient.
/// The number of grids is fixed; their size follows the screen resolution.
/// 
/// 
/// Invent new methods for your need.
/// </summary>
public class DGUI
{

	/// <summary>
	/// The grid count is fixed at 40 × 20 cells. Only the cell size in pixels follows the
	/// resolution.
	/// </summary>
	public static int NumberOfGridsWidth { get { return 40; } }
	public static int NumberOfGridsHeight { get { return 20; } }
	public static float GridWidth { get; private set; }
	public static float GridHeight { get; private set; }
	public static float SquareWidth { get; private set; }
	public static int FontSizeXSmall { get; private set; }
	public static int FontSizeXXSmall { get; private set; }
	public static int FontSizeSmall { get; private set; }
	public static int FontSizeMedium { get; private set; }
	public static int FontSizeLarge { get; private set; }
	public static int FontSizeXLarge { get; private set; }
	public static int FontSizeXXLarge { get; private set; }
	public static Vector3 ScreenCenter { get; private set; }

	/// <summary>
	/// Swap between left, center and right for horizontal aligns.
	/// </summary>
	public enum HAlign { CENTER, LEFT, RIGHT }

	/// <summary>
	/// Recalculates sizes of grids. Should be run at awake.
	/// </summary>
	public static void CalculateSizes()
	{
		// Every size stays 0 until this runs, and it must run again after a resolution change
		// because the results are cached. At 1920×1080, GridWidth = 48 and GridHeight = 54.
		GridWidth = Screen.width*(1f/NumberOfGridsWidth);
		GridHeight = Screen.height*(1f/NumberOfGridsHeight);
		// 54 × 1.333 ≈ 72 px at 1080p.
		SquareWidth = GridHeight*1.333f;
		// The other font sizes derive from this one, so it must be set first. At 1080p: Medium 32,
		// XSmall 16, XXSmall 11, Small 24, Large 40, XLarge 48, XXLarge 64.
		FontSizeMedium = Mathf.FloorToInt(GridHeight*0.6f);
		FontSizeXSmall = Mathf.FloorToInt(FontSizeMedium*0.5f);
		FontSizeXXSmall = Mathf.FloorToInt(FontSizeMedium*0.35f);
		FontSizeSmall = Mathf.FloorToInt(FontSizeMedium*0.75f);
		FontSizeLarge = Mathf.FloorToInt(FontSizeMedium*1.25f);
		FontSizeXLarge = Mathf.FloorToInt(FontSizeMedium*1.5f);
		FontSizeXXLarge = Mathf.FloorToInt(FontSizeMedium*2f);
		// Integer division, so an odd width rounds down: 1365 gives 682.
		ScreenCenter = new Vector3(Screen.width/2, Screen.height/2, 0);
	}

	/// <summary>
	/// Draws a rect from (left, top) to (width, height).
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	public static Rect Rect(float left, float top, float width, float height)
	{
		// Grid units become pixels with the origin at the top-left, as IMGUI expects.
		return new Rect(GridWidth*left, GridHeight*top, GridWidth*width, GridHeight*height);
	}

	/// <summary>
	/// Draws a square based on the Y scale.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="size">Side length in grid heights.</param>
	public static Rect Square(float left, float top, float size)
	{
		// Left uses GridWidth, but the side length uses GridHeight, so the result is square in
		// pixels even though grid cells are not.
		return new Rect(GridWidth*left, GridHeight*top, GridHeight*size, GridHeight*size);
	}

	/// <summary>
	/// Creates a rect of the given height and aspect ratio, based on the Y scale, aligned horizontally at left.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="height">Height in grids.</param>
	/// <param name="aspect">Aspect ratio. 1f for square, 0.75f for 3:2 landscape, 1.333f for 3:2 potrait and so on.</param>
	/// <param name="align">Horizontal alignment relative to left.</param>
	public static Rect AspectByHeight(float left, float top, float height, float aspect, HAlign align)
	{
		// Width and xoffset are measured in grid heights, not grid widths. That is why xoffset is
		// multiplied by GridHeight below.
		float width = height*aspect;

		float xoffset = 0f;

		switch(align)
		{
		case HAlign.CENTER:xoffset = -width/2f;break;
		case HAlign.LEFT:xoffset = 0f;break;
		case HAlign.RIGHT:xoffset = -width;break;
		}

		// At 1080p with left 10, height 2, aspect 1.5 and CENTER: width = 3, xoffset = -1.5,
		// giving x = 480 - 81 = 399, w = 162, h = 108.
		return new Rect(GridWidth*left + xoffset*GridHeight, GridHeight*top, GridHeight*width, GridHeight*height);
	}

	/// <summary>
	/// Creates a rect centered on the screen, clamped to the screen size.
	/// </summary>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	public static Rect CenteredRect(float width, float height)
	{
		// Clamping keeps the computed left and top at 0 or more, so a request of 50 grids wide
		// fills the 40-grid screen at x = 0.
		width = Mathf.Min(width, NumberOfGridsWidth);
		height = Mathf.Min(height, NumberOfGridsHeight);

		// At 1080p a width of 10 gives x = 48 × 30 × 0.5 = 720.
		return new Rect(GridWidth*(NumberOfGridsWidth-width)*0.5f, GridHeight*(NumberOfGridsHeight-height)*0.5f, GridWidth*width, GridHeight*height);
	}

	/// <summary>
	/// Draws a button.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	/// <param name="content">Content of this GUI item, it may be a string, an image or a string and an image.</param>
	public static bool Button(float left, float top, float width, float height, string content, GUIStyle style = null)
	{
		// A null style selects the GUI.Button overload without a style, which uses the current
		// skin.
		if(style == null)
		{
			return GUI.Button(Rect(left, top, width, height), content);
		}
		else
		{
			return GUI.Button(Rect(left, top, width, height), content, style);
		}
	}

	/// <summary>
	/// Draws a box.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	/// <param name="content">Content of this GUI item, it may be a string, an image or a string and an image.</param>
	public static void Box(float left, float top, float width, float height, string content)
	{
		GUI.Box(Rect(left, top, width, height), content);
	}

	/// <summary>
	/// Draws a box with custom style.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	/// <param name="content">Content of this GUI item, it may be a string, an image or a string and an image.</param>
	/// <param name="customStyle">GUIStyle for this GUI item.</param>
	public static void Box(float left, float top, float width, float height, string content, GUIStyle customStyle)
	{
		GUI.Box(Rect(left, top, width, height), content, customStyle);
	}

	/// <summary>
	/// Draws a label.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	/// <param name="content">Content of this GUI item, it may be a string.</param>
	public static void Label(float left, float top, float width, float height, string content)
	{
		GUI.Label(Rect(left, top, width, height), content);
	}

	/// <summary>
	/// Draws a label with custom style.
	/// </summary>
	/// <param name="left">Distance from left in grids.</param>
	/// <param name="top">Distance from top in grids.</param>
	/// <param name="width">Width in grids.</param>
	/// <param name="height">Height in grids.</param>
	/// <param name="content">Content of this GUI item, it may be a string.</param>
	/// <param name="customStyle">GUIStyle for this GUI item.</param>
	public static void Label(float left, float top, float width, float height, string content, GUIStyle customStyle)
	{
		GUI.Label(Rect(left, top, width, height), content, customStyle);
	}

	/// <summary>
	/// Puts a world point in center of screen if a third person camera.
	/// </summary>
	/// <param name="cam">Camera.</param>
	public static Vector3 ScreenCenterToWorld(Camera cam)
	{
		// Gives the screen origin's world point until CalculateSizes has run. The z of 0 is the
		// distance from the camera passed to ScreenToWorldPoint.
		return cam.ScreenToWorldPoint(ScreenCenter);
	}
}
