/*
 * Ends the current expedition, first on the server and then locally. MakeInput sends the id taken
 * from GameData._expeditionData. On success, ProcessOutput calls ExpeditionEnd on that same data
 * before raising ExpeditionEndOutput, so listeners see the local state already ended. A failure
 * only shows a developer error popup and leaves the local expedition untouched.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class ExpeditionEnd
	{
		public static XmlDocument MakeInput() 
		{
			XmlDocument doc = new XmlDocument();
			XmlNode input = Common.WriteInputHeader(doc, "expedition_end_input", true, true );
			
			var expeditionEndElem = input.AppendChild( doc.CreateElement("expedition_end") ) as XmlElement;
			expeditionEndElem.SetAttribute("id", GameData._expeditionData.Id.ToString());
			
			return doc;
		}
		
		
		public static void ProcessOutput( XmlDocument outputDoc ) {
			
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "expedition_end_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				GameData._expeditionData.ExpeditionEnd();				
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ExpeditionEndOutput, outputDoc);
				
			}
			else
			{
				string errMsg = string.Empty;
				switch(result)
				{
					case "invalid" :	//부적합한 입력
						errMsg = "invalid : 비정상 입력값";
						break;
					case "token_failed" : //인증실패
						errMsg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
						break;
				
					case "database error": //DB 에러
						errMsg = "database error = 데이터베이스 관련 에러";
						break;
						
					default:
						errMsg = "Unkonwn Result Code. " + result;
						break;
				}
				
				CommonUi.SetDevErrorPopup( errMsg );
			}
		}
	}
}
