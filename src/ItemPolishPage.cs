/*
 * Drives the blacksmith's polish tab: choosing an item, showing its polish preview and costs, and
 * sending the polish request. Active switches the shared item list to owned stock and draws.
 * Picking a list entry opens a tooltip whose confirm calls SelectCallBack, which fills the slot,
 * computes costs and redraws. Draw switches between the item info view and the filtered list,
 * depending on whether the slot holds an item. Polishing checks silver, then stone, and posts
 * "item_polish"; the ItemPolishOutput event stores the returned item and opens the result popup,
 * whose OK button refreshes the info from that item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemPolishPage
{
    private bool _isActive;
    private GameObject _tabGo;
    private GameObject _itemInfoGo;
    private ShopBlacksmithPage _blackSmithPage;
    private ItemPolishResultPopup _resultPopup;
    private CommonItem _selectItem;
    /// <summary>
    /// Both costs start at -1 and are set from the item grade in SetPolishItemInfoWhenSelectItem.
    /// DrawCost shows them only while an item is selected.
    /// </summary>
    private int _costSilver = -1;
    private int _costScochStone = -1;

    public CommonItem SelectItem
    {
        get { return _selectItem; }
        set { _selectItem = value; }
    }

    public int CostSilver
    {
        get { return _costSilver; }
        set { _costSilver = value; }
    }

    public int CostScochStone
    {
        get { return _costScochStone; }
        set { _costScochStone = value; }
    }

    /// <summary>
    /// Expects Anchor/Tab_Polish under the page. The selected-item marker is put one layer above
    /// the tab so it draws over it. The slot gets OnClickSelectItem as its click handler, and the
    /// handlers registered here are removed in Uninit.
    /// </summary>
    public void Init(GameObject pageGo, ShopBlacksmithPage blackSmithPage)
    {
        _tabGo = pageGo.transform.Find("Anchor/Tab_Polish").gameObject;
        _tabGo.SetActive(false);
        _itemInfoGo = _tabGo.transform.Find("ItemInfo").gameObject;
        _itemInfoGo.SetActive(false);

        _tabGo.transform.Find("Blacksmith/Bn_Item/OnSelect/Item_On").gameObject.layer = _tabGo.layer + 1;

        _blackSmithPage = blackSmithPage;

        _resultPopup = new ItemPolishResultPopup();
        _resultPopup.Init(_tabGo);

        CommonItem.CreatedItem(_tabGo.transform.FindChild("Blacksmith/Bn_Item/ItemSlot_0").gameObject, out _selectItem, OnClickSelectItem);

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);
        if (_selectItem != null)
            _selectItem.Uninit();
        _selectItem = null;
        _resultPopup.Uninit();
        _resultPopup = null;
        _blackSmithPage = null;
        _tabGo = null;
        _itemInfoGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// Draw runs before the tab is shown, so when no item is selected the stock list is rebuilt
    /// first. Random.Range with int arguments excludes the upper bound, so npcTalkNum is 1 or 2 and
    /// the key is blacksmith_polish_1 or blacksmith_polish_2.
    /// </summary>
    public void Active()
    {
        _isActive = true;
        _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.Stock);
        Draw();
        _tabGo.SetActive(true);
        CommonUi._topUiOfCampPage.ActiveScochStonePoint();

        var npcTalkNum = 0;
        npcTalkNum = UnityEngine.Random.Range(1, 3);

        var speachKey = string.Format("blacksmith_polish_{0}", npcTalkNum);

        var text = TableData.GetStr("db_npc", speachKey, "text");

        _blackSmithPage.SetSpeach(text);

        _blackSmithPage._itemListView.SetSelectHandler(OnSelect);
    }

    /// <summary>
    /// Empties the slot so the next Active starts with no selection, and closes the result popup if
    /// it is open.
    /// </summary>
    public void Deactive()
    {
        _isActive = false;
        _tabGo.SetActive(false);
        CommonUi._topUiOfCampPage.DeactiveScochStonePoint();
        CommonUi.TooltipClear();
        _blackSmithPage._heroNaviPage.Deactivate();
        _selectItem.SetItem(null, true);
        if (_resultPopup.IsActive())
        {
            _resultPopup.Deactive();
        }
    }

    /// <summary>
    /// Returns false without handling anything while the tab is inactive.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        if (IsActive() == false)
            return false;
        switch (gameEvent)
        {
            case Pj1.GameEvent.ItemPolishOutput:
                RecievedPolish(eventData as ItemData.Item);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Bn_Deselect empties the slot and redraws, which brings the item list back. Bn_Polish_Ok
    /// closes the result popup and refills the info from the slot, which RecievedPolish has already
    /// set to the polished item.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (IsActive() == false)
        {
            return;
        }
        switch (uiObj.name)
        {
            case "Bn_Deselect":
                {
                    SelectItem.SetItem(null, true);
                    Draw();
                    break;
                }
            case "Bn_Polishing":
                {
                    Polishing();
                    break;
                }
            case "Bn_Polish_Ok":
                {
                    _resultPopup.Deactive();
                    SetPolishItemInfoWhenSelectItem();
                    Draw();
                    break;
                }
            case "Bn_Stock_Disable":
                {
                    _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.Stock); //장비목록컨테이너 '보유' 선택
                    SetActiveItemList();
                    _blackSmithPage._heroNaviPage.Deactivate(); //왼쪽 세로 출전영웅 리스트 닫기
                    break;
                }
            case "Bn_Hero_Disable":
                {
                    _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.HeroEquip); // 장비창 > 장비 선택창으로 전환
                    // Opens the hero list at "0" and simulates a click on its first entry, so the
                    // list must hold at least one hero.
                    _blackSmithPage.ActiveHeroNavi("0");
                    var heroScrollList = _blackSmithPage._heroNaviPage._heroNaviScrollList._htHorScrollList;
                    heroScrollList.OnClick(heroScrollList._uiHeroList[0]._go); // 1번째 영웅 선택
                    break;
                }
        }
    }

    /// <summary>
    /// Builds the candidates for the current view. heroId stays 0 in stock view and becomes the
    /// selected hero's id in hero view, and only items whose _heroId matches are kept. Items with
    /// _grade below 3 are skipped, and the item already in the slot is left out. In tutorial step 7
    /// a made-up grade-6 entry is put first. The info panel is hidden while the list is shown.
    /// </summary>
    private void SetActiveItemList()
    {
        var heroId = 0u;
        if (_blackSmithPage._itemListView.ViewType == BlacksmithItemListView.View.HeroEquip)
        {
            _blackSmithPage._heroNaviPage.Appear();
            heroId = GameData._heroData.GetHeroDataFromCode(_blackSmithPage._heroNaviPage.GetSelectionHeroCode())._id;
        }
        //소재 리스트 그리기   
        var l = new List<ItemData.Item>();

        foreach (ItemData.Item item in GameData._itemData._eqItemDataList)
        {
            if (item._heroId == heroId)
            {
                if (item._grade < 3)
                {
                    continue;
                }

                if (_selectItem.GetItemData() != null)
                {
                    if (_selectItem.GetItemData()._id != item._id)
                    {
                        l.Add(item);
                    }
                }
                else
                {
                    l.Add(item);
                }
            }
        }

        //강제 연마 튜토리얼
        if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step == 7)
        {
            ItemData.Item item = new ItemData.Item();
            item._code = 110043;
            item._grade = 6;
            l.Insert(0, item);
        }

        _blackSmithPage._itemListView.ItemView(heroId, l);
        _blackSmithPage._itemListView.Active();
        _itemInfoGo.SetActive(false);
    }

    /// <summary>
    /// Sets a layer offset of 5 before building the tooltip from the tab's Tooltips sibling. Its
    /// action button uses the polishing label and calls SelectCallBack.
    /// </summary>
    private void OnSelect(CommonItem selectItem)
    {
        CommonUi._layerOffset = 5;
        var tooltips = _tabGo.transform.parent.Find("Tooltips").gameObject;
        var commonTooltip = new CommonTooltip();
        commonTooltip.Init(tooltips, CommonUi._tooltipRightPos, false, false);
        commonTooltip.SetFrameItemInfo(new CommonItemInfo(), selectItem.GetItemData(),
                                            null,
                                            TableData.GetStr("db_text_ui", "text_polishing", "text"),
                                            null,
                                            null,
                                            null,
                                            SelectCallBack, null, null, null);
    }

    /// <summary>
    /// Fills the slot from the tooltip's item, computes the info and costs, then closes the
    /// tooltip. In hero view the hero list is scrolled to the item's owner.
    /// </summary>
    private void SelectCallBack(CommonTooltip select)
    {
        SelectItem.SetItem(select.GetItemFrame().GetItem(), true);
        SetPolishItemInfoWhenSelectItem();
        if (select != null)
        {
            select.Uninit();
        }
        Draw();
        if (_blackSmithPage._itemListView.ViewType == BlacksmithItemListView.View.HeroEquip)
        {
            _blackSmithPage._heroNaviPage.SetSelectHero(_selectItem.GetItemData()._heroId);
            _blackSmithPage._heroNaviPage._heroNaviScrollList.SetScrollPosToSelectItem();
        }
    }

    /// <summary>
    /// Before and After both show the current item; only the After random label differs. An item
    /// with 2 polish entries shows "2", and any other count shows "1 ~ 2". Both costs come from the
    /// item grade and are cast to int.
    /// </summary>
    private void SetPolishItemInfoWhenSelectItem()
    {
        var name = ItemUtil.GetStrValue(SelectItem.GetItemData()._code.ToString(), ItemUtil.DbAtrbBase.name);
        _itemInfoGo.transform.FindChild("Label_Name").GetComponent<UILabel>().text = ItemUtil.GetItemNameLevelColor(name,
            SelectItem.GetItemData()._level, SelectItem.GetItemData()._code);

        CommonUi.SetItemTooltipInfo(_itemInfoGo.transform.Find("Before"), SelectItem.GetItemData(), 0, null, "[ffffff]");
        CommonUi.SetItemTooltipInfo(_itemInfoGo.transform.Find("After"), SelectItem.GetItemData(), 0, null, "[ffffff]");

        var cnt = SelectItem.GetItemData().GetPolish().Count;
        var text = string.Format(
            TableData.GetStr("db_text_ui", "text_polishing_random", "text"),
            cnt == 2 ? "2" : "1 ~ 2");

        text = UiUtil.SetMaxPolishColor(text, ItemUtil.GetIntValue(SelectItem.GetItemData()._code.ToString(), ItemUtil.DbAtrbBase.reqLv));
        _itemInfoGo.transform.FindChild("After/Label_Random").GetComponent<UILabel>().text = text;


        CostSilver = (int)HtCore.evalPriceSilverForPolish(SelectItem.GetItemData()._grade);
        CostScochStone = (int)HtCore.evalPriceScochStoneForPolish(SelectItem.GetItemData()._grade);
    }

    /// <summary>
    /// An empty slot only loses its highlight; a filled one is emptied, and Draw rebuilds the list.
    /// </summary>
    private void OnClickSelectItem(CommonItem selectItem)
    {
        selectItem.DeselectedItem();
        if (selectItem.GetItemData() == null)
            return;

        selectItem.DeselectedItem();
        _selectItem.SetItem(null);
        Draw();
    }

    /// <summary>
    /// With an item, the slot is refreshed and its OnSelect marker is turned off and then on; in
    /// Unity this reruns OnEnable on its components even if the marker was already active. Without
    /// an item, the marker is hidden, the list is rebuilt and the cost panel is hidden.
    /// </summary>
    private void Draw()
    {
        ItemData.Item item = _selectItem.GetItemData();
        if (item != null)
        {
            _selectItem.SetItem(item);
            _selectItem.GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive(false);
            _selectItem.GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive(true);
            DrawItemInfo();
            DrawCost(true);
        }
        else //재료 선택 전
        {
            _selectItem.SetItem(null);
            _selectItem.GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive(false);
            SetActiveItemList();
            DrawCost(false);
        }
    }

    private void DrawItemInfo()
    {
        _itemInfoGo.SetActive(true);
        _blackSmithPage._itemListView.Deactive();
        _blackSmithPage._heroNaviPage.Hide(); //소재 선택하면 출전 영웅 리스트 사라짐
    }

    private void DrawCost(bool active)
    {
        _tabGo.transform.Find("PolishCost").gameObject.SetActive(active);
        if (active)
        {
            // {0:N0} groups thousands; for example, 12500 becomes "12,500" under an English
            // culture.
            _tabGo.transform.Find("PolishCost/Label_Silver").GetComponent<UILabel>().text = string.Format("{0:N0}", CostSilver);
            _tabGo.transform.Find("PolishCost/Label_Polish").GetComponent<UILabel>().text = string.Format("{0:N0}", CostScochStone);
        }
    }

    /// <summary>
    /// In tutorial step 7 the request is sent without checking funds. Otherwise silver is checked
    /// before stone, so when both fall short only the silver box appears. The last argument comes
    /// back as data2 in OnResultMsgBox.
    /// </summary>
    private void Polishing()
    {
        if (TutorialGlobalData._outGame_Tutorial_Server_Step == 7)
        {
            ReqeusetPolish(CostScochStone, CostSilver);
        }

        else if (CostSilver > GameData._userData._silver)
        {
            CommonUi._basicMsgBox.Activate(OnResultMsgBox, 57, null, null, "Buy_Silver");
        }

        else if (CostScochStone > GameData._userData.ScochStone)
        {
            CommonUi._basicMsgBox.Activate(OnResultMsgBox, 56, null, null, "Buy_ScochStone");
        }

        else
        {
            ReqeusetPolish(CostScochStone, CostSilver);
        }
    }

    /// <summary>
    /// OnGameEvent handles the ItemPolishOutput event with the resulting item.
    /// </summary>
    private void ReqeusetPolish(int scochStone, int silver)
    {
        Pj1.RequestWww("item_polish", Protocol.ItemPolish.MakeInput(SelectItem.GetItemData(), scochStone, silver));
    }

    /// <summary>
    /// Puts the returned item into the slot before opening the popup, so Bn_Polish_Ok later reads
    /// the polished item.
    /// </summary>
    private void RecievedPolish(ItemData.Item item)
    {
        SelectItem.SetItem(item);
        _resultPopup.Active(item);
    }

    /// <summary>
    /// Only Button02 acts. The tag passed by Polishing picks the shop tab, and any other button
    /// does nothing here.
    /// </summary>
    private void OnResultMsgBox(BasicMsgBox.Button btn, object data1, object data2)
    {
        if (btn == BasicMsgBox.Button.Button02)
        {
            var msgType = data2 as string;
            if (msgType == "Buy_ScochStone")
            {
                GoToShop(ShopCashPage.Tab.ScochStone);
            }
            else if (msgType == "Buy_Silver")
            {
                GoToShop(ShopCashPage.Tab.Silver);
            }
        }
    }

    /// <summary>
    /// Takes ShopCashPage from the current stage's page table, opens it on the requested tab and
    /// makes it the current page. The blacksmith page object is stored as the previous page, and
    /// the blacksmith tab is set to Polish.
    /// </summary>
    private void GoToShop(ShopCashPage.Tab tabPage = ShopCashPage.Tab.Cash)
    {
        var shopCashPage = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
        shopCashPage._tabPage = tabPage;
        shopCashPage.Activate();
        Pj1._gameMgr._stageMgr._curStage._curPage = shopCashPage;
        UiUtil.PreviousPage = _blackSmithPage.GetPageGo();
        _blackSmithPage.tab = ShopBlacksmithPage.Tab.Polish;
    }
}
