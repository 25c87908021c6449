/*
 * Requests tutorial info with a header-only input and passes the reply to TutorialInfoOutput
 * listeners. They get the root node on success and null on any other result, so they must handle
 * null; no error popup is shown.
 */
namespace Protocol
{
	using UnityEngine;
	using System.Xml;
	
	public class TutorialInfo
	{		
		public static XmlDocument MakeInput()
		{
			XmlDocument xmlDoc = new XmlDocument();

			XmlNode rootNode = Common.WriteInputHeader(xmlDoc, "tutorial_info_input", true, true);
			
			return xmlDoc;
		}
		
			
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			string result = string.Empty;
						
			XmlNode rootNode = outputDoc.DocumentElement;
				
			Util.Assert(rootNode.Attributes.GetNamedItem("type").Value == "tutorial_info_output");

			XmlNode resultNode = rootNode["result"];
			Util.Assert(resultNode != null);

			result = resultNode.FirstChild.Value;

			if (result == "success")
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.TutorialInfoOutput, rootNode);
			}
			else
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.TutorialInfoOutput, null);
			}
		}
	}	
}
