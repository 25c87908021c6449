/*
 * Drives a settings screen that has a game-options tab and an account tab, plus a separate
 * coupon-entry popup. Init builds both UI pages once, finds their widgets and hooks the callbacks.
 * Activate must run after Init: it registers the click and game-event handlers, reloads every
 * setting from OptionConfig and pushes it into the widgets. Each SetX helper updates its field,
 * its button look and OptionConfig together. Slider changes are only flagged in the callbacks and
 * applied in Update. Language, server and logout choices go through a confirm box and come back in
 * OnResultMsgBox, keyed by a string.
 */
using UnityEngine;
using System.Xml;
using System;

public class OptionPopupPage
{


        /// <summary>
        /// Root of the option page; Init creates it, and Uninit destroys it and sets it to null.
        /// </summary>
        GameObject _pageUi;
        Transform _couponPageTr;

        /// <summary>
        /// Raw coupon text field; its onChange and onSubmit drive the filtered, grouped display in
        /// _couponUIShowingLabel.
        /// </summary>
        UIInput _couponUIInput;
        /// <summary>
        /// Shows the coupon code in groups of four, or the "coupon_label" text when nothing valid
        /// has been typed.
        /// </summary>
        UILabel _couponUIShowingLabel;


        /// <summary>
        /// True between Activate and Deactivate; OnGameEvent ignores events while false, and Uninit
        /// only unregisters handlers when it is true.
        /// </summary>
        bool _isActive = false;

        /// <summary>
        /// Tab flags written by SetGameOption and SetAccount; OnClick sets them as a pair so only
        /// one tab shows at a time.
        /// </summary>
        bool _isActiveGameOption = true;
        bool _isActiveAccount = false;

        /// <summary>
        /// Holds 1 or 2 from the graphic toggle; only those two values get a sprite and label in
        /// SetGraphic.
        /// </summary>
        int _graphicIndex;
        int _frameRate;
        bool _isPushAlarm;
        bool _isVibAlarm;
        bool _isCameraAction;
        bool _isBattleEffect;
        GameObject _gameOptionOnBtn;
        GameObject _gameOptionOffBtn;
        GameObject _accountOnBtn;
        GameObject _accountOffBtn;
        GameObject _gameOptionTab;
        Transform _accountTabTr;

        GameObject _graphicBtnObject;    
        UISprite _graphicBtnSprite;
        UILabel _graphicBtnLabel;
        
        GameObject _pushAlarmBtnObject;
        UISprite _pushAlarmBtnSprite;
        UILabel _pushAlarmBtnLabel;
    
        GameObject _vibAlarmBtnObject;
        UISprite _vibAlarmBtnSprite;
        UILabel _vibAlarmBtnLabel;

        GameObject _cameraBtnObject;
        UISprite _cameraBtnSprite;
        UILabel _cameraBtnLabel;

        GameObject _battleBtnObject;
        UISprite _battleBtnSprite;
        UILabel _battleBtnLabel;

        GameObject _openSrcLicenseBtn;
        GameObject _provisionBtn;

        /// <summary>
        /// BGM slider objects; the listener and the progress bar's drag-finished callback only
        /// raise _changeBGMVolume, and Update applies the value.
        /// </summary>
        GameObject _bgmSliderGo;
        UISlider _bgmSlider;
        UIEventListener _bgmSliderEventListener;
        /// <summary>
        /// Set from input callbacks and cleared in Update, so at most one rounding and save happens
        /// per frame.
        /// </summary>
        bool _changeBGMVolume;

        GameObject _soundSliderGo;
        UISlider _soundSlider;
        UIEventListener _soundSliderEventListener;
        bool _changeSoundVolume;

        UIPopupList _LanguagePopupList;
        /// <summary>
        /// Index into both the language popup items and OptionConfig.kLanguageTextCodeString; Init
        /// relies on the two lists sharing the same order.
        /// </summary>
        int _currentLanguageIndex;
        /// <summary>
        /// False until the first OnLanguageChange call, which is then swallowed without prompting.
        /// </summary>
        bool _firstlanguagePopup = false;
        /// <summary>
        /// Language index waiting for confirmation; -1 means no change is pending, and
        /// OnResultMsgBox only applies the change when it is not -1.
        /// </summary>
        int _changeLanguageIndex = -1;

        UIPopupList _ServerPopupList;
        int _currentServerIndex;
        bool _firstServerPopup = false;
        /// <summary>
        /// Starts true; Activate sets it false when it preselects the current server, so
        /// OnServerChange swallows the next call and sets it back to true.
        /// </summary>
        bool _blockServerPopup = true;
        /// <summary>
        /// Server item index waiting for confirmation, with -1 meaning nothing is pending.
        /// </summary>
        int _changeServerIndex = -1;

        bool _isExit = false;


        public bool IsActive() { return _isActive; }

