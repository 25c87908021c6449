/*
 * Downloads the full friend list and rebuilds the local Friend store from it. On success
 * ProcessOutput clears friends of type FRIEND and stores the max slot count from friend_list. It
 * then passes each friend element to SetFriendData, which adds the friends and recomputes the
 * current count, and only after that raises FriendListOutput. FriendAccept requests this list
 * again when slots run out.
 */
using System.Xml;

namespace Protocol {
	public class FriendList
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput()
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_list_input", true, true );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_list_output" );

			string code = root["result"].FirstChild.Value;
			if( code == "success" ) {
				
				// Clearing first makes the list a full replacement, so friends absent from the
				// response disappear locally.
				Friend.Clear(Friend.FRIEND_TYPE.FRIEND);
				XmlNode flNode = root["friend_list"];
				// max is required; a missing attribute throws before any friend is added.
				Friend._maxFriendCount = System.Convert.ToInt32(flNode.Attributes["max"].Value);
					
				XmlNodeList friendNodeList = flNode.SelectNodes("friend");
				SetFriendData(friendNodeList);
					
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendListOutput, outputDoc );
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

		
		public static void SetFriendData( XmlNodeList friendNodeList )
		{
			// Every attribute read below must be present; after the clear in ProcessOutput, an
			// empty node list adds nothing and leaves the count at 0.
			foreach(XmlNode n in friendNodeList)
			{
				Friend.FriendData friendData = new Friend.FriendData();
				
				friendData._nid = n.Attributes["nid"].Value;
				friendData._sid = n.Attributes["sid"].Value;
				friendData._person_code = System.Convert.ToInt32(n.Attributes["person_code"].Value);
				friendData._level = System.Convert.ToInt32(n.Attributes["level"].Value);
				friendData._last_login_date = n.Attributes["last_login_date"].Value;
				friendData._last_point_send = n.Attributes["last_point_send"].Value;
				// has_received_point is true only for the exact text "1".
				friendData._has_received_point = n.Attributes["has_received_point"].Value == "1";
				// skin_code fills _clothes_index, and league fills _adv_pvp_tier.
				friendData._clothes_index = System.Convert.ToInt32(n.Attributes["skin_code"].Value);
				friendData._adv_pvp_tier = System.Convert.ToInt32(n.Attributes["league"].Value);
				
				Friend.AddFriend(friendData, Friend.FRIEND_TYPE.FRIEND);
			}
			// The count is taken from the store rather than from the node list, so it reflects
			// whatever AddFriend kept.
			Friend._curFriendCount = Friend.GetFriendCount(Friend.FRIEND_TYPE.FRIEND);
		}
		#endregion
	}
}
