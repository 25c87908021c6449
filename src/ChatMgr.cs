/*
 * Drives an in-game chat UI page that has a small banner window and a main panel, and feeds it
 * event messages parsed from XML. HandleChatEvents turns each node into a ChatEvent, and
 * QueueChatEvent keeps these sorted by timestamp. Update releases at most one queued event per
 * call, once it is at least 120 older than the current Unix timestamp, and ShowEventMsg pushes it
 * to both windows. SetShowType switches between Off, Min and Main, and Show and Hide restore the
 * last visible type. Init must run before any other call, since the other methods use the page and
 * windows it creates; Uninit tears them down.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;


public class ChatMgr
{
	/// <summary>
	/// Root of the chat UI page. Both windows and the tooltip anchor are found beneath it, and chat
	/// is visible only while this object is active.
	/// </summary>
	private Transform _pageTr;
	private GameObject _tooltipParent;

	// ChatWindow
	//
	public enum WindowShowType : int { Off, Min, Main}
	public ChatMinWindow _chatMinWindow;	public ChatMainWindow _chatMainWindow;
	public bool _isEventDataPopupAvailable;
	/// <summary>
	/// This is the type that Show restores. Hide stores the current type here unless it is Off, so
	/// a Show after a Hide reopens the same window.
	/// </summary>
	public WindowShowType _lastShowWindowType = WindowShowType.Min;
	public WindowShowType _curShowType;

	// Chat Event
	//
	public class ChatEvent
	{
		public long datetime;

		/// <summary>
		/// Parses text of the form key:value|key:value into dict. Each segment must split into at
		/// least two pieces on ':', and only the piece at index 1 becomes the value. A repeated key
		/// makes Dictionary.Add throw. datetimeStr goes through Convert.ToInt64, so non-numeric
		/// text throws a FormatException.
		/// </summary>
		public ChatEvent(string datetimeStr, string text)
		{
			// eventIdGenerator is static, so ids count up from 1 across every ChatEvent built in
			// the process. EventMsgScrollCell puts this id into object names.
			eventId = eventIdGenerator++;
			datetime = Convert.ToInt64(datetimeStr);

			List<string> tsList = Util.Split(text, "|");
			for (int idx = 0; idx < tsList.Count; idx++) {
				List<string> keyValueStrArr = Util.Split(tsList[idx], ":");
				dict.Add(keyValueStrArr[0], keyValueStrArr[1]);
			}
		}

		public int eventId = -1;	static int eventIdGenerator = 1;
		Dictionary<string, string> dict = new Dictionary<string, string>();
		/// <summary>
		/// A missing key gives an empty string or 0 instead of throwing. GetInt and GetUInt still
		/// throw through Convert when a value is present but is not a number.
		/// </summary>
		public string GetStr(string key) { if (dict.ContainsKey(key)) return dict[key]; return string.Empty; }
		public int GetInt(string key) { if (dict.ContainsKey(key)) return Convert.ToInt32(dict[key]); return 0; }
		public uint GetUInt(string key) { if (dict.ContainsKey(key)) return Convert.ToUInt32(dict[key]); return 0; }

	}
	/// <summary>
	/// QueueChatEvent keeps this list in ascending datetime order, with equal timestamps in arrival
	/// order. Update only ever takes the head.
	/// </summary>
	List<ChatEvent> _queuedChatEventList = new List<ChatEvent>();
	/// <summary>
	/// Newest first, because ShowEventMsg inserts at index 0.
	/// </summary>
	List<ChatEvent> _showingChatEventList = new List<ChatEvent>();

	/// <summary>
	/// Timestamp at which Update last released an event. Because the current time must be strictly
	/// greater than this, only one event can be released per timestamp value.
	/// </summary>
	private long _lastShowChatEventUnixTime = 0;

	//--------------------------------------------
	// For now object hide
	//
	bool _isActivedWhenSetVisibleInstantlyFalse = false;
	/// <summary>
	/// Standing request to hide the page whenever the Min window is shown. SetShowType reapplies it
	/// on every switch to Min, and only SetVisibleInstantly(true) clears it.
	/// </summary>
	bool _setVisibleInstantly_MinShowType_false = false;
	//--------------------------------------------

	// Runtime Msg Test
	//
	int _testIdx = 0;
	float _pushTargetTime = 0;

	public void Init()
	{
		_pageTr = Util.AddUiPage(19, "UiPage/UI_Chat", true, true, true, true).transform;
		// The page starts inactive, and only Show activates it.
		_pageTr.gameObject.SetActive(false);

		// The main window is built before the min window. ChatMinWindow.Init calls
		// SetMinMsgShowOnOff, which writes a label inside _chatMainWindow by way of Pj1._chatMgr.
		_chatMainWindow = new ChatMainWindow();
		_chatMainWindow.Init(_pageTr.Find("ChatPanel"));

		_chatMinWindow = new ChatMinWindow();
		_chatMinWindow.Init(_pageTr.Find("Message"));

		_tooltipParent = _pageTr.Find("Anchor/Tooltips").gameObject;

		// OnClick receives UI button clicks from the game manager. Uninit unregisters it before
		// the windows are torn down, so no click reaches them afterwards.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

		//-----------------------------------------------------------------------
		_curShowType = WindowShowType.Off;
	}
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		_chatMinWindow.Uninit(); _chatMinWindow = null;
		_chatMainWindow.Uninit(); _chatMainWindow = null;

		_tooltipParent = null;
		GameObject.Destroy(_pageTr.gameObject);
		_pageTr = null;
	}

	public GameObject GetTooltipParent() { return _tooltipParent; }


	//------------------------------------------------------------------------------------
	// public method list
	//------------------------------------------------------------------------------------
	public void Show(bool isEventDataPopupAvailable)
	{
		// Unless MapUtil.CheckClear("2010") returns true, Show does nothing at all, not even
		// recording isEventDataPopupAvailable.
		if (MapUtil.CheckClear("2010") == false) { return; }

		_isEventDataPopupAvailable = isEventDataPopupAvailable;
		_pageTr.gameObject.SetActive (true);

		// Reopens whichever window was visible at the last Hide, or Min if there has been none.
		SetShowType(_lastShowWindowType);
	}
	public void Hide()
	{
		_pageTr.gameObject.SetActive (false);

		// This has to be read before SetShowType(Off) overwrites _curShowType.
		if (_curShowType != WindowShowType.Off) { _lastShowWindowType = _curShowType; }

		SetShowType(WindowShowType.Off);
	}

	/// <summary>
	/// Unlike Show and Hide, this only toggles the page object and leaves _curShowType and the
	/// windows unchanged. _isActivedWhenSetVisibleInstantlyFalse remembers that this method hid an
	/// active page. For example, an active page given false is deactivated and flagged, and a later
	/// true reactivates it and clears the flag. A page that Hide made inactive stays inactive.
	/// </summary>
	public void SetVisibleInstantly(bool visible)
	{
		if (_pageTr.gameObject.activeSelf == true && visible == false) {
			_pageTr.gameObject.SetActive(false);
			_isActivedWhenSetVisibleInstantlyFalse = true;
		} else if (_pageTr.gameObject.activeSelf == false && visible == true && _isActivedWhenSetVisibleInstantlyFalse == true) {
			_pageTr.gameObject.SetActive(true);
			_isActivedWhenSetVisibleInstantlyFalse = false;
		}

		// Any true call also cancels the Min-window hide requested through
		// SetVisibleInstantly_MinShowType_false.
		if (visible == true) { _setVisibleInstantly_MinShowType_false = false; }
	}
	public void SetVisibleInstantly_MinShowType_false()
	{
		_setVisibleInstantly_MinShowType_false = true;

		// If Min is already showing, the page hides now; otherwise SetShowType applies the flag
		// the next time Min opens.
		if (_curShowType == WindowShowType.Min) { SetVisibleInstantly(false); }
	}

	//------------------------------------------------------------------------------------


	//------------------------------------------------------------------------------------
	// Internal method list
	//------------------------------------------------------------------------------------
	void SetShowType(WindowShowType newShowType)
	{
		// Switching to the type already showing does nothing, so a window's slide animation is not
		// replayed.
		if (newShowType == _curShowType) { return; }

		// The outgoing window is hidden before the new one is shown. Off has no window, so leaving
		// Off hides nothing and entering Off shows nothing.
		switch (_curShowType) {
		case WindowShowType.Min:	_chatMinWindow.Hide();	break;
		case WindowShowType.Main:	_chatMainWindow.Hide();	break;
		}

		switch (newShowType) {
		case WindowShowType.Min:	_chatMinWindow.Show();	break;
		case WindowShowType.Main:	_chatMainWindow.Show();	break;
		}

		_curShowType = newShowType;

		// This runs after _curShowType is updated. So switching to Min while the flag is set
		// starts the Min window and then deactivates the whole page.
		if (newShowType == WindowShowType.Min && _setVisibleInstantly_MinShowType_false == true) { SetVisibleInstantly(false); }
	}

	/// <summary>
	/// Both windows receive every event that is released.
	/// </summary>
	public void ShowEventMsg(ChatEvent chatEvent)
	{
		_showingChatEventList.Insert(0, chatEvent);

		_chatMinWindow.Msg(chatEvent);
		_chatMainWindow._eventMsgTab.Msg(chatEvent);

	}


	//------------------------------------------------------------------------------------
	// Update + Interface
	//------------------------------------------------------------------------------------
	public void Update()
	{
		_chatMinWindow.Update();
		_chatMainWindow.Update();


		// Check Queued-Event
		//
		long unixTimestampUtcNow = Util.GetUnixTimestampUtcNow(true);


		// Example: with now at 1000 and the head's datetime at 870, the age is 130, which is at
		// least 120. The event is shown and _lastShowChatEventUnixTime becomes 1000. The next head
		// waits until now reaches 1001, even if it is already old enough. A head with datetime 900
		// (age 100) holds the queue, and since entries behind it are no older, none of them is
		// checked.
		if (unixTimestampUtcNow > _lastShowChatEventUnixTime && _queuedChatEventList.Count > 0) {
			ChatEvent queueTopChatEvent = _queuedChatEventList[0];
			long datetime = queueTopChatEvent.datetime;
			if ((unixTimestampUtcNow - datetime) >= 120) {
				ShowEventMsg(queueTopChatEvent);

				_lastShowChatEventUnixTime = unixTimestampUtcNow;
				_queuedChatEventList.RemoveAt(0);
			}
		}
	}
	public void LateUpdate()
	{
		_chatMinWindow.LateUpdate();
		_chatMainWindow.LateUpdate ();

	}
	
	/// <summary>
	/// Each node must carry both a datetime and a text attribute, because a missing one leaves
	/// Attributes[...] null before .Value is read.
	/// </summary>
	public void HandleChatEvents(XmlNodeList chatEventNodeList, XmlDocument xmlDoc)
	{
		for (int idx = 0; idx < chatEventNodeList.Count; idx++) {
			XmlNode chatEventNode = chatEventNodeList[idx];
			QueueChatEvent(chatEventNode.Attributes["datetime"].Value, chatEventNode.Attributes["text"].Value);
		}
	}

	/// <summary>
	/// Inserts before the first queued event with a strictly later datetime. This keeps the list
	/// sorted and places ties after existing entries. Example: with queued datetimes 100, 200, 300,
	/// a new 200 stops the scan at index 2, giving 100, 200, 200 (new), 300. A new 400 scans to the
	/// end and is appended.
	/// </summary>
	void QueueChatEvent(string datetime, string text)
	{
		ChatEvent newChatEvent = new ChatEvent(datetime, text);
		
		int insertIndex = 0;
		for (; insertIndex < _queuedChatEventList.Count; insertIndex++) {
			if (_queuedChatEventList[insertIndex].datetime > newChatEvent.datetime) { break; }
		}
		if (insertIndex < _queuedChatEventList.Count) {
			_queuedChatEventList.Insert(insertIndex, newChatEvent);
		} else {
			_queuedChatEventList.Add(newChatEvent);
		}
	}


	//------------------------------------------------------------------------------------
	// UiBtn Event Handler
	//------------------------------------------------------------------------------------
	public void OnClick(GameObject uiObj)
	{
		// Routing goes by the clicked object's name. Clicking the banner message itself also opens
		// the main window, and Bn_MinMsgShowOnOff flips the banner option.
		switch (uiObj.name) {
		case "Bn_OpenChatMainWindow":
		case "ChatMinWindowMsg":
			SetShowType(WindowShowType.Main);
			break;

		case "Bn_CloseChatMainWindow":
			SetShowType(WindowShowType.Min);
			break;

		case "Bn_MinMsgShowOnOff":
			_chatMinWindow.SetMinMsgShowOnOff(_chatMinWindow._isMinMsgShowOn == false);
			break;

		}
	}

	//------------------------------------------------------------------------------------
	// Push Test
	//------------------------------------------------------------------------------------
	void UpdateTestMsg()
	{
		// Every 5 seconds of game time, this queues test events stamped 120 before now, so
		// Update's age check passes as soon as they reach the head. _testIdx cycles through 16
		// cases. Case 0 queues two events with the same timestamp, and Update then releases them
		// on two different timestamp values.
		if (Time.time > _pushTargetTime) {
			long baseUnixTimestampUtc = Util.GetUnixTimestampUtcNow(true);
			baseUnixTimestampUtc -= 120;

			switch (_testIdx++ % 16) {
			case 0: {
				QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:101|param1:906");

				QueueChatEvent(baseUnixTimestampUtc.ToString(),
					"user_id:150009|username:tester_a|user_level:5|event_code:301" +
					"|param1:7207,44,129691,4100,0,0,0,0,0" +
					"|param2:2,800178,3,0,0,0,0,0,0" +
					"|param3:3,1500082,3,2,10,3,1,18,6" +
					"|param4:4,1200069,3,0,0,0,0,0,0" +
					"|param5:5,1600158,3,0,0,0,0,0,0" +
					"|param6:6,1700082,3,0,0,0,0,0,0");
			}
				break;
			case 1: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:102|param1:906"); break;
			case 2: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:103|param1:906"); break;
			case 3: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:104|param1:906"); break;
			case 4: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:105|param1:906"); break;
			case 5: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:106|param1:906"); break;

			case 6: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:201|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 7: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:202|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 8: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:203|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 9: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:204|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 10: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:205|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 11: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:206|param1:110001|param2:1|param3:0,0,0|param4:0,0,0|param5:tester_c|param6:60"); break;
			case 12: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:207|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 13: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_a|user_level:5|event_code:208|param1:110001|param2:1|param3:0,0,0|param4:0,0,0"); break;
			case 14: QueueChatEvent(baseUnixTimestampUtc.ToString(), "user_id:150009|username:tester_b|user_level:55|event_code:209|param1:110001|param2:1|param3:3,20,45|param4:5,11,11"); break;

			case 15:
				QueueChatEvent(baseUnixTimestampUtc.ToString(),
					"user_id:150009|username:tester_a|user_level:5|event_code:301" +
					"|param1:7207,44,129691,4100,0,0,0,0,0" +
					"|param2:2,800178,3,0,0,0,0,0,0" +
					"|param3:3,1500082,3,2,10,3,1,18,6" +
					"|param4:4,1200069,3,0,0,0,0,0,0" +
					"|param5:5,1600158,3,0,0,0,0,0,0" +
					"|param6:6,1700082,3,0,0,0,0,0,0");
				break;

			}

			_pushTargetTime = Time.time + 5f;
		}
	}
}