        /// <summary>
        /// Builds both pages and caches their widgets. It must run once before Activate, because
        /// Activate, OnClick and the setters use these fields without null checks.
        /// </summary>
        public void Init()
        {
                // The option page starts hidden; Activate is what shows it.
                _pageUi = Util.AddUiPage((int)GameMgr.UiPage.Option, "UiPage/UI_Option", true, true, true, true);
                _pageUi.SetActive(false);

                // The coupon popup is a separate UI page, kept as a transform and toggled against
                // the option page's "Anchor/Option" node in OnClick.
                _couponPageTr = Util.AddUiPage((int)GameMgr.UiPage.CouponPopup, "UiPage/UI_Coupon", true, true, true, true).transform;

                // Any edit reformats the display label, and submit writes the filtered text back
                // into the input.
                _couponUIInput = _couponPageTr.Find("Anchor/PagePanel/CouponPage/CouponNumInput").GetComponent<UIInput>();
                _couponUIInput.onChange.Add(new EventDelegate(OnChange_Coupon));
                _couponUIInput.onSubmit.Add(new EventDelegate(OnSubmit_Coupon));

                _couponUIShowingLabel = _couponPageTr.Find("Anchor/PagePanel/CouponPage/CouponNumLabel/Label").GetComponent<UILabel>();
                _couponUIShowingLabel.text = HtUILabelTextUtil.GetText("coupon_label");

                UILabel _coupondescriptionLabel = _couponPageTr.Find("Anchor/PagePanel/CouponPage/description_002").GetComponent<UILabel>();
                // Four localized guide lines are joined with newlines into one description label.
                _coupondescriptionLabel.text = string.Format("{0}\n{1}\n{2}\n{3}",
                    HtUILabelTextUtil.GetText("coupon_guide_1"),
                    HtUILabelTextUtil.GetText("coupon_guide_2"),
                    HtUILabelTextUtil.GetText("coupon_guide_3"),
                    HtUILabelTextUtil.GetText("coupon_guide_4"));

                // Hidden right after setup; Activate and Deactivate also hide it, and only the
                // Bn_CouponPopup click shows it.
                _couponPageTr.gameObject.SetActive(false);

                Transform trUiObj = _pageUi.transform;

                // Each tab has an On and an Off button object; SetGameOption and SetAccount show
                // exactly one of each pair.
                _gameOptionOnBtn = trUiObj.FindChild("Anchor/Option/Tab_Menu_Bn/Bn_Option_On").gameObject;
                _gameOptionOffBtn = trUiObj.FindChild("Anchor/Option/Tab_Menu_Bn/Bn_Option_OFF").gameObject;

                _accountOnBtn = trUiObj.FindChild("Anchor/Option/Tab_Menu_Bn/Bn_Account_On").gameObject;
                _accountOffBtn = trUiObj.FindChild("Anchor/Option/Tab_Menu_Bn/Bn_Account_OFF").gameObject;

                _gameOptionTab = trUiObj.FindChild("Anchor/Option/Tab_Option").gameObject;
                _accountTabTr = trUiObj.FindChild("Anchor/Option/Tab_Account");

                #region 게임 옵션 Ui 
                // Each toggle caches its clickable object, the box sprite that switches between
                // the on and normal sprites, and the ON/OFF label.
                _graphicBtnObject = trUiObj.FindChild("Anchor/Option/Tab_Option/Game_Graphic/GraphicBtn").gameObject;
                _graphicBtnSprite = trUiObj.FindChild("Anchor/Option/Tab_Option/Game_Graphic/GraphicBtn/Sprite_box").GetComponent(typeof(UISprite)) as UISprite;
                _graphicBtnLabel = trUiObj.FindChild("Anchor/Option/Tab_Option/Game_Graphic/GraphicBtn/Label").GetComponent(typeof(UILabel)) as UILabel;

                _pushAlarmBtnObject = trUiObj.FindChild("Anchor/Option/Tab_Option/Push_Alarm/PushAlarmBtn").gameObject;
                _pushAlarmBtnSprite = trUiObj.FindChild("Anchor/Option/Tab_Option/Push_Alarm/PushAlarmBtn/Sprite_box").GetComponent(typeof(UISprite)) as UISprite;
                _pushAlarmBtnLabel = trUiObj.FindChild("Anchor/Option/Tab_Option/Push_Alarm/PushAlarmBtn/Label").GetComponent(typeof(UILabel)) as UILabel;

                _vibAlarmBtnObject = trUiObj.FindChild("Anchor/Option/Tab_Option/Vib_Alarm/VibAlarmBtn").gameObject;
                _vibAlarmBtnSprite = trUiObj.FindChild("Anchor/Option/Tab_Option/Vib_Alarm/VibAlarmBtn/Sprite_box").GetComponent(typeof(UISprite)) as UISprite;
                _vibAlarmBtnLabel = trUiObj.FindChild("Anchor/Option/Tab_Option/Vib_Alarm/VibAlarmBtn/Label").GetComponent(typeof(UILabel)) as UILabel;

                _cameraBtnObject = trUiObj.Find("Anchor/Option/Tab_Option/Game_Camera/CameraBtn").gameObject;
                _cameraBtnSprite = trUiObj.Find("Anchor/Option/Tab_Option/Game_Camera/CameraBtn/Sprite_box").GetComponent(typeof(UISprite)) as UISprite;
                _cameraBtnLabel = trUiObj.Find("Anchor/Option/Tab_Option/Game_Camera/CameraBtn/Label").GetComponent(typeof(UILabel)) as UILabel;

                _battleBtnObject = trUiObj.Find("Anchor/Option/Tab_Option/Game_Effect/BattleBtn").gameObject;
                _battleBtnSprite = trUiObj.Find("Anchor/Option/Tab_Option/Game_Effect/BattleBtn/Sprite_box").GetComponent(typeof(UISprite)) as UISprite;
                _battleBtnLabel = trUiObj.Find("Anchor/Option/Tab_Option/Game_Effect/BattleBtn/Label").GetComponent(typeof(UILabel)) as UILabel;
                #endregion


                // For the two Chinese language codes, the open-source license and provision
                // buttons are hidden.
                _openSrcLicenseBtn = _accountTabTr.FindChild("Sound_Effect/Bn_OpenSrcLicense").gameObject;
                _provisionBtn = _accountTabTr.FindChild("Sound_Effect/Bn_Provision").gameObject;
                if (Pj1._languageCode == "zh-cn" || Pj1._languageCode == "zh-tw")
                {
                        _openSrcLicenseBtn.SetActive(false);
                        _provisionBtn.SetActive(false);
                }

                // On the Review server the coupon entry on the account tab is hidden, but only
                // when that child exists.
                if (Pj1._server == Pj1.Server.Review && _accountTabTr.Find("coupon") != null)
                {
                        _accountTabTr.Find("coupon").gameObject.SetActive(false);
                }

                // 아이폰인데 토큰이 없으면 진동을 토글하지 못하도록 한다 
                if (Application.platform == RuntimePlatform.IPhonePlayer && Util.GetIphonePlatform() == string.Empty)
                {
                        trUiObj.FindChild("Anchor/Option/Tab_Option/Vib_Alarm").gameObject.SetActive(false);
                }


				// The BGM slider path is resolved from _pageUi.transform, which is the same
				// transform as trUiObj.
				_bgmSliderGo = _pageUi.transform.FindChild("Anchor/Option/Tab_Option/Sound_Bgm/Slider").gameObject;
                _bgmSlider = _bgmSliderGo.GetComponent<UISlider>();
                _bgmSliderEventListener = UIEventListener.Get(_bgmSliderGo);
                // onSelect fires with state true and false; only true raises the flag in
                // OnBGMSelect.
                _bgmSliderEventListener.onSelect += OnBGMSelect;
                UIProgressBar bgmProgressBar = _bgmSliderGo.GetComponent<UIProgressBar>();
                // Assigned with "=", so this replaces any drag-finished callback already on the
                // progress bar instead of adding to it.
                bgmProgressBar.onDragFinished = OnBGMDrag;

                _soundSliderGo = trUiObj.FindChild("Anchor/Option/Tab_Option/Sound_Effect/Slider").gameObject;
                _soundSlider = _soundSliderGo.GetComponent<UISlider>();
                _soundSliderEventListener = UIEventListener.Get(_soundSliderGo);
                _soundSliderEventListener.onSelect += OnSoundSelect;
                UIProgressBar soundProgressBar = _soundSliderGo.GetComponent<UIProgressBar>();
                soundProgressBar.onDragFinished = OnSoundDrag;

                // The language popup's font is replaced with a font loaded from the bundle.
                _LanguagePopupList = trUiObj.FindChild("Anchor/Option/Tab_Option/Languege_Select/Popup Menu").GetComponent(typeof(UIPopupList)) as UIPopupList;
                _LanguagePopupList.onChange.Add(new EventDelegate(OnLanguageChange));
                // Loaded with typeof(Font) and cast with "as", so a missing asset gives a null
                // font rather than an exception.
                _LanguagePopupList.trueTypeFont = ResourcesBundle.Load("CustomFont/SourceHanSans-Bold_All", typeof(Font)) as Font;

                _ServerPopupList = trUiObj.FindChild("Anchor/Option/Tab_Option/Server_Select/Popup Menu").GetComponent(typeof(UIPopupList)) as UIPopupList;
                _ServerPopupList.onChange.Add(new EventDelegate(OnServerChange));

                // Selects the popup item at the same index as the current language code and writes
                // it into the visible label. If no code matches, _currentLanguageIndex stays 0 and
                // the popup value is left unchanged.
                for (int i = 0; i < OptionConfig.kLanguageTextCodeString.Length; i++)
                {
                        if (OptionConfig.kLanguageTextCodeString[i] == Pj1._languageCode)
                        {
                                _currentLanguageIndex = i;

                                _LanguagePopupList.value = _LanguagePopupList.items[i];
                                ((_LanguagePopupList.transform.FindChild("Label")).GetComponent(typeof(UILabel)) as UILabel).text = _LanguagePopupList.value;
                                break;
                        }
                }

                ((_accountTabTr.FindChild("Sound_Effect/Label_BuildNo")).GetComponent(typeof(UILabel)) as UILabel).text = "BuildNo " + Version.GetBuildTime();
        }

