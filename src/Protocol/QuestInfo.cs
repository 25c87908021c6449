namespace Protocol
{
	using System;
	using System.Xml;
	
	/// <summary>
	/// Fetches the full daily quest state: the Thessia quest plus every NPC quest.
	/// </summary>
	public class QuestInfo
	{
		// Input Data
		// <xml>
		//	 <meta type="quest_info_input">
		//     <seq>1</seq>
		//     <send_time>2012-3-8-20-4-55</send_time>
		//     <ignore_opmitization>false</ignore_opmitization>
		//     <response_xml>true</response_xml>
		//   </meta>
		// </xml>
		public static XmlDocument MakeInput()
		{
			XmlDocument reqDoc = new XmlDocument();
			Common.WriteInputHeader(reqDoc, "quest_info_input", true, true);
			return reqDoc;
		}
		
		// Output Data : <xml>
		//				   <meta type="quest_info_output">
		//      				<seq>10000000653</seq>
		//     				<receive_time>2013-6-10-9-8-25</receive_time>
		//   				</meta>
		//				   <result>success</result>
		//				   <quest_info>
		//     					<quest_thessia level="3" state="3" expired_date="20130611000000">
		//       				<prize code="16" count="1000"/>
		//       				<quests>
		//            					<quest code="1" cur_count="3" complete_count="3"/>
		//            					<quest code="2" cur_count="5" complete_count="3"/>
		//          				</quests>
		//    					</quest_thessia>
		//    					<quest_npcs>
		//      						<quest_npc type="1" state="1">
		//        					<quest code="1" cur_count="2" complete_count="3"/>
		//      					</quest_npc>
		//      					<quest_npc type="2" state="2" expired_date="20130611000000">
		//        					<prize code="84" count="1000" param1="1"/>
		//        					<quest code="1" cur_count="2" complete_count="3"/>
		//      					</quest_npc>
		//      					<quest_npc type="3" state="3" expired_date="20130611000000">
		//        					<quest code="1" cur_count="2" complete_count="3"/>
		//        					<quest code="2" cur_count="2" complete_count="3"/>
		//        					<quest code="3" cur_count="2" complete_count="3"/>
		//      					</quest_npc>
		//      					<quest_npc type="4" state="4" expired_date="20130611000000">
		//        					<prize code="1" count="1000"/>
		//        					<quest code="1" cur_count="1" complete_count="1"/>
		//        					<quest code="2" cur_count="1" complete_count="1"/>
		//      					</quest_npc>
		//      					<quest_npc type="5" state="5" expired_date="20130611000000">
		//        					<quest code="10" cur_count="1" complete_count="1"/>
		//        					<quest code="11" cur_count="2" complete_count="3"/>
		//      					</quest_npc>
		//    					</quest_npcs>
		//   				</quest_info>
		//				 </xml> 
		/*
		 * <quest_info>
		 * 		<quest_thessia level="사용자 레벨" state="퀘스트진행 상태" expired_date="퀘스트 만료 일시">
		 * 			<prize code="보상코드" count="보상 수량"/> => 퀘스트 만료 일시 전에 완료하지 못했다면 보상은 없음
		 * 			<quests>
		 * 				<quest code="퀘스트 코드" cur_count="진행중인 완료 횟수" complete_count="완료해야하는 횟수"/>
		 * 			</quests>
		 * 		</quest_thessia>
		 * 		<quest_npcs>
		 * 			<quest_npc type="퀘스트 NPC 종류" state="퀘스트진행 상태" expired_date="퀘스트 만료 일시"> -> 상태가 ACCEPTABLE(0)이면 expired_date는 없음
		 * 				<prize code="보상코드" count="보상 수량" param1="파라미터"/> => 퀘스트 만료 일시 전에 완료하지 못했다면 보상은 없음
		 * 																			   상태가 ACCEPTABLE(0)이면 보상은 없음
		 * 				<quest code="퀘스트 코드" cur_count="진행중인 완료 횟수" complete_count="완료해야하는 횟수"/>
		 * 			</quest_npc>
		 * 		</quest_npcs>
		 * </quest_info>
		 */
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			string result = string.Empty;
			XmlNode meta = outputDoc.DocumentElement;
			XmlNode resultNode = meta["result"];
			
			Util.Assert(resultNode != null, string.Empty);
			
			// A result element with no text child throws here, because FirstChild is null.
			result = resultNode.FirstChild.Value;
		
			if(result == "success")
			{
				// Quest data is cleared before parsing, so a reply that fails part way leaves the
				// manager empty rather than holding stale entries.
				Pj1._dailyQuestMgr.ClearQuest();
				
				XmlNode questInfoNode = meta["quest_info"];
				// A success with no quest_info keeps the cleared state and raises no event.
				if(questInfoNode != null)
				{
					// 0. 테씨아 퀘스트
					XmlNode thessiaNode = questInfoNode["quest_thessia"];
					if(thessiaNode == null)
					{
						// A missing Thessia node aborts the whole parse. The NPC quests are then
						// never loaded and the QuestInfoOutput event never fires.
						Util.Assert(false, string.Empty);
						return;
					}
					
					int level				= Convert.ToInt32(thessiaNode.Attributes["level"].Value);
					int state				= Convert.ToInt32(thessiaNode.Attributes["state"].Value);
					// The expiry is sent as fourteen digits, for example 20130611000000. That is
					// larger than Int32.MaxValue (2147483647), so Convert.ToInt32 throws an
					// OverflowException on such a value.
					int expired_date 	= Convert.ToInt32(thessiaNode.Attributes["expired_date"].Value);					
					
					XmlNode prizeNode = thessiaNode["prize"];
					if(prizeNode == null)
					{
						Util.Assert(false, string.Empty);
						return;
					}
					
					int prize_code = Convert.ToInt32(prizeNode.Attributes["code"].Value);
					// count and param1 are optional and default to 0. code is required and throws
					// if absent.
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
						
						// Quest rows are applied after the state call, one call for each quest
						// element in document order.
						Pj1._dailyQuestMgr.ReflashThessiaQuestData(code, cur_count, complete_count);
					}
					
					// The UI refreshes once after all rows are in, not once per row.
					Pj1._dailyQuestMgr.ReflashThessiaQuestUi();
										
					// NPC 퀘스트
					XmlNodeList npcsNodes = questInfoNode.SelectNodes("quest_npcs/quest_npc");
					for(int i = 0; i < npcsNodes.Count; i ++)
					{
						int type 			= Convert.ToInt32(npcsNodes[i].Attributes["type"].Value);
						int npc_state 		= Convert.ToInt32(npcsNodes[i].Attributes["state"].Value);
						// An NPC quest in state ACCEPTABLE (0) has no expiry and no prize, so both
						// stay 0 here.
						int npc_expired_date = 0;
						if(npcsNodes[i].Attributes["expired_date"] != null)
							npc_expired_date = Convert.ToInt32(npcsNodes[i].Attributes["expired_date"].Value);
						
						XmlNode npcPrizeNode = npcsNodes[i]["prize"];
						int npc_prize_code = 0;
						int npc_prize_count = 0;
						int npc_prize_param1 = 0;
						// Without a prize element, code, count and param1 are all passed as 0.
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
							
							// Rows are keyed by NPC type together with quest code, so the same
							// code can appear under different NPCs.
							Pj1._dailyQuestMgr.ReflashNPCQuestData(type, code, cur_count, complete_count);
						}
					}
					
					Pj1._dailyQuestMgr.ReflashNPCQuestUi();
					
					// 이벤트 발생
					Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.QuestInfoOutput, null);					
				}
			}
			else
			{
				// Errors show the meta type and the raw result code, for example
				// "quest_info_output Error\n\ninvalid".
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", meta.Attributes["type"].Value, result));
			}
		}
	}
}
