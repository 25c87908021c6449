/*
 * Shows the outcome of a finished dispatch in two phases. First the hero result UI animates each
 * dispatched hero's experience from a pre-dispatch status rebuilt in Activate; then a prize page
 * lists the silver bounty and the item read from the server reply. The prize page opens once the
 * hero UI's deactivate callback has set _activatePrizeResultPage and a non-zero item code has been
 * read. Update must be called every frame while active to drive the hero UI.
 */
using UnityEngine;
using System;
using System.Xml;
using Spine;

public class DispatchResultPopup {
    DispatchPage _dispatchPage;
    DgResultHeroUi _dgResultHeroUi;

    CommonPrizeResultPage _prizeResultPage;
    /// <summary>
    /// Becomes true when the hero result UI finishes; it gates opening the prize page and is
    /// cleared on Init, Deactivate and Uninit.
    /// </summary>
    bool _activatePrizeResultPage;

    bool _isActive;

    public uint _dispatchSlotId;

    int _prizeSilver;
    uint _prizeItemId;
    uint _prizeItemCode;
    int _prizeItemLevel;

    CommonTooltip _itemInfoPopup;

    //==================================================
    // Interface
    public void Init(DispatchPage dispatchPage) {
        _dispatchPage = dispatchPage;

        _dgResultHeroUi = new DgResultHeroUi();
        _dgResultHeroUi._uiBasicLayer = UiUtil.LayerName.UI_1_1;
        _dgResultHeroUi._skelHeroLayer = UiUtil.LayerName.UI_1_2;
        _dgResultHeroUi._uiHeroLayer = UiUtil.LayerName.UI_1_3;

        _prizeResultPage = new CommonPrizeResultPage();
        _prizeResultPage.Init();
        // The prize page must sit on a higher layer than the hero skeletons so it is drawn over
        // them.
        Util.Assert(_prizeResultPage._pageGo.layer > (int)UiUtil.LayerName.UI_1_2, "");
        _prizeResultPage._pvpGo.SetActive(false);
        _activatePrizeResultPage = false;

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }

    public void Uninit() {
        _dispatchPage = null;
        _dgResultHeroUi.Uninit();
        _dgResultHeroUi = null;
        _prizeResultPage.Uninit();
        _prizeResultPage = null;
        _activatePrizeResultPage = false;

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
    }

    public bool IsActive() {
        return _isActive;
    }

    public void Activate(uint dispatchSlotId, XmlDocument dispatchCompleteOutputDoc) {
        _isActive = true;
        _dispatchSlotId = dispatchSlotId;

        _prizeItemCode = 0;
        _prizeItemLevel = 0; 

        DispatchSlot slot = _dispatchPage._slotDict[_dispatchSlotId];

        _dgResultHeroUi._heroPreStatus.Clear();
        TeamData.Team heroTeam = new TeamData.Team();
        for (int i = 0; i < slot._heroIdList.Count; ++i) {
            uint heroId = slot._heroIdList[i];
            HeroData.Hero heroData = GameData._heroData.GetHeroData(heroId);
            // Writes full hp onto the shared hero record itself, not only onto the result copy.
            heroData._hp = heroData._hpMax;
            heroTeam.AddDpHero(heroId, heroData._code, heroData._clothesIndex, new BtPos());

            DgResultHeroUi.PreStatus preStatus = new DgResultHeroUi.PreStatus(heroData);
            preStatus._hp = heroData._hpMax;

            // Rebuilds the status before the gain. If the gain exceeds the exp held in the current
            // level, the hero is treated as having gone up exactly one level. Example: level 5,
            // exp 30, gain 100, eval value 200 for level 4: prevExp = 200 - 70 = 130, shown as
            // level 4 at 130/200.
            if (heroData._get_exp > preStatus._exp) {
                int lvl = preStatus._level;
                int prevLvl = lvl - 1;
                int nextExp = (int)HtCore.eval_hero_levelup_exp(prevLvl);
                int prevExp = nextExp - (heroData._get_exp - preStatus._exp);
                // If the gain would reach below level start, e.g. eval value 50 giving prevExp
                // -20, the recorded gain is cut by 20 and the bar starts at 0.
                if (prevExp < 0) {
                    heroData._get_exp -= Math.Abs(prevExp);
                    prevExp = 0;
                }

                preStatus._level = prevLvl;
                preStatus._exp = prevExp;
                preStatus._nextExp = nextExp;
            } else {
                preStatus._exp -= heroData._get_exp;
            }
            _dgResultHeroUi._heroPreStatus.Add(preStatus);
        }
        _dgResultHeroUi.Activate(heroTeam, DgResultHeroUi.Battle.Dispatch, HandleDgResultHeroUiDeactivate, DgResultHeroUi.ANIMATION_STEP.WINANI);

        // Bounty comes from a db_dispatch column keyed by the slot's monster id; Convert.ToInt32
        // throws if that cell is not numeric.
        _prizeSilver = Convert.ToInt32(TableData.GetStr("db_dispatch", slot._monsterId.ToString(), "현상금"));

        XmlNode rootNode = dispatchCompleteOutputDoc.DocumentElement;
        // The reply must contain item_stock/item with id, code and level attributes.
        XmlNode itemNode = rootNode.SelectSingleNode("./item_stock/item");
        Util.Assert(itemNode != null, "");
        _prizeItemId = Convert.ToUInt32(itemNode.Attributes["id"].Value);
        _prizeItemCode = Convert.ToUInt32(itemNode.Attributes["code"].Value);
        _prizeItemLevel = Convert.ToInt32(itemNode.Attributes["level"].Value);

        // Uses the same test as HandleDgResultHeroUiDeactivate, so the prize page opens from
        // whichever call finds both conditions true.
        if (_activatePrizeResultPage && _prizeItemCode != 0) {
            ActivatePrizeResultPage();
        }
    }

