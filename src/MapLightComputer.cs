/// <summary>
/// Stores in the lightmap, for each column, the y of the highest solid block by scanning down from
/// the top, or -1 when there is none.
/// </summary>
public static class MapLightComputer
{
	public static void ComputeSunLight(SunLightmap lightmap, Map map)
	{
		for (int x = 0; x < map.SizeX; x++)
		{
			for (int z = 0; z < map.SizeZ; z++)
			{
				ComputeColumn(lightmap, map, x, z);
			}
		}
	}

	public static void ComputeColumn(SunLightmap lightmap, Map map, int x, int z)
	{
		int y = map.SizeY - 1;
		while (y >= 0 && !map.IsSolid(new Vector3i(x, y, z)))
		{
			y--;
		}
		lightmap.SetHeight(x, z, y);
	}
}
