/*
 * Tests that send one request from each of several Protocol families through a GameClient, answer
 * it from a patched server handler table, and check the events raised and the GameData state that
 * reply handling leaves behind. Answer swaps in a handler that records the incoming request and
 * replies with a chosen result and nodes. Dispose puts every patched entry back, so no test's
 * handler outlives it. The constructor's user ids match the attributes that User writes into
 * replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

// One request of each new Protocol family, sent as the game sends it and answered with XML made here, through GameMgr's reply handling.
public class ProtocolTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly Dictionary<string, (bool, Func<GameServer.Request, string>)> _replaced = new Dictionary<string, (bool, Func<GameServer.Request, string>)>();	// the server's own handlers, back after the test
	/// <summary>
	/// The last request each patched php received, keyed by php name, so a test can inspect what
	/// the client actually sent.
	/// </summary>
	readonly Dictionary<string, XElement> _received = new Dictionary<string, XElement>();

	public ProtocolTests()
	{
		GameData._userData._userNid = "1001";
		GameData._userData._userSid = "tester";
	}

	public void Dispose()
	{
		// An entry whose saved handler is null had no handler before the test, so it is removed
		// rather than restored.
		foreach (var h in _replaced)
			if (h.Value.Item2 == null) GameServer.Handlers.Table.Remove(h.Key);
			else GameServer.Handlers.Table[h.Key] = h.Value;
		_game.Dispose();
	}

	// The server stand-in answers php with this result and these nodes, and keeps the request it got.
	void Answer(string php, Func<string> result, params XElement[] nodes)
	{
		// The original is saved only on the first patch of a php, so patching it twice still
		// restores the server's handler rather than the test's. GetValueOrDefault yields a null
		// handler when none existed.
		if (!_replaced.ContainsKey(php)) _replaced[php] = GameServer.Handlers.Table.GetValueOrDefault(php);
		// result is called on every request, so a test can change what it captured between sends,
		// as the retry test does by switching from "success" to "no_gold".
		GameServer.Handlers.Table[php] = (false, r => { _received[php] = r.In; r.Add(nodes); return result(); });
	}

	static XElement User(params object[] content) => new XElement("user", new XAttribute("nid", "1001"), new XAttribute("sid", "tester"), content);

	[Fact]
	public void NodeBattleRetryHandsOnTheGoldLeftAndNoGoldShowsThePopupOnly()
	{
		string result = "success";
		Answer("node_battle_retry", () => result, User(new XElement("gold", 75)));

		_game.Send("node_battle_retry", Protocol.NodeBattleRetry.MakeInput(4, new DgNode.NodeId(2, 5)));
		Assert.Equal("2:5", (string)_received["node_battle_retry"].Element("node_battle_retry").Attribute("pos"));
		// On "success", the gold value from the reply's user node (75) is the event's data.
		Assert.Equal(75, (int)_game.Events.Single(e => e.Event == Pj1.GameEvent.NodeBattleRetryOutput).Data);

		result = "no_gold";
		_game.Events.Clear();
		_game.Send("node_battle_retry", Protocol.NodeBattleRetry.MakeInput(4, new DgNode.NodeId(2, 5)));
		Assert.False(_game.Raised(Pj1.GameEvent.NodeBattleRetryOutput));
		// On "no_gold", no output event is raised and only the message box index is set.
		Assert.Equal(7, CommonUi._basicMsgBox._msgIndex);
	}

	[Fact]
	public void PicListReplacesThePicturesAndOnlyThoseOfUnownedPersonsCanCall()
	{
		GameData._heroData.AddHeroData(new HeroData.Hero { _id = 1, _code = 10103 }, false);
		GameData._pictureData._heroPicList.Add(new PictureData.HeroPic { id = "99", code = "10501" });
		Answer("pic_list", () => "success",
			new XElement("heropic_list",
				new XElement("heropic", new XAttribute("id", "7"), new XAttribute("hero_code", "10105")),
				new XElement("heropic", new XAttribute("id", "8"), new XAttribute("hero_code", "10203"))),
			new XElement("gradepic_list",
				new XElement("gradepic", new XAttribute("grade", "2"), new XAttribute("count", "4")),
				new XElement("gradepic", new XAttribute("grade", "5"), new XAttribute("count", "1"))));

		_game.Send("pic_list", Protocol.PicList.MakeInput());

		Assert.True(_game.Raised(Pj1.GameEvent.PicListOutput));
		// The earlier entry "99" is gone, so the list is replaced rather than appended to. Only
		// pic 8 can call, given the owned hero with code 10103 added above.
		Assert.Equal(new[] { ("7", false), ("8", true) }, GameData._pictureData._heroPicList.Select(p => (p.id, p.canCall)));
		// The grade pictures are asserted with grade 5 before grade 2, which is not the order they
		// were sent in.
		Assert.Equal(new[] { ("5", 1), ("2", 4) }, GameData._pictureData._gradePicList.Select(p => (p.Key.id, p.Value)));
	}

	[Fact]
	public void WithTheStoreNotSetUpAPendingPurchaseIsNotReplayedAndTheCheckEnds()
	{
		GameData._userData._gold = 10;
		string pid = HtPID.kGooglePIDList[(int)HtPID.Name.gold30];
		Answer("purchase_check", () => "success",
			new XElement("purchase_check", new XElement("purchase", new XAttribute("developer_payload", "p1"), new XAttribute("product_id", pid))));

		_game.Send("purchase_check", Protocol.PurchaseCheck.MakeInput());

		Assert.True(_game.Raised(Pj1.GameEvent.PurchaseCheckOutput));
		Assert.True(_game.Raised(Pj1.GameEvent.PurchaseCheckFinished));
		Assert.False(PurchaseCheckProcessor._isPurchaseChecking);
		// Gold stays at 10, so the pending purchase in the reply was not granted.
		Assert.Equal(10, GameData._userData._gold);
	}

	[Fact]
	public void PvpGiveUpTravelsZippedAndItsReplyIsHandedOn()
	{
		Answer("pvp_battle_end", () => "success", new XElement("pvp_battle_end", new XAttribute("rank", 3)));

		_game.Send("pvp_battle_end", Protocol.PvpBattleEnd.MakeInput(null, null, null, true));

		// The request names the php pvp_battle_end, but the body the server receives is a
		// node_battle_end element.
		XElement end = _received["pvp_battle_end"].Element("node_battle_end");
		Assert.Equal("1", (string)end.Attribute("lose"));
		// A give-up built from three null inputs and true carries lose="1" and no child elements.
		Assert.Empty(end.Elements());
		var reply = (XmlDocument)_game.Events.Single(e => e.Event == Pj1.GameEvent.PvpBattleEndOutput).Data;
		Assert.Equal("3", reply.DocumentElement["pvp_battle_end"].Attributes["rank"].Value);
	}

	[Fact]
	public void MessageListReplacesTheMailboxAndSkipsRepeatedMails()
	{
		GameData._messageData.Add(new MessageNormal { Type = MsgType.Normal, Id = 1 });
		XElement Mail(int id) => new XElement("message", new XAttribute("id", id), new XAttribute("expired_date", 2000000000),
			new XElement("title", new XAttribute("code", 1), new XAttribute("param1", "a"), new XAttribute("param2", "b")),
			new XElement("prize", new XAttribute("code", 1), new XAttribute("count", 100)));
		// Mail 3 is sent twice to check that the duplicate is dropped.
		Answer("message_list", () => "success", new XElement("messages", Mail(2), Mail(3), Mail(3)));

		_game.Send("message_list", Protocol.MessageList.MakeInput());

		Assert.True(_game.Raised(Pj1.GameEvent.MessageListOutput));
		// Only ids 2 and 3 remain: mail 1, present before the request, is replaced, and the second
		// mail 3 is skipped.
		Assert.Equal(new[] { 2, 3 }, Enumerable.Range(0, GameData._messageData.GetCount()).Select(i => GameData._messageData.GetMsg(i).Id));
		Assert.True(GameData._messageData.LastRecieveTime > 0);
	}
}
