// Stand-in for the Spine Unity runtime: skeleton data assets (Spine JSON) and the components that play them.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;

// A skeleton's data: the Spine JSON export in skeletonJSON; with none, any animation plays for a short default time.
public class SkeletonDataAsset : ScriptableObject
{
	public TextAsset skeletonJSON;
	private SkeletonData _data;

	public SkeletonData GetSkeletonData(bool quiet)
	{
		if (_data == null)
		{
			SkeletonData data = new SkeletonData();
			if (skeletonJSON != null)
			{
				Read(data, skeletonJSON.text);
			}
			_data = data;
		}
		return _data;
	}

	// Reads the skeleton size, the event defaults and, per animation, its duration (the last key
	// time of any timeline) and its event keys.
	private static void Read(SkeletonData data, string json)
	{
		data.blank = false;
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			JsonElement root = doc.RootElement, el;
			if (root.TryGetProperty("skeleton", out el))
			{
				data.width = Number(el, "width", 0);
				data.height = Number(el, "height", 0);
			}
			if (root.TryGetProperty("events", out el))
			{
				foreach (JsonProperty ev in el.EnumerateObject())
				{
					data.events[ev.Name] = new EventData(ev.Name, ev.Value.TryGetProperty("string", out JsonElement s) ? s.GetString() : null);
				}
			}
			if (!root.TryGetProperty("animations", out el))
			{
				return;
			}
			foreach (JsonProperty a in el.EnumerateObject())
			{
				Spine.Animation ani = new Spine.Animation(a.Name, LastTime(a.Value));
				if (a.Value.TryGetProperty("events", out JsonElement keys))
				{
					foreach (JsonElement key in keys.EnumerateArray())
					{
						ani.events.Add(new KeyValuePair<float, EventData>(Number(key, "time", 0), data.events[key.GetProperty("name").GetString()]));
					}
				}
				data.animations.Add(ani);
			}
		}
	}

	private static float Number(JsonElement el, string name, float none)
	{
		return el.TryGetProperty(name, out JsonElement v) ? v.GetSingle() : none;
	}

	private static float LastTime(JsonElement el)
	{
		float last = 0;
		if (el.ValueKind == JsonValueKind.Object)
		{
			foreach (JsonProperty p in el.EnumerateObject())
			{
				last = Math.Max(last, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : LastTime(p.Value));
			}
		}
		else if (el.ValueKind == JsonValueKind.Array)
		{
			foreach (JsonElement e in el.EnumerateArray())
			{
				last = Math.Max(last, LastTime(e));
			}
		}
		return last;
	}
}

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
		private Skeleton _skeleton;
		protected AnimationState _state;
		private SkeletonDataAsset _builtFrom;

		public Skeleton skeleton { get { Initialize(); return _skeleton; } }

		// The mesh corners of the skeleton's bounds (origin at its feet); none without data.
		public Vector3[] vertices
		{
			get
			{
				SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
				if (data.height <= 0)
				{
					return new Vector3[0];
				}
				float w = data.width / 2;
				return new Vector3[] { new Vector3(-w, 0, 0), new Vector3(w, 0, 0), new Vector3(-w, data.height, 0), new Vector3(w, data.height, 0) };
			}
		}

		protected void Initialize()
		{
			if (_state == null || _builtFrom != skeletonDataAsset)
			{
				_builtFrom = skeletonDataAsset;
				_skeleton = new Skeleton();
				_state = new AnimationState(new AnimationStateData(skeletonDataAsset.GetSkeletonData(false)));
			}
		}
	}
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	public bool loop;
	public float timeScale = 1;
	private string _animationName;

	public AnimationState state { get { Initialize(); return _state; } }

	// Setting a new name plays it on track 0 (looping when loop is set); null clears the tracks.
	public string animationName
	{
		get { return _animationName; }
		set
		{
			if (value == _animationName)
			{
				return;
			}
			_animationName = value;
			if (value == null)
			{
				state.ClearTracks();
			}
			else
			{
				state.SetAnimation(0, value, loop);
			}
		}
	}

	public void Update()
	{
		float delta = Time.deltaTime * timeScale;
		skeleton.Time += delta;
		state.Update(delta);
	}
}

// The older Spine skeleton component: it draws nothing here, so it only keeps its material refresh flag.
public class SkeletonComponent : MonoBehaviour
{
	public bool reflashmaterial = true;

	// Builds the skeleton's mesh: its renderer gets the atlas material (a blank one: no atlas is drawn).
	public void Update()
	{
		Renderer r = GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();
		if (r.sharedMaterial == null)
			r.sharedMaterial = new Material((Shader)null);
	}

	public void ReflashMaterial()
	{
		reflashmaterial = true;
	}
}
