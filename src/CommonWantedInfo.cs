/*
 * Fills a wanted-hero tooltip frame with one hero's portrait, class, grade, name, final stats and
 * up to four skill buttons, and shows a skill's details when a button is clicked. Init builds the
 * frame inside the tooltip, then HeroInfoView stores the hero and fills its skill list, and
 * SkillView reads that list to lay out the buttons. Click handling goes through the game manager's
 * registry, keyed by this instance. Uninit unregisters the handler and destroys both the frame and
 * the tooltip object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonWantedInfo
{
    /// <summary>
    /// Set by Active and cleared by Deactive; OnClick ignores every click while this is false.
    /// </summary>
    private bool        _isActive       = false;
    /// <summary>
    /// When true, FinalStatsView turns the portrait 180 degrees about Y so it faces the other way.
    /// </summary>
    private bool        _reverse        = false;
    private CommonTooltip _tooltip = null;
    private GameObject   _tooltipGo      = null;
    private GameObject   _wantedInfoGo   = null;

    private HeroData.Hero _hero = null;

    /// <summary>
    /// Hero code kept as text; ItemInfoView uses it to build the thumbnail name.
    /// </summary>
    private string heroCode = string.Empty;

    #region Public_Method
    /// <summary>
    /// The order matters: the frame must exist before HeroInfoView writes labels into it, and
    /// HeroInfoView must fill the skill list before SkillView reads it.
    /// </summary>
    public void Init(CommonTooltip tooltip, HeroData.Hero hero, bool reverse = false)
    {
        _tooltip    = tooltip;
        _tooltipGo  = _tooltip.GetTooltipGo();
        _wantedInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameWantedInfoGo);
        _reverse = reverse;

        // Puts the skill detail panel one layer above the rest of the frame.
        NGUITools.SetLayer(_wantedInfoGo.transform.Find("SkillInfo").gameObject, _wantedInfoGo.layer + 1);

        HeroInfoView(hero);
        SkillView();

        Active();

        // Keyed by this, so Uninit can remove exactly this registration.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
    }

    /// <summary>
    /// Unregisters before destroying, so no click reaches a handler whose objects are gone.
    /// </summary>
    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        _hero = null;

        GameObject.Destroy(_wantedInfoGo);
        _wantedInfoGo = null;

        GameObject.Destroy(_tooltipGo);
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
        _wantedInfoGo.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;
        _wantedInfoGo.SetActive(false);
    }
    #endregion

    #region UI_Event_Handle
    /// <summary>
    /// Every click first clears the skill detail panel with code 0, so any button or background
    /// click other than a skill button leaves it empty.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (IsActive() == false)
            return;

        ShowSkillInfo(0, "0");

        switch (uiObj.name)
        {
            case "Sprite_SkillInfo_Bg":
                ShowSkillInfo(0, "0");
                break;

            case "Bn_Skill_1":
            case "Bn_Skill_2":
            case "Bn_Skill_3":
            case "Bn_Skill_4":
                {
                    // Takes the last character of the name as the 1-based slot number, so
                    // "Bn_Skill_3" gives 3, and the pre-decrement turns it into list index 2.
                    int index = Convert.ToInt32(uiObj.name[uiObj.name.Length - 1].ToString());
                    SkillInfoView(--index);
                }
                break;
        }
    }
    #endregion

    #region HeroInfo_View

    /// <summary>
    /// _hero is assigned first, because SetBossSkill appends to _hero's skill list.
    /// </summary>
    private void HeroInfoView(HeroData.Hero hero)
    {
        _hero = hero;
        heroCode = hero._code.ToString();
        FinalStatsView(hero);

        // For the four person codes below, a fixed list of skill codes is appended instead of
        // asking the hero to build its own skill data.
        uint heroPersonCode = Util.GetHeroPersonCode(hero._code);
        //무장
        if (heroPersonCode == 532)
        {
            SetBossSkill(new uint[] { 200132, 200133 });
        }
        //문장
        else if (heroPersonCode == 533)
        {
            SetBossSkill(new uint[] { 200134, 200135, 200136 });
        }
        //언월도
        else if (heroPersonCode == 534)
        {
            SetBossSkill(new uint[] { 200137, 200138 });
        }
        //푸른이무기
        else if (heroPersonCode == 545)
        {
            SetBossSkill(new uint[] { 200141, 200142 });
        }
        else
        {
            hero.SetSkillData();
        }
    }

    /// <summary>
    /// Builds one SkillData for each code, with only its id and its type from the db_skill table,
    /// and appends it to the current hero's list.
    /// </summary>
    private void SetBossSkill(uint [] skillCode)
    {
        for(int i = 0; i < skillCode.Length; i++)
        {
            SkillData skillData = new SkillData();
            skillData._id = skillCode[i];
            skillData._type = TableData.GetStr("db_skill", skillCode[i].ToString(), "type");

            _hero._skillDataList.Add(skillData);
        }
    }

    private void FinalStatsView(HeroData.Hero hero)
    {
        string key = TableData.MakeKey(hero._code.ToString());

        int heroClass = TableData.GetInt("db_hero", key, "class");
        string classSpriteName = Util.GetHeroClassSpriteName(heroClass);
        string gradeSpriteName = Util.GetHeroGradeSpriteName(hero._code.ToString());
        string strName = TableData.GetStr("db_hero", key, "name");
        string unitName = string.Format("Lv. {0} {1}", hero._level, strName);

        // The person code is padded to three digits, so 7 gives "thumb007".
        string thumbName = string.Format("thumb{0:000}", Util.GetHeroPersonCode(hero._code));
        Util.SetHeroThumb(_wantedInfoGo.transform.Find("Sprite_Thumb").GetComponent<UITexture>(), thumbName, hero._clothesIndex, UIDrawCall.Clipping.AlphaClip);
        if(_reverse == true)
        {
            _wantedInfoGo.transform.Find("Sprite_Thumb").localEulerAngles = new UnityEngine.Vector3(0, 180, 0);
        }
        _wantedInfoGo.transform.Find("Sprite_Class").GetComponent<UISprite>().spriteName = classSpriteName;
        _wantedInfoGo.transform.Find("Sprite_Grade").GetComponent<UISprite>().spriteName = gradeSpriteName;
        _wantedInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = unitName;

        // The stat values come back as strings, keyed by attribute.
        Dictionary<ItemUtil.Atrb, string> htStat = Formula.GetHtCoreFinalStat(hero, null, false, false, true);

        // The two arrays are parallel: formulaStr[i] names the bonus for attribute atrbStr[i], and
        // both must keep the same length and order.
        string[] formulaStr =
        {
            "phy_atk_r", "mag_atk_r", "spr_atk_r",
            "phy_def_r", "mag_def_r", "spr_def_r",
            "hp_max_r"
        };

        ItemUtil.Atrb[] atrbStr =
        {
            ItemUtil.Atrb.물공, ItemUtil.Atrb.마공, ItemUtil.Atrb.필공,
            ItemUtil.Atrb.물방, ItemUtil.Atrb.마방, ItemUtil.Atrb.필방,
            ItemUtil.Atrb.생명
        };

        for (int i = 0; i < formulaStr.Length; i++)
        {
            int bonusRate = hero.GetFinalStatsBonusRate(formulaStr[i]);
            if (bonusRate != 0)
            {
                int originStat = Convert.ToInt32(htStat[atrbStr[i]]);
                // Applies the bonus as a percentage and truncates to int; for example, a bonus of
                // 20 on 500 gives (120 / 100) * 500 = 600. A bonus of 0 leaves the string as it
                // was.
                originStat = (int)(((float)(bonusRate + 100) / 100.0f) * originStat);
                htStat[atrbStr[i]] = originStat.ToString();
            }
        }

        // Classes 1 and 2 show physical attack in the attack label; every other class shows magic
        // attack in that same label.
        if (heroClass == 1 || heroClass == 2)
        {
            _wantedInfoGo.transform.Find("Stats/Label_phyAtt_type").GetComponent<UILabel>().text = 
                ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.물공);

            _wantedInfoGo.transform.Find("Stats/Label_phyAtt").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.물공];
        }
        else
        {
            _wantedInfoGo.transform.Find("Stats/Label_phyAtt_type").GetComponent<UILabel>().text = 
                ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.마공);

            _wantedInfoGo.transform.Find("Stats/Label_phyAtt").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.마공];
        }

        _wantedInfoGo.transform.Find("Stats/Label_HP").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.생명];

        _wantedInfoGo.transform.Find("Stats/Label_ttc").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.공속];

        _wantedInfoGo.transform.Find("Stats/Label_spcAtt").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.필공];

        _wantedInfoGo.transform.Find("Stats/Label_phyDef").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.물방];

        _wantedInfoGo.transform.Find("Stats/Label_magDef").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.마방];

        _wantedInfoGo.transform.Find("Stats/Label_spcDef").GetComponent<UILabel>().text =
                htStat[ItemUtil.Atrb.필방];
    }

    /// <summary>
    /// Fills the four fixed button slots from the hero's skill list and places them in a row
    /// centred on x = 0, with a gap of half an icon width between icons. The buttons are activated
    /// here, but this method never deactivates them.
    /// </summary>
    private void SkillView()
    {
        float iconWidth = 0.0f;
        float iconGap = 0.0f;

        // For an even count, centerIndex marks the first icon right of centre; for an odd count,
        // it marks the middle icon.
        System.Int32 centerIndex = _hero._skillDataList.Count / 2;

        for (int i = 0; i < 4; ++i)
        {
            string strBätton = string.Format("Bn_Skill_{0}", i + 1);

            UITexture uiBackground = _wantedInfoGo.transform.Find(string.Format("{0}/Background", strBätton)).GetComponent<UITexture>();
            UILabel uiLabel = _wantedInfoGo.transform.Find(string.Format("{0}/Label", strBätton)).GetComponent<UILabel>();
            // Slots past the end of the list are left exactly as they were.
            if (i < _hero._skillDataList.Count)
            {
                SkillData skillData = _hero._skillDataList[(int)i] as SkillData;
                string skillType = TableData.GetStr("db_skill", skillData._id.ToString(), "type");                
                // Only these three types get an icon, their first letter as the label, and a
                // position; any other type has its slot cleared and left in place.
                if (skillType == "Magic" || skillType == "Ultimate" || skillType == "Leader")
                {
                    Util.SetSkillIcon(uiBackground, skillData._iconId);
                    uiLabel.text = skillType[0].ToString();
                    _wantedInfoGo.transform.Find(string.Format("{0}", strBätton)).gameObject.SetActive(true);

                    iconWidth = uiBackground.width;
                    iconGap = iconWidth / 2.0f;

                    Vector3 pos = _wantedInfoGo.transform.Find(string.Format("{0}", strBätton)).localPosition;

                    // With the step s = 1.5 * width, four skills give centerIndex 2 and x values
                    // of -1.5s, -0.5s, 0.5s and 1.5s, so the row sits symmetrically around zero.
                    if (_hero._skillDataList.Count % 2 == 0)
                    {
                        System.Int32 t = 0;
                        float addPos = ((iconWidth + iconGap) / 2.0f);

                        if (i < centerIndex)
                        {
                            t = 1;
                            addPos *= -1;
                        }

                        float rt = ((i - centerIndex + t) * (iconWidth + iconGap));
                        pos.x = rt + addPos;
                    }
                    else
                    {
                        // An odd count puts the middle icon at 0; for example, three skills give x
                        // = -s, 0 and s.
                        pos.x = ((i - centerIndex) * (iconWidth + iconGap));
                    }

                    _wantedInfoGo.transform.Find(string.Format("{0}", strBätton)).localPosition = pos;
                }
                else
                {
                    Util.ClearSkillIcon(uiBackground);
                    uiLabel.text = string.Empty;
                }
            }
        }
    }
    #endregion

    #region CommonItemInfo_View
    private void ItemInfoView(CommonItem itemSelect)
    {
        if (itemSelect.IsEmpty())
            return;

        Vector3 changePos = _tooltipGo.transform.localPosition;

        if (_tooltip._useOppositeSideAdditionalView)
        {
            changePos = (_tooltipGo.transform.localPosition.x == CommonUi._tooltipLeftPos.x) ? CommonUi._tooltipRightPos : CommonUi._tooltipLeftPos;
        }

        changePos.y = _tooltipGo.transform.localPosition.y;

        string thumbName = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(heroCode));

        if (_tooltipGo.transform.parent.Find("ItemInfo") != null)
        {
            if(CommonUi.IsTooltip(_tooltipGo.transform.parent.Find("ItemInfo").gameObject))
                CommonUi.TooltipRemove("ItemInfo");
        }
        
        CommonTooltip tooltip = new CommonTooltip();
        tooltip.Init(_tooltipGo.transform.parent.gameObject, changePos, true, false);
        tooltip.SetFrameItemInfo(
            new CommonItemInfo(), itemSelect.GetItemData(),
            thumbName, null, null, null, null, null, null, null, null);
    }
    #endregion

    #region Skil Info
    private void SkillInfoView(int index)
    {
        // Buttons past the end of the list do nothing, so the detail panel stays cleared.
        if (index >= _hero._skillDataList.Count)
            return;

        SkillData skillData = _hero._skillDataList[(int)index] as SkillData;
        uint skillCode = skillData._id ;
        string skillicon = skillData._iconId;

        ShowSkillInfo(skillCode, skillicon);
    }

    private void ShowSkillInfo(uint skillCode, string skillicon)
    {
        // Guards against clicks that arrive after Uninit has set the frame to null.
        if (_wantedInfoGo != null)
        {
            GameObject skillInfo = _wantedInfoGo.transform.Find("SkillInfo").gameObject;
            UiUtil.SetSkillInfo(skillInfo, skillCode, skillicon);
        }
    }
    #endregion
}
