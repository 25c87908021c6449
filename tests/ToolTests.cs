using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// The project's tool scenes played from the Player (--scene NAME) as in the editor, driven by clicks, keys and the
// commands that stand in for the editor (set, call); and the device back key in the game.
public class ToolTests : IDisposable
{
	readonly string _oldDir = Directory.GetCurrentDirectory();

	static void Play(string scene)
	{
		Game.Stop();
		Player.Host.Boot(Player.Settings.Parse(new[] { "--scene", scene, "--fps", "0" }));
		Run("frames 1");	// Start, before the first input
		Assert.Empty(Engine.Errors);
	}

	static string Run(string command) => Player.Host.Execute(command);

	static GameObject Find(string path) => GameObject.Find(path);

	static string Anim(string path) => Find(path).GetComponent<SkeletonAnimation>().state.GetCurrent(0)?.Animation.Name;

	static bool Plays(string path, string clip) => Find(path).GetComponent<SmoothMoves.BoneAnimation>().IsPlaying(clip);

	static string Label(string path) => Find(path).GetComponent<UILabel>().text;

	static string Errors => string.Join("\n", Engine.Errors);

	public void Dispose()
	{
		Player.Host.Shutdown();
		Directory.SetCurrentDirectory(_oldDir);
		BuildConfig._platform = BuildConfig.Platform.Android;
		BuildConfig.os = "android";
		Application.platform = RuntimePlatform.Android;
		Game.Stop();
	}

	static XmlDocument ViewerXml()
	{
		var doc = new XmlDocument();
		doc.Load(Path.Combine(Application.dataPath, "StreamingAssets", "HeroActionViewer.xml"));
		return doc;
	}

	// A hero picked from the list, its special action given an effect from the list and a frame, saved to HeroActionViewer.xml.
	[Fact]
	public void HeroToolSavesTheHerosSpecialActionToHeroActionViewerXml()
	{
		Play("HeroTool");
		const string ui = "HeroTool/UiRoot/HeroControlUi/";
		Assert.StartsWith("clicked", Run("click HeroTool/UiRoot/HeroList/HeroListPage1/thumb101"));
		Run("click " + ui + "Bn_HeroCreate");
		Run("click " + ui + "Bn_HeroList");
		Run("click HeroTool/UiRoot/HeroList/HeroListPage1/thumb101");	// read again from the file
		Assert.Equal("Skill", Find(ui + "FxSkill0Ani").GetComponent<UIInput>().value);

		Run("click " + ui + "FxSkill0A");
		GameObject fx = Find("HeroTool/UiRoot/FxList").transform.Cast<Transform>().First(t => t.GetComponent<UILabel>().text == "FX_skill").gameObject;
		Assert.StartsWith("clicked", Player.Host.Press(fx));
		Run("click HeroTool/UiRoot/FxList/Bn_X");	// X leaves the field as it was
		Assert.Equal("FX_skill", Label(ui + "FxSkill0A"));
		Run("type " + ui + "FxSkill0AniTime 12");
		Run("click " + ui + "Bn_Save");
		Run("frames 20");

		Assert.Equal("Hero saved.", Label(ui + "Label_Save_Message"));
		XmlNode hero = ViewerXml().SelectSingleNode("/res/hero_action_list/hero[@code='101']/action[@type='special'][@step='0']/action_hero");
		Assert.Equal("FX_skill", hero["fx"].GetAttribute("name"));
		Assert.Equal("12", hero["ani"].GetAttribute("frame"));
		Assert.Empty(Engine.Errors);
	}

	// Xml_Save adds a special step 1 (the second skill group shows on the next pick) and creates a hero's entry only once.
	[Fact]
	public void XmlSaveAddsASpecialStepAndCreatesTheHeroOnce()
	{
		Play("HeroTool");
		const string ui = "HeroTool/UiRoot/HeroControlUi/";
		Run("click HeroTool/UiRoot/HeroList/HeroListPage1/thumb544");	// a wizard: no normal action
		Run("click " + ui + "Bn_HeroCreate");
		Run("click " + ui + "Bn_HeroCreate");
		Run("click " + ui + "Bn_Skill1Add");
		Run("click " + ui + "Bn_HeroList");
		Run("click HeroTool/UiRoot/HeroList/HeroListPage1/thumb544");

		Assert.NotNull(Find(ui + "Skill1Group/FxSkill1Ani"));
		XmlNodeList heroes = ViewerXml().SelectNodes("/res/hero_action_list/hero[@code='544']");
		Assert.Single(heroes);
		Assert.Equal(new[] { "special 0", "special 1" }, heroes[0].SelectNodes("action").Cast<XmlElement>().Select(a => a.GetAttribute("type") + " " + a.GetAttribute("step")));
		Assert.Empty(Engine.Errors);
	}

