/*
 * Drives the info popup for a slot whose dispatch is under way. Activate fills the shared
 * DispatchInfoFrame with the slot's monster and heroes. Each AnimationTimeSecPass event re-runs
 * RefreshDispatchTimeAndState, which updates the countdown and, once the slot is Complete, sends
 * one "dispatch_complete" request. Give-up and time-cut go through message boxes whose answers
 * land in OnResultMsgBox and send server requests. The replies return as game events, and
 * OnGameEvent clears the matching waiting flag on DispatchPage, then refreshes or closes the page.
 */
using UnityEngine;
using System;
using System.Xml;

public class DispatchBattlePopup
{
	public enum CloseType
	{
		Close,
		Giveup,
		Finish_FullStock,
		Finish
	}
	
	bool _isActive;
	DispatchPage _dispatchPage;
	public DispatchSlot _dispatchSlot;
	
	/// <summary>
	/// Limits dispatch_complete to one send per activation; refresh runs every second, and without
	/// this flag each tick in the Complete state would send another request.
	/// </summary>
	bool _completeProtocolSended = false;
	/// <summary>
	/// Set only on a successful complete reply, just before closing with Finish. Deactivate leaves
	/// it in place; only Activate resets it to null.
	/// </summary>
	public XmlDocument _dispatchCompleteOutputDoc = null;
	
	public DispatchBattlePopup() {
		
	}

	/// <summary>
	/// Must run before Activate, which dereferences _dispatchPage and its info frame.
	/// </summary>
	public void Init(DispatchPage dispatchPage) {
		_dispatchPage = dispatchPage;
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}
	
	public void Uninit() {
		_dispatchPage = null;
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		
		Pj1._gameMgr.UnregisterGameEventHandler(this);
	}
	
	public void Activate(DispatchSlot dispatchSlot) {
		_isActive = true;
		
		// Per-activation state is reset so an earlier slot's send flag or reply does not carry
		// over to this one.
		_completeProtocolSended = false;
		_dispatchCompleteOutputDoc = null;
		
		_dispatchSlot = dispatchSlot;
		
		if (dispatchSlot._state == DispatchSlot.State.Dispatch)
		{
			_dispatchPage._dispatchInfoFrame.Activate(DispatchInfoFrame.Type.Battle);
			_dispatchPage._dispatchInfoFrame.ComposeMonsterInfo(dispatchSlot._id);
			// Cells are filled by index, so the slot may not hold more heroes than the frame has
			// cells. Slot hero ids are mapped to hero codes, which is what the cells display.
			for (int i = 0; i < dispatchSlot._heroIdList.Count; ++i)
			{
				uint heroCode = GameData._heroData.GetHeroData(dispatchSlot._heroIdList[i])._code;
				_dispatchPage._dispatchInfoFrame._heroCellList[i].SetHero(heroCode);
			}

		    _dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr.Find("Bn_TimeCut/Label_Cost").GetComponent<UILabel>().text = GameData._gambleData._dispatch30minReductionGold.ToString();
			// The 30 in the label matches the 1800 seconds sent with dispatch_reduce_time.
			_dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr.Find("Bn_TimeCut/Label_TimeCut").GetComponent<UILabel>().text = string.Format(TableData.GetStr("db_text_ui", "button_time_shortening", "text"), 30);
		}

		if (!_dispatchPage._waiting_dispatch_list_output) {
			RefreshDispatchTimeAndState();
		}
	}
	
