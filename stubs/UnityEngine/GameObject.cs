// Stand-in for the Unity engine API (UnityEngine): GameObject, a named, tagged holder of components with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		// A prefab template (inert) and a hierarchy kept by DontDestroyOnLoad; both are set on the root.
		internal bool template;
		internal bool keep;
		readonly Transform tr;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			tr = new Transform();
			Attach(tr);
			Lifecycle.objects.Add(this);
		}

		public Transform transform { get { return tr; } }

		public GameObject gameObject { get { return this; } }

		public string tag { get; set; }

		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfValue; } }

		// Active itself and under active parents, ignoring whether it is a template.
		internal bool activeChain
		{
			get
			{
				Transform p = tr.parent;
				return activeSelfValue && (ReferenceEquals(p, null) || p.gameObject.activeChain);
			}
		}

		// False for prefab templates and everything under them.
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !activeSelfValue)
					return false;
				Transform p = tr.parent;
				return ReferenceEquals(p, null) ? !template : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (!was && now)
				Lifecycle.WakeTree(this);
			else if (was && !now)
				Lifecycle.SleepTree(this);
		}

		public bool CompareTag(string tag)
		{
			// Any string is compared as it stands here, whereas Unity reports an error for a tag
			// that is not defined.
			return this.tag == tag;
		}

		void Attach(Component c)
		{
			c.m_GameObject = this;
			c.m_Serial = ++Lifecycle.serial;
			components.Add(c);
			Lifecycle.components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Lifecycle.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T && !c.m_Destroyed)
					return (T)(object)c;
			return default(T);
		}

		// Depth first from this object; inactive objects only when asked.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeChain)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in tr.children)
			{
				found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeChain)
				return;
			foreach (Component c in components)
				if (c is T && !c.m_Destroyed)
					found.Add((T)(object)c);
			foreach (Transform child in tr.children)
				child.gameObject.Collect(found, includeInactive);
		}

		// Calls the method on every MonoBehaviour of this object, disabled ones too.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed)
					continue;
				Message m = Message.Find(c.GetType(), methodName);
				if (m == null)
					continue;
				received = true;
				m.Call(c, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Active objects only.
		public static GameObject Find(string name)
		{
			// The name is compared whole, so a path with slashes finds nothing unless some object
			// carries that exact name; Unity reads it as a hierarchy path.
			foreach (GameObject go in Lifecycle.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Lifecycle.objects)
				if (go.tag == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}
	}
}
