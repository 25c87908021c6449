using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊カード捕獲.</para>
/// </summary>
public class NeThiefCardCatch : NodeEvent
{
  /// <summary>
  /// <para>アニメ終了時間.</para>
  /// </summary>
  private float _captureAniEndTime;
  /// <summary>
  /// <para>終了済みか.</para>
  /// </summary>
  private bool  _isEnd;


  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeThiefCardCatch");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    string animName = string.Empty;
    // HP below 1 plays the final capture animation; any other value plays the normal one.
    if (Pj1._dungeon.GetThiefEvent()._hp < 1)
    {
      animName = "FinalCapture";
    }
    else
    {
      animName = "Capture";
    }
    SkeletonAnimation skel = Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.GetComponent<SkeletonAnimation>();
    float dur = Ani.GetDur(skel, animName, 0);
    // Update sets _isEnd on the first frame at or past this time.
    this._captureAniEndTime = UnityEngine.Time.time + dur;
    Ani.Play(skel, animName);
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
    if (UnityEngine.Time.time >= _captureAniEndTime)
    {
      _isEnd = true;
    }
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
    return (this._isEnd);
  }
}
