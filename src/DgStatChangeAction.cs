/*
 * Drives the dungeon's hero info panel, with one slot per team member. Init locates the panel,
 * fills parallel per-slot lists of widget Transforms from the team in GameData, and registers
 * click and game-event handlers; Clear reverses this. CureAction, CheerAction, ReviveAction and
 * ExpAction queue bar changes, and Activate starts a timed state machine. Update, which the owner
 * calls every frame, interpolates the bars over _downHeroWindowActiveTime and then finalizes and
 * empties the queues. The revive button opens a message box, whose confirmation sends a
 * node_revive request; OnGameEvent applies the server's reply to the hero data and rebuilds the
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class DgStatChangeAction
{
    /// <summary>
    /// The UIHero frame found in Init. Its children Hero1 to Hero5 are the slots, and its layer
    /// places the cash shop popup above it.
    /// </summary>
    GameObject _heroInfoFrameGo;

    /// <summary>
    /// These ArrayLists are parallel and indexed by team slot. Entries are appended only for
    /// occupied slots, in order from slot 0, so index i matches teamData._dpHeroList[i] and the
    /// child named "Hero" + (i + 1).
    /// </summary>
    ArrayList _heroInfoTr = new ArrayList();
    ArrayList _heroExpGoList = new ArrayList();  // 영웅 정보창 애니메이션에 EXP패치를 하기 위한 리스트
    ArrayList _heroHpGoList = new ArrayList();   // 영웅 정보창 애니메이션에 HP패치를 하기 위한 리스트
    ArrayList _heroMpGoList = new ArrayList();   // 영웅 정보창 애니메이션에 MP패치를 하기 위한 리스트
    ArrayList _heroReviveGoList = new ArrayList();  // 영웅 정보창 애니메이션에 부활 버튼을 끄기 위한 리스트
    /// <summary>
    /// The per-slot level label, level-up marker and level-up number label that UpdateExpAction
    /// changes.
    /// </summary>
    ArrayList _heroLevelList = new ArrayList();
    ArrayList _heroLevelUpList = new ArrayList();
    ArrayList _heroLevelUpLabelList = new ArrayList();

    /// <summary>
    /// Holds boxed hero ids in slot order. MsgBoxCallBack and OnGameEvent use it to map a hero id
    /// back to its slot index.
    /// </summary>
    ArrayList _heroIdList = new ArrayList();       // 현재 보유중인 영웅 리스트
    /// <summary>
    /// Set by SetHeroState and reported by IsHeroStatActive.
    /// </summary>
    private bool _active = true;

    /// <summary>
    /// Activate moves the state to active. The next Update moves it to active_delay, where the
    /// timer runs. Stop returns it to idle once the duration has passed.
    /// </summary>
    enum ACTION_STATE
    {
        idle,
        active,
        active_delay,
    }
    ACTION_STATE _state;
    /// <summary>
    /// Seconds accumulated while in active_delay. It is reset by Activate and on completion.
    /// </summary>
    float _timer;   

    Animator _animator;

    /// <summary>
    /// Used by both the cure queue (HP) and the cheer queue (MP/SP) to hold absolute start and end
    /// values. Cure divides them by _hpMax, while cheer divides them by 100.
    /// </summary>
    class CureActionData
    {
        public int _heroIndex;         
        public int _oldParam;     
        public int _newParam;     
        public CureActionData()
        {

        }
    }
    /// <summary>
    /// _reviveParam is a percentage of max HP.
    /// </summary>
    class ReviveActionData
    {
        public int _heroIndex;         
        public int _reviveParam;     
        public ReviveActionData()
        {

        }
    }
    /// <summary>
    /// _curParam is the experience held at the start, _subParam is the starting level, and
    /// _addParam is the experience gained, as UpdateExpAction reads them.
    /// </summary>
    class ExpActionData
    {
        public int _heroIndex;         
        public int _curParam;         
        public int _subParam;         
        public int _addParam;     
        public ExpActionData()
        {

        }
    }
    List<CureActionData> _cureList = new List<CureActionData>();
    List<CureActionData> _cheerList = new List<CureActionData>();
    List<ReviveActionData> _reviveList = new List<ReviveActionData>();
    /// <summary>
    /// The hero id picked in OnClick for the pending revive confirmation. It is -1 until a revive
    /// is chosen.
    /// </summary>
    int _reviveId = -1;
    List<ExpActionData> _expList = new List<ExpActionData>();

    /// <summary>
    /// Each flag is true while its queue has entries waiting to be finalized. The matching
    /// Update*Action clears it on its fRate == 1 pass.
    /// </summary>
    bool _cureAction;
    bool _cheerAction;
    bool _reviveAction;
    bool _expAction;

    /// <summary>
    /// Precomputed state hashes for the Animator.Play calls in SetHeroState.
    /// </summary>
    int heroAppearHeshKey = Animator.StringToHash("UIHero_Appear");
    int heroDisappearHeshKey = Animator.StringToHash("UIHero_Disappear");
    /// <summary>
    /// True from sending node_revive until the revive output event arrives. While set, further
    /// revive clicks and confirmations are ignored.
    /// </summary>
    bool _reviveSend = false;

    public bool IsHeroStatActive()
    {
        return _active;
    }

    /// <summary>
    /// Expects pageUi to contain Anchor/Bn_dice/UIHero. Handlers are registered with this object as
    /// the key, and Clear unregisters them under the same key.
    /// </summary>
    public void Init(GameObject pageUi)
    {
        var uiTr = pageUi.GetComponent<Transform>();
        Transform anchorTr = uiTr.FindChild("Anchor");
        _heroInfoFrameGo = anchorTr.FindChild("Bn_dice/UIHero").gameObject;

        _animator = _heroInfoFrameGo.GetComponent<Animator>();

        InitHeroData();


        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    /// <summary>
    /// Walks all five slot children. Occupied slots are shown and filled, and the rest are hidden.
    /// This method only appends to the lists, so running it again must follow a ReflashList call,
    /// as ReflashHeroData does.
    /// </summary>
    void InitHeroData()
    {
        TeamData.Team teamData = GameData.GetTeam(GameData._dungeonData._teamId);

        for (int i = 0; i < 5; ++i)
        {
            Transform heroInfoTr = _heroInfoFrameGo.transform.FindChild("Hero" + (i + 1));
            if (i < teamData._dpHeroList.Count)
            {
                TeamData.Team.DpHero dpHero = teamData._dpHeroList[i];
                HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);

                _heroInfoTr.Add(heroInfoTr);
                Transform expTr = heroInfoTr.FindChild("Exp_Label");
                _heroExpGoList.Add(expTr);
                Transform levelTr = heroInfoTr.FindChild("Label_Lv");
                _heroLevelList.Add(levelTr);
                Transform level_upTr = heroInfoTr.FindChild("Get_Lv");
                _heroLevelUpList.Add(level_upTr);
                Transform levelNumberTr = heroInfoTr.FindChild("UI_Label_lv");
                _heroLevelUpLabelList.Add(levelNumberTr);

                Transform hpTr = heroInfoTr.FindChild("Progress Bar_hp");
                _heroHpGoList.Add(hpTr);

                Transform reviveTr = heroInfoTr.FindChild("Bn_Rebirth");
                _heroReviveGoList.Add(reviveTr);
                // The revive button is shown only for a hero whose stored HP is zero or less.
                if (heroData._hp <= 0)
                {
                    reviveTr.gameObject.SetActive(true);
                }
                else
                {
                    reviveTr.gameObject.SetActive(false);
                }

                // Friendship and Challange classes show the SP bar, and every other class shows
                // the MP bar. Whichever bar is visible is the one stored in _heroMpGoList, so
                // later MP/SP updates reach the visible bar.
                if (heroData._classType == (int)HeroData.ClassType.Friendship || heroData._classType == (int)HeroData.ClassType.Challange)
                {
                    Transform spTr = heroInfoTr.FindChild("Progress Bar_sp");
                    _heroMpGoList.Add(spTr);
                    spTr.gameObject.SetActive(true);

                    Transform mpTr = heroInfoTr.FindChild("Progress Bar_mp");
                    mpTr.gameObject.SetActive(false);
                }
                else
                {
                    Transform mpTr = heroInfoTr.FindChild("Progress Bar_mp");
                    _heroMpGoList.Add(mpTr);
                    mpTr.gameObject.SetActive(true);
                    Transform spTr = heroInfoTr.FindChild("Progress Bar_sp");
                    spTr.gameObject.SetActive(false);
                }


                int heroId = (int)dpHero._id;
                _heroIdList.Add(heroId);
                // Indexing the lists with i is valid here because this slot's entries were just
                // appended and every earlier slot was occupied.
                UiUtil.UpdateHeroInfo(heroData,
                    heroInfoTr.FindChild("Sprite1").GetComponent<UITexture>(),
                    (_heroLevelList[i] as Transform).GetComponent<UILabel>(),
                    null,
                    (_heroHpGoList[i] as Transform).GetComponent<UISlider>(),
                    null,
                    (_heroMpGoList[i] as Transform).GetComponent<UISlider>(),
                    null);

                string classSpriteName = Util.GetHeroClassSpriteName(heroData._classType);
                heroInfoTr.FindChild("Sprite_class").GetComponent<UISprite>().spriteName = classSpriteName;

                heroInfoTr.gameObject.SetActive(true);
            }
            else
            {
                heroInfoTr.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Empties the lists, unregisters both handlers, and unloads the portrait texture of all five
    /// slot children, hidden ones included.
    /// </summary>
    public void Clear()
    {
        ReflashList();

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        for (int i = 0; i < 5; i++)
        {

            Transform heroInfoTr = _heroInfoFrameGo.transform.FindChild("Hero" + (i + 1));
            ResourcesBundle.UnloadAsset(heroInfoTr.FindChild("Sprite1").GetComponent<UITexture>().mainTexture);
        }

    }

    /// <summary>
    /// Empties the slot lists and the pending queues but leaves the four action flags as they are.
    /// With empty queues the update methods do nothing until their fRate == 1 pass clears the
    /// flags.
    /// </summary>
    void ReflashList() 
    {
        _heroInfoTr.Clear();
        _heroExpGoList.Clear();
        _heroLevelList.Clear();
        _heroLevelUpList.Clear();
        _heroLevelUpLabelList.Clear();
        _heroHpGoList.Clear();
        _heroMpGoList.Clear();
        _heroReviveGoList.Clear();
        _heroIdList.Clear();

        _cureList.Clear();
        _cheerList.Clear();
        _reviveList.Clear();
        _expList.Clear();
    }

    // 파티선택창에서 파티 수정으로 
    public void ReflashHeroData()
    {
        ReflashList();
        InitHeroData();
    }

    /// <summary>
    /// Plays the appear or disappear animation on layer 0. It also swaps the two toggle buttons:
    /// the "out" button is visible while the panel is shown, and the "in" button is visible while
    /// it is hidden.
    /// </summary>
    public void SetHeroState(bool on)
    {
        _active = on;

        if (on == true)
        {
            _animator.Play(heroAppearHeshKey,0);
            Pj1._dungeon._dungeonUi._heroInfoBtnOutGo.SetActive(true);
            Pj1._dungeon._dungeonUi._heroInfoBtnInGo.SetActive(false);
        }
        else
        {
            _animator.Play(heroDisappearHeshKey,0);
            Pj1._dungeon._dungeonUi._heroInfoBtnOutGo.SetActive(false);
            Pj1._dungeon._dungeonUi._heroInfoBtnInGo.SetActive(true);
        }
    }

    /// <summary>
    /// Restarts the state machine so the next Updates animate whatever is queued. Exp also opens
    /// the event icon page, which UpdateExpAction closes with Deactive on its final pass. Other
    /// node types only restart the timer.
    /// </summary>
    public void Activate(DgNode.Type type)
    {
        _state = ACTION_STATE.active;
        _timer = 0;

        DgNode curNode = Pj1._dungeon.GetCurNode();

        switch (type)
        {
            case DgNode.Type.Exp:
                Pj1._eventIconPage.Active(Pj1._dungeon._dungeonUi._pageUi.layer + 1, EventIconPage.View.Time_Exp, EventIconPage.MarkerBonus.MarkerBonus_Exp);
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_EXP", curNode.GetPos());
                break;
            case DgNode.Type.Cure:
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_HP", curNode.GetPos());
                break;
            case DgNode.Type.Cheer:
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_cheer", curNode.GetPos());
                break;
            case DgNode.Type.Revive:
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_rebirth", curNode.GetPos());
                break;
        }
    }

    /// <summary>
    /// Works like the node-type overload without the event icon page. Both "sp" and "cheer" play
    /// the cheer effect.
    /// </summary>
    public void Activate(string type)
    {
        _state = ACTION_STATE.active;
        _timer = 0;

        DgNode curNode = Pj1._dungeon.GetCurNode();
        switch (type)
        {
            case "hp":
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_HP", curNode.GetPos());
                break;
            case "sp":
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_cheer", curNode.GetPos());
                break;
            case "revive":
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_rebirth", curNode.GetPos());
                break;
            case "cheer":
                Pj1._fxMgr.PlayFx("Dungeon/Marker_get_cheer", curNode.GetPos());
                break;
        }

    }

    /// <summary>
    /// Does not finalize the queues. If this is called before the duration ends, the entries stay
    /// queued until a later full pass.
    /// </summary>
    public void Stop()
    {
        if (_state != ACTION_STATE.idle)
        {
            _state = ACTION_STATE.idle;
        }
    }

    /// <summary>
    /// A call in the active state only moves to active_delay, so timing starts on the following
    /// frame. Example: with the default duration of 2.0 and _timer at 0.5, rate is 0.25. Once
    /// _timer reaches the duration, one last pass runs at 1.0 and the machine stops.
    /// </summary>
    public void Update()
    {
        switch (_state)
        {
            case ACTION_STATE.idle:
                break;
            case ACTION_STATE.active:
                _state = ACTION_STATE.active_delay;
                break;
            case ACTION_STATE.active_delay:
                _timer += Time.deltaTime;
                if (_timer >= Pj1._dungeon._dungeonUi._cpDungeonPlayData._downHeroWindowActiveTime)
                {
                    _timer = 0;

                    // The literal 1.0f matters because each Update*Action finalizes only when
                    // fRate == 1.
                    UpdateCureAction(1.0f); // from old to new HP
                    UpdateCheerAction(1.0f);
                    UpdateExpAction(1.0f);
                    UpdateReviveAction(1.0f);

                    Stop();
                }
                else
                {
                    float rate = _timer / Pj1._dungeon._dungeonUi._cpDungeonPlayData._downHeroWindowActiveTime;
                    UpdateCureAction(rate); // from old to new HP
                    UpdateCheerAction(rate);
                    UpdateExpAction(rate);
                    UpdateReviveAction(rate);

                }
                break;
        }

    }


    /// <summary>
    /// Ignores slot indexes of 5 or more. Queues the change, lights the HP bar, and sets the slider
    /// to the old value. The bar moves only after Activate sets the state machine running.
    /// </summary>
    public void CureAction(int heroIndex, int oldParam, int newParam)
    {
        if (heroIndex >= 5)
            return;

        _cureAction = true;
        CureActionData act = new CureActionData();
        act._heroIndex = heroIndex;
        act._newParam = newParam;
        act._oldParam = oldParam;
        _cureList.Add(act);

        Transform hpGoTr = _heroHpGoList[heroIndex] as Transform;
        hpGoTr.FindChild("Get_light").gameObject.SetActive(true);

        UpdateCureAction(0);
    }


    /// <summary>
    /// The same as CureAction, but applied to the MP/SP bar stored for the slot.
    /// </summary>
    public void CheerAction(int heroIndex, int oldParam, int newParam)
    {
        if (heroIndex >= 5)
            return;

        _cheerAction = true;
        CureActionData act = new CureActionData();
        act._heroIndex = heroIndex;
        act._newParam = newParam;
        act._oldParam = oldParam;
        _cheerList.Add(act);

        Transform mpGoTr = _heroMpGoList[heroIndex] as Transform;
        mpGoTr.FindChild("Get_light").gameObject.SetActive(true);

        UpdateCheerAction(0);
    }

    /// <summary>
    /// Hides the slot's revive button at once. The HP bar is set right away because the revive
    /// value does not depend on the rate.
    /// </summary>
    public void ReviveAction(int heroIndex, int reviveParam)
    {
        _reviveAction = true;

        ReviveActionData act = new ReviveActionData();
        act._heroIndex = heroIndex;
        act._reviveParam = reviveParam;


        _reviveList.Add(act);

        (_heroReviveGoList[act._heroIndex] as Transform).gameObject.SetActive(false);

        UpdateReviveAction(0);

    }


    /// <summary>
    /// Turns on the FeedBackComponent for every queued experience entry, not just the new one.
    /// </summary>
    public void ExpAction(int heroIndex, int curParam, int subParam, int addExpParam)
    {
        _expAction = true;

        ExpActionData act = new ExpActionData();
        act._heroIndex = heroIndex;
        act._curParam = curParam;
        act._subParam = subParam;
        act._addParam = addExpParam;
        _expList.Add(act);

        // 피드백 컴포넌트 처용
        for (int i = 0; i < _expList.Count; ++i )
        {
            ExpActionData ea = _expList[i];
            Transform expGoTr = _heroExpGoList[ea._heroIndex] as Transform;

            expGoTr.GetComponent<FeedBackComponent>()._bActive = true;
        }

        UpdateExpAction(0);
    }

    void UpdateCureAction(float fRate)
    {
        if (_cureAction)
        {
            TeamData.Team teamData = GameData.GetTeam(GameData._dungeonData._teamId);

            for (int i = 0; i < _cureList.Count; ++i)
            {
                CureActionData ca = _cureList[i];
                Transform hpGoTr = _heroHpGoList[ca._heroIndex] as Transform;

                TeamData.Team.DpHero dpHero = teamData._dpHeroList[ca._heroIndex];
                HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);


                // The difference is truncated to an int before it is added. Example: old 40, new
                // 100, _hpMax 200 and rate 0.5 give a diff of 30, so the slider value is 70/200 =
                // 0.35.
                int diffParam = (int)((ca._newParam - ca._oldParam) * fRate);
                float curHp = (float)(ca._oldParam + diffParam) / (float)heroData._hpMax;

                hpGoTr.GetComponent<UISlider>().value = curHp;
            }
            // An exact float comparison, so it holds only on the pass that receives the literal
            // 1.0f from Update.
            if (fRate == 1)
            {
                for (int i = 0; i < _cureList.Count; ++i)
                {
                    CureActionData ca = _cureList[i];
                    Transform hpGoTr = _heroHpGoList[ca._heroIndex] as Transform;

                    hpGoTr.FindChild("Get_light").gameObject.SetActive(false);

                }
                _cureAction = false;
                _cureList.Clear();
            }
        }
    }
    void UpdateCheerAction(float fRate)
    {
        if (_cheerAction)
        {
            TeamData.Team teamData = GameData.GetTeam(GameData._dungeonData._teamId);

            for (int i = 0; i < _cheerList.Count; ++i)
            {
                CureActionData ca = _cheerList[i];
                Transform mpGoTr = _heroMpGoList[ca._heroIndex] as Transform;

                TeamData.Team.DpHero dpHero = teamData._dpHeroList[ca._heroIndex];
                HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);


                int diffParam = (int)((ca._newParam - ca._oldParam) * fRate);
                // The bar is scaled as 0 to 100. Example: old 20, new 60 and rate 0.25 give a diff
                // of 10, so the slider value is 0.30.
                float curMp = (float)(ca._oldParam + diffParam) / 100.0f;

                mpGoTr.GetComponent<UISlider>().value = curMp;
            }
            if (fRate == 1)
            {
                for (int i = 0; i < _cheerList.Count; ++i)
                {
                    CureActionData ca = _cheerList[i];
                    Transform mpGoTr = _heroMpGoList[ca._heroIndex] as Transform;

                    mpGoTr.FindChild("Get_light").gameObject.SetActive(false);

                }

                _cheerAction = false;
                _cheerList.Clear();
            }
        }
    }

    void UpdateExpAction(float fRate)
    {
        if (_expAction)
        {
            TeamData.Team teamData = GameData.GetTeam(GameData._dungeonData._teamId);


            for (int i = 0; i < _expList.Count; ++i)
            {

                ExpActionData ea = _expList[i];


                Transform expGoTr = _heroExpGoList[ea._heroIndex] as Transform;

                TeamData.Team.DpHero dpHero = teamData._dpHeroList[ea._heroIndex];
                HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);

                // Each pass recomputes from the queued starting values, not from the previous
                // frame, so the shown level follows fRate directly. Example: a start of 50, a gain
                // of 100 and rate 0.5 give 100.
                int curParam = ea._curParam + (int)(ea._addParam * fRate);
                int curLevel = ea._subParam;
                int requiredExp = (int)HtCore.eval_hero_levelup_exp(curLevel);

                // A starting level already above the hero's maximum is only clamped, and no labels
                // or level-up markers are shown. A level equal to the maximum still goes through
                // the loop.
                if (curLevel > heroData.GetMaxLevel())
                {
                    curLevel = heroData.GetMaxLevel();
                }
                else
                {
                    expGoTr.GetComponent<UILabel>().text = string.Format("Exp {0}", ea._addParam.ToString());
                    expGoTr.gameObject.SetActive(true);

                    // While the experience covers the current requirement, the requirement is
                    // subtracted and the level rises. Example: if level 3 needs 80, then 100
                    // becomes 20 at level 4, and the loop continues with level 4's requirement.
                    while (true)
                    {
                        if (curParam >= requiredExp)
                        {
                            curParam -= requiredExp;
                            curLevel++;

                            // Going past the maximum level clamps the level and ends the loop for
                            // this hero.
                            if (curLevel > heroData.GetMaxLevel())
                            {
                                curLevel = heroData.GetMaxLevel();
                                break;
                            }
                            else
                            {
                                // On each level-up, the level-up marker and label are shown, the
                                // level text is updated, and the HP bar is filled. The MP bar is
                                // also filled for classes other than Friendship and Challange.
                                requiredExp = (int)HtCore.eval_hero_levelup_exp(curLevel);

                                Transform level_upTr = _heroLevelUpList[ea._heroIndex] as Transform;
                                level_upTr.gameObject.SetActive(true);

                                Transform labelTr = _heroLevelUpLabelList[ea._heroIndex] as Transform;
                                labelTr.FindChild("Label_lv").GetComponent<UILabel>().text = "Lv." + curLevel;
                                labelTr.gameObject.SetActive(true);


                                (_heroLevelList[ea._heroIndex] as Transform).GetComponent<UILabel>().text = "Lv." + curLevel;
                                Transform hpGoTr = _heroHpGoList[ea._heroIndex] as Transform;
                                hpGoTr.GetComponent<UISlider>().value = 1;
                                if (heroData._classType != (int)HeroData.ClassType.Friendship && heroData._classType != (int)HeroData.ClassType.Challange)
                                {
                                    Transform mpGoTr = _heroMpGoList[ea._heroIndex] as Transform;
                                    mpGoTr.GetComponent<UISlider>().value = 1;
                                }
                            }
                        }
                        else
                        {
                            float fNextRate = (float)(curParam) / (float)requiredExp;
                            break;

                        }
                    }

                }
            }
            // On the final pass, the queue is cleared and the event icon page opened by
            // Activate(DgNode.Type.Exp) is closed.
            if (fRate == 1)
            {
                _expAction = false;
                _expList.Clear();

                Pj1._eventIconPage.Deactive();
            }
        }
    }

    void UpdateReviveAction(float fRate)
    {
        if (_reviveAction)
        {
            TeamData.Team teamData = GameData.GetTeam(GameData._dungeonData._teamId);


            for (int i = 0; i < _reviveList.Count; ++i)
            {
                ReviveActionData ra = _reviveList[i];
                Transform hpGoTr = _heroHpGoList[ra._heroIndex] as Transform;

                TeamData.Team.DpHero dpHero = teamData._dpHeroList[ra._heroIndex];
                HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);

                // This simplifies to _reviveParam / 100, so 30 gives 0.3 whatever _hpMax is.
                float curHp = ((float)heroData._hpMax * ((float)ra._reviveParam * 0.01f)) / (float)heroData._hpMax;
                hpGoTr.GetComponent<UISlider>().value = curHp;
            }
            // On the final pass, each revived slot is redrawn from the current HeroData and its
            // revive button is hidden.
            if (fRate == 1)
            {
                _reviveAction = false;

                for (int i = 0; i < _reviveList.Count; ++i)
                {
                    ReviveActionData ra = _reviveList[i];
                    Transform heroInfoTr = _heroInfoTr[ra._heroIndex] as Transform;

                    TeamData.Team.DpHero dpHero = teamData._dpHeroList[ra._heroIndex];
                    HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);
                    UiUtil.UpdateHeroInfo(heroData,
                        heroInfoTr.FindChild("Sprite1").GetComponent<UITexture>(),
                        (_heroLevelList[ra._heroIndex] as Transform).GetComponent<UILabel>(),
                        null,
                        (_heroHpGoList[ra._heroIndex] as Transform).GetComponent<UISlider>(),
                        null,
                        (_heroMpGoList[ra._heroIndex] as Transform).GetComponent<UISlider>(),
                        null);
                    (_heroReviveGoList[ra._heroIndex] as Transform).gameObject.SetActive(false);
                }

                _reviveList.Clear();

            }

        }
    }

    /// <summary>
    /// Ignores clicks while a WWW request is pending, outside the DiceCastWaiting state, while a
    /// card is being used, or during auto play.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (Pj1._gameMgr._isRequestWWW == true)
        {
            return;
        }

        if (Pj1._dungeon != null && Pj1._dungeon._curState != null)
        {
            if (Pj1._dungeon._curState.GetStateType() != DgState.Type.DiceCastWaiting)
                return;
        }

        if (Pj1._dungeon._cardUseAction.IsActive())
        {
            return;
        }
        if (GameData._userData._autoPlay == true)
        {
            return;
        }

        switch (uiObj.name)
        {
            case "Bn_Rebirth":
                {
                    if (_reviveSend == true)
                        return;
                    if (_reviveAction == true)
                        return;
                    if (CommonUi._waitingPopup.activeSelf == true)
                        return;

                    // If gold is short, message 7 is shown with "Gold_Buy" as custom data, and
                    // confirming it opens the cash shop in MsgBoxCallBack.
                    if (GameData._dungeonData._heroReviveGold > GameData._userData._gold)
                    {
                        CommonUi._basicMsgBox.Activate(MsgBoxCallBack, 7, null, null, "Gold_Buy");
                    }
                    else
                    {
                        if (uiObj.transform.parent.name.StartsWith("Hero") == true && _reviveSend == false)
                        {
                            // The slot index is parsed from the parent name, so "Hero3" gives 2,
                            // which is used to look up the hero id in the team list.
                            int heroIndex = Convert.ToInt32(uiObj.transform.parent.name.Substring("Hero".Length)) - 1;

                            TeamData.Team teamData = GameData.GetTeam(GameData._dungeonData._teamId);
                            TeamData.Team.DpHero dpHeroData = teamData._dpHeroList[heroIndex];

                            _reviveId = (int)dpHeroData._id;

                            // Message 122 carries the hero id string, so the callback tells it
                            // apart from the gold prompt only because its custom data is not
                            // "Gold_Buy".
                            CommonUi._basicMsgBox.Activate(MsgBoxCallBack, 122, null, null, _reviveId.ToString(), BasicMsgBox.Icon.Gold, GameData._dungeonData._heroReviveGold.ToString());
                        }
                    }
                }break;
        }
    }

    /// <summary>
    /// Only Button02 acts. The waiting popup and the revive guards are checked again because the
    /// box can stay open while those states change.
    /// </summary>
    void MsgBoxCallBack(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (CommonUi._waitingPopup.activeSelf == true)
        {
            return;
        }

        if (_reviveSend == true)
            return;
        if (_reviveAction == true)
            return;

        if (button == BasicMsgBox.Button.Button02)
        {
            string eventStr = customData02.ToString();
            if (eventStr == "Gold_Buy")
            {
                if (Pj1._dungeon._popupCashShop != null)
                {
                    Pj1._dungeon._popupCashShop.Active(_heroInfoFrameGo.layer + 1);
                }
            }
            else
            {
                // The flag is set before the request so repeated confirmations are dropped. The
                // matching slot's revive button is hidden before the reply arrives.
                _reviveSend = true;

                for (int i = 0; i < _heroIdList.Count; ++i)
                {
                    if (_reviveId == (int)_heroIdList[i])
                    {
                        (_heroReviveGoList[i] as Transform).gameObject.SetActive(false);
                        break;
                    }
                }

                Pj1.RequestWww("node_revive", Protocol.NodeRevive.MakeInput(_reviveId.ToString(), GameData._dungeonData._heroReviveGold.ToString()), true);
            }
        }

    }

    /// <summary>
    /// Returns false outside DiceCastWaiting, leaving the event unhandled here. Otherwise it
    /// handles both revive output events and returns true for them.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        if (Pj1._dungeon != null && Pj1._dungeon._curState != null)
        {
            if (Pj1._dungeon._curState.GetStateType() != DgState.Type.DiceCastWaiting)
                return false;
        }

        switch (gameEvent)
        {
            case Pj1.GameEvent.NodeReviveOutput:
            case Pj1.GameEvent.DailyDungeonReviveOutput:
                {
                    _reviveSend = false;

                    // The configured revive cost is taken from the local gold total without
                    // reading any gold value from the reply.
                    GameData._userData._gold -= GameData._dungeonData._heroReviveGold;

                    XmlDocument xmlDoc = eventData as XmlDocument;
                    XmlNode root = xmlDoc.DocumentElement;
                    XmlNodeList hero_list = root.SelectNodes("./heroes/hero");

                    for (int i = 0; i < hero_list.Count; ++i)
                    {
                        XmlNode hero = hero_list[i];
                        // Each <hero> node under root/heroes is expected to have id, hp and hp_max
                        // attributes, plus sp or mp. Heroes whose id is not in _heroIdList are
                        // skipped.
                        int heroId = Convert.ToInt32(hero.Attributes["id"].Value);
                        for (int j = 0; j < _heroIdList.Count; ++j)
                        {
                            if (heroId == (int)_heroIdList[j])
                            {
                                HeroData.Hero heroData = GameData._heroData.GetHeroData((uint)heroId);
                                int curHp = Convert.ToInt32(hero.Attributes["hp"].Value);
                                int maxHp = Convert.ToInt32(hero.Attributes["hp_max"].Value);
                                int curSp = 0;

                                // For Friendship and Challange heroes, sp is read if present;
                                // otherwise mp is read if present. If neither attribute exists,
                                // the assert fires and the value stays 0.
                                if ((heroData._classType == (int)HeroData.ClassType.Friendship || heroData._classType == (int)HeroData.ClassType.Challange) && hero.Attributes["sp"] != null)
                                {
                                    curSp = Convert.ToInt32(hero.Attributes["sp"].Value);
                                }
                                else if (hero.Attributes["mp"] != null)
                                {
                                    curSp = Convert.ToInt32(hero.Attributes["mp"].Value);
                                }
                                else
                                {
                                    Util.Assert(false, string.Empty);
                                }

                                heroData._hp = curHp;
                                heroData._hpMax = maxHp;
                                heroData._sp = curSp;

                                Transform heroInfoTr = _heroInfoFrameGo.transform.FindChild("Hero" + (j + 1));
                                UiUtil.UpdateHeroInfo(heroData,
                                    heroInfoTr.FindChild("Sprite1").GetComponent<UITexture>(),
                                    (_heroLevelList[j] as Transform).GetComponent<UILabel>(),
                                    null,
                                    (_heroHpGoList[j] as Transform).GetComponent<UISlider>(),
                                    null,
                                    (_heroMpGoList[j] as Transform).GetComponent<UISlider>(),
                                    null);
                                (_heroReviveGoList[j] as Transform).gameObject.SetActive(false);
                                break;
                            }
                        }
                    }
                    // Rebuilds all slot lists and widgets from the now-updated GameData, so revive
                    // button visibility is evaluated again from each hero's _hp.
                    ReflashHeroData();
                    Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();
                } return true;
        }

        return false;
    }
}
