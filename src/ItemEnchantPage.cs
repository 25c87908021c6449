/*
 * Runs the blacksmith enchant tab. It holds one selected equipment item and two optional material
 * slots, and from them works out the silver and gold cost and the success chance. It also blocks
 * the enchant request on cooldown or lack of currency. Init finds the tab's UI objects, creates
 * the material and result popups and registers the click and game-event handlers, and Uninit
 * undoes this. An item goes from the list through OnSelect to a tooltip whose button calls
 * SelectCallBack, and that calls Draw. Material changes go through SelectMaterial, which
 * recomputes cost and chance in EnchantProbabiliyCost. Property setters write straight to labels,
 * so Init must run first.
 */
using Protocol;
using System.Collections.Generic;
using UnityEngine;

public class ItemEnchantPage
{
    /// <summary>
    /// Invalid is 0, so a default-initialized value reads as no result.
    /// </summary>
    public enum UpgradeResult
    {
        Invalid = 0,
        Success,
        Fail,
        Destroy,
    }

    /// <summary>
    /// The zero member is the default value.
    /// </summary>
    public enum PrayLevel
    {
        Invailid = 0,
        Material1,
        Material2,
        Material3,
        Protected,
    }

    /// <summary>
    /// Static item id that outlives page instances, with -1 meaning none. GoToShop sets it before
    /// leaving for the cash shop, and Activate uses it to reselect that item and then resets it.
    /// Deactivate also clears it.
    /// </summary>
    public static int ActiveSelectItemId = -1;
    private GameObject _tabGo = null;
    private GameObject _itemInfoGo = null;
    private GameObject _btnItem = null;
    private GameObject _selectItemGo = null;
    private CommonItem _selectItem = null;
    private int _coolTime = 0;
    public CommonItem SelectItem { get { return _selectItem; } set { _selectItem = value; } }
    /// <summary>
    /// Remaining cooldown in seconds. The setter redraws the cooldown label (red while upgrades are
    /// disabled) and the reset-cost label, whose gold comes from the remaining seconds.
    /// </summary>
    public int CoolTime
    {
        get { return _coolTime; }
        set
        {
            _coolTime = value;
            // Splits seconds into minutes and seconds: 125 gives 2 and 5.
            int cooltimeMinute = _coolTime / 60;
            int cooltimeSec = _coolTime % 60;
            UILabel labelCooltime = _tabGo.transform.FindChild("Reset/Label_Cooltime").GetComponent<UILabel>();
            if (GameData._itemData._itemUpgradeDisabled)
                labelCooltime.color = Color.red;
            else
                labelCooltime.color = Color.white;
            labelCooltime.text = string.Format("{0}:{1}", cooltimeMinute, Util.GetTwoFiguresNoStr(cooltimeSec));
            _tabGo.transform.Find("Reset/Bn_Reset/Label_Cost").GetComponent<UILabel>().text = CooltimeReset.GetCooltimeResetGold(_coolTime).ToString();
        }
    }
    private int _costGold = 0;
    /// <summary>
    /// Each assignment, including each += in EnchantProbabiliyCost, rewrites the label with comma
    /// grouping.
    /// </summary>
    public int CostGold
    {
        get { return _costGold; }
        set
        {
            _costGold = value;
            _tabGo.transform.Find("EnchantCost/Label_Gold").GetComponent<UILabel>().text = Util.GetComma(_costGold).ToString();
        }
    }
    private int _costSilver = 0;
    public int CostSilver
    {
        get { return _costSilver; }
        set
        {
            _costSilver = value;
            _tabGo.transform.Find("EnchantCost/Label_Silver").GetComponent<UILabel>().text = Util.GetComma(_costSilver).ToString();
        }
    }
    private int _enchantProbability = 0;     // 성공확률
    /// <summary>
    /// The setter also colours the label. Because the value is an int, 85 and above is blue, 75 to
    /// 84 is white, 60 to 74 is yellow and 59 or below is red.
    /// </summary>
    public int Probability
    {
        get { return _enchantProbability; }
        set
        {
            _enchantProbability = value;
            UILabel probabilityLabel = _btnItem.transform.Find("OnSelect/Probability/Label_Value").GetComponent<UILabel>();
            probabilityLabel.text = string.Format("{0}%", _enchantProbability);
            if (_enchantProbability >= 85)
                probabilityLabel.color = new Color(84f / 255f, 168f / 255f, 205f / 255f);
            else if (_enchantProbability > 74)
                probabilityLabel.color = Color.white;
            else if (_enchantProbability > 59)
                probabilityLabel.color = Color.yellow;
            else
                probabilityLabel.color = Color.red;
        }
    }
    private bool _isActive = false;
    private ShopBlacksmithPage _blackSmithPage = null;
    private ItemEnchantMaterialPopup _materialSelect = null;
    /// <summary>
    /// 선택한 재료
    /// </summary>
    private ItemEnchantMaterialPopup.Material[] _selectMats = new ItemEnchantMaterialPopup.Material[2];
    private ItemEnchantResultPopup _resultPage = null;
    private List<CommonItem> _canEnchantList = new List<CommonItem>();
    /// <summary>
    /// The material slot (0 or 1) last clicked. It is set before the material popup opens so that
    /// SelectMaterialCallBack fills the right slot.
    /// </summary>
    private int _curMatIndex = -1;

