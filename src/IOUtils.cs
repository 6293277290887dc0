using System.IO;
using UnityEngine;

public static class IOUtils
{
	/// <summary>
	/// Copies each map file from Resources/Maps into the persistent data folder when it is not there yet.
	/// </summary>
	public static void CopyMapsToPersistent()
	{
		for (int i = 0; i < Strings.Maps.Length; i++)
		{
			string path = Path.Combine(Application.persistentDataPath, "map_" + i);
			if (!File.Exists(path))
			{
				TextAsset asset = Resources.Load<TextAsset>("Maps/map_" + i);
				if (asset != null)
				{
					File.WriteAllBytes(path, asset.bytes);
				}
			}
		}
	}
}
