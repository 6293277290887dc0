using UnityEngine;

public static class LightComputerUtils
{
	public const int MaxLight = 15;
	public const int MinLight = 4;

	// Full light above the column's highest solid block, then one level less per block below it.
	public static int ComputeLight(Vector3i pos, SunLightmap lightmap, Map map)
	{
		int height = lightmap.GetHeight(pos.x, pos.z);
		if (pos.y >= height)
		{
			return MaxLight;
		}
		return Mathf.Max(MinLight, MaxLight - (height - pos.y));
	}
}
