/*
 * Requests a review of one past PvP match by its id. MakeInput adds a match element carrying the
 * id to the standard header. ProcessOutput checks the reply type. On success it forwards the
 * document to PvpReviewOutput handlers without changing local data. Other codes show a developer
 * popup.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Protocol
{
    public class PvpReview
    {
        private static Dictionary<string, int> keyPos = null;

        #region -------------------------  Called By UI Code  -------------------------

        /// <summary>
        /// matchId is written as given. Null or empty values are not checked here.
        /// </summary>
        public static XmlDocument MakeInput(string matchId)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_review_input", true, true);

            // match
            XmlElement matchNode = rootNode.AppendChild(inputDoc.CreateElement("match")) as XmlElement;
            matchNode.SetAttribute("id", matchId);

            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "pvp_review_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // The review data is not parsed here. Listeners read it from outputDoc.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpReviewOutput, outputDoc);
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
