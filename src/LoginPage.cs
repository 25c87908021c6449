/*
 * Owns the test and main login pages and creates both in Init. On Activate it runs one-time app
 * start setup, then hands control to one of the pages according to LoginConfig. On Android the
 * choice waits for the GooglePGS.Init callback; on other platforms it happens at once.
 */
using UnityEngine;
using static IgaworksUnityPluginAOS;

public class LoginPage
{
    public TestLoginPage _testLoginPage;

    public HtLoginPage _htLoginPage;

    private bool _isActive;

    public void Init()
    {
        // DEV builds are pointed at the dev server before either page initialises.
        if( BuildConfig._config == BuildConfig.Config.DEV )
            DevPage._server = DevPage.Server.Dev;

        _testLoginPage = new TestLoginPage();
        _testLoginPage.Init( this );

        _htLoginPage = new HtLoginPage();
        _htLoginPage.Init( this );
    }

    public void Uninit()
    {
        _testLoginPage.Uninit();
        _testLoginPage = null;

        _htLoginPage.Uninit();
        _htLoginPage = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Activate()
    {
        _isActive = true;

        // Both pages start hidden, and OnLoginResult then activates exactly one of them.
        _testLoginPage.Deactivate();
        _htLoginPage.Deactivate();

        // This block is guarded by a flag on the game manager, so it runs once per app run even if
        // the login page is activated again.
        if( !Pj1._gameMgr._igaworksUnityPluginAOSInit )
        { // app start every one times.
            Pj1._gameMgr._igaworksUnityPluginAOSInit = true;

            Common.startSession();

            // local push notification
            NotificationManager.Instance.Clear();

            if( BuildConfig._platform == BuildConfig.Platform.Android )
            {
                IgaworksUnityPluginAOS.LiveOps.setNotificationIconName( "ic_c2s_notification_small_icon" );
                IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
            }
            else
            if( BuildConfig._platform == BuildConfig.Platform.iPhone )
            {
                LiveOpsPluginIOS.LiveOpsPopupGetPopups();
            }

            SecureTypeMgr.Init();
        }

        // Facebook is initialised on every activation, before either child page can start a
        // Facebook login.
        VELSABEX.FacebookLogin.Init();

        if( BuildConfig._platform == BuildConfig.Platform.Android )
            GooglePGS.Init( new VELSABEX.GoogleLogin.OnLoginResult( OnLoginResult ) );
        else
            OnLoginResult( false, "", "" );
    }

    /// <summary>
    /// The result arguments are ignored, and only the login type decides: DEV_ACCOUNT_AVAILABLE
    /// opens the test page, and every other type opens HtLoginPage.
    /// </summary>
    void OnLoginResult( bool success, string callbackData, string additionalData )
    {
        switch( LoginConfig.GetLoginType() )
        {
        case LoginConfig.LoginType.DEV_ACCOUNT_AVAILABLE:
            _testLoginPage.Activate();
            break;

        default:
            _htLoginPage.Activate();
            break;
        }
    }

    public void Deactivate()
    {
        _isActive = false;

        _testLoginPage.Deactivate();
        _htLoginPage.Deactivate();
    }

    public void Update()
    {
        // Only HtLoginPage receives per-frame updates.
        _htLoginPage.Update();
    }
}
