using System;
using UnityEngine;

public static class MapLoader
{
	// A map file is "MAP1", then the size in blocks x, y, z as little-endian ints, then the
	// cells as runs of two bytes (count 1..255, block id), y first, then z, then x.
	public static void Import(byte[] data)
	{
		if (!BlockSet.instance)
		{
			new GameObject("BlockSet").AddComponent<BlockSet>();
		}
		int sizeX = BitConverter.ToInt32(data, 4);
		int sizeY = BitConverter.ToInt32(data, 8);
		int sizeZ = BitConverter.ToInt32(data, 12);
		byte[] cells = new byte[sizeX * sizeY * sizeZ];
		int cell = 0;
		for (int i = 16; i + 1 < data.Length; i += 2)
		{
			for (int n = 0; n < data[i]; n++)
			{
				cells[cell++] = data[i + 1];
			}
		}
		Map map = new GameObject("Map").AddComponent<Map>();
		map.Init(sizeX, sizeY, sizeZ, cells);
		SunLightmap.instance = new SunLightmap(sizeX, sizeZ);
	}
}
