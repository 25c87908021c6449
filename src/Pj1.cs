using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Pj1 {
	public const int	kMainCamLayerIdx	= -1;
	public const int	kBgUiLayerIdx		= -2;
	public const int	kPopupUiLayerIdx	= 10;
	// Keys of _layerIdxToUnityLayerNoDict for the two UI cameras (negative: the 3D cameras' keys are their layers 0-31); the modal pages are put on the top UI layer.
	public enum LayerIdx { Ui = kMainCamLayerIdx, Modal = kBgUiLayerIdx - 1, ModalFadeInOut = (int)UiUtil.LayerName.UI_Final_Popup, ModalWaiting = (int)UiUtil.LayerName.UI_Final_Popup }
	public enum Text { 영웅소환Pop = 402, 대장간가챠 = 403 }	// db_popupString rows no other caller uses
	
	public static HtHiveData			_htHiveData			= new HtHiveData();
	public static GameMgr				_gameMgr			= null;
	public static titleMain				_titleMain			= null;
	public static SoundMgr				_soundMgr			= new SoundMgr();
	public static FxMgr					_fxMgr				= new FxMgr();
	public static BtTriggerMgr			_btTriggerMgr		= new BtTriggerMgr();
	public static BattleUiMgr			_battleUiMgr		= null;
	public static BattleFxMgr			_battleFxMgr		= new BattleFxMgr();
	public static DailyQuestMgr			_dailyQuestMgr		= new DailyQuestMgr();
	public static OptionPopupPage		_optionPopupPage	= new OptionPopupPage();
	public static BackButtonMgr			_backBtnMgr			= new BackButtonMgr();
	public static EventIconPage			_eventIconPage		= new EventIconPage();
	public static PopupGechild			_popupGechild		= new PopupGechild();
	public static NotificationPage		_notificationPage	= new NotificationPage();
	public static PopupMessagePrizeAcquire	_popupPrizeAcquire	= new PopupMessagePrizeAcquire();
	public static ChatMgr				_chatMgr			= null;
	public static TutorialMgr			_tutorialMgr		= null;
	public static TutorialTipViewUi		_tutorialTipViewUi	= new TutorialTipViewUi();
	public static CinemaPlayer			_toolCinema			= null;
	public static Dungeon				_dungeon			= null;
	public static GameObject			_mapGo				= null;
	public static BattlePlayer			_battlePlayer		= null;
	public static FullCinemaMgr			_fullCinemaMgr		= new FullCinemaMgr();
	public static LoadingWindow			_loadingWindow 		= new LoadingWindow();
	
	public static string				_phpName			= string.Empty;
	public static XmlDocument			_inputProtocol		= null;
	/// <summary>
	/// This map and the one below are inverses; add or remove entries in both together.
	/// </summary>
	public static Dictionary<int,int>	_layerIdxToUnityLayerNoDict	= new Dictionary<int, int>();
	public static Dictionary<int,int>	_unityLayerNoToLayerIdxDict	= new Dictionary<int, int>();
	
	public static string	_languageCode	= OptionConfig.kLanguageTextCodeString[0];
	
	/// <summary>
	/// Returns the position of _languageCode in kLanguageTextCodeString, or the array length when
	/// the code is not in the list.
	/// </summary>
	public static int _languageIndex	{
		get{
			int	count	= 0;
			for( ; count < OptionConfig.kLanguageTextCodeString.Length; ++count){
				if(_languageCode == OptionConfig.kLanguageTextCodeString[count]){
					break;
				}
			}
			return count;
		}
	}
	
	/// <summary>
	/// Starts as Dev until something assigns it.
	/// </summary>
	public static Server				_server				= Server.Dev;	// inGame Connection
	
	/// <summary>
	/// Values are numbered by position, so inserting or removing an entry shifts every later value.
	/// </summary>
	public enum GameEvent {
		AnimationTimeSecPass,
		UnixTimeSecPass,
		
		HtPurchaseInitFinished,
		PurchaseCheckOutput,
		PurchaseCheckFinished,
		
		MemberSignupOutput,
		MemberLoginOutput,
		MemberPlatformChangeOutput,
		UsernameRegisterOutput,
		
		CampInitializeOutput,
		
		EventPrizeAcquireOutput,
		ExternalFriendInviteOutput,
		
		HeroEquipOutput			,
		HeroUnequipOutput		,
		
		HeropicStockOutput		,
		HeropicBuyOutput		,
		HeropicOpenOutput		,
		HeropicConsumeOutput	,
		HeropicExchangeOutput	,
		HeropicSelectOutput		,
		
		ShopHeroPicOutput		,
		PicListOutput			,
		
		HeroBasicInfoOutput		,
		HeroBookInfoOutput		,
		HeroBookPrizeOutput		,
		HeroPicUseOutput		,
		
		PicConsumeOutput		, // 그림 소모
		
		MarkerBuyOutput			, // 깃발(마크) 구입 신청
		FoodBuyOutput			, // 식량 구입 신청
		SilverBuyOutput			, // 은화 구입 신청
		
		GoldBuyOutput			, // 금화 구입 신청 ( 그래그 구매 전 )
		GoldBuyStep1Output		, // 금화 구입 1단계 : 아카 구매 트랜잭션 구간 시작 신호
		GoldBuyStep2Output		, // 금화 구입 2단계 : 구매 완료 전 실패 검출 트랜잭션 시작 신호
		GoldBuyStep3Output		, // 금화 구입 3단계 : 정상 지급 처리 후 성공 검출 트랜잭션 시작 신호
		
		MarkerActiveOutput		, // 깃발(마크) 사용 활성화
		ScochStoneBuyOutput		, // 성흔 구매 신청		( DB 호출 X - json )
		StockBuyOutput			, // 용병단 자리 구매	( DB 호출 X - json )
		CardBuyOutput			, // 착용 카드 구매		( DB 호출 X - json )
		
		// QuestInfo
		QuestInfoOutput			,
		
		// 테시아 시스템 Quest
		QuestThessiaAcceptOutput	,
		QuestThessiaGiveUpOutput	,
		QuestThessiaPrizeOutput		,
		
		// NPC 의뢰 System Quest
		QuestNpcAcceptOutput	,
		QuestNpcGiveUpOutput	,
		QuestNpcPrizeOutput		,
		
		TutorialInfoOutput		, // 튜토리얼 정보 불러오기
		
		// Friend
		FriendListOutput		,
		FriendBreakOutput		,
		FriendFindOutput		,
		FriendTeamOutput		,
		
		FriendPointGiveOutput	,
		FriendPointTakeOutput	,
		
		FriendRequestListOutput		,
		FriendRecommendListOutput	,
		FriendRequestOutput			,
		FriendDenyOutput			,
		FriendAcceptOutput			,
		
		// pvp
		PvpInfoOutput				,	
		PvpMatchfindOutput			,	
		PvpBattleOutput				,	
		PvpLifeRestoreOutput		,	
		PvpGiveupOutput				,	
		PvpPrizeOutput				,	
		PvpRecordsOutput			,	
		PvpReviewOutput				,	
		PvpTeamInfoOutput			,	
		PvpRankInfoOutput			,	
		PvpThisWeekRewardOutput		,	
		PvpLastWeekRewardOutput		,	
		
		PvpTargetListOutput			,
		PvpBattleStartOutput		,
		PvpBattlePrizeListOutput	,
		PvpBattlePrizeOutput		,
		PvpRetryOutput				,
		PvpRecordOutput				,
		PvpReplayOutput				,
		PvpLastSeasonPrizeOutput	,
		PvpBattleEndOutput			,
		PvpFriendInfoOutput			,
		
		
		AdvPvPInfoOutput			,
		AdvPvPTeamEditOutput		,
		AdvPvPBattleOutput			,
		AdvPvPCheckOutput			,
		AdvPvPRankingListOutput		,
		AdvPvPTeamInfoOutput		,
		AdvPvPReplayOutput			,
	
		UpdateHero					, // 영웅이 NDB 에 업데이트 되었다.
		
		// Item
		UpdateItemList				,
		ItemSellOutput				,
		ItemUpgradeOutput			,
		ItemExtractOutput			,
		ItemPolishOutput			,
		
		// Card
		CardSellOutput				,
		
		// Map
		ChapterListOutput			, // 쿨타임 시간 초기
		
		// Daily Dungeon
		DailyDungeonInfoOutput		,
		
		// Update
		UpdateFood					, // 식량 정보 수정.

		// 상점
		ItemStoreOutput				, // 상품 리스트 받기
		ItemBuyOutput				, // 상품 구입
		LostItemListOutput			, // 분실물 센터 목록
		LostItemBuyOutput			, // 분실물 센터 교환
		ItemGambleListOutput		, // 겜블 카운트, 시간
		ItemGambleOutput			, // 겜블 아이템 획득
		ItemGambleMissMatchOutput	, // 겜블 횟수 딜레이 에러
		CardGambleOutput			, // 카드 모험 결과

		// Dispatch
		DispatchListOutput			, // 파견 목록을 온
		DispatchStartOutput			, // 파견
		DispatchReduceTimeOutput	, // 파견 시간을 줄인다
		DispatchGiveupOutput		, // 파견 포기 한다
		DispatchCompleteOutput		, // 파견 완료 받기
		
		CommonUpdateUserInfo		,
		
		// Map ( adventure )
		MapInitializeOutput			, // adventure 초기화 정보
		
		// Card
		CardUseOutput				, // 사용 카드
		CardAcquireOutput			, // 획득 카드
		
		// Node
		NodeExpOutput				, // 경험치
		NodeBattleOutput			, // 전투 노드
		
		NodeBattleStartOutput		, // 전투 시작
		NodeBattleEndOutput			, // 전투 종료
		NodeBattleRetryOutput		, // 전투 재도전
		
		NodeReviveOutput			, // 노드 부활 ( Dungeon 포함 )
		NodeThiefOutput				, // 함정 노드
		
		MapClearPrizeOutput			,
		MapClearOutput				,
		
		DailyDungeonStartOutput				, // 데일리 던전 들어가기
		DailyDungeonCherryAcuqireOutput		, // 데일리 던전 체리 획득
		DailyDungeonBattleStartOutput		, // 전투 노드
		DailyDungeonBattleEndOutput			, // 전투 결과 받기
		DailyDungeonBattleRetryOutput		, // 데일리 던전 배틀 재시도
		DailyDungeonCardUseOutput			, // 사용 카드
		DailyDungeonCardAcquireOutput		, // 획득 카드
		DailyDungeonGargoyle				, // 가고일
		DailyDungeonExpOutput				, // 경험치 노드
		DailyDungeonEndOutput				, // 부닛한 데일리 던전 종료. 보상은 종료 후 받는다
		DailyDungeonReviveOutput			, // 데일리 던전 노드 부활

		// Team
		TeamAddOutput						, // 팀 배치
		
		// Unit Cooltime Reset 영웅의 쿨타임 초기화
		CooltimeResetOutput					,
		
		// Hero
		HeroDevelopExpOutput				,
		HeroDeleteOutput					,
		HeropicSellOutput					,
		
		// Raid 
		RaidInfoOutput						,	// 레이드 정보
		RaidFriendListOutput				,	// 전체 친구 리스트
		RaidMerceneryListOutput				,	// 용병 리스트
		RaidBattleStartOutput				,	// 레이드 시작
		RaidBattleEndOutput					,	// 레이드 종료
		
		// Message
		MessageListOutput					,	// 우편함 리스트
		MessageAcquireOutput				,	// 메시지 1개 보상 획득
		
		// Expedition
		ExpeditionInfoOutput				,	// 원정 정보
		ExpeditionStartOutput				,	// 원정 시작
		ExpeditionBattleStartOutput			,	// 원정 로컬 전투 시작
		ExpeditionBattleEndOutput			,	// 원정 로컬 전투 종료
		ExpeditionEndOutput					,	// 원정 종료
		ExpeditionPrizeAcquireOutput		,	// 원정 보상 획득
		
		// Attendance
		AttendanceCheckOutput				,	// 출석했습니다.
		AttendanceAlreadyCheck				,	// 오늘 이미 출석함
		
		// Gold Supply
		GoldSupplyContractOutput			,	// 체결 성공
		
		DailyGoldBuyStep1Output				,	// 구매 시작	
		DailyGoldBuyStep2Output				,	// 실패 검출
		DailyGoldBuyStep3Output				,	// 성공 검출
		
		GoldSupplyAcquireOutput				,	// 보상 획득
		
		// Limited Sale
		LimitedSaleBuyOutput				,	// 리미티드 세일 상품 구입
		LimitedSaleBuyStep1Output			,	// 구매 시작, Arca Transaction Start
		LimitedSaleBuyStep2Output			, 	// 구매 실패 검출, Arca Transaction Start
		LimitedSaleBuyStep3Output			,	// 구매 성공, Arca Transaction Start
		
		// StarterPack
		StarterPackBuyStep1Output			,	// 구매 시작, Arca Transaction Start
		StarterPackBuyStep2Output			, 	// 구매 실패 검출, Arca Transaction Start
		StarterPackBuyStep3Output			,	// 구매 성공, Arca Transaction Start
		
		// LoserPack
		LoserPackBuyStep1Output				,	// 구매 시작, Arca Transaction Start
		LoserPackBuyStep2Output				, 	// 구매 실패 검출, Arca Transaction Start
		LoserPackBuyStep3Output				,	// 구매 성공, Arca Transaction Start
		
		// Gechard
		GechardBuyStep1Output				,	// 구매 시작, Arca Transaction Start
		GechardBuyStep2Output				, 	// 구매 실패 검출, Arca Transaction Start
		GechardBuyStep3Output				,	// 구매 성공, Arca Transaction Start
		
		// Actil Shop
		FoodSupplyAcquireOutput				,	// 식량 획
		HeroPicSupplyAcquireOutput			,	// 영웅 Pic 획득
		
		// Purchase
		PurchaseCancelStep1Putput			,
		
		// Event Banner
		EventInfoOutput						,	// 이벤트 정보
		
		// Gechard
		GechardInfoOutput					,	// 게차드 정보
		
		// CBT surevey
		CBTsurveyOutput						,
		
		// SecureType Report
		SecureTypeReportOutput				,
		
		// ServerTimeInfo
		ServerTimeInfoOutput				,
		
		// 공지사항_A
		EventNoticeInfoOutput				,
		
		// Adventure Test
		MapInfoOutput						, // 맵 기본 정보 필요시 호출
		MapFailOutput						, // 맵 실패 카운트 증가	
		
		// Coupon
		CouponUseOutput						, // 쿠폰 사용
		
		// Skin
		SkinEquipOutput						,	// 스킨 착용
		SkinUnEquipOutput					,	// 스킨 해제
	} // GameEvent
	
	public enum Server {
		Dev,
		Review,
		Live,
	}
	
	/// <summary>
	/// Requests waiting for the current one to finish, at most one per php name. A later duplicate
	/// of a name already waiting is dropped, so the first protocol queued is kept.
	/// </summary>
	public static Dictionary<string, XmlDocument>	_updateProtocolDic = new Dictionary<string, XmlDocument>();
	/// <summary>
	/// Starts the request only when none is in flight. A repeat of the php already in flight is
	/// ignored, and anything else is queued for UpdateRequestWww.
	/// </summary>
	public static void RequestWww(string phpName, XmlDocument inputProtocol, bool showWaitingPopup = true) {
		if(_phpName == phpName) {		// 같은 Php 를 동시에 요청할려고 하는 경우 Skip~!
			return;
		}
		
		// A non-empty _phpName means a request is in flight.
		if(_phpName != string.Empty) {
			if(_updateProtocolDic.ContainsKey(phpName)) {
				return;
			}
			_updateProtocolDic.Add(phpName, inputProtocol);
			return;
		}
		
		Util.Print(phpName);
		
		// The waiting popup is shown only when asked for and when it exists.
		if(showWaitingPopup && CommonUi._waitingPopup != null) {
			CommonUi._waitingPopup.SetActive(true);
		}
		
		// Set before SendMessage so any RequestWww call made during the send sees the request as
		// in flight and queues.
		_phpName	= phpName;
		_inputProtocol	= inputProtocol;
		// _gameMgr must already be assigned, and its GameObject needs a component with a
		// RequestWww method taking the bool.
		_gameMgr.gameObject.SendMessage("RequestWww", showWaitingPopup);
	}
	/// <summary>
	/// Starts one queued request per call, and only while none is in flight. Dictionary enumeration
	/// order is not insertion order, so queued requests need not run first-in first-out.
	/// </summary>
	public static void UpdateRequestWww() {
		if(_phpName != string.Empty) {
			return;
		}
		
		if(_updateProtocolDic.Count == 0) {
			return;
		}
		
		var	enumer = _updateProtocolDic.GetEnumerator();
		enumer.MoveNext();
		string phpName = enumer.Current.Key;
		XmlDocument	inputProtocol = enumer.Current.Value;
		// Removed before re-requesting so the same entry is not started again on the next call.
		_updateProtocolDic.Remove(enumer.Current.Key);
		
		// The waiting popup is always requested here, whatever the original caller passed.
		RequestWww(phpName, inputProtocol, true);
	}
}
