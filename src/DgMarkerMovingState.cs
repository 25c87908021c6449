/*
 * Moves the player's marker forward by the dice result, leaving the animation and completion to a
 * MarkerMove instance. During a thief event with the thief on the map, the step count is cut short
 * so the marker stops on the thief's node.
 */
using UnityEngine;


public class DgMarkerMovingState : DgState
{
    private MarkerMove _markerMove = new MarkerMove();


    public DgMarkerMovingState()
    {
    }

    public override DgState.Type GetStateType()
    {
        return DgState.Type.MarkerMoving;
    }

    public override void Activate()
    {
        base.Activate();


        // ダイスで出た目
        int diceCount = Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount;

        // The thief checks run only for the thief event type, and only while the thief has a
        // current node.
        if (Pj1._dungeon._eventType == Dungeon.EventType.Thief)
        {
            ThiefEventData thiefEvent = Pj1._dungeon.GetThiefEvent();
            DgNode thiefNode = thiefEvent._thiefMarkerData.GetCurNode();

            if (thiefNode != null)
            {
                // 盗賊が出現している場合の移動
                Util.Assert(Pj1._dungeon._curTurnNo >= thiefEvent._appearTurn && 0 < thiefEvent._hp, "");
                DgNode curNode = Pj1._dungeon._userMarkerData.GetCurNode();
                Util.Assert(curNode.GetNodeId(0) != thiefNode.GetNodeId(0), "");

                DgNode animNode = curNode;
                // Walks one node at a time, always taking the first next node. For example, with a
                // roll of 5 and the thief 3 nodes ahead, diceCount becomes 3. If the thief is not
                // reached within the roll, the count stays as rolled.
                for (int i = 1; i <= diceCount; ++i)
                {
                    // 次のノードを探す。
                    animNode = (animNode.GetNextDgNodeList()[0]) as DgNode;
                    Util.Assert(animNode != null, "");

                    // 遭遇に来たらダイスの時に出た目を切り捨てる。
                    if (animNode.GetNodeId(0) == thiefNode.GetNodeId(0))
                    {
                        diceCount = i;
                        break;
                    }
                }
            }
        }

        // The path is built from the marker's current node and the possibly shortened count, and
        // MarkerMove then animates along it.
        _markerMove.Activate(Pj1._dungeon._userMarkerData, MarkerMove.ComposeMoveNodeList(Pj1._dungeon._userMarkerData, diceCount));
    }

    public override void Deactivate()
    {
        base.Deactivate();

        _markerMove.Deactivate();
    }

    public override void Update()
    {
        _markerMove.Update();
    }

    public override void LateUpdate()
    {
        _markerMove.LateUpdate();
    }

    public override bool IsEnd()
    {
        return _markerMove.IsEnd();
    }
}
