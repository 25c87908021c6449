// Stand-in game server: the operator's data, read from settings (environment) at each start: the level new accounts
// start at, notices, event bonuses, coupons, the sale schedule, the arenas' season end, maintenance, the lowest client version served, blocked accounts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static class Operator
	{
		public static int StartLevel = 1;				// GAME_SERVER_START_LEVEL: user level of new accounts
		public static long SaleStart, SaleEnd;			// GAME_SERVER_SALE=FROM/TO: the limited and gechard sales (none when equal)
		// GAME_SERVER_SEASON_END=TIME: the end of the arenas' season (then every Handlers.SeasonLength); a week from the start by default
		public static string Maintenance;				// GAME_SERVER_MAINTENANCE=MAIN|SUB: the maintenance notice; every request answers server_check
		public static string MinVersion;				// GAME_SERVER_MIN_VERSION: older clients are answered invalid_version
		public static readonly HashSet<string> Blocked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);	// GAME_SERVER_BLOCKED=NAME,NID,...
		// The languages the game's text comes in (the client's language codes), each served the maintenance notice.
		public static readonly string[] Languages = { "ko", "zh-cn", "zh-tw", "en-us", "ja-jp" };
		public const int English = 4;	// notices' message language (the client's language index + 1)

		static string Env(string name) => Environment.GetEnvironmentVariable(name);

		/// <summary>A time as the settings give it: unix seconds or a UTC date ("2025-05-01", "2025-05-01T12:00").</summary>
		public static long Time(string s) => long.TryParse(s, out long t) ? t
			: DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUnixTimeSeconds();

		static (long From, long To) Window(string s, long from, long to)
		{
			var parts = s.Split('/');
			return parts.Length == 2 ? (Time(parts[0]), Time(parts[1])) : (from, to);
		}

		/// <summary>Reads the settings anew (a start clears what tests or an earlier start left).</summary>
		public static void Load()
		{
			long now = Accounts.Now;
			StartLevel = int.TryParse(Env("GAME_SERVER_START_LEVEL"), out int level) && level > 0 ? level : 1;
			(SaleStart, SaleEnd) = Window(Env("GAME_SERVER_SALE") ?? string.Empty, 0, 0);
			Handlers.SeasonEnd = Env("GAME_SERVER_SEASON_END") is string end ? Time(end) : now + Handlers.SeasonLength;
			Maintenance = Env("GAME_SERVER_MAINTENANCE");
			MinVersion = Env("GAME_SERVER_MIN_VERSION");
			Blocked.Clear();
			Blocked.UnionWith((Env("GAME_SERVER_BLOCKED") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
			// notices: TEXT|TEXT...
			Handlers.Notices.Clear();
			foreach (string text in (Env("GAME_SERVER_NOTICES") ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries))
				Handlers.Notices.Add(new XElement("notice", new XAttribute("id", Handlers.Notices.Count + 1),
					new XElement("message", new XAttribute("language", English), new XAttribute("message", text))));
			// event bonuses: KIND=N[,KIND=N...][@FROM/TO];... (kinds: exp_r silver_r chapter_food raid_r pvp_ticket), a week from the start by default
			Handlers.EventBonuses.Clear();
			foreach (string spec in (Env("GAME_SERVER_EVENT_BONUSES") ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				var (from, to) = Window(spec.Contains('@') ? spec.Substring(spec.IndexOf('@') + 1) : string.Empty, now, now + 7 * 86400);
				Handlers.EventBonuses.Add(new XElement("event_bonus", new XAttribute("start_datetime", from), new XAttribute("end_datetime", to),
					spec.Split('@')[0].Split(',').Select(k => k.Split('=')).Select(k => new XAttribute(k[0].Trim(), int.Parse(k[1])))));
			}
			// coupons: CODE=PRIZE:COUNT[:EVENT][@UNTIL];... (PRIZE: the prize code of a mail, 1 gold, 2 silver, 3 food, 4 friend points, 5 scoch stones); each its own event by default
			Handlers.Coupons.Clear();
			foreach (string spec in (Env("GAME_SERVER_COUPONS") ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				var p = spec.Split('@')[0].Split('=', ':');
				Handlers.Coupons[p[0].ToUpperInvariant()] = (p.Length > 3 ? int.Parse(p[3]) : 1000 + Handlers.Coupons.Count, spec.Contains('@') ? Time(spec.Split('@')[1]) : long.MaxValue,
					int.Parse(p[1]), int.Parse(p[2]));
			}
		}

		/// <summary>The reply to every game request while the operator holds one back: server_check, invalid_version, or null.</summary>
		public static string HoldBack(XElement input)
		{
			if (Maintenance != null)
				return "server_check";
			return MinVersion != null && Older((string)input.Element("version") ?? "0", MinVersion) ? "invalid_version" : null;
		}

		// Dotted versions compared part by part as numbers (a missing part is 0).
		static bool Older(string version, string than)
		{
			int[] a = version.Split('.').Select(x => int.TryParse(x, out int n) ? n : 0).ToArray(), b = than.Split('.').Select(x => int.TryParse(x, out int n) ? n : 0).ToArray();
			for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
				if (a.ElementAtOrDefault(i) != b.ElementAtOrDefault(i))
					return a.ElementAtOrDefault(i) < b.ElementAtOrDefault(i);
			return false;
		}

		public static bool IsBlocked(Account a) => Blocked.Contains(a.Nid.ToString()) || a.Name.Length > 0 && Blocked.Contains(a.Name);

		/// <summary>roitinecheck.xml: the maintenance notice in each language, or null when none is set.</summary>
		public static string RoutineCheck()
		{
			if (Maintenance == null)
				return null;
			var parts = Maintenance.Split('|');
			return new XElement("routinecheck", Languages.Select(l => new XElement("type", new XAttribute("language", l),
				new XAttribute("maindata", parts[0]), new XAttribute("subdata", parts.Length > 1 ? parts[1] : string.Empty)))).ToString(SaveOptions.DisableFormatting);
		}

		public static bool SaleOn => SaleStart <= Accounts.Now && Accounts.Now < SaleEnd;
	}
}
