using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// Every table key the game's code names (literally, by a popup index or through a key it composes) is a
// shipped row, in both copies of the table the game reads (Db/ and Db/en-us/), and every text the code formats values
// into carries the {n} the code passes.
public class DataKeyTests
{
	static readonly string Src = FindSrc();
	static readonly Dictionary<string, string> Code = Directory.GetFiles(Src, "*.cs", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllText);

	static string FindSrc()
	{
		for (string d = AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
			if (Directory.Exists(Path.Combine(d, "src", "Resources", "Db"))) return Path.Combine(d, "src");
		throw new DirectoryNotFoundException("src");
	}

	// A table as the game loads it (BinaryDBParser), from Db/ or its en-us copy.
	static readonly Dictionary<string, Table> Loaded = new Dictionary<string, Table>();
	static Table Load(string name, bool english)
	{
		string path = english ? "Db/en-us/" + name + "_en-us" : "Db/" + name;
		if (!Loaded.TryGetValue(path, out Table t))
		{
			t = new Table();
			if (File.Exists(Path.Combine(Src, "Resources", path + ".bytes"))) BinaryDBParser.BinaryKeyDBParser(name, path, t);
			Loaded[path] = t;
		}
		return t;
	}

	static IEnumerable<string> Copies(string table) =>
		File.Exists(Path.Combine(Src, "Resources", "Db", "en-us", table + "_en-us.bytes")) ? new[] { false, true }.Select(e => e ? "en-us" : "Db") : new[] { "Db" };

	static string Text(string table, string key, bool english, string col = "text")
	{
		Table t = Load(table, english);
		return t._rows.TryGetValue(key, out List<string> row) ? row[t._colNames.IndexOf(col)] : null;
	}

	// The argument list of the call whose "(" is at open: top-level arguments, with strings, chars and nested brackets kept whole.
	static List<string> Args(string s, int open)
	{
		var args = new List<string>();
		int depth = 0, start = open + 1;
		for (int i = open; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '"' || c == '\'')
			{
				for (i++; i < s.Length && s[i] != c; i++) if (s[i] == '\\') i++;
				continue;
			}
			if (c == '(' || c == '[' || c == '{') depth++;
			else if (c == ')' || c == ']' || c == '}')
			{
				if (--depth == 0) { args.Add(s.Substring(start, i - start).Trim()); return args; }
			}
			else if (c == ',' && depth == 1) { args.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
		}
		return args;
	}

	static IEnumerable<(string File, Match Match)> Find(string pattern) =>
		Code.SelectMany(kv => Regex.Matches(kv.Value, pattern).Cast<Match>().Select(m => (Path.GetFileName(kv.Key), m)));

	// A table named by a literal, TableData.DB's constant or TextUI's dbName.
	const string TableArg = @"(?:""(db_\w+)""|TableData\.DB\.(\w+)|(dbName))";

	static string TableOf(Match m) => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? "db_" + m.Groups[2].Value : "db_text_ui";

	// Keys written as literals at the call: TableData.Get*/IsExist/GetTableList(table, "key") and HtUILabelTextUtil.GetText("key").
	static IEnumerable<(string Table, string Key, string Where)> LiteralKeys() =>
		Find(@"TableData\.(?:GetStr|GetInt|GetFloat|GetObj|IsExist|GetTableList)\s*\(\s*" + TableArg + @"\s*,\s*""([^""]*)""\s*[,)]")
			.Select(x => (TableOf(x.Match), x.Match.Groups[4].Value, x.File))
		.Concat(Find(@"HtUILabelTextUtil\.GetText\s*\(\s*""([^""]+)""").Select(x => ("db_text_ui", x.Match.Groups[1].Value, x.File)));

	// A constant the code names for a popup index: a literal, or an enum value or constant of the game's types.
	static readonly Assembly Game = typeof(BasicMsgBox).Assembly;
	static int? Constant(string expr)
	{
		expr = Regex.Replace(expr, @"^\(int\)\s*", "").Trim();
		if (int.TryParse(expr, out int n)) return n;
		int dot = expr.LastIndexOf('.');
		if (dot < 0) return null;
		string typeName = expr.Substring(0, dot);
		Type type = Game.GetTypes().FirstOrDefault(t => t.FullName.Replace('+', '.') is string n && (n == typeName || n.EndsWith("." + typeName)));
		FieldInfo f = type?.GetField(expr.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		return f == null ? null : Convert.ToInt32(f.GetValue(null));
	}

	// The popup calls: BasicMsgBox.Activate/ActiveConfirm/ActiveBasicConfirm/ActiveResultConfirm(handler, index, values...).
	static IEnumerable<(int Index, string Values, string File, string Body, int At)> PopupCalls()
	{
		foreach (var kv in Code)
			foreach (Match m in Regex.Matches(kv.Value, @"_basicMsgBox\s*\.\s*(?:Activate|ActiveConfirm|ActiveBasicConfirm|ActiveResultConfirm)\s*\("))
			{
				List<string> args = Args(kv.Value, m.Index + m.Length - 1);
				if (args.Count < 2 || Constant(args[1]) is not int index) continue;
				yield return (index, args.Count > 2 && !args[2].StartsWith("customData") ? args[2] : "null", Path.GetFileName(kv.Key), kv.Value, m.Index);
			}
	}

	// How many values a popup call hands its text: an array written at the call or the nearest one assigned to its variable before it
	// (trailing nulls hand nothing).
	static int ValueCount(string values, string body, int at)
	{
		if (Regex.IsMatch(values, @"^(null|\(string\[\]\)\s*null)$")) return 0;
		string array = values;
		if (Regex.IsMatch(values, @"^\w+$"))
		{
			Match decl = Regex.Matches(body.Substring(0, at), @"\b" + values + @"\s*=\s*(new\s+string\s*\[[^\]]*\]\s*(\{[^}]*\})?|\{[^}]*\})").Cast<Match>().LastOrDefault();
			if (decl == null) return -1;
			array = decl.Groups[1].Value;
		}
		if (array.IndexOf('{') is int brace && brace >= 0)
			return Args(array, brace).AsEnumerable().Reverse().SkipWhile(v => v == "null").Count();
		Match size = Regex.Match(array, @"new\s+string\s*\[\s*(\d+)\s*\]");
		return size.Success ? int.Parse(size.Groups[1].Value) : -1;
	}

	// Keys the code composes or passes through a variable, each with the file and the text that names it there.
	static readonly (string Table, string File, string Named, string[] Keys)[] Composed =
	{
		("db_npc", "ShopGamblePage.cs", "\"gamble_enter_{0}\",randomNum", Range("gamble_enter_", 1, 3)),	// Random.Range(1, 4)
		("db_npc", "ShopGambleItemPage.cs", "\"gamble_reset_{0}\", txtnum", Range("gamble_reset_", 1, 2)),
		("db_npc", "ShopHeroPicPage.cs", "\"picture_enter_{0}\", speachRand", Range("picture_enter_", 1, 3)),
		("db_npc", "ItemEnchantPage.cs", "\"blacksmith_enter_{0}\", speechRandNum", Range("blacksmith_enter_", 1, 3)),
		("db_npc", "ItemEnchantPage.cs", "\"blacksmith_reset_{0}\", speechRandNum", Range("blacksmith_reset_", 1, 2)),
		("db_npc", "ItemEnchantPage.cs", "string.Format(\"blacksmith_standby\")", new[] { "blacksmith_standby" }),
		("db_npc", "ItemExtractPage.cs", "\"blacksmith_extract_{0}\", speakKey", Range("blacksmith_extract_", 1, 2)),
		("db_npc", "ItemPolishPage.cs", "\"blacksmith_polish_{0}\", npcTalkNum", Range("blacksmith_polish_", 1, 2)),
		("db_notification", "NotificationManager.cs", "AddNotification(date, ContentID.", Range("", 1, 5)),	// the ContentIDs it schedules
		("db_text_ui", "AdvancedArenaRank.cs", "\"advanced_arena_league_{0}\", tier", Range("advanced_arena_league_", 1, 8)),	// AdvancedArenaData.Tier
		("db_text_ui", "AdvancedArenaPromotion.cs", "\"advanced_arena_tier_{0}\", (int)afterTier", Range("advanced_arena_tier_", 1, 8)),
		("db_text_ui", "CommonUnit.cs", "\"advanced_arena_unit_{0}\", unitId", Range("advanced_arena_unit_", 1, 3)),
		("db_text_ui", "ItemUtil.cs", "\"arm_type_{0}\", armType", Range("arm_type_", 1, 9)),	// HeroDB.ArmType
		("db_text_ui", "HeroNaviPage.cs", "{\"text_sort_grade\", \"text_sort_name\", \"text_sort_recall\"}", new[] { "text_sort_grade", "text_sort_name", "text_sort_recall" }),
		("db_advanced_arena", "AdvancedArenaRecordCell.cs", "\"record_{0}\", (int)record.BattleResult", Range("record_", 1, 4)),	// AdvancedArenaData.Result
		("db_advanced_arena", "AdvancedArenaRewardIcon.cs", "\"advanced_arena_reward_icon_{0}\", idx", Range("advanced_arena_reward_icon_", 1, 8)),
		("db_advanced_arena", "AdvancedArenaRewardIcon.cs", "\"advanced_arena_condition_{0}\", idx", Range("advanced_arena_condition_", 1, 8)),
	};

	static string[] Range(string prefix, int from, int to) => Enumerable.Range(from, to - from + 1).Select(i => prefix + i).ToArray();

	// Keys held in variables: the literals assigned to them where they are chosen.
	static IEnumerable<(string Table, string Key, string Where)> AssignedKeys() =>
		Find(@"msgId\s*=\s*""(event_msg_\w+)""").Select(x => ("db_text_ui", x.Match.Groups[1].Value, x.File))
		.Concat(Find(@"return\s+""(item_subtype_\d+)""").Select(x => ("db_text_ui", x.Match.Groups[1].Value, x.File)))
		.Concat(Find(@"statNameStr\s*=\s*""(class_\w+)""").Select(x => ("db_text_ui", x.Match.Groups[1].Value, x.File)));

	// The popup rows the code names: by its popup calls, PopupMsg_*, a literal key, or a variable set to one of them.
	static IEnumerable<(string Table, string Key, string Where)> PopupKeys() =>
		PopupCalls().Select(p => ("db_popupString", p.Index.ToString(), p.File))
			.Concat(Find(@"PopupMsg_\w+\(\s*(\d+)\s*\)").Select(x => ("db_popupString", x.Match.Groups[1].Value, x.File)))
			.Concat(LiteralKeys().Where(k => k.Table == "db_popupString"))
			.Concat(new[] { "37", "38", "39" }.Select(k => ("db_popupString", k, "ShopHeroPicPage.cs")))	// msgID by picture kind
			.Concat(new[] { "114", "135" }.Select(k => ("db_popupString", k, "HeroPageLevelUp.cs")))	// the level cap's title
			.Concat(new[] { "901", "903", "904" }.Select(k => ("db_popupString", k, "Util.cs")));	// Util.MsgBox's msgCode

	// Classes the game never creates: their popup calls are never made.
	static readonly string[] NeverCreated = { "ShopItemNormalPage.cs", "ShopItemLostPage.cs" };

	[Fact]
	public void EveryKeyTheCodeNamesIsAShippedRowInEachCopyTheGameReads()
	{
		var keys = LiteralKeys().Concat(AssignedKeys()).ToList();
		foreach (var c in Composed)
		{
			Assert.True(Code.Any(kv => Path.GetFileName(kv.Key) == c.File && kv.Value.Contains(c.Named)), c.File + " no longer names " + c.Named);
			keys.AddRange(c.Keys.Select(k => (c.Table, k, c.File)));
		}
		keys.AddRange(PopupKeys());
		Assert.True(keys.Count > 400, keys.Count + " keys");

		var missing = keys.SelectMany(k => Copies(k.Table).Where(copy => !Load(k.Table, copy == "en-us")._rows.ContainsKey(k.Key)).Select(copy => copy + "/" + k.Table + " " + k.Key + " (" + k.Where + ")"))
			.Distinct().ToList();
		Assert.Empty(missing);
	}

	// A text that reads as its own key, "0" or nothing is not a text.
	[Fact]
	public void TheTextsTheCodeNamesAreWordsNotTheirKeys()
	{
		var keys = LiteralKeys().Concat(AssignedKeys()).Where(k => k.Table == "db_text_ui" || k.Table == "db_npc" || k.Table == "db_advanced_arena" || k.Table == "db_notification")
			.Concat(Composed.SelectMany(c => c.Keys.Select(k => (c.Table, k, c.File))));
		var blank = keys.Where(k => Text(k.Item1, k.Item2, true) is string t && (t == k.Item2 || t == "0" || t.Trim() == ""))
			.Select(k => k.Item1 + " " + k.Item2).Distinct().ToList();
		Assert.Empty(blank);

		// a popup row the code names says what it is for, not "Message N"; the pages that label their own two buttons from a row get both
		var placeholders = PopupKeys().SelectMany(k => Copies(k.Table).Select(copy => (k, copy, text: Text(k.Table, k.Key, copy == "en-us"))))
			.Where(x => x.text == null || x.text.Trim() == "" || Regex.IsMatch(x.text, @"^Message \d+"))
			.Select(x => x.copy + " " + x.k.Key + " (" + x.k.Where + "): " + x.text).Distinct().ToList();
		Assert.Empty(placeholders);
		foreach (string key in new[] { "120", "121", "122", "130" })	// Hero.cs, DgResultHeroUi.cs, DgDailyCherryAcuqireUi.cs
			Assert.True(Text("db_popupString", key, true, "button1") != "" && Text("db_popupString", key, true, "button2") != "", key);
	}

	[Fact]
	public void EveryTextTheCodeFormatsCarriesThePlaceholdersOfTheValuesPassed()
	{
		var wants = new List<(string Table, string Key, int Count, string Where)>();
		// string.Format(TableData.GetStr(table, "key", ...), values...)
		foreach (var kv in Code)
			foreach (Match m in Regex.Matches(kv.Value, @"\b[Ss]tring\.Format\s*\(\s*TableData\.GetStr\s*\(\s*" + TableArg + @"\s*,\s*""([^""]+)"""))
				wants.Add((TableOf(m), m.Groups[4].Value, Args(kv.Value, kv.Value.IndexOf('(', m.Index)).Count - 1, Path.GetFileName(kv.Key)));
		// a text read into a variable first, then formatted
		wants.Add(("db_text_ui", "title_ranker", 1, "AdvancedArenaRank.cs"));
		wants.Add(("db_advanced_arena", "advanced_arena_total_actor_count", 1, "AdvancedArenaBattleResult.cs"));
		wants.Add(("db_advanced_arena", "advanced_arena_promotion_text", 1, "AdvancedArenaPromotion.cs"));
		wants.Add(("db_advanced_arena", "advanced_arena_demotion_text", 1, "AdvancedArenaDemotion.cs"));
		wants.Add(("db_advanced_arena", "lock_warning_2", 2, "PvPLobbyPage.cs"));
		wants.AddRange(Find(@"msgId\s*=\s*""(event_msg_\w+)""").Select(x => ("db_text_ui", x.Match.Groups[1].Value, 3, x.File)));	// level, name, hero or item
		wants.Add(("db_text_ui", "event_msg_HERO_GRADE_UP", 3, "ChatUtil.cs"));
		wants.Add(("db_text_ui", "event_msg_ITEM_RAID_FRIEND", 5, "ChatUtil.cs"));
		wants.AddRange(new[] { ("91", "ShopGoldPage.cs"), ("92", "ShopSilverPage.cs"), ("93", "ShopFoodPage.cs"), ("98", "ShopScochStonePage.cs"), ("130", "DgDailyCherryAcuqireUi.cs") }
			.Select(k => ("db_popupString", k.Item1, 1, k.Item2)));	// the amount bought, the cherries gathered
		// popup texts with the values their callers hand them, and no placeholder a caller leaves unfilled (it would show as "{0}")
		// (a row two callers share carries only the values both pass: message 44's PvP result names the player, the wanted helper no one)
		var unfilled = new List<string>();
		var calls = PopupCalls().Where(p => !NeverCreated.Contains(p.File)).Select(p => (p, n: ValueCount(p.Values, p.Body, p.At))).ToList();
		foreach (var (p, n) in calls)
		{
			Assert.True(n >= 0, p.File + ": values of popup " + p.Index + " not found: " + p.Values);
			if (n > 0 && calls.All(c => c.p.Index != p.Index || c.n >= n)) wants.Add(("db_popupString", p.Index.ToString(), n, p.File));
			if (Text("db_popupString", p.Index.ToString(), true) is string text && Regex.Matches(text, @"\{(\d+)").Any(m => int.Parse(m.Groups[1].Value) >= n))
				unfilled.Add(p.Index + " (" + p.File + " passes " + n + "): " + text);
		}
		Assert.Empty(unfilled);
		Assert.Contains(wants, w => w.Table == "db_popupString" && w.Key == "27" && w.Count == 2);

		var lacking = wants.SelectMany(w => Copies(w.Table).Select(copy => (w, text: Text(w.Table, w.Key, copy == "en-us"))))
			.Where(x => x.text == null || Enumerable.Range(0, x.w.Count).Any(i => !Regex.IsMatch(x.text, @"\{" + i + @"(:[^}]*)?\}")))
			.Select(x => x.w.Table + " " + x.w.Key + " wants {0}..{" + (x.w.Count - 1) + "} (" + x.w.Where + "): " + x.text).Distinct().ToList();
		Assert.Empty(lacking);
	}
}
