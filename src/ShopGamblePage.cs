/*
 * Hosts a gamble shop screen: a page with an item tab and a card tab, each backed by its own
 * subpage object built inside this page's prefab. Init builds the prefab and both subpages.
 * Activate shows the page, picks a random greeting and opens the tab named by _tabPage; Deactivate
 * closes any open subpage and resets that choice. Every frame, Update forwards to the item subpage
 * and cycles the NPC's idle animation. Clicks switch tabs, close the page or open help, and
 * GoToShop hands off to the cash shop.
 */
using UnityEngine;

public class ShopGamblePage : BasePage
{
	public enum TabPage
	{
		Invalid = 0,
		Item,
		Card,
	}

	/// <summary>
	/// Callers set this to Card before Activate to open the card tab; any other value opens the
	/// item tab. Deactivate resets it to Invalid.
	/// </summary>
	public TabPage	_tabPage = TabPage.Invalid;
	private UnityEngine.GameObject _pageGo;

	private UnityEngine.GameObject _tabItemGo;
	private UnityEngine.GameObject _tabCardGo;

	private UnityEngine.GameObject _btnItemOn;
	private UnityEngine.GameObject _btnItemOff;

	private UnityEngine.GameObject _btnCardOn;
	private UnityEngine.GameObject _btnCardOff;

	private ShopGambleItemPage _shopGambleItemPage;
	private ShopGambleCardPage _shopGambleCardPage;

	// 애니메이션 
	private SkeletonAnimation _gambleAnimationSkeleton;
	private float _gambleAnimationTime;
	private float _gambleAnimationTimer;

	// 말풍선. 
	private Balloon	_balloon;

	public ShopGambleItemPage	GetItemPage()
	{
		return _shopGambleItemPage;
	}

	//#region BasePage interface
	public override string GetPageName() { return "ShopGamblePage"; }
	public UnityEngine.GameObject GetPageGo() { return _pageGo; }

	public override void Init()
	{
		base.Init();

		_pageGo = Util.AddUiPage(14,"UiPage/UI_Shop_Gamble", true, true, true, true);
		_pageGo.SetActive(false);

		UnityEngine.Transform tr = _pageGo.transform;
		_tabItemGo = tr.FindChild("Anchor/Tab_ItemGamble").gameObject;
		_tabCardGo = tr.FindChild("Anchor/Tab_CardGamble").gameObject;

		_btnItemOn = tr.FindChild("Anchor/Tab_Bn/Bn_Item_On").gameObject;
		_btnItemOff = tr.FindChild("Anchor/Tab_Bn/Bn_Item_Off").gameObject;

		_btnCardOn = tr.FindChild("Anchor/Tab_Bn/Bn_Card_On").gameObject;
		_btnCardOff = tr.FindChild("Anchor/Tab_Bn/Bn_Card_Off").gameObject;

		// Moves the NPC and both tab highlights to the layer one above the page's own.
		NGUITools.SetLayer(tr.FindChild("Anchor/NPC/NPC").gameObject, _pageGo.layer + 1);
		NGUITools.SetLayer(_btnItemOn.transform.FindChild("Tab_light").gameObject, _pageGo.layer + 1);
		NGUITools.SetLayer(_btnCardOn.transform.FindChild("Tab_light").gameObject, _pageGo.layer + 1);

		// Each subpage receives this page and its own tab root, so these calls must come after the
		// lookups above.
		_shopGambleItemPage = new ShopGambleItemPage();
		_shopGambleItemPage.Init(this, _tabItemGo);

		_shopGambleCardPage = new ShopGambleCardPage();
		_shopGambleCardPage.Init(this, _tabCardGo);

		// 애니메이션 
		_gambleAnimationSkeleton = tr.FindChild("Anchor/NPC/NPC").GetComponent<SkeletonAnimation>();
		// The first cycle in Update waits for one full length of the standard animation.
		_gambleAnimationTime = Ani.GetDur(_gambleAnimationSkeleton,"gambel_standard");

		// 말풍선. 
		_balloon = tr.FindChild("Anchor/NPC/NPC_Talk").GetComponent<Balloon>();
	}

	public override void Uninit()
	{
		// If Init never ran, nothing was built, so there is nothing to release.
		if(_isInit == false)
			return;
	
		_shopGambleItemPage.Uninit();
		_shopGambleCardPage.Uninit();

		_shopGambleItemPage = null;
		_shopGambleCardPage = null;

		_btnItemOn = null;
		_btnItemOff = null;
		_btnCardOn = null;
		_btnCardOff = null;
		
		_tabItemGo = null;
		_tabCardGo = null;

		Object.Destroy(_pageGo);
		_pageGo = null;
	}

	public override void Activate()
	{
		// Builds the page on first use.
		if(_isInit == false)
			Init();

		base.Activate();

		// This must come before TabManager, which decides by activeInHierarchy and would see every
		// button as inactive while the page is hidden.
		_pageGo.SetActive(true);

		// 말풍선 대사 가져오기. 
		int randomNum = Random.Range(1, 4);
		string speach = TableData.GetStr("db_npc", string.Format("gamble_enter_{0}",randomNum), string.Empty);
		SetSpeach(speach);

		if(_tabPage == TabPage.Card)//카드 탭으로 진입 
			TabManager(_btnCardOff);
		else//기본은 아이템 탭. 
			TabManager(_btnItemOff);

		CommonUi._topUiOfCampPage.Active(_pageGo.layer,TextMacro.TextUI.Text_떠돌이상점);

		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.GAMBLE);

