/*
 * Runs the reward screen shown after a dungeon map is cleared. The player opens up to three
 * chests, then confirms and moves on to the follow-up reward window. Init builds three chest
 * records and three slot transforms, and Activate starts a timed state machine that Update drives
 * from drop_delay through drop to idle. A chest click sends a "map_clear_prize" request, and the
 * MapClearPrizeOutput event moves the chests into the moveing and action states; in action the
 * chest opens and OpenItem shows the newest prize. The "bn_ok" button sends "map_clear", and
 * MapClearOutput hands the silver total to DgMapClearReward, after which Update only passes its
 * deactivate flag outward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class DgMapClearUi
{
    /// <summary>
    /// Owns the follow-up reward window. Once its _deactivate is set, Update stops running this
    /// screen's own states.
    /// </summary>
    DgMapClearReward _dgReward;
    private bool _isActive;
    /// <summary>
    /// Set by Update when the reward window finishes. It is cleared again only by Deactivate or
    /// Uninit, and while it is set every click is ignored.
    /// </summary>
    public bool _deactivate;
 
    private GameObject _pageUi;
    private GameObject _boxSelectUi;
 
    private GameObject _rewardBtn;
    private GameObject _boxSelectLabel;
    
    /// <summary>
    /// States of the chest sequence. OnClick accepts input only in idle, so clicks during drops,
    /// moves or open animations are dropped.
    /// </summary>
    private enum BOX_OPEN : int
    {
        idle = 0,
        drop_delay,
        drop,
        moveing,
        action
    }

    /// <summary>
    /// One-based number of the chest being acted on, taken from a button-name suffix. Zero means no
    /// chest is pending.
    /// </summary>
    private int _activeChest;
    /// <summary>
    /// Parent of the clicked chest button. MapClearPrizeOutput hides that chest's select and gold
    /// buttons and then clears this.
    /// </summary>
    private GameObject _activeChestBtn;
    /// <summary>
    /// Seconds spent in drop_delay before the chests appear. _activeChestTime is the length of one
    /// move between slots.
    /// </summary>
    private float _activeTitleTime = 1.0f;
    private float _activeChestTime = 0.1f;
    private float _activeTimer;
    /// <summary>
    /// Zero-based indices of chests already opened during this activation. The level-up pass after
    /// each open skips them, so they keep their opened look.
    /// </summary>
    private ArrayList _openChestIndex = new ArrayList();
    /// <summary>
    /// Upper bound for _clearChestLevel. A level of 8 gives 8 + 2 = 10, which is shown as "LV.
    /// MAX".
    /// </summary>
    private int _chestMaxLevel = 8;
    /// <summary>
    /// Suffix of the chest animation names such as "clear_down3". Each opened chest raises it by
    /// one, up to _chestMaxLevel.
    /// </summary>
    private int _clearChestLevel;
    
    private ArrayList _prizeSelObjList = new ArrayList();
    /// <summary>
    /// Local positions and scales of the three slot markers box_pos1..3. Slot 0 is where the chest
    /// being acted on is placed.
    /// </summary>
    private ArrayList _prizeSelectPos = new ArrayList();
    private ArrayList _prizeSelectScale = new ArrayList();

    private ArrayList _prizeGoldBtnList = new ArrayList();

    /// <summary>
    /// Per-chest state. _prePos/_preScale are where the chest starts its current move and
    /// _nextPos/_nextScale are where it ends. _itemOpen stops the gold-button pass in OpenItem from
    /// touching a chest that has already been opened.
    /// </summary>
    private class PrizeSelObj
    {
        public bool _itemOpen;
        public GameObject _chestRoot;
        public SkeletonAnimation _chestSkel;
        public GameObject _itemRoot;
        public GameObject _silverRoot;
        public GameObject _goldBn;
        public Prize _prize;
        public Vector3 _prePos = Vector3.zero;
        public Vector3 _nextPos = Vector3.zero;
        public Vector3 _preScale = Vector3.one;
        public Vector3 _nextScale = Vector3.one;
    }

    /// <summary>
    /// True when a move was started by an info button rather than by a prize response. The move
    /// then ends in idle and shows the label instead of opening the chest.
    /// </summary>
    private bool _isItemViewAction;
    private bool _infoPopup;
    private GameObject _itemInfoLabel;
    private GameObject _toolTipGo;
    private BOX_OPEN _box_state = BOX_OPEN.idle;

    /// <summary>
    /// Request-in-flight flags for "map_clear_prize" and "map_clear". They block repeat clicks
    /// until the matching game event clears them.
    /// </summary>
    private bool _prizeSend;
    private bool _clearSend;
    /// <summary>
    /// Button hidden while the gold confirmation popup is open. OnGoldPrizePopup shows it again if
    /// the purchase is declined.
    /// </summary>
    private GameObject _goldObject;

    /// <summary>
    /// Sum of silver from opened chests. It is reset in Activate and passed to the reward window.
    /// </summary>
    private int _boxSilverPrize;

    private GameObject _titleGo;
    
    
    public DgMapClearUi()
    {
    }

    public void Init()
    {
        // Builds the page once and keeps it hidden. Activate and Deactivate only toggle it, and
        // Uninit destroys it.
        _pageUi = Util.AddUiPage((int)UiDepth.DUNGEON, "UiPage/UI_Reward_Finish", true, true, true, true);
        UiUtil.SetUiLayer(_pageUi.transform.Find("Anchor/ToolTip"), UiDepth.TOOLTIP);

        Transform rewardPageTrns = _pageUi.GetComponent<Transform>().FindChild("Anchor/RewardPage");
        
        _boxSelectUi = rewardPageTrns.FindChild("box_select").gameObject;
        UiUtil.SetUiLayer(_boxSelectUi.transform, UiDepth.DUNGEON + 5);
        _boxSelectLabel = _boxSelectUi.transform.FindChild("Label").gameObject;
        _boxSelectLabel.SetActive(false);

        _rewardBtn = _boxSelectUi.transform.FindChild("bn_ok").gameObject;
        _rewardBtn.SetActive(false);

        _titleGo = rewardPageTrns.FindChild("Result_Clear").gameObject;
        Util.SetLayer(_titleGo.transform, UiDepth.DUNGEON + 1);

        // The scene must contain box_obj1..3, each with Item, Item_silver, bn_gold{n} and
        // bn_select_info{n}, plus box_pos1..3. A missing child fails here at
        // FindChild(...).gameObject.
        for (int i = 0; i < 3; i++)
        { 
            Transform chestTrns = _boxSelectUi.transform.FindChild("box_obj" + (i + 1));

            PrizeSelObj prizeSelObj = new PrizeSelObj();
            prizeSelObj._chestRoot = chestTrns.gameObject;
            prizeSelObj._chestSkel = prizeSelObj._chestRoot.GetComponent<SkeletonAnimation>();
            prizeSelObj._itemRoot = chestTrns.FindChild("Item").gameObject;
            prizeSelObj._silverRoot = chestTrns.FindChild("Item_silver").gameObject;
            prizeSelObj._goldBn = chestTrns.FindChild("bn_gold" + (i + 1)).gameObject;
            prizeSelObj._itemRoot.SetActive(false);
            prizeSelObj._silverRoot.SetActive(false);
            prizeSelObj._goldBn.SetActive(false);
            chestTrns.FindChild("bn_select_info" + (i + 1).ToString()).gameObject.SetActive(false);
            // Each chest starts at its own authored position. Moves later interpolate from
            // _prePos, so that value must be valid before the first move.
            prizeSelObj._prePos = prizeSelObj._chestRoot.transform.localPosition;
            prizeSelObj._nextPos = prizeSelObj._prePos;

            _prizeSelObjList.Add(prizeSelObj);

            Transform posTrns = _boxSelectUi.transform.FindChild("box_pos" + (i + 1));
            _prizeSelectPos.Add(posTrns.localPosition);
            _prizeSelectScale.Add(posTrns.localScale);
        }

        _pageUi.SetActive(false);

        // Both handlers stay registered while the page is inactive. OnClick and OnGameEvent
        // therefore check IsActive themselves.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
        Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(OnGameEvent));

        _toolTipGo = _pageUi.transform.Find("Anchor/ToolTip").gameObject;

        _dgReward = new DgMapClearReward();
        _dgReward.Init(rewardPageTrns.gameObject, _toolTipGo);

        _itemInfoLabel = _boxSelectUi.transform.FindChild("Item_info").gameObject;
        _itemInfoLabel.SetActive(false);
    }

    public void Uninit()
    {
        _dgReward.Deactivate();

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        _isActive = false;
        _deactivate = false;

        // Only the item roots are destroyed one by one. The rest of the chest hierarchy goes with
        // the page destroyed below.
        foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
        {
            UnityEngine.GameObject.Destroy(prizeSelObj._itemRoot);
            prizeSelObj._itemRoot = null;
        }
        _prizeSelObjList.Clear();
        _prizeSelectPos.Clear();
        _prizeSelectScale.Clear();

        UnityEngine.GameObject.Destroy(_pageUi);
        _pageUi = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// Requires Init to have run, since it uses _pageUi and the chest list directly.
    /// </summary>
    public void Activate()
    {
        Pj1._dungeon._dungeonUi._pageUi.SetActive(false);

        // tutorial
        if( Pj1._tutorialMgr != null &&
            Pj1._tutorialMgr.GetTutorialUi() != null )
        {
            Pj1._tutorialMgr.GetTutorialUi().ClearTipBtn();
        }

        if( OptionConfig.GetVibrate() )
        {
            Handheld.Vibrate();
        }

        // Enters drop_delay, so Update waits _activeTitleTime before the chests drop in.
        _isActive = true;
        _pageUi.SetActive(true);

        _boxSelectUi.SetActive(true);

        _rewardBtn.SetActive( false);
        _box_state = BOX_OPEN.drop_delay;
        Pj1._dungeon.PlayDungeonMusic(false);

        // reward level max
        _clearChestLevel = Pj1._dungeon.GetChestLevel() - 1;
        if( _clearChestLevel > _chestMaxLevel )
            _clearChestLevel = _chestMaxLevel;

        // Chests stay hidden until drop_delay ends, so the drop animation is the first thing the
        // player sees of them.
        foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
        {
            prizeSelObj._chestRoot.SetActive(false);
            prizeSelObj._itemRoot.SetActive(false);
        }


        Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.MapClear);

        _boxSilverPrize = 0;

        Pj1._chatMgr.SetVisibleInstantly(false);
    }

    /// <summary>
    /// Resets only the active flags and the opened list. _clearChestLevel, the chest positions and
    /// the per-chest _itemOpen flags are set elsewhere.
    /// </summary>
    public void Deactivate()
    {
        _isActive = false;
        _deactivate = false;

        _openChestIndex.Clear();

        _pageUi.SetActive(false);
        Pj1._eventIconPage.Deactive();

        Pj1._chatMgr.SetVisibleInstantly(true);
    }

    public void Update()
    {
        // Once the reward window signals completion, this screen stops updating and raises its own
        // flag for the owner to read.
        if (_dgReward._deactivate)
        {
            _deactivate = true;
            return;
        }

        _dgReward.Update();

        if (_box_state == BOX_OPEN.drop_delay)
        {            
            _activeTimer += Time.deltaTime;
            if (_activeTimer >= _activeTitleTime)
            {                
                foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
                {
                    prizeSelObj._chestRoot.SetActive(true);
                    // All three chests use the same level-based drop animation.
                    Ani.Play(prizeSelObj._chestSkel, "clear_down" + _clearChestLevel.ToString());
                }

                _activeTimer = 0.0f;
                _box_state = BOX_OPEN.drop;
            }

            return;
        }

        if (_box_state == BOX_OPEN.drop)
        {
            // Waits until every chest's drop animation has stopped, then switches all of them to
            // the idle animation together.
            bool isPlayDown = true;
            foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
            {
                if (Ani.IsPlaying(prizeSelObj._chestSkel))
                {
                    isPlayDown = false;
                    break;
                }
            }
            
            if (isPlayDown)
            {
                foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
                {
                    Ani.Play(prizeSelObj._chestSkel, "clear_Idle" + _clearChestLevel.ToString());
                    GameObject levelLabelGo = prizeSelObj._chestRoot.transform.FindChild("Level_Label").gameObject;
                    levelLabelGo.SetActive(true);

                    string levelText = string.Empty;
                    // Labels show level plus two. Only a capped level of 8 reaches 10 and shows
                    // "LV. MAX".
                    if (_clearChestLevel + 2 >= 10)
                        levelText = "LV. MAX";
                    else
                        levelText = "LV. " + (_clearChestLevel + 2);
                    levelLabelGo.GetComponent<UILabel>().text = levelText;
                }

                _box_state = BOX_OPEN.idle;

                _boxSelectLabel.SetActive(true);
            }
        }
        else
        {
            if (_box_state == BOX_OPEN.moveing)
            {
                _activeTimer += Time.deltaTime;
                // When the move time runs out, chests snap to their exact targets and the targets
                // become the start of the next move.
                if (_activeTimer >= _activeChestTime)
                {
                    foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
                    {
                        prizeSelObj._chestRoot.transform.localPosition = prizeSelObj._nextPos;
                        prizeSelObj._prePos = prizeSelObj._nextPos;

                        prizeSelObj._chestRoot.transform.localScale = prizeSelObj._nextScale;
                        prizeSelObj._preScale = prizeSelObj._nextScale;
                    }

                    _activeTimer = 0.0f;

                    if (_isItemViewAction == false)
                    {
                        // The chest being opened plays the open animation of its current level.
                        // The chests still closed are promoted to the new level.
                        int prevClearChestLevel = _clearChestLevel;

                        _clearChestLevel++;
                        if (_clearChestLevel > _chestMaxLevel)
                            _clearChestLevel = _chestMaxLevel;

                        _box_state = BOX_OPEN.action;
                        for (int i = 0; i < _prizeSelObjList.Count; i++)
                        {
                            PrizeSelObj prizeSelObj = _prizeSelObjList[i] as PrizeSelObj;
                            // _activeChest is one-based and i is zero-based, so chest 2 matches i
                            // == 1.
                            if (_activeChest - 1 == i)
                            {
                                Ani.Play(prizeSelObj._chestSkel, "clear_open" + prevClearChestLevel.ToString());
                                prizeSelObj._chestRoot.transform.FindChild("Level_Label").gameObject.SetActive(false);

                                _openChestIndex.Add(i);
                            }
                            else
                            {
                                // Chests opened earlier keep their opened state and are not reset
                                // to the idle animation.
                                bool check = true;

                                for (int index = 0; index < _openChestIndex.Count; index++)
                                {
                                    if ((int)_openChestIndex[index] == i)
                                        check = false;
                                }
                                if (check)
                                {
                                    Ani.Play(prizeSelObj._chestSkel, "clear_Idle" + _clearChestLevel.ToString());

                                    string levelText = string.Empty;
                                    if (_clearChestLevel + 2 >= 10)
                                        levelText = "LV. MAX";
                                    else
                                        levelText = "LV. " + (_clearChestLevel + 2);
                                    prizeSelObj._chestRoot.transform.FindChild("Level_Label").GetComponent<UILabel>().text = levelText;
                                }
                            }
                        }
                    }
                    else
                    {
                        _isItemViewAction = false;
                        _box_state = BOX_OPEN.idle;

                        // An item-view move ends by showing the moved chest's prize name again,
                        // with the label animation replayed.
                        if( (_prizeSelObjList[_activeChest - 1] as PrizeSelObj)._prize != null )
                            ProcessLabel(0, (_prizeSelObjList[_activeChest - 1] as PrizeSelObj)._prize, _itemInfoLabel, true);
                    }
                }
                else
                {
                    // Linear interpolation. With the default 0.1 s, a timer of 0.05 puts each
                    // chest halfway between _prePos and _nextPos. If the two are equal, dir is
                    // zero and the chest stays still.
                    float percent = _activeTimer / _activeChestTime;
                    foreach (PrizeSelObj prizeSelObj in _prizeSelObjList)
                    {
                        Vector3 dir = prizeSelObj._nextPos - prizeSelObj._prePos;
                        dir.Normalize();

                        float distance = Vector3.Distance(prizeSelObj._prePos, prizeSelObj._nextPos) * percent;

                        prizeSelObj._chestRoot.transform.localPosition = prizeSelObj._prePos + dir * distance;


                        Vector3 scaleDir = prizeSelObj._nextScale - prizeSelObj._preScale;
                        scaleDir *= percent;

                        prizeSelObj._chestRoot.transform.localScale = prizeSelObj._preScale + scaleDir;
                    }
                }
            }
            else if (_box_state == BOX_OPEN.action)
            {
                // Waits for the open animation to end before showing the prize. OpenItem then runs
                // once, and _activeChest is reset.
                if (Ani.IsPlaying((_prizeSelObjList[_activeChest - 1] as PrizeSelObj)._chestSkel) == false)
                {
                    OpenItem(_activeChest - 1);

                    _activeChest = 0;
                    _activeTimer = 0.0f;
                    
                    Pj1._soundMgr.AddSound( "sfx_open_something", false );

                    _box_state = BOX_OPEN.idle;
                }
            }
        }
    }

    /// <summary>
    /// Triggered only by the MapClearOutput response. It hands the accumulated silver to the reward
    /// window.
    /// </summary>
    private void ChangeRewardWindow()
    {
        _boxSelectUi.SetActive(false);

        _dgReward.Activate(_boxSilverPrize);
    }

    /// <summary>
    /// Shows the newest prize in the opened chest. For the other chests that are still closed, it
    /// either offers gold re-rolls or removes their buttons, depending on whether extra opens cost
    /// gold.
    /// </summary>
    private void OpenItem(int openIdx)
    {   
        for (int i = 0; i < _prizeSelObjList.Count; i++)
        {
            PrizeSelObj prizeSelObj = _prizeSelObjList[i] as PrizeSelObj;
            if (i == openIdx)
            {
                // The prize is taken from the last entry of the list, which is where the data
                // layer is expected to have put the prize just returned by the server.
                int itemIndex = GameData._dungeonData._mapClearPrizeList.Count - 1;
                Prize itemPrize = GameData._dungeonData._mapClearPrizeList[itemIndex] as Prize;

                prizeSelObj._prize = itemPrize;

                prizeSelObj._goldBn.SetActive(false);
                prizeSelObj._chestRoot.transform.FindChild("Sprite_Select").gameObject.SetActive(true);
                prizeSelObj._itemOpen = true;

                Transform itemTrns = prizeSelObj._itemRoot.transform;
                Util.Assert(itemPrize._isLocked == false);
                Util.Assert(itemPrize._itemSelled == false);

                // Records the prize as acquired before anything is shown. Item prizes and silver
                // prizes are both recorded.
                GameData._dungeonData.AddAcqPrize(itemPrize);
                
                // A nonzero item code means an equipment prize. Otherwise the prize must be
                // silver; a prize that is neither fails the assert.
                if (itemPrize._itemCode != 0)
                {
                    prizeSelObj._chestRoot.transform.FindChild("bn_select_info" + (i + 1).ToString()).gameObject.SetActive(true);
                    Util.Assert(itemPrize._silver == 0);
                    prizeSelObj._itemRoot.SetActive(true);
                    UITexture icon = prizeSelObj._itemRoot.transform.FindChild("Sprite").GetComponent<UITexture>();
                    UISprite gradeSprite = prizeSelObj._itemRoot.transform.FindChild("Sprite_grade").GetComponent<UISprite>();
                    UISprite frameSprite = prizeSelObj._itemRoot.transform.FindChild("Sprite_frame").GetComponent<UISprite>();
                    UILabel label = prizeSelObj._itemRoot.transform.FindChild("Label_Lv").GetComponent<UILabel>();

                    ItemUtil.SetItemIconFromCode(icon, itemPrize._itemCode.ToString());
                    string gradeSpriteName = ItemUtil.GetItemGradeSpriteName(itemPrize._itemCode, 0);
                    gradeSprite.spriteName = gradeSpriteName;
                    string gradeSlotSpriteName = ItemUtil.GetItemGradeSlotName(itemPrize._itemCode);
                    frameSprite.spriteName = gradeSlotSpriteName;
                    string reqLv = ItemUtil.GetStrValue(itemPrize._itemCode.ToString(), ItemUtil.DbAtrbBase.reqLv);
                    label.text = "LV " + reqLv;
                    ProcessLabel(0, itemPrize, _itemInfoLabel, false);
                    Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.MapClear_Normal);
                    int grade = ItemUtil.GetIntValue(itemPrize._itemCode.ToString(), ItemUtil.DbAtrbBase.grade);
                    if (grade >= 4)
                        Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.MapClear_Rare);
                }
                else
                {
                    if (itemPrize._silver > 0)
                    {
                        Util.Assert(itemPrize._itemCode == 0);
                        prizeSelObj._silverRoot.SetActive(true);
                        UILabel label = prizeSelObj._silverRoot.transform.FindChild("Label").GetComponent<UILabel>();
                        
                        label.text = itemPrize._silver.ToString();
                        _itemInfoLabel.SetActive(false);
                        // Silver is added up across every chest opened, not only the latest one.
                        _boxSilverPrize += itemPrize._silver;
                    }
                    else
                    {
                        Util.Assert(false);
                    }
                }
            }
            else
            {
                if (prizeSelObj._itemOpen == false)
                {
                    // If extra opens cost gold, closed chests show their gold button. Otherwise
                    // both buttons are hidden, so nothing more can be opened.
                    if (GameData._dungeonData._mapClearPrizeAddGold > 0)
                    {
                        prizeSelObj._goldBn.SetActive(true);
                    }
                    else
                    {
                        prizeSelObj._goldBn.SetActive(false);

                        string btnNum = string.Empty;
                        // Gets the chest number from the gold button's name suffix. For example,
                        // "bn_gold2" gives "2", which leads to "bn_select_box2" under the same
                        // parent.
                        btnNum = prizeSelObj._goldBn.name.Substring("bn_gold".Length);
                        prizeSelObj._goldBn.transform.parent.FindChild("bn_select_box" + btnNum).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every tooltip button callback ends in this handler, which just closes the tooltip.
    /// </summary>
    private void SelectCallBack(CommonTooltip select)
    {
        if (select != null)
        {
            select.Uninit();
        }
    }

    /// <summary>
    /// Receives server responses while active. The return value reports whether the event was
    /// consumed: only a prize response returns true.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        if (IsActive() == false)
        {
            return false;
        }

        bool eventReturn = false;

        switch (gameEvent)
        {
            case Pj1.GameEvent.MapClearPrizeOutput:
                {
                    // Moves to the next prize. Every selection after the first then requires gold
                    // (see OnClick).
                    GameData._dungeonData._mapClearPrizeIndex++;

                    _prizeSend = false;
                    _box_state = BOX_OPEN.moveing;

                    int activeChest = _activeChest;
                    (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._goldBn.SetActive(false);
                    // Assigns slots in a ring starting from the chosen chest. For example, with
                    // chest 2: chest 2 goes to slot 0, chest 3 to slot 1 and chest 1 to slot 2.
                    // After three steps activeChest is back at 2, so _activeChest is not changed.
                    for (int i = 0; i < 3; i++)
                    {
                        (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._chestRoot.transform.FindChild("Sprite_Select").gameObject.SetActive(false);
                        (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._nextPos = (Vector3)_prizeSelectPos[i];
                        (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._nextScale = (Vector3)_prizeSelectScale[i];

                        if (activeChest == 3)
                            activeChest = 1;
                        else
                            ++activeChest;
                    }

                    _boxSelectLabel.SetActive(false);

                    if (_activeChestBtn != null)
                    {
                        // Hides the clicked chest's select and gold buttons so it cannot be picked
                        // again.
                        Transform targetTransform = _activeChestBtn.transform.FindChild("bn_select_box" + _activeChest.ToString());
                        if (targetTransform != null)
                            targetTransform.gameObject.SetActive(false);
                        targetTransform = _activeChestBtn.transform.FindChild("bn_gold" + _activeChest.ToString());
                        if (targetTransform != null)
                            targetTransform.gameObject.SetActive(false);

                        _activeChestBtn = null;
                    }

                    eventReturn = true;
                    // Once at least one chest has been opened, the confirm button becomes
                    // available.
                    _rewardBtn.SetActive(true);
                }
                break;

            case Pj1.GameEvent.MapClearOutput:
                // Clears the request flag and replaces the chest screen with the reward window.
                // The event icon page is placed one layer above this page.
                _clearSend = false;
                this.ChangeRewardWindow();
                Pj1._eventIconPage.Active(_pageUi.layer + 1, EventIconPage.View.Time_Silver, EventIconPage.MarkerBonus.MarkerBonus_Silver);
                break;
        }

        return eventReturn;
    }

    /// <summary>
    /// Clicks are handled only while active, not deactivating, and idle. Button names decide the
    /// action, and numbered buttons carry their one-based chest number as a suffix.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (IsActive() == false)
        {
            return;
        }

        if (_deactivate)
        {
            return;
        }

        if (_box_state != BOX_OPEN.idle)
        {
            return;
        }

        switch (uiObj.name)
        {
            case "bn_quit":
                {
                    CommonUi._basicMsgBox.Activate(OnQuitPopup, 900, null, null, "ok");
                    break;
                }
            case "bn_ok":
                {
                    // Ignored while a prize or clear request is in flight or while the waiting
                    // popup is shown, so "map_clear" is sent at most once per click chain.
                    if (_prizeSend)
                        return;

                    if (_clearSend)
                        return;

                    if (CommonUi._waitingPopup.activeSelf)
                        return;

                    bool isCleared = MapUtil.CheckClear(Pj1._dungeon._mapId);

                    string branch = string.Empty;
                    // If the map has following maps, the branch is the one at the stored story
                    // choice index. An invalid index fails the assert and leaves the branch empty,
                    // so SetBranch is skipped.
                    List<int> nextMap = MapUtil.GetNextMapList(System.Convert.ToInt32(Pj1._dungeon._mapId));
                    if (nextMap != null && nextMap.Count > 0)
                    {
                        if (MapUtil._story_Choices_Index == -1 || MapUtil._story_Choices_Index >= nextMap.Count)
                        {
                            Util.Assert(false);
                        }
                        else
                        {
                            branch = nextMap[MapUtil._story_Choices_Index].ToString();
                        }
                    }
                    if (branch != string.Empty)
                        MapUtil.SetBranch(System.Convert.ToInt32(branch));

                    // The next node is calculated only the first time the map is cleared.
                    if( isCleared == false )
                        MapUtil.lastClearMapId = Pj1._dungeon._mapId;

                    if (isCleared == false)
                    {
                        int currentMapIndex = MapUtil.GetMapIndex(GameData._dungeonData._epId, GameData._dungeonData._chId);
                        // If this is not the last node of the episode, the next map number in the
                        // episode is joined with the current level as digits. For example, map 12
                        // at level 1 gives node 121.
                        if (currentMapIndex < MapUtil.epNodeCountMax[GameData._dungeonData._epId - 1] - 1)
                        {
                            int nextMapNo = MapUtil.GetMapList(GameData._dungeonData._epId)[currentMapIndex + 1];
                            string nextMapCode = string.Format("{0}{1}", nextMapNo, GameData._dungeonData._level);
                            Episode.OpenNode = System.Convert.ToInt32(nextMapCode);
                        }
                        else
                        {
                            // After the episode's last node, play moves on to the first map of the
                            // next episode. Past the last episode it wraps to episode 1 at the
                            // next level, and a level of 0 becomes 2.
                            int nextEP = (int)GameData._dungeonData._epId + 1;
                            int nextLv = GameData._dungeonData._level;

                            if (nextEP > MapUtil.epNodeCountMax.Length)
                            {
                                nextEP = 1;
                                ++nextLv;
                                if (nextLv == 1)
                                    nextLv = 2;
                            }

                            int nextMapNo = MapUtil.GetMapList((uint)nextEP)[0];
                            string nextMapCode = string.Format("{0}{1}", nextMapNo, nextLv);
                            Episode.OpenNode = System.Convert.ToInt32(nextMapCode);
                            Episode.OpenEpsd = Episode.OpenNode;
                        }
                    }

                    _clearSend = true;
                    Pj1.RequestWww("map_clear", Protocol.MapClear.MakeInput(branch, isCleared));

                    // Hides the confirm button so it cannot be pressed again while the request is
                    // pending.
                    uiObj.SetActive(false);

                    break;
                }
            default:
                {
                    if (uiObj.name.StartsWith("bn_select_info"))
                    {
                        _isItemViewAction = true;
                        _box_state = BOX_OPEN.moveing;
                        // The chest number comes from the name suffix, for example
                        // "bn_select_info3" gives 3. The chest is rotated into slot 0 the same way
                        // as after a prize response.
                        int activeChest = System.Convert.ToInt32(uiObj.name.Substring("bn_select_info".Length));
                        _activeChest = activeChest;
                        for (int i = 0; i < 3; i++)
                        {
                            (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._chestRoot.transform.FindChild("Sprite_Select").gameObject.SetActive(false);
                            (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._nextPos = (Vector3)_prizeSelectPos[i];
                            (_prizeSelObjList[activeChest - 1] as PrizeSelObj)._nextScale = (Vector3)_prizeSelectScale[i];
                            
                            if (activeChest == 3)
                                activeChest = 1;
                            else
                                ++activeChest;
                        }

                        // The ring loop leaves activeChest back at the clicked chest, so this is
                        // the chest whose tooltip is shown.
                        PrizeSelObj prizeSelObj = _prizeSelObjList[activeChest - 1] as PrizeSelObj;
                        // Tooltips are shown only for item prizes; silver has none.
                        if (prizeSelObj._prize != null && prizeSelObj._prize._itemCode != 0)
                        {
                            CommonUi.TooltipClear();

                            CommonTooltip tooltip = new CommonTooltip();
                            tooltip.Init(_toolTipGo, CommonUi._tooltipCenterPos, false, false);
                            tooltip.SetFrameItemInfo(new CommonItemInfo(), new ItemData.Item(prizeSelObj._prize._itemId, prizeSelObj._prize._itemCode, prizeSelObj._prize._itemLevel),
                                null, null, null, TextMacro.TextUI.Text_확인, null, SelectCallBack, SelectCallBack, SelectCallBack, SelectCallBack);
                        }
                    }
                    else
                    {
                        if (_prizeSend)
                            return;

                        if (CommonUi._waitingPopup.activeSelf)
                            return;

                        // Both the free select button and the gold button give the chest number as
                        // their name suffix. Any other name leaves it at 0 and the click does
                        // nothing.
                        int selectBtnNum = 0;
                        if (uiObj.name.StartsWith("bn_select_box"))
                        {
                            selectBtnNum = System.Convert.ToInt32(uiObj.name.Substring("bn_select_box".Length));
                            uiObj.SetActive(false);
                        }
                        else if (uiObj.name.StartsWith("bn_gold"))
                        {
                            selectBtnNum = System.Convert.ToInt32(uiObj.name.Substring("bn_gold".Length));
                            uiObj.SetActive(false);
                        }
                        
                        if (selectBtnNum > 0)
                        {
                            // The first open is free and sends "0". Later opens need
                            // _mapClearPrizeAddGold: if the player lacks it, the button comes back
                            // and a shop prompt is shown; otherwise a confirmation popup is shown.
                            if (GameData._dungeonData._mapClearPrizeIndex > 0)
                            {
                                if (GameData._userData._gold < GameData._dungeonData._mapClearPrizeAddGold)
                                {
                                    uiObj.SetActive(true);
                                    CommonUi._basicMsgBox.Activate(OnQuitPopup, 7, null, null, "Gold_Buy");
                                    return;
                                }
                                else
                                {
                                    _goldObject = uiObj;
                                    CommonUi._basicMsgBox.Activate(OnGoldPrizePopup, 160, null, null, "Buy", BasicMsgBox.Icon.Gold, GameData._dungeonData._mapClearPrizeAddGold.ToString());
                                }
                            }
                            else
                            {
                                _prizeSend = true;

                                Pj1.RequestWww("map_clear_prize", Protocol.MapClearPrize.MakeInput("0"));
                            }

                            // Records the chest for the response handler. This is skipped when the
                            // player lacks gold, because that branch returns above.
                            _activeChest = selectBtnNum;
                            _activeChestBtn = uiObj.transform.parent.gameObject;

                            
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Shared popup handler, which tells the popups apart by the custom data tag. On "ok" the
    /// second button quits the application; on "Gold_Buy" it opens the cash shop above this page.
    /// </summary>
    public void OnQuitPopup(BasicMsgBox.Button button, System.Object customData01, System.Object customData02)
    {
        string strValue = customData02 as string;
        if( strValue == "ok")
        {
            if (button == BasicMsgBox.Button.Button02)
            {
                Util.ApplicationQuit();
            }
        }
        else if( strValue == "Gold_Buy" )
        {
            if( button == BasicMsgBox.Button.Button02 )
            {
                if (Pj1._dungeon._popupCashShop != null)
                {
                    Pj1._dungeon._popupCashShop.Active(_pageUi.layer + 1);
                }
            }
        }
    }

    /// <summary>
    /// On a confirmed "Buy", gold is taken from the local balance at once and the paid prize
    /// request is sent. Any other answer shows the button again and clears the pending chest.
    /// </summary>
    public void OnGoldPrizePopup(BasicMsgBox.Button button, System.Object customData01, System.Object customData02)
    {
        if (button == BasicMsgBox.Button.Button02)
        {
            string strValue = customData02 as string;
            if (strValue == "Buy")
            {
                _prizeSend = true;
                GameData._userData._gold -= GameData._dungeonData._mapClearPrizeAddGold;
                Pj1.RequestWww("map_clear_prize", Protocol.MapClearPrize.MakeInput(GameData._dungeonData._mapClearPrizeAddGold.ToString()));
                return;
            }
        }
        if (_goldObject != null)
        {
            _goldObject.SetActive(true);
        }
        _activeChest = 0;
        _activeChestBtn = null;
    }

    /// <summary>
    /// Shows a prize's name in the info box. Type 0 is equipment, type 1 is hero pieces and type 2
    /// is cherries. With fast set, the label's "Reward_basic" animation is also played.
    /// </summary>
    public static void ProcessLabel(int type, Prize prize, GameObject infoGo, bool fast)
    {
        switch (type)
        {
            case 0: // equip label
                {
                    infoGo.SetActive(true);
                    string itemCode = prize._itemCode.ToString();
                    string name = ItemUtil.GetStrValue(itemCode, ItemUtil.DbAtrbBase.name);           
                    
                    int itemIntGrade = System.Convert.ToInt32(ItemUtil.GetStrValue(itemCode, ItemUtil.DbAtrbBase.grade));
                    // Only Label_grade1..7 exist in the info box. The label matching the item
                    // grade shows the name and all others are hidden.
                    for (int i = 1; i < 8; ++i)
                    {
                        Transform label = infoGo.transform.FindChild("Label_grade" + i);
                        if (itemIntGrade == i)
                        {
                            // Turning the label off and on again restarts its enable animation
                            // even when it was already visible.
                            label.GetComponent<UILabel>().text = name; label.gameObject.SetActive(false); label.gameObject.SetActive(true);
                            Animator animator = label.GetComponent<Animator>();
                            if (animator != null && fast)
                                animator.Play("Reward_basic");
                        }
                        else
                            label.gameObject.SetActive(false);
                    }

                    Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.MapClear_Normal);
                    int grade = ItemUtil.GetIntValue(itemCode, ItemUtil.DbAtrbBase.grade);
                    if (grade >= 4)
                        Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.MapClear_Rare);
                }
                break;

            case 1: // hero label
                {
                    string code = TableData.MakeKey(prize._heroPicCode.ToString());
                    string name = TableData.GetStr("db_hero", code, "name");
                    string grade = Util.GetHeroGradeSpriteName(prize._heroPicCode.ToString());
                    // The hero grade sprite name must start with "icon_g_". The rest is taken and
                    // upper-cased.
                    grade = grade.Substring("icon_g_".Length);
                    grade = grade.ToUpper();

                    infoGo.SetActive(true);                    
                    for (int i = 1; i < 8; ++i)
                    {
                        Transform label = infoGo.transform.FindChild("Label_grade" + i);
                        if (i == 1)
                        {
                            label.GetComponent<UILabel>().text = name; label.gameObject.SetActive(false); label.gameObject.SetActive(true);
                            Animator animator = label.GetComponent<Animator>();
                            if (animator != null && fast)
                                animator.Play("Reward_basic");
                        }
                        else
                            label.gameObject.SetActive(false);
                    }

                    Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.HeroPiece_DayGot);

                    // The last digit of the hero piece code sets its rarity. A digit of 4 or more
                    // completes both rare quests, and 3 completes only the lower one.
                    string piece = prize._heroPicCode.ToString().Substring(prize._heroPicCode.ToString().Length - 1);
                    int pieceInt = System.Convert.ToInt32(piece);
                    if (pieceInt >= 4)
                        Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.HeroPiece_Rare_DayGot);

                    if (pieceInt >= 3)
                        Pj1._dailyQuestMgr.SuccessQuest(QuestMissionID.HeroPiece_RareMinus_DayGot);

                }
                break;

            case 2: // cherry
                {
                    string name;
                    // The first cherry count above zero picks the title, checked in the order str,
                    // spr, spd, int, exp. When all are zero the title is vit.
                    if (prize._cherryStrCount > 0)
                        name = CherryUtil.GetStrValue("str", "title");
                    else if (prize._cherrySprCount > 0)
                        name = CherryUtil.GetStrValue("spr", "title");
                    else if (prize._cherrySpdCount > 0)
                        name = CherryUtil.GetStrValue("spd", "title");
                    else if (prize._cherryIntCount > 0)
                        name = CherryUtil.GetStrValue("int", "title");
                    else if (prize._cherryExp1Count > 0)
                        name = CherryUtil.GetStrValue("exp", "title");
                    else
                        name = CherryUtil.GetStrValue("vit", "title");

                    infoGo.SetActive(true);
                    
                    for (int i = 1; i < 8; ++i)
                    {
                        Transform label = infoGo.transform.FindChild("Label_grade" + i);
                        if (i == 1)
                        {
                            label.GetComponent<UILabel>().text = name; label.gameObject.SetActive(false); label.gameObject.SetActive(true);
                            Animator animator = label.GetComponent<Animator>();
                            if (animator != null && fast)
                                animator.Play("Reward_basic");
                        }
                        else
                            label.gameObject.SetActive(false);
                    }
                }
                break;
        }
    }
}
