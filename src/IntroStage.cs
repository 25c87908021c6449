/*
 * Runs the intro flow: login, then username registration or symbol choice when the account needs
 * them, then a chain of server requests that loads player data before the stage switches to the
 * camp. Activate builds the login page and two hidden UI pages. When the game is returning from
 * gameplay, it first tears down battle, tutorial and user state. Update opens the login page on
 * the first frame, and SetPage shows one page and sends the request that page needs. OnGameEvent
 * answers each server response with the next request in the order login, camp initialize, purchase
 * init, purchase check, optional event prize, items, friends, pics, optional expedition, map, hero
 * book and tutorial, and then it switches stage. A username is checked locally by CheckUserName
 * and sent only after a confirm step.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;
using Facebook.MiniJSON;

public class IntroStage : BaseStage
{
	public enum Page : int
	{
		Invalid = 0,
		SplashImg,
		Login,
		Username,
		SymbolSel,
		Camp
	}
	/// <summary>
	/// Created in Activate and rebuilt in Update if it is null. Deactivate uninits it and sets it
	/// to null.
	/// </summary>
	public LoginPage	_loginPage;
	public GameObject	_usernamePageGo;
	public GameObject	_symbolSelPageGo;
	
	/// <summary>
	/// Activate sets this to Invalid so the first Update opens the login page. SetPage stores the
	/// new value only at its end.
	/// </summary>
	Page				_curPageType;
	
	// ----------------------------------

	// GameData._userData._sha1pwd를 ID/비밀번호 입력화면에 보여줄 때에는 다음 문자열을 사용한다.
	public const string		kUse_GameData_userData_sha1pwd = "!@#$%^&*(){}[];'";
	public const int	kAccountPwdMinLength = 6;
	public const int	kAccountPwdMaxLength = 16;
	/// <summary>
	/// CheckUserName weights letters and digits as 1 and each accepted CJK, kana or Hangul
	/// character as 2. For example, 4 to 16 digits pass, and so do 2 to 8 Hangul syllables.
	/// </summary>
	public const int	kUsernameMinByte	= 4;
	public const int	kUsernameMaxByte	= 16;
	
	private enum UsernamePageState : int
	{
		Input = 0,
		Confirm
	}
	/// <summary>
	/// Input shows the first title, button and description set. Confirm shows the _002 set. OnClick
	/// uses this to decide which button names it handles.
	/// </summary>
	UsernamePageState	_usernamePageState;
	
	public override BaseStage.Type GetStageType() { return BaseStage.Type.Intro; }

	// BaseStage.
	public override void Activate()
	{
		base.Activate ();
		_curPageType = Page.Invalid;

		// Set when returning from gameplay. The battle player and tutorial manager are
		// uninitialised and nulled, and friend-invite and game data are cleared before the stored
		// login values are reloaded.
		if(Util._moveToIntro_fromInGame)
		{
			if(Wanted._wanted!=null && Wanted._wanted._wantedBattlePage.IsActive())
				Wanted._wanted._wantedBattlePage.Deactivate();
			if(Pj1._battlePlayer != null)
			{
				Pj1._battlePlayer.DeactivateBattleSeq();
				Pj1._battlePlayer.DeactivateBattleEnv ();
				Pj1._battlePlayer.Uninit();
				Pj1._battlePlayer = null;
			}
			if(Pj1._tutorialMgr != null)
			{
				Pj1._tutorialMgr.Uninit();
				Pj1._tutorialMgr = null;
			}

			FriendsInvite.ClearData();
			GameData.ClearData ();
			
			// OutGame에서 account, sha1pwd만 꺼내서 다시 설정.
			GameData._userData._account = PlayerPrefs.GetString("account", string.Empty);
			GameData._userData._sha1pwd = PlayerPrefs.GetString("sha1pwd", string.Empty);
			
			Pj1._dailyQuestMgr.ClearQuest();
			Pj1._soundMgr.AddBgm("bgm_title");
			// Resetting the flag means a later Activate that does not come from gameplay skips
			// this teardown.
			Util._moveToIntro_fromInGame = false;
		}
		
		_loginPage = new LoginPage();
		_loginPage.Init();
		
		// Kept hidden until SetPage(Page.Username) shows it. The symbol page below likewise stays
		// hidden.
		_usernamePageGo = Util.AddUiPage(14, "UiPage/UI_Intro_UsernamePage", true, true, true, true);
		_usernamePageGo.SetActive(false);

		Util.Register_GameMgr_OnClick(_usernamePageGo.transform.Find("Anchor/button/OkButton").gameObject.GetComponent<UIButtonMessage>());

		_symbolSelPageGo = Util.AddUiPage(9, "UiPage/UI_Intro_SymbolSelPage", true, true, true, true);
		_symbolSelPageGo.SetActive(false);

		Util.Register_GameMgr_OnClick(_symbolSelPageGo.transform.Find("Anchor/PagePanel/SymbolSelPage/OkButton").gameObject.GetComponent<UIButtonMessage>());
		
		// The Intro scene is loaded additively only while no background page exists. LateUpdate
		// then takes its background page.
		if(Pj1._gameMgr._backGroundPage == null)
			Application.LoadLevelAdditive("Intro");
	}

	public override void Deactivate()
	{
		Util._exceptionFlag = false;
		Pj1._soundMgr.ClearBgm();
				
		_loginPage.Uninit(); _loginPage = null;
		
		GameObject.Destroy(_usernamePageGo);
		
		GameObject.Destroy(_symbolSelPageGo);
		
		// Nulling the stored background page makes the next Activate load the Intro scene again.
		if(Pj1._gameMgr._backGroundPage != null)
		{
			GameObject.Destroy(Pj1._gameMgr._backGroundPage);
			Pj1._gameMgr._backGroundPage = null;
		}
		
		base.Deactivate();
	}

	public override void Update()
	{
		base.Update ();
		
		// Activate leaves the page Invalid, so the first Update after it opens the login page.
		if(_curPageType == Page.Invalid)
		{
			SetPage(Page.Login);
		}
		
		if(_loginPage == null)
		{
			_loginPage = new LoginPage();
			_loginPage.Init();
		}
		_loginPage.Update();
		
		// While the username label holds at most one character, its font size is forced back to
		// 36.
		if(GameObject.Find ("UsernamePage/UsernameInput/Label")!=null)
		{
			UILabel lb = GameObject.Find ("UsernamePage/UsernameInput/Label").GetComponent<UILabel>();
			if(lb.text.Length <= 1)
			{
				if(lb.fontSize != 36)
					lb.fontSize = 36;
			}
		}
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
		
		// This runs only until a background page is stored. Once the Intro scene object appears,
		// its titleMain background page is attached, shown, given the "v {view version} ({build
		// time})" label and layer 9. The Intro object is destroyed even when titleMain has no
		// background page.
		if(Pj1._gameMgr._backGroundPage == null)
		{
			GameObject introObj = GameObject.Find("Intro");
			if(introObj != null)
			{
				titleMain title = introObj.GetComponent<titleMain>();
				if(title._backGroundPage != null)
				{
					Util.AttachUiPage(title._backGroundPage, true);
					
					Pj1._gameMgr._backGroundPage = title._backGroundPage;
					if(Pj1._gameMgr._backGroundPage != null)
					{
						Pj1._gameMgr._backGroundPage.SetActive(true);
						((UILabel)Pj1._gameMgr._backGroundPage.transform.FindChild("Anchor/PagePanel/Version").GetComponent<UILabel> ()).text = string.Format( "v {0} ({1})", Version.GetCurViewVersion(), Version.GetBuildTime() );
						UiUtil.SetUiLayer(Pj1._gameMgr._backGroundPage.transform, 9);
					}
				}
				
				GameObject.Destroy(introObj);
			}
		}
	}

	public void SetPage(Page newPageType)
	{
		#region 타입에 따른 페이지 활성화 비활성화
		if(newPageType == Page.Login)
		{
			if(_loginPage.IsActive() == false)
				_loginPage.Activate();
		}
		else
		{
			// _loginPage 활성화/비활성화.
			if(_loginPage.IsActive() == true)
				_loginPage.Deactivate();
		}
		#endregion
		_usernamePageGo.SetActive(newPageType == Page.Username);
		// Entering the username page resets it to the Input state. The description text is chosen
		// by server locale and, on Global or DEV, by language code. Codes other than indices 0, 1,
		// 2 and 4 get the global text.
		if(newPageType == IntroStage.Page.Username)
		{
			_usernamePageState = IntroStage.UsernamePageState.Input;
			GameObject subPageGo = _usernamePageGo.transform.Find("Anchor/PagePanel/UsernamePage/description").gameObject;
			subPageGo.SetActive(true);
			UILabel content = subPageGo.GetComponent<UILabel>();
			if(content != null)
			{
				switch(Util._serverLocale) {
					case Util.Server.Global:
					case Util.Server.DEV :
					{
						if(Pj1._languageCode == OptionConfig.kLanguageTextCodeString[0])
						{
							content.text = TableData.GetStr("db_text_ui", "login_name_text_korea", "text");	
						}
						else if(Pj1._languageCode == OptionConfig.kLanguageTextCodeString[1] ||
							Pj1._languageCode == OptionConfig.kLanguageTextCodeString[2])
						{
							content.text = TableData.GetStr("db_text_ui", "login_name_text_china", "text");					
						}
						else if(Pj1._languageCode == OptionConfig.kLanguageTextCodeString[4])
						{
							content.text = TableData.GetStr("db_text_ui", "login_name_text_japan", "text");	
						}
						else
						{
							content.text = TableData.GetStr("db_text_ui", "login_name_text_global", "text");	
						}
						break;
					}
					case Util.Server.Asia:
					{
						content.text = TableData.GetStr("db_text_ui", "login_name_text_asia", "text");
						break;
					}
					case Util.Server.China:
					{
						content.text = TableData.GetStr("db_text_ui", "login_name_text_china", "text");
						break;
					}
					case Util.Server.Japan:
					{
						content.text = TableData.GetStr("db_text_ui", "login_name_text_japan", "text");
						break;
					}
					default:
					{
						content.text = TableData.GetStr("db_text_ui", "login_name_text_korea", "text");
						break;
					}
				}
			}
		}
		
		if(newPageType == Page.SymbolSel)
		{
			int iap_restored = 2;
			Pj1.RequestWww("symbol_select", Protocol.SymbolSelect.MakeInput(iap_restored), true);
		}
		
		switch(newPageType)
		{
			case Page.Login:
			{
				// Prefill happens only if the login inputs exist. A stored hashed password is
				// shown as the fixed placeholder constant and is never shown as the hash itself.
				// An empty stored password clears the field.
				if(GameObject.Find ("LoginPage/IdInput") != null)
				{
					if(GameData._userData._account.Length > 0)
					{
						GameObject.Find ("LoginPage/IdInput").GetComponent<UIInput>().value = GameData._userData._account;
					}
					
					if(GameData._userData._sha1pwd.Length > 0)
						GameObject.Find ("LoginPage/PwdInput").GetComponent<UIInput>().value = kUse_GameData_userData_sha1pwd;
					else
						GameObject.Find ("LoginPage/PwdInput").GetComponent<UIInput>().value = string.Empty;
				}
				break;
			}
			// The camp_initialize response starts the OnGameEvent request chain.
			case Page.Camp:
			{
				Pj1.RequestWww("camp_initialize", Protocol.CampInitialize.MakeInput(), true);
				break;
			}
		}
		
		// Assigned last, so code earlier in this method still sees the previous page.
		_curPageType = newPageType;		
	}
	
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// An inactive stage ignores events and reports them as unprocessed.
		if(IsActive() == false)
			return false;
		
		bool isProcessed = base.OnGameEvent(gameEvent, eventData);
		
		switch(gameEvent)
		{
		case Pj1.GameEvent.MemberLoginOutput:
			{
				// Only logins made for Play are handled here. For other purposes the base result
				// is returned.
				if(Protocol.MemberLogin._loginPurpose == Protocol.MemberLogin.LoginPurpose.Play)
				{
					XmlDocument xmlDoc = (XmlDocument)eventData;
					XmlNode root = xmlDoc.DocumentElement;
					string result = ((XmlElement)root["result"]).FirstChild.Value;
					// On success, an empty user sid leads to the username page, a symbol index of
					// -1 leads to symbol select, and otherwise camp_initialize is sent directly
					// without changing _curPageType. On failure, the login page is reopened unless
					// it is already current.
					if(result == "success")
					{
						if(GameData._userData._userSid.Length == 0)
							SetPage(IntroStage.Page.Username);
						else if(GameData._userData._symbolIndex == -1)
							SetPage(Page.SymbolSel);
						else
							Pj1.RequestWww("camp_initialize", Protocol.CampInitialize.MakeInput(), true);
						
						// Runs on every successful Play login, whichever branch was taken above.
						TutorialGlobalData.Clear ();
						OptionConfig.LoadUserData();
					}
					else
					{
						if(_curPageType != Page.Login)
							SetPage(Page.Login);
					}
					isProcessed = true;
				}
				break;
			}
		case Pj1.GameEvent.UsernameRegisterOutput:
			{
				string result = (string)eventData;
				// Only failure is handled here: the page returns to Input so the name can be
				// edited.
				if(!result.StartsWith("success"))
					SetUsernamePageState(IntroStage.UsernamePageState.Input);
				break;
			}
		case Pj1.GameEvent.CampInitializeOutput:
			{
				// Android and iPhone start their own purchase modules. Other platforms call this
				// method recursively with HtPurchaseInitFinished, which sends purchase_check at
				// once.
				if(BuildConfig._platform == BuildConfig.Platform.Android)
				{
					HtPurchase.Init(HtPurchase.OnInitFinished_callHtPurchaseInitFinished);
					
				}
				else if(BuildConfig._platform == BuildConfig.Platform.iPhone)
				{
					HtPurchaseIOS.Init();
				}
				else
				{
					OnGameEvent(Pj1.GameEvent.HtPurchaseInitFinished, null);
				}
				break;
			}
		case Pj1.GameEvent.HtPurchaseInitFinished:
			{
				Pj1.RequestWww("purchase_check", Protocol.PurchaseCheck.MakeInput(), true);
				break;
			}
		case Pj1.GameEvent.PurchaseCheckOutput:
			{
				XmlDocument xmlDoc = (XmlDocument)eventData;
				PurchaseCheckProcessor.StartCheckProcess(xmlDoc);
				
				break;
			}
		case Pj1.GameEvent.PurchaseCheckFinished:
			{
				// The flag is cleared on first handling, so a repeated finish event for the same
				// check sends nothing.
				if(PurchaseCheckProcessor._isPurchaseChecking)
				{
					PurchaseCheckProcessor._isPurchaseChecking = false;
				
					// The login prize is requested only in the Hive play state and only if its
					// code is not already in the prize list. Both paths reach item_list.
					if(Pj1._htHiveData._state == HtHiveMgr.State.Play_HiveState && !GameData._eventPrize_EventCodeList.Contains(GameData.EventPrize_EventCode.HiveLoginPrize))
					{
						Pj1.RequestWww("event_prize_acquire", Protocol.EventPrizeAcquire.MakeInput(GameData.EventPrize_EventCode.HiveLoginPrize), true);
					}
					else
					{
				        Pj1.RequestWww("item_list", Protocol.ItemList.MakeInput(true, true), true);
					}
				}
				break;
			}
			case Pj1.GameEvent.EventPrizeAcquireOutput:
			{
				Pj1.RequestWww("item_list", Protocol.ItemList.MakeInput(true, true), true);
				break;
			}
		case Pj1.GameEvent.UpdateItemList:
			{
				// From here, each response triggers the next request: items, then friends, then
				// pics.
				Pj1.RequestWww("friend_list", Protocol.FriendList.MakeInput(), true);
				break;
			}
		case Pj1.GameEvent.FriendListOutput:
			{
                Pj1.RequestWww("pic_list", Protocol.PicList.MakeInput(), true);
				break;
			}
		case Pj1.GameEvent.PicListOutput:
			{
                // Expedition info is fetched only once the user level reaches the required level
                // for Episode.난이도.보통. Both branches continue with the map info request.
                if (GameData._userData._level >= GameData._expeditionData.GetReqLevel(Episode.난이도.보통))
                {
                    Pj1.RequestWww("expedition_info", Protocol.ExpeditionInfo.MakeInput(), true);
                }
                else
                {
                    Protocol.MapInfo.Request();
                }
				break;
			}
        case Pj1.GameEvent.ExpeditionInfoOutput:
            {
                Protocol.MapInfo.Request();
                break;
            }
		case Pj1.GameEvent.MapInfoOutput:
			{
				Pj1.RequestWww("herobook_info", Protocol.HeroBookInfo.MakeInput(), true);
				break;
			}
		case Pj1.GameEvent.HeroBookInfoOutput:
			{
				Pj1.RequestWww("tutorial_info", Protocol.TutorialInfo.MakeInput(), true);
				break;
			}
		case Pj1.GameEvent.TutorialInfoOutput:
			{
				// The tutorial state attribute is parsed as an integer, and Convert.ToInt32 throws
				// on non-numeric text. When TutorialCampInitProcess returns true, no stage change
				// happens here.
				XmlNode root = (XmlNode)eventData;
				string result = root["tutorial"].Attributes["state"].Value;
				TutorialGlobalData._outGame_Tutorial_Server_Step = Convert.ToInt32(result);
				
				if(TutorialMgr.TutorialCampInitProcess(true) == false)
				{
					SetNextStage(BaseStage.Type.Camp, "CampMainPage");
					CommonUi._waitingPopup.SetActive(true);
				}
				break;
			}

		}
		return isProcessed;
	}
		
	/// <summary>
	/// Returns true only if every character is in the Unicode uppercase, lowercase or decimal digit
	/// category, so an empty string passes. The check is by category, so "é" passes as a lowercase
	/// letter. Length is not checked here.
	/// </summary>
	public static bool IsValidAccountPwdChar(string str)
	{
		for(int i=0; i<str.Length; i++)
		{
			UnicodeCategory uc = Char.GetUnicodeCategory(str, i);
			switch(uc)
			{
				case UnicodeCategory.UppercaseLetter :		// 영어 대문자
				case UnicodeCategory.LowercaseLetter :		// 영어 소문자
				case UnicodeCategory.DecimalDigitNumber :	// 수(0 ~ 9)
					break;
				default :
					return false;
			}
		}
		return true;
	}


	// GameObject의 'OnClick' 메소드를 대체.
	public override void OnClick(GameObject uiObj)
	{
		if(_curPageType == Page.Username)
		{
			string inputName = GameObject.Find ("UsernamePage/UsernameInput").GetComponent<UIInput>().value;
			// Buttons are identified by parent and object name, such as "button/OkButton" on the
			// input set or "button_002/OkButton" on the confirm set.
			string name = uiObj.transform.parent.name + "/" + uiObj.name;
			if(_usernamePageState == IntroStage.UsernamePageState.Input)
			{
				if(name == "button/OkButton")
				{
					// OK on the input set only checks the name and moves to Confirm. OK on the
					// confirm set sends the current input text for registration.
					if(CheckUserName (inputName) == true)
						SetUsernamePageState(IntroStage.UsernamePageState.Confirm);
				}
			}
			else
			{
				if(name == "button_002/OkButton")
				{
					Pj1.RequestWww("username_register", Protocol.UsernameRegister.MakeInput(inputName), true);
				}
				else if(name == "button_002/CancleButton")
				{
					SetUsernamePageState(IntroStage.UsernamePageState.Input);
				}
			}
		}

		// The quit box passes "ok" as its second custom data, which OnQuitPopup needs in order to
		// quit.
		if(IsActive() == true)
		{
			switch ((uiObj).name)
			{
				case "Bn_AppQuit" :
					{
						CommonUi._basicMsgBox.Activate(OnQuitPopup, 900, null, null, "ok");
						break;
					}
			}
		}
	}

	
	void SetUsernamePageState(IntroStage.UsernamePageState newState)
	{
		// The two object sets are swapped. The input is disabled during Confirm, so the name read
		// when confirm OK is clicked cannot be edited after CheckUserName accepted it.
		if(newState == IntroStage.UsernamePageState.Input)
		{
			_usernamePageGo.transform.Find("Anchor/title").gameObject.SetActive(true);
			_usernamePageGo.transform.Find("Anchor/button").gameObject.SetActive(true);
			_usernamePageGo.transform.Find("Anchor/PagePanel/UsernamePage/description").gameObject.SetActive(true);
			GameObject.Find ("UsernamePage/UsernameInput").GetComponent<UIInput>().enabled = true;
			
			_usernamePageGo.transform.Find("Anchor/title_002").gameObject.SetActive(false);
			_usernamePageGo.transform.Find("Anchor/button_002").gameObject.SetActive(false);
			_usernamePageGo.transform.Find("Anchor/PagePanel/UsernamePage/description_002").gameObject.SetActive(false);
			
			_usernamePageState = IntroStage.UsernamePageState.Input;
		}
		else if(newState == IntroStage.UsernamePageState.Confirm)
		{
			_usernamePageGo.transform.Find("Anchor/title").gameObject.SetActive(false);
			_usernamePageGo.transform.Find("Anchor/button").gameObject.SetActive(false);
			_usernamePageGo.transform.Find("Anchor/PagePanel/UsernamePage/description").gameObject.SetActive(false);
			GameObject.Find ("UsernamePage/UsernameInput").GetComponent<UIInput>().enabled = false;
			
			_usernamePageGo.transform.Find("Anchor/title_002").gameObject.SetActive(true);
			_usernamePageGo.transform.Find("Anchor/button_002").gameObject.SetActive(true);
			_usernamePageGo.transform.Find("Anchor/PagePanel/UsernamePage/description_002").gameObject.SetActive(true);
			
			
			_usernamePageState = IntroStage.UsernamePageState.Confirm;
		}
		else
			Util.Assert(false);
	}

	static bool CheckUserName(string username)
	{
		// Sums character weights and returns false at the first disallowed character, with a
		// message chosen by locale or language, before any length check. For example, "ab12" gives
		// 4 and passes, "가" gives 2 and fails the minimum, and an empty name gives 0 and fails
		// with message 82.
		int byteSize = 0;
		foreach(Char c in username.ToCharArray())
		{
			UnicodeCategory uc = Char.GetUnicodeCategory(c);
			switch (uc)
			{
				case UnicodeCategory.UppercaseLetter :		// 영어 대문자
				case UnicodeCategory.LowercaseLetter :		// 영어 소문자
				case UnicodeCategory.DecimalDigitNumber :	// 수(0 ~ 9)
					byteSize += 1;
					break;
				default :
					// Accepted non-Latin ranges depend on server locale. Global and DEV accept
					// CJK, kana and Hangul. Asia and China accept only the CJK ranges, Japan
					// accepts kana and CJK, and other servers accept only Hangul syllables.
					switch(Util._serverLocale) {
						case Util.Server.Global:
						case Util.Server.DEV:
						{
							if( (GlobalLanguageUnicode._ChinaJapanKorea_Unicode_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_End) ||
								(GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_End) )
							{
								Util.Assert(uc == UnicodeCategory.OtherLetter);
								byteSize += 2;
							}
							else if( (GlobalLanguageUnicode._Japan_Unicode_Hira_Begin <= c && c <= GlobalLanguageUnicode._Japan_Unicode_Hira_End) ||
								 (GlobalLanguageUnicode._Japan_Unicode_Kata_Begin <= c && c <= GlobalLanguageUnicode._Japan_Unicode_Kata_End) ||
								 (GlobalLanguageUnicode._ChinaJapanKorea_Unicode_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_End) ||
								 (GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_End) )
							{
								Util.Assert(uc == UnicodeCategory.OtherLetter);
								byteSize += 2;
							}
							else
							{
								if(Hangul._Hangul_Syllables_Begin <= c && c <= Hangul._Hangul_Syllables_End)
								{
									Util.Assert(uc == UnicodeCategory.OtherLetter);
									byteSize += 2;
								}
								else
								{
									if(Pj1._languageCode == OptionConfig.kLanguageTextCodeString[0])
									{
										CommonUi._basicMsgBox.Activate(null, 81);
									}
									else if(Pj1._languageCode == OptionConfig.kLanguageTextCodeString[1] ||
											Pj1._languageCode == OptionConfig.kLanguageTextCodeString[2])
									{
										CommonUi._basicMsgBox.Activate(null, 117);
									}
									else if(Pj1._languageCode == OptionConfig.kLanguageTextCodeString[4])
									{
										CommonUi._basicMsgBox.Activate(null, 118);
									}
									else
									{
										CommonUi._basicMsgBox.Activate(null, 99);
									}
									return false;
								}
							}
							break;
						}
						case Util.Server.Asia:
						case Util.Server.China:
						{
							if( (GlobalLanguageUnicode._ChinaJapanKorea_Unicode_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_End) ||
								(GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_End) )
							{
								Util.Assert(uc == UnicodeCategory.OtherLetter);
								byteSize += 2;
							}
							else
							{
								CommonUi._basicMsgBox.Activate(null, 117);
								return false;
							}
							break;
						}
						case Util.Server.Japan:
						{
							if( (GlobalLanguageUnicode._Japan_Unicode_Hira_Begin <= c && c <= GlobalLanguageUnicode._Japan_Unicode_Hira_End) ||
							 	(GlobalLanguageUnicode._Japan_Unicode_Kata_Begin <= c && c <= GlobalLanguageUnicode._Japan_Unicode_Kata_End) ||
							 	(GlobalLanguageUnicode._ChinaJapanKorea_Unicode_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_End) ||
							 	(GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_Begin <= c && c <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_End) )
							{
								Util.Assert(uc == UnicodeCategory.OtherLetter);
								byteSize += 2;
							}
							else
							{
								CommonUi._basicMsgBox.Activate(null, 118);
								return false;
							}
							break;
						}
						default:
						{
							if(Hangul._Hangul_Syllables_Begin <= c && c <= Hangul._Hangul_Syllables_End)
							{
								Util.Assert(uc == UnicodeCategory.OtherLetter);
								byteSize += 2;
							}
							else
							{
								CommonUi._basicMsgBox.Activate(null, 81);
								return false;
							}
							break;
						}
					}
					break;
			}
		}
		
		if(byteSize < kUsernameMinByte || byteSize > kUsernameMaxByte)
		{
			CommonUi._basicMsgBox.Activate(null, 82);
			return false;
		}
		
		// Prohibited words are checked only after the weight falls within 4 to 16.
		if(ProhibitedWords.IsContainsProhibitedWords(username))
		{
			CommonUi._basicMsgBox.Activate(null, 97);
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The app quits only for the "ok" quit box when Button02 is pressed. Any other button just
	/// closes it.
	/// </summary>
	public void OnQuitPopup(BasicMsgBox.Button button, System.Object customData01, System.Object customData02)
	{
		string msgType = customData02 as string;
		if(msgType == "ok")
		{
			if(button == BasicMsgBox.Button.Button02)
			{
				Util.ApplicationQuit();
			}
		}
	}
}
