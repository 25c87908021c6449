/*
 * Requests the battle prize list and passes the reply on. MakeInput sends only the standard
 * header. ProcessOutput changes no local data: on success it hands the whole document to
 * PvpBattlePrizeListOutput handlers, and for any other result code it shows a developer popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpBattlePrizeList
    {
        static Dictionary<string, int> keyPos = null;

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_battle_prize_list_input", true, true);
            return inputDoc;
        }

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_battle_prize_list_output");

            // FirstChild is null when the result element is empty, so such a reply throws here.
            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // Nothing is parsed here, so listeners must read the prize list out of outputDoc
                // themselves.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpBattlePrizeListOutput, outputDoc);
            }
            else
            {
                string msg = string.Empty;
                switch (resultCode)
                {
                    case "invalid":
                        msg = "invalid : 비정상 입력값";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "database error":
                        msg = "database error = 데이터베이스 관련 에러";
                        break;
                    default:
                        // Unlisted codes are shown with the raw code appended, so new server codes
                        // still appear in the popup.
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }
                CommonUi.SetDevErrorPopup(msg);
            }
        }
    }
}
