// Stand-in for UnityEngine.Resources: loads from Engine.ResourcesRoot; prefabs from .prefab files (PrefabFile), an untyped load with a .mat file is a Material, missing ones and art are blank placeholders, a missing sound clip is null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".csv", ".bytes" };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			if (cache.TryGetValue(key, out Object o) && o) return o;
			o = Make(path, type);
			if (!ReferenceEquals(o, null)) cache[key] = o;
			return o;
		}

		static Object Make(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				foreach (string ext in textExtensions)
				{
					string file = FindFile(path + ext);
					if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
				}
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(Object) && FindFile(path + ".mat") != null) type = typeof(Material);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				string prefab = FindFile(path + ".prefab");
				// A missing prefab gives a blank placeholder GameObject here; Unity returns null.
				GameObject go = prefab != null ? PrefabFile.Read(prefab, name) : new GameObject(name, true) { IsPlaceholder = true };
				return type == typeof(Object) || type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(AudioClip)) return null;	// a sound with no file is missing
			// Other missing assets also get a blank instance here, where Unity returns null.
			var blank = (Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}

		// Unity resolves resource paths without regard to case.
		static string FindFile(string relative)
		{
			string dir = Engine.ResourcesRoot;
			string[] parts = relative.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				string exact = Path.Combine(dir, parts[i]);
				bool last = i == parts.Length - 1;
				if (last ? File.Exists(exact) : Directory.Exists(exact)) { dir = exact; continue; }
				if (!Directory.Exists(dir)) return null;
				string found = null;
				foreach (string e in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
					if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
				if (found == null) return null;
				dir = found;
			}
			return dir;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var kv in new List<KeyValuePair<string, Object>>(cache))
				if (ReferenceEquals(kv.Value, assetToUnload)) cache.Remove(kv.Key);
		}
		public static void UnloadUnusedAssets() => cache.Clear();
	}
}
