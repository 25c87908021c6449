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
	 * 			<meta type='quest_npc_giveup_input'>...</meta>
	 * 			<quest_npc_giveup type='퀘스트 NPC 종류'>
	 * 				<quest code='퀘스트 코드'/>
	 * 				...
	 * 				<quest code='퀘스트 코드'/>
	 * 			</quest_npc_giveup>
	 * 		</xml>
	 * 
	 * Response
	 * 		<xml>
	 * 			<meta type='quest_npc_giveup_output'>...</meta>
	 * 			<result>
	 * 				success			성공
	 * 				invalid			기타 잘못된 경우
	 * 				token_failed	인증 실패
	 * 				database_error	데이터 베이스 관련 에러
	 * 			</result>
	 * 		</xml>
	 */
	public class QuestNpcGiveUp
	{
		/// <summary>
		/// Builds a give-up request in the same shape as the accept request.
		/// </summary>
		public static XmlDocument MakeInput(int npcCode, int[] questCode)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "quest_npc_giveup_input", true, true);
			
			XmlElement _elem1 = root.AppendChild(reqDoc.CreateElement("quest_npc_giveup")) as XmlElement;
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
		//					<meta type="quest_npc_giveup_output">
		//     					<seq>10000000813</seq>
		//     					<receive_time>2013-6-10-9-32-29</receive_time>
		//   					</meta>
		//   					<result>success</result>
		//				</xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			string result = string.Empty;
			XmlNode meta = outputDoc.DocumentElement;
			XmlNode resultNode = meta["result"];
			
			Util.Assert(resultNode != null, string.Empty);
			
			// A result element with no text throws here.
			result = resultNode.FirstChild.Value;
		
			if(result == "success")
			{
				// Success passes no data, so listeners must reload any quest state they need.
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.QuestNpcGiveUpOutput, null);
			}
			else
			{
				// Every failure code, listed or not, ends here as a developer popup.
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", meta.Attributes["type"].Value, result));
			}
		}
	}
}
