/*
 * Slides the chat panel between a shown x of -120 and a hidden x of -640 with a spring, and owns
 * the event and user tabs, forwarding lifecycle calls to them. Only one tab is enabled at a time,
 * the event tab after Init; Show and Hide act on it and SwitchTab swaps them. Init leaves the
 * panel and both tabs inactive and must run first.
 */
using UnityEngine;

public class ChatMainWindow
{
	public enum TabType
	{
		EventMsg = 0,
		UserMsg,
	}

	private const float kSpringPosStrength = 15f;

	public Transform _chatPanelTr;

	public ChatMainEventMsgTab _eventMsgTab;
	public ChatMainUserMsgTab _userMsgTab;

	TabType _enabledTabType = TabType.EventMsg;
	Vector3 _showLocalPos = Vector3.zero;
	Vector3 _hideLocalPos = Vector3.zero;

	public void Init(Transform chatPanelTr)
	{
		_chatPanelTr = chatPanelTr;
		_showLocalPos = _chatPanelTr.localPosition;
		_showLocalPos.x = -120;
		_hideLocalPos = _chatPanelTr.localPosition;
		_hideLocalPos.x = -640;

		_chatPanelTr.gameObject.SetActive(false);

		_eventMsgTab = new ChatMainEventMsgTab();
		_eventMsgTab.Init(_chatPanelTr.Find("EventTab"));
		_userMsgTab = new ChatMainUserMsgTab();
		_userMsgTab.Init(_chatPanelTr.Find("ChatTab"));
		_enabledTabType = TabType.EventMsg;
	}

	public void Uninit()
	{
		_eventMsgTab.Uninit();
		_eventMsgTab = null;

		_userMsgTab.Uninit();
		_userMsgTab = null;

		_chatPanelTr = null;
	}

	public void Show()
	{
		// Sets the camp page drag lock while the panel is open; Hide clears it.
		CampMainPage.dragLock = true;
		_chatPanelTr.gameObject.SetActive(true);
		// Starts each show from the hidden position so the spring always slides in.
		_chatPanelTr.localPosition = _hideLocalPos;
		SpringPosition spring = SpringPosition.Begin(_chatPanelTr.gameObject, _showLocalPos, kSpringPosStrength);
		spring.onFinished = OnFinishedShow;

		switch (_enabledTabType) {
		case TabType.EventMsg:
			{
				_eventMsgTab.Show();
			}
			break;
		case TabType.UserMsg:
			{
				_userMsgTab.Show();
			}
			break;
		}
	}

	void OnFinishedShow(SpringPosition spring)
	{
	}

	public void Hide()
	{
		CampMainPage.dragLock = false;
		// Starts from the shown position so the spring always slides out.
		_chatPanelTr.localPosition = _showLocalPos;
		SpringPosition spring = SpringPosition.Begin(_chatPanelTr.gameObject, _hideLocalPos, kSpringPosStrength);
		spring.onFinished = OnFinishedHide;

		switch (_enabledTabType) {
		case TabType.EventMsg:
			{
				_eventMsgTab.Hide();
			}
			break;
		case TabType.UserMsg:
			{
				_userMsgTab.Hide();
			}
			break;
		}
	}

	void OnFinishedHide(SpringPosition spring)
	{
		// The panel is deactivated only after the slide ends, so it stays visible while moving
		// out.
		_chatPanelTr.gameObject.SetActive(false);
	}

	public void SwitchTab(TabType newEnableTab)
	{
		TabType curEnableTab = _enabledTabType;
		// Picking the current tab does nothing, so its state is not rebuilt.
		if (newEnableTab == curEnableTab) {
			return;
		}

		switch (newEnableTab) {
		case TabType.EventMsg:
			{
				_eventMsgTab.Show();
				_userMsgTab.Hide();
			}
			break;
		case TabType.UserMsg:
			{
				_userMsgTab.Show();
				_eventMsgTab.Hide();
			}
			break;
		}

		_enabledTabType = newEnableTab;
	}

	public void Update()
	{
		// Both tabs are updated each frame; the event tab returns early while inactive.
		_eventMsgTab.Update();
		_userMsgTab.Update();
	}

	public void LateUpdate()
	{
		_eventMsgTab.LateUpdate();
		_userMsgTab.LateUpdate();
	}
}
