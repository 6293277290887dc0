// Stand-in for the Unity engine API (UnityEngine): MonoBehaviour, the base of scripts (coroutines and Invoke).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Runs the routine up to its first yield at once.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		// Calls the parameterless method by name after the delay in scaled time.
		public void Invoke(string methodName, float time)
		{
			Coroutines.Invoke(this, methodName, time);
		}
	}
}
