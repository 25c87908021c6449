/*
 * Builds the request that shortens a running dispatch and handles the reply. MakeInput sends the
 * slot id, the seconds to cut and the gold cost under the common input header. ProcessOutput
 * refreshes user info on success and raises DispatchReduceTimeOutput with the reply, or shows a
 * developer error popup otherwise.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class DispatchReduceTime
	{
		public static XmlDocument MakeInput(DispatchSlot dispatchSlot, int reduceTimeSec, int costGold)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "dispatch_reduce_time_input", true, true);
			var body_elem = input.AppendChild(doc.CreateElement("dispatch_reduce_time")) as XmlElement;
			body_elem.SetAttribute("slot_id", dispatchSlot._id.ToString());
			// The seconds and the gold are sent exactly as given; no range check is made here.
			body_elem.SetAttribute("reduce_time", reduceTimeSec.ToString());
			
			body_elem.SetAttribute("gold", costGold.ToString());
			
			return doc;
		}
		
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "dispatch_reduce_time_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				if( root["user"] != null )
					Protocol.Common.UpdateUserInfo( root["user"] , false );
				
				Pj1._gameMgr.OnGameEvent (Pj1.GameEvent.DispatchReduceTimeOutput, outputDoc);
				
			}
			else
			{
				CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", root.Attributes["type"].Value , result ) );
			}
			
		}
		
		
	}
}