		Pj1._soundMgr.AddSound("mlv_yes_man_2_ver1",false);
	}

	public override void Deactivate()
	{
		base.Deactivate();

		if (_shopGambleItemPage.IsActive())
			_shopGambleItemPage.Deactivate();

		if(_shopGambleCardPage.IsActive())
			_shopGambleCardPage.Deactivate();
		
		// Clears the tab request, so the next Activate defaults to the item tab unless a caller
		// sets it again.
		_tabPage = TabPage.Invalid;

		_pageGo.SetActive(false);

		CommonUi._topUiOfCampPage.Deactive();
		CommonUi._basicMsgBox.Deactivate();
		CommonUi.TooltipClear();

		AvailableEsc = true;
		
		// Switches the daily quest panel back to its CAMP mode, replacing the GAMBLE mode set in
		// Activate.
		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CAMP);
	}

	public override void Update()
	{
		base.Update();

		// Only the item subpage gets a per-frame Update call here.
		_shopGambleItemPage.Update();

		// 애니메이션
		_gambleAnimationTimer += Time.deltaTime;

		if (_gambleAnimationTimer >= _gambleAnimationTime)
		{
			_gambleAnimationTimer = 0.0f;

			// Values 81 to 99, about 19 draws in 100, play the lamp animation; otherwise the
			// standard loop resumes. Either way, the new clip's duration becomes the next wait.
			int randomNum = Random.Range(0, 100);

			if (randomNum > 80)
			{
				Ani.Play(_gambleAnimationSkeleton, "gambel_lamp");//특수 애니메이션. 
				_gambleAnimationTime = Ani.GetDur(_gambleAnimationSkeleton, "gambel_lamp");
			}
			else
			{
				Ani.PlayLoop(_gambleAnimationSkeleton, "gambel_standard");
				_gambleAnimationTime = Ani.GetDur(_gambleAnimationSkeleton, "gambel_standard");
			}
		}
	}

	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		return false;
	}

	public override void OnClick(UnityEngine.GameObject uiObj)
	{
		if(IsActive() == false)
		 	return;

		// Ignores every click while the item subpage is playing its animation, so a tab switch or
		// a close cannot interrupt it.
		if(_shopGambleItemPage.IsActive() == true && _shopGambleItemPage._playingAni == true)
			return;

		switch(uiObj.name)
		{
			case "Bn_Item_Off":
				TabManager(uiObj);
				break;
			case "Bn_Card_Off":
				TabManager(uiObj);
				break;

			case "Bn_Close":
				if(AvailableEsc) 
					Close();
				break;
			case "Bn_Quest_Off":
				ActiveNone();
				break;

			// ? 버튼
			case "Bn_Help":
				CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.떠돌이상인);
				break;
		}
	}

	public void Next()
	{
		SetNextPage("ShopCashPage");
	}

	public void SetSpeach(string speach)
	{
		_balloon.SetSpeach(speach);
	}

	public override void Close()
	{
		Deactivate();
		SetNextPage("CampMainPage");
	}

	public void GoToShop(ShopCashPage.Tab _tab)
	{
		// Looks up the cash shop page in the current stage's page table, sets its tab, activates
		// it and makes it the current page. It also records this page's root as the previous page.
		// This page itself is not deactivated here.
		BasePage dialogPage = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as BasePage;
		ShopCashPage gambleMain = dialogPage as ShopCashPage;

		gambleMain._tabPage = _tab;
		
		gambleMain.Activate();
		Pj1._gameMgr._stageMgr._curStage._curPage = gambleMain;
		
		UiUtil.PreviousPage = _pageGo;
	}

	/// <summary>
	/// Shows both tabs as off and closes whichever subpage is open.
	/// </summary>
	void ActiveNone()
	{
		_btnItemOn.SetActive(false);
		_btnItemOff.SetActive(true);
		_btnCardOn.SetActive(false);
		_btnCardOff.SetActive(true);

		if(_shopGambleItemPage.IsActive()) _shopGambleItemPage.Deactivate();
		if(_shopGambleCardPage.IsActive()) _shopGambleCardPage.Deactivate();
	}
	/// <summary>
	/// Receives the Off button of the tab to open: that tab's On button appears, and the other tab
	/// falls back to Off. Each subpage is then activated or deactivated to match its buttons, but
	/// only when its state actually changes, so picking the already open tab does nothing. Passing
	/// any other object turns both tabs off and closes both subpages.
	/// </summary>
	void TabManager(UnityEngine.GameObject uiObj)
	{
		// 텝 온,오프 처리.
		_btnItemOn.SetActive(uiObj == _btnItemOff);
		_btnItemOff.SetActive(uiObj != _btnItemOff);
		
		_btnCardOn.SetActive(uiObj == _btnCardOff);
		_btnCardOff.SetActive(uiObj != _btnCardOff);

		// 페이지 온. 
		if(_btnItemOn.activeInHierarchy == true && _shopGambleItemPage.IsActive() == false)
			_shopGambleItemPage.Activate();
		else if(_btnItemOff.activeInHierarchy == true && _shopGambleItemPage.IsActive() == true)
			_shopGambleItemPage.Deactivate();

		if(_btnCardOn.activeInHierarchy == true && _shopGambleCardPage.IsActive() == false)
			_shopGambleCardPage.Activate();
		else if(_btnCardOff.activeInHierarchy == true && _shopGambleCardPage.IsActive() == true)
			_shopGambleCardPage.Deactivate();

	}
	//#endregion
}
