/*
 * Shows the outcome of an expedition battle in two stages. Active reads the battle player's result
 * node, raises the last cleared stage on a win, and plays the hero result UI with a win or lose
 * animation. When that UI closes, HeroResultDeactiveHandler deactivates the battle. If the
 * expedition data holds a prize node, it then fills and opens the prize page; otherwise it returns
 * to the stage page. Confirming the prize page returns to the current stage page, and clicking an
 * item opens a tooltip. SetHeroPreStatus is called at battle start so the hero UI has the heroes'
 * earlier values.
 */
using UnityEngine;
using System.Xml;

public class ExpeditionBattleResultPage{
    /// <summary>
    /// True between a successful Active and the next Deactive; OnClick ignores clicks otherwise.
    /// </summary>
    bool _isActive;
    ExpeditionBattle _expeditionBattle;

    DgResultHeroUi _heroResult;
    CommonPrizeResultPage _prizeResult;

    /// <summary>
    /// Holds the id of the last item prize read; Active and Deactive reset it to 0.
    /// </summary>
    uint _prizeItemId;

    public void Init(ExpeditionBattle expeditionBattle)
    {
        _expeditionBattle = expeditionBattle;

        _heroResult = new DgResultHeroUi();
        _heroResult.Init();

        _prizeResult = new CommonPrizeResultPage();
        _prizeResult.Init();
        _prizeResult._pvpGo.SetActive(false);

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }
    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        _heroResult.Uninit();
        _heroResult = null;
        _prizeResult.Uninit();
        _prizeResult = null;

