/*
 * Runs the intro scene as a state machine advanced once per frame. The order is: splash image;
 * then, in release builds that are not QA, a routine check and a version check; an optional policy
 * step; the title screen; data download; additive loading of the Game scene; and a loading phase,
 * after which it destroys its own pages and object. Awake builds every UI page up front and hides
 * it, and each step polls a manager's IsEnd before moving on. Exceptions in Awake are reported,
 * while in Update only the first exception is reported.
 */
using UnityEngine;

public class titleMain : MonoBehaviour
{
	private enum SPLASHSTEP
	{
		LOGO = 0,
		TITLE,
		ROUTINECHECK,
		VERSION,
		POLICY,
		DOWNLOAD,
		DBCREATEPRE,
		DBCREATE,
		CHANGELOGIN
	}

	public float _splashChangeTime = 2.0f;
	private GameObject[] _splashImgPage = new GameObject[1];
	public GameObject _backGroundPage = null;
	private GameObject _messagePage = null;
	public GameObject _processBar = null;
	
	private RoutineCheckMgr _routineCheckMgr = new RoutineCheckMgr();
	private VersionCheckMgr _versionCheckMgr = new VersionCheckMgr();
	private PolicyMgr _policyMgr = new PolicyMgr();
	private DownloadMgr _downloadMgr = new DownloadMgr();
	private LoadingMgr _loadingMgr = new LoadingMgr();
	public TitlePopup _titlePopup;

	private float _timer = 0.0f;
	private SPLASHSTEP _titleStep = SPLASHSTEP.LOGO;

	private bool _errorSend = false;

	/// <summary>
	/// Instantiates a prefab under the intro UI Pages root and returns it inactive; callers
	/// activate it when needed.
	/// </summary>
	public static GameObject AddUiPage(string pagePath, bool resetUiMsgHandler = true)
	{
		GameObject uiRoot = GameObject.Find("/Intro/UI Root (2D)/Pages");
		
		GameObject pageGo = Util.AddChild(uiRoot, ResourcesBundle.Load(pagePath) as GameObject, false);
		pageGo.SetActive(false);
		if (resetUiMsgHandler)
		{
			Util.RegisterUIButtonMessage(pageGo);
		}

		return pageGo;
	}

	/// <summary>
	/// Index of the splash page currently shown. Start shows page 0 after Awake has hidden all of
	/// them.
	/// </summary>
	private int _splashStep = 0;
	private void Awake()
	{
		try
		{
			Pj1._titleMain = this;
			
			Handheld.PlayFullScreenMovie("downloaded_from_play_splash_final.mp4", Color.black, FullScreenMovieControlMode.Hidden);
			Input.multiTouchEnabled = false;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Caching.maximumAvailableDiskSpace = 524288000;	// 500MB
			
			OptionConfig.LoadSystemData();
			OptionConfig.LoadLanguageData();
			OptionConfig.LoadServerMCC();
			
			// Adding the component runs its Awake immediately, so the popup page exists before the
			// pages below are created.
			_titlePopup = gameObject.AddComponent<TitlePopup>();
			
			_messagePage = AddUiPage("Lobby/UI_Intro_Message");
			if (_messagePage != null)
			{
				_messagePage.SetActive(false);
			}
			UISprite msgSprite = _messagePage.transform.FindChild("Anchor/PagePanel/TouchMessageSprite").GetComponent<UISprite>();
			msgSprite.spriteName = Pj1._languageCode;
			
			Util.AdjustOrthographicSize(GetComponentsInChildren<Camera>(), GameObject.Find("Intro").transform, false);

			_splashImgPage[0] = AddUiPage("Lobby/UI_Intro_SplashImgPage1");
			for (int i = 0; i < _splashImgPage.Length; ++i)
			{
				_splashImgPage[i].SetActive(false);
			}

			_backGroundPage = AddUiPage("Lobby/TitleSpine_Animation");
			if (_backGroundPage != null)
			{
				string path = string.Empty;
				// Shows the title child named after the language code for the four listed
				// languages, and the global title child for any other code.
				switch (Pj1._languageCode)
				{
				case "zh-cn":
				case "zh-tw":
				case "ja-jp":
				case "ko":
					path = string.Format("Anchor/PagePanel/Title/{0}", Pj1._languageCode);
					break;
				default:
					path = string.Format("Anchor/PagePanel/Title/{0}", "global");
					break;
				}
				_backGroundPage.transform.FindChild(path).gameObject.SetActive(true);
				_backGroundPage.transform.FindChild("Anchor/PagePanel/Version").GetComponent<UILabel>().text = string.Format("v {0} ({1})", Version.GetCurViewVersion(), Version.GetBuildTime());
				_backGroundPage.SetActive(false);
			}

			_processBar = AddUiPage("Lobby/Progress Bar");
			
			_routineCheckMgr.Init(gameObject);
			_versionCheckMgr.Init(gameObject);
			_downloadMgr.Init(_processBar);
			_loadingMgr.Init(_processBar);
		}
		catch (System.SystemException e)
		{
			ErrorReport.SendErrorReportBugSnap(e, false);
		}
	}

	private void Start()
	{
		_splashImgPage[_splashStep].SetActive(true);
	}

