// Not Unity API: the public entry that drives the stand-in engine (frame loop, scenes, reset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		internal static readonly List<(string name, bool additive)> pendingLevels = new List<(string, bool)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string resourcesRoot;

		public static Dictionary<string, Action> Scenes { get; } = new Dictionary<string, Action>();
		public static bool QuitRequested { get; internal set; }
		/// <summary>Exceptions thrown by scripts (Awake, Update, coroutines...), logged and kept as Unity would log them.</summary>
		public static List<Exception> Errors { get; } = new List<Exception>();
		public static IEnumerable<GameObject> Roots => roots.ToArray();
		/// <summary>Folder behind Application.persistentDataPath (PlayerPrefs, caches).</summary>
		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
		public static string ResourcesRoot
		{
			get => resourcesRoot ??= FindResources();
			set { resourcesRoot = value; Resources.cache.Clear(); }
		}
		static string FindResources()
		{
			for (string d = AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
				if (Directory.Exists(Path.Combine(d, "src", "Resources"))) return Path.Combine(d, "src", "Resources");
			return Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		public static void Frame()
		{
			DestroyDue();	// destroys asked for between frames (a click, a test) are done before this frame's scripts, as in Unity
			Time.Advance();
			var live = new List<MonoBehaviour>();
			foreach (GameObject root in roots.ToArray())
				foreach (Transform t in root.transform.SelfAndDescendants())
					if (t.gameObject.activeInHierarchy)
						foreach (Component c in t.gameObject.components) if (c is MonoBehaviour mb && mb.enabled) live.Add(mb);
			foreach (MonoBehaviour mb in live)
				if (!mb.started && Alive(mb))
				{
					mb.started = true;
					if (Call(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
				}
			foreach (MonoBehaviour mb in live) if (mb.started && Alive(mb)) Call(mb, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (!c.done && c.Ready()) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour mb in live) if (mb.started && Alive(mb)) Call(mb, "LateUpdate");
			DestroyDue();
			foreach (var level in pendingLevels.ToArray())
			{
				pendingLevels.Remove(level);
				if (!level.additive)
					foreach (GameObject root in roots.ToArray()) if (!root.keepOnLoad) DestroyNow(root);
				Application.loadedLevelName = level.name;
				if (Scenes.TryGetValue(level.name, out Action build)) build();
				else Console.WriteLine("Level '" + level.name + "' has no scene builder in Engine.Scenes");
			}
		}

		static void DestroyDue()
		{
			foreach (var d in pendingDestroy.ToArray())
				if (d.at <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
		}

		public static void Reset()
		{
			foreach (GameObject root in roots.ToArray())
				foreach (Transform t in root.transform.SelfAndDescendants()) { t.gameObject.destroyed = true; t.destroyed = true; }
			roots.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			pendingLevels.Clear();
			Resources.cache.Clear();
			Errors.Clear();
			Time.Reset();
			Input.keys.Clear();
			Application.dataPath = null;
			QuitRequested = false;
		}

		static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

		internal static object Call(MonoBehaviour mb, string method)
		{
			Type type = mb.GetType();
			if (!methods.TryGetValue((type, method), out MethodInfo m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(type, method)] = m;
			}
			if (m == null) return null;
			// a delegate rather than MethodInfo.Invoke, so the script's callers see no reflection frame (one whose type is null) on the stack
			if (!mb.messages.TryGetValue(method, out Func<object> call))
			{
				if (m.ReturnType == typeof(void)) { var action = (Action)Delegate.CreateDelegate(typeof(Action), mb, m); call = () => { action(); return null; }; }
				else call = (Func<object>)Delegate.CreateDelegate(typeof(Func<object>), mb, m);
				mb.messages[method] = call;
			}
			try { return call(); }
			catch (Exception e) { Report(e); return null; }
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			bool after = go.activeInHierarchy;
			if (before != after) Propagate(go, after);
		}
		static void Propagate(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (active) Wake(mb);
				else
				{
					if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
					foreach (Coroutine r in coroutines) if (r.owner == mb) r.done = true;
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf && !t.destroyed) Propagate(t.gameObject, active);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				go.transform.parent?.children.Remove(go.transform);
				roots.Remove(go);
				DestroyTree(go, active);
			}
			else if (obj is Component c && !(c is Transform))
			{
				DestroyComponent(c, c.gameObject != null && c.gameObject.activeInHierarchy);
				c.gameObject?.components.Remove(c);
			}
			else if (!(obj is Component)) obj.destroyed = true;
		}
		static void DestroyTree(GameObject go, bool active)
		{
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject, active && t.gameObject.activeSelf);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
			go.destroyed = true;
		}
		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb && mb.awoken)
			{
				if (active && mb.enabled) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}
	}
}
