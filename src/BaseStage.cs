/*
 * Runs one game stage as a set of named pages, one of which is current. Each frame Update asks the
 * current page for a requested next page, swaps to it from _pageTable and then updates it. Every
 * assignment through the _curPage setter pushes the outgoing page onto prePageList, which
 * BasePage.SetNextPage pops to go back. A stage change is only queued here through SetNextStage
 * and read back through GetNextStage and GetNextPage. Deactivate shuts the current page,
 * uninitialises every page and empties the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public abstract class BaseStage
{
    public enum Type
    {
        Invalid = 0,
        Intro,
        Camp,
        World,
        Dungeon,
    };

    bool _isActive;
    Type _nextStageType;
    string _nextPageName = string.Empty;

    /// <summary>
    /// Keyed by page name; a requested next page must already be a key here, otherwise the assert
    /// in Update fires.
    /// </summary>
    public Hashtable _pageTable = new Hashtable();
    public List<BasePage> prePageList = new List<BasePage>();
    public BasePage curPage;

    protected BaseStage()
    {
    }

    public abstract Type GetStageType();
    
    public BasePage _curPage
    {
        // Pushes the old value even when it is null, so the first page set after activation leaves
        // a null entry at the bottom of the history.
        set
        {
            prePageList.Add(this.curPage);
            this.curPage = value;
        }
        get
        {
            return this.curPage;
        }
    }
    
    /// <summary>
    /// Replaces the current page without touching prePageList, which lets a return to the previous
    /// page avoid growing the history.
    /// </summary>
    public void SetCurPage(BasePage p)
    {
        this.curPage = p;
    }

    public BasePage _prePage
    {
        get
        {
            BasePage result = null;
            if(prePageList.Count > 0)
            {
                result = prePageList[prePageList.Count - 1];
            }
            return result;
        }
    }
    
    public void RemoveLastPrePage()
    {
        if(prePageList.Count > 0)
        {
            prePageList.RemoveAt(prePageList.Count - 1);
        }
    }

    public void ClearPreviousPage()
    {
        prePageList.Clear();
    }

    public virtual void Init()
    {
        _isActive = false;
    }

    public virtual void Uninit()
    {
        _isActive = false;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public virtual void SetActive(bool act)
    {
        _isActive = act;
    }

    public virtual void Activate()
    {
        Util.Assert(_nextStageType == Type.Invalid);
        Util.Assert(_curPage == null);

        // A new stage starts with an empty page history; the stage history keeps at most six
        // names, dropping the oldest before each add once it holds six.
        Util._pageChangeList.Clear();
        if (Util._stageChangeList.Count > 5)
        {
            Util._stageChangeList.RemoveAt(0);
        }
        Util._stageChangeList.Add(this.GetStageType().ToString());
        
        _isActive = true;
    }

    public virtual void Deactivate()
    {
        _isActive = false;

        _nextStageType = Type.Invalid;

        if (_curPage != null)
        {
            _curPage.Deactivate();
            // Goes through the setter, so the deactivated page is pushed onto prePageList, and
            // that list is not cleared here.
            _curPage = null;
        }

        foreach (BasePage page in _pageTable.Values)
        {
            page.Uninit();
        }

        _pageTable.Clear();
    }

    public virtual void Update()
    {
        if (_curPage != null)
        {
            string nextPageName = _curPage.GetNextPageName();
            if (nextPageName.Length > 0)
            {
                Util.Assert(_pageTable.ContainsKey(nextPageName));
                if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.GetTutorialUi() != null)
                {
                    Pj1._tutorialMgr.GetTutorialUi().ClearTipBtn();
                }
                _curPage.Deactivate();

                CommonItem.ClearCommonItemIndex();

                // Memory handling depends on the transition: leaving BookPage calls DirectClear,
                // while any other move calls ChangePage unless the target is CampMainPage.
                if(_curPage.GetPageName() == "BookPage")
                {
                    PageMemoryReflash.DirectClear();
                }
                else if (nextPageName != "CampMainPage")
                {
                    PageMemoryReflash.ChangePage();
                }
                // The setter records the page being left; the new page is initialised lazily on
                // first use, activated, and then updated in this same frame below.
                _curPage = _pageTable[nextPageName] as BasePage;
                if (_curPage._isInit == false)
                {
                    _curPage.Init();
                }
                _curPage.Activate();
            }

            _curPage.Update();
        }
    }

    public virtual void LateUpdate()
    {
        if (_curPage != null)
        {
            _curPage.LateUpdate();
        }
    }

    public void SetNextStage(Type nextStageType, string page)
    {
        if (nextStageType == Type.Camp)
        {
            CampMainPage._popupPromotionShow = true;
        }
        // Only one stage change may be pending at a time; Deactivate resets it to Invalid.
        Util.Assert(_nextStageType == Type.Invalid);
        _nextStageType = nextStageType;
        _nextPageName = page;

        if (Pj1._loadingWindow.IsLoadingStage(_nextStageType))
        {
            Pj1._loadingWindow.PreActivate();
        }
    }

    public virtual Type GetNextStage()
    {
        return _nextStageType;
    }

    public string GetNextPage()
    {
        return _nextPageName;
    }

    public virtual bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool result = false;

        if (_curPage != null)
        {
            result = _curPage.OnGameEvent(gameEvent, eventData);
        }

        return result;
    }

    public virtual void OnClick(GameObject uiObj)
    {
        if (_curPage != null)
        {
            _curPage.OnClick(uiObj);
        }
    }

    public void AllPageClose()
    {
        // Deactivates every initialised, active page but leaves curPage and the history unchanged.
        foreach (BasePage page in _pageTable.Values)
        {
            if (page._isInit && page.IsActive())
            {
                page.Deactivate();
            }
        }
    }
}
