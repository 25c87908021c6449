/*
 * Runs one dice-board dungeon. It owns the node graph, the user marker, the per-dungeon UIs and a
 * table of DgState objects, and advances them every frame. Init places the marker on the current
 * node, falling back to node (0,0), then sets up the camera, background and music and the states
 * built by CreateEventState, so a subclass must fill _nodeTable and _pathInfoList first. Update
 * drives a state machine of dice wait, roll, marker move and node event, looping until map clear
 * or a monster loss, while the camera and distance culling follow along. Uninit tears all of it
 * down and restores the global time scale, sound and chat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
// using DG;

/// <summary>
/// 주사위 던전
/// </summary>
public class Dungeon
{
	/// <summary>
	/// Dungeon map id, written into the clear and lose step reports sent from Update.
	/// </summary>
	public string _mapId = string.Empty;
	public enum EventType
	{
		Invalid,
		Thief,		//퇴각길드
		TempleMonster,	//신전타입몬스터
	}

	public EventType _eventType = EventType.Invalid;
	public CinemaTrigger _cinemaTrigger = null;

	public DungeonUiBase _dungeonUi = null;
	public DgPauseMenuUiBase _pauseMenuUi = null;
	public DgResultHeroUi _resultHeroUi = null;
	public DgCardFreeDiceUi _cardFreeDiceUi = null;
	public DgCardSelectUi _cardSelectUi = null;
	public DgCardReviveUi _cardReviveUi = null;
	public CinemaPlayer _cinemaPlayer = null;

	/// <summary>
	/// Maps each DgState.Type to its DgState instance. CreateEventState fills it, and
	/// SetDungeonState asserts that a requested type is present before switching to it.
	/// </summary>
	public Hashtable _stateTable = new Hashtable();
	public DgMapCamController _mapCamController = null;
	public ArrayList _pathInfoList = new ArrayList();
	/// <summary>
	/// Nodes keyed by NodeId.GetUid(). GetNode looks nodes up here, while chest animation and
	/// object culling walk every value.
	/// </summary>
	public Dictionary<int, DgNode> _nodeTable = new Dictionary<int, DgNode>();
	public DgCardUseActionBase _cardUseAction = null;
	public DgState _curState = null;
	public int _curPathId = 0;
	public int _curTurnNo = 0;
	public MarkerData _userMarkerData = new MarkerData( MarkerData.Type.User );

	public GameObject _pathSel01Button = null;
	public GameObject _pathSel02Button = null;
	public GameObject _pathShow01Go = null;
	public GameObject _pathShow02Go = null;
	public GameObject _battleLoadingPageGo = null;
	public BtResultWinPage _btResultWinPage = null;
	public BtResultPage _btResultLosePage = null;

	public ArrayList _diceNoList = new ArrayList();
	public ArrayList _diceControlList = new ArrayList();


	/// <summary>
	/// Z offsets added to a node's position, or for dice to the marker's position. For example, a
	/// node at z 0 puts the marker at z -0.5.
	/// </summary>
	public const float kNodeTypeObjZ_RelativeFromNode		= -0.100f;
	public const float kNodeLevelObjZ_RelativeFromNode		= -0.010f;
	public const float kMarkerZ_RelativeFromNode			= -0.500f;
	public const float kDiceZ_RelativeFromMarker			= -10.000f;

	public TileMapMgr _tileMapMgr = new TileMapMgr();

	/// <summary>
	/// When this is still true at the end of a node event, Update moves the marker again instead of
	/// waiting for a dice cast.
	/// </summary>
	public bool _userMarkerDamage = false;
	/// 채소상점 팝업
	public PopupCashShop _popupCashShop = null;
	/// clear처리 되었는지 여부
	public bool _isMapClear = false;
	/// <summary>
	/// While set, Update and LateUpdate return at once. SetPause toggles it.
	/// </summary>
	protected bool _isPause = false;

	// 체스트 보상 관련
	protected Dictionary<int, DgChestReward> _chestRewardTable = new Dictionary<int, DgChestReward>();
	/// <summary>
	/// Chest tier, kept between 1 and 10 by UpgradeChestLevel and reset to 1 in Uninit. It is also
	/// the key into _chestRewardTable.
	/// </summary>
	private int _chestLevel = 1;
	/// <summary>
	/// Camera position at the last culling pass. UpdateCullingObject does no work while the camera
	/// still sits here.
	/// </summary>
	private Vector3 _oldPos = Vector3.zero;
	/// <summary>
	/// Radius in world units, used both for tile culling and for showing node objects in
	/// UpdateCullingObject.
	/// </summary>
	private float _cullOffsetSize = 2.6f;
	/// <summary>
	/// Sentinel bounds: each min starts high and each max starts low, so the first real coordinate
	/// compared replaces it.
	/// </summary>
	public float _minX = 10000;
	public float _maxX = -10000;
	public float _minY = 10000;
	public float _maxY = -10000;

	//===============================================================================
	public void SetPause( bool flag )
	{
		// Pausing also pauses any running cinema, so cutscenes don't advance while Update is
		// skipped.
		_isPause = flag;

		if ( _cinemaPlayer != null )
		{
			_cinemaPlayer.SetPause( flag );
		}
	}

	/// <summary>
	/// Returns null in this class; overriding versions may supply event data.
	/// </summary>
	public virtual ThiefEventData GetThiefEvent()
	{
		return null;
	}

	public virtual TempleMonsterEventData GetTempleMonsterEventData()
	{
		return null;
	}

	public DgChestReward GetChestReward()
	{
		// Looks up the reward for the current tier. The Dictionary indexer throws
		// KeyNotFoundException if that tier was never added.
		return _chestRewardTable[_chestLevel];
	}

	public int GetChestLevel()
	{
		return _chestLevel;
	}

	/// <summary>
	/// Raises the chest tier by one, capped at 10. Unless action is false, it then replays the
	/// tier-up animation on the chest nodes.
	/// </summary>
	public void UpgradeChestLevel( bool action = true )
	{
		++_chestLevel;
		if ( _chestLevel > 10 )
		{
			_chestLevel = 10;
		}

		if ( action == false ) 
		{
			return;
		}

		foreach ( DgNode dgNode in _nodeTable.Values )
		{
			// Only chest nodes that have a type object are animated. Both the type object and the
			// level object get the same animation pair.
			if( dgNode.GetNodeType() == DgNode.Type.Chest && dgNode._typeObjGo != null )
			{
				// 타입 오브젝트
				string setName = ( _chestLevel - 2 ).ToString() + "to" + ( _chestLevel - 1 ).ToString();
				// Names come from the new tier. Going from 2 to 3 plays "1to2" and then idles on
				// "Idle2". At the cap the tier stays 10, and a further call replays "8to9".
				string baseName = "Idle" + ( _chestLevel - 1 ).ToString();
				SkeletonAnimation goAnim = dgNode._typeObjGo.GetComponent<SkeletonAnimation>();
				Ani.Play( goAnim, setName, baseName, null );

				// 레벨 오브젝트
				SkeletonAnimation subGoAnim = dgNode._levelObj.GetComponent<SkeletonAnimation>();
				Ani.Play( subGoAnim, setName, baseName, null );
			}
		}
	}

	public void PlayDungeonMusic(bool play = true)
	{
		// True queues the chapter background music; false clears all background music.
		if( play )
		{
			Pj1._soundMgr.AddBgm("bgm_chapter");
		}
		else
		{
			Pj1._soundMgr.ClearBgm();
		}
	}

	public virtual string GetDungeonTypeName()
	{
		return "Empty";
	}

	/// <summary>
	/// Must run after _nodeTable holds node (0,0), because GetNode asserts on it and the marker is
	/// placed on the resulting node.
	/// </summary>
	public virtual void Init()
	{
		_tileMapMgr.SetCullOffsetSize(_cullOffsetSize);

		//1. 유저 마커 생성
		_userMarkerData._marker = Util.CreateGameObject(ResourcesBundle.Load("Marker/Marker_001"), null, false);
		SkeletonAnimation markerAnim = _userMarkerData._marker.GetComponent<SkeletonAnimation>();
		Ani.Play(markerAnim, "Idle", null, null);

		// The active marker's parts code from db_marker must be integer text, or Convert.ToInt32
		// throws FormatException.
		UserData.Marker markerData = GameData._userData.GetActiveMarker();
		if (markerData != null)
		{
			string parts = TableData.GetStr("db_marker", markerData._code, "partscode");
			_userMarkerData.ChangeMarker(Convert.ToInt32(parts));
		}

		// 시작 노드 설정
		DgNode startNode = GetNode( new DgNode.NodeId( 0, 0 ) );
		// Keeps a current node that was set before Init, and uses the start node only when none is
		// set.
		if ( GetCurNode() == null )
		{
			SetCurNode( startNode );
		}

		// The marker sits at its node's position shifted on z by kMarkerZ_RelativeFromNode.
		Vector3 dest = _userMarkerData._curNode.GetPos();
		dest.z = dest.z + kMarkerZ_RelativeFromNode;
		_userMarkerData._marker.transform.position = dest;

		//2. 카메라 초기화
		_mapCamController = new DgMapCamController();
		// The camera is created after the marker is positioned; SetMapCamPos below centres it on
		// the marker's node.
		_mapCamController.Init();

		_tileMapMgr.CreateBackGround();

		Pj1._mapGo.SetActive( true );

		// 배경음
		PlayDungeonMusic( true );

		_mapCamController.SetMapCamPos( _userMarkerData._curNode );

		//3. 이벤트 상태 생성
		CreateEventState();

		if( Pj1._tutorialMgr != null )
		{
			Pj1._tutorialMgr.GetTutorialUi().SetQuitVisible( TutorialGlobalData._dungeonBackBtnDisable );
		}

		//시간 설정.
		Util.SetDefaultPlayTimeScale( 1.3f );
		// Makes 1.3 the default play speed for the dungeon and applies it. Uninit sets it back to
		// 1.0.
		Util.RestorePlayTimeScale();

		Pj1._chatMgr.Show(false);
	}


	/// 던전에 입장할 때 꺼졌다면 체력 채울 것.
	protected void HeroGuageClean()
	{
		// Refills every deployed hero of the dungeon's team: hp becomes the max computed from
		// final stats, and sp is reset according to class.
		TeamData.Team curTeamData = GameData.GetTeam( GameData._dungeonData._teamId );

		for ( int i=0; i<curTeamData._dpHeroList.Count; ++i )
		{
			TeamData.Team.DpHero dpHero = curTeamData._dpHeroList[i];

			HeroData.Hero heroData = GameData._heroData.GetHeroData( dpHero._id );

			Dictionary<ItemUtil.Atrb, string> dicAtrbToFinalValue = Formula.GetHtCoreFinalStat( heroData, null, true, true, true ); 
			// The final stat value is string text, and Convert.ToInt32 throws if it is not integer
			// text such as "12.5".
			heroData._hpMax = Convert.ToInt32( dicAtrbToFinalValue[ ItemUtil.Atrb.생명 ] );
			heroData._hp = heroData._hpMax;

			// sp 설정
			if( heroData._classType == (int)HeroData.TypeON.Archer || heroData._classType == (int)HeroData.TypeON.Mage )
			{
				// 아처, 메이지 는 0이 기본
				heroData._sp = 0;
			}
			else
			{
				// 워리어, 프리스트는 100이 기본
				heroData._sp = 100;
			}
		}

		// Refreshes the UI after the loop so it shows the refilled values.
		_dungeonUi._dgStatChangeAction.ReflashHeroData();
	}


	/// <summary>
	/// Builds the dice dungeon's helper UIs, path buttons and arrows, the battle player and the
	/// result pages. _dungeonUi must already exist, because its page and card deck are used here.
	/// </summary>
	protected void DiceDungeonCreateData()
	{
		_cardReviveUi = new DgCardReviveUi();
		_cardReviveUi.Init();

		_resultHeroUi = new DgResultHeroUi();;

		_cardFreeDiceUi = new DgCardFreeDiceUi();
		_cardFreeDiceUi.Init();

		_cardSelectUi = new DgCardSelectUi();
		_cardSelectUi.Init();

		// The node trace and its server-send index must be fresh, meaning no moves have been
		// recorded for this dungeon yet.
		Util.Assert( GameData._dungeonData._nodeTrace.Count == 0, string.Empty );
		Util.Assert( GameData._dungeonData._nodeTraceIdxForSendToSv == 0, string.Empty );

		Transform pageUiTrans = _dungeonUi._pageUi.GetComponent<Transform>();
		Transform anchorGoTrans = pageUiTrans.FindChild( "Anchor" );
		GameObject pathButtonObj = anchorGoTrans.FindChild( "Bn_Path" ).gameObject;
		// Both path buttons are clones of the page's Anchor/Bn_Path button, added under Anchor and
		// given distinct names.
		_pathSel01Button = Util.AddUiObj( anchorGoTrans.gameObject, pathButtonObj, true );
		_pathSel01Button.name = "PathSel01Button";
		Util.RegisterUIButtonMessage( _pathSel01Button );

		_pathSel02Button = Util.AddUiObj( anchorGoTrans.gameObject, pathButtonObj, true );
		_pathSel02Button.name = "PathSel02Button";
		Util.RegisterUIButtonMessage( _pathSel02Button );

		GameObject arrowPrefab = ResourcesBundle.Load( "Dungeon/BtNode_arrow" ) as GameObject;
		_pathShow01Go = Util.CreateGameObject( arrowPrefab, null, false );
		_pathShow02Go = Util.CreateGameObject( arrowPrefab, null, false );
		// All path buttons and arrows start hidden.
		_pathSel01Button.SetActive( false );
		_pathSel02Button.SetActive( false );
		_pathShow01Go.SetActive( false );
		_pathShow02Go.SetActive( false );

		// Only one battle player may exist globally. This dungeon creates it, and Uninit releases
		// it and clears Pj1._battlePlayer.
		Util.Assert( Pj1._battlePlayer == null, string.Empty );
		Pj1._battlePlayer = BattlePlayer.New();
		Pj1._battlePlayer.Init( true );

		_battleLoadingPageGo = Util.AddUiPage( "UiPage/UI_Battle_loading",  true, true, true, true );
		_battleLoadingPageGo.SetActive( false );

		_btResultWinPage = new BtResultWinPage();
		_btResultWinPage.Init();

		_btResultLosePage = new BtResultLosePage();
		_btResultLosePage.Init();

		_dungeonUi._dgCardDeckAction.UpdateCardDeck();
	}

	/// <summary>
	/// _stateTable must already hold a NodeEvent state, so an overriding version fills the table
	/// before calling this.
	/// </summary>
	public virtual void CreateEventState()
	{
		SetDungeonState( DgState.Type.NodeEvent );
	}

	/// <summary>
	/// Each frame it returns while paused or loading, ticks the helper UIs and cinema, and advances
	/// the state machine past every ended state. It then updates the live state, followed by the
	/// camera, culling and marker.
	/// </summary>
	public virtual void
	Update()
	{

		bool bUpdated = true;

		if ( _isPause )
		{
			return;
		}

		if ( Pj1._loadingWindow.IsActive() )
		{
			return;
		}

		if ( _cardReviveUi != null )
		{
			_cardReviveUi.Update();
		}

		_resultHeroUi.Update();

		if ( _cardUseAction != null )
		{
			_cardUseAction.Update();
		}

		if ( _cardFreeDiceUi != null )
		{
			_cardFreeDiceUi.Update();
		}

		if ( _cardSelectUi != null )
		{
			_cardSelectUi.Update();
		}

		_dungeonUi.Update();

		if ( _cinemaPlayer != null )
		{
			_cinemaPlayer.Update();
		}


		// With no current state, such as after a loss or map clear, nothing below runs, including
		// the camera and culling.
		if ( _curState == null )
		{
			return;
		}

		Util.Assert( _curState != null, string.Empty );
		// Loops so that if a freshly activated state already reports ended, the next transition
		// happens in the same frame.
		while ( _curState != null && _curState.IsEnd() )	// 시네마 재생중에는 멈춰야되니까..
		{
			// DiceCastWaiting goes to DiceRolling, then MarkerMoving, then NodeEvent, and
			// NodeEvent picks the next step. Any case that leaves this Invalid, including
			// MapClear, clears the current state.
			DgState.Type newStateType = DgState.Type.Invalid;
			DgState.Type curStateType = _curState.GetStateType();

			switch ( curStateType )
			{
				case DgState.Type.DiceCastWaiting:
				{
					newStateType = DgState.Type.DiceRolling;
				}
				break;

				case DgState.Type.DiceRolling:
				{
					newStateType = DgState.Type.MarkerMoving;
				}
				break;

				case DgState.Type.MarkerMoving:
				{
					newStateType = DgState.Type.NodeEvent;
				}
				break;

				case DgState.Type.NodeEvent:
				{
					// A monster node counts as lost only when neither _isWin nor _isRetry is set.
					// The break then leaves the switch with Invalid, ending the state machine
					// while the stage moves to Camp.
					if ( _userMarkerData._curNode.GetNodeType() == DgNode.Type.Monster )
					{
						if ( _userMarkerData._curNode._monsterNodeData._isWin == false && _userMarkerData._curNode._monsterNodeData._isRetry == false )
						{// 몬스터 패배
							// 로그 보고
							Protocol.ClientStepReport.ReportClientStep( string.Format( "DungeonNormal End(lose) {0}", Pj1._dungeon._mapId ), 0 );

							// 캠프 인트로 유도하기 위함.
							if( Pj1._dungeon.GetDungeonTypeName() == "normal" )
							{
								GameData._userData._loseEnd = true;
							}

							// 상태 체인지
							Pj1._gameMgr._stageMgr._curStage.SetNextStage( BaseStage.Type.Camp, "EpisodePage" );
							_dungeonUi.UpdateBootyCount();
							break;
						}
					}
					
					// On a node with successors, map clear takes priority over a damage-forced
					// move, which takes priority over a new dice cast. A node with no successors
					// ends the map. For example, _isMapClear false and _userMarkerDamage true
					// gives MarkerMoving.
					if ( _userMarkerData._curNode.GetNextDgNodeList().Count > 0 )
					{
						if ( _isMapClear == true )
						{
							newStateType = DgState.Type.MapClear;
						}
						else if ( _userMarkerDamage == true )
						{
							newStateType = DgState.Type.MarkerMoving;
						}
						else
						{
							newStateType = DgState.Type.DiceCastWaiting;
						}
					}
					else
					{
						newStateType = DgState.Type.MapClear;
					}

					_dungeonUi.UpdateBootyCount();
				}
				break;

				case DgState.Type.MapClear:
				{
					// 로그 보고
					string mapId = Pj1._dungeon._mapId;
					string stepStr = string.Format( "DungeonNormal End(clear) {0}", mapId );
					Protocol.ClientStepReport.ReportClientStep( stepStr, 0 );

					// 기타 영역에선 TutorialCampInitProcess 내부에서 이루어지며, 그 외는 여기서 Episode 페이지 이동으로 이루어진다.
					if( TutorialMgr.TutorialCampInitProcess( false ) == false )
					{
						Pj1._gameMgr._stageMgr._curStage.SetNextStage( BaseStage.Type.Camp, "EpisodePage" );
					}
				}
				break;
			}

			// SetDungeonState deactivates the ended state first. Invalid leaves _curState null,
			// which exits the loop.
			SetDungeonState( newStateType );
		}

		if ( _curState != null )
		{
			// After the loop, the current state must be active and not ended before its Update
			// runs.
			Util.Assert( _curState.IsActive() == bUpdated, string.Empty );
			Util.Assert( ! _curState.IsEnd(), string.Empty );
			_curState.Update();
		}

		_mapCamController.Update();
		_tileMapMgr.UpdateCullingTile();
		// Node culling is skipped on frames where the cinema's current commands include
		// story_position.
		if ( CullOutCheck() == false )
		{
			UpdateCullingObject();
		}

		FirstMarkerHide();
		_userMarkerData.PreUpdateMarker();
	}

	/// <summary>
	/// The marker update runs whenever the dungeon is not paused or loading. The state's LateUpdate
	/// runs only when that state is active and not ended.
	/// </summary>
	public virtual void LateUpdate()
	{
		if ( _isPause )
		{
			return;
		}

		if ( Pj1._loadingWindow.IsActive() )
		{
			return;
		}

		_userMarkerData.UpdateMarker();

		if ( _curState != null && _curState.IsActive() && ! _curState.IsEnd() )
		{
			_curState.LateUpdate();
		}
	}

	public virtual void Uninit()
	{
		_tileMapMgr.Clear();
		// DestroyImmediate removes the map within this frame, and the global reference is cleared
		// so no later code reaches it through Pj1._mapGo.
		GameObject.DestroyImmediate( Pj1._mapGo );
		Pj1._mapGo = null;

		if ( Pj1._battlePlayer != null )
		{
			Pj1._battlePlayer.Uninit();
			Pj1._battlePlayer = null;
		}

		if ( _battleLoadingPageGo != null )
		{
			GameObject.Destroy( _battleLoadingPageGo );
			_battleLoadingPageGo = null;
		}

		if ( _btResultWinPage != null )
		{
			_btResultWinPage.Uninit();
			_btResultWinPage = null;
		}

		if ( _btResultLosePage != null )
		{
			_btResultLosePage.Uninit();
			_btResultLosePage = null;
		}

		// Each active state is deactivated before it is uninitialised, the same order
		// SetDungeonState uses when switching.
		foreach ( DgState state in _stateTable.Values )
		{
			if ( state.IsActive() )
			{
				state.Deactivate();
			}

			state.Uninit();
		}

		_stateTable.Clear();

		_userMarkerData.Uninit();

		if ( _mapCamController != null )
		{
			_mapCamController.Uninit();
			_mapCamController = null;
		}

		// The chest tier returns to 1 for the next dungeon.
		_chestLevel = 1;
		_chestRewardTable.Clear();

		if ( _dungeonUi != null )
		{
			_dungeonUi.Uninit();
			_dungeonUi = null;
		}

		if ( _pauseMenuUi != null )
		{
			_pauseMenuUi.Uninit();
			_pauseMenuUi = null;
		}

		if ( _cardReviveUi != null )
		{
			_cardReviveUi.Uninit();
			_cardReviveUi = null;
		}

		if ( _resultHeroUi != null )
		{
			_resultHeroUi.Uninit();
			_resultHeroUi = null;
		}

		if ( _cardFreeDiceUi != null )
		{
			_cardFreeDiceUi.Uninit();
			_cardFreeDiceUi = null;
		}

		if ( _cardSelectUi != null )
		{
			_cardSelectUi.Uninit();
			_cardSelectUi = null;
		}

		if ( _cinemaTrigger != null )
		{
			_cinemaTrigger.Uninit();
			_cinemaTrigger = null;
		}

		if ( _cinemaPlayer != null )
		{
			_cinemaPlayer.Uninit();
			_cinemaPlayer = null;
		}

		if(_pathShow01Go != null)
		{
			GameObject.Destroy(_pathShow01Go);
			_pathShow01Go = null;
		}

		if(_pathShow02Go != null)
		{
			GameObject.Destroy(_pathShow02Go);
			_pathShow02Go = null;
		}

		GameData._dungeonData.Clear();

		_diceControlList.Clear();

		Pj1._fxMgr.Clear( true );
		_isMapClear = false;

		Pj1._soundMgr.AllClearSound();
		GameData._dungeonData._cardDeck.Clear();

		//시간 설정.
		Util.SetDefaultPlayTimeScale( 1.0f );
		// Restores the 1.0 default in place of the 1.3 set by Init.
		Util.RestorePlayTimeScale();

		Pj1._chatMgr.Hide();
	}

	/// <summary>
	/// Scans the active children of Nodes whose names start with node_, and packs their bounds as x
	/// = min X, y = max X, z = min Y, w = max Y. For example, nodes at (1,2) and (4,-3) give
	/// (1,4,-3,2). The asserts fire if no node qualifies and the sentinels remain.
	/// </summary>
	public static Vector4 GetVisibleNodeXYMinMax()
	{
		Vector4 minMax = Vector4.zero;
		minMax.x = 10000.0f;
		minMax.y = -10000.0f;
		minMax.z = 10000.0f;
		minMax.w = -10000.0f;

		Transform NodesTrans = Pj1._mapGo.transform.Find( "Nodes" );
		for ( int i = 0; i < NodesTrans.childCount; ++i )
		{
			Transform trans = NodesTrans.GetChild( i );
			Vector3 nodePos;

			GameObject nodeObj = trans.gameObject;
			if ( nodeObj.activeInHierarchy == true &&
				nodeObj.name.StartsWith( "node_" ) == true )
			{
				nodePos = trans.position;
				minMax.x = Mathf.Min( minMax.x, nodePos.x );
				minMax.y = Mathf.Max( minMax.y, nodePos.x );
				minMax.z = Mathf.Min( minMax.z, nodePos.y );
				minMax.w = Mathf.Max( minMax.w, nodePos.y );
			}
		}

		Util.Assert( minMax.x != 10000.0f, string.Empty );
		Util.Assert( minMax.y != -10000.0f, string.Empty );
		Util.Assert( minMax.z != 10000.0f, string.Empty );
		Util.Assert( minMax.w != -10000.0f, string.Empty );

		return minMax;
    }

    public PathInfoData GetPathInfo( int pathId )
    {
        // Linear search of _pathInfoList. An unknown id asserts and returns null.
        foreach ( PathInfoData pi in _pathInfoList )
        {
            if ( pi._pathId == pathId )
            {
                return pi;
            }
        }

        Util.Assert( false, string.Empty );
        return null;
    }

    public DgNode GetNode( DgNode.NodeId nodeId )
    {
        bool bTrue = true;

        // Asserts that the uid exists; the Dictionary indexer throws KeyNotFoundException
        // otherwise.
        Util.Assert( _nodeTable.ContainsKey( nodeId.GetUid() ) == bTrue, string.Empty );
        return _nodeTable[nodeId.GetUid()];
    }

    /// <summary>
    /// Deactivates the current state, then activates the state registered for newStateType; Invalid
    /// leaves no current state. Switching to the type that is already current is asserted against.
    /// </summary>
    protected void SetDungeonState( DgState.Type newStateType )
    {
        bool bTrue = true;

        DgState.Type curStateType = DgState.Type.Invalid;
        if ( _curState != null )
        {
            curStateType = _curState.GetStateType();
            _curState.Deactivate();
        }

        if ( newStateType != DgState.Type.Invalid )
        {
            Util.Assert( newStateType != curStateType, string.Empty );
            Util.Assert ( _stateTable.ContainsKey( newStateType ) == bTrue, string.Empty );
            _curState = _stateTable[newStateType] as DgState;
            _curState.Activate();
        }
        else
        {
            _curState = null;
        }
    }
	/// <summary>
	/// Same switch as SetDungeonState, except the new state is only selected and Activate is not
	/// called on it here.
	/// </summary>
	public void SetEditDungeonState( DgState.Type newStateType )
	{
		bool bTrue = true;

		DgState.Type curStateType = DgState.Type.Invalid;
		if ( _curState != null )
		{
			curStateType = _curState.GetStateType();
			_curState.Deactivate();
		}

		if ( newStateType != DgState.Type.Invalid )
		{
			Util.Assert( newStateType != curStateType, string.Empty );
			Util.Assert ( _stateTable.ContainsKey( newStateType ) == bTrue, string.Empty );
			_curState = _stateTable[newStateType] as DgState;
		}
		else
		{
			_curState = null;
		}
	}

	public DgNode GetCurNode()
	{
		return _userMarkerData.GetCurNode();
	}

	public void SetCurNode( DgNode newNode )
	{
		_userMarkerData.SetCurNode( newNode );
	}

	public static GameObject GetNodeGo( DgNode.NodeId nodeId )
	{
		return GetNodeGo( nodeId._pathId, nodeId._nodeNo );
	}
	/// <summary>
	/// Finds the node object by the hierarchy path Nodes/node_{path}_{number}, with the number
	/// formatted by Util.GetTwoFiguresNoStr. Returns null if it is absent.
	/// </summary>
	public static GameObject GetNodeGo( int pathIdx, int nodeIdx )
	{
		Transform nodeTrans = 
			Pj1._mapGo.transform.Find(
			string.Format( "Nodes/node_{0}_{1}", pathIdx, Util.GetTwoFiguresNoStr( nodeIdx ) ) );
		if ( nodeTrans != null )
		{
			return nodeTrans.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Same lookup scheme under Paths/path_{path}_{end node}, returning null if absent.
	/// </summary>
	public GameObject GetPathGo( int pathIdx, int endNodeIdx )
	{
		Transform pathTrans = 
			Pj1._mapGo.transform.Find(
			string.Format( "Paths/path_{0}_{1}", pathIdx, Util.GetTwoFiguresNoStr( endNodeIdx ) ) );
		if ( pathTrans != null )
		{
			return pathTrans.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Returns true when the cinema's current commands include story_position. It also records the
	/// camera position at that moment, so UpdateCullingObject sees no movement until the camera
	/// leaves that spot.
	/// </summary>
	private bool CullOutCheck()
	{
		bool bCheck = false;
		if ( _cinemaPlayer != null )
		{
			if ( _cinemaPlayer._curCmdObjList.Count > 0 )
			{
				for ( int i = 0; i < _cinemaPlayer._curCmdObjList.Count; ++i )
				{
					CnCmd nn = _cinemaPlayer._curCmdObjList[i] as CnCmd;
					if ( nn.GetCmd() == "story_position" )
					{
						bCheck = true;
						_oldPos = _mapCamController.GetCamPos();
						break;
					}
				}
			}
		}

		return bCheck;
	}

	/// <summary>
	/// Deactivates the user marker on any frame where the cinema's current commands include
	/// marker_hide.
	/// </summary>
	private void FirstMarkerHide()
	{
		if ( _cinemaPlayer != null )
		{
			if ( _cinemaPlayer._curCmdObjList.Count > 0 )
			{
				for ( int i = 0; i < _cinemaPlayer._curCmdObjList.Count; ++i )
				{
					CnCmd nn = _cinemaPlayer._curCmdObjList[i] as CnCmd;
					if ( nn.GetCmd() == "marker_hide" )
					{
						_userMarkerData._marker.SetActive( false );
						break;
					}
				}
			}
		}
	}

	protected void UpdateCullingObject()
	{
		// Culls only when the camera has moved since the last pass, then stores the new position.
		if ( _mapCamController.GetCamPos() != _oldPos )
		{
			Vector3 cameraPos = new Vector3( _mapCamController.GetCamPos().x, _mapCamController.GetCamPos().y, 0.0f );

			foreach ( DgNode node in _nodeTable.Values )
			{
				GameObject tempNodeObj = node._typeObjGo;

				if ( tempNodeObj != null )
				{
					Vector3 goPos = new Vector3( tempNodeObj.transform.position.x, tempNodeObj.transform.position.y, 0.0f );

					// Distance is measured in the XY plane. A camera at (0,0) and a node at (1,2)
					// are about 2.24 apart, inside the 2.6 radius, so that node and its level
					// object are shown.
					float fDistance = Vector3.Distance( cameraPos, goPos );

					if ( fDistance <= _cullOffsetSize )
					{
						tempNodeObj.SetActive( true );
						if ( node._levelObj != null )
						{
							node._levelObj.SetActive( true );
						}
					}
					else
					{
						tempNodeObj.SetActive( false );
						if ( node._levelObj != null )
						{
							node._levelObj.SetActive( false );
						}
					}
				}
			}


			_oldPos = _mapCamController.GetCamPos();
		}
	}

	/// <summary>
	/// True only while NodeEvent is the current state and its node event type is NeBattle.
	/// </summary>
	public bool IsInBattle()
	{
		if ( _curState == null )
		{
			return false;
		}

		bool bCheck = false;
		if ( _curState.GetStateType() == DgState.Type.NodeEvent )
		{
			DgNodeEventState eventState = _curState as DgNodeEventState;
			if ( eventState._curNodeEvent.GetNodeEventType() == "NeBattle" )
			{
				bCheck = true;
			}
		}

		return bCheck;
	}
}
