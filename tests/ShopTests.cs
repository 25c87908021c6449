using static GameClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The cash shop's gold tab and the dungeon's PopupCashShop on the default iPhone build: the packs at the prices the
// iOS store lists, and real-money purchases that reach the store's unpaid answer and the game's own handling of it.
public class ShopTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly List<string> _posts = new List<string>();	// the requests the server answered
	readonly GameServer.Account _acc;

	public ShopTests()
	{
		BuildConfig._platform = BuildConfig.Platform.iPhone;	// the Player's build: the camp data's reply starts the iOS store
		GameServer.Server.Log = _posts.Add;
		_acc = NewAccount("shopper");
		_acc.TutorialState = GameServer.Codes.SkipTutorialState;
		_acc.LastClearMapId = GameServer.Codes.SkipMapId;
		// signed in, the camp data's reply goes on through the intro's own chain (the store, purchase_check) to the camp
		GameData._userData._tokenNid = GameData._userData._userNid = _acc.Nid.ToString();
		GameData._userData._tokenSid = _acc.Session;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.True(Settle(() => Stage is CampStage && Stage._curPage is CampMainPage && Stage._curPage._isInit), string.Join("\n", Engine.Errors));
		Settle();
	}

	public void Dispose()
	{
		GameServer.Server.Log = null;
		_game.Dispose();
		BuildConfig._platform = BuildConfig.Platform.Android;
	}

	// A click as the Player gives it (on a page with no prefab content the button is made there).
	static void Click(string path)
	{
		Assert.StartsWith("clicked", Player.Host.Execute("click " + path));
		Settle();
	}

	static string Label(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

	const string Tab = "UI_Shop_Cash(Clone)/Anchor/Tab_Gold/";

	// The camp's item-shop NPC opens the shop on its gold tab; a new account's first-purchase offer comes up over it.
	void OpenGoldTab()
	{
		Click("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_ShopItem");
		Assert.True(Settle(() => Stage._curPage is ShopCashPage && Stage._curPage.IsActive() && GameObject.Find(Tab + "Bn_Gold_0") != null), string.Join("\n", Engine.Errors));
		Settle();
	}

	// What an unpaid answer leaves: the purchase over, no receipt sent, no gold.
	void AssertNothingBought(int gold)
	{
		Assert.False(HtPurchaseIOS.IsPurchasing);
		Assert.False(CommonUi._waitingPopup.activeSelf);
		Assert.DoesNotContain(_posts, p => p.Contains("_for_apple"));
		Assert.Equal(gold, _acc.Gold);
		Assert.Equal(gold, GameData._userData._gold);
	}

	[Fact]
	public void TheItemShopNpcOpensTheGoldTabWithThePacksAtTheStoresPrices()
	{
		OpenGoldTab();
		Assert.Equal("Gold 30", Label(Tab + "Bn_Gold_0/Label_Num"));
		Assert.Equal("$2.99", Label(Tab + "Bn_Gold_0/Bn_Buy/Label_buy"));
		Assert.Equal("Gold 1,200", Label(Tab + "Bn_Gold_5/Label_Num"));
		Assert.Equal("200", Label(Tab + "Bn_Gold_5/Icon/Label_Bonusnum/Label_BonusNum_002"));
		Assert.Equal("$99.99", Label(Tab + "Bn_Gold_5/Bn_Buy/Label_buy"));
		Assert.Equal("$4.99", Label(Tab + "Bn_Gold_6/Bn_Buy/Label_buy"));	// the daily-gold contract
		// the first-purchase offer: each pack's gold twice
		Assert.Equal("30 + 30", Label("UI_EventPopup_Aira_002(Clone)/contents/Bn_Gold_0/Label_Num"));
		Assert.Equal("$2.99", Label("UI_EventPopup_Aira_002(Clone)/contents/Bn_Gold_0/Bn_Buy/Label_buy"));
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void AGoldPackBoughtFromTheTabGetsTheStoresUnpaidAnswerAndGrantsNothing()
	{
		OpenGoldTab();
		int gold = _acc.Gold;
		Click("UI_EventPopup_Aira_002(Clone)/Bn_Close_Aira_EventPopup_2");
		Click(Tab + "Bn_Gold_1/Bn_Buy");
		Assert.Equal(55, CommonUi._basicMsgBox._msgIndex);	// the purchase's confirmation
		Click("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		AssertNothingBought(gold);
		Assert.True(GameData._userData.FirstGoldBuy);	// no purchase went through
	}

	[Fact]
	public void TheDailyGoldContractGetsTheStoresUnpaidAnswerAndStartsNoContract()
	{
		OpenGoldTab();
		int gold = _acc.Gold;
		Click("UI_EventPopup_Aira_002(Clone)/Bn_Close_Aira_EventPopup_2");
		Click(Tab + "Bn_Gold_6/Bn_Buy");
		Assert.Equal("$4.99", Label(Tab + "ContractPopup/Bn_Buy_Gold_Supply/Label_buy"));
		Click(Tab + "ContractPopup/Bn_Buy_Gold_Supply");
		AssertNothingBought(gold);
		Assert.Null(GameObject.Find(Tab + "ContractPopup"));
		Assert.False(GameData._goldSupplyContractData.IsContract);
		Assert.False(_acc.Supplies.ContainsKey("gold"));
		Assert.NotNull(GameObject.Find(Tab + "Bn_Gold_6/Bn_Buy"));
	}

	// The dungeon's gold shop on a defeat: the board's first battle lost (its monsters far above the team), the lose page's revive with
	// too little gold asks to buy gold, then PopupCashShop opens over it with its packs, under the first-purchase offer, which closes; a
	// pack's purchase gets the store's unpaid answer, and the shop closes back to the revive question.
	[Fact]
	public void ALostBattlesReviveWithoutGoldOpensTheDungeonsGoldShopWithItsPacks()
	{
		ShopPopupTests.LoseABattle(_acc);

		Click("UI_Battle_Result_lose(Clone)/Anchor/Bn_Rebirth");
		Click("UI_Battle_Result_lose(Clone)/Anchor/Pop_Rebirth_ask/Bn_rebirth");
		Assert.Equal(7, CommonUi._basicMsgBox._msgIndex);	// too little gold: to the shop?
		Click("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		Assert.True(Pj1._dungeon._popupCashShop.IsActive());
		string shop = "UI_Shop_CashPopup(Clone)/contents/";
		Assert.Equal("Gold 50", Label(shop + "Bn_Gold_1/Label_Num"));
		Assert.Equal("$4.99", Label(shop + "Bn_Gold_1/Bn_Buy/Label_buy"));
		Assert.Equal("$99.99", Label(shop + "Bn_Gold_5/Bn_Buy/Label_buy"));
		Assert.Equal("50 + 50", Label("UI_Shop_CashPopup_First(Clone)/contents/Bn_Gold_1/Label_Num"));
		int gold = _acc.Gold;
		Click("UI_Shop_CashPopup_First(Clone)/Bn_Close_Shop_CashPopup_First");
		Click(shop + "Bn_Gold_2/Bn_Buy");
		Assert.Equal(55, CommonUi._basicMsgBox._msgIndex);
		Click("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");	// the iPhone build's store answers unpaid
		AssertNothingBought(gold);
		Click("UI_Shop_CashPopup(Clone)/Bn_Close_Shop_CashPopup");
		Assert.False(Pj1._dungeon._popupCashShop.IsActive());
		Assert.NotNull(GameObject.Find("UI_Battle_Result_lose(Clone)/Anchor/Pop_Rebirth_ask/Bn_rebirth_cancle"));
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	// Chapter 1-7's first clear (its story-level run, map 1071) pays gold, and the world map offers the starter pack
	// (Gechild_001) after the chapter's prize: its products and the store's price; its purchase gets the store's unpaid answer.
	[Fact]
	public void ChapterOneSevensFirstClearOffersTheStarterPackWhosePurchaseGetsTheUnpaidAnswer()
	{
		_acc.LastClearMapId = "1061";
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Settle();
		Click("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_World");
		Click("UI_Episode(Clone)/Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_1/NodeMap/Bn_Ch_7/Bn_Ch_7");
		Click("UI_Episode(Clone)/Anchor/ChInfoPopup/Bn_EnterChapter");
		Click("UI_adventure_prepare(Clone)/Anchor/Frame/Bn_Start");
		DungeonTests.OnTheBoard();
		_acc.Run.Done.Add(_acc.Run.Nodes.Single(n => n.Value == "boss").Key);	// the boss won
		Pj1._dungeon.SetEditDungeonState(DgState.Type.MapClear);	// as the board's last node does
		Pj1._dungeon._curState.Activate();
		const string boxes = "UI_Reward_Finish(Clone)/Anchor/RewardPage/box_select/";
		Assert.True(Settle(() => { Player.Host.Execute("click " + boxes + "box_obj1/bn_select_box1"); return _acc.Run.Picks == 1 && !Pj1._gameMgr._isRequestWWW; }), string.Join("\n", Engine.Errors));
		Assert.True(Settle(() => { Player.Host.Execute("click " + boxes + "bn_ok"); return _acc.Run.Cleared; }), string.Join("\n", Engine.Errors));
		Assert.True(Settle(() => { Player.Host.Execute("click \"UI_Reward_Finish(Clone)/Anchor/RewardPage/box_reward/Image Button_camp\""); return Stage is CampStage; }), string.Join("\n", Engine.Errors));
		Assert.True(Settle(() => GameObject.Find("UI_Popup_PrizeAcquire(Clone)/Anchor/Popup_Goods") != null), string.Join("\n", Engine.Errors));
		Click("UI_Popup_PrizeAcquire(Clone)/Anchor/Popup_Goods/button/Bn_Ok");
		const string pack = "UI_EventPopup_Gechild_001(Clone)/Panel/contents/";
		Assert.True(Settle(() => GameObject.Find(pack + "Bn_buy/Label_price") != null), string.Join("\n", Engine.Errors));
		Assert.Equal("Premium picture x5", Label(pack + "slot_Package002/Label_text_001"));
		Assert.Equal("Exp Cherry x300", Label(pack + "slot_Package003/Label_text_001"));
		Assert.Equal("$0.99", Label(pack + "Bn_buy/Label_price"));
		int gold = _acc.Gold;
		Click(pack + "Bn_Buy_Popup_Confirm");
		Click(pack + "Bn_buy");
		Click("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		AssertNothingBought(gold);
		Assert.Equal(0, GameData._userData._starter_pack_purchase_count);
		Assert.NotNull(GameObject.Find(pack + "Bn_buy"));
		Assert.Equal(("1071", "1071"), (_acc.LastClearMapId, MapUtil.lastClearMapId));
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}
}

// The camp's sale popups, the loser pack and the dungeon's gold shop on the iPhone build, through their pages: a purchase
// gets the store's unpaid answer, grants nothing, and the popup closes.
public class ShopPopupTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = NewAccount("popups");
	const string Lose = "UI_Battle_Result_lose(Clone)/Anchor/";

	public ShopPopupTests()
	{
		BuildConfig._platform = BuildConfig.Platform.iPhone;
		_acc.TutorialState = GameServer.Codes.SkipTutorialState;
		_acc.LastClearMapId = "4061";	// past 2-7-1 (the sales) and in episode 4 (the loser pack)
		(GameServer.Operator.SaleStart, GameServer.Operator.SaleEnd) = (GameServer.Accounts.Now - 60, GameServer.Accounts.Now + 3600);
		GameData._userData._tokenNid = GameData._userData._userNid = _acc.Nid.ToString();
		GameData._userData._tokenSid = _acc.Session;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());	// on through the intro's chain (the store) to the camp
		Assert.True(Settle(() => Stage is CampStage && Stage._curPage is CampMainPage && Stage._curPage._isInit), string.Join("\n", Engine.Errors));
		Settle();
	}

	public void Dispose()
	{
		_game.Dispose();
		BuildConfig._platform = BuildConfig.Platform.Android;
	}

	void AssertUnpaid()
	{
		Assert.False(HtPurchaseIOS.IsPurchasing);
		Assert.Equal((0, 0), (_acc.Gold, GameData._userData._gold));
	}

	// The board's first battle lost (its monsters far above the team): the lose page.
	internal static void LoseABattle(GameServer.Account acc)
	{
		ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_World");
		ClickPath("UI_Episode(Clone)/Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_1/NodeMap/Bn_Ch_1/Bn_Ch_1");
		ClickPath("UI_Episode(Clone)/Anchor/ChInfoPopup/EnterChapterStoryMode/Bn_EnterChapter");
		ClickPath("UI_adventure_prepare(Clone)/Anchor/Frame/Bn_Start");
		DungeonTests.OnTheBoard();
		acc.Run.Chapter = 30;	// monsters far above the team
		Pj1._dungeon._diceNoList[0] = 1;	// the roll, 2, lands on the first battle node
		ClickPath("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		ClickPath("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		DungeonTests.PlayBattle();
		Assert.True(Settle(() => GameObject.Find(Lose + "Bn_go_camp") != null), string.Join("\n", Engine.Errors));
	}

	// The sale's and the gechard's package: confirmed, unpaid, the popup closed; the gechard's icon opens its popup again after that.
	[Fact]
	public void ASalePackageAndAGechardPackageAreBoughtUnpaidAndTheirPopupsClose()
	{
		const string aira = "UI_EventPopup_Aira_001(Clone)/", gechard = "UI_EventPopup_Gechild(Clone)/";
		ClickPath("UI_Event_Button(Clone)/Anchor/Menu/Slot_0/Bn_Event_Aira(Clone)");
		Assert.Equal("Gold 300\nGrade A picture", GameObject.Find(aira + "contents/slot_Package002/Label_text_001").GetComponent<UILabel>().text);
		ClickPath(aira + "contents/slot_Package002/Bn_buy");
		ClickPath(aira + "popup_confirm/Bn_Buy_Popup_Confirm");
		AssertUnpaid();
		ClickPath(aira + "contents/Bn_Close_EventPopup");
		Assert.Null(GameObject.Find(aira));
		ClickPath("UI_Event_Button(Clone)/Anchor/Menu/Slot_1/Bn_Event_Gechild(Clone)");
		ClickPath(gechard + "contents/slot_Package003/Bn_buy");
		ClickPath(gechard + "popup_confirm/Bn_Buy_Popup_Confirm");
		AssertUnpaid();
		ClickPath(gechard + "contents/Bn_Close_EventPopup");
		Assert.Null(GameObject.Find(gechard));
		ClickPath("UI_Event_Button(Clone)/Anchor/Menu/Slot_1/Bn_Event_Gechild(Clone)");	// the store's refusal left the icons usable
		Assert.NotNull(GameObject.Find(gechard + "contents/Bn_Close_EventPopup"));
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	// Given up after a lost battle, the world map offers the loser pack (episode 4 reached): bought unpaid, it stays; its close closes it.
	[Fact]
	public void TheLoserPackAfterALostBattleIsBoughtUnpaidAndCloses()
	{
		LoseABattle(_acc);
		ClickPath(Lose + "Bn_go_camp");
		ClickPath(Lose + "Pop_up_to_camp/Bn_camp");
		const string pack = "UI_EventPopup_Gechild_002(Clone)/Panel/contents/";
		Assert.True(Settle(() => GameObject.Find(pack + "Bn_buy") != null), string.Join("\n", Engine.Errors));
		Assert.Equal("$8.99", GameObject.Find(pack + "Bn_buy/Label_price").GetComponent<UILabel>().text);
		ClickPath(pack + "Bn_buy");
		ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		AssertUnpaid();
		ClickPath(pack + "Bn_Close_Aira_EventPopup");
		Assert.Null(GameObject.Find("UI_EventPopup_Gechild_002(Clone)"));
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}
}
