/*
 * Builds and maintains a row of event banners. Active clears the row and refills numbered slots
 * Slot_0, Slot_1 and so on in a fixed order: running time events, the Aira sale, the Gechild sale,
 * then one marker bonus banner. Each icon's index equals its list position, which OnClickIcon
 * relies on. Update and the LimitedSaleBuyStep3Output game event rebuild the row with the saved
 * view and marker setting when a banner expires or a sale ends, and ResetIcon replaces a single
 * sale banner. Clicks arrive through the handler registered in Init and are ignored unless the
 * current page is CampMainPage.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventIconPage
{ 
	public enum MarkerBonus
	{
		None = 0,
		MarkerBonus_Silver = 1,
		MarkerBonus_Exp = 2
	}
	
	public enum View
	{
		All = 0,
		Aira,
		Gechild,
		Time_Silver,
		Time_Exp,
		Time_Food,
		Time_PVP,
		Time_Wanted
	}
	
	List<EventIcon> _eventIconList = new List<EventIcon>();

	/// <summary>
	/// These remember the last Active arguments, so rebuilds from Update, ResetIcon and OnGameEvent
	/// apply the same filter.
	/// </summary>
	View _view = View.All;
	MarkerBonus _markerBonusView = MarkerBonus.None;
    
    /// <summary>
    /// While true, OnClickIcon ignores banner clicks.
    /// </summary>
    public bool _isLock = false;

    GameObject _pageGo;
    PopupTimeEvent _popupTimeEvent;
    PopupLimitedSale _popupLimitedSale;
    
	public bool IsPopupActive()
	{
		// Only the limited sale popup counts here; the time event popup is not checked.
		if (_popupLimitedSale == null)
			return false;
		return _popupLimitedSale.IsActive();
	}

    public void Init()
    {
        // Uninit unregisters both handlers by passing this same instance.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
		
        // UI Page
        _pageGo = Util.AddUiPage(20, "UiPage/UiEvent/UI_Event_Button", true, true, true, true);
        _pageGo.SetActive(true);
		
		// 이벤트 발생 팝업을 해당 UI 페이지가 가지고 있어서 최초 로드 시 생성해둔다.
        _popupTimeEvent = new PopupTimeEvent();
        _popupTimeEvent.Init(_pageGo.transform.Find("Anchor/Menu/UI_EventDescriptionPopup").gameObject);
		
        _popupLimitedSale = new PopupLimitedSale();
        _popupLimitedSale.Init();
    }

    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);
        
		// Deactive runs before the popups and page are released, because it destroys banner
		// objects that live under the page.
		Deactive();

        if (_popupLimitedSale != null)
        {
            _popupLimitedSale.Uninit();
            _popupLimitedSale = null;
        }
        
        if (_popupTimeEvent != null)
        {
            _popupTimeEvent.Uninit();
            _popupTimeEvent = null;
        }

        if (_pageGo != null)
        {
            Object.Destroy(_pageGo);
            _pageGo = null;
        }
    }
     
    public void ResetIcon(int layer, View view)
    {
		// Only Aira and Gechild are handled; any other view leaves the row unchanged.
		if (view == View.Aira)
		{
			// Clear Aira Bn Icon.
			for (int i = 0; i < _eventIconList.Count; i++)
			{
				var airaEvent = _eventIconList[i] as AiraEventIcon;
				if (airaEvent != null)
				{
					airaEvent.Uninit();
					// Removing an entry does not re-index the remaining icons, so the whole bar is
					// rebuilt when the removed banner was not the last one.
					_eventIconList.Remove(_eventIconList[i]);
					if (i < _eventIconList.Count)
					{
						Active(_pageGo.layer, _view, _markerBonusView);
						return;
					}
					break;
				}
			}

			// Insert New Aira Icon
            if (GameData._limitedSaleData.IsAvailable())
            {
                // The new banner takes the next free slot; for example, with two icons it goes to
                // Slot_2 and gets index 2.
                string name = "Anchor/Menu/Slot_" + _eventIconList.Count;
				GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Aira", typeof(GameObject)) as GameObject;
                GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
                AiraEventIcon icon = new AiraEventIcon();
                icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
                icon.Active(_popupLimitedSale);
                _eventIconList.Add(icon);
            }
		}
		
		// The Gechild banner uses the same replace-or-append steps as Aira, with its own sale
		// data.
		if (view == View.Gechild)
		{
			// Clear Gechild Bn Icon.
			for (int i = 0; i < _eventIconList.Count; i++)
			{	
				var gechildEvent = _eventIconList[i] as GechardEventIcon;
				if (gechildEvent != null)
				{
					gechildEvent.Uninit();
					_eventIconList.Remove(_eventIconList[i]);
					if (i < _eventIconList.Count)
					{
						Active(_pageGo.layer, _view, _markerBonusView);
						return;
					}
					break;
				}
			}

			// Insert New Gechild Icon
            if (GameData._limitedSaleDataGechard.IsAvailable())
            {
                string name = "Anchor/Menu/Slot_" + _eventIconList.Count;
				GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Gechild", typeof(GameObject)) as GameObject;
                GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
                GechardEventIcon icon = new GechardEventIcon();
                icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
                icon.Active(_popupLimitedSale);
                _eventIconList.Add(icon);
            }
		}
	}

    public void Active(int layer, View view = View.All, MarkerBonus markerBonusView = MarkerBonus.None)
    {
        // Every call rebuilds the row from scratch, so existing banners are destroyed first.
        Deactive();

        _view = view;
        _markerBonusView = markerBonusView;

        NGUITools.SetLayer(_pageGo, layer);
        // The time event popup sits one layer above the banners.
        _popupTimeEvent.SetLayer(layer + 1);

		// insert timeEvent icon
        for (int i = 0; i < GameData._eventData.Count; i++)
        {
            // The slot comes from the current icon count, so skipped events leave no gap between
            // banners.
            string name = "Anchor/Menu/Slot_" + _eventIconList.Count;

            EventData.Event eventData = GameData._eventData.GetEvent(i);
            if(eventData.IsStart == true && eventData.IsEnd == false)
			{
	            // Only started, unfinished events reach here. Of the Time_* views only Time_Silver
	            // and Time_Exp filter; Time_Food, Time_PVP and Time_Wanted match no time event.
	            if (_view == View.All
				||	(_view == View.Time_Silver && eventData.IsSilver)
				||	(_view == View.Time_Exp && eventData.IsExp))
				{
        			GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Time", typeof(GameObject)) as GameObject;
		            GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
		            TimeEventIcon icon = new TimeEventIcon();
		            icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
		            _eventIconList.Add(icon);
		            // SetData comes before Draw, which reads the event flags.
		            icon.SetData(eventData);
		            icon.Draw();
				}
			}
        }
		
		// insert limitedSale icon
		if (_view == View.All || _view == View.Aira)
		{
            if (GameData._limitedSaleData.IsAvailable())
            {
                string name = "Anchor/Menu/Slot_" + _eventIconList.Count;
				GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Aira", typeof(GameObject)) as GameObject;
                GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
                AiraEventIcon icon = new AiraEventIcon();
                icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
                icon.Active(_popupLimitedSale);
                _eventIconList.Add(icon);
            }
		}
		
		if (_view == View.All || _view == View.Gechild)
		{
	        if (GameData._limitedSaleDataGechard.IsAvailable())
	        {
	            string name = "Anchor/Menu/Slot_" + _eventIconList.Count;
	            GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Gechild", typeof(GameObject)) as GameObject;
	            GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
	            GechardEventIcon icon = new GechardEventIcon();
	            icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
	            icon.Active(_popupLimitedSale);
	            _eventIconList.Add(icon);
            }
		}

		// inset markerBonus Icon
		if (_markerBonusView != MarkerBonus.None)
		{
            UserData.Marker marker = GameData._userData.GetActiveMarker();
            // Rates come from the db_marker table row for the active marker's code. With no active
            // marker both are 0, and no banner is added.
            int silverR = marker == null ? 0 : TableData.GetInt("db_marker", marker._code.ToString(), "silver_r");
            int expR = marker == null ? 0 : TableData.GetInt("db_marker", marker._code.ToString(), "exp_r");

			// A fresh event object carries only the selected rate, so TimeEventIcon's badge
			// drawing can be reused.
			EventData.Event evtData = new EventData.Event();

			// A banner appears only when the requested bonus type has a positive rate;
			// MarkerBonus_Exp with expR 0 shows nothing even if silverR is positive.
			if (_markerBonusView == MarkerBonus.MarkerBonus_Exp && expR > 0)
			{
				evtData.exp_rate = expR;

	            string name = "Anchor/Menu/Slot_" + _eventIconList.Count;
				GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Time", typeof(GameObject)) as GameObject;
	            GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
	            MarkerBonusIcon icon = new MarkerBonusIcon();
	            icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
	            _eventIconList.Add(icon);
	            icon.SetData(evtData);
	            icon.Draw();
			}
			else if (_markerBonusView == MarkerBonus.MarkerBonus_Silver && silverR > 0)
			{
				evtData.silver_rate = silverR;

	            string name = "Anchor/Menu/Slot_" + _eventIconList.Count;
				GameObject clone = ResourcesBundle.Load("UiPage/UiEvent/Bn_Event_Time", typeof(GameObject)) as GameObject;
	            GameObject itemObj = Util.AddChild(_pageGo.transform.Find(name).gameObject, clone);
	            MarkerBonusIcon icon = new MarkerBonusIcon();
	            icon.Init(_eventIconList.Count, itemObj, OnClickIcon);
	            _eventIconList.Add(icon);
	            icon.SetData(evtData);
	            icon.Draw();
			}
		}
    }

    public void Deactive()
    {
 		// Each icon destroys its own object before the list is emptied.
 		for (int i = 0; i < _eventIconList.Count; i++)
			_eventIconList[i].Uninit();
		_eventIconList.Clear();
    }
	
	public void Update()
	{
		bool needReAgn = false;
		// Banners are checked in list order, and the scan stops at the first reason to rebuild.
		for (int i = 0; i < _eventIconList.Count; i++)
		{
			// MarkerBonusIcon derives from TimeEventIcon but holds a made-up event, so the scan
			// stops there instead of testing its IsEnd; Active adds marker banners after the
			// others.
			if (_eventIconList[i] as MarkerBonusIcon != null)
				break;
			
            TimeEventIcon timeEvent = _eventIconList[i] as TimeEventIcon;
			if (timeEvent != null)
			{
                if(timeEvent.Event.IsEnd == true)
				{
					needReAgn = true;
					break;
				}
			}
			else
			{
				var airaEvent = _eventIconList[i] as AiraEventIcon;
				if(airaEvent != null)
				{
					airaEvent.Update();
					if(GameData._limitedSaleData.IsAvailable() == false)
					{
						needReAgn = true;
						break;
					}
				}

				var gechildEvent = _eventIconList[i] as GechardEventIcon;
				if(gechildEvent != null)
				{
					gechildEvent.Update();
					// The Gechild banner is kept while the limited sale popup is open, even after
					// its sale ends; the popup state is read through Pj1._eventIconPage.
					if(GameData._limitedSaleDataGechard.IsAvailable() == false && Pj1._eventIconPage.IsPopupActive() == false)
					{					
						needReAgn = true;
						break;
					}
				}
			}
		}

		if (needReAgn)
		{
			Deactive();
			// The saved view and marker setting are reused, so the rebuilt row keeps the same
			// filter.
			Active(_pageGo.layer, _view, _markerBonusView);
		}
	}
	
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool ret = false;

        switch (gameEvent)
        {
            case Pj1.GameEvent.UnixTimeSecPass:
                // The time event popup refreshes on each UnixTimeSecPass; this case still returns
                // false.
                if (_popupTimeEvent != null)
                    _popupTimeEvent.UpdateTime();
                break;

            case Pj1.GameEvent.LimitedSaleBuyStep3Output:
            {
                // Only the first Aira banner is handled. A still-available sale refreshes the
                // banner against the popup, while an ended sale closes the popup and rebuilds the
                // row without it. The event is reported as handled even with no Aira banner.
                for (int i = 0; i < _eventIconList.Count; i++)
                {
                    AiraEventIcon icon = _eventIconList[i] as AiraEventIcon;
                    if (icon != null)
                    {
                        if(GameData._limitedSaleData.IsAvailable())
                        {
                            icon.Active(_popupLimitedSale);
                        }
                        else
                        {
                            _popupLimitedSale.Deactive();
                            icon.Uninit();
                            _eventIconList.Remove(icon);
                            // Active replaces _eventIconList, so the loop must stop right after,
                            // which the break below does.
                            Active(_pageGo.layer, _view, _markerBonusView);
                        }
                        break;
                    }
                }

                ret = true;
                break;
            }
        }

        return ret;
    }

    public void OnClick(GameObject uiObj)
    {
        // A null link anywhere in the stage chain, or a different page name, drops the click.
        if (Pj1._gameMgr._stageMgr == null ||
            Pj1._gameMgr._stageMgr._curStage == null ||
            Pj1._gameMgr._stageMgr._curStage._curPage == null ||
            Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName() != "CampMainPage")
            return;

        if (_popupLimitedSale != null)
            _popupLimitedSale.OnClick(uiObj);

        // Each banner compares uiObj with its own object, so only the clicked banner calls
        // OnClickIcon.
        for (int i = 0; i < _eventIconList.Count; i++)
            _eventIconList[i].OnClick(uiObj);

        switch (uiObj.name)
        {
	        // OkButton closes only the time event popup, and only while it is open.
	        case "OkButton":
				if(_popupTimeEvent.IsActive())
				{
                    // 이벤트 확인
                    _popupTimeEvent.Deactive();
				}
	            break;
        }
    }

    void OnClickIcon(int index)
    {
        if (_isLock)
            return;
		
        // A MarkerBonusIcon also casts to TimeEventIcon, so marker banners open the time event
        // popup with their made-up event.
        TimeEventIcon eventIcon = _eventIconList[index] as TimeEventIcon;
		AiraEventIcon airaIcon = _eventIconList[index] as AiraEventIcon;
		GechardEventIcon gechardIcon = _eventIconList[index] as GechardEventIcon;
		
		if (eventIcon != null)
			_popupTimeEvent.Active(eventIcon.Event);
		
		// Aira and Gechild banners share one limited sale popup, which is given the clicked icon.
		if (airaIcon != null)
			_popupLimitedSale.Active(airaIcon);
		
		if (gechardIcon != null)
			_popupLimitedSale.Active(gechardIcon);
	}
}
