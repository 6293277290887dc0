using UnityEngine;

public static class MapRayIntersection
{
	// Walks the cells the ray passes through, nearest first. hit is the first cell holding a
	// block other than a fluid, prevHit the cell the ray came from.
	public static bool Raycast(Map map, Ray ray, float maxDist, out Vector3i hit, out Vector3i prevHit)
	{
		float distance = maxDist;
		return Walk(map, ray, ref distance, out hit, out prevHit);
	}

	// distance is the longest distance on entry and the distance to the block hit on return.
	public static bool Raycast(Map map, Ray ray, ref float distance)
	{
		Vector3i hit, prevHit;
		return Walk(map, ray, ref distance, out hit, out prevHit);
	}

	public static bool FarRaycast(Map map, Ray ray, ref float distance)
	{
		return Raycast(map, ray, ref distance);
	}

	static bool Walk(Map map, Ray ray, ref float distance, out Vector3i hit, out Vector3i prevHit)
	{
		Vector3 o = ray.origin;
		Vector3 d = ray.direction.normalized;
		Vector3i cell = new Vector3i(Mathf.FloorToInt(o.x), Mathf.FloorToInt(o.y), Mathf.FloorToInt(o.z));
		int stepX = d.x > 0f ? 1 : -1, stepY = d.y > 0f ? 1 : -1, stepZ = d.z > 0f ? 1 : -1;
		// Distance along the ray to the next cell boundary on each axis, and between boundaries.
		float nextX = Boundary(o.x, cell.x, d.x), nextY = Boundary(o.y, cell.y, d.y), nextZ = Boundary(o.z, cell.z, d.z);
		float deltaX = 1f / Mathf.Abs(d.x), deltaY = 1f / Mathf.Abs(d.y), deltaZ = 1f / Mathf.Abs(d.z);
		float t = 0f;
		prevHit = cell;
		while (t <= distance)
		{
			DataBlock block = map.GetBlock(cell);
			if (!block.IsEmpty() && !block.block.fluid)
			{
				hit = cell;
				distance = t;
				return true;
			}
			prevHit = cell;
			if (nextX <= nextY && nextX <= nextZ)
			{
				cell.x += stepX;
				t = nextX;
				nextX += deltaX;
			}
			else if (nextY <= nextZ)
			{
				cell.y += stepY;
				t = nextY;
				nextY += deltaY;
			}
			else
			{
				cell.z += stepZ;
				t = nextZ;
				nextZ += deltaZ;
			}
		}
		hit = cell;
		return false;
	}

	static float Boundary(float o, int cell, float d)
	{
		if (d > 0f)
		{
			return (cell + 1 - o) / d;
		}
		if (d < 0f)
		{
			return (o - cell) / -d;
		}
		return float.PositiveInfinity;
	}
}
