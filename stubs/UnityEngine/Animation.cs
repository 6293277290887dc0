// Stand-in for the Unity engine API (UnityEngine): Animation, AnimationState, WrapMode (no poses).
// Named states with speed, layer, weight and wrap mode whose time advances with Time.time whenever they are read.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationState
	{
		internal Animation owner;
		internal bool playing;
		float m_time;

		public string name;
		public float speed = 1f;
		public int layer;
		public float weight;
		public WrapMode wrapMode;
		// Seconds; every clip lasts 1 s unless the host gives it a length.
		public float length = 1f;

		public bool enabled
		{
			get { Sync(); return playing; }
			set { Sync(); playing = value; }
		}

		public float time
		{
			get { Sync(); return m_time; }
			set { Sync(); m_time = value; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		void Sync()
		{
			if (owner != null)
				owner.Advance();
		}

		internal void Rewind()
		{
			m_time = 0f;
		}

		internal void Step(float dt, WrapMode fallback)
		{
			if (!playing)
				return;
			m_time += dt * speed;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : fallback;
			switch (mode)
			{
				case WrapMode.Loop:
					if (length > 0f && (m_time >= length || m_time < 0f))
						m_time = Mathf.Repeat(m_time, length);
					break;
				case WrapMode.PingPong:
					break;
				case WrapMode.ClampForever:
					m_time = Mathf.Clamp(m_time, 0f, length);
					break;
				default:
					if (m_time >= length || m_time < 0f)
					{
						playing = false;
						m_time = 0f;
					}
					break;
			}
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		float lastTime = -1f;

		public WrapMode wrapMode;

		// A state is made the first time its name is asked for.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState { owner = this, name = name };
					states[name] = s;
				}
				return s;
			}
		}

		internal void Advance()
		{
			float now = Time.time;
			if (lastTime < 0f)
				lastTime = now;
			float dt = now - lastTime;
			lastTime = now;
			if (dt <= 0f)
				return;
			WrapMode fallback = wrapMode != WrapMode.Default ? wrapMode : WrapMode.Once;
			foreach (AnimationState s in states.Values)
				s.Step(dt, fallback);
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in states.Values)
					if (s.playing)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s;
			return states.TryGetValue(name, out s) && s.playing;
		}

		// Stops the others on its layer; a state already playing goes on without rewinding.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			Advance();
			StopLayer(s);
			s.weight = 1f;
			s.playing = true;
			return true;
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f);
		}

		// Switches at once instead of fading.
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		void StopLayer(AnimationState keep)
		{
			foreach (AnimationState s in states.Values)
				if (s != keep && s.layer == keep.layer && s.playing)
				{
					s.playing = false;
					s.Rewind();
				}
		}

		public void Stop(string name)
		{
			Advance();
			AnimationState s;
			if (states.TryGetValue(name, out s))
			{
				s.playing = false;
				s.Rewind();
			}
		}

	}
}
