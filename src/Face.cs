using UnityEngine;

public class Face
{
	// The face's tile in the block texture atlas, in texture coordinates.
	public Rect rect;

	public static Face[] GetFaceList(Block block)
	{
		if (block == null)
		{
			return new Face[0];
		}
		return block.faces;
	}
}
