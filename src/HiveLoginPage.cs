/*
 * Drives the Hive login screen on the title page. Init creates a message page and a login page,
 * hides both, and registers a click handler and a Hive result callback; Uninit reverses this.
 * After Activate, Update waits until Pj1._htHiveData._state leaves Invalid and then runs
 * ArrangePage once to show the buttons for that state. Clicks start a guest or Hive login through
 * HtHiveMgr behind the shared waiting popup. HiveResultCb handles the Sns_Login result with an
 * error box or a member_login request.
 */
using System;
using System.Xml.Schema;
using UnityEngine;

public class HiveLoginPage
{
	LoginPage _parentPage;

	GameObject _messagePage;
	GameObject _pageGo;
	UILabel _logLabel;

	bool _isActive;
	/// <summary>
	/// Reset by each Activate, so every activation arranges the page once after the state is known.
	/// </summary>
	bool _pageArranged;

	//-------------------------------------------------
	// Init
	//-------------------------------------------------

	public HiveLoginPage()
	{
	}

	public void Init(LoginPage parentPage)
	{
		_parentPage = parentPage;

		_messagePage = Util.AddUiPage("Lobby/UI_Intro_Message", true, true, true, true);
		_messagePage.SetActive(false);

		UISprite messageSprite = _messagePage.transform.FindChild("Anchor/PagePanel/TouchMessageSprite").GetComponent<UISprite>();
		// The sprite name is the current language code, so the touch message matches the language.
		messageSprite.spriteName = Pj1._languageCode;

		_pageGo = Util.AddUiPage(14, "UiPage/UI_Intro_HiveLoginPage", true, true, true, true);
		_pageGo.SetActive(false);

		_logLabel = _pageGo.transform.Find("Anchor/PagePanel/LoginPage/DescriptionPopup/DescLabel").GetComponent<UILabel>();
		_logLabel.text = String.Empty;

		// test login button
		if( LoginConfig.GetLoginType() == LoginConfig.LoginType.HIVE_ONLY ){
			// With HIVE_ONLY the test button is hidden; otherwise it stays as the page was loaded.
			_pageGo.transform.Find("Anchor/PagePanel/LoginPage/TestLoginButton").gameObject.SetActive(false); 
		}

		// Text is still written to this label in ArrangePage and HiveResultCb, but it stays
		// hidden.
		_logLabel.gameObject.SetActive(false); 

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
		HtHiveMgr.RegisterHiveResultCb(this, new HtHiveMgr.HiveResultCb(HiveResultCb));
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		HtHiveMgr.UnregisterHiveResultCb(this);

		GameObject.Destroy(_messagePage);
		_messagePage = null;

		GameObject.Destroy(_pageGo);
		_pageGo = null;
	}

	public void Activate()
	{
		_isActive = true;
		_pageArranged = false;
		_pageGo.SetActive(true);
	}

	public void Deactivate()
	{
		_isActive = false;
		_messagePage.SetActive(false);
		_pageGo.SetActive(false);
	}

	public void ArrangePage()
	{
		_logLabel.text = Pj1._htHiveData._state.ToString();

		Transform guestLoginButton = _pageGo.transform.Find("Anchor/PagePanel/LoginPage/GuestLoginButton");
		Transform hiveLoginButton = _pageGo.transform.Find("Anchor/PagePanel/LoginPage/HiveLoginButton");
		Transform hiveLoginButton_afterGuestLogin = _pageGo.transform.Find("Anchor/PagePanel/LoginPage/HiveLoginButton_afterGuestLogin");

		// All three start hidden, so only the ones chosen below appear.
		guestLoginButton.gameObject.SetActive(false);
		hiveLoginButton.gameObject.SetActive(false);
		hiveLoginButton_afterGuestLogin.gameObject.SetActive(false);

		switch (Pj1._htHiveData._state)
		{

		// First run shows guest and Hive buttons; guest state shows the message page and the
		// after-guest Hive button; Hive state shows only the message page; logout state shows the
		// Hive button.
		case HtHiveMgr.State.Title_FirstRun:
			guestLoginButton.gameObject.SetActive(true);
			hiveLoginButton.gameObject.SetActive(true);
			break;


		case HtHiveMgr.State.Title_GuestState:
			{
				_messagePage.SetActive(true);
				hiveLoginButton_afterGuestLogin.gameObject.SetActive(true);
			}
			break;


		case HtHiveMgr.State.Title_HiveState:
			_messagePage.SetActive(true);
			break;


		case HtHiveMgr.State.Title_LogoutState:
			hiveLoginButton.gameObject.SetActive(true);
			break;


		default:
			Util.Assert(false);
			break;
		}
	}

