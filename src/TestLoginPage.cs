/*
 * Drives a developer login screen. Init builds the page from a prefab, routes its buttons through
 * the game manager's click and event dispatch, and ticks the server checkbox that matches
 * DevPage._server and the ServerDebug flag read from PlayerPrefs. OnClick changes the selected
 * server or the debug flag and saves each to PlayerPrefs. On the login button it validates the ID
 * and password, stores the account and password hash in GameData._userData and sends a
 * member_signup request. When OnGameEvent receives a success or duplicated reply, it sends
 * member_login. Init must run before any other member, and Uninit undoes it.
 */
using System.Xml;
using UnityEngine;

public class TestLoginPage
{
    private LoginPage _parentPage;
    public GameObject _loginPageGo;
    /// <summary>
    /// Mirrors whether the page is shown and gates OnGameEvent; only Activate and Deactivate change
    /// it.
    /// </summary>
    private bool _isActive;

    public TestLoginPage() { }

    /// <summary>
    /// Walks the whole subtree depth-first and fills in only labels whose trueTypeFont is null, so
    /// labels that already have a font keep it.
    /// </summary>
    private static void SetUILabelFontIfNull(Transform tr, Font font)
    {
        UILabel uiLabel = tr.GetComponent<UILabel>();
        if (uiLabel != null && uiLabel.trueTypeFont == null) uiLabel.trueTypeFont = font;

        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform child = tr.GetChild(i);
            SetUILabelFontIfNull(child, font);
        }
    }

    #region Common
    public void Init(LoginPage parentPage)
    {
        _parentPage = parentPage;
        _loginPageGo = Util.AddUiPage(14, "UiPage/UI_Intro_LoginPage");
        // The page starts hidden until Activate is called.
        _loginPageGo.SetActive(false);
        // Clicks on these buttons reach OnClick through the game manager once the click handler is
        // registered at the end of Init.
        Util.Register_GameMgr_OnClick(_loginPageGo.transform.Find("Anchor/PagePanel/LoginPage/LoginButton").gameObject.GetComponent<UIButtonMessage>());
        Util.Register_GameMgr_OnClick(_loginPageGo.transform.Find("Anchor/PagePanel/LoginPage/SignUpButton").gameObject.GetComponent<UIButtonMessage>());

        Transform serverTr = _loginPageGo.transform.Find("Anchor/PagePanel/LoginPage/Server");
        SetUILabelFontIfNull(serverTr, _loginPageGo.transform.Find("Anchor/PagePanel/LoginPage/IdLabel").GetComponent<UILabel>().trueTypeFont);  // label font가 null인 경우가 있어서 설정
        serverTr.gameObject.SetActive(true);
        // Only the Check mark whose server equals the current DevPage._server is shown; if the
        // value matches none of the six, every mark stays hidden.
        serverTr.Find("Checkbox_dev_server_release/Check").gameObject.SetActive((DevPage._server == DevPage.Server.Release) ? true : false);
        serverTr.Find("Checkbox_dev_server_test/Check").gameObject.SetActive((DevPage._server == DevPage.Server.Test) ? true : false);
        serverTr.Find("Checkbox_dev_server_dev/Check").gameObject.SetActive((DevPage._server == DevPage.Server.Dev) ? true : false);
        serverTr.Find("Checkbox_dev_server_devuser2/Check").gameObject.SetActive((DevPage._server == DevPage.Server.Fentemex) ? true : false);
        serverTr.Find("Checkbox_dev_server_devuser1/Check").gameObject.SetActive((DevPage._server == DevPage.Server.Velmevex) ? true : false);
        serverTr.Find("Checkbox_dev_server_devDevuser1/Check").gameObject.SetActive((DevPage._server == DevPage.Server.DevVelmevex) ? true : false);
        // A missing key defaults to 0, which means off; any stored nonzero value means on.
        Util._serverDebug = (PlayerPrefs.GetInt("ServerDebug", 0) == 0) ? false : true;
        serverTr.Find("Checkbox_dev_ServerDebug/Check").gameObject.SetActive(Util._serverDebug);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }

    public void Uninit()
    {
        Pj1._gameMgr.UnregisterGameEventHandler(this);
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        // The handlers are unregistered before the page is destroyed. Afterwards _loginPageGo is
        // null, so Activate or Deactivate would throw until Init runs again.
        GameObject.Destroy(_loginPageGo);
        _loginPageGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Activate()
    {
        _isActive = true;
        _loginPageGo.SetActive(true);
    }

    public void Deactivate()
    {
        _isActive = false;
        _loginPageGo.SetActive(false);
    }
    #endregion

    #region Event handler
    public void OnClick(GameObject uiObj)
    {
        // The first dispatch uses the object name alone, so a matching checkbox is handled here
        // whatever its parent is.
        switch (uiObj.name)
        {
            case "Checkbox_dev_server_release":
            case "Checkbox_dev_server_test":
            case "Checkbox_dev_server_dev":
            case "Checkbox_dev_server_devuser2":
            case "Checkbox_dev_server_devuser1":
            case "Checkbox_dev_server_devDevuser1":
                {
                    // All six marks are cleared and then only the clicked one is shown again, so
                    // the checkboxes act as a radio group.
                    Transform serverTr = _loginPageGo.transform.Find("Anchor/PagePanel/LoginPage/Server");
                    serverTr.Find("Checkbox_dev_server_release/Check").gameObject.SetActive(false);
                    serverTr.Find("Checkbox_dev_server_test/Check").gameObject.SetActive(false);
                    serverTr.Find("Checkbox_dev_server_dev/Check").gameObject.SetActive(false);
                    serverTr.Find("Checkbox_dev_server_devuser2/Check").gameObject.SetActive(false);
                    serverTr.Find("Checkbox_dev_server_devuser1/Check").gameObject.SetActive(false);
                    serverTr.Find("Checkbox_dev_server_devDevuser1/Check").gameObject.SetActive(false);

                    DevPage.Server server = DevPage.Server.Release;
                    switch (uiObj.name)
                    {
                        case "Checkbox_dev_server_release":
                            server = DevPage.Server.Release;
                            serverTr.Find("Checkbox_dev_server_release/Check").gameObject.SetActive(true);
                            break;

                        case "Checkbox_dev_server_test":
                            server = DevPage.Server.Test;
                            serverTr.Find("Checkbox_dev_server_test/Check").gameObject.SetActive(true);
                            break;

                        case "Checkbox_dev_server_dev":
                            server = DevPage.Server.Dev;
                            serverTr.Find("Checkbox_dev_server_dev/Check").gameObject.SetActive(true);
                            break;

                        case "Checkbox_dev_server_devuser2":
                            server = DevPage.Server.Fentemex;
                            serverTr.Find("Checkbox_dev_server_devuser2/Check").gameObject.SetActive(true);
                            break;

                        case "Checkbox_dev_server_devuser1":
                            server = DevPage.Server.Velmevex;
                            serverTr.Find("Checkbox_dev_server_devuser1/Check").gameObject.SetActive(true);
                            break;

                        case "Checkbox_dev_server_devDevuser1":
                            server = DevPage.Server.DevVelmevex;
                            serverTr.Find("Checkbox_dev_server_devDevuser1/Check").gameObject.SetActive(true);
                            break;

                        // The inner cases mirror the outer labels, so this branch is reached only
                        // if the two lists differ.
                        default:
                            Util.Assert(false);
                            break;
                    }

                    DevPage._server = server;
                    // The choice is saved as the enum's integer value under the key server.
                    PlayerPrefs.SetInt("server", (int)DevPage._server);
                }
                break;

            case "Checkbox_dev_ServerDebug":
                {
                    // Each click flips the flag and saves it as 1 or 0, the same form Init reads
                    // back.
                    Util._serverDebug = !Util._serverDebug;
                    PlayerPrefs.SetInt("ServerDebug", (Util._serverDebug) ? 1 : 0);
                    Transform tr = _loginPageGo.transform.Find("Anchor/PagePanel/LoginPage/Server/Checkbox_dev_ServerDebug/Check");
                    tr.gameObject.SetActive(Util._serverDebug);
                }
                break;
        }

        // This path is the parent name plus the object name, so a checkbox under Server gives
        // Server/… and matches no case below. Only direct children of LoginPage reach these cases.
        string path = uiObj.transform.parent.name + "/" + uiObj.name;
        switch (path)
        {
            case "LoginPage/LoginButton":
                {
                    // The inputs are looked up by scene path with GameObject.Find, not through
                    // _loginPageGo.
                    string id = GameObject.Find("LoginPage/IdInput").GetComponent<UIInput>().value;
                    string pwd = GameObject.Find("LoginPage/PwdInput").GetComponent<UIInput>().value;
                    // The ID must pass the character check and then be 6 to 16 characters long,
                    // inclusive. For example, 5 or 17 characters is rejected and 6 or 16 passes.
                    // Each failure shows a message box and returns before any request is sent.
                    if (!IntroStage.IsValidAccountPwdChar(id))
                    {
                        // invalid ID character
                        CommonUi._basicMsgBox.Activate(null, 79);
                        return;
                    }
                    else if (id.Length < 6 || id.Length > 16)
                    {
                        // invalid ID length
                        CommonUi._basicMsgBox.Activate(null, 80);
                        return;
                    }

                    if (pwd != "!@#$%^&*(){}[];'" && !IntroStage.IsValidAccountPwdChar(pwd))
                    {
                        // invalid Pwd character
                        CommonUi._basicMsgBox.Activate(null, 79);
                        return;
                    }
                    else if (pwd != "!@#$%^&*(){}[];'" && (pwd.Length < 6 || pwd.Length > 16))
                    {
                        // invalid Pwd length
                        CommonUi._basicMsgBox.Activate(null, 80);
                        return;
                    }

                    string sha1pwd = (pwd == "!@#$%^&*(){}[];'") ? GameData._userData._sha1pwd : Util.ShaSum(pwd);
                    GameData._userData._account = id;
                    GameData._userData._sha1pwd = sha1pwd;
                    // The login button sends member_signup. OnGameEvent handles the reply and
                    // follows it with member_login.
                    Pj1.RequestWww("member_signup", Protocol.MemberSignUp.MakeInput_Dev());
                    // The password field is cleared only after the request has been issued;
                    // earlier failures leave it filled.
                    GameObject.Find("LoginPage/PwdInput").GetComponent<UIInput>().value = string.Empty;
                }
                break;

            case "LoginPage/HiveButton":
                {
                    // Hides this page before handing control to the parent's other login page.
                    Deactivate();
                    _parentPage._htLoginPage.Activate();
                }
                break;
        }
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        // Events that arrive while the page is hidden are ignored.
        if (_isActive == false)
            return false;
        bool ret = false;
        switch (gameEvent)
        {
            case Pj1.GameEvent.MemberSignupOutput:
                {
                    XmlDocument xmlDoc = eventData as XmlDocument;
                    XmlNode root = xmlDoc.DocumentElement;
                    // Reads the text of the root's result element. Both success and duplicated
                    // lead to member_login, so an account that already exists still logs in; any
                    // other result does nothing here.
                    string resultStr = root["result"].FirstChild.Value;
                    if (resultStr == "success" || resultStr == "duplicated")
                        Pj1.RequestWww("member_login", Protocol.MemberLogin.MakeInput_Dev());
                }
                break;
        }
        // No case changes ret, so the method returns false.
        return ret;
    }
    #endregion
}
