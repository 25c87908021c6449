/*
 * Runs the login screen as a small state machine. Activate picks a starting LoginState from the
 * saved last platform and the live Facebook or Google session, and RefreshLoginUIAsLoginState
 * shows the matching widgets. OnClick, registered with Pj1._gameMgr in Init, either moves between
 * states or starts a platform login. That login's result comes back through OnPlatformLoginResult,
 * keyed by a callback string. Server replies arrive in OnGameEvent, which chains follow-up
 * requests so that a successful signup or platform change is followed by a member_login with the
 * Play purpose. Init must run before Activate or Deactivate, and Uninit unregisters the handlers
 * and destroys the three UI objects Init created.
 */
using System;
using System.Xml;
using UnityEngine;

public class HtLoginPage
{
    /// <summary>
    /// One-shot override read by Activate: when set, the next activation starts in
    /// LoginPlatformSelect whatever the saved data says, and Activate clears it so later
    /// activations use the saved platform again.
    /// </summary>
    public static bool _forceLoginPlatformSelect = false;

    /// <summary>
    /// LoginPlatformSelect offers the platform buttons; each Ready state shows one remembered
    /// account and waits for a touch to log in.
    /// </summary>
    enum LoginState
    {
        LoginPlatformSelect,
        GuestReady,
        FacebookReady,
        GooglePlusReady,
    };

    LoginState _loginState;

    /// <summary>
    /// Owning page, used here only to reach _testLoginPage when TestLoginButton is clicked.
    /// </summary>
    LoginPage _parentPage;
    /// <summary>
    /// Touch message page shown in every Ready state; clicking its TouchMessageSprite is what
    /// starts the real login.
    /// </summary>
    GameObject _loginReadyTouchPage;

    Transform _pageTr;
    /// <summary>
    /// Guest warning popup; its Bn_LoginGuestActually button performs the guest signup or login.
    /// </summary>
    Transform _guestWarningPopup;

    UILabel _logLabel;
    /// <summary>
    /// Set by Activate and cleared by Deactivate; OnGameEvent ignores server replies while it is
    /// false.
    /// </summary>
    bool _isActive;

