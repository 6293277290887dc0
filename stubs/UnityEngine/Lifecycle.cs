// Stand-in for the Unity engine API (UnityEngine): the engine's bookkeeping of live objects and the message methods
// (Awake, OnEnable, Start, Update ...) that it finds by name on each component type, private ones too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// A message method of one type; the argument is passed only when the method takes one parameter.
	internal class Message
	{
		public MethodInfo method;
		public int parameters;

		public object Call(object target, object arg)
		{
			try
			{
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, parameters == 0 ? null : new object[] { arg }, null);
			}
			catch (Exception e)
			{
				Lifecycle.Report(e, method.DeclaringType.Name + "." + method.Name);
				return null;
			}
		}

		static readonly Dictionary<Type, Dictionary<string, Message>> cache = new Dictionary<Type, Dictionary<string, Message>>();

		// Public or private, declared on the type or a base type below the engine's own component classes.
		public static Message Find(Type type, string name)
		{
			Dictionary<string, Message> byName;
			Message m;
			lock (cache)
			{
				if (!cache.TryGetValue(type, out byName))
					cache[type] = byName = new Dictionary<string, Message>();
				if (byName.TryGetValue(name, out m))
					return m;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && m == null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
					{
						m = new Message { method = mi, parameters = mi.GetParameters().Length };
						break;
					}
				}
			}
			lock (cache)
				byName[name] = m;
			return m;
		}
	}

	internal static class Lifecycle
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		// Every component in creation order; m_Destroyed ones are dropped at the end of the frame.
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		// Above zero while a scene builder runs or a clone is assembled: nothing is woken yet.
		internal static int building;
		internal static int serial;

		internal static void Clear()
		{
			foreach (GameObject go in objects)
				go.m_Destroyed = true;
			foreach (Component c in components)
				c.m_Destroyed = true;
			objects.Clear();
			components.Clear();
			pendingDestroy.Clear();
			building = 0;
			serial = 0;
		}

		internal static void Report(Exception e, string where)
		{
			EngineHost.Exceptions.Add(e);
			EngineHost.AddLog("exception: " + where + ": " + e.GetType().Name + ": " + e.Message);
		}

		internal static bool Enabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null || b.enabled;
		}

		internal static void Send(Component c, string name)
		{
			Message m = Message.Find(c.GetType(), name);
			if (m != null)
				m.Call(c, null);
		}

		// Awake once the GameObject is active, then OnEnable while enabled.
		internal static void Wake(Component c)
		{
			if (building > 0 || c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
				return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Send(c, "Awake");
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
					return;
			}
			if (!c.m_EnabledSent && Enabled(c))
			{
				c.m_EnabledSent = true;
				Send(c, "OnEnable");
			}
		}

		internal static void WakeTree(GameObject go)
		{
			if (building > 0 || !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				Wake(c);
			foreach (Transform t in go.transform.children.ToArray())
				WakeTree(t.gameObject);
		}

		internal static void Sleep(Component c)
		{
			if (!c.m_EnabledSent)
				return;
			c.m_EnabledSent = false;
			Send(c, "OnDisable");
		}

		// The GameObject went inactive: OnDisable, and its coroutines end.
		internal static void SleepTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Sleep(c);
				if (c is MonoBehaviour)
					Coroutines.StopAll((MonoBehaviour)c);
			}
			foreach (Transform t in go.transform.children.ToArray())
				SleepTree(t.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed)
				return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				Transform parent = go.transform.parent;
				DestroyTree(go);
				if (!ReferenceEquals(parent, null))
					parent.children.Remove(go.transform);
				return;
			}
			Component c = o as Component;
			if (c == null)
			{
				o.m_Destroyed = true;
				return;
			}
			if (c is Transform)
				return;
			DestroyComponent(c);
			c.m_GameObject.components.Remove(c);
		}

		static void DestroyComponent(Component c)
		{
			Sleep(c);
			if (c.m_Awoken)
				Send(c, "OnDestroy");
			c.m_Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (!c.m_Destroyed)
					DestroyComponent(c);
			foreach (Transform t in go.transform.children.ToArray())
				DestroyTree(t.gameObject);
			go.m_Destroyed = true;
			objects.Remove(go);
		}

		// End of frame: the Destroy calls whose time has come.
		internal static void DestroyPending()
		{
			KeyValuePair<Object, float>[] due = pendingDestroy.ToArray();
			pendingDestroy.RemoveAll(p => p.Value <= Time.time || p.Key.m_Destroyed);
			foreach (KeyValuePair<Object, float> p in due)
				if (p.Value <= Time.time && !p.Key.m_Destroyed)
					DestroyNow(p.Key);
			components.RemoveAll(c => c.m_Destroyed);
		}
	}
}
