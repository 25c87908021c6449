/*
 * Shows a read-only popup with another player's profile and troops, built from a PvPEnemyData
 * record and an XML team document. Init creates the page, its background and the field-mark
 * objects once, hidden, and registers the click and event handlers. Activate hides the parent
 * page, fills the profile labels, finds the ace team's index and calls RefreshTroop. OnClick then
 * steps _curTroopIdx left or right, shows the hero standing on a clicked grid cell, or closes the
 * popup through Deactivate, which shows the parent page again. _teamNodeList, _curTroopIdx and
 * _team are shared state that only makes sense between Activate and Deactivate, and Init must run
 * before Activate.
 */
using System;
using System.Xml;
using UnityEngine;

public class FriendInfoPopup
{
    /// <summary>
    /// True from Activate until Deactivate; OnClick and OnGameEvent do nothing while it is false.
    /// </summary>
    private bool _isActive;
    private GameObject _parentPageGo;
    private GameObject _pageGo;
    private GameObject _pageBgGo;

    /// <summary>
    /// Root of the field-mark grid, created with no parent. Its clickable children are named
    /// field_mark_ followed by two digits, and OnClick parses those names.
    /// </summary>
    private GameObject _fieldmarkRoot;
    private TeamDpModelWidget _dpModelWidget;

    private PvPEnemyData _frData;
    private XmlNode _frTeamNode;
    private XmlNodeList _teamNodeList;
    /// <summary>
    /// Index into _teamNodeList of the troop on screen. It is -1 only while Activate searches for
    /// the ace team, and Deactivate resets it to 0.
    /// </summary>
    private int _curTroopIdx;
    /// <summary>
    /// Rebuilt by RefreshTroop for the current troop; field-mark clicks look up heroes by grid
    /// position in its _dpHeroList.
    /// </summary>
    private TeamData.Team _team;

    public FriendInfoPopup()
    {

    }

