/*
 * Holds the lifecycle state shared by every UI page of a stage. Init and Uninit track setup, and
 * Activate and Deactivate track visibility and Esc handling. A queued next-page name is read by
 * the owning stage each frame. The stage calls Init only when the page is not yet initialised, and
 * subclasses override the empty hooks for events, clicks, closing and showing or hiding.
 */
using System;
using UnityEngine;

public abstract class BasePage
{
    bool _isActive;
    public bool _isInit;
    /// <summary>
    /// Empty means no page change is requested; the owning stage polls it through GetNextPageName
    /// and switches pages as soon as it is non-empty.
    /// </summary>
    string _nextPageName = string.Empty;
    bool _availableEsc = true;

    protected BasePage()
    {
    }

    public abstract string GetPageName();

    public bool AvailableEsc
    {
        set
        {
            this._availableEsc = value;
        }
        get
        {
            return this._availableEsc;
        }
    }

    public virtual void Init()
    {
        _isInit = true;
    }

    public virtual void Uninit()
    {
        _isActive = false;
        this._isInit = false;
    }

    public bool IsActive()
    {
        return _isActive;
    }
    public bool IsInit() { return _isInit; }

    public virtual void Activate()
    {
        this._isActive = true;
        this._availableEsc = true;

        // Keeps a rolling history of page names: once it holds 11 entries, the oldest is dropped
        // before each add, so it never grows past 11.
        if (Util._pageChangeList.Count > 10)
        {
            Util._pageChangeList.RemoveAt(0);
        }
        Util._pageChangeList.Add(this.GetPageName());
        // A page must not be activated with a switch still pending; Deactivate clears the name, so
        // a page that is reactivated passes this check.
        Util.Assert(_nextPageName.Length == 0);
    }

    public virtual void Deactivate()
    {
        _isActive = false;
        this._availableEsc = false;

        _nextPageName = string.Empty;
    }

    public virtual void Update()
    {

        if (_isActive == false)
            return;
    }

    public virtual void LateUpdate()
    {
    }

    /// <summary>
    /// With no previous page recorded, or no page in the history to restore, this only queues the
    /// name for the stage. Otherwise it ignores nextPageName and restores the last recorded page
    /// directly.
    /// </summary>
    public void SetNextPage(string nextPageName)
    {
        if (UiUtil.PreviousPage == null || Pj1._gameMgr._stageMgr._curStage._prePage == null)
        {
            Util.Assert(_nextPageName.Length == 0);
            _nextPageName = nextPageName;
        }
        else
        {
            Pj1._dailyQuestMgr.GetDailyQuestUi()._previousPageChange = true;
            // SetCurPage bypasses the _curPage setter, so going back does not push the current
            // page onto the history; the entry just restored is then popped with
            // RemoveLastPrePage.
            Pj1._gameMgr._stageMgr._curStage.SetCurPage(Pj1._gameMgr._stageMgr._curStage._prePage);
            Pj1._gameMgr._stageMgr._curStage.RemoveLastPrePage();
            if (Pj1._gameMgr._stageMgr._curStage._curPage._isInit == false)
            {
                Pj1._gameMgr._stageMgr._curStage._curPage.Init();
            }
            Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
            UiUtil.PreviousPage.SetActive(true);
            UiUtil.PreviousPage = null;
        }
    }

    public virtual String GetNextPageName()
    {
        return _nextPageName;
    }

    public virtual bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        return false;
    }

    public virtual void OnClick(GameObject uiObj)
    {
    }

    public virtual void Close()
    {
    }

    public virtual void Hide()
    {
    }

    public virtual void Appear()
    {
    }
}