        /// <summary>
        /// Tears down both pages, and is safe to call twice because each reference is checked and
        /// cleared.
        /// </summary>
        public void Uninit()
        {
                // Handlers are registered only while active, so they are removed only in that
                // case.
                if (_isActive)
                {
                        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
                        Pj1._gameMgr.UnregisterGameEventHandler(this);
                }

                if (_pageUi != null)
                {
                        GameObject.Destroy(_pageUi);
                        _pageUi = null;
                }

                // The coupon references are cleared whether or not the page existed, so later null
                // checks see a consistent state.
                if (_couponPageTr != null)
                        GameObject.Destroy(_couponPageTr.gameObject);
                _couponPageTr = null;
                _couponUIInput = null;
                _couponUIShowingLabel = null;
        }

        /// <summary>
        /// Shows the page and refreshes every widget from stored settings. Init must have run
        /// first.
        /// </summary>
        public void Activate()
        {
                _isActive = true;

                // Click and game-event handlers are tied to this instance; Deactivate and Uninit
                // remove them with the same key.
                Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
                Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);

                _pageUi.SetActive(true);
                _couponPageTr.gameObject.SetActive(false);
                Transform trUiObj = _pageUi.transform;

                // Rebuilds the login-platform buttons from locally saved data before the account
                // tab is shown.
                ActivateAccountUI();


                // cs code
                Transform t = _accountTabTr.FindChild("Sound_Effect/Label_CScode");
                // The CS code label is forced visible and filled from the user data on every
                // activation.
                t.gameObject.SetActive(true);
                t.GetComponent<UILabel>().text = string.Format("CS code : {0}", GameData._userData._userCSCode);


                //ON/OFF버튼 누를 시 PopupMenu(BoxCollider)가 Disable되어 서버 변경되지 않도록 OFF
                if (BuildConfig._isQA)
                {
                        // In the QA, Review and server-0 cases, disabling the BoxCollider blocks
                        // taps on the server popup, the label shows a fixed tag, and the label and
                        // sprite are greyed to 0.3 RGB.
                        _ServerPopupList.GetComponent<BoxCollider>().enabled = false;
                        (_ServerPopupList.transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel).text = "QA";
                        (_ServerPopupList.transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel).color = new Color(0.3f, 0.3f, 0.3f);
                        (_ServerPopupList.transform.FindChild("Sprite").GetComponent(typeof(UISprite)) as UISprite).color = new Color(0.3f, 0.3f, 0.3f);
                }
                else if (Pj1._server == Pj1.Server.Review)
                {
                        _ServerPopupList.GetComponent<BoxCollider>().enabled = false;
                        (_ServerPopupList.transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel).text = "REVIEW";
                        (_ServerPopupList.transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel).color = new Color(0.3f, 0.3f, 0.3f);
                        (_ServerPopupList.transform.FindChild("Sprite").GetComponent(typeof(UISprite)) as UISprite).color = new Color(0.3f, 0.3f, 0.3f);
                }
                else if ((int)Pj1._server == 0)
                {
                        _ServerPopupList.GetComponent<BoxCollider>().enabled = false;
                        (_ServerPopupList.transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel).text = "DEV";
                        (_ServerPopupList.transform.FindChild("Label").GetComponent(typeof(UILabel)) as UILabel).color = new Color(0.3f, 0.3f, 0.3f);
                        (_ServerPopupList.transform.FindChild("Sprite").GetComponent(typeof(UISprite)) as UISprite).color = new Color(0.3f, 0.3f, 0.3f);
                }
                else
                {
                        // On other servers the item whose text equals Util._serverLocale is
                        // preselected. With no match, _blockServerPopup stays true and
                        // _currentServerIndex keeps its previous value.
                        for (int i = 0; i < _ServerPopupList.items.Count; i++)
                        {
                                if (_ServerPopupList.items[i] == Util._serverLocale.ToString())
                                {
                                        // Setting the value on the next line can raise onChange;
                                        // clearing the block first lets OnServerChange absorb that
                                        // call instead of opening a confirm box.
                                        _blockServerPopup = false;
                                        _currentServerIndex = i;

                                        _ServerPopupList.value = _ServerPopupList.items[i];
                                        ((_ServerPopupList.transform.FindChild("Label")).GetComponent(typeof(UILabel)) as UILabel).text = _ServerPopupList.value;
                                        break;
                                }
                        }
                }


