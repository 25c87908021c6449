// Stand-in for the Unity player: settings, the first scene, the frame loop and typed commands (frames, click, type, slide, pick, pause, resume, key, set, call, screen, quit).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
	public class Settings
	{
		public string Server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		public GameMgr.RunType RunType = Enum.Parse<GameMgr.RunType>(Environment.GetEnvironmentVariable("PLAYER_RUN_TYPE") ?? "Online");
		public string Data = Environment.GetEnvironmentVariable("PLAYER_DATA");
		public bool SkipTutorial = Environment.GetEnvironmentVariable("GAME_SERVER_SKIP_TUTORIAL") == "1";
		public float Fps = float.Parse(Environment.GetEnvironmentVariable("PLAYER_FPS") ?? "30", System.Globalization.CultureInfo.InvariantCulture);
		public string Log = Environment.GetEnvironmentVariable("PLAYER_LOG");
		public BuildConfig.Platform Platform = Enum.Parse<BuildConfig.Platform>(Environment.GetEnvironmentVariable("PLAYER_PLATFORM") ?? "iPhone");
		public BuildConfig.Config Config = Enum.Parse<BuildConfig.Config>(Environment.GetEnvironmentVariable("PLAYER_CONFIG") ?? "RELEASE");
		public string Scene = Environment.GetEnvironmentVariable("PLAYER_SCENE");
		public string Script;

		public static Settings Parse(string[] args)
		{
			var s = new Settings();
			for (int i = 0; i < args.Length; i++)
				switch (args[i])
				{
				case "--server": s.Server = args[++i]; break;
				case "--run-type": s.RunType = Enum.Parse<GameMgr.RunType>(args[++i]); break;
				case "--data": s.Data = args[++i]; break;
				case "--skip-tutorial": s.SkipTutorial = true; break;
				case "--start-level": case "--sale": case "--season-end": case "--notices": case "--event-bonuses": case "--coupons": case "--maintenance": case "--min-version": case "--blocked": case "--client-version":
					Environment.SetEnvironmentVariable("GAME_SERVER_" + args[i].Substring(2).Replace('-', '_').ToUpperInvariant(), args[++i]); break;	// the in-process server's operator settings (Operator.cs; the client version Server.cs)
				case "--fps": s.Fps = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
				case "--log": s.Log = args[++i]; break;
				case "--platform": s.Platform = Enum.Parse<BuildConfig.Platform>(args[++i]); break;
				case "--config": s.Config = Enum.Parse<BuildConfig.Config>(args[++i]); break;
				case "--scene": s.Scene = args[++i]; break;
				default: s.Script = args[i]; break;
				}
			return s;
		}
	}

	public static partial class Host
	{
		static float _fps;
		static bool _ownServer;
		static string _tempData;

		/// <summary>Starts the server stand-in unless an address is given, points ServerIP at it and loads the first scene.</summary>
		public static string Boot(Settings s)
		{
			_fps = s.Fps;
			_ownServer = string.IsNullOrEmpty(s.Server);
			string server = _ownServer ? GameServer.Server.Start(0, s.SkipTutorial) : s.Server.TrimEnd('/');
			if (_ownServer) GameServer.Server.Log = line => Console.WriteLine("[server] " + line);
			_tempData = s.Data == null ? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N")) : null;
			// as on the device, an iPhone build's persistent data is the Documents folder of the app's folder, an Android build's its files folder
			string data = s.Data ?? _tempData;
			Engine.PersistentDataPath = s.Scene != null ? data : s.Platform == BuildConfig.Platform.iPhone ? Path.Combine(data, "Documents") : s.Platform == BuildConfig.Platform.Android ? Path.Combine(data, "files") : data;
			ServerIP._cdnAddress = ServerIP._serverAddress = ServerIP._qaServerAddress = ServerIP._reviewiOSServerAddress = ServerIP._reviewAndroidServerAddress =
				ServerIP._testServerAddress = ServerIP._devServerAddress = ServerIP._rimbaudServerAddress = ServerIP._jkkwonServerAddress = ServerIP._devJkkwonServerAddress =
				ServerIP.kGlobalCloudURL = ServerIP.kAsiaCloudURL = ServerIP.kKoreaCloudURL = ServerIP.kChinaCloudURL = ServerIP.kJapanCloudURL = server;
			ServerIP._movicAddress = server + "/Movie";
			ServerIP._cdsAddress = server + "/mcc/mcc_check_v2.php?";
			if (s.Scene != null) s.Platform = BuildConfig.Platform.Unity;	// a tool scene plays as in the editor
			BuildConfig._platform = s.Platform;
			BuildConfig._config = s.Config;
			Caught.Clear();
			AppDomain.CurrentDomain.FirstChanceException -= OnFirstChance;
			AppDomain.CurrentDomain.FirstChanceException += OnFirstChance;
			BuildConfig.os = s.Platform == BuildConfig.Platform.iPhone ? "ios" : "android";
			Application.platform = s.Platform == BuildConfig.Platform.iPhone ? RuntimePlatform.IPhonePlayer : s.Platform == BuildConfig.Platform.Unity ? RuntimePlatform.OSXEditor : RuntimePlatform.Android;
			Scenes.RunType = s.RunType;
			Scenes.Register();
			// the tool and test run types start in the Game scene alone, as when it is played on its own
			bool intro = s.RunType == GameMgr.RunType.Online || s.RunType == GameMgr.RunType.Offline;
			if (s.RunType.ToString().StartsWith("BattleTest") && !Directory.Exists("BattleTest")) Directory.SetCurrentDirectory(Engine.ResourcesRoot);
			Application.LoadLevel(s.Scene != null ? ToolScene(s.Scene) : intro ? "Intro" : "Game");
			Engine.Frame();
			return server;
		}

		public static void Shutdown()
		{
			AppDomain.CurrentDomain.FirstChanceException -= OnFirstChance;
			if (_ownServer) GameServer.Server.Stop();
			if (_tempData != null && Directory.Exists(_tempData)) Directory.Delete(_tempData, true);
		}

		/// <summary>Runs one typed command and returns what it prints (null after quit).</summary>
		public static string Execute(string line)
		{
			List<string> words = Words(line);
			if (words.Count == 0) return string.Empty;
			try
			{
				switch (words[0])
				{
				case "frames": return Frames(words.Count > 1 ? int.Parse(words[1]) : 1);
				case "click":
					int before = Engine.Errors.Count + Caught.Count;	// those of the press itself count, as those of the frame after it
					string clicked = Click(string.Join(" ", words.Skip(1)));
					if (!clicked.StartsWith("clicked")) return clicked;
					Frames(1);	// the game takes one click a frame, as one finger gives
					int errors = Engine.Errors.Count + Caught.Count - before;
					return errors > 0 ? clicked + ", " + errors + " new script errors" : clicked;
				case "type":
					if (words.Count < 3) return "type PATH TEXT (quote a TEXT with blanks)";
					return Type(string.Join(" ", words.Skip(1).Take(words.Count - 2)), words[words.Count - 1]);
				case "slide":
					if (words.Count < 3) return "slide PATH VALUE (0 to 1)";
					return Slide(string.Join(" ", words.Skip(1).Take(words.Count - 2)), float.Parse(words[words.Count - 1], System.Globalization.CultureInfo.InvariantCulture));
				case "pick":
					if (words.Count < 3) return "pick PATH ITEM (quote an ITEM with blanks)";
					return Pick(string.Join(" ", words.Skip(1).Take(words.Count - 2)), words[words.Count - 1]);
				case "pause": return Pause(true);
				case "resume": return Pause(false);
				case "screen": return Screen();
				case "key": case "set": case "call": return Tool(words);
				case "quit": Application.Quit(); return null;
				default: return "unknown command: " + words[0] + " (frames N, click PATH, type PATH TEXT, slide PATH VALUE, pick PATH ITEM, pause, resume, key KEY [N], set PATH FIELD VALUE, call PATH|CLASS METHOD [ARG ...], screen, quit)";
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException)
			{
				return "bad command: " + e.Message;
			}
		}

		// Words split on blanks; "..." keeps blanks inside one word.
		static List<string> Words(string line)
		{
			var words = new List<string>();
			var w = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char c in line.Trim())
			{
				if (c == '"') { quoted = !quoted; any = true; }
				else if (c == ' ' && !quoted) { if (any) words.Add(w.ToString()); w.Clear(); any = false; }
				else { w.Append(c); any = true; }
			}
			if (any) words.Add(w.ToString());
			return words;
		}

		static string Frames(int n)
		{
			int errors = Engine.Errors.Count + Caught.Count;
			var clock = Stopwatch.StartNew();
			for (int i = 1; i <= n && !Engine.QuitRequested; i++)
			{
				Engine.Frame();
				if (_fps > 0)
				{
					int wait = (int)(i * 1000 / _fps - clock.ElapsedMilliseconds);
					if (wait > 0) Thread.Sleep(wait);
				}
			}
			return string.Format("frame {0}, {1} new script errors{2}", Time.frameCount, Engine.Errors.Count + Caught.Count - errors, Engine.QuitRequested ? ", application quit" : "");
		}

		/// <summary>Exceptions that GameMgr's own catch blocks end (its update, click and reply handling report or swallow them).</summary>
		public static readonly List<Exception> Caught = new List<Exception>();
		[ThreadStatic] static bool _inFirstChance;

		// At the throw, the frame whose catch clause will take the exception; one of GameMgr's (or its coroutines') is a script error.
		static void OnFirstChance(object sender, FirstChanceExceptionEventArgs e)
		{
			if (_inFirstChance) return;
			_inFirstChance = true;
			try
			{
				var trace = new StackTrace(1, true);
				foreach (StackFrame f in trace.GetFrames())
				{
					MethodBase m = f.GetMethod();
					int il = f.GetILOffset();
					IList<ExceptionHandlingClause> clauses = m?.GetMethodBody()?.ExceptionHandlingClauses;
					if (il < 0 || clauses == null || !clauses.Any(c => il >= c.TryOffset && il < c.TryOffset + c.TryLength
						&& (c.Flags == ExceptionHandlingClauseOptions.Filter || c.Flags == ExceptionHandlingClauseOptions.Clause && c.CatchType.IsInstanceOfType(e.Exception)))) continue;
					Type t = m.DeclaringType;
					while (t?.DeclaringType != null) t = t.DeclaringType;
					if (t == typeof(GameMgr))
					{
						Caught.Add(e.Exception);
						Console.WriteLine("Exception (caught in " + m.DeclaringType.Name + "." + m.Name + "): " + e.Exception.GetType() + ": " + e.Exception.Message + "\n" + trace);
					}
					return;
				}
			}
			finally { _inFirstChance = false; }
		}

		// A touch as NGUI delivers it to the collider's object.
		static string Click(string path)
		{
			GameObject go = Resolve(path);
			return go == null ? "no active object at " + path : Press(go);
		}

		/// <summary>A touch on go, as the click command gives it; a hidden object, or one that shows nothing to touch (`screen` does not list it), is refused.</summary>
		public static string Press(GameObject go)
		{
			if (!go.activeInHierarchy) return "not active: " + PathOf(go);
			Collider[] colliders = go.GetComponents<Collider>();
			if (colliders.Length > 0 && colliders.All(c => !c.enabled)) return "disabled: " + PathOf(go);
			StringBuilder line = Line(go);
			if (!ToolLine(go, line) && line.Length == 0) return "nothing to touch at " + PathOf(go);
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			return "clicked " + PathOf(go);
		}

		// A drag of the slider at path to value (0 to 1), released as NGUI releases it (its drag-finished callback runs).
		static string Slide(string path, float value)
		{
			GameObject go = Resolve(path);
			UISlider slider = go != null && go.activeInHierarchy ? go.GetComponent<UISlider>() : null;
			if (slider == null) return "no active UISlider at " + path;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			slider.value = value;
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "slid {0} to {1}", PathOf(go), slider.value);
		}

		// An item chosen from the popup list at path.
		static string Pick(string path, string item)
		{
			GameObject go = Resolve(path);
			UIPopupList list = go != null && go.activeInHierarchy ? go.GetComponent<UIPopupList>() : null;
			if (list == null) return "no active UIPopupList at " + path;
			if (!list.items.Contains(item)) return "no item " + item + " in " + PathOf(go) + " (" + string.Join(", ", list.items) + ")";
			list.value = item;
			return "picked " + item + " in " + PathOf(go);
		}

		// Unity's OnApplicationPause(paused) to every active object.
		static string Pause(bool paused)
		{
			var all = new List<GameObject>();
			foreach (GameObject root in Engine.Roots) Collect(root.transform, all);
			foreach (GameObject go in all) if (go.activeInHierarchy) go.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
			return paused ? "paused" : "resumed";
		}

		static void Collect(Transform t, List<GameObject> all)
		{
			if (!t.gameObject.activeInHierarchy) return;
			all.Add(t.gameObject);
			foreach (Transform c in t) Collect(c, all);
		}

		static string Type(string path, string text)
		{
			GameObject go = Resolve(path);
			UIInput input = go != null && go.activeInHierarchy ? go.GetComponent<UIInput>() : null;
			if (input == null) return "no active UIInput at " + path;
			input.value = text;
			input.Submit();
			return "typed into " + PathOf(go);
		}

		// The object at path, as a prefab or the game's code made it (nothing is made here). NAME#N names
		// the N-th (from 0) active child of that name under its parent.
		static GameObject Resolve(string path) => path.Contains('#') ? Indexed(path) : GameObject.Find(path);

		static GameObject Indexed(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			string[] names = parts.Select(p => p.Contains('#') ? p.Substring(0, p.LastIndexOf('#')) : p).ToArray();
			var all = new List<GameObject>();
			foreach (GameObject root in Engine.Roots) Collect(root.transform, all);
			foreach (GameObject go in all)
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				for (; i >= 0 && t != null && t.name == names[i]; i--, t = t.parent)
					if (parts[i] != names[i] && (t.parent == null || t.parent.Cast<Transform>().Where(c => c.name == t.name && c.gameObject.activeSelf).ToList().IndexOf(t).ToString() != parts[i].Substring(names[i].Length + 1))) break;
				if (i < 0 && (path[0] != '/' || t == null)) return go;
			}
			return null;
		}

		static string PathOf(GameObject go)
		{
			string path = string.Empty;
			for (Transform t = go.transform; t != null; t = t.parent) path = "/" + t.name + path;
			return path;
		}

		// The active UI: every active page, button and widget with its text, sprite or input value (empty ones left out).
		static string Screen()
		{
			var sb = new StringBuilder();
			foreach (GameObject root in Engine.Roots) List(root.transform, sb);
			return sb.ToString().TrimEnd('\n');
		}

		static void List(Transform t, StringBuilder sb)
		{
			GameObject go = t.gameObject;
			if (!go.activeInHierarchy) return;
			StringBuilder line = Line(go);
			if (ToolLine(go, line) || line.Length > 0 || t.parent?.name == "Pages") sb.Append(PathOf(go)).Append(line).Append('\n');
			foreach (Transform c in t) List(c, sb);
		}

		// What `screen` shows of an object: its label text, sprite, input value and whether it is a button.
		static StringBuilder Line(GameObject go)
		{
			var line = new StringBuilder();
			foreach (UILabel c in go.GetComponents<UILabel>()) if (!string.IsNullOrEmpty(c.text)) line.Append(" label=\"" + Escape(c.text) + "\"");
			foreach (UISprite c in go.GetComponents<UISprite>()) if (!string.IsNullOrEmpty(c.spriteName)) line.Append(" sprite=\"" + Escape(c.spriteName) + "\"");
			foreach (UIInput c in go.GetComponents<UIInput>()) line.Append(" input=\"" + Escape(c.value) + "\"");
			if (go.GetComponents<UIButton>().Length + go.GetComponents<UIImageButton>().Length + go.GetComponents<UIButtonMessage>().Length + go.GetComponents<UIEventListener>().Length > 0) line.Append(" [button]");
			return line;
		}

		static string Escape(string s) => (s ?? string.Empty).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"");
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			Settings s = Settings.Parse(args);
			TextWriter reply = Console.Out;
			if (s.Log != null) Console.SetOut(new StreamWriter(s.Log) { AutoFlush = true });
			TextReader input = s.Script != null ? new StreamReader(s.Script) : Console.In;
			bool echo = s.Script != null || Console.IsInputRedirected;
			reply.WriteLine("server " + Host.Boot(s) + ", run type " + s.RunType + ", platform " + s.Platform + ", data " + Engine.PersistentDataPath);
			for (string line; !Engine.QuitRequested && (line = input.ReadLine()) != null;)
			{
				if (echo && line.Trim().Length > 0) reply.WriteLine("> " + line);
				string answer = Host.Execute(line);
				if (!string.IsNullOrEmpty(answer)) reply.WriteLine(answer);
			}
			Host.Shutdown();
			return 0;
		}
	}
}
