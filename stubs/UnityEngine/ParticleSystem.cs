// Stand-in for UnityEngine.ParticleSystem and ParticleEmitter: play for their duration, emit nothing visible.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing = true;
		float started = Time.time;

		public float duration { get; set; } = Animator.StateLength;
		public bool isPlaying => playing && Time.time - started < duration;
		public bool IsAlive() => isPlaying;
		public void Play()
		{
			playing = true;
			started = Time.time;
		}
		public void Stop() => playing = false;
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}
}
