/*
 * Drives the hero screen. Init loads the UI_HeroPage prefab once and caches its labels and tab
 * buttons. After that the page shows one selected hero's model, stats, skills and equipped items.
 * A hero is chosen in the HeroNaviPage strip through OnNaviHeroSelection, which reloads the model
 * and every panel, while tab clicks in OnClick switch between the grow view, the equipment
 * inventory and the level, stats and grade sub-pages that share this page. Equipping and
 * unequipping send a request and keep the pre-change stats and items in fields; OnGameEvent
 * finishes the change and queues stat-change labels that Update reveals one at a time. The
 * inventory keeps one data cell per item but only a fixed set of slot objects, which FeedBackFunc
 * rebinds as the list scrolls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class HeroPage : BasePage {
    /// <summary>
    /// Hero currently shown. Activate and OnNaviHeroSelection replace it, and it can become null
    /// when the navigation selection yields no hero code; in that case the page leaves for
    /// CampMainPage.
    /// </summary>
    public HeroData.Hero _hero = new HeroData.Hero();
    GameObject _pageGo;
    GameObject _frameGo1;
    GameObject _frameGo2;
    /// <summary>
    /// Root of the equipped-item slots. Its children are named ItemSlot_&lt;part&gt;, and
    /// ItemInfoView recovers the part from that name.
    /// </summary>
    GameObject _equipItemGo;
    GameObject _skillGo;
    GameObject _pageGrowGo;
    GameObject _pageInvenGo;
    GameObject _pageLevelUpGo;
    GameObject _pageGradeUpGo;
    GameObject _pageStatsUpGo;

    /// <summary>
    /// Each tab has an Off object, named as the case labels in OnClick, and an On object.
    /// ButtonManager toggles each pair so that the On object shows only for the chosen tab.
    /// </summary>
    GameObject _btnEquip_Off;
    GameObject _btnEquip_On;
    GameObject _btnGrade_Off;
    GameObject _btnGrade_On;
    GameObject _btnGrow_Off;
    GameObject _btnGrow_On;
    GameObject _btnLvUp_Off;
    GameObject _btnLvUp_On;
    GameObject _btnStatUp_Off;
    GameObject _btnStatUp_On;

    UILabel _growLevelLabel;
    UILabel _growLevelMaxLabel;

    UIProgressBar _growExpProgressBar;
    UILabel _growExpPercentLabel;

    UISprite _growGradeSprite;
    UIProgressBar _growGradeProgressBar;
    UILabel _growGradePercentLabel;

    UILabel _growClassLabel;
    UISprite _growClassSprite;

    /// <summary>
    /// Indexed in the order of GameData.kStatStrArray. StatsView writes slots 0 to 4 as 힘, 민, 기, 지,
    /// 체, so the first five names of that array must follow the same order.
    /// </summary>
    UILabel[] _growStats;
    UILabel[] _growBonusStats;

    UILabel _growHpValueLabel;
    UILabel _growTtcValueLabel;
    UILabel _growPhyAttValueLabel;
    UILabel _growMagAttValueLabel;
    UILabel _growSpcAttValueLabel;
    UILabel _growPhyDefValueLabel;
    UILabel _growMagDefValueLabel;
    UILabel _growSpcDefValueLabel;

    UILabel _growHpBonusValueLabel;
    UILabel _growTtcBonusValueLabel;
    UILabel _growPhyAttBonusValueLabel;
    UILabel _growMagAttBonusValueLabel;
    UILabel _growSpcAttBonusValueLabel;
    UILabel _growPhyDefBonusValueLabel;
    UILabel _growMagDefBonusValueLabel;
    UILabel _growSpcDefBonusValueLabel;

    UILabel _growTotalPowerLabel;

    GameObject _tooltipsGo;

    /// <summary>
    /// Copy of the shown hero's skill list, made in HeroInfoView; SkillView and SkillInfoView pick
    /// entries from it by type.
    /// </summary>
    List<SkillData> _skillList = new List<SkillData>();
    /// <summary>
    /// Equipped-slot items keyed by part string (the ItemUtil.kPartStrList names, including rarm
    /// and larm), rebuilt on every Activate.
    /// </summary>
    Dictionary<string, CommonItem> _equipItemDic = new Dictionary<string, CommonItem>();

    public GameObject _heroModelGo;
    public SkeletonAnimation _heroAni;

    /// <summary>
    /// Hero selection strip. Update forwards ticks to it, and OnNaviHeroSelection and ResetHeroList
    /// are its callbacks.
    /// </summary>
    public HeroNaviPage _heroNaviPage;

    HeroPageLevelUp _heroPageLevelUp;
    HeroPageStatsUp _heroPageStatsUp;
    HeroPageGradeUp _heroPageGradeUp;

    /// <summary>
    /// One-shot parameters that are set before Activate: a hero code, a filter id and a tab number
    /// (1 equip, 2 grade up, 3 level up, 4 stats up). Activate reads them and then resets them to 0
    /// and -1, and GoToBlacksmith fills the first two before it leaves the page.
    /// </summary>
    public uint _paramHeroCode;
    public int _paramFilterId = -1;
    public int _paramPage = -1;
    /// <summary>
    /// When true, the next HeroInfoView skips the hero voice line. HeroInfoView clears the flag
    /// afterwards, so it silences one display only.
    /// </summary>
    public bool _muteCurShowHeroVoice;

    /// <summary>
    /// Handed to the grade-up sub-page each time it is opened; Deactivate clears it.
    /// </summary>
    public List<PictureData.HeroPic> _paramPicList = null;

    UIPanel _itemScrollViewPanel;
    UIScrollView _itemScrollView;
    Transform _scrollViewItemParentTr;

    /// <summary>
    /// Inventory slot objects under the scroll view. ItemListView looks them up by cell index as a
    /// string ("0", "1", ...) when it binds cells.
    /// </summary>
    Dictionary<string, CommonItem> _commonItemList = new Dictionary<string, CommonItem>();

    /// <summary>
    /// Part filter of the last ItemListView call, null for the full list; Deactivate clears it.
    /// </summary>
    string _invenPart;
    /// <summary>
    /// Inventory item last clicked through ItemView. ItemInfoView checks it against a clicked equip
    /// slot, and ActiveInven clears it.
    /// </summary>
    CommonItem _clickItem;

    /// <summary>
    /// Selection that drives equip and unequip. It holds either a real item or a dummy that carries
    /// only the target part, when an empty equip slot was clicked.
    /// </summary>
    ItemData.Item _selectItem;
    /// <summary>
    /// Items involved in an equip request: the one being replaced and the one being put on. They
    /// are read back when HeroEquipOutput arrives.
    /// </summary>
    ItemData.Item _tempOldEquipItem;
    ItemData.Item _tempNewEquipItem;

    static Dictionary<string, int> atb;

    /// <summary>
    /// Scroll panel clip range and position captured in Init. ItemListView restores them when it
    /// lists a single part, and it uses the position as the lowest scroll offset.
    /// </summary>
    Vector4 _defaultClipRange = new Vector4();
    Vector3 _defaultScrollPos = new Vector3();

    /// <summary>
    /// Final stats captured just before an equip or unequip request; SetStatUp compares the
    /// post-change stats with this snapshot.
    /// </summary>
    Dictionary<ItemUtil.Atrb, string> _preEquipfinalStatDic = new Dictionary<ItemUtil.Atrb, string>();

    ScrollViewFeedBackReMakeComponent _scrollFeedBack;
    /// <summary>
    /// One entry per listed item. There can be more entries than slot objects; in that case only a
    /// window of cells holds a slot.
    /// </summary>
    List<CellData> _cellDataList = new List<CellData>();
    /// <summary>
    /// Inclusive range of cell indices currently bound to slot objects. FeedBackFunc moves both
    /// ends together, so the window size stays fixed.
    /// </summary>
    int _scrollViewTopItemDataIdx = -1;
    int _scrollViewBottomItemDataIdx = -1;

    /// <summary>
    /// Grid layout for slot positions: five per row, a pitch of 106 by 110 (item size plus gap),
    /// starting at (-215, 130). Repositioning uses the same numbers as locals.
    /// </summary>
    int maxPerLine = 5;
    Vector3 gapSize = new Vector3(6, 10, 0);
    Vector3 itemSize = new Vector3(100, 100, 1);
    Vector3 startPos = new Vector3(-215, 130, 0);

    /// <summary>
    /// Stat-change labels waiting to be shown; Update activates the front one every _stateUpGoTime
    /// seconds.
    /// </summary>
    List<GameObject> _stateUpGoList = new List<GameObject>();
    float _stateUpGoTime = 0.25f; // 스테이트가 뜨는 시간차.
    float _stateUpGoTimer = 0f;

    public override string GetPageName() {
        return "HeroPage";
    }
    /// <summary>
    /// Loads the page prefab and looks up every UI node by a fixed path. Renaming a node in the
    /// prefab makes the matching FindChild return null and the following member access throw.
    /// </summary>
    public override void Init() {
        base.Init();

        _pageGo = Util.AddUiPage("UiPage/UI_HeroPage", true, true);
        // The page stays active while the lookups and sub-page inits run, and the end of Init
        // switches it off again; Activate turns it back on.
        _pageGo.SetActive(true);

        Transform pageTr = _pageGo.transform;
        _frameGo1 = pageTr.FindChild("Anchor/Frame").gameObject;
        _frameGo2 = pageTr.FindChild("Anchor/Frame_002").gameObject;
        _equipItemGo = pageTr.FindChild("Anchor/Hero_EquipItem").gameObject;
        _skillGo = pageTr.FindChild("Anchor/Hero_Skill").gameObject;
        // The skill panel is placed one layer above the page's own layer.
        NGUITools.SetLayer(_skillGo, _pageGo.layer + 1);
        
        {//영웅 성장
            _pageGrowGo = pageTr.FindChild("Anchor/Hero_Grow").gameObject;
            Transform growTr = _pageGrowGo.transform;

            _growLevelLabel = growTr.FindChild("Level/Label_Level").GetComponent<UILabel>();
            _growLevelMaxLabel = growTr.FindChild("Level/Label_MaxLevel").GetComponent<UILabel>();

            _growExpProgressBar = growTr.FindChild("Level/ProgressBar_Exp").GetComponent<UIProgressBar>();
            _growExpPercentLabel = growTr.FindChild("Level/ProgressBar_Exp/Label_Percentage").GetComponent<UILabel>();

            _growGradeSprite = growTr.FindChild("Grade/Sprite_Grade").GetComponent<UISprite>();
            _growGradeProgressBar = growTr.FindChild("Grade/ProgressBar_Grade").GetComponent<UIProgressBar>();
            _growGradePercentLabel = growTr.FindChild("Grade/ProgressBar_Grade/Label_Percentage").GetComponent<UILabel>();

            _growClassLabel = growTr.FindChild("Class/Label_Grade_Text").GetComponent<UILabel>();
            _growClassSprite = growTr.FindChild("Class/Sprite_Grade").GetComponent<UISprite>();

            // Both label arrays are sized from the stat-name array. Each entry is found at
            // Stats/Label_<name>, with a matching _bonus label.
            _growStats = new UILabel[GameData.kStatStrArray.Length];
            _growBonusStats = new UILabel[GameData.kStatStrArray.Length];

            for (int i = 0; i < GameData.kStatStrArray.Length; i++) {
                string statName = GameData.kStatStrArray[i];
                string path = string.Format("Stats/Label_{0}", statName);
                _growStats[i] = growTr.FindChild(path).GetComponent<UILabel>();
                _growBonusStats[i] = growTr.FindChild(string.Format("{0}_bonus", path)).GetComponent<UILabel>();
            }

            _growHpValueLabel = growTr.FindChild("Stats_Final/Label_Hp_Value").GetComponent<UILabel>();
            _growTtcValueLabel = growTr.FindChild("Stats_Final/Label_ttc_Value").GetComponent<UILabel>();
            _growPhyAttValueLabel = growTr.FindChild("Stats_Final/Label_phyAtt_Value").GetComponent<UILabel>();
            _growMagAttValueLabel = growTr.FindChild("Stats_Final/Label_magAtt_Value").GetComponent<UILabel>();
            _growSpcAttValueLabel = growTr.FindChild("Stats_Final/Label_spcAtt_Value").GetComponent<UILabel>();
            _growPhyDefValueLabel = growTr.FindChild("Stats_Final/Label_phyDef_Value").GetComponent<UILabel>();
            _growMagDefValueLabel = growTr.FindChild("Stats_Final/Label_magDef_Value").GetComponent<UILabel>();
            _growSpcDefValueLabel = growTr.FindChild("Stats_Final/Label_spcDef_Value").GetComponent<UILabel>();

            _growHpBonusValueLabel = growTr.FindChild("Stats_Final/Label_Hp_Value_bonus").GetComponent<UILabel>();
            _growTtcBonusValueLabel = growTr.FindChild("Stats_Final/Label_ttc_Value_bonus").GetComponent<UILabel>();
            _growPhyAttBonusValueLabel = growTr.FindChild("Stats_Final/Label_phyAtt_Value_bonus").GetComponent<UILabel>();
            _growMagAttBonusValueLabel = growTr.FindChild("Stats_Final/Label_magAtt_Value_bonus").GetComponent<UILabel>();
            _growSpcAttBonusValueLabel = growTr.FindChild("Stats_Final/Label_spcAtt_Value_bonus").GetComponent<UILabel>();
            _growPhyDefBonusValueLabel = growTr.FindChild("Stats_Final/Label_phyDef_Value_bonus").GetComponent<UILabel>();
            _growMagDefBonusValueLabel = growTr.FindChild("Stats_Final/Label_magDef_Value_bonus").GetComponent<UILabel>();
            _growSpcDefBonusValueLabel = growTr.FindChild("Stats_Final/Label_spcDef_Value_bonus").GetComponent<UILabel>();

            _growTotalPowerLabel = growTr.FindChild("TotalPower/Label_power").GetComponent<UILabel>();
        }

        _pageInvenGo = pageTr.FindChild("Anchor/Hero_Inven").gameObject;
        _pageLevelUpGo = pageTr.FindChild("Anchor/Page_LevelUp").gameObject;
        _pageGradeUpGo = pageTr.FindChild("Anchor/Page_GradeUp").gameObject;
        _pageStatsUpGo = pageTr.FindChild("Anchor/Page_StatsUp").gameObject;

        _btnEquip_Off = pageTr.FindChild("Anchor/Tab_Bn/Bn_Equip").gameObject;
        _btnEquip_On = pageTr.FindChild("Anchor/Tab_Bn/Bn_Equip_On").gameObject;
        _btnGrade_Off = pageTr.FindChild("Anchor/Tab_Bn/Bn_GradeUp").gameObject;
        _btnGrade_On = pageTr.FindChild("Anchor/Tab_Bn/Bn_GradeUp_On").gameObject;
        _btnGrow_Off = pageTr.FindChild("Anchor/Tab_Bn/Bn_Grow").gameObject;
        _btnGrow_On = pageTr.FindChild("Anchor/Tab_Bn/Bn_Grow_On").gameObject;
        _btnLvUp_Off = pageTr.FindChild("Anchor/Tab_Bn/Bn_LevelUp").gameObject;
        _btnLvUp_On = pageTr.FindChild("Anchor/Tab_Bn/Bn_LevelUp_On").gameObject;
        _btnStatUp_Off = pageTr.FindChild("Anchor/Tab_Bn/Bn_StatsUp").gameObject;
        _btnStatUp_On = pageTr.FindChild("Anchor/Tab_Bn/Bn_StatsUp_On").gameObject;

        _tooltipsGo = pageTr.FindChild("Anchor/Tooltips").gameObject;

        {//장비 창고
            Transform invenTr = _pageInvenGo.transform;
            _itemScrollViewPanel = invenTr.FindChild("ItemView").GetComponent<UIPanel>();
            _itemScrollView = invenTr.FindChild("ItemView").GetComponent<UIScrollView>();
            // Zero momentum makes the list stop as soon as a drag ends.
            _itemScrollView.momentumAmount = 0f;

            _defaultClipRange = _itemScrollViewPanel.clipRange;
            _defaultScrollPos = _itemScrollViewPanel.transform.localPosition;

            _scrollViewItemParentTr = invenTr.FindChild("ItemView/scroll_view_item_parent");
            GameObject slotGo = invenTr.FindChild("ItemView/ItemSlotCell").gameObject;

            // The feedback component calls FeedBackFunc as rows move past the view. The 110 equals
            // the row pitch (100 + 10) and the 5 equals maxPerLine.
            _scrollFeedBack = _itemScrollView.gameObject.AddComponent<ScrollViewFeedBackReMakeComponent>();
            if(_scrollFeedBack != null) {
                _scrollFeedBack.Init(_itemScrollView, _scrollViewItemParentTr.gameObject, FeedBackFunc, 0f, 110f, 5, 1);
            }

            // Exactly 25 slot objects are made from the ItemSlotCell template. ItemListView binds
            // at most as many cells as _commonItemList holds, and FeedBackFunc recycles those
            // slots for the rest.
            for (int i = 0; i < 25; i++) {
                GameObject slotItemGo = Util.AddUiObj(_scrollViewItemParentTr.gameObject, slotGo);
                slotItemGo.name = string.Format("ItemSlot_{0}", i);
            }
        }

        {//상단 사이드 선택창
            // Each sub-page gets this page so it can call back into it; Update and the tab
            // handlers in OnClick drive them.
            _heroNaviPage = new HeroNaviPage();
            _heroNaviPage.Init(new HtHorScrollList.ItemSelectionCb(OnNaviHeroSelection), UiUtil.LayerName.UI_1_0);

            _heroPageLevelUp = new HeroPageLevelUp();
            _heroPageLevelUp.Init(this, _pageLevelUpGo);

            _heroPageStatsUp = new HeroPageStatsUp();
            _heroPageStatsUp.Init(this, _pageStatsUpGo);

            _heroPageGradeUp = new HeroPageGradeUp();
            _heroPageGradeUp.Init(this, _pageGradeUpGo);
        }

        _pageGo.SetActive(false);
    }

    /// <summary>
    /// Recycles one slot object per call as the list scrolls. DOWN moves the window one cell toward
    /// the start: the slot bound to the bottom cell is unbound, rebound to the cell before the old
    /// top, placed at that cell's grid position and refreshed from the cell's stored state. UP does
    /// the same toward the end of the list. Example: moving to cell 7 gives x = 106 * (7 % 5) = 212
    /// and y = -110 * (7 / 5) = -110, so after adding startPos the slot sits at (-3, 20).
    /// </summary>
    void FeedBackFunc(Transform moveObjectTr, ScrollViewFeedBackReMakeComponent.MOVESIDE moveSide)
    {
        // 다운 방향
        if(moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.DOWN)
        {
            // The window already starts at the first cell, so there is nothing earlier to bind.
            if (_scrollViewTopItemDataIdx <= 0)
                return;

            CommonItem requestScrollDownItem = _cellDataList[_scrollViewBottomItemDataIdx].item;
            // Unbinding first keeps each slot object attached to a single cell.
            _cellDataList[_scrollViewBottomItemDataIdx].item = null;

            _scrollViewTopItemDataIdx--;
            _scrollViewBottomItemDataIdx--;

            CellData cell = _cellDataList[_scrollViewTopItemDataIdx];
            cell.item = requestScrollDownItem;

            Vector3 newPos = Vector3.zero;
            newPos.x = (itemSize.x + gapSize.x) * (_scrollViewTopItemDataIdx % maxPerLine);
            newPos.y = -(itemSize.y + gapSize.y) * (_scrollViewTopItemDataIdx / maxPerLine);
            newPos += startPos;
            cell.item.SetPos(newPos);
            // Processing reapplies the cell's item, equip label, hero level, power flag and class
            // mark to the reused slot.
            cell.Processing();

            // Once the first cell is reached, the component stops requesting further downward
            // moves.
            if(_scrollViewTopItemDataIdx == 0)
            {
                _scrollFeedBack.StopAddDownside();
            }
        }
        // 업 방향
        else if(moveSide == ScrollViewFeedBackReMakeComponent.MOVESIDE.UP)
        {
            // Index of the last cell. If the window already ends there, the call returns without a
            // change.
            int maxCount = _cellDataList.Count - 1;

            if (_scrollViewBottomItemDataIdx >= maxCount)
                return;

            CommonItem requestScrollUpItemItem = _cellDataList[_scrollViewTopItemDataIdx].item;
            _cellDataList[_scrollViewTopItemDataIdx].item = null;

            _scrollViewTopItemDataIdx++;
            _scrollViewBottomItemDataIdx++;
            
            CellData cell = _cellDataList[_scrollViewBottomItemDataIdx];
            cell.item = requestScrollUpItemItem;
            Vector3 newPos = Vector3.zero;
            newPos.x = (itemSize.x + gapSize.x) * (_scrollViewBottomItemDataIdx % maxPerLine);
            newPos.y = -(itemSize.y + gapSize.y) * (_scrollViewBottomItemDataIdx / maxPerLine);
            newPos += startPos;
            cell.item.SetPos(newPos);
            cell.Processing();

            // At the last cell, upward additions stop; ItemListView turns them back on for each
            // rebuild.
            if(_scrollViewBottomItemDataIdx == maxCount)
            {
                _scrollFeedBack.StopAddUpside();
            }            
        }
    }

    /// <summary>
    /// Tears down in roughly the reverse order of Init. The hero model is handed back through
    /// GiveBackHeroModel, the equip slots and sub-pages are uninitialised, and the page object is
    /// destroyed last. Nothing happens when Init never ran.
    /// </summary>
    public override void Uninit() {
        if (_isInit == false) {
            return;
        }

        base.Uninit();

        if (_heroModelGo != null) {
            Pj1._gameMgr.GiveBackHeroModel(_heroModelGo);
            _heroModelGo = null;
        }

        // Only the equip slots are uninitialised here; the inventory slot entries are just cleared
        // from their dictionary before the page object is destroyed.
        foreach (KeyValuePair<string, CommonItem> slot in _equipItemDic) {
            slot.Value.Uninit();
        }

        _equipItemDic.Clear();
        _cellDataList.Clear();
        _commonItemList.Clear();
        _itemScrollViewPanel = null;
        _itemScrollView = null;

        _heroPageLevelUp.Uninit();
        _heroPageLevelUp = null;
        _heroPageStatsUp.Uninit();
        _heroPageStatsUp = null;
        _heroPageGradeUp.Uninit();
        _heroPageGradeUp = null;

        _heroNaviPage.Uninit();
        _heroNaviPage = null;

        _equipItemGo = null;
        _skillGo = null;
        _pageGrowGo = null;
        _pageInvenGo = null;

        _pageLevelUpGo = null;
        _pageGradeUpGo = null;
        _pageStatsUpGo = null;

        _btnEquip_Off = null;
        _btnEquip_On = null;
        _btnGrade_Off = null;
        _btnGrade_On = null;
        _btnGrow_Off = null;
        _btnGrow_On = null;
        _btnLvUp_Off = null;
        _btnLvUp_On = null;
        _btnStatUp_Off = null;
        _btnStatUp_On = null;

        _clickItem = null;
        _invenPart = null;
        _frameGo1 = null;
        _frameGo2 = null;

        GameObject.Destroy(_pageGo);
        _pageGo = null;
    }

    /// <summary>
    /// Builds the page for a visit. It runs Init if needed, recreates the slot dictionaries,
    /// activates the navigation strip, decides which hero to show, selects that hero in the strip,
    /// opens the requested tab and finally resets the one-shot parameters.
    /// </summary>
    public override void Activate() {
        if (_isInit == false) {
            Init();
        }

        base.Activate();

        _equipItemDic.Clear();
        // The slot dictionaries are rebuilt on every visit: equip slots are given ItemInfoView as
        // their handler, and inventory slots are given ItemView.
        CommonItem.CreatedBufferItem(_equipItemGo, _equipItemDic, null, ItemInfoView);
        _commonItemList.Clear();
        CommonItem.CreatedBufferItem(_scrollViewItemParentTr.gameObject, _commonItemList, null, ItemView);

        List<uint> heroCodeList = HeroNaviPage.GetTeamHeroCodeList();
        _heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), "0", ResetHeroList, true);

        // A hero code supplied by the tutorial overrides the parameter and is reset to 0, so it
        // applies only once.
        if (TutorialGlobalData._heroPageFirstHeroCode != 0) {
            _paramHeroCode = TutorialGlobalData._heroPageFirstHeroCode;
            TutorialGlobalData._heroPageFirstHeroCode = 0;
        }

        // The code is tried first as a hero code and then as a person code, so either kind of id
        // can be passed.
        if (_paramHeroCode != 0) {
            _hero = GameData._heroData.GetHeroDataFromCode(_paramHeroCode);
            if(_hero == null) {
                _hero = GameData._heroData.GetHeroDataFromPersonCode(_paramHeroCode);
            }
            _muteCurShowHeroVoice = false;
        }
        else {
            // Without a parameter, the first hero in the strip is shown with its voice muted.
            _hero = GameData._heroData.GetHeroDataFromCode((uint)_heroNaviPage._heroNaviScrollList._heroCodeList[0]);
            _muteCurShowHeroVoice = true;
        }
        // A filter id re-filters the strip. Because _paramHeroCode is still set at this point,
        // ResetHeroList auto-clicks its first hero only when no hero code was passed.
        if (_paramFilterId != -1) {
            _heroNaviPage._heroNaviFilterPopup.SetFilter((HeroNaviFilterPopup.FilterList)_paramFilterId);
            ResetHeroList(_paramFilterId.ToString());
        }

        // Counts up to the strip entry whose id equals the hero code. If nothing matches,
        // selectIndex ends equal to the number of entries.
        int selectIndex = 0;
        foreach (HtHorScrollListItem hsli in _heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList) {
            if (_hero._code == Convert.ToInt32(hsli._id))
                break;
            selectIndex++;
        }

        _heroNaviPage._heroNaviScrollList._htHorScrollList.SetSelection(selectIndex);
        _heroNaviPage._heroNaviScrollList.SetScrollPosToSelectItem();

        // Layer offset 5 is the same value that OnNaviHeroSelection, ResetHeroList and the tooltip
        // handlers set; Deactivate puts it back to 0.
        CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_영웅);
        CommonUi._topUiOfCampPage.ActiveCashInfo();
        CommonUi._layerOffset = 5;

        // The equip slots are filled before a tab opens, because both the equip view and the grow
        // view read them.
        EquipItemView();

        // Tab parameter: 1 opens equip, 2 grade up, 3 level up and 4 stats up, and any other value
        // opens the grow view. A tab is opened by calling OnClick with its Off button, so the same
        // path as a real click runs.
        if (_paramPage == 1) {
            OnClick(_btnEquip_Off);
        }
        else if (_paramPage == 2) {
            OnClick(_btnGrade_Off);
        }
        else if (_paramPage == 3) {
            OnClick(_btnLvUp_Off);
        }
        else if (_paramPage == 4) {
            OnClick(_btnStatUp_Off);
        }
        else {
            ButtonManager(_btnGrow_Off.name);
            ActiveInven();
            MainActiveInHierarchy(true);
        }

        _pageGo.SetActive(true);
        Transform pageTransform = _pageGo.transform;
        Transform tabTransform = pageTransform.Find("Anchor/Tab_Bn");

        // For each tab, disables the Animator under its Animation child when that child is active,
        // stopping those animations on entry.
        for (int i = 0; i < tabTransform.childCount; i++) {
            Transform t = tabTransform.GetChild(i).Find("Animation");
            if (t != null && t.gameObject.activeSelf) {
                Animator ani = t.GetComponent<Animator>();
                if (ani == null) {
                    ani = t.GetComponentInChildren<Animator>();
                }
                if (ani != null && ani.runtimeAnimatorController != null) {
                    ani.enabled = false;
                }
            }
        }

        // The parameters are reset here so that a later Activate without new parameters falls back
        // to the defaults.
        _paramHeroCode = 0;
        _paramFilterId = -1;
        _paramPage = -1;
    }

    /// <summary>
    /// Hides the page and resets the one-shot parameters, the sub-pages, the navigation strip and
    /// the shared UI. ActiveInven() with its defaults also drops _selectItem and restores the
    /// layout used outside the inventory.
    /// </summary>
    public override void Deactivate() {
        base.Deactivate();
        _invenPart = null;
        _pageGo.SetActive(false);
        _paramHeroCode = 0;
        _paramFilterId = -1;
        _paramPage = -1;
        _paramPicList = null;
        ActiveInven();
        _heroPageLevelUp.Deactive();
        _heroPageStatsUp.Deactive();
        _heroPageGradeUp.Deactive();
        _heroNaviPage.Deactivate();
        ShowSkillInfo(0, "0");
        CommonUi._basicMsgBox.Deactivate();
        CommonUi._topUiOfCampPage.Deactive();
        CommonUi._layerOffset = 0;

        // The pending equip pair is cleared so that it cannot carry over into the next visit.
        _tempOldEquipItem = null;
        _tempNewEquipItem = null;
    }

    /// <summary>
    /// Switches between the two hero layouts. With true, the grade and class sprites are hidden,
    /// the hero node sits at the origin, Frame is shown, and the equip, skill and grow panels are
    /// visible. With false, the sprites are shown, the hero node moves to x = -141, Frame_002 is
    /// shown and those three panels are hidden; the sub-page tabs use this form.
    /// </summary>
    public void MainActiveInHierarchy(bool active) {
        if (active) {
            _pageGo.transform.FindChild("Anchor/Hero/Hero/Grade").gameObject.SetActive(false);
            _pageGo.transform.FindChild("Anchor/Hero/Hero/Sprite_Class").gameObject.SetActive(false);
            _pageGo.transform.FindChild("Anchor/Hero/Hero").localPosition = Vector3.zero;
            _frameGo1.SetActive(true);
            _frameGo2.SetActive(false);
        }
        else {
            _pageGo.transform.FindChild("Anchor/Hero/Hero/Grade").gameObject.SetActive(true);
            _pageGo.transform.FindChild("Anchor/Hero/Hero/Sprite_Class").gameObject.SetActive(true);
            _pageGo.transform.FindChild("Anchor/Hero/Hero").localPosition = new Vector3(-141, 0, 0);
            _frameGo2.SetActive(true);
            _frameGo1.SetActive(false);
        }

        _equipItemGo.SetActive(active);
        _skillGo.SetActive(active);
        _pageGrowGo.SetActive(active);
    }

    /// <summary>
    /// Shows or hides the inventory panel. When active, it rebuilds the list for the given part
    /// (null lists every item) and refreshes the equip slots; when inactive, it drops the
    /// selection. With frame set to false, the hero layout and the equip and skill panels are left
    /// alone, so the tab handlers can set the layout themselves through MainActiveInHierarchy.
    /// </summary>
    public void ActiveInven(bool active = false, string part = null, bool frame = true) {
        // Registers every inventory slot with the scroll view for drag scrolling, then resets the
        // slots' grid positions.
        foreach (KeyValuePair<string, CommonItem> item in _commonItemList) {
            item.Value.AddDragScrollView(_itemScrollView);
        }

        Repositioning();
        _clickItem = null;

        if (active) {
            ItemListView(part);
            EquipItemView();
        }
        else {
            _selectItem = null;
        }

        // The same layout switch as MainActiveInHierarchy, except for the grow panel, which
        // callers hide themselves.
        if (frame) {
            if (active) {
                _pageGo.transform.FindChild("Anchor/Hero/Hero/Grade").gameObject.SetActive(false);
                _pageGo.transform.FindChild("Anchor/Hero/Hero/Sprite_Class").gameObject.SetActive(false);
                _pageGo.transform.FindChild("Anchor/Hero/Hero").localPosition = Vector3.zero;
                _frameGo1.SetActive(true);
                _frameGo2.SetActive(false);
            }
            else {
                _pageGo.transform.FindChild("Anchor/Hero/Hero/Grade").gameObject.SetActive(true);
                _pageGo.transform.FindChild("Anchor/Hero/Hero/Sprite_Class").gameObject.SetActive(true);
                _pageGo.transform.FindChild("Anchor/Hero/Hero").localPosition = new Vector3(-141, 0, 0);
                _frameGo2.SetActive(true);
                _frameGo1.SetActive(false);
            }

            _equipItemGo.SetActive(active);
            _skillGo.SetActive(active);
        }

        _pageInvenGo.SetActive(active);
    }

    /// <summary>
    /// Returns the shown hero, which can be null after a navigation selection that yields no code.
    /// </summary>
    public HeroData.Hero GetHero() {
        if(_hero == null){
        }
        return _hero;
    }

    /// <summary>
    /// Refreshes the level and name label and the grade sprites, then plays Win followed by Idle
    /// with a voice line and a sound effect. Stats are not redrawn here.
    /// </summary>
    public void HeroUp() {
        string sGrade = Util.GetHeroGradeSpriteName(_hero._code.ToString());
        string sBg = Util.GetHeroGradeBgSpriteName(_hero._code.ToString());

        string s = string.Format("Lv {0} {1}", _hero._level, TableData.GetStr("db_hero", _hero._code.ToString(), "name"));
        _pageGo.transform.Find("Anchor/Hero/Label_LevelName").GetComponent<UILabel>().text = s;
        _pageGo.transform.Find("Anchor/Hero/Hero/Grade/Sprite_Grade").GetComponent<UISprite>().spriteName = sGrade;
        _pageGo.transform.Find("Anchor/Hero/Hero/Grade/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = sBg;
        Ani.Play(_heroAni, "Win", "Idle");
        
        string heroCode = _hero._code.ToString();
        string character = TableData.GetStr("db_hero", heroCode, "character");
        Util.AddCharacterSound("mlv_satisfied", character);
        Pj1._soundMgr.AddSound("evm_satisfied", false);
    }

    public void HeroIdle() {
        Ani.Play(_heroAni, "Idle");
    }

    /// <summary>
    /// Runs only while the page is active. It forwards the tick to the navigation strip and to each
    /// sub-page, then releases queued stat labels.
    /// </summary>
    public override void Update() {
        if (!IsActive())
            return;

        base.Update();

        if(_heroNaviPage != null)
            _heroNaviPage.Update();
        if(_heroPageGradeUp != null)
            _heroPageGradeUp.Update();
        if(_heroPageLevelUp != null)
            _heroPageLevelUp.Update();
        if(_heroPageStatsUp != null)
            _heroPageStatsUp.Update();
        
        // Reveals one queued label per interval. With three labels queued and _stateUpGoTime at
        // 0.25, they appear about 0.25, 0.5 and 0.75 seconds later. The timer is reset to 0 rather
        // than reduced by the interval, so any overshoot is lost and each step can come up to a
        // frame late.
        if(_stateUpGoList.Count > 0)
        {
            _stateUpGoTimer += Time.deltaTime;
            if(_stateUpGoTimer >= _stateUpGoTime)
            {
                _stateUpGoTimer = 0;

                _stateUpGoList[0].SetActive(true);
                _stateUpGoList.Remove(_stateUpGoList[0]);
            }
        }
    }

    /// <summary>
    /// Completes the equip, unequip and upgrade requests sent from this page. Returns true for
    /// those three events, and false for any other event or while the page is inactive.
    /// </summary>
    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
        if (!IsActive())
            return false;

        switch (gameEvent) {
            // Order matters here. EquipItemCallBack plays the slot effects and reloads the list,
            // EquipItemView shows the new equipment, StatsView shows the new numbers, and
            // SetStatUp compares them with the stats captured in EquipItem. _tempNewEquipItem must
            // still be set at this point, because its part chooses the list filter.
            case Pj1.GameEvent.HeroEquipOutput: {
                    EquipItemCallBack(_tempNewEquipItem);
                    EquipItemView();
                    StatsView();
                    ItemListView(_tempNewEquipItem._part);
                    SetStatUp();
                    return true;
                }
            case Pj1.GameEvent.HeroUnequipOutput: {
                    // ActiveInven의 ItemListView를 위해 _selectItem을 먼저 백업함
                    ItemData.Item tempSelect = _selectItem;

                    ActiveInven(true, tempSelect._part);
                    // Flashes the equip slot of the part that was just emptied; the part comes
                    // from the selection made in ItemInfoView.
                    _equipItemDic[_selectItem._part].ActiveFx();

                    // Looks for the unequipped item among the listed slots so it can flash as
                    // well; the scan stops at the first empty slot it meets.
                    foreach (KeyValuePair<string, CommonItem> item in _commonItemList)
                    {
                        if(item.Value.IsEmpty())
                            break;

                        if(_selectItem._id == item.Value.GetItemData()._id)
                        {
                            item.Value.ActiveFx();
                            break;
                        }
                    }

                    // A second rebuild with the same part, after which the selection is cleared
                    // and equipment, stats and stat-change labels are refreshed.
                    ItemListView(_selectItem._part);
                    _selectItem = null;
                    EquipItemView();
                    StatsView();
                    SetStatUp();

                    return true;
                }
            // An item upgrade only recalculates the hero's item bonus; no view is redrawn in this
            // case.
            case Pj1.GameEvent.ItemUpgradeOutput:
                _hero.RecalcItemBonus();
                return true;

        }
        return false;
    }

    /// <summary>
    /// Routes clicks by object name. Every click first resets the skill info panel and clears item
    /// effects. The tab handlers close the other sub-pages, hide the inventory without changing the
    /// layout and then pick the layout; the numbered names such as Bn_LevelUp2 are mapped to the
    /// base name so that ButtonManager matches the tab.
    /// </summary>
    public override void OnClick(GameObject uiObj) {
        if (!IsActive()) 
            return;

        ShowSkillInfo(0, "0");
        ClearItemFx();
        
        switch (uiObj.name) {
            case "Bn_Close": {
                    Close();
                    break;
                }
            // Grow view: closes any open sub-page and redraws the stats and equipment of the
            // current hero.
            case "Bn_Grow": {
                    ButtonManager(uiObj.name);
                    if (_heroPageLevelUp.IsActive()) {
                        _heroPageLevelUp.Deactive();
                    }
                    if (_heroPageStatsUp.IsActive()) {
                        _heroPageStatsUp.Deactive();
                    }
                    if (_heroPageGradeUp.IsActive()) {
                        _heroPageGradeUp.Deactive();
                    }
                    ActiveInven(false, null, false);
                    MainActiveInHierarchy(true);
                    StatsView();
                    EquipItemView();
                    break;
                }
            case "Bn_LevelUp":
            case "Bn_LevelUp2": {
                    string str = uiObj.name;
                    if(str == "Bn_LevelUp2")
                        str = "Bn_LevelUp";

                    ButtonManager(str);

                    if (_heroPageStatsUp.IsActive()) {
                        _heroPageStatsUp.Deactive();
                    }
                    if (_heroPageGradeUp.IsActive()) {
                        _heroPageGradeUp.Deactive();
                    }
                    _heroPageLevelUp.Active();
                    ActiveInven(false, null, false);
                    MainActiveInHierarchy(false);
                    break;
                }
            case "Bn_StatsUp":
            case "Bn_StatsUp2":{
                    string str = uiObj.name;
                    if(str == "Bn_StatsUp2")
                        str = "Bn_StatsUp";

                    ButtonManager(str);

                    if (_heroPageLevelUp.IsActive()) {
                        _heroPageLevelUp.Deactive();
                    }
                    if (_heroPageGradeUp.IsActive()) {
                        _heroPageGradeUp.Deactive();
                    }
                    _heroPageStatsUp.Active();
                    ActiveInven(false, null, false);
                    MainActiveInHierarchy(false);
                    break;
                }
            case "Bn_GradeUp":
            case "Bn_GradeUp2": {
                    string str = uiObj.name;
                    if(str == "Bn_GradeUp2")
                        str = "Bn_GradeUp";

                    ButtonManager(str);

                    if (_heroPageLevelUp.IsActive()) {
                        _heroPageLevelUp.Deactive();
                    }
                    if (_heroPageStatsUp.IsActive()) {
                        _heroPageStatsUp.Deactive();
                    }
                    // Grade up is the only sub-page that receives the picture list.
                    _heroPageGradeUp.Active(_paramPicList);
                    ActiveInven(false, null, false);
                    MainActiveInHierarchy(false);
                    break;
                }
            // Equipment tab: hides the grow panel and opens the full inventory. The frame switch
            // inside ActiveInven shows the equip and skill panels.
            case "Bn_Equip": {
                    ButtonManager(uiObj.name);
                    if (_heroPageLevelUp.IsActive()) {
                        _heroPageLevelUp.Deactive();
                    }
                    if (_heroPageStatsUp.IsActive()) {
                        _heroPageStatsUp.Deactive();
                    }
                    if (_heroPageGradeUp.IsActive()) {
                        _heroPageGradeUp.Deactive();
                    }

                    _pageGrowGo.SetActive(false);                
                    ActiveInven(true);           
                    break;
                }
            // Clicking the hero plays Win or Camp at random, followed by Idle, unless one of the
            // two is already running. If the inventory is open, ItemInfoView() with no slot also
            // resets it to the full list.
            case "Hero":
            case "Bn_ShowAllParts": {
                    string[] names = { "Win", "Camp" };
                    bool isPlaying = false;
                    for (int i = 0; i < names.Length; i++) {
                        isPlaying = Ani.IsPlaying(_heroAni, names[i]);
                        if (isPlaying) {
                            break;
                        }
                    }
                    if (isPlaying == false) {
                        // The integer form of Random.Range excludes its upper bound, so this gives
                        // 0 or 1.
                        int r = UnityEngine.Random.Range(0, names.Length);
                        Ani.Play(_heroAni, names[r], "Idle");
                    }

                    if (_pageInvenGo.activeInHierarchy) {
                        ItemInfoView();
                    }
                    break;
                }
            // The skill buttons map to index 0 (the first non-leader skill) and index 1 (the
            // leader skill) in SkillInfoView.
            case "Bn_Skill_1": {
                    SkillInfoView(0);
                    break;
                }
            case "Bn_Skill_2": {
                    SkillInfoView(1);
                    break;
                }
            // The help page shown depends on whether the inventory is visible.
            case "Bn_Help": {
                    if (_pageInvenGo.activeInHierarchy) {
                        CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.영웅장비);
                    }
                    else {
                        CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.영웅정보);
                    }
                    break;
                }
        } // switch
    }// OnClick()

    /// <summary>
    /// Stops the active effect on every inventory slot and equip slot. It runs before each click so
    /// that only effects started by that click remain.
    /// </summary>
    void ClearItemFx() {
        foreach (KeyValuePair<string, CommonItem> item in _commonItemList) {
            item.Value.ClearActiveFx();
        }
        foreach (KeyValuePair<string, CommonItem> item in _equipItemDic) {
            item.Value.ClearActiveFx();
        }
    }

    /// <summary>
    /// Marks one tab as selected by name: for each tab, the On object shows only when the name
    /// equals its Off name, and the Off object shows otherwise. For example, "Bn_Grow" shows
    /// Bn_Grow_On and Bn_Equip and hides Bn_Grow and Bn_Equip_On. The grade, level and stats tabs
    /// are handled only when their tutorial flags are set, so a tab whose flag is off keeps its
    /// current state; an unselected tab with its flag on also has the Animator under its Animation
    /// child disabled.
    /// </summary>
    void ButtonManager(string uiObjName) {
        _btnEquip_Off.SetActive(uiObjName != _btnEquip_Off.name);
        _btnEquip_On.SetActive(uiObjName == _btnEquip_Off.name);
        if (TutorialGlobalData._activeGradePage) {
            _btnGrade_Off.SetActive(uiObjName != _btnGrade_Off.name);
            _btnGrade_On.SetActive(uiObjName == _btnGrade_Off.name);
            if (_btnGrade_Off != null && uiObjName != _btnGrade_Off.name) {
                Transform t = _btnGrade_Off.transform.FindChild("Animation");
                if (t != null) {
                    Animator ani = t.GetComponent<Animator>();
                    if (ani == null) {
                        ani = t.GetComponentInChildren<Animator>();
                    }
                    if (ani != null && ani.runtimeAnimatorController != null) {
                        ani.enabled = false;
                    }
                }
            }
        }
        if (TutorialGlobalData._activeLevelPage) {
            _btnLvUp_Off.SetActive(uiObjName != _btnLvUp_Off.name);
            _btnLvUp_On.SetActive(uiObjName == _btnLvUp_Off.name);
            if (_btnLvUp_Off != null && uiObjName != _btnLvUp_Off.name) {
                Transform t = _btnLvUp_Off.transform.FindChild("Animation");
                if (t != null) {
                    Animator ani = t.GetComponent<Animator>();
                    if (ani == null) {
                        ani = t.GetComponentInChildren<Animator>();
                    }
                    if (ani != null && ani.runtimeAnimatorController != null) {
                        ani.enabled = false;
                    }
                }
            }
        }
        if (TutorialGlobalData._activeStatsPage) {
            _btnStatUp_Off.SetActive(uiObjName != _btnStatUp_Off.name);
            _btnStatUp_On.SetActive(uiObjName == _btnStatUp_Off.name);
            if (_btnStatUp_Off != null && uiObjName != _btnStatUp_Off.name) {
                Transform t = _btnStatUp_Off.transform.FindChild("Animation");
                if (t != null) {
                    Animator ani = t.GetComponent<Animator>();
                    if (ani == null) {
                        ani = t.GetComponentInChildren<Animator>();
                    }
                    if (ani != null && ani.runtimeAnimatorController != null) {
                        ani.enabled = false;
                    }
                }
            }
        }
        _btnGrow_Off.SetActive(uiObjName != _btnGrow_Off.name);
        _btnGrow_On.SetActive(uiObjName == _btnGrow_Off.name);
    }

    /// <summary>
    /// Clears tooltips and moves on to CampMainPage. Deactivate runs here only when
    /// UiUtil.PreviousPage is set.
    /// </summary>
    public override void Close() {
        CommonUi.TooltipClear();
        if (UiUtil.PreviousPage != null) {
            Deactivate();
        }
        SetNextPage("CampMainPage");
    }

    /// <summary>
    /// Callback from the navigation strip. An index of -1 keeps the current hero. Otherwise the
    /// selected code is used, falling back to the strip's first code and finally to null, and a
    /// null hero sends the player back to CampMainPage. Whichever sub-page or inventory view is
    /// open is reopened so it reloads for the new hero.
    /// </summary>
    void OnNaviHeroSelection(int selItemIdx) {
        CommonUi.TooltipClear();
        CommonUi._layerOffset = 5;

        if (selItemIdx != -1) {
            uint heroCode = _heroNaviPage.GetSelectionHeroCode();
            if (heroCode == 0) {
                heroCode = _heroNaviPage.GetSelectionHeroCode(0);
            }
            if (heroCode != 0) {
                _hero = GameData._heroData.GetHeroDataFromCode(heroCode);
            }
            else {
                _hero = null;
            }
        }
        // HeroInfoView returns at once for a null hero, so calling it before the check below does
        // nothing in that case.
        HeroInfoView();
        _selectItem = null;
        _clickItem = null;
        if (_hero == null) {
            SetNextPage("CampMainPage");
            return;
        }
        if (_heroPageLevelUp.IsActive()) {
            _heroPageLevelUp.Active();
        }
        else if (_heroPageStatsUp.IsActive()) {
            _heroPageStatsUp.Active();
        }
        else if (_heroPageGradeUp.IsActive()) {
            _heroPageGradeUp.Active(_paramPicList);
        }
        else if (_pageInvenGo.activeInHierarchy) {
            ActiveInven(true);
        }
        // Always ends with the full, unfiltered list, even after the part-filtered ActiveInven
        // above.
        ItemListView();
    }

    /// <summary>
    /// Applies a filter to the navigation strip. Unless a specific hero was requested, it then
    /// clicks the first remaining hero through the strip's own OnClick, so the normal selection
    /// path runs.
    /// </summary>
    void ResetHeroList(string newFilterId) {
        CommonUi._layerOffset = 5;

        List<uint> heroCodeList = HeroNaviPage.GetFilteringHeroCodeList(newFilterId);
        _heroNaviPage.ResetHeroList(heroCodeList);
    
        if (heroCodeList.Count > 0 && _paramHeroCode == 0) {
            _heroNaviPage._heroNaviScrollList._htHorScrollList.OnClick(_heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[0]._go);
        }
    }

    /// <summary>
    /// Reloads everything about the shown hero: the name and level label, the class and grade
    /// sprites, a new model, the optional voice line and the skill copy, followed by equipment,
    /// stats and skills in that order.
    /// </summary>
    void HeroInfoView() {
        if (_pageGo == null) {
            return;
        }
        if (_hero == null || _hero._code == 0) {
            return;
        }
        string name = string.Format("Lv {0} {1}", _hero._level, TableData.GetStr("db_hero", _hero._code.ToString(), "name"));
        string sClass = Util.GetHeroClassSpriteName(_hero._classType);
        string sGrade = Util.GetHeroGradeSpriteName(_hero._code.ToString());
        string sBg = Util.GetHeroGradeBgSpriteName(_hero._code.ToString());
        _pageGo.transform.Find("Anchor/Hero/Label_LevelName").GetComponent<UILabel>().text = name;
        _pageGo.transform.Find("Anchor/Hero/Hero/Sprite_Class").GetComponent<UISprite>().spriteName = sClass;
        _pageGo.transform.Find("Anchor/Hero/Hero/Grade/Sprite_Grade").GetComponent<UISprite>().spriteName = sGrade;
        _pageGo.transform.Find("Anchor/Hero/Hero/Grade/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = sBg;
        // The previous model is handed back before a new one is taken, so the page holds one model
        // at a time.
        if(_heroModelGo != null) {
            Pj1._gameMgr.GiveBackHeroModel(_heroModelGo);
            _heroModelGo = null;
        }

        // hero_sample is a placeholder: the new model copies its position, scale and layer and is
        // parented to the placeholder's parent.
        Transform sampleTr = _pageGo.transform.Find("Anchor/Hero/Hero/hero_sample");
        _heroModelGo = Pj1._gameMgr.PopHeroModel(sampleTr.parent.gameObject, _hero._code.ToString(), _hero._clothesIndex, false);
        _heroModelGo.name = string.Format("hero_{0}", _hero._code);
        _heroModelGo.transform.position = sampleTr.position;
        _heroModelGo.transform.localScale = sampleTr.localScale;
        _heroModelGo.layer = sampleTr.gameObject.layer;
        _heroAni = _heroModelGo.GetComponent<SkeletonAnimation>();

        // The mute applies once; the flag is cleared either way.
        if (!_muteCurShowHeroVoice) {
            Util.AddCharacterSound("mlv_yes", TableData.GetStr("db_hero", _hero._code.ToString(), "character"));
        }
        _muteCurShowHeroVoice = false;
        _skillList.Clear();
        foreach(SkillData sd in _hero._skillDataList) {
            _skillList.Add(sd);
        }
        
        EquipItemView();
        StatsView();
        SkillView();
    }

    /// <summary>
    /// Fills the grow panel from the hero. The progress bars receive raw ratios, while the percent
    /// labels are scaled to 0..100, clamped and truncated. Example: exp 350 of 1000 gives a bar
    /// value of 0.35 and "35%"; 1200 of 1000 gives the bar 1.2 and a label clamped to "100%".
    /// </summary>
    void StatsView() {
        float expPercent = (float)_hero._exp / (float)_hero._nextExp;
        float gradePercent = (float)_hero._gradeExp / (float)_hero._nextGradeExp;

        string level = string.Format("{0}", _hero._level);
        string maxLevel = string.Format("[888888]/ {0}Lv", _hero.GetMaxLevel());
        string grade = string.Format("[efd776]{0}", _hero.GetGrade());
        string gradeSprite = Util.GetHeroGradeSpriteName(_hero._code.ToString());
        
        string heroClassName = Util.GetHeroClassName(_hero._classType);
        string heroClassSprite = Util.GetHeroClassSpriteName(_hero._classType.ToString());

        _growLevelLabel.text = level;
        _growLevelMaxLabel.text = maxLevel;

        _growExpProgressBar.value = expPercent;
        _growGradeProgressBar.value = gradePercent;

        expPercent *= 100;
        if (expPercent > 100) {
            expPercent = 100;
        }
        else if (expPercent < 0) {
            expPercent = 0;
        }
        gradePercent *= 100;
        if (gradePercent > 100) {
            gradePercent = 100;
        }
        else if (gradePercent < 0) {
            gradePercent = 0;
        }

        _growExpPercentLabel.text = string.Format("{0}%", (int)expPercent);
        _growGradeSprite.spriteName = gradeSprite;
        _growGradePercentLabel.text = string.Format("{0}%", (int)gradePercent);

        _growClassLabel.text = heroClassName;
        _growClassSprite.spriteName = heroClassSprite;
        
        // Two stat sets are built: the full final stats, and a second call with (null, false,
        // false) that serves as the base. Each bonus label shows UiUtil.GetInterval of the final
        // value against the base value.
        Dictionary<ItemUtil.Atrb, string> finalStatDic = Formula.GetHtCoreFinalStat(_hero);
        Dictionary<ItemUtil.Atrb, string> baseStatDic = Formula.GetHtCoreFinalStat(_hero, null, false, false);

        string bStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.힘], baseStatDic[ItemUtil.Atrb.힘]);
        string dStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.민], baseStatDic[ItemUtil.Atrb.민]);
        string sStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.기], baseStatDic[ItemUtil.Atrb.기]);
        string iStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.지], baseStatDic[ItemUtil.Atrb.지]);
        string cStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.체], baseStatDic[ItemUtil.Atrb.체]);

        string hpStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.생명], baseStatDic[ItemUtil.Atrb.생명]);
        string ttcStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.공속], baseStatDic[ItemUtil.Atrb.공속]);
        string phyStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.물공], baseStatDic[ItemUtil.Atrb.물공]);
        string magStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.마공], baseStatDic[ItemUtil.Atrb.마공]);
        string spcStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.필공], baseStatDic[ItemUtil.Atrb.필공]);
        string phydStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.물방], baseStatDic[ItemUtil.Atrb.물방]);
        string magdStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.마방], baseStatDic[ItemUtil.Atrb.마방]);
        string spcdStr = UiUtil.GetInterval(finalStatDic[ItemUtil.Atrb.필방], baseStatDic[ItemUtil.Atrb.필방]);
        
        // Slots 0 to 4 are the five base stats; the eight derived stats have their own labels
        // below.
        _growStats[0].text = finalStatDic[ItemUtil.Atrb.힘];
        _growStats[1].text = finalStatDic[ItemUtil.Atrb.민];
        _growStats[2].text = finalStatDic[ItemUtil.Atrb.기];
        _growStats[3].text = finalStatDic[ItemUtil.Atrb.지];
        _growStats[4].text = finalStatDic[ItemUtil.Atrb.체];
        _growBonusStats[0].text = string.Format("[888888]{0}", bStr);
        _growBonusStats[1].text = string.Format("[888888]{0}", dStr);
        _growBonusStats[2].text = string.Format("[888888]{0}", sStr);
        _growBonusStats[3].text = string.Format("[888888]{0}", iStr);
        _growBonusStats[4].text = string.Format("[888888]{0}", cStr);

        _growHpValueLabel.text = finalStatDic[ItemUtil.Atrb.생명];
        _growTtcValueLabel.text = finalStatDic[ItemUtil.Atrb.공속];
        _growPhyAttValueLabel.text = finalStatDic[ItemUtil.Atrb.물공];
        _growMagAttValueLabel.text = finalStatDic[ItemUtil.Atrb.마공];
        _growSpcAttValueLabel.text = finalStatDic[ItemUtil.Atrb.필공];
        _growPhyDefValueLabel.text = finalStatDic[ItemUtil.Atrb.물방];
        _growMagDefValueLabel.text = finalStatDic[ItemUtil.Atrb.마방];
        _growSpcDefValueLabel.text = finalStatDic[ItemUtil.Atrb.필방];

        _growHpBonusValueLabel.text = string.Format("[888888]{0}", hpStr);
        _growTtcBonusValueLabel.text = string.Format("[888888]{0}", ttcStr);
        _growPhyAttBonusValueLabel.text = string.Format("[888888]{0}", phyStr);
        _growMagAttBonusValueLabel.text = string.Format("[888888]{0}", magStr);
        _growSpcAttBonusValueLabel.text = string.Format("[888888]{0}", spcStr);
        _growPhyDefBonusValueLabel.text = string.Format("[888888]{0}", phydStr);
        _growMagDefBonusValueLabel.text = string.Format("[888888]{0}", magdStr);
        _growSpcDefBonusValueLabel.text = string.Format("[888888]{0}", spcdStr);

        _growTotalPowerLabel.text = _hero.GetTotalPower().ToString();
    }

    // 캐릭터 장착 상태 변경후 스탯이 올랐는지 확인하는 처리
    void SetStatUp() {
        // Compares the current final stats with _preEquipfinalStatDic for the eight derived stats
        // and queues one floating label per changed stat. Gains are queued in their own pass
        // before losses, so every gain shows before any loss. Values are parsed with
        // Convert.ToInt32, so each stat string must hold an integer. Example: HP going from "1200"
        // to "1350" queues "<name> +150", and a defence going from "80" to "40" queues "<name>
        // -40", where the minus sign comes from the number itself.
        Dictionary<ItemUtil.Atrb, string> finalStatDic = new Dictionary<ItemUtil.Atrb, string>();
        finalStatDic = Formula.GetHtCoreFinalStat(_hero);
        ItemUtil.Atrb[] statUpList = new ItemUtil.Atrb [] {
            ItemUtil.Atrb.생명, ItemUtil.Atrb.공속, ItemUtil.Atrb.물공, ItemUtil.Atrb.마공, 
            ItemUtil.Atrb.필공, ItemUtil.Atrb.물방, ItemUtil.Atrb.마방, ItemUtil.Atrb.필방
        };
        for(int i = 0; i < statUpList.Length; i++)
        {
            ItemUtil.Atrb curAtrb = statUpList[i];
            int newStatValue = Convert.ToInt32(_preEquipfinalStatDic[curAtrb]);
            int oldStatValue = Convert.ToInt32(finalStatDic[curAtrb]);

            // Positive when the stat rose. The value read from finalStatDic is the current one,
            // and the other is the snapshot taken before the request.
            int gapStatValue = oldStatValue - newStatValue;

            // 오른 스탯
            if(gapStatValue > 0)
            {
                // Each label is a new instance under the equip panel, two layers above it. It is
                // created inactive so that Update can reveal it in turn.
                GameObject effGo = ResourcesBundle.Load("Effect/Fx_UpLabel", typeof(GameObject)) as GameObject;
                GameObject overlapEffGo = Util.AddChild(_equipItemGo, effGo);
                overlapEffGo.GetComponent<UILabel>().text = string.Format("{0} +{1}", ItemUtil.GetAtrbTypeName(curAtrb), gapStatValue);
                NGUITools.SetLayer(overlapEffGo, _equipItemGo.layer + 2);
                overlapEffGo.SetActive(false);

                _stateUpGoList.Add(overlapEffGo);
            }
        }

        for(int i = 0; i < statUpList.Length; i++)
        {
            ItemUtil.Atrb curAtrb = statUpList[i];
            int newStatValue = Convert.ToInt32(_preEquipfinalStatDic[curAtrb]);
            int oldStatValue = Convert.ToInt32(finalStatDic[curAtrb]);

            int gapStatValue = oldStatValue - newStatValue;

            // 내려간 스탯
            if(gapStatValue < 0)
            {
                GameObject effGo = ResourcesBundle.Load("Effect/Fx_DownLabel", typeof(GameObject)) as GameObject;
                GameObject overlapEffGo = Util.AddChild(_equipItemGo, effGo);
                overlapEffGo.GetComponent<UILabel>().text = string.Format("{0} {1}", ItemUtil.GetAtrbTypeName(curAtrb), gapStatValue);
                NGUITools.SetLayer(overlapEffGo, _equipItemGo.layer + 2);
                overlapEffGo.SetActive(false);

                _stateUpGoList.Add(overlapEffGo);
            }
        }
    }

    /// <summary>
    /// Fills the two skill buttons: button 1 takes the first skill of type magic or ultimate, and
    /// button 2 takes the first leader skill. Non-matching entries met before a match clear the
    /// icon and label, and a later match overwrites them; an empty skill list leaves both buttons
    /// unchanged. Example: skills [leader, magic] give button 1 "M" and button 2 "L".
    /// </summary>
    void SkillView() {
        for (int i = 0; i < 2; i++) {
            string skillName = string.Format("Bn_Skill_{0}", i + 1);
            UITexture skillSprite = _skillGo.transform.Find(string.Format("{0}/Sprite_Icon", skillName)).GetComponent<UITexture>();
            UILabel skillLabel = _skillGo.transform.Find(string.Format("{0}/Label", skillName)).GetComponent<UILabel>();
            for (int j = 0; j < _skillList.Count; j++) {
                string type = _skillList[j]._type;
                if (i == 0) {
                    if (type == "magic") {
                        Util.SetSkillIcon(skillSprite, _skillList[j]._iconId);
                        skillLabel.text = "M";
                        break;
                    }
                    if (type == "ultimate") {
                        Util.SetSkillIcon(skillSprite, _skillList[j]._iconId);
                        skillLabel.text = "U";
                        break;
                    }
                    Util.ClearSkillIcon(skillSprite);
                    skillLabel.text = "";
                }
                else {
                    if (type == "leader") {
                        Util.SetSkillIcon(skillSprite, _skillList[j]._iconId);
                        skillLabel.text = "L";
                        break;
                    }
                    Util.ClearSkillIcon(skillSprite);
                    skillLabel.text = "";
                }
            }
        }
    }

    /// <summary>
    /// Matches each equip slot to the hero's equipped item for that part. A filled slot hides its
    /// part silhouette and empty hint. An empty slot shows the silhouette, and shows Label_Empty
    /// only when some unowned item (heroId 0) fits that part for the hero's class and arm type and
    /// meets its required level. After that, the hand slot icons are chosen by arm type.
    /// </summary>
    void EquipItemView() {
        for (int i = 0; i < ItemUtil.kPartStrList.Length; i++) {
            string part = ItemUtil.kPartStrList[i];
            ItemData.Item item = GameData.GetEqItemData(_hero._id, part);
            _equipItemDic[part].SetItem(item, false, _hero._level);
            _equipItemDic[part]._isNewPopup = true;
            string slotName = string.Format("ItemSlot_{0}", part);
            if (item != null) {
                _equipItemGo.transform.Find(string.Format("{0}/SpritePart", slotName)).gameObject.SetActive(false);
                _equipItemGo.transform.Find(string.Format("{0}/Label_Empty", slotName)).gameObject.SetActive(false);
            }
            else {
                _equipItemGo.transform.Find(string.Format("{0}/SpritePart", slotName)).gameObject.SetActive(true);
                _equipItemGo.transform.Find(string.Format("{0}/Label_Empty", slotName)).gameObject.SetActive(false);

                // Stops at the first fitting item. Each non-fitting item before it hides the hint
                // again, so the final state shows whether any fitting item was found.
                foreach (ItemData.Item iItem in GameData._itemData._eqItemDataList) {
                    if (iItem._heroId == 0 &&
                        ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, ItemUtil.GetPartType(part), ItemUtil.GetItemType(iItem)) &&
                        _hero._level >= ItemUtil.GetIntValue(iItem._code.ToString(), ItemUtil.DbAtrbBase.reqLv)) {
                        _equipItemGo.transform.Find(string.Format("{0}/Label_Empty", slotName)).gameObject.SetActive(true);
                        break;
                    }
                    else {
                        _equipItemGo.transform.Find(string.Format("{0}/Label_Empty", slotName)).gameObject.SetActive(false);
                    }
                }
            }
        }
        // lHand sets the ItemSlot_rarm silhouette and rHand sets the ItemSlot_larm one. An empty
        // rHand hides the larm slot, so a 기사_양손 hero, for example, shows only the rarm slot.
        string lHand = "";
        string rHand = "";
        switch (_hero._armType) {
            case (int)HeroDB.ArmType.기사_경: {
                    lHand = "icon_equip6";
                    rHand = "icon_equip3";
                    break;
                }
            case (int)HeroDB.ArmType.기사_암흑: {
                    lHand = "icon_equip6";
                    rHand = "icon_equip6";
                    break;
                }
            case (int)HeroDB.ArmType.기사_양손: {
                    lHand = "icon_equip6";
                    break;
                }
            case (int)HeroDB.ArmType.도적_중:
            case (int)HeroDB.ArmType.도적_장: {
                    lHand = "icon_equip9";
                    break;
                }
            case (int)HeroDB.ArmType.도적_투: {
                    lHand = "icon_equip8";
                    break;
                }
            case (int)HeroDB.ArmType.마법사_원: {
                    lHand = "icon_equip11";
                    rHand = "icon_equip12";
                    break;
                }
            case (int)HeroDB.ArmType.마법사_봉: {
                    lHand = "icon_equip10";
                    break;
                }
            case (int)HeroDB.ArmType.암흑기사_방패: {
                    lHand = "icon_equip11";
                    rHand = "icon_equip3";
                    break;
                }
            // Any other arm type trips the assert and leaves both names empty, which also hides
            // the larm slot.
            default: {
                    Util.Assert(false, "");
                    break;
                }
        }
        _equipItemGo.transform.Find("ItemSlot_rarm/SpritePart").GetComponent<UISprite>().spriteName = lHand;
        if (rHand.Length > 0) {
            _equipItemGo.transform.Find("ItemSlot_larm").gameObject.SetActive(true);
            _equipItemGo.transform.Find("ItemSlot_larm/SpritePart").GetComponent<UISprite>().spriteName = rHand;
        }
        else {
            _equipItemGo.transform.Find("ItemSlot_larm").gameObject.SetActive(false);
        }        
    }

    /// <summary>
    /// Rebuilds the inventory list. With a part, it lists unowned items that fit that part and
    /// resets the scroll; without one, it lists every unowned item. Each item becomes a CellData,
    /// the cells are sorted, the first cells are bound to slot objects, and each cell is marked as
    /// a power gain or not, or as another class. Equip slots that some listed item can beat get a
    /// power marker, and the scroll jumps to the selected item if there is one.
    /// </summary>
    void ItemListView(string part = null) {
        // Resets the feedback component to the start of the list: no earlier cells, and later
        // cells allowed.
        _scrollFeedBack.StopAddDownside();
        _scrollFeedBack.EnableAddUpside();

        // An empty part string counts as no filter, so callers can pass either form.
        if (part == "") {
            part = null;
        }
        _invenPart = part;

        int itemCount = 0;
        _cellDataList.Clear();
        Dictionary<string, ItemData.Item> itemDataList = new Dictionary<string, ItemData.Item>();
        if (part != null) {
            _pageInvenGo.transform.Find("Label_Title").GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", "text_item_available", "text");

            //특정 파츠기준으로 장착가능한 장비리스트를 출력한다.
            _itemScrollView.currentMomentum = Vector3.zero;
            _itemScrollViewPanel.clipRange = _defaultClipRange;
            _itemScrollViewPanel.transform.localPosition = _defaultScrollPos;
            foreach (ItemData.Item iItem in GameData._itemData._eqItemDataList) {
                Util.Assert(!iItem._isInvalid, "");
                if (iItem._heroId == 0
                    && ((part.Length == 0 && ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, ItemUtil.GetItemType(iItem)))
                        || (part.Length > 0 && ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, ItemUtil.GetPartType(part), ItemUtil.GetItemType(iItem))))) {
                    itemCount++;

                    CellData data = new CellData();
                    data.itemData = iItem;
                    _cellDataList.Add(data);
                }
            }

            // With a part, candidates are compared only against the item equipped in that part; in
            // the full list, every equipped item is added for comparison.
            if (_equipItemDic.ContainsKey(part) && _equipItemDic[part].GetItemData() != null) {
                itemDataList.Add(part, _equipItemDic[part].GetItemData());
            }

            
        }
        else {
            //전체 아이템리스트를 출력한다.
            _pageInvenGo.transform.Find("Label_Title").GetComponent<UILabel>().text = TextMacro.TextUI.Text_창고;
            foreach (ItemData.Item iItem in GameData._itemData._eqItemDataList) {
                Util.Assert(!iItem._isInvalid, "");
                if (iItem._heroId == 0) {
                    itemCount++;

                    CellData data = new CellData();
                    data.itemData = iItem;
                    _cellDataList.Add(data);
                }
            }
            foreach (KeyValuePair<string, CommonItem> item in _equipItemDic) {
                if (item.Value.GetItemData() != null) {
                    itemDataList.Add(item.Key, item.Value.GetItemData());
                }
            }
        }

        // Every slot is cleared and hidden before binding, so slots beyond the item count stay
        // hidden.
        foreach (KeyValuePair<string, CommonItem> item in _commonItemList) {
            item.Value.SetItem(null);
            item.Value.Deactive();
        }

        // Empty list: the hint is shown, the feedback component is reset and any SpringPanel is
        // removed so the panel stops springing toward an old target, and then the method returns.
        if (itemCount <= 0) {
            _pageInvenGo.transform.Find("Label_Empty").gameObject.SetActive(true);            
            //스크롤 피드백 처리
            _scrollFeedBack.RefreshPos();
            {
                SpringPanel sp = _itemScrollView.GetComponent<SpringPanel>();
                if (sp != null)
                    GameObject.Destroy(sp);
            }
            return;
        }
        
        _pageInvenGo.transform.Find("Label_Empty").gameObject.SetActive(false);

        if(_hero != null)
        {
            // Binding below follows the order set by SortCanEquipList.
            _cellDataList.Sort(new SortCanEquipList(_hero));
        }

        // The window covers cells 0 through min(cell count, slot count) - 1. With 25 slots, 40
        // items bind cells 0 to 24, and 10 items bind cells 0 to 9.
        _scrollViewTopItemDataIdx = 0;
        _scrollViewBottomItemDataIdx = _cellDataList.Count - 1;

        if(_scrollViewBottomItemDataIdx >= _commonItemList.Count)
        {
            _scrollViewBottomItemDataIdx = _commonItemList.Count - 1;
        }

        //스크롤 피드백 처리
        _scrollFeedBack.RefreshPos();
        {
            SpringPanel sp = _itemScrollView.GetComponent<SpringPanel>();
            if (sp != null)
                GameObject.Destroy(sp);
        }

        Dictionary<string, int> equipItemPowerDic = new Dictionary<string, int>();

        int heroTotalPower = _hero.GetTotalPower();

        List<CommonItem> availPartList = new List<CommonItem>();
        List<CommonItem> availPowerItemList = new List<CommonItem>();

        // Cells whose index matches a slot key get that slot. The others keep only their data and
        // flags, which FeedBackFunc applies later through Processing.
        for (int i = 0; i < _cellDataList.Count; i++)
        {
            string key = i.ToString();
            if(_commonItemList.ContainsKey(key))
            {
                _cellDataList[i].item = _commonItemList[key];
            }

            if (_cellDataList[i].item != null) {
                _cellDataList[i].item.SetItem(_cellDataList[i].itemData, part == null ? false : true, _hero._level);
                _cellDataList[i].item.Active();
            }

            _cellDataList[i].active_equipLabel = (part == null ? false : true);
            _cellDataList[i].heroLevel = _hero._level;

            // Power check for items the hero can use. Each part the item could go in is tested in
            // turn. For an occupied part, the candidate is swapped in and total power
            // recalculated. For an empty part, the level requirement alone decides. Example: hero
            // power 500, and swapping a helm gives 530, so the cell is marked and the helm slot is
            // queued for a marker.
            int itemType = ItemUtil.GetItemType(_cellDataList[i].itemData);
            if(ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, itemType) == true)
            {
                if (_cellDataList[i].item != null) {
                    _cellDataList[i].item.SameClass();
                }

                ArrayList equipItemAvailPartList = ItemUtil.GetAvailablePartStrList(_hero, _cellDataList[i].itemData);
                bool hasAvailPart = false;
                for (int j = 0; j < equipItemAvailPartList.Count; j++) {
                    if(itemDataList.ContainsKey(equipItemAvailPartList[j] as string)) {
                        hasAvailPart = true;
                        ItemData.Item sameTypeEquippedItem = itemDataList[equipItemAvailPartList[j] as string];

                        CommonItem equippedCommonItem = _equipItemDic[equipItemAvailPartList[j] as string];

                        List<ItemData.Item> newItemList = new List<ItemData.Item>();
                        foreach(KeyValuePair<string, CommonItem> item in _equipItemDic) {
                            if (item.Value.GetItemData() != null) {
                                if(item.Key != (equipItemAvailPartList[j] as string)) {
                                    newItemList.Add(item.Value.GetItemData());
                                }
                            }
                        }

                        newItemList.Add(_cellDataList[i].itemData);

                        int newTotalPower = ItemUtil.GetTotalPower(newItemList, _hero, _hero._classType);

                        newItemList.Clear();

                        int needLevel = ItemUtil.GetIntValue(_cellDataList[i].itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
                        if (_hero._level < needLevel) {
                            _cellDataList[i].SetPower(false);
                        }
                        else {
                            if (heroTotalPower < newTotalPower) {
                                _cellDataList[i].SetPower(true);

                                // availPartList holds each equip slot at most once, however many
                                // candidates beat it.
                                bool isPlus = false;
                                for(int k = 0; k < availPartList.Count; k++)
                                {
                                    if(availPartList[k] == equippedCommonItem)
                                    {
                                        isPlus = true;
                                        break;
                                    }
                                }

                                if(isPlus == false)
                                {
                                    availPartList.Add(equippedCommonItem);
                                }

                                // The first part where the candidate wins ends the search for this
                                // cell.
                                break;
                            }
                            else {
                                _cellDataList[i].SetPower(false);
                            }
                        }
                    }
                    else {
                        hasAvailPart = true;
                        bool canEquipLevel = _hero._level >= ItemUtil.GetIntValue(_cellDataList[i].itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
                        _cellDataList[i].SetPower(canEquipLevel);
                        if (canEquipLevel) {
                            break;
                        }
                    }
                }
                // An item with no available part at all is marked as usable.
                if (!hasAvailPart) {
                    _cellDataList[i].SetPower(true);
                }
            }
            else {
                // Items that the hero's class and arm type cannot use get the different-class
                // look.
                _cellDataList[i].SetDiff(true);
            }
        }
        equipItemPowerDic.Clear();

        // Before the winners are shown again, power markers are cleared on every equip slot for
        // the full list. For a part list, only the listed part is cleared, together with the other
        // hand when the part is rarm or larm.
        if (part == null) {
            ClearEqItemPower();
        }
        else {
            if (part == "rarm") {
                ClearEqItemPower("larm");
            }
            if (part == "larm") {
                ClearEqItemPower("rarm");
            }
            ClearEqItemPower(part);
        }

        for (int i = 0; i < availPartList.Count; i++)
        {
            if(availPartList[i].GetItemData() != null)
            {
                availPartList[i].ShowPowerItemPoint(true);
            }
        }
        availPartList.Clear();
        
        itemDataList.Clear();

        //전과 장착중인 아이템을 선택했다면 스크롤 위치를 초기화 한다.
        if (_selectItem != null)
        {
            // Finds the slot that shows the selected item and moves the panel to y = -slot y,
            // never below the default position. Clip y follows the slot y but is capped at 20.
            // Example: a slot at y = -200 gives panel y 200 (if above default) and clip y -200; a
            // slot at y = 130 drops to the default panel position and clip y 20. If the item is in
            // no slot, pos stays zero.
            bool arrivePos = false;
            Vector3 pos = Vector3.zero;
            foreach (KeyValuePair<string, CommonItem> slot in _commonItemList)
            {
                if (slot.Value.IsEmpty())
                    break;

                if (_selectItem._id == slot.Value.GetItemData()._id)
                {
                    pos = slot.Value.GetItemSlotObject().transform.localPosition;
                    arrivePos = true;
                    break;
                }
            }

            Vector3 parentTrLocalPos = _itemScrollViewPanel.gameObject.transform.localPosition;

            if (arrivePos)
            {
                parentTrLocalPos.y = -pos.y;
            }

            if (parentTrLocalPos.y < _defaultScrollPos.y)
                parentTrLocalPos.y = _defaultScrollPos.y;

            _itemScrollViewPanel.gameObject.transform.localPosition = parentTrLocalPos;

            Vector4 clipRange = _itemScrollViewPanel.clipRange;
            clipRange.y = pos.y;

            if(clipRange.y > 20)
                clipRange.y = 20;

            _itemScrollViewPanel.clipRange = clipRange;
        }
    }
        
    /// <summary>
    /// Hides the power marker on every equip slot that has an item object. The overload below does
    /// the same for a single part, if that part exists.
    /// </summary>
    void ClearEqItemPower() {
        foreach (KeyValuePair<string, CommonItem> item in _equipItemDic) {
            if (item.Value.GetItemObject() != null) {
                item.Value.ShowPowerItemPoint(false);
            }
        }
    }
    void ClearEqItemPower(string part) {
        if (_equipItemDic.ContainsKey(part)) {
            _equipItemDic[part].ShowPowerItemPoint(false);
        }
    }

    /// <summary>
    /// State of one list entry, kept apart from the slot objects so that any slot can be rebound to
    /// any cell and Processing can restore its look. item is the bound slot, or null.
    /// </summary>
    public class CellData
    {
        public CommonItem item;
        public int heroLevel;
        public ItemData.Item itemData;
        public bool active_equipLabel;
        public bool activePower;
        public bool activeDiff;
        /// <summary>
        /// Starts with the equip label on; ItemListView overwrites this for each cell.
        /// </summary>
        public CellData(){
            active_equipLabel = true;
        }//생성자

        /// <summary>
        /// Stores the flag and, when a slot is bound, applies it to that slot at once.
        /// </summary>
        public void SetPower(bool flag)
        {
            if(item == null)
            {
                this.activePower = flag;
            }
            else
            {
                item.SetItemPower(flag);
                activePower = flag;
            }
        }
        /// <summary>
        /// Records the flag; the slot's DifferentClass look is applied only when the flag is true.
        /// </summary>
        public void SetDiff(bool flag)
        {
            if (flag)
            {
                if(item != null)
                    item.DifferentClass();
            }

            activeDiff = flag;
        }
        
        public void Processing()
        {
            if(item != null)
            {
                item.SetItem(itemData, active_equipLabel, heroLevel);
                item.SetItemPower(activePower);
                if (activeDiff)
                {
                    item.DifferentClass();
                }
            }
        }
    }

    /// <summary>
    /// Lays out the inventory slots five per row, in the dictionary's enumeration order. Example:
    /// the first slot sits at (-215, 130), the fifth at (209, 130), and the sixth wraps to (-215,
    /// 20). It uses the same pitch as FeedBackFunc, which computes positions from cell indices
    /// instead.
    /// </summary>
    void Repositioning() {
        int countPerLine = 0;
        int lineCount = 0;
        Vector3 gapSize = new Vector3(6, 10, 0);
        Vector3 itemSize = new Vector3(100, 100, 1);
        Vector3 startPos = new Vector3(-215, 130, 0);

        foreach (KeyValuePair<string, CommonItem> item in _commonItemList) {
            Vector3 newPos = Vector3.zero;
            newPos.x = (itemSize.x + gapSize.x) * countPerLine;
            newPos.y = (itemSize.y + gapSize.y) * lineCount;
            newPos += startPos;
            item.Value.SetPos(newPos);
            if (++countPerLine >= 5) {
                countPerLine = 0;
                lineCount--;
            }
        }
    }

    /// <summary>
    /// Orders list cells for the shown hero. Items the class and arm type can use come first, then
    /// items whose required level is met, then item type ascending, required level descending,
    /// grade descending, enhancement level descending and id ascending. A cell without item data
    /// compares equal to every other cell.
    /// </summary>
    public class SortCanEquipList : IComparer<CellData> {
        HeroData.Hero _h;
        public SortCanEquipList(HeroData.Hero h) {
            _h = h;
        }
        int IComparer<CellData>.Compare(CellData d1, CellData d2) {
            int result = 0;
            //레벨이 안되는 것이 제일 아래로 내려가게 처리

            if (d1.itemData == null || d2.itemData == null) {				
                return result;
            }

            bool aEquip = ItemUtil.IsEquipableItem(_h._classType, _h._armType, ItemUtil.GetItemType(d1.itemData));
            bool bEquip = ItemUtil.IsEquipableItem(_h._classType, _h._armType, ItemUtil.GetItemType(d2.itemData));
            // Negating CompareTo puts true first: a usable item against an unusable one gives -1,
            // so the usable item sorts ahead.
            result = -aEquip.CompareTo(bEquip);
            if (result == 0) {
                //조건 : 직업템을 우선으로 아이템 정렬

                bool aLevel = _h._level >= ItemUtil.GetIntValue(d1.itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
                bool bLevel = _h._level >= ItemUtil.GetIntValue(d2.itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv);

                result = -aLevel.CompareTo(bLevel);

                if (result == 0) {
                    // 1순위 장비 종류
                    result = ItemUtil.GetItemType(d1.itemData).CompareTo(ItemUtil.GetItemType(d2.itemData));
                    if (result == 0) {
                        // 2순위 레벨
                        result = -ItemUtil.GetIntValue(d1.itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv).CompareTo(ItemUtil.GetIntValue(d2.itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv));
                        if (result == 0) {
                            // 3순위 아이템 등급
                            result = -d1.itemData._grade.CompareTo(d2.itemData._grade);
                            if (result == 0) {
                                // 4순위 강화 레벨
                                result = -d1.itemData._level.CompareTo(d2.itemData._level);
                                if (result == 0) {
                                    // 5순위 최신 획득 순
                                    result = d1.itemData._id.CompareTo(d2.itemData._id);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Handler for inventory slots. It remembers the clicked item and opens a tooltip at the
    /// right-side position, with an unequip button when the item already belongs to a hero (heroId
    /// not 0) and an equip button otherwise. The enhance button label is passed only when the shop
    /// tutorial flag is on.
    /// </summary>
    void ItemView(CommonItem selectedItem) {
        _clickItem = selectedItem;
        bool disalbeEquip = selectedItem.GetItemData()._heroId == 0 ? false : true;
        CommonItemInfo.OnClickHandler handler = disalbeEquip ? new CommonItemInfo.OnClickHandler(UnequipItem) : new CommonItemInfo.OnClickHandler(EquipItem);
        CommonTooltip ct = new CommonTooltip();
        ct.Init(_pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipRightPos, true, false);
        if (TutorialGlobalData._activeShopPage) {
            ct.SetFrameItemInfo(new CommonItemInfo(), selectedItem.GetItemData(), null, null, TextMacro.TextUI.Text_강화, disalbeEquip ? TextMacro.TextUI.Text_해제 : TextMacro.TextUI.Text_장착, null, null, GoToBlacksmith, handler);
        }
        else {
            ct.SetFrameItemInfo(new CommonItemInfo(), selectedItem.GetItemData(), null, null, null, disalbeEquip ? TextMacro.TextUI.Text_해제 : TextMacro.TextUI.Text_장착, null, null, GoToBlacksmith, handler);
        }
        Pj1._soundMgr.AddSound("sfx_ui_touch_ver1", false);
    }

    /// <summary>
    /// 장비장에서 아이템을 선택하면 콜백됨
    /// </summary>
    void ItemInfoView(CommonItem selectedItem = null) {
        if (selectedItem != null) {
            // The part name is the parent object's name after "ItemSlot_"; for example,
            // ItemSlot_rarm gives rarm.
            string partStr = selectedItem.GetItemObject().transform.parent.name.Substring("ItemSlot_".Length);
            // If the last clicked inventory item cannot go into this slot, its tooltip is cleared.
            if (_clickItem != null && _clickItem.GetItemData() != null) {
                if (!ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, ItemUtil.GetPartType(partStr), ItemUtil.GetItemType(_clickItem.GetItemData()))) {
                    CommonUi.TooltipClear();
                    CommonUi._layerOffset = 5;
                }
            }

            // A dummy item carries the part so that an empty slot still produces a selection;
            // EquipItem later reads _selectItem._part as its target.
            CommonItem dummyItem = new CommonItem();
            dummyItem.SetItemData(new ItemData.Item());
            selectedItem.DeselectedItem();
            if (selectedItem.IsEmpty()) {
                dummyItem.GetItemData()._part = partStr;
                _selectItem = dummyItem.GetItemData();
            }
            else if (_pageInvenGo.activeInHierarchy) {
                _selectItem = selectedItem.GetItemData();
                dummyItem.SetItemData(_selectItem);
                selectedItem.SelectedItem(false);
                CommonTooltip ct = new CommonTooltip();
                ct.Init(_pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipLeftPos, false, false);
                if (TutorialGlobalData._activeShopPage) {
                    ct.SetFrameItemInfo(new CommonItemInfo(), selectedItem.GetItemData(), null, null, TextMacro.TextUI.Text_강화, TextMacro.TextUI.Text_해제, null, null, GoToBlacksmith, UnequipItem);
                }
                else {
                    ct.SetFrameItemInfo(new CommonItemInfo(), selectedItem.GetItemData(), null, null, null, TextMacro.TextUI.Text_해제, null, null, GoToBlacksmith, UnequipItem);
                }
                Pj1._soundMgr.AddSound("sfx_ui_touch_ver1", false);
            }
            _pageGrowGo.SetActive(false);
            // Opens the inventory filtered to the dummy's part and marks the equipment tab.
            ActiveInven(true, dummyItem.GetItemData()._part);
            ButtonManager(_btnEquip_Off.name);
        }
        else {
            // Without a slot (a hero click or a null argument), the selection is dropped and the
            // full list is shown.
            _selectItem = null;
            _pageGrowGo.SetActive(false);
            ActiveInven(true);
            ButtonManager(_btnEquip_Off.name);
        }
    }

    /// <summary>
    /// Equip button handler. It takes the target part from the selected slot, or else from the hero
    /// and the item type. Items the hero cannot wear in that part, or whose required level is above
    /// the hero's, get message box 29 or 30 instead. Otherwise it records the old and new items and
    /// the current final stats, then sends hero_equip; the reply is handled as HeroEquipOutput in
    /// OnGameEvent. The tooltip is released on every path.
    /// </summary>
    void EquipItem(CommonTooltip clickEquip) {
        Pj1._soundMgr.AddSound("sfx_block", false);

        ItemData.Item item = clickEquip.GetItemFrame().GetItem();

        Util.Assert(item != null, "");

        int itemReqLv = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
        string part = null;

        // An item with no part of its own gets one from its type.
        if (item._part == "") {
            item._part = ItemUtil.GetPart(ItemUtil.GetItemType(item)); //영역이 정해진 무기.
        }

        if (_selectItem != null && _selectItem._part != null) {
            part = _selectItem._part;
        }
        else {
            part = ItemUtil.GetPart(_hero._id, _hero._armType, ItemUtil.GetItemType(item));
        }

        // && binds tighter than ||, so this reads as (no part and unusable at all) or (a part
        // given and unusable in that part).
        if (part.Length == 0 && ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, ItemUtil.GetItemType(item)) == false ||
            part.Length > 0 && ItemUtil.IsEquipableItem(_hero._classType, _hero._armType, ItemUtil.GetPartType(part), ItemUtil.GetItemType(item)) == false) {
            CommonUi._basicMsgBox.Activate(null, 29);
        }
        else if (_hero._level < itemReqLv) {
            CommonUi._basicMsgBox.Activate(null, 30);
        }
        else {        
            _tempOldEquipItem = _equipItemDic[part].GetItemData();
            _tempNewEquipItem = item;

            _preEquipfinalStatDic = Formula.GetHtCoreFinalStat(_hero);
            Pj1.RequestWww("hero_equip", Protocol.HeroEquip.EquipItem(_hero, item, part));
        }
        clickEquip.Uninit();
    }
    
    /// <summary>
    /// Flashes the first non-empty inventory slot that holds the given item id; empty slots are
    /// skipped rather than ending the search.
    /// </summary>
    void PlayActiveFx(uint itemId)
    {
        foreach(KeyValuePair<string, CommonItem> item in _commonItemList)
        {
            if(item.Value.IsEmpty())
                continue;

            if(item.Value.GetItemData()._id == itemId)
            {
                item.Value.ActiveFx();
                break;
            }
        }
    }

    /// <summary>
    /// First step of HeroEquipOutput. It flashes the slot for the new item's part, reloads the
    /// inventory for that part if it is showing, flashes the replaced item that is now back in the
    /// list, and clears the selection.
    /// </summary>
    void EquipItemCallBack(ItemData.Item item) {
        ItemData.Item confItem = item;

        Util.Assert(confItem != null, "");

        int itemReqLv = ItemUtil.GetIntValue(confItem._code.ToString(), ItemUtil.DbAtrbBase.reqLv);
        string part = confItem._part;
        Util.Assert(part != null, part);
        Util.Assert(_equipItemDic.ContainsKey(part), part);

        _equipItemDic[part].ActiveFx();
                
        if (_pageInvenGo.activeInHierarchy) {
            ActiveInven(true, part);
        }

        if(_tempOldEquipItem != null)
        {
            PlayActiveFx(_tempOldEquipItem._id);
        }

        _selectItem = null;
    }

    /// <summary>
    /// Unequip button handler. A full stock opens message box 3 tagged "Stock", which
    /// OnMsgBoxHandler handles, and returns before tooltips are cleared. Otherwise the final stats
    /// are captured for SetStatUp, and hero_unequip is sent when the protocol builder returns a
    /// document.
    /// </summary>
    void UnequipItem(CommonTooltip clickEquip) {
        Pj1._soundMgr.AddSound("sfx_block", false);

        if (GameData._itemData.IsFullStock()) {
            CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 3, null, null, "Stock");
            return;
        }
        else {
            _preEquipfinalStatDic = Formula.GetHtCoreFinalStat(_hero);

            ItemData.Item item = clickEquip.GetItemFrame().GetItem();
            XmlDocument xd = Protocol.HeroUnequip.UnequipItem(item);
            if (xd != null) {
                Pj1.RequestWww("hero_unequip", xd);
            }
        }
        CommonUi.TooltipClear();
        CommonUi._layerOffset = 5;
    }

    /// <summary>
    /// Message box reply: Button02 on the "Stock" box makes StockPage2 the current stage page,
    /// records this page as the previous one and hides the navigation strip.
    /// </summary>
    void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2) {
        if (btn == BasicMsgBox.Button.Button02) {
            string str = data2 as string;
            if (str == "Stock") {
                StockPage2 go = Pj1._gameMgr._stageMgr._curStage._pageTable["StockPage2"] as StockPage2;
                Pj1._gameMgr._stageMgr._curStage._curPage = go;
                go.Activate();
                UiUtil.PreviousPage = _pageGo;
                _heroNaviPage.Deactivate();
            }
        }

    }

    /// <summary>
    /// Shows details for skill button 0 or 1. It returns early when the index is past the list or
    /// the entry at that index has id 0; that id check looks at the entry at the index, not at the
    /// skill finally chosen. Index 1 picks the first leader skill and index 0 the first non-leader
    /// skill. Example: with skills [magic, leader] and index 1, the checks pass on entry 1 and the
    /// loop finds the leader.
    /// </summary>
    void SkillInfoView(int index) {
        if (index >= _skillList.Count) {
            return;
        }
        if (_skillList[index]._id == 0) {
            return;
        }
        uint skillCode = 0;
        string skillicon = "";
        for (int i = 0; i < _skillList.Count; i++) {
            if (index == 1) {
                if (_skillList[i]._type == "leader") {
                    skillCode = _skillList[i]._id;
                    skillicon = _skillList[i]._iconId;
                    break;
                }
            }
            else {
                if (_skillList[i]._type != "leader") {
                    skillCode = _skillList[i]._id;
                    skillicon = _skillList[i]._iconId;
                    break;
                }
            }
        }
        ShowSkillInfo(skillCode, skillicon);
    }

    /// <summary>
    /// Writes the given skill into the SkillInfo node. OnClick and Deactivate pass code 0 with icon
    /// "0" to reset it.
    /// </summary>
    void ShowSkillInfo(uint skillCode, string skillicon) {
        GameObject skillInfoObj = _skillGo.transform.Find("SkillInfo").gameObject;
        UiUtil.SetSkillInfo(skillInfoObj, skillCode, skillicon);
    }
    // 장비 강화 페이지로 넘어가는 버튼 누를시 처리
    void GoToBlacksmith(CommonTooltip clickEquip) {
        // Picks the item to enhance. A tooltip right of centre (x > 0) supplies its own item;
        // otherwise the selected equip item is used. An item at or above kMaxItemLevel resets the
        // id to -1 and opens message box 5. Otherwise it switches to ShopBlacksmithPage after
        // storing the hero code and filter id in the one-shot parameters, which the next Activate
        // uses to restore this hero and filter.
        if(clickEquip == null)
        {
            return;
        }

        if (clickEquip.GetTooltipGo().transform.position.x > 0) {
            if(clickEquip.GetItemFrame() == null)
            {
                return;
            }
            if(clickEquip.GetItemFrame().GetItem() == null)
            {
                return;
            }

            ItemEnchantPage.ActiveSelectItemId = (int)clickEquip.GetItemFrame().GetItem()._id;
        }
        else {
            if (_selectItem == null) {
                return;
            }
            ItemEnchantPage.ActiveSelectItemId = (int)_selectItem._id;
        }
        ItemData.Item item = GameData.GetEqItemData((uint)ItemEnchantPage.ActiveSelectItemId);
        if (item != null && item._level >= GameData.kMaxItemLevel) {
            ItemEnchantPage.ActiveSelectItemId = -1;
            CommonUi._basicMsgBox.Activate(null, 5);
            return;
        }
        CommonUi.TooltipClear();
        CommonUi._layerOffset = 5;
        ShopBlacksmithPage go = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopBlacksmithPage"] as ShopBlacksmithPage;
        Pj1._gameMgr._stageMgr._curStage._curPage = go;
        UiUtil.PreviousPage = _pageGo;
        _heroNaviPage.Deactivate();
        _paramHeroCode = _hero._code;
        _paramFilterId = _heroNaviPage._heroNaviFilterPopup.GetFilterId();
        go.Activate();
    }
}
