using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GameServer;
using Xunit;

// Friends, mail, chat events, notices, daily quests, attendance, coupons and invites: the game's requests and reply handling against the server stand-in.
public class SocialTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _me, _bob;

	public SocialTests()
	{
		Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		Send("member_login", Protocol.MemberLogin.MakeInput());
		for (int i = 0; i < 2000 && (GameData._userData._userNid.Length == 0 || Pj1._gameMgr._isRequestWWW); i++) { UnityEngine.Engine.Frame(); System.Threading.Thread.Sleep(2); }	// a request the intro sent first may hold the login back
		_me = Accounts.Get(int.Parse(GameData._userData._userNid));
		_me.Name = "Ann";
		_bob = Accounts.Add(1, "bob-device", "pw");
		_bob.Name = "Bob";
		Friend.AllClear();
		GameData._messageData.Clear();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("PLAYER_FRIENDS", null);
		Handlers.Notices.Clear(); Handlers.Coupons.Clear(); Handlers.ChatLog.Clear();
		_game.Dispose();
		BuildConfig._platform = BuildConfig.Platform.Android;
	}

	XmlElement LastDoc() => _game.Events.Select(e => e.Data as XmlDocument).Last(d => d != null).DocumentElement;

	void Send(string php, XmlDocument input) => _game.Send(php, input);	// it waits for the game's own follow-ups too

	void MakeFriends() { _me.Friends.Add(_bob.Nid); _bob.Friends.Add(_me.Nid); }

	// ---- friends
	[Fact]
	public void FindRequestAndAcceptMakeBothFriendsInTheFriendList()
	{
		Send("friend_find", Protocol.FriendFind.MakeInput("bob"));
		Assert.Equal(_bob.Nid.ToString(), LastDoc().SelectSingleNode("friend_find/friend/@nid").Value);

		Send("friend_request", Protocol.FriendRequest.MakeInput(_bob.Nid.ToString()));
		Assert.True(_game.Raised(Pj1.GameEvent.FriendRequestOutput));
		Assert.Contains(_me.Nid, _bob.FriendRequests);

		_bob.FriendRequests.Remove(_me.Nid);
		_me.FriendRequests.Add(_bob.Nid);
		Send("friend_request_list", Protocol.FriendRequestList.MakeInput());
		Assert.Equal("Bob", Friend.GetFriendData(0, Friend.FRIEND_TYPE.FRIEND_REQ)._sid);
		Send("friend_accept", Protocol.FriendAccept.MakeInput(_bob.Nid.ToString()));
		Send("friend_list", Protocol.FriendList.MakeInput());

		Assert.Equal("Bob", Friend.GetFriendData(0, Friend.FRIEND_TYPE.FRIEND)._sid);
		Assert.Equal(1, Friend._curFriendCount);
		Assert.Contains(_me.Nid, _bob.Friends);
		Assert.Empty(_me.FriendRequests);
	}

	[Theory]
	[InlineData("friend", 23)]
	[InlineData("requested", 22)]
	[InlineData("full", 31)]
	public void AFriendRequestTheServerRefusesShowsItsMessage(string state, int msg)
	{
		if (state == "friend") MakeFriends();
		if (state == "requested") _bob.FriendRequests.Add(_me.Nid);
		if (state == "full") _bob.Friends.AddRange(Enumerable.Range(1, Account.FriendMax));

		Send("friend_request", Protocol.FriendRequest.MakeInput(_bob.Nid.ToString()));

		Assert.False(_game.Raised(Pj1.GameEvent.FriendRequestOutput));
		Assert.Equal(msg, CommonUi._basicMsgBox._msgIndex);
	}

	[Fact]
	public void AGivenPointWaitsForTheFriendAndGivingAgainTheSameDayFails()
	{
		MakeFriends();
		_me.PointGifts.Add(_bob.Nid);	// bob gave ann a point
		Send("friend_list", Protocol.FriendList.MakeInput());
		Assert.True(Friend.GetFriendData(0, Friend.FRIEND_TYPE.FRIEND)._has_received_point);

		Send("friend_point_take", Protocol.FriendPointTake.MakeInput(_bob.Nid.ToString()));
		Assert.Equal(Handlers.FriendGift, _me.FriendPoint);

		Send("friend_point_give", Protocol.FriendPointGive.MakeInput(_bob.Nid.ToString()));
		Assert.Contains(_me.Nid, _bob.PointGifts);
		Assert.Equal(2 * Handlers.FriendGift, _me.FriendPoint);
		_game.Events.Clear();
		Send("friend_point_give", Protocol.FriendPointGive.MakeInput(_bob.Nid.ToString()));
		Assert.Equal(2 * Handlers.FriendGift, _me.FriendPoint);
	}

	// ---- invite
	[Fact]
	public void AnInviteIsRecordedWithItsRewardMailAndTheDailyLimitStopsTheEleventh()
	{
		Send("external_friend_invite", Protocol.ExternalFriendInvite.MakeInput(GameData.ExternalFriendInvitePlatform.facebook, "fb1"));
		Assert.NotNull(GameData.GetExternalFriendInviteData(GameData.ExternalFriendInvitePlatform.facebook, "fb1"));
		Assert.Equal(1, GameData._messageData.GetCount());

		for (int i = 2; i <= Handlers.InviteDaily + 1; i++)
			Send("external_friend_invite", Protocol.ExternalFriendInvite.MakeInput(GameData.ExternalFriendInvitePlatform.facebook, "fb" + i));
		Assert.Equal("daily_invite_limit", ((XmlNode)_game.Events.Last(e => e.Event == Pj1.GameEvent.ExternalFriendInviteOutput).Data)["result"].InnerText);
		Assert.Equal(Handlers.InviteDaily, _me.Invites.Count);

		GameData._externalFriendInviteDataList.Clear();	// as a new login finds it
		Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.Equal(Handlers.InviteDaily, GameData._externalFriendInviteDataList.Count);	// the camp data brings the invites back
		Assert.False((bool)GameData.GetExternalFriendInviteData(GameData.ExternalFriendInvitePlatform.facebook, "fb1")["historia_invite_available"]);
	}

	const string InviteList = "UI_FriendPage(Clone)/Anchor/Tab_SNS_Invite/InviteList/ScrollView/scroll_view_item_parent/";

	// The friends page's SNS invite tab after its Facebook sign-in, the local user's Facebook friends being Cid and Dee.
	void OpenInviteTab()
	{
		Environment.SetEnvironmentVariable("PLAYER_FRIENDS", "Cid,Dee");
		_game.ToCamp(_me);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Friend");
		GameClient.ClickPath("UI_FriendPage(Clone)/Anchor/Tab_Bn/Bn_SNS_Invite_Off");
		GameClient.ClickPath(InviteList + "FbLogin/Bn_FACEBOOK_Login");
	}

	static string Label(string path) => UnityEngine.GameObject.Find(path).GetComponent<UILabel>().text;

	// Through the page: the SNS invite tab lists the local user's Facebook friends; inviting one sends external_friend_invite,
	// which records the invite and mails its reward, and the friend's invite button goes.
	[Fact]
	public void TheInviteTabListsTheFacebookFriendsAndInvitesOne()
	{
		OpenInviteTab();
		Assert.Equal("Cid", Label(InviteList + "FbFriend_0/FriendInfo/friends_ani/Label_Name"));
		Assert.Equal("Dee", Label(InviteList + "FbFriend_1/FriendInfo/friends_ani/Label_Name"));

		GameClient.ClickPath(InviteList + "FbFriend_0/FriendInfo/friends_ani/Bn_invite");
		Assert.Equal(new[] { "Cid" }, _me.Invites.Keys);
		Assert.NotNull(GameData.GetExternalFriendInviteData(GameData.ExternalFriendInvitePlatform.facebook, "Cid"));
		Assert.Equal(Handlers.TitleInvite, ((MessageNormal)GameData._messageData.GetMsg(GameData._messageData.GetCount() - 1)).Title.Code);
		Assert.Null(UnityEngine.GameObject.Find(InviteList + "FbFriend_0/FriendInfo/friends_ani/Bn_invite"));
		Assert.NotNull(UnityEngine.GameObject.Find(InviteList + "FbFriend_1/FriendInfo/friends_ani/Bn_invite"));
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// The server's daily limit (ten invites today) refuses the invite: the tab shows the limit box and nothing is recorded.
	[Fact]
	public void AnInvitePastTheServersDailyLimitShowsTheLimitBox()
	{
		for (int i = 0; i < Handlers.InviteDaily; i++)
			_me.Invites["fb" + i] = ("3", Accounts.Now, Accounts.Now);
		OpenInviteTab();
		GameClient.ClickPath(InviteList + "FbFriend_1/FriendInfo/friends_ani/Bn_invite");
		Assert.False(_me.Invites.ContainsKey("Dee"));
		Assert.Null(GameData.GetExternalFriendInviteData(GameData.ExternalFriendInvitePlatform.facebook, "Dee"));
		Assert.Equal(124, CommonUi._basicMsgBox._msgIndex);
	}

	// After the invite tab's Facebook sign-in, the options' log out; the login page's Facebook init asks the friend list
	// again for the closed tab, answered on a later frame, and the guest logs in again to the camp.
	[Fact]
	public void AGuestWhoUsedTheInviteTabLogsOutAndInAgain()
	{
		BuildConfig._platform = BuildConfig.Platform.iPhone;	// the Player's build: the camp data's reply starts the iOS store
		(_me.TutorialState, _me.LastClearMapId) = (Codes.SkipTutorialState, Codes.SkipMapId);	// the login leads to the camp, as with --skip-tutorial
		OpenInviteTab();
		GameClient.ClickPath("UI_FriendPage(Clone)/Anchor/Bn_Close");
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_OpenDevMenu");
		GameClient.ClickPath("UI_Option(Clone)/Anchor/Option/Tab_Menu_Bn/Bn_Account_OFF");
		GameClient.ClickPath("UI_Option(Clone)/Anchor/Option/Tab_Account/Hive/Bn_LogOut");
		GameClient.ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find("UI_Intro_HiveLoginPage(Clone)/Anchor/PagePanel/LoginPage/Beginer_Login/GuestLoginButton") != null), string.Join("\n", UnityEngine.Engine.Errors));
		GameClient.ClickPath("UI_Intro_HiveLoginPage(Clone)/Anchor/PagePanel/LoginPage/Beginer_Login/GuestLoginButton");
		GameClient.ClickPath("UI_Intro_Message(Clone)/Anchor/PagePanel/TouchMessageSprite");
		GameClient.ClickPath("UI_Intro_GuestLoginPage(Clone)/Anchor/Bn_LoginGuestActually");
		Assert.True(GameClient.Settle(() => GameClient.Stage is CampStage && GameClient.Stage._curPage is CampMainPage), string.Join("\n", UnityEngine.Engine.Errors));
	}

	// ---- mailbox
	[Fact]
	public void AMailListedAndAcquiredGivesItsPrizeOnce()
	{
		Handlers.Mail(_me, Handlers.TitleCoupon, 2, 700, 0);
		int silver = _me.Silver;
		Send("message_list", Protocol.MessageList.MakeInput());
		Assert.Equal(1, GameData._messageData.GetCount());
		var msg = GameData._messageData.GetMsg(0);
		GameData._userData._silver = silver;

		Send("message_acquire", Protocol.MessageAcquire.MakeInput(msg.Id));
		Assert.Equal(silver + 700, GameData._userData._silver);
		Assert.Equal(silver + 700, _me.Silver);
		Assert.Empty(_me.Messages);

		_game.Events.Clear();
		Send("message_acquire", Protocol.MessageAcquire.MakeInput(msg.Id));
		Assert.False(_game.Raised(Pj1.GameEvent.MessageAcquireOutput));
		Assert.Equal(silver + 700, _me.Silver);
	}

	// ---- chat events, notices
	[Fact]
	public void ChatEventsAndNoticesOfAReplyReachTheTickerAndTheBanner()
	{
		Handlers.Notices.Add(new XElement("notice", new XAttribute("id", 5), new XElement("message", new XAttribute("language", 4), new XAttribute("message", "Server news"))));
		var mail = Handlers.Mail(_bob, Handlers.TitleCoupon, 201, 1, 10103);
		Handlers.Table["message_acquire"].Run(new Request { In = new XElement("res", new XElement("message_acquire", new XElement("message", new XAttribute("id", (string)mail.Attribute("id"))))), Out = new XElement("res"), Acc = _bob });
		Handlers.ChatLog[0] = (Accounts.Now - 200, Handlers.ChatLog[0].Text);

		var ticker = Pj1._chatMgr._chatMainWindow._chatPanelTr.parent.Find("Message/ChatMinWindowMsg/Label").GetComponent<UILabel>();

		Send("event_notice_info", Protocol.EventNoticeInfo.MakeInput());
		Game.RunUntil(() => !string.IsNullOrEmpty(ticker.text), 100);

		Assert.Equal("Server news", GameData._notificationData.GetNoticeFromId(5).Note);
		Assert.Equal(ChatUtil.ComposeChatEventLabelStr(new ChatMgr.ChatEvent("0", Handlers.ChatLog[0].Text)), ticker.text);
	}

	// The actions ChatMgr announces reach every player's chat with what its texts name: a bought picture's hero, a gambled item.
	[Fact]
	public void APictureBuyAndAnItemGambleReachEveryPlayersChat()
	{
		_me.Silver = 50000;
		Send("camp_initialize", Protocol.CampInitialize.MakeInput());	// the shop's prices
		Send("heropic2_buy", Protocol.ShopHeroPic.MakeInput(ShopHeroPicPage.PicType.Normal, GameData._pictureData.cost_silver));
		Send("item_gamble_list", Protocol.ItemGambleList.MakeInput(false));
		Send("item_gamble", Protocol.ItemGamble.MakeInput(GameData._gambleData._gambleItemList[0]));
		var events = Handlers.ChatLog.Select(e => new ChatMgr.ChatEvent("0", e.Text)).ToList();
		Assert.Equal(new[] { Handlers.ChatHeroPicBuy, Handlers.ChatItemGamble }, events.Select(e => e.GetInt("event_code")));
		Assert.All(events, e => Assert.Equal("Ann", e.GetStr("username")));
		Assert.Equal(new[] { (string)_me.HeroPics[0].Attribute("hero_code"), _me.Items.Last().Code.ToString() }, events.Select(e => e.GetStr("param1")));	// the hero and the item the texts name
		Assert.All(events, e => Assert.NotEmpty(ChatUtil.ComposeChatEventLabelStr(e)));
	}

	// ---- daily quests
	[Fact]
	public void AnAcceptedNpcRequestPaysOnceAndCountsForThessia()
	{
		new CampMainPage().Init();	// the camp page builds the quest UI the quest replies refresh
		Send("quest_info", Protocol.QuestInfo.MakeInput());
		Assert.Equal(DailyQuestMgr.DAILYQUESTSTATE.READY, Pj1._dailyQuestMgr.GetThessiaQuest()._state);
		Assert.Equal(3, Pj1._dailyQuestMgr.GetThessiaQuest()._questData.Count);

		Pj1._dailyQuestMgr.SendThessiaQuestAccept();
		Send("quest_npc_accept", Protocol.QuestNpcAccept.MakeInput(1, new[] { 11 }));
		Send("quest_npc_prize", Protocol.QuestNpcPrize.MakeInput(1, new[] { 11 }));
		Send("quest_info", Protocol.QuestInfo.MakeInput());	// the game drops a php repeated back to back
		Assert.Equal(2, _me.Quests[1].State);	// not done yet: no prize
		_me.Quests[1].Counts[0] = 1; _me.Quests[1].State = 4;	// the summon was made
		int silver = _me.Silver;

		for (int i = 0; i < 2; i++)
		{
			Send("quest_npc_prize", Protocol.QuestNpcPrize.MakeInput(1, new[] { 11 }));
			Send("quest_info", Protocol.QuestInfo.MakeInput());
		}

		Assert.Equal(silver + 500, _me.Silver);
		Assert.Equal((int)DailyQuestMgr.DAILYQUESTSTATE.PRIZEACQUIRED, _me.Quests[1].State);
		Assert.Equal(new[] { 0, 1, 0 }, _me.Quests[0].Counts);	// the NPC request done counts for Thessia
	}

	// ---- attendance
	[Fact]
	public void TheFirstAttendanceOfTheDayShowsTheCalendarAndMailsTheDaysPrize()
	{
		Send("event_attendance_check", Protocol.AttendanceCheck.MakeInput());
		Assert.Equal(1, GameData._attendanceData.LastDay);
		Assert.Equal(7, GameData._attendanceData.GetAttendancePrizeCount);
		Assert.Equal(1, GameData._messageData.GetCount());

		Send("event_attendance_check", Protocol.AttendanceCheck.MakeInput());
		Assert.True(_game.Raised(Pj1.GameEvent.AttendanceAlreadyCheck));
		Assert.Single(_me.Messages);
	}

	// ---- event bonuses
	[Fact]
	public void EventBonusesOfTheServerFillTheEventData()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_EVENT_BONUSES", "silver_r=200");	// the setting as the README writes it: a week from the start
		Operator.Load();
		Environment.SetEnvironmentVariable("GAME_SERVER_EVENT_BONUSES", null);
		try
		{
			Send("event_bonus_info", Protocol.EventInfo.MakeInput());
			Assert.True(_game.Raised(Pj1.GameEvent.EventInfoOutput));
			Assert.Equal(1, GameData._eventData.Count);
		}
		finally { Handlers.EventBonuses.Clear(); }
	}

	// ---- coupons
	[Fact]
	public void ACouponMailsItsPrizeOnceAndOncePerEvent()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_COUPONS", "AAAABBBBCCCCDDDD=2:300:7;aaaabbbbcccceeee=2:300:7;OLDOLDOLDOLDOLD1=2:300@2020-01-01");	// as the README writes it
		Operator.Load();
		Environment.SetEnvironmentVariable("GAME_SERVER_COUPONS", null);
		string Use(string code) { Send("coupon_use", Protocol.CouponUse.MakeInput(code)); return LastDoc()["result"].InnerText; }

		Assert.Equal("success", Use("AAAABBBBCCCCDDDD"));
		Assert.Equal(1, GameData._messageData.GetCount());
		Assert.Equal("acquired_coupon", Use("AAAABBBBCCCCDDDD"));
		Assert.Equal("acquired_event", Use("AAAABBBBCCCCEEEE"));
		Assert.Equal("expired_coupon", Use("OLDOLDOLDOLDOLD1"));
		Assert.Equal("invalid_coupon", Use("ZZZZZZZZZZZZZZZZ"));
		Assert.Single(_me.Messages);
	}
}

