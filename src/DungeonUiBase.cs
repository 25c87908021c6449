/*
 * Shared base for dungeon HUDs. Init loads the dungeon page, hands it to the card-deck,
 * stat-change, dice, hand-auto and tip helpers, sets up the marker-exp helper, and finds the
 * common widgets. Update ticks those helpers each frame and hides the move-count display. Uninit
 * clears the helpers and destroys the page. The counter widget fields are left for subclasses to
 * bind, and each subclass must provide UpdateBootyCount.
 */
using UnityEngine;

public abstract class DungeonUiBase
{
    public GameObject _pageUi;
    public GameObject _itemGo;
    public GameObject _silverGo;
    public GameObject _cherryGo;
    public GameObject _heroPicGo;
    public GameObject _itemCountGo;
    public GameObject _silverCountGo;
    public GameObject _cherryCountGo;
    public GameObject _heroPicCountGo;
    public GameObject _cherryDownGo;
    public GameObject _moveCountGo;
    public UISprite _moveSprite;
    /// <summary>
    /// Grade effect objects E3 to E6 under the drop-item node, stored in that order.
    /// </summary>
    public GameObject[] _nodeDropGradeEffectGo = new GameObject[4];
    public GameObject _nodeDropItemMainGo;
    public GameObject _nodeDropItemGo;
    public GameObject _heroInfoBtnInGo;
    public GameObject _heroInfoBtnOutGo;
    public UnitEditFrame _dgUnitEditFrame;
    public GameObject _chapterTitleGo;
    public CPDungeonPlayData _cpDungeonPlayData;

    /// <summary>
    /// The helpers exist from construction. Init wires them to the page, and Uninit clears them.
    /// </summary>
    public DgCardDeckAction _dgCardDeckAction = new DgCardDeckAction();
    public DgStatChangeAction _dgStatChangeAction = new DgStatChangeAction();
    public DgDiceControlAction _dgDiceControlAction = new DgDiceControlAction();
    public DgHandAutoAction _dgHandAutoAction = new DgHandAutoAction();
    public DgDungeonTipAction _dgDungeonTipAction = new DgDungeonTipAction();
    public DgMarkerExpAction _dgMarkerExpAction = new DgMarkerExpAction();


    protected DungeonUiBase()
    {
    }

    public virtual void Init()
    {
        _pageUi = Util.AddUiPage(0, "UiPage/UI_Dungeon", true, true, true, true);

        _dgCardDeckAction.Init(_pageUi);
        _dgStatChangeAction.Init(_pageUi);
        _dgDiceControlAction.Init(_pageUi);
        _dgHandAutoAction.Init(_pageUi);
        _dgDungeonTipAction.Init(_pageUi);
        // The marker-exp helper is the only one not given the page.
        _dgMarkerExpAction.Init();
        _cpDungeonPlayData = _pageUi.GetComponent<CPDungeonPlayData>();

        // 이동력
        var anchor = _pageUi.transform.FindChild("Anchor");
        _moveCountGo = anchor.FindChild("DiceNum").gameObject;
        _moveSprite = _moveCountGo.transform.FindChild("Sprite_Num").GetComponent<UISprite>();
        _moveCountGo.SetActive(false);

        // Btn
        Util.RegisterUIButtonMessage(_pageUi);


        // 상단 획득아이템 노드
        _nodeDropItemMainGo = anchor.FindChild("UpsideUI_NodeItem").gameObject;
        _nodeDropItemGo = _nodeDropItemMainGo.transform.FindChild("NodeItem").gameObject;
        _nodeDropItemGo.SetActive(false);


        // When the tutorial disables going back, the pause button is hidden and the tutorial UI's
        // quit control is shown instead. Uninit hides that quit control again.
        if (TutorialGlobalData._dungeonBackBtnDisable)
        {
            _nodeDropItemMainGo.transform.FindChild("UpsideUI/Bn_Pause").gameObject.SetActive(false);

            if (Pj1._tutorialMgr != null)
            {
                Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible(true);
            }
        }

        _nodeDropGradeEffectGo[0] = _nodeDropItemGo.transform.FindChild("Item_E3").gameObject;
        _nodeDropGradeEffectGo[1] = _nodeDropItemGo.transform.FindChild("Item_E4").gameObject;
        _nodeDropGradeEffectGo[2] = _nodeDropItemGo.transform.FindChild("Item_E5").gameObject;
        _nodeDropGradeEffectGo[3] = _nodeDropItemGo.transform.FindChild("Item_E6").gameObject;

        for (int i = 0; i < _nodeDropGradeEffectGo.Length; i++)
        {
            // Each effect is moved one layer above its own current layer, then hidden.
            UiUtil.SetUiLayer(_nodeDropGradeEffectGo[i].transform, (_nodeDropGradeEffectGo[i].layer + 1));
            _nodeDropGradeEffectGo[i].SetActive(false);
        }

        _chapterTitleGo = anchor.FindChild("Chapter_title").gameObject;
        _chapterTitleGo.SetActive(true);

        _chapterTitleGo.transform.FindChild("Chapter_title/Chapter_name").GetComponent<UILabel>().text = GameData._dungeonData._epName;
        _chapterTitleGo.transform.FindChild("Chapter_title/Chapter_Num").GetComponent<UILabel>().text = GameData._dungeonData._epTitle;
        
        _pageUi.SetActive(true);
    }

    public virtual void Uninit()
    {
        if (Pj1._tutorialMgr != null)
        {
            Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible(false);
        }

        _dgCardDeckAction.Clear();
        _dgDungeonTipAction.Clear();
        _dgStatChangeAction.Clear();
        _dgDiceControlAction.Clear();
        _dgHandAutoAction.Clear();
        _dgMarkerExpAction.Clear();

        // Only the counter references are reset here. The other widget fields are left as they
        // are.
        _itemGo = null;
        _silverGo = null;
        _cherryGo = null;
        _heroPicGo = null;
        _itemCountGo = null;
        _silverCountGo = null;
        _cherryCountGo = null;
        _heroPicCountGo = null;

        Object.Destroy(_pageUi);
        _pageUi = null;
    }

    public virtual void CustomReflashUpdate()
    {
    }

    public virtual void CustomVisible(bool visible)
    {
    }

    public virtual void Update()
    {
        _dgCardDeckAction.Update();
        _dgDungeonTipAction.Update();
        _dgStatChangeAction.Update();
        _dgDiceControlAction.Update();
        _dgHandAutoAction.Update();
        _dgMarkerExpAction.Update();

        // Hides the move-count display once the dungeon has left the MarkerMoving state and its
        // animator is in a looping state on layer 0. The display it hides belongs to the dungeon's
        // current UI object, not necessarily this instance.
        if (Pj1._dungeon != null)
        {
            if ((Pj1._dungeon._curState != null) && (Pj1._dungeon._curState.GetStateType() != DgState.Type.MarkerMoving))
            {
                var animator = _moveCountGo.GetComponent<Animator>();
                if (animator != null)
                {
                    if(animator.GetCurrentAnimatorStateInfo(0).loop == true)
                    {
                        Pj1._dungeon._dungeonUi._moveCountGo.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each subclass decides which counters to fill and from which data.
    /// </summary>
    public abstract void UpdateBootyCount();
}
