using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊退路.</para>
/// </summary>
public class NeThiefRunway : NodeEvent
{
  /// <summary>
  /// <para>カード捕獲で消える.</para>
  /// </summary>
  private bool _isCatchDisappear;

  /// <summary>
  /// <para>ランウェイアニメ終了時間.</para>
  /// </summary>
  private float _runwayAniEndTime;


  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeThiefRunway");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    // Both branches pick "Runway", so _isCatchDisappear does not change the animation.
    string animName = "Runway";
    //カード捕獲の場合、ノード移動にリアクションがあるので、盗賊は接敵として消える
    if (_isCatchDisappear)
    {
      animName = "Runway";
    }

    SkeletonAnimation skel = Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.GetComponent<SkeletonAnimation>();
    float dur = Ani.GetDur(skel, animName, 0);
    this._runwayAniEndTime = UnityEngine.Time.time + dur;
    Ani.Play(skel, animName);
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    // The thief is removed only after the runway animation, once the event leaves the queue.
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
    if (UnityEngine.Time.time >= _runwayAniEndTime)
    {
      return (true);
    }
    return (false);
  }
}
