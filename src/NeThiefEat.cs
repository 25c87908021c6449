/*
 * Shows the next prize taken from the thief and credits it to the dungeon's acquired prizes.
 * Activate selects the prize by the thief event's running prize index, advances that index, sets
 * the drop sprite and plays the item or silver reveal. LateUpdate loads the Animator state length,
 * Update counts it down through delay, nextaction and idle, and IsEnd reports completion once the
 * step is idle. Deactivate resets the drop Animator and hides the sprite and every grade effect.
 */
using System;
using UnityEngine;

/// <summary>
/// <para>ノードイベント：盗賊食べる.</para>
/// </summary>
public class NeThiefEat : NodeEvent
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
  private NeThiefEat.ITEM_STEP _step;
  /// <summary>
  /// <para>演出の残り時間.</para>
  /// </summary>
  private float _startTime;

  /// <summary>
  /// <para>現在のノードプライズ取得.</para>
  /// </summary>
  private Prize _curNodePrize;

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
    return ("NeThiefEat");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(true);

    UnityEngine.Animator ac = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>();

    int index = 0;
    // The chosen prize is the one whose position in the Values enumeration equals _prizeIndex; for
    // example, index 2 takes the third value.
    foreach (Prize prThief in Pj1._dungeon.GetThiefEvent()._prizes.Values)
    {
      if (index == Pj1._dungeon.GetThiefEvent()._prizeIndex)
      {
        this._curNodePrize = prThief;
        break;
      }
      index++;
    }

    // Incrementing the shared index makes the next NeThiefEat instance take the following prize.
    Pj1._dungeon.GetThiefEvent()._prizeIndex++;

    UISprite uiSpr = Pj1._dungeon._dungeonUi._nodeDropItemGo.GetComponent<UISprite>();
    // GetHiddenItemString reads _curNodePrize, so the prize must be chosen before this call.
    uiSpr.spriteName = GetHiddenItemString();

    if (this._curNodePrize._itemCode != 0)
    {
      ac.Play(this.boxHeshKey, 0);

      //アイテムドロップ演出
      string grade = ItemUtil.GetStrValue(this._curNodePrize._itemCode.ToString(), ItemUtil.DbAtrbBase.grade);

      // Grade 3 maps to effect slot 0, grade 4 to slot 1 and so on, and lower grades get no
      // effect.
      int cnvGrade = Convert.ToInt32(grade);
      cnvGrade = cnvGrade - 3;
      if (cnvGrade >= 0)
      {
        Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo[cnvGrade].SetActive(true);
      }
    }
    else
    {
      // Only the silver branch toggles the drop object off and on before Play, which restarts its
      // Animator.
      Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(false);
      Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(true);

      ac.Play(this.silverHeshKey, 0);
    }

    this._step = NeThiefEat.ITEM_STEP.delay;

    // The selected prize object is added as it is.
    GameData._dungeonData.AddAcqPrize(this._curNodePrize);
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>().Play("UpsideUI_Idle", 0);
    Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(false);

    for (int cnt = 0; cnt < Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo.Length; cnt++)
    {
      Pj1._dungeon._dungeonUi._nodeDropGradeEffectGo[cnt].SetActive(false);
    }
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
    switch (this._step)
    {
      case NeThiefEat.ITEM_STEP.delay:
        {
          // The countdown waits for LateUpdate to load the state length.
          if (this._startTime <= 0)
          {
            break;
          }
          float deltaTime = UnityEngine.Time.deltaTime;
          this._startTime -= deltaTime;

          if (this._startTime <= 0)
          {
            this._step = NeThiefEat.ITEM_STEP.nextaction;
          }
          break;
        }
      case NeThiefEat.ITEM_STEP.nextaction:
        {
          // From the next call on, IsEnd returns true.
          this._step = NeThiefEat.ITEM_STEP.idle;

          break;
        }
    }

  }

  /// <summary>
  /// 更新後更新.
  /// </summary>
  public override void LateUpdate()
  {
    NeThiefEat.ITEM_STEP step = this._step;
    if (step != ITEM_STEP.delay)
    {
      return;
    }
    if (this._startTime <= 0)
    {
      // The length is loaded only while the countdown is empty, so it is loaded once per delay.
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
    if (this._step == NeThiefEat.ITEM_STEP.idle)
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
    //アイテムドロップ演出
    if (this._curNodePrize._itemCode != 0)
    {
      // A level-0 item is built only to classify the code for the node sprite lookup. An item code
      // wins over silver, and a prize with neither gives "Empty".
      ItemData.Item hiddenItem = new ItemData.Item();
      hiddenItem._code = this._curNodePrize._itemCode;
      hiddenItem._level = 0;

      int itemType = ItemUtil.GetItemType(hiddenItem);

      return (ItemUtil.GetItemNodeSpriteName(itemType));
    }
    else if (this._curNodePrize._silver > 0)
    {
      return ("00_silver");
    }
    else
    {
      return ("Empty");
    }
  }
}
