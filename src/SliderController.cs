/*
 * Moves a UISlider's value in a straight line from _startRatio to _targetRatio between _startTime
 * and _endTime, each time Update is called.
 */
using UnityEngine;

public class SliderController
{
    public UISlider _slider;

    public float _startRatio = 0;
    public float _targetRatio = 0;
    public float _startTime = -1f;
    public float _endTime = -1f;

    public void Update() 
    {
        // -1 in either time means idle; finishing resets both.
        if (_startTime == -1f || _endTime == -1f)
        {
            return;
        }

        // Before the start, the value is left as it was.
        if (Time.time <= _startTime)
        {
            return;
        }

        if (Time.time < _endTime)
        {
            float timeRange = _endTime - _startTime;
            float timeDiffFromStart = Time.time - _startTime;
            float ratioRange = _targetRatio - _startRatio;
            // For example, ratios 0.2 to 1 over times 10 to 10.5 give 0.6 at 10.25.
            _slider.value = _startRatio + ratioRange * (timeDiffFromStart / timeRange);
        }
        else
        {
            _slider.value = _targetRatio;
            _startTime = -1f;
            _endTime = -1f;
        }
    }
}
