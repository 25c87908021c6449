using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// Arena, dispatch: the camp's own pages and Protocol classes against the server stand-in.
public class PvpTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc;
	static readonly System.Collections.Concurrent.ConcurrentQueue<string> Log = new System.Collections.Concurrent.ConcurrentQueue<string>();

	public PvpTests()
	{
		GameServer.Server.Log = Log.Enqueue;
		_acc = NewAccount("hero1");
		GameData._userData._tokenNid = GameData._userData._userNid = _acc.Nid.ToString();
		GameData._userData._tokenSid = _acc.Session;
		GameData._userData._userSid = _acc.Name;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Settle();
		Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");
		Assert.True(RunUntil(() => Stage is CampStage && Stage._curPage is CampMainPage && Stage._curPage._isInit, 600), Stage + " " + Stage._curPage + " " + string.Join("\n", Engine.Errors));
		Settle();
	}

	public void Dispose() => _game.Dispose();

	static GameServer.Account NewAccount(string name)
	{
		var a = GameServer.Accounts.Add(1, name, "pw");
		a.Name = name;
		a.Session = name + "-session";
		return a;
	}

	static bool RunUntil(Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++) Engine.Frame();
		return done();
	}

	static BaseStage Stage => Pj1._gameMgr._stageMgr._curStage;
	static T Page<T>() where T : BasePage => (T)Stage._pageTable[typeof(T).Name];

	// Frames until no request has been in flight or waiting for a few frames.
	static void Settle()
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int idle = 0; idle < 5 && clock.ElapsedMilliseconds < 10000; )
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(1);
			idle = Pj1._gameMgr._isRequestWWW || Pj1._updateProtocolDic.Count > 0 ? 0 : idle + 1;
		}
	}

	void Open(string page)
	{
		Stage._curPage.SetNextPage(page);
		Assert.True(RunUntil(() => Stage._curPage.GetPageName() == page, 300), Stage._curPage.GetPageName() + string.Join("\n", Engine.Errors));
		Settle();
	}

	static void Click(BasePage page, string name) => page.OnClick(new GameObject(name));

	[Fact]
	public void PvpPageShowsTheServersRankScoreAndTickets()
	{
		Open("PvpPage");
		Assert.Equal(1, PvpData._curRank);
		Assert.Equal(GameServer.Handlers.PvpBaseScore, PvpData._curScore);
		Assert.Equal(GameServer.Handlers.TicketMax, PvpData._curTicket);
	}

	// Bn_Fight: pvp_battle_start against the generated opponent, the core plays the battle (the player confirms each action),
	// pvp_battle_end goes gzip-compressed, and the result page applies the new score and silver.
	[Fact]
	public void AFightIsPlayedByTheCoreAndItsEndChangesScoreSilverAndTickets()
	{
		Open("PvpPage");
		var page = Page<PvpPage>();
		int silver = GameData._userData._silver;
		Click(page, "Bn_Fight");
		Assert.True(RunUntil(() => Pj1._battlePlayer != null, 600));
		Assert.Equal(GameServer.Handlers.TicketMax - GameServer.Handlers.PvpCost, _acc.Pvp.Ticket);
		Assert.Equal("Challenger", page._pvpBattlePage._rightUserInfo._sid);
		BattlePlayer battle = Pj1._battlePlayer;
		Assert.True(RunUntil(() =>
		{
			if (battle._btActionSelectPage.IsActive()) battle._btActionSelectPage.OnClick(new GameObject("Bn_DoAction"));
			return page._pvpBattleResultPage.IsActive();
		}, 3000), battle._curState?.GetStateType() + " " + string.Join("\n", Engine.Errors));
		bool won = battle._battleEndOutput_battleResultNode.SelectSingleNode("result").InnerText == "win";
		Assert.Equal(won ? 1 : 0, _acc.Pvp.Win);
		Assert.Equal(won ? 1 : 0, 1 - _acc.Pvp.Lose);
		Assert.Equal(_acc.Pvp.Score, PvpData._curScore);
		Assert.Equal(GameServer.Handlers.PvpBaseScore + (won ? 20 : -10), PvpData._curScore);
		Assert.Equal(silver + (won ? 200 : 50), GameData._userData._silver);
		Assert.Null(_acc.Pvp.Target);
	}

	// The client counted tickets the server no longer has: the server refuses and the game shows its "not enough tickets" box.
	[Fact]
	public void AFightWithoutTicketsIsRefusedWithTheTicketPopup()
	{
		Open("PvpPage");
		_acc.Pvp.Ticket = 1;
		Click(Page<PvpPage>(), "Bn_Fight");
		Settle();
		Assert.Null(Pj1._battlePlayer);
		Assert.Equal(52, CommonUi._basicMsgBox._msgIndex);
		Assert.Equal(1, _acc.Pvp.Ticket);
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
		Click(Page<PvpPage>(), "Bn_Reward");
		Settle();
		Assert.Equal(silver + 9000, GameData._userData._silver);
		Assert.Equal("no_prize", Answer("pvp_last_season_prize", Protocol.PvpLastSeasonPrize.MakeInput()));
		Assert.Equal(GameServer.Handlers.PvpBaseScore, other.Pvp.Score);
	}

	// The dispatch page lists the slots; a slot's monster is sent the first hero for the time the core computes, for the slot's food;
	// the cut costs gold, and the finished dispatch pays the bounty and the prize item.
	[Fact]
	public void ADispatchStartsForItsFoodAndPaysOnCompletion()
	{
		Open("DispatchPage");
		var page = Page<DispatchPage>();
		Assert.Equal(new[] { DispatchSlot.State.Standby, DispatchSlot.State.Standby, DispatchSlot.State.Standby, DispatchSlot.State.Unavailable, DispatchSlot.State.Unavailable },
			page._slotDict.Values.OrderBy(x => x._id).Select(x => x._state));
		DispatchSlot slot = page._slotDict[1];
		var hero = GameData._heroData._regularHeroDataList[0];
		XmlElement param = null;
		int sec = DispatchUtil.CalcDispatchTime(slot._monsterId, new System.Collections.Generic.List<uint> { hero._code }, ref param);
		Assert.True(sec >= 60);
		int food = _acc.Food;
		_game.Send("dispatch_start", Protocol.DispatchStart.MakeInput(slot, sec, param, new System.Collections.Generic.List<uint> { hero._id }));
		Assert.True(_game.Raised(Pj1.GameEvent.DispatchStartOutput));
		Assert.Equal(food - slot._food, _acc.Food);
		var server = _acc.Pvp.Slots[0];
		Assert.Equal(sec, server.Complete - server.Start);

		_acc.Gold = 7;
		_game.Send("dispatch_reduce_time", Protocol.DispatchReduceTime.MakeInput(slot, 1800, 5));
		Assert.Equal(2, GameData._userData._gold);
		Assert.Equal(4, server.State);	// a cut of 30 minutes ends any dispatch under 30 minutes
		Assert.Equal("not_enough_gold", Answer("dispatch_reduce_time", Protocol.DispatchReduceTime.MakeInput(slot, 1800, 5)));

		int silver = GameData._userData._silver, items = GameData._itemData._eqItemDataList.Count;
		_game.Send("dispatch_complete", Protocol.DispatchComplete.MakeInput(slot._id));
		Assert.True(_game.Raised(Pj1.GameEvent.DispatchCompleteOutput));
		Assert.Equal(silver + TableData.GetInt("db_dispatch", slot._monsterId.ToString(), "현상금"), GameData._userData._silver);
		Assert.Equal(items + 1, GameData._itemData._eqItemDataList.Count);
		Assert.Equal(TableData.GetInt("db_dispatch", slot._monsterId.ToString(), "경험치"), GameData._heroData.GetHeroData(hero._id)._exp);
		Assert.Equal(2, server.State);
	}

	[Fact]
	public void ADispatchNeedsTheSlotsFoodAndFreeHeroes()
	{
		Open("DispatchPage");
		DispatchSlot slot = Page<DispatchPage>()._slotDict[1];
		var ids = new System.Collections.Generic.List<uint> { GameData._heroData._regularHeroDataList[0]._id };
		_acc.Food = 0;
		_acc.FoodTime = GameServer.Accounts.Now;
		Assert.Equal("not_enough_food", Answer("dispatch_start", Protocol.DispatchStart.MakeInput(slot, 600, null, ids)));
		_acc.Food = 30;
		Assert.Equal("success", Answer("dispatch_start", Protocol.DispatchStart.MakeInput(slot, 600, null, ids)));
		Assert.Equal("invalid", Answer("dispatch_start", Protocol.DispatchStart.MakeInput(Page<DispatchPage>()._slotDict[2], 600, null, ids)));
		Assert.Equal("invalid", Answer("dispatch_complete", Protocol.DispatchComplete.MakeInput(slot._id)));
	}

	// Bn_Pvp below the advanced arena's level goes straight to the lobby; from level 37 the lobby asks adv_pvp_check first,
	// and its advanced button opens the arena with the server's league, score and teams.
	[Fact]
	public void TheLobbyOpensTheAdvancedArenaFromLevel37()
	{
		Click(Stage._curPage, "Bn_Pvp");
		Assert.True(RunUntil(() => Stage._curPage is PvPLobbyPage, 100));
		Stage._curPage.SetNextPage("CampMainPage");
		Assert.True(RunUntil(() => Stage._curPage is CampMainPage, 100));
		Assert.Equal("invalid", Answer("adv_pvp_info", Protocol.AdvancedArenaInfo.MakeInput()));

		_acc.Level = GameData._userData._level = 37;
		_acc.Pvp.AdvTeams.Add(_acc.Teams[0]);
		Click(Stage._curPage, "Bn_Pvp");
		Settle();
		Assert.True(Stage._curPage is PvPLobbyPage);
		Click(Stage._curPage, "Bn_PvP_Advanced");
		Settle();
		Assert.True(RunUntil(() => Stage._curPage is AdvancedArenaPage, 100), Stage._curPage.GetPageName());
		Assert.Equal(AdvancedArenaData.Tier.브론즈, GameData._advancedArenaData.MyTier);
		Assert.Equal(GameServer.Handlers.AdvBaseScore, GameData._advancedArenaData.Point);
	}

	static string Answer(string php, XmlDocument input) => System.Xml.Linq.XElement.Parse(GameServer.Server.Answer(php, input.OuterXml).Substring(38)).Element("result").Value;
}
