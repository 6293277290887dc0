// Stand-in for the Unity engine API (UnityEngine): Resources.Load (prefabs the host registered, or a TextAsset read from
// the file Resources/<path>.<any extension> beside the program) and TextAsset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public byte[] bytes { get { return data; } }

		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			GameObject prefab;
			if (EngineHost.prefabs.TryGetValue(path, out prefab))
				return prefab;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(file);
			string stem = Path.GetFileName(file);
			if (!Directory.Exists(dir))
				return null;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
				if (Path.GetFileNameWithoutExtension(f) == stem)
					return new TextAsset(stem, File.ReadAllBytes(f));
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}
}
