/*
 * Collects friend points from one friend or from all of them. Success raises FriendPointTakeOutput
 * with the response, and any other code shows Failed followed by the raw code.
 */
using System.Xml;

namespace Protocol {
	public class FriendPointTake
	{
		///////////////////////////////////////////////////////////////////////////
		#region << Request >>

		public static XmlDocument MakeInput( string nid = "")
		{
			XmlDocument srcIntputDoc  = new XmlDocument();
			XmlNode hd = Common.WriteInputHeader( srcIntputDoc, "friend_point_take_input", true, true );
			XmlElement point = hd.AppendChild( srcIntputDoc.CreateElement( "friend_point_take" ) ) as XmlElement;

			// The default empty nid means take from all friends: the all attribute is set and no
			// friend element is written. Any other value names a single friend.
			if(nid == string.Empty)
			{
				point.SetAttribute( "all", "1" );
			}
			else
			{
				XmlElement firend  = point.AppendChild( srcIntputDoc.CreateElement( "friend" ) ) as XmlElement;
				firend.SetAttribute( "nid", nid );
			}
			
			return( srcIntputDoc );
		}

		#endregion
		///////////////////////////////////////////////////////////////////////////
		#region << Response >>

		public static void ProcessOutput( XmlDocument outputDoc ) {
			XmlNode root = outputDoc.DocumentElement;
			Util.Assert( root.Attributes.GetNamedItem("type").Value == "friend_point_take_output" );

			string code = root["result"].FirstChild.Value;
			
			if( code == "success" ) {
				Pj1._gameMgr.OnGameEvent( Pj1.GameEvent.FriendPointTakeOutput, outputDoc );
			}
			else {
				CommonUi.SetDevErrorPopup( "Failed.\n" + code );
			}
		}
		#endregion
	}
}
