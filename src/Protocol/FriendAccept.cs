/*
 * Accepts a pending friend request identified by nid. Success raises the local friend count and
 * then raises FriendAcceptOutput. Known refusal codes open the basic message box with a numeric
 * message id, and all other codes show a developer error popup.
 */
using System.Xml;

namespace Protocol {
	public class FriendAccept
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string nid )
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_accept_input", true, true );
			XmlElement accept = hd.AppendChild( srcIntputDoc.CreateElement( "friend_accept" ) ) as XmlElement;
			XmlElement firend  = accept.AppendChild( srcIntputDoc.CreateElement( "friend" ) ) as XmlElement;
			firend.SetAttribute( "nid", nid );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_accept_output" );

			string code = root["result"].FirstChild.Value;
			
			if( code == "success" ) {
				// The count is raised locally; the next friend_list response overwrites it with
				// the count of the parsed list.
				Friend._curFriendCount++;
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendAcceptOutput, outputDoc );
			}
			else if(code == "already_request")
			{
				// The second argument selects the message the box shows, and each refusal code
				// maps to its own number.
				CommonUi._basicMsgBox.Activate(null, 22);
			}
			else if(code == "already_friend")
			{
				CommonUi._basicMsgBox.Activate(null, 23);
			}
			else if(code == "not_enough_friend_slot")
			{
				// With no free slot the friend list is requested again, so
				// FriendList.ProcessOutput can refresh the count and max, and the message box
				// opens.
				Pj1.RequestWww("friend_list", FriendList.MakeInput());
				CommonUi._basicMsgBox.Activate(null, 24);
			}
			else if(code == "not_enough_opponent_friend_slot")
			{
				CommonUi._basicMsgBox.Activate(null, 31);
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
