/*
 * Central static store for the client's game state: one holder object per data area, shared
 * constants that mark invalid values, string tables for stat and cherry kinds, and lookups over
 * the item and team holders. ClearData replaces every holder with a fresh instance and empties the
 * shared lists. Init calls ClearData and then restores the saved login from PlayerPrefs, so the
 * lookups below expect Init or ClearData to have run first. External friend invites are kept as
 * dictionaries keyed by platform and id, and are updated in place when the server sends them
 * again.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
// using Holoville.HOTween;
// using Holoville.HOTween.Core;

public class GameData
{
	/// <summary>
	/// Sentinel values for missing data. Ids, codes and the page number use 0, while indices,
	/// levels, hp, sp, gold and exp use -1.
	/// </summary>
	public const int kInvalidSymbolIndex			= -1;
	public const int kInvalidPageNo					= 0;
	public const int kInvalidSlotIdx				= -1;
	public const uint kInvalidId					= 0;
	public const int kInvalidLevel					= -1;
	public const int kInvalidHp						= -1;
	public const int kInvalidHeroState				= -1;
	public const int kInvalidSp						= -1;
	public const uint kInvalidCode					= 0;
	public const int kInvalidGold					= -1;
	public const int kInvalidExp					= -1;
	public const int kInvalidIdx					= -1;
	public const int kMaxSlotCount					= 5;
	public const int kMaxItemLevel					= 13;
	public const int kMaxRegularHeroCount			= 20;
	public const int kDungeonCardDeckSlotCount		= 3;

	public static float _xScale = 1f;
	public static float _yScale = 1f;
	public static string _localCode = "kr";
	public static string _wwwText = string.Empty;
	public static string _wwwError = string.Empty;

	/// <summary>
	/// Every holder except _dungeonData stays null until ClearData runs.
	/// </summary>
	public static UserData				_userData = null;
	public static AttendanceCheckData	_attendanceData = null;
	public static HeroData				_heroData = null;	
	public static TeamData				_teamData = null;
	public static DispatchData			_dispatchData = null;
	public static ItemData				_itemData = null;
	public static PictureData			_pictureData = null;
	public static ShopItemData			_shopItemData = null;
	public static GambleData			_gambleData = null;
	public static CashData				_cashData = null;
	public static QuestData				_questData = null;
	public static DungeonData			_dungeonData = new DungeonData();
	public static WantedData			_wantedData = null;
	public static MessageData			_messageData = null;
	public static BookData				_bookData = null;
	public static ExpeditionData		_expeditionData = null;
    public static SupplyContractData    _goldSupplyContractData = null;
    public static SupplyContractData    _foodSupplyContractData = null;
    public static SupplyContractData    _heroPicSupplyContractData = null;
    public static LimitedSaleData       _limitedSaleData = null;
    public static LimitedSaleDataGechard _limitedSaleDataGechard = null;
	public static EventData				_eventData = null;
    public static NotificationData      _notificationData = null;
    public static MapClearPrizeData     _mapClearPrizeData = null;
    public static AdvancedArenaData     _advancedArenaData = null;
    public static List<EventPrize_EventCode> _eventPrize_EventCodeList = new List<EventPrize_EventCode>();

    public enum ExternalFriendInvitePlatform  // hive와 notifyCode가 겹치지 않도록 1 base 사용
    {
        hive_uid = 1,
        hive_vid = 2,
        facebook = 3,
    }

    /// <summary>
    /// Each entry maps "platform" to an ExternalFriendInvitePlatform, "id" to a string, both invite
    /// datetimes to strings and "historia_invite_available" to a bool, as written by
    /// SetExternalFriendInviteData.
    /// </summary>
    public static List<Dictionary<string, object>> _externalFriendInviteDataList = new List<Dictionary<string, object>>();

    public enum EventPrize_EventCode
    {
        HiveLoginPrize = 1,
    }




	public enum HeroClass { AttackerMagicSingle = 1, AttackerMagicMulti = 2 }	// classes 1 and 2, which use 물공 and 필공 (HeroData.GetTotalPower)

	public enum Cherry
	{
		Str,
		Spd,
		Spr,
		Int,
		Vit,
		Exp1,
		Exp2,
		Exp3,
		Num,	// count of the kinds above
	}

	/// <summary>
	/// Covers only the first five Cherry kinds, in the same order as the enum.
	/// </summary>
	public	static readonly string[]
	kStatStrArray = new string[] { "str",
						   "spd",
						   "spr",
						   "int",
						   "vit",
	};
	/// <summary>
	/// Follows the Cherry order up to Num, so a kind cast to int indexes into this array;
	/// kCherryTypeStrDict holds the same pairs by key.
	/// </summary>
	public	static readonly string[]
	kCherryStrArray = new string[] { "str",
							 "spd",
							 "spr",
							 "int",
							 "vit",
							 "exp",
							 "exp2",
							 "exp3",
	};

	public	static readonly Dictionary<Cherry, string>
	kCherryTypeStrDict = new Dictionary<Cherry, string>() {
											{ Cherry.Str, "str" },
											{ Cherry.Spd, "spd" },
											{ Cherry.Spr, "spr" },
											{ Cherry.Int, "int" },
											{ Cherry.Vit, "vit" },
											{ Cherry.Exp1, "exp" },
											{ Cherry.Exp2, "exp2" },
											{ Cherry.Exp3, "exp3" },
									   };

	/// <summary>
	/// Has keys only for the three Exp kinds.
	/// </summary>
	public static readonly Dictionary<Cherry, int>
	kCherryExpDict = new Dictionary<Cherry, int>() {
										{ Cherry.Exp1, 1000 },
										{ Cherry.Exp2, 10000 },
										{ Cherry.Exp3, 100000 },
								   };

	/// <summary>
	/// Opaque gray, with all three channels at 57/255.
	/// </summary>
	public static readonly Color 
	kDisabledColor = new Color(57f/255, 57f/255, 57f/255, 255f/255);


	/// <summary>
	/// Linear scan for the entry whose platform and id both match. It returns the stored dictionary
	/// itself, so edits to it change the list, or null when nothing matches.
	/// </summary>
	public static Dictionary<string, object> GetExternalFriendInviteData(ExternalFriendInvitePlatform platform, string id)
	{
		for (int i = 0; i < _externalFriendInviteDataList.Count; ++i)
		{
			var d = _externalFriendInviteDataList[i];
			Util.Assert(d["platform"] != null && d["id"] != null);
			if ((int)d["platform"] == (int)platform && d["id"] as string == id)
			{
				return d;
			}
		}
		return null;
	}

	/// <summary>
	/// Inserts a new entry or updates the one with the same platform and id, so a repeated invite
	/// never adds a duplicate. historia_invite_available becomes true only when at least 31 days
	/// have passed since the last invite: a last invite 10 days before now gives false, and 40 days
	/// gives true.
	/// </summary>
	public static void SetExternalFriendInviteData(XmlNode inviteNode)
	{
		ExternalFriendInvitePlatform platform = (ExternalFriendInvitePlatform)System.Convert.ToInt32(inviteNode.Attributes["platform"].Value);
		string id = inviteNode.Attributes["id"].Value;
		var inviteData = GetExternalFriendInviteData(platform, id);
		if (inviteData == null)
		{
			inviteData = new Dictionary<string, object>();
            _externalFriendInviteDataList.Add(inviteData);
        }

		inviteData["platform"] = platform;
		inviteData["id"] = id;
		inviteData["first_invite_datetime"] = inviteNode.Attributes["first_invite_datetime"].Value;
		inviteData["last_invite_datetime"] = inviteNode.Attributes["last_invite_datetime"].Value;

		DateTime lastInviteDate = Util.GetDateTime(inviteData["last_invite_datetime"] as string);
		DateTime now = Util.GetDateTimeNow();
		double elapsedDays = (now - lastInviteDate).TotalDays;

		if (elapsedDays < 31d)
			inviteData["historia_invite_available"] = false;
		else
			inviteData["historia_invite_available"] = true;
	}

    /// <summary>
    /// Each holder is replaced rather than emptied, so references taken earlier keep pointing to
    /// the old objects. The map data and both shared lists are cleared as well.
    /// </summary>
    public static void ClearData()
    {
        _userData = new UserData();
		_attendanceData = new AttendanceCheckData();
		_heroData = new HeroData();		
		_teamData = new TeamData();
		_dispatchData = new DispatchData();
		_itemData = new ItemData();
		_pictureData = new PictureData();
		_shopItemData = new ShopItemData();
		_gambleData = new GambleData();
		_cashData = new CashData();
		_questData = new QuestData();
		_dungeonData = new DungeonData();
		_wantedData = new WantedData();
		_messageData = new MessageData();
		_bookData = new BookData();
		_expeditionData = new ExpeditionData();
		_goldSupplyContractData = new SupplyContractData();
		_foodSupplyContractData = new SupplyContractData();
		_heroPicSupplyContractData = new SupplyContractData();
		_limitedSaleData = new LimitedSaleData();
		_limitedSaleDataGechard = new LimitedSaleDataGechard();
		_eventData = new EventData();
        _notificationData = new NotificationData();
        _mapClearPrizeData = new MapClearPrizeData();
        _advancedArenaData = new AdvancedArenaData();

        MapUtil.ClearMapData();

        _eventPrize_EventCodeList.Clear();

        _externalFriendInviteDataList.Clear();
    }

    /// <summary>
    /// ClearData must come first because it replaces _userData. The saved account and password hash
    /// are then read from PlayerPrefs, with empty strings as the default, and written into the new
    /// instance.
    /// </summary>
    public static void Init()
    {
		ClearData();

        _userData._account = PlayerPrefs.GetString("account", string.Empty);
        _userData._sha1pwd = PlayerPrefs.GetString("sha1pwd", string.Empty);

		BattleSetting.Init();
    }

    /// <summary>
    /// Returns the first item with that id, or null when none has it.
    /// </summary>
    public static ItemData.Item GetEqItemData(uint itemId)
    {
        foreach (ItemData.Item item in _itemData._eqItemDataList)
        {
            if (item._id == itemId) return item;
        }
        return null;
    }

    //compare
    public class SortItemListComparer : IComparer
    {
        /// <summary>
        /// Sorts by item type ascending, then by required level, grade and level each descending,
        /// then by id ascending. The required level is read through ItemUtil using the item's code
        /// as a string. For example, two items of the same type with required levels 10 and 20 put
        /// the level 20 item first.
        /// </summary>
        int IComparer.Compare(System.Object itemData1, System.Object itemData2)
        {
            ItemData.Item item1 = (ItemData.Item)itemData1;
            ItemData.Item item2 = (ItemData.Item)itemData2;

            // type
            int result = ItemUtil.GetItemType(item1).CompareTo(ItemUtil.GetItemType(item2));

            if (result == 0)
            {
                // required level
                result = -ItemUtil.GetIntValue(item1._code.ToString(), ItemUtil.DbAtrbBase.reqLv).CompareTo(ItemUtil.GetIntValue(item2._code.ToString(), ItemUtil.DbAtrbBase.reqLv));

                if (result == 0)
                {
                    // grade
                    result = -item1._grade.CompareTo(item2._grade);

                    if (result == 0)
                    {
                        // level
                        result = -item1._level.CompareTo(item2._level);

                        if (result == 0)
                        {
                            // id
                            result = item1._id.CompareTo(item2._id);
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Finds the item a hero wears in the given part. Returns null when the list is null, empty or
    /// has no match.
    /// </summary>
    public static ItemData.Item GetEqItemData(uint heroId, string partStr)
    {
        if (_itemData._eqItemDataList != null && _itemData._eqItemDataList.Count > 0)
        {
            foreach (ItemData.Item item in _itemData._eqItemDataList)
            {
                if (item._heroId == heroId && item._part == partStr)
                {
                    return item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Counts every item whose _heroId equals heroId.
    /// </summary>
    public static int GetEqItemCount(uint heroId)
    {
        int cnt = 0;

        foreach (ItemData.Item item in _itemData._eqItemDataList)
        {
            if (item._heroId == heroId) ++cnt;
        }

        return cnt;
    }

    /// <summary>
    /// Always returns a new list, which is empty when nothing matches or the source list is null or
    /// empty.
    /// </summary>
    public static List<ItemData.Item> GetEqItemList(uint heroId)
    {
        List<ItemData.Item> itemDataList = new List<ItemData.Item>();

        if (_itemData._eqItemDataList != null && _itemData._eqItemDataList.Count > 0)
        {
            //한 영웅이 착용하고 있는 아이템 리스트를 얻음
            foreach (ItemData.Item item in _itemData._eqItemDataList)
            {
                if (item._heroId == heroId)
                {
                    itemDataList.Add(item);
                }
            }
        }

        return itemDataList;
    }

    /// <summary>
    /// Counts items whose _heroId is 0, the same value as kInvalidId.
    /// </summary>
    public static int GetStockItemCount()
    {
        int cnt = 0;

        foreach (ItemData.Item item in _itemData._eqItemDataList)
        {
            if (item._heroId == 0) ++cnt;
        }

        return cnt;
    }

    public static bool IsExistTeam(uint id)
    {
        foreach (TeamData.Team team in _teamData._teamList)
        {
            if (team._id == id) return true;
        }

        return false;
    }

    /// <summary>
    /// Asserts when no team has that id, then returns null.
    /// </summary>
    public static TeamData.Team GetTeam(uint id)
    {
        foreach (TeamData.Team team in _teamData._teamList)
        {
            if (team._id == id) return team;
        }

        Util.Assert(false);

        return null;
    }

    /// <summary>
    /// Returns the team's position in _teamList; when the team is absent it asserts and returns -1.
    /// </summary>
    public static int GetTeamIdx(uint id)
    {
        for (int i = 0; i < _teamData._teamList.Count; ++i)
        {
            var itm = _teamData._teamList[i];
            if (itm._id == id)
            {
                return i;
            }
        }

        Util.Assert(false);

        return -1;
    }

    /// <summary>
    /// Returns the id of the first team whose _dpHeroList contains heroId, or 0, the same value as
    /// kInvalidId, when no team does.
    /// </summary>
    public static uint GetHeroBelongTeamId(uint heroId)
    {
        foreach (TeamData.Team team in _teamData._teamList)
        {
            foreach (TeamData.Team.DpHero dpHero in team._dpHeroList)
            {
                if (dpHero._id == heroId) return team._id;
            }
        }

        return 0;
    }
}