    /// <summary>
    /// 선택한 재료 가져오기
    /// </summary>
    /// <returns></returns>
    public ItemEnchantMaterialPopup.Material[] GetMats()
    {
        // Returns the live array, not a copy, so callers see and change the same slots this page
        // uses.
        return _selectMats;
    }

    /// <summary>
    /// 아이템 강화 페이지 초기화
    /// </summary>
    /// <param name="pageGo">화면 상위 게임오브젝트</param>
    /// <param name="blackSmithPage">대장간 정보</param>
    public void Init(GameObject pageGo, ShopBlacksmithPage blackSmithPage)
    {
        // _tabGo must be found first, because every later lookup and both popups are rooted at it.
        _tabGo = pageGo.transform.FindChild("Anchor/Tab_Enchant").gameObject;
        _tabGo.SetActive(false);

        _itemInfoGo = _tabGo.transform.Find("ItemInfo").gameObject;
        _itemInfoGo.SetActive(false);

        _btnItem = _tabGo.transform.FindChild("Blacksmith/Bn_Item").gameObject;
        // Puts the selected-item highlight one layer above the tab's own layer.
        _btnItem.transform.FindChild("OnSelect/Item_On").gameObject.layer = _tabGo.layer + 1;

        _blackSmithPage = blackSmithPage;

        // Both popups get this page as their owner.
        _materialSelect = new ItemEnchantMaterialPopup();
        _materialSelect.Init(_tabGo, this);

        _resultPage = new ItemEnchantResultPopup();
        _resultPage.Init(_tabGo, this);

        // Creates the item widget in the slot and assigns it to _selectItem through out. Clicking
        // the slot calls OnClickSelectItem.
        CommonItem.CreatedItem(_tabGo.transform.Find("Blacksmith/Bn_Item/ItemSlot_0").gameObject, out _selectItem, OnClickSelectItem);

        // Both handlers are keyed by this instance, and Uninit unregisters them with the same key.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }
    
    public void Uninit()
    {
        // Unregisters before fields are nulled, so no click or event can reach the torn-down
        // fields below.
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        _blackSmithPage = null;
        _materialSelect.Uninit();
        _materialSelect = null;
        _resultPage.Uninit();
        _resultPage = null;
        if (_selectItem != null)
            _selectItem.Uninit();
        _selectItem = null;
        // After this, Init must run again before Activate, since SelectMaterial would read a null
        // array.
        _selectMats = null;

        _btnItem = null;
        _tabGo = null;
    }

    /// <summary>
    /// 활성화
    /// </summary>
    public void Activate()
    {
        _isActive = true;
        _tabGo.SetActive(true);

        // Starts in stock view. The hero-equip branch below may override it when the restored item
        // is equipped.
        _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.Stock);

        SelectMaterial(_selectMats);
        // Linear search of the equipment list for the id stored by GoToShop. If no item matches,
        // the selection is left as it is.
        if (ActiveSelectItemId != -1)
        {
            foreach (ItemData.Item eItem in GameData._itemData._eqItemDataList)
            {
                if ((int)eItem._id == ActiveSelectItemId)
                {
                    _selectItem.SetItem(eItem);
                    break;
                }
            }
        }

        // A nonzero hero id means the item is equipped, so the list switches to that hero's
        // equipment and selects the hero in the navigation.
        if (_selectItem.GetItemData() != null && _selectItem.GetItemData()._heroId != 0)
        {
            _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.HeroEquip);
            _blackSmithPage.ActiveHeroNavi("0");
            _blackSmithPage._heroNaviPage.SetSelectHero(_selectItem.GetItemData()._heroId);
        }

