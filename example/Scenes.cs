using UnityEngine;

namespace Example
{
	// The engine's part: the scenes and prefabs the scripts expect, built in code. Art and sound are blank
	// placeholders (textures, materials and meshes with a name, clips with a name and a length).
	public static partial class Scenes
	{
		static GUISkin skin;

		// Registers every scene builder and prefab with the engine stand-in's host.
		public static void Register()
		{
			skin = new GUISkin { name = "Skin" };
			RegisterPrefabs();
			EngineHost.RegisterScene("Menu", Menu);
			EngineHost.RegisterScene("Loading", Loading);
			foreach (string level in Strings.Maps)
				EngineHost.RegisterScene(level, Level);
			EngineHost.RegisterScene("Game", Game);
		}

		// A GameObject put under parent first, so a prefab's parts stay inert while their components are added.
		static GameObject Make(string name, Transform parent, Vector3 localPosition, string tag = null, int layer = 0)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			if (tag != null)
				go.tag = tag;
			go.layer = layer;
			return go;
		}

		static GameObject Make(string name, Transform parent = null)
		{
			return Make(name, parent, Vector3.zero);
		}

		static Texture2D Tex(string name)
		{
			return new Texture2D(64, 64) { name = name };
		}

		static Texture2D[] Texs(params string[] names)
		{
			Texture2D[] t = new Texture2D[names.Length];
			for (int i = 0; i < names.Length; i++)
				t[i] = Tex(names[i]);
			return t;
		}

		static AudioClip Clip(string name, float seconds)
		{
			return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		}

		static AudioClip[] Clips(float seconds, params string[] names)
		{
			AudioClip[] c = new AudioClip[names.Length];
			for (int i = 0; i < names.Length; i++)
				c[i] = Clip(names[i], seconds);
			return c;
		}

		static Material Mat(string name)
		{
			return new Material((Shader)null) { name = name };
		}

		// A source that plays only when a script asks.
		static AudioSource Sound(GameObject go, AudioClip clip, bool loop = false)
		{
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.loop = loop;
			s.playOnAwake = false;
			return s;
		}

		static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
		{
			BoxCollider b = go.AddComponent<BoxCollider>();
			b.center = center;
			b.size = size;
			b.isTrigger = trigger;
			return b;
		}

		// Animation states with their lengths; the looping ones wrap.
		static Animation Anim(GameObject go, string[] loops, params string[] once)
		{
			Animation a = go.AddComponent<Animation>();
			foreach (string n in loops)
			{
				a[n].length = 1f;
				a[n].wrapMode = WrapMode.Loop;
			}
			foreach (string n in once)
				a[n].length = 1f;
			return a;
		}
	}
}