	//-------------------------------------------------
	// Update
	//-------------------------------------------------

	public void Update()
	{
		if (_isActive == true &&
		    _pageArranged == false)
		{
			// Invalid means no state yet, so polling continues on later frames.
			if (Pj1._htHiveData._state != HtHiveMgr.State.Invalid)
			{
				ArrangePage();
				_pageArranged = true;
			}
		}
	}

	//-------------------------------------------------
	// Event
	//-------------------------------------------------

	public void OnClick(GameObject uiObj)
	{
		switch (uiObj.name)
		{

		case "TestLoginButton":
			Deactivate();
			_parentPage._testLoginPage.Activate();
			break;


		case "GuestLoginButton":
			{
				// When no login try is available, the click is ignored.
				if (HtHiveMgr.IsLoginTryAvailable() == true)
				{
					CommonUi._waitingPopup.SetActive(true);

					// A false return hides the popup again at once.
					if( HtHiveMgr.Login(HtHive.LoginType.Guest, false) ==false ){
						// NETWORK UNREACHABLE
						CommonUi._waitingPopup.SetActive(false);
					}
				}
			}
			break;


		case "HiveLoginButton":
		case "HiveLoginButton_afterGuestLogin":
			{
				// CHECK IF LOGIN TRIED ALREADY
				if (HtHiveMgr.IsLoginTryAvailable() == true)
				{
					// IF USER CLICKED LOG IN BUTTON IN STANDBY STATE
					if (Pj1._htHiveData._state == HtHiveMgr.State.Title_HiveState)
					{
						CommonUi._waitingPopup.SetActive(true);
					}

					if( HtHiveMgr.Login(HtHive.LoginType.Hive, false) ==false ){
						// NETWORK UNREACHABLE
						CommonUi._waitingPopup.SetActive(false);
					}
				}
			}
			break;


		case "TouchMessageSprite":
			{
				if (HtHiveMgr.IsLoginTryAvailable() == true)
				{
					CommonUi._waitingPopup.SetActive(true);

					// The touch message appears only in guest and Hive states, so guest state logs
					// in as guest and all others log in to Hive.
					if (Pj1._htHiveData._state == HtHiveMgr.State.Title_GuestState)
					{
						if( HtHiveMgr.Login(HtHive.LoginType.Guest, false) ==false ){
							// NETWORK UNREACHABLE
							CommonUi._waitingPopup.SetActive(false);
						}
					}
					else
					{
						if( HtHiveMgr.Login(HtHive.LoginType.Hive, false) ==false ){
							// NETWORK UNREACHABLE
							CommonUi._waitingPopup.SetActive(false);
						}
					}
				}
			}
			break;
		}
	}

	void HiveResultCb(VelraRia.Api api, VelraRia.Parameter arg, VelraRia.Error error)
	{
		switch (api)
		{

		// Only the Sns_Login result is handled; other APIs fall through.
		case VelraRia.Api.Sns_Login:
			{
				if (error != null)
				{
					CommonUi._waitingPopup.SetActive(false);
					CommonUi._basicMsgBox.Activate((BasicMsgBox.ResultHandler)null, 610, (string[])null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, "Sns_Login ResultDelegate Failed.\n" + HtLog.Log(error) );
				}
				else
				{
					// A missing or non-string "type" becomes empty, which is not "select", so
					// member_login is still sent.
					string type = arg.ContainsKey("type") ? arg["type"] as string : null;
					type = (type == null) ? String.Empty : type;

					if (type.Equals("select") == false)
					{
						// Login is made with the vid and session token held in Pj1._htHiveData.
						Pj1.RequestWww("member_login", Protocol.MemberLoginOld.MakeInput(Pj1._htHiveData._vid, Pj1._htHiveData._sessionToken), true);
					}

					_logLabel.text = String.Format("api:{0} {1}", api.ToString(), type);
				}
			}
			break;
		
		}
	}
}
