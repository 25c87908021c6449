// Stand-in for UnityEngine.Random (int range excludes max, float range includes it).
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}
}
