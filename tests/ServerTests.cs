using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using UnityEngine;
using Xunit;

// The Player's "Game" scene (GameMgr under Root) against the game server stand-in; requests go out as the game sends them.
public class GameClient : IDisposable
{
	public readonly List<(Pj1.GameEvent Event, object Data)> Events = new List<(Pj1.GameEvent, object)>();

	public GameClient()
	{
		string url = GameServer.Server.Start();
		ServerIP._cdnAddress = ServerIP._serverAddress = ServerIP._qaServerAddress = ServerIP._reviewiOSServerAddress = ServerIP._reviewAndroidServerAddress =
			ServerIP._testServerAddress = ServerIP._devServerAddress = ServerIP._rimbaudServerAddress = ServerIP._jkkwonServerAddress = ServerIP._devJkkwonServerAddress = url;
		Game.Start(GameMgr.RunType.Online, null);
		Assert.True(Until(() => Pj1._gameMgr.IsInit()), "GameMgr.Init did not end: " + string.Join("\n", Engine.Errors));	// Init waits on replies too: frames alone do not end it
		Pj1._gameMgr.RegisterGameEventHandler(this, (e, data) => { Events.Add((e, data)); return false; });
		// a player acts once the intro's login page is up, after its Google sign-in has answered
		Assert.True(Until(() => GameObject.Find("UI_Intro_HiveLoginPage(Clone)") != null), "no login page");
	}

	/// <summary>Pj1.RequestWww, then frames until GameMgr's reply handling is done and the requests the game sent or
	/// queued meanwhile (its own follow-ups, such as the login page's login after a signup) are answered too.</summary>
	public void Send(string php, XmlDocument input)
	{
		Pj1.RequestWww(php, input, false);
		// Pj1._phpName marks a request in flight until its reply comes; GameMgr._isRequestWWW is cleared after a reply's handling even when that handling sent the next request
		Assert.True(Until(() => !Pj1._gameMgr._isRequestWWW && Pj1._phpName == string.Empty && Pj1._updateProtocolDic.Count == 0), php + " got no reply");
	}

	// Frames a millisecond apart (so the server's replies come in) until done, for at most ten seconds.
	static bool Until(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 10000)
		{
			Engine.Frame();
			Thread.Sleep(1);
		}
		return done();
	}

	public bool Raised(Pj1.GameEvent e) => Events.Any(x => x.Event == e);

	public static BaseStage Stage => Pj1._gameMgr._stageMgr._curStage;

	public static GameServer.Account NewAccount(string name)
	{
		var a = GameServer.Accounts.Add(1, name, "pw");
		a.Name = name;
		a.Session = name + "-session";
		return a;
	}

	// The server's session in the game's token (login itself is the login tests' part).
	static void UseSession(GameServer.Account a)
	{
		GameData._userData._tokenNid = GameData._userData._userNid = a.Nid.ToString();
		GameData._userData._tokenSid = a.Session;
	}

	// A signed-in account with no stage: the intro stage would run its own login chain on each reply.
	public GameServer.Account SignIn()
	{
		var a = GameServer.Accounts.Add(1, Guid.NewGuid().ToString("N"), "pw");
		a.Session = Guid.NewGuid().ToString("N");
		UseSession(a);
		Pj1._gameMgr._stageMgr._curStage = null;
		return a;
	}

	// The game logged in as the account, its camp data loaded and CampMainPage up.
	public void ToCamp(GameServer.Account a)
	{
		UseSession(a);
		GameData._userData._userSid = a.Name;
		Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Settle();
		Stage.SetNextStage(BaseStage.Type.Camp, "CampMainPage");
		Assert.True(Settle(() => Stage is CampStage && Stage._curPage is CampMainPage && Stage._curPage._isInit), string.Join("\n", Engine.Errors));
		Settle();
	}

	public static bool RunUntil(Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++) Engine.Frame();
		return done();
	}

	// Frames a millisecond apart until done, or without done until no request is in flight or waiting for five frames; at most 20 s.
	public static bool Settle(Func<bool> done = null)
	{
		var clock = Stopwatch.StartNew();
		for (int idle = 0; (done != null ? !done() : idle < 5) && clock.ElapsedMilliseconds < 20000; )
		{
			Engine.Frame();
			Thread.Sleep(1);
			idle = Pj1._gameMgr._isRequestWWW || Pj1._updateProtocolDic.Count > 0 ? 0 : idle + 1;
		}
		return done == null || done();
	}

	// A button click as the Player gives it (NGUI's touch, the button's message to GameMgr, which hands it to the page and every registered handler).
	public static void Click(GameObject go)
	{
		Assert.StartsWith("clicked", Player.Host.Press(go));
		Settle();
	}

	// The Player's click command on PATH, then Settle.
	public static void ClickPath(string path)
	{
		Assert.StartsWith("clicked", Player.Host.Execute("click " + path));
		Settle();
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Game.Stop();
	}
}

// Signup, login and camp_initialize through the game's Protocol classes and GameMgr's reply handling, against the server stand-in.
public class ServerTests : IDisposable
{
	readonly GameClient _game = new GameClient();

	public void Dispose() => _game.Dispose();

