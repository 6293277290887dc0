using UnityEngine;

public static class BoxCollision
{
	// The character is taken as an upright box, twice its radius wide and its height tall,
	// standing on its transform's position. Answers the shortest move that takes the character out of the
	// unit block whose corner is blockPos, or null when the two do not overlap.
	public static Vector3? GetContactBoxCharacter(Vector3 blockPos, CharacterCollider c)
	{
		Vector3 p = c.transform.position;
		float x = Push(p.x - c.radius, p.x + c.radius, blockPos.x);
		float y = Push(p.y, p.y + c.height, blockPos.y);
		float z = Push(p.z - c.radius, p.z + c.radius, blockPos.z);
		if (x == 0f || y == 0f || z == 0f)
		{
			return null;
		}
		if (Mathf.Abs(x) <= Mathf.Abs(y) && Mathf.Abs(x) <= Mathf.Abs(z))
		{
			return new Vector3(x, 0f, 0f);
		}
		if (Mathf.Abs(y) <= Mathf.Abs(z))
		{
			return new Vector3(0f, y, 0f);
		}
		return new Vector3(0f, 0f, z);
	}

	// The move along one axis that takes min..max out of block..block+1, 0 when they do not overlap.
	static float Push(float min, float max, float block)
	{
		float down = max - block;
		float up = block + 1f - min;
		if (down <= 0f || up <= 0f)
		{
			return 0f;
		}
		return down < up ? -down : up;
	}
}
