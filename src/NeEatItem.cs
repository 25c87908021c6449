/*
 * Plays the pickup reveal for an item-eating node and credits the node's prize to the dungeon's
 * acquired prizes. Activate hides the node's own object, picks the picture or cherry animation and
 * sprite, and records the prize. LateUpdate then loads the Animator state length, Update counts it
 * down and moves the step from delay through nextaction to idle, and IsEnd reports completion once
 * the step is idle. Deactivate returns the shared drop Animator to its idle state and clears the
 * node's type object.
 */
using UnityEngine;

/// <summary>
/// <para>ノードイベント：アイテム食べる.</para>
/// </summary>
public class NeEatItem : NodeEvent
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
  private NeEatItem.ITEM_STEP _step;
  /// <summary>
  /// <para>演出の残り時間.</para>
  /// </summary>
  private float _startTime;
  /// <summary>
  /// <para>絵演出のハッシュキー.</para>
  /// </summary>
  private int picHeshKey = UnityEngine.Animator.StringToHash("NodeItem_input_pic");
  /// <summary>
  /// <para>チェリー演出のハッシュキー.</para>
  /// </summary>
  private int cherryHeshKey = UnityEngine.Animator.StringToHash("NodeItem_Input_cherry");

  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeEatItem");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(true);
    DgNode curNode = Pj1._dungeon.GetCurNode();
    // The node object is hidden first and its skeleton animation is then stopped; the stop is
    // skipped when the object carries no SkeletonAnimation.
    curNode._typeObjGo.SetActive(false);
    SkeletonAnimation skel = curNode._typeObjGo.GetComponent<SkeletonAnimation>();

    if (skel != null)
    {
      Ani.Stop(skel);
    }
    UISprite uiSpr = Pj1._dungeon._dungeonUi._nodeDropItemGo.GetComponent<UISprite>();
    UnityEngine.Animator ac = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>();

    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(false);
    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(true);
    // A nonzero hero picture code selects the picture reveal; every other prize shows the cherry
    // reveal.
    if (curNode._prizeData._heroPicCode != 0)
    {
      ac.Play(this.picHeshKey, 0);
      uiSpr.spriteName = "02_pic";
    }
    else
    {
      ac.Play(this.cherryHeshKey, 0);
      uiSpr.spriteName = "01_cherry";
    }

    // Resetting the countdown makes LateUpdate load a fresh length even when this instance has run
    // before.
    this._startTime = 0;
    this._step = NeEatItem.ITEM_STEP.delay;

    Prize prGift = curNode._prizeData;//プレゼント
    // The node's prize object is added as it is, for both reveal variants.
    GameData._dungeonData.AddAcqPrize(prGift);
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<UnityEngine.Animator>().Play("UpsideUI_Idle",0);
    Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(false);
	DgNode curNode = Pj1._dungeon.GetCurNode();
	curNode.ClearNodeTypeObj();
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
    switch (this._step)
    {
      case NeEatItem.ITEM_STEP.delay:
        {
          // No countdown happens until LateUpdate has filled _startTime.
          if (this._startTime <= 0)
          {
            break;
          }
          float deltaTime = UnityEngine.Time.deltaTime;
          this._startTime -= deltaTime;

          if (this._startTime <= 0)
          {
            this._step = NeEatItem.ITEM_STEP.nextaction;
          }
          break;
        }
      case NeEatItem.ITEM_STEP.nextaction:
        {
          // idle is the step IsEnd waits for, reached one Update after the countdown runs out.
          this._step = NeEatItem.ITEM_STEP.idle;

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
    NeEatItem.ITEM_STEP step = this._step;
    if (step != ITEM_STEP.delay)
    {
      return;
    }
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
    if (this._step == NeEatItem.ITEM_STEP.idle)
    {
      Pj1._dungeon._dungeonUi.UpdateBootyCount();
      return (true);
    }
    return (false);
  }
}
