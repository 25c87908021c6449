using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Issue 7: TutorialEventPlayer.Play turns a scene's db_tutorial rows into TutorialCmd objects; TutorialMgr.Update (each GameMgr frame) runs them one at a time.
public class TutorialTests : IDisposable
{
	readonly GameClient _client = new GameClient();
	readonly TutorialEventPlayer _player;

	public TutorialTests()
	{
		TutorialGlobalData.Clear();
		Util._assertList.Clear();
		Pj1._tutorialMgr = new TutorialMgr();
		_player = Pj1._tutorialMgr.GetTutorialEventPlayer();
	}

	public void Dispose()
	{
		TutorialGlobalData.Clear();
		_client.Dispose();
	}

	// A scene of the test's own in the db_tutorial table the player loaded: each row is a cmd and its param1, param2, ...
	void AddScene(int scene, params string[][] rows)
	{
		var table = (TableOverLabKey)typeof(TutorialEventPlayer).GetField("_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_player);
		foreach (string[] r in rows)
			table._rows.Add(scene.ToString(), table._colNames.Select(c => c == "scene" ? scene.ToString() : c == "cmd" ? r[0]
				: c.StartsWith("param") && int.Parse(c.Substring(5)) < r.Length ? r[int.Parse(c.Substring(5))] : string.Empty).ToList());
	}

	// A button on a page, as the tutorial's keys name them (battle_auto is Bn_BtPlay_Auto)
	static GameObject Button(string name)
	{
		var go = new GameObject(name);
		go.transform.parent = Util.GetUIMainBuffer().transform;
		return go;
	}

	TutorialCmd Current => _player.GetCurCmdList().Cast<TutorialCmd>().SingleOrDefault();

	[Fact]
	public void ASceneRunsItsRowsInOrderDropsAnUnknownCmdAndStartsTheSceneItNamesOnItsStage()
	{
		AddScene(9001, new[] { "tutorial_client_step_save", "8" }, new[] { "tutorial_no_such_cmd" }, new[] { "tutorial_change_event_scene", "9002", "Intro" });
		AddScene(9002, new[] { "tutorial_button_complusion", "chapter_access" });
		Pj1._tutorialMgr.TutorialEventPlay(9001);

		Assert.Equal(8, OptionConfig.GetTutorialStep());
		Assert.Contains(Util._assertList, a => a.StartsWith("cmd Error : tutorial_no_such_cmd"));
		Assert.True(_player.IsEnd());
		Assert.Equal(9002, TutorialGlobalData._autoChangeEventScene);
		// the current stage is Intro, so the next frames start scene 9002
		Assert.True(Game.RunUntil(() => Current != null, 10), string.Join("\n", Engine.Errors));
		Assert.Equal("chapter_access", (Current as TutorialCmdButtonComplusion)?.GetParam(1));
		Assert.Equal(-1, TutorialGlobalData._autoChangeEventScene);
	}

	[Fact]
	public void AButtonStepEndsOnlyWhenItsOwnButtonIsClicked()
	{
		var button = Button("Bn_BtPlay_Auto");
		AddScene(9003, new[] { "tutorial_button_complusion", "battle_auto" });
		Pj1._tutorialMgr.TutorialEventPlay(9003);
		Assert.False(Pj1._tutorialMgr.GetTutorialUi().IsActiveExitPopup());	// (UI_Tutorial_Popup.prefab) while it is open the tutorial ignores every click

		Pj1._gameMgr.OnClick(Button("Bn_Other"));
		Engine.Run(2);
		Assert.IsType<TutorialCmdButtonComplusion>(Current);
		Pj1._gameMgr.OnClick(button);
		Engine.Run(2);
		Assert.True(_player.IsEnd());
		Assert.Empty(Engine.Errors);
	}
}
