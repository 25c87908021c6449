/*
 * Fades a UIPanel overlay from opaque to clear. FadeIn makes the panel opaque, then waits a number
 * of frames and after that a delay in seconds, and Update then lowers alpha linearly to 0 over the
 * given duration. FadeOut only makes the panel opaque, and FadeCancle clears it at once.
 * _fadePanel is set in Start, so the public methods need Start to have run.
 */
using UnityEngine;

public class HtFadeInOut : MonoBehaviour
{
	enum State
	{
		None,
		WaitingFadeInStart,
		FadeIn,
	}
	State _state;

	float _fadeInDur = 0.5f;
	int _remainedDelayFrameCnt;

	float _fadeInStartTime;
	float _fadeInDelayTime;

	UIPanel _fadePanel;

	void Start()
	{
		_fadePanel = GetComponent<UIPanel>();
		_fadePanel.alpha = 0.0f;
		_state = State.None;
	}

	void Update()
	{
		if (_state == State.WaitingFadeInStart)
		{
			if (_remainedDelayFrameCnt == 0)
			{
				// A delay of 0 still takes one Update: 0 minus deltaTime goes negative, which
				// starts the fade on that frame.
				if (_fadeInDelayTime >= 0.0f)
				{
					_fadeInDelayTime -= Time.deltaTime;
					if (_fadeInDelayTime < 0.0f)
					{
						_state = State.FadeIn;
						_fadeInStartTime = Time.time;
					}
				}
			}
			else
			{
				Util.Assert(_remainedDelayFrameCnt > 0);
                _remainedDelayFrameCnt--;
			}
		}
		else if (_state == State.FadeIn)
		{
			float newAlpha = Time.time - _fadeInStartTime;
			if (newAlpha >= _fadeInDur)
			{
				_fadePanel.alpha = 0.0f;
				_state = State.None;
			}
			else
			{
				// With a 0.5 s duration, 0.2 s in gives alpha 1 - 0.4 = 0.6.
				_fadePanel.alpha = 1.0f - newAlpha / _fadeInDur;
			}
		}
	}

	public void FadeIn(int fadeInStartDelayFrameCnt, float fadeInDur, float fadeInDelayTime)
	{
		_fadePanel.alpha = 1.0f;
		_state = State.WaitingFadeInStart;
		_remainedDelayFrameCnt = fadeInStartDelayFrameCnt;
		_fadeInDur = fadeInDur;
		_fadeInDelayTime = fadeInDelayTime;
    }

	public void FadeOut()
	{
		_fadePanel.alpha = 1.0f;
	}

	public void FadeCancle()
	{
		_fadePanel.alpha = 0.0f;
		_state = State.None;
	}

	public bool IsFading()
	{
		// True whenever alpha is above 0, including after FadeOut, which sets no state.
		if (_fadePanel.alpha > 0.0f)
		{
			return true;
		}

		return false;
	}
}
