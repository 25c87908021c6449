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
	 * 			<meta type='quest_thessia_accept_input'>...</meta>
	 * 			<quest_thessia_accept>
	 * 				<quests>
	 * 					<quest code='퀘스트 코드'/>
	 * 					...
	 * 					<quest code='퀘스트 코드'/>
	 * 				</quests>
	 * 			</quest_thessia_accept>
	 * 		</xml>
	 * 
	 * Response
	 * 		<xml>
	 * 			<meta type='quest_thessia_accept_output'>...</meta>
	 * 			<result>
	 * 				success				성공
	 * 				invalid				기타 잘못된 경우
	 * 				token_failed		인증 실패
	 * 				quest_running		이미 진행중인 퀘스트가 있음
	 * 				time_over			이미 진행할 수 없는 퀘스트임(제한 시간)
	 * 				database_error		데이터 베이스 관련 에러
	 * 			</result>
	 * 		</xml>
	 */
	public class QuestThessiaAccept
	{
		/// <summary>
		/// Builds a Thessia accept request, with the quest codes nested under a quests element.
		/// </summary>
		public static XmlDocument MakeInput(int[] questCode)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "quest_thessia_accept_input", true, true);
			
			XmlElement _elem1 = root.AppendChild(reqDoc.CreateElement("quest_thessia_accept")) as XmlElement;
			XmlElement _elem2 = _elem1.AppendChild(reqDoc.CreateElement("quests")) as XmlElement;
			
			for(int i = 0; i < questCode.Length; i ++)
			{
				XmlElement _elem3 = _elem2.AppendChild(reqDoc.CreateElement("quest")) as XmlElement;
				_elem3.SetAttribute("code", questCode[i].ToString());					
			}
			
			return reqDoc;
		}
		
		// Output Data : 
		// 				<xml>
		//					<meta type="quest_thessia_accept_output">
		//     					<seq>10000000813</seq>
		//     					<receive_time>2013-6-10-9-32-29</receive_time>
		//   					</meta>
		//   					<result>success</result>
		//				</xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// The result is not checked here. Listeners get the raw document and must handle
			// quest_running and time_over themselves.
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.QuestThessiaAcceptOutput, outputDoc);
		}
	}
}
