using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// Heroes and pictures: the game's requests for a logged-in camp account against the server stand-in.
public class HeroTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc;

	public HeroTests() => _acc = _game.SignIn();

	public void Dispose() => _game.Dispose();

	void Camp()
	{
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		_game.Send("item_list", Protocol.ItemList.MakeInput(true, true));
		_game.Send("pic_list", Protocol.PicList.MakeInput());
	}

	HeroData.Hero Hero(int i) => GameData._heroData.GetHeroData((uint)_acc.Heroes[i].Id);
	GameServer.Hero ServerHero(int i) => _acc.Heroes[i];
	ItemData.Item Item(int i) => GameData._itemData._eqItemDataList.Cast<ItemData.Item>().First(x => x._id == _acc.Items[i].Id);
	XElement Pic(int code) { var p = new XElement("heropic", new XAttribute("id", _acc.NextId++), new XAttribute("hero_code", code)); _acc.HeroPics.Add(p); return p; }

	// Equip a stock item on a hero (HeroPage's hero_equip), then take it off (hero_unequip).
	[Fact]
	public void EquipAndUnequipMoveTheItemBetweenStockAndHero()
	{
		Camp();
		_game.Send("hero_equip", Protocol.HeroEquip.EquipItem(Hero(0), Item(0), "weapon"));
		Assert.True(_game.Raised(Pj1.GameEvent.HeroEquipOutput));
		Assert.Equal((Hero(0)._id, "weapon"), (Item(0)._heroId, Item(0)._part));
		Assert.Equal((_acc.Heroes[0].Id, "weapon"), (_acc.Items[0].HeroId, _acc.Items[0].Part));

		_game.Send("hero_unequip", Protocol.HeroUnequip.UnequipItem(Item(0)));
		Assert.True(_game.Raised(Pj1.GameEvent.HeroUnequipOutput));
		Assert.Equal(0u, Item(0)._heroId);
		Assert.Equal(0, _acc.Items[0].HeroId);
	}

	[Fact]
	public void EquipOnATakenPartSwapsTheOldItemBackToWhereTheNewOneWas()
	{
		Camp();
		_game.Send("hero_equip", Protocol.HeroEquip.EquipItem(Hero(0), Item(0), "weapon"));
		_game.Send("hero_equip", Protocol.HeroEquip.EquipItem(Hero(0), Item(1), "weapon"));
		Assert.Equal(0u, Item(0)._heroId);
		Assert.Equal(Hero(0)._id, Item(1)._heroId);
		Assert.Equal(new[] { 0, _acc.Heroes[0].Id }, _acc.Items.Take(2).Select(i => i.HeroId));
	}

	[Fact]
	public void UnequipWithAFullStockIsRefusedAndTheItemStaysOn()
	{
		Camp();
		_game.Send("hero_equip", Protocol.HeroEquip.EquipItem(Hero(0), Item(0), "weapon"));
		_acc.ItemSlots = 2;
		_game.Send("hero_unequip", Protocol.HeroUnequip.UnequipItem(Item(0)));
		Assert.False(_game.Raised(Pj1.GameEvent.HeroUnequipOutput));
		Assert.Equal(_acc.Heroes[0].Id, _acc.Items[0].HeroId);
	}

	// Exp cherries raise the hero's level by the HtCore curve, capped by the user's level.
	[Fact]
	public void ExpCherriesLevelTheHeroUpToTheUsersLevel()
	{
		_acc.Cherries[5] = 3;
		_acc.Level = 10;
		Camp();
		_game.Send("hero_develop_exp", Protocol.HeroDevelopExp.MakeInput(Hero(0)._id, "exp", 1));
		Assert.True(_game.Raised(Pj1.GameEvent.HeroDevelopExpOutput));
		Assert.Equal((4, 0, 1000), (Hero(0)._level, Hero(0)._exp, Hero(0)._nextExp));
		Assert.Equal(2u, GameData._userData._cherryCntDict[GameData.Cherry.Exp1]);

		_acc.Level = 4;
		_game.Send("hero_develop_exp", Protocol.HeroDevelopExp.MakeInput(Hero(0)._id, "exp", 2));
		Assert.Equal((4, 999, 0), (Hero(0)._level, Hero(0)._exp, _acc.Cherries[5]));
	}

	[Fact]
	public void UsingMoreExpCherriesThanOwnedChangesNothing()
	{
		_acc.Cherries[5] = 1;
		Camp();
		_game.Send("hero_develop_exp", Protocol.HeroDevelopExp.MakeInput(Hero(0)._id, "exp", 2));
		Assert.False(_game.Raised(Pj1.GameEvent.HeroDevelopExpOutput));
		Assert.Equal((1, 0, 1), (ServerHero(0).Level, ServerHero(0).Exp, _acc.Cherries[5]));
	}

	// A stat cherry spends one potential point; the first try at a stat always succeeds.
	[Fact]
	public void StatTrainingRaisesTheCherryBonusAndAResetCostsGold()
	{
		_acc.Cherries[0] = 2;
		Camp();
		var hero = Hero(0);
		_game.Send("hero_develop", Protocol.HeroDevelop.MakeInput(hero._id, hero._code, "str"));
		Assert.True(_game.Raised(Pj1.GameEvent.UpdateHero));
		Assert.Equal((1, 1, 90), (hero._cherryBonusStr, hero._potentialDev, hero._cherryStatProb["str"]));
		Assert.Equal(1u, GameData._userData._cherryCntDict[GameData.Cherry.Str]);

		_game.Events.Clear();
		_game.Send("hero_reset", Protocol.HeroReset.MakeInput(hero._id));
		Assert.False(_game.Raised(Pj1.GameEvent.UpdateHero));
		Assert.Equal(1, ServerHero(0).Dev);

		_acc.Gold = 150;
		_game.Send("hero_reset", Protocol.HeroReset.MakeInput(hero._id));
		Assert.Equal((0, 0, 50), (hero._cherryBonusStr, hero._potentialDev, GameData._userData._gold));
	}

	[Fact]
	public void StatTrainingStopsAtThePotentialLimitAndWithoutCherries()
	{
		Camp();
		var hero = Hero(0);
		_game.Send("hero_develop", Protocol.HeroDevelop.MakeInput(hero._id, hero._code, "vit"));
		Assert.False(_game.Raised(Pj1.GameEvent.UpdateHero));

		_acc.Cherries[4] = 5;
		ServerHero(0).Dev = GameServer.Handlers.Potential;
		_game.Send("hero_develop", Protocol.HeroDevelop.MakeInput(hero._id, hero._code, "vit"));
		Assert.False(_game.Raised(Pj1.GameEvent.UpdateHero));
		Assert.Equal(5u, GameData._userData._cherryCntDict[GameData.Cherry.Vit]);
	}

	// Pictures give grade exp for silver; enough exp raises the hero's grade (its code).
	[Fact]
	public void ConsumingPicturesGradesTheHeroUpForSilver()
	{
		_acc.GradePics[6] = 2;
		_acc.GradePics[5] = 1;
		_acc.Silver = 8100;
		Camp();
		var keys = GameData._pictureData._gradePicList.Keys.ToList();
		_game.Send("pic_consume", Protocol.PicConsume.MakeInput(Hero(0)._id, 8000, new() { keys[0], keys[0], keys[1] }));
		Assert.True(_game.Raised(Pj1.GameEvent.PicConsumeOutput));
		// 2 x 3600 + 2500 exp: grade C's 9000 spent, 700 toward grade B's 16000; 2 x 3200 + 1600 silver
		Assert.Equal((10104, 700, 100), (ServerHero(0).Code, ServerHero(0).GradeExp, _acc.Silver));
		Assert.Empty(_acc.GradePics);
	}

	[Fact]
	public void PicturesWithTooLittleSilverAreKept()
	{
		var pic = Pic(10203);
		_acc.Silver = 399;
		Camp();
		_game.Send("pic_consume", Protocol.PicConsume.MakeInput(Hero(0)._id, 400, GameData._pictureData._heroPicList.ToList()));
		Assert.False(_game.Raised(Pj1.GameEvent.PicConsumeOutput));
		Assert.Equal((10103, 0, 399), (ServerHero(0).Code, ServerHero(0).GradeExp, _acc.Silver));
		Assert.Contains(pic, _acc.HeroPics);
	}

	// The edited formation is saved; an extra team costs the gold camp_initialize announces.
	[Fact]
	public void TeamEditSavesTheFormationAndTeamAddBuysATeam()
	{
		Camp();
		var team = GameData._teamData._teamList[0];
		team._dpHeroList.RemoveAt(2);
		team._dpHeroList[1]._pos._x = 2;
		team._leaderHeroId = team._dpHeroList[1]._id;
		_game.Send("team_edit", Protocol.TeamEdit.MakeInput(-1));
		var saved = _acc.Teams[0];
		Assert.Equal((2, (int)team._leaderHeroId, 2), (saved.Slots.Count, saved.LeaderHeroId, saved.Slots[1].X));

		Assert.Equal(100, GameData._teamData.GetCurTeamAddGold());
		_game.Send("team_add", Protocol.TeamAdd.MakeInput());
		Assert.False(_game.Raised(Pj1.GameEvent.TeamAddOutput));
		_acc.Gold = 120;
		_game.Send("team_add", Protocol.TeamAdd.MakeInput());
		Assert.Equal(2, GameData._teamData._teamList.Count);
		Assert.Equal((20, 20, 2), (GameData._userData._gold, _acc.Gold, _acc.Teams.Count));
	}

	[Fact]
	public void TeamEditWithAHeroTheAccountLacksIsRefused()
	{
		Camp();
		GameData._teamData._teamList[0]._dpHeroList[0]._id = 9999;
		_game.Send("team_edit", Protocol.TeamEdit.MakeInput(-1));
		Assert.Equal(_acc.Heroes.Select(h => h.Id), _acc.Teams[0].Slots.Select(s => s.HeroId));
	}

	// Releasing a hero outside every team pays exp cherries by level and frees its items.
	[Fact]
	public void ReleasingAHeroPaysExpCherriesAndIsRefusedWhileInATeam()
	{
		var hero = ServerHero(2);
		hero.Level = 4;
		_acc.Items[0].HeroId = hero.Id;
		_acc.Items[0].Part = "weapon";
		_game.Send("hero_delete", Protocol.HeroDelete.MakeInput(hero.Id.ToString()));
		Assert.False(_game.Raised(Pj1.GameEvent.HeroDeleteOutput));
		Assert.Contains(hero, _acc.Heroes);

		_acc.Teams[0].Slots.RemoveAt(2);
		_game.Send("hero_delete", Protocol.HeroDelete.MakeInput(hero.Id.ToString()));
		Assert.True(_game.Raised(Pj1.GameEvent.HeroDeleteOutput));
		Assert.DoesNotContain(hero, _acc.Heroes);
		Assert.Equal((200, 0), (_acc.Cherries[5], _acc.Items[0].HeroId));
	}

	// Only a skin the account owns can be worn; taking it off goes back to skin 0.
	[Fact]
	public void OnlyAnOwnedSkinCanBeWorn()
	{
		Camp();
		_game.Send("hero_skin_equip", Protocol.SkinEquip.MakeInput(Hero(0)._id, 1));
		Assert.False(_game.Raised(Pj1.GameEvent.SkinEquipOutput));

		_acc.Skins.Add((101, 1));
		_game.Send("hero_skin_equip", Protocol.SkinEquip.MakeInput(Hero(0)._id, 1));
		Assert.True(_game.Raised(Pj1.GameEvent.SkinEquipOutput));
		Assert.Equal(1, ServerHero(0).SkinCode);
		_game.Send("hero_skin_unequip", Protocol.SkinUnEquip.MakeInput(Hero(0)._id));
		Assert.True(_game.Raised(Pj1.GameEvent.SkinUnEquipOutput));
		Assert.Equal(0, ServerHero(0).SkinCode);
	}

	// A completed collection page pays its gold once; an incomplete one pays nothing.
	[Fact]
	public void ACompletedBookPagePaysItsGoldOnce()
	{
		Camp();
		_game.Send("herobook_info", Protocol.HeroBookInfo.MakeInput());
		Assert.Equal(3, GameData._bookData.CollectedCount);
		Assert.Equal(50, GameData._bookData.GetCollectedEpisodeInfo("1", "prize_gold"));

		_game.Send("herobook_page_prize", Protocol.HeroBookPrize.MakeInput("1"));
		Assert.Equal((1, 50), (GameData._bookData.GetCollectedEpisodeInfo("1", "prize_acquired"), GameData._userData._gold));
		_game.Events.Clear();
		_game.Send("herobook_page_prize", Protocol.HeroBookPrize.MakeInput("1"));
		_game.Send("herobook_page_prize", Protocol.HeroBookPrize.MakeInput("2"));
		Assert.False(_game.Raised(Pj1.GameEvent.HeroBookPrizeOutput));
		Assert.Equal(50, _acc.Gold);
	}

	// A picture of a new person summons that hero (its sale: PicturePageTests).
	[Fact]
	public void APictureOfANewPersonSummonsThatHero()
	{
		Pic(54407);
		var knight = Pic(10103);
		Camp();
		Assert.True(GameData._pictureData.CanCallFromId(int.Parse(GameData._pictureData._heroPicList[0].id)));
		_game.Send("heropic2_use", Protocol.HeroPicUse.MakeInput(GameData._pictureData._heroPicList[0].id));
		Assert.NotNull(GameData._heroData.GetHeroDataFromCode(54407));
		Assert.Contains(544, _acc.PersonCodes);

		_game.Send("heropic2_use", Protocol.HeroPicUse.MakeInput((string)knight.Attribute("id")));
		Assert.Equal(4, _acc.Heroes.Count);
	}
}

