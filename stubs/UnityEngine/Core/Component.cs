// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (engine not available here).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		/// <summary>
		/// Null for a component not attached to a game object; in Unity every component sits on a
		/// game object and has a transform.
		/// </summary>
		public Transform transform => go?.rect;

		public override string name
		{
			get { return go is null ? base.name : go.name; }
			set { if (go is null) base.name = value; else go.name = value; }
		}

		internal void Attach(GameObject owner)
		{
			go = owner;
			owner.components.Add(this);
			World.components.Add(this);
			if (this is Behaviour b) World.behaviours.Add(b);
		}

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool awoken, started, enabledCalled, filled;

		// Switching enabled runs OnEnable/OnDisable when the object is active.
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				World.Refresh(this);
			}
		}

		public bool isActiveAndEnabled => isEnabled && !(go is null) && go.activeInHierarchy;
	}
}
