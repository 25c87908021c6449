/*
 * Runs the dispatch screen: a scrollable map of monster slots, with ids 1 to 16 expected, rebuilt
 * from the server's dispatch_list XML reply, with prepare, battle and result popups over it.
 * Activate sends the list request. The DispatchListOutput event stores the reply, and
 * ResetDispatchList turns it into DispatchSlot entries, cloud placement and timers. The
 * UnixTimeSecPass event counts those timers down and asks for a new list when one is overdue.
 * PageState, set through SetPageState, decides what Update and OnClick do, and _popupCount lets
 * nested popups hide and restore the map controls just once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static HeroData;
// using DebugTag;
using System.Xml;
// using DragonInfo;
using static ItemData.Item;
// using MonsterV2;
// using MapData;

public class DispatchPage : BasePage
{
	/// <summary>
	/// Overdue threshold in seconds: a request goes out only once a deadline is more than 3 seconds
	/// past. For example, complete time 1000 and now 1004 gives -4, which is below -3 and sends it;
	/// at 1003 the -3 is still shown as time left.
	/// </summary>
	public const int kCsTimeSyncDelaySec = -3;
	/// <summary>
	/// OnClick matches clicked objects by this name; the object's parent must be named Slot_N so
	/// the slot id can be parsed from it.
	/// </summary>
	public const string kMapMonsterGoName = "Monster";

	public GameObject _pageGo;

	/// <summary>
	/// Refresh button; its Label_Time and Label_Cost children show the countdown and the gold cost,
	/// and it is hidden while a popup is open.
	/// </summary>
	Transform _listRefreshInfoTr;
	bool _dispatchMap2DepthAdd = true;
	UIPanel _mapPanel;
	/// <summary>
	/// Width of the map background sprite, read once in Create and used by Update to limit
	/// horizontal scrolling.
	/// </summary>
	float _mapWidth;
	float _prevMapPanelClipRangeX;

	/// <summary>
	/// Unix time of the next list refresh, taken from the next_refresh_time attribute of the reply.
	/// </summary>
	long _nextRefreshTime;
	/// <summary>
	/// Slots keyed by slot id. Entries are added as ids appear in a reply and are cleared, not
	/// removed, when they drop out, so a previously seen id stays a valid key until Deactivate
	/// empties the dictionary.
	/// </summary>
	public Dictionary<uint, DispatchSlot> _slotDict = new Dictionary<uint, DispatchSlot>();

	/// <summary>
	/// Pending-request flags. The list flag is set in SendDispatchListProtocol and cleared when
	/// DispatchListOutput arrives; while any of these is true no new list request is sent.
	/// </summary>
	public bool _waiting_dispatch_list_output;
	public bool _waiting_dispatch_complete_output;
	public bool _waiting_dispatch_giveup_output;
	public bool _waiting_dispatch_reduce_time_output;
	public bool _waiting_dispatch_start_output;

	/// <summary>
	/// Number of open popups; only the changes from 0 to 1 and from 1 to 0 alter what the map
	/// shows.
	/// </summary>
	int _popupCount;

	public HeroNaviPage _heroNaviPage;
	public DispatchInfoFrame _dispatchInfoFrame;
	public DispatchPreparePopup _dispatchPreparePopup;
	public DispatchBattlePopup _dispatchBattlePopup;
	public DispatchResultPopup _dispatchResultPopup;


	public enum PageState
	{
		Map,
		PreparePopup,
		BattlePopup,
		Map_ResultPopupPreShow,
		ResultPopup,
		Map_ResultPopupPostShow
	}
	public PageState _pageState;
	/// <summary>
	/// Time.time of the last state change, used for the 1.5 second wait before the result popup.
	/// </summary>
	float _pageStateSetTime;
	/// <summary>
	/// Last time an idle monster animation played; restarted on entering Map, PreparePopup or
	/// BattlePopup.
	/// </summary>
	float _monsterSwagTime;


	/// <summary>
	/// Time.time at which the post-result state ends; -1 means the list reply has not arrived yet
	/// and Update keeps waiting.
	/// </summary>
	float _Map_ResultPopupPostShow_endTime = -1;
	/// <summary>
	/// Slot that the current popup or clear sequence refers to; 0 when the state was set without a
	/// slot.
	/// </summary>
	uint _popupDispatchSlotId;

	/// <summary>
	/// Last dispatch list reply, kept until ResetDispatchList consumes it and sets it back to null.
	/// </summary>
	XmlDocument _dispatchListOutputDoc;


	public override string GetPageName()
	{
		return "DispatchPage";
	}

	public override void Init()
	{
	}

	/// <summary>
	/// Builds the page object and its helpers, returning early when already initialised, and leaves
	/// the page hidden until the first list reply arrives. The HeroNaviPage is created after the
	/// prepare popup because it takes that popup's hero controller callback.
	/// </summary>
	public void Create()
	{
		if( _isInit == true ) {
			return;
		}

		base.Init();

		_waiting_dispatch_list_output = false;
		_waiting_dispatch_complete_output = false;
		_waiting_dispatch_giveup_output = false;
		_waiting_dispatch_reduce_time_output = false;
		_waiting_dispatch_start_output = false;

		_pageGo = Util.AddUiPage("UiPage/UI_Dispatch", true, true, true, true);
		// Lift the page to at least layer 14; a page on layer 11, for example, is shifted by 3.
		if( _pageGo.layer < 14 ) {
			int layerOffset = 14 - _pageGo.layer;
			Util.RaiseLayer(_pageGo.transform, layerOffset);
		}
		_pageGo.transform.Find("Anchor/Map/MonsterSample").gameObject.SetActive(false);
		_pageGo.SetActive(false);

		_listRefreshInfoTr = _pageGo.transform.Find("Anchor/Bn_RefreshMonsterList");

		_dispatchInfoFrame = new DispatchInfoFrame();
		_dispatchInfoFrame.Init(this);

		_dispatchPreparePopup = new DispatchPreparePopup();
		_dispatchPreparePopup.Init(this);

		_heroNaviPage = new HeroNaviPage();
		_heroNaviPage.Init(_dispatchPreparePopup._dispatchPrepareHeroController.OnNaviHeroSelection, UiUtil.LayerName.UI_1_2);
		
		_mapPanel = _pageGo.transform.Find("Anchor/Map").GetComponent<UIPanel>();
		_mapWidth = _pageGo.transform.Find("Anchor/Map/Sprite_Map/Sprite_Bg").GetComponent<UISprite>().width;

		_dispatchBattlePopup = new DispatchBattlePopup();
		_dispatchBattlePopup.Init(this);

		_dispatchResultPopup = new DispatchResultPopup();
		_dispatchResultPopup.Init(this);
	}

	public override void Uninit()
	{
		DeleteObject();
	}

	/// <summary>
	/// Releases every helper and destroys the page object; returns early if the page was never
	/// initialised.
	/// </summary>
	public void DeleteObject()
	{
		if( _isInit == false ) {
			return;
		}

		base.Uninit();

		_mapPanel = null;

		if( _dispatchInfoFrame != null ) {
			_dispatchInfoFrame.Uninit();
			_dispatchInfoFrame = null;
		}

		if( _dispatchPreparePopup != null ) {
			_dispatchPreparePopup.Uninit();
			_dispatchPreparePopup = null;
		}

		if( _heroNaviPage != null ) {
			_heroNaviPage.Uninit();
			_heroNaviPage = null;
		}

		if( _dispatchBattlePopup != null ) {
			_dispatchBattlePopup.Uninit();
			_dispatchBattlePopup = null;
		}

		if( _dispatchResultPopup != null ) {
			_dispatchResultPopup.Uninit();
			_dispatchResultPopup = null;
		}

		_listRefreshInfoTr = null;
		UnityEngine.Object.DestroyImmediate(_pageGo);
		_pageGo = null;
	}

	/// <summary>
	/// Enters Map state, hides any leftover Popup_ children, resets _popupCount and sends the list
	/// request; the map itself becomes visible in ResetDispatchList once the reply arrives.
	/// </summary>
	public override void Activate()
	{
		if( _isInit == false ) {
			Init();
		}

		Create();
		base.Activate();

		SetPageState(PageState.Map);

		_dispatchInfoFrame._dispatchInfoPopupTr.gameObject.SetActive(false);

		// Hide popups. Clear up just in case.
		Transform anchor = _pageGo.transform.Find("Anchor");
		for( int i = 0 ; i < anchor.childCount ; i++ ) {
			Transform tr = anchor.GetChild(i);
			if( tr.gameObject.name.StartsWith("Popup_") == true ) {
				tr.gameObject.SetActive(false);
			}
		}
		_popupCount = 0;

		_listRefreshInfoTr.Find("Label_Cost").GetComponent<UILabel>().text = GameData._gambleData._dispatchRefreshGold.ToString();

		SendDispatchListProtocol();
		// ResetBottomHeroList is passed as the callback that receives a filter id.
		_heroNaviPage.Activate(HeroNaviPage.GetFilterDataList(), 0u.ToString(), ResetBottomHeroList);

		CommonUi._topUiOfCampPage.Active(_pageGo.layer + 1, TextMacro.TextUI.Text_파견);

		if( _isInit == false ) {
			Util.FadeOut();
		}
	}
	
	/// <summary>
	/// Clears and drops every slot, hides the page and ends with Uninit, which destroys the page
	/// object, so a later Activate depends on Create building it again.
	/// </summary>
	public override void Deactivate()
	{
		base.Deactivate();

		foreach( DispatchSlot slot in _slotDict.Values ) {
			slot.Clear();
		}
		_slotDict.Clear();

		_pageGo.SetActive(false);
		_heroNaviPage.Deactivate();

		CommonUi._topUiOfCampPage.Deactive();
		Uninit();
	}


	/// <summary>
	/// Records the state and its start time. The slot id defaults to 0, so callers that omit it
	/// also reset _popupDispatchSlotId.
	/// </summary>
	void SetPageState(PageState newPageState, uint popupDispatchSlotId = 0)
	{
		_pageState = newPageState;
		_pageStateSetTime = Time.time;

		if( PageState.Map == newPageState ||
			PageState.PreparePopup == newPageState ||
			PageState.BattlePopup == newPageState
		){
			_monsterSwagTime = Time.time;
		}

		_popupDispatchSlotId = popupDispatchSlotId;

		// This indexes _slotDict directly, so the id must already be a key; the clear effect
		// started here is what Update waits 1.5 seconds on.
		if( PageState.Map_ResultPopupPreShow == newPageState ) {
			var slot = _slotDict[_popupDispatchSlotId];
			slot._monsterGo.transform.Find("State_Clear").gameObject.SetActive(false);
			slot._monsterGo.transform.Find("State_Battle").gameObject.SetActive(false);
			Ani.Stop(slot._monsterSpineModelGo.GetComponent<SkeletonAnimation>());
			slot.PlayEffect("Effect/Dispatch_Clear");
		}
	}


	public override void Update()
	{
		base.Update();
		
		// OpenDispatchResultPopup moves the state to ResultPopup, so this branch fires once per
		// clear.
		if( PageState.Map_ResultPopupPreShow == _pageState ) {
			if( (Time.time - _pageStateSetTime) > 1.5f ) {
				if( _slotDict.ContainsKey(_popupDispatchSlotId) && _slotDict[_popupDispatchSlotId] != null ) {
					_slotDict[_popupDispatchSlotId].ClearEffectGo();
				}
				OpenDispatchResultPopup();
			}
		}
		else if( PageState.Map_ResultPopupPostShow == _pageState ) {    // ResultPopup에서 넘어와서 다시 맵을 가리키는 상태.
			// -1 means CloseDispatchResultPopup is still waiting for the list reply. OnGameEvent
			// sets the end time from the slot's animation length and leaves the reply stored, and
			// ResetDispatchList applies it here.
			if( -1f != _Map_ResultPopupPostShow_endTime && Time.time >= _Map_ResultPopupPostShow_endTime ) {
				if( _slotDict.ContainsKey(_popupDispatchSlotId) && _slotDict[_popupDispatchSlotId] != null ) {
					_slotDict[_popupDispatchSlotId].ClearEffectGo();
				}
				ResetDispatchList();
				SetPageState(PageState.Map);
			}
		}
		else {
			// Adjust map panel scroll limit.
			float scrollLimit = _mapWidth - 1280;
			if( _mapPanel != null ) {
				// With a 2000-wide map the limit is 720: a clip x of 800 is pulled back to 720 and
				// the panel's local x set to -720, keeping clip and position in step.
				if( _mapPanel.clipRange.x > scrollLimit ) {
					Util.Assert(scrollLimit > 0, string.Empty);
					Vector4 clipRange = _mapPanel.clipRange;
					clipRange.x = scrollLimit;
					_mapPanel.clipRange = clipRange;

					Vector3 pos = _mapPanel.gameObject.transform.localPosition;
					pos.x = -scrollLimit;
					_mapPanel.gameObject.transform.localPosition = pos;
				}
			}
		}

		if( _heroNaviPage != null ) {
			_heroNaviPage.Update();
		}
		
		if( _dispatchBattlePopup != null ) {
			_dispatchBattlePopup.Update();
		}
		
		if( _dispatchResultPopup != null ) {
			_dispatchResultPopup.Update();
		}

		// Every 3 seconds in the interactive states one monster plays a short animation: a random
		// Standby or Dispatch slot on the map, or the info frame's monster while a prepare or
		// battle popup is open.
		switch(_pageState) {
		case PageState.Map:
		case PageState.PreparePopup:
		case PageState.BattlePopup:
			if( Time.time - _monsterSwagTime > 3f ) {
				SkeletonAnimation skelAni = null;
				switch(_pageState) {
				case PageState.Map:
					var runningSlotList = new List<DispatchSlot>();
					foreach( DispatchSlot slot in _slotDict.Values ) {
						if( slot._state == DispatchSlot.State.Standby || slot._state == DispatchSlot.State.Dispatch ) {
							runningSlotList.Add(slot);
						}
					}
					if( runningSlotList.Count > 0 ) {
						int idx = Util.Random(0, runningSlotList.Count - 1);
						// The Count > idx check keeps the index in range whatever bounds
						// Util.Random uses.
						if( runningSlotList.Count > idx && runningSlotList[idx]._monsterSpineModelGo != null ) {
							skelAni = runningSlotList[idx]._monsterSpineModelGo.GetComponent<SkeletonAnimation>();
							if( skelAni != null ) {
								Swag(skelAni);
							}
						}
					}
					break;
				case PageState.PreparePopup:
				case PageState.BattlePopup:
					if( _dispatchInfoFrame._monsterSpineModelGo != null ) {
						skelAni = _dispatchInfoFrame._monsterSpineModelGo.GetComponent<SkeletonAnimation>();
						if( skelAni != null ) {
							Swag(skelAni);
						}
					}
					break;
				default:
					Util.Assert(false, string.Empty);
					break;
				}

				_monsterSwagTime = Time.time;
			}
			break;
		}
	}

	/// <summary>
	/// Plays Win or Skill depending on Util.Random(0,1), then returns to Idle.
	/// </summary>
	void Swag(SkeletonAnimation skelAni)
	{
		Ani.Play(skelAni, (Util.Random(0,1) > 0) ? "Win" : "Skill", "Idle");
	}

	/// <summary>
	/// Applies the stored list reply to the map. Each check below asserts and returns before any
	/// slot is touched, so a missing or malformed reply leaves the previous map in place.
	/// </summary>
	void ResetDispatchList()
	{
		if( _dispatchListOutputDoc == null ) {
			Util.Assert(false, "_dispatchListOutputDoc _dispatchListOutputDoc null.");
			return;
		}

		XmlNode resNode = _dispatchListOutputDoc.DocumentElement;
		if( resNode == null ) {
			Util.Assert(false, "_dispatchListOutputDoc resNode null.");
			return;
		}
		XmlNode dispatchListNode = resNode["dispatch_list"];
		if( dispatchListNode == null ) {
			Util.Assert(false, "_dispatchListOutputDoc dispatchListNode null.");
			return;
		}
		if( dispatchListNode.Attributes["next_refresh_time"] == null ) {
			Util.Assert(false, "_dispatchListOutputDoc next_refresh_time null.");
			return;
		}
		// The same hero list is handed to every slot's Reset.
		XmlNodeList hireoInSlotList = dispatchListNode.SelectNodes("./dispatch_hero_list/hero");

		_nextRefreshTime = System.Convert.ToInt64(dispatchListNode.Attributes["next_refresh_time"].Value);

		XmlNodeList slotList = dispatchListNode.SelectNodes("./slot_list/slot");
		foreach( XmlNode slotNode in slotList ) {
			uint slotId = System.Convert.ToUInt32(slotNode.Attributes["id"].Value);
			// Only checks the range; ids above 16 are asserted but never reached by the scan
			// below.
			Util.Assert(0 < slotId && slotId <= 16, string.Empty);
		}


		// 실제 어디까지 슬롯이 들어있는지 파악. ( 화면상 위치는 적당히 Slot_5와 Slot_10 중간쯤이라고 판단. )
		uint maxSlotIdWithNode = 0;
		// Ids 0 to 16 are scanned, covering every id the check above allows. Slots missing
		// from the response are cleared, but their entries stay in _slotDict.
		for( uint i = 0 ; i <= 16 ; i++ ) {
			XmlNode slotNode = dispatchListNode.SelectSingleNode(string.Format("./slot_list/slot[@id='{0}']", i));
			if( slotNode != null ) {
				// update DispatchSlot.
				if( _slotDict.ContainsKey(i) == false ) {
					_slotDict.Add(i, new DispatchSlot());
				}
				var slot = _slotDict[i];
				slot.Reset(slotNode, hireoInSlotList, _pageGo, _popupCount);
				// Standby slots do not count, so this ends as the highest id whose state is not
				// Standby, or 0 when there is none.
				if( DispatchSlot.State.Standby != slot._state ) {
					maxSlotIdWithNode = Math.Max(maxSlotIdWithNode, slot._id);
				}
			}
			else {
				// clear DispatchSlot if exist.
				if( _slotDict.ContainsKey(i) == true ) {
					_slotDict[i].Clear();
				}
			}
		}


		// 맵 이펙트 숨기기.
		int idx = 0;
		// Hide every Sprite_Cloud_N, counting up from 0 until a name is not found.
		while(true) {
			var cloud = _pageGo.transform.Find(string.Format("Anchor/Map/Sprite_Cloud_{0}", idx));
			if( cloud != null ) {
				cloud.gameObject.SetActive(false);
			}
			else {
				break;
			}
			idx++;
		}
		
		// Clouds cover the map past the last non-Standby slot. If Slot_3 is at x 400 and Slot_4 at
		// x 800, cloud 0 sits at 600 and each further cloud 500 to the right (1100, 1600, ...). No
		// cloud is shown when Slot_{max+1} does not exist.
		string maxSlotPath = string.Format("Anchor/Map/Slot_{0}", maxSlotIdWithNode+1);
		if( _pageGo.transform.Find(maxSlotPath) != null ) {
			string curMapAreaLastSlotPath = string.Format("Anchor/Map/Slot_{0}", maxSlotIdWithNode);
			float mostLeftX = _pageGo.transform.Find(curMapAreaLastSlotPath).localPosition.x;
			float mostRightX = _pageGo.transform.Find(maxSlotPath).localPosition.x;
			
			Util.Assert(mostLeftX < mostRightX, string.Empty);
			
			Vector3 cloudPos = _pageGo.transform.Find(string.Format("Anchor/Map/Sprite_Cloud_0")).localPosition;
			cloudPos.x = mostLeftX + (mostRightX - mostLeftX) / 2; // MostRightSlotX를 완전히 가릴 정도 (전체영역을) 보여줄 필요는 없으니 50% 지점에 정위치.
			
			int cloudIdx = 0;
			while( true ) {
				var cloud = _pageGo.transform.Find(string.Format("Anchor/Map/Sprite_Cloud_{0}", cloudIdx));
				if( cloud != null ) {
					cloud.gameObject.SetActive(true);

					cloud.localPosition = cloudPos;
					
					cloudPos.x += 500;  // relative to parent offset
				}
				else {
					break;
				}

				cloudIdx++;
			}
		}


		UpdateDispatchSlot();
		UpdateRefreshTime();

		// The page is first made visible here, after the first reply, with a fade-in.
		if( _pageGo.activeInHierarchy == false ) {
			_pageGo.SetActive(true);
			Util.FadeIn(1, 0.5f, 0f);
		}

		ResetBottomHeroList(_heroNaviPage.GetCurFilterId());

		// The list changed under an open prepare popup, so the popup is closed and a message box
		// shown.
		if( _dispatchPreparePopup.IsActive() == true ) {
			CloseDispatchPreparePopup();

			CommonUi._basicMsgBox.Activate(null, BasicMsgBox.Kind.Dispatch_07);
		}

		// Consumed: a later call without a new reply hits the first assert and returns.
		_dispatchListOutputDoc = null;
	}

	/// <summary>
	/// Counts down each Dispatch slot from its complete time. An overdue slot triggers a list
	/// request only in the interactive states and none during the result states. Several overdue
	/// slots still send one request, since SendDispatchListProtocol drops repeats while one is
	/// pending.
	/// </summary>
	void UpdateDispatchSlot()
	{
		long curTimeStamp = Util.GetUnixTimestampUtcNow(true);
		foreach( var slot in _slotDict.Values ) {
			switch(slot._state) {
			case DispatchSlot.State.Dispatch:
				int timeLeftToFinishSec = (int)(slot._completeTime - curTimeStamp);
				if( timeLeftToFinishSec < kCsTimeSyncDelaySec) {
					// 서버에 요청.
					switch(_pageState) {
					case PageState.Map:
					case PageState.PreparePopup:
					case PageState.BattlePopup:
						SendDispatchListProtocol();
						break;
					case PageState.Map_ResultPopupPreShow:
					case PageState.ResultPopup:
					case PageState.Map_ResultPopupPostShow:
						break;
					default:
						Util.Assert(false, string.Empty);
						break;
					}
				}
				else {
					slot.UpdateDispatchTime(timeLeftToFinishSec);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Shows the time to the next refresh and requests a new list once it is overdue by more than 3
	/// seconds. For next refresh 5000 and now 5002 the -2 sends nothing yet, and the label is given
	/// 0.
	/// </summary>
	void UpdateRefreshTime()
	{
		if( _waiting_dispatch_list_output == true ) {
			return;
		}

		long curTimeStamp = Util.GetUnixTimestampUtcNow(true);
		int refreshTimeLeft = (int)(_nextRefreshTime - curTimeStamp);

		if( refreshTimeLeft < kCsTimeSyncDelaySec) {
			// 서버에 요청.
			switch(_pageState) {
			case PageState.Map:
			case PageState.PreparePopup:
			case PageState.BattlePopup:
				SendDispatchListProtocol();
				break;
			case PageState.Map_ResultPopupPreShow:
			case PageState.ResultPopup:
			case PageState.Map_ResultPopupPostShow:
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
			}
		}
		refreshTimeLeft = Mathf.Max(refreshTimeLeft, 0);

		string refreshTimeStr = Util.GetHourMinSecStr(refreshTimeLeft);
		_listRefreshInfoTr.Find("Label_Time").GetComponent<UILabel>().text = refreshTimeStr;
	}

	/// <summary>
	/// Requests the dispatch list, passing useGold into the request input; the paid refresh passes
	/// the refresh cost and other callers 0. Nothing is sent while any complete, giveup,
	/// reduce-time, start or list request is pending.
	/// </summary>
	public void SendDispatchListProtocol(int useGold = 0)
	{
		if( _waiting_dispatch_complete_output == true || _waiting_dispatch_giveup_output == true ||
			_waiting_dispatch_reduce_time_output == true || _waiting_dispatch_start_output == true
		) {
			return;
		}

		if( _waiting_dispatch_list_output == true ) {
			return;
		}
		_waiting_dispatch_list_output = true;

		Pj1.RequestWww("dispatch_list", Protocol.DispatchList.MakeInput(useGold), true);
	}
	


	// Hero
	public void ResetBottomHeroList(string newFilterId)
	{
		// Lists heroes for the filter. While the prepare popup is open, heroes already out on
		// dispatch and those already placed in the popup are left out.
		List<uint> heroIdList = HeroNaviPage.GetFilteringHeroCodeList(newFilterId);
		if( _dispatchPreparePopup.IsActive() == true ) {
			DispatchUtil.RemoveDispatchHeroes(heroIdList, _slotDict);
			List<uint> preparingHeroCodeList = _dispatchPreparePopup._dispatchPrepareHeroController.GetPrepareHeroCodeList();
			for( int i=0; i<preparingHeroCodeList.Count; i++ ) {
				heroIdList.Remove(preparingHeroCodeList[i]);
			}
		}
		_heroNaviPage.ResetHeroList(heroIdList, true, FuncSortHandler);
		MarkDispatchHero(_heroNaviPage);
	}
	
	/// <summary>
	/// Sorts idle heroes (dispatch slot 0) first: idle h1 against busy h2 gives
	/// -(true.CompareTo(false)) = -1. Heroes in the same group compare equal.
	/// </summary>
	int FuncSortHandler(HeroData.Hero h1, HeroData.Hero h2)
	{
		int ret = 0;
		
		bool bIdle1 = (h1._dispatchSlotId == 0);
		bool bIdle2 = (h2._dispatchSlotId == 0);
		ret = -bIdle1.CompareTo(bIdle2);
		
		return ret;
	}

	/// <summary>
	/// Marks each hero in the bottom list whose dispatch slot is not 0; with
	/// disableDispatchHeroSelection it also makes those heroes unselectable. It never sets
	/// CanSelect back to true.
	/// </summary>
	public static void MarkDispatchHero(HeroNaviPage heroNaviPage, bool disableDispatchHeroSelection = false)
	{
		for(int i = 0; i < heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList.Count; i++) {
			var horItem = heroNaviPage._heroNaviScrollList._htHorScrollList._uiHeroList[i];
			uint heroCode = Convert.ToUInt32(horItem._id);
			
			bool isDispatching = false;
			if( 0 != GameData._heroData.GetHeroDataFromCode(heroCode)._dispatchSlotId ) {
				isDispatching = true;
			}

			horItem.SetDispatchMark(isDispatching);

			if( isDispatching == true && disableDispatchHeroSelection == true ) {
				horItem.CanSelect = false;
			}
		}
	}



	// Pages
	void OnPopupOpen(bool bottomHeroNaviUiActive, bool isDispatchBattlePagePopupButComplete = false)
	{
		// Only the first open hides the map monsters, the refresh and help buttons and map
		// scrolling, and applies bottomHeroNaviUiActive to the bottom hero list.
		_popupCount++;

		if( _popupCount > 1 ) {
			return;
		}

		// This case is counted but hides nothing, and OnPopupClose still balances the count later.
		if( true == isDispatchBattlePagePopupButComplete) {
			// Complete시에 강제로 녹이는 Giveup을 하니 예외처리
			Util.Assert(1 == _popupCount, string.Empty);
			return;
		}

		foreach( DispatchSlot slot in _slotDict.Values ) {
			if( slot._monsterGo != null ) {
				slot._monsterGo.SetActive(false);
			}
		}

		_heroNaviPage._pageGo.SetActive(bottomHeroNaviUiActive);
		_pageGo.transform.Find("Anchor/Map").GetComponent<UIScrollView>().enabled = false;
		_listRefreshInfoTr.gameObject.SetActive(false);
		_pageGo.transform.Find("Anchor/Bn_Help").gameObject.SetActive(false);
	}
	/// <summary>
	/// Restores what OnPopupOpen hid once the count returns to 0. Calls must pair with OnPopupOpen
	/// or the count drifts.
	/// </summary>
	void OnPopupClose()
	{
		_popupCount--;

		if( _popupCount > 0 ) {
			return;
		}

		foreach( var slot in _slotDict.Values ) {
			if( null != slot._monsterGo ) {
				slot._monsterGo.SetActive(true);
			}
		}

		_heroNaviPage._pageGo.SetActive(true);
		_pageGo.transform.Find("Anchor/Map").GetComponent<UIScrollView>().enabled = true;
		_listRefreshInfoTr.gameObject.SetActive(true);
		_pageGo.transform.Find("Anchor/Bn_Help").gameObject.SetActive(true);
	}

	/// <summary>
	/// Each open below calls OnPopupOpen and sets the state with the slot id; each close calls
	/// OnPopupClose, keeping _popupCount and PageState in step.
	/// </summary>
	void OpenDispatchPreparePopup(uint slotId)
	{
		OnPopupOpen(true);
		SetPageState(PageState.PreparePopup, slotId);

		_dispatchPreparePopup.Activate(slotId);
	}
	public void CloseDispatchPreparePopup()
	{
		OnPopupClose();
		SetPageState(PageState.Map);

		_dispatchPreparePopup.Deactivate();
	}

	void OpenDispatchBattlePage(uint slotId)
	{
		// Complete시에 강제로 녹이는 giveup을 하니 예외처리.
		bool isCompleteButGiveup = false;
		// _slotDict must contain slotId. A slot already in Complete state opens with the flag that
		// leaves the map as it is.
		if( DispatchSlot.State.Complete == _slotDict[slotId]._state ) {
			isCompleteButGiveup = true;
		}

		OnPopupOpen(true, isCompleteButGiveup);
		SetPageState(PageState.BattlePopup, slotId);

		_dispatchBattlePopup.Activate(_slotDict[slotId]);
	}

	public void CloseDispatchBattlePage(DispatchBattlePopup.CloseType closeType)
	{
		OnPopupClose();
		SetPageState(PageState.Map);

		// Read before Deactivate so the slot id is still at hand for the cases below.
		uint pendingCloseSlotId = _dispatchBattlePopup._dispatchSlot._id;
		_dispatchBattlePopup.Deactivate();

		switch(closeType) {
		case DispatchBattlePopup.CloseType.Giveup:
			SendDispatchListProtocol();    // 서버에 요청했으니 별도로 _slotDict을 변경하진 않는다.
			break;
		// A finish with full stock offers the stock clean-up box instead of the result and redraws
		// the slot.
		case DispatchBattlePopup.CloseType.Finish_FullStock:
			Util.Assert(GameData._itemData.IsFullStock(), string.Empty);
			CommonUi._basicMsgBox.Activate(OnResultMsgBox, BasicMsgBox.Kind.SystemCommon_StockCleanUp, null, "StockCleanUp");
			_slotDict[pendingCloseSlotId].RefreshStateVisual();
			break;
		// A normal finish enters PreShow, which plays the clear effect and after 1.5 seconds opens
		// the result popup.
		case DispatchBattlePopup.CloseType.Finish:
			SetPageState(PageState.Map_ResultPopupPreShow, pendingCloseSlotId);
			break;
		}
	}

	public void OpenDispatchResultPopup()
	{
		// Shows the result for _popupDispatchSlotId using the battle popup's complete output, and
		// hides the top bar until CloseDispatchResultPopup.
		OnPopupOpen(false);
		SetPageState(DispatchPage.PageState.ResultPopup, _popupDispatchSlotId);

		_dispatchResultPopup.Activate(_popupDispatchSlotId, _dispatchBattlePopup._dispatchCompleteOutputDoc);
		CommonUi._topUiOfCampPage.Deactive();
	}
	public void CloseDispatchResultPopup()
	{
		OnPopupClose();
		// The end time starts at -1 so Update waits; OnGameEvent sets it when the requested list
		// arrives.
		_Map_ResultPopupPostShow_endTime = -1;
		SetPageState(PageState.Map_ResultPopupPostShow, _popupDispatchSlotId);

		_dispatchResultPopup.Deactivate();
		CommonUi._topUiOfCampPage.Active(_pageGo.layer + 1, TextMacro.TextUI.Text_파견);

		SendDispatchListProtocol();
	}

	/// <summary>
	/// Routes message box answers by the tag passed when the box was opened; only Button02 acts.
	/// The refresh tag checks gold first and, if short, opens a not-enough-gold box tagged Buy_Gold
	/// in the second custom data, whose Button02 leads to the gold shop.
	/// </summary>
	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		if( null != customData01 && customData01.ToString() == "RefreshDispatchListUseGold" &&
			button == BasicMsgBox.Button.Button02
		) {
			if( GameData._userData._gold < GameData._gambleData._dispatchRefreshGold ) {
				CommonUi._basicMsgBox.Activate(OnResultMsgBox, BasicMsgBox.Kind.Normal_NotEnoughGold, null, null, "Buy_Gold");
			}
			else {
				SendDispatchListProtocol(GameData._gambleData._dispatchRefreshGold);
			}
		}
		else if( null != customData01 && customData01.ToString() == "StockCleanUp" &&
			button == BasicMsgBox.Button.Button02
		) {
			// Switches to the stock page, makes it current and records this page as the previous
			// one.
			StockPage2 stockPage = Pj1._gameMgr._stageMgr._curStage._pageTable["StockPage2"] as StockPage2;
			stockPage.Activate();
			Pj1._gameMgr._stageMgr._curStage._curPage = stockPage;
			
			UiUtil.PreviousPage = _pageGo;
			_heroNaviPage.Deactivate();
		}
		else if( null != customData02 && customData02.ToString() == "Buy_Gold" &&
			button == BasicMsgBox.Button.Button02
		) {
			GoToShop(ShopCashPage.Tab.Gold);
		}
	}

	public void GoToShop(ShopCashPage.Tab _tab)
	{
		// Opens the cash shop on the given tab, makes it the stage's current page and records this
		// page to return to.
		ShopCashPage shopPage = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
		shopPage._tabPage = _tab;
		shopPage.Activate();
		
		Pj1._gameMgr._stageMgr._curStage._curPage = shopPage;
		UiUtil.PreviousPage = _pageGo;
		_heroNaviPage.Deactivate();
	}

	// Events
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		bool ret = base.OnGameEvent(gameEvent, eventData);

		if( Pj1.GameEvent.DispatchListOutput == gameEvent ) {
			// Cleared first so the checks run from ResetDispatchList can send another request if
			// one is needed.
			_waiting_dispatch_list_output = false;

			_dispatchListOutputDoc = eventData as XmlDocument;
			GameData._dispatchData.RefreshDispatchData(_dispatchListOutputDoc); // GameData._dispatchData는 main 탭에서도 써야 갱신된 정보가 나오겠지요.

			// After a result popup the map is not rebuilt yet. The slot plays a LevelUp or
			// Disappear animation, and Update applies this stored reply after the returned
			// duration. A slot missing from the reply gets Disappear.
			if( PageState.Map_ResultPopupPostShow == _pageState ) {
				// 최신 DispatchInfoSlot을 가져온 후에 열어준다.
				DispatchSlot slot = _slotDict[_popupDispatchSlotId];
				XmlNode resNode = _dispatchListOutputDoc.DocumentElement;
				XmlNode slotNode = resNode.SelectSingleNode(string.Format("./dispatch_list/slot_list/slot[@id='{0}']", _popupDispatchSlotId));
				DispatchSlot.PostEvent postEvent = DispatchSlot.PostEvent.Disappear;
				if( slotNode != null ) {
					if( slotNode.Attributes["state"].Value == "2" && slotNode.Attributes["effect"].Value == "1" ) { //Idle 상태 DispatchInfoSlotUnit이고 레벨업 이었다면
						postEvent = DispatchSlot.PostEvent.LevelUp;
					}
				}
				float time = slot.OnDispatchClearPostEvent(postEvent);

				_Map_ResultPopupPostShow_endTime = Time.time + time;
			}
			else {
				// In every other state the reply is applied at once.
				ResetDispatchList();
			}
		}
		else if( Pj1.GameEvent.UnixTimeSecPass == gameEvent ) {
			// Ticks the slot timers and the refresh label.
			UpdateDispatchSlot();
			UpdateRefreshTime();
		}
		
		return ret;
	}

	public override void OnClick(GameObject uiObj)
	{
		// Clicks are ignored while the page is hidden and during the PreShow and PostShow
		// sequences.
		if( false == _pageGo.activeInHierarchy ) {
			return;
		}

		base.OnClick(uiObj);

		if( _pageState == PageState.Map_ResultPopupPreShow || _pageState == PageState.Map_ResultPopupPostShow ) {
			return;
		}

		switch(uiObj.name) {
		case "Bn_Close":
			Close();
			break;
		case "Bn_RefreshMonsterList":
			if( false == _waiting_dispatch_list_output ) {
                var refreshCostGold = GameData._gambleData._dispatchRefreshGold;

				CommonUi._basicMsgBox.Activate(OnResultMsgBox, BasicMsgBox.Kind.Dispatch_RefreshUsingGold, null, "RefreshDispatchListUseGold", null, BasicMsgBox.Icon.Gold, refreshCostGold.ToString());
			}
			break;
		case kMapMonsterGoName:
			var siblingSampleGo = uiObj.transform.parent.gameObject;
			Util.Assert(siblingSampleGo.name.StartsWith("Slot_"), string.Empty);
			// The monster's parent is Slot_N, so Slot_7 gives slot id 7.
			uint clickedDispatchSlotId = System.Convert.ToUInt32(siblingSampleGo.name.Substring("Slot_".Length));
			Util.Assert(_slotDict.ContainsKey(clickedDispatchSlotId) == true, string.Empty);

			// Standby opens the prepare popup, and Dispatch and Complete open the battle popup.
			// CompletePrize goes straight to the clear sequence unless stock is full.
			switch(_slotDict[clickedDispatchSlotId]._state) {
			case DispatchSlot.State.Standby:
				OpenDispatchPreparePopup(clickedDispatchSlotId);
				break;
			case DispatchSlot.State.Dispatch:
			case DispatchSlot.State.Complete:
			case DispatchSlot.State.CompletePrize:
				if( _slotDict[clickedDispatchSlotId]._state == DispatchSlot.State.CompletePrize ) {
					if( true == GameData._itemData.IsFullStock() ) {
						CommonUi._basicMsgBox.Activate(OnResultMsgBox, BasicMsgBox.Kind.SystemCommon_StockCleanUp, null, "StockCleanUp");
					}
					else {
						SetPageState(PageState.Map_ResultPopupPreShow, clickedDispatchSlotId);
					}
				}
				else {
					OpenDispatchBattlePage(clickedDispatchSlotId);
				}
				break;
			}
			break;
		case "Bn_MonsterStat":
			bool active = _dispatchInfoFrame._monsterStatPopupTr.gameObject.activeInHierarchy;
			_dispatchInfoFrame._monsterStatPopupTr.gameObject.SetActive( ! active );
			break;
		case "Bn_ShowDetailDropList":
			break;
		case "Bn_CloseDetailDropList":
			break;
		case "Bn_Help":
		case "Bn_HelpDispatchInfoPopup":
			CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.파견);
			break;
		}
	}

	/// <summary>
	/// Leaves for CampMainPage only from Map state; in any other state only base.Close runs.
	/// </summary>
	public override void Close()
	{
		base.Close();

		if( _pageState == PageState.Map ) {
			SetNextPage("CampMainPage");
		}
	}
}