	private void Update()
	{
		try
		{
			switch (_titleStep)
			{
			case SPLASHSTEP.LOGO:
				_timer += Time.deltaTime;
				// Example with one splash page and 2 s: after 2 s page 0 is hidden, _splashStep
				// becomes 1, which equals the array length, so the flow leaves LOGO.
				if (_timer >= _splashChangeTime)
				{
					_splashImgPage[_splashStep].SetActive(false);
					++_splashStep;
					if (_splashStep < _splashImgPage.Length)
					{
						_splashImgPage[_splashStep].SetActive(true);
					}
					else
					{
						if (BuildConfig._config == BuildConfig.Config.RELEASE && !BuildConfig._isQA)
						{
							_titleStep = SPLASHSTEP.ROUTINECHECK;
							_routineCheckMgr.Activate();
						}
						else
						{
							ChangeTitle();
						}
					}
					_timer = 0.0f;
				}
				break;
			case SPLASHSTEP.ROUTINECHECK:
				_routineCheckMgr.Update();
				if (_routineCheckMgr.IsEnd())
				{
					_titleStep = SPLASHSTEP.VERSION;
					_versionCheckMgr.Activate();
				}
				break;
			case SPLASHSTEP.VERSION:
				_versionCheckMgr.Update();
				if (_versionCheckMgr.IsEnd())
				{
					// The policy step runs only on first login with the Korean language code;
					// every other case goes straight to the title.
					if (HtLocalLoginData.IsFirstLogin() && Pj1._languageCode == "ko")
					{
						_titleStep = SPLASHSTEP.POLICY;
						_policyMgr.Init();
					}
					else
					{
						ChangeTitle();
					}
				}
				break;
			case SPLASHSTEP.POLICY:
				if (_policyMgr.IsEnd())
				{
					_policyMgr.Uninit();
					ChangeTitle();
				}
				break;
			// Entered through ChangeTitle and left on the next frame: this step starts the
			// download and hides the message page.
			case SPLASHSTEP.TITLE:
				if (_backGroundPage != null)
				{
					_titleStep = SPLASHSTEP.DOWNLOAD;
					_downloadMgr.Start();
					if (_messagePage != null)
					{
						_messagePage.SetActive(false);
					}
				}
				else
				{
					_titleStep = SPLASHSTEP.DOWNLOAD;
					_downloadMgr.Start();
					if (_messagePage != null)
					{
						_messagePage.SetActive(false);
					}
				}
				break;
			case SPLASHSTEP.DOWNLOAD:
				_downloadMgr.Update();
				if (_downloadMgr.IsEnd())
				{
					_titleStep = SPLASHSTEP.DBCREATEPRE;

					// The Game scene loads on top of the intro. DBCREATEPRE then checks each frame
					// until Pj1._gameMgr is non-null.
					Application.LoadLevelAdditive("Game");
				}
				break;
			case SPLASHSTEP.DBCREATEPRE:
				if (Pj1._gameMgr != null)
				{
					Pj1._gameMgr.AdjustOrthographicSize();
					_loadingMgr.Start();
					// The background page is handed to the game manager rather than destroyed in
					// DBCREATE.
					if (_backGroundPage != null)
					{
						Util.AttachUiPage(_backGroundPage, false);
						Pj1._gameMgr._backGroundPage = _backGroundPage;
					}

					// Turns off every camera under this object, so the intro no longer renders
					// itself.
					Camera[] cameras = GetComponentsInChildren<Camera>();
					for (int i = 0; i < cameras.Length; ++i)
					{
						cameras[i].gameObject.SetActive(false);
					}
					
					_titleStep = SPLASHSTEP.DBCREATE;
				}
				break;
			case SPLASHSTEP.DBCREATE:
				_loadingMgr.Update();
				if (_loadingMgr.IsEnd())
				{
					// Destroys the intro pages and this object, but not _backGroundPage, whose
					// ownership moved to the game manager.
					for (int i = 0; i < _splashImgPage.Length; ++i)
					{
						Destroy(_splashImgPage[i]);
					}
					Destroy(_messagePage);
					Destroy(_processBar);
					_processBar = null;

					Destroy(gameObject);
					Pj1._titleMain = null;
					
					ResourcesBundle.UnloadUnusedAssets();
				}
				break;
			// No code in this class ever sets this step, and it does nothing.
			case SPLASHSTEP.CHANGELOGIN:
				break;
			}
		}
		catch (System.SystemException e)
		{
			// _errorSend limits reporting to the first exception; without it, a failure that
			// repeats every frame would be reported every frame.
			if (!_errorSend)
			{
				_errorSend = true;
				ErrorReport.SendErrorReportBugSnap(e, false);
			}
		}
	}

	/// <summary>
	/// Enters TITLE: shows the background, initializes sound, applies graphic set 2 when
	/// Util.GetIphonePlatform returns 4 on iPhone, and starts the title music.
	/// </summary>
	private void ChangeTitle()
	{
		_titleStep = SPLASHSTEP.TITLE;

		if (_backGroundPage != null)
		{
			_backGroundPage.SetActive(true);
		}

		Pj1._soundMgr.Init();

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string iphonePf = Util.GetIphonePlatform();
			if (iphonePf == "4")
			{
				OptionConfig.SetGraphicSet(2);
			}
		}

		Pj1._soundMgr.AddBgm("bgm_title");
	}

}
