/*
 * Runs the popup where heroes are placed into a dispatch slot before being sent out. Init creates
 * and owns a DispatchPrepareHeroController, which moves heroes between the navigator list and the
 * prepare slots and calls RefreshDispatchNeeds after each change to recompute the dispatch time
 * and parameter node. Pressing Bn_Dispatch with enough food enters WaitingClose, plays the
 * food-consume animation and sends dispatch_start. The popup closes and the dispatch list is
 * re-requested only after both the animation callback and the DispatchStartOutput event have
 * arrived, in either order.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class DispatchPreparePopup {
    DispatchPage _dispatchPage;
    public DispatchPrepareHeroController _dispatchPrepareHeroController;

    enum State {
        None,
        WaitingClose,
    }

    public uint _dispatchInfoSlotId;
    /// <summary>
    /// Marks that no dispatch time has been computed; Activate resets to it, and OnClick only
    /// dispatches when the time is above zero.
    /// </summary>
    public const int kInvalidDispatchReqTime = -1;
    public int _dispatchInfoReqTime = kInvalidDispatchReqTime;
    /// <summary>
    /// Filled through the ref argument of CalcDispatchTime and sent with the dispatch_start
    /// request; cleared on Activate and Deactivate so a value from an earlier slot is not reused.
    /// </summary>
    XmlElement _dispatchParamNode;

    bool _isActive;
    State _state;

    AnimatorPlayer _costAni;
    /// <summary>
    /// One of the two conditions for closing after a dispatch; the other is the page's
    /// _waiting_dispatch_start_output being false.
    /// </summary>
    bool _waitingCloseCostAniDone;

    //==================================================
    // Interface

    public void Init(DispatchPage dispatchPage) {
        _dispatchPage = dispatchPage;
        _dispatchPrepareHeroController = new DispatchPrepareHeroController();
        _dispatchPrepareHeroController.Init(_dispatchPage);

        // Looked up under the info frame's popup transform, so the page's _dispatchInfoFrame must
        // already be set up before Init.
        _costAni = _dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr.Find("Bn_Dispatch/CostAni").GetComponent<AnimatorPlayer>();

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    public void Uninit() {
        _dispatchPage = null;
        _dispatchPrepareHeroController.Uninit();
        _dispatchPrepareHeroController = null;

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);
    }

    public bool IsActive() {
        return _isActive;
    }

    /// <summary>
    /// The slot id must be stored before the controller's Activate, because that call ends in
    /// RefreshDispatchNeeds, which reads _dispatchInfoSlotId and the frame's hero cells.
    /// </summary>
    public void Activate(uint slotId) {
        _isActive = true;

        Util.Assert(_dispatchPage._slotDict.ContainsKey(slotId), "");
        _dispatchInfoSlotId = slotId;
        _dispatchInfoReqTime = kInvalidDispatchReqTime;
        _dispatchParamNode = null;
        _dispatchPage._dispatchInfoFrame.Activate(DispatchInfoFrame.Type.Prepare);
        _dispatchPage._dispatchInfoFrame.ComposeMonsterInfo(slotId);

        _dispatchPrepareHeroController.Activate();

        _costAni.gameObject.SetActive(false);

        _state = State.None;
    }
    public void Deactivate() {
        _isActive = false;

        _dispatchParamNode = null;
        _dispatchPage._dispatchInfoFrame.Deactivate();

        _dispatchPrepareHeroController.Deactivate();
        // Restores the bottom hero list with the current filter, since the controller's Activate
        // replaced it with the team list minus heroes already on dispatch.
        _dispatchPage.ResetBottomHeroList(_dispatchPage._heroNaviPage.GetCurFilterId());
    }

    /// <summary>
    /// Computes time from the slot's monster and the heroes in non-empty prepare cells; the food
    /// label shows the slot's cost, which does not depend on the heroes.
    /// </summary>
    public void RefreshDispatchNeeds() {
        uint monsterId = _dispatchPage._slotDict[_dispatchInfoSlotId]._monsterId;
        List<uint> heroCodeList = _dispatchPrepareHeroController.GetPrepareHeroCodeList();
        _dispatchInfoReqTime = DispatchUtil.CalcDispatchTime(monsterId, heroCodeList, ref _dispatchParamNode);
        DispatchUtil.SetDispatchTime(_dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr, _dispatchInfoReqTime);

        DispatchSlot slot = _dispatchPage._slotDict[_dispatchInfoSlotId];
        UILabel foodLabel = _dispatchPage._dispatchInfoFrame._dispatchInfoPopupTr.Find("Bn_Dispatch/Label_food").GetComponent<UILabel>();
        foodLabel.text = slot._food.ToString();
    }

    /// <summary>
    /// Callback when Food_Consume finishes; it closes the popup only if the server reply has
    /// already cleared the waiting flag.
    /// </summary>
    void OnFoodConsumeAniDone() {
        Util.Assert(_state == State.WaitingClose, "");
        _costAni.gameObject.SetActive(false);
        _waitingCloseCostAniDone = true;
        // The same check runs in OnGameEvent, so whichever of the two arrives last closes the
        // popup. If the server reply comes first, OnGameEvent clears the flag but finds the
        // animation not done; this callback then closes.
        if (_waitingCloseCostAniDone &&
            !_dispatchPage._waiting_dispatch_start_output) {
            _dispatchPage.CloseDispatchPreparePopup();
            _dispatchPage.SendDispatchListProtocol(0);
        }
    }

    /// <summary>
    /// Returns true only when the event was handled here, so other handlers can tell it was
    /// consumed.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
        if (!IsActive()) {
            return false;
        }
        switch (gameEvent) {
        case Pj1.GameEvent.DispatchStartOutput:
            //
            // 파견 시작
            //
            Util.Assert(_state == State.WaitingClose, "");
            _dispatchPage._waiting_dispatch_start_output = false;
            if (_waitingCloseCostAniDone &&
                !_dispatchPage._waiting_dispatch_start_output) {
                _dispatchPage.CloseDispatchPreparePopup();
                _dispatchPage.SendDispatchListProtocol(0);
            }
            return true;
        }
        return false;
    }

    public void OnClick(GameObject uiObj) {
        if (!IsActive()) {
            return;
        }
        // Clicks are ignored while waiting to close or while the dispatch list request is pending,
        // which keeps a second dispatch_start from being sent.
        if (_state == State.WaitingClose) {
            return;
        }
        if (_dispatchPage._waiting_dispatch_list_output) {
            return;
        }

        switch (uiObj.name) {
        case "Bn_Close":
        case "Bn_CloseDispatchInfoPopup":
            _dispatchPage.CloseDispatchPreparePopup();
            break;
        case "Bn_Dispatch":
            List<uint> heroCodeList = _dispatchPrepareHeroController.GetPrepareHeroCodeList();
            // With no hero placed the button does nothing; with a time of zero or less message 28
            // is shown.
            if (heroCodeList.Count > 0) {
                if (_dispatchInfoReqTime > 0) {
                    DispatchSlot slot = _dispatchPage._slotDict[_dispatchInfoSlotId];
                    if (GameData._userData._food < slot._food) {
                        // The "BuyFood" string is the tag OnResultMsgBox matches to send the
                        // player to the food shop.
                        CommonUi._basicMsgBox.Activate(OnResultMsgBox, 
                                                       TextMacro.MODE_ID.Id_AlertMessages_MessageData_76,
                                                       null, 
                                                       null, 
                                                       "BuyFood",
                                                       BasicMsgBox.Icon.Food,
                                                       slot._food.ToString());
                    } else {
                        Util.Assert(_dispatchInfoReqTime > 0, "");
                        // The server request takes hero ids, so each prepare hero code is mapped
                        // to its id through the hero data.
                        List<uint> heroIdList = new List<uint>();
                        foreach (uint heroCode in heroCodeList) {
                            heroIdList.Add(GameData._heroData.GetHeroDataFromCode(heroCode)._id);
                        }

                        _state = State.WaitingClose;
                        _waitingCloseCostAniDone = false;
                        UILabel costLabel = _costAni.gameObject.transform.Find("Label").GetComponent<UILabel>();
                        costLabel.text = Util.GetComma(slot._food);
                        _costAni.gameObject.SetActive(true);
                        _costAni.AnimatorPlayCallback("Food_Consume", OnFoodConsumeAniDone, false);
                        Util.Assert(!_dispatchPage._waiting_dispatch_start_output, "");
                        // Set before the request so the DispatchStartOutput handler can clear it;
                        // the assert above catches an overlapping dispatch.
                        _dispatchPage._waiting_dispatch_start_output = true;
                        Pj1.RequestWww("dispatch_start", Protocol.DispatchStart.MakeInput(slot, _dispatchInfoReqTime, _dispatchParamNode, heroIdList), true);
                    }
                } else {
                    CommonUi._basicMsgBox.Activate(OnResultMsgBox, TextMacro.MODE_ID.Id_AlertMessages_MessageData_28);
                }
            }
            break;
        case "Bn_Delete":
            // A delete button sits under a PrepareHeroSlot_N object; "PrepareHeroSlot_2" gives
            // slot index 2. Convert.ToInt32 throws on a non-numeric suffix.
            string parentName = uiObj.transform.parent.gameObject.name;
            if (parentName.StartsWith("PrepareHeroSlot_")) {
                int slotIdx = Convert.ToInt32(parentName.Substring("PrepareHeroSlot_".Length));
                _dispatchPrepareHeroController.OnPrepareHeroSlotDelete(slotIdx);
            } else {
                Util.Assert(false, "");
            }
            break;
        default:
            // Slot clicks play the touch sound and feed the controller's edit state machine.
            if (uiObj.name.StartsWith("PrepareHeroSlot_")) {
                Pj1._soundMgr.AddSound("sfx_ui_touch_ver1", false);
                int slotIdx = Convert.ToInt32(uiObj.name.Substring("PrepareHeroSlot_".Length));
                _dispatchPrepareHeroController.OnPrepareHeroSlotSelection(slotIdx);
            }
            break;
        }
    }

    /// <summary>
    /// The No button does nothing; any other button does nothing either unless the box carried the
    /// BuyFood tag, in which case the popup closes and the next page becomes the cash shop on its
    /// Food tab.
    /// </summary>
    public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02) {
        switch (button) {
        case BasicMsgBox.Button.No:
            break;
        default:
            string customId = customData02 as string;
            if (customId == "BuyFood") {
                _dispatchPage.CloseDispatchPreparePopup();
                ShopCashPage shopCashPage = (ShopCashPage)(Pj1._gameMgr._stageMgr._curStage._pageTable[typeof(ShopCashPage).Name]);
                shopCashPage._tabPage = ShopCashPage.Tab.Food;
                _dispatchPage.SetNextPage(typeof(ShopCashPage).Name);
            }
            break;
        }
    }
}
