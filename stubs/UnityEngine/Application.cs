// Stand-in for UnityEngine.Application: level loading through Engine.Scenes, paths, platform, quit.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) => Engine.pendingLevels.Add((name, false));
		public static void LoadLevelAdditive(string name) => Engine.pendingLevels.Add((name, true));

		static string _dataPath;
		/// <summary>Settable here, not in Unity: the Player's tool scenes put it in their data folder; null gives back the folder above Resources.</summary>
		public static string dataPath { get => _dataPath ?? Path.GetDirectoryName(Engine.ResourcesRoot.TrimEnd('/')); set => _dataPath = value; }
		public static string persistentDataPath => Directory.CreateDirectory(Engine.PersistentDataPath).FullName;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
		public static void Quit() => Engine.QuitRequested = true;
	}
}
