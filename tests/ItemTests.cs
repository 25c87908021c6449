/*
 * Exercises item storage, the blacksmith's enchant, polish and extract, the cash, item and picture
 * shops, and the gamble house, with a GameClient talking to an in-process game server. ItemTests
 * sends protocol requests straight through Send and checks that the server-side Account and the
 * client's GameData agree afterwards. The other classes press UI objects by hierarchy path and
 * wait on frames through RunUntil or Settle. xUnit builds a new instance of a class for each fact,
 * so each fact gets its own client and account, torn down through Dispose. Prices the client works
 * out from HtCore, TableData or config are compared with what the server account actually loses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Protocol;
using Xunit;

// Storage, blacksmith, shops and gamble house: the game's own requests and reply handling against the server stand-in,
// prices as the client computes them (HtCore, camp_initialize's charges) checked against what the server takes.
public class ItemTests : IDisposable
{
	/// <summary>
	/// One client per fact; xUnit disposes it through Dispose when the fact ends.
	/// </summary>
	readonly GameClient _game = new GameClient();
	/// <summary>
	/// Server-side account: facts write its balances to set up a case and read them back to see
	/// what the server charged or granted.
	/// </summary>
	readonly GameServer.Account _acc;

	// A signed-in account, with camp_initialize and item_list answered.
	public ItemTests()
	{
		// Signing in creates the account before any request, so the balances below can be set on
		// it directly.
		_acc = _game.SignIn();
		(_acc.Gold, _acc.Silver, _acc.ScochStone) = (1000, 50000, 20);
		Send("camp_initialize", CampInitialize.MakeInput());
		// Fills the client's equipment list that Stock filters; the counts in the facts (two sold
		// leaves one, one bought makes four) show three unequipped items at start.
		Send("item_list", ItemList.MakeInput(true, true));
	}

	void Send(string php, XmlDocument input) => _game.Send(php, input);	// it waits for the requests queued meanwhile too

	/// <summary>
	/// Pumps frames until nothing is pending or in flight, or ten seconds pass; on timeout it
	/// returns without failing, so the caller has to assert on state afterwards.
	/// </summary>
	static void Settle()
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// Three signs of pending work are checked: a php name still set, queued update protocols,
		// and a WWW request in progress.
		while ((Pj1._phpName.Length > 0 || Pj1._updateProtocolDic.Count > 0 || Pj1._gameMgr._isRequestWWW) && clock.ElapsedMilliseconds < 10000)
		{
			UnityEngine.Engine.Frame();
			// Yields the thread between frames so the loop does not spin a core for the whole ten
			// seconds.
			System.Threading.Thread.Sleep(1);
		}
	}

	public void Dispose() => _game.Dispose();

	/// <summary>
	/// Items whose _heroId is 0, i.e. not on a hero; a new list is built on each read, so it
	/// reflects items removed or added by the latest reply.
	/// </summary>
	static List<ItemData.Item> Stock => GameData._itemData._eqItemDataList.Cast<ItemData.Item>().Where(i => i._heroId == 0).ToList();
	/// <summary>
	/// Reads required level and grade for the item's code from the item base table and feeds them
	/// to HtCore.EvalItemPrice, truncated to int; this is the price the sale must pay.
	/// </summary>
	static int Price(ItemData.Item i) => (int)HtCore.EvalItemPrice(ItemUtil.GetIntValue(i._code.ToString(), ItemUtil.DbAtrbBase.reqLv), ItemUtil.GetIntValue(i._code.ToString(), ItemUtil.DbAtrbBase.grade));
	/// <summary>
	/// Checks the server account and the client's user data separately, so a charge applied on only
	/// one side still fails.
	/// </summary>
	void AssertWallet(int gold, int silver) { Assert.Equal((gold, silver), (_acc.Gold, _acc.Silver)); Assert.Equal((gold, silver), (GameData._userData._gold, GameData._userData._silver)); }

	[Fact]
	public void SellingStockItemsPaysTheClientsPriceAndRemovesThem()
	{
		// The first two of the three starting items; the third stays to confirm only the sold ones
		// go.
		var sold = Stock.Take(2).ToList();
		Send("item_sell", ItemSell.MakeInput(sold));
		Assert.True(_game.Raised(Pj1.GameEvent.ItemSellOutput));
		// Gold must not move; silver rises by the client-side prices summed, e.g. prices 120 and
		// 300 give 50420.
		AssertWallet(1000, 50000 + sold.Sum(Price));
		// The client's item objects are still held here, so removal shows as the _isInvalid flag
		// on them.
		Assert.All(sold, i => Assert.True(i._isInvalid));
		// One item left on the client and one on the server.
		Assert.Single(Stock);
		Assert.Single(_acc.Items);
	}

	[Fact]
	public void StockExpansionCostsTheShownGoldAndIsRefusedWhenShort()
	{
		int gold = GameData._itemData.GetCurStockSlotGold();
		// A positive price makes sure the purchase actually moves gold.
		Assert.True(gold > 0);
		// The price goes out as a string, the same figure the client shows.
		Send("item_stock_buy", StockBuy.MakeInput(gold.ToString()));
		// One expansion brings the slot count to 35 on the client.
		Assert.Equal(35, GameData._itemData._eqItemStockSlotCount);
		Assert.Equal(1000 - gold, GameData._userData._gold);

		// With no gold the second expansion must be refused: the count stays 35 on the client and
		// on the server's ItemSlots.
		_acc.Gold = 0;
		Send("item_stock_buy", StockBuy.MakeInput(GameData._itemData.GetCurStockSlotGold().ToString()));
		Assert.Equal(35, GameData._itemData._eqItemStockSlotCount);
		Assert.Equal(35, _acc.ItemSlots);
	}

	[Fact]
	public void SellingCardsPaysAFifthOfTheirPrice()
	{
		// Sells two of card 1; a count of 1 left afterwards means the account held three.
		Send("card_sell", CardSell.MakeInput(1, 2));
		Assert.Equal(1, (int)GameData._itemData._cardCntTable[1u]);
		// Integer arithmetic multiplies before dividing: a card price of 3 pays 2*3/5 = 1, where
		// 2*(3/5) would pay 0.
		Assert.Equal(50000 + 2 * CardUtil.GetCardPrice(1) / 5, _acc.Silver);

		// Only one card 1 is left, so a second sale of two must be refused with both sides still
		// at 1.
		Send("card_sell", CardSell.MakeInput(1, 2));
		Assert.Equal(1, _acc.Cards[1]);
		Assert.Equal(1, (int)GameData._itemData._cardCntTable[1u]);
	}

	// pray3 lifts the level-2 chance (95%) to 100%.
	[Fact]
	public void EnchantWithPrayScrollRaisesTheLevelForTheShownPrice()
	{
		var item = Stock[0];
		// The material is built on the enchant popup prefab, with only its key set to the pray3
		// scroll.
		var pray = new ItemEnchantMaterialPopup.Material((UnityEngine.GameObject)UnityEngine.Resources.Load("UiPage/Popup/Popup_Enchant")) { Key = "pray3" };
		// Upgrade price for target level 2, from the code's required level and the item's grade.
		int silver = (int)HtCore.evalUpgradePrice(2, ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.reqLv), item._grade);
		// Two material slots, the second left empty; the scroll's gold price comes from the
		// upgrade config loaded with item_list.
		Send("item_upgrade", ItemUpgrade.MakeInput(item, new[] { pray, null }, silver, GameData._itemData._itemUpgradeConfig._pray3Gold));
		Assert.Equal(2, item._level);
		// Both currencies fall: gold by the scroll's price and silver by the upgrade price.
		AssertWallet(1000 - GameData._itemData._itemUpgradeConfig._pray3Gold, 50000 - silver);
	}

	[Fact]
	public void EnchantShortOfSilverChangesNothing()
	{
		// Ten silver is too little for the upgrade price of the starting item.
		_acc.Silver = 10;
		// No materials: both slots null, prices left to MakeInput's defaults.
		Send("item_upgrade", ItemUpgrade.MakeInput(Stock[0], new ItemEnchantMaterialPopup.Material[2]));
		// The refused upgrade still raises its output event on the client, unlike the refused
		// polish below.
		Assert.True(_game.Raised(Pj1.GameEvent.ItemUpgradeOutput));
		Assert.Equal(1, Stock[0]._level);
		// The refusal leaves both gold and silver on the server untouched.
		Assert.Equal((1000, 10), (_acc.Gold, _acc.Silver));
	}

	[Fact]
	public void CooltimeResetIsPricedByTheItemListConfigAndChargedWithoutACooldown()
	{
		// The reset price for argument 0, as the client reads it, is 10 gold.
		Assert.Equal(10, CooltimeReset.GetCooltimeResetGold(0));
		// No enchant has run in this fact, yet the server still takes the 10 gold.
		Send("cooltime_reset", CooltimeReset.MakeInput());
		Assert.Equal(990, _acc.Gold);
	}

	[Fact]
	public void ExtractMeltsItemsIntoExpCherriesAndScochStones()
	{
		// Two of the three starting items are melted.
		var melted = Stock.Take(2).ToList();
		Send("item_melt", ItemMelt.MakeInput(melted));
		Assert.True(_game.Raised(Pj1.GameEvent.ItemExtractOutput));
		Assert.Single(Stock);
		// Twenty stones rise to 22: two more from the two melted items.
		Assert.Equal(22, GameData._userData.ScochStone);
		// Two exp cherries in total come from the pair, counted from none since nothing was melted
		// earlier in this fact.
		Assert.Equal(2u, GameData._userData._cherryCntDict[GameData.Cherry.Exp1]);
	}

	[Fact]
	public void PolishTakesTheHtCorePriceAndGivesOneOrTwoOptions()
	{
		var item = Stock[0];
		// Both polish prices depend only on the item's grade.
		int silver = (int)HtCore.evalPriceSilverForPolish(item._grade), stone = (int)HtCore.evalPriceScochStoneForPolish(item._grade);
		Send("item_polish", ItemPolish.MakeInput(item, stone, silver));
		// The option count is random, so only its range of one or two is checked.
		Assert.InRange(item.GetPolish().Count, 1, 2);
		Assert.Equal(50000 - silver, GameData._userData._silver);
		Assert.Equal(20 - stone, GameData._userData.ScochStone);
	}

	// An item's grade and required level come from its db_itemBase row: a grade-4 item (the extract and polish tabs list grade 3 and up)
	// polishes at its grade's HtCore price and melts into exp cherries (grade times level) and scoch stones (its grade).
	[Fact]
	public void AGradeFourItemIsPolishedAndMeltedByItsTableRow()
	{
		// NextId++ gives the added item an id unused on the account; the code is the grade-4 row
		// named above.
		_acc.Items.Add(new GameServer.Item { Id = _acc.NextId++, Code = 300604 });
		// The list is fetched again so the client sees the item added on the server.
		Send("item_list", ItemList.MakeInput(true, true));
		var item = Stock.Single(i => i._code == 300604);
		// The grade comes from the table row, not from anything set here.
		Assert.Equal(4, item._grade);
		int silver = (int)HtCore.evalPriceSilverForPolish(4), stone = (int)HtCore.evalPriceScochStoneForPolish(4);
		Send("item_polish", ItemPolish.MakeInput(item, stone, silver));
		// Silver and stones both leave the server account at the HtCore grade-4 price.
		Assert.Equal((50000 - silver, 20 - stone), (_acc.Silver, _acc.ScochStone));
		Send("item_melt", ItemMelt.MakeInput(new List<ItemData.Item> { item }));
		// Stones after the polish charge plus 4 for grade 4, e.g. a 4-stone polish gives 20 - 4 +
		// 4 = 20.
		Assert.Equal(20 - stone + 4, GameData._userData.ScochStone);
		Assert.Equal(40u, GameData._userData._cherryCntDict[GameData.Cherry.Exp1]);	// grade 4, level 10
	}

	[Fact]
	public void PolishShortOfScochStonesIsRefused()
	{
		// No stones, while the request claims a cost of 4 stones and 4000 silver.
		_acc.ScochStone = 0;
		Send("item_polish", ItemPolish.MakeInput(Stock[0], 4, 4000));
		// The refused polish raises no output event, and the item gets no options.
		Assert.False(_game.Raised(Pj1.GameEvent.ItemPolishOutput));
		Assert.Empty(Stock[0].GetPolish());
		// Silver is not taken when the stones fall short.
		Assert.Equal(50000, _acc.Silver);
	}

	[Fact]
	public void CashShopPackagesAreBoughtWithGold()
	{
		// The second silver package; type and gold price go out as strings.
		var silver = GameData._cashData._silverList[1];
		Send("silver_buy", SilverBuy.MakeInput(silver.type.ToString(), silver.gold.ToString()));
		// Gold falls by the package price; silver rises by its number plus its bonus.
		Assert.Equal((1000 - silver.gold, 50000 + silver.number + silver.bonus), (_acc.Gold, _acc.Silver));

		// The first food package whose fpoint flag is false, so it is priced in gold.
		var food = GameData._cashData._foodList.First(f => !f.fpoint);
		int foodBefore = GameData._userData._food;
		Send("food_buy", FoodBuy.MakeInput(food.type.ToString(), food.gold.ToString()));
		Assert.Equal(foodBefore + food.number + food.bonus, GameData._userData._food);

		var stone = GameData._cashData._scochStoneList[0];
		Send("scoch_stone_buy", ScochStoneBuy.MakeInput(stone.type.ToString(), stone.gold.ToString()));
		Assert.Equal(20 + stone.number + stone.bonus, GameData._userData.ScochStone);
		// Gold over all three purchases: 1000 minus the three package prices.
		Assert.Equal(1000 - silver.gold - food.gold - stone.gold, GameData._userData._gold);
	}

	[Fact]
	public void PackageShortOfGoldOrAtAnotherPriceIsRefused()
	{
		// Five gold, which the fact expects to fall short of the first silver package.
		_acc.Gold = 5;
		var silver = GameData._cashData._silverList[0];
		Send("silver_buy", SilverBuy.MakeInput(silver.type.ToString(), silver.gold.ToString()));
		// A stone request for type 1 quoting gold 1; the fact expects it refused too.
		Send("scoch_stone_buy", ScochStoneBuy.MakeInput("1", "1"));
		Assert.Equal((5, 50000, 20), (_acc.Gold, _acc.Silver, _acc.ScochStone));
		// Neither purchase may raise its output event, and no balance on the server moves.
		Assert.False(_game.Raised(Pj1.GameEvent.SilverBuyOutput) || _game.Raised(Pj1.GameEvent.ScochStoneBuyOutput));
	}

	[Fact]
	public void MarkerBoughtAtTheTablePriceCanBeActivated()
	{
		// Marker 101 bought with "7" costs the gold listed in db_marker_price under the key made
		// from "101" and "7".
		Send("marker_buy", MarkerBuy.MakeInput("101", "7", false));
		Assert.Equal(1000 - TableData.GetInt("db_marker_price", TableData.MakeKey("101", "7"), "price"), _acc.Gold);
		// The same marker with "30" is taken in silver, 30000 of it, with no gold.
		Send("marker_buy", MarkerBuy.MakeInput("101", "30", false));
		Assert.Equal(50000 - 30000, _acc.Silver);
		Send("marker_active", MarkerActive.MakeInput("101"));
		// The latest activation reply is read as XML to check the marker's active attribute.
		var reply = (XmlDocument)_game.Events.Last(e => e.Event == Pj1.GameEvent.MarkerActiveOutput).Data;
		Assert.Equal("1", reply.SelectSingleNode("//marker_active/marker[@code='101']/@active").Value);
		// Activating marker 102, which was never bought, must raise no second activation event.
		Send("marker_active", MarkerActive.MakeInput("102"));
		Assert.Single(_game.Events, e => e.Event == Pj1.GameEvent.MarkerActiveOutput);
	}

	[Fact]
	public void ItemStoreListsItemsToBuyWithSilver()
	{
		// Loads the normal item store list into the client's shop data.
		Send("item_store", ItemStore.MakeInput(false));
		var goods = GameData._shopItemData._itemNormalData._itemList;
		Assert.Equal(6, goods.Count);
		var first = goods[0];
		// Buying the first good takes its price in silver from the server account.
		Send("item_buy", ItemBuy.MakeInput(first._code));
		Assert.Equal(50000 - first._price, _acc.Silver);
		// Stock grows from three to four, and the bought good leaves the store list, six to five.
		Assert.Equal(4, Stock.Count);
		Assert.Equal(5, GameData._shopItemData._itemNormalData._itemList.Count);
	}

	[Fact]
	public void PictureShopSellsAPictureForSilverAndGivesOneFreeADay()
	{
		// A normal picture costs the client's cost_silver and adds one picture on the server.
		Send("heropic2_buy", ShopHeroPic.MakeInput(ShopHeroPicPage.PicType.Normal, GameData._pictureData.cost_silver));
		Assert.Equal(50000 - GameData._pictureData.cost_silver, _acc.Silver);
		Assert.Single(_acc.HeroPics);
		Send("heropic2_buy", ShopHeroPic.MakeInput(ShopHeroPicPage.PicType.Free, 0));	// the account's first free one
		Assert.Equal(2, _acc.HeroPics.Count);
		// A second free request in the same fact adds nothing; the count stays at two.
		Send("heropic2_buy", ShopHeroPic.MakeInput(ShopHeroPicPage.PicType.Free, 0));
		Assert.Equal(2, _acc.HeroPics.Count);
	}

	[Fact]
	public void ItemGambleDrawsFromTheSlotsTypeAndRefusesAMismatch()
	{
		// The list request with false fills five gamble slots on the client.
		Send("item_gamble_list", ItemGambleList.MakeInput(false));
		var slots = GameData._gambleData._gambleItemList;
		Assert.Equal(5, slots.Count);
		var slot = slots[0];
		Send("item_gamble", ItemGamble.MakeInput(slot));
		Assert.Equal(4, Stock.Count);
		// Silver on the server falls by the slot's price.
		Assert.Equal(slot._silver, 50000 - _acc.Silver);
		// The drawn item's type is its code divided by 100000, which must equal the slot's type.
		Assert.Equal(slot._type, _acc.Items.Last().Code / 100000);
		// The client stock holds the new item under the id the server gave it.
		Assert.Contains(Stock, i => i._id == _acc.Items.Last().Id);

		var other = slots[1];
		// Changes the client's own slot object, so the type sent no longer matches the slot on the
		// server.
		other._type += 1;
		Send("item_gamble", ItemGamble.MakeInput(other));
		Assert.True(_game.Raised(Pj1.GameEvent.ItemGambleMissMatchOutput));
		// After the mismatch the account still holds four items: nothing was drawn.
		Assert.Equal(4, _acc.Items.Count);
	}

	[Fact]
	public void PaidGambleRefreshTakesTheResetGold()
	{
		// The first list request with false takes no gold.
		Send("item_gamble_list", ItemGambleList.MakeInput(false));
		// The request with true is the paid refresh; gold falls by the reset price the client
		// holds.
		Send("item_gamble_list", ItemGambleList.MakeInput(true));
		Assert.Equal(1000 - GameData._gambleData._itemGambleUpdateCooltimeResetGold, GameData._userData._gold);
	}

	[Fact]
	public void CardGambleAndCardBuyAddCardsForSilver()
	{
		// The card gamble entry with code 0 is the one drawn from here.
		var random = GameData._gambleData._gambleCardList.Single(c => c.code == 0);
		Send("card_gamble", CardGamble.MakeInput(random.cost));
		// After the draw the fact expects cards 1, 2 and 5 together to number 10 on the client.
		Assert.Equal(10, new uint[] { 1, 2, 5 }.Sum(c => (int)GameData._itemData._cardCntTable[c]));
		var card = GameData._gambleData._gambleCardList.First(c => c.code == 5);
		// A direct buy of card 5 at its listed cost; silver falls by both costs.
		Send("card_buy", CardBuy.MakeInput(card.code, card.cost));
		Assert.Equal(50000 - random.cost - card.cost, GameData._userData._silver);
		// Client and server must agree on the count of card 5.
		Assert.Equal(_acc.Cards[5], (int)GameData._itemData._cardCntTable[5u]);
	}
}

// The blacksmith, gamble house and picture shop as the camp opens them (the shop view's NPC buttons), driven by the
// Player's press on the pages' own objects.
public class ShopPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	/// <summary>
	/// A fresh account, with its starting balances and items as NewAccount sets them up.
	/// </summary>
	readonly GameServer.Account _acc = GameClient.NewAccount("shopper");

	public void Dispose() => _game.Dispose();

	/// <summary>
	/// Enters the camp with the account, then loads items and pictures so the shop pages have
	/// something to list.
	/// </summary>
	void OpenCamp()
	{
		_game.ToCamp(_acc);
		_game.Send("item_list", ItemList.MakeInput(true, true));
		_game.Send("pic_list", PicList.MakeInput());
	}

	// The camp's storage button; the page links its 200 slots over frames behind the waiting popup.
	static void PressStock()
	{
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Stock");
		// Fails the fact if the waiting popup does not go away within the bound given to RunUntil.
		Assert.True(GameClient.RunUntil(() => !CommonUi._waitingPopup.activeSelf, 60));
	}

	/// <summary>
	/// Reads a label's text; a path that finds no object throws instead of returning text.
	/// </summary>
	static string Text(string path) => UnityEngine.GameObject.Find(path).GetComponent<UILabel>().text;

	/// <summary>
	/// Path prefixes for the camp's scroll view and the basic message box.
	/// </summary>
	const string Camp = "UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/", MsgBox = "UI_MsgBox_Basic(Clone)/Anchor/";

	// An item picked from the list goes on the anvil; the result popup's start button enchants it and shows the outcome.
	[Fact]
	public void TheBlacksmithEnchantsTheItemPutOnTheAnvil()
	{
		OpenCamp();
		GameClient.ClickPath(Camp + "Bn_ShopBlacksmith");
		// Picks the first item in the blacksmith list, opening its tooltip.
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		// The tooltip's Bn_B1 puts the item on the anvil.
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Enchant/ItemInfo/Bn_Enchant");
		const string popup = "UI_shop_blacksmith(Clone)/Anchor/Tab_Enchant/Popup_Enchant(Clone)/";
		Assert.EndsWith("(+1)\nEnchant this item?", Text(popup + "Enchant_Start/Label_Confirm"));
		GameClient.ClickPath(popup + "Enchant_Start/Bn_EnchantStart");
		// Waits for the result popup's OK, and reports any engine errors as the failure message.
		Assert.True(GameClient.RunUntil(() => UnityEngine.GameObject.Find(popup + "Bn_OK") != null, 600), string.Join("\n", UnityEngine.Engine.Errors));

		// a 95% chance at +1: the caption tells the server's outcome, a raised level or a broken item
		if (_acc.Items.Count == 3)
		{
			Assert.Equal(2, _acc.Items.Single(i => i.Level != 1).Level);
			Assert.EndsWith("(+2)\n\nThe enchant succeeded!", Text(popup + "Label_Caption"));
		}
		else Assert.EndsWith("(+1)\n\nThe enchant failed and the item broke.", Text(popup + "Label_Caption"));
		GameClient.ClickPath(popup + "Bn_OK");
		// OK closes the result popup, so its caption is gone.
		Assert.Null(UnityEngine.GameObject.Find(popup + "Label_Caption"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// An item sold from its tooltip's Resale closes the tooltip, and the next item sells the same way.
	[Fact]
	public void TheStockClosesTheTooltipOfTheItemItSold()
	{
		OpenCamp();
		PressStock();
		const string stock = "UI_Stock(Clone)/Anchor/", resale = stock + "Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B3";
		// Sells the first slot twice: the account goes from three items to two, then one.
		for (int left = 2; left >= 1; left--)
		{
			GameClient.ClickPath(stock + "item/scroll_view/scroll_view_item_parent/ItemSlot_0/Item_0");
			GameClient.ClickPath(resale);
			// The resale button vanishing shows its tooltip closed after the sale.
			Assert.Null(UnityEngine.GameObject.Find(resale));
			Assert.Equal(left, _acc.Items.Count);
		}
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// Items picked for multi sell add their price at once; leaving the tab unsold takes it back.
	[Fact]
	public void TheStockGivesBackTheSilverOfItemsPickedButNotSold()
	{
		OpenCamp();
		PressStock();
		const string stock = "UI_Stock(Clone)/Anchor/";
		int silver = GameData._userData._silver;
		// Bn_sale switches the list into multi-sell picking.
		GameClient.ClickPath(stock + "item/Bn_sale");
		GameClient.ClickPath(stock + "item/scroll_view/scroll_view_item_parent/ItemSlot_0/Item_0");
		// Picking adds the item's price to the client's silver at once, before any sale is sent.
		Assert.True(GameData._userData._silver > silver);
		GameClient.ClickPath(stock + "Tab_Bn/Bn_card_Off");
		// Moving to the card tab takes the added silver back, and nothing reached the server.
		Assert.Equal(silver, GameData._userData._silver);
		Assert.Equal(3, _acc.Items.Count);
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// A top-bar plus pressed with nothing picked goes straight to the shop; a later sale in the storage stays there.
	[Fact]
	public void AStorageSaleAfterAVisitToTheShopStaysInTheStorage()
	{
		OpenCamp();
		const string stock = "UI_Stock(Clone)/Anchor/", resale = stock + "Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B3";
		PressStock();
		// The silver plus opens the cash shop page.
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Cash/Silver/Bn_SilverPlus");
		Assert.IsType<ShopCashPage>(Pj1._gameMgr._stageMgr._curStage._curPage);
		// The top bar's close brings the Player back before the storage is pressed again.
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		PressStock();
		GameClient.ClickPath(stock + "item/scroll_view/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath(resale);
		Assert.Equal(2, _acc.Items.Count);
		// After this sale the current page must still be the storage page, not the shop.
		Assert.IsType<StockPage2>(Pj1._gameMgr._stageMgr._curStage._curPage);
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	[Fact]
	public void AnEnchantShortOfSilverShowsTheSilverBoxAndSendsNothing()
	{
		// Set before OpenCamp so the client loads 10 silver with the camp.
		_acc.Silver = 10;
		OpenCamp();
		GameClient.ClickPath(Camp + "Bn_ShopBlacksmith");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Enchant/ItemInfo/Bn_Enchant");
		// The enchant button opens message box 13 instead of sending an upgrade, so every item
		// stays at level 1.
		Assert.Equal(13, CommonUi._basicMsgBox._msgIndex);
		Assert.All(_acc.Items, i => Assert.Equal(1, i.Level));
	}

	// A grade-3 sword (db_itemBase 100503) in stock: extract and polish list grade 3 and up.
	void OpenBlacksmithWithAGradeThreeSword()
	{
		// Added before ToCamp, so the account holds this sword with its starting items.
		_acc.Items.Add(new GameServer.Item { Id = _acc.NextId++, Code = 100503 });
		_game.ToCamp(_acc);
		_game.Send("item_list", ItemList.MakeInput(true, true));
		GameClient.ClickPath(Camp + "Bn_ShopBlacksmith");
	}

	// The picked item melts into cherries and stones, shown row by row on the extract popup.
	[Fact]
	public void TheBlacksmithExtractsThePickedItemAndListsWhatItGave()
	{
		OpenBlacksmithWithAGradeThreeSword();
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Bn/Bn_Extract_Off");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Extract/Bn_Extract");
		// Bn_MsgBox_02 confirms the extract in the message box.
		GameClient.ClickPath(MsgBox + "MsgBox_Basic/Bn_MsgBox_02");
		const string popup = "UI_shop_blacksmith(Clone)/Anchor/Tab_Extract/Popup_Extract(Clone)/";
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find(popup + "Bn_OK") != null));

		Assert.DoesNotContain(_acc.Items, i => i.Code == 100503);
		// The account ends with 15 exp cherries at index 5 (3 x 5) and 3 stones, so it had no
		// stones before.
		Assert.Equal((15, 3), (_acc.Cherries[5], _acc.ScochStone));	// grade 3 x required level 5 exp, a stone a grade
		var rows = UnityEngine.GameObject.Find(popup + "Result_Icons").GetComponentsInChildren<UILabel>().Select(l => l.text).ToList();
		// Empty labels are skipped, leaving name and count for each row in order.
		Assert.Equal(new[] { "Exp Cherry", "×15", "Scoch stone", "×3" }, rows.Where(t => t != ""));
		GameClient.ClickPath(popup + "Bn_OK");
		Assert.Null(UnityEngine.GameObject.Find(popup + "Bn_OK"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// Polishing the picked item gives it one or two options, shown on the result popup.
	[Fact]
	public void TheBlacksmithPolishesThePickedItemAndShowsItsNewOptions()
	{
		(_acc.Silver, _acc.ScochStone) = (50000, 20);
		OpenBlacksmithWithAGradeThreeSword();
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Bn/Bn_Polish_Off");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		// The polish tab states the possible option count before anything is spent.
		Assert.Equal("Options: 1 ~ 2", Text("UI_shop_blacksmith(Clone)/Anchor/Tab_Polish/ItemInfo/After/Label_Random"));
		// Costs are read from the page's labels; commas are removed first, so "4,000" parses as
		// 4000.
		int silver = int.Parse(Text("UI_shop_blacksmith(Clone)/Anchor/Tab_Polish/PolishCost/Label_Silver").Replace(",", "")), stones = int.Parse(Text("UI_shop_blacksmith(Clone)/Anchor/Tab_Polish/PolishCost/Label_Polish"));
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Polish/ItemInfo/Bn_Polishing");
		const string popup = "UI_shop_blacksmith(Clone)/Anchor/Tab_Polish/Popup_Polish(Clone)/";
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find(popup + "Result_Icon/Polishing/Option_0/Label_Option") != null));

		var polish = _acc.Items.Single(i => i.Code == 100503).Polish;
		Assert.InRange(polish.Count, 1, 2);
		Assert.Equal((50000 - silver, 20 - stones), (_acc.Silver, _acc.ScochStone));	// the price the page showed
		// The first option's label must carry the attribute's name and its value between "]" and
		// "[".
		Assert.Contains("]" + ItemUtil.GetAtrbTypeName((ItemUtil.Atrb)polish[0].Type) + " +" + polish[0].Value + "[", Text(popup + "Result_Icon/Polishing/Option_0/Label_Option"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	[Fact]
	public void PolishingShortOfScochStonesShowsTheStoneBoxAndSendsNothing()
	{
		(_acc.Silver, _acc.ScochStone) = (50000, 1);
		// One stone is below the grade-3 polish price, so the button must not send a request.
		OpenBlacksmithWithAGradeThreeSword();
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Bn/Bn_Polish_Off");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		GameClient.ClickPath("UI_shop_blacksmith(Clone)/Anchor/Tab_Polish/ItemInfo/Bn_Polishing");
		// Message box 56 opens, and neither options nor balances change.
		Assert.Equal(56, CommonUi._basicMsgBox._msgIndex);
		Assert.Empty(_acc.Items.Single(i => i.Code == 100503).Polish);
		Assert.Equal((50000, 1), (_acc.Silver, _acc.ScochStone));
	}

	// The gamble house shows its slots as their clips end; a slot's buy box names its item type and draws one.
	[Fact]
	public void TheGambleHouseSellsTheSlotsItemForSilver()
	{
		OpenCamp();
		GameClient.ClickPath(Camp + "Bn_ShopGamble");
		// The slot effects are collected first so the wait below can watch each of them.
		var slots = UnityEngine.GameObject.Find("UI_Shop_Gamble(Clone)/Anchor/Tab_ItemGamble").GetComponentsInChildren<GambleItemFx>();
		float shown = UnityEngine.Time.time;
		// Waits at least three seconds of game time and until every slot has stopped playing
		// before any press.
		Assert.True(GameClient.Settle(() => UnityEngine.Time.time > shown + 3 && slots.All(s => !s.IsPlaying)));	// the page takes no touch while its slots play
		const string slot = "UI_Shop_Gamble(Clone)/Anchor/Tab_ItemGamble/ItemSample(Clone)/Item/";
		// The slot's label names the item type the buy box must repeat.
		string type = Text(slot + "Label_Name");
		GameClient.ClickPath(slot + "Bn_Buy");
		Assert.Equal("Buy a random item of type " + type + "?", Text(MsgBox + "MsgBox_Basic/Label_Msg"));
		GameClient.ClickPath(MsgBox + "MsgBox_Basic/Bn_MsgBox_02");

		// Waits for the result box once the confirmed draw is sent.
		Assert.True(GameClient.RunUntil(() => UnityEngine.GameObject.Find(MsgBox + "MsgBox_Result_Confirm/UI/Label_Msg") != null, 600));
		// The fact takes the new account's silver as 5000 before the draw.
		Assert.Equal(5000 - GameData._gambleData._gambleItemList[0]._silver, _acc.Silver);
		var drawn = _acc.Items.Last();
		// The drawn code divided by 100000 must name the same type the slot showed.
		Assert.Equal(type, ItemUtil.GetItemTypeName(drawn.Code / 100000));
		Assert.Equal("You got " + ItemUtil.GetItemNameColor((uint)drawn.Code, null) + ".", Text(MsgBox + "MsgBox_Result_Confirm/UI/Label_Msg"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// A normal picture bought for silver after the shop's confirm box.
	[Fact]
	public void ThePictureShopSellsANormalPictureAfterItsConfirmBox()
	{
		_acc.Silver = 12000;
		OpenCamp();
		GameClient.ClickPath(Camp + "Bn_ShopHeropic");
		// The NPC speaks one of three lines, so any of them passes.
		Assert.Contains(Text("UI_Shop_Picture(Clone)/Anchor/NPC/NPC_Talk"), new[] { "Welcome to the picture shop.", "Looking for a new hero?", "Every picture holds a hero." });
		GameClient.ClickPath("UI_Shop_Picture(Clone)/Anchor/NormalPicture/Bn_Get_NormalPic");
		// The normal picture button first shows message box 38 to confirm.
		Assert.Equal(38, CommonUi._basicMsgBox._msgIndex);
		GameClient.ClickPath(MsgBox + "MsgBox_Basic/Bn_MsgBox_02");

		// Message box 202 appearing marks the finished purchase.
		Assert.True(GameClient.RunUntil(() => CommonUi._basicMsgBox._msgIndex == 202, 600), string.Join("\n", UnityEngine.Engine.Errors));
		Assert.Equal(12000 - GameData._pictureData.cost_silver, _acc.Silver);
		Assert.Single(_acc.HeroPics);
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}

// The buttons that close what a purchase, a polish and an item put on the anvil leave open, pressed as the Player presses them.
public class ShopCloseButtonTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = GameClient.NewAccount("closer");

	public void Dispose() => _game.Dispose();

	const string Smith = "UI_shop_blacksmith(Clone)/Anchor/";

	// The camp with a grade-3 sword in stock (polish lists grade 3 and up), then the camp's shop button.
	void Open(string shop)
	{
		// A grade-3 sword is added before entering the camp, so the shop lists it.
		_acc.Items.Add(new GameServer.Item { Id = _acc.NextId++, Code = 100503 });
		_game.ToCamp(_acc);
		_game.Send("item_list", ItemList.MakeInput(true, true));
		// The shop button is named by the caller, under the camp scroll view.
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/" + shop);
	}

	void PutFirstItemOnTheAnvil()
	{
		GameClient.ClickPath(Smith + "ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath(Smith + "Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
	}

	static bool Shown(string path) => UnityEngine.GameObject.Find(path) != null;

	[Fact]
	public void APolishIsConfirmedWithItsOkAndTheBlacksmithCanBeLeft()
	{
		(_acc.Silver, _acc.ScochStone) = (50000, 20);
		Open("Bn_ShopBlacksmith");
		GameClient.ClickPath(Smith + "Tab_Bn/Bn_Polish_Off");
		PutFirstItemOnTheAnvil();
		GameClient.ClickPath(Smith + "Tab_Polish/ItemInfo/Bn_Polishing");
		const string popup = Smith + "Tab_Polish/Popup_Polish(Clone)/";
		Assert.True(GameClient.Settle(() => Shown(popup + "Bn_Polish_Ok")));
		// While the polish result is up, the blacksmith page refuses going back.
		Assert.True(ShopBlacksmithPage.ImpossibleBack);

		GameClient.ClickPath(popup + "Bn_Polish_Ok");
		// The polish OK closes the result icons, and the option stays on the server's item.
		Assert.False(Shown(popup + "Result_Icon"));
		Assert.NotEmpty(_acc.Items.Single(i => i.Code == 100503).Polish);
		// Deselect takes the item off the polish anvil before leaving the blacksmith.
		GameClient.ClickPath(Smith + "Tab_Polish/Blacksmith/Bn_Item/OnSelect/Bn_Deselect");
		Assert.False(Shown(Smith + "Tab_Polish/Blacksmith/Bn_Item/OnSelect"));
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		// The top bar's close returns to the camp main page.
		Assert.IsType<CampMainPage>(GameClient.Stage._curPage);
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	[Fact]
	public void ASilverPurchasesNoticeClosesWithItsOk()
	{
		// Ten gold; the first silver package uses all of it.
		_acc.Gold = 10;
		Open("Bn_ShopItem");
		GameClient.ClickPath("UI_Shop_Cash(Clone)/Anchor/Tab_Bn/Bn_Silver_Off");
		GameClient.ClickPath("UI_Shop_Cash(Clone)/Anchor/Tab_Silver/Bn_Silver_0/Bn_Buy");
		GameClient.ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		Assert.Equal("You bought 10,000 silver.", UnityEngine.GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Notice/Label").GetComponent<UILabel>().text);

		GameClient.ClickPath("UI_Shop_Cash(Clone)/Anchor/Notice/Bn_Notice_Ok");
		Assert.False(Shown("UI_Shop_Cash(Clone)/Anchor/Notice"));
		// Gold 10 to 0, and silver up by the 10,000 the notice names from a 5000 start.
		Assert.Equal((0, 15000), (_acc.Gold, _acc.Silver));
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	[Fact]
	public void TheEnchantTabsDeselectTakesTheItemOffTheAnvil()
	{
		Open("Bn_ShopBlacksmith");
		// Before any item is on the anvil the deselect button is inactive, and the click reports
		// that.
		Assert.StartsWith("no active object", Player.Host.Execute("click " + Smith + "Tab_Enchant/Blacksmith/Bn_Item/OnSelect/Bn_Deselect"));
		PutFirstItemOnTheAnvil();
		// Putting an item on the anvil shows the enchant tab's item info.
		Assert.True(Shown(Smith + "Tab_Enchant/ItemInfo"));

		GameClient.ClickPath(Smith + "Tab_Enchant/Blacksmith/Bn_Item/OnSelect/Bn_Deselect");
		Assert.False(Shown(Smith + "Tab_Enchant/Blacksmith/Bn_Item/OnSelect"));
		// Deselect hides both the selection and the item info.
		Assert.False(Shown(Smith + "Tab_Enchant/ItemInfo"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}

// The cooldown after a break, which the client shows and leaves the upgrade enabled through.
public class EnchantCooldownTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = GameClient.NewAccount("smith");

	public void Dispose() => _game.Dispose();

	// An enchant right after a break goes through and ends in its result and OK.
	[Fact]
	public void AnEnchantInTheCooldownAfterABreakEndsInItsResult()
	{
		// Enough silver for repeated upgrades until one breaks.
		_acc.Silver = 100000;
		_game.ToCamp(_acc);
		_game.Send("item_list", ItemList.MakeInput(true, true));
		while (_acc.Items.Count == 3)	// enchanted on until it breaks
			_game.Send("item_upgrade", ItemUpgrade.MakeInput(GameData._itemData._eqItemDataList.Cast<ItemData.Item>().First(), new ItemEnchantMaterialPopup.Material[2]));

		const string page = "UI_shop_blacksmith(Clone)/Anchor/", popup = page + "Tab_Enchant/Popup_Enchant(Clone)/";
		// After the break the blacksmith is opened and the same enchant path is pressed through
		// the UI.
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_ShopBlacksmith");
		GameClient.ClickPath(page + "ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath(page + "Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		GameClient.ClickPath(page + "Tab_Enchant/ItemInfo/Bn_Enchant");
		GameClient.ClickPath(popup + "Enchant_Start/Bn_EnchantStart");
		// The enchant inside the cooldown must reach its result popup, with engine errors as the
		// failure message.
		Assert.True(GameClient.RunUntil(() => UnityEngine.GameObject.Find(popup + "Bn_OK") != null, 600), string.Join("\n", UnityEngine.Engine.Errors));
		GameClient.ClickPath(popup + "Bn_OK");
		Assert.Empty(UnityEngine.Engine.Errors);

		_acc.Gold = 100;	// the cooldown still holds: its reset costs gold
		_game.Send("cooltime_reset", CooltimeReset.MakeInput());
		// The reset takes its priced gold while the cooldown is running.
		Assert.Equal(100 - CooltimeReset.GetCooltimeResetGold(0), _acc.Gold);
	}

	// Bn_Reset with no cooldown running takes its gold and closes its box (a second, short of gold, offers the
	// gold shop), and the blacksmith goes on to an enchant.
	[Fact]
	public void AResetWithNoCooldownTakesItsGoldAndTheEnchantGoesOn()
	{
		(_acc.Gold, _acc.Silver) = (15, 100000);
		_game.ToCamp(_acc);
		_game.Send("item_list", ItemList.MakeInput(true, true));
		const string page = "UI_shop_blacksmith(Clone)/Anchor/", box = "UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/";
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_ShopBlacksmith");
		// The enchant tab's reset button opens a box, confirmed with Bn_MsgBox_02.
		GameClient.ClickPath(page + "Tab_Enchant/Reset/Bn_Reset");
		GameClient.ClickPath(box + "Bn_MsgBox_02");
		// Ten gold taken, five left, and the box is closed.
		Assert.Equal(5, _acc.Gold);
		Assert.Null(UnityEngine.GameObject.Find(box + "Label_Msg"));
		GameClient.ClickPath(page + "Tab_Enchant/Reset/Bn_Reset");
		GameClient.ClickPath(box + "Bn_MsgBox_02");
		// The second reset, short of gold, offers the gold shop instead.
		Assert.Equal("Not enough gold. Go to the shop to get more?", UnityEngine.GameObject.Find(box + "Label_Msg").GetComponent<UILabel>().text);
		// Bn_MsgBox_01 declines, keeping the Player in the blacksmith.
		GameClient.ClickPath(box + "Bn_MsgBox_01");

		GameClient.ClickPath(page + "ItemListView/ScrollView/scroll_view_item_parent/ItemSlot_0/Item_0");
		GameClient.ClickPath(page + "Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B1");
		GameClient.ClickPath(page + "Tab_Enchant/ItemInfo/Bn_Enchant");
		GameClient.ClickPath(page + "Tab_Enchant/Popup_Enchant(Clone)/Enchant_Start/Bn_EnchantStart");
		// The enchant still reaches its result popup after the declined box.
		Assert.True(GameClient.RunUntil(() => UnityEngine.GameObject.Find(page + "Tab_Enchant/Popup_Enchant(Clone)/Bn_OK") != null, 600), string.Join("\n", UnityEngine.Engine.Errors));
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}
