using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Dungeons, node battles and the tutorial's first chapter, through the game's own stages and Protocol classes against the server stand-in.
public class DungeonTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	GameServer.Account _acc;

	public void Dispose() => _game.Dispose();

	// Frames (with time for the server's replies) until done.
	static bool WaitFor(Func<bool> done, int ms = 20000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < ms)
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(1);
		}
		return done();
	}

	// A new guest account logged in (the login page sends member_login after the signup), its camp data loaded.
	void NewAccount()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		Assert.True(WaitFor(() => Protocol.MemberLogin._success));
		_acc = GameServer.Accounts.Get(int.Parse(GameData._userData._userNid));
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
	}

	static bool InDungeon() => Pj1._dungeon is DungeonNormal && Pj1._dungeon._curState != null && !Pj1._loadingWindow.IsActive();

	[Fact]
	public void NewAccountsTutorialStartsChapterOneOneOnTheDiceBoard()
	{
		NewAccount();
		Assert.True(TutorialMgr.TutorialCampInitProcess());
		// after the opening movie the first-battle demo plays (its prefab is not shipped); the player skips it
		var skip = new GameObject("Bn_StorySkip");
		Assert.True(WaitFor(() => { Pj1._gameMgr.OnClick(skip); return InDungeon(); }), string.Join("\n", Engine.Errors.Distinct().TakeLast(3)));
		Assert.Equal("1010", Pj1._dungeon._mapId);
		Assert.Equal(BaseStage.Type.Dungeon, Pj1._gameMgr._stageMgr._curStage.GetStageType());
		Assert.Equal(GameServer.Handlers.MapNodes, Pj1._dungeon._pathInfoList.Cast<PathInfoData>().Single()._length);
		Assert.Equal(DgNode.Type.Monster, Pj1._dungeon.GetNode(new DgNode.NodeId(0, 2)).GetNodeType());
		Assert.Equal(30 - GameServer.Handlers.MapFoodCost, GameData._userData._food);
	}

	void SelectMap(uint ep, uint ch, int level)
	{
		GameData._dungeonData._epId = ep;
		GameData._dungeonData._chId = ch;
		GameData._dungeonData._level = level;
	}

	[Fact]
	public void MapInitializeWithTooLittleFoodStartsNoRunAndTakesNothing()
	{
		NewAccount();
		_acc.Food = GameServer.Handlers.MapFoodCost - 1;
		SelectMap(1, 1, 0);
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
		Assert.True(_game.Raised(Pj1.GameEvent.MapInitializeOutput));
		Assert.Null(GameData._dungeonData._mapInitXmlData);
		Assert.Null(_acc.Run);
		Assert.Equal(GameServer.Handlers.MapFoodCost - 1, _acc.Food);
	}

	[Fact]
	public void AMapPastTheNextUnclearedOneIsRefusedAndSendsThePlayerBackToTheEpisodePage()
	{
		NewAccount();
		SelectMap(1, 3, 1);
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
		Assert.False(_game.Raised(Pj1.GameEvent.MapInitializeOutput));
		Assert.Null(_acc.Run);
		Assert.Equal(30, _acc.Food);
		var stages = Pj1._gameMgr._stageMgr;
		Assert.True(stages._nextStage is CampStage || stages._curStage is CampStage || stages._curStage.GetNextStage() == BaseStage.Type.Camp);
	}

	// A past-the-tutorial account whose stock holds the deck cards, its run of 1-1 at the level started (map_initialize).
	void StartRun(int level, params int[] deck)
	{
		_acc = GameServer.Accounts.Add(1, "runner", "pw");
		_acc.Session = "runner-session";
		_acc.TutorialState = GameServer.Codes.SkipTutorialState;
		_acc.LastClearMapId = GameServer.Codes.SkipMapId;
		foreach (int code in deck)
			_acc.Cards[code] = _acc.Cards.GetValueOrDefault(code) + 1;
		GameData._userData._tokenNid = GameData._userData._userNid = _acc.Nid.ToString();
		GameData._userData._tokenSid = _acc.Session;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		foreach (int code in deck)
			GameData._dungeonData._cardDeck.Add(new ItemData.Item { _itemCategory = ItemData.Item.ItemCategory.Card, _code = (uint)code });
		SelectMap(1, 1, level);
		GameData._dungeonData._teamId = 1;
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
	}

	// ... and on its dice board, waiting for the roll.
	void StartMap(int level, params int[] deck)
	{
		StartRun(level, deck);
		Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Dungeon, string.Empty);
		Assert.True(WaitFor(() => InDungeon() && Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting), Errors);
	}

	static DgNode.NodeId MarkerAt() => Pj1._dungeon._userMarkerData.GetCurNode().GetNodeId(0);
	static string Errors => string.Join("\n", Engine.Errors.Distinct().TakeLast(3));

	// The card of the hand's slot as the deck's slot button starts it, then the pick in its picker.
	void UseCard(int slot, string pick)
	{
		Pj1._dungeon._cardUseAction.Activate(slot, Vector3.zero);
		Engine.Frame();
		Pj1._gameMgr.OnClick(new GameObject(pick));
	}

	// J40: the free-dice card from the hand: its picker, card_use, the chosen roll moves the marker; the card leaves hand and stock.
	[Fact]
	public void TheFreeDiceCardMovesTheMarkerByTheChosenRoll()
	{
		StartMap(0, 12);
		UseCard(0, "dice_3");
		Assert.True(WaitFor(() => MarkerAt()._nodeNo == 3), Errors);
		Assert.Empty(GameData._dungeonData._cardDeck);
		Assert.Equal(0, _acc.Run.Hand[12]);
		Assert.Equal(0, _acc.Cards[12]);
		Assert.Equal(0, (int)GameData._itemData._cardCntTable[12u]);
	}

	static bool Waiting() => Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting && !Pj1._dungeon._cardUseAction.IsActive();

	// J40: the thief of a level-1 map appears after the first move; a roll that reaches it stops on its node, and the catch (node_thief) takes a hit point and pays.
	[Fact]
	public void CatchingTheThiefTakesAHitPointAndPaysItsPrize()
	{
		StartMap(1, 12, 12);
		var thief = Pj1._dungeon.GetThiefEvent();
		Assert.Equal(2, thief._hp);
		int silver = _acc.Silver;
		UseCard(0, "dice_1");
		Assert.True(WaitFor(() => thief._thiefMarkerData.GetCurNode() != null && Waiting()), Errors);
		var at = thief._thiefMarkerData.GetCurNode().GetNodeId(0);
		UseCard(0, "dice_6");
		Assert.True(WaitFor(() => thief._hp == 1), Errors);
		Assert.Equal(at, MarkerAt());
		Assert.Equal(1, _acc.Run.ThiefHp);
		Assert.Equal(silver + GameServer.Handlers.ThiefSilver, _acc.Silver);
	}

	[Fact]
	public void ACardOutOfTheHandIsRefusedAndTheStockKeepsIt()
	{
		StartRun(0, 12);
		_game.Send("card_use", Protocol.CardUse.MakeInput(new DgNode.NodeId(0, 0), "1", -1));	// in stock, not carried
		Assert.False(_game.Raised(Pj1.GameEvent.CardUseOutput));
		Assert.Equal(3, _acc.Cards[1]);
		Assert.Equal(1, _acc.Run.Hand[12]);
	}

	// A team hero the last battle left at 0 HP (server and client alike).
	(int Id, HeroData.Hero Hero) FallenHero()
	{
		int id = (int)GameData.GetTeam(1)._dpHeroList[0]._id;
		var hero = GameData._heroData.GetHeroData((uint)id);
		hero._hpMax = 120;
		hero._hp = 0;
		_acc.Run.Hp[id] = (0, 120);
		return (id, hero);
	}

	[Fact]
	public void TheRebirthCardRaisesOnlyAFallenHero()
	{
		StartRun(0, 9);
		int id = (int)GameData.GetTeam(1)._dpHeroList[0]._id;
		_acc.Run.Hp[id] = (50, 120);
		_game.Send("card_use", Protocol.CardUse.MakeInput(new DgNode.NodeId(0, 0), "9", id));
		Assert.False(_game.Raised(Pj1.GameEvent.CardUseOutput));
		FallenHero();
		_game.Send("card_use", Protocol.CardUse.MakeInput(new DgNode.NodeId(0, 0), "9", id));
		var reply = (System.Xml.XmlNode)_game.Events.Single(e => e.Event == Pj1.GameEvent.CardUseOutput).Data;
		Assert.Equal("120", reply.SelectSingleNode("heroes/hero[@id='" + id + "']/@hp").Value);
		Assert.Equal(0, _acc.Run.Hand[9]);
		Assert.Equal(0, _acc.Cards[9]);
	}

	// J41: the revive button of the dungeon's hero panel, its gold prompt, node_revive: the hero stands again and the gold is spent.
	[Fact]
	public void AFallenHeroRevivedForGoldStandsAgainAtFullHp()
	{
		StartMap(0);
		var (id, hero) = FallenHero();
		_acc.Gold = GameData._userData._gold = 15;
		var rebirth = new GameObject("Bn_Rebirth");
		rebirth.transform.parent = new GameObject("Hero1").transform;
		Pj1._gameMgr.OnClick(rebirth);
		Engine.Frame();	// one click a frame
		Pj1._gameMgr.OnClick(CommonUi._basicMsgBox.GetBoxGo().transform.Find("Bn_MsgBox_02").gameObject);
		Assert.True(WaitFor(() => hero._hp > 0), Errors);
		int left = 15 - GameData._dungeonData._heroReviveGold;
		Assert.Equal(120, hero._hp);
		Assert.Equal((120, 120), _acc.Run.Hp[id]);
		Assert.Equal(left, _acc.Gold);
		Assert.Equal(left, GameData._userData._gold);
	}

	[Fact]
	public void AReviveWithTooLittleGoldIsRefusedAndTheHeroStaysDown()
	{
		StartRun(0);
		var (id, _) = FallenHero();
		_acc.Gold = GameData._dungeonData._heroReviveGold - 1;
		_game.Send("node_revive", Protocol.NodeRevive.MakeInput(id.ToString(), GameData._dungeonData._heroReviveGold.ToString()));
		Assert.False(_game.Raised(Pj1.GameEvent.NodeReviveOutput));
		Assert.Equal(7, CommonUi._basicMsgBox._msgIndex);
		Assert.Equal(0, _acc.Run.Hp[id].Hp);
		Assert.Equal(GameData._dungeonData._heroReviveGold - 1, _acc.Gold);
	}

	[Fact]
	public void OnlyALostBattleCanBeRetriedAndTheRetryRestoresTheTeam()
	{
		StartRun(0);
		var (id, _) = FallenHero();
		_acc.Gold = 50;
		var node = new DgNode.NodeId(0, 2);
		_game.Send("node_battle_retry", Protocol.NodeBattleRetry.MakeInput(1, node));
		Assert.False(_game.Raised(Pj1.GameEvent.NodeBattleRetryOutput));
		Assert.Equal(50, _acc.Gold);
		_acc.Run.Battle = "0:2";
		_acc.Run.Lost = true;
		_game.Events.Clear();
		_game.Send("node_battle_retry", Protocol.NodeBattleRetry.MakeInput(1, node));
		int left = 50 - GameData._dungeonData._battleReviveGold;
		Assert.Equal(left, (int)_game.Events.Single(e => e.Event == Pj1.GameEvent.NodeBattleRetryOutput).Data);
		Assert.Equal(left, _acc.Gold);
		Assert.False(_acc.Run.Lost);
		Assert.Equal((120, 120), _acc.Run.Hp[id]);
	}

	// The free-dice card's roll to the first battle node ahead of the marker, on path 0.
	void RollToBattle()
	{
		int at = _acc.Run.Nodes.Where(n => n.Value == "battle" && n.Key.StartsWith("0:")).Select(n => int.Parse(n.Key.Substring(2))).Min();
		UseCard(0, "dice_" + (at - MarkerAt()._nodeNo));
	}

	// The battle the node started, played through the core (the player confirming each offered action) until the server's result is in.
	static void PlayBattle()
	{
		Assert.True(WaitFor(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq()), Errors);
		var battle = Pj1._battlePlayer;
		Assert.True(WaitFor(() =>
		{
			if (battle._btActionSelectPage.IsActive()) Player.Host.Execute("click UI_Battle(Clone)/Anchor/ActionSelect/Bn_DoAction");
			return battle._battleEndOutput_battleResultNode != null;
		}, 60000), battle._curState?.GetStateType() + " " + Errors);
	}

	// J40: a battle node on the board: node_battle_start (the player's side named), the battle through the core, node_battle_end;
	// the result page takes each hero's HP, SP and exp from the reply, and the win raises the user's exp.
	[Fact]
	public void ABattleNodeWonOnTheBoardShowsTheResultPageAndRaisesTheUsersExp()
	{
		StartMap(0, 12);
		foreach (var h in _acc.Heroes) h.Level = 20;	// strong enough for the chapter's monsters
		int reports = Bugsnag.Reports.Count;
		RollToBattle();
		PlayBattle();
		Assert.True(WaitFor(() => Pj1._dungeon._btResultWinPage.IsActive()), Errors);
		var hero = GameData._heroData.GetHeroData((uint)_acc.Heroes[0].Id);
		Assert.True(hero._hpMax > 0);
		Assert.Equal(GameServer.Handlers.BattleExp, hero._get_exp);
		Assert.Equal(GameServer.Handlers.BattleExp, _acc.Exp);
		Assert.Empty(Engine.Errors);
		Assert.True(reports == Bugsnag.Reports.Count, string.Join("\n", Bugsnag.Reports.Skip(reports)));	// GameMgr's reported script errors
	}

	// J41: a lost node battle shows the lose page; the run is lost until a retry, and no exp is gained.
	[Fact]
	public void ABattleNodeLostOnTheBoardShowsTheLosePage()
	{
		StartMap(0, 12);
		_acc.Run.Chapter = 30;	// monsters far above the team
		int reports = Bugsnag.Reports.Count;
		RollToBattle();
		PlayBattle();
		Assert.True(WaitFor(() => ((BtResultLosePage)Pj1._dungeon._btResultLosePage).IsActive()), Errors);
		Assert.True(_acc.Run.Lost);
		Assert.Equal(0, _acc.Exp);
		Assert.Empty(Engine.Errors);
		Assert.True(reports == Bugsnag.Reports.Count, string.Join("\n", Bugsnag.Reports.Skip(reports)));
	}

	void WinBoard()
	{
		foreach (var n in _acc.Run.Nodes.Where(n => n.Value == "battle" || n.Value == "boss"))
			_acc.Run.Done.Add(n.Key);
	}

	// J42: the won board's clear screen: a reward box (map_clear_prize), then bn_ok (map_clear) pays the clear.
	[Fact]
	public void ClearingTheBoardOpensARewardBoxThenPaysTheClear()
	{
		StartMap(0);
		WinBoard();
		int silver = _acc.Silver;
		Pj1._dungeon.SetEditDungeonState(DgState.Type.MapClear);	// as the board's last node does
		Pj1._dungeon._curState.Activate();
		Assert.True(WaitFor(() => { Pj1._gameMgr.OnClick(new GameObject("bn_select_box1")); return _game.Raised(Pj1.GameEvent.MapClearPrizeOutput); }), Errors);
		Assert.Equal(silver + 200, _acc.Silver);
		Assert.Equal(1, GameData._dungeonData._mapClearPrizeIndex);
		Assert.True(WaitFor(() => { Pj1._gameMgr.OnClick(new GameObject("bn_ok")); return _game.Raised(Pj1.GameEvent.MapClearOutput); }), Errors);
		Assert.True(_acc.Run.Cleared);
		Assert.Equal(silver + 200 + GameServer.Handlers.ClearSilver, _acc.Silver);
		Assert.Equal(_acc.Silver, GameData._userData._silver);
	}

	// The marker passes battle nodes without a fight and stops on the boss: the board is won with its boss, fought or not the others.
	[Fact]
	public void NoRewardBoxOpensBeforeTheBossIsWonAndOneOpensOnceItIs()
	{
		StartRun(0);
		int silver = _acc.Silver;
		GameData._dungeonData._mapClearPrizeIndex = 0;
		_game.Send("map_clear_prize", Protocol.MapClearPrize.MakeInput("0"));
		Assert.False(_game.Raised(Pj1.GameEvent.MapClearPrizeOutput));
		Assert.Equal(silver, _acc.Silver);
		Assert.Equal(0, _acc.Run.Picks);

		_acc.Run.Done.Add(_acc.Run.Nodes.Single(n => n.Value == "boss").Key);
		_game.Send("map_clear_prize", Protocol.MapClearPrize.MakeInput("0"));
		Assert.True(_game.Raised(Pj1.GameEvent.MapClearPrizeOutput));
		Assert.Equal(1, _acc.Run.Picks);
	}

	// J42: a map clear raises the user's exp on the core's curve (here to level 2), finds a hero picture at the server's rate (the picture
	// list and every player's chat get it), and a chapter's first clear pays the prize map_info listed for it until then.
	[Fact]
	public void AMapClearRaisesTheUsersLevelFindsAPictureAndPaysTheChaptersFirstPrize()
	{
		StartRun(0);
		_game.Send("map_info", Protocol.MapInfo.MakeInput());
		Assert.True(GameData._mapClearPrizeData.ContainsPrize("1060"));
		Assert.False(GameData._mapClearPrizeData.ContainsPrize("1050"));	// cleared already
		_acc.Exp = GameServer.Account.NextExp(1) - 10;
		int food = _acc.Food, pics = GameData._pictureData._heroPicList.Count;
		GameServer.Handlers.MapPicRate = 100;
		try
		{
			_acc.Run = new GameServer.MapRun { MapId = "1060", Episode = 1, Chapter = 6, Level = 0 };
			_game.Send("map_clear", Protocol.MapClear.MakeInput(string.Empty, true));
		}
		finally { GameServer.Handlers.MapPicRate = 30; }
		Assert.Equal((2, GameServer.Handlers.ClearExp - 10), (GameData._userData._level, GameData._userData._exp));
		Assert.Equal(pics + 1, GameData._pictureData._heroPicList.Count);
		Assert.Contains(GameServer.Handlers.ChatLog, e => e.Text.Contains("event_code:" + GameServer.Handlers.ChatHeroPicChapter));
		Assert.Equal(CommonPrize.CommonType.Food, GameData._userData._mapClearPrize.Single().Type);
		Assert.Equal(food + 10, GameData._userData._food);
	}

	[Fact]
	public void ASecondRewardBoxCostsGoldAndIsRefusedWithoutIt()
	{
		StartRun(0);
		WinBoard();
		GameData._dungeonData._mapClearPrizeIndex = 0;
		_game.Send("map_clear_prize", Protocol.MapClearPrize.MakeInput("0"));
		_acc.Gold = GameServer.Handlers.PrizeAddGold - 1;
		GameData._dungeonData._mapClearPrizeIndex = 1;
		_game.Send("map_clear_prize", Protocol.MapClearPrize.MakeInput(GameServer.Handlers.PrizeAddGold.ToString()));
		Assert.Equal(123, CommonUi._basicMsgBox._msgIndex);
		Assert.Equal(1, _acc.Run.Picks);
		Assert.Equal(GameServer.Handlers.PrizeAddGold - 1, _acc.Gold);
	}
}
