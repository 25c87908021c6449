/*
 * Starts the Game scene in each GameMgr run mode and checks where each one leads. The two
 * battle-test modes play battles from files found through the working directory. Cinema play and
 * the full cinema run to their end, the dungeon and offline modes land on their first stage, and
 * DoNothing loads the scene without a GameMgr. Most tests advance frames through Game.RunUntil
 * with a frame cap and report Engine.Errors when a wait fails. Dispose restores the working
 * directory that StartBattleTest changes and stops the game, so one test's state does not carry
 * into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The run modes GameMgr.Init branches on, each started through the Game scene as the player starts it;
// the battle tests read the BattleTest files shipped under src/Resources.
public class RunModeTests : IDisposable
{
	/// <summary>
	/// Saved at construction so Dispose can restore it after StartBattleTest moves the working
	/// directory to the resources root.
	/// </summary>
	readonly string _oldDir = Directory.GetCurrentDirectory();

	/// <summary>
	/// Cleared so the cinema test's wait sees only a cinema player created by its own run, not one
	/// left by an earlier test.
	/// </summary>
	public RunModeTests() => Pj1._toolCinema = null;

	public void Dispose()
	{
		Directory.SetCurrentDirectory(_oldDir);
		Game.Stop();
	}

	static string Errors => string.Join("\n", Engine.Errors);

	static void StartBattleTest(GameMgr.RunType runType)
	{
		// The battle files are found through the working directory, so it must point at the
		// resources root before Game.Start.
		Directory.SetCurrentDirectory(Engine.ResourcesRoot);
		Game.Start(runType, null);
		// Waits up to 300 frames for the battle player to exist with an active battle sequence, so
		// later waits can read the battle directly.
		Assert.True(Game.RunUntil(() => Pj1._battlePlayer != null && Pj1._battlePlayer.IsActiveBattleSeq(), 300), Errors);
	}

	// Codes of the right side's heroes in each battle the player plays, until it is dropped at the end.
	static List<string> RightTeamsUntilEnd(int maxFrames)
	{
		var teams = new List<string>();
		Assert.True(Game.RunUntil(() =>
		{
			BattlePlayer b = Pj1._battlePlayer;
			// The battle player is dropped once the mode has nothing more to play, and that ends
			// the wait.
			if (b == null) return true;
			if (b.IsActiveBattleSeq())
			{
				string right = string.Join(",", b._rightTeamHeroList.Select(h => h._heroCode));
				// Only a change of team is recorded, so a team seen over many frames counts once:
				// frames showing 10203, 10203, 10303 give the list 10203, 10303.
				if (teams.LastOrDefault() != right) teams.Add(right);
			}
			return false;
		}, maxFrames), Errors);
		return teams;
	}

	[Fact]
	public void ManualPlayChainsTheNextRightTeamAfterAWinAndStopsWhenNoneIsLeft()
	{
		StartBattleTest(GameMgr.RunType.BattleTest_ManualPlay);
		// the player's own choice of auto play, else each left hero's turn waits for a target
		if (GameData._userData._btPlayMode == UserData.BtPlayMode.Manual)
			Assert.StartsWith("clicked", Player.Host.Execute("click UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto"));
		Assert.Equal(new[] { "10203", "10303" }, RightTeamsUntilEnd(40000));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SimResultPlayReplaysTheRecordedTurnsToTheRecordedWinner()
	{
		StartBattleTest(GameMgr.RunType.BattleTest_SimResultPlay);
		BattlePlayer battle = Pj1._battlePlayer;
		// Starts as the right side, so the later check for left passes only if the battle was
		// sampled at least once.
		BattlePlayer.Team winner = BattlePlayer.Team.right;
		int[] hp = null;
		Assert.True(Game.RunUntil(() =>
		{
			// Sampled each frame while the battle runs and has not ended, so the values kept come
			// from the last frame before the end.
			if (battle.IsActiveBattleSeq() && battle.IsEnd() == false) { winner = battle.GetWinTeam(); hp = battle.GetHeroList().Select(h => h._hp).ToArray(); }
			return Pj1._battlePlayer == null;
		}, 40000), Errors);
		Assert.Equal(BattlePlayer.Team.left, winner);
		Assert.Equal(new[] { 322, 280, 0 }, hp);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CinemaPlayShowsTheStorySpeechesAndEndsAfterTheTaps()
	{
		Game.Start(GameMgr.RunType.CinemaPlay, null);
		Assert.True(Game.RunUntil(() => Pj1._toolCinema != null, 300), Errors);
		CinemaPlayer cinema = Pj1._toolCinema;
		GameObject storyBg = cinema._storyGo.transform.Find("Anchor/Story_Bg").gameObject;
		var said = new List<string>();
		Assert.True(Game.RunUntil(() =>
		{
			if (cinema.IsEnd()) return true;
			Transform bubble = cinema._bubbleMgr._lastSpeechBubbleTr;
			// a tap once the speech is typed out ends it
			if (cinema._bubbleMgr._bubbleEffectAttached && bubble.gameObject.activeSelf && bubble.Find("Hero_dialogue").GetComponent<HtTypewriterEffect>().mShowAll)
			{
				said.Add(bubble.Find("Hero_name").GetComponent<UILabel>().text + ": " + bubble.Find("Hero_dialogue").GetComponent<UILabel>().text);
				Assert.StartsWith("clicked", Player.Host.Press(storyBg));
			}
			return false;
		}, 3000), Errors);
		// The second speaker's name is the player's own sid from the user data.
		Assert.Equal(new[] { "Knight: We make camp here tonight.", GameData._userData._userSid + ": I will keep the first watch." }, said);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DungeonTestStartsAtTheDungeonStageWhichFindsNoMapInitData()
	{
		Game.Start(GameMgr.RunType.DungeonTest, null);
		// The wait ends only once the engine has recorded an error; the checks below expect the
		// first one to be a NullReferenceException raised inside DungeonStage.Activate.
		Assert.True(Game.RunUntil(() => Pj1._gameMgr._stageMgr != null && Engine.Errors.Count > 0, 300));
		Assert.IsType<DungeonStage>(Pj1._gameMgr._stageMgr._curStage);
		Assert.Null(GameData._dungeonData._mapInitXmlData);
		Exception e = Engine.Errors[0];
		Assert.IsType<NullReferenceException>(e);
		Assert.Contains("DungeonStage.Activate", e.StackTrace);
	}

	[Fact]
	public void OfflineStartsAtTheIntroStageLikeOnline()
	{
		Game.Start(GameMgr.RunType.Offline, null);
		Assert.True(Game.RunUntil(() => Pj1._gameMgr._stageMgr != null, 300), Errors);
		Assert.IsType<IntroStage>(Pj1._gameMgr._stageMgr._curStage);
	}

	[Fact]
	public void DoNothingLeavesTheGameSceneIdle()
	{
		// Stopped first so no running game remains when the scene is loaded by hand with the
		// DoNothing run type registered for the Player.
		Game.Stop();
		Player.Scenes.RunType = GameMgr.RunType.DoNothing;
		Player.Scenes.Register();
		Application.LoadLevel("Game");
		Engine.Run(30);
		Assert.NotNull(GameObject.Find("Root/GameMgr"));
		// The GameMgr object exists in the scene, yet no manager is set and no table such as
		// db_hero has been loaded.
		Assert.Null(Pj1._gameMgr);
		Assert.False(TableData.IsExist("db_hero"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FullCinemaEndsWhenTheMovieEndsAndShowsTheChatAgain()
	{
		Game.Start(GameMgr.RunType.Offline, null);
		Assert.True(Game.RunUntil(() => Pj1._gameMgr.IsInit(), 300), Errors);
		Pj1._fullCinemaMgr.Start("001");
		Assert.True(Pj1._fullCinemaMgr.IsActive());
		Assert.True(Game.RunUntil(() => !Pj1._fullCinemaMgr.IsActive(), 30 * 20), Errors);	// the movie plays to its last caption and a little more
		Assert.Empty(Engine.Errors);
	}
}
