/*
 * Sends friend points to one friend by nid. The request is fixed to type normal and holds a nested
 * friend element. Success raises FriendPointGiveOutput with the response, and any other code shows
 * a generic Failed popup with the raw code appended.
 */
using System.Xml;

namespace Protocol {
	public class FriendPointGive
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string nid)
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_point_give_input", true, true );
			XmlElement point = hd.AppendChild( srcIntputDoc.CreateElement( "friend_point_give" ) ) as XmlElement;
			point.SetAttribute( "type", "normal" );
			XmlElement firend  = point.AppendChild( srcIntputDoc.CreateElement( "friend" ) ) as XmlElement;
			firend.SetAttribute( "nid", nid );
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_point_give_output" );

			string code = root["result"].FirstChild.Value;
			
			if( code == "success" ) {
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendPointGiveOutput, outputDoc );
			}
			else {
				// No code is mapped to a message here; the raw code follows a line break.
				CommonUi.SetDevErrorPopup( "Failed.\n" + code );
			}
		}
		#endregion
	}
}
