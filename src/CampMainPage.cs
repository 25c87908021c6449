/*
 * Runs the camp hub page: it builds the camp UI once in Init, shows and refreshes it in Activate,
 * hides it in Deactivate, and per frame in Update drives button press animations, a two-view
 * horizontal scroll between a team view and a shop view, and idle animations for four shop NPCs.
 * Activate and OnGameEvent form a request chain in which attendance, mail and friend-list results
 * decide when the event-bonus request is sent, and its result then triggers the supply-contract
 * requests. OnClick maps button object names to page changes, popups and the scroll move, and is
 * also called from the drag handling in Update.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.IO;
using UnityEngine;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using VELSABEX;


/// <summary>
/// Page stays hidden between Init and Activate, and Uninit only tears down when _isInit is set, so
/// Init must run before any other member is used.
/// </summary>
public class CampMainPage : BasePage {
	/// <summary>
	/// Names a scroll direction; None means no animated move is running.
	/// </summary>
	private enum CampViewMoveState {
		None,
		TeamToShop,
		ShopToTeam,
	}

	public const int kCampLayerIdx = 0;
	public const int kCampPopupLayerIdx = 2;
	/// <summary>
	/// Horizontal touch distance, in screen pixels, past which a drag commits to switching views
	/// instead of following the finger.
	/// </summary>
	private const float dragLength = 200.0f;


	private GameObject _pageUi;

	/// <summary>
	/// Hero models taken from the game manager pool, in HeroSlot order: entry i sits under
	/// HeroSlot_i, and ClearHeroGoList relies on that index match to hide the right name slot.
	/// </summary>
	private List<GameObject> _heroGoList = new List<GameObject>();
	private HeroAnimation _heroAni;

	/// <summary>
	/// Move in progress; Update animates while this is not None, and OnClick ignores buttons during
	/// it.
	/// </summary>
	private CampViewMoveState _campViewMoveState = CampViewMoveState.None;
	/// <summary>
	/// Holds the direction of the next move, not the view shown: TeamToShop means the team view is
	/// on screen (scroll x 0) and ShopToTeam means the shop view is on screen (scroll x -1280).
	/// </summary>
	private CampViewMoveState _curCampViewState = CampViewMoveState.TeamToShop;
	private float _campViewMoveStartTime = 0.0f;
	private GameObject _btnShopViewGo;
	private GameObject _btnTeamViewGo;
	/// <summary>
	/// Scroll position the drag offset is added to; Update sets its x to the end position after
	/// each finished move.
	/// </summary>
	private Vector3 defaultScrollPos = Vector3.zero;

	/// <summary>
	/// Indexes fixed by Init: 1 friend, 3 heropic, 6 quest, 7 message; other code reaches the New
	/// marks through these indexes.
	/// </summary>
	private GameObject[] _campBtnGo = new GameObject[11];
	private UIButtonMessage[] _campBtnMessage = new UIButtonMessage[11];
	/// <summary>
	/// Last seen press state per button, so Update plays a press or idle animation only when the
	/// state changes, not every frame.
	/// </summary>
	private bool[] _campBtnPress = new bool[11];
	private Animator[] _campBtnAnimator = new Animator[11];
	private GameObject _dispatchCompleteNewMarkGo = null;

	private SkeletonAnimation _npcPicAnimationSkeleton = null;
	private SkeletonAnimation _npcItemAnimationSkeleton = null;
	private SkeletonAnimation _npcSmithAnimationSkeleton = null;
	private SkeletonAnimation _npcGambleAnimationSkeleton = null;

	/// <summary>
	/// Each NPC pair is a clip duration and an elapsed timer; when the timer reaches the duration,
	/// Update picks the next clip and reloads the duration from it.
	/// </summary>
	private float _npcPicAnimationTime = 0f;
	private float _npcPicAnimationTimer = 0f;
	private float _npcItemAnimationTime = 0f;
	private float _npcItemAnimationTimer = 0f;
	private float _npcSmithAnimationTime = 0f;
	private float _npcSmithAnimationTimer = 0f;
	private float _npcGambleAnimationTime = 0f;
	private float _npcGambleAnimationTimer = 0f;
	/// <summary>
	/// Counts Activate calls so the fade in Activate runs only on the first one.
	/// </summary>
	private int _activeCnt = 0;

	private AttendanceCheckPage _attendanceCheckPage = null;

	public GameObject _thessiaBtnGo = null;

	// 밀릴려는 가이드 강제로 밈
	public static bool dragLock = false;
	/// <summary>
	/// Drag tracking: startInputPosX is the first touch x of a gesture, curInputPosX the latest,
	/// and setMousePosX says a gesture has started; every path that ends a gesture resets all three
	/// together.
	/// </summary>
	private bool setMousePosX = false;
	private float startInputPosX = 0f;
	private float curInputPosX = 0f;

	private string _reservedNextPageAfterHeropicStock = string.Empty;

	// for cbt2
	private CbtSurvey _cbtSurvey = null;

	// Activate() 마다 인앱 복구가 중복 호출되지 않도록 하는 플래그이다.
	private static bool _campActiveRestoreCalled = false;

	/// <summary>
	/// Set outside the shown code; Update consumes it and _promotionShowCnt keeps the promotion
	/// popup to one showing per process.
	/// </summary>
	public static bool _popupPromotionShow = false;
	private static int _promotionShowCnt = 0;


	public override string GetPageName() {
		return "CampMainPage";
	}

	public override void Init() {
		base.Init();

		// Several lookups below use Find on children that may be inactive, so the page is switched
		// on during setup and switched off again at the end of Init.
		_pageUi = Util.AddUiPage(9, "UiPage/UI_Camp_MainPage_Temp");
		Util.RegisterUIButtonMessage(_pageUi);


		Transform trans = _pageUi.transform;

		_btnShopViewGo = trans.FindChild("Anchor/ScrollView/Bn_CampShopView").gameObject;
		_btnTeamViewGo = trans.FindChild("Anchor/ScrollView/Bn_CampTeamView").gameObject;

		_npcPicAnimationSkeleton = trans.FindChild("Anchor/ScrollView/Bn_ShopHeropic/NPC_puzzle_s").GetComponent<SkeletonAnimation>();
		// Starting durations come from the standard loops, so the first random pick in Update
		// happens after one standard cycle.
		_npcPicAnimationTime = Ani.GetDur(_npcPicAnimationSkeleton, "puzzle_standard");

		_npcItemAnimationSkeleton = trans.FindChild("Anchor/ScrollView/Bn_ShopItem/NPC_basic_s").GetComponent<SkeletonAnimation>();
		_npcItemAnimationTime = Ani.GetDur(_npcItemAnimationSkeleton, "bassic_stand");

		_npcGambleAnimationSkeleton = trans.FindChild("Anchor/ScrollView/Bn_ShopGamble/NPC_Gamble_s").GetComponent<SkeletonAnimation>();
		_npcGambleAnimationTime = Ani.GetDur(_npcGambleAnimationSkeleton, "gambel_standard");

		_npcSmithAnimationSkeleton = trans.FindChild("Anchor/ScrollView/Bn_ShopBlacksmith/NPC_Smith_s").GetComponent<SkeletonAnimation>();
		_npcSmithAnimationTime = Ani.GetDur(_npcSmithAnimationSkeleton, "smith_standard");

		Pj1._dailyQuestMgr.InitQuestUi(_pageUi);

		_pageUi.SetActive(true);	// 초기화시 UI를 모두 등록하니 Active시키고 다시 UI Find들을 해줘야한다.

		{
			_campBtnGo[0] = trans.FindChild("Anchor/Menu/Bn_Deploy").gameObject;
			_campBtnGo[1] = trans.FindChild("Anchor/Menu/Bn_Friend").gameObject;
			_campBtnGo[2] = trans.FindChild("Anchor/Menu/Bn_Hero").gameObject;
			_campBtnGo[3] = trans.FindChild("Anchor/Menu/Bn_Heropic").gameObject;
			_campBtnGo[4] = trans.FindChild("Anchor/Menu/Bn_OpenDevMenu").gameObject;
			_campBtnGo[5] = trans.FindChild("Anchor/Menu/Bn_Pvp").gameObject;
			_campBtnGo[6] = trans.FindChild("Anchor/Menu/Bn_Quest").gameObject;
			_campBtnGo[7] = trans.FindChild("Anchor/Menu/Bn_Message").gameObject;
			_campBtnGo[8] = trans.FindChild("Anchor/Menu/Bn_Picture").gameObject;
			_campBtnGo[9] = trans.FindChild("Anchor/Menu/Bn_Stock").gameObject;
			_campBtnGo[10] = trans.FindChild("Anchor/Menu/Bn_World").gameObject;
			// The quest button's New mark doubles as the dispatch-complete mark that
			// RefreshDispatchCompleteNewMark and the Bn_Quest click toggle.
			_dispatchCompleteNewMarkGo = _campBtnGo[6].transform.FindChild("animation/New").gameObject;

			for (int i = 0; i < _campBtnGo.Length; ++i) {
				_campBtnMessage[i] = _campBtnGo[i].GetComponent<UIButtonMessage>();
				_campBtnPress[i] = false;

				// Buttons without an animation child keep a null animator, and Update and
				// CampIconAnimationDisable skip them.
				Transform animationTrans = _campBtnGo[i].transform.FindChild("animation");
				if (animationTrans != null) {
					_campBtnAnimator[i] = animationTrans.GetComponent<Animator>();
				}
			}
		}

		_thessiaBtnGo = trans.FindChild("Anchor/ScrollView/Bn_Thessia").gameObject;

		_heroAni = trans.FindChild("Anchor/ScrollView/HeroAnimationController").GetComponent<HeroAnimation>();
		// Taken as the team-view resting position before any drag or move changes it.
		defaultScrollPos = trans.FindChild("Anchor/ScrollView").localPosition;

		// for cbt2
		_cbtSurvey = new CbtSurvey();
		_cbtSurvey.Init(trans.FindChild("Anchor/Menu/Bn_Survey").gameObject);
		// for cbt2 (end)


		_attendanceCheckPage = new AttendanceCheckPage();
		_attendanceCheckPage.Init();

		_pageUi.SetActive(false);
	}

	/// <summary>
	/// Returns the page's pooled hero models before destroying the UI, so the pool gets them back
	/// while their parents still exist.
	/// </summary>
	public override void Uninit() {
		if (!_isInit) {
			return;
		}
		_dispatchCompleteNewMarkGo = null;

		_attendanceCheckPage.Uninit();
		_attendanceCheckPage = null;

		// for cbt2
		_cbtSurvey.Uninit();
		_cbtSurvey = null;
		// for cbt2 (end)

		Pj1._dailyQuestMgr.UninitQuestUi();

		_btnTeamViewGo = null;
		_btnShopViewGo = null;
		ClearHeroGoList();
		UnityEngine.Object.Destroy(_pageUi);
		base.Uninit();
	}

	public override void Activate() {
		base.Activate();
		// Clears any drag left from the last time the page was shown, so the first touch starts a
		// fresh gesture.
		setMousePosX = false;
		startInputPosX = 0f;
		curInputPosX = 0f;
		_pageUi.SetActive(true);

		if (!_campActiveRestoreCalled && BuildConfig._platform != BuildConfig.Platform.Android)		// Android는 아래 Pj.dll쪽에서 호출한다.
		{
			HtHive.InappRestore();
			_campActiveRestoreCalled = true;
		}

		Util.RestorePlayTimeScale();

		Pj1._soundMgr.AddBgm("bgm_camp");

		// Post-increment: the test sees 0 only on the very first activation.
		if (_activeCnt++ == 0) {
			Util.FadeIn(1, 0.5f, 0); // 게임에서 빠지면 초기화.
		}



		// First activation after login always sends; later ones resend only when no send is
		// pending, the event popup is closed and the stored sale end time has passed.
		if (GameData._userData._firstStart == false) // 로그인 후 최초 1회 보내진다.
		{
			GameData._userData._firstStart = true;
			LimitedSaleDataGechard.SendGechardInfo();
		} else if (LimitedSaleDataGechard.Send == false && Pj1._eventIconPage.IsPopupActive() == false) {
			long curTime = Util.GetUnixTimestampUtcNow(true);
			if (curTime >= GameData._limitedSaleDataGechard.EndDate) {
				LimitedSaleDataGechard.SendGechardInfo();
			}
		}


		Refresh();

		// Attendance takes priority; its result handler in OnGameEvent sends the event-bonus
		// request, so only one path sends it here.
		if (GameData._attendanceData.IsTimeToCheck()) {
			Pj1.RequestWww("event_attendance_check", Protocol.AttendanceCheck.MakeInput());
		} else if (GameData._messageData.CanRequestMsgList(GetPageName()) == false && Friend.CanRequestFreqList(GetPageName()) == false)		// 메일, 친구목록 서버데이터가 갱신될 수 있는 타이밍에는 생성과 시간체크를 하지 않도록 한다.
		{
			Pj1.RequestWww("event_bonus_info", Protocol.EventInfo.MakeInput());
		}

		Transform scrollTrans = _pageUi.transform.Find("Anchor/ScrollView");

		// Re-enables every Bn_ child that Deactivate switched off; tutorial and flag checks after
		// this may hide some again, so this must run first.
		for (int i = 0; i < scrollTrans.childCount; ++i) {
			Transform tmp = scrollTrans.GetChild(i);
			if (tmp.gameObject.name.StartsWith("Bn_")) {
				tmp.gameObject.SetActive(true);
			}
		}

		Transform anchorTrans = _pageUi.transform.Find("Anchor/Menu");

		for (int i = 0; i < anchorTrans.childCount; ++i) {
			Transform tmp = anchorTrans.GetChild(i);
			if (tmp.gameObject.name.StartsWith("Bn_")) {
				tmp.gameObject.SetActive(true);
			}
		}

		if (Pj1._tutorialMgr != null) {
			Pj1._tutorialMgr.GetTutorialEventPlayer().ProcessObjectActive();
		}

		// Puts all visible icon animators into the idle state after they were re-enabled.
		CampIconAnimationDisable();

		// 캠프 Daily Quest 버튼이 clear 된경우에만.
		if (TutorialGlobalData._dailyQuestBtnDisable) {
			_thessiaBtnGo.SetActive(false);
		}

		CommonUi._topUiOfCampPage.Active(_pageUi.layer);
		CommonUi._topUiOfCampPage.ActiveCampUserInfo();
		CommonUi.ShowUserLevelUpPopup();

		RefreshDispatchCompleteNewMark();

		_cbtSurvey.Active();

		// The Google Play button shows only on Android, and the notice button is hidden on the
		// review server.
		_pageUi.transform.Find("Anchor/Menu/Bn_googlePGM").gameObject.SetActive(BuildConfig._platform == BuildConfig.Platform.Android);
		_pageUi.transform.Find("Anchor/Menu/Bn_Notice").gameObject.SetActive(Pj1._server == Pj1.Server.Review ? false : true);

		CheckNewMessage();

		_campBtnGo[1].transform.Find("animation/New").gameObject.SetActive(Friend.IsNewFriendReq);



		// Tutorial emphasis: runs only after map 1031 was the last clear, no emphasis is reserved
		// and the out-game tutorial server step is 5.
		if (Pj1._tutorialMgr != null && MapUtil.lastClearMapId == "1031" && TutorialGlobalData._emphasisReservationScene == -1 && TutorialGlobalData._outGame_Tutorial_Server_Step == 5) {
			bool bEmphasisScene = true;
			if (Pj1._tutorialMgr.IsStartTutorial()) {
				bEmphasisScene = false;
			}
			// A running tutorial normally suppresses the emphasis, except when its scene state is
			// 102.
			if (!bEmphasisScene && Pj1._tutorialMgr.GetChangeStatePlayEventScene() == 102) {
				bEmphasisScene = true;
			}

			if (bEmphasisScene) {
				bool canCallHero = false;
				// Stops at the first hero picture that can be called; canCallHero stays false for
				// an empty list.
				foreach (PictureData.HeroPic heroPic in GameData._pictureData._heroPicList) {
					canCallHero = GameData._pictureData.CanCall(Convert.ToInt32(heroPic.code));
					if (canCallHero) {
						break;
					}
				}

				// Picture button wins if a hero can be called and fewer than 5 regular heroes are
				// owned; otherwise Deploy is highlighted when team 0 has fewer than 5 heroes and
				// fewer than owned, e.g. 3 owned and 2 deployed.
				if (canCallHero && GameData._heroData._regularHeroDataList.Count < 5) {
					GameObject go = GameObject.Find("Bn_Picture");
					if (go != null) {
						TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", go);
					}
				} else if (GameData._teamData._teamList[0]._dpHeroList.Count < 5 && GameData._teamData._teamList[0]._dpHeroList.Count < GameData._heroData._regularHeroDataList.Count) {
					GameObject go = GameObject.Find("Bn_Deploy");
					if (go != null) {
						TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", go);
					}
				}
			}
		}

		_campBtnGo[3].transform.Find("animation/New").gameObject.SetActive(GameData._bookData.IsCollectedPrize());

		if (Pj1._dailyQuestMgr != null) {
			Pj1._dailyQuestMgr.SendQuestInfo();
		}

		Pj1._chatMgr.Show(true);
	}

	/// <summary>
	/// Plays the idle state on every active button that has an animator with a controller,
	/// resetting pressed or other states.
	/// </summary>
	private void CampIconAnimationDisable() {
		// State Machine 배터리 문제로 animator enable 끄기
		for (int i = 0; i < _campBtnGo.Length; i++) {
			if ((_campBtnGo[i] != null) && (_campBtnGo[i].activeSelf == true)) {
				Animator anim = _campBtnAnimator[i];
				if (anim != null && anim.runtimeAnimatorController != null) {
					anim.Play("Camp_Icon_Idle");
				}
			}
		}
	}

	/// <summary>
	/// Undoes Activate: hides the Bn_ children, clears the New marks, returns hero models, and
	/// closes the top UI, quest UI, survey, event icons, attendance popup and chat.
	/// </summary>
	public override void Deactivate() {
		_pageUi.SetActive(false);
		ClearHeroGoList();

		Transform scrollTrans = _pageUi.transform.Find("Anchor/ScrollView");
		for (int i = 0; i < scrollTrans.childCount; ++i) {
			Transform tmp = scrollTrans.GetChild(i);
			if (tmp.gameObject.name.StartsWith("Bn_")) {
				tmp.gameObject.SetActive(false);
			}
		}

		Transform anchorTrans = _pageUi.transform.Find("Anchor/Menu");
		for (int i = 0; i < anchorTrans.childCount; ++i) {
			Transform tmp = anchorTrans.GetChild(i);
			if (tmp.gameObject.name.StartsWith("Bn_")) {
				tmp.gameObject.SetActive(false);
			}
		}

		// New marks are switched off here and turned back on by Activate, CheckNewMessage and the
		// refresh helpers only when their data says so.
		_campBtnGo[1].transform.Find("animation/New").gameObject.SetActive(false);
		_dispatchCompleteNewMarkGo.SetActive(false);
		_campBtnGo[7].transform.Find("animation/New").gameObject.SetActive(false);

		base.Deactivate();

		CommonUi._topUiOfCampPage.DeactiveCampUserInfo();
		CommonUi._topUiOfCampPage.Deactive();

		Pj1._dailyQuestMgr.GetDailyQuestUi().Deactivate();

		// for cbt2
		_cbtSurvey.Deactive();

		Pj1._eventIconPage.Deactive();

		if (_attendanceCheckPage != null && _attendanceCheckPage.IsActive()) {
			_attendanceCheckPage.Deactive();
		}

		Util.FadeIn(1, 0.5f, 0);

		Pj1._chatMgr.Hide();
	}

	public override void Update() {
		if (IsActive() == false) // 페이지가 활성화 될 때만 캐릭터를 그린다.
		{
			return;
		}

		// The flag stays set until the popup is shown, so a blocked frame retries on later frames
		// until the tutorial manager is gone or map 1040 is cleared.
		if (_popupPromotionShow) {
			if (_promotionShowCnt == 0) {
				bool showBtn = false;

				if (Pj1._tutorialMgr == null) {
					showBtn = true;
				} else if (MapUtil.CheckClear("1040")) {
					showBtn = true;
				}

				if (showBtn) {
					if (BuildConfig._platform == BuildConfig.Platform.Android) {
						IgaworksUnityPluginAOS.LiveOps.showPopUp("historiapopup");
					} else if (BuildConfig._platform == BuildConfig.Platform.iPhone) {
						LiveOpsPluginIOS.LiveOpsPopupShowPopups("historiapopup");
					}

					_popupPromotionShow = false;
					_promotionShowCnt++;
				}
			}
		}

		// Indexes by _campBtnMessage, which has the same length as the other button arrays filled
		// in Init.
		for (int i = 0; i < _campBtnMessage.Length; ++i) {
			if ((_campBtnAnimator[i] != null) && (_campBtnMessage[i].GetIsPress() != _campBtnPress[i])) {

				if (_campBtnMessage[i].GetIsPress()) {
					_campBtnAnimator[i].Play("Camp_Icon_Pressed");
				} else {
					_campBtnAnimator[i].Play("Camp_Icon_Idle");
				}

				_campBtnPress[i] = _campBtnMessage[i].GetIsPress();
			}
		}

		base.Update();

		// 밀릴려는 가이드 강제로 밈
		if (dragLock) {
			if (setMousePosX) {
				setMousePosX = false;
				startInputPosX = 0f;
				curInputPosX = 0f;
			}
		}



		// scroll





		if (TutorialGlobalData._activeShopPage && !dragLock) {
			// Event 실행 중 소환 이팩트 발생으로 이 예외처리를 한다.

			// 튜토리얼 중에는 스크롤 인풋을 무시한다.
			if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.IsStartTutorial()) {
				// 아무것도 하지 않는다.
			}

			// 네트워크 통신이나 , 옵션창 , 미션창 등등 열려 있을 때는 입력을 받지 않는다.
			else if (!Pj1._optionPopupPage.IsActive()) {


				// 스크롤 인풋 처리

				if (Input.touchCount > 0 && _campViewMoveState == CampViewMoveState.None) {
					// Only the first touch is tracked, and only while no animated move is running.
					float nowInputMosPosX = Input.GetTouch(0).position.x;
					curInputPosX = nowInputMosPosX;

					// Start Input 설정
					if (!setMousePosX) {
						// The first frame of a gesture records the start; movement is measured
						// from the next frame on.
						startInputPosX = nowInputMosPosX;
						setMousePosX = true;
					} else {
						Vector3 defaultScroll = new Vector3();
						// Negative means a leftward drag; e.g. start 600 and now 450 gives -150,
						// which slides the team view to defaultScrollPos.x - 150, while -250
						// passes dragLength and starts the move to the shop.
						float dragSpace = nowInputMosPosX - startInputPosX;


						// 현재 인풋을 따라감
						if (dragSpace < 0) {
							// 왼쪽으로 드래그

							// ShopView면 아무것도 하지않는다.
							if (_curCampViewState == CampViewMoveState.ShopToTeam) {
								// do nothing
							} else if (_curCampViewState == CampViewMoveState.TeamToShop) {
								// 하지만 넘어가지 드래그는 한다.
								if (System.Math.Abs(dragSpace) > dragLength) {
									// ShopView로 간다.
									this.OnClick(_btnShopViewGo);
								}
								// 그게 아니라면 현재 터치에 따라서 슬라이드 해준다.
								else {
									// Drags in the direction of the view already shown are
									// ignored, so only the way toward the other view follows the
									// finger.
									defaultScroll = defaultScrollPos;
									defaultScroll.x = defaultScroll.x + dragSpace;
									_pageUi.transform.Find("Anchor/ScrollView").localPosition = defaultScroll;
								}
							}
						} else {
							// 오른쪽으로 드래그
							if (_curCampViewState == CampViewMoveState.ShopToTeam) {
								// 하지만 넘어가지 드래그는 한다.
								if (System.Math.Abs(dragSpace) > dragLength) {
									// TeamView로 간다.
									this.OnClick(_btnTeamViewGo);
								}
								// 그게 아니라면 현재 터치에 따라서 슬라이드 해준다.
								else {
									defaultScroll = defaultScrollPos;
									defaultScroll.x = defaultScroll.x + dragSpace;
									_pageUi.transform.Find("Anchor/ScrollView").localPosition = defaultScroll;
								}
							} else if (_curCampViewState == CampViewMoveState.TeamToShop) {
								// TeamView면 아무것도 하지않는다.
								// do nothing
							}
						}
					}
				} else if (Input.touchCount == 0) {
					// 터치 땟을 때, 원하는 방향으로 움직이기


					float gapPos = Math.Abs(startInputPosX - curInputPosX);
					// On release, a drag shorter than dragLength snaps back by starting the move
					// toward the view already shown; when no touch was tracked, start and current
					// are both 0 and no move starts.
					if (gapPos < dragLength) {
						if (_curCampViewState == CampViewMoveState.ShopToTeam && curInputPosX > startInputPosX) {
							_campViewMoveState = CampViewMoveState.TeamToShop;
						} else if (_curCampViewState == CampViewMoveState.TeamToShop && curInputPosX < startInputPosX) {
							_campViewMoveState = CampViewMoveState.ShopToTeam;
						}
					}
					// Longer drags have already started a move through OnClick, so only the
					// tracking reset is left here.
					setMousePosX = false;
					startInputPosX = 0f;
					curInputPosX = 0f;
				}
			}
		}






		// Shop-view button shows only when the shop is unlocked, the team view is on screen and
		// nothing is moving; team-view button shows only on the shop view when not moving.
		if (!TutorialGlobalData._activeShopPage) {
			_btnShopViewGo.SetActive(false);
		} else {
			if (_curCampViewState == CampViewMoveState.ShopToTeam) {
				_btnShopViewGo.SetActive(false);
			} else {
				_btnShopViewGo.SetActive(_campViewMoveState == CampViewMoveState.None);
			}
		}

		if (_curCampViewState == CampViewMoveState.TeamToShop) {
			_btnTeamViewGo.SetActive(false);
		} else {
			_btnTeamViewGo.SetActive(_campViewMoveState == CampViewMoveState.None);
		}

		if (Pj1._tutorialMgr != null) {
			// Tutorial playback is paused for the length of a scroll move.
			Pj1._tutorialMgr.SetPause(_campViewMoveState != CampViewMoveState.None);
		}

		if (_campViewMoveState != CampViewMoveState.None) {
			float start = 0.0f;
			float end = 0.0f;

			// Start is re-read from the current position every frame, so each frame eases the
			// remaining distance by the curve value for the elapsed time.
			if (_campViewMoveState == CampViewMoveState.TeamToShop) {
				start = _pageUi.transform.Find("Anchor/ScrollView").localPosition.x;
				end = -1280f;
			} else if (_campViewMoveState == CampViewMoveState.ShopToTeam) {
				start = _pageUi.transform.Find("Anchor/ScrollView").localPosition.x;
				end = 0f;
			} else {
				Util.Assert(false);
			}

			float distance = end - start;

			float curPos = 0.0f;
			float curTime = Time.time - _campViewMoveStartTime;
			if (curTime < 0.5f) {
				// Cosine ease in and out over 0.5 s: the factor is 0 at t=0, 0.5 at t=0.25 and 1
				// at t=0.5; e.g. from 0 toward -1280 the first frame at t=0.25 lands at -640.
				curPos = start + distance * ((Mathf.Cos(Mathf.PI + Mathf.PI * (curTime / 0.5f)) + 1.0f) / 2.0f);
			} else {
				// On completion the quest and NPC icons are refreshed, the position snaps to the
				// end, the drag base moves there and any drag state is dropped.
				Pj1._dailyQuestMgr.GetDailyQuestUi().ReflashThessiaIconState();
				Pj1._dailyQuestMgr.GetDailyQuestUi().ReflashNPCIconState();

				curPos = end;

				_campViewMoveState = CampViewMoveState.None;

				defaultScrollPos.x = end;

				setMousePosX = false;
				startInputPosX = 0f;
				curInputPosX = 0f;
			}

			Vector3 tp = _pageUi.transform.Find("Anchor/ScrollView").localPosition;
			tp.x = curPos;
			_pageUi.transform.Find("Anchor/ScrollView").localPosition = tp;
		}

		if (_pageUi.activeInHierarchy) {
			Transform anchorTrans = _pageUi.transform.Find("Anchor/Menu");
			for (int i = 0; i < anchorTrans.childCount; ++i) {
				Transform tmp = anchorTrans.GetChild(i);
				if (tmp.gameObject.activeInHierarchy) {
					// Picture New mark is re-evaluated every frame while the page UI is visible.
					if (tmp.gameObject.name == "Bn_Picture") {
						bool newPic = GameData._pictureData.IsNew(-1);
						tmp.Find("animation/New").gameObject.SetActive(newPic);
					}
				}
			}
		}


		
		_npcSmithAnimationTimer += Time.deltaTime;
		if (_npcSmithAnimationTimer >= _npcSmithAnimationTime) {
			_npcSmithAnimationTimer = 0f;
			// Range(0, 100) gives 0 to 99, so values 81 to 99 pick the one-shot variant, a 19 in
			// 100 chance each time a clip runs out.
			int rand = UnityEngine.Random.Range(0, 100);
			if (rand > 80) {
				Ani.Play(_npcSmithAnimationSkeleton, "smith_standard2");
				_npcSmithAnimationTime = Ani.GetDur(_npcSmithAnimationSkeleton, "smith_standard2");
			} else {
				Ani.PlayLoop(_npcSmithAnimationSkeleton, "smith_standard");
				_npcSmithAnimationTime = Ani.GetDur(_npcSmithAnimationSkeleton, "smith_standard");
			}
		}

		_npcPicAnimationTimer += Time.deltaTime;
		if (_npcPicAnimationTimer >= _npcPicAnimationTime) {
			_npcPicAnimationTimer = 0f;
			int rand = UnityEngine.Random.Range(0, 100);
			if (rand > 80) {
				Ani.Play(_npcPicAnimationSkeleton, "puzzle_standard2");
				_npcPicAnimationTime = Ani.GetDur(_npcPicAnimationSkeleton, "puzzle_standard2");
			} else {
				Ani.PlayLoop(_npcPicAnimationSkeleton, "puzzle_standard");
				_npcPicAnimationTime = Ani.GetDur(_npcPicAnimationSkeleton, "puzzle_standard");
			}
		}
		
		_npcItemAnimationTimer += Time.deltaTime;
		if (_npcItemAnimationTimer >= _npcItemAnimationTime) {
			_npcItemAnimationTimer = 0f;
			int rand = UnityEngine.Random.Range(0, 100);
			if (rand > 80) {
				Ani.Play(_npcItemAnimationSkeleton, "basic_paper");
				_npcItemAnimationTime = Ani.GetDur(_npcItemAnimationSkeleton, "basic_paper");
			} else {
				Ani.PlayLoop(_npcItemAnimationSkeleton, "bassic_stand");
				_npcItemAnimationTime = Ani.GetDur(_npcItemAnimationSkeleton, "bassic_stand");
			}
		}
		
		_npcGambleAnimationTimer += Time.deltaTime;
		if (_npcGambleAnimationTimer >= _npcGambleAnimationTime) {
			_npcGambleAnimationTimer = 0f;
			int rand = UnityEngine.Random.Range(0, 100);
			if (rand > 80) {
				Ani.Play(_npcGambleAnimationSkeleton, "gambel_lamp");
				_npcGambleAnimationTime = Ani.GetDur(_npcGambleAnimationSkeleton, "gambel_lamp");
			} else {
				Ani.PlayLoop(_npcGambleAnimationSkeleton, "gambel_standard");
				_npcGambleAnimationTime = Ani.GetDur(_npcGambleAnimationSkeleton, "gambel_standard");
			}
		}

		
	}

	/// <summary>
	/// Shows or hides the page UI when it sits behind another page, and resets icon animators to
	/// idle.
	/// </summary>
	public void SetVisibleAsBackground(bool isVisible) {
		_pageUi.SetActive(isVisible);

		CampIconAnimationDisable();
	}

	private void ClearHeroGoList() {
		for (int i = 0; i < _heroGoList.Count; ++i) {
			// Name slot i is hidden before model i goes back to the pool, relying on the slot
			// order kept by Refresh.
			_pageUi.transform.Find(string.Format("Anchor/ScrollView/HeroSlot_{0}/Name", i)).gameObject.SetActive(false);
			GameObject heroGameObject = _heroGoList[i];
			Pj1._gameMgr.GiveBackHeroModel(heroGameObject);
		}
		_heroGoList.Clear();
	}

	/// <summary>
	/// Rebuilds the ace team's hero slots from scratch, so calling it repeatedly does not stack
	/// models.
	/// </summary>
	public void Refresh() {
		ClearHeroGoList();

		TeamData.Team team = GameData.GetTeam(GameData._teamData._aceTeamId);

		// _heroAni gets a new list every time, holding the skeletons of the models placed below in
		// slot order.
		_heroAni.heroAni = new List<SkeletonAnimation>();
		for (int i = 0; i < team._dpHeroList.Count; ++i) {
			TeamData.Team.DpHero dpHero = team._dpHeroList[i];
			HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);

			string nameSlot = string.Format("Anchor/ScrollView/HeroSlot_{0}/Name", i);
			string heroAnchorName = string.Format("Anchor/ScrollView/HeroSlot_{0}/HeroSlot_{0}", i);
			// Label text is the level and the table name on two lines, e.g. level 12 gives "Lv12"
			// then the name.
			string nameString = string.Format("Lv{0}", heroData._level);
			nameString = string.Format("{0}\n{1}", nameString, TableData.GetStr("db_hero", dpHero._code.ToString(), "name"));
			string classSpriteName = Util.GetHeroClassSpriteName(TableData.GetInt("db_hero", dpHero._code.ToString(), "class"));
			string gradeSpriteName = Util.GetHeroGradeSpriteName(dpHero._code.ToString());

			// 히어로 이름과 클래스 아이콘, 등급 아이콘 설정
			_pageUi.transform.Find(string.Format("{0}/Label_Name", nameSlot)).GetComponent<UILabel>().text = nameString;
			_pageUi.transform.Find(string.Format("{0}/Sprite_Class", nameSlot)).GetComponent<UISprite>().spriteName = classSpriteName;
			_pageUi.transform.Find(string.Format("{0}/Sprite_Grade", nameSlot)).GetComponent<UISprite>().spriteName = gradeSpriteName;
			_pageUi.transform.Find(nameSlot).gameObject.SetActive(true);

			_pageUi.transform.Find(heroAnchorName).gameObject.SetActive(true);
			// Model comes from the game manager pool and goes back through ClearHeroGoList.
			GameObject heroGameObject = Pj1._gameMgr.PopHeroModel(_pageUi.transform.Find(heroAnchorName).gameObject, dpHero._code.ToString(), heroData._clothesIndex);
			Ani.Play(heroGameObject.GetComponent<SkeletonAnimation>(), "Idle");
			_heroAni.heroAni.Add(heroGameObject.GetComponent<SkeletonAnimation>());


			_heroGoList.Add(heroGameObject);
		}

		_pageUi.SetActive(true);

		Pj1._dailyQuestMgr.GetDailyQuestUi().ReflashThessiaIconState();

		// Icon 관련.
		Pj1._dailyQuestMgr.GetDailyQuestUi().ReflashNPCIconState();
	}

	/// <summary>
	/// Always returns false after handling the event.
	/// </summary>
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData = null) {
		switch (gameEvent) {
			case Pj1.GameEvent.GechardInfoOutput: {
				LimitedSaleDataGechard.Send = false;
				if (Pj1._eventIconPage != null) {
					Pj1._eventIconPage.ResetIcon(_pageUi.layer + 1, EventIconPage.View.Gechild);
				}
				break;
			}

			case Pj1.GameEvent.HeropicStockOutput: {
				// Navigation target must have been stored before this output arrives; it is used
				// once and then cleared.
				Util.Assert(_reservedNextPageAfterHeropicStock.Length > 0);
				SetNextPage(_reservedNextPageAfterHeropicStock);
				_reservedNextPageAfterHeropicStock = string.Empty;
				break;
			}

			case Pj1.GameEvent.QuestInfoOutput: {
				// UI 리프레쉬.
				Refresh();
				Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CAMP);
				break;
			}

			case Pj1.GameEvent.AttendanceCheckOutput:
			case Pj1.GameEvent.AttendanceAlreadyCheck: {
				// Same gate as in Activate: the event-bonus request waits while the mail or friend
				// list can still be requested, and their output handlers send it later.
				if (GameData._messageData.CanRequestMsgList(GetPageName()) == false && Friend.CanRequestFreqList(GetPageName()) == false)		// 메일, 친구목록 서버데이터가 갱신될 수 있는 타이밍에는 생성과 시간체크를 하지 않도록 한다.
				{
					Pj1.RequestWww("event_bonus_info", Protocol.EventInfo.MakeInput());
				}

				// AttendanceAlreadyCheck shares the request above but does not show the attendance
				// popup.
				if (gameEvent == Pj1.GameEvent.AttendanceCheckOutput) {
					if (_attendanceCheckPage != null) {
						_attendanceCheckPage.Active();
					}

					if (IsActive()) {
						CheckNewMessage();
					}
				}
				break;
			}

			case Pj1.GameEvent.MessageListOutput: {
				if (IsActive() == false)		// 이중 체크지만, 혹시 모르니 넣어둔다.
				{
					break;
				}

				CheckNewMessage();

				if (Friend.CanRequestFreqList(GetPageName()) == false) {
					Pj1.RequestWww("event_bonus_info", Protocol.EventInfo.MakeInput());
				}
				break;
			}

			case Pj1.GameEvent.FriendRequestListOutput: {
				if (IsActive() == false) { break; }

				_campBtnGo[1].transform.Find("animation/New").gameObject.SetActive(Friend.IsNewFriendReq);
				Pj1.RequestWww("event_bonus_info", Protocol.EventInfo.MakeInput());

				break;
			}

			case Pj1.GameEvent.GoldSupplyContractOutput: {
				break;
			}

			case Pj1.GameEvent.LimitedSaleBuyStep3Output: {
				// Message box is opened even when the page is inactive, tagged PostBox so
				// OnResultMsgBox can route to the mailbox.
				CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(OnResultMsgBox), 113, null, null, "PostBox", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);

				if (IsActive() == false) {
					break;
				}

				{
					// mail send to user by gechard wallet.
					CheckNewMessage();
				}

				break;
			}

			case Pj1.GameEvent.EventInfoOutput: {
				// Each active supply contract gets its own daily acquire request, and their
				// outputs need no handling here.
				if (GameData._goldSupplyContractData.IsContract) {
					Pj1.RequestWww("daily_gold_acquire", Protocol.GoldSupplyAcquire.MakeInput());
				}

				if (GameData._foodSupplyContractData.IsContract) {
					Pj1.RequestWww("daily_food_acquire", Protocol.FoodSupplyAcquire.MakeInput());
				}

				if (GameData._heroPicSupplyContractData.IsContract) {
					Pj1.RequestWww("daily_heropic_acquire", Protocol.HeroPicSupplyAcquire.MakeInput());
				}

				// Drag state is reset because the event icons shown next can take the touch that
				// was being tracked.
				setMousePosX = false;
				startInputPosX = 0f;
				curInputPosX = 0f;

				if (Pj1._eventIconPage != null) {
					Pj1._eventIconPage.Active(_pageUi.layer + 1, EventIconPage.View.All);
				}
				break;
			}

			case Pj1.GameEvent.GoldSupplyAcquireOutput: {
				break;
			}

			case Pj1.GameEvent.FoodSupplyAcquireOutput: {
				break;
			}

			case Pj1.GameEvent.HeroPicSupplyAcquireOutput: {
				break;
			}

				// for cbt2
			case Pj1.GameEvent.CBTsurveyOutput: {
				_cbtSurvey.RecieveSurveyPrize(eventData as XmlDocument);
				break;
			}
			// for cbt2 (end)

			case Pj1.GameEvent.UnixTimeSecPass: {
				// RefreshDispatchCompleteNewMark only turns the mark on, so it is called only
				// while the mark is hidden.
				if (IsActive() && _dispatchCompleteNewMarkGo != null && _dispatchCompleteNewMarkGo.activeInHierarchy == false) {
					RefreshDispatchCompleteNewMark();
				}
				break;
			}

			case Pj1.GameEvent.AdvPvPCheckOutput: {
				SetNextPage(typeof(PvPLobbyPage).Name);
				break;
			}
		}

		return false;
	}

	/// <summary>
	/// Turns the mark on for a pending flag or a completed dispatch; only the Bn_Quest click and
	/// Deactivate turn it off.
	/// </summary>
	public void RefreshDispatchCompleteNewMark() {
		if (GameData._userData._showDispatchCompleteMark || GameData._dispatchData.IsCompleteDispatchExist()) {
			_dispatchCompleteNewMarkGo.SetActive(true);
		}
	}

	public void CheckNewMessage() // 메시지를 가지고 있다면, 새 메세지 확인할 수 있도록 한다.
	{
		// Both keys are per user: the A key holds the byte count and the B key the bytes as
		// decimal numbers joined by 'x'.
		if (PlayerPrefs.HasKey("Message_" + GameData._userData._userNid + "A") && PlayerPrefs.HasKey("Message_" + GameData._userData._userNid + "B")) {
			int size = PlayerPrefs.GetInt("Message_" + GameData._userData._userNid + "A");
			string a = PlayerPrefs.GetString("Message_" + GameData._userData._userNid + "B");

			string[] bytes = a.Split('x');
			byte[] buffer = new byte[size];
			for (int i = 0; i < size; i++) {
				buffer[i] = Convert.ToByte(bytes[i]);
			}

			MemoryStream msr = new MemoryStream(buffer);
			// StreamReader decodes the rebuilt bytes back into the stored text of message ids in
			// square brackets.
			StreamReader sr = new StreamReader(msr);

			string msg = null;
			msg = sr.ReadToEnd();

			// Any message whose "[id]" is missing from the stored text counts as unread; e.g.
			// stored "[10][11]" and messages 10 and 12 turns the mark on for 12. The mark is only
			// ever turned on here.
			for (int i = 0; i < GameData._messageData.GetCount(); ++i) {
				Message message = GameData._messageData.GetMsg(i);
				string Id = string.Format("[{0}]", message.Id);
				if (msg.Contains(Id) == false) {
					// 읽지 않은 새로운 메세지 (MAIL) 가 있다면
					_campBtnGo[7].transform.Find("animation/New").gameObject.SetActive(true);
					break;
				}
			}
			sr.Close();
			msr.Close();
		}
	}

	/// <summary>
	/// Guards run in order: option popup, page hidden, quest window open; base.OnClick runs before
	/// the move check, so it still sees clicks during a scroll.
	/// </summary>
	public override void OnClick(GameObject uiObj) {
		if (Pj1._optionPopupPage.IsActive()) {
			return;
		}
		if (IsActive() == false || _pageUi.activeInHierarchy == false) // 페이지가 활성화 될 때만 Click Event 처리
		{
			return;
		}
		if (Pj1._dailyQuestMgr.GetDailyQuestUi().IsActiveQuestWindow()) // Quest 요청 창이 떠 있을때는 아무런 인풋을 받지 않는다.
		{
			return;
		}
		base.OnClick(uiObj);

		if (_campViewMoveState != CampViewMoveState.None) {
			return;
		}

		switch (uiObj.name) {
			case "Bn_Hero": {
				SetNextPage(typeof(HeroPage).Name);
				break;
			}
			case "Bn_Deploy": {
				SetNextPage(typeof(UnitEditPage).Name);
				break;
			}
			case "Bn_Stock": {
				SetNextPage("StockPage2");
				break;
			}
			case "Bn_Quest": {
				if (GameData._userData._showDispatchCompleteMark || GameData._dispatchData.IsCompleteDispatchExist()) {
					_dispatchCompleteNewMarkGo.SetActive(false);
					GameData._userData._showDispatchCompleteMark = false;
				}
				SetNextPage(typeof(DispatchPage).Name);
				break;
			}
			case "Bn_Friend": {
				SetNextPage(typeof(FriendsPage).Name);
				break;
			}
			case "Bn_Pvp": {
				// Locked arena goes straight to the lobby; otherwise the check request is sent and
				// AdvPvPCheckOutput opens the lobby.
				if (GameData._advancedArenaData.IsLockAdvancedArena) {
					SetNextPage(typeof(PvPLobbyPage).Name);
				} else {
					Pj1.RequestWww("adv_pvp_check", Protocol.AdvancedArenaCheck.MakeInput());
				}
				break;
			}
			case "Bn_Heropic": {
				SetNextPage("BookPage");
				break;
			}
			// Camp Shop 이 통으로 들어온다.
			case "Bn_ShopItem": {
				SetNextPage(typeof(ShopCashPage).Name);
				break;
			}
			case "Bn_ShopGamble": {
				SetNextPage(typeof(ShopGamblePage).Name);
				break;
			}
			case "Bn_ShopHeropic": {
				SetNextPage(typeof(ShopHeroPicPage).Name);
				break;
			}
			case "Bn_ShopBlacksmith": {
				SetNextPage("ShopBlacksmithPage");
				break;
			}
			case "Bn_Message": {
				SetNextPage(typeof(MessagePage).Name);
				break;
			}
			case "Bn_Picture": {
				SetNextPage(typeof(PicturePage).Name);
				break;
			}
			case "Bn_Thessia": {
				SetNextPage(typeof(ThessiaPage).Name);
				break;
			}

			case "Bn_World":
			case "Bn_World2": {
				// Same tutorial gate as the shop view below; outside the tutorial a full item
				// stock offers the stock page through the StockCleanUp box instead of opening
				// episodes.
				if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.GetTutorialEventPlayer().IsEnd()
					&& OptionConfig.GetTutorialStep() == 0
					&& TutorialGlobalData._outGame_Tutorial_Server_Step == 5
				) {
					Pj1._tutorialMgr.StartTutorialChapterPlay1041Sub();
				} else if (GameData._itemData.IsFullStock()) {
					CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(OnResultMsgBox), 12, null, null, "StockCleanUp", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
				} else {
					SetNextPage("EpisodePage");
				}
				break;
			}

			case "Bn_OpenDevMenu": {
				setMousePosX = false;
				startInputPosX = 0f;
				curInputPosX = 0f;
				Pj1._optionPopupPage.Activate();
				break;
			}

			// for cbt2
			case "Bn_Survey": {
				_cbtSurvey.RequestSurveyPrize();
				break;
			}
			// for cbt2 (end)

			case "Bn_Notice": {
				switch(Pj1._languageCode) {
					case "ko": {
						Application.OpenURL(ServerIP._communityAddress);
						break;
					}
					default: {
						Application.OpenURL(ServerIP._communityAddressGlobal);
						break;
					}
				}
				break;
			}
			case "Bn_googlePGM": {
				VELSABEX.GoogleLogin.Login(OnGoogleLoginResult, null);
				break;
			}
		}

		// Update's drag handling also lands here, after the switch has found no matching case for
		// these names.
		if (uiObj.name == "Bn_CampShopView") {
			// 튜토리얼 종료 체크 후 1041 튜토리얼 시작
			if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.GetTutorialEventPlayer().IsEnd()
				&& OptionConfig.GetTutorialStep() == 0
			    && TutorialGlobalData._outGame_Tutorial_Server_Step == 5
			) {
				Pj1._tutorialMgr.StartTutorialChapterPlay1041Sub();
			} else {
				// Quest UI is closed first and is refreshed again when the move ends in Update.
				Pj1._dailyQuestMgr.GetDailyQuestUi().Deactivate(); // IconPage 하단에 있는 icon 수치에 오피셜 회피를 하기 위해.

				_campViewMoveState = CampViewMoveState.TeamToShop;
				_campViewMoveStartTime = Time.time;
				// Move and next-direction values are set as opposites: moving TeamToShop leaves
				// the shop view on screen, so the next move is ShopToTeam.
				_curCampViewState = CampViewMoveState.ShopToTeam;
			}
		}

		if (uiObj.name == "Bn_CampTeamView") {
			_campViewMoveState = CampViewMoveState.ShopToTeam;
			_campViewMoveStartTime = Time.time;
			_curCampViewState = CampViewMoveState.TeamToShop;
		}

		if (uiObj.name == "Bn_AppQuit") {
			if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.IsStartTutorial()) {
				return;
			}
			CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(OnQuitPopup), 900, null, null, "ok", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
		}

		// HeroInfo 진입 예외처리
		if (uiObj.name.StartsWith("HeroSlot_")) {
			// Slot index is read from the name suffix, e.g. HeroSlot_2 gives 2, and is used only
			// if it is below the ace team's deployed count.
			int heroSlotId = Convert.ToInt32(uiObj.name.Substring("HeroSlot_".Length));

			TeamData.Team team = GameData.GetTeam(GameData._teamData._aceTeamId);

			if (heroSlotId < team._dpHeroList.Count) {
				// HeroPage is fetched from the current stage's page table so its hero code is set
				// before the page change.
				HeroPage heroPage = (HeroPage)Pj1._gameMgr._stageMgr._curStage._pageTable["HeroPage"];
				heroPage._paramHeroCode = team._dpHeroList[heroSlotId]._code;
				SetNextPage(typeof(HeroPage).Name);
			}
		}


		// Every click that passes the guards above is also passed to the attendance popup.
		_attendanceCheckPage.OnClick(uiObj);
	}

	private void OnGoogleLoginResult(bool success, string callbackData, string additionalData) {
		if( success )
		{
            // Achievements UI opens only after a successful sign-in.
            GooglePGS.ShowAchievementsUI();
		}
	}

	/// <summary>
	/// Re-runs the whole Activate sequence, including its server requests.
	/// </summary>
	private void OnTeamEditEnd(int lastEditTeamIdx) {
		Activate();
	}




	/// <summary>
	/// Acts only on Button02 with a customData02 of StockCleanUp or PostBox, the strings this page
	/// passes when opening those boxes; a null customData02 does nothing.
	/// </summary>
	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02) {
		if (customData02 == null) {
			return;
		}

		if (button == BasicMsgBox.Button.Button02) {
			string msgName = customData02 as string;
			if (msgName == "StockCleanUp") {
				SetNextPage("StockPage2");
			} else if (msgName == "PostBox") {
				SetNextPage(typeof(MessagePage).Name);

			}
		}
	}

	// 게임종료
	public void OnQuitPopup(BasicMsgBox.Button button, object customData01, object customData02) {
		string msgName = customData02 as string;
		// Quits only on Button02 of the box opened with "ok".
		if (msgName == "ok" && button == BasicMsgBox.Button.Button02) {
			Util.ApplicationQuit();
		}
	}
}
