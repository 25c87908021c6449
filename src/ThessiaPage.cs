/*
 * Runs a camp page with two tabs, a fire tab and a skin tab, each driven by a sub-page object
 * bound to part of this page's UI prefab. Init creates the prefab and both sub-pages. Activate
 * initializes when needed and opens the skin tab. Deactivate hides everything and calls Uninit, so
 * each visit rebuilds the page. Update, server events and clicks are passed on to both sub-pages,
 * which call back through SetSpeach and ActBtnHelp.
 */
using UnityEngine;
using System;
using Protocol;
// using CallbackDef;

public class ThessiaPage : BasePage
{
	private GameObject _pageGo = null;

	private GameObject _btnFireOn = null;
	private GameObject _btnFireOff = null;
	private GameObject _btnSkinOn = null;
	private GameObject _btnSkinOff = null;
	private GameObject _btnHelp = null;

	private HeroFirePage _heroFirePage = null;
	private HeroSkinPage _heroSkinPage = null;

	private Balloon _balloon = null;

	/// <summary>
	/// Checked only when Bn_Close is clicked; while false the close button does nothing.
	/// </summary>
	private bool _possibleBack = true;
	
	public ThessiaPage()
	{}
	
	public bool PossibleBack
	{
		get { return _possibleBack; }
		set { _possibleBack = value; }
	}

	public override string GetPageName()
	{
		return "ThessiaPage";
	}

	public GameObject GetPageGo()
	{
		return _pageGo;
	}

	public override void Init()
	{
		base.Init();

		// The page prefab is created hidden and only shown in Activate.
		_pageGo = Util.AddUiPage(14, "UiPage/UI_ThessiaPage");
		_pageGo.SetActive(false);

		_btnFireOn = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Fire_On").gameObject;
		_btnFireOff = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Fire").gameObject;
		_btnSkinOn = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Skin_On").gameObject;
		_btnSkinOff = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Skin").gameObject;
		_btnHelp = _pageGo.transform.Find("Anchor/Frame/Bn_Help").gameObject;

		// layer
		_pageGo.transform.FindChild("Anchor/NPC/Pop_Npc/NPC_thessia").gameObject.layer = _pageGo.layer + 1;

		// Both sub-pages get this page so they can set the NPC speech and toggle the help button.
		_heroFirePage = new HeroFirePage();
		_heroFirePage.Init(this,
			_pageGo.transform.Find("Anchor/Page_HeroFire").gameObject);

		_heroSkinPage = new HeroSkinPage();
		_heroSkinPage.Init(this,
			_pageGo.transform.Find("Anchor/Page_HeroSkin"));

		_balloon = _pageGo.transform.Find("Anchor/NPC/NPC_Talk")
			.GetComponent<Balloon>();

		// layer 
		NGUITools.SetLayer(_pageGo.transform.Find("Anchor/NPC").gameObject, _pageGo.layer + 1);
	}

	public override void Uninit()
	{
		// Does nothing when not initialized.
		if (!_isInit) return;
		base.Uninit();

		_btnHelp = null;

		if (_heroSkinPage != null)
			_heroSkinPage.Uninit();
		_heroSkinPage = null;

		if (_heroFirePage != null)
			_heroFirePage.Uninit();
		_heroFirePage = null;

		_btnFireOn = null;
		_btnFireOff = null;
		_btnSkinOn = null;
		_btnSkinOff = null;

		UnityEngine.Object.Destroy(_pageGo);
		_pageGo = null;
	}

	/** *********************************************************************
	public: <br> 페이지 Active() 시 초기화 <br>
	***************************************************************************
	*/
	public override void Activate()
	{
		// Initialized here because Deactivate uninitializes the page and the stage adds it without
		// calling Init.
		if (!_isInit) Init();
		base.Activate();

		// Opens the skin tab. Passing _btnSkinOff shows Bn_Skin_On and Bn_Fire, hides the other
		// two, deactivates the fire sub-page and activates the skin sub-page.
		TabManager(_btnSkinOff);
		_pageGo.SetActive(true);

		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.THESSIA);

		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_테시아);
	}

	/** *********************************************************************
	public: <br> 페이지 Deactive() 시 UI초기화 <br>
	***************************************************************************
	*/
	public override void Deactivate()
	{
		// Only the fire sub-page is deactivated by name here; Uninit at the end tears down both
		// sub-pages and destroys the prefab.
		base.Deactivate();
		
		// class
		if (_heroFirePage.IsActive())
			_heroFirePage.Deactive();

		_pageGo.SetActive(false);
		CommonUi._topUiOfCampPage.Deactive();
		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CAMP);
		Uninit();
	}

	/** *********************************************************************
	public: <br> 매프레임 Update() <br>
	***************************************************************************
	*/
	public override void Update()
	{
		base.Update();

		_heroFirePage.Update();
		if (_heroSkinPage != null)
			_heroSkinPage.Update();
	}

	/** *********************************************************************
	public: <br> 서버로부터 받은 이벤트 receive <br>
	***************************************************************************
	*/
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!IsActive()) return false;

		bool retVal = false;

		// Each event is offered to the skin sub-page and then to the fire sub-page.
		retVal = _heroSkinPage.OnGameEvent(gameEvent, eventData);
		retVal = _heroFirePage.OnGameEvent(gameEvent, eventData);

		return retVal;
	}

	/** *********************************************************************
	public: <br> 버튼클릭이벤트 콜하는 이벤트 <br>
	***************************************************************************
	*/
	public override void OnClick(GameObject uiObj)
	{
		if (!IsActive()) return;

		switch (uiObj.name)
		{
		case "Bn_Close":
			if (PossibleBack)
				Close();
			break;
		// The tab buttons are the off-state objects, so the clicked one is what TabManager
		// compares against.
		case "Bn_Fire":
		case "Bn_Skin":
			TabManager(uiObj);
			break;
		case "Bn_Help":
			CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.테시아);
			break;
		// This object matches neither off button, so TabManager hides both On buttons and
		// deactivates both sub-pages.
		case "Bn_Quest_Off":
			TabManager(uiObj);
			break;
		}

		// Every click is also forwarded to both sub-pages, and each ignores it unless it is
		// active.
		_heroSkinPage.OnClick(uiObj);
		_heroFirePage.OnClick(uiObj);
	}
	
	public override void Close()
	{
		// Closing switches back to the camp main page.
		SetNextPage("CampMainPage");
	}
	
	public void SetSpeach(string speach)
	{
		_balloon.SetSpeach(speach);
	}

	//====================================================
	// Private
	//====================================================

	/** *********************************************************************
	public: <br><br>
	***************************************************************************
	*/
	private void TabManager(GameObject uiObj)
	{
		// Exactly the tab whose off button was passed shows its On button, and that sub-page is
		// activated. Every other tab is reset and deactivated.
		_btnFireOn.SetActive(uiObj == _btnFireOff);
		_btnFireOff.SetActive(uiObj != _btnFireOff);
		_btnSkinOn.SetActive(uiObj == _btnSkinOff);
		_btnSkinOff.SetActive(uiObj != _btnSkinOff);

		if (_btnFireOn.activeSelf)
		{
			_heroFirePage.Active();
		}
		else
		{
			_heroFirePage.Deactive();
		}

		if (_btnSkinOn.activeSelf)
		{
			_heroSkinPage.Active();
		}
		else
		{
			_heroSkinPage.Deactive();
		}
	}

	/// <summary>
	/// Skips the call after Uninit has cleared the button.
	/// </summary>
	public void ActBtnHelp(bool act)
	{
		if (_btnHelp != null)
			_btnHelp.SetActive(act);
	}
}
