/*
 * Each test runs on a fresh, isolated slice of the engine: CoreTestBase resets Engine, points
 * persistent data and Resources at a per-instance temp folder, points every server address at a
 * local port, and builds the bare page root, an unstarted GameMgr and the waiting popup. Its
 * Dispose removes the tables these tests write, restores the server choice, CDN sub-address and
 * real Resources root, and deletes the folder. Tests write table files with WriteTable and load
 * them through TableData, or feed reply XML built by Reply straight into the Protocol and GameData
 * handlers. They then read the results back from GameData, MapUtil, Episode and the UI objects.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using UnityEngine;
using Xunit;

// The part of the "Game" scene and of GameMgr.Init these tests run on: the UI page root, a GameMgr
// that is never started, the common popups, and a Resources folder holding the tables a test writes.
public abstract class CoreTestBase : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this keeps the real Resources root
	/// from before it is redirected; Dispose restores it and the version test copies a prefab out
	/// of it.
	/// </summary>
	protected readonly string _resourcesRoot = Engine.ResourcesRoot;
	/// <summary>
	/// A Guid in "N" format gives each instance its own folder, so tests never see each other's
	/// table files.
	/// </summary>
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid().ToString("N"));

	protected CoreTestBase()
	{
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(Dir, "persistent");
		Engine.ResourcesRoot = Path.Combine(Dir, "Resources");
		// All four addresses point at port 9 on the local machine, so any request the code under
		// test sends goes nowhere outside it.
		ServerIP._serverAddress = ServerIP._devServerAddress = ServerIP._qaServerAddress = ServerIP._cdnAddress = "http://127.0.0.1:9";
		GameData.ClearData();
		GameObject root = new GameObject("Root");
		GameObject uiRoot = new GameObject("UI Root (2D)");
		uiRoot.transform.parent = root.transform;
		new GameObject("Pages").transform.parent = uiRoot.transform;
		GameObject mgr = new GameObject("GameMgr");
		// The object is made inactive before AddComponent, so Unity does not run GameMgr's Awake
		// or Start.
		mgr.SetActive(false);
		Pj1._gameMgr = mgr.AddComponent<GameMgr>();
		// An empty _phpName means no request is pending; ClickOk relies on this to see map_clear
		// become the pending name.
		Pj1._phpName = string.Empty;
		CommonUi._waitingPopup = new GameObject("UI_Popup_Waiting");
		CommonUi._waitingPopup.SetActive(false);
		// With both zeroed, a map test that expects 0 afterwards shows the click opened nothing.
		Episode.OpenNode = Episode.OpenEpsd = 0;
	}

	public void Dispose()
	{
		// These are the three tables tests in this file load, so removing them keeps a later test
		// from finding them already loaded.
		foreach (string name in new[] { "db_popupString", "db_help", "db_test_upgrade" }) TableData._tables.Remove(name);
		Pj1._phpName = string.Empty;
		// The version test may switch to Live and set "/service", so both go back here.
		Pj1._server = Pj1.Server.Dev;
		ServerIP._cdnSubAddress = string.Empty;
		Engine.Reset();
		Engine.ResourcesRoot = _resourcesRoot;
		if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
	}

	// A table file in the layout BinaryDBParser reads: columns, key columns, rows of fields.
	protected static void WriteTable(string table, string[] cols, string[] keys, params string[][] rows)
	{
		// The file lands under the redirected ResourcesRoot, at the table's language path with
		// ".bytes" appended.
		string path = Path.Combine(Engine.ResourcesRoot, TableData.GetLangaugeDbPath(table) + ".bytes");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using var w = new BinaryWriter(File.Create(path));
		// BinaryWriter writes counts as 4-byte ints and strings with a length prefix; for columns
		// {"lv","code","cost"} that is 3 followed by three prefixed strings.
		w.Write(cols.Length);
		foreach (string c in cols) w.Write(c);
		w.Write(keys.Length);
		foreach (string k in keys) w.Write(k);
		w.Write(rows.Length);
		foreach (string[] row in rows)
		{
			// Each row carries its own field count, so a row need not match the column count.
			w.Write(row.Length);
			foreach (string cell in row) w.Write(cell);
		}
	}

	protected static XmlDocument Reply(string xml)
	{
		// LoadXml throws on malformed text, so a bad reply string fails the test at once.
		var doc = new XmlDocument();
		doc.LoadXml(xml);
		return doc;
	}
}

public class ProtocolCommonTests : CoreTestBase
{
	/// <summary>
	/// friend_request gets both token and user headers, username_register gets only the token, and
	/// the dev member_login gets neither.
	/// </summary>
	[Theory]
	[InlineData("friend_request", true, true)]
	[InlineData("username_register", true, false)]
	[InlineData("member_login", false, false)]
	public void RequestsCarryTheHeaderTheirCallerAsksFor(string php, bool token, bool user)
	{
		// Distinct values let Ids show which pair went into which header, e.g. "tn/ts" for the
		// token.
		GameData._userData._tokenNid = "tn";
		GameData._userData._tokenSid = "ts";
		GameData._userData._userNid = "un";
		GameData._userData._userSid = "us";
		XmlDocument doc = php == "friend_request" ? Protocol.FriendRequest.MakeInput("77")
			: php == "username_register" ? Protocol.UsernameRegister.MakeInput("hero") : Protocol.MemberLogin.MakeInput_Dev();

		XmlElement res = doc.DocumentElement;
		Assert.Equal(XmlNodeType.XmlDeclaration, doc.FirstChild.NodeType);
		Assert.Equal(php + "_input", res.GetAttribute("type"));
		Assert.Equal(Version.GetProtocolVersion(), res["version"].InnerText);
		Assert.NotNull(res["info"]);
		// The XPath matches a token child only if it has a sid attribute; when there is none, Ids
		// returns null.
		Assert.Equal(token ? "tn/ts" : null, Ids(res.SelectSingleNode("token[@sid]")));
		Assert.Equal(user ? "un/us" : null, Ids(res.SelectSingleNode("user[@sid]")));	// username_register adds its own user nid
	}

	static string Ids(XmlNode n) => n == null ? null : n.Attributes["nid"].Value + "/" + n.Attributes["sid"].Value;

	[Fact]
	public void UserUpdateReachesUserDataTopBarAndListeners()
	{
		// The top bar is built first, so UpdateUserInfo has the Gold and Silver labels to write
		// into.
		CommonUi._topUiOfCampPage = new CommonTopUI();
		CommonUi._topUiOfCampPage.Init();
		bool raised = false;
		// Using |= means a later event of another kind cannot clear the flag once
		// CommonUpdateUserInfo has been seen.
		Pj1._gameMgr.RegisterGameEventHandler(this, (e, d) => { raised |= e == Pj1.GameEvent.CommonUpdateUserInfo; return true; });

		// The cur attribute of friend_point goes to Friend._curFriendPoint, not to user data.
		Protocol.Common.UpdateUserInfo(Reply("<user><level>4</level><exp>10</exp><gold>1234</gold><silver>56789</silver><friend_point cur=\"7\"/></user>").DocumentElement);

		Assert.Equal((4, 10, 1234, 56789, 7), (GameData._userData._level, GameData._userData._exp, GameData._userData._gold, GameData._userData._silver, Friend._curFriendPoint));
		Transform cash = CommonUiTop().transform.Find("Anchor/Cash");
		// The expected text comes from Util.GetComma, so the test does not depend on the separator
		// format.
		Assert.Equal(Util.GetComma(1234), cash.Find("Gold/Label_Count").GetComponent<UILabel>().text);
		Assert.Equal(Util.GetComma(56789), cash.Find("Silver/Label_Count").GetComponent<UILabel>().text);
		Assert.True(raised);
	}

	/// <summary>
	/// Reflection reads the private _topUi field; renaming that field breaks this helper.
	/// </summary>
	static GameObject CommonUiTop() => (GameObject)typeof(CommonTopUI).GetField("_topUi", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CommonUi._topUiOfCampPage);

	[Theory]
	[InlineData(-1, 5, false)]	// the first load is not a level-up
	[InlineData(3, 4, true)]
	[InlineData(4, 4, false)]
	[InlineData(5, 3, false)]
	public void LevelUpIsFlaggedOnlyAboveAKnownLevel(int oldLevel, int newLevel, bool levelUp)
	{
		GameData._userData._level = oldLevel;
		// The flag is static, so it is cleared first; a true left by an earlier test would
		// otherwise pass the false cases.
		Protocol.Common._isUserLevelUp = false;
		Protocol.Common.UpdateUserInfo(Reply("<user><level>" + newLevel + "</level></user>").DocumentElement);
		Assert.Equal(newLevel, GameData._userData._level);
		Assert.Equal(levelUp, Protocol.Common._isUserLevelUp);
	}

	[Theory]
	[InlineData(true, 0u)]
	[InlineData(false, 9u)]
	public void CherriesMissingFromTheNodeResetOnlyOnInit(bool isInit, uint spdAfter)
	{
		GameData._userData._cherryCntDict[GameData.Cherry.Spd] = 9;
		// The node has no spd attribute, so Spd keeps 9 unless isInit is true, in which case it
		// drops to 0.
		Protocol.Common.UpdateUserInfo(Reply("<user><cherry_count str=\"5\" exp2=\"2\"/></user>").DocumentElement, isInit);
		Assert.Equal(5u, GameData._userData._cherryCntDict[GameData.Cherry.Str]);
		Assert.Equal(2u, GameData._userData._cherryCntDict[GameData.Cherry.Exp2]);
		Assert.Equal(spdAfter, GameData._userData._cherryCntDict[GameData.Cherry.Spd]);
	}
}

public class TableTests : CoreTestBase
{
	[Fact]
	public void TableInParserLayoutLoadsByJoinedKeyAndKeepsTheFirstRowOfAKey()
	{
		// The key columns are listed as code then lv, unlike the column order, and two rows share
		// code 12 and lv 3.
		WriteTable("db_test_upgrade", new[] { "lv", "code", "cost" }, new[] { "code", "lv" },
			new[] { "3", "12", "500" }, new[] { "3", "12", "999" }, new[] { "4", "12", "700" });

		TableData.LoadCustomTable("db_test_upgrade");

		// Looking up code 12, lv 3 returns 500, not 999, so the first row for a key is the one
		// kept.
		Assert.Equal(500, TableData.GetInt("db_test_upgrade", TableData.MakeKey("12", "3"), "cost"));
		Assert.Equal(700, TableData.GetInt("db_test_upgrade", TableData.MakeKey("12", "4"), "cost"));
		// The same values joined in column order find nothing, so keys follow the key-column
		// order.
		Assert.False(TableData.IsExist("db_test_upgrade", "3_12"));
	}

	BasicMsgBox Popup()
	{
		// Indexes 22, 23, 24 and 31 match the theory rows, and each has an empty second button
		// text.
		WriteTable("db_popupString", new[] { "index", "text", "btn1", "btn2" }, new[] { "index" },
			new[] { "22", "Request already sent.", "OK", "" }, new[] { "23", "Already friends.", "OK", "" },
			new[] { "24", "Your friend list is full.", "OK", "" }, new[] { "31", "Their friend list is full.", "OK", "" });
		TableData.LoadCustomTable("db_popupString");
		CommonUi._basicMsgBox = new BasicMsgBox();
		CommonUi._basicMsgBox.Init();
		return CommonUi._basicMsgBox;
	}

	// Protocol callers show their refusal with Activate(null, index): no format strings, no icon, the basic box.
	[Theory]
	[InlineData("already_request", 22, "Request already sent.")]
	[InlineData("already_friend", 23, "Already friends.")]
	[InlineData("not_enough_friend_slot", 24, "Your friend list is full.")]
	[InlineData("not_enough_opponent_friend_slot", 31, "Their friend list is full.")]
	public void RefusedFriendRequestShowsItsBasicPopup(string result, int index, string text)
	{
		BasicMsgBox box = Popup();

		// The reply carries only the result code, which is all ProcessOutput needs to pick the
		// popup.
		Protocol.FriendRequest.ProcessOutput(Reply("<res type=\"friend_request_output\"><result>" + result + "</result></res>"));

		Assert.True(box.IsActive());
		Assert.Equal(index, box._msgIndex);
		Assert.Equal(BasicMsgBox.Type.Basic, box.MsgBox);
		Transform t = box.GetBoxGo().transform;
		Assert.True(t.gameObject.activeInHierarchy);
		Assert.Equal(text, t.Find("Label_Msg").GetComponent<UILabel>().text);
		Assert.Equal("OK", t.Find("Bn_MsgBox_01/Label").GetComponent<UILabel>().text);
		Assert.False(t.Find("Bn_MsgBox_02").gameObject.activeSelf);
		Assert.False(t.Find("Icon").gameObject.activeSelf);
	}

	// AtiveHelp reads db_help with GetStr(table, key): the "text" column, whatever its position.
	[Fact]
	public void HelpPopupReadsTheTextColumnOfItsPage()
	{
		BasicMsgBox box = Popup();
		// text is the middle column here; the C# "\\n" writes a literal backslash and n into the
		// table.
		WriteTable("db_help", new[] { "page", "text", "title" }, new[] { "page" },
			new[] { "2", "Tap {a hero}\\nfor stats", "Heroes" });
		TableData.LoadCustomTable("db_help");

		// db_help's only row has page 2, so the text this page shows proves it reads that row.
		box.AtiveHelp(BasicMsgBox.Page.영웅정보);

		UILabel label = box.GetPageGo().transform.Find("Anchor/MsgBox_Help/Sprite_Help_Bg/TextScroll/scroll_view_item_parent/Label_Help").GetComponent<UILabel>();
		// The braced span gets its own colour tag, the text around it another, and the literal
		// backslash-n becomes a real newline.
		Assert.Equal("[dbe3e3]Tap [ff840d]a hero[dbe3e3]\nfor stats", label.text);
		Assert.True(box.IsActive());
	}
}

public class MapTests : CoreTestBase
{
	// Progress as the dev page's episode_setting request sets it on success.
	static void SetProgress(string lastClear, params string[] branches)
	{
		// MakeInput's document is dropped; only what it records while building, plus the success
		// reply handled next, sets the progress.
		Protocol.EpisodeSettingProtocol.MakeInput(lastClear, branches);
		Protocol.EpisodeSettingProtocol.ProcessOutput(Reply("<res type=\"episode_setting_output\"><result>success</result></res>"));
	}

	// Clearing a map in the dungeon (DgMapClearUi, "bn_ok"): the branch chosen in the story, the new
	// last cleared map, the node Episode opens next, and the map_clear request.
	[Theory]
	[InlineData("1020", "1010", null, -1, 1030, 0, null)]	// next chapter
	[InlineData("1070", "1060", null, -1, 2010, 2010, null)]	// last chapter: next episode
	[InlineData("2070", "2060", null, 1, 2210, 0, "2210")]	// last shared chapter: the second route
	[InlineData("4131", "4121", "4111", -1, 1012, 1012, null)]	// last episode's route end: episode 1, hard
	public void ClearingAMapOpensTheNextOne(string mapId, string lastClear, string branch, int choice, int openNode, int openEpsd, string choiceMapId)
	{
		// A missing branch is passed as "0".
		SetProgress(lastClear, branch ?? "0");
		Pj1._dungeon = new Dungeon { _mapId = mapId };
		GameData._dungeonData._epId = (uint)MapUtil.GetEpId_fromMapId(mapId);
		GameData._dungeonData._chId = (uint)MapUtil.GetChId_fromMapId(mapId);
		GameData._dungeonData._level = MapUtil.GetLevel_fromMapId(mapId);
		// -1 means no story choice; in the third row, choice 1 picks the second route and yields
		// choice_map_id "2210".
		MapUtil._story_Choices_Index = choice;

		ClickOk();

		Assert.Equal(mapId, MapUtil.lastClearMapId);
		Assert.Equal(openNode, Episode.OpenNode);
		Assert.Equal(openEpsd, Episode.OpenEpsd);
		XmlElement clear = Pj1._inputProtocol.DocumentElement["map_clear"];
		Assert.Equal("1", clear.GetAttribute("unlock"));
		Assert.Equal(choiceMapId ?? "", clear.GetAttribute("choice_map_id"));
		// Episode shows the cleared map cleared, the opened one open and not cleared, the one after it locked.
		string open = openNode.ToString();
		int ep = MapUtil.GetEpId_fromMapId(open), ch = MapUtil.GetChId_fromMapId(open), lv = MapUtil.GetLevel_fromMapId(open);
		Assert.True(MapUtil.CheckClear(mapId));
		Assert.False(MapUtil.CheckClear((uint)ep, ch, lv));
		Assert.False(MapUtil.CheckLock(ep, ch, lv));
		// This is the map after the opened one in the episode's list, checked as locked at the
		// same level.
		int after = MapUtil.GetMapList((uint)ep)[MapUtil.GetMapIndex(open) + 1] % 100;
		Assert.True(MapUtil.CheckLock(ep, after, lv));
	}

	[Fact]
	public void ReplayingAClearedMapKeepsProgress()
	{
		// Last clear 1050 is past 1021, so the replay must leave it, Episode and the request body
		// untouched.
		SetProgress("1050");
		Pj1._dungeon = new Dungeon { _mapId = "1021" };
		GameData._dungeonData._epId = 1;
		GameData._dungeonData._chId = 2;
		GameData._dungeonData._level = 1;

		ClickOk();

		Assert.Equal("1050", MapUtil.lastClearMapId);
		Assert.Equal(0, Episode.OpenNode);
		// The request name is still map_clear, as ClickOk asserts, but the body has no map_clear
		// element.
		Assert.Null(Pj1._inputProtocol.DocumentElement["map_clear"]);
	}

	static void ClickOk()
	{
		var ui = new DgMapClearUi();
		typeof(DgMapClearUi).GetField("_isActive", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, true);	// as Activate leaves it
		// The button is identified only by the name of the GameObject passed in.
		ui.OnClick(new GameObject("bn_ok"));
		Assert.Equal("map_clear", Pj1._phpName);
	}

	// The limited sale opens once map 2-7 is cleared (LimitedSaleData.IsAvailable: CheckClear(2,7,1)).
	[Theory]
	[InlineData("0", null, false)]
	[InlineData("1071", null, false)]
	[InlineData("2061", null, false)]
	[InlineData("2070", null, true)]	// the story run counts as the normal level
	[InlineData("2111", "2111", true)]	// a route chapter comes after the shared ones
	[InlineData("3011", null, true)]
	[InlineData("1012", null, true)]	// hard comes after every normal map
	public void LimitedSaleOpensAfterMap2_7(string lastClear, string branch, bool open)
	{
		SetProgress(lastClear, branch ?? "0");
		// The window runs from a minute ago to an hour from now, so IsAvailable depends only on
		// progress.
		long now = Util.GetUnixTimestampUtcNow(true);
		GameData._limitedSaleData.SetData(Reply(string.Format("<limited_sale start_date=\"{0}\" end_date=\"{1}\" cur_purchase_count=\"0\"/>", now - 60, now + 3600)).DocumentElement);

		Assert.Equal(open, GameData._limitedSaleData.IsAvailable());
	}

	// The title's version check (DivergenceVersionModule) reads version.gvs: the same version goes on
	// to the live service, an older client is told to update, a newer one is let through.
	[Theory]
	[InlineData("1.0.28", "same")]
	[InlineData("1.0.29", "older")]
	[InlineData("1.0.100", "older")]
	[InlineData("1.1", "older")]
	[InlineData("1.0.3", "newer")]
	[InlineData("0.9.99", "newer")]
	public void VersionCheckComparesTheClientWithVersionGvs(string served, string client)
	{
		Directory.CreateDirectory(Dir);
		// This is a one-entry version.gvs for device type AD and kind service, written into the
		// test folder.
		File.WriteAllText(Path.Combine(Dir, "version.gvs"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><version><type devicetype=\"AD\" kind=\"service\" version=\"" + served + "\"/></version>");
		// The CDN address becomes the folder's file URI, so the module fetches version.gvs from
		// disk.
		ServerIP._cdnAddress = new Uri(Dir).AbsoluteUri;
		ServerIP._cdnSubAddress = string.Empty;
		Pj1._server = Pj1.Server.Dev;
		// ResourcesRoot now points at the temp folder, so the title box's prefab is copied in from
		// the real root.
		Directory.CreateDirectory(Path.Combine(Engine.ResourcesRoot, "Lobby"));	// the box's prefab, with its buttons
		File.Copy(Path.Combine(_resourcesRoot, "Lobby", "Ui_TitleMsgBox_Basic.prefab"), Path.Combine(Engine.ResourcesRoot, "Lobby", "Ui_TitleMsgBox_Basic.prefab"));
		GameObject intro = new GameObject("Intro");
		GameObject uiRoot = new GameObject("UI Root (2D)");
		uiRoot.transform.parent = intro.transform;
		new GameObject("Pages").transform.parent = uiRoot.transform;
		GameObject holder = new GameObject("titleMain");
		// As with GameMgr, the holder is inactive when titleMain is added, so titleMain does not
		// start.
		holder.SetActive(false);
		Pj1._titleMain = holder.AddComponent<titleMain>();
		Pj1._titleMain._titlePopup = intro.AddComponent<TitlePopup>();
		var module = intro.AddComponent<DivergenceVersionModule>();

		module.StartDivergenceVersion();
		// The loop allows at most 400 frames with 5 ms sleeps, and stops early once the module
		// ends or the update popup sets its feedback function.
		for (int i = 0; i < 400 && !module.IsEnd() && Pj1._titleMain._titlePopup._feedBackFunc == null; i++)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}

		Assert.Empty(Engine.Errors);
		// Same ends and switches to Live with "/service", newer ends and stays on Dev, and older
		// does not end but leaves a feedback function set.
		Assert.Equal(client != "older", module.IsEnd());
		Assert.Equal(client == "older", Pj1._titleMain._titlePopup._feedBackFunc != null);
		Assert.Equal(client == "same" ? Pj1.Server.Live : Pj1.Server.Dev, Pj1._server);
		Assert.Equal(client == "same" ? "/service" : "", ServerIP._cdnSubAddress);
	}
}
