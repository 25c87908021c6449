/*
 * Asks the server to find a PvP opponent. MakeInput sends only the standard header. ProcessOutput
 * raises PvpMatchfindOutput both when a match is found and when none is found, and changes no
 * local data. Other codes, such as having no daily PvP life left, show a developer popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpMatchfind
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_matchfind_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_matchfind_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            // "cannot find an opponent" goes to the event as well, not the popup. Listeners must
            // check the result element to tell a match from a miss.
            if (resultCode == "success" || resultCode == "cannot find an opponent")
            {
                // The event carries the raw document, so the opponent data is parsed by its
                // handlers.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpMatchfindOutput, outputDoc);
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
                    // Running out of daily life is reported only through the developer popup.
                    case "no daily pvp life":
                        msg = "no daily pvp life = PVP life 를 모두 소모하여 더 이상 대전이 불가능한 상태";
                        break;
                    case "cannot find an opponent":
                        msg = "cannot find an opponent = 조건에 맞는 대전 상태를 찾을 수 없습니다.";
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
