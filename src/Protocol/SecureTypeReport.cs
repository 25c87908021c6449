namespace Protocol
{
	using System.Xml;
	
	/// <summary>
	/// Sends a security report that holds only the header.
	/// </summary>
	public class SecureTypeReport
	{
		//-------------------- FUNCTION -------------------

		//<?xml version='1.0' encoding='UTF-8' ?>
		// <xml>
		//   <meta type="secure_type_report_input">
		//     <seq>1</seq>
		//     <send_time>2012-3-20-17-41-24</send_time>
		//     <ignore_opmitization>false</ignore_opmitization>
		//     <response_xml>true</response_xml>
		//   </meta>
		// </xml>
		public static XmlDocument MakeInput()
		{
			XmlDocument xd 		= new XmlDocument();
			
			// The returned root is not used, because nothing is added after the header.
			XmlNode root 		= Common.WriteInputHeader(xd, "secure_type_report_input", true, true);
			
			return xd;
		}
		
		// <?xml version="1.0" encoding="UTF-8"?>
		// <xml>
		//   <meta type="secure_type_report_output">
		//     <seq>1</seq>
		//     <receive_time>2012-3-20-17-45-45</receive_time>
		//   </meta>
		//   <result>success</result>
		// </xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode Root = outputDoc.DocumentElement;
			
			Util.Assert(Root.Attributes.GetNamedItem("type").Value == "secure_type_report_output", string.Empty);
			
			// The result is never read. Listeners get the raw document, whatever the outcome.
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.SecureTypeReportOutput, outputDoc);
		}
	}
}
