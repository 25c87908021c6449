using System;
using System.Linq;
using System.Xml.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The Player's boot to the camp (as BootFixture), the new account given all three supply contracts before its camp data
// loads.
public class CampFixture : IDisposable
{
	public CampFixture()
	{
		Game.Stop();
		Player.Host.Boot(Player.Settings.Parse(new[] { "--skip-tutorial", "--fps", "0" }));
		BootFixture.Click("Ui_Provision(Clone)/Anchor/button/OkButton_001");
		BootFixture.Click("Ui_Provision(Clone)/Anchor/button/OkButton_002");
		BootFixture.Click("Ui_TitleMsgBox_Basic(Clone)/Bn_MsgBox_01");
		BootFixture.ToPlatformChoice();
		BootFixture.Click("UI_Intro_HiveLoginPage(Clone)/Anchor/PagePanel/LoginPage/Beginer_Login/GuestLoginButton");
		BootFixture.Click("UI_Intro_Message(Clone)/Anchor/PagePanel/TouchMessageSprite");
		BootFixture.Click("UI_Intro_GuestLoginPage(Clone)/Anchor/Bn_LoginGuestActually");
		BootFixture.Until(() => Player.Host.Execute("type UI_Intro_UsernamePage(Clone)/Anchor/PagePanel/UsernamePage/UsernameInput Tester2").StartsWith("typed"), "the username page");
		long now = Accounts.Now;
		foreach (string kind in new[] { "gold", "food", "heropic" })
			Accounts.Get(int.Parse(GameData._userData._userNid)).Supplies[kind] = (now - 86400, now + 9 * 86400 + 3600, default);
		BootFixture.Click("UI_Intro_UsernamePage(Clone)/Anchor/button/OkButton");
		BootFixture.Click("UI_Intro_UsernamePage(Clone)/Anchor/button_002/OkButton");
		BootFixture.Until(() => BootFixture.Stage?._curPage is CampMainPage && GameObject.Find("UI_Camp_MainPage_Temp(Clone)") != null && !Busy, "CampMainPage");
	}

	public static bool Busy => Pj1._gameMgr._isRequestWWW || Pj1._phpName != string.Empty || Pj1._updateProtocolDic.Count > 0;

	public void Dispose()
	{
		Player.Host.Shutdown();
		Engine.Reset();
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();	// the options test signs in
		BuildConfig._platform = BuildConfig.Platform.Android;
		BuildConfig.os = "android";
		Application.platform = RuntimePlatform.Android;
	}
}

// On the booted camp: daily supply contracts, the gold tab's contract, the options popup's account link.
public class CampPageTests : IClassFixture<CampFixture>
{
	public CampPageTests(CampFixture camp) => BackToCamp();

	static Account Me => Accounts.Get(int.Parse(GameData._userData._userNid));

	internal static void BackToCamp()
	{
		if (Pj1._optionPopupPage.IsActive()) Pj1._optionPopupPage.Deactivate();
		int tries = 0;
		BootFixture.Until(() =>
		{
			if (!(BootFixture.Stage._curPage is CampMainPage) && tries++ % 30 == 0) BootFixture.Stage._curPage.SetNextPage("CampMainPage");	// again while a page change is under way
			return BootFixture.Stage._curPage is CampMainPage && !CampFixture.Busy;
		}, "the camp");
	}

	static int[] MailTitles() => Enumerable.Range(0, GameData._messageData.GetCount()).Select(i => ((MessageNormal)GameData._messageData.GetMsg(i)).Title.Code).ToArray();

	[Fact]
	public void ContractsSendTheirDaysGoodsToTheMailboxOnceADay()
	{
		// on arrival the camp's event info reply made CampMainPage claim each running contract
		Assert.True(GameData._goldSupplyContractData.IsTodayAcquire && GameData._foodSupplyContractData.IsTodayAcquire && GameData._heroPicSupplyContractData.IsTodayAcquire);
		var gold = GameData._messageData.GetMsg(Array.IndexOf(MailTitles(), Handlers.TitleGoldSupply));
		Assert.Equal(Handlers.SupplyGold, gold.Prize.GetParam(CommonPrize.ParamType.count));
		Assert.Contains(Handlers.TitleFoodSupply, MailTitles());
		Assert.Contains(Handlers.TitleHeroPicSupply, MailTitles());
		int mails = Me.Messages.Count;

		Pj1.RequestWww("event_bonus_info", Protocol.EventInfo.MakeInput(), false);	// the page claims again: today's goods were sent already
		BootFixture.Until(() => !CampFixture.Busy, "the claims answered");
		Assert.Equal(mails, Me.Messages.Count);
		Assert.Equal(1, MailTitles().Count(t => t == Handlers.TitleGoldSupply));
	}

