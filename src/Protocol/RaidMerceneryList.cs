/*
 * Asks for raid friend recommendations with a header-only request. The request and response type
 * strings use raid_friend_recommend_list rather than the class name. A success raises
 * RaidMerceneryListOutput with the whole response; other results show a developer error popup.
 */
namespace Protocol
{
	using UnityEngine;
	using System.Xml;
	
	public class RaidMerceneryList
	{
		public static XmlDocument MakeInput()
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "raid_friend_recommend_list_input", true, true);
			return xmlDoc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes["type"].Value == "raid_friend_recommend_list_output");
			
			string result = rootNode["result"].FirstChild.Value;
			if (result == "success") {
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.RaidMerceneryListOutput, outputDoc);
			}
			else {
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));				
			}
		}
	}	
}
