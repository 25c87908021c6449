/*
 * Plays the reveal for opening a chest node and credits its contents to the dungeon's acquired
 * prizes. Activate takes the reward from the dungeon's chest reward for Chest nodes or from the
 * node's own prize data for Special_Chest nodes. From it Activate sets the drop sprite, picks an
 * Animator state, starts the chest's open animation and records the prize. LateUpdate and Update
 * then work as a timer: LateUpdate loads the length of the Animator's current state, and Update
 * counts it down and moves the step from delay through nextaction to idle. IsEnd reports
 * completion once the step is idle, and Deactivate resets the shared drop UI and may raise the
 * chest level.
 */
using System;
using UnityEngine;

/// <summary>
/// <para>ノードイベント：宝箱開ける.</para>
/// </summary>
public class NeChestOpen : NodeEvent
{
  /// <summary>
  /// <para>step.</para>
  /// </summary>
  private enum ITEM_STEP
  {
    /// <summary>
    /// <para>アイドル.</para>
    /// </summary>
    idle,
    /// <summary>
    /// <para>遅らせ.</para>
    /// </summary>
    delay,
    /// <summary>
    /// <para>次へ.</para>
    /// </summary>
    nextaction,
  };

  /// <summary>
  /// <para>ステップ.</para>
  /// </summary>
  private NeChestOpen.ITEM_STEP _step;
  /// <summary>
  /// <para>演出の残り時間.</para>
  /// </summary>
  private float _startTime;
  /// <summary>
  /// <para>アイテム演出のハッシュキー.</para>
  /// </summary>
  private int boxHeshKey = UnityEngine.Animator.StringToHash("NodeItem_input_box");
  /// <summary>
  /// <para>シルバー演出のハッシュキー.</para>
  /// </summary>
  private int silverHeshKey = UnityEngine.Animator.StringToHash("NodeItem_input_silver");

  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeChestOpen");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(true);

    DgNode curNode = Pj1._dungeon.GetCurNode();

    UISprite uiSpr = Pj1._dungeon._dungeonUi._nodeDropItemGo.GetComponent<UISprite>();
    uiSpr.spriteName = GetHiddenItemString();

    UnityEngine.Animator ac = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>();

    // Turning the shared drop object off and back on before Play gives its Animator a fresh start
    // each time this event runs.
    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(false);
    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(true);

    // Only the animations depend on the Animator being present; the prize is recorded further down
    // either way.
    if (ac != null)
    {
      switch (curNode.GetNodeType())
      {
        //通常ノードは宝箱
        case DgNode.Type.Chest:
          {
            DgChestReward reward = Pj1._dungeon.GetChestReward();
            if (reward._itemCode != 0)
            {
              ac.Play(this.boxHeshKey, 0);
              //アイテムドロップ演出
              string grade = ItemUtil.GetStrValue(reward._itemCode.ToString(), ItemUtil.DbAtrbBase.grade);

              // The grade comes from the item database as a string, and subtracting 3 turns it
              // into an effect slot: grade 3 lights slot 0, grade 4 lights slot 1, and grades
              // below 3 show no extra effect. A null string converts to 0 and is skipped, while a
              // non-numeric one makes Convert.ToInt32 throw FormatException.
              int cnvGrade = Convert.ToInt32(grade);
              cnvGrade = cnvGrade - 3;
              if (cnvGrade >= 0)
              {
                Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo[cnvGrade].SetActive(true);
              }
            }
            else
            {
              ac.Play(this.silverHeshKey, 0);
            }
            SkeletonAnimation boxSkel = curNode._typeObjGo.GetComponent<SkeletonAnimation>();
            // The open animation name carries the chest level minus one, so level 1 plays
            // "box_open0" and level 3 plays "box_open2".
            Ani.Play(boxSkel, "box_open" + (Pj1._dungeon.GetChestLevel() - 1).ToString());
            break;
          }
        //ボーナスノードは特殊宝箱
        case DgNode.Type.Special_Chest:
          {
            Prize prGift = curNode._prizeData;//プレゼント
            if (prGift._itemCode != 0)
            {
              ac.Play(this.boxHeshKey, 0);
              //アイテムドロップ演出
              string grade = ItemUtil.GetStrValue(prGift._itemCode.ToString(), ItemUtil.DbAtrbBase.grade);

              int cnvGrade = Convert.ToInt32(grade);
              cnvGrade = cnvGrade - 3;
              if (cnvGrade >= 0)
              {
                Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo[cnvGrade].SetActive(true);
              }
            }
            else
            {
              ac.Play(this.silverHeshKey, 0);
            }

            SkeletonAnimation boxSkel = curNode._typeObjGo.GetComponent<SkeletonAnimation>();
            // Special chests use the unnumbered "box_open" animation whatever the chest level is.
            Ani.Play(boxSkel, "box_open");
            break;
          }
      }
    }

    // Entering delay with _startTime at 0 or below makes LateUpdate read the new animation's
    // length.
    this._step = NeChestOpen.ITEM_STEP.delay;