                // The game-option tab is the default each time the page opens.
                SetGameOption(true);
                SetAccount(false);

                // Each setter below also writes its value back to OptionConfig, so opening the
                // page re-saves the stored settings unchanged.
                SetGraphic(OptionConfig.GetGraphicIndex());
                SetFrame(OptionConfig.GetFrameRate());
                SetPushAlarm(OptionConfig.GetPushAlarm());
                SetVibAlarm(OptionConfig.GetVibrate());

                SetBGMVolume(OptionConfig.GetBGMVolume());
                SetSoundVolume(OptionConfig.GetSoundVolume());
                SetCameraAction(OptionConfig.GetCameraAction());
                SetBattleEffect(OptionConfig.GetBattleEffect());

                // The tutorial tip and quit buttons are hidden while this page is open, and
                // Deactivate restores them.
                if (Pj1._tutorialMgr != null)
                {
                        Pj1._tutorialMgr.GetTutorialUi().SetTipBtnVisible(false);
                        Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible(false);
                }
        }

        /// <summary>
        /// Hides every login button and the message label, then shows only the one that matches the
        /// saved platform code. An unknown or empty code leaves all of them hidden.
        /// </summary>
        private void ActivateAccountUI()
        {
                _accountTabTr.Find("Hive/Bn_Hive_Login").gameObject.SetActive(false);
                _accountTabTr.Find("Hive/Bn_Google_Login").gameObject.SetActive(false);
                _accountTabTr.Find("Hive/Bn_Facebook_Login").gameObject.SetActive(false);
                _accountTabTr.Find("Hive/Bn_guest_Login").gameObject.SetActive(false);
                _accountTabTr.Find("Hive/Label_message").gameObject.SetActive(false);

                // 마지막으로 사용한 로그인플랫폼
                string lastLoginedPlatForm = HtLocalLoginData.LoadLastLoginedPlatform();

                // Code "1" shows the guest button with its message, "2" shows Facebook with the
                // saved name, and "3" shows Google with the saved email. The login callbacks below
                // send the same "2" and "3" codes to the server.
                switch (lastLoginedPlatForm)
                {
                        case "1":
                                _accountTabTr.Find("Hive/Bn_guest_Login").gameObject.SetActive(true);
                                _accountTabTr.Find("Hive/Label_message").gameObject.SetActive(true);
                                break;

                        case "2":
                                _accountTabTr.Find("Hive/Bn_Facebook_Login").gameObject.SetActive(true);
                                _accountTabTr.Find("Hive/Bn_Facebook_Login/Label").GetComponent<UILabel>().text = VELSABEX.FacebookLogin._name;
                                break;

                        case "3":
                                string strEmail = HtLocalLoginData.LoadGoogleEmail();

                                // A null email becomes an empty string so the label is blanked
                                // instead of receiving null.
                                if (strEmail == null)
                                {
                                        strEmail = string.Empty;
                                }

                                _accountTabTr.Find("Hive/Bn_Google_Login").gameObject.SetActive(true);
                                _accountTabTr.Find("Hive/Bn_Google_Login/Label").GetComponent<UILabel>().text = strEmail;
                                break;
                }
        }

        /// <summary>
        /// Hides both pages and removes the handlers. OnGameEvent also checks _isActive, in case an
        /// event arrives in between.
        /// </summary>
        public void Deactivate()
        {
                _isActive = false;

                Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
                Pj1._gameMgr.UnregisterGameEventHandler(this);

                _pageUi.SetActive(false);
                _couponPageTr.gameObject.SetActive(false);

                // The tip button comes back unconditionally. The quit button comes back only when
                // TutorialGlobalData._dungeonBackBtnDisable is set.
                if (Pj1._tutorialMgr != null)
                {
                        Pj1._tutorialMgr.GetTutorialUi().SetTipBtnVisible(true);

                        if (TutorialGlobalData._dungeonBackBtnDisable)
                        {
                                Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible(true);
                        }
                }
        }


        /// <summary>
        /// Applies the slider changes flagged by the input callbacks, one pass per frame.
        /// </summary>
        public void Update()
        {
                if (_changeBGMVolume)
                {
                        _changeBGMVolume = false;

                        // Snaps the slider to tenths with round-half-up. For example, 0.46 gives
                        // 4.6, truncated to 4 with remainder 0.6, which rounds up to 5, so 0.5 is
                        // set. An input of 0.44 gives 0.4.
                        float temp = _bgmSlider.value * 10.0f;
                        int intTemp = (int)temp;
                        float t = temp - intTemp;
                        if (t >= 0.5f) intTemp += 1;

                        SetBGMVolume(intTemp * 0.1f);
                }

                if (_changeSoundVolume)
                {
                        _changeSoundVolume = false;

                        // Same tenth rounding as BGM; SetSoundVolume then moves the slider to the
                        // snapped value and saves it.
                        float temp = _soundSlider.value * 10.0f;
                        int intTemp = (int)temp;
                        float t = temp - intTemp;
                        if (t >= 0.5f) intTemp += 1;

                        SetSoundVolume(intTemp * 0.1f);

                        // A sample clip plays after each effect-volume change, so the new level
                        // can be heard right away.
                        Pj1._soundMgr.AddSound("mlv_satisfied_woman_2_ver2", false);          
                }

                if (_isExit)
                {
                        _isExit = false;
                }
        }

        /// <summary>
        /// Dispatches on the clicked object's name, so widget names in the UI prefab must match
        /// these case labels exactly.
        /// </summary>
        public void OnClick(GameObject uiObj)
        {
                switch (uiObj.name)
                {
                        case "Bn_Option_OFF":
                                SetGameOption(true);
                                SetAccount(false);
                                break;

                        // Toggles read the current value from OptionConfig rather than from this
                        // class's fields. The graphic toggle maps 1 to 2, and any other stored
                        // value to 1.
                        case "GraphicBtn":
                                int t = OptionConfig.GetGraphicIndex();
                                if (t == 1)
                                {
                                        SetGraphic(2);
                                }
                                else
                                {
                                        SetGraphic(1);
                                }
                                break;

                        // A stored 30 becomes 60, and any other value becomes 30. SetFrame saves
                        // the result but changes no widget.
                        case "FrameBtn":
                                int fr = OptionConfig.GetFrameRate();
                                if (fr == 30)
                                {
                                        SetFrame(60);
                                }
                                else
                                {
                                        SetFrame(30);
                                }
                                break;

                        case "PushAlarmBtn":
                                bool alarmFlag = OptionConfig.GetPushAlarm();

                                if (alarmFlag == true)
                                {
                                        SetPushAlarm(false);
                                }
                                else
                                {
                                        SetPushAlarm(true);
                                }
                                break;

                        case "VibAlarmBtn":
                                bool vibFlag = OptionConfig.GetVibrate();

                                if (vibFlag == true)
                                {
                                        SetVibAlarm(false);
                                }
                                else
                                {
                                        SetVibAlarm(true);
                                }
                                break;

                        case "CameraBtn":
                                bool cameraAction = OptionConfig.GetCameraAction();

                                if (cameraAction == true)
                                {
                                        SetCameraAction(false);
                                }
                                else
                                {
                                        SetCameraAction(true);
                                }
                                break;

                        case "BattleBtn":
                                bool battleEffect = OptionConfig.GetBattleEffect();

                                if (battleEffect == true)
                                {
                                        SetBattleEffect(false);
                                }
                                else
                                {
                                        SetBattleEffect(true);
                                }
                                break;

                        // Switches from the option panel to the coupon popup and clears any
                        // previous input.
                        case "Bn_CouponPopup":
                                _pageUi.transform.FindChild("Anchor/Option").gameObject.SetActive(false);
                                _couponPageTr.gameObject.SetActive(true);
								_couponUIInput.value = string.Empty;
                                break;

                        case "Bn_numPaste":
                                // A temporary TextEditor is used to read the clipboard; the input
                                // is replaced only when the pasted text is non-empty.
                                TextEditor t2 = new TextEditor();
                                t2.Paste();
                                if ((t2.content.text != null) && (t2.content.text.Length > 0))
                                {
                                        _couponUIInput.value = t2.content.text;
                                }
                                break;

                        // The server request is sent only for a filtered code of exactly 16
                        // letters and digits; anything shorter shows the "coupon_text_limit"
                        // message box instead.
                        case "Bn_ConfirmCoupon":
                                // Refreshes the grouped display first, so it matches the code
                                // being checked.
                                OnChange_Coupon();
                                string t3 = FilterCouponStr(_couponUIInput.value);
                                if (IsValidCouponStr(t3))
                                {
                                        // The result comes back as CouponUseOutput in OnGameEvent,
                                        // which shows a message for each known result string.
                                        Pj1.RequestWww("coupon_use", Protocol.CouponUse.MakeInput(t3), true);
                                }
                                else
                                {
                                        Util.MsgBox(HtUILabelTextUtil.GetText("coupon_text_limit"), null, Util.MsgBoxBtnType.OK);
                                }
                                break;

                        // Reverses Bn_CouponPopup by showing the option panel again and hiding the
                        // coupon page.
                        case "Bn_CloseCouponPopup":
                                _pageUi.transform.FindChild("Anchor/Option").gameObject.SetActive(true);
                                _couponPageTr.gameObject.SetActive(false);
                                break;

                        case "Bn_Account_OFF":
                                SetAccount(true);
                                SetGameOption(false);
                                break;

                        // The result arrives in OnGoogleLoginResult or OnFacebookLoginResult,
                        // which ask the server to switch the account platform.
                        case "GoogleLoginButton":
                                VELSABEX.GoogleLogin.Login(OnGoogleLoginResult, null);
                                break;

                        case "FacebookLoginButton":
                                VELSABEX.FacebookLogin.Login(OnFacebookLoginResult, null);
                                break;

                        // Only opens a confirm box; the logout itself runs in OnResultMsgBox when
                        // the "LogoutOk" key comes back with Button02.
                        case "Bn_LogOut":
                                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 602, null, null, "LogoutOk", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                break;

                        case "Bn_Comunity":
                                OpenComunity();                                
                                break;

                        case "Bn_Game_Help":
                                OpenGameHelpLink();
                                break;


                        // Each legal button opens a fixed page in the external browser.
                        case "Bn_OpenSrcLicense":
                                Application.OpenURL("http://legal-pages.example/page_003.html");
                                break;

                        case "Bn_Provision":
                                Application.OpenURL("http://legal-pages.example/page_001.html");
                                break;

                        case "Bn_PrivacyProvision":
                                // The privacy page depends on whether the language code equals the
                                // Korean entry of kLanguageTextCodeString.
                                if (Pj1._languageCode == OptionConfig.kLanguageTextCodeString[(int)OptionConfig.LanguageTextCodeStringIdx.ko])
                                {
                                        Application.OpenURL("http://legal-pages.example/page_002.html");
                                }
                                else
                                {
                                        Application.OpenURL("http://legal-pages.example/page_004.html");
                                }
                                break;

                        case "Popup Menu":
                                Transform t4 = _pageUi.transform.FindChild("Anchor/Option/Tab_Option/Languege_Select/Drop-down List");
                                break;

                        // Closing only deactivates; the UI objects stay alive for the next
                        // Activate.
                        case "Bn_Close":
                                Deactivate();
                                break;
                }                
        }


    /// <summary>
    /// Builds a support-inquiry URL from the user sid, CS code, device model, OS name, and
    /// "version:build time", choosing the Korean or global form by language code.
    /// </summary>
    public static void OpenGameHelpLink()
    {
        string url = string.Empty;

        switch (Pj1._languageCode)
        {
                case "ko":
                        url = string.Format("https://game.nanoo.so/historia/inquiry/post?DWbg={0}&DWbh={1}&DWfg={2}&DWfh={3}&DWfi={4}:{5}", GameData._userData._userSid, GameData._userData._userCSCode, 
                                        SystemInfo.deviceModel, SystemInfo.operatingSystem, 
                                        Version.GetCurViewVersion(), Version.GetBuildTime());
                        break;
                default:
                        url = string.Format("https://game.nanoo.so/historiaglobal/inquiry/post?DWfl={0}&DWfm={1}&DWfn={2}&DWfo={3}&DWfp={4}:{5}", GameData._userData._userSid, GameData._userData._userCSCode, 
                                        SystemInfo.deviceModel, SystemInfo.operatingSystem,
                                        Version.GetCurViewVersion(), Version.GetBuildTime());
                        break;
        }

        // Android opens the URL as built. iPhone escapes it first, because values such as the
        // device model or OS string can contain spaces. Other platforms open nothing.
        if (BuildConfig._platform == BuildConfig.Platform.Android)
        {
            Application.OpenURL(url);
        }
        else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
        {
            Application.OpenURL(Uri.EscapeUriString(url));
        }
    }
    
    /// <summary>
    /// The Korean language code opens the Korean community address, and every other code opens the
    /// global one.
    /// </summary>
    public static void OpenComunity()
    {
        switch (Pj1._languageCode)
        {
            case "ko":
                Application.OpenURL(ServerIP._communityAddress);
                break;
            default:
                Application.OpenURL(ServerIP._communityAddressGlobal);
                break;
        }
    }

        /// <summary>
        /// Normalizes raw coupon input. Text starting with the placeholder label counts as empty.
        /// Otherwise the text is upper-cased, stripped of anything that is not a digit or letter,
        /// and cut to 16 characters.
        /// </summary>
        private string FilterCouponStr(string src)
        {
                // This keeps the grouped display text from being read back as a code if it ever
                // ends up in the input.
                if (src.StartsWith(HtUILabelTextUtil.GetText("coupon_label")))
                        return string.Empty;

                string tempFiltered = src.ToUpper();
                // Walks from the end, so Remove(i, 1) only shifts characters already checked. For
                // example, "ab-12 cd" becomes "AB12CD".
                for (int i = tempFiltered.Length - 1; i >= 0; --i)
                {
                        char ch = tempFiltered[i];

                        if ((false == char.IsNumber(ch)) && (false == Util.IsAlphabet(ch)))
                        {
                                tempFiltered = tempFiltered.Remove(i, 1);
                        }
                }

                // Remove(16) keeps the first 16 characters; a 20-character input loses its last
                // four.
                if (tempFiltered.Length > 16)
                {
                        tempFiltered = tempFiltered.Remove(16);
                }

                return tempFiltered;
        }

        /// <summary>
        /// Accepts only strings of exactly 16 characters, each a digit or a letter. Empty input
        /// fails the length check.
        /// </summary>
        private bool IsValidCouponStr(string filteredStr)
        {
                bool bValid = true;

                for (int i = 0; i < filteredStr.Length; ++i)
                {
                        char ch = filteredStr[i];

                        if ((false == char.IsNumber(ch)) && (false == Util.IsAlphabet(ch)))
                        {
                                bValid = false;
                                break;
                        }
                }

                // Length is checked even after the character loop fails, but either failure alone
                // gives false.
                if (filteredStr.Length != 16)
                {
                        bValid = false;
                }

                return bValid;
        }

        /// <summary>
        /// Inserts " - " after every fourth character except the last. "ABCD1234EFGH5678" becomes
        /// "ABCD - 1234 - EFGH - 5678", and "ABCDE" becomes "ABCD - E".
        /// </summary>
        private string ComposeShowingCouponStr(string filteredStr)
        {
                string showingStr = string.Empty;

                // Empty input shows the placeholder label text, which FilterCouponStr also treats
                // as no code.
                if (filteredStr.Length == 0)
                {
                        showingStr = HtUILabelTextUtil.GetText("coupon_label");
                        return showingStr;
                }

                for (int i = 0; i < filteredStr.Length; ++i)
                {
                        showingStr += filteredStr[i];

                        // The i != Length - 1 check stops a trailing separator; "ABCD" stays
                        // "ABCD".
                        if (((i + 1) % 4 == 0) && (i != filteredStr.Length - 1))
                                showingStr += " - ";
                }

                return showingStr;
        }

        /// <summary>
        /// Runs on every edit and recomputes the display from the full raw input, not from the last
        /// keystroke.
        /// </summary>
        private void OnChange_Coupon()
        {
                string filteredStr = FilterCouponStr(_couponUIInput.value);
                string showingStr = ComposeShowingCouponStr(filteredStr);

                _couponUIShowingLabel.text = showingStr;
        }

        /// <summary>
        /// On submit, the display is refreshed and the input itself is replaced with its filtered
        /// form, but only when the two differ.
        /// </summary>
        private void OnSubmit_Coupon()
        {
                OnChange_Coupon();

                string filteredStr = FilterCouponStr(_couponUIInput.value);
                if (filteredStr != _couponUIInput.value)
                {
                        _couponUIInput.value = filteredStr;
                }
        }

        /// <summary>
        /// A failed login does nothing. A successful one asks the server to move the account to
        /// platform code "2" with the Facebook access token.
        /// </summary>
        private void OnFacebookLoginResult(bool success, string callbackData, string additionalData)
        {
                if (success)
                {
                        // The reply arrives as MemberPlatformChangeOutput in OnGameEvent.
                        Pj1.RequestWww("member_platform_change", Protocol.MemberPlatformChange.MakeInput("2", FB.AccessToken), true);
                }
        }

        /// <summary>
        /// Same flow as the Facebook case, but with code "3" and the Google access token.
        /// </summary>
        private void OnGoogleLoginResult(bool success, string callbackData, string additionalData)
        {
                if (success)
                {
                        Pj1.RequestWww("member_platform_change", Protocol.MemberPlatformChange.MakeInput("3", VELSABEX.GoogleLogin.GetAccessToken()), true);
                }
        }

        /// <summary>
        /// Handles server replies for coupon use and platform change, and only while the page is
        /// active.
        /// </summary>
        public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
        {
                // Events that arrive after Deactivate are ignored.
                if (_isActive == false) return false;

                bool isProcessing = false;

                switch (gameEvent)
                {
                        case Pj1.GameEvent.CouponUseOutput:
                                {
                                        // The reply is read as an XmlDocument whose root holds a
                                        // "result" child; the text of that child's first node
                                        // chooses the outcome.
                                        XmlDocument responseXml = eventData as XmlDocument;
                                        XmlNode responseNode = responseXml.DocumentElement;
                                        string result = responseNode["result"].FirstChild.Value;

                                        // Each known result opens a message box with its own
                                        // numeric id; an unknown result shows nothing.
                                        switch (result)
                                        {
                                                case "success":
                                                        CommonUi._basicMsgBox.Activate(null, 144, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                                        break;
                                                case "invalid_coupon":
                                                        CommonUi._basicMsgBox.Activate(null, 140, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                                        break;
                                                case "acquired_coupon":
                                                        CommonUi._basicMsgBox.Activate(null, 141, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                                        break;
                                                case "expired_coupon":
                                                        CommonUi._basicMsgBox.Activate(null, 143, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                                        break;
                                                case "acquired_event":
                                                        CommonUi._basicMsgBox.Activate(null, 142, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                                        break;
                                        }
                                }
                                break;
                        // On success the account buttons are rebuilt from the newly saved platform
                        // data.
                        case Pj1.GameEvent.MemberPlatformChangeOutput:
                                {
                                        XmlDocument responseXml = eventData as XmlDocument;
                                        XmlNode responseNode = responseXml.DocumentElement;
                                        string result = responseNode["result"].FirstChild.Value;

                                        if (result == "success")
                                        {
                                                ActivateAccountUI();
                                        }
                                }
                                break;
                }

                return isProcessing;
        }

        /// <summary>
        /// Shows the tab content and the On button when show is true, and the Off button when it is
        /// false.
        /// </summary>
        private void SetGameOption(bool show)
        {
                _isActiveGameOption = show;
                _gameOptionOnBtn.SetActive(_isActiveGameOption);
                _gameOptionOffBtn.SetActive(!_isActiveGameOption);
                _gameOptionTab.SetActive(_isActiveGameOption);
        }

        /// <summary>
        /// Same pattern for the account tab; callers pair it with the opposite SetGameOption call.
        /// </summary>
        private void SetAccount(bool show)
        {
                _isActiveAccount = show;
                _accountOnBtn.SetActive(_isActiveAccount);
                _accountOffBtn.SetActive(!_isActiveAccount);
                _accountTabTr.gameObject.SetActive(_isActiveAccount);
        }
        
        /// <summary>
        /// Values 1 and 2 pick the on or normal sprite and a label from the UI text table. Any
        /// other value leaves the widget unchanged but is still stored and saved.
        /// </summary>
        private void SetGraphic(int index)
        {
                _graphicIndex = index;

                switch (_graphicIndex)
                {
                        case 1:
                                _graphicBtnSprite.spriteName = "btn_bg_on";
                                _graphicBtnLabel.text = TableData.GetStr("db_text_ui", "option_graphic_1", "text");
                                break;
                        case 2:
                                _graphicBtnSprite.spriteName = "btn_bg_nomal";
                                _graphicBtnLabel.text = TableData.GetStr("db_text_ui", "option_graphic_3", "text");
                                break;
                }

                OptionConfig.SetGraphicSet(_graphicIndex);
        }

        /// <summary>
        /// Stores and saves the frame rate only; no widget on this page shows it.
        /// </summary>
        private void SetFrame(int frame)
        {
                _frameRate = frame;
                OptionConfig.SetFrameRate(_frameRate);
        }

        /// <summary>
        /// Besides updating the button and OptionConfig, this also turns the push service on or off
        /// through the platform plugin on Android or iPhone.
        /// </summary>
        private void SetPushAlarm(bool on)
        {
                _isPushAlarm = on;

                if (on)
                {
                        _pushAlarmBtnSprite.spriteName = "btn_bg_on";
                        _pushAlarmBtnLabel.text = "ON";
                }
                else
                {
                        _pushAlarmBtnSprite.spriteName = "btn_bg_nomal";
                        _pushAlarmBtnLabel.text = "OFF";
                }

                OptionConfig.SetPushAlarm(_isPushAlarm);

                // 라이브옵스 PUSH Alarm Toggle
                if (BuildConfig._platform == BuildConfig.Platform.Android)
                {
                        // Each platform has its own plugin call; other platforms only save the
                        // setting.
                        IgaworksUnityPluginAOS.LiveOps.enableService(_isPushAlarm);
                }
                else if (BuildConfig._platform == BuildConfig.Platform.iPhone)
                {
                        LiveOpsPluginIOS.LiveOpsSetRemotePushEnable(_isPushAlarm);
                }
        }

        private void SetVibAlarm(bool on)
        {
                _isVibAlarm = on;

                if (on)
                {
                        _vibAlarmBtnSprite.spriteName = "btn_bg_on";
                        _vibAlarmBtnLabel.text = "ON";
                }
                else
                {
                        _vibAlarmBtnSprite.spriteName = "btn_bg_nomal";
                        _vibAlarmBtnLabel.text = "OFF";
                }

                OptionConfig.SetVibrate(_isVibAlarm);
        }
        
        /// <summary>
        /// Moves the slider and saves the value as given; rounding to tenths is done by the caller
        /// in Update.
        /// </summary>
        private void SetBGMVolume(float value)
        {
                _bgmSlider.value = value;
                OptionConfig.SetBGMVolume(value);
        }

        private void SetSoundVolume(float value)
        {
                _soundSlider.value = value;
                OptionConfig.SetSoundVolume(value);
        }

        /// <summary>
        /// Same ON/OFF pattern as the alarm toggles: sprite, label, then saved through
        /// OptionConfig.
        /// </summary>
        private void SetCameraAction(bool on)
        {
                _isCameraAction = on;

                if (on == true)
                {
                        _cameraBtnSprite.spriteName = "btn_bg_on";
                        _cameraBtnLabel.text = "ON";
                }
                else
                {
                        _cameraBtnSprite.spriteName = "btn_bg_nomal";
                        _cameraBtnLabel.text = "OFF";
                }
                OptionConfig.SetCameraAction(_isCameraAction);
        }

        /// <summary>
        /// Same ON/OFF pattern, saved as the battle-effect option.
        /// </summary>
        private void SetBattleEffect(bool on)
        {
                _isBattleEffect = on;

                if (on == true)
                {
                        _battleBtnSprite.spriteName = "btn_bg_on";
                        _battleBtnLabel.text = "ON";
                }
                else
                {
                        _battleBtnSprite.spriteName = "btn_bg_nomal";
                        _battleBtnLabel.text = "OFF";
                }
                OptionConfig.SetBattleEffect(_isBattleEffect);
        }

        /// <summary>
        /// Select with state true raises the flag, and deselect is ignored; the value is applied in
        /// Update.
        /// </summary>
        public void OnBGMSelect(GameObject go, bool state)
        {
                if (state) _changeBGMVolume = true;
        }

        /// <summary>
        /// Drag-finished raises the same flag, so releasing after a drag also snaps and saves.
        /// </summary>
        public void OnBGMDrag()
        {
                _changeBGMVolume = true;
        }

        public void OnSoundSelect(GameObject go, bool state)
        {
                if (state) _changeSoundVolume = true;
        }

        public void OnSoundDrag()
        {
                _changeSoundVolume = true;
        }

        /// <summary>
        /// Handles language popup changes. A change to the current language does nothing; any other
        /// opens a confirm box with key "changeOk".
        /// </summary>
        public void OnLanguageChange()
        {
                //최초 진입시 Call 방지
                if (_firstlanguagePopup == false)
                {
                        _firstlanguagePopup = true;
                        return;
                }

                // Finds the selected item's index by text. The pending index is kept until
                // OnResultMsgBox receives the answer.
                for (int i = 0; i < _LanguagePopupList.items.Count; i++)
                {
                        if (_LanguagePopupList.items[i] == _LanguagePopupList.value)
                        {
                                // Also catches the revert in OnResultMsgBox, which sets the popup
                                // back to the current item.
                                if (_currentLanguageIndex == i) return;

                                _changeLanguageIndex = i;

                                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 600, null, null, "changeOk", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                break;
                        }
                }
        }

        /// <summary>
        /// Handles server popup changes. Besides the one-time first-call skip, one call after each
        /// Activate preselection is swallowed through _blockServerPopup.
        /// </summary>
        public void OnServerChange()
        {
                //최초 진입시 Call 방지
                if (_firstServerPopup == false)
                {
                        _firstServerPopup = true;
                        return;
                }

                //접속환경에 의한 Call 방지
                if (_blockServerPopup == false)
                {
                        // Re-arms the block, so only that single programmatic change is skipped.
                        _blockServerPopup = true;
                        return;
                }

                // Only the Live server lets the user pick. Any other server shows a fixed notice
                // instead.
                if (Pj1._server == Pj1.Server.Live)
                {
                        // The loop does not break, but item texts are compared for equality, so
                        // the first match gives the index.
                        for (int i = 0; i < _ServerPopupList.items.Count; i++)
                        {
                                if (_ServerPopupList.items[i] == _ServerPopupList.value)
                                {
                                        if (_currentServerIndex == i) return;

                                        _changeServerIndex = i;

                                        CommonUi._basicMsgBox.Activate(OnResultMsgBox, 630, null, null, "changeServerOk", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                                }
                        }
                }
                else
                {
                        CommonUi._basicMsgBox.Activate(null, 631, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                }                
        }

        /// <summary>
        /// Handles confirm-box answers; customData02 holds the string key that tells which request
        /// the box belongs to. Button02 applies the request, and Button01 restores the previous
        /// selection where a popup is involved.
        /// </summary>
        public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
        {
                string strKey = customData02 as string;

                if (strKey == "changeOk")
                {
                        if (button == BasicMsgBox.Button.Button02)
                        {
                                if (_changeLanguageIndex != -1)
                                {
                                        OptionConfig.SetLanguageText(_changeLanguageIndex);
                                        // The language code is updated in memory, and the
                                        // notification data is rebuilt, before the application
                                        // quits.
                                        Pj1._languageCode = OptionConfig.kLanguageTextCodeString[_changeLanguageIndex];
                                        
                                        // 언어 변경 시 PushAlarm 메세지 변경
                                        NotificationManager.Instance.SetData();

                                        Util.ApplicationQuit();
                                }
                        }
                        else if (button == BasicMsgBox.Button.Button01)
                        {
                                // Cancel puts the popup back on the current language;
                                // OnLanguageChange then sees the current index and does not prompt
                                // again.
                                _LanguagePopupList.value = _LanguagePopupList.items[_currentLanguageIndex];
                        }
                }
                else if (strKey == "changeServerOk")
                {
                        if (button == BasicMsgBox.Button.Button02)
                        {
                                if (_changeServerIndex != -1)
                                {
                                        // The chosen item's text is mapped to an MCC value and
                                        // saved before the application quits.
                                        string mcc = Util.GetServerMCC(_ServerPopupList.items[_changeServerIndex]);
                                        OptionConfig.SetServerMCC(mcc);
                                        Util.ApplicationQuit();
                                }
                        }
                        else if (button == BasicMsgBox.Button.Button01)
                        {
                                // Cancel restores the previous server item. OnServerChange then
                                // matches _currentServerIndex and returns without prompting.
                                _ServerPopupList.value = _ServerPopupList.items[_currentServerIndex];

                        }
                }
                else if (strKey == "HiveLoginOk")
                {
                        if (button == BasicMsgBox.Button.Button02)
                        {
                                // The login is only attempted when HtHiveMgr reports that a try is
                                // available.
                                if (HtHiveMgr.IsLoginTryAvailable() == true)
                                {
                                        HtHiveMgr.Login(HtHive.LoginType.Hive, true);
                                }
                        }
                }
                else if (strKey == "LogoutOk")
                {
                        if (button == BasicMsgBox.Button.Button02)
                        {
                                // 구글로 로그인했을 때는 구글 계정 로그아웃처리
                                string lastLoginedPlatForm = HtLocalLoginData.LoadLastLoginedPlatform();

                                // Codes "2" and "3" sign out of Facebook or Google. Other codes
                                // skip this step and still go back to the intro below.
                                switch (lastLoginedPlatForm)
                                {
                                        case "2":
                                                VELSABEX.FacebookLogin.Logout();
                                                break;

                                        case "3":
                                                VELSABEX.GoogleLogin.Logout();
                                                break;
                                }

                                // The flag is set before the move to the intro, and Deactivate
                                // removes this page's handlers first.
                                HtLoginPage._forceLoginPlatformSelect = true;
                                Deactivate();

                                Util.MoveToIntro();
                        }
                }
        }
}
