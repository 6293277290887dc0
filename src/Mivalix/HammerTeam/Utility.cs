using UnityEngine;

namespace Mivalix.HammerTeam
{

	public static class Utility
	{

		/// <summary>
		/// Display name per map id.
		/// </summary>
		public static string[] MapNames = new string[]
		{
			"Green Valley", "Castle Hill", "Lake Side", "Pine Forest", "Stone Keep",
			"Twin Towers", "River Fort", "High Cliffs", "Sakura Garden", "Old Ruins"
		};

		static AudioManager audioManager;

		/// <summary>
		/// Plays a clip once at a world position on a temporary object that is destroyed when the clip ends.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length);
		}

		/// <summary>
		/// Plays the click through the scene's AudioManager; silent in a scene without one.
		/// </summary>
		public static void PlayClickSFX()
		{
			if (audioManager == null)
			{
				audioManager = Object.FindObjectOfType<AudioManager>();
			}
			if (audioManager != null)
			{
				audioManager.PlaySFX(SoundFX.Click);
			}
		}

		/// <summary>
		/// Tests a screen position (y from the bottom) against a GUI rect (y from the top).
		/// </summary>
		public static bool IsInRect(Vector3 screenPosition, Rect rect)
		{
			return rect.Contains(new Vector2(screenPosition.x, Screen.height - screenPosition.y));
		}

		/// <summary>
		/// Map size in chunks, rounded up.
		/// </summary>
		public static Vector3i ComputeMapSize(Map map)
		{
			return new Vector3i((map.SizeX + Chunk.SIZE - 1) / Chunk.SIZE, (map.SizeY + Chunk.SIZE - 1) / Chunk.SIZE, (map.SizeZ + Chunk.SIZE - 1) / Chunk.SIZE);
		}

		/// <summary>
		/// The horizontal block direction nearest to dir.
		/// </summary>
		public static BlockDirection GetDirection(Vector3 dir)
		{
			if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
			{
				return dir.x > 0 ? BlockDirection.X_PLUS : BlockDirection.X_MINUS;
			}
			return dir.z > 0 ? BlockDirection.Z_PLUS : BlockDirection.Z_MINUS;
		}

		public static string RandomRoomName()
		{
			return "Room " + Random.Range(1000, 10000);
		}

		/// <summary>
		/// Counts the menu openings and opens the store page once, on the third.
		/// </summary>
		public static void RateApp()
		{
			int count = PlayerPrefs.GetInt("RateAppCount", 0) + 1;
			PlayerPrefs.SetInt("RateAppCount", count);
			if (count == 3)
			{
				Application.OpenURL("market://details?id=" + Application.identifier);
			}
		}
	}
}
