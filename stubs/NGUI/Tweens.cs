// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha).
using System.Collections.Generic;
using UnityEngine;

// Runs its factor from 0 to 1 (or back) over duration in frame time, then stops and runs onFinished.
public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	int mDir = 1;

	protected abstract void Sample(float factor);

	/// <summary>
	/// Unlike NGUI's UITweener, this stub has no delay, animation curve or loop and ping-pong
	/// styles: it always plays once, linearly, then disables itself.
	/// </summary>
	void Update() {
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mFactor = Mathf.Clamp01(duration > 0f ? mFactor + mDir * dt / duration : mDir);
		Sample(mFactor);
		if (mFactor != (mDir > 0 ? 1f : 0f)) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	public void PlayForward() { mDir = 1; enabled = true; }
	public void PlayReverse() { mDir = -1; enabled = true; }

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T tw = go.GetComponent<T>();
		if (tw == null) tw = go.AddComponent<T>();
		tw.duration = duration;
		tw.mFactor = 0f;
		tw.mDir = 1;
		tw.enabled = true;
		return tw;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) {
		TweenScale tw = Begin<TweenScale>(go, duration);
		tw.from = go.transform.localScale;
		tw.to = scale;
		return tw;
	}
}

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float f) {
		UIRect r = GetComponent<UIRect>();
		if (r != null) r.alpha = from + (to - from) * f;
	}
}
