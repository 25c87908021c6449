/*
 * Reports that the gargoyle statue on a daily dungeon stage was completed. MakeInput sends only
 * the header and the progress nodes for the node's path, with no parameter element of its own.
 * ProcessOutput asserts the reply type and raises DailyDungeonGargoyle with the reply on success.
 * Otherwise it shows token_failed, invalid or the raw code in a developer error popup.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
    //####################################
    // 용의 혈흔 탐색 스테이지 가고일 동상 완성
    //####################################
    public class DailyDungeonGargoyle
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput(DgNode.NodeId curNodeId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader (inputDoc, "dailydungeon_gargoyle_input");
            // Only the node's _pathId is used; unlike the other node requests there is no pos or
            // turn attribute.
            Common.ComposeDailyNodes (inputDoc, rootNode, curNodeId._pathId);

            return inputDoc;
        }

        //------------------------------------------------------
        // 2. 결과 처리 API
        //------------------------------------------------------
        // 타겟을 지정한 서버의 응답을 처리하는 함수
        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_gargoyle_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            // The event name has no Output suffix, so listeners must subscribe to
            // DailyDungeonGargoyle itself.
            if (resultValue == "success")
            {
                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonGargoyle, outputDoc);
            }
            else
            {
                string errMsg = string.Empty;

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
