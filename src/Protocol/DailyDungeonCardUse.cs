/*
 * Tells the server a card was used during a daily dungeon battle. MakeInput builds the progress
 * nodes from the marker's selected path number minus one and adds a card element with the code and
 * an optional param. It also marks daily quests locally. ProcessOutput asserts the reply type and,
 * on success, raises DailyDungeonCardUseOutput with the root element rather than the document.
 * Failures open a developer error popup.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 용의 혈흔 탐색 전투시 카드 지급/(포션?)사용 (card_stock_get)
    //####################################
    public class DailyDungeonCardUse
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId curNodeId, uint cardCode, int param)
        {
            XmlDocument inputDoc = new XmlDocument();
            // The progress nodes below take their path from _pathChoiceSelNo - 1, not from
            // curNodeId: a selection number of 3 yields path 2.
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_card_use_input");

            // 현재 진행정보 기록
            Protocol.Common.ComposeDailyNodes(inputDoc, rootNode, Pj1._dungeon._userMarkerData._pathChoiceSelNo - 1);

            // Paramemeter node
            XmlElement nodeDailyDungeonBattleUse = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "dailydungeon_card_use", string.Empty)) as XmlElement;
            XmlElement nodeCard = (((XmlNode)nodeDailyDungeonBattleUse).AppendChild(inputDoc.CreateElement(string.Empty, "card", string.Empty)) as XmlElement);

            nodeCard.SetAttribute("code", cardCode.ToString());
            // -1 marks "no param", so a real value of -1 cannot be sent.
            if (param != -1)
            {
                nodeCard.SetAttribute("param", param.ToString());
            }


            // 퀘스트 체크
            Pj1._dailyQuestMgr.SuccessQuest(401);
            // Quest progress is recorded while the request is built, so it counts even if the
            // server later rejects the card. Quest 402 is added only for codes of 9 and above.
            if (cardCode >= 9)
            {
                Pj1._dailyQuestMgr.SuccessQuest(402);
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

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_card_use_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            if (resultValue == "success")
            {
                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonCardUseOutput, rootNode);
            }
            else
            {
                CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
