// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly RectTransform rect;
		internal bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			World.objects.Add(this);
			rect = new RectTransform();
			rect.Attach(this);
		}

		// Every object's transform is a RectTransform, as on a UI object.
		public Transform transform => rect;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !dying && !destroyed && (rect.parentT is null || rect.parentT.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) World.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			// RequireComponent and DisallowMultipleComponent are ignored here, unlike Unity, which
			// adds required components and refuses a second disallowed one.
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			if (c is Behaviour b) World.Refresh(b);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.rect.children.ToArray()) Collect(child.gameObject, includeInactive, found);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (Transform t = rect; !(t is null); t = t.parentT)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}
	}
}
