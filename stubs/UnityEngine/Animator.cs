// Stand-in for UnityEngine.Animator: remembers the state played and its parameters. A state its controller's data gives
// plays for its length, the default (first) one whenever the object becomes active or the Animator is enabled, and its end
// applies what the clip leaves there (the active flags of the object and its children); any other state lasts a fixed short time.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal List<AnimatorClip> states = new List<AnimatorClip>();	// as the controller asset gives them; the first is the default state
	}

	// A state's clip: its length in seconds, whether it loops, and the active flags at its end of the object and of the
	// children it animates (the clip's m_IsActive curves).
	internal class AnimatorClip
	{
		internal string name;
		internal float length;
		internal bool loop;
		internal bool active = true;
		internal List<AnimatorChildFlag> children = new List<AnimatorChildFlag>();
	}

	internal class AnimatorChildFlag
	{
		internal string path;
		internal bool active;
	}

	public struct AnimatorStateInfo
	{
		internal int hash;
		public float length { get; internal set; }
		public bool loop { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => Animator.StringToHash(name) == hash;
	}

	public class Animator : Behaviour
	{
		internal const float StateLength = 1f;
		internal static readonly List<Animator> playing = new List<Animator>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		int state;
		bool played;
		AnimatorClip clip;
		float time;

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
			clip = runtimeAnimatorController?.states.Find(s => StringToHash(s.name) == stateNameHash);
			time = 0f;
			if (clip != null && !playing.Contains(this)) playing.Add(this);
		}

		// Unity starts the default state each time the object becomes active or the Animator is enabled.
		internal void Activated()
		{
			if (enabled && runtimeAnimatorController?.states.Count > 0) Play(runtimeAnimatorController.states[0].name);
		}

		// Each frame: the states playing advance; a state that ends leaves the object as its clip does.
		internal static void Advance(float delta)
		{
			foreach (Animator a in playing.ToArray())
			{
				if (a.destroyed || a.clip == null || !a.enabled || !a.gameObject.activeInHierarchy) { playing.Remove(a); continue; }
				a.time += delta;
				if (a.clip.loop || a.time < a.clip.length) continue;
				playing.Remove(a);
				foreach (AnimatorChildFlag c in a.clip.children) a.transform.Find(c.path)?.gameObject.SetActive(c.active);
				if (!a.clip.active) a.gameObject.SetActive(false);
			}
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
		{
			hash = state,
			length = clip != null ? clip.length : played ? StateLength : 0f,
			loop = clip != null && clip.loop,
			normalizedTime = clip != null && clip.length > 0f ? time / clip.length : 1f,
		};
	}
}
