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

	// After an episode's last chapter the next episode opens (the client's progress order): its first chapter's board comes from its own
	// map data; a map of the episode after it is refused.
	[Fact]
	public void TheNextEpisodesFirstChapterOpensAfterTheLastChapterWithItsOwnMap()
	{
		NewAccount();
		_acc.LastClearMapId = "1071";
		GameData._dungeonData._teamId = 1;
		SelectMap(3, 1, 1);
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
		Assert.Null(_acc.Run);
		SelectMap(2, 1, 1);
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
		Assert.True(_game.Raised(Pj1.GameEvent.MapInitializeOutput));
		Assert.Equal("2011", _acc.Run.MapId);
		Assert.Equal(GameServer.Handlers.MapLength(2, 1) - 1, _acc.Run.Nodes.Count);
		Assert.Equal("boss", _acc.Run.Nodes["0:" + (GameServer.Handlers.MapLength(2, 1) - 1)]);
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

	// ... and on its dice board, waiting for the roll (chapter 1-1's story at its start skipped with the story's own button).
	void StartMap(int level, params int[] deck)
	{
		StartRun(level, deck);
		Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Dungeon, string.Empty);
		OnTheBoard();
	}

	internal static void OnTheBoard() => Assert.True(WaitFor(() =>
	{
		if (GameObject.Find("UI_Story(Clone)/Anchor/Bn_StorySkip") != null) Player.Host.Execute("click UI_Story(Clone)/Anchor/Bn_StorySkip");
		return InDungeon() && Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting && Pj1._dungeon._cinemaPlayer.IsEnd()
			&& Pj1._dungeon._dungeonUi._dgDiceControlAction.IsDiceActive();	// the chapter's title has played
	}), Errors);

	static DgNode.NodeId MarkerAt() => Pj1._dungeon._userMarkerData.GetCurNode().GetNodeId(0);
	static string Errors => string.Join("\n", Engine.Errors.Distinct().TakeLast(3));

	// A press on the object at the path, as the Player gives it.
	static void Press(string path) { string r = Player.Host.Execute("click " + path); Assert.True(r.StartsWith("clicked"), r + "\n" + Errors); }

	// The card of the hand's slot, opened from the deck's button, then the pick in its picker.
	void UseCard(int slot, string pick)
	{
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Card_ani/Bn_card_active");
		Assert.True(WaitFor(() => Pj1._dungeon._dungeonUi._dgCardDeckAction.isActive() && !Pj1._dungeon._dungeonUi._dgCardDeckAction.IsStopAction()), Errors);
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Card_ani/Bn_card_slot_" + (slot + 1));
		Assert.True(WaitFor(() => Pj1._dungeon._cardFreeDiceUi.isActive()), Errors);
		Press("UI_Dungeon_CardFreeDice(Clone)/Anchor/" + pick);
	}

	// A new account past the tutorial at the camp: the world map, then chapter 1-6's node, which opens its info popup.
	void OpenChapterSixInfo(string account)
	{
		_acc = GameClient.NewAccount(account);
		_acc.TutorialState = GameServer.Codes.SkipTutorialState;
		_acc.LastClearMapId = GameServer.Codes.SkipMapId;
		_game.ToCamp(_acc);
		Press("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_World");
		Assert.True(WaitFor(() => GameClient.Stage._curPage?.GetPageName() == "EpisodePage" && GameClient.Stage._curPage._isInit), Errors);
		Press("UI_Episode(Clone)/Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_1/NodeMap/Bn_Ch_6/Bn_Ch_6");
	}

	// The world map's next chapter, its preparation and start: the board the server built from the chapter's map data, waiting for
	// the dice once the chapter's title has played; the dice button pressed and released rolls, and the marker moves by the roll.
	[Fact]
	public void AChaptersBoardFromTheWorldMapIsItsMapDataAndARollMovesTheMarker()
	{
		OpenChapterSixInfo("boarder");
		Press("UI_Episode(Clone)/Anchor/ChInfoPopup/Bn_EnterChapter");
		Assert.True(WaitFor(() => GameObject.Find("UI_adventure_prepare(Clone)/Anchor/Frame/Bn_Start") != null), Errors);
		Press("UI_adventure_prepare(Clone)/Anchor/Frame/Bn_Start");
		Assert.True(WaitFor(() => InDungeon() && Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting), Errors);
		Assert.Equal("1061", _acc.Run.MapId);	// a chapter's first run is its story level, on its normal level's map
		Assert.Equal(GameServer.Handlers.MapLength(1, 6), Pj1._dungeon._pathInfoList.Cast<PathInfoData>().Single()._length);
		Assert.Equal(DgNode.Type.Monster, Pj1._dungeon.GetNode(new DgNode.NodeId(0, 2)).GetNodeType());
		Assert.True(WaitFor(() => Pj1._dungeon._dungeonUi._dgDiceControlAction.IsDiceActive()), Errors);	// the title's animation ended
		Assert.False(Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf);
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		Assert.True(WaitFor(() => Pj1._dungeon._curState.GetStateType() != DgState.Type.DiceCastWaiting), Errors);
		int roll = Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount;
		Assert.True(WaitFor(() => MarkerAt()._nodeNo == roll), Errors);
	}

	// A chapter's drop in its info popup opens the item info (its name), whose close hides it again.
	[Fact]
	public void AChaptersDropOpensItsItemInfoAndItsCloseHidesIt()
	{
		OpenChapterSixInfo("dropper");
		Press("UI_Episode(Clone)/Anchor/ChInfoPopup/Specialties/ItemSlot_0/Item_0");
		Assert.True(WaitFor(() => Player.Host.Execute("screen").Contains("ItemInfo/Label_Name label=")), Errors);
		Press("UI_Popup_SpecialtyItemsInfo(Clone)/Anchor/Bn_CloseItemInfoPopup");
		Assert.Null(GameObject.Find("UI_Popup_SpecialtyItemsInfo(Clone)/Anchor"));
	}

	// The board's pause menu: continue closes it; back leaves the board for the world map.
	[Fact]
	public void ThePauseMenuContinuesOrLeavesForTheWorldMap()
	{
		StartMap(0);
		Press("UI_Dungeon(Clone)/Anchor/Bn_Pause");
		Press("UI_Dungeon_pause_menu(Clone)/Anchor/Bn_continue");
		Assert.Null(GameObject.Find("UI_Dungeon_pause_menu(Clone)/Anchor"));
		Press("UI_Dungeon(Clone)/Anchor/Bn_Pause");
		Press("UI_Dungeon_pause_menu(Clone)/Anchor/Bn_back");
		Assert.True(WaitFor(() => GameClient.Stage?._curPage?.GetPageName() == "EpisodePage"), Errors);
	}

	// The pause menu hides the silver box while none is earned; after a chest's silver it shows it again.
	[Fact]
	public void ThePauseMenuShowsTheSilverOfAChestOpenedAfterAnEarlierPause()
	{
		StartMap(0, 12);
		Press("UI_Dungeon(Clone)/Anchor/Bn_Pause");
		Assert.Null(GameObject.Find("UI_Dungeon_pause_menu(Clone)/Anchor/get_silver"));
		Press("UI_Dungeon_pause_menu(Clone)/Anchor/Bn_continue");
		UseCard(0, "dice_3");	// node 3 is the board's chest
		Assert.True(WaitFor(() => MarkerAt()._nodeNo == 3 && GameData._dungeonData._totalSilver > 0 && Waiting()), Errors);
		Press("UI_Dungeon(Clone)/Anchor/Bn_Pause");
		Assert.Equal(GameData._dungeonData._totalSilver.ToString(), GameObject.Find("UI_Dungeon_pause_menu(Clone)/Anchor/get_silver/Label_silver")?.GetComponent<UILabel>().text);
	}

	// The free-dice card from the hand: its picker, card_use, the chosen roll moves the marker; the card leaves hand and stock.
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

	// The thief of a level-1 map appears on the start's turn ahead of the marker and moves on ahead; a roll that reaches it stops on
	// its node, and the catch (node_thief) takes a hit point and pays.
	[Fact]
	public void CatchingTheThiefTakesAHitPointAndPaysItsPrize()
	{
		StartMap(1, 12);
		var thief = Pj1._dungeon.GetThiefEvent();
		Assert.Equal(2, thief._hp);
		Assert.Equal(GameServer.Handlers.ThiefNode, thief._appearNodeId._pathId + ":" + thief._appearNodeId._nodeNo);
		var at = thief._thiefMarkerData.GetCurNode().GetNodeId(0);
		Assert.True(at._nodeNo > thief._appearNodeId._nodeNo && MarkerAt()._nodeNo == 0);	// it moved on, ahead of the marker
		int silver = _acc.Silver;
		UseCard(0, "dice_6");
		Assert.True(WaitFor(() => thief._hp == 1), Errors);
		Assert.Equal(at, MarkerAt());	// the roll stopped on the thief
		Assert.Equal(1, _acc.Run.ThiefHp);
		Assert.Equal(silver + GameServer.Handlers.ThiefSilver, _acc.Silver);
	}

	// The client sends its turn counter before raising it: a catch in the thief's first turn comes with the turn before it.
	[Fact]
	public void ACatchInTheThiefsFirstTurnIsTakenAtTheTurnTheClientSends()
	{
		StartMap(1);
		Pj1._dungeon._diceControlList.Add(0);	// the roll that led there, with no dice control
		_game.Send("node_thief", Protocol.NodeThief.MakeInput(GameServer.Handlers.ThiefTurn - 1, new DgNode.NodeId(0, 5)));
		Assert.True(_game.Raised(Pj1.GameEvent.NodeThiefOutput));
		Assert.Equal(1, _acc.Run.ThiefHp);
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

	// The revive button of the dungeon's hero panel, its gold prompt, node_revive: the hero stands again and the gold is spent.
	[Fact]
	public void AFallenHeroRevivedForGoldStandsAgainAtFullHp()
	{
		StartMap(0);
		var (id, hero) = FallenHero();
		Pj1._dungeon._dungeonUi._dgStatChangeAction.ReflashHeroData();	// as a battle's end shows the team (NeBattle)
		_acc.Gold = GameData._userData._gold = 15;
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/UIHero/Hero1/Bn_Rebirth");
		Press("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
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
	// Chapter 1-1's story leaves a tutorial for the next board battle while the tutorial manager is up: its speech is tapped through
	// and Auto pressed when it asks for it, as the player does.
	internal static void PlayBattle()
	{
		Assert.True(WaitFor(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq()), Errors);
		var battle = Pj1._battlePlayer;
		Assert.True(WaitFor(() =>
		{
			if (battle._btActionSelectPage.IsActive()) Player.Host.Execute("click UI_Battle(Clone)/Anchor/ActionSelect/Bn_DoAction");
			if (GameObject.Find("UI_Tutorial(Clone)/Anchor/Tutorial_Bg") != null)
				Player.Host.Execute(Pj1._tutorialMgr.GetTutorialEventPlayer().GetCurCmdList().Cast<TutorialCmd>().FirstOrDefault() is TutorialCmdButtonComplusion
					? "click UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto" : "click UI_Tutorial(Clone)/Anchor/Tutorial_Bg");
			return battle._battleEndOutput_battleResultNode != null;
		}, 60000), battle._curState?.GetStateType() + " " + battle._playOrder + " " + Errors);
	}

	// A battle node on the board: node_battle_start (the player's side named), the battle through the core, node_battle_end;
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

	// A lost node battle shows the lose page; the run is lost until a retry, and no exp is gained. The page waits for the player
	// while its counter runs (its animation's length): revive without the gold is refused with its message; with it, node_battle_retry
	// fights the battle again; lost again, giving up (map_fail) ends the run and leaves for the world map.
	[Fact]
	public void ABattleNodeLostOnTheBoardShowsTheLosePageWhoseReviveRetriesAndGiveUpEndsTheRun()
	{
		StartMap(0, 12);
		_acc.Run.Chapter = 30;	// monsters far above the team
		_acc.Gold = 0;
		int reports = Bugsnag.Reports.Count;
		RollToBattle();
		PlayBattle();
		var lose = (BtResultLosePage)Pj1._dungeon._btResultLosePage;
		Assert.True(WaitFor(() => lose.IsActive()), Errors);
		Assert.True(_acc.Run.Lost);
		Assert.Equal(0, _acc.Exp);
		Player.Host.Execute("frames 150");	// 5 s of the counter
		Assert.True(lose.IsActive());
		const string page = "UI_Battle_Result_lose(Clone)/Anchor/";
		Press(page + "Bn_Rebirth");
		Press(page + "Pop_Rebirth_ask/Bn_rebirth");
		Assert.Equal(7, CommonUi._basicMsgBox._msgIndex);
		Press("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_01");
		Assert.True(_acc.Run.Lost);
		_acc.Gold = GameData._userData._gold = GameData._dungeonData._battleReviveGold;
		Press(page + "Pop_Rebirth_ask/Bn_rebirth");
		Assert.True(WaitFor(() => !_acc.Run.Lost), Errors);
		Assert.Equal(0, _acc.Gold);
		Assert.True(WaitFor(() => !lose.IsActive()), Errors);
		Assert.True(WaitFor(() =>	// the same node's battle again, lost again
		{
			if (Pj1._battlePlayer?._btActionSelectPage.IsActive() == true) Player.Host.Execute("click UI_Battle(Clone)/Anchor/ActionSelect/Bn_DoAction");
			return lose.IsActive() && _acc.Run.Lost;
		}, 60000), Errors);
		Press(page + "Bn_go_camp");
		Press(page + "Pop_up_to_camp/Bn_camp");
		Assert.True(WaitFor(() => _acc.Run == null && GameClient.Stage is CampStage && GameClient.Stage._curPage?.GetPageName() == "EpisodePage"), Errors);
		Assert.Empty(Engine.Errors);
		Assert.True(reports == Bugsnag.Reports.Count, string.Join("\n", Bugsnag.Reports.Skip(reports)));
	}

	void WinBoard()
	{
		foreach (var n in _acc.Run.Nodes.Where(n => n.Value == "battle" || n.Value == "boss"))
			_acc.Run.Done.Add(n.Key);
	}

	// The won board's clear screen: a reward box (map_clear_prize), then bn_ok (map_clear) pays the clear.
	[Fact]
	public void ClearingTheBoardOpensARewardBoxThenPaysTheClear()
	{
		StartMap(0);
		WinBoard();
		int silver = _acc.Silver;
		Pj1._dungeon.SetEditDungeonState(DgState.Type.MapClear);	// as the board's last node does
		Pj1._dungeon._curState.Activate();
		const string boxes = "UI_Reward_Finish(Clone)/Anchor/RewardPage/box_select/";
		// the boxes take their first presses once they have dropped; the OK button once the box is open
		Assert.True(WaitFor(() => { Player.Host.Execute("click " + boxes + "box_obj1/bn_select_box1"); return _acc.Run.Picks == 1 && !Pj1._gameMgr._isRequestWWW; }), Errors);
		Assert.Equal(silver + 200, _acc.Silver);
		Assert.Equal(1, GameData._dungeonData._mapClearPrizeIndex);
		Assert.True(WaitFor(() => { Player.Host.Execute("click " + boxes + "bn_ok"); return _game.Raised(Pj1.GameEvent.MapClearOutput); }), Errors);
		Assert.True(_acc.Run.Cleared);
		Assert.Equal(silver + 200 + GameServer.Handlers.ClearSilver, _acc.Silver);
		Assert.Equal(_acc.Silver, GameData._userData._silver);
	}

	// A further box the player cannot pay for yet: the gold popup opens and the box's gold button stays on offer (DgMapClearUi).
	[Fact]
	public void AFurtherRewardBoxWithTooLittleGoldStaysOnOffer()
	{
		StartMap(0);
		WinBoard();
		Pj1._dungeon.SetEditDungeonState(DgState.Type.MapClear);
		Pj1._dungeon._curState.Activate();
		const string boxes = "UI_Reward_Finish(Clone)/Anchor/RewardPage/box_select/";
		Assert.True(WaitFor(() => { Player.Host.Execute("click " + boxes + "box_obj1/bn_select_box1"); return _acc.Run.Picks == 1 && !Pj1._gameMgr._isRequestWWW; }), Errors);
		_acc.Gold = GameData._userData._gold = GameData._dungeonData._mapClearPrizeAddGold - 1;
		Assert.True(WaitFor(() => { Player.Host.Execute("click " + boxes + "box_obj2/bn_gold2"); return CommonUi._basicMsgBox.IsActive(); }), Errors);
		Assert.NotNull(GameObject.Find(boxes + "box_obj2/bn_gold2"));	// Find sees active objects only
		Assert.Equal(1, _acc.Run.Picks);
	}

	// A movie over the board (as the map clear's end movie plays) hides the map and its background; its end shows them again.
	[Fact]
	public void AMovieOverTheBoardHidesTheMapAndShowsItAgainWhenItEnds()
	{
		StartMap(0);
		GameObject map = Pj1._dungeon._tileMapMgr._cullDecoGo;
		Assert.True(map.activeSelf);
		Pj1._fullCinemaMgr.Start("001");
		Assert.True(Pj1._fullCinemaMgr.IsActive());
		Assert.False(map.activeSelf);
		Assert.True(WaitFor(() => !Pj1._fullCinemaMgr.IsActive(), 60000), Errors);
		Assert.True(map.activeSelf);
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

	// A map clear raises the user's exp on the core's curve (here to level 2), finds a hero picture at the server's rate (the picture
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
			_acc.Run = new GameServer.MapRun { MapId = "1061", Episode = 1, Chapter = 6, Level = 0 };
			_game.Send("map_clear", Protocol.MapClear.MakeInput(string.Empty, true));
		}
		finally { GameServer.Handlers.MapPicRate = 30; }
		Assert.Equal((2, GameServer.Handlers.ClearExp - 10), (GameData._userData._level, GameData._userData._exp));
		Assert.Equal(pics + 1, GameData._pictureData._heroPicList.Count);
		Assert.Contains(GameServer.Handlers.ChatLog, e => e.Text.Contains("event_code:" + GameServer.Handlers.ChatHeroPicChapter));
		Assert.Equal(CommonPrize.CommonType.Food, GameData._userData._mapClearPrize.Single().Type);
		Assert.Equal(food + 10, GameData._userData._food);
	}

	// A picture node on the board (the hero the server picks pictures of): the marker stops on it, the boss is won, and the clear
	// gives the picture (the node trace told the server); its row on the reward page opens the picture, and the picture closes it.
	[Fact]
	public void ADroppedPicturesRowOpensThePictureWhichClosesItself()
	{
		StartMap(0, 12);
		foreach (var h in _acc.Heroes) h.Level = 20;	// strong enough for the boss
		GameServer.Handlers.MapPicRate = 0;	// the node's picture alone
		int pic = int.Parse(_acc.Run.Nodes.Single(n => n.Value == "heropic").Key.Substring(2));
		UseCard(0, "dice_" + pic);
		Assert.True(WaitFor(() => MarkerAt()._nodeNo == pic && Waiting()), Errors);
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");	// any roll reaches the boss
		PlayBattle();
		Assert.True(WaitFor(() => GameObject.Find("UI_Result_Hero(Clone)/Anchor/Popup_ResultWin/Bn_CloseResultWinPopup") != null), Errors);
		Press("UI_Result_Hero(Clone)/Anchor/Popup_ResultWin/Bn_CloseResultWinPopup");
		const string page = "UI_Reward_Finish(Clone)/Anchor/RewardPage/";
		Assert.True(WaitFor(() => { Player.Host.Execute("click " + page + "box_select/box_obj1/bn_select_box1"); return _acc.Run.Picks == 1 && !Pj1._gameMgr._isRequestWWW; }), Errors);
		Assert.True(WaitFor(() => { Player.Host.Execute("click " + page + "box_select/bn_ok"); return GameObject.Find(page + "box_reward/Scroll View") != null && GameObject.Find(page + "box_reward/Image Button_item") == null; }), Errors);	// the rows revealed
		GameServer.Handlers.MapPicRate = 30;
		string code = _acc.Run.PicCode.ToString();
		Assert.Equal(new[] { code }, _acc.HeroPics.Select(p => (string)p.Attribute("hero_code")));
		Assert.Contains(GameData._pictureData._heroPicList, p => p.code == code);
		int row = GameData._dungeonData.GetAcqPrizeList().Cast<Prize>().ToList().FindIndex(p => p._heroPicCode != 0);
		Assert.True(WaitFor(() => { Press(page + "box_reward/Scroll View/scroll_view_item_parent/RewardItem_" + row); return GameObject.Find("UI_Reward_Finish_Picture(Clone)") != null; }), Errors);	// once the last reveal has ended
		Assert.Equal(TableData.GetStr("db_hero", code, "name"), GameObject.Find("UI_Reward_Finish_Picture(Clone)/Anchor/Picture/Label_Name").GetComponent<UILabel>().text);
		Press("UI_Reward_Finish_Picture(Clone)/Anchor/Picture");
		Assert.True(WaitFor(() => GameObject.Find("UI_Reward_Finish_Picture(Clone)/Anchor") == null), Errors);
		Assert.Empty(Engine.Errors);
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
