using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊消失.</para>
/// </summary>
public class NeThiefDisappear : NodeEvent
{
  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeThiefDisappear");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    // All work is done on deactivation, and IsEnd is always true, so the thief is removed as soon
    // as the event is taken from the queue.
    Pj1._dungeon.GetThiefEvent()._thiefMarkerData.SetCurNode(null);
    Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.SetActive(false);
    Pj1._dungeon.GetThiefEvent()._isActive = false;
    // The deck is refreshed after _isActive is cleared, so it sees the thief as gone.
    Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();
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
    return (true);
  }
}