// The picture page as the camp opens it (Bn_Picture), through the Player's clicks.
public class PicturePageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = GameClient.NewAccount("pictures");
	const string MsgBox = "UI_MsgBox_Basic(Clone)/Anchor/", Menu = "UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/";

	public void Dispose() { GameServer.Handlers.NewHeroPicRate = 25; _game.Dispose(); }

	static string Text(string path) => GameObject.Find(path).GetComponent<UILabel>().text;
	// The picture page's cell of a picture: the grid names its cells HtScrollList<n>Item_<picture id>.
	static string PictureCell(XElement pic)
	{
		const string grid = "UI_Picture(Clone)/Anchor/Scroll_View/scroll_view_item_parent/UIGrid/";
		return grid + GameObject.Find(grid).transform.Cast<Transform>().Single(t => t.name.EndsWith("Item_" + (string)pic.Attribute("id"))).name;
	}
	static void Await(string path) => Assert.True(GameClient.RunUntil(() => GameObject.Find(path) != null, 600), path + "\n" + string.Join("\n", Engine.Errors));

	// Through the page: a picture sells, after the confirm box, for the gold the box names by its grade.
	[Fact]
	public void APictureSellsForTheGoldItsConfirmBoxNames()
	{
		var pic = new XElement("heropic", new XAttribute("id", _acc.NextId++), new XAttribute("hero_code", 10103));	// grade 3
		_acc.HeroPics.Add(pic);
		_game.ToCamp(_acc);
		_game.Send("pic_list", Protocol.PicList.MakeInput());	// as the login chain asks
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Picture");
		GameClient.ClickPath(PictureCell(pic));
		GameClient.ClickPath("UI_Picture(Clone)/Anchor/PictureMenu/Bn_Sell");
		Assert.Equal("Sell the picture of Knight for 800 gold?", GameObject.Find("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_BuyConfirm/Label_Msg").GetComponent<UILabel>().text);
		GameClient.ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_BuyConfirm/Bn_MsgBox_02");
		Assert.Equal((800, 5000), (_acc.Gold, _acc.Silver));
		Assert.Equal(800, GameData._userData._gold);
		Assert.Empty(_acc.HeroPics);
		Assert.Empty(Engine.Errors);
	}

	// Selling one of two copies of a picture drops the page's count of cards.
	[Fact]
	public void SellingOneOfTwoCopiesDropsThePagesCount()
	{
		for (int i = 0; i < 2; i++) _acc.HeroPics.Add(new XElement("heropic", new XAttribute("id", _acc.NextId++), new XAttribute("hero_code", 10103)));
		_game.ToCamp(_acc);
		_game.Send("pic_list", Protocol.PicList.MakeInput());
		GameClient.ClickPath(Menu + "Bn_Picture");
		Assert.Equal("Cards 2", Text("UI_Picture(Clone)/Anchor/Count/Label_Value"));
		const string grid = "UI_Picture(Clone)/Anchor/Scroll_View/scroll_view_item_parent/UIGrid/";
		GameClient.ClickPath(grid + GameObject.Find(grid).transform.GetChild(0).name);
		GameClient.ClickPath("UI_Picture(Clone)/Anchor/PictureMenu/Bn_Sell");
		GameClient.ClickPath(MsgBox + "MsgBox_BuyConfirm/Bn_MsgBox_02");
		Assert.Single(_acc.HeroPics);
		Assert.Equal("Cards 1", Text("UI_Picture(Clone)/Anchor/Count/Label_Value"));
		Assert.Empty(Engine.Errors);
	}

	// Through the pages: the picture shop draws a hero the account does not own (the server's rate set to always), the picture
	// page summons it after the confirm box, and after the result's OK the camp's close button leads on to the hero page, which lists it.
	[Fact]
	public void APictureOfAHeroNotOwnedIsSummonedAndTheHeroShowsOnTheHeroPage()
	{
		GameServer.Handlers.NewHeroPicRate = 100;
		_acc.Gold = 100;
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_ShopHeropic");
		GameClient.ClickPath("UI_Shop_Picture(Clone)/Anchor/HighPicture/Bn_Get_HighPic");
		GameClient.ClickPath(MsgBox + "MsgBox_Basic/Bn_MsgBox_02");
		Await(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_01");
		Assert.Equal("Sentinel", Text(MsgBox + "MsgBox_Result_Confirm/ItemObject/Fx_HeroPicOpenUi(Clone)/Picture/Label_Name"));
		GameClient.ClickPath(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_01");
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");

		GameClient.ClickPath(Menu + "Bn_Picture");
		int code = (int)_acc.HeroPics.Single().Attribute("hero_code");
		GameClient.ClickPath(PictureCell(_acc.HeroPics.Single()));
		GameClient.ClickPath("UI_Picture(Clone)/Anchor/PictureMenu/Bn_Call");
		GameClient.ClickPath(MsgBox + "MsgBox_Basic_Confirm/Bn_MsgBox_02");
		Await(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_01");
		Assert.Equal("Sentinel has been summoned.", Text(MsgBox + "MsgBox_Result_Confirm/UI/Label_Msg"));
		GameClient.ClickPath(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_01");
		Assert.Empty(_acc.HeroPics);
		Assert.Null(GameObject.Find("UI_Picture(Clone)/Anchor/PictureMenu"));

		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		GameClient.ClickPath(Menu + "Bn_Hero");
		GameClient.ClickPath(HeroPageTests.NaviCell(code));	// the page opens on the first hero by level and grade; the drawn picture's grade varies
		Assert.Equal("Lv 1 Sentinel", Text("UI_HeroPage(Clone)/Anchor/Hero/Label_LevelName"));
		Assert.Empty(Engine.Errors);
	}

	// A summon the server refuses (the picture gone meanwhile) gives the camp's top bar back: its close leaves the picture page.
	[Fact]
	public void ARefusedSummonLeavesTheTopBarsCloseWorking()
	{
		var pic = new XElement("heropic", new XAttribute("id", _acc.NextId++), new XAttribute("hero_code", 54407));
		_acc.HeroPics.Add(pic);
		_game.ToCamp(_acc);
		_game.Send("pic_list", Protocol.PicList.MakeInput());
		GameClient.ClickPath(Menu + "Bn_Picture");
		GameClient.ClickPath(PictureCell(pic));
		GameClient.ClickPath("UI_Picture(Clone)/Anchor/PictureMenu/Bn_Call");
		_acc.HeroPics.Clear();
		GameClient.ClickPath(MsgBox + "MsgBox_Basic_Confirm/Bn_MsgBox_02");
		GameClient.Settle();
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		Assert.True(GameClient.RunUntil(() => GameObject.Find(Menu + "Bn_Picture") != null && GameObject.Find("UI_Picture(Clone)/Anchor") == null, 300));
	}

	// The shop's Sentinel pictures are of the grades the client prices (1 to 6), so one goes into the
	// hero page's grade-up and the other sells on the picture page (a grade 7 one was refused and ended in "Connection lost").
	[Fact]
	public void TheShopsSentinelPicturesGoIntoAGradeUpAndASale()
	{
		GameServer.Handlers.NewHeroPicRate = 100;
		(_acc.Gold, _acc.Silver) = (200, 50000);
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_ShopHeropic");
		GameClient.ClickPath("UI_Shop_Picture(Clone)/Anchor/HighPicture/Bn_Get_HighPic");
		GameClient.ClickPath(MsgBox + "MsgBox_Basic/Bn_MsgBox_02");
		Await(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_02");
		GameClient.ClickPath(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_02");	// buy another
		Assert.True(GameClient.RunUntil(() => _acc.HeroPics.Count == 2 && GameObject.Find(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_01") != null, 600));
		GameClient.ClickPath(MsgBox + "MsgBox_Result_Confirm/UI/Bn_MsgBox_01");
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		string Cell(string list, XElement pic) => list + GameObject.Find(list).transform.Cast<Transform>().First(t => t.name.EndsWith("Item_" + (string)pic.Attribute("id"))).name;

		GameClient.ClickPath(Menu + "Bn_Hero");
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tab_Bn/Bn_GradeUp");
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Page_GradeUp/Picture_0/Bn_Add");
		GameClient.ClickPath(Cell("UI_Common(Clone)/Anchor/PopupHorizontalScroll/Scroll/ScrollView/scroll_view_item_parent/", _acc.HeroPics[0]));
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Page_GradeUp/Bn_Grade_Up");
		var left = _acc.HeroPics.Single();
		Assert.True(_acc.Silver < 50000);
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");

		GameClient.ClickPath(Menu + "Bn_Picture");
		GameClient.ClickPath(Cell("UI_Picture(Clone)/Anchor/Scroll_View/scroll_view_item_parent/UIGrid/", left));
		GameClient.ClickPath("UI_Picture(Clone)/Anchor/PictureMenu/Bn_Sell");
		Assert.StartsWith("Sell the picture of Sentinel for", Text(MsgBox + "MsgBox_BuyConfirm/Label_Msg"));
		GameClient.ClickPath(MsgBox + "MsgBox_BuyConfirm/Bn_MsgBox_02");
		Assert.Empty(_acc.HeroPics);
		Assert.Equal(GameServer.Handlers.SellGold((int)left.Attribute("hero_code") % 100), _acc.Gold);
		Assert.Empty(Engine.Errors);
	}
}

// The Thessia page as the camp opens it, through the Player's clicks.
public class HeroPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = GameClient.NewAccount("thessia");

	public void Dispose() => _game.Dispose();

	const string Thessia = "UI_ThessiaPage(Clone)/Anchor/";

	// The hero navigator's cell of a hero (HtScrollList<n>Item_<code>).
	internal static string NaviCell(int code) => "UI_HeroNavi(Clone)/Anchor/hero_navi/hero_list/scroll_view/scroll_view_item_parent/"
		+ GameObject.Find("UI_HeroNavi(Clone)/Anchor/hero_navi/hero_list/scroll_view/scroll_view_item_parent").transform.Cast<Transform>().Single(t => t.name.EndsWith("Item_" + code)).name;

	// Through the page: the Thessia page's fire tab lists the account's heroes; one in a team cannot be chosen, one out of every team
	// is released after the confirm box for the exp cherries its level pays.
	[Fact]
	public void TheFireTabReleasesAHeroOutsideTheTeamsForExpCherries()
	{
		var mage = _acc.Heroes[2];
		_acc.Teams[0].Slots.RemoveAll(x => x.HeroId == mage.Id);
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_Thessia");
		GameClient.ClickPath(Thessia + "Tab_Bn/Bn_Fire");
		GameClient.ClickPath(NaviCell(_acc.Heroes[0].Code));	// the knight leads team 1
		Assert.Null(GameObject.Find(Thessia + "Page_HeroFire/Hero_Select"));

		GameClient.ClickPath(NaviCell(mage.Code));
		int cherries = HtCore.Eval_exp_cherry_for_delete(1);
		Assert.Equal("Exp Cherry\n×" + cherries, GameObject.Find(Thessia + "Page_HeroFire/Hero_Select/Fire/Get_Cherry/Label_Value").GetComponent<UILabel>().text);
		GameClient.ClickPath(Thessia + "Page_HeroFire/Hero_Select/Fire/Bn_HeroFire");
		GameClient.ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		Assert.DoesNotContain(mage, _acc.Heroes);
		Assert.Equal(cherries, _acc.Cherries[5]);
		GameClient.ClickPath(Thessia + "Page_HeroFire/Popup_HeroFire/Bn_OK");	// the result popup's OK
		Assert.Null(GameObject.Find(Thessia + "Page_HeroFire/Hero_Select"));
		Assert.Null(GameData._heroData.GetHeroData((uint)mage.Id));
		Assert.Empty(Engine.Errors);
	}

	// Through the page: the Thessia page opens on its skin tab, which lists db_hero_skin's rows for the heroes the account owns;
	// an owned skin is worn and taken off with the preview's buttons.
	[Fact]
	public void TheSkinTabWearsAnOwnedSkinAndTakesItOff()
	{
		_acc.Skins.Add((101, 1));
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_Thessia");
		Assert.Equal("Festival Knight", GameObject.Find(Thessia + "Page_HeroSkin/SkinPreview/Hero/Label_Name").GetComponent<UILabel>().text);
		Assert.Null(GameObject.Find(Thessia + "Page_HeroSkin/SkinPreview/Bn_TakeOff"));

		GameClient.ClickPath(Thessia + "Page_HeroSkin/SkinPreview/Bn_Take");
		Assert.Equal(1, _acc.Heroes[0].SkinCode);
		Assert.Equal(1, GameData._heroData.GetHeroData((uint)_acc.Heroes[0].Id)._clothesIndex);
		GameClient.ClickPath(Thessia + "Page_HeroSkin/SkinPreview/Bn_TakeOff");
		Assert.Equal(0, _acc.Heroes[0].SkinCode);
		Assert.NotNull(GameObject.Find(Thessia + "Page_HeroSkin/SkinPreview/Bn_Take"));
		Assert.Empty(Engine.Errors);
	}
}

// The hero page as the camp opens it (Bn_Hero), its tabs driven by the Player's press on the page's own objects.
public class HeroTabTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc = GameClient.NewAccount("heropage");

	public void Dispose() => _game.Dispose();

	// The camp with the lists the login chain loads, then its hero button.
	void OpenHeroPage()
	{
		_game.ToCamp(_acc);
		_game.Send("item_list", Protocol.ItemList.MakeInput(true, true));
		_game.Send("pic_list", Protocol.PicList.MakeInput());
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Hero");
		Assert.IsType<HeroPage>(GameClient.Stage._curPage);
	}

	static string Text(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

	// The equip tab lists the stock; an item's tooltip equips it into its slot.
	[Fact]
	public void TheEquipTabPutsAStockItemIntoTheHerosSlot()
	{
		OpenHeroPage();
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tab_Bn/Bn_Equip");
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Hero_Inven/ItemView/scroll_view_item_parent/ItemSlot_0/Item_0");
		Assert.Equal("Equip", Text("UI_HeroPage(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B3/Label"));
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tooltips/ItemInfo/iFrame/ItemInfo(Clone)/Bn_B3");

		var item = _acc.Items.Single(i => i.HeroId != 0);
		Assert.Equal(((HeroPage)GameClient.Stage._curPage).GetHero()._id, (uint)item.HeroId);
		Assert.NotNull(GameObject.Find("UI_HeroPage(Clone)/Anchor/Hero_EquipItem/ItemSlot_" + item.Part + "/Item_" + item.Part));
		Assert.Empty(Engine.Errors);
	}

	// The level-up tab's plus button picks a cherry on the slider; Bn_UseExp spends it.
	[Fact]
	public void TheLevelUpTabSpendsTheCherriesPickedOnItsSlider()
	{
		_acc.Cherries[5] = 2;
		_acc.Level = 10;
		OpenHeroPage();
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tab_Bn/Bn_LevelUp");
		Assert.Equal("2", Text("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Slider/Label_Max"));
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Bn_Plus");
		Assert.Equal(0.5f, GameObject.Find("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Slider").GetComponent<UISlider>().value);
		Assert.Equal("[ffff33]4", Text("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Exp_Value/Label_Next"));	// one cherry's exp, as the core's curve gives it
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Bn_UseExp");

		var hero = ((HeroPage)GameClient.Stage._curPage).GetHero();
		Assert.Equal(1, _acc.Cherries[5]);
		Assert.Equal(4, _acc.Heroes.Single(h => h.Id == hero._id).Level);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WithoutExpCherriesTheSliderIsOffAndSaysSo()
	{
		OpenHeroPage();
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tab_Bn/Bn_LevelUp");
		Assert.Equal("You have no exp cherries.", Text("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Label_Title"));
		Assert.False(GameObject.Find("UI_HeroPage(Clone)/Anchor/Page_LevelUp/Slider").GetComponent<BoxCollider>().enabled);
		Assert.StartsWith("disabled", Player.Host.Execute("click UI_HeroPage(Clone)/Anchor/Page_LevelUp/Slider/Thumb"));
	}

	// The stats tab trains a stat with its cherry (none of another kind: its button is off); the last try locks the tab.
	[Fact]
	public void TheStatsTabTrainsAStatWithACherryAndLocksAtTheLimit()
	{
		_acc.Cherries[0] = 1;
		_acc.Heroes.ForEach(h => h.Dev = 9);
		OpenHeroPage();
		const string page = "UI_HeroPage(Clone)/Anchor/Page_StatsUp/";
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tab_Bn/Bn_StatsUp");
		Assert.Equal("1/10", Text(page + "Right/Potentiality/Label_Count"));
		Assert.StartsWith("disabled", Player.Host.Execute("click " + page + "Right/Cherry_spd/Bn_Up"));
		int str = int.Parse(Text(page + "Stats_Base/Stats/Label_str"));
		GameClient.ClickPath(page + "Right/Cherry_str/Bn_Up");
		Assert.Equal((str.ToString(), "[ffff33]" + (str + 1)), (Text(page + "Preview/Stat/Label_Cur"), Text(page + "Preview/Stat/Label_Next")));
		GameClient.ClickPath(page + "Right/Bn_UseCherry");

		var hero = _acc.Heroes.Single(h => h.Id == ((HeroPage)GameClient.Stage._curPage).GetHero()._id);
		Assert.Equal((0, 1, 10), (_acc.Cherries[0], hero.Bonus[0], hero.Dev));	// a first point always takes
		Assert.Equal((str + 1).ToString(), Text(page + "Stats_Base/Stats/Label_str"));
		Assert.Equal("0", Text("UI_Top_CampPage(Clone)/Anchor/Cherry/str/Label_Count"));
		Assert.Equal("0/10", Text(page + "Lock_StatsUp/Potentiality/Label_Count"));
		Assert.StartsWith("disabled", Player.Host.Execute("click " + page + "Right/Cherry_str/Bn_Up"));
		Assert.Empty(Engine.Errors);
	}

	// A grade-up picture picked from the popup is consumed for silver, and the grade-up effect plays.
	[Fact]
	public void TheGradeUpTabConsumesThePickedPictureAndPlaysItsEffect()
	{
		_acc.GradePics[6] = 2;
		_acc.Silver = 50000;
		OpenHeroPage();
		Assert.Null(GameObject.Find("UI_HeroPage(Clone)/Anchor/Page_GradeUp"));	// the tabs start hidden under the grow view
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Tab_Bn/Bn_GradeUp");
		Assert.Null(GameObject.Find("UI_HeroPage(Clone)/Anchor/Page_LevelUp"));
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Page_GradeUp/Picture_0/Bn_Add");
		var cell = GameObject.Find("UI_Common(Clone)/Anchor/PopupHorizontalScroll/Scroll/ScrollView/scroll_view_item_parent").transform.GetChild(0);
		GameClient.Click(cell.gameObject);
		Assert.Equal("Exp 3,600", Text("UI_HeroPage(Clone)/Anchor/Page_GradeUp/Picture_0/Picture/Label_Exp"));
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Page_GradeUp/Bn_Grade_Up");

		Assert.Equal(1, _acc.GradePics[6]);
		Assert.Equal(50000 - 3200, _acc.Silver);
		var fx = GameObject.Find("UI_HeroPage(Clone)/Anchor/Page_GradeUp/Fx_HeroGradeup").GetComponent<Fx_HeroGradeup>();
		Assert.True(GameClient.RunUntil(() => fx._heroPic0BgSprite.spriteName == "picture_bg_5", 30));
		Assert.Empty(Engine.Errors);
	}
}

// The book as the camp opens it (Bn_Heropic): its collection tab lists db_book's heroes, the account's ones collected.
public class BookPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();

	public void Dispose() => _game.Dispose();

	[Fact]
	public void TheCollectionTabListsTheBooksHeroesAndCountsTheCollectedOnes()
	{
		_game.ToCamp(GameClient.NewAccount("reader"));
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Heropic");

		var contents = GameObject.Find("UI_HeroBook(Clone)/Anchor/Page_Book/ContentsList/ScrollView/scroll_view_item_parent").transform;
		Assert.Equal(new[] { "All 03/04", "First Company 03/03", "Old Guard 00/01" }, contents.Cast<Transform>()
			.Select(c => c.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.text != "").Select(l => l.text)).Select(t => string.Join(" ", t)));
		var thumbs = GameObject.Find("UI_HeroBook(Clone)/Anchor/Page_Book/CollectionList/ScrollView/scroll_view_item_parent").transform;
		Assert.Equal(new[] { "PersonCode_101", "PersonCode_102", "PersonCode_103", "PersonCode_544" }, thumbs.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("PersonCode_")));
		GameClient.ClickPath("UI_HeroBook(Clone)/Anchor/Page_Book/CollectionList/ScrollView/scroll_view_item_parent/PersonCode_544");
		Assert.Equal("The Sentinel", GameObject.Find("UI_HeroBook(Clone)/Anchor/Tooltips/PictureInfo/iFrame/PictureInfo(Clone)/HeroInfo/Label_Story_Title").GetComponent<UILabel>().text);	// db_loading's row of the person
		Assert.Empty(Engine.Errors);
	}
}
