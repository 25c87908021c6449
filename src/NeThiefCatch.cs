/*
 * Plays the thief capture, slides the thief marker along its path, then asks the server for the
 * outcome and rearranges the node event queue from the reply. Activate registers OnGameEvent,
 * picks the capture animation, and records the slide direction and start position. Update moves
 * the marker each frame until the animation time is up and then sends one "node_thief" request.
 * OnGameEvent applies the returned thief HP and dice, puts NeThiefEat first in the queue plus
 * either NeThiefMove or NeThiefDisappear, and sets the flag that IsEnd reports; Deactivate
 * unregisters the handler.
 */
using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊捕獲.</para>
/// </summary>
public class NeThiefCatch : NodeEvent
{
  /// <summary>
  /// <para>End.</para>
  /// </summary>
  private bool _isEnd;

  /// <summary>
  /// <para>捕獲アニメ時間.</para>
  /// </summary>
  private float _captureAniDur;
  /// <summary>
  /// <para>捕獲アニメ終了時間.</para>
  /// </summary>
  private float _captureAniEndTime;
  /// <summary>
  /// <para>捕獲アニメ終了済み.</para>
  /// </summary>
  private bool  _captureAniEnded;
  /// <summary>
  /// <para>前のマーカー座標.</para>
  /// </summary>
  private Vector3 _prePosition = Vector3.zero;
  /// <summary>
  /// <para>捕獲方向.</para>
  /// </summary>
  private Vector3 _catchDiraction = Vector3.zero;


  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeThiefCatch");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    Pj1._gameMgr.RegisterGameEventHandler((object)this, new GameMgr.GameEventHandler(this.OnGameEvent));

    string animName = string.Empty;
    // An HP of 1 or less selects the final capture animation.
    if (Pj1._dungeon.GetThiefEvent()._hp <= 1)
    {
      animName = "N_FinalCapture";
    }
    else
    {
      animName = "N_Capture";
    }
    SkeletonAnimation skel = Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.GetComponent<SkeletonAnimation>();
    this._captureAniDur = Ani.GetDur(skel, animName, 0);
    this._captureAniEndTime = UnityEngine.Time.time + this._captureAniDur;
    this._captureAniEnded = false;

    DgNode thiefCurNode = Pj1._dungeon.GetThiefEvent()._thiefMarkerData.GetCurNode();
    // The direction runs from the first previous node to the thief's current node, so the slide
    // continues the way the thief arrived. This requires the current node to have at least one
    // previous node.
    DgNode preNode = thiefCurNode.GetPrevNodeList()[0] as DgNode;
    this._catchDiraction = thiefCurNode.GetPos() - preNode.GetPos();
    this._catchDiraction.Normalize();
    this._prePosition = Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.transform.position;

