using UnityEngine;

public class HtPopupSound : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Popup sounds are muted while the title progress bar or the loading window is showing.
	/// </summary>
	private bool IsSoundOff()
	{
		// 타이틀 메인 프로세스바가 돌고 있으면 사운드 없음.
		if (Pj1._titleMain != null
			&&
			Pj1._titleMain._processBar != null
			&& 
			Pj1._titleMain._processBar.activeInHierarchy == true)
		{
			return true;
		}

		// 로딩 윈도우가 활성화되어 있으면 사운드 없음.
		if (Pj1._loadingWindow != null && Pj1._loadingWindow.IsActive() == true)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Plays the popup sound when the object is enabled and the cancel sound when it is disabled.
	/// Both are skipped when there is no sound manager.
	/// </summary>
	void OnEnable()
	{
		if (Pj1._soundMgr == null)
		{
			return;
		}

		// 사운드 없음 조건 체크
		if (IsSoundOff() == true)
		{
			return;
		}

		Pj1._soundMgr.AddSound("sfx_ui_popup", false);
	}

	void OnDisable()
	{
		if (Pj1._soundMgr == null)
		{
			return;
		}

		// 사운드 없음 조건 체크
		if (IsSoundOff() == true)
		{
			return;
		}

		Pj1._soundMgr.AddSound("sfx_ui_cancel", false);
	}
}
