/*
 * Page that hosts two sub-views, HeroBook and CollectedHero, under one prefab and switches between
 * them with a pair of tab buttons. Activate calls Init whenever _isInit is false, selects the
 * collection tab through ButtonManager and shows the shared top bar. Deactivate hides both
 * sub-views and then calls Uninit, which destroys the page object. While the page is inactive,
 * Update, OnGameEvent and OnClick return at once; otherwise they forward to both sub-views.
 * RecieveHeroBookInfo resets the book data and refills it from a server XML reply.
 */
using System;
using System.Xml;
using UnityEngine;

public class BookPage : BasePage
{
	private GameObject _pageGo;
	private HeroBook _heroBook = null;
    private CollectedHero _collectedHero = null;
    private GameObject _btnCollect_On;
    private GameObject _btnCollect_Off;
    private GameObject _btnAchievement_On;
    private GameObject _btnAchievement_Off;

	public override string GetPageName()
	{
		return "BookPage";
	}

	public override void Init()
	{
        base.Init();

        // The page is created hidden; Activate shows it.
        _pageGo = Util.AddUiPage(14, "UiPage/UI_HeroBook");
		_pageGo.SetActive(false);
		
		_heroBook = new HeroBook();
        // Both sub-views receive this page and their own child root. From then on they are driven
        // through the forwarding methods below.
        _heroBook.Init(this, _pageGo.transform.Find("Anchor/Page_Book").gameObject);

        _collectedHero = new CollectedHero();
        _collectedHero.Init(this, _pageGo.transform.Find("Anchor/Page_CollectedHero").gameObject);

        _btnCollect_On = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Collection_On").gameObject;
        _btnCollect_Off = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Collection_Off").gameObject;
        _btnAchievement_On = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Achievement_On").gameObject;
        _btnAchievement_Off = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Achievement_Off").gameObject;
	}

	public override void Uninit()
	{
        // Returns early when the page was never initialised, since the sub-views and tab buttons
        // would still be null.
        if (false == _isInit)
        {
            return;
        }
        base.Uninit();

		_heroBook.Uninit();
		_heroBook = null;

        _collectedHero.Uninit();
        _collectedHero = null;

        _btnCollect_On = null;
        _btnCollect_Off = null;
        _btnAchievement_On = null;
        _btnAchievement_Off = null;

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

        // Passing the Off button of the collection tab selects that tab, as if the user had
        // clicked it. The page is made active just above, which ButtonManager needs for its
        // activeInHierarchy checks.
        ButtonManager(_btnCollect_Off);

        CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_도감);
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
		_pageGo.SetActive(false);

		if (_heroBook.IsActive() == true)
		{
			_heroBook.Deactive();
		}

        if (_collectedHero.IsActive() == true)
        {
            _collectedHero.Deactive();
        }

        CommonUi._topUiOfCampPage.Deactive();
        // Uninit runs on every deactivate, so the page object and sub-views are destroyed here and
        // rebuilt by the next Activate.
        Uninit();
	}
	
	public GameObject GetUIObject()
	{
		return _pageGo;
	}

	public override void Update()
	{
		if(IsActive() == false)
		{
			return;
		}
		
        base.Update();

		_heroBook.Update();

        _collectedHero.Update();
	}
	
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
	    if (IsActive() == false)
        {
            return false;
        }

        bool isFinishNow = false;

        switch (gameEvent)
        {
		case Pj1.GameEvent.HeroBookInfoOutput:
			isFinishNow = true;
			break;
        }

        isFinishNow = _heroBook.OnGameEvent(gameEvent, eventData);
        isFinishNow = _collectedHero.OnGameEvent(gameEvent, eventData);

        return isFinishNow;
	}
	
	public override void OnClick(GameObject uiObj)
	{
	    if(IsActive() == false)
		{
			return;
		}
		
		// Page-level buttons are handled here. Afterwards the click is passed to both sub-views
		// whatever its name.
		switch(uiObj.name)
		{
		   case "Bn_Close":	
				Close();
        		break;
            case "Bn_Help":
                CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.도감);
                break;
            // Only Off buttons switch tabs; a click on the already active On button does nothing
            // here.
            case "Bn_Collection_Off":
            case "Bn_Achievement_Off":
                ButtonManager(uiObj);
                break;
		}

		_heroBook.OnClick(uiObj);
        _collectedHero.OnClick(uiObj);
	}
	
	public override void Close()
	{
		// Closing hides CollectedHero and any open tooltip, then requests the camp main page.
		if (_collectedHero.IsActive())
		{
			_collectedHero.Deactive();
		}
        CommonUi.TooltipClear();
		SetNextPage("CampMainPage");
	}

    /// <summary>
    /// Switches tabs only for the two Off buttons. Example: clicking Bn_Achievement_Off shows
    /// Collection_Off and Achievement_On, so HeroBook is hidden and CollectedHero is shown. Each
    /// sub-view follows whether its On button is now active in the hierarchy, and that is only true
    /// while _pageGo is active.
    /// </summary>
    private void ButtonManager(GameObject uiObj)
    {
        if (uiObj == _btnCollect_Off || uiObj == _btnAchievement_Off)
        {
            _btnCollect_On.SetActive(uiObj == _btnCollect_Off);
            _btnCollect_Off.SetActive(!(uiObj == _btnCollect_Off));
            _btnAchievement_On.SetActive(uiObj == _btnAchievement_Off);
            _btnAchievement_Off.SetActive(!(uiObj == _btnAchievement_Off));

            _heroBook.SetActive(_btnCollect_On.activeInHierarchy);
            _collectedHero.SetActive(_btnAchievement_On.activeInHierarchy);
        }
    }

    private void RequestHeroBookInfo()
    {
        Pj1.RequestWww("herobook_info", Protocol.HeroBookInfo.MakeInput());
    }

    /// <summary>
    /// Clears the cached person-code list and the episode data before parsing, so a reply replaces
    /// the old data instead of adding to it. The reply root must contain acquired_person_codes and
    /// herobook_info elements.
    /// </summary>
    private void RecieveHeroBookInfo(XmlDocument outputDoc)
    {
        GameData._bookData.ClearPersonCodeList();
		GameData._bookData.ClearCollectedHeroInEpisode();

        XmlNode retNode = outputDoc.DocumentElement;
        GameData._bookData.SetPersonCodeList(retNode["acquired_person_codes"].InnerText);
        GameData._bookData.SetCollectedHeroInEpisode(retNode["herobook_info"]);
    }
}
