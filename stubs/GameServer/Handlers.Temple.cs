// Stand-in game server: the weekday temple (daily dungeon): the day's board of cherry, card and exp nodes, the gargoyle, the end reward.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>The temple run an account is playing: its board (server pos -> type), what was gathered and the hand carried (cards stay in stock until used).</summary>
	public class TempleRun
	{
		public int TeamId;
		public string Cherry;
		public readonly SortedDictionary<int, string> Nodes = new SortedDictionary<int, string>();
		public readonly HashSet<int> Done = new HashSet<int>();
		public readonly Dictionary<string, int> Gathered = new Dictionary<string, int>();
		public readonly Dictionary<int, int> Hand = new Dictionary<int, int>();
		public readonly Random Dice = new Random();
		public int? Battle;
		public bool Lost;
	}

	public static partial class Handlers
	{
		// Path 0 holds server positions 1..24 (24 is the goal), path 1's own nodes 25..44; the gargoyle wakes on GargoyleTurn (the client moves it from then on, one digit a turn) at node 0:0.
		public const int TempleLast = 44, TempleBattlePos = 30, GargoyleTurn = 2, GargoyleStep = 2, TempleTries = 1;
		// The cherry each weekday's temple gives (client ClientConst.GetCherryTypeDayOfTheWeek, Sunday first).
		static readonly int[] WeekCherry = { 0, 4, 1, 5, 3, 2, 6 };

		static partial void RegisterTemple()
		{
			Table["dailydungeon_info"] = (true, DailyInfo);
			Table["dailydungeon_start"] = (true, DailyStart);
			Table["dailydungeon_card_acquire"] = (true, r => DailyNode(r, "card_acquire", "card"));
			Table["dailydungeon_cherry_acquire"] = (true, r => DailyNode(r, "cherry_acquire", "cherry"));
			Table["dailydungeon_exp"] = (true, r => DailyNode(r, "exp", "exp"));
			Table["dailydungeon_gargoyle"] = (true, DailyGargoyle);
			Table["dailydungeon_card_use"] = (true, DailyCardUse);
			Table["dailydungeon_battle_start"] = (true, DailyBattleStart);
			Table["dailydungeon_battle_end"] = (true, DailyBattleEnd);
			Table["dailydungeon_battle_retry"] = (true, DailyBattleRetry);
			Table["dailydungeon_end"] = (true, DailyEnd);
		}

		static int TodayTries(Account a) => a.TempleDay == DateTime.UtcNow.Date ? a.TempleTriesToday : 0;
		static string CherryName(int week) => WeekCherry[week] < 5 ? Account.CherryNames[WeekCherry[week]] : "exp";
		static string TempleType(int pos) => pos == TempleBattlePos ? "battle" : pos == 1 || pos == 24 ? null : pos % 3 == 0 ? "cherry" : pos % 5 == 2 ? "card" : pos % 7 == 4 ? "exp" : null;
		static XElement TempleNode(TempleRun t, int pos) => new XElement("node", new XAttribute("pos", pos), new XAttribute("type", t.Nodes[pos]),
			t.Nodes[pos] == "cherry" ? new object[] { new XAttribute("cherry", t.Cherry), new XAttribute("count", 1) } : null,
			t.Nodes[pos] == "exp" ? new XAttribute("exp", ExpNode) : null, t.Nodes[pos] == "battle" ? new XAttribute("level", 1) : null);
		static XElement GargoyleDice() => new XElement("dice_gargoyle", new string((char)('0' + GargoyleStep), 30));

		static string DailyInfo(Request r)
		{
			int week = (int)DateTime.UtcNow.DayOfWeek;
			r.Add(new XElement("dailydungeon_info", new XAttribute("week", week), new XAttribute("expired_date", new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeSeconds()),
				new XAttribute("today_try_count", TodayTries(r.Acc)), new XAttribute("prize_cherry_code", WeekCherry[week])));
			return "success";
		}

		static string DailyStart(Request r)
		{
			var a = r.Acc;
			if (r.Attr("dailydungeon_start", "week") != ((int)DateTime.UtcNow.DayOfWeek).ToString() || !int.TryParse((string)r.In.Element("dailydungeon_start").Element("team")?.Attribute("id"), out int teamId)
				|| a.Teams.All(t => t.Id != teamId))
				return "invalid";
			if (TodayTries(a) >= TempleTries)
				return "over_try_count";
			var deck = (r.In.Element("dailydungeon_start").Element("cards")?.Elements("card") ?? Enumerable.Empty<XElement>())
				.Select(c => (Code: (int)c.Attribute("code"), Count: (int)c.Attribute("count"))).ToList();
			if (deck.Any(c => c.Count < 1 || a.Cards.GetValueOrDefault(c.Code) < c.Count))
				return "invalid";
			a.TempleTriesToday = TodayTries(a) + 1;
			a.TempleDay = DateTime.UtcNow.Date;
			int week = (int)DateTime.UtcNow.DayOfWeek;
			var t = a.Temple = new TempleRun { TeamId = teamId, Cherry = CherryName(week) };
			foreach (var c in deck)
				t.Hand[c.Code] = c.Count;
			for (int pos = 1; pos <= TempleLast; pos++)
				if (TempleType(pos) != null)
					t.Nodes[pos] = TempleType(pos);
			r.Add(new XElement("dailydungeon_start", new XAttribute("week", week), new XElement("nodes", t.Nodes.Keys.Select(p => TempleNode(t, p))),
					new XElement("dice", Rolls(t.Dice, 30)), new XElement("gargoyle", new XAttribute("turn", GargoyleTurn), new XAttribute("node", "0:0")), GargoyleDice()),
				User(a, a.FoodNode()), CardStock(a));
			return "success";
		}

		/// <summary>A card, cherry or exp node reached: the node is used up and new rolls follow (the cherries refill once none is left).</summary>
		static string DailyNode(Request r, string element, string type)
		{
			var a = r.Acc;
			var t = a.Temple;
			if (t == null || !int.TryParse(r.Attr(element, "pos"), out int pos) || t.Nodes.GetValueOrDefault(pos) != type || !t.Done.Add(pos))
				return "invalid";
			var reply = new XElement("dailydungeon_" + element, new XElement("dice", Rolls(t.Dice, 30)), GargoyleDice());
			if (type == "card")
			{
				int code = Codes.Cards[0];
				t.Hand[code] = t.Hand.GetValueOrDefault(code) + 1;
				a.Cards[code] = a.Cards.GetValueOrDefault(code) + 1;
				r.Add(new XElement("card_stock", new XElement("card", new XAttribute("code", code), new XAttribute("count", a.Cards.GetValueOrDefault(code)))));
			}
			else if (type == "exp")
				foreach (var h in TeamHeroes(a, t.TeamId))
					GiveExp(h, ExpNode);
			else
			{
				t.Gathered[t.Cherry] = t.Gathered.GetValueOrDefault(t.Cherry) + 1;
				var eaten = t.Nodes.Where(n => n.Value == "cherry").Select(n => n.Key).ToList();
				if (eaten.All(t.Done.Contains))
				{
					t.Done.ExceptWith(eaten);
					reply.Add(new XElement("nodes", eaten.Select(p => TempleNode(t, p))));
				}
			}
			r.Add(reply);
			return "success";
		}

		// Caught by the gargoyle: each kind of cherry gathered is halved (rounded up) when any is above 1, as the client shows it.
		static string DailyGargoyle(Request r)
		{
			var t = r.Acc.Temple;
			if (t == null)
				return "invalid";
			if (t.Gathered.Values.Any(v => v > 1))
				foreach (var k in t.Gathered.Keys.ToList())
					t.Gathered[k] = (t.Gathered[k] + 1) / 2;
			r.Add(new XElement("dailydungeon_gargoyle", new XElement("dice", Rolls(t.Dice, 30)), GargoyleDice()));
			return "success";
		}

		// A card of the hand leaves hand and stock: free shuffle (12) moves by the chosen roll, select card (14) adds the chosen card to the hand.
		static string DailyCardUse(Request r)
		{
			var a = r.Acc;
			var t = a.Temple;
			var card = r.In.Element("dailydungeon_card_use")?.Element("card");
			if (t == null || card == null || !int.TryParse((string)card.Attribute("code"), out int code) || t.Hand.GetValueOrDefault(code) < 1)
				return "invalid";
			int param = (int?)card.Attribute("param") ?? -1;
			if (code == 12 && (param < 1 || param > 6) || code == 14 && (param == 14 || a.Cards.GetValueOrDefault(param) <= t.Hand.GetValueOrDefault(param)))
				return "invalid";
			if (code == 14)
				t.Hand[param] = t.Hand.GetValueOrDefault(param) + 1;
			t.Hand[code]--;
			a.Cards[code]--;
			r.Add(new XElement("dailydungeon_card_use", new XElement("dice", (code == 12 ? (param - 1).ToString("00") : string.Empty) + Rolls(t.Dice, 30)),
				code == 12 ? new XElement("move", param) : null));
			return "success";
		}

		static string DailyBattleStart(Request r)
		{
			var a = r.Acc;
			var t = a.Temple;
			if (t == null || t.Lost || !int.TryParse(r.Attr("dailydungeon_battle_start", "pos"), out int pos) || t.Nodes.GetValueOrDefault(pos) != "battle" || t.Done.Contains(pos))
				return "invalid";
			t.Battle = pos;
			var left = new XElement("team", new XAttribute("side", "left"), a.Teams.First(x => x.Id == t.TeamId).Slots.Select(s => (Slot: s, Hero: a.Heroes.First(h => h.Id == s.HeroId))).Select(x =>
				new XElement("hero", new XAttribute("hero_id", x.Hero.Id), new XAttribute("hero_code", x.Hero.Code), new XAttribute("level", x.Hero.Level),
					new XAttribute("x", x.Slot.X), new XAttribute("y", x.Slot.Y), new XAttribute("skin_code", x.Hero.SkinCode), new XElement("items"))));
			r.Add(new XElement("dailydungeon_battle_start", new XElement("dice", Rolls(t.Dice, 30))),
				new XElement("node_battle_start", new XElement("init_stat", new XAttribute("user_side", "left"), left, MonsterTeam(new MapRun { Chapter = 1 }, false)),
					new XElement("battle_sequence", new XAttribute("idx", 0), new XAttribute("total_cnt", 1))));
			return "success";
		}

		static string DailyBattleEnd(Request r)
		{
			var a = r.Acc;
			var t = a.Temple;
			var end = r.In.Element("node_battle_end");
			if (t?.Battle == null || end == null)
				return "invalid";
			bool win = (string)end.Attribute("lose") != "1" && (string)end.Descendants("fin_stat").FirstOrDefault()?.Element("winner")?.Attribute("team") == "left";
			if (win)
				t.Done.Add(t.Battle.Value);
			t.Lost = !win;
			t.Battle = win ? null : t.Battle;
			var heroes = TeamHeroes(a, t.TeamId).ToList();
			foreach (var h in win ? heroes : new List<Hero>())
				GiveExp(h, BattleExp);
			if (win)
				a.AddExp(BattleExp);
			r.Add(new XElement("node_battle_end", new XElement("battle_result", new XElement("result", win ? "win" : "lose"),
				new XElement("herolist", heroes.Select(h => ResultHero(h, end, win ? BattleExp : 0))))));
			return "success";
		}

		static string DailyBattleRetry(Request r)
		{
			var a = r.Acc;
			var t = a.Temple;
			if (t == null || !t.Lost || t.Battle?.ToString() != r.Attr("dailydungeon_battle_retry", "pos"))
				return "invalid";
			int cost = Charge("battle_retry");
			if (a.Gold < cost)
				return "no_gold";
			a.Gold -= cost;
			t.Lost = false;
			r.Add(User(a, new XElement("gold", a.Gold)));
			return "success";
		}

		// The cherries the client counted, each at most what the run gathered, go to the account.
		static string DailyEnd(Request r)
		{
			var a = r.Acc;
			var t = a.Temple;
			var cherry = r.In.Element("dailydungeon_end")?.Element("cherry");
			if (t == null || cherry == null || cherry.Attributes().Any(x => !int.TryParse(x.Value, out int n) || n < 1 || n > t.Gathered.GetValueOrDefault(x.Name.LocalName)))
				return "invalid";
			foreach (var x in cherry.Attributes())
				a.Cherries[Array.IndexOf(Account.CherryNames, x.Name.LocalName)] += int.Parse(x.Value);
			a.Temple = null;
			r.Add(new XElement("dailydungeon_end", new XElement("cherry", cherry.Attributes())), User(a, a.CherryNode()), CardStock(a));
			return "success";
		}
	}
}
