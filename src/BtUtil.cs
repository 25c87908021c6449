/*
 * Battle helper routines that read and rewrite battle XML and static tables. Two of them work on
 * the battle-start XML: one looks up a hero's skin code by side, code and grid position, and the
 * other deep-copies that XML into a battle_init document enriched with hero and item stats from
 * db_hero, db_itemBase and db_itemUpgrade. Others choose which hero a viewer action is shown as,
 * build state-skill entries from a packed string, and classify target nodes that carry only an
 * iid. Several results are built lazily into static caches on the first call and shared by every
 * later caller.
 */
using System.Collections.Generic;

public class BtUtil
{
	public const int kNearAtkHeroClassType = (int)HeroData.Class.Knight, kLongAtkHeroClassType = (int)HeroData.Class.Archer, kMagicAtkClassType = (int)HeroData.Class.Magician, kSupporterClassType = (int)HeroData.Class.God;
	private static System.Collections.Generic.List<string> _attackEffectStrList = null;

	/// <summary>
	/// Only teams under init_stat/team whose side is "left" or "right", matching side, are
	/// searched; hero_code, x and y are compared as raw strings, so "01" does not match "1".
	/// Returns the first match's skin_code, or 0 both when nothing matches and when the match lacks
	/// skin_code, and only the latter logs an error.
	/// </summary>
	public static int FindBtHeroSkin(System.Xml.XmlNode nodeBattleStartNode, BtHero.Side side, string id, string x, string y)
	{
		string srcTeamSide = string.Empty;
		if (side == BtHero.Side.Left)
		{
			srcTeamSide = "left";
		}
		else
		{
			srcTeamSide = "right";
		}

		System.Xml.XmlNodeList node_team = nodeBattleStartNode.SelectNodes("./init_stat/team");
		for (int index = 0; index < node_team.Count; index++)
		{
			if (node_team[index].Attributes["side"].Value == srcTeamSide)
			{
				System.Xml.XmlNodeList node_hero = node_team[index].SelectNodes("./hero");
				for (int index2 = 0; index2 < node_hero.Count; index2++)
				{
					System.Xml.XmlNode node = node_hero[index2];
					if ((node.Attributes["hero_code"].Value == id) && (node.Attributes["x"].Value == x) && (node.Attributes["y"].Value == y))
					{
						if (node.Attributes["skin_code"] != null)
						{
							return System.Convert.ToInt32(node.Attributes["skin_code"].Value);
						}
						else
						{
							HtLog.LogError("hero skin_code is null.");
							return 0;
						}
					}
				}
			}
		}

		return 0;
	}


