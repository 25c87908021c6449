/*
 * Sends an invitation to a friend on an external platform and handles the reply. The request
 * carries the platform as its integer value and the target id, plus whatever
 * IMS_GMS_Support.WriteIMSInviteInfo appends under the same header. ProcessOutput ignores every
 * code except success and the two invite-limit codes.
 */
using System.Xml;

namespace Protocol {
	public class ExternalFriendInvite
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( GameData.ExternalFriendInvitePlatform platform, string id )
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "external_friend_invite_input", true, true );
			XmlElement firend  = hd.AppendChild( srcIntputDoc.CreateElement( "external_friend_invite" ) ) as XmlElement;
			firend.SetAttribute( "platform", ((int)platform).ToString() );
			firend.SetAttribute( "id", id );
			
			IMS_GMS_Support.WriteIMSInviteInfo(srcIntputDoc, hd, platform, id);
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "external_friend_invite_output" );
			

			string code = root["result"].FirstChild.Value;
			
			// Any other result returns silently, with no popup and no event.
			switch(code)
			{
			case "success":
			case "daily_invite_limit":
			case "total_invite_limit":
				break;
			default:
				return;
			}
			
			// Only success updates the invite data and messages; the limit codes skip straight to
			// the event, which receives the root element rather than the document.
			if( code == "success" )
			{
				GameData.SetExternalFriendInviteData(root["external_friend_invite"]);
				XmlNodeList messages = root.SelectNodes("messages");
				if(messages.Count > 0)
					MessageList.RecieveMessageList(messages);
			}
			
			Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.ExternalFriendInviteOutput, root );
		}
		#endregion
	}
}
