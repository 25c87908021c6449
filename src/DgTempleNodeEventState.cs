/*
 * Runs the events that follow landing on a temple dungeon node, one at a time from a queue.
 * Activate queues events for the node type and starts the first. Update moves to the next event
 * whenever the current one ends, and DoNextEvent adds temple monster appear and move steps, plus a
 * closing camera move, once the queue runs dry. Deactivate advances the turn counter and node
 * trace unless a monster move already did.
 */
using System.Collections;
using UnityEngine;

public class DgTempleNodeEventState : DgState
{
	public	NodeEvent 	_curNodeEvent;
	private	bool		_monsterMove;
	/// <summary>
	/// True when the player marker was damaged before this activation. The flag is consumed here so
	/// it applies to one landing only.
	/// </summary>
	private	bool		_preMonsterCatch;
	public	ArrayList	_nodeEventQueue	= new ArrayList();	// Class : NodeEvent

	private ArrayList	_nodeEventLog	= new ArrayList();	// Log

	// 
	// Init
	// 
	public DgTempleNodeEventState()
	{
	}

	public override DgState.Type GetStateType()
	{
		return DgState.Type.NodeEvent;
	}

	public override void Init()
	{
		base.Init();
	}

	// 
	// Uninit
	// 
	public override void Uninit()
	{
		base.Uninit();
	}

	// 
	// Event
	// 
	public override void Activate()
	{
		_preMonsterCatch = false;
		if(Pj1._dungeon._userMarkerDamage)
		{
			_preMonsterCatch = true;
			Pj1._dungeon._userMarkerDamage = false;
		}

		_monsterMove = false;
		base.Activate();

		DgNode dNode = Pj1._dungeon.GetCurNode();

		if(Pj1._dungeon._diceNoList.Count > 0 &&
		   Pj1._dungeon._diceControlList.Count > 0)
		{
			// The first pending dice number is dropped, but only while dice controls also remain.
			Pj1._dungeon._diceNoList.Remove(Pj1._dungeon._diceNoList[0]);
		}
		Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();

		int iSize = dNode.GetNextDgNodeList().Count;
		switch(dNode.GetNodeType())
		{
		case DgNode.Type.Initial:
			break;
		case DgNode.Type.Invalid:
			break;
		case DgNode.Type.Exp :
			_nodeEventQueue.Add (new NeTempleExp());
			break;
		case DgNode.Type.Card :
			_nodeEventQueue.Add (new NeTempleCardOpen());
			break;
		case DgNode.Type.Cherry :
			bool isExistCherry = false;
			// After the scan, isExistCherry is true only when no cherry node that still has its
			// type object comes after the current node in the table's enumeration order; any such
			// later node resets it to false.
			foreach(DgNode nd in Pj1._dungeon._nodeTable.Values)
			{
				if(!isExistCherry && nd == Pj1._dungeon.GetCurNode())
				{
					isExistCherry = true;
				}
				else if(isExistCherry && nd.GetNodeType() == DgNode.Type.Cherry && nd._typeObjGo != null)
				{
					isExistCherry = false;
				}
			}

			// While another cherry remains and the path goes on, a camera move and a cherry update
			// are added around the acquire event. Otherwise only the eat and acquire events run.
			if(!isExistCherry && Pj1._dungeon._userMarkerData._curNode.GetNextDgNodeList().Count > 0)
			{
				_nodeEventQueue.Add(new NeTempleEatItem());
				_nodeEventQueue.Add(new NeCamMove(this));
				_nodeEventQueue.Add(new NeTempleCherryAcuqire());
				_nodeEventQueue.Add(new NeTempleCherryUpdate());
			}
			else
			{
				_nodeEventQueue.Add(new NeTempleEatItem());
				_nodeEventQueue.Add(new NeTempleCherryAcuqire());
			}
			break;
		}

		DoNextEvent();
	}

