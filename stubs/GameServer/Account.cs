// Stand-in game server: the accounts and their state, kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public class Hero { public int Id, Code, Level = 1, Exp, SkinCode, GradeExp, Dev; public int[] Bonus = new int[5]; public int PersonCode => Code / 100; }
	public class Item { public int Id, Code, Level = 1, HeroId; public string Part = string.Empty; public List<(int Type, int Value, int Grade)> Polish = new List<(int, int, int)>(); }
	public class TeamSlot { public int HeroId, X, Y; }
	public class Team { public int Id, LeaderHeroId; public List<TeamSlot> Slots = new List<TeamSlot>(); }

	public class Account
	{
		public int Nid, Platform;
		public string Key, Password, Session = string.Empty, Name = string.Empty;
		public int Symbol = -1, Level = 1, Exp, Silver = 5000, Gold, Food = 30, FoodMax = 30, FriendPoint, ScochStone;
		public long FoodTime = Accounts.Now, LastLogin;
		public int[] Cherries = new int[8];	// str spd spr int vit exp exp2 exp3
		public List<Hero> Heroes = new List<Hero>();
		public List<Item> Items = new List<Item>();
		public SortedDictionary<int, int> Cards = new SortedDictionary<int, int>();
		public List<Team> Teams = new List<Team>();
		public int AceTeam = 1, ItemSlots = 30, NextId = 1;
		public string LastClearMapId;
		public int TutorialState;
		public MapRun Run;	// the dungeon map in play (Handlers.Dungeons.cs)
		public TempleRun Temple; public DateTime TempleDay; public int TempleTriesToday;	// the weekday temple run and today's tries (Handlers.Temple.cs)
		public SortedSet<int> PersonCodes = new SortedSet<int>(), EventPrizes = new SortedSet<int>();
		public List<int> Friends = new List<int>(), FriendRequests = new List<int>();
		public List<XElement> Messages = new List<XElement>(), HeroPics = new List<XElement>();
		public SortedDictionary<int, int> GradePics = new SortedDictionary<int, int>();	// grade -> count
		public HashSet<(int Person, int Skin)> Skins = new HashSet<(int, int)>();
		public SortedSet<int> BookPrizes = new SortedSet<int>();
		public Dictionary<int, long> PointSent = new Dictionary<int, long>();	// friend nid -> time this account last gave a friend point
		public HashSet<int> PointGifts = new HashSet<int>();	// friends whose given point waits to be taken
		public Dictionary<int, Quest> Quests = new Dictionary<int, Quest>();
		public Dictionary<string, (string Platform, long First, long Last)> Invites = new Dictionary<string, (string, long, long)>();
		public HashSet<string> Coupons = new HashSet<string>();
		public int ChatSeen;
		public int AttendDays;
		public DateTime LastAttend;
		public PvpState Pvp = new PvpState();	// arena and dispatch (Handlers.Pvp.cs)
		public ExpeditionRun Expedition;	// Handlers.Expedition.cs
		public List<Raid> Raids = new List<Raid>(); public RaidFight Fight; public Dictionary<int, long> Helped = new Dictionary<int, long>();	// wanted raids (Handlers.Raid.cs); helper nid -> end of its cool time
		public Dictionary<string, (long Start, long End, DateTime Claimed)> Supplies = new Dictionary<string, (long, long, DateTime)>();	// daily supply contracts: gold, food, heropic (Handlers.Camp.cs)

		public const int FoodInterval = 600, FriendMax = 30, FriendPointMax = 100;
		public static readonly string[] CherryNames = { "str", "spd", "spr", "int", "vit", "exp", "exp2", "exp3" };

		public Account(int platform, string key, string password, bool skipTutorial)
		{
			Platform = platform; Key = key; Password = password;
			LastClearMapId = skipTutorial ? Codes.SkipMapId : Codes.NewMapId;
			TutorialState = skipTutorial ? Codes.SkipTutorialState : 0;
			var team = new Team { Id = 1 };
			foreach (int code in Codes.Heroes)
			{
				var hero = new Hero { Id = NextId++, Code = code };
				Heroes.Add(hero);
				PersonCodes.Add(hero.PersonCode);
				team.Slots.Add(new TeamSlot { HeroId = hero.Id, X = 0, Y = team.Slots.Count });
			}
			team.LeaderHeroId = team.Slots[0].HeroId;
			Teams.Add(team);
			foreach (int code in Codes.Items)
				Items.Add(new Item { Id = NextId++, Code = code });
			foreach (int code in Codes.Cards)
				Cards[code] = 3;
		}

		public static int NextExp(int level) => 200 * level + 20 * level * level;	// the core's user curve (eval_user_levelup_exp)

		/// <summary>Adds user exp, levelling up while it reaches the next level's exp.</summary>
		public void AddExp(int exp)
		{
			Exp += exp;
			while (Exp >= NextExp(Level))
				Exp -= NextExp(Level++);
		}

		/// <summary>The user's level and exp as Common.UpdateUserInfo reads them.</summary>
		public object[] LevelNodes() => new object[] { new XElement("level", Level), new XElement("exp", Exp), new XElement("next_exp", NextExp(Level)) };

		/// <summary>Food refills one per FoodInterval up to FoodMax; e_sec is the time spent toward the next one.</summary>
		public XElement FoodNode()
		{
			long now = Accounts.Now;
			if (Food >= FoodMax)
				FoodTime = now;
			else
			{
				long n = (now - FoodTime) / FoodInterval;
				Food = (int)Math.Min(FoodMax, Food + n);
				FoodTime = Food >= FoodMax ? now : FoodTime + n * FoodInterval;
			}
			return new XElement("food", new XAttribute("cur", Food), new XAttribute("max", FoodMax),
				new XAttribute("update_interval", FoodInterval), new XAttribute("e_sec", now - FoodTime));
		}

		public XElement CherryNode() => new XElement("cherry", CherryNames.Select((n, i) => new XAttribute(n, Cherries[i])));
		public XElement UserIdNode() => new XElement("user", new XAttribute("nid", Nid), new XAttribute("sid", Name));
		public int LeaderPersonCode => Heroes.First(h => h.Id == Teams.First(t => t.Id == AceTeam).LeaderHeroId).PersonCode;

		/// <summary>Another account as a friend list entry.</summary>
		public XElement FriendNode(string name)
		{
			return new XElement(name, new XAttribute("nid", Nid), new XAttribute("sid", Name), new XAttribute("person_code", LeaderPersonCode),
				new XAttribute("level", Level), new XAttribute("last_login_date", LastLogin), new XAttribute("skin_code", 0), new XAttribute("league", 0));
		}
	}

	public static class Accounts
	{
		static readonly Dictionary<int, Account> _byNid = new Dictionary<int, Account>();
		static readonly Dictionary<string, Account> _byKey = new Dictionary<string, Account>();

		public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		static string KeyOf(int platform, string key) => platform + ":" + key;

		public static Account Find(int platform, string key) => _byKey.TryGetValue(KeyOf(platform, key), out var a) ? a : null;
		public static Account Get(int nid) => _byNid.TryGetValue(nid, out var a) ? a : null;
		public static IEnumerable<Account> All => _byNid.Values;
		public static Account ByName(string name) => _byNid.Values.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));

		public static Account Add(int platform, string key, string password)
		{
			var a = new Account(platform, key, password, Server.SkipTutorial) { Nid = 1000 + _byNid.Count + 1, Level = Operator.StartLevel };
			_byNid[a.Nid] = a;
			_byKey[KeyOf(platform, key)] = a;
			return a;
		}

		public static void Rekey(Account a, int platform, string key)
		{
			_byKey.Remove(KeyOf(a.Platform, a.Key));
			a.Platform = platform; a.Key = key; a.Password = null;
			_byKey[KeyOf(platform, key)] = a;
		}

		/// <summary>The account whose current session the token names, or null.</summary>
		public static Account ByToken(XElement token)
		{
			if (token == null || !int.TryParse((string)token.Attribute("nid"), out int nid))
				return null;
			var a = Get(nid);
			return a != null && a.Session.Length > 0 && a.Session == (string)token.Attribute("sid") ? a : null;
		}

		public static void Clear() { _byNid.Clear(); _byKey.Clear(); }
	}
}
