/*
 * Reports the end of an expedition battle and stores the messages the server returns. StageId must
 * be set before MakeInput, which writes it into the request and then resets it. A give-up sends
 * lose=1 alone; otherwise the battle init, user selection and result documents are imported as
 * children. ProcessOutput saves the messages and raises ExpeditionBattleEndOutput on success, or
 * shows a developer error popup.
 */
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class ExpeditionBattleEnd
	{
		
		/*
        <!--  원정대 전투종료 입력 -->
        <expedition_battle_end_input>
          <expedition_battle_end stage="정수"/>
          <node_battle_end lose="1 or 0">            
                  - 1이면 battle_init, user_selectable_rt, battle_result 노드 없음.
            <battle_init ... /> , <user_selectable_rt/>, <battle_result/>
          </node_battle_end>
        </expedition_battle_end_input>		
		 */
		private static int _stageId = -1;
		/// <summary>
		/// Stage id for the next MakeInput call; -1 means none has been set since the last request
		/// was built.
		/// </summary>
		public static int StageId
		{
			set { _stageId = value; }
			get { return _stageId; }
		}
		
		public static XmlDocument MakeInput( XmlDocument battleInitDoc, XmlDocument userSelRtsDoc, XmlDocument battleResultDoc, bool isGiveup ) 
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader( doc, "expedition_battle_end_input", true, true );

			// The DB CRC code is written right after the header and before the battle end
			// elements.
			Common.WriteDbCrcCode(doc, root);
			
			var bEndElem = root.AppendChild(doc.CreateElement("expedition_battle_end")) as XmlElement;
			bEndElem.SetAttribute("stage", _stageId.ToString());
			
			// Because of this reset, a second MakeInput without a new StageId sends stage -1, so
			// each set value is sent once.
			_stageId = -1;
			
			//배틀 엔드
			var battleEndElem = root.AppendChild(doc.CreateElement("node_battle_end")) as XmlElement;
			// When giving up, the three documents are never read and may be null.
			if( isGiveup )
			{
				battleEndElem.SetAttribute("lose", "1");
			}
			else
			{
				battleEndElem.SetAttribute("lose", "0");
				
				// A deep ImportNode is needed because nodes from another XmlDocument cannot be
				// appended directly. All three documents must be non-null on this path.
				battleEndElem.AppendChild( doc.ImportNode(battleInitDoc.DocumentElement, true) );
				battleEndElem.AppendChild( doc.ImportNode(userSelRtsDoc.DocumentElement, true) );
				battleEndElem.AppendChild( doc.ImportNode(battleResultDoc.DocumentElement, true) );
			}
			
			return doc;
		}	
	
		
		public static void ProcessOutput( XmlDocument outputDoc ) {
			
			XmlNode root = outputDoc.DocumentElement;
			
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "expedition_battle_end_output", string.Empty );
			
			string result = root["result"].FirstChild.Value;
			if( result == "success" )
			{
				//메시지를  받아들여 저장.
				XmlNodeList messageList =  root.SelectNodes( "messages" );
				MessageList.RecieveMessageList( messageList );
				
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.ExpeditionBattleEndOutput, outputDoc );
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
				case "verify_fail" : //검증 실패
					errMsg = "검증 실패";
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
