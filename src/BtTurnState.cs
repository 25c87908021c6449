/*
 * Drives the battle one turn at a time. When manual play is possible, each step asks HtCore to
 * prepare a turn. If the actor is the user's own left-side hero in a manual battle, the action
 * select page opens and the state waits for ProcessManualBattleTurn; otherwise the turn is
 * processed at once. When manual play is not possible, turns are replayed from a pvp simulation
 * turn list by count. Turn-end handlers get each finished turn's count before that turn is
 * deactivated. IsEnd is true one second after no turn remains.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

public class BtTurnState : BtBaseState
{
    public delegate void TurnEndHandler(int endTurnCount);

    /// <summary>
    /// Ing: turns are playing. Select: waiting for the user's choice. End: no turns remain.
    /// </summary>
    private enum InternalState
    {
        Ing,
        Select,
        End
    }

    private List<BtTurnState.TurnEndHandler> _turnEndHandlerList = new List<BtTurnState.TurnEndHandler>();

    private XmlNode _pvpSimTurnListNode;

    /// <summary>
    /// The count of the next simulated turn to look up, starting at 0.
    /// </summary>
    private int _pvpSimTurnIdx;

    private BtTurnState.InternalState _internalState;

    /// <summary>
    /// IsEnd stays false until Time.time passes this value, which is set one second after End.
    /// </summary>
    private float _endTime;

    private Turn _curTurn;

    /// <summary>
    /// Collects every non-empty user selection in order. It is recreated on each Activate.
    /// </summary>
    public StringBuilder _userSelResults;

    public void RegisterTurnEndHandler(BtTurnState.TurnEndHandler newHandler)
    {
        // Registering the same handler twice is flagged by the assert.
        Util.Assert(!this._turnEndHandlerList.Contains(newHandler), string.Empty);
        this._turnEndHandlerList.Add(newHandler);
    }

    public void UnRegisterTurnEndHandler(BtTurnState.TurnEndHandler handler)
    {
        bool value = true;
        Util.Assert(this._turnEndHandlerList.Contains(handler) == value, string.Empty);
        this._turnEndHandlerList.Remove(handler);
    }

    public override BtBaseState.Type GetStateType()
    {
        return BtBaseState.Type.Turn;
    }

    public BtTurnState(BattlePlayer battle) : base(battle)
    {
    }

    public void Init(XmlNode pvpSimTurnListNode = null)
    {
        this._pvpSimTurnListNode = pvpSimTurnListNode;
        this._pvpSimTurnIdx = 0;
    }

    public override void Uninit()
    {
        base.Uninit();
    }

    public override void Activate()
    {
        base.Activate();
        this._internalState = BtTurnState.InternalState.Ing;
        this._endTime = 0f;
        this._curTurn = null;
        this._userSelResults = new StringBuilder();
        // DoNext runs here, so the first turn starts during Activate rather than on the first
        // Update.
        this.DoNext();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (Pj1._battlePlayer._btActionSelectPage.IsActive())
        {
            Pj1._battlePlayer._btActionSelectPage.Deactivate();
        }
        // The message box is closed only when it is open with index 800.
        if (CommonUi._basicMsgBox.IsActive() && CommonUi._basicMsgBox._msgIndex == 800)
        {
            CommonUi._basicMsgBox.Deactivate();
        }
    }

    public override bool IsEnd()
    {
        return this._internalState == BtTurnState.InternalState.End && Time.time > this._endTime;
    }

    private void DoNext()
    {
        Util.Assert(this._internalState == BtTurnState.InternalState.Ing, string.Empty);
        // Before the next turn starts, the handlers are called with the finished turn's count, and
        // then the turn is deactivated.
        if (this._curTurn != null)
        {
            for (int i = 0; i < this._turnEndHandlerList.Count; i++)
            {
                if (this._turnEndHandlerList[i] != null)
                {
                    this._turnEndHandlerList[i](this._curTurn._turnCount);
                }
            }
            this._curTurn.Deactivate();
            this._curTurn = null;
        }
        // While paused, the state stays Ing with no current turn, so Update calls DoNext again
        // every frame until the play order changes.
        if (Pj1._battlePlayer._playOrder == BattlePlayer.PlayOrder.Pause)
        {
            return;
        }
        if (Pj1._battlePlayer._isBtManualPossible)
        {
            // The buffer starts at 1 MiB (1048576 = 1024 × 1024) characters for the XML that
            // HtCore writes.
            StringBuilder stringBuilder = new StringBuilder(1048576);
            int prepareResult = HtCore.PrepareTurn(this._battle.IsManualBattle(), stringBuilder);
            // A result of -1 means no turn is left, which moves the state to End with a one-second
            // delay.
            if (prepareResult != -1)
            {
                bool userSelects = false;
                if (stringBuilder.Length > 0)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(stringBuilder.ToString());
                    XmlNode actorNode = xmlDocument.DocumentElement.SelectSingleNode("./actor");
                    string actorIid = actorNode.Attributes["iid"].Value;
                    BtHero hero = Pj1._battlePlayer.GetHero(actorIid);
                    // The user chooses only when the actor is on the left side and its
                    // _summonMasterIid is "0".
                    if (hero.GetSide() == BtHero.Side.Left && hero._summonMasterIid == "0")
                    {
                        userSelects = true;
                    }
                }
                // Both conditions are needed: the actor must be user-controlled and the battle
                // must report itself as manual. Otherwise HtCore processes the turn with no
                // selection.
                if (userSelects && 0 != Pj1._battlePlayer.IsManualBattle())
                {
                    this._internalState = BtTurnState.InternalState.Select;
                    Pj1._battlePlayer._btActionSelectPage.Activate(stringBuilder, this);
                }
                else
                {
                    this.ProcessManualBattleTurn(null);
                    // ProcessManualBattleTurn always creates _curTurn through ProcessTurn, which
                    // the assert checks.
                    Util.Assert(this._curTurn != null, string.Empty);
                }
            }
            else
            {
                this._internalState = BtTurnState.InternalState.End;
                this._endTime = Time.time + 1f;
            }
        }
        else
        {
            Util.Assert(this._pvpSimTurnListNode != null, string.Empty);
            // The post-increment looks up count 0, then 1, and so on. The first missing count ends
            // the replay.
            XmlNode turnNode = this._pvpSimTurnListNode.SelectSingleNode(string.Format("./turn[@count='{0}']", this._pvpSimTurnIdx++));
            if (turnNode != null)
            {
                this.ProcessTurn(turnNode);
            }
            else
            {
                this._internalState = BtTurnState.InternalState.End;
                this._endTime = Time.time + 1f;
            }
        }
    }

    public void ProcessManualBattleTurn(StringBuilder userSelectionResult)
    {
        Util.Assert(Pj1._battlePlayer._isBtManualPossible, string.Empty);
        // This is called from DoNext while in Ing, or from the action select page while in Select.
        Util.Assert(this._internalState == BtTurnState.InternalState.Ing || this._internalState == BtTurnState.InternalState.Select, string.Empty);
        if (userSelectionResult != null && userSelectionResult.Length > 0)
        {
            // Empty selections are not recorded, but they are still passed to HtCore.
            this._userSelResults.Append(userSelectionResult);
        }
        StringBuilder stringBuilder = new StringBuilder(1048576);
        int turnCount = HtCore.ProcessTurn(userSelectionResult, stringBuilder);
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(stringBuilder.ToString());
        // Only the turn whose count matches HtCore's returned count is played from the output.
        XmlNode turnNode = xmlDocument.DocumentElement.SelectSingleNode(string.Format("./turn_list/turn[@count='{0}']", turnCount));
        Util.Assert(turnNode != null, string.Empty);
        this.ProcessTurn(turnNode);
    }

    public void ProcessTurn(XmlNode turnNode)
    {
        this._curTurn = new Turn(turnNode);
        this._curTurn.Activate();
        // Leaving Select for Ing lets Update resume ticking the new turn.
        if (this._internalState == BtTurnState.InternalState.Select)
        {
            this._internalState = BtTurnState.InternalState.Ing;
        }
    }

    public override void Update()
    {
        switch (this._internalState)
        {
            case BtTurnState.InternalState.Ing:
                {
                    // A missing or finished turn moves straight to the next one in the same frame.
                    if (this._curTurn == null || this._curTurn.IsEnd())
                    {
                        this.DoNext();
                    }
                    else
                    {
                        this._curTurn.Update();
                    }
                    break;
                }
            case BtTurnState.InternalState.Select:
                // In Select, nothing happens until ProcessManualBattleTurn is called from outside.
                break;
            case BtTurnState.InternalState.End:
                break;
            default:
                Util.Assert(false, string.Empty);
                break;
        }
    }
}
