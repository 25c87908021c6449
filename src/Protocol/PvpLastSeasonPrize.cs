/*
 * Claims the previous season's PvP prize. MakeInput sends only the standard header. On success,
 * ProcessOutput refreshes user info from the reply and raises PvpLastSeasonPrizeOutput. Other
 * codes, including having no prize to give, show a developer popup and raise no event.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpLastSeasonPrize
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_last_season_prize_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_last_season_prize_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // User info is refreshed before the event so that handlers see the values after
                // the prize is applied.
                Common.UpdateUserInfo(rootNode["user"]);

                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpLastSeasonPrizeOutput, outputDoc);
            }
            else
            {
                string msg = string.Empty;
                switch (resultCode)
                {
                    case "invalid":
                        msg = "invalid : 기타 잘못 된 경우";
                        break;
                    case "token_failed":
                        msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                        break;
                    case "database error":
                        msg = "db error";
                        break;
                    // Here no_prize is treated as a failure and shown in the popup.
                    // PvpLastWeekReward instead treats it as success.
                    case "no_prize":
                        msg = "지급할 보상이 없음";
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