    public void Init(GameObject parentPageGo)
    {
        _parentPageGo = parentPageGo;
        // The page and its background are built once here; Activate and Deactivate only toggle
        // them, and Uninit destroys them.
        _pageGo = Util.AddUiPage(22, "UiPage/UI_Friend_info", true, true, true, true);
        _pageGo.SetActive(false);
        _pageBgGo = Util.AddUiPage(20, "UiPage/UI_Friend_info_Bg", true, true, true, true);
        _pageBgGo.SetActive(false);

        _fieldmarkRoot = Util.CreateGameObject(ResourcesBundle.Load("UiPage/UI_FieldMark"), null, false);
        // OnClick handles objects whose names start with field_mark_, so the grid's buttons are
        // registered here.
        Util.RegisterUIButtonMessage(_fieldmarkRoot);
        _fieldmarkRoot.transform.Find("field_mark").gameObject.SetActive(false);
        _fieldmarkRoot.SetActive(false);

        // Both handlers are keyed by this instance, and Uninit unregisters them with the same key.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    /// <summary>
    /// _dpModelWidget is not touched here; Deactivate is what releases it.
    /// </summary>
    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        UnityEngine.Object.Destroy(_fieldmarkRoot);
        _fieldmarkRoot = null;

        UnityEngine.Object.Destroy(_pageGo);
        _pageGo = null;
        UnityEngine.Object.Destroy(_pageBgGo);
        _pageBgGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// Creates a new TeamDpModelWidget on each activation, which Deactivate releases.
    /// friendTeamNode must contain teams/team_ace whose id matches one teams/team id, and
    /// heroes/hero entries for every deployed hero.
    /// </summary>
    public void Activate(PvPEnemyData frData, XmlNode friendTeamNode)
    {
        _isActive = true;
        _frData = frData;
        _parentPageGo.SetActive(false);
        _pageGo.SetActive(true);
        _pageBgGo.SetActive(true);
        _fieldmarkRoot.SetActive(true);
        _dpModelWidget = new TeamDpModelWidget();
        _dpModelWidget.Init(_pageGo.transform.FindChild("Anchor/Troop"));
        _dpModelWidget.Activate();

        Transform trFriendInfo = _pageGo.transform.Find("Anchor/FriendInfo");
        // The hero and troop count labels are overwritten below. The fame and PvP labels keep the
        // texts set here.
        trFriendInfo.Find("Sprite_heroes/Label_heroCnt").GetComponent<UILabel>().text = "?명";
        trFriendInfo.Find("Sprite_troop/Label_troopCnt").GetComponent<UILabel>().text = string.Empty;
        trFriendInfo.Find("Sprite_fame/Label_point").GetComponent<UILabel>().text = "?점";
        trFriendInfo.Find("Sprite_pvp/Label_win_lose").GetComponent<UILabel>().text = "?승 ?패";
        trFriendInfo.Find("Sprite_pvp/Label_point").GetComponent<UILabel>().text = "?점";

        Transform trFriendMarker = _pageGo.transform.Find("Anchor/FriendMarker");
        trFriendMarker.Find("Label_lv_name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", _frData._level, _frData._sid);
        string frFsLevel = StrUtil.GetFriendshipLevelByname(_frData._fsLevel);
        trFriendMarker.Find("Label_relationship").GetComponent<UILabel>().text = frFsLevel;
        // The cast makes the division floating point: a _fsValue of 30 and a _nextFsValue of 120
        // give 0.25 rather than integer 0.
        trFriendMarker.Find("ProgressBar_relation").GetComponent<UISlider>().value = (float)(_frData._fsValue) / _frData._nextFsValue;

        _frTeamNode = friendTeamNode;
        _teamNodeList = _frTeamNode.SelectNodes("./teams/team");
        // The first team whose id equals the ace id wins. For example, with team ids 3, 5 and 7
        // and ace id 5, _curTroopIdx becomes 1.
        _curTroopIdx = -1;
        string aceTeamId = _frTeamNode.SelectSingleNode("./teams/team_ace").Attributes["id"].Value;
        for (int i = 0; i < _teamNodeList.Count; ++i)
        {
            if (_teamNodeList[i].Attributes["id"].Value == aceTeamId)
            {
                _curTroopIdx = i;
                break;
            }
        }

        // RefreshTroop indexes _teamNodeList with _curTroopIdx, so an ace team must have been
        // found.
        Util.Assert(_curTroopIdx != -1, string.Empty);

        Transform trFriendInfoSprite = _pageGo.transform.Find("Anchor/FriendInfo");
        // Counts every hero under heroes, not only the ones deployed in a troop.
        trFriendInfoSprite.Find("Sprite_heroes/Label_heroCnt").GetComponent<UILabel>().text = string.Format("{0}명", _frTeamNode.SelectNodes("./heroes/hero").Count);
        trFriendInfoSprite.Find("Sprite_troop/Label_troopCnt").GetComponent<UILabel>().text = string.Format("{0}부대", _teamNodeList.Count);

        RefreshTroop();
    }

    /// <summary>
    /// Undoes Activate in reverse: it clears the shared state, releases the model widget, hides the
    /// popup objects and shows the parent page again.
    /// </summary>
    public void Deactivate()
    {
        _isActive = false;
        _frData = null;
        _frTeamNode = null;
        _teamNodeList = null;
        _curTroopIdx = 0;
        _team = null;
        _dpModelWidget.Deactivate();
        _dpModelWidget.Uninit();
        _dpModelWidget = null;
        _fieldmarkRoot.SetActive(false);
        _pageGo.SetActive(false);
        _pageBgGo.SetActive(false);
        _parentPageGo.SetActive(true);
    }

    /// <summary>
    /// Builds a team from the team node whose id attribute equals teamId, found by an XPath match.
    /// A missing leader_hero_id becomes 0, which RefreshTroop treats as no leader. Each hero child
    /// gives a DpHero with id and x/y position, and its code comes from the heroes/hero entry with
    /// the same id. If no node matches, the attribute reads throw a NullReferenceException.
    /// </summary>
    public static TeamData.Team MakeTeamFromFriendTeamOutput(XmlNode friendTeamNode, string teamId)
    {
        XmlNode teamNode = friendTeamNode.SelectSingleNode(string.Format("./teams/team[@id='{0}']", teamId));

        var team = new TeamData.Team();
        team._id = Convert.ToUInt32(teamNode.Attributes["id"].Value);
        team._leaderHeroId = teamNode.Attributes["leader_hero_id"] != null
                                ? Convert.ToUInt32(teamNode.Attributes["leader_hero_id"].Value)
                                : 0;

        XmlNodeList dpHeroNodeList = teamNode.SelectNodes("./hero");
        foreach (XmlNode dpHeroNode in dpHeroNodeList)
        {
            var dpHero = new TeamData.Team.DpHero();
            dpHero._id = Convert.ToUInt32(dpHeroNode.Attributes["id"].Value);
            dpHero._pos._x = Convert.ToInt32(dpHeroNode.Attributes["x"].Value);
            dpHero._pos._y = Convert.ToInt32(dpHeroNode.Attributes["y"].Value);

            string xpath = string.Format("./heroes/hero[@id='{0}']", dpHero._id);
            XmlNode heroNode = friendTeamNode.SelectSingleNode(xpath);
            dpHero._code = Convert.ToUInt32(heroNode.Attributes["code"].Value);

            team._dpHeroList.Add(dpHero);
        }

        return team;
    }

    private void RefreshTroop()
    {
        Util.Assert(0 <= _curTroopIdx && _curTroopIdx < _teamNodeList.Count, string.Empty);
        // Arrows are hidden at the ends. With 3 teams, index 0 hides the left arrow and index 2
        // hides the right one. A single team hides both.
        _pageGo.transform.Find("Anchor/Troop/Button_troop_left").gameObject.SetActive(_curTroopIdx == 0 ? false : true);
        _pageGo.transform.Find("Anchor/Troop/Button_troop_right").gameObject.SetActive(_curTroopIdx == _teamNodeList.Count - 1 ? false : true);

        XmlNode teamNode = _teamNodeList[_curTroopIdx];
        // The team is rebuilt from the XML on every refresh, replacing the previous _team.
        _team = MakeTeamFromFriendTeamOutput(_frTeamNode, teamNode.Attributes["id"].Value);

        // The title shows the team's id, not its position in the list.
        _pageGo.transform.Find("Anchor/Troop/TroopTitle/Label_troop_title").GetComponent<UILabel>().text = string.Format("제 {0} 부대", _team._id);
        _dpModelWidget.Renew(_team, false);

        Transform trLeaderMark = _pageGo.transform.Find("Anchor/Troop/LeaderMark");
        if (_team._leaderHeroId != 0)
        {
            trLeaderMark.gameObject.SetActive(true);
            // Runs after Renew, so the widget already holds the models for this _team when the
            // leader's frame position is read.
            trLeaderMark.position = _dpModelWidget.GetDpHeroModel(_team._leaderHeroId)._heroModelFrame.GetComponent<Transform>().position;
        }
        else
        {
            trLeaderMark.gameObject.SetActive(false);
        }
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        // Returns false in every case; the guard does not change the result.
        if (!IsActive() || _pageGo == null || !_pageGo.activeInHierarchy)
            return false;

        return false;
    }

    public void OnClick(GameObject uiObj)
    {
        // Clicks count only while the popup is active and its page is visible in the hierarchy.
        if (!IsActive() || _pageGo == null || !_pageGo.activeInHierarchy)
            return;

        switch (uiObj.name)
        {
            case "Button_friend_info_close":
                {
                    Deactivate();
                    return;
                }

            case "Button_troop_left":
            case "Button_troop_right":
                {
                    // The arrow at an end is hidden, so stepping keeps the index in range, and
                    // RefreshTroop asserts this.
                    if (uiObj.name == "Button_troop_left")
                    {
                        _curTroopIdx--;
                    }
                    else
                    {
                        _curTroopIdx++;
                    }

                    RefreshTroop();
                    return;
                }

            default:
                {
                    if (uiObj.name.StartsWith("field_mark_"))
                    {
                        // Takes one digit each for x and y after the prefix. For example,
                        // field_mark_21 gives x = 2 and y = 1.
                        int xPos = Convert.ToInt32(uiObj.name.Substring("field_mark_".Length, 1));
                        int yPos = Convert.ToInt32(uiObj.name.Substring("field_mark_".Length + 1, 1));
                        TeamData.Team.DpHero dpHero = null;
                        foreach (TeamData.Team.DpHero eachDpHero in _team._dpHeroList)
                        {
                            if (eachDpHero._pos._x == xPos && eachDpHero._pos._y == yPos)
                            {
                                dpHero = eachDpHero;
                                break;
                            }
                        }

                        Transform trHeroInfoFrame = _pageGo.transform.Find("Anchor/Troop/HeroInfo");
                        // An empty cell hides the hero info frame instead of showing stale data.
                        if (dpHero != null)
                        {
                            string xpath = string.Format("./heroes/hero[@id='{0}']", dpHero._id);
                            XmlNode heroNode = _frTeamNode.SelectSingleNode(xpath);
                            string level = heroNode.Attributes["level"].Value;

                            trHeroInfoFrame.gameObject.SetActive(true);
                            // Class and name come from the db_hero table keyed by hero code, while
                            // the level comes from the friend's XML.
                            trHeroInfoFrame.Find("Label_class").GetComponent<UILabel>().text = StrUtil.GetClassName(TableData.GetInt(TableData.eTableID.db_hero.ToString(), dpHero._code.ToString(), "class"));
                            trHeroInfoFrame.Find("Label_lv_name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", level, TableData.GetStr(TableData.eTableID.db_hero.ToString(), dpHero._code.ToString(), "name"));
                        }
                        else
                        {
                            trHeroInfoFrame.gameObject.SetActive(false);
                        }
                    }
                }
                break;
        }
    }
}
