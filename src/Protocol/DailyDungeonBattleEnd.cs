/*
 * Reports the end of a daily dungeon battle and checks the server's answer. MakeInput writes the
 * header and the WriteDbCrcCode output, then a node_battle_end element. Its lose flag decides what
 * else goes in: a give-up sends lose=1 alone, while a normal end embeds copies of the battle init,
 * user RTS and battle result documents. ProcessOutput asserts the reply type and raises
 * DailyDungeonBattleEndOutput only on success. Any other result just opens a developer error
 * popup.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 용의 혈흔 탐색 배틀 종료 요청
    //####################################
    public class DailyDungeonBattleEnd
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput(XmlDocument battleInitDoc, XmlDocument userSelRtsDoc, XmlDocument battleResultDoc, bool isGiveup)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_battle_end_input");
            Protocol.Common.WriteDbCrcCode(inputDoc, rootNode);

            // Paramemeter node
            XmlElement nodeBattleEnd = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "node_battle_end", string.Empty)) as XmlElement;

            if (isGiveup == true)
            {
                // 캐릭터가 모두 죽었을 경우 터틀의 명령서실 도착한 걸로 처리한다 (UnitMgr, AddObjectiveCompleteTokenDone 참고)
                nodeBattleEnd.SetAttribute("lose", "1");
            }
            else
            {
                // Each root is imported deeply because a node owned by another XmlDocument cannot
                // be appended directly. All three documents must be non-null on this path, and the
                // order here is the order the server receives them in.
                nodeBattleEnd.SetAttribute("lose", "0");
                nodeBattleEnd.AppendChild(inputDoc.ImportNode(battleInitDoc.DocumentElement, true));        // battle_init_output
                nodeBattleEnd.AppendChild(inputDoc.ImportNode(userSelRtsDoc.DocumentElement, true));        // rts_output
                nodeBattleEnd.AppendChild(inputDoc.ImportNode(battleResultDoc.DocumentElement, true));      // battle_result_output                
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
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_battle_end_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;
            // Failures raise no event, so a caller waiting on DailyDungeonBattleEndOutput gets
            // nothing after an error.
            if (resultValue == "success")
            {
                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonBattleEndOutput, outputDoc);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
