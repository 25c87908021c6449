/*
 * Runs the chain of node events for the node the player's marker has landed on, as one dungeon
 * state. Activate fills a queue of NodeEvent objects from the node type and from the cinema scenes
 * tied to the node's ids, then starts the first one. Update moves to the next event whenever the
 * current one reports it has ended. When the queue runs dry, DoNextEvent appends follow-up events
 * for monster nodes and a closing camera move. Every started event goes into a log, which stops
 * the post-battle chain from being queued twice. The state ends once no current event remains, and
 * Deactivate then advances the turn and records the node in the trace.
 */
using System.Collections;
using UnityEngine;
using System.Xml.XPath;


public class DgDailyNodeEventState : DgState
{
    //--------------------------------------------------
    // DgState public
    //--------------------------------------------------
    public DgDailyNodeEventState()
    {
    }

    public override DgState.Type GetStateType()
    {
        return DgState.Type.NodeEvent;
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Uninit()
    {
        base.Uninit();
    }

    public override void Activate()
    {
        base.Activate();

        //
        DgNode node = Pj1._dungeon.GetCurNode();


        // Drops the front dice value only when a dice-control entry exists. The front of
        // _diceNoList is the value ProcessStartDice reads on the next cast, so removing it here
        // moves that read on to the next stored roll.
        if (Pj1._dungeon._diceNoList.Count > 0 && Pj1._dungeon._diceControlList.Count > 0)
        {
            Pj1._dungeon._diceNoList.Remove(Pj1._dungeon._diceNoList[0]);
        }

        Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();

        // Counted before the events are queued. A count of 2 marks a fork, and a fork queues a
        // path choice for nodes that are not monster nodes.
        int nextDgNodeCount = node.GetNextDgNodeList().Count;
        switch (node.GetNodeType())
        {
        case DgNode.Type.Invalid:
            break;
        case DgNode.Type.Initial:
            break;
        // Cherry events are queued first, so they run before any camera move or cinema for the
        // node.
        case DgNode.Type.Cherry:
            _nodeEventQueue.Add(new NeDailyEatItem());
            _nodeEventQueue.Add(new NeDailyCherryAcuqire());
            break;
        default:
            break;
        }


        // Each node id gets its own scene list. The first and last flags below therefore restart
        // for every id, not once across the whole node.
        for (int i = 0; i < node.GetNodeIdCount(); i++)
        {
            ArrayList sceneNoList = Pj1._dungeon._cinemaTrigger.GetSceneNo(node.GetNodeId(i), "node", -1, null);
            for (int j = 0; j < sceneNoList.Count; j++)
            {
                // EndKeyStart使用は勝利後の最後の１つのみに有効にするため、ループの最終要素で処理。
                bool bEndKeyStart = true;
                // Worked example: with three scenes, bEndKeyStart is true only at j = 2 and
                // bStartKeyEnd only at j = 0. With a single scene, both flags are true.
                if (j < sceneNoList.Count - 1 && sceneNoList.Count > 1)
                {
                    bEndKeyStart = false;
                }

                // StartKeyEnd使用はアプローチ後の最初の１つのみに有効にするため、ループの先頭で処理。
                bool bStartKeyEnd = true;
                if (j > 0)
                {
                    bStartKeyEnd = false; 
                }

                _nodeEventQueue.Add(new NeCamMove(this));
                _nodeEventQueue.Add(new NeCinema((int)sceneNoList[j], NeCinema.CnType.None, "DgDailyNodeEventState.Activate node", bStartKeyEnd, bEndKeyStart));
            }
        }

        // Monster nodes only queue the battle setup and the battle here. The retry, post-battle
        // and path-choice events are added later in DoNextEvent, after the queue empties.
        if (node.GetNodeType() == DgNode.Type.Monster)
        {
            _nodeEventQueue.Add(new NeBattlePre());
            _nodeEventQueue.Add(new NeDailyBattle());
        }

        // The fork path choice is skipped for monster nodes because DoNextEvent queues it after
        // the battle.
        if (node.GetNodeType() != DgNode.Type.Monster)
        {
            if (nextDgNodeCount == 2)
            {
                _nodeEventQueue.Add(new NePathChoice());
            }
        }

        //
        DoNextEvent();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Clearing the log lets the next activation's post-battle check start from nothing.
        _nodeEventLog.Clear();


        // The asserts expect every event to have been consumed, and the fields are reset either
        // way.
        Util.Assert(_curNodeEvent == null, "");
        _curNodeEvent = null;

        Util.Assert(_nodeEventQueue.Count == 0, "");
        _nodeEventQueue.Clear();

        //
        Pj1._dungeon._curTurnNo++;

        DgNode node = Pj1._dungeon.GetCurNode();

        // The node's first id is appended to the trace. The assert expects it to differ from the
        // last traced id, so the same node is not recorded twice in a row.
        DgNode.NodeId nextNodeId = node.GetNodeId(0);
        if (GameData._dungeonData._nodeTrace.Count > 0)
        {
            DgNode.NodeId oldNodeId = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTrace.Count - 1];
            Util.Assert(nextNodeId != oldNodeId, "");
        }

        GameData._dungeonData._nodeTrace.Add(nextNodeId);
    }

