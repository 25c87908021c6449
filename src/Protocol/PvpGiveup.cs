/*
 * Sends a give-up request for the current PvP match and handles the reply. MakeInput sends only
 * the standard header. On success, ProcessOutput refreshes user info and then raises
 * PvpGiveupOutput. Failure codes, including running out of daily give-ups or having no matched
 * opponent, show a developer popup and raise no event.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpGiveup
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            // The type string written here is what the server reads to route the request. The
            // reply is checked against its own type in ProcessOutput.
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_givup_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_giveup_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // User info is refreshed before the event so that handlers see the server's values
                // after the give-up.
                Common.UpdateUserInfo(rootNode["user"]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpGiveupOutput, outputDoc);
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
                    // Both this case and "no opponent" are limits enforced by the server. The
                    // client only reports them.
                    case "no daily giveup chance":
                        msg = "no daily giveup chance = 하루 3번 허용된 giveup 찬스를 모두 소모하였음";
                        break;
                    case "no opponent":
                        msg = "no opponent = matchfind 로 대전 상대를 찾은 상태가 아님";
                        break;
                    default:
                        msg = "Unkonwn Result Code. " + resultCode;
                        break;
                }

                CommonUi.SetDevErrorPopup(msg);
            }
        }

        #endregion
    }
}
