// Stand-in for Unity's standard assets image effect UnityStandardAssets.ImageEffects.Vortex (nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Vortex : MonoBehaviour
	{
		public Vector2 radius = new Vector2(0.4f, 0.4f);
		public float angle = 50f;
		public Vector2 center = new Vector2(0.5f, 0.5f);
	}
}
