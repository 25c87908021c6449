/*
 * Runs a daily-dungeon battle, which the server may split into a sequence of battles. Activate
 * hides the map, its UI and the user marker, registers for game events, sets up the battle
 * environment and asks the server to start. It also records every team hero's status before the
 * battle. The server's reply reaches OnGameEvent, which refills the dice list and creates an
 * NeBattleSeq child event. Update drives that child, and on its end either requests the next
 * battle after a win or finishes the sequence. Deactivate reverses the setup done in Activate.
 */
using System;
using System.Xml;
using UnityEngine;

public class NeDailyBattle : NodeEvent {
    /// <summary>
    /// Child battle event, present only between a server reply and that battle's end.
    /// </summary>
    NodeEvent _curEvent = null;

    /// <summary>
    /// Set from the server's total_cnt. Until the first reply it stays 1, so IsEnd stays false
    /// while index 0 waits.
    /// </summary>
    int _totalSeqCnt = 1;
    int _curSeqIdx = 0;

    public NeDailyBattle() {
    }

    public override string GetNodeEventType() {
        return "NeDailyBattle";
    }

    public override void Activate() {
        Util.Assert(Pj1._battlePlayer.IsActiveBattleSeq() == false, string.Empty);

        //battle
        Pj1._mapGo.SetActive(false);
        Pj1._dungeon._dungeonUi._pageUi.SetActive(false);
        Pj1._dungeon._userMarkerData._marker.SetActive(false);

        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
        _curSeqIdx = 0;
        _totalSeqCnt = 1;
        Pj1._battlePlayer.ActivateBattleEnv_ForManualBattle("normal", false);
        ReqBattleStart();

        Pj1._dungeon._mapCamController.GetCam().GetComponent<Animator>().enabled = true;

        // Snapshots each hero of the dungeon team before fighting, one PreStatus per deployed
        // hero.
        Pj1._dungeon._resultHeroUi._heroPreStatus.Clear();

        TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
        for(int i = 0; i < team._dpHeroList.Count; ++i) {
            TeamData.Team.DpHero dpHero = team._dpHeroList[i];
            HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);

            DgResultHeroUi.PreStatus preStatus = new DgResultHeroUi.PreStatus(hero);
            Pj1._dungeon._resultHeroUi._heroPreStatus.Add(preStatus);
        }

        Pj1._dungeon._tileMapMgr.SetVisibleBackGround(false);
    }

    public override void Deactivate() {
        Pj1._gameMgr.UnregisterGameEventHandler(this);
        Pj1._battlePlayer.DeactivateBattleEnv();

        //battle
        Pj1._mapGo.SetActive(true);
        Pj1._dungeon._dungeonUi._pageUi.SetActive(true);
        Pj1._dungeon._userMarkerData._marker.SetActive(true);
        Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();

        Pj1._dungeon._mapCamController.GetCam().GetComponent<Animator>().enabled = false;

        Pj1._dungeon.PlayDungeonMusic();

        Pj1._dungeon._dungeonUi._dgHandAutoAction.ButtonReflash();

        Pj1._dungeon._tileMapMgr.SetVisibleBackGround(true);
    }

    void ReqBattleStart() {
        // A new battle may be requested only when no child battle is running. The request sends
        // the turn number and the current node's first id.
        Util.Assert(_curEvent == null, string.Empty);

        Pj1.RequestWww("dailydungeon_battle_start", Protocol.DailyDungeonBattleStart.MakeInput(Pj1._dungeon._curTurnNo, Pj1._dungeon.GetCurNode().GetNodeId(0)), false);
        Pj1._dungeon._battleLoadingPageGo.SetActive(true);
    }

    public override void Update() {
        // The child is deactivated and cleared before its result is handled, so ReqBattleStart's
        // assertion holds.
        if (_curEvent != null && _curEvent.IsEnd()) {
            string eventTypeStr = _curEvent.GetNodeEventType();
            _curEvent.Deactivate();
            _curEvent = null;

            switch (eventTypeStr) {
            case "NeBattleSeq":
                // The outcome is read as text from the battle player's end-output XML.
                string result = Pj1._battlePlayer._battleEndOutput_battleResultNode["result"].FirstChild.Value;
                if (result == "win") {
                    ++_curSeqIdx;
                    // A win moves to the next battle only while battles remain; after the last
                    // one, IsEnd becomes true.
                    if (_curSeqIdx < _totalSeqCnt) {
                        ReqBattleStart();
                    }
                }
                else {
                    // Any non-win result jumps to the total, ending the whole sequence.
                    _curSeqIdx = _totalSeqCnt;
                }
                break;
            default:
                Util.Assert(false, string.Empty);
                break;
            }
        }

        if (_curEvent != null)
            _curEvent.Update();
    }

    public override void LateUpdate() {
        if (_curEvent != null)
            _curEvent.LateUpdate();
    }

    public override bool IsEnd() {
        if (_curSeqIdx >= _totalSeqCnt) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handles only the battle-start reply and returns true for it; every other event is reported
    /// as not processed.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
        bool processed = false;

        switch (gameEvent) {
        case Pj1.GameEvent.DailyDungeonBattleStartOutput: {
                XmlDocument eventDoc = eventData as XmlDocument;
                XmlNode rootNode = eventDoc.DocumentElement;

                Pj1._dungeon._diceNoList.Clear();
                XmlNode diceNode = rootNode.SelectSingleNode("./dailydungeon_battle_start/dice");
                String diceStr = diceNode.InnerText;
                // The dice string from the reply replaces the dungeon's dice list.
                Util.GetMarkerDiceList(diceStr, Pj1._dungeon._diceNoList);

                HandleBattleStartOutput(eventDoc);
                processed = true;
            }
            break;
        }

        return processed;
    }

    void HandleBattleStartOutput(XmlDocument outputDoc) {
        Pj1._dungeon._battleLoadingPageGo.SetActive(false);
        Util.Assert(_curEvent == null, string.Empty);

        XmlNode nodeBattleStartNode = outputDoc.DocumentElement.SelectSingleNode("./node_battle_start");
        XmlNode battleSequenceNode = nodeBattleStartNode.SelectSingleNode("./battle_sequence");

        // The server's sequence index must match the local counter, and its total_cnt replaces the
        // placeholder 1.
        int idx = Convert.ToInt32(battleSequenceNode.Attributes["idx"].Value);
        Util.Assert(idx == _curSeqIdx, string.Empty);

        _totalSeqCnt = Convert.ToInt32(battleSequenceNode.Attributes["total_cnt"].Value);

        _curEvent = new NeBattleSeq(nodeBattleStartNode);
        _curEvent.Activate();
    }
}
