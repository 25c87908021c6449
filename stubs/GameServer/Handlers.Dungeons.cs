// Stand-in game server: the normal dice-board dungeon (map start, node events, node battles, clear and prizes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>The map an account is playing: its board (node pos -> type), the rolls ahead and what was gained.</summary>
	public class MapRun
	{
		public string MapId;
		public int Episode, Chapter, Level, TeamId, Battles;
		public readonly SortedDictionary<string, string> Nodes = new SortedDictionary<string, string>();
		public readonly HashSet<string> Done = new HashSet<string>();
		public readonly Dictionary<int, int> Hand = new Dictionary<int, int>();	// cards carried (code -> count), still counted in the stock until used
		public readonly Dictionary<int, (int Hp, int Max)> Hp = new Dictionary<int, (int, int)>();	// team heroes' HP after their last battle
		public int ThiefHp, ThiefMax;	// the thief of the harder maps (ThiefMax 0: none)
		public readonly Random Dice = new Random();
		public string Battle;		// pos of the battle in progress
		public bool Lost, Cleared;
		public int Picks;		// reward boxes opened
		public int PicCode;		// the hero of the board's picture nodes
	}

	public static partial class Handlers
	{
		public const int MapFoodCost = 5, ExpNode = 30, BattleExp = 20, ClearSilver = 500, FirstClearGold = 5, PrizeAddGold = 10, ThiefTurn = 1, ThiefSilver = 100, ClearExp = 100;
		public static int MapPicRate = 30;	// percent of map clears that find a hero picture
		// First-clear prizes of the normal tier's chapters (CommonType code, count), keyed by the chapter's level-0 map as the episode page looks them up.
		static readonly Dictionary<string, (int Code, int Count)> MapClearPrizes = new Dictionary<string, (int, int)>
			{ ["1030"] = (1, 20), ["1040"] = (121, 2), ["1050"] = (5, 5), ["1060"] = (3, 10), ["1070"] = (2, 3000) };
		// The thief appears on the start's turn, before the first roll, so its node is ahead of the marker (it moves on ahead of it, never back).
		public const string ThiefNode = "0:3";
		// Node types along a chapter's path from its first node after the start; the last node is the boss.
		static readonly string[] Board = { "exp", "battle", "chest", "card", "cure", "heropic" };
		// Chapters of the story episodes 1-4 in play order, and how many are shared before the route chosen (the client's MapUtil).
		static readonly int[] EpChapters = { 7, 10, 12, 10 }, EpShared = { 7, 7, 6, 7 };

		static partial void RegisterDungeons()
		{
			Table["map_initialize"] = (true, MapInitialize);
			Table["node_exp"] = (true, NodeExp);
			Table["card_acquire"] = (true, CardAcquire);
			Table["node_battle_start"] = (true, NodeBattleStart);
			Table["node_battle_end"] = (true, NodeBattleEnd);
			Table["node_battle_retry"] = (true, NodeBattleRetry);
			Table["node_revive"] = (true, NodeRevive);
			Table["map_fail"] = (true, r => { r.Acc.Run = null; return "success"; });
			Table["map_clear"] = (true, MapClear);
			Table["map_clear_prize"] = (true, MapClearPrize);
			Table["card_use"] = (true, CardUse);
			Table["node_thief"] = (true, NodeThief);
			Table["episode_setting"] = (true, EpisodeSetting);
		}

		// Progress: level (0 and 1 are one tier) * 10000 + episode * 100 + the chapter's place in its episode (a route's chapters
		// follow the shared ones); a map is open up to the one after the last cleared: the next chapter, episode, then tier.
		static int ProgressKey(string mapId) => mapId == "0" ? 0 : Math.Max(int.Parse(mapId) % 10, 1) * 10000 + int.Parse(mapId) / 1000 * 100
			+ (int.Parse(mapId) / 10 % 100 < 10 ? int.Parse(mapId) / 10 % 100 - 1 : EpShared[int.Parse(mapId) / 1000 - 1] + int.Parse(mapId) / 10 % 10 - 1);
		static int NextKey(int key) => key == 0 ? 10100 : key % 100 + 1 < EpChapters[key / 100 % 100 - 1] ? key + 1
			: key / 100 % 100 < EpChapters.Length ? key / 100 * 100 + 100 : (key / 10000 + 1) * 10000 + 100;

		// src/Resources, found from the program's folder up, as the engine stand-in finds it.
		static readonly string ResourcesDir = FindResources(AppContext.BaseDirectory);
		static string FindResources(string dir) => dir == null ? null : Directory.Exists(Path.Combine(dir, "src", "Resources")) ? Path.Combine(dir, "src", "Resources") : FindResources(Path.GetDirectoryName(dir));

		/// <summary>The nodes of path 0 (node_0_NN) in the chapter's map data, MapData/Data/[ep][ch:00]0 as the client loads it (MapXMLLoader.MapBinaryLoad's
		/// layout); 0 when the chapter has no map.</summary>
		public static int MapLength(int ep, int ch)
		{
			string file = Path.Combine(ResourcesDir ?? "", "MapData", "Data", string.Format("{0}{1:00}0.bytes", ep, ch));
			if (!File.Exists(file))
				return 0;
			using var br = new BinaryReader(File.OpenRead(file));
			br.ReadBytes(12);
			br.ReadString();
			br.ReadBytes(37 * 4);
			br.ReadString();
			br.ReadString();
			for (int i = 0; i < 3; i++) { br.ReadString(); br.ReadBoolean(); }
			br.ReadBoolean();
			int nodes = 0;
			for (int tiles = br.ReadInt32(); tiles > 0; tiles--)
			{
				br.ReadBytes(17);
				br.ReadString();
				for (int k = 0; k < 2; k++)		// sub tiles, tile objects
					for (int n = br.ReadInt32(); n > 0; n--) { br.ReadBytes(13); br.ReadString(); }
				for (int n = br.ReadInt32(); n > 0; n--) { br.ReadBytes(20); br.ReadString(); }
				for (int n = br.ReadInt32(); n > 0; n--) { br.ReadInt32(); nodes += br.ReadInt32() == 0 ? 1 : 0; br.ReadBytes(8); }
				for (int n = br.ReadInt32(); n > 0; n--) { br.ReadInt32(); br.ReadString(); br.ReadBytes(5); }
				for (int n = br.ReadInt32(); n > 0; n--) { br.ReadInt32(); br.ReadString(); br.ReadBytes(12); }
			}
			return nodes;
		}

		// The developer menu sets the last cleared map (one the server plays, or "0": none); its route choices are the client's.
		static string EpisodeSetting(Request r)
		{
			string id = r.Attr("episode", "last_clear_map_id");
			if (!int.TryParse(id, out int m) || m != 0 && (m / 1000 < 1 || m / 1000 > EpChapters.Length || m % 10 > 3 || MapLength(m / 1000, m / 10 % 100) < 2))
				return "invalid";
			r.Acc.LastClearMapId = m.ToString();
			return "success";
		}

		static string Rolls(Random rnd, int count) => string.Concat(Enumerable.Range(0, count).Select(_ => rnd.Next(100).ToString("00")));

		static XElement CardStock(Account a) => new XElement("card_stock", a.Cards.Select(c => new XElement("card", new XAttribute("code", c.Key), new XAttribute("count", c.Value))));

		static string MapInitialize(Request r)
		{
			var a = r.Acc;
			var map = r.In.Element("map");
			if (map == null || !int.TryParse((string)map.Attribute("episode"), out int ep) || !int.TryParse((string)map.Attribute("chapter"), out int ch)
				|| !int.TryParse((string)map.Attribute("level"), out int level) || !int.TryParse(r.Attr("team", "id"), out int teamId))
				return "invalid";
			string mapId = string.Format("{0}{1:00}{2}", ep, ch, Math.Max(level, 1));	// a story level's run is its normal level's map (the client records its clear by this id)
			int length = ep >= 1 && ep <= EpChapters.Length && ch >= 1 ? MapLength(ep, ch) : 0;
			if (length < 2 || level < 0 || level > 3 || a.Teams.All(t => t.Id != teamId))
				return "invalid";
			if (ProgressKey(mapId) > NextKey(ProgressKey(a.LastClearMapId)))
				return "locked_map";	// not "invalid": the game answers that one by going back to the intro
			var deck = (r.In.Element("cards")?.Elements("card") ?? Enumerable.Empty<XElement>())
				.Select(c => (Code: (int)c.Attribute("code"), Count: (int)c.Attribute("count"))).ToList();
			if (deck.Any(c => c.Count < 1 || !a.Cards.TryGetValue(c.Code, out int have) || have < c.Count))
				return "invalid";
			a.FoodNode();
			if (a.Food < MapFoodCost)
			{
				r.Add(a.FoodNode());
				return "not_enough_food";
			}
			a.Food -= MapFoodCost;
			var run = a.Run = new MapRun { MapId = mapId, Episode = ep, Chapter = ch, Level = level, TeamId = teamId, PicCode = PicCode(a) };
			foreach (var c in deck)
				run.Hand[c.Code] = c.Count;
			// a thief (one more hit point per level) roams the maps above the first level, a prize for each catch
			run.ThiefHp = run.ThiefMax = level > 0 ? level + 1 : 0;
			for (int i = 1; i < length; i++)
				run.Nodes["0:" + i] = i == length - 1 ? "boss" : Board[(i - 1) % Board.Length];
			r.Add(new XElement("type", "normal"),
				new XElement("map", new XAttribute("id", mapId), new XAttribute("episode", ep), new XAttribute("chapter", ch), new XAttribute("level", level)),
				new XElement("node_map", new XElement("path", new XAttribute("id", 0), new XAttribute("from", "0:0"), new XAttribute("length", length))),
				new XElement("nodes", run.Nodes.Select(n => new XElement("node", new XAttribute("pos", n.Key), new XAttribute("type", n.Value),
					n.Value == "exp" ? new XAttribute("exp", ExpNode) : null, n.Value == "card" ? new XAttribute("card_code", Codes.Cards[0]) : null,
					n.Value == "heropic" ? new XAttribute("hero_code", run.PicCode) : null))),
				new XElement("chest_prizes", Enumerable.Range(1, 10).Select(l => new XElement("prize", new XAttribute("level", l), new XAttribute("silver", 100 * l)))),
				new XElement("dice", Rolls(run.Dice, 30)),
				new XElement("map_clear_config", new XElement("prize_add", new XAttribute("gold", PrizeAddGold))),
				new XElement("estimation_popup", 0),
				level > 0 ? new XElement("thief_event", new XElement("thief", new XAttribute("grade", "abc"[level - 1].ToString()), new XAttribute("hp", run.ThiefHp),
					new XAttribute("hp_max", run.ThiefMax), new XAttribute("turn", ThiefTurn), new XAttribute("node", ThiefNode), new XAttribute("dice", ThiefDice(run))),
					new XElement("prizes", Enumerable.Range(1, run.ThiefMax).Select(l => new XElement("prize", new XAttribute("level", l), new XAttribute("silver", ThiefSilver * l))))) : null,
				a.FoodNode(), CardStock(a));
			return "success";
		}

		/// <summary>The stops the client's node trace (the nodes its board requests carry) reports: a picture node stopped on is taken,
		/// its picture given at the clear.</summary>
		static void Trace(Request r)
		{
			foreach (var n in r.In.Element("nodes")?.Elements("node") ?? Enumerable.Empty<XElement>())
				if ((string)n.Attribute("type") == "heropic" && r.Acc.Run?.Nodes.GetValueOrDefault((string)n.Attribute("pos")) == "heropic")
					r.Acc.Run.Done.Add((string)n.Attribute("pos"));
		}

		/// <summary>The run and the node the request names, when that node is on the board, of the type and not yet used.</summary>
		static MapRun RunNode(Request r, string element, string attr, out string pos, params string[] types)
		{
			Trace(r);
			pos = r.Attr(element, attr);
			var run = r.Acc.Run;
			return run != null && run.Nodes.TryGetValue(pos, out string type) && types.Contains(type) && !run.Done.Contains(pos) ? run : null;
		}

		static IEnumerable<Hero> TeamHeroes(Account a, int teamId) =>
			a.Teams.First(t => t.Id == teamId).Slots.Select(s => a.Heroes.FirstOrDefault(h => h.Id == s.HeroId)).Where(h => h != null);

		/// <summary>Adds exp to a hero, levelling up while it reaches the next level's exp.</summary>
		static void GiveExp(Hero h, int exp)
		{
			h.Exp += exp;
			while (h.Exp >= HeroNextExp(h.Level))
				h.Exp -= HeroNextExp(h.Level++);
		}

		static string NodeExp(Request r)
		{
			var run = RunNode(r, "node_exp", "pos", out string pos, "exp");
			if (run == null)
				return "invalid";
			run.Done.Add(pos);
			foreach (var h in TeamHeroes(r.Acc, run.TeamId))
				GiveExp(h, ExpNode);
			return "success";
		}

		// The card node's card goes into the hand the run carries (the deck taken from stock at map_initialize).
		static string CardAcquire(Request r)
		{
			var run = RunNode(r, "card_acquire", "pos", out string pos, "card");
			if (run == null)
				return "invalid";
			run.Done.Add(pos);
			int code = Codes.Cards[0];
			run.Hand[code] = run.Hand.GetValueOrDefault(code) + 1;
			r.Acc.Cards[code] = r.Acc.Cards.GetValueOrDefault(code) + 1;
			r.Add(new XElement("card_stock", new XElement("card", new XAttribute("code", code), new XAttribute("count", r.Acc.Cards.GetValueOrDefault(code)))));
			return "success";
		}

		// The monsters of a battle node: the account's own hero codes at the chapter's level, one more for the boss.
		static XElement MonsterTeam(MapRun run, bool boss) => new XElement("team", new XAttribute("side", "right"),
			Codes.Heroes.Take(boss ? 3 : 2).Select((code, i) => new XElement("hero", new XAttribute("hero_id", 0), new XAttribute("hero_code", code),
				new XAttribute("level", run.Chapter), new XAttribute("x", 3 + i % 2), new XAttribute("y", i), new XAttribute("skin_code", 0), new XElement("items"))));

		static string NodeBattleStart(Request r)
		{
			var a = r.Acc;
			var run = RunNode(r, "node_battle_start", "pos", out string pos, "battle", "boss");
			if (run == null || run.Lost)
				return "invalid";
			run.Battle = pos;
			var team = a.Teams.First(t => t.Id == run.TeamId);
			var left = new XElement("team", new XAttribute("side", "left"), team.Slots.Select(s => (Slot: s, Hero: a.Heroes.First(h => h.Id == s.HeroId))).Select(x =>
				new XElement("hero", new XAttribute("hero_id", x.Hero.Id), new XAttribute("hero_code", x.Hero.Code), new XAttribute("level", x.Hero.Level),
					new XAttribute("x", x.Slot.X), new XAttribute("y", x.Slot.Y), new XAttribute("skin_code", x.Hero.SkinCode),
					new XElement("items", a.Items.Where(i => i.HeroId == x.Hero.Id).Select(i => new XElement("item", new XAttribute("item_code", i.Code), new XAttribute("level", i.Level)))))));
			r.Add(new XElement("node_battle_start", new XElement("init_stat", new XAttribute("user_side", "left"), left, MonsterTeam(run, run.Nodes[pos] == "boss")),
				new XElement("battle_sequence", new XAttribute("idx", 0), new XAttribute("total_cnt", 1))));
			return "success";
		}

		static string NodeBattleEnd(Request r)
		{
			var a = r.Acc;
			var run = a.Run;
			var end = r.In.Element("node_battle_end");
			if (run?.Battle == null || end == null)
				return "invalid";
			bool win = (string)end.Attribute("lose") != "1" && (string)end.Descendants("fin_stat").FirstOrDefault()?.Element("winner")?.Attribute("team") == "left";
			var heroes = TeamHeroes(a, run.TeamId).ToList();
			// the heroes' HP after the battle, from the result the client's core computed
			var hp = end.Descendants("fin_stat").Elements("team").Where(t => (string)t.Attribute("side") == "left").Elements("hero")
				.ToDictionary(h => (string)h.Attribute("hero_id"), h => (string)h.Attribute("hp"));
			foreach (var f in end.Descendants("fin_stat").Elements("team").Where(t => (string)t.Attribute("side") == "left").Elements("hero"))
				if (int.TryParse((string)f.Attribute("hero_id"), out int id) && heroes.Any(h => h.Id == id) && (int?)f.Attribute("hp") is int now && (int?)f.Attribute("hp_max") is int max)
					run.Hp[id] = (now, max);
			if (win)
			{
				run.Done.Add(run.Battle);
				run.Battles++;
				foreach (var h in heroes)
					GiveExp(h, BattleExp);
				a.AddExp(BattleExp);
			}
			else
				run.Lost = true;
			run.Battle = win ? null : run.Battle;
			r.Add(new XElement("dice", Rolls(run.Dice, 30)),
				new XElement("node_battle_end", new XElement("battle_result", new XElement("result", win ? "win" : "lose"),
					new XElement("herolist", heroes.Select(h => ResultHero(h, end, win ? BattleExp : 0))))));
			return "success";
		}

		/// <summary>A hero of a battle's result as the result page reads it: HP and SP the client's core left it (fin_stat), its level and exp after the battle.</summary>
		static XElement ResultHero(Hero h, XElement end, int getExp)
		{
			var f = end.Descendants("fin_stat").Elements("team").Where(t => (string)t.Attribute("side") == "left").Elements("hero").FirstOrDefault(x => (string)x.Attribute("hero_id") == h.Id.ToString());
			string sp = (string)f?.Attribute("sp") ?? (string)f?.Attribute("mp") ?? "0";
			return new XElement("hero", new XAttribute("id", h.Id), new XAttribute("hp", (string)f?.Attribute("hp") ?? "0"), new XAttribute("hp_max", (string)f?.Attribute("hp_max") ?? "1"),
				new XAttribute("mp", sp), new XAttribute("sp", sp), new XAttribute("level", h.Level), new XAttribute("exp", h.Exp), new XAttribute("next_exp", HeroNextExp(h.Level)), new XAttribute("get_exp", getExp));
		}

		static string NodeBattleRetry(Request r)
		{
			var a = r.Acc;
			var run = a.Run;
			if (run == null || !run.Lost || run.Battle != r.Attr("node_battle_retry", "pos"))
				return "invalid";
			int cost = Charge("battle_retry");
			if (a.Gold < cost)
				return "no_gold";
			a.Gold -= cost;
			run.Lost = false;
			foreach (var id in run.Hp.Keys.ToList())	// the team fights again at full HP
				run.Hp[id] = (run.Hp[id].Max, run.Hp[id].Max);
			r.Add(User(a, new XElement("gold", a.Gold)));
			return "success";
		}

		static string NodeRevive(Request r)
		{
			var a = r.Acc;
			// only a fallen hero of the run's team, for the gold the camp data quoted
			if (a.Run == null || !int.TryParse(r.Attr("node_revive", "hero_id"), out int id) || !a.Run.Hp.TryGetValue(id, out var s) || s.Hp > 0)
				return "invalid";
			int cost = Charge("hero_revive");
			if (a.Gold < cost)
				return "no_gold";
			a.Gold -= cost;
			a.Run.Hp[id] = (s.Max, s.Max);
			r.Add(new XElement("heroes", HeroState(a.Run, id, 0)));
			return "success";
		}

		// The marker passes battle nodes without a fight and stops on the boss (MarkerMove.ComposeMoveNodeList): the board is won with its boss.
		static bool BoardWon(MapRun run) => run != null && !run.Lost && !run.Cleared && run.Nodes.All(n => n.Value != "boss" || run.Done.Contains(n.Key));

		static string MapClear(Request r)
		{
			var a = r.Acc;
			var run = a.Run;
			if (!BoardWon(run))
				return "invalid";
			run.Cleared = true;
			bool first = ProgressKey(run.MapId) > ProgressKey(a.LastClearMapId);
			if (first)
				a.LastClearMapId = run.MapId;
			var taken = new List<Item>();
			foreach (var code in r.In.Element("take_items")?.Elements("item").Select(i => (int)i.Attribute("code")) ?? Enumerable.Empty<int>())
				taken.Add(new Item { Id = a.NextId++, Code = code });
			a.Items.AddRange(taken);
			taken.ForEach(i => ChatItem(a, ChatItemChapter, i));
			a.Silver += ClearSilver;
			if (first)
				a.Gold += FirstClearGold;
			a.AddExp(ClearExp);
			// the chapter's first-clear prize (the normal tier's, by its level-0 map), and a hero picture found at the server's rate
			var special = first && run.Level <= 1 && MapClearPrizes.TryGetValue(run.MapId.Substring(0, 3) + "0", out var p) ? GivePrize(a, p.Code, p.Count, 0, 0) : null;
			if (special != null)
				special.Name = "prize_special";
			// the pictures of the picture nodes the marker stopped on, and one found at the server's rate
			var pics = run.Nodes.Where(n => n.Value == "heropic" && run.Done.Contains(n.Key)).Select(n => GivePrize(a, 201, 1, run.PicCode, ChatHeroPicChapter)).ToList();
			if (Random.Shared.Next(100) < MapPicRate)
				pics.Add(GivePrize(a, 201, 1, PicCode(a), ChatHeroPicChapter));
			r.Add(new XElement("item_stock", taken.Select(ItemNode)), CardStock(a),
				first ? new XElement("prize_regular", new XElement("gold", FirstClearGold)) : null, special,
				pics.Count == 0 ? null : new XElement("heropic_list", pics.Elements("heropic")),
				User(a, new XElement("silver", a.Silver), new XElement("gold", a.Gold), a.FoodNode(), new XElement("scoch_stone", a.ScochStone), a.CherryNode(), a.LevelNodes()));
			return "success";
		}

		// The first-clear prizes of the maps the account has still to clear (map_info).
		static IEnumerable<XElement> MapClearPrizeNodes(Account a) => MapClearPrizes.Where(p => ProgressKey(p.Key) > ProgressKey(a.LastClearMapId)).Select(p =>
			new XElement("map_clear_prize", new XAttribute("map_id", p.Key), new XElement("prize", new XAttribute("code", p.Value.Code), new XAttribute("count", p.Value.Count))));

		static string MapClearPrize(Request r)
		{
			var a = r.Acc;
			var run = a.Run;
			var option = r.In.Element("option");
			// boxes are picked on the won board before map_clear; the first is free, each further one (option level 1, 2) costs the prize_add gold of map_initialize
			int level = (int?)option?.Attribute("level") ?? 0;
			if (!BoardWon(run) || level != run.Picks || level > 2 || (level > 0 && (int?)option.Attribute("gold") != PrizeAddGold))
				return "invalid";
			if (level > 0 && a.Gold < PrizeAddGold)
				return "not_enough_gold";
			a.Gold -= level > 0 ? PrizeAddGold : 0;
			run.Picks++;
			int silver = 200 * (level + 1);
			a.Silver += silver;
			r.Add(User(a, new XElement("silver", a.Silver), new XElement("gold", a.Gold)),
				new XElement("prize", new XElement("silver", silver)));
			return "success";
		}

		static string ThiefDice(MapRun run) => string.Concat(Enumerable.Range(0, 4).Select(_ => run.Dice.Next(1, 3)));

		static XElement HeroState(MapRun run, int id, int sp = -1) => new XElement("hero", new XAttribute("id", id), new XAttribute("hp", run.Hp[id].Hp), new XAttribute("hp_max", run.Hp[id].Max),
			sp >= 0 ? new XAttribute("sp", sp) : null, sp >= 0 ? new XAttribute("mp", sp) : null);

		/// <summary>A catch (or the thief card) takes one HP off the thief and pays the prize of that catch; dice for its next moves while it lasts.</summary>
		static XElement ThiefHit(Account a, MapRun run)
		{
			run.ThiefHp--;
			a.Silver += ThiefSilver * (run.ThiefMax - run.ThiefHp);
			return new XElement("thief_event", new XElement("thief", new XAttribute("hp", run.ThiefHp), new XAttribute("hp_max", run.ThiefMax),
				run.ThiefHp > 0 ? new XAttribute("dice", ThiefDice(run)) : null));
		}

		static string NodeThief(Request r)
		{
			Trace(r);
			var run = r.Acc.Run;
			// the client sends its turn counter before raising it for the turn being played
			if (run == null || run.ThiefHp < 1 || !run.Nodes.ContainsKey(r.Attr("node_thief", "pos")) || !int.TryParse(r.Attr("node_thief", "turn"), out int turn) || turn + 1 < ThiefTurn)
				return "invalid";
			r.Add(ThiefHit(r.Acc, run), new XElement("dice", Rolls(run.Dice, 30)));
			return "success";
		}

		// A card of the run's hand: heal (1, 10: the living by 30/60%; 16: all to full), fill SP (2, 11), revive the hero param (9 full, 13 half),
		// free dice (12: the next roll is param), pick the stock card param into the hand (14), hit the thief (15); the others act in battle.
		static string CardUse(Request r)
		{
			Trace(r);
			var a = r.Acc;
			var run = a.Run;
			string pos = r.Attr("card_use", "node");
			if (run == null || run.Lost || !int.TryParse(r.Attr("card_use", "code"), out int code) || run.Hand.GetValueOrDefault(code) < 1 || pos != "0:0" && !run.Nodes.ContainsKey(pos))
				return "invalid";
			int param = int.TryParse(r.Attr("card_use", "param"), out int p) ? p : -1;
			var heroes = new List<XElement>();
			XElement extra = null, move = null;
			switch (code)
			{
				case 1: case 10: case 16:
					foreach (var id in run.Hp.Where(h => (h.Value.Hp > 0 || code == 16) && h.Value.Hp < h.Value.Max).Select(h => h.Key).ToList())
					{
						var s = run.Hp[id];
						run.Hp[id] = (Math.Min(s.Max, s.Hp + s.Max * (code == 1 ? 30 : code == 10 ? 60 : 100) / 100), s.Max);
						heroes.Add(HeroState(run, id));
					}
					if (heroes.Count == 0)
						return "invalid";
					break;
				case 2: case 11:
					heroes.AddRange(run.Hp.Where(h => h.Value.Hp > 0).Select(h => HeroState(run, h.Key, 100)));
					break;
				case 9: case 13:
					if (!run.Hp.TryGetValue(param, out var dead) || dead.Hp > 0)
						return "invalid";
					run.Hp[param] = (code == 9 ? dead.Max : dead.Max / 2, dead.Max);
					heroes.Add(HeroState(run, param));
					break;
				case 12:
					if (param < 1 || param > 6)
						return "invalid";
					extra = new XElement("dice", (param - 1).ToString("00") + Rolls(run.Dice, 29));
					move = new XElement("move", param);
					break;
				case 14:
					if (param == 14 || a.Cards.GetValueOrDefault(param) <= run.Hand.GetValueOrDefault(param))
						return "invalid";
					run.Hand[param] = run.Hand.GetValueOrDefault(param) + 1;
					break;
				case 15:
					if (run.ThiefHp < 1)
						return "invalid";
					extra = ThiefHit(a, run);
					break;
			}
			run.Hand[code]--;
			a.Cards[code]--;
			r.Add(heroes.Count > 0 ? new XElement("heroes", heroes) : null, extra, move);
			return "success";
		}
	}
}
