/*
 * Builds and runs a hero-info panel inside a tooltip. Init creates the frame and its item slots,
 * fills equipment, stats and two skill buttons, shows the panel and registers OnClick with the
 * game manager; Uninit undoes all of this. The two Init overloads differ only in data source: one
 * takes hero and item objects, the other parses XML nodes into new Hero and Item objects. Both
 * call a HeroInfoView overload, which fills _commonItemList and _skillDataList and then calls
 * FinalStatsView. SkillView reads _skillDataList, so it must run after HeroInfoView. Clicking an
 * item slot opens a separate item tooltip, and clicking a skill button fills the SkillInfo child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class CommonHeroInfo
{
    /// <summary>
    /// Gates OnClick: clicks are ignored unless Active has set this and Deactive has not cleared it
    /// since.
    /// </summary>
    bool _isActive;
    /// <summary>
    /// When true, FinalStatsView mirrors the hero thumbnail by 180 degrees around the Y axis.
    /// </summary>
    bool _isReverse;
    CommonTooltip _tooltip;
    GameObject _tooltipGo;
    GameObject _heroInfoGo;
    /// <summary>
    /// Slot per equipment part string, filled by CreatedBufferItem from the "Items" child. Every
    /// part indexed later must already have an entry, or the indexer throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, CommonItem> _commonItemList = new Dictionary<string, CommonItem>();
    Dictionary<GameObject, string> _btnSkillCodeDic = new Dictionary<GameObject, string>();
    List<SkillData> _skillDataList = new List<SkillData>();
    /// <summary>
    /// Set by HeroInfoView and read later by ItemInfoView to build the thumbnail name for item
    /// tooltips.
    /// </summary>
    string heroCode = string.Empty;
    string skillCode_1 = string.Empty;
    string skillCode_2 = string.Empty;
    public CommonHeroInfo()
    {

    }

    /// <summary>
    /// 영웅 정보 초기화.
    /// </summary>
    /// <param name="tooltip">툴팁 클래스.</param>
    /// <param name="heroInfo">사용자 영웅 정보.</param>
    /// <param name="itemList">사용자 장비 리스트.</param>
    /// <param name="isReverse">뷰 표시 방향.</param>
    public void Init(CommonTooltip tooltip, XmlNode heroInfo, List<XmlNode> itemList, bool isReverse = false)
    {
        _isReverse = isReverse;

        _tooltip = tooltip;
        _tooltipGo = tooltip.GetTooltipGo();
        // Builds the hero-info frame under the tooltip object. Every Find below is relative to
        // this frame.
        _heroInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameHeroInfoGo);
        // Moves the SkillInfo child to a layer three above the panel's layer. ItemInfoView sets
        // this again after it creates or removes item tooltips.
        NGUITools.SetLayer(_heroInfoGo.transform.Find("SkillInfo").gameObject, _heroInfoGo.layer + 3);

        // Slots must exist before HeroInfoView, which indexes _commonItemList by part.
        // ItemInfoView is passed as the per-slot callback.
        CommonItem.CreatedBufferItem(_heroInfoGo.transform.Find("Items").gameObject, _commonItemList, null, ItemInfoView);

        HeroInfoView(heroInfo, itemList);
        SkillView();

        Active();

        // Stays registered until Uninit unregisters it, so Uninit must be called before this
        // object is dropped.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
    }

    /// <summary>
    /// 영웅 정보 초기화.
    /// </summary>
    /// <param name="tooltip">툴팁 클래스.</param>
    /// <param name="hero">사용자 영웅 정보.</param>
    /// <param name="itemList">사용자 장비 리스트.</param>
    /// <param name="isRevers">뷰 표시 방향.</param>
    public void Init(CommonTooltip tooltip, HeroData.Hero hero, List<ItemData.Item> itemList = null, bool isRevers = false)
    {
        // Same steps as the XML overload. A null itemList makes HeroInfoView fall back to the
        // global equipped-item list.
        _isReverse = isRevers;

        _tooltip = tooltip;
        _tooltipGo = tooltip.GetTooltipGo();
        _heroInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameHeroInfoGo);
        NGUITools.SetLayer(_heroInfoGo.transform.Find("SkillInfo").gameObject, _heroInfoGo.layer + 3);

        CommonItem.CreatedBufferItem(_heroInfoGo.transform.Find("Items").gameObject, _commonItemList, null, ItemInfoView);

        HeroInfoView(hero, itemList);
        SkillView();

        Active();

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
    }

    public void Uninit()
    {
        // Unregisters first, so no click reaches OnClick while the panel is being destroyed.
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        // Only calls Uninit on the values and does not change the dictionary while looping. It is
        // cleared afterwards.
        foreach (KeyValuePair<string, CommonItem> iter in _commonItemList)
        {
            _commonItemList[iter.Key].Uninit();
        }
        _commonItemList.Clear();
        // Emptying this matters because HeroInfoView appends to the list instead of replacing it.
        _skillDataList.Clear();

        // The fields are nulled after Destroy, so ShowSkillInfo's null check turns later calls
        // into no-ops.
        UnityEngine.Object.Destroy(_heroInfoGo);
        _heroInfoGo = null;
        UnityEngine.Object.Destroy(_tooltipGo);
        _tooltipGo = null;
        _tooltip = null;
    }
    public bool IsActive()
    {
        return _isActive;
    }
    public void Active()
    {
        _isActive = true;
        _heroInfoGo.SetActive(true);
    }
    public void Deactive()
    {
        _isActive = false;
        _heroInfoGo.SetActive(false);
    }
    public void OnClick(GameObject uiObj)
    {
        // A deactivated panel ignores every click, including the reset below.
        if (!IsActive())
        {
            return;
        }
        // Every click first resets SkillInfo to skill code 0, so a shown skill is replaced even
        // when the clicked object matches no case.
        ShowSkillInfo(0, "0");

        switch (uiObj.name)
        {
            case "Sprite_SkillInfo_Bg":
                ShowSkillInfo(0, "0");
                break;
            // Button 1 asks for the first non-leader skill (index 0); button 2 asks for the first
            // leader skill (index 1).
            case "Bn_Skill_1":
                SkillInfoView(0);
                break;
            case "Bn_Skill_2":
                SkillInfoView(1);
                break;
        }
    }

    /// <summary>
    /// 영웅 정보 뷰.
    /// </summary>
    /// <param name="hero">사용자 영웅 정보.</param>
    /// <param name="itemList">사용자 장비 리스트.</param>
    void HeroInfoView(HeroData.Hero hero, List<ItemData.Item> itemList = null)
    {
        heroCode = hero._code.ToString();

        // SetSkillData fills hero._skillDataList, and its entries are appended to this object's
        // list.
        hero.SetSkillData();
        foreach (SkillData skillData in hero._skillDataList)
        {
            _skillDataList.Add(skillData);
        }

        // With no list given, scans the global equipped items and keeps those whose _heroId equals
        // this hero's _id.
        if (itemList == null)
        {
            for (int i = 0; i < GameData._itemData._eqItemDataList.Count; ++i)
            {
                ItemData.Item item = GameData._itemData._eqItemDataList[i] as ItemData.Item;
                if (hero._id == item._heroId)
                {
                    string itemPart = item._part;
                    // An item goes into the slot named by its part. A later item with the same
                    // part overwrites an earlier one.
                    _commonItemList[itemPart].SetItem(item);
                    _commonItemList[itemPart]._isNewPopup = true;
                }
            }
        }
        else
        {
            for (int i = 0; i < itemList.Count; ++i)
            {
                string itemPart = itemList[i]._part;
                _commonItemList[itemPart].SetItem(itemList[i]);
                _commonItemList[itemPart]._isNewPopup = true;
            }
        }

        // The part placeholder icon is shown only while the slot holds no item.
        for (int i = 0; i < ItemUtil.kPartStrList.Length; ++i)
        {
            string itemPart = ItemUtil.kPartStrList[i];
            string path = string.Format("Items/ItemSlot_{0}/SpritePart", itemPart);
            bool isActive = _commonItemList[itemPart].GetItemData() == null;
            _heroInfoGo.transform.Find(path).gameObject.SetActive(isActive);
        }

        string rArmSpriteName = string.Empty;
        string lArmSpriteName = string.Empty;

        // The arm type picks placeholder sprites for the arm slots. For example, type 1 gives rarm
        // "icon_equip6" and larm "icon_equip3", so both slots show. Types 3, 4, 5, 6 and 8 leave
        // the left name empty, so the left-arm slot is hidden. An unknown type asserts and also
        // leaves both names empty.
        switch (hero._armType)
        {
            case 1:
                rArmSpriteName = "icon_equip6";
                lArmSpriteName = "icon_equip3";
                break;
            case 2:
                rArmSpriteName = "icon_equip6";
                lArmSpriteName = "icon_equip6";
                break;
            case 3:
                rArmSpriteName = "icon_equip6";
                break;
            case 4:
            case 5:
                rArmSpriteName = "icon_equip9";
                break;
            case 6:
                rArmSpriteName = "icon_equip8";
                break;
            case 7:
                rArmSpriteName = "icon_equip11";
                lArmSpriteName = "icon_equip12";
                break;
            case 8:
                rArmSpriteName = "icon_equip10";
                break;
            case 9:
                rArmSpriteName = "icon_equip11";
                lArmSpriteName = "icon_equip3";
                break;
            default:
                Util.Assert(false, string.Empty);
                break;
        }

        _heroInfoGo.transform.Find("Items/ItemSlot_rarm/SpritePart").GetComponent<UISprite>().spriteName = rArmSpriteName;
        if (lArmSpriteName.Length > 0)
        {
            _heroInfoGo.transform.Find("Items/ItemSlot_larm").gameObject.SetActive(true);
            _heroInfoGo.transform.Find("Items/ItemSlot_larm/SpritePart").GetComponent<UISprite>().spriteName = lArmSpriteName;
        }
        else
        {
            _heroInfoGo.transform.Find("Items/ItemSlot_larm").gameObject.SetActive(false);
        }

        // Passes the caller's itemList as given.
        FinalStatsView(hero, itemList);
    }

    /// <summary>
    /// 영웅 정보 뷰.
    /// </summary>
    /// <param name="heroInfo">사용자 영웅 정보.</param>
    /// <param name="itemList">사용자 장비 리스트.</param>
    void HeroInfoView(XmlNode heroInfo, List<XmlNode> itemList)
    {
        // Required attributes code, level and skin_code are read with Convert. A missing attribute
        // throws NullReferenceException, and non-numeric text throws FormatException.
        HeroData.Hero hero = new HeroData.Hero();

        hero._code = Convert.ToUInt32(heroInfo.Attributes["code"].Value);
        hero._level = Convert.ToInt32(heroInfo.Attributes["level"].Value);
        hero._clothesIndex = Convert.ToInt32(heroInfo.Attributes["skin_code"].Value);
        // cherry_bonus is optional. Only the stat names from GameData.kStatStrArray that appear as
        // its attributes are applied.
        XmlNode cherryBonusNode = heroInfo.SelectSingleNode("cherry_bonus");
        if (cherryBonusNode != null)
        {
            for (int i = 0; i < GameData.kStatStrArray.Length; i++)
            {
                string atrbStr = GameData.kStatStrArray[i];
                if (cherryBonusNode.Attributes[atrbStr] != null)
                {
                    hero.SetCherryBonusStatsValue(atrbStr, Convert.ToInt32(cherryBonusNode.Attributes[atrbStr].Value));
                }
            }
        }

        heroCode = hero._code.ToString();

        hero.SetSkillData();
        foreach (SkillData skillData in hero._skillDataList)
        {
            _skillDataList.Add(skillData);
        }

        List<ItemData.Item> equipList = new List<ItemData.Item>();
        // Items are matched by string comparison of their hero_id to the hero's id attribute.
        // Matched items fill slots and are also collected, so FinalStatsView receives only this
        // hero's equipment. Unlike the object overload, this path does not set the arm slot
        // sprites.
        foreach (XmlNode node in itemList)
        {
            string heroId = heroInfo.Attributes["id"].Value;
            string itemHeroId = node.Attributes["hero_id"].Value;
            if (itemHeroId == heroId)
            {
                ItemData.Item item = new ItemData.Item();

                string itemPart = node.Attributes["part"].Value;
                item._code = Convert.ToUInt32(node.Attributes["code"].Value);
                item._level = Convert.ToInt32(node.Attributes["level"].Value);
                item._heroId = Convert.ToUInt32(node.Attributes["hero_id"].Value);
                item.SetPolish(UiUtil.GetPolishDataFromXml(node));
                _commonItemList[itemPart].SetItem(item);
                _commonItemList[itemPart]._isNewPopup = true;

                equipList.Add(item);
            }
        }

        for (int i = 0; i < ItemUtil.kPartStrList.Length; ++i)
        {
            string itemPart = ItemUtil.kPartStrList[i];
            string path = string.Format("Items/ItemSlot_{0}/SpritePart", itemPart);
            bool isActive = _commonItemList[itemPart].GetItemData() == null;
            _heroInfoGo.transform.Find(path).gameObject.SetActive(isActive);
        }

        FinalStatsView(hero, equipList);
    }

    /// <summary>
    /// 최종 스탯 표시.
    /// </summary>
    /// <param name="hero">영웅.</param>
    /// <param name="itemList">장비 리스트.</param>
    void FinalStatsView(HeroData.Hero hero, List<ItemData.Item> itemList)
    {
        // The hero's class comes from the db_hero table and is written back into hero._classType
        // before the stat formula runs.
        string key = TableData.MakeKey(hero._code.ToString());
        int heroClass = TableData.GetInt("db_hero", key, "class");

        hero._classType = heroClass;

        string classSpriteName = Util.GetHeroClassSpriteName(heroClass);
        string rarityIconSpriteName = Util.GetHeroGradeSpriteName(hero._code.ToString());
        string rarityBgSpriteName = Util.GetHeroGradeBgSpriteName(hero._code.ToString());
        string name = TableData.GetStr("db_hero", key, "name");
        // For example, level 12 produces "Lv. 12 " followed by the table name.
        string namelabText = string.Format("Lv. {0} {1}", hero._level, name);

        // The person code is zero-padded to three digits. For example, 7 becomes "thumb007".
        string heroThumbPath = string.Format("thumb{0:000}", Util.GetHeroPersonCode(hero._code));
        Util.SetHeroThumb(_heroInfoGo.transform.Find("Sprite_Thumb").GetComponent<UITexture>(), heroThumbPath, hero._clothesIndex, UIDrawCall.Clipping.AlphaClip);

        if (_isReverse)
        {
            _heroInfoGo.transform.Find("Sprite_Thumb").localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        }

        _heroInfoGo.transform.Find("Sprite_Class").GetComponent<UISprite>().spriteName = classSpriteName;
        _heroInfoGo.transform.Find("Sprite_Grade").GetComponent<UISprite>().spriteName = rarityIconSpriteName;
        _heroInfoGo.transform.Find("Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = rarityBgSpriteName;
        _heroInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = namelabText;

        // The returned map holds ready-to-show strings keyed by attribute. Every key read below
        // must be present.
        Dictionary<ItemUtil.Atrb, string> statMap = Formula.GetHtCoreFinalStat(hero, itemList, true, true, true);

        // Classes 1 and 2 show 물공 in the attack label; every other class shows 마공 in the same
        // label.
        if (heroClass == 1 || heroClass == 2)
        {
            _heroInfoGo.transform.Find("Stats/Label_phyAtt_type").GetComponent<UILabel>().text = ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.물공);
            _heroInfoGo.transform.Find("Stats/Label_phyAtt").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.물공];
        }
        else
        {
            _heroInfoGo.transform.Find("Stats/Label_phyAtt_type").GetComponent<UILabel>().text = ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.마공);
            _heroInfoGo.transform.Find("Stats/Label_phyAtt").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.마공];
        }

        _heroInfoGo.transform.Find("Stats/Label_HP").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.생명];
        _heroInfoGo.transform.Find("Stats/Label_ttc").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.공속];
        _heroInfoGo.transform.Find("Stats/Label_spcAtt").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.필공];
        _heroInfoGo.transform.Find("Stats/Label_phyDef").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.물방];
        _heroInfoGo.transform.Find("Stats/Label_magDef").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.마방];
        _heroInfoGo.transform.Find("Stats/Label_spcDef").GetComponent<UILabel>().text = statMap[ItemUtil.Atrb.필방];
    }

    /// <summary>
    /// 스킬 정보 뷰.
    /// </summary>
    void SkillView()
    {
        // Button 1 shows the first skill whose db_skill type is Magic ("M") or Ultimate ("U").
        // Button 2 shows the first Leader skill ("L").
        for (int heroSkillIndex = 0; heroSkillIndex < 2; ++heroSkillIndex)
        {
            string btPath = string.Format("Bn_Skill_{0}", heroSkillIndex + 1);
            UITexture heroSkillIconTexture = _heroInfoGo.transform.Find(string.Format("{0}/Sprite_Icon", btPath)).GetComponent<UITexture>();
            UILabel heroSkillText = _heroInfoGo.transform.Find(string.Format("{0}/Label", btPath)).GetComponent<UILabel>();

            // Each non-matching skill clears the button, and the loop breaks at the first match,
            // so the button ends up showing that match or cleared. An empty list leaves the button
            // untouched. For example, with [Leader, Magic], button 1 clears on Leader and then
            // shows "M"; button 2 shows "L" at once.
            for (int skillIndex = 0; skillIndex < _skillDataList.Count; ++skillIndex)
            {
                // The numeric skill id, as text, is the row key into the db_skill table.
                string skillCode = _skillDataList[skillIndex]._id.ToString();

                string effectType = string.Empty;
                if (skillCode != string.Empty)
                {
                    effectType = TableData.GetStr("db_skill", skillCode, "type");
                }

                if (heroSkillIndex == 0)
                {
                    if (effectType == "Magic")
                    {
                        Util.SetSkillIcon(heroSkillIconTexture, _skillDataList[skillIndex]._iconId);
                        heroSkillText.text = "M";
                        break;
                    }
                    else if (effectType == "Ultimate")
                    {
                        Util.SetSkillIcon(heroSkillIconTexture, _skillDataList[skillIndex]._iconId);
                        heroSkillText.text = "U";
                        break;
                    }
                    else
                    {
                        Util.ClearSkillIcon(heroSkillIconTexture);
                        heroSkillText.text = string.Empty;
                    }
                }
                else
                {
                    if (effectType == "Leader")
                    {
                        Util.SetSkillIcon(heroSkillIconTexture, _skillDataList[skillIndex]._iconId);
                        heroSkillText.text = "L";
                        break;
                    }
                    else
                    {
                        Util.ClearSkillIcon(heroSkillIconTexture);
                        heroSkillText.text = string.Empty;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 아이템 정보 뷰.
    /// </summary>
    /// <param name="itemSelect">선택 아이템.</param>
    void ItemInfoView(CommonItem itemSelect)
    {
        // Clicks on empty slots open nothing.
        if (itemSelect.IsEmpty())
        {
            return;
        }

        // By default the item tooltip takes this tooltip's position. With the opposite-side option
        // set, it goes to the right position if this tooltip sits at the left x, and to the left
        // position otherwise. The y value is always kept.
        Vector3 pos = _tooltipGo.transform.localPosition;
        if (_tooltip._useOppositeSideAdditionalView)
        {
            pos = _tooltipGo.transform.localPosition.x == CommonUi._tooltipLeftPos.x ? CommonUi._tooltipRightPos : CommonUi._tooltipLeftPos;
        }
        pos.y = _tooltipGo.transform.localPosition.y;

        string thumbName = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(heroCode, false));

        // An existing ItemInfo tooltip under the same parent is removed first, so the new one
        // replaces it instead of stacking.
        if (_tooltipGo.transform.parent.Find("ItemInfo") != null &&
            CommonUi.IsTooltip(_tooltipGo.transform.parent.Find("ItemInfo").gameObject) == true)
        {
            CommonUi.TooltipRemove("ItemInfo");
            NGUITools.SetLayer(_heroInfoGo.transform.Find("SkillInfo").gameObject, _heroInfoGo.layer + 3);
        }

        CommonTooltip commonTooltip = new CommonTooltip();

        // Created under the same parent as this tooltip, which is where the check above looks for
        // "ItemInfo".
        commonTooltip.Init(_tooltipGo.transform.parent.gameObject, pos, true, false);
        commonTooltip.SetFrameItemInfo(new CommonItemInfo(), itemSelect.GetItemData(), thumbName);
        // Creating the item tooltip can change layering, so SkillInfo is lifted again.
        NGUITools.SetLayer(_heroInfoGo.transform.Find("SkillInfo").gameObject, _heroInfoGo.layer + 3);
    }

    /// <summary>
    /// 스킬 정보 뷰.
    /// </summary>
    /// <param name="index">스킬 데이터 인덱스.</param>
    void SkillInfoView(int index)
    {
        // Index 1 means the leader skill and index 0 means a non-leader skill. Indices past the
        // list end do nothing.
        if (index >= _skillDataList.Count)
        {
            return;
        }

        // Checks the id of the skill at this list position, not the skill found by the loop below.
        if (_skillDataList[index]._id == 0)
        {
            return;
        }

        uint code = 0;
        string skillIcon = string.Empty;

        // Leader types are "l_skill", "leader" or "Leader". If nothing matches, code stays 0 and
        // the icon stays empty, and both are still passed on.
        for (int i = 0; i < _skillDataList.Count; i++)
        {
            if (index == 1)
            {
                if (_skillDataList[i]._type == "l_skill" || _skillDataList[i]._type == "leader" || _skillDataList[i]._type == "Leader")
                {
                    code = _skillDataList[i]._id;
                    skillIcon = _skillDataList[i]._iconId;

                    break;
                }
            }
            else if (_skillDataList[i]._type != "l_skill" && _skillDataList[i]._type != "leader" && _skillDataList[i]._type != "Leader")
            {
                code = _skillDataList[i]._id;
                skillIcon = _skillDataList[i]._iconId;

                break;
            }
        }

        ShowSkillInfo(code, skillIcon);
    }

    /// <summary>
    /// 스킬 정보 툴팁.
    /// </summary>
    /// <param name="skillCode">스킬 코드.</param>
    void ShowSkillInfo(uint skillCode, string skillicon)
    {
        // After Uninit, _heroInfoGo is null, so this does nothing instead of throwing.
        if (_heroInfoGo != null)
        {
            GameObject skillInfoGo = _heroInfoGo.transform.Find("SkillInfo").gameObject;
            UiUtil.SetSkillInfo(skillInfoGo, skillCode, skillicon);
        }
    }
}
