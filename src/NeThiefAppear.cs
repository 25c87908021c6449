/*
 * Spawns the thief marker on its appear node and waits out its "Appear" animation. Activate places
 * and orients the marker, marks the thief event active, starts the animation and refreshes the
 * card deck UI. IsEnd becomes true once the game clock reaches the animation's end time, and the
 * other hooks do nothing.
 */
using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊出現.</para>
/// </summary>
public class NeThiefAppear : NodeEvent
{
  /// <summary>
  /// <para>State.</para>
  /// </summary>
  private enum State
  {
    /// <summary>
    /// <para>不正な値.</para>
    /// </summary>
    Invalid,
    /// <summary>
    /// <para>カメラ移動.</para>
    /// </summary>
    CamMove,
    /// <summary>
    /// <para>AP中.</para>
    /// </summary>
    Appear,
    /// <summary>
    /// <para>AP終了.</para>
    /// </summary>
    End,
  }

  /// <summary>
  /// <para>アニメ終了時間.</para>
  /// </summary>
  private float _appearAniEndTime;


  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeThiefAppear");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    DgNode appearNode = Pj1._dungeon.GetNode(Pj1._dungeon.GetThiefEvent()._appearNodeId);
    Pj1._dungeon.GetThiefEvent()._thiefMarkerData.SetCurNode(appearNode);
    // The thief is expected to start with its dice sequence at index 0.
    Util.Assert((Pj1._dungeon.GetThiefEvent()._curDiceNoIdx == 0), string.Empty);
    Vector3 markerPos = Pj1._dungeon.GetThiefEvent()._thiefMarkerData.GetCurNode().GetPos();
    // The marker is offset by 0.5 units along negative z from the node's position.
    markerPos.z += -0.5f;
    Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.transform.position = markerPos;
    // When the node has no successors, the marker's facing is left unchanged.
    if (appearNode.GetNextDgNodeList().Count > 0)
    {
      MarkerMove.SetMarkerDirection(Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker, appearNode, appearNode.GetNextDgNodeList()[0] as DgNode);
    }
    Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.SetActive(true);
    Pj1._dungeon.GetThiefEvent()._isActive = true;

    SkeletonAnimation skel = Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.GetComponent<SkeletonAnimation>();
    float dur = Ani.GetDur(skel, "Appear", 0);
    // The end time is an absolute game time, so IsEnd needs no per-frame counting.
    this._appearAniEndTime = UnityEngine.Time.time + dur;
    Ani.Play(skel, "Appear");

    Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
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
    if (UnityEngine.Time.time >= _appearAniEndTime)
    {
      return (true);
    }
    return (false);
  }
}
