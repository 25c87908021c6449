/*
 * Requests friend PvP info and passes the reply on. MakeInput sends only the standard header.
 * ProcessOutput checks the reply type. On success it forwards the whole document to
 * PvpFriendInfoOutput handlers without changing any local data. Any other result code shows a
 * developer popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpFriendInfo
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_friend_info_input", true, true);

            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_friend_info_output");

            // A reply whose result element is missing or empty throws here before either branch
            // runs.
            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // Handlers get the raw document and must parse the friend data themselves.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpFriendInfoOutput, outputDoc);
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
                        // Unknown codes are shown with the code appended, e.g. "Unkonwn Result
                        // Code. xyz".
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }

        #endregion
    }
}
