// Stand-in for the Spine runtime (spine-csharp): skeleton data, animation state with timed tracks and events.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		// What an animation plays for when its data gives no duration.
		internal const float DefaultDuration = 0.5f;
		public string name;
		public float duration;
		internal readonly List<KeyValuePair<float, EventData>> events = new List<KeyValuePair<float, EventData>>();

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration > 0 ? duration : DefaultDuration;
		}

		public string Name { get { return name; } }
	}

	public class EventData
	{
		internal string name;
		public EventData(string name, string str) { this.name = name; String = str; }
		public string String { get; private set; }
	}

	public class Event
	{
		public Event(EventData data) { Data = data; }
		public EventData Data { get; private set; }
	}

	public class EventTriggeredArgs : EventArgs
	{
		public EventTriggeredArgs(Event e) { Event = e; }
		public Event Event { get; private set; }
	}

	public class SkeletonData
	{
		public List<Animation> animations = new List<Animation>();
		internal readonly Dictionary<string, EventData> events = new Dictionary<string, EventData>();
		// No data was given (a placeholder asset): any animation asked for plays for the default time.
		internal bool blank = true;
		internal float width, height;

		public List<Animation> Animations { get { return animations; } }

		internal Animation FindAnimation(string animationName)
		{
			Animation ani = animations.Find(a => a.name == animationName);
			if (ani == null && blank)
			{
				ani = new Animation(animationName, 0);
			}
			if (ani == null)
			{
				throw new ArgumentException("Animation not found: " + animationName);
			}
			return ani;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
	}

	public class TrackEntry
	{
		internal bool loop;
		internal float time, lastTime = -1, delay;
		internal TrackEntry next;

		public Animation Animation { get; internal set; }
	}

	public class Skeleton
	{
		public float r = 1, g = 1, b = 1, a = 1;
		public float Time;

		public float A { get { return a; } set { a = value; } }
	}

	public class AnimationState
	{
		private readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data) { Data = data; TimeScale = 1; }

		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; }
		public event EventHandler<EventTriggeredArgs> Event;

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// The entry starts delay seconds after the last queued one started, or, with delay <= 0,
		// that many seconds after it ends.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null)
			{
				last = last.next;
			}
			entry.delay = delay > 0 ? delay : Math.Max(0, last.Animation.duration + delay);
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			tracks.Clear();
		}

		// Advances every track by delta (scaled by TimeScale), fires the events passed, moves on to
		// queued entries and drops finished non-looping ones.
		internal void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; ++i)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
				{
					continue;
				}
				entry.time += delta;
				FireEvents(entry);
				// An event handler may have set, queued or cleared animations meanwhile.
				while (IsCurrent(i, entry) && entry.next != null && entry.time >= entry.next.delay)
				{
					TrackEntry next = entry.next;
					next.time = entry.time - next.delay;
					tracks[i] = entry = next;
					FireEvents(entry);
				}
				if (IsCurrent(i, entry) && !entry.loop && entry.next == null && entry.time >= entry.Animation.duration)
				{
					tracks[i] = null;
				}
			}
		}

		private bool IsCurrent(int trackIndex, TrackEntry entry)
		{
			return trackIndex < tracks.Count && tracks[trackIndex] == entry;
		}

		private TrackEntry NewEntry(string animationName, bool loop)
		{
			return new TrackEntry { Animation = Data.skeletonData.FindAnimation(animationName), loop = loop };
		}

		private void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			tracks[trackIndex] = entry;
		}

		// Fires the entry's events timed in (lastTime, time], once per cycle for a looping entry.
		private void FireEvents(TrackEntry entry)
		{
			float from = entry.lastTime, to = entry.time, dur = entry.Animation.duration;
			entry.lastTime = to;
			if (Event == null)
			{
				return;
			}
			foreach (KeyValuePair<float, EventData> ev in entry.Animation.events)
			{
				int cycle = entry.loop ? Math.Max(0, (int)Math.Floor(from / dur)) : 0;
				for (float t = ev.Key + cycle * dur; t <= to; t += dur)
				{
					if (t > from)
					{
						Event(this, new EventTriggeredArgs(new Event(ev.Value)));
					}
					if (!entry.loop)
					{
						break;
					}
				}
			}
		}
	}
}
