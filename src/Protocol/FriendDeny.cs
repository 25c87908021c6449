/*
 * Declines a pending friend request identified by nid. On success FriendDenyOutput is raised with
 * the response document. Every other code ends in a developer error popup, and no local friend
 * data is updated.
 */
using System.Xml;

namespace Protocol {
	public class FriendDeny
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string nid )
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_deny_input", true, true );
			XmlElement deny = hd.AppendChild( srcIntputDoc.CreateElement( "friend_deny" ) ) as XmlElement;
			XmlElement firend  = deny.AppendChild( srcIntputDoc.CreateElement( "friend" ) ) as XmlElement;
			firend.SetAttribute( "nid", nid );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_deny_output" );

			string code = root["result"].FirstChild.Value;
			if( code == "success" ) {
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendDenyOutput, outputDoc );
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
					// Beyond the shared codes, this switch maps four slot and duplicate-request
					// codes to their own texts; their keys contain spaces and must match exactly.
					case "no empty friend slot":
						msg = "no empty friend slot = 더 이상 친구를 추가할 여력이 없으므로 친구 요청 불가";
						break;
					case "no empty friend slot to the opponent":
						msg = "no empty friend slot to the opponent = 친구 요청한 상대가 더 이상 친구 추가 불가";
						break;
					case "the opponent is alreay friend":
						msg = "the opponent is alreay friend = 상대방은 이미 친구임";
						break;
					case "friend request is already sent":
						msg = "friend request is already sent = 상대방에게 이미 친구 요청이 들어 가 있음.";
						break;
					default:
						// Any other code, including underscore codes such as already_friend used
						// by friend_accept, falls through to the unknown-code text.
						msg = "Unkonwn Result Code. " + code;
						break;
				}
				
				CommonUi.SetDevErrorPopup( msg );
			}
		}
		#endregion
	}
}
