// Stand-in for the Unity engine API (UnityEngine): Camera (perspective; nothing is rendered).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; }

		Camera()
		{
			fieldOfView = 60f;
		}

		// The first enabled camera on an active GameObject tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Component c in Lifecycle.components)
				{
					Camera cam = c as Camera;
					if (cam != null && !cam.m_Destroyed && cam.enabled && cam.m_GameObject.activeInHierarchy && cam.CompareTag("MainCamera"))
						return cam;
				}
				return null;
			}
		}

		// The point at distance z in front of the camera under the screen point (z = 0 is the camera's position).
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float w = h * Screen.width / Math.Max(1, Screen.height);
			float dx = (position.x / Math.Max(1, Screen.width) * 2f - 1f) * w;
			float dy = (position.y / Math.Max(1, Screen.height) * 2f - 1f) * h;
			return transform.position + transform.rotation * new Vector3(dx * position.z, dy * position.z, position.z);
		}
	}
}
