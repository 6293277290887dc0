// Stand-in for the Unity engine API (UnityEngine): AudioClip, AudioSource, AudioListener, AudioRolloffMode (no sound).
// A source plays for its clip's length and each play heard (not while AudioListener.pause) is written to the host log as
// "sound: <clip name>".
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		// The host makes clips this way: length = lengthSamples / frequency seconds.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float position;
		float lastTime;
		float m_pitch = 1f;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;

		public float pitch
		{
			get { return m_pitch; }
			set { Advance(); m_pitch = value; }
		}

		void Advance()
		{
			float now = Time.time;
			if (playing && !paused && !AudioListener.pause)
			{
				position += (now - lastTime) * Mathf.Abs(m_pitch);
				if (!loop && (clip == null || position >= clip.length))
				{
					playing = false;
					position = 0f;
				}
			}
			lastTime = now;
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return playing && !paused && !AudioListener.pause;
			}
		}

		// Enabling a source that plays on awake starts it, as in the engine.
		void OnEnable()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		// A disabled source or one on an inactive object does not play.
		public void Play()
		{
			if (clip == null || !enabled || !gameObject.activeInHierarchy)
				return;
			Advance();
			playing = true;
			paused = false;
			position = 0f;
			if (!AudioListener.pause)
				EngineHost.AddLog("sound: " + clip.name);
		}

		public void Pause()
		{
			Advance();
			paused = true;
		}

		public void Stop()
		{
			Advance();
			playing = false;
			paused = false;
			position = 0f;
		}
	}
}
