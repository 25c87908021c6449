/*
 * Shows a team's heroes as buttons on a three-column grid inside a tooltip, and opens a detail
 * tooltip for the hero whose button is clicked. Each Init variant gets the team from a different
 * source: a server request answered through a game event, an expedition team with XML, an arena
 * XML response, or in-memory hero and item lists. Every variant fills _heroInfoDic, which maps
 * each grid button object to a Hero record, and then draws the buttons. OnClick and HeroInfoView
 * read that map. HeroInfoHandler clears the selection mark when a detail tooltip closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Call exactly one Init variant before use and Uninit when done; Uninit destroys the frame
/// objects, so Active and Deactive must not be called after it.
/// </summary>
public class CommonUnit
{
	/// <summary>
	/// Per-button record of a hero; which fields are filled depends on the Init path that built it,
	/// and HeroInfoView picks its tooltip from that.
	/// </summary>
	private class Hero
	{
		public uint code;
		public int level;
		public int clothesIndex;
		public bool leader;
		/// <summary>
		/// Hero node from the response's hero list, set by the XML paths; UnitView draws from it
		/// when it is not null.
		/// </summary>
		public XmlNode heroInfo;
		/// <summary>
		/// Hero data matched by id in SetDrawParameterData; used by UnitView when heroInfo is null.
		/// </summary>
		public HeroData.Hero hero;
		/// <summary>
		/// Items whose _heroId matches, set only by SetDrawParameterData; an empty list when
		/// nothing matches.
		/// </summary>
		public List<ItemData.Item> itemList;

		/// <summary>
		/// Item nodes whose hero_id matches this hero, filled by RecieveUnitInfo.
		/// </summary>
		public List<XmlNode> heroItemList = new List<XmlNode>();
		
		/// <summary>
		/// Starts empty and is replaced only when SetMonsterUnitInfo finds the hero's node; it is
		/// passed to the wanted-info tooltip.
		/// </summary>
		public Dictionary<string, int> finalStatsBonus = new Dictionary<string, int>();
	}

	public delegate void OpenOnTooltip(GameObject tooltipGo);
	public delegate void CloseOnTooltip();
	/// <summary>
	/// Only the first Init stores these; _closeOnTooltip runs on Bn_Tooltip_Close, and Uninit
	/// clears both.
	/// </summary>
	public OpenOnTooltip _openOnTooltip;
	public CloseOnTooltip _closeOnTooltip;

	private string _targetId = string.Empty;
	private bool _isActive;
	/// <summary>
	/// When true, grid columns are mirrored (x becomes 2 - x) and thumbnails are flipped, so the
	/// team faces the other way.
	/// </summary>
	private bool _isReverse;
	/// <summary>
	/// When true, hero tooltips open at the unit tooltip's own position instead of beside it.
	/// </summary>
	private bool _isCompare;
	/// <summary>
	/// Set only by SetMonsterUnitInfo; switches HeroInfoView to the wanted-info tooltip built from
	/// code, level, skin and bonus.
	/// </summary>
	private bool _wantedInfo;
	/// <summary>
	/// Keys are the grid button objects, so OnClick can look up a clicked object directly; a cell
	/// can hold at most one hero.
	/// </summary>
	private Dictionary<GameObject, Hero> _heroInfoDic = new Dictionary<GameObject, Hero>();
	private CommonTooltip _tooltip;
	private GameObject _tooltipGo;
	private GameObject _unitInfoGo;
	/// <summary>
	/// Button whose selection mark is shown and the tooltip opened for it; both are null when
	/// nothing is selected.
	/// </summary>
	private GameObject _selectedBtn;
	private CommonTooltip _selectedTooltip;
	private bool _tooltipRemoveWhen_Bn_Hero_clicked = true;

	/// <summary>
	/// Request-based setup: it shows the name and sends the request, then stays inactive until
	/// OnGameEvent receives the answer.
	/// </summary>
	public void Init(CommonTooltip tooltip, OpenOnTooltip openOnTooltip, CloseOnTooltip closeOnTooltip, string targetId, string name, string level
		, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true)
	{
		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();
		_openOnTooltip = openOnTooltip;
		_closeOnTooltip = closeOnTooltip;
		_targetId = targetId;
		_unitInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameUnitInfoGo);
		_isReverse = isReverse;
		_isCompare = isCompare;
		
		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;
		_heroInfoDic = new Dictionary<GameObject, Hero>();
		
		// A null level or name falls back to the local user's level and id; for example, level
		// "12" with name "Kim" gives "Lv12 Kim".
		string targetName = string.Format("Lv{0} {1}", (level == null) ? GameData._userData._level.ToString() : level, (name == null) ? GameData._userData._userSid : name);
		_unitInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = targetName;
		
		// Must run after _targetId is set, because the request carries that id.
		RequestUnitInfo();

		// Handlers are registered on every Init path and removed only in Uninit.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	/// <summary>
	/// Expedition setup: the title uses the leader hero's level and table name, and buttons are
	/// drawn directly from the team without a server round trip.
	/// </summary>
	public void Init(CommonTooltip tooltip, TeamData.Team team, XmlNode teamNode
		, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true)
	{
		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();
		_unitInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameUnitInfoGo);
		_isReverse = isReverse;
		_isCompare = isCompare;

		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;
		_heroInfoDic = new Dictionary<GameObject, Hero>();

		// Assumes the leader id is among the displayed heroes.
		TeamData.Team.DpHero leaderHero = team.GetDpHero(team._leaderHeroId);
		string heroName = TableData.GetStr(TableData.DB.hero, leaderHero._code.ToString(), "name");
		string targetName = string.Format("Lv{0} {1}", leaderHero._level, heroName);
		_unitInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = targetName;

		SetMonsterUnitInfo(team, teamNode);
		// Active also overwrites Label_Unit with the team filter text.
		Active();

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	/// <summary>
	/// Arena setup: builds from an already received response and picks the team whose id attribute
	/// equals unitId.
	/// </summary>
	public void Init(CommonTooltip tooltip, XmlNode resNode, string unitId, string name, string level
		, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true)
	{
		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();
		_unitInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameUnitInfoGo);
		_isReverse = isReverse;
		_isCompare = isCompare;

		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;
		_heroInfoDic = new Dictionary<GameObject, Hero>();

		string targetName = string.Format("Lv{0} {1}", level, name);
		_unitInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = targetName;

		// The unit label text comes from the text table under a key built from the unit id.
		string unitKey = string.Format("advanced_arena_unit_{0}", unitId);
		_unitInfoGo.transform.Find("Label_Unit").GetComponent<UILabel>().text = TableData.GetStr(TableData.DB.text_ui, unitKey, "text");
		RecieveUnitInfo(resNode, "adv_pvp_team_info/adv_pvp_teams/adv_pvp_team", "adv_pvp_team_info/adv_pvp_teams/adv_pvp_team/hero", "adv_pvp_team_info/herolist/hero", "adv_pvp_team_info/item_hero/item", unitId);
		
		// The map must be filled before UnitView, which draws only the entries present in it.
		UnitView();

		_isActive = true;
		_unitInfoGo.SetActive(true);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	/// <summary>
	/// Setup from in-memory data; the caller supplies the titles.
	/// </summary>
	public void InitParameterData(CommonTooltip tooltip, int teamIndex, TeamData.Team team, List<HeroData.Hero> heroList, List<ItemData.Item> itemList
		, string popupName, string popupUnitName
		, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true)
	{
		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();
		_unitInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameUnitInfoGo);
		_isReverse = isReverse;
		_isCompare = isCompare;

		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;
		_heroInfoDic = new Dictionary<GameObject, Hero>();

		SetDrawParameterData(team, heroList, itemList);

		// Redraws the entries whose HeroData was found, this time with their skin index;
		// SetDrawParameterData drew them with skin 0.
		UnitView();

		_isActive = true;
		_unitInfoGo.SetActive(true);

		// Set after UnitView and not passed through Active, so the caller's unit label is kept.
		_unitInfoGo.transform.Find("Label_Name").GetComponent<UILabel>().text = popupName;
		_unitInfoGo.transform.Find("Label_Unit").GetComponent<UILabel>().text = popupUnitName;

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	/// <summary>
	/// Unregisters handlers first so no click or event reaches the object while its fields are
	/// being nulled.
	/// </summary>
	public void Uninit()
	{
		_isActive = false;
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_openOnTooltip = null;
		_closeOnTooltip = null;

		_heroInfoDic.Clear();
		_heroInfoDic = null;
		_selectedBtn = null;
		_selectedTooltip = null;

		GameObject.Destroy(_unitInfoGo);
		_unitInfoGo = null;

		GameObject.Destroy(_tooltipGo);
		_tooltipGo = null;
		_tooltip = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}
	
	/// <summary>
	/// Formats the filter text with team number 1 and shows the frame; an open hero tooltip is
	/// unaffected.
	/// </summary>
	public void Active()
	{
		_isActive = true;
		_unitInfoGo.transform.Find("Label_Unit").GetComponent<UILabel>().text = string.Format(TableData.GetStr(TableData.DB.text_ui, "text_filter_team", "text"), 1);
		_unitInfoGo.SetActive(true);
	}

	/// <summary>
	/// Hides the frame and forgets the selection without closing any hero tooltip that is open.
	/// </summary>
	public void Deactive()
	{
		_isActive = false;
		_selectedBtn = null;
		_selectedTooltip = null;
		_unitInfoGo.SetActive(false);
	}

	/// <summary>
	/// Handles only the team info response, and only while inactive; once Active has run, later
	/// responses are ignored and return false.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (IsActive() == true)
			return false;

		switch (gameEvent)
		{
			case Pj1.GameEvent.PvpTeamInfoOutput:
				{
					XmlDocument doc = eventData as XmlDocument;
					XmlNode resNode = doc.DocumentElement;
					// This response lays out the default paths: teams/team, herolist/hero and
					// item_hero/item.
					RecieveUnitInfo(resNode, "teams/team", "teams/team/hero", "herolist/hero", "item_hero/item");
					UnitView();
					Active();
					return true;
				}
		}
		return false;
	}

	/// <summary>
	/// Ignores clicks while inactive, so nothing opens before the request-based path has received
	/// its data.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
			return;

		// With nothing selected, for example after a tooltip closed, every mark is cleared so no
		// stale highlight stays.
		if (_selectedBtn == null)
		{
			foreach (var pair in _heroInfoDic)
			{
				if (pair.Key.transform.Find("Sprite_box_select") != null)
					pair.Key.transform.Find("Sprite_box_select").gameObject.SetActive(false);
			}
		}

		switch (uiObj.name)
		{
			case "Bn_Tooltip_Close":
				if (_closeOnTooltip != null)
					_closeOnTooltip();
				break;

			default:
				{
					// Only buttons in the map open a tooltip, and clicking the already selected
					// button does nothing.
					if (true == _heroInfoDic.ContainsKey(uiObj))
					{
						if (_selectedBtn != uiObj)
							HeroInfoView(uiObj);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Draws each team hero on its grid button and builds its record from the matching HeroData and
	/// items.
	/// </summary>
	public void SetDrawParameterData(TeamData.Team team, List<HeroData.Hero> heroList, List<ItemData.Item> itemList)
	{
		for (int i = 0; i < team._dpHeroList.Count; i++)
		{
			TeamData.Team.DpHero hero = team._dpHeroList[i];

			int x = hero._pos._x;
			int y = hero._pos._y;
			// Mirrors the column: x 0 becomes 2, 1 stays 1, and 2 becomes 0.
			if (_isReverse == true)
				x = 2 - x;

			string posKey = string.Format("Bn_Hero_{0}_{1}", x, y);
			GameObject heroInfoBtn = _unitInfoGo.transform.Find(posKey).gameObject;

			string heroLevelStr = string.Format("Lv{0}", hero._level);
			string heroThumb = string.Format("thumb{0:000}", Util.GetHeroPersonCode(hero._code));
			string key = TableData.MakeKey(hero._code.ToString());
			int heroClass = TableData.GetInt(TableData.DB.hero, key, "class");
			string spriteClassName = Util.GetHeroClassSpriteName(heroClass);
			string spriteGradeName = Util.GetHeroGradeSpriteName(hero._code.ToString());
			string spriteGradeBgName = Util.GetHeroGradeBgSpriteName(hero._code.ToString());

			Util.SetHeroThumb(heroInfoBtn.transform.FindChild("Info/Sprite_Thumb").GetComponent<UITexture>(), heroThumb, 0, UIDrawCall.Clipping.AlphaClip);
			heroInfoBtn.transform.FindChild("Info/Sprite_Class").GetComponent<UISprite>().spriteName = spriteClassName;
			heroInfoBtn.transform.FindChild("Info/Sprite_Grade").GetComponent<UISprite>().spriteName = spriteGradeName;
			heroInfoBtn.transform.FindChild("Info/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = spriteGradeBgName;
			heroInfoBtn.transform.FindChild("Info/Label_Level").GetComponent<UILabel>().text = heroLevelStr;
			bool isLeader = hero._id == team._leaderHeroId;
			heroInfoBtn.transform.FindChild("Info/Sprite_Leader").gameObject.SetActive(isLeader);

			if (_isReverse == true)
				heroInfoBtn.transform.Find("Info/Sprite_Thumb").localEulerAngles = new Vector3(0, 180, 0);

			heroInfoBtn.SetActive(true);
			heroInfoBtn.transform.Find("Info").gameObject.SetActive(true);

			Hero monsterHero = new Hero();
			monsterHero.code = hero._code;
			monsterHero.level = hero._level;
			monsterHero.clothesIndex = hero._clothesIndex;
			monsterHero.leader = isLeader;

			monsterHero.itemList = new List<ItemData.Item>();

			// Takes the first hero with the same _id; with no match, hero stays null.
			for (int j = 0; j < heroList.Count; j++)
			{
				if (heroList[j]._id == hero._id)
				{
					monsterHero.hero = heroList[j];
					break;
				}
			}

			for (int j = 0; j < itemList.Count; j++)
			{
				if (itemList[j]._heroId == hero._id)
				{
					monsterHero.itemList.Add(itemList[j]);
				}
			}

			// Dictionary.Add throws if two heroes map to the same button.
			_heroInfoDic.Add(heroInfoBtn, monsterHero);
		}
	}

	/// <summary>
	/// Every element of _dpHeroList must be an ExpeditionEnemy, or the foreach cast throws.
	/// </summary>
	public void SetMonsterUnitInfo(TeamData.Team team, XmlNode teamNode)
	{
		_wantedInfo = true;
		foreach (ExpeditionEnemy hero in team._dpHeroList)
		{
			// Positions are shifted left by four, so x 4 maps to column 0 and x 6 to column 2; no
			// mirroring is applied to the column.
			string posKey = string.Format("Bn_Hero_{0}_{1}", hero._pos._x - 4, hero._pos._y);
			GameObject heroInfoBtn = _unitInfoGo.transform.Find(posKey).gameObject;

			string heroLevelStr = string.Format("Lv{0}", hero._level);
			string heroThumb = string.Format("thumb{0:000}", Util.GetHeroPersonCode(hero._code));
			string key = TableData.MakeKey(hero._code.ToString());
			int heroClass = TableData.GetInt(TableData.DB.hero, key, "class");
			string spriteClassName = Util.GetHeroClassSpriteName(heroClass);
			string spriteGradeName = Util.GetHeroGradeSpriteName(hero._code.ToString());
			string spriteGradeBgName = Util.GetHeroGradeBgSpriteName(hero._code.ToString());

			Util.SetHeroThumb(heroInfoBtn.transform.FindChild("Info/Sprite_Thumb").GetComponent<UITexture>(), heroThumb, 0, UIDrawCall.Clipping.AlphaClip);
			heroInfoBtn.transform.FindChild("Info/Sprite_Class").GetComponent<UISprite>().spriteName = spriteClassName;
			heroInfoBtn.transform.FindChild("Info/Sprite_Grade").GetComponent<UISprite>().spriteName = spriteGradeName;
			heroInfoBtn.transform.FindChild("Info/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = spriteGradeBgName;
			heroInfoBtn.transform.FindChild("Info/Label_Level").GetComponent<UILabel>().text = heroLevelStr;
			bool isLeader = hero._id == team._leaderHeroId;
			heroInfoBtn.transform.FindChild("Info/Sprite_Leader").gameObject.SetActive(isLeader);

			if (_isReverse == true)
				heroInfoBtn.transform.Find("Info/Sprite_Thumb").localEulerAngles = new Vector3(0, 180, 0);

			heroInfoBtn.SetActive(true);
			heroInfoBtn.transform.Find("Info").gameObject.SetActive(true);

			Hero monsterHero = new Hero();
			monsterHero.code = hero._code;
			monsterHero.level = hero._level;
			monsterHero.clothesIndex = hero._clothesIndex;
			monsterHero.leader = isLeader;

			// With a null teamNode, or no node whose id matches, heroInfo stays null and the bonus
			// stays empty.
			if (teamNode != null)
			{
				XmlNodeList teamList = teamNode.SelectNodes("hero");
				foreach (XmlNode node in teamList)
				{
					if (hero._id.ToString() == node.Attributes["id"].Value)
					{
						monsterHero.heroInfo = node;
						monsterHero.finalStatsBonus = hero.GetBonusDic();
						break;
					}
				}
			}

			_heroInfoDic.Add(heroInfoBtn, monsterHero);
		}
	}

	private void RequestUnitInfo()
	{
		Pj1.RequestWww("team_info", Protocol.PvpTeamInfo.MakeInput(_targetId));
	}

	/// <summary>
	/// Parses a team and its heroes from XML into the map without drawing; UnitView draws them
	/// afterwards.
	/// </summary>
	private void RecieveUnitInfo(XmlNode resNode, string teamNodePath = "teams/team", string teamHeroNodePath = "teams/team/hero", string heroNodeListPath = "herolist/hero", string heroItemNodeListPath = "item_hero/item", string unitId = null)
	{
		XmlNode teamNode = resNode.SelectSingleNode(teamNodePath);
		// Without unitId, or if no team id matches, the first team node is used.
		if (unitId != null)
		{
			XmlNodeList teamNodeList = resNode.SelectNodes(teamNodePath);
			foreach (XmlNode node in teamNodeList)
			{
				if (node.Attributes["id"].Value == unitId)
				{
					teamNode = node;
					break;
				}
			}
		}

		// Hero children of the chosen team supply id and grid x and y.
		XmlNodeList heroNodeList = teamNode.SelectNodes("hero");
		XmlNodeList infoHeroNodeList = resNode.SelectNodes(heroNodeListPath);
		XmlNodeList infoHeroItemNodeList = resNode.SelectNodes(heroItemNodeListPath);

		foreach (XmlNode node in heroNodeList)
		{
			string heroId = node.Attributes["id"].Value;
			int x = Convert.ToInt32(node.Attributes["x"].Value);
			int y = Convert.ToInt32(node.Attributes["y"].Value);

			if (_isReverse == true)
				x = 2 - x;

			string posKey = string.Format("Bn_Hero_{0}_{1}", x, y);

			Hero monsterHero = new Hero();

			foreach (XmlNode infoHeroNode in infoHeroNodeList)
			{
				if (heroId == infoHeroNode.Attributes["id"].Value)
				{
					monsterHero.heroInfo = infoHeroNode;
					// skin_code must be numeric, or Convert.ToInt32 throws.
					monsterHero.clothesIndex = Convert.ToInt32(infoHeroNode.Attributes["skin_code"].Value);
					break;
				}
			}

			foreach (XmlNode infoHeroItemNode in infoHeroItemNodeList)
			{
				if (heroId == infoHeroItemNode.Attributes["hero_id"].Value)
				{
					monsterHero.heroItemList.Add(infoHeroItemNode);
				}
			}

			// The team's leader_hero_id attribute is required, because it is read for every hero.
			monsterHero.leader = (heroId == teamNode.Attributes["leader_hero_id"].Value);

			GameObject heroInfoBtn = _unitInfoGo.transform.Find(posKey).gameObject;

			_heroInfoDic.Add(heroInfoBtn, monsterHero);
		}
	}

	/// <summary>
	/// Draws each map entry from its XML node when present, otherwise from its HeroData; entries
	/// with neither are left as they are.
	/// </summary>
	private void UnitView()
	{
		foreach (var pair in _heroInfoDic)
		{
			GameObject heroInfoBtn = pair.Key;

			// The XML path wins, so an entry with both sources is drawn from the node.
			if (pair.Value.heroInfo != null)
			{
				XmlNode heroInfoNode = pair.Value.heroInfo;
				string heroCode = heroInfoNode.Attributes["code"].Value;
				string heroLevelStr = string.Format("Lv{0}", heroInfoNode.Attributes["level"].Value);
				string heroThumb = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(heroCode, false), true);
				string key = TableData.MakeKey(heroCode);
				int heroClass = TableData.GetInt(TableData.DB.hero, key, "class");
				string spriteClassName = Util.GetHeroClassSpriteName(heroClass);
				string spriteGradeName = Util.GetHeroGradeSpriteName(heroCode.ToString());
				string spriteGradeBgName = Util.GetHeroGradeBgSpriteName(heroCode.ToString());

				Util.SetHeroThumb(heroInfoBtn.transform.FindChild("Info/Sprite_Thumb").GetComponent<UITexture>(), heroThumb, pair.Value.clothesIndex, UIDrawCall.Clipping.AlphaClip);
				heroInfoBtn.transform.FindChild("Info/Sprite_Class").GetComponent<UISprite>().spriteName = spriteClassName;
				heroInfoBtn.transform.FindChild("Info/Sprite_Grade").GetComponent<UISprite>().spriteName = spriteGradeName;
				heroInfoBtn.transform.FindChild("Info/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = spriteGradeBgName;
				heroInfoBtn.transform.FindChild("Info/Label_Level").GetComponent<UILabel>().text = heroLevelStr;
				heroInfoBtn.transform.FindChild("Info/Sprite_Leader").gameObject.SetActive(pair.Value.leader);

				if (_isReverse == true)
					heroInfoBtn.transform.Find("Info/Sprite_Thumb").localEulerAngles = new Vector3(0, 180, 0);

				heroInfoBtn.SetActive(true);
				heroInfoBtn.transform.Find("Info").gameObject.SetActive(true);
			}
			else if (pair.Value.hero != null)
			{
				// Path taken by entries built by SetDrawParameterData that found a matching
				// HeroData.
				string heroLevelStr = string.Format("Lv{0}", pair.Value.hero._level);
				string heroThumb = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(pair.Value.hero._code), true);
				int heroClass = TableData.GetInt(TableData.DB.hero, pair.Value.hero._code.ToString(), "class");
				string spriteClassName = Util.GetHeroClassSpriteName(heroClass);
				string spriteGradeName = Util.GetHeroGradeSpriteName(pair.Value.hero._code.ToString());
				string spriteGradeBgName = Util.GetHeroGradeBgSpriteName(pair.Value.hero._code.ToString());

				Util.SetHeroThumb(heroInfoBtn.transform.FindChild("Info/Sprite_Thumb").GetComponent<UITexture>(), heroThumb, pair.Value.clothesIndex, UIDrawCall.Clipping.AlphaClip);
				heroInfoBtn.transform.FindChild("Info/Sprite_Class").GetComponent<UISprite>().spriteName = spriteClassName;
				heroInfoBtn.transform.FindChild("Info/Sprite_Grade").GetComponent<UISprite>().spriteName = spriteGradeName;
				heroInfoBtn.transform.FindChild("Info/Sprite_Grade_Bg").GetComponent<UISprite>().spriteName = spriteGradeBgName;
				heroInfoBtn.transform.FindChild("Info/Label_Level").GetComponent<UILabel>().text = heroLevelStr;
				heroInfoBtn.transform.FindChild("Info/Sprite_Leader").gameObject.SetActive(pair.Value.leader);

				if (_isReverse == true)
					heroInfoBtn.transform.Find("Info/Sprite_Thumb").localEulerAngles = new Vector3(0, 180, 0);

				heroInfoBtn.SetActive(true);
				heroInfoBtn.transform.Find("Info").gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Moves the selection mark to the clicked button, places a detail tooltip and opens the kind
	/// that matches how the record was built.
	/// </summary>
	private void HeroInfoView(GameObject key)
	{
		if (_selectedBtn != null)
			_selectedBtn.transform.Find("Sprite_box_select").gameObject.SetActive(false);

		if (key.transform.Find("Sprite_box_select") != null)
			key.transform.Find("Sprite_box_select").gameObject.SetActive(true);
		_selectedBtn = key;

		Hero heroInfo = _heroInfoDic[key];

		Vector3 tooltipPos = new Vector3();

		// Compare mode stacks the new tooltip on the unit tooltip.
		if (true == _isCompare)
		{
			tooltipPos = _tooltipGo.transform.localPosition;
		}
		else
		{
			// A centered unit tooltip is moved left and the detail goes right; otherwise the
			// detail takes the side the unit tooltip is not on.
			if (_tooltipGo.transform.localPosition == CommonUi._tooltipCenterPos)
			{
				tooltipPos = CommonUi._tooltipRightPos;
				_tooltipGo.transform.localPosition = CommonUi._tooltipLeftPos;
			}
			else
			{
				tooltipPos = (_tooltipGo.transform.localPosition == CommonUi._tooltipLeftPos) ?
							 CommonUi._tooltipRightPos : CommonUi._tooltipLeftPos;
			}
		}

		// Non-wanted records use the item tooltip when both HeroData and its item list exist,
		// otherwise the XML hero tooltip.
		if (_wantedInfo == false)
		{
			// itemList is non-null only on the parameter path, so XML-built records fall to the
			// else branch.
			if (heroInfo.hero != null && heroInfo.itemList != null)
			{
				var tooltip = new CommonTooltip();
				tooltip.Init(_tooltipGo.transform.parent.gameObject, tooltipPos, _tooltip._useOppositeSideAdditionalView, false);
				tooltip._onCloseHandler = HeroInfoHandler;
				tooltip.SetFrameHeroInfoWithItem(new CommonHeroInfo(), heroInfo.hero, heroInfo.itemList, _tooltipRemoveWhen_Bn_Hero_clicked, _isReverse);

				_selectedTooltip = tooltip;
			}
			else
			{
				var tooltip = new CommonTooltip();
				tooltip.Init(_tooltipGo.transform.parent.gameObject, tooltipPos, _tooltip._useOppositeSideAdditionalView, false);
				// The close handler clears the selection mark when this tooltip closes, as it does
				// for the item tooltip.
				tooltip._onCloseHandler = HeroInfoHandler;
				tooltip.SetFrameHeroInfo(new CommonHeroInfo(), heroInfo.heroInfo, heroInfo.heroItemList, _tooltipRemoveWhen_Bn_Hero_clicked, _isReverse);

				_selectedTooltip = tooltip;
			}
		}
		else
		{
			// Builds a temporary HeroData from the record so the wanted tooltip can show stats
			// with the bonus applied.
			var heroData = new HeroData.Hero();
			heroData._code = heroInfo.code;
			heroData._level = heroInfo.level;
			heroData._clothesIndex = heroInfo.clothesIndex;
			heroData.SetFinalStatsBonusRate(heroInfo.finalStatsBonus);

			var tooltip = new CommonTooltip();
			tooltip.Init(_tooltipGo.transform.parent.gameObject, tooltipPos, false, false);
			tooltip._onCloseHandler = HeroInfoHandler;
			tooltip.SetFrameWantedInfo(new CommonWantedInfo(), heroData, true, true);

			_selectedTooltip = tooltip;
		}
	}

	/// <summary>
	/// Clears the mark only if the closing tooltip is still the current selection, but resets the
	/// selection in either case, so the next click clears every mark.
	/// </summary>
	private void HeroInfoHandler(CommonTooltip tooltip)
	{
		if (_selectedBtn != null && _selectedTooltip == tooltip)
			_selectedBtn.transform.Find("Sprite_box_select").gameObject.SetActive(false);

		// Detaches itself so a tooltip that closes again does not call back into this object.
		tooltip._onCloseHandler = null;
		_selectedBtn = null;
		_selectedTooltip = null;
	}
}
