// Stand-in for the Unity engine API (UnityEngine): coroutines (yield null or any value = next frame, WaitForSeconds in
// scaled time, a nested IEnumerator or Coroutine, WWW and AsyncOperation done at once) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeAt;
		internal Coroutine waitFor;
		internal int steppedFrame;
		internal bool done;

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		struct Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float at;
		}

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void Clear()
		{
			running.Clear();
			invokes.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in running)
				if (co.owner == owner)
					co.done = true;
		}

		static void Advance(Coroutine co)
		{
			co.steppedFrame = Time.frameCount;
			while (true)
			{
				if (co.owner.m_Destroyed)
				{
					co.done = true;
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Lifecycle.Report(e, co.owner.GetType().Name + " coroutine");
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				// Any other yielded value, an AsyncOperation included, resumes the routine on the
				// next frame; Unity waits until an AsyncOperation is done.
				if (y is WaitForSeconds)
					co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine)
					co.waitFor = (Coroutine)y;
				return;
			}
		}

		internal static void Invoke(MonoBehaviour target, string method, float time)
		{
			invokes.Add(new Invocation { target = target, method = method, at = Time.time + time });
		}

		// Once a frame, after Update.
		internal static void Run()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.m_Destroyed)
				{
					co.done = true;
					continue;
				}
				if (co.steppedFrame == Time.frameCount || Time.time < co.resumeAt || (co.waitFor != null && !co.waitFor.done))
					continue;
				co.waitFor = null;
				Advance(co);
			}
			running.RemoveAll(c => c.done);

			Invocation[] due = invokes.ToArray();
			invokes.RemoveAll(i => i.target.m_Destroyed || Time.time >= i.at);
			foreach (Invocation i in due)
			{
				if (i.target.m_Destroyed || Time.time < i.at)
					continue;
				Message m = Message.Find(i.target.GetType(), i.method);
				if (m == null || m.parameters != 0)
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else
					m.Call(i.target, null);
			}
		}
	}
}
