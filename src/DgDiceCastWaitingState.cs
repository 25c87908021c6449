/*
 * Waits for the player to cast the dice on a dungeon turn, and handles the dice gauge, the card
 * deck buttons and the map viewer in the meantime. Activate registers OnClick as the UI button
 * handler and, unless auto play applies, sets up the dice buttons. Update first waits for the
 * chapter title to hide, then either runs the auto-play timer or animates the gauge while the dice
 * button is held. ProcessStartDice stores the dice-control index and the resulting move count,
 * then sets _bControlSuccess. A later Update calls HandleCast once the control effect finishes,
 * and HandleCast sets _isEnd. Deactivate unregisters the handler and closes the map viewer and
 * popup UIs.
 */
using UnityEngine;

public class DgDiceCastWaitingState : DgState
{
    public DgDiceCastWaitingState()
    {
    }

    /// <summary>
    /// Returns the index chosen by the last ProcessStartDice, which is clamped to the range 0 to 6.
    /// </summary>
    public int GetDiceControl()
    {
        return _diceControlIndex;
    }

    public DgMapViewerAction GetMapViewer()
    {
        return _mapViewer;
    }

    /// <summary>
    /// The map viewer is created once here. Every Activate and Deactivate after that reuses the
    /// same instance.
    /// </summary>
    public override void Init()
    {
        base.Init();

        _mapViewer = new DgMapViewerAction();
        _mapViewer.Init();
    }

    public override DgState.Type GetStateType()
    {
        return DgState.Type.DiceCastWaiting;
    }

