// Stand-in for the Unity engine API (UnityEngine): what Object.Instantiate does. The hierarchy is copied with its
// components; a script's public and [SerializeField] fields are copied as the engine serialises them, a stand-in
// component's fields all; references into the original hierarchy point into the clone. The clone's active components
// get Awake and OnEnable before Instantiate returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			Lifecycle.building++;
			try
			{
				root = CopyTree(source, null, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs)
					CopyFields(p.Key, p.Value, map);
			}
			finally
			{
				Lifecycle.building--;
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = place ? position : source.transform.position;
			root.transform.localRotation = place ? rotation : source.transform.rotation;
			Lifecycle.WakeTree(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null)
			{
				t.parentT = parent.transform;
				parent.transform.children.Add(t);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component k = go.AddComponent(c.GetType());
				if (c is Behaviour)
					((Behaviour)k).enabled = ((Behaviour)c).enabled;
				map[c] = k;
				pairs.Add(new KeyValuePair<Component, Component>(c, k));
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, go, map, pairs);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool all = t.Assembly == stubs;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (!all && !Serialized(f)))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		// The fields the engine serialises on a script.
		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
				return false;
			Type t = f.FieldType;
			if (t.IsArray)
				t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				t = t.GetGenericArguments()[0];
			// Any struct counts as serialised here, so the clone gets a plain custom struct
			// field's value; Unity keeps only built-in and [Serializable] structs and leaves other
			// struct fields at their defaults.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || DeepCopied(t);
		}

		static bool DeepCopied(Type t)
		{
			return t.IsClass && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A null stays null here; Unity gives a serialised null array, List or [Serializable]
			// class field an empty or default-constructed value in the clone instead.
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			object done;
			if (map.TryGetValue(v, out done))
				return done;
			if (v is Object || v is Delegate)
				return v is Object ? v : null;
			Type t = v.GetType();
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				map[v] = a;
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++)
						a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && t.Namespace == "System.Collections.Generic" && (v is IList || v is IDictionary))
			{
				object n = Activator.CreateInstance(t);
				map[v] = n;
				if (v is IList)
					foreach (object e in (IList)v)
						((IList)n).Add(CopyValue(e, map));
				else
					foreach (DictionaryEntry e in (IDictionary)v)
						((IDictionary)n)[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return n;
			}
			// The map makes an instance reached twice come out as one shared copy, and cycles
			// survive; Unity's serialiser, without [SerializeReference], copies each reference
			// separately and cannot keep a cycle.
			if (DeepCopied(t))
			{
				object n = memberwiseClone.Invoke(v, null);
				map[v] = n;
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CopyValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}
	}
}
