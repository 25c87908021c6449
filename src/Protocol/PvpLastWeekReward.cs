/*
 * Claims last week's PvP reward. MakeInput sends only the standard header. ProcessOutput raises
 * PvpLastWeekRewardOutput both on success and when the code contains no_prize, without updating
 * any local data. Other codes show a developer popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpLastWeekReward
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        public static XmlDocument MakeInput()
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_last_week_prize_input", true, true);
            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_last_week_prize_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            // Contains matches anywhere in the code, so any code that includes "no_prize" is
            // treated like success. Handlers must check the result themselves to tell a real
            // reward from no reward.
            if (resultCode == "success" || resultCode.Contains("no_prize"))
            {
                // Unlike PvpLastSeasonPrize, user info is not refreshed here, so any change must
                // come from the event handlers.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpLastWeekRewardOutput, outputDoc);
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
                    // stock_full still ends in the popup, not the event.
                    case "stock_full":
                        msg = "창고가 가득참";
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
