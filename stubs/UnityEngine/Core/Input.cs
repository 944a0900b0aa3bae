// Stand-in for Unity's UnityEngine.Input (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	// A press holds a key or button down for one frame; the next frame sees it released.
	public static class Input
	{
		private static HashSet<object> queued = new HashSet<object>();
		private static HashSet<object> held = new HashSet<object>();
		private static HashSet<object> released = new HashSet<object>();

		public static Vector3 mousePosition { get; set; }

		public static void Press(KeyCode key) => queued.Add(key);
		public static void PressMouse(int button) => queued.Add(button);

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key);
		public static bool GetKeyUp(KeyCode key) => released.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(button);
		public static bool GetMouseButtonDown(int button) => held.Contains(button);
		public static bool GetMouseButtonUp(int button) => released.Contains(button);

		internal static void BeginFrame()
		{
			released = held;
			held = queued;
			queued = new HashSet<object>();
		}

		internal static void Clear()
		{
			queued.Clear();
			held.Clear();
			released.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
