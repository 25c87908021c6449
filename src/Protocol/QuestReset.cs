namespace Protocol
{
	using System.Xml;
	
	/*
	 * 2013/06/13
	 * 
	 * Spec.
	 * 
	 * Request
	 * 		<xml>
	 * 			<meta type='quest_reset_input'>...</meta>
	 * 		</xml>
	 * 
	 * Response
	 * 		<xml>
	 * 			<meta type='quest_reset_output'>...</meta>
	 * 			<result>
	 * 				success			성공
	 * 				invalid			기타 잘못된 경우
	 * 				token_failed	인증 실패
	 * 				database_error  데이터 베이스 관련 에러
	 * 			</result>
	 * 		</xml>
	 */
	public class QuestReset
	{
		/// <summary>
		/// The reset request carries only the header.
		/// </summary>
		public static XmlDocument MakeInput()
		{
			XmlDocument reqDoc = new XmlDocument();
			Common.WriteInputHeader(reqDoc, "quest_reset_input", true, true);
			
			return reqDoc;
		}
		
		// Output Data
		// 			 <xml>
		//				<meta type="quest_reset_output">
		//     				<seq>10000000513</seq>
		//     				<receive_time>2013-6-10-9-2-24</receive_time>
		//   				</meta>
		//   				<result>success</result>
		//			</xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// 변경된 정보를 받기 위해 다시 요청 날림
			Pj1.RequestWww("quest_info", QuestInfo.MakeInput(), true);
		}
	}
}
