// Stand-in game server: the expedition (a party of heroes through a row of stages; hero and monster HP last between battles).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public class ExpMember { public int Id, Hp = -1, Mp = 100, Sp; }	// hp -1: full
	public class ExpMonster { public int Id, Code, X, Y, Hp = -1; }

	/// <summary>An account's expedition: its party, the stages' monsters, the stages cleared, and the refresh after it ends.</summary>
	public class ExpeditionRun
	{
		public int Level, LastClear, Battle;	// Battle: the stage being fought
		public long Id, StartDate, Refresh;			// Refresh: when a finished run allows the next (0 while playing)
		public readonly List<ExpMember> Members = new List<ExpMember>();
		public readonly List<List<ExpMonster>> Stages = new List<List<ExpMonster>>();
		public List<int> Team;
		public bool Finished => Refresh > 0;
	}

	public static partial class Handlers
	{
		public const int ExpStages = 14, ExpTeamMax = 5, ExpWeek = 7 * 86400;
		static long ExpSeason => Accounts.Now / ExpWeek;	// the expedition's id: one season a week
		static readonly int[] ExpReqLevel = { 0, 25, 35, 45 }, ExpMembersMax = { 0, 10, 15, 20 };

		static partial void RegisterExpedition()
		{
			Table["expedition_start"] = (true, ExpeditionStart);
			Table["expedition_battle_start"] = (true, ExpeditionBattleStart);
			Table["expedition_battle_end"] = (true, ExpeditionBattleEnd);
			Table["expedition_end"] = (true, ExpeditionEndRun);
			Table["expedition_prize_acquire"] = (true, ExpeditionPrizeAcquire);
		}

		// A stage's prize: silver, gold every fifth stage, scoch stone for the last.
		static (string Name, int Code, int Count) ExpPrize(int level, int stage) =>
			stage == ExpStages ? ("scoch_stone", 5, level) : stage % 5 == 0 ? ("gold", 1, 5 * level) : ("silver", 2, 300 * stage * level);

		/// <summary>The account's run, dropping a finished one once its refresh time has come.</summary>
		static ExpeditionRun ExpRun(Account a)
		{
			if (a.Expedition != null && a.Expedition.Finished && a.Expedition.Refresh <= Accounts.Now)
				a.Expedition = null;
			return a.Expedition;
		}

		static XElement ExpeditionNode(Account a, string name)
		{
			var run = ExpRun(a);
			bool playing = run != null && !run.Finished;
			return new XElement(name, new XAttribute("id", run?.Id ?? ExpSeason), new XAttribute("start", run != null ? 1 : 0), new XAttribute("finish", run?.Finished == true ? 1 : 0),
				playing ? new[] { new XAttribute("level", run.Level), new XAttribute("last_clear_stage", run.LastClear), new XAttribute("start_date", run.StartDate) } : null,
				new XAttribute("next_refresh_time", run?.Finished == true ? run.Refresh : Accounts.Now + 86400), new XAttribute("next_season_time", (ExpSeason + 1) * ExpWeek),
				playing ? new XElement("herolist", run.Members.Select(m => new XElement("hero", new XAttribute("id", m.Id), new XAttribute("hp", m.Hp), new XAttribute("mp", m.Mp), new XAttribute("sp", m.Sp)))) : null,
				playing ? new XElement("stages", run.Stages.Select((s, i) => new XElement("stage", new XAttribute("id", i + 1),
					new XElement("monster_team", new XAttribute("leader_hero_id", s[0].Id), new XAttribute("level", ExpMonsterLevel(run, i + 1)),
						s.Select(m => new XElement("hero", new XAttribute("id", m.Id), new XAttribute("code", m.Code), new XAttribute("x", m.X), new XAttribute("y", m.Y), new XAttribute("hp", m.Hp),
							ExpStatBonus.Select(b => new XAttribute(b, 0))))),
					new XElement("prizes", new XElement("prize", new XAttribute("code", ExpPrize(run.Level, i + 1).Code), new XAttribute("count", ExpPrize(run.Level, i + 1).Count)))))) : null);
		}

		static readonly string[] ExpStatBonus = { "phy_atk_r", "mag_atk_r", "spr_atk_r", "phy_def_r", "mag_def_r", "spr_def_r", "hp_max_r" };	// a monster's stat ratios (%)
		static int ExpMonsterLevel(ExpeditionRun run, int stage) => run.Level * 10 + stage;

		static string ExpeditionStart(Request r)
		{
			var a = r.Acc;
			var ids = r.In.Element("expedition_start")?.Element("herolist")?.Elements("hero").Select(h => (string)h.Attribute("id")).ToList() ?? new List<string>();
			if (!int.TryParse(r.Attr("expedition_start", "level"), out int level) || level < 1 || level > 3 || r.Attr("expedition_start", "id") != ExpSeason.ToString()
				|| ExpRun(a) != null || a.Level < ExpReqLevel[level] || ids.Count == 0 || ids.Count > ExpMembersMax[level] || ids.Distinct().Count() != ids.Count
				|| ids.Any(id => a.Heroes.All(h => h.Id.ToString() != id)))
				return "invalid";
			var run = a.Expedition = new ExpeditionRun { Id = ExpSeason, Level = level, StartDate = Accounts.Now };
			run.Members.AddRange(ids.Select(id => new ExpMember { Id = int.Parse(id) }));
			for (int s = 1; s <= ExpStages; s++)
				run.Stages.Add(Codes.Heroes.Take(s == ExpStages ? 3 : 2).Select((code, i) => new ExpMonster { Id = s * 10 + i, Code = code, X = i % 2, Y = i }).ToList());
			r.Add(ExpeditionNode(a, "expedition_start"));
			return "success";
		}

		static string ExpeditionBattleStart(Request r)
		{
			var a = r.Acc;
			var run = ExpRun(a);
			var team = r.In.Element("expedition_battle_start")?.Element("team");
			var slots = team?.Elements("hero").Select(h => new TeamSlot { HeroId = (int?)h.Attribute("id") ?? 0, X = (int?)h.Attribute("x") ?? 0, Y = (int?)h.Attribute("y") ?? 0 }).ToList();
			if (run == null || run.Finished || r.Attr("expedition_battle_start", "stage") != (run.LastClear + 1).ToString() || slots.Count == 0 || slots.Count > ExpTeamMax
				|| slots.Select(s => s.HeroId).Distinct().Count() != slots.Count || slots.All(s => s.HeroId.ToString() != (string)team.Attribute("leader_hero_id"))
				|| slots.Any(s => run.Members.FirstOrDefault(m => m.Id == s.HeroId)?.Hp is null or 0))
				return "invalid";
			run.Battle = run.LastClear + 1;
			run.Team = slots.Select(s => s.HeroId).ToList();
			var left = BattleTeam(a, new Team { Slots = slots }, "left");
			foreach (var h in left.Elements("hero"))
				if (run.Members.First(m => m.Id == (int)h.Attribute("hero_id")).Hp is int hp && hp > 0)
					h.Add(new XAttribute("hp", hp));
			var right = new XElement("team", new XAttribute("side", "right"), run.Stages[run.Battle - 1].Where(m => m.Hp != 0).Select(m =>
				new XElement("hero", new XAttribute("hero_id", m.Id), new XAttribute("hero_code", m.Code), new XAttribute("level", ExpMonsterLevel(run, run.Battle)),
					new XAttribute("x", 5 - m.X), new XAttribute("y", m.Y), new XAttribute("skin_code", 0), m.Hp > 0 ? new XAttribute("hp", m.Hp) : null, new XElement("items"))));
			r.Add(new XElement("node_battle_start", new XElement("init_stat", new XAttribute("user_side", "left"), left, right), new XElement("battle_sequence", new XAttribute("idx", 0), new XAttribute("total_cnt", 1))));
			return "success";
		}

		/// <summary>Ends the stage's battle: HP left on both sides lasts; a win clears the stage, pays its prize and gives exp; a loss or give-up fells the team.</summary>
		static string ExpeditionBattleEnd(Request r)
		{
			var a = r.Acc;
			var run = ExpRun(a);
			var end = r.In.Element("node_battle_end");
			if (run == null || run.Finished || run.Battle == 0 || end == null || r.Attr("expedition_battle_end", "stage") != run.Battle.ToString())
				return "invalid";
			int stage = run.Battle;
			run.Battle = 0;
			var fin = end.Descendants("fin_stat").FirstOrDefault();
			bool win = (string)end.Attribute("lose") != "1" && (string)fin?.Element("winner")?.Attribute("team") == "left";
			var hp = (fin?.Elements("team").Elements("hero") ?? Enumerable.Empty<XElement>()).ToDictionary(h => (string)h.Attribute("hero_id"), h => h);
			var monsters = run.Stages[stage - 1];
			foreach (var m in monsters.Where(m => hp.ContainsKey(m.Id.ToString())))
				m.Hp = win ? 0 : (int)hp[m.Id.ToString()].Attribute("hp");
			var members = run.Team.Select(id => run.Members.First(m => m.Id == id)).ToList();
			foreach (var m in members)
				m.Hp = win && hp.TryGetValue(m.Id.ToString(), out var h) ? (int)h.Attribute("hp") : 0;
			XElement prize = null;
			if (win)
			{
				run.LastClear = stage;
				prize = ExpPay(a, run.Level, stage);
				foreach (var m in members.Where(m => m.Hp != 0))
					GiveExp(HeroOf(a, m.Id), BattleExp);
			}
			r.Add(new XElement("node_battle_end", new XElement("battle_result", new XElement("result", win ? "win" : "lose"),
					new XElement("herolist", members.Select(m => (M: m, H: HeroOf(a, m.Id))).Select(x => new XElement("hero", new XAttribute("id", x.M.Id), new XAttribute("hp", x.M.Hp),
						new XAttribute("mp", x.M.Mp), new XAttribute("sp", x.M.Sp), hp.TryGetValue(x.M.Id.ToString(), out var f) ? f.Attribute("hp_max") : null,
						new XAttribute("level", x.H.Level), new XAttribute("exp", x.H.Exp), new XAttribute("next_exp", HeroNextExp(x.H.Level)), new XAttribute("get_exp", win && x.M.Hp != 0 ? BattleExp : 0)))))),
				new XElement("expedition_battle_end", new XElement("stages", new XElement("stage", new XAttribute("id", stage),
					new XElement("monster_team", monsters.Select(m => new XElement("hero", new XAttribute("id", m.Id), new XAttribute("hp", m.Hp)))))), prize));
			return "success";
		}

		/// <summary>Pays a stage's prize into the account; the prize node as the battle-end reply carries it.</summary>
		static XElement ExpPay(Account a, int level, int stage)
		{
			var p = ExpPrize(level, stage);
			if (p.Code == 1) a.Gold += p.Count;
			else if (p.Code == 2) a.Silver += p.Count;
			else a.ScochStone += p.Count;
			return new XElement("prize", new XElement(p.Name, p.Count));
		}

		// Ends the run (cleared, fallen or given up): the next may start at the next day's refresh.
		static string ExpeditionEndRun(Request r)
		{
			var run = ExpRun(r.Acc);
			if (run == null || run.Finished || r.Attr("expedition_end", "id") != run.Id.ToString())
				return "invalid";
			run.Refresh = (Accounts.Now / 86400 + 1) * 86400;
			return "success";
		}

		// The dungeon's chest of a cleared stage: its prize was paid with the win, so the reply only brings the totals.
		static string ExpeditionPrizeAcquire(Request r)
		{
			var a = r.Acc;
			var run = ExpRun(a);
			if (run == null || run.Finished || !int.TryParse(r.Attr("expedition_prize_acquire", "stage"), out int stage) || stage < 1 || stage > run.LastClear)
				return "invalid";
			r.Add(User(a, new XElement("silver", a.Silver), new XElement("gold", a.Gold), new XElement("scoch_stone", a.ScochStone)));
			return "success";
		}
	}
}
