using System;
using System.Collections;
using System.Xml;
using UnityEngine;

/// <summary>
/// The weekday temple dungeon built from dailydungeon_start_output: the week's map with two paths
/// of 24 nodes (card, cherry and exp nodes, linked pairs sharing one server position), and the
/// gargoyle that appears on a given turn and chases the marker with its own dice.
/// </summary>
public class DungeonTemple : Dungeon
{
	private const int kPathNodeCount = 24;

	// Index is a node of one path, value the linked node of the other path (-1 for none); each
	// pair appears in both tables.
	private static readonly int[] kLinkToPath1 = { -1, -1, -1, 23, -1, -1, 8, -1, -1, -1, -1, -1, -1, -1, -1, 11, -1, -1, 20, -1, -1, -1, -1, -1 };
	private static readonly int[] kLinkToPath0 = { -1, -1, -1, -1, -1, -1, -1, -1, 6, -1, -1, 15, -1, -1, -1, -1, -1, -1, -1, -1, 18, -1, -1, 3 };

	private TempleMonsterEventData _templeMonsterEventData = null;

	public override TempleMonsterEventData GetTempleMonsterEventData()
	{
		return _templeMonsterEventData;
	}

	public override string GetDungeonTypeName()
	{
		return "temple";
	}

	public override void Init()
	{
		// Loading runs over several frames in ProgressLoad, which calls base.Init at its end.
		Pj1._loadingWindow.RegisterLoadEnumeratorFunc(ProgressLoad);
		Pj1._gameMgr.gameObject.SendMessage("StartLoading");
	}

	private IEnumerator ProgressLoad()
	{
		XmlNode startNode = GameData._dungeonData._mapInitXmlData.DocumentElement.SelectSingleNode("./dailydungeon_start");
		_mapId = startNode.Attributes["week"].Value;
		string mapResId = Convert.ToInt32("10000" + _mapId).ToString();
		Protocol.ClientStepReport.ReportClientStep(string.Format("DungeonTemple Start {0}", _mapId), 0);
		yield return null;

		Pj1._mapGo = _tileMapMgr.CreateMapObject(mapResId);
		Util.SetParentGameObject(Pj1._mapGo);
		Pj1._loadingWindow.SetGauge(0.3f);
		yield return null;

		// The UI comes first: the second path's nodes take their alpha from it.
		_dungeonUi = new DungeonTempleUi();
		_dungeonUi.Init();
		InitNodeMap(startNode);
		Util.GetMarkerDiceList(startNode.SelectSingleNode("./dice").InnerText, _diceNoList);
		InitEvent(startNode);
		Pj1._loadingWindow.SetGauge(0.7f);
		yield return null;

		_cinemaTrigger = new CinemaTrigger();
		_cinemaTrigger.Init(mapResId);
		_cardUseAction = new DgTempleCardUseAction();
		_cardUseAction.Init();
		Pj1._loadingWindow.SetGauge(0.9f);
		yield return null;

		HeroGuageClean();
		DiceDungeonCreateData();
		base.Init();

		_pauseMenuUi = new DgTemplePauseMenuUi();
		_pauseMenuUi.Init();
		_dungeonUi.UpdateBootyCount();
		Pj1._loadingWindow.SetGauge(1f);
	}

