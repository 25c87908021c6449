using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// J49-J51, J60: the camp's own pages and Protocol classes against the server stand-in.
public class PvpTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc;

	public PvpTests()
	{
		_acc = NewAccount("hero1");
		GameData._userData._tokenNid = GameData._userData._userNid = _acc.Nid.ToString();
		GameData._userData._tokenSid = _acc.Session;
		GameData._userData._userSid = _acc.Name;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Settle();
		Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");
		Assert.True(RunUntil(() => Stage is CampStage && Stage._curPage is CampMainPage && Stage._curPage._isInit, 600), string.Join("\n", Engine.Errors));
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

	static string Answer(string php, XmlDocument input) => System.Xml.Linq.XElement.Parse(GameServer.Server.Answer(php, input.OuterXml).Substring(38)).Element("result").Value;
}
