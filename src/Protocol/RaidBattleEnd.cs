/*
 * Sends the end of a raid battle and applies its result. The episode, level and win values come
 * from static fields that callers set before MakeInput; ep starts at 0. On give-up only lose="1"
 * is sent. Otherwise the battle's init document, the user selection results and the per-battle
 * results are copied into the request. On success the user info and prize items are updated and
 * RaidBattleEndOutput is raised; any other result shows a developer error popup.
 */
namespace Protocol
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Xml;
	
	public class RaidBattleEnd
	{
		public static int ep = 0;
		public static int lv;
		public static int win;
		
		public static XmlDocument MakeInput(XmlDocument battleInitDoc, List<XmlDocument> userSelRtsDocList, List<XmlDocument> battleResultDocList, bool isGiveup)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "raid_battle_end_input", true, true);
			Common.WriteDbCrcCode(xmlDoc, rootNode);
			Common.ComposeNodes(xmlDoc, rootNode);
			
			XmlElement raidNode = rootNode.AppendChild(xmlDoc.CreateElement("raid_battle_end")) as XmlElement;
			raidNode.SetAttribute("episode", ep.ToString());
			raidNode.SetAttribute("level", lv.ToString());
			raidNode.SetAttribute("win", win.ToString());
			
			XmlElement battleEndNode = rootNode.AppendChild(xmlDoc.CreateElement("node_battle_end")) as XmlElement;
			
			if (isGiveup) {
				battleEndNode.SetAttribute("lose", "1");
			}
			else {
				battleEndNode.SetAttribute("lose", "0");
				
				// ImportNode with deep=true copies each source root into this document, because
				// nodes owned by another XmlDocument cannot be appended directly.
				battleEndNode.AppendChild((XmlNode)xmlDoc.ImportNode(battleInitDoc.DocumentElement, true));
				
				XmlElement rtsListNode = battleEndNode.AppendChild(xmlDoc.CreateElement("user_selection_result_list")) as XmlElement;
				// Entries keep list order, and an empty list still yields an empty list element.
				for (int i=0; i<userSelRtsDocList.Count; i++) {
					rtsListNode.AppendChild(xmlDoc.ImportNode(userSelRtsDocList[i].DocumentElement, true));
				}

				XmlElement battleListNode = battleEndNode.AppendChild(xmlDoc.CreateElement("battle_list")) as XmlElement;
				for (int i=0; i<battleResultDocList.Count; i++) {					
					battleListNode.AppendChild(xmlDoc.ImportNode(battleResultDocList[i].DocumentElement, true));
				}
			}
			
			return xmlDoc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;			
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "raid_battle_end_output");
			
			string result = rootNode["result"].FirstChild.Value;
			if (result == "success") {
				Common.UpdateUserInfo(rootNode["user"]);

				// The path is relative to the root, so only item elements under
				// raid_battle_end/prize are used for the stock update.
				XmlNodeList itemNodeList = rootNode.SelectNodes("./raid_battle_end/prize/item");
				Common.UpdateItemStock(itemNodeList);

				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.RaidBattleEndOutput, outputDoc);
			}
			else {
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));				
			}
		}
	}	
}
