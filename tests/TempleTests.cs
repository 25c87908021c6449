using static GameClient;
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// The episode page, temple day nodes, adventure preparation, the weekday temple dungeon, the legacy daily dungeon requests:
// the game's own pages, dungeon and Protocol classes against the server stand-in.
public class TempleTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc;
	static int Week => (int)DateTime.UtcNow.DayOfWeek;

	public TempleTests()
	{
		_acc = GameServer.Accounts.Add(1, "templar", "pw");
		_acc.Name = "templar";
		_acc.Session = "templar-session";
		_acc.LastClearMapId = GameServer.Codes.SkipMapId;	// past the tutorial
		_acc.TutorialState = GameServer.Codes.SkipTutorialState;
		GameData._userData._tokenNid = GameData._userData._userNid = _acc.Nid.ToString();
		GameData._userData._tokenSid = _acc.Session;
		GameData._userData._userSid = _acc.Name;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
	}

	public void Dispose() => _game.Dispose();


	// The episode page with the temple (episode 5) selected: dailydungeon_info answered, its day nodes built.
	void OpenTemple()
	{
		Stage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");
		Assert.True(Settle(() => Stage is CampStage && Stage._curPage is CampMainPage && Stage._curPage._isInit), string.Join("\n", Engine.Errors));
		Settle();
		Stage._curPage.SetNextPage("EpisodePage");
		Assert.True(Settle(() => Stage._curPage.GetPageName() == "EpisodePage"), string.Join("\n", Engine.Errors));
		Settle();
		Click(GameObject.Find("UI_Episode(Clone)").transform.Find("Anchor/EpList/Ep_5/Bn_Ep").gameObject);
	}

	// The node's button: the template clone under the day's anchor, named as it (Bn_Ch_10001 = Sunday).
	static GameObject DayNode(int week) => GameObject.Find("UI_Episode(Clone)").transform.Find(string.Format("Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_5/NodeMap/Bn_Ch_1000{0}/Bn_Ch_1000{0}", week + 1)).gameObject;

	// The temple episode asks dailydungeon_info, opens today's node only; entering it, preparation's temple start sends dailydungeon_start.
	[Fact]
	public void TheTempleEpisodeOpensTodaysNodeAndItsPreparationStartsTheRun()
	{
		OpenTemple();
		Assert.True(_game.Raised(Pj1.GameEvent.DailyDungeonInfoOutput));
		Assert.Equal(Week + 1, DailyDungeonData._week);
		Assert.Equal(0, DailyDungeonData._today_try_count);
		Click(DayNode(Week));
		var popup = GameObject.Find("UI_Episode(Clone)").transform.Find("Anchor/ChInfoPopup");
		Assert.True(popup.Find("Bn_EnterChapter").gameObject.activeSelf);
		Assert.False(popup.Find("Bn_EnterChapter_Disable").gameObject.activeSelf);
		Click(popup.Find("Bn_EnterChapter").gameObject);
		var start = GameObject.Find("Anchor/Frame/Bn_Start_Temple");
		Assert.NotNull(start);
		Click(start);
		Assert.True(_game.Raised(Pj1.GameEvent.DailyDungeonStartOutput), string.Join("\n", Engine.Errors));
		Assert.True(GameData._dungeonData._dailyDungeon);
		Assert.Equal(1, _acc.TempleTriesToday);
		Assert.NotNull(_acc.Temple);
		Assert.True(Settle(() => Pj1._dungeon is DungeonTemple), string.Join("\n", Engine.Errors.Distinct().TakeLast(3)));
	}

	[Fact]
	public void AnotherDaysTempleNodeIsLockedAndASecondTryTodayIsRefused()
	{
		_acc.TempleDay = DateTime.UtcNow.Date;
		_acc.TempleTriesToday = GameServer.Handlers.TempleTries;
		OpenTemple();
		Assert.Equal(GameServer.Handlers.TempleTries, DailyDungeonData._today_try_count);
		Click(DayNode((Week + 1) % 7));
		var popup = GameObject.Find("UI_Episode(Clone)").transform.Find("Anchor/ChInfoPopup");
		Assert.True(popup.Find("Bn_EnterChapter_Disable").gameObject.activeSelf);
		Assert.False(popup.Find("Bn_EnterChapter").gameObject.activeSelf);
		// today's node: the page itself refuses (message 46), and the server too when asked anyway
		Click(DayNode(Week));
		Click(popup.Find("Bn_EnterChapter").gameObject);
		Assert.Equal(46, CommonUi._basicMsgBox._msgIndex);
		Assert.Null(GameObject.Find("Anchor/Frame/Bn_Start_Temple"));
		_game.Send("dailydungeon_start", Protocol.DailyDungeonStart.MakeInput(1));
		Assert.False(_game.Raised(Pj1.GameEvent.DailyDungeonStartOutput));
		Assert.Null(_acc.Temple);
	}

	// The preparation's card deck goes into the run's hand (the stock keeps it until a card is used); a deck of more cards than the stock holds
	// starts nothing and costs no try.
	[Fact]
	public void TheDeckLeavesTheStockForTheRunAndMoreCardsThanOwnedAreRefused()
	{
		_game.Send("dailydungeon_info", Protocol.DailyDungeonInfo.MakeInput());
		uint code = (uint)GameServer.Codes.Cards[0];
		for (int i = 0; i <= _acc.Cards[(int)code]; i++)
			GameData._dungeonData._cardDeck.Add(new ItemData.Item { _itemCategory = ItemData.Item.ItemCategory.Card, _code = code });
		_game.Send("dailydungeon_start", Protocol.DailyDungeonStart.MakeInput(1));
		Assert.Null(_acc.Temple);
		Assert.Equal(0, _acc.TempleTriesToday);
		GameData._dungeonData._cardDeck.RemoveAt(0);
		_game.Send("dailydungeon_start", Protocol.DailyDungeonStart.MakeInput(1));
		Assert.Equal(3, _acc.Temple.Hand[(int)code]);
		Assert.Equal(3, _acc.Cards[(int)code]);
		Assert.Equal(3, (int)GameData._itemData._cardCntTable[code]);
	}

	// The run started by the server with the game's own request, then the Dungeon stage that the episode page moves to.
	void StartTemple()
	{
		_game.Send("dailydungeon_info", Protocol.DailyDungeonInfo.MakeInput());
		GameData._dungeonData._teamId = 1;
		_game.Send("dailydungeon_start", Protocol.DailyDungeonStart.MakeInput(1));
		Stage.SetNextStage(BaseStage.Type.Dungeon, string.Empty);
		Assert.True(Settle(() => Pj1._dungeon is DungeonTemple));
		Assert.True(Settle(() => Pj1._dungeon._curState is DgDiceCastWaitingState && !Pj1._loadingWindow.IsActive()), string.Join("\n", Engine.Errors.Distinct().TakeLast(3)));
		Assert.True(Settle(() => !Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf), "the chapter's title stays");	// its animation turns it off
		Assert.True(Settle(() => GameObject.Find("UI_Dungeon(Clone)/Anchor/Bn_dice/Card_ani/Bn_card_active") != null), "no dice after the title");
	}

	// A press on the object at the path, as the Player gives it.
	static void Press(string path) { string r = Player.Host.Execute("click " + path); Assert.True(r.StartsWith("clicked"), r + "\n" + string.Join("\n", Engine.Errors.Distinct().TakeLast(3))); Settle(); }

	// DungeonTemple builds the week's board (two paths of 24, linked pairs sharing a server position) with the gargoyle; on auto play
	// it runs itself: cherry, card and exp nodes answered by the server, the gargoyle, the goal, dailydungeon_end and back to the episode page.
	[Fact]
	public void TheTempleBoardRunsOnAutoPlayToTheGoalAndBanksTheCherries()
	{
		StartTemple();
		var d = Pj1._dungeon;
		Assert.Equal(Week.ToString(), d._mapId);
		Assert.Equal(2, d._pathInfoList.Count);
		Assert.Equal(DgNode.Type.Cherry, d.GetNode(new DgNode.NodeId(0, 2)).GetNodeType());	// server pos 3
		Assert.Equal(DgNode.Type.Card, d.GetNode(new DgNode.NodeId(0, 6)).GetNodeType());	// pos 7
		Assert.Equal(DgNode.Type.Exp, d.GetNode(new DgNode.NodeId(1, 23)).GetNodeType());	// linked to 0:3, pos 4
		Assert.Equal(Dungeon.EventType.TempleMonster, d._eventType);
		Assert.Equal(GameServer.Handlers.GargoyleTurn, d.GetTempleMonsterEventData()._appearTurn);
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Bn_auto");
		Assert.True(GameData._userData._autoPlay);
		Assert.True(Settle(() => _acc.Temple == null), string.Join("\n", Engine.Errors.Distinct().TakeLast(4)));
		Assert.True(Settle(() => Pj1._dungeon._curState is DgTempleEndState && !Pj1._gameMgr._isRequestWWW));
		// the cherries the run kept are the account's now, and the client shows the account's counts and card stock
		Assert.Equal(GameData._dungeonData._totalCherryCount, _acc.Cherries.Sum());
		for (int i = 0; i < 6; i++)
			Assert.Equal((uint)_acc.Cherries[i], GameData._userData._cherryCntDict[(GameData.Cherry)i]);
		Assert.Equal(_acc.Cards[GameServer.Codes.Cards[0]], (int)GameData._itemData._cardCntTable[(uint)GameServer.Codes.Cards[0]]);
		Press("UI_Daily_Reward_Finish(Clone)/Anchor/RewardPage/Image Button_camp");
		Assert.True(Settle(() => Stage is CampStage && Stage._curPage?.GetPageName() == "EpisodePage"), string.Join("\n", Engine.Errors.Distinct().TakeLast(4)));
	}

	// The free-dice card of the hand (DgTempleCardUseAction): its picker, dailydungeon_card_use, the chosen roll moves the marker; the card leaves hand and stock.
	[Fact]
	public void TheFreeDiceCardMovesTheMarkerByTheChosenRoll()
	{
		_acc.Cards[12] = 1;
		GameData._dungeonData._cardDeck.Add(new ItemData.Item { _itemCategory = ItemData.Item.ItemCategory.Card, _code = 12 });
		StartTemple();
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Card_ani/Bn_card_active");
		Assert.True(Settle(() => Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() && !Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction()));
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Card_ani/Bn_card_slot_1");
		Press("UI_Dungeon_CardFreeDice(Clone)/Anchor/dice_3");
		Assert.True(Settle(() => Pj1._dungeon._userMarkerData.GetCurNode().GetNodeId(0)._nodeNo == 3), string.Join("\n", Engine.Errors.Distinct().TakeLast(3)));
		Assert.Empty(GameData._dungeonData._cardDeck);
		Assert.Equal(0, _acc.Temple.Hand[12]);
		Assert.Equal(0, _acc.Cards[12]);
		Assert.Equal(0, (int)GameData._itemData._cardCntTable[12u]);
	}

	static DgNode.NodeId Pos(int path, int node) => new DgNode.NodeId(path, node);

	// Caught by the gargoyle the run keeps half its cherries (rounded up): the end may bank that many, not the count before the catch.
	[Fact]
	public void AfterTheGargoyleCatchTheEndBanksOnlyTheHalfTheRunKept()
	{
		StartTemple();
		Pj1._dungeon._diceControlList.Add(0);	// the roll that led there, with no dice control
		string cherry = _acc.Temple.Cherry;
		foreach (int node in new[] { 2, 5, 8 })	// server positions 3, 6, 9
			_game.Send("dailydungeon_cherry_acquire", Protocol.DailyDungeonCherryAcquire.MakeInput(1, Pos(0, node)));
		_game.Send("dailydungeon_gargoyle", Protocol.DailyDungeonGargoyle.MakeInput(Pos(0, 9)));
		Assert.True(_game.Raised(Pj1.GameEvent.DailyDungeonGargoyle));
		var kept = new Prize();
		kept.SetCherry(cherry, 3);
		GameData._dungeonData.AddAcqPrize(kept);
		_game.Send("dailydungeon_end", Protocol.DailyDungeonEnd.MakeInput());
		Assert.False(_game.Raised(Pj1.GameEvent.DailyDungeonEndOutput));
		int i = Array.IndexOf(GameServer.Account.CherryNames, cherry);
		Assert.Equal(0, _acc.Cherries[i]);
		GameData._dungeonData.Clear();
		kept.SetCherry(cherry, 2);
		GameData._dungeonData.AddAcqPrize(kept);
		_game.Send("dailydungeon_end", Protocol.DailyDungeonEnd.MakeInput());
		Assert.Equal(2, _acc.Cherries[i]);
		Assert.Equal(2u, GameData._userData._cherryCntDict[(GameData.Cherry)i]);
		Assert.Null(_acc.Temple);
	}

	// Each node answers once and only as its own kind; a used cherry node comes back only when every cherry node is used.
	[Fact]
	public void ANodeIsAnsweredOnceAndAsItsOwnKind()
	{
		StartTemple();
		Pj1._dungeon._diceControlList.Add(0);	// the roll that led there, with no dice control
		_game.Send("dailydungeon_cherry_acquire", Protocol.DailyDungeonCherryAcquire.MakeInput(1, Pos(0, 2)));
		_game.Send("dailydungeon_cherry_acquire", Protocol.DailyDungeonCherryAcquire.MakeInput(2, Pos(0, 2)));
		_game.Send("dailydungeon_exp", Protocol.DailyDungeonExp.MakeInput(3, Pos(0, 5)));	// a cherry node
		Assert.Equal(1, _game.Events.Count(e => e.Event == Pj1.GameEvent.DailyDungeonCherryAcuqireOutput));
		Assert.False(_game.Raised(Pj1.GameEvent.DailyDungeonExpOutput));
		Assert.Equal(1, _acc.Temple.Gathered[_acc.Temple.Cherry]);
		var heroes = _acc.Heroes.Select(h => h.Exp).ToList();
		_game.Send("dailydungeon_exp", Protocol.DailyDungeonExp.MakeInput(4, Pos(0, 3)));	// pos 4
		Assert.True(_game.Raised(Pj1.GameEvent.DailyDungeonExpOutput));
		Assert.Equal(heroes.Select(x => x + GameServer.Handlers.ExpNode), _acc.Heroes.Select(h => h.Exp));
	}

	// The legacy daily board's gargoyle statue battle: start, a lost battle, a retry refused without gold and paid with it.
	[Fact]
	public void ALostStatueBattleIsRetriedForGoldAndRefusedWithout()
	{
		StartTemple();
		var statue = Pos(1, 5);	// server position 30
		Pj1._dungeon._diceControlList.Add(0);	// the roll that led there, with no dice control
		_game.Send("dailydungeon_battle_start", Protocol.DailyDungeonBattleStart.MakeInput(1, statue));
		var start = (XmlDocument)_game.Events.Single(e => e.Event == Pj1.GameEvent.DailyDungeonBattleStartOutput).Data;
		Assert.Equal(2, start.SelectNodes("//node_battle_start/init_stat/team").Count);
		_game.Send("dailydungeon_battle_end", Protocol.DailyDungeonBattleEnd.MakeInput(null, null, null, true));
		Assert.True(_acc.Temple.Lost);
		_acc.Gold = 0;
		_game.Send("dailydungeon_battle_retry", Protocol.DailyDungeonBattleRetry.MakeInput(1, statue));
		Assert.Equal(7, CommonUi._basicMsgBox._msgIndex);
		Assert.False(_game.Raised(Pj1.GameEvent.DailyDungeonBattleRetryOutput));
		_acc.Gold = 25;
		_game.Send("dailydungeon_battle_retry", Protocol.DailyDungeonBattleRetry.MakeInput(1, statue));
		Assert.Equal(15, (int)_game.Events.Single(e => e.Event == Pj1.GameEvent.DailyDungeonBattleRetryOutput).Data);
		Assert.False(_acc.Temple.Lost);
	}
}
