/*
 * Builds the request that gives up a dispatch slot and handles the server's reply. MakeInput
 * writes the slot id and silver cost under the common input header. On success, ProcessOutput
 * refreshes user info when the reply has a user node and raises DispatchGiveupOutput with the
 * reply; any other result shows a developer error popup.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class DispatchGiveup
	{
		public static XmlDocument MakeInput(DispatchSlot dispatchSlot, int costSilver)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "dispatch_giveup_input", true, true);
			var body_elem = input.AppendChild(doc.CreateElement("dispatch_giveup")) as XmlElement;
			body_elem.SetAttribute("slot_id", dispatchSlot._id.ToString());
			
			body_elem.SetAttribute("silver", costSilver.ToString());
			
			return doc;
		}
		
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "dispatch_giveup_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				if( root["user"] != null )
					Protocol.Common.UpdateUserInfo( root["user"] , false );
				
				Pj1._gameMgr.OnGameEvent (Pj1.GameEvent.DispatchGiveupOutput, outputDoc);
				
			}
			else
			{
				// Every non-success result ends here, showing the reply type and the raw result
				// code.
				CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", root.Attributes["type"].Value , result ) );
			}
			
		}
		
		
	}
}
