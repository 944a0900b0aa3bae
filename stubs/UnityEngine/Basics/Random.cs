// Stand-in for Unity's UnityEngine.Random (engine not available here).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// A float in [0, 1], both ends included.
		public static float value => rng.Next(0, 16777217) / 16777216f;

		// Both ends included.
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		// The maximum is excluded; equal bounds give min, and reversed bounds give a value in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return minInclusive + rng.Next(maxExclusive - minInclusive);
			if (minInclusive > maxExclusive) return minInclusive - rng.Next(minInclusive - maxExclusive);
			return minInclusive;
		}
	}
}