        _expeditionBattle = null;
    }

    /// <summary>
    /// If the player, its result node or the hero UI is missing, the page deactivates instead of
    /// opening.
    /// </summary>
    public void Active()
    {
        if (Pj1._battlePlayer == null)
        {
            Deactive();
            return;
        }

        if (Pj1._battlePlayer._battleEndOutput_battleResultNode == null)
        {
            Deactive();
            return;
        }

        if (_heroResult == null)
        {
            Deactive();
            return;
        }

        _isActive = true;
        _prizeItemId = 0;

        // The result node needs a "result" child whose first child's value is "win". Any other
        // text counts as a loss.
        bool isWin = Pj1._battlePlayer._battleEndOutput_battleResultNode.SelectSingleNode("result").FirstChild.Value == "win";
        if (isWin) {
            // A win raises LastClearStage by one (for example 4 to 5) before the hero UI opens.
            GameData._expeditionData.LastClearStage++;
            _heroResult.Activate(GameData._expeditionData.GetCurTeam(), DgResultHeroUi.Battle.Expedition,
                HeroResultDeactiveHandler, DgResultHeroUi.ANIMATION_STEP.WINANI);
        } else {
            _heroResult.Activate(GameData._expeditionData.GetCurTeam(), DgResultHeroUi.Battle.Expedition,
                HeroResultDeactiveHandler, DgResultHeroUi.ANIMATION_STEP.LOSEANI);
        }
    }
    public void Deactive()
    {
        _isActive = false;
        _prizeItemId = 0;
        if (_heroResult != null && _heroResult.IsActivate())
        {
            _heroResult.Deactivate();
        }
        if (_heroResult != null && _prizeResult.IsActive())
        {
            _prizeResult.Deactivate();
        }
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// ExpeditionBattle.Update calls this on every frame, even while the page is inactive, so Init
    /// must have run.
    /// </summary>
    public void Update()
    {
        _heroResult.Update();
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData)
    {
        return false;
    }

    public void OnClick(GameObject uiObj)
    {

        if (!IsActive())
        {
            return;
        }
        switch (uiObj.name)
        {
            case "Bn_CommonPrizeResultOk":
                {
                    // The stage page is reactivated before this page deactivates.
                    Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
                    Deactive();
                    break;
                }
            default:
                {

                    // Any object whose name starts with Item_ opens a tooltip for _prizeItemId,
                    // the id from the last item element in the prize node, whichever Item_ object
                    // was clicked.
                    if (uiObj.name.StartsWith("Item_")) {
                        ItemData.Item item = GameData.GetEqItemData(_prizeItemId);
                        CommonTooltip _tp = new CommonTooltip();
                        _tp.Init(_prizeResult._pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipCenterPos, false, false);
                        _tp.SetFrameItemInfo(new CommonItemInfo(), item, null, null, null, TextMacro.TextUI.Text_확인, null, null, null, SelectCallBack);
                    }
                    break;
                }
        }

        // Every click that gets past the active check is also passed to the prize page, including
        // the OK click that just deactivated this page.
        _prizeResult.OnClick(uiObj);
    }

    /// <summary>
    /// Rebuilds the list with one PreStatus per deployed hero, in team order. Each hero is looked
    /// up by id in the expedition data.
    /// </summary>
    public void SetHeroPreStatus()
    {
        _heroResult._heroPreStatus.Clear();
        TeamData.Team team = GameData._expeditionData.GetCurTeam();

        for (int i = 0; i < team._dpHeroList.Count; ++i)
        {
            TeamData.Team.DpHero member = team._dpHeroList[i];
            HeroData.Hero heroData = GameData._expeditionData.GetMemberFromId(member._id);
            DgResultHeroUi.PreStatus preStatus = new DgResultHeroUi.PreStatus(heroData);
            _heroResult._heroPreStatus.Add(preStatus);
        }
    }

    void HeroResultDeactiveHandler()
    {
        // The battle is deactivated first, which tears down the battle player before any prize UI
        // appears.
        _expeditionBattle.Deactive();

        if (GameData._expeditionData.BattlePrize != null) {
            XmlNodeList nodes = GameData._expeditionData.BattlePrize.ChildNodes;
            // Element names other than the five handled here are skipped.
            foreach (XmlNode elem in nodes) {
                switch (elem.Name) {
                    case "silver":
                    case "gold":
                    case "scoch_stone":
                        // Currency prizes take their amount from the element text. For example,
                        // gold with text 500 gives Param1 500 and type Gold.
                        int _param1 = System.Convert.ToInt32(elem.InnerText);
                        CommonPrize silver = new CommonPrize();
                        silver.Param1 = _param1;
                        if (elem.Name == "silver") {
                            silver.Type = CommonPrize.CommonType.Silver;
                        } else if (elem.Name == "gold") {
                            silver.Type = CommonPrize.CommonType.Gold;
                        } else if (elem.Name == "scoch_stone") {
                            silver.Type = CommonPrize.CommonType.Stone;
                        }
                        _prizeResult.AddPrizeData(silver);
                        break;

                    case "item":
                        CommonPrize item = new CommonPrize();
                        item.Type = CommonPrize.CommonType.Item_Fixed;
                        // Item prizes carry the code attribute in Param1 and the id attribute in
                        // Param2. A later item overwrites _prizeItemId.
                        item.Param1 = System.Convert.ToInt32(elem.Attributes["code"].Value);
                        item.Param2 = System.Convert.ToInt32(elem.Attributes["id"].Value);
                        _prizeItemId = (uint)item.Param2;
                        _prizeResult.AddPrizeData(item);
                        break;

                    case "heropic":
                        CommonPrize pic = new CommonPrize();
                        pic.Type = CommonPrize.CommonType.Pic_Fixed;
                        pic.Param1 = System.Convert.ToInt32(elem.Attributes["hero_code"].Value);
                        _prizeResult.AddPrizeData(pic);
                        break;
                }
            }
            // The prize page opens only after every prize is added, with the "Win" title.
            _prizeResult.Activate();
            _prizeResult.ActiveResultTitle("Win");
        }
        else
        {
            // With no prize node the flow skips the prize page and returns straight to the stage
            // page.
            Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
            Deactive();
        }
    }
    void SelectCallBack(CommonTooltip select)
    {
        CommonUi.TooltipClear();
    }
}
