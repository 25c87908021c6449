/*
 * Builds and drives a hidden developer menu on its own UI page. Init creates the page, sets the
 * FPS checkboxes and frame-rate label to off, hides the menu and registers OnClick with the game
 * manager; Uninit unregisters it. While the menu is hidden, Bn_Option_On clicks made while the
 * option popup is active are counted, and once the count passes five the popup closes and the menu
 * opens. While the menu is shown, clicks toggle server debug and FPS display, log out, or send
 * quest-reset and episode-setting requests.
 */
using UnityEngine;

public class DevPage
{
	/// <summary>
	/// Counts option-button clicks while the menu is hidden; any click handled while the menu is
	/// open resets it to zero.
	/// </summary>
	private int _openCount = 0;
	/// <summary>
	/// Static flag that the FPS checkboxes set and that the Anchor/Label_frameRate visibility
	/// follows.
	/// </summary>
	public static bool _showFps = false;

	private GameObject _pageGo;
	private GameObject _menuRootGo;
	public enum Server
	{
		Release = 1,
		Test,
		Dev,
		Fentemex,
		Velmevex,
		DevVelmevex,
        Review_iOS,
        Review_Android,
	}

	public static DevPage.Server _server = DevPage.Server.Release;

	public void Init()
	{
		// 페이지 붙여놓고 시작할 게 무척 많아서 여기서 짜는 게 맞겠다!
		_pageGo = Util.AddUiPage((int)GameMgr.Page.Dev, "UiPage/UI_Dev", true, true, true, true);
		_pageGo.SetActive(true);
		_menuRootGo = _pageGo.transform.Find("Anchor/Menu").gameObject;

		_showFps = false;
		_menuRootGo.transform.Find("FPS/Checkbox_dev_fps_show/Check").gameObject.SetActive(false);
		_menuRootGo.transform.Find("FPS/Checkbox_dev_fps_off/Check").gameObject.SetActive(true);
		_pageGo.transform.Find("Anchor/Label_frameRate").gameObject.SetActive(_showFps);

		_menuRootGo.SetActive(false);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
	}

	public void OnClick(GameObject uiObj)
	{
		if (_menuRootGo.activeInHierarchy == false)
		{
		    if (Pj1._optionPopupPage.IsActive())
		    {
		        if (uiObj.name == "Bn_Option_On")
		        {
		            _openCount++;
		        }
		    }
		    // This is checked on every click while the menu is hidden, so the sixth counted
		    // Bn_Option_On press (6 > 5) opens the menu. The server-debug check mark is refreshed
		    // first so that it matches Util._serverDebug.
		    if (_openCount > 5)
		    {
		        Pj1._optionPopupPage.Deactivate();
		        _menuRootGo.transform.Find("Server/Checkbox_dev_ServerDebug/Check").gameObject.SetActive(Util._serverDebug);
		        _menuRootGo.SetActive(true);
		    }
		}
		else
		{
		    _openCount = 0;
		    switch (uiObj.name)
		    {
		        case "Bn_CloseDevMenu":
		            _menuRootGo.SetActive(false);
		            break;
		        case "QuestReset":
		            {
		                Protocol.InputData inputData = Protocol.QuestReset.MakeInput();
		                Pj1.RequestWww("quest_reset", inputData, true);
		            }
		            break;

		        case "Checkbox_dev_ServerDebug":
		            Util._serverDebug = !Util._serverDebug;
		            PlayerPrefs.SetInt("ServerDebug", Util._serverDebug ? 1 : 0);

		            Transform trans = _menuRootGo.transform.Find("Server/Checkbox_dev_ServerDebug/Check");
		            trans.gameObject.SetActive(Util._serverDebug);
		            break;

		        case "Checkbox_dev_fps_show":
		        case "Checkbox_dev_fps_off":
		            // The two checkboxes share one case and act as a radio pair: exactly one Check
		            // mark is shown, and the frame-rate label follows _showFps.
		            if (uiObj.name == "Checkbox_dev_fps_show")
		            {
		                _showFps = true;
		                _menuRootGo.transform.Find("FPS/Checkbox_dev_fps_show/Check").gameObject.SetActive(true);
		                _menuRootGo.transform.Find("FPS/Checkbox_dev_fps_off/Check").gameObject.SetActive(false);
		            }
		            else
		            {
		                _showFps = false;
		                _menuRootGo.transform.Find("FPS/Checkbox_dev_fps_show/Check").gameObject.SetActive(false);
		                _menuRootGo.transform.Find("FPS/Checkbox_dev_fps_off/Check").gameObject.SetActive(true);
		            }
		            _pageGo.transform.Find("Anchor/Label_frameRate").gameObject.SetActive(_showFps);
		            break;
		        case "Bn_DevMenuLogout":
		            Util.MoveToIntro();
		            _menuRootGo.SetActive(false);
		            break;

		        case "Bn_NodeSet":
		            // Reads the last-clear field and the three branch fields (Bn_NodeBranch_1 to
		            // Bn_NodeBranch_3) from UIInput widgets and sends them unchanged in the
		            // episode_setting request.
		            string nodeLastClearInput = _pageGo.transform.Find("Anchor/Menu/Bn_NodeLastClear").GetComponent<UIInput>().value;
		            string[] nodeBranchInput = new string[3];
		            for (int i = 0; i < nodeBranchInput.Length; i++)
		            {
		                nodeBranchInput[i] = _pageGo.transform.Find(string.Format("Anchor/Menu/Bn_NodeBranch_{0}", i + 1)).GetComponent<UIInput>().value;
		            }
		            Protocol.InputData episodeSettingInput = Protocol.EpisodeSettingProtocol.MakeInput(nodeLastClearInput, nodeBranchInput);
		            Pj1.RequestWww("episode_setting", episodeSettingInput, true);

		            break;

		    }
		}
	}
}
