/*
 * Builds a request to use a card at the current dungeon node and handles the reply. Building the
 * request also credits daily quests, before any server answer arrives. On success the card counts
 * under card_stock are updated, and the root element, not the whole document, is passed with the
 * CardUseOutput event.
 */
using UnityEngine;
using System;
using System.Xml;

namespace Protocol
{
    public class CardUse
    {
        public static XmlDocument MakeInput(DgNode.NodeId curNodeId, string cardCode, int param)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode methodNode = Common.WriteInputHeader( inputDoc, "card_use_input", true, true );

            Common.ComposeNodes(inputDoc, methodNode);

            // <card_use node=“pathid:nodeno” code="유저고유코드">
            XmlElement charUse = methodNode.AppendChild(inputDoc.CreateElement("card_use")) as XmlElement;
            charUse.SetAttribute("node", curNodeId._pathId + ":" + curNodeId._nodeNo);
            charUse.SetAttribute("code", cardCode);
            // -1 means no parameter; every other value, including 0, is sent.
            if ( param != -1 ) charUse.SetAttribute("param", param.ToString());

            // Quest 401 is credited every time a request is built, whether or not the server later
            // accepts the use.
            Pj1._dailyQuestMgr.SuccessQuest(401); // 스킬 사용하기

            // The card code must parse as an int, or Convert throws; for example, "12" credits
            // both quests, while "5" credits only 401.
            if (Convert.ToInt32(cardCode) >= 9 /* 마나 가호 이상 */ )
                Pj1._dailyQuestMgr.SuccessQuest(402); // 3성 마법사용

            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            // header
            XmlNode methodNode = outputDoc.DocumentElement;
            Util.Assert(methodNode.Attributes.GetNamedItem("type").Value == "card_use_output");

            string resultValue = methodNode["result"].FirstChild.Value;
            if ( resultValue == "success" ) {
                Common.UpdateCardCntTable( methodNode.SelectNodes("./card_stock/card"));

                // Unlike the other card handlers here, this one passes methodNode rather than
                // outputDoc as the event payload.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CardUseOutput, methodNode );
            } else {
                CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", methodNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
