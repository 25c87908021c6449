/*
 * Requests team info for another user, and optionally for one of that user's teams. MakeInput
 * nests a target_user element under the header's user element and, when a team id is given, a team
 * element inside target_user. ProcessOutput checks the reply type. On success it forwards the
 * document to PvpTeamInfoOutput without changing local data. Failure codes, including bad user or
 * team ids, show a developer popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
    public class PvpTeamInfo
    {
        #region -------------------------  Called By Protocol Util  -------------------------
        static Dictionary<string, int> keyPos = null;
        #endregion

        #region -------------------------  Called By UI Code  -------------------------

        /// <summary>
        /// Like PvpBattle, this relies on WriteInputHeader having created a user element to attach
        /// target_user to.
        /// </summary>
        public static XmlDocument MakeInput(string targetUserId, string targetTeamId = null)
        {
            XmlDocument inputDoc = new XmlDocument();
            XmlNode rootNode = Common.WriteInputHeader(inputDoc, "team_info_input", true, true);

            // target_user
            XmlElement targetUserNode = rootNode["user"].AppendChild(inputDoc.CreateElement("target_user")) as XmlElement;
            targetUserNode.SetAttribute("id", targetUserId);

            // Only null is tested. An empty string still adds a team element with id="", unlike
            // PvpBattle's revenge check, which also skips empty strings.
            if (targetTeamId != null)
            {
                // The team element goes inside target_user, not beside it, which ties the team id
                // to that user.
                XmlElement targetTeam = targetUserNode.AppendChild(inputDoc.CreateElement("team")) as XmlElement;
                targetTeam.SetAttribute("id", targetTeamId);
            }

            return inputDoc;
        }

        #endregion

        #region -------------------------  Called By Network Manager  -------------------------

        public static void ProcessOutput(XmlDocument outputDoc)
        {
            XmlNode rootNode = outputDoc.DocumentElement;

            // The request and reply type names have no pvp prefix, so this check must match
            // "team_info_output" exactly.
            Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "team_info_output");

            string resultCode = rootNode["result"].FirstChild.Value;
            if (resultCode == "success")
            {
                // Handlers read the team data from the raw document themselves.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpTeamInfoOutput, outputDoc);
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
                    case "invalid_target_user_id":
                        msg = "잘못된 target user의 id";
                        break;
                    case "invalid_target_team_id":
                        msg = "잘못된 target user의 team id";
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
