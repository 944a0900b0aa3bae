// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent) (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();
		// The listeners a scene or prefab sets: they stay through RemoveAllListeners, and a copy keeps them.
		internal readonly List<Delegate> persistent = new List<Delegate>();

		public void RemoveAllListeners() { listeners.Clear(); }

		// Listeners run in the order added, the scene's first; one added or removed during Invoke takes
		// effect next time. An exception in a listener propagates to the caller.
		internal Delegate[] Snapshot() => persistent.Concat(listeners).ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void Invoke()
		{
			foreach (Delegate d in Snapshot()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
