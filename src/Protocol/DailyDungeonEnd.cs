/*
 * Closes a daily dungeon run by reporting the cherry totals gathered and applying the server's
 * rewards. MakeInput writes the header, progress nodes for path 0 and a dailydungeon_end element
 * holding one cherry element. That element's attributes carry each nonzero total from
 * GameData._dungeonData. On success ProcessOutput updates user info, then the card stock from
 * card_stock/card, and only then raises DailyDungeonEndOutput, so listeners see the refreshed
 * data. Failures show a developer error popup and raise no event.
 */
using System.Xml;
using UnityEngine;

namespace Protocol
{
    //####################################
    // 용의 혈흔 탐색 (일일던전) 종료 호출
    //####################################
    public class DailyDungeonEnd
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_end_input");
            // Uses a fixed path of 0; this request carries no node id.
            Protocol.Common.ComposeDailyNodes(inputDoc, rootNode, 0);

            // Paramemeter node
            XmlElement nodeDailyDungeonEnd = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "dailydungeon_end", string.Empty)) as XmlElement;
            // The cherry element is always appended, even when every total is zero; in that case
            // it goes out with no attributes.
            XmlElement nodeCherry = (((XmlNode)nodeDailyDungeonEnd).AppendChild(inputDoc.CreateElement(string.Empty, "cherry", string.Empty)) as XmlElement);

            // Each stat is written only when its total is above zero. With exp 3, str 2 and all
            // others 0, the element gets exp="3" and str="2" and nothing else.
            if (GameData._dungeonData._totalcherryExp1Count > 0)
            {
                nodeCherry.SetAttribute("exp", GameData._dungeonData._totalcherryExp1Count.ToString());
            }

            if (GameData._dungeonData._totalcherryVitCount > 0)
            {
                nodeCherry.SetAttribute("vit", GameData._dungeonData._totalcherryVitCount.ToString());
            }

            if (GameData._dungeonData._totalcherryIntCount > 0)
            {
                nodeCherry.SetAttribute("int", GameData._dungeonData._totalcherryIntCount.ToString());
            }

            if (GameData._dungeonData._totalcherrySprCount > 0)
            {
                nodeCherry.SetAttribute("spr", GameData._dungeonData._totalcherrySprCount.ToString());
            }

            if (GameData._dungeonData._totalcherrySpdCount > 0)
            {
                nodeCherry.SetAttribute("spd", GameData._dungeonData._totalcherrySpdCount.ToString());
            }

            if (GameData._dungeonData._totalcherryStrCount > 0)
            {
                nodeCherry.SetAttribute("str", GameData._dungeonData._totalcherryStrCount.ToString());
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
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_end_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;

            if (resultValue == "success")
            {
                // Update user info
                Common.UpdateUserInfo(rootNode["user"]);

                // Update card stock info
                XmlNodeList itemList = rootNode.SelectNodes("./card_stock/card");
                // The path is relative to the root, so card elements must sit directly under a
                // root-level card_stock. If there are none, the table update receives an empty
                // list.
                Common.UpdateCardCntTable(itemList);

                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonEndOutput, outputDoc);
            }
            else
            {
                string errMsg = string.Empty;

                switch (resultValue)
                {
                    case "token_failed": { errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것"; break; }
                    case "invalid": { errMsg = "invalid' = 부적합한 에피소드, 챕터, 난이도"; break; }
                    default: { errMsg = "Unkonwn Result Code. " + resultValue; break; }
                }

                CommonUi.SetDevErrorPopup(errMsg);
            }
        }
    }
}
