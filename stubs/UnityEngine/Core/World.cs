// Stand-in for Unity's scene and player loop: object registry, lifecycle messages, Invoke, Destroy, frames (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		private class Invocation { public MonoBehaviour target; public string method; public float at; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static List<GameObject> Roots() => objects.Where(o => o.rect.parentT is null).ToList();

		internal static IEnumerable<Component> FindComponents(Type type, bool includeInactive)
			=> components.Where(c => type.IsInstanceOfType(c) && !c.destroyed && (includeInactive || c.go.activeInHierarchy)).ToArray();

		internal static bool Idle => !PendingWork.Any && !CoroutineRunner.WaitingOnTimer && invokes.Count == 0 && destroyQueue.Count == 0;

		// One frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, late hook, end of frame, Destroy.
		internal static void Frame()
		{
			PendingWork.WaitAll();
			Time.Advance();
			Input.BeginFrame();
			Behaviour[] all = behaviours.ToArray();
			foreach (Behaviour b in all)
			{
				if (!b.enabledCalled || b.started) continue;
				b.started = true;
				if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour m) m.StartCoroutine(routine);
			}
			// FixedUpdate runs exactly once per frame here, just before Update; Unity instead runs
			// it on a fixed timestep, so it may run zero or several times in one frame.
			foreach (string message in new[] { "FixedUpdate", "Update" })
				foreach (Behaviour b in all)
					if (b.enabledCalled && b.started) Send(b, message);
			RunInvokes();
			CoroutineRunner.Tick(false);
			foreach (Behaviour b in all)
				if (b.enabledCalled && b.started) Send(b, "LateUpdate");
			PlayerLoopHooks.RaiseLateFrame();
			CoroutineRunner.Tick(true);
			RunDestroys();
		}

		// Brings a behaviour's Awake, OnEnable and OnDisable up to date with its object's state.
		internal static void Refresh(Behaviour b)
		{
			if (b.go is null || b.destroyed) return;
			if (!b.awoken && b.go.activeInHierarchy)
			{
				b.awoken = true;
				SceneFiller.Fill(b);
				Send(b, "Awake");
			}
			bool active = b.go.activeInHierarchy && !b.dying;
			bool on = active && b.isEnabled && b.awoken;
			if (on && !b.enabledCalled)
			{
				b.enabledCalled = true;
				Send(b, "OnEnable");
			}
			else if (!on && b.enabledCalled)
			{
				b.enabledCalled = false;
				Send(b, "OnDisable");
			}
			if (!active && b is MonoBehaviour m) CoroutineRunner.StopAll(m);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b) Refresh(b);
			foreach (Transform child in go.rect.children.ToArray()) RefreshTree(child.gameObject);
		}

		// Calls a parameterless method by name (any visibility, nearest declaration); exceptions are logged.
		internal static object Send(Behaviour b, string name)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(b, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		private static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
			methods[(type, name)] = found;
			return found;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
			=> invokes.Add(new Invocation { target = target, method = method, at = Time.time + delay });

		internal static void CancelInvokes(MonoBehaviour target, string method)
			=> invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));

		internal static bool IsInvoking(MonoBehaviour target, string method)
			=> invokes.Any(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));

		private static void RunInvokes()
		{
			foreach (Invocation i in invokes.Where(i => Time.Reached(i.at)).ToArray())
			{
				invokes.Remove(i);
				if (i.target.destroyed) continue;
				if (Find(i.target.GetType(), i.method) == null)
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else Send(i.target, i.method);
			}
		}

		internal static void QueueDestroy(Object obj, float at) => destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));

		private static void RunDestroys()
		{
			foreach (var entry in destroyQueue.Where(e => Time.Reached(e.Value)).ToArray())
			{
				destroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		// OnDisable, then OnDestroy on woken behaviours, then the object is gone (fake null).
		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			// Destroying a Transform is silently ignored in this stub; Unity logs an error and
			// tells you to destroy the GameObject instead.
			if (obj is Transform) return;
			if (obj is Component single)
			{
				Retire(new List<Component> { single });
				single.go.components.Remove(single);
				return;
			}
			if (!(obj is GameObject root))
			{
				obj.destroyed = true;
				return;
			}
			var tree = new List<GameObject>();
			Gather(root, tree);
			foreach (GameObject go in tree) go.dying = true;
			Retire(tree.SelectMany(go => go.components).ToList());
			root.rect.parentT?.children.Remove(root.rect);
			root.rect.parentT = null;
			foreach (GameObject go in tree)
			{
				go.destroyed = true;
				objects.Remove(go);
			}
		}

		private static void Gather(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.rect.children) Gather(child.gameObject, tree);
		}

		private static void Retire(List<Component> list)
		{
			foreach (Component c in list)
			{
				c.dying = true;
				if (c is Behaviour b) Refresh(b);
			}
			foreach (Component c in list)
				if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
			foreach (Component c in list)
			{
				c.destroyed = true;
				components.Remove(c);
				if (c is Behaviour b) behaviours.Remove(b);
				if (c is MonoBehaviour m)
				{
					CoroutineRunner.StopAll(m);
					CancelInvokes(m, null);
				}
			}
		}

		internal static void Clear()
		{
			foreach (GameObject root in Roots()) DestroyNow(root);
			objects.Clear();
			components.Clear();
			behaviours.Clear();
			invokes.Clear();
			destroyQueue.Clear();
		}
	}
}
