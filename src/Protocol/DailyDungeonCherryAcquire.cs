/*
 * Claims the cherry at a daily dungeon node and processes the outcome. MakeInput follows the
 * shared daily layout: header, progress nodes for the node's path, then cherry_acquire with pos,
 * turn and an optional dice-control value. ProcessOutput asserts the reply type. On success it
 * refreshes user info only when a user element came back, then raises
 * DailyDungeonCherryAcuqireOutput. Failures map token_failed and invalid to fixed texts and show
 * anything else with the raw code.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
    //####################################
    // 배틀 실행 요구
    //####################################
    public class DailyDungeonCherryAcquire
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput(int turnNo, DgNode.NodeId curNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_cherry_acquire_input");
            Protocol.Common.ComposeDailyNodes(inputDoc, rootNode, curNodeId._pathId);

            // Paramemeter node
            XmlElement nodeCherryAcquire = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "cherry_acquire", string.Empty)) as XmlElement;
            DgNode node = Pj1._dungeon.GetNode(curNodeId);
            nodeCherryAcquire.SetAttribute("pos", node._dailyDataId._dailyId.ToString());
            nodeCherryAcquire.SetAttribute("turn", turnNo.ToString());

            // An empty _diceControlList throws here. A last value of 0 or less sends no
            // dicecontrol attribute.
            int diceControlSentence = (int)Pj1._dungeon._diceControlList[Pj1._dungeon._diceControlList.Count - 1];
            if (diceControlSentence > 0)
            {
                nodeCherryAcquire.SetAttribute("dicecontrol", diceControlSentence.ToString());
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
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_cherry_acquire_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            if (resultValue == "success")
            {
                // When user is absent the stored user data stays unchanged, and the event is still
                // raised.
                if (rootNode["user"] != null)    // only in boss node
                {
                    Common.UpdateUserInfo(rootNode["user"]);
                }

                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonCherryAcuqireOutput, outputDoc);
            }
            else
            {
                string errMsg = string.Empty;

                // A failed reply ends with the popup after this switch; no event is raised.
                switch (resultValue)
                {
                    case "token_failed": { errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것"; break; }
                    case "invalid": { errMsg = "invalid : 잘못된 배틀 노드 번호 등의 잘못된 파라미터"; break;  }
                    default: { errMsg = "Unkonwn Result Code. " + resultValue; break; }
                }

                CommonUi.SetDevErrorPopup(errMsg);
            }
        }
    }
}
