/*
 * Runs the game's tutorial flow. A static entry reads the last cleared map id and the server and
 * client tutorial steps, decides whether to create the shared Pj1._tutorialMgr, and picks which
 * start routine to call. The start routines, the game event handler and the step processors turn
 * step numbers into one pending request: a stage type to wait for, an optional page to switch to,
 * a page to wait for, and an event scene to play. Update runs once per frame. It uses these
 * requests, plus tips, effects and scene changes queued in TutorialGlobalData by other code, once
 * network requests, dungeon cinemas and running event scenes allow it. The server step comes from
 * a TutorialInfoOutput XML reply; the client step is stored through OptionConfig.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// TutorialCampInitProcess keeps one instance in Pj1._tutorialMgr. FirstStartTutorialChapterPlay
/// registers it as a GameMgr event handler; Update unregisters it after a handled reply, or Uninit
/// does.
/// </summary>
public class TutorialMgr
{
    /// <summary>
    /// Page that must be current before the pending scene plays; empty means none is set.
    /// </summary>
    string _startStagePageName = string.Empty;
    /// <summary>
    /// Page Update asks the current stage to switch to. It is cleared as soon as the switch is
    /// requested, so the switch is asked for only once.
    /// </summary>
    string _changeStatePageName = string.Empty;

    /// <summary>
    /// Pending event scene number; -1 means nothing is pending, and IsStartTutorial treats any
    /// other value as a running tutorial.
    /// </summary>
    int    _changeStatePlayEventScene = -1;

    /// <summary>
    /// True while registered with GameMgr, so Uninit knows whether to unregister.
    /// </summary>
    bool   _eventhandle;
    /// <summary>
    /// Set by OnGameEvent after it handles a reply; Update does the actual unregistering on its
    /// next pass, outside the event callback.
    /// </summary>
    bool   _eventHandleDelete;
    
    TutorialUi      _tutorialUi;

    TutorialEventPlayer        _tutorialEventPlayer;

    /// <summary>
    /// Stage type that must be current for the pending scene to play; Invalid means no request is
    /// pending.
    /// </summary>
    BaseStage.Type _changeStageType;

    /// <summary>
    /// Set by the 1011 start; Update plays scene 2 once EpisodePage is current, then clears this.
    /// </summary>
    bool   _secondTutorialPlay;
    /// <summary>
    /// Makes OnGameEvent skip the next TutorialInfoOutput once.
    /// </summary>
    bool   _firstStart;
    /// <summary>
    /// When true, Update returns at once and nothing advances.
    /// </summary>
    bool   _isPause;

    //------------------------------------------------//

    public TutorialMgr()
    {
        if (_tutorialUi == null)
        {
            CreateTutorialUi();
        }

        if (_tutorialEventPlayer == null)
        {
            _tutorialEventPlayer = new TutorialEventPlayer();
            // Init takes the GameObject from the UI created just above, so the UI must be built
            // first.
            _tutorialEventPlayer.Init(_tutorialUi.GetTutorialGo());
        }

    }
    //------------------------------------------------//
    public static void TutorialFinalClientStepSave()
    {
        // Stores the in-memory client step through OptionConfig; TutorialFinalClientStepLoad reads
        // it back into TutorialGlobalData.
        OptionConfig.SetTutorialStep(TutorialGlobalData._final_Tutorial_Client_Step);
    }
    //------------------------------------------------//
    public static void TutorialFinalClientStepLoad()
    {
        TutorialGlobalData._final_Tutorial_Client_Step = OptionConfig.GetTutorialStep();
    }
    //------------------------------------------------//
    public static bool TutorialCampInitProcess(bool reConnect = true)
    {
        // 初回チュートリアル
        if (MapUtil.lastClearMapId == "0")
        {
            // Each branch that starts a tutorial creates the shared manager only if it is absent
            // and returns true. A branch whose step test fails falls through to the final return
            // false without creating anything.
            if (Pj1._tutorialMgr == null)
            {
                Pj1._tutorialMgr = new TutorialMgr();
            }

            // The saved client step is set to -1. A later call that reaches the else branch then
            // loads -1 and starts StartTutorialChapterPlay1051Next instead of the final-tutorial
            // logic.
            TutorialGlobalData._final_Tutorial_Client_Step = -1;
            TutorialMgr.TutorialFinalClientStepSave();

            // Builds the starter deck and asks the server to initialize the map; the move to the
            // dungeon waits for that reply.
            Pj1._tutorialMgr.FirstStartTutorialChapterPlay();

            return true;
        }
        // チャプター１を最後まで進んだ初期化。
        else if (MapUtil.lastClearMapId == "1011")
        {
            if (Pj1._tutorialMgr == null)
            {
                Pj1._tutorialMgr = new TutorialMgr();
            }

            TutorialGlobalData._final_Tutorial_Client_Step = -1;
            TutorialMgr.TutorialFinalClientStepSave();

            // Asks for the camp EpisodePage and marks scene 2 to play once that page is current.
            Pj1._tutorialMgr.StartTutorialChapterPlay1011();

            return true;
        }
        // チュートリアルスタート
        else if (MapUtil.lastClearMapId == "1021")
        {
            // For example, server step 4 with reConnect false fails this test, so the method skips
            // to the final return false without creating a manager.
            if ((( TutorialGlobalData._outGame_Tutorial_Server_Step >= 0 ) &&
                 ( TutorialGlobalData._outGame_Tutorial_Server_Step < 3 )) ||
                 ( reConnect == true ))
            {
                if (Pj1._tutorialMgr == null)
                {
                    Pj1._tutorialMgr = new TutorialMgr();
                }

                TutorialGlobalData._final_Tutorial_Client_Step = -1;
                TutorialMgr.TutorialFinalClientStepSave();

                Pj1._tutorialMgr.StartTutorialChapterPlay1021();

                return true;
            }
        }
        // リング征服とボス
        else if (MapUtil.lastClearMapId == "1031")
        {
            // Accepts server steps 0 to 4 here, or any step on reconnect.
            if (((TutorialGlobalData._outGame_Tutorial_Server_Step >= 0) &&
                 (TutorialGlobalData._outGame_Tutorial_Server_Step < 5)) ||
                 (reConnect == true))
            {
                if (Pj1._tutorialMgr == null)
                {
                    Pj1._tutorialMgr = new TutorialMgr();
                }

                TutorialGlobalData._final_Tutorial_Client_Step = -1;
                TutorialMgr.TutorialFinalClientStepSave();

                Pj1._tutorialMgr.StartTutorialChapterPlay1031();

                return true;
            }
        }
        // チャプター２以降は常に解放＆チャプター１の最後の会話からスキップした場合。
        else if (MapUtil.lastClearMapId == "1041")
        {
            // Accepts only server steps 5 and 6 without reconnect; both lead to
            // ProcessTutorialStep's camp scenes.
            if (((TutorialGlobalData._outGame_Tutorial_Server_Step >= 5) &&
                 (TutorialGlobalData._outGame_Tutorial_Server_Step < 7)) ||
                 (reConnect == true))
            {
                if (Pj1._tutorialMgr == null)
                {
                    Pj1._tutorialMgr = new TutorialMgr();
                }

                TutorialGlobalData._final_Tutorial_Client_Step = -1;
                TutorialMgr.TutorialFinalClientStepSave();

                Pj1._tutorialMgr.StartTutorialChapterPlay1041();

                return true;
            }
        }
        else
        {
            // For any other map id, a reconnect may resume the server step 5 or 6 path or the 1051
            // start. When neither starts, the final-tutorial checks below decide.
            if (reConnect == true)
            {
                if (((TutorialGlobalData._outGame_Tutorial_Server_Step >= 5) &&
                     (TutorialGlobalData._outGame_Tutorial_Server_Step < 7)))
                {
                    if (Pj1._tutorialMgr == null)
                    {
                        Pj1._tutorialMgr = new TutorialMgr();
                    }

                    TutorialGlobalData._final_Tutorial_Client_Step = -1;
                    TutorialMgr.TutorialFinalClientStepSave();

                    Pj1._tutorialMgr.StartTutorialChapterPlay1041();

                    return true;
                }
                else if (TutorialGlobalData._final_Tutorial_Client_Step == -1)
                {
                    TutorialMgr.TutorialFinalClientStepLoad();
                    if (TutorialGlobalData._final_Tutorial_Client_Step == -1)
                    {
                        if (Pj1._tutorialMgr == null)
                        {
                            Pj1._tutorialMgr = new TutorialMgr();
                        }

                        // The loaded step is still -1, so this start sets the client step to 0 and
                        // processes the current server step.
                        Pj1._tutorialMgr.StartTutorialChapterPlay1051Next();

                        return true;
                    }
                }
            }
            else
            {
                // Without reconnect, the saved value always replaces the in-memory one before the
                // -1 test.
                TutorialMgr.TutorialFinalClientStepLoad();
                if (TutorialGlobalData._final_Tutorial_Client_Step == -1)
                {
                    if (Pj1._tutorialMgr == null)
                    {
                        Pj1._tutorialMgr = new TutorialMgr();
                    }

                    Pj1._tutorialMgr.StartTutorialChapterPlay1051Next();

                    return true;
                }
            }

            // A stored value of 100 becomes one below END_FINAL_TUTORIAL_CLIENT_STEP, so the end
            // test below does not count it as finished.
            if (TutorialGlobalData._final_Tutorial_Client_Step == 100)
            {
                TutorialGlobalData._final_Tutorial_Client_Step = TutorialGlobalData.END_FINAL_TUTORIAL_CLIENT_STEP - 1;
            }

            // Both the server step and the client step must have reached their end values. Then
            // the manager is released and no tutorial runs.
            if ((TutorialGlobalData._outGame_Tutorial_Server_Step >= TutorialGlobalData.kTutorislServerStepEnd) && (TutorialGlobalData._final_Tutorial_Client_Step >= TutorialGlobalData.END_FINAL_TUTORIAL_CLIENT_STEP))
            {
                if (Pj1._tutorialMgr != null)
                {
                    Pj1._tutorialMgr.Uninit();
                    Pj1._tutorialMgr = null;
                }

                return false;
            }

            if (Pj1._tutorialMgr == null)
            {
                Pj1._tutorialMgr = new TutorialMgr();
            }

            // Server steps above 7 that did not pass the end test also release the manager that
            // was just ensured above.
            if (TutorialGlobalData._outGame_Tutorial_Server_Step > 7)
            {
                if (Pj1._tutorialMgr != null)
                {
                    Pj1._tutorialMgr.Uninit();
                    Pj1._tutorialMgr = null;
                }

                return false;
            }

            // Step 0 is raised to 1 because ProcessFinalTutorialStep's switches begin at case 1.
            if (TutorialGlobalData._final_Tutorial_Client_Step == 0)
            {
                TutorialGlobalData._final_Tutorial_Client_Step = 1;
            }

            // Returns true only when FinalTutorialPlay takes its reconnect path to scene 22; all
            // other paths return false.
            return Pj1._tutorialMgr.FinalTutorialPlay(reConnect);
        }

        return false;
    }

    public TutorialEventPlayer GetTutorialEventPlayer() { return _tutorialEventPlayer; }

    public TutorialUi GetTutorialUi() { return _tutorialUi; }

    public bool IsPause() { return _isPause; }

    public void   SetPause(bool flag) { _isPause = flag; }

    public int    GetChangeStatePlayEventScene() { return _changeStatePlayEventScene; }

    /// <summary>
    /// Reports a running tutorial while a scene is pending, the 1011 follow-up is waiting, or the
    /// event player has not ended.
    /// </summary>
    public bool   IsStartTutorial()
    {
        if (_changeStatePlayEventScene != -1)
        {
            return true;
        }
        else if ( _secondTutorialPlay == true )
        {
            return true;
        }
        else if ( _tutorialEventPlayer != null )
        {
            if (_tutorialEventPlayer.IsEnd() == false)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Releases the UI and the event player, unregisters from GameMgr if still registered, then
    /// unloads unused assets. The callers in this file set Pj1._tutorialMgr to null right after.
    /// </summary>
    public void Uninit()
    {
        DestroyTutorialUi();

        _tutorialEventPlayer.Uninit();
        _tutorialEventPlayer = null;

        if (_eventhandle == true)
        {
            Pj1._gameMgr.UnregisterGameEventHandler(this);
            _eventhandle      = false;
            _eventHandleDelete = false;
        }

        ResourcesBundle.UnloadUnusedAssets();
    }

    public void FirstStartTutorialChapterPlay()
    {
        _firstStart = true;

        // Card codes 1, 2 and 5 form the first-play deck; each one is added to the dungeon deck as
        // a Card item.
        int cardCodeNo0 = 1;
        int cardCodeNo1 = 2;
        int cardCodeNo2 = 5;

        int[] useCarcode = new int[3];
        useCarcode[0] = cardCodeNo0;
        useCarcode[1] = cardCodeNo1;
        useCarcode[2] = cardCodeNo2;

        for (int i = 0 ; i < useCarcode.Length ; i++)
        {
            ItemData.Item itemData = new ItemData.Item();
            itemData._itemCategory = ItemData.Item.ItemCategory.Card;
            itemData._code         = (uint)useCarcode[i];
            GameData._dungeonData._cardDeck.Add(itemData);
        }

        // The same three codes are stored as the chosen cards in OptionConfig.
        OptionConfig.SetUseCard(useCarcode);

        GameData._dungeonData._epId      = 1;
        GameData._dungeonData._chId      = 1;
        GameData._dungeonData._level     = 0;
        GameData._dungeonData._teamId    = 1;

        // The chapter's map id is reduced modulo 100 to build the title key. For example, a first
        // map id of 1011 gives 11 and the page id "ep1ch11".
        uint lastMapId = (uint)MapUtil.GetMapList(GameData._dungeonData._epId)[(int)GameData._dungeonData._chId - 1] % 100;
        string pageId = string.Format("ep{0}ch{1}", GameData._dungeonData._epId, lastMapId);
        string _sTextChapterTitle = TableData.GetStr("db_text_chapter_title", pageId, string.Empty);

        GameData._dungeonData._epName    = _sTextChapterTitle;
        GameData._dungeonData._epTitle   = string.Format("# 1-1");

        // The reply comes back to OnGameEvent as MapInitializeOutput, which is why the handler is
        // registered below.
        Pj1.RequestWww("map_initialize",
                       Protocol.MapInitialize.MakeInput(1),
                       true);

        // Stores map 1-1 level 0, in MakeMapId form, as the last played map.
        PlayerPrefs.SetString("LastPlayMapId", MapUtil.MakeMapId(1, 1, 0));

        TutorialGlobalData._dungeonBackBtnDisable = true;
        TutorialGlobalData._dungeonAutoBtnDisable = false;

        // The handler stays registered until Update sees _eventHandleDelete set after a handled
        // event.
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
        _eventhandle = true;
    }

    public void StartTutorialChapterPlay1011()
    {
        _firstStart = true;
        // Requests the camp EpisodePage. Update watches for that page because _secondTutorialPlay
        // is set below.
        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");

        TutorialGlobalData._dungeonBackBtnDisable = true;
        TutorialGlobalData._dungeonAutoBtnDisable = false;

        _secondTutorialPlay = true;
    }

    /// <summary>
    /// The 1021, 1031 and 1041 starts all enable the back and auto buttons and then let
    /// ProcessTutorialStep choose the scene from the server step.
    /// </summary>
    public void StartTutorialChapterPlay1021()
    {
        TutorialGlobalData._dungeonBackBtnDisable = false;
        TutorialGlobalData._dungeonAutoBtnDisable = false;
        ProcessTutorialStep();
    }

    public void StartTutorialChapterPlay1031()
    {
        TutorialGlobalData._dungeonBackBtnDisable = false;
        TutorialGlobalData._dungeonAutoBtnDisable = false;
        ProcessTutorialStep();
    }

    public void StartTutorialChapterPlay1041()
    {
        TutorialGlobalData._dungeonBackBtnDisable = false;
        TutorialGlobalData._dungeonAutoBtnDisable = false;
        ProcessTutorialStep();
    }

    /// <summary>
    /// Sets only the pending request, with no stage change. Scene 12 plays when the current stage
    /// is already Camp and its page is CampMainPage.
    /// </summary>
    public void StartTutorialChapterPlay1041Sub()
    {
        _changeStageType           = BaseStage.Type.Camp;
        _startStagePageName        = "CampMainPage";
        _changeStatePlayEventScene = 12;
    }

    public void StartTutorialChapterPlay1051Next() 
    {        
        TutorialGlobalData._dungeonBackBtnDisable = false;
        TutorialGlobalData._dungeonAutoBtnDisable = false;

        // Step 0 is not acted on by ProcessFinalTutorialStep; a later TutorialCampInitProcess call
        // raises it to 1.
        TutorialGlobalData._final_Tutorial_Client_Step = 0;
        ProcessTutorialStep();
    }

    /// <summary>
    /// Chooses between the scene 22 unlock and the normal final-step processing. It returns true
    /// only when a reconnect meets all three conditions.
    /// </summary>
    public bool FinalTutorialPlay(bool reconnect)
    {
        if (reconnect == true)
        {
            // Example: client step 6, server step 7 and level 25 pass this test.
            // ProcessTutorialStep's case 7 then reloads the step and schedules scene 22.
            if ((TutorialGlobalData._final_Tutorial_Client_Step >= 6) &&
                (TutorialGlobalData._outGame_Tutorial_Server_Step == 7) &&
                (GameData._userData._level >= 25))
            {
                Pj1._tutorialMgr.ProcessTutorialStep();
                return true;
            }

            // Otherwise a reconnect runs the final-step processing and returns false.
            Pj1._tutorialMgr.ProcessFinalTutorialStep();
        }
        else
        {
            if ((TutorialGlobalData._final_Tutorial_Client_Step >= 6) &&
                (TutorialGlobalData._outGame_Tutorial_Server_Step == 7) &&
                (GameData._userData._level >= 25))
            {
                // Without reconnect, scene 22 is only queued in the auto-change globals. Update
                // applies it once the event player is idle, and drops it if the server step is no
                // longer 7.
                TutorialGlobalData._autoChangeEventScene          = 22;
                TutorialGlobalData._autoChangeEventSceneStage     = (int)BaseStage.Type.Camp;
                TutorialGlobalData._autoChangeEventSceneStagePageName = "CampMainPage";
            }
            else
            {
                Pj1._tutorialMgr.ProcessFinalTutorialStep();
            }
        }

        return false;
    }

    /// <summary>
    /// Tips are skipped once the UI has been destroyed.
    /// </summary>
    public void CreateTip(TutorialTipViewUi.TipType type)
    {
        if (_tutorialUi != null)
        {
            _tutorialUi.CreateTip(type);
        }
    }

    //------------------------------------------------//
    // GameMgrからのイベントを受け取ります
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        // Returns true for a handled event. It returns false for other events and for the first
        // TutorialInfoOutput skipped after a first start.
        switch (gameEvent)
        {
            case Pj1.GameEvent.MapInitializeOutput:
                // Once the map is initialized, the stage moves to the dungeon and the handler is
                // marked for removal.
                Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Dungeon, string.Empty);

                _eventHandleDelete = true;

                return true;
            
            case Pj1.GameEvent.TutorialInfoOutput:
                // The flag is cleared here, so only one reply is skipped; the handler stays
                // registered for the next one.
                if (_firstStart == true)
                {
                    _firstStart = false;
                    return false;
                }

                XmlNode xmlNode = eventData as XmlNode;

                // Reads the state attribute of the tutorial child element. Convert.ToInt32 throws
                // a FormatException if that text is not a number.
                string tutorialStep = xmlNode["tutorial"].Attributes["state"].Value;
                TutorialGlobalData._outGame_Tutorial_Server_Step = Convert.ToInt32(tutorialStep);

                // The saved client step is loaded only if nothing is held in memory.
                if ( TutorialGlobalData._final_Tutorial_Client_Step == -1)
                {
                    TutorialMgr.TutorialFinalClientStepLoad();
                }

                // ProcessTutorialStep also runs an Update pass before returning.
                ProcessTutorialStep();

                _eventHandleDelete = true;

                return true;
        }

        return false;
    }

    public void TutorialEventPlay(int scene)
    {
        // Scene requests are ignored after Uninit has cleared the player.
        if (_tutorialEventPlayer != null)
        {
            _tutorialEventPlayer.Play(scene);
        }
    }

    /// <summary>
    /// Per-frame driver. Its order matters: the early returns come first, then queued dungeon and
    /// event effects, then the pending stage and page request, then final-step checks, then the UI
    /// and player updates.
    /// </summary>
    public void Update()
    {
        if (_isPause == true)
        {
            return;
        }

        // Nothing advances while a web request is pending.
        if (Pj1._gameMgr._isRequestWWW == true)
        {
            return;
        }

        // After a request error the background button is hidden and the rest of the frame is
        // skipped.
        if (Pj1._gameMgr._isRequestError == true)
        {
            GetTutorialUi().GetTutorialBgBtn().SetActive(false);
            return;
        }

        // The background button is shown while a scene plays; this method does not hide it when
        // the scene ends.
        if (GetTutorialEventPlayer().IsEnd() == false)
        {
            GetTutorialUi().GetTutorialBgBtn().SetActive(true);
        }

        // Unregistering happens here, outside OnGameEvent, after the handler marked itself done.
        if (_eventHandleDelete == true)
        {
            _eventHandleDelete = false;

            _eventhandle = false;
            Pj1._gameMgr.UnregisterGameEventHandler(this);
        }

        // Waits until a stage, its page and the EpisodePage name are all present before playing
        // scene 2 once.
        if (_secondTutorialPlay == true)
        {
            if ((Pj1._gameMgr._stageMgr != null) &&
                (Pj1._gameMgr._stageMgr._curStage != null) &&
                (Pj1._gameMgr._stageMgr._curStage._curPage != null) &&
                (Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName() == "EpisodePage"))
            {
                _secondTutorialPlay = false;

                TutorialEventPlay(2);
            }
        }

        // Queued story tips and effects wait until the dungeon's cinema player reports it has
        // ended.
        if (Pj1._dungeon != null)
        {
            if (Pj1._dungeon._cinemaPlayer != null)
            {
                if (Pj1._dungeon._cinemaPlayer.IsEnd() == true)
                {
                    // Story開始終了の演出
                    // ストーリー開始演出終了後にチュートリアルの図形表示
                    if (TutorialGlobalData._createStroyTipView != -1)
                    {
                        Pj1._tutorialTipViewUi.CreateTipView((TutorialTipViewUi.TipType)TutorialGlobalData._createStroyTipView);
                        TutorialGlobalData._createStroyTipView = -1;
                    }

                    // ストーリー終了演出終了しストーリー進行可能となったので三角の矢印を表示
                    if (TutorialGlobalData._createStoryTipButton.Count > 0)
                    {
                        // Every queued tip button is created, then the queue is cleared, so each
                        // one shows once.
                        for (int i = 0; i < TutorialGlobalData._createStoryTipButton.Count; i++)
                        {
                            Pj1._tutorialMgr.CreateTip((TutorialTipViewUi.TipType)TutorialGlobalData._createStoryTipButton[i]);
                        }
                        TutorialGlobalData._createStoryTipButton.Clear();
                    }

                    // Dice emphasis needs active dice control. Until then the entries stay queued
                    // and are tried again on a later frame.
                    if ((TutorialGlobalData._createStoryEndDiceFx.Count > 0) && (Pj1._dungeon._dungeonUi != null) && 
                        (Pj1._dungeon._dungeonUi._dgDiceControlAction != null) && (Pj1._dungeon._dungeonUi._dgDiceControlAction.IsDiceActive() == true))
                    {
                        Dictionary<string, float>.Enumerator e = TutorialGlobalData._createStoryEndDiceFx.GetEnumerator();

                        while (e.MoveNext())
                        {
                            TutorialGlobalData.SetEmphasisFx(e.Current.Key, Pj1._dungeon._dungeonUi._dgDiceControlAction._diceBtnGo);
                        }
                        TutorialGlobalData._createStoryEndDiceFx.Clear();
                    }

                    // Shows the card deck and stops its motion, then clears the flag so this
                    // happens once.
                    if (TutorialGlobalData._chapterCardDeckShowAction == true)
                    {
                        Pj1._dungeon._dungeonUi._dgCardDeckAction.ShowCardDeck();                                    
                        Pj1._dungeon._dungeonUi._dgCardDeckAction.SlowStop();    
					
					    TutorialGlobalData._chapterCardDeckShowAction = false;                    
                    }

                    // Card effects need active dice and a card deck that is neither active nor
                    // stopping. Each one plays at offset (240, 0) on the deck's active object,
                    // with the dictionary value as the last argument.
                    if ((TutorialGlobalData._createStoryEndCardFx.Count > 0) && (Pj1._dungeon._dungeonUi != null) &&
                        (Pj1._dungeon._dungeonUi._dgDiceControlAction != null) && (Pj1._dungeon._dungeonUi._dgDiceControlAction.IsDiceActive() == true) &&
                        (Pj1._dungeon._dungeonUi._dgCardDeckAction != null) && (Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() == false) && (Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction() == false))
                    {
                        Dictionary<string, float>.Enumerator e = TutorialGlobalData._createStoryEndCardFx.GetEnumerator();

                        while (e.MoveNext())
                        {
                            Pj1._fxMgr.PlayFx(e.Current.Key, Pj1._dungeon._dungeonUi._dgCardDeckAction._dgCardDeckActiveGo.transform, new Vector3(240, 0), 29, e.Current.Value);
                        }
                        TutorialGlobalData._createStoryEndCardFx.Clear();
                    }

                    // ストーリーの解放時にバトルチュートリアルが入っている場合は表示します
                    if ((TutorialGlobalData._dungeonBattleStartEventScene != -1) &&
                        (Pj1._dungeon._curState.GetStateType()                  == DgState.Type.NodeEvent))
                    {
                        DgNodeEventState eventState = (DgNodeEventState)Pj1._dungeon._curState;
                        if ((eventState._curNodeEvent != null) &&
                            (eventState._curNodeEvent.GetNodeEventType() == "NeBattle"))
                        {
                            TutorialEventPlay(TutorialGlobalData._dungeonBattleStartEventScene);

                            TutorialGlobalData._dungeonBattleStartEventScene = -1;
                        }
                    }
                }
            }
        }

        // Event-driven tips and the auto scene change wait until no event scene is playing.
        if ( _tutorialEventPlayer.IsEnd() == true )
        {
            if (TutorialGlobalData._createTutorialEventTipBtn.Count > 0)
            {
                for (int i = 0; i < TutorialGlobalData._createTutorialEventTipBtn.Count; i++)
                {
                    CreateTip((TutorialTipViewUi.TipType)TutorialGlobalData._createTutorialEventTipBtn[i]);
                }
                TutorialGlobalData._createTutorialEventTipBtn.Clear();
            }

            if (TutorialGlobalData._createTutorialEventTipView != -1)
            {
                Pj1._tutorialTipViewUi.CreateTipView((TutorialTipViewUi.TipType)TutorialGlobalData._createTutorialEventTipView);
                TutorialGlobalData._createTutorialEventTipView = -1;
            }


            if ((TutorialGlobalData._autoChangeEventScene          != -1       ) &&
                (TutorialGlobalData._autoChangeEventSceneStage     != -1       ))
            {
                bool autoSceneChange = true;

                // Scene 22 is valid only while the server step is still 7. Otherwise all three
                // auto-change globals are reset and nothing is scheduled.
                if (TutorialGlobalData._autoChangeEventScene == 22)
                {
                    if (TutorialGlobalData._outGame_Tutorial_Server_Step != 7)
                    {
                        TutorialGlobalData._autoChangeEventSceneStage         = -1;
                        TutorialGlobalData._autoChangeEventSceneStagePageName = string.Empty;
                        TutorialGlobalData._autoChangeEventScene              = -1;

                        autoSceneChange = false;
                    }
                }

                if (autoSceneChange == true)
                {
                    // The queued auto change replaces any pending request, and the page switch is
                    // cleared.
                    _changeStageType           = (BaseStage.Type)TutorialGlobalData._autoChangeEventSceneStage;
                    _startStagePageName        = TutorialGlobalData._autoChangeEventSceneStagePageName;
                    _changeStatePlayEventScene = TutorialGlobalData._autoChangeEventScene;
                    _changeStatePageName       = string.Empty;

                    TutorialGlobalData._autoChangeEventSceneStage         = -1;
                    TutorialGlobalData._autoChangeEventSceneStagePageName = string.Empty;
                    TutorialGlobalData._autoChangeEventScene              = -1;
                }
            }
        }


        // Worked example: client step 1 completed sets Camp, switch to EpisodePage, wait for
        // EpisodePage, and scene 13. On CampMainPage the first pass requests EpisodePage; a later
        // pass that finds EpisodePage current plays 13.
        if ((_changeStageType != BaseStage.Type.Invalid) &&
            (Pj1._gameMgr._stageMgr != null) &&
            (Pj1._gameMgr._stageMgr._curStage != null) && 
            (Pj1._gameMgr._stageMgr._curStage.GetStageType() == _changeStageType))  
        {
            // A stage with no page plays the scene at once and clears the request.
            if (Pj1._gameMgr._stageMgr._curStage._curPage == null ) 
            {
                _changeStageType           = BaseStage.Type.Invalid;
                _startStagePageName        = string.Empty;
                _changeStatePageName       = string.Empty;

                TutorialEventPlay(_changeStatePlayEventScene);
                _changeStatePlayEventScene = -1;
            }
            else
            {
                // The page switch is requested once, because the name is cleared right after.
                if ((_changeStatePageName           != string.Empty    ) &&
                    (Pj1._gameMgr._stageMgr._curStage._curPage != null ) &&
                    (Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName()  != _changeStatePageName))
                {
                    Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage(_changeStatePageName);

                    _changeStatePageName = string.Empty;
                }
                else if (Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName() == _startStagePageName)
                {
                    _changeStageType           = BaseStage.Type.Invalid;
                    _startStagePageName        = string.Empty;
                    _changeStatePageName = string.Empty;

                    TutorialEventPlay(_changeStatePlayEventScene);
                    _changeStatePlayEventScene = -1;
                }
            }
        }

        if (TutorialGlobalData._emphasisReservationScene != -1)
        {
            // The reserved scene value is compared, as a BaseStage.Type, with the current stage,
            // together with the reserved page name.
            if (
                ((TutorialGlobalData._emphasisReservationStageName != string.Empty) &&
                 (Pj1._gameMgr._stageMgr != null) &&
                 (Pj1._gameMgr._stageMgr._curStage != null) &&
                 (Pj1._gameMgr._stageMgr._curStage.GetStageType() == (BaseStage.Type)TutorialGlobalData._emphasisReservationScene) &&
                 (Pj1._gameMgr._stageMgr._curStage._curPage != null) &&
                 (Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName() == TutorialGlobalData._emphasisReservationStageName))
               )
            {
                string emphasisAction = string.Empty;
                GameObject findObject = null;

                if (GetTutorialEventPlayer() != null)
                {
                    // The event player's lookup is tried first; GameObject.Find by name is the
                    // fallback.
                    findObject = GetTutorialEventPlayer().GetObjectType(TutorialGlobalData._emphasisReservationObjectName, out emphasisAction);
                }

                if (findObject == null)
                {
                    findObject = GameObject.Find(TutorialGlobalData._emphasisReservationObjectName);
                }

                if (findObject != null)
                {
                    TutorialGlobalData.SetEmphasisFx(TutorialGlobalData._emphasisReservationFx, findObject);
                }

                // Once stage and page match, the reservation is cleared even if no object was
                // found, so it is never retried.
                TutorialGlobalData._emphasisReservationScene       = -1;
                TutorialGlobalData._emphasisReservationStageName   = string.Empty;
                TutorialGlobalData._emphasisReservationObjectName  = string.Empty;
                TutorialGlobalData._emphasisReservationFx          = string.Empty;
            }
        }

        // Runs every frame but does nothing while the client step is -1 or
        // END_FINAL_TUTORIAL_CLIENT_STEP.
        ProcessFinalTutorialStep();

        _tutorialUi.Update();
        _tutorialEventPlayer.Update();
    }

    //------------------------------------------------//

    void CreateTutorialUi()
    {
        _tutorialUi = new TutorialUi();
        _tutorialUi.Init();
    }

    void DestroyTutorialUi()
    {
        if (_tutorialUi != null)
        {
            _tutorialUi.Uninit();
            _tutorialUi = null;
        }
    }

    /// <summary>
    /// Turns client steps 1 to 5 into a pending request. It picks the completion scene when
    /// CheckFinalTutorialStep is met and the in-progress scene when it is not; steps 6 and above
    /// schedule nothing.
    /// </summary>
    private void ProcessFinalTutorialStep()
    {
        if((TutorialGlobalData._final_Tutorial_Client_Step != -1) && ( TutorialGlobalData._final_Tutorial_Client_Step != TutorialGlobalData.END_FINAL_TUTORIAL_CLIENT_STEP) )
        {
            bool tutorialEnd = CheckFinalTutorialStep();


            if (tutorialEnd == true)
            {
                // チュートリアル終了イベント
                switch (TutorialGlobalData._final_Tutorial_Client_Step)
                {
                    // Example: step 1 with map 1051 cleared sets Camp, switch to EpisodePage, and
                    // scene 13.
                    case 1: 
                        _changeStageType           = BaseStage.Type.Camp;
                        _changeStatePageName       = "EpisodePage";
                        _startStagePageName        = "EpisodePage";
                        _changeStatePlayEventScene = 13;
                        break;

                    case 2:
                        _changeStageType           = BaseStage.Type.Camp;
                        _changeStatePageName       = "EpisodePage";
                        _startStagePageName        = "EpisodePage";
                        _changeStatePlayEventScene = 15;
                        break;

                    case 3:
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 17;
                        break;

                    case 4:
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 19;
                        break;

                    case 5:
                        _changeStageType = BaseStage.Type.Camp;
                        _changeStatePageName = "EpisodePage";
                        _startStagePageName = "EpisodePage";
                        _changeStatePlayEventScene = 21;
                        break;
                }
            }
            else
            {
                // Unmet steps wait on CampMainPage, with no page switch, to play their in-progress
                // scene.
                switch (TutorialGlobalData._final_Tutorial_Client_Step)
                {
                    case 1: 
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 121;

                        break;

                    case 2:
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 14;
                        break;

                    case 3:
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 16;
                        break;

                    case 4:
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 18;
                        break;

                    case 5:
                        _changeStageType       = BaseStage.Type.Camp;
                        _startStagePageName    = "CampMainPage";
                        _changeStatePlayEventScene = 20;
                        break;
                }
            }

            // Only the in-memory step is reset, so this runs once; the saved value is unchanged
            // until a later load.
            TutorialGlobalData._final_Tutorial_Client_Step = -1;
        }
    }
    //------------------------------------------------//

    void ProcessTutorialStep()
    {
        // Maps the server step to a stage change plus a pending scene. Values other than 0 to 7
        // and kTutorislServerStepEnd change nothing.
        switch (TutorialGlobalData._outGame_Tutorial_Server_Step)
        {
            case  0:
                    Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");

                    _changeStageType           = BaseStage.Type.Camp;
                    _startStagePageName        = "EpisodePage";
                    _changeStatePlayEventScene = 3;
                    break;
            case  1:
                    Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");
            
                    _changeStageType           = BaseStage.Type.Camp;
                    _startStagePageName        = "CampMainPage";
                    _changeStatePlayEventScene = 4;
                    break;
            case  2:
                    Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                    _changeStageType           = BaseStage.Type.Camp;
                    _startStagePageName        = "CampMainPage";
                    _changeStatePlayEventScene = 5;
                    break;
            case  3:
                    // Steps 3 and 4 pick different scenes depending on whether the last cleared
                    // map is 1031.
                    if (MapUtil.lastClearMapId == "1031")
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");

                        _changeStageType           = BaseStage.Type.Camp;
                        _startStagePageName        = "EpisodePage";
                        _changeStatePlayEventScene = 9;
                    }
                    else
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        _changeStageType           = BaseStage.Type.Camp;
                        _startStagePageName        = "CampMainPage";
                        _changeStatePlayEventScene = 8;
                    }
                    break;
            case  4:
                    if (MapUtil.lastClearMapId == "1031")
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        _changeStageType = BaseStage.Type.Camp;
                        _startStagePageName = "CampMainPage";
                        _changeStatePlayEventScene = 101;
                    }
                    else
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        _changeStageType = BaseStage.Type.Camp;
                        _startStagePageName = "CampMainPage";
                        _changeStatePlayEventScene = 10;
                    }
                    break;
            case  5:
                    // Step 5 depends on the client step saved in OptionConfig being 0.
                    if (OptionConfig.GetTutorialStep() == 0)
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        _changeStageType           = BaseStage.Type.Camp;
                        _startStagePageName        = "CampMainPage";
                        _changeStatePlayEventScene = 12;
                    }
                    else
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");

                        _changeStageType           = BaseStage.Type.Camp;
                        _startStagePageName        = "EpisodePage";
                        _changeStatePlayEventScene = 11;
                    }
                    break;
            case  6:
                    Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                    _changeStageType           = BaseStage.Type.Camp;
                    _startStagePageName        = "CampMainPage";
                    _changeStatePlayEventScene = 120;    // 魔力強奪を表示します
                    break;

            case  7:
                    // Step 7 reloads the saved client step before deciding between the scene 22
                    // unlock and the final-step processing.
                    TutorialMgr.TutorialFinalClientStepLoad();

                    if ((TutorialGlobalData._final_Tutorial_Client_Step >= 6) && (GameData._userData._level >= 25))
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        _changeStageType = BaseStage.Type.Camp;
                        _startStagePageName = "CampMainPage";
                        _changeStatePlayEventScene = 22;    // フリーバトルを解放しました。
                    }
                    else
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        // Values below 1, such as -1, are raised to 1 so ProcessFinalTutorialStep
                        // acts on them.
                        if (TutorialGlobalData._final_Tutorial_Client_Step < 1)
                        {
                            TutorialGlobalData._final_Tutorial_Client_Step = 1;
                        }

                        ProcessFinalTutorialStep();
                    }
                    break;

            default:

                    // Reaching the server end step marks the client step finished and saves it, so
                    // later init calls see both end values.
                    if (TutorialGlobalData._outGame_Tutorial_Server_Step == TutorialGlobalData.kTutorislServerStepEnd)
                    {
                        Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");

                        TutorialGlobalData._final_Tutorial_Client_Step = TutorialGlobalData.END_FINAL_TUTORIAL_CLIENT_STEP;
                        TutorialMgr.TutorialFinalClientStepSave();
                    }
                    break;
        }

        // Runs a full Update pass at once, which may play the scene right away if the stage and
        // page already match. It returns early if paused or a request is pending.
        Update();
    }

    /// <summary>
    /// Tests whether the current client step's goal is met by comparing the last cleared map id as
    /// an integer or the player level.
    /// </summary>
    bool CheckFinalTutorialStep()
    {
        switch (TutorialGlobalData._final_Tutorial_Client_Step)
        {
            // 一のリングを最後まで進めたらOK
            case 1:
                // For example, "1051" gives 1051 and passes, while "1041" fails. A non-numeric id
                // throws in Convert.ToInt32.
                int id = Convert.ToInt32(MapUtil.lastClearMapId);
                if (id >= 1051) 
                {
                    return true; 
                }
                break;

            // 二のリングまでフリーバトルが走ったらOK
            case 2:
            case 3:
                int id2 = Convert.ToInt32(MapUtil.lastClearMapId);
                if (id2 >= 1061)
                {
                    return true;
                }
                break;

            // 三のリングまで戦ったらOK
            case 4:
                
                int id3 = Convert.ToInt32(MapUtil.lastClearMapId);
                if (id3 >= 2011)
                {
                    return true;
                }

                break;
                
            // リングが２５に到達
            case 5:
            case 6:
                if (GameData._userData._level >= 25)
                {
                    return true;
                }
                break;

            // リングを２５に到達後完了
            case 7:
                    // Step 7 has a side effect: it saves step 8 and resets the in-memory step to
                    // -1, and it still returns false.
                    TutorialGlobalData._final_Tutorial_Client_Step = 8;
                    TutorialMgr.TutorialFinalClientStepSave();

                    TutorialGlobalData._final_Tutorial_Client_Step = -1;

                    break;
        }

        return false;
    }

    /// <summary>
    /// Uses the same checks as CheckFinalTutorialStep but changes nothing; step 7 returns true
    /// instead of saving step 8.
    /// </summary>
    public bool PublicCheckFinalTutorialStep()
    {
        switch (TutorialGlobalData._final_Tutorial_Client_Step)
        {
            // 一のリングを最後まで進めたらOK
            case 1:
                int id = Convert.ToInt32(MapUtil.lastClearMapId);
                if (id >= 1051)
                {
                    return true;
                }
                break;

            // 二のリングまでフリーバトルが走ったらOK
            case 2:
            case 3:
                int id2 = Convert.ToInt32(MapUtil.lastClearMapId);
                if (id2 >= 1061)
                {
                    return true;
                }
                break;

            // 三のリングまで戦ったらOK
            case 4:

                int id3 = Convert.ToInt32(MapUtil.lastClearMapId);
                if (id3 >= 2011)
                {
                    return true;
                }

                break;

            // リングが２５に到達
            case 5:
            case 6:
                if (GameData._userData._level >= 25)
                {
                    return true;
                }
                break;

            // リングを２５に到達後完了
            case 7:
                return true;
        }

        return false;
    }
}
