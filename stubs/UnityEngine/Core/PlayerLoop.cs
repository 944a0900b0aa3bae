// Stand-in for Unity's player loop hooks: waits on network work and the late-frame event (engine not available here).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Network requests register their task; each frame begins by waiting for all of them.
	internal static class PendingWork
	{
		private static readonly List<Task> tasks = new List<Task>();

		internal static bool Any => tasks.Count > 0;

		public static void Add(Task task) => tasks.Add(task);

		internal static void WaitAll()
		{
			foreach (Task task in tasks.ToArray())
			{
				try { task.Wait(TimeSpan.FromSeconds(30)); }
				catch (AggregateException) { }
			}
			tasks.Clear();
		}

		internal static void Clear() => tasks.Clear();
	}

	internal static class PlayerLoopHooks
	{
		// Raised once a frame after LateUpdate, before end-of-frame coroutines and Destroy.
		internal static event Action LateFrame;

		internal static void RaiseLateFrame()
		{
			try { LateFrame?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
