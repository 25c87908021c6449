/*
 * Builds the request that starts a dispatch from a slot and handles the reply. MakeInput copies
 * the slot's id, monster id and food along with the required time. It then nests one hero element
 * for each id in the list. ProcessOutput refreshes user info on success and raises
 * DispatchStartOutput, or shows a developer error popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace Protocol
{
	public class DispatchStart
	{
		public static XmlDocument MakeInput(DispatchSlot dispatchSlot, int reqTime, XmlElement dispatchParamNode, List<uint> heroIdList)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "dispatch_start_input", true, true);
			
			var body_elem = input.AppendChild(doc.CreateElement("dispatch_start")) as XmlElement;
			
			body_elem.SetAttribute("slot_id", dispatchSlot._id.ToString());
			body_elem.SetAttribute("monster_id", dispatchSlot._monsterId.ToString());
			body_elem.SetAttribute("require_time", reqTime.ToString());
			body_elem.SetAttribute("food", dispatchSlot._food.ToString());

			var hero_list_elem = body_elem.AppendChild(doc.CreateElement("hero_list")) as XmlElement;
			// Heroes are written in list order. An empty list yields an empty hero_list element,
			// and duplicate ids are sent as duplicates.
			foreach(uint heroid in heroIdList)
			{
				XmlElement heroElement = hero_list_elem.AppendChild(doc.CreateElement("hero")) as XmlElement;
				heroElement.SetAttribute("id", heroid.ToString());
			}
			
			return doc;
		}
		
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "dispatch_start_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				if( root["user"] != null )
					Protocol.Common.UpdateUserInfo( root["user"] , false );
				
				Pj1._gameMgr.OnGameEvent (Pj1.GameEvent.DispatchStartOutput, outputDoc);
				
			}
			else
			{
				CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", root.Attributes["type"].Value , result ) );
			}
			
		}
		
		
	}
}
