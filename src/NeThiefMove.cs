/*
 * Moves the thief marker by its next dice value along the dungeon path and queues what follows the
 * move. Activate consumes a dice value, shortens the walk so it stops at the player's node or at a
 * dead end, and starts a MarkerMove; Update and IsEnd delegate to that MarkerMove. Deactivate
 * checks where the thief landed and inserts a catch or a runaway event at the front of the node
 * event queue.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊移動.</para>
/// </summary>
public class NeThiefMove : NodeEvent
{
  /// <summary>
  /// <para>マーカー移動.</para>
  /// </summary>
  private MarkerMove _markerMove = new MarkerMove();


  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeThiefMove");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    ArrayList diceNoList = Pj1._dungeon.GetThiefEvent()._diceNoList;
    // The post-increment consumes one entry of the thief's dice list per activation.
    int diceNo = Convert.ToInt32(diceNoList[Pj1._dungeon.GetThiefEvent()._curDiceNoIdx++]);
    ThiefEventData thiefEvent = Pj1._dungeon.GetThiefEvent();
    DgNode thiefCurNode = thiefEvent._thiefMarkerData.GetCurNode();
    DgNode userCurNode = Pj1._dungeon._userMarkerData.GetCurNode();
    DgNode node = thiefCurNode;

    // The walk follows only the first successor of each node. Worked example: with diceNo 4 and
    // the player's node two steps ahead, diceNo becomes 2. If instead the node reached after two
    // steps has no successor, diceNo becomes 3.
    for (int i = 1; i <= diceNo; i++)
    {
      ArrayList nextList = node.GetNextDgNodeList();
      if (nextList.Count == 0)
      {
        node = null;
      }
      else
      {
        node = node.GetNextDgNodeList()[0] as DgNode;
      }

      if ((node == null) || (node.GetNodeId() == userCurNode.GetNodeId()))
      {
        diceNo = i;
        break;
      }
    }

    _markerMove.Activate(Pj1._dungeon.GetThiefEvent()._thiefMarkerData, MarkerMove.ComposeMoveNodeList(Pj1._dungeon.GetThiefEvent()._thiefMarkerData, diceNo));
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    _markerMove.Deactivate();

    ThiefEventData thiefEvent = Pj1._dungeon.GetThiefEvent();

    DgNode thiefCurNode = thiefEvent._thiefMarkerData.GetCurNode();
    DgNode userCurNode = Pj1._dungeon._userMarkerData.GetCurNode();

    if (thiefCurNode.GetNodeId() == userCurNode.GetNodeId())
    {
      DgNodeEventState nodeEventState = Pj1._dungeon._curState as DgNodeEventState;
      // A leading NeHold event is removed before NeThiefCatch is put at the front.
      if(nodeEventState._nodeEventQueue.Count>0)
      {
        NodeEvent curState = nodeEventState._nodeEventQueue[0] as NodeEvent;
        if ( curState.GetNodeEventType() == "NeHold" ){
          nodeEventState._nodeEventQueue.RemoveAt(0);
        }
      }
      nodeEventState._nodeEventQueue.Insert(0, new NeThiefCatch());
    }
    else if (thiefCurNode.GetNextDgNodeList().Count == 0)
    {
      // A thief left on a node without successors gets NeThiefRunway as its next event.
      DgNodeEventState nodeEventState = Pj1._dungeon._curState as DgNodeEventState;
      nodeEventState._nodeEventQueue.Insert(0, new NeThiefRunway());
    }
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
    _markerMove.Update();
  }

  /// <summary>
  /// 更新後更新.
  /// </summary>
  public override void LateUpdate()
  {
  }

  /// <summary>
  /// <para>終了チェック.</para>
  /// </summary>
  /// <returns>
  /// false = まだ終わってない
  /// true  = 終わっている
  /// </returns>
  public override bool IsEnd()
  {
    return (_markerMove.IsEnd());
  }
}
