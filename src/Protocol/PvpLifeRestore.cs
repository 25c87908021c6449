/*
 * Buys a restore of PvP lives. MakeInput sends only the standard header. On success, ProcessOutput
 * refreshes user info and then raises PvpLifeRestoreOutput. If lives still remain or gold is
 * short, the server refuses, and like any other failure code this shows a developer popup with no
 * event.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpLifeRestore
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_life_restore_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            // A reply whose root has no type attribute throws here, because GetNamedItem returns
            // null.
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_life_restore_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // User info is refreshed before the event so that handlers see the updated values
                // after the purchase.
                Common.UpdateUserInfo(rootNode["user"]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpLifeRestoreOutput, outputDoc);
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
                    // The server refuses a restore while lives remain, so the client must not
                    // assume the request always succeeds.
                    case "daily lives remain":
                        msg = "daily lives remain = 아직 pvp life 가 남아 있음";
                        break;
                    case "no gold":
                        msg = "no gold = 금화 부족";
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
