/*
 * Keeps a capped feed of chat event messages and shows them in a vertical scroll list, newest at
 * the top, with pooled cells and a click handler that opens a tooltip for the clicked event. The
 * list _chatEventList holds events newest first; the scroll holds cells for its oldest part, in
 * the same order. While the user is scrolled down the list, new events are queued at the front of
 * the list without cells, and UpdateEventMsgDynamicPlace later swaps off-screen cells at the
 * bottom for queued ones. Init must run before Show, Hide, Msg or Update, and Hide returns every
 * cell to the pool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChatMainEventMsgTab
{
	/// <summary>
	/// Cap on events kept while the list is at its top or hidden; mid-list viewing lets the list
	/// grow past it while the scroll keeps at most this many cells.
	/// </summary>
	private const int kMaxScrollCellCnt = 16;

	public Transform _eventTabTr;
	public Transform _verticalScrollTr;
	public Transform _scrollViewItemSampleTr;
	public VerticalScroll _verticalScroll;

	private Camera _camera = null;
	private long _lastUpdateEventMsgDynamicPlaceUnixTime = 0;
	private List<ChatMgr.ChatEvent> _chatEventList = new List<ChatMgr.ChatEvent>();
	/// <summary>
	/// Deactivated cells for reuse; AddEventMsg takes from the front and Hide, Msg and
	/// UpdateEventMsgDynamicPlace return cells here.
	/// </summary>
	private List<EventMsgScrollCell> _scrollCellPool = new List<EventMsgScrollCell>();
	/// <summary>
	/// Starts at -1 so the first throttled pass compares against a value the clip offset is
	/// unlikely to hold.
	/// </summary>
	private float _lastDynamicPlacePanelClipRangeY = -1f;
	/// <summary>
	/// Event id hit on press; a release only counts as a click if it hits the same id.
	/// </summary>
	private int _touchEventMsgId = 0;

	Vector3 _mouseDownPos = Vector3.zero;
	TouchPhase _prevTouchPahse = TouchPhase.Canceled;


	public void Init(Transform eventTabTr)
	{
		_eventTabTr = eventTabTr;
		// Starts hidden; Show activates it.
		_eventTabTr.gameObject.SetActive(false);

		_verticalScrollTr = _eventTabTr.Find("EventList/ScrollView");
		_scrollViewItemSampleTr = _verticalScrollTr.Find("scroll_view_item_sample");
		UILabel scrollViewItemMain = _scrollViewItemSampleTr.Find("Label").GetComponent<UILabel>();
		scrollViewItemMain.effectStyle = UILabel.Effect.None;
		scrollViewItemMain.text = string.Empty;
		// The sample only serves as the template that new cells are built from, so it stays
		// inactive.
		_scrollViewItemSampleTr.gameObject.SetActive(false);

		_verticalScroll = new VerticalScroll();
		_verticalScroll.Init(_verticalScrollTr.gameObject);
	}

	public void Uninit()
	{
		_eventTabTr = null;
		_verticalScrollTr = null;
		_scrollViewItemSampleTr = null;

		for (int i = 0; i < _scrollCellPool.Count; ++i) {
			_scrollCellPool[i].Uninit();
		}
		_scrollCellPool.Clear();
		_verticalScroll.Uninit();
		_verticalScroll = null;
	}

	public void Show()
	{
		if (_camera == null) {
			GameObject cameraGo = GameObject.Find(string.Format("Camera_{0}_{1}", 0, 0));
			_camera = cameraGo.GetComponent<Camera>();
		}

		_eventTabTr.gameObject.SetActive(true);

		Util.Assert(!IsViewingContentsMid(), string.Empty);
		Util.Assert(_chatEventList.Count <= kMaxScrollCellCnt, string.Empty);
		// Walks from the oldest entry so each prepend pushes older cells down and the newest ends
		// at index 0.
		for (int chatEventIndex = _chatEventList.Count - 1; chatEventIndex >= 0; --chatEventIndex) {
			AddEventMsg(_chatEventList[chatEventIndex]);
		}
	}

	public void Hide()
	{
		_eventTabTr.gameObject.SetActive(false);

		// Pops every cell from the top into the pool so the next Show rebuilds cells from the
		// list.
		while (_verticalScroll.GetScrollDataCount() > 0) {
			EventMsgScrollCell item = _verticalScroll.PopItem(0) as EventMsgScrollCell;
			item._verItemGo.SetActive(false);
			_scrollCellPool.Add(item);
		}
		_verticalScroll.ClearItem(true);

		// Mid-list viewing may have grown the list past the cap; trimming the oldest here keeps
		// the cap Show asserts.
		while (_chatEventList.Count > kMaxScrollCellCnt) {
			int lastIndex = _chatEventList.Count - 1;
			_chatEventList.RemoveAt(lastIndex);
		}

		// 툴팁 삭제.
		CommonUi.TooltipClear();
	}

	bool IsShowingActually()
	{
		return _eventTabTr.gameObject.activeInHierarchy;
	}

	public void Msg(ChatMgr.ChatEvent chatEvent)
	{
		if (IsShowingActually()) {
			if (IsViewingContentsMid()) {
				// With room under the cap the new event gets a cell at once; otherwise it only
				// waits at the list front.
				if (_chatEventList.Count < kMaxScrollCellCnt) {
					_chatEventList.Insert(0, chatEvent);
					AddEventMsg(chatEvent);
				}
				else {
					_chatEventList.Insert(0, chatEvent);
				}
			}
			else {
				// At the top of the list the cap is enforced at once. Events that waited while the
				// view was mid-list get their cells first, so the list and the scroll hold the same
				// items in the same order and the oldest entry and its cell share the last index.
				for (int waitIndex = _chatEventList.Count - _verticalScroll.GetScrollDataCount() - 1; waitIndex >= 0; --waitIndex) {
					AddEventMsg(_chatEventList[waitIndex]);
				}
				// Uses >= so that after the insert below the count is at most the cap, e.g. 16
				// entries drop to 15, then the new one makes 16.
				while (_chatEventList.Count >= kMaxScrollCellCnt) {
					int lastIndex = _chatEventList.Count - 1;
					_chatEventList.RemoveAt(lastIndex);
					EventMsgScrollCell deleteCell = _verticalScroll.PopItem(lastIndex) as EventMsgScrollCell;
					deleteCell._verItemGo.SetActive(false);
					_scrollCellPool.Add(deleteCell);
				}
				_chatEventList.Insert(0, chatEvent);
				AddEventMsg(chatEvent);
			}
		}
		else {
			_chatEventList.Insert(0, chatEvent);

			// Only one entry is inserted per call, so one removal keeps the list at the cap.
			if (_chatEventList.Count > kMaxScrollCellCnt) {
				int lastIndex = _chatEventList.Count - 1;
				_chatEventList.RemoveAt(lastIndex);
			}
		}
	}

	void AddEventMsg(ChatMgr.ChatEvent chatEvent)
	{
		EventMsgScrollCell scrollCell = null;
		// Reuses the pooled cell at the front; a new cell is built from the sample only when the
		// pool is empty.
		if (_scrollCellPool.Count > 0) {
			scrollCell = _scrollCellPool[0];
			_scrollCellPool.RemoveAt(0);
		}
		else {
			scrollCell = new EventMsgScrollCell();
			scrollCell.Init(_verticalScrollTr.gameObject, _scrollViewItemSampleTr.gameObject);
		}

		scrollCell.Set(chatEvent);
		_verticalScroll.AddItemAtIndex0AndOldShift(scrollCell);
		_verticalScroll.DirectRepositioning();

		// Checked after the new cell is in, so the height sum includes it; the clip shift by its
		// height plus gap keeps the rows the user is reading in place.
		if (IsViewingContentsMid()) {
			float itemHeight = scrollCell.height + scrollCell.Gap.y;
			_verticalScroll.AdjustClipCenter(0f, (itemHeight * -1.0f));
		}
	}

	/// <summary>
	/// True when the content is taller than the clip and the clip y lies below minus the first
	/// cell's height plus gap; e.g. a 40-high cell with a 4 gap needs y below -44, so -50 counts as
	/// mid-list and -30 does not. An empty scroll sums to zero height and returns false.
	/// </summary>
	bool IsViewingContentsMid()
	{
		float overallHeight = 0.0f;
		for (int lastScrollDataIndex = _verticalScroll.GetScrollDataCount() - 1, scrollDataIndex = 0; scrollDataIndex <= lastScrollDataIndex; ++scrollDataIndex) {
			VerticalScrollCell data = _verticalScroll.GetScrollData(scrollDataIndex);
			overallHeight += data.height;
			if (scrollDataIndex < lastScrollDataIndex) {
				overallHeight += data.Gap.y;
			}
		}

		if (overallHeight > _verticalScroll._panel.clipRange.w) {   // 메인 스크롤 뷰 클립 높이 for 판단 값을 보고 위까지 올라갔나 판단함.
			VerticalScrollCell firstData = _verticalScroll.GetScrollData(0);
			float dataHeight = firstData.height + firstData.Gap.y;
			if (_verticalScroll._panel.clipRange.y < -dataHeight) {   // 클립 y == 기준 y.
				return true;
			}
		}

		return false;
	}

	public void Update()
    {
        if (!IsShowingActually())
        {
            return;
        }

        // A positive clip y means the view moved above the first cell, so it is snapped back to
        // the start.
        if (_verticalScroll._panel.clipRange.y > 0f)
        {
            ResetViewPosToBegin();
        }

        if (_verticalScroll != null)
        {
            _verticalScroll.Update();
        }

        UpdateEventMsgDynamicPlace();
        UpdateEventMsgOnClick();
    }

    public void LateUpdate()
    {
        if (!IsShowingActually())
        {
            return;
        }

        if (_verticalScroll != null) {
			_verticalScroll.LateUpdate();
		}
	}

	/// <summary>
	/// Runs at most once per timestamp value and only when the clip y changed since the last run.
	/// When mid-list with queued events, cells wholly past the visible range at the bottom are
	/// removed along with their oldest list entries, and as many queued events get cells at the
	/// top, capped by the queue length.
	/// </summary>
	void UpdateEventMsgDynamicPlace()
	{
		long nowUnixTime = Util.GetUnixTimestampUtcNow();
		if (nowUnixTime > _lastUpdateEventMsgDynamicPlaceUnixTime) {
			_lastUpdateEventMsgDynamicPlaceUnixTime = nowUnixTime;
		}
		else {
			return;
		}

		float clipY = _verticalScroll._panel.clipRange.y;
		if (clipY != _lastDynamicPlacePanelClipRangeY) {
			_lastDynamicPlacePanelClipRangeY = clipY;

			// Cell 표시 갯수 초과 삭제.
			int drawableCount = _chatEventList.Count - kMaxScrollCellCnt;
			if (IsViewingContentsMid() && drawableCount > 0) {
				// 현재 표시되는 스크롤 셀 인덱스 범위체크.
				int minDisplayScrollCellIndex = 9999;
				int maxDisplayScrollCellIndex = -1;
				float clipTop = clipY * -1.0f;
				float clipBottom = clipTop + _verticalScroll._panel.clipRange.w;
				float itemTop = 0f;
				// Lays cells out from the top, each advancing itemTop by height plus gap, and
				// marks a cell visible when its span overlaps the clip range.
				for (int scrollDataIndex = 0; scrollDataIndex < _verticalScroll.GetScrollDataCount(); ++scrollDataIndex) {
					VerticalScrollCell data = _verticalScroll.GetScrollData(scrollDataIndex);
					float itemBottom = itemTop;
					float itemLower = itemTop + data.height;
					if (itemLower < clipTop) {
						// 아이템이 스크롤의 윗영역 밖에 있는 경우 제외.
					}
					else if (itemBottom > clipBottom) {
						// 아이템이 스크롤의 아래영역 밖에 있는 경우 제외.
					}
					else {
						minDisplayScrollCellIndex = Mathf.Min(minDisplayScrollCellIndex, scrollDataIndex);
						maxDisplayScrollCellIndex = Mathf.Max(maxDisplayScrollCellIndex, scrollDataIndex);
					}
					itemTop += (data.height + data.Gap.y);
				}

				// 표시되는 스크롤 셀 인덱스 범위체크.
				int lastScrollCellIndex = _verticalScroll.GetScrollDataCount() - 1;
				// Counts cells below the last visible one; if none is visible the max stays -1 and
				// every cell counts as below.
				int belowScrollCellCount = lastScrollCellIndex - maxDisplayScrollCellIndex;
				int deletableScrollCellCount = Mathf.Min(belowScrollCellCount, drawableCount);
				for (int cellIndex = 0; cellIndex < deletableScrollCellCount; ++cellIndex) {
					_chatEventList.RemoveAt(_chatEventList.Count - 1);
					EventMsgScrollCell item = _verticalScroll.PopItem(_verticalScroll.GetScrollDataCount() - 1) as EventMsgScrollCell;
					item._verItemGo.SetActive(false);
					_scrollCellPool.Add(item);
				}

				Util.Assert(_chatEventList.Count > _verticalScroll.GetScrollDataCount(), string.Empty);
				// Queued events occupy list indices 0 up to list count minus scroll count minus
				// one; adding from the highest keeps order. E.g. 20 entries with 16 cells and 3
				// cells below the view: removal leaves 17 and 13, so indices 3, 2 and 1 get cells
				// and index 0 still waits.
				for (int cellIndex = _chatEventList.Count - _verticalScroll.GetScrollDataCount() - 1, deletedCellCnt = 0; deletedCellCnt < deletableScrollCellCount && cellIndex >= 0; ++deletedCellCnt, --cellIndex) {
					AddEventMsg(_chatEventList[cellIndex]);
				}
			}
		}
	}

	ChatMgr.ChatEvent GetCollideEventMsg(Ray ray)
	{
		RaycastHit hit;
		float clipTop = _verticalScroll._panel.clipRange.y * -1.0f;
		float clipBottom = clipTop + _verticalScroll._panel.clipRange.w;
		// Widens the clip by 10 units at the top.
		clipTop -= 10.0f;

		float itemTop = 0f;
		for (int scrollDataIndex = 0; scrollDataIndex < _verticalScroll.GetScrollDataCount(); ++scrollDataIndex) {
			EventMsgScrollCell msgData = _verticalScroll.GetScrollData(scrollDataIndex) as EventMsgScrollCell;
			float itemBottom = itemTop;
			float itemLower = itemTop + msgData.height;
			// Only cells lying wholly inside the widened clip are raycast, so partly hidden rows
			// do not take clicks; the first collider hit wins.
			if (clipTop > itemBottom || itemLower > clipBottom) {
				itemTop += (msgData.height + msgData.Gap.y);
				continue;
			}
			BoxCollider boxCol = msgData._verItemGo.GetComponent<BoxCollider>();
			if (boxCol.Raycast(ray, out hit, Mathf.Infinity)) {
				return msgData._chatEvent;
			}
			itemTop += (msgData.height + msgData.Gap.y);
		}

		return null;
	}

	void UpdateEventMsgOnClick()
	{
		if (_camera == null) {
			GameObject cameraGo = GameObject.Find(string.Format("Camera_{0}_{1}", 0, 0));
			_camera = cameraGo.GetComponent<Camera>();
		}

		// The mouse path runs only on this platform value; the touch path below is checked on
		// every platform.
		if (BuildConfig._platform == BuildConfig.Platform.Unity) {
			if (Input.GetMouseButtonDown(0)) {
				_mouseDownPos = Input.mousePosition;
				_touchEventMsgId = 0;

				Ray ray = _camera.ScreenPointToRay(_mouseDownPos);
				ChatMgr.ChatEvent touchEventMsg = GetCollideEventMsg(ray);
				if (touchEventMsg != null) {
					_touchEventMsgId = touchEventMsg.eventId;
				}
			}
			else if (Input.GetMouseButtonUp(0)) {
				// A press and release at the exact same screen position on the same event counts
				// as a click.
				if (_mouseDownPos == Input.mousePosition) {
					Ray ray = _camera.ScreenPointToRay(_mouseDownPos);
					ChatMgr.ChatEvent touchEventMsg = GetCollideEventMsg(ray);
					if (touchEventMsg != null && touchEventMsg.eventId == _touchEventMsgId) {
						OnClickChatEvent(touchEventMsg);
					}
				}
			}
		}
		if (Input.touchCount == 1) {
			Touch touch = Input.touches[0];
			TouchPhase phase = touch.phase;
			// Acts only on a phase change, so a phase held over several frames is handled once.
			if (phase != _prevTouchPahse) {
				Ray ray = _camera.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0f));
				if (phase == TouchPhase.Began) {
					_touchEventMsgId = 0;
					ChatMgr.ChatEvent touchEventMsg = GetCollideEventMsg(ray);
					if (touchEventMsg != null) {
						_touchEventMsgId = touchEventMsg.eventId;
					}
				}

				if (phase == TouchPhase.Ended) {
					// A Moved phase between Began and Ended makes the release a drag, not a click.
					if (_prevTouchPahse == TouchPhase.Began || _prevTouchPahse == TouchPhase.Stationary) {
						ChatMgr.ChatEvent touchEventMsg = GetCollideEventMsg(ray);
						if (touchEventMsg != null && touchEventMsg.eventId == _touchEventMsgId) {
							OnClickChatEvent(touchEventMsg);
						}
					}
				}

				_prevTouchPahse = phase;
			}
		}
		else {
			// Any touch count other than one resets the phase so the next single touch starts
			// fresh.
			_prevTouchPahse = TouchPhase.Canceled;
		}
	}

	void ResetViewPosToBegin()
	{
		// 아이템의 크기가 커지거나 위치가 바껴서 0보다 커지는 경우 처음 위치로 재정렬함.
		Vector4 clipRange = _verticalScroll._panel.clipRange;
		float startPosY = clipRange.y * -1.0f;     // panel의 clip영역은 스크롤방향의 반대이므로 부호변경
		// Shifts the clip center by the negated y, e.g. a y of 12 is shifted by -12 back to the
		// start.
		_verticalScroll.AdjustClipCenter(0f, startPosY);
	}

	void OnClickChatEvent(ChatMgr.ChatEvent chatEvent)
	{
        if (!Pj1._chatMgr._isEventDataPopupAvailable)
        {
            return;
        }

		// 이벤트 아이템 이미지 출력 중일 때 클릭 처리 금지.
		GameObject tooltipParentGo = Pj1._chatMgr.GetTooltipParent();
		// While a picture tooltip is open, a click only closes it.
		if (tooltipParentGo.transform.Find("PictureInfo") != null) {
			CommonUi.TooltipClear();
			return;
		}

		int eventCode = chatEvent.GetInt("event_code");
		switch (eventCode) {
		// These codes show a hero picture tooltip for the hero code in param1.
		case 101:
		case 102:
		case 103:
		case 104:
		case 105:
		case 106:
			{
				string userLevel = chatEvent.GetStr("user_level");
				string userName = chatEvent.GetStr("username");
				string heroCode = chatEvent.GetStr("param1");
				string heroName = TableData.GetStr("db_hero", heroCode, "name");
				CommonUi.TooltipClear();
				CommonTooltip tooltip = new CommonTooltip();
				tooltip.Init(Pj1._chatMgr.GetTooltipParent(), Vector3.zero);
				tooltip.SetFramePictureInfo(new CommonPictureInfo(), null, heroCode);
			}
			break;
		case 201:
		case 202:
		case 203:
		case 204:
		case 205:
		case 206:
		case 207:
		case 208:
		case 209:
			{
				string userLevel = chatEvent.GetStr("user_level");
				string userName = chatEvent.GetStr("username");
				uint itemCode = chatEvent.GetUInt("param1");
				int itemLevel = chatEvent.GetInt("param2");
				// param3 and param4 each hold an optional comma list of grade, type and value for
				// one polish.
				List<string>[] compoList = { Util.Split(chatEvent.GetStr("param3"), ","), Util.Split(chatEvent.GetStr("param4"), ",") };

				string itemName = ItemUtil.GetStrValue(itemCode.ToString(), ItemUtil.DbAtrbBase.name);
				ItemData.Item itemData = new ItemData.Item(itemCode, itemLevel);
				for (int arrayIndex = 0; arrayIndex < compoList.Length; ++arrayIndex) {
					// A missing, empty or "0" grade means no polish; a present one needs all three
					// fields.
					if (compoList[arrayIndex] != null && compoList[arrayIndex].Count > 0 && compoList[arrayIndex][0] != string.Empty && compoList[arrayIndex][0] != "0") {
						Polish polish = new Polish();
						polish.Grade = System.Convert.ToInt32(compoList[arrayIndex][0]);
						polish.Type = System.Convert.ToInt32(compoList[arrayIndex][1]);
						polish.Value = System.Convert.ToInt32(compoList[arrayIndex][2]);
						itemData.AddPolish(polish);
					}
				}
				CommonUi.TooltipClear();
				CommonTooltip tooltip = new CommonTooltip();
				tooltip.Init(Pj1._chatMgr.GetTooltipParent(), CommonUi._tooltipRightPos);
				tooltip.SetFrameItemInfo(new CommonItemInfo(), itemData);
			}
			break;
		case 301:
			{
				string userLevel = chatEvent.GetStr("user_level");
				string userName = chatEvent.GetStr("username");
				// param1 must hold at least nine comma fields: hero code, level, two more fields,
				// then five bonus values.
				List<string> param1 = Util.Split(chatEvent.GetStr("param1"), ",");
				string heroCode = param1[0];
				string heroLevel = param1[1];
				string heroParam2 = param1[2];
				string heroParam3 = param1[3];
				string heroCherryStr = param1[4];
				string heroCherrySpd = param1[5];
				string heroCherrySpr = param1[6];
				string heroCherryInt = param1[7];
				string heroCherryVit = param1[8];

				List<ItemData.Item> itemList = new List<ItemData.Item>();
				// param2 through param7 each hold an optional item; an empty one is skipped.
				for (int index = 2; index <= 7; ++index) {
					string itemParam = chatEvent.GetStr(string.Format("param{0}", index));
					if (itemParam.Length > 0) {
						List<string> itemParamList = Util.Split(itemParam, ",");
						// The first field is a 1-based part index into kPartStrList, followed by
						// code, level and two grade, type and value triples.
						int itemType = System.Convert.ToInt32(itemParamList[0]) - 1;
						string itemPart = ItemUtil.kPartStrList[itemType];
						string itemCode = itemParamList[1];
						string itemLevel = itemParamList[2];
						string itemPolish1Grade = itemParamList[3];
						string itemPolish1Type = itemParamList[4];
						string itemPolish1Value = itemParamList[5];
						string itemPolish2Grade = itemParamList[6];
						string itemPolish2Type = itemParamList[7];
						string itemPolish2Value = itemParamList[8];

						ItemData.Item item = new ItemData.Item();
						item._part = itemPart;
						item._code = Convert.ToUInt32(itemCode);
						item._level = Convert.ToInt32(itemLevel);
						if (itemPolish1Grade != string.Empty && itemPolish1Grade != "0") {
							Polish polish1 = new Polish();
							polish1.Grade = Convert.ToInt32(itemPolish1Grade);
							polish1.Type = Convert.ToInt32(itemPolish1Type);
							polish1.Value = Convert.ToInt32(itemPolish1Value);
							item.AddPolish(polish1);
						}
						if (itemPolish2Grade != string.Empty && itemPolish2Grade != "0") {
							Polish polish2 = new Polish();
							polish2.Grade = Convert.ToInt32(itemPolish2Grade);
							polish2.Type = Convert.ToInt32(itemPolish2Type);
							polish2.Value = Convert.ToInt32(itemPolish2Value);
							item.AddPolish(polish2);
						}

						itemList.Add(item);
					}
				}

				string heroName = TableData.GetStr("db_hero", heroCode, "name");
				HeroData.Hero hero = new HeroData.Hero();
				hero._code = Convert.ToUInt32(heroCode);
				hero._level = Convert.ToInt32(heroLevel);
				hero._cherryBonusStr = Convert.ToInt32(heroCherryStr);
				hero._cherryBonusSpd = Convert.ToInt32(heroCherrySpd);
				hero._cherryBonusSpr = Convert.ToInt32(heroCherrySpr);
				hero._cherryBonusInt = Convert.ToInt32(heroCherryInt);
				hero._cherryBonusVit = Convert.ToInt32(heroCherryVit);
				hero._classType = TableData.GetInt("db_hero", heroCode, "class");
				hero._armType = TableData.GetInt("db_hero", heroCode, "arm_type");

				CommonUi.TooltipClear();
				CommonTooltip tooltip = new CommonTooltip();
				tooltip.Init(Pj1._chatMgr.GetTooltipParent(), CommonUi._tooltipRightPos);
				tooltip.SetFrameHeroInfoWithItem(new CommonHeroInfo(), hero, itemList);
			}
			break;
		default:
			// Any other event code is treated as unexpected.
			Util.Assert(false, string.Empty);
			break;
		}
	}
}