	[Fact]
	public void GuestSignupLoginAndCampInitializeFillGameData()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		Assert.True(_game.Raised(Pj1.GameEvent.MemberSignupOutput));
		Assert.Equal(HtLocalLoginData.kGuestPlatformNo, HtLocalLoginData.LoadLastLoginedPlatform());
		Assert.Equal(128, HtLocalLoginData.LoadGuestId().Length);

		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		Assert.True(Protocol.MemberLogin._success);
		Assert.Equal(GameData._userData._tokenNid, GameData._userData._userNid);
		var account = GameServer.Accounts.Get(int.Parse(GameData._userData._userNid));
		Assert.Equal(account.Session, GameData._userData._tokenSid);
		Assert.Equal("CS" + account.Nid, GameData._userData._userCSCode);
		Assert.Equal(-1, GameData._userData._symbolIndex);

		account.Gold = 250;
		account.Silver = 4321;
		account.ScochStone = 7;
		account.Level = 3;
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.Equal(250, GameData._userData._gold);
		Assert.Equal(4321, GameData._userData._silver);
		Assert.Equal(7, GameData._userData.ScochStone);
		Assert.Equal(3, GameData._userData._level);
		Assert.Equal(GameServer.Codes.Heroes, GameData._heroData._regularHeroDataList.Select(h => (int)h._code));
		Assert.All(GameServer.Codes.Cards, code => Assert.Equal(3, (int)GameData._itemData._cardCntTable[(uint)code]));
		Assert.Equal(GameServer.Codes.NewMapId, MapUtil.lastClearMapId);
	}

	[Fact]
	public void LoginWithAWrongPasswordShowsLoginFailedAndGetsNoToken()
	{
		GameServer.Accounts.Add(1, "guest-device", "pw");	// a guest account whose saved password is not the server's
		HtLocalLoginData.SaveGuestLoginData("guest-device", "0");

		_game.Send("member_login", Protocol.MemberLogin.MakeInput());

		Assert.False(_game.Raised(Pj1.GameEvent.MemberLoginOutput));
		Assert.False(Protocol.MemberLogin._success);
		Assert.Equal(string.Empty, GameData._userData._tokenSid);
		Assert.Equal(901, CommonUi._basicMsgBox._msgIndex);
	}

	// The operator's maintenance holds every request back with server_check (the game's inspection box); a client older than the
	// lowest version served gets invalid_version (the update box); the client's own version passes.
	[Fact]
	public void MaintenanceAndAnOldClientAreHeldBackWithTheirBoxes()
	{
		GameServer.Operator.Maintenance = "Closed|Back soon";
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		Assert.Equal((int)InGameString.Xml.message_index.server_inspection, CommonUi._basicMsgBox._msgIndex);

		(GameServer.Operator.Maintenance, GameServer.Operator.MinVersion) = (null, "1.0.29");
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		Assert.Equal((int)InGameString.Xml.message_index.need_up_version, CommonUi._basicMsgBox._msgIndex);
		Assert.Empty(GameServer.Accounts.All);

		GameServer.Operator.MinVersion = Version.GetProtocolVersion();
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		Assert.Single(GameServer.Accounts.All);
	}

	// A blocked account (by name or number) is refused at login and at each request with the game's block box; the operator's
	// notices come with the camp data every login gets, so the notice banner starts polling for them.
	[Fact]
	public void ABlockedAccountIsRefusedAndTheCampDataBringsTheNotices()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		var account = GameServer.Accounts.Get(int.Parse(GameData._userData._userNid));
		GameServer.Handlers.Notices.Add(new System.Xml.Linq.XElement("notice", new System.Xml.Linq.XAttribute("id", 1),
			new System.Xml.Linq.XElement("message", new System.Xml.Linq.XAttribute("language", GameServer.Operator.English), new System.Xml.Linq.XAttribute("message", "News"))));
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.Equal("News", GameData._notificationData.GetNoticeFromId(1).Note);
		Assert.NotEqual(0, GameData._notificationData.lastUpdateTime);

		GameServer.Operator.Blocked.Add(account.Nid.ToString());
		_game.Send("friend_list", Protocol.FriendList.MakeInput());
		Assert.Equal(170, CommonUi._basicMsgBox._msgIndex);
		Assert.False(_game.Raised(Pj1.GameEvent.FriendListOutput));
		CommonUi._basicMsgBox._msgIndex = 0;
		GameServer.Operator.Blocked.Clear();
		account.Name = "Ann";
		GameServer.Operator.Blocked.Add("ann");
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		Assert.Equal(170, CommonUi._basicMsgBox._msgIndex);
	}

	[Fact]
	public void AnOldTokenAfterANewerLoginIsRefusedWithTheExitPopup()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		string oldSid = GameData._userData._tokenSid;
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		GameData._userData._tokenSid = oldSid;
		GameServer.Accounts.Get(int.Parse(GameData._userData._userNid)).Gold = 250;

		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());

		Assert.Equal(-1, GameData._userData._gold);
		Assert.Empty(GameData._heroData._regularHeroDataList);
		Assert.Equal(607, CommonUi._basicMsgBox._msgIndex);
	}
}
