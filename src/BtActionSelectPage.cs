/*
 * Drives the manual action-selection overlay for the hero whose turn it is, and builds the reply
 * that goes back to the turn state. Activate parses the offered choices (an XML string listing the
 * actor, its actions and their target groups), sets which skill buttons are enabled, and calls
 * Refresh. Refresh re-lays the button panel and the up-to-seven target thumbnails, highlights the
 * chosen target, marks field cells and dims every hero not involved. Button and thumbnail clicks
 * arrive through OnClick and call Refresh again with a new action kind or target index. DoAction
 * reads the selection back from which Select sprites are on, writes a reduced user_selection XML,
 * hands it to BtTurnState.ProcessManualBattleTurn, and then calls Deactivate, which undoes the
 * dimming and the temporary hero copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using UnityEngine;


/// <summary>
/// Lifecycle: Init once, then any number of Activate/Deactivate pairs, then Uninit. Deactivate also
/// runs from DoAction, so it can follow a turn submission directly.
/// </summary>
public class BtActionSelectPage
{
	/// <summary>
	/// Number of target thumbnail slots, named Hero_ActSel_0 to Hero_ActSel_6. Every target list
	/// read from the XML is cut to this many entries.
	/// </summary>
	const int	kTargetMaxCnt = 7;
	
	/// <summary>
	/// Code that the MP recovery button passes to ShowSkillInfo. ShowSkillInfo accepts it even when
	/// db_skill has no row for it, and then hides the info panel instead of asserting.
	/// </summary>
	const uint	kMpRecoverySkillCode = 300000;
	
	public BtActionSelectPage()
	{}
	
	/// <summary>
	/// Needs the battle UI page to exist, because it looks up Anchor/ActionSelect and all seven
	/// slot transforms. A missing slot would throw here.
	/// </summary>
	public void Init()
	{
		// Skill target strings for which a supporter may pick its target by hand. They are
		// compared exactly against the target attribute of the skill's step-0 row, so spacing and
		// order must match the table text.
		_supporterClassTargetSelectAvailableTargetStrList.Clear();
		_supporterClassTargetSelectAvailableTargetStrList.Add("team front:1");
		_supporterClassTargetSelectAvailableTargetStrList.Add("team !player front:1");
		_supporterClassTargetSelectAvailableTargetStrList.Add("team most_damaged");
		_supporterClassTargetSelectAvailableTargetStrList.Add("team !player rand_hero:1");
		
		_rootTr = Pj1._battlePlayer._newBattleUi._pageGo.transform.Find("Anchor/ActionSelect");
		_rootTr.gameObject.SetActive(false);
		// Slot positions are captured once from the untouched layout. Refresh later moves slots
		// onto these positions to right-align a shorter list, so they cannot be re-read from the
		// slots afterwards.
		for (int i = 0; i < kTargetMaxCnt; ++i)
		{
			Transform heroTr = _rootTr.Find(string.Format("Hero_ActSel_{0}", i));
			_selHeroPosList.Add(heroTr.position);
		}
		
		// OnClick receives every UI button click from the game manager while the page exists. It
		// ignores them whenever the page is not active.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	
	/// <summary>
	/// Releases what Init set up. A page that is still active should be deactivated first, because
	/// Deactivate dereferences _rootTr.
	/// </summary>
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		
		_selHeroPosList.Clear();
		_rootTr = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	/// <summary>
	/// Recursively tints a transform and all its descendants. It covers tk2d sprites, Spine
	/// skeletons, raw mesh vertex colors and whatever _btStateRender handles for that object. With
	/// includeAplha false, sprite and skeleton alpha are left as they were, so dimming does not
	/// make anything transparent.
	/// </summary>
	public static void SetColor(Transform tr, Color color, bool includeAplha = true)
	{
		if (tr.GetComponent<tk2dSprite>() != null)
		{
			if (includeAplha)
			{
				tr.GetComponent<tk2dSprite>().color = color;
			}
			else
			{
				// Only the RGB channels are copied, which keeps the sprite's current alpha.
				Color spriteColor = tr.GetComponent<tk2dSprite>().color;
				spriteColor.r = color.r;
				spriteColor.g = color.g;
				spriteColor.b = color.b;
				tr.GetComponent<tk2dSprite>().color = spriteColor;
			}
		}
		
		if (tr.GetComponent<SkeletonAnimation>() != null)
		{
			SkeletonAnimation skelAni = tr.GetComponent<SkeletonAnimation>();
			skelAni.skeleton.r = color.r;
			skelAni.skeleton.g = color.g;
			skelAni.skeleton.b = color.b;
			if (includeAplha)
				skelAni.skeleton.a = color.a;
		}
		
		// Every vertex gets the same color, and alpha is written here even when includeAplha is
		// false.
		MeshFilter meshFilter = tr.GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.mesh != null)
		{
			Color[] colors = new Color[meshFilter.mesh.vertices.Length];
			Color32[] colors32 = new Color32[meshFilter.mesh.vertices.Length];
			for (int i = 0; i < meshFilter.mesh.vertices.Length; ++i)
			{
				colors[i] = color;
				// Channels are scaled to 0–255 and truncated by the byte cast, e.g. r = 0.5 gives
				// 127.5, which becomes 127.
				colors32[i] = new Color32((byte)(color.r * 255f), (byte)(color.g * 255f), (byte)(color.b * 255f), (byte)(color.a * 255f));
			}
			meshFilter.mesh.colors = colors;
			meshFilter.mesh.colors32 = colors32;
		}
		
		// Called on every node visited, not just the root, so state visuals under child objects
		// get the same tint.
		Pj1._battlePlayer._btStateRender.SetColor(tr.gameObject, color);
		
		for (int i = 0; i < tr.childCount; ++i)
		{
			SetColor(tr.GetChild(i), color, includeAplha);
		}
	}
	
	/// <summary>
	/// Turns off every BoneAnimation object that is currently visible under tr and records each in
	/// offedGoList, so that RevertSmoothMovesObj can turn them back on.
	/// </summary>
	public static void OffSmoothMovesObj(Transform tr, List<GameObject> offedGoList)
	{
		if (tr.GetComponent<SmoothMoves.BoneAnimation>() != null && tr.gameObject.activeInHierarchy)
		{
			tr.gameObject.SetActive(false);
			offedGoList.Add(tr.gameObject);
		}
		
		// Recursion still enters the children of a node just switched off. Those children are then
		// no longer activeInHierarchy, so they are never added a second time.
		for (int i = 0; i < tr.childCount; ++i)
		{
			OffSmoothMovesObj(tr.GetChild(i), offedGoList);
		}
	}
	
	/// <summary>
	/// Reactivates exactly the recorded objects and empties the list, so a second call does
	/// nothing.
	/// </summary>
	public static void RevertSmoothMovesObj(List<GameObject> offedGoList)
	{
		foreach (GameObject offedGo in offedGoList)
		{
			offedGo.SetActive(true);
		}
		offedGoList.Clear();
	}
	
	/// <summary>
	/// Entry point for one actor's turn. The XML must contain an actor element with an iid
	/// attribute, its action children and a turn_count on the root, which DoAction copies back. The
	/// overlay itself is shown only in manual battle, but all the button and slot state below is
	/// still set, because DoAction reads it in auto battle too.
	/// </summary>
	public void Activate(StringBuilder userSelectionInfo, BtTurnState turnStateObj)
	{
		Util.Print(userSelectionInfo);
		
		_isActive = true;
		
		// In auto battle _rootTr stays hidden, and Update submits the default selection on its
		// next call.
		if (Pj1._battlePlayer.IsManualBattle() != 0)
			_rootTr.gameObject.SetActive(true);
		
		SetColor(Pj1._battlePlayer._battleBgGo.transform, BattleSetting.kDarkForManualSelectionColor, false);
		// The background's BoneAnimation objects go into the same list used for dimmed heroes.
		// BackActorsToOriginalParent, which Refresh calls first, therefore switches them back on,
		// while the background keeps its darker tint until Deactivate.
		OffSmoothMovesObj(Pj1._battlePlayer._battleBgGo.transform, _offedSmoothMovesObjList);
		
		_turnStateObj = turnStateObj;
		
		_userSelInfoDoc = new XmlDocument();
		// With no resolver, no external resources are fetched while the selection string is
		// parsed.
		_userSelInfoDoc.XmlResolver = null;
		_userSelInfoDoc.LoadXml(userSelectionInfo.ToString());
		
		XmlNode actorNode = _userSelInfoDoc.DocumentElement.SelectSingleNode("./actor");
		// The actor iid is parsed as a number and then turned back into a string, because that is
		// the key GetHero takes. A missing or non-numeric iid throws here.
		uint actorIid = Convert.ToUInt32(actorNode.Attributes["iid"].Value);
		_actorHero = Pj1._battlePlayer.GetHero(actorIid.ToString());
		
		bool doesExistSkill = false;
		switch (_actorHero._classType)
		{
		// Melee and ranged actors may offer two actions: index 0 is the ultimate skill (non-zero
		// skill_code) and index 1 the normal attack. The ultimate counts as usable only when it
		// has at least one target. A single offered action leaves it disabled.
		case BtUtil.kNearAtkHeroClassType:
		case BtUtil.kLongAtkHeroClassType:
			{
				XmlNodeList actionNodeList = _userSelInfoDoc.DocumentElement.SelectNodes("./actor/action");
				// The sp attribute, when present, overrides the hero's cached _sp. The assert
				// expects a full gauge (100 or more) whenever the skill is offered.
				if (actionNodeList.Count == 2)
				{
					XmlNode firstActionNode = actionNodeList[0];
					Util.Assert(firstActionNode.Attributes["skill_code"].Value != "0");
					
					int spGauge = _actorHero._sp;
					if (actorNode.Attributes["sp"] != null)
						spGauge = Convert.ToInt32(actorNode.Attributes["sp"].Value);
					Util.Assert(spGauge >= 100);
					
					if (firstActionNode.SelectNodes("targets/target").Count > 0)
					{
						doesExistSkill = true;
					}
				}
				
				if (doesExistSkill)
					_rootTr.Find("Type1/Bn_Action_UltimateSkill/Sprite_Disable").gameObject.SetActive(false);
				else
					_rootTr.Find("Type1/Bn_Action_UltimateSkill/Sprite_Disable").gameObject.SetActive(true);
			}
			break;
		case BtUtil.kMagicAtkClassType:
		case BtUtil.kSupporterClassType:
			{
				// For magic and supporter actors, any action with a non-zero skill_code enables
				// the magic skill button.
				bool isMpRecoveryDisable = true;
				XmlNodeList actionNodeList = _userSelInfoDoc.DocumentElement.SelectNodes("./actor/action");
				foreach (XmlNode actionNode in actionNodeList)
				{
					if (actionNode.Attributes["skill_code"].Value != "0")
					{
						doesExistSkill = true;
					}
					// isMpRecoveryDisable becomes false as soon as one action carries
					// is_mp_recovery equal to "0".
					if (actionNode.Attributes["is_mp_recovery"] != null
							&& actionNode.Attributes["is_mp_recovery"].Value == "0")
					{
						isMpRecoveryDisable = false;
					}
				}
				
				_rootTr.Find("Type2/Bn_Action_MagicSkill/Sprite_Disable").gameObject.SetActive(doesExistSkill ? false : true);
				// The MP recovery Disable sprite is therefore shown only when some action has
				// is_mp_recovery equal to "0". A missing attribute leaves the sprite hidden.
				_rootTr.Find("Type2/Bn_Action_MpRecovery/Sprite_Disable").gameObject.SetActive(isMpRecoveryDisable ? false : true);
			}
			break;
		}
		
		// 행동 순서 적용.
		XmlNode actionOrder = _userSelInfoDoc.DocumentElement.SelectSingleNode("./action_order");
		if (actionOrder != null)
		{
			string iidListStr = actionOrder.Attributes["iid_list"].Value;
			Pj1._battlePlayer._newBattleUi.ApplyActionOrder(iidListStr);
		}
		
		// Starts with the ultimate or magic skill preselected when it is usable, otherwise the
		// normal action, with the first target slot (index 0) selected.
		Refresh(doesExistSkill, 0);
	}
	
	/// <summary>
	/// Undoes what Activate and Refresh did: the dimmed heroes are reset to white and their bone
	/// animations re-enabled, the background is reset to white, and the markers are cleared. The
	/// temporary hero copy is released, and the parsed selection and the actor are dropped.
	/// </summary>
	public void Deactivate()
	{
		_isActive = false;
		
		// The root is already inactive in auto battle, so it is only switched off when it is
		// showing.
		if (_rootTr.gameObject.activeInHierarchy)
			_rootTr.gameObject.SetActive(false);
		
		BackActorsToOriginalParent();
		
		SetColor(Pj1._battlePlayer._battleBgGo.transform, Color.white, false);
		ClearActionSelectEffect();
		
		// The model came from PopHeroModel in CreateTempHero and is handed back to the manager
		// before its frame object is destroyed.
		if (_heroModelGo != null)
		{
			Pj1._gameMgr.GiveBackHeroModel(_heroModelGo);
			_heroModelGo = null;
		}
		if (_heroFrameTr != null)
		{
			UnityEngine.Object.Destroy(_heroFrameTr.gameObject);
			_heroFrameTr = null;
		}
		
		_userSelInfoDoc = null;
		_actorHero = null;
	}
	
	/// <summary>
	/// Must be called every frame. In auto battle it submits straight away through DoAction, which
	/// itself deactivates the page, so this fires only once per Activate.
	/// </summary>
	public void Update()
	{
		if (!IsActive())
			return;
		
		if (Pj1._battlePlayer.IsManualBattle() == 0)
		{
			DoAction();
		}
	}
	
	/// <summary>
	/// Resets only living heroes (hp above 0): gauge highlight, target marker and idle animation.
	/// It then clears every field mark and the turn-order target, so Refresh can redraw from
	/// nothing.
	/// </summary>
	void ClearActionSelectEffect()
	{
		List<BtHero> heroList = Pj1._battlePlayer.GetHeroList();
		for (int i = 0; i < heroList.Count; ++i)
		{
			BtHero selHero = heroList[i];
			if (selHero._hp > 0)
			{
				selHero._btHeroUi.SetGaugeTurnHighlight(false);
				selHero._btHeroUi._heroUiGo.transform.Find("Sprite_Target").gameObject.SetActive(false);
					
				Ani.Play(selHero.GetHeroSkelAni(), HeroAction.kIdleAniName, null);
			}
		}
		Pj1._battlePlayer._fieldMark.OffAll();
		Pj1._battlePlayer._newBattleUi._turnOrderUiMgr.ClearActionTarget();
	}
	
	/// <summary>
	/// Whitens every hero dimmed by the last Refresh and re-enables all recorded bone animations.
	/// Without this, each Refresh would stack its dimming on top of the previous one.
	/// </summary>
	void BackActorsToOriginalParent()
	{
		foreach (GameObject shadowGo in _shadowGoList)
		{
			SetColor(shadowGo.transform, Color.white, false);
		}
		_shadowGoList.Clear();
		
		RevertSmoothMovesObj(_offedSmoothMovesObjList);
	}
	
	/// <summary>
	/// Ultimate skill code (u_skill) for melee and ranged actors, magic skill code (m_skill) for
	/// magic and supporter actors. It is used to show skill info for a button even when the button
	/// is disabled.
	/// </summary>
	uint GetSkillCode()
	{
		uint skillCode = 0;
		switch (_actorHero._classType)
		{
		case	BtUtil.kNearAtkHeroClassType:
		case	BtUtil.kLongAtkHeroClassType:
			skillCode	= TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "u_skill");
			break;
		
		case	BtUtil.kMagicAtkClassType:
		case	BtUtil.kSupporterClassType:
			skillCode	= TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "m_skill");
			break;
		
		default:
			Util.Assert(false);
			break;
		}
		return skillCode;
	}
	
	/// <summary>
	/// Shows the name and description panel for a db_skill row. A code of 0 hides the panel, and so
	/// does a code missing from the table, which must then be the MP recovery code.
	/// </summary>
	void ShowSkillInfo(uint curActionSkillCode)
	{
		if (curActionSkillCode != 0)
		{
			if (TableData.IsExist("db_skill", curActionSkillCode.ToString()))
			{
				_rootTr.Find("SkillInfo").gameObject.SetActive(true);
				
				UISprite bgSprt = _rootTr.Find("SkillInfo/Sprite_Bg").GetComponent<UISprite>();
				UILabel skillNameLabel = _rootTr.Find("SkillInfo/Label_SkillName").GetComponent<UILabel>();
				UILabel skillDescLabel = _rootTr.Find("SkillInfo/Label_SkillDesc").GetComponent<UILabel>();
				
				skillNameLabel.text = TableData.GetStr("db_skill", curActionSkillCode.ToString(), "name");
				skillDescLabel.text = BattleUi.MakeNGUIColorText(TableData.GetStr("db_skill", curActionSkillCode.ToString(), "desc"));
				
				// The name label is stacked 10 units above the top of the description, and the
				// background grows with both labels. E.g. description at y = -20 with height 60
				// puts the name at y = 50; a name height of 24 then gives a background height of
				// 24 + 60 + 50 = 134.
				Vector3 skillNameTextPos = skillNameLabel.transform.localPosition;
				skillNameTextPos.y = skillDescLabel.transform.localPosition.y
											+ skillDescLabel.height + 10;
				skillNameLabel.transform.localPosition = skillNameTextPos;
				
				bgSprt.height = skillNameLabel.height + skillDescLabel.height + 50;
			}
			else
			{
				Util.Assert(curActionSkillCode == kMpRecoverySkillCode);
				_rootTr.Find("SkillInfo").gameObject.SetActive(false);
			}
		}
		else
		{
			_rootTr.Find("SkillInfo").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Dispatches on the clicked object's name. Action buttons switch the action kind, target
	/// gauges and thumbnails change the selected target index, and Bn_DoAction submits.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (!IsActive())
			return;

		// Any click other than the three skill buttons closes an info panel opened for a disabled
		// skill button. The check looks at whether any Disable sprite is showing, not at the panel
		// itself.
		if (uiObj.name != "Bn_Action_UltimateSkill"
				&& uiObj.name != "Bn_Action_MagicSkill"
				&& uiObj.name != "Bn_Action_MpRecovery")
		{
			bool isDisableSkillInfoShowing = IsActiveInHierarchy("Type1/Bn_Action_UltimateSkill/Sprite_Disable")
													|| IsActiveInHierarchy("Type2/Bn_Action_MagicSkill/Sprite_Disable")
													|| IsActiveInHierarchy("Type2/Bn_Action_MpRecovery/Sprite_Disable");
			if (isDisableSkillInfoShowing)
				ShowSkillInfo(0);
		}
		
		
		switch (uiObj.name)
		{
			// Re-selecting the already selected button does nothing, so the current target choice
			// is kept.
			case "Bn_Action_Normal":
			{
				if (!IsActiveInHierarchy("Type1/Bn_Action_Normal/Sprite_Select"))
					Refresh(false, 0);
			}
			break;
		case "Bn_Action_UltimateSkill":
			{
				if (!IsActiveInHierarchy("Type1/Bn_Action_UltimateSkill/Sprite_Select"))
				{
					// A disabled ultimate only shows its description. An enabled one switches to
					// the skill and resets the target to slot 0.
					if (IsActiveInHierarchy("Type1/Bn_Action_UltimateSkill/Sprite_Disable"))
						ShowSkillInfo(GetSkillCode());
					else
						Refresh(true, 0);
				}
			}
			break;
		case "Bn_Action_MpRecovery":
			{
				// Info is shown on every click. The selection changes only if the button is
				// neither already selected nor disabled.
				ShowSkillInfo(kMpRecoverySkillCode);
				if (!IsActiveInHierarchy("Type2/Bn_Action_MpRecovery/Sprite_Select")
					&& !IsActiveInHierarchy("Type2/Bn_Action_MpRecovery/Sprite_Disable"))
				{
					Refresh(false, 0);
				}
			}
			break;
			case "Bn_Action_MagicSkill":
			{
				// The description is shown even when the button is disabled, so the player can
				// read what the locked skill does.
				ShowSkillInfo(GetSkillCode());
				if (!IsActiveInHierarchy("Type2/Bn_Action_MagicSkill/Sprite_Select")
					&& !IsActiveInHierarchy("Type2/Bn_Action_MagicSkill/Sprite_Disable"))
				{
					Refresh(true, 0);
				}
			}
			break;
			case "Bn_DoAction":
			{
				// 사용자의 선택정보로부터 행동명령서 빌드.
				DoAction();
			}
			break;
		default:
			// 적 하나 터치했을때.
			if (uiObj.name.StartsWith("Gauge")
					&& uiObj.transform.parent != null && uiObj.transform.parent.gameObject.name.StartsWith("Header_"))
			{
				// Header objects are named "Header_" followed by the hero iid. E.g. Header_1024
				// gives "1024", and a non-numeric suffix makes the conversion below throw.
				string selectedHeroIid = uiObj.transform.parent.gameObject.name.Substring("Header_".Length);
				Util.Print(String.Format("Selected Hero Iid is {0}", selectedHeroIid));
				
				uint selIid = Convert.ToUInt32(selectedHeroIid);
				
				// The touched hero is translated into its slot index in the current action's
				// target list. A hero that is not a valid target leaves the selection unchanged.
				bool isSpecialAction = IsSpecialActionSelected();
				List<uint> selectableTargetIidList = GetSelectableTargetIidList(isSpecialAction);
				for (int i = 0; i < selectableTargetIidList.Count; ++i)
				{
					if (selectableTargetIidList[i] == selIid)
					{
						Refresh(isSpecialAction, i);
						break;
					}
				}
			}
			// 오른쪽 아래에 뜨는 작은 캐릭터들 터치했을때.
			if (uiObj.name.StartsWith("Hero_ActSel_"))
			{
				// The thumbnail name ends in its slot index, e.g. Hero_ActSel_3 selects index 3,
				// which matches the order Refresh filled the slots in.
				bool isSpecialAction = IsSpecialActionSelected();
				
				bool isSelectionAvailable = false;
				switch (_actorHero._classType)
				{
				case	BtUtil.kNearAtkHeroClassType:
				case	BtUtil.kLongAtkHeroClassType:
				case	BtUtil.kMagicAtkClassType:
					isSelectionAvailable = true;
					break;
				
				// For a supporter only the skill shows thumbnails, hence the assert. A thumbnail
				// click counts only if the skill's step-0 target string is one of the
				// hand-pickable ones from Init.
				case	BtUtil.kSupporterClassType:
					{
						Util.Assert(isSpecialAction);
						uint actHeroskillCode = TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "m_skill");
						string skillMetaTargetStr = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectSingleNode(string.Format("./res/table/row[@step='0'][@skill_code='{0}']", actHeroskillCode)).Attributes["target"].Value;
						if (_supporterClassTargetSelectAvailableTargetStrList.Contains(skillMetaTargetStr))
						{
							isSelectionAvailable = true;
						}
					}
					break;
				
				default:
					Util.Assert(false);
					break;
				}
				
				if (isSelectionAvailable)
				{
					int selectTargetIdx = Convert.ToInt32(uiObj.name.Substring("Hero_ActSel_".Length));
					Refresh(isSpecialAction, selectTargetIdx);
				}
			}
			break;
		}
	}
	
	// 현재 선택된 스킬의 타겟 선택에서 선택할 수 있는 대상의 iid리스트를 리턴함.
	List<uint> GetSelectableTargetIidList(bool isSpecialAction)
	{
		// Builds the same iid list, in the same order and with the same cap of seven, that Refresh
		// uses to fill the slots. An index into this list is therefore a slot index.
		uint actHeroSkillCode = 0;
		List<uint> retTargetIidList = new List<uint>();
		
		switch (_actorHero._classType)
		{
			case BtUtil.kNearAtkHeroClassType:
			case BtUtil.kLongAtkHeroClassType:
			{
				XmlNodeList actionNodeList = _userSelInfoDoc.DocumentElement.SelectNodes("./actor/action");
				if (actionNodeList.Count > 0)
				{
					Util.Assert (actionNodeList.Count <= 2);
					XmlNode actionNode = actionNodeList[0];
					// With two offered actions, index 0 is the skill and index 1 the normal
					// attack. With a single action it serves both choices.
					if (actionNodeList.Count == 2)
					{
						if (isSpecialAction)
						{
							actionNode = actionNodeList[0];
						}
						else
						{
							actionNode = actionNodeList[1];
						}
					}
					XmlNodeList targetNodeList = actionNode.SelectNodes("./targets/target");
					// E.g. 9 targets are cut to 7; no targets leave the list empty.
					int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
					if (targetCnt > 0)
					{
						for (int i = 0; i < targetCnt; i++)
						{
							XmlNode targetNode = targetNodeList[i];
							
							uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
							
							retTargetIidList.Add(targetHeroIid);
						}
					}
				}
			}
			break;
			
			case BtUtil.kMagicAtkClassType:
			{
				// Normal magic attacks are looked up by skill_code 0, the skill by the hero's
				// m_skill. If no such action exists, SelectSingleNode returns null and the next
				// line throws.
				if (isSpecialAction)
				{
					actHeroSkillCode = TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "m_skill");
				}
				XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", actHeroSkillCode));
				XmlNodeList targetNodeList = actionNode.SelectNodes("./targets/target");
				int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
				if (targetCnt > 0)
				{
					for (int i = 0; i < targetCnt; i++)
					{
						XmlNode targetNode = targetNodeList[i];
						
						uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
						
						retTargetIidList.Add(targetHeroIid);
					}
				}
			}
			break;
			
			case BtUtil.kSupporterClassType:
			{
				string skillMetaTargetStr = string.Empty;
				// The target string is fetched only for the skill, so a normal supporter action
				// always takes the fixed-target branch below.
				if (isSpecialAction)
				{
					actHeroSkillCode = TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "m_skill");
					skillMetaTargetStr = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectSingleNode(string.Format("./res/table/row[@step='0'][@skill_code='{0}']", actHeroSkillCode)).Attributes["target"].Value;
				}
				XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", actHeroSkillCode));
				XmlNodeList targetsActionNodeList = actionNode.SelectNodes("./targets");
				if (targetsActionNodeList.Count > 0)
				{
					// Hand-pickable skills list every target element under the action's targets,
					// in document order.
					if (_supporterClassTargetSelectAvailableTargetStrList.Contains(skillMetaTargetStr))
					{
						// targets/target으로 targets엘리멘트에 여러개의 target엘리멘트들의 정보가 list된 타입의 정보로 만듬. target선택 가능한 경우.
						XmlNodeList targetNodeList = actionNode.SelectNodes("./targets/target");
						int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
						for (int i = 0; i < targetCnt; ++i)
						{
							XmlNode targetNode = targetNodeList[i];
							
							uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
							
							retTargetIidList.Add(targetHeroIid);
						}
					}
					else
					{
						// Otherwise exactly one targets group is expected, and its targets are all
						// listed.
						Util.Assert(targetsActionNodeList.Count == 1);
						XmlNodeList targetNodeList = targetsActionNodeList[0].SelectNodes("./target");
						int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
						if (targetCnt > 0)
						{
							for (int i = 0; i < targetCnt; i++)
							{
								XmlNode targetNode = targetNodeList[i];
								
								uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
								
								retTargetIidList.Add(targetHeroIid);
							}
						}
					}
				}
			}
			break;
			
			default:
				Util.Assert(false);
				break;
		}
		return retTargetIidList;
	}
	
	/// <summary>
	/// Rebuilds the whole overlay for the given action kind and selected slot index. Order matters:
	/// previous dimming is undone and old markers cleared before new ones are set, and the dimming
	/// comes last so it can skip every object added to powerfulGoList along the way.
	/// </summary>
	void Refresh(bool isSpecialAction, int selTargetIdx = 0)
	{
		Transform heroFrameTr = null;
		// The semi-transparent actor copy exists only in manual battle. In auto battle heroFrameTr
		// stays null and every frame step below is skipped.
		if (Pj1._battlePlayer.IsManualBattle() != 0)
		{
			heroFrameTr = GetHeroFrameTr();
		}
		
		// 원래 부모로 되돌림.
		BackActorsToOriginalParent();
		
		List<GameObject> powerfulGoList = new List<GameObject>();	// Dim처리 되돌릴것을 대비한 정보.
		
		switch (_actorHero._classType)
		{
		case BtUtil.kNearAtkHeroClassType:
		case BtUtil.kLongAtkHeroClassType:
			_rootTr.Find("Type1").gameObject.SetActive(true);
			_rootTr.Find("Type2").gameObject.SetActive(false);
			
			// Exactly one of the Normal and Ultimate Select sprites is left on.
			// IsSpecialActionSelected and DoAction later read the choice back from these sprites.
			if (isSpecialAction)
			{
				_rootTr.Find("Type1/Bn_Action_Normal/Sprite_Select").gameObject.SetActive(false);
				_rootTr.Find("Type1/Bn_Action_UltimateSkill/Sprite_Select").gameObject.SetActive(true);
			}
			else
			{
				_rootTr.Find("Type1/Bn_Action_Normal/Sprite_Select").gameObject.SetActive(true);
				_rootTr.Find("Type1/Bn_Action_UltimateSkill/Sprite_Select").gameObject.SetActive(false);
			}
			break;
		case BtUtil.kMagicAtkClassType:
		case BtUtil.kSupporterClassType:
			_rootTr.Find("Type1").gameObject.SetActive(false);
			_rootTr.Find("Type2").gameObject.SetActive(true);
			
			_rootTr.Find("Type2/Bn_Action_MpRecovery/Sprite_Select").gameObject.SetActive(false);
			_rootTr.Find("Type2/Bn_Action_MagicSkill/Sprite_Select").gameObject.SetActive(false);
			
			if (isSpecialAction)
			{
				_rootTr.Find("Type2/Bn_Action_MagicSkill/Sprite_Select").gameObject.SetActive(true);
			}
			else
			{
				// A non-skill choice selects MP recovery only when that button is not disabled, so
				// both Type2 Select sprites can end up off.
				if (!IsActiveInHierarchy("Type2/Bn_Action_MpRecovery/Sprite_Disable"))
				{
					_rootTr.Find("Type2/Bn_Action_MpRecovery/Sprite_Select").gameObject.SetActive(true);
				}
			}
			break;
		default:
			Util.Assert(false, string.Format("ActHero classType : {0}", _actorHero._classType));
			break;
		}
		
		// 타겟 7칸 초기화.
		for (int i = 0; i < kTargetMaxCnt; ++i)
		{
			// All seven slots are hidden first. Only the ones filled below reappear, so stale
			// thumbnails from a longer earlier list vanish.
			Transform heroTr = _rootTr.Find(string.Format("Hero_ActSel_{0}", i));
			heroTr.gameObject.SetActive(false);
		}
		
		// 현재 선택된 대상에 대한 괄호 하이라이팅 해제.
		ClearActionSelectEffect();
				
		// The actor, and the frame copy when it exists, are kept out of the dimming.
		_actorHero._btHeroUi.SetGaugeTurnHighlight(true);
		powerfulGoList.Add(_actorHero._heroCmpt.gameObject);	// Dim처리로부터 되돌림을 받아야하는 특별한게 Dim처리를 안함.
		if (heroFrameTr != null)
		{
			powerfulGoList.Add(heroFrameTr.gameObject);
		}
		
		uint curActionSkillCode = 0;		// 현재 액션의 스킬값.
		BtHero actionTarget = null;		// skill_range를 처리하기 위함.
		// actorPos starts at the actor's cell. It is replaced by the actor_x/actor_y of the
		// selected target's group, which is where the actor copy is drawn and where the attack
		// range is measured from.
		BtPos actorPos = _actorHero.GetPos();
		List<BtPos> selTargetPosList = new List<BtPos>();
		
		switch (_actorHero._classType)
		{
		case BtUtil.kNearAtkHeroClassType:
		case BtUtil.kLongAtkHeroClassType:
			{
				XmlNodeList actionNodeList = _userSelInfoDoc.DocumentElement.SelectNodes("./actor/action");
				if (actionNodeList.Count > 0)
				{
					Util.Assert(actionNodeList.Count <= 2);
					XmlNode actionNode = actionNodeList[0];
					// Same index rule as GetSelectableTargetIidList, so slot indexes match the
					// list OnClick searched.
					if (actionNodeList.Count == 2)
					{
						if (isSpecialAction)
						{
							actionNode = actionNodeList[0];
							
							curActionSkillCode = Convert.ToUInt32(actionNode.Attributes["skill_code"].Value);
							// In online runs the offered skill code has to agree with the hero
							// table's u_skill.
							if (Pj1._gameMgr != null && Pj1._gameMgr._runType == GameMgr.RunType.Online)
							{
								uint actHeroUSkillCode = TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "u_skill");
								Util.Assert(curActionSkillCode == actHeroUSkillCode, string.Format("_actorHero._heroCode({0}) curActionSkillCode({1}), dbHeroUSkillCode({2})", _actorHero._heroCode, curActionSkillCode, actHeroUSkillCode));
							}
						}
						else
						{
							actionNode = actionNodeList[1];
						}
					}
					XmlNodeList targetNodeList = actionNode.SelectNodes("./targets/target");
					int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
					if (targetCnt > 0)
					{
						for (int i = 0; i < targetCnt; i++)
						{
							XmlNode targetNode = targetNodeList[i];
							
							// 타겟 추가.
							uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
							BtHero targetHero = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
							powerfulGoList.Add(targetHero._heroCmpt.gameObject);	// Dim처리로부터 되돌림을 받아야하는 특별한게 Dim처리를 안함.
							
							Transform heroTr = _rootTr.Find(string.Format("Hero_ActSel_{0}", i));
							heroTr.gameObject.SetActive(true);
							// Slots are right-aligned. E.g. 3 targets fill slots 0–2 but place
							// them at the cached positions 4, 5 and 6.
							heroTr.position = _selHeroPosList[kTargetMaxCnt - targetCnt + i];
							Util.SetHeroThumb(heroTr.Find("Sprite_Hero").GetComponent<UITexture>(), targetHero._heroCode, targetHero._clothed_index, false, UIDrawCall.Clipping.AlphaClip);
							heroTr.Find("Sprite_Select").gameObject.SetActive(false);
							
							// A thumbnail's x scale is mirrored until its sign matches the
							// target's facing. The selected slot has just been reset to scale one,
							// so it is flipped again when the target faces left.
							bool fliped = targetHero._resDirection < 0;
							
							if (i == selTargetIdx)
							{
								actionTarget = targetHero;
								heroTr.Find("Sprite_Select").gameObject.SetActive(true);
								heroTr.localScale = Vector3.one;
								
								// Skill Range 명령어 처리하기 위함.
								selTargetPosList.Add(targetHero.GetPos());
								
								// Target처리
								targetHero._btHeroUi._heroUiGo.transform.Find("Sprite_Target").gameObject.SetActive(true);
								Pj1._battlePlayer._newBattleUi._turnOrderUiMgr.SetActionTarget(targetHeroIid);
							
								Ani.PlayLoop(targetHero.GetHeroSkelAni(), "Idle_Defender");
								
								// 가르키고 있는 몬스터를 비추기 위함.
								actorPos._x = Convert.ToInt32(targetNode.ParentNode.Attributes["actor_x"].Value);
								actorPos._y = Convert.ToInt32(targetNode.ParentNode.Attributes["actor_y"].Value);
							}
							
							if (fliped != heroTr.localScale.x < 0)
							{
								Vector3 tempScale = heroTr.localScale;
								tempScale.x *= -1;
								heroTr.localScale = tempScale;
							}
						}
					}
					else
					{
						// Without any target elements, a single targets group can still move
						// actorPos to its actor_x/actor_y.
						XmlNodeList targetsActionNodeList = actionNode.SelectNodes("./targets");
						if (targetsActionNodeList.Count == 1)
						{
							// 가르키고 있는 몬스터를 비추기 위함.
							XmlNode targetsNode = targetsActionNodeList[0];
							actorPos._x = Convert.ToInt32(targetsNode.Attributes["actor_x"].Value);
							actorPos._y = Convert.ToInt32(targetsNode.Attributes["actor_y"].Value);
						}
					}
				}
				
				if (heroFrameTr != null)
				{
					// The frame copy shows only when the chosen position differs from where the
					// actor stands. Util.GetScrPos turns the cell into a world position.
					if (actorPos != _actorHero.GetPos())
					{
						heroFrameTr.gameObject.SetActive(true);
						heroFrameTr.position = Util.GetScrPos(actorPos, 1);
					}
					else
					{
						heroFrameTr.gameObject.SetActive(false);
					}
				}
			}
			break;
		case BtUtil.kMagicAtkClassType:
			{
				// curActionSkillCode stays 0 for a normal magic attack, so the action with
				// skill_code 0 is used.
				if (isSpecialAction)
				{
					curActionSkillCode = TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "m_skill");
				}
				// A missing action makes SelectSingleNode return null, and the next line then
				// throws.
				XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", curActionSkillCode));
				XmlNodeList targetNodeList = actionNode.SelectNodes("./targets/target");
				int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
				if (targetCnt > 0)
				{
					for (int i = 0; i < targetCnt; i++)
					{
						XmlNode targetNode = targetNodeList[i];
						
						// 타겟 추가.
						uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
						BtHero targetHero = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
						powerfulGoList.Add(targetHero._heroCmpt.gameObject);	// Dim처리로부터 되돌림을 받아야하는 특별한게 Dim처리를 안함.
						
						Transform heroTr = _rootTr.Find(string.Format("Hero_ActSel_{0}", i));
						heroTr.gameObject.SetActive(true);
						heroTr.position = _selHeroPosList[kTargetMaxCnt - targetCnt + i];
						Util.SetHeroThumb(heroTr.Find("Sprite_Hero").GetComponent<UITexture>(), targetHero._heroCode, targetHero._clothed_index, false, UIDrawCall.Clipping.AlphaClip);
						heroTr.Find("Sprite_Select").gameObject.SetActive(false);
						
						bool fliped = targetHero._resDirection < 0;
							
						if (i == selTargetIdx)
						{
							actionTarget = targetHero;
							heroTr.Find("Sprite_Select").gameObject.SetActive(true);
							heroTr.localScale = Vector3.one;

							// Skill Range 명령어 처리하기 위함.
							selTargetPosList.Add(targetHero.GetPos());
							
							// Target처리
							targetHero._btHeroUi._heroUiGo.transform.Find("Sprite_Target").gameObject.SetActive(true);
							Pj1._battlePlayer._newBattleUi._turnOrderUiMgr.SetActionTarget(targetHeroIid);
						
							Ani.PlayLoop(targetHero.GetHeroSkelAni(), "Idle_Defender");
						
							// 가르키고 있는 몬스터를 비추기 위함.
							actorPos._x = Convert.ToInt32(targetNode.ParentNode.Attributes["actor_x"].Value);
							actorPos._y = Convert.ToInt32(targetNode.ParentNode.Attributes["actor_y"].Value);
						}
						
						if (fliped != heroTr.localScale.x < 0)
						{
							Vector3 tempScale = heroTr.localScale;
							tempScale.x *= -1;
							heroTr.localScale = tempScale;
						}
					}
				}
				else
				{
					XmlNodeList targetsActionNodeList = actionNode.SelectNodes("./targets");
					if (targetsActionNodeList.Count == 1)
					{
						// 가르키고 있는 몬스터를 비추기 위함.
						XmlNode targetsNode = targetsActionNodeList[0];
						actorPos._x = Convert.ToInt32(targetsNode.Attributes["actor_x"].Value);
						actorPos._y = Convert.ToInt32(targetsNode.Attributes["actor_y"].Value);
					}
				}
				
				if (heroFrameTr != null)
				{
					if (actorPos != _actorHero.GetPos())
					{
						heroFrameTr.gameObject.SetActive(true);
						heroFrameTr.position = Util.GetScrPos(actorPos, 1);
					}
					else
					{
						heroFrameTr.gameObject.SetActive(false);
					}
				}
				
			}
			break;
			
		case BtUtil.kSupporterClassType:
			{
				// A normal supporter action keeps the empty string, which is never in the allowed
				// list, so it always takes the fixed-target branch.
				string skillMetaTargetStr = string.Empty;
				if (isSpecialAction)
				{
					curActionSkillCode = TableData.GetUInt("db_hero", _actorHero._heroCode.ToString(), "m_skill");
					skillMetaTargetStr = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectSingleNode(string.Format("./res/table/row[@step='0'][@skill_code='{0}']", curActionSkillCode)).Attributes["target"].Value;
				}
				XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", curActionSkillCode));
				XmlNodeList targetsActionNodeList = actionNode.SelectNodes("./targets");
				if (targetsActionNodeList.Count > 0)
				{
					// actorPos is taken from the first targets group before any selection. A
					// hand-picked target below then replaces it with its own group's position.
					XmlNode firstTargetNode = targetsActionNodeList[0];
					actorPos._x = Convert.ToInt32(firstTargetNode.Attributes["actor_x"].Value);
					actorPos._y = Convert.ToInt32(firstTargetNode.Attributes["actor_y"].Value);
					
					// Only hand-pickable skills get a single selected slot. The else branch marks
					// every listed target as selected at once.
					if (_supporterClassTargetSelectAvailableTargetStrList.Contains(skillMetaTargetStr))
					{
						// targets/target으로 targets엘리멘트에 여러개의 target엘리멘트들의 정보가 list된 타입의 정보로 만듬. target선택 가능한 경우.
						XmlNodeList targetNodeList = actionNode.SelectNodes("./targets/target");
						int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
						for (int i = 0; i < targetCnt; ++i)
						{
							XmlNode targetNode = targetNodeList[i];
						
							// 타겟 추가.
							uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
							BtHero targetHero = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
							powerfulGoList.Add(targetHero._heroCmpt.gameObject);
						
							Transform heroTr = _rootTr.Find(string.Format("Hero_ActSel_{0}", i));
							heroTr.gameObject.SetActive(true);
							heroTr.position = _selHeroPosList[kTargetMaxCnt - targetCnt + i];
							Util.SetHeroThumb(heroTr.Find("Sprite_Hero").GetComponent<UITexture>(), targetHero._heroCode, targetHero._clothed_index, false, UIDrawCall.Clipping.AlphaClip);
							heroTr.Find("Sprite_Select").gameObject.SetActive(false);
						
							bool fliped = targetHero._resDirection < 0;
						
							if (i == selTargetIdx)
							{
								actionTarget = targetHero;
								heroTr.Find("Sprite_Select").gameObject.SetActive(true);
								heroTr.localScale = Vector3.one;

								// Skill Range 명령어 처리하기 위함.
								selTargetPosList.Add(targetHero.GetPos());
							
								// Target처리
								targetHero._btHeroUi._heroUiGo.transform.Find("Sprite_Target").gameObject.SetActive(true);
								Pj1._battlePlayer._newBattleUi._turnOrderUiMgr.SetActionTarget(targetHeroIid);
							
								Ani.PlayLoop(targetHero.GetHeroSkelAni(), "Idle_Defender");
							
								// 가르키고 있는 몬스터를 비추기 위함.
								actorPos._x = Convert.ToInt32(targetNode.ParentNode.Attributes["actor_x"].Value);
								actorPos._y = Convert.ToInt32(targetNode.ParentNode.Attributes["actor_y"].Value);
							}
						
							if (fliped != heroTr.localScale.x < 0)
							{
								Vector3 tempScale = heroTr.localScale;
								tempScale.x *= -1;
								heroTr.localScale = tempScale;
							}
						}
					}
					else
					{
						// targets엘리멘트에 target엘리멘트 하나만 추가됨. target선택 불가능한 경우.
						Util.Assert(targetsActionNodeList.Count == 1);
						XmlNodeList targetNodeList = targetsActionNodeList[0].SelectNodes("./target");
						int targetCnt = Math.Min(targetNodeList.Count, kTargetMaxCnt);
						if (targetCnt > 0)
						{
							for (int i = 0; i < targetCnt; i++)
							{
								XmlNode targetNode = targetNodeList[i];
						
								// 타겟 추가.
								uint targetHeroIid = Convert.ToUInt32(targetNode.Attributes["iid"].Value);
								BtHero targetHero = Pj1._battlePlayer.GetHero(targetHeroIid.ToString());
								powerfulGoList.Add(targetHero._heroCmpt.gameObject);
						
								Transform heroTr = _rootTr.Find(string.Format("Hero_ActSel_{0}", i));
								heroTr.gameObject.SetActive(true);
								heroTr.position = _selHeroPosList[kTargetMaxCnt - targetCnt + i];
								Util.SetHeroThumb(heroTr.Find("Sprite_Hero").GetComponent<UITexture>(), targetHero._heroCode, targetHero._clothed_index, false, UIDrawCall.Clipping.AlphaClip);
								heroTr.Find("Sprite_Select").gameObject.SetActive(false);
						
								heroTr.Find("Sprite_Select").gameObject.SetActive(true);
								heroTr.localScale = Vector3.one;
						
								// Skill Range 명령어 처리하기 위함.
								selTargetPosList.Add(targetHero.GetPos());

								// Sides are told apart by the sign of _resDirection. Only targets
								// on the opposite side of the actor get the target marker, the
								// turn-order target and the defend animation.
								bool doesActorIsOpponent = (targetHero._resDirection > 0) != (_actorHero._resDirection > 0);
								if (doesActorIsOpponent)
								{
									// Target처리
									targetHero._btHeroUi._heroUiGo.transform.Find("Sprite_Target").gameObject.SetActive(true);
									Pj1._battlePlayer._newBattleUi._turnOrderUiMgr.SetActionTarget(targetHeroIid);
								
									Ani.PlayLoop(targetHero.GetHeroSkelAni(), "Idle_Defender");
								}
						
								bool fliped = targetHero._resDirection < 0;
								if (fliped != heroTr.localScale.x < 0)
								{
									Vector3 tempScale = heroTr.localScale;
									tempScale.x *= -1;
									heroTr.localScale = tempScale;
								}
							}
						}
					}
				}
				
				if (heroFrameTr != null)
				{
					if (actorPos != _actorHero.GetPos())
					{
						heroFrameTr.gameObject.SetActive(true);
						heroFrameTr.position = Util.GetScrPos(actorPos, 1);
					}
					else
					{
						heroFrameTr.gameObject.SetActive(false);
					}
				}
			}
			break;
		
		default:
			Util.Assert(false);
			break;
		}
		
		// 스킬명 설명 출력.
		if (curActionSkillCode == 0)
		{
			// With no skill chosen, magic and supporter actors show the MP recovery entry, which
			// ShowSkillInfo hides when db_skill has no row for it. Melee and ranged actors pass 0,
			// which hides the panel.
			if (_actorHero._classType == BtUtil.kMagicAtkClassType
					|| _actorHero._classType == BtUtil.kSupporterClassType)
			{
				ShowSkillInfo(kMpRecoverySkillCode);
			}
			else
			{
				ShowSkillInfo(curActionSkillCode);
			}
		}
		else
		{
			ShowSkillInfo(curActionSkillCode);
		}
		
		// OnFieldMark처리.
		if (_actorHero._classType != BtUtil.kSupporterClassType)
		{
			// Supporters get no attack-range cells. Others are marked from actorPos, the chosen
			// standing cell, in the actor's facing direction.
			int actHeroDirection = _actorHero._resDirection > 0 ? 1: -1;	// 공격 방향 양수 오른쪽.
			int armType = TableData.GetInt("db_hero", _actorHero._heroCode.ToString(), "arm_type");
			OnFieldMarkAttackableCells(armType, actorPos, actHeroDirection);
		}
		
		// Skill Range 그려줌.
		bool doesMpRecoveryAction = (TableData.GetInt("db_hero", _actorHero._heroCode.ToString(), "arm_type") == 3);
		// Skill areas are drawn only when a target is selected. Every db_skill_htcore row for the
		// skill with a non-zero skill_range adds its cells, whatever its step.
		if (actionTarget != null && curActionSkillCode != 0)
		{
			XmlNodeList readedDbSkillStep0NodeList = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectNodes(string.Format("./res/table/row[@skill_code='{0}']", curActionSkillCode));
			Util.Assert(readedDbSkillStep0NodeList.Count > 0);
			foreach (XmlNode step0RowNode in readedDbSkillStep0NodeList)
			{
				int skillRangeVal = Convert.ToInt32(step0RowNode.Attributes["skill_range"].Value);
				if (skillRangeVal != 0)
				{
					int actHeroDirection = _actorHero._resDirection > 0 ? 1: -1;	// 공격 방향 양수 오른쪽.
					int centerPosX = actionTarget.GetPos()._x;
					int centerPosY = actionTarget.GetPos()._y;
					// The field is scanned as 3 rows (y 0–2) by 7 columns (x 0–6), relative to the
					// selected target's cell.
					for (int i = 0; i < 3; ++i)
					{
						for (int j = 0; j < 7; ++j)
						{
							int targetCellPosX = j - centerPosX;
							int targetCellPosY = i - centerPosY;							
							// Only offsets up to 4 columns are encoded in the mask, so farther
							// cells are never marked.
							if (Math.Abs(targetCellPosX) > 4)
								continue;
							
							// One of four flag bits (15–18) is chosen by quadrant: whether the
							// cell lies behind the target relative to the actor's facing (dx times
							// direction below 0), and whether it is in a lower-numbered row (dy
							// below 0).
							int exBit = 0;
							if (targetCellPosX*actHeroDirection < 0)
							{
								if (targetCellPosY < 0) exBit = 17;
								else exBit = 16;
							}
							else
							{
								if (targetCellPosY < 0) exBit = 18;
								else exBit = 15;
							}
							// Bits 0–14 encode the distance from the target, and both this bit and
							// the quadrant bit must be set. E.g. direction 1, target at (2,1),
							// cell (1,0): dx = -1, dy = -1, so exBit is 17 and normalBit = 1*5 + 4
							// - 1 = 8.
							int normalBit = Math.Abs(targetCellPosY) * 5 + 4 - Math.Abs(targetCellPosX);
							if ((skillRangeVal & (1 << exBit)) != 0 && (skillRangeVal & (1 << normalBit)) != 0)
							{
								Pj1._battlePlayer._fieldMark.OnMark(new BtPos(j, i), BattleSetting.kSkillRangeCellColor);
							}
						}
					}
				}
			}
		}
		else if (actionTarget != null && curActionSkillCode == 0 && doesMpRecoveryAction)
		{
			// A fixed mask stands in for a table value when a weapon with arm_type 3 makes a
			// normal attack. It is decoded with the same bit layout as above.
			int skillRangeVal = 32796;
			int actHeroDirection = _actorHero._resDirection > 0 ? 1: -1;	// 공격 방향 양수 오른쪽.
			int centerPosX = actionTarget.GetPos()._x;
			int centerPosY = actionTarget.GetPos()._y;
			for (int i = 0; i < 3; ++i)
			{
				for (int j = 0; j < 7; ++j)
				{
					int targetCellPosX = j - centerPosX;
					int targetCellPosY = i - centerPosY;							
					if (Math.Abs(targetCellPosX) > 4)
						continue;
					
					int exBit = 0;
					if (targetCellPosX*actHeroDirection < 0)
					{
						if (targetCellPosY < 0) exBit = 17;
						else exBit = 16;
					}
					else
					{
						if (targetCellPosY < 0) exBit = 18;
						else exBit = 15;
					}
					int normalBit = Math.Abs(targetCellPosY) * 5 + 4 - Math.Abs(targetCellPosX);
					if ((skillRangeVal & (1 << exBit)) != 0 && (skillRangeVal & (1 << normalBit)) != 0)
					{
						Pj1._battlePlayer._fieldMark.OnMark(new BtPos(j, i), BattleSetting.kSkillRangeCellColor);
					}
				}
			}
		}
		
		// The selected target cells are marked after the range cells, with a separate color for
		// supporters.
		for (int i = 0; i < selTargetPosList.Count; ++i)
		{
			Pj1._battlePlayer._fieldMark.OnMark(selTargetPosList[i],
					_actorHero._classType == BtUtil.kSupporterClassType ? BattleSetting.kSelectedTargetCellColor_Supporter : BattleSetting.kSelectedTargetCellColor);
		}
		
		// Dim처리.
		List<BtHero> heroList = Pj1._battlePlayer.GetHeroList();
		// Every hero object that was not collected above is dimmed and its bone animations turned
		// off. Each is recorded in _shadowGoList so the next Refresh or Deactivate whitens it
		// again.
		foreach (BtHero hero in heroList)
		{
			GameObject heroGo = hero._heroCmpt.gameObject;
			if (!powerfulGoList.Contains(heroGo))
			{
				SetColor(heroGo.transform, BattleSetting.kDarkForManualSelectionColor, false);
				
				OffSmoothMovesObj(heroGo.transform, _offedSmoothMovesObjList);
						
				_shadowGoList.Add(heroGo);
			}
		}
	}

	/// <summary>
	/// Marks the cells reachable from heroPos for the weapon's arm_type. atkDir is +1 or -1, and
	/// all patterns extend only forward or straight up and down.
	/// </summary>
	void OnFieldMarkAttackableCells(int armType, BtPos heroPos, int atkDir)
	{
		// Under a blind debuff, longer-reach types (above 3) fall back to the type 3 pattern.
		if (armType > 3 && BtUtil.IsDebuffState("blind") == true)
			armType = 3;	// 입힐 공격 타입을 직선으로 가정
		switch (armType)
		{
		// The front cell plus the cells directly above and below.
		case 1:
		case 2:
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 1), BattleSetting.kAtackableCellColor);
			break;
		// The type 1 cells plus the two front diagonals.
		case 3:
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 1), BattleSetting.kAtackableCellColor);
			break;
		// All forward or vertical cells within a step distance (|dx| + |dy|) of 2.
		case 4:
		case 9:
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -2), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 2), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 1), BattleSetting.kAtackableCellColor);
			break;
		// All forward or vertical cells within a step distance of 3, e.g. (atkDir*2, -1) has
		// distance 3.
		case 5:
		case 7:
		case 8:
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -2), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 2), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 3, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -3), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 3), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -2), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 2), BattleSetting.kAtackableCellColor);
			break;
		// The distance-1 cells plus every forward or vertical cell at distance 3 to 5. Distance 2
		// is left out.
		case 6:
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 3, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -3), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 3), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -2), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 2), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 4, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -4), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 4), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 3, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 3, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -3), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 3), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, -2), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, 2), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 5, 0), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, -5), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(0, 5), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 4, -1), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 4, 1), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, -4), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir, 4), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 3, -2), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 3, 2), BattleSetting.kAtackableCellColor);
			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, -3), BattleSetting.kAtackableCellColor);
 			Pj1._battlePlayer._fieldMark.OnMark(heroPos + new BtPos(atkDir * 2, 3), BattleSetting.kAtackableCellColor);
			break;
		// Arm types outside 1–9 only trigger the assert and mark nothing.
		default:
			Util.Assert(false);
			break;
		}
	}
	
	/// <summary>
	/// Creates the actor copy lazily on the first Refresh of a turn and reuses it until Deactivate
	/// destroys it.
	/// </summary>
	Transform GetHeroFrameTr()
	{
		if (_heroFrameTr == null)
		{
			CreateTempHero();
			Util.Assert(_heroFrameTr != null);
		}
		return _heroFrameTr;
	}
	
	/// <summary>
	/// Builds the half-transparent, frozen copy of the actor shown at the standing position of the
	/// selected target group. It must not already exist, which the asserts check.
	/// </summary>
	void CreateTempHero()
	{
		Util.Assert(_heroFrameTr == null);
		Util.Assert(_heroModelGo == null);
		
		GameObject heroFrameGo = Util.CreateGameObject(ResourcesBundle.Load("Battle/BattleHeroFrame"), null, false);
		_heroFrameTr = heroFrameGo.transform;
		
		// Boosting된 polygon 처리를 위함.
		_heroFrameTr.FindChild("Fx/FXOBJ_Boosting").gameObject.SetActive(false);
		
		// The model is obtained from the game manager under the frame's Model child, and it must
		// go back through GiveBackHeroModel in Deactivate.
		_heroModelGo = Pj1._gameMgr.PopHeroModel(_heroFrameTr.FindChild("Model").gameObject, _actorHero._heroCode.ToString(), _actorHero._clothed_index, false, false, false, false);
		SkeletonAnimation heroModelSknAnm = _heroModelGo.transform.GetComponent<SkeletonAnimation>();
		heroModelSknAnm.skeleton.a = 0.5f;
		Ani.Stop(heroModelSknAnm);
		
		// Position and scale are copied from the actor so the copy faces the same way. It stays
		// hidden until Refresh places it.
		_heroFrameTr.position = _actorHero._heroCmpt.transform.position;
		_heroFrameTr.localScale = _actorHero._heroCmpt.transform.localScale;
		_heroFrameTr.gameObject.SetActive(false);
	}
	
	// pathFromRootTr에 roatTr의 이하 경로를 넣는다.
	bool IsActiveInHierarchy(string pathFromRootTr)
	{
		// Walks up from the node to the object named ActionSelect and fails on the first node
		// switched off by itself. The root and its parents are not checked, so these button states
		// stay readable in auto battle while the overlay is hidden. A path not found under _rootTr
		// makes tr null and throws.
		Transform tr = _rootTr.Find(pathFromRootTr);
		while (tr.gameObject.name != kRootTrName)
		{
			if (tr.gameObject.activeSelf == false)
				return false;
			tr = tr.parent;
		}
		Util.Assert(tr.gameObject.name == kRootTrName);
		return true;
	}
	
	/// <summary>
	/// True only when the skill button is enabled and its Select sprite is on. Refresh keeps
	/// exactly this state, so the result stands for the last Refresh choice.
	/// </summary>
	bool IsSpecialActionSelected()
	{
		switch (_actorHero._classType)
		{
		case BtUtil.kNearAtkHeroClassType:
		case BtUtil.kLongAtkHeroClassType:
			if (IsActiveInHierarchy("Type1/Bn_Action_UltimateSkill/Sprite_Disable") == false
					&& IsActiveInHierarchy("Type1/Bn_Action_UltimateSkill/Sprite_Select") == true)
				return true;
			break;
		case BtUtil.kMagicAtkClassType:
		case BtUtil.kSupporterClassType:
			if (IsActiveInHierarchy("Type2/Bn_Action_MagicSkill/Sprite_Disable") == false
					&& IsActiveInHierarchy("Type2/Bn_Action_MagicSkill/Sprite_Select") == true)
				return true;
			break;
		}
		return false;
	}
	
	/// <summary>
	/// Turns the current UI state into the final user_selection XML, with turn_count, the actor iid
	/// and one chosen action. It sends it to the turn state and then deactivates the page. The
	/// selected slot is found by scanning for the first visible Sprite_Select.
	/// </summary>
	void DoAction()
	{
		switch (_actorHero._classType)
		{
		case BtUtil.kNearAtkHeroClassType:
		case BtUtil.kLongAtkHeroClassType:
			{
				bool isSpecialAction = IsSpecialActionSelected();
				
				// If the table's u_skill is empty or "0", the normal attack's code "0" is
				// submitted even with the skill chosen.
				string actSkillCode = "0";
				if (isSpecialAction)
				{
					string specAtkSkillCode = TableData.GetStr("db_hero", _actorHero._heroCode.ToString(), "u_skill");
					if (specAtkSkillCode.Length > 0 && specAtkSkillCode != "0")
						actSkillCode = specAtkSkillCode;
				}
				
				int selTargetIdx = -1;
				for (int i = 0; i < kTargetMaxCnt; ++i)
				{
					if (IsActiveInHierarchy(string.Format("Hero_ActSel_{0}/Sprite_Select", i)) == true)
					{
						selTargetIdx = i;
						break;
					}
				}
						
				XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", actSkillCode));
				// Without a matching action, null is passed so the turn still advances.
				if (actionNode == null)	// 모종의 비정상 종료로 인해 굉장히 강제적으로 턴진행 시킴.
				{
					_turnStateObj.ProcessManualBattleTurn(null);
				}
				else
				{
					XmlDocument tempUserSelInfoDoc = new XmlDocument();
					XmlElement userSelEl = tempUserSelInfoDoc.AppendChild(tempUserSelInfoDoc.CreateElement("user_selection")) as XmlElement;
					userSelEl.SetAttribute("turn_count", _userSelInfoDoc.DocumentElement.Attributes["turn_count"].Value);
					XmlElement actorEl = userSelEl.AppendChild(tempUserSelInfoDoc.CreateElement("actor")) as XmlElement;
					actorEl.SetAttribute("iid", _actorHero._iid.ToString());

					// With no slot selected, the whole offered action is copied unchanged, with
					// all its targets.
					if (selTargetIdx == -1)
					{
						actorEl.AppendChild(tempUserSelInfoDoc.ImportNode(actionNode, true));
					}
					else
					{
						XmlElement actEl = actorEl.AppendChild(tempUserSelInfoDoc.CreateElement("action")) as XmlElement;
						actEl.SetAttribute("skill_code", actSkillCode);
						XmlElement tgetsEl = actEl.AppendChild(tempUserSelInfoDoc.CreateElement("targets")) as XmlElement;
						// Here the slot index counts targets groups, while Refresh counted target
						// elements. They line up when each group holds one target. An index out of
						// range is moved to the last group, e.g. index 5 with 3 groups becomes 2.
						int targetCnt = actionNode.SelectNodes("./targets").Count;
						Util.Assert(0 <= selTargetIdx && selTargetIdx < targetCnt);
						if(0 > selTargetIdx || selTargetIdx >= targetCnt)
						{
							selTargetIdx = targetCnt - 1;	
						}
						XmlNode selTargetNode = actionNode.SelectNodes("./targets")[selTargetIdx];
						tgetsEl.SetAttribute("actor_x", selTargetNode.Attributes["actor_x"].Value);
						tgetsEl.SetAttribute("actor_y", selTargetNode.Attributes["actor_y"].Value);
						XmlElement tgetEl = tgetsEl.AppendChild(tempUserSelInfoDoc.CreateElement("target")) as XmlElement;
						tgetEl.SetAttribute("iid", selTargetNode["target"].Attributes["iid"].Value);
					}
				
					StringBuilder retSelectionResult = new StringBuilder(tempUserSelInfoDoc.OuterXml);
					Util.Print(string.Format("BtActionSelectPage SelectResult\n{0}", retSelectionResult));
				
					_turnStateObj.ProcessManualBattleTurn(retSelectionResult);
				}
			}
			break;
		
		case BtUtil.kMagicAtkClassType:
			{
				bool isSpecialAction = IsSpecialActionSelected();
				// Magic actors default to the first group when no slot is selected, e.g. a normal
				// attack whose targets group had no target elements.
				int selTargetIdx = -1;
				for (int i = 0; i < kTargetMaxCnt; ++i)
				{
					if (IsActiveInHierarchy(string.Format("Hero_ActSel_{0}/Sprite_Select", i)) == true)
					{
						selTargetIdx = i;
						break;
					}
				}
				
				string actSkillCode = "0";
				if (isSpecialAction)
				{
					actSkillCode = TableData.GetStr("db_hero", _actorHero._heroCode.ToString(), "m_skill");
				}
				
				XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", actSkillCode));
				
				XmlDocument tempUserSelInfoDoc = new XmlDocument();
				XmlElement userSelEl = tempUserSelInfoDoc.AppendChild(tempUserSelInfoDoc.CreateElement("user_selection")) as XmlElement;
				userSelEl.SetAttribute("turn_count", _userSelInfoDoc.DocumentElement.Attributes["turn_count"].Value);
				XmlElement actorEl = userSelEl.AppendChild(tempUserSelInfoDoc.CreateElement("actor")) as XmlElement;
				actorEl.SetAttribute("iid", _actorHero._iid.ToString());
				
				XmlElement actEl = actorEl.AppendChild(tempUserSelInfoDoc.CreateElement("action")) as XmlElement;
				actEl.SetAttribute("skill_code", actSkillCode);

				// An action with no targets group is submitted with its skill_code only.
				int targetCnt = actionNode.SelectNodes("./targets").Count;
				if (targetCnt > 0)
				{
					if(selTargetIdx == -1)
					{
						selTargetIdx = 0;
					}
					Util.Assert(0 <= selTargetIdx && selTargetIdx < targetCnt);
					XmlNode selTargetNode = actionNode.SelectNodes("./targets")[selTargetIdx];
					
					XmlElement tgetsEl = actEl.AppendChild(tempUserSelInfoDoc.CreateElement("targets")) as XmlElement;
					tgetsEl.SetAttribute("actor_x", selTargetNode.Attributes["actor_x"].Value);
					tgetsEl.SetAttribute("actor_y", selTargetNode.Attributes["actor_y"].Value);
					// A group without a target element still sends the chosen standing position.
					if (selTargetNode["target"] != null)
					{
						XmlElement tgetEl = tgetsEl.AppendChild(tempUserSelInfoDoc.CreateElement("target")) as XmlElement;
						tgetEl.SetAttribute("iid", selTargetNode["target"].Attributes["iid"].Value);
					}
				}
				
				StringBuilder retSelectionResult = new StringBuilder(tempUserSelInfoDoc.OuterXml);
				Util.Print(string.Format("BtActionSelectPage SelectResult\n{0}", retSelectionResult));
				
				_turnStateObj.ProcessManualBattleTurn(retSelectionResult);
			}
			break;
			
		case BtUtil.kSupporterClassType:
			{
				// Supporters keep all of the action's groups unless their skill target can be
				// picked by hand.
				XmlDocument tempUserSelInfoDoc = new XmlDocument();
				XmlElement userSelEl = tempUserSelInfoDoc.AppendChild(tempUserSelInfoDoc.CreateElement("user_selection")) as XmlElement;
				userSelEl.SetAttribute("turn_count", _userSelInfoDoc.DocumentElement.Attributes["turn_count"].Value);
				XmlElement actorEl = userSelEl.AppendChild(tempUserSelInfoDoc.CreateElement("actor")) as XmlElement;
				actorEl.SetAttribute("iid", _actorHero._iid.ToString());
					
				bool isSpecialAction = IsSpecialActionSelected();
				if (isSpecialAction)
				{
					string actSkillCode = TableData.GetStr("db_hero", _actorHero._heroCode.ToString(), "m_skill");
					XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode(string.Format("./actor/action[@skill_code='{0}']", actSkillCode));
					string skillMetaTargetStr = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectSingleNode(string.Format("./res/table/row[@step='0'][@skill_code='{0}']", actSkillCode)).Attributes["target"].Value;
					
					// Hand-pickable skills submit just the selected group, chosen by the same slot
					// rules as magic actors.
					if (_supporterClassTargetSelectAvailableTargetStrList.Contains(skillMetaTargetStr))
					{
						int selTargetIdx = -1;
						for (int i = 0; i < kTargetMaxCnt; ++i)
						{
							if (IsActiveInHierarchy(string.Format("Hero_ActSel_{0}/Sprite_Select", i)) == true)
							{
								selTargetIdx = i;
								break;
							}
						}
						
						XmlElement actEl = actorEl.AppendChild(tempUserSelInfoDoc.CreateElement("action")) as XmlElement;
						actEl.SetAttribute("skill_code", actSkillCode);

						int targetCnt = actionNode.SelectNodes("./targets").Count;
						if (targetCnt > 0)
						{
							if(selTargetIdx == -1)
							{
								selTargetIdx = 0;
							}
							Util.Assert(0 <= selTargetIdx && selTargetIdx < targetCnt);
							XmlNode selTargetNode = actionNode.SelectNodes("./targets")[selTargetIdx];
							
							XmlElement tgetsEl = actEl.AppendChild(tempUserSelInfoDoc.CreateElement("targets")) as XmlElement;
							tgetsEl.SetAttribute("actor_x", selTargetNode.Attributes["actor_x"].Value);
							tgetsEl.SetAttribute("actor_y", selTargetNode.Attributes["actor_y"].Value);
							if (selTargetNode["target"] != null)
							{
								XmlElement tgetEl = tgetsEl.AppendChild(tempUserSelInfoDoc.CreateElement("target")) as XmlElement;
								tgetEl.SetAttribute("iid", selTargetNode["target"].Attributes["iid"].Value);
							}
						}
					}
					else
					{
						// Fixed-target skills are copied in full from the offered selection.
						actorEl.AppendChild(tempUserSelInfoDoc.ImportNode(actionNode, true));
					}
				}
				else
				{
					// A normal supporter action is looked up by skill_code 0. If it is missing,
					// ImportNode is given null.
					XmlNode actionNode = _userSelInfoDoc.DocumentElement.SelectSingleNode("./actor/action[@skill_code='0']");
					actorEl.AppendChild(tempUserSelInfoDoc.ImportNode(actionNode, true));
				}
				
				StringBuilder retSelectionResult = new StringBuilder(tempUserSelInfoDoc.OuterXml);
				Util.Print(string.Format("BtActionSelectPage SelectResult\n{0}", retSelectionResult));
				
				_turnStateObj.ProcessManualBattleTurn(retSelectionResult);
			}
			break;
		
		default:
			Util.Assert(false);
			break;
		}
		
		// Runs after the reply was handed over, including the forced null case, so the page is
		// always closed once an action is submitted.
		Deactivate();
	}
	
	/// <summary>
	/// IsActiveInHierarchy stops its upward walk at the object with this name, which must be the
	/// name of _rootTr.
	/// </summary>
	static readonly string kRootTrName = "ActionSelect";
	
	/// <summary>
	/// The ActionSelect object found in Init. Every path looked up elsewhere is relative to it.
	/// </summary>
	Transform	_rootTr;
	bool		_isActive = false;
	
	BtTurnState	_turnStateObj;
	
	/// <summary>
	/// Offered choices for the current turn, kept from Activate until Deactivate. Refresh,
	/// GetSelectableTargetIidList and DoAction all re-query it instead of caching results.
	/// </summary>
	XmlDocument		_userSelInfoDoc;
	BtHero			_actorHero;
	
	/// <summary>
	/// The frame and the model of the actor copy, created together in CreateTempHero and released
	/// together in Deactivate.
	/// </summary>
	Transform	_heroFrameTr;
	GameObject	_heroModelGo;
	
	static Dictionary<string, int>		ProcessedEffectSoundNameDict;
	
	/// <summary>
	/// World positions of the seven slots from the untouched layout, indexed 0 to 6.
	/// </summary>
	List<Vector3>	_selHeroPosList = new List<Vector3>();
	
	List<GameObject>				_shadowGoList = new List<GameObject>();	// Dim처리를 한 것을 되돌리기 위함.
	
	/// <summary>
	/// Bone animation objects switched off by dimming, including the background's from Activate.
	/// Each is re-enabled by RevertSmoothMovesObj.
	/// </summary>
	List<GameObject>				_offedSmoothMovesObjList = new List<GameObject>();
	
	Vector3		_deselectedPortraitScale		= new Vector3(0.82978725f, 0.82978725f, 0.82978725f);
	
	/// <summary>
	/// Filled by Init. Checked by OnClick, GetSelectableTargetIidList, Refresh and DoAction to
	/// decide whether a supporter skill lets the player pick one target.
	/// </summary>
	List<string>	_supporterClassTargetSelectAvailableTargetStrList = new List<string>();
	
}
