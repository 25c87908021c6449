// Stand-in game server: arena (normal and advanced) and dispatch requests, computed from the accounts' state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace GameServer
{
	public class DispatchSlotState { public int Id, State, MonsterId, Food; public long Start, Complete, Initial; public List<int> HeroIds = new List<int>(); }
	public class ArenaRecord { public int Id, Result, OldScore, OldMax, OppOldScore, OppOldMax, League, OppLeague; public Account Opponent; public long Time; public bool Revenged, Direct; public XElement Battle; }

	// An account's arena and dispatch state.
	public class PvpState
	{
		public int Score = Handlers.PvpBaseScore, Ticket = Handlers.TicketMax, Win, Lose, LastRank, PrizeAcquired, TeamId;
		public long TicketTime = Accounts.Now;
		public Account Target;	// the opponent of the battle started and not yet ended
		public int AdvScore = Handlers.AdvBaseScore, AdvMax = Handlers.AdvBaseScore, AdvWin, AdvLose, AdvRevenge;
		public int League = Handlers.AdvLeague(Handlers.AdvBaseScore);	// the advanced arena's league for the season, set anew from the score at each season's end
		public long AdvLastBattle;	// the time of the last advanced-arena fight, the next one AdvCoolTime later
		public List<Team> AdvTeams = new List<Team>();
		public List<ArenaRecord> AdvRecords = new List<ArenaRecord>();
		public List<DispatchSlotState> Slots;
		public long DispatchRefresh;
		public int Rolls;
	}

	public static partial class Handlers
	{
		public const int PvpBaseScore = 1000, TicketMax = 10, TicketInterval = 1800, PvpCost = 2, AdvBaseScore = 1000, AdvLevel = 37, AdvCoolTime = 600, SeasonLength = 7 * 86400;
		public static long SeasonEnd = Accounts.Now + SeasonLength;
		// db_dispatch rows (gen.py): id, level, food to start, silver bounty, hero exp, prize item
		static readonly (int Id, int Level, int Food, int Silver, int Exp, int Item)[] Monsters = { (1, 1, 2, 100, 20, 100301), (2, 3, 3, 200, 40, 300101), (3, 5, 4, 400, 80, 1500101) };
		const int SlotCount = 5, DispatchRefreshInterval = 3 * 3600, ReduceSeconds = 1800;

		static partial void RegisterPvp()
		{
			Table["pvp_info"] = (true, PvpInfo);
			Table["pvp_friend_info"] = (true, PvpFriendInfo);
			Table["pvp_ranking_list"] = (true, PvpRankingList);
			Table["team_info"] = (true, TeamInfo);
			Table["pvp_last_season_prize"] = (true, PvpLastSeasonPrize);
			Table["pvp_battle_start"] = (true, PvpBattleStart);
			Table["pvp_battle_end"] = (true, PvpBattleEnd);
			Table["adv_pvp_check"] = (true, r => "success");
			Table["adv_pvp_info"] = (true, AdvInfo);
			Table["adv_pvp_team_edit"] = (true, AdvTeamEdit);
			Table["adv_pvp_team_info"] = (true, AdvTeamInfo);
			Table["adv_pvp_ranking"] = (true, AdvRanking);
			Table["adv_pvp_battle"] = (true, AdvBattle);
			Table["adv_pvp_battle_replay"] = (true, AdvReplay);
			Table["dispatch_list"] = (true, DispatchList);
			Table["dispatch_start"] = (true, DispatchStart);
			Table["dispatch_reduce_time"] = (true, DispatchReduceTime);
			Table["dispatch_giveup"] = (true, DispatchGiveup);
			Table["dispatch_complete"] = (true, DispatchComplete);
		}

		static XAttribute At(string name, object value) => new XAttribute(name, value);
		static Hero HeroOf(Account a, int id) => a.Heroes.FirstOrDefault(h => h.Id == id);

		// ---- normal arena ----

		/// <summary>Tickets refill one per TicketInterval up to TicketMax.</summary>
		static void PvpUpdate(Account a)
		{
			var p = a.Pvp;
			long n = (Accounts.Now - p.TicketTime) / TicketInterval;
			p.Ticket = (int)Math.Min(TicketMax, p.Ticket + n);
			p.TicketTime = p.Ticket >= TicketMax ? Accounts.Now : p.TicketTime + n * TicketInterval;
			SeasonUpdate();
		}

		/// <summary>A season's end keeps each account's arena rank and starts the scores anew; in the advanced arena each account moves to the league
		/// its score has reached (promoted or demoted), its score kept.</summary>
		static void SeasonUpdate()
		{
			if (Accounts.Now < SeasonEnd)
				return;
			var ranks = Accounts.All.ToDictionary(x => x, PvpRank);
			foreach (var x in ranks.Keys)
			{
				x.Pvp.LastRank = ranks[x];
				x.Pvp.PrizeAcquired = 0;
				x.Pvp.Score = PvpBaseScore;
				x.Pvp.League = AdvLeague(x.Pvp.AdvScore);
			}
			SeasonEnd += SeasonLength * (1 + (Accounts.Now - SeasonEnd) / SeasonLength);
		}

		static int PvpRank(Account a) => 1 + Accounts.All.Count(x => x.Pvp.Score > a.Pvp.Score);
		public static int PvpGrade(int score) => Math.Clamp(score / 300, 1, 7);
		static int Skin(Account a) => a.Heroes.First(h => h.Id == a.Teams.First(t => t.Id == a.AceTeam).LeaderHeroId).SkinCode;
		static Team AceTeam(Account a) => a.Teams.First(t => t.Id == a.AceTeam);

		static string PvpInfo(Request r)
		{
			var a = r.Acc;
			PvpUpdate(a);
			var p = a.Pvp;
			int rank = PvpRank(a), all = Accounts.All.Count();
			r.Add(new XElement("pvp_info", At("rank", rank), At("rank_r", 100 * rank / all), At("pvp_score", p.Score), At("next_season", SeasonEnd),
				new XElement("last_season", At("rank", p.LastRank), p.LastRank > 0 ? At("prize_acquired", p.PrizeAcquired) : null),
				new XElement("pvp_ticket", At("cur", p.Ticket), At("max", TicketMax), At("last_update", p.TicketTime), At("update_interval", TicketInterval)),
				new XElement("top_ranking", Accounts.All.OrderByDescending(x => x.Pvp.Score).ThenBy(x => x.Nid).Take(50).Select(x => new XElement("ranking",
					At("username", x.Name), At("user_id", x.Nid), At("rank", PvpRank(x)), At("pvp_score", x.Pvp.Score), At("person_code", x.LeaderPersonCode),
					At("level", x.Level), At("skin_code", Skin(x)))))));
			return "success";
		}

		static string PvpFriendInfo(Request r)
		{
			r.Add(new XElement("pvp_friend_info", r.Acc.Friends.Select(Accounts.Get).Where(f => f != null).Select(f => new XElement("friend",
				At("nid", f.Nid), At("sid", f.Name), At("pvp_score", f.Pvp.Score), At("person_code", f.LeaderPersonCode), At("skin_code", Skin(f))))));
			return "success";
		}

		static string PvpRankingList(Request r)
		{
			if (!int.TryParse(r.Attr("pvp_ranking_list", "grade"), out int grade) || !int.TryParse(r.Attr("pvp_ranking_list", "start_rank"), out int from)
				|| !int.TryParse(r.Attr("pvp_ranking_list", "end_rank"), out int to) || from < 1 || to < from)
				return "invalid";
			r.Add(r.Acc.UserIdNode(), new XElement("pvp_ranking_list", At("grade", grade),
				Accounts.All.Where(x => PvpGrade(x.Pvp.Score) == grade).OrderByDescending(x => x.Pvp.Score).ThenBy(x => x.Nid).Skip(from - 1).Take(to - from + 1)
					.Select(x => new XElement("ranking", At("user_id", x.Nid), At("rank", PvpRank(x)), At("username", x.Name), At("pvp_score", x.Pvp.Score),
						At("win", x.Pvp.Win), At("lose", x.Pvp.Lose)))));
			return "success";
		}

		// The opponent named by a user id: an account, the generated opponent of the battle under way (id 0), or null.
		static Account TargetOf(Request r, string id) => id == "0" ? r.Acc.Pvp.Target : int.TryParse(id, out int nid) ? Accounts.Get(nid) : null;

		static IEnumerable<XElement> TeamNodes(Account a, IEnumerable<Team> teams, string name) => teams.Select(t => new XElement(name, At("id", t.Id), At("leader_hero_id", t.LeaderHeroId),
			t.Slots.Select(s => new XElement("hero", At("id", s.HeroId), At("x", s.X), At("y", s.Y)))));

		static object[] TeamDetail(Account a, List<Team> teams, string teamName)
		{
			var ids = teams.SelectMany(t => t.Slots).Select(s => s.HeroId).ToHashSet();
			return new object[] { new XElement(teamName + "s", TeamNodes(a, teams, teamName)), new XElement("herolist", a.Heroes.Where(h => ids.Contains(h.Id)).Select(HeroNode)),
				new XElement("item_hero", a.Items.Where(i => ids.Contains(i.HeroId)).Select(ItemNode)) };
		}

		static string TeamInfo(Request r)
		{
			var target = r.In.Element("user")?.Element("target_user");
			var t = TargetOf(r, (string)target?.Attribute("id"));
			if (t == null)
				return "invalid_target_user_id";
			string teamId = (string)target.Element("team")?.Attribute("id");
			var team = teamId == null ? AceTeam(t) : t.Teams.FirstOrDefault(x => x.Id.ToString() == teamId);
			if (team == null)
				return "invalid_target_team_id";
			r.Add(TeamDetail(t, new List<Team> { team }, "team"));
			return "success";
		}

		static string PvpLastSeasonPrize(Request r)
		{
			var p = r.Acc.Pvp;
			if (p.LastRank == 0 || p.PrizeAcquired != 0)
				return "no_prize";
			int silver = 1000 * Math.Max(1, 11 - p.LastRank);
			p.PrizeAcquired = 1;
			r.Acc.Silver += silver;
			r.Add(new XElement("user", new XElement("silver", r.Acc.Silver)), new XElement("pvp_last_season_prize", new XElement("prize", new XElement("silver", silver))));
			return "success";
		}

		// A team of node_battle_start: the heroes at their slots (the right side mirrored), each with its equipped items.
		static XElement BattleTeam(Account a, Team t, string side) => new XElement("team", At("side", side), t.Slots.Select(s =>
		{
			var h = HeroOf(a, s.HeroId);
			return new XElement("hero", At("hero_id", h.Id), At("hero_code", h.Code), At("level", h.Level), At("x", side == "left" ? s.X : 5 - s.X), At("y", s.Y), At("skin_code", h.SkinCode),
				new XElement("items", a.Items.Where(i => i.HeroId == h.Id).Select(i => new XElement("item", At("item_code", i.Code), At("level", i.Level)))));
		}));

		/// <summary>The account nearest in score with a name and a team, or else an opponent made from the starting heroes at the team's average level.</summary>
		static Account PickOpponent(Account a, Team team)
		{
			var other = Accounts.All.Where(x => x != a && x.Name.Length > 0).OrderBy(x => Math.Abs(x.Pvp.Score - a.Pvp.Score)).ThenBy(x => x.Nid).FirstOrDefault();
			if (other != null)
				return other;
			var gen = new Account(0, string.Empty, null, true) { Nid = 0, Name = "Challenger", Level = a.Level };
			int level = (int)Math.Round(team.Slots.Average(s => HeroOf(a, s.HeroId).Level));
			gen.Heroes.ForEach(h => h.Level = Math.Max(1, level));
			gen.Pvp.Score = a.Pvp.Score;
			return gen;
		}

		static string PvpBattleStart(Request r)
		{
			var a = r.Acc;
			PvpUpdate(a);
			var team = a.Teams.FirstOrDefault(t => t.Id.ToString() == (string)r.In.Element("user")?.Element("team")?.Attribute("id"));
			if (team == null || team.Slots.Count == 0)
				return "invalid";
			if (a.Pvp.Ticket < PvpCost)
				return "not_enough_pvp_ticket";
			if (a.Pvp.Ticket >= TicketMax)
				a.Pvp.TicketTime = Accounts.Now;
			a.Pvp.Ticket -= PvpCost;
			var t = a.Pvp.Target = PickOpponent(a, team);
			a.Pvp.TeamId = team.Id;
			r.Add(new XElement("user"), new XElement("pvp_battle_start", new XElement("target", At("user_id", t.Nid), At("username", t.Name), At("level", t.Level),
					At("rank", t.Nid == 0 ? 0 : PvpRank(t)), At("person_code", t.LeaderPersonCode), At("skin_code", Skin(t)))),
				new XElement("node_battle_start", new XElement("init_stat", At("user_side", "left"), BattleTeam(a, team, "left"), BattleTeam(t, AceTeam(t), "right"))));
			return "success";
		}

		static void GainExp(Hero h, int exp)
		{
			h.Exp += exp;
			while (h.Exp >= HeroNextExp(h.Level)) { h.Exp -= HeroNextExp(h.Level); h.Level++; }
		}

		/// <summary>Ends the battle begun by pvp_battle_start: the left side's win (by the client's core result) raises score and pays more silver; a give-up is a loss.</summary>
		static string PvpBattleEnd(Request r)
		{
			var a = r.Acc;
			var p = a.Pvp;
			var end = r.In.Element("node_battle_end");
			if (p.Target == null || end == null)
				return "invalid";
			var fin = end.Descendants("fin_stat").FirstOrDefault();
			bool win = (string)end.Attribute("lose") != "1" && (string)fin?.Element("winner")?.Attribute("team") == "left";
			p.Target = null;
			int score = win ? 20 : -10, silver = win ? 200 : 50, exp = win ? 20 : 5;
			p.Score = Math.Max(0, p.Score + score);
			if (win) p.Win++; else p.Lose++;
			a.Silver += silver;
			a.AddExp(exp);
			var heroes = a.Teams.First(t => t.Id == p.TeamId).Slots.Select(s => HeroOf(a, s.HeroId)).ToList();
			var left = fin?.Elements("team").FirstOrDefault(t => (string)t.Attribute("side") == "left");
			r.Add(new XElement("node_battle_end", new XElement("battle_result", new XElement("result", win ? "win" : "lose"), new XElement("herolist", heroes.Select(h =>
			{
				var f = left?.Elements("hero").FirstOrDefault(x => (string)x.Attribute("hero_id") == h.Id.ToString());
				GainExp(h, exp);
				return new XElement("hero", At("id", h.Id), At("hp", (string)f?.Attribute("hp") ?? "0"), At("hp_max", (string)f?.Attribute("hp_max") ?? "1"), At("mp", 0),
					At("level", h.Level), At("get_exp", exp), At("exp", h.Exp), At("next_exp", HeroNextExp(h.Level)));
			})))),
				new XElement("pvp_battle_end", new XElement("pvp_info", At("rank", PvpRank(a))), new XElement("prize", new XElement("pvp_score", p.Score), new XElement("silver", silver))));
			return "success";
		}

		// ---- advanced arena (from user level AdvLevel) ----

		public static int AdvLeague(int score) => Math.Clamp(1 + (score - AdvBaseScore + 200) / 200, 1, 8);
		static int AdvRank(Account a) => 1 + Accounts.All.Count(x => x.Level >= AdvLevel && x.Pvp.League == a.Pvp.League && x.Pvp.AdvScore > a.Pvp.AdvScore);	// within its league

		static string AdvInfo(Request r)
		{
			var a = r.Acc;
			var p = a.Pvp;
			if (a.Level < AdvLevel)
				return "invalid";
			SeasonUpdate();
			r.Add(new XElement("adv_pvp_info", At("league", p.League), At("rank", AdvRank(a)), At("pvp_score", p.AdvScore), At("max_pvp_score", p.AdvMax),
				At("win", p.AdvWin), At("lose", p.AdvLose), At("revenge", p.AdvRevenge), At("cur_season_end", SeasonEnd), At("next_season_start", SeasonEnd + 3600),
				At("last_battle_datetime", p.AdvLastBattle),
				new XElement("adv_pvp_teams", TeamNodes(a, p.AdvTeams, "adv_pvp_team")),
				new XElement("records", p.AdvRecords.Select(rec =>
				{
					var o = rec.Opponent;
					return new XElement("record", At("id", rec.Id), At("battle_id", rec.Id), At("datetime", rec.Time), At("type", rec.Result), At("old_pvp_score", rec.OldScore),
						At("old_max_pvp_score", rec.OldMax), At("is_direct", rec.Direct ? 1 : 0), At("battle_version", GetVersion(null)), At("possible_to_revenge", rec.Result == 2 && !rec.Direct && !rec.Revenged ? 1 : 0),
						At("league", rec.League), At("level", a.Level),
						new XElement("opponent", At("user_id", o.Nid), At("username", o.Name), At("league", rec.OppLeague), At("level", o.Level),
							At("old_pvp_score", rec.OppOldScore), At("old_max_pvp_score", rec.OppOldMax), At("person_code", o.LeaderPersonCode)));
				}))));
			return "success";
		}

		/// <summary>Three teams, each of 1 to 5 of the account's heroes, no hero twice, the leader among them.</summary>
		static string AdvTeamEdit(Request r)
		{
			var a = r.Acc;
			if (a.Level < AdvLevel)
				return "invalid";
			var teams = new List<Team>();
			foreach (var t in r.In.Element("adv_pvp_team_edit")?.Element("adv_pvp_teams")?.Elements("adv_pvp_team") ?? Enumerable.Empty<XElement>())
			{
				var team = new Team { Id = (int?)t.Attribute("id") ?? 0, LeaderHeroId = (int?)t.Attribute("leader_hero_id") ?? 0 };
				team.Slots.AddRange(t.Elements("hero").Select(h => new TeamSlot { HeroId = (int?)h.Attribute("id") ?? 0, X = (int?)h.Attribute("x") ?? -1, Y = (int?)h.Attribute("y") ?? -1 }));
				teams.Add(team);
			}
			var ids = teams.SelectMany(t => t.Slots).Select(s => s.HeroId).ToList();
			if (teams.Count != 3 || teams.Select(t => t.Id).Distinct().Count() != 3 || teams.Any(t => t.Id < 1 || t.Id > 3 || t.Slots.Count < 1 || t.Slots.Count > 5
				|| !t.Slots.Any(s => s.HeroId == t.LeaderHeroId) || t.Slots.Any(s => s.X < 0 || s.X > 2 || s.Y < 0 || s.Y > 2))
				|| ids.Distinct().Count() != ids.Count || ids.Any(id => HeroOf(a, id) == null))
				return "invalid";
			a.Pvp.AdvTeams = teams.OrderBy(t => t.Id).ToList();
			return "success";
		}

		static string AdvTeamInfo(Request r)
		{
			// id 0: the opponent made for this account's last battle with no account to meet
			var t = !int.TryParse(r.Attr("adv_pvp_team_info", "target_user_id"), out int nid) ? null : nid == 0 ? r.Acc.Pvp.AdvRecords.LastOrDefault(x => x.Opponent.Nid == 0)?.Opponent : Accounts.Get(nid);
			if (t == null)
				return "invalid";
			var p = t.Pvp;
			r.Add(new XElement("adv_pvp_team_info", At("level", t.Level), At("league", p.League), At("rank", AdvRank(t)), At("pvp_score", p.AdvScore),
				At("max_pvp_score", p.AdvMax), TeamDetail(t, p.AdvTeams, "adv_pvp_team")));
			return "success";
		}

		static string AdvRanking(Request r)
		{
			if (!int.TryParse(r.Attr("adv_pvp_ranking", "league"), out int league) || league < 1 || league > 8)
				return "invalid";
			r.Add(new XElement("adv_pvp_ranking", At("league", league), new XElement("top_ranking",
				Accounts.All.Where(x => x.Level >= AdvLevel && x.Pvp.League == league).OrderByDescending(x => x.Pvp.AdvScore).ThenBy(x => x.Nid).Take(50)
					.Select(x => new XElement("ranking", At("rank", AdvRank(x)), At("pvp_score", x.Pvp.AdvScore), At("person_code", x.LeaderPersonCode), At("skin_code", Skin(x)),
						At("user_id", x.Nid), At("username", x.Name))))));
			return "success";
		}

		// The client's native battle core, which plays a recorded battle (init_stat, turn_list, fin_stat) to its end.
		[DllImport("HtCore")] static extern void SimulateBattle(StringBuilder battleInfo, StringBuilder db, StringBuilder result);
		[DllImport("HtCore")] static extern int GetVersion(StringBuilder text);
		static int _battleIds;

		static XElement AdvHero(Account a, Team t, TeamSlot s, string side) => new XElement("hero", At("hero_id", s.HeroId), At("hero_code", HeroOf(a, s.HeroId).Code),
			At("level", HeroOf(a, s.HeroId).Level), At("skin_code", HeroOf(a, s.HeroId).SkinCode), At("leader", s.HeroId == t.LeaderHeroId ? 1 : 0), At("x", side == "left" ? s.X : 5 - s.X), At("y", s.Y));

		/// <summary>The three teams of each side fight in order: the winner's team stays with the HP it has left, the loser's next team comes in, until a side has none.</summary>
		static XElement AdvSimulate(Account a, Account o, out bool win)
		{
			var sides = new[] { (a, "left"), (o, "right") };
			var list = new XElement("battle_list");
			var hp = new Dictionary<string, string>();
			int[] cur = { 0, 0 };
			for (int order = 0; cur[0] < 3 && cur[1] < 3; order++)
			{
				var info = new XElement("init_stat", sides.Select((x, i) => new XElement("team", At("side", x.Item2), x.Item1.Pvp.AdvTeams[cur[i]].Slots.Select(s =>
				{
					var h = AdvHero(x.Item1, x.Item1.Pvp.AdvTeams[cur[i]], s, x.Item2);
					if (hp.TryGetValue(x.Item2 + s.HeroId, out string left)) h.Add(At("hp", left));
					return h;
				}))));
				var res = new StringBuilder(1024 * 1024);
				SimulateBattle(new StringBuilder(info.ToString(SaveOptions.DisableFormatting)), new StringBuilder(), res);
				var battle = XElement.Parse(res.ToString());
				battle.SetAttributeValue("battle_order", order);
				var fin = battle.Element("fin_stat");
				string winner = (string)fin.Element("winner").Attribute("team");
				// the statistics the result page sums per hero code, counted from the turns
				var turns = battle.Element("turn_list").Elements("turn").Select(t => t.Element("action")).ToList();
				var hits = turns.SelectMany(t => t.Descendants("hero").Select(x => (By: (string)t.Attribute("iid"), On: (string)x.Attribute("iid"), Dmg: (int)x.Attribute("damage"), Hp: (int)x.Attribute("hp")))).ToList();
				foreach (var team in fin.Elements("team"))
				{
					team.SetAttributeValue("team", (string)team.Attribute("side"));
					foreach (var h in team.Elements("hero"))
					{
						string iid = (string)h.Attribute("iid");
						h.Add(At("action_count", turns.Count(t => (string)t.Attribute("iid") == iid)), At("total_deal", hits.Where(x => x.By == iid).Sum(x => x.Dmg)),
							At("total_damage", hits.Where(x => x.On == iid).Sum(x => x.Dmg)), At("kill_count", hits.Count(x => x.By == iid && x.Hp == 0)), At("total_heal", 0));
						hp[(string)team.Attribute("side") + (string)h.Attribute("hero_id")] = (string)h.Attribute("hp");
					}
				}
				cur[winner == "left" ? 1 : 0]++;
				list.Add(battle);
			}
			win = cur[1] == 3;
			return list;
		}

		/// <summary>With no other account at the level with three teams, an opponent as the normal arena makes one: the starting heroes at the
		/// average level of the account's teams, each a team of its own (three teams, the starting three), at the account's score.</summary>
		static Account AdvOpponent(Account a)
		{
			var gen = new Account(0, string.Empty, null, true) { Nid = 0, Name = "Challenger", Level = a.Level };
			int level = (int)Math.Round(a.Pvp.AdvTeams.SelectMany(t => t.Slots).Average(s => HeroOf(a, s.HeroId).Level));
			gen.Heroes.ForEach(h => h.Level = Math.Max(1, level));
			gen.Pvp.AdvTeams = gen.Heroes.Select((h, i) => new Team { Id = i + 1, LeaderHeroId = h.Id, Slots = { new TeamSlot { HeroId = h.Id, X = 1, Y = 1 } } }).ToList();
			gen.Pvp.AdvScore = gen.Pvp.AdvMax = a.Pvp.AdvScore;
			gen.Pvp.League = a.Pvp.League;
			return gen;
		}

		static XElement AdvStart(Account a, Account o) => new XElement("node_battle_start", new XElement("init_stat", new[] { (a, "left"), (o, "right") }.SelectMany(x =>
			x.Item1.Pvp.AdvTeams.Select((t, i) => new XElement("team", At("side", x.Item2), At("order", i), t.Slots.Select(s => AdvHero(x.Item1, t, s, x.Item2)))))));

		/// <summary>A battle against the nearest advanced-arena score with three teams, or a revenge on the one who beat this account; both sides keep a record for replays.</summary>
		static string AdvBattle(Request r)
		{
			var a = r.Acc;
			var p = a.Pvp;
			string recordId = r.Attr("adv_pvp_battle", "record_id");
			var revenge = r.Attr("adv_pvp_battle", "revenge") == "1" ? p.AdvRecords.FirstOrDefault(x => x.Id.ToString() == recordId && x.Result == 2 && !x.Direct && !x.Revenged) : null;
			SeasonUpdate();
			if (a.Level < AdvLevel || p.AdvTeams.Count != 3 || Accounts.Now < p.AdvLastBattle + AdvCoolTime || (r.Attr("adv_pvp_battle", "revenge") == "1" && revenge == null))
				return "invalid";
			var o = revenge != null ? revenge.Opponent : Accounts.All.Where(x => x != a && x.Level >= AdvLevel && x.Pvp.AdvTeams.Count == 3)
				.OrderBy(x => Math.Abs(x.Pvp.AdvScore - p.AdvScore)).ThenBy(x => x.Nid).FirstOrDefault() ?? AdvOpponent(a);
			var q = o.Pvp;
			var body = new XElement("adv_pvp_battle", AdvStart(a, o), AdvSimulate(a, o, out bool win));
			int old = p.AdvScore, oldMax = p.AdvMax, oppOld = q.AdvScore, oppMax = q.AdvMax, id = ++_battleIds;
			p.AdvScore = Math.Max(0, p.AdvScore + (win ? 20 : -10));
			q.AdvScore = Math.Max(0, q.AdvScore + (win ? -10 : 20));
			p.AdvMax = Math.Max(p.AdvMax, p.AdvScore);
			q.AdvMax = Math.Max(q.AdvMax, q.AdvScore);
			if (win) { p.AdvWin++; q.AdvLose++; } else { p.AdvLose++; q.AdvWin++; }
			if (revenge != null) { revenge.Revenged = true; if (win) p.AdvRevenge++; }
			p.AdvLastBattle = Accounts.Now;
			p.AdvRecords.Add(new ArenaRecord { Id = id, Result = (revenge != null ? 3 : 1) + (win ? 0 : 1), OldScore = old, OldMax = oldMax, Opponent = o, OppOldScore = oppOld, OppOldMax = oppMax, League = p.League, OppLeague = q.League, Time = Accounts.Now, Direct = true, Battle = body });
			q.AdvRecords.Add(new ArenaRecord { Id = id, Result = win ? 2 : 1, OldScore = oppOld, OldMax = oppMax, Opponent = a, OppOldScore = old, OppOldMax = oldMax, League = q.League, OppLeague = p.League, Time = Accounts.Now, Battle = body });
			r.Add(new XElement(body.Name, At("rank", AdvRank(a)), At("old_pvp_score", old), At("pvp_score", p.AdvScore), At("cur_season_end", SeasonEnd), At("next_season_start", SeasonEnd + 3600),
				new XElement("opponent", At("user_id", o.Nid), At("username", o.Name), At("level", o.Level), At("old_pvp_score", oppOld), At("old_max_pvp_score", oppMax), At("league", q.League)),
				body.Elements()));
			return "success";
		}

		static string AdvReplay(Request r)
		{
			var rec = r.Acc.Pvp.AdvRecords.FirstOrDefault(x => x.Id.ToString() == r.Attr("adv_pvp_battle_replay", "record_id"));
			if (rec == null)
				return "invalid";
			r.Add(new XElement("adv_pvp_battle_replay", rec.Battle.Elements()));
			return "success";
		}

		// ---- dispatch ----

		// Slots 1-3 are open from the start, slot 4 from user level 10, slot 5 from level 20; an open slot waits with a monster (Standby).
		static List<DispatchSlotState> Slots(Account a)
		{
			var p = a.Pvp;
			if (p.Slots == null)
			{
				p.Slots = Enumerable.Range(1, SlotCount).Select(i => new DispatchSlotState { Id = i }).ToList();
				p.DispatchRefresh = Accounts.Now + DispatchRefreshInterval;
			}
			bool refresh = Accounts.Now >= p.DispatchRefresh;
			if (refresh)
				p.DispatchRefresh = Accounts.Now + DispatchRefreshInterval;
			foreach (var s in p.Slots)
			{
				bool open = s.Id <= 3 || a.Level >= (s.Id - 3) * 10;
				if (!open) s.State = 0;
				else if (s.State <= 1 || (s.State == 2 && refresh)) Roll(a, s);
				if (s.State == 3 && Accounts.Now >= s.Complete) s.State = 4;
			}
			return p.Slots;
		}

		static void Roll(Account a, DispatchSlotState s)
		{
			var m = Monsters[new Random(a.Nid * 7919 + a.Pvp.Rolls++).Next(Monsters.Length)];
			s.State = 2; s.MonsterId = m.Id; s.Food = m.Food; s.HeroIds.Clear();
		}

		static XElement SlotNode(DispatchSlotState s, int effect = 0)
		{
			var m = Monsters.FirstOrDefault(x => x.Id == s.MonsterId);
			return new XElement("slot", At("id", s.Id), At("state", s.State), s.State < 2 ? null : new object[] { At("monster_id", s.MonsterId), At("food", s.Food), At("effect", effect),
				new XElement("prize", new XElement("item", At("code", m.Item), At("level", 1), At("price", m.Silver))) },
				s.State < 3 ? null : new[] { At("start_time", s.Start), At("expected_complete_time", s.Complete), At("initial_complete_time", s.Initial) });
		}

		static string DispatchList(Request r)
		{
			var a = r.Acc;
			var slots = Slots(a);
			if (r.In.Element("dispatch_list")?.Attribute("gold") != null)
			{
				int gold = Charge("dispatch_refresh");
				if (a.Gold < gold)
					return "not_enough_gold";
				a.Gold -= gold;
				slots.Where(s => s.State == 2).ToList().ForEach(s => Roll(a, s));
				a.Pvp.DispatchRefresh = Accounts.Now + DispatchRefreshInterval;
				r.Add(new XElement("user", new XElement("gold", a.Gold)));
			}
			r.Add(new XElement("dispatch_list", At("next_refresh_time", a.Pvp.DispatchRefresh),
				new XElement("dispatch_hero_list", slots.Where(s => s.State >= 3).SelectMany(s => s.HeroIds.Select(h => new XElement("hero", At("id", h), At("slot_id", s.Id))))),
				new XElement("slot_list", slots.Select(s => SlotNode(s)))));
			return "success";
		}

		static DispatchSlotState SlotOf(Request r, string php) => int.TryParse(r.Attr(php, "slot_id"), out int id) ? Slots(r.Acc).FirstOrDefault(s => s.Id == id) : null;

		/// <summary>Sends 1 to 5 free heroes after the slot's monster for the time the client's core computed; costs the slot's food.</summary>
		static string DispatchStart(Request r)
		{
			var a = r.Acc;
			var s = SlotOf(r, "dispatch_start");
			var ids = r.In.Element("dispatch_start")?.Element("hero_list")?.Elements("hero").Select(h => (int?)h.Attribute("id") ?? 0).ToList() ?? new List<int>();
			var busy = a.Pvp.Slots.Where(x => x.State >= 3).SelectMany(x => x.HeroIds).ToHashSet();
			if (s == null || s.State != 2 || r.Attr("dispatch_start", "monster_id") != s.MonsterId.ToString() || !int.TryParse(r.Attr("dispatch_start", "require_time"), out int sec) || sec <= 0
				|| ids.Count < 1 || ids.Count > 5 || ids.Distinct().Count() != ids.Count || ids.Any(id => HeroOf(a, id) == null || busy.Contains(id)))
				return "invalid";
			a.FoodNode();
			if (a.Food < s.Food)
				return "not_enough_food";
			a.Food -= s.Food;
			s.State = 3; s.HeroIds.AddRange(ids);
			s.Start = Accounts.Now; s.Complete = s.Initial = s.Start + sec;
			r.Add(new XElement("user", a.FoodNode()), new XElement("dispatch_start", SlotNode(s)));
			return "success";
		}

		static string DispatchReduceTime(Request r)
		{
			var a = r.Acc;
			var s = SlotOf(r, "dispatch_reduce_time");
			if (s == null || s.State != 3)
				return "invalid";
			int gold = Charge("dispatch_30min_reduction");
			if (a.Gold < gold)
				return "not_enough_gold";
			a.Gold -= gold;
			s.Complete = Math.Max(Accounts.Now, s.Complete - ReduceSeconds);
			if (s.Complete <= Accounts.Now) s.State = 4;
			r.Add(new XElement("user", new XElement("gold", a.Gold)), new XElement("dispatch_reduce_time", new XElement("slot", At("id", s.Id), At("state", s.State),
				At("monster_id", s.MonsterId), At("start_time", s.Start), At("expected_complete_time", s.Complete), At("initial_complete_time", s.Initial))));
			return "success";
		}

		static string DispatchGiveup(Request r)
		{
			var a = r.Acc;
			var s = SlotOf(r, "dispatch_giveup");
			if (s == null || s.State != 3)
				return "invalid";
			int silver = Charge("dispatch_giveup");
			if (a.Silver < silver)
				return "not_enough_silver";
			a.Silver -= silver;
			Roll(a, s);
			r.Add(new XElement("user", new XElement("silver", a.Silver)));
			return "success";
		}

		/// <summary>A finished dispatch pays the bounty, the heroes' exp and the prize item (which needs a free stock slot), then the slot waits with a new monster.</summary>
		static string DispatchComplete(Request r)
		{
			var a = r.Acc;
			var s = SlotOf(r, "dispatch_complete");
			if (s == null || s.State != 4)
				return "invalid";
			if (a.Items.Count(i => i.HeroId == 0) >= a.ItemSlots)
				return "item_stock_is_full";
			var m = Monsters.First(x => x.Id == s.MonsterId);
			var heroes = s.HeroIds.Select(id => HeroOf(a, id)).Where(h => h != null).ToList();
			heroes.ForEach(h => GainExp(h, m.Exp));
			var item = new Item { Id = a.NextId++, Code = m.Item };
			a.Items.Add(item);
			ChatItem(a, ChatItemDispatch, item);
			a.Silver += m.Silver;
			Roll(a, s);
			r.Add(new XElement("user", new XElement("silver", a.Silver)), new XElement("dispatch_complete", new XElement("hero_list", heroes.Select(h =>
			{
				var n = HeroNode(h);
				n.Add(At("get_exp", m.Exp));
				return n;
			}))), new XElement("item_stock", ItemNode(item)));
			return "success";
		}
	}
}
