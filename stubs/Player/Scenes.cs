// Stand-in for the game's two Unity scenes ("Intro", "Game"), built in code with the objects and inspector values the scripts look up.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		public static GameMgr.RunType RunType = GameMgr.RunType.Online;

		public static void Register()
		{
			Engine.Scenes["Intro"] = Intro;
			Engine.Scenes["Game"] = Game;
		}

		// "Intro": titleMain with the pages root it adds its title pages to, and its UI camera.
		static void Intro()
		{
			GameObject intro = Root("Intro");
			GameObject uiRoot = Child(intro, "UI Root (2D)");
			Camera(uiRoot, "Camera", 0);
			Child(uiRoot, "Pages");
			Loaded(intro.AddComponent<titleMain>());
			intro.SetActive(true);
		}

		// "Game": GameMgr under Root, the main and UI cameras (one Camera_i_j per UI layer), the page
		// buffer, the parent of world objects and the hero model pool.
		static void Game()
		{
			GameObject root = Root("Root");
			Camera(root, "Main Camera", (int)UiUtil.LayerName.Main).AddComponent<Animator>().gameObject.tag = "MainCamera";	// its camera moves in battle
			Child(Child(root, "Main"), "Objs");
			GameObject uiRoot = Child(root, "UI Root (2D)");
			Camera(uiRoot, "Camera_UI_Bg", 0);
			Camera(uiRoot, "Camera_Popup", (int)UiUtil.LayerName.UI_Popup);
			int[] layersPerRow = { 5, 5, 5, 1, 1, 1 };
			for (int i = 0; i < layersPerRow.Length; i++)
				for (int j = 0; j < layersPerRow[i]; j++)
					Camera(uiRoot, string.Format("Camera_{0}_{1}", i, j), (int)Enum.Parse<UiUtil.LayerName>(string.Format("UI_{0}_{1}", i, j)));
			Child(uiRoot, "Pages");
			Child(root, "HeroModelPool");
			GameMgr gameMgr = Child(root, "GameMgr").AddComponent<GameMgr>();
			Loaded(gameMgr);
			gameMgr._runType = RunType;
			root.SetActive(true);
		}

		// Scene roots are built inactive, so Awake runs once the whole scene and its values are in place.
		static GameObject Root(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
			return go;
		}

		static GameObject Camera(GameObject parent, string name, int layer)
		{
			GameObject go = Child(parent, name);
			go.layer = layer;
			go.AddComponent<Camera>();
			return go;
		}

		// What Unity's scene loading gives a component's public fields: empty arrays, lists and strings rather than null.
		static void Loaded(MonoBehaviour mb)
		{
			foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(mb) != null || f.IsInitOnly) continue;
				if (f.FieldType.IsArray) f.SetValue(mb, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(string)) f.SetValue(mb, string.Empty);
				else if (typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType) f.SetValue(mb, Activator.CreateInstance(f.FieldType));
			}
		}
	}
}
