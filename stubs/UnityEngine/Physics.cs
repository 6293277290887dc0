// Stand-in for the Unity engine API (UnityEngine): Collider, BoxCollider, Rigidbody, Physics, RaycastHit, LayerMask, Bounds.
// Colliders are world axis-aligned boxes (rotation ignored); OnTriggerEnter is sent when a trigger starts to overlap.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			m_extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return m_extents * 2f; }
			set { m_extents = value * 0.5f; }
		}

		public Vector3 min { get { return center - m_extents; } }
		public Vector3 max { get { return center + m_extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 a = min, b = max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 a = min, b = max, c = other.min, d = other.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}

		public override string ToString()
		{
			return "Center: " + center + ", Extents: " + m_extents;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		internal static Vector3 LossyScale(Transform t)
		{
			Vector3 s = Vector3.one;
			for (; t != null; t = t.parent)
				s = Vector3.Scale(s, t.localScale);
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = LossyScale(transform);
				return new Bounds(transform.position + Vector3.Scale(center, scale), Vector3.Scale(size, scale));
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 point { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Player";
			names[9] = "SiegeWeapon";
			names[10] = "FPSPlayer";
			names[13] = "Horse";
			names[14] = "Dragon";
			names[15] = "Giant";
		}

		int m_mask;

		public int value
		{
			get { return m_mask; }
			set { m_mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m = new LayerMask();
			m.m_mask = intVal;
			return m;
		}

		/// <summary>
		/// Layer names come from the fixed table in the static constructor, not from the project's
		/// layer settings that Unity reads; an unknown name gives -1 in both.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
				if (names[i] != null && names[i] == layerName)
					return i;
			return -1;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		struct Pair
		{
			public Collider a;
			public Collider b;
		}

		class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair x, Pair y)
			{
				return ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b);
			}

			public int GetHashCode(Pair p)
			{
				return RuntimeHelpers.GetHashCode(p.a) * 31 + RuntimeHelpers.GetHashCode(p.b);
			}
		}

		static HashSet<Pair> touching = new HashSet<Pair>(new PairComparer());

		// Enabled colliders of active, non-template objects on the mask's layers.
		// (In creation order, so a pair keeps its order from frame to frame.)
		static List<Collider> Live(int layerMask)
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
					live.Add(c);
			return live;
		}

		// Entry distance of the ray into the box, or -1; a ray starting inside gives 0.
		static float Enter(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max)
		{
			float tMin = 0f;
			float tMax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(dir[i]) < 1e-8f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return -1f;
					continue;
				}
				float t1 = (min[i] - origin[i]) / dir[i];
				float t2 = (max[i] - origin[i]) / dir[i];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return -1f;
			}
			return tMin;
		}

		// The nearest hit; colliders holding the origin are not hit, as in the engine.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return false;
			bool found = false;
			foreach (Collider c in Live(layerMask))
			{
				Bounds b = c.bounds;
				if (b.Contains(origin))
					continue;
				float t = Enter(origin, dir, b.min, b.max);
				if (t < 0f || t > maxDistance || (found && t >= hitInfo.distance))
					continue;
				found = true;
				hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t };
			}
			return found;
		}

		// Every collider the swept sphere touches (its box grown by the radius); those touching at the start have distance 0.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			Vector3 grow = new Vector3(radius, radius, radius);
			foreach (Collider c in Live(layerMask))
			{
				Bounds b = c.bounds;
				// Growing the box by the radius on every axis also counts its corner regions,
				// which a real swept sphere in Unity can pass without touching.
				float t = Enter(origin, dir, b.min - grow, b.max + grow);
				if (t < 0f || t > maxDistance)
					continue;
				hits.Add(new RaycastHit { collider = c, distance = t, point = t == 0f ? Vector3.zero : origin + dir * t });
			}
			return hits.ToArray();
		}

		// Once a frame, from the frame loop: OnTriggerEnter(other) to both sides of each pair (at least one a trigger)
		// whose boxes overlap now and did not the frame before.
		internal static void Simulate()
		{
			List<Collider> live = Live(AllLayers);
			HashSet<Pair> now = new HashSet<Pair>(new PairComparer());
			List<Pair> entered = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i];
					Collider b = live[j];
					// One trigger in the pair is enough here; Unity also needs a Rigidbody on one
					// of the two and checks the layer collision matrix, and this stub reads
					// neither.
					if (!a.isTrigger && !b.isTrigger)
						continue;
					if (ReferenceEquals(a.gameObject, b.gameObject) || !a.bounds.Intersects(b.bounds))
						continue;
					Pair p = new Pair { a = a, b = b };
					now.Add(p);
					if (!touching.Contains(p))
						entered.Add(p);
				}
			}
			touching = now;
			// Only entry is reported; Unity also sends OnTriggerStay each frame while a pair
			// overlaps and OnTriggerExit when it separates.
			foreach (Pair p in entered)
			{
				if (p.a == null || p.b == null)
					continue;
				p.a.gameObject.SendMessage("OnTriggerEnter", p.b, SendMessageOptions.DontRequireReceiver);
				if (p.a == null || p.b == null)
					continue;
				p.b.gameObject.SendMessage("OnTriggerEnter", p.a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
