// Stand-in for the Unity engine API (UnityEngine): WWW, whose GET of http://HOST/PATH reads www/HOST/PATH beside the
// program at once.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		byte[] data = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			string rest = scheme < 0 ? url : url.Substring(scheme + 3);
			int query = rest.IndexOf('?');
			if (query >= 0)
				rest = rest.Substring(0, query);
			string file = Path.Combine(AppContext.BaseDirectory, "www", rest.Replace('/', Path.DirectorySeparatorChar));
			if (File.Exists(file))
				data = File.ReadAllBytes(file);
			else
				error = "404 Not Found";
		}

		public string url { get; private set; }

		// Null when the read succeeded.
		public string error { get; private set; }

		public bool isDone { get { return true; } }

		public byte[] bytes { get { return data; } }

		public string text { get { return Encoding.UTF8.GetString(data); } }

		public void Dispose()
		{
		}
	}
}
