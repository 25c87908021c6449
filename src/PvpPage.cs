/*
 * Runs the arena screen. It builds its UI under one page object and asks the server for arena info
 * on each activation, then fills the ranking, reward and friend-ranking tabs from the XML replies
 * that arrive through OnGameEvent. The player steps through teams with left and right buttons. The
 * fight button compares the ticket count with an event-adjusted cost before it requests a battle
 * start, and that reply fills the result page's pre-battle hero stats and hands control to the
 * battle page. Arena numbers live in static PvpData fields, so the reward button and the fight
 * check only see current values after a pvp_info reply has been parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PvpPage : BasePage {
	/// <summary>
	/// Root of the page's UI; every Find path below is relative to it, and Uninit destroys it.
	/// </summary>
	private GameObject _pageGo = null;

	/// <summary>
	/// Tab content panels; TabManager shows each one only while its On button is active.
	/// </summary>
	private GameObject _tabRank = null;
	private GameObject _tabReward = null;
	private GameObject _tabRankFriend = null;
	/// <summary>
	/// Each tab has an Off button that is clicked to select it and an On button that shows it as
	/// selected; TabManager keeps each pair opposite.
	/// </summary>
	private GameObject _btnRankOff = null;
	private GameObject _btnRankOn = null;
	private GameObject _btnRewardOff = null;
	private GameObject _btnRewardOn = null;
	private GameObject _btnRankFriendOff = null;
	private GameObject _btnRankFriendOn = null;

	/// <summary>
	/// Shows the ticket cost of a fight; Activate and every Update recompute it from events.
	/// </summary>
	private UILabel _fightBnLabel = null;

	/// <summary>
	/// Hero model clones spawned by UnitView; they are destroyed whenever the team view is rebuilt,
	/// the page is deactivated or uninitialised.
	/// </summary>
	private List<GameObject> _heroGoList = new List<GameObject>();
	/// <summary>
	/// Index into GameData._teamData._teamList of the team shown and sent to battle; Deactivate
	/// does not reset it, so the same team is shown on the next Activate.
	/// </summary>
	private int _curUnitIndex = 0;

	private VerticalScroll _rankList = null;
	private VerticalScroll _friendRankList = null;

	/// <summary>
	/// Ranking cell currently highlighted by OnClickRankCell; Deactivate unselects it and clears
	/// it.
	/// </summary>
	private PvPRankCell _rankCell = null;

	public PvpBattlePage _pvpBattlePage = null;
	public PvpBattleResultPage _pvpBattleResultPage = null;

	public XmlDocument _pvpMatchfindOutputDoc = null;
	public XmlDocument _pvpTargetListOutputDoc = null;

	public override string GetPageName() {
		return "PvpPage";
	}

  // Public methods.
	public override void Init() {
		base.Init();
		_pageGo = Util.AddUiPage(14, "UiPage/UI_PvPArena");
		// Hidden until Activate shows it.
		_pageGo.SetActive(false);

		// The battle and result sub-pages are created once here and receive this page in their
		// Init.
		_pvpBattlePage = new PvpBattlePage();
		_pvpBattlePage.Init(this);

		_pvpBattleResultPage = new PvpBattleResultPage();
		_pvpBattleResultPage.Init(this);

		// Each scroll list wraps the ScrollView inside its own tab panel.
		_rankList = new VerticalScroll();
		_rankList.Init(_pageGo.transform.Find("Anchor/Tab_Ranking/ScrollView").gameObject);

		_friendRankList = new VerticalScroll();
		_friendRankList.Init(_pageGo.transform.Find("Anchor/Tab_Ranking_Friend/ScrollView").gameObject);

		_tabRank = _pageGo.transform.Find("Anchor/Tab_Ranking").gameObject;
		_tabReward = _pageGo.transform.Find("Anchor/Tab_Ranking_Reward").gameObject;
		_tabRankFriend = _pageGo.transform.Find("Anchor/Tab_Ranking_Friend").gameObject;

		_btnRankOff = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Ranking_Off").gameObject;
		_btnRankOn = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Ranking_On").gameObject;
		_btnRewardOff = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Reward_Off").gameObject;
		_btnRewardOn = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Reward_On").gameObject;
		_btnRankFriendOff = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Rank_Friend_Off").gameObject;
		_btnRankFriendOn = _pageGo.transform.Find("Anchor/Tab_Bn/Bn_Rank_Friend_On").gameObject;

		_fightBnLabel = _pageGo.transform.Find("Anchor/Frame/Bn_Fight/Label_Count").GetComponent<UILabel>();
	}

	public override void Uninit() {
		// Does nothing if Init never ran, so it is safe to call on a page that was never opened.
		if (!_isInit) return;

		_rankList.ClearItem(true);
		_rankList = null;

		_friendRankList.ClearItem(true);
		_friendRankList = null;

		_pvpBattlePage.Uninit();
		_pvpBattlePage = null;

		_pvpBattleResultPage.Uninit();
		_pvpBattleResultPage = null;

		_pvpMatchfindOutputDoc = null;

		_tabRank = null;
		_tabReward = null;
		_btnRankOff = null;
		_btnRankOn = null;
		_btnRewardOff = null;
		_btnRewardOn = null;

		_rankCell = null;

		// Hero clones are destroyed before the page object they were parented under.
		foreach(GameObject item in _heroGoList)
		{
			GameObject.Destroy(item);
		}
		_heroGoList.Clear();

		GameObject.Destroy(_pageGo);
		_pageGo = null;

		base.Uninit();
	}

	public GameObject GetPageGo() {
		return _pageGo;
	}

	public TeamData.Team GetSelectTeam() {
		// Returns the team at the shown index, which is the one a fight would use.
		return GameData._teamData._teamList[_curUnitIndex];
	}

	public override void Activate() {
		// Init runs lazily on the first activation.
		if (!_isInit) Init();

    Util.FadeIn(1, 0.5f, 0.0f);
		base.Activate();

		// The reply arrives later through OnGameEvent as PvpInfoOutput, where the ranking list and
		// PvpData are filled.
		RequestPvpInfo();

		UnitView(_curUnitIndex);

		_pageGo.SetActive(true);

		// Opening always lands on the ranking tab; passing its Off button is how TabManager
		// selects a tab. The page object must already be active at this point, as TabManager reads
		// activeInHierarchy.
		TabManager(_btnRankOff);
		CommonUi._topUiOfCampPage.Active(_pageGo.layer, TextMacro.TextUI.Text_투기장);
		CommonUi._topUiOfCampPage.ActiveBattlePoint();

		// 코스트
		int needBattlePoint = 2;

		// Cost starts at 2 and drops to the smallest arenaPoint_count among arena-point events; a
		// higher count never raises it. Example: events with counts 3 and 1 give 1, and no such
		// events give 2. Update and OnFight repeat this loop, so a change to the base cost must be
		// made in all three.
		for (int i = 0; i < GameData._eventData.Count; i++)
		{
			EventData.Event anEvent = GameData._eventData.GetEvent(i);

			if (anEvent.IsArenaPoint)
			{
				if (Convert.ToInt32(anEvent.arenaPoint_count) < needBattlePoint)
				{
					// 여러개의 이벤트중 적은 값으로 세팅.
					needBattlePoint = Convert.ToInt32(anEvent.arenaPoint_count);
				}
			}
		}


		_fightBnLabel.text = needBattlePoint.ToString();


		// 음원 출력
		Pj1._soundMgr.AddBgm("bgm_camp");
	}

	public override void Deactivate() {
		// The result page is closed first if it is open, so it does not stay on screen over a
		// hidden arena page.
		if ( _pvpBattleResultPage.IsActive() ) {
			_pvpBattleResultPage.Deactivate();
		}

		base.Deactivate();

		if (_rankCell != null) {
			_rankCell.IsSelect = false;
			_rankCell = null;
		}

		// UnitView rebuilds these clones on the next Activate.
		foreach(GameObject item in _heroGoList)
		{
			GameObject.Destroy(item);
		}
		_heroGoList.Clear();

		_pageGo.SetActive(false);
		// Only the global ranking list is cleared here; the friend list is cleared when its next
		// reply arrives.
		_rankList.ClearItem(false);

		CommonUi._topUiOfCampPage.Deactive();
		CommonUi._topUiOfCampPage.DeactiveBattlePoint();
		CommonUi.TooltipClear();
	}

	public override void Update() {
		if (IsActive()) {
			base.Update();

		}

		// The sub-pages are updated outside the IsActive check, so they keep running after
		// RecieveBattleStart deactivates this page.
		if (_pvpBattlePage.IsActive())
		{
			_pvpBattlePage.Update();
		}

		_pvpBattleResultPage.Update();



		// 코스트
		int needBattlePoint = 2;
		
		// The cost is recomputed every frame, so the fight label follows event changes while the
		// page stays open.
		for (int i = 0; i < GameData._eventData.Count; i++)
		{
			EventData.Event anEvent = GameData._eventData.GetEvent(i);
			
			if (anEvent.IsArenaPoint)
			{
				if (Convert.ToInt32(anEvent.arenaPoint_count) < needBattlePoint)
				{
					// 여러개의 이벤트중 적은 값으로 세팅.
					needBattlePoint = Convert.ToInt32(anEvent.arenaPoint_count);
				}
			}
		}
		
		
		
		_fightBnLabel.text = needBattlePoint.ToString();
	}

	public override void LateUpdate() {
		// Only the battle page needs LateUpdate forwarding.
		if (_pvpBattlePage.IsActive()) {
			_pvpBattlePage.LateUpdate();
		}
	}

	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
		// While inactive, every event returns false so that other handlers can take it; each
		// handled case returns true.
		if (!IsActive()) return false;

		switch (gameEvent) {
		// Redraws the season countdown each time this event arrives.
		case Pj1.GameEvent.AnimationTimeSecPass:
			ViewRemainingTime();
			return true;

		case Pj1.GameEvent.PvpInfoOutput:
			// Replies are cast with as, so a payload that is not an XmlDocument reaches the
			// handler as null.
			RecievePvpInfo(eventData as XmlDocument);
			return true;

		case Pj1.GameEvent.PvpLastSeasonPrizeOutput:
			RecieveLastSeasonPrize(eventData as XmlDocument);
			return true;

		case Pj1.GameEvent.PvpBattleStartOutput:
			RecieveBattleStart(eventData as XmlDocument);
			return true;

		case Pj1.GameEvent.PvpFriendInfoOutput:
			RecievePvpFriendInfo(eventData as XmlDocument);
			return true;
		}
		return false;
	}

	public override void OnClick(GameObject uiObj) {
		if (!IsActive()) return;

		// Buttons are told apart by GameObject name; any name not listed falls through to
		// OnClickRankCell, which checks whether a ranking row was clicked.
		switch (uiObj.name) {
		case "Bn_Close":
			Close();
			break;

		case "Bn_Left":
			UnitViewLeft();
			break;
		case "Bn_Right":
			UnitViewRight();
			break;
		case "Bn_Fight":
			OnFight();
			break;

		case "Bn_Ranking_Off":
		case "Bn_Reward_Off":
			TabManager(uiObj);
			break;
		case "Bn_Rank_Friend_Off":
			// Friend data is requested again each time that tab is opened, and the list is filled
			// when PvpFriendInfoOutput comes back.
			RequestPvpFriendInfo();
			TabManager(uiObj);
			break;

		case "Bn_Reward":
			RequestLastSeasonPrize();
			break;

		case "Bn_UnitEdit":
			// Switches to the team edit page without deactivating this one, handing it the shown
			// team index and making it the stage's current page.
			UnitEditPage unitEditPage = Pj1._gameMgr._stageMgr._curStage._pageTable["UnitEditPage"] as UnitEditPage;
			unitEditPage.Activate();
			unitEditPage.SetUnitIndex(_curUnitIndex);
			Pj1._gameMgr._stageMgr._curStage._curPage = unitEditPage;
			UiUtil.PreviousPage = _pageGo;
			break;

		case "Bn_Help":
			CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.투기장);
			break;

		default:
			OnClickRankCell(uiObj);
			break;
		}
	}

	public override void Close() {
		base.Close();
		// Closing goes back to PvPLobbyPage.
		SetNextPage("PvPLobbyPage");
	}

	// Private methods.
	private void TabManager(GameObject uiObj) {
		// The clicked Off button turns its On button on, and each Off button takes the opposite
		// state; a button that matches none leaves every tab unselected and every panel hidden.
		// Because the states are read back with activeInHierarchy, this only works while _pageGo
		// is active.
		_btnRankOn.SetActive(uiObj == _btnRankOff);
		_btnRankOff.SetActive(!_btnRankOn.activeInHierarchy);

		_btnRewardOn.SetActive(uiObj == _btnRewardOff);
		_btnRewardOff.SetActive(!_btnRewardOn.activeInHierarchy);

		_btnRankFriendOn.SetActive(uiObj == _btnRankFriendOff);
		_btnRankFriendOff.SetActive(!_btnRankFriendOn.activeInHierarchy);

		_tabRank.SetActive(_btnRankOn.activeInHierarchy);
		_tabReward.SetActive(_btnRewardOn.activeInHierarchy);
		_tabRankFriend.SetActive(_btnRankFriendOn.activeInHierarchy);
	}

	private void UnitViewLeft() {
		// Left stops at the first team and right at the last one; there is no wrap-around.
		if (_curUnitIndex > 0) {
			_curUnitIndex--;
			UnitView(_curUnitIndex);
		}
	}

	private void UnitViewRight() {
		if (_curUnitIndex < GameData._teamData._teamList.Count - 1) {
			_curUnitIndex++;
			UnitView(_curUnitIndex);
		}
	}

	/// <summary>
	/// Rebuilds the team preview. It sets the title, hides all nine 3x3 slots, destroys the old
	/// clones, then fills one slot per deployed hero with its level, class, grade and leader
	/// marker, and spawns its model. A team with no deployed heroes leaves every slot hidden.
	/// </summary>
	private void UnitView(int index) {
		// Title.
		_pageGo.transform.Find("Anchor/UnitView/Label_Unit").GetComponent<UILabel>().text =
			string.Format(TableData.GetStr("db_text_ui", "text_filter_team", "text"), (index + 1));

		// inactive all hero.
		for (int posY = 0; posY < 3; posY++) {
			for (int posX = 0; posX < 3; posX++) {
				string leftRightPath = string.Format("Anchor/UnitView/Hero_{0}_{1}", posY, posX);
				_pageGo.transform.Find(leftRightPath).gameObject.SetActive(false);
			}
		}

		foreach(GameObject item in _heroGoList)
		{
			GameObject.Destroy(item);
		}
		_heroGoList.Clear();

		TeamData.Team team = GameData._teamData._teamList[index];
		foreach (TeamData.Team.DpHero dpHero in team._dpHeroList)
		{
			HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
			// The slot name is built from the hero's grid position as Hero_<x>_<y>.
			string leftRightPath = string.Format("Anchor/UnitView/Hero_{0}_{1}", dpHero._pos._x, dpHero._pos._y);
			_pageGo.transform.FindChild(string.Format("{0}/Label_Level", leftRightPath)).GetComponent<UILabel>().text = string.Format("Lv {0}", hero._level);
			_pageGo.transform.FindChild(string.Format("{0}/Sprite_Class", leftRightPath)).GetComponent<UISprite>().spriteName = Util.GetHeroClassSpriteName(hero._classType);
			_pageGo.transform.FindChild(string.Format("{0}/Sprite_Grade", leftRightPath)).GetComponent<UISprite>().spriteName = Util.GetHeroGradeSpriteName(hero._code.ToString());
			_pageGo.transform.FindChild(string.Format("{0}/Sprite_Leader", leftRightPath)).gameObject.SetActive(team._leaderHeroId == dpHero._id);

			GameObject origin = _pageGo.transform.Find(string.Format("{0}/Hero_Sample", leftRightPath)).gameObject;
			GameObject clone = Pj1._gameMgr.PopHeroModel(_pageGo.transform.Find(string.Format("{0}", leftRightPath)).gameObject, dpHero._code.ToString(), hero._clothesIndex, false, false, false, false);
			// The clone sits at the hidden sample's spot, moved along z by minus the grid y; for
			// example y = 2 puts it 2 units lower in z than the sample.
			clone.transform.localPosition = origin.transform.localPosition + new UnityEngine.Vector3(0f, 0f, -dpHero._pos._y);
			clone.transform.localScale = origin.transform.localScale;
			clone.transform.parent = origin.transform.parent;
			// The slot and the clone move to the layer one above the page's own layer.
			NGUITools.SetLayer(_pageGo.transform.Find(string.Format("{0}", leftRightPath)).gameObject, _pageGo.layer + 1);
			clone.layer = _pageGo.layer + 1;
			_heroGoList.Add(clone);

			origin.SetActive(false);
			clone.SetActive(true);

			_pageGo.transform.Find(leftRightPath).gameObject.SetActive(true);
		}
	}

	private void RequestPvpInfo() {
		Pj1.RequestWww("pvp_info", Protocol.PvpInfo.MakeInput(), true);
	}

	private void RequestPvpFriendInfo() {
		Pj1.RequestWww("pvp_friend_info", Protocol.PvpFriendInfo.MakeInput(), true);
	}

	/// <summary>
	/// Only a success result is processed; any other result leaves the lists and PvpData unchanged.
	/// Optional attributes that are missing keep their previous PvpData values, except
	/// prize_acquired.
	/// </summary>
	private void RecievePvpInfo(XmlDocument outputDoc) {
		XmlNode root = outputDoc.DocumentElement;
		string result = root["result"].FirstChild.Value;

		if (result == "success") {
			// Ranking clear.
			_rankList.ClearItem(true);

			XmlNode pvpInfo = root["pvp_info"];

			PvpData._curRank = Convert.ToInt32(pvpInfo.Attributes["rank"].Value);
			if (pvpInfo.Attributes["rank_r"] != null) {
				PvpData._curPercent = Convert.ToInt32(pvpInfo.Attributes["rank_r"].Value);
			}
			PvpData._curScore = Convert.ToInt32(pvpInfo.Attributes["pvp_score"].Value);
			PvpData._nextSeason = Convert.ToDouble(pvpInfo.Attributes["next_season"].Value);

			// The player's own row uses the leader of team 0, whatever team is shown.
			TeamData.Team team = GameData._teamData._teamList[0];
			HeroData.Hero leader = GameData._heroData.GetHeroData(team._leaderHeroId);

			// 자신 정보.
			PvPRankCell cell = new PvPRankCell();
			cell.Init(
				_pageGo.transform.Find("Anchor/Tab_Ranking/Ranking_User").gameObject,
				Convert.ToInt32(GameData._userData._userNid),
				PvpData._curRank,
				PvpData._curScore,
				(int)Util.GetHeroPersonCode(leader._code),
				leader._clothesIndex,
				GameData._userData._level,
				GameData._userData._userSid,
				PvpData._curPercent,
				true
				);

			// Last season.
			XmlNode lastSeason = pvpInfo["last_season"];
			if (lastSeason.Attributes["rank"] != null) {
				PvpData._lastRank = Convert.ToInt32(lastSeason.Attributes["rank"].Value);
			}
			if (lastSeason.Attributes["prize_acquired"] != null) {
				PvpData._prizeAcquired = Convert.ToInt32(lastSeason.Attributes["prize_acquired"].Value);
			} else {
				// -1 marks a missing prize_acquired; CanGetReward needs exactly 0, so this hides
				// the reward button.
				PvpData._prizeAcquired = -1;
			}

			// Reward.
			_tabReward.transform.Find("My_Rank_Result/Label_Rank_value").GetComponent<UILabel>().text = PvpData._lastRank.ToString();
			// Last-season result is hidden while the stored rank is 0.
			_tabReward.transform.Find("My_Rank_Result").gameObject.SetActive(PvpData._lastRank == 0 ? false : true);
			_tabReward.transform.Find("Bn_Reward").gameObject.SetActive(CanGetReward());

			// Pvp Ticket.
			XmlNode pvpTicket = pvpInfo["pvp_ticket"];
			PvpData._curTicket = Convert.ToInt32(pvpTicket.Attributes["cur"].Value);
			PvpData._maxTicket = Convert.ToInt32(pvpTicket.Attributes["max"].Value);
			PvpData._lastUpdate = Convert.ToDouble(pvpTicket.Attributes["last_update"].Value);
			PvpData._interval = Convert.ToSingle(pvpTicket.Attributes["update_interval"].Value);
			// Ticket values are stored before the top UI redraws them, and OnFight reads
			// _curTicket later.
			CommonUi._topUiOfCampPage.UpdatePvpTicket();

			// 상위 플레이어 목록.
			XmlNodeList topRankingNodeList = pvpInfo.SelectNodes("top_ranking/ranking");
			foreach (XmlNode topRanking in topRankingNodeList) {
				string name = topRanking.Attributes["username"].Value;
				int userId = Convert.ToInt32(topRanking.Attributes["user_id"].Value);
				int rank = Convert.ToInt32(topRanking.Attributes["rank"].Value);
				int score = Convert.ToInt32(topRanking.Attributes["pvp_score"].Value);
				int personCode = Convert.ToInt32(topRanking.Attributes["person_code"].Value);
				int level = Convert.ToInt32(topRanking.Attributes["level"].Value);
				int skinCode = Convert.ToInt32(topRanking.Attributes["skin_code"].Value);

				PvPRankCell cell2 = new PvPRankCell();
				cell2.Init(
					_pageGo.transform.Find("Anchor/Tab_Ranking/ScrollView/scroll_view_item_parent/Sample").gameObject,
					userId,
					rank,
					score,
					personCode,
					skinCode,
					level,
					name
					);

				_rankList.AddItem(cell2);
			}
			// Repositioning is skipped when the reply holds no rows.
			if (topRankingNodeList.Count > 0) {
				_rankList.Repositioning();
			}
		}
	}

	/// <summary>
	/// Puts the player among their friends and ranks them locally: the friends and one row for the
	/// player are sorted with RankSort, then numbered 1 upward in that order, so the server's ranks
	/// are not used. Friends get level 0, and the player's score comes from the last pvp_info
	/// reply. Example: scores 150, 120 and 120 get ranks 1, 2 and 3, with the two 120s ordered by
	/// Name.
	/// </summary>
	private void RecievePvpFriendInfo(XmlDocument outputDoc) {
		XmlNode root = outputDoc.DocumentElement;
		string result = root["result"].FirstChild.Value;

		if (result == "success") {
			// Ranking clear.
			_friendRankList.ClearItem(false);

			List<PvPRankCell> cellList = new List<PvPRankCell>();

			// 친구 정보 목록.
			XmlNodeList topRankingNodeList = root.SelectNodes("pvp_friend_info/friend");
			foreach (XmlNode topRanking in topRankingNodeList) {
				string name = topRanking.Attributes["sid"].Value;
				int userId = Convert.ToInt32(topRanking.Attributes["nid"].Value);
				int score = Convert.ToInt32(topRanking.Attributes["pvp_score"].Value);
				int personCode = Convert.ToInt32(topRanking.Attributes["person_code"].Value);
				int skinCode = Convert.ToInt32(topRanking.Attributes["skin_code"].Value);

				PvPRankCell cell = new PvPRankCell();
				cell.Init(
					_pageGo.transform.Find("Anchor/Tab_Ranking_Friend/ScrollView/scroll_view_item_parent/Sample").gameObject,
					userId,
					0,
					score,
					personCode,
					skinCode,
					0,
					name
					);

				cellList.Add(cell);
			}

			// 자신 정보.
			TeamData.Team team = GameData._teamData._teamList[0];
			HeroData.Hero leader = GameData._heroData.GetHeroData(team._leaderHeroId);

			PvPRankCell cell2 = new PvPRankCell();
			cell2.Init(
				_pageGo.transform.Find("Anchor/Tab_Ranking_Friend/ScrollView/scroll_view_item_parent/Sample").gameObject,
				Convert.ToInt32(GameData._userData._userNid),
				0,
				PvpData._curScore,
				(int)Util.GetHeroPersonCode(leader._code),
				leader._clothesIndex,
				GameData._userData._level,
				GameData._userData._userSid
				);

			cellList.Add(cell2);
			cellList.Sort(new RankSort());

			for(int i = 0; i < cellList.Count; ++i)
			{
				cellList[i].Rank = i + 1;
				_friendRankList.AddItem(cellList[i]);
			}

			_friendRankList.Repositioning();
		}
	}

	/// <summary>
	/// Sorts by score from highest down by negating the score comparison, then by Name ascending
	/// when scores are equal.
	/// </summary>
	private class RankSort : IComparer<PvPRankCell>
	{
		int IComparer<PvPRankCell>.Compare(PvPRankCell r1, PvPRankCell r2)
		{
			int ret = 0;
			
			ret = -r1.Score.CompareTo(r2.Score);
			if (ret == 0)
				ret = r1.Name.CompareTo(r2.Name);
			
			return ret;
		}
	};

	private bool CanGetReward() {		
		// Example: last rank 15 with prize_acquired 0 gives true; prize_acquired 1 (already
		// claimed or just requested) or -1 (not sent) gives false, as does rank 0.
		bool ret = (PvpData._lastRank > 0 && PvpData._prizeAcquired == 0);
		return ret;
	}

	/// <summary>
	/// Shows time to the next season: days and hours when at least one day is left, hours and
	/// minutes when at least one hour is left, minutes when at least one minute is left. Below one
	/// minute no branch matches, and the label is given the null value. The [rrggbb] tags are NGUI
	/// colour markup that tints the numbers. Example: 2 days 5 hours shows 2 and 5.
	/// </summary>
	private void ViewRemainingTime() {
		TimeSpan remainingTimeSpan = Util.GetRemainingTimeSpan((long)PvpData._nextSeason);
		string value = null;
		if (remainingTimeSpan.Days > 0) {
			value = string.Format("{0}\n[ffff33]{1}{2} {3}{4}[ffffff] {5}",
				TableData.GetStr("db_text_ui", "title_current_season", "text"),
			                      remainingTimeSpan.Days, TextMacro.TextUI.Text_일,
			                      remainingTimeSpan.Hours, TextMacro.TextUI.Text_시간,
			                      TextMacro.TextUI.Text_남음);
		}
		else if (remainingTimeSpan.Hours > 0) {
			value = string.Format("{0}\n[ffff33]{1}{2} {3}{4}[ffffff] {5}",
				TableData.GetStr("db_text_ui", "title_current_season", "text"),
			                      remainingTimeSpan.Hours, TextMacro.TextUI.Text_시간,
			                      remainingTimeSpan.Minutes, TextMacro.TextUI.Text_분,
			                      TextMacro.TextUI.Text_남음);
	}
		else if (remainingTimeSpan.Minutes > 0) {
			value = string.Format("{0}\n[ffff33]{1}{2}[ffffff] {3}",
				TableData.GetStr("db_text_ui", "title_current_season", "text"),
				                      remainingTimeSpan.Minutes, TextMacro.TextUI.Text_분,
				                      TextMacro.TextUI.Text_남음);
		}
		_pageGo.transform.Find("Anchor/RemainingTime/Label").GetComponent<UILabel>().text = value;
	}

	private void RequestLastSeasonPrize() {
		// yield and spam방지.
		PvpData._prizeAcquired = 1;
		_tabReward.transform.Find("Bn_Reward").gameObject.SetActive(CanGetReward());

		Pj1.RequestWww("pvp_last_season_prize", Protocol.PvpLastSeasonPrize.MakeInput(), true);
	}

	private void RecieveLastSeasonPrize(XmlDocument outputDoc) {
		XmlNode root = outputDoc.DocumentElement;
		string result = root["result"].FirstChild.Value;

		if (result == "success") {
			XmlNode prizeNode = root.SelectSingleNode("pvp_last_season_prize/prize");
			// The popup type is taken from the first entry, so a success reply must hold at least
			// one prize.
			List<CommonPrize> commonPrizeList = Util.GetCommonPrizeList(prizeNode);

			// 팝업.
			Pj1._popupPrizeAcquire.SetPopupType(commonPrizeList[0].Type);
			Pj1._popupPrizeAcquire.Active(commonPrizeList, null);

			// 갱신.
			CommonUi._topUiOfCampPage.UpdateCash();
		}
	}

	/// <summary>
	/// Unselects the previous cell, then looks in the visible tab's list for the cell whose _go is
	/// the clicked object. The loop leaves _rankCell null when nothing matches, and then the method
	/// returns with nothing selected. A match is selected and shown in a tooltip with its id, name
	/// and level.
	/// </summary>
	private void OnClickRankCell(GameObject uiObj) {
		if (_rankCell != null) {
			_rankCell.IsSelect = false;
		}
		if (_tabRank.activeInHierarchy) {
			for (int i = 0; i < _rankList.GetScrollDataCount(); ++i) {
				_rankCell = _rankList.GetScrollData(i) as PvPRankCell;
				if (_rankCell._go == uiObj) {
					break;
				}
				_rankCell = null;
			}
		}
		if (_tabRankFriend.activeInHierarchy) {
			for (int i = 0; i < _friendRankList.GetScrollDataCount(); ++i) {
				_rankCell = _friendRankList.GetScrollData(i) as PvPRankCell;
				if (_rankCell._go == uiObj) {
					break;
				}
				_rankCell = null;
			}
		}

		if (_rankCell == null) {
			return;
		}

		_rankCell.IsSelect = true;

		CommonUi.TooltipClear();
		CommonTooltip tooltip = new CommonTooltip();
		tooltip.Init(_pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipLeftPos, true);
		tooltip.SetFrame(new CommonUnit(), _rankCell.Id.ToString(), _rankCell.Name, _rankCell.Level.ToString());
	}

	/// <summary>
	/// A fight needs at least as many tickets as the event-adjusted cost; for example, cost 2 with
	/// 1 ticket shows the message box and sends no request.
	/// </summary>
	private void OnFight() {
		// 코스트
		int needBattlePoint = 2;
		
		for (int i = 0; i < GameData._eventData.Count; i++)
		{
			EventData.Event anEvent = GameData._eventData.GetEvent(i);
			
			if (anEvent.IsArenaPoint)
			{
				if (Convert.ToInt32(anEvent.arenaPoint_count) < needBattlePoint)
				{
					// 여러개의 이벤트중 적은 값으로 세팅.
					needBattlePoint = Convert.ToInt32(anEvent.arenaPoint_count);
				}
			}
		}


		if (PvpData._curTicket >= needBattlePoint) {
			RequestBattleStart();
		} else {
			CommonUi._basicMsgBox.Activate(null, 52);
		}
	}

  void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02) {
		// Results with no first custom value are ignored; only Button02 with the StockCleanUp tag
		// changes page.
		if (customData01 == null) return;

		switch (button) {
		case BasicMsgBox.Button.Close:
			break;
		case BasicMsgBox.Button.Button02 :
			string stringCustomData02 = customData02 as string;
			if (stringCustomData02 == "StockCleanUp") {
				SetNextPage("StockPage2");
			}
			break;
		}
	}


	private void RequestBattleStart() {
		TeamData.Team teamData = GameData._teamData._teamList[_curUnitIndex];
		// A team with no deployed heroes is not sent; a message box is shown instead.
		if (teamData._dpHeroList.Count > 0) {
			Pj1.RequestWww("pvp_battle_start", Protocol.PvpBattleStart.MakeInput(teamData._id.ToString()), true);
		} else {
			CommonUi._basicMsgBox.Activate(null, 47);
		}
	}

	/// <summary>
	/// Starts the battle from the server's reply. It reads the opponent's id, name and level,
	/// builds user info for both sides, and stores a copy of each deployed hero's data, in team
	/// order, in the result page's pre-status list, which is emptied first. It then activates the
	/// battle page with the whole reply and deactivates this page last.
	/// </summary>
	private void RecieveBattleStart(XmlDocument outputDoc) {
		XmlNode root = outputDoc.DocumentElement;

		XmlNode target = root.SelectSingleNode("pvp_battle_start/target");
		string userId = target.Attributes["user_id"].Value;
		string name = target.Attributes["username"].Value;
		string level = target.Attributes["level"].Value;
		string rank = target.Attributes["rank"] != null ? target.Attributes["rank"].Value : string.Empty;
		
		BattlePlayer.UserInfo oppUserInfo = new BattlePlayer.UserInfo(level, userId, name);
		BattlePlayer.UserInfo myUserInfo = new BattlePlayer.UserInfo(GameData._userData._level.ToString(), GameData._userData._userNid.ToString(), GameData._userData._userSid);

		_pvpBattleResultPage._heroResult._heroPreStatus.Clear();
		// Uses the shown team index, which is the team sent in RequestBattleStart as long as the
		// index has not changed since.
		TeamData.Team teamData = GameData._teamData._teamList[_curUnitIndex];
		for (int i = 0; i < teamData._dpHeroList.Count; ++i) {
			TeamData.Team.DpHero dpHero = teamData._dpHeroList[i];
			HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
			DgResultHeroUi.PreStatus prestatus = new DgResultHeroUi.PreStatus(hero.Copy());
			_pvpBattleResultPage._heroResult._heroPreStatus.Add(prestatus);
		}

		_pvpBattlePage.Activate(PvpBattlePage.BattleType.WinStreak, outputDoc, myUserInfo, oppUserInfo);
		Deactivate();
	}
}
