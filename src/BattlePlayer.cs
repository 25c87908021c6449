/*
 * Runs one battle scene. It sets up a battle environment (camera, background, optional catapult),
 * then builds each battle sequence from XML, taken either from a stored simulation result or from
 * a battle the HtCore engine starts. Each sequence creates hero and wall objects and a table of
 * state objects. Update runs every frame: it fires timed battle events, then moves the current
 * state through Prepare, LeaderSkill, Turn, an optional BattleEndProtocolState, Finale and Result.
 * The call order is Init, one ActivateBattleEnv_ variant, one ActivateBattleSeq_ variant, then
 * Update until IsEnd; DeactivateBattleSeq, DeactivateBattleEnv and Uninit undo those layers, and
 * the two _isActive flags guard each layer against double setup or teardown.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

public class BattlePlayer
{
	/// <summary>
	/// Update moves to the next state only when the current state has ended and the order is Play.
	/// Pause holds the current state, except that giving up during Turn forces Play again.
	/// </summary>
	public enum PlayOrder
	{
		Play,
		Pause,
	}
	
	/// <summary>
	/// Never assigned a starting value here, so it begins as Play, the first enum member.
	/// </summary>
	public PlayOrder _playOrder;
	
	public enum BattleType
	{
		Nodebattle,
		RaidBattle,
		PvpBattle,
		ExpeditionBattle,
		AdvPvPBattle,
		AdvPvPReplay,
	}
	
	/// <summary>
	/// CreateNormalBattleBg reads this and uses the fixed background 8 for PvpBattle, AdvPvPBattle
	/// and AdvPvPReplay.
	/// </summary>
	public BattleType _battleType;
	
	public enum Team
	{
		left,
		right,
	}
	
	/// <summary>
	/// GetWinTeam compares results against this side. The other side is its fallback answer, used
	/// for give-up and unresolved cases.
	/// </summary>
	public Team _userTeam;


   /// <summary>
   /// Display data for one side of the battle, handed to BattleUi.Activate by both sequence
   /// activators. The arena fields stay 0 and default tier unless AdvPvPInfo is called after
   /// construction.
   /// </summary>
   public class UserInfo 
   {
		public string _level = string.Empty;
		public string _nid = string.Empty; //닉네임
		public string _sid = string.Empty; //서버명 || UID
		public int _point;
		public int _best_point;

		public AdvancedArenaData.Tier _tier;

	   	public UserInfo (string level, string nid, string sid)
		{
			_level = level;
			_nid = nid;
			_sid = sid;
		}

		public void AdvPvPInfo (int point, int best_point, AdvancedArenaData.Tier tier)
		{
			_point = point;
			_best_point = best_point;
			_tier = tier;
		}
   }
	
	/// <summary>
	/// Saved by both ActivateBattleEnv_ variants before they move the camera to x = 0, y = 0.
	/// DeactivateBattleEnv puts it back.
	/// </summary>
	private Vector3 _oldMainCameraPos;
	
	/// <summary>
	/// Cleared by ActivateBattleEnv_Common. When it is set during the Turn state, Update skips
	/// ahead, and GetWinTeam returns the opposing team before checking any result data.
	/// </summary>
	public bool _isGiveup = false;

	/// <summary>
	/// Set from the count of battle nodes (sim play) or the battle_sequence total_cnt attribute
	/// (manual). Together with _curBattleSeqIdx it decides whether the current battle is the last
	/// one; a count of 0 always counts as last.
	/// </summary>
	public int _totalBattleCount= 0;
	/// <summary>
	/// Return value of HtCore.InitBattle; a negative value makes manual activation fail. It is also
	/// written into the battle_order attribute of the user selection document.
	/// </summary>
	private int _battleOrder;
	
	/// <summary>
	/// Chosen from the mode string when the environment is activated. Sequences assert that walls
	/// only appear in Siege or BeSiege.
	/// </summary>
	public enum Mode
	{
		Normal,
		Siege,		// 공성전(요새, 온전한 경우)
		BeSiege,	// 공성전(요새, 파괴된 경우)
	}
	
	public Mode _mode;
	
	public GameObject _battleBgGo;
	
	public BtCatapult _btCatapult;
	
	/// <summary>
	/// Loaded once in Init. It is serialized again for every manual battle and passed to
	/// HtCore.InitBattle.
	/// </summary>
	public XmlDocument _dbSkillHtcoreDoc;
	
	/// <summary>
	/// Set by Init. It gates IsManualBattle, the fetching of engine results when Turn ends, and the
	/// HtCore.ClearBattle call in DeactivateBattleSeq.
	/// </summary>
	public bool _isBtManualPossible = true;
	
	public BattleUi _newBattleUi;
	
	public BtActionSelectPage _btActionSelectPage;
	
	/// <summary>
	/// Set only by ActivateBattleEnv_ForSimResultPlay and cleared by DeactivateBattleEnv.
	/// </summary>
	public XmlDocument _pvpSimResultDoc;
	
	/// <summary>
	/// A non-null value makes GetWinTeam read winners from this battle list instead of
	/// _battleEndOutput_battleResultNode.
	/// </summary>
	private XmlNode _simPlayBattleListNode;

	public XmlNode _nodeBattleStartNode = null;

	public UserInfo _leftUserInfo = null;	
	public UserInfo _rightUserInfo = null;	

	public List<BtHero> _leftTeamHeroList = new List<BtHero>();
	public List<BtHero> _rightTeamHeroList = new List<BtHero>();
	
	/// <summary>
	/// Keyed by BtWall._iid. Hashtable.Add throws if two walls share an iid. DeactivateBattleSeq
	/// empties it.
	/// </summary>
	public Hashtable _wallTable = new Hashtable();
	
	public BtBaseState _curState;
	
	public BtFieldMark _fieldMark;
	
	public FieldCellFxMgr _fieldCellFxMgr;
	
	/// <summary>
	/// The environment flag and the sequence flag below are checked by the activators and Uninit,
	/// so each layer is torn down at most once.
	/// </summary>
	private bool _isActiveBattleEnv = false;
	private bool _isActiveBattleSeq = false;
	public int _curBattleSeqIdx;

	/*************************************************************************************************/
	
	// 'battle_sequence' node
	public XmlNode _battleStartNode;

	// 수동 전투
	public XmlDocument _manualBattleInitDoc;

	/// <summary>
	/// Passed unchanged to HtCore.InitBattle as the attack direction argument.
	/// </summary>
	public int _manualBattleAtkDir = 1;

	//전투 진행 수동 선택 기록
	public XmlDocument _manualBattleUserSelRtsDoc;

	/// <summary>
	/// Gets one document each time a Turn state ends in a manual-capable battle. Only
	/// ActivateBattleEnv_Common clears it, so it collects across every sequence of one environment.
	/// </summary>
	public List<XmlDocument> _manualBattleUserSelRtsDocList = new List<XmlDocument>();

	//전투 진행 기록
	public XmlDocument _manualBattleResultDoc;

	/// <summary>
	/// Filled in step with _manualBattleUserSelRtsDocList, one engine result document per finished
	/// Turn state.
	/// </summary>
	public List<XmlDocument> _manualBattleRecordDocList = new List<XmlDocument>();

	// 'battle_end_output' node
	public XmlNode _battleEndOutput_battleResultNode;	
	/*************************************************************************************************/
	
	private Hashtable _battlePlayerStateTable = new Hashtable();
	private BtPostRender _btPostRender;


	/// <summary>
	/// Events wait here until their _time is at or before Time.time; then Update hands them to
	/// every handler and removes them.
	/// </summary>
	private List<BattleEvent> _battleEventList = new List<BattleEvent>();
	/// <summary>
	/// Each handler sees every due event before the built-in handling for SummonAppear and
	/// SummonDisappear.
	/// </summary>
	private List<BattleEventHandler> _battleEventHandlerList = new List<BattleEventHandler>();
	public delegate void BattleEventHandler(BattleEvent battleEvent);

	/// <summary>
	/// Called on every state transition with the old and new type, including a transition to
	/// Invalid that ends the sequence.
	/// </summary>
	private List<BattlePlayerStateChangeHandler> _battlePlayerStateChangeHandlerList = new List<BattlePlayerStateChangeHandler>();
	public delegate void BattlePlayerStateChangeHandler(BtBaseState.Type oldState, BtBaseState.Type newState);

	public BtStateRender _btStateRender;



	// 미리 지정한 batgtle bg가 있으면(_battleBgGo가 생성전이면) 해당 배경을 사용하고 CreateNormalBattleBg 에서 -1로 변경됨.
	public int wantedBattleBg = -1;
	/// <summary>
	/// Holds the monster and heroes for the path that UpdateForDispatchBattle drives. That method
	/// needs _dispatchBattleData and its _btMonster to be set before it is called.
	/// </summary>
	public class DispatchBattleData
	{
		public BtHero _btMonster;
		
		public Dictionary<uint, BtHero> _btHeroDict = new Dictionary<uint, BtHero>();
	}
	
	public DispatchBattleData _dispatchBattleData;
	
	public BattlePlayer()
	{
	}
	
	/// <summary>
	/// Uninits any previous global instance and clears Pj1._battlePlayer before returning a fresh
	/// object. It does not store the new object in the global itself.
	/// </summary>
	public static BattlePlayer New()
	{
		if (Pj1._battlePlayer != null) {
			Pj1._battlePlayer.Uninit();
			Pj1._battlePlayer = null;
		}
				
		return new BattlePlayer();
	}
	
	/// <summary>
	/// Returns null for any type not registered in the current sequence, for example
	/// BattleEndProtocolState outside Online runs, or every type once DeactivateBattleSeq has
	/// cleared the table.
	/// </summary>
	public BtBaseState GetBattlePlayerStateObj(BtBaseState.Type battlePlayerStateType)
	{
		if (_battlePlayerStateTable.Contains(battlePlayerStateType)) {
			return _battlePlayerStateTable[battlePlayerStateType] as BtBaseState;
		}
		else {
			return null;
		}
	}
	
	/// <summary>
	/// Returns 1 only when manual play is allowed for this instance and the user's play mode is
	/// Manual; otherwise it returns 0.
	/// </summary>
	public int IsManualBattle()
	{
		if (_isBtManualPossible && GameData._userData._btPlayMode == UserData.BtPlayMode.Manual) {
			return 1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Must run before any activation: the sequence activators use _newBattleUi and _fieldMark,
	/// Update uses _fieldCellFxMgr and _btActionSelectPage, and manual battles need the skill
	/// document loaded here.
	/// </summary>
	public void Init(bool isBtManualPossible)
	{
		_dbSkillHtcoreDoc = new XmlDocument();
		TextAsset btSkillHtcoreDb = ResourcesBundle.Load("Db/db_skill_htcore", typeof(TextAsset)) as TextAsset;
		_dbSkillHtcoreDoc.LoadXml(btSkillHtcoreDb.text);
		
		_isBtManualPossible = isBtManualPossible;
		
		_newBattleUi = new BattleUi();
		_newBattleUi.Init();
		
		_btActionSelectPage = new BtActionSelectPage();
		_btActionSelectPage.Init();
		
		_fieldMark = new BtFieldMark();
		_fieldMark.Init();
		
		_fieldCellFxMgr = new FieldCellFxMgr();
		_fieldCellFxMgr.Init();

		_btPostRender = new BtPostRender();
		_btPostRender.Init();

		_btStateRender = new BtStateRender();
		_btStateRender.Init();
	}
	
	/// <summary>
	/// Tears down the sequence before the environment, and both before the helpers are nulled.
	/// DeactivateBattleSeq still calls _fieldMark and _newBattleUi, so reversing this order would
	/// make it use null references.
	/// </summary>
	public void Uninit()
	{
		if (_isActiveBattleSeq) {
			DeactivateBattleSeq();
		}
		
		if (_isActiveBattleEnv) {
			DeactivateBattleEnv();
		}
		
		_dbSkillHtcoreDoc = null;
		
		if (_fieldCellFxMgr != null) {
			_fieldCellFxMgr.Uninit();
			_fieldCellFxMgr = null;
		}
		
		if (_fieldMark != null) {
			_fieldMark.Uninit();
			_fieldMark = null;
		}
		
		if (_btActionSelectPage != null) {
			_btActionSelectPage.Uninit();
			_btActionSelectPage = null;
		}
		
		if (_newBattleUi != null) {
			_newBattleUi.Uninit();
			_newBattleUi = null;
		}


		if (_btPostRender != null) {
			_btPostRender.Uninit();
			_btPostRender = null;
		}

		if (_btStateRender != null) {
			_btStateRender.Uninit();
			_btStateRender = null;
		}

		if (Pj1._btTriggerMgr != null) {
			Pj1._btTriggerMgr.Clear();
		}

		if (Pj1._battleFxMgr != null) {
			Pj1._battleFxMgr.Clear();
		}
	}
	
	public bool IsActiveBattleSeq()
	{
		return _isActiveBattleSeq;
	}
	
	/// <summary>
	/// Shared by both environment activators. It resets per-environment state and the manual record
	/// lists, forces a garbage collection and unloads unused assets before the battle map loads,
	/// and turns the camera Animator on or off from the options.
	/// </summary>
	public void ActivateBattleEnv_Common(string modeStr, bool isBossBattle, Team userTeam)
	{
		_userTeam = userTeam;
		
		_isActiveBattleEnv = true;

		_isGiveup = false;

		_manualBattleUserSelRtsDocList.Clear();
		_manualBattleRecordDocList.Clear();

		// 배틀맵 로드전에 GC.Collect 강제 호출.(종료시에도 오브제트가 카운트가 있어 완전히 해제는 되지 않는다.)
		System.GC.Collect();
		ResourcesBundle.UnloadUnusedAssets();
		
		// 카메라 연출 On/Off
		GameObject mainCameraGo = Camera.main.gameObject;
		if (OptionConfig.GetCameraAction()) {
			mainCameraGo.GetComponent<Animator>().enabled = true;
		} else {
			mainCameraGo.GetComponent<Animator>().enabled = false;
		}
	}
	
	/// <summary>
	/// Deactivates any active environment first, so the camera position saved below is the
	/// pre-battle one and not a battle position. An unknown mode string asserts and leaves _mode
	/// unchanged with no background created.
	/// </summary>
	public void ActivateBattleEnv_ForManualBattle(string modeStr = "normal", bool isBossBattle = false, UserInfo leftUserInfo = null, UserInfo rightUserInfo = null, Team userTeam = Team.left)
	{
		if (_isActiveBattleEnv) {
			DeactivateBattleEnv();
		}
		
		ActivateBattleEnv_Common(modeStr, isBossBattle, userTeam);
		
		GameObject mainCameraGo = Camera.main.gameObject;
		Vector3 mainCameraPos = mainCameraGo.GetComponent<Transform>().position;
		// Only x and y are zeroed; the camera's z depth is kept.
		_oldMainCameraPos = mainCameraPos;
		mainCameraPos.x = 0.0f;
		mainCameraPos.y = 0.0f;
		mainCameraGo.GetComponent<Transform>().position = mainCameraPos;
		
		_leftUserInfo = leftUserInfo;
		_rightUserInfo = rightUserInfo;
		
		switch (modeStr) {
			case "normal" :
				_mode = Mode.Normal;
				
				// 배경 생성
				CreateNormalBattleBg();
				break;
				
			// Both siege modes use background prefab 02 and build a catapult. Siege mirrors the
			// background by negating its x scale; BeSiege keeps it as loaded.
			case "siege" :
			case "besiege" :
				// 배경 생성
				_battleBgGo = Util.CreateGameObject(ResourcesBundle.Load("BattleBg/BattleBg_02"), null, false);
				if (modeStr == "siege") {
					_mode = Mode.Siege;
					Vector3 localScale = _battleBgGo.transform.localScale;
					localScale.x *= -1.0f;
					_battleBgGo.transform.localScale = localScale;
				} else {
					_mode = Mode.BeSiege;
				}
				
				// 투석기 생성
				_btCatapult = new BtCatapult();
				_btCatapult.Init();
				break;
				
			default :
				Util.Assert(false, string.Empty);
				break;
		}
	}
	
	/// <summary>
	/// Works like the manual activator, but the mode string is fixed to normal, so the switch
	/// always takes the normal branch and no catapult is built. It also records the simulation
	/// document and battle list that later sequence activations read.
	/// </summary>
	public void ActivateBattleEnv_ForSimResultPlay(XmlDocument pvpSimResultDoc, XmlNode battleListNode, UserInfo leftUserInfo = null, UserInfo rightUserInfo = null, Team userTeam = Team.left)
	{
		if (_isActiveBattleEnv) {
			DeactivateBattleEnv();
		}
		
		_pvpSimResultDoc = pvpSimResultDoc;
		_simPlayBattleListNode = battleListNode;
		
		XmlNode pvpSimResultNode = _pvpSimResultDoc.DocumentElement;

		// (임시) 멀티 전투 시뮬레이션에서의 배틀필드 구분
		string modeStr = "normal";

		
		ActivateBattleEnv_Common(modeStr, false, userTeam);
		
		GameObject mainCameraGo = Camera.main.gameObject;
		Vector3 mainCameraPos = mainCameraGo.GetComponent<Transform>().position;
		_oldMainCameraPos = mainCameraPos;
		mainCameraPos.x = 0.0f;
		mainCameraPos.y = 0.0f;
		mainCameraGo.GetComponent<Transform>().position = mainCameraPos;
		
		// Counts the direct battle children. For example, three battle nodes give 3, so the battle
		// at index 2 is the last one.
		_totalBattleCount = _simPlayBattleListNode.SelectNodes("./battle").Count;

		_leftUserInfo = leftUserInfo;
		_rightUserInfo = rightUserInfo;

		// 이벤트마커 다이스번호 업데이트 
		if ( (pvpSimResultNode["dice"] != null) && (Pj1._dungeon != null) )
		{
			string diceStr = pvpSimResultNode["dice"].FirstChild.Value;
			Util.GetMarkerDiceList(diceStr, Pj1._dungeon._diceNoList);
		}

		switch (modeStr) {
			case "normal" :
					_mode = Mode.Normal;
					
					// 배경 생성
					CreateNormalBattleBg();
				break;
				
			case "siege" :
			case "besiege" :
				// 배경 생성
				_battleBgGo = Util.CreateGameObject(ResourcesBundle.Load("BattleBg/BattleBg_02"), null, false);
				if (modeStr == "siege") {
					_mode = Mode.Siege;
					Vector3 localScale = _battleBgGo.transform.localScale;
					localScale.x *= -1.0f;
					_battleBgGo.transform.localScale = localScale;
				} else {
					_mode = Mode.BeSiege;
				}
				
				// 투석기 생성
				_btCatapult = new BtCatapult();
				_btCatapult.Init();
				break;
				
			default :
				Util.Assert(false, string.Empty);
				break;
		}
	}
	/// <summary>
	/// Picks the background index in priority order. Example: with _battleType Nodebattle, _epId 3,
	/// _chId 0 and wantedBattleBg 5, the episode branch is skipped and index 5 loads
	/// BattleBg/BattleBg_05. If the resource is missing, it falls back to index 1.
	/// </summary>
	public void CreateNormalBattleBg()
	{
		int battleBgIdx = 1;
		if (_battleType == BattleType.PvpBattle || _battleType == BattleType.AdvPvPBattle || _battleType == BattleType.AdvPvPReplay) {
			battleBgIdx = 8; // 공격, 방어 배경 고정.
		} else if (GameData._dungeonData._epId != 0 && GameData._dungeonData._chId != 0) {
			// Both episode and chapter ids must be nonzero. The chapter's battle_bg attribute then
			// overrides wantedBattleBg.
			XmlNode episodeFullResNode = XmlRes.GetClientDataResNode().SelectSingleNode(string.Format("./episode_list/episode[@id='{0}']", GameData._dungeonData._epId));
			Util.Assert(episodeFullResNode != null, string.Empty);
			XmlNode chapterResNode = episodeFullResNode.SelectSingleNode(string.Format("./chapter[@id='{0}']", GameData._dungeonData._chId));
			Util.Assert(chapterResNode != null, string.Empty);
			// battle_bg
			battleBgIdx = Convert.ToInt32(chapterResNode.Attributes["battle_bg"].Value);
		} else if (wantedBattleBg != -1) {
			battleBgIdx = wantedBattleBg;
		}

		// The index is appended after a literal 0, so 8 gives BattleBg_08 and 12 would give
		// BattleBg_012.
		UnityEngine.Object battleBgGoRes = ResourcesBundle.Load(string.Format("BattleBg/BattleBg_0{0}", battleBgIdx));
		if (battleBgGoRes == null) {
			battleBgIdx = 1;
			battleBgGoRes = ResourcesBundle.Load(string.Format("BattleBg/BattleBg_0{0}", battleBgIdx));
			Util.Assert(battleBgGoRes != null, string.Empty);
		}

		_battleBgGo = Util.CreateGameObject(battleBgGoRes, null, false);

		// Reset on every call, so a preselected background applies to one background creation
		// only.
		wantedBattleBg = -1; // 시간이 지나면 바로 정지되니 문제 없을것. pvp 시 세부 팀간 bg를 줄 경우 잠시 멈추도록 필요.
	}
	
	public void DestroyBattleBg()
	{
		if (_battleBgGo != null) {
			UnityEngine.Object.Destroy(_battleBgGo);
			_battleBgGo = null;
		}
	}

	/// <summary>
	/// Does nothing when no environment is active. It restores the saved camera position and always
	/// disables the Animator, whatever the option. Clearing the simulation references here means
	/// GetWinTeam no longer takes the simulation branch afterwards.
	/// </summary>
	public void DeactivateBattleEnv()
	{
		if (!_isActiveBattleEnv) {
			return;
		}
		
		_isActiveBattleEnv = false;
		
		GameObject mainCameraGo = Camera.main.gameObject;
		mainCameraGo.GetComponent<Transform>().position = _oldMainCameraPos;
		mainCameraGo.GetComponent<Animator>().enabled = false;
		
		if (_btCatapult != null) {
			_btCatapult.Uninit();
			_btCatapult = null;
		}
		
		DestroyBattleBg();
		_pvpSimResultDoc = null;
		_simPlayBattleListNode = null;
		_nodeBattleStartNode = null;

		Pj1._btTriggerMgr.Clear();

		// 배틀맵 로드전에 GC.Collect 강제 호출.(종료시에도 오브제트가 카운트가 있어 완전히 해제는 되지 않는다.)
		System.GC.Collect();

		Pj1._soundMgr.AllClearSound();
	}
	
	// 특정 BattleSeq에 대한 단독 실행을 하는 경우가 아니기 때문에 현재 BattleSeq에 대한 Constructin/Destruction/조작은 별도로 넣지 않는다.
	public void ActivateBattleSeq_Common()
	{
		Pj1._soundMgr.AddBgm("bgm_battle");
	}
	
	// battleCountIdx : 0부터 시작
	public void ActivateBattleSeq_ForSimResultPlay(int battleCountIdx)
	{
		// A sequence that is still active triggers an assertion, then is torn down so this one
		// starts from empty lists and an empty state table.
		if (_isActiveBattleSeq) {
			Util.Assert(false, string.Empty);
			DeactivateBattleSeq();
		}
		
		ActivateBattleSeq_Common();
		
		Util.Assert(_isActiveBattleSeq == false, string.Empty);
		_isActiveBattleSeq = true;
		
		_curBattleSeqIdx = battleCountIdx;
		
		// 수동 전투 객체 리셋
		_manualBattleResultDoc = null;
		_manualBattleUserSelRtsDoc = null;
		
		XmlNode simPvpResultNode = _pvpSimResultDoc.DocumentElement;

		XmlNode battleNode = _simPlayBattleListNode.SelectSingleNode(string.Format("./battle[@battle_order='{0}']", battleCountIdx));
		
		XmlNode battleFinStatNode;
		
		battleFinStatNode = battleNode.SelectSingleNode("fin_stat");
		
		bool isBattleLastOne = false;
		
		if (_totalBattleCount == 0 || _curBattleSeqIdx == (_totalBattleCount - 1)) {
			isBattleLastOne = true;
		}

		XmlNode battleInitStatNode = battleNode.SelectSingleNode("./init_stat");
		
		// LeftTeamHero 생성
		Util.Assert(_leftTeamHeroList.Count == 0, string.Empty);
		{
			XmlNode leftTeamNode = battleInitStatNode.SelectSingleNode("./team[@side='left']");
			XmlNodeList heroList = leftTeamNode.SelectNodes("./hero");
			foreach (XmlNode heroNode in heroList) {
				int hp = Convert.ToInt32(heroNode.Attributes["hp"].Value);
				
				// 전장의 죽은 상태의 영웅은 전투에서 배제
				if (hp > 0 || (heroNode.Attributes["is_summon"] != null && heroNode.Attributes["is_summon"].Value == "1")) {
					// Make sure that 'iid' is not redundantly used.
					string iid = heroNode.Attributes["iid"].Value;
					// GetHero searches both teams, so an iid must be unique across left and right.
					Util.Assert(GetHero(iid) == null, string.Empty);
									
					// skin_code
					{
						int skinCode = 0;
						XmlNode battleStartHeroNode;
						// Looks up the skin by side and hero code, first under adv_pvp_battle,
						// then under adv_pvp_battle_replay; it stays 0 when neither node or
						// attribute exists. If two heroes on one side share a code, both get the
						// first match's skin.
						battleStartHeroNode = simPvpResultNode.SelectSingleNode(string.Format("./adv_pvp_battle/node_battle_start/init_stat/team[@side='left']/hero[@hero_code='{0}']", heroNode.Attributes["code"].Value));
						if(battleStartHeroNode == null){
							battleStartHeroNode = simPvpResultNode.SelectSingleNode(string.Format("./adv_pvp_battle_replay/node_battle_start/init_stat/team[@side='left']/hero[@hero_code='{0}']", heroNode.Attributes["code"].Value));
						}
						if (battleStartHeroNode != null && battleStartHeroNode.Attributes["skin_code"] != null) {
							skinCode = Convert.ToInt32(battleStartHeroNode.Attributes["skin_code"].Value);
						}
						
						BtHero leftTeamHero = new BtHero();
						leftTeamHero.Init(heroNode, BtHero.Side.Left, skinCode);
						
						_leftTeamHeroList.Add(leftTeamHero);	
					}
				}
			}
		}
		
		// RightTeamHero 생성
		Util.Assert(_rightTeamHeroList.Count == 0, string.Empty);
		{
			XmlNode rightTeamNode = battleInitStatNode.SelectSingleNode("./team[@side='right']");
			XmlNodeList heroList = rightTeamNode.SelectNodes("./hero");
			foreach (XmlNode heroNode in heroList) {
				int hp = Convert.ToInt32(heroNode.Attributes["hp"].Value);
				
				// 전장의 죽은 상태의 영웅은 전투에서 배제
				if (hp > 0 || (heroNode.Attributes["is_summon"] != null && heroNode.Attributes["is_summon"].Value == "1")) {
					// Make sure that 'iid' is not redundantly used.
					string iid = heroNode.Attributes["iid"].Value;
					Util.Assert(GetHero(iid) == null, string.Empty);
					
					int skinCode = 0;
					XmlNode battleStartHeroNode;
					battleStartHeroNode = simPvpResultNode.SelectSingleNode(string.Format("./adv_pvp_battle/node_battle_start/init_stat/team[@side='right']/hero[@hero_code='{0}']", heroNode.Attributes["code"].Value));
					if(battleStartHeroNode == null){
						battleStartHeroNode = simPvpResultNode.SelectSingleNode(string.Format("./adv_pvp_battle_replay/node_battle_start/init_stat/team[@side='right']/hero[@hero_code='{0}']", heroNode.Attributes["code"].Value));
					}
					
					if (battleStartHeroNode != null && battleStartHeroNode.Attributes["skin_code"] != null) {
						skinCode = Convert.ToInt32(battleStartHeroNode.Attributes["skin_code"].Value);
					}
					
					BtHero rightTeamHero = new BtHero();
					rightTeamHero.Init(heroNode, BtHero.Side.Right, skinCode);
					_rightTeamHeroList.Add(rightTeamHero);	
				}
			}
		}

		// 전투 가능한 요새 생성
		{
			// 온전한 요새는 flag = false - flag 값이 true이면 배경 이미지만 보여주고 이동불가능
			XmlNodeList wallNodeList = battleInitStatNode.SelectNodes("./walls/wall");
			// Walls are added only when the init state lists them, and only Siege or BeSiege mode
			// is expected to have them.
			if (wallNodeList.Count > 0) {
				Util.Assert(_mode == Mode.Siege || _mode == Mode.BeSiege, string.Empty);
				foreach (XmlNode wallNode in wallNodeList) {
					BtWall wall = new BtWall();
					wall.Init(wallNode);
					_wallTable.Add(wall._iid, wall);
				}
			}
		}
		
		// The table must be empty, since Hashtable.Add throws on a repeated state type.
		// DeactivateBattleSeq is what empties it.
		Util.Assert(_battlePlayerStateTable.Count == 0, string.Empty);
		
		// BtPrepareState 객체 생성 및 초기화
		BtPrepareState btPrepareState = new BtPrepareState(this);
		btPrepareState.Init();
		_battlePlayerStateTable.Add(BtBaseState.Type.Prepare, btPrepareState);
		
		// BtLeaderSkillState 객체 생성 및 초기화
		BtLeaderSkillState btLeaderSkillState = new BtLeaderSkillState(this);
		// Receives every leader_skill node of this battle; an empty list is passed when there are
		// none.
		btLeaderSkillState.Init(battleNode.SelectNodes("./leader_skill"));
		_battlePlayerStateTable.Add(BtBaseState.Type.LeaderSkill, btLeaderSkillState);

		// BtTurnState 객체 생성 및 초기화
		BtTurnState btTurnState = new BtTurnState(this);
		btTurnState.Init(battleNode.SelectSingleNode("./turn_list"));
		_battlePlayerStateTable.Add(BtBaseState.Type.Turn, btTurnState);

		// BtFinaleState 객체 생성 및 초기화
		BtFinaleState btFinaleState = new BtFinaleState(this);
		btFinaleState.Init(battleFinStatNode);
		_battlePlayerStateTable.Add(BtBaseState.Type.Finale, btFinaleState);
		
		// BtResultPopupState 객체 생성 및 초기화
		BtResultPopupState btResultPopupState = new BtResultPopupState(this);
		btResultPopupState.Init();
		_battlePlayerStateTable.Add(BtBaseState.Type.Result, btResultPopupState);
		
		// 초기 상태 설정
		_curState = _battlePlayerStateTable[BtBaseState.Type.Prepare] as BtBaseState;
		// Every sequence starts in Prepare; Update then chains the registered states.
		_curState.Activate();
		
		// The UI receives the simulation document here, while the manual path passes null.
		_newBattleUi.Activate(_pvpSimResultDoc, _leftUserInfo, _rightUserInfo);

		_fieldMark.Activate();

		// Runs after both hero lists are filled, because the preload walks every hero's action
		// resources.
		PreloadEffectResource();
	}

	/// <summary>
	/// Returns false when HtCore.InitBattle reports an error. In that case the BGM has already
	/// started and the manual documents are reset, but _isActiveBattleSeq stays false and no heroes
	/// or states exist.
	/// </summary>
	public bool ActivateBattleSeq_ForManualBattle(XmlNode nodeBattleStartNode, XmlNode previousBattleResultNode = null)
	{
		if (_isActiveBattleSeq) {
			Util.Assert(false, string.Empty);
			DeactivateBattleSeq();
		}

		if (Pj1._dungeon != null && Pj1._dungeon.GetCurNode() != null)
		{
			string mapLogStr = string.Format("DgBattle Start MapId:{0}", Pj1._dungeon._mapId);
			DgNode.NodeId nodeId = Pj1._dungeon.GetCurNode().GetNodeId(0);
			// The step value packs node and sequence: node number 12 and sequence index 3 give 12
			// × 100 + 3 = 1203.
			Protocol.ClientStepReport.ReportClientStep(mapLogStr, nodeId._nodeNo*100+NeBattleSeq._seqIdx);
		}
		
		ActivateBattleSeq_Common();
		
		Util.Assert(_isBtManualPossible == true, string.Empty);
		
		// 수동 전투 객체 리셋
		_manualBattleResultDoc = null;
		_manualBattleUserSelRtsDoc = null;

		// Create manual_battle_init_doc
		_manualBattleInitDoc = BtUtil.MakeBattleInitDoc(nodeBattleStartNode);

		// DllImport에 string 타입을 넘겨주면 string 타입이 인코딩되어 전송되기때문에 StringBuilder 사용.
		StringBuilder dbSkillXmlbuilderHtcore = new StringBuilder(_dbSkillHtcoreDoc.OuterXml);

		// DllImport에 string 타입을 넘겨주면 string 타입이 인코딩되어 전송되기때문에 StringBuilder 사용.
		StringBuilder manualBattleInitXmlbuilder = new StringBuilder(_manualBattleInitDoc.OuterXml);

		// DllImport에 string 타입을 넘겨주는 함수에서 는 StringBuilder로 받아야 하며 할당된 보호 메모리를 넘지않게 할당 하여야 한다.
		StringBuilder outBattleResultXmlBuilder = new StringBuilder(1024*1024);

		// 전투 진행 수동 선택 기록 할당.
		StringBuilder outUserSelRtsXmlBuilder = new StringBuilder(1024*1024);
		
		// Stays null when no previous battle result is given, and is passed to the engine as null.
		StringBuilder manualBattleUserSelRtsXmlBuilder = null;

		// 전 전투 결과 전채.
		if (previousBattleResultNode != null) {
			manualBattleUserSelRtsXmlBuilder = new StringBuilder(previousBattleResultNode.OuterXml);
		}

		// The engine's debug assertions are turned on (1) only in the two battle-test run types.
		int debugAssert = 0;
		if (Pj1._gameMgr._runType == GameMgr.RunType.BattleTest_ManualPlay ||
			Pj1._gameMgr._runType == GameMgr.RunType.BattleTest_SimResultPlay) {
			debugAssert = 1;
		}

		_battleOrder = HtCore.InitBattle(manualBattleInitXmlbuilder, manualBattleUserSelRtsXmlBuilder, dbSkillXmlbuilderHtcore, _manualBattleAtkDir, debugAssert, outBattleResultXmlBuilder, outUserSelRtsXmlBuilder);

		if (_battleOrder < 0) {
			//수동전투 엔진 에러
			return false;
		}

		Util.Assert(_isActiveBattleSeq == false, string.Empty);
		_isActiveBattleSeq = true;
		_battleStartNode = nodeBattleStartNode;

		bool isBattleLastOne = true;
		
		// Without a battle_sequence node, _totalBattleCount and _curBattleSeqIdx keep their values
		// from earlier sequences, and Update's Finale step reads them.
		XmlNode battle_sequenceNode = nodeBattleStartNode.SelectSingleNode("./battle_sequence");
		if (battle_sequenceNode != null) {
			_totalBattleCount = Convert.ToInt32(battle_sequenceNode.Attributes["total_cnt"].Value);
			_curBattleSeqIdx = Convert.ToInt32(battle_sequenceNode.Attributes["idx"].Value);
			int battleLastIdx = _totalBattleCount - 1;
			isBattleLastOne = _curBattleSeqIdx == battleLastIdx;
		}
		
		XmlDocument outputDoc = new XmlDocument();
		outputDoc.LoadXml(outBattleResultXmlBuilder.ToString());
		
		// The engine's output root is used directly as the battle node, so init_stat and
		// leader_skill are read from the engine's result, not from the start node.
		XmlNode battleNode = outputDoc.DocumentElement;

		XmlNode battleInitStatNode = battleNode.SelectSingleNode("./init_stat");

		// LeftTeamHero 생성
		Util.Assert(_leftTeamHeroList.Count == 0, string.Empty);
		{
			XmlNode leftTeamNode = battleInitStatNode.SelectSingleNode("./team[@side='left']");
			XmlNodeList heroList = leftTeamNode.SelectNodes("./hero");
			foreach (XmlNode heroNode in heroList) {
				int hp = Convert.ToInt32(heroNode.Attributes["hp"].Value);
				
				// 전장의 죽은 상태의 영웅은 전투에서 배제
				if (hp > 0 || (heroNode.Attributes["is_summon"] != null && heroNode.Attributes["is_summon"].Value == "1")) {
					// Make sure that 'iid' is not redundantly used.
					string iid = heroNode.Attributes["iid"].Value;
					Util.Assert(GetHero(iid) == null, string.Empty);
										
					// skin_code
					{
						// Unlike the simulation path, the skin is resolved from the start node by
						// side, code and grid position, so heroes that share a code can still get
						// different skins.
						int skin_code = BtUtil.FindBtHeroSkin(nodeBattleStartNode,
																BtHero.Side.Left,
																heroNode.Attributes["code"].Value,
																heroNode.Attributes["x"].Value,
																heroNode.Attributes["y"].Value);
						
						BtHero leftTeamHero = new BtHero();
						leftTeamHero.Init(heroNode, BtHero.Side.Left, skin_code);
						
						_leftTeamHeroList.Add(leftTeamHero);	
					}
				}
			}
		}
		
		// RightTeamHero 생성
		Util.Assert(_rightTeamHeroList.Count == 0, string.Empty);
		{
			XmlNode rightTeamNode = battleInitStatNode.SelectSingleNode("./team[@side='right']");
			XmlNodeList heroList = rightTeamNode.SelectNodes("./hero");
			foreach (XmlNode heroNode in heroList) {
				int hp = Convert.ToInt32(heroNode.Attributes["hp"].Value);
				
				// 전장의 죽은 상태의 영웅은 전투에서 배제
				if (hp > 0 || (heroNode.Attributes["is_summon"] != null && heroNode.Attributes["is_summon"].Value == "1")) {
					// Make sure that 'iid' is not redundantly used.
					string iid = heroNode.Attributes["iid"].Value;
					Util.Assert(GetHero(iid) == null, string.Empty);
					
					int skin_code = BtUtil.FindBtHeroSkin(nodeBattleStartNode,
															BtHero.Side.Right, 
															heroNode.Attributes["code"].Value, 
															heroNode.Attributes["x"].Value,
															heroNode.Attributes["y"].Value);
					
					BtHero rightTeamHero = new BtHero();
					rightTeamHero.Init(heroNode, BtHero.Side.Right, skin_code);
					_rightTeamHeroList.Add(rightTeamHero);	
				}
			}
		}

		// 전투 가능한 요새 생성
		{
			// 온전한 요새는 flag = false - flag 값이 true이면 배경 이미지만 보여주고 이동불가능
			XmlNodeList wallNodeList = battleInitStatNode.SelectNodes("./walls/wall");
			if (wallNodeList.Count > 0) {
				Util.Assert(_mode == Mode.Siege || _mode == Mode.BeSiege, string.Empty);
				foreach (XmlNode wallNode in wallNodeList) {
					BtWall wall = new BtWall();
					wall.Init(wallNode);
					_wallTable.Add(wall._iid, wall);
				}
			}
		}
		
		Util.Assert(_battlePlayerStateTable.Count == 0, string.Empty);
		
		// BtPrepareState 객체 생성 및 초기화

		BtPrepareState btPrepareState = new BtPrepareState(this);
		btPrepareState.Init();
		_battlePlayerStateTable.Add(BtBaseState.Type.Prepare, btPrepareState);
		
		// BtLeaderSkillState 객체 생성 및 초기화
		BtLeaderSkillState btLeaderSkillState = new BtLeaderSkillState(this);
		btLeaderSkillState.Init(battleNode.SelectNodes("./leader_skill"));
		_battlePlayerStateTable.Add(BtBaseState.Type.LeaderSkill, btLeaderSkillState);

		// BtTurnState 객체 생성 및 초기화
		BtTurnState btTurnState = new BtTurnState(this);
		// Gets null where the simulation path passes a turn_list node; the same holds for Finale
		// below.
		btTurnState.Init(null);
		_battlePlayerStateTable.Add(BtBaseState.Type.Turn, btTurnState);

		
		// pvp_dispatch 제외
		if (Pj1._gameMgr._runType == GameMgr.RunType.Online) {
			BtBattleEndProtocolState btBattleEndProtocolState = new BtBattleEndProtocolState(this);
			btBattleEndProtocolState.Init();
			_battlePlayerStateTable.Add(BtBaseState.Type.BattleEndProtocolState, btBattleEndProtocolState);
		}

		// BtFinaleState 객체 생성 및 초기화
		BtFinaleState btFinaleState = new BtFinaleState(this);
		btFinaleState.Init(null);
		_battlePlayerStateTable.Add(BtBaseState.Type.Finale, btFinaleState);
		
		// BtResultPopupState 객체 생성 및 초기화
		BtResultPopupState btResultPopupState = new BtResultPopupState(this);
		btResultPopupState.Init();
		_battlePlayerStateTable.Add(BtBaseState.Type.Result, btResultPopupState);
		
		// 초기 상태 설정
		_curState = _battlePlayerStateTable[BtBaseState.Type.Prepare] as BtBaseState;
		_curState.Activate();
		
		_newBattleUi.Activate(null, _leftUserInfo, _rightUserInfo);
		
		_fieldMark.Activate();

		PreloadEffectResource();

		return true;
	}

	/// <summary>
	/// Loads every effect and sound named in the hero action viewer resource before play. It covers
	/// event and state effects, the defualt_hero_action_list actions, and then each hero in both
	/// teams. Entries with empty names are skipped.
	/// </summary>
	private void PreloadEffectResource() {

		XmlNodeList eventFxResNodeList = XmlRes.GetHeroActionViewerResNode().SelectNodes("./event_fx_list/event");
		for (int i = 0; i < eventFxResNodeList.Count; i++) {
			string fxName = eventFxResNodeList[i].Attributes["fx_name"].Value;
			if (fxName != null && fxName.Length > 0) {
				Pj1._battleFxMgr.Preload(fxName);
			}
		}

		XmlNodeList stateFxResNodeList = XmlRes.GetHeroActionViewerResNode().SelectNodes("./state_fx_list/state");
		for (int i = 0; i < stateFxResNodeList.Count; i++) {
			string fxName = stateFxResNodeList[i].Attributes["fx_name"].Value;
			if (fxName != null && fxName.Length > 0) {
				Pj1._battleFxMgr.Preload(fxName);
			}
		}

		XmlNodeList defaultHeroActionResNodeList = XmlRes.GetHeroActionViewerResNode().SelectNodes("./defualt_hero_action_list/hero/action");
		for (int i = 0; i < defaultHeroActionResNodeList.Count; i++) {
			XmlNodeList fxResNodeList = defaultHeroActionResNodeList[i].SelectNodes("action_hero/fx");
			for (int j = 0; j < fxResNodeList.Count; j++) {
				string fxName = fxResNodeList[j].Attributes["name"].Value;
				if (fxName != null && fxName.Length > 0) {
					Pj1._battleFxMgr.Preload(fxName);
				}
			}
			fxResNodeList = defaultHeroActionResNodeList[i].SelectNodes("target_hero/fx");
			for (int j = 0; j < fxResNodeList.Count; j++) {
				string fxName = fxResNodeList[j].Attributes["name"].Value;
				if (fxName != null && fxName.Length > 0) {
					Pj1._battleFxMgr.Preload(fxName);
				}
			}
		}
		
		// The wildcard matches snd nodes under any child of each default action.
		XmlNodeList sndResNodeList = XmlRes.GetHeroActionViewerResNode().SelectNodes("./defualt_hero_action_list/hero/action/*/snd");
		for (int i = 0; i < sndResNodeList.Count; i++) {
			string sndName = sndResNodeList[i].Attributes["name"].Value;
			if (sndName != null && sndName.Length > 0) {
				Pj1._soundMgr._soundFactory.SearchAudioRes(sndName);
			}
		}


		List<BtHero> allHeroList = GetHeroList();
		for (int i = 0; i < allHeroList.Count; i++) {
			// Resources are keyed by the hero's person code, not the raw hero code, so heroes that
			// map to the same person code are looked up again.
			uint code = Util.GetHeroPersonCode(allHeroList[i]._heroCode);
			XmlNodeList heroActionResNodeList = XmlRes.GetHeroActionViewerResNode().SelectNodes(string.Format("./hero_action_list/hero[@code='{0}']/action", code));
			for (int j = 0; j < heroActionResNodeList.Count; j++) {
				XmlNodeList fxResNodeList = heroActionResNodeList[j].SelectNodes("action_hero/fx");
				for (int k = 0; k < fxResNodeList.Count; k++) {
					string fxName = fxResNodeList[k].Attributes["name"].Value;
					if (fxName != null && fxName.Length > 0) {
						Pj1._battleFxMgr.Preload(fxName);
					}
				}
				fxResNodeList = heroActionResNodeList[j].SelectNodes("target_hero/fx");
				for (int k = 0; k < fxResNodeList.Count; k++) {
					string fxName = fxResNodeList[k].Attributes["name"].Value;
					if (fxName != null && fxName.Length > 0) {
						Pj1._battleFxMgr.Preload(fxName);
					}
				}
			}

			XmlNodeList heroSndResNodeList = XmlRes.GetHeroActionViewerResNode().SelectNodes(string.Format("./hero_action_list/hero[@code='{0}']/action/*/snd", code));
			for (int j = 0; j < heroSndResNodeList.Count; j++) {
				string sndName = heroSndResNodeList[j].Attributes["name"].Value;
				if (sndName != null && sndName.Length > 0) {
					Pj1._soundMgr._soundFactory.SearchAudioRes(sndName);
				}
			}
		}


		// Skill buff/debuff
		Pj1._soundMgr._soundFactory.SearchAudioRes("sfx_get_buff");
		Pj1._soundMgr._soundFactory.SearchAudioRes("sfx_get_debuff");
		Pj1._soundMgr._soundFactory.SearchAudioRes("sfx_protect_film_create");
		
		Pj1._soundMgr._soundFactory.SearchAudioRes("evm_win");
		Pj1._soundMgr._soundFactory.SearchAudioRes("evm_lose");
	}

	/// <summary>
	/// Returns the cached document once Update has stored it. Before that, it asks HtCore for the
	/// result on each call and parses a new document without caching it.
	/// </summary>
	public XmlDocument GetBattleResultDoc()
	{
		Util.Assert(_isBtManualPossible == true, string.Empty);
		
		// 가져온 문서가 있으면 리턴.
		if (_manualBattleResultDoc != null) {
			return _manualBattleResultDoc;
		}
		
		StringBuilder outBattleResultXmlBuilder = new StringBuilder(1024 * 1024);

		HtCore.GetBattleResult(outBattleResultXmlBuilder);
		
		XmlDocument outputDoc = new XmlDocument();
		outputDoc.LoadXml(outBattleResultXmlBuilder.ToString());

		return outputDoc;
	}

	/// <summary>
	/// Wraps the Turn state's selection text in a root element. Battle order 2 with no selections
	/// gives &lt;user_selection_result battle_order="2"&gt;&lt;/user_selection_result&gt;. If no
	/// Turn state is registered, btTurnState is null and the field access throws.
	/// </summary>
	public XmlDocument GetUserSelectionResultsDoc()
	{
		Util.Assert(_isBtManualPossible == true, string.Empty);
		
		// 가져온 문서가 있으면 리턴.
		if (_manualBattleUserSelRtsDoc != null) {
			return _manualBattleUserSelRtsDoc;
		}
		
		BtTurnState btTurnState = _battlePlayerStateTable[BtBaseState.Type.Turn] as BtTurnState;
		
		StringBuilder sb = new StringBuilder();
		sb.Append(string.Format("<user_selection_result battle_order=\"{0}\">", _battleOrder));
		if (btTurnState._userSelResults != null && btTurnState._userSelResults.Length > 0) {
			sb.Append(btTurnState._userSelResults);
		}
		sb.Append("</user_selection_result>");
		
		XmlDocument manualBattleRecord = new XmlDocument();
		manualBattleRecord.LoadXml(sb.ToString());
		
		return manualBattleRecord;
	}

	
	/// <summary>
	/// Does nothing when no sequence is active. It releases engine, UI, heroes, walls and state
	/// objects. The manual documents and record lists stay, so callers can still read them after
	/// the sequence ends.
	/// </summary>
	public void DeactivateBattleSeq()
	{
		if (!_isActiveBattleSeq) {
			return;
		}
		
		_isActiveBattleSeq = false;

		Pj1._btTriggerMgr.Clear();
		
		Pj1._soundMgr.AllClearSound();
		
		// 수동 전투 객체 종료 및 리셋

		if (_isBtManualPossible)
		{
			// Only in DEV builds, and only when the engine result carries an assertion attribute
			// on fin_stat, is its text shown in a message box before the engine battle is cleared.
			if (_manualBattleResultDoc != null && _manualBattleResultDoc.DocumentElement.SelectSingleNode("./fin_stat") != null
				&& _manualBattleResultDoc.DocumentElement.SelectSingleNode("./fin_stat").Attributes["assertion"] != null
				&& BuildConfig._config == BuildConfig.Config.DEV)
			{
				string[] values = { _manualBattleResultDoc.DocumentElement.SelectSingleNode("./fin_stat").Attributes["assertion"].Value };

				CommonUi._basicMsgBox.Activate(null, 100
					, values, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic);
			}
			HtCore.ClearBattle();
		}

		_fieldMark.Deactivate();
		
		_newBattleUi.Deactivate();
		
		for (int i = 0; i < _leftTeamHeroList.Count; i++) {
			_leftTeamHeroList[i].Uninit();
		}
		_leftTeamHeroList.Clear();
		for (int i = 0; i < _rightTeamHeroList.Count; i++) {
			_rightTeamHeroList[i].Uninit();
		}
		_rightTeamHeroList.Clear();
		foreach (BtWall wall in _wallTable.Values) {
			wall.Uninit();
		}
		_wallTable.Clear();
		
		if (_curState != null) {
			_curState.Deactivate();
			_curState = null;
		}
		// Every registered state is uninit, not only the current one, because states that never
		// ran were still initialized.
		foreach (BtBaseState state in _battlePlayerStateTable.Values) {
			state.Uninit();
		}
		_battlePlayerStateTable.Clear();
	}

	/// <summary>
	/// Starts from the opposing team as the answer. Give-up returns it at once. Simulation play
	/// compares the recorded winner, and manual play reads result win or lose. With neither source
	/// it asserts and falls back to the opposing team.
	/// </summary>
	public Team GetWinTeam()
	{
		Team resultTeam;
		if (_userTeam == Team.left) {
			resultTeam = Team.right;
		} else {
			resultTeam = Team.left;
		}
		
		if (_isGiveup) {
			return resultTeam;
		}
		
		// simulate result play
		if (_simPlayBattleListNode != null) {
			XmlNodeList battleWinnerNodeList = _simPlayBattleListNode.SelectNodes("./battle/fin_stat");
			Util.Assert(_curBattleSeqIdx < battleWinnerNodeList.Count, string.Empty);
			// The team attribute is compared with the enum name, so only the exact strings left or
			// right match the user's side.
			if (battleWinnerNodeList[_curBattleSeqIdx]["winner"].Attributes["team"].Value == _userTeam.ToString()) {
				return _userTeam;
			} else {
				return resultTeam;
			}
		} else if(Pj1._battlePlayer._battleEndOutput_battleResultNode != null){
			XmlNode battleResultNode = Pj1._battlePlayer._battleEndOutput_battleResultNode;
			string result = battleResultNode["result"].FirstChild.Value;

			if(result == "win")
				return _userTeam;
			else
			{
				// Any result other than win is taken as a loss, and a loss is expected to read
				// lose.
				Util.Assert(result == "lose", "");
				return resultTeam;
			}
		}
		else
			Util.Assert(false, "");

		//general case
		return resultTeam;
	}
	
	public bool IsBattleWin()
	{
		return GetWinTeam() == _userTeam;
	}
	
	/// <summary>
	/// Each frame it fires due events, settles at most one state transition, updates the current
	/// state, heroes and timed damage numbers, then the UI and render helpers.
	/// </summary>
	public void Update()
	{
		Util.Assert(_curState != null, string.Empty);

		// 딜레이 전투 이벤트 처리
		{
			int idx = 0;
			// The index advances only when an event stays, so removing one never skips the next.
			// An event due at 10.0 s fires on the first frame where Time.time ≥ 10.0.
			while(idx < _battleEventList.Count) {
				BattleEvent battleEvent = _battleEventList[idx];
				
				if (battleEvent._time <= Time.time) {
					// 전투이벤트 핸들러 호출
					for (int i = 0; i < _battleEventHandlerList.Count; i++) {
						_battleEventHandlerList[i](battleEvent);
					}
					
					// 기본 이벤트 처리
					switch (battleEvent._type) {
						case BattleEvent.Type.Death:
							break;
						
						case BattleEvent.Type.SummonAppear:
							BtHero btHero = GetHero(battleEvent._iid);
							btHero._heroCmpt.gameObject.SetActive(true);
							btHero._btHeroUi._heroUiGo.SetActive(true);
							btHero._btHeroUi._gaugeTr.gameObject.SetActive(true);
							break;
						
						// 소환수 돌아간다
						case BattleEvent.Type.SummonDisappear:
							BtHero summonHero = GetHero(battleEvent._iid);
							Ani.Play(summonHero.GetHeroSkelAni(), "Death");
							break;
					}
					
					_battleEventList.RemoveAt(idx);
				} else {
					idx++;
				}
			}
		}
		
		// Invalid marks "no next state"; doDeactivateCurState stays true only when a transition
		// actually happens this frame.
		BtBaseState.Type curStateType = _curState.GetStateType();
		BtBaseState.Type newStateType = BtBaseState.Type.Invalid;
		bool doDeactivateCurState = true;
		// Giving up during the Turn state jumps straight to BattleEndProtocolState (or Finale when
		// it is not registered), even if the state has not ended or play is paused. It also forces
		// Play so that the later states can go on.
		if (curStateType == BtBaseState.Type.Turn && _isGiveup) {
			newStateType = _battlePlayerStateTable.ContainsKey(BtBaseState.Type.BattleEndProtocolState) ? BtBaseState.Type.BattleEndProtocolState : BtBaseState.Type.Finale;
			_playOrder = PlayOrder.Play;
		}
		else if (_curState.IsEnd() && _playOrder == PlayOrder.Play) {
			switch (curStateType) {
				case BtBaseState.Type.Prepare :
					newStateType = BtBaseState.Type.LeaderSkill;
					break;
					
				case BtBaseState.Type.LeaderSkill :
					newStateType = BtBaseState.Type.Turn;
					break;
					
				case BtBaseState.Type.Turn :
					// At the end of Turn in a manual-capable battle, the selection and result
					// documents are fetched once, cached and appended to the record lists. The
					// null assertions depend on the reset done at sequence activation.
					if (_isBtManualPossible) {
						Util.Assert(_manualBattleUserSelRtsDoc == null, string.Empty);
						Util.Assert(_manualBattleResultDoc == null, string.Empty);
						_manualBattleUserSelRtsDoc = GetUserSelectionResultsDoc();
						_manualBattleResultDoc = GetBattleResultDoc();

						_manualBattleUserSelRtsDocList.Add(_manualBattleUserSelRtsDoc);
						_manualBattleRecordDocList.Add(_manualBattleResultDoc);
					}

					//endless battle solution.
					bool isNextBattle = false;

					//방금 풀고 온 XML과 방금 풀은 배틀 결과 중 마지막 배틀인지 체크 하는 부분.
					if (_manualBattleInitDoc != null && _manualBattleResultDoc != null){
						StringBuilder manualBattleInitXmlbuilder = new StringBuilder(_manualBattleInitDoc.OuterXml);

						StringBuilder manualBattleResultXmlBuilder = new StringBuilder(_manualBattleResultDoc.OuterXml);

						// A nonzero answer from the engine means another battle follows. Finale is
						// then kept and BattleEndProtocolState is skipped.
						if(HtCore.IsNextBattleAvailable(manualBattleInitXmlbuilder, manualBattleResultXmlBuilder) != 0)
						{
							isNextBattle = true;
						}
					}

					newStateType = BtBaseState.Type.Finale;

					// When this was the last battle and the protocol state is registered (Online
					// only), Turn goes to BattleEndProtocolState, which later leads to Finale.
					if(!isNextBattle && 
						_battlePlayerStateTable.ContainsKey(BtBaseState.Type.BattleEndProtocolState))
						newStateType = BtBaseState.Type.BattleEndProtocolState;
					
                    Pj1._soundMgr.ClearBgm();
					break;
				
				case BtBaseState.Type.BattleEndProtocolState :
					newStateType = BtBaseState.Type.Finale;
					break;

				case BtBaseState.Type.Finale :
					if (Pj1._dungeon != null && Pj1._dungeon.GetCurNode() != null && _battleEndOutput_battleResultNode != null)
					{
						string resultStr = _battleEndOutput_battleResultNode["result"].FirstChild.Value;
						Protocol.ClientStepReport.ReportClientStep(string.Format("DgBattle End({0}) MapId:{1}", resultStr, Pj1._dungeon._mapId), Pj1._dungeon.GetCurNode().GetNodeId(0)._nodeNo*100+NeBattleSeq._seqIdx);
					}

					// Example: with 3 battles at index 1, the battle is not last, so a win ends
					// with no popup (Invalid). A loss, or index 2, goes to Result. A total of 0
					// always counts as last.
					bool isBattleLastOne = false;
					if (_totalBattleCount == 0 || _curBattleSeqIdx == (_totalBattleCount - 1)) {
					   	isBattleLastOne = true;
					}

					// 일일 던전 같은 연속전투에서 마지막 전투가 아닐경우 승리했을때는 팝업 X
					if ((!isBattleLastOne) && IsBattleWin()) {
						newStateType = BtBaseState.Type.Invalid;
					} else {
						newStateType = BtBaseState.Type.Result;
					}
					break;
					
				case BtBaseState.Type.Result :
					newStateType = BtBaseState.Type.Invalid;
					break;
					
				default :
					Util.Assert(false, string.Empty);
					break;
			}
		} else {
			doDeactivateCurState = false;
		}

		// On a transition the old state is deactivated and every handler is told before the next
		// state activates. With Invalid, _curState stays null, which makes IsEnd true.
		if (doDeactivateCurState) {
			_curState.Deactivate();
			_curState = null;


			for(int ii=0; ii<_battlePlayerStateChangeHandlerList.Count; ii++)
			{
				_battlePlayerStateChangeHandlerList[ii](curStateType, newStateType);
			}


			if (newStateType != BtBaseState.Type.Invalid) {
			   _curState = _battlePlayerStateTable[newStateType] as BtBaseState;
	           _curState.Activate();
			} 
			else if(Pj1._gameMgr._runType != GameMgr.RunType.Online) {
				DeactivateBattleSeq();
			}
		}

		// A newly activated state gets its first Update in the same frame it was activated.
		if (_curState != null) {
			_curState.Update();
		 }
		
		for (int i = 0; i < _leftTeamHeroList.Count; i++) {
			_leftTeamHeroList[i].Update();
		}
		for (int i = 0; i < _rightTeamHeroList.Count; i++) {
			_rightTeamHeroList[i].Update();
		}
		
		// 이펙트 데미지 트리거
		if (HtHeroActionViewer._eventDamageDataList.Count > 0) {
			int idx = 0;
			while (idx < HtHeroActionViewer._eventDamageDataList.Count) {
				if (Time.time >= HtHeroActionViewer._eventDamageDataList[idx]._triggerTime) {
					HtHeroActionViewer._eventDamageDataList[idx].ShowEventDamage();
					HtHeroActionViewer._eventDamageDataList.RemoveAt(idx);
				} else {
					idx++;
				}
			}
		}
		
		_newBattleUi.Update();
		
		_fieldCellFxMgr.Update();
		
		// The action select page is updated only while it is active; the other helpers update
		// every frame.
		if (_btActionSelectPage.IsActive()) {
			_btActionSelectPage.Update();
		}

		if (_btPostRender != null) {
			_btPostRender.Update();
		}
		
		BattleUiDynamic.Update();
	}	

	public void LateUpdate()
	{
		if (_btStateRender != null) {
			_btStateRender.LateUpdate();
		}
	}

	/// <summary>
	/// A separate frame step for the dispatch path. It runs no state machine and no event queue,
	/// and only updates the monster, the dispatched heroes, the UI and the field cell effects.
	/// </summary>
	public void UpdateForDispatchBattle()
	{
		_dispatchBattleData._btMonster.Update();
		
		foreach (BtHero btHero in _dispatchBattleData._btHeroDict.Values) {
			btHero.Update();
		}

		_newBattleUi.Update();
		
		_fieldCellFxMgr.Update();
	}	

	/// <summary>
	/// Asserts that a sequence is active. The result means only that no current state remains,
	/// which happens after a transition to Invalid.
	/// </summary>
	public bool IsEnd()
	{
		bool isActive = true;
		Util.Assert(IsActiveBattleSeq() == isActive, string.Empty);

		if (_curState == null) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Builds a new list on each call: left heroes first, then right heroes. Changing the returned
	/// list does not change the teams.
	/// </summary>
	public List<BtHero> GetHeroList()
	{
		List<BtHero> heroList = new List<BtHero>();
		
		for (int i = 0; i < _leftTeamHeroList.Count; i++) {
			heroList.Add(_leftTeamHeroList[i]);
		}
		
		for (int i = 0; i < _rightTeamHeroList.Count; i++) {
			heroList.Add(_rightTeamHeroList[i]);
		}
		
		return heroList;
	}
	
	/// <summary>
	/// Linear search through the left team, then the right team, comparing iid strings. It returns
	/// null when no hero matches, for example before heroes are created.
	/// </summary>
	public BtHero GetHero(string iid)
	{
		for (int i = 0; i < _leftTeamHeroList.Count; i++) {
			if (_leftTeamHeroList[i]._iid == iid) {
				return _leftTeamHeroList[i];
			}
		}
		
		for (int i = 0; i < _rightTeamHeroList.Count; i++) {
			if (_rightTeamHeroList[i]._iid == iid) {
				return _rightTeamHeroList[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null when no wall with that iid exists, including in sequences without walls.
	/// </summary>
	public BtWall GetWall(string iid)
	{
		BtWall wall = null;
		if (_wallTable.ContainsKey(iid)) {
			wall = _wallTable[iid] as BtWall;
		}
		
		return wall;
	}
	
	/// <summary>
	/// Events may be added in any order. Update fires each one by its own _time, not by the order
	/// in which it was added.
	/// </summary>
	public void RegisterBattleEvent(BattleEvent newEvent)
	{
		_battleEventList.Add(newEvent);
	}

	/// <summary>
	/// Registering the same handler twice triggers an assertion; duplicates would otherwise run
	/// twice for each event.
	/// </summary>
	public void RegisterBattleEventHandler(BattleEventHandler newHandler)
	{
		Util.Assert(!_battleEventHandlerList.Contains(newHandler), string.Empty);
		_battleEventHandlerList.Add(newHandler);
	}

	public void RegisterBattlePlayerStateChangeHandler(BattlePlayerStateChangeHandler newHandler)
	{
		Util.Assert(!_battlePlayerStateChangeHandlerList.Contains(newHandler), string.Empty);
		_battlePlayerStateChangeHandlerList.Add(newHandler);
	}

	/// <summary>
	/// The handler must have been registered; List.Remove then drops its first occurrence.
	/// </summary>
	public void UnRegisterBattlePlayerStateChangeHandler(BattlePlayerStateChangeHandler handler)
	{
		Util.Assert(_battlePlayerStateChangeHandlerList.Contains(handler) == true, string.Empty);
		_battlePlayerStateChangeHandlerList.Remove(handler);
	}
}
