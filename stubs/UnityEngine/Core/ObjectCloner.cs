// Stand-in for Unity's Object.Instantiate cloning (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Copies the object with its children and components; references into the original point into the clone.
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			if (source is null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			SceneFiller.FillTree(source);
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = Build(source, map);
			clone.active = false;
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			if (!(parent is null)) clone.transform.SetParent(parent, worldPositionStays);
			clone.SetActive(source.activeSelf);
			return map[original];
		}

		// The whole copy is assembled before anything in it can wake.
		private static GameObject Build(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name) { active = source.activeSelf };
			map[source] = clone;
			map[source.rect] = clone.rect;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(clone);
				map[c] = copy;
			}
			foreach (Transform child in source.rect.children)
			{
				GameObject childClone = Build(child.gameObject, map);
				childClone.rect.parentT = clone.rect;
				clone.rect.children.Add(childClone.rect);
			}
			return clone;
		}

		// Every field below the engine's bookkeeping classes; readonly fields keep the new object's own.
		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(fieldFlags))
				{
					if (f.IsInitOnly || (t == typeof(Transform) && f.Name == nameof(Transform.parentT))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
		}

		// Lists and arrays are copied with their elements remapped; events keep only the scene's listeners, pointed into the copy.
		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object o: return map.TryGetValue(o, out Object clone) ? clone : o;
				case UnityEventBase e:
					var events = (UnityEventBase)Activator.CreateInstance(e.GetType(), true);
					foreach (Delegate d in e.persistent)
						events.persistent.Add(Delegate.CreateDelegate(d.GetType(), Remap(d.Target, map), d.Method));
					return events;
				case Array a when a.Rank == 1:
					var array = (Array)a.Clone();
					for (int i = 0; i < array.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
					return array;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) copy.Add(Remap(item, map));
					return copy;
				default: return value;
			}
		}
	}
}
