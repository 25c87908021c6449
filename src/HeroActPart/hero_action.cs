/*
 * Builds and runs one hero's action from an XML action node. The constructor reads the node's
 * flags and sp or mp, then creates the target-act parts. It picks them from the viewer node's
 * display_type, or else from class, rampage and arm type. It then assembles the ordered part list:
 * TurnStart for the turn's main actor, a Move when there is a target position or a main actor, the
 * target acts, and a MakeIdle when a Move ends the list. Activate starts the first part, and
 * Update runs one part at a time, deactivating each ended part and activating the next.
 * HeroActPart.Base holds the active flag that every part's lifecycle toggles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;


public class HeroAction : BaseAction
{
	public XmlNode _actionNode;
	public string _heroIid = string.Empty;
	public bool _isCounterAttack = false;
	public bool _isReflection = false;
	public bool _isCritical = false;
	public bool _isRampage = false;
	public uint _skillCode = 0;
	
	/// <summary>
	/// Ordered parts played one after another; _curActPartIdx points at the running one and equals
	/// Count once all have ended.
	/// </summary>
	public List<HeroActPart.Base> _actPartList = new List<HeroActPart.Base>();
	public int _curActPartIdx = 0;
	
	//
	
	public HeroAction(XmlNode actionNode, bool isTurnMainActor, float targetHitDelay = 0f) : base(null, -1)
	{
		_actionNode = actionNode;
		_heroIid = actionNode.Attributes["iid"].Value;
		_btHero = Pj1._battlePlayer.GetHero(_heroIid);
		
		// sp is read only for class types 1 and 2, and mp only for 3 and 4. With any other class,
		// or a missing attribute, _sp is left as the base constructor set it.
		if (actionNode.Attributes["sp"] != null && (_btHero._classType == 1 || _btHero._classType == 2))
		{
			_sp = Convert.ToInt32(actionNode.Attributes["sp"].Value);
		}
		else if (actionNode.Attributes["mp"] != null)
		{
			if (_btHero._classType == 3 || _btHero._classType == 4)
			{
				_sp = Convert.ToInt32(actionNode.Attributes["mp"].Value);
			}
		}
		
		// Counter attacks are told apart by the element name, not by an attribute.
		_isCounterAttack = actionNode.Name == "counter_attack" ? true : false;
		_isReflection    = actionNode.Attributes["reflection"] != null && actionNode.Attributes["reflection"].Value == "1" ? true : false;
		_isCritical      = actionNode.Attributes["critical"] != null && actionNode.Attributes["critical"].Value == "1" ? true : false;
		_isRampage       = actionNode.Attributes["rampage"] != null && actionNode.Attributes["rampage"].Value == "1" ? true : false;
		
		if (actionNode.Attributes["skill_code"] != null)
		{
			_skillCode = Convert.ToUInt32(actionNode.Attributes["skill_code"].Value);
		}
		
		List<HeroActPart.Base> heroActPartList = new List<HeroActPart.Base>();
		
		// A skill code of 0 means no skill; actionName is then "0".
		bool isSkillExist = _skillCode != 0 ? true : false;
		BtUtil.HeroBasicInfo heroBasicInfo = BtUtil.GetHeroBasicInfo_ForFindViewerActionNode(this, 
		                                                                                     _btHero, isSkillExist, _skillCode);
		string actionName = _skillCode.ToString();
		XmlNode viewerActionNode = HtHeroActionViewer.FindViewerActionNode(heroBasicInfo.personCode, heroBasicInfo.classType, 
		                                                                   heroBasicInfo.armType, isSkillExist, 
		                                                                   actionName, 0, this._isCounterAttack, true);
		// display_type chooses how target parts are laid out. Two patterns share New_OneList, and
		// an unknown type asserts and adds no target parts.
		if (viewerActionNode.Attributes["display_type"] != null)
		{
			string type = viewerActionNode.Attributes["display_type"].Value;
			switch (type)
			{
			case "Atk_GroupHit_GroupHit":
				{
					HeroActPart.TargetAct.New_StepList(this, actionNode, heroActPartList);
				}
				break;
			case "Atk_(Hit)+":
				{
					HeroActPart.TargetAct.New_OneList(this, actionNode, heroActPartList);
				}
				break;
			case "(Atk_Hit)+":
				{
					HeroActPart.TargetAct.New_OneList(this, actionNode, heroActPartList);
				}
				break;
			default:
				Util.Assert(false, type);
				break;
			}
		}
		else
		{
			// A class 3 or 4 hero whose node has no children but has an mp attribute, and who is
			// not fascinated, gets a single TargetAct built with zero and null arguments.
			if ((_btHero._classType == 3 || _btHero._classType == 4) && 
			    actionNode.ChildNodes.Count == 0 && 
			    actionNode.Attributes["mp"] != null && 
			    _btHero.GetStateStrSet().Contains(BtHero.State.fascinated.ToString()) == false)
			{
				heroActPartList.Add(new HeroActPart.TargetAct(this, 0, 0, null, 0, 0.0f));
			}
			else if (_isRampage)
			{
				// A rampage with arm type 3 uses the normal builder with the hit delay; other arm
				// types use the rampage builder, which takes no delay.
				if (_btHero._armType == 3)
				{
					HeroActPart.TargetAct.New_Normal(this, actionNode, heroActPartList, targetHitDelay);
				}
				else
				{
					HeroActPart.TargetAct.New_Rampage(this, actionNode, heroActPartList);
				}
			}
			else
			{
				HeroActPart.TargetAct.New_Normal(this, actionNode, heroActPartList, targetHitDelay);
			}
		}
		
		// Taken before TurnStart and Move are added, so it counts target parts only.
		bool isThereAnyTargetAct = heroActPartList.Count > 0 ? true : false;
		
		if (isTurnMainActor)
		{
			_actPartList.Add(new HeroActPart.TurnStart(this));
		}
		
		// y is read only when x is present; for example, x="2" y="5" gives BtPos(2,5).
		BtPos moTargetPos = actionNode.Attributes["x"] == null ? BtPos.kInvalid : 
			new BtPos(Convert.ToInt32(actionNode.Attributes["x"].Value), Convert.ToInt32(actionNode.Attributes["y"].Value));
		// The main actor always gets a Move, even with an invalid target position.
		if (moTargetPos != BtPos.kInvalid || isTurnMainActor)
		{
			_actPartList.Add(new HeroActPart.Move(this, moTargetPos, isTurnMainActor, isThereAnyTargetAct));
		}
		
		foreach (var heroActPart in heroActPartList)
		{
			_actPartList.Add(heroActPart);
		}
		
		// A Move with nothing after it is closed by MakeIdle. For example, a non-main actor with x
		// and y but no target acts ends up with [Move, MakeIdle].
		if (!isThereAnyTargetAct && _actPartList.Count > 0)
		{
			HeroActPart.Base.HeroActPartType actPartType = _actPartList[_actPartList.Count - 1].GetHeroActPartType();
			if (actPartType == HeroActPart.Base.HeroActPartType.Move)
			{
				_actPartList.Add(new HeroActPart.MakeIdle(this));
			}
		}
	}
	
	public static string kIdleAniName = "Idle_Attack";
	
	//
	
	public override BaseAction.Type GetActionType()
	{
		return BaseAction.Type.HeroAction;
	}
	
	/// <summary>
	/// Returns null once the index is past the end, so callers need no range check.
	/// </summary>
	HeroActPart.Base GetCurActPart()
	{
		HeroActPart.Base curActPart = null;
		if (_curActPartIdx < _actPartList.Count)
		{
			curActPart = _actPartList[_curActPartIdx];
		}
		return curActPart;
	}
	
	public override void Activate()
	{
		base.Activate();
		
		_btHero._btHeroUi.SetGaugeTurnHighlight(true);
		// Resetting the index makes a re-activation restart from the first part.
		_curActPartIdx = 0;
		HeroActPart.Base curActPart = GetCurActPart();
		if (curActPart != null)
		{
			curActPart.Activate();
		}
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
		
		_btHero._btHeroUi.SetGaugeTurnHighlight(false);
		HeroActPart.Base curActPart = GetCurActPart();
		// After the last part ends, the index is past the end and this finds null, so no part is
		// deactivated twice.
		if (curActPart != null && curActPart.IsActive())
		{
			curActPart.Deactivate();
		}
	}
	
	public override void Update()
	{
		if (IsEnd() == true)
		{
			return;
		}
		
		// The IsEnd check above keeps this index in range.
		HeroActPart.Base curActPart = _actPartList[_curActPartIdx];
		curActPart.Update();
		if (curActPart.IsEnd() == true)
		{
			curActPart.Deactivate();
			
			// The next part is activated in this same call, but its first Update comes on the
			// following call.
			++_curActPartIdx;
			if (_curActPartIdx < _actPartList.Count)
			{
				curActPart = _actPartList[_curActPartIdx];
				curActPart.Activate();
			}
		}
	}
	
	public override bool IsEnd()
	{
		if (_curActPartIdx >= _actPartList.Count)
		{
			return true;
		}
		return false;
	}
}

namespace HeroActPart
{
	/// <summary>
	/// Common lifecycle for every action part; IsActive reflects only the calls that reach these
	/// base methods.
	/// </summary>
	public abstract class Base
	{
		public enum HeroActPartType
		{
			TurnStart, 
			Move, 
			TargetAct, 
			MakeIdle, 
		}
		private bool _isActive = false;
		
		//
		
		protected Base()
		{
		}
		
		public bool IsActive()
		{
			return _isActive;
		}
		
		public virtual void Activate()
		{
			_isActive = true;
		}
		
		public virtual void Deactivate()
		{
			_isActive = false;
		}
		
		public virtual void Update()
		{
		}
		
		public abstract HeroActPartType GetHeroActPartType();
		
		public abstract bool IsEnd();
	};
};