	/// <summary>
	/// The battle_init root receives deep copies of every child of the source node, so the
	/// enrichment below edits the copies and leaves the source tree unchanged.
	/// </summary>
	public static System.Xml.XmlDocument MakeBattleInitDoc(System.Xml.XmlNode srcNodeBattleStartNode)
	{
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		System.Xml.XmlElement nodeRoot = (System.Xml.XmlElement)doc.AppendChild(doc.CreateElement("battle_init"));

		// basic info
		foreach (System.Xml.XmlNode copyNode in srcNodeBattleStartNode.ChildNodes)
		{
			nodeRoot.AppendChild(doc.ImportNode(copyNode, true));
		}

		System.Xml.XmlNodeList nodeList_team_hero = nodeRoot.SelectNodes("./init_stat/team/hero");
		foreach (System.Xml.XmlNode node in nodeList_team_hero)
		{
			uint heroIid = System.Convert.ToUInt32(node.Attributes["hero_id"].Value);// db id
			uint heroCode = System.Convert.ToUInt32(node.Attributes["hero_code"].Value);// code

			// Table stats go into a new child element also named hero inside each copied hero,
			// looked up by hero_code and stored as the raw table strings.
			System.Xml.XmlElement newNode = (System.Xml.XmlElement)node.AppendChild(doc.CreateElement("hero"));
			newNode.SetAttribute("sex", TableData.GetStr("db_hero", heroCode.ToString(), "sex"));
			newNode.SetAttribute("class", TableData.GetStr("db_hero", heroCode.ToString(), "class"));
			newNode.SetAttribute("arm_type", TableData.GetStr("db_hero", heroCode.ToString(), "arm_type"));
			newNode.SetAttribute("str", TableData.GetStr("db_hero", heroCode.ToString(), "str"));
			newNode.SetAttribute("spd", TableData.GetStr("db_hero", heroCode.ToString(), "spd"));
			newNode.SetAttribute("spr", TableData.GetStr("db_hero", heroCode.ToString(), "spr"));
			newNode.SetAttribute("int", TableData.GetStr("db_hero", heroCode.ToString(), "int"));
			newNode.SetAttribute("vit", TableData.GetStr("db_hero", heroCode.ToString(), "vit"));
			newNode.SetAttribute("evd", TableData.GetStr("db_hero", heroCode.ToString(), "evd"));
			newNode.SetAttribute("cnt", TableData.GetStr("db_hero", heroCode.ToString(), "cnt"));
			newNode.SetAttribute("crt", TableData.GetStr("db_hero", heroCode.ToString(), "crt"));
			newNode.SetAttribute("rmp", TableData.GetStr("db_hero", heroCode.ToString(), "rmp"));
			newNode.SetAttribute("l_skill", TableData.GetStr("db_hero", heroCode.ToString(), "l_skill"));
			newNode.SetAttribute("u_skill", TableData.GetStr("db_hero", heroCode.ToString(), "u_skill"));
			newNode.SetAttribute("m_skill", TableData.GetStr("db_hero", heroCode.ToString(), "m_skill"));

			// Each item gains its type attributes from db_itemBase by item code alone and its
			// value attributes from db_itemUpgrade by a key built from code and level, so the
			// values follow the item's upgrade level.
			System.Xml.XmlNodeList nodeItemList = node.SelectNodes("./items/item");
			foreach (System.Xml.XmlElement nodeItem in nodeItemList)
			{
				string srcItemCode = nodeItem.Attributes["item_code"].Value;
				string srcItemLevel = nodeItem.Attributes["level"].Value;
				string tableKey = TableData.MakeKey(srcItemCode, srcItemLevel, null);
				nodeItem.SetAttribute("m_type", TableData.GetStr("db_itemBase", srcItemCode, "mType"));
				nodeItem.SetAttribute("m_value", TableData.GetStr("db_itemUpgrade", tableKey, "main"));
				nodeItem.SetAttribute("sb1_type", TableData.GetStr("db_itemBase", srcItemCode, "sb1Type"));
				nodeItem.SetAttribute("sb1_value", TableData.GetStr("db_itemUpgrade", tableKey, "sb1"));
				nodeItem.SetAttribute("sb2_type", TableData.GetStr("db_itemBase", srcItemCode, "sb2Type"));
				nodeItem.SetAttribute("sb2_value", TableData.GetStr("db_itemUpgrade", tableKey, "sb2"));
				nodeItem.SetAttribute("sp1_type", TableData.GetStr("db_itemBase", srcItemCode, "sp1Type"));
				nodeItem.SetAttribute("sp1_value", TableData.GetStr("db_itemUpgrade", tableKey, "sp1"));
				nodeItem.SetAttribute("sp2_type", TableData.GetStr("db_itemBase", srcItemCode, "sp2Type"));
				nodeItem.SetAttribute("sp2_value", TableData.GetStr("db_itemUpgrade", tableKey, "sp2"));
			}
		}

		return doc;
	}


	public struct HeroBasicInfo
	{
		public uint personCode;
		public int classType;
		public int armType;
	}


