/*
 * Sends team layouts to the server, either one team or every team, and reports failures. MakeInput
 * reads the teams from GameData._teamData._teamList. With editTeamIdx -1 it sends all of them;
 * otherwise it sends only the team at that index, and with index 0 and a non-zero newAceTeamId it
 * also names the ace team. During the early tutorial it adds a tutorial marker and advances the
 * tutorial server step. ProcessOutput changes no state on success.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Xml;

	public class TeamEdit
	{
		static Dictionary<string, int> errorMap;
		
		public static XmlDocument MakeInput(int editTeamIdx = -1, UInt32 newAceTeamId = 0)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "team_edit_input", true, true);

            // The marker is sent only once. Setting the step to 3 makes later calls skip this
            // block, which also needs a tutorial manager and a step of 2 or lower.
            if (Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step <= 2)
            {
                TutorialGlobalData._outGame_Tutorial_Server_Step = 3;

                XmlElement commentNode = xmlDoc.CreateElement("tutorial");
                commentNode.InnerText = "1";
                XmlElement supportDataNode = rootNode.AppendChild(commentNode) as XmlElement;
            }


			XmlElement teamsNode = rootNode.AppendChild(xmlDoc.CreateElement("teams")) as XmlElement;

			// Ace
			if (editTeamIdx == 0L && newAceTeamId != 0) {
				XmlElement aceNode = teamsNode.AppendChild(xmlDoc.CreateElement("team_ace")) as XmlElement;
				aceNode.SetAttribute("id", newAceTeamId.ToString());				
			}

			// 추가 하나만
			if ( editTeamIdx != -1) {
				// Any value other than -1 is used directly as a list index, so it must be in
				// range.
				TeamData.Team addTeam = GameData._teamData._teamList[editTeamIdx];
				XmlElement editTeamNode = teamsNode.AppendChild(xmlDoc.CreateElement("team")) as XmlElement;
				editTeamNode.SetAttribute("id", addTeam._id.ToString());				

				// A team with no heroes is sent with only its id, without leader_hero_id or hero
				// elements.
				if (addTeam._dpHeroList.Count > 0) {
					editTeamNode.SetAttribute("leader_hero_id", addTeam._leaderHeroId.ToString());

					foreach (TeamData.Team.DpHero dpHero in addTeam._dpHeroList) {
						XmlElement heroNode = editTeamNode.AppendChild(xmlDoc.CreateElement("hero")) as XmlElement;
						heroNode.SetAttribute("id", dpHero._id.ToString());
						heroNode.SetAttribute("x", dpHero._pos._x.ToString());
						heroNode.SetAttribute("y", dpHero._pos._y.ToString());
					}
				}
			}
			// 전체
			else {
				// Builds the same per-team layout as the single-team branch, for each team in list
				// order.
				for (int i=0; i<GameData._teamData._teamList.Count; i++) {
					TeamData.Team addTeam = GameData._teamData._teamList[i];
					XmlElement editTeamNode = teamsNode.AppendChild(xmlDoc.CreateElement("team")) as XmlElement;
					editTeamNode.SetAttribute("id", addTeam._id.ToString());				

					if (addTeam._dpHeroList.Count > 0) {
						editTeamNode.SetAttribute("leader_hero_id", addTeam._leaderHeroId.ToString());

						foreach (TeamData.Team.DpHero dpHero in addTeam._dpHeroList) {
							XmlElement heroNode = editTeamNode.AppendChild(xmlDoc.CreateElement("hero")) as XmlElement;
							heroNode.SetAttribute("id", dpHero._id.ToString());
							heroNode.SetAttribute("x", dpHero._pos._x.ToString());
							heroNode.SetAttribute("y", dpHero._pos._y.ToString());
						}
					}
				}
			}

			return xmlDoc;
		}
		
			
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;			
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "team_edit_output");
			
			string result = rootNode["result"].FirstChild.Value;
						
			// Nothing is changed on success, because the layout that was sent was read from
			// GameData.
			if (result == "success") {
			}
			else {
				string errMsg = string.Empty;
				
				switch (result) {					
					case "token_failed":		// 인증실패, 로그인 화면으로 돌아갈 것
						errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";	break;
					case "invalid":				// 잘못된 배틀 노드 번호 등의 잘못된 파라미터
						errMsg = "invalid : 잘못된 배틀 노드 번호 등의 잘못된 파라미터";	break;
					default:
						errMsg = "Unkonwn Result Code. " + result;		break;
				}
				
				CommonUi.SetDevErrorPopup(errMsg);
			}
		}
	}	
}
