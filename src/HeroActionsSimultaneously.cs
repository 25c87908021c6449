/*
 * Runs several HeroActions in parallel. It activates, updates and deactivates all of them
 * together, and it ends only when every one has ended.
 */
using UnityEngine;
using System.Collections.Generic;


public class HeroActionsSimultaneously : BaseAction
{
	private List<HeroAction> _actionList;
	
	//
	
	public HeroActionsSimultaneously(List<HeroAction> actionList) : base(null, -1)
	{
		_actionList = actionList;
	}
	
	//
	
	public override BaseAction.Type GetActionType()
	{
		return BaseAction.Type.HeroActionsSimultaneously;
	}
	
	public override void Activate()
	{
		base.Activate();
		
		foreach (var action in _actionList)
		{
			action.Activate();
		}
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
		
		foreach (var action in _actionList)
		{
			action.Deactivate();
		}
	}
	
	/// <summary>
	/// Actions that already ended are still updated; HeroAction.Update returns at once for them.
	/// </summary>
	public override void Update()
	{
		foreach (var action in _actionList)
		{
			action.Update();
		}
	}
	
	public override bool IsEnd()
	{
		// With an empty list the loop does nothing and this returns true straight away.
		foreach (var action in _actionList)
		{
			if (action.IsEnd() == false)
			{
				return false;
			}
		}
		return true;
	}
}
