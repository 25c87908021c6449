/*
 * Plays the end-of-battle presentation: a Win or Lose banner, then the Win animation and voice for
 * each surviving hero on the winning side. Init stores an optional simulated fin_stat node and
 * hides both banners. Activate works out the outcome from that node, or compares the manual
 * result's winner with the user side taken from the battle start node or from the pvp simulation
 * document. IsEnd becomes true when the longest Win animation has had time to finish, and
 * Deactivate hides both banners again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class BtFinaleState : BtBaseState
{
    /// <summary>
    /// The fin_stat node from a simulated result; null when the outcome must come from the manual
    /// result documents.
    /// </summary>
    private XmlNode _simResultBattleFinStatNode;

    /// <summary>
    /// The absolute Time.time at which IsEnd starts returning true.
    /// </summary>
    private float _endTargetTime;

    public override BtBaseState.Type GetStateType()
    {
        return BtBaseState.Type.Finale;
    }

    public BtFinaleState(BattlePlayer battle) : base(battle)
    {
    }

    public void Init(XmlNode simResultBattleFinStatNode)
    {
        this._simResultBattleFinStatNode = simResultBattleFinStatNode;
        Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Win").gameObject.SetActive(false);
        Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Lose").gameObject.SetActive(false);
    }

    public override void Activate()
    {
        base.Activate();

        Pj1._soundMgr.AllClearSound();

        bool isWin = true;
        XmlNode finStat = null;
        // Three sources are tried in order: the simulated fin_stat, a manual battle with a start
        // node, and a pvp simulation with a manual result. The first match wins.
        if (this._simResultBattleFinStatNode != null)
        {
            if (this._simResultBattleFinStatNode.SelectSingleNode("./winner").Attributes["team"].Value == Pj1._battlePlayer._userTeam.ToString())
            {
                isWin = true;
            }
            else
            {
                isWin = false;
            }
            finStat = this._simResultBattleFinStatNode;
        }
        else if (Pj1._battlePlayer._battleStartNode != null && Pj1._battlePlayer._manualBattleResultDoc != null)
        {
            // The battle counts as lost when the init_stat user_side differs from the winner team.
            // Otherwise isWin stays true.
            if (Pj1._battlePlayer._battleStartNode.SelectSingleNode("./init_stat").Attributes["user_side"].Value != Pj1._battlePlayer._manualBattleResultDoc.SelectSingleNode("./battle/fin_stat/winner").Attributes["team"].Value)
            {
                isWin = false;
            }
            finStat = Pj1._battlePlayer._manualBattleResultDoc.DocumentElement.SelectSingleNode("./fin_stat");
        }
        else if (Pj1._battlePlayer._pvpSimResultDoc != null && Pj1._battlePlayer._manualBattleResultDoc != null)
        {
            XmlNode initStat = Pj1._battlePlayer._pvpSimResultDoc.DocumentElement.SelectSingleNode("./node_battle_start/init_stat");
            XmlNode winner = Pj1._battlePlayer._manualBattleResultDoc.SelectSingleNode("./battle/fin_stat/winner");
            if (initStat.Attributes["user_side"].Value != winner.Attributes["team"].Value)
            {
                isWin = false;
            }
            finStat = Pj1._battlePlayer._manualBattleResultDoc.DocumentElement.SelectSingleNode("./fin_stat");
        }
        // When no source matched, finStat is null and the Lose banner is shown even though isWin
        // is still true.
        if (finStat != null && isWin)
        {
            Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Win").gameObject.SetActive(true);
        }
        else
        {
            Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Lose").gameObject.SetActive(true);
        }
        float winAnimDur = 0f;
        List<BtHero> winners = Pj1._battlePlayer._leftTeamHeroList;
        // The left team is the default winner. The right team is used when the winner is "right"
        // or when there is no finStat at all.
        if (finStat == null || finStat["winner"].Attributes["team"].Value == "right")
        {
            winners = Pj1._battlePlayer._rightTeamHeroList;
        }
        for (int i = 0; i < winners.Count; i++)
        {
            BtHero btHero = winners[i];
            // Only winners with hp above 0 play the animation and add to the wait time.
            if (btHero._hp > 0)
            {
                // The wait becomes the longest Win duration among living winners. For example,
                // durations of 1.2 and 1.8 give 1.8. With no living winner it stays 0, so IsEnd is
                // true on the first check.
                winAnimDur = Mathf.Max(Ani.GetDur(btHero.GetHeroSkelAni(), "Win", 0f), winAnimDur);
                Ani.Play(btHero.GetHeroSkelAni(), "Win", null, null);
                string voiceName = Util.ComposeHeroCharacterSoundName("mlv_win", TableData.GetStr("db_hero", btHero._heroCode.ToString(), "character"));
                // A hero whose composed voice name is empty gets the animation but no sound.
                if (voiceName.Length > 0)
                {
                    Pj1._soundMgr.AddSound(voiceName, false);
                }
            }
        }
        this._endTargetTime = Time.time + winAnimDur;
    }

    public override void Deactivate()
    {
        base.Deactivate();
        Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Win").gameObject.SetActive(false);
        Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/Lose").gameObject.SetActive(false);
    }

    public override void Update()
    {
    }

    public override bool IsEnd()
    {
        return Time.time >= this._endTargetTime;
    }
}
