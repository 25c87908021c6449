/*
 * Plays a leader skill. Init gathers the target hero iids into one de-duplicated group. Activate
 * chooses buff or debuff from the side of the first target found, then starts the Win animation,
 * the actor effect, the voice and the skill-start triggers. Update first waits for the Win
 * animation. It then steps through the target groups one every 1.5 seconds, playing effects and
 * applying state, hp, sp and mp values from the matching hero nodes. Init must come before
 * Activate, and Uninit empties the groups.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;


public class LeaderSkillAction : BaseAction
{
	const string kIdleAniName = "Win";
	const string kBuffFxNameKey = "leader_skill_buff";
	const string kDebuffFxNameKey = "leader_skill_debuff";
	const string kSelfBuffFxNameKey = "leader_skill_actor";
	const string kSelfDebuffFxNameKey = "leader_skill_actor_debuff";
	
	XmlNode _leaderSkillNode;
	
	float _time = 0f;
	float _dur = 0f;
	/// <summary>
	/// -1 marks the opening Win phase; with no groups, the first step to 0 already ends the action.
	/// </summary>
	int _curTargetGroupIdx = -1;
	/// <summary>
	/// Stays true when no target hero can be found.
	/// </summary>
	bool _isBuff = true;
	
	/// <summary>
	/// Each entry is an ArrayList of int iids; Init adds at most one such group.
	/// </summary>
	public ArrayList _targetGroupList = new ArrayList();
	
	//
	
	public LeaderSkillAction(BtHero btHero, int sp) : base(btHero, sp)
	{
	}
	
	public override BaseAction.Type GetActionType()
	{
		return BaseAction.Type.LeaderSkill;
	}
	
	public void Init(XmlNode leaderSkillNode)
	{
		_leaderSkillNode = leaderSkillNode;
		
		XmlNodeList targetHeroNodeList = _leaderSkillNode.SelectNodes("./target/hero");
		if (targetHeroNodeList.Count > 0)
		{
			ArrayList targetHeroIidList = new ArrayList();
			foreach (XmlNode targetHeroNode in targetHeroNodeList)
			{
				int targetHeroIid = Convert.ToInt32(targetHeroNode.Attributes["iid"].Value);
				
				bool isDuplicated = false;
				// Linear duplicate check, so iids 5, 7, 5 give the group [5, 7].
				foreach (int registeredHeroIid in targetHeroIidList)
				{
					if (registeredHeroIid == targetHeroIid)
					{
						isDuplicated = true;
						break;
					}
				}
				if (!isDuplicated)
				{
					targetHeroIidList.Add(targetHeroIid);
				}
			}
			_targetGroupList.Add(targetHeroIidList);
		}
	}
	
	public void Uninit()
	{
		_targetGroupList.Clear();
	}
	
	public override void Activate()
	{
		base.Activate();
		
		_curTargetGroupIdx = -1;
		
		BtHero targetHero = null;
		// Both loops stop at the first hero that is found; only that hero decides _isBuff.
		for (int i=0; i<_targetGroupList.Count && targetHero == null; ++i)
		{
			ArrayList targetHeroIidList = _targetGroupList[i] as ArrayList;
			for (int j=0; j<targetHeroIidList.Count && targetHero == null; ++j)
			{
				int targetHeroIid = (int)targetHeroIidList[j];
				targetHero = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
			}
		}
		if (targetHero != null)
		{
			_isBuff = _btHero.GetSide() == targetHero.GetSide();
		}
		
		_time = Time.time;
		// The first Update step waits for this Win animation length.
		_dur = Ani.GetDur(_btHero.GetHeroSkelAni(), kIdleAniName, 0f);
		
		//
		
		XmlNode viewerResNode = XmlRes.GetHeroActionViewerResNode();
		XmlNode eventNode = viewerResNode.SelectSingleNode(string.Format("./event_fx_list/event[@name='{0}']", 
		                                                                 _isBuff ? kSelfBuffFxNameKey : kSelfDebuffFxNameKey));
		string leaderSkillActorFxName = eventNode.Attributes["fx_name"].Value;
		
		Ani.Play(_btHero.GetHeroSkelAni(), kIdleAniName, HeroAction.kIdleAniName);
		Pj1._battleFxMgr.Play(leaderSkillActorFxName, _btHero._heroCmpt.transform);
		
		//** 効果音（Hero）.
		string soundName = Util.ComposeSkillUseVoiceSoundName(_btHero._classType, 
		                                                      TableData.GetStr("db_hero", _btHero._heroCode.ToString(), "character"));
		if (soundName.Length > 0)
		{
			Pj1._soundMgr.AddSound(soundName, false);
		}
		
		//** トリガー：リーダースキル開始.
		ZalraVan.SkillStartFxBegin._actHeroIid = _btHero._iid;
		// The static trigger data is cleared and refilled on each activation; iids are stored as
		// strings without duplicates.
		ZalraVan.SkillStartFxBegin._targetHeroIidList.Clear();
		ZalraVan.SkillStartFxBegin._actHeroCode = _btHero._heroCode;
		ZalraVan.SkillStartFxBegin._actHeroSkillCode = Convert.ToUInt32(_leaderSkillNode.Attributes["skill_code"].Value);
		for (int i=0; i<_targetGroupList.Count; ++i)
		{
			ArrayList targetHeroIidList = _targetGroupList[i] as ArrayList;
			foreach (int targetHeroIid in targetHeroIidList)
			{
				BtHero targetHero_ = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
				if (!ZalraVan.SkillStartFxBegin._targetHeroIidList.Contains(targetHeroIid.ToString()))
				{
					ZalraVan.SkillStartFxBegin._targetHeroIidList.Add(targetHeroIid.ToString());
				}
			}
		}
		float trBeginTime = Time.time;
		ZalraVan.SkillStartFxBegin tr_begin = new ZalraVan.SkillStartFxBegin(trBeginTime);
		Pj1._btTriggerMgr.AddTrigger(tr_begin);
		// The end trigger is scheduled kSkillStartFxDurSec after the begin trigger and refers to
		// it.
		Pj1._btTriggerMgr.AddTrigger(new ZalraVan.SkillStartFxEnd(trBeginTime + BattleSetting.kSkillStartFxDurSec, tr_begin));
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
	}
	
	public override void Update()
	{
		// For example, with a 2-second Win animation, group 0 is applied at 2 s. At 3.5 s the
		// index moves to 1, which ends a one-group action.
		if ((Time.time - _time) >= _dur)
		{
			++_curTargetGroupIdx;
			_time = Time.time;
			_dur = 1.5f;
			
			if (_curTargetGroupIdx < _targetGroupList.Count)
			{
				ArrayList targetHeroIidList = _targetGroupList[_curTargetGroupIdx] as ArrayList;
				// Heroes that cannot be found get no effect or sound. Their state nodes are
				// skipped.
				foreach (int targetHeroIid in targetHeroIidList)
				{
					BtHero targetHero_ = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
					if (targetHero_ != null)
					{
						// Buff or debuff is decided per target here, while the actor effect uses
						// the first target's side.
						bool isBuff = _btHero.GetSide() == targetHero_.GetSide();
						
						//** Get FXName.
						XmlNode viewerResNode = XmlRes.GetHeroActionViewerResNode();
						XmlNode eventNode = viewerResNode.SelectSingleNode(string.Format("./event_fx_list/event[@name='{0}']", 
						                                                                 isBuff ? kBuffFxNameKey : kDebuffFxNameKey));
						string fxName = eventNode.Attributes["fx_name"].Value;
						
						//** Fx.
						Pj1._battleFxMgr.Play(fxName, targetHero_._heroCmpt.transform);
						
						//** Sound.
						Pj1._soundMgr.AddSound("sfx_get_buff", false);
					}
					
					if (targetHero_ == null)
					{
						continue;
					}
					// All hero nodes with this iid are applied, since the de-duplication covered
					// only the iid list.
					XmlNodeList stateNodeList = _leaderSkillNode.SelectNodes(string.Format("./target/hero[@iid='{0}']", 
					                                                                       targetHeroIid));
					Util.Assert(stateNodeList.Count > 0);
					foreach(XmlNode stateNode in stateNodeList)
					{
						if (stateNode.Attributes["state"] != null)
						{
							targetHero_.ApplyAsState(stateNode);
						}
						if (stateNode.Attributes["hp"] != null)
						{
							targetHero_._hp = Convert.ToInt32(stateNode.Attributes["hp"].Value);
						}
						if (stateNode.Attributes["hp_max"] != null) 
						{
							targetHero_._maxHp = Convert.ToInt32(stateNode.Attributes["hp_max"].Value);
						}
						if (stateNode.Attributes["sp"] != null)
						{
							int sp_ = Convert.ToInt32(stateNode.Attributes["sp"].Value);
							targetHero_._sp = sp_;
							// When the actor is one of its own targets, this action's _sp follows
							// the new value.
							if (_btHero != null && targetHero_._iid == _btHero._iid)
							{
								_sp = sp_;
							}
						}
						if (stateNode.Attributes["mp"] != null)
						{
							int mp = Convert.ToInt32(stateNode.Attributes["mp"].Value);
							targetHero_._sp = mp;
							if (_btHero != null && targetHero_._iid == _btHero._iid)
							{
								_sp = mp;
							}
						}
						if (stateNode.Attributes["hp_max_add"] != null)
						{
							int hpMaxAdd = Convert.ToInt32(stateNode.Attributes["hp_max_add"].Value);
							// Uses the _hp and _maxHp values set by earlier attributes of this
							// same node, so the order of these checks matters.
							targetHero_._heroCmpt.ShowHpChange(Time.time, BtHero.HpVarType.Invalid, hpMaxAdd, 0, false, 
							                                       targetHero_._hp, targetHero_._maxHp);
						}
						if (stateNode.Attributes["sp_add"] != null)
						{
							int spAdd = Convert.ToInt32(stateNode.Attributes["sp_add"].Value);
							targetHero_._heroCmpt.ShowSpChange(Time.time, false, spAdd);
							// The sp gauge is scaled by 100 and capped; for example, sp 150 fills
							// it at 1.0. The mp gauge below uses _maxSp instead.
							targetHero_._btHeroUi.SetGauge(BtHeroUi.GaugeType.Sp, Mathf.Min(targetHero_._sp / 100.0f, 1.0f), 
							                               0f, Time.time+0.5f, 0.5f);
						}
						if (stateNode.Attributes["mp_add"] != null)
						{
							int mpAdd = Convert.ToInt32(stateNode.Attributes["mp_add"].Value);
							targetHero_._heroCmpt.ShowSpChange(Time.time, true, mpAdd);
							targetHero_._btHeroUi.SetGauge(BtHeroUi.GaugeType.Sp, Mathf.Min((float)targetHero_._sp / (float)targetHero_._maxSp, 1.0f), 
							                               0f, Time.time+0.5f, 0.5f);
						}
					}
				}
			}
		}
	}
	
	public override bool IsEnd()
	{
		if (_curTargetGroupIdx >= _targetGroupList.Count)
		{
			return true;
		}
		return false;
	}
}
