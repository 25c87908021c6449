/*
 * Requests a slice of the PvP ranking and checks who the reply belongs to. MakeInput writes the
 * grade and the start and end ranks as attributes of a pvp_ranking_list element. ProcessOutput
 * asserts the reply type. If a user element is present, it asserts that its nid and sid match the
 * logged-in user. On success it raises PvpRankInfoOutput with the whole document. Other codes show
 * a developer popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class PvpRankProtocol
    {
        #region -------------------------  Called By Protocol Util  -------------------------
        static Dictionary<string, int> keyPos = null;
        #endregion

        #region -------------------------  Called By UI Code  -------------------------

        /// <summary>
        /// All three values are written exactly as given. The code does not check that startRank is
        /// below endRank or that they are numbers.
        /// </summary>
        public static XmlDocument MakeInput(string grade, string startRank, string endRank)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "pvp_ranking_list_input", true, true);

            // pvp_ranking_list
            XmlElement pvpRankNode = rootNode.AppendChild(inputDoc.CreateElement("pvp_ranking_list")) as XmlElement;
            pvpRankNode.SetAttribute("grade", grade);
            pvpRankNode.SetAttribute("start_rank", startRank);
            pvpRankNode.SetAttribute("end_rank", endRank);

            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            // This uses the attribute indexer, which also yields null for a missing attribute, so
            // a reply without a type attribute throws here.
            Util.Assert(rootNode.Attributes["type"].Value == "pvp_ranking_list_output");

            // user
            if (rootNode["user"] != null)
            {
                // Both ids must match the logged-in user. Missing nid or sid attributes throw
                // rather than fail the assertion.
                Util.Assert(rootNode["user"].Attributes["nid"].Value == GameData._userData._userNid);
                Util.Assert(rootNode["user"].Attributes["sid"].Value == GameData._userData._userSid);
            }

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // No local data is changed. Handlers read the ranking entries from outputDoc.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpRankInfoOutput, outputDoc);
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
                        msg = "데이터베이스 관련 에러";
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
