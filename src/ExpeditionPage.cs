/*
 * Drives the expedition team selection screen. Init builds the party slots, marker panel and hero
 * navigation list. Activate initialises on demand, applies the first active marker, draws, and
 * loads the hero list with filter 0. Deactivate clears the party and calls Uninit, so each opening
 * starts fresh. Picking a hero arms the slot arrows, and clicking a slot moves codes between the
 * list and the party through OnMemberSelect. Starting first requests expedition info when there is
 * no current expedition or a new season arrived; otherwise it registers the members, requests the
 * start, and moves to the world map page when the server answers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ExpeditionPage : BasePage {

    GameObject pageGo = null;
    AdvancePartyPage _partyPage;
    MarkerChangePage _markerPage;
    HeroNaviPage _heroNaviPage;

    public override string GetPageName() {
        return "ExpeditionPage";
    }

    public GameObject GetPageGo() {
        return pageGo;
    }

    public override void Init() {
        base.Init();
        pageGo = Util.AddUiPage(14, "UiPage/UI_Expedition");
        pageGo.SetActive(false);

        _partyPage = new AdvancePartyPage();
        _partyPage.Init(pageGo.transform.Find("Anchor/AdvanceParty").gameObject, OnMemberSelect);
        _markerPage = new MarkerChangePage();
        _markerPage.Init(pageGo.transform.Find("Anchor/Marker").gameObject, this);
        _heroNaviPage = new HeroNaviPage();
        _heroNaviPage.Init(OnHeroNaviSelect, UiUtil.LayerName.UI_1_0);
    }
    public override void Uninit() {
        // Skips teardown when the page is not initialised.
        if(!_isInit) {
            return;
        }
        base.Uninit();
        _partyPage.Uninit();
        _partyPage = null;
        _markerPage.Uninit();
        _markerPage = null;
        _heroNaviPage.Uninit();
        _heroNaviPage = null;

        UnityEngine.Object.Destroy(pageGo);
        pageGo = null;
    }

    public override void Activate() {
        if (!_isInit) {
            Init();
        }
        base.Activate();

        // Clears the pending-start flag so clicks are accepted again.
        _isRequestStart = false;

        pageGo.SetActive(true);
        // Only the first active marker found in dictionary order is used. If none is active, the
        // marker page keeps its previous code.
        foreach (UserData.Marker marker in GameData._userData._markerDic.Values) {
            if (marker._isActive) {
                int markerCode = Convert.ToInt32(marker._code);
                _markerPage.SetMarkerCode(markerCode);
                break;
            }
        }

        Draw();
        _heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), 0.ToString(), OnFilterSelect);
        // Applying filter 0 directly also removes heroes already in the party from the list.
        OnFilterSelect(0.ToString());

        CommonUi._topUiOfCampPage.Active(pageGo.layer, TextMacro.TextUI.Text_원정);
        CommonUi._topUiOfCampPage.ActiveScochStonePoint();
    }
    public override void Deactivate() {
        base.Deactivate();
        _isRequestStart = false;
        pageGo.SetActive(false);
        _partyPage.Clear();
        _partyPage.ActiveClickArrow(false);
        _heroNaviPage.Deactivate();

        // Ends with Uninit, which destroys pageGo; the next Activate runs Init again.
        Uninit();
    }

    public void HeroNaviDeactive() {
        _heroNaviPage.Deactivate();
    }

    public override void Close() {
        SetNextPage("EpisodePage");
    }

    public void Draw() {
        _partyPage.DrawMembers();
        _markerPage.Draw();
    }

    public void DeselectHeroNavi() {
        _heroNaviPage.ClearSelection();
        _partyPage.ActiveClickArrow();
    }

    public override void Update() {
        _heroNaviPage.Update();
    }

    public override bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData) {
        if (!IsActive()) {
            return false;
        }

        switch (gameEvent) {
            case Pj1.GameEvent.ExpeditionInfoOutput:
                // The info reply reruns the start check, now against refreshed expedition data.
                StartExpeidition();
                return true;

            case Pj1.GameEvent.ExpeditionStartOutput:
                RecieveExpeditionStart();
                return true;

            default: {
                    return false;
                }
        }
    }
    public override void OnClick(GameObject uiObj) {
        if (!IsActive()) {
            return;
        }
        // While an expedition_start reply is pending, every click is ignored, including those for
        // the party and marker pages.
        if (_isRequestStart) {
            return;
        }

        switch (uiObj.name) {
            case "Bn_Close":
                Close();
                break;
            case "Bn_Auto":
                DeselectHeroNavi();
                SetAutoMembers();
                _partyPage.DrawMembers();
                break;
            case "Bn_Expedition":
                StartExpeidition();
                break;
            
            case "Bn_Help":
				CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.원정선발);
				break;
        }

        // After the switch, each click is also passed to the party and marker pages.
        _partyPage.OnClick(uiObj);
        _markerPage.OnClick(uiObj);
    }

    void OnHeroNaviSelect(int selectIndex) {
        _partyPage.ActiveClickArrow(true);
    }

    void OnFilterSelect(string newFilterId) {
        DeselectHeroNavi();
        List<uint> heroList = HeroNaviPage.GetFilteringHeroCodeList(newFilterId);
        // The loop starts at Count, one past the last entry, hence the bound check. Walking
        // backward lets RemoveAt run without skipping entries. For example, [5,7,9] with 7 in the
        // party becomes [5,9].
        for (int _i = heroList.Count; _i >= 0; --_i) {
            if (_i < heroList.Count && _partyPage.IsAddedMember((int)heroList[_i])) {
                heroList.RemoveAt(_i);
            }
        }
        _heroNaviPage.ResetHeroList(heroList);
    }

    /// <summary>
    /// A selected hero fills an empty slot, or replaces an occupied one and returns the old hero to
    /// the list. With nothing selected, an occupied slot gives its hero back. Because SetMembers
    /// appends, a replaced hero goes last: party [10,20,30] with hero 40 placed on slot 1 becomes
    /// [10,30,40].
    /// </summary>
    void OnMemberSelect(int index) {
        uint heroCode = _heroNaviPage.GetSelectionHeroCode();
        HeroData.Hero hero = GameData._heroData.GetHeroDataFromCode(heroCode);
        if (hero != null) {
            if (_partyPage.IsEmpty(index)) {
                _partyPage.SetMembers(index, (int)heroCode, hero._level, hero._classType);
            } else {
                int oldCode = _partyPage.GetHeroCode(index);
                _partyPage.DelMembers(index);
                _partyPage.SetMembers(index, (int)heroCode, hero._level, hero._classType);
                _heroNaviPage.InsertHero((uint)oldCode);
            }
            _heroNaviPage.RemoveHero(heroCode);
        } else if (!_partyPage.IsEmpty(index)) {
            heroCode = (uint)_partyPage.GetHeroCode(index);
            _partyPage.DelMembers(index);
            _heroNaviPage.InsertHero(heroCode);
        }

        // Hides the arrows and redraws every slot from the code list.
        _partyPage.ActiveClickArrow(false);
        _partyPage.DrawMembers();
    }

    /// <summary>
    /// Sorts the navigation heroes with HeroSort and fills empty slots below MembersMax in order;
    /// max_j counts the heroes used. For example, with MembersMax 3, slot 0 taken and list levels
    /// 30, 50 and 40, slots 1 and 2 get levels 50 and 40.
    /// </summary>
    void SetAutoMembers() {
        List<HeroData.Hero> heroes = new List<HeroData.Hero>();

        for (int _i = 0; _i < _heroNaviPage._heroNaviScrollList._heroCodeList.Count; ++_i) {
            HeroData.Hero _hero = GameData._heroData.GetHeroDataFromCode(_heroNaviPage._heroNaviScrollList._heroCodeList[_i]);
            heroes.Add(_hero);
        }
        heroes.Sort(new HeroSort());

        int min_i = 0;
        int max_j = 0;
        for (min_i = 0; min_i < _partyPage.GetMemberSlotCount(); ++min_i) {
            if (_partyPage.IsEmpty(min_i) && min_i < GameData._expeditionData.MembersMax && max_j < heroes.Count) {
                _partyPage.SetMembers(min_i, (int)heroes[max_j]._code, heroes[max_j]._level, heroes[max_j]._classType);
                _heroNaviPage.RemoveHero(heroes[max_j]._code);
                ++max_j;
            } else {
            }
        }
        _heroNaviPage.ReflashHeroData();
    }

    void StartExpeidition() {
        // An empty party shows message 34. No expedition id or a new season triggers an info
        // request whose reply reruns this method. If every member's db_hero class is 4, message 59
        // is shown; otherwise the members are registered and the start is requested.
        if (_partyPage.GetHeroCodeList().Count == 0) {
            CommonUi._basicMsgBox.Activate(null, 34);
        } else {
            if (GameData._expeditionData.Id == 0) {
                RequestExpeditionInfo();
            } else if (GameData._expeditionData.IsNextSeason()) {
                RequestExpeditionInfo();
            } else {
                bool isAllborrow = true;
                for (int i = 0; i < _partyPage.GetHeroCodeList().Count; ++i) {
                    int heroCode = _partyPage.GetHeroCode(i);
                    int heroClass = TableData.GetInt("db_hero", heroCode.ToString(), "class");
                    if (heroClass != 4) {
                        isAllborrow = false;
                        break;
                    }
                }
                if (isAllborrow) {
                    CommonUi._basicMsgBox.Activate(null, 59);
                } else {
                    SetSelectHeroList();
                    RequestExpeditionStart();
                }
            }
        }
    }

    void SetSelectHeroList() {
		List<int> members = _partyPage.GetHeroCodeList();
		// Adds each party hero to the expedition data in party order.
		for (int _i = 0; _i < members.Count; _i++) {
			HeroData.Hero hero = GameData._heroData.GetHeroDataFromCode((uint)members[_i]);
			GameData._expeditionData.AddMember(hero);
		}
    }

    void RequestExpeditionInfo() {
        Pj1.RequestWww("expedition_info", Protocol.ExpeditionInfo.MakeInput(), true);
    }

	bool _isRequestStart;
    void RequestExpeditionStart() {
        // Set before sending; only Activate and Deactivate clear it.
        _isRequestStart = true;
        Pj1.RequestWww("expedition_start", Protocol.ExpeditionStart.MakeInput(), true);
    }

    void RecieveExpeditionStart() {
        SetNextPage("ExpeditionWorldMap");
    }

    void OnResultMsgBox(BasicMsgBox.Button btn, System.Object d1, System.Object d2) {
    }

    /// <summary>
    /// Sorts by level and then grade, both descending. For levels 20 and 30, CompareTo gives a
    /// negative value and the negation makes it positive, so the level 30 hero comes first.
    /// </summary>
    class HeroSort : IComparer<HeroData.Hero> {
        int IComparer<HeroData.Hero>.Compare(HeroData.Hero h1, HeroData.Hero h2) {
            int result = h1._level.CompareTo(h2._level);
            if (result == 0) {
                result = h1.GetGrade().CompareTo(h2.GetGrade());
            }
            return -result;
        }
    }
}
