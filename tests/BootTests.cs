using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// One boot through the Player's frame loop and typed commands, from the intro to CampMainPage (server stand-in set past the tutorial).
public class BootFixture : IDisposable
{
	public BootFixture()
	{
		Game.Stop();
		int reports = Bugsnag.Reports.Count;
		Player.Host.Boot(Player.Settings.Parse(new[] { "--skip-tutorial", "--fps", "0" }));
		Click("Ui_Provision(Clone)/Anchor/button/OkButton_001");
		Click("Ui_Provision(Clone)/Anchor/button/OkButton_002");
		Click("Ui_TitleMsgBox_Basic(Clone)/Bn_MsgBox_01");
		ToPlatformChoice();
		Click("UI_Intro_HiveLoginPage(Clone)/Anchor/PagePanel/LoginPage/Beginer_Login/GuestLoginButton");
		Click("UI_Intro_Message(Clone)/Anchor/PagePanel/TouchMessageSprite");
		Click("UI_Intro_GuestLoginPage(Clone)/Anchor/Bn_LoginGuestActually");
		Until(() => Player.Host.Execute("type UI_Intro_UsernamePage(Clone)/Anchor/PagePanel/UsernamePage/UsernameInput abc").StartsWith("typed"), "the username page");
		Click("UI_Intro_UsernamePage(Clone)/Anchor/button/OkButton");
		ShortNameBox = GameObject.Find("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Label_Msg")?.GetComponent<UILabel>().text;
		Click("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_01");
		Player.Host.Execute("type UI_Intro_UsernamePage(Clone)/Anchor/PagePanel/UsernamePage/UsernameInput Tester1");
		Click("UI_Intro_UsernamePage(Clone)/Anchor/button/OkButton");
		Click("UI_Intro_UsernamePage(Clone)/Anchor/button_002/OkButton");
		Until(() => Stage?._curPage is CampMainPage && GameObject.Find("UI_Camp_MainPage_Temp(Clone)") != null && !Pj1._gameMgr._isRequestWWW, "CampMainPage");
		Player.Host.Execute("frames 10");
		CampScreen = Player.Host.Execute("screen");
		BootErrors = string.Join("\n", Engine.Errors.Select(e => e.ToString()).Concat(Bugsnag.Reports.Skip(reports)));
	}

	public readonly string CampScreen, BootErrors, ShortNameBox;	// ShortNameBox: the username page's box for "abc" (weight 3)

	public static CampStage Stage => Pj1._gameMgr?._stageMgr?._curStage as CampStage;

	// Frames (each a millisecond apart, so the server's replies come in) until done.
	public static void Until(Func<bool> done, string what)
	{
		var clock = Stopwatch.StartNew();
		bool ok;
		while (!(ok = done()) && clock.ElapsedMilliseconds < 20000)
		{
			Player.Host.Execute("frames 1");
			Thread.Sleep(1);
		}
		Assert.True(ok, "no " + what + " after " + Time.frameCount + " frames: " + string.Join("\n", Engine.Errors) + "\n" + Player.Host.Execute("screen"));
	}

	// The login page's platform choice: a Google account still signed in (by an earlier test) is offered first, its other-account button leads there.
	public static void ToPlatformChoice()
	{
		Until(() => GameObject.Find("UI_Intro_HiveLoginPage(Clone)") != null, "the login page");
		if (GameObject.Find("UI_Intro_HiveLoginPage(Clone)/Anchor/PagePanel/LoginPage/LoginAccount") != null)
			Click("UI_Intro_HiveLoginPage(Clone)/Anchor/PagePanel/LoginPage/LoginAccount/OtherAccountLoginButton");
	}

	// A click as soon as the object is there.
	public static void Click(string path)
	{
		Until(() => Player.Host.Execute("click " + path).StartsWith("clicked"), path);
		Player.Host.Execute("frames 5");
	}

	public void Dispose() => Reset();

	// The Player stopped and the engine and build back as a new test process has them.
	public static void Reset()
	{
		Player.Host.Shutdown();
		Engine.Reset();
		BuildConfig._platform = BuildConfig.Platform.Android;
		BuildConfig.os = "android";
		Application.platform = RuntimePlatform.Android;
	}
}

