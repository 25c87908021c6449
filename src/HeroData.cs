/*
 * Keeps the player's heroes in a regular list and an irregular list, and works out each hero's
 * derived values. These are a level cap from its table grade, base stats from the db_hero table,
 * and bonus totals from equipped items and the cherry bonus fields. Each Hero holds an
 * attribute-to-value dictionary of item bonuses: AddItemBonus adds to or subtracts from it,
 * RecalcItemBonus rebuilds it from the global equipped item list, and GetFinalStatValue and
 * MakeHeroPropDict read it. Lookups by id, code or person code search the regular list before the
 * irregular one and return the first match. The static Make*PropDict methods collect hero or
 * dispatch values into name-to-number dictionaries, and the Set*Props methods write those out as
 * XML attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HeroData
{
	// Hero class numbers of db_hero "class" (1 knight, 2 archer, 3 sorcerer, 4 support: see Util.GetHeroClassName); 1 and 2 use sp, 3 and 4 mp.
	public enum Class { Knight = 1, Archer = 2, Warrior = 2, Magician = 3, God = 4 }
	public enum TypeON { Archer = 2, Mage = 3 }
	/// <summary>
	/// Several names share each of the values 1 to 4, the same numbers as the kClass constants
	/// further down, so a comparison against either set gives the same result.
	/// </summary>
	public static class ClassType { public const int Knight = 1, 기사 = 1, Friendship = 1, Archer = 2, 도적 = 2, Orb = 2, Challange = 2, Magic = 3, MAGIC = 3, 마법사 = 3, Support = 4, PRIEST = 4, 암흑기사 = 4; }

	public class ClothesData
	{
		public int personCode;
		public int skinCode;
	}

	/// <summary>
	/// One owned hero. Its base numbers come from the db_hero row keyed by _code, and _id
	/// identifies this particular instance when matching teams and equipped items.
	/// </summary>
	public class Hero
	{
		public uint _id;
		public uint _code;
		public int _clothesIndex;
		public HeroArrange _arrange;
		public int _level;
		public uint _dispatchSlotId;
		public int _exp;
		public int _nextExp;
		public int _gradeExp;
		public int _nextGradeExp;
		public bool _duringExpedition;
		/// <summary>
		/// Backing field for _get_exp; the constructor sets it to -1 and only the property setter
		/// writes it afterwards.
		/// </summary>
		private int get_exp;
		public int _hp;
		public int _hpMax;
		public int _sp;
		public int _mp;
		/// <summary>
		/// Running totals per item attribute for every item currently counted as equipped on this
		/// hero, kept by AddItemBonus and rebuilt by RecalcItemBonus.
		/// </summary>
		private Dictionary<ItemUtil.Atrb, int> _itemBonusDic;
		public int _cherryBonusStr;
		public int _cherryBonusSpd;
		public int _cherryBonusSpr;
		public int _cherryBonusInt;
		public int _cherryBonusVit;
		public int _cherryBonusExp1;
		public int _cherryBonusExp2;
		public int _cherryBonusExp3;
		/// <summary>
		/// Starts with the five stat keys at 0; Copy rebuilds it entry by entry rather than sharing
		/// the dictionary.
		/// </summary>
		public Dictionary<string, int> _cherryStatProb;
		public int _cherryReqStr;
		public int _cherryReqSpd;
		public int _cherryReqSpr;
		public int _cherryReqInt;
		public int _cherryReqVit;
		public int _potentialDev;
		public int _potentialLimit;
		public ArrayList _skillDataList;
		public int _classType;
		public int _armType;
		/// <summary>
		/// Rates keyed by stat name; a missing key reads as 0 through GetFinalStatsBonusRate.
		/// </summary>
		private Dictionary<string, int> _finalStatsBonusRate;
		public int _get_exp
		{
			get
			{
				return get_exp;
			}
			// At or above the grade's level cap, the gain is clamped so _exp + gain ends one below
			// _nextExp, and the hero never reaches the next level. Example: cap reached, _exp 900,
			// _nextExp 1000, value 300, so gain = 1000 - 900 - 1 = 99. Because GetMaxLevel is
			// called on every set, _code must already be non-zero.
			set
			{
				int gain = value;
				if (_level >= GetMaxLevel() && _exp + gain >= _nextExp)
				{
					gain = _nextExp - _exp - 1;
				}
				get_exp = gain;
			}
		}

		public Hero()
		{
			// Level, experience and cherry requirement fields start at -1 and stay there until
			// assigned from outside. HP max, sp and mp start at 100.
			_level = -1;
			_exp = -1;
			_nextExp = -1;
			_gradeExp = -1;
			_nextGradeExp = -1;
			get_exp = -1;
			_hp = -1;
			_hpMax = 100;
			_sp = 100;
			_mp = 100;
			_itemBonusDic = new Dictionary<ItemUtil.Atrb, int>();
			_cherryStatProb = new Dictionary<string, int>
			{
				{ "str", 0 },
				{ "spd", 0 },
				{ "spr", 0 },
				{ "int", 0 },
				{ "vit", 0 }
			};
			_cherryReqStr = -1;
			_cherryReqSpd = -1;
			_cherryReqSpr = -1;
			_cherryReqInt = -1;
			_cherryReqVit = -1;
			_skillDataList = new ArrayList();
			_finalStatsBonusRate = new Dictionary<string, int>();
		}

		/// <summary>
		/// Returns the index of the first team whose GetDpHero finds this hero's _id, or -1 when no
		/// team holds it.
		/// </summary>
		public int GetUnit()
		{
			for (int i = 0; i < GameData._teamData._teamList.Count; i++)
			{
				TeamData.Team team = GameData._teamData._teamList[i];
				if (team.GetDpHero(_id) != null)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Collects every team index that holds this hero, in list order; the list is empty rather
		/// than null when there are none.
		/// </summary>
		public void GetUnitList(out List<int> list)
		{
			list = new List<int>();
			for (int i = 0; i < GameData._teamData._teamList.Count; i++)
			{
				TeamData.Team team = GameData._teamData._teamList[i];
				if (team.GetDpHero(_id) != null)
				{
					list.Add(i);
				}
			}
		}

		public string GetGrade()
		{
			Util.Assert(_code != 0, string.Empty);
			return TableData.GetStr("db_hero", _code.ToString(), "grade");
		}

		/// <summary>
		/// Maps the db_hero grade string to a level cap, from 60 for SS down to 35 for D. Any other
		/// string, including E or a missing value, falls to 30. The SS cap matches
		/// HeroData.kMaxLevel.
		/// </summary>
		public int GetMaxLevel()
		{
			int result = 0;
			string grade = GetGrade();
			switch (grade)
			{
			case "SS":
				result = 60;
				break;
			case "S":
				result = 55;
				break;
			case "A":
				result = 50;
				break;
			case "B":
				result = 45;
				break;
			case "C":
				result = 40;
				break;
			case "D":
				result = 35;
				break;
			default:
				result = 30;
				break;
			}
			return result;
		}

		/// <summary>
		/// Reads the listed attribute's column from this hero's db_hero row. Any other attribute
		/// asserts and returns 0.
		/// </summary>
		public int GetBaseStat(ItemUtil.Atrb atrb)
		{
			int result = 0;
			switch (atrb)
			{
			case ItemUtil.Atrb.힘:
				result = TableData.GetInt("db_hero", _code.ToString(), "str");
				break;
			case ItemUtil.Atrb.민:
				result = TableData.GetInt("db_hero", _code.ToString(), "spd");
				break;
			case ItemUtil.Atrb.기:
				result = TableData.GetInt("db_hero", _code.ToString(), "spr");
				break;
			case ItemUtil.Atrb.지:
				result = TableData.GetInt("db_hero", _code.ToString(), "int");
				break;
			case ItemUtil.Atrb.체:
				result = TableData.GetInt("db_hero", _code.ToString(), "vit");
				break;
			case ItemUtil.Atrb.회피:
				result = TableData.GetInt("db_hero", _code.ToString(), "evd");
				break;
			case ItemUtil.Atrb.반격:
				result = TableData.GetInt("db_hero", _code.ToString(), "cnt");
				break;
			case ItemUtil.Atrb.치명:
				result = TableData.GetInt("db_hero", _code.ToString(), "crt");
				break;
			case ItemUtil.Atrb.폭주:
				result = TableData.GetInt("db_hero", _code.ToString(), "rmp");
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
			}
			return result;
		}

		/// <summary>
		/// Reads the three skill columns in order, pairing each with its icon column, and takes the
		/// skill type from db_skill. Empty, null and "0" ids are skipped. CheckSkillData keeps ids
		/// unique, so calling this again adds no duplicates. A non-numeric id throws in
		/// Convert.ToUInt32.
		/// </summary>
		public void SetSkillData()
		{
			Util.Assert(_code != 0, string.Empty);
			string[] skillColumns = new string[3]
			{
				"l_skill",
				"u_skill",
				"m_skill"
			};
			string[] iconColumns = new string[3]
			{
				"l_skillicon",
				"u_skillicon",
				"m_skillicon"
			};
			for (int i = 0; i < skillColumns.Length; i++)
			{
				string skillId = TableData.GetStr("db_hero", _code.ToString(), skillColumns[i]);
				if (skillId != null && skillId != string.Empty && skillId != "0")
				{
					SkillData skillData = new SkillData();
					skillData._id = Convert.ToUInt32(skillId);
					skillData._iconId = TableData.GetStr("db_hero", _code.ToString(), iconColumns[i]);
					skillData._type = TableData.GetStr("db_skill", skillId, "type");
					if (!CheckSkillData(skillData._id))
					{
						_skillDataList.Add(skillData);
					}
				}
			}
		}

		/// <summary>
		/// Linear search of _skillDataList by _id; true on the first match.
		/// </summary>
		public bool CheckSkillData(uint code)
		{
			bool result = false;
			for (int i = 0; i < _skillDataList.Count; i++)
			{
				SkillData skillData = _skillDataList[i] as SkillData;
				if (code == skillData._id)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The attribute type of each slot comes from the item's base code, and its value comes
		/// from the code-plus-level key, so the value follows the item's level. Five table slots
		/// (main, two sb, two sp) are applied, then one entry per polish. Passing isSubtract
		/// reverses exactly what an earlier add with the same item and level contributed.
		/// </summary>
		public void AddItemBonus(ItemData.Item itemData, bool isSubtract = false)
		{
			string code = itemData._code.ToString();
			string level = itemData._level.ToString();
			string key = TableData.MakeKey(code, level, null);
			int mainType = ItemUtil.GetIntValue(code, ItemUtil.DbAtrbBase.mType);
			int mainValue = ItemUtil.GetIntValue(key, ItemUtil.DbAtrbUpgrade.main);
			int sb1Type = ItemUtil.GetIntValue(code, ItemUtil.DbAtrbBase.sb1Type);
			int sb1Value = ItemUtil.GetIntValue(key, ItemUtil.DbAtrbUpgrade.sb1);
			int sb2Type = ItemUtil.GetIntValue(code, ItemUtil.DbAtrbBase.sb2Type);
			int sb2Value = ItemUtil.GetIntValue(key, ItemUtil.DbAtrbUpgrade.sb2);
			int sp1Type = ItemUtil.GetIntValue(code, ItemUtil.DbAtrbBase.sp1Type);
			int sp1Value = ItemUtil.GetIntValue(key, ItemUtil.DbAtrbUpgrade.sp1);
			int sp2Type = ItemUtil.GetIntValue(code, ItemUtil.DbAtrbBase.sp2Type);
			int sp2Value = ItemUtil.GetIntValue(key, ItemUtil.DbAtrbUpgrade.sp2);
			AddItemAtrbValue((ItemUtil.Atrb)mainType, mainValue, _itemBonusDic, isSubtract);
			AddItemAtrbValue((ItemUtil.Atrb)sb1Type, sb1Value, _itemBonusDic, isSubtract);
			AddItemAtrbValue((ItemUtil.Atrb)sb2Type, sb2Value, _itemBonusDic, isSubtract);
			AddItemAtrbValue((ItemUtil.Atrb)sp1Type, sp1Value, _itemBonusDic, isSubtract);
			AddItemAtrbValue((ItemUtil.Atrb)sp2Type, sp2Value, _itemBonusDic, isSubtract);

			List<Polish> pList = itemData.GetPolish();
			for (int i = 0; i < pList.Count; i++)
			{
				AddItemAtrbValue((ItemUtil.Atrb)pList[i].Type, pList[i].Value, _itemBonusDic, isSubtract);
			}
		}

		private static void AddItemAtrbValue(ItemUtil.Atrb atrbKey, int value, Dictionary<ItemUtil.Atrb, int> itemAtrbValueDic, bool isSubtract)
		{
			// Slots with no attribute in the item table come through as Invalid and are skipped, so
			// they never show up as a key.
			if (atrbKey == ItemUtil.Atrb.Invalid)
			{
				return;
			}
            if (!itemAtrbValueDic.ContainsKey(atrbKey))
            {
                itemAtrbValueDic[atrbKey] = 0;
            }
			if (isSubtract)
			{
				itemAtrbValueDic[atrbKey] -= value;
			}
			else
			{
				itemAtrbValueDic[atrbKey] += value;
			}
			// A total below zero can only come from subtracting more than was added. It asserts
			// and is floored at 0, so later adds start from 0 and not from the deficit.
			if (itemAtrbValueDic[atrbKey] < 0)
			{
				Util.Assert(false, string.Empty);
				itemAtrbValueDic[atrbKey] = 0;
			}
		}

		/// <summary>
		/// An absent attribute is stored as 0 before it is returned, so every attribute read stays
		/// in the dictionary afterwards.
		/// </summary>
		public int GetItemBonus(ItemUtil.Atrb atrbKey)
		{
            if (!_itemBonusDic.ContainsKey(atrbKey))
            {
                _itemBonusDic[atrbKey] = 0;
                return _itemBonusDic[atrbKey];
            }
            else
				return _itemBonusDic[atrbKey];
		}

		/// <summary>
		/// Rebuilds the totals from scratch by re-adding every equipped item whose _heroId equals
		/// this hero's _id. This undoes any drift from unmatched add and subtract calls.
		/// </summary>
		public void RecalcItemBonus()
		{
			_itemBonusDic.Clear();
			foreach (ItemData.Item eqItemData in GameData._itemData._eqItemDataList)
			{
				if (eqItemData._heroId == _id)
				{
					AddItemBonus(eqItemData);
				}
			}
		}

		/// <summary>
		/// Replaces the dictionary instead of clearing it, so a dictionary obtained earlier keeps
		/// its old totals.
		/// </summary>
		public void ClearItemBonus()
		{
			_itemBonusDic = new Dictionary<ItemUtil.Atrb, int>();
		}

		/// <summary>
		/// Final stat = table base + cherry bonus + item bonus, for example base 20, cherry 3 and
		/// items 5 give 28. Each stat accepts its column name or a one-character alias.
		/// _finalStatsBonusRate is not applied here. An unknown key asserts and returns 0.
		/// </summary>
		public int GetFinalStatValue(string statStr)
		{
			int result = 0;
			switch (statStr)
			{
			case "검":
			case "str":
				result = GetBaseStat(ItemUtil.Atrb.힘) + _cherryBonusStr + GetItemBonus(ItemUtil.Atrb.힘);
				break;
			case "속":
			case "spd":
				result = GetBaseStat(ItemUtil.Atrb.민) + _cherryBonusSpd + GetItemBonus(ItemUtil.Atrb.민);
				break;
			case "기":
			case "spr":
				result = GetBaseStat(ItemUtil.Atrb.기) + _cherryBonusSpr + GetItemBonus(ItemUtil.Atrb.기);
				break;
			case "지":
			case "int":
				result = GetBaseStat(ItemUtil.Atrb.지) + _cherryBonusInt + GetItemBonus(ItemUtil.Atrb.지);
				break;
			case "체":
			case "vit":
				result = GetBaseStat(ItemUtil.Atrb.체) + _cherryBonusVit + GetItemBonus(ItemUtil.Atrb.체);
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
			}
			return result;
		}

		/// <summary>
		/// Takes string values from Formula.GetHtCoreFinalStat and parses them with
		/// Convert.ToSingle. Knights and archers weight physical attack double alongside 필공, and
		/// every other class value takes the 마공 path.
		/// </summary>
		public int GetTotalPower(List<ItemData.Item> itemList = null)
		{
			Dictionary<ItemUtil.Atrb, string> htCoreFinalStat = Formula.GetHtCoreFinalStat(this, itemList, true, true, true);
			if (_classType == kClassKnight || _classType == kClassArcher)
			{
				float physAtk = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.물공]);
				float sprAtk = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.필공]);
				float atkSpeed = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.공속]);
				float physDef = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.물방]);
				float sprDef = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.필방]);
				float magDef = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.마방]);
				float hp = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.생명]);
				// Example: physical attack 100, 필공 50, attack speed 10, defences 30 each, hp 300.
				// That gives (200 + 50) * 0.33 = 82.5, plus 10, plus 90 * 0.33 = 29.7, plus 99,
				// which is 221.2, truncated to 221.
				float atkPower = (physAtk * 2f + sprAtk) * 0.33f;
				float defPower = (physDef + sprDef + magDef) * 0.33f;
				return (int)(atkPower + atkSpeed + defPower + hp * 0.33f);
			}
			// Here magic attack counts at full weight with no 0.33 factor, while defence and hp
			// are scaled as on the other path.
			float magAtk = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.마공]);
			float magAtkSpeed = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.공속]);
			float magPhysDef = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.물방]);
			float magSprDef = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.필방]);
			float magMagDef = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.마방]);
			float magHp = Convert.ToSingle(htCoreFinalStat[ItemUtil.Atrb.생명]);
			float magDefPower = (magPhysDef + magSprDef + magMagDef) * 0.33f;
			return (int)(magAtk + magAtkSpeed + magDefPower + magHp * 0.33f);
		}

		/// <summary>
		/// Accepts only the English stat names; the one-character aliases the getters take assert
		/// here and nothing is set.
		/// </summary>
		public void SetCherryBonusStatsValue(string stats, int value)
		{
			switch (stats)
			{
			case "str":
				_cherryBonusStr = value;
				break;
			case "spd":
				_cherryBonusSpd = value;
				break;
			case "spr":
				_cherryBonusSpr = value;
				break;
			case "int":
				_cherryBonusInt = value;
				break;
			case "vit":
				_cherryBonusVit = value;
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
			}
		}

		public int GetCherryBonusStatValue(string statStr)
		{
			int result = 0;
			switch (statStr)
			{
			case "검":
			case "str":
				result = _cherryBonusStr;
				break;
			case "속":
			case "spd":
				result = _cherryBonusSpd;
				break;
			case "기":
			case "spr":
				result = _cherryBonusSpr;
				break;
			case "지":
			case "int":
				result = _cherryBonusInt;
				break;
			case "체":
			case "vit":
				result = _cherryBonusVit;
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the stored requirement as is, so a value never assigned comes back as the
		/// constructor's -1.
		/// </summary>
		public int GetCherryReqCount(string statStr)
		{
			int result = 0;
			switch (statStr)
			{
			case "검":
			case "str":
				result = _cherryReqStr;
				break;
			case "속":
			case "spd":
				result = _cherryReqSpd;
				break;
			case "기":
			case "spr":
				result = _cherryReqSpr;
				break;
			case "지":
			case "int":
				result = _cherryReqInt;
				break;
			case "체":
			case "vit":
				result = _cherryReqVit;
				break;
			default:
				Util.Assert(false, string.Empty);
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns null after the assert for any code outside 1 to 4.
		/// </summary>
		public string GetClassString(int classCode)
		{
			string className = null;
			switch (classCode)
			{
			case kClassKnight:
				className = "기사";
				break;
			case kClassArcher:
				className = "궁수";
				break;
			case kClassMagician:
				className = "마법사";
				break;
			case kClassHelper:
				className = "보조";
				break;

			default:
				Util.Assert(false, string.Empty);
				break;
			}
			return className;
		}

		/// <summary>
		/// Returns the first equipped item on this hero whose _part equals partStr exactly, or
		/// null.
		/// </summary>
		public ItemData.Item GetItemData(string partStr)
		{
			foreach (ItemData.Item eqItemData in GameData._itemData._eqItemDataList)
			{
				if (eqItemData._heroId == _id && eqItemData._part == partStr)
				{
					return eqItemData;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first skill of the given type, or null if none was loaded by SetSkillData.
		/// </summary>
		public SkillData GetSkillData(string skillType)
		{
			Util.Assert(skillType == "leader" || skillType == "magic" || skillType == "ultimate", string.Empty);
			for (int i = 0; i < _skillDataList.Count; i++)
			{
				SkillData skillData = _skillDataList[i] as SkillData;
				if (skillData._type == skillType)
				{
					return skillData;
				}
			}
			return null;
		}

		/// <summary>
		/// Stores the caller's dictionary itself, so later changes the caller makes to it show up
		/// in this hero.
		/// </summary>
		public void SetFinalStatsBonusRate(Dictionary<string, int> finalStatsBounusRate)
		{
			_finalStatsBonusRate = finalStatsBounusRate;
		}

		public void SetFinalStatsBonusRate(string key, int value)
		{
			_finalStatsBonusRate[key] = value;
		}

		public int GetFinalStatsBonusRate(string key)
		{
			if (!_finalStatsBonusRate.ContainsKey(key))
			{
				return 0;
			}
			return _finalStatsBonusRate[key];
		}

		/// <summary>
		/// Returns the live dictionary and not a copy; edits through it change this hero.
		/// </summary>
		public Dictionary<string, int> GetFinalStatsBonusRate()
		{
			return _finalStatsBonusRate;
		}

		/// <summary>
		/// Value fields are copied, and the dictionaries are rebuilt so the copy can change them
		/// independently. The new skill list holds the same SkillData objects, and _arrange refers
		/// to the same object.
		/// </summary>
		public Hero Copy()
		{
			Hero hero = new Hero();
			hero._armType = _armType;
			hero._arrange = _arrange;
			hero._cherryBonusExp1 = _cherryBonusExp1;
			hero._cherryBonusExp2 = _cherryBonusExp2;
			hero._cherryBonusExp3 = _cherryBonusExp3;
			hero._cherryBonusInt = _cherryBonusInt;
			hero._cherryBonusSpd = _cherryBonusSpd;
			hero._cherryBonusSpr = _cherryBonusSpr;
			hero._cherryBonusStr = _cherryBonusStr;
			hero._cherryBonusVit = _cherryBonusVit;
			hero._cherryReqInt = _cherryReqInt;
			hero._cherryReqSpd = _cherryReqSpd;
			hero._cherryReqSpr = _cherryReqSpr;
			hero._cherryReqStr = _cherryReqStr;
			hero._cherryReqVit = _cherryReqVit;
			hero._classType = _classType;
			hero._code = _code;
			hero._clothesIndex = _clothesIndex;
			hero._exp = _exp;
			// At this point the copy's _level is still -1 from the constructor, so the setter's
			// level cap check fails and the value is copied unclamped. _code is already set above,
			// which the setter's GetMaxLevel call needs.
			hero._get_exp = _get_exp;
			hero._gradeExp = _gradeExp;
			hero._hp = _hp;
			hero._hpMax = _hpMax;
			hero._id = _id;
			hero._level = _level;
			hero._dispatchSlotId = _dispatchSlotId;
			hero._nextExp = _nextExp;
			hero._nextGradeExp = _nextGradeExp;
			hero._potentialDev = _potentialDev;
			hero._potentialLimit = _potentialLimit;
			hero._sp = _sp;
			hero._duringExpedition = _duringExpedition;
			hero._mp = _mp;
			hero._cherryStatProb = new Dictionary<string, int>();
			foreach (KeyValuePair<string, int> statProb in _cherryStatProb)
			{
				hero._cherryStatProb[statProb.Key] = statProb.Value;
			}
			hero._itemBonusDic = new Dictionary<ItemUtil.Atrb, int>();
			foreach (KeyValuePair<ItemUtil.Atrb, int> itemBonus in _itemBonusDic)
			{
				hero._itemBonusDic[itemBonus.Key] = itemBonus.Value;
			}
			hero._skillDataList = new ArrayList();
			foreach (SkillData skillData in _skillDataList)
			{
				hero._skillDataList.Add(skillData);
			}
			hero._finalStatsBonusRate = new Dictionary<string, int>();
			foreach (KeyValuePair<string, int> bonusRate in _finalStatsBonusRate)
			{
				hero._finalStatsBonusRate[bonusRate.Key] = bonusRate.Value;
			}

			return hero;
		}
	}

	/// <summary>
	/// Heroes added through AddHeroData go to the regular list. The irregular list is searched by
	/// every lookup here, but nothing in this class adds to it.
	/// </summary>
	public bool _heroDataListReceived;
	public List<Hero> _regularHeroDataList = new List<Hero>();
	public List<Hero> _irregularHeroDataList = new List<Hero>();
	public List<string> _storyAddHero = new List<string>();
	public List<string> _storyAddPic = new List<string>();
	public List<ClothesData> _clothesList = new List<ClothesData>();
	public const int kClassKnight = 1;
	public const int kClassArcher = 2;
	public const int kClassMagician = 3;
	public const int kClassHelper = 4;
	public const int kGrade_E = 1;
	public const int kGrade_D = 2;
	public const int kGrade_C = 3;
	public const int kGrade_B = 4;
	public const int kGrade_A = 5;
	public const int kGrade_S = 6;
	public const int kGrade_SS = 7;
	/// <summary>
	/// Static and writable, unlike the other constants; it equals the SS cap in GetMaxLevel.
	/// </summary>
	public static int kMaxLevel = 60;
	public int _heroPotenDevResetGold;

	public Hero GetHeroDataFromCode(uint heroCode)
	{
		foreach (Hero regularHeroData in _regularHeroDataList)
		{
			if (regularHeroData._code == heroCode)
			{
				return regularHeroData;
			}
		}
		foreach (Hero irregularHeroData in _irregularHeroDataList)
		{
			if (irregularHeroData._code == heroCode)
			{
				return irregularHeroData;
			}
		}
		return null;
	}

	/// <summary>
	/// Converts heroCode to a person code unless isPersonCode says it already is one. It then
	/// returns the first hero, regular list first, whose code maps to the same person code, so any
	/// variant of the same person can match.
	/// </summary>
	public Hero GetHeroDataFromPersonCode(uint heroCode, bool isPersonCode = false)
	{
		if (!isPersonCode)
		{
			heroCode = Util.GetHeroPersonCode(heroCode);
		}
		foreach (Hero regularHeroData in _regularHeroDataList)
		{
			if (Util.GetHeroPersonCode(regularHeroData._code) == heroCode)
			{
				return regularHeroData;
			}
		}
		foreach (Hero irregularHeroData in _irregularHeroDataList)
		{
			if (Util.GetHeroPersonCode(irregularHeroData._code) == heroCode)
			{
				return irregularHeroData;
			}
		}
		return null;
	}

	public Hero GetHeroData(uint heroId)
	{
		foreach (Hero regularHeroData in _regularHeroDataList)
		{
			if (regularHeroData._id == heroId)
			{
				return regularHeroData;
			}
		}
		foreach (Hero irregularHeroData in _irregularHeroDataList)
		{
			if (irregularHeroData._id == heroId)
			{
				return irregularHeroData;
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the first entry with the same _id in each list with the given object. A hero not
	/// found in either list is not added.
	/// </summary>
	public void UpdateHeroData(Hero hero)
	{
		for (int i = 0; i < _regularHeroDataList.Count; i++)
		{
			if (_regularHeroDataList[i]._id == hero._id)
			{
				_regularHeroDataList[i] = hero;
				break;
			}
		}
		for (int j = 0; j < _irregularHeroDataList.Count; j++)
		{
			if (_irregularHeroDataList[j]._id == hero._id)
			{
				_irregularHeroDataList[j] = hero;
				break;
			}
		}
	}

	/// <summary>
	/// Adds to the regular list without a duplicate check. Unless told otherwise, it also registers
	/// the hero's person code with the book data.
	/// </summary>
	public void AddHeroData(Hero heroData, bool addBookData = true)
	{
		_regularHeroDataList.Add(heroData);
		if (addBookData)
		{
			GameData._bookData.AddPersonCode((int)Util.GetHeroPersonCode(heroData._code));
		}
	}

	public void DeleteHeroData(Hero hero)
	{
		DeleteHeroData(hero._id);
	}

	/// <summary>
	/// Searches only the regular list and removes the first entry with that id; a hero in the
	/// irregular list stays.
	/// </summary>
	public void DeleteHeroData(uint heroId)
	{
		for (int i = 0; i < _regularHeroDataList.Count; i++)
		{
			if (_regularHeroDataList[i]._id == heroId)
			{
				_regularHeroDataList.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Looks up the hero by table code and rebuilds its item totals before reading them, so the
	/// item values reflect the current equipped list. The hero is used without a null check, so the
	/// code must belong to a loaded hero. ttc_item is always written as 0.
	/// </summary>
	public static Dictionary<string, double> MakeHeroPropDict(uint heroCode)
	{
		Dictionary<string, double> props = new Dictionary<string, double>();
		Hero hero = GameData._heroData.GetHeroDataFromCode(heroCode);
		hero.RecalcItemBonus();
		props["level"] = hero._level;
		props["class"] = hero._classType;
		props["arm_type"] = hero._armType;
		props["str"] = hero.GetBaseStat(ItemUtil.Atrb.힘);
		props["spd"] = hero.GetBaseStat(ItemUtil.Atrb.민);
		props["spr"] = hero.GetBaseStat(ItemUtil.Atrb.기);
		props["int"] = hero.GetBaseStat(ItemUtil.Atrb.지);
		props["vit"] = hero.GetBaseStat(ItemUtil.Atrb.체);
		props["str_bonus"] = hero._cherryBonusStr;
		props["spd_bonus"] = hero._cherryBonusSpd;
		props["spr_bonus"] = hero._cherryBonusSpr;
		props["int_bonus"] = hero._cherryBonusInt;
		props["vit_bonus"] = hero._cherryBonusVit;
		props["str_item"] = hero.GetItemBonus(ItemUtil.Atrb.힘);
		props["spd_item"] = hero.GetItemBonus(ItemUtil.Atrb.민);
		props["spr_item"] = hero.GetItemBonus(ItemUtil.Atrb.기);
		props["int_item"] = hero.GetItemBonus(ItemUtil.Atrb.지);
		props["vit_item"] = hero.GetItemBonus(ItemUtil.Atrb.체);
		props["phy_atk_item"] = hero.GetItemBonus(ItemUtil.Atrb.물공);
		props["phy_def_item"] = hero.GetItemBonus(ItemUtil.Atrb.물방);
		props["spr_atk_item"] = hero.GetItemBonus(ItemUtil.Atrb.필공);
		props["spr_def_item"] = hero.GetItemBonus(ItemUtil.Atrb.필방);
		props["mag_atk_item"] = hero.GetItemBonus(ItemUtil.Atrb.마공);
		props["mag_def_item"] = hero.GetItemBonus(ItemUtil.Atrb.마방);
		props["hp_max_item"] = hero.GetItemBonus(ItemUtil.Atrb.생명);
		props["ttc_item"] = 0.0;
		props["speed_item"] = hero.GetItemBonus(ItemUtil.Atrb.공속);
		props["phy_atk_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_물공);
		props["mag_atk_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_마공);
		props["spr_atk_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_필공);
		props["phy_def_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_물방);
		props["mag_def_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_마방);
		props["spr_def_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_필방);
		props["hp_max_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_생명);
		props["str_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_힘);
		props["spd_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_민);
		props["spr_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_기);
		props["int_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_지);
		props["vit_r_item"] = hero.GetItemBonus(ItemUtil.Atrb.연마_체);
		return props;
	}

	/// <summary>
	/// Writes each dictionary entry as an attribute named by its key. The value is turned into text
	/// with double.ToString, which follows the current culture. SetAttribute overwrites any
	/// attribute of the same name already on the node.
	/// </summary>
	public static void SetHeroProps(XmlElement heroNode, uint heroCode)
	{
		Dictionary<string, double> props = MakeHeroPropDict(heroCode);
		Dictionary<string, double>.Enumerator enumerator = props.GetEnumerator();
		while (enumerator.MoveNext())
		{
			heroNode.SetAttribute(enumerator.Current.Key, enumerator.Current.Value.ToString());
		}
	}

	/// <summary>
	/// Reads one db_dispatch row keyed by the monster id; the class comes from GetInt and the other
	/// values from GetDouble.
	/// </summary>
	public static Dictionary<string, double> MakeMonsterPropDict(uint monsterId)
	{
		Dictionary<string, double> props = new Dictionary<string, double>();
		string key = monsterId.ToString();
		props["class"] = TableData.GetInt("db_dispatch", key, "class");
		props["phy_atk"] = TableData.GetDouble("db_dispatch", key, "물리공격");
		props["phy_def"] = TableData.GetDouble("db_dispatch", key, "물리방어");
		props["spr_atk"] = TableData.GetDouble("db_dispatch", key, "필살공격");
		props["spr_def"] = TableData.GetDouble("db_dispatch", key, "필살방어");
		props["mag_atk"] = TableData.GetDouble("db_dispatch", key, "마법공격");
		props["mag_def"] = TableData.GetDouble("db_dispatch", key, "마법방어");
		props["hp"] = TableData.GetDouble("db_dispatch", key, "체력");
		return props;
	}

	/// <summary>
	/// Same attribute writing as SetHeroProps, using the dispatch row's values.
	/// </summary>
	public static void SetMonsterProps(XmlElement monsterNode, uint monsterId)
	{
		Dictionary<string, double> props = MakeMonsterPropDict(monsterId);
		Dictionary<string, double>.Enumerator enumerator = props.GetEnumerator();
		while (enumerator.MoveNext())
		{
			monsterNode.SetAttribute(enumerator.Current.Key, enumerator.Current.Value.ToString());
		}
	}
}
