/*
 * Adapts hero and monster stat dictionaries to the CSShare.CSDispatch formulas, and builds the XML
 * that HtCore uses to compute a dispatch's required time. Each stat method adds a base value to
 * its "_item" and "_bonus" keys before passing it on. Every key a method reads must therefore be
 * present, including keys it reads but does not pass along, or the dictionary indexer throws
 * KeyNotFoundException. The damage methods chain two shared calls: first a final attack or
 * defense, then the damage against the opposing stat.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Xml;

public class DbtUtil
{
	public DbtUtil()
	{

	}
	
	/// <summary>
	/// Returns -1 and leaves dispatchParamNode null when heroCodeList is empty. Otherwise it builds
	/// dispatch_param with one monster child and a heroes child holding one hero per code, hands
	/// the root out through dispatchParamNode, and returns HtCore's time for the serialized
	/// document.
	/// </summary>
	public static int calcRequireTime(uint monsterId, List<uint> heroCodeList, ref XmlElement dispatchParamNode)
	{
		// Reset first, so the caller gets null on the empty-list path instead of whatever it
		// passed in.
		dispatchParamNode = null;
		
		if (heroCodeList.Count > 0)
		{
			var doc = new XmlDocument();
			
			// The root is handed to the caller before its children are attached; it is the same
			// object, so the caller's node ends up holding the full tree.
			var rootEl = doc.AppendChild(doc.CreateElement("dispatch_param")) as XmlElement;
			dispatchParamNode = rootEl;
			
			var monsterEl = rootEl.AppendChild(doc.CreateElement("monster")) as XmlElement;
			HeroData.SetMonsterProps(monsterEl, monsterId);
			
			var heroesEl = rootEl.AppendChild(doc.CreateElement("heroes")) as XmlElement;
			// One hero element per code, in list order; duplicate codes produce duplicate
			// elements.
			for (int i = 0; i < heroCodeList.Count; ++i)
			{
				var heroEl = heroesEl.AppendChild(doc.CreateElement("hero")) as XmlElement;
				HeroData.SetHeroProps(heroEl, heroCodeList[i]);
			}
			
			var sb = new StringBuilder(doc.OuterXml);
			return HtCore.CalcDispatchRequireTime(sb);
		}
		
		return -1;
	}

	public static double calcHeroFinalTTC(Dictionary<string, double> hero)
	{
		// Effective speed is base plus item plus bonus, e.g. 10 + 3 + 2 = 15. Only that total and
		// ttc_item go to the shared formula, together with class and arm type.
		double _spd = hero["spd"] + hero["spd_item"] + hero["spd_bonus"];
		
		return CSShare.CSDispatch.calcHeroFinalTTC(hero["class"], hero["arm_type"], _spd, hero["ttc_item"]);		
	}

	public static double calcHeroFinalHP(Dictionary<string, double> hero)
	{
		// Vitality is summed the same way; HP depends on level, arm type, total vitality and
		// hp_max_item.
		double _vit = hero["vit"] + hero["vit_item"] + hero["vit_bonus"];
		
		return CSShare.CSDispatch.calcHeroFinalHP(hero["level"], hero["arm_type"], _vit, hero["hp_max_item"]);
	}

	public static double calcHeroPhysicalDamage(Dictionary<string, double> hero, Dictionary<string, double> monster)
	{
		double _level = hero["level"];
		double _class = hero["class"];
		double _arm = hero["arm_type"];
		double _str = hero["str"] + hero["str_item"] + hero["str_bonus"];
		double _spd = hero["spd"] + hero["spd_item"] + hero["spd_bonus"];
		double _spr = hero["spr"] + hero["spr_item"] + hero["spr_bonus"];
		double _int = hero["int"] + hero["int_item"] + hero["int_bonus"];
		double _phy_atk_item = hero["phy_atk_item"];
		double _spr_atk_item = hero["spr_atk_item"];
		double _mag_atk_item = hero["mag_atk_item"];
		double _ttc_item = hero["ttc_item"];
		double _phy_def = monster["phy_def"];
		double _spr_def = monster["spr_def"];
		double _mag_def = monster["mag_def"];
		
		// The shared attack formula takes all four summed attributes along with level, class and
		// arm type. Only phy_atk_item is used here, and only the monster's phy_def enters the
		// damage step.
		double _phyAtk = CSShare.CSDispatch.calcHeroFinalPhysicalAttack(_level, _class, _arm, _str, _spd, _spr, _int, _phy_atk_item);		
		return CSShare.CSDispatch.calcHeroPhysicalDamage(_phyAtk, _phy_def);
	}

	public static double calcHeroSpiritDamage(Dictionary<string, double> hero, Dictionary<string, double> monster)
	{
		double _level = hero["level"];
		double _class = hero["class"];
		double _arm = hero["arm_type"];
		double _str = hero["str"] + hero["str_item"] + hero["str_bonus"];
		double _spd = hero["spd"] + hero["spd_item"] + hero["spd_bonus"];
		double _spr = hero["spr"] + hero["spr_item"] + hero["spr_bonus"];
		double _int = hero["int"] + hero["int_item"] + hero["int_bonus"];
		double _phy_atk_item = hero["phy_atk_item"];
		double _spr_atk_item = hero["spr_atk_item"];
		double _mag_atk_item = hero["mag_atk_item"];
		double _ttc_item = hero["ttc_item"];
		double _phy_def = monster["phy_def"];
		double _spr_def = monster["spr_def"];
		double _mag_def = monster["mag_def"];
		
		// Same inputs as the physical path, except spr_atk_item replaces the physical item attack
		// and the monster's spr_def is the opposing stat.
		double _sprAtk = CSShare.CSDispatch.calcHeroFinalSpiritAttack(_level, _class, _arm, _str, _spd, _spr, _int, _spr_atk_item);
		return CSShare.CSDispatch.calcHeroSpiritDamage(_sprAtk, _spr_def);
	}

	public static double calcHeroFinalMagicAttack(Dictionary<string, double> hero)
	{
		double _level = hero["level"];
		double _class = hero["class"];
		double _arm = hero["arm_type"];
		double _str = hero["str"] + hero["str_item"] + hero["str_bonus"];
		double _spd = hero["spd"] + hero["spd_item"] + hero["spd_bonus"];
		double _spr = hero["spr"] + hero["spr_item"] + hero["spr_bonus"];
		double _int = hero["int"] + hero["int_item"] + hero["int_bonus"];
		double _phy_atk_item = hero["phy_atk_item"];
		double _spr_atk_item = hero["spr_atk_item"];
		double _mag_atk_item = hero["mag_atk_item"];
		double _ttc_item = hero["ttc_item"];
		
		// Magic attack uses only level, total intelligence and mag_atk_item.
		return CSShare.CSDispatch.calcHeroFinalMagicAttack(_level, _int, _mag_atk_item);
	}

	public static double calcHeroMagicDamage(Dictionary<string, double> hero, Dictionary<string, double> monster)
	{
		double _phy_def = monster["phy_def"];
		double _spr_def = monster["spr_def"];
		double _mag_def = monster["mag_def"];
		// Reuses calcHeroFinalMagicAttack, so the hero dictionary must also carry every key that
		// method reads.
		double _magAtk = calcHeroFinalMagicAttack(hero);
		
		return CSShare.CSDispatch.calcHeroMagicDamage(_magAtk, _mag_def);
	}

	public static double calcMonsterPhysicalDamage(Dictionary<string, double> hero, Dictionary<string, double> monster)
	{
		double _level = hero["level"];
		double _class = hero["class"];
		double _arm = hero["arm_type"];
		double _str = hero["str"] + hero["str_item"] + hero["str_bonus"];
		double _spr = hero["spr"] + hero["spr_item"] + hero["spr_bonus"];
		double _int = hero["int"] + hero["int_item"] + hero["int_bonus"];
		double _phy_def_item = hero["phy_def_item"];
		double _spr_def_item = hero["spr_def_item"];
		double _mag_def_item = hero["mag_def_item"];
		double _class02 = monster["class"];
		double _phy_atk = monster["phy_atk"];
		double _spr_atk = monster["spr_atk"];
		double _mag_atk = monster["mag_atk"];
		
		// The monster-side methods compute the hero's final defense of the matching type and pit
		// it against the monster's attack of that type. Physical defense uses level, arm type,
		// total strength and phy_def_item.
		double _phyDef = CSShare.CSDispatch.calcHeroFinalPhysicalDefense(_level, _arm, _str, _phy_def_item);
		return CSShare.CSDispatch.calcMonsterPhysicalDamage(_phy_atk, _phyDef);
	}

	public static double calcMonsterSpiritDamage(Dictionary<string, double> hero, Dictionary<string, double> monster)
	{
		double _level = hero["level"];
		double _class = hero["class"];
		double _arm = hero["arm_type"];
		double _str = hero["str"] + hero["str_item"] + hero["str_bonus"];
		double _spr = hero["spr"] + hero["spr_item"] + hero["spr_bonus"];
		double _int = hero["int"] + hero["int_item"] + hero["int_bonus"];
		double _phy_def_item = hero["phy_def_item"];
		double _spr_def_item = hero["spr_def_item"];
		double _mag_def_item = hero["mag_def_item"];
		double _class02 = monster["class"];
		double _phy_atk = monster["phy_atk"];
		double _spr_atk = monster["spr_atk"];
		double _mag_atk = monster["mag_atk"];
		
		// Spirit defense comes from total spirit and spr_def_item instead of strength.
		double _sprDef = CSShare.CSDispatch.calcHeroFinalSpiritDefense(_level, _arm, _spr, _spr_def_item);
		return CSShare.CSDispatch.calcMonsterSpiritDamage(_spr_atk, _sprDef);
	}

	public static double calcMonsterMagicDamage(Dictionary<string, double> hero, Dictionary<string, double> monster)
	{
		double _level = hero["level"];
		double _class = hero["class"];
		double _arm = hero["arm_type"];
		double _str = hero["str"] + hero["str_item"] + hero["str_bonus"];
		double _spr = hero["spr"] + hero["spr_item"] + hero["spr_bonus"];
		double _int = hero["int"] + hero["int_item"] + hero["int_bonus"];
		double _phy_def_item = hero["phy_def_item"];
		double _spr_def_item = hero["spr_def_item"];
		double _mag_def_item = hero["mag_def_item"];
		double _class02 = monster["class"];
		double _phy_atk = monster["phy_atk"];
		double _spr_atk = monster["spr_atk"];
		double _mag_atk = monster["mag_atk"];
		
		// Magic defense takes class in place of arm type, plus total intelligence and
		// mag_def_item.
		double _magDef = CSShare.CSDispatch.calcHeroFinalMagicDefense(_level, _class, _int, _mag_def_item);
		return CSShare.CSDispatch.calcMonsterMagicDamage(_mag_atk, _magDef);
	}
}
