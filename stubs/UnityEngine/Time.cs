// Stand-in for UnityEngine.Time: a fixed step of 1/30 s per Engine.Frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime => frameCount > 0 ? Step : 0f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Step * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = time = 0f;
			frameCount = 0;
		}
	}
}
