/*
 * Turns the player's advanced PvP lineup into an edit request and handles the server's answer.
 * MakeInput writes one adv_pvp_team element for each array entry, and under it each deployed
 * hero's id and grid position. ProcessOutput changes no local team data. It raises
 * AdvPvPTeamEditOutput on success, returns to the PvP lobby while the season is being calculated,
 * and otherwise shows a developer error popup.
 */
using System.Xml;

using Protocol;

namespace Protocol {
    public class AdvancedArenaUnitEdit {
        public AdvancedArenaUnitEdit() {
        }

        public static XmlDocument MakeInput(TeamData.Team[] teamArr) {
            XmlDocument doc = new XmlDocument();
            XmlNode requestNode = Common.WriteInputHeader(doc, "adv_pvp_team_edit_input", true, true);
            XmlElement editElem = requestNode.AppendChild(doc.CreateElement("adv_pvp_team_edit")) as XmlElement;
            XmlElement teamsElem = editElem.AppendChild(doc.CreateElement("adv_pvp_teams")) as XmlElement;
            // Team ids are taken from array position, not from team._id. teamArr[0] is sent as id
            // "1" and teamArr[2] as "3", which matches the index-minus-one storage in
            // AdvancedArenaTeamInfo.
            for(int j = 0; j < teamArr.Length; j++) {
                XmlElement teamElem = teamsElem.AppendChild(doc.CreateElement("adv_pvp_team")) as XmlElement;
                TeamData.Team team = teamArr[j];
                teamElem.SetAttribute("id", (j + 1).ToString());
                teamElem.SetAttribute("leader_hero_id", team._leaderHeroId.ToString());
                // Heroes are written in _dpHeroList order. Only the id and x,y are sent; the code
                // and clothes index stay on the client.
                for(int i = 0; i < team._dpHeroList.Count; i++) {
                    TeamData.Team.DpHero dpHero = team._dpHeroList[i];
                    XmlElement heroElem = teamElem.AppendChild(doc.CreateElement("hero")) as XmlElement;
                    heroElem.SetAttribute("id", dpHero._id.ToString());
                    heroElem.SetAttribute("x", dpHero._pos._x.ToString());
                    heroElem.SetAttribute("y", dpHero._pos._y.ToString());
                }
            }

            return doc;
        }

        /// <summary>
        /// The reply is only classified here. On success the stored lineup is not reloaded, and
        /// listeners get the raw reply document.
        /// </summary>
        public static void ProcessOutput(XmlDocument outputDoc) {
            XmlNode outputNode = outputDoc.DocumentElement;
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "adv_pvp_team_edit_output");

            string resultString = outputNode["result"].FirstChild.Value;
            if(resultString == "success") {
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPTeamEditOutput, outputDoc);
            } else if(resultString == "calculate_season") {
                // This mirrors the season-calculation branch of AdvancedArenaTeamInfo: the flag is
                // set and the page goes back to the PvP lobby.
                GameData._advancedArenaData.CalculatingSeason = true;
                Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("PvPLobbyPage");
            } else {
                // Any result other than success or calculate_season ends in a developer popup,
                // with unknown codes shown by their raw text.
                string devErrorMsg = string.Empty;
                switch(resultString) {
                case "invalid":
                    devErrorMsg = "invalid : 비정상 입력값";
                    break;
                case "token_failed":
                    devErrorMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
                    break;
                case "database error":
                    devErrorMsg = "database error = 데이터베이스 관련 에러";
                    break;
                default:
                    devErrorMsg = "Unkonwn Result Code. " + resultString;
                    break;
                }
                CommonUi.SetDevErrorPopup(devErrorMsg);
            }
        }

    }
}
