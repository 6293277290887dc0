// Stand-in for the Unity engine API (UnityEngine): Object, the base of what the engine owns; a m_Destroyed one equals null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool m_Destroyed;

		// A component shares its GameObject's name.
		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && c.m_GameObject != null ? c.m_GameObject.name : objectName;
			}
			set
			{
				Component c = this as Component;
				if (c != null && c.m_GameObject != null)
					c.m_GameObject.name = value;
				else
					objectName = value;
			}
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		// Takes effect at the end of the frame in which Time.time reaches the delay.
		public static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			Lifecycle.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
				return;
			Lifecycle.DestroyNow(obj);
		}

		// Keeps the whole hierarchy the object belongs to.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			// For a child object this marks its root, so the whole tree is kept; Unity works only
			// on root objects and warns for others.
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}

		// Objects on active GameObjects only, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			if (typeof(GameObject).IsAssignableFrom(typeof(T)))
			{
				foreach (GameObject go in Lifecycle.objects)
					if (go.activeInHierarchy)
						found.Add(go as T);
				return found.ToArray();
			}
			foreach (Component c in Lifecycle.components)
			{
				T t = c as T;
				if (t != null && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
					found.Add(t);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a);
			bool bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
