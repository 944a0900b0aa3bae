// Stand-in for what Unity's scene file would set: fills serialized engine-object fields before Awake (engine not available here).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneFiller
	{
		private const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Engine and plug-in types are the stand-in's own; every other assembly is the app's.
		private static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";

		// Fills each serialized field that is still null, once per behaviour; set fields are never replaced.
		internal static void Fill(Behaviour owner)
		{
			if (owner.filled) return;
			owner.filled = true;
			for (Type t = owner.GetType(); t != null && !IsEngine(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(fieldFlags))
				{
					bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
					if (!serialized || f.IsInitOnly || f.GetValue(owner) != null) continue;
					// Unity's serializer creates every serialized object of a [Serializable] class, such as a UnityEvent.
					if (!typeof(Object).IsAssignableFrom(f.FieldType))
					{
						if (f.FieldType.IsClass && !f.FieldType.IsAbstract && (f.FieldType.Attributes & TypeAttributes.Serializable) != 0 && f.FieldType != typeof(string) && !f.FieldType.IsArray && !f.FieldType.IsGenericType)
							f.SetValue(owner, Activator.CreateInstance(f.FieldType, true));
						continue;
					}
					Object value = Make(owner, f.Name, f.FieldType);
					if (!(value is null)) f.SetValue(owner, value);
				}
		}

		// Fills a template and everything under it, including what filling adds, before it is cloned.
		internal static void FillTree(GameObject root)
		{
			Behaviour[] pending;
			while ((pending = root.GetComponentsInChildren<Behaviour>(true).Where(b => !b.filled).ToArray()).Length > 0)
				foreach (Behaviour b in pending) Fill(b);
		}

		private static Object Make(Behaviour owner, string name, Type type)
		{
			bool component = typeof(Component).IsAssignableFrom(type);
			if (component && !IsEngine(type))
			{
				Component existing = World.FindComponents(type, true).FirstOrDefault();
				// A scene object comes with its own references set, even before it first wakes.
				if (existing is Behaviour found) Fill(found);
				if (!(existing is null) || type.IsAbstract) return existing;
				Component made = NewChild(owner, name, false).AddComponent(type);
				if (made is Behaviour behaviour) Fill(behaviour);
				return made;
			}
			if (type == typeof(GameObject)) return NewChild(owner, name, true);
			if (typeof(Transform).IsAssignableFrom(type)) return NewChild(owner, name, true).transform;
			// A graphic field holds whichever graphic the scene put there; a blank image serves.
			if (type == typeof(UI.Graphic)) type = typeof(UI.Image);
			if (type.IsAbstract || type == typeof(Object)) return null;
			if (component) return NewChild(owner, name, true).AddComponent(type);
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		private static GameObject NewChild(Behaviour owner, string name, bool active)
		{
			var go = new GameObject(name);
			go.SetActive(active);
			go.transform.SetParent(owner.transform, false);
			return go;
		}
	}
}
