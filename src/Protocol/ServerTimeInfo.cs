/*
 * Asks the server for its current time and hands the answer to the user data. Request sends the
 * header-only document from MakeInput through Pj1.RequestWww under the name server_time_info, and
 * ProcessOutput then checks the reply type and result. On success it parses the server_time text
 * as a 32-bit integer and passes it to SetTimeOffset before raising ServerTimeInfoOutput, so
 * handlers run after that call. Otherwise the result is shown in the developer error popup.
 */
namespace Protocol
{
	using System;
	using System.Xml;
	using System.Collections.Generic;
	
	public class ServerTimeInfo
	{
		static Dictionary<string, int> _resultCodes = new Dictionary<string, int>()
		{
			{ "success",          		 0},
			{ "invalid",          		 1},
			{ "token_failed",     		 2},
			{ "database error",     	 3},
		};
		
		/// <summary>
		/// Other handlers can call this to resync, as ShopHeroPic does on a time_mismatch result.
		/// </summary>
		public static void Request()
		{
			Pj1.RequestWww("server_time_info", MakeInput(), true);
		}

		/*
		 * Input : <xml>
		 *			<meta type="server_time_info_input">
		 *     			<seq>10000000508</seq>
		 *     			<send_time>2013-4-17-20-5-43</send_time>
		 *     			<ignore_opmitization>false</ignore_opmitization>
		 *     			<response_xml>true</response_xml>
		 *   		 </meta>
		 *		   </xml> 
		 */
		public static XmlDocument MakeInput()
		{
			XmlDocument reqDoc = new XmlDocument();
			Common.WriteInputHeader(reqDoc, "server_time_info_input", true, true);
			
			return reqDoc;
		}
		
		/*
		 * Output : <xml>
		 *			   <meta type="server_time_info_output">
		 *      			<seq>10000000508</seq>
		 *     				<receive_time>2013-4-17-20-5-43</receive_time>
		 *   			   </meta>
		 *   			   <result>success</result>
		 *    			   <server_time>20130417200543</server_time>
		 *		   		</xml>
		 */
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode meta = outputDoc.DocumentElement;
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "server_time_info_output", string.Empty);
			
			string result = meta["result"].FirstChild.Value;
			
			if(result == "success")
			{
				// Asserts that the element exists; its FirstChild must hold the time text read
				// below.
				XmlNode serverTime = meta["server_time"];
				Util.Assert(serverTime != null, string.Empty);
				
				GameData._userData.SetTimeOffset(Convert.ToInt32(serverTime.FirstChild.Value));
				
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ServerTimeInfoOutput, outputDoc);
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
					message = "Unkonwn Result Code. " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup(message);
			}
		}
	}
}