// The mailbox as the camp opens it (Bn_Message): a row's accept button, pressed through the Player, claims its prize.
public class MailboxPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _acc = GameClient.NewAccount("mailed");

	public void Dispose() => _game.Dispose();

	// The row of the prefab's sample takes the touch (its Animator starts disabled) and the mail's silver is paid.
	[Fact]
	public void AMailRowsAcceptButtonPaysItsSilverAndTheRowLeaves()
	{
		var mail = Handlers.Mail(_acc, Handlers.TitleCoupon, 2, 700, 0);
		int silver = _acc.Silver;
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Message");

		var row = UnityEngine.GameObject.Find("UI_Message(Clone)/Anchor/Message/Message_List/ScrollView/scroll_view_item_parent/message_Normal_" + (string)mail.Attribute("id")).transform;
		Assert.Equal("Silver 700", row.Find("message_ani/Prize/Label_Name").GetComponent<UILabel>().text);
		Assert.False(row.Find("message_ani").GetComponent<UnityEngine.Animator>().enabled);
		GameClient.Click(row.Find("message_ani/Bn_Accept").gameObject);

		Assert.Equal(silver + 700, _acc.Silver);
		Assert.Equal(silver + 700, GameData._userData._silver);
		Assert.DoesNotContain(mail, _acc.Messages);
		Assert.Equal("Silver ×700", UnityEngine.GameObject.Find("UI_Popup_PrizeAcquire(Clone)/Anchor/Popup_Goods").GetComponentsInChildren<UILabel>().Single(l => l.text != "").text);
		Assert.StartsWith("clicked", Player.Host.Execute("click UI_Popup_PrizeAcquire(Clone)/Anchor/Popup_Goods/button/Bn_Ok"));
		Assert.True(GameClient.Settle(() => row == null));	// the prize box's OK deletes the row
		Assert.Empty(UnityEngine.Engine.Errors);
	}

	// A mail that runs out while the mailbox is open leaves the list; the rows after it still claim and delete their own mail.
	[Fact]
	public void AfterAMailRunsOutTheNextRowClaimsAndLeavesItsOwnMail()
	{
		var gone = Handlers.Mail(_acc, Handlers.TitleCoupon, 2, 100, 0);
		gone.SetAttributeValue("expired_date", Accounts.Now + 3);
		var mail = Handlers.Mail(_acc, Handlers.TitleCoupon, 2, 700, 0);
		var next = Handlers.Mail(_acc, Handlers.TitleCoupon, 2, 300, 0);
		int silver = _acc.Silver;
		_game.ToCamp(_acc);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Message");
		const string list = "UI_Message(Clone)/Anchor/Message/Message_List/ScrollView/scroll_view_item_parent/message_Normal_";
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find(list + (string)gone.Attribute("id")) == null));

		GameClient.ClickPath(list + (string)mail.Attribute("id") + "/message_ani/Bn_Accept");
		Assert.Equal(silver + 700, _acc.Silver);
		Assert.StartsWith("clicked", Player.Host.Execute("click UI_Popup_PrizeAcquire(Clone)/Anchor/Popup_Goods/button/Bn_Ok"));
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find(list + (string)mail.Attribute("id")) == null));
		GameClient.ClickPath(list + (string)next.Attribute("id") + "/message_ani/Bn_Accept");
		Assert.Equal(silver + 1000, _acc.Silver);
	}
}