    switch (curNode.GetNodeType())
    {
      //通常ノードは宝箱
      case DgNode.Type.Chest:
        {
          // A new Prize is built from the chest reward's item code and silver, whereas a special
          // chest adds the node's own prize object as it is.
          Prize prChest = new Prize();//宝箱報酬
          DgChestReward cReward = Pj1._dungeon.GetChestReward();
          prChest.SetItem(cReward._itemCode);
          prChest.SetSilver(cReward._silver);
          GameData._dungeonData.AddAcqPrize(prChest);
          break;
        }
      //ボーナスノードは特殊宝箱
      case DgNode.Type.Special_Chest:
        {
          Prize prGift = curNode._prizeData;//プレゼント
          GameData._dungeonData.AddAcqPrize(prGift);
          break;
        }
    }
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>().Play("UpsideUI_Idle", 0);
    Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(false);
    DgNode curNode = Pj1._dungeon.GetCurNode();
    curNode.ClearNodeTypeObj();

    // Every grade effect slot is hidden, because no record is kept of which slot Activate lit.
    for (int cnt = 0; cnt < Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo.Length; cnt++)
    {
      Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo[cnt].SetActive(false);
    }

    //カードを取得するノードに進んだ時の処理
    bool beforeGetCardNodeStep = false;
    // The flag turns on at the current node and turns off again if a later Chest node, in the
    // table's enumeration order, still has its type object. It therefore ends true only when no
    // such chest follows the current node. The current node itself is always caught by the first
    // branch, so its own type or object does not affect the result.
    foreach (DgNode checkNode in Pj1._dungeon._nodeTable.Values)
    {
      if (!beforeGetCardNodeStep && (checkNode == curNode))
      {
        //カードを取得するようになる１つ前のノードの場合
        beforeGetCardNodeStep = true;
      }
      else if (beforeGetCardNodeStep && (checkNode.GetNodeType() == DgNode.Type.Chest) && (checkNode._typeObjGo != null))
      {
        //カードを取得を投げたノードが通常ノードの場合(通常ノードはカードを取得するようにならないため)
        beforeGetCardNodeStep = false;
      }
    }

    //１つ進んだらカードを取得するようになる場合
    if (beforeGetCardNodeStep)
    {
      //宝箱レベルアップ
      Pj1._dungeon.UpgradeChestLevel(false);
    }
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
    switch (this._step)
    {
      case NeChestOpen.ITEM_STEP.delay:
        {
          // The countdown does not start until LateUpdate has loaded the state length.
          if (this._startTime <= 0)
          {
            break;
          }
          float deltaTime = UnityEngine.Time.deltaTime;
          // Worked example: a 1.5 s state at a steady 60 frames per second takes about 90 Update
          // calls to reach zero.
          this._startTime -= deltaTime;

          if (this._startTime <= 0)
          {
            // nextaction lasts a single Update call before turning into idle, so IsEnd becomes
            // true one frame after the countdown runs out.
            this._step = NeChestOpen.ITEM_STEP.nextaction;
          }
          break;
        }
      case NeChestOpen.ITEM_STEP.nextaction:
        {
          this._step = NeChestOpen.ITEM_STEP.idle;

          DgNode curNode = Pj1._dungeon.GetCurNode();

          break;
        }
    }

  }

  /// <summary>
  /// 更新後更新.
  /// </summary>
  public override void LateUpdate()
  {
    NeChestOpen.ITEM_STEP step = this._step;
    if (step != ITEM_STEP.delay)
    {
      return;
    }
    // The length is read only while the countdown is empty, so it is loaded once per delay. It is
    // read during LateUpdate, after the frame's animation update.
    if (this._startTime <= 0)
    {
      UnityEngine.Animator ac = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>();
      this._startTime = ac.GetCurrentAnimatorStateInfo(0).length;
    }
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
    // UpdateBootyCount runs on every call that finds the step idle, not only on the first one.
    if (this._step == NeChestOpen.ITEM_STEP.idle)
    {
      Pj1._dungeon._dungeonUi.UpdateBootyCount();
      return (true);
    }
    return (false);
  }

  /// <summary>
  /// <para>ヒドゥン・アイテム文字列を取得.</para>
  /// </summary>
  /// <returns>ヒドゥン・アイテム文字列</returns>
  private string GetHiddenItemString()
  {
    // Node types other than Chest and Special_Chest leave both values at zero and yield "Empty".
    DgNode curNode = Pj1._dungeon.GetCurNode();
    uint itemCode = 0;
    int silver = 0;
    switch (curNode.GetNodeType())
    {
      //通常ノードは宝箱
      case DgNode.Type.Chest:
        {
          DgChestReward cReward = Pj1._dungeon.GetChestReward();
          itemCode = cReward._itemCode;
          silver = cReward._silver;
          break;
        }
      //ボーナスノードは特殊宝箱
      case DgNode.Type.Special_Chest:
        {
          Prize prGift = curNode._prizeData;//プレゼント
          itemCode = prGift._itemCode;
          silver = prGift._silver;
          break;
        }
    }
    //アイテムドロップ演出
    if (itemCode != 0)
    {
      // An item code wins over silver when both are set. A level-0 item is built only so ItemUtil
      // can classify the code into an item type for the node sprite lookup.
      ItemData.Item hiddenItem = new ItemData.Item();
      hiddenItem._code = itemCode;
      hiddenItem._level = 0;

      int itemType = ItemUtil.GetItemType(hiddenItem);

      return (ItemUtil.GetItemNodeSpriteName(itemType));
    }
    else if (silver > 0)
    {
      return ("00_silver");
    }
    else
    {
      return ("Empty");
    }
  }
}
