/// <summary>
/// Constants shared with the server.
/// </summary>
public class Constant
{
	public class ChatEvent
	{
		// Params of a chat event that can carry hero or item data (param1 to param7).
		public const int MAX_ITEM_INFO_CNT = 7;

		// Chat event_code: 1xx hero pictures, 2xx items, 301 hero grade-up (the ranges that
		// ChatMainEventMsgTab opens), in the order ChatUtil lists them.
		public enum EventCode
		{
			HeroPic_Event = 101,
			HeroPic_Chapter = 102,
			HeroPic_Expedition = 103,
			HeroPic_Buy = 104,
			HeroPic_LimitedSaleBuy = 105,
			HeroPic_Quest = 106,
			Item_Event = 201,
			Item_Chapter = 202,
			Item_Expedition = 203,
			Item_Gamble = 204,
			Item_DropRaid = 205,
			Item_Dispatch = 206,
			Item_Quest = 207,
			Item_UpgradeMax = 208,
			Item_AdvPVP = 209,
			Item_RaidFriend = 210,
			Hero_GradeUp = 301,
		}
	}
}
