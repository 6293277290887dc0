using UnityEngine;

// A block coordinate; a block's cell spans from this corner to the corner plus one.
public struct Vector3i
{
	public int x, y, z;

	public Vector3i(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public Vector3i Mul(int n)
	{
		return new Vector3i(x * n, y * n, z * n);
	}

	public static Vector3i operator /(Vector3i a, int n)
	{
		return new Vector3i(a.x / n, a.y / n, a.z / n);
	}

	public static implicit operator Vector3(Vector3i v)
	{
		return new Vector3(v.x, v.y, v.z);
	}
}
