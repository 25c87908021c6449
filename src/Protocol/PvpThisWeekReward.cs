/*
 * Builds the request for this week's PVP prize list and handles its reply. MakeInput returns a
 * document holding only the header. ProcessOutput checks the reply type, then either hands the
 * whole document to the game manager as PvpThisWeekRewardOutput or turns the result string into a
 * message for the developer error popup.
 */
namespace Protocol
{
	using System.Xml;
	using System.Collections.Generic;
	
	public class PvpThisWeekReward
	{
		//-------------------- FIELD ----------------------

		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",         			0},
			{ "invalid",        			1},
			{ "token_failed",       		2},
			{ "database error",         	3},
		};
		
		//-------------------- FUNCTION -------------------
		
		// Input Data
		// <xml>
		//    <meta type="pvp_this_week_prize_list_input">
		//      <seq>1</seq>
		//      <send_time>2012-3-8-20-4-55</send_time>
		//      <ignore_opmitization>false</ignore_opmitization>
		//      <response_xml>true</response_xml>
		//    </meta>
		// </xml>
		public static XmlDocument MakeInput()
		{
			XmlDocument reqDoc = new XmlDocument();
			// The request carries no body beyond this header, so the returned document is complete
			// once this call returns.
			Common.WriteInputHeader(reqDoc, "pvp_this_week_prize_list_input", true, true);
			
			return reqDoc;
		}
		
		// Output Data
		// <xml>
		//	 <meta type="pvp_this_week_prize_list_output">
		//     <seq>1</seq>
		//     <receive_time>2012-3-9-7-15-7</receive_time>
		//   </meta>
		//   <result>success</result>
		// </xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode xmlNode = outputDoc.DocumentElement;
			
			Util.Assert(xmlNode.Attributes.GetNamedItem("type").Value == "pvp_this_week_prize_list_output", string.Empty);
			
			// Expects a result element with a text child. The text is compared exactly, so case
			// and spaces matter.
			string result = xmlNode["result"].FirstChild.Value;
			if (result=="success")
			{
				// 결과		--------------			
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.PvpThisWeekRewardOutput, outputDoc);
			}
			else
			{
				string message = string.Empty;
				
				switch (result)
				{
				case "invalid":
					message = "invalid : 비정상 입력값";
					break;
					
				case "token_failed":
					message = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
					break;
					
				case "database error":
					message = "database error = 데이터베이스 관련 에러";
					break;
					
				default:
					// Any unlisted result, such as "quest_running", becomes "Unkonwn Result Code.
					// quest_running" in the popup.
					message = "Unkonwn Result Code. " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup(message);
			}
		}
	}
}
