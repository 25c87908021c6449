/*
 * Fetches the player's PvP info and records that it has arrived. MakeInput sends only the standard
 * header. On success, ProcessOutput sets PvpData._pvpInfoReceived and then raises PvpInfoOutput
 * with the full document. Other result codes show a developer popup and leave the flag as it was.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpInfo
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_info_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_info_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // The flag is set before the event, so handlers and other code that check it see
                // true once the reply is handled. It is never reset here.
                PvpData._pvpInfoReceived = true;

                // Nothing is parsed here, so listeners read the PvP info from outputDoc
                // themselves.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpInfoOutput, outputDoc);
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
                        // Unlisted codes are shown with the raw code appended.
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }

        #endregion
    }
}