	/// <summary>
	/// Returns srcHero's own person code, class and arm type unless one of two substitutions finds
	/// another hero, in which case all three values come from that one hero.
	/// </summary>
	public static HeroBasicInfo GetHeroBasicInfo_ForFindViewerActionNode(HeroAction heroActionObj, BtHero srcHero, bool isSpecialAction, uint skillCode)
	{
		//결과 만들기
		BtUtil.HeroBasicInfo result = new HeroBasicInfo();

		// db 입력값중 person code 로 기본값 최초 지정
		result.personCode = Util.GetHeroPersonCode(srcHero._heroCode.ToString());
		result.classType = srcHero._classType;
		result.armType = srcHero._armType;

		// 페르세우스일 경우 반사 대상이 호감50이상인 동료의 스킬에 대한 연출을 보여줄경우 출력시 자신을 때린아이로 정보가 등록되므로 또 교체해주자.
		if (isSpecialAction && result.personCode == 34)
		{
			// Special-action case, only for person code 34: the first hero on srcHero's side whose
			// _skillCode string equals skillCode supplies the values. Example: skillCode 1203
			// matches a same-side hero whose _skillCode is "1203", and the loop stops there.
			System.Collections.Generic.List<BtHero> heroList = Pj1._battlePlayer.GetHeroList();
			for (int i = 0 ; i < heroList.Count; ++i)
			{
				BtHero tempHero = heroList[i];
				if (tempHero.GetSide() == srcHero.GetSide() && tempHero._skillCode == skillCode.ToString())
				{
					result.personCode = Util.GetHeroPersonCode(tempHero._heroCode.ToString());
					result.classType = tempHero._classType;
					result.armType = tempHero._armType;
					break;
				}
			}
		}
		else
		{
			// 페르세우스 가 호감50정도가 되서 페르세우스가 스킬을 쓸 경우 연출시 반사 데이터를 호감50인 아이에게 넘겨주는 패치
			if (heroActionObj._isReflection)
			{
				// Reflection case: the node just before this action must itself be an action
				// element, and its iid attribute names the hero whose values are used; with no
				// hero of that iid the srcHero values remain.
				System.Xml.XmlNode prevActionNode = heroActionObj._actionNode.PreviousSibling;
				Util.Assert(prevActionNode != null && prevActionNode.Name == "action");
				string prevActionUserIid = prevActionNode.Attributes["iid"].Value;

				// 캐릭터 창에서는 조회시에 존재하는 캐릭터도 보기 때문에
				// 교체할 인덱스를 못 구하는 경우가 있다. 그럴때는 스킵하고 페르세우스 그대로 사용.
				System.Collections.Generic.List<BtHero> heroList = Pj1._battlePlayer.GetHeroList();
				for (int i = 0 ; i < heroList.Count; ++i)
				{
					BtHero tempHero = heroList[i];
					if (tempHero._iid == prevActionUserIid)
					{
						result.personCode = Util.GetHeroPersonCode(tempHero._heroCode.ToString());
						result.classType = tempHero._classType;
						result.armType = tempHero._armType;
						break;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Parses '|'-separated "skillIndex:subjectIid" entries, and null or empty input gives an empty
	/// list. Example: "7:3" with heroIid 12 yields one StateSkillId for subject 3, owner 12 and
	/// index 7, whose icon text comes from db_hero when hero 3's code lists 7 in l_skill, u_skill
	/// or m_skill.
	/// </summary>
	public static List<StateSkillId> composeStateSkillIdList(int heroIid, string stateSkillsInfoStr)
	{
		string[] skillInfos = {"l_skill", "u_skill", "m_skill"};
		string[] skillIconInfos = {"l_skillicon", "u_skillicon" , "m_skillicon"};

		List<StateSkillId> result = new List<StateSkillId>();
		if (stateSkillsInfoStr != null && stateSkillsInfoStr.Length > 0)
		{
			List<string> stateSkillsInfoList = Util.Split(stateSkillsInfoStr, "|");

			foreach (string stateSkillInfoStr in stateSkillsInfoList)
			{
				List<string> stateSkillInfo = Util.Split(stateSkillInfoStr, ":");

				int skillIndex = System.Convert.ToInt32(stateSkillInfo[0]);
				int skillSubjectIid = System.Convert.ToInt32(stateSkillInfo[1]);
				uint heroCode = Pj1._battlePlayer.GetHero(skillSubjectIid.ToString())._heroCode;
				string skillIconsStr = string.Empty;

				// 사전에 전달받은 스킬 인덱스로 해당 스킬이 어떤 평소 스킬에 해당되는지 확인.
				for (int index = 0; index < skillIconInfos.Length; ++index)
				{
					// The three skill columns are tried in the order l, u, m, and the first whose
					// table value equals the index selects the matching icon column; with no match
					// the icon string stays empty.
					string skillInfoStr = TableData.GetStr("db_hero", heroCode.ToString(), skillInfos[index]);
					if (skillInfoStr == skillIndex.ToString())
					{
						skillIconsStr = TableData.GetStr("db_hero", heroCode.ToString(), skillIconInfos[index]);
						break;
					}
				}

				result.Add(new StateSkillId(skillSubjectIid, heroIid, skillIndex, skillIconsStr));
			}
		}

		return result;
	}


	/// <summary>
	/// Builds the fixed list of 15 attack effect names once into a static field; every caller gets
	/// that same instance, so changing it changes it for all.
	/// </summary>
	public static List<string> GetAttackEffectStrList()
	{
		if (_attackEffectStrList == null)
		{
			_attackEffectStrList = new List<string>();
			_attackEffectStrList.Add("poison_crt");
			_attackEffectStrList.Add("poison_dmg");
			_attackEffectStrList.Add("freeze_crt");
			_attackEffectStrList.Add("deal");
			_attackEffectStrList.Add("deal_hp_max");
			_attackEffectStrList.Add("deal_crt");
			_attackEffectStrList.Add("deal_crt_ex");
			_attackEffectStrList.Add("deal_pass");
			_attackEffectStrList.Add("deal_through");
			_attackEffectStrList.Add("deal_knockback");
			_attackEffectStrList.Add("deal_inevasible");
			_attackEffectStrList.Add("deal_crt_inevasible");
			_attackEffectStrList.Add("deal_smash");
			_attackEffectStrList.Add("deal_butterfly");
			_attackEffectStrList.Add("kill");
		}
		return _attackEffectStrList;
	}
	/// <summary>
	/// Result of GetTargetHeroActionExceptionType: whether a target node carries data and, for an
	/// iid-only node followed by a reflecting counter attack, whether that counter-attacking hero
	/// can still act.
	/// </summary>
	public enum TargetHeroActionExceptionType
	{
		NoException = 0,
		NoneData_Reflection_PerseusActionAvailable = 1,
		NoneData_Reflection_PerseusActionUnavailable = 2,
		NoneData = 3
	}
	public static TargetHeroActionExceptionType GetTargetHeroActionExceptionType(System.Xml.XmlNode targetHeroNode)
	{
		TargetHeroActionExceptionType exceptionType = TargetHeroActionExceptionType.NoException;
		// A node whose only attribute is its iid counts as carrying no data; nodes with zero or
		// several attributes return NoException.
		if (targetHeroNode.Attributes.Count == 1)
		{
			exceptionType = TargetHeroActionExceptionType.NoneData;

			// 의미 : action 노드에 의해 2중으로 EffectTarget hero_iid 대상이 만들어진경우.
			// 조건 : <action><atk_0 cnt="0"><hero_effect_target iid="15"/></atk_0><hit_0 hit_code="none"><hero_effect_target iid="15"/></hit_0></action>
			// 원인 : counter_attack에 무의미한 부분은 있지만 counter==파라매터가 같아이런일이 발생. 서버와 협의하여 수정 취소또는 지금정도의 방어코딩은 꽤 안심되거 괜찮다고의견.
			// 예외 : hero_attack에 <hero_actions><action><hero_effect_target iid="2"/></action></hero_actions>의무효화 방어코딩 필요.
			// 결과 : HeroActionViewer.CreateTargetHeroAction() 에서 예외 처리함.
			System.Xml.XmlNode nextNode = targetHeroNode.ParentNode.ParentNode.NextSibling;
			// targetHeroNode needs a grandparent, whose next sibling is checked: in
			// <action><atk_0><hero_effect_target iid="15"/></atk_0></action> that is the node
			// after action. It must be counter_attack with the same iid and reflection="1",
			// otherwise the result stays NoneData.
			if (nextNode != null && nextNode.Name == "counter_attack" &&
				nextNode.Attributes["iid"].Value == targetHeroNode.Attributes["iid"].Value &&
				nextNode.Attributes["reflection"] != null && nextNode.Attributes["reflection"].Value == "1")
			{
				// The counter-attacking hero, looked up by that iid, decides between the two
				// reflection values through its action availability.
				exceptionType = Pj1._battlePlayer.GetHero(nextNode.Attributes["iid"].Value).IsActionAvailableState() ?
					TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionAvailable :
					TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionUnavailable;
			}
		}
		return exceptionType;
	}


	private static string kAllStateStrSet;
	public static void CheckStateStrSet(string stateStrSet)
	{
		if (kAllStateStrSet == null)
		{
			kAllStateStrSet = string.Empty;
			foreach (BtHero.State value in System.Enum.GetValues(typeof(BtHero.State)))
			{
				string tagText = value.ToString();
				if (kAllStateStrSet.Length > 0)
				{
					kAllStateStrSet += "|";
				}
				kAllStateStrSet += tagText;
			}
		}

		System.Collections.Generic.List<string> stateStrSetList = Util.Split(stateStrSet, "|");
		for (int index = 0; index < stateStrSetList.Count; index++)
		{
			string stateStr = stateStrSetList[index];
			// kAllStateStrSet holds every BtHero.State name joined by '|', built on the first
			// call; each part of the input is asserted by a substring match against that joined
			// text, not compared name by name.
			Util.Assert(kAllStateStrSet.Contains(stateStr), stateStr);
		}
	}

	private static System.Collections.Generic.List<string> kDebuffStateNameList;

	public static System.Collections.Generic.List<string> GetDebuffStateNameList()
	{
		if (kDebuffStateNameList == null)
		{
			// The native call fills a builder sized for 1024*1024 characters with the debuff
			// names; the text is printed and split on '|' once, and later calls reuse the cached
			// list.
			System.Text.StringBuilder builder = new System.Text.StringBuilder(1024 * 1024);
			HtCore.GetDebuffStateStrSet(builder);
			Util.Print(builder.ToString());
			kDebuffStateNameList = Util.Split(builder.ToString(), "|");
		}
		return kDebuffStateNameList;
	}

	/// <summary>
	/// Returns true as soon as any debuff name occurs anywhere inside the given string; an empty
	/// name list gives false.
	/// </summary>
	public static bool IsDebuffStateContains(string dbSkill_StateChangeStr)
	{
		System.Collections.Generic.List<string> stateNameList = GetDebuffStateNameList();
		for (int index = 0; index < stateNameList.Count; index++)
		{
			if (dbSkill_StateChangeStr.Contains(stateNameList[index]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike IsDebuffStateContains, this requires stateName to equal a list entry exactly.
	/// </summary>
	public static bool IsDebuffState(string stateName)
	{
		return GetDebuffStateNameList().Contains(stateName);
	}
}
