/*
 * Looks up a user by sid. The request carries only the sid attribute, and on success the whole
 * response goes unparsed to FriendFindOutput handlers. Failures, including an unknown user name,
 * show a developer error popup.
 */
using System.Xml;

namespace Protocol {
	public class FriendFind
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string findSid)
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_find_input", true, true );
			XmlElement find = hd.AppendChild( srcIntputDoc.CreateElement( "friend_find" ) ) as XmlElement;
			find.SetAttribute( "sid", findSid );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_find_output" );

			string code = root["result"].FirstChild.Value;
			
			if( code == "success" ) {
				// Handlers read the found user from the document; this method stores nothing in
				// Friend.
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendFindOutput, outputDoc );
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
					case "invalid username":
						msg = "invalid username = 존재하지 않는 유저 이름";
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
