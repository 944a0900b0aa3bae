// Stand-in for Unity's UnityEngine.Object (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = "";
		internal bool destroyed;
		internal bool dying;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// Unity's fake null: a destroyed object equals null and is false as a bool.
		private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

		public override int GetHashCode() => base.GetHashCode();

		public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

		internal Object ShallowCopy() => (Object)MemberwiseClone();

		/// <summary>
		/// A null original throws NullReferenceException inside ObjectCloner.Clone here, whereas
		/// Unity throws ArgumentException.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Clone(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCloner.Clone(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
			=> (T)ObjectCloner.Clone(original, parent, worldPositionStays);
		public static Object Instantiate(Object original) => ObjectCloner.Clone(original, null, false);

		// Takes effect at the end of the frame (or t game seconds later).
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) World.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);

		public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object
			=> (T)(Object)World.FindComponents(typeof(T), includeInactive).FirstOrDefault();
		public static Object FindObjectOfType(Type type) => World.FindComponents(type, false).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
			=> World.FindComponents(typeof(T), includeInactive).Cast<T>().ToArray();
	}
}
