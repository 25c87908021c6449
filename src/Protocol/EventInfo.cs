/*
 * Fetches the active event bonuses and rebuilds GameData._eventData from them. MakeInput sends
 * only the common header. On success, ProcessOutput clears the list and reads each event_bonus's
 * start time, end time and optional rate attributes. It adds one Event for each nonzero rate,
 * carrying only that rate plus the shared time window, then raises EventInfoOutput. Failures map
 * known result codes to developer messages.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class EventInfo
	{
		// event_bonus_info
		public static XmlDocument MakeInput()
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "event_bonus_info_input", true, true);
			
			return doc;
		}
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "event_bonus_info_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				// Clearing first means the list holds only this reply's bonuses; a reply with no
				// event_bonus nodes leaves it empty.
				GameData._eventData.Clear();
				
				XmlNodeList dailyList =  root.SelectNodes( "event_bonuses/event_bonus" );
				
				foreach( XmlNode node in dailyList )
				{
					// Start and end are required attributes, parsed as 32-bit ints and widened to
					// long when stored.
					int startTime = System.Convert.ToInt32( node.Attributes["start_datetime"].Value );
					int endTime = System.Convert.ToInt32( node.Attributes["end_datetime"].Value );
					
					// A missing rate attribute stays 0, and a rate of 0 produces no entry.
					int exp_rate = 0;
					int gold_rate = 0;
					int food_rate = 0;
					int arenaPoint_rate = 0;
					int wanted_rate = 0;
					
					if( node.Attributes["exp_r"] != null )
					{
						exp_rate = System.Convert.ToInt32( node.Attributes["exp_r"].Value );
					}
					
					if( node.Attributes["silver_r"] != null )
					{
						// The silver_r value goes into gold_rate and is stored as silver_rate.
						gold_rate = System.Convert.ToInt32( node.Attributes["silver_r"].Value );
					}
					
					if( node.Attributes["chapter_food"] != null )
					{
						food_rate = System.Convert.ToInt32( node.Attributes["chapter_food"].Value );
					}
					
					// raid_r is stored as wanted_rate and pvp_ticket as arenaPoint_count, so these
					// attribute names differ from the fields they fill.
					if( node.Attributes["raid_r"] != null )
					{
						wanted_rate = System.Convert.ToInt32( node.Attributes["raid_r"].Value );
					}
					
					if( node.Attributes["pvp_ticket"] != null )
					{
						arenaPoint_rate = System.Convert.ToInt32( node.Attributes["pvp_ticket"].Value );
					}
					
					//경험치 보너스
					if( exp_rate != 0 )
					{
						// For example, a bonus with exp_r=50 and silver_r=20 yields two Event
						// entries with the same window: one with exp_rate 50 and one with
						// silver_rate 20.
						EventData.Event tempData = new EventData.Event();
						
						tempData.start_time = (long)startTime;
						tempData.end_time = (long)endTime;
						tempData.exp_rate = exp_rate;
						
						GameData._eventData.Add( tempData );
					}
					
					//금 보너스
					if( gold_rate != 0 )
					{
						EventData.Event tempData = new EventData.Event();
						
						tempData.start_time = (long)startTime;
						tempData.end_time = (long)endTime;
						tempData.silver_rate = gold_rate;
						
						GameData._eventData.Add( tempData );
					}
					
					//자원채집 보너스
					if( food_rate != 0 )
					{
						EventData.Event tempData = new EventData.Event();
						
						tempData.start_time = (long)startTime;
						tempData.end_time = (long)endTime;
						tempData.food_count = food_rate;
						
						GameData._eventData.Add( tempData );
					}
					
					//pvp 보너스 원정대에서는 현상금 사냥으로 
					if( wanted_rate != 0 )
					{
						EventData.Event tempData = new EventData.Event();
						
						tempData.start_time = (long)startTime;
						tempData.end_time = (long)endTime;
						tempData.wanted_rate = wanted_rate;
						
						GameData._eventData.Add( tempData );
					}
					
					//레이드 이벤트 아레나 포인트로 변경
					if( arenaPoint_rate != 0 )
					{
						EventData.Event tempData = new EventData.Event();
						
						tempData.start_time = (long)startTime;
						tempData.end_time = (long)endTime;
						tempData.arenaPoint_count = arenaPoint_rate;
						
						GameData._eventData.Add( tempData );
					}
				}
				
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.EventInfoOutput, outputDoc);

				return;
			}
			else
			{
				string errMsg = string.Empty;
				switch(result)
				{
				case "invalid" : //비정상적인 입력 (기본 ize체크)
					errMsg = "invalid : 비정상 입력값";
					break;
				case "token_failed" : //인증실패
					errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
					break;
				case "database_error" : //데이터 베이스 관련 에러
					errMsg = "데이터 베이스 관련 에러";
					break;
				default:
					// An unlisted code gets a generic message containing the raw result.
					errMsg = "Error : " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup( errMsg );
			}
		}
	}
}