    Ani.Play(skel, animName);
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    Pj1._gameMgr.UnregisterGameEventHandler((object)this);
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
    if (!_captureAniEnded)
    {
      //アニメ終了
      if (UnityEngine.Time.time >= this._captureAniEndTime)
      {
        // On the end frame the marker snaps to the full move distance, so the slide finishes at
        // the same point whatever the frame timing.
        Vector3 markerPosition = this._prePosition + _catchDiraction * Pj1._dungeon._dungeonUi._cpDungeonPlayData._thiefCatchMoveDistance;
        Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.transform.position = markerPosition;
        // Setting the flag before the request limits it to one request per activation.
        this._captureAniEnded = true;

        Pj1.RequestWww("node_thief", Protocol.NodeThief.MakeInput(Pj1._dungeon._curTurnNo, Pj1._dungeon.GetCurNode().GetNodeId()), true);
      }
      //アニメ途中
      else
      {
        // per is the elapsed fraction of the animation, raised to _thiefCatchAcc to shape the
        // motion. Worked example: a 1.0 s animation with 0.5 s left gives per 0.5, which an
        // exponent of 2 turns into 0.25, so a move distance of 2 places the marker 0.5 units along
        // the direction.
        float per = 1 - ((this._captureAniEndTime - UnityEngine.Time.time) / this._captureAniDur);
        per = Mathf.Pow(per, Pj1._dungeon._dungeonUi._cpDungeonPlayData._thiefCatchAcc);
        Vector3 markerPosition = this._prePosition + _catchDiraction * (Pj1._dungeon._dungeonUi._cpDungeonPlayData._thiefCatchMoveDistance * per);

        // A position with any NaN component is not applied, which leaves the marker where it was.
        if (!float.IsNaN(markerPosition.x) && !float.IsNaN(markerPosition.y) && !float.IsNaN(markerPosition.z))
        {
          Pj1._dungeon.GetThiefEvent()._thiefMarkerData._marker.transform.position = markerPosition;
        }
      }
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

  /// <summary>
  /// <para>ゲームイベント.</para>
  /// </summary>
  /// <param name="gameEvent">ゲームイベント</param>
  /// <param name="eventData">イベントデータ</param>
  /// <returns>
  /// false = 既に処理済み
  /// true  = 正常終了
  /// </returns>
  public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
  {
    switch (gameEvent)
    {
      case Pj1.GameEvent.NodeThiefOutput:
        {

          DgNodeEventState nodeEventState = Pj1._dungeon._curState as DgNodeEventState;

          // NeThiefEat goes to index 0 of the queue before anything else is inserted.
          nodeEventState._nodeEventQueue.Insert(0, new NeThiefEat());

          XmlDocument doc = eventData as XmlDocument;
          XmlNode root = doc.DocumentElement;
          XmlNode thief = root.SelectSingleNode("./thief_event/thief");
          // The reply must hold a thief element under thief_event with hp and hp_max attributes.
          // The asserts expect the HP to have fallen and the maximum to be unchanged.
          int hp = Convert.ToInt32(thief.Attributes["hp"].Value);
          int hpMax = Convert.ToInt32(thief.Attributes["hp_max"].Value);

          Util.Assert((hp < Pj1._dungeon.GetThiefEvent()._hp), string.Empty);
          Util.Assert((hpMax == Pj1._dungeon.GetThiefEvent()._hpMax), string.Empty);

          Pj1._dungeon.GetThiefEvent()._hp = hp;
          if (thief.Attributes["dice"] != null)
          {
            Pj1._dungeon.GetThiefEvent()._diceNoList.Clear();
            string diceNoStr = thief.Attributes["dice"].Value;
            // Each character is one dice value, so "352" becomes 3, 5 and 2. A non-digit character
            // makes Convert.ToInt32 throw FormatException.
            for( int i=0; i<diceNoStr.Length; i++ )
            {
              string diceNoOneStr = diceNoStr[ i ].ToString();
              int diceNoOne = Convert.ToInt32( diceNoOneStr );
              Pj1._dungeon.GetThiefEvent()._diceNoList.Add( diceNoOne );
            }
            Pj1._dungeon.GetThiefEvent()._curDiceNoIdx = 0;
          }
          else
          {
            // Without a dice attribute the thief is expected to be defeated.
            Util.Assert((hp == 0), string.Empty);
          }

          XmlElement diceElem = root["dice"];
          string diceStr = diceElem.FirstChild.Value;
          // The root dice element refills the dungeon's own dice list, which is separate from the
          // thief's list.
          Util.GetMarkerDiceList(diceStr, Pj1._dungeon._diceNoList);

          Util.Assert((Pj1._dungeon._curState.GetStateType() == DgState.Type.NodeEvent), string.Empty);
          // A surviving thief gets NeThiefMove appended at the end of the queue. A defeated one
          // gets NeThiefDisappear at index 1, directly after the NeThiefEat at index 0.
          if (Pj1._dungeon.GetThiefEvent()._hp > 0)
          {
            nodeEventState._nodeEventQueue.Add(new NeThiefMove());
          }
          else
          {
            Util.Assert((Pj1._dungeon.GetThiefEvent()._hp == 0), string.Empty);
            nodeEventState._nodeEventQueue.Insert(1, new NeThiefDisappear());
          }

          this._isEnd = true;

          return (true);
        }
    }
    return (false);
  }
}
