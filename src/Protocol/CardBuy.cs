/*
 * Builds the request for buying a card with silver and applies the reply. On success the
 * CardBuyOutput event is raised first, and only then are the user info and the card counts under
 * card_buy/card updated. Handlers that read GameData synchronously therefore see the values from
 * before the purchase. Failures map four known result codes to messages, and any other code goes
 * to a developer popup along with its raw text.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Protocol
{
    public class CardBuy
    {
        static Dictionary<string, int> _statHash;

        public static XmlDocument MakeInput(uint cardCode, int silver)
        {
            XmlDocument inputDoc = new XmlDocument();

            XmlNode methodNode = Common.WriteInputHeader(inputDoc, "card_buy_input", true, true);

            // <card_buy code="cardCode" silver="silver">
            XmlElement charUse = methodNode.AppendChild(inputDoc.CreateElement("card_buy")) as XmlElement;
            charUse.SetAttribute("code", cardCode.ToString() );
            // Both values are sent as decimal text, for example code="1005" silver="300".
            charUse.SetAttribute("silver", silver.ToString());
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            // header
            XmlNode methodNode = outputDoc.DocumentElement;
            Util.Assert(methodNode.Attributes.GetNamedItem("type").Value == "card_buy_output");

            string resultValue = methodNode["result"].FirstChild.Value;
            if ( resultValue == "success" ) {
                Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.CardBuyOutput, outputDoc );
                // The second argument is false here, as it is in every other reply handler in this
                // document.
                Common.UpdateUserInfo(methodNode["user"], false);
                // The XPath is relative to the root element; if no card nodes match, an empty list
                // is passed.
                Common.UpdateCardCntTable(methodNode.SelectNodes("./card_buy/card"));
            }
            else {
                string strErrorMessage = string.Empty;
                // Unlisted codes fall to the default branch, which appends the raw code after the
                // "Unkonwn Result Code." prefix.
                switch ( resultValue ) {
                case "invalid":
                    strErrorMessage = "invalid : 기타잘못된 경우";
                    break;
                case "token_failed":
                    strErrorMessage = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                    break;
                case "not_enough_gold":
                    strErrorMessage = "은화 부족";
                    break;
                case "invalid_gold":
                    strErrorMessage = "잘못된 은화 액수";
                    break;
                default :
                    strErrorMessage = "Unkonwn Result Code. " + resultValue;
                    break;
                }

                CommonUi.SetDevErrorPopup(strErrorMessage);
            }
        }
    }
}
