/*
 * Asks the server to retry a daily dungeon battle and reports the gold it cost. MakeInput sends
 * only the daily id of the given node as pos. On success, ProcessOutput checks the user's nid and
 * sid against the stored ones and reads the gold value from the user element. Failures map known
 * result codes to popups. Every path except no_gold raises DailyDungeonBattleRetryOutput with the
 * gold figure, which is -1 when the retry failed.
 */
using System.Xml;

namespace Protocol
{
    //####################################
    // 배틀 실행 요구
    //####################################
    public class DailyDungeonBattleRetry
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId nodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_battle_retry_input");

            // Paramemeter node
            XmlElement nodeDailyDungeonBattleStart = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "dailydungeon_battle_retry", string.Empty)) as XmlElement;
            // The node must exist in the current dungeon. Its daily id, not its path id, goes into
            // pos.
            DgNode node = Pj1._dungeon.GetNode(nodeId);
            nodeDailyDungeonBattleStart.SetAttribute("pos", node._dailyDataId._dailyId.ToString());

            return inputDoc;
        }

        //------------------------------------------------------
        // 2. 결과 처리 API
        //------------------------------------------------------
        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_battle_retry_output", string.Empty);

            // Stays -1 unless the success branch parses a gold value, which lets listeners tell a
            // failed retry from a real cost.
            int retrySpendingGold = -1;   // retry 하면서 소모한 골드 (UI에서 표시하기 위해 사용)

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;
            if (resultValue == "success")
            {
                // userinfo update
                XmlNode xmlUser = rootNode["user"];
                Util.Assert(xmlUser != null, string.Empty);

                string nid = xmlUser.Attributes["nid"].Value;
                Util.Assert(nid == GameData._userData._userNid, string.Empty);

                string sid = xmlUser.Attributes["sid"].Value;
                Util.Assert(sid == GameData._userData._userSid, string.Empty);

                // Update
                retrySpendingGold = System.Convert.ToInt32(xmlUser["gold"].FirstChild.Value);
            }
            else
            {
                string errMsg = string.Empty;

                switch (resultValue)
                {
                    case "token_failed":
                        {
                            errMsg = "token_failed : 인증 실패";
                            CommonUi.SetDevErrorPopup(errMsg);
                            break;
                        }
                    case "database_error":
                        {
                            errMsg = "database_error : 데이터베이스 에러";
                            CommonUi.SetDevErrorPopup(errMsg);
                            break;
                        }
                    // This case returns instead of breaking, so it skips both the trailing popup
                    // and the event. The player sees only the message box.
                    case "no_gold":
                        {
                            errMsg = "no_gold : 금화 부족으로 실패";
                            CommonUi._basicMsgBox.Activate(null, 7);
                            return;
                        }
                    default:
                        {
                            errMsg = "Unkonwn Result Code. " + resultValue;
                            CommonUi.SetDevErrorPopup(errMsg);
                            break;
                        }
                }

                CommonUi.SetDevErrorPopup(errMsg);
            }

            // Notify
            Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonBattleRetryOutput, retrySpendingGold);
        }
    }
}