	public override void Deactivate()
	{
		base.Deactivate();

		_nodeEventLog.Clear();

		Util.Assert(_curNodeEvent == null, string.Empty);
		_curNodeEvent = null;

		Util.Assert(_nodeEventQueue.Count == 0, string.Empty);
		_nodeEventQueue.Clear();

		// When _monsterMove is set, DoNextEvent has already advanced the turn and recorded the
		// node, so each activation adds one turn and one trace entry either way. The assert stops
		// the same node being traced twice in a row.
		if(!_monsterMove)
		{
			Pj1._dungeon._curTurnNo = Pj1._dungeon._curTurnNo + 1;
			DgNode curNode = Pj1._dungeon.GetCurNode();
			DgNode.NodeId nodeId = curNode.GetNodeId(0);
			if(GameData._dungeonData._nodeTrace.Count > 0)
			{
				DgNode.NodeId traceNodeId = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTrace.Count-1];
				Util.Assert(nodeId != traceNodeId, string.Empty);
			}
			GameData._dungeonData._nodeTrace.Add(nodeId);
			
		}
	}

	// 
	// Dungeon
	// 
	private void	DoNextEvent()
	{
		bool isEnd = true;

		// Currenet end
		if(_curNodeEvent != null)
		{
			Util.Assert(_curNodeEvent.IsEnd() == isEnd, string.Empty);

			_curNodeEvent.Deactivate();
			_curNodeEvent = null;
		}

		// Get Next
		if(_nodeEventQueue.Count == 0)
		{
			// Still empty ?
			DgNode dNode = Pj1._dungeon.GetCurNode();
			if(_nodeEventQueue.Count == 0 && Pj1._dungeon._eventType == Dungeon.EventType.TempleMonster)
			{
				TempleMonsterEventData tedata = Pj1._dungeon.GetTempleMonsterEventData();

				// The monster moves unless the player is on an unbeaten monster node, was damaged
				// before this landing while a positive dice value is pending, has no next node, or
				// a monster move already ran in this activation's log.
				bool isMonsterMovePass = true;
				if( dNode.GetNodeType() == DgNode.Type.Monster &&
				    !dNode._monsterNodeData._isWin)
				{
					isMonsterMovePass = false;
				}

				if(_preMonsterCatch && tedata._curDiceNoIdx < tedata._diceNoList.Count &&
				   tedata._diceNoList[tedata._curDiceNoIdx] > 0)
				{
					isMonsterMovePass = false;
				}

				if(Pj1._dungeon._userMarkerData._curNode.GetNextDgNodeList().Count == 0)
				{
					isMonsterMovePass = false;
				}

				// Monster Move
				if(isMonsterMovePass)
				{
					for(int i = 0; i < _nodeEventLog.Count;i++)
					{
						if((_nodeEventLog[i] as NodeEvent).GetNodeEventType() == "NeTempleMonsterMove")
						{
							isMonsterMovePass = false;
							break;
						}
					}
				}

				if(isMonsterMovePass)
				{
					// A shorter pause is used when other events have already played during this
					// landing.
					float holdTime = _nodeEventLog.Count > 0 ? 0.5f : 1.5f;
					float holdTime2 = 0.0f;

					DgNode curNode = tedata._monsterMarkerData.GetCurNode();
					// This is the coming turn. On the appear turn the monster is activated once,
					// then moves; on other turns the branch depends on whether the monster already
					// stands on a node.
					int curTurnNo = Pj1._dungeon._curTurnNo + 1;	// Next Turn
					if(curTurnNo == tedata._appearTurn) // First....
					{
						if(!(Pj1._dungeon.GetTempleMonsterEventData()._isActive))
						{
							Util.Assert(curNode == null, string.Empty);

							Pj1._dungeon.GetTempleMonsterEventData()._isActive = true;

							_nodeEventQueue.Add(new NeHold(holdTime));
							_nodeEventQueue.Add(new NeCamMove(this));
							_nodeEventQueue.Add(new NeTempleMonsterAppear());
							_nodeEventQueue.Add(new NeHold(holdTime2));
						}
						_nodeEventQueue.Add(new NeTempleMonsterMove());
					}
					else if(curNode != null)
					{
						Util.Assert((curTurnNo > tedata._appearTurn), string.Empty);
						
						if(tedata._curDiceNoIdx < tedata._diceNoList.Count)
						{
							// A positive dice value gives the monster its own turn, so the turn
							// counter and trace are advanced here instead of in Deactivate.
							if(tedata._diceNoList[tedata._curDiceNoIdx] > 0) // Turn Ready, Turn +
							{
								Pj1._dungeon._curTurnNo = Pj1._dungeon._curTurnNo + 1;

								_monsterMove = true;

								DgNode.NodeId nodeId = dNode.GetNodeId(0);

								if(GameData._dungeonData._nodeTrace.Count > 0)
								{
									DgNode.NodeId traceNodeId = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTrace.Count-1];
									Util.Assert(nodeId != traceNodeId, string.Empty);
								}
								GameData._dungeonData._nodeTrace.Add(nodeId);

								_nodeEventQueue.Add(new NeHold(holdTime));
								_nodeEventQueue.Add(new NeCamMove(this));
								_nodeEventQueue.Add(new NeTempleMonsterMove());
								_nodeEventQueue.Add(new NeHold(holdTime2));
							}
							else
							{
								_nodeEventQueue.Add(new NeTempleMonsterMove());
							}
						}
					}
					else if(Pj1._dungeon._curTurnNo > 0)
					{
						_nodeEventQueue.Add(new NeTempleMonsterMove());
					}
				}
			}

			if(_nodeEventQueue.Count == 0 && _nodeEventLog.Count > 0)
			{
				// Camera Move
				NodeEvent prevEvent = _nodeEventLog[_nodeEventLog.Count-1] as NodeEvent;
				// Ends the sequence with a camera move when the last event was not one and the
				// node leads on.
				if(prevEvent.GetNodeEventType() != "NeCamMove" &&
				   dNode.GetNextDgNodeList().Count > 0)
				{
					_nodeEventQueue.Add(new NeCamMove(this));
				}
			}
		}

		if(_nodeEventQueue.Count > 0)
		{
			_curNodeEvent = _nodeEventQueue[0] as NodeEvent;
			_nodeEventQueue.RemoveAt(0);
			_curNodeEvent.Activate();
			_nodeEventLog.Add(_curNodeEvent);
		}
	}

	// 
	// Update
	// 
	public override void	Update()
	{
		// Loops so that several events that end at once are all passed in one frame before the new
		// current event is updated.
		while(_curNodeEvent != null &&
		      _curNodeEvent.IsEnd())
		{
			DoNextEvent();
		}

		if(_curNodeEvent != null)
		{
			_curNodeEvent.Update();
		}
		else
		{
			Util.Assert(_nodeEventQueue.Count == 0, string.Empty);
		}
	}

	public override void	LateUpdate()
	{
		if(_curNodeEvent != null)
		{
			_curNodeEvent.LateUpdate();
		}
	}

	public override bool	IsEnd()
	{
		if(_curNodeEvent == null)
		{
			Util.Assert(_nodeEventQueue.Count == 0, string.Empty);
			return true;
		}
		return false;
	}
}