    /// <summary>
    /// Ends the current event, refills the queue if it is empty, then starts the next queued event
    /// and logs it. If nothing gets queued, _curNodeEvent stays null, and IsEnd reads that as the
    /// state being finished.
    /// </summary>
    private void DoNextEvent()
    {
        bool _isForce = true;

        if (_curNodeEvent != null)
        {
            // Update reaches this only when the current event reports IsEnd, and Activate reaches
            // it with no current event, so the assert expects an ended event here.
            Util.Assert(_curNodeEvent.IsEnd() == _isForce, "");
            _curNodeEvent.Deactivate();
            _curNodeEvent = null;
        }

        //

        if (_nodeEventQueue.Count == 0)
        {
            DgNode node = Pj1._dungeon.GetCurNode();

            // MapNode Retry.
            if (_nodeEventQueue.Count == 0 && node.GetNodeType() == DgNode.Type.Monster)
            {
                // A lost battle with retry allowed queues just another battle, without
                // NeBattlePre. Each time the queue drains again, the win and retry flags are
                // checked afresh.
                if (!node._monsterNodeData._isWin && node._monsterNodeData._isRetry)
                {
                    _nodeEventQueue.Add(new NeDailyBattle());
                }
                else
                {
                    bool isNeDailyBattlePost = false;

                    // Scanning the log keeps the post-battle chain to once per activation. Without
                    // it, every drain after those events would queue NeDailyBattlePost again.
                    foreach(NodeEvent nodeEvent in _nodeEventLog)
                    {
                        if(nodeEvent.GetNodeEventType() == "NeDailyBattlePost")
                        {
                            isNeDailyBattlePost = true;
                            break;
                        }
                    }

                    if (!isNeDailyBattlePost)
                    {
                        _nodeEventQueue.Add(new NeDailyBattlePost());
                        //
                        for (int i = 0; i < node.GetNodeIdCount(); i++)
                        {
                            // Uses the same first and last flag scheme as Activate, but for scenes
                            // tagged "node_battle_exit", without a camera move before each scene.
                            ArrayList sceneNoList = Pj1._dungeon._cinemaTrigger.GetSceneNo(node.GetNodeId(i), "node_battle_exit", -1, null);
                            for (int j = 0; j < sceneNoList.Count; j++)
                            {
                                // EndKeyStart使用は戦闘後の最後の１つのみに有効にするため、ループの最終要素で処理。
                                bool bEndKeyStart = true;
                                if (j < sceneNoList.Count - 1 && sceneNoList.Count > 1)
                                {
                                    bEndKeyStart = false; 
                                }

                                // StartKeyEnd使用は戦闘アプローチ後の最初の１つのみに有効にするため、ループの先頭で処理。
                                bool bStartKeyEnd = true;
                                if (j > 0)
                                {
                                    bStartKeyEnd = false; 
                                }

                                _nodeEventQueue.Add(new NeCinema((int)sceneNoList[j], NeCinema.CnType.None, "DgDailyNodeEventState.DoNextEvent node_battle_exit", bStartKeyEnd, bEndKeyStart));
                            }
                        }
                        //
                        int count = node.GetNextDgNodeList().Count;
                        // The node is expected to have 0 to 2 next nodes. Only a fork of 2 queues
                        // a camera move followed by a path choice.
                        Util.Assert(0 <= count && count <= 2, "");
                        if (count == 2)
                        {
                            _nodeEventQueue.Add(new NeCamMove(this));
                            _nodeEventQueue.Add(new NePathChoice());
                        }
                    }
                }
            }

            // Adds a final camera move when the node has onward nodes and the last logged event is
            // not already a camera move. For example, after NePathChoice ends, a camera move is
            // queued. When that move ends, the log's last entry is NeCamMove, nothing is queued,
            // and the state ends.
            if (_nodeEventQueue.Count == 0)
            {
                if (_nodeEventQueue.Count == 0 && _nodeEventLog.Count > 0)
                {
                    NodeEvent prevNodeEvent = _nodeEventLog[_nodeEventLog.Count-1] as NodeEvent;
                    if (prevNodeEvent.GetNodeEventType() != "NeCamMove" && node.GetNextDgNodeList().Count > 0)
                    {
                        _nodeEventQueue.Add(new NeCamMove(this));
                    }
                }
            }
        }

        //

        if (_nodeEventQueue.Count > 0)
        {
            // The queue is first in, first out. Each event is activated before it is logged.
            _curNodeEvent = _nodeEventQueue[0] as NodeEvent;
            _nodeEventQueue.RemoveAt(0);

            _curNodeEvent.Activate();
            _nodeEventLog.Add(_curNodeEvent);
        }
    }

    public override void Update()
    {
        // Loops so that several events ending in the same frame are all passed in one Update. An
        // event that reports IsEnd right after Activate is skipped without ever getting an Update
        // call.
        while (_curNodeEvent != null && _curNodeEvent.IsEnd())
        {
            DoNextEvent();
        }
        if(_curNodeEvent != null) {
            _curNodeEvent.Update();
        } else {
            Util.Assert(_nodeEventQueue.Count==0, "");
        }
    }


    public override void LateUpdate()
    {
        if(_curNodeEvent != null) {
            _curNodeEvent.LateUpdate();
        }
    }

    /// <summary>
    /// Ended means no current event is left. The assert expects the queue to be empty too.
    /// </summary>
    public override bool IsEnd()
    {
        if(_curNodeEvent == null) {
            Util.Assert(_nodeEventQueue.Count==0, "");
            return true;
        }
        return false;
    }

    //--------------------------------------------------
    // DgDailyNodeEventState private
    //--------------------------------------------------

    public NodeEvent _curNodeEvent = null;
    /// <summary>
    /// Pending events, taken from index 0. The field is public, so code outside this class can add
    /// to it.
    /// </summary>
    public ArrayList _nodeEventQueue = new ArrayList();
    /// <summary>
    /// Every event started since the last Deactivate, in start order. DoNextEvent reads it for the
    /// post-battle and closing camera checks.
    /// </summary>
    private ArrayList _nodeEventLog = new ArrayList();
}
