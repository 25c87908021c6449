// Stand-in for the project's tool and test scenes (HeroTool with Xml_Save, AnimationViewer, HtHeroActionViewer, StoryScenePreview,
// ImageResourceTest, battle_control_test, spine_action_test, Hero_action_test, Character_Ani, PackOpen_test, enchant_test, the map
// editor's TileMap), built in code: a main
// camera, an object named after the tool with its component, and the objects its code finds by name or reads from inspector fields
// (blank placeholders named after the field; UI buttons send the tool's messages as NGUI's UIButtonMessage does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		public static readonly string[] ToolSceneNames = { "HeroTool", "AnimationViewer", "HtHeroActionViewer", "StoryScenePreview", "ImageResourceTest",
			"battle_control_test", "spine_action_test", "Hero_action_test", "Character_Ani", "PackOpen_test", "enchant_test", "MapEditor" };

		public static void RegisterTools()
		{
			Engine.Scenes["HeroTool"] = HeroToolScene;
			Engine.Scenes["AnimationViewer"] = AnimationViewerScene;
			Engine.Scenes["HtHeroActionViewer"] = HtHeroActionViewerScene;
			Engine.Scenes["StoryScenePreview"] = StoryScenePreviewScene;
			Engine.Scenes["ImageResourceTest"] = ImageResourceTestScene;
			Engine.Scenes["battle_control_test"] = BattleControlTestScene;
			Engine.Scenes["spine_action_test"] = () => Bench<spine_action_test>(t => t.speed = 1, "_spineObj", "_spineObjB", "_effectObj", "_effectObjB", "_effectObjC");
			Engine.Scenes["Hero_action_test"] = () => Bench<Hero_action_test>(t => t.speed = 1, "_hero", "_heroS", "_hitFx", "_skillFx", "_testFxA", "_testFxB");
			Engine.Scenes["Character_Ani"] = () => Bench<Character_Ani>(null, "chracterObj");
			Engine.Scenes["PackOpen_test"] = PackOpenTestScene;
			Engine.Scenes["enchant_test"] = EnchantTestScene;
			Engine.Scenes["MapEditor"] = () => { Tool<TileMap>(out GameObject map); Open(MainCamera(), map); };
		}

		// The person codes of the game's heroes (db_hero), as the hero prefabs and thumbnails are named.
		public static List<string> HeroCodes()
		{
			var table = new Table();
			BinaryDBParser.BinaryKeyDBParser("db_hero", TableData.GetLangaugeDbPath("db_hero"), table);
			int col = table._colNames.IndexOf("person_code");
			return table._rows.Values.Select(r => Util.GetThreeFiguresNoStr(Convert.ToUInt32(r[col]))).Distinct().ToList();
		}

		// HeroTool and Xml_Save, which point at each other: the hero list (three pages of thumbnails), the control UI with the action's
		// effect names (buttons that open the effect list), frames and animation names (inputs), the action, class, toggle and speed
		// buttons, Xml_Save's create, add, delete and save buttons, and the effect list that Start fills.
		static void HeroToolScene()
		{
			var hero = Tool<HeroTool>(out GameObject root);
			var save = Tool<Xml_Save>(out GameObject saveGo);
			save._aniViewer = root;
			hero._xmlSave = saveGo;
			GameObject ui = Field(hero, "_uiRoot", root);
			HeroList(hero, ui);

			GameObject control = Field(hero, "_heroControlUi", ui, false);
			Field(hero, "_heroPic", control).AddComponent<UITexture>();
			Field(hero, "_damageCount", control).AddComponent<Animator>();
			GameObject skill0B = Field(hero, "_skill0_Group_BB", control, false);
			GameObject skill1 = Field(hero, "_skill1Group", control, false);
			GameObject skill1B = Field(hero, "_skill1_Group_BB", skill1, false);
			foreach (string fx in new[] { "_fxAttackA", "_fxAttackATarget", "_fxSkill0A", "_fxSkill0ATarget", "_fxSkill0B", "_fxSkill0BTarget", "_fxSkill1A", "_fxSkill1ATarget", "_fxSkill1B", "_fxSkill1BTarget" })
				FxField(hero, fx, fx.StartsWith("_fxSkill0B") ? skill0B : fx.StartsWith("_fxSkill1B") ? skill1B : fx.StartsWith("_fxSkill1") ? skill1 : control).AddComponent<UILabel>();
			foreach (string field in new[] { "ATime", "ATargetTime", "BTime", "BTargetTime", "Ani", "AniTime", "TargetAni", "TargetAniTime" })
				for (int step = 0; step <= 1; step++)
				{
					GameObject parent = step == 0 ? (field.StartsWith("B") ? skill0B : control) : (field.StartsWith("B") ? skill1B : skill1);
					Field(hero, "_fxSkill" + step + field, parent).AddComponent<UIInput>();
				}
			Field(hero, "_bnSkill0BAdd", control, false).AddComponent<UIButtonMessage>().Set(saveGo, "Skill0BCreate");
			Field(hero, "_bnSkill1BAdd", skill1, false).AddComponent<UIButtonMessage>().Set(saveGo, "Skill1BCreate");
			foreach (string action in new[] { "AttackF", "Skill", "Hit", "HitSkill", "Dodge", "DodgeBack", "Win" }) Button(control, "Bn_" + action, root, "HeroAction_" + action);
			foreach (string cls in new[] { "Knight", "Archer", "Wizard", "Healer" }) Button(control, "Bn_" + cls, root, "HeroClass_" + cls);
			Button(control, "Bn_Critical", root, "BnToggleCritical").AddComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			Button(control, "Bn_DamageCount", root, "BnToggleDamageCount").AddComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			Button(control, "Bn_GameSpeed_0.5x", root, "GameSpeed").AddComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			Button(control, "Bn_GameSpeed_1x", root, "GameSpeed").AddComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
			Button(control, "Bn_HeroList", root, "HeroListOpen");
			Button(control, "Bn_HeroCreate", saveGo, "BnHeroCreate");
			Button(control, "Bn_Save", saveGo, "HeroInfoSave");
			Button(control, "Bn_WizardNormalDelete", saveGo, "IsWizard");
			Button(skill0B, "Bn_Skill0BDelete", saveGo, "Skill0BDelete");
			Button(control, "Bn_Skill1Add", saveGo, "Skill1Create");
			Button(skill1, "Bn_Skill1Delete", saveGo, "Skill1Delete");
			Button(skill1B, "Bn_Skill1BDelete", saveGo, "Skill1BDelete");
			Child(control, "Label_Save_Message").AddComponent<UILabel>();

			FxList(hero, ui);
			Open(MainCamera(), root, saveGo);
		}

		// The hero list of HeroTool and AnimationViewer: the thumbnails (three pages of 50) that pick a hero, and the page buttons.
		static void HeroList(MonoBehaviour tool, GameObject ui)
		{
			GameObject root = tool.gameObject, list = Field(tool, "_heroList", ui);
			var pages = new[] { Field(tool, "_heroListPage1", list), Field(tool, "_heroListPage2", list, false), Field(tool, "_heroListPage3", list, false) };
			List<string> codes = HeroCodes();
			for (int i = 0; i < codes.Count; i++)
				Button(pages[Math.Min(i / 50, 2)], "thumb" + codes[i], root, "HeroSelect").AddComponent<UITexture>().mainTexture = (Texture)Resources.Load("HeroThumb/thumb" + codes[i], typeof(Texture));
			for (int i = 1; i <= 3; i++) Button(list, "Bn_Page" + i, root, "HeroListPage" + i);
		}

		// The effect list of HeroTool and AnimationViewer, which Start fills: it stands off screen until a field's button calls it;
		// X closes it, None clears the field.
		static void FxList(MonoBehaviour tool, GameObject ui)
		{
			GameObject root = tool.gameObject, fxList = Field(tool, "_fxList", ui);
			fxList.transform.position = new Vector3(0, 900, 0);
			Button(fxList, "Bn_X", root, "FxSetting").AddComponent<UILabel>().text = "X";
			Button(fxList, "Bn_None", root, "FxSetting").AddComponent<UILabel>().text = "None";
			GameObject item = Prefab(tool, "_fxListItem");
			item.AddComponent<UILabel>();
			item.AddComponent<UIButtonMessage>().Set(root, "FxSetting");
		}

		// A label of an effect name that opens the effect list for itself.
		static GameObject FxField(MonoBehaviour tool, string field, GameObject parent)
		{
			GameObject go = Field(tool, field, parent);
			go.AddComponent<UIButtonMessage>().Set(tool.gameObject, "FxListOpen");
			return go;
		}

		// AnimationViewer: the hero list, the control UI with the effect names of the attack, the skill and the skill's target states
		// (buttons that open the effect list), the skill's hit and effect delays (inputs), the action, class, toggle, speed, buff and save
		// buttons and the damage counts; the level-up text, the two NPCs, the battle background, and the main camera it zooms and shakes.
		static void AnimationViewerScene()
		{
			var viewer = Tool<AnimationViewer>(out GameObject root);
			GameObject camera = MainCamera();
			camera.AddComponent<Animator>();
			viewer._mainCamera = camera;
			GameObject ui = Field(viewer, "_uiRoot", root);
			ui.AddComponent<UIPanel>();
			HeroList(viewer, ui);
			GameObject control = Field(viewer, "_heroControlUi", ui, false);
			Field(viewer, "_heroPic", control).AddComponent<UITexture>();
			foreach (string fx in new[] { "_fxAttack", "_fxAttackPro", "_fxAttackTarget", "_fxSkill", "_fxSkillPro", "_fxSkillTarget", "_fxSkillTargetStateGet", "_fxSkillTargetState", "_fxSkillTargetStateHit", "_fxSkillTargetRelease" })
				FxField(viewer, fx, control).AddComponent<UILabel>();
			Field(viewer, "_fxSkillTargetDelay", control).AddComponent<UIInput>();
			Field(viewer, "_fxSkillTargetFxDelay", control).AddComponent<UIInput>();
			foreach (string action in new[] { "AttackF", "Skill", "Hit", "HitSkill", "Dodge", "DodgeBack", "Win" }) Button(control, "Bn_" + action, root, "HeroAction_" + action);
			foreach (string cls in new[] { "Knight", "Archer", "Wizard", "Healer" }) Button(control, "Bn_" + cls, root, "HeroClass_" + cls);
			foreach (var (name, message) in new[] { ("Bn_CameraShake", "BnToggleCameraShake"), ("Bn_CameraZoom", "BnToggleCameraZoom"), ("Bn_Critical", "BnToggleCritical"), ("Bn_DamageCount", "BnToggleDamageCount"),
				("Bn_NpcAction", "BnToggleNpcAction"), ("Bn_Fx_Skill_Heal", "BnToggleSkillHeal"), ("Bn_Fx_Skill_Time", "BnToggleSkillTime"), ("Bn_GameSpeed_0.5x", "GameSpeed"), ("Bn_GameSpeed_1x", "GameSpeed") })
				Button(control, name, root, message).AddComponent<UISprite>().spriteName = name == "Bn_GameSpeed_1x" ? "Temp_bn_toggle_on" : "Temp_bn_toggle_off";
			foreach (var (name, message) in new[] { ("Bn_HeroList", "HeroListOpen"), ("Bn_Save", "FxListSave"), ("Bn_Levelup", "Levelup"), ("Bn_LeaderSkill", "LeaderSkill"),
				("Bn_Bound", "BnFxCallBound"), ("Bn_Silent", "BnFxCallSilent"), ("Bn_Stunned", "BnFxCallStunned"), ("Bn_SkillTargetState", "SkillTargetState") })
				Button(control, name, root, message);
			Child(control, "Label_Save_Message").AddComponent<UILabel>();
			Field(viewer, "_damageCount", control).AddComponent<Animator>();
			Field(viewer, "_damageCountCri", control).AddComponent<Animator>();
			FxList(viewer, ui);
			Child(Child(root, "Levelup_folder"), "Levelup_Label").AddComponent<Animator>();
			Field(viewer, "_npcA", root).AddComponent<SkeletonAnimation>();
			Field(viewer, "_npcB", root).AddComponent<SkeletonAnimation>();
			Field(viewer, "_battleBg", root).AddComponent<tk2dSprite>();
			Open(camera, root);
		}

		// HtHeroActionViewer with what the battle code it calls looks up: Root with the main camera, the parent of world objects and the
		// UI root's pages, where the viewer's battle UI (hero headers with their damage counts) is added.
		static void HtHeroActionViewerScene()
		{
			GameObject root = Root("Root");
			Camera(root, "Main Camera", (int)UiUtil.LayerName.Main).tag = "MainCamera";
			Child(Child(root, "Main"), "Objs");
			GameObject uiRoot = Child(root, "UI Root (2D)");
			Camera(uiRoot, "Camera", 0);
			Child(uiRoot, "Pages");
			Open(root, Tool<HtHeroActionViewer>(out _).gameObject);
		}

		// StoryScenePreview with the six heroes it places and the main camera it moves.
		static void StoryScenePreviewScene()
		{
			GameObject[] heroes = Enumerable.Range(1, 6).Select(i => Root("Hero" + i)).ToArray();
			Open(heroes.Append(MainCamera()).Append(Tool<StoryScenePreview>(out _).gameObject).ToArray());
		}

		// ImageResourceTest: the page of four Spine heroes (512 and 256 textures) with its Win and Attack buttons, the thumbnail page,
		// and the page buttons.
		static void ImageResourceTestScene()
		{
			var test = Tool<ImageResourceTest>(out GameObject root);
			GameObject group = Field(test, "_heroSpineGroup", root);
			foreach (string hero in new[] { "_512Hero", "_256Hero", "_512HeroS", "_256HeroS" }) Field(test, hero, group);
			GameObject ui = Field(test, "_heroSpineUi", root);
			Button(ui, "Bn_Win", root, "AnimationWin");
			Button(ui, "Bn_Attack", root, "AnimationAttack");
			Field(test, "_thumbnailPageUi", root, false);
			Button(root, "Bn_Page1", root, "SelectPage1");
			Button(root, "Bn_Page2", root, "SelectPage2");
			Open(MainCamera(), root);
		}

		// battle_control_test: two teams of five Spine heroes in their battle frames, the 7 x 3 field marks (tk2d sprites on a unit
		// grid), the hero tags, skill boxes, start sign and info panels it finds by name, the play-time label, the shaking camera
		// target and the hit effects it spawns (Spine ones, and the lightning one, which it only places).
		static void BattleControlTestScene()
		{
			var test = Tool<battle_control_test>(out GameObject root);
			Field(test, "_playTime", root).AddComponent<UILabel>();
			Field(test, "_motionTweenTarget", root).AddComponent<Animator>();
			foreach (string team in new[] { "A", "B" })
				for (int i = 1; i <= 5; i++)
				{
					GameObject frame = Field(test, "_battleHeroFrame" + team + i, root);
					Field(test, "_team" + team + "Hero" + i, frame).AddComponent<SkeletonAnimation>();
					Child(root, "BtHeroUi_" + team + i);
				}
			for (int col = 0; col < 7; col++)
				for (int row = 0; row < 3; row++)
				{
					GameObject mark = Child(root, "field_mark_" + col + row);
					mark.transform.localPosition = new Vector3(col - 3, 1 - row, 0);
					mark.AddComponent<tk2dSprite>();
					mark.AddComponent<MeshRenderer>();
				}
			foreach (string name in new[] { "Info_Attacker", "Info_Defender", "SkillInfoBoxA", "SkillInfoBoxB" }) Child(root, name).AddComponent<Animator>();
			GameObject sign = Child(root, "Battle_Start");
			sign.transform.localPosition = new Vector3(0, 700, 0);
			sign.AddComponent<SkeletonAnimation>();
			foreach (string box in new[] { "A", "B" })
			{
				Child(root, "SkillInfo" + box + "_Tx").AddComponent<UILabel>();
				Child(root, "SkillInfo" + box + "_HeroPic").AddComponent<UISprite>();
			}
			foreach (string fx in new[] { "_effectSwordHit", "_effectHammerHit", "_effectArrowHit", "_effectSkillStart", "_effectCriStart" }) Prefab(test, fx).AddComponent<SkeletonAnimation>();
			Prefab(test, "_effectLightningHit");
			Open(MainCamera(), root);
		}

		// A keyboard bench: the animated characters and effects of its inspector fields (Spine or SmoothMoves), at a speed of one unit a second.
		static void Bench<T>(Action<T> inspector, params string[] fields) where T : MonoBehaviour
		{
			T bench = Tool<T>(out GameObject root);
			foreach (string field in fields) Field(bench, field, root);
			inspector?.Invoke(bench);
			Open(MainCamera(), root);
		}

		// PackOpen_test: the open button, the pack with its "Open" animation, then the three hero pieces (buttons) and the books, pieces
		// and outlines each reveal, and the OK button, which the sequence shows later.
		static void PackOpenTestScene()
		{
			var test = Tool<PackOpen_test>(out GameObject root);
			Button(Field(test, "_uiOpen", root), "Bn_Open", root, "PackOpenStart");
			Field(test, "_ui3D", root, false);
			Field(test, "_packOpenObj", root, false).AddComponent<UnityEngine.Animation>();
			Prefab(test, "_packOpenEffect");
			Prefab(test, "_packOpenEffectDust");
			for (int i = 1; i <= 3; i++)
			{
				Field(test, "_heroPiece" + i, root, false).AddComponent<UIButtonMessage>().Set(root, "BnMessage" + "ABC"[i - 1]);
				Field(test, "_uiAniBook" + i, root, false);
				Field(test, "_uiBook" + i, root, false).AddComponent<Animator>();
				Field(test, "_bookPiece" + i, root, false);
				Field(test, "_pieceOutline" + i, root, false);
			}
			Field(test, "_bnOk", root, false).AddComponent<UIButton>();
			Open(MainCamera(), root);
		}

		// enchant_test: the enchant panel with a button for each of the three sequences (sent by name, which starts it), the effect panel
		// with the item frame (its Animator shakes it) and its crack, the protection box, the three result panels and the OK button, which
		// the sequences show, and the hammer, success and fail effects they spawn.
		static void EnchantTestScene()
		{
			var test = Tool<enchant_test>(out GameObject root);
			GameObject ui = Field(test, "_enchantUi", root);
			foreach (string sequence in new[] { "EnchantSuccess", "EnchantFail", "EnchantFailItemProtected" }) Button(ui, "Bn_" + sequence, root, sequence);
			GameObject fx = Field(test, "_enchantEffectUi", root, false);
			GameObject frame = Field(test, "_itemFrameObj", fx);
			frame.AddComponent<Animator>();
			Field(test, "_failItemCrack", frame, false);
			foreach (string hidden in new[] { "_itemProtectBoxObj", "_successUi", "_failUi", "_failItemProtectedUi" }) Field(test, hidden, fx, false);
			Field(test, "_bnOkObj", fx, false).AddComponent<UIButton>();
			foreach (string effect in new[] { "_hammerFxObj", "_successFxObj", "_successDustFxObj", "_failFxObj", "_failDustFxObj", "_failItemCrackFxObj", "_failItemProtectedFxObj" }) Prefab(test, effect);
			Open(MainCamera(), root);
		}

		static GameObject MainCamera()
		{
			GameObject go = Root("Main Camera");
			go.AddComponent<Camera>();
			go.tag = "MainCamera";
			return go;
		}

		// The tool's object (a scene root, built inactive) with its component.
		static T Tool<T>(out GameObject go) where T : MonoBehaviour
		{
			go = Root(typeof(T).Name);
			T tool = go.AddComponent<T>();
			Loaded(tool);
			return tool;
		}

		// A placeholder for an inspector field, named after it (_heroList: HeroList), set into the field: the object itself for a
		// GameObject field, else the field's component (SkeletonAnimation, BoneAnimation ...) added to it.
		static GameObject Field(MonoBehaviour tool, string field, GameObject parent, bool active = true)
		{
			string name = field.TrimStart('_');
			GameObject go = Child(parent, char.ToUpperInvariant(name[0]) + name.Substring(1));
			go.SetActive(active);
			FieldInfo f = tool.GetType().GetField(field);
			f.SetValue(tool, f.FieldType == typeof(GameObject) ? go : (object)go.AddComponent(f.FieldType));
			return go;
		}

		// A prefab the tool instantiates: a template kept under an inactive holder, so that GameObject.Find misses it and its copies are active.
		static GameObject Prefab(MonoBehaviour tool, string field)
		{
			Transform holder = tool.transform.Find("Prefabs") ?? Child(tool.gameObject, "Prefabs").transform;
			holder.gameObject.SetActive(false);
			return Field(tool, field, holder.gameObject);
		}

		static GameObject Button(GameObject parent, string name, GameObject target, string function)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<UIButtonMessage>().Set(target, function);
			return go;
		}

		static void Set(this UIButtonMessage message, GameObject target, string function)
		{
			message.target = target;
			message.functionName = function;
		}

		// The scene's roots go active together, once everything is in place (Awake, then Start on the first frame).
		static void Open(params GameObject[] roots)
		{
			foreach (GameObject r in roots) r.SetActive(true);
		}
	}
}