	[Fact]
	public void GoldTabShowsARunningContractsDaysLeftInsteadOfItsBuyButton()
	{
		var shop = (ShopCashPage)BootFixture.Stage._pageTable["ShopCashPage"];
		shop._tabPage = ShopCashPage.Tab.Gold;
		BootFixture.Stage._curPage.SetNextPage("ShopCashPage");
		Player.Host.Execute("frames 5");

		string product = "UI_Shop_Cash(Clone)/Anchor/Tab_Gold/Bn_Gold_6";	// after the six gold packs
		Assert.StartsWith("10", GameObject.Find(product + "/Contract/Label_Text").GetComponent<UILabel>().text);
		Assert.Null(GameObject.Find(product + "/Bn_Buy"));
	}

	[Fact]
	public void OptionsGoogleSignInLinksTheGuestAccountToGoogle()
	{
		BootFixture.Click("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");	// the camp's option button
		Assert.True(Pj1._optionPopupPage.IsActive());
		BootFixture.Click("UI_Option(Clone)/Anchor/Option/Tab_Menu_Bn/Bn_Account_OFF");
		Assert.NotNull(GameObject.Find("UI_Option(Clone)/Anchor/Option/Tab_Account/Hive/Bn_guest_Login"));
		BootFixture.Click("UI_Option(Clone)/Anchor/Option/Tab_Account/Hive/GoogleLoginButton");	// the account tab's sign-in button
		var me = Me;
		BootFixture.Until(() => me.Platform == 3 && !Pj1._gameMgr._isRequestWWW, "member_platform_change answered");

		Assert.Equal("3", HtLocalLoginData.LoadLastLoginedPlatform());
		Assert.Same(me, Accounts.Find(3, me.Key));
		Assert.NotNull(GameObject.Find("UI_Option(Clone)/Anchor/Option/Tab_Account/Hive/Bn_Google_Login"));
	}
}

