// Stand-in for Unity's UnityEngine.Time (engine not available here).
namespace UnityEngine
{
	// Game time: every frame advances it by one fixed step, so runs are repeatable.
	public static class Time
	{
		private const float step = 1f / 20f;

		public static int frameCount { get; private set; }
		public static float time => (float)(frameCount * (double)step);
		public static float deltaTime => step;
		public static float fixedDeltaTime => step;
		public static float unscaledTime => time;
		public static float unscaledDeltaTime => step;

		internal static void Advance() => frameCount++;

		// Timers compare with a small tolerance so a step-aligned delay ends on its exact frame.
		internal static bool Reached(float at) => time + 0.0001f >= at;
	}
}