    public void Deactivate() {
        _isActive = false;

        if (_itemInfoPopup != null) {
            _itemInfoPopup.Uninit();
            _itemInfoPopup = null;
        }

        _prizeResultPage.Deactivate();
        _activatePrizeResultPage = false;
    }

    public void Update() {
        if (!IsActive()) {
            return;
        }
        _dgResultHeroUi.Update();
    }

    void HandleDgResultHeroUiDeactivate() {
        _activatePrizeResultPage = true;
        // Right after setting the flag, this reduces to the item code check: with code 0 the prize
        // page never opens.
        if (_activatePrizeResultPage &&
            _prizeItemCode != 0) {
            ActivatePrizeResultPage();
        }
    }

    void ActivatePrizeResultPage() {
        _prizeResultPage.Activate();

        // Two prizes are added in order, silver first and then the fixed item, whose code and id
        // are cast to int.
        CommonPrize prizeSilver = new CommonPrize();
        prizeSilver.Type = CommonPrize.CommonType.Silver;
        prizeSilver.Param1 = _prizeSilver;
        _prizeResultPage.AddPrizeData(prizeSilver);

        CommonPrize prizeItem = new CommonPrize();
        prizeItem.Type = CommonPrize.CommonType.Item_Fixed;
        prizeItem.Param1 = (int)_prizeItemCode;
        prizeItem.Param2 = (int)_prizeItemId;
        _prizeResultPage.AddPrizeData(prizeItem);

        _prizeResultPage.ActiveResultTitle("Win");
    }

    public void OnClick(GameObject uiObj) {
        if (!IsActive()) {
            return;
        }
        switch (uiObj.name) {
        case "Bn_Close":
        // Both buttons close the popup; every click, these included, is also passed to the prize
        // page after the switch.
        case "Bn_CommonPrizeResultOk":
            _dispatchPage.CloseDispatchResultPopup();
            break;
        default:
            // Any object whose name starts with Item_ opens a tooltip for the single prize item.
            if (uiObj.name.StartsWith("Item_")) {
                ItemData.Item itemData = GameData.GetEqItemData(_prizeItemId);
                _itemInfoPopup = new CommonTooltip();
                _itemInfoPopup.Init(_prizeResultPage._pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipCenterPos, false, false);
                _itemInfoPopup.SetFrameItemInfo(new CommonItemInfo(), itemData, null, null, null, TextMacro.TextUI.Text_확인, null, null, null, SelectCallBack);
            }
            break;
        }
        _prizeResultPage.OnClick(uiObj);
    }
    /// <summary>
    /// Called by the tooltip's confirm button; releases it so Deactivate does not uninit it again.
    /// </summary>
    void SelectCallBack(CommonTooltip select) {
        _itemInfoPopup.Uninit();
        _itemInfoPopup = null;
    }
}