// The friend list as the camp opens it (Bn_Friend): a friend row's delete button, pressed through the Player, breaks the friendship.
public class FriendPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _me = GameClient.NewAccount("ann"), _bob = GameClient.NewAccount("bob");

	public void Dispose() => _game.Dispose();

	// The row plays its delete state (its Animator starts disabled, as the prefab gives it) and then leaves the list.
	[Fact]
	public void AFriendRowsDeleteButtonBreaksTheFriendshipAndTheRowLeaves()
	{
		_me.Friends.Add(_bob.Nid);
		_bob.Friends.Add(_me.Nid);
		_game.ToCamp(_me);
		GameClient.ClickPath("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Friend");

		var row = UnityEngine.GameObject.Find("UI_FriendPage(Clone)/Anchor/Tab_FriendsList/FriendsList/Scroll_View/scroll_view_item_parent/0").transform;
		Assert.Equal("Lv" + _bob.Level + ". bob", row.Find("friends_ani/Label_Name").GetComponent<UILabel>().text);
		GameClient.ClickPath("UI_FriendPage(Clone)/Anchor/Tab_FriendsList/FriendsList/Scroll_View/scroll_view_item_parent/0/friends_ani/Bn_Delete");

		Assert.Empty(_me.Friends);
		Assert.Empty(_bob.Friends);
		Assert.True(GameClient.Settle(() => row == null), "the row stays");
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}

