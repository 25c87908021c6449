/*
 * Drives the camp screen's daily quest display: status icons over the Thessia building and four
 * NPC buildings, a small tab button with On and Off variants per quest giver, and a detail tab
 * with title, speech, objective rows, reward and one of the accept, give-up or reward buttons.
 * Quest data and every server request go through the DailyQuestMgr handed to Init. Clicks read
 * state from the manager and send requests, and OnGameEvent applies the replies by writing new
 * state back to the manager before refreshing icons. NPC slots are numbered 0 to 3 here, while the
 * manager is always addressed with the slot plus one. When a quest's time check calls for fresh
 * data, a retry field records which window was wanted, and ReflashThessiaQuestInfo or
 * ReflashNpcQuestInfo finishes that request when called later. Init must run before any other
 * member, and Uninit unregisters the handlers and destroys the page.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Not a MonoBehaviour, so Unity never calls Update on it by itself; whatever holds the instance
/// has to call Update, and also Init and Uninit.
/// </summary>
public class DailyQuestUi
{
    /// <summary>
    /// Selects what Activate prepares. CAMP refreshes every building icon, THESSIA prepares the
    /// Thessia tab, and the last four pick NPC slots 0 to 3 in declaration order.
    /// </summary>
    public enum DQUITYPE
    {
        CAMP = 0,
        THESSIA,
        PICTURE,
        CASH,
        BLACKSMITH,
        GAMBLE,
    }

    /// <summary>
    /// Which detail window is open, with NONE meaning closed. Accept, give-up, reward and row
    /// clicks branch on it, treating the four NPC values alike and using _currentNpc to find the
    /// quest.
    /// </summary>
    private enum DQWINDOWTYPE
    {
        NONE = 0,
        THESSIA,
        PICTURE,
        CASH,
        BLACKSMITH,
        GAMBLE,
    }

    /// <summary>
    /// When true, the next Bn_Close or resource-plus click skips closing the quest UI and clears
    /// the flag again. It is public and is only ever cleared in this class.
    /// </summary>
    public bool _previousPageChange = false;
    private DailyQuestMgr _dailyQuestMgr = null;
    private GameObject _dailyQuestUi = null;
    private GameObject _questTab = null;
    /// <summary>
    /// Exactly one of these three action buttons is shown by ProcessQuestWindow for READY, PROGRESS
    /// or COMPLETE respectively.
    /// </summary>
    private GameObject _questAceeptBtnGo = null;
    private GameObject _questGiveUpBtnGo = null;
    private GameObject _questRewardBtnGo = null;
    private GameObject _questTabTitleGo = null;
    /// <summary>
    /// Badges placed right of the title text: the in-progress one for PROGRESS and the finished one
    /// for COMPLETE.
    /// </summary>
    private GameObject _questTabTitleIngGo = null;
    private GameObject _questTabTitleFinishGo = null;
    private UILabel _questTabTitleLabel = null;
    private UILabel _questTabTitleTimeLabel = null;
    private UILabel _questTabContentsLabel = null;
    /// <summary>
    /// One of the three reward variants (item with count, the Item_Ran object, hero picture) is
    /// shown, chosen by the reward type sprite name.
    /// </summary>
    private GameObject _questTabRewardItemGo = null;
    private UISprite _questTabRewardTypeSprite = null;
    private UILabel _questTabRewardCount = null;
    private GameObject _questTabRewardUnlockItemGo = null;
    private GameObject _questTabRewardPicItemGo = null;

    /// <summary>
    /// One entry per Quest_N child of the detail tab, gathered in Init by counting up from Quest_0
    /// until a name is missing. NPC windows write entries 0, 1 and 2 directly, so the prefab needs
    /// at least three such children.
    /// </summary>
    private List<QuestTabCompleteObject> _questTabCompleteList = new List<QuestTabCompleteObject>();

    /// <summary>
    /// Widgets of one objective row. Each text exists as a plain label and a finished label, and
    /// ProcessQuestWindow shows one variant of each, plus the check mark, depending on progress.
    /// </summary>
    private struct QuestTabCompleteObject
    {
        public GameObject _questTabCompleteGo;
        public UILabel _questTabCompleteAskLabel;
        public UILabel _questTabCompleteAskFinishLabel;
        public UILabel _questTabCompleteCountLabel;
        public UILabel _questTabCompleteCountFinishLabel;
        public UISprite _questBackgroundIcon;
        public GameObject _questTabCompleteCheck;
    }

    // 작전본부(메인)
    private CampMiniQuestBtn _campThessiaMiniQuestBtn = new CampMiniQuestBtn();
    /// <summary>
    /// Icon over the Thessia building on the camp main UI, resolved by SetIconGameObject in Init.
    /// </summary>
    private CampIconData _campThessiaIcon = new CampIconData();

    /// <summary>
    /// Child objects of one building icon, toggled by ProcessIconSet per quest state. Tab buttons
    /// fill only the quest, ing and finish members, through SetMiniIconGameObject.
    /// </summary>
    private struct CampIconData
    {
        public GameObject _iconMainGo;
        public GameObject _iconSpriteGo;
        public GameObject _iconSpriteIngGo;
        public GameObject _iconQuestGo;
        public GameObject _iconIngGo;
        public GameObject _iconFinishGo;
    }

    /// <summary>
    /// A quest giver's tab button inside the daily quest page. A parent object holds an On and an
    /// Off variant, and each variant has its own mini icon set, so whichever is visible can show
    /// the current state.
    /// </summary>
    private struct CampMiniQuestBtn
    {
        public GameObject _campMiniQuestMainGo;
        public GameObject _campMiniQuestOnBtn;
        public CampIconData _campMiniQuestOnIcon;
        public GameObject _campMiniQuestOffBtn;
        public CampIconData _campMiniQuestOffIcon;
    }

    /// <summary>
    /// Number of NPC quest givers. It sizes the NPC arrays, but Init's switch names tab objects
    /// only for slots 0 to 3, so a larger value needs new cases there.
    /// </summary>
    private static int _maxNpcCount = 4;

    private CampIconData[] _campNpcIcon = new CampIconData[_maxNpcCount];
    private CampMiniQuestBtn[] _campNpcMiniQuestBtn = new CampMiniQuestBtn[_maxNpcCount];
    /// <summary>
    /// NPC slot whose tab button is waiting on a retry reply, or -1 when none is pending.
    /// ReflashNpcQuestInfo handles it and resets it to -1.
    /// </summary>
    private int _npcMiniIconQuestRetry = -1;
    /// <summary>
    /// NPC slot whose detail window is waiting on a retry reply, or -1. While set, Update stops the
    /// NPC countdown and the Off button does not open the window.
    /// </summary>
    private int _npcQuestWindowRetry = -1;
    /// <summary>
    /// One flag per NPC slot, used as a time-slot marker. UpdateRetrySendTime sets exactly one of
    /// them to true when a new slot begins. ReflashMiniIconState asks the server for NPC data when
    /// the current slot's flag is set but the manager has no quest for it.
    /// </summary>
    private bool[] _npcQuestChange = new bool[_maxNpcCount];

    // Thessia Window 
    private bool _thessiaQuestWindowRetry = false;
    /// <summary>
    /// True while Thessia's tab is the one in use, so Bn_Quest_Off opens Thessia's window instead
    /// of an NPC's.
    /// </summary>
    private bool _currentThessia = false;
    /// <summary>
    /// Selected NPC slot, 0 to 3. Every manager call that takes it adds one, and several paths
    /// reset it to 0.
    /// </summary>
    private int _currentNpc = 0;
    /// <summary>
    /// Label shown after a successful Thessia accept reply.
    /// </summary>
    private GameObject _thessiaQuestAppeptLabel = null;

    // NPC Window
    private GameObject[] _npcQuestAcceptLabel = new GameObject[_maxNpcCount];
    /// <summary>
    /// Label shared by failed accept replies and by retries that still find no usable quest.
    /// </summary>
    private GameObject _questAppeptFailedLabel = null;
    /// <summary>
    /// Set by Activate and cleared by Deactivate and Uninit. It gates UpdateRetrySendTime and the
    /// default click branch that closes an open window.
    /// </summary>
    private bool _isActive = false;
    /// <summary>
    /// True from ProcessQuestWindow until CloseQuestWindow. Update only refreshes the countdown
    /// while it is set.
    /// </summary>
    private bool _isQuestWindow = false;
    private DQWINDOWTYPE _curDqWindowType = DQWINDOWTYPE.NONE;

    /// <summary>
    /// Popup listing received prizes. Its own active state also counts in IsActiveQuestWindow.
    /// </summary>
    private DailyQuestRewardUi          _dailyQuestRewardUi = new DailyQuestRewardUi();

    /// <summary>
    /// True while the detail tab is open or the reward popup reports itself active, false
    /// otherwise.
    /// </summary>
    public bool IsActiveQuestWindow()
    {
        if (_isQuestWindow ||
            _dailyQuestRewardUi.isActive())
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Loads the daily quest page, caches its widgets, hooks the building icons on campMainUi, and
    /// registers the click and game-event handlers. Each FindChild result is dereferenced
    /// immediately, so a path missing from either prefab throws here.
    /// </summary>
    public void Init(DailyQuestMgr dailyQuestMgr, GameObject campMainUi)
    {
        _dailyQuestMgr = dailyQuestMgr;

        // The page root is created active. Its parts are hidden below and shown on demand by
        // Activate, ThessiaQuestOpen and ProcessQuestWindow.
        _dailyQuestUi = Util.AddUiPage(14, "UiPage/UI_DailyQuest");
        _dailyQuestUi.SetActive(true);

        _questTab = _dailyQuestUi.transform.FindChild("Anchor/Tab_Quest").gameObject;
        _questAceeptBtnGo = _questTab.transform.FindChild("Bn_DailyAceept").gameObject;
        _questGiveUpBtnGo = _questTab.transform.FindChild("Bn_DailyGiveUp").gameObject;
        _questRewardBtnGo = _questTab.transform.FindChild("Bn_DailyReward").gameObject;
        _questTabTitleGo = _questTab.transform.FindChild("Title").gameObject;
        _questTabTitleIngGo = _questTabTitleGo.transform.FindChild("Label_ing").gameObject;
        _questTabTitleFinishGo = _questTabTitleGo.transform.FindChild("Label_Finish").gameObject;
        _questTabTitleLabel = _questTabTitleGo.transform.FindChild("Label_Title").GetComponent<UILabel>();
        _questTabTitleTimeLabel = _questTabTitleGo.transform.FindChild("Time_Limit/Label_Cooltime").GetComponent<UILabel>();
        _questTabContentsLabel = _questTab.transform.FindChild("Label_contents").GetComponent<UILabel>();
        _questTabRewardItemGo = _questTab.transform.FindChild("Reward/Item").gameObject;
        _questTabRewardTypeSprite = _questTabRewardItemGo.transform.FindChild("Sprite_Item").GetComponent<UISprite>();
        _questTabRewardCount = _questTabRewardItemGo.transform.FindChild("Label").GetComponent<UILabel>();
        _questTabRewardUnlockItemGo = _questTab.transform.FindChild("Reward/Item_Ran").gameObject;
        _questTabRewardPicItemGo = _questTab.transform.FindChild("Reward/pic_Item").gameObject;

        int completeCount = 0;
        // Collects Quest_0, Quest_1 and so on until the next name is not found. List index equals
        // the number in the child name, which the Quest_0 to Quest_2 click cases rely on.
        for (; ; ) 
        {
            Transform QuestTabComplete = _questTab.transform.FindChild("Quest_" + completeCount);
            if (QuestTabComplete == null)
                break;

            QuestTabCompleteObject QuestCompleteString = new QuestTabCompleteObject();
            QuestCompleteString._questTabCompleteGo = QuestTabComplete.gameObject;
            QuestCompleteString._questTabCompleteAskLabel = QuestTabComplete.FindChild("Label_Ask").GetComponent<UILabel>();
            QuestCompleteString._questTabCompleteAskFinishLabel = QuestTabComplete.FindChild("Label_Ask_Finish").GetComponent<UILabel>();
            QuestCompleteString._questTabCompleteCountLabel = QuestTabComplete.FindChild("Label_count").GetComponent<UILabel>();
            QuestCompleteString._questTabCompleteCountFinishLabel = QuestTabComplete.FindChild("Label_Finish").GetComponent<UILabel>();
            QuestCompleteString._questBackgroundIcon = QuestTabComplete.FindChild("Background").GetComponent<UISprite>();
            QuestCompleteString._questTabCompleteCheck = QuestTabComplete.FindChild("Sprite_chack").gameObject;
            _questTabCompleteList.Add(QuestCompleteString);

            completeCount++;
        }

        // 작전본부(메인)
        campMainUi.transform.FindChild("Anchor/ScrollView/Bn_Thessia/Label_Name2").GetComponent<UILabel>().text = TableData.GetStr("db_hero", "54407", "name");

        // Thessia's icon is the object named Quest_Icon; the NPC icons below are Quest_Icon0 to
        // Quest_Icon3.
        Transform questIcon = campMainUi.transform.FindChild("Anchor/ScrollView/Quest_Icon");
        questIcon.gameObject.SetActive(true);
        SetIconGameObject(questIcon, out _campThessiaIcon._iconMainGo, out _campThessiaIcon._iconSpriteGo, out _campThessiaIcon._iconSpriteIngGo, out _campThessiaIcon._iconQuestGo, out _campThessiaIcon._iconIngGo, out _campThessiaIcon._iconFinishGo);
        // The Thessia tab and both its buttons start hidden; ThessiaQuestOpen is what shows them.
        _campThessiaMiniQuestBtn._campMiniQuestMainGo = _dailyQuestUi.transform.FindChild("Anchor/Tab_Bn_Thessia").gameObject;
        _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOnBtn = _campThessiaMiniQuestBtn._campMiniQuestMainGo.transform.FindChild("Bn_Quest_On").gameObject;
        _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOffBtn = _campThessiaMiniQuestBtn._campMiniQuestMainGo.transform.FindChild("Bn_Quest_Off").gameObject;
        _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
        SetMiniIconGameObject(_campThessiaMiniQuestBtn._campMiniQuestOnBtn.transform, out _campThessiaMiniQuestBtn._campMiniQuestOnIcon._iconQuestGo, out _campThessiaMiniQuestBtn._campMiniQuestOnIcon._iconIngGo, out _campThessiaMiniQuestBtn._campMiniQuestOnIcon._iconFinishGo);
        SetMiniIconGameObject(_campThessiaMiniQuestBtn._campMiniQuestOffBtn.transform, out _campThessiaMiniQuestBtn._campMiniQuestOffIcon._iconQuestGo, out _campThessiaMiniQuestBtn._campMiniQuestOffIcon._iconIngGo, out _campThessiaMiniQuestBtn._campMiniQuestOffIcon._iconFinishGo);

        // 여시아
        _thessiaQuestAppeptLabel = _dailyQuestUi.transform.FindChild("Anchor/Quiest_Accept_Thessia").gameObject;

        // For each NPC slot: its building icon on the camp UI, then its tab button and accept
        // label in the page, in the fixed order Picture, Cash, Blacksmith, Gamble that matches
        // both enums.
        for (int i = 0; i < _maxNpcCount; ++i)
        {
            Transform npcIcon = campMainUi.transform.FindChild("Anchor/ScrollView/Quest_Icon" + i);
            npcIcon.gameObject.SetActive(true);

            SetIconGameObject(npcIcon, out _campNpcIcon[i]._iconMainGo, out _campNpcIcon[i]._iconSpriteGo, out _campNpcIcon[i]._iconSpriteIngGo, out _campNpcIcon[i]._iconQuestGo, out _campNpcIcon[i]._iconIngGo, out _campNpcIcon[i]._iconFinishGo);

            switch (i)
            {
                case 0:
                    _campNpcMiniQuestBtn[i]._campMiniQuestMainGo = _dailyQuestUi.transform.FindChild("Anchor/Tab_Bn_Picture").gameObject;
                    _npcQuestAcceptLabel[i] = _dailyQuestUi.transform.FindChild("Anchor/Quiest_Accept_Picture").gameObject;
                    break;
                case 1:
                    _campNpcMiniQuestBtn[i]._campMiniQuestMainGo = _dailyQuestUi.transform.FindChild("Anchor/Tab_Bn_Cash").gameObject;
                    _npcQuestAcceptLabel[i] = _dailyQuestUi.transform.FindChild("Anchor/Quiest_Accept_Cash").gameObject;
                    break;
                case 2:
                    _campNpcMiniQuestBtn[i]._campMiniQuestMainGo = _dailyQuestUi.transform.FindChild("Anchor/Tab_Bn_Blacksmith").gameObject;
                    _npcQuestAcceptLabel[i] = _dailyQuestUi.transform.FindChild("Anchor/Quiest_Accept_Blacksmith").gameObject;
                    break;
                case 3:
                    _campNpcMiniQuestBtn[i]._campMiniQuestMainGo = _dailyQuestUi.transform.FindChild("Anchor/Tab_Bn_Gamble").gameObject;
                    _npcQuestAcceptLabel[i] = _dailyQuestUi.transform.FindChild("Anchor/Quiest_Accept_Gamble").gameObject;
                    break;
            }

            _campNpcMiniQuestBtn[i]._campMiniQuestOnBtn = _campNpcMiniQuestBtn[i]._campMiniQuestMainGo.transform.FindChild("Bn_Quest_On").gameObject;
            _campNpcMiniQuestBtn[i]._campMiniQuestOffBtn = _campNpcMiniQuestBtn[i]._campMiniQuestMainGo.transform.FindChild("Bn_Quest_Off").gameObject;

            SetMiniIconGameObject(_campNpcMiniQuestBtn[i]._campMiniQuestOnBtn.transform, out _campNpcMiniQuestBtn[i]._campMiniQuestOnIcon._iconQuestGo, out _campNpcMiniQuestBtn[i]._campMiniQuestOnIcon._iconIngGo, out _campNpcMiniQuestBtn[i]._campMiniQuestOnIcon._iconFinishGo);
            SetMiniIconGameObject(_campNpcMiniQuestBtn[i]._campMiniQuestOffBtn.transform, out _campNpcMiniQuestBtn[i]._campMiniQuestOffIcon._iconQuestGo, out _campNpcMiniQuestBtn[i]._campMiniQuestOffIcon._iconIngGo, out _campNpcMiniQuestBtn[i]._campMiniQuestOffIcon._iconFinishGo);

            // Time-slot flags start cleared, so the first slot UpdateRetrySendTime reaches counts
            // as new.
            _npcQuestChange[i] = false;
        }

        _questAppeptFailedLabel = _dailyQuestUi.transform.FindChild("Anchor/Quiest_Accept_Failed").gameObject;

        // The reward popup gets the same manager and page root, so its widgets are looked up under
        // this page.
        _dailyQuestRewardUi.Init(_dailyQuestMgr, _dailyQuestUi);

        // From here on, clicks arrive in OnClick and server replies in OnGameEvent; Uninit removes
        // both registrations.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    /// <summary>
    /// Places the Cash (slot 1) and Blacksmith (slot 2) tab buttons horizontally. They go to x -140
    /// and -180 when TutorialGlobalData._activePolishPage is false, and both go to 0 when it is
    /// true. Activate calls this as its last step.
    /// </summary>
    public void SetDailyQuestTabPosition()
    {
        if (!TutorialGlobalData._activePolishPage)
        {
            Vector3 offPosition = _campNpcMiniQuestBtn[2]._campMiniQuestMainGo.transform.localPosition;
            _campNpcMiniQuestBtn[2]._campMiniQuestMainGo.transform.localPosition = new Vector3(-180.0f, offPosition.y, offPosition.z);
            Vector3 onPosition = _campNpcMiniQuestBtn[1]._campMiniQuestMainGo.transform.localPosition;
            _campNpcMiniQuestBtn[1]._campMiniQuestMainGo.transform.localPosition = new Vector3(-140.0f, offPosition.y, offPosition.z);
        }
        else
        {
            Vector3 offPosition = _campNpcMiniQuestBtn[2]._campMiniQuestMainGo.transform.localPosition;
            _campNpcMiniQuestBtn[2]._campMiniQuestMainGo.transform.localPosition = new Vector3(0.0f, offPosition.y, offPosition.z);
            Vector3 onPosition = _campNpcMiniQuestBtn[1]._campMiniQuestMainGo.transform.localPosition;
            _campNpcMiniQuestBtn[1]._campMiniQuestMainGo.transform.localPosition = new Vector3(0.0f, offPosition.y, offPosition.z);
        }
    }

    /// <summary>
    /// Unregisters both handlers, drops the cached rows and destroys the page root. The other
    /// cached widget fields are not reset, so Init has to run again before the instance is used.
    /// </summary>
    public void Uninit()
    {
        if (_isActive)
        {
            _isActive = false;
        }

        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        _questTabCompleteList.Clear();

        GameObject.Destroy(_dailyQuestUi);
        _dailyQuestUi = null;
    }

    /// <summary>
    /// Updates the countdown label of the open detail window on each call. A null result from
    /// Util.GetRemainingTimeSimple counts as expired: the label shows 00:00:00, the matching retry
    /// field is set, and one SendQuestInfo request goes out. The set retry field stops later calls
    /// from sending again until ReflashThessiaQuestInfo or ReflashNpcQuestInfo clears it. Completed
    /// quests, and windows with a retry pending, just show zeros.
    /// </summary>
    public void Update()
    {
        if( _isQuestWindow )
        {
            switch( _curDqWindowType )
            {
                case DQWINDOWTYPE.THESSIA:
                    if (!_thessiaQuestWindowRetry &&
                        _dailyQuestMgr.GetThessiaQuest()._state != DailyQuestMgr.DAILYQUESTSTATE.COMPLETE)
                    {
                        var remainingTime = Util.GetRemainingTimeSimple(_dailyQuestMgr.GetThessiaQuest()._expired_date.ToString());
                        if (remainingTime == null)
                        {
                            _questTabTitleTimeLabel.text = "00:00:00";
                            _thessiaQuestWindowRetry = true;
                            _dailyQuestMgr.SendQuestInfo();
                        }
                        else
                        {
                            _questTabTitleTimeLabel.text = remainingTime;
                        }
                    }
                    else
                    {
                        _questTabTitleTimeLabel.text = "00:00:00";
                    }
                    break;
                case DQWINDOWTYPE.PICTURE:
                case DQWINDOWTYPE.CASH:
                case DQWINDOWTYPE.BLACKSMITH:
                case DQWINDOWTYPE.GAMBLE:
                    // The NPC branch checks only for a pending window retry; a pending tab-button
                    // retry does not stop the countdown.
                    if ( _npcQuestWindowRetry == -1 && 
                        _dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._state != DailyQuestMgr.DAILYQUESTSTATE.COMPLETE)
                    {
                        var remainingTime = Util.GetRemainingTimeSimple(_dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._expired_date.ToString());
                        if (remainingTime == null)
                        {
                            _questTabTitleTimeLabel.text = "00:00:00";
                            // Records which NPC window to reopen, so ReflashNpcQuestInfo can pick
                            // the matching window type.
                            _npcQuestWindowRetry = _currentNpc;
                            _dailyQuestMgr.SendQuestInfo();
                        }
                        else
                        {
                            _questTabTitleTimeLabel.text = remainingTime;
                        }
                    }
                    else
                    {
                        _questTabTitleTimeLabel.text = "00:00:00";
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Maps the hour of the DateTime built from Util.GetUnixTimestampUtcNow to slots 8–11, 12–15,
    /// 16–19 and 20–23, which become NPC indices 0 to 3. It acts only on the first call inside a
    /// new slot, because entering a slot sets that slot's flag and clears the others. Hours 0 to 7
    /// match no slot and leave the flags unchanged. Example: at 14:30 index 1 is chosen once, the
    /// flags become false, true, false, false, and further calls before 16:00 do nothing. Skipped
    /// while inactive or while a detail window is open.
    /// </summary>
    void UpdateRetrySendTime()
    {
        if (!_isActive)
            return;

        if (_isQuestWindow)
            return;

        long time = Util.GetUnixTimestampUtcNow(true);
        DateTime dateTime = Util.GetDateTime(time);

        int campQuestIndex = -1;

        if (dateTime.Hour >= 8 && dateTime.Hour < 12 &&
            !_npcQuestChange[0])
        {
            campQuestIndex = 0;

            _npcQuestChange[0] = true;
            _npcQuestChange[1] = false;
            _npcQuestChange[2] = false;
            _npcQuestChange[3] = false;
        }
        else if ((dateTime.Hour >= 12 && dateTime.Hour < 16) &&
            !_npcQuestChange[1])
        {
            campQuestIndex = 1;

            _npcQuestChange[0] = false;
            _npcQuestChange[1] = true;
            _npcQuestChange[2] = false;
            _npcQuestChange[3] = false;
        }
        else if( ( dateTime.Hour >= 16 && dateTime.Hour < 20 ) &&
            !_npcQuestChange[2] )
        {
            campQuestIndex = 2;

            _npcQuestChange[0] = false;
            _npcQuestChange[1] = false;
            _npcQuestChange[2] = true;
            _npcQuestChange[3] = false;
        }
        else if ((dateTime.Hour >= 20 && dateTime.Hour < 24) &&
            !_npcQuestChange[3])
        {
            campQuestIndex = 3;

            _npcQuestChange[0] = false;
            _npcQuestChange[1] = false;
            _npcQuestChange[2] = false;
            _npcQuestChange[3] = true;
        }

        // For the chosen slot, a missing quest or one in NONE state is drawn as READY, which also
        // plays the ask animation on its icon.
        if (campQuestIndex != -1)
        {
            for (int i = 0; i < _maxNpcCount; ++i)
            {
                if (i == campQuestIndex)
                {
                    var quest = _dailyQuestMgr.GetNPCQuest(campQuestIndex + 1);
                    if (quest == null)
                    {
                        ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE.READY, _campNpcIcon[campQuestIndex]._iconMainGo, _campNpcIcon[campQuestIndex]._iconSpriteGo, _campNpcIcon[campQuestIndex]._iconSpriteIngGo, _campNpcIcon[campQuestIndex]._iconQuestGo, _campNpcIcon[campQuestIndex]._iconIngGo, _campNpcIcon[campQuestIndex]._iconFinishGo);
                    }
                    else
                    {
                        switch (quest._state)
                        {
                            case DailyQuestMgr.DAILYQUESTSTATE.NONE:
                                ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE.READY, _campNpcIcon[campQuestIndex]._iconMainGo, _campNpcIcon[campQuestIndex]._iconSpriteGo, _campNpcIcon[campQuestIndex]._iconSpriteIngGo, _campNpcIcon[campQuestIndex]._iconQuestGo, _campNpcIcon[campQuestIndex]._iconIngGo, _campNpcIcon[campQuestIndex]._iconFinishGo);
                                break;
                        }
                    }
                }
                else
                {
                    var quest = _dailyQuestMgr.GetNPCQuest(campQuestIndex + 1);
                    if (quest == null)
                    {
                        ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE.NONE, _campNpcIcon[campQuestIndex]._iconMainGo, _campNpcIcon[i]._iconSpriteGo, _campNpcIcon[i]._iconSpriteIngGo, _campNpcIcon[i]._iconQuestGo, _campNpcIcon[i]._iconIngGo, _campNpcIcon[i]._iconFinishGo);
                    }
                }
            }
        }
    }

    // 작전본부
    public void Activate(DQUITYPE type)
    {
        // Does nothing while the tutorial disables the quest button. Otherwise it resets to a
        // clean state, with the detail tab closed and the Thessia tab and previously selected NPC
        // tab hidden. It then sets up the part chosen by type and repositions the NPC tabs.
        if (TutorialGlobalData._dailyQuestBtnDisable)
            return;

        _isActive = true;
        _questTab.SetActive(false);
        _currentThessia = false;
        // Hides the tab of the NPC selected before this call, so it has to run before _currentNpc
        // is changed by the switch.
        ReflashMiniIconState(false, false);
        _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);

        switch (type)
        {
            case DQUITYPE.CAMP:
                ReflashThessiaIconState();
                ReflashNPCIconState();
                break;
            // ThessiaQuestOpen fills and shows the detail tab, and CloseQuestWindow hides it
            // straight away. What remains is the Thessia tab button in its Off state, or a pending
            // retry, and clicking Bn_Quest_Off later opens the window.
            case DQUITYPE.THESSIA:
                _currentThessia = true;
                ThessiaQuestOpen();
                CloseQuestWindow();
                break;
            // NPC types select the slot and show that NPC's tab button in the Off state, if it has
            // a quest in READY, PROGRESS or COMPLETE.
            case DQUITYPE.PICTURE:
                _currentNpc = 0;
                ReflashMiniIconState(true, false);
                break;
            case DQUITYPE.CASH:
                _currentNpc = 1;
                ReflashMiniIconState(true, false);
                break;
            case DQUITYPE.BLACKSMITH:
                _currentNpc = 2;
                ReflashMiniIconState(true, false);
                break;
            case DQUITYPE.GAMBLE:
                _currentNpc = 3;
                ReflashMiniIconState(true, false);
                break;
        }

        SetDailyQuestTabPosition();
    }

    // 여시아
    public void ReflashThessiaIconState()
    {
        // Sets the Thessia building icon from the manager's Thessia quest state through
        // ProcessIconSet. Skipped while the tutorial disables the quest button.
        if (TutorialGlobalData._dailyQuestBtnDisable)
            return;

        var searchType = _dailyQuestMgr.GetThessiaQuest()._state;
        ProcessIconSet(searchType, _campThessiaIcon._iconMainGo, _campThessiaIcon._iconSpriteGo, _campThessiaIcon._iconSpriteIngGo, _campThessiaIcon._iconQuestGo, _campThessiaIcon._iconIngGo, _campThessiaIcon._iconFinishGo);
    }

    /// <summary>
    /// Sets each NPC building icon from its quest state. A missing quest is drawn as NONE, which
    /// hides all parts of that icon.
    /// </summary>
    public void ReflashNPCIconState()
    {
        if (TutorialGlobalData._dailyQuestBtnDisable)
            return;

        for (int i = 0; i < _maxNpcCount; ++i)
        {
            var quest = _dailyQuestMgr.GetNPCQuest(i + 1);
            if (quest != null)
            {
                ProcessIconSet(quest._state, _campNpcIcon[i]._iconMainGo, _campNpcIcon[i]._iconSpriteGo, _campNpcIcon[i]._iconSpriteIngGo, _campNpcIcon[i]._iconQuestGo, _campNpcIcon[i]._iconIngGo, _campNpcIcon[i]._iconFinishGo);
            }
            else
            {
                ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE.NONE, _campNpcIcon[i]._iconMainGo, _campNpcIcon[i]._iconSpriteGo, _campNpcIcon[i]._iconSpriteIngGo, _campNpcIcon[i]._iconQuestGo, _campNpcIcon[i]._iconIngGo, _campNpcIcon[i]._iconFinishGo);
            }
        }
    }

    /// <summary>
    /// Shows or hides the tab button of the NPC in _currentNpc. With bActive false the tab is
    /// hidden. A quest in NONE, GIVEUP or PRIZEACQUIRED, or no quest at all, hides the tab and
    /// resets _currentNpc to 0. Any other state shows the parent with the On button when bOn is
    /// true or the Off button when false, and sets that button's mini icons.
    /// </summary>
    public void ReflashMiniIconState(bool bActive, bool bOn)
    {
        if (TutorialGlobalData._dailyQuestBtnDisable)
            return;

        if (!bActive)
        {
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestMainGo.SetActive(false);
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnBtn.SetActive(false);
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffBtn.SetActive(false);
            return;
        }

        var quest = _dailyQuestMgr.GetNPCQuest(_currentNpc + 1);
        // No quest yet although this slot's time flag is set: the slot is remembered, NPC data is
        // requested, and ReflashNpcQuestInfo redraws the tab when it is called later.
        if( quest == null && _npcQuestChange[_currentNpc] )
        {
            _npcMiniIconQuestRetry = _currentNpc;
            _dailyQuestMgr.SendNpcRetryQuestInfo();

            return;
        }

        if (quest == null || quest._state == DailyQuestMgr.DAILYQUESTSTATE.NONE
                          || quest._state == DailyQuestMgr.DAILYQUESTSTATE.GIVEUP
                          || quest._state == DailyQuestMgr.DAILYQUESTSTATE.PRIZEACQUIRED
        )
        {
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestMainGo.SetActive(false);
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnBtn.SetActive(false);
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffBtn.SetActive(false);

            // From here on, anything indexing by _currentNpc uses the Picture slot.
            _currentNpc = 0;

            return;
        }

        _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestMainGo.SetActive(true);

        if (bOn)
        {
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnBtn.SetActive(true);
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffBtn.SetActive(false);

            ProcessMiniIconSet(quest._state, _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnIcon._iconQuestGo, _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnIcon._iconIngGo, _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnIcon._iconFinishGo);
        }
        else
        {
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOnBtn.SetActive(false);
            _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffBtn.SetActive(true);

            ProcessMiniIconSet(quest._state, _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffIcon._iconQuestGo, _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffIcon._iconIngGo, _campNpcMiniQuestBtn[_currentNpc]._campMiniQuestOffIcon._iconFinishGo);
        }
    }

    public void Deactivate()
    {
        // Hides the detail tab, every NPC tab button and building icon, and the Thessia icon and
        // tab, and clears the active flag and the NPC selection. It leaves _isQuestWindow and
        // _curDqWindowType unchanged, so each caller that closes the window also calls
        // CloseQuestWindow.
        _isActive = false;
        _questTab.SetActive(false);
        _currentThessia = false;
        _currentNpc = 0;

        for (int i = 0; i < _maxNpcCount; ++i)
        {
            _campNpcMiniQuestBtn[i]._campMiniQuestMainGo.SetActive(false);
            _campNpcMiniQuestBtn[i]._campMiniQuestOnBtn.SetActive(false);
            _campNpcMiniQuestBtn[i]._campMiniQuestOffBtn.SetActive(false);
            ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE.NONE, _campNpcIcon[i]._iconMainGo, _campNpcIcon[i]._iconSpriteGo, _campNpcIcon[i]._iconSpriteIngGo, _campNpcIcon[i]._iconQuestGo, _campNpcIcon[i]._iconIngGo, _campNpcIcon[i]._iconFinishGo);
        }

        ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE.NONE, _campThessiaIcon._iconMainGo, _campThessiaIcon._iconSpriteGo, _campThessiaIcon._iconSpriteIngGo, _campThessiaIcon._iconQuestGo, _campThessiaIcon._iconIngGo, _campThessiaIcon._iconFinishGo);
        _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);

    }

    // 여시아 퀘스트 창 오픈
    public void ThessiaQuestOpen()
    {
        // Opens Thessia's detail window or waits for fresh data. For any state but COMPLETE, a
        // true return from SendThessiaTimeRetryQuestInfo sets the retry flag. With the flag set,
        // from this call or an earlier one, nothing is drawn and ReflashThessiaQuestInfo opens the
        // window later. NONE, GIVEUP and PRIZEACQUIRED hide the tab button. READY, PROGRESS and
        // COMPLETE show it in the Off state and fill the detail tab.
        var searchType = _dailyQuestMgr.GetThessiaQuest()._state;

        if (searchType != DailyQuestMgr.DAILYQUESTSTATE.COMPLETE)
        {
            if( _dailyQuestMgr.SendThessiaTimeRetryQuestInfo() )
            {
                _thessiaQuestWindowRetry = true;
            }
        }

        if (_thessiaQuestWindowRetry)
        {
            return;
        }

        if (searchType == DailyQuestMgr.DAILYQUESTSTATE.NONE
         || searchType == DailyQuestMgr.DAILYQUESTSTATE.GIVEUP
         || searchType == DailyQuestMgr.DAILYQUESTSTATE.PRIZEACQUIRED)
        {
            _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(false);
            _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);
            _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
            return;
        }

        _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(true);
        _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);
        _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(true);

        switch (searchType)
        {
            case DailyQuestMgr.DAILYQUESTSTATE.READY:
            case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
            case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                ProcessQuestWindow(DQWINDOWTYPE.THESSIA, searchType);
                break;
        }
    }

    /// <summary>
    /// Handles clicks passed from the handler registered in Init, switching on the clicked object's
    /// name. It returns early unless a stage manager and current stage exist and the stage is the
    /// camp.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if( Pj1._gameMgr._stageMgr == null )
        {
            return;
        }

        if ( Pj1._gameMgr._stageMgr._curStage == null )
        {
            return;
        }

        if( Pj1._gameMgr._stageMgr._curStage.GetStageType() != BaseStage.Type.Camp )
        {
            return;
        }

        switch (uiObj.name)
        {
            // The Off tab button opens the selected quest's window. For Thessia the button then
            // flips to its On variant.
            case "Bn_Quest_Off":
                if( _currentThessia )
                {
                    ThessiaQuestOpen();
                    _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(true);
                    _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
                }
                else
                {
                    // 상점인테리어 누기타기 중일때는 데일리퀘스트 팝업 막음
                    ShopGamblePage _shopGamble = Pj1._gameMgr._stageMgr._curStage._pageTable[ConstString.ShopGamblePage] as ShopGamblePage;
                    if (_shopGamble != null && 
                        _shopGamble.GetItemPage() != null &&
                        _shopGamble.GetItemPage().IsActive() &&
                        _shopGamble.GetItemPage()._playingAni == true)
                    {
                        return;
                    }

                    // Shows the NPC tab with its On button before reading the state. A true return
                    // from SendNPCTimeRetryQuestInfo records the slot, and the window is then
                    // opened by ReflashNpcQuestInfo instead of here.
                    ReflashMiniIconState(true, true);

                    var status = _dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._state;

                    if (status != DailyQuestMgr.DAILYQUESTSTATE.COMPLETE)
                    {
                        if( _dailyQuestMgr.SendNPCTimeRetryQuestInfo(_currentNpc + 1))
                        {
                            _npcQuestWindowRetry = _currentNpc;
                        }
                    }

                    // Checks the field rather than this call's result, so a retry left pending
                    // from earlier also stops the window from opening.
                    if (_npcQuestWindowRetry == -1)
                    {
                        switch (status)
                        {
                            case DailyQuestMgr.DAILYQUESTSTATE.READY:
                            case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
                            case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                                // Slot to window type, in the same Picture, Cash, Blacksmith,
                                // Gamble order used in Init.
                                DQWINDOWTYPE type = DQWINDOWTYPE.NONE;
                                switch (_currentNpc)
                                {
                                    case 0:
                                        type = DQWINDOWTYPE.PICTURE;
                                        break;
                                    case 1:
                                        type = DQWINDOWTYPE.CASH;
                                        break;
                                    case 2:
                                        type = DQWINDOWTYPE.BLACKSMITH;
                                        break;
                                    case 3:
                                        type = DQWINDOWTYPE.GAMBLE;
                                        break;
                                }

                                ProcessQuestWindow(type, status);
                                break;
                        }
                    }
                }
                break;
            // Clicking an objective row jumps to the page it links to. Row 0 acts only for
            // Thessia, and an empty link page returns with the window left open. For any other
            // window type the window just closes and ProcessLinkPage receives an empty name, so no
            // page change follows.
            case "Quest_0":
                {
                    string linkPageName = string.Empty;
                    int linkTabName = -1;

                    switch (_curDqWindowType)
                    {
                        case DQWINDOWTYPE.THESSIA:
                            linkPageName = _dailyQuestMgr.GetThessiaQuestLinkPage(0);
                            if (linkPageName == string.Empty || linkPageName == string.Empty)
                            {
                                return;
                            }
                            // Icons are refreshed and the UI deactivated before the window closes
                            // and the linked page is requested.
                            linkTabName = _dailyQuestMgr.GetThessiaQuestLinkTab(0);
                            ReflashThessiaIconState();
                            Deactivate();
                            break;
                    }

                    CloseQuestWindow();
                    ProcessLinkPage(linkPageName, linkTabName);
                }
                break;
            // Row 1 is the only row NPC windows show, and it corresponds to the manager's NPC
            // objective 0, while for Thessia it is objective 1.
            case "Quest_1":
                {
                    string linkPageName = string.Empty;
                    int linkTabName = -1;

                    switch (_curDqWindowType)
                    {
                        case DQWINDOWTYPE.THESSIA:
                            linkPageName = _dailyQuestMgr.GetThessiaQuestLinkPage(1);
                            if (linkPageName == string.Empty || linkPageName == string.Empty)
                            {
                                return;
                            }
                            linkTabName = _dailyQuestMgr.GetThessiaQuestLinkTab(1);
                            ReflashThessiaIconState();
                            Deactivate();
                            break;
                        case DQWINDOWTYPE.PICTURE:
                        case DQWINDOWTYPE.CASH:
                        case DQWINDOWTYPE.BLACKSMITH:
                        case DQWINDOWTYPE.GAMBLE:
                            linkPageName = _dailyQuestMgr.GetNPCQuestLinkPage(_currentNpc + 1, 0);
                            if (linkPageName == string.Empty || linkPageName == string.Empty)
                            {
                                return;
                            }
                            linkTabName = _dailyQuestMgr.GetNPCQuestLinkTab(_currentNpc + 1, 0);
                            // NPC links also hide the NPC tab and refresh every building icon
                            // before leaving.
                            ReflashMiniIconState(false, false);
                            ReflashThessiaIconState();
                            ReflashNPCIconState();
                            Deactivate();
                            break;
                    }

                    CloseQuestWindow();
                    ProcessLinkPage(linkPageName, linkTabName);
                }
                break;
            // Row 2 exists only in Thessia's window, so other window types only close it.
            case "Quest_2":
                {
                    string linkPageName = string.Empty;
                    int linkTabName = -1;

                    switch (_curDqWindowType)
                    {
                        case DQWINDOWTYPE.THESSIA:
                            linkPageName = _dailyQuestMgr.GetThessiaQuestLinkPage(2);
                            if (linkPageName == string.Empty || linkPageName == string.Empty)
                            {
                                return;
                            }
                            linkTabName = _dailyQuestMgr.GetThessiaQuestLinkTab(2);
                            ReflashThessiaIconState();
                            Deactivate();
                            break;
                    }

                    CloseQuestWindow();
                    ProcessLinkPage(linkPageName, linkTabName);
                }
                break;
            // Returning here keeps On-button clicks out of the default branch, so they do not
            // close the open window.
            case "Bn_Quest_On":
                {
                    return;
                }
            // Resource-plus buttons close the quest UI unless the Cash slot (1) is selected. Like
            // Bn_Close, they skip the close once when _previousPageChange is set, and clear the
            // flag either way.
            case "Bn_FoodPlus" :
            case "Bn_GoldPlus" :
            case "Bn_SilverPlus" :
                if (_currentNpc != 1)
                {
                    if (_previousPageChange == false)
                    {
                        ProcessQuestWindowClose();
                    }
                    _previousPageChange = false;
                }
                break;
            case "Bn_Close" :
                if (_previousPageChange == false)
                {
                    ProcessQuestWindowClose();
                }
                _previousPageChange = false;
                break;
            // Sends the accept request for the open window and closes it at once; OnGameEvent
            // applies the reply when it arrives.
            case "Bn_DailyAceept" :
                switch (_curDqWindowType)
                {
                    case DQWINDOWTYPE.THESSIA:
                        _dailyQuestMgr.SendThessiaQuestAccept();
                        break;
                    case DQWINDOWTYPE.PICTURE:
                    case DQWINDOWTYPE.CASH:
                    case DQWINDOWTYPE.BLACKSMITH:
                    case DQWINDOWTYPE.GAMBLE:
                        _dailyQuestMgr.SendNPCQuestAccept(_currentNpc + 1);
                        break;
                }
                CloseQuestWindow();
                break;
            case "Bn_DailyGiveUp" :
                // The give-up request is sent only from OnResultMsgBox, which acts when
                // customData02 equals "GiveUp", the last argument passed here.
                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 111, (string[])null, "CancleGiveup", "GiveUp");
                break;
            case "Bn_DailyReward" :
                // A Gamble reward with the item stock at or above its slot count shows a stock
                // cleanup message box and sends no request. Example: 50 stocked items with 50
                // slots blocks the claim, 49 lets it through.
                if (_curDqWindowType == DQWINDOWTYPE.GAMBLE &&
                    GameData.GetStockItemCount() >= GameData._itemData._eqItemStockSlotCount)
                {
                    CommonUi._basicMsgBox.Activate(OnStockFullMsgBox, 19, (string[])null, "StockCleanUp", (object)null);
                    return;
                }

                // Closes the current page before sending the prize request. The reply later opens
                // the reward popup in OnGameEvent.
                Pj1._gameMgr._stageMgr._curStage._curPage.Close();
                switch (_curDqWindowType)
                {
                    case DQWINDOWTYPE.THESSIA:
                        _dailyQuestMgr.SendThessiaQuestPrize();
                        Deactivate();
                        break;
                    case DQWINDOWTYPE.PICTURE:
                    case DQWINDOWTYPE.CASH:
                    case DQWINDOWTYPE.BLACKSMITH:
                    case DQWINDOWTYPE.GAMBLE:
                        _dailyQuestMgr.SendNPCQuestPrize(_currentNpc + 1);
                        ReflashMiniIconState(false, false);
                        Deactivate();
                        break;
                }
                CloseQuestWindow();
                break;
            // Message box and help buttons fall through without closing the quest window.
            case "Bn_MsgBox_02" :
            case "Bn_MsgBox_01" :
            case "Bn_Help" :
            case "Bn_MsgBox_Close" :
            case "Bn_MsgBox_BlackBg" :
                break;
            default:
                // Any other button clicked while the quest UI is active with a window open closes
                // the window and puts the tab button back in its Off state.
                if (_isActive && _isQuestWindow)
                {
                    if (_curDqWindowType == DQWINDOWTYPE.THESSIA)
                    {
                        _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);
                        _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(true);
                        CloseQuestWindow();
                    }
                    else
                    {
                        ReflashMiniIconState(true, false);
                        CloseQuestWindow();
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Closes the quest UI. For Thessia only its icon is refreshed. For any other type, including
    /// NONE, the NPC tab is hidden and all building icons are refreshed. Both paths deactivate and
    /// then close the window.
    /// </summary>
    public void ProcessQuestWindowClose()
    {
        switch (_curDqWindowType)
        {
            case DQWINDOWTYPE.THESSIA:
                ReflashThessiaIconState();
                Deactivate();
                break;
            default:
                ReflashMiniIconState(false, false);
                ReflashThessiaIconState();
                ReflashNPCIconState();
                Deactivate();
                break;
        }

        CloseQuestWindow();
    }

    /// <summary>
    /// Sets up the linked page's tab, then asks for that page as the next page. param2 is the
    /// manager's tab index: HeroPage stores it as _paramPage, and the Blacksmith and Gamble shops
    /// cast it to their tab enums. Any non-empty name, listed or not, is sent to SetNextPage, but
    /// only while the camp stage is current; an empty or null name does nothing.
    /// </summary>
    void ProcessLinkPage(string param1, int param2)
    {
        switch (param1)
        {
            case "HeroPage":
                HeroPage _myHero = Pj1._gameMgr._stageMgr._curStage._pageTable[ConstString.HeroPage] as HeroPage;
                _myHero._paramPage = param2;
                break;
            case "EpisodePage":
                break;
            case "PvpPage":
                break;
            case "DispatchPage":
                break;
            case "ShopBlacksmithPage":
                ShopBlacksmithPage _shopBlacksmith = Pj1._gameMgr._stageMgr._curStage._pageTable[ConstString.ShopBlacksmithPage] as ShopBlacksmithPage;
                _shopBlacksmith.tab = (ShopBlacksmithPage.Tab)param2;
                break;
            case "ShopGamblePage":
                ShopGamblePage _shopGamble = Pj1._gameMgr._stageMgr._curStage._pageTable[ConstString.ShopGamblePage] as ShopGamblePage;
                _shopGamble._tabPage = (ShopGamblePage.TabPage)param2;
                break;
            case "ShopHeroPicPage":
                break;
        }

        if (param1 != null && param1.Length > 0)
        {
            if (Pj1._gameMgr._stageMgr != null && Pj1._gameMgr._stageMgr._curStage != null && Pj1._gameMgr._stageMgr._curStage.GetStageType() == BaseStage.Type.Camp)
            {
                Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage(param1);
            }
        }
    }

    /// <summary>
    /// Picks the icon sprite for an objective row from its link page and tab. HeroPage has its own
    /// icons for tabs 2, 3 and 4 and a shared one for any other tab, and an unknown page gives an
    /// empty name. Example: ("HeroPage", 3) gives tip_icon6, and ("HeroPage", 0) gives tip_icon11.
    /// </summary>
    string GetLinkPageIconSpriteName(string param1, int param2)
    {
        switch (param1)
        {
            case "HeroPage":
                switch (param2)
                {
                    case 2:
                        return "tip_icon4";
                    case 3:
                        return "tip_icon6";
                    case 4:
                        return "tip_icon5";
                }
                return "tip_icon11";
            case "EpisodePage":
                return "tip_icon14";
            case "PvpPage":
                return "tip_icon12";
            case "DispatchPage":
                return "tip_icon13";
            case "ShopBlacksmithPage":
                return "tip_icon3";
            case "ShopGamblePage":
                return "tip_icon2";
            case "ShopHeroPicPage":
                return "tip_icon15";
        }

        return string.Empty;
    }

    /// <summary>
    /// Result of the give-up confirmation. Only Button02 with customData02 equal to "GiveUp" sends
    /// the give-up request for the open window's quest and closes the window. Any other button, or
    /// a null customData02, leaves everything as it is.
    /// </summary>
    public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (customData02 == null)
        {
            return;
        }

        string customId = customData02 as string;

        if (customId == "GiveUp")
        {
            if (button == BasicMsgBox.Button.Button02)
            {
                switch (_curDqWindowType)
                {
                    case DQWINDOWTYPE.THESSIA:
                        _dailyQuestMgr.SendThessiaQuestGiveUp();
                        break;
                    case DQWINDOWTYPE.PICTURE:
                    case DQWINDOWTYPE.CASH:
                    case DQWINDOWTYPE.BLACKSMITH:
                    case DQWINDOWTYPE.GAMBLE:
                        _dailyQuestMgr.SendNPCQuestGiveUp(_currentNpc + 1);
                        break;
                }

                CloseQuestWindow();
            }
        }
    }

    /// <summary>
    /// Applies server replies for accept, give-up and prize requests to the manager's quest state
    /// and refreshes the UI, returning false for every event. Accept replies arrive as an
    /// XmlDocument read from the root's result element. Prize replies arrive as an XmlNode read
    /// from its own result child. NPC accept and give-up replies find their quest through
    /// _currentNpc as it is when the reply arrives.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        switch (gameEvent)
        {
            case Pj1.GameEvent.QuestThessiaAcceptOutput:
                {
                    string result = string.Empty;

                    XmlDocument outputXml = eventData as XmlDocument;
                    var root = outputXml.DocumentElement;
                    var responseNode = root["result"];
                    Util.Assert(responseNode != null, string.Empty);

                    result = responseNode.FirstChild.Value;

                    DailyQuestMgr.ThessiaQuest thessiaQuest = _dailyQuestMgr.GetThessiaQuest();
                    // Only the exact string "success" counts as accepted; any other result stores
                    // NONE and shows the failure label. Level, expiry and prize fields are passed
                    // back unchanged, so only the state changes.
                    if( result == "success")
                    {
                        // 여시아 수락 성공

                        _dailyQuestMgr.ReflashThessiaQuestState(thessiaQuest._level, (int)DailyQuestMgr.DAILYQUESTSTATE.PROGRESS, thessiaQuest._expired_date, thessiaQuest._prizeType, thessiaQuest._prizeParam, thessiaQuest._prizeParam2);
                        _thessiaQuestAppeptLabel.SetActive(true);
                    }
                    else
                    {
                        // 수락 실파
                        _dailyQuestMgr.ReflashThessiaQuestState(thessiaQuest._level, (int)DailyQuestMgr.DAILYQUESTSTATE.NONE, thessiaQuest._expired_date, thessiaQuest._prizeType, thessiaQuest._prizeParam, thessiaQuest._prizeParam2);
                        _questAppeptFailedLabel.SetActive(true);
                    }

                    // Whatever the outcome, the Thessia icon is redrawn, its tab button hidden and
                    // the current page closed.
                    ReflashThessiaIconState();
                    _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(false);
                    _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
                    _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);

                    Pj1._gameMgr._stageMgr._curStage._curPage.Close();
                }
                break;
            case Pj1.GameEvent.QuestThessiaGiveUpOutput:
                {
                    DailyQuestMgr.ThessiaQuest thessiaQuest = _dailyQuestMgr.GetThessiaQuest();

                    // Stores a new state value while keeping level, expiry and prize fields, then
                    // redraws the icon and hides the Thessia tab.
                    _dailyQuestMgr.ReflashThessiaQuestState(thessiaQuest._level, 3, thessiaQuest._expired_date, thessiaQuest._prizeType, thessiaQuest._prizeParam, thessiaQuest._prizeParam2);
                    ReflashThessiaIconState();
                    _campThessiaMiniQuestBtn._campMiniQuestMainGo.SetActive(false);
                    _campThessiaMiniQuestBtn._campMiniQuestOffBtn.SetActive(false);
                    _campThessiaMiniQuestBtn._campMiniQuestOnBtn.SetActive(false);

                    Pj1._gameMgr._stageMgr._curStage._curPage.Close();
                }
                break;
            case Pj1.GameEvent.QuestThessiaPrizeOutput:
                {
                    XmlNode outputXml = eventData as XmlNode;
                    var responseNode = outputXml["result"];
                    Util.Assert(responseNode != null, string.Empty);
                    string output = responseNode.FirstChild.Value;
                    // "item_stock_is_full" opens the stock cleanup box and leaves quest state and
                    // icons untouched. Any other result shows the reward popup with the
                    // quest_thessia_prize/prize node and re-runs Activate for the whole camp.
                    if( output == "item_stock_is_full")
                    {
                        CommonUi._basicMsgBox.Activate(OnStockFullMsgBox, 19, (string[])null, "StockCleanUp", (object)null);
                    }
                    else
                    {
                        _dailyQuestRewardUi.Activate(outputXml.SelectSingleNode("quest_thessia_prize/prize"));
                        ReflashThessiaIconState();
                        Activate(DQUITYPE.CAMP);
                    }
                }
                break;
            case Pj1.GameEvent.QuestNpcAcceptOutput:
                {
                    string result = string.Empty;

                    XmlDocument outputXml = eventData as XmlDocument;
                    var root = outputXml.DocumentElement;
                    var responseNode = root["result"];
                    Util.Assert(responseNode != null, string.Empty);

                    result = responseNode.FirstChild.Value;

                    // Uses _currentNpc at the moment the reply is handled to pick the quest and
                    // its accept label.
                    DailyQuestMgr.NpcQuest npcQuest = _dailyQuestMgr.GetNPCQuest(_currentNpc + 1);
                    if (result == "success")
                    {
                        // NPC 수락 성공
                        _dailyQuestMgr.ReflashNPCQuestState(_currentNpc + 1, (int)DailyQuestMgr.DAILYQUESTSTATE.PROGRESS, npcQuest._expired_date, npcQuest._prizeType, npcQuest._prizeParam, npcQuest._prizeParam2);
                        _npcQuestAcceptLabel[_currentNpc].SetActive(true);
                    }
                    else
                    {
                        // 수락 실파
                        _dailyQuestMgr.ReflashNPCQuestState(_currentNpc + 1, (int)DailyQuestMgr.DAILYQUESTSTATE.NONE, npcQuest._expired_date, npcQuest._prizeType, npcQuest._prizeParam, npcQuest._prizeParam2);
                        _questAppeptFailedLabel.SetActive(true);
                    }

                    // The NPC tab is hidden and every NPC icon redrawn before the current page
                    // closes, whatever the result.
                    ReflashMiniIconState(false, false);
                    ReflashNPCIconState();

                    Pj1._gameMgr._stageMgr._curStage._curPage.Close();
                }
                break;
            case Pj1.GameEvent.QuestNpcGiveUpOutput:
                {
                    DailyQuestMgr.NpcQuest npcQuest = _dailyQuestMgr.GetNPCQuest(_currentNpc + 1);
                    // Same state update as the Thessia give-up reply, keeping the quest's expiry
                    // and prize fields.
                    _dailyQuestMgr.ReflashNPCQuestState(_currentNpc + 1, 3, npcQuest._expired_date, npcQuest._prizeType, npcQuest._prizeParam, npcQuest._prizeParam2);

                    ReflashMiniIconState(false, false);
                    ReflashNPCIconState();

                    Pj1._gameMgr._stageMgr._curStage._curPage.Close();
                }
                break;
            case Pj1.GameEvent.QuestNpcPrizeOutput:
                {
                    XmlNode outputXml = eventData as XmlNode;
                    var responseNode = outputXml["result"];
                    Util.Assert(responseNode != null, string.Empty);
                    string output = responseNode.FirstChild.Value;
                    // Same stock-full check as the Thessia prize reply. On success only the NPC
                    // icons are refreshed, with no call to Activate.
                    if (output == "item_stock_is_full")
                    {
                        CommonUi._basicMsgBox.Activate(OnStockFullMsgBox, 19, (string[])null, "StockCleanUp", (object)null);
                    }
                    else
                    {
                        _dailyQuestRewardUi.Activate(outputXml.SelectSingleNode("quest_npc_prize/prize"));
                        ReflashNPCIconState();
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Result of the stock-full box. Button02 moves to the stock page, but only when customData01
    /// is not null; any other case does nothing.
    /// </summary>
    public void OnStockFullMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (customData01 == null)
        {
            return;
        }

        if (button == BasicMsgBox.Button.Button02)
        {
            Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage(ConstString.StockPage2);
        }
    }

    /// <summary>
    /// Resolves a building icon's parts. The main object is the child named the same as the parent
    /// (for example Quest_Icon2/Quest_Icon2), and its five state sprites are hidden until
    /// ProcessIconSet runs.
    /// </summary>
    private void SetIconGameObject(Transform parent, out GameObject mainGo, out GameObject spriteGo, out GameObject spriteIngGo, out GameObject questGo, out GameObject ingGo, out GameObject finishGo)
    {
        mainGo = parent.FindChild(parent.name).gameObject;
        spriteGo = mainGo.transform.FindChild("Sprite").gameObject;
        spriteGo.SetActive(false);
        spriteIngGo = mainGo.transform.FindChild("Sprite_ing_bg").gameObject;
        spriteIngGo.SetActive(false);
        questGo = mainGo.transform.FindChild("Sprite_Quest").gameObject;
        questGo.SetActive(false);
        ingGo = mainGo.transform.FindChild("Sprite_Ing").gameObject;
        ingGo.SetActive(false);
        finishGo = mainGo.transform.FindChild("Sprite_Finish").gameObject;
        finishGo.SetActive(false);
    }

    /// <summary>
    /// Resolves a tab button's three state sprites. Unlike SetIconGameObject, it leaves their
    /// active state as it finds it.
    /// </summary>
    private void SetMiniIconGameObject(Transform parent, out GameObject askGo, out GameObject ingGo, out GameObject finishGo)
    {
        askGo = parent.FindChild("Sprite_Ask").gameObject;
        ingGo = parent.FindChild("Sprite_Ing").gameObject;
        finishGo = parent.FindChild("Sprite_Finish").gameObject;
    }

    /// <summary>
    /// Finishes a pending Thessia retry and does nothing when none is pending. The flag is cleared
    /// first. READY, PROGRESS and COMPLETE then open the window. Any other state shows the failure
    /// label, redraws the Thessia icon, hides the current NPC tab and re-activates the current
    /// page.
    /// </summary>
    public void ReflashThessiaQuestInfo()
    {
        if (TutorialGlobalData._dailyQuestBtnDisable)
            return;

        if (_thessiaQuestWindowRetry)
        {
            _thessiaQuestWindowRetry = false;

            var searchType = _dailyQuestMgr.GetThessiaQuest()._state;

            switch (searchType)
            {
                case DailyQuestMgr.DAILYQUESTSTATE.READY:
                case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
                case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                    ProcessQuestWindow(DQWINDOWTYPE.THESSIA, searchType);
                    break;
                default:
                    _questAppeptFailedLabel.SetActive(true);
                    ReflashThessiaIconState();
                    ReflashMiniIconState(false, false);

                    Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
                    break;
            }
        }
    }

    /// <summary>
    /// Finishes pending NPC retries: the tab-button retry first, then the window retry, resetting
    /// each field to -1 afterwards. When the quest now exists, the tab is redrawn in its Off state,
    /// or the window opens for READY, PROGRESS or COMPLETE. When the quest is still missing, the
    /// failure label shows, icons are refreshed and the current page is re-activated. A window
    /// retry whose quest exists in some other state only clears the field.
    /// </summary>
    public void ReflashNpcQuestInfo()
    {
        if (TutorialGlobalData._dailyQuestBtnDisable)
            return;

        if( _npcMiniIconQuestRetry != -1 )
        {
            var npcQuest = _dailyQuestMgr.GetNPCQuest(_npcMiniIconQuestRetry + 1);
            if (npcQuest != null)
            {
                ReflashMiniIconState(true, false);
            }
            else
            {
                _questAppeptFailedLabel.SetActive(true);
                ReflashNPCIconState();
                ReflashMiniIconState(false, false);

                Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
            }

            _npcMiniIconQuestRetry = -1;
        }

        if ( _npcQuestWindowRetry != -1 )
        {
            var npcQuest = _dailyQuestMgr.GetNPCQuest(_npcQuestWindowRetry + 1);
            if (npcQuest != null)
            {
                switch (npcQuest._state)
                {
                    case DailyQuestMgr.DAILYQUESTSTATE.READY:
                    case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
                    case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                        DQWINDOWTYPE type = DQWINDOWTYPE.NONE;
                        switch (_npcQuestWindowRetry)
                        {
                            case 0:
                                type = DQWINDOWTYPE.PICTURE;
                                break;
                            case 1:
                                type = DQWINDOWTYPE.CASH;
                                break;
                            case 2:
                                type = DQWINDOWTYPE.BLACKSMITH;
                                break;
                            case 3:
                                type = DQWINDOWTYPE.GAMBLE;
                                break;
                        }

                        ProcessQuestWindow(type, npcQuest._state);
                        break;
                }
            }
            else
            {
                _questAppeptFailedLabel.SetActive(true);
                ReflashNPCIconState();
                ReflashMiniIconState(false, false);

                Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
            }

            _npcQuestWindowRetry = -1;
        }
    }

    /// <summary>
    /// Hides the detail tab and marks no window as open. Building icons and tab buttons are left as
    /// they are.
    /// </summary>
    void CloseQuestWindow()
    {
        _questTab.SetActive(false);
        _isQuestWindow = false;
        _curDqWindowType = DQWINDOWTYPE.NONE;
    }

    /// <summary>
    /// Fills the detail tab for the given type and state, then shows it. Setting _curDqWindowType
    /// and _isQuestWindow first lets Update start the countdown and sends later clicks to this
    /// window. NPC data is read for _currentNpc, so callers set the slot beforehand.
    /// </summary>
    void ProcessQuestWindow(DQWINDOWTYPE type, DailyQuestMgr.DAILYQUESTSTATE state)
    {
        _curDqWindowType = type;
        _isQuestWindow = true;

        string title = string.Empty;
        string contents = string.Empty;
        string rewardType = string.Empty;


        switch (type)
        {
            case DQWINDOWTYPE.THESSIA:
                title = _dailyQuestMgr.GetThessiaTitleStr();
                contents = _dailyQuestMgr.GetThessiaSpeechStr();

                // Rows up to GetThessiaQuestCount are filled and the rest hidden. Example: with
                // three rows and a count of 2, rows 0 and 1 show and row 2 is hidden.
                for (int i = 0 ; i < _questTabCompleteList.Count ; i++)
                {
                    if (i < _dailyQuestMgr.GetThessiaQuestCount())
                    {
                        _questTabCompleteList[i]._questTabCompleteGo.SetActive(true);

                        var questString = _dailyQuestMgr.GetThessiaQuestCompleteData(i);

                        if( questString == null)
                        {
                            Util.Assert(false, string.Empty);
                        }

                        // The manager's template receives the target count as {0}, and the count
                        // label reads "(3/5)" when 3 of 5 are done. Both the plain and the
                        // finished label get the same text so either can be shown later.
                        string startText = string.Format(_dailyQuestMgr.GetThessiaQuestCompleteStr(i), questString._complete_count);
                        _questTabCompleteList[i]._questTabCompleteAskLabel.text = startText;
                        _questTabCompleteList[i]._questTabCompleteAskFinishLabel.text = startText;
                        string countText = string.Format("({0}/{1})", questString._current_count, questString._complete_count);
                        _questTabCompleteList[i]._questTabCompleteCountLabel.text = countText;
                        _questTabCompleteList[i]._questTabCompleteCountFinishLabel.text = countText;

                        var linkPageName = string.Empty;
                        var linkTabName = -1;

                        linkPageName = _dailyQuestMgr.GetThessiaQuestLinkPage(i);
                        linkTabName = _dailyQuestMgr.GetThessiaQuestLinkTab(i);

                        var spriteName = GetLinkPageIconSpriteName(linkPageName, linkTabName);

                        _questTabCompleteList[i]._questBackgroundIcon.spriteName = spriteName;
                    }
                    else
                    {
                        _questTabCompleteList[i]._questTabCompleteGo.SetActive(false);
                    }
                }

                rewardType = ItemUtil.GetItemTypeSpriteName(_dailyQuestMgr.GetThessiaQuest()._prizeType, _dailyQuestMgr.GetThessiaQuest()._prizeParam);
                // Both Thessia tab variants get the current state, so the icon is right whichever
                // button is visible.
                ProcessMiniIconSet(_dailyQuestMgr.GetThessiaQuest()._state, _campThessiaMiniQuestBtn._campMiniQuestOnIcon._iconQuestGo, _campThessiaMiniQuestBtn._campMiniQuestOnIcon._iconIngGo, _campThessiaMiniQuestBtn._campMiniQuestOnIcon._iconFinishGo);
                ProcessMiniIconSet(_dailyQuestMgr.GetThessiaQuest()._state, _campThessiaMiniQuestBtn._campMiniQuestOffIcon._iconQuestGo, _campThessiaMiniQuestBtn._campMiniQuestOffIcon._iconIngGo, _campThessiaMiniQuestBtn._campMiniQuestOffIcon._iconFinishGo);
                break;
            case DQWINDOWTYPE.PICTURE:
            case DQWINDOWTYPE.CASH:
            case DQWINDOWTYPE.BLACKSMITH:
            case DQWINDOWTYPE.GAMBLE:
                title = _dailyQuestMgr.GetNPCTitleStr(_currentNpc + 1);
                contents = _dailyQuestMgr.GetNPCSpeechStr(_currentNpc + 1);

                // NPC windows use only the middle row, filled from the manager's NPC objective 0.
                _questTabCompleteList[0]._questTabCompleteGo.SetActive(false);
                _questTabCompleteList[2]._questTabCompleteGo.SetActive(false);
                _questTabCompleteList[1]._questTabCompleteGo.SetActive(true);

                var questData = _dailyQuestMgr.GetNPCQueatCompleteData(_currentNpc + 1, 0);
                if (questData == null)
                {
                    Util.Assert(false, string.Empty);
                }

                string startQuestText = string.Format(_dailyQuestMgr.GetNPCQuestCompleteStr(_currentNpc + 1, 0), questData._complete_count);
                _questTabCompleteList[1]._questTabCompleteAskLabel.text = startQuestText;
                _questTabCompleteList[1]._questTabCompleteAskFinishLabel.text = startQuestText;
                string countQuestText = string.Format("({0}/{1})", questData._current_count, questData._complete_count);
                _questTabCompleteList[1]._questTabCompleteCountLabel.text = countQuestText;
                _questTabCompleteList[1]._questTabCompleteCountFinishLabel.text = countQuestText;

                rewardType = ItemUtil.GetItemTypeSpriteName(_dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._prizeType, _dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._prizeParam);
                var linkPageName2 = string.Empty;
                var linkTabName2 = -1;

                linkPageName2 = _dailyQuestMgr.GetNPCQuestLinkPage(_currentNpc + 1, 0);
                linkTabName2 = _dailyQuestMgr.GetNPCQuestLinkTab(_currentNpc + 1, 0);

                var spriteName2 = GetLinkPageIconSpriteName(linkPageName2, linkTabName2);

                _questTabCompleteList[1]._questBackgroundIcon.spriteName = spriteName2;
                break;
        }

        _questTabTitleLabel.text = title;


        // Turns the two-character sequence backslash-n in the speech text into real line breaks.
        _questTabContentsLabel.text = contents.Replace("\\n", "\n");


        // The reward type sprite name picks the display. "pic" shows a hero picture, "item" shows
        // the Item_Ran object, and any other name is used directly as the item sprite with a
        // count.
        if (rewardType == "pic")
        {
            _questTabRewardItemGo.SetActive(false);
            _questTabRewardUnlockItemGo.SetActive(false);


            _questTabRewardPicItemGo.SetActive(true);
            // For picture rewards, _prizeParam is read as a hero id. It gives the grade frame
            // sprite and a thumbnail texture named "thumb" followed by the code string from Util.
            uint heroId = 0;
            if (type == DQWINDOWTYPE.THESSIA)
            {
                heroId = (uint)_dailyQuestMgr.GetThessiaQuest()._prizeParam;
            }
            else
            {
                heroId = (uint)_dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._prizeParam;
            }

            var frame = Util.GetHeroGradeSpriteName(heroId.ToString());
            var thumbTexture = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(heroId.ToString()));

            _questTabRewardPicItemGo.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = frame;
            Util.SetHeroThumb(_questTabRewardPicItemGo.transform.FindChild("Sprite_hero").GetComponent<UITexture>(), thumbTexture, 0, UIDrawCall.Clipping.AlphaClip);
        }
        else if (rewardType == "item")
        {
            _questTabRewardItemGo.SetActive(false);
            _questTabRewardUnlockItemGo.SetActive(true);
            _questTabRewardPicItemGo.SetActive(false);
        }
        else
        {
            _questTabRewardItemGo.SetActive(true);
            _questTabRewardUnlockItemGo.SetActive(false);
            _questTabRewardPicItemGo.SetActive(false);

            _questTabRewardTypeSprite.spriteName = rewardType;

            // The count is _prizeParam unless _prizeParam2 is positive, and 0 is shown as 1.
            // Example: prizeParam 500 and prizeParam2 0 show 500, while prizeParam 500 and
            // prizeParam2 3 show 3.
            int rewardCount = 0;
            if (type == DQWINDOWTYPE.THESSIA)
            {
                rewardCount = _dailyQuestMgr.GetThessiaQuest()._prizeParam;
                if( _dailyQuestMgr.GetThessiaQuest()._prizeParam2 > 0)
                {
                    rewardCount = _dailyQuestMgr.GetThessiaQuest()._prizeParam2;
                }
            }
            else
            {
                rewardCount = _dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._prizeParam;
                if (_dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._prizeParam2 > 0)
                {
                    rewardCount = _dailyQuestMgr.GetNPCQuest(_currentNpc + 1)._prizeParam2;
                }
            }

            if (rewardCount == 0)
            {
                rewardCount = 1;
            }

            _questTabRewardCount.text = rewardCount.ToString();
        }

        // The state decides the visible action button, the title badge and which label variant
        // each row uses.
        switch (state)
        {
            case DailyQuestMgr.DAILYQUESTSTATE.READY:
                _questAceeptBtnGo.SetActive(true);
                _questGiveUpBtnGo.SetActive(false);
                _questRewardBtnGo.SetActive(false);

                _questTabTitleIngGo.SetActive(false);
                _questTabTitleFinishGo.SetActive(false);

                for (int i = 0 ; i < _questTabCompleteList.Count ; i++)
                {
                    _questTabCompleteList[i]._questTabCompleteAskLabel.gameObject.SetActive(true);
                    _questTabCompleteList[i]._questTabCompleteAskFinishLabel.gameObject.SetActive(false);
                    _questTabCompleteList[i]._questTabCompleteCountLabel.gameObject.SetActive(true);
                    _questTabCompleteList[i]._questTabCompleteCountFinishLabel.gameObject.SetActive(false);
                    _questTabCompleteList[i]._questTabCompleteCheck.SetActive(false);
                }
                break;
            case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
                _questAceeptBtnGo.SetActive(false);
                _questGiveUpBtnGo.SetActive(true);
                _questRewardBtnGo.SetActive(false);

                // Puts the badge right of the title: title x plus title width plus badge width
                // plus 20. Example: title at x -100, title width 200 and badge width 60 give 180.
                float titleIngPosX = (float)_questTabTitleLabel.transform.localPosition.x;
                titleIngPosX += (_questTabTitleLabel.width + _questTabTitleIngGo.GetComponent<UILabel>().width + 20.0f);
                Vector3 titleIngPos = _questTabTitleIngGo.transform.localPosition;
                titleIngPos = new Vector3(titleIngPosX, titleIngPos.y, titleIngPos.z);
                _questTabTitleIngGo.transform.localPosition = titleIngPos;

                _questTabTitleIngGo.SetActive(true);
                _questTabTitleFinishGo.SetActive(false);

                switch (type)
                {
                    case DQWINDOWTYPE.THESSIA:
                        for (int i = 0 ; i < _questTabCompleteList.Count ; i++)
                        {
                            var questString = _dailyQuestMgr.GetThessiaQuestCompleteData(i);

                            // A Thessia row counts as done once current reaches the target. 5/5 or
                            // 6/5 shows the finished labels and check, while 4/5 stays plain.
                            if (questString._current_count >= questString._complete_count)
                            {
                                _questTabCompleteList[i]._questTabCompleteAskLabel.gameObject.SetActive(false);
                                _questTabCompleteList[i]._questTabCompleteAskFinishLabel.gameObject.SetActive(true);
                                _questTabCompleteList[i]._questTabCompleteCountLabel.gameObject.SetActive(false);
                                _questTabCompleteList[i]._questTabCompleteCountFinishLabel.gameObject.SetActive(true);
                                _questTabCompleteList[i]._questTabCompleteCheck.SetActive(true);
                            }
                            else
                            {
                                _questTabCompleteList[i]._questTabCompleteCountLabel.gameObject.SetActive(true);
                                _questTabCompleteList[i]._questTabCompleteCountFinishLabel.gameObject.SetActive(false);
                                _questTabCompleteList[i]._questTabCompleteAskLabel.gameObject.SetActive(true);
                                _questTabCompleteList[i]._questTabCompleteAskFinishLabel.gameObject.SetActive(false);
                                _questTabCompleteList[i]._questTabCompleteCheck.SetActive(false);
                            }
                        }
                        break;
                    case DQWINDOWTYPE.PICTURE:
                    case DQWINDOWTYPE.CASH:
                    case DQWINDOWTYPE.BLACKSMITH:
                    case DQWINDOWTYPE.GAMBLE:
                        // In progress, NPC rows always show the plain labels without a check,
                        // whatever their count.
                        for (int i = 0 ; i < _questTabCompleteList.Count ; i++)
                        {
                            _questTabCompleteList[i]._questTabCompleteAskLabel.gameObject.SetActive(true);
                            _questTabCompleteList[i]._questTabCompleteAskFinishLabel.gameObject.SetActive(false);
                            _questTabCompleteList[i]._questTabCompleteCountLabel.gameObject.SetActive(true);
                            _questTabCompleteList[i]._questTabCompleteCountFinishLabel.gameObject.SetActive(false);
                            _questTabCompleteList[i]._questTabCompleteCheck.SetActive(false);
                        }
                        break;
                }
                break;
            case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                _questAceeptBtnGo.SetActive(false);
                _questGiveUpBtnGo.SetActive(false);
                _questRewardBtnGo.SetActive(true);

                float titleFinishPosX = (float)_questTabTitleLabel.transform.localPosition.x;
                titleFinishPosX += (_questTabTitleLabel.width + _questTabTitleFinishGo.GetComponent<UILabel>().width + 20.0f);
                Vector3 titleFinishPos = _questTabTitleFinishGo.transform.localPosition;
                titleFinishPos = new Vector3(titleFinishPosX, titleFinishPos.y, titleFinishPos.z);
                _questTabTitleFinishGo.transform.localPosition = titleFinishPos;

                _questTabTitleIngGo.SetActive(false);
                _questTabTitleFinishGo.SetActive(true);

                // A completed quest shows every row as finished, hidden rows included.
                for (int i = 0 ; i < _questTabCompleteList.Count ; i++)
                {
                    _questTabCompleteList[i]._questTabCompleteAskLabel.gameObject.SetActive(false);
                    _questTabCompleteList[i]._questTabCompleteAskFinishLabel.gameObject.SetActive(true);
                    _questTabCompleteList[i]._questTabCompleteCountLabel.gameObject.SetActive(false);
                    _questTabCompleteList[i]._questTabCompleteCountFinishLabel.gameObject.SetActive(true);
                    _questTabCompleteList[i]._questTabCompleteCheck.SetActive(true);
                }
                break;
            // Other states only hide both title badges. The action buttons and row labels keep
            // whatever visibility they had before.
            default:
                _questTabTitleIngGo.SetActive(false);
                _questTabTitleFinishGo.SetActive(false);
                break;
        }

        // The tab is shown only after all of its content is set.
        _questTab.SetActive(true);

    }

    /// <summary>
    /// Shows the building icon parts for a quest state. READY shows the plain background and quest
    /// marker and plays Quest_Ask if the main object has an Animator. PROGRESS swaps to the
    /// in-progress background and marker, and COMPLETE shows the plain background with the finish
    /// marker. Any other state hides all five parts, which is also how a missing quest is drawn.
    /// </summary>
    void ProcessIconSet(DailyQuestMgr.DAILYQUESTSTATE state, GameObject mainGo, GameObject spriteGo, GameObject spriteIngGo, GameObject questGo, GameObject ingGo, GameObject finishGo)
    {
        switch (state)
        {
            case DailyQuestMgr.DAILYQUESTSTATE.READY:
                spriteGo.SetActive(true);
                spriteIngGo.SetActive(false);
                questGo.SetActive(true);
                ingGo.SetActive(false);
                finishGo.SetActive(false);

                Animator ani = mainGo.GetComponent<Animator>();
                if ( ani != null )
                {
                    ani.Play("Quest_Ask");
                }

                // The main object is switched off and back on, which leaves it active even if it
                // was hidden before; no other state touches it.
                mainGo.SetActive(false);
                mainGo.SetActive(true);
                break;
            case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
                spriteGo.SetActive(false);
                spriteIngGo.SetActive(true);
                questGo.SetActive(false);
                ingGo.SetActive(true);
                finishGo.SetActive(false);
                break;
            case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                spriteGo.SetActive(true);
                spriteIngGo.SetActive(false);
                questGo.SetActive(false);
                ingGo.SetActive(false);
                finishGo.SetActive(true);
                break;
            default:
                spriteGo.SetActive(false);
                spriteIngGo.SetActive(false);
                questGo.SetActive(false);
                ingGo.SetActive(false);
                finishGo.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// The same state mapping for a tab button's three sprites, without background or animation.
    /// Any state other than READY, PROGRESS or COMPLETE hides all three.
    /// </summary>
    void ProcessMiniIconSet( DailyQuestMgr.DAILYQUESTSTATE state, GameObject questGo, GameObject ingGo, GameObject finishGo)
    {
        switch (state)
        {
            case DailyQuestMgr.DAILYQUESTSTATE.READY:
                questGo.SetActive(true);
                ingGo.SetActive(false);
                finishGo.SetActive(false);
                break;
            case DailyQuestMgr.DAILYQUESTSTATE.PROGRESS:
                questGo.SetActive(false);
                ingGo.SetActive(true);
                finishGo.SetActive(false);
                break;
            case DailyQuestMgr.DAILYQUESTSTATE.COMPLETE:
                questGo.SetActive(false);
                ingGo.SetActive(false);
                finishGo.SetActive(true);
                break;
            default:
                questGo.SetActive(false);
                ingGo.SetActive(false);
                finishGo.SetActive(false);
                break;
        }
    }
}