    public override void Activate()
    {
        base.Activate();

        // Routes UI button clicks to OnClick until Deactivate unregisters it.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

        _mapViewer.Activate();

        _isEnd = false;

        // Auto play skips the button setup only while the chapter title is hidden. Otherwise the
        // manual setup below runs, and Update later reveals the controls once the title closes.
        if (GameData._userData._autoPlay && Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf == false)
        {
            _diceStartActivate = true;
        }
        else
        {
            Pj1._dungeon._dungeonUi._dgDiceControlAction.SetGauge(-1f);
            // While the chapter title is showing, the dice button and card deck are hidden.
            // _diceStartActivate is cleared so Update waits for the title before showing them.
            if (Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf == true)
            {
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceButton(false);
                Pj1._dungeon._dungeonUi._dgCardDeckAction.HideCardDeck();
                _diceStartActivate = false;
            }
            Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDicePressButtonActive(true);
            Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceReleaseButtonActive(false);
            // Resetting this flag makes the next press start with the delay phase before the gauge
            // moves.
            _diceDelayFlag = false;
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();

        _mapViewer.Deactivate();

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        Pj1._dungeon._cardReviveUi.Deactivate();

        Pj1._dungeon._cardReviveUi.Deactivate();

        Pj1._dungeon._pauseMenuUi.Deactivate();
    }

    public override void Update()
    {
        // Until the title hides, Update does nothing else. It then reveals the controls once and
        // subtracts the first-start delay from the auto timer. For example, with a first-start
        // delay of 1 and a page-change delay of 0.5, the timer starts at -1, and the first auto
        // roll fires after 1.5 seconds of eligible time.
        if (!_diceStartActivate)
        {
            if (Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf == false)
            {
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceButton(true);
                Pj1._dungeon._dungeonUi._dgCardDeckAction.ShowCardDeck();
                Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(true);
                Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>().Play("UpsideUI_set", 0);
                _diceStartActivate = true;
                _autoChangeTimer -= Pj1._dungeon._dungeonUi._cpDungeonPlayData._autoPlayFirstStartDelay;
                Pj1._dungeon._dungeonUi._dgCardDeckAction.SetActiveUpdate(true);
            }
            return;
        }

        // After the dice are started, this waits for the control effect to finish before ending
        // the state. The return blocks all other input until then.
        if (_bControlSuccess == true && _isEnd == false)
        {
            if (Pj1._dungeon._dungeonUi._dgDiceControlAction.IsControlDiceEffect() == false)
            {
                HandleCast();
            }
            return;
        }

        // Auto play ignores manual input. The timer pauses while a message box is open, and it
        // only grows while the dice are active and the card deck is neither open nor stopping.
        if (GameData._userData._autoPlay == true)
        {
            if (CommonUi._basicMsgBox.IsActive() == true)
            {
                return;
            }

            if (Pj1._dungeon._dungeonUi != null
            && Pj1._dungeon._dungeonUi._dgDiceControlAction != null
            && Pj1._dungeon._dungeonUi._dgDiceControlAction.IsDiceActive() == true
            && Pj1._dungeon._dungeonUi._dgCardDeckAction != null
            && Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() == false
            && Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction() == false
            )
            {
                _autoChangeTimer += Time.deltaTime;

                if (_autoChangeTimer >= Pj1._dungeon._dungeonUi._cpDungeonPlayData._autoPlayDicePageChangeDelay)
                {
                    _autoChangeTimer = 0f;
                    ProcessStartDice();
                }
            }
            return;
        }

        //
        if (!Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() &&
        !Pj1._dungeon._cardUseAction.IsActive() &&
        !Pj1._optionPopupPage.IsActive())
        {
            _mapViewer.Update();
        }

        //
        if (Pj1._dungeon._dungeonUi._dgDiceControlAction.isActiveDicePressButton() == false && _bControlSuccess == false)
        {
            Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDicePressButtonActive(true);
        }
        //
        if (_isPress)
        {
            if (false == _diceDelayFlag)
            {
                _pressTimer += Time.deltaTime;
                if (_pressTimer >= Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugeDelayTime)
                {
                    _diceDelayFlag = true;
                    _pressTimer = 0f;
                }

                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetGauge(0);
            }
            else
            {
                // 上昇
                if (_isDiceGaugeUp == true)
                {
                    _pressTimer += Time.deltaTime;
                    // 折り返し
                    if (_diceGaugeMax < _pressTimer)
                    {
                        _isDiceGaugeUp = false;
                        float diceGaugeMiniCheckOver = _pressTimer - _diceGaugeMax;
                        _pressTimer = _diceGaugeMax - diceGaugeMiniCheckOver;
                    }
                }
                // 下降
                else
                {
                    _pressTimer -= Time.deltaTime;
                    // 折り返し
                    if (_diceGaugeMin > _pressTimer)
                    {
                        _isDiceGaugeUp = true;
                        float diceGaugeMaxCheckOver = _diceGaugeMin - _pressTimer;
                        _pressTimer = _diceGaugeMin + diceGaugeMaxCheckOver;
                        float maxPow = _diceGaugeMax / Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugeMaxTime;
                        _diceGaugeMax -= Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugeTimeOffset;
                        if (_diceGaugeMax <= Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugeMinTime)
                        {
                            _diceGaugeMax = Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugeMinTime;
                        }
                    }
                }

                if (_pressTimer > _diceGaugeMin)
                {
                    // Normalizes the timer to the 0 to 1 range. With _diceGaugeMin at its initial
                    // 0 and a max of 0.8, a timer of 0.4 gives 0.5.
                    float gaugeValue = (_pressTimer - _diceGaugeMin) / (_diceGaugeMax - _diceGaugeMin);
                    Pj1._dungeon._dungeonUi._dgDiceControlAction.SetGauge(gaugeValue);
                }
            }
        }
    }

    public override void LateUpdate()
    {
    }

    public override bool IsEnd()
    {
        return _isEnd;
    }

    /// <summary>
    /// Ends the state after the dice-control effect. Clearing _bControlSuccess lets the next
    /// activation accept input again, and the gauge is set back to the same -1 that Activate uses.
    /// </summary>
    public void HandleCast()
    {
        bool bForce = true;

        //--------------------------------------------------
        // check my state
        //--------------------------------------------------

        Util.Assert(IsActive() == bForce, "");
        Util.Assert(!IsEnd(), "");

        _isEnd = true;
        _bControlSuccess = false;

        _mapViewer.ReflashPosition();

        Pj1._dungeon._dungeonUi._dgDiceControlAction.SetGauge(-1f);
    }

    /// <summary>
    /// Every click cancels any map-viewer move first. Clicks are then ignored while a cast is
    /// pending, during auto play, or while the pause menu or option popup is open.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        _mapViewer.MoveCancle();

        if (_bControlSuccess == true)
        {
            return;
        }

        if (GameData._userData._autoPlay == true)
        {
            return;
        }

        if (Pj1._dungeon._pauseMenuUi.isActive() == true) 
        {
            return;
        }
        
        if(Pj1._optionPopupPage.IsActive() == true)
        {
            return;
        }

        switch (uiObj.name)
        {
        case "Bn_card_cancle":
            if (!Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction())
            {
                Pj1._dungeon._dungeonUi._dgCardDeckAction.Stop();
                _mapViewer.MoveCancle();
            }
            break;


        default:
            // Slot names carry a 1-based number, so "Bn_card_slot_3" maps to deck index 2. A slot
            // is used only while the deck is open and not stopping. A null or locked card
            // refreshes the deck instead, and the deck is stopped in both cases. Convert.ToInt32
            // throws FormatException if the suffix is not a number.
            if (uiObj.name.StartsWith("Bn_card_slot_"))
            {
                int cardSlot = -1;
                if (Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() == false)
                {
                }
                else
                {
                    if (Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction() == true)
                    {

                    }
                    else
                    {
                        cardSlot = System.Convert.ToInt32(uiObj.name.Substring("Bn_card_slot_".Length)) - 1;
                        Util.Assert(cardSlot != -1, "");
                        ItemData.Item cardData = GameData._dungeonData._cardDeck[cardSlot] as ItemData.Item;
                        if (cardData != null && cardData._isLocked == false)
                        {
                            Pj1._dungeon._cardUseAction.Activate(cardSlot, uiObj.transform.localPosition);
                        }
                        else
                        {
                            Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();
                        }

                        Pj1._dungeon._dungeonUi._dgCardDeckAction.Stop();
                    }
                }
            }
            break;
        }

        //
        if (Pj1._dungeon._cardUseAction.IsActive() == true)
        {
            return;
        }

        //
        if (Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() == true)
        {
            return;
        }

        if (Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction())
        {
            return;
        }

        _mapViewer.StopPosition();

        switch (uiObj.name)
        {   
        case "Bn_Pause":

            Pj1._dungeon._pauseMenuUi.Activate();

            break;
        // The dice button toggles. The first click resets the timer, sets the gauge rising from
        // _gaugeMaxTime as its top and shows the release button. The second click starts the dice.
        case "Btn_diceImg":

            _mapViewer.ReflashPosition();

            if (_isPress)
            {
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnAnimation(false);
                ProcessStartDice();
            }
            else
            {
                _pressTimer = 0f;
                _isDiceGaugeUp = true;
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceReleaseButtonActive(true);
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceBtnAnimation(true);
                _diceGaugeMax = Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugeMaxTime;
            }

            _isPress = !_isPress;

            break;
        case "Bn_OpenDevMenu":

            Pj1._optionPopupPage.Activate();

            break;
        // Opens the deck only when it is not stopping, holds at least one card, and the tutorial
        // is not hiding it.
        case "Bn_card_active":

            if (Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction())
            {
                return;
            }

            if (GameData._dungeonData._cardDeck.Count == 0)
            {
                break;
            }

            if (TutorialGlobalData._chapterCardDeckHide == true)
            {
                break;
            }

            Pj1._dungeon._dungeonUi._dgCardDeckAction.Start();
            break;
        }
    }