	public void Deactivate() {
		_isActive = false;
		_dispatchSlot = null;
		
		_dispatchPage._dispatchInfoFrame.Deactivate();
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	public void Update() {
		if (!IsActive()) {
			return;
		}	
	}
	
	public void RefreshDispatchTimeAndState()
	{
		int remainSec = 0;

		switch (_dispatchSlot._state) {
			case DispatchSlot.State.Dispatch:
				long now = Util.GetUnixTimestampUtcNow();
				// Clamped at zero. For example, completeTime 1000 and now 1200 give max(-200, 0) =
				// 0. Both values are cast to int before subtracting.
				remainSec = Mathf.Max(((int)_dispatchSlot._completeTime) - ((int) now), 0);
				break;
			case DispatchSlot.State.Complete:
				if (!_completeProtocolSended) {
					// 보유 창고수량은 icore에서 조회해야 하므로 Request 전에 비워지는지 여부를 체크해줘야함.
					if (GameData._itemData.IsFullStock()) {
						// On a full stock the page closes without sending; _completeProtocolSended
						// stays false and the countdown shows 0.
						_dispatchPage.CloseDispatchBattlePage(DispatchBattlePopup.CloseType.Finish_FullStock);
						break;
					}
					
					Util.Assert(!_dispatchPage._waiting_dispatch_complete_output, string.Empty);
				
					_dispatchPage._waiting_dispatch_complete_output = true;
					
					// The reply comes back as GameEvent.DispatchCompleteOutput.
					Pj1.RequestWww("dispatch_complete",
						Protocol.DispatchComplete.MakeInput(_dispatchSlot._id), true);
					
					_completeProtocolSended = true;
				}
				
				break;
			case DispatchSlot.State.CompletePrize:
				Util.Assert(false, string.Empty);
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
		}
		
		// Runs for every state, so Complete and unexpected states display 0 remaining.
		DispatchUtil.SetDispatchTime(_dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr, remainSec);
	}
	
	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		if (customData01 == null)
		{
			return;
		}
		
		// customData01 is the id string given when the box was opened ("GiveupDispatch",
		// "ReductTimeUseGold" or "Gold_Buy"). In each case only Button02 acts.
		string id = customData01 as string;
		
		if (id == "GiveupDispatch") {
			if (button == BasicMsgBox.Button.Button02) {
				if (_dispatchPage._waiting_dispatch_list_output) {
					return;
				}
				
				long now = Util.GetUnixTimestampUtcNow();
				
				// State and time are rechecked when the answer arrives, because the dispatch may
				// have ended while the box was open.
				if (_dispatchSlot._state == DispatchSlot.State.Dispatch && _dispatchSlot._completeTime > now) {
					int giveupSilver = GameData._gambleData._dispatchGiveupSilver;
					// Silver is checked on the client. If there is too little, the box reports the
					// required amount and nothing is sent.
					if (GameData._userData._silver >= giveupSilver)
					{
						Util.Assert(!_dispatchPage._waiting_dispatch_giveup_output, string.Empty);
					
						_dispatchPage._waiting_dispatch_giveup_output = true;
						
						Pj1.RequestWww("dispatch_giveup",
							Protocol.DispatchGiveup.MakeInput(_dispatchSlot, giveupSilver), true);
					}
					else
					{
						string[] param = new string[]
						{
							giveupSilver.ToString()
						};
						CommonUi._basicMsgBox.Activate(null, 10, param);	//10:"은화가 부족합니다.\n%s개가 필요합니다."
					}
				}	
			}
		} else if (id == "ReductTimeUseGold") {
			if (button == BasicMsgBox.Button.Button02) {
				if (_dispatchPage._waiting_dispatch_list_output) {
					return;
				}
				
				long now = Util.GetUnixTimestampUtcNow();
				
				if (_dispatchSlot._state == DispatchSlot.State.Dispatch && _dispatchSlot._completeTime > now) {
					int gold = GameData._gambleData._dispatch30minReductionGold;
					if (GameData._userData._gold >= gold)
					{
						Util.Assert(!_dispatchPage._waiting_dispatch_reduce_time_output, string.Empty);
					
						_dispatchPage._waiting_dispatch_reduce_time_output = true;
												
						Pj1.RequestWww("dispatch_reduce_time",
							Protocol.DispatchReduceTime.MakeInput(_dispatchSlot, 1800, gold), true);
					}
					else
					{
						// The new box is tagged "Gold_Buy", so its answer returns to this method
						// and can lead to the gold shop tab.
						CommonUi._basicMsgBox.Activate(OnResultMsgBox, 7, null, "Gold_Buy");	//7:"Gold가 부족합니다. 충전 창으로 이동 하시겠습니까?"
					}
				}
			}
		} else if (id == "Gold_Buy") {
			if (button == BasicMsgBox.Button.Button02) {
				_dispatchPage.GoToShop(ShopCashPage.Tab.Gold);
			}
		}
	}
	
