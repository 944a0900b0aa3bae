// Stand-in for Unity's coroutine scheduler (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class CoroutineRunner
	{
		private static readonly List<Coroutine> running = new List<Coroutine>();

		internal static bool WaitingOnTimer => running.Any(c => c.on is WaitForSeconds);

		// Runs the routine at once up to its first yield, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			if (c == null) return;
			c.done = true;
			running.Remove(c);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in running.Where(c => c.owner == owner && c.routine == routine).ToArray()) Stop(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) Stop(c);
		}

		internal static void Clear() => running.Clear();

		// Resumes every coroutine whose wait is over; the end-of-frame pass resumes WaitForEndOfFrame only.
		internal static void Tick(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				bool ready;
				try { ready = Ready(c, endOfFrame); }
				catch (Exception e) { Debug.LogException(e); Finish(c); continue; }
				if (ready) Step(c);
			}
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.on is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (c.on)
			{
				case WaitForSeconds _: return Time.Reached(c.resumeAt);
				case Coroutine _: return false;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return c.frame < Time.frameCount;
			}
		}

		private static void Step(Coroutine c)
		{
			try
			{
				while (!c.done && c.routine.MoveNext())
				{
					c.on = c.routine.Current;
					c.frame = Time.frameCount;
					if (!AlreadyOver(c)) return;
				}
			}
			catch (Exception e) { Debug.LogException(e); }
			Finish(c);
		}

		// Sets up the wait for what was just yielded; true when there is nothing to wait for.
		private static bool AlreadyOver(Coroutine c)
		{
			switch (c.on)
			{
				case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return false;
				case Coroutine child:
					if (child.done) return true;
					child.waiters.Add(c);
					return false;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation op: return op.isDone;
				case IEnumerator nested:
					Coroutine n = Start(c.owner, nested);
					c.on = n;
					if (n == null || n.done) return true;
					n.waiters.Add(c);
					return false;
				default: return false;
			}
		}

		// A finished coroutine resumes at once whatever waits on it.
		private static void Finish(Coroutine c)
		{
			if (c.done) return;
			c.done = true;
			running.Remove(c);
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done && w.on == c) Step(w);
		}
	}
}