// Camp requests through the game's Protocol classes against a fresh account: the rules and refusals.
public class CampTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _me;

	public CampTests()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		_me = Accounts.Get(int.Parse(GameData._userData._userNid));
	}

	public void Dispose() => _game.Dispose();

	[Fact]
	public void AClaimWithoutARunningContractIsRefusedAndSendsNothing()
	{
		_me.Supplies["food"] = (Accounts.Now - 30 * 86400, Accounts.Now - 1, default);	// ended
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.False(GameData._foodSupplyContractData.IsContract);

		_game.Send("daily_gold_acquire", Protocol.GoldSupplyAcquire.MakeInput());
		_game.Send("daily_food_acquire", Protocol.FoodSupplyAcquire.MakeInput());

		Assert.False(_game.Raised(Pj1.GameEvent.GoldSupplyAcquireOutput) || _game.Raised(Pj1.GameEvent.FoodSupplyAcquireOutput));
		Assert.Empty(_me.Messages);
		Assert.Equal(0, GameData._messageData.GetCount());
	}

	// The sale schedule opens the limited sale and the gechard sale to an account past map 2-7-1, where the game shows them:
	// camp_initialize brings the sale's packages, gechard_info the gechard's three. Before the schedule's start the gechard sale is
	// closed until that time (when the camp asks again); short of 2-7-1 it stays closed.
	[Fact]
	public void TheSaleScheduleOpensBothSalesToAnAccountPastTwoSevenOne()
	{
		long now = Accounts.Now;
		(Operator.SaleStart, Operator.SaleEnd) = (now + 600, now + 3600);
		_me.LastClearMapId = "2071";
		_game.Send("gechard_info", Protocol.GechardInfo.MakeInput());
		Assert.Equal(now + 600, GameData._limitedSaleDataGechard.EndDate);
		Assert.Equal(0, GameData._limitedSaleDataGechard.PackageCount);

		Operator.SaleStart = now - 60;
		_me.LastClearMapId = "2061";
		_game.Send("gechard_info", Protocol.GechardInfo.MakeInput());
		Assert.Equal(0, GameData._limitedSaleDataGechard.PackageCount);

		_me.LastClearMapId = "2071";
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		_game.Send("gechard_info", Protocol.GechardInfo.MakeInput());
		Assert.True(GameData._limitedSaleData.IsAvailable());
		Assert.Equal(3, GameData._limitedSaleData.PackageCount);
		Assert.Equal(now + 3600, GameData._limitedSaleData.EndDate);
		Assert.True(GameData._limitedSaleDataGechard.IsAvailable());
		Assert.Equal(3, GameData._limitedSaleDataGechard.PackageCount);
	}

	// The live sender (the Hive login prize) names event_code; the retired CBT survey's event_id request claims nothing.
	[Fact]
	public void AnEventPrizeIsRecordedOnceAndTheSurveysEventIdClaimsNothing()
	{
		_game.Send("event_prize_acquire", Protocol.CbtSurvey.MakeInput());
		Assert.Empty(_me.EventPrizes);
		Assert.Empty(GameData._eventPrize_EventCodeList);

		_game.Send("event_prize_acquire", Protocol.EventPrizeAcquire.MakeInput(GameData.EventPrize_EventCode.HiveLoginPrize));
		_game.Send("event_prize_acquire", Protocol.EventPrizeAcquire.MakeInput(GameData.EventPrize_EventCode.HiveLoginPrize));

		Assert.Equal(new[] { GameData.EventPrize_EventCode.HiveLoginPrize }, GameData._eventPrize_EventCodeList);
		Assert.Equal(new[] { 1 }, _me.EventPrizes);
		Assert.Equal(2, _game.Events.Count(e => e.Event == Pj1.GameEvent.EventPrizeAcquireOutput));	// success, then already_acquired
	}

	const string Dev = "UI_Dev(Clone)/Anchor/Menu/";

	// Through the page: past the second episode's first map, the camp checks attendance and its calendar shows each day's prize,
	// today marked; today's prize is mailed.
	[Fact]
	public void TheAttendanceCalendarShowsEachDaysPrizeAndMailsTodays()
	{
		_me.TutorialState = Codes.SkipTutorialState;
		_me.LastClearMapId = "1012";	// hard 1-1 comes after normal 2-1-1
		_game.ToCamp(_me);
		const string days = "UI_Popup_AttendanceCheck(Clone)/Anchor/Days/";
		Assert.Equal("Silver 500", GameObject.Find(days + "Day_1/Label_Name").GetComponent<UILabel>().text);
		Assert.Equal("Food 10", GameObject.Find(days + "Day_2/Label_Name").GetComponent<UILabel>().text);
		Assert.Equal("Gold 10", GameObject.Find(days + "Day_7/Label_Name").GetComponent<UILabel>().text);
		Assert.NotNull(GameObject.Find(days + "Day_1/Today"));
		Assert.Null(GameObject.Find(days + "Day_2/Check"));
		Assert.Equal(Handlers.TitleAttendance, ((MessageNormal)GameData._messageData.GetMsg(GameData._messageData.GetCount() - 1)).Title.Code);

		GameClient.ClickPath("UI_Popup_AttendanceCheck(Clone)/Anchor/Bn_AttendanceCheck_Ok");
		Assert.Null(GameObject.Find("UI_Popup_AttendanceCheck(Clone)"));
	}

	// Through the page: an event bonus shows as the camp's time-event icon, whose press opens its description; OK closes it.
	[Fact]
	public void ATimeEventIconOpensItsDescriptionWhoseOkClosesIt()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_EVENT_BONUSES", "exp_r=2");
		Operator.Load();
		Environment.SetEnvironmentVariable("GAME_SERVER_EVENT_BONUSES", null);
		try
		{
			_game.ToCamp(_me);
			const string popup = "UI_Event_Button(Clone)/Anchor/Menu/UI_EventDescriptionPopup/";
			Assert.Null(GameObject.Find(popup + "OkButton"));
			GameClient.ClickPath("UI_Event_Button(Clone)/Anchor/Menu/Slot_0/Bn_Event_Time(Clone)");
			Assert.Equal("Experience x2", GameObject.Find(popup + "Description/description_001").GetComponent<UILabel>().text);
			GameClient.ClickPath(popup + "OkButton");
			Assert.Null(GameObject.Find(popup + "OkButton"));
		}
		finally { Handlers.EventBonuses.Clear(); }
	}

	// Through the page: six presses of the options' option tab open the developer menu (five do not); its quest reset starts the
	// day's quests over and its episode setting sets the last cleared map.
	[Fact]
	public void SixOptionPressesOpenTheDevMenuWhoseQuestResetAndEpisodeSettingAnswer()
	{
		_game.ToCamp(_me);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");
		for (int i = 0; i < 5; i++)
			GameClient.ClickPath("UI_Option(Clone)/Anchor/Option/Tab_Menu_Bn/Bn_Option_On");
		Assert.Null(GameObject.Find(Dev + "QuestReset"));
		GameClient.ClickPath("UI_Option(Clone)/Anchor/Option/Tab_Menu_Bn/Bn_Option_On");
		Assert.False(Pj1._optionPopupPage.IsActive());

		var quest = _me.Quests[0];
		quest.State = 2;	// accepted
		GameClient.ClickPath(Dev + "QuestReset");
		Assert.NotSame(quest, _me.Quests[0]);
		Assert.Equal(1, _me.Quests[0].State);	// ready to accept again
		Assert.True(_game.Raised(Pj1.GameEvent.QuestInfoOutput));

		Assert.StartsWith("typed", Player.Host.Execute("type " + Dev + "Bn_NodeLastClear 1031"));
		GameClient.ClickPath(Dev + "Bn_NodeSet");
		Assert.Equal("1031", _me.LastClearMapId);
		Assert.Equal("1031", MapUtil.lastClearMapId);
	}

	// The server sets only a map it plays (episodes 1-4, a route's chapters too): any other is refused (the game then goes back to the
	// title, as for every "invalid").
	[Fact]
	public void AnEpisodeSettingOfAMapTheServerDoesNotPlayIsRefused()
	{
		string before = _me.LastClearMapId;
		static string Set(string id) => XElement.Parse(GameServer.Server.Answer("episode_setting", Protocol.EpisodeSettingProtocol.MakeInput(id, new string[3]).OuterXml).Substring(38)).Element("result").Value;
		foreach (string id in new[] { "5011", "1081", "4141", "1014", "abc" })
			Assert.Equal("invalid", Set(id));
		Assert.Equal(before, _me.LastClearMapId);
		Assert.Equal("success", Set("4231"));
		Assert.Equal("4231", _me.LastClearMapId);
	}

	// A friend's unit info (the friend request cell's Bn_UnitInfo) asks team_info and fills the grid with the friend's ace team.
	[Fact]
	public void AFriendsUnitInfoShowsTheirAceTeamWithItsLeader()
	{
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		var bob = Accounts.Add(1, "bob-device", "pw");
		bob.Heroes[1].Level = 7;
		var tooltip = new CommonTooltip();
		tooltip.Init(new GameObject("Tooltips"), CommonUi._tooltipRightPos, true, false);
		tooltip.SetFrame(new CommonUnit(), bob.Nid.ToString(), "Bob", "1", false, false, true);
		for (int i = 0; i < 2000 && (Pj1._phpName.Length > 0 || Pj1._gameMgr._isRequestWWW); i++) { Engine.Frame(); System.Threading.Thread.Sleep(2); }

		var cells = tooltip.GetTooltipGo().GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Bn_Hero_")).ToDictionary(t => t.name);
		Assert.Equal(new[] { "Bn_Hero_0_0", "Bn_Hero_0_1", "Bn_Hero_0_2" }, cells.Keys.OrderBy(k => k));
		Assert.Equal("Lv7", cells["Bn_Hero_0_1"].Find("Info/Label_Level").GetComponent<UILabel>().text);
		Assert.True(cells["Bn_Hero_0_0"].Find("Info/Sprite_Leader").gameObject.activeSelf);
		Assert.False(cells["Bn_Hero_0_1"].Find("Info/Sprite_Leader").gameObject.activeSelf);
	}
}

