/*
 * Static helpers that turn item codes and type numbers into table lookups, equipment slot names,
 * UI sprite and text names, grade colours and a combat power score. Most lookups call
 * TableData.GetStr on "db_itemBase", "db_itemUpgrade" or "db_text_ui". The row key is an item
 * code, and the column name comes from an enum member's ToString; the Int variants then parse that
 * string with Convert.ToInt32. Slot logic runs in two directions: GetPart maps an item type to one
 * of the part strings in kPartStrList, while IsEquipableItem and IsPartAvailable decide from
 * class, arm type and part whether an item or a slot may be used. Unrecognised inputs usually hit
 * Util.Assert(false) and then fall back to -1, an empty string, false or null. The read-only part
 * list is the only shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemUtil
{
    /// <summary>
    /// The six slot strings, in the order GetPartType numbers them 1 to 6. GetAvailablePartStrList
    /// and the three-argument IsEquipableItem walk this array, so its order sets the order of their
    /// results and of their checks.
    /// </summary>
    public static readonly string[] kPartStrList = { "larm", "rarm", "armor", "helmet", "cape", "ring" };
	/// <summary>
	/// Member names are used, through ToString, as column names in "db_itemBase", so renaming a
	/// member changes which column is read.
	/// </summary>
	public enum DbAtrbBase
	{
		type=0,
		name,
		grade,
		reqLv,
		mType,
		sType,
		sb1Type,
		sb2Type,
		sp1Type,
		sp2Type,
		image_code,

	}
	/// <summary>
	/// As with DbAtrbBase, each member's name is the column read from "db_itemUpgrade" by the
	/// GetStrValue and GetIntValue overloads.
	/// </summary>
	public enum DbAtrbUpgrade
	{
		main=0,	//property
		sb1,
		sb2,
		sp1,
		sp2,					
	}
    /// <summary>
    /// Stat keys numbered from Invalid = 0 upward. GetAtrbTypeName(string) casts a stored number
    /// straight to this enum, so inserting or reordering members changes what every stored number
    /// means.
    /// </summary>
    public enum Atrb
    {
        Invalid = 0,
		물공,//phy_atk    
		마공,//mag_atk      
        필공,//spr_atk     
		물방,//phy_def      
        마방,//mag_def     
        필방,//spr_def    
        생명,//hp_max     
        힘,//str     
		민,//agi     
        기,//spr     
        지,//int     
        체,//vit     
        폭주,//rampage
        치명,//critical     
        회피,//evade     
        반격,//counter     
        공속,//attack_speed     

        일반적중,//hit%     
		스킬적중,//skill_hit%     
        치명피해,//critical_damage     
        반격피해,//counter_damage     
        상태회복,//recovery_effect     
        피해반사,//damage_reflect     
        물관,//penetration_phy     
        마관,//penetration_mag     
        필관,//penetration_spr     
        사기상승,//sp_additional(없어짐)     
        마나회복,//mp_heal(없어짐)     
        생명회복,//hp_heal     
        사기획득,//sp     
        마나획득,//mp     
        일반흡혈,//hit_vamp     
        스킬흡혈,//skill_vamp     
        사기최대,//sp_max     
        마나최대,//mp_max     

		/// <summary>
		/// The 연마_ members get the same display labels as their base stats, because GetAtrbTypeName
		/// recurses to the matching base member.
		/// </summary>
		연마_물공,
		연마_마공,
		연마_필공,
		연마_물방,
		연마_마방,
		연마_필방,
		연마_생명,
		연마_힘,
        연마_민,
		연마_기,
		연마_지,
		연마_체,

        /// <summary>
        /// End has no display name; GetAtrbTypeName sends it to the asserting default.
        /// </summary>
        End,
    }

    /// <summary>
    /// Reads one column of the "db_itemBase" row for code. For example, DbAtrbBase.grade reads the
    /// "grade" column.
    /// </summary>
    public static string GetStrValue(string code, DbAtrbBase dbAtrb)
    {
		string ret = TableData.GetStr("db_itemBase", code, dbAtrb.ToString());			
		return ret;
    }
	/// <summary>
	/// Here key must already be a full "db_itemUpgrade" row key; the overload below builds one from
	/// a code and a level.
	/// </summary>
	public static string GetStrValue(string key,DbAtrbUpgrade dbAtrb)
	{
		string ret = TableData.GetStr("db_itemUpgrade", key, dbAtrb.ToString());			
		return ret;
	}
	public static string GetStrValue(string code,string lv, DbAtrbUpgrade dbAtrb)
	{		
		// MakeKey combines code and level into the single row key that "db_itemUpgrade" is indexed
		// by.
		string key = TableData.MakeKey(code, lv);
		string ret =GetStrValue(key ,dbAtrb);			
		return ret;			
	}
	/// <summary>
	/// Convert.ToInt32(string) returns 0 for null and throws FormatException for non-numeric text,
	/// so these Int overloads suit only numeric columns.
	/// </summary>
	public static int GetIntValue(string code, DbAtrbBase dbAtrb)
	{
		return System.Convert.ToInt32(GetStrValue(code,dbAtrb));
	}
	public static int GetIntValue(string key, DbAtrbUpgrade dbAtrb)
	{
		return System.Convert.ToInt32(GetStrValue(key, dbAtrb));
	}
	public static int GetIntValue(string code,string lv, DbAtrbUpgrade dbAtrb)
	{
		return System.Convert.ToInt32(GetStrValue(code, lv, dbAtrb));
	}

    /// <summary>
    /// Maps a slot string to its number, 1 to 6, in the same order as kPartStrList. These numbers
    /// are compared against EqPartType values elsewhere in this file. An unknown string asserts and
    /// returns -1.
    /// </summary>
    public static int GetPartType(string part)
    {
		int _type = -1;
		if (part == "larm")
        {
			_type = 1;
		}
        else if (part == "rarm")
        {
			_type = 2;
		}
        else if (part == "armor")
        {
			_type = 3;
		}
        else if (part == "helmet")
        {

			_type = 4;
		}
        else if (part == "cape")
        {
			_type = 5;
		}
        else if (part == "ring")
        {
			_type = 6;
		}
		Util.Assert(_type != -1, string.Empty);
		return _type;
	}
	/// <summary>
	/// Groups item types by slot: every weapon type maps to "rarm", 방패 to "larm", the three helmet
	/// and three armour types to their own slots. Types not listed, such as 전술카드 from GetItemType,
	/// assert and return an empty string.
	/// </summary>
	public static string GetPart(int itemType)
    {
		string _part = string.Empty;
		switch (itemType)
        {
			case (int)ItemData.Type.한손검:
			case (int)ItemData.Type.두손검:
			case (int)ItemData.Type.석궁:
			case (int)ItemData.Type.활:
			case (int)ItemData.Type.투창:
			case (int)ItemData.Type.완드:
			case (int)ItemData.Type.지팡이:
			case (int)ItemData.Type.수정:
				_part = "rarm";
				break;
			case (int)ItemData.Type.방패:				
				_part = "larm";
				break;
			case (int)ItemData.Type.판금갑옷:
			case (int)ItemData.Type.가죽갑옷:
			case (int)ItemData.Type.천갑옷:				
				_part = "armor";
				break;
			case (int)ItemData.Type.판금투구:
			case (int)ItemData.Type.가죽투구:
			case (int)ItemData.Type.천투구:				
				_part = "helmet";
				break;
			case (int)ItemData.Type.망토:				
				_part = "cape";
				break;
			case (int)ItemData.Type.장신구:				
				_part = "ring";
				break;
				
			default:
				Util.Assert(false,string.Empty);
				break;
		}
		return _part;
	}

	/// <summary>
	/// Refines GetPart for hand items using the hero's arm type. Each arm type sets the item type
	/// expected in the right-arm slot (left) and in the left-arm slot (right). The result is then
	/// chosen by matching itemType against those two values.
	/// </summary>
	public static string GetPart(uint heroId, int armType, int itemType)
	{
		string _part = GetPart(itemType);
		if (_part == "rarm" ||
            _part == "larm")
		{
			// -1 means no item type for that hand. Arm types that set only left leave right at -1,
			// so only the rarm match can succeed for them.
			int left = -1;
			int right = -1;
			switch (armType)
			{            
                // 무기타입: 기사
                case (int)HeroDB.ArmType.기사_경:
                    left = (int)ItemData.Type.한손검;
                    right = (int)ItemData.Type.방패;
                    break;
                case (int)HeroDB.ArmType.암흑기사_방패:
                    left = (int)ItemData.Type.완드;
                    right = (int)ItemData.Type.방패;
                    break;
                case (int)HeroDB.ArmType.기사_암흑:
					// Both hands take 한손검, which makes left == right below and sends slot choice
					// to the occupancy check.
					left = right = (int)ItemData.Type.한손검;
					break;
				case (int)HeroDB.ArmType.기사_양손:
					left = (int)ItemData.Type.두손검;
					break;

				// 무기타입: 도적
				case (int)HeroDB.ArmType.도적_중:
					left = (int)ItemData.Type.석궁;
					break;
				case (int)HeroDB.ArmType.도적_장:
					left = (int)ItemData.Type.활;
					break;
				case (int)HeroDB.ArmType.도적_투:
					left = (int)ItemData.Type.투창;
					break;

				// 무기타입: 마법사
				case (int)HeroDB.ArmType.마법사_원:
					left = (int)ItemData.Type.완드;
					right = (int)ItemData.Type.수정;
					break;
				case (int)HeroDB.ArmType.마법사_봉:					
					left = (int)ItemData.Type.지팡이;
					break;
				default:
					Util.Assert(false, string.Empty);
					break;
			}
			// True for 기사_암흑. It is also true after the asserting default, because both values
			// then stay -1.
			if (left == right)
			{
				// With two identical weapon types, the rarm slot is filled first while it is
				// empty; otherwise the item goes to larm, whether or not larm is already occupied.
				if (GameData.GetEqItemData(heroId, "rarm") == null)
				{
					_part = "rarm";
				}
				else
				{
					_part = "larm";
				}
			}
			else if (left == itemType)
			{
				_part = "rarm";
			}
			else if (right == itemType)
			{
				_part = "larm";
			}
		}		
		return _part;
	}

    /// <summary>
    /// Maps the Korean type name, exactly as written, to its ItemData.Type number. Unknown names
    /// assert and return -1.
    /// </summary>
    public static int GetItemType(string itemTypeStrKr)
    {
		int _itemType=-1;
		switch(itemTypeStrKr)
        {
            case "한손검":
                _itemType =(int)ItemData.Type.한손검;
				break;
			case "두손검":
				_itemType = (int)ItemData.Type.두손검;
				break;
			case "석궁":
				_itemType = (int)ItemData.Type.석궁;
				break;
			case "활":                
				_itemType = (int)ItemData.Type.활;
				break;
			case "투창":				
				_itemType = (int)ItemData.Type.투창;
				break;
			case "완드":				
				_itemType = (int)ItemData.Type.완드;
				break;
			case "지팡이":				
				_itemType = (int)ItemData.Type.지팡이;
				break;
			case "수정":
				_itemType = (int)ItemData.Type.수정;
				break;
			
			
			case "방패":				
				_itemType = (int)ItemData.Type.방패;
				break;
				
			case "판금투구":                
				_itemType = (int)ItemData.Type.판금투구;
				break;
			case "가죽투구":                
				_itemType = (int)ItemData.Type.가죽투구;
				break;
			case "천투구":				
				_itemType = (int)ItemData.Type.천투구;
				break;
				
			case "판금갑옷":				
				_itemType = (int)ItemData.Type.판금갑옷;
				break;
			case "가죽갑옷":				
				_itemType = (int)ItemData.Type.가죽갑옷;
				break;
			case "천갑옷":				
				_itemType = (int)ItemData.Type.천갑옷;
				break;
				
			
			case "망토":				
				_itemType = (int)ItemData.Type.망토;
				break;

			
			
			case "장신구":				
				_itemType = (int)ItemData.Type.장신구;
				break;

			// 전술카드 is the one type this method returns that GetPart has no slot for.
			case "전술카드":				
				_itemType = (int)ItemData.Type.전술카드;
				break;

			default:
				Util.Assert(false, string.Empty);
				break;
		}
		
		return _itemType;
	}

	/// <summary>
	/// The type comes from the item's row in "db_itemBase", not from the item object itself.
	/// Convert.ToInt32 throws if that column is not numeric.
	/// </summary>
	public static int GetItemType(ItemData.Item itemData)
	{	
		string itemType = GetStrValue(itemData._code.ToString(), ItemUtil.DbAtrbBase.type);
		return System.Convert.ToInt32(itemType);
	}
	/// <summary>
	/// Left-pads the type to three digits: "5" gives "item_equip_lock_005" and "12" gives
	/// "item_equip_lock_012". A type of three or more digits still gets one "0", so "120" gives
	/// "item_equip_lock_0120".
	/// </summary>
	public static string GetItemLockTextureName(ItemData.Item itemData)
	{
		string itemType = GetStrValue(itemData._code.ToString(), ItemUtil.DbAtrbBase.type);		
		string imageName =string.Empty;
		if (itemType.Length<2)		
			imageName = string.Format("item_equip_lock_00{0}", itemType);
		else
			imageName = string.Format("item_equip_lock_0{0}", itemType);

		return imageName;
	}

	/// <summary>
	/// Tests the item against each slot in kPartStrList order and collects the slot strings that
	/// the hero's class and arm type can equip it in. The ArrayList holds strings and is empty when
	/// no slot fits. GetItemType reads the table once per slot.
	/// </summary>
	public static ArrayList GetAvailablePartStrList(HeroData.Hero heroData, ItemData.Item itemData)
	{
		ArrayList list = new ArrayList();
	
		for (int i = 0; i < kPartStrList.Length; ++i)
		{
			string part = kPartStrList[i];
			if (IsEquipableItem(heroData._classType, heroData._armType, GetPartType(part), GetItemType(itemData)))
			{
				list.Add(part);
			}
		}
		return list;
	}

	/// <summary>
	/// An unknown slot string becomes -1 through GetPartType, and -1 falls to the final assert of
	/// the int overload.
	/// </summary>
	public static bool IsPartAvailable(int classType, int arm_type, string partStr)
	{		
		return IsPartAvailable(classType, arm_type, GetPartType(partStr));
	}
	/// <summary>
	/// Checks whether a slot can be used at all for a class and arm type, with no item involved.
	/// Unlisted combinations assert and return false.
	/// </summary>
	public static bool IsPartAvailable(int classType, int arm_type, int part)
	{
		// Armour, helmet, cape and ring slots are open to every class and arm type before the
		// class is even examined.
		switch (part)
		{
			case (int)EqPartType.armor:
			case (int)EqPartType.helmet:
			case (int)EqPartType.cape:
			case (int)EqPartType.ring:
				return true;
		}
		// Only hand slots remain past this point. larm is closed for arm types that carry a single
		// item in rarm: 기사_양손, the three 도적 types and 마법사_봉.
		switch (classType)
		{
			case (int)HeroData.ClassType.기사:
				switch (arm_type)
				{
					case (int)HeroDB.ArmType.기사_경:
					case (int)HeroDB.ArmType.기사_암흑:
						switch (part)
						{
							case (int)EqPartType.larm:
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
					case (int)HeroDB.ArmType.기사_양손:
						switch (part)
						{
							case (int)EqPartType.larm:
								return false;
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
				}
				// Reached when the arm type is not one listed for 기사; the 도적 and 마법사 blocks below
				// end the same way.
				Util.Assert(false,string.Empty);
				return false;
			case (int)HeroData.ClassType.도적:
				switch (arm_type)
				{
					case (int)HeroDB.ArmType.도적_중:
					case (int)HeroDB.ArmType.도적_장:
					case (int)HeroDB.ArmType.도적_투:
						switch (part)
						{
							case (int)EqPartType.larm:
								return false;
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
				}
				Util.Assert(false, string.Empty);
				return false;
			case (int)HeroData.ClassType.마법사:
				switch (arm_type)
				{
					case (int)HeroDB.ArmType.마법사_원:
						switch (part)
						{
							case (int)EqPartType.larm:
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
					case (int)HeroDB.ArmType.마법사_봉:
						switch (part)
						{
							case (int)EqPartType.larm:
								return false;
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
				}

				Util.Assert(false, string.Empty);
				return false;

			// 암흑기사 accepts the 마법사_원 and 마법사_봉 arm types as well as 암흑기사_방패, each with the same
			// hand rules as for 마법사.
			case (int)HeroData.ClassType.암흑기사:
				switch (arm_type)
				{
					case (int)HeroDB.ArmType.마법사_원:
					case (int)HeroDB.ArmType.암흑기사_방패:
						switch (part)
						{
							case (int)EqPartType.larm:
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
					case (int)HeroDB.ArmType.마법사_봉:
						switch (part)
						{
							case (int)EqPartType.larm:
								return false;
							case (int)EqPartType.rarm:
								return true;
							default:
								Util.Assert(false, string.Empty);
								return false;
						}
				}

				Util.Assert(false, string.Empty);
				return false;
		}
		Util.Assert(false, string.Empty);
		return false;
	}

	/// <summary>
	/// True as soon as any slot in kPartStrList accepts the item, checked through the four-argument
	/// overload with each part number.
	/// </summary>
	public static bool IsEquipableItem(int classType, int arm_type,  int item_type)
	{
		for (int i = 0; i < kPartStrList.Length; ++i)
		{
			string part = kPartStrList[i];
			if (IsEquipableItem(classType, arm_type, GetPartType(part), item_type))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns true only for an explicitly listed class, arm type and part combination. Everything
	/// else, including unlisted item types such as 전술카드, falls through to false without asserting.
	/// Class is compared with DBTextUI.ClassType here, while IsPartAvailable uses
	/// HeroData.ClassType.
	/// </summary>
	public static bool IsEquipableItem(int hero_class, int arm_type, int part, int item_type)
    {
        switch (item_type)
        {
            case (int)ItemData.Type.한손검:
				if(hero_class == (int)DBTextUI.ClassType.기사 && 
					arm_type == (int)HeroDB.ArmType.기사_경 && 
					part == (int)EqPartType.rarm) 
                    return true;
				// 기사_암흑 may put 한손검 in either hand, matching the left == right path of GetPart.
				if (hero_class == (int)DBTextUI.ClassType.기사 &&
					arm_type == (int)HeroDB.ArmType.기사_암흑 &&
					part == (int)EqPartType.larm)
                    return true;
				if (hero_class == (int)DBTextUI.ClassType.기사 && 
					arm_type == (int)HeroDB.ArmType.기사_암흑 && 
					part == (int)EqPartType.rarm) 
                    return true;
                break;
			case (int)ItemData.Type.두손검:
				if (hero_class == (int)DBTextUI.ClassType.기사 &&
					arm_type == (int)HeroDB.ArmType.기사_양손 &&
					part == (int)EqPartType.rarm)
					return true;
				break;
			// 방패 goes in larm only, for 기사_경 and for 암흑기사_방패.
			case (int)ItemData.Type.방패:
				if (hero_class == (int)DBTextUI.ClassType.기사 && 
					arm_type == (int)HeroDB.ArmType.기사_경 && 
					part == (int)EqPartType.larm) 
                    return true;
				if (hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.암흑기사_방패 &&
					part == (int)EqPartType.larm) 
                    return true;
				break;
			case (int)ItemData.Type.석궁:
				if (hero_class == (int)DBTextUI.ClassType.도적 && 
					arm_type == (int)HeroDB.ArmType.도적_중 && 
					part == (int)EqPartType.rarm) 
                    return true;
				break;
			case (int)ItemData.Type.활:
				if (hero_class == (int)DBTextUI.ClassType.도적 && 
					arm_type == (int)HeroDB.ArmType.도적_장 && 
					part == (int)EqPartType.rarm) 
                    return true;
				break;
			case (int)ItemData.Type.투창:
				if (hero_class == (int)DBTextUI.ClassType.도적 && 
					arm_type == (int)HeroDB.ArmType.도적_투 && 
					part == (int)EqPartType.rarm) 
                    return true;
				break;
			// 완드 is a rarm item for 마법사_원 and for 암흑기사 with either 암흑기사_방패 or 마법사_원, while 수정
			// below is the matching larm item.
			case (int)ItemData.Type.완드:
				if (hero_class == (int)DBTextUI.ClassType.마법사 &&
					arm_type == (int)HeroDB.ArmType.마법사_원 && 
					part == (int)EqPartType.rarm) 
                    return true;
				if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.암흑기사_방패 && 
					part == (int)EqPartType.rarm) 
                    return true;
                if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.마법사_원 && 
					part == (int)EqPartType.rarm) 
                    return true;
				break;
			case (int)ItemData.Type.지팡이:
				if (hero_class == (int)DBTextUI.ClassType.마법사 &&
					arm_type == (int)HeroDB.ArmType.마법사_봉 && 
					part == (int)EqPartType.rarm) 
                    return true;
				if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.마법사_봉 && 
					part == (int)EqPartType.rarm) 
                    return true;
				break;
			case (int)ItemData.Type.수정:
				if (hero_class == (int)DBTextUI.ClassType.마법사 &&
					arm_type == (int)HeroDB.ArmType.마법사_원 && 
					part == (int)EqPartType.larm) 
                    return true;
				if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.마법사_원 && 
					part == (int)EqPartType.larm) 
                    return true;
				break;
				
			// For 기사, 도적 and 마법사, helmet and body armour ignore arm type. 암흑기사 is split by arm
			// type: 암흑기사_방패 takes the 판금 pieces and every other arm type takes the 천 pieces.
			case (int)ItemData.Type.판금투구:
				if(hero_class == (int)DBTextUI.ClassType.기사 && 
					part == (int)EqPartType.helmet) 
                    return true;
                if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.암흑기사_방패 && 
					part == (int)EqPartType.helmet) 
                    return true;
				break;
			case (int)ItemData.Type.가죽투구:
				if(hero_class == (int)DBTextUI.ClassType.도적 && 
					part == (int)EqPartType.helmet) 
                    return true;
				break;
			case (int)ItemData.Type.천투구:
				if(hero_class == (int)DBTextUI.ClassType.마법사 && 
					part == (int)EqPartType.helmet) 
                    return true;
				// The != check covers every 암흑기사 arm type except 암흑기사_방패, which is already handled
				// by 판금투구.
				if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type != (int)HeroDB.ArmType.암흑기사_방패 && 
					part == (int)EqPartType.helmet) 
                    return true;
				break;
				
			case (int)ItemData.Type.판금갑옷:
				if(hero_class == (int)DBTextUI.ClassType.기사 && 
					part == (int)EqPartType.armor) 
                    return true;
				if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type == (int)HeroDB.ArmType.암흑기사_방패 && 
					part == (int)EqPartType.armor) 
                    return true;
				break;
			case (int)ItemData.Type.가죽갑옷:
				if(hero_class == (int)DBTextUI.ClassType.도적 && 
					part == (int)EqPartType.armor) 
                    return true;
				break;
			case (int)ItemData.Type.천갑옷:
				if(hero_class == (int)DBTextUI.ClassType.마법사 && 
					part == (int)EqPartType.armor) 
                    return true;
				if(hero_class == (int)DBTextUI.ClassType.암흑기사 &&
					arm_type != (int)HeroDB.ArmType.암흑기사_방패 && 
					part == (int)EqPartType.armor) 
                    return true;
				break;
			
			// 망토 and 장신구 fit every class and arm type as long as the part is their own slot.
			case (int)ItemData.Type.망토:
				if(part == (int)EqPartType.cape) 
                    return true;
				break;

			case (int)ItemData.Type.장신구:
				if(part == (int)EqPartType.ring) 
                    return true;
				break;
        }
        return false;
    }
	
    /// <summary>
    /// Uses a sprite named after the full item code when the sprite's atlas has one; otherwise
    /// falls back to a default per item type.
    /// </summary>
    public static string GetItemSpriteName(UISprite sprite, uint itemCode)
    {        
		if (sprite.atlas.GetSprite(itemCode.ToString()) != null)
			return itemCode.ToString();

        // Integer division drops the last five digits, so code 1100003 gives 11, which
        // GetItemSpriteNameAsType compares with ItemData.Type values.
        int itemType = (int)(itemCode / 100000);
		return GetItemSpriteNameAsType(itemType);
    }
	public static string GetItemSpriteNameAsType(int type)
	{
		switch (type)
		{
			// 무기
			case (int)ItemData.Type.한손검: return "11003";
			case (int)ItemData.Type.두손검: return "21001";
			case (int)ItemData.Type.방패: return "30001";
			case (int)ItemData.Type.석궁: return "52001";
			case (int)ItemData.Type.활: return "51001";
			case (int)ItemData.Type.투창: return "60005";
			case (int)ItemData.Type.완드: return "70003";
			case (int)ItemData.Type.지팡이: return "80001";
			case (int)ItemData.Type.수정: return "90002";
			// 방어구
			case (int)ItemData.Type.판금투구: return "100003";
			case (int)ItemData.Type.가죽투구: return "110003";
			case (int)ItemData.Type.천투구: return "120001";
			case (int)ItemData.Type.판금갑옷: return "130002";
			case (int)ItemData.Type.가죽갑옷: return "140003";
			case (int)ItemData.Type.천갑옷: return "150001";
			// 악세사리
			case (int)ItemData.Type.망토: return "160002";			
			case (int)ItemData.Type.장신구: return "170002";
			
			default:
				Util.Assert(false, string.Empty);
				return string.Empty;
		}
	}
	
    /// 아이템 유형 명칭.
    /// 이것은 아이템 데이터 중 sType 스트링을 보여줌.
    /// sType 스트링으로만은 장비 슬롯 부위를 알아볼수 없어서 이 메소드 만듦.
    public static string GetItemSubTypeName(string itemCode)
    {
        // Reads the numeric sType from "db_itemBase". It is turned into an "item_subtype_" text
        // id, and the "text" column of that "db_text_ui" row is returned.
        int sType = GetIntValue(itemCode, DbAtrbBase.sType);
		string textId = GetItemSubTypeNameDbTextUiId(sType);
		string subTypeName = TableData.GetStr("db_text_ui", textId, "text");
		return subTypeName;
    }
	
	/// <summary>
	/// The id is built directly from the number: sType 11 gives "item_subtype_11".
	/// </summary>
	public static string GetItemSubTypeNameDbTextUiId(int sType)
	{
		string textId = string.Format("item_subtype_{0}", sType);
		return textId;
	}
	/// <summary>
	/// Uses the same "item_subtype_" prefix, but picks a fixed suffix per ItemData.Type instead of
	/// reading sType. GetItemTypeName feeds the result into a "db_text_ui" lookup; unknown types
	/// assert.
	/// </summary>
	public static string GetItemTypeNameDbTextUiId(int type)
	{
		switch (type)
		{
			// 무기
			case (int)ItemData.Type.한손검: return "item_subtype_11";
			case (int)ItemData.Type.두손검: return "item_subtype_21";
			case (int)ItemData.Type.방패: return "item_subtype_30";
			case (int)ItemData.Type.석궁: return "item_subtype_52";
			case (int)ItemData.Type.활: return "item_subtype_51";
			case (int)ItemData.Type.투창: return "item_subtype_60";
			case (int)ItemData.Type.완드: return "item_subtype_70";
			case (int)ItemData.Type.지팡이: return "item_subtype_80";
			case (int)ItemData.Type.수정: return "item_subtype_90";
			// 방어구
			case (int)ItemData.Type.판금투구: return "item_subtype_100";
			case (int)ItemData.Type.가죽투구: return "item_subtype_110";
			case (int)ItemData.Type.천투구: return "item_subtype_120";
			case (int)ItemData.Type.판금갑옷: return "item_subtype_130";
			case (int)ItemData.Type.가죽갑옷: return "item_subtype_140";
			case (int)ItemData.Type.천갑옷: return "item_subtype_150";
			// 악세사리
			case (int)ItemData.Type.망토: return "item_subtype_160";			
			case (int)ItemData.Type.장신구: return "item_subtype_170";
			
			default:
				Util.Assert(false, string.Empty);
				return string.Empty;
		}
	}

    public static string GetItemTypeName(int type)
    {
        return TableData.GetStr("db_text_ui", GetItemTypeNameDbTextUiId(type), "text");
    }
	/// <summary>
	/// The arm type string is inserted unchanged, so "3" looks up the "arm_type_3" row.
	/// </summary>
	public static string GetWeaponArmType(string armType)
	{
		string _armTypeName = TableData.GetStr("db_text_ui", string.Format("arm_type_{0}", armType), "text");
		return _armTypeName;
	}
    

    /// 장비 슬롯 부위에 쓰는 스프라이트.
    public static string GetItemNodeSpriteName(int type)
    {
        // Slot-node sprites are shared by category: all three helmet types give one sprite and all
        // three body armour types give another. Unknown types assert and return an empty string.
        switch (type)
        {			
            // 무기
			case (int)ItemData.Type.한손검: return "06_sword";
			case (int)ItemData.Type.두손검: return "08_twohand";			
			case (int)ItemData.Type.석궁: return "15_crossbow";
			case (int)ItemData.Type.활: return "05_bow";
			case (int)ItemData.Type.투창: return "03_spear";
			case (int)ItemData.Type.완드: return "09_magicstick";
			case (int)ItemData.Type.지팡이: return "07_stick";
			case (int)ItemData.Type.수정: return "04_marble";
			case (int)ItemData.Type.방패: return "12_shield";
            // 방어구
            case (int)ItemData.Type.판금투구:
            case (int)ItemData.Type.가죽투구:
            case (int)ItemData.Type.천투구:
                return "11_helmet";

            case (int)ItemData.Type.판금갑옷:
            case (int)ItemData.Type.가죽갑옷:
            case (int)ItemData.Type.천갑옷:
				return "13_armor";

            // 악세사리
			case (int)ItemData.Type.망토: return "10_cape";
			case (int)ItemData.Type.장신구: return "14_ring";
            
			default:
				Util.Assert(false, string.Empty);
				return string.Empty;
		}
	}
    
	/// <summary>
	/// The grade value is inserted as written, so "4" reads the "item_grade_4" row. The parameter
	/// is overwritten with the display text.
	/// </summary>
	public static string GetItemGradeName(string grade)
    {
        grade = TableData.GetStr("db_text_ui", string.Format("item_grade_{0}", grade), "text");
        return grade;
    }
	
    /// <summary>
    /// The grade column may hold either a digit or a Korean label, so each pair of cases maps both
    /// spellings to one sprite. An unknown grade asserts and returns an empty string.
    /// </summary>
    public static string GetItemGradeSpriteName(uint itemCode, int itemLevel = 0)
    {
        string gradeText = GetStrValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);

        string gradeSpriteName = string.Empty;
        switch (gradeText)
        {
            case "1":
            case "하급":
                gradeSpriteName = "grade";
                break;
            case "2":
            case "일반":
                gradeSpriteName = "grade2";
                break;
            case "3":
            case "마법":
                gradeSpriteName = "grade3";
                break;
            case "4":
            case "희귀":
                gradeSpriteName = "grade4";
                break;
            case "5" :
            case "전설":
                gradeSpriteName = "grade5";
                break;
			case "6":
			case "신물":
				gradeSpriteName = "grade6";
				break;
			default:
                Util.Assert(false, string.Empty);
                break;
        }
        return gradeSpriteName;
	}

    /// <summary>
    /// The slot sprite index is one below the grade: grade 1 gives "itemSlot_0" and grade 6 gives
    /// "itemSlot_5". A non-numeric grade column throws in GetIntValue.
    /// </summary>
    public static string GetItemGradeSlotName(uint itemCode)
    {
        int _grade = GetIntValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);
        string gradeSpriteName = string.Format("itemSlot_{0}", (_grade - 1));
        return gradeSpriteName;
    }
	
	/// <summary>
	/// Tints the texture grey by grade: grade 1 uses 191, about 0.75 after scaling, rising in steps
	/// to full white at grade 6. Grades outside 1 to 6 keep 255 and so stay white. Alpha is always
	/// 1.
	/// </summary>
	public static void SetItemTxurColor(UITexture txur, uint itemCode)
	{
		int _grade = GetIntValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);
		float _col = 255;
		if (_grade == 1)
		{
			_col = 191;
		}
		else if (_grade == 2)
		{
			_col = 204;
		}
		else if (_grade == 3)
		{
			_col = 217;
		}
		else if (_grade == 4)
		{
			_col = 229;
		}
		else if (_grade == 5)
		{
			_col = 242;
		}
		else if (_grade == 6)
		{
			_col = 255;
		}
		// Scales the 0 to 255 value into the 0 to 1 range that UnityEngine.Color uses; the same
		// value goes to red, green and blue.
		_col /= 255f;
		txur.color = new UnityEngine.Color(_col, _col, _col, 1);
	}

	/// <summary>
	/// Picks the enhancement background from the level. 5 to 8 gives 1, 9 to 12 gives 2, and only
	/// 13 gives 3, because 12 matches the earlier branch first. Every other level, including 0 and
	/// anything above 13, gives 0, so level 10 gives "itemSlotEnhance_2".
	/// </summary>
	public static void SetItemLvBg(UISprite sprt,int level)
	{
		int num = 0;
		if ( level >= 5 && level <= 8 )
		{
			num = 1;
		}
		else if ( level >= 9 && level <= 12 )
		{
			num = 2;
		}
		else if ( level >= 12 && level <= 13 )
		{
			num = 3;
		}

		string str = string.Format( "itemSlotEnhance_{0}", num );

		sprt.spriteName = str;
	}

	/// <summary>
	/// Returns grade minus one, 0 to 5, and accepts both digit and Korean grade spellings. An
	/// unknown grade asserts and returns 0.
	/// </summary>
	public static int GetitemGradeItemWeight(uint itemCode, int itemLevel = 0)
	{
		int imageNumber = 0;
		string gradeText = GetStrValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);
		switch (gradeText)
		{
			case "1":
			case "하급":
				imageNumber = 0;
				break;
			case "2":
			case "일반":
				imageNumber = 1;
				break;
			case "3":
			case "마법":
				imageNumber = 2 ;
				break;
			case "4":
			case "희귀":
				imageNumber = 3;
				break;
			case "5":
			case "전설":
				imageNumber = 4 ;
				break;
			case "6":
			case "신물":
				imageNumber = 5 ;
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
		}
		return imageNumber;
	}

	/// <summary>
	/// Colour per grade, in the 0 to 1 range, built from 0 to 255 components. An unknown grade
	/// asserts and leaves the initial white.
	/// </summary>
	public static UnityEngine.Color GetItemGradeNameColor(uint itemCode, int itemLevel = 0)
	{
		UnityEngine.Color _col = UnityEngine.Color.white;
		string gradeText = GetStrValue(itemCode.ToString(), ItemUtil.DbAtrbBase.grade);
		switch (gradeText)
		{
			case "1":
			case "하급":
				_col = new UnityEngine.Color(125f / 255f, 125f / 255f, 125f / 255f);
				break;
			case "2":
			case "일반":
				_col = new UnityEngine.Color(255f / 255f, 255f / 255f, 255f / 255f);
				break;
			case "3":
			case "마법":
				_col = new UnityEngine.Color(102f / 255f, 204f / 255f, 102f / 255f);
				break;
			case "4":
			case "희귀":
				_col = new UnityEngine.Color(51f / 255f, 102f / 255f, 204f / 255f);
				break;
			case "5":
			case "전설":
				_col = new UnityEngine.Color(130f / 255f, 37f / 255f, 243f / 255f);
				break;
			case "6":
			case "신물":
				_col = new UnityEngine.Color(248f / 255f, 135f / 255f, 21f / 255f);
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
		}
		return _col;
	}

	/// <summary>
	/// A six-digit hex colour with no "#". Only digit grades are matched here, so Korean labels and
	/// unknown values return "ffffff" without an assert.
	/// </summary>
	public static string GetItemGradeColorHex(uint code)
	{
		string gradeText = GetStrValue(code.ToString(), ItemUtil.DbAtrbBase.grade);
		switch (gradeText)
		{
			case "1": return "acacac";
			case "2": return "ffffff";
			case "3": return "66cc66";
			case "4": return "3366cc";
			case "5": return "b767fb";
			case "6": return "e19d0b";
			default: return "ffffff";
		}
	}

	/// <summary>
	/// Reads the name from "db_itemBase" only when none is passed, then wraps it in colour markup.
	/// Example: a grade 3 item named "Sword" gives "[66cc66]Sword[ffffff]".
	/// </summary>
	public static string GetItemNameColor(uint code, string name = null)
	{
		if (name == null)
		{
			name = GetStrValue(code.ToString(), ItemUtil.DbAtrbBase.name);
		}
		string gradeText = GetStrValue(code.ToString(), ItemUtil.DbAtrbBase.grade);
		string colorHex = GetItemGradeColorHex(code);

		// The closing [ffffff] switches the colour back to white, so text appended afterwards,
		// such as the level suffix in GetItemNameLevelColor, is not shown in the grade colour.
		name = string.Format("[{0}]{1}[ffffff]", colorHex, name);

		return name;
	}

	/// <summary>
	/// Appends a space and a plus-prefixed level after the coloured name. Level 7 gives
	/// "[hex]name[ffffff] +7".
	/// </summary>
	public static string GetItemNameLevelColor(string name, int level, uint code)
	{	
		name = GetItemNameColor(code, name);
		string strLevel = string.Format("+{0}", level);

		string text = string.Format("{0} {1}", name, strLevel);
		
		return text;
	}

    /// <summary>
    /// Parses a numeric string and casts it to Atrb. The cast accepts numbers outside the enum, and
    /// those reach the asserting default. Non-numeric text throws FormatException.
    /// </summary>
    public static string GetAtrbTypeName(string atrbType)
    {
		Atrb atrb = (Atrb)System.Convert.ToInt32(atrbType);
		return GetAtrbTypeName(atrb);
	}
    /// <summary>
    /// Display label per stat. Base stats come from "stat_" rows of "db_text_ui" or from
    /// TextMacro.TextUI, bonus stats come from "item_bonus_" rows, and 연마_ members recurse to their
    /// base stat. Invalid returns the literal "0".
    /// </summary>
    public static string GetAtrbTypeName(Atrb atrb)
    {
		switch (atrb)
        {
            case Atrb.Invalid:
                return "0";

            #region stat
            case Atrb.물공:
                return TableData.GetStr("db_text_ui", "stat_phy_atk", "text");
                
            case Atrb.마공:
                return TableData.GetStr("db_text_ui", "stat_mag_atk", "text");
                
            case Atrb.필공:
                return TableData.GetStr("db_text_ui", "stat_spr_atk", "text");
            
            case Atrb.물방:
                return TableData.GetStr("db_text_ui", "stat_phy_def", "text");
                
            case Atrb.마방:
                return TableData.GetStr("db_text_ui", "stat_mag_def", "text");
                
            case Atrb.필방:
                return TableData.GetStr("db_text_ui", "stat_spr_def", "text");
                
            case Atrb.생명:
                return TableData.GetStr("db_text_ui", "stat_hp_max", "text");
                
            case Atrb.힘:
                return TextMacro.TextUI.Text_힘;
                
            case Atrb.민:
                return TextMacro.TextUI.Text_민첩;
                
            case Atrb.기:
                return TextMacro.TextUI.Text_기력;
                
            case Atrb.지:
                return TextMacro.TextUI.Text_지능;
                                
            case Atrb.체:
                return TextMacro.TextUI.Text_체력;
               
            case Atrb.폭주:
                return TableData.GetStr("db_text_ui", "stat_rampage", "text");
                
            case Atrb.치명:
                return TableData.GetStr("db_text_ui", "stat_critical", "text");
               
            case Atrb.회피:
                return TableData.GetStr("db_text_ui", "stat_evade", "text");
                
            case Atrb.반격:
                return TableData.GetStr("db_text_ui", "stat_counter", "text");
               
            case Atrb.공속:
                return TableData.GetStr("db_text_ui", "stat_attack_speed", "text");
            #endregion
            
			#region bonus
			// 일반적중 and 스킬적중 read the same text row, as do 일반흡혈 and 스킬흡혈 further down, so each pair
			// shows an identical label.
			case Atrb.일반적중:
				return TableData.GetStr("db_text_ui", "item_bonus_19", "text");
			case Atrb.스킬적중:
				return TableData.GetStr("db_text_ui", "item_bonus_19", "text");
			case Atrb.치명피해:
				return TableData.GetStr("db_text_ui", "item_bonus_20", "text");
			case Atrb.반격피해:
				return TableData.GetStr("db_text_ui", "item_bonus_21", "text");
			case Atrb.상태회복:
				return TableData.GetStr("db_text_ui", "item_bonus_22", "text");
			case Atrb.피해반사:
				return TableData.GetStr("db_text_ui", "item_bonus_23", "text");
			case Atrb.물관:
				return TableData.GetStr("db_text_ui", "item_bonus_24", "text");
			case Atrb.마관:
				return TableData.GetStr("db_text_ui", "item_bonus_25", "text");
			case Atrb.필관:
				return TableData.GetStr("db_text_ui", "item_bonus_28", "text");
			case Atrb.생명회복:
				return TableData.GetStr("db_text_ui", "item_bonus_29", "text");
			case Atrb.사기획득:
				return TableData.GetStr("db_text_ui", "item_bonus_30", "text");
			case Atrb.마나획득:
				return TableData.GetStr("db_text_ui", "item_bonus_31", "text");
			case Atrb.일반흡혈:
				return TableData.GetStr("db_text_ui", "item_bonus_33", "text");
			case Atrb.스킬흡혈:
				return TableData.GetStr("db_text_ui", "item_bonus_33", "text");
			case Atrb.사기최대:
				return TableData.GetStr("db_text_ui", "item_bonus_34", "text");
			case Atrb.마나최대:
				return TableData.GetStr("db_text_ui", "item_bonus_35", "text");
			
			#endregion

			#region 
			// Each 연마_ case recurses once to its base member, so a label change for the base stat
			// carries over here.
			case Atrb.연마_물공:
				return GetAtrbTypeName(Atrb.물공);
			case Atrb.연마_마공:
				return GetAtrbTypeName(Atrb.마공);
			case Atrb.연마_필공:
				return GetAtrbTypeName(Atrb.필공);
			case Atrb.연마_물방:
				return GetAtrbTypeName(Atrb.물방);
			case Atrb.연마_마방:
				return GetAtrbTypeName(Atrb.마방);
			case Atrb.연마_필방:
				return GetAtrbTypeName(Atrb.필방);
			case Atrb.연마_생명:
				return GetAtrbTypeName(Atrb.생명);
			case Atrb.연마_힘:
				return GetAtrbTypeName(Atrb.힘);
			case Atrb.연마_민:
				return GetAtrbTypeName(Atrb.민);
			case Atrb.연마_기:
				return GetAtrbTypeName(Atrb.기);
			case Atrb.연마_지:
				return GetAtrbTypeName(Atrb.지);
			case Atrb.연마_체:
				return GetAtrbTypeName(Atrb.체);
			#endregion
			// Reached by End and by members with no case of their own, such as 사기상승 and 마나회복; it
			// returns null rather than an empty string.
			default:
				Util.Assert(false, string.Empty);
				return null;
        }       
    }

	#region reward
	/// <summary>
	/// Maps a reward type number to a server-side name. 1 to 4, 101 and 201 are matched exactly;
	/// 102 to 199 give "randomPic" and 202 to 299 give "randomItem", so 150 gives "randomPic".
	/// Anything else asserts and returns an empty string.
	/// </summary>
	public static string GetServerItemType(int type)
	{
		switch (type)
		{
			case 1:
				return "gold";
			case 2:
				return "silver";
			case 3:
				return "food";
			case 4:
				return "cherry";
			case 101:
				return "pic";
			case 201:
				return "item";
			default:
				if (type > 101 && type <= 199)
				{
					return "randomPic";
				}
				else if (type > 201 && type <= 299)
				{
					return "randomItem";
				}
				else
				{
					Util.Assert(false, string.Empty);
				}
				return string.Empty;
		}
	}

	/// <summary>
	/// Gets the type of the item type sprite name.
	/// UI에서만 사용 해주세요
	/// </summary>
	/// <returns>The item type sprite name.</returns>
	/// <param name="type">Type.</param>
	/// <param name="subParam">Sub type or param.</param>
	public static string GetItemTypeSpriteName(int type, int subParam)
	{
		// Casts the number to CommonPrize.CommonType. Values not handled by a named case reach the
		// range checks in the default: 202 to 226 give "Icon_pic" and 302 to 336 give
		// "icon_weaponbox". Anything else asserts and returns an empty string. subParam is not
		// read.
		switch ((CommonPrize.CommonType)type)
		{
			case CommonPrize.CommonType.Gold:
				return "icon_goldcoin";
			case CommonPrize.CommonType.Silver:
				return "icon_silvercoin";
			case CommonPrize.CommonType.Food:
				return "icon_food";
			case CommonPrize.CommonType.Cherry_Ran:
                // Each cherry type reuses the sprite name that CherryUtil gives for the matching
                // CherryIndex member.
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.RANDOM);
			case CommonPrize.CommonType.Cherry_Str:
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.STR);
			case CommonPrize.CommonType.Cherry_Spd:
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.SPD);
			case CommonPrize.CommonType.Cherry_Spr:
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.SPR);
			case CommonPrize.CommonType.Cherry_Int:
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.INT);
			case CommonPrize.CommonType.Cherry_Vit:
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.VIT);
			case CommonPrize.CommonType.Cherry_Exp:
                return CherryUtil.GetCherryIndexSpriteName((int)CherryUtil.CherryIndex.EXP);
            case CommonPrize.CommonType.Pic_Ran:
                return "pic";			// 무작위
            case CommonPrize.CommonType.Item_Ran:
                return "item";			// 무작위
			default:
				if (type > 201 && type <= 226)
				{
					return "Icon_pic";		// 그림
				}
				else if (type > 301 && type <= 336)
				{
					return "icon_weaponbox";		//도검
				}
				else
				{
					Util.Assert(false, string.Empty);
				}
				return string.Empty;
		}
	}
	#endregion
	
	#region
    /// <summary>
    /// The frame light is shown only for grade 4 and above, with index grade minus one: grade 5
    /// uses "itemSlot_4_light". Lower grades hide the sprite's game object without changing its
    /// sprite name.
    /// </summary>
    public static void SetItemFrameLight(UISprite sprt, int grade)
    {
        if (grade < 4)
        {
            sprt.gameObject.SetActive(false);
        }
        else
        {
            string animName = string.Format("itemSlot_{0}_light", ((grade) - 1));
            sprt.spriteName = animName;
            sprt.gameObject.SetActive(true);
        }
    }
    #endregion


	public static void SetItemIconFromCode(UITexture texture, string item_code)
	{
		// The icon key is the item's image_code column, not the item code itself, so several items
		// can share one icon.
		string ICON_SPR_CODE = GetStrValue(item_code.ToString(), ItemUtil.DbAtrbBase.image_code);	
		Util.SetItemIcon(texture, ICON_SPR_CODE, UIDrawCall.Clipping.AlphaClip);
	}
	public static void SetItemIconFromType(UITexture texture, int type)
	{
		// Uses the per-type default sprite name, so the icon stands for the item type rather than
		// a specific item.
		string ICON_SPR_CODE = GetItemSpriteNameAsType(type);
		Util.SetItemIcon(texture, ICON_SPR_CODE, UIDrawCall.Clipping.AlphaClip);
	}

	public static void UnloadItemIcon(UITexture texture)
	{

		// Clears both the texture and the material references held by the UITexture.
		texture.mainTexture = null;
		texture.material = null;	
	}

	
	/// <summary>
	/// 페이스북 인벤토리 전투력 계산
	/// </summary>
	/// <returns>The total power.</returns>
	/// <param name="item">Item.</param>
	/// <param name="hero">Hero.</param>
	public static int GetTotalPower(ItemData.Item item, HeroData.Hero hero, int classType)
	{
		// Wraps the single item in a list so the same stat calculation as the list overload can be
		// used; the list is used for that call only.
		List<ItemData.Item> litem = new List<ItemData.Item>();
		litem.Add(item);
		// Returns stats as strings keyed by Atrb. The lookups below throw KeyNotFoundException if
		// a needed stat is missing, and Convert.ToSingle throws on non-numeric text.
		Dictionary<ItemUtil.Atrb, string> statData = Formula.GetHtCoreFinalStat(hero, litem,true,true,true);
		litem.Clear();

		// Only 기사 and 도적 use the 물공 and 필공 formula; every other class value, including unknown
		// ones, uses the 마공 branch.
		if (classType == (int)DBTextUI.ClassType.기사 ||
			classType == (int)DBTextUI.ClassType.도적)
		{
			// 	((물공 * 2) + 필공 ) * 0.33 + 공속 + (  (물방+필방+마방)  ) * 0.33 + (생명*0.33)
			float phy_atk = Convert.ToSingle(statData[ItemUtil.Atrb.물공]);
			float spr_atk = Convert.ToSingle(statData[ItemUtil.Atrb.필공]);
			float attack_speed = Convert.ToSingle(statData[ItemUtil.Atrb.공속]);
			float phy_def = Convert.ToSingle(statData[ItemUtil.Atrb.물방]);
			float spr_def = Convert.ToSingle(statData[ItemUtil.Atrb.필방]);
			float mag_def = Convert.ToSingle(statData[ItemUtil.Atrb.마방]);
			float hp_max = Convert.ToSingle(statData[ItemUtil.Atrb.생명]);

			// Worked example: 물공 100, 필공 50, 공속 10, defences 30 + 20 + 10, 생명 300. That gives 82.5
			// + 10 + 19.8 + 99 = 211.3, and the int cast truncates it to 211.
			float value1 = (phy_atk * 2 + spr_atk) * 0.33f;
			float value2 = attack_speed;
			float value3 = (phy_def + spr_def + mag_def) * 0.33f;

			int result = (int)(value1 + value2 + value3 + (hp_max * 0.33f));


			return result;
		}
		else
		{			
			float mag_atk = Convert.ToSingle(statData[ItemUtil.Atrb.마공]);
			float attack_speed = Convert.ToSingle(statData[ItemUtil.Atrb.공속]);
			float phy_def = Convert.ToSingle(statData[ItemUtil.Atrb.물방]);
			float spr_def = Convert.ToSingle(statData[ItemUtil.Atrb.필방]);
			float mag_def = Convert.ToSingle(statData[ItemUtil.Atrb.마방]);
			float hp_max = Convert.ToSingle(statData[ItemUtil.Atrb.생명]);

			// In this branch 마공 counts at full weight with no 0.33 factor, while defences and 생명
			// use the same weights as the other branch.
			float value1 = (mag_atk);
			float value2 = attack_speed;
			float value3 = (phy_def + spr_def + mag_def) * 0.33f;

			int result = (int)(value1 + value2 + value3 + (hp_max * 0.33f));


			return result;
		}
	}
	/// <summary>
	/// Same formula as the single-item overload, applied to the stats of the whole list.
	/// </summary>
	public static int GetTotalPower(List<ItemData.Item> itemList, HeroData.Hero hero, int classType)
	{
		// The caller's list is passed as is and, unlike the single-item overload, is not cleared
		// afterwards.
		Dictionary<ItemUtil.Atrb, string> statData = Formula.GetHtCoreFinalStat(hero, itemList, true, true, true);

		if (classType == (int)DBTextUI.ClassType.기사 ||
			classType == (int)DBTextUI.ClassType.도적)
		{
			// 	((물공 * 2) + 필공 ) * 0.33 + 공속 + (  (물방+필방+마방)  ) * 0.33 + (생명*0.33)
			float phy_atk = Convert.ToSingle(statData[ItemUtil.Atrb.물공]);
			float spr_atk = Convert.ToSingle(statData[ItemUtil.Atrb.필공]);
			float attack_speed = Convert.ToSingle(statData[ItemUtil.Atrb.공속]);
			float phy_def = Convert.ToSingle(statData[ItemUtil.Atrb.물방]);
			float spr_def = Convert.ToSingle(statData[ItemUtil.Atrb.필방]);
			float mag_def = Convert.ToSingle(statData[ItemUtil.Atrb.마방]);
			float hp_max = Convert.ToSingle(statData[ItemUtil.Atrb.생명]);

			float value1 = (phy_atk * 2 + spr_atk) * 0.33f;
			float value2 = attack_speed;
			float value3 = (phy_def + spr_def + mag_def) * 0.33f;

			// Fractions are dropped by the int cast, so a sum of 99.9 gives 99.
			int result = (int)(value1 + value2 + value3 + (hp_max * 0.33f));


			return result;
		}
		else
		{			
			float mag_atk = Convert.ToSingle(statData[ItemUtil.Atrb.마공]);
			float attack_speed = Convert.ToSingle(statData[ItemUtil.Atrb.공속]);
			float phy_def = Convert.ToSingle(statData[ItemUtil.Atrb.물방]);
			float spr_def = Convert.ToSingle(statData[ItemUtil.Atrb.필방]);
			float mag_def = Convert.ToSingle(statData[ItemUtil.Atrb.마방]);
			float hp_max = Convert.ToSingle(statData[ItemUtil.Atrb.생명]);

			float value1 = (mag_atk);
			float value2 = attack_speed;
			float value3 = (phy_def + spr_def + mag_def) * 0.33f;

			// The int cast truncates toward zero here as well.
			int result = (int)(value1 + value2 + value3 + (hp_max * 0.33f));


			return result;
		}
	}
}
