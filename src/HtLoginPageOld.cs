/*
 * Runs a login screen as a state machine with one touch message page and no guest warning popup.
 * Activate derives LoginState from the saved last platform, and for guests from the stored
 * credentials, then shows the matching widgets directly. OnClick routes by state and object name
 * to a guest signup or login, or to a Facebook or Google login. Those logins return to
 * OnFacebookLoginResult or OnGoogleLoginResult, keyed by a member_* tag. The callbacks and
 * OnGameEvent turn the tag or server reply into the next request, so signups and platform changes
 * continue into a Play login. Init must come before Activate, and Uninit unregisters both handlers
 * and destroys the two UI objects.
 */
using System;
using System.Xml;
using UnityEngine;

public class HtLoginPageOld
{
    /// <summary>
    /// None means no usable saved account; each Ready state means a saved platform was found.
    /// </summary>
    enum LoginState
    {
        None,
        GuestReady,
        FacebookReady,
        GooglePlusReady,
    };

    /// <summary>
    /// The state is reset to None in Activate, so a second activation falls back to None when
    /// no saved platform matches.
    /// </summary>
    LoginState _loginState;

    LoginPage _parentPage;
    /// <summary>
    /// Touch message page; clicking its TouchMessageSprite starts the login for the current state,
    /// and in None it starts a Google signup.
    /// </summary>
    GameObject _messagePage;

    private Transform _pageTr;
    private UILabel _logLabel;
    /// <summary>
    /// Only OnGameEvent checks this flag; OnClick runs whenever the game manager delivers a click.
    /// </summary>
    private bool _isActive;

