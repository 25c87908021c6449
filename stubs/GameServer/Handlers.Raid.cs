// Stand-in game server: the wanted raid boss (raids that appear on a map clear, helpers, the chain of battles and its prize) and the tamper report.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public class Raid { public int Ep, Lv, Type; public long Expire; }
	public class RaidFight { public Raid Raid; public List<int> Helpers = new List<int>(); }

	public static partial class Handlers
	{
		public const int RaidFoodCost = 5, RaidLife = 3 * 3600, HelperCool = 1800, HelperPoint = 10;
		// db_wanted silver of ep_lv_type (gen.py writes the same)
		public static int RaidSilver(int lv, int type) => 1000 * lv + 500 * type;

		static partial void RegisterRaid()
		{
			Table["raid_info"] = (true, RaidInfo);
			Table["raid_friend_list"] = (true, r => HelperList(r, "raid_friend_list", r.Acc.Friends.Select(Accounts.Get)));
			Table["raid_friend_recommend_list"] = (true, r => HelperList(r, "raid_friend_recommend_list",
				Accounts.All.Where(x => x != r.Acc && x.Name.Length > 0 && !r.Acc.Friends.Contains(x.Nid)).OrderBy(x => Math.Abs(x.Level - r.Acc.Level)).Take(10)));
			Table["raid_battle_start"] = (true, RaidBattleStart);
			Table["raid_battle_end"] = (true, RaidBattleEnd);
			Table["secure_type_report"] = (true, r => "success");
			// the clear of a chapter at level 1+ raises that level's boss if none is out (camp_initialize lists the live ones)
			var clear = Table["map_clear"].Run;
			Table["map_clear"] = (true, r =>
			{
				string res = clear(r);
				var run = r.Acc.Run;
				if (res == "success" && run.Level >= 1 && LiveRaids(r.Acc).All(x => x.Ep != run.Episode || x.Lv != run.Level))
				{
					var raid = new Raid { Ep = run.Episode, Lv = run.Level, Type = (run.Chapter - 1) % 3 + 1, Expire = Accounts.Now + RaidLife };
					r.Acc.Raids.Add(raid);
					r.Add(RaidList(new[] { raid }));
				}
				return res;
			});
		}

		static List<Raid> LiveRaids(Account a)
		{
			a.Raids.RemoveAll(x => x.Expire <= Accounts.Now);
			return a.Raids;
		}

		static XElement RaidList(IEnumerable<Raid> raids) => new XElement("raid_info", raids.Select(x => new XElement("raid", At("episode", x.Ep), At("level", x.Lv), At("type", x.Type), At("expired_date", x.Expire))));

		static Raid RaidOf(Request r, string php) => LiveRaids(r.Acc).FirstOrDefault(x => r.Attr(php, "episode") == x.Ep.ToString() && r.Attr(php, "level") == x.Lv.ToString());

		// The boss's three teams (the last one holds the boss): (hero id, code, level, x, y), leader first.
		static List<List<(int Id, int Code, int Level, int X, int Y)>> BossTeams(Raid x) => Enumerable.Range(0, 3).Select(t =>
			Codes.Heroes.Take(t + 1).Select((code, i) => (100 * (t + 1) + i + 1, code, 5 * x.Lv + 2 * t + x.Type, i % 2, i)).ToList()).ToList();

		static string RaidInfo(Request r)
		{
			var raid = RaidOf(r, "raid_info");
			if (raid == null || r.Attr("raid_info", "type") != raid.Type.ToString())
				return "not_exist";
			r.Add(new XElement("raid_info", new XElement("monster_teams", BossTeams(raid).Select(t => new XElement("team", At("leader_hero_id", t[0].Id),
					t.Select(h => new XElement("hero", At("id", h.Id), At("code", h.Code), At("level", h.Level), At("x", h.X), At("y", h.Y)))))),
				new XElement("prizes", new XElement("prize", At("type", 2), At("param1", RaidSilver(raid.Lv, raid.Type))))));
			return "success";
		}

		// Level of a helper's ace team as the page counts it: the heroes' levels over five, at least 1.
		static int TeamLevel(Account a) => Math.Max(1, AceTeam(a).Slots.Sum(s => HeroOf(a, s.HeroId).Level) / 5);

		static string HelperList(Request r, string name, IEnumerable<Account> helpers)
		{
			r.Add(new XElement(name, helpers.Where(h => h != null).Select(h =>
			{
				var n = h.FriendNode("friend");
				n.Add(At("team_level", TeamLevel(h)), At("cooltime", r.Acc.Helped.GetValueOrDefault(h.Nid)));
				return n;
			})));
			return "success";
		}

		/// <summary>Up to two helpers (slot teams 1, 2: other accounts not helping within their cool time) and the ace team fight the boss's teams in turn; costs food.</summary>
		static string RaidBattleStart(Request r)
		{
			var a = r.Acc;
			var raid = RaidOf(r, "raid_battle_start");
			if (raid == null)
				return "not_exist";
			var slots = (r.In.Element("raid_battle_start")?.Element("teams")?.Elements("team") ?? Enumerable.Empty<XElement>())
				.Select(t => (Id: (int?)t.Attribute("id") ?? 0, Nid: (int?)t.Attribute("user_id") ?? 0)).OrderBy(t => t.Id).ToList();
			var helpers = slots.Select(t => Accounts.Get(t.Nid)).ToList();
			if (slots.Any(t => t.Id < 1 || t.Id > 2) || slots.Select(t => t.Id).Distinct().Count() != slots.Count || slots.Select(t => t.Nid).Distinct().Count() != slots.Count
				|| helpers.Any(h => h == null || h == a || h.Name.Length == 0 || a.Helped.GetValueOrDefault(h.Nid) > Accounts.Now))
				return "invalid";
			a.FoodNode();
			if (a.Food < RaidFoodCost)
				return "not_enough_food";
			a.Food -= RaidFoodCost;
			helpers.ForEach(h => a.Helped[h.Nid] = Accounts.Now + HelperCool);
			a.Fight = new RaidFight { Raid = raid, Helpers = helpers.Select(h => h.Nid).ToList() };
			r.Add(User(a, a.FoodNode()), new XElement("node_battle_start", new XElement("init_stat", new XAttribute("user_side", "left"),
				helpers.Select(h => BattleTeam(h, AceTeam(h), "left")), BattleTeam(a, AceTeam(a), "left"),
				BossTeams(raid).Select(t => new XElement("team", At("side", "right"), t.Select(h => new XElement("hero", At("hero_id", h.Id), At("hero_code", h.Code),
					At("level", h.Level), At("x", 5 - h.X), At("y", h.Y), At("skin_code", 0), new XElement("items"))))))));
			return "success";
		}

		/// <summary>The left side's win in the last battle (by the client's core records) beats the boss: silver, an item of the boss's specialty, friend points to the helpers; the raid is gone.</summary>
		static string RaidBattleEnd(Request r)
		{
			var a = r.Acc;
			var fight = a.Fight;
			var end = r.In.Element("node_battle_end");
			if (fight == null || end == null || r.Attr("raid_battle_end", "episode") != fight.Raid.Ep.ToString() || r.Attr("raid_battle_end", "level") != fight.Raid.Lv.ToString())
				return "invalid";
			bool win = (string)end.Attribute("lose") != "1"
				&& (string)end.Element("battle_list")?.Elements().LastOrDefault()?.Element("fin_stat")?.Element("winner")?.Attribute("team") == "left";
			if (r.Attr("raid_battle_end", "win") != (win ? "1" : "0"))
				return "invalid";
			a.Fight = null;
			if (!win)
			{
				r.Add(User(a, new XElement("silver", a.Silver)));
				return "success";
			}
			var raid = fight.Raid;
			a.Raids.Remove(raid);
			int silver = RaidSilver(raid.Lv, raid.Type);
			a.Silver += silver;
			var item = new Item { Id = a.NextId++, Code = Codes.Items[raid.Type - 1] };
			a.Items.Add(item);
			ChatItem(a, ChatItemRaid, item);
			a.AddExp(BattleExp);
			var helpers = fight.Helpers.Select(Accounts.Get).Where(h => h != null).ToList();
			helpers.ForEach(h => h.FriendPoint = Math.Min(Account.FriendPointMax, h.FriendPoint + HelperPoint));
			r.Add(User(a, new XElement("silver", a.Silver), a.LevelNodes()), new XElement("raid_battle_end", new XElement("prize", new XElement("silver", silver), ItemNode(item)),
				new XElement("friend_prizes", helpers.Select(h => new XElement("friend_prize", At("user_id", h.Nid), new XElement("prizes", new XElement("prize", At("code", 4), At("count", HelperPoint))))))));
			return "success";
		}
	}
}
