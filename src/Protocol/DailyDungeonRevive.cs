/*
 * Asks the server to revive a hero in the daily dungeon for gold. MakeInput copies the hero id and
 * gold strings unchanged into a dailydungeon_revive element. ProcessOutput asserts the reply type
 * and raises DailyDungeonReviveOutput only on success. A no_gold result opens a message box, and
 * any other result opens a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 배틀 실행 요구
    //####################################
    public class DailyDungeonRevive
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput(string heroId, string gold)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_revive_input");

            // Paramemeter node
            XmlElement nodeDailyDungeonStart = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "dailydungeon_revive", string.Empty)) as XmlElement;
            // Both values are written as given, with no parsing or range check on this side.
            nodeDailyDungeonStart.SetAttribute("hero_id", heroId);
            nodeDailyDungeonStart.SetAttribute("gold", gold);

            return inputDoc;
        }

        //------------------------------------------------------
        // 2. 결과 처리 API
        //------------------------------------------------------
        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_revive_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;
            // Neither failure branch raises the event, so a caller waiting on
            // DailyDungeonReviveOutput hears nothing after a failed revive.
            if (resultValue == "success")
            {
                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonReviveOutput, outputDoc);
            }
            else if (resultValue == "no_gold")
            {
                // 금화가 없음
                CommonUi._basicMsgBox.Activate(null, 7);
                return;
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