    public void Init( LoginPage parentPage )
    {
        _parentPage = parentPage;

        // Both UI objects start hidden, and Activate decides what to show.
        _messagePage = Util.AddUiPage( "Lobby/UI_Intro_Message", true, true, true, true );
        _messagePage.SetActive( false );
        UISprite touchMessageSprite = _messagePage.transform.FindChild( "Anchor/PagePanel/TouchMessageSprite" ).GetComponent<UISprite>();
        touchMessageSprite.spriteName = Pj1._languageCode;

        _pageTr = Util.AddUiPage( 14, "UiPage/UI_Intro_HiveLoginPage", true, true, true, true ).transform;
        _pageTr.gameObject.SetActive( false );

        _logLabel = _pageTr.Find( "Anchor/PagePanel/LoginPage/DescriptionPopup/DescLabel" ).GetComponent<UILabel>();
        _logLabel.text = "";

        // This hides the button only under HIVE_ONLY, but Activate hides every child of LoginPage
        // on each activation anyway.
        if( LoginConfig.GetLoginType() == LoginConfig.LoginType.HIVE_ONLY )
            _pageTr.Find( "Anchor/PagePanel/LoginPage/TestLoginButton" ).gameObject.SetActive( false );

        _logLabel.gameObject.SetActive( false );

        // From here until Uninit, clicks and server replies are delivered to this instance.
        Pj1._gameMgr.RegisterGameEventHandler( this, new GameMgr.GameEventHandler( OnGameEvent ) );
        Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, new GameMgr.UiBtnOnClickHandler( OnClick ) );
    }

    public void Uninit()
    {
        Pj1._gameMgr.UnregisterGameEventHandler( this );
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler( this );

        // After Uninit the fields are null, so the page needs a fresh Init before it can be
        // activated again.
        UnityEngine.Object.Destroy( _messagePage );
        _messagePage = null;

        UnityEngine.Object.Destroy( _pageTr.gameObject );
        _pageTr = null;
    }

    public void Activate()
    {
        // Google is initialised first because the None case below reads
        // VELSABEX.GoogleLogin._isLogined.
        if( !VELSABEX.GoogleLogin._isInited )
            VELSABEX.GoogleLogin.Init();

        // Resets the protocol's platform and success flags before a new attempt.
        Protocol.MemberLogin._loginPlatform = "";
        Protocol.MemberLogin._success = false;
    
        _isActive = true;

        _pageTr.gameObject.SetActive( true );

        Transform iconPanel = _pageTr.Find( "Anchor/PagePanel/LoginPage" );

        // All LoginPage children are hidden so that only the panel chosen below is visible.
        for( int i = 0; i < iconPanel.childCount; ++i )
            iconPanel.GetChild( i ).gameObject.SetActive( false );

        _loginState = LoginState.None;

        // A null saved platform keeps the state at None.
        string lastPlatformNo = HtLocalLoginData.LoadLastLoginedPlatform();
        if( lastPlatformNo != null )
        {
            if( lastPlatformNo == "1" ) // Guest
            {
                string id = HtLocalLoginData.LoadGuestId();
                string pwd = HtLocalLoginData.LoadGuestPwd();

                // A guest counts as ready only when both stored credentials exist with exact
                // lengths: 128 characters for the id and 64 for the password. Anything else, such
                // as a 64-character id, leaves the state at None.
                if( id != null
                  &&  id.Length == 128
                  &&  pwd != null
                  &&  pwd.Length == 64
                  )
                    _loginState = LoginState.GuestReady;
            }
            else
            if( lastPlatformNo == "2" ) // Facebook
            {
                // Facebook and Google are treated as ready from the saved platform alone; no
                // session check is made here.
                _loginState = LoginState.FacebookReady;
            }
            else
            if( lastPlatformNo == "3" ) // Google+
            {
                _loginState = LoginState.GooglePlusReady;
            }
        }

        switch( _loginState )
        {
        case LoginState.None:
            {
                // With no saved account but Google already logged in, only the touch page is
                // shown, and touching it starts a Google signup. Otherwise the Beginer_Login
                // buttons appear.
                if( VELSABEX.GoogleLogin._isLogined )
                    _messagePage.SetActive( true );
                else
                    _pageTr.Find( "Anchor/PagePanel/LoginPage/Beginer_Login" ).gameObject.SetActive( true );
            }
            break;

        case LoginState.GuestReady:
            {
                _pageTr.Find( "Anchor/PagePanel/LoginPage/before_GuestLogin" ).gameObject.SetActive( true );
                _pageTr.Find( "Anchor/PagePanel/LoginPage/before_GuestLogin/FacebookLoginButton" ).gameObject.SetActive( true );
                _pageTr.Find( "Anchor/PagePanel/LoginPage/before_GuestLogin/GoogleLoginButton" ).gameObject.SetActive( true );
                // A ready guest sees the Facebook and Google buttons, which OnClick treats as
                // platform changes. The guest button is hidden, and touching the message page logs
                // in.
                _pageTr.Find( "Anchor/PagePanel/LoginPage/before_GuestLogin/GuestLoginButton" ).gameObject.SetActive( false );

                _messagePage.SetActive( true );
            }
            break;

        case LoginState.FacebookReady:
            {
                _messagePage.SetActive( true );
            }
            break;

        case LoginState.GooglePlusReady:
            {
                _messagePage.SetActive( true );
            }
            break;

        default:
            Util.Assert( false );
            break;
        }
    }

    public void Deactivate()
    {
        _isActive = false;

        _messagePage.SetActive( false );
        _pageTr.gameObject.SetActive( false );
    }

    public void Update()
    {
    }

    /// <summary>
    /// Handles the result of a Facebook Login started by this class; callbackData is the caller's
    /// tag and picks the request to send, and an unknown tag sends nothing.
    /// </summary>
    void OnFacebookLoginResult( bool success, string callbackData, string additionalData )
    {
        if( success )
        {
            // The signup tag signs up with Facebook, the login tag logs in with the Play purpose
            // without comparing stored data, and the platform change tag sends platform "2" with
            // FB.AccessToken.
            if( callbackData == "member_signup" )
                Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Facebook() );
            else
            if( callbackData == "member_login" )
                Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
            else
            if( callbackData == "member_platform_change" )
                Pj1.RequestWww( "member_platform_change", Protocol.MemberPlatformChange.MakeInput( "2", FB.AccessToken ) );
        }
        else
        {
            // Only the failure branch hides the waiting popup; on success this class leaves it
            // shown while the next request is made.
            CommonUi._waitingPopup.SetActive( false );
            // Non-DEV builds show nothing on failure.
            if( BuildConfig._config == BuildConfig.Config.DEV )
            {
                Util.MsgBox( string.Format( "{0}\n({1})\n({2})", "Login Failed.", callbackData ?? "", additionalData ?? ""
                                          ), null, Util.MsgBoxBtnType.OK );
            }
        }
    }

    /// <summary>
    /// Works like OnFacebookLoginResult, with the same three tags, but for Google results.
    /// </summary>
    void OnGoogleLoginResult( bool success, string callbackData, string additionalData )
    {
        if( success )
        {
            if( callbackData == "member_signup" )
                Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Google() );
            else
            if( callbackData == "member_login" )
            {
                // A live Google email that differs from the stored one, with null counted as
                // empty, is signed up first. For example, a stored null never equals a live
                // address, so the first Google login always signs up, and OnGameEvent then
                // continues to the Play login.
                string email = VELSABEX.GoogleLogin.GetEmailAddress();

                string savedEmail = HtLocalLoginData.LoadGoogleEmail();
                if( savedEmail == null )
                    savedEmail = "";

                if( email != savedEmail )
                    Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Google() );
                else
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
            }
            else
            if( callbackData == "member_platform_change" )
                Pj1.RequestWww( "member_platform_change", Protocol.MemberPlatformChange.MakeInput( "3", VELSABEX.GoogleLogin.GetAccessToken() ) );
        }
        else
        {
            CommonUi._waitingPopup.SetActive( false );
            if( BuildConfig._config == BuildConfig.Config.DEV )
            {
                Util.MsgBox( string.Format( "{0}\n({1})\n({2})", "Login Failed.", callbackData ?? "", additionalData ?? ""
                                          ), null, Util.MsgBoxBtnType.OK );
            }
        }
    }

    /// <summary>
    /// Clicks are routed by state, then by object name; names not listed for a state fall through
    /// to the TestLoginButton check below.
    /// </summary>
    public void OnClick( GameObject uiObj )
    {
        switch( _loginState )
        {
        case LoginState.None:
            {
                switch( uiObj.name )
                {
                case "GuestLoginButton":
                    // In None the guest button signs up at once, with no warning and no check of
                    // stored credentials; OnGameEvent then logs in on success or duplicate.
                    Pj1.RequestWww( "member_signup", Protocol.MemberSignUp.MakeInput_Guest() );
                    break;

                case "FacebookLoginButton":
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.FacebookLogin.Login( new VELSABEX.FacebookLogin.OnLoginResult( OnFacebookLoginResult ), "member_signup" );
                    break;

                case "GoogleLoginButton":
                case "before_GoogleLoginButton":
                // In None the touch page is shown only when Google is already logged in, so its
                // sprite joins the Google buttons in starting a Google signup.
                case "TouchMessageSprite":
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.GoogleLogin.Login( new VELSABEX.GoogleLogin.OnLoginResult( OnGoogleLoginResult ), "member_signup" );
                    break;
                }
            }
            break;

        case LoginState.GuestReady:
            {
                switch( uiObj.name )
                {
                case "GuestLoginButton":
                case "TouchMessageSprite":
                    // Activate has already checked the stored guest credentials, so these clicks
                    // log in with the Play purpose directly.
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
                    break;

                case "FacebookLoginButton":
                    // A platform change starts with a guest login carrying the change purpose;
                    // OnGameEvent runs the platform login once it succeeds.
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.PlatformChange_Facebook ) );
                    break;

                case "GoogleLoginButton":
                    Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.PlatformChange_Google ) );
                    break;
                }
            }
            break;

        case LoginState.FacebookReady:
            {
                switch( uiObj.name )
                {
                case "before_FacebookLoginButton":
                case "TouchMessageSprite":
                    CommonUi._waitingPopup.SetActive( true );
                    // The Facebook login runs again on touch, and its member_login tag then
                    // requests the Play login.
                    VELSABEX.FacebookLogin.Login( new VELSABEX.FacebookLogin.OnLoginResult( OnFacebookLoginResult ), "member_login" );
                    break;
                }
            }
            break;

        case LoginState.GooglePlusReady:
            {
                switch( uiObj.name )
                {
                case "before_GoogleLoginButton":
                case "TouchMessageSprite":
                    CommonUi._waitingPopup.SetActive( true );
                    // The Google result handler compares emails before choosing between signup and
                    // login.
                    VELSABEX.GoogleLogin.Login( new VELSABEX.GoogleLogin.OnLoginResult( OnGoogleLoginResult ), "member_login" );
                    break;
                }
            }
            break;

        default:
            Util.Assert( false );
            break;
        }

        // Checked after the state switch, so TestLoginButton works in every state.
        switch( uiObj.name )
        {
        case "TestLoginButton":
            Deactivate();
            _parentPage._testLoginPage.Activate();
            break;
        }
    }

    public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
    {
        // While inactive, replies are ignored and false is returned.
        if( !_isActive )
            return false;

        bool retVal = false;

        switch( gameEvent )
        {
        case Pj1.GameEvent.MemberSignupOutput:
            var xmlDoc0 = eventData as XmlDocument;
            XmlNode outputNode0 = xmlDoc0.DocumentElement;
            // The root element's result child decides the next step; a duplicated signup counts as
            // success.
            string result = outputNode0["result"].FirstChild.Value;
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
                // Only the platform-change purposes continue here, by starting the platform login
                // with the member_platform_change tag. For example, PlatformChange_Facebook leads
                // to the Facebook login, then member_platform_change with "2", then the Play
                // login.
                switch( Protocol.MemberLogin._loginPurpose )
                {
                case Protocol.MemberLogin.LoginPurpose.PlatformChange_Facebook:
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.FacebookLogin.Login( new VELSABEX.FacebookLogin.OnLoginResult( OnFacebookLoginResult ), "member_platform_change" );
                    break;

                case Protocol.MemberLogin.LoginPurpose.PlatformChange_Google:
                    CommonUi._waitingPopup.SetActive( true );
                    VELSABEX.GoogleLogin.Login( new VELSABEX.GoogleLogin.OnLoginResult( OnGoogleLoginResult ), "member_platform_change" );
                    break;
                }
            }
            break;

        case Pj1.GameEvent.MemberPlatformChangeOutput:
            var xmlDoc2 = eventData as XmlDocument;
            XmlNode outputNode2 = xmlDoc2.DocumentElement;
            string result2 = outputNode2["result"].FirstChild.Value;
            // A successful platform change is followed by a Play login.
            if( result2 == "success" )
            {
                Pj1.RequestWww( "member_login", Protocol.MemberLogin.MakeInput( Protocol.MemberLogin.LoginPurpose.Play ) );
            }
            break;
        }

        return retVal;
    }
}
