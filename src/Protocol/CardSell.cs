/*
 * Builds a request to sell a number of one card and applies the reply. The request nests a single
 * card element, carrying a code and a count, inside card_sell. ProcessOutput checks the reply type
 * and, when a user element is present, checks that it belongs to the logged-in user. On success it
 * updates the user info and overwrites the stored stock count of each card listed under
 * card_stock, then raises CardSellOutput. Any failure code is shown raw in a developer popup.
 */
using System;
using System.Xml;

namespace Protocol
{
    public class CardSell
    {
        public static XmlDocument MakeInput(uint cardCode, int cardCount)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode methodNode = Common.WriteInputHeader(inputDoc, "card_sell_input", true, true);

            XmlElement cardSell = methodNode.AppendChild(inputDoc.CreateElement("card_sell")) as XmlElement;
            // The resulting shape is <card_sell><card code="…" count="…"/></card_sell>.
            XmlElement card_code = cardSell.AppendChild(inputDoc.CreateElement("card")) as XmlElement;

            card_code.SetAttribute("code", cardCode.ToString());
            card_code.SetAttribute("count", cardCount.ToString());
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode methodNode = outputDoc.DocumentElement;
            Util.Assert(methodNode.Attributes["type"].Value == "card_sell_output");
            // The nid and sid checks run only when the reply carries a user element.
            if (methodNode["user"] != null) {
		        Util.Assert(methodNode["user"].Attributes["nid"].Value == GameData._userData._userNid);
		        Util.Assert(methodNode["user"].Attributes["sid"].Value == GameData._userData._userSid);
            }

            string resultValue = methodNode["result"].FirstChild.Value;
            if( resultValue == "success" ) {
                Common.UpdateUserInfo( methodNode["user"], false );

                // 카드 판매후 변경된 스톡정보 갱신 
                XmlNodeList cardCode = methodNode.SelectNodes("./card_stock/card");
                foreach ( XmlNode node in cardCode ) {
                    // Convert throws a FormatException if the code or count is not numeric text.
                    uint code        = Convert.ToUInt32(node.Attributes["code"].Value);
                    int val         = Convert.ToInt32(node.Attributes["count"].Value);

                    // Every code returned must already be in the count table; this sell never adds
                    // new entries.
                    Util.Assert(GameData._itemData._cardCntTable.ContainsKey(code) == true);
                    // The server's count replaces the stored one rather than being subtracted from
                    // it: stored 5 and reply count 2 leave 2.
                    GameData._itemData._cardCntTable[code] = val;
                }
                     
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.CardSellOutput, outputDoc);
            } else {
                CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", methodNode.Attributes["type"].Value, resultValue));
            }
        }
    }
}
