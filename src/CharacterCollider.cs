using UnityEngine;

/// <summary>
/// The player's box against the map's solid blocks. The transform position is at the feet, in the
/// middle of the box's bottom: it reaches the height up and the radius to each side on x and z.
/// </summary>
public class CharacterCollider : MonoBehaviour
{
	public float height = 2f;
	public float radius = 0.4f;

	// The box stops this far from a block face, so a resting box never overlaps the block it rests on.
	private const float Skin = 0.001f;
	private const float Epsilon = 0.0001f;

	/// <summary>
	/// Moves the transform by motion, y first and then x and z, stopping each axis at the first solid
	/// block. Returns the motion actually made. A downward move that ends inside blocks below the
	/// box's centre lifts the box onto them, so a box that grew into the ground stands up out of it.
	/// </summary>
	public Vector3 Move(Vector3 motion)
	{
		Vector3 start = transform.position;
		float[] p = { start.x, start.y, start.z };

		p[1] = MoveAxis(p, 1, motion.y);
		p[0] = MoveAxis(p, 0, motion.x);
		p[2] = MoveAxis(p, 2, motion.z);

		transform.position = new Vector3(p[0], p[1], p[2]);
		return transform.position - start;
	}

	float MoveAxis(float[] p, int axis, float d)
	{
		if (d == 0f)
			return p[axis];

		float[] low = { -radius, 0f, -radius };
		float[] high = { radius, height, radius };
		float[] min = new float[3];
		float[] max = new float[3];
		for (int i = 0; i < 3; i++)
		{
			min[i] = p[i] + low[i];
			max[i] = p[i] + high[i];
		}
		float centre = p[axis] + (low[axis] + high[axis]) / 2f;

		// The swept box covers the whole way along this axis, so a fast move cannot pass through a block.
		if (d > 0f)
			max[axis] += d;
		else
			min[axis] += d;

		float result = p[axis] + d;
		Map map = Map.instance;

		for (int x = Mathf.FloorToInt(min[0] + Epsilon); x <= Mathf.FloorToInt(max[0] - Epsilon); x++)
		{
			for (int y = Mathf.FloorToInt(min[1] + Epsilon); y <= Mathf.FloorToInt(max[1] - Epsilon); y++)
			{
				for (int z = Mathf.FloorToInt(min[2] + Epsilon); z <= Mathf.FloorToInt(max[2] - Epsilon); z++)
				{
					if (!map.IsSolid(new Vector3i(x, y, z)))
						continue;

					int c = axis == 0 ? x : (axis == 1 ? y : z);

					// Only blocks ahead of the centre stop the move, so a box can leave blocks it already overlaps.
					if (d > 0f && c >= centre)
						result = Mathf.Min(result, c - high[axis] - Skin);
					else if (d < 0f && c + 1 <= centre)
						result = Mathf.Max(result, c + 1 - low[axis] + Skin);
				}
			}
		}

		// Only a downward move may end above its start (standing up out of the ground).
		if (d > 0f)
			result = Mathf.Max(result, p[axis]);
		else if (axis != 1)
			result = Mathf.Min(result, p[axis]);

		return result;
	}
}
