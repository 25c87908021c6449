/*
 * Static helpers for TargetAct. They choose the act hero's facing and attack animation, spend SP,
 * and turn viewer frame data into hit times. OnActionTarget reads a hero or cell target node,
 * passes HP change, evade and summon data to the viewer, and registers summon and death events. It
 * returns the hit time that TargetAct stores for that node.
 */
using UnityEngine;
using System.Xml;

public class TargetActUtil
{
	////////////////////////////////////////////////////
	// 타겟 상대적인 위치
	////////////////////////////////////////////////////
	public enum TargetRelativePos
	{
		/// <summary>
		/// Where a target sits relative to the act hero; the value is None unless the two are
		/// orthogonally adjacent.
		/// </summary>
		None = 0,
		Front,
		Up,
		Down
	}

	/// <summary>
	/// Seconds added to event-damage triggers. TargetAct also adds it to a guarded hero's hit,
	/// after the hero it covers.
	/// </summary>
	public const float kEventDamageDataDelay = 0.3f;

	//==============================     
	// 함수      : GetTargetRelativePos
	//==============================  
	public static TargetRelativePos GetTargetRelativePos(BtPos heroPos, BtPos targetPos)
	{
		// Manhattan distance 1 means adjacent. A smaller y is Up, a larger y is Down, and the same
		// row is Front. Example: hero (2,3) with target (2,2) gives Up, and target (3,3) gives
		// Front. Target (3,2) is diagonal at distance 2, so None.
		if(Mathf.Abs(heroPos._x - targetPos._x) + Mathf.Abs(heroPos._y - targetPos._y) == 1)
		{
			if(targetPos._y < heroPos._y)
			{
				return TargetRelativePos.Up;				
			}
			else if(targetPos._y > heroPos._y)
			{
				return TargetRelativePos.Down;
			}
			else
			{
				return TargetRelativePos.Front;				
			}
		}

		return TargetRelativePos.None;
	}

	//==============================     
	// 함수      : GetAttackAniName
	//============================== 
	public static string GetAttackAniName(int heroClass, TargetRelativePos targetRelativePos, string defaultAniName, bool isLongRangeAttackerCloseAttack)
	{
		// Close attacks by a long-range hero always use Attack_C. Otherwise a generic Attack
		// becomes Attack_F, and only warriors switch to Attack_U or Attack_D for Up or Down
		// targets. Other names pass through unchanged.
		if(isLongRangeAttackerCloseAttack == true)
		{
			return "Attack_C";
		}
		
		string aniName = defaultAniName;
		
		if(aniName == "Attack")
		{
			aniName = "Attack_F";
			if(heroClass == (int)CommonConstants.EN_CLASS_TYPE.WARRIOR)
			{
				if(targetRelativePos == TargetRelativePos.Up)
				{
					aniName = "Attack_U";
				}
				else if(targetRelativePos == TargetRelativePos.Down)
				{
					aniName = "Attack_D";
				}
			}
		}

		return aniName;
	}

	//==============================     
	// 함수      : SpConsumption
	// 인수      :
	//   - hero
	//   - resultSp
	//============================== 
	public static void SpConsumption(BtHero hero, int resultSp = -1)
	{
		// An explicit resultSp (not -1) becomes the new SP. Otherwise warriors and assassins pay
		// 100, floored at 0 (70 becomes 0). Archers and ARROGANCE_BATTER pay _skillCost only when
		// it is above 0, clamped to 0 with an error log. Other classes assert. SetSp runs only on
		// a change.
		int newSp = hero._sp;
		if(resultSp != -1)
		{
			newSp = resultSp;
		}
		else
		{
			// sp 차등 소모
			switch(hero._classType)
			{
			case (int)CommonConstants.EN_CLASS_TYPE.WARRIOR:
			case (int)CommonConstants.EN_CLASS_TYPE.ASSASSIN:
				newSp = System.Math.Max(hero._sp - 100, 0);
				break;
			case (int)CommonConstants.EN_CLASS_TYPE.ARCHER:
			case (int)CommonConstants.EN_CLASS_TYPE.ARROGANCE_BATTER:
				// 쿨타임이라면
				if(hero._skillCost > 0)
				{
					newSp = hero._sp - hero._skillCost;
					if(newSp < 0)
					{
						Debug.LogError(string.Format("sp error. newSp({0}) = hero._sp({1}) - hero._skillCost({2})", newSp, hero._sp, hero._skillCost));
						newSp = 0;
					}
				}
				break;
			default:
				Util.Assert(false, hero._classType.ToString());
				break;
			}
		}

		
		if(newSp != hero._sp)
		{
			hero.SetSp(newSp, false);
		}
	}

	//==============================     
	// 함수      : GetHitTime
	//==============================     
	public static float GetHitTime(float preDur, XmlNode targetHeroNode)
	{
		XmlNode aniNode = targetHeroNode["ani"];
		// Frames count at 30 per second: preDur 0.4 and frame 15 give Time.time + 0.9.
		float hitTime = Time.time + preDur + System.Convert.ToSingle(aniNode.Attributes["frame"].Value) / 30f;
		return hitTime;
	}
	
