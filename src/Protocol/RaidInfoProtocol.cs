/*
 * Requests raid info for an episode, level and type, each sent as a decimal string attribute. On
 * success the raw response goes to listeners through RaidInfoOutput for them to parse; otherwise a
 * developer error popup shows the type and result.
 */
namespace Protocol
{
	using UnityEngine;
	using System.Xml;
	
	public class RaidInfoProtocol
	{
		public static XmlDocument MakeInput(int episode, int level, int type)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "raid_info_input", true, true);

			XmlElement raidNode = rootNode.AppendChild(xmlDoc.CreateElement("raid_info")) as XmlElement;

			raidNode.SetAttribute("episode", episode.ToString());
			raidNode.SetAttribute("level", level.ToString());
			raidNode.SetAttribute("type", type.ToString());
			
			return xmlDoc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;	
			Util.Assert(rootNode.Attributes["type"].Value == "raid_info_output");
			
			// Only the first child of result is read, so that element must hold its text directly.
			string result = rootNode["result"].FirstChild.Value;			
			if (result == "success") {
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.RaidInfoOutput, outputDoc);
			}
			else {
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, result));				
			}
		}
	}	
}
