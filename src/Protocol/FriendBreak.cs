/*
 * Removes a friend by nid. MakeInput nests a friend element holding the nid inside friend_break.
 * ProcessOutput treats not_friend the same as success and raises FriendBreakOutput with a null
 * argument.
 */
using System.Xml;

namespace Protocol {
	public class FriendBreak
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string friendNid)
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_break_input", true, true );
			XmlElement breakNode = hd.AppendChild( srcIntputDoc.CreateElement( "friend_break" ) ) as XmlElement;
			XmlElement firend  = breakNode.AppendChild( srcIntputDoc.CreateElement( "friend" ) ) as XmlElement;
			firend.SetAttribute( "nid", friendNid );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_break_output" );

			string code = root["result"].FirstChild.Value;
			
			// The event carries null rather than the response, so handlers get nothing from it,
			// and the local friend count is not changed here.
			if( code == "success" || code == "not_friend") {
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendBreakOutput, null );
			}
			else {
				string msg = string.Empty;
				switch( code ) {
					case "invalid":
						msg = "invalid : 비정상 입력값";
						break;
					case "token_failed":
						msg = "token_failed : 인증 실패, 로그인 화면으로 돌아갈 것";
						break;
					case "database error":
						msg = "database error = 데이터베이스 관련 에러";
						break;
					default:
						msg = "Unkonwn Result Code. " + code;
						break;
				}
				
				CommonUi.SetDevErrorPopup( msg );
			}
		}
		#endregion
	}
}
