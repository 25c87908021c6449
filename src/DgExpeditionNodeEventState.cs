/*
 * Runs the sequence of node events for the current node of an expedition map. Activate queues the
 * opening events by node type, and DoNextEvent pops and activates them one at a time, adding
 * follow-ups when the queue drains. Update keeps advancing while the current event reports it has
 * ended. The state is finished once no event is current, which DoNextEvent only leaves after the
 * queue is empty.
 */
using System;
using System.Collections;
using UnityEngine;

public class DgExpeditionNodeEventState : DgState
{
	public DgExpeditionNodeEventState()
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
		DgNode curNode = Pj1._dungeon.GetCurNode();
		// Only Special_Chest queues anything in this switch; monster nodes are handled by the
		// check below.
		switch (curNode.GetNodeType())
		{
			case DgNode.Type.Initial:
			case DgNode.Type.Invalid:
				break;

			case DgNode.Type.Special_Chest:
				this._nodeEventQueue.Add(new NeExpeditionChestOpen());
				break;

			case DgNode.Type.Monster:
				break;
		}
		if (curNode.GetNodeType() == DgNode.Type.Monster)
		{
			this._nodeEventQueue.Add(new NeExpeditionBattlePre());
			this._nodeEventQueue.Add(new NeExpeditionBattle(false));
		}
		this.DoNextEvent();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		this._nodeEventLog.Clear();
		Util.Assert(this._curNodeEvent == null);
		this._curNodeEvent = null;
		Util.Assert(this._nodeEventQueue.Count == 0);
		this._nodeEventQueue.Clear();
	}

	private void DoNextEvent()
	{
		// The current event must already have ended, since Update only calls here once IsEnd is
		// true.
		bool isEnd = true;
		if (this._curNodeEvent != null)
		{
			Util.Assert(this._curNodeEvent.IsEnd() == isEnd);
			this._curNodeEvent.Deactivate();
			this._curNodeEvent = null;
		}
		if (this._nodeEventQueue.Count == 0)
		{
			// Follow-up battle events are only added while the current stage's GetNextPage returns
			// an empty string.
			if (Pj1._gameMgr._stageMgr._curStage.GetNextPage() == string.Empty)
			{
				DgNode curNode = Pj1._dungeon.GetCurNode();
				if (this._nodeEventQueue.Count == 0 && curNode.GetNodeType() == DgNode.Type.Monster)
				{
					// A lost battle that allows a retry queues a fresh battle. Otherwise the
					// post-battle event is queued once, which the log scan for a matching event
					// type decides.
					if (curNode._monsterNodeData._isWin == false && curNode._monsterNodeData._isRetry)
					{
						this._nodeEventQueue.Add(new NeExpeditionBattle(true));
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
							this._nodeEventQueue.Add(new NeExpeditionBattlePost());
							int nextDgNodeCount = curNode.GetNextDgNodeList().Count;
							Util.Assert(0 <= nextDgNodeCount && 2 >= nextDgNodeCount);
							// A path choice is only needed when the node forks into exactly two
							// next nodes.
							if (nextDgNodeCount == 2)
							{
								this._nodeEventQueue.Add(new NePathChoice());
							}
						}
					}
				}
			}
		}
		if (this._nodeEventQueue.Count > 0)
		{
			this._curNodeEvent = (this._nodeEventQueue[0] as NodeEvent);
			this._nodeEventQueue.RemoveAt(0);
			this._curNodeEvent.Activate();
			this._nodeEventLog.Add(this._curNodeEvent);
		}
	}

	public override void Update()
	{
		while (this._curNodeEvent != null && this._curNodeEvent.IsEnd())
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
