/*
 * Requests event notice information and passes the whole reply on without parsing it. MakeInput
 * sends only the common header. On success, ProcessOutput raises EventNoticeInfoOutput with the
 * reply document, so listeners read its contents. On failure it maps invalid, token_failed and
 * database_error to developer messages and falls back to the raw code.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class EventNoticeInfo
	{
		// event_notice_info
		public static XmlDocument MakeInput()
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "event_notice_info_input", true, true);
			
			return doc;
		}
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "event_notice_info_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.EventNoticeInfoOutput, outputDoc);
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
					errMsg = "Error : " + result;
					break;
				}
				
				CommonUi.SetDevErrorPopup( errMsg );
			}
		}
	}
}
