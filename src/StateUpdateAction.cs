/*
 * Applies each hero node of a state_update node to its hero once, on Activate, then holds for a
 * fixed 1.2 seconds before ending; Update does nothing.
 */
using UnityEngine;
using System.Xml;


public class StateUpdateAction : BaseAction
{
	private const float kActionDur = 1.2f;
	
	XmlNode _stateUpdateNode;
	
	private float _activeTime = -1f;
	
	public StateUpdateAction(XmlNode stateUpdateNode) : base(null, -1)
	{
		_stateUpdateNode = stateUpdateNode;
	}
	
	public override BaseAction.Type GetActionType()
	{
		return BaseAction.Type.Move;
	}
	
	public override void Activate()
	{
		base.Activate();
		
		_activeTime = Time.time;
		
		//** 適用.
		XmlNodeList heroNodeList = _stateUpdateNode.SelectNodes("./hero");
		foreach (XmlNode heroStateNode in heroNodeList)
		{
			string heroIid = heroStateNode.Attributes["iid"].Value;
			BtHero btHero = Pj1._battlePlayer.GetHero(heroIid);
			// The iid is assumed to resolve to a hero; there is no null check.
			btHero.ApplyAsState(heroStateNode);
		}
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
	}
	
	public override void Update()
	{
	}
	
	public override bool IsEnd()
	{
		// Measured from Activate. Before that, _activeTime is -1, so this is already true once
		// Time.time passes 0.2.
		if (Time.time - _activeTime > kActionDur)
		{
			return true;
		}
		return false;
	}
}