// The formation page as the camp opens it (Bn_Deploy), driven by the Player's presses on its own cells and buttons.
public class DeployPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _acc = GameClient.NewAccount("deploy");

	public void Dispose() => _game.Dispose();

	const string Deploy = "UI_Camp_HeroDeployPage(Clone)/Anchor/", Navi = "UI_HeroNavi(Clone)/Anchor/hero_navi/hero_list/scroll_view/scroll_view_item_parent/";

	// The mage is taken out of team 1 and the knight moved to the back corner; the save sends the team to the server,
	// and the mage, now in no team, is released on the Thessia page's fire tab.
	[Fact]
	public void ATeamIsEditedAndSavedAndTheHeroTakenOutIsReleased()
	{
		Hero knight = _acc.Heroes[0], mage = _acc.Heroes[2];
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Deploy");
		GameClient.ClickPath(Deploy + "EditView/Hero_0_2/Sprite_Slot");
		GameClient.ClickPath(Deploy + "EditView/Hero_0_2/Bn_Delete");
		GameClient.ClickPath(Deploy + "EditView/Hero_0_0/Sprite_Slot");
		GameClient.ClickPath(Deploy + "EditView/Hero_2_2/Sprite_Slot");
		GameClient.ClickPath(Deploy + "Bn_EditMenu/Bn_Unit_Save");
		Assert.Equal("Team members 2", GameObject.Find(Deploy + "EditView/Label_Unit_Value").GetComponent<UILabel>().text);
		Assert.DoesNotContain(_acc.Teams[0].Slots, s => s.HeroId == mage.Id);
		Assert.Contains(_acc.Teams[0].Slots, s => s.HeroId == knight.Id && s.X == 2 && s.Y == 2);

		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_Thessia");
		GameClient.ClickPath("UI_ThessiaPage(Clone)/Anchor/Tab_Bn/Bn_Fire");
		GameClient.ClickPath(Navi + GameObject.Find(Navi).transform.Cast<Transform>().Single(t => t.name.EndsWith("Item_" + mage.Code)).name);
		GameClient.ClickPath("UI_ThessiaPage(Clone)/Anchor/Page_HeroFire/Hero_Select/Fire/Bn_HeroFire");
		GameClient.ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		Assert.DoesNotContain(mage, _acc.Heroes);
		Assert.Empty(Engine.Errors);
	}
}
