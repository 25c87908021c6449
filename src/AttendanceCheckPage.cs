using UnityEngine;

/// <summary>
/// Attendance calendar popup of the camp: shows the prize of each attendance day and marks the
/// days attended up to the one just checked.
/// </summary>
public class AttendanceCheckPage
{
	bool _isActive = false;
	GameObject _pageGo;

	public void Init()
	{
		_pageGo = Util.AddUiPage(15, "UiPage/Popup/UI_Popup_AttendanceCheck", true, true, true, true);
		_pageGo.SetActive(false);
	}

	public void Uninit()
	{
		Object.Destroy(_pageGo);
		_pageGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	/// <summary>
	/// Draws the prizes the last attendance_check reply stored; day slots are Day_1, Day_2, ...
	/// </summary>
	public void Active()
	{
		_isActive = true;
		// Dragging the camp is locked while the popup is open; Deactive releases it.
		CampMainPage.dragLock = true;

		AttendanceCheckData data = GameData._attendanceData;
		Transform daysTr = _pageGo.transform.Find("Anchor/Days");
		for (int day = 1; day <= data.GetAttendancePrizeCount; ++day)
		{
			Transform dayTr = daysTr.Find(string.Format("Day_{0}", day));
			CommonPrize prize = data.GetAttendancePrize(day);
			dayTr.gameObject.SetActive(prize != null);
			if (prize == null)
				continue;

			prize.Param1 = prize.GetParam(CommonPrize.ParamType.count);
			UiUtil.SetPrize(dayTr.gameObject, prize);
			dayTr.Find("Check").gameObject.SetActive(day <= data.LastDay);
			dayTr.Find("Today").gameObject.SetActive(day == data.LastDay);
		}

		_pageGo.SetActive(true);
	}

	public void Deactive()
	{
		_isActive = false;
		CampMainPage.dragLock = false;
		_pageGo.SetActive(false);
	}

	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
			return;

		switch (uiObj.name)
		{
			case "Bn_Close_AttendanceCheck":
			case "Bn_AttendanceCheck_Ok":
				Deactive();
				break;
		}
	}
}
