using static GameClient;
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// The wanted raid boss and the tamper report: the game's own pages and Protocol classes against the server stand-in.
public class RaidTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc, _friend;

	public RaidTests()
	{
		_acc = NewAccount("raider");
		_friend = NewAccount("buddy");
		_acc.Friends.Add(_friend.Nid);
		_friend.Friends.Add(_acc.Nid);
		_acc.Raids.Add(new GameServer.Raid { Ep = 1, Lv = 1, Type = 2, Expire = GameServer.Accounts.Now + 600 });
		_game.ToCamp(_acc);
	}

	public void Dispose() => _game.Dispose();

	static GameObject Find(string path) => Wanted._wanted.GetWantedGo().transform.Find(path).gameObject;

	static void OpenEpisodePage()
	{
		Stage._curPage.SetNextPage("EpisodePage");
		Assert.True(RunUntil(() => Stage._curPage.GetPageName() == "EpisodePage", 300), string.Join("\n", Engine.Errors));
		Settle();
	}

	// The episode page (episode 1, normal) with the wanted poster, then the poster's page with the boss's teams.
	void OpenWantedPage()
	{
		OpenEpisodePage();
		Assert.NotNull(Wanted._wanted._puclibWanted.GetRaidInfo());
		Click(Find("Anchor/Wanted"));	// the poster
		Assert.True(Wanted._wanted._pageWanted.IsActive());
	}

	// The helper's row chosen on the poster's page (its friend tab, or its mercenary tab), the fight confirmed (a team of two: the
	// warning) and played through to the result page (the player confirming each offered action).
	void FightWith(GameServer.Account helper, bool mercenary = false)
	{
		OpenWantedPage();
		Click(Find("Anchor/Page_Wanted/User_Team/Unit_0/Frame/Bn_Select"));
		if (mercenary) Click(Find("Anchor/Popup_Select_Friend/Tab_Bn/Bn_Mercenery_Off"));
		var cell = Find("Anchor/Popup_Select_Friend/Tab_FriendsList/FriendsList/Scroll_View/scroll_view_item_parent").transform.Cast<Transform>().Last();
		Click(cell.Find("Bn_Join").gameObject);
		foreach (var h in _acc.Heroes.Concat(helper.Heroes)) h.Level = 30;
		Click(Find("Anchor/Page_Wanted/Bn_Fight"));
		Click(CommonUi._basicMsgBox.GetBoxGo().transform.Find("Bn_MsgBox_02").gameObject);
		var battle = Pj1._battlePlayer;
		Assert.True(RunUntil(() =>
		{
			if (battle._btActionSelectPage != null && battle._btActionSelectPage.IsActive()) Player.Host.Execute("click UI_Battle(Clone)/Anchor/ActionSelect/Bn_DoAction");
			if (Pj1._gameMgr._isRequestWWW) System.Threading.Thread.Sleep(1);
			return Wanted._wanted._wantedBattleResult.IsActive();
		}, 20000), battle._curState?.GetStateType() + " " + string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void AFriendHelpsBeatTheWantedBossForFoodAndThePrizeIsPaid()
	{
		Assert.Equal(2, GameData._wantedData.GetRaid(1, 1).Type);
		int food = GameData._userData._food, reports = Bugsnag.Reports.Count;
		FightWith(_friend);
		Assert.Equal(food - GameServer.Handlers.RaidFoodCost, GameData._userData._food);
		Assert.True(_acc.Helped[_friend.Nid] > GameServer.Accounts.Now);
		Assert.True(Wanted._wanted._wantedBattleResult._battleWin.IsActive());	// the core's last battle went to the left side
		Assert.True(reports == Bugsnag.Reports.Count, string.Join("\n", Bugsnag.Reports.Skip(reports)));	// GameMgr's reported script errors
		Assert.Equal(GameServer.Handlers.BattleExp, GameData._userData._exp);	// the user's exp from the reply
		Assert.Empty(_acc.Raids);
		Assert.Equal(5000 + GameServer.Handlers.RaidSilver(1, 2), GameData._userData._silver);
		Assert.Equal(GameServer.Codes.Items[1], (int)GameData.GetEqItemData((uint)_acc.Items.Last().Id)._code);
		Assert.Equal(GameServer.Handlers.HelperPoint, _friend.FriendPoint);
		Assert.StartsWith("clicked", Player.Host.Execute("click UI_Common_PrizeResult(Clone)/Anchor/Popup_Result/Bn_CommonPrizeResultOk"));
		Settle();
		Assert.True(Find("Anchor/Popup_Friend_Reward").activeSelf);	// then the helper's share
	}

	// The helper's share after a mercenary's help: the row's friend button asks the helper, and the box says the request went.
	[Fact]
	public void TheHelpersShareAsksAMercenaryToBeAFriend()
	{
		var loner = NewAccount("loner");
		FightWith(loner, true);
		Assert.StartsWith("clicked", Player.Host.Execute("click UI_Common_PrizeResult(Clone)/Anchor/Popup_Result/Bn_CommonPrizeResultOk"));
		Settle();
		Click(Find("Anchor/Popup_Friend_Reward/Helper_0/Bn_Add_Friend"));
		Assert.Contains(_acc.Nid, loner.FriendRequests);
		Assert.Equal(44, CommonUi._basicMsgBox._msgIndex);
		Assert.Equal("Friend request sent.", CommonUi._basicMsgBox.GetBoxGo().transform.Find("Label_Msg").GetComponent<UILabel>().text);
	}

	// The raid ran out while the page was open: the server answers not_exist and the game shows its expiry box; no food is taken.
	[Fact]
	public void AnExpiredRaidIsRefusedWithTheExpiryBoxAndCostsNoFood()
	{
		OpenWantedPage();
		int food = _acc.Food;
		_acc.Raids[0].Expire = GameServer.Accounts.Now - 1;
		Click(Find("Anchor/Page_Wanted/Bn_Fight"));
		Click(CommonUi._basicMsgBox.GetBoxGo().transform.Find("Bn_MsgBox_02").gameObject);
		Assert.Equal(138, CommonUi._basicMsgBox._msgIndex);
		Assert.Null(Pj1._battlePlayer);
		Assert.Equal(food, _acc.Food);
	}

	// The mercenary tab lists other players who are not friends (the friend tab has those).
	[Fact]
	public void TheMercenaryTabListsOnlyPlayersWhoAreNotFriends()
	{
		var loner = NewAccount("loner");
		OpenWantedPage();
		Click(Find("Anchor/Page_Wanted/User_Team/Unit_0/Frame/Bn_Select"));
		Click(Find("Anchor/Popup_Select_Friend/Tab_Bn/Bn_Mercenery_Off"));
		var doc = (XmlDocument)_game.Events.Last(e => e.Event == Pj1.GameEvent.RaidMerceneryListOutput).Data;
		Assert.Equal(new[] { loner.Nid.ToString() }, doc.SelectNodes("//friend/@nid").Cast<XmlNode>().Select(n => n.Value));
		Assert.Single(Find("Anchor/Popup_Select_Friend/Tab_FriendsList/FriendsList/Scroll_View/scroll_view_item_parent").transform.Cast<Transform>(), t => t.name == "Friend_Sample(Clone)");	// the loner's row; the friend tab's row was cleared
	}

	static WantedUnit[] Units(int helper) => new[] { new WantedUnit { Id = helper, Code = helper == 0 ? 0 : 101 }, new WantedUnit(), new WantedUnit { Id = 1, Code = 101 } };

	void Start(int helper)
	{
		_game.Events.Clear();
		_game.Send("raid_battle_start", Protocol.RaidBattleStart.MakeInput(GameData._wantedData.Cost, 1, 1, Units(helper)));
	}

	// A helper can join one raid start per cool time; the friend list shows until when.
	[Fact]
	public void AHelperInCoolTimeCannotJoinAgain()
	{
		Start(_friend.Nid);
		Assert.True(_game.Raised(Pj1.GameEvent.RaidBattleStartOutput));
		int food = _acc.Food;
		Start(_friend.Nid);
		Assert.False(_game.Raised(Pj1.GameEvent.RaidBattleStartOutput));
		Assert.Equal(food, _acc.Food);
		_game.Send("raid_friend_list", Protocol.RaidFriendList.MakeInput());
		var doc = (XmlDocument)_game.Events.Last(e => e.Event == Pj1.GameEvent.RaidFriendListOutput).Data;
		Assert.Equal(_acc.Helped[_friend.Nid].ToString(), doc.SelectSingleNode("//raid_friend_list/friend/@cooltime").Value);
	}

	// A give-up is a loss: the boss stays for another try and nothing is paid; a win the battle records do not show is refused.
	[Fact]
	public void AGiveUpKeepsTheRaidAndAClaimedWinWithoutRecordsIsRefused()
	{
		Wanted._wanted._puclibWanted.SetWanted(1, 1);	// as the episode page does (the lose popup shows the poster's boss)
		Start(0);
		(Protocol.RaidBattleEnd.ep, Protocol.RaidBattleEnd.lv, Protocol.RaidBattleEnd.win) = (1, 1, 1);
		_game.Send("raid_battle_end", Protocol.RaidBattleEnd.MakeInput(null, null, null, true));
		Assert.False(_game.Raised(Pj1.GameEvent.RaidBattleEndOutput));
		Assert.NotNull(_acc.Fight);
		Protocol.RaidBattleEnd.win = 0;
		_game.Send("raid_battle_end", Protocol.RaidBattleEnd.MakeInput(null, null, null, true));
		Assert.True(_game.Raised(Pj1.GameEvent.RaidBattleEndOutput));
		Assert.Null(_acc.Fight);
		Assert.Single(_acc.Raids);
		Assert.Equal(5000, _acc.Silver);
	}

	// The clear of a normal chapter raises that level's boss (its type by chapter) when none is out.
	[Fact]
	public void AChapterClearRaisesTheBossOnce()
	{
		_acc.Raids.Clear();
		for (int i = 0; i < 2; i++)
		{
			_acc.Run = new GameServer.MapRun { MapId = "1031", Episode = 1, Chapter = 3, Level = 1 };
			_game.Send("map_clear", Protocol.MapClear.MakeInput("1041", false));
		}
		var raid = GameData._wantedData.GetAppearRaid();
		Assert.Equal((1, 1, 3), (raid.Ep, raid.Lv, raid.Type));
		Assert.Same(raid, GameData._wantedData.GetRaid(1, 1));
		Assert.Single(_acc.Raids);
		OpenEpisodePage();	// the new boss's poster opens there
		Assert.Null(GameData._wantedData.GetAppearRaid());
		Assert.True(Wanted._wanted._puclibWanted.IsActive(), string.Join("\n", Engine.Errors));
		Assert.Same(raid, Wanted._wanted._puclibWanted.GetRaidInfo());
	}

	// The tamper report's reply shows the forced-quit box; any button quits.
	[Fact]
	public void TheTamperReportsReplyShowsTheQuitBoxAndItsButtonQuits()
	{
		_game.Send("secure_type_report", Protocol.SecureTypeReport.MakeInput());
		Assert.True(CommonUi._basicMsgBox.IsActive());
		Assert.Equal(702, CommonUi._basicMsgBox._msgIndex);
		Click(CommonUi._basicMsgBox.GetBoxGo().transform.Find("Bn_MsgBox_01").gameObject);
		Assert.True(Engine.QuitRequested);
	}
}
