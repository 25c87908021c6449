/*
 * Waits _delayTime seconds, then ramps the shader float _CustomTimer on this object's material
 * from 0 to 1 over _activeTime seconds. At the end it sets the value to exactly 1 and goes idle.
 */
using UnityEngine;

public class TitleTimeControl : MonoBehaviour
{
	private enum TITLE_STEP
	{
		idle = 0,
		delay,
		active
	}

	public float _delayTime = 0f;
	public float _activeTime = 0f;
	private float _timer = 0f;
	private TITLE_STEP _step = TITLE_STEP.delay;

	private void Start()
	{
		_step = TITLE_STEP.delay;
	}
	
	private void Update()
	{
		switch (_step)
		{
		case TITLE_STEP.delay:
			_timer += Time.deltaTime;
			if (_timer >= _delayTime)
			{
				_step = TITLE_STEP.active;
				_timer = 0f;
			}
			break;
		case TITLE_STEP.active:
			_timer += Time.deltaTime;
			if (_timer >= _activeTime)
			{
				renderer.material.SetFloat("_CustomTimer", 1f);
				_step = TITLE_STEP.idle;
				_timer = 0f;
			}
			else
			{
				// For example, with _activeTime 2 and 0.5 s into the active step, the value is
				// 0.25.
				float f = _timer / _activeTime;
				renderer.material.SetFloat("_CustomTimer", f);
			}
			break;
		}
	}
}
