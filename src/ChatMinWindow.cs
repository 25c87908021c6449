/*
 * Slides a one-line chat banner in and out with a SpringPosition between two fixed x positions,
 * and shows the latest event text in it. An ON/OFF option stored through OptionConfig controls
 * whether the message shows. ChatMgr calls Show, Hide and Msg, and its OnClick toggles the option.
 */
using UnityEngine;


public class ChatMinWindow
{
	Transform _messageTr;

	// ChatMsg 
	const float kSpringPosStrength = 15;
	Transform _chatMsgTr;

	Vector3 _showLocalPos = Vector3.zero;
	Vector3 _hideLocalPos = Vector3.zero;

	public bool _isMinMsgShowOn = true;

	public void Init(Transform messageTr)
	{
		_messageTr = messageTr;
		_messageTr.gameObject.SetActive(false);

		// Both positions keep the y and z found in the scene and differ only in x: -612 when shown
		// and -1700 when hidden.
		_showLocalPos = _messageTr.localPosition;
		_showLocalPos.x = -612;
		_hideLocalPos = _messageTr.localPosition;
		_hideLocalPos.x = -1700;

		// ChatMsg
		//
		_chatMsgTr = _messageTr.Find("ChatMinWindowMsg");
		_chatMsgTr.Find("Label").GetComponent<UILabel>().effectStyle = UILabel.Effect.None;
		_chatMsgTr.gameObject.SetActive(false);

		//------------------------------------------------
		// For OFF/ON
		//
		string s = OptionConfig.LoadStr("MinMsgShowOnOff");
		// No stored value means on, and any stored value other than "1" means off.
		if (s == null) { s = "1"; }
		_isMinMsgShowOn = s == "1";

		SetMinMsgShowOnOff(_isMinMsgShowOn);
		//------------------------------------------------
	}
	public void Uninit()
	{
		_messageTr = null;
		_chatMsgTr = null;
	}

	public void Show()
	{
		_messageTr.gameObject.SetActive(true);

		// Snapping to the hidden position first makes every Show slide from the same start point,
		// even if a Hide was still in flight.
		_messageTr.localPosition = _hideLocalPos;
		SpringPosition sp = SpringPosition.Begin(_messageTr.gameObject, _showLocalPos, kSpringPosStrength);
		sp.onFinished = OnFinishedShow;
	}
	void OnFinishedShow(SpringPosition spring)
	{}

	public void Hide()
	{
		_messageTr.localPosition = _showLocalPos;
		SpringPosition sp = SpringPosition.Begin(_messageTr.gameObject, _hideLocalPos, kSpringPosStrength);
		sp.onFinished = OnFinishedHide;
	}
	/// <summary>
	/// Deactivation waits until the slide-out finishes. The message child is turned off too, so it
	/// stays hidden until the next Msg.
	/// </summary>
	void OnFinishedHide(SpringPosition spring)
	{
		_messageTr.gameObject.SetActive(false);
		_chatMsgTr.gameObject.SetActive(false);
	}

	public void Msg(ChatMgr.ChatEvent chatEvent)
	{
		_chatMsgTr.Find("Label").GetComponent<UILabel>().text = ChatUtil.ComposeChatEventLabelStr(chatEvent);

		// The text is updated even while the option is off. Turning the option on later does not
		// reactivate the message; it appears again at the next Msg.
		if (_isMinMsgShowOn == true) { _chatMsgTr.gameObject.SetActive(true); }
	}

	public void SetMinMsgShowOnOff(bool isON)
	{
		_isMinMsgShowOn = isON;

		if (_isMinMsgShowOn == false) { _chatMsgTr.gameObject.SetActive(false); }

		// Writes ON or OFF on the toggle button in the main window's panel, then persists the
		// choice as "1" or "0".
		Pj1._chatMgr._chatMainWindow._chatPanelTr.Find("Bn_MessageControl/Bn_MinMsgShowOnOff/Label").GetComponent<UILabel>().text = _isMinMsgShowOn == true ? "ON" : "OFF";

		OptionConfig.SaveStr("MinMsgShowOnOff", _isMinMsgShowOn == true ? "1" : "0");
	}




	//------------------------------------------------------------------------------------
	// Update + Interface
	//------------------------------------------------------------------------------------
	public void Update()
	{

	}
	public void LateUpdate()
	{

	}
}
