using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static void Menu()
		{
			Make("Main Camera", null, new Vector3(0f, 1f, -10f), "MainCamera").AddComponent<Camera>();

			// The menu's clicks go through an AudioManager; it wakes before the MenuManager, which then sets the pause.
			GameAudio();

			GameObject menu = Make("MenuManager");
			PurchaseManager purchases = menu.AddComponent<PurchaseManager>();
			AdNetAds banner = menu.AddComponent<AdNetAds>();
			MenuManager m = menu.AddComponent<MenuManager>();
			m.purchaseManager = purchases;
			m.adnetAds = banner;
			m.skin = skin;
			m.optionsIcon = Tex("options");
			m.infoIcon = Tex("info");
			m.leftIcon = Tex("left");
			m.rightIcon = Tex("right");
			m.levelTextures = new Texture2D[Strings.Maps.Length + 1];
			m.levelTextures[0] = Tex("background");
			for (int i = 0; i < Strings.Maps.Length; i++)
				m.levelTextures[i + 1] = Tex("map" + i);

			Make("PhotonDisconnectManager").AddComponent<PhotonDisconnectManager>();
		}

		static void Loading()
		{
			Make("LoadingManager").AddComponent<LoadingManager>();
		}

		// Clips in SoundFX order, and the manager's own source for the game music.
		static AudioManager GameAudio()
		{
			GameObject go = Make("AudioManager");
			Sound(go, Clip("music", 120f), true);
			AudioManager a = go.AddComponent<AudioManager>();
			a.clips = new AudioClip[] { Clip("click", 0.1f), Clip("engine", 2f) };
			return a;
		}
	}
}
