/*
 * Keeps one battle hero's client state (hp, sp or mp, side, facing, states and state skills) in
 * step with hero XML nodes, and mirrors it onto a scene component, a gauge UI and effect objects.
 * Init builds everything from a node and must run before any other call. Uninit releases what Init
 * created. Later nodes come in through ApplyAsState, ApplyHitResultHp and ApplyHitResultEtc, which
 * pass the values to ApplyState, ApplyHp and SetSp. ApplyState and ApplyHp also change other
 * heroes found through Pj1._battlePlayer: their state-skill lists, and the hp of summons this hero
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.IO;

public class BtHero
{
    /// <summary>
    /// Gauge scale for the Knight and Warrior classes: SetSp divides by this constant instead of
    /// _maxSp, so sp 50 fills half the gauge and 100 or more shows the full sprite.
    /// </summary>
    public const int kSpGuageFullValue = 100;

    public BtHeroCmpt _heroCmpt;
    /// <summary>
    /// Parented under the component's "DirDependent" child in Init and hidden there; SetSp shows it
    /// only while a Knight or Warrior gauge is full outside the Prepare state.
    /// </summary>
    public GameObject _boostingFx;
    public BtHeroUi _btHeroUi;

	//초기 좌우는 사용자 조작에 의해 변경 가능하다. 이러한 변경 후 초기 진영 정보를 보관 (PvP는 진영 개념 없음)
    private Side _originSide;
	
	// 영웅의 진영, 상시
    private Side _side;

	public int _clothed_index;  // skin code
	
    /// <summary>
    /// -1 marks a value not yet read; ApplyHp treats an incoming -1 hp as "keep the current hp",
    /// and SetSp asserts against -1.
    /// </summary>
    public int _level = -1;
    public string _name = string.Empty;

	public string _iid;
	public uint _heroCode;
    public int _maxHp = -1;
    public int _hp = -1;

	//imported excel data
	public int _classType = 0;
	public int _armType = 0;

    public int _sp = -1;
    /// <summary>
    /// Replaced by sp_max or mp_max in Init, but read only by the gauge of classes other than
    /// Knight and Warrior.
    /// </summary>
    public int _maxSp = kSpGuageFullValue;
	public string _skillCode = null;
	/// <summary>
	/// Stays 1 when the hero has no skill code; SetSp switches the mana sprite once sp reaches this
	/// cost.
	/// </summary>
	public int _skillCost = 1;

    public HeroMover _heroMover;

    // 영웅의 좌/우 방향 정보, 영웅의 마지막 캐스팅팅 방향임
    public float _resDirection = 1f;

    public string _summonMasterIid = "0";  // 돌격대/소환수인 경우, 돌격대/소환수를 통솔하는 주인 영웅의 식별자.

    /// <summary>
    /// Holds ids whose target is this hero and also ids this hero cast on others, because
    /// ApplyState on the target calls AddStateSkill on the attacker as well.
    /// </summary>
    public List<StateSkillId> _appliedStateSkillIdList = new List<StateSkillId>();
    /// <summary>
    /// Last value passed to the state effect manager, so "extra_buff_fx" is started or ended only
    /// when the wanted value changes.
    /// </summary>
    private bool _extra_buff_fx_applied = false;

    //
    // API
    //

	public void Init(XmlNode heroNode, Side side, int skinCode)
	{
		// Init reads identity and hp first, then table data, then builds the component, which
		// needs the iid and skin. After that come the effect, UI, mover and side, then states and
		// sp, and last the dead-hero handling. The hp and hp_max attributes are read without a
		// null check, so they must be present.
		if (heroNode.Attributes["iid"] != null)
		{
			this._iid = heroNode.Attributes["iid"].Value;
		}

		if (heroNode.Attributes["code"] != null)
		{
			uint codeValue = System.Convert.ToUInt32(heroNode.Attributes ["code"].Value);
			// A code set earlier must match the node's code; on a first Init _heroCode is 0 and
			// the check is skipped.
			if (this._heroCode != 0) {			
				Util.Assert (codeValue == this._heroCode);
			}
			this._heroCode = codeValue;
		}
		
		if (heroNode.Attributes["level"] != null)
		{
			this._level = Util.ToInt32(heroNode.Attributes["level"].Value);
		}

		this._hp = Util.ToInt32( heroNode.Attributes["hp"].Value );
		this._maxHp = Util.ToInt32( heroNode.Attributes["hp_max"].Value );
		this._name = TableData.GetStr( "db_hero", _heroCode.ToString(), "name" );
				
		// Knight is the fallback class when db_hero has no "class" value for this code; _armType
		// then keeps 0.
		this._classType = (int)HeroData.Class.Knight;
		if (TableData.IsExist("db_hero", _heroCode.ToString(), "class"))
		{
			this._classType = TableData.GetInt("db_hero", _heroCode.ToString(), "class" );		
			this._armType = TableData.GetInt("db_hero", _heroCode.ToString(), "arm_type" );		
		} else {
			Debug.LogError(string.Format("BtHero Failed. HeroCode({0}) is not exist in db_hero.", _heroCode));
		}

		this._clothed_index = skinCode;
		uint heroPersonCode = Util.GetHeroPersonCode(this._heroCode.ToString());
		this._heroCmpt = BtHeroCmpt.Create(heroPersonCode, System.Convert.ToUInt32(this._iid), this._clothed_index);

		// Only x is checked; when x is present, y is expected too.
		if (heroNode.Attributes ["x"] != null) {
			int newPosX = Util.ToInt32 (heroNode.Attributes ["x"].Value);
			int newPosY = Util.ToInt32 (heroNode.Attributes ["y"].Value);

			this._heroCmpt.SetPos(new BtPos(newPosX, newPosY));
		}

        Transform boostingFxTr = this._heroCmpt.transform.Find("DirDependent");
        this._boostingFx = Util.SetParent(boostingFxTr.gameObject, Util.CreateGameObject(ResourcesBundle.Load("BattleFx/FXOBJ_Boosting"), null, true), true, true, true);
        this._boostingFx.SetActive(false);

		// The UI is built before ApplyState and SetSp below, because both write to it.
		this.InitBtHeroUi(side);

		this._heroMover = new HeroMover(this);

		// The first SetSide also records _originSide, since it still holds its default Invalid
		// (0).
		this.SetSide(side);

		if (heroNode.Attributes["state"] != null)
		{
			// Initial states go through the same path as later updates, so state-skill icons and
			// the extra buff effect are set up here too.
			this.ApplyState(heroNode.Attributes["state"].Value, this.GetStateSkillsInfoStr(heroNode), null, false);
		}

		// Knight and Warrior read sp and the "u_skill" column. Other classes, and a Knight or
		// Warrior node without sp, read mp and "m_skill". A Warrior node with only mp therefore
		// takes the mp branch.
		int? initSp = null;
		if ((this._classType == (int)HeroData.Class.Knight || this._classType == (int)HeroData.Class.Warrior) && heroNode.Attributes["sp"] != null)
		{
			initSp = Util.ToInt32(heroNode.Attributes["sp"].Value);
			if (heroNode.Attributes["sp_max"] != null)
			{
				this._maxSp = Util.ToInt32(heroNode.Attributes["sp_max"].Value);
			}

			this._skillCode = TableData.GetStr("db_hero", this._heroCode.ToString(), "u_skill");
		}
		else if (heroNode.Attributes["mp"] != null)
		{
			initSp = Util.ToInt32(heroNode.Attributes["mp"].Value);
			if (heroNode.Attributes ["mp_max"] != null) {
				this._maxSp = Util.ToInt32(heroNode.Attributes["mp_max"].Value);
			}

			this._skillCode = TableData.GetStr("db_hero", this._heroCode.ToString(), "m_skill");
		}

		// The cost is read only for a non-empty code other than "0"; otherwise it stays at 1.
		if (this._skillCode != null && this._skillCode.Length > 0 && this._skillCode != "0")
		{
			this._skillCost = TableData.GetInt( "db_skill", this._skillCode.ToString(), "cost" );
		}

		// Set once the maximum and the skill cost are read, as the gauge and its sprite use both.
		if (initSp != null)
		{
			this.SetSp(initSp.Value, true);
		}

		Ani.Play(this._heroCmpt._heroModelGo.GetComponent<SkeletonAnimation>(), HeroAction.kIdleAniName);

		//사망할 경우 다르게 초기화한다. 사망하면 영웅은 보이지 않으며 행동하지도 않는다.
		if (this._hp <= 0)
		{
			// Negative hp is clamped to 0, the exact value that ApplyHp and Update test for death.
			this._hp = 0;
			this._heroCmpt.gameObject.SetActive(false);
			this._btHeroUi._heroUiGo.SetActive(false);
		}

		if ( heroNode.Attributes["summon_master_iid"] != null )
		{
			this._summonMasterIid = heroNode.Attributes["summon_master_iid"].Value;
		}
	}
	
	public void Uninit() {
		// Afterwards _btHeroUi, _heroCmpt and _heroMover are null, so no Update or Apply call may
		// follow on this hero.
		this.UninitBtHeroUi();

        UnityEngine.Object.Destroy(this._boostingFx);
        this._boostingFx = null;

        BtHeroCmpt.Release(this._heroCmpt);
        this._heroCmpt = null;
		
		this._heroMover = null;
	}

	//
    // 내부 함수
    //

	private void InitBtHeroUi(Side heroSide)
	{
		this._btHeroUi = new BtHeroUi();
		// The UI is attached to the battle UI page and is told the class, so it can lay out the
		// gauge.
		this._btHeroUi.Init(this, heroSide, Pj1._battlePlayer._newBattleUi._pageGo, this._classType);
		this._btHeroUi.SetLevelTextOnGaugeUi(this._level, this._heroCode);
		// Zero times set the gauge at once; for example, hp 300 of 1200 shows 0.25.
		this._btHeroUi.SetGauge(BtHeroUi.GaugeType.Hp, this._hp / (float)this._maxHp, 0f, 0f, 0f);
	}

	private void UninitBtHeroUi()
	{
		this._btHeroUi.Uninit();
		this._btHeroUi = null;
	}

	public SkeletonAnimation GetHeroSkelAni()
	{
		return this._heroCmpt._heroModelGo.GetComponent<SkeletonAnimation>();
	}

	public string GetStateSkillsInfoStr(XmlNode heroNode)
	{				
		string applyStateSkillInfoStr = string.Empty;
		// Returns the "state_skill" attribute, or an empty string. When the attribute is absent,
		// it asserts that no "state_skill" child elements exist, so that form is not parsed.
		if (heroNode.Attributes["state_skill"] != null)
        {
            applyStateSkillInfoStr = heroNode.Attributes["state_skill"].Value;
        }
        else
        {
            //state_skill 에 해당하는 xml list
            int iHeroIid = System.Convert.ToInt32(this._iid);
            XmlNodeList xmlStateSkillInfos = heroNode.SelectNodes("state_skill");
            Util.Assert( xmlStateSkillInfos.Count == 0, "reconsider the following code");
        }
		return applyStateSkillInfoStr;
	}
	
	/// <summary>
	/// ApplyState compares the old and new state sets before handing the new set to the component,
	/// because the comparisons read the old set from that component. It then compares the
	/// state-skill ids for this hero with the new list, removing and adding ids on this hero and on
	/// their attacker. Last, it passes any turn-order change to the turn-order UI.
	/// </summary>
	public void ApplyState(string newStateStrSet, string stateSkillsInfoStr, string changedTurnOrderIidListStr = null, bool isDeathStateReset = false)
	{
		// ★적용 순서 매우 중요.

		string oldStateStrSet = this._heroCmpt._stateStrSet;

        // Contains is a substring test; a toggle means "betray" appears in exactly one of the two
        // sets. For example, "stunned" to "stunned,betray" moves a Left hero to Right.
        if (oldStateStrSet.Contains(State.betray.ToString()) != newStateStrSet.Contains(State.betray.ToString()))
        {
			//저주.채무상환.도주를 경험한 영웅은 유령이다.
			//행동 가능한 영웅은 Summon(돌격대/소환수)을 소환할 수 있는데,
			//원래의 진영/영웅이 아니게 된 유령에겐 Summon/SummonMaster관계를 유지할 수 없다.

			if (isDeathStateReset == false)
			{
				Side newSide = (this._side == Side.Left) ? Side.Right : Side.Left;

				this.SetSide(newSide);

				//기존의 Summon들에게 닥치는 대로 메지력을 가해 날려버린다.
				List<BtHero> allHeroList = Pj1._battlePlayer.GetHeroList();
				for (int i = 0; i < allHeroList.Count; ++i)
				{
					BtHero otherHero = allHeroList[i];
					// A summon is a living hero whose master iid equals this hero's iid, with "0"
					// meaning no master. Its hp is set directly to 0 rather than through ApplyHp,
					// and a SummonDisappear event is registered at the current time.
					if ( otherHero._summonMasterIid != "0" && otherHero._summonMasterIid == this._iid && 0 < otherHero._hp)
					{
						otherHero._hp = 0;
						Pj1._battlePlayer.RegisterBattleEvent( new BattleEvent(BattleEvent.Type.SummonDisappear, otherHero._iid, Time.time));
					}
				}
			}

        }

        if (oldStateStrSet.Contains(State.invisible.ToString()) != newStateStrSet.Contains(State.invisible.ToString()))
        {
            SkeletonAnimation aniComponent = this._heroCmpt._heroModelGo.transform.GetComponent<SkeletonAnimation>();
            if (newStateStrSet.Contains(State.invisible.ToString()))
            {
                // Half alpha while invisible. On release, alpha returns to 1 and a release effect
                // plays, facing the way the sign of the DirDependent scale shows.
                aniComponent.skeleton.a = 0.5f;
            }
            else
            {
                aniComponent.skeleton.a = 1f;

                int dirWorldX = (this._heroCmpt.transform.Find("DirDependent").transform.localScale.x > 0f) ? 1 : -1;
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(Time.time, "FX_Skill_Stealth_Release", this._heroCmpt.transform, dirWorldX));
            }
        }

        // Replaced only after the betray and invisible checks above, which need the old set.
        this._heroCmpt.ApplyState(newStateStrSet);

		List<StateSkillId> newStateSkillIdList = BtUtil.composeStateSkillIdList( System.Convert.ToInt32(this._iid), stateSkillsInfoStr);

        //StateSkill이 지속시간 경과하여 만료되는 경우 대응.
		List<StateSkillId> exireingStateSkillIdList = new List<StateSkillId>();
        // Expired ids are collected first and removed afterwards, because RemoveStateSkill changes
        // the list this foreach walks.
        foreach (StateSkillId appliedStateSkillId in this._appliedStateSkillIdList)
        {
			// Only ids targeting this hero can expire here; ids this hero holds as attacker are
			// removed by the target's own ApplyState.
			if (appliedStateSkillId._targetIid.ToString() != this._iid)
			{
				continue;
			}

            if (newStateSkillIdList.Contains(appliedStateSkillId) == false)
            {
                exireingStateSkillIdList.Add(appliedStateSkillId);
            }
        }
        foreach (StateSkillId rmvStateSkillId in exireingStateSkillIdList)
        {
	 		// For a skill cast by another hero (a non-zero attacker that is not the target), the
	 		// attacker's copy is removed too, so both lists stay in step.
	 		if (rmvStateSkillId._attackerIid != ( rmvStateSkillId._targetIid ))
			{
				if( rmvStateSkillId._attackerIid != 0 )
				{
					BtHero rmvHero = Pj1._battlePlayer.GetHero(rmvStateSkillId._attackerIid.ToString());
					rmvHero.RemoveStateSkill(rmvStateSkillId);
				}
			}
			
            this.RemoveStateSkill(rmvStateSkillId);
        }

        //StateSkill이 상태이상 영역에 적용되는 경우

        foreach (StateSkillId newStateSkillId in newStateSkillIdList)
        {
            // Only ids not already applied are added, so a repeated identical update adds no
            // duplicate icons; the attacker gets its copy by the same rule as removal.
            if (_appliedStateSkillIdList.Contains(newStateSkillId) == false)
            {
				if (newStateSkillId._attackerIid != (newStateSkillId._targetIid))
				{
					if( newStateSkillId._attackerIid != 0 )
					{
						BtHero newHero = Pj1._battlePlayer.GetHero(newStateSkillId._attackerIid.ToString());
						newHero.AddStateSkill(newStateSkillId);
					}
				}

                this.AddStateSkill(newStateSkillId);
            }
        }

        if (changedTurnOrderIidListStr != null)
        {
            List<uint> changedTurnOrderIidList = BattleUi.ComposeTurnOrderIIdList(changedTurnOrderIidListStr);
            // The turn-order UI receives this hero's iid with the new order list.
            Pj1._battlePlayer._newBattleUi._turnOrderUiMgr.ApplySlow(System.Convert.ToUInt32(this._iid), changedTurnOrderIidList);
        }
	}
	
	private void UpdateExtraStateBuffFx() {
		// The UI decides from the whole applied list whether the effect should show.
		bool isShowExtraBuffFx = _btHeroUi.IsShowExtraBuffFx(_appliedStateSkillIdList);
		if (isShowExtraBuffFx != _extra_buff_fx_applied) {
			if (isShowExtraBuffFx) {
				_heroCmpt._stateFxMgr.StartState("extra_buff_fx");
			}
			else {
				_heroCmpt._stateFxMgr.EndState("extra_buff_fx");
			}
			_extra_buff_fx_applied = isShowExtraBuffFx;
		}
	}
	
	public void AddStateSkill(StateSkillId newStateSkillId)
	{
		// No duplicate check here; ApplyState filters before calling.
		this._appliedStateSkillIdList.Add(newStateSkillId);
		this._btHeroUi.AddStateSkillIcon(newStateSkillId);
		UpdateExtraStateBuffFx();
	}

    public void RemoveStateSkill(StateSkillId rmStateSkillId)
    {
        // Removes the first equal entry and asserts one was present.
        bool isRemoved = this._appliedStateSkillIdList.Remove(rmStateSkillId);
        Util.Assert(isRemoved);
		this._btHeroUi.RemoveStateSkillIcon(rmStateSkillId);
		UpdateExtraStateBuffFx();
	}

    //Hp Gauge는 영웅과 생존 %가 동기화되지 않는다.
    public void ApplyHp(int paramNewHp)
    {
        // -1 means "keep the current hp". For example, ApplyHp(-1) with _hp 0 runs the death path
        // again. The assert catches a current hp that is still -1.
        int actNewHp = paramNewHp;
        if (actNewHp == -1)
        {
            actNewHp = this._hp;
        }

        Util.Assert(actNewHp != -1);
        this._hp = actNewHp;
        // Only exactly 0 counts as death. The empty state set with isDeathStateReset true drops
        // every state, but a "betray" that is removed does not flip the side.
        if (this._hp == 0)
        {
            //사망하면 모든 상태를 Reset 한다
            this.ApplyState(string.Empty, null, null, true);
			
			// 서머너 다 죽여버림.....

			List<BtHero> allHeroList = Pj1._battlePlayer.GetHeroList();
			// The death reset skips the summon cleanup inside ApplyState, so it is done here for
			// this hero's summons.
			for (int i = 0; i < allHeroList.Count; ++i)
			{
				BtHero otherHero = allHeroList[i];
				if (0 < otherHero._hp && otherHero._summonMasterIid != "0" && otherHero._summonMasterIid == this._iid)
				{
					otherHero._hp = 0;
					Pj1._battlePlayer.RegisterBattleEvent( new BattleEvent(BattleEvent.Type.SummonDisappear, otherHero._iid, Time.time));
				}
			}
        }
    }

    public void ApplyAsState(XmlNode heroNode)
    {
        // Reflected damage means the node removes "betray" that the component currently shows.
        // Only then are the hit animation and the black-magic effect queued, and only when both hp
        // and damage are present.
        bool isReflectedDamage = false;
        {
            // The "state" attribute is required here.
            string newStateStrSet = heroNode.Attributes["state"].Value;
            string oldStateStrSet = this._heroCmpt._stateStrSet;
            if (oldStateStrSet.Contains(State.betray.ToString()) && !newStateStrSet.Contains(State.betray.ToString()))
            {
                //relashioship 녹아웃 이팩트는 FX_Black_Magic 계열 입니다.
                isReflectedDamage = true;
            }
        }

        bool isHitAniPlayed = false;
        if (isReflectedDamage)
        {
            if (heroNode.Attributes["hp"] != null)
            {
                if (heroNode.Attributes["damage"] != null)
                {
                    float curTime = Time.time;

					int dirWorldX = (_heroCmpt.transform.Find("DirDependent").transform.localScale.x > 0f) ? 1 : -1;

					// Hit_Skill is followed by Death only when the hp string is exactly "0";
					// otherwise it returns to idle.
					Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni( curTime, this._heroCmpt._heroModelGo.GetComponent<SkeletonAnimation>(), 
                        "Hit_Skill", heroNode.Attributes["hp"].Value != "0" ? HeroAction.kIdleAniName : "Death" ));

                    isHitAniPlayed = true;

                    string fxString = "FX_Skill_Black_Magic_Hit_Critical";

					Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(curTime, fxString, _heroCmpt.transform, dirWorldX));
				}
            }
        }
    
        // States are applied before hp, so if the new hp is 0, ApplyHp's death reset clears the
        // states just applied.
        this.ApplyState (heroNode.Attributes ["state"].Value, this.GetStateSkillsInfoStr(heroNode), 	(heroNode.Attributes["changed_turn_order_iid_list"] != null ? heroNode.Attributes["changed_turn_order_iid_list"].Value : null));

        if (heroNode.Attributes["hp"] != null)
        {
            int oldHp = this._hp;
            int newHp = Util.ToInt32(heroNode.Attributes["hp"].Value);
            this.ApplyHp(newHp);
            // The hp change shows only when hp actually changes. It shows the damage amount only
            // for reflected damage with a "damage" attribute, and otherwise uses the Invalid type
            // with 0.
            if (newHp != oldHp)
            {
                if (isReflectedDamage && heroNode.Attributes["damage"] != null)
                {
                    int damage = Util.ToInt32(heroNode.Attributes["damage"].Value);

                    this._heroCmpt.ShowHpChange(Time.time, HpVarType.Damage, damage, 0, false, this._hp, this._maxHp);
                }
                else
                {
                    this._heroCmpt.ShowHpChange(Time.time, HpVarType.Invalid, 0, 0, false, this._hp, this._maxHp);                    
                }

                // Queues Death only when the reflected branch above has not already queued it.
                if (newHp <= 0 && isHitAniPlayed == false)
                {
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(Time.time, this._heroCmpt._heroModelGo.GetComponent<SkeletonAnimation>(), "Hit_Skill", "Death"));
                }
            }
        }

        if (heroNode.Attributes["sp"] != null || heroNode.Attributes["mp"] != null)
        {
			// sp is preferred over mp here whatever the class, unlike Init and ApplyHitResultEtc,
			// which choose by class.
			int newSp = System.Convert.ToInt32((heroNode.Attributes["sp"] != null) ? heroNode.Attributes["sp"].Value : heroNode.Attributes["mp"].Value);
            SetSp ( newSp );
        }


        if (heroNode.Attributes["applied_state_skill"] != null)
        {
            // These ids only make existing icons wriggle; the applied list is not changed.
            List<StateSkillId> stateSkillIdList = BtUtil.composeStateSkillIdList(System.Convert.ToInt32(this._iid), heroNode.Attributes["applied_state_skill"].Value);
            for (int i = 0; i < stateSkillIdList.Count; ++i)
            {
                this._btHeroUi.WriggleStateSkillIcon(stateSkillIdList[i]);
            }
        }
    }

    public void ApplyHitResultHp(XmlNode targetEntityNode)
    {
        // The node must be this hero's own "hero" element.
        Util.Assert(targetEntityNode.Name == "hero");
        Util.Assert(targetEntityNode.Attributes["iid"].Value == this._iid);
        if (targetEntityNode.Attributes["hp"] != null)
        {
            int newHp = Util.ToInt32(targetEntityNode.Attributes["hp"].Value);
            this.ApplyHp(newHp);
        }
    }

    public void ApplyHitResultEtc(BtHero actHero, XmlNode targetHeroNode, float targetActEndTime)
    {
        // Same class rule as Init: Knight and Warrior take sp, and everything else takes mp.
        if ((this._classType == (int)HeroData.Class.Knight || this._classType == (int)HeroData.Class.Warrior) && targetHeroNode.Attributes["sp"] != null)
        {
            int newSp = Util.ToInt32(targetHeroNode.Attributes["sp"].Value);
            this.SetSp(newSp);
        }
        else if (targetHeroNode.Attributes["mp"] != null)
        {
            int newSp = Util.ToInt32(targetHeroNode.Attributes["mp"].Value);
            this.SetSp(newSp);
        }

        if (targetHeroNode.Attributes["x"] != null)
        {
            BtPos moveDstPos;
            moveDstPos._x = System.Convert.ToInt32(targetHeroNode.Attributes["x"].Value);
            moveDstPos._y = System.Convert.ToInt32(targetHeroNode.Attributes["y"].Value);

            // The move lasts at most 0.15 s and otherwise the time left before the target's act
            // ends; for example, an end 0.1 s away gives 0.1 s. The assert needs that end to be in
            // the future.
            float timeForMove = Mathf.Min(0.15f, targetActEndTime - Time.time);
            Util.Assert(timeForMove > 0f);
            this._heroMover.Activate(moveDstPos, timeForMove);
        }

        if (targetHeroNode.Attributes["hp"] != null)
        {
            int newHp = Util.ToInt32(targetHeroNode.Attributes["hp"].Value);
            this.ApplyHp(newHp);
        }
    }

	public void SetSp(int newSp, bool setGaugeImmediately = false )
	{
		// An unchanged value returns early, leaving the gauge and sprites as they are.
		Util.Assert(newSp != -1);
		if (newSp == this._sp)
			return;

		this._sp = newSp;

		// Knight and Warrior scale by the constant and clamp to 1, so sp 150 shows a full gauge
		// and the full sprite. The animated form ends 0.5 s from now; the immediate form passes
		// zeros.
		if(this._classType == (int)HeroData.Class.Knight || this._classType == (int)HeroData.Class.Warrior)
        {
            if (setGaugeImmediately == false)
            {
                this._btHeroUi.SetGauge(BtHeroUi.GaugeType.Sp, Mathf.Min(this._sp / (float)kSpGuageFullValue, 1f), 0f, Time.time + 0.5f, 0.5f);
            }
            else
            {
                this._btHeroUi.SetGauge(BtHeroUi.GaugeType.Sp, Mathf.Min(this._sp / (float)kSpGuageFullValue, 1f), 0f, 0f, 0f);
            }
	        if (this._sp >= kSpGuageFullValue)
	        {
	            this._btHeroUi._gaugeTr.Find("Sprite_Sp_Full").gameObject.SetActive(true);
	
	            // With no current battle state, or during Prepare, the boosting effect keeps
	            // whatever visibility it had.
	            if (Pj1._battlePlayer._curState != null && Pj1._battlePlayer._curState.GetStateType() != BtBaseState.Type.Prepare)
	            {
	                this._boostingFx.SetActive(true);
	            }      
			}
	        else
	        {
	            this._btHeroUi._gaugeTr.Find("Sprite_Sp_Full").gameObject.SetActive(false);
	            this._boostingFx.SetActive(false);
	        }
	    }
		else
		{
			// Other classes scale by _maxSp: mp 30 of 60 shows 0.5. Their full sprite is always
			// off, and the foreground turns "battle_mana" once sp reaches the skill cost, and
			// "battle_gage_dis" below it.
			if (setGaugeImmediately == false)
			{
				this._btHeroUi.SetGauge(BtHeroUi.GaugeType.Sp, Mathf.Min(this._sp / (float)this._maxSp, 1f), 0f, Time.time + 0.5f, 0.5f);
			}
			else
			{
				this._btHeroUi.SetGauge(BtHeroUi.GaugeType.Sp, Mathf.Min(this._sp / (float)this._maxSp, 1f), 0f, 0f, 0f);
			}
			this._btHeroUi._gaugeTr.Find("Sprite_Sp_Full").gameObject.SetActive(false);
			
			UISprite spGaugeFgSprite = this._btHeroUi._gaugeTr.Find("Slider_Sp/Foreground").GetComponent<UISprite>();
			string spGaugeSpriteNm = "battle_gage_dis";
			if(this._sp >= this._skillCost) 
			{
				spGaugeSpriteNm = "battle_mana";
			}
			if(spGaugeFgSprite.spriteName != spGaugeSpriteNm) 
			{
				spGaugeFgSprite.spriteName = spGaugeSpriteNm;
			}
			
		}
    }

    public BtPos GetPos()
    {
        return this._heroCmpt._btPos;
    }

    public void SetPos(BtPos newPos)
    {
        this._heroCmpt.SetPos(newPos);
    }

    public void SetTransformPos(Vector3 newPos)
    {
        this._heroCmpt.transform.position = newPos;
    }
    
    public void SetSide( Side side )
    {
        // Right faces -1 and Left faces +1; Invalid trips the assert but is still stored below.
        if ( side == Side.Right ) //우->좌
        {
            this.SetResDirection( -1 );
        }
        else if ( side == Side.Left ) //좌-> 우
        {
            this.SetResDirection( 1 );
        }
        else
        {
            Util.Assert( false ); //코딩 실수이다.
        }
        
        this._side = side;
        // Set only while still Invalid, so later betray flips keep the starting side.
        if (this._originSide == Side.Invalid)
        {
            this._originSide = side;
        }
    }

    public Side GetSide()
    {
        Util.Assert(this._side != Side.Invalid);
        return this._side;
    }

    public Side GetOriginSide()
    {
        Util.Assert(this._originSide != Side.Invalid);
        return this._originSide;
    }

    public void SetResDirection( float resDir )
    {
        // Only ±1 is accepted; the component receives the same sign as an int.
        Util.Assert((resDir == 1f) || (resDir == -1f));

        this._resDirection = resDir;

        this._heroCmpt.SetDir((this._resDirection==1f)?1:-1);
    }

    public bool IsActionAvailableState()
    {
        // Each name is a substring test on the state set; any one of these four blocks action.
        if (
            (this._heroCmpt._stateStrSet.Contains(State.stunned.ToString())) == true
             || (this._heroCmpt._stateStrSet.Contains(State.stone.ToString())) == true
             || (this._heroCmpt._stateStrSet.Contains(State.gold.ToString())) == true
             || (this._heroCmpt._stateStrSet.Contains(State.freeze.ToString())) == true
            )
            return false;

        return true;
    }

    public String GetStateStrSet()
    {
        return this._heroCmpt._stateStrSet;
    }

    public void Update()
    {
        // Mover and UI advance every frame, alive or dead.
        this._heroMover.Update();
        this._btHeroUi.Update();

        // A dead hero whose object is still active is hidden, with its gauge, once its animation
        // stops, which lets a Death animation finish first.
        if (this._hp == 0)
        {
            GameObject heroGo = this._heroCmpt.gameObject;
            if (heroGo.activeInHierarchy)
            {
                SkeletonAnimation aniComponent = this._heroCmpt._heroModelGo.GetComponent<SkeletonAnimation>();
                if (Ani.IsPlaying(aniComponent) == false)
                {
                    heroGo.SetActive(false);
                    this._btHeroUi.SetGaugeVisible(false);
                }
            }
        }
    }

    public bool IsAlive()
    {
        // Hp 0 or below counts as dead.
        if (this._hp > 0)
        {
            return true;
        }
        return false;
    }

    public bool IsDeath()
    {
        return !this.IsAlive();
    }

	public enum HpVarType
    {
        Invalid,
        Damage,
        Heal,
    }

	public enum Side
	{
		Invalid = 0, //값 char를 string (PK로 사용됨) 으로 바꾸면서, 손쉬운 초기화를 위해 Invalid 값을 0으로 바꿨음
	    Left = 1,
        Right = 2 
	}

    /// <summary>
    /// States are matched by name with ToString and a substring Contains, so a name found inside a
    /// longer one also matches it; "protected_dracula" is inside "m_protected_dracula".
    /// </summary>
    public enum	State
	{
	#region enum State
    stunned ,
    bound ,
    silent ,
    bleeding ,
    poison ,
    shocked ,
    betray ,
    reflection ,
    incurable ,
    aggro ,
    stone ,
    gold ,
    freeze ,
    armored ,
    weak ,
    cerberus_brand ,
    scared ,
    strong ,
    lethal ,
    doomed ,
    blessed ,
    mad ,
    crazy ,
    slow ,
    protected_prev_dmg ,
    m_protected_dracula ,
    protected_dracula ,
    m_protected_spr_atk ,
    agile ,
    revenge ,
    enhanced_hp_max ,
    fast ,
    perceived ,
    fortitude ,
    ignorant ,
    iron ,
    shrink ,
    discouraged ,
    encouraged ,
    recovery ,
    absorbed_phy_def ,
    absorbed_spr_def ,
    cursed ,
    guarded ,
    payback ,
    fascinated ,
    protected_mag_atk ,
    protected_lethal ,
    tough ,
    protected_leader ,
    protected_sprt_atk ,
    invisible ,
    evd ,
    poison_hp_max ,
    blind ,
    buff_disable ,
    #endregion //enum State
}
	
	
}
