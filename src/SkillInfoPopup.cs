/*
 * Shows a skill information page on layer 27 that stays hidden until Activate fills it from
 * SkillData through UiUtil.UpdateSkillInfo. Init must run before Activate, and the close button
 * click, routed by the game manager to OnClick, hides the page again.
 */
using UnityEngine;
// using LORSANIA.Extensions;

public class SkillInfoPopup {

	private GameObject _pageUi;
	private bool _isActive;
	public SkillInfoPopup()
	{

	}

	public void Init()
	{
		_pageUi = Util.AddUiPage(27, "UiPage/UI_Popup_SkillInfo", true, true, true, true);
		_pageUi.SetActive(false);
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		GameObject.Destroy(_pageUi); _pageUi = null;
	}

	public bool IsActive() { return _isActive; }

	/// <summary>
	/// Asserts the popup is closed, then looks up the labels and gauge under Anchor again on each
	/// opening.
	/// </summary>
	public void Activate(SkillData skillData)
	{
		Util.Assert(IsActive() == false);
		_isActive = true;
		_pageUi.SetActive(true);
		Transform anchorTf = _pageUi.GetComponent<Transform>().FindChild("Anchor");
		UILabel classLabel = anchorTf.FindChild("Text_skill_icon_Class").GetComponent<UILabel>();
		UILabel levelIconLabel = anchorTf.FindChild("Text_skill_icon_Lv").GetComponent<UILabel>();
		UILabel skillNameLabel = anchorTf.FindChild("Text_skill_name").GetComponent<UILabel>();
		UILabel messageLabel = anchorTf.FindChild("Text_message").GetComponent<UILabel>();
		UILabel levelLabel = Util.FindChild(anchorTf, "Text_skill_Lv").GetComponent<UILabel>();
		UISlider slider = Util.FindChild(anchorTf, "Skill_LV_gauge").GetComponent<UISlider>();
		UiUtil.UpdateSkillInfo(skillData, classLabel, levelIconLabel, levelLabel, slider, skillNameLabel, messageLabel);
	}

	/// <summary>
	/// Asserts it is open; OnClick only calls it when active, so a close click never trips the
	/// assertion.
	/// </summary>
	public void Deactivate()
	{
		bool check = true;
		Util.Assert(IsActive() == check);
		_isActive = false;
		_pageUi.SetActive(false);
	}

	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}
		// Only the close button is handled; any other click is ignored.
		switch (uiObj.name)
		{
			case "Bn_Popup_SkillInfo_close":
				Deactivate();
				break;
		}
	}
}