	// AnimationViewer: with the camera shake, zoom and half speed on, the hero's attack and skill play the effects picked from the list;
	// the effect names and the skill's delay saved to BattleFxList.xml come back when the hero is picked again after another.
	[Fact]
	public void AnimationViewerPlaysTheHerosEffectsAndReadsBackWhatItSavedToBattleFxListXml()
	{
		Play("AnimationViewer");
		const string ui = "AnimationViewer/UiRoot/HeroControlUi/";
		Run("click AnimationViewer/UiRoot/HeroList/HeroListPage1/thumb101");
		foreach (var (field, fx) in new[] { ("FxAttack", "FX_critical"), ("FxSkill", "FX_skill") })
		{
			Run("click " + ui + field);
			Player.Host.Press(Find("AnimationViewer/UiRoot/FxList").transform.Cast<Transform>().First(t => t.GetComponent<UILabel>().text == fx).gameObject);
		}
		Run("type " + ui + "FxSkillTargetDelay 0.5");
		foreach (string button in new[] { "Bn_CameraShake", "Bn_CameraZoom", "Bn_GameSpeed_0.5x", "Bn_AttackF" }) Run("click " + ui + button);
		Assert.Equal("Temp_bn_toggle_on", Find(ui + "Bn_CameraShake").GetComponent<UISprite>().spriteName);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(Game.RunUntil(() => Find("FX_critical(Clone)") != null, 200), Errors);	// 2.2 s of game time
		Assert.True(Find("Main Camera").GetComponent<Camera>().orthographicSize < 0.7f);
		Run("click " + ui + "Bn_Skill");
		Assert.True(Game.RunUntil(() => Find("FX_skill(Clone)") != null, 200), Errors);
		Run("click " + ui + "Bn_Save");
		Run("click " + ui + "Bn_HeroList");
		Run("click AnimationViewer/UiRoot/HeroList/HeroListPage1/thumb102");
		Assert.Equal("", Label(ui + "FxAttack"));
		Run("click " + ui + "Bn_HeroList");
		Run("click AnimationViewer/UiRoot/HeroList/HeroListPage1/thumb101");

		Assert.Equal("FX_critical", Label(ui + "FxAttack"));
		Assert.Equal("0.5", Find(ui + "FxSkillTargetDelay").GetComponent<UIInput>().value);
		var xml = new XmlDocument();
		xml.Load(Path.Combine(Application.dataPath, "StreamingAssets", "BattleFxList.xml"));
		Assert.Equal("FX_skill", xml.SelectSingleNode("/rows/Hero[@ID='101']/@SK").Value);
		Assert.Empty(Engine.Errors);
	}

