/*
 * Sends a raid start request with food, episode, level and the chosen units, then handles the
 * reply. On success the user info is updated and RaidBattleStartOutput is raised. A not_exist
 * result shows message 138, whose handler closes the episode page. Any other result shows a
 * developer error popup.
 */
namespace Protocol
{
	using UnityEngine;
	using System;
	using System.Xml;
	
	public class RaidBattleStart
	{
		public static XmlDocument MakeInput(int food, int episode, int level, WantedUnit[] units)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "raid_battle_start_input", true, true);

			XmlElement raidNode = rootNode.AppendChild(xmlDoc.CreateElement("raid_battle_start")) as XmlElement;

			raidNode.SetAttribute("food", food.ToString());
			raidNode.SetAttribute("episode", episode.ToString());
			raidNode.SetAttribute("level", level.ToString());
			
			XmlElement teamsNode = raidNode.AppendChild(xmlDoc.CreateElement("teams")) as XmlElement;
			for (int i = 0; i < units.Length - 1; ++i)
			{
				if (!units[i].IsEmpty())
				{
					XmlElement teamNode = teamsNode.AppendChild(xmlDoc.CreateElement("team")) as XmlElement;				
					// Team ids are 1-based array positions, so units[2] is sent as id 3. Empty
					// slots are left out but do not shift the ids after them.
					teamNode.SetAttribute("id", (i + 1).ToString());
					teamNode.SetAttribute("user_id", units[i].Id.ToString());
				}
			}
			
			return xmlDoc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;	
			Util.Assert(rootNode.Attributes["type"].Value == "raid_battle_start_output");
			
			string result = rootNode["result"].FirstChild.Value;
			if (result == "success") {
				Common.UpdateUserInfo(rootNode["user"]);
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.RaidBattleStartOutput, outputDoc);
			}
			else if (result == "not_exist") {
				CommonUi._basicMsgBox.Activate(OnMsgBoxHandler, 138, null, "Ok", null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
			}
			else {
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));				
			}
		}

		private static void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
		{
			// If the page entry is not an Episode, the as cast gives null and nothing is closed.
			Episode episodewindow = Pj1._gameMgr._stageMgr._curStage._pageTable["EpisodePage"] as Episode;
			if (episodewindow != null)
			{
				episodewindow.Close();
			}	
		}
	}	
}
