/*
 * Computes hero stats and combat rolls for a Unity game. GetHtCoreFinalStat gathers a hero's table
 * base stats, cherry bonuses and per-item attribute slots with polish entries into a
 * HeroFinalStatStruct. EvalHeroFinalStats then turns that struct into stat strings keyed by
 * ItemUtil.Atrb. It uses GetItemAttValue to sum item attributes, GetRAppliedValue to apply
 * percentage bonuses and the eval_* curves for derived stats. A separate set of public formulas
 * (FinalPhysicalAtt, PhysicalMeleeAtt, HpMax, TTC and others) works from plain ints. The Is* and
 * *Damage methods roll with UnityEngine.Random, so their results vary from call to call.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using UnityEngine;

public class Formula
{
	/// <summary>
	/// Class codes, matched against hero._classType and the table "class" column; several methods
	/// below compare the same codes as the literals 1 to 4.
	/// </summary>
	private const int CLASS_KNIGHT		= 1;
	private const int CLASS_ARCHER		= 2;
	private const int CLASS_MAGICIAN	= 3;
	private const int CLASS_SUPPORTER	= 4;
	
	/// <summary>
	/// Attribute codes that an item slot type or a Polish.Type must equal for GetItemAttValue to
	/// add its value. Codes ending in _r hold whole percentages, which EvalHeroFinalStats applies
	/// through GetRAppliedValue after the flat sums. The numbers are compared directly with table
	/// data, so renumbering one changes which item values count.
	/// </summary>
	public enum ItemAttCode
	{
		phy_atk				= 1,	// 물리 공격력
		mag_atk				= 2,	// 마법 공격력
		spr_atk				= 3,	// 정신 공격력
		phy_def				= 4,	// 물리 방어력
		mag_def				= 5,	// 마법 방어력
		spr_def				= 6,	// 정신 방어력
		hp_max				= 7,	// HP 최대치
		
		str					= 8,	// 힘
		spd					= 9,	// 민첩
		spr					= 10,	// 기력
		intelligence		= 11,	// 지력
		vit					= 12,	// 체력
		
		rmp					= 13,	// 격앙도 수급
		crt					= 14,	// 치명타율
		evd					= 15,	// 회피율
		cnt					= 16,	// 반격률
		
		action_speed		= 17,	// 행동속도
		normal_hit			= 18,	// 일반 공격 히트 수
		skill_hit			= 19,	// 특기 공격 히트 수
		
		crt_dmg_add			= 20,	// 크리티컬 데미지 추가(%)
		cnt_dmg_add			= 21,	// 반격 데미지 추가(%)
		
		state_recovery		= 22,	// 모든 상태이상 회복시간 단축(%)
		
		dmg_reflection		= 23,	// 반사 데미지
		
		phy_ignorant		= 24,	// 물리 방어력 무시(%)
		mag_ignorant		= 25,	// 마법 방어력 무시(%)
		spr_ignorant		= 26,	// 정신 방어력 무시(%)
		
		sp_recovery			= 27,	// sp 회복량
		mp_recovery			= 28,	// mp 회복량
		hp_recovery			= 29,	// hp 회복량
		
		sp_gain_add			= 30,	// 획득 sp(%)
		mp_gain_add			= 31,	// 획득 mp(%)
		
		normal_suck			= 32,	// 일반 공격 흡혈(%)
		skill_suck			= 33,	// 특기 공격 흡혈(%)
		
		sp_max_add			= 34,	// sp 최대치
		mp_max_add			= 35,	// mp 최대치
		
		phy_atk_r			= 36,	// 물리 공격력(%)
		mag_atk_r			= 37,	// 마법 공격력(%)
		spr_atk_r			= 38,	// 정신 공격력(%)
		phy_def_r			= 39,	// 물리 방어력(%)
		mag_def_r			= 40,	// 마법 방어력(%)
		spr_def_r			= 41,	// 정신 방어력(%)
		hp_max_r			= 42,	// hp 최대치(%)
		
		str_r				= 43,	// 힘(%)
		spd_r				= 44,	// 민첩(%)
		spr_r				= 45,	// 기력(%)
		intelligence_r		= 46,	// 지력(%)
		vit_r				= 47,	// 체력(%)
	}
	
	/// <summary>
	/// Inputs for EvalHeroFinalStats: base stats, cherry bonuses and one entry per item. A default
	/// instance has a null _itemList, so Clear must run before any item is added.
	/// </summary>
	public struct HeroFinalStatStruct
	{
		public int _heroid;
		
		public int _herocode;
		public int _level;
		public int _sp;
		
		public int _class;
		public int _arm_type;
		
		public int _str;
		public int _spd;
		public int _spr;
		public int _int;
		public int _vit;
		
		public int _cherry_str;
		public int _cherry_spd;
		public int _cherry_spr;
		public int _cherry_int;
		public int _cherry_vit;
		
		public List<HeroFinalStatItemStruct> _itemList;
		
		public void Clear()
		{
			_str = 0;
			_spd = 0;
			_spr = 0;
			_int = 0;
			_vit = 0;
			
			_cherry_str = 0;
			_cherry_spd = 0;
			_cherry_spr = 0;
			_cherry_int = 0;
			_cherry_vit = 0;
			
        	// Replaces the list rather than emptying it, so an earlier copy of the struct keeps
        	// its own items.
        	_itemList = new List<HeroFinalStatItemStruct>();
		}

	};
	
	/// <summary>
	/// One item's five attribute slots, each an ItemAttCode number plus a value, and the item's
	/// polish entries.
	/// </summary>
	public struct HeroFinalStatItemStruct
	{
		public int	_itemcode;
		public int	_level;
		public int _m_type; //무기
		public int _m_value;
		public int _sb1_type; //방어구 방어력
		public int _sb1_value;
		public int _sb2_type; //방어구 특성
		public int _sb2_value;
		public int _sp1_type; // 장신구 
		public int _sp1_value;
		public int _sp2_type;
		public int _sp2_value;
        public List<Polish> _polishList;     //폴리쉬
		public void Clear()
		{
			// -1 matches no ItemAttCode (they run from 1 to 47), so a slot left unset adds nothing
			// in GetItemAttValue.
			_m_type = -1;
			_m_value = 0;
			_sb1_type = -1;
			_sb1_value = 0;
			_sb2_type = -1;
			_sb2_value = 0;
			_sp1_type = -1;
			_sp1_value = 0;
			_sp2_type = -1;
			_sp2_value = 0;
            _polishList = new List<Polish>();
        }
	};
	
	static int DEFAULT_HERO_SP_MAX = 150;
	static int DEFAULT_HERO_MP_MAX = 100;
	
	// 영웅의 최종 스탯을 계산한다.
	public static Dictionary<ItemUtil.Atrb, string> GetHtCoreFinalStat
        ( HeroData.Hero hero
        , List<ItemData.Item> _itemList = null
        , bool applyCherry = true
        , bool applyItem = true
        , bool applyHero = true
        )
	{
		// The flags pick which sources count. applyHero off leaves the five base stats 0,
		// applyItem off leaves the item list empty, and applyCherry off leaves the cherry bonuses
		// 0. Class and arm type are read regardless, because the eval_* curves and the final 물공
		// choice branch on them. Every table value passes through Convert.ToInt32, which turns a
		// null string into 0 and throws FormatException on non-numeric text.
		HeroFinalStatStruct heroFinalStatData = new HeroFinalStatStruct();
		//우선 빈 구조체의 맴버를 디폴트로 초기화 하고 시작한다
		heroFinalStatData.Clear();
		
		heroFinalStatData._heroid = (int)hero._id;
		
		heroFinalStatData._level = hero._level;
		heroFinalStatData._sp = hero._sp;
		
		string heroCode = hero._code.ToString();
		
		heroFinalStatData._class =
			System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "class"));
		heroFinalStatData._arm_type =
			System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "arm_type"));
		
		if( applyHero )
		{
			heroFinalStatData._str =
				System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "str"));
			heroFinalStatData._spd =
				System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "spd"));
			heroFinalStatData._spr =
				System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "spr"));
			heroFinalStatData._int =
				System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "int"));
			heroFinalStatData._vit =
				System.Convert.ToInt32(TableData.GetStr("db_hero", heroCode, "vit"));
		}
		
		if( applyItem )
		{
			// 장착 장비 아이템 리스트를 추가한다.
			List<ItemData.Item> itemResult = new List<ItemData.Item>();
            // A null argument means the hero's equipped items from GameData. A supplied list, even
            // an empty one, replaces the equipped set.
            if(_itemList == null)
            {
                itemResult = GameData.GetEqItemList(hero._id);
            }
            else
            {
                itemResult = _itemList;
            }

            foreach(ItemData.Item it in itemResult)
            {
                HeroFinalStatItemStruct itemStruct = new HeroFinalStatItemStruct();
                itemStruct.Clear();

                // Upgrade values are looked up by a key built from code and level, while slot
                // types come from the base row keyed by code alone. The same item at two levels
                // therefore shares its types but not its values.
                string itemLvKey = TableData.MakeKey(it._code.ToString(), it._level.ToString(), null);
                
                itemStruct._itemcode = (int)it._code;
                itemStruct._level = it._level;

                //메인
                itemStruct._m_type = System.Convert.ToInt32(ItemUtil.GetStrValue(it._code.ToString(), ItemUtil.DbAtrbBase.mType));
                itemStruct._m_value = System.Convert.ToInt32(ItemUtil.GetStrValue(itemLvKey, ItemUtil.DbAtrbUpgrade.main));

                //방어구 방어력
                itemStruct._sb1_type = System.Convert.ToInt32(ItemUtil.GetStrValue(it._code.ToString(), ItemUtil.DbAtrbBase.sb1Type));
                itemStruct._sb1_value = System.Convert.ToInt32(ItemUtil.GetStrValue(itemLvKey, ItemUtil.DbAtrbUpgrade.sb1));

                //방어구 특성
                itemStruct._sb2_type = System.Convert.ToInt32(ItemUtil.GetStrValue(it._code.ToString(), ItemUtil.DbAtrbBase.sb2Type));
                itemStruct._sb2_value = System.Convert.ToInt32(ItemUtil.GetStrValue(itemLvKey, ItemUtil.DbAtrbUpgrade.sb2));

                //장신구
                itemStruct._sp1_type = System.Convert.ToInt32(ItemUtil.GetStrValue(it._code.ToString(), ItemUtil.DbAtrbBase.sp1Type));
                itemStruct._sp1_value = System.Convert.ToInt32(ItemUtil.GetStrValue(itemLvKey, ItemUtil.DbAtrbUpgrade.sp1));
                
                itemStruct._sp2_type = System.Convert.ToInt32(ItemUtil.GetStrValue(it._code.ToString(), ItemUtil.DbAtrbBase.sp2Type));
                itemStruct._sp2_value = System.Convert.ToInt32(ItemUtil.GetStrValue(itemLvKey, ItemUtil.DbAtrbUpgrade.sp2));
                
                // Polish entries are added one by one to the struct's own new list. The clearing
                // at the end of this method therefore empties that list, not the one GetPolish
                // returned.
                List<Polish>    polishs = it.GetPolish();
                if(polishs != null)
                {
                    for (int i = 0; i < polishs.Count; i ++)
                    {
                        itemStruct._polishList.Add(polishs[i]);
                    }
                }

                heroFinalStatData._itemList.Add(itemStruct);
            }
		}
		
		if( applyCherry )
		{
			heroFinalStatData._cherry_str = hero._cherryBonusStr;
			heroFinalStatData._cherry_spd = hero._cherryBonusSpd;
			heroFinalStatData._cherry_spr = hero._cherryBonusSpr;
			heroFinalStatData._cherry_int = hero._cherryBonusInt;
			heroFinalStatData._cherry_vit = hero._cherryBonusVit;
		}
		
		Dictionary<ItemUtil.Atrb, string> result_dic = new Dictionary<ItemUtil.Atrb, string>();
        
		// The struct is copied into the call, but _itemList is a reference, so the evaluation
		// reads the item entries built above. The dictionary must be new, because
		// EvalHeroFinalStats uses Add, which throws on a key already present.
		EvalHeroFinalStats(heroFinalStatData, result_dic);
		
        // The results are already strings in result_dic, so emptying the working lists here drops
        // nothing the caller receives.
        for (int i = 0; i < heroFinalStatData._itemList.Count; i++ )
        {
            heroFinalStatData._itemList[i]._polishList.Clear();
        }
		heroFinalStatData._itemList.Clear();
		
		return result_dic;
	}
	
	/// <summary>
	/// Looks up the hero by code through GameData._heroData and computes with the overload below.
	/// </summary>
	public static int FinalPhysicalAtt(uint heroCode)
	{
		HeroData.Hero hero = GameData._heroData.GetHeroDataFromCode(heroCode);
		
		return FinalPhysicalAtt(hero);
	}
	
	/// <summary>
	/// Each stat is the table base stat plus the cherry and item bonuses, as DbtUtil sums them
	/// for CSShare.
	/// </summary>
	public static int FinalPhysicalAtt( HeroData.Hero hero )
	{
		// Unlike EvalHeroFinalStats, this path uses the PhysicalMeleeAtt and PhysicalRangedAtt
		// curves and no percentage bonuses. Its value need not match the 물공 entry from
		// GetHtCoreFinalStat.
		int		lv			= hero._level;
		int		jobType		= hero._classType;
		int		armType		= hero._armType;
		
		int		str			= ( hero.GetBaseStat( ItemUtil.Atrb.힘 ) +
		                        	hero._cherryBonusStr +
		                        	hero.GetItemBonus( ItemUtil.Atrb.힘 ) );	// 힘 값
		int		spd			= ( hero.GetBaseStat( ItemUtil.Atrb.민 ) +	
		                        	hero._cherryBonusSpd +
		                        	hero.GetItemBonus( ItemUtil.Atrb.민 ) );	// 민 값
		int		spr			= ( hero.GetBaseStat( ItemUtil.Atrb.기 ) +
		                        	hero._cherryBonusSpr +
		                        	hero.GetItemBonus( ItemUtil.Atrb.기 ) );	// 기 값
		int		intg		= ( hero.GetBaseStat( ItemUtil.Atrb.지 ) +
		                        	hero._cherryBonusInt +
		                        	hero.GetItemBonus( ItemUtil.Atrb.지 ) );	// 지 값
		int		vit			= ( hero.GetBaseStat( ItemUtil.Atrb.체 ) +
		                        	hero._cherryBonusVit +
		                        	hero.GetItemBonus( ItemUtil.Atrb.체 ) );	// 체 값
		
		int		itemPhyAtt	= hero.GetItemBonus( ItemUtil.Atrb.물공 );	// 아이템 물공

		int		finalAtt;
		
		if( jobType == CLASS_KNIGHT )
		{
			finalAtt	= PhysicalMeleeAtt(jobType, lv, armType, str, spr);	// 근접 물공
		}
		else if( jobType == CLASS_ARCHER )
		{
			finalAtt	= PhysicalRangedAtt(jobType, lv, spd);				// 원거리 물공
		}
		else
		{
			finalAtt	= 0;			// 매지션, 서포터는 계산X
		}
		
		// Added for every class, so for a magician or supporter the result is only the item bonus.
		finalAtt		+= itemPhyAtt;	// 아이템 보너스 물공을 추가한다.
		
		return finalAtt;
	}
	
	public static int PhysicalMeleeAtt(int job, int lv, int arm, int str, int spr)
	{
		//Knight : Hybrid-근접
		float	att = 0f;

		// Arm 3 blends 60% str and 40% spr in float math. For example, str 100, spr 50 and lv 10
		// give att 80, then 1350*10/240 + 15 = 71. Other arms use str alone in integer math, which
		// truncates before the +10: str 100 and lv 3 give 4950/220 = 22, plus 10 = 32.
		if(arm == 3)
		{
			//랑
			att = str*0.6f + spr*0.4f;	
			att = ((15f*att+150f)*lv / (320f-att) + 15f);
		}
		else
		{
			att = ((15*str+150)*lv/(320-str) + 10);
		}
		
		return (int)att;
	}
		
	public static int PhysicalRangedAtt(int job, int lv, int spd)
	{
		//Archer : Hybrid-원거리
		float	att = (15*spd+150)*lv / (320-spd + 10)* 1.13f;
		
		return (int)att;
	}

	public static int PhysicalDef(int job, int arm, int lv, int str)
	{
		//Knight공통
		//갑옷1.2배
		float	def = 0f;

		// Only a knight with arm 1 gets the 1.2 factor, and it scales only the flat 20 term. For
		// example, str 100 and lv 10 give 16500/220 = 75 plus 24 = 99.
		if(job == CLASS_KNIGHT && arm == 1)
		{
			def = 1.2f;
		}
		else
		{
			def = 1f;
		}

		def = ((15*str+150)*lv / (320-str) + 20f*def);
		
		return (int)def;
	}
		
	public static int MagicalAtt(int job, int lv, int intg)
	{
		
		// The stat term is integer arithmetic before the float. For example, intg 100 and lv 10
		// give 16500/220 = 75 plus 20 = 95.
		float	att = ((15*intg+150)*lv / (320-intg) + 20);
		
		return (int)att;
	}
	
	public static int MagicalDef(int job, int lv, int intg)
	{
		float	def = 0f;
		
		if(job==3)
		{
			def = 1.2f;
		}
		else
		{
			def = 1f;
		}
		
		return (int)def;
	}
	
	public static int SpiritAtt(int job, int lv, int arm,  int str, int spd, int spr, int intg)
	{
		float	att = 0f;
		
		// Reuses the class's own attack curve (1 melee, 2 ranged, 3 magical), then scales it by
		// 2.5% per spr point. Any other job leaves att at 0, so the result is 0. For example, a
		// base of 80 with spr 50 gives 80*50*0.025 = 100.
		if(job==1)
		{
			att = PhysicalMeleeAtt(job, lv, arm, str, spr);
		}
		else if(job ==2)
		{
			att = PhysicalRangedAtt(job, lv, spd);
		}
		else if(job ==3)
		{
			att = MagicalAtt(job, lv, intg);
		}
		
		att = att*spr*0.025f;
		
		return (int)att;
	}

	public static int SpiritDef(int job, int lv, int arm, int spr)
	{
		float	def = 0f;
		
		if(job==1 && arm == 3)//Knight+랑에만 갑옷 1.2배
		{
			def = 1.2f;
		}
		else
		{
			def = 1f;
		}
		
		// Float math throughout. For example, spr 100 and lv 10 give 24000/220 + 10 = 119.09; the
		// knight-and-arm-3 factor of 1.2 makes 142.9, returned as 142.
		def = ( (spr*22.5f+150f)*lv/(320-spr) + 10f )*def;
		
		return (int)def;
	}
	
	public static int HpMax(int job, int lv, int arm, int vit)
	{
		//넥사계열 팔라딘:Support견적기준
		float	hp = 1f;
		
		//검이 아닌 경우 갑옷에 의한 체력 보너스
		if(arm == 1)
		{
			//갑
			hp = 1.2f;
		}
		else if(arm==2)
		{
			//검
			hp = 0.9f;
		}
		else if(arm==3)
		{
			//랑
			hp = 1.1f;
		}
		
		// The arm factor is 1.2 for arm 1, 0.9 for arm 2, 1.1 for arm 3 and 1 otherwise. For
		// example, vit 100, lv 10 and arm 1 give 24750/220 = 112.5, plus 30 = 142.5, times 1.2 =
		// 171.
		hp = ((lv*(22.5f*vit + 225f) / (320-vit)) + 30f)*hp;
		
		return (int)hp;
	}

	public static int TTC(int job, int lv, int arm, int spd)
	{
		float	ttc = 0f;

		// Magicians (3) and supporters (4) use a fixed factor, and other jobs pick one by arm. An
		// arm missing from the switch keeps the factor 0, so the result is 320. For example, spd
		// 100 gives 320 - 100 = 220 with arm 2 and 320 - 80 = 240 with arm 1.
		if(job==3)
		{
			ttc = 0.7f;
		}
		else if(job ==4)
		{
			ttc = 0.8f;
		}
		else
		{
			switch(arm)
			{
				case 1:
					ttc = 0.8f;		
					break;
				case 2:
					ttc = 1f;		
					break;
				case 3:
					ttc = 0.9f;		
					break;
				case 5:
					ttc = 1.1f;		
					break;
				case 6:
					ttc = 0.7f;		
					break;
			}
		}
		
		ttc = 320-(int)(spd*ttc);

		return (int)ttc;
	}
	
	public static bool IsCritical(int crt, int luck)
	{
		// luck/100 is integer division, so luck 0 to 99 leaves crt as it is and luck 100 to 199
		// doubles it. Random.Range(0,100) with ints yields 0 to 99, so crt 30 succeeds on 30 of
		// 100 values and crt 100 or more always succeeds.
		crt *= (1+luck/100);
		
		if(UnityEngine.Random.Range(0,100) < crt)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Same luck scaling and roll as IsCritical, applied to rmp.
	/// </summary>
	public static bool IsRampage(int rmp, int luck)
	{
		rmp *= (1+luck/100);
		
		if(UnityEngine.Random.Range(0,100) < rmp)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Same luck scaling and roll as IsCritical, applied to cnt.
	/// </summary>
	public static bool IsCounterAtt(int cnt, int luck)
	{
		cnt *= (1+luck/100);
		
		if(UnityEngine.Random.Range(0,100) < cnt)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool IsEvasion(float evs, int luck,int dis=1)
	{
		evs *= (1+luck/100);
		
		// Distances 2 to 5 multiply the chance by 1.2, 1.4, 1.8 and 2; distance 1 or any other
		// value leaves it unchanged. For example, evs 20 at distance 4 becomes 36 and succeeds on
		// rolls 0 to 35.
		switch(dis)
		{
			case 2:
				evs *= 1.2f;
				break;
			case 3:
				evs *= 1.4f;
				break;
			case 4:
				evs *= 1.8f;
				break;
			case 5:
				evs *= 2f;
				break;
		}
		
		if(UnityEngine.Random.Range(0,100) < evs)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public static int PhysicalDamage(int attacker_arm, int attacker_phyAtt, int target_phyDef)
	{
		//땅력에 의한 격차를 위한 처리
		int	ratio_min;
		int	ratio_max;
		
		// The arm code picks the random spread: arms 1, 4, 7 and 9 narrow, 2 and 5 medium, 3, 6
		// and 8 wide. Any other code calls Util.Assert(false) and uses the narrow spread.
		switch(attacker_arm)
		{
			case 1:
			case 4:
			case 7:
			case 9:
				ratio_min = 95;
				ratio_max = 105;
				break;
			case 2:
			case 5:
				ratio_min = 93;
				ratio_max = 107;
				break;
			case 3:
			case 6:
			case 8:
				ratio_min = 90;
				ratio_max = 110;
				break;
			default:
				ratio_min = 95;
				ratio_max = 105;
				Util.Assert(false);
				break;
		}
		
		// Defense gives a diminishing reduction, 1 - 0.026d/(5 + 0.026d). Def 0 keeps the full
		// attack, and def 500 keeps 5/18, about 27.8%, so attack 1000 becomes about 277.8.
		float dmg = (1 - 0.026f*target_phyDef/(5+0.026f*target_phyDef)) * attacker_phyAtt;
		
		// Random.Range with ints returns min to max-1, for example 95 to 104, used as a percentage
		// of dmg.
		dmg = UnityEngine.Random.Range(ratio_min,ratio_max) / 100f * dmg;
		
		return (int)dmg;
	}
	
	public static int MagicalDamage(int attacker_arm, int attacker_mgcAtt, int target_mgcDef, int skill1, int skill2)					//skill1은 기본데미지 skill2는 지력 배율
	{
		int	ratio_min;
		int	ratio_max;
		
		switch(attacker_arm)
		{
			case 1:
			case 4:
			case 7:
			case 9:
				ratio_min = 95;
				ratio_max = 105;
				break;
			case 2:
			case 5:
				ratio_min = 93;
				ratio_max = 107;
				break;
			case 3:
			case 6:
			case 8:
				ratio_min = 90;
				ratio_max = 110;
				break;
			default:
				ratio_min = 95;
				ratio_max = 105;
				Util.Assert(false);
				break;
		}

		float	dmg;		
		// skill1 is a flat amount and skill2 an integer multiplier on attack; both are reduced by
		// the same defense curve as in PhysicalDamage. For example, skill1 50, attack 200, skill2
		// 2 and def 0 give 450 before the roll.
		dmg 	= (1 - 0.026f*target_mgcDef/(5+0.026f*target_mgcDef))*(skill1 + attacker_mgcAtt*skill2);
		dmg		= (int)(UnityEngine.Random.Range(ratio_min,ratio_max)/100f*dmg);
		
		return (int)dmg;
	}
	
	public static int MagicalSupport(int attacker_arm, int attacker_mgcAtt, int skill1, int skill2)					//skill1은 기본데미지 skill2는 지력 배율
	{
		int	ratio_min;
		int	ratio_max;
		
		switch(attacker_arm)
		{
			case 1:
			case 4:
			case 7:
			case 9:
				ratio_min = 95;
				ratio_max = 105;
				break;
			case 2:
			case 5:
				ratio_min = 93;
				ratio_max = 107;
				break;
			case 3:
			case 6:
			case 8:
				ratio_min = 90;
				ratio_max = 110;
				break;
			default:
				ratio_min = 95;
				ratio_max = 105;
				Util.Assert(false);
				break;
		}
		
		float dmg;		
		// There is no defense term here: skill1 + skill2*attack, for example 50 + 2*200 = 450, is
		// scaled only by the roll.
		dmg 	= skill1 + skill2*attacker_mgcAtt;
		dmg		= (int)(UnityEngine.Random.Range(ratio_min,ratio_max)/100f*dmg);
		
		return (int)dmg;
	}
	
	public static int SpiritDamage(int attacker_arm, int attacker_sprAtt, int target_sprDef, int skill1, int skill2)					//skill1은 기본데미지 skill2는 지력 배율
	{
		int	ratio_min;
		int	ratio_max;
		
		switch(attacker_arm)
		{
		case 1:
		case 4:
		case 7:
		case 9:
			ratio_min = 95;
			ratio_max = 105;
			break;
		case 2:
		case 5:
			ratio_min = 93;
			ratio_max = 107;
			break;
		case 3:
		case 6:
		case 8:
			ratio_min = 90;
			ratio_max = 110;
			break;
		default:
			ratio_min = 95;
			ratio_max = 105;
			Util.Assert(false);
			break;
		}
		
		float	dmg;		
		// Same shape as MagicalDamage, using spirit attack and spirit defense. The rolled value is
		// truncated only once, at the return.
		dmg 	= (1 - 0.026f*target_sprDef/(5+0.026f*target_sprDef))*(skill1 + attacker_sprAtt*skill2);
		dmg		= (UnityEngine.Random.Range(ratio_min,ratio_max)/100f*dmg);
		
		return (int)dmg;
	}
	
	/// <summary>
	/// Order of steps: primary stats first, then their percentage bonuses, then derived stats from
	/// the adjusted primaries. Each derived stat gets its flat item bonus, then its own percentage,
	/// then a floor.
	/// </summary>
	private static void EvalHeroFinalStats(HeroFinalStatStruct heroFinalStatData, Dictionary<ItemUtil.Atrb, string> out_datadic)
	{
		// (주의)cherry / lvup 등의 영웅 자체의 강화포인트와 item 강화(upgrade) 는 그 성질이 다르다.
        // cherry / lvup 의 경우 Formula를 거치지 않고 바로 영웅에 포인트를 분배 적용시킬 수 있음. 아이템 강화(item upgrade) 는 각 아이템 별 출력이 다른 성질이 있기 때문에 Formula를 거친다.
        
        // 우선 순서
        // item + cherry + lvup -> item 보강(%)
		int 	_str 		= heroFinalStatData._str + 
                            GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.str)	+
							heroFinalStatData._cherry_str;
		
		int 	_spd 		= heroFinalStatData._spd + 
                            GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spd) + 
                            heroFinalStatData._cherry_spd;

		int 	_spr 		= heroFinalStatData._spr + 
                            GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spr) + 
                            heroFinalStatData._cherry_spr;

		int 	_int 		= heroFinalStatData._int + 
                            GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.intelligence) + 
                            heroFinalStatData._cherry_int;

		int 	_vit 		= heroFinalStatData._vit + 
                            GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.vit) + 
                            heroFinalStatData._cherry_vit;

        // Percentages apply after the flat sums. For example, str 200 with str_r 15 becomes 230,
        // and with str_r -10 becomes 180. The derived stats below use these adjusted values, so
        // str_r also raises physical attack and defense.
        _str = GetRAppliedValue(_str, GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.str_r));
        _spd = GetRAppliedValue(_spd, GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spd_r));
        _spr = GetRAppliedValue(_spr, GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spr_r));
        _int = GetRAppliedValue(_int, GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.intelligence_r));
        _vit = GetRAppliedValue(_vit, GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.vit_r));


		// The hp_max_r percentage applies to the curve and the flat bonus together. For example,
		// curve 994, item bonus 106 and hp_max_r 10 give 1100, then 1210.
		int		item_hp_max		= GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.hp_max);
        int     item_hp_max_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.hp_max_r);

		int		hp_max		= (int)eval_hp_max(heroFinalStatData._class, 
                    heroFinalStatData._arm_type, 
                    heroFinalStatData._level, 
                    _vit ) + item_hp_max;
        hp_max = GetRAppliedValue(hp_max, item_hp_max_per);
        // The floor of 1 keeps HP positive even when hp_max_r is -100 or lower.
        hp_max = Mathf.Max(hp_max, 1);
		
		//수치를 보면 ttc와 action_speed가 어쩐지 헷갈리게 되어 있음을 알수 있다
		//그대로 진행
		long	action_speed	= eval_action_speed(heroFinalStatData._class, 
                                        heroFinalStatData._arm_type, 
                                        heroFinalStatData._level, 
                                        _spd ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.action_speed);
		long	ttc			= eval_ttc(action_speed);

		int		physical_attack	= (int)eval_physical_attack(heroFinalStatData._class, 
                                        heroFinalStatData._arm_type, 
                                        heroFinalStatData._level, 
                                        _str, 
                                        _spr ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.phy_atk);
        // The same flat phy_atk bonus and phy_atk_r percentage go into both the melee and the
        // archer long-distance values; only one of them is stored.
        int item_phy_atk_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.phy_atk_r);
        physical_attack = GetRAppliedValue(physical_attack, item_phy_atk_per);
        // Negative flat or percentage bonuses can push an attack or defense value below zero, so
        // each is floored at 0.
        physical_attack = Mathf.Max(physical_attack, 0);

		int		physical_attack_archer_long_dist	= (int)eval_physical_attack_archer_long_dist(heroFinalStatData._class, 
                                        heroFinalStatData._level, 
                                        _spd ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.phy_atk);
        physical_attack_archer_long_dist = GetRAppliedValue(physical_attack_archer_long_dist, item_phy_atk_per);
        physical_attack_archer_long_dist = Mathf.Max(physical_attack_archer_long_dist, 0);

		int		physical_defense	= (int)eval_physical_defense(heroFinalStatData._class, 
                                        heroFinalStatData._arm_type,
                                        heroFinalStatData._level, 
                                        _str ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.phy_def);
        int item_phy_def_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.phy_def_r);
        physical_defense = GetRAppliedValue(physical_defense, item_phy_def_per);
        physical_defense = Mathf.Max(physical_defense, 0);

		int		spirit_attack	= (int)eval_spirit_attack(heroFinalStatData._class, 
                                        heroFinalStatData._arm_type,
                                        heroFinalStatData._level, 
                                        _str, 
                                        _spd, 
                                        _spr, 
                                        _int ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spr_atk);
        int item_spr_atk_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spr_atk_r);
        spirit_attack = GetRAppliedValue(spirit_attack, item_spr_atk_per);
        spirit_attack = Mathf.Max(spirit_attack, 0);


		int		spirit_defense	= (int)eval_spirit_defense(heroFinalStatData._class, 
                                        heroFinalStatData._arm_type,
                                        heroFinalStatData._level,
                                        _spr ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spr_def);
        int item_spr_def_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.spr_def_r);
        spirit_defense = GetRAppliedValue(spirit_defense, item_spr_def_per);
        spirit_defense = Mathf.Max(spirit_defense, 0);

		
		int		magic_attack	= (int)eval_magic_attack(heroFinalStatData._class, 
                                          heroFinalStatData._level,
                                          _int ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.mag_atk);
        int item_mag_atk_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.mag_atk_r);
        magic_attack = GetRAppliedValue(magic_attack, item_mag_atk_per);
        magic_attack = Mathf.Max(magic_attack, 0);

		int		magic_defense	= (int)eval_magic_defense(heroFinalStatData._class, 
                                          heroFinalStatData._level,
                                          _int ) + GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.mag_def);
        int item_mag_def_per = GetItemAttValue(heroFinalStatData._itemList, ItemAttCode.mag_def_r);
        magic_defense = GetRAppliedValue(magic_defense, item_mag_def_per);
        magic_defense = Mathf.Max(magic_defense, 0);

        // Archers (class 2) store the spd-based long-distance value as 물공; every other class
        // stores the str-based value.
        if(heroFinalStatData._class == 2)
        {
            out_datadic.Add(ItemUtil.Atrb.물공, physical_attack_archer_long_dist.ToString());
        }
        else
        {
            out_datadic.Add(ItemUtil.Atrb.물공, physical_attack.ToString());
        }
        out_datadic.Add(ItemUtil.Atrb.힘, _str.ToString());
        out_datadic.Add(ItemUtil.Atrb.민, _spd.ToString());
        out_datadic.Add(ItemUtil.Atrb.기, _spr.ToString());
        out_datadic.Add(ItemUtil.Atrb.지, _int.ToString());
        out_datadic.Add(ItemUtil.Atrb.체, _vit.ToString());
        out_datadic.Add(ItemUtil.Atrb.물방, physical_defense.ToString());
        out_datadic.Add(ItemUtil.Atrb.필공, spirit_attack.ToString());
        out_datadic.Add(ItemUtil.Atrb.필방, spirit_defense.ToString());        
        out_datadic.Add(ItemUtil.Atrb.마공, magic_attack.ToString());
        out_datadic.Add(ItemUtil.Atrb.마방, magic_defense.ToString());        
        out_datadic.Add(ItemUtil.Atrb.생명, hp_max.ToString());
        // action_speed is a long here and is cast to int for the string.
        out_datadic.Add(ItemUtil.Atrb.공속, ((int)action_speed).ToString()); 
	}
    
    static int GetRAppliedValue(int source, int r)
    {
        // r is a whole percentage added to source, and the result is truncated toward zero. For
        // example, source 230 with r 5 gives 241.5, returned as 241; r 0 returns source without
        // float conversion.
        if(r == 0)
        {
            return source;
        }
        float s = source;
        float d = r;
        float result = s + ((d/100f)*s);
        int final = (int)result;
        return final;
    }

    static int GetItemAttValue(List<HeroFinalStatItemStruct> items, ItemAttCode attCode)
    {
        if(items == null)
            return 0;
        // Sums, over every item, each of the five slots whose type equals attCode plus each polish
        // entry with that Type. A slot type of -1 never matches. A null list gives 0, but each
        // item's _polishList must be non-null, which the item struct's Clear ensures.
        int itemAttValue = 0;        
        for(int i = 0; i < items.Count; i ++)
        {
            if(items[i]._m_type == (int)attCode)
                itemAttValue += items[i]._m_value;
            
            if(items[i]._sb1_type == (int)attCode)
                itemAttValue += items[i]._sb1_value;
            
            if(items[i]._sb2_type == (int)attCode)
                itemAttValue += items[i]._sb2_value;
            
            if(items[i]._sp1_type == (int)attCode)
                itemAttValue += items[i]._sp1_value;
            
            if(items[i]._sp2_type == (int)attCode)
                itemAttValue += items[i]._sp2_value;
            
            for(int j = 0; j < items[i]._polishList.Count; j ++)
            {
                if(items[i]._polishList[j].Type == (int)attCode)
                    itemAttValue += items[i]._polishList[j].Value;                
            }
        }
        
        return itemAttValue;
    }
	
	private static long eval_hp_max(long hero_class, long arm_type, long level, long vit)
	{
		double	arm_magnification	= 0.0045;
		//(손실)아머에 따른 체력 보너스 계수는 없다. 다만 스페셜아이템+이펙트요소으로 체력 보너스+10% or -10%은 가능해 보임
		
		double	c	= Mathf.Max(vit - 70, 0);
		// c is vit above 70, so below 70 only the linear terms count. For example, vit 100 and
		// level 10 give 0.0045*900 + 300 + 45 = 349.05, times 2.85 = 994.79, returned as 994.
		long	eval_hp_max	= (long)((arm_magnification * (c * c) + (3*vit) + (4.5d*level)) * 2.85d);
		
		return eval_hp_max;
	}
	
	private static long eval_mp_max(long hero_class, long mp_max_item)
	{
		// Magicians and supporters get DEFAULT_HERO_MP_MAX plus the item amount; other classes get
		// 0.
		if(hero_class == 3 || hero_class == 4)
		{
                return DEFAULT_HERO_MP_MAX + mp_max_item;
        }
		
		return 0l;
	}
		
	private static long eval_action_speed(long hero_class, long arm_type, long level, long spd)
	{
		double	class_magnification	= 0d;
		
		if(hero_class == CLASS_KNIGHT) //knife
		{
			switch(arm_type)
			{
				case 1: // 갑(넥사관점-판금-무기)
					class_magnification = 1d;
					break;
				case 2: //검(넥사관점-검(헤비)-무기)
					class_magnification = 1.02d;
					break;
				case 3: //랑(넥사관점-창-무기)
					class_magnification = 1.01d;
					break;
			}
		}
		else if(hero_class == CLASS_ARCHER) //archer
		{
			switch(arm_type)
			{
				case 4: // 궁(넥사관점-석궁)
					class_magnification = 1.05d;
					break;
				case 5: //포(넥사관점-포)
					class_magnification = 1.05d;
					break;
				case 6: //저격(넥사관점-사총)
					class_magnification = 0.95d;
					break;
			}
		}
		else if(hero_class == CLASS_MAGICIAN) // magicain
		{
			class_magnification = 0.9d;
		}
		else if(hero_class == CLASS_SUPPORTER) // support
		{
			class_magnification = 1d;
		}
		
		// The division is integer, before the class factor, and spd/(50+spd) approaches 1, so the
		// base stays below 1000. For example, spd 50 gives 50000/100 = 500, times 1.02 for knight
		// arm 2 = 510. A class or arm not listed above leaves the factor 0, so the speed is 0.
		long	eval_action_speed	= (long)((1000l*spd)/(50+spd)*class_magnification);
		
		return eval_action_speed;
	}
	
	private static long eval_ttc(long action_speed)
	{
		// Inverse of action speed: for example, 500 gives 5000/500*100 = 1000, and a higher speed
		// gives a smaller value.
		long	eval_ttc	= (long)(5000d / action_speed * 100d);
		
		return eval_ttc;
	}
	
	private static long eval_physical_attack(long hero_class, long arm_type, long level, long str, long spr)
	{
		double	arm_magnification	= 0.0045;
		
		if(hero_class == CLASS_KNIGHT) //knife
		{
			switch(arm_type)
			{
				case 1: // 갑(넥사관점-판금-무기)
					arm_magnification = 0.004d;
					break;
				case 2: //검(넥사관점-검(헤비)-무기)
					arm_magnification = 0.0045d;
					break;
				case 3: //랑(넥사관점-창-무기)
					arm_magnification = 0.004d;
					break;
			}
		}
		else if(hero_class == CLASS_ARCHER) //archer
		{
			arm_magnification = 0.004d;
		}
		else
		{
			arm_magnification = 0.004d;
		}
		
		// Knight arm 2, or a knight arm not listed, keeps 0.0045; every other case uses 0.004. For
		// example, str 100, level 10 and knight arm 2 give 4.05 + 180 + 43 = 227.05, times 2.7 =
		// 613.
		double	c	= Mathf.Max(str - 70, 0);
		long	eval_physical_attack	= (long)((arm_magnification * (c * c) + (1.8d*str) + (4.3d*level)) * 2.7d);
		
		return eval_physical_attack;
	}
	
	private static long eval_physical_attack_archer_long_dist(long hero_class, long level, long spd)
	{
		long	eval_physical_attack_archer_long_dist	= 0;
		
		// Non-archers get 0. For archers it is the physical attack curve with spd in place of str
		// and 0.0044: spd 100 and level 10 give (3.96 + 180 + 43) * 2.7 = 612.79, returned as 612.
		if(hero_class == CLASS_ARCHER)
		{
			double	c	= Mathf.Max(spd - 70, 0);
			eval_physical_attack_archer_long_dist	= (long)((0.0044d * (c * c) + (1.8d*spd) + (4.3*level)) * 2.7d);
		}
		
		return eval_physical_attack_archer_long_dist;
	}
	
	private static long eval_spirit_attack(long hero_class, long arm_type, long level, long str, long spd, long spr, long intelligence)
	{
		double	c	= Mathf.Max(spr - 70, 0);
		
		double	magic_attack_magnification		= 3d;
		
		long	eval_spirit_attack	= 0;
		
		// Only knights and archers get a value, so magicians and supporters start from 0 spirit
		// attack before item bonuses. For example, spr 100 and level 10 give 226.96 * 3 = 680.88,
		// returned as 680.
		if(hero_class == CLASS_KNIGHT || hero_class == CLASS_ARCHER)
		{
			eval_spirit_attack	= (long)((0.0044d * (c * c) + (1.8d*spr) + (4.3d*level)) * magic_attack_magnification);
		}
		
		return eval_spirit_attack;
	}
	
	private static long eval_magic_attack(long hero_class, long level, long intelligence)
	{
		double	c	= Mathf.Max(intelligence - 70, 0);
		
		double	magic_attack_magnification		= 3.2d;
		
		long	eval_magic_attack	= 0;
		
		// Only magicians and supporters get a value. For example, intelligence 100 and level 10
		// give 226.96 * 3.2 = 726.27, returned as 726.
		if(hero_class == CLASS_MAGICIAN || hero_class == CLASS_SUPPORTER)
		{
			eval_magic_attack	= (long)((0.0044d * (c * c) + (1.8d*intelligence) + (4.3d*level)) * magic_attack_magnification);
		}
		
		return eval_magic_attack;
	}
	
	private static long eval_physical_defense(long hero_class, long arm_type, long level, long str)
	{
		double	c	= Mathf.Max(str - 70, 0);
		
		double	physical_defense_magnification	= 3d;
		
		// Every class uses this curve. For example, str 100 and level 10 give 0.0053*900 + 140 +
		// 40 = 184.77, times 3 = 554.
		long	eval_physical_defense	= (long)((0.0053d * (c * c) + (1.4d*str) + (4d*level)) * physical_defense_magnification);
		
		return eval_physical_defense;
	}
	
	private static long eval_spirit_defense(long hero_class, long arm_type, long level, long spr)
	{
		double	c	= Mathf.Max(spr - 70, 0);
		
		double	physical_defense_magnification	= 2.7d;
		
		// Same curve as physical defense, applied to spr with factor 2.7. For example, spr 100 and
		// level 10 give 184.77 * 2.7 = 498.88, returned as 498.
		long	eval_physical_defense	= (long)((0.0053d * (c * c) + (1.4d*spr) + (4d*level)) * physical_defense_magnification);
		
		return eval_physical_defense;
	}
	
	private static long eval_magic_defense(long hero_class, long level, long intelligence)
	{
		double	c	= Mathf.Max(intelligence - 70, 0);
		
		double	magic_defense_magnification	= 2.85d;
		
		long	eval_magic_defense	= 0;
		
		// Same curve, applied to intelligence with factor 2.85. For example, intelligence 100 and
		// level 10 give 184.77 * 2.85 = 526.59, returned as 526.
		eval_magic_defense	= (long)((0.0053d * (c * c) + (1.4d*intelligence) + (4d*level)) * magic_defense_magnification);
		
		return eval_magic_defense;
	}
}
