// Stand-in for UnityEngine.AudioSource and AudioClip: a source "plays" its clip for the clip's length, silently.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float started;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool isPlaying => playing && clip != null && (loop || Time.time - started + time < clip.length);

		public void Play()
		{
			playing = true;
			started = Time.time;
		}
		public void Pause()
		{
			if (playing) time += Time.time - started;
			playing = false;
		}
	}
}
