// Per map column, the height of the highest block that stops sunlight.
public class SunLightmap
{
	public static SunLightmap instance;

	int sizeX, sizeZ;
	int[] heights;

	public SunLightmap(int sizeX, int sizeZ)
	{
		this.sizeX = sizeX;
		this.sizeZ = sizeZ;
		heights = new int[sizeX * sizeZ];
	}

	// -1 when nothing in the column stops the sun, also outside the map.
	public int GetHeight(int x, int z)
	{
		if (x < 0 || z < 0 || x >= sizeX || z >= sizeZ)
		{
			return -1;
		}
		return heights[x * sizeZ + z];
	}

	public void SetHeight(int x, int z, int height)
	{
		if (x >= 0 && z >= 0 && x < sizeX && z < sizeZ)
		{
			heights[x * sizeZ + z] = height;
		}
	}
}
