/*
 * Interpolates a float over time from Time.time. Start records the endpoints and the start time,
 * callers poll GetValue each frame, and once IsEnd is true they call Clear.
 */
using UnityEngine;

class HtTween {
	public object _customData = null;
	private bool _isDoing = false;

	private float _initValue;
	private float _targetValue;
	private float _initTime;
	private float _endTime;
	private float _durSec;

	public enum TweenGraph {
		Linear,
		Cos
	}
	TweenGraph _graph;

	public void Start(float initValue, float targetValue, float durSec, TweenGraph graph) {
		this._isDoing = true;
		this._initValue = initValue;
		this._targetValue = targetValue;
		this._initTime = Time.time;
		this._endTime = Time.time + durSec;
		this._durSec = durSec;
		this._graph = graph;
	}

	public bool IsEnabled() {
		return _isDoing;
	}

	public void Clear() {
		this._isDoing = false;
	}

	public bool IsEnd() {
		bool enabled = true;
		Util.Assert(IsEnabled() == enabled);

		if(Time.time >= _initTime + _durSec) {
			return true;
		}
		return false;
	}

	private float GetValue(float initValue, float targetValue, float paramProgressRatio) {
		// Progress is clamped to 0..1, so GetValue holds the target after the end.
		float progressRatio = Mathf.Max(0f, Mathf.Min(paramProgressRatio, 1f));
		switch(_graph) {
		case TweenGraph.Linear:
			return initValue + (targetValue - initValue) * progressRatio;
		case TweenGraph.Cos:
			// Eases in and out: (cos(π + πt) + 1) / 2 gives 0, 0.5 and 1 at t = 0, 0.5 and 1.
			return initValue + (targetValue - initValue) * ((Mathf.Cos(Mathf.PI + (Mathf.PI * progressRatio)) + 1f) * 0.5f);
		}
		Util.Assert (false);
		return 0;
	}

	public float GetValue() {
		return GetValue(_initValue, _targetValue, (Time.time - _initTime) / _durSec);
	}
}
