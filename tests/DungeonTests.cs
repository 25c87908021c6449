using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Dungeons, node battles and the tutorial's first chapter, through the game's own stages and Protocol classes against the server stand-in.
public class DungeonTests : IDisposable
{
	readonly GameClient _game = new GameClient();
	GameServer.Account _acc;

	public void Dispose() => _game.Dispose();

	// Frames (with time for the server's replies) until done.
	static bool WaitFor(Func<bool> done, int ms = 20000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < ms)
		{
			Engine.Frame();
			System.Threading.Thread.Sleep(1);
		}
		return done();
	}

	// A new guest account logged in (the login page sends member_login after the signup), its camp data loaded.
	void NewAccount()
	{
		_game.Send("member_signup", Protocol.MemberSignUp.MakeInput_Guest());
		_game.Send("member_login", Protocol.MemberLogin.MakeInput());
		Assert.True(WaitFor(() => Protocol.MemberLogin._success));
		_acc = GameServer.Accounts.Get(int.Parse(GameData._userData._userNid));
		_game.Send("camp_initialize", Protocol.CampInitialize.MakeInput());
	}

	static bool InDungeon() => Pj1._dungeon is DungeonNormal && Pj1._dungeon._curState != null && !Pj1._loadingWindow.IsActive();

	[Fact]
	public void NewAccountsTutorialStartsChapterOneOneOnTheDiceBoard()
	{
		NewAccount();
		Assert.True(TutorialMgr.TutorialCampInitProcess());
		// after the opening movie the first-battle demo plays (its prefab is not shipped); the player skips it
		var skip = new GameObject("Bn_StorySkip");
		Assert.True(WaitFor(() => { Pj1._gameMgr.OnClick(skip); return InDungeon(); }), string.Join("\n", Engine.Errors.Distinct().TakeLast(3)));
		Assert.Equal("1010", Pj1._dungeon._mapId);
		Assert.Equal(BaseStage.Type.Dungeon, Pj1._gameMgr._stageMgr._curStage.GetStageType());
		Assert.Equal(GameServer.Handlers.MapNodes, Pj1._dungeon._pathInfoList.Cast<PathInfoData>().Single()._length);
		Assert.Equal(DgNode.Type.Monster, Pj1._dungeon.GetNode(new DgNode.NodeId(0, 2)).GetNodeType());
		Assert.Equal(30 - GameServer.Handlers.MapFoodCost, GameData._userData._food);
	}

	void SelectMap(uint ep, uint ch, int level)
	{
		GameData._dungeonData._epId = ep;
		GameData._dungeonData._chId = ch;
		GameData._dungeonData._level = level;
	}

	[Fact]
	public void MapInitializeWithTooLittleFoodStartsNoRunAndTakesNothing()
	{
		NewAccount();
		_acc.Food = GameServer.Handlers.MapFoodCost - 1;
		SelectMap(1, 1, 0);
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
		Assert.True(_game.Raised(Pj1.GameEvent.MapInitializeOutput));
		Assert.Null(GameData._dungeonData._mapInitXmlData);
		Assert.Null(_acc.Run);
		Assert.Equal(GameServer.Handlers.MapFoodCost - 1, _acc.Food);
	}

	[Fact]
	public void AMapPastTheNextUnclearedOneIsRefusedAndSendsThePlayerBackToTheEpisodePage()
	{
		NewAccount();
		SelectMap(1, 3, 1);
		_game.Send("map_initialize", Protocol.MapInitialize.MakeInput(1));
		Assert.False(_game.Raised(Pj1.GameEvent.MapInitializeOutput));
		Assert.Null(_acc.Run);
		Assert.Equal(30, _acc.Food);
		var stages = Pj1._gameMgr._stageMgr;
		Assert.True(stages._nextStage is CampStage || stages._curStage is CampStage || stages._curStage.GetNextStage() == BaseStage.Type.Camp);
	}
}
