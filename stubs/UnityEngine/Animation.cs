// Stand-in for UnityEngine.Animation, AnimationState and TrackedReference: named states that play for a fixed short time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class TrackedReference { }

	public class AnimationState : TrackedReference
	{
		public string name { get; internal set; }
		public float length { get; internal set; } = Animator.StateLength;
		public float speed { get; set; } = 1f;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		internal string playing;

		public AnimationState this[string name]
		{
			get
			{
				// An unknown name creates a state here, unlike Unity, which gives null.
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool Play(string animation)
		{
			playing = this[animation].name;
			return true;
		}
	}
}