    public void Init( LoginPage parentPage )
    {
        _parentPage = parentPage;

        // All three UI objects are created hidden; Activate and RefreshLoginUIAsLoginState decide
        // what becomes visible.
        _loginReadyTouchPage = Util.AddUiPage( "Lobby/UI_Intro_Message", true, true, true, true );
        _loginReadyTouchPage.SetActive( false );
        UISprite touchMessageSprite = _loginReadyTouchPage.transform.FindChild( "Anchor/PagePanel/TouchMessageSprite" ).GetComponent<UISprite>();
        // The sprite name is the current language code itself, so the shown message follows the
        // language setting.
        touchMessageSprite.spriteName = Pj1._languageCode;

        _pageTr = Util.AddUiPage( 14, "UiPage/UI_Intro_HiveLoginPage", true, true, true, true ).transform;
        _pageTr.gameObject.SetActive( false );

        _logLabel = _pageTr.Find( "Anchor/PagePanel/LoginPage/DescriptionPopup/DescLabel" ).GetComponent<UILabel>();
        _logLabel.text = "";

        // Under HIVE_ONLY the test button is hidden here, but RefreshLoginUIAsLoginState hides
        // every child of LoginPage, this button included, on each refresh.
        if( LoginConfig.GetLoginType() == LoginConfig.LoginType.HIVE_ONLY )
            _pageTr.Find( "Anchor/PagePanel/LoginPage/TestLoginButton" ).gameObject.SetActive( false );

        _logLabel.gameObject.SetActive( false );

        _guestWarningPopup = Util.AddUiPage( 19, "UiPage/UI_Intro_GuestLoginPage", true, true, true, true ).transform;
        _guestWarningPopup.gameObject.SetActive( false );

        // From here until Uninit, clicks and server replies reach this instance; only OnGameEvent
        // checks _isActive, OnClick does not.
        Pj1._gameMgr.RegisterGameEventHandler( this, new GameMgr.GameEventHandler( OnGameEvent ) );
        Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, new GameMgr.UiBtnOnClickHandler( OnClick ) );
    }

    public void Uninit()
    {
        // After Uninit the UI fields are null, so Activate and Deactivate need a fresh Init before
        // they can run again.
        Pj1._gameMgr.UnregisterGameEventHandler( this );
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler( this );

        UnityEngine.Object.Destroy( _loginReadyTouchPage );
        _loginReadyTouchPage = null;

        UnityEngine.Object.Destroy( _pageTr.gameObject );
        _pageTr = null;

        UnityEngine.Object.Destroy( _guestWarningPopup.gameObject );
        _guestWarningPopup = null;
    }

    public void Activate()
    {
        // Google is initialised before the state choice below reads
        // VELSABEX.GoogleLogin._isLogined.
        if( !VELSABEX.GoogleLogin._isInited )
            VELSABEX.GoogleLogin.Init();

        // Clears the login protocol's platform and success flags so nothing from an earlier
        // attempt carries into this activation.
        Protocol.MemberLogin._loginPlatform = "";
        Protocol.MemberLogin._success = false;
    
        _isActive = true;

        _pageTr.gameObject.SetActive( true );
        _guestWarningPopup.gameObject.SetActive( false );

        // A missing saved platform becomes an empty string, so the comparisons below need no null
        // check.
        string lastPlatformNo = HtLocalLoginData.LoadLastLoginedPlatform() ?? "";

        _loginState = LoginState.LoginPlatformSelect;

        // A saved platform plus a live session picks the start state; anything else stays at
        // LoginPlatformSelect. For example, a saved "2" with Facebook not logged in stays at
        // platform select, while an empty save with Google already logged in goes straight to
        // GooglePlusReady. A saved "1" selects GuestReady with no session check.
        if( lastPlatformNo.Length == 0
          &&  VELSABEX.GoogleLogin._isLogined
          )
            _loginState = LoginState.GooglePlusReady;
        else if( lastPlatformNo == "1" )
            _loginState = LoginState.GuestReady;
        else if( lastPlatformNo == "2"
          &&  VELSABEX.FacebookLogin.IsLoggedIn()
          )
            _loginState = LoginState.FacebookReady;
        else if( lastPlatformNo == "3"
          &&  VELSABEX.GoogleLogin._isLogined
          )
            _loginState = LoginState.GooglePlusReady;

        // Applied after the saved-platform choice so that it wins over it, then cleared so it acts
        // only once.
        if( _forceLoginPlatformSelect )
        {
            _loginState = LoginState.LoginPlatformSelect;
            _forceLoginPlatformSelect = false;
        }

        RefreshLoginUIAsLoginState();
    }

    public void Deactivate()
    {
        _isActive = false;

        _loginReadyTouchPage.SetActive( false );
        _pageTr.gameObject.SetActive( false );
        _guestWarningPopup.gameObject.SetActive( false );
    }

    void RefreshLoginUIAsLoginState()
    {
        // Every child of LoginPage is hidden first, so only the panel chosen below stays visible
        // and nothing from the previous state lingers.
        Transform iconPanel = _pageTr.Find( "Anchor/PagePanel/LoginPage" );

        for( int i = 0; i < iconPanel.childCount; ++i )
            iconPanel.GetChild( i ).gameObject.SetActive( false );

        if( _loginState == LoginState.LoginPlatformSelect )
        {
            _pageTr.Find( "Anchor/PagePanel/LoginPage/Beginer_Login" ).gameObject.SetActive( true );

            // No remembered account is shown here, so the touch-to-start page is hidden.
            _loginReadyTouchPage.SetActive( false );
        }
        else
        {
            string bgSpriteName = "";
            string userName = "";
            switch( _loginState )
            {
            case LoginState.GuestReady:
                bgSpriteName = "GuestIcon";
                userName = "Guest";
                break;

            case LoginState.FacebookReady:
                bgSpriteName = "FacebookIcon";
                // The live Facebook name can be empty; in that case the locally saved name is
                // shown instead.
                userName = VELSABEX.FacebookLogin._name;
                if( userName.Length == 0 )
                    userName = HtLocalLoginData.LoadFacebookUserName();
                break;

            case LoginState.GooglePlusReady:
                bgSpriteName = "GoogleplusIcon";
                // For Google, the account's email address is used as the label.
                userName = VELSABEX.GoogleLogin.GetEmailAddress();
                break;

            default:
                // The listed states cover every Ready value, so reaching this branch asserts.
                Util.Assert( false );
                break;
            }

            iconPanel.Find( "LoginAccount" ).gameObject.SetActive( true );
            iconPanel.Find( "LoginAccount/Background" ).GetComponent<UISprite>().spriteName = bgSpriteName;
            iconPanel.Find( "LoginAccount/Label" ).GetComponent<UILabel>().text = userName;

            // Showing the touch page makes TouchMessageSprite clickable, which OnClick treats as
            // the start of the login for the current Ready state.
            _loginReadyTouchPage.SetActive( true );
        }
    }

    public void Update()
    {
    }

    public void OnClick( GameObject uiObj )
    {
        // Clicks are routed first by state, then by object name, so one name can mean different
        // things. For example, TouchMessageSprite opens the guest warning in GuestReady but logs
        // in directly in FacebookReady.
        if( _loginState == LoginState.LoginPlatformSelect )
        {
            switch( uiObj.name )
            {
            case "GuestLoginButton":
                // Choosing guest only changes the screen locally; no request is sent until the
                // guest confirms in the warning popup.
                _loginState = LoginState.GuestReady;
                RefreshLoginUIAsLoginState();
                break;

            case "FacebookLoginButton":
                // The waiting popup stays up until OnPlatformLoginResult hides it, and the "goto_"
                // tag makes that callback only switch to the Ready state.
                CommonUi._waitingPopup.SetActive( true );
                VELSABEX.FacebookLogin.Login( new VELSABEX.FacebookLogin.OnLoginResult( OnPlatformLoginResult ), "goto_FacebookReady" );
                break;

            case "GoogleLoginButton":
                CommonUi._waitingPopup.SetActive( true );
                VELSABEX.GoogleLogin.Login( new VELSABEX.GoogleLogin.OnLoginResult( OnPlatformLoginResult ), "goto_GooglePlusReady" );
                break;
            }
        }
        else
        if( _loginState == LoginState.GuestReady )
        {
            switch( uiObj.name )
            {
            case "OtherAccountLoginButton":
                // No logout is called for a guest before returning to platform select.
                _loginState = LoginState.LoginPlatformSelect;
                RefreshLoginUIAsLoginState();
                break;

            case "TouchMessageSprite":
                // A touch here does not log in; it opens the guest warning popup, and that popup's
                // Bn_LoginGuestActually button does the login.
                _guestWarningPopup.gameObject.SetActive( true );
                break;

            case "Bn_PlatformChange_Facebook":
                // If the last login was as a guest, the guest account first logs in with the
                // PlatformChange_Facebook purpose, and OnGameEvent then runs the Facebook login
                // and member_platform_change. Otherwise a plain Facebook login tagged
                // "facebook_login" follows.
                if( HtLocalLoginData.LoadLastLoginedPlatform() == HtLocalLoginData.kGuestPlatformNo )
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.PlatformChange_Facebook ) );
                else
                {
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.FacebookLogin.Login( new VELSABEX.FacebookLogin.OnLoginResult( OnPlatformLoginResult ), "facebook_login" );
                }
                break;

            case "Bn_PlatformChange_Google":
                // Same split as the Facebook case; the guest path ends in a member_platform_change
                // with platform "3".
                if( HtLocalLoginData.LoadLastLoginedPlatform() == HtLocalLoginData.kGuestPlatformNo )
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.PlatformChange_Google ) );
                else
                {
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.GoogleLogin.Login( new VELSABEX.GoogleLogin.OnLoginResult( OnPlatformLoginResult ), "google_login" );
                }
                break;

            case "Bn_LoginGuestActually":
                {
                    string id = HtLocalLoginData.LoadGuestId();
                    string pwd = HtLocalLoginData.LoadGuestPwd();

                    // An empty stored id or password sends a guest signup instead of a login;
                    // OnGameEvent turns a successful or duplicated signup into a Play login.
                    if( id.Length == 0
                      ||  pwd.Length == 0
                      )
                        Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Guest() );
                    else
                    {
                        // The stored credentials are saved back before the Play login request is
                        // made.
                        HtLocalLoginData.SaveGuestLoginData( id, pwd );
                        Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
                    }
                    break;
                }

            case "Bn_Close_GuestWarningPopup":
                _guestWarningPopup.gameObject.SetActive( false );
                break;
            }
        }
        else
        if( _loginState == LoginState.FacebookReady )
        {
            switch( uiObj.name )
            {
            case "OtherAccountLoginButton":
                // The Facebook session is logged out before the state returns to platform select.
                VELSABEX.FacebookLogin.Logout();
                _loginState = LoginState.LoginPlatformSelect;
                RefreshLoginUIAsLoginState();
                break;

            case "TouchMessageSprite":
                // A Facebook user id that differs from the stored one is signed up first, and a
                // matching id logs in with the Play purpose. OnGameEvent chains the signup reply
                // into that same login.
                if( HtLocalLoginData.LoadFacebookUserId() != FB.UserId )
                    Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Facebook() );
                else
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
                break;
            }
        }
        else
        if( _loginState == LoginState.GooglePlusReady )
        {
            switch( uiObj.name )
            {
            case "OtherAccountLoginButton":
                VELSABEX.GoogleLogin.Logout();
                _loginState = LoginState.LoginPlatformSelect;
                RefreshLoginUIAsLoginState();
                break;

            case "TouchMessageSprite":
                // Same rule, keyed by the stored Google email: a changed email signs up first and
                // an equal one logs in.
                if( HtLocalLoginData.LoadGoogleEmail() != VELSABEX.GoogleLogin.GetEmailAddress() )
                    Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Google() );
                else
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
                break;
            }
        }
        else
            Util.Assert( false );

        // This is checked after the state switch and in every state, so TestLoginButton works
        // whatever screen is shown.
        switch( uiObj.name )
        {
        case "TestLoginButton":
            Deactivate();
            _parentPage._testLoginPage.Activate();
            break;
        }
    }

    void OnPlatformLoginResult( bool success, string callbackData, string additionalData )
    {
        // The popup is hidden on both success and failure, matching the SetActive(true) made
        // before each platform Login call in this class.
        CommonUi._waitingPopup.SetActive( false );
        if( success )
        {
            // callbackData is the tag passed to Login. "goto_" tags only switch the screen,
            // "_login" tags compare with stored data to choose signup or login, and
            // "_member_platform_change" tags send the platform token to the server.
            switch( callbackData )
            {
            // HtLoginPage callback data.
            case "goto_FacebookReady":
                _loginState = LoginState.FacebookReady;
                RefreshLoginUIAsLoginState();
                break;

            case "facebook_login":
                if( HtLocalLoginData.LoadFacebookUserId() != FB.UserId )
                    Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Facebook() );
                else
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
                break;

            case "facebook_member_platform_change":
                // Platform "2" is the same code that Activate reads as Facebook.
                Pj1.RequestWww( "member_platform_change", Protocol.MemberPlatformChange.MakeInput( "2", FB.AccessToken ) );
                break;

            case "goto_GooglePlusReady":
                _loginState = LoginState.GooglePlusReady;
                RefreshLoginUIAsLoginState();
                break;

            case "google_login":
                if( HtLocalLoginData.LoadGoogleEmail() != VELSABEX.GoogleLogin.GetEmailAddress() )
                    Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Google() );
                else
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
                break;

            case "google_member_platform_change":
                Pj1.RequestWww( "member_platform_change", Protocol.MemberPlatformChange.MakeInput( "3", VELSABEX.GoogleLogin.GetAccessToken() ) );
                break;

            default:
                Util.Assert( false );
                break;
            }
        }
        else
        {
            // On failure the state is left unchanged. Only DEV builds show a message box with the
            // tag and extra data; other builds show nothing.
            if( BuildConfig._config == BuildConfig.Config.DEV )
            {
                Util.MsgBox( string.Format( "{0}\n({1})\n({2})", "Login Failed.", callbackData ?? "", additionalData ?? ""
                                          ), null, Util.MsgBoxBtnType.OK );
            }
        }
    }

    public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
    {
        // Replies that arrive while the page is inactive are not handled, and false is returned.
        if( !_isActive )
            return false;

        bool retVal = false;

        switch( gameEvent )
        {
        // Each reply is an XmlDocument whose root element has a result child, and that child's
        // text decides the next request.
        case Pj1.GameEvent.MemberSignupOutput:
            var xmlDoc0 = eventData as XmlDocument;
            XmlNode outputNode0 = xmlDoc0.DocumentElement;
            string result = outputNode0["result"].FirstChild.Value;
            // A duplicated signup is treated like success, so an account that already exists still
            // goes on to the Play login.
            if( result == "success"
              ||  result == "duplicated"
              )
                Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
            break;

        case Pj1.GameEvent.MemberLoginOutput:
            var xmlDoc1 = eventData as XmlDocument;
            XmlNode outputNode1 = xmlDoc1.DocumentElement;
            string result1 = outputNode1["result"].FirstChild.Value;
            if( result1 == "success" )
            {
                // Only the two platform-change purposes continue here. For example, a guest
                // tapping Bn_PlatformChange_Google sends member_login with PlatformChange_Google,
                // then the Google login, then member_platform_change with "3" and the token, then
                // member_login with Play.
                switch( Protocol.MemberLogin._loginPurpose )
                {
                case Protocol.MemberLogin.LoginPurpose.PlatformChange_Facebook:
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.FacebookLogin.Login( new VELSABEX.FacebookLogin.OnLoginResult( OnPlatformLoginResult ), "facebook_member_platform_change" );
                    break;

                case Protocol.MemberLogin.LoginPurpose.PlatformChange_Google:
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.GoogleLogin.Login( new VELSABEX.GoogleLogin.OnLoginResult( OnPlatformLoginResult ), "google_member_platform_change" );
                    break;
                }
            }
            break;

        case Pj1.GameEvent.MemberPlatformChangeOutput:
            var xmlDoc2 = eventData as XmlDocument;
            XmlNode outputNode2 = xmlDoc2.DocumentElement;
            string result2 = outputNode2["result"].FirstChild.Value;
            // After a successful platform change, the account logs in again with the Play purpose.
            if( result2 == "success" )
            {
                Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
            }
            break;
        }

        // retVal is never assigned after this, so the method returns false on every path.
        return retVal;
    }
}
