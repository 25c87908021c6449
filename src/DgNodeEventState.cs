/*
 * Runs the event sequence set off when the marker lands on a dungeon node. Activate builds the
 * opening queue from the thief event, the node type, cinema triggers, monster battles and forks.
 * DoNextEvent pops events one at a time and, whenever the queue drains, adds battle follow-ups,
 * thief actions and a closing camera move, while Update advances past every ended event each
 * frame. Deactivate counts the turn and records the node in the trace unless CustomActivate
 * started the state, which runs whatever the public queue already holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class DgNodeEventState : DgState
{
	public DgNodeEventState()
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

	public override void Uninit()
	{
		base.Uninit();
	}

	public override void Activate()
	{
		base.Activate();
		// Drops the first queued dice number, but only when both dice lists are non-empty.
		if (Pj1._dungeon._diceNoList.Count > 0 && 0 < Pj1._dungeon._diceControlList.Count)
		{
			Pj1._dungeon._diceNoList.Remove(Pj1._dungeon._diceNoList[0]);
		}
		DgNode curNode = Pj1._dungeon.GetCurNode();
		Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();
		if (Pj1._dungeon._eventType == Dungeon.EventType.Thief)
		{
			ThiefEventData thiefEvent = Pj1._dungeon.GetThiefEvent();

			DgNode thiefCurNode = thiefEvent._thiefMarkerData.GetCurNode();
			if (thiefCurNode != null)
			{
				Util.Assert(Pj1._dungeon._curTurnNo >= thiefEvent._appearTurn && 0 < thiefEvent._hp);
				// Landing on the thief's node queues the catch; on a monster node a second dice
				// number is also dropped, under the same non-empty checks.
				if (curNode.GetNodeId(0) == thiefCurNode.GetNodeId(0))
				{
					this._nodeEventQueue.Add(new NeCamMove(this));
					this._nodeEventQueue.Add(new NeThiefCatch());
					if (curNode.GetNodeType() == DgNode.Type.Monster && 0 < Pj1._dungeon._diceNoList.Count && 0 < Pj1._dungeon._diceControlList.Count)
					{
						Pj1._dungeon._diceNoList.Remove(Pj1._dungeon._diceNoList[0]);
					}
				}
			}
		}
		switch (curNode.GetNodeType())
		{
			case DgNode.Type.Initial:
				break;

			case DgNode.Type.Invalid:
				break;

			case DgNode.Type.Exp:
				this._nodeEventQueue.Add(new NeExp());
				break;

			case DgNode.Type.Special_Chest:
				this._nodeEventQueue.Add(new NeChestOpen());
				break;

			case DgNode.Type.Chest:
				this._nodeEventQueue.Add(new NeChestOpen());
				bool bChestExist = false;
				// Scans the node table in enumeration order. The flag turns true at the current
				// node and back to false if a later Chest node still has its type object, so it
				// ends true only when the current node is met and no such chest follows. A camera
				// move and a chest update are queued when it ends false.
				foreach (DgNode node in Pj1._dungeon._nodeTable.Values)
				{
					if (!bChestExist && node == Pj1._dungeon.GetCurNode())
					{
						bChestExist = true;
					}
					else if (bChestExist && node.GetNodeType() == DgNode.Type.Chest && node._typeObjGo != null)
					{
						bChestExist = false;
					}
				}
				if (!bChestExist)
				{
					this._nodeEventQueue.Add(new NeCamMove(this));
					this._nodeEventQueue.Add(new NeChestUpdate());
				}
				break;

			case DgNode.Type.Cherry:
			case DgNode.Type.HeroPic:
				this._nodeEventQueue.Add(new NeEatItem());
				break;

			case DgNode.Type.Card:
				this._nodeEventQueue.Add(new NeCardOpen());
				break;

			case DgNode.Type.Cheer:
				{
					Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate(curNode.GetNodeType());
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for (int heroIdx = 0; heroIdx < team._dpHeroList.Count; heroIdx++)
					{
						TeamData.Team.DpHero dpHero = team._dpHeroList[heroIdx];
						HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
						if (0 < hero._hp && hero._sp < 100)
						{
							// Cheer adds a percentage of the 100 SP cap to living heroes below it,
							// e.g. a cheer param of 30 adds 30 SP, taking 85 to 115 before the
							// clamp brings it back to 100.
							int	addSp = (int)(100.0f * (FixedParamTable.GetCheerParam() * 0.01f));
							if (addSp > 0)
							{
								Pj1._dungeon._dungeonUi._dgStatChangeAction.CheerAction(heroIdx, hero._sp, hero._sp + addSp);
							}
							hero._sp += addSp;
							if (hero._sp > 100)
							{
								hero._sp = 100;
							}
						}
					}
					Pj1._dungeon.GetCurNode().ClearNodeTypeObj();
				}
				break;

			case DgNode.Type.Cure:
				{
					Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate(curNode.GetNodeType());
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					for (int heroIdx = 0; heroIdx < team._dpHeroList.Count; heroIdx++)
					{
						TeamData.Team.DpHero dpHero = team._dpHeroList[heroIdx];
						HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
						if (0 < hero._hp && hero._hp < hero._hpMax)
						{
							// Cure gives living, wounded heroes a percentage of max HP, e.g. 25
							// percent of 200 adds 50, and the total is then capped at max HP.
							int addHp = (int)((float)hero._hpMax * (FixedParamTable.GetCureParam() * 0.01f));
							if (addHp > 0)
							{
								Pj1._dungeon._dungeonUi._dgStatChangeAction.CureAction(heroIdx, hero._hp, hero._hp + addHp);
							}
							hero._hp += addHp;
							if (hero._hp > hero._hpMax)
							{
								hero._hp = hero._hpMax;
							}
						}
					}
					Pj1._dungeon.GetCurNode().ClearNodeTypeObj();
				}
				break;

			case DgNode.Type.Revive:
				{
					Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate(curNode.GetNodeType());
					TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
					ArrayList deadIdxList = new ArrayList();
					for (int heroIdx = 0; heroIdx < team._dpHeroList.Count; heroIdx++)
					{
						TeamData.Team.DpHero dpHero = team._dpHeroList[heroIdx];
						HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
						// Only heroes with HP at or below zero are candidates, and one of them is
						// picked at random.
						if (hero._hp <= 0)
						{
							deadIdxList.Add(heroIdx);
						}
					}
					if (deadIdxList.Count > 0)
					{
						// Random.Range with int bounds excludes the upper bound, so the index
						// stays inside the list.
						int deadIdx = UnityEngine.Random.Range(0, deadIdxList.Count);
						if (deadIdx > deadIdxList.Count - 1)
						{
							Util.Assert(false);
						}
						int reviveHeroIdx = (int)deadIdxList[deadIdx];
						Pj1._dungeon._dungeonUi._dgStatChangeAction.ReviveAction(reviveHeroIdx, FixedParamTable.GetReviveRateParam());
						TeamData.Team.DpHero dpHero = team._dpHeroList[reviveHeroIdx];
						HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
						// The revived hero gets the revive rate as a percentage of max HP, e.g. 50
						// percent of 200 gives 100, and the node records the hero's id.
						hero._hp = (int)((float)hero._hpMax * (FixedParamTable.GetReviveRateParam() * 0.01));
						curNode._ReviveHero = (int)hero._id;
					}
					Pj1._dungeon.GetCurNode().ClearNodeTypeObj();
				}
				break;

			case DgNode.Type.Monster:
				break;

			default:
				Util.Assert(false);
				break;
		}
		// Cinema scenes are queued for every id of the node, each one after a camera move.
		for (int idx = 0; idx < curNode.GetNodeIdCount(); idx++)
		{
			ArrayList sceneIdArray = Pj1._dungeon._cinemaTrigger.GetSceneNo(curNode.GetNodeId(idx), "node");
			for (int sceneIdArrayIdx = 0; sceneIdArrayIdx < sceneIdArray.Count; sceneIdArrayIdx++)
			{
				// Within one id's scene list, only the last scene releases on end and only the
				// first waits for the connection. For example, three scenes give release false,
				// false, true and wait true, false, false.
				bool releaseOnEndEvent = true;
				if (sceneIdArrayIdx < sceneIdArray.Count - 1 && sceneIdArray.Count > 1)
				{
					releaseOnEndEvent = false;
				}
				bool waitSmConnect = true;
				if (sceneIdArrayIdx > 0)
				{
					waitSmConnect = false;
				}
				this._nodeEventQueue.Add(new NeCamMove(this));
				this._nodeEventQueue.Add(new NeCinema((int)sceneIdArray[sceneIdArrayIdx], NeCinema.CnType.None, "DgNodeEventState.Activate node", waitSmConnect, releaseOnEndEvent));
			}
		}
		// Monster nodes queue the pre-battle event and the first battle; DoNextEvent adds what
		// follows, based on the result.
		if (curNode.GetNodeType() == DgNode.Type.Monster)
		{
			this._nodeEventQueue.Add(new NeBattlePre());
			this._nodeEventQueue.Add(new NeBattle(false));
		}
		// Non-monster nodes that fork into exactly two next nodes ask for a path choice here;
		// monster nodes do so only after a win.
		if (curNode.GetNodeType() != DgNode.Type.Monster)
		{
			int nextDgNodeCount = curNode.GetNextDgNodeList().Count;
			Util.Assert(0 <= nextDgNodeCount && 2 >= nextDgNodeCount);
			if (nextDgNodeCount == 2)
			{
				this._nodeEventQueue.Add(new NeCamMove(this));
				this._nodeEventQueue.Add(new NePathChoice());
			}
		}
		DoNextEvent();
	}

	/// <summary>
	/// Starts without building a queue, so DoNextEvent runs whatever _nodeEventQueue already holds.
	/// The flag set afterwards makes Deactivate skip the turn count and the trace.
	/// </summary>
	public void CustomActivate()
	{
		base.Activate();
		DoNextEvent();
		GameData._dungeonData._customNodeTrace = true;
	}

	public override void Deactivate()
	{
		base.Deactivate();
		this._nodeEventLog.Clear();
		Util.Assert(this._curNodeEvent == null);
		this._curNodeEvent = null;
		Util.Assert(this._nodeEventQueue.Count == 0);
		this._nodeEventQueue.Clear();
		// A regular landing counts a turn and appends the node's first id to the trace, and that
		// id must differ from the last entry. The flag is reset afterwards so the next activation
		// counts again.
		if (GameData._dungeonData._customNodeTrace == false)
		{
			Pj1._dungeon._curTurnNo++;
			DgNode curNode = Pj1._dungeon.GetCurNode();
			DgNode.NodeId nodeId = curNode.GetNodeId(0);
			if (GameData._dungeonData._nodeTrace.Count > 0)
			{
				DgNode.NodeId lastNodeId = (DgNode.NodeId)GameData._dungeonData._nodeTrace[GameData._dungeonData._nodeTrace.Count - 1];
				Util.Assert(nodeId != lastNodeId);
			}
			GameData._dungeonData._nodeTrace.Add(nodeId);
		}
		GameData._dungeonData._customNodeTrace = false;
	}

	private void DoNextEvent()
	{
		if (this._curNodeEvent != null)
		{
			Util.Assert(this._curNodeEvent.IsEnd() == true);
			this._curNodeEvent.Deactivate();
			this._curNodeEvent = null;
		}

		// Follow-ups are only added once the queue has drained, so each check below sees the
		// results of events that have already run.
		if (this._nodeEventQueue.Count == 0)
		{
			DgNode curNode = Pj1._dungeon.GetCurNode();
			// While the monster battle is not over, a lost battle with a retry queues another
			// battle. Otherwise the post-battle event is added once, which its type name in the
			// log decides.
			if (this._nodeEventQueue.Count == 0 && curNode.GetNodeType() == DgNode.Type.Monster && curNode._monsterNodeData._isBattleEnd == false)
			{
				if (curNode._monsterNodeData._isWin == false && curNode._monsterNodeData._isRetry)
				{
					this._nodeEventQueue.Add(new NeBattle(curNode._monsterNodeData._isRetry));
				}
				else
				{
					bool postDone = false;
					foreach (NodeEvent postNodeEvent in this._nodeEventLog)
					{
						if (postNodeEvent.GetNodeEventType() == "NeBattlePost")
						{
							postDone = true;
						}
					}
					if (!postDone)
					{
						this._nodeEventQueue.Add(new NeBattlePost());
						// On a win, exit cinemas are queued under the same first-wait and
						// last-release rule as in Activate, followed by a path choice at a two-way
						// fork.
						if (curNode._monsterNodeData._isWin == true)
						{
							for (int idx = 0; idx < curNode.GetNodeIdCount(); idx++)
							{
								ArrayList sceneIdArray = Pj1._dungeon._cinemaTrigger.GetSceneNo(curNode.GetNodeId(idx), "node_battle_exit");
								for (int sceneIdArrayIdx = 0; sceneIdArrayIdx < sceneIdArray.Count; sceneIdArrayIdx++)
								{
									bool releaseOnEndEvent = true;
									if (sceneIdArrayIdx < sceneIdArray.Count - 1 && sceneIdArray.Count > 1)
									{
										releaseOnEndEvent = false;
									}
									bool waitSmConnect = true;
									if (sceneIdArrayIdx > 0)
									{
										waitSmConnect = false;
									}
									this._nodeEventQueue.Add(new NeCamMove(this));
									this._nodeEventQueue.Add(new NeCinema((int)sceneIdArray[sceneIdArrayIdx], NeCinema.CnType.None, "DgNodeEventState.Activate node", waitSmConnect, releaseOnEndEvent));
								}
							}
							int nextDgNodeCount = curNode.GetNextDgNodeList().Count;
							Util.Assert(0 <= nextDgNodeCount && 2 >= nextDgNodeCount);
							if (nextDgNodeCount == 2)
							{
								this._nodeEventQueue.Add(new NeCamMove(this));
								this._nodeEventQueue.Add(new NePathChoice());
							}
						}
					}
				}
			}
			// The thief only acts when nothing else is queued, not after a lost monster battle,
			// and not when an NeThiefMove already appears in the log.
			if (this._nodeEventQueue.Count == 0 && Pj1._dungeon._eventType == Dungeon.EventType.Thief)
			{
				ThiefEventData thiefEvent = Pj1._dungeon.GetThiefEvent();
				bool thiefCanMove = true;
				if (thiefCanMove && curNode.GetNodeType() == DgNode.Type.Monster && curNode._monsterNodeData._isWin == false)
				{
					thiefCanMove = false;
				}
				if (thiefCanMove)
				{
					foreach (NodeEvent postNodeEvent in this._nodeEventLog)
					{
						if (postNodeEvent.GetNodeEventType() == "NeThiefMove")
						{
							thiefCanMove = false;
							break;
						}
					}
				}
				if (thiefCanMove)
				{
					// The first pause lasts 1.5 seconds when no event has run yet at this node,
					// and 0.5 seconds otherwise.
					float holdTimeA = this._nodeEventLog.Count > 0 ? 0.5f : 1.5f;
					float holdTimeB = 0.5f;
					DgNode thiefCurNode = thiefEvent._thiefMarkerData.GetCurNode();
					// Deactivate increments _curTurnNo after this, so the check uses the turn
					// after this landing; e.g. turn 4 with appearTurn 5 makes the thief appear
					// now.
					int curTurnNo = Pj1._dungeon._curTurnNo + 1;
					if (curTurnNo == thiefEvent._appearTurn)
					{
						Util.Assert(thiefCurNode == null);
						Util.Assert(0 < thiefEvent._hp && thiefEvent._hp == thiefEvent._hpMax);
						this._nodeEventQueue.Add(new NeHold(holdTimeA));
						this._nodeEventQueue.Add(new NeCamMove(this));
						this._nodeEventQueue.Add(new NeThiefAppear());
						this._nodeEventQueue.Add(new NeThiefMove());
						this._nodeEventQueue.Add(new NeHold(holdTimeB));
					}
					else if (thiefCurNode != null)
					{
						Util.Assert(curTurnNo > thiefEvent._appearTurn && 0 < thiefEvent._hp);
						// A thief already on the map moves while it has dice numbers left, and
						// otherwise runs away.
						if (thiefEvent._curDiceNoIdx < thiefEvent._diceNoList.Count)
						{
							this._nodeEventQueue.Add(new NeHold(holdTimeA));
							this._nodeEventQueue.Add(new NeCamMove(this));
							this._nodeEventQueue.Add(new NeThiefMove());
							this._nodeEventQueue.Add(new NeHold(holdTimeB));
						}
						else
						{
							this._nodeEventQueue.Add(new NeHold(holdTimeA));
							this._nodeEventQueue.Add(new NeCamMove(this));
							this._nodeEventQueue.Add(new NeThiefRunway());
							this._nodeEventQueue.Add(new NeHold(holdTimeB));
						}
					}
				}
			}
			// Closes the sequence with a camera move unless the last event was already one or the
			// node has no next nodes. Because this needs a non-empty log, a landing that ran no
			// events queues nothing.
			if (this._nodeEventQueue.Count == 0 && this._nodeEventLog.Count > 0)
			{
				NodeEvent lastNodeEvent = this._nodeEventLog[this._nodeEventLog.Count - 1] as NodeEvent;
				if (lastNodeEvent.GetNodeEventType() != "NeCamMove" && curNode.GetNextDgNodeList().Count > 0)
				{
					this._nodeEventQueue.Add(new NeCamMove(this));
				}
			}
		}

		if (this._nodeEventQueue.Count > 0)
		{
			this._curNodeEvent = this._nodeEventQueue[0] as NodeEvent;
			this._nodeEventQueue.RemoveAt(0);
			this._curNodeEvent.Activate();
			this._nodeEventLog.Add(this._curNodeEvent);
		}
	}

	public override void Update()
	{
		// Loops so that several events ending in the same frame are all passed before the new
		// current event updates.
		while (this._curNodeEvent != null && this._curNodeEvent.IsEnd() == true)
		{
			this.DoNextEvent();
		}

		if (this._curNodeEvent != null)
		{
			this._curNodeEvent.Update();
		}
		else
		{
			Util.Assert(this._nodeEventQueue.Count == 0);
		}
	}

	public override void LateUpdate()
	{
		if (this._curNodeEvent != null)
		{
			this._curNodeEvent.LateUpdate();
		}
	}

	public override bool IsEnd()
	{
		if (this._curNodeEvent == null)
		{
			Util.Assert(this._nodeEventQueue.Count == 0);
			return true;
		}
		return false;
	}

	public NodeEvent _curNodeEvent;

	public ArrayList _nodeEventQueue = new ArrayList();

	private ArrayList _nodeEventLog = new ArrayList();
}
