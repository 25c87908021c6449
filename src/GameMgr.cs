/*
 * A single MonoBehaviour drives the client's lifecycle. Awake attaches and starts platform
 * plugins. Start registers this instance in Pj1, builds the two-way layer maps and, unless an
 * object named Intro is present, launches the Init coroutine, which loads tables and shared UI one
 * step per frame while raising _initvalue from 0 to 1. Once _isInit is set, Update ticks every
 * subsystem, fires per-second game events and runs the battle test loops, while clicks and game
 * events fan out from keyed handler tables through fixed-size snapshot arrays. RequestWww sends
 * the protocol held in Pj1, routes the XML reply by its root type attribute and handles error
 * results with popups; hero model pooling and keyed fx callback sequences are also kept here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using UnityEngine;
using Spine;
using GooglePlayGames;
// using AssemblyCSharp;
using VELSABEX;

/// <summary>
/// Start stores this instance in Pj1._gameMgr, and code that reaches the manager through Pj1
/// depends on that assignment; the DoNothing run type returns before it happens.
/// </summary>
public class GameMgr : MonoBehaviour
{
    /// <summary>
    /// Receives the clicked UI object. Handlers are stored under a caller-chosen key by
    /// RegisterUiBtnOnClickHandler and are invoked from OnClick after the current stage has handled
    /// the click.
    /// </summary>
    public delegate void UiBtnOnClickHandler(GameObject uiObj);
    /// <summary>
    /// OnGameEvent ignores the bool returned by these handlers, so every registered handler runs
    /// for every event whatever the others return.
    /// </summary>
    public delegate bool GameEventHandler(Pj1.GameEvent gameEvent, object eventData);
    /// <summary>
    /// Callback taking one untyped parameter; in this class it appears only as the type of
    /// Old_TimeCbData._cb.
    /// </summary>
    public delegate void TimeCb(object param);

    /// <summary>
    /// Capacity of both snapshot arrays. OnGameEvent stops copying at this count, so with 1030 game
    /// event handlers only the first 1024 in dictionary order are called for that event.
    /// </summary>
    private const int kMaxHandlerCnt = 1024;

    public bool _igaworksUnityPluginAOSInit;

    /// <summary>
    /// Latches after the first exception caught in Update, so one failure produces one report and
    /// one popup; it is cleared only by Error_MoveToIntro.
    /// </summary>
    private bool _errorReport;

    /// <summary>
    /// Bundles a callback, the time it is meant to fire and the parameter it receives; nothing in
    /// this class creates or reads one.
    /// </summary>
    public class Old_TimeCbData
    {
        /// <summary>
        /// Callback to invoke.
        /// </summary>
        public TimeCb _cb;
        /// <summary>
        /// Time value at which the callback is meant to run.
        /// </summary>
        public float _targetTime;
        /// <summary>
        /// Value passed to _cb.
        /// </summary>
        public object _cbParam;
    }

    /// <summary>
    /// Selects the startup path: DoNothing makes Start return early, CinemaPlay and the two
    /// BattleTest values replace StageMgr creation in Init, and any value other than Online lets
    /// Update run the battle test loops.
    /// </summary>
    public enum RunType
    {
        Online,
        Offline,                // Offline Mode(Local에서 Stage 플레이 하도록 함).
        DungeonTest,            // Dungeon Test.
        DoNothing,              // Test 할때 Protocol 코드등이 실행되서 문제가 되는 경우.
        CinemaPlay,             // 연출 Play.
        BattleTest_ManualPlay,      // Battle Manual Play(Input Option Xml을 이용한 battle test.).
        BattleTest_SimResultPlay,   // Battle Sim Result Play(Battle Sim Result output.xml을 이용하여 전투 플레이해보는 것).
    };
    // UI layers (UiUtil.LayerName) some pages are added on: pages on UI_1_0 like the others, the option popups above them.
    public enum Page { Dev = (int)UiUtil.LayerName.UI_1_0 }
    /// <summary>
    /// The values equal UiUtil layer numbers, so casting a member to int yields the layer the page
    /// is placed on.
    /// </summary>
    public enum UiPage { Option = (int)UiUtil.LayerName.UI_4_0, CouponPopup = (int)UiUtil.LayerName.UI_5_0 }

    /// <summary>
    /// Public, so it is set on the component; Start, Init, Update and LateUpdate all branch on it.
    /// </summary>
    public RunType _runType;
    /// <summary>
    /// True from the start of RequestWww until its last line; RetryRequestWww sets it again before
    /// resending the request.
    /// </summary>
    public bool _isRequestWWW;

    /// <summary>
    /// Set when the retry path of RequestWww shows its final popup; RetryRequestWww clears it
    /// before resending.
    /// </summary>
    public bool _isRequestError;
    public bool _appQuit;

    /// <summary>
    /// Created partway through Init, after the common UI pages exist; until then it is null, so
    /// PopHeroModel, GiveBackHeroModel and the unload methods would throw if called earlier.
    /// </summary>
    public GameObjPool _heroModelPool;

    /// <summary>
    /// Map id and scene number used only in RunType.CinemaPlay, where Init passes them to
    /// CinemaPlayer.Play.
    /// </summary>
    public int _cinemaPlayMapId = 1010;
    public int _cinemaPlaySceneNo = 1;

    public GameObject _backGroundPage;
    /// <summary>
    /// Created at the end of Init for every run type except CinemaPlay and the two BattleTest
    /// types, so it stays null in those modes and every use below checks it first.
    /// </summary>
    public StageMgr _stageMgr;
    /// <summary>
    /// One handler per key: RegisterUiBtnOnClickHandler keeps the first handler stored under a key
    /// and ignores later ones for that key.
    /// </summary>
    private Dictionary<object, UiBtnOnClickHandler> _uiBtnOnClickHandlerTable = new Dictionary<object, UiBtnOnClickHandler>();
    /// <summary>
    /// Collects handlers unregistered while OnClick is dispatching, so they are skipped for the
    /// rest of that same click; OnClick clears it before and after dispatch.
    /// </summary>
    private Dictionary<object, UiBtnOnClickHandler> _uiBtnOnClickHandlerDeleteTable = new Dictionary<object, UiBtnOnClickHandler>();
    /// <summary>
    /// OnClick copies the table's handlers into this array before calling any of them, so handlers
    /// can register or unregister during a click without changing the dictionary being enumerated.
    /// </summary>
    private UiBtnOnClickHandler[] _uiBtnOnClickHandlerArray = new UiBtnOnClickHandler[kMaxHandlerCnt];
    /// <summary>
    /// Keyed game event handlers; registering under an existing key replaces the old handler.
    /// </summary>
    private Dictionary<object, GameEventHandler> _gameEventHandlerTable = new Dictionary<object, GameEventHandler>();
    /// <summary>
    /// Snapshot array filled by OnGameEvent before invoking handlers, for the same reason as the
    /// click array.
    /// </summary>
    private GameEventHandler[] _gameEventHandlerArray = new GameEventHandler[kMaxHandlerCnt];
    /// <summary>
    /// Created and initialized near the end of Init.
    /// </summary>
    private DevPage _devPage;

    private RoutineCheckModule _routineCheck;
    /// <summary>
    /// Assigned on the component; entries may be null and are skipped by CreateThreadSkeleton and
    /// FindDataAsset.
    /// </summary>
    public SkeletonDataAsset[] skeletonDataAsset;

    /// <summary>
    /// Whole seconds of Time.time last seen; a change fires AnimationTimeSecPass.
    /// </summary>
    private int _animationTimeSec;
    /// <summary>
    /// UTC unix seconds last seen; a change fires UnixTimeSecPass.
    /// </summary>
    private long _unixTimeSec;

    /// <summary>
    /// Set only as the final statement of Init; until then Update runs the resume panel and nothing
    /// else.
    /// </summary>
    private bool _isInit;
    /// <summary>
    /// Init progress in fixed stages from 0 to 1, readable through GetInitValue.
    /// </summary>
    private float _initvalue;

    /// <summary>
    /// Root transform cached by AdjustOrthographicSize; LateUpdate keeps its scale equal to
    /// _screenRateValue.
    /// </summary>
    private Transform _rootTr;

    /// <summary>
    /// Root scale captured right after the orthographic adjustment; LateUpdate writes it back
    /// whenever the root's scale drifts from it.
    /// </summary>
    private Vector3 _screenRateValue = Vector3.one;
    /// <summary>
    /// Size returned by Util.AdjustOrthographicSize for the cameras under this object's parent.
    /// </summary>
    public float _cameraOthographicSize = 1.0f;

    /// <summary>
    /// Lets at most one click through per frame: OnClick sets it and Update clears it at the start
    /// of the next frame.
    /// </summary>
    private bool _buttonClick;

    /// <summary>
    /// -1 means not yet fetched; OnGameEvent fetches it on the first UnixTimeSecPass and keeps it
    /// afterwards.
    /// </summary>
    private int _htCoreVersion = -1;

    /// <summary>
    /// Per key, the index of the next FxCallBack that PlayFxCallback will run; keys are added and
    /// removed together with callBackList.
    /// </summary>
    private Dictionary<string, int> loopIndex = new Dictionary<string, int>();
    /// <summary>
    /// Per key, the ordered callbacks played one after another by PlayFxCallback.
    /// </summary>
    private Dictionary<string, List<FxCallBack>> callBackList = new Dictionary<string, List<FxCallBack>>();

    /// <summary>
    /// Static, so it is shared by all instances: the orthographic adjustment in Update runs once
    /// even if another GameMgr is created later.
    /// </summary>
    private static bool _orthographicSizeAdjusted = false;
    private static long _temp_appDisableTime = 0L;

    public static Dictionary<object, UiBtnOnClickHandler> tempUnregOnClick = new Dictionary<object, UiBtnOnClickHandler>();
    public static Dictionary<object, UiBtnOnClickHandler> tempStackOnClick = new Dictionary<object, UiBtnOnClickHandler>();

    /// <summary>
    /// Root scale captured by the last AdjustOrthographicSize call; Vector3.one before that.
    /// </summary>
    public Vector3 GetScreenRateVector()
    {
        return _screenRateValue;
    }

    public bool IsInit()
    {
        return _isInit;
    }

    /// <summary>
    /// Progress of Init from 0 to 1 for callers that poll it during loading.
    /// </summary>
    public float GetInitValue()
    {
        return _initvalue;
    }

    /// <summary>
    /// Depth-first recursion that activates the transform and every descendant, one call per node,
    /// so recursion depth equals hierarchy depth.
    /// </summary>
    private static void SetActiveAll(Transform tr)
    {
        tr.gameObject.SetActive(true);

        for (int i = 0; i < tr.childCount; i++)
        {
            Transform child = tr.GetChild(i);
            SetActiveAll(child);
        }
    }

    /// <summary>
    /// Shuts subsystems down when this object is destroyed. The tutorial manager is null-checked
    /// because PopupMsg_MoveToIntro can set it to null, and the chat manager is nulled so any later
    /// Update or LateUpdate call skips it.
    /// </summary>
    void OnDestroy()
    {
        MostFrontTouchPanelForResume.Uninit();
        MostFrontTouchPanelForSkip.Uninit();

        Pj1._fullCinemaMgr.Uninit();
        Pj1._loadingWindow.Uninit();
        Pj1._soundMgr.Uninit();
        Pj1._fxMgr.Uninit();
        Pj1._dailyQuestMgr.Uninit();
        Pj1._tutorialTipViewUi.Uninit();
        Pj1._optionPopupPage.Uninit();

        if (Pj1._tutorialMgr != null)
        {
            Pj1._tutorialMgr.Uninit();
        }

        Pj1._chatMgr.Uninit();
        Pj1._chatMgr = null;

        // 모든 Asset들 해제(Chapter마다 사용되던 Atlas등을 해제 시키려면 언로드를 시켜야 한다).
        ResourcesBundle.UnloadUnusedAssets();
    }

    /// <summary>
    /// Attaches platform plugin components and starts them; any SystemException is reported and
    /// swallowed, so Start still runs after a plugin failure.
    /// </summary>
    void Awake()
    {
        try
        {
            // On iPhone the plugin components are added to this GameObject first, then the core is
            // started and callbacks are routed here.
            if (BuildConfig._platform == BuildConfig.Platform.iPhone)
            {
                // AdBrix.
                gameObject.AddComponent<AdBrixPluginIOS>();

                // Core
                gameObject.AddComponent<IgaworksCorePluginIOS>();
                gameObject.AddComponent<IgaworksCommercePluginIOS>();
                gameObject.AddComponent<IgaworksCouponPluginIOS>();
                gameObject.AddComponent<IgaworksNanooPluginIOS>();
                gameObject.AddComponent<LiveOpsPluginIOS>();

                IgaworksCorePluginIOS.IgaworksCoreWithAppKey(
                    "YOUR_APPSTORE_ID",// Appstore ID
                    "YOUR_IGAWORKS_APP_KEY",// AppKey
                    false
                    );

                // Passes this GameObject's name as the callback target, so the callback components
                // added above must stay on this object.
                IgaworksCorePluginIOS.SetCallbackHandler(gameObject.name);

                // Same callback target for the live-ops component.
                LiveOpsPluginIOS.LiveOpsSetCallbackHandler(gameObject.name);
            }
            else if (BuildConfig._platform == BuildConfig.Platform.Android)
            {
                // On Android the plugin is initialized before the application start call.
                IgaworksUnityPluginAOS.InitPlugin();
                IgaworksUnityPluginAOS.Common.startApplication();
            }
        }
        catch (SystemException e)
        {
            // ErrorReport.
            ErrorReport.SendErrorReportBugSnap(e, false);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Any SystemException in setup is reported and swallowed, which leaves _isInit false, so
        // Update stays idle.
        try
        {
            // 백그라운드로 내려갔다가 돌아올 떄 SleepTimeout을 다시 설정해 준다
            // (Android, iOS 모두 백그라운드로 내려가면 다시 기존 값으로 설정됨)
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Restore.
            Util.RestorePlayTimeScale();

            // Test나 Editor에서 플레이 할때 RunType.DoNothing가 되도록 설정해 둔다
            // GC에서 정리하기 때문에 deactive해서 꺼둔다
            if (_runType == RunType.DoNothing)
            {
                // Returning here leaves Pj1._gameMgr unset and never starts Init, so unless
                // StartInit is called from outside, Update only runs the resume panel.
                return;
            }

            Transform rootTr = transform.root;

            // Registers this instance globally before any layer setup, so other code can reach it
            // during Init.
            Pj1._gameMgr = this;

            // Seeded with the current values so the first Update fires the second-tick events only
            // after a second actually changes.
            _animationTimeSec = (int)Time.time;
            _unixTimeSec = Util.GetUnixTimestampUtcNow(true);

            // UI Layer.
            Util.Assert(Pj1._layerIdxToUnityLayerNoDict.ContainsKey((int)Pj1.LayerIdx.Ui) == false, "");
            // Maps the UI layer index to the main camera's layer. Dictionary.Add throws on a
            // duplicate key, so a second Start on the shared dictionary would throw and be
            // reported.
            Pj1._layerIdxToUnityLayerNoDict.Add((int)Pj1.LayerIdx.Ui, Camera.main.gameObject.layer);

            Util.Assert(Pj1._layerIdxToUnityLayerNoDict.ContainsKey((int)Pj1.LayerIdx.Modal) == false, "");
            // Requires an object named Camera_Popup; if Find returns null, reading its layer
            // throws and the rest of Start is skipped.
            Pj1._layerIdxToUnityLayerNoDict.Add((int)Pj1.LayerIdx.Modal, GameObject.Find("Camera_Popup").layer);

            // 3D Layer.
            for (int i = 0; i < 7; i++)
            {
                // For each group i from 0 to 6, probes Camera_i_0, Camera_i_1 and so on, stopping
                // at the first missing name; with Camera_2_0 and Camera_2_1 present and Camera_2_2
                // absent, group 2 contributes two cameras and stops at j = 2.
                for (int j = 0; ; j++)
                {
                    GameObject go = GameObject.Find(string.Format("Camera_{0}_{1}", i, j));
                    if (go != null)
                    {
                        // Each 3D camera's layer is added as both key and value, so these entries
                        // are keyed by raw layer numbers in the same dictionary that holds the
                        // LayerIdx keys.
                        int unityLayerNo = go.layer;
                        // Two 3D cameras on the same layer, or a layer equal to a LayerIdx key
                        // already present, would fail here and make Add throw.
                        Util.Assert(Pj1._layerIdxToUnityLayerNoDict.ContainsKey(unityLayerNo) == false, "");
                        Pj1._layerIdxToUnityLayerNoDict.Add(unityLayerNo, unityLayerNo);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // 연출 또는 SimResult같이 카메라 이동이 많은 팩에서는 UI 타입에 놓인 객체라고 해도
            // 모든 카메라 앵글에서 촬영 가능해야 하므로, 모든 3D타입 카메라 레이어에 UI 객체를 UILayout 같은 것으로 띄우지 않고 놔둔다.
            foreach (int i in Pj1._layerIdxToUnityLayerNoDict.Keys)
            {
                // Builds the reverse map from Unity layer number to layer index; this requires
                // every value in the forward map to be distinct.
                int unityLayerNo = (int)Pj1._layerIdxToUnityLayerNoDict[i];
                Util.Assert(Pj1._unityLayerNoToLayerIdxDict.ContainsKey(unityLayerNo) == false, "");
                Pj1._unityLayerNoToLayerIdxDict.Add(unityLayerNo, i);
            }

            // With an Intro object in the scene, Init is not started here.
            if (GameObject.Find("Intro") == null)
            {
                StartInit();
            }
        }
        catch (SystemException e)
        {
            // ErrorReport.
            ErrorReport.SendErrorReportBugSnap(e, false);
        }
    }

    /// <summary>
    /// Handles the app going to the background or returning. On pause it schedules local pushes,
    /// ends the Android session and resets cinema or arms the resume panel. On resume it clears
    /// notifications, restarts sessions, checks Play Games authentication, requests event info and
    /// starts a version check, swallowing any exception.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            NotificationManager.Instance.SetLocalPushNotification();
            
            if (BuildConfig._platform == BuildConfig.Platform.Android)
            {
                IgaworksUnityPluginAOS.Common.endSession();
            }

            // A running full cinema is reset and takes precedence; the resume touch panel is armed
            // only when no cinema is active and a dungeon exists or a battle sequence is active.
            if ((Pj1._fullCinemaMgr != null) && Pj1._fullCinemaMgr.IsActive())
            {
                Pj1._fullCinemaMgr.Reset();
            }
            else if ((Pj1._dungeon != null) || ((Pj1._battlePlayer != null) && Pj1._battlePlayer.IsActiveBattleSeq()))
            {
                MostFrontTouchPanelForResume.On();
            }
        }
        else
        {
            NotificationManager.Instance.Clear();
            
            try
            {
                if (BuildConfig._platform == BuildConfig.Platform.Android)
                {
                    IgaworksUnityPluginAOS.Common.startSession();
                    IgaworksUnityPluginAOS.LiveOps.resume();
                }
                
                // If the login flag is still set but Play Games no longer reports an authenticated
                // user, the flag is cleared so later code sees a logged-out state.
                if (GoogleLogin._isLogined)
                {
                    if (!PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        GoogleLogin._isLogined = false;
                    }
                }
                
                ForegroundMgr.Instance.RequestEventInfo();

                // A version check runs on every resume; its failure popup can restart it through
                // RetryVersionCheckPopup.
                StartCoroutine(ApplicationOnVersionCheck());
            }

            catch { }
        }
    }

    /// <summary>
    /// Downloads version.gvs from the CDN and compares each entry whose devicetype is "AD" against
    /// the running version. A download error shows a retry popup, and an outdated build shows the
    /// update popup whose callback opens the store and quits.
    /// </summary>
    IEnumerator ApplicationOnVersionCheck()
    {
        string sendUrl = string.Format("{0}/version.gvs", ServerIP._cdnAddress);
        WWW www = new WWW(sendUrl);

        // Yielding the WWW waits until the download completes, so the isDone loop below normally
        // exits at once.
        yield return www;

        if (www.error != null)
        {
            // The popup's callback is RetryVersionCheckPopup, which starts this coroutine again.
            CommonUi._basicMsgBox.Activate(RetryVersionCheckPopup, (int)InGameString.Xml.message_index.error, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

            yield return null;

            yield break;
        }

        while (!www.isDone)
        {
            yield return null;
        }

        if (www.error != null)
        {
            CommonUi._basicMsgBox.Activate(RetryVersionCheckPopup, (int)InGameString.Xml.message_index.error, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

            yield return null;

            yield break;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities.
        xmlDoc.XmlResolver = null;
        // Trimming removes leading whitespace, which LoadXml rejects when the text begins with an
        // XML declaration.
        xmlDoc.LoadXml(www.text.Trim());
        www.Dispose();

        XmlNode versionNode = xmlDoc.DocumentElement;
        // Only direct children of the root named type are examined, in document order.
        XmlNodeList typeList = versionNode.SelectNodes("type");
        for (int i = 0; i < typeList.Count; ++i)
        {
            // A type element without a devicetype attribute makes this line throw, which ends the
            // coroutine.
            string deviceType = typeList[i].Attributes["devicetype"].Value;
            if (deviceType == "AD")
            {
                string kind = typeList[i].Attributes["kind"].Value;
                string version = typeList[i].Attributes["version"].Value;
                
                // Only the values -1 and 1 are acted on below; any other result leads to no popup
                // and no match, unless the version string is the special case under service.
                int resultVersion = Version.compareVersion(version);
                // When the current view version is "1.0.0", a service entry never triggers the
                // update popup and a review entry always counts as a match.
                bool isReviewForciblyVersionForPurchaseTest = Version.GetCurViewVersion() == "1.0.0"; // 구글 계정 테스트 플레이 버전 심사일 경우 강제로 신버전 취급.

                // A match stops the scan, so only entries before the first match can raise an
                // update popup, and each failing entry raises its own.
                bool someVersion = false; // 해당 버전을 찾았을 시 break
                switch (kind)
                {
                    case "service":
                        // For a service entry with result -1 the update popup opens and the scan
                        // continues; result 1 is a match.
                        if (resultVersion == -1 && isReviewForciblyVersionForPurchaseTest == false)
                        {
                            CommonUi._basicMsgBox.Activate(VersionPopup, (int)InGameString.Xml.message_index.need_up_version, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                        }
                        else if (resultVersion == 1)
                        {
                            someVersion = true;
                        }
                        else if (version == "1.0.27") // 구일본 버전 (현공앞에는 있음)
                        {
                            someVersion = true;
                        }
                        
                        break;
                        
                    case "review":
                        // Review entries apply only to builds without test featuring; a matching
                        // or forced build ends the scan and any other result opens the update
                        // popup.
                        if (BuildConfig._isTestFeaturing == false)
                        {
                            if (resultVersion == 1 || isReviewForciblyVersionForPurchaseTest)
                            {
                                someVersion = true;
                            }
                            else
                            {
                                CommonUi._basicMsgBox.Activate(VersionPopup, (int)InGameString.Xml.message_index.need_up_version, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                            }
                        }
                        
                        break;

                    case "featuring_review":
                        // Featuring review entries apply only to test featuring builds and need
                        // result 1 to match.
                        if (BuildConfig._isTestFeaturing)
                        {
                            if (resultVersion == 1)
                            {
                                someVersion = true;
                            }
                            else
                            {
                                CommonUi._basicMsgBox.Activate(VersionPopup, (int)InGameString.Xml.message_index.need_up_version, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                            }
                        }

                        break;
                }
                
                if (someVersion)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Retry callback for the version check popup; it restarts the check whichever button was
    /// pressed.
    /// </summary>
    public void RetryVersionCheckPopup(BasicMsgBox.Button button, object customData01, object customData02)
    {
        StartCoroutine(ApplicationOnVersionCheck());
    }

    /// <summary>
    /// Fits all cameras under this object's parent to the screen through
    /// Util.AdjustOrthographicSize, keeping the returned size and the resulting root scale. It
    /// requires a parent transform, and Update calls it once after Init.
    /// </summary>
    public void AdjustOrthographicSize()
    {
        _rootTr = Util.GetRoot().transform;
        _cameraOthographicSize = Util.AdjustOrthographicSize(transform.parent.gameObject.GetComponentsInChildren<Camera>(), _rootTr, false);
        _screenRateValue = _rootTr.localScale;
    }

    /// <summary>
    /// Public entry to the staged loading coroutine, for when Start skips it.
    /// </summary>
    public void StartInit()
    {
        StartCoroutine(Init());
    }

    /// <summary>
    /// Runs on the main thread from Init, which waits for it to finish. Each non-null
    /// asset's skeleton data is built ahead of first use.
    /// </summary>
    private void CreateThreadSkeleton()
    {
        for (int i = 0; i < skeletonDataAsset.Length; i++)
        {
            if (skeletonDataAsset[i] != null)
            {
                skeletonDataAsset[i].GetSkeletonData(false);
            }
        }
    }

    /// <summary>
    /// Loads tables, shared UI and managers one step per frame: after each step _initvalue rises
    /// and the coroutine yields, so progress moves in fixed stages such as 0.2 after db_skill.
    /// Order matters: text, hero and skill tables load before tables that use them, and the hero
    /// pool is made after the common UI. The last step sets _isInit, which enables Update.
    /// </summary>
    IEnumerator Init()
    {
        _initvalue = 0;
        yield return null;

        // Sound is initialized only when it has no factory yet, so running Init again keeps the
        // existing sound setup.
        if (Pj1._soundMgr._soundFactory == null)
        {
            Pj1._soundMgr.Init();
        }

        _initvalue = 0.01f;
        yield return null;

        Pj1._fullCinemaMgr.Init();

        GameData.Init();
        _initvalue = 0.1f;
        yield return null;

        // Base tables load and resource preloading runs before any custom table.
        TableData.LoadTables();
        ResourcesBundle.PreLoading();
        _initvalue = 0.125f;
        yield return null;

        // 텍스트 먼저 로드.
        TableData.LoadCustomTable("db_text_ui", false);
        _initvalue = 0.15f;
        yield return null;

        // 영웅 테이블 먼저 로드(기타 테이블에서 참조하기 때문).
        TableData.LoadCustomTable("db_hero", false);
        TableData.LoadCustomTable("db_hero_skin", false); // 영웅 Skin Db(db_hero_skin).
        _initvalue = 0.175f;
        yield return null;

        // 스킬 테이블 먼저 로드(기타 테이블에서 참조하기 때문).
        TableData.LoadCustomTable("db_skill", false);
        _initvalue = 0.2f;
        yield return null;

        TableData.LoadCustomTable("db_dispatch", false);
        _initvalue = 0.225f;
        yield return null;
        TableData.LoadCustomTable("db_book", false);
        _initvalue = 0.25f;
        yield return null;
        TableData.LoadCustomTable("db_marker", false);
        _initvalue = 0.275f;
        yield return null;
        TableData.LoadCustomTable("db_gold", false);
        TableData.LoadCustomTable("db_advanced_arena", false); // 승급전 보상 골드 Db(db_advanced_arena).
        _initvalue = 0.28f;
        yield return null;
        TableData.LoadCustomTable("db_product", false);
        _initvalue = 0.3f;
        yield return null;
        TableData.LoadCustomTable("db_itemBase", false);
        _initvalue = 0.325f;
        yield return null;
        TableData.LoadCustomTable("db_itemUpgrade", false);
        _initvalue = 0.35f;
        yield return null;
        TableData.LoadCustomTable("db_cherry", false);
        _initvalue = 0.375f;
        yield return null;
        TableData.LoadCustomTable("db_specialties", false);
        _initvalue = 0.4f;
        yield return null;

        TableData.LoadCustomTable("db_dailyQuest", false);
        _initvalue = 0.425f;
        yield return null;
        TableData.LoadCustomTable("db_popupString", false);
        _initvalue = 0.45f;
        yield return null;

        TableData.LoadCustomTable("db_loading", false);

        _initvalue = 0.475f;
        yield return null;

        TableData.LoadCustomTable("db_marker_price", false);

        _initvalue = 0.5f;
        yield return null;

        TableData.LoadCustomTable("db_wanted", false);

        _initvalue = 0.525f;
        yield return null;

        TableData.LoadCustomTable("db_npc", false);

        _initvalue = 0.55f;
        yield return null;

        TableData.LoadCustomTable("db_text_chapter_title", false);

        _initvalue = 0.575f;
        yield return null;

        TableData.LoadCustomTable("db_help", false);

        _initvalue = 0.6f;
        yield return null;

        TableData.LoadCustomTable("db_tactical_card", false);

        _initvalue = 0.625f;
        yield return null;

        TableData.LoadCustomTable("db_book_hero_collection", false);

        _initvalue = 0.65f;
        yield return null;

        TableData.LoadCustomTable("db_book_hero_collection_info", false);

        _initvalue = 0.675f;
        yield return null;

        TableData.LoadCustomTable("db_msg_title", false);
        _initvalue = 0.69f;
        yield return null;

        TableData.LoadCustomTable("db_notification", false);
        // Forces a full garbage collection after the last table load and before the UI pages are
        // built.
        System.GC.Collect();

        _initvalue = 0.7f;
        yield return null;

        Hangul.Init();
        _initvalue = 0.725f;
        yield return null;

        XmlRes.Init();
        // Progress is set to the same 0.725 as the step before, so the bar does not move for this
        // step.
        _initvalue = 0.725f;
        yield return null;

        // The common UI page is created, initialized and only then activated.
        CommonUi._commonGo = Util.AddUiPage("UiPage/UI_Common", true, true, true, true);
        CommonUi.Init();
        CommonUi._commonGo.SetActive(true);

        CommonUi._frameUi = Util.AddUiPage("UiPage/UI_Frame", true, true, true, true);
        CommonUi._frameUi.SetActive(true);

        // The debug info label on the frame page is emptied and hidden.
        CommonUi._frameUi.transform.Find("Anchor/Label_DebugInfo").GetComponent<UILabel>().text = string.Empty;
        CommonUi._frameUi.transform.Find("Anchor/Label_DebugInfo").gameObject.SetActive(false);

        _initvalue = 0.8f;
        yield return null;

        // UiFadeInOut.
        CommonUi._fadeInOutUi = Util.AddUiPage((int)Pj1.LayerIdx.ModalFadeInOut, "UiPage/UI_FadeInOut", true, true, true, true);
        // The fade page is placed on its own modal layer and stays active.
        CommonUi._fadeInOutUi.SetActive(true);

        _initvalue = 0.825f;
        yield return null;

        // The waiting popup starts hidden; while it is active OnClick ignores every click.
        CommonUi._waitingPopup = Util.AddUiPage((int)Pj1.LayerIdx.ModalWaiting, "UiPage/UI_Popup_Waiting", true, true, true, true);
        CommonUi._waitingPopup.SetActive(false);

        _initvalue = 0.85f;
        yield return null;

        // The shared message box used by every popup in this class is created here, so the version
        // and protocol popups depend on Init having reached this step.
        CommonUi._basicMsgBox = new BasicMsgBox();
        CommonUi._basicMsgBox.Init();

        _initvalue = 0.875f;
        yield return null;

        CommonUi._topUiOfCampPage = new CommonTopUI();
        CommonUi._topUiOfCampPage.Init();

        // No yield follows this value, so skeleton building runs in the same frame as the top UI
        // setup.
        _initvalue = 0.925f;

        // Skeleton data is built on the main thread before any model or UI uses it.
        CreateThreadSkeleton();

        yield return null;

        // Common Ui Go Create 후 생성 할 것.
        _heroModelPool = new GameObjPool();
        // The pool is created and given its scene path before any hero model can be popped.
        _heroModelPool.Init("/Root/HeroModelPool");

        Pj1._battleUiMgr = new BattleUiMgr();
        Pj1._fxMgr.Init();
        Pj1._popupGechild.Init();

        _initvalue = 0.95f;
        yield return null;

        // The run type decides what starts after loading: a cinema, a manual battle, a battle from
        // simulation results, or the normal stage manager.
        if (_runType == RunType.CinemaPlay)
        {
            // Cinema play uses a fixed user sid instead of a logged-in account.
            GameData._userData._userSid = "형수는사기꾼";

            // Cinema Play.
            Pj1._toolCinema = new CinemaPlayer();
            Pj1._toolCinema.Init();

            // Plays the configured map and scene numbers.
            Pj1._toolCinema.Play(_cinemaPlayMapId, _cinemaPlaySceneNo, true, true);
        }
        else if (_runType == RunType.BattleTest_ManualPlay)
        {
            XmlDocument testDoc = new XmlDocument();
            // The path is relative, so the file is looked up from the process working directory; a
            // missing file throws and ends Init before _isInit is set.
            testDoc.Load("BattleTest/ManualPlay.xml");

            // Battle Manual Play.
            Pj1._battlePlayer = BattlePlayer.New();
            Pj1._battlePlayer.Init(true);

            Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle("normal", false, null, null, BattlePlayer.Team.left);
            // Starts the first manual battle from the node_battle_start element; Update chains
            // later battles from the same node.
            Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle(testDoc.SelectSingleNode("./res/node_battle_start"), null);
        }
        else if (_runType == RunType.BattleTest_SimResultPlay)
        {
            XmlDocument testDoc = new XmlDocument();
            // Loads the simulation result document that feeds the battle list below.
            testDoc.Load("BattleTest/SimResultPlay.xml");

            // Battle Sim Result Play.
            Pj1._battlePlayer = BattlePlayer.New();
            Pj1._battlePlayer.Init(false);

            Pj1._battlePlayer.ActivateBattleEnv_ForSimResultPlay(testDoc, testDoc.DocumentElement.SelectSingleNode("./adv_pvp_battle/battle_list"), null, null, BattlePlayer.Team.left);
            // Starts at battle index 0; Update advances through the rest of the list.
            Pj1._battlePlayer.ActivateBattleSeq_ForSimResultPlay(0);
        }
        else
        {
            // Normal path for the other run types.
            _stageMgr = new StageMgr();
            _stageMgr.Init();
        }

        // Progress reaches 1 before the remaining pages are set up, so a poller sees 1 about a
        // frame before _isInit turns true.
        _initvalue = 1f;
        yield return null;

        Pj1._loadingWindow.Init();
        Pj1._dailyQuestMgr.Init();
        Pj1._tutorialTipViewUi.Init();
        Pj1._optionPopupPage.Init();
        _devPage = new DevPage();
        _devPage.Init();
        Pj1._eventIconPage.Init();
        Pj1._notificationPage.Init();
        Pj1._popupPrizeAcquire.Init();

        // The chat manager is created fresh on each Init; OnDestroy uninitializes it and sets it
        // to null.
        Pj1._chatMgr = new ChatMgr();
        Pj1._chatMgr.Init();

        // Runs after all tables have loaded.
        GameData._bookData.SetNecessaryHeroCode();

        MostFrontTouchPanelForResume.Init();
        MostFrontTouchPanelForSkip.Init();

        // From the next frame Update runs its full loop.
        _isInit = true;
    }

    /// <summary>
    /// Linear search by asset name that skips null slots and returns the first match, or null when
    /// none matches.
    /// </summary>
    public SkeletonDataAsset FindDataAsset(string name)
    {
        for (int i = 0; i < skeletonDataAsset.Length; i++)
        {
            if (skeletonDataAsset[i] != null && skeletonDataAsset[i].name == name)
            {
                return skeletonDataAsset[i];
            }
        }

        return null;
    }

    // Update is called once per frame
    void Update()
    {
        // Cleared first, even before Init completes, so one click can get through each frame.
        _buttonClick = false;
        // The resume panel is updated even before Init finishes.
        MostFrontTouchPanelForResume.Update();
        
        if (_isInit == false)
        {
            return;
        }
        
        // Runs outside the try below, so an exception from it is not caught by Update's error
        // reporting.
        Pj1.UpdateRequestWww();
        
        try
        {
            // The camera fit is deferred to the first initialized frame and done once for all
            // instances.
            if (!_orthographicSizeAdjusted)
            {
                AdjustOrthographicSize();
                _orthographicSizeAdjusted = true;
            }
            
            // Truncates to whole seconds: while Time.time goes from 12.2 to 12.9 the value stays
            // 12, and the frame where it reaches 13.0 fires AnimationTimeSecPass once.
            int nAnimationTimeSec = (int)Time.time;
            
            if (nAnimationTimeSec != _animationTimeSec)
            {
                _animationTimeSec = nAnimationTimeSec;
                OnGameEvent(Pj1.GameEvent.AnimationTimeSecPass, null);
            }

            // Same tick detection on wall-clock UTC seconds.
            long unixTimeSec = Util.GetUnixTimestampUtcNow(true);
            
            if (unixTimeSec != _unixTimeSec)
            {
                _unixTimeSec = unixTimeSec;
                OnGameEvent(Pj1.GameEvent.UnixTimeSecPass, null);
            }

            TimeCbMgr.Update();
            
            // While a full cinema is active it is the only thing ticked inside the try; stage,
            // battles and the managers below wait, but the code after the try still runs.
            if (Pj1._fullCinemaMgr.IsActive())
            {
                Pj1._fullCinemaMgr.Update();
                return;
            }
            
            // The stage is ticked before the loading window check, so it keeps updating while a
            // loading window is shown.
            if (_stageMgr != null)
            {
                _stageMgr.Update();
            }
            
            // An active loading window blocks the battle loops and the managers below for the
            // frame.
            if (Pj1._loadingWindow.IsActive())
            {
                Pj1._loadingWindow.Update();
                return;
            }
            
            if (_runType != RunType.Online)
            {
                if (Pj1._battlePlayer != null)
                {
                    // Battle Manual Play.
                    if (_runType == RunType.BattleTest_ManualPlay)
                    {
                        if (Pj1._battlePlayer.IsActiveBattleSeq())
                        {
                            // A manual battle counts as finished once it reaches the protocol-end,
                            // finale or result state, or IsEnd is true; at that point the result
                            // is kept and the sequence is torn down before the start node is
                            // reloaded from file.
                            if (Pj1._battlePlayer._curState.GetStateType() == BtBaseState.Type.BattleEndProtocolState ||
                                Pj1._battlePlayer._curState.GetStateType() == BtBaseState.Type.Finale ||
                                Pj1._battlePlayer._curState.GetStateType() == BtBaseState.Type.Result ||
                                Pj1._battlePlayer.IsEnd())
                            {
                                XmlNode curBattleResultDoc = Pj1._battlePlayer.GetBattleResultDoc();

                                Pj1._battlePlayer.DeactivateBattleSeq();

                                XmlDocument testDoc = new XmlDocument();
                                testDoc.Load("BattleTest/ManualPlay.xml");

                                XmlNode prevBattleStartNod = testDoc.SelectSingleNode("./res/node_battle_start");

                                StringBuilder curBattleStartNodeSbder = new StringBuilder(prevBattleStartNod.OuterXml);
                                StringBuilder curBattleResultNodeSbder = new StringBuilder(curBattleResultDoc.OuterXml);
                                
                                // The start node and the latest result are passed as XML text to
                                // HtCore, which decides whether another battle follows.
                                int isNextBattleAvailabe = HtCore.IsNextBattleAvailable(curBattleStartNodeSbder, curBattleResultNodeSbder);
                                
                                Util.Print(string.Format("isNextBattleAvailabe {0}", isNextBattleAvailabe));

                                // A value of 1 starts the next battle from the same start node
                                // with the previous result; any other value drops the player.
                                if (isNextBattleAvailabe == 1)
                                {
                                    bool successToActivatingBattleSeq = Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle(prevBattleStartNod, curBattleResultDoc);
                                }
                                else
                                {
                                    // With the player gone, later frames skip all battle updates
                                    // and LateUpdate skips it too.
                                    Pj1._battlePlayer = null;
                                }
                            }
                            else
                            {
                                Pj1._battlePlayer.Update();
                            }
                        }
                    }
                    // Battle Sim Result Play.
                    else
                    {
                        Util.Assert(_runType == RunType.BattleTest_SimResultPlay, "");

                        if (Pj1._battlePlayer.IsActiveBattleSeq())
                        {
                            // The battle is updated until it ends, and the end is handled in the
                            // same frame it is reached.
                            if (Pj1._battlePlayer.IsEnd() == false)
                            {
                                Pj1._battlePlayer.Update();
                            }

                            if (Pj1._battlePlayer.IsEnd())
                            {
                                BattlePlayer.Team winTeam = Pj1._battlePlayer.GetWinTeam();

                                Pj1._battlePlayer.DeactivateBattleSeq();

                                // With three battles in the list, the end of battle 0 starts
                                // battle 1 and the end of battle 2 gives index 3, which is not
                                // below 3, so the player is dropped.
                                int nextBattleSeqIdx = Pj1._battlePlayer._curBattleSeqIdx + 1;

                                if (nextBattleSeqIdx < Pj1._battlePlayer._totalBattleCount)
                                {
                                    Pj1._battlePlayer.ActivateBattleSeq_ForSimResultPlay(nextBattleSeqIdx);
                                    // The next battle is queued paused, and the battle UI is
                                    // handed the winning side as "left" or "right".
                                    Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;

                                    string art = (winTeam == BattlePlayer.Team.left) ? "left" : "right";
                                    Pj1._battlePlayer._newBattleUi.ActiveForAdvPvPDefeat(art);
                                }
                                else
                                {
                                    Pj1._battlePlayer = null;
                                }
                            }
                        }
                    }
                }
            }
            // These managers are ticked every initialized frame unless a cinema or loading window
            // returned earlier.
            Pj1._optionPopupPage.Update();
            Pj1._soundMgr.Update();
            Pj1._btTriggerMgr.Update();
            Pj1._battleFxMgr.Update();
            Pj1._dailyQuestMgr.Update();
            
            if (Pj1._tutorialMgr != null)
            {
                Pj1._tutorialMgr.Update();
            }
            
            Pj1._tutorialTipViewUi.Update();
            
            if (Pj1._toolCinema != null)
            {
                Pj1._toolCinema.Update();
            }

            CommonUi.Update();
        }
        catch (Exception e)
        {
            // Only the first exception after a reset is reported; later ones are silent until
            // Error_MoveToIntro clears the latch.
            if (!_errorReport)
            {
                _errorReport = true;

                // In the editor or dev builds the exception is also shown in a dev popup.
                if (BuildConfig._platform == BuildConfig.Platform.Unity || BuildConfig._config == BuildConfig.Config.DEV)
                {
                    CommonUi.SetDevExceptionPopup(e);
                }

                // ErrorReport.
                ErrorReport.SendErrorReportBugSnap(e, false);

                // The first exception of the session tries the move-to-intro popup and falls back
                // to the exit popup when that is refused; after that every reported exception goes
                // straight to the exit popup.
                if (Util._exceptionFlag == false)
                {
                    Util._exceptionFlag = true;
                    	
                    // Error라고 팝업 떄움.
                    if (!PopupMsg_MoveToIntro(605))
                        PopupMsg_Exit(607);
                }
                else
                {
                    // Error라고 팝업 떄움.
                    PopupMsg_Exit(607);
                }
            }
        }

        // The G key logs memory information in any build.
        if (Input.GetKeyDown("g"))
        {
            DebugFileLog.DebugMemory();
        }
        
        // These pages are ticked outside the try, so they run even during a full cinema or loading
        // window, and their exceptions are not caught here.
        if (CommonUi._topUiOfCampPage != null)
        {
            CommonUi._topUiOfCampPage.Update();
        }
        
        if (Pj1._backBtnMgr != null)
        {
            Pj1._backBtnMgr.Update();
        }
        
        if (Pj1._eventIconPage != null)
        {
            Pj1._eventIconPage.Update();
        }
        
        if (Pj1._popupGechild != null)
        {
            Pj1._popupGechild.Update();
        }

        if(Pj1._notificationPage != null)
        {
            Pj1._notificationPage.Update();
        }

        if (Pj1._popupPrizeAcquire != null)
        {
            Pj1._popupPrizeAcquire.Update();
        }

        if (Pj1._chatMgr != null)
        {
            Pj1._chatMgr.Update();
        }
    }

    /// <summary>
    /// Late tick for the stage, test battles, fx and chat, and restores the root scale captured by
    /// AdjustOrthographicSize.
    /// </summary>
    void LateUpdate()
    {
        if (_stageMgr != null)
        {
            _stageMgr.LateUpdate();
        }
        
        // Only the battle test run types tick the battle player here, and only while a sequence is
        // active.
        if (_runType == RunType.BattleTest_ManualPlay || _runType == RunType.BattleTest_SimResultPlay)
        {
            if ((Pj1._battlePlayer != null) && Pj1._battlePlayer.IsActiveBattleSeq())
            {
                Pj1._battlePlayer.LateUpdate();
            }
        }
        
        if (Pj1._fxMgr != null)
        {
            Pj1._fxMgr.LateUpdate();
        }

        // Whenever something changes the root's scale, it is set back to the captured value every
        // frame.
        if (_rootTr != null && _screenRateValue != _rootTr.localScale)
        {
            _rootTr.localScale = _screenRateValue;
        }

        if (Pj1._chatMgr != null)
        {
            Pj1._chatMgr.LateUpdate();
        }
    }

    /// <summary>
    /// Sends an event to the current stage first, then to every registered handler through a
    /// snapshot, and finally handles the secure type report event. Handlers may register or
    /// unregister during dispatch: removed ones still receive this event and new ones first see the
    /// next.
    /// </summary>
    public void OnGameEvent(Pj1.GameEvent gameEvent, object eventData = null)
    {
        // The HtCore version is fetched lazily on the first UnixTimeSecPass, which is at most
        // about one second after Init completes.
        if (gameEvent == Pj1.GameEvent.UnixTimeSecPass && _htCoreVersion == -1)
        {
            _htCoreVersion = HtCore.GetVersion(null);
        }

        if (_stageMgr != null)
        {
            if (_stageMgr._curStage != null)
            {
                _stageMgr._curStage.OnGameEvent(gameEvent, eventData);
            }
        }

        int handlerCnt = 0;

        // Handlers are copied before any is called; the array is not cleared, but handlerCnt
        // bounds the loop below, so stale entries beyond it are never called.
        foreach (GameEventHandler handler in _gameEventHandlerTable.Values)
        {
            Util.Assert(handlerCnt < kMaxHandlerCnt, "");
            if (handlerCnt >= kMaxHandlerCnt)
            {
                break;
            }
            _gameEventHandlerArray[handlerCnt++] = handler;
        }

        for (int i = 0; i < handlerCnt; ++i)
        {
            if (_gameEventHandlerArray[i] != null)
            {
                _gameEventHandlerArray[i](gameEvent, eventData);
            }
        }

        // The secure type report runs after all handlers have seen the event.
        if (gameEvent == Pj1.GameEvent.SecureTypeReportOutput)
        {
            SecureTypeMgr.HandleSecureTypeReportOutput();
        }
    }

    /// <summary>
    /// Handles a UI click. Each guard can drop the click: null object, a click already handled this
    /// frame, the waiting popup, a pending stage change, an automatic tutorial scene change, or a
    /// tutorial command that controls buttons. A click that passes goes to the stage, then to the
    /// handlers, and finally plays a touch sound for bn_ names.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        try
        {
            if (uiObj == null)
                return;

            if (_buttonClick)
                return;

            // Keeps a short history: when more than 10 entries exist the oldest is removed before
            // adding, so the list tops out at 11.
            if (Util._touchBtnList.Count > 10)
            {
                Util._touchBtnList.RemoveAt(0);
            }
            
            string logParentBtnName = uiObj.name;
            if (uiObj.transform.parent != null)
            {
                logParentBtnName = string.Format("{0}.{1}", uiObj.transform.parent.name, logParentBtnName);
            }
            // Entries read "Parent.Child:time", or "Child:time" when there is no parent.
            logParentBtnName = string.Format("{0}:{1}", logParentBtnName, Time.time);
            Util._touchBtnList.Add(logParentBtnName);

            // The per-frame flag is set before the remaining guards, so a click dropped by one of
            // them still blocks further clicks this frame.
            _buttonClick = true;
            _uiBtnOnClickHandlerDeleteTable.Clear();
            Util.Print("OnClick " + uiObj.ToString());

            // TuToRial emphasis bt 클릭 막기
            if (CommonUi._waitingPopup != null && CommonUi._waitingPopup.activeSelf)
            {
                // Clicks are ignored while the waiting popup is shown.
                return;
            }
            
            // 곧 이동
            if (_stageMgr != null && _stageMgr.IsChange())
            {
                // Clicks are ignored while the stage manager reports a pending change.
                return;
            }
            
            // -1 means no automatic tutorial scene change is pending; any other value blocks the
            // click.
            if (TutorialGlobalData._autoChangeEventScene != -1)
            {
                return;
            }

            // 클릭 제한 처리

            if (Pj1._tutorialMgr != null)
            {
                // If the tutorial's current command list holds a button-control or wait-next
                // command, the click reaches neither the stage nor the handlers.
                if (Pj1._tutorialMgr.GetTutorialEventPlayer() != null)
                {
                    System.Collections.ArrayList cmdList = Pj1._tutorialMgr.GetTutorialEventPlayer().GetCurCmdList();
                    for (int i = 0; i < cmdList.Count; i++)
                    {
                        TutorialCmdButtonControl btnControlCmd = cmdList[i] as TutorialCmdButtonControl;
                        if (btnControlCmd != null)
                        {
                            return;
                        }

                        TutorialCmdWaitNextCommand nextCmdWaitCmd = cmdList[i] as TutorialCmdWaitNextCommand;
                        if (nextCmdWaitCmd != null)
                        {
                            return;
                        }
                    }
                }
            }
            
            if (_stageMgr != null)
            {
                // The stage sees the click before any registered handler.
                _stageMgr._curStage.OnClick(uiObj);
            }

            int handlerCnt = 0;

            // Handlers are copied before dispatch so handlers that register or unregister during
            // the click do not change the dictionary being enumerated.
            foreach (var handler in _uiBtnOnClickHandlerTable.Values)
            {
                Util.Assert(handlerCnt < kMaxHandlerCnt, "");
                if (handlerCnt > kMaxHandlerCnt || (handlerCnt > _uiBtnOnClickHandlerTable.Values.Count || handlerCnt > _uiBtnOnClickHandlerArray.Length))
                {
                    if (BuildConfig._platform == BuildConfig.Platform.Unity)
                    {
                        Debug.LogError("handlerCnt : " + handlerCnt);
                        Debug.LogError("_uiBtnOnClickHandlerTable Count : " + _uiBtnOnClickHandlerTable.Values.Count);
                        Debug.LogError("handler target : " + handler.Target);
                    }
                }
                _uiBtnOnClickHandlerArray[handlerCnt++] = handler;
            }

            // 톡가이드 강조 이펙트 꺼준다.
            if (Pj1._fxMgr != null)
            {
                // A tutorial emphasis effect playing on the clicked object's name is destroyed and
                // forgotten.
                if (TutorialGlobalData._playEmphasisFx.ContainsKey(uiObj.name))
                {
                    int index = TutorialGlobalData._playEmphasisFx[uiObj.name];
                    TutorialGlobalData._playEmphasisFx.Remove(uiObj.name);
                    Pj1._fxMgr.DestroyFx(index);
                }
            }

            for (int i = 0; i < handlerCnt; ++i)
            {
                if (uiObj != null)
                {
                    // ContainsValue compares delegates by equality, so a handler unregistered
                    // during this click is skipped, as is any other entry holding an equal
                    // delegate.
                    if (!_uiBtnOnClickHandlerDeleteTable.ContainsValue(_uiBtnOnClickHandlerArray[i]))
                    {
                        if (_uiBtnOnClickHandlerArray[i] != null)
                        {
                            _uiBtnOnClickHandlerArray[i](uiObj);
                        }
                    }
                }
            }

            // Cleared so unregistrations made outside a click do not affect the next dispatch.
            _uiBtnOnClickHandlerDeleteTable.Clear();

            string objName = uiObj.name;
            objName = objName.ToLower();

            // The touch sound plays after all handlers, for names starting with bn_ in any letter
            // case.
            if (objName.StartsWith("bn_"))
            {
                Pj1._soundMgr.AddSound("sfx_ui_touch_ver1", false);
            }
        }
        catch (Exception e)
        {
            if (BuildConfig._platform == BuildConfig.Platform.Unity || BuildConfig._config == BuildConfig.Config.DEV)
            {
                CommonUi.SetDevExceptionPopup(e);
            }
			
            // ErrorReport.
            ErrorReport.SendErrorReportBugSnap(e, false);
        }
    }

    /// <summary>
    /// Sends the protocol held in Pj1 and handles the reply. Util.RequestWww leaves the error in
    /// GameData._wwwError and the body in GameData._wwwText, which are read below. Error results
    /// open popups or take other actions, normal replies go to the Protocol handler for their type,
    /// and a transport error or retry result falls back to the routine check download.
    /// </summary>
    public IEnumerator RequestWww(bool showWaitingPopup)
    {
        _isRequestWWW = true;
        // The request text is kept so a protocol error report can include what was sent.
        string outputData = Pj1._inputProtocol.OuterXml;
        HtLog.Log(string.Format("protocol({0}) input.\n{1}", Pj1._phpName, Pj1._inputProtocol.OuterXml));
        yield return StartCoroutine(Util.RequestWww(Pj1._phpName, Pj1._inputProtocol, showWaitingPopup));

        bool isRetryProtocol = false;
        try
        {
            // Any transport error sends the flow to the retry path instead of parsing.
            if (GameData._wwwError.Length > 0)
            {
                isRetryProtocol = true;
            }
            else
            {
                Util.Print(GameData._wwwText);
                
                HtLog.Log(string.Format("protocol({0}) output.\n{1}", Pj1._phpName, GameData._wwwText));
                
                XmlDocument outputDoc = null;
                // A body that starts with the XML declaration is parsed directly; otherwise
                // parsing starts at the first "<?xml", so "Notice<?xml ..." is parsed from the
                // declaration and "Notice" is logged as leading junk.
                if (GameData._wwwText.StartsWith("<?xml"))
                {
                    outputDoc = new XmlDocument();
                    outputDoc.XmlResolver = null;
                    outputDoc.LoadXml(GameData._wwwText);
                }
                else
                {
                    int xmlStreamStartIdx = GameData._wwwText.IndexOf("<?xml");
                    if (xmlStreamStartIdx >= 0)
                    {
                        string xmlStream = GameData._wwwText.Substring(xmlStreamStartIdx);
                        
                        outputDoc = new XmlDocument();
                        outputDoc.XmlResolver = null;
                        outputDoc.LoadXml(xmlStream);
                        
                        Debug.LogWarning(string.Format("Php Output Trash Header (Php Name: {0})\n\n{1}", Pj1._phpName, GameData._wwwText.Substring(0, xmlStreamStartIdx)));
                    }
                    else
                    {
                        // With no XML in the body a dev error popup is shown and nothing is
                        // dispatched.
                        CommonUi.SetDevErrorPopup(string.Format("Php Output Invalid (None Xml) (Php Name: {0})\n\n{1}", Pj1._phpName, GameData._wwwText));
                    }
                }
                
                 if (outputDoc != null)
                 {
                    XmlNode resNode = outputDoc.DocumentElement;
                    // The root must carry a type attribute; without one this line throws and the
                    // catch below handles it.
                    string resType = resNode.Attributes.GetNamedItem("type").Value;

                    if (resNode.SelectSingleNode("./debug_callstack") != null)
                    {
                        Util.Print(string.Format("{0} Server debug_callstack.\n{1}", resType, resNode.SelectSingleNode("./debug_callstack").FirstChild.Value));
                    }
                    
                    // Notices are applied before the result check, so error replies can update
                    // them too.
                    if (resNode.SelectSingleNode("notices") != null)
                    {
                        Pj1._notificationPage.SetNoticeData(resNode.SelectSingleNode("notices"));
                    }

                    // The text of the result element's first child picks the error action; with no
                    // result element the reply goes to normal dispatch.
                    XmlNode resultNode = resNode["result"];

                    if (resultNode != null && resultNode.FirstChild.Value == "server_check")
                    {
                        CommonUi._basicMsgBox.Activate(ServerCheck, (int)InGameString.Xml.message_index.server_inspection, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                    }
                    else if (resultNode != null && resultNode.FirstChild.Value == "invalid_version")
                    {
                        CommonUi._basicMsgBox.Activate(VersionPopup, (int)InGameString.Xml.message_index.need_up_version, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                    }
                    else if (resultNode != null && resultNode.FirstChild.Value == "retry")
                    {
                        // A retry result does no dispatch and takes the retry path after the try.
                        isRetryProtocol = true;
                    }
                    else if (resultNode != null && resultNode.FirstChild.Value == "not_available")
                    {
                        CommonUi._basicMsgBox.Activate(OnNotAvailablePurchase, 134, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                    }
                    else if (resultNode != null && resultNode.FirstChild.Value == "blocked")
                    {
                        CommonUi._basicMsgBox.Activate(BlockPopup, 170, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                    }
                    else if (resultNode != null && resultNode.FirstChild.Value == "purchase_already_exist")
                    {
                        CommonUi._basicMsgBox.Activate(PurchaseAlreadyExistPopup, (int)InGameString.Xml.message_index.purchase_already_exist, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
                    }
                    else if (resultNode != null && resultNode.FirstChild.Value == "time_mismatch")
                    {
                        // A time mismatch only requests the server time; the reply itself is not
                        // dispatched.
                        Protocol.ServerTimeInfo.Request();
                    }
                    else if (resultNode != null && (resultNode.FirstChild.Value == "token_failed" || resultNode.FirstChild.Value == "invalid" || resultNode.FirstChild.Value == "verify_fail"))
                    {
                        if (resultNode.FirstChild.Value == "token_failed")
                        {
                            // 튜토리얼 강제 처리
                            if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.GetTutorialUi() != null)
                            {
                                Pj1._tutorialMgr.GetTutorialUi().GetTutorialGo().SetActive(false);
                            }

                            // The intro popup is tried first; if the current stage is Intro or
                            // Invalid it is refused and the exit popup shows instead.
                            if (!PopupMsg_MoveToIntro(604))
                            {
                                PopupMsg_Exit(607);
                            }
                        }
                        else
                        {
                            string log = resultNode.FirstChild.Value;
                            // When the server sent a call stack, the report log includes the php
                            // name, result, type and stack.
                            if (resNode.SelectSingleNode("./debug_callstack") != null)
                            {
                                log = string.Format("{0} : {1}\n{2} Server debug_callstack.\n{3}", Pj1._phpName, resultNode.FirstChild.Value, resType, resNode.SelectSingleNode("./debug_callstack").FirstChild.Value);
                            }
                            
                            // member login은 error팝업을 띄우지 않는다.
                            if (resType != "member_login_output")
                            {
                                // Reports the reply type, log and the request text captured before
                                // sending.
                                ErrorReport.SendErrorReportBugSnap(resType, log, outputData);

                                HtLog.Log(string.Format("[Protocol Error] {0}, {1}", resType, resultNode.FirstChild.Value));
                                
                                // Purchase step replies are recognised by the prefix of their
                                // type.
                                bool isPurchaseProtocol = resType.StartsWith("daily_gold_buy_step") ||
                                                            resType.StartsWith("gold_buy_step") ||
                                                            resType.StartsWith("limited_sale_buy_step") ||
                                                            resType.StartsWith("starter_pack_buy_step") ||
                                                            resType.StartsWith("loser_pack_buy_step") ||
                                                            resType.StartsWith("gechard_buy_step");
                                            
                                // While a purchase check is running, a failed purchase step ends
                                // only that check and shows no error popup.
                                if (isPurchaseProtocol && PurchaseCheckProcessor._isPurchaseChecking)
                                {
                                    HtLog.Log(string.Format("[Skip Invalid] isPurchaseProtocol && PurchaseCheckProcessor._isPurchaseChecking"));
                                    HtLog.Log(string.Format("[PurchaseCheck Failed] {0}, {1}", resType, resultNode.FirstChild.Value));
                                    PurchaseCheckProcessor.FinishCurrentCheck(false);                                
                                }
                                else if (!PopupMsg_MoveToIntro(605))
                                {
                                    PopupMsg_Exit(607);
                                }
                            }
                            else
                            {
                                // For login replies a plain message box leads to quitting the app.
                                Util.MsgBox("Login Failed.", Error_Exit, Util.MsgBoxBtnType.OK);
                            }
                        }
                    }
                    else
                    {
                        if (Pj1._chatMgr != null)
                        {
                            // Chat events are applied for every non-error reply, before its
                            // type-specific handler.
                            Pj1._chatMgr.HandleChatEvents(resNode.SelectNodes("chat_events/chat_event"), outputDoc);
                        }
                        
                        // Each reply type maps to the ProcessOutput of one Protocol class;
                        // purchase flows have separate step 1, 2 and 3 types and handlers.
                        switch (resType)
                        {
                            case "member_login_output":
                                // Login and several account replies also receive this GameObject.
                                Protocol.MemberLogin.ProcessOutput(gameObject, outputDoc);
                                break;
                            
                            case "member_signup_output":
                                Protocol.MemberSignUp.ProcessOutput(gameObject, outputDoc);
                                break;

                            case "member_platform_change_output" :
                                Protocol.MemberPlatformChange.ProcessOutput(outputDoc);
                                break;

                            case "symbol_select_output" :
                                Protocol.SymbolSelect.ProcessOutput(gameObject, outputDoc);
                                break;
                            
                            case "username_register_output":
                                Protocol.UsernameRegister.ProcessOutput(gameObject, outputDoc);
                                break;

                            case "camp_initialize_output":
                                Protocol.CampInitialize.ProcessOutput(outputDoc);
                                break;

                            case "purchase_check_output":
                                Protocol.PurchaseCheck.ProcessOutput(outputDoc);
                                break;

                            case "tutorial_info_output":
                                Protocol.TutorialInfo.ProcessOutput(outputDoc);
                                break;

                            case "quest_info_output":
                                Protocol.QuestInfo.ProcessOutput(outputDoc);
                                break;

                            case "quest_thessia_accept_output":
                                Protocol.QuestThessiaAccept.ProcessOutput(outputDoc);
                                break;

                            case "quest_thessia_giveup_output":
                                Protocol.QuestThessiaGiveUp.ProcessOutput(outputDoc);
                                break;

                            case "quest_thessia_prize_output":
                                Protocol.QuestThessiaPrize.ProcessOutput(outputDoc);
                                break;

                            case "quest_npc_accept_output":
                                Protocol.QuestNpcAccept.ProcessOutput(outputDoc);
                                break;

                            case "quest_npc_giveup_output":
                                Protocol.QuestNpcGiveUp.ProcessOutput(outputDoc);
                                break;

                            case "quest_npc_prize_output":
                                Protocol.QuestNpcPrize.ProcessOutput(outputDoc);
                                break;

                            case "quest_reset_output":
                                Protocol.QuestReset.ProcessOutput(outputDoc);
                                break;

                            case "hero_update_output":
                                Protocol.HeroUpdate.ProcessOutput(outputDoc);
                                break;

                            case "hero_equip_output":
                                Protocol.HeroEquip.ProcessOutput(outputDoc);
                                break;

                            case "hero_unequip_output":
                                Protocol.HeroUnequip.ProcessOutput(outputDoc);
                                break;

                            case "hero_rearrange_output":
                                Protocol.HeroRearrange.ProcessOutput(outputDoc);
                                break;

                            case "item_list_output":
                                Protocol.ItemList.ProcessOutput(outputDoc);
                                break;

                            case "item_sell_output":
                                Protocol.ItemSell.ProcessOutput(outputDoc);
                                break;

                            case "item_upgrade_output":
                                Protocol.ItemUpgrade.ProcessOutput(outputDoc);
                                break;

                            case "card_sell_output":
                                Protocol.CardSell.ProcessOutput(outputDoc);
                                break;

                            case "item_melt_output":
                                Protocol.ItemMelt.ProcessOutput(outputDoc);
                                break;

                            case "item_polish_output":
                                Protocol.ItemPolish.ProcessOutput(outputDoc);
                                break;

                            case "marker_buy_output":
                                Protocol.MarkerBuy.ProcessOutput(outputDoc);
                                break;

                            case "food_buy_output":
                                Protocol.FoodBuy.ProcessOutput(outputDoc);
                                break;

                            case "silver_buy_output":
                                Protocol.SilverBuy.ProcessOutput(outputDoc);
                                break;

                            case "gold_buy_step1_output":
                                Protocol.GoldBuyStep.ProcessOutput_Step1(outputDoc);
                                break;

                            case "gold_buy_step2_output":
                                Protocol.GoldBuyStep.ProcessOutput_Step2(outputDoc);
                                break;

                            case "gold_buy_step3_output":
                                Protocol.GoldBuyStep.ProcessOutput_Step3(outputDoc);
                                break;

                            case "scoch_stone_buy_output":
                                Protocol.ScochStoneBuy.ProcessOutput(outputDoc);
                                break;

                            case "card_buy_output":
                                Protocol.CardBuy.ProcessOutput(outputDoc);
                                break;

                            case "marker_active_output":
                                Protocol.MarkerActive.ProcessOutput(outputDoc);
                                break;

                            case "item_stock_output":
                                Protocol.StockBuy.ProcessOutput(outputDoc);
                                break;

                            case "friend_list_output":
                                Protocol.FriendList.ProcessOutput(outputDoc);
                                break;

                            case "friend_break_output":
                                Protocol.FriendBreak.ProcessOutput(outputDoc);
                                break;

                            case "friend_find_output":
                                Protocol.FriendFind.ProcessOutput(outputDoc);
                                break;

                            case "friend_team_output":
                                Protocol.FriendTeam.ProcessOutput(outputDoc);
                                break;

                            case "friend_point_give_output":
                                Protocol.FriendPointGive.ProcessOutput(outputDoc);
                                break;

                            case "friend_point_take_output":
                                Protocol.FriendPointTake.ProcessOutput(outputDoc);
                                break;

                            case "friend_request_list_output":
                                Protocol.FriendRequestList.ProcessOutput(outputDoc);
                                break;

                            case "friend_recommend_list_output":
                                Protocol.FriendRecommendList.ProcessOutput(outputDoc);
                                break;

                            case "friend_request_output":
                                Protocol.FriendRequest.ProcessOutput(outputDoc);
                                break;

                            case "friend_deny_output":
                                Protocol.FriendDeny.ProcessOutput(outputDoc);
                                break;

                            case "friend_accept_output":
                                Protocol.FriendAccept.ProcessOutput(outputDoc);
                                break;

                            // This reply type is handled by the friend point give handler.
                            case "dummy_output":
                                Protocol.FriendPointGive.ProcessOutput(outputDoc);
                                break;

                            case "pvp_info_output":
                                Protocol.PvpInfo.ProcessOutput(outputDoc);
                                break;

                            case "pvp_matchfind_output":
                                Protocol.PvpMatchfind.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_output":
                                Protocol.PvpBattle.ProcessOutput(outputDoc);
                                break;

                            case "pvp_life_restore_output":
                                Protocol.PvpLifeRestore.ProcessOutput(outputDoc);
                                break;

                            case "pvp_giveup_output":
                                Protocol.PvpGiveup.ProcessOutput(outputDoc);
                                break;

                            case "pvp_prize_output":
                                Protocol.PvpPrize.ProcessOutput(outputDoc);
                                break;

                            case "pvp_records_output":
                                Protocol.PvpRecords.ProcessOutput(outputDoc);
                                break;

                            case "pvp_review_output":
                                Protocol.PvpReview.ProcessOutput(outputDoc);
                                break;

                            case "team_info_output":
                                Protocol.PvpTeamInfo.ProcessOutput(outputDoc);
                                break;

                            case "pvp_ranking_list_output":
                                Protocol.PvpRankProtocol.ProcessOutput(outputDoc);
                                break;

                            case "pvp_this_week_prize_list_output":
                                Protocol.PvpThisWeekReward.ProcessOutput(outputDoc);
                                break;

                            case "pvp_last_week_prize_output":
                                Protocol.PvpLastWeekReward.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_target_list_output":
                                Protocol.PvpTargetList.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_start_output":
                                Protocol.PvpBattleStart.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_prize_list_output":
                                Protocol.PvpBattlePrizeList.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_prize_output":
                                Protocol.PvpBattlePrize.ProcessOutput(outputDoc);
                                break;

                            case "pvp_today_reset_output":
                                Protocol.PvpRetry.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_records_output":
                                Protocol.PvpRecord.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_review_output":
                                Protocol.PvpReplay.ProcessOutput(outputDoc);
                                break;

                            case "pvp_last_season_prize_output":
                                Protocol.PvpLastSeasonPrize.ProcessOutput(outputDoc);
                                break;

                            case "pvp_battle_end_output":
                                Protocol.PvpBattleEnd.ProcessOutput(outputDoc);
                                break;

                            case "pvp_friend_info_output":
                                Protocol.PvpFriendInfo.ProcessOutput(outputDoc);
                                break;

                            case "heropic_consume_output":
                                Protocol.HeropicConsume.ProcessOutput(outputDoc);
                                break;

                            case "heropic2_buy_output":
                                Protocol.ShopHeroPic.ProcessOutput(outputDoc);
                                break;

                            case "pic_list_output":
                                Protocol.PicList.ProcessOutput(outputDoc);
                                break;

                            case "hero_basic_info_output":
                                Protocol.HeroBasicInfo.ProcessOutput(outputDoc);
                                break;

                            case "herobook_info_output":
                                Protocol.HeroBookInfo.ProcessOutput(outputDoc);
                                break;

                            case "herobook_page_prize_output":
                                Protocol.HeroBookPrize.ProcessOutput(outputDoc);
                                break;

                            case "heropic2_use_output":
                                Protocol.HeroPicUse.ProcessOutput(outputDoc);
                                break;

                            case "pic_consume_output":
                                Protocol.PicConsume.ProcessOutput(outputDoc);
                                break;

                            case "item_store_output":
                                Protocol.ItemStore.ProcessOutput(outputDoc);
                                break;

                            case "item_buy_output":
                                Protocol.ItemBuy.ProcessOutput(outputDoc);
                                break;

                            case "lostitem_list_output":
                                Protocol.LostItemList.ProcessOutput(outputDoc);
                                break;

                            case "lostitem_buy_output":
                                Protocol.LostItemBuy.ProcessOutput(outputDoc);
                                break;

                            case "item_gamble_list_output":
                                Protocol.ItemGambleList.ProcessOutput(outputDoc);
                                break;

                            case "item_gamble_output":
                                Protocol.ItemGamble.ProcessOutput(outputDoc);
                                break;

                            case "card_gamble_output":
                                Protocol.CardGamble.ProcessOutput(outputDoc);
                                break;

                            case "dispatch_list_output":
                                Protocol.DispatchList.ProcessOutput(outputDoc);
                                break;

                            case "dispatch_start_output":
                                Protocol.DispatchStart.ProcessOutput(outputDoc);
                                break;

                            case "dispatch_reduce_time_output":
                                Protocol.DispatchReduceTime.ProcessOutput(outputDoc);
                                break;

                            case "dispatch_giveup_output":
                                Protocol.DispatchGiveup.ProcessOutput(outputDoc);
                                break;

                            case "dispatch_complete_output":
                                Protocol.DispatchComplete.ProcessOutput(outputDoc);
                                break;

                            case "chapter_list_output":
                                Protocol.ChapterList.ProcessOutput(outputDoc);
                                break;

                            case "map_initialize_output":
                                Protocol.MapInitialize.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_info_output":
                                Protocol.DailyDungeonInfo.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_start_output":
                                Protocol.DailyDungeonStart.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_cherry_acquire_output":
                                Protocol.DailyDungeonCherryAcquire.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_battle_start_output":
                                Protocol.DailyDungeonBattleStart.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_battle_end_output":
                                Protocol.DailyDungeonBattleEnd.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_battle_retry_output":
                                Protocol.DailyDungeonBattleRetry.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_card_use_output":
                                Protocol.DailyDungeonCardUse.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_card_acquire_output":
                                Protocol.DailyDungeonCardAcquire.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_gargoyle_output":
                                Protocol.DailyDungeonGargoyle.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_exp_output":
                                Protocol.DailyDungeonExp.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_end_output":
                                Protocol.DailyDungeonEnd.ProcessOutput(outputDoc);
                                break;

                            case "dailydungeon_revive_output":
                                Protocol.DailyDungeonRevive.ProcessOutput(outputDoc);
                                break;

                            // Two reply types share the node battle start handler.
                            case "node_battle_output":
                            case "node_battle_start_output":
                                Protocol.NodeBattleStart.ProcessOutput(outputDoc);
                                break;

                            case "node_battle_end_output":
                                Protocol.NodeBattleEnd.ProcessOutput(outputDoc);
                                break;

                            case "node_revive_output":
                                Protocol.NodeRevive.ProcessOutput(outputDoc);
                                break;

                            case "node_battle_retry_output":
                                Protocol.NodeBattleRetry.ProcessOutput(outputDoc);
                                break;

                            case "node_exp_output":
                                Protocol.NodeExp.ProcessOutput(outputDoc);
                                break;

                            case "card_use_output":
                                Protocol.CardUse.ProcessOutput(outputDoc);
                                break;

                            case "card_acquire_output":
                                Protocol.CardAcquire.ProcessOutput(outputDoc);
                                break;

                            case "node_thief_output":
                                Protocol.NodeThief.ProcessOutput(outputDoc);
                                break;

                            case "map_clear_output":
                                Protocol.MapClear.ProcessOutput(outputDoc);
                                break;

                            case "map_clear_prize_output":
                                Protocol.MapClearPrize.ProcessOutput(outputDoc);
                                break;

                            case "team_add_output":
                                Protocol.TeamAdd.ProcessOutput(outputDoc);
                                break;

                            case "team_edit_output":
                                Protocol.TeamEdit.ProcessOutput(outputDoc);
                                break;

                            // Accepted with or without the _output suffix.
                            case "cooltime_reset":
                            case "cooltime_reset_output":
                                Protocol.CooltimeReset.ProcessOutput(outputDoc);
                                break;

                            case "hero_develop_exp_output":
                                Protocol.HeroDevelopExp.ProcessOutput(outputDoc);
                                break;

                            case "hero_delete_output":
                                Protocol.HeroDelete.ProcessOutput(outputDoc);
                                break;

                            case "heropic2_sell_output":
                                Protocol.HeropicSell.ProcessOutput(outputDoc);
                                break;

                            case "raid_info_output":
                                Protocol.RaidInfoProtocol.ProcessOutput(outputDoc);
                                break;

                            case "raid_friend_list_output":
                                Protocol.RaidFriendList.ProcessOutput(outputDoc);
                                break;

                            case "raid_friend_recommend_list_output":
                                Protocol.RaidMerceneryList.ProcessOutput(outputDoc);
                                break;

                            case "raid_battle_start_output":
                                Protocol.RaidBattleStart.ProcessOutput(outputDoc);
                                break;

                            case "raid_battle_end_output":
                                Protocol.RaidBattleEnd.ProcessOutput(outputDoc);
                                break;

                            case "message_list_output":
                                Protocol.MessageList.ProcessOutput(outputDoc);
                                break;

                            case "message_acquire_output":
                                Protocol.MessageAcquire.ProcessOutput(outputDoc);
                                break;

                            case "expedition_info_output":
                                Protocol.ExpeditionInfo.ProcessOutput(outputDoc);
                                break;

                            case "expedition_start_output":
                                Protocol.ExpeditionStart.ProcessOutput(outputDoc);
                                break;

                            case "expedition_end_output":
                                Protocol.ExpeditionEnd.ProcessOutput(outputDoc);
                                break;

                            case "expedition_prize_acquire_output":
                                Protocol.ExpeditionPrizeAcquire.ProcessOutput(outputDoc);
                                break;

                            case "expedition_battle_start_output":
                                Protocol.ExpeditionBattleStart.ProcessOutput(outputDoc);
                                break;

                            case "expedition_battle_end_output":
                                Protocol.ExpeditionBattleEnd.ProcessOutput(outputDoc);
                                break;

                            case "event_attendance_check_output":
                                Protocol.AttendanceCheck.ProcessOutput(outputDoc);
                                break;

                            case "daily_gold_buy_step1_output":
                                Protocol.DailyGoldBuyStep.ProcessOutput_Step1(outputDoc);
                                break;

                            case "daily_gold_buy_step2_output":
                                Protocol.DailyGoldBuyStep.ProcessOutput_Step2(outputDoc);
                                break;

                            case "daily_gold_buy_step3_output":
                                Protocol.DailyGoldBuyStep.ProcessOutput_Step3(outputDoc);
                                break;

                            case "daily_gold_acquire_output":
                                Protocol.GoldSupplyAcquire.ProcessOutput(outputDoc);
                                break;

                            case "limited_sale_buy_step1_output":
                                Protocol.LimitedSaleBuyStep.ProcessOutput_Step1(outputDoc);
                                break;

                            case "limited_sale_buy_step2_output":
                                Protocol.LimitedSaleBuyStep.ProcessOutput_Step2(outputDoc);
                                break;

                            case "limited_sale_buy_step3_output":
                                Protocol.LimitedSaleBuyStep.ProcessOutput_Step3(outputDoc);
                                break;

                            case "starter_pack_buy_step1_output":
                                Protocol.StarterPackBuyStep.ProcessOutput_Step1(outputDoc);
                                break;

                            case "starter_pack_buy_step2_output":
                                Protocol.StarterPackBuyStep.ProcessOutput_Step2(outputDoc);
                                break;

                            case "starter_pack_buy_step3_output":
                                Protocol.StarterPackBuyStep.ProcessOutput_Step3(outputDoc);
                                break;

                            case "loser_pack_buy_step1_output":
                                Protocol.LoserPackBuyStep.ProcessOutput_Step1(outputDoc);
                                break;

                            case "loser_pack_buy_step2_output":
                                Protocol.LoserPackBuyStep.ProcessOutput_Step2(outputDoc);
                                break;

                            case "loser_pack_buy_step3_output":
                                Protocol.LoserPackBuyStep.ProcessOutput_Step3(outputDoc);
                                break;

                            case "gechard_buy_step1_output":
                                Protocol.GechardBuyStep.ProcessOutput_Step1(outputDoc);
                                break;

                            case "gechard_buy_step2_output":
                                Protocol.GechardBuyStep.ProcessOutput_Step2(outputDoc);
                                break;

                            case "gechard_buy_step3_output":
                                Protocol.GechardBuyStep.ProcessOutput_Step3(outputDoc);
                                break;

                            case "daily_food_acquire_output":
                                Protocol.FoodSupplyAcquire.ProcessOutput(outputDoc);
                                break;

                            case "daily_heropic_acquire_output":
                                Protocol.HeroPicSupplyAcquire.ProcessOutput(outputDoc);
                                break;

                            case "purchase_cancel_step1_output":
                                Protocol.PurchaseCancelStep1.ProcessOutput(outputDoc);
                                break;

                            case "event_bonus_info_output":
                                Protocol.EventInfo.ProcessOutput(outputDoc);
                                break;

                            case "gechard_info_output":
                                Protocol.GechardInfo.ProcessOutput(outputDoc);
                                break;

                            case "event_prize_acquire_output":
                                Protocol.EventPrizeAcquire.ProcessOutput(outputDoc);
                                break;

                            case "external_friend_invite_output":
                                Protocol.ExternalFriendInvite.ProcessOutput(outputDoc);
                                break;
							
                            case "server_time_info_output":
                                Protocol.ServerTimeInfo.ProcessOutput(outputDoc);
                                break;

                            case "event_notice_info_output":
                                Protocol.EventNoticeInfo.ProcessOutput(outputDoc);
                                break;

                            case "map_info_output":
                                Protocol.MapInfo.ProcessOutput(outputDoc);
                                break;
                            
                            case "coupon_use_output":
                                Protocol.CouponUse.ProcessOutput(outputDoc);
                                break;

                            case "episode_setting_output":
                                Protocol.EpisodeSettingProtocol.ProcessOutput(outputDoc);
                                break;

                            case "secure_type_report_output":
                                Protocol.SecureTypeReport.ProcessOutput(outputDoc);
                                break;

							// These reply types are accepted and need no processing.
							case "client_step_report_output":
								break;

							case "map_fail_output":
								break;

                            case "adv_pvp_info_output":
                                Protocol.AdvancedArenaInfo.ProcessOutput(outputDoc);
                                break;

                            case "adv_pvp_team_edit_output":
                                Protocol.AdvancedArenaUnitEdit.ProcessOutput(outputDoc);
                                break;

                            case "adv_pvp_battle_output":
                                Protocol.AdvancedArenaBattle.ProcessOutput(outputDoc);
                                break;

                            case "adv_pvp_check_output":
                                Protocol.AdvancedArenaCheck.ProcessOutput(outputDoc);
                                break;

                            case "adv_pvp_ranking_output":
                                Protocol.AdvancedArenaRankingList.ProcessOutput(outputDoc);
                                break;

							case "adv_pvp_team_info_output":
								Protocol.AdvancedArenaTeamInfo.ProcessOutput(outputDoc);
								break;

							case "adv_pvp_battle_replay_output":
								Protocol.AdvancedArenaReplay.ProcessOutput(outputDoc);
								break;

                            case "hero_skin_equip_output":
                                Protocol.SkinEquip.ProcessOutput(outputDoc);
                                break;

                            case "hero_skin_unequip_output":
                                Protocol.SkinUnEquip.ProcessOutput(outputDoc);
                                break;

                            case "gold_buy_for_apple_output":
                                Protocol.GoldBuyiOS.ProcessOutput(outputDoc);
                                break;

                            case "gechard_buy_for_apple_output":
                                Protocol.GechardBuyiOS.ProcessOutput(outputDoc);
                                break;

                            case "limited_sale_buy_for_apple_output":
                                Protocol.LimitedSaleBuyiOS.ProcessOutput(outputDoc);
                                break;

                            case "daily_gold_buy_for_apple_output":
                                Protocol.DailyGoldBuyiOS.ProcessOutput(outputDoc);
                                break;

                            case "loser_pack_buy_for_apple_output":
                                Protocol.LoserPackBuyiOS.ProcessOutput(outputDoc);
                                break;

                            case "starter_pack_buy_for_apple_output":
                                Protocol.StarterPackBuyiOS.ProcessOutput(outputDoc);
                                break;

                            // An unknown type only asserts; the daily quest check below still runs
                            // for it.
                            default:
                                Util.Assert(false, string.Format("{0}. Not Handled Protocol output.", resType));
                                break;
                        }
                        
                        // Every non-error reply is offered to daily quest tracking, with its type
                        // and document, after its handler.
                        Pj1._dailyQuestMgr.SuccessQuest(resType, outputDoc);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions in parsing or dispatch are shown only in editor or dev builds, and
            // isRetryProtocol keeps whatever value it had reached.
            if (BuildConfig._platform == BuildConfig.Platform.Unity || BuildConfig._config == BuildConfig.Config.DEV)
            {
                CommonUi.SetDevExceptionPopup(e);
            }
        }
        
        // On retry, reachability of a routine check file on the CDN decides the message: a failed
        // download offers a resend through RetryRequestWww, while a successful one shows the
        // server inspection popup whose callback opens the community page and quits.
        if (isRetryProtocol)
        {
            string sendUrl = string.Format("{0}/roitinecheck.xml", ServerIP._cdnAddress);
            WWW www = new WWW(sendUrl);

            yield return www;

            if (www.error != null)
            {
                CommonUi._basicMsgBox.Activate(RetryRequestWww, (int)InGameString.Xml.message_index.error, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

                _isRequestError = true;
            }
            else
            {
                while (!www.isDone)
                {
                    yield return null;
                }

                if (www.error != null)
                {
                    CommonUi._basicMsgBox.Activate(RetryRequestWww, (int)InGameString.Xml.message_index.error, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

                    _isRequestError = true;
                }
                else
                {
                    www.Dispose();

                    CommonUi._basicMsgBox.Activate(RoutineCheck, (int)InGameString.Xml.message_index.server_inspection, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

                    _isRequestError = true;
                }
            }
        }

        outputData = string.Empty;

        // Cleared on every path, including the retry path with its popup still open.
        _isRequestWWW = false;
    }
    
    /// <summary>
    /// Shows an error popup that returns the player to the intro, returning false without side
    /// effects when the current stage is already Intro or Invalid. Otherwise it shuts down the
    /// tutorial, resets the event icon page, sets the Hive manager to its logout state and clears
    /// the stored vid before showing the popup; the caller falls back to the exit popup on false.
    /// </summary>
    public bool PopupMsg_MoveToIntro(int popupMsgIndex)
    {
        // With no stage manager or no current stage the popup is still shown.
        if (_stageMgr != null)
        {
            if (_stageMgr._curStage != null)
            {
                if (_stageMgr._curStage.GetStageType() == BaseStage.Type.Intro || _stageMgr._curStage.GetStageType() == BaseStage.Type.Invalid)
                {
                    return false;
                }
            }
        }

        if (Pj1._tutorialMgr != null)
        {
            // 혹시 모를 문제의 소지를 줄이기 위해 튜토리얼 강제 종료.
            Pj1._tutorialMgr.Uninit();
            Pj1._tutorialMgr = null;
        }
        if (Pj1._eventIconPage != null)
        {
            Pj1._eventIconPage.Uninit();
            // The event icon page is rebuilt from scratch with Uninit followed by Init.
            Pj1._eventIconPage.Init();
        }
        
        HtHiveMgr.SetState(HtHiveMgr.State.Title_LogoutState);
        Pj1._htHiveData._vid = null;
        
        CommonUi._basicMsgBox.Activate(Error_MoveToIntro, popupMsgIndex, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

        return true;
    }

    /// <summary>
    /// Shows a popup whose callback quits the app.
    /// </summary>
    public void PopupMsg_Exit(int popupMsgIndex)
    {
        CommonUi._basicMsgBox.Activate(Error_Exit, popupMsgIndex, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
    }

    /// <summary>
    /// Clears the error latch so Update can report again, then moves to the intro.
    /// </summary>
    public void Error_MoveToIntro(BasicMsgBox.Button button, object customData01, object customData02)
    {
        _errorReport = false;
        Util.MoveToIntro();
    }

    public void Error_Exit(BasicMsgBox.Button button, object customData01, object customData02)
    {
        Util.ApplicationQuit();
    }

    /// <summary>
    /// Button01 opens the help link first; every button then quits.
    /// </summary>
    public void BlockPopup(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (button == BasicMsgBox.Button.Button01)
        {
            OptionPopupPage.OpenGameHelpLink();
        }

        Util.ApplicationQuit();
    }

    /// <summary>
    /// Button01 only closes the popup; Button02 opens the help link.
    /// </summary>
    public void PurchaseAlreadyExistPopup(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (button == BasicMsgBox.Button.Button01)
        {

        }
        else if (button == BasicMsgBox.Button.Button02)
        {
            OptionPopupPage.OpenGameHelpLink();
        }
    }

    /// <summary>
    /// Resends the last protocol: the php name and document are saved, the Pj1 fields are cleared,
    /// and the saved values are passed to Pj1.RequestWww with the waiting popup shown.
    /// </summary>
    public void RetryRequestWww(BasicMsgBox.Button button, object customData01, object customData02)
    {
        _isRequestError = false;
        _isRequestWWW = true;

        string savePhpName = Pj1._phpName;
        XmlDocument saveDoc = Pj1._inputProtocol;
        Pj1._phpName = string.Empty;
        Pj1._inputProtocol = null;

        Pj1.RequestWww(savePhpName, saveDoc, true);
    }

    /// <summary>
    /// Korean language code opens the Korean community address, every other code the global one,
    /// and the app then quits.
    /// </summary>
    public void RoutineCheck(BasicMsgBox.Button button, object customData01, object customData02)
    {
        switch (Pj1._languageCode)
        {
            case "ko":
                Application.OpenURL(ServerIP._communityAddress);
                break;
            default:
                Application.OpenURL(ServerIP._communityAddressGlobal);
                break;
        }

        Util.ApplicationQuit();
    }
    
    /// <summary>
    /// Used by every update-needed popup in this class; it opens the market address and quits.
    /// </summary>
    public void VersionPopup(BasicMsgBox.Button button, object customData01, object customData02)
    {
        Application.OpenURL(ServerIP._androidMarketAddress);
        Util.ApplicationQuit();
    }

    /// <summary>
    /// Used for the server inspection result; quits.
    /// </summary>
    public void ServerCheck(BasicMsgBox.Button button, object customData01, object customData02)
    {
        Util.ApplicationQuit();
    }

    /// <summary>
    /// Button01 only closes the popup; Button02 opens the community page.
    /// </summary>
    public void OnNotAvailablePurchase(BasicMsgBox.Button btn, object data1, object data2)
    {
        if (btn == BasicMsgBox.Button.Button01)
        {

        }
        else if (btn == BasicMsgBox.Button.Button02)
        {
            OptionPopupPage.OpenComunity();
        }
    }

    /// <summary>
    /// Forwards a page change to the Intro stage and asserts when another stage is current; with no
    /// stage manager it does nothing, and a missing current stage would throw.
    /// </summary>
    public void SetPage(IntroStage.Page page)
    {
        if (_stageMgr != null)
        {
            if (_stageMgr._curStage.GetStageType() == BaseStage.Type.Intro)
            {
                IntroStage introStage = ((_stageMgr._curStage as IntroStage));

                introStage.SetPage(page);
            }
            else
            {
                Util.Assert(false, "");
            }
        }
    }

    /// <summary>
    /// Converts a hero code to its person code unless personCode says heroCode already is one, then
    /// pops the model from the pool.
    /// </summary>
    public GameObject PopHeroModel(GameObject parent, string heroCode, int clothesIndex, bool keepLocalPos = false, bool keepLocalRot = false, bool keepLocalScale = false, bool personCode = false)
    {
        string heroPersonCode = heroCode;
        
        if (personCode == false)
        {
            heroPersonCode = Util.GetHeroPersonCode(heroCode).ToString();
        }

        return PopHeroModelFromHeroPersonCode(parent, heroPersonCode, clothesIndex, keepLocalPos, keepLocalRot, keepLocalScale);
    }

    /// <summary>
    /// Builds the pool key from the clothes index and the three-figure person code: index 0 gives
    /// "Hero/Hero_" plus the code, index 2 gives "Hero_Clothes_2/Hero_" plus the code.
    /// </summary>
    public GameObject PopHeroModelFromHeroPersonCode(GameObject parent, string heroPersonCode, int clothesIndex, bool keepLocalPos = false, bool keepLocalRot = false, bool keepLocalScale = false)
    {
        string heronName = string.Empty;

        switch (clothesIndex)
        {
            case 0:
                heronName = "Hero/Hero_" + Util.GetThreeFiguresNoStr(heroPersonCode);
                break;

            default:
                heronName = string.Format("Hero_Clothes_{0}/Hero_{1}", clothesIndex, Util.GetThreeFiguresNoStr(heroPersonCode));
                break;
        }

        // When the pool has no such model, the default clothes model of person code 509 is popped
        // instead.
        GameObject heroModelGo = _heroModelPool.Pop(parent, heronName, keepLocalPos, keepLocalRot, keepLocalScale);

        // 피규어 스킨이 없으면 임시로 에코 스킨을 끼워준다.
        if (heroModelGo == null)
        {
            string echoHeroCode = "509";
            heronName = "Hero/Hero_" + Util.GetThreeFiguresNoStr(echoHeroCode);
            heroModelGo = _heroModelPool.Pop(parent, heronName, keepLocalPos, keepLocalRot, keepLocalScale);
        }

        // If both pops fail, the assert fires and the GetComponent call below throws.
        Util.Assert(heroModelGo != null, "");

        SkeletonAnimation sa = heroModelGo.transform.GetComponent<SkeletonAnimation>();

        if (sa != null)
        {
            if (sa.skeleton != null)
            {
                // Colour is reset to opaque white, so a model given back with a tint or fade comes
                // out clean.
                sa.skeleton.a = 1;
                sa.skeleton.r = 1;
                sa.skeleton.g = 1;
                sa.skeleton.b = 1;
            }

            if (sa.state != null)
            {
                // Every popped model starts the looping Idle animation on track 0.
                sa.state.SetAnimation(0, "Idle", true);
            }
        }

        return heroModelGo;
    }

    /// <summary>
    /// Resolves the hero code to its person code and unloads that person's default model.
    /// </summary>
    public void PopHeroModelResourceUnload(string heroCode)
    {
        PopHeroModelFromHeroPersonCodeResourceUnload(Util.GetHeroPersonCode(heroCode).ToString());
    }

    public void PopHeroModelFromHeroPersonCodeResourceUnload(string heroPersonCode)
    {
        // Only the clothes 0 path is unloaded; models loaded under Hero_Clothes_ paths are not.
        string heronName = "Hero/Hero_" + Util.GetThreeFiguresNoStr(heroPersonCode);

        _heroModelPool.UnloadResoruce(heronName);
    }

    /// <summary>
    /// Returns a model obtained from PopHeroModel to the pool.
    /// </summary>
    public void GiveBackHeroModel(GameObject go)
    {
        _heroModelPool.GiveBack(go);
    }

    /// <summary>
    /// Reports whether a click handler is registered under the key.
    /// </summary>
    public bool IsResKey(object key)
    {
        return _uiBtnOnClickHandlerTable.ContainsKey(key);
    }

    /// <summary>
    /// The first handler for a key wins; a second registration under the same key is ignored.
    /// </summary>
    public void RegisterUiBtnOnClickHandler(object key, UiBtnOnClickHandler handler)
    {
        if (_uiBtnOnClickHandlerTable.ContainsKey(key) == false)
            _uiBtnOnClickHandlerTable[key] = handler;
    }

    /// <summary>
    /// Besides removing the handler, it records it in the delete table so an OnClick already
    /// dispatching skips it for the rest of that click.
    /// </summary>
    public void UnregisterUiBtnOnClickHandler(object key)
    {
        if (_uiBtnOnClickHandlerTable.ContainsKey(key))
        {
            if (!_uiBtnOnClickHandlerDeleteTable.ContainsKey(key))
            {
                _uiBtnOnClickHandlerDeleteTable.Add(key, _uiBtnOnClickHandlerTable[key]);
            }
            _uiBtnOnClickHandlerTable.Remove(key);
        }
    }

    /// <summary>
    /// Replaces any handler already registered under the key.
    /// </summary>
    public void RegisterGameEventHandler(object key, GameEventHandler handler)
    {
        if (_gameEventHandlerTable.ContainsKey(key))
        {
            _gameEventHandlerTable.Remove(key);
        }

        _gameEventHandlerTable.Add(key, handler);
    }

    public void UnregisterGameEventHandler(object key)
    {
        if (_gameEventHandlerTable.ContainsKey(key))
        {
            _gameEventHandlerTable.Remove(key);
        }
    }

    /// <summary>
    /// Runs bubble speech on the tool cinema when one exists, otherwise on the dungeon's cinema
    /// player, which then must exist or this throws.
    /// </summary>
    public IEnumerator StartCinemaBubbleSpeech(List<string> bubbleSpeechNode)
    {
        if (Pj1._toolCinema != null)
        {
            yield return StartCoroutine(Pj1._toolCinema._bubbleMgr.Speech(bubbleSpeechNode));
        }
        else
        {
            yield return StartCoroutine(Pj1._dungeon._cinemaPlayer._bubbleMgr.Speech(bubbleSpeechNode));
        }
    }

    /// <summary>
    /// Requires an active tutorial manager with an event player.
    /// </summary>
    public IEnumerator StartTutorialBubbleSpeech(List<string> bubbleSpeechNode)
    {
        yield return StartCoroutine(Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().Speech(bubbleSpeechNode));
    }

    public IEnumerator StartCreateItem(CommonItem.SendItemData data)
    {
        yield return StartCoroutine(CommonItem.CreatedItem(data));
    }

    /// <summary>
    /// Waits for the loading window's function when one is set; otherwise it ends at once.
    /// </summary>
    public IEnumerator StartLoading()
    {
        if (Pj1._loadingWindow._loadingWindowFunc != null)
        {
            yield return StartCoroutine(Pj1._loadingWindow._loadingWindowFunc());
        }
    }

    /// <summary>
    /// Appends one callback under the key; the first callback for a key also sets its play index to
    /// 0, while later ones keep the current index.
    /// </summary>
    public void FxCallbackAdd(string key, FxCallBack fxCallback)
    {
        if (callBackList.ContainsKey(key))
        {
            callBackList[key].Add(fxCallback);
        }
        else
        {
            List<FxCallBack> list = new List<FxCallBack>();
            list.Add(fxCallback);
            callBackList.Add(key, list);
            loopIndex[key] = 0;
        }
    }

    /// <summary>
    /// Stores the caller's list itself, so later changes to that list affect playback; replacing an
    /// existing key's list keeps its play index.
    /// </summary>
    public void FxCallbackAdd(string key, List<FxCallBack> fxCallback)
    {
        if (!callBackList.ContainsKey(key))
        {
            callBackList.Add(key, fxCallback);
            loopIndex[key] = 0;
        }
        else
        {
            callBackList[key] = fxCallback;
        }
    }

    /// <summary>
    /// Returns the live list for the key, or null when there is none.
    /// </summary>
    public List<FxCallBack> GetFxCallBack(string key)
    {
        if (callBackList.ContainsKey(key))
        {
            return callBackList[key];
        }

        return null;
    }
    
    /// <summary>
    /// Drops every sequence; running PlayFxCallback coroutines exit at their next key check.
    /// </summary>
    public void FxCallbackClear()
    {
        callBackList.Clear();
        loopIndex.Clear();
    }
    
    /// <summary>
    /// Removes one sequence. With isSkip the last callback of the list runs first, so skipping
    /// still reaches the sequence's final effect; a running PlayFxCallback for the key exits at its
    /// next key check.
    /// </summary>
    public void FxCallbackClear(string key, bool isSkip = false)
    {
        if (callBackList.ContainsKey(key))
        {
            if (BuildConfig._config == BuildConfig.Config.DEV)
            {
                Util.Print(string.Format("FxCallbackClear key:{0}", key));
            }

            if (isSkip)
            {
                callBackList[key][callBackList[key].Count-1].EventCallBack.Invoke();
            }

            StopCoroutine(key);
            callBackList.Remove(key);
            loopIndex.Remove(key);
        }
    }

    /// <summary>
    /// Number of keys that currently have a sequence.
    /// </summary>
    public int CallbackCount
    {
        get
        {
            return callBackList.Count;
        }
    }

    /// <summary>
    /// Optionally registers a list, then starts playback from the key's stored index; it asserts
    /// and returns when no key has any sequence, but does not check this particular key.
    /// </summary>
    public void FxCallbackPlay(string key, List<FxCallBack> fxCallback = null) 
    {
        if (fxCallback != null)
        {
            FxCallbackAdd(key, fxCallback);
        }

        if (callBackList.Count == 0)
        {
            Util.Assert(false, "");
            return;
        }
        
        StartCoroutine(PlayFxCallback(key));
    }

    /// <summary>
    /// Runs one step and recurses: wait the step's startDelay, invoke it, and clear the key if it
    /// was the last; otherwise wait its length, advance the index and recurse. With A (delay 0.5,
    /// length 1) and B (delay 0), A fires at 0.5 s, B at 1.5 s, and the key is then cleared.
    /// </summary>
    private IEnumerator PlayFxCallback(string key)
    {
        Util.Print(string.Format("PlayFxCallback key:{0}", key));

        if (!loopIndex.ContainsKey(key))
        {
            yield break;
        }

        int index = loopIndex[key];
        if (index >= callBackList[key].Count)
        {
            yield break;
        }

        float startDelay = callBackList[key][index].startDelay;
        yield return new WaitForSeconds(startDelay);
        // The key may be cleared during the delay, which ends playback.
        if(!callBackList.ContainsKey(key))
        {
            yield break;
        }

        // If the list was replaced by a shorter one during the delay, the last entry is played
        // instead.
        if (index >= callBackList[key].Count)
        {
            index = callBackList[key].Count-1;
        }
        float length = callBackList[key][index].length;
        callBackList[key][index].EventCallBack.Invoke();

        // A callback may have cleared the key while running.
        if(!loopIndex.ContainsKey(key))
        {
            yield break;
        }

        // After the final callback the key is removed, so the sequence plays once.
        if (index == callBackList[key].Count - 1)
        {
            FxCallbackClear(key);
            yield break;
        }

        yield return new WaitForSeconds(length);
        index++;
        loopIndex[key] = index;

        if(!callBackList.ContainsKey(key))
        {
            yield break;
        }

        if (index >= callBackList[key].Count)
        {
            yield break;
        }

        yield return StartCoroutine(PlayFxCallback(key));
    }

    /// <summary>
    /// Plays every element of an enumerator in order with the same delay, invoke and length waits,
    /// ending when MoveNext fails; it keeps no per-key state, so the clear methods do not affect
    /// it.
    /// </summary>
    private IEnumerator PlayFxCallback(List<FxCallBack>.Enumerator cb)
    {
        if (!cb.MoveNext())
            yield break;

        float startDelay = cb.Current.startDelay;
        yield return new WaitForSeconds(startDelay);
        float length = cb.Current.length;
        cb.Current.EventCallBack.Invoke();
        yield return new WaitForSeconds(length);
        yield return StartCoroutine(PlayFxCallback(cb));
    }

    /// <summary>
    /// Invokes the callback at the key's current index once, without advancing the index.
    /// </summary>
    private IEnumerator PlayCallback(string key)
    {
        callBackList[key][loopIndex[key]].EventCallBack.Invoke();
        yield return null;
    }

    /// <summary>
    /// Downloads profile images for the friend info list in order, one at a time. Before each step
    /// and after each download it checks that the request code is still valid, so a newer request
    /// stops this one and late images are dropped. Each image goes to the cell named "FbFriend_"
    /// plus the list index under the scroll view.
    /// </summary>
    private IEnumerator RequestSnsFriendsProfileImage(int requestCode)
    {
        if (FriendsInvite.IsRequestSnsFriendsProfileImageValid(requestCode) && FriendsInvite._facebookFriendInfoList != null)
        {
            for (
                    int i = 0;
                    FriendsInvite.IsRequestSnsFriendsProfileImageValid(requestCode) && i < FriendsInvite._facebookFriendInfoList.Count;
                    i++
                )
            {
                // Entries are read as string-keyed dictionaries; only those with a profileImageURL
                // are downloaded.
                Dictionary<string, object> infoDict = FriendsInvite._facebookFriendInfoList[i] as Dictionary<string, object>;
                if (infoDict.ContainsKey("profileImageURL"))
                {
                    WWW www = new WWW(infoDict["profileImageURL"] as string);
                    yield return www;

                    if (FriendsInvite.IsRequestSnsFriendsProfileImageValid(requestCode))
                    {
                        Transform cell = FriendsInvite._verticalScrollGo.transform.Find(string.Format("scroll_view_item_parent/{0}{1}", "FbFriend_", i));
                        if (cell != null)
                        {
                            FriendInviteListScrollCell.SetProfileImage(cell, www.texture);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Downloads one cell's profile image, applying it only if the cell still exists and still
    /// holds the same URL string.
    /// </summary>
    private IEnumerator RequestSnsFriendProfileImage(int cellDataIdx)
    {
        if (cellDataIdx < FriendsInvite._cellDataList.Count && FriendsInvite._cellDataList[cellDataIdx]._infoDict != null && FriendsInvite._cellDataList[cellDataIdx]._infoDict.ContainsKey("profileImageURL") && FriendsInvite._cellDataList[cellDataIdx]._go != null)
        {
            string profileImageURL = FriendsInvite._cellDataList[cellDataIdx]._infoDict["profileImageURL"] as string;

            WWW www = new WWW(profileImageURL);
            yield return www;

            // The URL is compared by reference through the object cast, so a cell reassigned
            // meanwhile, even to an equal URL string held in another object, does not get the
            // image.
            if (cellDataIdx < FriendsInvite._cellDataList.Count && FriendsInvite._cellDataList[cellDataIdx]._infoDict != null && FriendsInvite._cellDataList[cellDataIdx]._infoDict.ContainsKey("profileImageURL") && FriendsInvite._cellDataList[cellDataIdx]._infoDict["profileImageURL"] == (object)profileImageURL && FriendsInvite._cellDataList[cellDataIdx]._go != null)
            {
                FriendInviteListScrollCell.SetProfileImage(FriendsInvite._cellDataList[cellDataIdx]._go.transform, www.texture);
            }
        }
    }

}
