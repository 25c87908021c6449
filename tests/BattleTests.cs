using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// A battle as the game's battle-test run type plays it: GameMgr reads BattleTest/ManualPlay.xml, BattlePlayer
// starts the native core's battle, BtTurnState plays its turns (the player confirming the offered action on the action page), and the battle result names the winner.
public class BattleTests : IDisposable
{
	readonly string _dir = Path.Combine(Path.GetTempPath(), "battle-test-" + Guid.NewGuid().ToString("N"));
	readonly string _oldDir = Directory.GetCurrentDirectory();

	public BattleTests()
	{
		Directory.CreateDirectory(Path.Combine(_dir, "BattleTest"));
		Directory.SetCurrentDirectory(_dir);
	}

	public void Dispose()
	{
		Directory.SetCurrentDirectory(_oldDir);
		Game.Stop();
		Directory.Delete(_dir, true);
	}

	// Heroes of the test's own: left level 3 (str 10, spd 8, vit 5, a weapon of attack 7), right level 2 (str 5, spd 3, vit 2).
	static void AddTestRows()
	{
		Game.AddRow("db_hero", "90103", ("code", "90103"), ("person_code", "901"), ("class", "1"), ("arm_type", "1"), ("sex", "m"), ("str", "10"), ("spd", "8"), ("spr", "0"), ("int", "0"), ("vit", "5"), ("u_skill", "0"), ("m_skill", "0"), ("l_skill", "0"));
		Game.AddRow("db_hero", "90203", ("code", "90203"), ("person_code", "902"), ("class", "2"), ("arm_type", "5"), ("sex", "f"), ("str", "5"), ("spd", "3"), ("spr", "0"), ("int", "0"), ("vit", "2"), ("u_skill", "0"), ("m_skill", "0"), ("l_skill", "0"));
		Game.AddRow("db_itemBase", "90011", ("code", "90011"), ("type", "1"), ("mType", "1"), ("sb1Type", "0"), ("sb2Type", "0"), ("sp1Type", "0"), ("sp2Type", "0"));
		Game.AddRow("db_itemUpgrade", "90011_1", ("code", "90011"), ("level", "1"), ("main", "7"), ("sb1", "0"), ("sb2", "0"), ("sp1", "0"), ("sp2", "0"));
	}

	const string kBattleStart =
		"<res><node_battle_start><init_stat>" +
		"<team side=\"left\"><hero hero_id=\"11\" hero_code=\"90103\" level=\"3\" x=\"2\" y=\"1\" skin_code=\"0\"><items><item item_code=\"90011\" level=\"1\"/></items></hero></team>" +
		"<team side=\"right\"><hero hero_id=\"21\" hero_code=\"90203\" level=\"2\" x=\"4\" y=\"1\" skin_code=\"0\"><items/></hero></team>" +
		"</init_stat></node_battle_start></res>";

	[Fact]
	public void ManualPlayBattleRunsItsStatesAndEndsWithTheCoresWinnerAndHp()
	{
		// the battle page's turn-order probe (Hero_0, Hero_1, ...) ends only on its closed prefab node: without it the frame never returns
		Assert.True(File.Exists(Path.Combine(Engine.ResourcesRoot, "UiPage", "UI_Battle.prefab")));
		File.WriteAllText(Path.Combine(_dir, "BattleTest", "ManualPlay.xml"), kBattleStart);
		Game.Start(GameMgr.RunType.BattleTest_ManualPlay, AddTestRows);
		Assert.True(Game.RunUntil(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq(), 300), string.Join("\n", Engine.Errors));
		BattlePlayer battle = Pj1._battlePlayer;
		Assert.Equal(BtBaseState.Type.Prepare, battle._curState.GetStateType());
		Assert.Equal(new[] { 210, 160 }, battle.GetHeroList().Select(h => h._maxHp));

		var states = new List<string>();
		int[] hpAfterTurns = null;
		int turns = 0;
		XmlNode winner = null;
		battle.RegisterBattlePlayerStateChangeHandler((from, to) =>
		{
			states.Add(from + ">" + to);
			if (from != BtBaseState.Type.Turn) return;
			hpAfterTurns = battle.GetHeroList().Select(h => h._hp).ToArray();
			winner = battle._manualBattleResultDoc.SelectSingleNode("battle/fin_stat/winner");
		});
		Game.RunUntil(() => battle._curState?.GetStateType() == BtBaseState.Type.Turn, 600);
		(battle.GetBattlePlayerStateObj(BtBaseState.Type.Turn) as BtTurnState).RegisterTurnEndHandler(count => turns = count + 1);

		// Each time the left hero's action choice opens, the player confirms the offered action.
		// GameMgr ends a test battle when it reaches Finale; with no next battle the player is dropped.
		var clicks = new List<string>();
		Assert.True(Game.RunUntil(() =>
		{
			if (battle._btActionSelectPage.IsActive()) clicks.Add(Player.Host.Execute("click UI_Battle(Clone)/Anchor/ActionSelect/Bn_DoAction"));
			return Pj1._battlePlayer == null;
		}, 5000), string.Join(" ", states) + " turns " + turns + "\n" + string.Join("\n", clicks.Concat(Engine.Errors.Select(e => e.ToString()))));
		Assert.Equal(new[] { "Prepare>LeaderSkill", "LeaderSkill>Turn", "Turn>Finale" }, states);
		Assert.Equal(9, turns);
		Assert.Equal(5, clicks.Count(c => c.StartsWith("clicked")));	// each of the left hero's turns waited for the player's choice
		// left atk 46 (with the weapon) against def 11 hits for 35: five hits, nine turns; right atk 26 against def 16 hits four times for 10
		Assert.Equal(new[] { 170, 0 }, hpAfterTurns);
		Assert.Equal("left", winner.Attributes["team"].Value);
		Assert.Empty(Engine.Errors);
	}
}

