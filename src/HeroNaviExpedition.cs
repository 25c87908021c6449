/*
 * Drives the expedition hero picker: a scrollable strip of expedition members, each showing an HP
 * bar and greyed out when their HP is zero. Active rebuilds the strip from the expedition members
 * every time. It sorts them so the living come first, and leaves out heroes already on the current
 * team unless includeTeam is set. Deactive and Uninit release the strip. Every call that forwards
 * to the strip returns quietly when no strip exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class HeroNaviExpedition
{
    private bool _isActive = false;
    private GameObject _pageGo = null;
    public HeroNaviScrollList _heroNaviScrollList = null;

    private HtHorScrollList.ItemSelectionCb _selectCb = null;

    public void Init(GameObject pageGo, HtHorScrollList.ItemSelectionCb selectCb)
    {
        _pageGo = pageGo;
        _selectCb = selectCb;
    }

    public void Uninit()
    {
        if (_heroNaviScrollList != null)
        {
            _heroNaviScrollList.Uninit();
            _heroNaviScrollList = null;
        }

        GameObject.Destroy(_pageGo);
        _pageGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active(bool includeTeam = false)
    {
        _isActive = true;
        if (_heroNaviScrollList != null)
            _heroNaviScrollList.Uninit();
        _heroNaviScrollList = new HeroNaviScrollList();
        // Passing the stored selection callback keeps selection reports going to the owner set in
        // Init.
        _heroNaviScrollList.Init(_pageGo.transform.Find("hero_navi/hero_list"), _selectCb);
        // The strip calls DrawFeedBack for each item, which is how the HP bars and the disabled
        // dead heroes get drawn.
        _heroNaviScrollList._feedBackFunc = DrawFeedBack;
        _heroNaviScrollList.Activate();
        _heroNaviScrollList._htHorScrollList._reselectToDeselect = true;

        List<HeroData.Hero> heroCodeList = GameData._expeditionData.GetMembersList();
        heroCodeList.Sort(new HeroSort());

        for (int i = 0; i < heroCodeList.Count; i++)
        {
            HeroData.Hero hero = heroCodeList[i];

            if (includeTeam == false)
            {
                // A member counts as already placed when the current team has a deployed entry for
                // their id; such members are left out.
                TeamData.Team.DpHero dpHero = GameData._expeditionData.GetCurTeam().GetDpHero(hero._id);

                if (dpHero == null)
                {
                    InsertHero(hero._code);
                }
            }
            else
            {
                InsertHero(hero._code);
            }
        }

        _pageGo.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;

        if (_heroNaviScrollList != null)
        {
            _heroNaviScrollList.Uninit();
            _heroNaviScrollList = null;
        }

        _pageGo.SetActive(false);
    }

    public void Update()
    {
        if (_heroNaviScrollList == null)
            return;

        _heroNaviScrollList.Update();
    }
    //원정대는 전부 selectable
    public void SetPossibleSelect(bool can)
    {
        if (_heroNaviScrollList == null)
            return;

        for (int i = 0; i < (int)_heroNaviScrollList._htHorScrollList._uiHeroList.Count; i++)
        {
            _heroNaviScrollList._htHorScrollList._uiHeroList[i].CanSelect = can;
        }
    }

    public void DrawFeedBack(uint heroCode, HtHorScrollListItem htItem)
    {
        if (htItem._go.transform.Find("Progress Bar_HP") != null)
        {
            UISlider hpBar = htItem._go.transform.Find("Progress Bar_HP").GetComponent<UISlider>();
            hpBar.gameObject.SetActive(true);

            if (hpBar != null)
            {
                HeroData.Hero hero = GameData._expeditionData.GetMemberFromCode(heroCode);
                // The HP fraction drives the slider; for example, 30 out of 120 HP gives 0.25.
                float hpRate = ((float)hero._hp / (float)hero._hpMax);
                hpBar.value = hpRate;

                // A hero at zero HP can't be selected and shows a grey portrait; any other HP
                // value restores both, so a reused item is redrawn correctly.
                if (hero._hp == 0)
                {
                    htItem.CanSelect = false;
                    Util.SetHeroThumbGray(htItem._go.transform.Find("Sprite_Hero").GetComponent<UITexture>());
                }
                else
                {
                    htItem.CanSelect = true;
                    Util.ResetHeroThumbGray(htItem._go.transform.Find("Sprite_Hero").GetComponent<UITexture>());
                }
            }
        }

        // All five unit sprites are hidden for every item in this view.
        GameObject story1 = htItem._go.transform.FindChild("Sprite_unit01").gameObject;
        GameObject story2 = htItem._go.transform.FindChild("Sprite_unit02").gameObject;
        GameObject story3 = htItem._go.transform.FindChild("Sprite_unit03").gameObject;
        GameObject story4 = htItem._go.transform.FindChild("Sprite_unit04").gameObject;
        GameObject story5 = htItem._go.transform.FindChild("Sprite_unit05").gameObject;
        story1.SetActive(false);
        story2.SetActive(false);
        story3.SetActive(false);
        story4.SetActive(false);
        story5.SetActive(false);
    }

    public void InsertHero(uint heroCode)
    {
        if (_heroNaviScrollList == null)
            return;

        _heroNaviScrollList.InsertHero(heroCode);
    }

    public void RemoveHero(uint heroCode)
    {
        if (_heroNaviScrollList == null)
            return;

        _heroNaviScrollList.RemoveHero(heroCode);
    }

    public void RemoveHeroReflash(uint heroCode)
    {
        if (_heroNaviScrollList == null)
            return;

        _heroNaviScrollList.RemoveHeroReflash(heroCode);
    }

    /// <summary>
    /// Inserts the code just before the first member whose HP is 0 or less, so living heroes stay
    /// ahead of fallen ones. If nobody has fallen, index stays 0 and the code goes to the front.
    /// Only the code list changes; nothing here redraws the strip.
    /// </summary>
    public void SwapInsertHeroCode(uint heroCode)
    {
        if (_heroNaviScrollList == null)
            return;

        int index = 0;
        for (int i = 0; i < _heroNaviScrollList._heroCodeList.Count; i++)
        {
            HeroData.Hero hero = GameData._expeditionData.GetMemberFromCode(_heroNaviScrollList._heroCodeList[i]);
            if (hero._hp <= 0)
            {
                index = i;
                break;
            }
        }

        _heroNaviScrollList._heroCodeList.Insert(index, heroCode);
    }

    public void ReflashHeroData()
    {
        if (_heroNaviScrollList == null)
            return;

        List<uint> heroCodeList = new List<uint>();
        // Passes a new list holding the same codes rather than the strip's own list, then redraws
        // with the scroll position kept.
        heroCodeList.InsertRange(0, _heroNaviScrollList._heroCodeList);

        UpdateHeroList(heroCodeList, false);
    }

    public void UpdateHeroList(List<uint> heroCodeList, bool resetPosition = false)
    {
        if (_heroNaviScrollList == null)
            return;

        _heroNaviScrollList.UpdateHeroList(heroCodeList, resetPosition);
    }

    public void ClearSelection()
    {
        if (_heroNaviScrollList == null)
            return;

        _heroNaviScrollList._htHorScrollList.ClearSelection();
    }

    /// <summary>
    /// Returns 0 when there is no strip or no selection, so callers treat 0 as meaning none.
    /// </summary>
    public UInt32 GetSelectedHeroCode()
    {
        if (_heroNaviScrollList == null)
            return 0;

        int selectIndex = _heroNaviScrollList._htHorScrollList.GetSelectionIdx();
        if (selectIndex == -1)
            return 0;

        UInt32 selectHeroCode = _heroNaviScrollList._heroCodeList[selectIndex];
        return selectHeroCode;
    }

    private class HeroSort : IComparer<HeroData.Hero>
    {
        /// <summary>
        /// Orders living heroes before those at zero HP, since false sorts before true. Ties are
        /// broken by higher level, then higher grade, then higher class type, then lower arm type,
        /// then lower id, so two distinct ids never compare equal.
        /// </summary>
        public int Compare(HeroData.Hero h1, HeroData.Hero h2)
        {
            bool dieH1 = h1._hp == 0;
            bool dieH2 = h2._hp == 0;

            int result = dieH1.CompareTo(dieH2);

            if (result == 0)
            {
                result = -h1._level.CompareTo(h2._level);
                if (result == 0)
                {
                    int grade1 = Util.GetHeroGrade((int)h1._code);
                    int grade2 = Util.GetHeroGrade((int)h2._code);

                    result = -grade1.CompareTo(grade2);
                    if (result == 0)
                    {
                        result = -h1._classType.CompareTo(h2._classType);
                        if (result == 0)
                        {
                            result = h1._armType.CompareTo(h2._armType);
                            if (result == 0)
                            {
                                result = h1._id.CompareTo(h2._id);
                            }      
                        }
                    }
                }
            }

            return result;
        }
    }


};
