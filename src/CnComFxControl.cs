using UnityEngine;

/// <summary>
/// 이펙트 관리를 위한 컴포넌트.
/// 이펙트 지우기 제어
/// </summary>
public class CnComFxControl : MonoBehaviour
{
	/// <summary>
	/// 타이머.
	/// </summary>
	public float _timer;

	/// <summary>
	/// fx key.
	/// </summary>
	public string _fxKey = string.Empty;

	/// <summary>
	/// 따라다니는 대상.
	/// </summary>
	public GameObject _linkObject;

	/// <summary>
	/// 따라다니는 대상 위치에 더하는 오프셋.
	/// </summary>
	public Vector3 _offsetPos = Vector3.zero;

	/// <summary>
	/// FeedBackFunc.
	/// </summary>
	private CnComFxControl.FeedBackFunc _feedBackFunc;

	/// <summary>
	/// RegisterGameEventHandler.
	/// </summary>
	public void RegisterGameEventHandler(CnComFxControl.FeedBackFunc func)
	{
		this._feedBackFunc = func;
	}

	/// <summary>
	/// Update.
	/// </summary>
	private void Update()
	{
		// Follows the linked object every frame, including after the timer has fired.
		if (this._linkObject != null)
		{
			base.gameObject.transform.position = this._linkObject.transform.position + this._offsetPos;
		}
		// A positive timer starts a one-shot countdown; zero or less never fires.
		if (this._timer > 0f)
		{
			this._timer -= Time.deltaTime;
			if (this._timer <= 0f)
			{
				// Called once; a callback must be registered before the timer is set.
				this._feedBackFunc(this._fxKey);
			}
		}
	}

	/// <summary>
	/// FeedBackFunc.
	/// </summary>
	public delegate void FeedBackFunc(string key);
}
