// Stand-in game server: the game data it shares with the client, read from src/Resources (Db tables in the BinaryDBParser layout, the movie list).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public static class Tables
	{
		static string _root;

		/// <summary>src/Resources, found upward from the program's folder.</summary>
		public static string Root => _root ??= FindRoot();

		static string FindRoot()
		{
			for (string d = AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
				if (Directory.Exists(Path.Combine(d, "src", "Resources")))
					return Path.Combine(d, "src", "Resources");
			return Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		/// <summary>The rows of Db/name.bytes, each as column -> value.</summary>
		public static List<Dictionary<string, string>> Rows(string name)
		{
			using var br = new BinaryReader(File.OpenRead(Path.Combine(Root, "Db", name + ".bytes")));
			var cols = Enumerable.Range(0, br.ReadInt32()).Select(_ => br.ReadString()).ToList();
			for (int keys = br.ReadInt32(); keys > 0; keys--)
				br.ReadString();
			var rows = new List<Dictionary<string, string>>();
			for (int n = br.ReadInt32(); n > 0; n--)
			{
				var row = new Dictionary<string, string>();
				for (int i = 0, count = br.ReadInt32(); i < count; i++)
					row[cols[i]] = br.ReadString();
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>The movies the client downloads (MovieList.txt, one file name a line).</summary>
		public static IEnumerable<string> Movies() =>
			File.ReadAllText(Path.Combine(Root, "MovieList.txt")).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0);
	}
}
