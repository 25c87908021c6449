using static GameClient;
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// The expedition's pages, UnitEditFrame and Protocol classes against the server stand-in.
public class ExpeditionTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	readonly GameServer.Account _acc;

	public ExpeditionTests()
	{
		_acc = NewAccount("exp1");
		_acc.Level = 25;
		_acc.Heroes.ForEach(h => h.Level = 40);
		_game.ToCamp(_acc);
	}

	public void Dispose() => _game.Dispose();

	static string Errors => string.Join("\n", Engine.Errors);
	static bool RunUntil(Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++) { Engine.Frame(); System.Threading.Thread.Sleep(1); }
		return done();
	}

	// A press on the object at the path, as the Player gives it.
	static void Press(string path) { string r = Player.Host.Execute("click " + path); Assert.True(r.StartsWith("clicked"), r + "\n" + Errors); Settle(); }

	static GameObject FindUnder(Transform t, Func<GameObject, bool> match)
	{
		if (match(t.gameObject)) return t.gameObject;
		for (int i = 0; i < t.childCount; i++)
			if (FindUnder(t.GetChild(i), match) is GameObject g) return g;
		return null;
	}

	// Episode's ep6 node with level 1 opens the party page; Bn_Auto fills the party, Bn_Expedition starts the run.
	void StartExpedition()
	{
		Press("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_World");
		Assert.True(RunUntil(() => Stage._curPage is Episode && Stage._curPage._isInit, 300), Errors);
		Press("UI_Episode(Clone)/Anchor/EpList/Ep_6/Bn_Ep");
		Press("UI_Episode(Clone)/Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_6/NodeMap/Bn_Ch_1/Bn_Ch_1");
		Press("UI_Episode(Clone)/Anchor/ChInfoPopup/Bn_EnterChapter");
		Assert.True(RunUntil(() => Stage._curPage is ExpeditionPage && Stage._curPage.IsActive(), 300), Errors);
		Settle();
		Press("UI_Expedition(Clone)/Anchor/Bn_Auto");
		Press("UI_Expedition(Clone)/Anchor/Bn_Expedition");
		Assert.True(RunUntil(() => Stage._curPage is ExpeditionWorldMap && Stage._curPage.IsActive(), 300), CommonUi._basicMsgBox._msgIndex + Errors);
		Settle();
	}

	// The deploy page: each navi hero picked, then put on an empty formation cell.
	static void DeployOnPage(int count)
	{
		var page = GameObject.Find("UI_Hero_Deploy_Expedition(Clone)").transform;
		for (int i = 0; i < count; i++)
		{
			var team = GameData._expeditionData.GetCurTeam()._dpHeroList;	// a hero not placed yet, whatever the list's order
			var item = FindUnder(page.Find("Anchor/HeroNavi_Expedition"), g => g.name.StartsWith("HtScrollList") && g.name.Contains("Item_") && g.activeInHierarchy
				&& !team.Any(h => g.name.EndsWith("_" + h._id) || g.name.EndsWith("_" + h._code)));
			Assert.NotNull(item);
			GameClient.Click(item);
			GameClient.Click(page.Find(string.Format("Anchor/EditView/Hero_{0}_1/Sprite_Slot", i)).gameObject);
			Assert.True(GameData._expeditionData.GetCurTeam()._dpHeroList.Count == i + 1, item.name + " " + item.transform.parent?.name + Errors);
		}
	}

	[Fact]
	public void AnExpeditionStartsFromThePartyPageAndItsFirstStageIsWonOnTheWorldMap()
	{
		int reports = Bugsnag.Reports.Count;
		StartExpedition();
		var run = _acc.Expedition;
		Assert.Equal(3, run.Members.Count);
		Assert.Equal(GameServer.Handlers.ExpStages, GameData._expeditionData.GetStageCount());
		Assert.True(GameData._expeditionData.IsPlaying);

		const string map = "UI_Expedition_WorldMap(Clone)/Anchor/";
		const string deploy = "UI_Hero_Deploy_Expedition(Clone)/Anchor/";
		Press(map + "Bn_BattleStart");
		DeployOnPage(3);
		Press(deploy + "Bn_enemyInfo");
		Press(deploy + "Bn_Leader_Change");
		int silver = _acc.Silver;
		Press(deploy + "Bn_Fight");
		Assert.True(RunUntil(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq() && GameObject.Find("UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto") != null, 300), Errors);
		if (GameData._userData._btPlayMode == UserData.BtPlayMode.Manual)
			Press("UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto");
		Assert.True(RunUntil(() => GameData._expeditionData.LastClearStage == 1, 40000), Errors);
		Assert.Equal(1, run.LastClear);
		Assert.Equal(silver + 300, _acc.Silver);
		// the hero results, then the stage's prize; its OK brings the world map back
		Assert.True(RunUntil(() => GameObject.Find("UI_Result_Hero(Clone)/Anchor/Popup_ResultWin/Result_Win") != null, 3000), Errors);
		Press("UI_Result_Hero(Clone)/Anchor/Popup_ResultWin/Bn_CloseResultWinPopup");
		Assert.True(RunUntil(() => GameObject.Find("UI_Common_PrizeResult(Clone)") != null, 3000), Errors);
		Press("UI_Common_PrizeResult(Clone)/Anchor/Popup_Result/Bn_CommonPrizeResultOk");
		Assert.True(RunUntil(() => Stage._curPage is ExpeditionWorldMap && Stage._curPage.IsActive(), 3000), Errors);
		Assert.Equal(silver + 300, GameData._userData._silver);
		Assert.All(run.Members, m => Assert.Equal(m.Hp, GameData._expeditionData.GetMemberFromId((uint)m.Id)._hp));
		Assert.True(run.Members.All(m => m.Hp > 0));
		// the marker leaves the start and appears on the won stage (its animations' DisAppearEnd and AppearEnd), which shows its prize taken;
		// the map takes presses again and the next stage starts
		Assert.True(RunUntil(() => GameObject.Find(map + "Scroll_Map/scroll_view_item_parent/Stage_001/NodeMap/Node_1/Node(Clone)/Item/001") != null, 300), Errors);
		Assert.True(RunUntil(() => CommonUi._topUiOfCampPage.OnClickEvent, 300), Errors);
		Press(map + "Bn_BattleStart");
		Assert.True(GameObject.Find(deploy + "Bn_Fight") != null, Errors);
		Assert.True(reports == Bugsnag.Reports.Count, string.Join("\n", Bugsnag.Reports.Skip(reports)));
	}

	static string Answer(string php, XmlDocument input) => System.Xml.Linq.XElement.Parse(GameServer.Server.Answer(php, input.OuterXml).Substring(38)).Element("result").Value;

	// The run as the party page's requests begin it: info (the season's id), then start with the account's heroes.
	void StartByProtocol(int level)
	{
		_game.Send("expedition_info", Protocol.ExpeditionInfo.MakeInput());
		GameData._expeditionData.Level = level;
		_acc.Heroes.ForEach(h => GameData._expeditionData.AddMember(GameData._heroData.GetHeroData((uint)h.Id)));
		_game.Send("expedition_start", Protocol.ExpeditionStart.MakeInput());
	}

	static XmlDocument Doc(string xml) { var d = new XmlDocument(); d.LoadXml(xml); return d; }

	// The deployed team against the next stage, ended with the core's result document (a give-up sends none).
	void Fight(int stage, string winner)
	{
		var team = GameData._expeditionData.GetCurTeam();
		_game.Send("expedition_battle_start", Protocol.ExpeditionBattleStart.MakeInput(stage, team));
		Protocol.ExpeditionBattleEnd.StageId = stage;
		var result = winner == null ? null : Doc("<battle><fin_stat><winner team=\"" + winner + "\"/>" + string.Concat(team._dpHeroList.Select(h =>
			"<team side=\"left\"><hero hero_id=\"" + h._id + "\" hp=\"50\" hp_max=\"100\"/></team>")) + "</fin_stat></battle>");
		_game.Send("expedition_battle_end", Protocol.ExpeditionBattleEnd.MakeInput(Doc("<battle_init/>"), Doc("<user_selectable_rt/>"), result, winner == null));
	}

	void Deploy(params int[] indices)
	{
		for (int i = 0; i < indices.Length; i++)
			GameData._expeditionData.DraftPick(GameData._expeditionData.GetMember(indices[i]), new BtPos(i, 1));
		GameData._expeditionData.GetCurTeam()._leaderHeroId = GameData._expeditionData.GetMember(indices[0])._id;
	}

	[Fact]
	public void EachDifficultyNeedsItsUserLevel()
	{
		_acc.Level = 34;
		StartByProtocol(2);
		Assert.Null(_acc.Expedition);
		Assert.False(_game.Raised(Pj1.GameEvent.ExpeditionStartOutput));
		_acc.Level = 35;
		_game.Send("expedition_start", Protocol.ExpeditionStart.MakeInput());
		Assert.Equal(2, _acc.Expedition.Level);
		Assert.Equal(15, GameData._expeditionData.MembersMax);
	}

	// A give-up fells the deployed heroes for the rest of the run: they cannot fight again; the others can. Ending the run
	// closes the expedition until the next refresh.
	[Fact]
	public void AFallenHeroStaysDownAndAnEndedRunWaitsForTheRefresh()
	{
		StartByProtocol(1);
		Deploy(0);
		Fight(1, null);
		var run = _acc.Expedition;
		Assert.Equal(new[] { 0, -1, -1 }, run.Members.Select(m => m.Hp));
		Assert.Equal(0, run.LastClear);
		Assert.Equal("invalid", Answer("expedition_battle_start", Protocol.ExpeditionBattleStart.MakeInput(1, GameData._expeditionData.GetCurTeam())));
		GameData._expeditionData.SetCurTeam(new TeamData.Team());
		Deploy(1, 2);
		Assert.Equal("invalid", Answer("expedition_battle_start", Protocol.ExpeditionBattleStart.MakeInput(2, GameData._expeditionData.GetCurTeam())));
		Assert.Equal("success", Answer("expedition_battle_start", Protocol.ExpeditionBattleStart.MakeInput(1, GameData._expeditionData.GetCurTeam())));

		_game.Send("expedition_end", Protocol.ExpeditionEnd.MakeInput());
		_game.Send("expedition_info", Protocol.ExpeditionInfo.MakeInput());
		Assert.False(GameData._expeditionData.IsPlaying);
		Assert.False(GameData._expeditionData.CanPlay());
		StartByProtocol(1);
		Assert.True(run.Finished);
		Assert.Single(_game.Events, e => e.Event == Pj1.GameEvent.ExpeditionStartOutput);
	}

	// The dungeon's chest of a cleared stage brings the totals (the prize came with the win); an uncleared stage's is refused.
	[Fact]
	public void AChestOfAClearedStageBringsTheTotalsAndNoSecondPrize()
	{
		StartByProtocol(1);
		Assert.Equal("invalid", Answer("expedition_prize_acquire", Protocol.ExpeditionPrizeAcquire.MakeInput(1)));
		Deploy(0, 1);
		int silver = _acc.Silver;
		Fight(1, "left");
		Assert.Equal(1, _acc.Expedition.LastClear);
		Assert.Equal(silver + 300, _acc.Silver);
		GameData._userData._silver = 0;
		_game.Send("expedition_prize_acquire", Protocol.ExpeditionPrizeAcquire.MakeInput(1));
		Assert.True(_game.Raised(Pj1.GameEvent.ExpeditionPrizeAcquireOutput));
		Assert.Equal(silver + 300, GameData._userData._silver);
		Assert.Equal(new[] { 50, 50, -1 }, _acc.Expedition.Members.Select(m => m.Hp));
		Assert.Equal("invalid", Answer("expedition_prize_acquire", Protocol.ExpeditionPrizeAcquire.MakeInput(2)));
	}
}