    /// <summary>
    /// Clamps the control index so that values of 7 or more, and values of 0 or less, become 0. For
    /// example, 7 becomes 0 and 3 stays 3. The index is then appended to _diceControlList, or 0 is
    /// appended under the tutorial manager. DgDailyNodeEventState pops _diceNoList only when that
    /// list is non-empty. The move count comes from Util.GetExtractDice, applied to the front dice
    /// value.
    /// </summary>
    private void ProcessStartDice()
    {   
        Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceReleaseButtonActive(true);
        _diceControlIndex = Pj1._dungeon._dungeonUi._dgDiceControlAction.GetDiceControlIndex();


        if (_diceControlIndex >= 7)
        {
            _diceControlIndex = 0;
        }

        if (_diceControlIndex <= 0)
        {
            _diceControlIndex = 0;
        }

        // 次のダイス目のために元のダイス目を保存する
        if (Pj1._tutorialMgr != null)
        {
            Pj1._dungeon._diceControlList.Add(0);
        }
        else
        {
            Pj1._dungeon._diceControlList.Add(_diceControlIndex);
        }

        _bControlSuccess = true;
        Pj1._dungeon._dungeonUi._dgDiceControlAction.PlayDiceGaugeControlEffect();

        // ダイス制御でダイスが変更された場合、練習モードのボタンを消して強制的にダイスを変更する。

        if (_diceControlIndex > 0)
        {
            int nextMoveCount = (int)Pj1._dungeon._diceNoList[0];
            if (Pj1._tutorialMgr != null)
            {
                nextMoveCount = Util.GetExtractDice(nextMoveCount, 0);
            }
            else
            {
                nextMoveCount = Util.GetExtractDice(nextMoveCount, _diceControlIndex);
            }
            Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount = nextMoveCount;
            // When the extracted move equals the control index, both dice buttons are hidden.
            if (nextMoveCount == _diceControlIndex)
            {
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDicePressButtonActive(false);
                Pj1._dungeon._dungeonUi._dgDiceControlAction.SetDiceReleaseButtonActive(false);
                _pressTimer = 0f;
            }
        }
        else
        {
            int nextMoveCount = (int)Pj1._dungeon._diceNoList[0];
            nextMoveCount = Util.GetExtractDice(nextMoveCount, 0);
            Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount = nextMoveCount;
        }
        _pressTimer = 0f;
        _isDiceGaugeUp = true;
    }

    //--------------------------------------------------
    // private
    //--------------------------------------------------
    private DgMapViewerAction _mapViewer;
    private bool _isEnd = false;
    /// <summary>
    /// True between the first and second click on the dice button.
    /// </summary>
    private bool _isPress = false;
    /// <summary>
    /// Shared by the delay phase and the gauge oscillation, and reset to 0 between them.
    /// </summary>
    private float _pressTimer = 0;
    /// <summary>
    /// Set to _gaugeMaxTime on each new press, then shrunk on every bottom bounce.
    /// </summary>
    private float _diceGaugeMax = 0;
    private float _diceGaugeMin = 0;
    private bool _isDiceGaugeUp = true;
    private bool _diceDelayFlag = false;
    private int _diceControlIndex;              // サイコロ制御で操作したサイコロのインデックス
    private bool _bControlSuccess = false;      // ダイスコントロール用フラグ
    private bool _diceStartActivate = false;    // ダイスコントロールアクティブ用フラグ
    /// <summary>
    /// Not reset in Activate. It can go negative after the first-start delay is subtracted.
    /// </summary>
    private float _autoChangeTimer = 0;
}