public class BootTests : IClassFixture<BootFixture>
{
	readonly BootFixture _boot;
	public BootTests(BootFixture boot) => _boot = boot;

	// The name's weight (a letter 1, a wide character 2) must be 4 to 16, as the box says.
	[Fact]
	public void TheUsernamePageRefusesAThreeLetterNameWithTheWeightItChecks() =>
		Assert.Equal("The name must be 4 to 16 characters long; a wide character counts as 2.", _boot.ShortNameBox);

	[Fact]
	public void GuestBootReachesCampWithTheAccountsNameAndCurrencies()
	{
		GameServer.Account account = GameServer.Accounts.Get(int.Parse(GameData._userData._userNid));
		Assert.Equal("Tester1", account.Name);
		string screen = _boot.CampScreen;
		Assert.Contains("UI_Top_CampPage(Clone)/Anchor/Camp/Label label=\"Lv" + account.Level + " Tester1\"", screen);
		Assert.Contains("UI_Top_CampPage(Clone)/Anchor/Cash/Silver/Label_Count label=\"" + account.Silver.ToString("N0") + "\"", screen);
		Assert.Contains("UI_Top_CampPage(Clone)/Anchor/Cash/Gold/Label_Count label=\"" + account.Gold.ToString("N0") + "\"", screen);
		Assert.Contains("UI_Top_CampPage(Clone)/Anchor/Cash/Food/Label_Count label=\"" + account.Food + "\"", screen);
		Assert.Equal(string.Empty, _boot.BootErrors);
	}

