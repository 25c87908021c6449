using System;
using System.Linq;
using UnityEngine;
using Xunit;

// A new account's first chapter as the login chain starts it (TutorialMgr.TutorialCampInitProcess): the opening movie,
// chapter 1-1's story and tutorial guidance, the dungeon's tip viewer; through the Player's press against the server
// stand-in.
public class TutorialTests : IDisposable
{
	readonly GameClient _game = new GameClient();

	public void Dispose()
	{
		TutorialGlobalData.Clear();
		_game.Dispose();
	}

	static string Errors => string.Join("\n", Engine.Errors.Distinct().TakeLast(3));

	// Frames (with time for the server's replies) until done.
	static bool WaitFor(Func<bool> done) => GameClient.Settle(done);

	static void Press(string path) { string r = Player.Host.Execute("click " + path); Assert.True(r.StartsWith("clicked"), r + "\n" + Errors); }

	// A tap on the object at the path while it shows (a tap a frame); true, so a wait can go on tapping.
	static bool Tap(string path)
	{
		if (GameObject.Find(path) != null) Player.Host.Execute("click " + path);
		return true;
	}

	// The story's line on show, in whichever of its bubbles the speaker's place gives.
	static string StoryLine() => GameObject.Find("UI_Story(Clone)/Anchor/SpeechBubble")?.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.name == "Hero_dialogue" && l.gameObject.activeInHierarchy)?.text;

	static string Label(string path) => GameObject.Find(path)?.GetComponent<UILabel>().text;

	const string Cinema = "UI_Cinema(Clone)/Anchor/Cinema/";
	const string Demo = "Event_FirstBattleDemo(Clone)/Root/UI Root (2D)/Pages/UI_Marker_Gargoyle_speech/Anchor/";

	// A new guest account logged in, its camp data loaded, and the tutorial's start as the login chain ends with it.
	void NewAccountsFirstChapter()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		Assert.True(WaitFor(() => Protocol.MemberLogin._success));
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.True(TutorialMgr.TutorialCampInitProcess());
		Assert.True(WaitFor(() => Pj1._fullCinemaMgr.IsActive()), Errors);
	}

	// ... then the movie and the demo skipped with their own buttons, on chapter 1-1's board.
	void ToTheBoard()
	{
		NewAccountsFirstChapter();
		Press(Cinema + "Bn_Skip");
		Assert.True(WaitFor(() => GameObject.Find(Demo + "Bn_StorySkip") != null), Errors);
		Press(Demo + "Bn_StorySkip");
		Assert.True(WaitFor(() => Pj1._dungeon is DungeonNormal && Pj1._dungeon._curState != null && !Pj1._loadingWindow.IsActive()), Errors);
	}

	// The opening movie shows its captions as it plays and holds while paused; at its end the first battle demo follows.
	[Fact]
	public void TheOpeningMovieShowsItsCaptionsAndHoldsWhilePausedThenTheFirstBattleDemoFollows()
	{
		NewAccountsFirstChapter();
		Assert.True(WaitFor(() => Label(Cinema + "Caption") == "Long ago, the gates fell."), Errors);
		Press(Cinema + "Bn_Pause");
		Player.Host.Execute("frames 200");
		Assert.Equal("Long ago, the gates fell.", Label(Cinema + "Caption"));
		Press(Cinema + "Bn_Play");
		Assert.True(WaitFor(() => Label(Cinema + "Caption") == "Beasts of fire poured into the land."), Errors);
		Assert.True(WaitFor(() => !Pj1._fullCinemaMgr.IsActive()), Errors);
		Assert.Null(GameObject.Find("UI_Cinema(Clone)"));
		Assert.True(WaitFor(() => GameObject.Find("Event_FirstBattleDemo(Clone)") != null), Errors);
	}

	// Chapter 1-1 opens with its story scene (db_story_trigger at the start node); the scene arms the first battle's tutorial,
	// which pauses the battle, speaks, and waits for the auto button alone.
	[Fact]
	public void ChapterOneOnesStoryAndItsFirstBattlesTutorialGuideTheNewPlayer()
	{
		ToTheBoard();
		Assert.True(WaitFor(() => StoryLine() == "We make camp here tonight."), Errors);
		// each tap shows a line whole, then moves to the next, to the scene's end
		bool second = false;
		Assert.True(WaitFor(() =>
		{
			second |= StoryLine() == "I will keep the first watch.";
			if (!string.IsNullOrEmpty(StoryLine())) Tap("UI_Story(Clone)/Anchor/Story_Bg");	// a line on show
			return Pj1._dungeon._cinemaPlayer.IsEnd() && Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting && Pj1._dungeon._dungeonUi._dgDiceControlAction.IsDiceActive();
		}), Errors);
		Assert.True(second);
		Assert.Equal(1, TutorialGlobalData._dungeonBattleStartEventScene);
		Pj1._dungeon._diceNoList[0] = 1;	// the next roll, 1 % 6 + 1 = 2, lands on the first battle node
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		Press("UI_Dungeon(Clone)/Anchor/Bn_dice/Btn_diceImg");
		Assert.True(WaitFor(() => Label("UI_Tutorial(Clone)/Anchor/Speech/Dialogue/Hero_dialogue") == "Heroes fight on their own when Auto is on. Press Auto."), Errors);
		Assert.Equal(BattlePlayer.PlayOrder.Pause, Pj1._battlePlayer._playOrder);
		var tutorial = Pj1._tutorialMgr.GetTutorialEventPlayer();
		Assert.True(WaitFor(() => Tap("UI_Tutorial(Clone)/Anchor/Tutorial_Bg") && tutorial.GetCurCmdList().Cast<TutorialCmd>().FirstOrDefault() is TutorialCmdButtonComplusion), Errors);
		Press("UI_Tutorial(Clone)/Anchor/Tutorial_Bg");	// not the button it waits for
		Assert.False(tutorial.IsEnd());
		Press("UI_Battle(Clone)/Anchor/Battle/Bn_BtPlay_Auto");
		Assert.True(WaitFor(() => tutorial.IsEnd()), Errors);
		Assert.Equal(UserData.BtPlayMode.Auto, GameData._userData._btPlayMode);
		Assert.NotEqual(BattlePlayer.PlayOrder.Pause, Pj1._battlePlayer._playOrder);
	}

	// At the login after chapter 1-1's story run (map 1011) is cleared, the world map's guidance
	// speaks, then leads through chapter 1-2's node, its entry and its start, one button at a time.
	[Fact]
	public void AfterChapterOneOneTheWorldMapsGuidanceLeadsIntoChapterOneTwo()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		var account = GameServer.Accounts.Get(int.Parse(GameData._userData._userNid));
		account.Run = new GameServer.MapRun { MapId = "1011", Episode = 1, Chapter = 1, Level = 0 };	// the story run, won
		_game.Send("map_clear", Protocol.MapClear.MakeInput(string.Empty, false));
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
		Assert.True(TutorialMgr.TutorialCampInitProcess());
		Assert.True(WaitFor(() => Label("UI_Tutorial(Clone)/Anchor/Speech/Dialogue/Hero_dialogue") == "Chapter 1-2 is open. Let us go on."), Errors);
		var tutorial = Pj1._tutorialMgr.GetTutorialEventPlayer();
		Assert.True(WaitFor(() => Tap("UI_Tutorial(Clone)/Anchor/Tutorial_Bg") && tutorial.GetCurCmdList().Cast<TutorialCmd>().FirstOrDefault() is TutorialCmdButtonComplusion), Errors);
		Press("UI_Episode(Clone)/Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_1/NodeMap/Bn_Ch_2/Bn_Ch_2");
		Assert.True(WaitFor(() => GameObject.Find("UI_Episode(Clone)/Anchor/ChInfoPopup/Bn_EnterChapter") != null), Errors);
		Press("UI_Episode(Clone)/Anchor/ChInfoPopup/Bn_EnterChapter");
		Assert.True(WaitFor(() => GameObject.Find("UI_adventure_prepare(Clone)/Anchor/Frame/Bn_Start") != null), Errors);
		Press("UI_adventure_prepare(Clone)/Anchor/Frame/Bn_Start");
		Assert.True(WaitFor(() => tutorial.IsEnd() && account.Run?.Cleared == false), Errors);
		Assert.Equal("1021", account.Run.MapId);
	}

	// The dungeon's tip menu opens the card tip: its cards' names and texts, its steps shown one after another for their animation's
	// length, Bn_Up wrapping to the first; Bn_Close closes it.
	[Fact]
	public void TheCardTipShowsItsCardsStepsOnAndClosesBackToTheBoard()
	{
		ToTheBoard();
		Assert.True(WaitFor(() =>
		{
			if (GameObject.Find("UI_Story(Clone)/Anchor/Bn_StorySkip") != null) Player.Host.Execute("click UI_Story(Clone)/Anchor/Bn_StorySkip");
			return Pj1._dungeon._cinemaPlayer.IsEnd() && Pj1._dungeon._curState.GetStateType() == DgState.Type.DiceCastWaiting;
		}), Errors);
		Press("UI_Dungeon(Clone)/Anchor/UpsideUI_NodeItem/Tutorial/btn_Tutorial");
		Press("UI_Dungeon(Clone)/Anchor/UpsideUI_NodeItem/Tutorial/spread/Tip_Card");
		const string tip = "Tutorial_Chapter_Card/";
		Assert.True(Pj1._tutorialTipViewUi.IsActive());
		Assert.Equal("Heal", Label(tip + "Tip_Popup/Step_0/Cards/Card1/Label_Name"));
		Assert.Equal("Great Heal", Label(tip + "Tip_Popup/Step_0/Cards/Card4/Label_Name"));
		Assert.True(WaitFor(() => GameObject.Find(tip + "Tip_Popup/Step_1") != null), Errors);
		Assert.Null(GameObject.Find(tip + "Tip_Popup/Step_0"));
		Assert.Equal("Guard", Label(tip + "Tip_Popup/Step_1/Card2/Label_Name"));
		Press(tip + "Bn_Up");
		Assert.NotNull(GameObject.Find(tip + "Tip_Popup/Step_0"));
		Press(tip + "Bn_Close");
		Assert.False(Pj1._tutorialTipViewUi.IsActive());
		Assert.Null(GameObject.Find("Tutorial_Chapter_Card"));
	}
}