	private void InitNodeMap(XmlNode startNode)
	{
		// Path 0 numbers its nodes 1..24 for the server; a path 1 node linked to path 0 shares its
		// partner's number and the others go on from 25.
		int nextDailyId = kPathNodeCount + 1;
		for (int pathId = 0; pathId < 2; ++pathId)
		{
			PathInfoData path = new PathInfoData();
			path._pathId = pathId;
			path._fromPathId = pathId;
			path._fromNodeNo = 0;
			path._length = kPathNodeCount;
			path._isHidden = pathId == 1;
			_pathInfoList.Add(path);

			int[] links = pathId == 0 ? kLinkToPath1 : kLinkToPath0;
			for (int nodeNo = 0; nodeNo < kPathNodeCount; ++nodeNo)
			{
				DgNode node = new DgNode();
				DgNode.NodeId nodeId = new DgNode.NodeId(pathId, nodeNo);
				if (pathId == 0)
				{
					node._dailyDataId._dailyId = nodeNo + 1;
				}
				else if (links[nodeNo] != -1)
				{
					node._dailyDataId._dailyId = _nodeTable[new DgNode.NodeId(0, links[nodeNo]).GetUid()]._dailyDataId._dailyId;
				}
				else
				{
					node._dailyDataId._dailyId = nextDailyId++;
				}
				node._dailyDataId._finalId = kPathNodeCount;
				node._myNodeIdList.Add(nodeId);
				node.SetLinkSprite(GetNodeGo(nodeId));
				// The second path starts hidden: its nodes inactive and faded.
				node.ChangeNodeActivate(pathId == 0);
				if (pathId == 1)
				{
					node.ChangeNodeAlpha(_dungeonUi._cpDungeonPlayData._dailydungeonPathAlpha);
				}
				_nodeTable.Add(nodeId.GetUid(), node);
				if (links[nodeNo] != -1)
				{
					node._myNodeIdList.Add(new DgNode.NodeId(1 - pathId, links[nodeNo]));
				}
			}
		}

		// <node pos="3" type="cherry" cherry="str" count="2"/>, type "card", "exp" (exp="..") or
		// "normal": every node with that position gets it, the linked twin as a refresh.
		foreach (XmlNode nodeRes in startNode.SelectNodes("./nodes/node"))
		{
			int dailyId = Convert.ToInt32(nodeRes.Attributes["pos"].Value);
			bool twin = false;
			foreach (DgNode node in _nodeTable.Values)
			{
				if (node._dailyDataId._dailyId != dailyId)
				{
					continue;
				}
				switch (nodeRes.Attributes["type"].Value)
				{
				case "cherry":
					node._prizeData.SetCherry(nodeRes.Attributes["cherry"].Value, Convert.ToInt32(nodeRes.Attributes["count"].Value));
					node.SetNodeType(DgNode.Type.Cherry, twin);
					break;
				case "card":
					node.SetNodeType(DgNode.Type.Card, twin);
					break;
				case "exp":
					node._expData = Convert.ToUInt32(nodeRes.Attributes["exp"].Value);
					node.SetNodeType(DgNode.Type.Exp, twin);
					break;
				}
				twin = true;
			}
		}
	}

	/// <summary>
	/// &lt;gargoyle turn="3" node="0:5"/&gt; with &lt;dice_gargoyle&gt;2130&lt;/dice_gargoyle&gt; (one digit per
	/// move) sets up the gargoyle; without it the run has none.
	/// </summary>
	private void InitEvent(XmlNode startNode)
	{
		XmlNode gargoyleRes = startNode.SelectSingleNode("./gargoyle");
		if (gargoyleRes == null)
		{
			return;
		}
		_eventType = EventType.TempleMonster;
		_templeMonsterEventData = new TempleMonsterEventData();
		_templeMonsterEventData._appearTurn = Convert.ToInt32(gargoyleRes.Attributes["turn"].Value);
		_templeMonsterEventData._appearNodeId = new DgNode.NodeId(gargoyleRes.Attributes["node"].Value);
		foreach (char dice in startNode.SelectSingleNode("./dice_gargoyle").InnerText)
		{
			_templeMonsterEventData._diceNoList.Add(Convert.ToInt32(dice.ToString()));
		}
		_templeMonsterEventData._curDiceNoIdx = 0;
		_templeMonsterEventData._monsterMarkerData._marker = Util.CreateGameObject(ResourcesBundle.Load("Marker/Marker_Gargoyle"));
		_templeMonsterEventData._monsterMarkerData._marker.SetActive(false);
	}

	public override void CreateEventState()
	{
		Util.Assert(_stateTable.Count == 0, string.Empty);
		DgState[] states = { new DgDiceCastWaitingState(), new DgDiceRollingState(), new DgMarkerMovingState(), new DgTempleNodeEventState(), new DgTempleEndState() };
		foreach (DgState state in states)
		{
			state.Init();
			_stateTable.Add(state.GetStateType(), state);
		}
		base.CreateEventState();
	}

	public override void Uninit()
	{
		base.Uninit();
		_cardUseAction.Uninit();
		_cardUseAction = null;
		_eventType = EventType.Invalid;
		if (_templeMonsterEventData != null)
		{
			_templeMonsterEventData.Clear();
			_templeMonsterEventData._monsterMarkerData.Uninit();
			_templeMonsterEventData = null;
		}
	}
}
