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
	 * 			<meta type='quest_npc_accept_input'>...</meta>
	 * 			<quest_npc_accept type='퀘스트 NPC 종류'>
	 * 				<quest code='퀘스트 코드'/>
	 * 				...
	 * 				<quest code='퀘스트 코드'/>
	 * 			</quest_npc_accept>
	 * 		</xml>
	 * 
	 * Response
	 * 		<xml>
	 * 			<meta type='quest_npc_accept_output'>...</meta>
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
	public class QuestNpcAccept
	{
		/// <summary>
		/// Builds an accept request for one NPC type with its quest codes. An empty array sends an
		/// accept element with no quests.
		/// </summary>
		public static XmlDocument MakeInput(int npcCode, int[] questCode)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "quest_npc_accept_input", true, true);
			
			XmlElement _elem1 = root.AppendChild(reqDoc.CreateElement("quest_npc_accept")) as XmlElement;
			_elem1.SetAttribute("type", npcCode.ToString());
			
			for(int i = 0; i < questCode.Length; i ++)
			{
				XmlElement _elem2 = _elem1.AppendChild(reqDoc.CreateElement("quest")) as XmlElement;
				_elem2.SetAttribute("code", questCode[i].ToString());					
			}
			
			return reqDoc;
		}
		
		// Output Data : 
		// 				<xml>
		//					<meta type="quest_npc_accept_output">
		//     					<seq>10000000813</seq>
		//     					<receive_time>2013-6-10-9-32-29</receive_time>
		//   					</meta>
		//   					<result>success</result>
		//				</xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			// The result is not checked here. Success and every error code go to the listeners in
			// the raw document.
			Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.QuestNpcAcceptOutput, outputDoc);
		}
	}
}
