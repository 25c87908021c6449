/*
 * Asks the server for the daily cherry result at the current node, then rebuilds node types from
 * the reply. Activate registers the handler and sends the request, and the event ends as soon as
 * OnGameEvent has processed the reply. Processing clears the current node, activates the cherry
 * UI's input and refills the dice list. It then visits each position in the reply, turning every
 * node with that daily id into a cherry or battle node, or leaving it as it is for type normal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class NeDailyCherryAcuqire : NodeEvent {
    bool _isEnd = false;
    bool _isUiActive = false;

    public NeDailyCherryAcuqire() {
    }

    public override string GetNodeEventType() {
        return "NeDailyCherryAcuqire";
    }

    public override void Activate() {
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
        Pj1.RequestWww("dailydungeon_cherry_acquire", Protocol.DailyDungeonCherryAcquire.MakeInput(Pj1._dungeon._curTurnNo, Pj1._dungeon.GetCurNode().GetNodeId(0)), true);
    }

    public override void Deactivate() {
        Pj1._gameMgr.UnregisterGameEventHandler(this);
    }

    public override void Update() {
    }

    public override void LateUpdate() {
    }

    public override bool IsEnd() {
        return _isEnd;
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
        bool processed = false;

        switch (gameEvent) {
        case Pj1.GameEvent.DailyDungeonCherryAcuqireOutput: {
                DgNode curNode = Pj1._dungeon.GetCurNode();
                // The node just collected loses its object and becomes Invalid.
                curNode.ClearNodeTypeObj();
                curNode.SetNodeType(DgNode.Type.Invalid);

                GameData._dungeonData._nodeTraceIdxForSendToSv++;

                XmlDocument eventDoc = eventData as XmlDocument;
                XmlNode rootNode = eventDoc.DocumentElement;

                ((DungeonDaily)Pj1._dungeon)._dailyCherryAcuqireUi.ActivateInput();
                // The cast requires the current dungeon to be a DungeonDaily.
                _isUiActive = true;

                Pj1._dungeon._diceNoList.Clear();
                XmlNode diceNode = rootNode.SelectSingleNode("./dailydungeon_cherry_acquire/dice");
                String diceStr = diceNode.InnerText;
                Util.GetMarkerDiceList(diceStr, Pj1._dungeon._diceNoList);

                XmlNodeList posNodeList = rootNode.SelectNodes("./dailydungeon_cherry_acquire/nodes/node");
                foreach (XmlNode posNode in posNodeList) {
                    int dailyPos = Convert.ToInt32(posNode.Attributes["pos"].Value);

                    ArrayList nodeList = new ArrayList();
                    // Scans the whole node table for each position, because several nodes can
                    // share one daily id.
                    foreach (KeyValuePair<int, DgNode> pair in Pj1._dungeon._nodeTable) {
                        if (pair.Value._dailyDataId._dailyId == dailyPos) {
                            nodeList.Add(pair.Value);
                        }
                    }

                    String type = posNode.Attributes["type"].Value;
                    // The first node matched for a position gets false and every later one gets
                    // true. For example, two nodes at position 5 typed cherry get false and then
                    // true.
                    bool isNextActionFlag = false;
                    foreach (DgNode node in nodeList) {
                        switch (type) {
                        // Nodes of type normal are left unchanged.
                        case "normal":
                            break;
                        case "cherry": {
                                string cherryId = posNode.Attributes["cherry"].Value;
                                int count = Convert.ToInt32(posNode.Attributes["count"].Value);
                                // Cherry nodes take the reply's cherry id and count as their
                                // prize.
                                node._prizeData.SetCherry(cherryId, count);
                                node.SetNodeType(DgNode.Type.Cherry, isNextActionFlag);
                                isNextActionFlag = true;
                            }
                            break;
                        case "battle": {
                                int level = Convert.ToInt32(posNode.Attributes["level"].Value);
                                // Battle nodes take the reply's level and are flagged as daily
                                // monsters.
                                node._monsterNodeData._level = level;
                                node._monsterNodeData._isDaily = true;
                                node.SetNodeType(DgNode.Type.Monster, isNextActionFlag);
                                isNextActionFlag = true;
                            }
                            break;
                        }
                    }

                    nodeList.Clear();
                }

                // The event ends in the same handler call that applied the reply.
                _isEnd = true;
                processed = true;
            }
            break;
        }

        return processed;
    }
}
