using UnityEngine;

/// <summary>
/// 크라우드 관리를 위한 컴포넌트.
/// </summary>
public class CnComCrowdControl : MonoBehaviour
{
	/// <summary>
	/// 타이머.
	/// </summary>
	public float _timer;

	/// <summary>
	/// crowd key.
	/// </summary>
	public string _crowdKey = string.Empty;

	/// <summary>
	/// FeedBackFunc.
	/// </summary>
	private CnComCrowdControl.FeedBackFunc _feedBackFunc;

	/// <summary>
	/// RegisterGameEventHandler.
	/// </summary>
	public void RegisterGameEventHandler(CnComCrowdControl.FeedBackFunc func)
	{
		this._feedBackFunc = func;
	}

	/// <summary>
	/// Update.
	/// </summary>
	private void Update()
	{
		// A timer of zero or less is idle; setting a positive value starts a one-shot countdown.
		if (this._timer > 0f)
		{
			this._timer -= Time.deltaTime;
			if (this._timer <= 0f)
			{
				// Called once because the timer is now at or below zero; a callback must be
				// registered before the timer is set.
				this._feedBackFunc(this._crowdKey);
			}
		}
	}

	/// <summary>
	/// FeedBackFunc.
	/// </summary>
	public delegate void FeedBackFunc(string key);
}
