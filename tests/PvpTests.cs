using static GameClient;
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// The camp's own pages and Protocol classes against the server stand-in.
public class PvpTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc;

	public PvpTests()
	{
		_acc = NewAccount("hero1");
		_game.ToCamp(_acc);
	}

	public void Dispose() => _game.Dispose();

	static T Page<T>() where T : BasePage => (T)Stage._pageTable[typeof(T).Name];


	void Open(string page)
	{
		Stage._curPage.SetNextPage(page);
		Assert.True(RunUntil(() => Stage._curPage.GetPageName() == page, 300), Stage._curPage.GetPageName() + string.Join("\n", Engine.Errors));
		Settle();
	}

	// The set-up leaves the intro's sign-in waiting; its answer (about 6 s on) finds the login page gone: not this area's fault.
	internal static Exception[] Errors => Engine.Errors.Where(e => !e.StackTrace.Contains("GoogleLogin")).ToArray();

	// A click on the object at a page path, as the Player's click command gives it.
	static void Click(string path)
	{
		Assert.StartsWith("clicked", Player.Host.Execute("click " + path));
		Settle();
	}

	[Fact]
	public void PvpPageShowsTheServersRankScoreAndTickets()
	{
		Open("PvpPage");
		Assert.Equal(1, PvpData._curRank);
		Assert.Equal(GameServer.Handlers.PvpBaseScore, PvpData._curScore);
		Assert.Equal(GameServer.Handlers.TicketMax, PvpData._curTicket);
	}

	// The client counted tickets the server no longer has: the server refuses and the game shows its "not enough tickets" box.
	[Fact]
	public void AFightWithoutTicketsIsRefusedWithTheTicketPopup()
	{
		Open("PvpPage");
		_acc.Pvp.Ticket = 1;
		Click("UI_PvPArena(Clone)/Anchor/Frame/Bn_Fight");
		Assert.Null(Pj1._battlePlayer);
		Assert.Equal(52, CommonUi._basicMsgBox._msgIndex);
		Assert.Equal(1, _acc.Pvp.Ticket);
	}

	// Bn_Fight -> pvp_battle_start -> the battle through the native core -> pvp_battle_end: the server scores the core's winner.
	[Fact]
	public void ANormalArenaFightIsPlayedThroughTheCoreAndScoredByTheServer()
	{
		Open("PvpPage");
		int reports = Bugsnag.Reports.Count;
		Click("UI_PvPArena(Clone)/Anchor/Frame/Bn_Fight");
		Assert.True(RunUntil(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq(), 600), string.Join("\n", Engine.Errors));
		if (GameData._userData._btPlayMode == UserData.BtPlayMode.Manual)
			Click("UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto");
		Assert.True(RunUntil(() => Pj1._battlePlayer._battleEndOutput_battleResultNode != null, 40000), string.Join("\n", Engine.Errors));
		bool win = Pj1._battlePlayer._battleEndOutput_battleResultNode["result"].InnerText == "win";
		Assert.Equal(Pj1._battlePlayer.GetWinTeam() == BattlePlayer.Team.left, win);
		Assert.Equal(GameServer.Handlers.PvpBaseScore + (win ? 20 : -10), _acc.Pvp.Score);
		Assert.Equal(GameServer.Handlers.TicketMax - GameServer.Handlers.PvpCost, _acc.Pvp.Ticket);
		Assert.Null(_acc.Pvp.Target);
		Assert.True(RunUntil(() => Page<PvpPage>()._pvpBattleResultPage.IsActive(), 3000), string.Join("\n", Engine.Errors));	// the result page after the win or lose banner
		Assert.Empty(Errors);
		Assert.True(reports == Bugsnag.Reports.Count, string.Join("\n", Bugsnag.Reports.Skip(reports)));	// GameMgr's reported script errors
	}

	// A closed arena result tears the battle down before the next frame's scripts run: no hero of the battle updates a header that is gone.
	[Fact]
	public void ClosingTheArenaResultLeavesNoScriptError()
	{
		Open("PvpPage");
		GameClient.ClickPath("UI_PvPArena(Clone)/Anchor/Frame/Bn_Fight");
		Assert.True(RunUntil(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq(), 600), string.Join("\n", Engine.Errors));
		if (GameData._userData._btPlayMode == UserData.BtPlayMode.Manual)
			GameClient.ClickPath("UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto");
		var result = Page<PvpPage>()._pvpBattleResultPage;
		Assert.True(RunUntil(() => result.IsActive(), 40000), string.Join("\n", Engine.Errors));
		if (result._heroResult.IsActivate())	// a win shows the heroes first
			GameClient.ClickPath("UI_Result_Hero(Clone)/Anchor/Popup_ResultWin/Bn_CloseResultWinPopup");
		GameClient.ClickPath("UI_Common_PrizeResult(Clone)/Anchor/Popup_Result/Bn_CommonPrizeResultOk");
		Assert.True(Page<PvpPage>().IsActive());
		Assert.Empty(Errors);
	}

	// A season's end ranks every account; the claim pays once.
	[Fact]
	public void TheLastSeasonPrizeIsPaidOnceForTheRankReached()
	{
		var other = NewAccount("hero2");
		other.Pvp.Score = 1500;
		GameServer.Handlers.SeasonEnd = GameServer.Accounts.Now - 1;
		Open("PvpPage");
		Assert.Equal(2, PvpData._lastRank);
		Assert.Equal(0, PvpData._prizeAcquired);
		int silver = GameData._userData._silver;
		Click("UI_PvPArena(Clone)/Anchor/Tab_Bn/Bn_Reward_Off");
		Click("UI_PvPArena(Clone)/Anchor/Tab_Ranking_Reward/Bn_Reward");
		Assert.Equal(silver + 9000, GameData._userData._silver);
		Assert.Equal("no_prize", Answer("pvp_last_season_prize", Protocol.PvpLastSeasonPrize.MakeInput()));
		Assert.Equal(GameServer.Handlers.PvpBaseScore, other.Pvp.Score);
	}

	// A map monster's prepare popup, one hero placed from the bottom list, Bn_Dispatch: the server takes the slot's food.
	[Fact]
	public void AHeroIsDispatchedAfterAMapMonsterForItsFood()
	{
		Open("DispatchPage");
		var page = Page<DispatchPage>();
		Assert.Equal(3, page._slotDict.Values.Count(s => s._state == DispatchSlot.State.Standby));
		var slot = page._slotDict[1];
		int food = _acc.Food;
		GameClient.Click(slot._monsterGo);
		Assert.True(page._dispatchPreparePopup.IsActive());
		var list = page._heroNaviPage._heroNaviScrollList._htHorScrollList;
		GameClient.Click(list._uiHeroList[0]._go);
		GameClient.Click(page._dispatchInfoFrame._dispatchInfoPopupTr.Find("HeroList/PrepareHeroSlot_0").gameObject);
		Assert.True(page._dispatchPreparePopup._dispatchInfoReqTime > 0);
		GameClient.Click(page._dispatchInfoFrame._dispatchInfoPopupTr.Find("Bn_Dispatch").gameObject);
		Assert.True(RunUntil(() => !page._dispatchPreparePopup.IsActive(), 600));	// the food cost animation, then the list again
		Settle();
		Assert.Equal(3, _acc.Pvp.Slots[0].State);
		Assert.Equal(food - slot._food, _acc.Food);
		Assert.Equal(DispatchSlot.State.Dispatch, page._slotDict[1]._state);
		Assert.Empty(Errors);
	}

	// A running dispatch cut by gold to its end is completed at once: the server pays bounty, exp and prize, and the result popup follows.
	[Fact]
	public void AGoldTimeCutFinishesADispatchWhichPaysItsPrize()
	{
		var s = RunningDispatch();
		var hero = _acc.Heroes[0];
		_acc.Gold = GameData._userData._gold = 20;
		int silver = _acc.Silver, items = _acc.Items.Count;
		var page = OpenRunningDispatch();
		page._dispatchBattlePopup.OnResultMsgBox(BasicMsgBox.Button.Button02, "ReductTimeUseGold", null);
		Assert.True(RunUntil(() => page._pageState == DispatchPage.PageState.ResultPopup, 600), string.Join("\n", Engine.Errors));
		Assert.Equal(15, _acc.Gold);
		Assert.Equal(15, GameData._userData._gold);
		Assert.True(_acc.Silver > silver);
		Assert.Equal(items + 1, _acc.Items.Count);
		Assert.True(hero.Exp > 0);
		Assert.Equal(2, s.State);
		Assert.Empty(Errors);
	}

	// A give-up costs the silver the popup names; the heroes come back and the slot waits with a monster again.
	[Fact]
	public void GivingUpADispatchCostsSilverAndFreesTheSlot()
	{
		var s = RunningDispatch();
		int silver = _acc.Silver;
		var page = OpenRunningDispatch();
		page._dispatchBattlePopup.OnResultMsgBox(BasicMsgBox.Button.Button02, "GiveupDispatch", null);
		Settle(() => page._slotDict[1]._state == DispatchSlot.State.Standby);
		Assert.Equal(silver - GameData._gambleData._dispatchGiveupSilver, _acc.Silver);
		Assert.Equal(_acc.Silver, GameData._userData._silver);
		Assert.Equal((2, 0), (s.State, s.HeroIds.Count));
		Assert.Equal(DispatchSlot.State.Standby, page._slotDict[1]._state);
		Assert.False(page._dispatchBattlePopup.IsActive());
	}

	// Slot 1 of the account out after its monster with the first hero for ten minutes.
	GameServer.DispatchSlotState RunningDispatch()
	{
		Answer("dispatch_list", Protocol.DispatchList.MakeInput(0));
		var s = _acc.Pvp.Slots[0];
		(s.State, s.Start, s.Complete, s.Initial) = (3, GameServer.Accounts.Now, GameServer.Accounts.Now + 600, GameServer.Accounts.Now + 600);
		s.HeroIds.Add(_acc.Heroes[0].Id);
		return s;
	}

	// The dispatch page with slot 1's battle popup open.
	DispatchPage OpenRunningDispatch()
	{
		Open("DispatchPage");
		var page = Page<DispatchPage>();
		GameClient.Click(page._slotDict[1]._monsterGo);
		Assert.True(page._dispatchBattlePopup.IsActive());
		return page;
	}

	// Both accounts at the advanced arena's level, each hero a team of its own.
	GameServer.Account AdvOpponent(int level)
	{
		var other = NewAccount("hero2");
		foreach (var a in new[] { _acc, other })
		{
			a.Level = GameServer.Handlers.AdvLevel;
			a.Pvp.AdvTeams = a.Heroes.Select((h, i) => new GameServer.Team { Id = i + 1, LeaderHeroId = h.Id, Slots = { new GameServer.TeamSlot { HeroId = h.Id, X = 1, Y = 1 } } }).ToList();
		}
		other.Heroes.ForEach(h => h.Level = level);
		return other;
	}

	// The advanced arena opened from the lobby and its fight played to the result page.
	void FightInTheAdvancedArena()
	{
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());	// the client learns the level that opens the arena
		Open("PvPLobbyPage");
		string icon = "UI_PvP_Lobby(Clone)/Anchor/AdvancedPvPIcon/";	// its button is named for the arena's state (open, or opened before)
		Click(icon + GameObject.Find(icon).transform.Cast<Transform>().Single(t => t.name != "Bn_PvP_Advanced_Lock").name);
		Assert.True(RunUntil(() => Stage._curPage is AdvancedArenaPage && Stage._curPage.IsActive(), 300), string.Join("\n", Engine.Errors));
		Settle();
		Click("UI_AdvancedArena_Main(Clone)/Anchor/Frame/Bn_Fight");
		Assert.True(RunUntil(() => Stage._curPage is AdvancedArenaBattleResult, 40000), string.Join("\n", Engine.Errors));
	}

	// Bn_Fight -> adv_pvp_battle (the server plays the three teams through the core) -> the battle page replays each battle -> result page.
	[Fact]
	public void AnAdvancedArenaFightReplaysTheServersBattlesToTheResultPage()
	{
		var other = AdvOpponent(10);
		FightInTheAdvancedArena();
		Assert.Equal(BattlePlayer.Team.right, GameData._advancedArenaData.BattleWinTeam);
		Assert.True(GameData._advancedArenaData.GetTotalActionCount() > 0);	// the statistics of every battle's turns
		Assert.Equal(GameServer.Handlers.AdvBaseScore - 10, _acc.Pvp.AdvScore);
		Assert.Equal(GameServer.Handlers.AdvBaseScore + 20, other.Pvp.AdvScore);
		Assert.Equal(_acc.Pvp.AdvScore, GameData._advancedArenaData.Point);
		Assert.Empty(Errors);
	}

	// With no other account at the level: an opponent made as the normal arena makes one (the starting heroes, a team each) and the
	// fight reaches the result page; its record lists it. New accounts start at the operator's level.
	[Fact]
	public void WithNoOtherAccountAtTheLevelTheAdvancedArenaMeetsAMadeOpponent()
	{
		GameServer.Operator.StartLevel = GameServer.Handlers.AdvLevel;
		Assert.Equal(GameServer.Handlers.AdvLevel, NewAccount("newcomer").Level);	// at the level, but with no teams: no opponent
		_acc.Level = GameServer.Handlers.AdvLevel;
		_acc.Pvp.AdvTeams = _acc.Heroes.Select((h, i) => new GameServer.Team { Id = i + 1, LeaderHeroId = h.Id, Slots = { new GameServer.TeamSlot { HeroId = h.Id, X = 1, Y = 1 } } }).ToList();
		FightInTheAdvancedArena();
		var rec = _acc.Pvp.AdvRecords.Single();
		Assert.Equal((0, "Challenger", 3), (rec.Opponent.Nid, rec.Opponent.Name, rec.Opponent.Pvp.AdvTeams.Count));
		Assert.Equal(_acc.Pvp.AdvScore, GameData._advancedArenaData.Point);
		_game.Send("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput());
		Assert.Equal("Challenger", GameData._advancedArenaData.GetRecord(0).UserName);
		Assert.Empty(Errors);
	}

	// A defence lost to a stronger attacker: its record replays the stored battle and allows one revenge.
	[Fact]
	public void ALostDefenceIsReplayedAndRevengedOnce()
	{
		var other = AdvOpponent(10);
		Assert.Equal("success", Answer("adv_pvp_battle", As(other, () => Protocol.AdvancedArenaBattle.MakeInput())));
		_game.Send("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput());
		var rec = GameData._advancedArenaData.GetRecord(0);
		Assert.False(rec.IsDirectPlay);
		Assert.True(rec.PossibleRevenge);
		Assert.True(rec.SameBattleVersion);	// the replay button is on
		Assert.Equal(AdvancedArenaData.Result.패, rec.BattleResult);
		_game.Send("adv_pvp_battle_replay", Protocol.AdvancedArenaReplay.MakeInput(rec.Id));
		var replay = Page<AdvancedArenaBattlePage>().GetBattleDoc().DocumentElement;
		Assert.Equal("left", replay.SelectSingleNode("adv_pvp_battle_replay/battle_list/battle[last()]/fin_stat/winner/@team").Value);
		_game.Send("adv_pvp_battle", Protocol.AdvancedArenaBattle.MakeInput(rec.Id));
		Assert.Equal(4, _acc.Pvp.AdvRecords.Last().Result);	// revenge lost
		_acc.Pvp.AdvLastBattle = 0;
		Assert.Equal("invalid", Answer("adv_pvp_battle", Protocol.AdvancedArenaBattle.MakeInput(rec.Id)));
	}

	// A request made with another account's token.
	internal static XmlDocument As(GameServer.Account a, Func<XmlDocument> make)
	{
		var u = GameData._userData;
		var (nid, sid) = (u._tokenNid, u._tokenSid);
		(u._tokenNid, u._tokenSid) = (a.Nid.ToString(), a.Session);
		try { return make(); } finally { (u._tokenNid, u._tokenSid) = (nid, sid); }
	}

	internal static string Answer(string php, XmlDocument input) => System.Xml.Linq.XElement.Parse(GameServer.Server.Answer(php, input.OuterXml).Substring(38)).Element("result").Value;
}

// The advanced arena's revenge page, a season's result and the reward list, as a player opens them from the camp.
public class AdvancedArenaRevengeTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = NewAccount("hero1"), _other = NewAccount("hero2");
	const string Main = "UI_AdvancedArena_Main(Clone)/Anchor/", Revenge = "UI_AdvancedArena_Revenge(Clone)/Anchor/";
	const string Record = Main + "StatusBoard/ScrollPanel/ScrollView/scroll_view_item_parent/AdvancedArenaBattleRecordCell(Clone)/";

	// Both accounts at the arena's level, each hero a team of its own; the other's heroes stronger.
	public AdvancedArenaRevengeTests()
	{
		foreach (var a in new[] { _acc, _other })
		{
			a.Level = GameServer.Handlers.AdvLevel;
			a.Pvp.AdvTeams = a.Heroes.Select((h, i) => new GameServer.Team { Id = i + 1, LeaderHeroId = h.Id, Slots = { new GameServer.TeamSlot { HeroId = h.Id, X = 1, Y = 1 } } }).ToList();
		}
		_other.Heroes.ForEach(h => h.Level = 10);
		_game.ToCamp(_acc);
	}

	public void Dispose() => _game.Dispose();

	// The other account's fight, which picks this one and wins: a lost defence that can be avenged.
	void Attacked() => Assert.Equal("success", PvpTests.Answer("adv_pvp_battle", PvpTests.As(_other, () => Protocol.AdvancedArenaBattle.MakeInput())));

	// The camp's arena button, then the lobby's advanced arena button (named for the arena's state).
	static void OpenArena()
	{
		ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Pvp");
		FromTheLobby();
	}

	static void FromTheLobby()
	{
		string icon = "UI_PvP_Lobby(Clone)/Anchor/AdvancedPvPIcon/";
		ClickPath(icon + GameObject.Find(icon).transform.Cast<Transform>().Single(t => t.name != "Bn_PvP_Advanced_Lock").name);
		Assert.True(Stage._curPage is AdvancedArenaPage && Stage._curPage.IsActive(), string.Join("\n", Engine.Errors));
	}

	static string Label(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

	[Fact]
	public void ALostDefenceIsAvengedFromItsRecordToTheResult()
	{
		Attacked();
		OpenArena();
		ClickPath(Record + "Bn_Revenge_Enable");
		Assert.True(Stage._curPage is AdvancedArenaRevenge);
		ClickPath(Revenge + "Enemy/UnitView/Unit_0/Bn_UnitInfo_Right_0");
		Assert.Equal("Lv37 hero2", Label(Revenge + "Tooltips/UnitInfo/iFrame/UnitInfo(Clone)/Label_Name"));
		ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		Assert.True(Stage._curPage is AdvancedArenaPage);
		ClickPath(Record + "Bn_Revenge_Enable");
		ClickPath(Revenge + "Frame/Bn_Fight");
		Assert.True(RunUntil(() => Stage._curPage is AdvancedArenaBattleResult, 40000), string.Join("\n", Engine.Errors));
		Assert.Equal((4, true), (_acc.Pvp.AdvRecords.Last().Result, _acc.Pvp.AdvRecords.First().Revenged));	// a revenge lost to the stronger side
		Assert.Empty(PvpTests.Errors);
	}

	// The revenge page offers no fight while the last one's cooldown runs: its cooldown button shows the time left.
	[Fact]
	public void WhileCoolingDownTheRevengePageShowsTheTimeLeftInsteadOfTheFight()
	{
		Attacked();
		_acc.Pvp.AdvLastBattle = GameServer.Accounts.Now;	// a fight just now
		OpenArena();
		ClickPath(Record + "Bn_Revenge_Enable");
		Assert.Null(GameObject.Find(Revenge + "Frame/Bn_Fight"));
		Assert.Matches("^(10:00|09:5[0-9])$", Label(Revenge + "Frame/Bn_Cooltime/Label_Text"));
	}

	// A season's end moves each account to the league its score reached: the beaten one drops and its next visit shows the demotion,
	// whose prize button opens the reward list; the list of the league above lists its reward cell.
	[Fact]
	public void ASeasonsEndDemotesTheBeatenAccountAndItsResultOpensTheRewards()
	{
		OpenArena();	// the league seen last
		Attacked();
		GameServer.Handlers.SeasonEnd = GameServer.Accounts.Now - 1;
		ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		FromTheLobby();
		Assert.Equal((1, 2), (_acc.Pvp.League, _other.Pvp.League));
		Assert.Equal("You dropped to Gemstone.", Label("UI_AdvancedArena_Demotion(Clone)/Anchor/Demotion/Label_text_002"));
		ClickPath("UI_AdvancedArena_Demotion(Clone)/Anchor/Bn_Prize");
		Assert.Null(GameObject.Find("UI_AdvancedArena_Demotion(Clone)"));
		string list = Main + "StatusBoard/ScrollPanel/ScrollView/scroll_view_item_parent/";
		Assert.Equal("Gemstone reward", Label(list + "Reward_Cell_1(Clone)/Label_Reward"));
		ClickPath(Main + "StatusBoard/Title/Bn_PopupMenu");
		ClickPath(Main + "StatusBoard/UI_AdvancedArena_Main_PopupMenu(Clone)/MenuList/Bn_Popup_Menu_2");
		Assert.NotNull(GameObject.Find(list + "Reward_Cell_2(Clone)"));
		Assert.Empty(PvpTests.Errors);
	}
}