        _blackSmithPage._itemListView.ItemView(0);
        // The list opens only when no item was restored. Otherwise Draw shows the item info, which
        // hides the list.
        if (ActiveSelectItemId == -1)
            ActiveItemList();
        Draw();

        // The upper bound of the integer Range is exclusive, so one of three greetings (1 to 3) is
        // chosen.
        int speechRandNum = UnityEngine.Random.Range(1, 4);
        string speechStr = TableData.GetStr("db_npc", string.Format("blacksmith_enter_{0}", speechRandNum), string.Empty);
        _blackSmithPage.SetSpeach(speechStr);
        // Cleared after use so that later activations do not reselect the same item.
        ActiveSelectItemId = -1;
        _blackSmithPage._itemListView.SetSelectHandler(OnSelect);
    }

    /// <summary>
    /// 비활성화
    /// </summary>
    public void Deactivate()
    {
        _isActive = false;

        // Backing fields are reset directly, bypassing the setters, so the labels keep their old
        // text until the next assignment.
        _coolTime = 0;
        _enchantProbability = 0;
        _costGold = 0;
        _costSilver = 0;
        ActiveSelectItemId = -1;
        _selectItem.SetItem(null);
        // A fresh empty array, so no material selection survives into the next activation.
        _selectMats = new ItemEnchantMaterialPopup.Material[2];
        _materialSelect.ClearSelectMaterial();
        _tabGo.SetActive(false);

        _materialSelect.Clear();
        _materialSelect.Deactivate();
        CommonUi.TooltipClear();
        _blackSmithPage._heroNaviPage.Deactivate();
        if (_resultPage.IsActive())
            _resultPage.Deactivate();
    }

    /// <summary>
    /// 활성화 설정
    /// </summary>
    /// <param name="active">활성화 여부</param>
    public void SetActive(bool active)
    {
        // The guards make repeated calls harmless, so Activate and Deactivate each run only on a
        // real state change.
        if (active)
        {
            if (!IsActive())
                Activate();
        }
        else
        {
            if (IsActive())
                Deactivate();
        }
    }

    /// <summary>
    /// 활성화 여부
    /// </summary>
    /// <returns></returns>
    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// 업데이트 개체의 프레임 단위 갱신을 수행한다.
    /// </summary>
    public void Update()
    {
    }

    /// <summary>
    /// 전역 이벤트 핸들러
    /// </summary>
    /// <param name="gameEvent">전역적으로 발생하는 이벤트</param>
    /// <param name="eventData">이벤트 정보</param>
    /// <returns>처리 여부</returns>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        // While inactive, events are not claimed, so other handlers can process them. The two
        // timer events refresh the cooldown view and are claimed here.
        if (!IsActive())
            return false;
        // Both cases recompute the remaining cooldown: one on each passing second, the other after
        // a cooldown-reset response.
        switch (gameEvent)
        {
            case Pj1.GameEvent.UnixTimeSecPass:
                CoolTimeView();
                return true;
            case Pj1.GameEvent.CooltimeResetOutput:
                CoolTimeView();
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 비활성 버튼 클릭 핸들러
    /// </summary>
    /// <param name="uiObj">클릭한 UI오브젝트</param>
    public void OnClick(GameObject uiObj)
    {
        // Clicks are ignored while the tab is hidden, although the handler stays registered.
        if (!IsActive()) return;
        switch (uiObj.name)
        {
            // 장비아이템이 있을 때
            case "Bn_Deselect":
                // ActiveItemList must run while the item is still set, because in hero view it
                // reads that item's hero id.
                ActiveItemList();
                SelectItem.SetItem(null);
                Draw();
                break;
            case "Bn_Reset":
                CoolTimeReset();
                break;
            case "Bn_Enchant":
                RequestEnchant();
                break;
            // The slot index is stored before DeselectMaterial, which may open the popup whose
            // callback reads it.
            case "Bn_Mater_0":
                _curMatIndex = 0;
                DeselectMaterial(0);
                break;
            case "Bn_Mater_1":
                _curMatIndex = 1;
                DeselectMaterial(1);
                break;
            case "Bn_Stock_Disable":
                _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.Stock);
                _blackSmithPage._itemListView.ItemView(0);
                _blackSmithPage._heroNaviPage.Deactivate();
                break;
            case "Bn_Hero_Disable":
                _blackSmithPage._itemListView.ViewChange(BlacksmithItemListView.View.HeroEquip);
                _blackSmithPage.ActiveHeroNavi("0");
                // Simulates a click on the first hero entry, so the hero view opens with that hero
                // selected.
                _blackSmithPage._heroNaviPage._heroNaviScrollList._htHorScrollList.OnClick(_blackSmithPage._heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[0]._go);
                break;
        }
    }

    /// <summary>
    /// 아이템 리스트 활성화
    /// </summary>
    private void ActiveItemList()
    {
        if (_selectItemGo != null)
            UnityEngine.Object.Destroy(_selectItemGo);
        // Hero id 0 is used for the stock view. In hero view the selected item's hero id is
        // passed, so the list shows that hero's equipment.
        uint heroId = 0;
        if (_blackSmithPage._itemListView.ViewType == BlacksmithItemListView.View.HeroEquip)
        {
            _blackSmithPage._heroNaviPage.Appear();
            heroId = _selectItem.GetItemData()._heroId;
        }
        _selectItem.SetItem(null);
        _blackSmithPage._itemListView.ItemView(heroId);
        _blackSmithPage._itemListView.Active();
        _itemInfoGo.SetActive(false);
    }

    /// <summary>
    /// 선택 이벤트
    /// 아이템 선택하면 툴팁에서 강화화면 열림
    /// </summary>
    /// <param name="selectItem">선택한 아이템</param>
    private void OnSelect(CommonItem selectItem)
    {
        // Opens a tooltip for the clicked list item. Its enchant-labelled button leads to
        // SelectCallBack.
        CommonUi._layerOffset = 5;
        CommonTooltip tooltip = new CommonTooltip();
        tooltip.Init(_tabGo.transform.parent.Find("Tooltips").gameObject, CommonUi._tooltipRightPos, false, false);
        tooltip.SetFrameItemInfo(new CommonItemInfo(), selectItem.GetItemData(), null, TableData.GetStr("db_text_ui", "button_enchant_item", "text"), null, null, null, SelectCallBack);
    }

    private void ActiveItemInfo()
    {
        // The name is coloured according to the item's current level.
        string nameCode = ItemUtil.GetStrValue(SelectItem.GetItemData()._code.ToString(), ItemUtil.DbAtrbBase.name);
        _itemInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = ItemUtil.GetItemNameLevelColor(nameCode, SelectItem.GetItemData()._level, SelectItem.GetItemData()._code);

        // 강화 수치 계산
        CommonUi.SetItemTooltipInfo(_itemInfoGo.transform.Find("Before"), SelectItem.GetItemData()._code, SelectItem.GetItemData()._level, 0, null, "[ffffff]", SelectItem.GetItemData().GetPolish());
        // The After panel is filled for level + 1 with a green colour tag, next to the Before
        // panel at the current level.
        CommonUi.SetItemTooltipInfo(_itemInfoGo.transform.Find("After"), SelectItem.GetItemData()._code, SelectItem.GetItemData()._level + 1, 0, null, "[6ff317]", SelectItem.GetItemData().GetPolish());

        // Main stat at the current and the next level, for example 120 and 135.
        int mainValueBefore = ItemUtil.GetIntValue(SelectItem.GetItemData()._code.ToString(), SelectItem.GetItemData()._level.ToString(), ItemUtil.DbAtrbUpgrade.main);
        int mainValueAfter = ItemUtil.GetIntValue(SelectItem.GetItemData()._code.ToString(), (SelectItem.GetItemData()._level + 1).ToString(), ItemUtil.DbAtrbUpgrade.main);

        // Reads the text SetItemTooltipInfo just wrote, so this must follow the After fill. With
        // 120 and 135 the label gets "(+15)" appended.
        string source = _itemInfoGo.transform.Find("After/Label_MainValue").GetComponent<UILabel>().text;
        _itemInfoGo.transform.Find("After/Label_MainValue").GetComponent<UILabel>().text = string.Format("{0}(+{1})", source, mainValueAfter - mainValueBefore);

        _itemInfoGo.SetActive(true);
        // The list and hero navigation are hidden while the info panel is shown.
        _blackSmithPage._itemListView.Deactive();
        _blackSmithPage._heroNaviPage.Hide();
    }

    /// <summary>
    /// 강화 아이템 클릭 이벤트
    /// </summary>
    /// <param name="selectItem">선택한 아이템</param>
    private void OnClickSelectItem(CommonItem selectItem)
    {
        // A click on an empty slot does nothing more. A filled slot goes back to the item list and
        // clears the selection.
        selectItem.DeselectedItem();
        if (selectItem.GetItemData() == null)
            return;
        ActiveItemList();
        selectItem.DeselectedItem();
        _selectItem.SetItem(null);

        Draw();
    }

    /// <summary>
    /// 그림 그리기
    /// </summary>
    private void Draw()
    {
        // Reads the current data first, then sets it again with the extra flag.
        ItemData.Item selectItemData = _selectItem.GetItemData();
        if (selectItemData != null)
        {
            _selectItem.SetItem(selectItemData, true);
            // Turning the OnSelect object off and on forces it through a disable/enable cycle.
            _selectItem.GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive(false);
            _selectItem.GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive(true);
            EnchantProbabiliyCost(true);
            ActiveItemInfo();
        }
        else
        {
            // With no item, the cost panel is hidden and both the popup's and this page's material
            // choices are cleared.
            _selectItem.GetItemSlotObject().transform.parent.Find("OnSelect").gameObject.SetActive(false);
            EnchantProbabiliyCost(false);
            _materialSelect.ClearSelectMaterial();
            SelectMaterial(new ItemEnchantMaterialPopup.Material[2]);
        }
    }

    /// <summary>
    /// 쿨타임 시간 처리
    /// </summary>
    private void CoolTimeView()
    {
        // Remaining time is the target time minus now, with negatives clamped to 0. A target of
        // 1000 at time 1030 gives 0.
        CoolTime = Mathf.Max((int)(GameData._itemData._itemUpgradeCoolTimeTargetTime - Util.GetUnixTimestampUtcNow(true)), 0);
    }

    /// <summary>
    /// 쿨타임 리셋
    /// </summary>
    private void CoolTimeReset()
    {
        // The "Reset" tag in customData02 sends the confirmation to the reset branch of
        // MsgBoxCallBack. The shown cost comes from the current CoolTime.
        CommonUi._basicMsgBox.Activate(MsgBoxCallBack, BasicMsgBox.PopupType.PopupType_RemoveCooltimeReset, customData02: "Reset", icon: BasicMsgBox.Icon.Gold, iconText: CooltimeReset.GetCooltimeResetGold(CoolTime).ToString());
    }

    /// <summary>
    /// 강화아이템 툴팁에서 사용 버튼 눌렀을 경우
    /// </summary>
    /// <param name="select">선택한 아이템</param>
    private void SelectCallBack(CommonTooltip select)
    {
        // Items at level 13 or higher are rejected with a message, and the tooltip is left open.
        if (select.GetItemFrame().GetItem()._level >= 13)
        {
            CommonUi._basicMsgBox.Activate(null, BasicMsgBox.PopupType.PopupType_NoMoreEnchant);
            return;
        }

        SelectItem.SetItem(select.GetItemFrame().GetItem());
        if (select != null)
            select.Uninit();
        Draw();

        // In hero view, the navigation is synced to the chosen item's hero and scrolled to it.
        if (_blackSmithPage._itemListView.ViewType == BlacksmithItemListView.View.HeroEquip)
        {
            _blackSmithPage._heroNaviPage.SetSelectHero(_selectItem.GetItemData()._heroId);
            _blackSmithPage._heroNaviPage._heroNaviScrollList.SetScrollPosToSelectItem();
        }
    }

    /// <summary>
    /// A null item returns to the list. An item below level 13 stays selected and its info is
    /// refreshed. An item at 13 or above returns to the list, since no further enchant is allowed.
    /// </summary>
    public void RefreshAfterEnchant(ItemData.Item item)
    {
        if (item == null)
        {
            ActiveItemList();
            Draw();
        }
        else if (item._level < 13)
        {
            _selectItem.SetItem(item);
            ActiveItemInfo();
        }
        else
        {
            ActiveItemList();
            Draw();
        }
        // Materials are cleared after every attempt. SelectMaterial also recomputes cost and
        // chance, which the middle branch above does not do itself.
        _selectMats = new ItemEnchantMaterialPopup.Material[2];
        _materialSelect.ClearSelectMaterial();
        SelectMaterial(_selectMats);

        if (GameData._itemData._itemUpgradeDisabled)
        {
            string speechStr = TableData.GetStr("db_npc", string.Format("blacksmith_standby"), string.Empty);
            _blackSmithPage.SetSpeach(speechStr);
        }
    }

    private void MsgBoxCallBack(BasicMsgBox.Button button, object customData01, object customData02)
    {
        // Button02 is routed by the customData02 tag. Any other button is checked against
        // customData01.
        if (button == BasicMsgBox.Button.Button02)
        {
            var customString = customData02.ToString();
            if (customString == "Reset")
            {
                // Cost is recomputed from the cooldown at confirm time. The gold check here is
                // local before the request is sent.
                int cost = CooltimeReset.GetCooltimeResetGold(CoolTime);
                int curGold = GameData._userData._gold;
                if (curGold >= cost)
                {
                    Pj1.RequestWww("cooltime_reset", CooltimeReset.MakeInput(), true);
                    int speechRandNum = UnityEngine.Random.Range(1, 3);
                    string speechStr = TableData.GetStr("db_npc", string.Format("blacksmith_reset_{0}", speechRandNum), string.Empty);
                    _blackSmithPage.SetSpeach(speechStr);
                }
                else
                {
                    // Reuses this callback with the "Buy_Gold" tag, so confirming that box leads
                    // to the gold shop.
                    CommonUi._basicMsgBox.Activate(MsgBoxCallBack, BasicMsgBox.PopupType.PopupType_GoodsLackGold, customData02: "Buy_Gold");
                }
            }
            else if (customString == "Buy_Gold")
            {
                GoToShop(ShopCashPage.Tab.Gold);
            }
            else if (customString == "Buy_Silver")
            {
                GoToShop(ShopCashPage.Tab.Silver);
            }
        }
        else
        {
            // The as cast gives null for a non-string value, which matches no tag.
            string msgCustomData = customData01 as string;
            if (msgCustomData == "WarningCooltime")
            {
                if (GameData._itemData._itemUpgradeDisabled)
                {
                    string speechStr = TableData.GetStr("db_npc", string.Format("blacksmith_standby"), string.Empty);
                    _blackSmithPage.SetSpeach(speechStr);
                }
            }
        }
    }

    private void GoToShop(ShopCashPage.Tab tabPage = ShopCashPage.Tab.Gold)
    {
        // When an item is selected, its id is stored so it can be reselected after returning
        // from the shop.
        ActiveSelectItemId = _selectItem.GetItemData() != null ? (int)_selectItem.GetItemData()._id : -1;
        // Takes the shop page from the stage's page table, sets its tab, activates it and makes it
        // current. This page is recorded as the previous page for the way back.
        ShopCashPage shop = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
        shop._tabPage = tabPage;
        shop.Activate();
        Pj1._gameMgr._stageMgr._curStage._curPage = shop;
        UiUtil.PreviousPage = _blackSmithPage.GetPageGo();
    }

    private void EnchantProbabiliyCost(bool isSelect)
    {
        _tabGo.transform.Find("EnchantCost").gameObject.SetActive(isSelect);
        if (isSelect)
        {
            var itemData = SelectItem.GetItemData();
            // 비용
            CostGold = 0;
            CostSilver = (int)HtCore.evalUpgradePrice(itemData._level + 1, ItemUtil.GetIntValue(itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv), itemData._grade);

            // 성공확률
            Probability = (int)HtCore.evalUpgradeProb(itemData._level + 1);
            for (int matIndx = 0; matIndx < _selectMats.Length; matIndx++)
                if (_selectMats[matIndx] != null)
                {
                    if (_selectMats[matIndx].CostGold > 0)
                        CostGold += _selectMats[matIndx].CostGold;
                    if (_selectMats[matIndx].CostSilver > 0)
                        CostSilver += _selectMats[matIndx].CostSilver;
                    if (_selectMats[matIndx].Probability > 0)
                        Probability += _selectMats[matIndx].Probability;
                }
            // Capped at 100. For example, base 80 plus materials of 15 and 10 gives 105, which
            // becomes 100.
            if (Probability > 100)
                Probability = 100;
        }
    }

    private void RequestEnchant()
    {
        // Cooldown blocks only while upgrades are disabled and time remains. Silver is then
        // checked before gold, and only when all checks pass does the result popup open.
        if (GameData._itemData._itemUpgradeDisabled && CoolTime > 0)
        {
            CommonUi._basicMsgBox.Activate(MsgBoxCallBack, BasicMsgBox.PopupType.PopularType_BasicMsg, customData01: "WarningCooltime");
        }
        else if (GameData._userData._silver < CostSilver)
            CommonUi._basicMsgBox.Activate(MsgBoxCallBack, BasicMsgBox.PopupType.PopupType_GoodsLackSilver, customData02: "Buy_Silver");
        else if (GameData._userData._gold < CostGold)
            CommonUi._basicMsgBox.Activate(MsgBoxCallBack, BasicMsgBox.PopupType.PopupType_GoodsLackGold_EnchantMissing, customData02: "Buy_Gold");
        else
        {
            _resultPage.Activate();
        }
    }

    public void SelectMaterial(ItemEnchantMaterialPopup.Material[] selectMat)
    {
        // Stores the given array itself, so a caller that passes its own array keeps sharing it
        // with this page.
        _selectMats = selectMat;
        for (int matIndx = 0; matIndx < _selectMats.Length; matIndx++)
        {
            string btnStr = string.Format("Blacksmith/Bn_Mater_{0}/Label", matIndx);
            string objStr = string.Format("Blacksmith/Bn_Mater_{0}/Sprite_Icon", matIndx);
            // A filled slot hides the placeholder label and shows the material icon. An empty slot
            // does the reverse.
            if (_selectMats[matIndx] != null)
            {
                _tabGo.transform.Find(btnStr).gameObject.SetActive(false);
                _tabGo.transform.Find(objStr).gameObject.SetActive(true);
                _tabGo.transform.Find(objStr).GetComponent<UISprite>().spriteName = ItemEnchantMaterialPopup.GetMatSpriteName(_selectMats[matIndx].Key);
            }
            else
            {
                _tabGo.transform.Find(btnStr).gameObject.SetActive(true);
                _tabGo.transform.Find(objStr).gameObject.SetActive(false);
            }
        }
        // Cost and chance are shown only when an item is selected. Otherwise the cost panel is
        // hidden.
        EnchantProbabiliyCost(SelectItem.GetItemData() != null);
    }

    public void SelectMaterialCallBack(ItemEnchantMaterialPopup.Material selectMat)
    {
        // Writes into the slot recorded by OnClick, then redraws and closes the picker.
        _selectMats[_curMatIndex] = selectMat;
        SelectMaterial(_selectMats);
        _materialSelect.Deactivate();
    }

    private void DeselectMaterial(int index)
    {
        // Without a selected item, materials cannot be chosen and a message is shown.
        if (_selectItem.GetItemData() == null)
        {
            CommonUi._basicMsgBox.Activate(null, BasicMsgBox.PopupType.PopupType_NotExistItem);
            return;
        }
        // An empty slot opens the picker. A filled slot is cleared both in the popup and here, and
        // then the slots are redrawn.
        if (_selectMats[index] == null)
        {
            _materialSelect.Activate();
        }
        else
        {
            _materialSelect.DeselectMaterial(index);
            _selectMats[index] = null;
            SelectMaterial(_selectMats);
        }
    }
}
