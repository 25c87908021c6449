// Part of the Unity player stand-in: the tool scenes played as in the editor (the data folder as the project folder), and the
// commands that stand in for the keyboard and the editor: key (a key held for N frames), set (an inspector field), call (a public
// method, as an editor script not in src calls it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using UnityEngine;

namespace Player
{
	public static partial class Host
	{
		// The data folder is the editor's project folder and the working folder: Assets (Application.dataPath) with the project's
		// resources linked under Assets/Pj1/Embed/Resources, where the art folders the tools list (not shipped) hold a blank prefab
		// for each name the game's data gives, and Assets/StreamingAssets with copies of the XML files the tools edit.
		static string ToolScene(string scene)
		{
			if (!Scenes.ToolSceneNames.Contains(scene)) throw new ArgumentException("no tool scene " + scene + " (" + string.Join(", ", Scenes.ToolSceneNames) + ")");
			string data = Engine.PersistentDataPath, assets = Path.Combine(data, "Assets"), streaming = Path.Combine(assets, "StreamingAssets");
			string resources = Path.Combine(assets, "Pj1", "Embed", "Resources");
			Directory.CreateDirectory(resources);
			foreach (string entry in Directory.GetFileSystemEntries(Engine.ResourcesRoot))
			{
				string link = Path.Combine(resources, Path.GetFileName(entry));
				if (Directory.Exists(link) || File.Exists(link)) continue;
				if (Directory.Exists(entry)) Directory.CreateSymbolicLink(link, entry);
				else File.CreateSymbolicLink(link, entry);
			}
			var viewer = new XmlDocument();
			viewer.Load(Path.Combine(Engine.ResourcesRoot, "HeroActionViewer.xml"));
			BlankPrefabs(Path.Combine(resources, "Hero"), Scenes.HeroCodes().Select(code => "Hero_" + code));
			BlankPrefabs(Path.Combine(resources, "BattleFx_temp"), viewer.SelectNodes("//@fx_name|//fx/@name").Cast<XmlNode>().Select(a => a.Value));
			Directory.CreateDirectory(streaming);
			foreach (string file in new[] { "HeroActionViewer.xml", "MapStoryViewer.xml", "BattleFxList.xml" })
				if (!File.Exists(Path.Combine(streaming, file))) File.Copy(Path.Combine(Engine.ResourcesRoot, file), Path.Combine(streaming, file));
			Directory.SetCurrentDirectory(data);
			Application.dataPath = assets;
			Scenes.RegisterTools();
			return scene;
		}

		static void BlankPrefabs(string folder, IEnumerable<string> names)
		{
			Directory.CreateDirectory(folder);
			foreach (string name in names.Where(n => n.Length > 0).Distinct())
				if (!File.Exists(Path.Combine(folder, name + ".prefab"))) File.WriteAllText(Path.Combine(folder, name + ".prefab"), "<GameObject name=\"" + name + "\"/>\n");
		}

		static string Tool(List<string> words)
		{
			try
			{
				switch (words[0])
				{
				case "key":
					if (words.Count < 2) return "key KEY [N] (KEY+KEY holds both)";
					int frames = words.Count > 2 ? int.Parse(words[2]) : 1;
					foreach (string key in words[1].Split('+')) Input.Press(Enum.Parse<KeyCode>(key, true), frames);
					return Frames(frames + 1);
				case "set":
					if (words.Count != 4) return "set PATH FIELD VALUE";
					return SetField(words[1], words[2], words[3]);
				default:
					if (words.Count < 3) return "call PATH|CLASS METHOD [ARG ...]";
					return CallMethod(words[1], words[2], words.Skip(3).ToArray());
				}
			}
			catch (TargetInvocationException e)
			{
				Engine.Errors.Add(e.InnerException);
				Console.WriteLine(e.InnerException);
				return "script error: " + e.InnerException.Message;
			}
		}

		// An inspector field (or property) of a component of the object at path, as the editor sets it before Play.
		static string SetField(string path, string field, string value)
		{
			GameObject go = Resolve(path) ?? throw new ArgumentException("no active object at " + path);
			foreach (Component c in go.GetComponents<Component>())
			{
				MemberInfo m = (MemberInfo)c.GetType().GetField(field) ?? c.GetType().GetProperty(field);
				if (m == null) continue;
				if (m is FieldInfo f) f.SetValue(c, Arg(value, f.FieldType));
				else ((PropertyInfo)m).SetValue(c, Arg(value, ((PropertyInfo)m).PropertyType));
				return "set " + c.GetType().Name + "." + field + " = " + value;
			}
			return "no field " + field + " on " + PathOf(go);
		}

		// A public method of a component of the object at path, or of a new instance of the game's class of that name, with its
		// arguments typed by the method's parameters; the arguments left out take their defaults.
		static string CallMethod(string pathOrClass, string method, string[] args)
		{
			GameObject go = Resolve(pathOrClass);
			IEnumerable<object> targets = go != null ? go.GetComponents<Component>()
				: typeof(GameMgr).Assembly.GetType(pathOrClass) is Type t && !typeof(Component).IsAssignableFrom(t) ? new[] { Activator.CreateInstance(t) }
				: throw new ArgumentException("no active object or class " + pathOrClass);
			foreach (object target in targets)
				foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) continue;
					object result = m.Invoke(target, ps.Select((p, i) => i < args.Length ? Arg(args[i], p.ParameterType) : p.DefaultValue).ToArray());
					return "called " + target.GetType().Name + "." + method + (m.ReturnType == typeof(void) ? "" : ": " + result);
				}
			return "no method " + method + " taking " + args.Length + " arguments on " + pathOrClass;
		}

		// A typed argument: text, a number, a bool or an enum name; the object (or its component) at a path; or a value built by a public
		// constructor from its comma-separated arguments (a BtPos: 1,0).
		static object Arg(string text, Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Resolve(text) ?? throw new ArgumentException("no active object at " + text);
				return type == typeof(GameObject) ? go : go.GetComponent(type) ?? throw new ArgumentException("no " + type.Name + " on " + text);
			}
			string[] parts = text.Split(',');
			ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length) ?? throw new ArgumentException("no " + type.Name + " from " + text);
			return ctor.Invoke(ctor.GetParameters().Select((p, i) => Arg(parts[i], p.ParameterType)).ToArray());
		}

		// In a tool scene every active object is listed, with the animation it plays, a camera's size when not 1 and its position when not at
		// the origin.
		static bool ToolLine(GameObject go, StringBuilder line)
		{
			if (!Scenes.ToolSceneNames.Contains(Application.loadedLevelName)) return false;
			foreach (SkeletonAnimation c in go.GetComponents<SkeletonAnimation>())
				if (c.state.GetCurrent(0)?.Animation is Spine.Animation a) line.Append(" anim=\"" + a.Name + "\"");
			foreach (SmoothMoves.BoneAnimation c in go.GetComponents<SmoothMoves.BoneAnimation>())
				if (typeof(SmoothMoves.BoneAnimation).GetField("_clip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c) is string clip) line.Append(" anim=\"" + clip + "\"");
			foreach (Camera c in go.GetComponents<Camera>())
				if (c.orthographicSize != 1f) line.Append(" size=" + c.orthographicSize.ToString("0.00", CultureInfo.InvariantCulture));
			if (go.transform.position != Vector3.zero) line.Append(" pos=" + go.transform.position);
			return true;
		}
	}
}
