// Stand-in for Unity's UnityEngine.Input (engine not available here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// A press holds a key or button down for one frame; the next frame sees it released. A held key
	// stays down until it is let go. Down and up are true only on the frame the state changes.
	public static class Input
	{
		private static HashSet<object> queued = new HashSet<object>();
		private static HashSet<object> kept = new HashSet<object>();
		private static HashSet<object> last = new HashSet<object>();
		private static HashSet<object> held = new HashSet<object>();
		private static HashSet<object> pressed = new HashSet<object>();
		private static HashSet<object> released = new HashSet<object>();

		public static Vector3 mousePosition { get; set; }

		public static void Press(KeyCode key) => queued.Add(key);
		public static void PressMouse(int button) => queued.Add(button);
		public static void Hold(KeyCode key) => kept.Add(key);
		// Held keys go up at once; the next frame sees them released.
		public static void LetGo()
		{
			held.ExceptWith(kept);
			kept.Clear();
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
		public static bool GetKeyUp(KeyCode key) => released.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(button);
		public static bool GetMouseButtonDown(int button) => pressed.Contains(button);
		public static bool GetMouseButtonUp(int button) => released.Contains(button);

		internal static void BeginFrame()
		{
			var now = new HashSet<object>(queued.Concat(kept));
			released = new HashSet<object>(last.Where(k => !now.Contains(k)));
			pressed = new HashSet<object>(now.Where(k => !last.Contains(k)));
			last = now;
			held = new HashSet<object>(now);
			queued = new HashSet<object>();
		}

		internal static void Clear()
		{
			queued.Clear();
			kept.Clear();
			last.Clear();
			held.Clear();
			pressed.Clear();
			released.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
