/*
 * Claims a message by id and processes the prize it returns. On success it reads the prize through
 * Util.GetPrizeData, credits daily quests for each hero picture and for the first item, and then
 * raises MessageAcquireOutput. On failure it only shows a developer popup.
 */
using System;
using UnityEngine;
using System.Xml;

namespace Protocol
{
	public class MessageAcquire
	{
		
		public static XmlDocument MakeInput(int id)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = Common.WriteInputHeader(doc, "message_acquire_input", true, true);

			var messageAcquireNode = root.AppendChild(doc.CreateElement("message_acquire")) as XmlElement;

			var messageNode = messageAcquireNode.AppendChild(doc.CreateElement("message")) as XmlElement;
			messageNode.SetAttribute("id", id.ToString());
				
			return doc;
		}
		
		public static void ProcessOutput(XmlDocument outputDoc)
		{
			XmlNode rootNode = outputDoc.DocumentElement;

			Util.Assert(rootNode.Attributes["type"].Value == "message_acquire_output", string.Empty);

			string resultCode = rootNode["result"].FirstChild.Value;
			if(resultCode == "success")
			{
				// The prize sits under message_acquire in the response.
				var prizeNode = rootNode.SelectSingleNode("message_acquire/prize");
				int prize1, prize2, prize3, prize4, prize5, prize6, prize7, prize8, prize9, prize10;
				int prize11, prize12, prize13, prize14, prize15, prize16, prize17, prize18, prize19, prize20;
				Util.GetPrizeData(prizeNode, out prize1, out prize2, out prize3, out prize4, out prize5
					, out prize6, out prize7, out prize8, out prize9, out prize10
					, out prize11, out prize12, out prize13, out prize14, out prize15
					, out prize16, out prize17, out prize18, out prize19, out prize20, true);

				XmlNodeList heroNodeList = prizeNode.SelectNodes("heropic");
				if(heroNodeList.Count > 0)
				{	
					foreach(XmlNode heroNode in heroNodeList)
					{
						int heroCode = Convert.ToInt32(heroNode.Attributes["hero_code"].Value);
						// The job type is the last decimal digit of the hero code; a hero_code of
						// 12034 gives "4", so jobType is 4.
						string strJobType = heroCode.ToString().Substring(heroCode.ToString().Length - 1);
						int jobType = Convert.ToInt32(strJobType);
						// The Creature and Magic checks are separate ifs, so one hero can credit
						// both quests.
						if(jobType >= (int)Global.HeroJobType.Creature)//크리쳐
						{
							Pj1._dailyQuestMgr.SuccessQuest((int)DailyQuest.Type.OBTAIN_CREATURECHARACTER);
						}
						if(jobType >= (int)Global.HeroJobType.Magic)//마법
						{
							Pj1._dailyQuestMgr.SuccessQuest((int)DailyQuest.Type.OBTAIN_MAGICCHARACTER);
						}
						// Every hero picture counts once toward OBTAIN_CHARACTER, so two heroes
						// credit it twice.
						Pj1._dailyQuestMgr.SuccessQuest((int)DailyQuest.Type.OBTAIN_CHARACTER);
					}
				}

				// Only the first item element is examined.
				XmlNode itemNode = prizeNode.SelectSingleNode("item");
				if(itemNode != null)
				{
					int itemCode = Convert.ToInt32(itemNode.Attributes["code"].Value);					
					Pj1._dailyQuestMgr.SuccessQuest((int)DailyQuest.Type.OBTAIN_ITEM);
					// The grade is read from the item table by code, and a grade of EPIC or higher
					// also credits OBTAIN_EPIC_ITEM.
					int ItemGrade = ItemUtil.GetIntValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);//아이템 등급
					if(ItemGrade >= (int)DefaultData.HeroGrade.EPIC)
					{
						Pj1._dailyQuestMgr.SuccessQuest((int)DailyQuest.Type.OBTAIN_EPIC_ITEM);
					}
				}
				Pj1._gameMgr.OnGameEvent(Pj1.GameEvent.MessageAcquireOutput, outputDoc);
			}
			else
			{
				CommonUi.SetDevErrorPopup(string.Format("{0} Error\n\n{1}", rootNode.Attributes["type"].Value, resultCode));
			}
		}
	}
}
