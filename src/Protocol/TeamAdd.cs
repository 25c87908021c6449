/*
 * Buys one more team for the gold cost that GameData gives for the next team, then adds that team
 * locally. On success the user's gold is overwritten with the server value, and exactly one team
 * element is expected. Its id becomes a new Team appended to the team list before TeamAddOutput is
 * raised with no data. Failures show a developer popup text chosen by result code.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Xml;

	public class TeamAdd
	{
		static Dictionary<string, int> errorMap;
		
		public static XmlDocument MakeInput()
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "team_add_input", true, true);

			XmlElement goldAddNode = rootNode.AppendChild(xmlDoc.CreateElement("team_add")) as XmlElement;
			goldAddNode.SetAttribute("gold", GameData._teamData.GetCurTeamAddGold().ToString());
			return xmlDoc;
		}
		
			
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "team_add_output");

			string result = rootNode["result"].FirstChild.Value;

			if (result == "success") {
				// Gold is taken from the server's value instead of subtracting the cost locally.
				GameData._userData._gold = Convert.ToInt32(rootNode.SelectSingleNode("./user/gold").FirstChild.Value);				
				XmlNodeList teamNodelist = rootNode.SelectNodes("./teams/team");
				Util.Assert(teamNodelist.Count == 1);

				TeamData.Team newTeam = new TeamData.Team();
				newTeam._id = Convert.ToUInt32(teamNodelist[0].Attributes["id"].Value);
				// Only the id is set on the new team here.
				GameData._teamData._teamList.Add(newTeam);
				
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.TeamAddOutput, null);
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
