/*
 * Requests the start of a daily dungeon battle at a monster node. MakeInput writes the header and
 * the daily progress nodes for the monster's path. It then adds a dailydungeon_battle_start
 * element with the node's daily id as pos, the turn number and, when positive, the latest
 * dice-control value. ProcessOutput asserts the reply type and raises
 * DailyDungeonBattleStartOutput with the whole reply on success, or opens a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 배틀 실행 요구
    //####################################
    public class DailyDungeonBattleStart
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput (int turnNo, DgNode.NodeId monsterNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader (inputDoc, "dailydungeon_battle_start_input");
            Protocol.Common.ComposeDailyNodes (inputDoc, rootNode, monsterNodeId._pathId);

            // Paramemeter node
            XmlElement nodeDailyDungeonBattleStart = rootNode.AppendChild (inputDoc.CreateElement (string.Empty, "dailydungeon_battle_start", string.Empty)) as XmlElement;
            DgNode node = Pj1._dungeon.GetNode (monsterNodeId);
            nodeDailyDungeonBattleStart.SetAttribute ("pos", node._dailyDataId._dailyId.ToString ());
            nodeDailyDungeonBattleStart.SetAttribute ("turn", turnNo.ToString ());

            // Reads the last entry of _diceControlList, so the list must hold at least one item or
            // the index throws. Values of zero or less leave the dicecontrol attribute out.
            int diceControlSentence = (int) Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
            if (diceControlSentence > 0)
            {
                nodeDailyDungeonBattleStart.SetAttribute("dicecontrol", diceControlSentence.ToString());
            }

            return inputDoc;
        }

        //------------------------------------------------------
        // 2. 결과 처리 API
        //------------------------------------------------------
        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_battle_start_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            // The event carries the full reply document, and failures raise none.
            if (resultValue == "success")
            {
                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonBattleStartOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
