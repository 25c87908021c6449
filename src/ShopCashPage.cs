using UnityEngine;

/// <summary>
/// Camp shop page hosting the gold, silver, food, marker and scoch stone tabs; callers set
/// _tabPage before Activate to pick the opening tab.
/// </summary>
public class ShopCashPage : BasePage
{
	public enum Tab
	{
		Invalid = 0,
		Gold,
		Silver,
		Food,
		Marker,
		ScochStone,
		Cash,
	}

	static readonly Tab[] kTabs = { Tab.Gold, Tab.Silver, Tab.Food, Tab.Marker, Tab.ScochStone };

	/// <summary>
	/// Read in Activate and reset to Invalid on Deactivate; Invalid and Cash open the gold tab.
	/// </summary>
	public Tab _tabPage = Tab.Invalid;

	private GameObject _pageGo;
	private GameObject _noticeGo;

	private ShopGoldPage _shopGoldPage;
	private ShopSilverPage _shopSilverPage;
	private ShopFoodPage _shopFoodPage;
	private ShopMarkerPage _shopMarkerPage;
	private ShopScochStonePage _shopScochStonePage;

	public override string GetPageName() { return "ShopCashPage"; }

	public override void Init()
	{
		base.Init();

		_pageGo = Util.AddUiPage(14, "UiPage/UI_Shop_Cash", true, true, true, true);
		_pageGo.SetActive(false);

		Transform tr = _pageGo.transform;
		_shopGoldPage = new ShopGoldPage();
		_shopGoldPage.Init(this, tr.Find("Anchor/Tab_Gold").gameObject);
		_shopSilverPage = new ShopSilverPage();
		_shopSilverPage.Init(this, tr.Find("Anchor/Tab_Silver").gameObject);
		_shopFoodPage = new ShopFoodPage();
		_shopFoodPage.Init(this, tr.Find("Anchor/Tab_Food").gameObject);
		_shopMarkerPage = new ShopMarkerPage();
		_shopMarkerPage.Init(this, tr.Find("Anchor/Tab_Marker").gameObject);
		_shopScochStonePage = new ShopScochStonePage();
		_shopScochStonePage.Init(this, tr.Find("Anchor/Tab_ScochStone").gameObject);

		// The notice sits above the tabs so a purchase result draws over the product list.
		_noticeGo = tr.Find("Anchor/Notice").gameObject;
		NGUITools.SetLayer(_noticeGo, _pageGo.layer + 1);
		_noticeGo.SetActive(false);
	}

	public override void Uninit()
	{
		if (_isInit == false)
			return;

		base.Uninit();

		_shopGoldPage.Uninit();
		_shopSilverPage.Uninit();
		_shopFoodPage.Uninit();
		_shopMarkerPage.Uninit();
		_shopScochStonePage.Uninit();
		_shopGoldPage = null;
		_shopSilverPage = null;
		_shopFoodPage = null;
		_shopMarkerPage = null;
		_shopScochStonePage = null;

		_noticeGo = null;
		Object.Destroy(_pageGo);
		_pageGo = null;
	}

	public override void Activate()
	{
		// Callers that jump here from another page activate it without Init.
		if (_isInit == false)
			Init();

		base.Activate();

		_pageGo.SetActive(true);
		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_상점);

		TabManager(_tabPage);

		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CASH);
	}

	public override void Deactivate()
	{
		base.Deactivate();

		DeactivateTabs(Tab.Invalid);
		_noticeGo.SetActive(false);

		// Reset so the next Activate opens the gold tab unless a caller sets a tab again.
		_tabPage = Tab.Invalid;

		_pageGo.SetActive(false);

		CommonUi._topUiOfCampPage.Deactive();
		CommonUi._basicMsgBox.Deactivate();

		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CAMP);
	}

	public override void Update()
	{
		base.Update();

		_shopMarkerPage.Update();
	}

	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		// Each tab registered its own event handler in its Init.
		return false;
	}

	public override void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
			return;

		switch (uiObj.name)
		{
			case "Bn_Close":
				if (AvailableEsc)
					Close();
				break;
			case "Bn_Notice_Ok":
				_noticeGo.SetActive(false);
				break;
			case "Bn_Help":
				CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.상점);
				break;
			default:
				// Tab buttons are named Bn_<Tab>_Off, e.g. Bn_Silver_Off.
				foreach (Tab tab in kTabs)
				{
					if (uiObj.name == string.Format("Bn_{0}_Off", tab))
						TabManager(tab);
				}
				break;
		}
	}

	public override void Close()
	{
		// With a previous page recorded SetNextPage returns to it directly, so this page closes itself.
		if (UiUtil.PreviousPage != null)
			Deactivate();

		SetNextPage("CampMainPage");
	}

	public void ActiveGold()
	{
		TabManager(Tab.Gold);
	}

	public void ActiveSilver()
	{
		TabManager(Tab.Silver);
	}

	public void NoticeView(string notice)
	{
		_noticeGo.transform.Find("Label").GetComponent<UILabel>().text = notice;
		_noticeGo.SetActive(true);

		// A purchase changed the currencies shown on the top bar.
		CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
	}

	/// <summary>
	/// Contract goods are delivered by mail, so the shop is left for the message page; pages kept
	/// open under the shop are closed first so none is restored over it.
	/// </summary>
	public void GoToMessagePage()
	{
		UiUtil.ClearPreviousPage();
		Pj1._gameMgr._stageMgr._curStage.AllPageClose();
		SetNextPage("MessagePage");
	}

	void TabManager(Tab tab)
	{
		if (System.Array.IndexOf(kTabs, tab) < 0)
			tab = Tab.Gold;

		foreach (Tab t in kTabs)
		{
			_pageGo.transform.Find(string.Format("Anchor/Tab_Bn/Bn_{0}_On", t)).gameObject.SetActive(t == tab);
			_pageGo.transform.Find(string.Format("Anchor/Tab_Bn/Bn_{0}_Off", t)).gameObject.SetActive(t != tab);
		}

		DeactivateTabs(tab);

		if (tab == Tab.Gold && _shopGoldPage.IsActive() == false) _shopGoldPage.Activate();
		if (tab == Tab.Silver && _shopSilverPage.IsActive() == false) _shopSilverPage.Activate();
		if (tab == Tab.Food && _shopFoodPage.IsActive() == false) _shopFoodPage.Activate();
		if (tab == Tab.Marker && _shopMarkerPage.IsActive() == false) _shopMarkerPage.Activate();
		if (tab == Tab.ScochStone && _shopScochStonePage.IsActive() == false) _shopScochStonePage.Activate();

		// The top bar shows the scoch stone counter on its own tab and cash on the others.
		if (tab == Tab.ScochStone)
			CommonUi._topUiOfCampPage.ActiveScochStonePoint();
		else
			CommonUi._topUiOfCampPage.ActiveCashInfo();
	}

	/// <summary>
	/// Deactivates every active tab except keep.
	/// </summary>
	void DeactivateTabs(Tab keep)
	{
		if (keep != Tab.Gold && _shopGoldPage.IsActive()) _shopGoldPage.Deactivate();
		if (keep != Tab.Silver && _shopSilverPage.IsActive()) _shopSilverPage.Deactivate();
		if (keep != Tab.Food && _shopFoodPage.IsActive()) _shopFoodPage.Deactivate();
		if (keep != Tab.Marker && _shopMarkerPage.IsActive()) _shopMarkerPage.Deactivate();
		if (keep != Tab.ScochStone && _shopScochStonePage.IsActive()) _shopScochStonePage.Deactivate();
	}
}
