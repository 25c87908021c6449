// Stand-in for UnityEngine.AnimationCurve (the ease-in-out curve: two keys with flat tangents).
namespace UnityEngine
{
	/// <summary>
	/// Evaluates an eased curve between two keys: the start value up to the start time, the end
	/// value from the end time, smoothstep between.
	/// </summary>
	public class AnimationCurve
	{
		float t0, v0, t1, v1;
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
		public float Evaluate(float time)
		{
			if (t1 <= t0 || time <= t0) return time >= t1 && t1 > t0 ? v1 : v0;
			if (time >= t1) return v1;
			float s = (time - t0) / (t1 - t0);
			return v0 + (v1 - v0) * s * s * (3f - 2f * s);
		}
	}
}