	// The editor's selections and action call: the act hero's attack on the target shows its damage count. In a new
	// process, as the Player starts the scene: nothing there has loaded NGUI before the battle UI's prefab names its UIButton.
	[Fact]
	public void HeroActionViewerPlaysAnActionOnTheTargetAndShowsItsDamage()
	{
		string script = Path.GetTempFileName();
		const string call = "call HtHeroActionViewer ";
		File.WriteAllLines(script, new[] { "frames 1", call + "OnActionHeroSelection Hero_101 1,1", call + "OnTargetHeroSelection Hero_103 4,1",
			"set HtHeroActionViewer _countType 1", call + "OnAction 1 0", call + "OnAction 1 0 false false false false", "frames 20", "screen", "quit" });
		var start = new System.Diagnostics.ProcessStartInfo("dotnet", "Player.dll --scene HtHeroActionViewer --fps 0 " + script)
			{ RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
		using var player = System.Diagnostics.Process.Start(start);
		string output = player.StandardOutput.ReadToEnd();
		player.WaitForExit();
		File.Delete(script);

		Assert.Contains("no method OnAction taking 2 arguments", output);
		Assert.Contains("Header_0/Count/Label_DamageCnt(Clone) label=\"-123\"", output);
		Assert.Contains("frame 22, 0 new script errors", output);
		Assert.DoesNotContain("script error:", output);
		Assert.Equal(0, player.ExitCode);
	}

	// The inspector's map and event, then P: the camera at the event's node and the heroes at their offsets from it.
	[Fact]
	public void StoryScenePreviewPlacesTheEventsHeroesAroundItsNode()
	{
		Play("StoryScenePreview");
		Run("set StoryScenePreview _mapNumber 9010");
		Run("set StoryScenePreview _eventNumber 1");
		Run("key P");

		Assert.Equal(new Vector3(3, 139.9443f, 2.7f), Find("Main Camera").transform.position);
		Assert.Equal(new Vector3(3, 50, 1), Find("Hero1").transform.position);
		Assert.Equal(new Vector3(3 - 5.8f, 50, 1 + 1.5f), Find("Hero2").transform.position);
		Assert.Equal(new Vector3(3 + 5.8f, 50, 1 - 4), Find("Hero3").transform.position);
		Assert.Equal(-1600, Find("Hero4").transform.position.x);	// no position given
		Run("key O");
		Assert.Equal(-1600, Find("Hero1").transform.position.x);
		Assert.Empty(Engine.Errors);
	}

	// The Win and Attack buttons play on all four heroes; the thumbnail page hides them.
	[Fact]
	public void ImageResourceTestPlaysWinAndAttackOnAllFourHeroes()
	{
		Play("ImageResourceTest");
		string[] heroes = { "512Hero", "256Hero", "512HeroS", "256HeroS" };
		Run("click ImageResourceTest/HeroSpineUi/Bn_Win");
		Assert.All(heroes, h => Assert.Equal("Win", Anim("ImageResourceTest/HeroSpineGroup/" + h)));
		Run("click ImageResourceTest/Bn_Page2");
		Assert.Null(Find("ImageResourceTest/HeroSpineUi/Bn_Attack"));
		Run("click ImageResourceTest/Bn_Page1");
		Run("click ImageResourceTest/HeroSpineUi/Bn_Attack");
		Assert.All(heroes, h => Assert.Equal("Attack_F", Anim("ImageResourceTest/HeroSpineGroup/" + h)));
	}

	// The scripted battle: both leader skills, the four turns of team A and one of team B, the last hit killing B5.
	[Fact]
	public void BattleControlTestPlaysItsScriptedBattle()
	{
		Play("battle_control_test");
		const string test = "battle_control_test/";
		Assert.True(Game.RunUntil(() => Anim(test + "BattleHeroFrameB5/TeamBHero5") == "Death", 2000), Errors);

		Assert.Equal("죽음의 섬광", Label(test + "SkillInfoA_Tx"));
		Assert.Equal("트로이의 수호성", Label(test + "SkillInfoB_Tx"));
		Assert.StartsWith("Play Time : ", Label(test + "PlayTime"));
		Assert.Equal(Find(test + "field_mark_31").transform.localPosition, Find(test + "BattleHeroFrameA1").transform.localPosition);
		Assert.Null(Find(test + "BtHeroUi_A1"));
		Assert.Empty(Engine.Errors);
	}

	// Each key of the Spine bench plays its animation; the arrows walk the hero at its speed and stop in Idle.
	[Fact]
	public void SpineBenchPlaysTheAnimationOfEachKey()
	{
		Play("spine_action_test");
		const string hero = "spine_action_test/SpineObj";
		foreach (var (key, clip) in new[] { ("S", "Talk"), ("D", "Idle"), ("Q", "Skill"), ("W", "Win"), ("E", "Engage"), ("R", "Death"), ("F", "Hit"), ("A", "Attack_F"), ("Z", "Ani_Start") })
		{
			Run("key " + key);
			Assert.Equal(clip, Anim(key == "Z" ? "spine_action_test/EffectObj" : hero));
		}
		Run("frames 10");
		Assert.Equal("Hit", Anim("spine_action_test/SpineObjB"));	// A's hit lands 0.33 s later
		Run("key RightArrow 30");
		Assert.Equal(1f, Find(hero).transform.localPosition.x, 3);
		Assert.Equal("Idle", Anim(hero));
	}

	// Each key of the SmoothMoves bench plays its clip; opposite arrows cancel each other.
	[Fact]
	public void SmoothMovesBenchPlaysTheClipOfEachKey()
	{
		Play("Hero_action_test");
		const string hero = "Hero_action_test/Hero";
		foreach (var (key, clip) in new[] { ("S", "Attack_U"), ("D", "Attack_D"), ("F", "Win"), ("Q", "Hit"), ("W", "Idle"), ("E", "Dodge"), ("R", "Tired"), ("T", "Death"), ("Y", "Skill"), ("A", "Attack_F") })
		{
			Run("key " + key);
			Assert.True(Plays(hero, clip), key);
		}
		Assert.True(Plays("Hero_action_test/HeroS", "Hit") && Plays("Hero_action_test/HitFx", "Hit"));
		Run("key Z");
		Assert.True(Plays("Hero_action_test/TestFxA", "Idle") && Plays("Hero_action_test/TestFxB", "Idle"));
		Run("key LeftArrow+RightArrow 5");
		Assert.Equal(0f, Find(hero).transform.localPosition.x);
		Run("key LeftArrow 15");
		Assert.Equal(-0.5f, Find(hero).transform.localPosition.x, 3);
		Assert.True(Plays(hero, "Idle"));
	}

	// Each key of the character bench cross-fades to its clip.
	[Fact]
	public void CharacterBenchPlaysTheClipOfEachKey()
	{
		Play("Character_Ani");
		foreach (var (key, clip) in new[] { ("A", "Attack"), ("Q", "Hit"), ("W", "Protect"), ("E", "Dodge"), ("R", "Tired"), ("T", "Death"), ("Y", "Win"), ("U", "Skill"), ("X", "Camp"), ("Z", "Idle") })
		{
			Run("key " + key);
			Assert.True(Plays("Character_Ani/ChracterObj", clip), key);
		}
		Run("key UpArrow 15");
		Assert.Equal(0.5f, Find("Character_Ani/ChracterObj").transform.localPosition.y, 3);
	}

	// The pack opens into three hero pieces; each touched piece reveals its book, and OK shows once all three are open.
	[Fact]
	public void PackOpenTestRevealsItsThreeBooks()
	{
		Play("PackOpen_test");
		Run("click PackOpen_test/UiOpen/Bn_Open");
		Run("frames 90");
		Assert.Null(Find("PackOpen_test/PackOpenObj"));
		Run("click PackOpen_test/HeroPiece1");
		Run("click PackOpen_test/HeroPiece2");
		Run("frames 70");
		Assert.Null(Find("PackOpen_test/BnOk"));
		Run("click PackOpen_test/HeroPiece3");
		Run("frames 70");

		foreach (int i in new[] { 1, 2, 3 })
		{
			Assert.NotNull(Find("PackOpen_test/UiBook" + i));
			Assert.NotNull(Find("PackOpen_test/PieceOutline" + i));
			Assert.Null(Find("PackOpen_test/HeroPiece" + i));
		}
		Assert.NotNull(Find("PackOpen_test/BnOk"));
		Assert.Empty(Engine.Errors);
	}

	// enchant_test: each of its three buttons plays its sequence to its result panel, then the OK button.
	[Fact]
	public void EnchantTestPlaysEachSequenceToItsResultAndOkButton()
	{
		foreach (var (sequence, result) in new[] { ("EnchantSuccess", "SuccessUi"), ("EnchantFail", "FailUi"), ("EnchantFailItemProtected", "FailItemProtectedUi") })
		{
			Play("enchant_test");
			Run("click enchant_test/EnchantUi/Bn_" + sequence);
			Assert.True(Game.RunUntil(() => Find("enchant_test/EnchantEffectUi/BnOkObj") != null, 300), sequence);
			Assert.NotNull(Find("enchant_test/EnchantEffectUi/" + result));
			Assert.Empty(Engine.Errors);
			Player.Host.Shutdown();
		}
	}

	// The map editor's load, XML save and binary save, as its editor script calls them: the saved binary equals the loaded one,
	// and the XML loads back; a binary map read as XML fails.
	[Fact]
	public void MapEditorLoadsABinaryMapAndSavesItAsXmlAndAsAnEqualBinary()
	{
		Play("MapEditor");
		Run("call MapXMLLoader MapBinaryLoad 100000 TileMap");
		Run("call MapXMLLoader XmlSave 100000 100000.xml TileMap");
		Run("call MapXMLLoader MapBinarySave 100000 100000.bytes TileMap");
		Assert.Equal(File.ReadAllBytes(Path.Combine(Engine.ResourcesRoot, "MapData", "Data", "100000.bytes")), File.ReadAllBytes("100000.bytes"));
		var xml = new XmlDocument();
		xml.Load("100000.xml");
		Assert.Equal(48, xml.SelectNodes("/Map/tiledata").Count);

		Run("call TileMap Clear");
		Assert.StartsWith("script error", Run("call MapXMLLoader XmlLoad 1010 TileMap"));
		Assert.Equal("called MapXMLLoader.XmlLoad: 9010", Run("call MapXMLLoader XmlLoad 9010 TileMap"));
		Assert.Equal(8, Find("TileMap").GetComponent<TileMap>()._tileData.Count);
	}
}

// The device back key in the game: Escape reaches BackButtonMgr, which clicks the top back button (here the mailbox's close).
public class BackKeyTests : IDisposable
{
	readonly GameClient _game = new GameClient();

	public void Dispose() => _game.Dispose();

	[Fact]
	public void BackKeyClosesTheMailboxThroughItsBackButton()
	{
		_game.ToCamp(GameClient.NewAccount("backkey"));
		GameClient.Click(GameObject.Find("UI_Camp_MainPage_Temp(Clone)/Anchor/Menu/Bn_Message"));
		Assert.True(GameClient.Settle(() => GameClient.Stage._curPage is MessagePage && GameClient.Stage._curPage._isInit));

		Player.Host.Execute("key Escape");	// the mailbox's close button carries the back button (its prefab)
		Assert.True(GameClient.Settle(() => GameClient.Stage._curPage is CampMainPage));
	}
}
