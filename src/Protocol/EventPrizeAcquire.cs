/*
 * Claims the prize for an event code and records the claim in GameData._eventPrize_EventCodeList.
 * MakeInput sends the enum as its integer value. On success, ProcessOutput stores the delivered
 * messages and adds the returned code. For already_acquired it only checks that the code is
 * recorded. It raises EventPrizeAcquireOutput with no document for either of these two results.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class EventPrizeAcquire
	{
		// event_prize_acquire
		public static XmlDocument MakeInput(GameData.EventPrize_EventCode eventCode)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "event_prize_acquire_input", true, true );
			
			int event_code = (int)eventCode;
			var input_elem = root.AppendChild(doc.CreateElement("event_prize_acquire" )) as XmlElement;
			input_elem.SetAttribute("event_code", event_code.ToString(  ));
			
			return doc;
		}
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "event_prize_acquire_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				XmlNodeList messageList =  root.SelectNodes( "messages" );
				MessageList.RecieveMessageList( messageList );
				
				if( root["event_prize_acquire"] != null )
				{
					//우편물에 들어있는 각 보상별로 메시지를 만듦.(Message/ReceivedMessageList.cs 에서 보상에 대한 메시지 작성)
					
					int event_code = System.Convert.ToInt32( root["event_prize_acquire"].Attributes["event_code"].Value );
					GameData.EventPrize_EventCode eventPrizeCode = (GameData.EventPrize_EventCode)event_code;
					// The assert expects each code to be added once, so a second success for the
					// same code would trip it.
					Util.Assert( !GameData._eventPrize_EventCodeList.Contains(eventPrizeCode), string.Empty );
					GameData._eventPrize_EventCodeList.Add( eventPrizeCode );
				}
			}
			else if( result == "already_acquired" )
			{				
				//이전에 다운받았으니( top화면 진입 )  only로 동작한것.
				
				if( root["event_prize_acquire"] != null )
				{
					int event_code = System.Convert.ToInt32( root["event_prize_acquire"].Attributes["event_code"].Value );
					GameData.EventPrize_EventCode eventPrizeCode = (GameData.EventPrize_EventCode)event_code;
					Util.Assert( GameData._eventPrize_EventCodeList.Contains(eventPrizeCode) == true, string.Empty );
				}
			}
			
			
			// Any other result falls through silently, with no popup and no event.
			if( result == "success" || result == "already_acquired" )
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.EventPrizeAcquireOutput, null );
			}
		}
	}
}
