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
	 * 			<meta type='quest_thessia_prize_input'>...</meta>
	 * 			<quest_thessia_prize>
	 * 				<quests>
	 * 					<quest code='퀘스트 코드'/>
	 * 					...
	 * 					<quest code='퀘스트 코드'/>
	 * 				</quests>
	 * 			</quest_thessia_prize>
	 *		</xml>
	 * 
	 * Response
	 * 		<xml>
	 * 			<meta type='quest_thessia_prize_output'>...</meta>
	 * 			<result>
	 * 				success					성공
	 * 				item_stock_is_full 		보상으로 지급될 아이템보관함이 가득 참(보상은 지급됨)
	 * 				invalid					기타 잘못된 경우
	 * 				token_failed			인증 실패
	 * 				database_error			데이터 베이스 관련 에러
	 * 			</result>
	 * 			<quest_info>
	 * 				<quest_thessia level="사용자 레벨" state="퀘스트진행 상태" expired_date="퀘스트 만료 일시">
	 * 					<prize code="보상코드" count="보상 수량"/> => 퀘스트 만료 일시 전에 완료하지 못했다면 보상은 없음
	 * 					<quests>
	 * 						<quest code="퀘스트 코드" cur_count="진행중인 완료 횟수" complete_count="완료해야하는 횟수"/>
	 * 					</quests>
	 * 				</quest_thessia>
	 * 			</quest_info>
	 * 		</xml>
	 */
	public class QuestThessiaPrize
	{
		/// <summary>
		/// Builds a Thessia reward claim request in the same shape as accept and give-up.
		/// </summary>
		public static XmlDocument MakeInput(int[] questCode)
		{
			XmlDocument reqDoc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(reqDoc, "quest_thessia_prize_input", true, true);
			
			XmlElement _elem1 = root.AppendChild(reqDoc.CreateElement("quest_thessia_prize")) as XmlElement;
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
		//					<meta type="quest_thessia_prize_output">
		//     					<seq>10000000813</seq>
		//     					<receive_time>2013-6-10-9-32-29</receive_time>
		//   					</meta>
		//   					<result>success</result>
		//					<quest_info>
		//						<quest_thessia level="1" state="4" expired_date="20130611000000">
		//							<prize code="1" count="1000"/>
		//							<quests>
		//								<quest code="1" cur_count="1" complete_count="1"/>
		//								<quest code="2" cur_count="2" complete_count="2"/>
		//							</quests>
		//						</quest_thessia>
		//					</quest_info>
		//				</xml>
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			string result = string.Empty;
			XmlNode meta = outputDoc.DocumentElement;
			XmlNode resultNode = meta["result"];
			
			Util.Assert(resultNode != null, string.Empty);
			
			result = resultNode.FirstChild.Value;
		
			// item_stock_is_full counts as success, because the reward was still granted.
			if(result == "success" || result == "item_stock_is_full")
			{
				// Only the Thessia data is cleared. NPC quest state is left as it was.
				Pj1._dailyQuestMgr.ClearThessiaQuest();
				
				XmlNode questInfoNode = meta["quest_info"];
				// If quest_info or quest_thessia is missing, the Thessia quest stays cleared, but
				// the event below still fires.
				if(questInfoNode != null)
				{
					XmlNode thessiaNode = questInfoNode["quest_thessia"];
					if(thessiaNode != null)
					{
						int level				= Convert.ToInt32(thessiaNode.Attributes["level"].Value);
						int state				= Convert.ToInt32(thessiaNode.Attributes["state"].Value);
						// A fourteen-digit expiry such as 20130611000000 overflows Int32 and
						// throws here.
						int expired_date 	= Convert.ToInt32(thessiaNode.Attributes["expired_date"].Value);					
						
						XmlNode prizeNode = thessiaNode["prize"];
						if(prizeNode == null)
						{
							// A missing prize returns before the event, so listeners are never
							// told about the claim.
							Util.Assert(false, string.Empty);
							return;
						}
						
						int prize_code = Convert.ToInt32(prizeNode.Attributes["code"].Value);
						int prize_count = 0;
						if(prizeNode.Attributes["count"] != null)
							prize_count = Convert.ToInt32(prizeNode.Attributes["count"].Value);
						
						int prize_param1 = 0;
						if(prizeNode.Attributes["param1"] != null)
							prize_param1 = Convert.ToInt32(prizeNode.Attributes["param1"].Value);
						
						//----
						Pj1._dailyQuestMgr.ReflashThessiaQuestState(level, state, expired_date, prize_code, prize_count, prize_param1);
						
						//---- Quests
						XmlNodeList thessiaQuestNodes = thessiaNode.SelectNodes("quests/quest");
						for(int i = 0; i < thessiaQuestNodes.Count; i ++)
						{
							int code = Convert.ToInt32(thessiaQuestNodes[i].Attributes["code"].Value);
							int cur_count = Convert.ToInt32(thessiaQuestNodes[i].Attributes["cur_count"].Value);
							int complete_count = Convert.ToInt32(thessiaQuestNodes[i].Attributes["complete_count"].Value);
							
							// Unlike QuestInfo, no Thessia UI refresh is called after the rows are
							// applied.
							Pj1._dailyQuestMgr.ReflashThessiaQuestData(code, cur_count, complete_count);
						}
					}
				}
				
				// Passes the root element, so listeners can tell success apart from
				// item_stock_is_full.
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.QuestThessiaPrizeOutput, meta);
			}
			else
			{
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", meta.Attributes["type"].Value, result));
			}
		}
	}
}
