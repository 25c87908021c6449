namespace Protocol
{
	using System;
	using System.Xml;
	
	/*
	 * 2013/06/13
	 * 
	 * Spec.
	 * 
	 * Request
	 * 		<xml>
	 * 			<meta type='quest_npc_prize_input'>...</meta>
	 * 			<quest_npc_prize type='퀘스트 NPC 종류'>
	 * 				<quest code='퀘스트 코드'/>
	 * 				...
	 * 				<quest code='퀘스트 코드'/>
	 * 			</quest_npc_prize>
	 *		</xml>
	 * 
	 * Response
	 * 		<xml>
	 * 			<meta type='quest_npc_prize_output'>...</meta>
	 * 			<result>
	 * 				success					성공
	 * 				item_stock_is_full 		보상으로 지급될 아이템보관함이 가득 참(보상은 지급됨)
	 * 				invalid					기타 잘못된 경우
	 * 				token_failed			인증 실패
	 * 				database_error			데이터 베이스 관련 에러
	 * 			</result>
	 * 			<quest_info>
	 * 				<quest_npcs>
	 * 					<quest_npc type="퀘스트 NPC 종류" state="퀘스트진행 상태" expired_date="퀘스트 만료 일시">  -> 상태가 ACCEPTABLE(0)이면 expired_date는 없음
	 * 						<prize code="보상코드" count="보상 수량" param1="파라미터"/> 	=> 퀘스트 만료 일시 전에 완료하지 못했다면 보상은 없음
	 * 																						상태가 ACCEPTABLE(0)이면 보상은 없음
	 * 						<quest code="퀘스트 코드" cur_count="진행중인 완료 횟수" complete_count="완료해야하는 횟수"/>
	 * 					</quest_npc>
	 * 				</quest_npcs>
	 * 			</quest_info>
	 * 		</xml>
	 */
	public class QuestNpcPrize
	{
		/// <summary>
		/// Builds an NPC reward claim request in the same shape as accept and give-up.
		/// </summary>
		public static XmlDocument MakeInput(int npcCode, int[] questCode)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "quest_npc_prize_input", true, true);
			
			XmlElement _elem1 = root.AppendChild(reqDoc.CreateElement("quest_npc_prize")) as XmlElement;
			_elem1.SetAttribute("type", npcCode.ToString());
			
			for(int i = 0; i < questCode.Length; i ++)
			{
				XmlElement _elem2 = _elem1.AppendChild(reqDoc.CreateElement("quest")) as XmlElement;
				_elem2.SetAttribute("code", questCode[i].ToString());					
			}
			
			return reqDoc;
		}

		/*
		 * 단순 보상 지급만 가능
		 */
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			string result = string.Empty;
			XmlNode meta = outputDoc.DocumentElement;
			
			Util.Assert(meta.Attributes.GetNamedItem("type").Value == "quest_npc_prize_output", string.Empty);
			
			XmlNode resultNode = meta["result"];
			Util.Assert(resultNode != null, string.Empty);
			
			result = resultNode.FirstChild.Value;
		
			// item_stock_is_full is handled as a success, because the reward was still paid.
			if(result == "success" || result == "item_stock_is_full")
			{
				XmlNode questInfoNode = meta["quest_info"];
				// Assumes quest_info is present on success; if it is missing, this line throws a
				// NullReferenceException.
				XmlNodeList npcsNodes = questInfoNode.SelectNodes("quest_npcs/quest_npc");
				for(int i = 0; i < npcsNodes.Count; i ++)
				{
					int type 			= Convert.ToInt32(npcsNodes[i].Attributes["type"].Value);
					int npc_state 		= Convert.ToInt32(npcsNodes[i].Attributes["state"].Value);
					// Optional fields default to 0, the same as in QuestInfo. A fourteen-digit
					// expiry overflows Int32 here as well.
					int npc_expired_date = 0;
					if(npcsNodes[i].Attributes["expired_date"] != null)
						npc_expired_date = Convert.ToInt32(npcsNodes[i].Attributes["expired_date"].Value);
					
					XmlNode npcPrizeNode = npcsNodes[i]["prize"];
					int npc_prize_code = 0;
					int npc_prize_count = 0;
					int npc_prize_param1 = 0;
					if(npcPrizeNode != null)
					{
						npc_prize_code = Convert.ToInt32(npcPrizeNode.Attributes["code"].Value);
						
						if(npcPrizeNode.Attributes["count"] != null)
							npc_prize_count = Convert.ToInt32(npcPrizeNode.Attributes["count"].Value);
						
						if(npcPrizeNode.Attributes["param1"] != null)
							npc_prize_param1 = Convert.ToInt32(npcPrizeNode.Attributes["param1"].Value);
					}
						
					//----
					Pj1._dailyQuestMgr.ReflashNPCQuestState(type, npc_state, npc_expired_date, npc_prize_code, npc_prize_count, npc_prize_param1);
					
					//---- Quests
					XmlNodeList questsNodes = npcsNodes[i].SelectNodes("quest");
					for(int j = 0; j < questsNodes.Count; j ++)
					{
						int code = Convert.ToInt32(questsNodes[j].Attributes["code"].Value);
						int cur_count = Convert.ToInt32(questsNodes[j].Attributes["cur_count"].Value);
						int complete_count = Convert.ToInt32(questsNodes[j].Attributes["complete_count"].Value);
							
						// Unlike QuestInfo, no NPC UI refresh runs after the loop. The event
						// listeners get only the root element.
						Pj1._dailyQuestMgr.ReflashNPCQuestData(type, code, cur_count, complete_count);
					}
				}
				
				// Passes the root element rather than the document, so listeners can read the
				// result themselves, including item_stock_is_full.
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.QuestNpcPrizeOutput, meta);
			}
			else
			{
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", meta.Attributes["type"].Value, result));
			}
		}
	}
}
