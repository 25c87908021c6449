// Stand-in for UnityEngine.Animator: remembers the state played and its parameters; a state lasts a fixed short time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal int hash;
		public float length { get; internal set; }
		public bool loop { get; internal set; }
		public bool IsName(string name) => Animator.StringToHash(name) == hash;
	}

	public class Animator : Behaviour
	{
		internal const float StateLength = 1f;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		int state;
		bool played;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void Play(string stateName) => Play(StringToHash(stateName), -1);
		public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer);
		public void Play(int stateNameHash) => Play(stateNameHash, -1);
		public void Play(int stateNameHash, int layer)
		{
			state = stateNameHash;
			played = true;
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
		{
			hash = state,
			length = played ? StateLength : 0f,
		};
	}
}
