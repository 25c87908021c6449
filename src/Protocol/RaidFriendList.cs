/*
 * Requests the raid friend list with a header-only input. On success the whole response goes to
 * listeners through RaidFriendListOutput; otherwise a developer error popup shows the response
 * type and result.
 */
namespace Protocol
{
	using UnityEngine;
	using System.Xml;
	
	public class RaidFriendList
	{
		public static XmlDocument MakeInput()
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "raid_friend_list_input", true, true);
			return xmlDoc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;
			Util.Assert(rootNode.Attributes["type"].Value == "raid_friend_list_output");
			
			string result = rootNode["result"].FirstChild.Value;
			if (result == "success") {
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.RaidFriendListOutput, outputDoc);
			}
			else {
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));				
			}
		}
	}	
}