// Thessia's daily quest as her page opens it (Bn_Thessia), its window from her quest tab, pressed through the Player.
public class ThessiaQuestPageTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _acc = GameClient.NewAccount("quester");
	const string Tab = "UI_DailyQuest(Clone)/Anchor/Tab_Quest/";

	public void Dispose() => _game.Dispose();

	const string Camp = "UI_Camp_MainPage_Temp(Clone)/Anchor/ScrollView/Bn_Thessia";

	// Her page, then her quest tab's window.
	static void Open()
	{
		GameClient.ClickPath(Camp);
		GameClient.ClickPath("UI_DailyQuest(Clone)/Anchor/Tab_Bn_Thessia/Bn_Quest_Off");
	}

	// Accepted, reopened in progress (a row for each of her three quests) and given up, each answer closing her page back to the
	// camp, which asks for the quests again; a set done (the server's counts) pays its prize.
	[Fact]
	public void HerQuestIsAcceptedReopenedInProgressGivenUpAndPaysWhenDone()
	{
		_game.ToCamp(_acc);
		Open();
		GameClient.ClickPath(Tab + "Bn_DailyAceept");
		Assert.Equal(2, _acc.Quests[0].State);
		Open();
		Assert.Equal("Gamble 1 time", UnityEngine.GameObject.Find(Tab + "Quest_2/Label_Ask").GetComponent<UILabel>().text);
		GameClient.ClickPath(Tab + "Bn_DailyGiveUp");
		GameClient.ClickPath("UI_MsgBox_Basic(Clone)/Anchor/MsgBox_Basic/Bn_MsgBox_02");
		Assert.Equal(3, _acc.Quests[0].State);

		_acc.Quests[0].Counts = new[] { 3, 1, 1 }; _acc.Quests[0].State = 4;	// a set done: the battles won, an NPC request done, a gamble made
		GameClient.ClickPath(Camp);
		GameClient.ClickPath("UI_Top_CampPage(Clone)/Anchor/Frame/Bn_Close");	// the camp asks again
		int silver = _acc.Silver;
		Open();
		GameClient.ClickPath(Tab + "Bn_DailyReward");
		Assert.Equal(silver + 1000, _acc.Silver);
		Assert.Equal(5, _acc.Quests[0].State);
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}

