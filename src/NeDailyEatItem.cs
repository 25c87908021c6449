/*
 * Shows a cherry being picked up from the current node. Activate hides the node's object, plays
 * the drop-item animation with the cherry sprite, adds the node's prize to the acquired prizes and
 * enters the delay step. In that step, LateUpdate loads the animation length while _startTime is
 * not positive, and Update counts it down. The step then passes through nextaction to idle, which
 * is when IsEnd reports true and refreshes the booty count. Deactivate resets the drop animator,
 * hides the item and clears the node's object.
 */
using UnityEngine;

public class NeDailyEatItem : NodeEvent {
    enum ITEM_STEP {
        idle = 0,
        delay,
        nextaction
    }
    ITEM_STEP _step = ITEM_STEP.idle;

    /// <summary>
    /// Hash of the drop animator state, computed once per instance.
    /// </summary>
    int cherryHeshKey = Animator.StringToHash("NodeItem_daily");
    float _startTime = 0;
    public NeDailyEatItem() {
    }

    public override string GetNodeEventType() {
        return "NeDailyEatItem";
    }

    public override void Activate() {

        Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(true );

        DgNode curNode = Pj1._dungeon.GetCurNode();
        curNode._typeObjGo.SetActive(false );

        SkeletonAnimation anim = curNode._typeObjGo.GetComponent<SkeletonAnimation>();
        Ani.Stop(anim);

        UISprite dropSprite = Pj1._dungeon._dungeonUi._nodeDropItemGo.GetComponent<UISprite>();
        Animator dropSpriteAnimator = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>();

        dropSpriteAnimator.Play(cherryHeshKey);
        dropSprite.spriteName = "01_cherry";
        _step = ITEM_STEP.delay;
        Prize prize = curNode._prizeData;
        // The prize is added at activation, before the animation finishes.
        GameData._dungeonData.AddAcqPrize(prize);

    }

    public override void Deactivate() {
        Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>().Play("UpsideUI_Idle");

        Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(false); ;
        DgNode curNode = Pj1._dungeon.GetCurNode();
        curNode.ClearNodeTypeObj();
    }

    public override void Update() {
        switch (_step) {
            case ITEM_STEP.delay:
                // Counting starts only after LateUpdate has stored a positive length. For example,
                // a 1.5 s clip ends the delay after about 1.5 s of frames.
                if(_startTime > 0) {
                    _startTime -= Time.deltaTime;
                    if(_startTime <= 0) {
                        _step = ITEM_STEP.nextaction;
                    }
                }

                break;

            case ITEM_STEP.nextaction: {
                
                    _step = ITEM_STEP.idle;

                    DgNode curNode = Pj1._dungeon.GetCurNode();
                }
                break;
        }
    }

    public override void LateUpdate() {
        switch (_step) {
            case ITEM_STEP.delay:
                // While the countdown value is not positive, it is loaded from the length of the
                // drop animator's current layer-0 state.
                if (_startTime <= 0) {
                    Animator dropSpriteAnimator = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>();
                    _startTime = dropSpriteAnimator.GetCurrentAnimatorStateInfo(0).length;

                }
                break;

        }
    }

    public override bool IsEnd() {
        // The booty count is refreshed every time IsEnd is called in the idle step.
        if (_step == ITEM_STEP.idle) {
            Pj1._dungeon._dungeonUi.UpdateBootyCount();
            return true;
        }

        return false;
    }
}