	// ShopCashPage from CampStage's page table, opened on a tab, then another tab's button.
	[Fact]
	public void ShopCashPageOpensOnItsTabAndSwitchesOnATabClick()
	{
		var shop = (ShopCashPage)BootFixture.Stage._pageTable["ShopCashPage"];
		shop._tabPage = ShopCashPage.Tab.Silver;
		BootFixture.Stage._curPage.SetNextPage("ShopCashPage");
		Player.Host.Execute("frames 5");
		BootFixture.Until(() => !Pj1._gameMgr._isRequestWWW && Pj1._phpName == string.Empty, "the shop's replies");
		Assert.Same(shop, BootFixture.Stage._curPage);
		Assert.True(shop.IsActive());
		Assert.NotNull(GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Tab_Silver"));
		Assert.Null(GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Tab_Gold"));

		BootFixture.Click("UI_Shop_Cash(Clone)/Anchor/Tab_Bn/Bn_Food_Off");
		Assert.NotNull(GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Tab_Food"));
		Assert.Null(GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Tab_Silver"));
		Assert.NotNull(GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Tab_Bn/Bn_Silver_Off"));
		Assert.Null(GameObject.Find("UI_Shop_Cash(Clone)/Anchor/Tab_Bn/Bn_Food_Off"));
	}

	// Each camp menu button, pressed as the Player presses it, opens its page (the option button its popup).
	[Fact]
	public void TheCampMenuButtonsOpenTheirPagesFromThePlayersClicks()
	{
		var pages = new Dictionary<string, string> {
			["Bn_Deploy"] = "UnitEditPage", ["Bn_Friend"] = "FriendsPage", ["Bn_Hero"] = "HeroPage", ["Bn_Heropic"] = "BookPage",
			["Bn_Pvp"] = "PvPLobbyPage", ["Bn_Quest"] = "DispatchPage", ["Bn_Message"] = "MessagePage", ["Bn_Picture"] = "PicturePage",
			["Bn_Stock"] = "StockPage2", ["Bn_World"] = "EpisodePage" };
		foreach (var page in pages)
		{
			CampPageTests.BackToCamp();	// its requests answered: the waiting popup takes no touches
			BootFixture.Click("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/" + page.Key);
			BootFixture.Until(() => BootFixture.Stage._curPage.GetPageName() == page.Value && BootFixture.Stage._curPage.IsActive() && !Pj1._gameMgr._isRequestWWW, page.Value + " (at " + BootFixture.Stage._curPage.GetPageName() + ")");
			Assert.Empty(Engine.Errors);
			Assert.Empty(Player.Host.Caught);
		}
		CampPageTests.BackToCamp();
		BootFixture.Click("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");
		Assert.True(Pj1._optionPopupPage.IsActive());
		Pj1._optionPopupPage.Deactivate();
	}

	// The inputs a click cannot give: a slider drag (the volume kept in tenths), a popup list's choice (its first one is
	// not lost) and the application's pause and resume (local pushes scheduled, then cleared).
	[Fact]
	public void TheOptionsTakeASliderDragAPopupChoiceAndThePausedAppSchedulesItsPushes()
	{
		CampPageTests.BackToCamp();
		BootFixture.Click("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");
		string tab = "UI_Option(Clone)/Anchor/Option/Tab_Option/";
		Assert.StartsWith("slid", Player.Host.Execute("slide " + tab + "Sound_Effect/Slider 0.25"));
		Player.Host.Execute("frames 5");
		Assert.Equal(0.3f, OptionConfig.GetSoundVolume(), 3);
		Assert.StartsWith("no item", Player.Host.Execute("pick \"" + tab + "Server_Select/Popup Menu\" Atlantis"));
		Assert.StartsWith("picked", Player.Host.Execute("pick \"" + tab + "Server_Select/Popup Menu\" Asia"));
		Player.Host.Execute("frames 5");
		Assert.Equal(630, CommonUi._basicMsgBox._msgIndex);	// the restart question for another server
		BootFixture.Click("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_01");
		Pj1._optionPopupPage.Deactivate();

		GameData._pictureData.next_time = Util.GetUnixTimestampUtcNow(true) + 86400;	// the day's free picture taken: its push is due a day on
		Assert.Equal("paused", Player.Host.Execute("pause"));
		Assert.NotEmpty(IgaworksUnity.LocalPushes.Pending);
		Assert.Equal("resumed", Player.Host.Execute("resume"));
		Assert.Empty(IgaworksUnity.LocalPushes.Pending);
		Player.Host.Execute("frames 10");
		Assert.Empty(Engine.Errors);
	}
}

// With no server at the version check the title's network box shows; its OK retries (it does not send the player to the
// market and quit), so the boot goes on to the terms page once the server answers.
public class BootRetryTests : IDisposable
{
	[Fact]
	public void TheNetworkBoxsOkRetriesTheVersionCheck()
	{
		Game.Stop();
		string url = GameServer.Server.Start();
		GameServer.Server.Stop();	// a free port with no server on it
		Player.Host.Boot(Player.Settings.Parse(new[] { "--server", url, "--fps", "0" }));
		BootFixture.Until(() => GameObject.Find("Ui_TitleMsgBox_Basic(Clone)/Label_Msg")?.GetComponent<UILabel>().text.StartsWith("네트워크가 불안정하여") == true, "the network box");
		GameServer.Server.Start(new Uri(url).Port);
		BootFixture.Click("Ui_TitleMsgBox_Basic(Clone)/Bn_MsgBox_01");
		BootFixture.Until(() => GameObject.Find("Ui_Provision(Clone)/Anchor/button/OkButton_001") != null, "the terms page");
		Assert.False(Engine.QuitRequested);
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		BootFixture.Reset();
	}
}

// On Android: the build's persistent data is the files folder inside the data folder, so the movie kept beside it stays
// in the data folder; each first boot in a new data folder asks to download it, and nothing is written outside.
public class AndroidFirstBootTests : IDisposable
{
	readonly string _parent = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-boot-" + Guid.NewGuid().ToString("N"));

	[Fact]
	public void EachFirstBootInANewDataFolderShowsTheDownloadBox()
	{
		foreach (string data in new[] { "first", "second" })
		{
			Game.Stop();
			Player.Host.Boot(Player.Settings.Parse(new[] { "--platform", "Android", "--data", System.IO.Path.Combine(_parent, data), "--fps", "0" }));
			BootFixture.Click("Ui_Provision(Clone)/Anchor/button/OkButton_001");
			BootFixture.Click("Ui_Provision(Clone)/Anchor/button/OkButton_002");
			BootFixture.Until(() => GameObject.Find("Ui_TitleMsgBox_Basic(Clone)/Label_Msg")?.GetComponent<UILabel>().text.StartsWith("데이터 업데이트") == true, "the download box in " + data);
			BootFixture.Click("Ui_TitleMsgBox_Basic(Clone)/Bn_MsgBox_01");
			BootFixture.Until(() => GameObject.Find("UI_Intro_HiveLoginPage(Clone)") != null, "the login page");
			BootFixture.Reset();
		}
		Assert.Equal(new[] { "first", "second" }, System.IO.Directory.GetFileSystemEntries(_parent).Select(System.IO.Path.GetFileName).OrderBy(n => n));
	}

	public void Dispose()
	{
		BootFixture.Reset();
		if (System.IO.Directory.Exists(_parent)) System.IO.Directory.Delete(_parent, true);
	}
}

// The quit button of the intro's login page and of the camp opens box 900, whose cancel closes it and whose OK quits;
// the options' frame rate button switches the frame rate between 30 and 60.
public class AppQuitAndFrameRateTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	const string Box = "UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/";

	public void Dispose() { Util._applicationQuit = false; _game.Dispose(); }

	static string Text(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

	[Fact]
	public void TheQuitButtonsAskBeforeQuittingAndTheFrameRateButtonSwitchesTheRate()
	{
		GameClient.ClickPath("UI_Intro_HiveLoginPage(Clone)/Anchor/Bn_AppQuit");
		Assert.Equal("Quit the game?", Text(Box + "Label_Msg"));
		GameClient.ClickPath(Box + "Bn_MsgBox_01");
		Assert.Null(GameObject.Find(Box));

		_game.ToCamp(GameClient.NewAccount("quitter"));
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");
		int rate = OptionConfig.GetFrameRate() == 30 ? 60 : 30;
		GameClient.ClickPath("UI_Option(Clone)/Anchor/Option/Tab_Option/FrameBtn");
		Assert.Equal((rate, rate), (Application.targetFrameRate, OptionConfig.GetFrameRate()));
		GameClient.ClickPath("UI_Option(Clone)/Anchor/Option/Bn_Close");

		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_AppQuit");
		Assert.Equal("Quit the game?", Text(Box + "Label_Msg"));
		GameClient.ClickPath(Box + "Bn_MsgBox_02");
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}
}

// The back key (Escape, BackButtonMgr) presses the top back button: on the camp its quit button, on a box its cancel, on a page
// the top bar's close, on the options their close.
public class BackKeyPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	const string Box = "UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/";

	public void Dispose() => _game.Dispose();

	static void Back() { Player.Host.Execute("key Escape"); GameClient.Settle(); }

	[Fact]
	public void EscapeAsksToQuitOnTheCampAndGoesBackOnAPageAPopupAndTheOptions()
	{
		_game.ToCamp(GameClient.NewAccount("backer"));
		Back();	// the day's attendance popup over the camp closes first
		Assert.Null(GameObject.Find("UI_Popup_AttendanceCheck(Clone)"));
		Back();
		Assert.Equal("Quit the game?", GameObject.Find(Box + "Label_Msg").GetComponent<UILabel>().text);
		Back();
		Assert.Null(GameObject.Find(Box));

		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Hero");
		Assert.True(GameClient.Settle(() => GameClient.Stage._curPage is HeroPage && GameClient.Stage._curPage._isInit));
		GameClient.ClickPath("UI_HeroPage(Clone)/Anchor/Bn_Help");
		Back();
		Assert.Null(GameObject.Find("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Help"));
		Assert.IsType<HeroPage>(GameClient.Stage._curPage);
		Back();
		Assert.True(GameClient.Settle(() => GameClient.Stage._curPage is CampMainPage && GameClient.Stage._curPage._isInit));

		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");
		Back();
		Assert.False(Pj1._optionPopupPage.IsActive());
		Assert.Null(GameObject.Find(Box));
		Assert.Empty(Engine.Errors);
	}
}
