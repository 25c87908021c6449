/*
 * Sends the server the battle-end request that matches the battle just fought, then waits for the
 * reply, which arrives as a game event. Activate clears the shared result node on the battle
 * player, registers OnGameEvent with the game manager and sends one of five requests. IsEnd stays
 * false until OnGameEvent stores the reply's battle_result node in that same field. For expedition
 * battles the handler also writes hero hp, mp, sp, level and experience back into expedition and
 * hero data, applies enemy stat bonuses and keeps the prize node. Deactivate unregisters the
 * handler, so replies that arrive after this state ends are not handled here.
 */
using System;
using System.Xml;
using UnityEngine;

public class BtBattleEndProtocolState : BtBaseState
{
    public override BtBaseState.Type GetStateType()
    {
        return BtBaseState.Type.BattleEndProtocolState;
    }

    public BtBattleEndProtocolState(BattlePlayer battle) : base(battle)
    {
    }

    public void Init()
    {
    }

    public override void Activate()
    {
        base.Activate();

        // The handler is registered before any request is sent so the reply event can be caught,
        // and it stays registered until Deactivate.
        Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
        // IsEnd tests this field, so a node left over from an earlier battle would end this state
        // before the new reply arrives.
        Pj1._battlePlayer._battleEndOutput_battleResultNode = null;
        // The dungeon check comes first, so a battle in a temple dungeon sends the daily dungeon
        // request whatever _battleType holds.
        if (Pj1._dungeon != null && Pj1._dungeon.GetDungeonTypeName() == "temple")
        {
            // The request carries the init document, the user selection document, the result
            // document and the give-up flag.
            Pj1.RequestWww("dailydungeon_battle_end", Protocol.DailyDungeonBattleEnd.MakeInput(Pj1._battlePlayer._manualBattleInitDoc, Pj1._battlePlayer._manualBattleUserSelRtsDoc, Pj1._battlePlayer._manualBattleResultDoc, Pj1._battlePlayer._isGiveup), true);
        }
        else if (Pj1._battlePlayer._battleType == BattlePlayer.BattleType.PvpBattle)
        {
            Pj1.RequestWww("pvp_battle_end", Protocol.PvpBattleEnd.MakeInput(Pj1._battlePlayer._manualBattleInitDoc, Pj1._battlePlayer._manualBattleUserSelRtsDoc, Pj1._battlePlayer._manualBattleResultDoc, Pj1._battlePlayer._isGiveup), true);
        }
        else if (Pj1._battlePlayer._battleType == BattlePlayer.BattleType.RaidBattle)
        {
            // A give-up always reports win = 0 without reading the battle result document.
            if (Pj1._battlePlayer._isGiveup)
            {
                // The static win field is set in every branch before MakeInput is called below.
                Protocol.RaidBattleEnd.win = 0;
            }
            else
            {
                XmlNode battleResultDoc = Pj1._battlePlayer.GetBattleResultDoc();

                // The winner element must exist with a team attribute, or this line and the next
                // throw.
                XmlNode winner = battleResultDoc.SelectSingleNode("battle/fin_stat/winner");
                string winnerTeam = winner.Attributes["team"].Value;

                // The win is reported only when the winner team text equals the string form of
                // _userTeam. For example, a winner team "left" and a user team that prints as
                // "left" give win = 1.
                if (winnerTeam == Pj1._battlePlayer._userTeam.ToString())
                {
                    Protocol.RaidBattleEnd.win = 1;
                }
                else
                {
                    Protocol.RaidBattleEnd.win = 0;
                }
            }
            // Unlike the other branches, the raid request takes lists of selection and record
            // documents rather than one result document.
            Pj1.RequestWww("raid_battle_end", Protocol.RaidBattleEnd.MakeInput(Pj1._battlePlayer._manualBattleInitDoc, Pj1._battlePlayer._manualBattleUserSelRtsDocList, Pj1._battlePlayer._manualBattleRecordDocList, Pj1._battlePlayer._isGiveup), true);
        }
        else if (Pj1._battlePlayer._battleType == BattlePlayer.BattleType.ExpeditionBattle)
        {
            Pj1.RequestWww("expedition_battle_end", Protocol.ExpeditionBattleEnd.MakeInput(Pj1._battlePlayer._manualBattleInitDoc, Pj1._battlePlayer._manualBattleUserSelRtsDoc, Pj1._battlePlayer._manualBattleResultDoc, Pj1._battlePlayer._isGiveup), true);
        }
        else
        {
            // Every other battle type ends up here with the node_battle_end request.
            Pj1.RequestWww("node_battle_end", Protocol.NodeBattleEnd.MakeInput(Pj1._battlePlayer._manualBattleInitDoc, Pj1._battlePlayer._manualBattleUserSelRtsDoc, Pj1._battlePlayer._manualBattleResultDoc, Pj1._battlePlayer._isGiveup), true);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Removes the handler that Activate added.
        Pj1._gameMgr.UnregisterGameEventHandler(this);
    }

    public override void Update()
    {
    }

    /// <summary>
    /// The state finishes only once OnGameEvent has stored a battle_result node from the server
    /// reply.
    /// </summary>
    public override bool IsEnd()
    {
        if (Pj1._battlePlayer._battleEndOutput_battleResultNode != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only for the four battle-end output events it handles, and false for any other
    /// event. Each handled event must carry an XmlDocument, because a failed cast leaves null and
    /// the next line throws.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool result = false;
        switch (gameEvent)
        {
            case Pj1.GameEvent.DailyDungeonBattleEndOutput:
                {
                    XmlDocument xmlDocument = eventData as XmlDocument;
                    // Daily dungeon replies are read at the same node_battle_end/battle_result
                    // path as node battles. The assert flags a reply without it.
                    Pj1._battlePlayer._battleEndOutput_battleResultNode = xmlDocument.DocumentElement.SelectSingleNode("./node_battle_end/battle_result");
                    Util.Assert(Pj1._battlePlayer._battleEndOutput_battleResultNode != null, string.Empty);
                    result = true;
                    return result;
                }
            case Pj1.GameEvent.NodeBattleEndOutput:
                {
                    XmlDocument xmlDocument = eventData as XmlDocument;
                    XmlNode documentElement = xmlDocument.DocumentElement;
                    // A node battle reply also has a dice element. The text of its first child is
                    // parsed into the dungeon's dice number list before the result node is stored,
                    // and a reply without dice throws here.
                    XmlElement xmlElement = documentElement["dice"];
                    string innerText = xmlElement.FirstChild.Value;
                    Util.GetMarkerDiceList(innerText, Pj1._dungeon._diceNoList);
                    Pj1._battlePlayer._battleEndOutput_battleResultNode = xmlDocument.DocumentElement.SelectSingleNode("./node_battle_end/battle_result");
                    Util.Assert(Pj1._battlePlayer._battleEndOutput_battleResultNode != null, string.Empty);
                    result = true;
                    return result;
                }
            case Pj1.GameEvent.PvpBattleEndOutput:
                {
                    XmlDocument xmlDocument = eventData as XmlDocument;
                    Pj1._battlePlayer._battleEndOutput_battleResultNode = xmlDocument.DocumentElement.SelectSingleNode("./node_battle_end/battle_result");
                    Util.Assert(Pj1._battlePlayer._battleEndOutput_battleResultNode != null, string.Empty);
                    result = true;
                    return result;
                }
            case Pj1.GameEvent.ExpeditionBattleEndOutput:
                {
                    XmlDocument xmlDocument = eventData as XmlDocument;
                    // The expedition result is read from node_battle_end, while the enemy and
                    // prize data further down come from the expedition_battle_end element.
                    Pj1._battlePlayer._battleEndOutput_battleResultNode = xmlDocument.DocumentElement.SelectSingleNode("./node_battle_end/battle_result");
                    Util.Assert(Pj1._battlePlayer._battleEndOutput_battleResultNode != null, string.Empty);

                    // The result element must exist, or reading its text throws.
                    XmlNode resultNode = Pj1._battlePlayer._battleEndOutput_battleResultNode.SelectSingleNode("result");
                    string battleResult = resultNode.InnerText;

                    // On a loss, hp is zeroed for every hero in the current team's _dpHeroList, in
                    // both the member data and the default data. The herolist loop below runs
                    // afterwards, so an hp attribute there overwrites this zero.
                    if (battleResult == "lose")
                    {
                        for (int i = 0; i < GameData._expeditionData.GetCurTeam()._dpHeroList.Count; i++)
                        {
                            uint id = GameData._expeditionData.GetCurTeam()._dpHeroList[i]._id;

                            GameData._expeditionData.GetMemberFromId(id)._hp = 0;
                            GameData._expeditionData.GetHeroDefaultDataFromId(id).Hp = 0;
                        }
                    }

                    // Only the attributes that appear on a hero element are copied, and any absent
                    // attribute leaves the old value unchanged.
                    XmlNodeList herolist = Pj1._battlePlayer._battleEndOutput_battleResultNode.SelectNodes("herolist/hero");

                    foreach (XmlNode hero in herolist)
                    {
                        // Every hero element needs an id attribute. The same id is used to look up
                        // the expedition member, the general hero data and the expedition default
                        // data.
                        uint id = Convert.ToUInt32(hero.Attributes["id"].Value);

                        HeroData.Hero data = GameData._expeditionData.GetMemberFromId(id);
                        HeroData.Hero heroData = GameData._heroData.GetHeroData(id);
                        ExpeditionData.HeroDefaultData defaultData = GameData._expeditionData.GetHeroDefaultDataFromId(id);

                        if (hero.Attributes["hp"] != null)
                        {
                            // hp, mp and sp go into all three records: member, default data and
                            // hero data.
                            data._hp = Convert.ToInt32(hero.Attributes["hp"].Value);

                            defaultData.Hp = data._hp;
                            heroData._hp = data._hp;
                        }

                        if (hero.Attributes["mp"] != null)
                        {
                            data._mp = Convert.ToInt32(hero.Attributes["mp"].Value);

                            defaultData.Mp = data._mp;
                            heroData._mp = data._mp;
                        }

                        if (hero.Attributes["sp"] != null)
                        {
                            data._sp = Convert.ToInt32(hero.Attributes["sp"].Value);

                            defaultData.Sp = data._sp;
                            heroData._sp = data._sp;
                        }

                        if (hero.Attributes["hp_max"] != null)
                        {
                            // hp_max, level, exp, next_exp and get_exp go only into the member and
                            // the hero data, not into the default data.
                            data._hpMax = Convert.ToInt32(hero.Attributes["hp_max"].Value);

                            heroData._hpMax = Convert.ToInt32(hero.Attributes["hp_max"].Value);
                        }

                        if (hero.Attributes["level"] != null)
                        {
                            data._level = Convert.ToInt32(hero.Attributes["level"].Value);
                            heroData._level = Convert.ToInt32(hero.Attributes["level"].Value);
                        }

                        if (hero.Attributes["exp"] != null)
                        {
                            data._exp = Convert.ToInt32(hero.Attributes["exp"].Value);
                            heroData._exp = Convert.ToInt32(hero.Attributes["exp"].Value);
                        }

                        if (hero.Attributes["next_exp"] != null)
                        {
                            data._nextExp = Convert.ToInt32(hero.Attributes["next_exp"].Value);
                            heroData._nextExp = Convert.ToInt32(hero.Attributes["next_exp"].Value);
                        }

                        if (hero.Attributes["get_exp"] != null)
                        {
                            data._get_exp = Convert.ToInt32(hero.Attributes["get_exp"].Value);
                            heroData._get_exp = Convert.ToInt32(hero.Attributes["get_exp"].Value);
                        }
                    }

                    // enemy hero setting
                    XmlNode end = xmlDocument.DocumentElement.SelectSingleNode("expedition_battle_end");
                    // SelectSingleNode reads only the first stages/stage element, and a reply
                    // without one skips the enemy update.
                    XmlNode stage = end.SelectSingleNode("stages/stage");

                    if (stage != null)
                    {
                        int id = Convert.ToInt32(stage.Attributes["id"].Value);

                        ExpeditionStage stageData = GameData._expeditionData.GetStageFromId(id);

                        XmlNodeList enemyHeroList = stage.SelectNodes("monster_team/hero");

                        if (enemyHeroList != null)
                        {
                            foreach (XmlNode enemyHero in enemyHeroList)
                            {
                                uint enemyId = Convert.ToUInt32(enemyHero.Attributes["id"].Value);

                                // The enemy is looked up by id in the stage's team and cast to
                                // ExpeditionEnemy.
                                ExpeditionEnemy enemyHeroData = stageData.Team.GetDpHero(enemyId) as ExpeditionEnemy;

                                // Each of these seven ratio attributes that is present is passed
                                // by its own name to SetFinalStatsBonus, and absent ones are
                                // skipped.
                                string[] statsType = new string[] { "phy_atk_r", "mag_atk_r", "spr_atk_r", "phy_def_r", "mag_def_r", "spr_def_r", "hp_max_r" };

                                for (int i = 0; i < statsType.Length; i++)
                                {
                                    if (enemyHero.Attributes[statsType[i]] != null)
                                    {
                                        enemyHeroData.SetFinalStatsBonus(statsType[i], Convert.ToInt32(enemyHero.Attributes[statsType[i]].Value));
                                    }
                                }

                                // Current hp, sp and mp of the enemy are then replaced only when
                                // the reply carries them.
                                if (enemyHero.Attributes["hp"] != null)
                                {
                                    enemyHeroData.Hp = Convert.ToInt32(enemyHero.Attributes["hp"].Value);
                                }

                                if (enemyHero.Attributes["sp"] != null)
                                {
                                    enemyHeroData.Sp = Convert.ToInt32(enemyHero.Attributes["sp"].Value);
                                }

                                if (enemyHero.Attributes["mp"] != null)
                                {
                                    enemyHeroData.Mp = Convert.ToInt32(enemyHero.Attributes["mp"].Value);
                                }
                            }
                        }
                    }

                    // BattlePrize is assigned even when no prize element exists, so it becomes
                    // null for a reply without prizes.
                    XmlNode prize = end.SelectSingleNode("prize");
                    GameData._expeditionData.BattlePrize = prize;

                    if (prize != null)
                    {
                        int prize_exp;

                        int prize_gold;

                        int prize_tp;

                        int prize_crystal;

                        int prize_tower_coin;

                        int prize_challenge;

                        int prize_spot;

                        int prize_coin;

                        int prize_coord;

                        int prize_aether;

                        int prize_spdoc;

                        int prize_reinforce_aid_friend;

                        int prize_reinforce_stone;

                        int prize_halidom_crystal;

                        int prize_dp;

                        int prize_dp_mythology;

                        int prize_dp_innovater;

                        int prize_dp_recall;

                        int prize_collection_select_pt;

                        int prize_collection_mythology_pt;


                        // The prize node is parsed into twenty out values, and the final argument
                        // passed is true.
                        Util.GetPrizeData(prize,
                                        out prize_exp,
                                        out prize_gold,
                                        out prize_tp,
                                        out prize_crystal,
                                        out prize_tower_coin,
                                        out prize_challenge,
                                        out prize_spot,
                                        out prize_coin,
                                        out prize_coord,
                                        out prize_aether,
                                        out prize_spdoc,
                                        out prize_reinforce_aid_friend,
                                        out prize_reinforce_stone,
                                        out prize_halidom_crystal,
                                        out prize_dp,
                                        out prize_dp_mythology,
                                        out prize_dp_innovater,
                                        out prize_dp_recall,
                                        out prize_collection_select_pt,
                                        out prize_collection_mythology_pt,
                                        true);
                    }

                    result = true;
                    return result;
                }
        }

        // Events other than the four cases reach here with result still false.
        return result;
    }
}
