/*
 * Deactivates its GameObject once Time.time reaches _targetTime, unless _targetTime is left at
 * kInvalidTargetTime.
 */
using UnityEngine;

public class HtHide : MonoBehaviour
{
	public const float kInvalidTargetTime = -1.0f;

	public float _targetTime = kInvalidTargetTime;

	void Start()
	{
	}

	void Update()
	{
		if (_targetTime != kInvalidTargetTime)
		{
			if (Time.time >= _targetTime)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
