using UnityEngine;

// A kind of block; BlockSet makes one for each line of Resources/Blocks.
public class Block : Object
{
	public byte id;
	public bool listable;
	public bool fluid;
	public bool breakable;
	public Face[] faces;

	public bool IsListable()
	{
		return listable;
	}

	// Draws the block's button with its name and answers true when it is clicked.
	public bool DrawPreview(Rect rect)
	{
		return GUI.Button(rect, name);
	}
}
