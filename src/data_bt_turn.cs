/*
 * Turn turns one turn XML node into a queue of actions and plays them one at a time. The
 * constructor enqueues the catapult, then state_update, then the children in document order, then
 * state_update_post. Activate applies the action order and starts the first action, Update moves
 * on when the current action ends, and IsEnd holds once no current action remains. BattleEvent is
 * a plain record of type, iid and time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;


class Turn
{
	public int _turnCount = 0;
	
	private string _actionOrderIidListStr = null;
	
	private Queue _actionQueue = new Queue();
	private BaseAction _curAction;
	private bool _isActive = false;
	
	//
	
	public Turn(XmlNode turnNode)
	{
		_turnCount = Convert.ToInt32(turnNode.Attributes["count"].Value);
		
		XmlNodeList callAssistNodeList = turnNode.SelectNodes("./catapult");
		if (callAssistNodeList.Count > 0)
		{
			Util.Assert(callAssistNodeList.Count == 1);
			CatapultAction callAssistAction = new CatapultAction(callAssistNodeList[0]);
			_actionQueue.Enqueue(callAssistAction);
		}
		
		XmlNodeList stateUpdateNodeList = turnNode.SelectNodes("./state_update");
		if (stateUpdateNodeList.Count > 0)
		{
			Util.Assert(stateUpdateNodeList.Count == 1);
			StateUpdateAction stateUpdateAction = new StateUpdateAction(stateUpdateNodeList[0]);
			_actionQueue.Enqueue(stateUpdateAction);
		}
		
		int order = 0;
		for (int i=0; i<turnNode.ChildNodes.Count; ++i)
		{
			XmlNode childNode = turnNode.ChildNodes[i];
			
			// An action with this skill code must be the turn's first action. It is enqueued
			// alone, and the action nodes right after it are bundled into one simultaneous group.
			bool isSuperSpAction = childNode.Name == "action"  && 
				childNode.Attributes["skill_code"] != null &&
					childNode.Attributes["skill_code"].Value == "200059";
			
			if (isSuperSpAction)
			{
				Util.Assert(order == 0);
				// order++ == 0 is true only for the turn's first action, which becomes the main
				// actor.
				_actionQueue.Enqueue(new HeroAction(childNode, order++ == 0, 0.0f));
				
				float additionalTargetHitDelay = 0.0f;
				List<HeroAction> heroActionList = new List<HeroAction>();
				// This loop consumes the following action siblings. On a non-action node it breaks
				// with i on that node, which then goes through the switch below.
				++i;
				for (; i<turnNode.ChildNodes.Count; ++i)
				{
					childNode = turnNode.ChildNodes[i];
					if (childNode.Name == "action")
					{
						heroActionList.Add(new HeroAction(childNode, order++ == 0, additionalTargetHitDelay));
						// Hit delays grow per grouped action: 0, 0.6, 1.2 and so on.
						additionalTargetHitDelay += 0.6f;
					}
					else
					{
						break;
					}
				}
				if (heroActionList.Count > 0)
				{
					_actionQueue.Enqueue(new HeroActionsSimultaneously(heroActionList));
				}
				// When the siblings ran to the end, childNode is the last grouped action; breaking
				// here keeps the switch from enqueueing it a second time.
				if (i >= turnNode.ChildNodes.Count)
				{
					break;
				}
			}
			
			switch (childNode.Name)
			{
			// Already enqueued above, so that they run ahead of all actions.
			case "catapult":
			case "state_update":
				break;
			case "action_order":
				_actionOrderIidListStr = childNode.Attributes["iid_list"].Value;
				break;
			case "action":
			case "counter_attack":
				_actionQueue.Enqueue(new HeroAction(childNode, order++ == 0));
				break;
			case "state_update_post":
				break;
			case "assert_list":
				break;
			case "logs":
				break;
			default:
				Util.Assert(false);
				break;
			}
		}
		
		XmlNodeList stateUpdatePostNodeList = turnNode.SelectNodes("./state_update_post");
		if (stateUpdatePostNodeList.Count > 0)
		{
			Util.Assert(stateUpdatePostNodeList.Count == 1);
			StateUpdateAction stateUpdateAction = new StateUpdateAction(stateUpdatePostNodeList[0]);
			_actionQueue.Enqueue(stateUpdateAction);
		}
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Activate()
	{
		Util.Assert(IsActive() == false);
		
		_isActive = true;
		
		// Every turn must hold at least one queued action.
		Util.Assert(_actionQueue.Count > 0);
		Util.Assert(_curAction == null);
		
		if (_actionOrderIidListStr != null)
		{
			Pj1._battlePlayer._newBattleUi.ApplyActionOrder(_actionOrderIidListStr);
		}
		
		_curAction = _actionQueue.Dequeue() as BaseAction;
		_curAction.Activate();
	}
	
	public void Deactivate()
	{
		bool isActive_ = true;
		Util.Assert(IsActive() == isActive_);
		
		// Drops any actions still queued; the current action is left untouched.
		_actionQueue.Clear();
		
		_isActive = false;
	}
	
	public bool IsEnd()
	{
		bool isActive_ = true;
		Util.Assert(IsActive() == isActive_);
		
		if (_curAction == null)
		{
			Util.Assert(_actionQueue.Count == 0);
			return true;
		}
		return false;
	}
	
	public void Update()
	{
		Util.Assert(IsEnd() == false);
		
		// When an action ends, the next one is activated and also updated in this same call.
		if (_curAction.IsEnd() == true)
		{
			_curAction.Deactivate();
			
			//!　No more actions if null.
			if (_actionQueue.Count > 0)
			{
				_curAction = _actionQueue.Dequeue() as BaseAction;
				_curAction.Activate();
			}
			else
			{
				_curAction = null;
			}
		}
		
		if (_curAction != null)
		{
			_curAction.Update();
		}
	}
}
public class BattleEvent
{
	public enum Type
	{
		State,
		Death,
		SummonAppear,
		SummonDisappear,
	}
	
	public Type _type;
	public string _iid;
	public float _time;
	
	//
	
	public BattleEvent(Type type, string iid, float time)
	{
		_type = type;
		_iid = iid;
		_time = time;
	}
};
