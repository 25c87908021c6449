/*
 * Runs the hero fire flow: pick an owned hero, preview it, confirm, ask the server to delete it,
 * then show the result popup. Active fills the HeroNaviPage list and draws the page. Picking a
 * hero in the list sets _hero and _expCount, and Draw shows that hero's model and info. The
 * Bn_HeroFire click opens a message box. Confirming it sends the hero_delete request. The
 * HeroDeleteOutput event opens the result popup, and closing that popup calls OnHeroFireEnd, which
 * removes the hero locally and redraws. _hero and _heroGo carry the current pick across all of
 * these steps.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class HeroFirePage
{
	private bool _isActive;

	// page
	private GameObject _pageGo;
	private GameObject _heroNoneGo;
	private GameObject _heroSelectGo;
	private GameObject _heroGo;

	// Etc
	private ThessiaPage _thessiaPage;
	/// <summary>
	/// The hero currently picked for deletion. It is null when nothing is picked, and Draw then
	/// shows the Hero_None panel.
	/// </summary>
	private HeroData.Hero _hero;
	private HeroNaviPage _heroNaviPage;
	/// <summary>
	/// Created in Init with OnHeroFireEnd as its close callback, so closing this popup finishes the
	/// deletion.
	/// </summary>
	private ItemExtractResultPopup _popupHeroFireResult;
	/// <summary>
	/// The exp cherry reward for _hero, set from its level in OnHeroNaviSelection and shown by
	/// Draw.
	/// </summary>
	private int _expCount;

	//
	// Init & Uninit Function ----------------------------------------
	//
	public void Init (ThessiaPage thessiaPage, GameObject go)
	{
		_thessiaPage = thessiaPage;

		// page
		_pageGo = go;
		_pageGo.SetActive (false);

		_heroNoneGo = _pageGo.transform.FindChild ("Hero_None").gameObject;
		_heroSelectGo = _pageGo.transform.FindChild ("Hero_Select").gameObject;
		_heroNoneGo.SetActive (false);
		_heroSelectGo.SetActive (false);
		
		// hero navi page
		_heroNaviPage = new HeroNaviPage ();
		// OnHeroNaviSelection is the callback for row picks.
		_heroNaviPage.Init (OnHeroNaviSelection, UiUtil.LayerName.UI_1_0);
		// Puts the hero list one layer above this page.
		NGUITools.SetLayer (_heroNaviPage._pageGo, _pageGo.layer + 1);

		// popup
		_popupHeroFireResult = new ItemExtractResultPopup ();
		_popupHeroFireResult.Init (_pageGo, OnHeroFireEnd);
	}
	
	public void Uninit ()
	{
		_heroGo = null;

		_popupHeroFireResult.Uninit ();
		_popupHeroFireResult = null;

		_heroNaviPage.Uninit ();
		_heroNaviPage = null;
		_hero = null;

		_heroNoneGo = null;
		_pageGo = null;
	}
	
	
	
	//
	// Service
	//
	public bool IsActive ()
	{
		return _isActive;
	}
	
	public void Active ()
	{
		_isActive = true;

		// guide text
        _heroNoneGo.transform.Find("Label_Cherry").GetComponent<UILabel>().text = CherryUtil.GetCherryName("exp");

		// start
		List<uint> lHeroCodeList = HeroNaviPage.GetTeamHeroCodeList (0);

        // Activates the list with filter "0", then applies the same filter right away so the rows
        // and their marks exist before the first Draw.
        _heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), 0.ToString(), OnHeroNaviFilterSelection);
        OnHeroNaviFilterSelection(0.ToString());
		Draw ();
		
		_pageGo.SetActive (true);

		string guideMsg = TableData.GetStr ("db_npc", "thessia_herofire_1", "text");
		_thessiaPage.SetSpeach (guideMsg);
	}
	
	public void Deactive ()
	{
		_isActive = false;
		
		// destroy model
		if (_heroGo != null) {
			GameObject.Destroy(_heroGo);
		}
		_heroGo = null;
		
		_hero = null;
        _expCount = 0;

		// "Free" HeroNaviPage
		_heroNaviPage.Deactivate();
		
		// deactive page
		_pageGo.SetActive (false);

		if (_popupHeroFireResult.IsActivate())
			_popupHeroFireResult.Deactivate();
	}
	
	public void Update ()
	{
		if (! IsActive ()) {
			return;
		}

		_heroNaviPage.Update();
	}
	
	/// <summary>
	/// Returns true only when the event was consumed, and does nothing while the page is inactive.
	/// </summary>
	public bool OnGameEvent (Pj1.GameEvent gameEvent, object eventData)
	{
		if (! IsActive ()) {
			return false;
		}
		
		switch (gameEvent) {
		case Pj1.GameEvent.HeroDeleteOutput:
			// The server reply to the hero_delete request sent by RequestHeroFire.
			RecieveHeroFire (eventData as XmlDocument);
			return true;
		default:
			break;
		}
		
		// Only HeroDeleteOutput is reported as handled while the page is active.
		return false;
	}
	
	public void OnClick (GameObject uiObj)
	{
		if (! IsActive ()) {
			return;
		}
		
		switch (uiObj.name) {
		case "Bn_HeroFire": HeroFire(); break;
		}
	}
	
	
	
	// implement ===============================================================
	private void OnHeroNaviFilterSelection(string newFilter)
	{
		// filter
		List<uint> listHeroCode = HeroNaviPage.GetFilteringHeroCodeList (newFilter);

		// refresh
		_heroNaviPage.ResetHeroList (listHeroCode, true, new HeroNaviPage.DefaultSort.FuncSort (FuncSortHandler));

        // select
        _heroNaviPage._heroNaviScrollList.UpdateCanSelect(-1, -1);

        // Heroes that are dispatched are skipped here, so their rows keep the marks that
        // MarkDispatchHero sets.
        for (int i = 0; i < _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList.Count; ++i)
        {
            uint heroCode = listHeroCode[i];
            if (GameData._heroData.GetHeroDataFromCode(heroCode)._dispatchSlotId != 0)
                continue;

            HeroData.Hero h = GameData._heroData.GetHeroDataFromCode(heroCode);

            bool deploy = h.GetUnit() != -1;
            HtHorScrollListItem ui = _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[i];
			ui.SetDeploy(deploy);
			
        }

        DispatchPage.MarkDispatchHero(_heroNaviPage, true);

		// Runs after MarkDispatchHero so that expedition members can clear the dispatch and deploy
		// marks and become unselectable, whatever the earlier passes set.
		for (int i = 0; i < _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList.Count; ++i) 
		{
			uint heroCode = listHeroCode[i];
			HeroData.Hero hero = GameData._heroData.GetHeroDataFromCode (heroCode);
			bool expedition = GameData._expeditionData.IsMember (hero);
			HtHorScrollListItem ui = _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[i];
			
			ui.SetExpedition(expedition);
			if (expedition)
			{
				ui.CanSelect = false;
				ui.SetDeploy(false);
				ui.SetDispatchMark(false);
			}
		}
	}


	
	
	/// <summary>
	/// Sorts free heroes first. A hero counts as free when it is in no unit, not dispatched and not
	/// on an expedition. For example, h1 free and h2 deployed gives -true.CompareTo(false) = -1, so
	/// h1 comes first. Two free heroes, or two busy ones, compare as 0.
	/// </summary>
	private int FuncSortHandler(HeroData.Hero h1, HeroData.Hero h2)
	{
		int result = 0;
		bool deploy1 = h1.GetUnit() == -1 && h1._dispatchSlotId == 0 && !(GameData._expeditionData.IsMember(h1));
		bool deploy2 = h2.GetUnit() == -1 && h2._dispatchSlotId == 0 && !(GameData._expeditionData.IsMember(h2));
		result = -deploy1.CompareTo(deploy2);

		return result;
	}

	/// <summary>
	/// An index of -1 leaves _hero as it was and only refreshes the text and the drawing. If the
	/// current selection gives code 0, the code at position 0 is tried next. If that is also 0,
	/// _hero becomes null.
	/// </summary>
	private void OnHeroNaviSelection( int index )
	{
        // refresh
		if (index != -1)
		{
			uint heroCode = _heroNaviPage.GetSelectionHeroCode ();

			if (heroCode == 0)
			{
				heroCode = _heroNaviPage.GetSelectionHeroCode(0);
			}

			if (heroCode != 0)
				_hero = GameData._heroData.GetHeroDataFromCode(heroCode);
			else
				_hero = null;
		}

        if (_hero != null)
        {
            _expCount = HtCore.Eval_exp_cherry_for_delete(_hero._level);
        }

		string guideMsg = TableData.GetStr ("db_npc", "thessia_herofire_2", "text");
		_thessiaPage.SetSpeach (guideMsg);

		Draw ();
	}


	/// <summary>
	/// Each redraw returns the previous model to the game manager before popping a new one. It
	/// places the new model at the hero_sample node's position and scale, under that node's parent.
	/// </summary>
	private void Draw()
	{
		if (_hero == null)
		{
			_heroSelectGo.SetActive(false);
			_heroNoneGo.SetActive(true);
		}
		else
		{
            // destroy model
            if (_heroGo != null)
            {
                Pj1._gameMgr.GiveBackHeroModel(_heroGo);
            }

            _heroGo = null;

            // model
			GameObject sample = _heroSelectGo.transform.Find("Hero/Hero/hero_sample").gameObject;
			_heroGo = Pj1._gameMgr.PopHeroModel(sample.transform.parent.gameObject, _hero._code.ToString(), _hero._clothesIndex);
            _heroGo.name = string.Format("hero_{0}", _hero._code);
			_heroGo.transform.position = sample.transform.position;
			_heroGo.transform.localScale = sample.transform.localScale;
            
			// hero info
			string levelName =  string.Format("Lv {0} {1}", _hero._level, TableData.GetStr("db_hero", _hero._code.ToString(), "name"));
			string classSpriteName = Util.GetHeroClassSpriteName (_hero._classType);
			string gradeSprite = Util.GetHeroGradeSpriteName (_hero._code.ToString ());
			string gradeBgSprite = Util.GetHeroGradeBgSpriteName (_hero._code.ToString ());

			_heroSelectGo.transform.Find("Hero/Label_LevelName").GetComponent<UILabel>().text = levelName;
			_heroSelectGo.transform.Find("Hero/Sprite_Class").GetComponent<UISprite>().spriteName = classSpriteName;
			_heroSelectGo.transform.Find("Hero/Hero/Grade/Sprite_Grade").GetComponent<UISprite>().spriteName = gradeSprite;
			_heroSelectGo.transform.Find("Hero/Hero/Grade/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = gradeBgSprite;

			// get cherry
            _heroSelectGo.transform.Find("Fire/Get_Cherry/Label_Value").GetComponent<UILabel>().text = string.Format("{0}\n×{1}", TableData.GetStr("db_cherry", "exp", "title"), _expCount);

			_heroNoneGo.SetActive(false);
			_heroSelectGo.SetActive(true);
		}
	}
	
	/// <summary>
	/// Message box 25 has no callback, so it only informs. The other two boxes pass "Stock" or
	/// "HeroFire" as custom data, which OnMsgBoxHandler uses to choose its action.
	/// </summary>
	private void HeroFire()
	{

        if (_hero.GetUnit() != -1) // 장착중이면, 삭제 불가
        {
            CommonUi._basicMsgBox.Activate(null, 25);

            return;
        }
        else if(GameData._itemData.IsFullStock())
        {
            CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 26, null, null, "Stock");
        }
        else
        {
            // 84 is a popup string asking the leader to confirm that they want to delete {x} hero and all their progress
            string[] tmp = new string[1];
            tmp[0] = TableData.GetStr("db_hero", _hero._code.ToString(), "name");
            CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 84, tmp, null, "HeroFire");  
        }
	}
	
	/// <summary>
	/// Only Button02 acts. PossibleBack stays false from the request until OnHeroFireEnd sets it
	/// back to true. The Stock branch switches the current page to StockPage2 and records this page
	/// as the previous one.
	/// </summary>
	private void OnMsgBoxHandler(BasicMsgBox.Button button, object customData01, object customData02)
	{
		if (button == BasicMsgBox.Button.Button02) {
			string command = customData02 as string;
			if (command == "HeroFire") {
				_thessiaPage.PossibleBack = false;
				RequestHeroFire ();
			} else if (command == "Stock") {
                StockPage2 stockPage = Pj1._gameMgr._stageMgr._curStage._pageTable["StockPage2"] as StockPage2;
                stockPage.Activate();
                Pj1._gameMgr._stageMgr._curStage._curPage = stockPage;
                UiUtil.PreviousPage = _thessiaPage.GetPageGo();

                _heroNaviPage.Deactivate();

			}
		}
	}
	
	
	private void RequestHeroFire()
	{
		Pj1.RequestWww ("hero_delete", Protocol.HeroDelete.MakeInput (_hero._id.ToString ()));
	}

	/// <summary>
	/// Handles only the last @"\s" in the string, which is a literal backslash and s. The character
	/// nine places before it is tested with Hangul.HasJongseong. For the pattern \s[A/B], A sits at
	/// lastIndex+3 and B at lastIndex+5. A is used when the test is true and B when it is false,
	/// and the whole pattern is replaced. For example, with \s at index 20, index 11 is tested and
	/// the options are read from 23 and 25. Only the first pattern kind found is replaced.
	/// </summary>
	public static string Replace을를은는이가withColorSquareBracket(string titleMsg)
	{
		// note : 공주를['0A788A'][이/가] 와 같은 패턴에 대해서는 처리 못하므로 주의할 것
		if (Pj1._languageCode == "ko" && titleMsg.Contains(@"\s"))
		{
			int lastIndex = titleMsg.LastIndexOf(@"\s");
			string ByPassThreeCharInFrontOfSlot = titleMsg.Substring(lastIndex-1-8 , 1);
			string jongsung1 = titleMsg.Substring(lastIndex+3 , 1);
			string jongsung0 = titleMsg.Substring(lastIndex+5, 1);
			
			if (Hangul.HasJongseong(ByPassThreeCharInFrontOfSlot[0]))
			{
				if (titleMsg.Contains(@"\s[을/를]"))
				{
					titleMsg = titleMsg.Replace(@"\s[을/를]", jongsung1);
				}
				else if (titleMsg.Contains(@"\s[은/는]"))
				{
					titleMsg = titleMsg.Replace(@"\s[은/는]", jongsung1);
				}
				else if (titleMsg.Contains(@"\s[이/가]"))
				{
					titleMsg = titleMsg.Replace(@"\s[이/가]", jongsung1);
				}
			}
			// 받침이 없다면..
			else
			{
				if (titleMsg.Contains(@"\s[을/를]"))
				{
					titleMsg = titleMsg.Replace(@"\s[을/를]", jongsung0);
				}
				else if (titleMsg.Contains(@"\s[은/는]"))
				{
					titleMsg = titleMsg.Replace(@"\s[은/는]", jongsung0);
				}
				else if (titleMsg.Contains(@"\s[이/가]"))
				{
					titleMsg = titleMsg.Replace(@"\s[이/가]", jongsung0);
				}
			}
		}

		// 한국어 아니면 바꿀 필요 없다
		else
		{
			// 영어일 경우에는 \s를 없애 준다.
			titleMsg = titleMsg.Replace(@"\s", "");
		}

		return titleMsg;
	}
	/// <summary>
	/// Clears the hero's item links before the popup opens. The title comes from popup string 86
	/// formatted with the hero name, then passed through the particle replacement.
	/// </summary>
	private void RecieveHeroFire (XmlDocument outputDoc)
	{
		UnEquipItem ();

		// 86 is a popup string: {hero name}님의 앙금을 모두 정리했습니다.
		string titleMsg = string.Format(TableData.GetStr("db_popupString", "86", "text"), TableData.GetStr("db_hero", _hero._code.ToString(), "name"));
		titleMsg = Replace을를은는이가withColorSquareBracket (titleMsg);
        
        _popupHeroFireResult.RecieveHeroFire(outputDoc, _hero._code, _hero._clothesIndex);
        _popupHeroFireResult.SetTitle(titleMsg);
	}

	/// <summary>
	/// The hero data is deleted before the list is refiltered, so the refiltered list no longer
	/// contains it. _hero is used here before it is set to null.
	/// </summary>
	private void OnHeroFireEnd()
	{
		// delete hero
		GameData._heroData.DeleteHeroData (_hero);
		_heroNaviPage.RemoveHero (_hero._code);
        OnHeroNaviFilterSelection(_heroNaviPage.GetCurFilterId());

		// clear data
		_hero = null;

		// destroy model
		Pj1._gameMgr.GiveBackHeroModel(_heroGo);
		_heroGo = null;
		
		// refresh
		Draw ();
		_thessiaPage.PossibleBack = true;
	}

	/// <summary>
	/// Resets _heroId to 0 on every equipped item that points at _hero. Only the local item list
	/// changes.
	/// </summary>
	private void UnEquipItem()
	{		
		foreach (ItemData.Item item in GameData._itemData._eqItemDataList) 
		{	
			if (item._heroId == _hero._id)
				item._heroId = 0;
		}
	}
}
