/*
 * Runs one expedition battle, from team editing to the result screen. Active creates a new global
 * battle player, opens the pre-battle unit edit frame and hooks the top UI. The frame then calls
 * BattleStartHandler with the server output, which starts the battle from its node_battle_start
 * node, or calls BattleCancelHandler to back out. Update advances the battle until it ends and
 * then opens the result page once. Deactive tears the battle player down. Clicks and game events
 * are ignored while inactive, and Init must run first because it wires the handlers.
 */
using UnityEngine;
using System.Xml;

public class ExpeditionBattle
{
    bool _isActive = false;
    
    XmlDocument _battleDoc;

    UnitEditFrame _unitEdit_beforeBattle;
    ExpeditionBattleResultPage _resultPage;

    public void Init() {
        _unitEdit_beforeBattle = new UnitEditFrame();
        _unitEdit_beforeBattle.Init();
        _unitEdit_beforeBattle._expeditionBattleStartHandler = BattleStartHandler;
        _unitEdit_beforeBattle._expeditionBattleCancelHandler = BattleCancelHandler;

        _resultPage = new ExpeditionBattleResultPage();
        _resultPage.Init(this);
        // Registers this object for UI clicks; Uninit removes the registration before the frames
        // are released.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }
    public void Uninit() {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        _unitEdit_beforeBattle.Uninit();
        _unitEdit_beforeBattle = null;
        _resultPage.Uninit();
        _resultPage = null;
    }
    public bool IsActive() {
        return _isActive;
    }
    public void Active()
    {
        _isActive = true;

        // A new player is created on each activation and set to null by Deactive. Update and
        // LateUpdate check IsActive before touching it.
        Pj1._battlePlayer = BattlePlayer.New();
        Pj1._battlePlayer.Init(true);

        _unitEdit_beforeBattle.Active();
        Util.FadeOut();

        CommonUi._topUiOfCampPage.SetPlusHandler(TopUiHandler);
    }
    public void Deactive()
    {
        _isActive = false;

        // Sequence and environment are only shut down when a sequence is running; the player
        // itself is always uninitialised.
        if (Pj1._battlePlayer.IsActiveBattleSeq())
        {
            Pj1._battlePlayer.DeactivateBattleSeq();
            Pj1._battlePlayer.DeactivateBattleEnv();
        }
        Pj1._battlePlayer.Uninit();
        Pj1._battlePlayer = null;

        _unitEdit_beforeBattle.Deactive();

    }
    public void Update()
    {
        // This runs before the active check, so the result page keeps updating after the battle is
        // deactivated. That happens when the hero result UI closes.
        _resultPage.Update();

        if (!IsActive())
        {
            return;
        }

        if (Pj1._battlePlayer.IsActiveBattleSeq())
        {
            if (!Pj1._battlePlayer.IsEnd())
            {
                Pj1._battlePlayer.Update();
            }

            // The IsActive check on the result page keeps it from being reopened on every frame
            // after the battle ends.
            if (Pj1._battlePlayer.IsEnd() && !_resultPage.IsActive())
            {
                _resultPage.Active();
            }
        }
        _unitEdit_beforeBattle.Update();
    }
    public void LateUpdate() {

        if (!IsActive())
        {
            return;
        }

        if (Pj1._battlePlayer.IsActiveBattleSeq() && !Pj1._battlePlayer.IsEnd())
        {
            Pj1._battlePlayer.LateUpdate();
        }
    }
    public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData) {
        if (!IsActive())
        {
            return false;
        }

        switch (gameEvent)
        {
            default:
                {
                    return false;
                }
        }
    }
    public void OnClick(GameObject uiObj) {
        if (!IsActive()) {
            return;
        }

        // Buttons are matched by object name.
        switch (uiObj.name)
        {
            case "Bn_GiveUpBattle":
                // The "GiveUpExpedition" tag is passed as the second custom data, and
                // OnMsgBoxResult checks it before giving up.
                CommonUi._basicMsgBox.Activate(OnMsgBoxResult, 106, null, null, "GiveUpExpedition");
                break;
            case "Bn_Close":
                {
                    Deactive();
                    // Closing deactivates the battle and reactivates the current stage page.
                    Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
                    break;
                }
        }
    }

    /// <summary>
    /// Order matters. The edit frame and top UI are hidden, the battle type is set and the
    /// left-team environment built before the sequence starts. The heroes' status is then recorded
    /// for the result page.
    /// </summary>
    void BattleStartHandler(XmlDocument outputDoc)
    {

        _unitEdit_beforeBattle.Deactive();
        CommonUi._topUiOfCampPage.Deactive();
        Pj1._battlePlayer._battleType = BattlePlayer.BattleType.ExpeditionBattle;
        Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle("normal", false, null, null, BattlePlayer.Team.left);
        XmlNode battleStartNode = outputDoc.DocumentElement.SelectSingleNode("./node_battle_start");

        Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle(battleStartNode, null);
        _resultPage.SetHeroPreStatus();
    }

    void BattleCancelHandler() {
        _unitEdit_beforeBattle.Deactive();
        Deactive();
    }

    public void OnMsgBoxResult(BasicMsgBox.Button button, System.Object customData01, System.Object customData02) {
        // Button02 with the give-up tag deactivates the battle and sends expedition_end. Any other
        // button sets the player's play order back to Play.
        if (button == BasicMsgBox.Button.Button02) {
            string _type = customData02 as string;
            if (_type == "GiveUpExpedition") {
                Deactive();
                Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput(), true);
            }
        } else {
            Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Play;
        }
    }

    /// <summary>
    /// The top UI plus button deactivates the battle and always reports true.
    /// </summary>
    bool TopUiHandler(ShopCashPage.Tab tab) {
        bool result = true;
        Deactive();
        return result;
    }
}