	/// <summary>
	/// Ignores events while inactive and returns false whichever event it handles.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!IsActive()) {
			return false;
		}		
		
		switch (gameEvent) {
			case Pj1.GameEvent.DispatchReduceTimeOutput: {
				// The waiting flag is cleared before parsing, so a later request is allowed even
				// if an assertion below fires.
				_dispatchPage._waiting_dispatch_reduce_time_output = false;
				
				XmlDocument doc = eventData as XmlDocument;
				XmlNode rootEl = doc.DocumentElement;
				XmlNode slotEl = rootEl.SelectSingleNode("./dispatch_reduce_time/slot");
				Util.Assert(slotEl != null, string.Empty);
				
				Util.Assert(_dispatchSlot._id == Convert.ToUInt32(slotEl.Attributes["id"].Value), string.Empty);
				
				// The server's state and any time attributes it sends overwrite the local slot. A
				// new expected completion time is also pushed into GameData._dispatchData.
				_dispatchSlot._state = (DispatchSlot.State) Convert.ToInt32(slotEl.Attributes["state"].Value);

				Util.Assert(_dispatchSlot._monsterId == Convert.ToUInt32(slotEl.Attributes["monster_id"].Value), string.Empty);
				
				if (slotEl.Attributes["start_time"] != null) {
					_dispatchSlot._startTime = Convert.ToInt64(slotEl.Attributes["start_time"].Value);
				}
				
				if (slotEl.Attributes["expected_complete_time"] != null) {
					_dispatchSlot._completeTime = Convert.ToInt64(slotEl.Attributes["expected_complete_time"].Value);
					
					GameData._dispatchData.RefreshCompleteTime(_dispatchSlot._id, _dispatchSlot._completeTime);
				}
				
				if (slotEl.Attributes["initial_complete_time"] != null) {
					_dispatchSlot._initialCompleteTime = Convert.ToInt64(slotEl.Attributes["initial_complete_time"].Value);
				}
				
				Util.Assert(slotEl.Attributes["effect"] == null, string.Empty);
				
				// Re-evaluated at once, so a cut that reaches completion sends dispatch_complete
				// without waiting for the next tick.
				RefreshDispatchTimeAndState();

				break;
			}
			case Pj1.GameEvent.DispatchGiveupOutput: {
				_dispatchPage._waiting_dispatch_giveup_output = false;
				
				_dispatchPage.CloseDispatchBattlePage(DispatchBattlePopup.CloseType.Giveup);
				break;
			}
			case Pj1.GameEvent.DispatchCompleteOutput: {
				_dispatchPage._waiting_dispatch_complete_output = false;

				XmlDocument doc = eventData as XmlDocument;
				XmlNode rootEl = doc.DocumentElement;
				
				Util.Assert(rootEl.Attributes.GetNamedItem("type").Value == "dispatch_complete_output", string.Empty);
				
				// Reads the text of the root's result element; "success" keeps the whole reply in
				// _dispatchCompleteOutputDoc.
				string result = rootEl["result"].FirstChild.Value;
				if (result == "success") {
					_dispatchCompleteOutputDoc = doc;
					_dispatchPage.CloseDispatchBattlePage(DispatchBattlePopup.CloseType.Finish);
				} else if (result == "item_stock_is_full") {
					//보유창고가 가득찬 상태
					Util.Assert(false, "dispatch_complete_output result(item_stock_is_full)");
					_dispatchPage.CloseDispatchBattlePage(DispatchBattlePopup.CloseType.Finish_FullStock);
				} else {
					Util.Assert(false, string.Format("dispatch_complete_output result({0})", result));
				}
				
				break;
			}
			case Pj1.GameEvent.AnimationTimeSecPass: {
				if (!_dispatchPage._waiting_dispatch_list_output) {
					RefreshDispatchTimeAndState();
				}
				break;
			}
		}
		
		return false;
	}
	
	public void OnClick(GameObject uiObj) {
		if (!IsActive()) {
			return;
		}
		
		if (_dispatchPage == null) {
			return;
		}
		
		// Clicks are ignored while the dispatch list reply is pending.
		if (_dispatchPage._waiting_dispatch_list_output) {
			return;
		}
		
		switch (uiObj.name) {
			case "Bn_Close":
			case "Bn_CloseDispatchInfoPopup":
				// 완료시엔 closepopup이 중복 호출 되는 경우가 있는데 closepopup에서 2번째 호출은 무시됨.
				if (_dispatchPage != null) {
					_dispatchPage.CloseDispatchBattlePage(DispatchBattlePopup.CloseType.Close);
				}
				
				break;
			case "Bn_TimeCut":
				// The confirmation shows the gold cost, and the answer returns to OnResultMsgBox
				// tagged "ReductTimeUseGold".
				CommonUi._basicMsgBox.Activate(OnResultMsgBox, 15, null, "ReductTimeUseGold", null, BasicMsgBox.Icon.Gold, GameData._gambleData._dispatch30minReductionGold.ToString());
				//15:"현재 아이템을 획득하기 위해 [312769]%s[-]Gold가 필요합니다."
				break;
			case "Bn_Giveup":
				CommonUi._basicMsgBox.Activate(OnResultMsgBox, 16, null, "GiveupDispatch", null, 
					BasicMsgBox.Icon.Silver, GameData._gambleData._dispatchGiveupSilver.ToString());	//16:"포기 시 %s개를 획득할 수 없습니다."
				break;
		}
	}
}
