/*
 * Builds and runs a "normal" dungeon from the server's map-initialize XML in
 * GameData._dungeonData. Init either plays an opening cinema and hands control to Update's
 * tutorial step machine, or at once registers ProgressLoad with the loading window; both paths end
 * by registering ProgressLoad. ProgressLoad creates the map object and stores it in Pj1._mapGo,
 * then InitDungeon turns the XML into shared path nodes, chest rewards, a dice list and an
 * optional thief event. Uninit and UninitEvent release what loading and InitEvent created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using NodeId = DgNode.NodeId;

/// <summary>
/// Dungeon variant whose type name is "normal"; it reads paths, nodes, chests and a thief event
/// from XML and adds a first-play tutorial demo before loading.
/// </summary>
public class DungeonNormal : Dungeon
{
	UnityEngine.GameObject _main;
	UnityEngine.GameObject _mainUI;

	UnityEngine.GameObject _firstDemoCinema;		//!< チュートリアル用
	UnityEngine.Transform _firstDemoCinemaSkip;		//!< チュートリアルのスキップボタン
	Event_FirstBattleDemo _firstDemoScript;			//!< チュートリアル用のスクリプト
	/// <summary>
	/// -1 means no tutorial sequence is running; otherwise it holds a FirstDemoStep cast to int,
	/// and Update checks it every frame.
	/// </summary>
	int _firstStartStep = -1;						//!< チュートリアル用のシーケンス

	/// <summary>
	/// Steps run in declaration order, one or more frames each; Start and WaitEnd can also jump
	/// straight to Release when the demo can't be loaded or created.
	/// </summary>
	enum FirstDemoStep
	{
		Start,
		WaitEnd,
		Release,
		Finish,
	}

#region thief_event
	/// <summary>
	/// Stays null unless the XML has a thief_event element; InitEvent sets it and UninitEvent
	/// clears it.
	/// </summary>
	ThiefEventData _thiefEventData = null;

	public override ThiefEventData GetThiefEvent()
	{
		return _thiefEventData;
	}
#endregion //thief_event

	/**
	 * to String.
	 */
	public override string GetDungeonTypeName()
	{
		return "normal";
	}

	public DungeonNormal()
	{
	}

	//! 初期化
	public override void Init()
	{
		// ここからローディング画面に行く前にムービーを挟んでおく
		// BGMの事前ロードが間に合わないので
		if( MapUtil.lastClearMapId == "0" )
		{
			// Taken when the last cleared map id is "0": sounds and fades are cleared, the loading
			// window is hidden and cinema "001" starts, and loading waits until Update has run the
			// tutorial steps.
			Util.FadeCancle();
			Pj1._soundMgr.AllClearSound();
			Pj1._loadingWindow.SetVisivle(false);				// 一度見えない状態にしてから.
			Pj1._fullCinemaMgr.Start( "001" );				// 今はDBから吸ってないので、確定値
			_firstStartStep = (int)FirstDemoStep.Start;	// Update遅延
		}
		else
		{
			// ProgressLoad is handed over as an enumerator, so the loading window drives it;
			// "StartLoading" is sent by name through SendMessage to the game manager's object.
			Pj1._loadingWindow.RegisterLoadEnumeratorFunc(ProgressLoad);
			Pj1._gameMgr.gameObject.SendMessage("StartLoading");
		}
	}

	/**
	 * Loading ProgressBar & asynchronous loader.
	 */
	IEnumerator ProgressLoad()
	{
		// Loader coroutine: each step moves the loading gauge (0.3, 0.7, 0.8, 0.9, 1) and then
		// yields one frame so the gauge can be drawn.
		_mapId = GameData._dungeonData._mapInitXmlData.DocumentElement.SelectSingleNode("./map").Attributes["id"].Value;

		// ################ debug ################
		{
			string reportStr = string.Format("DungeonNormal Start {0}", _mapId);
			Protocol.ClientStepReport.ReportClientStep( reportStr, 0 );
		}
		// ################ debug ################

		// load map
		string mapResId = _mapId.Substring( 0, _mapId.Length - 1 ) + "0";
		// mapResId, built just above, replaces the last character of the map id with "0": for
		// example "1013" becomes "1010", so ids that differ only in that final character load the
		// same map resource.
		yield return null;	// 1F wait.

		// Mapの生成
		GameObject mapObject = _tileMapMgr.CreateMapObject( mapResId );
		// ColliderをCanvasの子供にしてしまうと反応してくれないのでSceneの子供にしておく
		Util.SetParentGameObject( mapObject );
		// Must be set before InitDungeon, because InitNodeMap finds the "Nodes" and "Paths"
		// children under this object.
		Pj1._mapGo = mapObject;
		Pj1._loadingWindow.SetGauge( 0.3f );
		yield return null;	// 1F wait.

		InitDungeon( GameData._dungeonData._mapInitXmlData );
		Pj1._loadingWindow.SetGauge( 0.7f );
		yield return null;	// 1F wait.

		_cinemaTrigger = new CinemaTrigger();
		_cinemaTrigger.Init(mapResId);
		_cinemaPlayer = new CinemaPlayer();
		_cinemaPlayer.Init();
		Pj1._loadingWindow.SetGauge( 0.8f );
		yield return null;	// 1F wait.

		_cardUseAction = new DgCardUseAction();
		_cardUseAction.Init();
		_dungeonUi = new DungeonNormalUi();
		_dungeonUi.Init();
		Pj1._loadingWindow.SetGauge( 0.9f );
		yield return null;	// 1F wait.

		// These calls and base.Init run only after the map, node table, cinema objects, card
		// action and UI exist; the pause menu, the booty count update and the cash shop follow
		// base.Init.
		HeroGuageClean();
		DiceDungeonCreateData();

		// create
		base.Init();

		// PauseMenu
		_pauseMenuUi = new DgPauseMenuUi();
		_pauseMenuUi.Init();

		// update bootyCount.
		_dungeonUi.UpdateBootyCount();


		_popupCashShop = new PopupCashShop();
		_popupCashShop.Init();

		Pj1._loadingWindow.SetGauge( 1f );		// LoadingWindowのステートによって必要
		yield return null; // 1F wait.

		// やることが終わったので徐々に見せる
		Util.FadeIn( 1, 0.5f, 0f );

		// After the fade-in starts, the map id is saved as the last played map; Convert.ToInt32
		// throws FormatException if the id isn't numeric.
		OptionConfig.SetLastPlayMap(Convert.ToInt32(_mapId));
	}

	/** @see Dungeon.Uninit */
	public override void Uninit()
	{
		// Base teardown runs first, then the card action and cash shop are each released and
		// nulled, so a repeated call skips them; UninitEvent then drops any thief event.
		base.Uninit();

		// _cardUseAction
		if( _cardUseAction != null )
		{
			_cardUseAction.Uninit();
			_cardUseAction = null;
		}

		//_popupCashShop
		if( _popupCashShop != null )
		{
			_popupCashShop.Uninit();
			_popupCashShop = null;
		}

		UninitEvent();
	}

	/// <summary>
	/// Checks that the root is &lt;res type="map_initialize_output"&gt; with type text "normal" and
	/// that episode, chapter and level match GameData._dungeonData, then builds nodes, dice, events
	/// and the clear config in that order.
	/// </summary>
	void InitDungeon(XmlDocument mapInitXmlDoc)
	{
		// -------- check and get res. --------
		XmlNode resNode = mapInitXmlDoc.DocumentElement;
		Util.Assert(resNode != null && resNode.Name == "res" && resNode.Attributes.GetNamedItem("type").Value == "map_initialize_output");

		string resType = resNode["type"].FirstChild.Value;
		Util.Assert(resType == "normal");

		// XMLで受け取るデータがDB上のものと一致するか確認
		XmlNode mapNode = resNode["map"];
		string mapId = mapNode.Attributes["id"].Value;
		uint epId = Convert.ToUInt32(mapNode.Attributes["episode"].Value);
		uint chId = Convert.ToUInt32(mapNode.Attributes["chapter"].Value);
		int level = Convert.ToInt32(mapNode.Attributes["level"].Value);

		Util.Assert(epId == GameData._dungeonData._epId);
		Util.Assert(chId == GameData._dungeonData._chId);
		Util.Assert(level == GameData._dungeonData._level);

		// node_map
		InitNodeMap( resNode );

		// dice
		XmlElement diceRes = resNode["dice"];
		string diceStr = diceRes.FirstChild.Value;
		// Fills _diceNoList from the text of the dice element.
		Util.GetMarkerDiceList( diceStr, _diceNoList );

		// event.
		InitEvent( resNode );

		// map_clear_config
		XmlNode mapClearConfigRes = resNode["map_clear_config"];
		// A missing map_clear_config only logs an error; when present, prize_add's gold attribute
		// is stored as the extra clear gold.
		if( mapClearConfigRes != null )
		{
			// プレゼント(SNS連動)が有る
			if( mapClearConfigRes["prize_add"] != null )
			{
				GameData._dungeonData._mapClearPrizeAddGold = System.Convert.ToInt32( mapClearConfigRes["prize_add"].Attributes["gold"].Value );
			}
		}
		else
		{
			Debug.LogError( "map_clear NodeEvent is null." );
		}
	}

	// ---- for dungeon generation. ----
	void InitNodeMap(XmlNode resNode)
	{
		// Reads paths, sets node types, loads chest rewards, marks node 0:0 as Initial, then hides
		// every node_ and path_ object and shows only those on paths not marked hidden.
		bool trueFlag = true;

		// -------- for dungeon generation. --------
		XmlNode nodeMapRes = resNode["node_map"];
		// Paths are read by consecutive id from 0 until the first id with no element, so ids 0, 1,
		// 3 would add only paths 0 and 1.
		for( int i = 0; ; ++i )
		{
			string pathXPath = string.Format( "./path[@id='{0}']", i );
			XmlNode pathRes = nodeMapRes.SelectSingleNode( pathXPath );
			if( pathRes != null )
			{
				PathInfoData pathInfo = new PathInfoData();

				pathInfo._pathId = i;
				if( i != 0 )
				{
					// "from" is "path:node"; for example "2:5" makes this path's first node the
					// same DgNode as node 5 of path 2 (see AddPath).
					string[] fromStr = pathRes.Attributes["from"].Value.Split( ':' );
					pathInfo._fromPathId = Convert.ToInt32( fromStr[0] );
					pathInfo._fromNodeNo = Convert.ToInt32( fromStr[1] );
				}
				else
				{
					// Path 0 must start at "0:0" and its from fields are left as constructed; it
					// may not have "to" or "hidden" attributes either.
					Util.Assert( pathRes.Attributes["from"].Value == "0:0" );
				}
				pathInfo._length = Convert.ToInt32( pathRes.Attributes["length"].Value );
				if( pathRes.Attributes["to"] != null )
				{
					Util.Assert( i != 0 );
					string[] toStr = pathRes.Attributes["to"].Value.Split( ':' );
					pathInfo._toPathId = Convert.ToInt32( toStr[0] );
					pathInfo._toNodeNo = Convert.ToInt32( toStr[1] );
				}

				if( pathRes.Attributes["hidden"] != null )
				{
					Util.Assert( i != 0 );
					// Only the exact text "true" hides a path; any other value leaves it visible.
					if( pathRes.Attributes["hidden"].Value == "true" )
					{
						pathInfo._isHidden = true;
					}
				}

				// ---- 
				AddPath( pathInfo );
			}
			else
			{
				break;
			}
		}

		// -------- set node data. --------
		XmlNodeList nodeResList = resNode.SelectNodes("./nodes/node");
		foreach( XmlNode nodeRes in nodeResList )
		{
			// Each pos names a node that AddPath has already put into _nodeTable under its uid.
			NodeId nodeId = new NodeId( nodeRes.Attributes["pos"].Value );
			Util.Assert( _nodeTable.ContainsKey( nodeId.GetUid() ) == trueFlag );
			DgNode node = _nodeTable[nodeId.GetUid()];

			string nodeType = nodeRes.Attributes["type"].Value;
			// Each type string sets the node type, and some also store prize data from extra
			// attributes: special_chest an item code, cherry a name and count, exp a value in
			// _expData, heropic a hero code.
			switch( nodeType )
			{
				case "chest":
					node.SetNodeType( DgNode.Type.Chest );
					break;
				case "special_chest":
				{
					uint itemCode = Convert.ToUInt32( nodeRes.Attributes["item_code"].Value );
					node._prizeData.SetItem( itemCode );
				}
				
					node.SetNodeType( DgNode.Type.Special_Chest );
					break;
				case "cherry":
					
				{
					string cherryName = nodeRes.Attributes["cherry"].Value;
					int cherryCount = Convert.ToInt32( nodeRes.Attributes["count"].Value );

					node._prizeData.SetCherry( cherryName, cherryCount );
				}

					node.SetNodeType( DgNode.Type.Cherry );
					break;
				case "cheer":
					node.SetNodeType( DgNode.Type.Cheer );
					break;
				case "exp":
				{
					uint itemCode = Convert.ToUInt32( nodeRes.Attributes["exp"].Value );
					node._expData = itemCode;
				}
					node.SetNodeType( DgNode.Type.Exp );
					break;
				case "card":
				{
					uint itemCode = Convert.ToUInt32( nodeRes.Attributes["card_code"].Value );
				}
					node.SetNodeType( DgNode.Type.Card );
					break;
				case "heropic":
				{
					uint heroId = Convert.ToUInt32(nodeRes.Attributes["hero_code"].Value);
					node._prizeData.SetHeroPic(heroId);
				}
					node.SetNodeType(DgNode.Type.HeroPic);
					break;
				case "cure":
					node.SetNodeType( DgNode.Type.Cure);
					break;
				case "revive":
					node.SetNodeType( DgNode.Type.Revive);
					break;
				case "battle":
					// 包囲用処理
					if (nodeRes.Attributes ["seige"] != null && nodeRes.Attributes ["seige"].Value == "1")
					{
						node._monsterNodeData._isSeige = true;
					}

					node.SetNodeType(DgNode.Type.Monster);
					break;
				// A boss is a Monster node with _isBoss set, so battle and boss differ only by
				// that flag.
				case "boss":
					// 包囲用処理
					if (nodeRes.Attributes ["seige"] != null && nodeRes.Attributes ["seige"].Value == "1")
					{
						node._monsterNodeData._isSeige = true;
					}
					node._monsterNodeData._isBoss = true;

					node.SetNodeType( DgNode.Type.Monster );
					break;
				default:
					// An unknown type string leaves the node Invalid and fails the assert.
					node.SetNodeType( DgNode.Type.Invalid );
					Util.Assert( false );
					break;
			}
		}

		XmlNodeList chestResList = resNode.SelectNodes( "./chest_prizes/prize" );
		foreach( XmlNode chestRes in chestResList )
		{
			// Prizes without a level attribute are skipped; item_code and silver are each
			// optional, so one reward may carry both, either or neither.
			if( chestRes.Attributes["level"] != null )
			{
				int level = Convert.ToInt32( chestRes.Attributes["level"].Value );
				DgChestReward chestReward = new DgChestReward();
				if( chestRes.Attributes["item_code"] != null )
				{
					chestReward._itemCode = Convert.ToUInt32( chestRes.Attributes["item_code"].Value );
				}
				if( chestRes.Attributes["silver"] != null )
				{
					chestReward._silver = Convert.ToInt32( chestRes.Attributes["silver"].Value );
				}

				_chestRewardTable.Add( level, chestReward );
			}
		}

		// ---- initial node ----
		NodeId initialNodeId = new NodeId( 0, 0 );
		// Node 0:0 must exist and must not have been typed by the nodes list, since it is turned
		// into the Initial node here.
		Util.Assert( _nodeTable.ContainsKey( initialNodeId.GetUid() ) == trueFlag );
		DgNode initialNode = _nodeTable[initialNodeId.GetUid()];
		Util.Assert( initialNode.GetNodeType() == DgNode.Type.Invalid );
		initialNode.SetNodeType( DgNode.Type.Initial );


		// -------- initialize node map object. --------
		Transform nodesTransform = Pj1._mapGo.transform.Find("Nodes");
		// Only children whose names start with "node_" are hidden; other children keep their
		// active state.
		for( int i = 0; i < nodesTransform.childCount; ++i )
		{
			GameObject child = nodesTransform.GetChild( i ).gameObject;
			if( child.name.StartsWith( "node_" ) )
			{
				child.SetActive( false );
			}
		}

		// ---- initial all path. (all inactive) ----
		Transform pathsTransform = Pj1._mapGo.transform.Find("Paths");
		for( int i = 0; i < pathsTransform.childCount; ++i )
		{
			GameObject child = pathsTransform.GetChild( i ).gameObject;
			if( child.name.StartsWith( "path_" ) )
			{
				child.SetActive( false );
			}
		}

		// ---- initial path. ----
		foreach( PathInfoData pathInfo in _pathInfoList )
		{
			// Visibility comes from the path's hidden flag; a node with no scene object is allowed
			// only off path 0, and path objects are looked up through Pj1._dungeon.
			bool visible = !pathInfo._isHidden;
			for( int i = 0; i < pathInfo._length; ++i )
			{
				// node status
				GameObject nodeGo = GetNodeGo( pathInfo._pathId, i );
				if( nodeGo != null )
				{
					NodeId nodeId;
					nodeId._pathId = pathInfo._pathId;
					nodeId._nodeNo = i;
					DgNode node = GetNode( nodeId );
					node.SetVisible( visible );
				}
				else
				{
					Util.Assert( pathInfo._pathId != 0 );
				}

				// path status
				GameObject pathGo = Pj1._dungeon.GetPathGo( pathInfo._pathId, i );
				if( pathGo != null )
				{
					pathGo.SetActive( visible );
				}
			}
		}
	}

	/// <summary>
	/// Three cases: the first node of a path with a from link reuses the existing node at that
	/// point, the last node of a path with a to link reuses the node at the to point, and every
	/// other node is a new DgNode.
	/// </summary>
	void AddPath( PathInfoData pathInfo )
	{
		Util.Assert( pathInfo._pathId == _pathInfoList.ToArray().Length );
		_pathInfoList.Add( pathInfo );

		// For a single-node path, lastNodeNo is 0, so a from link takes precedence over a to link.
		int lastNodeNo = pathInfo._length - 1;

		for( int nodeNo = 0; nodeNo < pathInfo._length; ++nodeNo )
		{
			if( nodeNo == 0 && pathInfo._fromPathId != -1 )
			{
				// Example: path 1 of length 4 from 0:2 to 0:6 maps 1:0 to node 0:2, makes new
				// nodes at 1:1 and 1:2, and maps 1:3 to node 0:6.
				DgNode node = GetNode( new NodeId( pathInfo._fromPathId, pathInfo._fromNodeNo ) );
				NodeId nodeId = new NodeId( pathInfo._pathId, nodeNo );

				GameObject nodeGo = GetNodeGo( nodeId );
				node.SetLinkSprite(nodeGo);
				if( pathInfo._pathId != 0 )
				{
					node.ChangeNodeActivate( false );
				}
				// A shared node gains a second NodeId in _myNodeIdList and a second uid key in
				// _nodeTable, so both ids resolve to the same object.
				node._myNodeIdList.Add( nodeId );
				_nodeTable.Add( nodeId.GetUid(), node );
			}
			else if( nodeNo == lastNodeNo && pathInfo._toPathId != -1 )
			{
				DgNode node = GetNode( new NodeId( pathInfo._toPathId, pathInfo._toNodeNo ) );
				NodeId nodeId = new NodeId( pathInfo._pathId, nodeNo );

				GameObject nodeGo = GetNodeGo( nodeId );
				node.SetLinkSprite( nodeGo );
				if( pathInfo._pathId != 0 )
				{
					node.ChangeNodeActivate( false );
				}
				node._myNodeIdList.Add( nodeId );
				_nodeTable.Add( nodeId.GetUid(), node );
			}
			else
			{
				DgNode node = new DgNode();
				NodeId nodeId = new NodeId();

				nodeId._pathId = pathInfo._pathId;
				nodeId._nodeNo = nodeNo;
				GameObject nodeGo = GetNodeGo( nodeId );
				node.SetLinkSprite( nodeGo );
				// Nodes off path 0 start deactivated.
				if( pathInfo._pathId != 0 )
				{
					node.ChangeNodeActivate( false );
				}
				node._myNodeIdList.Add( nodeId );
				_nodeTable.Add( nodeId.GetUid(), node );
			}
		}
	}

	public override void CreateEventState()
	{
		// Must run on an empty table; the five states below are each initialised and keyed by
		// their own state type, and a duplicate type fails the assert.
		Util.Assert( _stateTable.Count == 0 );

		DgState dgState;
		dgState = new DgDiceCastWaitingState();
		dgState.Init();
		Util.Assert( _stateTable.ContainsKey(dgState.GetStateType()) == false );
		_stateTable.Add( dgState.GetStateType(), dgState);

		dgState = new DgDiceRollingState();
		dgState.Init();
		Util.Assert( _stateTable.ContainsKey(dgState.GetStateType()) == false );
		_stateTable.Add( dgState.GetStateType(), dgState );

		dgState = new DgMarkerMovingState();
		dgState.Init();
		Util.Assert( _stateTable.ContainsKey(dgState.GetStateType()) == false );
		_stateTable.Add( dgState.GetStateType(), dgState );

		dgState = new DgNodeEventState();
		dgState.Init();
		Util.Assert( _stateTable.ContainsKey(dgState.GetStateType()) == false );
		_stateTable.Add( dgState.GetStateType(), dgState );

		dgState = new DgMapClearState();
		dgState.Init();
		Util.Assert( _stateTable.ContainsKey(dgState.GetStateType()) == false );
		_stateTable.Add( dgState.GetStateType(), dgState );
		
		// The base call runs only after these five states have been added.
		base.CreateEventState();
	}

	// ---- for event. ----
	void InitEvent( XmlNode resNode )
	{
		// thief_event
		if( resNode["thief_event"] != null )
		{
			// Runs only when a thief_event element exists; the asserts require that no event type
			// or thief data is set yet, so a second call needs UninitEvent in between.
			XmlNode thiefRes = resNode.SelectSingleNode( "./thief_event/thief" );

			Util.Assert( _eventType == EventType.Invalid );
			_eventType = EventType.Thief;

			// thief_event
			Util.Assert( _thiefEventData == null );
			_thiefEventData = new ThiefEventData();
			_thiefEventData._grade = thiefRes.Attributes["grade"].Value;
			_thiefEventData._hp = Convert.ToInt32( thiefRes.Attributes["hp"].Value );
			_thiefEventData._hpMax = Convert.ToInt32( thiefRes.Attributes["hp_max"].Value );
			_thiefEventData._appearTurn = Convert.ToInt32( thiefRes.Attributes["turn"].Value );
			// "node" is "path:node", split the same way as the path links.
			string[] appearNodeStr = thiefRes.Attributes["node"].Value.Split(':');
			_thiefEventData._appearNodeId._pathId = Convert.ToInt32( appearNodeStr[0] );
			_thiefEventData._appearNodeId._nodeNo = Convert.ToInt32( appearNodeStr[1] );
			// get dice target num.
			string appearDiceAttr = thiefRes.Attributes["dice"].Value;
			// Each character of the dice attribute is one die value, so "364" gives [3, 6, 4]; a
			// non-digit character makes Convert.ToInt32 throw.
			for( int i = 0; i < appearDiceAttr.Length; ++i )
			{
				string diceStr = appearDiceAttr[i].ToString();
				int diceNo = Convert.ToInt32( diceStr );
				_thiefEventData._diceNoList.Add( diceNo );		// XMLからくる値は配列順になっている
			}
			_thiefEventData._curDiceNoIdx = 0;

			// thief_marker
			string resPath = "Marker/Marker_Golin1";
			// Grades "a", "b" and "c" choose Marker_Golin1, 2 and 3; any other grade fails the
			// assert and keeps the Golin1 default.
			switch( _thiefEventData._grade )
			{
				case "a":
					resPath = "Marker/Marker_Golin1";
					break;
				case "b":
					resPath = "Marker/Marker_Golin2";
					break;
				case "c":
					resPath = "Marker/Marker_Golin3";
					break;
				default:
					Util.Assert( false );
					break;
			}
			_thiefEventData._thiefMarkerData._marker = Util.CreateGameObject( ResourcesBundle.Load( resPath ) );
			// The marker is created hidden.
			_thiefEventData._thiefMarkerData._marker.SetActive( false );

			// prizes
			XmlNode prizesNode = resNode.SelectSingleNode( "./thief_event/prizes" );
			// Each prize needs a level; item_code is read in preference to silver, so when both
			// are present only item_code is kept, and when neither is present the assert fails.
			for( int i = 0; i < prizesNode.ChildNodes.Count; i++ )
			{
				XmlNode prizeNode = prizesNode.ChildNodes[i];
				int level = Convert.ToInt32( prizeNode.Attributes.GetNamedItem( "level" ).Value );
				Prize prize = new Prize();
				if( prizeNode.Attributes.GetNamedItem("item_code") != null )
				{
					prize._itemCode = Convert.ToUInt32(prizeNode.Attributes.GetNamedItem("item_code").Value);
				}
				else if( prizeNode.Attributes.GetNamedItem("silver") != null )
				{
					prize._silver = Convert.ToInt32(prizeNode.Attributes.GetNamedItem("silver").Value);
				}
				else
				{
					Util.Assert( false );
				}

				_thiefEventData._prizes.Add( level, prize );
			}
		}
	}

	/// <summary>
	/// Can be called when no thief event exists: it resets the event type, then clears the data,
	/// destroys the marker object and drops both references.
	/// </summary>
	void UninitEvent()
	{
		// _eventType
		_eventType = EventType.Invalid;

		// _thiefEventData
		if( _thiefEventData != null )
		{
			_thiefEventData.Clear();

			// thief_marker
			if( _thiefEventData._thiefMarkerData != null )
			{
				if( _thiefEventData._thiefMarkerData._marker != null )
				{
					GameObject.Destroy( _thiefEventData._thiefMarkerData._marker );
				}
				_thiefEventData._thiefMarkerData._marker = null;
			}

			_thiefEventData = null;

		}
	}

	/**
	 * 更新処理.
	 */
	public override void Update()
	{
		// チュートリアル開始前の様子見用
		if( _firstStartStep != -1 )
		{
			// Each step is handled once per frame; Start and WaitEnd fall through to base.Update,
			// while Release and Finish return before it.
			switch((FirstDemoStep)_firstStartStep)
			{
				// 開始処理
				case FirstDemoStep.Start:
					{
						// Waits until the opening full cinema has stopped, then hides the Main and
						// UI Root (2D) objects while the demo prefab plays.
						if( ( Pj1._fullCinemaMgr.IsActive() == false ) )
						{
							Pj1._loadingWindow.SetVisivle( true );

							_main = Util.GetRoot().transform.Find( "Main" ).gameObject;
							_mainUI = Util.GetRoot().transform.Find( "UI Root (2D)" ).gameObject;
							_main.SetActive( false );
							_mainUI.SetActive( false );

							Pj1._soundMgr.AllClearSound();

							GameObject cinemaObj = null;
							// A load exception or a failed instantiation skips to Release, so
							// Finish still reactivates the hidden main objects and starts loading.
							try
							{
								cinemaObj = ResourcesBundle.Load("FullCinema/Event_FirstBattleDemo", typeof(GameObject)) as GameObject;
							}catch
							{
								_firstStartStep = (int)FirstDemoStep.Release;
								return;
							}
							_firstDemoCinema = Util.CreateGameObject( cinemaObj, null, true );
							if( _firstDemoCinema == null )
							{
								_firstStartStep = (int)FirstDemoStep.Release;
								return;
							}
							// _gameMgr->MalOthographicSize
							Camera[] camList = _firstDemoCinema.GetComponentsInChildren<Camera>( true );
							for( int i = 0; i < camList.Length; ++i )
							{
								// Each demo camera's size is scaled by the game manager's factor;
								// for example a base size of 5 with a factor of 1.2 becomes 6.
								float baseSize = camList[i].orthographicSize;
								camList[i].orthographicSize = Pj1._gameMgr._cameraOthographicSize * baseSize;
							}
							Transform mainObj = _firstDemoCinema.transform;
							mainObj.parent = Pj1._gameMgr.gameObject.transform.parent;			// Luckyを直下
							mainObj.localPosition = Vector3.zero;
							mainObj.localScale = Vector3.one;

							_firstDemoScript = _firstDemoCinema.GetComponent<Event_FirstBattleDemo>();
							_firstDemoScript._speechString.Clear();
							_firstDemoScript._userName = GameData._userData._userSid;	// ユーザーネーム

							Table table = new Table();
							string dbPath = TableData.GetLangaugeDbPath("db_firstbattle");
							BinaryDBParser.BinaryKeyDBParser( "db_firstbattle", dbPath, table );

							foreach( KeyValuePair<string, List<string> > cols in table._rows)
							{
								// Each row key becomes the speech id; column 1 is looked up as a
								// hero name in db_text_hero_name, and column 2 is passed as it
								// stands.
								_firstDemoScript._speechString.Add( Convert.ToInt32(cols.Key), new Event_FirstBattleDemo.SpeechString(TableData.GetStr( "db_text_hero_name", cols.Value[1] ,"text"), cols.Value[2] ));
							}

							_firstDemoScript.ReflashSpeechData();
							_firstDemoCinemaSkip = _firstDemoCinema.transform.FindChild("Root/UI Root (2D)/Pages/UI_Marker_Gargoyle_speech/Anchor/Bn_StorySkip" );
							UiUtil.SetUiLayer( _firstDemoCinemaSkip, 25 );
							_firstDemoCinema.SetActive( true );

							_firstStartStep = (int)FirstDemoStep.WaitEnd;
						}
					}
					break;

				// 終了待ち
				case FirstDemoStep.WaitEnd:
					{
						if( (_firstDemoCinema != null)  && (_firstDemoScript != null) )
						{
							if( _firstDemoCinemaSkip != null )
							{
								// The skip button is put on layer 25 when it is created and again
								// every frame while waiting.
								UiUtil.SetUiLayer( _firstDemoCinemaSkip, 25 );
							}

							// サウンド周りのアップデート
							Pj1._soundMgr.Update();

							// When the demo script reports its end, the demo is destroyed, unused
							// assets are unloaded, a garbage collection is forced and the next
							// frame runs Release.
							if( _firstDemoScript._isEnd == true )
							{
								GameObject.Destroy( _firstDemoCinema );
								_firstDemoCinema	= null;
								_firstDemoScript	= null;

								ResourcesBundle.UnloadUnusedAssets();
								System.GC.Collect();

								_firstStartStep = (int)FirstDemoStep.Release;
								return;
							}
						}
					}
					break;

				// リソース解放
				case FirstDemoStep.Release:
					{
						// Release lasts a single frame, and Finish runs on the next one.
						ResourcesBundle.UnloadAllMemoryData( true, true );
						_firstStartStep = (int)FirstDemoStep.Finish;
					}
					return;

				// 終わり
				case FirstDemoStep.Finish:
					{
						// The bool cast on a Unity object is false for a null or destroyed object,
						// so only live objects are reactivated.
						if( (bool)_main )
						{
							_main.SetActive( true );
						}
						if( (bool)_mainUI )
						{
							_mainUI.SetActive( true );
						}
						// Same loader registration as Init's normal branch; resetting to -1 makes
						// later frames skip the tutorial steps.
						Pj1._loadingWindow.RegisterLoadEnumeratorFunc( ProgressLoad );
						Pj1._gameMgr.gameObject.SendMessage( "StartLoading" );
						_firstStartStep = -1;
					}
					return;
			}
		}

		// そのまま更新はする。Finishの処理の中で直接スリープさせると、ビジー待ちになるので
		base.Update();
	}

	/// <summary>
	/// Only forwards to the base LateUpdate.
	/// </summary>
	public override void LateUpdate()
	{
		base.LateUpdate();
	}
}