// Starts the game's "Game" scene with a run type, as the player does, and runs its frames.
static class Game
{
	public static void Start(GameMgr.RunType runType, Action onTablesLoaded)
	{
		Stop();
		Player.Scenes.RunType = runType;
		Player.Scenes.Register();
		Application.LoadLevel("Game");
		// the tables load early in GameMgr.Init, long before a battle or a tutorial starts
		Assert.True(RunUntil(() => TableData.IsExist("db_itemUpgrade"), 300), string.Join("\n", Engine.Errors));
		onTablesLoaded?.Invoke();
	}

	// What a new process starts with: an empty scene, a fresh persistent data folder, and the game's statics that a run
	// fills (scene objects, tables, queued requests, login and friend state) as a new process has them.
	public static void Stop()
	{
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "battle-test-data-" + Guid.NewGuid().ToString("N"));
		(Pj1._gameMgr, Pj1._battlePlayer, Pj1._tutorialMgr, Pj1._titleMain, Pj1._dungeon, Pj1._mapGo, Pj1._toolCinema, Pj1._chatMgr, Pj1._battleUiMgr) = (null, null, null, null, null, null, null, null, null);
		(Pj1._phpName, Pj1._inputProtocol, Pj1._loadingWindow, Pj1._htHiveData, Pj1._fullCinemaMgr) = (string.Empty, null, new LoadingWindow(), new HtHiveData(), new FullCinemaMgr());
		(Pj1._soundMgr, Pj1._fxMgr, Pj1._btTriggerMgr, Pj1._battleFxMgr, Pj1._dailyQuestMgr, Pj1._optionPopupPage, Pj1._backBtnMgr) =
			(new SoundMgr(), new FxMgr(), new BtTriggerMgr(), new BattleFxMgr(), new DailyQuestMgr(), new OptionPopupPage(), new BackButtonMgr());
		(Pj1._eventIconPage, Pj1._popupGechild, Pj1._notificationPage, Pj1._popupPrizeAcquire, Pj1._tutorialTipViewUi) =
			(new EventIconPage(), new PopupGechild(), new NotificationPage(), new PopupMessagePrizeAcquire(), new TutorialTipViewUi());
		Pj1._updateProtocolDic.Clear();
		Pj1._layerIdxToUnityLayerNoDict.Clear();
		Pj1._unityLayerNoToLayerIdxDict.Clear();
		TableData._tables.Clear();
		foreach (Type t in new[] { typeof(CommonUi), typeof(OptionConfig), typeof(Friend), typeof(UiUtil), typeof(HtHiveMgr), typeof(Protocol.MemberLogin), typeof(Protocol.MemberSignUp), typeof(HtPID), typeof(FriendsInvite), typeof(TutorialGlobalData) })
			t.TypeInitializer.Invoke(null, null);
		Util._uiPageBuffer = Util._root = null;
		Util._applicationQuit = false;
		FB.Logout();
		FriendsInvite.ClearData();
		GameData.ClearData();
	}

	public static bool RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done()) return true;
			Engine.Frame();
		}
		return done();
	}

	// A row of the test's own in a loaded table (columns the table lacks are added empty to the other rows).
	public static void AddRow(string table, string key, params (string col, string value)[] cells)
	{
		Table t = TableData._tables[table];
		foreach (var c in cells)
			if (!t._colNames.Contains(c.col))
			{
				t._colNames.Add(c.col);
				foreach (List<string> row in t._rows.Values) row.Add(string.Empty);
			}
		t._rows[key] = t._colNames.Select(n => cells.FirstOrDefault(c => c.col == n).value ?? string.Empty).ToList();
	}
}
