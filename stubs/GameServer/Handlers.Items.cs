// Stand-in game server: storage, blacksmith, cash shop (in-game currencies), item/card gamble and picture shop requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Handlers
	{
		// The shop state of an account that the camp/item replies also show.
		class ShopState
		{
			public long UpgradeCooltimeEnd, StoreRefresh, GambleRefresh, TimePicNext, FoodBuyLast;	// TimePicNext: a day after the last free summon (0: none yet, free now)
			public List<int> Store = new List<int>(), Gamble = new List<int>();	// item codes (0 = sold)
			public Dictionary<string, (bool Active, long Expire)> Markers = new Dictionary<string, (bool, long)> { [Codes.Marker] = (true, 0) };
		}
		static readonly ConditionalWeakTable<Account, ShopState> _shop = new ConditionalWeakTable<Account, ShopState>();
		static ShopState Shop(Account a) => _shop.GetOrCreateValue(a);
		static readonly Random _rng = new Random();

		// db_itemBase rows (grade, reqLv) of every item code; the prices below follow the client's HtCore formulas on them.
		static readonly Dictionary<int, (int Grade, int ReqLv)> ItemBase = Tables.Rows("db_itemBase").ToDictionary(r => int.Parse(r["code"]), r => (int.Parse(r["grade"]), int.Parse(r["reqLv"])));
		static long ItemPrice(int reqLv, int grade) => 50L * (reqLv + 1) * (grade + 1);
		static long UpgradeProb(int level) => Math.Clamp(105 - 5L * level, 5, 100);
		static long UpgradePrice(int level, int reqLv, int grade) => 100L * level * (grade + 1) + 10L * reqLv * level;
		static (long Silver, long Stone) PolishPrice(int grade) => (1000L * (grade + 1) * (grade + 1), 2L * (grade + 1));

		// Gold packages: (type, amount, gold, bonus); food may cost friend points instead.
		static readonly (int Type, int Number, int Gold, int Bonus)[] SilverPacks = { (1, 10000, 10, 0), (2, 55000, 50, 5000), (3, 120000, 100, 20000) };
		static readonly (int Type, int Number, int Gold, int Bonus, bool FPoint)[] FoodPacks = { (1, 10, 5, 0, false), (2, 50, 20, 10, false), (3, 5, 10, 0, true) };
		static readonly (int Type, int Number, int Gold, int Bonus)[] StonePacks = { (1, 10, 10, 0), (2, 60, 50, 10) };
		// db_marker_price rows: (code, period) -> price, "gold"/"silver"
		static readonly Dictionary<(string, int), (int Price, string Currency)> MarkerPrices = new Dictionary<(string, int), (int, string)>
		{
			[("101", 1)] = (20, "gold"), [("101", 7)] = (100, "gold"), [("101", 30)] = (30000, "silver"),
			[("104", 1)] = (30, "gold"), [("104", 7)] = (150, "gold"), [("104", 30)] = (45000, "silver"),
		};
		static readonly Dictionary<int, int> CardPrices = new Dictionary<int, int> { [1] = 550, [2] = 550, [5] = 850 };	// CardUtil.GetCardPrice
		static readonly (string Name, int Gold, int Prob)[] Prays = { ("pray1", 10, 10), ("pray2", 20, 15), ("pray3", 30, 20) };
		const int ProtectSilver = 1000, CardGambleSilver = 1000, CooltimeResetGold = 10, UpgradeCooltime = 300, StockSlotsMax = 100;
		const int StoreResetGold = 20, StoreInterval = 3600, GambleResetGold = 20, GambleInterval = 3600, GambleSilver = 2000, GambleFPoint = 30, FoodBuyInterval = 60;
		const int PicSilver = 10000, PicGold = 100;
		static int StockSlotGold(int number) => 50 * number;

		static partial void RegisterItems()
		{
			Wrap("camp_initialize", (r, s) =>
			{
				var config = r.Out.Element("config");
				config?.AddFirst(new XElement("charge", new XAttribute("name", "card_gamble"), new XAttribute("silver", CardGambleSilver)));
				config?.Add(new XElement("charge", new XAttribute("name", "silver_buy"), SilverPacks.Select(p => Pack("silver", p.Type, p.Number, p.Gold, p.Bonus))),
					new XElement("charge", new XAttribute("name", "food_buy"), FoodPacks.Select(p => Pack("food", p.Type, p.Number, p.Gold, p.Bonus, p.FPoint))),
					new XElement("charge", new XAttribute("name", "scoch_stone_buy"), StonePacks.Select(p => Pack("scoch_stone", p.Type, p.Number, p.Gold, p.Bonus))),
					new XElement("charge", new XAttribute("name", "marker_buy"), MarkerPrices.Where(m => m.Value.Currency == "gold").Select(m => new XElement("marker",
						new XAttribute("code", m.Key.Item1), new XAttribute("period", m.Key.Item2), new XAttribute("gold", m.Value.Price)))),
					new XElement("charge", new XAttribute("name", "card_buy"), CardPrices.Select(c => new XElement("card", new XAttribute("code", c.Key), new XAttribute("silver", c.Value)))),
					new XElement("charge", new XAttribute("name", "item_stock_buy"), Enumerable.Range(1, (StockSlotsMax - 20) / 5).Select(n =>
						new XElement("item_stock", new XAttribute("number", n), new XAttribute("gold", StockSlotGold(n))))));
				var user = r.Out.Element("user");
				user?.Element("markers")?.ReplaceNodes(s.Markers.Select(m => MarkerNode(m.Key, m.Value)));
				user?.Add(new XElement("food_buy", new XAttribute("last_time", s.FoodBuyLast), new XAttribute("interval", FoodBuyInterval)));
			});
			Wrap("item_list", (r, s) =>
			{
				r.Out.Element("item_upgrade_config")?.Element("cooltime")?.Add(new XAttribute("sec", UpgradeCooltime), new XAttribute("gold", CooltimeResetGold));
				r.Out.Element("user")?.Add(new XElement("cooltime", new XAttribute("name", "item_upgrade"), new XAttribute("sec", Math.Max(0, s.UpgradeCooltimeEnd - Accounts.Now))));
			});
			Table["item_sell"] = (true, ItemSell);
			Table["item_stock_buy"] = (true, StockBuy);
			Table["card_sell"] = (true, CardSell);
			Table["cooltime_reset"] = (true, CooltimeReset);
			Table["item_upgrade"] = (true, ItemUpgrade);
			Table["item_melt"] = (true, ItemMelt);
			Table["item_polish"] = (true, ItemPolish);
			Table["silver_buy"] = (true, r => PackBuy(r, "silver_buy", SilverPacks.Select(p => (p.Type, p.Number + p.Bonus, p.Gold)), (a, n) => a.Silver += n, "silver", "gold"));
			Table["scoch_stone_buy"] = (true, r => PackBuy(r, "scoch_stone_buy", StonePacks.Select(p => (p.Type, p.Number + p.Bonus, p.Gold)), (a, n) => a.ScochStone += n, "scoch_stone", "gold"));
			Table["food_buy"] = (true, FoodBuy);
			Table["marker_buy"] = (true, MarkerBuy);
			Table["marker_active"] = (true, MarkerActive);
			Table["card_buy"] = (true, CardBuy);
			Table["card_gamble"] = (true, CardGamble);
			Table["item_store"] = (true, ItemStore);
			Table["item_buy"] = (true, ItemBuy);
			Table["item_gamble_list"] = (true, ItemGambleList);
			Table["item_gamble"] = (true, ItemGamble);
			Table["heropic2_buy"] = (true, HeroPicBuy);
			Table["purchase_cancel_step1"] = (true, r => "success");	// a store purchase that failed: nothing was granted, nothing to undo
		}

		static void Wrap(string php, Action<Request, ShopState> after)
		{
			var inner = Table[php];
			Table[php] = (inner.NeedsToken, r =>
			{
				string result = inner.Run(r);
				if (result == "success")
					after(r, Shop(r.Acc));
				return result;
			});
		}

		static XElement Pack(string name, int type, int number, int price, int bonus, bool fpoint = false) => new XElement(name, new XAttribute("type", type),
			new XAttribute("number", number), new XAttribute(fpoint ? "friend_point" : "gold", price), new XAttribute("bonus_number", bonus));

		static XElement MarkerNode(string code, (bool Active, long Expire) m) => new XElement("marker", new XAttribute("code", code),
			new XAttribute("active", m.Active ? 1 : 0), new XAttribute("expired_date", m.Expire));

		/// <summary>The account's id and the named currencies, as Common.UpdateUserInfo reads them.</summary>
		static XElement Wallet(Account a, params string[] parts)
		{
			var u = a.UserIdNode();
			foreach (string p in parts)
				u.Add(p == "food" ? a.FoodNode() : p == "cherry" ? a.CherryNode() : p == "friend_point" ? new XElement(p, a.FriendPoint)
					: new XElement(p, p == "silver" ? a.Silver : p == "gold" ? a.Gold : a.ScochStone));
			return u;
		}

		/// <summary>The item an input node names, by id or by hero_id and part.</summary>
		static Item FindItem(Account a, XElement n)
		{
			if (n == null) return null;
			if (int.TryParse((string)n.Attribute("hero_id"), out int heroId))
				return a.Items.FirstOrDefault(i => i.HeroId == heroId && i.Part == (string)n.Attribute("part"));
			return int.TryParse((string)n.Attribute("id"), out int id) ? a.Items.FirstOrDefault(i => i.Id == id) : null;
		}

		static XElement DestroyNode(Item i, string type = null) => new XElement("item", i.HeroId == 0 ? new XAttribute("id", i.Id)
			: new object[] { new XAttribute("hero_id", i.HeroId), new XAttribute("part", i.Part) }, type == null ? null : new XAttribute("type", type));

		static string ItemSell(Request r)
		{
			var a = r.Acc;
			var items = r.In.Element("item_sell")?.Elements("item").Select(n => FindItem(a, n)).ToList();
			if (items == null || items.Count == 0 || items.Any(i => i == null || i.HeroId != 0) || items.Distinct().Count() != items.Count)
				return "invalid";
			foreach (var i in items)
			{
				a.Silver += (int)ItemPrice(ItemBase[i.Code].ReqLv, ItemBase[i.Code].Grade);
				a.Items.Remove(i);
			}
			r.Add(Wallet(a, "silver"), new XElement("item_sell", items.Select(i => new XElement("item", new XAttribute("id", i.Id)))));
			return "success";
		}

		static string StockBuy(Request r)
		{
			var a = r.Acc;
			r.Out.SetAttributeValue("type", "item_stock_output");	// the reply type the client dispatches for this request
			int gold = StockSlotGold((a.ItemSlots - 20) / 5 + 1);
			if (a.ItemSlots + 5 > StockSlotsMax)
				return "invalid";
			if (r.Attr("item_stock_buy", "gold") != gold.ToString())
				return "invalid_gold";
			if (a.Gold < gold)
				return "not_enough_gold";
			a.Gold -= gold;
			a.ItemSlots += 5;
			r.Add(Wallet(a, "gold"), new XElement("item_stock_buy", new XElement("item_stock", new XAttribute("slot_count", a.ItemSlots))));
			return "success";
		}

		static string CardSell(Request r)
		{
			var a = r.Acc;
			var n = r.In.Element("card_sell")?.Element("card");
			if (!int.TryParse((string)n?.Attribute("code"), out int code) || !int.TryParse((string)n.Attribute("count"), out int count) || count <= 0
				|| !a.Cards.TryGetValue(code, out int have) || have < count || !CardPrices.TryGetValue(code, out int price))
				return "invalid";
			a.Cards[code] = have - count;
			a.Silver += count * price / 5;
			r.Add(Wallet(a, "silver"), new XElement("card_stock", new XElement("card", new XAttribute("code", code), new XAttribute("count", a.Cards[code]))));
			return "success";
		}

		static XElement UpgradeCooltimeNode(ShopState s) => new XElement("cooltime", new XAttribute("name", "item_upgrade"), new XAttribute("sec", Math.Max(0, s.UpgradeCooltimeEnd - Accounts.Now)));

		static string CooltimeReset(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			var reset = r.In.Element("cooltime_reset")?.Element("cooltime");
			if ((string)reset?.Attribute("name") != "item_upgrade")
				return "invalid";
			if ((string)reset.Attribute("gold") != CooltimeResetGold.ToString())
				return "invalid_gold";
			if (a.Gold < CooltimeResetGold)
				return "not_enough_gold";
			a.Gold -= CooltimeResetGold;
			s.UpgradeCooltimeEnd = 0;
			var user = Wallet(a, "gold");
			user.Add(UpgradeCooltimeNode(s));
			r.Add(user);
			return "success";
		}

		static string ItemUpgrade(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			var n = r.In.Element("item_upgrade");
			var item = FindItem(a, n?.Element("item"));
			if (item == null)
				return "invalid";
			// the cooldown after a break shows, and its reset costs gold, but the client holds the upgrade enabled through it
			// (every cooltime it reads leaves _itemUpgradeDisabled false), so an enchant in it goes through
			var (grade, reqLv) = ItemBase[item.Code];
			bool On(string key) => (string)n.Attribute(key) == "1";
			long silver = UpgradePrice(item.Level + 1, reqLv, grade) + (On("protect") ? ProtectSilver : 0);
			int gold = Prays.Where(p => On(p.Name)).Sum(p => p.Gold);
			if (a.Silver < silver)
				return "not_enough_silver";
			if (a.Gold < gold)
				return "not_enough_gold";
			a.Silver -= (int)silver;
			a.Gold -= gold;
			long prob = Math.Min(100, UpgradeProb(item.Level + 1) + Prays.Where(p => On(p.Name)).Sum(p => p.Prob));
			var user = Wallet(a, "silver", "gold");
			r.Add(user);
			if (_rng.Next(100) < prob)
			{
				item.Level++;
				r.Add(new XElement("item_upgrade", ItemNode(item)));
				return "success";
			}
			s.UpgradeCooltimeEnd = Accounts.Now + UpgradeCooltime;
			user.Add(UpgradeCooltimeNode(s));
			if (!On("protect"))
			{
				a.Items.Remove(item);
				r.Add(new XElement("item_destroy", DestroyNode(item, "upgrade_failed")));
			}
			return "success";
		}

		static string ItemMelt(Request r)
		{
			var a = r.Acc;
			var items = r.In.Element("item_melt")?.Elements("item").Select(n => FindItem(a, n)).ToList();
			if (items == null || items.Count == 0 || items.Any(i => i == null) || items.Distinct().Count() != items.Count)
				return "invalid";
			// Each item melts into exp cherries and scoch stones by its grade and required level.
			int exp = items.Sum(i => ItemBase[i.Code].Grade * ItemBase[i.Code].ReqLv), stones = items.Sum(i => ItemBase[i.Code].Grade);
			a.Cherries[5] += exp;
			a.ScochStone += stones;
			items.ForEach(i => a.Items.Remove(i));
			r.Add(Wallet(a, "cherry", "scoch_stone"), new XElement("item_melt", items.Select(i => DestroyNode(i))),
				new XElement("prize", new XElement("cherry", new XAttribute("exp", exp)), new XElement("scoch_stone", stones)));
			return "success";
		}

		static string ItemPolish(Request r)
		{
			var a = r.Acc;
			var item = FindItem(a, r.In.Element("item_polish")?.Element("item"));
			if (item == null)
				return "invalid";
			var (grade, reqLv) = ItemBase[item.Code];
			var (silver, stone) = PolishPrice(grade);
			if (a.Silver < silver)
				return "not_enough_silver";
			if (a.ScochStone < stone)
				return "not_enough_scoch_stone";
			a.Silver -= (int)silver;
			a.ScochStone -= (int)stone;
			// One or two new options on the base stats (ItemUtil.Atrb str..vit); an item with two keeps two.
			int count = item.Polish.Count == 2 ? 2 : 1 + _rng.Next(2);
			item.Polish = Enumerable.Range(0, count).Select(_ => (8 + _rng.Next(5), 1 + _rng.Next((grade + reqLv) * 2), 1 + _rng.Next(3))).ToList();
			r.Add(Wallet(a, "silver", "scoch_stone"), new XElement(item.HeroId == 0 ? "item_stock" : "item_hero", ItemNode(item)));
			return "success";
		}

		/// <summary>A package bought with gold: the price is the package's, never the client's figure.</summary>
		static string PackBuy(Request r, string node, IEnumerable<(int Type, int Amount, int Gold)> packs, Action<Account, int> grant, params string[] parts)
		{
			var a = r.Acc;
			var p = packs.FirstOrDefault(x => x.Type.ToString() == r.Attr(node, "type"));
			if (p.Type == 0)
				return "invalid";
			if (r.Attr(node, "gold") != p.Gold.ToString())
				return "invalid_gold";
			if (a.Gold < p.Gold)
				return "not_enough_gold";
			a.Gold -= p.Gold;
			grant(a, p.Amount);
			r.Add(Wallet(a, parts));
			return "success";
		}

		static string FoodBuy(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			var p = FoodPacks.FirstOrDefault(x => x.Type.ToString() == r.Attr("food_buy", "type"));
			string paid = r.Attr("food_buy", p.FPoint ? "friend_point" : "gold");
			if (p.Type == 0)
				return "invalid";
			if (paid != p.Gold.ToString())
				return "invalid_gold";
			if ((p.FPoint ? a.FriendPoint : a.Gold) < p.Gold)
				return "not_enough_gold";
			if (p.FPoint) a.FriendPoint -= p.Gold; else a.Gold -= p.Gold;
			a.FoodNode();
			a.Food += p.Number + p.Bonus;
			s.FoodBuyLast = Accounts.Now;
			var user = Wallet(a, "gold", "friend_point", "food");
			user.Add(new XElement("food_buy", new XAttribute("last_time", s.FoodBuyLast), new XAttribute("interval", FoodBuyInterval)));
			r.Add(user);
			return "success";
		}

		static string MarkerBuy(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			string code = r.Attr("marker_buy", "code");
			if (!int.TryParse(r.Attr("marker_buy", "period"), out int period) || !MarkerPrices.TryGetValue((code, period), out var price))
				return "invalid";
			if (r.Attr("marker_buy", price.Currency) != price.Price.ToString())
				return "invalid_gold";
			if ((price.Currency == "gold" ? a.Gold : a.Silver) < price.Price)
				return price.Currency == "gold" ? "not_enough_gold" : "not_enough_silver";
			if (price.Currency == "gold") a.Gold -= price.Price; else a.Silver -= price.Price;
			long now = Accounts.Now;
			bool use = r.Attr("marker_buy", "immediately_use") == "1";
			if (use)
				foreach (string k in s.Markers.Keys.ToList())
					s.Markers[k] = (false, s.Markers[k].Expire);
			s.Markers[code] = (use || s.Markers.TryGetValue(code, out var old) && old.Active,
				Math.Max(now, s.Markers.TryGetValue(code, out var had) ? had.Expire : 0) + period * 86400L);
			r.Add(Wallet(a, "gold", "silver"), new XElement("marker_buy", MarkerNode(code, s.Markers[code])));
			return "success";
		}

		static string MarkerActive(Request r)
		{
			var s = Shop(r.Acc);
			string code = r.Attr("marker_active", "code");
			if (!s.Markers.TryGetValue(code, out var m) || (m.Expire != 0 && m.Expire < Accounts.Now))
				return "invalid";
			foreach (string k in s.Markers.Keys.ToList())
				s.Markers[k] = (k == code, s.Markers[k].Expire);
			r.Add(new XElement("marker_active", MarkerNode(code, s.Markers[code])));
			return "success";
		}

		static string CardBuy(Request r)
		{
			var a = r.Acc;
			if (!int.TryParse(r.Attr("card_buy", "code"), out int code) || !CardPrices.TryGetValue(code, out int price))
				return "invalid";
			if (r.Attr("card_buy", "silver") != price.ToString())
				return "invalid_gold";
			if (a.Silver < price)
				return "not_enough_gold";
			a.Silver -= price;
			a.Cards[code] = a.Cards.GetValueOrDefault(code) + 1;
			r.Add(Wallet(a, "silver"), new XElement("card_buy", new XElement("card", new XAttribute("code", code), new XAttribute("count", a.Cards[code]))));
			return "success";
		}

		static string CardGamble(Request r)
		{
			var a = r.Acc;
			if (r.Attr("card_gamble", "silver") != CardGambleSilver.ToString())
				return "invalid_gold";
			if (a.Silver < CardGambleSilver)
				return "not_enough_gold";
			a.Silver -= CardGambleSilver;
			int code = CardPrices.Keys.ElementAt(_rng.Next(CardPrices.Count));
			a.Cards[code] = a.Cards.GetValueOrDefault(code) + 1;
			r.Add(Wallet(a, "silver"), new XElement("card_gamble", new XElement("card", new XAttribute("code", code), new XAttribute("count", a.Cards[code]))));
			return "success";
		}

		/// <summary>A paid refresh (cooltime_reset in the input) before the interval is up, or a due refresh, draws a new list.</summary>
		static string Refresh(Request r, string cooltimeName, int resetGold, ref long refresh, int interval, List<int> list, int size)
		{
			var a = r.Acc;
			long now = Accounts.Now;
			var reset = r.In.Element("cooltime_reset")?.Element("cooltime");
			if (reset != null)
			{
				if ((string)reset.Attribute("name") != cooltimeName)
					return "invalid";
				if ((string)reset.Attribute("gold") != resetGold.ToString())
					return "invalid_gold";
				if (a.Gold < resetGold)
					return "not_enough_gold";
				a.Gold -= resetGold;
			}
			if (reset != null || refresh <= now)
			{
				refresh = now + interval;
				list.Clear();
				list.AddRange(Enumerable.Range(0, size).Select(_ => ItemBase.Keys.ElementAt(_rng.Next(ItemBase.Count))));
			}
			r.Add(Wallet(a, "gold"));
			r.Out.Element("user").Add(new XElement("cooltime", new XAttribute("name", cooltimeName), new XAttribute("sec", refresh - now)));
			return "success";
		}

		static IEnumerable<XElement> StoreNodes(ShopState s) => s.Store.Where(c => c != 0).Select(c =>
			new XElement("item", new XAttribute("code", c), new XAttribute("price", ItemPrice(ItemBase[c].ReqLv, ItemBase[c].Grade) * 4)));

		static string ItemStore(Request r)
		{
			var s = Shop(r.Acc);
			string result = Refresh(r, "item_store_update", StoreResetGold, ref s.StoreRefresh, StoreInterval, s.Store, 6);
			if (result == "success")
				r.Add(new XElement("item_store", StoreNodes(s)), new XElement("item_store_config",
					new XElement("cooltime", new XAttribute("name", "item_store_update"), new XAttribute("reset_gold", StoreResetGold))));
			return result;
		}

		static Item NewItem(Account a, int code)
		{
			var item = new Item { Id = a.NextId++, Code = code };
			a.Items.Add(item);
			return item;
		}

		static bool StockFull(Account a) => a.Items.Count(i => i.HeroId == 0) >= a.ItemSlots;

		static string ItemBuy(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			int.TryParse((string)r.In.Element("item_buy")?.Element("item")?.Attribute("code"), out int code);
			int at = s.Store.IndexOf(code);
			if (code == 0 || at < 0)
				return "invalid";
			int price = (int)ItemPrice(ItemBase[code].ReqLv, ItemBase[code].Grade) * 4;
			if (StockFull(a))
				return "stock_full";
			if (a.Silver < price)
				return "not_enough_silver";
			a.Silver -= price;
			s.Store[at] = 0;
			r.Add(Wallet(a, "silver"), new XElement("item_stock", ItemNode(NewItem(a, code))), new XElement("item_store", StoreNodes(s)));
			return "success";
		}

		// Gamble slots 0-3 cost silver, slot 4 friend points; a slot's type is the item type (code / 100000) it draws from.
		static IEnumerable<XElement> GambleNodes(ShopState s) => s.Gamble.Select((c, slot) => c == 0 ? null : new XElement("item", new XAttribute("slot", slot),
			new XAttribute("type", c / 100000), slot == 4 ? new XAttribute("friend_point", GambleFPoint) : new XAttribute("silver", GambleSilver))).Where(x => x != null);

		static string ItemGambleList(Request r)
		{
			var s = Shop(r.Acc);
			string result = Refresh(r, "item_gamble_update", GambleResetGold, ref s.GambleRefresh, GambleInterval, s.Gamble, 5);
			if (result == "success")
				r.Add(new XElement("item_gamble_store", GambleNodes(s)), new XElement("item_gamble_config",
					new XElement("cooltime", new XAttribute("name", "item_gamble_update"), new XAttribute("reset_gold", GambleResetGold))));
			return result;
		}

		static string ItemGamble(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			var n = r.In.Element("item_gamble")?.Element("item");
			if (!int.TryParse((string)n?.Attribute("slot"), out int slot) || slot < 0 || slot >= s.Gamble.Count || s.Gamble[slot] == 0)
				return "invalid";
			int code = s.Gamble[slot];
			if ((string)n.Attribute("type") != (code / 100000).ToString())
				return "type_mismatch";
			if (StockFull(a))
				return "stock_full";
			if (slot == 4 ? a.FriendPoint < GambleFPoint : a.Silver < GambleSilver)
				return slot == 4 ? "not_enough_friend_point" : "not_enough_silver";
			if (slot == 4) a.FriendPoint -= GambleFPoint; else a.Silver -= GambleSilver;
			s.Gamble[slot] = 0;
			var item = NewItem(a, code);
			ChatItem(a, ChatItemGamble, item);
			r.Add(Wallet(a, "silver", "friend_point"), new XElement("item_stock", ItemNode(item)), new XElement("item_gamble_store", GambleNodes(s)));
			return "success";
		}

		static string HeroPicBuy(Request r)
		{
			var a = r.Acc;
			var s = Shop(a);
			long now = Accounts.Now;
			string type = r.Attr("heropic_buy", "type");
			if (type == "1" && s.TimePicNext > now)
				return "time_mismatch";
			if (type == "2" && r.Attr("heropic_buy", "silver") != PicSilver.ToString() || type == "3" && r.Attr("heropic_buy", "gold") != PicGold.ToString())
				return type == "2" ? "invalid_silver" : "invalid_gold";
			if (type != "1" && type != "2" && type != "3")
				return "invalid";
			if (type == "2" && a.Silver < PicSilver)
				return "not_enough_silver";
			if (type == "3" && a.Gold < PicGold)
				return "not_enough_gold";
			var user = a.UserIdNode();
			if (type == "1")
			{
				s.TimePicNext = now + 86400;
				user.Add(new XElement("timepic", new XAttribute("next_time", s.TimePicNext), new XAttribute("interval", 86400)));
			}
			if (type == "2") a.Silver -= PicSilver;
			if (type == "3") a.Gold -= PicGold;
			user.Add(new XElement("silver", a.Silver), new XElement("gold", a.Gold));
			var pic = new XElement("heropic", new XAttribute("id", a.NextId++), new XAttribute("hero_code", PicCode(a)));
			a.HeroPics.Add(pic);
			Chat(a, ChatHeroPicBuy, "param1:" + (string)pic.Attribute("hero_code"));
			r.Add(user, new XElement("heropic_buy", new XElement(pic)));
			return "success";
		}
	}
}
