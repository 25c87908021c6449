/*
 * Submits the chosen team and starting card deck for a daily dungeon run, and stores the map data
 * the server returns. MakeInput sends the week, the team id and, when the deck is not empty, a
 * cards element with one card per distinct code and its count. On success ProcessOutput refreshes
 * the card stock and keeps the whole reply in GameData._dungeonData._mapInitXmlData. It then
 * updates user info and raises DailyDungeonStartOutput with no payload, so listeners read the
 * stored document. On failure it shows a popup and sets the next stage to the camp's EpisodePage.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    //####################################
    // 클라이언트에서 던전 캐릭터 설정이 완료되면 서버에게 유저의 던전 투입정보를 Input으로 전송합니다.
    //####################################
    public class DailyDungeonStart
    {
        //------------------------------------------------------
        // 1. 노드 생성 API
        //------------------------------------------------------
        // Request input(client to server) document,
        // teamId : 클라이언트에 의해 결정된 편성정보 (캐릭터들의 배치)
        public static XmlDocument MakeInput(uint teamId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Protocol.Common.WriteInputHeader(inputDoc, "dailydungeon_start_input");

            // Paramemeter node
            XmlElement nodeDailyDungeonStart = rootNode.AppendChild(inputDoc.CreateElement(string.Empty, "dailydungeon_start", string.Empty)) as XmlElement;
            // DailyDungeonInfo stores the server's week plus one, so subtracting 1 here sends back
            // the original: a stored 3 goes out as 2.
            nodeDailyDungeonStart.SetAttribute("week", (DailyDungeonData._week - 1).ToString());

            // team
            XmlElement nodeTeam = (((XmlNode)nodeDailyDungeonStart).AppendChild(inputDoc.CreateElement(string.Empty, "team", string.Empty)) as XmlElement);
            nodeTeam.SetAttribute("id", teamId.ToString());

            // 던전 시작 카드
            if (GameData._dungeonData._cardDeck.Count > 0)
            {
                // Counts copies per card code. A deck of codes 5, 5, 9 yields 5→2 and 9→1, which
                // becomes two card elements below.
                Hashtable cards = new Hashtable();

                // 각 카드별 수량을 구함
                foreach (ItemData.Item card in GameData._dungeonData._cardDeck)
                {
                    if (!cards.ContainsKey(card._code))
                    {
                        cards[card._code] = 0;
                    }

                    int count = (int)cards[card._code];
                    cards[card._code] = count + 1;
                }

                XmlElement nodeCards = (XmlElement)((XmlNode)nodeDailyDungeonStart).AppendChild(inputDoc.CreateElement(string.Empty, "cards", string.Empty));
                // Hashtable enumeration order is not defined, so the card elements may not follow
                // the deck's order.
                foreach (System.Collections.DictionaryEntry item in cards)
                {
                    // The key is unboxed as uint, so card._code must be stored as a uint for this
                    // cast to succeed.
                    uint cardCode = (uint)item.Key;
                    int count = (int)item.Value;
                    
                    XmlElement nodeCard = (XmlElement)((XmlNode)nodeCards).AppendChild(inputDoc.CreateElement(string.Empty, "card", string.Empty));
                    nodeCard.SetAttribute("code", cardCode.ToString());
                    nodeCard.SetAttribute("count", count.ToString());
                }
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
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "dailydungeon_start_output", string.Empty);

            // result
            XmlNode result = rootNode["result"];
            string resultValue = result.FirstChild.Value;
            if (resultValue == "success")
            {
                // Update card stock info
                XmlNodeList itemList = rootNode.SelectNodes("./card_stock/card");
                Common.UpdateCardCntTable(itemList);

                // Stored before the event fires, because the event itself carries no document.
                GameData._dungeonData._mapInitXmlData = outputDoc;

                Common.UpdateUserInfo(rootNode["user"]);

                // Notify
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.DailyDungeonStartOutput, null);
            }
            else
            {
                CommonUi.SetDevErrorPopup("Failed.\n" + resultValue);

                // 이런 경우는 처리해줄 것, 배틀로 바로 진입해서는 안된다
                Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");
            }
        }
    }
}
