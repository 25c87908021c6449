/*
 * Turns a ChatEvent into the coloured label text shown in the chat banner and the event list.
 * ComposeChatEventLabelStr picks a text template from db_text_ui by event_code. It fills in the
 * user's level and name plus a hero or item name from other tables. The result then passes through
 * HeroFirePage.Replace을를은는이가withColorSquareBracket and ApplyDefaultColor. ApplyDefaultColor wraps
 * every run of text lying outside a colour region in a tag carrying kDefaultColorHexCode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class ChatUtil
{
	//------------------------------------------------------------------------------------
	// Msg
	//------------------------------------------------------------------------------------
	static readonly string kDefaultColorHexCode = "bbbbbb";
	public static string ComposeChatEventLabelStr(ChatMgr.ChatEvent chatEvent)
	{
		string msg = string.Empty;
		// An event code that no case handles reaches the default assert and leaves msg empty. Both
		// post-processing steps then receive that empty string.
		int eventCode = chatEvent.GetInt("event_code");

		switch (eventCode) {


		case (int)Constant.ChatEvent.EventCode.HeroPic_Event:
		case (int)Constant.ChatEvent.EventCode.HeroPic_Chapter:
		case (int)Constant.ChatEvent.EventCode.HeroPic_Expedition:
		case (int)Constant.ChatEvent.EventCode.HeroPic_Buy:
		case (int)Constant.ChatEvent.EventCode.HeroPic_LimitedSaleBuy:
		case (int)Constant.ChatEvent.EventCode.HeroPic_Quest:
		{
				string msgId = string.Empty;
				switch (eventCode) {
				case (int)Constant.ChatEvent.EventCode.HeroPic_Event:				msgId = "event_msg_HEROPIC_EVENT";				break;
				case (int)Constant.ChatEvent.EventCode.HeroPic_Chapter:				msgId = "event_msg_HEROPIC_CHAPTER";			break;
				case (int)Constant.ChatEvent.EventCode.HeroPic_Expedition:			msgId = "event_msg_HEROPIC_EXPEDITION";			break;
				case (int)Constant.ChatEvent.EventCode.HeroPic_Buy:					msgId = "event_msg_HEROPIC_BUY";				break;
				case (int)Constant.ChatEvent.EventCode.HeroPic_LimitedSaleBuy:		msgId = "event_msg_HEROPIC_LIMITED_SALE_BUY";	break;
				case (int)Constant.ChatEvent.EventCode.HeroPic_Quest:				msgId = "event_msg_HEROPIC_QUEST";				break;
				default: Util.Assert(false);																				break;
				}

				string userLevel = chatEvent.GetStr("user_level");
				string userName = chatEvent.GetStr("username");
				string eventHeroId = chatEvent.GetStr("param1");
				// Templates take {0} for level, {1} for user name and {2} for hero name. The hero
				// name is looked up in db_hero using the id in param1.
				string heroName = TableData.GetStr("db_hero", eventHeroId, "name");

				msg = String.Format(TableData.GetStr("db_text_ui", msgId, "text"), userLevel/*레벨*/, userName/*소환사*/, heroName/*영웅*/);

				break;
			}



		case (int)Constant.ChatEvent.EventCode.Item_Event:
		case (int)Constant.ChatEvent.EventCode.Item_Chapter:
		case (int)Constant.ChatEvent.EventCode.Item_Expedition:
		case (int)Constant.ChatEvent.EventCode.Item_Gamble:
			case (int)Constant.ChatEvent.EventCode.Item_DropRaid:
		case (int)Constant.ChatEvent.EventCode.Item_Dispatch:
		case (int)Constant.ChatEvent.EventCode.Item_Quest:
		case (int)Constant.ChatEvent.EventCode.Item_UpgradeMax:
		case (int)Constant.ChatEvent.EventCode.Item_AdvPVP:
		{
				string msgId = string.Empty;
				switch (eventCode) {
				case (int)Constant.ChatEvent.EventCode.Item_Event:					msgId = "event_msg_ITEM_EVENT";					break;
				case (int)Constant.ChatEvent.EventCode.Item_Chapter:				msgId = "event_msg_ITEM_CHAPTER";				break;
				case (int)Constant.ChatEvent.EventCode.Item_Expedition:				msgId = "event_msg_ITEM_EXPEDITION";			break;
				case (int)Constant.ChatEvent.EventCode.Item_Gamble:					msgId = "event_msg_ITEM_GAMBLE";				break;
				case (int)Constant.ChatEvent.EventCode.Item_DropRaid:				msgId = "event_msg_ITEM_RAID";					break;
				case (int)Constant.ChatEvent.EventCode.Item_Dispatch:				msgId = "event_msg_ITEM_DISPATCH";				break;
				case (int)Constant.ChatEvent.EventCode.Item_Quest:					msgId = "event_msg_ITEM_QUEST";					break;
				case (int)Constant.ChatEvent.EventCode.Item_UpgradeMax:				msgId = "event_msg_ITEM_UPGRADE_MAX";			break;
				case (int)Constant.ChatEvent.EventCode.Item_AdvPVP:					msgId = "event_msg_ITEM_ADV_PVP";				break;
				}
				// From here on, msgId holds the template text itself rather than its key.
				msgId = TableData.GetStr("db_text_ui", msgId, "text");

				string userLevel = chatEvent.GetStr("user_level");
				string userName = chatEvent.GetStr("username");
				string itemId = chatEvent.GetStr("param1");
				string itemCnt = chatEvent.GetStr("param2");
				List<string> itemGradeArr = Util.Split(chatEvent.GetStr("param3"), ",");
				List<string> itemLvArr = Util.Split(chatEvent.GetStr("param4"), ",");

				// For Item_UpgradeMax, the template's fixed [ffff33]{2}[ffffff] fragment is
				// rewritten with the item's grade colour. Example: a grade colour string ff8800
				// turns it into [ff8800]{2}[ffffff], so the item name takes that colour. A
				// template without that exact fragment is left unchanged.
				if (eventCode == (int)Constant.ChatEvent.EventCode.Item_UpgradeMax) {
					string gradeColorHex = ItemUtil.GetItemGradeColorHex(Convert.ToUInt32(itemId));
					msgId = msgId.Replace("[ffff33]{2}[ffffff]", string.Format("[{0}]{1}[ffffff]", gradeColorHex, "{2}"));
				}

				// The item id from param1 is turned into its display name through ItemUtil.
				string itemName = ItemUtil.GetStrValue(itemId, ItemUtil.DbAtrbBase.name);

				msg = String.Format(msgId, userLevel/*레벨*/, userName/*소환사*/, itemName/*아이템*/);

				break;
			}



		case (int)Constant.ChatEvent.EventCode.Item_RaidFriend: {
			string msgId = TableData.GetStr("db_text_ui", "event_msg_ITEM_RAID_FRIEND", "text");
			string userLevel = chatEvent.GetStr("user_level");
			string userName = chatEvent.GetStr("username");
			string targetFriendLevel = chatEvent.GetStr("param6");
			string targetFriendUserName = chatEvent.GetStr("param5");
			string itemId = chatEvent.GetStr("param1");
			string itemCnt = chatEvent.GetStr("param2");
			List<string> itemGradeArr = Util.Split(chatEvent.GetStr("param3"), ",");
			List<string> itemLvArr = Util.Split(chatEvent.GetStr("param4"), ",");

			string itemName = ItemUtil.GetStrValue(itemId, ItemUtil.DbAtrbBase.name);

			// The argument order is {0} level, {1} user name, {2} friend level from param6, {3}
			// friend name from param5 and {4} item name. The template must use those indices.
			msg = String.Format(msgId, userLevel/*레벨*/, userName/*소환사*/, targetFriendLevel, targetFriendUserName, itemName/*아이템*/);
			break;
		}


		case (int)Constant.ChatEvent.EventCode.Hero_GradeUp: {
			string msgId = TableData.GetStr("db_text_ui", "event_msg_HERO_GRADE_UP", "text");

			string userLevel = chatEvent.GetStr("user_level");
			string userName = chatEvent.GetStr("username");

			// param1 must hold at least nine comma-separated fields, or the indexing below throws.
			// Its first field is the hero id named in the message.
			List<string> beforHeroPicDataArr = Util.Split(chatEvent.GetStr("param1"), ",");
			string beforHeroPicHeroId			= beforHeroPicDataArr[0];
			string beforHeroPicLv						= beforHeroPicDataArr[1];
			string beforHeroPicSkill1Lv			= beforHeroPicDataArr[2];
			string beforHeroPicSkill2Lv			= beforHeroPicDataArr[3];
			string beforHeroPicSkill3Lv			= beforHeroPicDataArr[4];
			string beforHeroPicSkill4Lv			= beforHeroPicDataArr[5];
			string beforHeroPicSkill5Lv			= beforHeroPicDataArr[6];
			string beforHeroPicSkill6Lv			= beforHeroPicDataArr[7];
			string beforHeroPicPassiveSkillLv	= beforHeroPicDataArr[8];

			// Each non-empty entry from param2 up to param MAX_ITEM_INFO_CNT must also split into
			// at least nine fields, or the indexing throws.
			for (int i = 2; i <= (int)Constant.ChatEvent.MAX_ITEM_INFO_CNT; i++) {
				string afterHeroPicData = chatEvent.GetStr("param" + i);
				if (afterHeroPicData.Length > 0) {
					List<string> afterHeroPicDataArr = Util.Split(afterHeroPicData, ",");
					string afterHeroPicHeroId		= afterHeroPicDataArr[0];
					string afterHeroPicLv			= afterHeroPicDataArr[1];
					string afterHeroPicSkill1Lv		= afterHeroPicDataArr[2];
					string afterHeroPicSkill2Lv		= afterHeroPicDataArr[3];
					string afterHeroPicSkill3Lv		= afterHeroPicDataArr[4];
					string afterHeroPicSkill4Lv		= afterHeroPicDataArr[5];
					string afterHeroPicSkill5Lv		= afterHeroPicDataArr[6];
					string afterHeroPicSkill6Lv		= afterHeroPicDataArr[7];
					string afterHeroPicPassiveSkillLv = afterHeroPicDataArr[8];
				}
			}

			string heroName = TableData.GetStr("db_hero", beforHeroPicHeroId, "name");

			msg = String.Format(msgId, userLevel/*레벨*/, userName/*소환사*/, heroName/*영웅*/);
			break;
		}



		default: Util.Assert(false); break;
		}


		// This replacement runs before ApplyDefaultColor, so the colour pass sees whatever text it
		// returns.
		msg = HeroFirePage.Replace을를은는이가withColorSquareBracket(msg);


		msg = ChatUtil.ApplyDefaultColor(msg, kDefaultColorHexCode);



		return msg;
	}

	/// <summary>
	/// Works in two passes. The first cuts the string into bracketed tokens and the text between
	/// them. The second treats each token that starts with '[' and is eight characters long as a
	/// colour tag and counts them. Text that comes after an odd count is left as it is, while text
	/// at an even count is wrapped as [defaultColorHexCode]text[ffffff]. Bracketed tokens of any
	/// other length are treated like plain text. An empty input gives an empty string.
	/// </summary>
	public static string ApplyDefaultColor(string srcStr, string defaultColorHexCode)
	{
		List<string> stringList = new List<string>();

		// [1] 문자쌍 ([])의 인덱스가 아닌 String을 조각내어 Add 하여 List.
		// [1] Create a list by adding Strings that are not indexes of string pairs ([]).
		int beginIdx = 0;
		for (int idx = 0; idx < srcStr.Length; idx++) {
			if (srcStr[idx] == '[') {
				int length = idx - beginIdx;
				if (length > 0) {
				string s = srcStr.Substring(beginIdx, length);
					stringList.Add(s);
				}
				// At a '[', the pending text is flushed and beginIdx moves onto the bracket, so
				// the bracket starts the next token.
				beginIdx += length;
			} else if (srcStr[idx] == ']') {
				// A ']' closes the token that began at beginIdx. If no '[' opened it, the whole
				// run up to the ']' becomes one token, which the following assert checks.
				int length = idx - beginIdx + 1;
				Util.Assert(length > 0);
				string s = srcStr.Substring(beginIdx, length);
				Util.Assert(s[0] == '[' && s[s.Length-1] == ']');
				stringList.Add(s);
				beginIdx += length;
			}
		}

		if (beginIdx < srcStr.Length) {
			string s = srcStr.Substring(beginIdx);
			stringList.Add(s);
		}

		// [2] 문자의 인덱스, 즉 '['와 ']' 사이 문자들 및 인덱스의 갯수가 혼자서 ']'인 String 원은 무시
		//[2] String circle with character's index, ie, the number of characters and indexes between '[' and ']' is only ']' is ignored
		int lteGrtCount = 0;
		string newSrcStrBuff = string.Empty;
		for (int idx = 0; idx < stringList.Count; idx++) {
			// Example with default bbbbbb: A[ff0000]B[ffffff]C splits into A, [ff0000], B,
			// [ffffff], C. A is at count 0 and gets wrapped. [ff0000] raises the count to 1, so B
			// is kept as is. [ffffff] raises it to 2, and C gets wrapped. The result is
			// [bbbbbb]A[ffffff][ff0000]B[ffffff][bbbbbb]C[ffffff].
			if (stringList[idx].StartsWith("[") && stringList[idx].Length == 8) {
				lteGrtCount++;
				newSrcStrBuff += stringList[idx];
			}
			else if (lteGrtCount % 2 == 1) {
				newSrcStrBuff += stringList[idx];
			}
			else {
				newSrcStrBuff += string.Format("[{0}]{1}[ffffff]", defaultColorHexCode, stringList[idx]);
			}
		}

		HtLog.Log("ApplyDefaultColor: " + newSrcStrBuff);

		return newSrcStrBuff;
	}

}
