// Stand-in game server: heroes (equipment, level, stats, grade, teams, release, skins) and hero pictures and book.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		// The rules (the client's HtCore formulas and HeroData caps): db_hero "potential" is 10 for every code, grades run 1 (E) to 7 (SS).
		public const int Potential = 10, MaxGrade = 7, MaxTeams = 5;
		public static int HeroNextExp(int level) => 50 * level * (level + 1);
		public static int GradeUpExp(int grade) => 1000 * grade * grade;
		public static int PicExp(int grade) => 100 * grade * grade;
		public static int StatProb(int bonus) => Math.Max(10, 100 - 10 * bonus);
		public static int MaxLevel(int grade) => Math.Min(60, 25 + 5 * grade);
		public static int SellGold(int grade) => 100 << grade;
		public static int TeamAddGold(int teams) => teams < 4 ? 100 * teams : 500;
		// Collection pages (db_book_hero_collection): page id, the person codes to collect, the gold prize.
		public static readonly (int Id, int[] Persons, int Gold)[] BookCollections = { (1, new[] { 101, 102, 103 }, 50), (2, new[] { 101, 544 }, 100) };
		public static int NewHeroPicRate = 25;	// percent of the hero pictures handed out that are of a db_hero hero whose person the account does not own
		static readonly int[] PicHeroes = Tables.Rows("db_hero").Select(r => int.Parse(r["code"])).Where(c => c % 100 is >= 1 and < MaxGrade).ToArray();

		// The hero code of a picture handed out (shop, map clear, contract): at NewHeroPicRate one of db_hero's heroes of grades 1 to 6 (the grades the client prices) of a person
		// the account does not own, when there is one, else one of the heroes every account starts with.
		public static int PicCode(Account a)
		{
			var unowned = PicHeroes.Where(c => a.Heroes.All(h => h.PersonCode != c / 100)).ToArray();
			return unowned.Length > 0 && Random.Shared.Next(100) < NewHeroPicRate ? unowned[Random.Shared.Next(unowned.Length)] : Codes.Heroes[Random.Shared.Next(Codes.Heroes.Length)];
		}

		static partial void RegisterHeroes()
		{
			Table["hero_equip"] = (true, HeroEquip);
			Table["hero_unequip"] = (true, HeroUnequip);
			Table["hero_develop_exp"] = (true, HeroDevelopExp);
			Table["hero_develop"] = (true, HeroDevelop);
			Table["hero_reset"] = (true, HeroReset);
			Table["pic_consume"] = (true, PicConsume);
			Table["team_edit"] = (true, TeamEdit);
			Table["team_add"] = (true, TeamAdd);
			Table["hero_delete"] = (true, HeroDelete);
			Table["hero_skin_equip"] = (true, r => SkinWear(r, "hero_skin_equip"));
			Table["hero_skin_unequip"] = (true, r => SkinWear(r, "hero_skin_unequip"));
			Table["herobook_page_prize"] = (true, HeroBookPrize);
			Table["heropic2_use"] = (true, HeroPicUse);
			Table["heropic2_sell"] = (true, HeroPicSell);
		}

		static int Num(XElement e, string name) => int.TryParse((string)e?.Attribute(name), out int v) ? v : 0;
		static Hero HeroOf(Request r, int id) => r.Acc.Heroes.FirstOrDefault(h => h.Id == id);
		static int StockCount(Account a) => a.Items.Count(i => i.HeroId == 0);
		static int Charge(string name) => Charges.First(c => c.Name == name).Amount;
		static XElement User(Account a, params object[] nodes) { var u = a.UserIdNode(); u.Add(nodes); return u; }

		// A request flagged <tutorial> marks the outgame tutorial step it belongs to as done.
		static void TutorialStep(Request r, int step)
		{
			if (r.In.Element("tutorial") != null)
				r.Acc.TutorialState = Math.Max(r.Acc.TutorialState, step);
		}

		static XElement HeroInfo(Hero h)
		{
			XAttribute[] stats(Func<int, int> f) => Enumerable.Range(0, 5).Select(i => new XAttribute(Account.CherryNames[i], f(i))).ToArray();
			return new XElement("hero", new XAttribute("id", h.Id), new XAttribute("code", h.Code), new XAttribute("skin_code", h.SkinCode),
				new XAttribute("state", "regular"), new XAttribute("level", h.Level), new XAttribute("exp", h.Exp), new XAttribute("next_exp", HeroNextExp(h.Level)),
				new XAttribute("grade_exp", h.GradeExp), new XAttribute("next_grade_exp", GradeUpExp(h.Code % 100)),
				new XElement("cherry_bonus", stats(i => h.Bonus[i])), new XElement("potential", new XAttribute("dev", h.Dev)),
				new XElement("stat_level_up_prob", stats(i => StatProb(h.Bonus[i]))));
		}

		static XElement TeamAddCharge() => new XElement("charge", new XAttribute("name", "team_add"),
			Enumerable.Range(1, MaxTeams - 1).Select(n => new XElement("team_add", new XAttribute("number", n), new XAttribute("gold", TeamAddGold(n)))));

		static string HeroEquip(Request r)
		{
			var n = r.In.Element("hero_equip");
			var hero = HeroOf(r, Num(n?.Element("target"), "hero_id"));
			var item = r.Acc.Items.FirstOrDefault(i => i.Id == Num(n?.Element("source"), "item_id"));
			string part = (string)n?.Element("target")?.Attribute("part") ?? string.Empty;
			if (hero == null || item == null || part.Length == 0 || item.HeroId == hero.Id && item.Part == part)
				return "invalid";
			var old = r.Acc.Items.FirstOrDefault(i => i.HeroId == hero.Id && i.Part == part);
			if (old != null)
			{
				old.HeroId = item.HeroId;
				old.Part = item.Part;
			}
			item.HeroId = hero.Id;
			item.Part = part;
			TutorialStep(r, 1);
			return "success";
		}

		static string HeroUnequip(Request r)
		{
			var n = r.In.Element("hero_unequip");
			var item = r.Acc.Items.FirstOrDefault(i => i.HeroId != 0 && i.HeroId == Num(n, "hero_id") && i.Part == (string)n.Attribute("part"));
			if (item == null)
				return "invalid";
			if (StockCount(r.Acc) >= r.Acc.ItemSlots)
				return "no empty stock slot";
			item.HeroId = 0;
			item.Part = string.Empty;
			return "success";
		}

		static string HeroDevelopExp(Request r)
		{
			var a = r.Acc;
			var n = r.In.Element("hero");
			var hero = HeroOf(r, Num(n, "id"));
			int kind = Array.IndexOf(Account.CherryNames, (string)n?.Attribute("stat")), count = Num(n, "count");
			if (hero == null || kind < 5 || count <= 0)
				return "invalid";
			if (a.Cherries[kind] < count)
				return "not_enough_cherry";
			a.Cherries[kind] -= count;
			hero.Exp += count * (kind == 5 ? 1000 : kind == 6 ? 10000 : 100000);
			int cap = Math.Min(MaxLevel(hero.Code % 100), a.Level);
			while (hero.Level < cap && hero.Exp >= HeroNextExp(hero.Level))
				hero.Exp -= HeroNextExp(hero.Level++);
			if (hero.Level >= cap)
				hero.Exp = Math.Min(hero.Exp, HeroNextExp(hero.Level) - 1);
			r.Add(HeroInfo(hero), User(a, a.CherryNode()));
			return "success";
		}

		// hero_develop and hero_reset answer as hero_update (Protocol.HeroUpdate), with the cherries the account has left.
		static string HeroDevelop(Request r)
		{
			var a = r.Acc;
			r.Out.SetAttributeValue("type", "hero_update_output");
			r.Add(User(a, a.CherryNode()));
			var n = r.In.Element("hero");
			var hero = HeroOf(r, Num(n, "id"));
			int stat = Array.IndexOf(Account.CherryNames, (string)n?.Attribute("stat"));
			if (hero == null || stat < 0 || stat > 4)
				return "invalid";
			if (hero.Dev >= Potential)
				return "no_potential";
			if (a.Cherries[stat] <= 0)
				return "no_cherry";
			a.Cherries[stat]--;
			hero.Dev++;
			if (Random.Shared.Next(100) < StatProb(hero.Bonus[stat]))
				hero.Bonus[stat]++;
			TutorialStep(r, 7);
			r.Out.Element("user").Element("cherry").ReplaceWith(a.CherryNode());
			r.Add(HeroInfo(hero));
			return "success";
		}

		static string HeroReset(Request r)
		{
			var a = r.Acc;
			r.Out.SetAttributeValue("type", "hero_update_output");
			var hero = HeroOf(r, Num(r.In.Element("hero"), "id"));
			if (hero == null || hero.Dev == 0)
				return "invalid";
			if (a.Gold < Charge("hero_reset"))
				return "not_enough_gold";
			a.Gold -= Charge("hero_reset");
			hero.Dev = 0;
			hero.Bonus = new int[5];
			r.Add(new XElement("gold", a.Gold), HeroInfo(hero));
			return "success";
		}

		// Up to three pictures (own hero pictures by id, grade pictures by grade) for silver by picture grade; exp raises the grade.
		static string PicConsume(Request r)
		{
			var a = r.Acc;
			var n = r.In.Element("pic_consume");
			var hero = HeroOf(r, Num(n, "hero_id"));
			if (hero == null)
				return "invalid";
			var heroPics = n?.Elements("heropic").Select(p => (Id: (string)p.Attribute("id"), Pic: a.HeroPics.FirstOrDefault(x => (string)x.Attribute("id") == (string)p.Attribute("id")))).ToList();
			var gradePics = n?.Elements("gradepic").Select(p => Num(p, "grade")).ToList();
			bool tutorial = r.In.Element("tutorial") != null;
			if (heroPics.Count + gradePics.Count is < 1 or > 3 || heroPics.Select(p => p.Id).Distinct().Count() < heroPics.Count
				|| heroPics.Any(p => p.Pic == null && !(tutorial && p.Id.StartsWith("-")))
				|| gradePics.Any(g => g < 1 || g > 6 || a.GradePics.GetValueOrDefault(g) < gradePics.Count(x => x == g)))
				return "invalid";
			var grades = heroPics.Select(p => p.Pic == null ? 1 : Num(p.Pic, "hero_code") % 100).Concat(gradePics).ToList();
			if (grades.Any(g => g < 1 || g > 6))
				return "invalid";
			int cost = heroPics.Where(p => p.Pic != null).Select(p => Num(p.Pic, "hero_code") % 100).Concat(gradePics).Sum(g => Charge("heropic_grade_" + "edcbas"[g - 1] + "_consume"));
			if (a.Silver < cost)
				return "not_enough_silver";
			a.Silver -= cost;
			a.HeroPics.RemoveAll(p => heroPics.Any(x => x.Pic == p));
			foreach (int g in gradePics)
				if (--a.GradePics[g] == 0)
					a.GradePics.Remove(g);
			hero.GradeExp += grades.Sum(PicExp);
			int before = hero.Code;
			while (hero.Code % 100 < MaxGrade && hero.GradeExp >= GradeUpExp(hero.Code % 100))
				hero.GradeExp -= GradeUpExp(hero.Code++ % 100);
			if (hero.Code != before)	// the picture's hero before and after: code, level, six skill levels and the passive's
				Chat(a, ChatHeroGradeUp, string.Format("param1:{0},{2},0,0,0,0,0,0,0|param2:{1},{2},0,0,0,0,0,0,0", before, hero.Code, hero.Level));
			hero.GradeExp = Math.Min(hero.GradeExp, GradeUpExp(hero.Code % 100));
			TutorialStep(r, 5);
			r.Add(User(a, new XElement("silver", a.Silver)), HeroInfo(hero));
			return "success";
		}

		static string TeamEdit(Request r)
		{
			var a = r.Acc;
			var n = r.In.Element("teams");
			var ace = n?.Element("team_ace");
			var edits = n?.Elements("team").Select(t => (Team: a.Teams.FirstOrDefault(x => x.Id == Num(t, "id")), Leader: Num(t, "leader_hero_id"),
				Slots: t.Elements("hero").Select(h => new TeamSlot { HeroId = Num(h, "id"), X = Num(h, "x"), Y = Num(h, "y") }).ToList())).ToList();
			if (edits == null || ace != null && a.Teams.All(t => t.Id != Num(ace, "id"))
				|| edits.Any(e => e.Team == null || e.Slots.Any(s => HeroOf(r, s.HeroId) == null) || e.Slots.Select(s => s.HeroId).Distinct().Count() < e.Slots.Count
					|| e.Slots.Select(s => (s.X, s.Y)).Distinct().Count() < e.Slots.Count || e.Slots.Count > 0 && e.Slots.All(s => s.HeroId != e.Leader)))
				return "invalid";
			foreach (var e in edits)
			{
				e.Team.Slots = e.Slots;
				e.Team.LeaderHeroId = e.Slots.Count > 0 ? e.Leader : 0;
			}
			if (ace != null)
				a.AceTeam = Num(ace, "id");
			TutorialStep(r, 3);
			return "success";
		}

		static string TeamAdd(Request r)
		{
			var a = r.Acc;
			if (a.Teams.Count >= MaxTeams)
				return "invalid";
			int gold = TeamAddGold(a.Teams.Count);
			if (a.Gold < gold)
				return "not_enough_gold";
			a.Gold -= gold;
			var team = new Team { Id = a.Teams.Max(t => t.Id) + 1 };
			a.Teams.Add(team);
			r.Add(User(a, new XElement("gold", a.Gold)), new XElement("teams", new XElement("team", new XAttribute("id", team.Id))));
			return "success";
		}

		// Releasing a hero returns its items to stock and pays exp cherries by level (HtCore.Eval_exp_cherry_for_delete).
		static string HeroDelete(Request r)
		{
			var a = r.Acc;
			var hero = HeroOf(r, Num(r.In.Element("hero_delete"), "hero_id"));
			if (hero == null)
				return "invalid";
			if (a.Teams.Any(t => t.Slots.Any(s => s.HeroId == hero.Id)))
				return "belong_to_team";
			var items = a.Items.Where(i => i.HeroId == hero.Id).ToList();
			if (StockCount(a) + items.Count > a.ItemSlots)
				return "stock_full";
			foreach (var i in items)
			{
				i.HeroId = 0;
				i.Part = string.Empty;
			}
			a.Heroes.Remove(hero);
			int cherries = 50 * hero.Level;
			a.Cherries[5] += cherries;
			r.Add(new XElement("hero_delete", new XElement("prize", new XElement("cherry", new XAttribute("exp", cherries)))));
			return "success";
		}

		static string SkinWear(Request r, string node)
		{
			var n = r.In.Element(node);
			var hero = HeroOf(r, Num(n, "hero_id"));
			int skin = node == "hero_skin_equip" ? Num(n, "skin_code") : 0;
			if (hero == null || skin != 0 && !r.Acc.Skins.Contains((hero.PersonCode, skin)))
				return "invalid";
			hero.SkinCode = skin;
			return "success";
		}

		static IEnumerable<XElement> BookPages(Account a) => BookCollections.Select(c => new XElement("page", new XAttribute("id", c.Id),
			new XAttribute("prize_acquired", a.BookPrizes.Contains(c.Id) ? 1 : 0), new XAttribute("prize_gold", c.Gold)));

		static string HeroBookPrize(Request r)
		{
			var a = r.Acc;
			var page = BookCollections.FirstOrDefault(c => c.Id == Num(r.In.Element("herobook_page_prize")?.Element("page"), "id"));
			if (page.Persons == null)
				return "invalid";
			if (a.BookPrizes.Contains(page.Id) || !page.Persons.All(a.PersonCodes.Contains))
				return "invalid_page_id";
			a.BookPrizes.Add(page.Id);
			a.Gold += page.Gold;
			r.Add(User(a, new XElement("gold", a.Gold)), new XElement("herobook_page_prize", BookPages(a).Where(p => Num(p, "id") == page.Id)));
			return "success";
		}

		static XElement PicOf(Request r, string node) => r.Acc.HeroPics.FirstOrDefault(p => (string)p.Attribute("id") == (string)r.In.Element(node)?.Attribute("pic_id"));

		// A picture summons its hero when the account has no hero of that person.
		static string HeroPicUse(Request r)
		{
			var a = r.Acc;
			var pic = PicOf(r, "heropic_use");
			int code = Num(pic, "hero_code");
			if (pic == null || a.Heroes.Any(h => h.PersonCode == code / 100))
				return "invalid_pic_id";
			var hero = new Hero { Id = a.NextId++, Code = code };
			a.Heroes.Add(hero);
			a.PersonCodes.Add(hero.PersonCode);
			a.HeroPics.Remove(pic);
			TutorialStep(r, 2);
			r.Add(HeroInfo(hero));
			return "success";
		}

		static string HeroPicSell(Request r)
		{
			var a = r.Acc;
			var pic = PicOf(r, "heropic_sell");
			int grade = Num(pic, "hero_code") % 100;
			if (pic == null || grade < 1 || grade > 6)
				return "invalid";
			a.HeroPics.Remove(pic);
			a.Gold += SellGold(grade);
			r.Add(User(a, new XElement("gold", a.Gold)));
			return "success";
		}
	}
}
