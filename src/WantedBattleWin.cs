/*
 * Shows the prize screen after a won raid battle and decides what follows it. Active reads one
 * silver node and one item node from the prize node into a CommonPrizeResultPage, hides its PvP
 * part and plays the win sound. On OK the popup closes. If every listed helper is empty, the whole
 * battle result ends and the stage page returns; otherwise the helper popup opens. Item_ clicks
 * open an item tooltip, and every click while active also reaches the result page.
 */
using UnityEngine;
using System.Xml;

public class WantedBattleWin {
    private bool _isActive = false;
    private uint _prizeItemCode = 0;
    private int _prizeItemLevel = 0;
    private GameObject _go;
    private GameObject _wantedGo;

    private CommonPrizeResultPage _resultPage;
    //-------------------------------------------------------------------------
    public void Init() {
        _resultPage = new CommonPrizeResultPage();
        _resultPage.Init();
        _resultPage.SetLayer(24);
    }
    public void Uninit() {
        GameObject.Destroy(_wantedGo);
        _wantedGo = null;
        _go = null;

        _resultPage.Uninit();
        _resultPage = null;
    }
    //------------------------------------------------------------------------
    public bool IsActive() {
        return _isActive;
    }
    /// <summary>
    /// resultNode needs silver and item children, and the item needs code, id and level attributes.
    /// A missing node or attribute throws, and so does non-numeric text.
    /// </summary>
    public void Active(XmlNode resultNode) {
        _isActive = true;

        XmlNode silverNode = resultNode["silver"];
        XmlNode itemNode = resultNode["item"];
        {
            {
                CommonPrize prizeData = new CommonPrize();
                prizeData.Type = CommonPrize.CommonType.Silver;
                prizeData.Param1 = System.Convert.ToInt32(silverNode.InnerText);
                _resultPage.AddPrizeData(prizeData);
            }
            {
                CommonPrize prizeData = new CommonPrize();
                prizeData.Type = CommonPrize.CommonType.Item_Fixed;
                prizeData.Param1 = System.Convert.ToInt32(itemNode.Attributes["code"].Value);
                prizeData.Param2 = System.Convert.ToInt32(itemNode.Attributes["id"].Value);
                // The code is parsed a second time as unsigned, since the tooltip item below takes
                // it in that form.
                _prizeItemCode = System.Convert.ToUInt32(itemNode.Attributes["code"].Value);
                _prizeItemLevel = System.Convert.ToInt32(itemNode.Attributes["level"].Value);
                _resultPage.AddPrizeData(prizeData);
            }
        }
        _resultPage.Activate();
        // The result page's PvP object stays hidden while raid prizes are shown; Deactive makes it
        // visible again.
        _resultPage._pvpGo.SetActive(false);
        _resultPage.ActiveResultTitle("Win");
        Pj1._dailyQuestMgr.SuccessQuest(10401);
        Pj1._soundMgr.AddSound("evm_win", false);
    }
    public void Deactive() {
        _isActive = false;
        GameObject.Destroy(_wantedGo);
        _wantedGo = null;
        _resultPage.Deactivate();
        _resultPage._pvpGo.SetActive(true);
    }

    //[Wanted]    
    public void OnClick(GameObject uiObj) {
        if(IsActive() == false) return;
        switch(uiObj.name) {
            case "Bn_Ok":
            case "Bn_CommonPrizeResultOk": {
                    Deactive();
                    // Only the first two helper entries are checked, so _helperInfo must hold at
                    // least two units; the battle page fills it from the left units. When both
                    // entries are empty, the helper popup is skipped.
                    if(Wanted._wanted._wantedBattleResult._battleHelper._helperInfo[0].IsEmpty() == true &&
                       Wanted._wanted._wantedBattleResult._battleHelper._helperInfo[1].IsEmpty() == true) {
                        Wanted._wanted._wantedBattleResult.Deactive();
                        Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
                    }
                    else {
                        Wanted._wanted._wantedBattleResult._battleHelper.Active();
                    }
                    break;
                }
            default: {
                    // Any other click whose name starts with Item_ opens a tooltip under the
                    // result page's Anchor/Tooltips node; SelectCallBack is handed in as its
                    // callback.
                    if(uiObj.name.StartsWith("Item_")) {
                        CommonTooltip tooltip = new CommonTooltip();
                        tooltip.Init(_resultPage._pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipCenterPos, false, false);
                        // _prizeItemCode and _prizeItemLevel hold the item prize set in Active, so the
                        // tooltip is built from those values.
                        tooltip.SetFrameItemInfo(new CommonItemInfo(), new ItemData.Item(_prizeItemCode, _prizeItemLevel), null, null, null, TextMacro.TextUI.Text_확인, null, null, null, SelectCallBack);
                    }
                    break;
                }
        }

        // Runs after the switch for every click that gets past the active check, including OK, so
        // the result page still sees that click after Deactive.
        _resultPage.OnClick(uiObj);
    }

    //--------------------------------------------------------------------------
    private void ViewWantedGo() {
        RaidInfo raid = Wanted._wanted._puclibWanted.GetRaidInfo();
        _wantedGo = GameData._wantedData.CreateWantedTeam(_go.transform.Find("Enemy").gameObject, raid.Ep, raid.Type);
        NGUITools.SetLayer(_wantedGo, _go.layer + 1);
    }

    /// <summary>
    /// Walks resultNode's children independently: a silver child sets the coin label with commas,
    /// an item child sets the icon and grade sprites and shows the icon, and any other child is
    /// ignored.
    /// </summary>
    private void ViewPrize(XmlNode resultNode) {
        foreach (XmlNode node in resultNode.ChildNodes) {
            if (node.Name == "silver") {
                int silver = System.Convert.ToInt32(node.InnerText);
                _go.transform.Find("Get_Coin/Label_Value").GetComponent<UILabel>().text = Util.GetComma(silver);
            }
            if (node.Name == "item") {
                uint itemCode = System.Convert.ToUInt32(node.Attributes["code"].Value);
                int itemLevel = System.Convert.ToInt32(node.Attributes["level"].Value);
                _go.transform.Find("Result_Icon/Sprite_Item").GetComponent<UISprite>().spriteName = ItemUtil.GetItemSpriteName(_go.transform.Find("Result_Icon/Sprite_Item").GetComponent<UISprite>(), itemCode);
                _go.transform.Find("Result_Icon/Sprite_Grade").GetComponent<UISprite>().spriteName = ItemUtil.GetItemGradeSpriteName(itemCode, 0);
                _go.transform.Find("Result_Icon").gameObject.SetActive(true);

            }
        }
    }

    /// <summary>
    /// Uninitializes the tooltip it receives.
    /// </summary>
    void SelectCallBack(CommonTooltip select) {
        select.Uninit();
    }
}
