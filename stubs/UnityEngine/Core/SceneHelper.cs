// Stand-in for a scene's placed objects: finds or creates the scene's instance of a type and sets its fields (engine not available here).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class SceneHelper
	{
		// The scene's first T, active or not; else a new active object named after T carrying a new, woken T.
		public static T Instance<T>() where T : Component => (T)Instance(typeof(T));

		internal static Component Instance(Type type)
			=> World.FindComponents(type, true).FirstOrDefault() ?? new GameObject(type.Name).AddComponent(type);

		public static void Set<T>(string field, object value) where T : Component => SetField(Instance<T>(), field, value);

		// Joins a listener as the scene or prefab would: a method of a scene object, kept by copies.
		public static void Join(UnityEvent target, UnityAction call) => target.persistent.Add(call);
		public static void Join<T0>(UnityEvent<T0> target, UnityAction<T0> call) => target.persistent.Add(call);

		public static void SetField(object target, string field, object value) => FieldOf(target.GetType(), field).SetValue(target, value);

		// The named instance field, public or not, declared on the type or a base class.
		internal static FieldInfo FieldOf(Type type, string field)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, flags);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, field);
		}
	}
}
