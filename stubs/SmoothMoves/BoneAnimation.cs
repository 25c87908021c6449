// Stand-in for SmoothMoves: bone animations that play named clips, one after another, through the object's Animation states.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimationData : ScriptableObject
	{
		public List<string> clipNames = new List<string>();

		public bool AnimationClipNameExists(string clipName)
		{
			return clipNames.Contains(clipName);
		}
	}

	public class BoneAnimation : MonoBehaviour
	{
		public BoneAnimationData animationData = ScriptableObject.CreateInstance<BoneAnimationData>();
		private readonly Queue<string> _queued = new Queue<string>();
		private string _clip;
		private float _left;

		public bool isPlaying { get { return _clip != null; } }
		public Transform mLocalTransform { get { return transform; } }
		// The clip's state (length, speed) on the Animation component it plays through.
		public AnimationState this[string clipName]
		{
			get { return (animation != null ? animation : gameObject.AddComponent<Animation>())[clipName]; }
		}

		public bool IsPlaying(string clipName)
		{
			return _clip == clipName;
		}

		// Plays the first clip of the data (an unnamed clip when it has none).
		public void Play()
		{
			Play(animationData.clipNames.Count > 0 ? animationData.clipNames[0] : "");
		}

		public void Play(string clipName)
		{
			_queued.Clear();
			Begin(clipName);
		}

		public void CrossFade(string clipName, float fadeLength)
		{
			Play(clipName);
		}

		public void PlayQueued(string clipName)
		{
			if (_clip == null)
			{
				Begin(clipName);
			}
			else
			{
				_queued.Enqueue(clipName);
			}
		}

		public void Stop()
		{
			_queued.Clear();
			_clip = null;
		}

		void Update()
		{
			if (_clip != null && (_left -= Time.deltaTime) <= 0)
			{
				if (_queued.Count > 0)
				{
					Begin(_queued.Dequeue());
				}
				else
				{
					_clip = null;
				}
			}
		}

		private void Begin(string clipName)
		{
			_clip = clipName;
			AnimationState state = this[clipName];
			_left = state.length / System.Math.Abs(state.speed);
		}
	}
}