	//==============================     
	// 함수      : OnActionTarget
	//==============================     
	public static float OnActionTarget(HeroActPart.TargetAct targetActObj, float preDur, XmlNode targetEntityNode, XmlNode viewerTargetHeroNode, TargetRelativePos targetRelativePos, int targetIdx)
	{
		BtHero actionHero = targetActObj._parentAction._btHero;
		
		float hitTime = GetHitTime(preDur, viewerTargetHeroNode);
		
		if(targetEntityNode.Name == "hero")
		{
			string targetHeroIid = targetEntityNode.Attributes["iid"].Value;
			BtHero targetHero = Pj1._battlePlayer.GetHero(targetHeroIid);
			
			BtUtil.TargetHeroActionExceptionType targetHeroActionExceptionType = BtUtil.GetTargetHeroActionExceptionType(targetEntityNode);
			
			// hp
			int resultHp = (targetEntityNode.Attributes["hp"] != null) ? Util.ToInt32(targetEntityNode.Attributes["hp"].Value) : targetHero._hp;
			
			// hp 변화
			BtHero.HpVarType hpVarType = BtHero.HpVarType.Invalid;
			int damage = 0;
			
			int damageEx = 0;
			
			// damage
			if(targetEntityNode.Attributes["damage"] != null || targetEntityNode.Attributes["damage_ex"] != null)
			{
				hpVarType = BtHero.HpVarType.Damage;

				// damage
				if(targetEntityNode.Attributes["damage"] != null)
				{
					damage = Util.ToInt32(targetEntityNode.Attributes["damage"].Value);
				}

				damageEx += (targetEntityNode.Attributes["damage_ex"] != null) ? Util.ToInt32(targetEntityNode.Attributes["damage_ex"].Value) : 0;
			}
			
			// heal
			if(targetEntityNode.Attributes["heal"] != null)
			{
				// A node may carry damage or heal, not both. For heal, damage holds the healed
				// amount.
				Util.Assert(hpVarType == BtHero.HpVarType.Invalid, string.Empty);
				hpVarType = BtHero.HpVarType.Heal;
				damage = Util.ToInt32(targetEntityNode.Attributes["heal"].Value);
			}
			
			if(targetEntityNode.Attributes["cheer"] != null)
			{
			}
			
			bool isEvade = (targetEntityNode.Attributes["evade"] != null && targetEntityNode.Attributes["evade"].Value == "1") ? true : false;
			
			bool isSkillAction = (targetActObj._parentAction._skillCode != 0);

			// # 소환 처리
			bool doSummon = false;
			// A summon is placed and moved to its master's side only when it has 0 HP now and the
			// node gives a positive HP. Its appear event then uses the viewer's hit time.
			if(targetEntityNode.Attributes["summon"] != null && targetEntityNode.Attributes["summon"].Value == "1")
			{
				Util.Assert(targetHero._summonMasterIid != "0", string.Empty);

				if(targetHero._hp == 0 && resultHp > 0)
				{
					int x = Util.ToInt32(targetEntityNode.Attributes["x"].Value);
					int y = Util.ToInt32(targetEntityNode.Attributes["y"].Value);
					targetHero.SetPos(new BtPos(x, y));

					// 진영 변경
					BtHero.Side side = Pj1._battlePlayer.GetHero(targetHero._summonMasterIid).GetSide();
					targetHero.SetSide(side);
					
					doSummon = true;
				}
			}

			float viewerTargetHeroHitTime = HtHeroActionViewer.OnActionTargetHero(preDur, actionHero._classType, Util.GetHeroPersonCode(actionHero._heroCode), targetRelativePos, targetActObj._parentAction._btHero._heroCmpt, targetHero._heroCmpt, viewerTargetHeroNode, resultHp, targetHero._maxHp, hpVarType, damage, damageEx, targetActObj._parentAction._isCritical, isEvade, isSkillAction, targetIdx, targetEntityNode, targetHeroActionExceptionType);
			
			if(doSummon == true)
			{
				Pj1._battlePlayer.RegisterBattleEvent(new BattleEvent(BattleEvent.Type.SummonAppear, targetHeroIid, viewerTargetHeroHitTime));
			}
			
			// For heroes, the returned time is the viewer's hit time instead of the GetHitTime
			// value.
			hitTime = viewerTargetHeroHitTime;
			
			if(resultHp <= 0)
			{
				// HP at or below 0 registers a death event 0.5 s after the hit.
				Pj1._battlePlayer.RegisterBattleEvent(new BattleEvent(BattleEvent.Type.Death, targetHeroIid, viewerTargetHeroHitTime + 0.5f));
			}
			
			///////////////////////////////////////////////////////
			// 이벤트
			///////////////////////////////////////////////////////
			XmlNodeList eventNodeList = targetEntityNode.SelectNodes("./evt");
			foreach(XmlNode evtNode in eventNodeList)
			{
				string evtDesc = evtNode.Attributes["desc"].Value;
				
				HtHeroActionViewer.EventDamageData data = new HtHeroActionViewer.EventDamageData();
				// Each evt child is queued for the viewer at now + preDur + 0.3 s, independent of
				// the hit time.
				data._triggerTime = Time.time + preDur + kEventDamageDataDelay;
				data._evtDescData = new EvtDescData(evtDesc);
				data._viewerTargetHeroNode = viewerTargetHeroNode;
				HtHeroActionViewer._eventDamageDataList.Add(data);
			}
		}
		else if(targetEntityNode.Name == "cell")
		{
			// # 방향
			int actionHeroIndirection             = actionHero._heroCmpt.transform.Find("DirDependent").transform.localScale.x > 0 ? 1 : -1;
			int antiActionHeroIndirection         = (actionHeroIndirection == 1) ? -1 : 1;
			
			int x = Util.ToInt32(targetEntityNode.Attributes["x"].Value);
			int y = Util.ToInt32(targetEntityNode.Attributes["y"].Value);
			Vector3 scrPos = Util.GetScrPos(x, y, 1f);
			
			HtHeroActionViewer.OnActionTargetCell(preDur, viewerTargetHeroNode, scrPos, antiActionHeroIndirection, targetIdx);
		}

		return hitTime;
	}
}
