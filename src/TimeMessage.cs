/*
 * Sends OnTimeMessage with this GameObject to Pj1._gameMgr once, _triggerTime seconds after each
 * time the object is enabled.
 */
using UnityEngine;

public class TimeMessage : MonoBehaviour
{
	float _enabledTime;
	public float _triggerTime;
	bool _isTriggered;

	void Start()
	{
	}

	void Update()
	{
		if (_isTriggered == false && Time.time - _enabledTime >= _triggerTime)
		{
			Pj1._gameMgr.SendMessage("OnTimeMessage", (gameObject as object));
			_isTriggered = true;
		}
	}

	void OnEnable()
	{
		Util.Assert(_triggerTime > 0.0f);
		Util.Assert(_isTriggered == false);

		_enabledTime = Time.time;
		_isTriggered = false;
	}

	void OnDisable()
	{
		// Clearing the flag here lets the next OnEnable start a fresh countdown.
		_isTriggered = false;
	}
}