// The chat as the camp shows it once chapter 2-1 is cleared: the ticker's button opens the main window, its close returns to the ticker.
public class ChatWindowTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Account _me = GameClient.NewAccount("reader"), _bob = GameClient.NewAccount("poster");
	const string Chat = "UI_Chat(Clone)/";

	public void Dispose() { Handlers.ChatLog.Clear(); _game.Dispose(); }

	// What another player did (his mailed picture taken) reaches this player's main window, which closes again to the ticker.
	[Fact]
	public void AnotherPlayersPictureShowsInTheChatWindowThatTheTickerOpensAndItsCloseShuts()
	{
		_me.LastClearMapId = "2011";
		var mail = Handlers.Mail(_bob, Handlers.TitleCoupon, 201, 1, 10103);
		Handlers.Table["message_acquire"].Run(new Request { In = new XElement("res", new XElement("message_acquire", new XElement("message", new XAttribute("id", (string)mail.Attribute("id"))))), Out = new XElement("res"), Acc = _bob });
		Handlers.ChatLog[0] = (Accounts.Now - 200, Handlers.ChatLog[0].Text);	// the client shows an event once it is two minutes old
		_game.ToCamp(_me);
		_game.Send("event_notice_info", Protocol.EventNoticeInfo.MakeInput());	// the notice banner's poll
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find(Chat + "Message/ChatMinWindowMsg") != null));

		GameClient.ClickPath(Chat + "Message/Bn_OpenChatMainWindow");
		var row = UnityEngine.GameObject.Find(Chat + "ChatPanel/EventTab/EventList/ScrollView/scroll_view_item_parent").transform.GetChild(0);
		Assert.Equal(ChatUtil.ComposeChatEventLabelStr(new ChatMgr.ChatEvent("0", Handlers.ChatLog[0].Text)), row.Find("Label").GetComponent<UILabel>().text);
		Assert.Contains("poster", row.Find("Label").GetComponent<UILabel>().text);
		GameClient.ClickPath(Chat + "ChatPanel/Bn_CloseChatMainWindow");
		Assert.True(GameClient.Settle(() => UnityEngine.GameObject.Find(Chat + "ChatPanel") == null && UnityEngine.GameObject.Find(Chat + "Message/Bn_OpenChatMainWindow") != null));
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}
