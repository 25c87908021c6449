/*
 * Plays the leader skills at battle start one after another. Init builds one LeaderSkillAction per
 * leader skill node and keeps only the actions that have at least one target group. Activate
 * starts the first action, and Update runs the current one until it ends, then deactivates it and
 * activates the next. IsEnd is true once the index is past the last action, which happens at once
 * for an empty list.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;

public class BtLeaderSkillState : BtBaseState
{
    /// <summary>
    /// The index of the action now playing, and the index equals the list count when all have
    /// played.
    /// </summary>
    private int _curLsActionIdx;

    private ArrayList _lsActionList = new ArrayList();

    public override BtBaseState.Type GetStateType()
    {
        return BtBaseState.Type.LeaderSkill;
    }

    public BtLeaderSkillState(BattlePlayer battle) : base(battle)
    {
    }

    public void Init(XmlNodeList leaderSkillNodeList)
    {
        // Init expects an empty list, and Uninit clears the list so the state can be initialised
        // again.
        Util.Assert(this._lsActionList.Count == 0, string.Empty);
        foreach (XmlNode leaderSkillNode in leaderSkillNodeList)
        {
            int heroIid = Convert.ToInt32(leaderSkillNode.Attributes["hero_iid"].Value);
            BtHero hero = Pj1._battlePlayer.GetHero(heroIid.ToString());
            // Each action is built with the hero's current sp. The hero is found by the node's
            // hero_iid.
            LeaderSkillAction leaderSkillAction = new LeaderSkillAction(hero, hero._sp);
            leaderSkillAction.Init(leaderSkillNode);
            if (leaderSkillAction._targetGroupList.Count > 0)
            {
                this._lsActionList.Add(leaderSkillAction);
            }
            else
            {
                // An action with no target groups is uninitialised at once and never played.
                leaderSkillAction.Uninit();
                leaderSkillAction = null;
            }
        }
    }

    public override void Uninit()
    {
        base.Uninit();
        foreach (LeaderSkillAction leaderSkillAction in this._lsActionList)
        {
            leaderSkillAction.Uninit();
        }
        this._lsActionList.Clear();
    }

    public override void Activate()
    {
        base.Activate();
        this._curLsActionIdx = 0;
        if (this._curLsActionIdx < this._lsActionList.Count)
        {
            LeaderSkillAction leaderSkillAction = this._lsActionList[this._curLsActionIdx] as LeaderSkillAction;
            leaderSkillAction.Activate();
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Only the action at the current index can still be running. Update deactivates finished
        // actions itself, so the IsActive check stops a second Deactivate.
        if (this._curLsActionIdx < this._lsActionList.Count)
        {
            LeaderSkillAction leaderSkillAction = this._lsActionList[this._curLsActionIdx] as LeaderSkillAction;
            if (leaderSkillAction.IsActive())
            {
                leaderSkillAction.Deactivate();
            }
        }
    }

    public override void Update()
    {
        // This guard also keeps the index from reading past the end of the list.
        if (this.IsEnd())
        {
            return;
        }
        LeaderSkillAction leaderSkillAction = this._lsActionList[this._curLsActionIdx] as LeaderSkillAction;
        leaderSkillAction.Update();
        if (leaderSkillAction.IsEnd())
        {
            leaderSkillAction.Deactivate();
            // After the last action the index equals the count, which makes IsEnd true.
            this._curLsActionIdx++;
            if (this._curLsActionIdx < this._lsActionList.Count)
            {
                LeaderSkillAction leaderSkillAction2 = this._lsActionList[this._curLsActionIdx] as LeaderSkillAction;
                leaderSkillAction2.Activate();
            }
        }
    }

    public override bool IsEnd()
    {
        // A negative index also counts as finished.
        return this._curLsActionIdx < 0 || this._curLsActionIdx >= this._lsActionList.Count;
    }
}
