/*
 * Builds the request for another user's advanced PvP team details and loads the reply into the
 * other-user data in GameData._advancedArenaData. MakeInput puts the target user id into the
 * request. On success, ProcessOutput replaces any earlier other-user data with this user's level,
 * league, rank, scores, heroes, equipment and teams, then raises AdvPvPTeamInfoOutput with the
 * reply. Heroes must be stored before teams are read, because each team member takes its code and
 * clothes index from those stored heroes.
 */
using System;
using System.Xml;

using Protocol;

namespace Protocol {
    public class AdvancedArenaTeamInfo {
        public AdvancedArenaTeamInfo() {
        }

        /// <summary>
        /// The request body goes under the node that Common.WriteInputHeader returns. userId is
        /// written unchanged as the target_user_id attribute of a single adv_pvp_team_info element.
        /// </summary>
        public static XmlDocument MakeInput(string userId) {
            XmlDocument doc = new XmlDocument();
            XmlNode requestNode = Common.WriteInputHeader(doc, "adv_pvp_team_info_input", true, true);

            XmlElement infoElem = requestNode.AppendChild(doc.CreateElement("adv_pvp_team_info")) as XmlElement;
            infoElem.SetAttribute("target_user_id", userId);

            return doc;
        }

        public static void ProcessOutput(XmlDocument outputDoc) {
            XmlNode outputNode = outputDoc.DocumentElement;
            // The reply must carry the matching output type, so a reply meant for another request
            // fails this assertion instead of being parsed.
            Util.Assert(outputNode.Attributes.GetNamedItem("type").Value == "adv_pvp_team_info_output");

            // The result text is the first child of the result element. If that element or its
            // text is missing, this line throws a NullReferenceException.
            string resultString = outputNode["result"].FirstChild.Value;
            if(resultString == "success") {
                // Earlier other-user data is cleared first, so heroes, items and teams from a
                // previous lookup cannot mix with this user's.
                GameData._advancedArenaData.ClearOtherData();
                XmlNode infoNode = outputNode.SelectSingleNode("adv_pvp_team_info");
                int targetLevel = Convert.ToInt32(infoNode.Attributes["level"].Value);
                int targetLeagueInt = Convert.ToInt32(infoNode.Attributes["league"].Value);
                // The league integer is cast straight to Tier. C# accepts values that have no
                // named member, so nothing here checks the range.
                AdvancedArenaData.Tier targetLeague = (AdvancedArenaData.Tier)targetLeagueInt;
                int targetRank = Convert.ToInt32(infoNode.Attributes["rank"].Value);
                int targetScore = Convert.ToInt32(infoNode.Attributes["pvp_score"].Value);
                int targetMaxScore = Convert.ToInt32(infoNode.Attributes["max_pvp_score"].Value);
                GameData._advancedArenaData.SetOtherInfo(targetLevel, targetRank, targetScore, targetMaxScore, targetLeague);

                // Heroes are stored before the teams loop below, which looks each team member up
                // among them.
                XmlNodeList heroNodeList = infoNode.SelectNodes("herolist/hero");
                foreach(XmlNode heroNode in heroNodeList) {
                    HeroData.Hero newHero = new HeroData.Hero();
                    Common.UpdateHeroData(newHero, heroNode);
                    GameData._advancedArenaData.AddOtherHeroData(newHero);
                }

                XmlNodeList itemNodeList = infoNode.SelectNodes("item_hero/item");
                foreach(XmlNode itemNode in itemNodeList) {
                    ItemData.Item newEquip = new ItemData.Item();
                    Common.UpdateHeroEqItem(newEquip, itemNode);
                    GameData._advancedArenaData.AddOtherItemData(newEquip);
                }

                // Every team and hero attribute read here is required; a missing one throws a
                // NullReferenceException on .Value.
                XmlNodeList teamNodeList = infoNode.SelectNodes("adv_pvp_teams/adv_pvp_team");
                foreach(XmlNode teamNode in teamNodeList) {
                    TeamData.Team team = new TeamData.Team();
                    team._id = Convert.ToUInt32(teamNode.Attributes["id"].Value);
                    team._leaderHeroId = Convert.ToUInt32(teamNode.Attributes["leader_hero_id"].Value);
                    XmlNodeList heroList = teamNode.SelectNodes("hero");
                    foreach(XmlNode heroNode in heroList) {
                        TeamData.Team.DpHero hero = new TeamData.Team.DpHero();
                        hero._id = Convert.ToUInt32(heroNode.Attributes["id"].Value);
                        hero._pos = new BtPos();
                        hero._pos._x = Convert.ToInt32(heroNode.Attributes["x"].Value);
                        hero._pos._y = Convert.ToInt32(heroNode.Attributes["y"].Value);
                        // The team member's code and clothes index come from the other-user hero
                        // stored above with the same id. The XML gives only the id and the x,y
                        // grid position.
                        HeroData.Hero heroData = GameData._advancedArenaData.GetOtherHeroData().GetHeroData(hero._id);
                        hero._code = heroData._code;
                        hero._clothesIndex = heroData._clothesIndex;
                        team.AddDpHero(hero);
                    }
                    // Server team ids start at 1, so team id 1 is stored at index 0 and id 3 at
                    // index 2. This mirrors AdvancedArenaUnitEdit, which sends array index j as id
                    // j+1.
                    GameData._advancedArenaData.AddOtherTeam((int)team._id - 1, team);
                }

                // The event is raised only after all data is stored, so listeners see the complete
                // team info.
                Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.AdvPvPTeamInfoOutput, outputDoc);
            } else if(resultString == "calculate_season") {
                // While the season is being calculated, the flag is set and the current page is
                // sent back to the PvP lobby.
                GameData._advancedArenaData.CalculatingSeason = true;
                Pj1._gameMgr._stageMgr._curStage._curPage.SetNextPage("PvPLobbyPage");
            } else {
                // Other results only map to a developer error message. Unrecognised codes are
                // shown with their raw text appended.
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
