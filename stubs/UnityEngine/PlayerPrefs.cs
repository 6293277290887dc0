// Stand-in for the Unity engine API (UnityEngine): PlayerPrefs, kept in memory (a missing key or another type gives the default).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// Shared by every caller in the process and never written out, so values do not survive a
		/// restart, unlike Unity, which saves them between runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			lock (values)
			{
				object v;
				return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		static void Set(string key, object value)
		{
			lock (values)
				values[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static bool HasKey(string key)
		{
			lock (values)
				return values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			lock (values)
				values.Clear();
		}
	}
}
