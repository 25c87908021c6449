/*
 * Requests the dispatch list and rebuilds, from the reply, which heroes sit in which dispatch
 * slots. MakeInput adds a gold cost only when one is given. On success, ProcessOutput refreshes
 * user info and clears the slot id of every regular and irregular hero. It then reassigns slot ids
 * from the reply's hero entries before raising DispatchListOutput.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class DispatchList
	{
		// 파견리스트 입력
		public static XmlDocument MakeInput(int costGold)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "dispatch_list_input", true, true);
			var body_elem = input.AppendChild(doc.CreateElement("dispatch_list")) as XmlElement;
			
			// The gold attribute is written only for a positive cost, so a cost of 0 or below
			// sends the request with no gold at all.
			if (0<costGold)
			{
				body_elem.SetAttribute("gold", costGold.ToString());
			}

			return doc;
		}
		
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "dispatch_list_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				if( root["user"] != null )
					Protocol.Common.UpdateUserInfo( root["user"] , false );
				
				// 파견영웅 슬롯에 할당된 정보를 초기화
				// 특수영웅의 경우도 동일 초기화 하고
				// 파견리스트 출력시 할당상태에 따라 일괄 다시 지정함.
				for(int i=0;i<GameData._heroData._regularHeroDataList.Count;i++) 
				{
					GameData._heroData._regularHeroDataList[i]._dispatchSlotId = 0;
				}

				for(int i=0;i<GameData._heroData._irregularHeroDataList.Count;i++) 
				{
					GameData._heroData._irregularHeroDataList[i]._dispatchSlotId = 0;
				}

				XmlNodeList slotNodes = root.SelectNodes( "./dispatch_list/dispatch_hero_list/hero" );
				for( int i = 0; i < slotNodes.Count; i++ )
				{
					XmlNode slotNode = slotNodes[i];
					
					uint herodataid = System.Convert.ToUInt32(slotNode.Attributes["id"].Value);
					uint dispatchslotid = System.Convert.ToUInt32( slotNode.Attributes["slot_id"].Value );
					// The id must resolve through GetHeroData. Because of the clearing loops
					// above, a hero missing from the reply ends with slot id 0.
					GameData._heroData.GetHeroData(herodataid)._dispatchSlotId = dispatchslotid;
				}				
				
				
				Pj1._gameMgr.OnGameEvent (Pj1.GameEvent.DispatchListOutput, outputDoc);
				
			}
			else
			{
				CommonUi.SetDevErrorPopup( string.Format("{0} Error\n\n{1}", root.Attributes["type"].Value , result ) );
			}
			
		}
		
		
	}
}
