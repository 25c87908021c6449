/*
 * Runs the entrance sequence before the fight starts. Activate moves each living hero to one unit
 * above the battle background's z, then schedules two one-shot events for it: an appear animation
 * and, later, a return to its saved z. Update ticks those events and, at a computed time, shows
 * the start-fight page once, plays its sound, shows living heroes' header UIs and turns on
 * boosting effects. IsEnd waits until every event has fired and the end time has passed. Init
 * creates the page hidden and Uninit destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A one-shot timed step. IsDone becomes true after the step has run.
/// </summary>
public abstract class BtPrepareEvent
{
    public abstract void Update();

    public abstract bool IsDone();
}

public class BtPrepareAppearBattle : BtPrepareEvent
{
    private bool _isDone;

    public float _triggerTime;

    public BtHero _btHero;

    public override void Update()
    {
        if (this._isDone)
        {
            return;
        }
        // The step fires on the first Update at or after the trigger time, and later calls do
        // nothing.
        if (Time.time >= this._triggerTime)
        {
            Ani.Play(this._btHero.GetHeroSkelAni(), "Appear_Battle", "Idle_Attack", null);
            this._isDone = true;
        }
    }

    public override bool IsDone()
    {
        return this._isDone;
    }
}

public class BtPrepareZRecover : BtPrepareEvent
{
    private bool _isDone;

    public float _triggerTime;

    public BtHero _btHero;

    /// <summary>
    /// The z position the hero had before Activate moved it.
    /// </summary>
    public float _recoverZ;

    public override void Update()
    {
        if (this._isDone)
        {
            return;
        }
        if (Time.time >= this._triggerTime)
        {
            Vector3 position = this._btHero._heroCmpt.gameObject.transform.position;
            position.z = this._recoverZ;
            this._btHero._heroCmpt.gameObject.transform.position = position;
            this._isDone = true;
        }
    }

    public override bool IsDone()
    {
        return this._isDone;
    }
}

public class BtPrepareState : BtBaseState
{
    private GameObject _uiStartFightPageGo;

    private float _uiStartFightTime;

    /// <summary>
    /// Both times are -1 while the state is inactive.
    /// </summary>
    private float _activeTime = -1f;

    private float _deactiveTime = -1f;

    private List<BtPrepareEvent> _eventList = new List<BtPrepareEvent>();

    public override BtBaseState.Type GetStateType()
    {
        return BtBaseState.Type.Prepare;
    }

    public BtPrepareState(BattlePlayer battle) : base(battle)
    {
    }

    public void Init()
    {
        this._uiStartFightPageGo = Util.AddUiPage("UiPage/UI_StartFight", true, true, true, true);
        this._uiStartFightPageGo.SetActive(false);
    }

    public override void Uninit()
    {
        UnityEngine.Object.Destroy(this._uiStartFightPageGo);
        this._uiStartFightPageGo = null;
    }

    public override void Activate()
    {
        base.Activate();
        this._activeTime = Time.time;
        // Heroes appear at fixed gaps after a lead-in. Assuming Activate at 10, a pre-space of
        // 0.5, a gap of 0.3 and a z-recover delay of 0.4, the hero at index 2 appears at 11.1 and
        // gets its z back at 11.5. The gap is counted by list index, so dead heroes still take up
        // a slot.
        float firstAppearTime = this._activeTime + BattleSetting.kBattlePreparePreSpaceTime;
        // The value starts at the activation time, so with no living hero the UI time and end time
        // are just offsets from activation.
        float lastZRecoverTime = this._activeTime;
        float z = this._battle._battleBgGo.transform.position.z + 1f;
        List<BtHero> heroList = this._battle.GetHeroList();
        for (int i = 0; i < heroList.Count; i++)
        {
            BtHero btHero = heroList[i];
            if (btHero._hp > 0)
            {
                // The header must be visible on entry. It stays hidden until the start-fight
                // moment in Update.
                Util.Assert(btHero._heroCmpt.GetHeroHeaderUi().activeInHierarchy, string.Empty);
                btHero._heroCmpt.GetHeroHeaderUi().SetActive(false);
                float triggerTime = firstAppearTime + BattleSetting.kBattlePrepareAppearGapTime * i;
                float zRecoverTime = triggerTime + BattleSetting.kBattlePrepareZRecoverTime;
                lastZRecoverTime = Mathf.Max(lastZRecoverTime, zRecoverTime);
                BtPrepareAppearBattle btPrepareAppearBattle = new BtPrepareAppearBattle();
                btPrepareAppearBattle._triggerTime = triggerTime;
                btPrepareAppearBattle._btHero = btHero;
                BtPrepareZRecover btPrepareZRecover = new BtPrepareZRecover();
                btPrepareZRecover._triggerTime = zRecoverTime;
                btPrepareZRecover._btHero = btHero;
                // The original z is saved before the hero is moved, so the recover event can put
                // it back.
                btPrepareZRecover._recoverZ = btHero._heroCmpt.gameObject.transform.position.z;
                Vector3 position = btHero._heroCmpt.gameObject.transform.position;
                position.z = z;
                btHero._heroCmpt.gameObject.transform.position = position;
                this._eventList.Add(btPrepareAppearBattle);
                this._eventList.Add(btPrepareZRecover);
            }
            else
            {
                // Dead heroes are given no events and simply play Idle_Attack.
                Ani.Play(btHero.GetHeroSkelAni(), "Idle_Attack", null, null);
            }
        }
        this._uiStartFightTime = lastZRecoverTime + BattleSetting.kBattlePrepareUI_StartFight_modTime;
        this._deactiveTime = lastZRecoverTime + BattleSetting.kBattlePreparePostSpaceTime;
    }

    public override void Deactivate()
    {
        base.Deactivate();
        this._activeTime = -1f;
        // Auto play is on when manual play is not possible or when the user chose Auto mode. Fast
        // play follows the user's auto mode setting.
        bool autoFlag = !Pj1._battlePlayer._isBtManualPossible || GameData._userData._btPlayMode == UserData.BtPlayMode.Auto;
        this._battle._newBattleUi.SetPlayMode(autoFlag, GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay, false);
    }

    public override void Update()
    {
        if (!this.IsActive())
        {
            return;
        }
        for (int i = 0; i < this._eventList.Count; i++)
        {
            this._eventList[i].Update();
        }
        // The page is shown only while it is not already active, so this block runs once per
        // activation.
        if (Time.time >= this._uiStartFightTime && !this._uiStartFightPageGo.activeInHierarchy)
        {
            this._uiStartFightPageGo.SetActive(true);
            Pj1._soundMgr.AddSound("sfx_fight", false);
            List<BtHero> heroList = this._battle.GetHeroList();
            for (int i = 0; i < heroList.Count; i++)
            {
                BtHero btHero = heroList[i];
                if (btHero._hp > 0)
                {
                    btHero._heroCmpt.GetHeroHeaderUi().SetActive(true);
                    // Only heroes of class type 1 or 2 with sp at least 100 get the boosting
                    // effect.
                    if (btHero._classType == 1 || btHero._classType == 2)
                    {
                        if (btHero._sp >= 100)
                        {
                            btHero._boostingFx.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    public override bool IsEnd()
    {
        for (int i = 0; i < this._eventList.Count; i++)
        {
            if (!this._eventList[i].IsDone())
            {
                return false;
            }
        }
        // Both conditions must hold: every event done and the end time reached.
        return Time.time >= this._deactiveTime;
    }
}
