/*
 * Claims the treasure card at a daily dungeon node and handles the reply. MakeInput records the
 * progress nodes for the node's path, then appends card_acquire with the turn, the node's daily id
 * and an optional dice-control value, in the same layout as the other daily dungeon node requests.
 * ProcessOutput asserts the reply type and raises DailyDungeonCardAcquireOutput on success.
 * Otherwise it turns the result code into a developer error message.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 용의 혈흔 탐색 전투애니가 출력된 후 보물상자 던전카드 지급
    //####################################
    public class DailyDungeonCardAcquire
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput (int turnNo, DgNode.NodeId catchNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader (inputDoc, "dailydungeon_card_acquire_input");

            // 현재 진행정보 기록
            Protocol.Common.ComposeDailyNodes (inputDoc, rootNode, catchNodeId._pathId);

            // pos holds the node's daily id, while the path id has already gone into the progress
            // nodes above.
            DgNode node = Pj1._dungeon.GetNode (catchNodeId);
            XmlElement nodeCardAcquire = rootNode.AppendChild (inputDoc.CreateElement (string.Empty, "card_acquire", string.Empty)) as XmlElement;
            nodeCardAcquire.SetAttribute ("turn", turnNo.ToString ());
            nodeCardAcquire.SetAttribute ("pos", node._dailyDataId._dailyId.ToString ());

            // The last list entry is sent only when it is greater than zero, and an empty list
            // throws on the index.
            int diceControlSentence = (int)Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
            if (diceControlSentence > 0)
            {
                nodeCardAcquire.SetAttribute("dicecontrol", diceControlSentence.ToString());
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
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_card_acquire_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            if (resultValue == "success")
            {
                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonCardAcquireOutput, outputDoc);
            }
            else
            {
                string errMsg = string.Empty;

                // Only token_failed and invalid get their own text. Any other code is shown with
                // the raw value appended, for example "Unkonwn Result Code. busy".
                switch (resultValue)
                {
                    case "token_failed": { errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것"; break; }
                    case "invalid": { errMsg = "invalid : 잘못된 배틀 노드 번호 등의 잘못된 파라미터"; break; }
                    default: { errMsg = "Unkonwn Result Code. " + resultValue; break; }
                }

                CommonUi.SetDevErrorPopup(errMsg);
            }
        }
    }
}
