/*
 * Blacksmith page with Enchant, Extract and Polish tabs, each backed by its own sub-page, plus an
 * item list, a hero navigator, a speech balloon and an idle smith animation. Activate builds the
 * page on first use, picks the top-bar display and the opening tab from the tab property, and
 * routes the choice through TabManager, which the tab buttons also use. The Extract and Polish
 * tabs respond only when their tutorial flags are set. Choosing a hero in the navigator fills the
 * item list for that hero, in a different mode while the polish sub-page is open. While the static
 * ImpossibleBack flag is set, as the polish result popup does, the close button is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ItemType = ItemData.Type;

public class ShopBlacksmithPage : BasePage
{
    /// <summary>
    /// Invalid is the value Deactivate resets to; Activate opens the enchant tab for both Invalid
    /// and Enchant.
    /// </summary>
    public enum Tab
    {
        Invalid = 0,
        Enchant,
        Extract,
        Polish
    }

	private GameObject _pageGo;
    private GameObject _btnEnchantOn;
    private GameObject _btnEnchantOff;
    private GameObject _btnExtractOn;
    private GameObject _btnExtractOff;
    private GameObject _btnPolishOn;
    private GameObject _btnPolishOff;

    private ItemEnchantPage _enchantPage;
    private ItemExtractPage _extractPage;
    private ItemPolishPage _polishPage;

    private SkeletonAnimation _smithSkeleton;
    /// <summary>
    /// Seconds before the next idle animation roll; replaced by the real clip length in Init and
    /// after each roll.
    /// </summary>
    private float _smithAnimationTime = 5;
    private float _smithAnimationTimer = 0.0f;

    public BlacksmithItemListView _itemListView;
    public HeroNaviPage _heroNaviPage;
    private Balloon _balloon;
	
    /// <summary>
    /// Set before Activate to choose the opening tab; Deactivate resets it to Invalid.
    /// </summary>
    public ShopBlacksmithPage.Tab tab
    {
        set;
        get;
    }

    /// <summary>
    /// Static, so the block outlives any single page instance and can be set from other classes
    /// without a page reference.
    /// </summary>
    private static bool _impossibleBack = false;

    public static bool ImpossibleBack
    {
        get
        {
            return _impossibleBack;
        }

        set
        {
            _impossibleBack = value;
        }

    }

	public override string GetPageName()
	{
		return "ShopBlacksmithPage";
	}
	
	public GameObject GetPageGo()
	{
		return _pageGo;
	}

	public override void Init()
	{
        base.Init();

		// The page stays active while children are looked up and sub-pages are initialised, and is
		// hidden at the end of Init.
		_pageGo = Util.AddUiPage(14, "UiPage/UI_shop_blacksmith");
				
		_pageGo.SetActive(true);

        _btnEnchantOn = _pageGo.transform.FindChild("Anchor/Tab_Bn/Bn_Enchant_On").gameObject;
        _btnEnchantOff = _pageGo.transform.FindChild("Anchor/Tab_Bn/Bn_Enchant_Off").gameObject;
        _btnExtractOn = _pageGo.transform.FindChild("Anchor/Tab_Bn/Bn_Extract_On").gameObject;
        _btnExtractOff = _pageGo.transform.FindChild("Anchor/Tab_Bn/Bn_Extract_Off").gameObject;
        _btnPolishOn = _pageGo.transform.FindChild("Anchor/Tab_Bn/Bn_Polish_On").gameObject;
        _btnPolishOff = _pageGo.transform.FindChild("Anchor/Tab_Bn/Bn_Polish_Off").gameObject;

        // The tab light objects are moved one layer above the page.
        NGUITools.SetLayer(_btnEnchantOn.transform.FindChild("Tab_light").gameObject, _pageGo.layer + 1);
        NGUITools.SetLayer(_btnExtractOn.transform.FindChild("Tab_light").gameObject, _pageGo.layer + 1);

        _enchantPage = new ItemEnchantPage();
        _enchantPage.Init(_pageGo, this);

        _extractPage = new ItemExtractPage();
        _extractPage.Init(_pageGo, this);

        _polishPage = new ItemPolishPage();
        _polishPage.Init(_pageGo, this);

        _itemListView = new BlacksmithItemListView();
        _itemListView.Init(_pageGo.transform.FindChild("Anchor/ItemListView").gameObject);

        _heroNaviPage = new HeroNaviPage();
        _heroNaviPage.Init(OnNaviHeroSelection, UiUtil.LayerName.UI_1_2);

        _balloon = _pageGo.transform.Find("Anchor/NPC/NPC_Talk").GetComponent<Balloon>();

        _smithSkeleton = _pageGo.transform.FindChild("Anchor/NPC/NPC_Smith").GetComponent<SkeletonAnimation>();
        // The idle timer's first period is the length of the standard clip.
        _smithAnimationTime = Ani.GetDur(_smithSkeleton, "smith_standard", 0);

        // The NPC group, which includes the speech balloon, is drawn one layer above the page.
        NGUITools.SetLayer(_pageGo.transform.Find("Anchor/NPC").gameObject, _pageGo.layer + 1);
        
        _pageGo.SetActive(false);
	}
	
	public override void Uninit()
	{
        if (false == _isInit)
        {
            return;
        }

        base.Uninit();
        
        _enchantPage.Uninit();
        _enchantPage = null;

        _extractPage.Uninit();
        _extractPage = null;

        _polishPage.Uninit();
        _polishPage = null;

        _heroNaviPage.Uninit();
        _heroNaviPage = null;

        _itemListView.Uninit();
        _itemListView = null;

		UnityEngine.Object.Destroy(_pageGo);
		_pageGo = null;
	}

	public override void Activate()
	{
		if(_isInit == false)
		{
			Init();
		}
		
		base.Activate();
		
		_pageGo.SetActive(true);

        CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_대장간);
        // The Polish tab shows stone points in the top bar; every other tab shows cash.
        if (ShopBlacksmithPage.Tab.Polish == tab)
        {
            CommonUi._topUiOfCampPage.ActiveScochStonePoint();
        }
        else
        {
            CommonUi._topUiOfCampPage.ActiveCashInfo();
        }
        RefreshUserInfo();

        // Invalid and Enchant both fall through to the enchant tab.
        if(ShopBlacksmithPage.Tab.Extract == tab)
        {
            TabManager(_btnExtractOff);
        }
        else if(ShopBlacksmithPage.Tab.Polish == tab)
        {
            TabManager(_btnPolishOff);
        }
        else
        {
            TabManager(_btnEnchantOff);
        }

        Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.BLACKSMITH);

        Pj1._soundMgr.AddSound("mlv_satisfied_man_4_ver2");
	}
	
	public override void Deactivate()
	{
        // Each sub-page is closed only if it is open. The hero navigator and the message box are
        // closed unconditionally.
        if (_enchantPage.IsActive())
        {
            _enchantPage.Deactivate();
        }

        if (_extractPage.IsActive())
        {
            _extractPage.Deactivate();
        }

        if (_polishPage.IsActive())
        {
            _polishPage.Deactive();
        }

        _heroNaviPage.Deactivate();
		_pageGo.SetActive(false);

        CommonUi._topUiOfCampPage.Deactive();
        CommonUi._basicMsgBox.Deactivate();
		
		base.Deactivate();

        // Because the tab is reset here, the next Activate opens on Enchant unless a caller sets
        // tab again.
        tab = ShopBlacksmithPage.Tab.Invalid;

		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CAMP);
	}

    public void SetEnchantItem(ItemData.Item itemData = null)
    {

    }

	public override void Update()
	{
        if (IsActive())
        {
            base.Update();
        }

        _enchantPage.Update();
        _heroNaviPage.Update();

        _smithAnimationTimer += Time.deltaTime;
        // When the current clip's time runs out, roll 0 to 99. Values above 80 (81 to 99, 19
        // percent) play the one-shot smith_standard2; anything else loops smith_standard. The
        // timer then waits for that clip's length. Example: a roll of 85 plays smith_standard2,
        // and the next roll comes after its duration.
        if (_smithAnimationTimer >= _smithAnimationTime)
        {
            _smithAnimationTimer = 0;

            int rand = UnityEngine.Random.Range(0, 100);
            if (rand > 80)
            {
                Ani.Play(_smithSkeleton, "smith_standard2");
                _smithAnimationTime = Ani.GetDur(_smithSkeleton, "smith_standard2", 0);
            }
            else
            {
                Ani.PlayLoop(_smithSkeleton, "smith_standard");
                _smithAnimationTime = Ani.GetDur(_smithSkeleton, "smith_standard", 0);
            }
        }
	}

    private void RefreshUserInfo()
    {
        CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
    }

    public void SetSpeach(string speach)
    {
        bool isAppear = true;

        // The balloon is hidden while a tutorial is running, and in that case the given text is
        // not applied.
        if (null != Pj1._tutorialMgr && Pj1._tutorialMgr.IsStartTutorial())
        {
            isAppear = false;
        }

        if (isAppear)
        {
            _balloon.gameObject.SetActive(true);
            _balloon.SetSpeach(speach);
        }
        else
        {
            _balloon.gameObject.SetActive(false);
        }
    }

	public override void OnClick(GameObject uiObj)
	{
	    base.OnClick(uiObj);
		
		switch(uiObj.name)
		{
			case "Bn_Enchant_Off":
            case "Bn_Extract_Off":
            case "Bn_Polish_Off":
				// The shared CommonItem index is cleared before the new tab is set up.
				CommonItem.ClearCommonItemIndex();
                TabManager(uiObj);
				break;
            case "Bn_Quest_Off":
                ActiveNone();
                break;
			case "Bn_Close":
                // Close is ignored while ImpossibleBack is set, for example during the polish
                // result popup.
                if (false == ImpossibleBack)
                {
                    Close();
                }
				break;
			case "Bn_Help":
                CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.대장간);
        		break;
		}

        // The item list receives every click, including the tab clicks handled above.
        _itemListView.OnClick(uiObj);
	}
	
	public override void Close()
	{
        // Deactivate is called here only when a previous page is recorded; otherwise only the page
        // change is requested.
        if (null != UiUtil.PreviousPage)
        {
        	Deactivate();
        }
        
    	SetNextPage("CampMainPage");
	}

    public void ActiveHeroNavi(string filterId = "0")
    {
        _heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), filterId, OnFilterChange);
    }

    public void SetHierarchy(bool act)
    {
        if (true == act)
        {
            _heroNaviPage.Appear();
        }
        else
        {
            _heroNaviPage.Hide();
        }
    }

    /// <summary>
    /// Hides every tab and sub-page. The extract and polish buttons are reset only when their
    /// tutorial flags enable those tabs.
    /// </summary>
    private void ActiveNone()
    {
        _btnEnchantOn.SetActive(false);
        _btnEnchantOff.SetActive(true);

        if (true == TutorialGlobalData._activeItemExtractPage)
        {
            _btnExtractOn.SetActive(false);
            _btnExtractOff.SetActive(true);
        }

        if (true == TutorialGlobalData._activePolishPage)
        {
            _btnPolishOn.SetActive(false);
            _btnPolishOff.SetActive(true);
        }

        _enchantPage.SetActive(false);
        _extractPage.SetActive(false);
        _polishPage.Deactive();
        _itemListView.Deactive();
    }

	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
        bool res = false;
		
        return res;
	}
	
    /// <summary>
    /// Selects the tab whose Off button is passed. Example: passing _btnExtractOff turns Enchant
    /// off, shows Extract_On, activates the extract page and closes polish if it was open. Each On
    /// state is read back through activeInHierarchy, which is true only while the page object is
    /// active, so Activate shows the page first. Passing any other object turns every enabled tab
    /// off.
    /// </summary>
    private void TabManager(GameObject uiObj)
    {
        _btnEnchantOn.SetActive(uiObj == _btnEnchantOff);
        _btnEnchantOff.SetActive(!_btnEnchantOn.activeInHierarchy);
        _enchantPage.SetActive(_btnEnchantOn.activeInHierarchy);

        if (true == TutorialGlobalData._activeItemExtractPage)
        {
            _btnExtractOn.SetActive(uiObj == _btnExtractOff);
            _btnExtractOff.SetActive(!_btnExtractOn.activeInHierarchy);
            _extractPage.SetActive(_btnExtractOn.activeInHierarchy);
        }

        if (true == TutorialGlobalData._activePolishPage)
        {
            _btnPolishOn.SetActive(uiObj == _btnPolishOff);
            _btnPolishOff.SetActive(!_btnPolishOn.activeInHierarchy);
            // Polish uses Active and Deactive guarded by IsActive, so picking the same state twice
            // does not restart it.
            if (_btnPolishOn.activeInHierarchy)
            {
                if (false == _polishPage.IsActive())
                {
                    _polishPage.Active();
                }
            }
            else
            {
                if (true == _polishPage.IsActive())
                {
                    _polishPage.Deactive();
                }
            }
        }
    }

	void OnNaviHeroSelection(int selItemIdx)
	{
        // A selItemIdx of -1 is ignored. When the current selection yields hero code 0,
        // GetSelectionHeroCode(0) is tried instead. If neither resolves to a hero, nothing
        // changes.
        if (-1 != selItemIdx)
        {
            CommonItem.ClearCommonItemIndex();

            HeroData.Hero hero = null;

            uint heroCode = _heroNaviPage.GetSelectionHeroCode();
            if (0 == heroCode)
            {
                heroCode = _heroNaviPage.GetSelectionHeroCode(0);
            }
            if (0 != heroCode)
            {
                hero = GameData._heroData.GetHeroDataFromCode(heroCode);
            }

            if (null == hero)
            {
                return;
            }

            // The list mode is 2 while the polish sub-page is open and 0 otherwise. The chosen
            // hero is then remembered in the navigator.
            _itemListView.ItemView(hero._id, null, (true == _polishPage.IsActive()) ? 2 : 0);

            _heroNaviPage._lastSelectedHeroCode = hero._code;
        }
	}

	void OnFilterChange(string newFilterId)
	{	
		// Rebuilds the hero list for the new filter. If any heroes remain, a click on the first
		// entry is simulated; with an empty result no click is made.
		List<uint> filteringHeroCodeList = HeroNaviPage.GetFilteringHeroCodeList(newFilterId);
		_heroNaviPage.ResetHeroList(filteringHeroCodeList);
        if (0 < filteringHeroCodeList.Count)
        {
            _heroNaviPage._heroNaviScrollList._htHorScrollList.OnClick(_heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[0]._go);
        }
	}
}
