/*
 * Daily-dungeon variant of Dungeon. Init only registers ProgressLoad with the loading window, and
 * that coroutine loads the weekly map, builds the UI and node graph from the server's map XML,
 * creates the cinema trigger and card action, and then calls base.Init. The board is two 24-node
 * paths, the second hidden and inactive, with four cross-linked node pairs that share a daily id,
 * so one XML entry configures both nodes of a pair. CreateEventState registers the five daily
 * states before the base class activates NodeEvent, and Update and LateUpdate wrap the base loop
 * with the cherry UI and extra checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Serialization;
// using DG;

public class DungeonDaily : Dungeon
{
	/// <summary>
	/// Created at the end of ProgressLoad, ticked by Update and released in Uninit.
	/// </summary>
	public DgDailyCherryAcuqireUi _dailyCherryAcuqireUi = null;

	public DungeonDaily()
	{

	}

	public override string GetDungeonTypeName()
	{
		return "daily";
	}

	/// <summary>
	/// Setup is deferred: the game manager is told to start loading, and the registered
	/// ProgressLoad does the actual work.
	/// </summary>
	public override void	Init()
	{
		Pj1._loadingWindow.RegisterLoadEnumeratorFunc( ProgressLoad );
		Pj1._gameMgr.gameObject.SendMessage( "StartLoading" );
	}

	private		System.Collections.IEnumerator	ProgressLoad()
	{
		// 데일리 던전 지정 (주차별)
		string mapId = GameData._dungeonData._mapInitXmlData.DocumentElement.SelectSingleNode( "./dailydungeon_start" ).Attributes["week"].Value;
		// The week attribute is prefixed with 10000 to form the map resource id, so week 3 gives
		// 100003. The int round trip throws if the week value is not numeric.
		string mapResId = "10000" + mapId;
		mapResId = Convert.ToInt32(mapResId).ToString();

		// Each yield lets a frame pass, so the loading gauge can show 0.3, 0.7, 0.8, 0.9 and 1.0
		// between steps.
		yield return null;

		// 맵스킨 리소스 로딩
		GameObject mapObject = _tileMapMgr.CreateMapObject( mapResId );
		Util.SetParentGameObject( mapObject );

		Pj1._mapGo = mapObject;
		Pj1._loadingWindow.SetGauge( 0.3f );
		yield return null;

		// The UI is created before InitDungeon because InitNodeMap reads the hidden path's alpha
		// through Pj1._dungeon._dungeonUi.
		_dungeonUi = new DungeonDailyUi();
		_dungeonUi.Init();

		InitDungeon(GameData._dungeonData._mapInitXmlData);

		Pj1._loadingWindow.SetGauge( 0.7f );
		yield return null;

		_cinemaTrigger = new CinemaTrigger();
		_cinemaTrigger.Init( mapResId );

		Pj1._loadingWindow.SetGauge( 0.8f );
		yield return null;
		_cardUseAction = new DgDailyCardUseAction();
		_cardUseAction.Init();

		Pj1._loadingWindow.SetGauge( 0.9f );
		yield return null;

		// base.Init comes after the node map, so node (0,0) exists and its CreateEventState call
		// can register the daily states.
		base.Init();

		_dungeonUi.UpdateBootyCount();

		//데일리 체리획득
		_dailyCherryAcuqireUi = new DgDailyCherryAcuqireUi();
		_dailyCherryAcuqireUi.Init();

		Pj1._loadingWindow.SetGauge( 1.0f );
	}

	public override void Uninit()
	{
		// Base teardown runs first; the card action and cherry UI are released here because base
		// Uninit does not touch them.
		base.Uninit();

		_cardUseAction.Uninit();
		_cardUseAction = null;
		_dailyCherryAcuqireUi.Uninit();
		_dailyCherryAcuqireUi = null;
	}

	private void InitDungeon(XmlDocument mapInitXmlDoc)
	{
		// 서버로부터 받은 mapInitXmlDoc로 던젼 초기화
		XmlNode root = mapInitXmlDoc.DocumentElement;
		// Asserts that the root element is res with type dailydungeon_start_output.
		Util.Assert( root != null && root.Name == "res" && (root.Attributes.GetNamedItem("type").Value == "dailydungeon_start_output"), string.Empty );

		InitNodeMap(root);	// 맵 초기

		XmlNode diceNode = root.SelectSingleNode("./dailydungeon_start/dice");
		string diceListStr = diceNode.InnerText;
		// The text of dailydungeon_start/dice is parsed into _diceNoList.
		Util.GetMarkerDiceList(diceListStr, _diceNoList);
	}

	/// <summary>
	/// Builds path 0 (active) and path 1 (hidden, inactive and faded), each with 24 nodes whose
	/// daily ids match the XML pos values, then applies the node types from the XML.
	/// </summary>
	private	void	InitNodeMap( XmlNode resNode )
	{
		int pathNodeMaxNum = 24;

		// 경로 주어짐
		PathInfoData newPath = new PathInfoData();
		newPath._pathId = 0;
		newPath._fromNodeNo = 0;
		newPath._fromPathId = 0;
		newPath._length = pathNodeMaxNum;
		_pathInfoList.Add( newPath );

		PathInfoData newPath2 = new PathInfoData();
		newPath2._pathId = 1;
		newPath2._fromNodeNo = 0;
		newPath2._fromPathId = 1;
		newPath2._length = pathNodeMaxNum;
		newPath2._isHidden = true;
		_pathInfoList.Add( newPath2 );

		// Cross-links by index: path 0 nodes 3, 6, 15 and 18 link to path 1 nodes 23, 8, 11 and
		// 20. path2LinkList holds the same pairs from the other side.
		int[] pathLinkList		= { -1, -1, -1, 23, -1, -1, 8, -1, -1, -1, -1, -1, -1, -1, -1, 11, -1, -1, 20, -1, -1, -1, -1, -1 };
		int linkIndex = 0;

		for ( int j = 0; j < pathNodeMaxNum; ++j )
		{
			// 노드 객체 생성
			DgNode newDgNode = new DgNode();

			// 새 nodeId 생성
			DgNode.NodeId nodeId = new DgNode.NodeId();
			nodeId._pathId = newPath._pathId;
			nodeId._nodeNo = j;

			// 데일리 타입변수 설정
			newDgNode._dailyDataId._dailyId = j + 1;
			// Path 0 daily ids run from 1 to 24, with node j getting j+1. Every node's final id is
			// 24.
			newDgNode._dailyDataId._finalId = pathNodeMaxNum;

			// 노드 id 설정
			newDgNode._myNodeIdList.Add( nodeId );

			// 노드 객체 링크 설정
			GameObject goGo = GetNodeGo( nodeId );
			newDgNode.SetLinkSprite( goGo );
			newDgNode.ChangeNodeActivate( true );

			// 맵 노드컨테이너에 추가
			_nodeTable.Add( nodeId.GetUid(), newDgNode );

			// 노드의 연결노드가 존재하면
			if ( pathLinkList[ linkIndex ] != -1 )
			{
				// 연결노드 id 설정
				DgNode.NodeId managerNodeId = new DgNode.NodeId( newPath2._pathId, pathLinkList[linkIndex] );
				newDgNode._myNodeIdList.Add( managerNodeId );
			}

			++linkIndex;
		}

		int[] path2LinkList		= {  -1, -1, -1, -1, -1, -1, -1, -1,  6, -1, -1, 15, -1, -1, -1, -1, -1, -1, -1, -1, 18, -1, -1,  3  };
		linkIndex = 0;

		// Path 1 must be built after path 0, because its linked nodes copy their partner's daily
		// id (node 1_8 takes node 0_6's id of 7). The other 20 nodes get fresh ids 25 to 44 in
		// order.
		int	pathDailyIdStartNum = pathNodeMaxNum + 1;

		for ( int j = 0; j < pathNodeMaxNum; ++j )
		{
			DgNode newDgNode = new DgNode();
			DgNode.NodeId nodeId = new DgNode.NodeId();
			nodeId._pathId = newPath2._pathId;
			nodeId._nodeNo = j;

			if ( path2LinkList[ linkIndex ] != -1 )
			{// 첫번째 경로와 연결되는 노드
				DgNode.NodeId managerNodeId = new DgNode.NodeId( newPath._pathId, path2LinkList[linkIndex] );

				newDgNode._dailyDataId._dailyId = _nodeTable[ managerNodeId.GetUid() ]._dailyDataId._dailyId;
			}
			else
			{// 아닌 노드
				// 데일리 타입변수 설정
				newDgNode._dailyDataId._dailyId = pathDailyIdStartNum;
				++pathDailyIdStartNum;
			}

			// 데일리 타입변수 설정
			newDgNode._dailyDataId._finalId = pathNodeMaxNum;

			// 노드 id 설정
			newDgNode._myNodeIdList.Add( nodeId );

			// 노드 객체 링크 설정
			GameObject goGo = GetNodeGo( nodeId );
			newDgNode.SetLinkSprite( goGo );
			newDgNode.ChangeNodeActivate( false );
			// Hidden-path nodes start inactive and use the alpha from the dungeon play data.
			newDgNode.ChangeNodeAlpha(Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathAlpha);

			// 맵 노드컨테이너에 추가
			_nodeTable.Add( nodeId.GetUid(), newDgNode );

			// 노드의 연결노드가 존재하면
			if ( path2LinkList[ linkIndex ] != -1 )
			{
				// 연결노드 id 설정
				DgNode.NodeId managerNodeId = new DgNode.NodeId( newPath._pathId, path2LinkList[linkIndex] );
				newDgNode._myNodeIdList.Add( managerNodeId );
			}

			++linkIndex;
		}

		XmlNodeList nodeList = resNode.SelectNodes("./dailydungeon_start/nodes/node");

		// <node pos="0" type="battle" level="2"/>
		foreach ( XmlNode node in nodeList )
		{
			ArrayList selNodes = new ArrayList();
			// 설정된 경로 번호
			int tposDailyId = Convert.ToInt32(node.Attributes["pos"].Value);

			// 경로 번호와 같은 데일리 캐릭터가 있는 노드 세팅
			foreach ( KeyValuePair<int, DgNode> data in _nodeTable )
			{
				// Collects every node that shares the pos daily id, so pos 7 selects both 0_6 and
				// 1_8.
				if ( data.Value._dailyDataId._dailyId == tposDailyId )
				{
					selNodes.Add( data.Value );
				}
			}
			
			string tType = node.Attributes["type"].Value;
			// SetNodeType's second argument is false for the first matched node in _nodeTable's
			// enumeration and true for any later match. The normal and unknown types leave nodes
			// unchanged.
			bool IsDaily = false;

			// 설정된 경로 번호의 노드에 몬스터 설정함.
			foreach ( DgNode cnode in selNodes )
			{
				// node의 type
				// "normal", "cherry", "battle"
				switch ( tType )
				{
				case "normal":
					break;
				case "cherry":
					string cherryValue = node.Attributes["cherry"].Value;
					// Cherry entries need the cherry and count attributes, and battle entries need
					// level. A missing attribute makes the .Value access throw
					// NullReferenceException.
					int cherryValueInt = Convert.ToInt32(node.Attributes["count"].Value);
					cnode._prizeData.SetCherry(cherryValue, cherryValueInt);
					cnode.SetNodeType( DgNode.Type.Cherry, IsDaily );
					IsDaily = true;
					break;
				case "battle":
					int level = Convert.ToInt32(node.Attributes["level"].Value);
					cnode._monsterNodeData._level = level;
					cnode._monsterNodeData._isDaily = true;
					cnode.SetNodeType( DgNode.Type.Monster, IsDaily );
					IsDaily = true;
					break;
				default:
					break;
				}
			}

			selNodes.Clear();
		}
	}

	public override void CreateEventState()
	{
		// Expects an empty table and registers each state once under its own type. The base call
		// then activates NodeEvent.
		Util.Assert( _stateTable.Count == 0, string.Empty );

		DgState diceCastWaiting = new DgDiceCastWaitingState();
		diceCastWaiting.Init();
		Util.Assert( _stateTable.ContainsKey( diceCastWaiting.GetStateType() ) == false, string.Empty );
		_stateTable.Add( diceCastWaiting.GetStateType(), diceCastWaiting );

		DgState diceRolling = new DgDiceRollingState();
		diceRolling.Init();
		Util.Assert( _stateTable.ContainsKey( diceRolling.GetStateType() ) == false, string.Empty );
		_stateTable.Add( diceRolling.GetStateType(), diceRolling );

		DgState markerTurn = new DgMarkerMovingState();
		markerTurn.Init();
		Util.Assert( _stateTable.ContainsKey( markerTurn.GetStateType() ) == false, string.Empty );
		_stateTable.Add( markerTurn.GetStateType(), markerTurn );

		DgState nodeEvent = new DgDailyNodeEventState();
		nodeEvent.Init();
		Util.Assert( _stateTable.ContainsKey( nodeEvent.GetStateType() ) == false, string.Empty );
		_stateTable.Add( nodeEvent.GetStateType(), nodeEvent );

		DgState endState = new DgDailyEndState();
		endState.Init();
		Util.Assert( _stateTable.ContainsKey( endState.GetStateType() ) == false, string.Empty );
		_stateTable.Add( endState.GetStateType(), endState );

		base.CreateEventState();
	}

	public override void
	Update()
	{
		// Repeats the pause and loading checks so the cherry UI is not updated on frames where
		// base.Update would return early.
		if ( _isPause )
		{
			return;
		}

		if ( Pj1._loadingWindow.IsActive() )
		{
			return;
		}

		_dailyCherryAcuqireUi.Update();
		
		base.Update();
	}

	public override void LateUpdate()
	{
		// Returns early while loading; base.LateUpdate then applies its own pause and loading
		// checks.
		if ( Pj1._loadingWindow.IsActive() )
		{
			return;
		}

		base.LateUpdate();
	}
}
